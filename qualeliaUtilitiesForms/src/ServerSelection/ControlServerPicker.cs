/*
 * Lets a user pick a host and port in three ways, and keeps all three in sync: typing into the
 * host box and port spinner, choosing from the favorites/recent list, or choosing from the
 * discovered-server search list. A selection in either list is copied into the text fields and
 * pushed to the other list. Typing or spinning pushes the values into both lists. The shared
 * bIgnoreChanges flag makes the change events raised by these pushes return early instead of
 * bouncing back. Host text is checked with Uri.CheckHostName, and the last accepted name is kept
 * as a fallback. InitSettings sets up both lists, and InitConnectionSettings supplies the handler
 * that the Connect, Test, Disconnect and double-click actions call.
 */
namespace qualelia.Utilities.Forms.ServerSelection
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using qualelia.Utilities;
    using qualelia.Utilities.Discovery;
    using qualelia.Utilities.Forms;
    using qualelia.Utilities.Interfaces;
    using Microsoft.Extensions.Logging;
    using qualelia.Utilities.Forms.Properties;
    using Icon = System.Drawing.Icon;

    /// <summary>
    /// User control to pick a server (host name and port), either typed in, chosen from the favorites/recent list
    /// or found by a network search.
    /// </summary>
    public partial class ControlServerPicker : UserControl
    {
        /// <summary>
        /// Raised when the hostname and/or port is changed/validated by the user.
        /// </summary>
        /// <remarks>
        /// I.e. when
        /// - the hostname is changed and valid
        /// - the port is changed and valid
        /// </remarks>
        public event ServerOrPortChangedHandler ServerOrPortChanged;

        /// <summary>
        /// Search list, docked into gbSearch on the search tab. Its selection, double-click and
        /// discovery events drive this control.
        /// </summary>
        protected ControlServerList ctrlServerList;
        /// <summary>
        /// Favorites/recent list, docked into gbRecentAndFavorites on the favorites tab. Its
        /// selection is mirrored into the text fields and the search list.
        /// </summary>
        protected ControlServerRegistryList ctrlServerRegistryList;
        /// <summary>
        /// Called by FireConnect, FireDisconnect and the test button. While it is null, those
        /// actions do nothing.
        /// </summary>
        protected ConnectHandler connectHandler;
        /// <summary>
        /// Decides whether panelButtons stays among this control's children. UpdateButtons applies
        /// it, so it stays false and the panel is removed until InitConnectionSettings sets it.
        /// </summary>
        protected bool bShowPanelWithButtons;
        /// <summary>
        /// Last host name that was accepted, either by Validating or by the SelectedServer setter.
        /// The SelectedServer getter returns it while the typed text is not a valid host name.
        /// </summary>
        private string validatedServer;
        /// <summary>
        /// Invoked by the configure button. Assigning it through ConfigureStores also shows or
        /// hides that button.
        /// </summary>
        private ConfigureStoresHandler configureStores;

        /// <summary>
        /// Set while this control writes values into its own fields or into the lists. The
        /// resulting TextChanged, ValueChanged and SelectionChanged handlers check it and return
        /// early, so updates do not echo back and forth.
        /// </summary>
        private bool bIgnoreChanges;
        /// <summary>
        /// Only ServerWithStore makes the store, user name and password fields count. For any other
        /// subject their getters return empty strings.
        /// </summary>
        private PickerSubject subject;

        /// <summary>
        /// Control size captured at construction. InitForm adds the form's border size to it to get
        /// the dialog's minimum size.
        /// </summary>
        private Size minimumSize;

        public ControlServerPicker()
        {
            // Every child control used below is created here, so this call must come first.
            InitializeComponent();
            // Before any validation, the SelectedServer getter falls back to an empty host.
            validatedServer = string.Empty;

            // 1. Add ControlServerRegistryList control
            ctrlServerRegistryList = new ControlServerRegistryList();
            // Fills the group box, so the list resizes with the tab page.
            ctrlServerRegistryList.Dock = DockStyle.Fill;
            gbRecentAndFavorites.Controls.Add(ctrlServerRegistryList);

            // 2. Add ControlServerList control
            ctrlServerList = new ControlServerList();
            ctrlServerList.Dock = DockStyle.Fill;
            gbSearch.Controls.Add(ctrlServerList);

            // 3. Hook some handlers for this control to things going on with the inner ctls.
            // We must stay up-to-date with respect to the users selected server
            ctrlServerList.SelectionChanged += CtrlServerList_SelectionChanged;
            // A double-click first syncs the selection, then connects.
            ctrlServerList.SelectDoubleClick += CtrlServerList_SelectDoubleClick;
            // Each batch of discovered servers is passed on to the favorites/recent list through
            // UpdateItemsAfterDiscovery.
            ctrlServerList.ServerItemsDiscovered += CtrlServerList_ServerItemsDiscovered;

            ctrlServerRegistryList.SelectionChanged += CtrlServerRegistryList_SelectionChanged;
            ctrlServerRegistryList.SelectDoubleClick += CtrlServerRegistryList_SelectDoubleClick;
            // When the favorites change, the add-to-favorites button is re-evaluated for the
            // current server and port.
            ctrlServerRegistryList.FavoritesChanged += OnFavoritesChanged;

            tabFavorites.Image = qualelia.Icons.Gui.All.Images.StarOrange(16);
            tabSearch.Image = qualelia.Icons.Gui.All.Images.Search(16);


            // 5. Add/Edit/Delete buttons
            tabControl.SelectedIndex = 0; // will be changed in init settings !
            ConfigureStores = null;       // no ConfigureStores handler yet: hides the configure button

            // The host box is still empty here, so this disables the configure button.
            UpdateConfigureButton();
            // Captured before InitSettings hides any rows, so InitForm works from the full
            // designed size.
            minimumSize = Size;

            // Validation errors beside the host box show this icon and do not blink.
            errorProvider1.Icon = qualelia.Icons.Gui.All.Ico.CircleCrossFilledRed();
            errorProvider1.BlinkStyle = ErrorBlinkStyle.NeverBlink;
        }

        /// <summary>
        /// This method is meant for settings that can be done only once.
        /// </summary>
        public virtual void InitSettings(ILogger logger, IProfiler profiler, qualeliaSoftware software,
                                         DiscoveryMode discoveryMode, int clientVersion,
                                         int defaultPort, PickerSubject subject,
                                         bool bShowCredentials = true, int minServerVersion = 0)
        {
            // Saves the selected tab index under ServerList/TabControlSelectedIndex when the
            // control is disposed, and the branch below reads it back. The handler keeps the
            // profiler reference, and each call to this method adds another handler.
            Disposed += delegate {
                profiler.WriteProfileInt("ServerList", "TabControlSelectedIndex", tabControl.SelectedIndex);
            };

            // Both lists must be initialized before ContainsEverConnectedOrFavorite is queried
            // below.
            ctrlServerList.Init(logger, profiler, software, discoveryMode, clientVersion, minServerVersion);
            ctrlServerRegistryList.Init(profiler, software, defaultPort);

            // Show/hide tabs: 
            // - When application is NOT started for the first time: show the last selected tab;
            // - When application is started for the first time (no favorites and no recently selected servers): 
            //   show Find tab to enable user to find servers quicker.
            if (ctrlServerRegistryList.ContainsEverConnectedOrFavorite)
            {
                // Restores the tab that was open when the control was last disposed, defaulting to
                // the favorites tab (index 0).
                tabControl.SelectedIndex = profiler.ReadProfileInt("ServerList", "TabControlSelectedIndex", 0);
            }
            else
            {
                tabControl.SelectedIndex = 1; // Favorites tab not visible, Search tab is visible
            }

            this.subject = subject;

            // Without a store, the store row and configure button are hidden and the freed height
            // is handed to the tab control.
            if (subject == PickerSubject.Server)
            {
                // Gives the search list callbacks to check and add favorites. Adding goes through
                // the favorites list and then switches to the favorites tab.
                ctrlServerList.InitFavorites(CanAddToFavorites, AddToFavorites);
                lbStore.Visible = false;
                tbStore.Visible = false;
                // A later ConfigureStores assignment sets this visibility again from whether its
                // value is null.
                btnConfigure.Visible = false;
                // d is the height of the store row, measured from the password box bottom to the
                // store box bottom. For example, bottoms of 80 and 106 give d = 26: the group box
                // shrinks by 26, and the tab control moves up 26 and grows by 26, so the overall
                // layout height is unchanged.
                int d = Math.Max(0, tbStore.Bottom - tbPassword.Bottom);
                gbHostAndPort.Height = Math.Max(gbHostAndPort.Height - d, 0);
                tabControl.Top = Math.Max(0, tabControl.Top - d);
                tabControl.Height += d;
            }

            if (!bShowCredentials)
            {
                lbUsername.Visible = false;
                lbPassword.Visible = false;
                tbUsername.Visible = false;
                tbPassword.Visible = false;
                // z is two rows, at the pitch between the user name and password boxes. For
                // example, Y values of 50 and 76 give z = 52, which is removed from the group box
                // and given to the tab control.
                int z = (tbPassword.Location.Y - tbUsername.Location.Y) * 2;
                gbHostAndPort.Height = Math.Max(0, gbHostAndPort.Height - z);
                tabControl.Top = Math.Max(0, tabControl.Top - z);
                tabControl.Height += z;
            }

            // Applies bShowPanelWithButtons, which is still false unless InitConnectionSettings
            // ran earlier, so the button panel is normally removed here.
            UpdateButtons();
        }

        /// <summary>
        /// Method to initialise connection settings that can be changed during runtime.
        /// </summary>
        public virtual void InitConnectionSettings(ConnectHandler connectHandler, ConnectCaption connectCaption, 
            bool bTestConnectionIsSupported, bool bConnectDisconnectCancelButtonsSupported)
        {
            // Replaces any earlier handler. Null disables connect, disconnect and test.
            this.connectHandler = connectHandler;
            // For any other caption the designer text of the button is kept.
            if (connectCaption == ConnectCaption.OK)
                btnConnect.Text = Properties.Resources.OK;

            btnTestConnection.Visible = bTestConnectionIsSupported;
            // Adds or removes the Connect/Disconnect/Cancel panel through the following
            // UpdateButtons call.
            bShowPanelWithButtons = bConnectDisconnectCancelButtonsSupported;
            UpdateButtons();
        }

        [Obsolete("Method with old signature (without bool bConnectDisconnectCancelButtonsSupported). This method was also renamed to InitConnectionSettings")]
        public virtual void InitResultHandler(ConnectHandler connectHandler, ConnectCaption connectCaption, bool bTestConnectionIsSupported)
        {
            // The old signature shows the button panel exactly when a handler is given.
            InitConnectionSettings(connectHandler, connectCaption, bTestConnectionIsSupported, connectHandler != null);
        }

        [Obsolete("Method with old signature (without bool bTestConnectionIsSupported)")]
        public void InitResultHandler(ConnectHandler connectHandler, ConnectCaption connectCaption)
        {
            // Test connection stays hidden for this signature.
            InitResultHandler(connectHandler, connectCaption, false);
        }

        [Obsolete("Method with old signature (without ConnectCaption connectCaption)")]
        public void InitResultHandler(ConnectHandler connectHandler)
        {
            // Uses the Connect caption and hides test connection.
            InitResultHandler(connectHandler, ConnectCaption.Connect, false);
        }

        public void InitDefaultServer(string server, int port)
        {
            // Passed straight to the favorites/recent list.
            ctrlServerRegistryList.InitDefaultServer(server, port);
        }

        public void InitForm(Form f)
        {
            if (f == null)
                return;

            // Enter clicks Connect and Escape clicks Cancel. These buttons carry the OK and Cancel
            // dialog results.
            f.AcceptButton = btnConnect;
            f.CancelButton = btnCancel;

            // Set the min size of the parent ctrl/form
            int dlgMinimumHeight = (f.Height - f.ClientRectangle.Height) + minimumSize.Height;
            // Adds the form's non-client size to the captured control size. For example, a 400x300
            // form with a 384x262 client area and a 350x280 control gives a minimum of 366x318.
            int dlgMinimumWidth = (f.Width - f.ClientRectangle.Width) + minimumSize.Width;
            f.MinimumSize = new Size(dlgMinimumWidth, dlgMinimumHeight);
        }

        /// <summary>
        /// update the Action buttons
        /// </summary>
        private void UpdateButtons()
        {
            if (bShowPanelWithButtons == true)
            {
                // The check avoids adding the panel twice when this runs again.
                if (!Controls.Contains(panelButtons))
                    Controls.Add(panelButtons);
            }
            else
            {
                Controls.Remove(panelButtons);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The search list is restarted every time the control loads. Focus then goes to
            // Connect so that Enter connects.
            ctrlServerList.Restart();
            btnConnect.Focus();
        }

        public FeatureHandler RetrieveFeatures
        {
            set
            {
                // Write-only pass-through to the search list.
                ctrlServerList.RetrieveFeatures = value;
            }
        }

        public StoreHandler RetrieveStores
        {
            set
            {
                // Write-only pass-through to the search list.
                ctrlServerList.RetrieveStores = value;
            }
        }

        public UpdateHandler RetrieveAutomaticUpdatePossible
        {
            set
            {
                // Write-only pass-through to the search list.
                ctrlServerList.RetrieveAutomaticUpdatePossible = value;
            }
        }

        public ConfigureStoresHandler ConfigureStores
        {
            set
            {
                configureStores = value;
                // A null handler hides the button, and any other value shows it.
                var showButton = (value != null);
                btnConfigure.Visible = showButton;
            }
        }

        public PickerSubject Subject
        {
            get { return subject; }
        }

        public string SelectedServer
        {
            get
            {
                // Empty text counts as valid and returns empty. For example, with validatedServer
                // "host1" and typed text "host 1", the invalid text makes this return "host1".
                if (!IsHostNameValidOrEmpty(tbServer.Text))
                {
                    return validatedServer;
                }
                else
                    return tbServer.Text;
            }
            protected set
            {
                // Clears the error mark and stores the value as validated without checking it.
                // Setting Text raises TextChanged, so callers set bIgnoreChanges first.
                errorProvider1.SetError(tbServer, null);
                tbServer.Text = value;
                validatedServer = value;
                UpdateAddToFavoritesButton();
            }
        }

        public int SelectedPort
        {
            get { return (int)nudPort.Value; }
            protected set
            {
                // Clamps into the spinner's range (Maximum 65535). For example, 70000 becomes
                // 65535 and -5 becomes Minimum. Setting Value can raise ValueChanged.
                nudPort.Value = Math.Max(Math.Min(value, nudPort.Maximum), nudPort.Minimum);
                UpdateAddToFavoritesButton();
            }
        }

        public string SelectedIPAddress
        {
            get
            {
                System.Net.IPAddress ipAddress;
                // A literal address is returned in its normalized form. Any other name, including
                // an empty one, is looked up through the search list.
                if (System.Net.IPAddress.TryParse(SelectedServer, out ipAddress))
                {
                    return ipAddress.ToString();
                }
                else
                {
                    return ctrlServerList.GetIPAddress(SelectedServer);
                }
            }
        }

        public string SelectedUserName
        {
            get
            {
                if (subject == PickerSubject.ServerWithStore)
                    return tbUsername.Text;
                else
                    return string.Empty;
            }
            protected set
            {
                // For other subjects the box is cleared instead of keeping the given text.
                tbUsername.Text = (subject == PickerSubject.ServerWithStore) ? value : string.Empty;

            }
        }

        public virtual string SelectedPassword
        {
            get
            {
                if (subject == PickerSubject.ServerWithStore)
                    return tbPassword.Text;
                else
                    return string.Empty;
            }
            protected set
            {
                // Same subject gate as the user name.
                tbPassword.Text = (subject == PickerSubject.ServerWithStore) ? value : string.Empty;
            }
        }

        public virtual string SelectedStore
        {
            get
            {
                if (subject == PickerSubject.ServerWithStore)
                    return tbStore.Text;
                else
                    return string.Empty;
            }
            set
            {
                // Setting Text raises tbStore_TextChanged unless bIgnoreChanges is set.
                tbStore.Text = (subject == PickerSubject.ServerWithStore) ? value : string.Empty;
            }
        }

        #region Add/Edit/Delete buttons

        private bool CanAddToFavorites(string server, int port)
        {
            // The favorites/recent list decides, for example whether the entry is already a
            // favorite.
            return ctrlServerRegistryList.CanAddToFavorites(server, port);
        }

        private void AddToFavorites(string server, int port)
        {
            // Adds the entry, selects it there, disables the button if it can no longer be added,
            // and switches to the favorites tab.
            ctrlServerRegistryList.AddToFavorites(server, port);
            ctrlServerRegistryList.UpdateSelectedServer(server, port);
            UpdateAddToFavoritesButton();
            tabControl.SelectedIndex = 0; // Favorites tab
        }

        private void btnAddToFavorites_Click(object sender, EventArgs e)
        {
            // Uses the getters, so invalid typed text adds the last validated host instead.
            AddToFavorites(SelectedServer, SelectedPort);
        }

        private void OnFavoritesChanged(object sender, EventArgs e)
        {
            UpdateAddToFavoritesButton();
        }

        private void UpdateAddToFavoritesButton()
        {
            // Called after every server, port, store or favorites change so the button tracks the
            // current pair.
            btnAddToFavorites.Enabled = ctrlServerRegistryList.CanAddToFavorites(SelectedServer, SelectedPort);
        }

        #endregion

        #region "Interplay between the 3 controls in the dialog

        // Method to update all 3 controls, since starting values are dependent on each control : Server Name, Server Port, Store.
        public void UpdateSelectedServer(string server, int port, string store)
        {
            // Blocks the change handlers triggered by the assignments below, so a programmatic
            // update never raises ServerOrPortChanged.
            bIgnoreChanges = true;
            // Null becomes empty, which passes validation.
            SelectedServer = server ?? string.Empty;
            SelectedPort = port;
            SelectedStore = store ?? string.Empty;
            ctrlServerList.UpdateSelectedServer(SelectedServer, SelectedPort);
            ctrlServerRegistryList.UpdateSelectedServer(SelectedServer, SelectedPort);

            bIgnoreChanges = false;
            // Runs after the flag is cleared. It only refreshes the error mark, because the setter
            // already stored validatedServer.
            UpdateServerErrorProvider();
            UpdateConfigureButton();
            UpdateAddToFavoritesButton();
        }

        public void UpdateSelectedServer(string server, int port, string store, string userName, string password)
        {
            // These setters keep the values only for ServerWithStore. Otherwise the boxes are
            // cleared.
            SelectedUserName = userName ?? string.Empty;
            SelectedPassword = password ?? string.Empty;
            UpdateSelectedServer(server, port, store);
        }

        //Event from ControlServerRegistryList (PC-Friends-Favorites)
        private void CtrlServerRegistryList_SelectionChanged(object sender, EventArgs e)
        {
            // Returns early when this selection was caused by this control pushing values into the
            // list.
            if (bIgnoreChanges)
                return;

            bIgnoreChanges = true;

            // Old values are kept so ServerOrPortChanged fires only on a real change. Reselecting
            // the same entry raises nothing.
            string oldServer = SelectedServer;
            SelectedServer = ctrlServerRegistryList.SelectedServer;
            int oldPort = SelectedPort;
            SelectedPort = ctrlServerRegistryList.SelectedPort;
            // Pushed while the flag is still set, so the search list's own SelectionChanged
            // returns early.
            ctrlServerList.UpdateSelectedServer(SelectedServer, SelectedPort);

            bIgnoreChanges = false;
            bool bUpdateServerSucceeded = UpdateServerErrorProvider();
            UpdateConfigureButton();
            UpdateAddToFavoritesButton();

            // Raised only for a valid host whose server or port actually changed.
            if (bUpdateServerSucceeded
            && ((oldServer != SelectedServer) || (oldPort != SelectedPort)))
                ServerOrPortChanged?.Invoke(SelectedServer, SelectedPort);
        }

        // Event from ControlServerList (Search)
        private void CtrlServerList_SelectionChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges)
                return;

            bIgnoreChanges = true;
            // Mirrors the favorites handler, with the roles of the two lists swapped.
            string oldServer = SelectedServer;
            SelectedServer = ctrlServerList.SelectedServer;
            int oldPort = SelectedPort;
            SelectedPort = ctrlServerList.SelectedPort;

            ctrlServerRegistryList.UpdateSelectedServer(SelectedServer, SelectedPort);

            bIgnoreChanges = false;
            bool bUpdateServerSucceeded = UpdateServerErrorProvider();
            UpdateConfigureButton();
            UpdateAddToFavoritesButton();

            if (bUpdateServerSucceeded
            && ((oldServer != SelectedServer) || (oldPort != SelectedPort)))
                ServerOrPortChanged?.Invoke(SelectedServer, SelectedPort);
        }

        //Event through own TextBox 
        private void tbServer_TextChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges)
                return;

            // Does not commit validatedServer. While the text is invalid, the lists therefore
            // receive the last validated host through the SelectedServer getter.
            bool bUpdateServerSucceeded = UpdateServerErrorProvider();
            UpdateConfigureButton();
            UpdateBothServerlists();
            UpdateAddToFavoritesButton();

            // No old-value comparison here: every valid text change is reported.
            if (bUpdateServerSucceeded)
                ServerOrPortChanged?.Invoke(SelectedServer, SelectedPort);
        }

        /// <summary>
        /// Validate after change of focus, but we also need to validate before ENTER trigger the OK button on the parent form
        /// </summary>
        private void tbServer_Validating(object sender, CancelEventArgs e)
        {
            // Commits the text as validated when valid. Cancelling on invalid text keeps focus in
            // the box, so Enter cannot reach the OK button with a bad host.
            if (!ValidateServer(updateValidatedServer: true))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Validates the server text after typing changes.
        /// Success & Error are shown in the ErrorProvider component
        /// </summary>
        /// <returns></returns>
        private bool UpdateServerErrorProvider()
        {
            // Only refreshes the error mark; validatedServer is left unchanged.
            return ValidateServer(updateValidatedServer: false);
        }

        /// <summary>
        /// Validates the given hostname, like mymachine, mymachine.example.com or 192.168.100.7
        /// </summary>
        /// <returns>true if valid or empty</returns>
        /// <returns>false if invalid</returns>
        private bool ValidateServer(bool updateValidatedServer)
        {
            // Both callers go through here; updateValidatedServer decides whether valid text is
            // also committed.
            if (IsHostNameValidOrEmpty(tbServer.Text))
            {
                if (updateValidatedServer)
                {
                    validatedServer = tbServer.Text;
                }
                errorProvider1.Clear();
                return true;
            }
            else
            {
                errorProvider1.SetError(tbServer, qualelia.Utilities.Forms.Properties.Resources.ErrorNotValidHostName);
                return false;
            }
        }


        private static bool IsHostNameValidOrEmpty(string s)
        {
            if (string.IsNullOrEmpty(s)) return true;
            var res = Uri.CheckHostName(s);
            return (res == UriHostNameType.Dns || res == UriHostNameType.IPv6 || res == UriHostNameType.IPv4);
        }

        //Event through own NumericUpDown
        private void nudPort_ValueChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges)
                return;

            // The port is pushed to both lists before the event is raised.
            UpdateBothServerlists();
            UpdateAddToFavoritesButton();

            // Checks SelectedServer, which is the last validated host while the typed text is
            // invalid.
            if (IsHostNameValidOrEmpty(SelectedServer))
            {
                ServerOrPortChanged?.Invoke(SelectedServer, SelectedPort);
            }
        }

        //Event through own Textbox
        protected void tbStore_TextChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges)
                return;

            // Only server and port are pushed to the lists. The store value itself is not passed.
            UpdateBothServerlists();
            UpdateAddToFavoritesButton();
        }

        protected void UpdateBothServerlists()
        {
            // Stops the lists' SelectionChanged handlers from reacting to these pushes.
            bIgnoreChanges = true;
            ctrlServerRegistryList.UpdateSelectedServer(SelectedServer, SelectedPort);
            ctrlServerList.UpdateSelectedServer(SelectedServer, SelectedPort);
            bIgnoreChanges = false;
        }

        #endregion

        private void btnConnect_Click(object sender, EventArgs e)
        {
            FireConnect();
        }

        private void btnDisconnect_Click(object sender, EventArgs e)
        {
            FireDisconnect();
        }

        public void HideDisconnectButton()
        {
            btnDisconnect.Visible = false;
            // Connect moves into the freed slot so no gap is left in the panel.
            btnConnect.Location = btnDisconnect.Location;
        }

        // Event from ControlServerRegistryList (PC-Friends-Favorites)
        private void CtrlServerRegistryList_SelectDoubleClick(object sender, EventArgs e)
        {
            // Syncs the fields from the list first so FireConnect sends the entry that was
            // double-clicked.
            CtrlServerRegistryList_SelectionChanged(sender, e);
            FireConnect();
        }

        // Event from ControlServerList (Search)
        private void CtrlServerList_SelectDoubleClick(object sender, EventArgs e)
        {
            CtrlServerList_SelectionChanged(sender, e);
            FireConnect();
        }

        private void CtrlServerList_ServerItemsDiscovered(List<ServerItemDiscovery> serverItems)
        {
            // Lets the favorites/recent entries be updated from the discovery results.
            ctrlServerRegistryList.UpdateItemsAfterDiscovery(serverItems);
        }

        private void FireConnect()
        {
            // Values are read from the getters, so fields that do not apply to the subject are
            // sent as empty strings.
            if (connectHandler != null)
                connectHandler(ConnectTask.Connect, SelectedServer, SelectedIPAddress, SelectedPort
                    , SelectedUserName, SelectedPassword, SelectedStore);
        }

        private void FireDisconnect()
        {
            // Disconnect sends empty strings and port -1 rather than the current selection.
            if (connectHandler != null)
                connectHandler(ConnectTask.Disconnect, string.Empty, string.Empty, -1, string.Empty, string.Empty, string.Empty);
        }

        public void SetCheckedFeatures(List<Feature> features)
        {
            ctrlServerList.SetCheckedFeatures(features);
        }

        private void btnConfigure_Click(object sender, EventArgs e)
        {
            // Passes the current server, port and store. Nothing happens without a handler.
            configureStores?.Invoke(SelectedServer, SelectedPort, SelectedStore);
        }

        /// <summary>
        /// This function sets the configure button Enabled property.
        /// </summary>
        private void UpdateConfigureButton()
        {
            // Enabled by any non-empty text, even if it is not a valid host.
            btnConfigure.Enabled = (tbServer.Text.Length > 0);
        }

        private void btnTestConnection_Click(object sender, EventArgs e)
        {
            // Same arguments as connect, with the TestConnection task. Nothing happens without a
            // handler.
            connectHandler?.Invoke(ConnectTask.TestConnection, SelectedServer, SelectedIPAddress, SelectedPort,
                                             SelectedUserName, SelectedPassword, SelectedStore);
        }
    }
}
