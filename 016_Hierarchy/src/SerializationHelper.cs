/*
 * Converts bitmaps to and from PNG byte arrays for database blobs. The Small size halves the image
 * first. It also rebuilds a standalone Bitmap from stored bytes.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace Hierarchy
{
	public class SerializationHelper
	{
		public static byte[] BitmapToByteArray(Bitmap bmpIn, enImageSize imgSize)
		{
			using (var ms = new System.IO.MemoryStream())
			{
				if (imgSize != enImageSize.Small)
					bmpIn.Save(ms, ImageFormat.Png);
				else
				{
					// Integer division halves each side, so a 641x480 image is stored as 320x240.
					var bmp = new Bitmap(bmpIn, new Size(bmpIn.Width / 2, bmpIn.Height / 2));
					bmp.Save(ms, ImageFormat.Png);
				}
				return ms.ToArray();
			}
		}
		public static Bitmap ByteArrayToImage(byte[] byteArrayIn)
		{
			using (var ms = new System.IO.MemoryStream(byteArrayIn))
			{
				// Image.FromStream needs its stream open for the image's lifetime, so the pixels
				// are copied into a new Bitmap that stays usable after the stream is disposed.
				var returnImage = Image.FromStream(ms);
				return new Bitmap(returnImage);
			}
		}
	}
}
