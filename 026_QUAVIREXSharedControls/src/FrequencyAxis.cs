/*
 * Positive numeric axis for frequency data that can show values as Hz, as cycles per minute, or as
 * orders of a running speed held in dAvgRPM. ScaleValue and UnscaleValue convert between raw Hz
 * data and displayed units. They apply the linear, Hz-to-orders and Hz-to-cpm steps before any log
 * or decibel step. Every change of transforms or speed sits between UnscaleRangeOffset and
 * RescaleRangeOffset, so the visible raw window survives the unit change. Unit requests go through
 * SetFrequencyDisplayUnits, which asks the parent plot to swap transforms and then reports the
 * unit change.
 */
using ImageAccess;
using QUAVIREX.Shared.Controls.Properties;
using System;


namespace QUAVIREX.Shared.Controls
{
    //=====================================================================
    /// <summary>
    /// FrequencyAxis class.
    /// </summary>
    //=====================================================================
    public class FrequencyAxis : PositiveAxis
    {


        /// <summary>
        /// Display units for the axis. FrequencyDisplay only ever reports Hz, Cpm or Orders.
        /// SetFrequencyDisplayUnits maps any value other than Orders or Cpm to no frequency
        /// transform, so KHz is shown as Hz.
        /// </summary>
        public enum FrequencyUnits
        {
            Hz,
            Cpm,
            Orders,
            // names that callers use: an alias shares its member's value, the others have their own
            KHz = 3,
        } // FrequencyUnits enum


        #region [Fields...]

        /// <summary>
        /// Average running speed in revolutions per minute. Only a value above zero makes the
        /// orders conversion available, both here and in ScaleValue, MinLogValue, GetAxisPostfix
        /// and ValidTransforms.
        /// </summary>
        protected double dAvgRPM;
        protected double dMinRPM;
        protected double dMaxRPM;
        #endregion [Fields...]


        #region [Properties...]

        /// <summary>
        /// Derived from the transform flags rather than stored. Orders win when their flag is set
        /// and dAvgRPM is positive; otherwise the cpm flag gives Cpm, and anything else gives Hz.
        /// The setter reports the change as not made by the user.
        /// </summary>
        public FrequencyUnits FrequencyDisplay {
            get {
                if ((0 != (transforms & DataTransforms.HzToOrders)) && dAvgRPM > 0) {
                    return FrequencyUnits.Orders;
                } else if (0 != (transforms & DataTransforms.HzToCpm)) {
                    return FrequencyUnits.Cpm;
                } else {
                    return FrequencyUnits.Hz;
                }
            }
            set {
                SetFrequencyDisplayUnits(value, false);
            }
        }

        #endregion [Properties...]


        #region [Methods...]

        #region [SetFrequencyDisplayUnits]

        public void SetFrequencyDisplayUnits(FrequencyUnits units, bool userSet) {
            // Orders cannot be computed without a positive average speed, so the request falls
            // back to Hz.
            if (FrequencyUnits.Orders == units && dAvgRPM <= 0) {
                units = FrequencyUnits.Hz;
            }
            DataTransforms newxform = DataTransforms.None;
            if (FrequencyUnits.Orders == units && dAvgRPM > 0) {
                newxform |= DataTransforms.HzToOrders;
            } else if (FrequencyUnits.Cpm == units) {
                newxform |= DataTransforms.HzToCpm;
            }
            // Only the two frequency flags are compared, so linear, log and decibel flags are left
            // alone. When the flags already match, the parent plot is not asked to change
            // anything. The old flag is disabled before the new one is enabled, so at most one
            // frequency conversion remains requested.
            DataTransforms oldxform = (transforms &
                (DataTransforms.HzToOrders | DataTransforms.HzToCpm));
            if (oldxform != newxform) {
                if (DataTransforms.None != oldxform) {
                    pcParent.DisableAxisTransform(paType, oldxform);
                }
                if (DataTransforms.None != newxform) {
                    pcParent.EnableAxisTransform(paType, newxform);
                }
            }
            // The unit change is reported even when the flags did not change, with userSet passed
            // through to the plot.
            if (null != Parent) {
                Parent.NotifyAxisUnitChange(paType, QuavirexPlot.AxisUnitChangeType.FrequencyUnit, userSet);
            }
        }
        #endregion [SetFrequencyDisplayUnits]


        #region [RPM]

        public double RPM { get { return dAvgRPM; } }

