/*
 * Numeric axis that keeps its data limits, fixed and user limits, and included points at zero or
 * above. Data limits are kept raw in dataMinimum and dataMaximum and are read or written in
 * display units through ScaleValue and UnscaleValue. The visible window, dOffset and dRange, is
 * held in display units. SetFullRange, SetFixedScale, SetUserScale and IncludeInRange record their
 * inputs and then recompute the window through AdjustRange. The zoom and pan methods move dOffset
 * and dRange before calling NormalizeRange. LogDisplay and DecibelDisplay switch transforms
 * through the parent plot, disabling one before enabling the other.
 */
using ImageAccess;
using QUAVIREX.Shared.Controls.Properties;
using System;
using System.Windows.Forms;


namespace QUAVIREX.Shared.Controls
{
    //=====================================================================
    /// <summary>
    /// PositiveAxis class.
    /// </summary>
    //=====================================================================
    public class PositiveAxis : NumericAxis
    {

        #region [Constructor]

        public PositiveAxis() {
            Log("Constructor - PositiveAxis");
        }

        #endregion [Constructor]


        #region [Properties...]

        #region [Minimum]

        /// <summary>
        /// Reads the raw lower data limit in display units as a float. The setter takes a display
        /// value, unscales it and clamps the raw result at zero, so with cpm shown, setting 120
        /// stores 2.
        /// </summary>
        public override object Minimum { 
            get { 
                return (float)ScaleValue(dataMinimum); 
            } 
            set { 
                dataMinimum = UnscaleValue(DrawingMath.ToDouble(value)); 
                if (dataMinimum < 0) dataMinimum = 0;
            } 
        }

        /// <summary>
        /// Double form used inside the axis classes. AdjustRange relies on its unscale-on-write,
        /// scale-on-read round trip.
        /// </summary>
        protected override double dMinimum { 
            get { 
                return ScaleValue(dataMinimum); 
            } 
            set { 
                dataMinimum = UnscaleValue(value);
                if (dataMinimum < 0) dataMinimum = 0;
            } 
        }

        #endregion [Minimum]


        #region [Maximum]

        /// <summary>
        /// Works like Minimum, for the upper data limit.
        /// </summary>
        public override object Maximum { 
            get { 
                return (float)ScaleValue(dataMaximum); 
            } 
            set { 
                dataMaximum = UnscaleValue(DrawingMath.ToDouble(value));
                if (dataMaximum < 0) dataMaximum = 0;
            } 
        }

        protected override double dMaximum { 
            get { 
                return ScaleValue(dataMaximum); 
            } 
            set { 
                dataMaximum = UnscaleValue(value);
                if (dataMaximum < 0) dataMaximum = 0;
            } 
        }

        #endregion [Maximum]


        #region [Range]

        /// <summary>
        /// Window width in display units, rounded to 8 decimals, with no clamping.
        /// </summary>
        internal override object Range {
            get { return dRange; }
            set { dRange = Math.Round(ToDouble(value), 8); }
        }

        #endregion [Range]


        #region [Offset]

        /// <summary>
        /// The offset is clamped at zero only when Log is off, because a log-scaled start is
        /// negative for raw values below 1; for example, log10(0.5) ≈ -0.301.
        /// </summary>
        internal override object Offset {
            get { return dOffset; }
            set {
                dOffset = Math.Round(ToDouble(value), 8);
                if (0 == (transforms & DataTransforms.Log)) {
                    if (dOffset < 0) dOffset = 0;
                }
            }
        }

        #endregion [Offset]

        #endregion [Properties...]


        #region [Methods...]

        #region [SetFullRange]

