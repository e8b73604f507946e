// Stand-in for Unity's 2D physics: bodies move by velocity; box and circle colliders (rotated, scaled) send
// trigger and collision messages; overlap and raycast queries with layer masks. No collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        [SerializeField] Vector2 m_Velocity;

        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parentRef)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // The collider's world shape: a circle (radius > 0) or an oriented box.
        internal struct Shape
        {
            public Vector2 center, axisX, axisY, half;
            public float radius;
            public Vector2 min, max;
        }

        internal Shape WorldShape()
        {
            var t = transform;
            var s = t.lossyScale;
            var axisX = ((Vector2)(t.rotation * Vector3.right)).normalized;
            var shape = new Shape { center = t.TransformPoint(m_Offset), axisX = axisX, axisY = new Vector2(-axisX.y, axisX.x) };
            if (this is CircleCollider2D c)
            {
                shape.radius = c.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
                shape.half = new Vector2(shape.radius, shape.radius);
                shape.axisX = Vector2.right;
                shape.axisY = Vector2.up;
            }
            else
            {
                var size = this is BoxCollider2D b ? b.size : Vector2.one;
                shape.half = new Vector2(Math.Abs(size.x * s.x) * 0.5f, Math.Abs(size.y * s.y) * 0.5f);
            }
            var ext = new Vector2(
                Math.Abs(shape.axisX.x) * shape.half.x + Math.Abs(shape.axisY.x) * shape.half.y,
                Math.Abs(shape.axisX.y) * shape.half.x + Math.Abs(shape.axisY.y) * shape.half.y);
            shape.min = shape.center - ext;
            shape.max = shape.center + ext;
            return shape;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static readonly Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>();
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        // The project's layer collision matrix: colliders of two ignored layers never touch.
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = layer1 < layer2 ? (layer1, layer2) : (layer2, layer1);
            if (ignore) ignoredLayers.Add(key); else ignoredLayers.Remove(key);
        }

        static List<(Collider2D collider, Collider2D.Shape shape)> Colliders()
        {
            var list = new List<(Collider2D, Collider2D.Shape)>();
            foreach (var b in Host.behaviours)
                if (b is Collider2D c && c.enabledApplied && !c.destroyed) list.Add((c, c.WorldShape()));
            return list;
        }

        // One fixed step: bodies move by their velocity, then touching pairs are found and told.
        internal static void Step(float dt)
        {
            foreach (var go in Host.Objects)
                if (go.activeInHierarchy)
                {
                    var rb = go.GetComponent<Rigidbody2D>();
                    if (rb != null && rb.velocity != Vector2.zero) go.transform.position += (Vector3)(rb.velocity * dt);
                }
            var all = Colliders();
            var bodies = new Rigidbody2D[all.Count];
            for (int i = 0; i < all.Count; i++) bodies[i] = all[i].collider.attachedRigidbody;
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < all.Count; i++)
            {
                if (bodies[i] == null) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    if (j == i || bodies[j] == (object)bodies[i] || bodies[j] != null && j < i) continue;
                    if (!Overlap(all[i].shape, all[j].shape)) continue;
                    var a = all[i].collider; var b = all[j].collider;
                    int la = a.gameObject.layer, lb = b.gameObject.layer;
                    if (ignoredLayers.Contains(la < lb ? (la, lb) : (lb, la))) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now[key] = a.isTrigger || b.isTrigger;
                }
            }
            var before = new List<KeyValuePair<(Collider2D, Collider2D), bool>>(touching);
            touching.Clear();
            foreach (var p in now) touching[p.Key] = p.Value;
            foreach (var p in before)
                if (!now.ContainsKey(p.Key) && p.Value)
                {
                    Tell(p.Key.Item1, "OnTriggerExit2D", p.Key.Item2);
                    Tell(p.Key.Item2, "OnTriggerExit2D", p.Key.Item1);
                }
            var seen = new HashSet<(Collider2D, Collider2D)>();
            foreach (var p in before) seen.Add(p.Key);
            foreach (var p in now)
            {
                if (seen.Contains(p.Key)) continue;
                var (a, b) = p.Key;
                // A pair that an earlier message of this step turned off or moved apart gets no message.
                if (!a.enabledApplied || !b.enabledApplied || !Overlap(a.WorldShape(), b.WorldShape()))
                {
                    touching.Remove(p.Key);
                    continue;
                }
                if (p.Value)
                {
                    Tell(a, "OnTriggerEnter2D", b);
                    Tell(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    Tell(a, "OnCollisionEnter2D", new Collision2D { collider = b, rigidbody = b.attachedRigidbody });
                    Tell(b, "OnCollisionEnter2D", new Collision2D { collider = a, rigidbody = a.attachedRigidbody });
                }
            }
        }

        // Sends the message to every script of the collider's object and of its body's object (disabled ones too, as Unity).
        static void Tell(Collider2D c, string message, object arg)
        {
            var go = c.gameObject;
            var rb = c.attachedRigidbody;
            foreach (var target in rb == null || rb.gameObject == go ? new[] { go } : new[] { go, rb.gameObject })
                if (!target.destroyed)
                    foreach (var comp in target.components.ToArray())
                        if (comp is MonoBehaviour m && !m.destroyed) Behaviour.Send(m, message, arg);
        }

        internal static void Reset() { touching.Clear(); }

        #region Geometry

        static bool Overlap(Collider2D.Shape a, Collider2D.Shape b)
        {
            if (a.max.x <= b.min.x || b.max.x <= a.min.x || a.max.y <= b.min.y || b.max.y <= a.min.y) return false;
            if (a.radius > 0f && b.radius > 0f) return (a.center - b.center).sqrMagnitude < (a.radius + b.radius) * (a.radius + b.radius);
            if (a.radius > 0f) return CircleBox(a.center, a.radius, b);
            if (b.radius > 0f) return CircleBox(b.center, b.radius, a);
            foreach (var axis in new[] { a.axisX, a.axisY, b.axisX, b.axisY })
            {
                float ra = a.half.x * Math.Abs(Vector2.Dot(a.axisX, axis)) + a.half.y * Math.Abs(Vector2.Dot(a.axisY, axis));
                float rb = b.half.x * Math.Abs(Vector2.Dot(b.axisX, axis)) + b.half.y * Math.Abs(Vector2.Dot(b.axisY, axis));
                if (Math.Abs(Vector2.Dot(b.center - a.center, axis)) >= ra + rb) return false;
            }
            return true;
        }

        static bool CircleBox(Vector2 center, float radius, Collider2D.Shape box)
        {
            var d = center - box.center;
            float x = Vector2.Dot(d, box.axisX), y = Vector2.Dot(d, box.axisY);
            var near = new Vector2(x - Mathf.Clamp(x, -box.half.x, box.half.x), y - Mathf.Clamp(y, -box.half.y, box.half.y));
            return near.sqrMagnitude < radius * radius;
        }

        // Distance along the ray (unit direction) to the shape, 0 when the origin is inside, or -1.
        static float RayDistance(Vector2 origin, Vector2 dir, Collider2D.Shape s)
        {
            var d = origin - s.center;
            if (s.radius > 0f)
            {
                float c = d.sqrMagnitude - s.radius * s.radius;
                if (c <= 0f) return 0f;
                float bq = Vector2.Dot(d, dir), disc = bq * bq - c;
                if (bq > 0f || disc < 0f) return -1f;
                return -bq - (float)Math.Sqrt(disc);
            }
            float[] o = { Vector2.Dot(d, s.axisX), Vector2.Dot(d, s.axisY) };
            float[] v = { Vector2.Dot(dir, s.axisX), Vector2.Dot(dir, s.axisY) };
            float[] h = { s.half.x, s.half.y };
            float tmin = 0f, tmax = float.PositiveInfinity;
            for (int k = 0; k < 2; k++)
            {
                if (Math.Abs(v[k]) < 1e-9f)
                {
                    if (Math.Abs(o[k]) > h[k]) return -1f;
                    continue;
                }
                float t1 = (-h[k] - o[k]) / v[k], t2 = (h[k] - o[k]) / v[k];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            return tmin <= tmax ? tmin : -1f;
        }

        #endregion

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var dir = direction.normalized;
            var hit = new RaycastHit2D();
            float best = float.PositiveInfinity;
            foreach (var (c, s) in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = RayDistance(origin, dir, s);
                if (t >= 0f && t <= distance && t < best)
                {
                    best = t;
                    hit = new RaycastHit2D { collider = c, point = origin + dir * t, distance = t };
                }
            }
            return hit;
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            var circle = new Collider2D.Shape { center = point, radius = radius, half = new Vector2(radius, radius), axisX = Vector2.right, axisY = Vector2.up };
            circle.min = point - circle.half;
            circle.max = point + circle.half;
            int n = 0;
            foreach (var (c, s) in Colliders())
                if (n < results.Length && (layerMask & (1 << c.gameObject.layer)) != 0 && Overlap(circle, s)) results[n++] = c;
            return n;
        }
    }
}
