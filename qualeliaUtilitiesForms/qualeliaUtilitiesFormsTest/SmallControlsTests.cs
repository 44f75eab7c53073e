/*
 * Checks several small helpers in a few lines each: value clamping, aligning input boxes after
 * their labels, image scaling, a label that refuses auto-size, and icon sizes.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace qualelia.Utilities.Forms.Test
{
    public class SmallControlsTests
    {
        [Fact]
        public void NumericUpDownClampsAlignControlsKeepsRightEdgesAndPathLabelKeepsItsWidth()
        {
            using var upDown = new ExtendedNumericUpDown { Minimum = 0, Maximum = 100 };
            // Values outside 0 to 100 are clamped to the nearest bound, including fractional ones.
            upDown.SetValue(150);
            Assert.Equal(100, upDown.Value);
            upDown.SetValue(-2.5);
            Assert.Equal(0, upDown.Value);
            Assert.Equal(42, upDown.LimitValue(42));

            var labels = new Control[] { new Label { Left = 10, Width = 60 }, new Label { Left = 10, Width = 100 } };
            var box = new TextBox { Left = 100, Width = 80 };
            ControlHelper.AlignControls(labels, new Control[] { box });
            // The box's right edge stays at 180 while its left moves to 120, so its width shrinks
            // from 80 to 60.
            Assert.Equal((120, 60), (box.Left, box.Width));

            using var image = ImageScaling.ScaleImage(new Bitmap(16, 16), new Size(40, 20));
            // The result has the target size exactly, even though 40 by 20 has a different aspect
            // ratio than 16 by 16.
            Assert.Equal(new Size(40, 20), image.Size);

            using var pathLabel = new PathLabel { AutoSize = true };
            Assert.False(pathLabel.AutoSize);
        }

        [Fact]
        public void IconsComeAtTheAskedSize()
        {
            using var small = Icons.SystemTray.Images.QualeliaDavis(16);
            using var large = Icons.SystemTray.Images.QualeliaDavis(MiraToStandardResolutions.Size48);
            using var unscaled = Icons.Gui.Standard.Images.Error(12, MiraToScalingModes.NoScaling);

            Assert.Equal(new Size(16, 16), small.Size);
            Assert.Equal(new Size(48, 48), large.Size);
            // NoScaling still gives the 12 by 12 that was asked for.
            Assert.Equal(new Size(12, 12), unscaled.Size);
        }
    }
}
