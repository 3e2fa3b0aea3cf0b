/*
 * Computes the ironbow palette from formulas rather than a table: each channel is a polynomial in
 * the fraction, clamped to 0..1 and scaled to 0..255. Fractions at or below 0 give black and
 * fractions at or above 1 give white, each transparent unless its fill preference is on.
 */
using System.Diagnostics;
using System.Drawing;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
	public class MotionMapPalette_Ironbow : MotionMapPalette
	{
		public MotionMapPalette_Ironbow(QUAVIREX_log logger, MotionMapCalculator mmc) : base(logger, mmc)
		{
		}

		public override string Name => "Ironbow";

		//-------------------------------------------------------------------------------
		public override Color FractToColor(float palFract, bool opaque = false)
		{
			if (float.IsNaN(palFract)) return Color.Black; //Not sure why but zero length derived vectors can cause NaN values to get here.

			int alpha = opaque ? 255 : _maxAlpha;
			if (palFract <= 0)
			{   // Go black
				if (!_fillBelow) alpha = 0;
				return Color.FromArgb(alpha, 0, 0, 0);
			}
			if (palFract >= 1.0f)
			{   // Go White
				if (!_fillAbove) alpha = 0;
				return Color.FromArgb(alpha, 255, 255, 255);
			}

			// Calculate linear ramps at different frequencies and amplitudes.
			double u = (double)palFract;
			double usq = u * u;
			double ucb = usq * u;
			double uqt = ucb * u;
			double upw5 = uqt * u;


			//Red
			double r;
			r = (1.3264 * ucb - 3.9046 * usq + 3.7119 * u - 0.1457);
			if (r < 0.0) r = 0.0;
			if (r > 1.0) r = 1.0;
			int ir = (int)(255.0 * r);

			//Green
			double g;
			// Green stays zero up to u = 0.2, so the low end is red only.
			if (u > 0.2)
			{
				g = (7.6765 * upw5 - 22.566 * uqt + 21.224 * ucb - 5.7573 * usq + 0.4398 * u - 0.0048);
			}
			else
			{
				g = 0.0;
			}
			if (g < 0.0) g = 0.0;
			if (g > 1.0) g = 1.0;
			int ig = (int)(255.0 * g);

			//Blue
			double b;
			// Blue follows one curve below 0.56 and another above 0.8, and is zero in between.
			if (u < 0.56)
			{
				b = (405.59 * upw5 - 591.38 * uqt + 313.61 * ucb - 80.204 * usq + 10.443 * u + 0.0315);
			}
			else if (u > 0.8)
			{
				b = (-136.06 * ucb + 378.77 * usq - 344.76 * u + 103.06);
			}
			else
			{
				b = 0.0;
			}
			if (b < 0.0) b = 0.0;
			if (b > 1.0) b = 1.0;
			// Truncation, not rounding, turns each clamped channel into an integer.
			int ib = (int)(255.0 * b);

			if (ir < 0 || ir > 255 || ig < 0 || ig > 255 || ib < 0 || ib > 255)
			{
				Trace.WriteLine("How is this possible?");
			}

			// Example: u = 0.5 gives red 229, green 65 and blue 29.
			return Color.FromArgb(alpha, ir, ig, ib);
		}
	}
}