        /// <summary>
        /// Log is cleared while the limits are stored, so the dMinimum and dMaximum setters do not
        /// treat them as base-10 exponents. The saved flags are restored before AdjustRange.
        /// </summary>
        public override void SetFullRange(object oDataMin, object oDataMax, bool bNotify) {
            DataTransforms oldtransforms = transforms;
            transforms &= ~DataTransforms.Log;
            // A missing bound on either side gives a default 0 to 1 span with ticks every 0.1.
            if (null == oDataMin || null == oDataMax) {
                Log("SetFullRange - PositiveAxis");
                dMinimum = 0;
                dMaximum = 1;
                dRawMinimum = 0;
                dRawMaximum = 1;
                dTickUnit = 0.1;
            }
            else {
                Log("SetFullRange:  oDataMin = " + oDataMin.ToString() + "  oDataMax = " + oDataMax.ToString());
                dRawMinimum = ToDouble(oDataMin);
                if (dRawMinimum < 0) dRawMinimum = 0;
                dRawMaximum = ToDouble(oDataMax);
                if (dRawMaximum < 0) dRawMaximum = 0;
                double min, max;
                if (bIncludeZero) {
                    min = max = 0;
                    if (dRawMinimum < min) min = dRawMinimum;
                    if (dRawMaximum > max) max = dRawMaximum;
                }
                else {
                    min = dRawMinimum;
                    max = dRawMaximum;
                }
                ScaleNumericRange(ref min, ref max);
                dMinimum = Math.Round(min, 8);
                dMaximum = Math.Round(max, 8);
            }
            // The log floor is the largest power of ten not above the raw minimum: 0.37 gives
            // 10^floor(-0.43) = 0.1, and 250 gives 100. A raw minimum of zero gives 1e-10, so log
            // scaling still has a positive floor.
            if (dRawMinimum > 0) {
                minLogValue = Math.Pow(10, Math.Floor(Math.Log10(dRawMinimum)));
            }
            else {
                minLogValue = 0.0000000001;
            }
            Log("dRawMinimum = " + dRawMinimum.ToString() + "  minLogValue = " + minLogValue.ToString());
            transforms = oldtransforms;
            AdjustRange(bNotify);
        }
        #endregion [SetFullRange]


        #region [SetFixedScale]

        /// <summary>
        /// A null bound stays null, which makes AdjustRange use the data bound on that side; set
        /// bounds are clamped at zero. Whether the fixed scale applies is taken from
        /// FixedScaleAvailable.
        /// </summary>
        public override void SetFixedScale(object oFixMin, object oFixMax, bool bNotify) {
            string fixmin = (null == oFixMin) ? "null" : oFixMin.ToString();
            string fixmax = (null == oFixMax) ? "null" : oFixMax.ToString();
            Log("SetFixedScale:  oFixMin = " + fixmin + "  oFixMax = " + fixmax + " bNotify = " + bNotify.ToString());
            dFixedMinimum = null;
            if (null != oFixMin) {
                dFixedMinimum = ToDouble(oFixMin);
                if (dFixedMinimum < 0) dFixedMinimum = 0;
            }
            dFixedMaximum = null;
            if (null != oFixMax) {
                dFixedMaximum = ToDouble(oFixMax);
                if (dFixedMaximum < 0) dFixedMaximum = 0;
            }
            bFixedScale = FixedScaleAvailable;
            AdjustRange(bNotify);
        }
        #endregion [SetFixedScale]


        #region [SetUserScale]

        public override void SetUserScale(object oUsrMin, object oUsrMax, bool bNotify) {
            string usrmin = (null == oUsrMin) ? "null" : oUsrMin.ToString();
            string usrmax = (null == oUsrMax) ? "null" : oUsrMax.ToString();
            Log("SetUserScale:  oUsrMin = " + usrmin + "  oUsrMax = " + usrmax + " bNotify = " + bNotify.ToString());
            dUserMinimum = null;
            if (null != oUsrMin) {
                dUserMinimum = ToDouble(oUsrMin);
                if (dUserMinimum < 0) dUserMinimum = 0;
            }
            dUserMaximum = null;
            if (null != oUsrMax) {
                dUserMaximum = ToDouble(oUsrMax);
                if (dUserMaximum < 0) dUserMaximum = 0;
            }
            // The timestamp is cleared only when both bounds are cleared; otherwise it records
            // when limits were last set.
            if (null == oUsrMin && null == oUsrMax) {
                _userLimitSetTime = null;
            } else {
                _userLimitSetTime = DateTime.Now;
            }
            bUserScale = UserScaleAvailable;
            // The parent is told of the limit change before the range is recomputed.
            if (bNotify && null != pcParent) {
                pcParent.NotifyAxisUserLimitChange();
            }
            AdjustRange(bNotify);
        }