        /// <summary>
        /// A new speed changes what an order means. The window is first saved in raw Hz using the
        /// old speed, then rebuilt with the new one. For example, 0 to 2 orders at 1500 RPM is 0 to
        /// 50 Hz, and at 3000 RPM the same 50 Hz becomes 0 to 1 orders. The final call notifies,
        /// keeps fixed-scale ticks and resets the plot.
        /// </summary>
        public void SetRPM(double dMin, double dAvg, double dMax) {
            UnscaleRangeOffset();
            AdjustRPM(dMin, dAvg, dMax);
            RescaleRangeOffset(true, true, true);
        }

        /// <summary>
        /// Stores the speeds without touching the view. A minimum at or below zero, or any negative
        /// average or maximum, sets all three to zero, which switches orders off wherever dAvgRPM
        /// &gt; 0 is tested.
        /// </summary>
        public void AdjustRPM(double dMin, double dAvg, double dMax) {
            if (dMin <= 0 || dAvg < 0 || dMax < 0) {
                dMinRPM = 0;
                dAvgRPM = 0;
                dMaxRPM = 0;
            } else {
                dMinRPM = dMin;
                dAvgRPM = dAvg;
                dMaxRPM = dMax;
            }
        }
        #endregion [RPM]


        #region [RescaleRangeOffset]

        /// <summary>
        /// Saves the current window as raw values using the current transforms and speed. It must
        /// run before transforms or dAvgRPM change, because RescaleRangeOffset reads dSaveMin and
        /// dSaveMax back.
        /// </summary>
        protected override void UnscaleRangeOffset() {
            dSaveMin = UnscaleValue(dOffset, dAvgRPM);
            dSaveMax = UnscaleValue(dOffset + dRange, dAvgRPM);
        }

        protected override void RescaleRangeOffset(bool bNotify) {
            RescaleRangeOffset(bNotify, false);
        }

        protected void RescaleRangeOffset(bool bNotify, bool keepFixedTicks) {
            RescaleRangeOffset(bNotify, keepFixedTicks, false);
        }

        /// <summary>
        /// Converts the saved raw window into the current display units, rounded to 8 decimals.
        /// Ticks are recalculated unless keepFixedTicks is set and the axis has a fixed scale.
        /// bReset picks a full plot reset over a range refresh.
        /// </summary>
        protected void RescaleRangeOffset(bool bNotify, bool keepFixedTicks, bool bReset) {
            dOffset = Math.Round(ScaleValue(dSaveMin, dAvgRPM), 8);
            dRange = Math.Round(ScaleValue(dSaveMax, dAvgRPM) - dOffset, 8);
            Log("FrequencyAxis.RescaleRangeOffset: dRange = " + dRange.ToString() + "  dOffset = " + dOffset.ToString());
            if (!keepFixedTicks || !bFixedScale) {
                RecalcTicks();
            }
            if (bNotify && null != pcParent) {
                if (bReset) pcParent.ResetPlot();
                else pcParent.RefreshDisplay(LayoutChange.Range, paType);
            }
        }
        #endregion [RescaleRangeOffset]


        #region [ResetTransforms]

        /// <summary>
        /// Clears every transform and sets the linear coefficients to identity (offset 0, slope 1)
        /// between saving and restoring the window, so the view stays on the same raw values.
        /// </summary>
        public override void ResetTransforms() {
            UnscaleRangeOffset();
            transforms = DataTransforms.None;
            scaleCoeff0 = 0;
            scaleCoeff1 = 1;
            RescaleRangeOffset(true);
        }
        #endregion [ResetTransforms]


        #region [EnableTransform]

        /// <summary>
        /// coeff is read only when type includes Linear. coeff[0] is the offset and coeff[1] the
        /// slope in ScaleValue's formula.
        /// </summary>
        public override void EnableTransform(DataTransforms type, double[] coeff) {
            UnscaleRangeOffset();
            transforms |= type;
            if ((type & DataTransforms.Linear) != 0) {
                scaleCoeff0 = coeff[0];
                scaleCoeff1 = coeff[1];
            }
            RescaleRangeOffset(true);
        }
        #endregion [EnableTransform]


        #region [DisableTransform]

        public override void DisableTransform(DataTransforms type) {
            UnscaleRangeOffset();
            // Clears only the bits in type, leaving other active transforms in place.
            transforms = (DataTransforms)((int)transforms & ~(int)type);
            RescaleRangeOffset(true);
        }
        #endregion [DisableTransform]


