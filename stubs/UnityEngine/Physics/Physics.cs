// Plain stand-in for the Unity engine (physics): bodies move under the forces added to them
// (each fixed step: velocity with drag, then position; frozen and kinematic bodies stay put), there
// are no contacts, OverlapSphere finds the colliders whose bounds the sphere touches, SphereCastAll the
// ones whose bounds the swept sphere enters (the point where it touches them), and Raycast, Linecast and
// SphereCast the nearest of those ahead that they don't start in.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
        public Rigidbody() { s_bodies.Add(this); }

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public Vector3 velocity { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            float dt = Time.fixedDeltaTime;
            // Velocity changes at once, whereas Unity stores the force and applies it at the next
            // physics step. With fixedDeltaTime 0.02 and mass 2, Force (10,0,0) adds (0.1,0,0)
            // right away.
            velocity += mode == ForceMode.Force ? force * (dt / mass) : mode == ForceMode.Impulse ? force / mass : mode == ForceMode.Acceleration ? force * dt : force;
        }
        public void AddRelativeForce(Vector3 force) => AddForce(transform.TransformDirection(force));

        // One fixed step of every active body: drag, then the move.
        internal static void Step(float dt)
        {
            s_bodies.RemoveAll(b => b.m_destroyed);
            foreach (Rigidbody b in s_bodies.ToArray())
            {
                if (!b.m_gameObject.activeInHierarchy) continue;
                if (b.isKinematic || b.constraints == RigidbodyConstraints.FreezeAll) { b.velocity = Vector3.zero; continue; }
                // No gravity is added here, unlike Unity, where a body with default settings also
                // falls under Physics.gravity each step.
                b.velocity *= Mathf.Clamp01(1f - b.drag * dt);
                b.transform.position += b.velocity * dt;
            }
        }
        /// <summary>
        /// Torque is ignored and rotation is never stepped, so bodies never spin, unlike in Unity.
        /// </summary>
        public void AddTorque(Vector3 torque) { }
        public void AddRelativeTorque(Vector3 torque) { }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { }
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> s_all = new List<Collider>();
        public Collider() { s_all.Add(this); }
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>
        /// The size ignores rotation, so a turned box keeps its unturned bounds, while Unity's
        /// world bounds grow to enclose the turned box.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, Vector3.one * (2f * radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)))));
            }
        }
    }

    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
        /// <summary>
        /// The bounds are the lossy scale around the position with no regard to the mesh, unlike
        /// Unity, where they enclose the mesh in world space.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class Collision
    {
        internal Collision() { }
        public GameObject gameObject { get; internal set; }
    }

    public sealed class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => SphereCast(origin, 0f, direction, out hitInfo, float.MaxValue);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => SphereCast(origin, 0f, direction, out hitInfo, maxDistance);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => SphereCast(ray.origin, 0f, ray.direction, out hitInfo, float.MaxValue);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) => SphereCast(start, 0f, end - start, out hitInfo, (end - start).magnitude);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo) => SphereCast(origin, radius, direction, out hitInfo, float.MaxValue);
        // The nearest of SphereCastAll's hits within maxDistance on the default layers (all but Ignore
        // Raycast), leaving out the colliders the cast starts in.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            foreach (RaycastHit h in SphereCastAll(new Ray(origin, direction), radius))
                if (h.distance > 0f && h.distance <= maxDistance && h.collider.m_gameObject.layer != 2 && (hitInfo.collider == null || h.distance < hitInfo.distance)) hitInfo = h;
            return hitInfo.collider != null;
        }
        // The enabled colliders of active objects on the mask's layers whose bounds come within radius.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            Collider.s_all.RemoveAll(c => c.m_destroyed);
            foreach (Collider c in Collider.s_all)
            {
                if (!c.enabled || !c.m_gameObject.activeInHierarchy || (layerMask & (1 << c.m_gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                Vector3 min = b.min, max = b.max;
                Vector3 near = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                if ((near - position).sqrMagnitude <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction) => SphereCastAll(new Ray(origin, direction), radius);

        // The enabled colliders of active objects whose bounds, grown by radius, the ray enters ahead.
        public static RaycastHit[] SphereCastAll(Ray ray, float radius)
        {
            // No layer filter is applied here, unlike Unity, whose default mask leaves out Ignore
            // Raycast. SphereCast drops that layer itself.
            var hits = new List<RaycastHit>();
            Collider.s_all.RemoveAll(c => c.m_destroyed);
            foreach (Collider c in Collider.s_all)
            {
                if (!c.enabled || !c.m_gameObject.activeInHierarchy) continue;
                Bounds b = c.bounds;
                Vector3 lo = b.min - Vector3.one * radius, hi = b.max + Vector3.one * radius;
                float[] min = { lo.x, lo.y, lo.z }, max = { hi.x, hi.y, hi.z };
                float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
                float near = 0f, far = float.MaxValue;
                int axis = -1;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Mathf.Abs(d[i]) < 1e-6f) { miss = o[i] < min[i] || o[i] > max[i]; continue; }
                    float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                    if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                    if (t1 > near) { near = t1; axis = i; }
                    far = Mathf.Min(far, t2);
                    miss = near > far;
                }
                if (miss) continue;
                float[] n = new float[3];
                if (axis >= 0) n[axis] = d[axis] > 0 ? -1f : 1f;
                Vector3 normal = new Vector3(n[0], n[1], n[2]);
                // The point where the sphere touches the bounds.
                Vector3 at = ray.GetPoint(near), bmin = b.min, bmax = b.max;
                Vector3 point = new Vector3(Mathf.Clamp(at.x, bmin.x, bmax.x), Mathf.Clamp(at.y, bmin.y, bmax.y), Mathf.Clamp(at.z, bmin.z, bmax.z));
                hits.Add(new RaycastHit { collider = c, point = point, normal = normal, distance = near });
            }
            return hits.ToArray();
        }
    }
}