        #endregion [SetUserScale]


        #region [IncludeInRange]

        /// <summary>
        /// Keeps the smallest and largest values passed since the last reset, clamped at zero. The
        /// boxed copies in oIncludeMin and oIncludeMax act as set flags, so the first value sets
        /// both ends. Including 5 then 2 gives 2 to 5; a later 3 changes nothing, so no range
        /// adjustment runs.
        /// </summary>
        public override void IncludeInRange(object oValue, bool bNotify, bool bReset) {
            if (bReset) {
                oIncludeMin = null;
                oIncludeMax = null;
            }
            bool adjrange = false;
            double v = ToDouble(oValue);
            if (v < 0) v = 0;
            if (null == oIncludeMin || v < dIncludeMin) {
                dIncludeMin = v;
                oIncludeMin = dIncludeMin;
                adjrange = true;
            }
            if (null == oIncludeMax || v > dIncludeMax) {
                dIncludeMax = v;
                oIncludeMax = dIncludeMax;
                adjrange = true;
            }
            if (adjrange) {
                AdjustRange(bNotify);
            }
        }
        #endregion [IncludeInRange]


        #region [AdjustRange]

        /// <summary>
        /// Fixed limits win over user limits, which win over the automatic range, and a null bound
        /// falls back to the data value. dMinimum and dMaximum store unscaled, so assigning the raw
        /// limit and then its scaled value leaves the raw limit in dataMinimum, while the checks
        /// below read display values.
        /// </summary>
        internal override void AdjustRange(object oDataMinimum, object oDataMaximum,
            bool bIgnoreIncludes, bool bNotify) {
            double min, max;
            double datamin = DrawingMath.ToDouble(oDataMinimum);
            double datamax = DrawingMath.ToDouble(oDataMaximum);
            if (bFixedScale) {
                if (null != dFixedMinimum) dMinimum = (double)dFixedMinimum;
                else dMinimum = datamin;
                if (null != dFixedMaximum) dMaximum = (double)dFixedMaximum;
                else dMaximum = datamax;
                dMinimum = Math.Round(ScaleValue(dMinimum), 8);
                dMaximum = Math.Round(ScaleValue(dMaximum), 8);
                // Equal or inverted limits get a width of 1e-10 so dRange stays positive.
                if (dMaximum <= dMinimum) dMaximum = dMinimum + 0.0000000001;
            }
            else if (bUserScale) {
                if (null != dUserMinimum) dMinimum = (double)dUserMinimum;
                else dMinimum = datamin;
                if (null != dUserMaximum) dMaximum = (double)dUserMaximum;
                else dMaximum = datamax;
                dMinimum = Math.Round(ScaleValue(dMinimum), 8);
                dMaximum = Math.Round(ScaleValue(dMaximum), 8);
                if (dMaximum <= dMinimum) dMaximum = dMinimum + 0.0000000001;
            }
            else {
                // The automatic range starts from the data bounds. Unless bIgnoreIncludes is set,
                // it is optionally stretched to zero and to included points. It is then scaled
                // before ScaleNumericRange.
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
                min = ScaleValue(min);
                max = ScaleValue(max);
                ScaleNumericRange(ref min, ref max);
                dMinimum = Math.Round(min, 8);
                dMaximum = Math.Round(max, 8);
            }
            // Every path ends with the whole computed span visible and the ticks recalculated.
            dRange = Math.Round(dMaximum - dMinimum, 8);
            dOffset = Math.Round(dMinimum, 8);
            RecalcTicks();
            if (bNotify && null != pcParent) {
                pcParent.RefreshDisplay(LayoutChange.Range, paType);
                pcParent.NotifyAxisScaleChange(paType);
            }
        }
        #endregion [AdjustRange]