        #region [AdjustRange]

        /// <summary>
        /// Follows the same range rules as PositiveAxis.AdjustRange, with the speed passed
        /// explicitly. Fixed limits take priority over user limits, and a null bound on either side
        /// falls back to the data bound.
        /// </summary>
        internal override void AdjustRange(object oDataMinimum, object oDataMaximum,
            bool bIgnoreIncludes, bool bNotify) {
            double min, max;
            double datamin = DrawingMath.ToDouble(oDataMinimum);
            double datamax = DrawingMath.ToDouble(oDataMaximum);
            if (bFixedScale) {
                // dMinimum is a property that stores its value unscaled in dataMinimum. Assigning
                // the raw limit and then its scaled value therefore leaves dataMinimum at the raw
                // limit, while the comparison below reads scaled values.
                if (null != dFixedMinimum) dMinimum = (double)dFixedMinimum;
                else dMinimum = datamin;
                if (null != dFixedMaximum) dMaximum = (double)dFixedMaximum;
                else dMaximum = datamax;
                dMinimum = Math.Round(ScaleValue(dMinimum, dAvgRPM), 8);
                dMaximum = Math.Round(ScaleValue(dMaximum, dAvgRPM), 8);
                // Inverted or equal limits are forced to a tiny positive width so dRange stays
                // above zero.
                if (dMaximum <= dMinimum) dMaximum = dMinimum + 0.0000000001;
            }
            else if (bUserScale) {
                if (null != dUserMinimum) dMinimum = (double)dUserMinimum;
                else dMinimum = datamin;
                if (null != dUserMaximum) dMaximum = (double)dUserMaximum;
                else dMaximum = datamax;
                dMinimum = Math.Round(ScaleValue(dMinimum, dAvgRPM), 8);
                dMaximum = Math.Round(ScaleValue(dMaximum, dAvgRPM), 8);
                if (dMaximum <= dMinimum) dMaximum = dMinimum + 0.0000000001;
            }
            else {
                // Automatic range: optionally stretched to include zero and any points recorded by
                // IncludeInRange, then scaled before ScaleNumericRange so it works in display
                // units.
                if (bIncludeZero) {
                    min = max = 0;
                    if (datamin < min) min = datamin;
                    if (datamax > max) max = datamax;
                }
                else {
                    min = datamin;
                    max = datamax;
                }
                if (!bIgnoreIncludes) {
                    if (null != oIncludeMin && dIncludeMin < min) min = dIncludeMin;
                    if (null != oIncludeMax && dIncludeMax > max) max = dIncludeMax;
                }
                min = ScaleValue(min, dAvgRPM);
                max = ScaleValue(max, dAvgRPM);
                ScaleNumericRange(ref min, ref max);
                dMinimum = Math.Round(min, 8);
                dMaximum = Math.Round(max, 8);
            }
            // The view is reset to the whole computed span.
            dRange = Math.Round(dMaximum - dMinimum, 8);
            dOffset = Math.Round(dMinimum, 8);
            Log("FrequencyAxis.AdjustRange: dRange = " + dRange.ToString() + "  dOffset = " + dOffset.ToString());
            RecalcTicks();
            if (bNotify && null != pcParent) {
                pcParent.RefreshDisplay(LayoutChange.Range, paType);
                pcParent.NotifyAxisScaleChange(paType);
            }
        }
        #endregion [AdjustRange]

        #endregion [Methods...]


        #region [Properties...]

        /// <summary>
        /// Takes the raw floor set in SetFullRange and moves it into display units through the same
        /// linear, orders and cpm steps as ScaleValue. This lets the log and decibel clamps compare
        /// like with like. It always uses dAvgRPM, never a passed speed.
        /// </summary>
        protected override double MinLogValue {
            get {
                double minlog = minLogValue;
                if (0 != (transforms & DataTransforms.Linear)) {
                    minlog = scaleCoeff0 + (scaleCoeff1 * minlog);
                }
                if (0 != (transforms & DataTransforms.HzToOrders) && (dAvgRPM > 0)) {
                    minlog /= (dAvgRPM / 60);
                }
                if (0 != (transforms & DataTransforms.HzToCpm)) {
                    minlog *= 60;
                }
                return minlog;
            }
        }

        #endregion [Properties...]


        #region [Transforms...]

        #region [ScaleValue]

