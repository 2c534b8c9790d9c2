// Stand-in for the game's server (PHP endpoints + socket relay): the TCP relay on port 9000. A
// connection joins a tower with loginComplete; every other message is relayed to all connections of
// its tower, the sender included. Each write is one complete {"Items":[...]} under 2048 bytes, with a
// short gap between writes to a connection, as the client parses each read whole.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Relay
    {
        /// <summary>The largest write, in bytes (the client reads 2048 at a time).</summary>
        public const int MaxWrite = 2000;
        /// <summary>Pause after each write to a connection, so two writes never arrive as one read.</summary>
        public int SendGapMs = 30;
        /// <summary>When set, each message received is printed.</summary>
        public System.IO.TextWriter Log;

        readonly object sync = new object();
        readonly List<Conn> conns = new List<Conn>();
        TcpListener listener;

        class Conn
        {
            public Socket Socket;
            public string UserId;
            public int TowerId;
            public bool Registered;
            public bool Closed;
            public readonly Queue<string> Outbox = new Queue<string>();
        }

        public void Start(int port)
        {
            listener = Server.Listen(port);
            Server.Run("relay accept", () =>
            {
                while (true)
                {
                    Socket socket;
                    try { socket = listener.AcceptSocket(); }
                    catch { return; }
                    socket.NoDelay = true;
                    Conn conn = new Conn { Socket = socket };
                    lock (sync) conns.Add(conn);
                    Server.Run("relay read", () => ReadLoop(conn));
                    Server.Run("relay write", () => WriteLoop(conn));
                }
            });
        }

        public void Stop()
        {
            try { listener.Stop(); } catch { }
            lock (sync)
            {
                foreach (Conn conn in conns.ToList()) Drop(conn);
            }
        }

        /// <summary>The users whose connection has joined the tower.</summary>
        public List<string> UsersOf(int towerId)
        {
            lock (sync) return conns.Where(c => c.Registered && c.TowerId == towerId).Select(c => c.UserId).ToList();
        }

        /// <summary>Sends rows to every connection of the tower.</summary>
        public void Send(int towerId, IEnumerable<GameRow> rows)
        {
            Enqueue(towerId, null, rows.Select(r => JsonConvert.SerializeObject(r)).ToList());
        }

        void Enqueue(int towerId, Conn sender, List<string> rows)
        {
            lock (sync)
            {
                foreach (Conn conn in conns.Where(c => c == sender || c.Registered && c.TowerId == towerId))
                    foreach (string row in rows) conn.Outbox.Enqueue(row);
                Monitor.PulseAll(sync);
            }
        }

        void Drop(Conn conn)
        {
            lock (sync)
            {
                conn.Closed = true;
                conn.Registered = false;
                conns.Remove(conn);
                Monitor.PulseAll(sync);
            }
            try { conn.Socket.Close(); } catch { }
        }

        /// <summary>Splits the stream into balanced top-level JSON objects (braces inside strings do
        /// not count). Works on bytes: UTF-8 never puts these ASCII bytes inside a multi-byte
        /// character.</summary>
        void ReadLoop(Conn conn)
        {
            byte[] buffer = new byte[4096];
            List<byte> current = new List<byte>();
            int depth = 0;
            bool inString = false, escape = false;
            while (true)
            {
                int n;
                try { n = conn.Socket.Receive(buffer); }
                catch { n = 0; }
                if (n <= 0) { Drop(conn); return; }
                for (int i = 0; i < n; i++)
                {
                    byte b = buffer[i];
                    if (depth == 0 && b != (byte)'{') continue;
                    current.Add(b);
                    if (inString)
                    {
                        if (escape) escape = false;
                        else if (b == (byte)'\\') escape = true;
                        else if (b == (byte)'"') inString = false;
                    }
                    else if (b == (byte)'"') inString = true;
                    else if (b == (byte)'{') depth++;
                    else if (b == (byte)'}' && --depth == 0)
                    {
                        string text = Encoding.UTF8.GetString(current.ToArray());
                        current.Clear();
                        try { Handle(conn, text); }
                        catch (Exception e) { Console.Error.WriteLine("relay: bad message " + e.Message + ": " + text); }
                    }
                }
            }
        }

        /// <summary>loginComplete registers the connection as (userId, towerId), replacing that user's
        /// older connection; every other row is relayed to the connections of its tower.</summary>
        void Handle(Conn conn, string text)
        {
            if (Log != null) lock (Log) Log.WriteLine("socket " + (conn.UserId ?? "?") + ": " + text);
            JObject message = JObject.Parse(text);
            JArray items = message["Items"] as JArray ?? new JArray(message);
            List<Tuple<int, string>> relay = new List<Tuple<int, string>>();
            foreach (JObject item in items.OfType<JObject>())
            {
                int towerId = item["towerId"] != null && item["towerId"].Type != JTokenType.Null ? (int)item["towerId"] : conn.TowerId;
                if ((string)item["style"] == "loginComplete")
                {
                    string userId = (string)item["userId"] ?? "";
                    lock (sync)
                    {
                        foreach (Conn other in conns.Where(c => c != conn && c.UserId == userId)) other.Registered = false;
                        conn.UserId = userId;
                        conn.TowerId = towerId;
                        conn.Registered = true;
                    }
                }
                else relay.Add(Tuple.Create(towerId, item.ToString(Formatting.None)));
            }
            foreach (var group in relay.GroupBy(r => r.Item1))
                Enqueue(group.Key, conn, group.Select(r => r.Item2).ToList());
        }

        /// <summary>Writes the queued rows, as many as fit in one wrapper under MaxWrite bytes, then
        /// waits SendGapMs.</summary>
        void WriteLoop(Conn conn)
        {
            while (true)
            {
                StringBuilder wrapper = new StringBuilder("{\"Items\":[");
                lock (sync)
                {
                    while (conn.Outbox.Count == 0 && !conn.Closed) Monitor.Wait(sync);
                    if (conn.Closed) return;
                    int count = 0;
                    while (conn.Outbox.Count > 0)
                    {
                        string row = conn.Outbox.Peek();
                        if (count > 0 && Encoding.UTF8.GetByteCount(wrapper.ToString()) + Encoding.UTF8.GetByteCount(row) + 3 > MaxWrite) break;
                        if (count++ > 0) wrapper.Append(',');
                        wrapper.Append(conn.Outbox.Dequeue());
                    }
                }
                wrapper.Append("]}");
                try { conn.Socket.Send(Encoding.UTF8.GetBytes(wrapper.ToString())); }
                catch { Drop(conn); return; }
                Thread.Sleep(SendGapMs);
            }
        }
    }
}
