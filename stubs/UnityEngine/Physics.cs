// Stand-in for UnityEngine's physics module: colliders as world bounds, ray/sphere queries and trigger messages; no rigid-body simulation.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 LocalSize { get; }

        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 s = t.lossyScale, e = new Vector3(LocalSize.x * s.x, LocalSize.y * s.y, LocalSize.z * s.z) * 0.5f;
                Quaternion r = t.rotation;
                Vector3 x = r * new Vector3(e.x, 0, 0), y = r * new Vector3(0, e.y, 0), z = r * new Vector3(0, 0, e.z);
                Vector3 ext = new Vector3(Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x), Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y), Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
                return new Bounds(t.TransformPoint(LocalCenter), ext * 2);
            }
        }

        internal virtual Vector3 ClosestPoint(Vector3 p) { return bounds.ClosestPoint(p); }

        // Distance t along the unit direction d at which a sphere of radius r (0 for a ray) starting at o first touches this collider.
        internal virtual bool Cast(Vector3 o, Vector3 d, float r, out float t)
        {
            Bounds b = bounds; Vector3 h = new Vector3(r, r, r), min = b.min - h, max = b.max + h;
            t = 0; float far = float.MaxValue;
            if (o.x > min.x && o.x < max.x && o.y > min.y && o.y < max.y && o.z > min.z && o.z < max.z) return false;
            return Slab(o.x, d.x, min.x, max.x, ref t, ref far) && Slab(o.y, d.y, min.y, max.y, ref t, ref far) && Slab(o.z, d.z, min.z, max.z, ref t, ref far);
        }

        static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (Mathf.Abs(d) < 1e-8f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            near = Mathf.Max(near, Mathf.Min(a, b)); far = Mathf.Min(far, Mathf.Max(a, b));
            return near <= far;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => new Vector3(radius, radius, radius) * 2;
        float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = transform.TransformPoint(center), v = p - c;
            float dist = v.magnitude, r = WorldRadius;
            return dist <= r ? p : c + v * (r / dist);
        }

        internal override bool Cast(Vector3 o, Vector3 d, float r, out float t)
        {
            Vector3 oc = o - transform.TransformPoint(center);
            float rr = (WorldRadius + r) * (WorldRadius + r), b = Vector3.Dot(oc, d), disc = b * b - (oc.sqrMagnitude - rr);
            t = disc < 0 ? -1 : -b - Mathf.Sqrt(disc);
            return oc.sqrMagnitude >= rr && t >= 0;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;
        public int direction = 1;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize
        {
            get { float w = radius * 2, h = Mathf.Max(height, w); return new Vector3(direction == 0 ? h : w, direction == 1 ? h : w, direction == 2 ? h : w); }
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public float angularDrag = 0.05f;
        /// <summary>
        /// The body is empty, so no force is applied, where Unity pushes the body away from
        /// explosionPosition; no rigid-body motion is simulated at all.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode) { }
    }

    public struct ContactPoint { public Vector3 point { get; set; } }

    public class Collision { public ContactPoint[] contacts { get; set; } = new ContactPoint[0]; }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Transform transform => collider ? collider.transform : null;
    }

    public static class Physics
    {
        static readonly Dictionary<(int, int), (Collider, Collider)> _pairs = new Dictionary<(int, int), (Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction.normalized, 0, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Cast(origin, direction.normalized, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Live(layerMask, QueryTriggerInteraction.UseGlobal))
                if ((c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) found.Add(c);
            return found.ToArray();
        }

        static bool Cast(Vector3 o, Vector3 d, float r, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            hit = default;
            bool found = false;
            foreach (Collider c in Live(layerMask, q))
            {
                if (!c.Cast(o, d, r, out float t) || t > maxDistance || (found && t >= hit.distance)) continue;
                hit = new RaycastHit { collider = c, point = c.ClosestPoint(o + d * t), distance = t };
                found = true;
            }
            return found;
        }

        static IEnumerable<Collider> Live(int layerMask, QueryTriggerInteraction q)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore)) yield return c;
        }

        /// <summary>
        /// Only trigger enter and exit messages are sent here, with no OnTriggerStay and no
        /// collision messages. A pair needs no Rigidbody, unlike Unity, which requires one on
        /// either collider before triggers fire. Overlap is tested on the bounds boxes, not the
        /// exact shapes.
        /// </summary>
        internal static void Step()
        {
            List<Collider> all = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>()) if (c.enabled) all.Add(c);
            Dictionary<(int, int), (Collider, Collider)> now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    // Any parent-child link between the two transforms skips the pair here,
                    // whereas Unity groups colliders by their shared Rigidbody.
                    if (!(a.isTrigger || b.isTrigger) || Related(a.transform, b.transform) || !a.bounds.Intersects(b.bounds)) continue;
                    if (a.GetInstanceID() > b.GetInstanceID()) (a, b) = (b, a);
                    now[(a.GetInstanceID(), b.GetInstanceID())] = (a, b);
                }
            List<(Collider, Collider)> exited = new List<(Collider, Collider)>(), entered = new List<(Collider, Collider)>();
            foreach (var p in _pairs) if (!now.ContainsKey(p.Key)) exited.Add(p.Value);
            foreach (var p in now) if (!_pairs.ContainsKey(p.Key)) entered.Add(p.Value);
            _pairs.Clear();
            foreach (var p in now) _pairs[p.Key] = p.Value;
            // Exits are sent before enters, so a collider that leaves one trigger and enters
            // another in the same step hears OnTriggerExit first.
            foreach (var (a, b) in exited) Send("OnTriggerExit", a, b);
            foreach (var (a, b) in entered) Send("OnTriggerEnter", a, b);
        }

        internal static void Reset() { _pairs.Clear(); }

        static void Send(string message, Collider a, Collider b)
        {
            if (a) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            if (b) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }

        // Colliders of one hierarchy act as one compound body and never trigger each other.
        static bool Related(Transform a, Transform b) { return Above(a, b) || Above(b, a); }

        static bool Above(Transform p, Transform c)
        {
            for (; c != null; c = c.parent) if (c == p) return true;
            return false;
        }
    }
}
