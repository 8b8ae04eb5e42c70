// Stand-in for the Unity engine: plain top-down 2D physics. Bodies slide and turn under forces with drag,
// boxes overlap as rotated rectangles, touching solids push each other apart with an impulse, and the
// trigger and collision messages are raised when an overlap begins or ends.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class PhysicsMaterial2D : Object
    {
        /// <summary>
        /// Unity's PhysicsMaterial2D defaults to a bounciness of 0; here a new material, and a
        /// contact with no material at all, bounces with 0.5.
        /// </summary>
        public float bounciness = 0.5f;
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>Degrees a second, anticlockwise positive.</summary>
        public float angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        internal Vector2 force;
        internal float torque;

        /// <summary>
        /// Unity works the moment of inertia out from the attached collider shapes. This stub
        /// treats a BoxCollider2D as a solid box of its scaled size, mass × (w² + h²) / 12, so a 2
        /// by 1 box of mass 1 gives 5/12. With no box it uses mass × 0.1.
        /// </summary>
        internal float Inertia
        {
            get
            {
                var box = GetComponent<BoxCollider2D>();
                if (box == null) return mass * 0.1f;
                Vector3 s = transform.lossyScale;
                float w = box.size.x * Math.Abs(s.x), h = box.size.y * Math.Abs(s.y);
                return Math.Max(mass * (w * w + h * h) / 12f, 1e-4f);
            }
        }

        /// <summary>A force over the next step; off the centre it also turns the body.</summary>
        public void AddForceAtPosition(Vector2 f, Vector2 position)
        {
            Vector2 r = position - (Vector2)transform.position;
            force += f;
            torque += r.x * f.y - r.y * f.x;
        }

        public void AddTorque(float t) => torque += t;

        /// <summary>
        /// No gravity is applied, unlike Unity, where a body with the default gravity scale falls
        /// under Physics2D.gravity. Only the queued force, the queued torque and the drag change
        /// the motion.
        /// </summary>
        internal void Integrate(float dt)
        {
            velocity += force / mass * dt;
            angularVelocity += torque / Inertia * Mathf.Rad2Deg * dt;
            force = Vector2.zero;
            torque = 0;
            velocity *= 1f / (1f + dt * drag);
            angularVelocity *= 1f / (1f + dt * angularDrag);
            transform.position += (Vector3)(velocity * dt);
            Vector3 e = transform.eulerAngles;
            transform.rotation = Quaternion.Euler(e.x, e.y, e.z + angularVelocity * dt);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;

        internal virtual Vector2[] Corners() => new Vector2[0];

        public bool IsTouchingLayers() => IsTouchingLayers(-1);

        public bool IsTouchingLayers(int layerMask)
        {
            // Unity answers from the contacts of the last simulation step. This stub tests overlap
            // at the moment of the call, against any live collider, triggers included.
            foreach (Collider2D other in Physics2D.Colliders())
                if (other != this && (layerMask & (1 << other.gameObject.layer)) != 0 && Physics2D.Overlap(this, other, out _, out _))
                    return true;
            return false;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2[] Corners()
        {
            Vector2 h = size * 0.5f;
            return new[]
            {
                (Vector2)transform.TransformPoint(offset + new Vector2(-h.x, -h.y)),
                (Vector2)transform.TransformPoint(offset + new Vector2(h.x, -h.y)),
                (Vector2)transform.TransformPoint(offset + new Vector2(h.x, h.y)),
                (Vector2)transform.TransformPoint(offset + new Vector2(-h.x, h.y)),
            };
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
    }

    public class Collision2D
    {
        public GameObject gameObject => collider.gameObject;
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
        public Rigidbody2D rigidbody => collider?.attachedRigidbody;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static List<Collider2D> Colliders() =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.Live).ToList();

        /// <summary>Separating-axis test of two rotated boxes; normal points from a to b.</summary>
        internal static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth)
        {
            Vector2[] pa = a.Corners(), pb = b.Corners();
            normal = Vector2.zero;
            depth = float.MaxValue;
            if (pa.Length == 0 || pb.Length == 0) return false;
            foreach (Vector2[] poly in new[] { pa, pb })
                for (int i = 0; i < 2; i++)
                {
                    Vector2 edge = poly[i + 1] - poly[i];
                    Vector2 axis = new Vector2(-edge.y, edge.x).normalized;
                    if (axis == Vector2.zero) continue;
                    Project(pa, axis, out float minA, out float maxA);
                    Project(pb, axis, out float minB, out float maxB);
                    float d = Math.Min(maxA, maxB) - Math.Max(minA, minB);
                    if (d <= 0) return false;
                    if (d < depth)
                    {
                        depth = d;
                        normal = (minA + maxA) < (minB + maxB) ? axis : -axis;
                    }
                }
            return true;
        }

        static void Project(Vector2[] poly, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (Vector2 p in poly)
            {
                float d = Vector2.Dot(p, axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }

        static bool Inside(Vector2 p, Vector2[] poly)
        {
            for (int i = 0; i < 4; i++)
            {
                Vector2 e = poly[(i + 1) % 4] - poly[i], q = p - poly[i];
                if (e.x * q.y - e.y * q.x < 0) return false;
            }
            return true;
        }

        /// <summary>The mean of the corners of each box that lie in the other, so a face-to-face touch meets mid-face.</summary>
        static Vector2 ContactPoint(Collider2D a, Collider2D b)
        {
            Vector2[] pa = a.Corners(), pb = b.Corners();
            List<Vector2> inside = pa.Where(p => Inside(p, pb)).Concat(pb.Where(p => Inside(p, pa))).ToList();
            if (inside.Count == 0) return ((Vector2)a.transform.position + (Vector2)b.transform.position) * 0.5f;
            return inside.Aggregate(Vector2.zero, (sum, p) => sum + p) / inside.Count;
        }

        internal static void Simulate(float dt)
        {
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>()) rb.Integrate(dt);
            List<Collider2D> cols = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var began = new List<(Collider2D, Collider2D, Collision2D, Collision2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == rb) continue;
                    if (!Overlap(a, b, out Vector2 n, out float depth)) continue;
                    now.Add((a, b));
                    Collision2D ca = null, cb = null;
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        Vector2 point = ContactPoint(a, b);
                        // Only the first collider's material is used when it has one; Unity mixes
                        // the bounciness of both colliders. No friction is applied.
                        Push(ra, rb, n, depth, point, a.sharedMaterial ?? b.sharedMaterial);
                        // Each collision carries a single contact point, where Unity can report up
                        // to two for a pair of boxes.
                        ca = new Collision2D { collider = b, contacts = new[] { new ContactPoint2D { point = point, normal = -n } } };
                        cb = new Collision2D { collider = a, contacts = new[] { new ContactPoint2D { point = point, normal = n } } };
                    }
                    if (!touching.Contains((a, b))) began.Add((a, b, ca, cb));
                }
            var ended = touching.Where(p => !now.Contains(p)).ToList();
            touching = now;
            foreach (var (a, b, ca, cb) in began)
            {
                if (ca == null)
                {
                    Message(a, "OnTriggerEnter2D", b);
                    Message(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    Message(a, "OnCollisionEnter2D", ca);
                    Message(b, "OnCollisionEnter2D", cb);
                }
            }
            // Only trigger pairs get an exit message. OnCollisionExit2D and the stay messages,
            // which Unity also sends, are never raised here.
            foreach (var (a, b) in ended)
                if (a.isTrigger || b.isTrigger)
                {
                    Message(a, "OnTriggerExit2D", b);
                    Message(b, "OnTriggerExit2D", a);
                }
        }

        static void Message(Collider2D self, string message, object arg)
        {
            if (self.destroyed || !self.gameObject.activeInHierarchy) return;
            Engine.SendToObject(self.gameObject, message, arg);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) Engine.SendToObject(rb.gameObject, message, arg);
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        /// <summary>Moves the two bodies apart along the normal and exchanges momentum with an impulse.</summary>
        static void Push(Rigidbody2D a, Rigidbody2D b, Vector2 n, float depth, Vector2 point, PhysicsMaterial2D material)
        {
            float ia = a == null ? 0 : 1f / a.mass, ib = b == null ? 0 : 1f / b.mass;
            if (ia + ib <= 0) return;
            Vector2 shift = n * (depth / (ia + ib));
            if (a != null) a.transform.position -= (Vector3)(shift * ia);
            if (b != null) b.transform.position += (Vector3)(shift * ib);
            Vector2 rA = a == null ? Vector2.zero : point - (Vector2)a.transform.position;
            Vector2 rB = b == null ? Vector2.zero : point - (Vector2)b.transform.position;
            Vector2 vA = a == null ? Vector2.zero : a.velocity + new Vector2(-rA.y, rA.x) * (a.angularVelocity * Mathf.Deg2Rad);
            Vector2 vB = b == null ? Vector2.zero : b.velocity + new Vector2(-rB.y, rB.x) * (b.angularVelocity * Mathf.Deg2Rad);
            float approach = Vector2.Dot(vB - vA, n);
            if (approach >= 0) return;
            float e = material == null ? 0.5f : material.bounciness;
            float invI = (a == null ? 0 : Cross(rA, n) * Cross(rA, n) / a.Inertia) + (b == null ? 0 : Cross(rB, n) * Cross(rB, n) / b.Inertia);
            float j = -(1 + e) * approach / (ia + ib + invI);
            Vector2 impulse = n * j;
            if (a != null)
            {
                a.velocity -= impulse * ia;
                a.angularVelocity -= Cross(rA, impulse) / a.Inertia * Mathf.Rad2Deg;
            }
            if (b != null)
            {
                b.velocity += impulse * ib;
                b.angularVelocity += Cross(rB, impulse) / b.Inertia * Mathf.Rad2Deg;
            }
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) => RaycastAll(origin, direction, distance, DefaultRaycastLayers);

        /// <summary>Every collider the ray meets within the distance, nearest first; one that holds the origin is met at 0.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector2[] p = c.Corners();
                if (p.Length == 0) continue;
                if (Inside(origin, p))
                {
                    hits.Add(new RaycastHit2D { collider = c, point = origin, normal = -dir, distance = 0 });
                    continue;
                }
                float best = float.MaxValue;
                Vector2 bestNormal = Vector2.zero;
                for (int i = 0; i < 4; i++)
                {
                    Vector2 s = p[i], e = p[(i + 1) % 4] - p[i];
                    float den = Cross(dir, e);
                    if (Math.Abs(den) < 1e-8f) continue;
                    float t = Cross(s - origin, e) / den, u = Cross(s - origin, dir) / den;
                    if (t >= 0 && u >= 0 && u <= 1 && t < best)
                    {
                        best = t;
                        bestNormal = new Vector2(e.y, -e.x).normalized;
                    }
                }
                if (best <= distance)
                    hits.Add(new RaycastHit2D { collider = c, point = origin + dir * best, normal = bestNormal, distance = best });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
