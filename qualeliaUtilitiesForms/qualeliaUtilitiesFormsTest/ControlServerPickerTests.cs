/*
 * Drives the server picker in a shown form much as a user would. Tests type into named child
 * controls, press buttons, and click or right-click grid rows through protected DataGridView
 * handlers reached by reflection. Open wires a connect handler that records each call as one
 * "|"-joined string, and the constructor records each ServerOrPortChanged as host:port. Favourites
 * and recent servers live in the in-memory profile, one section per host below Servers. This lets
 * tests seed entries before Open and read back what the picker wrote.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using qualelia.Utilities.Discovery;
using qualelia.Utilities.Forms.ServerSelection;
using Xunit;

namespace qualelia.Utilities.Forms.Test
{
    public class ControlServerPickerTests : IDisposable
    {
        /// <summary>
        /// Appending a host name gives that server's own profile section.
        /// </summary>
        private const string Servers = @"Client\Servers\Analyzer\";
        private readonly MemoryProfiler profiler = new();
        private readonly Form form = new() { Size = new Size(600, 500) };
        private readonly ControlServerPicker picker = new() { Dock = DockStyle.Fill };
        private readonly List<string> connects = new();
        private readonly List<string> changes = new();

        public ControlServerPickerTests()
        {
            form.Controls.Add(picker);
            picker.ServerOrPortChanged += (server, port) => changes.Add(server + ":" + port);
        }

        public void Dispose() => form.Dispose();

        private void Open(PickerSubject subject = PickerSubject.ServerWithStore)
        {
            picker.InitSettings(null, profiler, qualeliaSoftware.Analyzer, DiscoveryMode.Broadcast, 100, 4000, subject);
            // The handler receives task, host, IP address, port, user, password and store, and
            // joining them keeps that order visible in the asserts.
            picker.InitConnectionSettings((task, server, ip, port, user, password, store) => connects.Add(string.Join("|", task, server, ip, port, user, password, store)),
                ConnectCaption.Connect, true, true);
            picker.InitForm(form);
            form.Show();
        }

        /// <summary>
        /// Searches all nested controls by Name. Single fails if the name is missing or used twice.
        /// </summary>
        private T Find<T>(string name) where T : Control => (T)picker.Controls.Find(name, true).Single();

        /// <summary>
        /// Depth first: each control is followed by all controls below it.
        /// </summary>
        private static IEnumerable<Control> Descendants(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>
        /// T selects which list to reach: ControlServerRegistryList for stored servers or
        /// ControlServerList for search results.
        /// </summary>
        private DataGridView Grid<T>() => Descendants(picker).OfType<T>().Cast<Control>().Single().Controls.OfType<DevExpress.XtraGrid.GridControl>().Single().Controls.OfType<DataGridView>().Single();

        /// <summary>
        /// Null cells come back as null instead of throwing.
        /// </summary>
        private static string[] Column(DataGridView grid, string column) => grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value?.ToString()).ToArray();

        /// <summary>
        /// A click, or a double-click, on the row.
        /// </summary>
        private static void ClickRow(DataGridView grid, int row, string click = "OnClick")
        {
            var cell = grid.GetCellDisplayRectangle(0, row, false);
            // The screen cursor is placed on the row as well as the current cell, so a handler
            // reading the mouse position sees the same row.
            Cursor.Position = grid.PointToScreen(new Point(cell.X + 5, cell.Y + 5));
            grid.CurrentCell = grid.Rows[row].Cells[0];
            // OnClick and OnDoubleClick are protected, so they are invoked by reflection with
            // empty event data.
            typeof(DataGridView).GetMethod(click, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// A right-click on the row, then a click on the menu item with this text.
        /// </summary>
        internal static void ChooseFromRowMenu(DataGridView grid, int row, string item)
        {
            var cell = grid.GetCellDisplayRectangle(0, row, false);
            // The right button is released at client coordinates inside the row's first cell, so
            // the grid can find the row under the click.
            typeof(DataGridView).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Right, 1, cell.X + 5, cell.Y + 5, 0) });
            // The menu is looked up by its name. The cast throws if that strip is not a
            // ContextMenuStrip.
            var menu = (ContextMenuStrip)ToolStripManager.FindToolStrip("GridViewMenu");
            menu.Items.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();
            // Closing the menu leaves none open for the next call.
            menu.Close();
        }

        [Fact]
        public void TypedHostAndPortAreHandedToTheConnectHandler()
        {
            Open();
            Find<TextBox>("tbServer").Text = "10.0.0.5";
            Find<NumericUpDown>("nudPort").Text = "4005";
            Find<TextBox>("tbUsername").Text = "alice";
            Find<TextBox>("tbPassword").Text = "secret";
            Find<TextBox>("tbStore").Text = "Store1";

            Find<Button>("btnConnect").PerformClick();

            Assert.Equal("10.0.0.5:4005", changes.Last());
            // A typed IP address is handed on as both host and address.
            Assert.Equal(new[] { "Connect|10.0.0.5|10.0.0.5|4005|alice|secret|Store1" }, connects);
        }

        [Fact]
        public void APortTypedKeyByKeyAfterTheShownZeroEndsAsTyped()
        {
            Open();
            var box = Find<NumericUpDown>("nudPort").Controls.OfType<TextBox>().Single();
            // The port box starts out showing 0, and typing after it must not leave a leading
            // zero.
            Assert.Equal("0", box.Text);
            box.SelectionStart = box.TextLength;

            // SelectedText inserts at the caret one key at a time, as typing does.
            foreach (var key in "4103")
                box.SelectedText = key.ToString();

            Assert.Equal((4103, "4103"), (picker.SelectedPort, box.Text));
        }

        [Fact]
        public void APortTypedKeyByKeyPastTheMaximumEndsAtTheMaximum()
        {
            Open();
            var box = Find<NumericUpDown>("nudPort").Controls.OfType<TextBox>().Single();
            box.SelectAll();

            // Worked case: after 7000, the next 0 would make 70000, above the largest port, so the
            // value stops at 65535.
            foreach (var key in "70000")
                box.SelectedText = key.ToString();

            Assert.Equal((65535, "65535"), (picker.SelectedPort, box.Text));
        }

        [Fact]
        public void InvalidHostShowsTheErrorAndKeepsTheLastValidServer()
        {
            Open();
            // The third argument is the store, left empty.
            picker.UpdateSelectedServer("srv1", 4001, "");

            Find<TextBox>("tbServer").Text = "bad host!";

            // The error provider is private, so it is read from its field by name.
            var errorProvider = (ErrorProvider)typeof(ControlServerPicker).GetField("errorProvider1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(picker);
            Assert.Equal("Insert an IP address or a server name.", errorProvider.GetError(Find<TextBox>("tbServer")));
            Assert.Equal("srv1", picker.SelectedServer);
        }

        [Theory]
        [InlineData(PickerSubject.Server, "||")]
        [InlineData(PickerSubject.ServerWithStore, "alice|secret|Store1")]
        public void CredentialsAndStoreComeOnlyWithAStore(PickerSubject subject, string expected)
        {
            Open(subject);
            Find<TextBox>("tbUsername").Text = "alice";
            Find<TextBox>("tbPassword").Text = "secret";
            Find<TextBox>("tbStore").Text = "Store1";

            // Without a store subject, user, password and store all come back empty, whatever was
            // typed.
            Assert.Equal(expected, string.Join("|", picker.SelectedUserName, picker.SelectedPassword, picker.SelectedStore));
            Assert.Equal(subject == PickerSubject.ServerWithStore, Find<TextBox>("tbStore").Visible);
        }

        [Fact]
        public void DisconnectHandsAnEmptySelection()
        {
            Open();
            picker.UpdateSelectedServer("srv1", 4001, "Store1", "alice", "secret");

            Find<Button>("btnDisconnect").PerformClick();

            // Disconnect passes empty strings and port -1, even though a server was selected.
            Assert.Equal(new[] { "Disconnect|||-1|||" }, connects);
        }

        [Fact]
        public void AddingAFavouriteSavesItAndShowsTheFavouritesTab()
        {
            Open();
            Find<TextBox>("tbServer").Text = "srv5";
            Find<NumericUpDown>("nudPort").Text = "4005";

            Find<Button>("btnAddToFavorites").PerformClick();

            // The favourite flag is stored as the bool text "True" next to the port, in the host's
            // section.
            Assert.Equal(("True", "4005"), (profiler.ReadProfileString(Servers + "srv5", "Favorite", null), profiler.ReadProfileString(Servers + "srv5", "Port", null)));
            // Tab 0 holds the stored servers.
            Assert.Equal(0, Find<TabControl>("tabControl").SelectedIndex);
            Assert.Equal(new[] { "Favorite" }, Column(Grid<ControlServerRegistryList>(), "colList"));
            Assert.False(Find<Button>("btnAddToFavorites").Enabled);
        }

        [Fact]
        public void RemovingRecentServersIsSaved()
        {
            // Three recent servers are updated in this order, and recent3 is then also marked as a
            // favourite.
            ServerRegistryList.UpdateRegistry(profiler, qualeliaSoftware.Analyzer, "recent1", new SystemMetaData(), 4001, true);
            ServerRegistryList.UpdateRegistry(profiler, qualeliaSoftware.Analyzer, "recent2", new SystemMetaData(), 4002, true);
            ServerRegistryList.UpdateRegistry(profiler, qualeliaSoftware.Analyzer, "recent3", new SystemMetaData(), 4003, true);
            profiler.WriteProfileBool(Servers + "recent3", "Favorite", true);
            Open();
            var grid = Grid<ControlServerRegistryList>();
            // The latest update is listed first.
            Assert.Equal(new[] { "recent3", "recent2", "recent1" }, Column(grid, "colServer"));

            // Row 1 is recent2, so only its section is removed.
            ChooseFromRowMenu(grid, 1, "Remove from recently used");
            Assert.Equal(new[] { "recent1", "recent3" }, profiler.GetKeyNames(@"Client\Servers\Analyzer").OrderBy(x => x));

            // Removing all recent servers keeps recent3 because it is a favourite. The grid and
            // the profile agree afterwards.
            ChooseFromRowMenu(grid, 1, "Remove all recent servers");
            Assert.Equal(new[] { "recent3" }, profiler.GetKeyNames(@"Client\Servers\Analyzer"));
            Assert.Equal(new[] { "recent3" }, Column(grid, "colServer"));
        }

        [Fact]
        public void SelectingAFavouriteFillsHostAndPort()
        {
            // The arguments are host, port, alias, location, description, last time and the
            // favourite flag.
            ServerRegistryList.Save(profiler, qualeliaSoftware.Analyzer, new List<ServerItemRegistry> { new("srv7", "4007", "Line 7", "", "", "1", true) });
            Open();
            picker.InitDefaultServer("srv7", 4007);
            var grid = Grid<ControlServerRegistryList>();

            // A single click selects the row and raises ServerOrPortChanged. Only the double-click
            // below connects, and a stored server carries no IP address.
            ClickRow(grid, 0);

            Assert.Equal(("srv7", 4007), (picker.SelectedServer, picker.SelectedPort));
            Assert.Equal("srv7:4007", changes.Last());
            Assert.Equal("srv7 (default)", Column(grid, "colServer").Single());
            ClickRow(grid, 0, "OnDoubleClick");
            Assert.Equal(new[] { "Connect|srv7||4007|||" }, connects);
        }

        [Fact]
        public void SelectingASearchResultFillsHostAndPortAndDiscoveryUpdatesAFavourite()
        {
            // srv90 answers on two ports, so three rows are expected. srv9 is stored with port
            // 4000 and srv90 with 4090 before discovery runs.
            ControlServerListTests.StartResponder("srv9;4009;5.1.0;Line 9;Hall A;Oven;0;9000", "srv90;4090;5.1.0;Line 90;;;0;9000", "srv90;4091;5.1.0;Line 91;;;0;9000");
            ServerRegistryList.Save(profiler, qualeliaSoftware.Analyzer, new List<ServerItemRegistry> { new("srv9", "4000", "", "", "", "1", true), new("srv90", "4090", "", "", "", "1", true) });
            Open();
            var grid = Grid<ControlServerList>();
            ControlServerListTests.WaitUntil(() => grid.RowCount == 3);

            // Row 0 is srv9, ahead of srv90.
            ClickRow(grid, 0);

            Assert.Equal(("srv9", 4009, "127.0.0.1"), (picker.SelectedServer, picker.SelectedPort, picker.SelectedIPAddress));
            // srv9's section takes the alias, location and port 4009 it answered with. srv90 keeps
            // 4090 and takes the alias from that answer, not from the 4091 one.
            Assert.Equal(("Line 9", "Hall A", "4009"), (profiler.ReadProfileString(Servers + "srv9", "Alias", null),
                profiler.ReadProfileString(Servers + "srv9", "Location", null), profiler.ReadProfileString(Servers + "srv9", "Port", null)));
            Assert.Equal(("Line 90", "4090"), (profiler.ReadProfileString(Servers + "srv90", "Alias", null), profiler.ReadProfileString(Servers + "srv90", "Port", null)));
        }

        [Fact]
        public void FirstStartOpensTheSearchTabAndLaterStartsTheStoredTab()
        {
            Open();
            var tabs = Find<TabControl>("tabControl");
            // With nothing stored, the picker opens on the search tab.
            Assert.Equal(1, tabs.SelectedIndex);
            Find<TextBox>("tbServer").Text = "srv5";
            Find<Button>("btnAddToFavorites").PerformClick();
            Assert.Equal(0, tabs.SelectedIndex);
            // The search tab is chosen before the form closes. A second picker on the same profile
            // must open on it, even though that picker is never shown.
            tabs.SelectedIndex = 1;
            form.Dispose();

            using var secondForm = new Form();
            var second = new ControlServerPicker();
            secondForm.Controls.Add(second);
            second.InitSettings(null, profiler, qualeliaSoftware.Analyzer, DiscoveryMode.Broadcast, 100, 4000, PickerSubject.Server);

            Assert.Equal(1, ((TabControl)second.Controls.Find("tabControl", true).Single()).SelectedIndex);
        }
    }
}
