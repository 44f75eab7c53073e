/*
 * A read-only viewer form with one closing button. The text box fills the form and the button sits
 * at the bottom. The file is loaded in OnLoad, so FileName has to be set before the form is shown.
 */
#nullable enable
using System;
using System.IO;
using System.Windows.Forms;

namespace qualelia.Utilities.Forms;

/// <summary>
/// Shows a .rtf or .txt file read-only, with one button that closes the form.
/// </summary>
public class RtfBox : Form
{
    private readonly RichTextBox textBox = new() { Dock = DockStyle.Fill, ReadOnly = true };
    private readonly Button btOk = new() { Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };

    public RtfBox()
    {
        Width = 640;
        // The fill box is added before the button. The control added last docks first, so the
        // button takes the bottom strip and the box fills what is left.
        Controls.Add(textBox);
        Controls.Add(btOk);
        AcceptButton = btOk;
        // The one button is both accept and cancel, so Enter and Esc both close the form with
        // DialogResult.OK.
        CancelButton = btOk;
    }

    public string? FileName { get; set; }

    public string OkText
    {
        get => btOk.Text;
        set => btOk.Text = value;
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // The extension check ignores case, so "notes.RTF" loads as rich text; any other extension
        // loads as plain text. A null FileName leaves the box empty.
        if (FileName != null)
            textBox.LoadFile(FileName, Path.GetExtension(FileName).Equals(".rtf", StringComparison.OrdinalIgnoreCase)
                ? RichTextBoxStreamType.RichText
                : RichTextBoxStreamType.PlainText);
    }
}
