/*
 * Keeps static lists of mesh filters and box colliders. Collect turns them into NavMeshBuildSource
 * entries for a runtime NavMesh build. Each enabled tag registers the first BoxCollider found on
 * it or its children, and removes it again when disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// An order of -200 runs the enable callbacks ahead of default-order scripts.
/// </summary>
[DefaultExecutionOrder(-200)]
public class NavMeshSourceTag : MonoBehaviour
{

    public static List<MeshFilter> m_Meshes = new List<MeshFilter>();

    public static List<BoxCollider> m_BoxColliders = new List<BoxCollider>();

    void OnEnable()
    {
        BoxCollider boxCollider = GetComponentInChildren<BoxCollider>();
        if (null != boxCollider)
        {
            m_BoxColliders.Add(boxCollider);
        }
    }

    void OnDisable()
    {
        // Passing true still finds the collider while the object is being deactivated and no
        // longer counts as active.
        BoxCollider boxCollider = GetComponentInChildren<BoxCollider>(true);
        if (null != boxCollider)
        {
            m_BoxColliders.Remove(boxCollider);
        }
    }

    public static void Collect(ref List<NavMeshBuildSource> sources)
    {

        // The caller's list is reused and emptied, so it holds only current sources.
        sources.Clear();

        for (int i = 0; i < m_Meshes.Count; i++)
        {
            var mf = m_Meshes[i];
            if (mf == null)
            {
                continue;
            }

            var m = mf.sharedMesh;
            if (m == null)
            {
                continue;
            }

            var s = new NavMeshBuildSource();
            s.shape = NavMeshBuildSourceShape.Mesh;
            s.sourceObject = m;
            s.transform = mf.transform.localToWorldMatrix;
            // Area 0 is the built-in Walkable area.
            s.area = 0;
            sources.Add(s);
        }

        for (int i = 0; i < m_BoxColliders.Count; i++)
        {
            var box = m_BoxColliders[i];
            if (box == null)
            {
                continue;
            }


            var s = new NavMeshBuildSource();
            s.shape =  NavMeshBuildSourceShape.Box;
            s.component = box;

            var center = box.transform.TransformPoint(box.center);
            var lossyScale = box.transform.lossyScale;
            // Absolute scale keeps sizes positive. Example: size (1,2,1) with lossyScale (2,-1,3)
            // gives (2,2,3).
            var lossySize = new Vector3(box.size.x * Mathf.Abs(lossyScale.x), box.size.y * Mathf.Abs(lossyScale.y), box.size.z * Mathf.Abs(lossyScale.z));
            // Scale is left out of the matrix because it is already applied to the size.
            s.transform = Matrix4x4.TRS(center, box.transform.rotation, Vector3.one);
            s.size = lossySize;
            s.area = 0;

            sources.Add(s);

        }
    }
}
