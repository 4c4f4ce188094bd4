using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Loads assets out of bundles and keeps every loaded bundle, by name, until it is unloaded.
/// </summary>
public abstract class ResourceLoaderBase : MonoBehaviour
{
    class LoadedBundle
    {
        public AssetBundle Bundle;
        public UnloadLevel Level;
    }

    readonly Dictionary<string, LoadedBundle> bundles = new Dictionary<string, LoadedBundle>();

    public abstract Task<T> Load<T>(string bundleName, string assetName, UnloadLevel unloadLevel, bool isEncrypted) where T : Object;

    public async Task<GameObject> Instantiate(string bundleName, string assetName, UnloadLevel unloadLevel, bool isEncrypted)
    {
        GameObject prefab = await Load<GameObject>(bundleName, assetName, unloadLevel, isEncrypted);
        return prefab == null ? null : Object.Instantiate(prefab);
    }

    public void Unload(string keyName, bool allObjects)
    {
        LoadedBundle loaded;
        if (bundles.TryGetValue(keyName, out loaded))
        {
            bundles.Remove(keyName);
            loaded.Bundle.Unload(allObjects);
        }
    }

    public void UnloadAll()
    {
        foreach (string name in bundles.Where(p => p.Value.Level != UnloadLevel.Never).Select(p => p.Key).ToList())
        {
            Unload(name, true);
        }
    }

    protected bool IsLoaded(string bundleName)
    {
        return bundles.ContainsKey(bundleName);
    }

    /// <summary>
    /// The hot-updated copy in the cache when there is one, else the shipped one in streaming assets.
    /// </summary>
    protected static string BundlePath(string fileName)
    {
        string cached = Path.Combine(ResourceConstant.AssetBundleCacheRoot, fileName);
        return File.Exists(cached) ? cached : Path.Combine(ResourceConstant.AssetBundleRoot, fileName);
    }

    /// <summary>
    /// Loads the bundle from path unless it is already loaded, then the asset; logs and returns null when either is missing.
    /// </summary>
    protected T LoadAsset<T>(string bundleName, string path, string assetName, UnloadLevel unloadLevel, bool isEncrypted) where T : Object
    {
        LoadedBundle loaded;
        if (!bundles.TryGetValue(bundleName, out loaded))
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Bundle not found: " + path);
                return null;
            }
            byte[] bytes = File.ReadAllBytes(path);
            if (isEncrypted)
            {
                bytes = CryptoHelp.Decrypt(bytes, ResourceConstant.CryptoKey);
            }
            AssetBundle bundle = AssetBundle.LoadFromMemory(bytes);
            if (bundle == null)
            {
                Debug.LogError("Bundle not readable: " + path);
                return null;
            }
            loaded = new LoadedBundle { Bundle = bundle, Level = unloadLevel };
            bundles.Add(bundleName, loaded);
        }
        else if (unloadLevel > loaded.Level)
        {
            loaded.Level = unloadLevel;
        }
        T asset = loaded.Bundle.LoadAsset<T>(assetName);
        if (asset == null)
        {
            Debug.LogError("Asset " + assetName + " not found in bundle " + bundleName);
        }
        return asset;
    }
}

/// <summary>
/// Loads bundles shipped in streaming assets or hot-updated into the cache.
/// </summary>
public class ResourceLoader : ResourceLoaderBase
{
    public override Task<T> Load<T>(string bundleName, string assetName, UnloadLevel unloadLevel, bool isEncrypted)
    {
        string path = BundlePath(bundleName + ResourceManager.bundleExtension);
        return Task.FromResult(LoadAsset<T>(bundleName, path, assetName, unloadLevel, isEncrypted));
    }
}
