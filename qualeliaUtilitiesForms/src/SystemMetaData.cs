using System.Collections.Generic;

namespace qualelia.Utilities
{
    /// <summary>
    /// Alias, location and description that a server announces in its discovery answer.
    /// </summary>
    public class SystemMetaData
    {
        public string Alias { get; set; } = string.Empty;
        public string Location { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;

        public void ReadFromDiscovery(IDictionary<string, string> endpointProperties)
        {
            Alias = Read(endpointProperties, nameof(Alias));
            Location = Read(endpointProperties, nameof(Location));
            Description = Read(endpointProperties, nameof(Description));
        }

        private static string Read(IDictionary<string, string> properties, string name)
        {
            return properties != null && properties.TryGetValue(name, out var value) ? value ?? string.Empty : string.Empty;
        }

        /// <summary>
        /// "alias (server)", or the server alone when it has no alias.
        /// </summary>
        public static string GetDisplayName(string server, string alias)
        {
            return string.IsNullOrEmpty(alias) ? server : alias + " (" + server + ")";
        }
    }
}
