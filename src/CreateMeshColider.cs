using UnityEngine;

public class CreateMeshColider : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        SetChildColider(transform);
    }

    /// <summary>
    /// Adds a MeshCollider to every descendant at any depth, depth-first, but not to tf itself.
    /// </summary>
    public void SetChildColider(Transform tf)
    {
        var count = tf.childCount;
        for (int i = 0; i < count; i++)
        {
            var child = tf.GetChild(i);
            child.gameObject.AddComponent<MeshCollider>();
            if (child.transform.childCount > 0)
            {
                SetChildColider(child.transform);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
