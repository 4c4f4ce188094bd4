// Stand-in for Unity's UnityEngine.Bounds (engine not available here).
using System;

namespace UnityEngine
{
    public struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get { return m_Center; }
        }

        public Vector3 size
        {
            get { return m_Extents * 2f; }
        }

        public Vector3 extents
        {
            get { return m_Extents; }
        }

        public Vector3 min
        {
            get { return m_Center - m_Extents; }
        }

        public Vector3 max
        {
            get { return m_Center + m_Extents; }
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public bool IntersectRay(Ray ray)
        {
            float tNear;
            float tFar;
            int axis;
            return Slabs(ray.origin, ray.direction, min, max, out tNear, out tFar, out axis);
        }

        /// <summary>
        /// Unity's Bounds has no Slabs method. It clips the ray against each pair of axis planes
        /// and returns the entry distance and the axis it entered through. BoxCollider also calls
        /// it.
        /// </summary>
        internal static bool Slabs(Vector3 origin, Vector3 dir, Vector3 lo, Vector3 hi, out float tNear, out float tFar, out int nearAxis)
        {
            tNear = float.NegativeInfinity;
            tFar = float.PositiveInfinity;
            nearAxis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1E-12f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / dir[i];
                float t2 = (hi[i] - origin[i]) / dir[i];
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    nearAxis = i;
                }
                tFar = Math.Min(tFar, t2);
                if (tNear > tFar)
                {
                    return false;
                }
            }
            return tFar >= 0f;
        }
    }
}
