// Stand-in for Unity's engine (UnityEngine physics): colliders as boxes, point overlaps and +z ray casts against their bounds.
using System;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one, center;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(center, s), Abs(Vector3.Scale(size, s)));
            }
        }
        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public static class Physics
    {
        // The nearest enabled, active collider whose box the ray meets (the stand-in camera casts along +z).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (var c in EngineHost.ActiveComponents().OfType<Collider>())
            {
                if (!c.enabled || c.m_destroyed || !c.bounds.IntersectRay(ray, out float d) || d > maxDistance || d >= best) continue;
                best = d;
                hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(d) };
            }
            return hitInfo.collider != null;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        protected virtual Vector2 Size => Vector2.one;
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, p = transform.position;
                Vector2 size = Size;
                return new Bounds(new Vector3(p.x + offset.x * s.x, p.y + offset.y * s.y, p.z),
                    new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        protected override Vector2 Size => size;
    }

    // Its outline is taken as the box of the sprite on the same object.
    public class PolygonCollider2D : Collider2D
    {
        protected override Vector2 Size
        {
            get
            {
                var sr = GetComponent<SpriteRenderer>();
                return sr != null && sr.sprite != null ? (Vector2)sr.sprite.bounds.size : Vector2.one;
            }
        }
    }

    public static class Physics2D
    {
        // Enabled colliders on active objects in the layer mask that hold the point, nearest the camera (lowest z) first.
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = ~0) =>
            EngineHost.ActiveComponents().OfType<Collider2D>()
                .Where(c => c.enabled && !c.m_destroyed && ((1 << c.gameObject.layer) & layerMask) != 0 && c.OverlapPoint(point))
                .OrderBy(c => c.transform.position.z).ToArray();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = ~0) => OverlapPointAll(point, layerMask).FirstOrDefault();
    }
}
