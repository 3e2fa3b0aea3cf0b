/*
 * Maps a fraction in two stages. Up to 0.85 it returns a gray level that darkens as the fraction
 * rises. Above that it rescales the remainder onto a 10-row table and interpolates between rows
 * the same way the color-table base class does. Fractions at or below 0 give white and fractions
 * at or above 1 the last row, with the fill preferences deciding transparency. NaN gives
 * transparent gray instead of black.
 */
using System;
using System.Drawing;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
	// Alert palette: white-to-gray ramp over the lower range, then a black-red-yellow color table in the upper range.
	public class MotionMapPalette_OAlert : MotionMapPalette_ColorTable
	{
		int[,] _colsOAlert = new int[,]
		{
			{0,0,0},            //Black
			{240,1,0},          //Red
			{246,26,0},
			{254,50,0},						
			{254,90,6},
			{254,132,16},
			{252,167,12},
			{250,202,8},
			{248,236,2},						
			{254,254,0},        //Yellow
		};

		public MotionMapPalette_OAlert(QUAVIREX_log logger, MotionMapCalculator mmc) : base(logger, mmc)
		{
			// Assigning the table lets NumCols report its 10 rows.
			_cols = _colsOAlert;
		}

		public override string Name => "Alert";


		//-------------------------------------------------------------------------------
		public override Color FractToColor(float palFract, bool opaque = false)
		{
			if (float.IsNaN(palFract)) return Color.FromArgb(0,Color.Gray);  //Not sure why but zero length derived vectors can cause NaN values to get here.

			int indexLow, indexHi;
			float frac = 0;
			float bkgFrac = 0.85f;
			int alpha = opaque ? 255 : _maxAlpha;

			// Palette on bottom
			if (palFract <= 0)
			{
				if (!_fillBelow) alpha = 0;
				return Color.FromArgb(alpha, Color.White);
			}
			if (palFract <= bkgFrac)
			{
				frac = palFract / bkgFrac;
				// c = 255 × (1 − palFract), so the gray runs from near white for tiny fractions
				// down to 38 at 0.85. Just above 0.85 the table begins at black.
				int c = (int)(255d * (1.0 - palFract));
				if (c > 255) c = 255;
				if (c < 0) c = 0;
				return Color.FromArgb(alpha, c, c, c);
			}

			if (palFract >= 1.0f)
			{
				indexLow = indexHi = NumCols - 1;
				if (!_fillAbove) alpha = 0;
			}
			else
			{
				// The top 15% is stretched to 0..1 and then to 0..9. A fraction of about 0.925
				// lands near 4.5, giving roughly (254, 111, 11) between rows 4 and 5.
				palFract = (palFract - bkgFrac) / (1.0f - bkgFrac);
				palFract *= (float)(NumCols - 1);
				indexLow = (int)Math.Floor(palFract);
				indexHi = indexLow + 1;
				frac = palFract - indexLow;
			}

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
