/*
 * Alert-style palette that shows most of the range as a gray ramp and colors only fractions above
 * 0.85, using a ten-row table that runs from black through reds and oranges to yellow. The
 * constructor points the inherited _cols field at this table, and FractToColor reads it with
 * linear interpolation. NaN gives transparent gray, fractions at or below 0 give white, and
 * fractions at or above 1 give the last table row. The white and last-row results become
 * transparent when the matching fill flag is off.
 */
using QUAVIREX.Common;
using System;

namespace QUAVIREX.Shared.Controls
{
    public class MotionMapPalette_OAlert_Uncal : MotionMapPalette_ColorTable_Uncal
    {
        /// <summary>
        /// Each row is an R, G, B triple in 0–255, listed from the lowest to the highest colored
        /// fraction.
        /// </summary>
        private int[,] _colsOAlert = new int[,]     { {0, 0, 0},        { 240,   1,   0 }, { 246,  26,   0 }, { 254,  50,   0 },
                                                    { 254,  90,   6 }, { 254, 132,  16 }, { 252, 167,  12 }, { 250, 202,   8 }, { 248, 236,   2 }, { 254, 254,   0 } };

        public MotionMapPalette_OAlert_Uncal(LorraRex.QUAVIREX_log logger, MotionMapCalculator_Uncal mmc)
            : base(logger, mmc)
        {
            this._cols = this._colsOAlert;
        }

        public override string Name
        {
            get { return "Alert"; }
        }

        protected override System.Drawing.Color FractToColor(float palFract, bool opaque = false)
        {
            if (float.IsNaN(palFract))
            { return System.Drawing.Color.FromArgb(0, System.Drawing.Color.Gray); }

            int i1;
            int i2;
            float frac = 0.0f;
            float lowColorLimit = 0.85f;

            int maxAlpha = opaque ? 255 : this._maxAlpha;

            if (palFract <= 0.0f)
            {
                if (!this._fillBelow)
                { maxAlpha = 0; }
                return System.Drawing.Color.FromArgb(maxAlpha, System.Drawing.Color.White);
            }

            // Up to 0.85 the gray level is 255 × (1 − fraction), so 0.5 gives 127 and 0.85 gives
            // 38, darkening toward the colored band.
            if (palFract <= lowColorLimit)
            {
                frac = palFract / lowColorLimit;
                int gray = (int)(255.0 * (1.0 - palFract));
                if (gray > 255) { gray = 255; }
                if (gray < 0) { gray = 0; }
                return System.Drawing.Color.FromArgb(maxAlpha, gray, gray, gray);
            }
            if (palFract >= 1.0f)
            {
                if (!this._fillAbove)
                { maxAlpha = 0; }
                return System.Drawing.Color.FromArgb(maxAlpha, this._cols[this.NumCols - 1, 0], this._cols[this.NumCols - 1, 1], this._cols[this.NumCols - 1, 2]);
            }

            // Rescales 0.85–1 onto 0 to NumCols − 1; for example, 0.925 becomes 0.5 before
            // scaling. The integer part of the result picks the lower row, and the remainder
            // weights the blend toward the next row.
            palFract = (palFract - lowColorLimit) / (1.0f - lowColorLimit);
            palFract *= this.NumCols - 1;
            i1 = (int)Math.Floor((double)palFract);
            i2 = i1 + 1;
            frac = palFract - i1;
            try
            {
                int R = (int)(((this._cols[i2, 0]) - (this._cols[i1, 0])) * frac + this._cols[i1, 0]);
                int G = (int)(((this._cols[i2, 1]) - (this._cols[i1, 1])) * frac + this._cols[i1, 1]);
                int B = (int)(((this._cols[i2, 2]) - (this._cols[i1, 2])) * frac + this._cols[i1, 2]);

                return System.Drawing.Color.FromArgb(maxAlpha, R, G, B);
            }
            catch (Exception ex)
            {
                string emsg = ex.Message;
                return System.Drawing.Color.Black;
            }
        }
    }
}
