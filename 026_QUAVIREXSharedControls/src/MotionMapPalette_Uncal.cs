/*
 * Abstract base for motion-map palettes. SetRenderParameters loads value and percentage ranges,
 * the magnitude threshold, fill flags and opacity from a threshold container and the calculator's
 * preferences. ValueToColor and PctToColor then normalize their input against those ranges and
 * pass the fraction to the subclass's FractToColor. Until SetRenderParameters succeeds, the field
 * defaults below are used, for example a 0–100 magnitude range and full opacity.
 */
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public abstract class MotionMapPalette_Uncal
    {
        protected LorraRex.QUAVIREX_log _logger;

        protected MotionMapCalculator_Uncal _mmc;

        protected float _maxVal = 100;
        protected int _maxAlpha = 255;
        protected float _minVal;
        protected bool _fillBelow;
        protected bool _fillAbove;
        protected float _maxPctVal = 100;
        protected float _minPctVal;
        protected float _tholdVal = 100;
        protected float _minAmpl;
        protected float _maxAmpl;

        public MotionMapPalette_Uncal(LorraRex.QUAVIREX_log logger, MotionMapCalculator_Uncal mmc)
        {
            this._logger = logger;
            this._mmc = mmc;
        }

        public abstract string Name { get; }

        public virtual bool IsThreshold
        {
            get { return false; }
        }

        public bool SetRenderParameters(MotionMapThresholdContainer_Uncal mmtc)
        {
            // Returns false at the first container call that fails; fields filled by earlier calls
            // keep their new values.
            if (!mmtc.GetAbsoluteRange(out this._minAmpl, out this._maxAmpl))
            { return false; }

            // Pushes the preference percentage limits into the container first, then reads the
            // percentage limits back from it.
            if (!mmtc.SetThresholdPctLimits(this._mmc.Preferences.LowLimit, this._mmc.Preferences.HighLimit))
            { return false; }
            if (!mmtc.GetThresholdPctLimits(out this._minPctVal, out this._maxPctVal))
            { return false; }

            if (!mmtc.GetMagnitudeRange(out this._minVal, out this._maxVal))
            { return false; }

            if (!mmtc.GetMagnitudeThreshold(out this._tholdVal))
            { return false; }

            this._fillBelow = this._mmc.Preferences.FillBelow;
            this._fillAbove = this._mmc.Preferences.FillAbove;
            this._maxAlpha = this._mmc.Preferences.Opacity;

            return true;
        }

        public virtual System.Drawing.Color ValueToColor(float val)
        {
            // Example: range 0–50 and val 25 give 0.5. If min equals max, the float division
            // yields infinity or NaN, which the subclasses treat as above range or transparent
            // gray.
            float palFract = (float)((val - _minVal) / (_maxVal - _minVal));

            return this.FractToColor(palFract);
        }

        public virtual System.Drawing.Color PctToColor(float pct, bool opaque = false)
        {
            float palFract = (float)((pct - this._minPctVal) / (this._maxPctVal - this._minPctVal));

            return this.FractToColor(palFract, opaque);
        }

        protected abstract System.Drawing.Color FractToColor(float palFract, bool opaque = false);
    }
}
