// Stand-in for the game's server (PHP endpoints + socket relay): the exe. Starts the server on
// 127.0.0.1:8012 (HTTP) and 127.0.0.1:9000 (socket) and runs until killed or Ctrl-C.
// --log prints every request and its reply. --versions 1.0,1.1 sets the app versions it accepts
// (default 1.0); any other version is asked to update.
using System;
using System.Linq;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Server server = new Server();
            if (args.Contains("--log")) server.Log = server.Relay.Log = Console.Out;
            int versions = Array.IndexOf(args, "--versions");
            if (versions >= 0)
            {
                server.AcceptedVersions.Clear();
                server.AcceptedVersions.AddRange(args[versions + 1].Split(','));
            }
            try { server.Start(8012, 9000); }
            catch (System.Net.Sockets.SocketException e)
            {
                Console.Error.WriteLine("GameServer: cannot listen on 127.0.0.1:8012 and :9000 (" + e.Message + "); is another server running?");
                return 1;
            }
            Console.WriteLine("GameServer listening on 127.0.0.1:8012 (HTTP) and 127.0.0.1:9000 (socket)");
            Console.Out.Flush();

            Thread.Sleep(Timeout.Infinite);
            server.Stop();
            return 0;
        }
    }
}
