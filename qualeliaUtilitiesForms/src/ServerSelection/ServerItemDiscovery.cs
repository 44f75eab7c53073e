/*
 * Describes a server found by discovery. It adds an IP address, a version string, a supported
 * client version range, a feature list and store names to the base data, and takes alias, location
 * and description from the given metadata object at construction. VersionInt turns the version
 * string into one comparable integer, and CopyToRegistryItem pushes the editable values onto a
 * stored registry entry.
 */
using System;
using System.Collections.Generic;

namespace qualelia.Utilities.Forms.ServerSelection
{
    [System.Reflection.ObfuscationAttribute(Feature = "renaming")]
    public class ServerItemDiscovery : ServerItemBase
    {
        private string ipAddress;
        private int minClientVersion;
        private int maxClientVersion;
        private string version;
        private List<Feature> features;
        private List<string> stores;

        /// <summary>
        /// SystemMetaData is dereferenced for the base call, so it must not be null; the feature
        /// and store lists are stored as the same list objects the caller passed.
        /// </summary>
        public ServerItemDiscovery(string serverName, int port, SystemMetaData SystemMetaData, string ipAddress, string version, int minClientVersion, int maxClientVersion, List<Feature> features, List<string> stores) 
            : base(serverName, port, SystemMetaData.Alias, SystemMetaData.Location, SystemMetaData.Description)
        {
            this.ipAddress = ipAddress;
            this.minClientVersion = minClientVersion;
            this.maxClientVersion = maxClientVersion;
            this.version = version;
            this.features = features;
            this.stores = stores;
        }

        public string IpAddress { get { return ipAddress; } }
        public int MinClientVersion { get { return minClientVersion; } }
        public int MaxClientVersion { get { return maxClientVersion; } }
        public string Version { get { return version; } }
        /// <summary>
        /// Packs the first three parts of the version, split on '.', '-' or space, into three
        /// decimal digits each, most significant first. Example: "5.0.9-92-1" gives parts 5, 0, 9,
        /// so ((0*1000+5)*1000+0)*1000+9 = 5000009. A null or empty string, or one with fewer than
        /// three parts, yields 0; a part that does not parse adds 0 but still shifts the others.
        /// </summary>
        public int VersionInt 
        {
            get
            {
                if (string.IsNullOrEmpty(this.version))
                    return 0;

                var versionPart = this.version.Split('.', '-', ' ');
                if (versionPart.Length < 3)
                    return 0;

                var version = 0; // e.g. 5.0.9-92-1 -> 005 000 009
                for (var i=0;i<3;i++)
                {
                    version *= 1000;
                    if (int.TryParse(versionPart[i], out var part))
                        version += part;
                }
                return version;
            }
        }

        public List<Feature> Features { get { return features; } }
        public List<string> Stores { get { return stores; } }

        // copies all metadata from this item to the registry item.
        // Returns false only if nothing was changed
        public bool CopyToRegistryItem(ServerItemRegistry registryItem)
        {
            if (registryItem == null)
                return false;

            // Port, alias, location and description are compared one by one, and any differing
            // value is copied and sets the flag; the server name is neither compared nor copied.
            bool modified = false;
            if (registryItem.Port != port)
            {
                registryItem.Port = port;
                modified = true;
            }
            {
                if (registryItem.Alias != alias)
                {
                    registryItem.Alias = alias;
                    modified = true;
                }
            }
            {
                if (registryItem.Location != location)
                {
                    registryItem.Location = location;
                    modified = true;
                }
            }
            {
                if (registryItem.Description != description)
                {
                    registryItem.Description = description;
                    modified = true;
                }
            }

            return modified;
        }
    }
}
