/*
 * Maps a palette fraction, which the base class computes from a value or a percentage, to an
 * Ironbow-style color built from one polynomial per channel. NaN gives fully transparent gray.
 * Fractions at or below 0 give black and fractions at or above 1 give white, and each of these two
 * turns fully transparent when its fill flag is off. Between the ends, each channel's polynomial
 * is clamped to 0–1 and scaled to 0–255. Alpha is the configured opacity unless the caller asks
 * for opaque.
 */
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public class MotionMapPalette_Ironbow_Uncal : MotionMapPalette_Uncal
    {
        public MotionMapPalette_Ironbow_Uncal(LorraRex.QUAVIREX_log logger, MotionMapCalculator_Uncal mmc)
            : base(logger, mmc)
        {
        }

        public override string Name
        {
            get { return "Ironbow"; }
        }

        protected override System.Drawing.Color FractToColor(float palFract, bool opaque = false)
        {
            if (float.IsNaN(palFract))
            { return System.Drawing.Color.FromArgb(0, System.Drawing.Color.Gray); }

            int R;
            int G;
            int B;

            double r;
            double g;
            double b;

            int maxAlpha = opaque ? 255 : this._maxAlpha;

            if (palFract <= 0.0f)
            {
                if (!this._fillBelow)
                { maxAlpha = 0; }
                return System.Drawing.Color.FromArgb(maxAlpha, 0, 0, 0);
            }

            if (palFract >= 1.0f)
            {
                if (!this._fillAbove)
                { maxAlpha = 0; }
                return System.Drawing.Color.FromArgb(maxAlpha, 255, 255, 255);
            }

            double x = (double)palFract;
            double y1 = x * x;
            double y2 = y1 * x;
            double y3 = y2 * x;
            double y4 = y3 * x;

            // Example: at x = 0.5, r = 0.1658 − 0.9762 + 1.8560 − 0.1457 ≈ 0.900, so R = (int)(255
            // × 0.900) = 229.
            r = 1.3264 * y2 - 3.9046 * y1 + 3.7119 * x - 0.1457;
            if (r < 0) { r = 0.0; }
            if (r > 1) { r = 1.0; }
            R = (int)(255.0 * r);

            // Green stays zero up to x = 0.2. Blue uses one curve below 0.56, another above 0.8,
            // and zero in between.
            if (x > 0.2)
            { g = 7.6765 * y4 - 22.566 * y3 + 21.224 * y2 - 5.7573 * y1 + 0.4398 * x - 0.0048; }
            else
            { g = 0; }
            if (g < 0) { g = 0.0; }
            if (g > 1) { g = 1.0; }
            G = (int)(255.0 * g);

            if (x < 0.56)
            { b = 405.59 * y4 - 591.38 * y3 + 313.61 * y2 - 80.204 * y1 + 10.443 * x + 0.0315; }
            else if (x > 0.8)
            { b = -136.06 * y2 + 378.77 * y1 - 344.76 * x + 103.06; }
            else
            { b = 0; }
            if (b < 0) { b = 0.0; }
            if (b > 1) { b = 1.0; }
            B = (int)(255.0 * b);

            if (R < 0 || R > 255 || G < 0 || G > 255 || B < 0 || B > 255)
            {
                System.Diagnostics.Trace.WriteLine("How is this possible?");
            }

            return System.Drawing.Color.FromArgb(maxAlpha, R, G, B);
        }
    }
}
