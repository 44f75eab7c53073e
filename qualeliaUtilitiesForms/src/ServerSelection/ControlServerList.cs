/*
 * A Windows Forms user control that lists the servers answering a network discovery broadcast in a
 * DevExpress grid and keeps one chosen server, identified by host name and port. Restart clears
 * the list and starts a locator, which calls QualeliaDiscoveryResponse once per answer and
 * QualeliaDiscoveryLocateDone at the end. Each answer is moved to the GUI thread, turned into a
 * row using delegates supplied by the consumer, and then replaces or is appended to the bound
 * list. The chosen server is held in desiredServer and desiredPort rather than in grid focus, and
 * SelectDesired moves focus to the matching row. Init supplies the profiler that loads the saved
 * grid filter and saves it again on disposal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia.Utilities.Discovery;
using qualelia.Utilities.Interfaces;
using qualelia.Utilities.Interfaces.Discovery;
using Microsoft.Extensions.Logging;

namespace qualelia.Utilities.Forms.ServerSelection
{
	/// <summary>
	/// Acts as the locator's callback target; both callback methods may be entered from a non-GUI
	/// thread.
	/// </summary>
	public class ControlServerList : UserControl, IQualeliaDiscoveryResponseHandler
	{
		public event EventHandler SelectionChanged;
		public event EventHandler SelectDoubleClick;

		/// <summary>
		/// Consumer-supplied delegates; when one is null, a response gets an empty feature or store
		/// list and automatic update counts as not possible.
		/// </summary>
		public FeatureHandler RetrieveFeatures { get; set; }
		public StoreHandler RetrieveStores { get; set; }
		public UpdateHandler RetrieveAutomaticUpdatePossible { get; set; }
		/// <summary>
		/// Receives the whole item list after each response is handled on the GUI thread.
		/// </summary>
		public ServerItemsDiscoveredHandler ServerItemsDiscovered { get; set; }

		public ControlServerList()
		{
			InitializeComponent();
			// Hooked here so the locator is stopped when the control goes away.
			Disposed += OnDisposed;

			//init local variables and objects
            desiredServer = "";
            // With -1 as the port, no discovered row matches until a server is chosen.
            desiredPort = -1;
            items = new List<ServerItemDiscovery>();
            // The grid is bound to this list instance, and rows are changed in place and
            // refreshed, so assigning a new list would leave the grid showing the old one.
            gridControl.DataSource = items;  //never change this!
            allCheckedFeatures = new List<Feature>();
            // The column's Tag holds the same list instance that SetCheckedFeatures refills, so
            // this reference stays current.
            colVersion.Tag = allCheckedFeatures;
            bIgnoreServerChanges = false;

			progressBar.Visible = false;
            progressTimer = new Timer();
            // The progress bar is redrawn every 100 ms while discovery runs.
            progressTimer.Interval = 100;
            progressTimer.Tick += ProgressTimer_Tick;

			tooltipManager = new TooltipManager(gridView);
		}

		public void Init(ILogger logger, IProfiler profiler, qualeliaSoftware software, DiscoveryMode discoveryMode, int clientVersion, int minServerVersion = 0)
		{
			//init local variables and objects
			this.logger = logger;
			this.profiler = profiler;
			this.software = software;
			this.discoveryMode = discoveryMode;
			this.clientVersion = clientVersion;
			this.minServerVersion = minServerVersion;

			// Reads through the profiler, so it must follow the assignments above.
			GridViewLoadFilter();
		}

        //Init funcions for consumers

        public void InitFavorites(Func<string, int, bool> canAddToFavorites, Action<string, int> addToFavorites)
        {
			this.canAddToFavorites = canAddToFavorites;
			this.addToFavorites = addToFavorites;
        }


		private void OnDisposed(object sender, EventArgs e)
		{
			Disposed -= OnDisposed;

			// Stopped before Dispose so the locator is no longer sending or calling back into this
			// control.
			locator?.StopLocate();           // it's critical to stop browsing -- never let it broadcast behind us!
            locator?.Dispose();
			progressTimer?.Dispose();

			tooltipManager.Dispose();
            // Persists whatever filter the user typed into the auto-filter row.
            GridViewSaveFilter();
		}

		private void GridViewLoadFilter()
		{
            // Section "ServerList", key "Filter"; the empty default means no filter.
            gridView.ActiveFilterString = profiler.ReadProfileString("ServerList", "Filter", "");
		}

		private void GridViewSaveFilter()
		{
            profiler.WriteProfileString("ServerList", "Filter", gridView.ActiveFilterString);
		}

		public string GetIPAddress(string server)
		{
			// Case-sensitive match on host name only, so the first row for that host is used
			// whatever its port; an unknown host gives an empty string.
			var item = items.Find(x => x.Server == server);
			return item?.IpAddress ?? string.Empty;
		}

		public void UpdateSelectedServer(string server, int port)
		{
			// A null name becomes "" so the ToUpperInvariant comparisons cannot fail on it.
			desiredServer = server ?? "";
			desiredPort = port;
			SelectDesired();
		}

		/// <summary>
		/// Returns the requested server even when no discovered row matches it.
		/// </summary>
		public string SelectedServer
		{
			get
			{
				return desiredServer;
			}
		}

		public int SelectedPort
		{
			get
			{
				return desiredPort;
			}
		}

		public string SelectedIPAddress
		{
			get
			{
				// The address is given only when the focused row is the chosen server; otherwise
				// the result is "".
				ServerItemDiscovery row = gridView.GetRow(gridView.FocusedRowHandle) as ServerItemDiscovery;
				if (IsDesired(row))
					return row.IpAddress;
				return "";
			}
		}

		private void SelectDesired()
		{
			//this method (SelectDesired) can only be called from the GUI-thread
			//see methods that call this one: UpdateSelectedServer(), gridView_FocusedRowChanged(), gridView_Click()
			int index = items.FindIndex(delegate (ServerItemDiscovery e) { return e.Server.ToUpperInvariant() == desiredServer.ToUpperInvariant() && e.Port == desiredPort; });
			if (index >= 0)
			{
				//Find the requested row and select it:
				gridView.FocusedRowHandle = gridView.GetRowHandle(index);
				SelectionChanged?.Invoke(this, EventArgs.Empty);
			}
			// Repaints the focused row so RowStyle applies or drops the highlight, even when no
			// match was found.
			gridView.RefreshRow(gridView.FocusedRowHandle);
		}

		private bool IsDesired(ServerItemDiscovery item)
		{
			return item != null && item.Server.ToUpperInvariant() == desiredServer.ToUpperInvariant() && item.Port == desiredPort;
		}

		private void gridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs args)
		{
			// Set while new rows are loaded, because re-sorting can move focus and that must not
			// replace the chosen server.
			if (!bIgnoreServerChanges)
			{
				if (args.FocusedRowHandle != DevExpress.XtraGrid.GridControl.InvalidRowHandle)
				{
					ServerItemDiscovery item = gridView.GetRow(args.FocusedRowHandle) as ServerItemDiscovery;
					// The check stops the loop caused by SelectDesired setting focus, which raises
					// this event again for the row that is already chosen.
					if (item != null && !IsDesired(item))
					{
						desiredServer = item.Server ?? "";
						desiredPort = item.Port;
						SelectDesired();
					}
				}
			}
			else
				return;
		}

		private void gridView_Click(object sender, EventArgs e)
		{
			//This is called when the user clicks a cell (row, col) in the grid view
			//We must ignore when the user only clicks on the header of the grid view
			DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo ghi = gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position));
			if (ghi.InRow)
			{
				ServerItemDiscovery item = gridView.GetRow(ghi.RowHandle) as ServerItemDiscovery;
				// Clicking the row that is already chosen raises no new SelectionChanged.
				if (item != null && !IsDesired(item))
				{
					desiredServer = item.Server ?? "";
					desiredPort = item.Port;
					SelectDesired();
				}
			}
		}

		private void gridView_DoubleClick(object sender, EventArgs e)
		{
			//This is called when the user double clicks a cell (row, col) in the grid view
			//We must ignore when the user only clicks on the header of the grid view
			DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo ghi = gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position));
			// The event carries no data; handlers read SelectedServer and SelectedPort.
			if (ghi.InRow && SelectedServer != null)
			{
				SelectDoubleClick?.Invoke(this, EventArgs.Empty);
			}
		}

		public void SetCheckedFeatures(List<Feature> features)
		{
			// The list is refilled rather than replaced so the colVersion.Tag reference stays
			// valid, and the refresh recolors rows through RowStyle.
			allCheckedFeatures.Clear();
			foreach (Feature f in features)
				allCheckedFeatures.Add(f);

			gridView.RefreshData();
		}

		/// <summary>
		/// Restart discovery (broadcast)
		/// </summary>
		public void Restart()
		{
            try
            {
                // Any earlier discovery is stopped first so two locators never feed the same list.
                if (locator != null)
                    locator.StopLocate();
                locator?.Dispose();

				// The chosen server is kept, so it is focused again when it answers this new
				// broadcast.
				items.Clear();
				gridView.RefreshData();
				SelectDesired();

                //We'll wait for responses, and update the gridView row by row (see QualeliaDiscoveryResponse())
                locator = new QualeliaProductDiscoveryService(software, discoveryMode, logger);
                locator.TTL = 5;
                locator.StartLocate(this, false);

				progressStartTime = DateTime.UtcNow.Ticks;
                progressBar.Value = 0;
                // The bar counts milliseconds, so a Timeout of 3000 gives a maximum of 2700, and a
                // negative difference becomes 0.
                progressBar.Maximum = Math.Max(0, locator.Timeout - 300);
                progressBar.Visible = true;
				progressTimer.Start();
			}
			catch (Exception e) //don't allow exception to fall up, since caller function is not prepared.
			{
				logger?.LogError("ControlServerList: Exception during starting the discovery: " + e.Message);
			}
		}

        private void ProgressTimer_Tick(object sender, EventArgs e)
        {
            // A tick already queued when the timer stopped is ignored.
            if (!progressTimer.Enabled)
                return;
            // Elapsed UTC ticks become milliseconds and are clamped to the bar's range, e.g. 2900
            // ms with a maximum of 2700 shows 2700.
            int ms = (int)((DateTime.UtcNow.Ticks - progressStartTime) / TimeSpan.TicksPerMillisecond);
            progressBar.Value = Math.Min(Math.Max(progressBar.Minimum, ms), progressBar.Maximum);
        }

        public void QualeliaDiscoveryResponse(IQualeliaDiscoveryResponse response)
        {
            try
            {
                // Answers can still arrive after the control was disposed.
                if (IsDisposed)
                    return;
                if (InvokeRequired)
                {
					// BeginInvoke re-enters this method on the GUI thread without blocking the
					// locator's thread; the return then skips the rest, including
					// ServerItemsDiscovered.
					BeginInvoke(new MethodInvoker(() => { QualeliaDiscoveryResponse(response); }));
                    return;
                }
                logger?.LogDebug("ControlServerList: Received DiscoveryReponse on the GUI thread for server " + response.QualeliaDiscoveryResponseData.HostName);
                int port = response.QualeliaDiscoveryResponseData.Port;
                string server = response.QualeliaDiscoveryResponseData.HostName;
                string version = response.QualeliaDiscoveryResponseData.Version;
                string ip = response.IPAddress.ToString();

                // init the SystemMetadata
				SystemMetaData smd = new SystemMetaData();
				smd.ReadFromDiscovery(response.QualeliaDiscoveryResponseData.EndpointProperties);

                //retrieve the features and stores
                List<Feature> features = RetrieveFeatures?.Invoke(response) ?? new List<Feature>();
                List<string> stores = RetrieveStores?.Invoke(response) ?? new List<string>();
				// A missing minimum becomes -1, so any client version of 0 or more passes the
				// lower check.
				if (!response.TryGetValue<int>("MinimumClientVersion", out int minClientVersion))
						minClientVersion = -1;
				// A missing maximum becomes int.MaxValue, meaning no upper limit.
				if (!response.TryGetValue<int>("MaximumClientVersion", out int maxClientVersion))
					maxClientVersion = int.MaxValue;

                logger?.LogDebug("ControlServerList: We parsed the features, stores and min/max client version");

                //Create the new ServerItemDiscovery, containing the needed information, so we can add it to the grid view (doesn't render it yet)
                ServerItemDiscovery item = new ServerItemDiscovery(
                server,
                port,
                smd, // systemVersion
                ip,
                version,
                minClientVersion,
                maxClientVersion,
                features,
                stores
                );

                // Matching is by host name and port, so the same host answering on another port
                // adds a row for that instance.
                int index = items.FindIndex(delegate (ServerItemDiscovery x) { return x.Server == server && x.Port == port; });
				if (index >= 0)
                {
                    logger?.LogDebug("ControlServerList: The received server already exists in the list, we replace it");

                    // The server already exists in the list, so just replace the item with the new info.
					items[index] = item;
                    // Items are only replaced or appended here, so a list index still maps to its
                    // row handle.
                    int row = gridView.GetRowHandle(index);
                    gridView.RefreshRow(row);
                }
                else
                {
                    logger?.LogDebug("ControlServerList: The received server did not exists yet in the list, we add it");

                    // The new server does not exist in the list, we can add it to the (end of the) list
                    // Note that it isn't rendered yet
                    items.Add(item);   // this is our server list
                    // KeepFocusedRowOnUpdate is off, so RefreshData can move focus; the flag hides
                    // that change, and SelectDesired then focuses the chosen server again and
                    // raises SelectionChanged if it is listed.
                    bIgnoreServerChanges = true;
                    gridView.RefreshData();
					bIgnoreServerChanges = false;
                    SelectDesired();
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed so the discovery callback never throws.
                logger?.LogDebug("ControlServerList: Exception during handling the DiscoveryReponse: " + e.Message);
            }

            // Also reached after a caught exception, passing the list as it stands.
            ServerItemsDiscovered?.Invoke(items);   //send back all the servers since we reset the list when restarting the discovery!

			logger?.LogDebug("ControlServerList: The received DiscoveryReponse was handled, the callback is finished.");
        }

        public void QualeliaDiscoveryLocateDone()
        {
            if (InvokeRequired)
            {
                // Marshalled like the response callback, since timer and bar belong to the GUI
                // thread.
                BeginInvoke(new Action(QualeliaDiscoveryLocateDone));
                return;
            }

            progressBar.Visible = false;
            progressTimer.Stop();
        }

        private void btnSearch_Click(object sender, EventArgs e)
		{
			Restart();
		}

		private void gridView_CustomColumnSort(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnSortEventArgs e)
		{
			string s1 = e.Value1 as string;
			string s2 = e.Value2 as string;
			// Used by the columns set to custom sort: server, alias, IP address and version; a
			// value that is not a string is passed as null.
			e.Result = StringNumericComparer.Compare(s1, s2);
			e.Handled = true;
		}

        private void gridView_RowStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowStyleEventArgs e)
        {
            ServerItemDiscovery item = gridView.GetRow(e.RowHandle) as ServerItemDiscovery;
            if (item != null)
            {
                int minClientVersion = item.MinClientVersion;
                int maxClientVersion = item.MaxClientVersion;

				// The first rule that applies sets the color. Red means the server is older than
				// minServerVersion or the client is outside the server's range; blue means the
				// client is too old but can update, e.g. client 5 with minimum 7.
				if (item.VersionInt < minServerVersion)
					e.Appearance.ForeColor = Color.Red;
				else if (clientVersion > maxClientVersion)
                    e.Appearance.ForeColor = Color.Red;
                else if (clientVersion < minClientVersion)
                {
                    if (RetrieveAutomaticUpdatePossible?.Invoke(minClientVersion) ?? false)
                        e.Appearance.ForeColor = Color.Blue;
                    else
                        e.Appearance.ForeColor = Color.Red;
                }
				else if (!IsCompatible(item.Features, allCheckedFeatures))
				{
                    // features incompatible
					if (allCheckedFeatures.Count == 1)
						e.Appearance.ForeColor = Color.Red; // If only a single feature it is a hard feature (for the current application)
                    else
						e.Appearance.ForeColor = Color.DarkOrange; // Multi-feature support does not require a strict check, a warning is enough
				}

                // The chosen row's highlight overrides any compatibility color.
                if (item.Server.ToUpperInvariant() == desiredServer.ToUpperInvariant() && item.Port == desiredPort)
                {
                    e.Appearance.BackColor = SystemColors.Highlight;  //highlight selected row
                    e.Appearance.ForeColor = SystemColors.HighlightText;
                }
            }
        }

        /// <summary>
        /// Every checked feature must appear in the server's list with an equal Version; checked {A
        /// v2} against server {A v1} fails, and an empty checked list passes.
        /// </summary>
        private static bool IsCompatible(List<Feature> itemFeatures, List<Feature> checkedFeatures)
        {
            //Check if all checked features are found and supported by the server features
            bool bIsFeatureSupported = true;
            foreach (Feature checkFeature in checkedFeatures)
            {
                // we cannot simply make a hashtable since duplicate features are possible and that would crash
                var feat = itemFeatures.Find(f => f.Tag == checkFeature.Tag);
                if (feat == null || feat.Version != checkFeature.Version)
                    bIsFeatureSupported = false;
            }
            return bIsFeatureSupported;
        }

		 private void gridView_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
			// The favorites entry is offered only after InitFavorites has supplied both callbacks.
			if (canAddToFavorites == null || addToFavorites == null)
				return;

			if (e.HitInfo.InRow)
			{
				ServerItemDiscovery item = gridView.GetRow(e.HitInfo.RowHandle) as ServerItemDiscovery;
				if (item != null)
				{
					DevExpress.Utils.Menu.DXMenuItem mi = new DevExpress.Utils.Menu.DXMenuItem(Properties.Resources.AddServerToFavorites, new EventHandler(AddToFavorites), qualelia.Icons.Gui.All.Images.StarOrange(16));

					mi.Tag = item;
					// The entry is shown but greyed out when the consumer refuses this host and
					// port.
					mi.Enabled = canAddToFavorites(item.Server, item.Port);
					e.Menu.Items.Add(mi);
					e.Menu.Show(e.Point);
				}
			}
        }

		private void AddToFavorites(object sender, EventArgs e)
		{
			// Uses the row that was right-clicked, which the menu item carries.
			ServerItemDiscovery item = (sender as DevExpress.Utils.Menu.DXMenuItem)?.Tag as ServerItemDiscovery;
            if (item == null)
                return;

            if (addToFavorites == null)
                return;
			addToFavorites(item.Server, item.Port);
        }

		protected override void Dispose(bool disposing)
		{
			// Releases the designer container; the locator, timer and tooltip manager are released
			// by OnDisposed.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the grid, its columns, the search button and the progress bar. Default sorting is
		/// by server and then alias, editing is off, and the auto-filter row is shown; the handlers
		/// above are wired up here.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlServerList));
			gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			colServer = new DevExpress.XtraGrid.Columns.GridColumn();
			colAlias = new DevExpress.XtraGrid.Columns.GridColumn();
			colIpAddress = new DevExpress.XtraGrid.Columns.GridColumn();
			colPort = new DevExpress.XtraGrid.Columns.GridColumn();
			colVersion = new DevExpress.XtraGrid.Columns.GridColumn();
			gridControl = new DevExpress.XtraGrid.GridControl();
			btnSearch = new System.Windows.Forms.Button();
			progressBar = new System.Windows.Forms.ProgressBar();
			((System.ComponentModel.ISupportInitialize)(gridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(gridControl)).BeginInit();
			SuspendLayout();
			// 
			// gridView
			// 
			gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				colServer,
				colAlias,
				colIpAddress,
				colPort,
				colVersion});
			gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
			gridView.GridControl = gridControl;
			gridView.Name = "gridView";
			gridView.OptionsBehavior.AutoPopulateColumns = false;
			gridView.OptionsBehavior.Editable = false;
			gridView.OptionsBehavior.KeepFocusedRowOnUpdate = false;
			gridView.OptionsCustomization.AllowColumnMoving = false;
			gridView.OptionsCustomization.AllowGroup = false;
			gridView.OptionsDetail.AllowZoomDetail = false;
			gridView.OptionsDetail.EnableMasterViewMode = false;
			gridView.OptionsDetail.ShowDetailTabs = false;
			gridView.OptionsDetail.SmartDetailExpand = false;
			gridView.OptionsFilter.AllowColumnMRUFilterList = false;
			gridView.OptionsFilter.AllowFilterEditor = false;
			gridView.OptionsFilter.AllowMRUFilterList = false;
			gridView.OptionsMenu.EnableColumnMenu = false;
			gridView.OptionsMenu.EnableFooterMenu = false;
			gridView.OptionsMenu.EnableGroupPanelMenu = false;
			gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
			gridView.OptionsSelection.EnableAppearanceHideSelection = false;
			gridView.OptionsSelection.UseIndicatorForSelection = false;
			gridView.OptionsView.ShowAutoFilterRow = true;
			gridView.OptionsView.ShowDetailButtons = false;
			gridView.OptionsView.ShowGroupPanel = false;
			gridView.OptionsView.ShowIndicator = false;
			gridView.OptionsView.ShowPreviewRowLines = DevExpress.Utils.DefaultBoolean.False;
			gridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
				new DevExpress.XtraGrid.Columns.GridColumnSortInfo(colServer, DevExpress.Data.ColumnSortOrder.Ascending),
				new DevExpress.XtraGrid.Columns.GridColumnSortInfo(colAlias, DevExpress.Data.ColumnSortOrder.Ascending)});
			gridView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(gridView_RowStyle);
			gridView.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(gridView_PopupMenuShowing);
			gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(gridView_FocusedRowChanged);
			gridView.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(gridView_CustomColumnSort);
			gridView.Click += new System.EventHandler(gridView_Click);
			gridView.DoubleClick += new System.EventHandler(gridView_DoubleClick);
			// 
			// colServer
			// 
			resources.ApplyResources(colServer, "colServer");
			colServer.FieldName = "Server";
			colServer.Name = "colServer";
			colServer.OptionsColumn.AllowFocus = false;
			colServer.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.True;
			colServer.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
			// 
			// colAlias
			// 
			resources.ApplyResources(colAlias, "colAlias");
			colAlias.FieldName = "Alias";
			colAlias.Name = "colAlias";
			colAlias.OptionsColumn.AllowFocus = false;
			colAlias.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.True;
			colAlias.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
			// 
			// colIpAddress
			// 
			resources.ApplyResources(colIpAddress, "colIpAddress");
			colIpAddress.FieldName = "IpAddress";
			colIpAddress.Name = "colIpAddress";
			colIpAddress.OptionsColumn.AllowFocus = false;
			colIpAddress.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
			// 
			// colPort
			// 
			colPort.AppearanceCell.Options.UseTextOptions = true;
			colPort.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			resources.ApplyResources(colPort, "colPort");
			colPort.FieldName = "Port";
			colPort.Name = "colPort";
			colPort.OptionsColumn.AllowFocus = false;
			// 
			// colVersion
			// 
			resources.ApplyResources(colVersion, "colVersion");
			colVersion.FieldName = "Version";
			colVersion.Name = "colVersion";
			colVersion.OptionsColumn.AllowFocus = false;
			colVersion.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
			// 
			// gridControl
			// 
			resources.ApplyResources(gridControl, "gridControl");
			gridControl.MainView = gridView;
			gridControl.Name = "gridControl";
			gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
				gridView});
			// 
			// btnSearch
			// 
			resources.ApplyResources(btnSearch, "btnSearch");
			btnSearch.Name = "btnSearch";
			btnSearch.UseVisualStyleBackColor = true;
			btnSearch.Click += new System.EventHandler(btnSearch_Click);
			// 
			// progressBar
			// 
			resources.ApplyResources(progressBar, "progressBar");
			progressBar.Name = "progressBar";
			progressBar.Value = 50;
			// 
			// ControlServerList
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(progressBar);
			Controls.Add(btnSearch);
			Controls.Add(gridControl);
			Name = "ControlServerList";
			((System.ComponentModel.ISupportInitialize)(gridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(gridControl)).EndInit();
			ResumeLayout(false);
		}

		
		/// <summary>
		/// Backing store for the grid; it is changed only on the GUI thread.
		/// </summary>
		private List<ServerItemDiscovery> items;
        private string desiredServer;
        private int desiredPort;
        
        /// <summary>
        /// Replaced on each Restart; it is null until the first search.
        /// </summary>
        private QualeliaProductDiscoveryService locator;
        private Timer progressTimer;
        /// <summary>
        /// UTC ticks taken when the current discovery started.
        /// </summary>
        private long progressStartTime;

        private qualeliaSoftware software;
		private IProfiler profiler;
        private DiscoveryMode discoveryMode;
		private int clientVersion;
		private int minServerVersion;

		/// <summary>
		/// True only during RefreshData after a new server is appended.
		/// </summary>
		private bool bIgnoreServerChanges;

		private Action<string, int> addToFavorites;
		private Func<string, int, bool> canAddToFavorites;
        private TooltipManager tooltipManager;
        private ILogger logger;

        /// <summary>
        /// Features that each server must support, compared by Tag and Version in IsCompatible.
        /// </summary>
        protected List<Feature> allCheckedFeatures;

		private System.ComponentModel.IContainer components;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView;
		private DevExpress.XtraGrid.Columns.GridColumn colServer;
		private DevExpress.XtraGrid.Columns.GridColumn colIpAddress;
		private DevExpress.XtraGrid.Columns.GridColumn colPort;
		private DevExpress.XtraGrid.Columns.GridColumn colVersion;
		private DevExpress.XtraGrid.GridControl gridControl;
		private System.Windows.Forms.Button btnSearch;
		private System.Windows.Forms.ProgressBar progressBar;
		private DevExpress.XtraGrid.Columns.GridColumn colAlias;
    }
}
