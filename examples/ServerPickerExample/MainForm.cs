/*
 * Builds a small window whose Connect button hosts the library's server picker in a modal dialog
 * and whose About button shows the About dialog. The picker is configured in three calls before
 * the dialog shows: InitSettings with the logger, profile and discovery settings,
 * InitConnectionSettings with OnConnect as its callback, and InitForm with the dialog. OnConnect
 * records a connected server in the profile's recent list, updates the status line and closes the
 * dialog, which it reaches through a field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia;
using qualelia.Utilities;
using qualelia.Utilities.Discovery;
using qualelia.Utilities.Forms;
using qualelia.Utilities.Forms.ServerSelection;

namespace ServerPickerExample
{
    /// <summary>
    /// A client program's main window: a status line and the buttons that open the server picker
    /// and the About dialog.
    /// </summary>
    internal class MainForm : Form
    {
        private const qualeliaSoftware Software = qualeliaSoftware.Analyzer;
        private const int ClientVersion = 100;
        private const int DefaultPort = 4000;

        /// <summary>
        /// One profile lives as long as the window, so what OnConnect writes to it is there when
        /// the picker is opened again.
        /// </summary>
        private readonly ExampleProfiler profiler = new();
        private readonly ConsoleLogger logger = new();
        /// <summary>
        /// Holds the picker's dialog so that OnConnect, called from the picker, can close it.
        /// </summary>
        private Form pickerDialog;
        private readonly Label status = new() { Dock = DockStyle.Bottom, Height = 24, Text = "Not connected", BorderStyle = BorderStyle.Fixed3D };

        public MainForm()
        {
            Text = "Server picker example";
            ClientSize = new Size(420, 120);
            var connect = new Button { Text = "Connect...", Location = new Point(20, 20), Size = new Size(120, 30) };
            var about = new Button { Text = "About...", Location = new Point(160, 20), Size = new Size(120, 30) };
            connect.Click += (s, e) => ShowPicker();
            about.Click += (s, e) => ShowAbout();
            Controls.AddRange(new Control[] { connect, about, status });
        }

        private void ShowPicker()
        {
            // The dialog is disposed once ShowDialog returns, after the user or OnConnect has
            // closed it.
            using var dialog = new Form { Text = "Connect to a server", Size = new Size(600, 500), StartPosition = FormStartPosition.CenterParent };
            var picker = new ControlServerPicker { Dock = DockStyle.Fill };
            // Set before ShowDialog, because OnConnect runs while the dialog is open and reads
            // this field.
            pickerDialog = dialog;
            dialog.Controls.Add(picker);
            picker.InitSettings(logger, profiler, Software, DiscoveryMode.Broadcast, ClientVersion, DefaultPort, PickerSubject.ServerWithStore);
            picker.InitConnectionSettings(OnConnect, ConnectCaption.Connect, false, true);
            picker.InitForm(dialog);
            dialog.ShowDialog(this);
        }

        /// <summary>
        /// Called by the picker with the task and the chosen server's details; only Connect and
        /// Disconnect change the window.
        /// </summary>
        private void OnConnect(ConnectTask task, string server, string ipAddress, int port, string userName, string password, string store)
        {
            if (task == ConnectTask.Connect)
            {
                // What a client does once it is connected: the server joins the recent list.
                ServerRegistryList.UpdateRegistry(profiler, Software, server, new SystemMetaData(), port, true);
                // The status line shows the server name, its address, port and the chosen store.
                status.Text = $"Connected to {server} ({ipAddress}) port {port}, store '{store}'";
                // A double-click connects without the Connect button: close the dialog as that button does.
                pickerDialog.DialogResult = DialogResult.OK;
            }
            else if (task == ConnectTask.Disconnect)
            {
                status.Text = "Not connected";
            }
            // Every task is also written to the console; the password is left out of that line.
            Console.WriteLine($"{task}: server={server} ip={ipAddress} port={port} user={userName} store={store}");
        }

        private void ShowAbout()
        {
            // Value1 shows the version of the assembly holding AboutForm, and the licence file is
            // given as a path relative to the working directory.
            using var about = new AboutForm
            {
                ProductNameAndVersion = "Server picker example 1.0",
                ProductIcon = Icons.SystemTray.Images.QualeliaDavis(MiraToStandardResolutions.Size48),
                Caption1 = "Library",
                Value1 = typeof(AboutForm).Assembly.GetName().Version.ToString(),
                Caption2 = "Software",
                Value2 = Software.ToString(),
                QualeliaLicenseFile = "license.txt",
            };
            // Shown modally over the main window and disposed when it closes.
            about.ShowDialog(this);
        }
    }
}
