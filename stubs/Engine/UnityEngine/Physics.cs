// Stand-in for Unity's UnityEngine.Physics (engine not available here): rays against collider shapes, capsules against collider world bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static List<Collider> Colliders(int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c != null && c.gameObject.activeInHierarchy && ((1 << c.gameObject.layer) & layerMask) != 0)
                {
                    result.Add(c);
                }
            }
            return result;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in Colliders(layerMask))
            {
                RaycastHit hit = new RaycastHit();
                if (c.RaycastLocal(ray, maxDistance, ref hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                if (SegmentBoxDistance(start, end, b.min, b.max) <= radius)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Vector3 dir = direction.normalized;
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                Vector3 lo = b.min;
                Vector3 hi = b.max;
                // Unity does not report colliders the capsule already overlaps at its start.
                if (SegmentBoxDistance(point1, point2, lo, hi) <= radius)
                {
                    continue;
                }
                float reach = (b.center - point1).magnitude + (point2 - point1).magnitude + b.extents.magnitude + radius;
                float limit = Math.Min(maxDistance, reach);
                Func<float, float> gap = s => SegmentBoxDistance(point1 + dir * s, point2 + dir * s, lo, hi);
                if (gap(MinimizeConvex(gap, 0f, limit)) <= radius)
                {
                    return true;
                }
            }
            return false;
        }

        // Convex along the segment, so a ternary search finds the minimum.
        static float SegmentBoxDistance(Vector3 a, Vector3 b, Vector3 lo, Vector3 hi)
        {
            Vector3 ab = b - a;
            Func<float, float> dist = t => PointBoxDistance(a + ab * t, lo, hi);
            return dist(MinimizeConvex(dist, 0f, 1f));
        }

        static float PointBoxDistance(Vector3 p, Vector3 lo, Vector3 hi)
        {
            float dx = Math.Max(Math.Max(lo.x - p.x, 0f), p.x - hi.x);
            float dy = Math.Max(Math.Max(lo.y - p.y, 0f), p.y - hi.y);
            float dz = Math.Max(Math.Max(lo.z - p.z, 0f), p.z - hi.z);
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        static float MinimizeConvex(Func<float, float> f, float lo, float hi)
        {
            float start = lo;
            float stop = hi;
            for (int i = 0; i < 60 && hi - lo > 1E-6f; i++)
            {
                float m1 = lo + (hi - lo) / 3f;
                float m2 = hi - (hi - lo) / 3f;
                if (f(m1) <= f(m2))
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            float best = (lo + hi) * 0.5f;
            if (f(start) < f(best))
            {
                best = start;
            }
            if (f(stop) < f(best))
            {
                best = stop;
            }
            return best;
        }
    }
}
