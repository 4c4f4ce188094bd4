/*
 * On start, logs the name of each non-null Renderer from the transform's
 * GetEnumeratorComponentsInSelfChildren enumeration; Update does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class TestForeach : MonoBehaviour {
    
    void Start()
    {
        IEnumerable<Renderer> rsList = transform.GetEnumeratorComponentsInSelfChildren<Renderer>();
        foreach(var r in rsList)
        {
            if (r != null)
            {
                Debug.Log(r.name);
            }
        }
    }
    


    void Update () {
	
	}
}
