using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Extensions.Logging;
using qualelia.Utilities.Interfaces.Discovery;

namespace qualelia.Utilities.Discovery
{
    /// <summary>
    /// Finds the servers of one software: a run sends one UDP request and hands each answer to the
    /// handler until Timeout has passed. The request goes to the address and port that the
    /// settings QUALELIA_DISCOVERY_ADDRESS and QUALELIA_DISCOVERY_PORT (environment variables)
    /// name, by default the broadcast address and DefaultPort.
    /// </summary>
    public class QualeliaProductDiscoveryService : IDisposable
    {
        public const int DefaultPort = 50505;

        private readonly qualeliaSoftware software;
        private readonly DiscoveryMode discoveryMode;
        private readonly ILogger logger;
        private readonly object sync = new object();
        private UdpClient client;
        private Timer doneTimer;

        public QualeliaProductDiscoveryService(qualeliaSoftware software, DiscoveryMode discoveryMode, ILogger logger)
        {
            this.software = software;
            this.discoveryMode = discoveryMode;
            this.logger = logger;
        }

        /// <summary>
        /// Time to live of the request datagram.
        /// </summary>
        public int TTL { get; set; } = 1;

        /// <summary>
        /// Milliseconds that a run waits for answers.
        /// </summary>
        public int Timeout { get; set; } = 3000;

        /// <summary>
        /// Starts a run; with waitForDone the call returns only when the run is done.
        /// </summary>
        public void StartLocate(IQualeliaDiscoveryResponseHandler handler, bool waitForDone)
        {
            StopLocate();
            var address = IPAddress.Parse(Environment.GetEnvironmentVariable("QUALELIA_DISCOVERY_ADDRESS") ?? IPAddress.Broadcast.ToString());
            int port = int.TryParse(Environment.GetEnvironmentVariable("QUALELIA_DISCOVERY_PORT"), out var setPort) ? setPort : DefaultPort;
            var done = new ManualResetEvent(false);
            var runClient = new UdpClient(new IPEndPoint(IPAddress.Any, 0)) { EnableBroadcast = true, Ttl = (short)TTL };
            lock (sync)
            {
                client = runClient;
                doneTimer = new Timer(_ =>
                {
                    if (End(runClient))
                        handler.QualeliaDiscoveryLocateDone();
                    done.Set();
                }, null, Timeout, System.Threading.Timeout.Infinite);
            }
            new Thread(() => Receive(runClient, handler)) { IsBackground = true, Name = "QualeliaDiscovery" }.Start();

            logger?.LogDebug($"Discovery ({discoveryMode}): asking {address}:{port} for {software} servers");
            var request = QualeliaDiscoveryResponse.Encode(new Dictionary<string, string> { ["Request"] = "QualeliaDiscovery", ["Software"] = software.ToString() });
            runClient.Send(request, request.Length, new IPEndPoint(address, port));
            if (waitForDone)
                done.WaitOne();
        }

        public void StopLocate()
        {
            lock (sync)
                End(client);
        }

        public void Dispose()
        {
            StopLocate();
        }

        private void Receive(UdpClient runClient, IQualeliaDiscoveryResponseHandler handler)
        {
            var sender = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                QualeliaDiscoveryResponse response;
                try
                {
                    response = QualeliaDiscoveryResponse.Parse(runClient.Receive(ref sender), sender.Address, software);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    return; // the run has ended and closed the client
                }
                lock (sync)
                {
                    if (client != runClient)
                        return;
                }
                if (response != null)
                    handler.QualeliaDiscoveryResponse(response);
            }
        }

        /// <summary>
        /// Ends the run of the given client; false when that run has already ended.
        /// </summary>
        private bool End(UdpClient runClient)
        {
            lock (sync)
            {
                if (runClient == null || client != runClient)
                    return false;
                client = null;
                doneTimer.Dispose();
                runClient.Close();
                return true;
            }
        }
    }
}
