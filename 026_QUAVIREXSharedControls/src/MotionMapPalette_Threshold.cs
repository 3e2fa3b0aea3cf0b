/*
 * Two-state palette: values at or above the magnitude threshold are red at the configured opacity,
 * and all other values are fully transparent. ValueToColor compares against _tholdVal, which keeps
 * its default of 100 until SetRenderParameters reads the container's threshold, and it ignores the
 * fill preferences. FractToColor always returns transparent and PctToColor always returns red. The
 * bar methods draw transparent below the slider's low value and red from it upward; the high value
 * plays no part in the colors.
 */
using System;
using System.Drawing;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
	public class MotionMapPalette_Threshold : MotionMapPalette
	{
		public MotionMapPalette_Threshold(QUAVIREX_log logger, MotionMapCalculator mmc) : base(logger, mmc)
		{
		}

		public override string Name => "Threshold";

		/// <summary>
		/// Only this palette returns true here; the base class and the other subclasses report
		/// false.
		/// </summary>
		public override bool IsThreshold => true;

		public override Color FractToColor(float palFract, bool opaque = false)
		{
			return Color.FromArgb(0, Color.Gray);   // Transparent
		}

		public override Color ValueToColor(float val)
		{
			int alpha = _maxAlpha;
			// Example: with a threshold of 40, a value of 39.9 is transparent and 40 is red.
			if (val < _tholdVal) return Color.FromArgb(0, Color.Gray);   // Transparent
			else return Color.FromArgb(alpha, Color.Red);   // Red
		}

		public override Color PctToColor(float pct, bool opaque = false)
		{
			// The percentage itself is not compared with anything, so every input is red.
			int alpha = opaque ? 255 : _maxAlpha;
			return Color.FromArgb(alpha, Color.Red);
		}

		public override Bitmap GetHorizontalBarBitmap(PaletteSlider slider)
		{
			if (slider.Minimum != 0 || slider.Maximum != 100) throw new Exception("MotionMapPalette.GetHorizontalBarBitmap - Unexpected PaletteSlider limits");

			if (slider.SliderValueLow > slider.SliderValueHigh) throw new Exception("MotionMapPalette.GetHorizontalBarBitmap - Unexpected PaletteSlider values");

			_fillBelow = _mmc.Preferences.FillBelow;
			_fillAbove = _mmc.Preferences.FillAbove;

			_maxAlpha = _mmc.Preferences.Opacity;

			int h = 2;
			int w = 100;
			int[,] Argb32bitsAry = new int[h, w];

			// Below the low slider value it's transparent, otherwise red
			float lowVal = slider.SliderValueLow;

			for (int x = 0; x < w; x++)
			{
				// Example: with low 25, columns 0..24 are transparent and 25..99 red. The red uses
				// the opacity preference rather than full alpha.
				Color col = x < lowVal ? Color.FromArgb(0, Color.Gray) : Color.FromArgb(_maxAlpha, Color.Red);

				for (int y = 0; y < h; y++)
				{
					Argb32bitsAry[y, x] = col.ToArgb();
				}
			}

			System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(Argb32bitsAry, System.Runtime.InteropServices.GCHandleType.Pinned);
			IntPtr ptr = handle.AddrOfPinnedObject();
			Bitmap bitm1 = new Bitmap(w, h, 4 * w, System.Drawing.Imaging.PixelFormat.Format32bppArgb, ptr);
			Bitmap copy = new Bitmap(bitm1);
			handle.Free();
			return copy;
		}

		public override Bitmap GetVerticalBarBitmap(PaletteSlider slider)
		{
			if (slider.Minimum != 0 || slider.Maximum != 100) throw new Exception("MotionMapPalette.GetVerticalBarBitmap - Unexpected PaletteSlider limits");

			_maxAlpha = _mmc.Preferences.Opacity;

			int h = 100;
			int w = 2;
			int[,] Argb32bitsAry = new int[h, w];

			// Below the low slider value it's transparent, otherwise red
			float lowVal = slider.SliderValueLow;

			for (int y = 0; y < h; y++)
			{
				// Row y stands for 100 − y, so with low 25, rows 0..75 (values 100..25) are red
				// and rows 76..99 are transparent.
				Color col = 100 - y < lowVal ? Color.FromArgb(0, Color.Gray) : Color.FromArgb(_maxAlpha, Color.Red);

				for (int x = 0; x < w; x++)
				{
					Argb32bitsAry[y, x] = col.ToArgb();
				}
			}

			System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(Argb32bitsAry, System.Runtime.InteropServices.GCHandleType.Pinned);
			IntPtr ptr = handle.AddrOfPinnedObject();
			Bitmap bitm1 = new Bitmap(w, h, 4 * w, System.Drawing.Imaging.PixelFormat.Format32bppArgb, ptr);
			// As in the base class, the bitmap backed by the pinned array is copied before the
			// handle is freed, so the returned copy owns its pixels.
			Bitmap copy = new Bitmap(bitm1);
			handle.Free();
			return copy;
		}
	}
}
