/*
 * Adds a title band above a rendered image and generates numbered names that avoid a list of
 * existing ones. AddTitleToImage relies on the label font, brush and height properties, each of
 * which builds a new object or measurement on every access.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ModalAnalysis
{
	public static class SaveImageHelper
	{
		public static Font LabelFont
		{
			get
			{
				return new Font("Segoe UI", 11.25f);
			}
		}

		public static Brush LabelBrush
		{
			get
			{
				return new SolidBrush(Color.Black);
			}
		}

		/// <summary>
		/// Height of one line of LabelFont, measured on "X" without padding; the title band is one
		/// or two of these.
		/// </summary>
		public static int LabelHeight
		{
			get
			{
				Size proposedSize = new Size(Int32.MaxValue, Int32.MaxValue);
				System.Windows.Forms.TextFormatFlags noPadding = System.Windows.Forms.TextFormatFlags.NoPadding;
				return System.Windows.Forms.TextRenderer.MeasureText("X", LabelFont, proposedSize, noPadding).Height;
			}
		}

		public static Bitmap AddTitleToImage(Image image, string strProject, string strType)
		{
			string text = strProject + " - " + strType;
			int heightAdd = LabelHeight;
			int widthOfImage = image.Width;

			using (Graphics measureGraphics = Graphics.FromImage(image))
			{
				var sizeOfText = measureGraphics.MeasureString(text, LabelFont);
				int imageWidthInPixels = (int)Math.Ceiling(sizeOfText.Width);
				sizeOfText = measureGraphics.MeasureString(strProject + " -", LabelFont);
				int projectWidthInPixels = (int)Math.Ceiling(sizeOfText.Width);

				// When the title is wider than the image, it wraps after the dash onto two lines
				// and the band height doubles. The bitmap widens only if the project part alone
				// still doesn't fit: an image 200 px wide, a 260 px title and a 230 px project
				// part give width 200 + 30 + 2 = 232.
				if (imageWidthInPixels > image.Width)
				{
					if (projectWidthInPixels > image.Width)
					{
						widthOfImage += projectWidthInPixels - image.Width + 2;
					}
					heightAdd = LabelHeight * 2;
					text = strProject + " -\n " + strType;
				}
			}

			Bitmap bitmap = new Bitmap(widthOfImage, image.Height + heightAdd);
			using (SolidBrush textBrush = new SolidBrush(SystemColors.ControlLight))
			{
				using (Graphics imageGraphics = Graphics.FromImage(bitmap))
				{
					imageGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
					imageGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
					imageGraphics.FillRectangle(textBrush, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
					imageGraphics.DrawString(text, LabelFont, LabelBrush, 2.0f, 0.0f);
					imageGraphics.DrawImage(image, 0, heightAdd, image.Width, image.Height);
				}
			}
			return bitmap;
		}

		/// <summary>
		/// Returns baseName for index 1 or less, otherwise "baseName (index)", retrying with the
		/// next index while the name matches case-insensitively. For "Plot", index 1 and existing
		/// names "plot" and "Plot (2)", the result is "Plot (3)".
		/// </summary>
		public static string FindUniqueNameUnderParent(string baseName, int index, List<string> listNames)
		{
			string generatedName = baseName;
			if (index > 1)
			{
				generatedName = baseName + " (" + index + ")";
			}

			bool bDuplicate = false;
			foreach (string name in listNames)
			{
				if (generatedName.Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					bDuplicate = true;
					break;
				}
			}

			if (!bDuplicate)
			{
				return generatedName;
			}
			index += 1;
			return FindUniqueNameUnderParent(baseName, index, listNames);
		}
	}
}
