using System;
using System.IO;
using System.Linq;
using GameServerStub;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of every test: a fresh persistent-data folder, the engine loop on this thread, the objects a
// test made destroyed after it, and a console capture to read what the client printed.
public abstract class EngineTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "gameclient-tests", Guid.NewGuid().ToString("N"));
    readonly StringWriter console = new StringWriter();
    readonly TextWriter realConsole = Console.Out;
    StubServer server;

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        Console.SetOut(TextWriter.Synchronized(console));
        EngineLoop.RunFrames(0);
    }

    protected string Output
    {
        get { return console.ToString(); }
    }

    protected string CachePath(string name)
    {
        string path = Path.Combine(ResourceConstant.AssetBundleCacheRoot, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        return path;
    }

    protected static bool RunUntil(Func<bool> done, double seconds = 15)
    {
        // At least one frame, so that what other threads posted to the loop runs before the test ends
        // (xunit waits for posts made through its own context).
        var end = DateTime.Now.AddSeconds(seconds);
        do
        {
            EngineLoop.RunFrames(1);
        }
        while (!done() && DateTime.Now < end);
        return done();
    }

    protected bool RunUntilOutput(string text, double seconds = 15)
    {
        return RunUntil(() => Output.Contains(text), seconds);
    }

    // Starts stubs/Server on test ports from a copy of its data; edit changes clientconfig.json.
    protected void StartServer(Func<string, string> edit = null, Action<string> prepareCdn = null)
    {
        string root = Path.Combine(DataPath, "server");
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "ServerData"), "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(root, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "ServerData"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        if (edit != null)
        {
            string config = Path.Combine(root, "clientconfig.json");
            File.WriteAllText(config, edit(File.ReadAllText(config)));
        }
        prepareCdn?.Invoke(Path.Combine(root, "cdn"));
        server = new StubServer(root, 18180, 18181);
        server.Start();
    }

    protected void StopServer()
    {
        server?.Stop();
        server = null;
    }

    // The client's overrides for a test run: its config URLs and game server on the test ports.
    protected void WriteDebugConfig(string extra = "")
    {
        File.WriteAllText(CachePath("DebugConfig.txt"), "{\"ConfigURL\":[\"http://127.0.0.1:18190/api/getclientconfig\",\"http://127.0.0.1:18180/api/getclientconfig\"],"
            + "\"GameServerPort\":18181" + extra + "}");
    }

    // The client started without the remote config and hot update: the module starts at once.
    protected GameApplication StartLocal(string extra = "")
    {
        WriteDebugConfig(",\"DownloadClientConfig\":false,\"ResourceLoadMode\":0" + extra);
        var app = Program.CreateScene();
        Assert.True(RunUntil(() => app.HotFix != null && app.HotFix.GameModelVersion != string.Empty));
        return app;
    }

    protected static T Await<T>(System.Threading.Tasks.Task<T> task)
    {
        Assert.True(RunUntil(() => task.IsCompleted));
        return task.Result;
    }

    // A bundle as the engine reads it: a zip archive, XOR-encrypted by CryptoHelp when a key is given.
    protected static void WriteBundle(string path, string entry, byte[] content, string key = "")
    {
        var ms = new MemoryStream();
        using (var zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true))
        using (var stream = zip.CreateEntry(entry).Open())
        {
            stream.Write(content, 0, content.Length);
        }
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, CryptoHelp.Decrypt(ms.ToArray(), key));
    }

    // The header of a PNG image of that size (the engine reads no further).
    protected static byte[] Png(int width, int height)
    {
        var png = new byte[33];
        new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }.CopyTo(png, 0);
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(16), width);
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(png.AsSpan(20), height);
        return png;
    }

    protected static void DestroyScene()
    {
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
        {
            UnityEngine.Object.DestroyImmediate(t.gameObject);
        }
        EngineLoop.RunFrames(1);
    }

    public virtual void Dispose()
    {
        StopServer();
        DestroyScene();
        Console.SetOut(realConsole);
    }
}