        #region [SetRangeOffset]

        /// <summary>
        /// oRange and oOffset are raw values, and both ends are scaled separately so nonlinear
        /// transforms get the right width. With cpm, offset 1 and range 2 become dOffset 60 and
        /// dRange 120. Unlike in AdjustRange, these results are not rounded.
        /// </summary>
        public override void SetRangeOffset(object oRange, object oOffset, bool bNotify, bool bNormalize = true) {
            Log("PositiveAxis.SetRangeOffset: oRange = " + oRange.ToString() + "  oOffset = " + oOffset.ToString());
            double off = ToDouble(oOffset);
            double max = off + ToDouble(oRange);
            double dMin = ScaleValue(off);
            double dMax = ScaleValue(max);
            dRange = dMax - dMin;
            dOffset = dMin;
            Log("PositiveAxis.SetRangeOffset: dRange = " + dRange.ToString() + "  dOffset = " + dOffset.ToString());
            if (0 == (transforms & DataTransforms.Log)) {
                if (dOffset < 0) dOffset = 0;
            }
            // Without normalizing, the parent is still refreshed and told of the scale change when
            // bNotify is set.
            if (bNormalize) {
                NormalizeRange(bNotify);
            } else {
                if (bNotify && null != pcParent) {
                    pcParent.RefreshDisplay(LayoutChange.Range, paType);
                    pcParent.NotifyAxisScaleChange(paType);
                }
            }
        }
        #endregion [SetRangeOffset]


        #region [ZoomIn]

        /// <summary>
        /// Halves the window. In FixedCenter mode the start moves by a quarter width so the center
        /// stays: offset 0, range 8 becomes offset 2, range 4, still centered on 4. In other modes
        /// the start stays put, and the width never drops below dMinimumRange.
        /// </summary>
        public override void ZoomIn() {
            if (dRange <= dMinimumRange) return;
            if (zoomMode == ZoomMethod.FixedCenter) {
                dOffset += dRange / 4;
            }
            dRange /= 2;
            if (dRange < dMinimumRange) dRange = dMinimumRange;
            NormalizeRange();
        }


        /// <summary>
        /// about is in display units, and the new half-width window is centered on it: about 10
        /// with range 8 gives 8 to 12. The start is clamped at zero when Log is off.
        /// </summary>
        public override void ZoomIn(object about) {
            if (dRange <= dMinimumRange) return;
            if (null == about) {
                ZoomIn();
            }
            else {
                double ab = ToDouble(about);
                dOffset = ab - dRange / 4;
                if (0 == (transforms & DataTransforms.Log)) {
                    if (dOffset < 0) dOffset = 0;
                }
                dRange /= 2;
                if (dRange < dMinimumRange) dRange = dMinimumRange;
                NormalizeRange();
            }
        }
        #endregion [ZoomIn]


        #region [ZoomOut]

        /// <summary>
        /// With zoom and pan limited, the window is first capped at the data span. Once it covers
        /// the span, the start is pinned to dMinimum and no zoom happens.
        /// </summary>
        public override void ZoomOut() {
            if (bLimitZoomPan) {
                if (dRange > dMaximum - dMinimum) dRange = dMaximum - dMinimum;
                if (dRange >= dMaximum - dMinimum) {
                    if (dOffset != dMinimum) dOffset = dMinimum;
                    return;
                }
            }
            // Doubles around the center: offset 2, range 4 becomes offset 0, range 8, still
            // centered on 4. The zero clamp can shift the center when the start would go negative.
            if (zoomMode == ZoomMethod.FixedCenter) {
                dOffset -= dRange / 2;
                if (0 == (transforms & DataTransforms.Log)) {
                    if (dOffset < 0) dOffset = 0;
                }
            }
            dRange *= 2;
            NormalizeRange();
        }


