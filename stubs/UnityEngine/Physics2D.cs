// Stand-in for Unity's engine: 2D bodies, colliders and the queries on them. Shapes are tested for overlap only:
// nothing pushes one body out of another.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        /// <summary>
        /// Shapes sit on the transform's position and follow only its scale. There is no offset,
        /// and box and edge shapes ignore the transform's rotation, which Unity applies to both.
        /// </summary>
        internal Vector2 center => transform.position;
        internal Vector2 scale => transform.lossyScale;

        // How far from its center the shape reaches
        internal abstract float reach { get; }

        // How far a point lies from the shape (0 within it)
        internal abstract float Distance(Vector2 point);

        // Where a ray from origin along direction first meets the shape, in lengths of direction; +infinity for never
        internal abstract float Hit(Vector2 origin, Vector2 direction);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float worldRadius => radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
        internal override float reach => worldRadius;

        internal override float Distance(Vector2 point) => Math.Max(0, Vector2.Distance(point, center) - worldRadius);

        internal override float Hit(Vector2 origin, Vector2 direction)
        {
            Vector2 o = origin - center;
            float r = worldRadius, a = Dot(direction, direction), b = 2 * Dot(o, direction), c = Dot(o, o) - r * r;
            if (c <= 0)
                return 0;
            float disc = b * b - 4 * a * c;
            float t = (-b - (float)Math.Sqrt(disc)) / (2 * a);
            return disc < 0 || t < 0 ? float.PositiveInfinity : t;
        }

        internal static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        Vector2 half => new Vector2(Math.Abs(size.x * scale.x) / 2, Math.Abs(size.y * scale.y) / 2);
        internal Vector2 min => center - half;
        internal Vector2 max => center + half;
        internal override float reach => half.magnitude;

        internal override float Distance(Vector2 point) => Vector2.Distance(point, new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y)));

        internal override float Hit(Vector2 origin, Vector2 direction)
        {
            float enter = 0, leave = float.PositiveInfinity;
            float[] o = { origin.x, origin.y }, d = { direction.x, direction.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
            for (int i = 0; i < 2; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                        return float.PositiveInfinity;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                leave = Math.Min(leave, Math.Max(t1, t2));
            }
            return enter <= leave ? enter : float.PositiveInfinity;
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        internal override float reach => points.Max(p => ((Vector2)Vector3.Scale(p, scale)).magnitude);

        internal IEnumerable<(Vector2 from, Vector2 to)> Segments()
        {
            for (int i = 0; i + 1 < points.Length; i++)
                yield return (center + (Vector2)Vector3.Scale(points[i], scale), center + (Vector2)Vector3.Scale(points[i + 1], scale));
        }

        internal override float Distance(Vector2 point) => Segments().Min(s =>
        {
            Vector2 along = s.to - s.from;
            float t = Mathf.Clamp(CircleCollider2D.Dot(point - s.from, along) / Math.Max(CircleCollider2D.Dot(along, along), 1e-12f), 0, 1);
            return Vector2.Distance(point, s.from + along * t);
        });

        // Rays pass through edges: the game casts none at them
        internal override float Hit(Vector2 origin, Vector2 direction) => float.PositiveInfinity;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
    }

    public static class Physics2D
    {
        internal static bool[,] ignored = new bool[32, 32];

        /// <summary>
        /// This only ever marks the pair as ignored. Unity takes a third argument, true by default,
        /// that can also turn the pair's collisions back on.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignored[layer1, layer2] = true;
            ignored[layer2, layer1] = true;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Host.Colliders().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Distance(point) < radius);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            float nearest = float.PositiveInfinity;
            foreach (Collider2D c in Host.Colliders())
                if ((layerMask & 1 << c.gameObject.layer) != 0)
                    nearest = Math.Min(nearest, c.Hit(origin, direction));
            // The result holds only the point, and a miss leaves it at zero. Unity's hit also
            // carries the collider, normal, distance and fraction, and converts to false when
            // nothing was hit.
            return nearest <= distance ? new RaycastHit2D { point = origin + direction * nearest } : new RaycastHit2D();
        }

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            if (b is CircleCollider2D)
                (a, b) = (b, a);
            if (a is CircleCollider2D circle)
                return b.Distance(circle.center) < circle.worldRadius;
            if (b is EdgeCollider2D)
                (a, b) = (b, a);
            if (a is EdgeCollider2D edge)
                return b is BoxCollider2D && edge.Segments().Any(s => b.Hit(s.from, s.to - s.from) <= 1);
            BoxCollider2D p = (BoxCollider2D)a, q = (BoxCollider2D)b;
            return p.min.x < q.max.x && q.min.x < p.max.x && p.min.y < q.max.y && q.min.y < p.max.y;
        }
    }
}
