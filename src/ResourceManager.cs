/*
 * Static facade that forwards every load, instantiate and unload call to Loader. Loader must be
 * assigned before first use, because each method dereferences it without checking for null.
 */
using System;
using System.Threading.Tasks;
using GameUtility;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// 资源加载
/// </summary>
public static class ResourceManager
{
    public static string bundleExtension = ".ab";

    public static ResourceLoaderBase Loader { get; set; }

    /// <summary>
    /// unloadLevel and isEncrypted are passed through unchanged, and the loader's awaited result is
    /// returned as is.
    /// </summary>
    public static async Task<T> Load<T>(string bundleName, string assetName, UnloadLevel unloadLevel = UnloadLevel.Default, bool isEncrypted = false) where T : Object
    {
        return await Loader.Load<T>(bundleName, assetName, unloadLevel, isEncrypted);
    }

    public static async Task<GameObject> Instantiate(string bundleName, string assetName, UnloadLevel unloadLevel = UnloadLevel.Default, bool isEncrypted = false)
    {
        return await Loader.Instantiate(bundleName, assetName, unloadLevel, isEncrypted);
    }

    public static void Unload(string keyName, bool allObjects)
    {
        Loader.Unload(keyName, allObjects);
    }

    public static void UnloadAll()
    {
        Loader.UnloadAll();
    }
}

/// <summary>
/// When a loaded bundle may be released: UnloadAll releases every level except Never.
/// </summary>
public enum UnloadLevel
{
    Default,
    InGame,
    Never,
}
