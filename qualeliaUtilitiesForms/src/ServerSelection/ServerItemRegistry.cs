/*
 * Keeps one remembered server entry (port, metadata, favorite flag, last connection time) and does
 * all reading and writing of these entries through an IProfiler store. Each entry lives in its own
 * section "Client\Servers\<software enum name>\<address>", with one value per property. Loading
 * reads every section below the software section, then the older flat history and favorites lists
 * stored as separated strings under "Client"; if either exists, the merged list is written in the
 * new layout and the old values are deleted. LastUTCTime holds ticks, with -1 for an unparsable
 * time and Int64.MinValue for an entry never connected.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using qualelia.Utilities.Interfaces;
using qualelia.Utilities.Discovery;

namespace qualelia.Utilities.Forms.ServerSelection
{
    public class ServerItemRegistry : ServerItemBase
    {
        #region Constructors
        /// <summary>
        /// The base gets port -1 and the real port is parsed straight into the protected field;
        /// anything that is not a non-negative integer leaves -1. Example: "8080" gives 8080, "0"
        /// gives 0, and "x" or "-5" gives -1.
        /// </summary>
        public ServerItemRegistry(string address, string portString, string alias, string location, string description, string lastTime, bool bIsFavorite): base(address, -1, alias, location, description)
        {
            if (!IsValidPort(portString, out port))
                port = -1;

            UpdateLastTime(lastTime);
            Favorite = bIsFavorite;
        }

        public void UpdateLastTime(string lastTime)
        {
            // A time that does not parse as a 64-bit integer, the empty string included, is stored
            // as -1.
            if (!Int64.TryParse(lastTime, out LastUTCTime))
                LastUTCTime = -1;
        }

        public ServerItemRegistry(string address, SystemMetaData SystemMetaData, string portString, string lastTime, bool bIsFavorite): this(address, portString, SystemMetaData.Alias, SystemMetaData.Location, SystemMetaData.Description, lastTime, bIsFavorite)
        {}

        /// <summary>
        /// Goes through the old-data constructor, so the last time becomes Int64.MinValue and
        /// EverConnected is false.
        /// </summary>
        public ServerItemRegistry(string address, int port, bool bIsFavorite) : this(address, port, bIsFavorite ? OldServerListType.Favorite : OldServerListType.History)
        {}

        //constructor for loading old data. We usually take the ;port part separately (second part) 
        internal ServerItemRegistry(string address, string portString, string lastTime, string alias, string location, string description, OldServerListType type) : this(address, portString, alias, location, description, lastTime, type == OldServerListType.Favorite)
        {}

        //constructor for loading old data Favorite simply has bIsFavorite = true and history just has no entry
        internal ServerItemRegistry(string address, int port, OldServerListType type) : this(address, port.ToString(), Int64.MinValue.ToString(), string.Empty, string.Empty, string.Empty, type)
        {}
        #endregion

        #region Static
        internal static bool IsValidPort(string portString, out int portNr)
        {
            return (Int32.TryParse(portString, out portNr) && IsValidPort(portNr));
        }

        internal static bool IsValidPort(int portNr)
        {
            return (portNr >= 0);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Only Int64.MinValue counts as never connected; the -1 stored for an unparsable time does
        /// not.
        /// </summary>
        public bool EverConnected { get { return LastUTCTime != Int64.MinValue; } }
        public bool LocalHost { get { return IsLocalHost(server); } }

        /// <summary>
        /// Only "localhost" and the machine name match, compared case-insensitively; a null name
        /// returns false.
        /// </summary>
        internal static bool IsLocalHost(string server)
        {
            if (server == null) return false;
            return (server.ToUpperInvariant() == "LOCALHOST" || System.Environment.MachineName.ToUpperInvariant() == server.ToUpperInvariant());
        }

        #endregion

        #region Static Registry Stuff

        private const string clientSection = "Client";

        #region Load

        /// <summary>
        /// New-layout entries are read first, then old history, then old favorites, so an address
        /// already present only gets its Favorite flag set. Both old reads always run, because
        /// history is stored in a variable and the favorites call sits on the left of ||.
        /// </summary>
        internal static void LoadFromRegistry(IProfiler profiler, List<ServerItemRegistry> items, qualeliaSoftware software, int defaultPort)
        {
            string[] addresses_new = profiler.GetKeyNames(GetSoftwareSection(software));
            if (addresses_new.Length > 0)
            {
                foreach (var address in addresses_new)
                {
                    var item = LoadFromRegistry(profiler, software, address, defaultPort);
                    items.Add(item);
                }
            }

            //old registry settings stored things slightly differently, need to load and resave
            bool bOldHistory = LoadFromRegistryOld(profiler, items, software, OldServerListType.History, defaultPort);
            //not all server locations have favorite entries, and favorites may be kept without history
            if (LoadFromRegistryOld(profiler, items, software, OldServerListType.Favorite, defaultPort) || bOldHistory)
            {
                //we need to change structure
                SaveToRegistryAndRemoveOthers(profiler, items, software);
                //delete old stuff
                DeleteFromOldRegistry(profiler, software, OldServerListType.History);
                // The old values are removed only after the merged list has been written in the
                // new layout.
                DeleteFromOldRegistry(profiler, software, OldServerListType.Favorite);
            }
        }

        /// <summary>
        /// Missing values fall back to defaultPort, empty strings and not favorite. The port is
        /// turned back into text so the constructor's validation applies; with defaultPort -1 and
        /// no stored port, the entry gets -1. A new object is returned in every case.
        /// </summary>
        internal static ServerItemRegistry LoadFromRegistry(IProfiler profiler, qualeliaSoftware software, string server, int defaultPort)
        {
            var section = GetSection(software, server);
            int port = profiler.ReadProfileInt(section, GetPropertyString(Property.Port), defaultPort);
            var location = profiler.ReadProfileString(section, GetPropertyString(Property.Location), string.Empty);
            var description = profiler.ReadProfileString(section, GetPropertyString(Property.Description), string.Empty);
            bool bIsFavorite = profiler.ReadProfileBool(section, GetPropertyString(Property.IsFavorite), false);
            string lastTime = profiler.ReadProfileString(section, GetPropertyString(Property.LastTime), string.Empty);
            var alias = profiler.ReadProfileString(section, GetPropertyString(Property.Alias), string.Empty);
            // Runs before construction so that a numeric alias is moved into the last-time value
            // before that value is parsed.
            FixBug(ref alias, ref lastTime);
            return new ServerItemRegistry(server, port.ToString(), alias, location, description, lastTime, bIsFavorite);
        }

        //We seem to have set alias to LastTime instead of a proper string a few times on our devices. This should fix it.
        private static void FixBug(ref string alias, ref string lastTime)
        {
            // An alias that parses as a long and is negative or within the DateTime tick range is
            // taken as a last time: a negative value becomes "-1", any other value is kept, and
            // the alias is cleared, replacing the time read before. Any alias made only of digits,
            // such as "42", is therefore cleared, while "Lab 2" stays.
            if (Int64.TryParse(alias, out var LastUTCTime) && (LastUTCTime < 0 || LastUTCTime >= DateTime.MinValue.Ticks && LastUTCTime <= DateTime.MaxValue.Ticks))
            {
                lastTime = LastUTCTime < 0 ? (-1).ToString() : LastUTCTime.ToString();
                alias = string.Empty;
            }
        }

        //it's easier to recreate the whole thing by deleting and then writing from scratch
        internal static void SaveToRegistryAndRemoveOthers(IProfiler profiler, List<ServerItemRegistry> items, qualeliaSoftware software)
        {
            // Sections whose name matches no item's Server (exact, case-sensitive comparison) are
            // deleted; then every item is written with its last time, overwriting existing values.
            var addressesOld = profiler.GetKeyNames(GetSoftwareSection(software));
            for (var i = 0; i < addressesOld.Length; i++)
            {
                var address = addressesOld[i];
                if (items.Find(x => x.Server == address) == null)
                {
                    //no longer in items, delete
                    profiler.Delete(GetSection(software, address));
                }
            }

            foreach (var item in items)
            {
                item.SaveToRegistry(profiler, software, true);
            }
        }

        /// <summary>
        /// Writes into the section named after this item's server; with bSaveLastTime false, the
        /// LastTime value is not written and whatever is stored there stays.
        /// </summary>
        internal void SaveToRegistry(IProfiler profiler, qualeliaSoftware software, bool bSaveLastTime)
        {
            var section = GetSection(software, server);
            profiler.WriteProfileInt(section, GetPropertyString(Property.Port), Port);
            profiler.WriteProfileString(section, GetPropertyString(Property.Alias), Alias);
            profiler.WriteProfileString(section, GetPropertyString(Property.Location), Location);
            profiler.WriteProfileString(section, GetPropertyString(Property.Description), Description);
            profiler.WriteProfileBool(section, GetPropertyString(Property.IsFavorite), Favorite);
            if (bSaveLastTime)
            {
                profiler.WriteProfileString(section, GetPropertyString(Property.LastTime), LastUTCTime.ToString());
            }
        }

        internal static bool UpdateRegistry(IProfiler profiler, qualeliaSoftware software, string address, SystemMetaData SystemMetaData, int port, string lastTime)
        {
            return UpdateRegistryInternal(profiler, software, address, SystemMetaData, port, lastTime);
        }

        internal static bool UpdateRegistry(IProfiler profiler, qualeliaSoftware software, string address, SystemMetaData SystemMetaData, int port)
        {
            return UpdateRegistryInternal(profiler, software, address, SystemMetaData, port, null);
        }

        /// <summary>
        /// bFirstTime is true when the section held no values yet, and callers use it to trigger
        /// history trimming. The stored favorite flag is read back and kept, while port and
        /// metadata are replaced from the arguments. The last time is written whenever lastTime is
        /// not null; an empty string parses to -1, so -1 is written.
        /// </summary>
        private static bool UpdateRegistryInternal(IProfiler profiler, qualeliaSoftware software, string address, SystemMetaData systemMetaData, int port, string lastTime)
        {
            var section = GetSection(software, address);
            bool bFirstTime = profiler.GetValueNames(section).Length == 0;
            bool bSaveLastTime = lastTime != null;
            bool bIsFavorite = profiler.ReadProfileBool(section, GetPropertyString(Property.IsFavorite), false);
            ServerItemRegistry item = new ServerItemRegistry(address, systemMetaData, port.ToString(), bSaveLastTime ? lastTime : string.Empty, bIsFavorite);
            item.SaveToRegistry(profiler, software, bSaveLastTime);
            return bFirstTime;
        }

        internal static void DeleteFromRegistry(IProfiler profiler, qualeliaSoftware software, string address)
        {
            var section = ServerItemRegistry.GetSection(software, address);
            profiler.Delete(section);
        }

        internal void DeleteFromRegistry(IProfiler profiler, qualeliaSoftware software)
        {
            DeleteFromRegistry(profiler, software, this.server);
        }

        /// <summary>
        /// Maps a property to its stored value name, with IsFavorite stored as "Favorite" and
        /// unknown values giving an empty string; the old list names use the same text.
        /// </summary>
        private static string GetPropertyString(Property t)
        {
            switch (t)
            {
                case Property.Server:
                    return "Server";
                case Property.Port:
                    return "Port";
                case Property.Invalid:
                    return "Invalid";
                case Property.LastTime:
                    return "LastTime";
                case Property.Alias:
                    return "Alias";
                case Property.Location:
                    return "Location";
                case Property.Description:
                    return "Description";
                case Property.IsFavorite:
                    return "Favorite";
                default:
                    return string.Empty;
            }
        }

        private static string GetSection(qualeliaSoftware software, string address)
        {
            return GetSoftwareSection(software) + "\\" + address;
        }

        /// <summary>
        /// Uses the enum member name, so renaming a qualeliaSoftware member moves its entries to
        /// another section.
        /// </summary>
        private static string GetSoftwareSection(qualeliaSoftware software)
        {
            return ServerItemRegistry.clientSection + "\\Servers" + "\\" + Enum.GetName(typeof(qualeliaSoftware), software);
        }

        /// <summary>
        /// Reads one old list as parallel arrays in which position i of each array belongs to the
        /// i-th address. Returns false only when the address list is empty: an absent value reads
        /// as the empty string, which splits into one empty item that the trailing trim removes.
        /// </summary>
        private static bool LoadFromRegistryOld(IProfiler profiler, List<ServerItemRegistry> items, qualeliaSoftware software, OldServerListType type, int defaultPort)
        {
            var addresses = LoadFromRegistryOld(profiler, software, type, Property.Server);
            if (addresses.Length == 0)
                return false;

            string[] ports = LoadFromRegistryOld(profiler, software, type, Property.Port);
            var lastTimes = LoadFromRegistryOld(profiler, software, type, Property.LastTime);
            var aliases = LoadFromRegistryOld(profiler, software, type, Property.Alias);
            var locations = LoadFromRegistryOld(profiler, software, type, Property.Location);
            var descriptions = LoadFromRegistryOld(profiler, software, type, Property.Description);

            bool isFavorite = (type == OldServerListType.Favorite);
            for (var i = 0; i < addresses.Length; i++)
            {
                var address = addresses[i];
                if (string.IsNullOrEmpty(address))
                    continue;

                // A port is taken only when it parses and is greater than zero; otherwise
                // defaultPort is used. Example: ports "80::443" give "80", the default and "443"
                // for the first three addresses.
                var port = (i < ports.Length && Int32.TryParse(ports[i], out int p) && p > 0) ? ports[i] : defaultPort.ToString();
                // An address already loaded keeps its data, and an old favorite entry only sets
                // its Favorite flag.
                var item = items.Find(x => x.server == address);
                if (item != null)
                {
                    if (isFavorite) item.Favorite = true;
                }
                else
                {
                    // Without a stored time, the time comes from the position: index 0 gets "0",
                    // index 1 gets "-1", index 2 gets "-2", so sorting newest first keeps the old
                    // list order.
                    var lastTime = i < lastTimes.Length && !string.IsNullOrEmpty(lastTimes[i]) ? lastTimes[i] : (-i).ToString();
                    item = new ServerItemRegistry(address, port, string.Empty, string.Empty, string.Empty, lastTime, isFavorite);
                    items.Add(item);
                }
            }
            return true;
        }

        private static string[] LoadFromRegistryOld(IProfiler profiler, qualeliaSoftware software, OldServerListType type, Property prop)
        {
            var values = profiler.ReadProfileString(clientSection, GetOldRegistryName(software, type, prop), string.Empty).Split(GetOldSeparator(prop));
            //make sure we don't have empty items at the end (can happen if last of six items has no port specified by example);
            //empty items before it stay, so each position still belongs to the same server
            if (values.Any(x => string.IsNullOrEmpty(x)))
            {
                // Example: "a:b::" becomes ["a","b"], while "a::b" keeps its three items.
                var list = values.ToList();
                while (list.Count > 0 && string.IsNullOrEmpty(list[list.Count - 1]))
                    list.RemoveAt(list.Count - 1);
                values = list.ToArray();
            }
            return values;
        }

        /// <summary>
        /// Server, port and last-time lists are separated by colons; alias, location and
        /// description lists by tabs.
        /// </summary>
        private static char GetOldSeparator(Property prop)
        {
            switch (prop)
            {
                case Property.Server: 
                case Property.Port:
                case Property.LastTime:
                    return ':';
                default:
                    return '\t';
            }
        }

        private static void DeleteFromOldRegistry(IProfiler profiler, qualeliaSoftware software, OldServerListType type)
        {
            // Deletes, under "Client", the old value named for each member of the Property enum.
            foreach (var p in Enum.GetValues(typeof(Property)))
            {
                profiler.DeleteValue(clientSection, GetOldRegistryName(software, type, (Property)p));
            }
        }

        /// <summary>
        /// The history address lists of two software values use fixed names. Every other list name
        /// is built as &lt;software name&gt;_MRUList_&lt;History or
        /// Favorites&gt;_Servers_&lt;property&gt;; for example, the favorites port list ends in
        /// "_MRUList_Favorites_Servers_Port".
        /// </summary>
        private static string GetOldRegistryName(qualeliaSoftware software, OldServerListType type, Property p)
        {
            if (type == OldServerListType.History && p == Property.Server)
            {
                if (software == qualeliaSoftware.PulseXplorer) return "HdServersMRUList";
                else if (software == qualeliaSoftware.Analyzer) return "ServersMRUList";
            }

            string section = "Servers";
            string property = GetPropertyString(p);
            string listType = type == OldServerListType.History ? "History" : "Favorites";
            return qualeliaSoftwareNames.GetSoftwareName(software) + "_MRUList_" + listType + "_" + section + "_" + property;
        }

        #endregion

        /// <summary>
        /// Ticks of a UTC time; -1 marks an unparsable value and Int64.MinValue an entry never
        /// connected, and history trimming drops the smallest values first.
        /// </summary>
        public long LastUTCTime;
        /// <summary>
        /// Favorites are exempt from history trimming and are written as the "Favorite" value.
        /// </summary>
        public bool Favorite;

        #endregion
    }

}
