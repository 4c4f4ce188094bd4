// Stand-in for Unity's UnityEngine.Mesh (engine not available here): vertex data kept in arrays, normals and bounds computed.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        Color[] m_Colors = new Color[0];
        Vector3[] m_Normals = new Vector3[0];
        Bounds m_Bounds;

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            // An array too small for the current triangle indices is taken silently here; Unity
            // logs an error.
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set { SetTriangles(value ?? new int[0]); }
        }

        public Color[] colors
        {
            get { return (Color[])m_Colors.Clone(); }
            set { m_Colors = Checked(value, m_Colors); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
        }

        public Bounds bounds
        {
            get { return m_Bounds; }
        }

        Color[] Checked(Color[] value, Color[] current)
        {
            if (value == null || value.Length == 0)
            {
                return new Color[0];
            }
            if (value.Length != m_Vertices.Length)
            {
                Debug.LogError("Mesh.colors is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return current;
            }
            return (Color[])value.Clone();
        }

        void SetTriangles(int[] tris)
        {
            if (tris.Length % 3 != 0)
            {
                Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                return;
            }
            foreach (int index in tris)
            {
                if (index < 0 || index >= m_Vertices.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + tris.Length + ", VertexCount: " + m_Vertices.Length);
                    return;
                }
            }
            m_Triangles = (int[])tris.Clone();
            RecalculateBounds();
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
            m_Colors = new Color[0];
            m_Normals = new Vector3[0];
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds();
                return;
            }
            Vector3 lo = m_Vertices[0];
            Vector3 hi = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                lo = Vector3.Min(lo, v);
                hi = Vector3.Max(hi, v);
            }
            m_Bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        public void RecalculateNormals()
        {
            Vector3[] result = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i];
                int b = m_Triangles[i + 1];
                int c = m_Triangles[i + 2];
                Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                result[a] += n;
                result[b] += n;
                result[c] += n;
            }
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = result[i].normalized;
            }
            m_Normals = result;
        }
    }
}
