// A client program's part for the Forms library: a main window that opens the server picker and
// the About dialog. Run under Mono; discovery goes where QUALELIA_DISCOVERY_ADDRESS and
// QUALELIA_DISCOVERY_PORT point (see the README).
using System;
using System.Windows.Forms;

namespace ServerPickerExample
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
