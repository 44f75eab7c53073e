namespace qualelia.Utilities.Forms.ServerSelection
{
    using qualelia.Utilities.Forms;

    partial class ControlServerPicker
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.GroupBox gbHostAndPort;
        private System.Windows.Forms.TextBox tbServer;
        private System.Windows.Forms.Label lbHost;
        private System.Windows.Forms.Label lbPort;
        private ImmediateNumericUpDown nudPort;
        private System.Windows.Forms.Button btnConfigure;
        private System.Windows.Forms.Label lbStore;
        private System.Windows.Forms.Label lbPassword;
        private System.Windows.Forms.Label lbUsername;
        protected System.Windows.Forms.TextBox tbPassword;
        protected System.Windows.Forms.TextBox tbUsername;
        protected System.Windows.Forms.TextBox tbStore;
        private System.Windows.Forms.Button btnAddToFavorites;
        protected System.Windows.Forms.GroupBox gbRecentAndFavorites;
        private System.Windows.Forms.Button btnCancel;
        protected System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Button btnDisconnect;
        private System.Windows.Forms.Panel panelButtons;
        private Crownwood.DotNetMagic.Controls.TabControl tabControl;
        private Crownwood.DotNetMagic.Controls.TabPage tabFavorites;
        private Crownwood.DotNetMagic.Controls.TabPage tabSearch;
        private System.Windows.Forms.GroupBox gbSearch;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Button btnTestConnection;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlServerPicker));
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelMain = new System.Windows.Forms.Panel();
            this.gbHostAndPort = new System.Windows.Forms.GroupBox();
            this.btnConfigure = new System.Windows.Forms.Button();
            this.lbStore = new System.Windows.Forms.Label();
            this.tbStore = new System.Windows.Forms.TextBox();
            this.btnAddToFavorites = new System.Windows.Forms.Button();
            this.lbPassword = new System.Windows.Forms.Label();
            this.lbUsername = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.tbUsername = new System.Windows.Forms.TextBox();
            this.tbServer = new System.Windows.Forms.TextBox();
            this.lbHost = new System.Windows.Forms.Label();
            this.lbPort = new System.Windows.Forms.Label();
            this.nudPort = new ImmediateNumericUpDown();
            this.tabControl = new Crownwood.DotNetMagic.Controls.TabControl();
            this.tabFavorites = new Crownwood.DotNetMagic.Controls.TabPage();
            this.gbRecentAndFavorites = new System.Windows.Forms.GroupBox();
            this.tabSearch = new Crownwood.DotNetMagic.Controls.TabPage();
            this.gbSearch = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnDisconnect = new System.Windows.Forms.Button();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.btnTestConnection = new System.Windows.Forms.Button();
            this.panelMain.SuspendLayout();
            this.gbHostAndPort.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPort)).BeginInit();
            this.tabControl.SuspendLayout();
            this.tabFavorites.SuspendLayout();
            this.tabSearch.SuspendLayout();
            this.panelButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.gbHostAndPort);
            this.panelMain.Controls.Add(this.tabControl);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            // 
            // gbHostAndPort
            // 
            resources.ApplyResources(this.gbHostAndPort, "gbHostAndPort");
            this.gbHostAndPort.Controls.Add(this.btnTestConnection);
            this.gbHostAndPort.Controls.Add(this.btnConfigure);
            this.gbHostAndPort.Controls.Add(this.lbStore);
            this.gbHostAndPort.Controls.Add(this.tbStore);
            this.gbHostAndPort.Controls.Add(this.btnAddToFavorites);
            this.gbHostAndPort.Controls.Add(this.lbPassword);
            this.gbHostAndPort.Controls.Add(this.lbUsername);
            this.gbHostAndPort.Controls.Add(this.tbPassword);
            this.gbHostAndPort.Controls.Add(this.tbUsername);
            this.gbHostAndPort.Controls.Add(this.tbServer);
            this.gbHostAndPort.Controls.Add(this.lbHost);
            this.gbHostAndPort.Controls.Add(this.lbPort);
            this.gbHostAndPort.Controls.Add(this.nudPort);
            this.gbHostAndPort.Name = "gbHostAndPort";
            this.gbHostAndPort.TabStop = false;
            // 
            // btnConfigure
            // 
            resources.ApplyResources(this.btnConfigure, "btnConfigure");
            this.btnConfigure.Name = "btnConfigure";
            this.btnConfigure.UseVisualStyleBackColor = true;
            this.btnConfigure.Click += new System.EventHandler(this.btnConfigure_Click);
            // 
            // lbStore
            // 
            resources.ApplyResources(this.lbStore, "lbStore");
            this.lbStore.Name = "lbStore";
            // 
            // tbStore
            // 
            resources.ApplyResources(this.tbStore, "tbStore");
            this.tbStore.Name = "tbStore";
            this.tbStore.TextChanged += new System.EventHandler(this.tbStore_TextChanged);
            // 
            // btnAddToFavorites
            // 
            resources.ApplyResources(this.btnAddToFavorites, "btnAddToFavorites");
            this.btnAddToFavorites.Name = "btnAddToFavorites";
            this.btnAddToFavorites.UseVisualStyleBackColor = true;
            this.btnAddToFavorites.Click += new System.EventHandler(this.btnAddToFavorites_Click);
            // 
            // lbPassword
            // 
            resources.ApplyResources(this.lbPassword, "lbPassword");
            this.lbPassword.Name = "lbPassword";
            // 
            // lbUsername
            // 
            resources.ApplyResources(this.lbUsername, "lbUsername");
            this.lbUsername.Name = "lbUsername";
            // 
            // tbPassword
            // 
            resources.ApplyResources(this.tbPassword, "tbPassword");
            this.tbPassword.Name = "tbPassword";
            // 
            // tbUsername
            // 
            resources.ApplyResources(this.tbUsername, "tbUsername");
            this.tbUsername.Name = "tbUsername";
            // 
            // tbServer
            // 
            resources.ApplyResources(this.tbServer, "tbServer");
            this.tbServer.Name = "tbServer";
            this.tbServer.TextChanged += new System.EventHandler(this.tbServer_TextChanged);
            this.tbServer.Validating += new System.ComponentModel.CancelEventHandler(this.tbServer_Validating);
            // 
            // lbHost
            // 
            resources.ApplyResources(this.lbHost, "lbHost");
            this.lbHost.Name = "lbHost";
            // 
            // lbPort
            // 
            resources.ApplyResources(this.lbPort, "lbPort");
            this.lbPort.Name = "lbPort";
            // 
            // nudPort
            // 
            resources.ApplyResources(this.nudPort, "nudPort");
            this.nudPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.nudPort.Name = "nudPort";
            this.nudPort.ValueChanged += new System.EventHandler(this.nudPort_ValueChanged);
            // 
            // tabControl
            // 
            this.tabControl.AllowCtrlTab = false;
            this.tabControl.AllowDragReorder = false;
            this.tabControl.AllowDrop = false;
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.BoldSelectedPage = true;
            this.tabControl.IDE2005HeaderBorder = true;
            this.tabControl.IDE2005PixelBorder = false;
            this.tabControl.MediaPlayerDockSides = false;
            this.tabControl.Name = "tabControl";
            this.tabControl.OfficeDockSides = false;
            this.tabControl.PositionTop = true;
            this.tabControl.SelectedIndex = 1;
            this.tabControl.ShowDropSelect = false;
            this.tabControl.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.tabControl.TabPages.AddRange(new Crownwood.DotNetMagic.Controls.TabPage[] {
            this.tabFavorites,
            this.tabSearch});
            this.tabControl.TextTips = true;
            // 
            // tabFavorites
            // 
            this.tabFavorites.Controls.Add(this.gbRecentAndFavorites);
            this.tabFavorites.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabFavorites.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabFavorites.InactiveTextColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.tabFavorites, "tabFavorites");
            this.tabFavorites.Name = "tabFavorites";
            this.tabFavorites.SelectBackColor = System.Drawing.Color.Empty;
            this.tabFavorites.Selected = false;
            this.tabFavorites.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabFavorites.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // gbRecentAndFavorites
            // 
            resources.ApplyResources(this.gbRecentAndFavorites, "gbRecentAndFavorites");
            this.gbRecentAndFavorites.Name = "gbRecentAndFavorites";
            this.gbRecentAndFavorites.TabStop = false;
            // 
            // tabSearch
            // 
            this.tabSearch.Controls.Add(this.gbSearch);
            this.tabSearch.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabSearch.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabSearch.InactiveTextColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.tabSearch, "tabSearch");
            this.tabSearch.Name = "tabSearch";
            this.tabSearch.SelectBackColor = System.Drawing.Color.Empty;
            this.tabSearch.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabSearch.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // gbSearch
            // 
            resources.ApplyResources(this.gbSearch, "gbSearch");
            this.gbSearch.Name = "gbSearch";
            this.gbSearch.TabStop = false;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnConnect
            // 
            resources.ApplyResources(this.btnConnect, "btnConnect");
            this.btnConnect.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnDisconnect
            // 
            resources.ApplyResources(this.btnDisconnect, "btnDisconnect");
            this.btnDisconnect.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.btnDisconnect);
            this.panelButtons.Controls.Add(this.btnConnect);
            this.panelButtons.Controls.Add(this.btnCancel);
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.Name = "panelButtons";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // btnTestConnection
            // 
            resources.ApplyResources(this.btnTestConnection, "btnTestConnection");
            this.btnTestConnection.Name = "btnTestConnection";
            this.btnTestConnection.UseVisualStyleBackColor = true;
            this.btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
            // 
            // ControlServerPicker
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panelButtons);
            this.Name = "ControlServerPicker";
            this.panelMain.ResumeLayout(false);
            this.gbHostAndPort.ResumeLayout(false);
            this.gbHostAndPort.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPort)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.tabFavorites.ResumeLayout(false);
            this.tabSearch.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
