/*
 * Component whose Awake is empty, so adding it does nothing.
 */
using UnityEngine;
using GridMap;


public class TestWallGrid : MonoBehaviour
{
    void Awake()
    {
         
    }
}
