using UnityEngine;

/// <summary>
/// Only caches the SkinnedMeshRenderer; nothing reads it afterwards.
/// </summary>
public class TestSkinnedMesh : MonoBehaviour 
{
    SkinnedMeshRenderer smr;
    
    void Start () 
    {
        smr = this.gameObject.GetComponent<SkinnedMeshRenderer>();
    }
	
	// Update is called once per frame
	void Update () 
    {
	}
}
