// Stand-in for Unity's 2D physics (the engine is not here): box colliders as axis-aligned boxes around their transform,
// a point "raycast" that returns the box under the origin, and trigger-enter messages for boxes that start to overlap.
// No bodies, no forces, no rotation of boxes, no stay/exit messages.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual Vector2 Extent => Vector2.zero;

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;

        internal void Box(out Vector2 min, out Vector2 max)
        {
            Vector2 centre = (Vector2)transform.position + offset;
            Vector2 half = Extent / 2f;
            min = centre - half;
            max = centre + half;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;

        internal override Vector2 Extent => size == Vector2.zero ? ((RectTransform)transform).sizeDelta : size;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;

        public Transform transform => collider is null ? null : collider.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// Direction and distance are ignored. The result is the last live collider whose box
        /// contains the origin, and the hit point is the origin itself. Unity casts along the
        /// direction and reports where the ray first meets a collider.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            Collider2D hit = null;
            foreach (Collider2D c in Colliders())
            {
                c.Box(out Vector2 min, out Vector2 max);
                if (origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y)
                {
                    hit = c;
                }
            }
            return new RaycastHit2D { collider = hit, point = origin };
        }

        static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (Behaviour b in Engine.behaviours)
            {
                if (b is Collider2D c && c.Live)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        internal static void TriggerPass()
        {
            List<Collider2D> all = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                all[i].Box(out Vector2 aMin, out Vector2 aMax);
                for (int j = i + 1; j < all.Count; j++)
                {
                    if (!all[i].isTrigger && !all[j].isTrigger)
                    {
                        continue;
                    }
                    all[j].Box(out Vector2 bMin, out Vector2 bMax);
                    if (aMin.x < bMax.x && bMin.x < aMax.x && aMin.y < bMax.y && bMin.y < aMax.y)
                    {
                        now.Add((all[i], all[j]));
                        if (!touching.Contains((all[i], all[j])))
                        {
                            entered.Add((all[i], all[j]));
                        }
                    }
                }
            }
            touching = now;
            foreach ((Collider2D a, Collider2D b) in entered)
            {
                Tell(a.gameObject, b);
                Tell(b.gameObject, a);
            }
        }

        static void Tell(GameObject go, Collider2D other)
        {
            foreach (Component c in go.comps.ToArray())
            {
                if (c is Behaviour b && !b.destroyed)
                {
                    Engine.Send(b, "OnTriggerEnter2D", other);
                }
            }
        }
    }
}
