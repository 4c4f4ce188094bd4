// Stand-in for Unity's UnityEngine.MeshFilter, Renderer, MeshRenderer and SkinnedMeshRenderer (engine not available here): nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        [NonSerialized]
        Material m_Instance;

        public Material sharedMaterial { get; set; }

        // The first use makes this renderer its own copy, as Unity does.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !ReferenceEquals(sharedMaterial, m_Instance))
                {
                    m_Instance = new Material(sharedMaterial);
                    m_Instance.name = sharedMaterial.name + " (Instance)";
                    sharedMaterial = m_Instance;
                }
                return sharedMaterial;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
