/*
 * Covers assorted client scripts, each test building its own objects and pumping EngineLoop frames
 * by hand. Traffic logging is checked against the stub server through the full scene from Program,
 * and the coroutine and interaction wrappers by the order their callbacks record. UI controls are
 * driven by calling their pointer handlers directly. Frame and hierarchy helpers are judged by
 * transforms, colliders, materials and console lines after a few frames, with private fields read
 * through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using Xunit;
using static InteractionWrap;

// Jobs 18-22: traffic logs, coroutine wrappers, InteractionWrap, UI controls and scene helpers.
public class ScriptTests : EngineTest
{
    [Fact]
    public void TrafficLogsFormatJsonAndSkipIgnoredCommands()
    {
        StartServer();
        // These are the same overrides as in StartLocal, but the test does not wait for the
        // hot-fix module.
        WriteDebugConfig(",\"DownloadClientConfig\":false,\"ResourceLoadMode\":0");
        Program.CreateScene();
        var host = new GameObject("log");
        host.AddComponent<TestShowCommand>();
        host.AddComponent<TestShowNetCommand>();

        // The Pong reply is awaited first, so the Say and Echo lines before it have been written.
        Assert.True(RunUntilOutput("Rec<=====Pong"));
        Assert.Contains("<------- Say:{\"Text\":\"hello from the module\"} T: ", Output);
        Assert.Contains("Send=====>Say", Output);
        // Each message body is also printed as JSON indented by four spaces with \n line breaks.
        Assert.Contains("{\n    \"Text\": \"hello from the module\"\n}", Output);
        Assert.Contains("---> Echo:{\"Text\":\"echo: hello from the module\"}", Output);
        Assert.Contains("{\n    \"Text\": \"echo: hello from the module\"\n}", Output);
        // Ping is sent, since a Pong arrives, yet it appears in neither log, so ignored commands
        // are skipped both ways.
        Assert.DoesNotContain("<------- Ping", Output);
        Assert.DoesNotContain("Send=====>Ping", Output);
    }

    [Fact]
    public void CoroutineWrappersFireOnTimeAndStop()
    {
        var fired = new List<string>();
        var wrap = new CoroutineWrap("w");
        // Delays pair with callbacks by index: a after 0.1 s and b after 0.05 s, so b fires first.
        wrap.times.AddRange(new[] { 0.1f, 0.05f });
        wrap.OverCoroutines.Add(() => fired.Add("a"));
        wrap.OverCoroutines.Add(() => fired.Add("b"));
        wrap.Begin();
        Assert.True(RunUntil(() => fired.Count == 2, 2));
        Assert.Equal(new[] { "b", "a" }, fired);
        wrap.Begin();
        // Stopping right after Begin must cancel both timers; 15 frames later the count is still
        // 2.
        wrap.Stop();
        EngineLoop.RunFrames(15);
        Assert.Equal(2, fired.Count);

        bool done = false;
        new WaitUntilCorourineWrap { beforeUntilFunction = () => fired.Add("before"), completeEvent = () => done, afterUntilFunction = () => fired.Add("after") }.Excute();
        // The before-callback runs at once inside Excute, with no frame in between.
        Assert.Equal("before", fired.Last());
        EngineLoop.RunFrames(2);
        // The condition stays false for two frames, so the after-callback has not run yet.
        done = true;
        EngineLoop.RunFrames(2);
        Assert.Equal("after", fired.Last());

        // Even with the time scale at 0 the timed callback fires within two seconds.
        Time.timeScale = 0;
        new WaitTimeCorourineWrap { time = 0.05f, afterFunction = () => fired.Add("timed") }.Excute();
        Assert.True(RunUntil(() => fired.Contains("timed"), 2));
        Time.timeScale = 1;
        bool ready = false;
        var stopped = new WaitUntilCorourineWrapNew { completeEvent = () => ready, afterFunction = () => fired.Add("never") };
        stopped.Excute();
        // Stopped before the condition turns true, so afterFunction must never run.
        stopped.Stop();
        ready = true;
        EngineLoop.RunFrames(2);
        Assert.DoesNotContain("never", fired);
    }

    [Fact]
    public void InteractionGroupsRunInOrderAndStop()
    {
        var wrap = new GameObject("wrap").AddComponent<InteractionWrap>();
        wrap.interactions = new[]
        {
            new InteractionGroup(),
            new InteractionGroup { items = new[] { new InteractionItem { type = InteractionType.ActorSpeak } } },
            new InteractionGroup { items = new[] { new InteractionItem { type = InteractionType.ActorChangeEquip }, new InteractionItem { type = InteractionType.ShowPanel, param = "p" } } },
        };
        var order = new List<int>();
        bool ended = false;
        // Excute records each group's index, so order shows which groups ran and when.
        wrap.Excute = (w, g) => order.Add(Array.IndexOf(w.interactions, g));
        // Each group lasts 0.05 s.
        wrap.GetLength = (w, g) => 0.05f;
        wrap.OnInteractionEnd = () => ended = true;
        wrap.StartExcute();
        // Group 0 runs during StartExcute, and the others follow one length apart.
        Assert.Equal(new[] { 0 }, order);
        Assert.True(RunUntil(() => ended, 2));
        Assert.Equal(new[] { 0, 1, 2 }, order);

        // The ActorChangeEquip item in group 2 makes this true.
        Assert.True(wrap.HaveChangeEquip);
        Assert.False(wrap.HaveInteractionType(InteractionType.ObjectPlayAnimation));
        Assert.Equal("p", wrap.GetInteractionItem(InteractionType.ShowPanel).Single().param);
        ended = false;
        wrap.StartExcute();
        // Stopping straight after the start must keep OnInteractionEnd from firing within ten
        // frames.
        wrap.StopExcute();
        EngineLoop.RunFrames(10);
        Assert.False(ended);
    }

    [Fact]
    public void ScrollRectPlusAndTogglePlusRaiseTheirEvents()
    {
        var scroll = new GameObject("scroll").AddComponent<ScrollRectPlus>();
        var log = new List<string>();
        scroll.OnDragBegin.AddListener(e => log.Add("begin"));
        scroll.OnDragMove.AddListener(e => log.Add("move"));
        scroll.OnDragEnd.AddListener(e => log.Add("end"));
        // A PointerEventData with no event system is enough, because the handlers here only raise
        // events.
        var data = new PointerEventData(null);
        scroll.OnBeginDrag(data);
        scroll.OnDrag(data);
        scroll.OnEndDrag(data);
        Assert.Equal(new[] { "begin", "move", "end" }, log);

        var group = new GameObject("group");
        // A sibling added before the toggle gives it index 1, which its toggleId must equal.
        new GameObject("first").transform.SetParent(group.transform);
        var host = new GameObject("toggle");
        host.transform.SetParent(group.transform);
        var toggle = host.AddComponent<TogglePlus>();
        Assert.Equal(1, toggle.toggleId);
        var ids = new List<int>();
        var shown = new List<bool>();
        toggle.onTogglePlusSelectedEvent.AddListener(ids.Add);
        toggle.showEvent.AddListener(shown.Add);
        toggle.OnPointerClick(data);
        // The second click falls within DisabledCD and is ignored, so only one id is recorded.
        toggle.OnPointerClick(data);
        Assert.Equal(new[] { 1 }, ids);
        // Thread.Sleep takes milliseconds, so this waits past the cooldown before the id is
        // changed to 9.
        Thread.Sleep(TogglePlus.DisabledCD + 10);
        toggle.Init(9);
        toggle.OnPointerClick(data);
        Assert.Equal(new[] { 1, 9 }, ids);
        // The two accepted clicks show and then hide.
        Assert.Equal(new[] { true, false }, shown);
    }

    [Fact]
    public void FrameHelpersFollowTheirTargets()
    {
        var anim = new GameObject("anim").AddComponent<AnimAndDelete>();
        // After 0.05 s the object is deactivated, not destroyed, and Reset reactivates it.
        anim.LifeSeconds = 0.05f;
        var target = new GameObject("target");
        target.transform.position = new Vector3(1, 2, 3);
        var hud = new GameObject("hud").AddComponent<HUDBehaviour>();
        hud.target = target.transform;
        // The fixed point must end at the target plus the height: (1,2,3) + (0,2,0) = (1,4,3).
        hud.height = 2;
        hud.fixedPoint = new GameObject("fixed").transform;
        var sky = new GameObject("sky").AddComponent<Sky>();
        var skyCamera = new GameObject("skyCamera");
        // The camera is inactive until its sky is assigned, so SkyCamera starts with a sky.
        skyCamera.SetActive(false);
        skyCamera.AddComponent<Camera>();
        skyCamera.AddComponent<SkyCamera>().sky = sky;
        skyCamera.transform.position = new Vector3(4, 5, 6);
        skyCamera.SetActive(true);
        var mask = new GameObject("mask");
        mask.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Mask"));
        // After a few frames the mask's _Progress must lie strictly between 0 and 1.
        mask.AddComponent<MaskTest>().Speed = 4;

        Assert.True(RunUntil(() => !anim.gameObject.activeSelf, 2));
        Assert.Equal(new Vector3(1, 4, 3), hud.fixedPoint.position);
        Assert.Equal(new Vector3(4, 5, 6), sky.transform.position);
        float progress = mask.GetComponent<Renderer>().material.GetFloat("_Progress");
        Assert.True(progress > 0 && progress < 1);
        anim.Reset(Vector3.one);
        Assert.True(anim.gameObject.activeSelf);
        UnityEngine.Object.Destroy(target);
        EngineLoop.RunFrames(2);
        // Unity's overloaded == makes a destroyed component compare equal to null, so destroying
        // the target also removes the HUD.
        Assert.True(hud == null);
        var lonely = new GameObject("lonely").AddComponent<SkyCamera>();
        // A SkyCamera added without a sky disables itself.
        Assert.False(lonely.enabled);
    }

    [Fact]
    public void ColliderAndSourceHelpersComputeFromTheHierarchy()
    {
        var root = new GameObject("root");
        var child = new GameObject("child");
        child.transform.SetParent(root.transform);
        new GameObject("grandchild").transform.SetParent(child.transform);
        root.AddComponent<MeshRenderer>();
        child.AddComponent<MeshRenderer>();
        root.AddComponent<CreateMeshColider>();
        root.AddComponent<TestForeach>();
        EngineLoop.RunFrames(1);
        Assert.Null(root.GetComponent<MeshCollider>());
        // Two MeshColliders must exist below the root, and none on the root itself.
        Assert.Equal(2, root.GetComponentsInChildren<MeshCollider>(true).Length);
        Assert.Contains("root", Output);
        Assert.Contains("child", Output);

        var box = new GameObject("box");
        // With a -3 X scale and a size of 2, the expected source width is |−3| × 2 = 6.
        box.transform.localScale = new Vector3(-3, 1, 1);
        box.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        box.AddComponent<NavMeshSourceTag>();
        var sources = new List<NavMeshBuildSource>();
        NavMeshSourceTag.Collect(ref sources);
        Assert.Equal(new Vector3(6, 2, 2), sources.Single(s => s.shape == NavMeshBuildSourceShape.Box).size);
        box.SetActive(false);
        NavMeshSourceTag.Collect(ref sources);
        // Collect refills the passed list, so after deactivation it is empty rather than still
        // holding the box.
        Assert.Empty(sources);

        var cast = new GameObject("cast");
        cast.AddComponent<BoxCollider>().size = new Vector3(4, 1, 6);
        var capsule = cast.AddComponent<Capcasttest>();
        EngineLoop.RunFrames(1);
        var field = typeof(Capcasttest).GetField("start", BindingFlags.NonPublic | BindingFlags.Instance);
        Vector3 start = (Vector3)field.GetValue(capsule);
        Vector3 end = (Vector3)typeof(Capcasttest).GetField("end", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(capsule);
        // The asserted numbers fit a radius of half the height 1 plus 0.001, a segment of 4 − 2 ×
        // 0.501 = 2.998 and a distance of 6 − 2 × 0.501 = 4.998.
        Assert.Equal(0.501f, capsule.radius, 4);
        Assert.Equal(2.998f, (end - start).magnitude, 4);
        Assert.Equal(4.998f, capsule.dist, 4);

        var effect = new GameObject("effect").AddComponent<PostEffectBase>();
        // Without a shader there is no material; once a shader is set, _Material is available.
        Assert.Null(effect._Material);
        effect.shader = Shader.Find("Blur");
        Assert.NotNull(effect._Material);
        var list = ScriptableObject.CreateInstance<Dlist>();
        list.material = new Material(effect.shader) { name = "mat" };
        // A Dlist with no image prints its material name followed by "/NO Img" and a newline.
        Assert.Equal("mat/NO Img\n", list.ToString());
    }
}
