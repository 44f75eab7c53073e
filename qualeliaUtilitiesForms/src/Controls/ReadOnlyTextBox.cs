/*
 * Text box set to read-only at construction that hides its caret while focused via user32 and
 * shows it again when focus leaves.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace qualelia.Utilities.Forms.Controls
{
	public class ReadOnlyTextBox : TextBox
	{
		[DllImport("user32.dll", EntryPoint = "HideCaret")]
		static extern bool HideCaret(IntPtr hWnd);

		[DllImport("user32.dll", EntryPoint = "ShowCaret")]
		static extern bool ShowCaret(IntPtr hWnd);

		public ReadOnlyTextBox() : base()
		{
			ReadOnly = true;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Called after the base handler, so GotFocus subscribers run first.
			HideCaret(Handle);
		}
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			ShowCaret(Handle);
		}
	}
}
