/*
 * Holds the shared data of a server entry: host name, port, and the optional alias, location and
 * description. The host name is fixed at construction, while the other values can be changed
 * later, and derived classes write the protected fields directly.
 */
using System;

namespace qualelia.Utilities.Forms.ServerSelection
{
    [System.Reflection.ObfuscationAttribute(Feature = "renaming")]
    public abstract class ServerItemBase
    {
        protected string server;
        protected string alias;
        protected string location;
        protected string description;
        protected int port;

        protected ServerItemBase(string server, int port, string alias, string location, string description)
        {
            this.port = port;
            this.server = server;
            this.alias = alias;
            this.location = location;
            this.description = description;
        }

        public string Server { get { return server; } }
        public int Port { get { return port; } set { port = value; }}
        public string Alias {get { return alias; }set { alias = value; }}
        public string Location { get { return location; }set { location = value; } }
        public string Description {get { return description; }set { description = value; }}
        /// <summary>
        /// True when at least one of alias, location or description is non-null and non-empty; port
        /// and server are not considered.
        /// </summary>
        public bool HasMetadata { get => !String.IsNullOrEmpty(alias) || !String.IsNullOrEmpty(location) || !String.IsNullOrEmpty(description); }
    }
}
