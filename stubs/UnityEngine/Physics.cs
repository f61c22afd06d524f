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
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        internal virtual bool Hit(Ray ray, out float distance) { distance = 0; return false; }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            if (!m_Enabled || !gameObject.activeInHierarchy || !Hit(ray, out d) || d > maxDistance) return false;
            // The hit normal here is always the reverse of the ray direction, whatever face is
            // struck, unlike Unity, which gives the surface normal of the face that was hit.
            hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this, normal = -ray.direction };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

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

    public class Rigidbody2D : Component
    {
        [SerializeField] Vector2 m_Velocity;
        [SerializeField] float m_AngularVelocity;
        [SerializeField] bool m_IsKinematic;
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        internal Vector2 Center { get { var s = transform.lossyScale; return (Vector2)transform.position + new Vector2(m_Offset.x * s.x, m_Offset.y * s.y); } }
        internal Vector2 Scale { get { var s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        static Physics2D() { EngineHost.Resetting += () => _touching.Clear(); }

        // A collider's world shape, worked out once per step.
        struct Body
        {
            public Collider2D c; public Rigidbody2D rb; public Vector2 center, half; public float radius; public bool circle;
            public Body(Collider2D c)
            {
                this.c = c;
                rb = c.attachedRigidbody;
                center = c.Center;
                var s = c.Scale;
                circle = c is CircleCollider2D;
                radius = circle ? ((CircleCollider2D)c).radius * Math.Max(s.x, s.y) : 0;
                half = circle ? new Vector2(radius, radius) : Vector2.Scale(((BoxCollider2D)c).size, s) / 2;
            }
        }

        static bool Overlap(Body a, Body b)
        {
            Vector2 d = a.center - b.center;
            if (Math.Abs(d.x) > a.half.x + b.half.x || Math.Abs(d.y) > a.half.y + b.half.y) return false;
            if (a.circle && b.circle) { var r = a.radius + b.radius; return d.sqrMagnitude <= r * r; }
            if (!a.circle && !b.circle) return true;
            var circle = a.circle ? a : b; var box = a.circle ? b : a;
            var near = new Vector2(Mathf.Clamp(circle.center.x, box.center.x - box.half.x, box.center.x + box.half.x),
                Mathf.Clamp(circle.center.y, box.center.y - box.half.y, box.center.y + box.half.y));
            return (circle.center - near).sqrMagnitude <= circle.radius * circle.radius;
        }

        static List<Body> Bodies()
        {
            return EngineHost.SceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>())
                .Where(c => c.enabled).Select(c => new Body(c)).ToList();
        }

        // Moves the bodies, then tells the objects whose colliders started (or stopped) overlapping.
        internal static void Step()
        {
            var dt = Time.fixedDeltaTime * Time.timeScale;
            foreach (var go in EngineHost.SceneObjects)
            {
                // Each Rigidbody2D moves only by its own velocity, with no gravity, drag or
                // collision response, and isKinematic is never read, unlike Unity, which applies
                // gravity to dynamic bodies and pushes colliding ones apart.
                var rb = go.GetComponent<Rigidbody2D>();
                if (rb == null || !go.activeInHierarchy) continue;
                go.transform.position += (Vector3)(rb.velocity * dt);
                if (rb.angularVelocity != 0) go.transform.Rotate(0, 0, rb.angularVelocity * dt);
            }
            var bodies = Bodies().OrderBy(b => b.center.x - b.half.x).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (var i = 0; i < bodies.Count; i++)
                for (var j = i + 1; j < bodies.Count && bodies[j].center.x - bodies[j].half.x <= bodies[i].center.x + bodies[i].half.x; j++)
                {
                    Body a = bodies[i], b = bodies[j];
                    // Two enabled colliders on different objects get messages even when neither
                    // has a Rigidbody2D, unlike Unity, which needs at least one rigidbody for a
                    // contact.
                    if (a.c.gameObject == b.c.gameObject || (a.rb != null && a.rb == b.rb)) continue;
                    if (Overlap(a, b)) now.Add(a.c.GetInstanceID() < b.c.GetInstanceID() ? (a.c, b.c) : (b.c, a.c));
                }
            // Only Enter and Exit are sent here; Unity also sends Stay messages for pairs that
            // keep touching.
            foreach (var pair in now)
                if (!_touching.Contains(pair)) Tell(pair.Item1, pair.Item2, "Enter");
            foreach (var pair in _touching)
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
                arg = new Collision2D { collider = other, otherCollider = self };
            }
            var message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            foreach (var c in self.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Messages.Invoke(mb, message, arg, true);
        }

    }
}
