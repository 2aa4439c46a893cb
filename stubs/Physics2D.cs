// Stand-in for the Unity engine: 2D physics of axis-aligned boxes and straight edges.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Two-point edges are joined once, but with three or more points Edges also joins the last
    /// point back to the first, so the chain is closed. In Unity an EdgeCollider2D is an open
    /// chain. Like the box, the points here are offset and scaled by the transform but never
    /// rotated.
    /// </summary>
    public enum ForceMode2D
    {
        Force,
        Impulse,
    }

    public abstract class Collider2D : Behaviour
    {
        public Bounds bounds
        {
            get
            {
                Vector2[] outline = Outline();
                Vector2 min = new Vector2(outline.Min(p => p.x), outline.Min(p => p.y));
                Vector2 max = new Vector2(outline.Max(p => p.x), outline.Max(p => p.y));
                return new Bounds((min + max) / 2, max - min);
            }
        }

        /// <summary>
        /// In world space: a box's four corners, an edge's two ends.
        /// </summary>
        internal abstract Vector2[] Outline();

        internal virtual bool Contains(Vector2 point)
        {
            return false;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }

        /// <summary>
        /// The box is built from the position and lossyScale only, so it stays axis-aligned, unlike
        /// Unity's BoxCollider2D, which turns with the transform's rotation.
        /// </summary>
        internal override Vector2[] Outline()
        {
            Vector3 scale = transform.lossyScale;
            Vector2 center = transform.position + Vector3.Scale(offset, scale);
            Vector2 extents = new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) / 2;
            return Physics2D.Box(center - extents, center + extents);
        }

        internal override bool Contains(Vector2 point)
        {
            Bounds box = bounds;
            return point.x >= box.min.x && point.x <= box.max.x && point.y >= box.min.y && point.y <= box.max.y;
        }
    }

    /// <summary>
    /// One straight segment between its two points.
    /// </summary>
    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal override Vector2[] Outline()
        {
            return points.Select(p => (Vector2)(transform.position + Vector3.Scale(p, transform.lossyScale))).ToArray();
        }
    }

    public class Rigidbody2D : Component
    {
        private Vector2 force;

        public Vector2 linearVelocity { get; set; }
        public float gravityScale { get; set; } = 1;
        public float mass { get; set; } = 1;

        public float linearVelocityX
        {
            get => linearVelocity.x;
            set => linearVelocity = new Vector2(value, linearVelocity.y);
        }

        public float linearVelocityY
        {
            get => linearVelocity.y;
            set => linearVelocity = new Vector2(linearVelocity.x, value);
        }

        /// <summary>
        /// A force acts over the next step; an impulse changes the velocity at once.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
                linearVelocity += force / mass;
            else
                this.force += force;
        }

        /// <summary>
        /// Forces and gravity change the velocity, the velocity moves the body, and a body left
        /// overlapping a collider without a Rigidbody2D is pushed out the shortest way and loses
        /// its speed into that surface.
        /// </summary>
        internal void Step(float step, Collider2D[] colliders)
        {
            linearVelocity += (force / mass + Physics2D.gravity * gravityScale) * step;
            force = Vector2.zero;
            transform.position += (Vector3)(linearVelocity * step);

            Collider2D own = GetComponent<Collider2D>();
            if (own == null)
                return;

            foreach (Collider2D other in colliders)
            {
                // Any collider on an object with a Rigidbody2D is passed over, the body's own
                // collider included. So two bodies never collide here, unlike dynamic bodies in
                // Unity.
                if (other.GetComponent<Rigidbody2D>() != null || !Physics2D.Penetration(own.Outline(), other.Outline(), out Vector2 push))
                    continue;

                transform.position += (Vector3)push;
                Vector2 normal = push.normalized;
                float into = Vector2.Dot(linearVelocity, normal);
                // Only the speed into the surface is removed. There is no friction or bounce,
                // unlike Unity, which applies its default physics material.
                if (into < 0)
                    linearVelocity -= into * normal;
            }
        }
    }

    /// <summary>
    /// No implicit bool conversion is defined here, unlike Unity's RaycastHit2D. A miss is the
    /// default value, whose collider is null.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; }
        public Vector2 point { get; }
        public Vector2 normal { get; }
        public float distance { get; }

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        /// <summary>
        /// Nearest first. A ray that starts inside a collider hits it where it starts; a zero
        /// direction tests the point itself.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D collider in Colliders(layerMask))
            {
                if (collider.Contains(origin))
                {
                    hits.Add(new RaycastHit2D(collider, origin, -dir, 0));
                    continue;
                }

                RaycastHit2D? nearest = null;
                foreach ((Vector2 a, Vector2 b) in Edges(collider.Outline()))
                {
                    Vector2 edge = b - a;
                    float denominator = Cross(dir, edge);
                    if (Math.Abs(denominator) < 1E-09f)
                        continue;

                    float t = Cross(a - origin, edge) / denominator;
                    float s = Cross(a - origin, dir) / denominator;
                    if (t < 0 || t > distance || s < 0 || s > 1 || (nearest != null && t >= nearest.Value.distance))
                        continue;

                    Vector2 normal = new Vector2(edge.y, -edge.x).normalized;
                    nearest = new RaycastHit2D(collider, origin + dir * t, Vector2.Dot(normal, dir) > 0 ? -normal : normal, t);
                }
                if (nearest != null)
                    hits.Add(nearest.Value);
            }
            return hits.OrderBy(hit => hit.distance).ToArray();
        }

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            Vector2 min = new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y));
            Vector2 max = new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y));
            return Colliders(layerMask).FirstOrDefault(collider => Penetration(Box(min, max), collider.Outline(), out _));
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Colliders(layerMask).FirstOrDefault(collider => collider.Contains(point) || Edges(collider.Outline()).Any(edge => Distance(point, edge.a, edge.b) < radius));
        }

        internal static void Simulate(float step)
        {
            Collider2D[] colliders = Colliders(~0).ToArray();
            foreach (Rigidbody2D body in SceneManager.ActiveComponents().OfType<Rigidbody2D>().ToArray())
            {
                body.Step(step, colliders);
            }
        }

        internal static Vector2[] Box(Vector2 min, Vector2 max)
        {
            return new[] { min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y) };
        }

        /// <summary>
        /// Separating axes: false where the outlines don't overlap, else the shortest push that
        /// moves a out of b.
        /// </summary>
        internal static bool Penetration(Vector2[] a, Vector2[] b, out Vector2 push)
        {
            push = Vector2.zero;
            float shortest = float.PositiveInfinity;
            foreach ((Vector2 from, Vector2 to) in Edges(a).Concat(Edges(b)))
            {
                Vector2 axis = new Vector2(to.y - from.y, from.x - to.x).normalized;
                float minA = a.Min(p => Vector2.Dot(p, axis));
                float maxA = a.Max(p => Vector2.Dot(p, axis));
                float minB = b.Min(p => Vector2.Dot(p, axis));
                float maxB = b.Max(p => Vector2.Dot(p, axis));
                float overlap = Math.Min(maxA - minB, maxB - minA);
                if (overlap <= 0)
                    return false;

                if (overlap < shortest)
                {
                    shortest = overlap;
                    push = axis * (maxA - minB < maxB - minA ? -overlap : overlap);
                }
            }
            return true;
        }

        private static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return SceneManager.ActiveComponents().OfType<Collider2D>().Where(collider => collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0);
        }

        private static IEnumerable<(Vector2 a, Vector2 b)> Edges(Vector2[] outline)
        {
            int count = outline.Length == 2 ? 1 : outline.Length;
            for (int i = 0; i < count; i++)
            {
                yield return (outline[i], outline[(i + 1) % outline.Length]);
            }
        }

        private static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        private static float Distance(Vector2 point, Vector2 a, Vector2 b)
        {
            Vector2 edge = b - a;
            float along = Math.Clamp(Vector2.Dot(point - a, edge) / Vector2.Dot(edge, edge), 0, 1);
            return (point - (a + edge * along)).magnitude;
        }
    }
}
