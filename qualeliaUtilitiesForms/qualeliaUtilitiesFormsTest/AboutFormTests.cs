/*
 * Tests AboutForm by showing it and reading its child controls by name; Find throws unless exactly
 * one control of that name exists anywhere in the form. The assembly attribute makes the tests in
 * this assembly run one after another.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace qualelia.Utilities.Forms.Test
{
    public class AboutFormTests
    {
        private static Control Find(Form form, string name) => form.Controls.Find(name, true).Single();

        [Fact]
        public void ShowsTheRowsThatAreSetAndHidesTheRest()
        {
            // Only rows 1 and 2 are set: their captions gain a colon and become visible, while
            // rows 3 and 4 stay hidden.
            using var form = new AboutForm { ProductNameAndVersion = "Analyzer 2.1", Caption1 = "Version", Value1 = "2.1.0", Caption2 = "Server", Value2 = "srv1" };
            form.Show();

            Assert.Equal("Analyzer 2.1", Find(form, "lblProduct").Text);
            Assert.Equal(new[] { "Version:", "2.1.0", "Server:", "srv1" }, new[] { "lblCaption1", "lblDetail1", "lblCaption2", "lblDetail2" }.Select(n => Find(form, n).Text));
            Assert.All(new[] { "lblCaption1", "lblDetail1", "lblCaption2", "lblDetail2" }, n => Assert.True(Find(form, n).Visible));
            Assert.All(new[] { "lblCaption3", "lblDetail3", "lblCaption4", "lblDetail4" }, n => Assert.False(Find(form, n).Visible));
        }

        [Fact]
        public void CaptionGetsItsColonOnce()
        {
            // A caption already ending in a colon keeps just one, and a value keeps its text as
            // given, colon included, as "Nightly:" shows.
            using var form = new AboutForm { Caption1 = "Version", Value1 = "1", Caption2 = "Build:", Value2 = "Nightly:" };
            form.Show();

            Assert.Equal(new[] { "Version:", "Build:", "Nightly:" }, new[] { "lblCaption1", "lblCaption2", "lblDetail2" }.Select(n => Find(form, n).Text));
        }

        [Fact]
        public void LicenceLinkIsShownOnlyWithAFile()
        {
            // GetTempFileName creates an empty file, so the path exists; the agreement link shows,
            // and the third-party link, with no file set, stays hidden.
            var file = Path.GetTempFileName();
            using var form = new AboutForm { QualeliaLicenseFile = file };
            form.Show();

            Assert.True(Find(form, "linkAgreement").Visible);
            Assert.False(Find(form, "linkLicenses").Visible);
            File.Delete(file);
        }

        [Fact]
        public void TextLicenceLinkOpensTheFileInRtfBox()
        {
            // The licence file gets a .txt name and known text, which the opened box must show.
            var file = Path.ChangeExtension(Path.GetTempFileName(), ".txt");
            File.WriteAllText(file, "Licence terms");
            using var form = new AboutForm { ThirdPartyLicensesFile = file };
            form.Show();
            var link = (LinkLabel)Find(form, "linkLicenses");
            string shown = null;
            // The invoke below blocks while the RtfBox is modal, so a timer ticking on the same
            // message loop finds the box, records its title and its RichTextBox text, then closes
            // it so the invoke returns.
            using var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.OfType<RtfBox>().SingleOrDefault();
                if (box == null)
                    return;
                timer.Stop();
                shown = box.Text + "|" + box.Controls.OfType<RichTextBox>().Single().Text;
                box.Close();
            };
            timer.Start();

            // What a click on the link raises; the RtfBox opens as a dialog until the timer closes it.
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });

            // The box's title is the link's text and its body is the file's text.
            Assert.Equal(link.Text + "|Licence terms", shown);
            File.Delete(file);
        }
    }
}
