// Stand-in for the servers that answer discovery, which are not part of this repository. It
// listens on 127.0.0.1 (or --address) at --port (default 50505) and answers each discovery request
// for its software with one reply per server given on the command line:
//   mono DiscoveryResponder.exe [--address A] [--port P] <software> "host;port;version;alias;location;description;minClient;maxClient" ...
// Requests and replies are UTF-8 lines of key=value, each value escaped as in a URI.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DiscoveryResponder
{
    public static class Program
    {
        private static readonly string[] Fields = { "HostName", "Port", "Version", "Alias", "Location", "Description", "MinimumClientVersion", "MaximumClientVersion" };

        public static int Main(string[] args)
        {
            var address = IPAddress.Loopback;
            int port = 50505;
            var rest = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--address" && i + 1 < args.Length)
                    address = IPAddress.Parse(args[++i]);
                else if (args[i] == "--port" && i + 1 < args.Length)
                    port = int.Parse(args[++i]);
                else
                    rest.Add(args[i]);
            }
            if (rest.Count < 2)
            {
                Console.Error.WriteLine("usage: DiscoveryResponder [--address A] [--port P] <software> \"host;port;version;alias;location;description;minClient;maxClient\" ...");
                return 1;
            }

            string software = rest[0];
            var replies = rest.Skip(1).Select(server => Encode(new[] { "Software" }.Concat(Fields).Zip(new[] { software }.Concat(server.Split(';')), (k, v) => k + "=" + v))).ToList();
            using (var udp = new UdpClient(new IPEndPoint(address, port)))
            {
                Console.WriteLine($"Answering {software} discovery on {address}:{port} for {replies.Count} server(s)");
                while (true)
                {
                    var sender = new IPEndPoint(IPAddress.Any, 0);
                    var request = Encoding.UTF8.GetString(udp.Receive(ref sender)).Split('\n');
                    if (!request.Contains("Request=QualeliaDiscovery") || !request.Contains("Software=" + Uri.EscapeDataString(software)))
                        continue;
                    Console.WriteLine($"Request from {sender}: {replies.Count} answer(s)");
                    foreach (var reply in replies)
                        udp.Send(reply, reply.Length, sender);
                }
            }
        }

        private static byte[] Encode(IEnumerable<string> pairs) =>
            Encoding.UTF8.GetBytes(string.Join("\n", pairs.Select(pair => pair.Substring(0, pair.IndexOf('=') + 1) + Uri.EscapeDataString(pair.Substring(pair.IndexOf('=') + 1)))));
    }
}
