/*
 * Checks how ServerRegistryList keeps servers in a profile, one section per host under
 * Client\Servers\Analyzer. The tests cover saving and loading, the limit on recent entries, and
 * updates that keep the favourite flag. They also cover the one-time move of older colon-separated
 * values out of the Client section, repair of an alias holding a time, and the display name.
 * Load's last argument is the port given to entries that have none, as srvC shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Utilities.Forms.ServerSelection;
using Xunit;

namespace qualelia.Utilities.Forms.Test
{
    public class ServerRegistryListTests
    {
        private const qualeliaSoftware Software = qualeliaSoftware.Analyzer;
        private readonly MemoryProfiler profiler = new();

        private static ServerItemRegistry Item(string server, long lastTime, bool favorite = false) =>
            new(server, "4000", "", "", "", lastTime.ToString(), favorite);

        [Fact]
        public void SavedServersLoadBack()
        {
            var items = new List<ServerItemRegistry>
            {
                new("srv1", "4001", "Line 1", "Hall A", "Press", "637000000000000000", true),
                new("srv2", "4002", "", "", "", "638000000000000000", false),
            };
            ServerRegistryList.Save(profiler, Software, items);

            var loaded = ServerRegistryList.Load(profiler, Software, 4000).OrderBy(x => x.Server).ToList();

            Assert.Equal(new[] { "srv1", "srv2" }, loaded.Select(x => x.Server));
            Assert.Equal(new[] { 4001, 4002 }, loaded.Select(x => x.Port));
            Assert.Equal(("Line 1", "Hall A", "Press", true), (loaded[0].Alias, loaded[0].Location, loaded[0].Description, loaded[0].Favorite));
            Assert.Equal((638000000000000000L, false), (loaded[1].LastUTCTime, loaded[1].Favorite));
        }

        [Fact]
        public void KeepsEveryFavouriteAndTrimsTheRecentListToTenOldestFirst()
        {
            // Twelve recent entries with times 1 to 12, plus three favourites with time 0.
            var items = Enumerable.Range(1, 12).Select(i => Item("recent" + i, i)).Concat(Enumerable.Range(1, 3).Select(i => Item("fav" + i, 0, true))).ToList();
            ServerRegistryList.Save(profiler, Software, items);
            // Save trims the list it is given: recent1 and recent2, the two oldest, are removed to
            // leave ten recent entries. Favourites do not count toward the ten.
            Assert.Equal(Enumerable.Range(3, 10).Select(i => "recent" + i), items.Where(x => !x.Favorite).Select(x => x.Server).OrderBy(x => int.Parse(x.Substring(6))));
            ServerRegistryList.UpdateRegistry(profiler, Software, "new", new SystemMetaData(), 4000, true);

            var loaded = ServerRegistryList.Load(profiler, Software, 4000);

            Assert.Equal(3, loaded.Count(x => x.Favorite));
            // The new entry pushes out recent3, now the oldest, leaving nine earlier entries plus
            // the new one.
            Assert.Equal(Enumerable.Range(4, 9).Select(i => "recent" + i).Concat(new[] { "new" }).OrderBy(x => x),
                loaded.Where(x => !x.Favorite).Select(x => x.Server).OrderBy(x => x));
        }

        [Fact]
        public void UpdateRegistryKeepsTheFavouriteFlag()
        {
            ServerRegistryList.Save(profiler, Software, new List<ServerItemRegistry> { Item("srv1", 1, true) });

            ServerRegistryList.UpdateRegistry(profiler, Software, "srv1", new SystemMetaData { Alias = "Line 1" }, 4010, true);

            var item = ServerRegistryList.Load(profiler, Software, 4000).Single();
            Assert.Equal((true, "Line 1", 4010), (item.Favorite, item.Alias, item.Port));
            // The update renews the time, so it ends above the saved 1.
            Assert.True(item.LastUTCTime > 1);
        }

        [Fact]
        public void OldMruValuesAreMovedOnceAndThenDeleted()
        {
            // The old layout holds colon-separated hosts, with ports matched to hosts by position.
            // srvB appears in both history and favourites.
            profiler.WriteProfileString("Client", "ServersMRUList", "srvA:srvB");
            profiler.WriteProfileString("Client", "Analyzer_MRUList_History_Servers_Port", "4001:4002");
            profiler.WriteProfileString("Client", "Analyzer_MRUList_Favorites_Servers_Server", "srvB:srvC");

            var first = ServerRegistryList.Load(profiler, Software, 4000).OrderBy(x => x.Server).ToList();

            Assert.Equal(new[] { "srvA", "srvB", "srvC" }, first.Select(x => x.Server));
            // srvC has no stored port, so it gets the 4000 passed to Load.
            Assert.Equal(new[] { 4001, 4002, 4000 }, first.Select(x => x.Port));
            Assert.Equal(new[] { false, true, true }, first.Select(x => x.Favorite));
            // Every old value is removed from Client after the move.
            Assert.Empty(profiler.GetValueNames("Client"));
            var second = ServerRegistryList.Load(profiler, Software, 4000).OrderBy(x => x.Server).ToList();
            // A second load returns the moved entries unchanged, times included, so the move does
            // not run again.
            Assert.Equal(first.Select(x => (x.Server, x.Port, x.Favorite, x.LastUTCTime)), second.Select(x => (x.Server, x.Port, x.Favorite, x.LastUTCTime)));
        }

        [Fact]
        public void OldFavouritesWithoutHistoryAreMovedToo()
        {
            profiler.WriteProfileString("Client", "Analyzer_MRUList_Favorites_Servers_Server", "srvB:srvC");
            profiler.WriteProfileString("Client", "Analyzer_MRUList_Favorites_Servers_Port", "4002:4003");

            var loaded = ServerRegistryList.Load(profiler, Software, 4000).OrderBy(x => x.Server).ToList();

            Assert.Equal(new[] { ("srvB", 4002, true), ("srvC", 4003, true) }, loaded.Select(x => (x.Server, x.Port, x.Favorite)));
            Assert.Equal(new[] { "srvB", "srvC" }, profiler.GetKeyNames(@"Client\Servers\Analyzer").OrderBy(x => x));
            Assert.Empty(profiler.GetValueNames("Client"));
        }

        [Theory]
        [InlineData("638000000000000000", 638000000000000000L)]
        [InlineData("-5", -1L)]
        public void AnAliasHoldingATimeIsRepaired(string alias, long lastTime)
        {
            profiler.WriteProfileString(@"Client\Servers\Analyzer\srv1", "Alias", alias);

            var item = ServerRegistryList.Load(profiler, Software, 4000).Single();

            // The number moves to the last time and the alias is cleared. A negative value ends as
            // -1.
            Assert.Equal((string.Empty, lastTime), (item.Alias, item.LastUTCTime));
        }

        [Fact]
        public void DisplayNameShowsTheStoredAliasAndFallsBackToTheServer()
        {
            ServerRegistryList.UpdateRegistry(profiler, Software, "srv1", new SystemMetaData { Alias = "Line 1" }, 4000, false);

            // A stored alias is shown with the host in brackets, and an unknown host is shown as
            // it is.
            Assert.Equal("Line 1 (srv1)", ServerRegistryList.GetDisplayName(profiler, Software, "srv1"));
            Assert.Equal("srv9", ServerRegistryList.GetDisplayName(profiler, Software, "srv9"));
        }
    }
}
