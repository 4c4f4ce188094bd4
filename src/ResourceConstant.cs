/*
 * Global resource settings: bundle roots taken from the engine's streaming-assets and
 * persistent-data paths, plus mutable static fields for the remote root, caching and bundle names.
 */
using System.IO;
using UnityEngine;

public static class ResourceConstant
{
    /// <summary>
    /// Set from the remote config; a URL ending in '/'.
    /// </summary>
    public static string WebRoot;

    public static bool CacheAsset = true;

    public static string IOSSuffix = string.Empty;

    public static string CryptoKey = string.Empty;

    public static string gameResourceName = "gamemodel";

    public static string gameSymbleName = "gamemodelsymbols";

    public static string AssetBundleRoot
    {
        get { return Application.streamingAssetsPath; }
    }

    public static string AssetBundleCacheRoot
    {
        get { return Path.Combine(Application.persistentDataPath, "Cache"); }
    }

    /// <summary>
    /// Returns WebRoot as it stands, so it is null until WebRoot is assigned.
    /// </summary>
    public static string RemoteAssetBundleUrl
    {
        get { return WebRoot; }
    }
}
