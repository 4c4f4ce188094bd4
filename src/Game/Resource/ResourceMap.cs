/*
 * Loads asset bundles on demand. At start a remote list supplies each file's name, MD5 and length.
 * A load then uses the cached copy, or else the streaming-assets copy, whose MD5 matches the list,
 * and downloads into the cache when neither does. A download of one file is shared through
 * ResourceMap.Instance.downloadingSpecs until it finishes, and failures go to the static
 * OnDownloadFail hook. AssetSpec reaches the loader only through Instance, so its Download and
 * Load need a ResourceMap whose Awake has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace Game.Resource
{
    /// <summary>
    /// Where a listed file's matching copy is found, as AssetSpec.Source decides.
    /// </summary>
    public enum AssetSource
    {
        Remote,
        Cache,
        StreamingAssets,
    }

    /// <summary>
    /// Pairs a spec with its running download so every concurrent load of that file awaits one
    /// task.
    /// </summary>
    public class DownloadTask
    {
        public AssetSpec Spec;
        public Task<bool> Task;
    }

    /// <summary>
    /// OnDemand loader: reads the remote asset list, and downloads a bundle into the cache the first
    /// time it is loaded when neither the cache nor streaming assets hold its listed version.
    /// </summary>
    public class ResourceMap : ResourceLoaderBase
    {
        /// <summary>
        /// Cleared in OnDestroy only when it still points at this object, so destroying an older
        /// instance does not unset a newer one.
        /// </summary>
        public static ResourceMap Instance { get; private set; }
        /// <summary>
        /// Also called when the list itself fails, with a spec named after the list file, an empty
        /// MD5 and length 0.
        /// </summary>
        public static Action<AssetSpec> OnDownloadFail;
        public Action OnInitializeSuccess;
        public readonly Dictionary<string, AssetSpec> AssetSpecs = new Dictionary<string, AssetSpec>();
        /// <summary>
        /// Keyed by file name; an entry exists only while its download runs, since DoDownload
        /// removes it on completion.
        /// </summary>
        public readonly Dictionary<string, DownloadTask> downloadingSpecs = new Dictionary<string, DownloadTask>();

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        void Start()
        {
            string url = ResourceConstant.WebRoot + "RemoteResourceList.txt";
            HttpUtility.Request(url, request =>
            {
                foreach (string line in request.downloadHandler.text.Split('\n'))
                {
                    // Lines are name,md5,length; Trim drops a trailing \r from CRLF files, and a
                    // line with fewer than three fields or a non-numeric length, such as a blank
                    // last line, is skipped. A repeated name overwrites the earlier entry.
                    string[] args = line.Trim().Split(',');
                    long length;
                    if (args.Length >= 3 && long.TryParse(args[2], out length))
                    {
                        AssetSpecs[args[0]] = new AssetSpec(args[0], args[1], length);
                    }
                }
                // Fires once, after every line has been parsed.
                if (OnInitializeSuccess != null)
                {
                    OnInitializeSuccess();
                }
            }, request =>
            {
                Debug.LogError("Asset list not loaded: " + url + " " + request.error);
                if (OnDownloadFail != null)
                {
                    OnDownloadFail(new AssetSpec("RemoteResourceList.txt", string.Empty, 0));
                }
            }, 10, 3);
        }

        /// <summary>
        /// A bundle that is listed and not yet loaded resolves to its matching cache or streaming
        /// copy, downloading first when neither matches, and a failed download yields null. A
        /// bundle already loaded or missing from the list uses BundlePath.
        /// </summary>
        public override async Task<T> Load<T>(string bundleName, string assetName, UnloadLevel unloadLevel, bool isEncrypted)
        {
            string fileName = bundleName + ResourceManager.bundleExtension;
            string path = BundlePath(fileName);
            AssetSpec spec;
            if (!IsLoaded(bundleName) && AssetSpecs.TryGetValue(fileName, out spec))
            {
                AssetSource source = spec.Source;
                if (source == AssetSource.Remote && !await spec.Download())
                {
                    return null;
                }
                // source was read before downloading, so a spec that was Remote and has just
                // downloaded resolves to CachePath here.
                path = source == AssetSource.StreamingAssets ? spec.StreamingPath : spec.CachePath;
            }
            return LoadAsset<T>(bundleName, path, assetName, unloadLevel, isEncrypted);
        }
    }

    /// <summary>
    /// One line of the remote asset list: name, md5 and length of a file under WebRoot.
    /// </summary>
    public class AssetSpec
    {
        public AssetSpec(string name, string md5, long length)
        {
            Name = name;
            MD5 = md5;
            Length = length;
        }

        public string Name { get; private set; }
        public string MD5 { get; private set; }
        public long Length { get; private set; }
        public UnityWebRequest DownloadRequest { get; set; }

        public string CachePath
        {
            get { return Path.Combine(ResourceConstant.AssetBundleCacheRoot, Name); }
        }

        public string StreamingPath
        {
            get { return Path.Combine(ResourceConstant.AssetBundleRoot, Name); }
        }

        public bool IsCached
        {
            // Each check hashes the whole cache file, so Source and Download re-read the file
            // every time they are called.
            get { return HasListedVersion(CachePath); }
        }

        public AssetSource Source
        {
            get
            {
                if (IsCached)
                {
                    return AssetSource.Cache;
                }
                // The cache wins when both copies match; a copy whose MD5 differs from the list
                // counts as absent.
                return HasListedVersion(StreamingPath) ? AssetSource.StreamingAssets : AssetSource.Remote;
            }
        }

        bool HasListedVersion(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            using (Stream stream = File.OpenRead(path))
            {
                // The comparison ignores case, so an uppercase MD5 in the list still matches the
                // lowercase hex that CryptoHelp.MD5 returns.
                return string.Equals(CryptoHelp.MD5(stream), MD5, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Downloads the file into the cache unless it is cached; a download already running is shared.
        /// </summary>
        public Task<bool> Download()
        {
            // A cached file completes at once without touching downloadingSpecs.
            if (IsCached)
            {
                return Task.FromResult(true);
            }
            DownloadTask running;
            if (!ResourceMap.Instance.downloadingSpecs.TryGetValue(Name, out running))
            {
                running = new DownloadTask { Spec = this };
                // The entry is registered before DoDownload starts, so a call made while it runs
                // finds and shares it.
                ResourceMap.Instance.downloadingSpecs.Add(Name, running);
                running.Task = DoDownload();
            }
            return running.Task;
        }

        async Task<bool> DoDownload()
        {
            var done = new TaskCompletionSource<bool>();
            // The separator on the root makes the prefix test demand a real subfolder. A name
            // whose ".." parts resolve outside the cache, or a sibling folder whose name merely
            // begins with the root's, is not downloaded and is reported as failed.
            string root = Path.GetFullPath(ResourceConstant.AssetBundleCacheRoot) + Path.DirectorySeparatorChar;
            if (Path.GetFullPath(CachePath).StartsWith(root, StringComparison.Ordinal))
            {
                DownloadRequest = HttpUtility.Request(ResourceConstant.WebRoot + Name, request =>
                {
                    DownloadRequest = request;
                    try
                    {
                        // Nested names get their folders created first; a write error is logged
                        // and ends the download as false instead of throwing.
                        Directory.CreateDirectory(Path.GetDirectoryName(CachePath));
                        File.WriteAllBytes(CachePath, request.downloadHandler.data);
                        done.SetResult(true);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Cache write failed: " + CachePath + " " + e.Message);
                        done.SetResult(false);
                    }
                }, request => done.SetResult(false), 3, 30);
            }
            else
            {
                done.SetResult(false);
            }
            // Removing the entry once the result is known lets a later Download try again after a
            // failure.
            bool ok = await done.Task;
            ResourceMap.Instance.downloadingSpecs.Remove(Name);
            if (!ok)
            {
                Debug.LogError("Download failed: " + Name);
                if (ResourceMap.OnDownloadFail != null)
                {
                    ResourceMap.OnDownloadFail(this);
                }
            }
            return ok;
        }

        public Task<T> Load<T>(string assetName) where T : Object
        {
            // The bundle extension is stripped because ResourceMap.Load appends it again to find
            // this spec; a name without the extension passes unchanged. The load uses the default
            // unload level and no decryption.
            string bundleName = Name.EndsWith(ResourceManager.bundleExtension) ? Name.Substring(0, Name.Length - ResourceManager.bundleExtension.Length) : Name;
            return ResourceMap.Instance.Load<T>(bundleName, assetName, UnloadLevel.Default, false);
        }
    }
}
