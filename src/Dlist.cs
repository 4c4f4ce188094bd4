/*
 * Asset holding references to a rendered object, its material and texture.
 */
using UnityEngine;
using UnityEngine.UI;
[SerializeField]
public class Dlist : ScriptableObject
{
    public GameObject root;
    public Renderer render;
    public RawImage rawimage;
    public UIParticleSystem UIparticleSystem;
    public Material material;
    public Texture texture;

    public override string ToString()
    {
        string name = texture != null ? texture.name : "NO Img";
        // With no texture on a material named Glow, this gives "Glow/NO Img" plus a newline.
        return string.Empty + material.name + "/" + name + "\n";
    }
}
