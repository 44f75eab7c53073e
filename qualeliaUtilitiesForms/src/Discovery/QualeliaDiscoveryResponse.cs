using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using qualelia.Utilities.Interfaces.Discovery;

namespace qualelia.Utilities.Discovery
{
    /// <summary>
    /// A server's answer as it comes over the wire: UTF-8 lines of key=value, each value escaped as
    /// in a URI. HostName, Port and Version describe the server; every pair is also an endpoint
    /// property and a value for TryGetValue.
    /// </summary>
    internal class QualeliaDiscoveryResponse : IQualeliaDiscoveryResponse
    {
        private readonly Dictionary<string, string> values;

        private QualeliaDiscoveryResponse(Dictionary<string, string> values, IPAddress ipAddress)
        {
            this.values = values;
            IPAddress = ipAddress;
            QualeliaDiscoveryResponseData = new QualeliaDiscoveryResponseData
            {
                HostName = Get("HostName"),
                Port = int.TryParse(Get("Port"), out var port) ? port : -1,
                Version = Get("Version"),
                EndpointProperties = values,
            };
        }

        public QualeliaDiscoveryResponseData QualeliaDiscoveryResponseData { get; }

        public IPAddress IPAddress { get; }

        public bool TryGetValue<T>(string key, out T value)
        {
            value = default;
            if (!values.TryGetValue(key, out var text))
                return false;
            try
            {
                value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return false;
            }
        }

        private string Get(string key) => values.TryGetValue(key, out var value) ? value : string.Empty;

        internal static byte[] Encode(IEnumerable<KeyValuePair<string, string>> pairs) =>
            Encoding.UTF8.GetBytes(string.Join("\n", pairs.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value ?? string.Empty))));

        internal static Dictionary<string, string> Decode(byte[] data) =>
            Encoding.UTF8.GetString(data).Split('\n').Select(line => line.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2)
                .GroupBy(pair => pair[0]).ToDictionary(group => group.Key, group => Uri.UnescapeDataString(group.Last()[1]));

        /// <summary>
        /// Null when the datagram is not an answer from a server of this software.
        /// </summary>
        internal static QualeliaDiscoveryResponse Parse(byte[] data, IPAddress sender, qualeliaSoftware software)
        {
            var values = Decode(data);
            return values.TryGetValue("Software", out var name) && name == software.ToString() && values.ContainsKey("HostName")
                ? new QualeliaDiscoveryResponse(values, sender)
                : null;
        }
    }
}
