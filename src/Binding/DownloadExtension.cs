/*
 * Downloads a URL's bytes and converts them with a caller-supplied creator, keeping one task per
 * result type and URL so repeated and overlapping requests share one download and one result. A
 * failure removes the cache entry before the task fails, so only successes stay cached. The second
 * class supplies a creator that turns image bytes into a texture.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace Binding
{
    public static class DownloadExtension
    {
        static readonly Dictionary<string, object> downloads = new Dictionary<string, object>();

        /// <summary>
        /// Downloads url once and builds T from its bytes; later and concurrent callers share the same
        /// task. A failed download is forgotten, so a later call tries again.
        /// </summary>
        public static Task<T> TryDownload<T>(this string url, Func<byte[], T> creater)
        {
            // The key includes the type name, so one URL requested as Texture2D and as byte[] gets
            // two separate entries and downloads.
            string key = typeof(T).FullName + "|" + url;
            object known;
            if (downloads.TryGetValue(key, out known))
            {
                return (Task<T>)known;
            }
            var source = new TaskCompletionSource<T>();
            // The task is stored before the request starts, so a call arriving while the download
            // runs returns this same task.
            downloads[key] = source.Task;
            HttpUtility.Request(url, r =>
            {
                try
                {
                    source.SetResult(creater(r.downloadHandler.data));
                }
                catch (Exception e)
                {
                    // The entry is removed before the task is faulted, so a later call starts a
                    // fresh download rather than getting the cached failure.
                    downloads.Remove(key);
                    source.SetException(e);
                }
                r.Dispose();
            }, r =>
            {
                downloads.Remove(key);
                source.SetException(new Exception("download " + url + " failed: " + r.responseCode + " " + r.error));
                r.Dispose();
            }, 0, 30);
            return source.Task;
        }
    }
}

namespace GameData
{
    public static class ResourceCreater
    {
        public static Texture2D CreaterTexture2D(byte[] bytes)
        {
            // LoadImage replaces the 2x2 size with the image's own dimensions.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            return texture;
        }
    }
}
