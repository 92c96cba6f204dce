// Stand-in for UnityEngine's physics (Rigidbody, colliders, Collision, RaycastHit, Physics.Raycast): property bags,
// with raycasts tested against the boxes of active BoxColliders. Written from the game's calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Rigidbody changes its velocity fields at once, whereas Unity queues forces for the next
    /// physics step and moves the body; nothing here turns velocity, drag or gravity into motion of
    /// the transform.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool isKinematic, useGravity = true;

        public Vector3 worldCenterOfMass => transform.position + transform.rotation * centerOfMass;

        Vector3 Change(Vector3 f, ForceMode mode)
        {
            float dt = Time.fixedDeltaTime, m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: return f * (dt / m);
                case ForceMode.Acceleration: return f * dt;
                case ForceMode.Impulse: return f / m;
                default: return f;
            }
        }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += Change(force, mode); }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += Change(torque, mode); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        /// <summary>
        /// Only BoxCollider overrides this, so Physics.Raycast never hits any other kind of
        /// collider, unlike Unity.
        /// </summary>
        internal virtual bool Raycast(Ray ray, out float distance) { distance = 0f; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        public Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
                return b;
            }
        }
        internal override bool Raycast(Ray ray, out float distance)
        {
            var t = transform;
            var o = t.InverseTransformPoint(ray.origin);
            var local = new Ray(o, t.InverseTransformPoint(ray.origin + ray.direction) - o);
            distance = 0f;
            // A ray starting inside the box hits at distance 0 here, whereas Unity's raycasts do
            // not detect colliders that the ray starts inside.
            if (!new Bounds(center, size).IntersectRay(local, out var d)) return false;
            distance = (t.TransformPoint(local.GetPoint(d)) - ray.origin).magnitude;
            return true;
        }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        // The transform of the body the collider belongs to, else of the collider.
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                var body = collider.GetComponentInParent<Rigidbody>();
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (!c.Raycast(ray, out var d) || d > maxDistance || (found && d >= hitInfo.distance)) continue;
                found = true;
                hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
            }
            return found;
        }
    }
}
