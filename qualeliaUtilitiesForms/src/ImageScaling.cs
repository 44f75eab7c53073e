/*
 * Redraws an image stretched to a target size into a new 32-bit ARGB bitmap, ignoring aspect
 * ratio; the caller owns the result and disposes it.
 */
#nullable enable
using System.Drawing;

namespace qualelia.Utilities.Forms
{
    public static class ImageScaling
    {
        public static Image ScaleImage(Image image, Size targetSize)
        {
            var newImage = new Bitmap(targetSize.Width, targetSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics gr = Graphics.FromImage(newImage))
            {
                gr.DrawImage(image, 0, 0, newImage.Width, newImage.Height);
                return newImage; // resized
            }
        }
    }
}
