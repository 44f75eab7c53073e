/*
 * Reads a PNG that is embedded as a resource, copies it into a standalone Bitmap and closes the
 * stream. It then returns the image at a square size or as an icon. Every call loads the resource
 * anew, and an unknown name throws ArgumentException.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using qualelia.Utilities.Forms;

namespace qualelia
{
    /// <summary>
    /// Loads the icons embedded as qualelia.Images.&lt;name&gt;.png and returns them at the asked size.
    /// </summary>
    internal static class AssemblyStreamHelper
    {
        public static Image GetSystemTrayImage(string name, int size, MiraToScalingModes scalingMode) => GetImage(name, size, scalingMode);

        public static Image GetGuiImage(string name, int size, MiraToScalingModes scalingMode) => GetImage(name, size, scalingMode);

        public static Icon GetGuiIcon(string name)
        {
            // The icon handle is its own object, so disposing the bitmap leaves the icon usable.
            using (var image = Load(name))
                return Icon.FromHandle(image.GetHicon());
        }

        private static Image GetImage(string name, int size, MiraToScalingModes scalingMode)
        {
            using (var image = Load(name))
            {
                if (scalingMode != MiraToScalingModes.NoScaling)
                    return ImageScaling.ScaleImage(image, new Size(size, size));

                // Without scaling, the image is centred on a transparent square: a 16-pixel image
                // on a 24-pixel canvas is drawn at (4,4), and a larger image is cropped evenly on
                // each side.
                var canvas = new Bitmap(size, size, PixelFormat.Format32bppArgb);
                using (var graphics = Graphics.FromImage(canvas))
                    graphics.DrawImageUnscaled(image, (size - image.Width) / 2, (size - image.Height) / 2);
                return canvas;
            }
        }

        private static Bitmap Load(string name)
        {
            using (var stream = typeof(AssemblyStreamHelper).Assembly.GetManifestResourceStream("qualelia.Images." + name + ".png"))
            {
                if (stream == null)
                    throw new ArgumentException("No embedded image named " + name, nameof(name));
                // The image keeps reading its stream, so it is copied before the stream closes.
                using (var image = Image.FromStream(stream))
                    return new Bitmap(image);
            }
        }
    }
}
