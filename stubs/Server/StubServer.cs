// Stand-in for the game's web/CDN servers and game server (real ones not available here).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStub
{
    public class StubServer
    {
        const short Welcome = 1, Echo = 2, RawData = 3, Pong = 4, Say = 100, Ping = 101;
        static readonly string[] listFiles = { "RemoteResourceList.txt", "RemoteResourceList.zip", "ResourceListMD5.txt" };

        readonly string dataRoot;
        readonly string cdnRoot;
        readonly int httpPort;
        readonly int tcpPort;
        HttpListener http;
        TcpListener tcp;
        readonly List<TcpClient> clients = new List<TcpClient>();

        public StubServer(string dataRoot, int httpPort, int tcpPort)
        {
            this.dataRoot = Path.GetFullPath(dataRoot);
            cdnRoot = Path.Combine(this.dataRoot, "cdn");
            this.httpPort = httpPort;
            this.tcpPort = tcpPort;
        }

        public void Start()
        {
            PackFolders();
            WriteResourceList();
            http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            http.Start();
            new Thread(HttpLoop) { IsBackground = true }.Start();
            tcp = new TcpListener(IPAddress.Loopback, tcpPort);
            tcp.Start();
            new Thread(TcpLoop) { IsBackground = true }.Start();
            Console.WriteLine("HTTP on http://127.0.0.1:" + httpPort + "/, game server on 127.0.0.1:" + tcpPort + ", data " + dataRoot);
        }

        public void Stop()
        {
            http?.Close();
            tcp?.Stop();
            lock (clients)
            {
                clients.ForEach(c => c.Close());
                clients.Clear();
            }
        }

        // Each cdnsrc/<folder> becomes cdn/<folder>.zip; fixed entry times keep the md5 stable.
        void PackFolders()
        {
            foreach (var dir in Directory.GetDirectories(Path.Combine(dataRoot, "cdnsrc")))
            {
                var ms = new MemoryStream();
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        var entry = zip.CreateEntry(RelativeName(dir, file));
                        entry.LastWriteTime = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);
                        using (var s = entry.Open())
                        {
                            var bytes = File.ReadAllBytes(file);
                            s.Write(bytes, 0, bytes.Length);
                        }
                    }
                }
                File.WriteAllBytes(Path.Combine(cdnRoot, Path.GetFileName(dir) + ".zip"), ms.ToArray());
            }
        }

        void WriteResourceList()
        {
            var text = new StringBuilder();
            foreach (var file in Directory.GetFiles(cdnRoot, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var name = RelativeName(cdnRoot, file);
                if (listFiles.Contains(name))
                {
                    continue;
                }
                var bytes = File.ReadAllBytes(file);
                text.Append(name).Append(',').Append(Md5(bytes)).Append(',').Append(bytes.Length).Append('\n');
            }
            var list = text.ToString();
            File.WriteAllText(Path.Combine(cdnRoot, listFiles[0]), list);
            using (var zip = new ZipArchive(File.Create(Path.Combine(cdnRoot, listFiles[1])), ZipArchiveMode.Create))
            {
                using (var w = new StreamWriter(zip.CreateEntry(listFiles[0]).Open()))
                {
                    w.Write(list);
                }
            }
            File.WriteAllText(Path.Combine(cdnRoot, listFiles[2]), Md5(Encoding.UTF8.GetBytes(list)));
        }

        static string RelativeName(string root, string file)
        {
            return Path.GetRelativePath(root, file).Replace('\\', '/');
        }

        static string Md5(byte[] bytes)
        {
            return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
        }

        void HttpLoop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = http.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            int status = 200;
            try
            {
                var body = path == "/api/getclientconfig" ? Encoding.UTF8.GetBytes(ClientConfig()) : CdnFile(path);
                if (body == null)
                {
                    status = 404;
                    body = Encoding.UTF8.GetBytes("not found");
                }
                response.StatusCode = status;
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                status = 500;
                Console.WriteLine("[http] error " + e.Message);
            }
            finally
            {
                response.Close();
            }
            Console.WriteLine("[http] " + context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " -> " + status);
        }

        string ClientConfig()
        {
            var config = JsonNode.Parse(File.ReadAllText(Path.Combine(dataRoot, "clientconfig.json"))).AsObject();
            foreach (var key in new[] { "WebRoot", "NewVersionURL" })
            {
                if (config[key] != null && Uri.TryCreate((string)config[key], UriKind.Absolute, out var uri) && uri.IsLoopback)
                {
                    config[key] = new UriBuilder(uri) { Port = httpPort }.Uri.ToString();
                }
            }
            return new JsonObject { ["data"] = config }.ToJsonString();
        }

        byte[] CdnFile(string path)
        {
            if (!path.StartsWith("/cdn/"))
            {
                return null;
            }
            var full = Path.GetFullPath(Path.Combine(cdnRoot, path.Substring(5)));
            if (!full.StartsWith(cdnRoot + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(full))
            {
                return null;
            }
            return File.ReadAllBytes(full);
        }

        void TcpLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = tcp.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (clients)
                {
                    clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            var peer = client.Client.RemoteEndPoint.ToString();
            Console.WriteLine("[tcp] " + peer + " connected");
            var stream = client.GetStream();
            int id = 0;
            try
            {
                Send(stream, ++id, Welcome, Encoding.UTF8.GetBytes("Welcome to the game server"));
                var head = new byte[4];
                while (ReadFully(stream, head))
                {
                    var frame = new byte[BinaryPrimitives.ReadInt32LittleEndian(head)];
                    if (frame.Length < 6 || frame.Length > 1 << 24 || !ReadFully(stream, frame))
                    {
                        break;
                    }
                    var opcode = BinaryPrimitives.ReadInt16LittleEndian(frame.AsSpan(4));
                    var body = frame.AsSpan(6).ToArray();
                    Console.WriteLine("[tcp] " + peer + " frame " + BinaryPrimitives.ReadInt32LittleEndian(frame) + " opcode " + opcode + " " + body.Length + " bytes: " + Encoding.UTF8.GetString(body));
                    if (opcode == Say)
                    {
                        Send(stream, ++id, Echo, Encoding.UTF8.GetBytes("echo: " + Encoding.UTF8.GetString(body)));
                        Send(stream, ++id, RawData, body);
                    }
                    else if (opcode == Ping)
                    {
                        Send(stream, ++id, Pong, new byte[0]);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[tcp] " + peer + " " + e.Message);
            }
            lock (clients)
            {
                clients.Remove(client);
            }
            client.Close();
            Console.WriteLine("[tcp] " + peer + " disconnected");
        }

        static bool ReadFully(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        static void Send(Stream stream, int id, short opcode, byte[] body)
        {
            var frame = new byte[10 + body.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame, 6 + body.Length);
            BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(4), id);
            BinaryPrimitives.WriteInt16LittleEndian(frame.AsSpan(8), opcode);
            body.CopyTo(frame, 10);
            stream.Write(frame, 0, frame.Length);
        }
    }
}
