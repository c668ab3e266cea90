/*
 * Spins the object around its local forward axis by speed degrees per second.
 */
using UnityEngine;

public class Spinner : MonoBehaviour
{
    public float speed;

    private void Update()
    {
        transform.Rotate(Vector3.forward, speed * Time.deltaTime, Space.Self);
    }
}
