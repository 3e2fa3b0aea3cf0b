/*
 * An image holder that disposes the old image when a new one is set.
 */
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
	public class SafeImage
	{
		protected Image img;

		public Image image {get{return img;} set {if (img!=null) {img.Dispose(); } img = value;}}
	}
}
