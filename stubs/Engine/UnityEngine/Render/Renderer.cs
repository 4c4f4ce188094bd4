// Stand-in for Unity's UnityEngine.MeshFilter, Renderer, MeshRenderer and SkinnedMeshRenderer (engine not available here): nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        Mesh m_SharedMesh;
        [NonSerialized]
        Mesh m_Instance;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set { m_SharedMesh = value; }
        }

        public Mesh mesh
        {
            get
            {
                if (m_SharedMesh == null)
                {
                    m_SharedMesh = new Mesh();
                    m_Instance = m_SharedMesh;
                }
                else if (m_Instance == null || !ReferenceEquals(m_Instance, m_SharedMesh))
                {
                    m_SharedMesh = new Mesh(m_SharedMesh);
                    m_Instance = m_SharedMesh;
                }
                return m_SharedMesh;
            }
            set
            {
                m_SharedMesh = value;
                m_Instance = value;
            }
        }
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];
        [NonSerialized]
        List<Material> m_Owned = new List<Material>();

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])m_Materials.Clone();
            }
        }

        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set
            {
                sharedMaterial = value;
                m_Owned.Add(value);
            }
        }

        Material Instance(int index)
        {
            if (m_Materials[index] != null && !m_Owned.Contains(m_Materials[index]))
            {
                Material copy = new Material(m_Materials[index]);
                copy.name = m_Materials[index].name + " (Instance)";
                m_Materials[index] = copy;
                m_Owned.Add(copy);
            }
            return m_Materials[index];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
