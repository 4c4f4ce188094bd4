/*
 * Tests GameApplication services and the socket layer. Most tests start the client with
 * StartLocal, then connect, prompt, unzip or queue work, and pump EngineLoop until callbacks or
 * console lines appear. Frame reassembly is checked separately with a bare TcpListener that feeds
 * a SocketClient in split writes. Analysis.ReportShow is checked by the uid in the request it
 * prints.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 5-9: sockets, prompts, UnZipDir, GameApplication services, Analysis.
public class ServicesTests : EngineTest
{
    [Fact]
    public void SceneSocketConnectsDeliversInOrderAndReportsLoss()
    {
        StartServer();
        var app = StartLocal();
        var events = new List<string>();
        app.OnSceneSocketConnected = () => events.Add("connected");
        app.OnSceneSocketDisconnected = () => events.Add("disconnected");
        app.OnSceneSocketConnectError = (code, name) => events.Add("error");

        app.ConnectSceneService("127.0.0.1", 18181);
        Assert.True(RunUntil(() => events.Contains("connected")));
        app.SceneSocketClient.Send(100, Encoding.UTF8.GetBytes("scene"));
        // "scene" is 5 bytes in UTF-8, and the stub prints what it receives.
        Assert.True(RunUntilOutput("RawData: 5 bytes: scene"));
        // The welcome must be printed before the echo, so messages are handled in arrival order.
        Assert.True(Output.LastIndexOf("Welcome:") < Output.IndexOf("Echo: echo: scene"));

        StopServer();
        Assert.True(RunUntil(() => events.Contains("disconnected")));
        // With the server stopped, a new connect must end in the error callback.
        app.ConnectSceneService("127.0.0.1", 18181);
        Assert.True(RunUntil(() => events.Contains("error")));

        UnityEngine.Object.Destroy(app.gameObject);
        EngineLoop.RunFrames(1);
        // Destroying the application's object closes and clears both socket clients.
        Assert.Null(app.MainSocketClient);
        Assert.Null(app.SceneSocketClient);
    }

    [Fact]
    public void FramesSplitAcrossReadsArriveWholeAndInOrder()
    {
        // Port 18182 stays clear of the stub's 18180 and 18181.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 18182);
        listener.Start();
        // GetProtoObject is a static factory; this one wraps each frame's slice in a ProtoMessage
        // without parsing it.
        GameModel.Net.SocketClient.GetProtoObject = (id, opcode, data, start, length) => new GameModel.Net.ProtoMessage { ID = id, Opcode = opcode, Data = data, StartIndex = start, Length = length };
        var client = new GameModel.Net.SocketClient("127.0.0.1", 18182);
        client.TryConnect();
        using (var peer = listener.AcceptTcpClient())
        {
            // Two frames are sent in pieces of 3, 9 and 9 bytes that cut across frame boundaries,
            // so the client must reassemble them.
            var frames = new byte[] { 7, 0, 0, 0, 1, 0, 0, 0, 5, 0, 65, 6, 0, 0, 0, 2, 0, 0, 0, 6, 0 };
            foreach (var part in new[] { frames.Take(3), frames.Skip(3).Take(9), frames.Skip(12) })
            {
                peer.GetStream().Write(part.ToArray());
                // The pauses make each piece likely to arrive in its own read.
                System.Threading.Thread.Sleep(50);
            }
            Assert.True(RunUntil(() => client.ByteCommands.Count == 2));
            client.Close();
        }
        listener.Stop();
        // The commands are dequeued after Close, so the queue outlives the connection.
        var first = client.DequeueCommand();
        Assert.Equal((short)5, first.Opcode);
        Assert.Equal((byte)'A', first.Data[first.StartIndex]);
        Assert.Equal((short)6, client.DequeueCommand().Opcode);
    }

    [Fact]
    public void PromptsWireTheirButtonsAndMessageBoxShowsNextFrame()
    {
        var app = StartLocal();
        // Waits until the startup has shown its first message box.
        Assert.True(RunUntilOutput("MessageBox:"));
        bool ok = false, cancel = false, retried = false;
        app.ShowQuit("sure?", () => ok = true, () => cancel = true, "later");
        Assert.Contains("[startErrorText] sure?", Output);
        Assert.Contains("[retryButtonText] later", Output);
        // The quit button runs the first action and the retry button the second.
        Assert.True(Button.Click("quitButton") && Button.Click("retryButton"));
        Assert.True(ok && cancel);

        // Without a cancel action, the retry button falls back to retryAction.
        app.retryAction = () => retried = true;
        app.ShowQuit("again");
        Assert.True(Button.Click("retryButton"));
        Assert.True(retried);

        string shown = null;
        app.OnShowMessageBox = (message, onOk, onCancel, okText) => shown = message + okText;
        app.ShowMessageBox("hi", null, null, "OK");
        // OnShowMessageBox is not called at once but after the next frame.
        Assert.Null(shown);
        EngineLoop.RunFrames(1);
        Assert.Equal("hiOK", shown);
    }

    [Fact]
    public void UnZipDirKeepsOrOverwritesAndSkipsEntriesLeavingTheFolder()
    {
        var app = StartLocal();
        string zip = Path.Combine(DataPath, "a.zip");
        using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
        {
            foreach (var name in new[] { "d/x.txt", "../evil.txt" })
            {
                using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                {
                    writer.Write("new");
                }
            }
        }
        string target = Path.Combine(DataPath, "out");
        Directory.CreateDirectory(Path.Combine(target, "d"));
        File.WriteAllText(Path.Combine(target, "d/x.txt"), "old");

        // With overwrite off, the existing file keeps "old"; with it on, it gets "new".
        app.UnZipDir(zip, target, false);
        Assert.Equal("old", File.ReadAllText(Path.Combine(target, "d/x.txt")));
        app.UnZipDir(zip, target, true);
        Assert.Equal("new", File.ReadAllText(Path.Combine(target, "d/x.txt")));
        // The skipped entry would have resolved to DataPath, the parent of out.
        Assert.False(File.Exists(Path.Combine(DataPath, "evil.txt")));
    }

    [Fact]
    public void ServicesRunOnTheLoop()
    {
        var app = StartLocal();
        byte[] bytes = { 0x08, 0x96, 0x01, 0x12, 0x02, (byte)'h', (byte)'i', 0x18, 0x07 };
        var read = new List<object>();
        var progress = new List<int>();
        bool over = false, cleaned = false, delayed = false;
        // The reader callback reads field 2 as a string and every other field as an int32,
        // matching the expected 150, "hi", 7.
        app.StartReadCoroutine(bytes, 0, bytes.Length, 2, (reader, field) => read.Add(field == 2 ? (object)reader.ReadString() : reader.ReadInt32()), progress.Add, () => over = true);
        app.UnloadUnusedAssets(() => cleaned = true);
        // The exception must be logged without stopping the next delayed action.
        app.AddDelayAction(() => throw new Exception("boom"));
        app.AddDelayAction(() => delayed = true);
        int thread = 0;
        app.StartThread(() => thread = Environment.CurrentManagedThreadId);

        Assert.True(RunUntil(() => over && cleaned && delayed && thread != 0));
        Assert.Equal(new object[] { 150, "hi", 7 }, read);
        Assert.Equal(new[] { 2 }, progress);
        Assert.Contains("boom", Output);
        // StartThread ran the work on a thread other than the test's.
        Assert.NotEqual(Environment.CurrentManagedThreadId, thread);

        string spoken = null;
        app.GetSpeak = text => spoken = text;
        app.GetTextFromEditText("hello");
        Assert.Equal("hello", spoken);
        app.OpenURL("http://127.0.0.1/x");
        Assert.Contains("[OpenURL] http://127.0.0.1/x", Output);
        bool? paused = null;
        app.OnGamePause = p => paused = p;
        EngineLoop.SetPause(true);
        // SetPause calls OnGamePause at once, without a frame.
        Assert.True(paused);

        app.AddDelayAction(Application.Quit);
        EngineLoop.RunFrames(2);
        // Quitting through a delayed action clears the main socket client within two frames.
        Assert.Null(app.MainSocketClient);
    }

    [Fact]
    public void ReportShowTakesTheUidFromTokenThenPrefsThenZero()
    {
        // At this level Analysis prints its request, so the uid can be read from Output.
        GameUtility.Debugger.debugLevel = GameUtility.AnsyLogType.NetWork;
        Analysis.ReportShow();
        Assert.Contains("uid=0&", Output);
        PlayerPrefs.SetString("uid", "7");
        Analysis.ReportShow();
        // The PlayerPrefs uid replaces the default 0.
        Assert.Contains("uid=7&", Output);
        File.WriteAllText(CachePath("Token.txt"), "{\"uid\": 42}");
        Analysis.ReportShow();
        // A uid in Token.txt takes precedence over the one in PlayerPrefs.
        Assert.Contains("uid=42&", Output);
    }
}
