// Stand-in for Unity's UnityEngine.Collider, BoxCollider and MeshCollider (engine not available here).
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public abstract Bounds bounds { get; }

        internal abstract bool RaycastLocal(Ray ray, float maxDistance, ref RaycastHit hitInfo);

        internal static Bounds TransformBounds(Matrix4x4 m, Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            Bounds b = new Bounds(m.MultiplyPoint3x4(center - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                b.Encapsulate(m.MultiplyPoint3x4(center + corner));
            }
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                return TransformBounds(transform.localToWorldMatrix, center, size);
            }
        }

        internal override bool RaycastLocal(Ray ray, float maxDistance, ref RaycastHit hitInfo)
        {
            Matrix4x4 w2l = transform.worldToLocalMatrix;
            Vector3 lo = w2l.MultiplyPoint3x4(ray.origin);
            Vector3 ld = w2l.MultiplyVector(ray.direction);
            Vector3 e = new Vector3(System.Math.Abs(size.x), System.Math.Abs(size.y), System.Math.Abs(size.z)) * 0.5f;
            float tNear;
            float tFar;
            int axis;
            if (!Bounds.Slabs(lo, ld, center - e, center + e, out tNear, out tFar, out axis) || axis < 0 || tNear < 0f || tNear > maxDistance)
            {
                return false;
            }
            hitInfo.collider = this;
            hitInfo.distance = tNear;
            hitInfo.point = ray.GetPoint(tNear);
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        Mesh m_Mesh;
        bool m_MeshSet;

        public Mesh sharedMesh
        {
            get
            {
                // The mesh is read from the MeshFilter the first time sharedMesh is read, and read
                // again on later calls while none is found. Unity copies it once, when the
                // collider is added.
                if (!m_MeshSet)
                {
                    MeshFilter filter = GetComponent<MeshFilter>();
                    if (filter != null)
                    {
                        m_Mesh = filter.sharedMesh;
                        m_MeshSet = m_Mesh != null;
                    }
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                m_MeshSet = true;
            }
        }

        public override Bounds bounds
        {
            get
            {
                Mesh mesh = sharedMesh;
                if (mesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = mesh.bounds;
                return TransformBounds(transform.localToWorldMatrix, local.center, local.size);
            }
        }

        internal override bool RaycastLocal(Ray ray, float maxDistance, ref RaycastHit hitInfo)
        {
            Mesh mesh = sharedMesh;
            if (mesh == null || !bounds.IntersectRay(ray))
            {
                return false;
            }
            Matrix4x4 l2w = transform.localToWorldMatrix;
            Vector3[] local = mesh.vertices;
            Vector3[] world = new Vector3[local.Length];
            for (int i = 0; i < local.Length; i++)
            {
                world[i] = l2w.MultiplyPoint3x4(local[i]);
            }
            int[] tris = mesh.triangles;
            Vector3 o = ray.origin;
            Vector3 d = ray.direction;
            float best = maxDistance;
            int bestTri = -1;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = world[tris[i]];
                Vector3 e1 = world[tris[i + 1]] - a;
                Vector3 e2 = world[tris[i + 2]] - a;
                Vector3 p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                if (det < 1E-12f)
                {
                    continue;
                }
                Vector3 s = o - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0f || u > 1f)
                {
                    continue;
                }
                Vector3 q = Vector3.Cross(s, e1);
                float v = Vector3.Dot(d, q) / det;
                if (v < 0f || u + v > 1f)
                {
                    continue;
                }
                float t = Vector3.Dot(e2, q) / det;
                if (t >= 0f && t <= best)
                {
                    best = t;
                    bestTri = i / 3;
                }
            }
            if (bestTri < 0)
            {
                return false;
            }
            hitInfo.collider = this;
            hitInfo.distance = best;
            hitInfo.point = ray.GetPoint(best);
            return true;
        }
    }
}
