// Stand-in for the game's server (PHP endpoints + socket relay): the server object the exe and the
// tests start, and a tiny HTTP/1.1 server for /_Dungeon/*.php (any Host header; urlencoded POST
// forms; always 200, text/plain UTF-8 without BOM, Connection: close).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        /// <summary>Everything the server holds; lock State.Sync to read it while it runs.</summary>
        public State State = new State();
        /// <summary>The socket relay (port 9000).</summary>
        public readonly Relay Relay = new Relay();
        /// <summary>App versions versionCheck.php answers OK for; any other gets "Update".</summary>
        public readonly List<string> AcceptedVersions = new List<string> { "1.0" };
        /// <summary>When set, each request is printed as "name field=value ... -> reply".</summary>
        public TextWriter Log;

        readonly Endpoints endpoints;
        TcpListener http;
        readonly List<Socket> open = new List<Socket>();

        public Server() { endpoints = new Endpoints(this); }

        public void Start(int httpPort = 8012, int socketPort = 9000)
        {
            http = Listen(httpPort);
            try { Relay.Start(socketPort); }
            catch { http.Stop(); throw; }
            Run("http accept", () =>
            {
                while (true)
                {
                    Socket socket;
                    try { socket = http.AcceptSocket(); }
                    catch { return; }
                    lock (open) open.Add(socket);
                    Run("http request", () => Serve(socket));
                }
            });
        }

        /// <summary>Stops both listeners and closes every connection; the ports are free on return.</summary>
        public void Stop()
        {
            try { http.Stop(); } catch { }
            Relay.Stop();
            lock (open)
            {
                foreach (Socket socket in open) try { socket.Close(); } catch { }
                open.Clear();
            }
        }

        internal static TcpListener Listen(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            // SO_REUSEADDR alone, so a port left in TIME_WAIT by a stopped server can be bound again
            // at once, while a port another server listens on still fails. (Mono's ReuseAddress
            // option also sets SO_REUSEPORT, which would let two servers share the port.)
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                int on = 1;
                try { setsockopt(listener.Server.Handle.ToInt32(), 1 /* SOL_SOCKET */, 2 /* SO_REUSEADDR */, ref on, sizeof(int)); }
                catch (Exception) { }
            }
            listener.Start();
            return listener;
        }

        [DllImport("libc", SetLastError = true)]
        static extern int setsockopt(int socket, int level, int name, ref int value, int length);

        internal static void Run(string name, ThreadStart body)
        {
            new Thread(body) { IsBackground = true, Name = name }.Start();
        }

        void Serve(Socket socket)
        {
            try
            {
                socket.ReceiveTimeout = 30000;
                using (NetworkStream stream = new NetworkStream(socket, true))
                {
                    // Request line and headers, up to the blank line.
                    List<byte> head = new List<byte>();
                    while (head.Count < 65536 && !(head.Count >= 4 && head[head.Count - 4] == 13 && head[head.Count - 3] == 10 && head[head.Count - 2] == 13 && head[head.Count - 1] == 10))
                    {
                        int b = stream.ReadByte();
                        if (b < 0) return;
                        head.Add((byte)b);
                    }
                    string[] lines = Encoding.UTF8.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.None);
                    string[] request = lines[0].Split(' ');
                    if (request.Length < 2) return;
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (string line in lines.Skip(1))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    string value;
                    if (headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    {
                        byte[] go = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                        stream.Write(go, 0, go.Length);
                    }
                    int length = headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0;
                    byte[] body = new byte[length];
                    for (int read = 0; read < length;)
                    {
                        int n = stream.Read(body, read, length - read);
                        if (n <= 0) return;
                        read += n;
                    }

                    // Form: the POST body, and the query string if any.
                    string target = request[1];
                    int q = target.IndexOf('?');
                    Dictionary<string, string> form = ParseForm(q >= 0 ? target.Substring(q + 1) : "");
                    foreach (var pair in ParseForm(Encoding.UTF8.GetString(body))) form[pair.Key] = pair.Value;
                    string path = q >= 0 ? target.Substring(0, q) : target;
                    if (path.StartsWith("http://") || path.StartsWith("https://")) path = new Uri(path).AbsolutePath;

                    string reply = null;
                    const string prefix = "/_Dungeon/";
                    if (path.StartsWith(prefix) && path.EndsWith(".php"))
                        reply = endpoints.Handle(path.Substring(prefix.Length, path.Length - prefix.Length - 4), form);
                    if (Log != null)
                        lock (Log) Log.WriteLine(path + " " + string.Join(" ", form.Select(p => p.Key + "=" + p.Value)) + " -> " + (reply ?? "404"));

                    byte[] content = new UTF8Encoding(false).GetBytes(reply ?? "unknown endpoint " + path);
                    string status = reply != null ? "200 OK" : "404 Not Found";
                    byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: "
                        + content.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(header, 0, header.Length);
                    if (request[0] != "HEAD") stream.Write(content, 0, content.Length);
                    stream.Flush();
                    socket.Shutdown(SocketShutdown.Send);
                }
            }
            catch (Exception e)
            {
                if (Log != null) lock (Log) Log.WriteLine("http error: " + e.Message);
            }
            finally
            {
                lock (open) open.Remove(socket);
                try { socket.Close(); } catch { }
            }
        }

        /// <summary>application/x-www-form-urlencoded: '+' is a space, %XX are UTF-8 bytes.</summary>
        public static Dictionary<string, string> ParseForm(string text)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq >= 0 ? pair.Substring(0, eq) : pair;
                string value = eq >= 0 ? pair.Substring(eq + 1) : "";
                form[Decode(key)] = Decode(value);
            }
            return form;
        }

        static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }
}
