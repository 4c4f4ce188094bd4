/*
 * Serializable entry pairing a texture path with the renderer or UI element receiving it.
 */
using UnityEngine;
[System.Serializable]
public class DependResource
{
    public Renderer renderPath;
    public UIParticleSystem UIparticleSystem;
    public UnityEngine.UI.RawImage rawimage;
    public string texturePath;
}
