// Stand-in for the Unity engine: 2D physics (Rigidbody2D, colliders, contacts and messages, queries, layers).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // Bodies are dynamic and never spin here, so FreezeRotation is all the constraints there are.
    public enum RigidbodyConstraints2D { FreezeRotation = 4 }

    public sealed class Rigidbody2D : Component
    {
        Vector2 m_Velocity;
        public float gravityScale = 1f;
        /// <summary>
        /// Stored but never read, so unlike Unity no constraint takes effect; bodies here never
        /// rotate in any case.
        /// </summary>
        public RigidbodyConstraints2D constraints;
        [NonSerialized] bool hasMove;
        [NonSerialized] Vector2 movePos;

        public Vector2 linearVelocity { get => m_Velocity; set => m_Velocity = value; }
        public void MovePosition(Vector2 position) { movePos = position; hasMove = true; }

        internal void Step(float dt)
        {
            m_Velocity += Physics2D.gravity * gravityScale * dt;
            Vector3 p = transform.position;
            if (hasMove) { hasMove = false; Physics2D.Sweep(this, movePos - new Vector2(p.x, p.y)); }
            else if (m_Velocity.x != 0f || m_Velocity.y != 0f) transform.position = new Vector3(p.x + m_Velocity.x * dt, p.y + m_Velocity.y * dt, p.z);
        }

        internal void Push(Vector2 d) { transform.position += new Vector3(d.x, d.y, 0f); }
    }

    internal struct Shape2D { public Vector2 c, h; public float r; public bool circle; }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                var s = GetShape();
                Vector2 h = s.circle ? new Vector2(s.r, s.r) : s.h;
                return new Bounds(new Vector3(s.c.x, s.c.y, transform.position.z), new Vector3(h.x * 2f, h.y * 2f, 0f));
            }
        }

        internal abstract Shape2D GetShape();

        internal Vector2 WorldCenter()
        {
            var t = transform; Vector3 s = t.lossyScale;
            return t.position + t.rotation * new Vector3(offset.x * s.x, offset.y * s.y, 0f);
        }

        // World half extents of a box of the given local size, as its axis-aligned bounds under rotation.
        internal Shape2D Box(Vector2 size)
        {
            // A rotated box collides as its larger axis-aligned bound, unlike Unity's true
            // oriented box: a 1 by 1 box turned 45 degrees gets c = n = 0.707 and half extents of
            // 0.707 each, a square about 1.41 wide.
            var t = transform; Vector3 s = t.lossyScale; Vector3 ax = t.rotation * Vector3.right;
            float hx = Math.Abs(size.x * s.x) * 0.5f, hy = Math.Abs(size.y * s.y) * 0.5f;
            float c = Math.Abs(ax.x), n = Math.Abs(ax.y);
            return new Shape2D { c = WorldCenter(), h = new Vector2(c * hx + n * hy, n * hx + c * hy) };
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Shape2D GetShape()
        {
            Vector3 s = transform.lossyScale;
            return new Shape2D { c = WorldCenter(), r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)), circle = true };
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Shape2D GetShape() => Box(size);
    }

    public sealed class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// The capsule is handled as the box of its size, so it touches things near its ends sooner
        /// than Unity's capsule with rounded ends.
        /// </summary>
        internal override Shape2D GetShape() => Box(size);
    }

    /// <summary>
    /// This Collision2D carries only the other collider, its Rigidbody2D, GameObject and Transform;
    /// Unity's also reports contact points, relative velocity and the own collider and body.
    /// </summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D other)
        {
            collider = other; rigidbody = other.attachedRigidbody;
            gameObject = other.gameObject; transform = other.gameObject.transform;
        }
        public Collider2D collider { get; }
        public Rigidbody2D rigidbody { get; }
        public GameObject gameObject { get; }
        public Transform transform { get; }
    }

    /// <summary>
    /// NameToLayer gives -1 for every name but Default here, whereas Unity also resolves its other
    /// built-in layers, such as UI as 5, and any user layers.
    /// </summary>
    public struct LayerMask
    {
        // Only the Default layer (0) is asked for by name.
        public static int NameToLayer(string layerName) => layerName == "Default" ? 0 : -1;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float Touch = 0.01f;

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y) =>
                ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2) || ReferenceEquals(x.Item1, y.Item2) && ReferenceEquals(x.Item2, y.Item1);
            public int GetHashCode((Collider2D, Collider2D) p) => RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
        }
        static readonly PairComparer comparer = new PairComparer();
        static readonly HashSet<(Collider2D, Collider2D)> ignoredPairs = new HashSet<(Collider2D, Collider2D)>(comparer);
        static readonly bool[,] ignoredLayers = new bool[32, 32];
        static List<((Collider2D, Collider2D) pair, bool trigger)> contacts = new List<((Collider2D, Collider2D), bool)>();

        internal static void Reset()
        {
            ignoredPairs.Clear(); Array.Clear(ignoredLayers); contacts.Clear();
            gravity = new Vector2(0f, -9.81f);
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { ignoredPairs.Add((collider1, collider2)); }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore; }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var probe = new Shape2D { c = point, r = radius, circle = true };
            var hits = new List<Collider2D>();
            foreach (var c in LiveColliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && Separation(probe, c.GetShape(), out _) <= 0f) hits.Add(c);
            return hits.ToArray();
        }

        static List<Collider2D> LiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (var go in Engine.SceneObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.GetComponents<Collider2D>()) if (c.enabled) list.Add(c);
            return list;
        }

        static bool Ignored(Collider2D a, Collider2D b) => ignoredLayers[a.gameObject.layer & 31, b.gameObject.layer & 31] || ignoredPairs.Contains((a, b));

        static bool Live(Component c) => !ReferenceEquals(c, null) && !c.destroyed && c.gameObject != null && c.gameObject.activeInHierarchy;

        // A MovePosition goes through the world in steps of at most 0.1, each pushed back out of the static
        // solid colliders it enters, so a wall stops it however far beyond the wall the position lies.
        internal static void Sweep(Rigidbody2D body, Vector2 d)
        {
            var own = new List<Collider2D>(); var walls = new List<Collider2D>();
            foreach (var c in LiveColliders())
                if (c.isTrigger) continue;
                else if (ReferenceEquals(c.attachedRigidbody, body)) own.Add(c);
                else if (c.attachedRigidbody == null) walls.Add(c);
            int steps = Math.Max(1, (int)MathF.Ceiling(d.magnitude / 0.1f));
            for (int i = 0; i < steps; i++)
            {
                body.Push(d / steps);
                foreach (var o in own)
                    foreach (var w in walls)
                    {
                        if (Ignored(o, w)) continue;
                        float sep = Separation(o.GetShape(), w.GetShape(), out Vector2 n);
                        if (sep < 0f) body.Push(n * sep);
                    }
            }
        }

        internal static void Simulate(float dt)
        {
            foreach (var go in Engine.SceneObjects())
                if (go.activeInHierarchy)
                    foreach (var rb in go.GetComponents<Rigidbody2D>()) rb.Step(dt);

            ignoredPairs.RemoveWhere(p => p.Item1.destroyed || p.Item2.destroyed);
            var cols = LiveColliders();
            int n = cols.Count;
            var rbs = new Rigidbody2D[n];
            var shapes = new Shape2D[n];
            var byBody = new Dictionary<Rigidbody2D, List<int>>();
            for (int i = 0; i < n; i++)
            {
                rbs[i] = cols[i].attachedRigidbody;
                shapes[i] = cols[i].GetShape();
                if (rbs[i] != null) { if (!byBody.TryGetValue(rbs[i], out var l)) byBody[rbs[i]] = l = new List<int>(); l.Add(i); }
            }
            void Move(Rigidbody2D rb, Vector2 d)
            {
                rb.Push(d);
                foreach (int k in byBody[rb]) shapes[k] = cols[k].GetShape();
            }

            var now = new List<((Collider2D, Collider2D) pair, bool trigger)>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    Rigidbody2D ra = rbs[i], rb = rbs[j];
                    if (ReferenceEquals(a.gameObject, b.gameObject) || ra != null && ReferenceEquals(ra, rb)) continue;
                    if (ra == null && rb == null) continue;
                    if (Ignored(a, b)) continue;
                    if (!Near(shapes[i], shapes[j])) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (Separation(shapes[i], shapes[j], out _) <= 0f) now.Add(((a, b), true));
                        continue;
                    }
                    bool da = ra != null, db = rb != null;
                    float sep = Separation(shapes[i], shapes[j], out Vector2 nrm);
                    if (sep < 0f)
                    {
                        float pen = -sep;
                        // Two dynamic bodies split the overlap and the closing speed half and half
                        // whatever their masses, as this stub has no mass, whereas Unity weighs
                        // the response by mass.
                        if (da && db)
                        {
                            Move(ra, -nrm * (pen * 0.5f)); Move(rb, nrm * (pen * 0.5f));
                            float rel = Vector2.Dot(ra.linearVelocity - rb.linearVelocity, nrm);
                            if (rel > 0f) { ra.linearVelocity -= nrm * (rel * 0.5f); rb.linearVelocity += nrm * (rel * 0.5f); }
                        }
                        else if (da)
                        {
                            Move(ra, -nrm * pen);
                            // Only the speed into the other shape is removed and the tangential
                            // part stays, so bodies slide without friction or bounce, unlike
                            // Unity's default physics material, which applies a friction of 0.4.
                            float vn = Vector2.Dot(ra.linearVelocity, nrm);
                            if (vn > 0f) ra.linearVelocity -= nrm * vn;
                        }
                        else
                        {
                            Move(rb, nrm * pen);
                            float vn = Vector2.Dot(rb.linearVelocity, -nrm);
                            if (vn > 0f) rb.linearVelocity += nrm * vn;
                        }
                        sep = Separation(shapes[i], shapes[j], out _);
                    }
                    if (sep <= Touch) now.Add(((a, b), false));
                }

            var before = new Dictionary<(Collider2D, Collider2D), bool>(comparer);
            foreach (var c in contacts) before[c.pair] = c.trigger;
            var after = new Dictionary<(Collider2D, Collider2D), bool>(comparer);
            foreach (var c in now) after[c.pair] = c.trigger;
            var old = contacts;
            contacts = now;

            foreach (var c in now)
            {
                bool stay = before.TryGetValue(c.pair, out bool was) && was == c.trigger;
                Notify(c.pair, c.trigger, stay ? "Stay2D" : "Enter2D");
            }
            foreach (var c in old)
                if (!after.TryGetValue(c.pair, out bool t) || t != c.trigger) Notify(c.pair, c.trigger, "Exit2D");
        }

        static void Notify((Collider2D a, Collider2D b) p, bool trigger, string phase)
        {
            string msg = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Send(p.a, p.b, msg, trigger);
            Send(p.b, p.a, msg, trigger);
        }

        static void Send(Collider2D self, Collider2D other, string msg, bool trigger)
        {
            if (!Live(self)) return;
            object arg = trigger ? other : new Collision2D(other);
            var go = self.gameObject;
            var body = self.attachedRigidbody;
            go.SendMessageToScripts(msg, arg);
            if (body != null && !ReferenceEquals(body.gameObject, go) && body.gameObject.activeInHierarchy) body.gameObject.SendMessageToScripts(msg, arg);
        }

        static Vector2 Half(Shape2D s) => s.circle ? new Vector2(s.r, s.r) : s.h;

        static bool Near(Shape2D a, Shape2D b)
        {
            Vector2 ha = Half(a), hb = Half(b);
            return Math.Abs(a.c.x - b.c.x) <= ha.x + hb.x + Touch * 2f && Math.Abs(a.c.y - b.c.y) <= ha.y + hb.y + Touch * 2f;
        }

        // Signed distance between two shapes (negative when they overlap) and the unit normal from a to b.
        static float Separation(Shape2D a, Shape2D b, out Vector2 n)
        {
            if (a.circle && b.circle)
            {
                Vector2 d = b.c - a.c; float dist = d.magnitude;
                n = dist > 1e-6f ? d / dist : Vector2.up;
                return dist - a.r - b.r;
            }
            if (a.circle) return CircleBox(a, b, out n);
            if (b.circle) { float s = CircleBox(b, a, out n); n = -n; return s; }
            float dx = b.c.x - a.c.x, dy = b.c.y - a.c.y;
            float ox = a.h.x + b.h.x - Math.Abs(dx), oy = a.h.y + b.h.y - Math.Abs(dy);
            Vector2 nx = new Vector2(dx < 0f ? -1f : 1f, 0f), ny = new Vector2(0f, dy < 0f ? -1f : 1f);
            if (ox > 0f && oy > 0f) { if (ox <= oy) { n = nx; return -ox; } n = ny; return -oy; }
            if (ox <= 0f && oy <= 0f) { n = new Vector2(nx.x * -ox, ny.y * -oy).normalized; return MathF.Sqrt(ox * ox + oy * oy); }
            if (ox <= 0f) { n = nx; return -ox; }
            n = ny; return -oy;
        }

        // Circle a against box b; the normal points from the circle toward the box.
        static float CircleBox(Shape2D a, Shape2D b, out Vector2 n)
        {
            Vector2 min = b.c - b.h, max = b.c + b.h, p = a.c;
            bool inside = p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y;
            if (!inside)
            {
                Vector2 q = new Vector2(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y));
                Vector2 d = q - p; float dist = d.magnitude;
                n = dist > 1e-6f ? d / dist : (b.c - p).normalized;
                return dist - a.r;
            }
            float left = p.x - min.x, right = max.x - p.x, down = p.y - min.y, up = max.y - p.y;
            float m = Math.Min(Math.Min(left, right), Math.Min(down, up));
            if (m == left) n = Vector2.right; else if (m == right) n = Vector2.left; else if (m == down) n = Vector2.up; else n = Vector2.down;
            return -(m + a.r);
        }
    }
}
