// Stand-in for Unity's UnityEngine.Resources, TextAsset and AssetBundle, with the prefab loader (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // Assets under <app folder>/Resources: prefab JSON, images, text.
        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).FullName + "|" + path;
            Object asset;
            if (loaded.TryGetValue(key, out asset) && asset != null)
            {
                return (T)asset;
            }
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir))
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(file), Path.GetFileName(full), StringComparison.OrdinalIgnoreCase))
                {
                    asset = Assets.Create(typeof(T), Path.GetFileName(full), Path.GetExtension(file), File.ReadAllBytes(file));
                    if (asset != null)
                    {
                        loaded[key] = asset;
                        return (T)asset;
                    }
                }
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            int frame = Time.frameCount;
            // Only runs a garbage collection, and the loaded cache still holds every asset it has
            // returned; Unity frees assets nothing references. The operation reports done once a
            // later frame starts, e.g. begun on frame 5, done when frameCount reaches 6.
            GC.Collect();
            return new AsyncOperation(() => Time.frameCount > frame);
        }
    }

    // A zip archive; an asset is an entry found by full name or by file name without extension.
    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        AssetBundle()
        {
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                {
                    var bundle = new AssetBundle();
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (entry.Name.Length == 0)
                        {
                            continue;
                        }
                        using (Stream s = entry.Open())
                        {
                            var ms = new MemoryStream();
                            s.CopyTo(ms);
                            bundle.entries[entry.FullName] = ms.ToArray();
                        }
                    }
                    return bundle;
                }
            }
            catch (Exception e) when (e is InvalidDataException || e is ArgumentException)
            {
                Debug.LogError("Failed to read data for the AssetBundle.");
                return null;
            }
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            Type type = typeof(T);
            foreach (KeyValuePair<string, byte[]> entry in entries)
            {
                string shortName = Path.GetFileNameWithoutExtension(entry.Key);
                if (!string.Equals(entry.Key, name, StringComparison.OrdinalIgnoreCase) && !string.Equals(shortName, name, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string key = entry.Key + "|" + type.FullName;
                Object asset;
                if (assets.TryGetValue(key, out asset) && asset != null)
                {
                    return (T)asset;
                }
                asset = Assets.Create(type, shortName, Path.GetExtension(entry.Key), entry.Value);
                if (asset != null)
                {
                    assets[key] = asset;
                    return (T)asset;
                }
            }
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in assets.Values)
                {
                    DestroyImmediate(asset);
                }
            }
            assets.Clear();
            entries.Clear();
            DestroyNow();
        }
    }

    static class Assets
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

                internal static Object Create(Type wanted, string name, string extension, byte[] bytes)
        {
            extension = extension.ToLowerInvariant();
            Object asset = null;
            if (extension == ".json" && wanted.IsAssignableFrom(typeof(GameObject)))
            {
                asset = LoadPrefab(Encoding.UTF8.GetString(bytes));
            }
            else if ((extension == ".png" || extension == ".jpg" || extension == ".jpeg") && wanted.IsAssignableFrom(typeof(Texture2D)))
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);
                asset = texture;
            }
            else if (wanted.IsAssignableFrom(typeof(TextAsset)))
            {
                // Any other file, and also an image or prefab file asked for as a TextAsset, comes
                // back as its raw bytes; Unity makes text assets only of text-like files such as
                // .txt, .json or .bytes.
                asset = new TextAsset(bytes);
            }
            // A prefab keeps the name from its JSON (or "GameObject"), not the file name Unity
            // would give it.
            if (asset != null && !(asset is GameObject))
            {
                asset.name = name;
            }
            return asset;
        }

        // Prefab JSON: {"name":"X","components":["Full.Type.Name"],"active":false,"children":[...]} -> a template.
        internal static GameObject LoadPrefab(string json)
        {
            // Only names, component types, the active flag and children are read; no component
            // fields are set, unlike a Unity prefab, which restores its serialized values.
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument doc = JsonDocument.Parse(json, options))
            {
                return Build(doc.RootElement);
            }
        }

        static GameObject Build(JsonElement node)
        {
            JsonElement value;
            var go = new GameObject(node.TryGetProperty("name", out value) ? value.GetString() : "GameObject", true);
            if (node.TryGetProperty("active", out value) && value.ValueKind == JsonValueKind.False)
            {
                go.activeSelfField = false;
            }
            if (node.TryGetProperty("components", out value))
            {
                foreach (JsonElement c in value.EnumerateArray())
                {
                    Type t = FindType(c.GetString());
                    if (t == null || !typeof(Component).IsAssignableFrom(t))
                    {
                        Debug.LogWarning("The referenced script (" + c.GetString() + ") on prefab object '" + go.name + "' is missing!");
                        continue;
                    }
                    go.AddComponent(t);
                }
            }
            if (node.TryGetProperty("children", out value))
            {
                foreach (JsonElement child in value.EnumerateArray())
                {
                    Build(child).transform.SetParent(go.transform, false);
                }
            }
            return go;
        }

        internal static Type FindType(string fullName)
        {
            lock (types)
            {
                Type found;
                if (types.TryGetValue(fullName, out found))
                {
                    return found;
                }
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = assembly.GetType(fullName);
                    if (found != null)
                    {
                        types[fullName] = found;
                        return found;
                    }
                }
                return null;
            }
        }
    }
}
