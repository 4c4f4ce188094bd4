using UnityEngine;

/// <summary>
/// The sky object; SkyCamera keeps it centred on the camera.
/// </summary>
public class Sky : MonoBehaviour
{
}
