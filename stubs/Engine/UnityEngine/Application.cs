// Stand-in for Unity's UnityEngine.Application, SystemInfo, PlayerPrefs and AndroidJava* (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum ThreadPriority
    {
        BelowNormal = 1,
        High = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static volatile bool quitRequested;

        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        public static RuntimePlatform platform
        {
            // Always LinuxPlayer in this stub, whatever the host; Unity reports the platform the
            // player actually runs on.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string streamingAssetsPath
        {
            get
            {
                // Taken from UNITY_STREAMING_ASSETS_PATH or a StreamingAssets folder beside the
                // executable; a Unity Linux player uses the StreamingAssets folder inside its
                // _Data folder.
                string env = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH");
                return string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "StreamingAssets") : env;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                // Taken from UNITY_PERSISTENT_DATA_PATH or a GameClient folder under local
                // application data (or temp), and created on each read; Unity on Linux uses a
                // folder named after the company and product under ~/.config/unity3d.
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    path = Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "GameClient");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // Ends EngineLoop.Run (or RunFrames) after the current frame.
        public static void Quit()
        {
            quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only prints the URL; Unity hands it to the system to open.
            Console.WriteLine("[OpenURL] " + url);
        }

        internal static bool HasLogListeners
        {
            get { return logMessageReceived != null; }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler == null)
            {
                return;
            }
            try
            {
                handler(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("logMessageReceived handler failed: " + e);
            }
        }
    }

    public static class SystemInfo
    {
        static string deviceId;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId == null)
                {
                    string machine = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : string.Empty;
                    if (machine.Length == 0)
                    {
                        string saved = Path.Combine(Application.persistentDataPath, "device-id");
                        if (!File.Exists(saved))
                        {
                            File.WriteAllText(saved, Guid.NewGuid().ToString("N"));
                        }
                        machine = File.ReadAllText(saved).Trim();
                    }
                    deviceId = machine;
                }
                return deviceId;
            }
        }

        // Megabytes of RAM, from /proc/meminfo.
        public static int systemMemorySize
        {
            get
            {
                if (File.Exists("/proc/meminfo"))
                {
                    foreach (string line in File.ReadLines("/proc/meminfo"))
                    {
                        if (line.StartsWith("MemTotal:", StringComparison.Ordinal))
                        {
                            return (int)(long.Parse(line.Substring(9).Replace("kB", string.Empty).Trim()) / 1024);
                        }
                    }
                }
                return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
            }
        }
    }

    // Kept as JSON (key -> [type, value]) under persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, string[]> values;
        static string loadedFrom;

        static Dictionary<string, string[]> Values()
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (file != loadedFrom)
            {
                loadedFrom = file;
                values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)) : null;
                values = values ?? new Dictionary<string, string[]>();
            }
            return values;
        }

        static string Get(string key, string type)
        {
            lock (gate)
            {
                string[] v;
                return Values().TryGetValue(key, out v) && v[0] == type ? v[1] : null;
            }
        }

        static void Set(string key, string type, string value)
        {
            lock (gate)
            {
                Values()[key] = new[] { type, value };
                Save();
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, "int");
            return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, "float");
            return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "string") ?? defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "int", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, "float", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Set(key, "string", value);
        }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                return Values().ContainsKey(key);
            }
        }

        /// <summary>
        /// Private here, unlike Unity's public PlayerPrefs.Save; every Set already calls it.
        /// </summary>
        static void Save()
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values()));
        }
    }

    // No Java VM here: fails as Unity's does off Android.
    public class AndroidJavaObject : IDisposable
    {
        protected AndroidJavaObject()
        {
            throw NotHere();
        }


        public void Call(string methodName, params object[] args)
        {
            throw NotHere();
        }

        public T GetStatic<T>(string fieldName)
        {
            throw NotHere();
        }

        public void Dispose()
        {
        }

        static Exception NotHere()
        {
            return new PlatformNotSupportedException("AndroidJavaObject is only available on Android, not on " + Application.platform + ".");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
