/*
 * Each test starts the game scene the way the program does. It usually starts the stub server
 * first, runs engine frames until an expected marker shows in the captured Output, and clicks
 * named buttons at each prompt. It then checks the cache files and the log. State carries between
 * scenes within a test: the cache and stub data stay put when the scene is destroyed and
 * recreated, so a second start sees what the first one left behind.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using Xunit;

// Jobs 1-4: GameApplication from Awake (as example/Program.cs starts it) against stubs/Server.
public class StartTests : EngineTest
{
    [Fact]
    public void StartFetchesConfigUpdatesAndStartsTheModule()
    {
        StartServer();
        WriteDebugConfig();
        var app = Program.CreateScene();

        Assert.True(RunUntilOutput("[downloadListInfo]"));
        // The cancel click is queued as a delay action on the app, so it runs inside its frame
        // loop; two frames later the quit callback must have logged.
        app.AddDelayAction(() => Button.Click("cancelButton"));
        UnityEngine.EngineLoop.RunFrames(2);
        Assert.Contains("GameApplication OnApplicationQuit", Output);
        Assert.True(Button.Click("downloadButton"));
        Assert.True(RunUntilOutput("Pong"));

        Assert.True(File.Exists(CachePath("notes/readme.txt")));
        Assert.True(File.Exists(CachePath("texts/hello.txt")));
        Assert.False(File.Exists(CachePath("pack.zip")));
        // The first comma-separated field of each list line is a file name; equal distinct and
        // total counts mean no name was recorded twice.
        var names = File.ReadAllLines(CachePath("HotFixList.txt")).Select(l => l.Split(',')[0]).ToList();
        Assert.Equal(names.Distinct().Count(), names.Count);
        Assert.Contains("Welcome: Welcome to the game server", Output);
        Assert.Contains("RawData: 21 bytes: hello from the module", Output);

        // Restarting on the filled cache must reach a second Pong without showing the download
        // prompt a second time.
        DestroyScene();
        Program.CreateScene();
        Assert.True(RunUntil(() => Regex.Matches(Output, "Pong").Count == 2));
        Assert.Single(Regex.Matches(Output, @"\[downloadListInfo\]"));
    }

    [Fact]
    public void BrokenListArchivePromptsAndTwoFieldListLinesAreRead()
    {
        StartServer();
        // The original archive bytes are kept so the broken file can be restored once the failure
        // prompt is checked.
        string zip = Path.Combine(DataPath, "server", "cdn", "RemoteResourceList.zip");
        byte[] archive = File.ReadAllBytes(zip);
        File.WriteAllText(zip, "not a zip");
        // A two-field list line is seeded so the restart after the restore shows such lines are
        // accepted.
        File.WriteAllText(CachePath("HotFixList.txt"), "notes/readme.txt,0123\n");
        WriteDebugConfig();
        Program.CreateScene();
        Assert.True(RunUntilOutput("[startErrorText]"));
        // A failed list download must not write the MD5 file.
        Assert.False(File.Exists(CachePath("ResourceListMD5.txt")));

        File.WriteAllBytes(zip, archive);
        DestroyScene();
        Program.CreateScene();
        Assert.True(RunUntilOutput("[downloadListInfo]"));
    }

    [Fact]
    public void TooOldClientPromptsForTheUpdateUrl()
    {
        // Raising the server's minimum client version above the client's own triggers the too-old
        // prompt.
        StartServer(config => config.Replace("\"MinClientVersion\": 1", "\"MinClientVersion\": 5"));
        WriteDebugConfig();
        Program.CreateScene();

        Assert.True(RunUntilOutput("[startErrorText]"));
        Assert.True(Button.Click("quitButton"));
        Assert.Contains("[OpenURL] http://127.0.0.1:18180/download", Output);
    }

    [Fact]
    public void UnreachableConfigServersEndInARetryPrompt()
    {
        // No server runs yet, so every config request fails and the retry prompt appears.
        WriteDebugConfig();
        Program.CreateScene();

        Assert.True(RunUntilOutput("[startErrorText]"));
        Assert.Contains("CheckDownloadClientConfig failhttp://127.0.0.1:18180", Output);
        // The server is up before the retry click, so the retry goes on to the download prompt.
        StartServer();
        Assert.True(Button.Click("quitButton"));
        Assert.True(RunUntilOutput("[downloadListInfo]"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void ModuleDispatchesServerMessagesByOpcode(int hotFixType)
    {
        StartServer();
        // The suffix turns off the client config download, sets load mode 0 and picks the hot-fix
        // type under test.
        WriteDebugConfig(",\"DownloadClientConfig\":false,\"ResourceLoadMode\":0,\"HotFixType\":" + hotFixType);
        var app = Program.CreateScene();
        var received = new List<object>();
        app.OnReceiveMessage += (name, parameter) => received.Add(name);

        Assert.True(RunUntilOutput("Pong"));
        Assert.Contains("Welcome: Welcome to the game server", Output);
        Assert.Contains("Echo: echo: hello from the module", Output);
        Assert.Contains("RawData: 21 bytes: hello from the module", Output);
        // The handler order is checked only for type 1.
        if (hotFixType == 1)
        {
            Assert.Equal(new object[] { "Welcome", "Echo", "RawData", "Pong" }, received);
        }

        var info = app.HotFix.CreateInstance("GameModel.PlayerInfo");
        string login = hotFixType == 1 ? ",\"Login\":1600000000000" : "";
        // "Missing" has no matching field. Job 2 must map to Mage, the int Score must become 2.0
        // and Gold a long.
        app.HotFix.DeserializeObject((System.Json.JsonObject)GameModel.Json.JsonSerializer.Deserialize(
            "{\"Level\":3,\"Name\":\"ann\",\"Online\":true,\"Job\":2,\"Speed\":1.5,\"Score\":2,\"Gold\":5,\"Missing\":1" + login + "}"), info);
        // Interpreted instances expose their fields through the script type's reflection type;
        // other instances use their CLR type.
        var fields = info is ILRuntime.Runtime.Intepreter.ILTypeInstance instance ? instance.Type.ReflectionType : info.GetType();
        object Field(string name) => fields.GetField(name).GetValue(info);
        Assert.Equal(3, Field("Level"));
        Assert.Equal("ann", Field("Name"));
        Assert.Equal(true, Field("Online"));
        Assert.Equal("Mage", Field("Job").ToString());
        Assert.Equal(1.5f, Field("Speed"));
        Assert.Equal(2.0, Field("Score"));
        Assert.Equal(5L, Field("Gold"));
        // Only the listed fields change, and a JSON null clears Name.
        app.HotFix.DeserializeObject((System.Json.JsonObject)GameModel.Json.JsonSerializer.Deserialize("{\"Name\":null,\"Level\":4}"), info);
        Assert.Null(Field("Name"));
        Assert.Equal(4, Field("Level"));
        if (hotFixType == 1)
        {
            Assert.Equal(1600000000000L.ConvertFromTimestamp(), Field("Login"));
        }
        Assert.Null(app.HotFix.CreateInstance("GameModel.Nothing"));
    }

    [Fact]
    public void DebugConfigOverridesAndUnknownOpcodesAreLogged()
    {
        // A stale key proves the debug config's empty key really overrides it.
        ResourceConstant.CryptoKey = "stale";
        var app = StartLocal(",\"DecrypeKey\":\"\",\"DebugLevel\":5");
        Assert.Equal("", ResourceConstant.CryptoKey);
        Assert.Equal(5, GameUtility.Debugger.debugLevel);

        // Building a proto for unknown opcode 99 throws, while invoking a script method for it
        // only logs.
        Assert.Throws<System.Exception>(() => { app.HotFix.GetProtoObject(1, 99, new byte[0], 0, 0); });
        app.HotFix.InvokeScriptMethod(new GameModel.Net.ProtoMessage { Opcode = 99 });
        Assert.Contains("opcode not method", Output);
    }
}
