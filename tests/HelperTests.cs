/*
 * Calls three client helpers directly and checks their observable effects: what Debugger builds
 * and prints at each level, which copy of a file FileHelp returns, and how often HttpUtility calls
 * its callbacks.
 */
using System.Text.RegularExpressions;
using GameUtility;
using UnityEngine;
using Xunit;

// The client's helpers the jobs rest on: log levels, cached files first, HTTP retries.
public class HelperTests : EngineTest
{
    [Fact]
    public void DebuggerBuildsAndWritesOnlyAtOrUnderItsLevel()
    {
        Debugger.debugLevel = DebugLevel.Debug;
        bool built = false;
        // The message is passed as a factory, so a level above Debug must not even run it and
        // built stays false.
        Debugger.Log(() => { built = true; return "verbose"; }, DebugLevel.Verbose);
        Debugger.LogWarning(() => "shown", DebugLevel.Debug);
        Assert.False(built);
        Assert.Contains("shown", Output);
    }

    [Fact]
    public void FileHelpReadsTheCachedCopyBeforeTheShippedOne()
    {
        Assert.Contains("ConfigURL", FileHelp.ReadString("ClientConfig.txt"));
        FileHelp.SaveString("ClientConfig.txt", "{}");
        Assert.Equal("{}", FileHelp.ReadString("ClientConfig.txt"));
        // With no cached and no shipped copy the read gives null.
        Assert.Null(FileHelp.ReadString("Nothing.txt"));
    }

    [Fact]
    public void HttpRequestRetriesThenFailsOnceOrHandsOnTheBody()
    {
        StartServer();
        int fails = 0;
        string body = null;
        // This URL is missing on the stub, so only the failure callback should run; the server log
        // must show three GETs for it below.
        HttpUtility.Request("http://127.0.0.1:18180/cdn/missing.txt", r => body = "wrong", r => fails++, 2, 5);
        HttpUtility.Request("http://127.0.0.1:18180/cdn/notes/readme.txt", r => body = r.downloadHandler.text, null, 2, 5);
        Assert.True(RunUntil(() => fails == 1 && body != null));
        // Ten more frames give a late second failure call time to show up before the count is
        // checked.
        EngineLoop.RunFrames(10);
        Assert.Equal(1, fails);
        Assert.Equal("Notes delivered by the hot update.", body.Trim());
        Assert.Equal(3, Regex.Matches(Output, "GET /cdn/missing.txt").Count);
    }
}
