/*
 * Maps motion-map values to ARGB colors and draws 100-step palette bars for a slider.
 * SetRenderParameters copies the absolute, percentage and magnitude ranges and the threshold from
 * a MotionMapThresholdContainer into fields, along with the fill and opacity preferences.
 * ValueToColor and PctToColor then turn a value into a fraction against those fields, where 0 and
 * 1 mark the ends of the range, and pass it to the subclass's FractToColor. The bar methods reload
 * the fill and opacity preferences themselves and map slider positions straight to fractions, so
 * they do not depend on SetRenderParameters having run.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
	public abstract class MotionMapPalette
	{
		protected QUAVIREX_log _logger;
		protected MotionMapCalculator _mmc;
		protected float _minVal;
		protected float _maxVal = 100.0f;
		/// <summary>
		/// Alpha for colors not requested as opaque; SetRenderParameters and each bar method reload
		/// it from the Opacity preference.
		/// </summary>
		protected int _maxAlpha = 255;
		/// <summary>
		/// When false, the subclasses' FractToColor gives alpha 0 to fractions at or below 0;
		/// _fillAbove does the same for fractions at or above 1.
		/// </summary>
		protected bool _fillBelow;
		protected bool _fillAbove;
		protected float _minPctVal;
		protected float _maxPctVal = 100.0f;
		protected float _tholdVal = 100.0f;
		protected float _minAmpl;
		protected float _maxAmpl;

		public MotionMapPalette(QUAVIREX_log logger, MotionMapCalculator mmc)
		{
			_logger = logger;
			_mmc = mmc;
		}

		public abstract string Name { get; }

		public abstract Color FractToColor(float palFract, bool opaque=false);

		public virtual bool IsThreshold => false;

		//-------------------------------------------------------------------------------
		public bool SetRenderParameters(MotionMapThresholdContainer mmtc)
		{
			// Each step returns false at the first container call that fails. Fields written by
			// earlier calls keep their new values, and the fill flags and opacity below stay
			// unchanged.
			if (!mmtc.GetAbsoluteRange(out _minAmpl, out _maxAmpl)) return false;	//Get the amplitude full range

			// Ensures the current PctLimits are valid.
			if (!mmtc.SetThresholdPctLimits(_mmc.Preferences.LowLimit, _mmc.Preferences.HighLimit)) return false;

			// The percentage range is read back from the container after the preference limits are
			// set on it, instead of being copied from the preferences directly.
			if (!mmtc.GetThresholdPctLimits(out _minPctVal, out _maxPctVal)) return false;
			if (!mmtc.GetMagnitudeRange(out _minVal, out _maxVal)) return false;
			if (!mmtc.GetMagnitudeThreshold(out _tholdVal)) return false;

			_fillBelow = _mmc.Preferences.FillBelow;
			_fillAbove = _mmc.Preferences.FillAbove;

			_maxAlpha = _mmc.Preferences.Opacity;
			return true;
		}

		public virtual Color ValueToColor(float val)
		{
			// Calculate the fractional input value between min and max
			float palFract = (float)((val - _minVal) / (_maxVal - _minVal));

			// Example: with range 10..50, val 30 gives 0.5. If _maxVal equals _minVal, the float
			// division gives NaN at the minimum and ±infinity elsewhere, which the subclasses
			// treat as NaN or as out of range.
			return FractToColor(palFract);
		}

		public virtual Color PctToColor(float pct, bool opaque=false)
		{
			// Calculate the fractional input value between min and max
			float palFract = (float)((pct - _minPctVal) / (_maxPctVal - _minPctVal));

			// Same normalization against the percentage limits: with limits 20..80, pct 50 gives
			// 0.5.
			return FractToColor(palFract, opaque);
		}

		public virtual Bitmap GetHorizontalBarBitmap(PaletteSlider slider)
		{
			// The slider must span 0..100 because each of the 100 pixel columns stands for one
			// slider unit.
			if (slider.Minimum != 0 || slider.Maximum != 100) throw new Exception("MotionMapPalette.GetHorizontalBarBitmap - Unexpected PaletteSlider limits");

			if (slider.SliderValueLow > slider.SliderValueHigh) throw new Exception("MotionMapPalette.GetHorizontalBarBitmap - Unexpected PaletteSlider values");

			_fillBelow = _mmc.Preferences.FillBelow;
			_fillAbove = _mmc.Preferences.FillAbove;

			_maxAlpha = _mmc.Preferences.Opacity;

			int h = 2;
			int w = 100;
			// The array is indexed [row, column], which matches the bitmap's row-by-row pixel
			// layout.
			int[,] Argb32bitsAry = new int[h, w];

			// When (lowVal <= val <= highVal) it's purely a function of the palette
			float lowVal = slider.SliderValueLow;
			float highVal = slider.SliderValueHigh;

			for (int x = 0; x < w; x++)
			{
				float val = -1.0f;
				float sliderVal = (float)x;
				// Columns below the low handle get fraction 0 and columns above the high handle
				// get 1, so the fill preferences decide whether they show. Example: low 20, high
				// 60, column 40 gives 0.5. If low equals high, the column at that value gives 0/0,
				// which is NaN.
				if (sliderVal < lowVal) val = 0.0f;
				else if (sliderVal > highVal) val = 1.0f;
				else val = (sliderVal - lowVal) / (highVal - lowVal);

				// Opaque so the bar shows full-strength colors, though a fill rule can still make
				// its ends transparent.
				Color col = FractToColor(val, true);

				for (int y = 0; y < h; y++)
				{
					Argb32bitsAry[y, x] = col.ToArgb();
				}
			}

			GCHandle handle = GCHandle.Alloc(Argb32bitsAry, GCHandleType.Pinned);
			IntPtr ptr = handle.AddrOfPinnedObject();
			// The pinned array serves as the pixel buffer. Stride is 4 bytes per int pixel times
			// the width, and Color.ToArgb's integer layout matches Format32bppArgb on
			// little-endian machines.
			Bitmap bitm1 = new Bitmap(w, h, 4 * w, PixelFormat.Format32bppArgb, ptr);
			// Copying into a bitmap with its own pixel memory lets the handle be freed while the
			// returned bitmap stays valid.
			Bitmap bitm2 = new Bitmap(bitm1);
			handle.Free();
			return bitm2;
		}

		public virtual Bitmap GetVerticalBarBitmap(PaletteSlider slider)
		{
			if (slider.Minimum != 0 || slider.Maximum != 100) throw new Exception("MotionMapPalette.GetVerticalBarBitmap - Unexpected PaletteSlider limits");

			if (slider.SliderValueLow > slider.SliderValueHigh) throw new Exception("MotionMapPalette.GetHorizontalBarBitmap - Unexpected PaletteSlider values");

			_fillBelow = _mmc.Preferences.FillBelow;
			_fillAbove = _mmc.Preferences.FillAbove;

			_maxAlpha = _mmc.Preferences.Opacity;

			int h = 100;
			int w = 2;
			int[,] Argb32bitsAry = new int[h, w];

			// When (lowVal <= val <= highVal) it's purely a function of the palette
			float lowVal = slider.SliderValueLow;
			float highVal = slider.SliderValueHigh;

			for (int y = 0; y < h; y++)
			{
				float val = -1.0f;
				// Row y = 0 is the top and stands for slider value 100, so high values sit at the
				// top; the bottom row is value 1, and value 0 is never drawn.
				float sliderVal = 100 - y;
				if (sliderVal < lowVal) val = 0.0f;
				else if (sliderVal > highVal) val = 1.0f;
				else val = (sliderVal - lowVal) / (highVal - lowVal);

				Color col = FractToColor(val, true);

				for (int x = 0; x < w; x++)
				{
					Argb32bitsAry[y, x] = col.ToArgb();
				}
			}

			GCHandle handle = GCHandle.Alloc(Argb32bitsAry, GCHandleType.Pinned);
			IntPtr ptr = handle.AddrOfPinnedObject();
			Bitmap bitm1 = new Bitmap(w, h, 4 * w, PixelFormat.Format32bppArgb, ptr);
			Bitmap bitm2 = new Bitmap(bitm1);
			handle.Free();
			return bitm2;
		}

	}
}
