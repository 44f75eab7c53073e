#nullable enable
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

namespace System.Windows.Forms
{
    /// <summary>
    /// Prompts the user to select a directory.
    /// </summary>
    public class FolderBrowserDialogEx : Component
    {
        /// <summary>
        /// These reflection handles into Windows Forms internals are resolved once per type. If any
        /// member is absent, the static initializer throws and the class fails on first use.
        /// </summary>
        private static readonly Assembly _sWindowsFormsAssembly = typeof(FileDialog).Assembly;
        private static readonly Type _sIFileDialogType = 
            _sWindowsFormsAssembly.GetType("System.Windows.Forms.FileDialogNative+IFileDialog")!;
        private static readonly MethodInfo _sCreateVistaDialogMethodInfo = 
            typeof(OpenFileDialog).GetMethod("CreateVistaDialog", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)!;
        private static readonly MethodInfo _sOnBeforeVistaDialogMethodInfo = 
            typeof(OpenFileDialog).GetMethod("OnBeforeVistaDialog", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)!;
        private static readonly MethodInfo _sGetOptionsMethodInfo = 
            typeof(FileDialog).GetMethod("GetOptions", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)!;
        private static readonly MethodInfo _sSetOptionsMethodInfo = 
            _sIFileDialogType.GetMethod("SetOptions", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)!;
        /// <summary>
        /// The folder-pick bit comes from the framework's own option enum. ShowDialogImpl ORs it
        /// into the options the OpenFileDialog already computes.
        /// </summary>
        private static readonly uint _sFosPickFoldersBitFlag = 
            (uint)_sWindowsFormsAssembly.GetType("System.Windows.Forms.FileDialogNative+FOS")!.GetField("FOS_PICKFOLDERS")!.GetValue(null)!;
        private static readonly ConstructorInfo _sVistaDialogEventsConstructorInfo = 
            _sWindowsFormsAssembly.GetType("System.Windows.Forms.FileDialog+VistaDialogEvents")!
            .GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, new[] { typeof(FileDialog) }, null)!;
        private static readonly MethodInfo _sAdviseMethodInfo = _sIFileDialogType.GetMethod("Advise")!;
        private static readonly MethodInfo _sUnAdviseMethodInfo = _sIFileDialogType.GetMethod("Unadvise")!;
        private static readonly MethodInfo _sShowMethodInfo = _sIFileDialogType.GetMethod("Show")!;

        private readonly OpenFileDialog _openFileDialog;
        private readonly Timer _timer;
        private const string _foldersFilter = "Folders|\n";
        private const BindingFlags _flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetActiveWindow();

        /// <summary>Initializes a new instance of the <see cref="FolderBrowserDialogEx"/> class.</summary>
        public FolderBrowserDialogEx()
        {
            _openFileDialog = new()
            {
                AddExtension = false,
                CheckFileExists = false,
                DereferenceLinks = true,
                Filter = _foldersFilter,
                Multiselect = false
            };
            // One-shot timer, started just before the modal dialog opens. Its Tick runs on the
            // dialog's message loop about a second later, if the dialog is still open, and sends
            // Shift+Ctrl+E to whichever window has focus then.
            _timer = new Timer{Interval = 1000};
            _timer.Tick += TimerEventProcessor;
        }

        /// <summary>Releases all resources used by this FolderBrowserDlgEx.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _openFileDialog.Dispose();
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Gets or sets the root folder where the browsing starts from.</summary>
        public string RootFolder 
        { 
            get => _openFileDialog.InitialDirectory;
            set => _openFileDialog.InitialDirectory = value;
        }

        /// <summary>Gets or sets the descriptive text displayed above the tree view control in the dialog box.</summary>
        public string Description 
        { 
            get => _openFileDialog.Title;
            set => _openFileDialog.Title = value;
        }

        /// <summary>Gets the path selected by the user.</summary>
        public string SelectedPath 
        { 
            get => _openFileDialog.FileName;
            set => _openFileDialog.InitialDirectory = value;
        }

        /// <summary>
        /// Gets a value indicating whether the New Folder button appears in the folder browser dialog box.
        /// </summary>
        public bool ShowNewFolderButton => true;

        /// <summary>Shows the folder browser dialog box without specifying a handle to the owner window.</summary>
        public DialogResult ShowDialog() => ShowDialog(null);

        /// <summary>
        /// Runs a common dialog box with a default owner. 
        /// </summary>
        /// <param name="owner">
        ///   An implementation of System.Windows.Forms.IWin32Window
        ///   that will own the modal dialog box.
        /// </param>
        /// <returns>System.Windows.Forms.DialogResult.OK or System.Windows.Forms.DialogResult.Cancel</returns>
        public DialogResult ShowDialog(IWin32Window? owner)
        {
            _timer.Start();

            // A null owner becomes a zero handle, which ShowDialogImpl replaces with the active
            // window. The timer stops when the dialog returns, so it never fires after it.
            try
            {
                return ShowDialogImpl(owner is not null ? owner.Handle : IntPtr.Zero) ? DialogResult.OK : DialogResult.Cancel;
            }
            finally
            {
                _timer.Stop();
            }
        }

        private void TimerEventProcessor(object? myObject, EventArgs? myEventArgs)
        {
            _timer.Stop();
            // SendWait blocks until the keystrokes have been processed.
            SendKeys.SendWait("+^E"); // SHIFT+CTRL+E
        }

        private bool ShowDialogImpl(IntPtr hWndOwner)
        {
            // With no owner given, the calling thread's active window owns the dialog.
            if (hWndOwner == IntPtr.Zero)
            {
                hWndOwner = GetActiveWindow();
            }

            // Order matters: create the native dialog, run the OpenFileDialog's preparation on it,
            // then add the pick-folders bit before Show.
            object? dialog = _sCreateVistaDialogMethodInfo.Invoke(_openFileDialog, Array.Empty<object?>());
            _sOnBeforeVistaDialogMethodInfo.Invoke(_openFileDialog, new[] { dialog });
            _sSetOptionsMethodInfo.Invoke(dialog, 
                new object?[] { (uint)_sGetOptionsMethodInfo.Invoke(_openFileDialog, Array.Empty<object?>())! | _sFosPickFoldersBitFlag });
            // Advise hands back its cookie through the second slot. Unadvise later reads it from
            // there.
            var parameters = new[] 
            { 
                _sVistaDialogEventsConstructorInfo.Invoke(new object[] { _openFileDialog }), 
                0U 
            };
            _sAdviseMethodInfo.Invoke(dialog, parameters);
            try
            {
                // Zero means the user confirmed a selection. Any other result, including cancel,
                // maps to false.
                return (int)_sShowMethodInfo.Invoke(dialog, new object?[] { hWndOwner })! == 0;
            }
            finally
            {
                // Runs even if Show throws, so the event sink is always detached from the native
                // dialog.
                _sUnAdviseMethodInfo.Invoke(dialog, new[] { parameters[1] });
            }
        }
    }
}
