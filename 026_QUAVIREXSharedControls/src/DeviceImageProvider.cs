/*
 * Loads one PNG strip embedded in this assembly, once at construction, and cuts it into 100×100
 * pixel, 24-bit images that callers get through GetDeviceImages.
 */
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
    public class DeviceImageProvider
    {
        private ImageList _images_100 = null;

        #region Construction/Destruction

        public DeviceImageProvider()
        {
            
            _images_100 = new ImageList();
            _images_100.ColorDepth = ColorDepth.Depth24Bit;
            _images_100.ImageSize = new System.Drawing.Size(100, 100);
            Bitmap b = new Bitmap(GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.Images.deviceImages_100.png"));
            // AddStrip cuts the bitmap into consecutive 100-pixel-wide images, so the strip's
            // width sets the image count: a 500-pixel strip gives five images.
            _images_100.Images.AddStrip(b);
            
        }

        #endregion
    
        public ImageList GetDeviceImages()
        {
            return _images_100;
        }
    }
}
