/*
 * Describes a pickable item as a set of type flags whose bitwise OR forms its code, and places it
 * by its centre of mass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Item : MonoBehaviour {
    /// <summary>
    /// Each type is its own bit: Lizard with Book gives 1 | 8 = 9, and a repeated type leaves the
    /// code unchanged.
    /// </summary>
    public enum Type { Lizard = 1 << 0, Salt = 1 << 1, Poison = 1 << 2, Book = 1 << 3 };
    public Type type;
    public string SoundEffect;
    public List<Type> types;

    void Start() {
        types.Add(type);
    }

    public void AddType(Type type) {
        types.Add(type);
    }
    public int Code {
        get { return GetItemCode(types); }
    }
    public static int GetItemCode(params Type[] types) {
        return GetItemCode((IEnumerable<Type>)types);
    }
    public static int GetItemCode(IEnumerable<Type> types) {
        int code = 0;
        foreach (Type t in types) {
            code = code | (int)t;
        }
        return code;
    }

    public Vector3 AttachmentPoint {
        get { return GetComponent<Rigidbody>().worldCenterOfMass; }
    }
    public void SetPosition(Vector3 position) {
        // Moves the object so its Rigidbody's centre of mass lands on position.
        Vector3 translation = position - AttachmentPoint;
        transform.Translate(translation, Space.World);
    }

    public void PickedUp() {
        AudioManager.Instance.Play(SoundEffect, 1, 1);
    }
}
