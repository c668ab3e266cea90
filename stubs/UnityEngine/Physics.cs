// Stand-in for the Unity engine: plain physics and camera. Box colliders without rotation; a body
// held by a joint is carried to it, a free body falls until it rests on a collider and sleeps.
using System;
using System.Linq;

namespace UnityEngine {
    public abstract class Collider : Component {
        public bool enabled = true;
        internal abstract (Vector3 min, Vector3 max) Box { get; }

        /// <summary>Hits the box from outside only, as Unity's colliders do.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
            hitInfo = default;
            var (min, max) = Box;
            float near = 0, far = float.MaxValue;
            for (int axis = 0; axis < 3; axis++) {
                float o = Axis(ray.origin, axis), d = Axis(ray.direction, axis);
                float lo = Axis(min, axis), hi = Axis(max, axis);
                if (MathF.Abs(d) < 1e-8f) {
                    if (o < lo || o > hi) {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            bool inside = Enumerable.Range(0, 3).All(a => Axis(ray.origin, a) > Axis(min, a) && Axis(ray.origin, a) < Axis(max, a));
            if (inside || near > far || near > maxDistance) {
                return false;
            }
            hitInfo = new RaycastHit { point = ray.GetPoint(near), distance = near, collider = this };
            return true;
        }
        static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// Ignores the transform's rotation and uses only localScale, unlike Unity's BoxCollider,
        /// which is oriented by the rotation and sized by the lossy scale.
        /// </summary>
        internal override (Vector3 min, Vector3 max) Box {
            get {
                var s = transform.localScale;
                var c = transform.position + new Vector3(center.x * s.x, center.y * s.y, center.z * s.z);
                var half = new Vector3(MathF.Abs(size.x * s.x), MathF.Abs(size.y * s.y), MathF.Abs(size.z * s.z)) / 2;
                return (c - half, c + half);
            }
        }
    }

    public struct RaycastHit {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider ? collider.GetComponent<Rigidbody>() : null;
    }

    public class Rigidbody : Component {
        public bool isKinematic;
        internal bool sleeping;
        internal float fallSpeed;
        /// <summary>
        /// Always the transform's position here; Unity gives the centre of mass computed from the
        /// body's colliders.
        /// </summary>
        public Vector3 worldCenterOfMass => transform.position;
        public bool IsSleeping() => sleeping;
    }

    public enum RotationDriveMode { XYAndZ, Slerp }

    public struct JointDrive {
        public float positionSpring, positionDamper, maximumForce;
    }

    public class ConfigurableJoint : Component {
        public Rigidbody connectedBody;
        public bool configuredInWorldSpace;
        public JointDrive xDrive, yDrive, zDrive, slerpDrive;
        public RotationDriveMode rotationDriveMode;
    }

    public static class Physics {
        /// <summary>
        /// A fixed float here; Unity's Physics.gravity is a settable downward Vector3.
        /// </summary>
        public const float gravity = 9.81f;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = default;
            bool found = false;
            foreach (var collider in Object.FindObjectsOfType<Collider>()) {
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0
                    && collider.Raycast(ray, out var hit, maxDistance) && (!found || hit.distance < hitInfo.distance)) {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        internal static void Step(float deltaTime) {
            var held = Object.FindObjectsOfType<ConfigurableJoint>().Where(j => j.connectedBody)
                .Select(j => (body: j.connectedBody, at: j.transform.position)).ToList();
            foreach (var (body, at) in held) {
                body.transform.position = at;
                body.sleeping = false;
                body.fallSpeed = 0;
            }
            foreach (var body in Object.FindObjectsOfType<Rigidbody>()) {
                if (body.isKinematic || body.sleeping || held.Any(h => h.body == body)) {
                    continue;
                }
                body.fallSpeed += gravity * deltaTime;
                float fall = body.fallSpeed * deltaTime;
                var own = body.GetComponent<Collider>();
                float bottom = own ? own.Box.min.y : body.transform.position.y;
                var p = body.transform.position;
                var ray = new Ray(new Vector3(p.x, bottom, p.z), Vector3.down);
                float floor = float.MaxValue;
                foreach (var collider in Object.FindObjectsOfType<Collider>()) {
                    if (collider != own && collider.enabled && collider.Raycast(ray, out var hit, float.MaxValue)) {
                        floor = MathF.Min(floor, hit.distance);
                    }
                }
                if (floor <= fall) {
                    fall = floor;
                    body.sleeping = true;
                }
                body.transform.position -= new Vector3(0, fall, 0);
            }
        }
    }

    public static class LayerMask {
        /// <summary>Unity's built-in layers; the host names the project's own from 8 on.</summary>
        public static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
    }

    /// <summary>A perspective camera looking along its +z, with a vertical field of view.</summary>
    public class Camera : Behaviour {
        public float fieldOfView = 60;
        /// <summary>
        /// Returns any Camera found, ignoring tag and enabled state; Unity's Camera.main is the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        float Tan => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 pos) {
            // The ray starts at the camera's position, whereas Unity starts it on the near clip
            // plane.
            var local = new Vector3((2 * pos.x / Screen.width - 1) * Tan * Aspect, (2 * pos.y / Screen.height - 1) * Tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
        /// <summary>Screen pixels, with z the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / (local.z * Tan * Aspect) + 1) * Screen.width / 2,
                (local.y / (local.z * Tan) + 1) * Screen.height / 2, local.z);
        }
    }
}
