/*
 * Builds overlay bitmaps that mark saturated or underexposed pixels of an image, and draws such an
 * overlay onto a graphics surface. Each Evaluate method makes two passes with a GDI+ color key.
 * The first pass draws the input over a solid fill with pixels in a level range keyed out, so the
 * fill shows through them. The second pass draws that result onto a transparent bitmap, keying out
 * everything except the marker color. The returned bitmap is new and the same size as the input.
 */
namespace QUAVIREX.Shared.Controls
{
    using System.Drawing;
    using System.Drawing.Imaging;

    public class SaturationHelper
    {
        public static Bitmap EvaluateSaturation(Bitmap inputImage, int level = 0xff)
        {
            int width = inputImage.Width;
            int height = inputImage.Height;
            Rectangle destRect = new Rectangle(0, 0, width, height);
            Color color = System.Drawing.Color.FromArgb(level, level, level);
            Color white = System.Drawing.Color.FromArgb(0xff, 0xff, 0xff);
            ImageAttributes imageAttributes = new ImageAttributes();
            // Input pixels whose red, green and blue all lie between the two colors become
            // transparent. With level 250, a pixel of (252, 251, 255) lets the red fill through,
            // while (100, 120, 90) is drawn unchanged.
            imageAttributes.SetColorKey(color, white);
            Bitmap image = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(System.Drawing.Color.Red);
                graphics.DrawImage(inputImage, destRect, 0, 0, width, height, GraphicsUnit.Pixel, imageAttributes);
            }
            Color transparent = System.Drawing.Color.FromArgb(0, 0, 0);
            // Keys out every pixel whose red is 0 to 254, leaving only those with red 255: the red
            // marks and any input pixel that already had full red.
            Color color2 = System.Drawing.Color.FromArgb(0xfe, 0xff, 0xff);
            ImageAttributes imageAttributes2 = new ImageAttributes();
            imageAttributes2.SetColorKey(transparent, color2);
            Bitmap image2 = new Bitmap(image.Width, image.Height);
            using (Graphics graphics2 = Graphics.FromImage(image2))
            {
                graphics2.Clear(System.Drawing.Color.Transparent);
                graphics2.DrawImage(image, destRect, 0, 0, width, height, GraphicsUnit.Pixel, imageAttributes2);
            }
            return image2;
        }

        public static Bitmap EvaluateUnderExposure(Bitmap inputImage, int level = 7)
        {
            int width = inputImage.Width;
            int height = inputImage.Height;
            Rectangle destRect = new Rectangle(0, 0, width, height);
            Color color = System.Drawing.Color.FromArgb(0, 0, 0);
            // Pixels with every channel at or below level become transparent and show the blue
            // fill. With level 7, a pixel of (5, 3, 6) turns blue, while (8, 2, 2) is drawn
            // unchanged.
            Color color2 = System.Drawing.Color.FromArgb(level, level, level);
            ImageAttributes imageAttributes = new ImageAttributes();
            imageAttributes.SetColorKey(color, color2);
            Bitmap image = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(System.Drawing.Color.Blue);
                graphics.DrawImage(inputImage, destRect, 0, 0, width, height, GraphicsUnit.Pixel, imageAttributes);
            }
            Color transparent = System.Drawing.Color.FromArgb(1, 0, 0);
            // The range starts at red 1, so only pixels whose red is 0 survive: the blue fill, but
            // not white or other bright pixels.
            Color color4 = System.Drawing.Color.FromArgb(0xff, 0xff, 0xff);
            ImageAttributes imageAttributes2 = new ImageAttributes();
            imageAttributes2.SetColorKey(transparent, color4);
            Bitmap image2 = new Bitmap(image.Width, image.Height);
            using (Graphics graphics2 = Graphics.FromImage(image2))
            {
                graphics2.Clear(System.Drawing.Color.Transparent);
                graphics2.DrawImage(image, destRect, 0, 0, width, height, GraphicsUnit.Pixel, imageAttributes2);
            }
            return image2;
        }

        /// <summary>
        /// Draws the srcRect part of the overlay into dstRect, scaling when the two sizes differ. A
        /// null overlay draws nothing.
        /// </summary>
        public static void ApplySaturation(Graphics gr, Rectangle srcRect, Rectangle dstRect, Bitmap saturationOverlay)
        {
            if (saturationOverlay != null)
            {
                gr.DrawImage(saturationOverlay, dstRect, srcRect, GraphicsUnit.Pixel);
            }
        }
    }
}