        public override void ZoomOut(object about) {
            if (bLimitZoomPan) {
                if (dRange > dMaximum - dMinimum) dRange = dMaximum - dMinimum;
                if (dRange >= dMaximum - dMinimum) {
                    if (dOffset != dMinimum) dOffset = dMinimum;
                    return;
                }
            }
            if (null == about) {
                ZoomOut();
            }
            else {
                // The new start sits one old width below about, so doubling centers the window on
                // it: about 10 with range 4 gives 6 to 14.
                double ab = ToDouble(about);
                dOffset = ab - dRange;
                if (0 == (transforms & DataTransforms.Log)) {
                    if (dOffset < 0) dOffset = 0;
                }
                dRange *= 2;
                NormalizeRange();
            }
        }
        #endregion [ZoomOut]


        #region [PanUp]

        /// <summary>
        /// Moves half a window toward larger values. With limits on, the window is pulled back
        /// inside the data span. The lower clamp runs last, so it wins when the window is wider
        /// than the span.
        /// </summary>
        public override void PanUp() {
            dOffset += dRange / 2;
            if (bLimitZoomPan) {
                if (dOffset + dRange > dMaximum) dOffset = dMaximum - dRange;
                if (dOffset < dMinimum) dOffset = dMinimum;
            }
            NormalizeRange();
        }


        #endregion [PanUp]


        #region [PanDown]

        /// <summary>
        /// Works like PanUp, in the other direction.
        /// </summary>
        public override void PanDown() {
            dOffset -= dRange / 2;
            if (bLimitZoomPan) {
                if (dOffset + dRange > dMaximum) dOffset = dMaximum - dRange;
                if (dOffset < dMinimum) dOffset = dMinimum;
            }
            NormalizeRange();
        }
        #endregion [PanDown]


        #endregion [Methods...]


        #region [Properties...]

        /// <summary>
        /// These compare the window with the data limits, all in display units.
        /// </summary>
        public override bool AtFullRange { get { return dRange >= (dMaximum - dMinimum); } }
        public override bool AtPanMin { get { return dOffset <= dMinimum; } }
        public override bool AtPanMax { get { return (dOffset + dRange) >= dMaximum; } }

        public override DataTransforms ValidTransforms {
            get {
                return (DataTransforms.Linear |
                    DataTransforms.Decibel |
                    DataTransforms.Log);
            }
        }

        public override ContextMenuFeatures ValidContextMenuFeatures {
            get {
                return (
                    ContextMenuFeatures.ZoomPan |
                    ContextMenuFeatures.Log |
                    ContextMenuFeatures.Test);
            }
        }

        /// <summary>
        /// Turning log on first turns decibel off, so at most one of the two is requested. The unit
        /// change is reported even when pcParent is missing, and it is always marked as made by the
        /// user.
        /// </summary>
        public bool LogDisplay {
            get {
                return (0 != (transforms & DataTransforms.Log));
            }
            set {
                if (null != pcParent) {
                    if (value) {
                        pcParent.DisableAxisTransform(paType, DataTransforms.Decibel);
                        pcParent.EnableAxisTransform(paType, DataTransforms.Log);
                    }
                    else {
                        pcParent.DisableAxisTransform(paType, DataTransforms.Log);
                    }
                }
                if (null != Parent) {
                    Parent.NotifyAxisUnitChange(paType, QuavirexPlot.AxisUnitChangeType.Log, true);
                }
            }
        }

        /// <summary>
        /// Mirrors LogDisplay, with the roles of decibel and log swapped.
        /// </summary>
        public bool DecibelDisplay {
            get {
                return (0 != (transforms & DataTransforms.Decibel));
            }
            set {
                if (null != pcParent) {
                    if (value) {
                        pcParent.DisableAxisTransform(paType, DataTransforms.Log);
                        pcParent.EnableAxisTransform(paType, DataTransforms.Decibel);
                    } else {
                        pcParent.DisableAxisTransform(paType, DataTransforms.Decibel);
                    }
                }
                if (null != Parent) {
                    Parent.NotifyAxisUnitChange(paType, QuavirexPlot.AxisUnitChangeType.Decibel, true);
                }
            }
        }

        #endregion [Properties...]

    } // PositiveAxis class


} // namespace QUAVIREX.Shared.Controls
