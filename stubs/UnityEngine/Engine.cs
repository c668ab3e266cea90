// Stand-in for the Unity engine: the frame loop, scenes, time, input, random, cursor and log. The
// Engine class is not Unity's: it is what the host program calls to drive this stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes =
            new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;
        internal static bool building;

        public static void AddScene(string name, Action build) => scenes[name] = build;

        /// <summary>A prefab: an asset that is in no scene and never runs.</summary>
        public static GameObject Prefab(string name) => new GameObject(name, true);

        /// <summary>Destroys every object, even those kept on load, and sets time and input back to zero.</summary>
        public static void Reset() {
            objects.ForEach(o => o.keepOnLoad = false);
            DestroyScene();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            Time.frameCount = 0;
            Input.Clear();
            Input.mousePosition = Vector3.zero;
            Array.Clear(Input.held);
            Cursor.current = null;
        }

        public static void SetMouse(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);
        public static void SetButton(int button, bool pressed) {
            Input.down[button] = pressed && !Input.held[button];
            Input.held[button] = pressed;
        }
        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);

        /// <summary>One frame: time, physics, Start, Update, Invoke, coroutines, then Destroy and LoadScene.</summary>
        public static void Frame() {
            Time.frameCount++;
            Physics.Step(Time.deltaTime);
            var behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (var b in behaviours.Where(b => !b.started && b.enabled)) {
                b.started = true;
                Call(b, "Start", null);
            }
            foreach (var b in behaviours.Where(b => b.started && b.enabled && !b.destroyed)) {
                Call(b, "Update", null);
            }
            foreach (var due in invokes.Where(i => Time.time >= i.time - 1e-4f).ToList()) {
                invokes.Remove(due);
                if (due.owner) {
                    Call(due.owner, due.method, null);
                }
            }
            foreach (var c in coroutines.ToList().Where(c => c.Ready)) {
                c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            DestroyQueued();
            if (pendingScene != null) {
                Load(pendingScene);
            }
            Input.Clear();
        }

        /// <summary>Destroys every scene object not kept on load and builds the scene of that name.</summary>
        public static void Load(string name) {
            pendingScene = null;
            DestroyScene();
            var before = objects.Count;
            building = true;
            scenes[name]();
            building = false;
            foreach (var component in objects.Skip(before).SelectMany(o => o.components).ToList()) {
                Awake(component);
            }
            Console.WriteLine("scene: " + name);
        }

        static void DestroyScene() {
            destroyQueue.AddRange(objects.Where(o => !o.keepOnLoad));
            DestroyQueued();
        }

        static void DestroyQueued() {
            while (destroyQueue.Count > 0) {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (obj.destroyed) {
                    continue;
                }
                obj.destroyed = true;
                if (obj is GameObject go) {
                    objects.Remove(go);
                    go.components.ForEach(c => c.destroyed = true);
                    destroyQueue.AddRange(objects.Where(o => o.transform.parent == (object)go.transform));
                } else if (obj is Component component) {
                    component.gameObject.components.Remove(component);
                }
                coroutines.ForEach(c => c.done |= c.owner.destroyed);
            }
        }

        /// <summary>
        /// Copies only the components on this one object, with no children, unlike Unity's
        /// Instantiate, which clones the whole hierarchy below it.
        /// </summary>
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation) {
            var copy = new GameObject(original.name + "(Clone)", false) { layer = original.layer };
            var map = original.components.ToDictionary(c => c,
                c => c is Transform ? copy.transform : copy.AddCopy(c.GetType()));
            foreach (var pair in map) {
                for (var type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType) {
                    var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    foreach (var field in type.GetFields(flags)) {
                        field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), map));
                    }
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.components.ForEach(Awake);
            return copy;
        }

        // Lists and arrays are copied, and references to the original's own components point at the copy's.
        static object CopyValue(object value, Dictionary<Component, Component> map) {
            if (value is Component c && map.TryGetValue(c, out var mapped)) {
                return mapped;
            }
            if (value is Array array) {
                return array.Clone();
            }
            if (value is System.Collections.IList && value.GetType().IsGenericType) {
                return Activator.CreateInstance(value.GetType(), value);
            }
            return value;
        }

        internal static void Awake(Component component) => Call(component, "Awake", null);

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a method of that name, public or not, with the value if it takes one.</summary>
        internal static bool Call(Component target, string name, object value) {
            var type = target.GetType();
            if (!methods.TryGetValue((type, name), out var method)) {
                for (var t = type; method == null && t != typeof(Component); t = t.BaseType) {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[(type, name)] = method;
            }
            if (method == null) {
                return false;
            }
            try {
                var args = method.GetParameters().Length == 1 ? new[] { value } : null;
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            } catch (Exception e) {
                Report(e);
            }
            return true;
        }

        // As in Unity, an exception in a script is logged and the frame goes on.
        internal static void Report(Exception e) => Console.WriteLine("exception: " + e);
    }

    public static class Time {
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Every frame lasts exactly 0.02 s in this stub, unlike Unity, where deltaTime is the
        /// measured time since the last frame; so time is frameCount × 0.02 and 50 frames make one
        /// second.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => frameCount * deltaTime;
    }

    /// <summary>
    /// Only None and Space exist here, unlike Unity's full KeyCode list, so the host's key command
    /// can name only these two.
    /// </summary>
    public enum KeyCode { None = 0, Space = 32 }

    public static class Input {
        internal static readonly bool[] held = new bool[3], down = new bool[3];
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        internal static void Clear() {
            Array.Clear(down);
            keysDown.Clear();
        }
    }

    public static class Screen {
        /// <summary>
        /// A fixed 1280 by 720 here, unlike Unity, which reports the actual screen or window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public enum CursorMode { Auto }

    public static class Cursor {
        /// <summary>The texture last set, for the host to show.</summary>
        public static Texture2D current { get; internal set; }
        /// <summary>
        /// Only records the texture; the hotspot and cursor mode are ignored and nothing is shown,
        /// unlike Unity, which changes the visible cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => current = texture;
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine("log: " + message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public static class Random {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        /// <summary>
        /// Drawn from NextDouble, so 0 can occur but 1 cannot, unlike Unity's Random.value, whose
        /// range includes both ends.
        /// </summary>
        public static float value => (float)random.NextDouble();
        /// <summary>An int from min up to, not including, max; min when max is not above it.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
