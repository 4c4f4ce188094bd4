/*
 * Resolves a relative file name by checking the download cache, then the shipped asset folder,
 * then the name as a path of its own, and reads the first match. Both save methods write to the
 * cache folder, so a saved file shadows the shipped copy on later reads.
 */
using System.IO;

/// <summary>
/// Reads client files from the hot-update cache first, then from the shipped streaming assets;
/// writes go to the cache.
/// </summary>
public static class FileHelp
{
    static string Find(string name)
    {
        string cached = Path.Combine(ResourceConstant.AssetBundleCacheRoot, name);
        if (File.Exists(cached))
        {
            return cached;
        }
        string shipped = Path.Combine(ResourceConstant.AssetBundleRoot, name);
        if (File.Exists(shipped))
        {
            return shipped;
        }
        // Null when no location has the file; ReadString and Read then return null instead of
        // throwing.
        return File.Exists(name) ? name : null;
    }

    public static string ReadString(string name)
    {
        string path = Find(name);
        return path == null ? null : File.ReadAllText(path);
    }

    public static byte[] Read(string name)
    {
        string path = Find(name);
        return path == null ? null : File.ReadAllBytes(path);
    }

    public static void SaveString(string name, string text)
    {
        File.WriteAllText(CachePath(name), text);
    }

    public static void SaveByte(string name, byte[] bytes, int index, int count)
    {
        // FileMode.Create truncates an existing file, so no bytes from an older, longer version
        // remain.
        using (var file = new FileStream(CachePath(name), FileMode.Create))
        {
            file.Write(bytes, index, count);
        }
    }

    static string CachePath(string name)
    {
        string path = Path.Combine(ResourceConstant.AssetBundleCacheRoot, name);
        // Creates missing parent folders, such as the "ui" folder of a name like "ui/main.bundle",
        // before writing.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        return path;
    }
}
