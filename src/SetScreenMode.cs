using UnityEngine;

/// <summary>
/// Reports the screen size the client starts with.
/// </summary>
public class SetScreenMode : MonoBehaviour
{
    void Awake()
    {
        GameUtility.Debugger.Log(() => "Screen " + Screen.width + "x" + Screen.height);
    }
}
