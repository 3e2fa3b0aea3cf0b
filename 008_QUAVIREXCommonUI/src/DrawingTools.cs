using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Common.UI;

/// <summary>
/// Drawing helpers shared by the UI parts.
/// </summary>
public static class DrawingTools
{
	/// <summary>
	/// Lets the user pick an image file and loads it.
	/// </summary>
	/// <param name="owner">Form that owns the open-file dialog</param>
	/// <param name="image">The loaded image, or null when nothing was chosen</param>
	/// <param name="filePath">Full path of the chosen file, or null when nothing was chosen</param>
	/// <returns>true when an image was chosen and loaded</returns>
	public static bool SelectImage(Form owner, out Bitmap image, out string filePath)
	{
		image = null;
		filePath = null;
		using (OpenFileDialog dlg = new OpenFileDialog())
		{
			dlg.Title = "Select Image";
			dlg.Filter = "Image Files|*.bmp;*.jpg;*.jpeg;*.png;*.gif;*.tif;*.tiff|All Files|*.*";
			if (dlg.ShowDialog(owner) != DialogResult.OK)
			{
				return false;
			}
			filePath = dlg.FileName;
			image = new Bitmap(filePath);
		}
		return true;
	}
}
