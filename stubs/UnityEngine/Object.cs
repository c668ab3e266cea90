// Stand-in for the Unity engine: objects, components, behaviours and coroutines, written from their
// callers in src/ and Unity's documented behaviour. It renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum HideFlags { None = 0, HideInHierarchy = 1 }
    public enum Space { World, Self }

    public class RangeAttribute : Attribute {
        /// <summary>
        /// The limits are dropped here; in Unity they bound the field's value in the Inspector.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public class Object {
        string objectName;
        internal bool destroyed;
        public HideFlags hideFlags;

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object compares equal to null, as in Unity.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Gives the bare name here, unlike Unity, where an object's ToString adds its type in
        /// brackets after the name.
        /// </summary>
        public override string ToString() => name;

        public static GameObject Instantiate(GameObject original) =>
            Instantiate(original, original.transform.position, original.transform.rotation);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Engine.Clone(original, position, rotation);
        public static void Destroy(Object obj) => Engine.destroyQueue.Add(obj);
        public static void DontDestroyOnLoad(Object obj) =>
            ((obj as Component)?.gameObject ?? (GameObject)obj).keepOnLoad = true;
        /// <summary>
        /// Returns the earliest-made match in this stub, since FindObjectsOfType keeps creation
        /// order; Unity promises no order, so which match comes first can differ there.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        /// <summary>Live scene objects of type T, in the order they were made.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(o => !o.destroyed)
                .SelectMany(o => o.components.Prepend<Object>(o)).OfType<T>().ToArray();
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad, isPrefab;
        public int layer;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name, params Type[] components) : this(name, false) {
            foreach (var type in components) {
                AddComponent(type);
            }
        }
        internal GameObject(string name, bool prefab) {
            this.name = name;
            isPrefab = prefab;
            transform = (Transform)AddComponent(typeof(Transform));
            if (!prefab) {
                Engine.objects.Add(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        Component AddComponent(Type type) {
            var component = AddCopy(type);
            // Objects made for a scene wake when the whole scene is built; prefabs never do.
            if (!isPrefab && !destroyed && !Engine.building) {
                Engine.Awake(component);
            }
            return component;
        }
        /// <summary>Adds the component without waking it, for Instantiate to fill in first.</summary>
        internal Component AddCopy(Type type) {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        /// <summary>Calls methodName, private ones too, on every behaviour of this object.</summary>
        public void SendMessage(string methodName, object value) {
            bool received = false;
            foreach (var component in gameObject.components.ToArray()) {
                received |= Engine.Call(component, methodName, value);
            }
            if (!received) {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }
        public void StopCoroutine(Coroutine routine) => routine.done = true;
        public void StopAllCoroutines() {
            foreach (var c in Engine.coroutines.Where(c => c.owner == (object)this)) {
                c.done = true;
            }
        }
        public void Invoke(string methodName, float time) =>
            Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        /// <summary>
        /// Stored but never applied in this stub, unlike Unity, where it scales the object.
        /// </summary>
        public Vector3 localScale = Vector3.one;
        // World pose is kept as set; the parent only ties the child's lifetime to it.
        public Transform parent;

        public void Translate(Vector3 translation, Space relativeTo) =>
            position += relativeTo == Space.World ? translation : rotation * translation;
        public void Rotate(Vector3 axis, float angle, Space relativeTo) =>
            rotation = relativeTo == Space.Self
                ? rotation * Quaternion.AngleAxis(angle, axis)
                : Quaternion.AngleAxis(angle, axis) * rotation;
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal Coroutine waitFor, parent;
        internal float resumeTime;
        internal int resumeFrame;

        internal bool Ready => !done && waitFor == null && Time.frameCount >= resumeFrame
            && Time.time >= resumeTime - 1e-4f;

        /// <summary>Runs to the next yield; a yielded IEnumerator or Coroutine runs nested and is waited for.</summary>
        internal void Step() {
            bool more;
            try {
                more = routine.MoveNext();
            } catch (Exception e) {
                Engine.Report(e);
                more = false;
            }
            if (done) {
                return;
            }
            if (!more) {
                done = true;
                if (parent != null && !parent.done && parent.waitFor == this) {
                    parent.waitFor = null;
                    parent.Step();
                }
                return;
            }
            object current = routine.Current;
            resumeFrame = Time.frameCount + 1;
            resumeTime = current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            if (current is IEnumerator nested) {
                current = owner.StartCoroutine(nested);
            }
            if (current is Coroutine child && !child.done) {
                waitFor = child;
                child.parent = this;
            }
        }
    }
}
