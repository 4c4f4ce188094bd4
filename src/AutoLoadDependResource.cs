/*
 * On start, loads each listed texture asynchronously and assigns it to its entry's renderer
 * material, UI particle system or raw image.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoLoadDependResource : MonoBehaviour
{

    public DependResource[] textures;
    bool loadAsyn = false;
    public int UnloadLevel = 2;
    // Use this for initialization
    void Start()
    {
        LoadTextureFromDepends();
    }

    void LoadOver(Renderer ob, DependResource item, Texture t)
    {
        if (ob != null)
        {
            // Sets the shared material, so every renderer using that material shows the new
            // texture.
            ob.sharedMaterial.mainTexture = t;
        }
        else if (item.UIparticleSystem != null)
        {
            item.UIparticleSystem.particleTexture = t;
        }
        else if (item.rawimage != null)
        {
            item.rawimage.texture = t;
        }
    }

    public async void LoadTextureFromDepends()
    {
        var tex = textures;
        for (int i = 0; i < tex.Length; i++)
        {
            DependResource item = tex[i];
            Renderer ob = item.renderPath;

            // Each load is awaited before the next starts, so textures arrive in list order.
            Texture img = await ResourceManager.Load<Texture>("effects/texture/" + item.texturePath, item.texturePath, (UnloadLevel)UnloadLevel, false);
            LoadOver(ob, item, img);
        }
    }

}
