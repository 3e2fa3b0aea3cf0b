/*
 * Turns a fraction into a color by linear interpolation between adjacent rows of an RGB table that
 * subclasses assign to _cols. Fractions at or below 0 take the first row and fractions at or above
 * 1 the last; each is transparent unless its fill preference is on.
 */
using System;
using System.Drawing;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
	public abstract class MotionMapPalette_ColorTable : MotionMapPalette
	{
		protected int[,] _cols;

		public MotionMapPalette_ColorTable(QUAVIREX_log logger, MotionMapCalculator mmc) : base(logger, mmc)
		{
		}

		protected int NumCols
		{
			get
			{
				if (_cols == null) return 0;
				return _cols.GetLength(0);
			}
		}

		public override Color FractToColor(float palFract, bool opaque=false)
		{
			if (float.IsNaN(palFract)) return Color.Black;  //Not sure why but zero length derived vectors can cause NaN values to get here.

			int indexLow, indexHi;
			float frac = 0.0f;
			int alpha = opaque ? 255 : _maxAlpha;

			if (palFract <= 0)
			{
				indexLow = indexHi = 0;
				if (!_fillBelow) alpha = 0;
			}
			else if (palFract >= 1.0f)
			{
				indexLow = indexHi = NumCols - 1;
				if (!_fillAbove) alpha = 0;
			}
			else
			{
				// Example with 21 rows: 0.525 scales to 10.5, so rows 10 and 11 are blended
				// halfway.
				palFract *= (float)(NumCols - 1);
				indexLow = (int)Math.Floor(palFract);
				indexHi = indexLow + 1;
				frac = palFract - indexLow;
			}

			// An unset or empty table makes the indexing throw, and the method then returns black.
			try
			{
				int col1 = (int)((float)(_cols[(indexHi), 0] - _cols[indexLow, 0]) * frac + (float)_cols[indexLow, 0]);
				int col2 = (int)((float)(_cols[(indexHi), 1] - _cols[indexLow, 1]) * frac + (float)_cols[indexLow, 1]);
				int col3 = (int)((float)(_cols[(indexHi), 2] - _cols[indexLow, 2]) * frac + (float)_cols[indexLow, 2]);
				Color ret = Color.FromArgb(alpha, col1, col2, col3);
				return ret;
			}
			catch (Exception exc)
			{
				string msg = exc.Message;
				return Color.Black;
			}
		}
	}
}
