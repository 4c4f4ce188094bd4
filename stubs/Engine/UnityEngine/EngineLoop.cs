// Stand-in for Unity's player loop, UnityEngine.Time and UnityEngine.Input (engine not available here).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<int> orders = new List<int>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly LoopContext context = new LoopContext();
        static readonly ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static Thread loopThread;
        static Thread stdinThread;
        const double FrameSeconds = 1.0 / 60.0;

        // Runs frames until Application.Quit, reading `click NAME` / `quit` commands from stdin.
        public static void Run()
        {
            Application.quitRequested = false;
            Attach(true);
            if (stdinThread == null)
            {
                stdinThread = new Thread(ReadStdin) { IsBackground = true, Name = "stdin" };
                stdinThread.Start();
            }
            while (Frame(true))
            {
            }
        }

        // Runs n frames (fewer when Application.Quit is called); stdin is not read.
        public static void RunFrames(int n)
        {
            Application.quitRequested = false;
            Attach(true);
            for (int i = 0; i < n; i++)
            {
                if (!Frame(false))
                {
                    break;
                }
            }
        }

        // The device stand-in: focus lost or regained, app paused or resumed.
        public static void SetFocus(bool focus)
        {
            Broadcast("OnApplicationFocus", focus);
        }

        public static void SetPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        // The first thread touching the engine, then the one running frames, gets the loop's context.
        internal static void Attach(bool force = false)
        {
            if (force || (SynchronizationContext.Current == null && (loopThread == null || loopThread == Thread.CurrentThread)))
            {
                loopThread = Thread.CurrentThread;
                SynchronizationContext.SetSynchronizationContext(context);
            }
            else if (loopThread == null)
            {
                loopThread = Thread.CurrentThread;
            }
        }

        internal static bool OnLoopThread
        {
            get { return loopThread == null || loopThread == Thread.CurrentThread; }
        }

        internal static void Post(Action action)
        {
            context.Post(s => action(), null);
        }

        internal static void Register(MonoBehaviour mb)
        {
            object[] attrs = mb.GetType().GetCustomAttributes(typeof(DefaultExecutionOrder), true);
            int order = attrs.Length > 0 ? ((DefaultExecutionOrder)attrs[0]).order : 0;
            int index = orders.Count;
            while (index > 0 && orders[index - 1] > order)
            {
                index--;
            }
            behaviours.Insert(index, mb);
            orders.Insert(index, order);
        }

        internal static void Unregister(MonoBehaviour mb)
        {
            int index = behaviours.IndexOf(mb);
            if (index >= 0)
            {
                behaviours.RemoveAt(index);
                orders.RemoveAt(index);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            lock (destroyQueue)
            {
                destroyQueue.Add(obj);
            }
        }

        static bool Frame(bool readStdin)
        {
            double start = clock.Elapsed.TotalSeconds;
            Time.BeginFrame(start);
            Input.BeginFrame();
            context.RunPending();
            if (readStdin)
            {
                RunCommands();
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.running && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    System.Collections.IEnumerator routine = mb.Send("Start") as System.Collections.IEnumerator;
                    if (routine != null && mb.running)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            Time.inFixedStep = true;
            // FixedUpdate runs exactly once per frame here; Unity runs it zero or more times per
            // frame to keep pace with the fixed timestep.
            Each("FixedUpdate");
            Time.inFixedStep = false;
            Each("Update");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && (co.owner == null || co.owner.destroyed))
                {
                    co.done = true;
                }
                if (!co.done && !co.atEndOfFrame && co.Ready())
                {
                    co.Step();
                }
            }
            Each("LateUpdate");
            Each("OnPreCull");
            // OnGUI is sent once per frame here; Unity sends it at least twice per frame, for
            // layout and repaint, and again for each input event.
            Each("OnGUI");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.atEndOfFrame)
                {
                    co.atEndOfFrame = false;
                    co.Step();
                }
            }
            coroutines.RemoveAll(co => co.done);
            Object[] doomed;
            lock (destroyQueue)
            {
                doomed = destroyQueue.ToArray();
                destroyQueue.Clear();
            }
            foreach (Object obj in doomed)
            {
                obj.DestroyNow();
            }
            if (Application.quitRequested)
            {
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.awoken && !mb.destroyed)
                    {
                        mb.Send("OnApplicationQuit");
                    }
                }
                return false;
            }
            double left = start + FrameSeconds - clock.Elapsed.TotalSeconds;
            if (left > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(left));
            }
            return true;
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.running && mb.started && !mb.destroyed && mb.Has(message) && (message != "OnPreCull" || mb.GetComponent<Camera>() != null))
                {
                    mb.Send(message);
                }
            }
        }

        static void Broadcast(string message, bool value)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.running && !mb.destroyed)
                {
                    mb.Send(message, value);
                }
            }
        }

        static void ReadStdin()
        {
            try
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    commands.Enqueue(line);
                }
            }
            catch (Exception)
            {
            }
        }

        static void RunCommands()
        {
            string line;
            while (commands.TryDequeue(out line))
            {
                line = line.Trim();
                try
                {
                    if (line.StartsWith("click ", StringComparison.Ordinal))
                    {
                        string buttonName = line.Substring(6).Trim();
                        if (!UI.Button.Click(buttonName))
                        {
                            Console.WriteLine("[Input] no active button named '" + buttonName + "'");
                        }
                    }
                    else if (line == "quit")
                    {
                        Application.Quit();
                    }
                    else if (line.Length > 0)
                    {
                        Console.WriteLine("[Input] unknown command '" + line + "' (use: click NAME, quit)");
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Posted continuations run at the start of the next frame.
        sealed class LoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            internal void RunPending()
            {
                int count = queue.Count;
                KeyValuePair<SendOrPostCallback, object> item;
                while (count-- > 0 && queue.TryDequeue(out item))
                {
                    try
                    {
                        item.Key(item.Value);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    public static class Time
    {
        static double timeValue;
        static double lastFrameStart = -1;
        static float delta = 1f / 60f;
        static float unscaledDelta = 1f / 60f;
        internal static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        public static float deltaTime
        {
            // The 0.02 step cannot be changed here; Unity takes it from Time.fixedDeltaTime, which
            // scripts can set.
            get { return inFixedStep ? 0.02f : delta; }
        }

        public static float time
        {
            // Inside FixedUpdate this still gives the frame's time; Unity gives Time.fixedTime
            // there.
            get { return (float)timeValue; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)EngineLoop.clock.Elapsed.TotalSeconds; }
        }

        internal static void BeginFrame(double now)
        {
            if (lastFrameStart >= 0)
            {
                unscaledDelta = (float)Math.Min(now - lastFrameStart, 1.0 / 3.0);
            }
            lastFrameStart = now;
            delta = unscaledDelta * timeScale;
            timeValue += delta;
            frameCount++;
        }
    }

    public static class Input
    {
        static volatile bool requestedButton;
        static bool held;
        static bool previousHeld;

        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Keeps whatever was last assigned; Unity's is read-only and refreshed from the device
        /// every frame.
        /// </summary>
        public static Vector2 mouseScrollDelta { get; set; }

        // The input device stand-in: pointer position and left button held.
        public static void SetMouse(Vector3 position, bool button0)
        {
            mousePosition = position;
            requestedButton = button0;
        }

        public static bool GetMouseButton(int button)
        {
            // Only the left button (0) is tracked, so any other button always reads false here;
            // Unity also reports the right and middle buttons.
            return button == 0 && held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && held && !previousHeld;
        }

        internal static void BeginFrame()
        {
            previousHeld = held;
            held = requestedButton;
        }
    }
}