        protected override double ScaleValue(double dValue) {
            return ScaleValue(dValue, dAvgRPM);
        }

        /// <summary>
        /// The order matters: linear calibration, then Hz to orders, then Hz to cpm, then log or
        /// decibel. For example, 50 Hz at 1500 RPM is 50 / 25 = 2 orders, and 2 Hz with cpm gives
        /// 120. Values at or below MinLogValue are clamped to it before the logarithm, so zero or
        /// negative values never reach Math.Log10.
        /// </summary>
        internal double ScaleValue(double dValue, double dRPM) {
            if (0 != (transforms & DataTransforms.Linear)) {
                dValue = scaleCoeff0 + (scaleCoeff1 * dValue);
            }
            if (0 != (transforms & DataTransforms.HzToOrders) && (dRPM > 0)) {
                dValue /= (dRPM / 60); // convert Hz to Orders (Cpm/RPM)
            }
            if (0 != (transforms & DataTransforms.HzToCpm)) {
                dValue = (dValue * 60);
            }
            if (0 != (transforms & DataTransforms.Log)) {
                if (dValue <= MinLogValue) {
                    dValue = Math.Log10(MinLogValue);
                } else {
                    dValue = Math.Log10(dValue);
                }
            }
            if (0 != (transforms & DataTransforms.Decibel)) {
                if (dValue <= MinLogValue) {
                    dValue = 20 * Math.Log10(MinLogValue / _decibelVRef);
                } else {
                    dValue = 20 * Math.Log10(dValue / _decibelVRef);
                }
            }
            return dValue;
        }

        #endregion [ScaleValue]


        #region [UnscaleValue]

        protected override double UnscaleValue(double dValue) {
            return UnscaleValue(dValue, dAvgRPM);
        }

        /// <summary>
        /// Reverses the frequency and linear steps of ScaleValue in the opposite order. With
        /// orders, 2 at 1500 RPM returns 2 × 25 = 50 Hz. The speed factor is skipped when dRPM is
        /// not positive, matching ScaleValue.
        /// </summary>
        internal double UnscaleValue(double dValue, double dRPM) {
            if (0 != (transforms & DataTransforms.Log)) {
                dValue = Math.Pow(10, dValue);
            }
            if (0 != (transforms & DataTransforms.Decibel)) {
                dValue = _decibelVRef * Math.Pow(10, dValue/20);
            }
            if (0 != (transforms & DataTransforms.HzToCpm)) {
                dValue = (dValue / 60);
            }
            if (0 != (transforms & DataTransforms.HzToOrders) && (dRPM > 0)) {
                dValue *= (dRPM / 60);
            }
            if (0 != (transforms & DataTransforms.Linear)) {
                dValue = (dValue - scaleCoeff0) / scaleCoeff1;
            }
            return (dValue);
        }
        #endregion [UnscaleValue]

        #endregion [Transforms...]


        #region [Properties...]

        #region [GetAxisPostfix]

        /// <summary>
        /// The suffix follows the same precedence as FrequencyDisplay and always starts with a
        /// space.
        /// </summary>
        public override string GetAxisPostfix() {
            if (0 != (transforms & DataTransforms.HzToOrders) && dAvgRPM > 0) {
                return " " + Resources.Axis_Orders_Postfix;
            }
            if (0 != (transforms & DataTransforms.HzToCpm)) {
                return " " + Resources.Axis_Cpm_Postfix;
            }
            return " " + Resources.Axis_Hz_Postfix;
        }
        #endregion [GetAxisPostfix]

        #endregion [Properties...]


        #region [Properties...]

        /// <summary>
        /// Replaces the base set rather than extending it, so log and decibel are not offered on
        /// this axis. Orders are offered only while an average speed is known.
        /// </summary>
        public override DataTransforms ValidTransforms {
            get {
                var res = (DataTransforms.Linear | DataTransforms.HzToCpm);
                if (dAvgRPM > 0) {
                    res |= DataTransforms.HzToOrders;
                }
                return res;
            }
        }

        /// <summary>
        /// Offers frequency unit choices in place of the base axis's log option.
        /// </summary>
        public override ContextMenuFeatures ValidContextMenuFeatures {
            get {
                return (
                    ContextMenuFeatures.ZoomPan |
                    ContextMenuFeatures.Frequency |
                    ContextMenuFeatures.Test);
            }
        }

        #endregion [Properties...]


    } // FrequencyAxis class


} // namespace QUAVIREX.Shared.Controls
