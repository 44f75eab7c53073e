/*
 * An about dialog that fills its product line, icon and up to four caption/value rows from
 * properties set before it is shown. On load each link label is shown only when its license path
 * is set, and a relative path is made absolute under the startup folder. Clicking a link shows
 * .txt or .rtf files in an RtfBox dialog and hands .pdf files to the shell, with any exception
 * swallowed.
 */
#nullable enable
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace qualelia.Utilities.Forms;

public partial class AboutForm : Form
{
    public string? ProductNameAndVersion { get; set; }
    public Image? ProductIcon { get; set; }
    public string? Caption1 { get; set; }
    public string? Value1 { get; set; }
    public string? Caption2 { get; set; }
    public string? Value2 { get; set; }
    public string? Caption3 { get; set; }
    public string? Value3 { get; set; }
    public string? Caption4 { get; set; }
    public string? Value4 { get; set; }

    public string? QualeliaLicenseFile { get; set; }
    public string? ThirdPartyLicensesFile { get; set; }


    public AboutForm()
    {
        // The link texts are applied from resources here, so the LinkArea lines below must run
        // after this call to make each whole text clickable.
        InitializeComponent();
        picIcon.Image = Properties.Resources.about_background;
        linkAgreement.LinkArea = new LinkArea(0, linkAgreement.Text.Length);
        linkLicenses.LinkArea = new LinkArea(0, linkLicenses.Text.Length);
    }

    /// <summary>
    /// Resets the labels in AboutForm and sets the values for documentation and
    /// legal information.
    /// </summary>
    private void AboutForm_Load(object sender, EventArgs e)
    {
        // A null ProductIcon leaves the picture box empty and replaces the image set in the
        // constructor.
        picIcon.Image = ProductIcon;
        SetLabel(lblProduct, () => ProductNameAndVersion);
        SetLabel(lblCaption1, () => Caption1);
        SetLabel(lblDetail1, () => Value1);
        SetLabel(lblCaption2, () => Caption2);
        SetLabel(lblDetail2, () => Value2);
        SetLabel(lblCaption3, () => Caption3);
        SetLabel(lblDetail3, () => Value3);
        SetLabel(lblCaption4, () => Caption4);
        SetLabel(lblDetail4, () => Value4);

        lblCopyRight.Top = lblProduct.Top + lblProduct.Height;

        // The resolved path is stored back so the click handlers read the absolute form; for
        // example "licenses.rtf" becomes that name inside Application.StartupPath.
        QualeliaLicenseFile = CheckExternalFile(linkAgreement, QualeliaLicenseFile);
        ThirdPartyLicensesFile = CheckExternalFile(linkLicenses, ThirdPartyLicensesFile);
    }

    /// <summary>
    /// Hides the link when the path is null or empty, and returns a rooted path unchanged.
    /// </summary>
    private string? CheckExternalFile(LinkLabel linkLabel, string? externalFile)
    {
        linkLabel.Visible = false;
        if (!string.IsNullOrEmpty(externalFile))
        {
            linkLabel.Visible = true;
            if (!Path.IsPathRooted(externalFile))
                externalFile = Path.GetFullPath(Path.Combine(Application.StartupPath, externalFile));
        }
        return externalFile;
    }

    private void linkAgreement_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        try
        {
            ShowFile(QualeliaLicenseFile, linkAgreement.Text);
        }
        catch (Exception)
        {
            // don't show message box, just don't show the License Agreement
        }
    }

    private void linkLicenses_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        try
        {
            ShowFile(ThirdPartyLicensesFile, linkLicenses.Text);
        }
        catch (Exception)
        {
            // don't show message box, just don't show the File
        }
    }

    private void ShowFile(string? file2Show, string caption)
    {
        if (string.IsNullOrEmpty(file2Show))
            return;

        // Lowercasing lets ".PDF" match; any other extension, or none, does nothing.
        switch (Path.GetExtension(file2Show).ToLower())
        {
            case ".txt":
            case ".rtf":
                ShowInRtfBox(file2Show, caption);
                break;
            case ".pdf":
                OpenWithSystemViewer(file2Show);
                break;
        }
    }

    private void ShowInRtfBox(string fileToShow, string caption)
    {
        if (!File.Exists(fileToShow))
            return;
        Rectangle size = Screen.FromControl(this).Bounds;
        using var f = new RtfBox();
        f.Text = caption;
        f.FileName = fileToShow;
        f.OkText = btOk.Text;
        // For example, a 1080-pixel-high screen gives 712, since the cast truncates 712.8.
        f.Height = (int)(size.Height * 0.66);
        f.StartPosition = FormStartPosition.CenterScreen;
        f.ShowDialog();
    }

    private void OpenWithSystemViewer(string fileToOpen)
    {
        // UseShellExecute lets the operating system open the file with its associated program; the
        // returned Process, which may be null, is disposed at once.
        Process.Start(new ProcessStartInfo { FileName = fileToOpen, UseShellExecute = true })?.Dispose();
    }

    private void SetLabel(Label label, Func<string?> getValue)
    {
        var value = getValue();
        if (string.IsNullOrEmpty(value))
        {
            label.Visible = false;
        }
        else
        {
            string strAppend = ":";
            // Only caption labels get a colon, and never a second one: "Version" becomes
            // "Version:", while "Version:" stays as it is.
            if (label.Name.StartsWith("lblCaption", StringComparison.OrdinalIgnoreCase) && !value.EndsWith(strAppend))
                value += strAppend;
            label.Text = value;
        }
    }
}
