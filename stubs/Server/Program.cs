// Stand-in for the game's web/CDN servers and game server (real ones not available here).
using System;
using System.IO;
using System.Threading;

namespace GameServerStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int httpPort = args.Length > 0 ? int.Parse(args[0]) : 18080;
            int tcpPort = args.Length > 1 ? int.Parse(args[1]) : 18081;
            var server = new StubServer(Path.Combine(AppContext.BaseDirectory, "ServerData"), httpPort, tcpPort);
            server.Start();
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            Console.WriteLine("Press Ctrl+C to stop.");
            stop.Wait();
            server.Stop();
        }
    }
}
