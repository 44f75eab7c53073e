/*
 * Offers the public entry points for the remembered server list of one software: loading, saving
 * the whole list, updating or deleting a single entry, and reading a display name. All storage
 * work goes through ServerItemRegistry. This class adds the rule that at most ten non-favorite
 * entries are kept, applied on save and whenever an update creates a new entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using qualelia.Utilities.Interfaces;
using qualelia.Utilities.Discovery;

namespace qualelia.Utilities.Forms.ServerSelection
{
    public class ServerRegistryList
    {
        #region Max History Stuff

        const int maxHistoryItems = 10;

        /// <summary>
        /// Returns the oldest surplus non-favorites: they are sorted newest first by LastUTCTime
        /// and the trailing entries are taken. Example: 13 non-favorites give 3 results, the three
        /// smallest times, so entries with -1 or Int64.MinValue go first. Favorites never count and
        /// are never returned.
        /// </summary>
        private static List<ServerItemRegistry> GetItemsToRemoveBecauseOfMaxHistory(List<ServerItemRegistry> items)
        {
            var countNonFavs = items.Count(x => !x.Favorite);
            var toRemove = countNonFavs - maxHistoryItems;
            if (toRemove > 0)
            {
                var nonFavs = new List<ServerItemRegistry>(items);
                nonFavs.RemoveAll(x => x.Favorite);
                nonFavs.Sort((x, y) => y.LastUTCTime.CompareTo(x.LastUTCTime));
                return nonFavs.GetRange(nonFavs.Count - toRemove, toRemove);
            }
            else
                return new List<ServerItemRegistry>();
        }
        
        /// <summary>
        /// Loads with default port -1 only to decide what to delete; this load may also migrate the
        /// old lists and rewrite the store.
        /// </summary>
        internal static void CheckMaxHistoryItems(IProfiler profiler, qualeliaSoftware software)
        {
            var items = new List<ServerItemRegistry>();
            ServerItemRegistry.LoadFromRegistry(profiler, items, software, -1);
            foreach (var item in GetItemsToRemoveBecauseOfMaxHistory(items))
                item.DeleteFromRegistry(profiler, software);
        }

        internal static void CheckMaxHistoryItems(List<ServerItemRegistry> items)
        {
            foreach (var item in GetItemsToRemoveBecauseOfMaxHistory(items))
                items.Remove(item);
        }

        #endregion

        public static List<ServerItemRegistry> Load(IProfiler profiler, qualeliaSoftware software, int defaultPort)
        {
            var items = new List<ServerItemRegistry>();
            // A null profiler gives an empty list without reading anything.
            if (profiler == null)
                return items;
            ServerItemRegistry.LoadFromRegistry(profiler, items, software, defaultPort);
            return items;
        }

        public static void Save(IProfiler profiler, qualeliaSoftware software, List<ServerItemRegistry> items)
        {
            // The trim works on the caller's list before the copy is taken, so the saved copy is
            // trimmed too.
            CheckMaxHistoryItems(items);
            var itemsToSave = new List<ServerItemRegistry>(items);
            // Entries with an empty server name are not written.
            itemsToSave.RemoveAll(x => string.IsNullOrEmpty(x.Server));
            itemsToSave.Sort((x,y) => y.LastUTCTime.CompareTo(x.LastUTCTime)); //newest items go first

            ServerItemRegistry.SaveToRegistryAndRemoveOthers(profiler, itemsToSave, software);
        }

        public static void UpdateRegistry(IProfiler profiler, qualeliaSoftware software, string address, SystemMetaData SystemMetaData, int port, bool bUpdateLastConnectionTime)
        {
            // Without the flag the last time is the empty string, which the entry stores as -1.
            string lastTime = bUpdateLastConnectionTime ? DateTime.UtcNow.Ticks.ToString() : string.Empty;
            // Trimming runs only when the section was empty before the write, since updating an
            // existing entry does not change the count.
            if (ServerItemRegistry.UpdateRegistry(profiler, software, address, SystemMetaData, port, lastTime))
            {
                //if item is new, it might be too much
                CheckMaxHistoryItems(profiler, software);
            }
        }

        public static void DeleteFromRegistry(IProfiler profiler, qualeliaSoftware software, string address)
        {
            ServerItemRegistry.DeleteFromRegistry(profiler, software, address);
        }

        public static string GetDisplayName(IProfiler profiler, qualeliaSoftware software, string server)
        {
            // Loads with port -1, and the shown name comes from SystemMetaData.GetDisplayName with
            // the stored alias.
            var item = ServerItemRegistry.LoadFromRegistry(profiler, software, server, -1);
            if (item != null)
                return SystemMetaData.GetDisplayName(item.Server, item.Alias);
            else
                return server;
        }


    }
}
