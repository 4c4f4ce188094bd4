/*
 * Runs one TCP connection on a background thread. The thread connects with a 10-second limit, then
 * reads length-prefixed frames and turns each into a message through the static GetProtoObject
 * hook, queuing it for DequeueCommand. Send only builds and queues frames; CheckSend writes them,
 * and does so only while connected. Connect, error and disconnect notices are posted to the
 * SynchronizationContext captured by TryConnect. A client connects at most once: after Close, a
 * failed connect or a lost connection it stays ended.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace GameModel.Net
{
    // TCP client for the game servers. Frames are little-endian [int32 N][int32 id][int16 opcode][body],
    // N = 6 + body length. Callbacks run on the SynchronizationContext current at TryConnect.
    public class SocketClient
    {
        const int ConnectTimeoutMilliseconds = 10000;
        /// <summary>
        /// Receive treats a larger N as a corrupt stream and drops the connection.
        /// </summary>
        const int MaxFrameLength = 64 * 1024 * 1024;

        /// <summary>
        /// State only moves forward, Idle to Connecting to Connected to Ended, and can skip to
        /// Ended; nothing returns to Idle, so reconnecting needs a new client.
        /// </summary>
        const int StateIdle = 0;
        const int StateConnecting = 1;
        const int StateConnected = 2;
        const int StateEnded = 3;

        /// <summary>
        /// Runs on the receive thread with id, opcode, the frame, the body offset 6 and the body
        /// length; returning null drops the frame.
        /// </summary>
        public static Func<int, short, byte[], int, int, ProtoMessage> GetProtoObject;
        public static Action<string> OnShowError;

        public Action ConnectedCallback;
        public Action DisconnectedCallback;
        public Action<SocketError> ConnectErrorCallback;

        /// <summary>
        /// Filled by the receive thread and emptied by DequeueCommand; both lock the queue itself.
        /// </summary>
        public readonly Queue<ProtoMessage> ByteCommands = new Queue<ProtoMessage>();

        private readonly string ip;
        private readonly int port;
        private readonly object stateLock = new object();
        private List<byte[]> sendQueue = new List<byte[]>();
        private Socket socket;
        private Thread thread;
        private SynchronizationContext context;
        /// <summary>
        /// Marked volatile so threads reading without stateLock see the latest value.
        /// </summary>
        private volatile int state = StateIdle;
        private volatile bool closed;
        /// <summary>
        /// Incremented atomically per sent frame, so ids start at 1.
        /// </summary>
        private int nextId;

        public SocketClient(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
        }

        public bool IsConnecting
        {
            get { return state == StateConnecting; }
        }

        public bool IsConnected
        {
            get { return state == StateConnected; }
        }

        /// <summary>
        /// Does nothing if the client is already started or closed. Without a current
        /// SynchronizationContext, the callbacks later run on the socket thread.
        /// </summary>
        public void TryConnect()
        {
            lock (stateLock)
            {
                if (closed || state != StateIdle)
                    return;
                state = StateConnecting;
                context = SynchronizationContext.Current;
                thread = new Thread(Run);
                // A background thread does not keep the process alive at exit.
                thread.IsBackground = true;
                thread.Name = "SocketClient " + ip + ":" + port;
                thread.Start();
            }
        }

        /// <summary>
        /// Frames sent while still connecting are queued and go out on the first CheckSend after
        /// the connection opens.
        /// </summary>
        public void Send(short opcode, byte[] body)
        {
            if (closed || state == StateEnded)
            {
                GameUtility.Debugger.LogWarning(() => { return "SocketClient " + ip + ":" + port + " is closed, opcode " + opcode + " not sent"; });
                return;
            }
            int length = body == null ? 0 : body.Length;
            // For a 20-byte body the frame is 30 bytes and N is 26: N counts the id, opcode and
            // body, but not its own four bytes.
            byte[] frame = new byte[10 + length];
            BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(0), 6 + length);
            BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(4), Interlocked.Increment(ref nextId));
            BinaryPrimitives.WriteInt16LittleEndian(frame.AsSpan(8), opcode);
            if (length > 0)
                Buffer.BlockCopy(body, 0, frame, 10, length);
            lock (sendQueue)
            {
                sendQueue.Add(frame);
            }
        }

        /// <summary>
        /// Writes queued frames in order with blocking sends on the caller's thread; Socket.Send
        /// can accept part of a buffer, so each frame loops until all its bytes are written.
        /// </summary>
        public void CheckSend()
        {
            Socket s = socket;
            if (state != StateConnected || s == null)
                return;
            List<byte[]> frames;
            lock (sendQueue)
            {
                if (sendQueue.Count == 0)
                    return;
                frames = sendQueue;
                // Swapping in a new list empties the queue in one step, so Send can keep adding
                // while these frames are written.
                sendQueue = new List<byte[]>();
            }
            try
            {
                foreach (byte[] frame in frames)
                {
                    int sent = 0;
                    while (sent < frame.Length)
                        sent += s.Send(frame, sent, frame.Length - sent, SocketFlags.None);
                }
            }
            catch (Exception e)
            {
                // Frames of this batch not yet written are dropped, and Lost also clears the
                // queue.
                Lost(s, "send failed: " + e.Message);
            }
        }

        public ProtoMessage DequeueCommand()
        {
            lock (ByteCommands)
            {
                return ByteCommands.Count > 0 ? ByteCommands.Dequeue() : null;
            }
        }

        /// <summary>
        /// Sets closed and Ended under stateLock, then shuts the socket so the receive thread's
        /// blocking call fails. Lost and the posted callbacks then see closed, so no disconnect
        /// notice fires. Waits up to one second for the thread, except when Close runs on that
        /// thread.
        /// </summary>
        public void Close()
        {
            Socket s;
            Thread t;
            lock (stateLock)
            {
                closed = true;
                state = StateEnded;
                s = socket;
                socket = null;
                t = thread;
            }
            lock (sendQueue)
            {
                sendQueue.Clear();
            }
            if (s != null)
                Shut(s);
            if (t != null && t != Thread.CurrentThread)
                t.Join(1000);
        }

        private void Run()
        {
            Socket s = new Socket(SocketType.Stream, ProtocolType.Tcp);
            s.NoDelay = true;
            // The socket is published only if Close has not run yet, so either Close sees and
            // shuts it or this thread disposes it.
            lock (stateLock)
            {
                if (closed)
                {
                    s.Dispose();
                    return;
                }
                socket = s;
            }
            try
            {
                // The token cancels the connect after ten seconds, which throws
                // OperationCanceledException and is reported as TimedOut.
                using (CancellationTokenSource cts = new CancellationTokenSource(ConnectTimeoutMilliseconds))
                {
                    s.ConnectAsync(ip, port, cts.Token).AsTask().GetAwaiter().GetResult();
                }
            }
            catch (Exception e)
            {
                // Errors other than socket errors and timeouts are reported as the generic
                // SocketError.SocketError.
                SocketError error = SocketError.SocketError;
                if (e is SocketException)
                    error = ((SocketException)e).SocketErrorCode;
                else if (e is OperationCanceledException)
                    error = SocketError.TimedOut;
                ConnectFailed(s, error);
                return;
            }
            lock (stateLock)
            {
                // Covers a Close that ran during the connect: the thread exits with no callbacks.
                if (closed)
                    return;
                state = StateConnected;
            }
            GameUtility.Debugger.Log(() => { return "SocketClient connected " + ip + ":" + port; });
            Post(() =>
            {
                if (!closed && ConnectedCallback != null)
                    ConnectedCallback();
            });
            // Receiving continues on this same thread until the connection ends.
            Receive(s);
        }

        /// <summary>
        /// A Close that came first suppresses both the state change and the notice.
        /// ConnectErrorCallback, when set, replaces the static OnShowError text.
        /// </summary>
        private void ConnectFailed(Socket s, SocketError error)
        {
            lock (stateLock)
            {
                if (closed)
                    return;
                state = StateEnded;
                socket = null;
            }
            s.Dispose();
            GameUtility.Debugger.LogError(() => { return "SocketClient connect " + ip + ":" + port + " failed: " + error; });
            Post(() =>
            {
                if (closed)
                    return;
                if (ConnectErrorCallback != null)
                    ConnectErrorCallback(error);
                else if (OnShowError != null)
                    OnShowError("无法连接服务器(" + error + ")");
            });
        }

        /// <summary>
        /// After each pass the buffer holds at most one partial frame. Complete frames are cut out
        /// and decoded, the leftover bytes move to the front, and the buffer grows when the pending
        /// frame's declared size does not fit.
        /// </summary>
        private void Receive(Socket s)
        {
            byte[] buffer = new byte[64 * 1024];
            int count = 0;
            try
            {
                while (true)
                {
                    int read = s.Receive(buffer, count, buffer.Length - count, SocketFlags.None);
                    // Zero bytes read means the peer closed its side.
                    if (read == 0)
                    {
                        Lost(s, "remote closed the connection");
                        return;
                    }
                    count += read;
                    int offset = 0;
                    while (count - offset >= 4)
                    {
                        int n = BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(offset));
                        // N below 6 cannot hold the id and opcode; the exception ends the
                        // connection through the catch below.
                        if (n < 6 || n > MaxFrameLength)
                            throw new InvalidDataException("bad frame length " + n);
                        // With 14 bytes left and N = 26, only 10 of 26 bytes are present, so the
                        // loop waits for more data.
                        if (count - offset - 4 < n)
                            break;
                        byte[] frame = new byte[n];
                        Buffer.BlockCopy(buffer, offset + 4, frame, 0, n);
                        offset += 4 + n;
                        Decode(frame);
                    }
                    if (offset > 0)
                    {
                        Buffer.BlockCopy(buffer, offset, buffer, 0, count - offset);
                        count -= offset;
                    }
                    if (count >= 4)
                    {
                        // N = 100000 needs 100004 bytes, more than the initial 65536, so the
                        // buffer grows; it never shrinks afterwards.
                        int needed = 4 + BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(0));
                        if (needed > buffer.Length)
                            Array.Resize(ref buffer, needed);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from a bad length, a socket failure or a Close all end here; Lost ignores
                // them once the client is closed or ended.
                Lost(s, e.Message);
            }
        }

        // Each frame gets its own array: 3-parameter handlers keep pm.Data until the main loop invokes them.
        private void Decode(byte[] frame)
        {
            // The frame excludes the length prefix: bytes 0 to 3 are the id, 4 and 5 the opcode,
            // and the body starts at 6.
            int id = BinaryPrimitives.ReadInt32LittleEndian(frame.AsSpan(0));
            short opcode = BinaryPrimitives.ReadInt16LittleEndian(frame.AsSpan(4));
            Func<int, short, byte[], int, int, ProtoMessage> decode = GetProtoObject;
            if (decode == null)
            {
                GameUtility.Debugger.LogError(() => { return "SocketClient.GetProtoObject not set, opcode " + opcode + " dropped"; });
                return;
            }
            ProtoMessage pm;
            try
            {
                pm = decode(id, opcode, frame, 6, frame.Length - 6);
            }
            catch (Exception e)
            {
                GameUtility.Debugger.LogError(() => { return "SocketClient decode id:" + id + " opcode:" + opcode + " failed: " + e.Message; });
                return;
            }
            // A null result means the decoder chose to drop the frame.
            if (pm == null)
                return;
            lock (ByteCommands)
            {
                ByteCommands.Enqueue(pm);
            }
        }

        /// <summary>
        /// Counts only the first loss of the current connected socket. Later calls, a prior Close
        /// or a stale socket are ignored, so the disconnect notice fires at most once.
        /// </summary>
        private void Lost(Socket s, string reason)
        {
            lock (stateLock)
            {
                if (closed || state != StateConnected || socket != s)
                    return;
                state = StateEnded;
                socket = null;
            }
            lock (sendQueue)
            {
                // Queued frames are discarded because there is no connection left to send them on.
                sendQueue.Clear();
            }
            Shut(s);
            GameUtility.Debugger.LogWarning(() => { return "SocketClient " + ip + ":" + port + " disconnected: " + reason; });
            Post(() =>
            {
                if (closed)
                    return;
                if (DisconnectedCallback != null)
                    DisconnectedCallback();
                if (OnShowError != null)
                    OnShowError("与服务器的连接已断开");
            });
        }

        private static void Shut(Socket s)
        {
            // Shutdown can throw on a socket that is already disconnected; the error is swallowed
            // so Dispose still runs.
            try
            {
                s.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            s.Dispose();
        }

        private void Post(Action action)
        {
            // With no captured context, the action runs at once on the calling thread.
            if (context != null)
                context.Post(_ => action(), null);
            else
                action();
        }
    }
}
