// Stand-in for the Unity engine: 3D colliders with ray casts, and 2D physics (rigidbodies that move, overlap messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.GetComponent<Rigidbody>() : null; } }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal virtual bool Hit(Ray ray, out float distance) { distance = 0; return false; }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            if (!m_Enabled || !gameObject.activeInHierarchy || !Hit(ray, out d) || d > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this, normal = -ray.direction };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        // Slab test against the box in its own space.
        internal override bool Hit(Ray ray, out float distance)
        {
            distance = 0;
            var o = transform.InverseTransformPoint(ray.origin);
            var far = transform.InverseTransformPoint(ray.origin + ray.direction);
            var dir = far - o;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (var i = 0; i < 3; i++)
            {
                float lo = m_Center[i] - m_Size[i] / 2, hi = m_Center[i] + m_Size[i] / 2;
                if (Math.Abs(dir[i]) < 1e-8f) { if (o[i] < lo || o[i] > hi) return false; continue; }
                float a = (lo - o[i]) / dir[i], b = (hi - o[i]) / dir[i];
                tmin = Math.Max(tmin, Math.Min(a, b));
                tmax = Math.Min(tmax, Math.Max(a, b));
            }
            if (tmax < Math.Max(tmin, 0)) return false;
            distance = Vector3.Distance(ray.origin, transform.TransformPoint(o + dir * Math.Max(tmin, 0)));
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        internal override bool Hit(Ray ray, out float distance)
        {
            var s = transform.lossyScale;
            var r = m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            var l = transform.TransformPoint(m_Center) - ray.origin;
            var tca = Vector3.Dot(l, ray.direction);
            var d2 = l.sqrMagnitude - tca * tca;
            distance = 0;
            if (d2 > r * r) return false;
            var thc = (float)Math.Sqrt(r * r - d2);
            distance = tca - thc >= 0 ? tca - thc : tca + thc;
            return distance >= 0;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = new RaycastHit();
            var best = float.PositiveInfinity;
            foreach (var go in EngineHost.SceneObjects)
                foreach (var c in go.GetComponents<Collider>())
                {
                    RaycastHit h;
                    if (c.Raycast(ray, out h, maxDistance) && h.distance < best) { best = h.distance; hitInfo = h; }
                }
            return best < float.PositiveInfinity;
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity) { RaycastHit h; return Raycast(ray, out h, maxDistance); }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        [SerializeField] Vector2 m_Velocity;
        [SerializeField] float m_AngularVelocity;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] float m_GravityScale = 1;
        [SerializeField] float m_Mass = 1;
        [SerializeField] bool m_Simulated = true;
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public RigidbodyType2D bodyType { get { return m_IsKinematic ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } set { m_IsKinematic = value != RigidbodyType2D.Dynamic; } }
        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public bool simulated { get { return m_Simulated; } set { m_Simulated = value; } }
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public float rotation { get { return transform.eulerAngles.z; } set { transform.rotation = Quaternion.Euler(0, 0, value); } }
        public void MovePosition(Vector2 p) { position = p; }
        public void MoveRotation(float angle) { rotation = angle; }
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!m_IsKinematic) m_Velocity += mode == ForceMode2D.Impulse ? force / m_Mass : force / m_Mass * Time.fixedDeltaTime;
        }
        public void Sleep() { }
        public void WakeUp() { }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public Rigidbody2D otherRigidbody { get { return otherCollider.attachedRigidbody; } }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Vector2 relativeVelocity { get; internal set; }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        internal Vector2 Center { get { var s = transform.lossyScale; return (Vector2)transform.position + new Vector2(m_Offset.x * s.x, m_Offset.y * s.y); } }
        internal Vector2 Scale { get { var s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }
        public bool OverlapPoint(Vector2 p) { return Physics2D.Overlap(this, p); }
        public bool IsTouching(Collider2D other) { return Physics2D.Overlap(this, other); }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        internal float WorldRadius { get { var s = Scale; return m_Radius * Math.Max(s.x, s.y); } }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
        internal Vector2 Half { get { return Vector2.Scale(m_Size, Scale) / 2; } }
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        static Physics2D() { EngineHost.Resetting += () => _touching.Clear(); }

        // Moves the bodies, then tells the objects whose colliders started (or stopped) overlapping.
        internal static void Step()
        {
            var dt = Time.fixedDeltaTime * Time.timeScale;
            var objects = EngineHost.SceneObjects.Where(g => g.activeInHierarchy).ToList();
            foreach (var go in objects)
            {
                var rb = go.GetComponent<Rigidbody2D>();
                if (rb == null || !rb.simulated) continue;
                go.transform.position += (Vector3)(rb.velocity * dt);
                if (rb.angularVelocity != 0) go.transform.Rotate(0, 0, rb.angularVelocity * dt);
            }
            var colliders = objects.SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (var i = 0; i < colliders.Count; i++)
                for (var j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject) continue;
                    var ra = a.attachedRigidbody;
                    if (ra != null && ra == b.attachedRigidbody) continue;
                    if (Overlap(a, b)) now.Add((a, b));
                }
            foreach (var pair in now.ToArray())
                if (!_touching.Contains(pair)) Tell(pair.Item1, pair.Item2, "Enter");
            foreach (var pair in _touching.ToArray())
                if (!now.Contains(pair) && pair.Item1 && pair.Item2) Tell(pair.Item1, pair.Item2, "Exit");
            _touching.Clear();
            _touching.UnionWith(now);
        }

        static void Tell(Collider2D a, Collider2D b, string phase)
        {
            var trigger = a.isTrigger || b.isTrigger;
            Notify(a, b, trigger, phase);
            Notify(b, a, trigger, phase);
        }

        static void Notify(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (!self || !self.gameObject.activeInHierarchy) return;
            object arg = other;
            if (!trigger)
            {
                var rs = self.attachedRigidbody; var ro = other.attachedRigidbody;
                arg = new Collision2D
                {
                    collider = other, otherCollider = self,
                    relativeVelocity = (ro != null ? ro.velocity : Vector2.zero) - (rs != null ? rs.velocity : Vector2.zero)
                };
            }
            var message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            foreach (var c in self.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Messages.Invoke(mb, message, arg, true);
        }

        internal static bool Overlap(Collider2D c, Vector2 p)
        {
            var d = p - c.Center;
            if (c is CircleCollider2D circle) return d.sqrMagnitude <= circle.WorldRadius * circle.WorldRadius;
            var h = ((BoxCollider2D)c).Half;
            return Math.Abs(d.x) <= h.x && Math.Abs(d.y) <= h.y;
        }

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector2 ca = a.Center, cb = b.Center;
            var ka = a as CircleCollider2D; var kb = b as CircleCollider2D;
            if (ka != null && kb != null)
            {
                var r = ka.WorldRadius + kb.WorldRadius;
                return (ca - cb).sqrMagnitude <= r * r;
            }
            if (ka == null && kb == null)
            {
                Vector2 ha = ((BoxCollider2D)a).Half, hb = ((BoxCollider2D)b).Half;
                return Math.Abs(ca.x - cb.x) <= ha.x + hb.x && Math.Abs(ca.y - cb.y) <= ha.y + hb.y;
            }
            var circle = ka ?? kb;
            var box = (BoxCollider2D)(ka == null ? a : b);
            Vector2 bc = box.Center, half = box.Half, cc = circle.Center;
            var nearest = new Vector2(Mathf.Clamp(cc.x, bc.x - half.x, bc.x + half.x), Mathf.Clamp(cc.y, bc.y - half.y, bc.y + half.y));
            return (cc - nearest).sqrMagnitude <= circle.WorldRadius * circle.WorldRadius;
        }

        public static Collider2D OverlapPoint(Vector2 point)
        {
            return EngineHost.SceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>())
                .FirstOrDefault(c => c.enabled && Overlap(c, point));
        }
    }
}
