using System.Collections.Generic;

namespace qualelia.Utilities.Interfaces.Discovery
{
    /// <summary>
    /// What a server tells about itself in its discovery answer.
    /// </summary>
    public class QualeliaDiscoveryResponseData
    {
        public string HostName { get; set; }
        public int Port { get; set; }
        public string Version { get; set; }
        public IDictionary<string, string> EndpointProperties { get; set; } = new Dictionary<string, string>();
    }
}
