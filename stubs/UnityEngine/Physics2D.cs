// Stand-in for Unity's UnityEngine.Collider2D, CircleCollider2D, BoxCollider2D, Physics2D (ray casts), RaycastHit2D and LayerMask.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        // Distance along the unit world ray to the first hit; 0 when the ray starts inside.
        internal abstract bool Cast(Vector2 origin, Vector2 dir, out float distance);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Cast(Vector2 origin, Vector2 dir, out float distance)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            Vector2 m = origin - (Vector2)transform.TransformPoint(offset);
            float c = m.sqrMagnitude - r * r, b = Vector2.Dot(m, dir);
            distance = 0f;
            if (c <= 0f) return true;
            float disc = b * b - c;
            if (b > 0f || disc < 0f) return false;
            distance = -b - (float)Math.Sqrt(disc);
            return true;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool Cast(Vector2 origin, Vector2 dir, out float distance)
        {
            // The ray in the collider's local space, still parameterised by world distance.
            Vector3 o = transform.InverseTransformPoint(origin), d = transform.InverseTransformPoint(origin + dir) - o;
            float tMin = 0f, tMax = float.PositiveInfinity;
            distance = 0f;
            for (int i = 0; i < 2; i++)
            {
                float lo = (i == 0 ? offset.x - size.x / 2 : offset.y - size.y / 2), hi = lo + (i == 0 ? size.x : size.y);
                float p = i == 0 ? o.x : o.y, v = i == 0 ? d.x : d.y;
                if (Math.Abs(v) < 1e-9f) { if (p < lo || p > hi) return false; continue; }
                float t1 = (lo - p) / v, t2 = (hi - p) / v;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }

    /// <summary>
    /// Only point, distance and collider are set here; Unity's hit also carries a normal and
    /// fraction.
    /// </summary>
    public struct RaycastHit2D
    {
        public Vector2 point;
        public float distance;
        public Collider2D collider;
    }

    public static class Physics2D
    {
        // Enabled colliders of active objects on a layer in the mask, nearest first; a ray starting inside a collider hits it at its origin.
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            Vector2 dir = direction;
            dir.Normalize();
            var hits = new List<RaycastHit2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Cast(origin, dir, out float d) && d <= distance)
                    hits.Add(new RaycastHit2D { point = origin + dir * d, distance = d, collider = c });
            var nearest = hits.OrderBy(h => h.distance).Take(results.Length).ToArray();
            nearest.CopyTo(results, 0);
            return nearest.Length;
        }
    }

    public struct LayerMask
    {
        public static int NameToLayer(string name)
        {
            foreach (var e in Host.LayerNames) if (e.Value == name) return e.Key;
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames) { int l = NameToLayer(name); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
