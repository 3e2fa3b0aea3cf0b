/*
 * Two-tone palette that shows red at or above a cutoff and fully transparent gray below it, and
 * reports IsThreshold as true. ValueToColor compares raw values against the magnitude threshold
 * that SetRenderParameters loads. PctToColor compares percentages against the upper percentage
 * limit. Both overrides bypass the base fraction math, so FractToColor just returns transparent
 * gray.
 */
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public class MotionMapPalette_Threshold_Uncal : MotionMapPalette_Uncal
    {
        public MotionMapPalette_Threshold_Uncal(LorraRex.QUAVIREX_log logger, MotionMapCalculator_Uncal mmc)
            : base(logger, mmc)
        {
        }

        public override string Name
        {
            get { return "Threshold"; }
        }

        public override bool IsThreshold
        {
            get { return true; }
        }

        protected override System.Drawing.Color FractToColor(float palFract, bool opaque = false)
        {
            return System.Drawing.Color.FromArgb(0, System.Drawing.Color.Gray);
        }

        public override System.Drawing.Color ValueToColor(float val)
        {
            int maxAlpha = this._maxAlpha;

            if (val < this._tholdVal)
            { return System.Drawing.Color.FromArgb(0, System.Drawing.Color.Gray); }
            return System.Drawing.Color.FromArgb(maxAlpha, System.Drawing.Color.Red);
        }

        public override System.Drawing.Color PctToColor(float pct, bool opaque = false)
        {
            int maxAlpha = opaque ? 255 : this._maxAlpha;

            // Example: with the upper percentage limit at 80, 79.9 is hidden and 80 shows red.
            if (pct < this._maxPctVal)
            { return System.Drawing.Color.FromArgb(0, System.Drawing.Color.Gray); }
            return System.Drawing.Color.FromArgb(maxAlpha, System.Drawing.Color.Red);
        }
    }
}
