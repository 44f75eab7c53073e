/*
 * Shows the stored servers in a grid of two groups, favourites by name and recent servers newest
 * first, and keeps one desired server and port that callers read and set. Init has to run before
 * any edit, because saving uses the profiler and software it keeps. Edits from callers and from
 * the row menu go through Change, which saves the whole list, rebuilds the rows and raises
 * FavoritesChanged. Discovery updates save and rebuild without that event. Focus moves and clicks
 * set the desired server through Select and raise SelectionChanged, and the row style paints the
 * desired row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.Utilities.Forms.Properties;
using qualelia.Utilities.Interfaces;

namespace qualelia.Utilities.Forms.ServerSelection
{
    /// <summary>
    /// Lists the favourite servers and the recent ones (ever connected) that the profile keeps. A row
    /// menu adds or removes favourites and removes recent servers; each change is saved at once.
    /// </summary>
    public class ControlServerRegistryList : UserControl
    {
        public event EventHandler SelectionChanged;
        public event EventHandler SelectDoubleClick;
        public event EventHandler FavoritesChanged;

        private readonly GridControl gridControl = new GridControl { Dock = DockStyle.Fill };
        private readonly GridView gridView = new GridView();
        // The grid binds to this list instance, which is refilled in place.
        private readonly List<RegistryRow> rows = new List<RegistryRow>();
        private readonly TooltipManager tooltipManager;
        /// <summary>
        /// Every stored item as loaded from the profile. An item that is neither favourite nor ever
        /// connected stays stored but gets no row.
        /// </summary>
        private List<ServerItemRegistry> items = new List<ServerItemRegistry>();
        private IProfiler profiler;
        private qualeliaSoftware software;
        /// <summary>
        /// The chosen server, an empty name with port -1 until one is set. It may name a server
        /// that has no row.
        /// </summary>
        private string desiredServer = "";
        private int desiredPort = -1;
        private string defaultServer;
        private int defaultPort;
        private bool bIgnoreServerChanges;

        public ControlServerRegistryList()
        {
            gridView.Columns.AddRange(new[]
            {
                new GridColumn { Name = "colList", FieldName = "List", Caption = "", Width = 110 },
                new GridColumn { Name = "colServer", FieldName = "Server", Caption = "Server", Width = 170 },
                new GridColumn { Name = "colAlias", FieldName = "Alias", Caption = "Alias", Width = 150 },
                new GridColumn { Name = "colPort", FieldName = "Port", Caption = "Port", Width = 60 },
            });
            gridView.GridControl = gridControl;
            gridControl.MainView = gridView;
            gridView.EndInit();
            gridView.FocusedRowChanged += gridView_FocusedRowChanged;
            gridView.Click += gridView_Click;
            gridView.DoubleClick += gridView_DoubleClick;
            gridView.RowStyle += gridView_RowStyle;
            gridView.PopupMenuShowing += gridView_PopupMenuShowing;
            Controls.Add(gridControl);
            gridControl.DataSource = rows;

            tooltipManager = new TooltipManager(gridView);
            Disposed += (sender, e) => tooltipManager.Dispose();
        }

        /// <summary>
        /// The profiler and software are kept here for every later save, so no edit may run before
        /// this call.
        /// </summary>
        public void Init(IProfiler profiler, qualeliaSoftware software, int defaultPort)
        {
            this.profiler = profiler;
            this.software = software;
            items = ServerRegistryList.Load(profiler, software, defaultPort);
            RefreshRows();
        }

        /// <summary>
        /// Marks this server with the Default text.
        /// </summary>
        public void InitDefaultServer(string server, int port)
        {
            defaultServer = server;
            defaultPort = port;
            // Rows are rebuilt because each RegistryRow fixes its Default mark when it is made.
            RefreshRows();
        }

        /// <summary>
        /// Matches exactly the items that RefreshRows turns into rows.
        /// </summary>
        public bool ContainsEverConnectedOrFavorite => items.Any(x => x.EverConnected || x.Favorite);

        public string SelectedServer => desiredServer;

        public int SelectedPort => desiredPort;

        public void UpdateSelectedServer(string server, int port)
        {
            // Null becomes empty so that IsDesired always compares against a string. A server with
            // no row leaves the focus where it is and raises no SelectionChanged.
            desiredServer = server ?? "";
            desiredPort = port;
            SelectDesired();
        }

        public bool CanAddToFavorites(string server, int port)
        {
            // An entry with the same name that is a favourite on another port still allows adding;
            // AddToFavorites then moves that entry to the new port.
            return !string.IsNullOrEmpty(server) && !items.Any(x => x.Favorite && SameServer(x.Server, server) && x.Port == port);
        }

        public void AddToFavorites(string server, int port)
        {
            Change(() =>
            {
                // The lookup is by name only, so a recent entry for this host becomes the
                // favourite and takes the new port, and no second entry is added.
                var item = items.Find(x => SameServer(x.Server, server));
                if (item == null)
                    items.Add(new ServerItemRegistry(server, port, true));
                else
                {
                    item.Favorite = true;
                    item.Port = port;
                }
            });
        }

        /// <summary>
        /// Copies what discovery found about a stored server into it, and saves what changed. Where
        /// the host runs several instances, the one on the stored port is taken.
        /// </summary>
        public void UpdateItemsAfterDiscovery(List<ServerItemDiscovery> serverItems)
        {
            bool changed = false;
            foreach (var item in items)
            {
                var instances = serverItems.FindAll(x => SameServer(x.Server, item.Server));
                // The stored port picks the instance. Stored srv1:50505, with srv1 answering on
                // 50505 and 50506, takes the 50505 answer; if only 50506 answered, that one is
                // copied.
                var discovered = instances.Find(x => x.Port == item.Port) ?? instances.FirstOrDefault();
                if (discovered != null)
                    changed |= discovered.CopyToRegistryItem(item);
            }
            if (changed)
            {
                // The list is saved only when a copy reported a change, and FavoritesChanged is
                // not raised here.
                ServerRegistryList.Save(profiler, software, items);
                RefreshRows();
            }
        }

        /// <summary>
        /// Names compare without case, so "SRV1" and "srv1" are one server; ports are compared
        /// separately by the callers.
        /// </summary>
        private static bool SameServer(string server1, string server2) => string.Equals(server1, server2, StringComparison.OrdinalIgnoreCase);

        private bool IsDesired(RegistryRow row) => row != null && SameServer(row.Item.Server, desiredServer) && row.Item.Port == desiredPort;

        private void Change(Action change)
        {
            // The edit runs first, then the store is saved and the rows are rebuilt, so
            // FavoritesChanged handlers already see the new rows.
            change();
            ServerRegistryList.Save(profiler, software, items);
            RefreshRows();
            FavoritesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Favourites first by name, then the recent servers newest first.
        /// </summary>
        private void RefreshRows()
        {
            // With no InitDefaultServer call, defaultServer is null and defaultPort 0, so no item
            // with a name gets the Default mark.
            bool IsDefault(ServerItemRegistry x) => SameServer(x.Server, defaultServer) && x.Port == defaultPort;
            rows.Clear();
            // The numeric comparer puts srv9 before srv10. Recent servers that are also favourites
            // appear only in the first group.
            rows.AddRange(items.Where(x => x.Favorite).OrderBy(x => x.Server, Comparer<string>.Create(StringNumericComparer.Compare))
                .Select(x => new RegistryRow(x, Resources.Favorite, IsDefault(x))));
            rows.AddRange(items.Where(x => !x.Favorite && x.EverConnected).OrderByDescending(x => x.LastUTCTime)
                .Select(x => new RegistryRow(x, Resources.Recent, IsDefault(x))));
            // Refilling moves the focused row; that is not the user's choice.
            bIgnoreServerChanges = true;
            gridView.RefreshData();
            bIgnoreServerChanges = false;
            // This runs after the guard is lifted, so a rebuild that finds the desired row raises
            // SelectionChanged again.
            SelectDesired();
        }

        private void SelectDesired()
        {
            int index = rows.FindIndex(IsDesired);
            if (index >= 0)
            {
                // Setting the focus raises FocusedRowChanged, but Select finds the row already
                // desired and does nothing, so this does not loop.
                gridView.FocusedRowHandle = gridView.GetRowHandle(index);
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
            // The focused row is repainted either way, so a row that is no longer desired loses
            // its highlight.
            gridView.RefreshRow(gridView.FocusedRowHandle);
        }

        private void Select(int rowHandle)
        {
            // Choosing the already desired row again raises nothing. A handle without a
            // RegistryRow is ignored.
            if (gridView.GetRow(rowHandle) is RegistryRow row && !IsDesired(row))
            {
                desiredServer = row.Item.Server;
                desiredPort = row.Item.Port;
                SelectDesired();
            }
        }

        private void gridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            if (!bIgnoreServerChanges)
                Select(e.FocusedRowHandle);
        }

        /// <summary>
        /// A click on the row that already has the focus selects it too.
        /// </summary>
        private void gridView_Click(object sender, EventArgs e)
        {
            // Cursor.Position is in screen coordinates, so it is turned into grid coordinates
            // before the hit test.
            var hitInfo = gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position));
            if (hitInfo.InRow)
                Select(hitInfo.RowHandle);
        }

        private void gridView_DoubleClick(object sender, EventArgs e)
        {
            // Only a double click on a row raises SelectDoubleClick; a double click on empty grid
            // space does nothing.
            if (gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position)).InRow)
                SelectDoubleClick?.Invoke(this, EventArgs.Empty);
        }

        private void gridView_RowStyle(object sender, RowStyleEventArgs e)
        {
            // The colours follow the desired server, not the grid focus, so the highlight shows
            // the choice.
            if (IsDesired(gridView.GetRow(e.RowHandle) as RegistryRow))
            {
                e.Appearance.BackColor = SystemColors.Highlight;
                e.Appearance.ForeColor = SystemColors.HighlightText;
            }
        }

        private void gridView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // A right-click outside a data row shows no menu.
            if (!(gridView.GetRow(e.HitInfo.RowHandle) is RegistryRow row))
                return;

            // The menu actions hold the stored item rather than the row, because Change replaces
            // every row.
            var item = row.Registry;
            if (item.Favorite)
                e.Menu.Items.Add(new DXMenuItem(Resources.RemoveServerToFavorites, (s, a) => Change(() =>
                {
                    item.Favorite = false;
                    // A favourite that never connected has no place in the recent list, so
                    // removing the mark drops it from the store too.
                    if (!item.EverConnected)
                        items.Remove(item);
                }), null));
            else
            {
                e.Menu.Items.Add(new DXMenuItem(Resources.AddServerToFavorites, (s, a) => AddToFavorites(item.Server, item.Port), Icons.Gui.All.Images.StarOrange(16)));
                e.Menu.Items.Add(new DXMenuItem(Resources.RemoveRecentServer, (s, a) => Change(() => items.Remove(item)), null));
            }
            // This removes every non-favourite, including stored items that have no row. It is
            // offered on each row menu but enabled only while a recent row exists.
            e.Menu.Items.Add(new DXMenuItem(Resources.RemoveAllRecentServers, (s, a) => Change(() => items.RemoveAll(x => !x.Favorite)), null)
            {
                Enabled = items.Any(x => !x.Favorite && x.EverConnected),
            });
            e.Menu.Show(e.Point);
        }

        /// <summary>
        /// A grid row: the stored item, the list it is shown in, and the Default mark.
        /// </summary>
        private class RegistryRow : IServerItemViewObject
        {
            public readonly ServerItemRegistry Registry;
            private readonly bool isDefault;

            public RegistryRow(ServerItemRegistry registry, string list, bool isDefault)
            {
                Registry = registry;
                List = list;
                this.isDefault = isDefault;
            }

            public ServerItemBase Item => Registry;
            public string List { get; }
            /// <summary>
            /// The Default suffix makes this display text only; IsDesired and the menu read the
            /// real name through Item or Registry.
            /// </summary>
            public string Server => isDefault ? Registry.Server + " " + Resources.Default : Registry.Server;
            public string Alias => Registry.Alias;
            public int Port => Registry.Port;
        }
    }
}
