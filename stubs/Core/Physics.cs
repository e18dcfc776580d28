// Stand-in for the Unity engine's physics and cameras: box colliders as world-aligned boxes, trigger
// enter/exit messages as boxes start and stop overlapping, raycasts, and a plain perspective camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

        /// <summary>
        /// Any collider other than BoxCollider gives a zero-size box at the object's position,
        /// unlike Unity, where bounds covers the collider's actual shape.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>The world-aligned box around the scaled and rotated collider box.</summary>
        public override Bounds bounds
        {
            get
            {
                var half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
                var rotation = transform.rotation;
                var ax = rotation * new Vector3(half.x, 0, 0);
                var ay = rotation * new Vector3(0, half.y, 0);
                var az = rotation * new Vector3(0, 0, half.z);
                var extents = new Vector3(
                    Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                    Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(transform.TransformPoint(center), extents * 2);
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> Touching = new HashSet<(Collider, Collider)>();

        private static List<Collider> ActiveColliders()
        {
            var list = new List<Collider>();
            foreach (var go in Engine.Objects)
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go._components)
                {
                    if (c is Collider collider && !collider._destroyed && collider.enabled) list.Add(collider);
                }
            }
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity);
        }

        /// <summary>The nearest collider box the ray enters (triggers included).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            var best = maxDistance;
            var found = false;
            foreach (var collider in ActiveColliders())
            {
                float distance;
                // Tests against the world-aligned bounds, so a ray can hit the empty corners
                // around a rotated box, which Unity's oriented box test would miss.
                if (!Enter(ray, collider.bounds, out distance) || distance > best) continue;
                best = distance;
                found = true;
                hitInfo = new RaycastHit { collider = collider, distance = distance, point = ray.GetPoint(distance) };
            }
            return found;
        }

        private static bool Enter(Ray ray, Bounds box, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] min = { box.min.x, box.min.y, box.min.z };
            float[] max = { box.max.x, box.max.y, box.max.z };
            distance = 0;
            for (var i = 0; i < 3; i++)
            {
                if (Math.Abs(direction[i]) < 1e-9f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return false;
                    continue;
                }
                var t1 = (min[i] - origin[i]) / direction[i];
                var t2 = (max[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far && near >= 0;
        }

        // Boxes closer than the engine's default contact offset (0.01) count as touching.
        private const float ContactOffset = 0.01f;

        private static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x + ContactOffset && a.max.x > b.min.x - ContactOffset
                && a.min.y < b.max.y + ContactOffset && a.max.y > b.min.y - ContactOffset
                && a.min.z < b.max.z + ContactOffset && a.max.z > b.min.z - ContactOffset;
        }

        /// <summary>
        /// Sends OnTriggerEnter/OnTriggerExit for pairs of boxes that started or stopped overlapping, where one
        /// is a trigger and one has a Rigidbody on its object or a parent.
        /// </summary>
        internal static void Step()
        {
            var colliders = ActiveColliders();
            var bounds = colliders.ConvertAll(c => c.bounds);
            var bodies = colliders.ConvertAll(c => c.attachedRigidbody);
            var now = new List<(Collider, Collider)>();
            for (var i = 0; i < colliders.Count; i++)
            {
                for (var j = i + 1; j < colliders.Count; j++)
                {
                    if (!colliders[i].isTrigger && !colliders[j].isTrigger) continue;
                    if (bodies[i] == null && bodies[j] == null) continue;
                    if (bodies[i] != null && bodies[i] == bodies[j]) continue;
                    if (Overlap(bounds[i], bounds[j])) now.Add((colliders[i], colliders[j]));
                }
            }
            var before = new List<(Collider, Collider)>(Touching);
            Touching.Clear();
            Touching.UnionWith(now);
            // Only enter and exit are sent; pairs that stay overlapping get no OnTriggerStay,
            // which Unity sends every physics step.
            foreach (var pair in now)
            {
                if (!before.Contains(pair)) Send(pair, "OnTriggerEnter");
            }
            foreach (var pair in before)
            {
                if (Touching.Contains(pair) || !Live(pair.Item1) || !Live(pair.Item2)) continue;
                Send(pair, "OnTriggerExit");
            }
        }

        private static bool Live(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        private static void Send((Collider, Collider) pair, string message)
        {
            Tell(pair.Item1, pair.Item2, message);
            Tell(pair.Item2, pair.Item1, message);
        }

        // To the collider's object and, if different, its rigidbody's object.
        private static void Tell(Collider self, Collider other, string message)
        {
            if (!Live(self)) return;
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
            {
                foreach (var c in go._components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb._destroyed) Engine.Call(mb, message, other, 1);
                }
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float aspect { get; set; } = (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.tag == "MainCamera") return camera;
                }
                return null;
            }
        }

        private float Tan { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }

        /// <summary>From the camera's position through the screen point (perspective, vertical fieldOfView).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var nx = position.x / Screen.width * 2 - 1;
            var ny = position.y / Screen.height * 2 - 1;
            return new Ray(transform.position, transform.rotation * new Vector3(nx * Tan * aspect, ny * Tan, 1));
        }

        /// <summary>Screen pixels of a world point; z is its depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var nx = local.x / (local.z * Tan * aspect);
            var ny = local.y / (local.z * Tan);
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, local.z);
        }
    }
}
