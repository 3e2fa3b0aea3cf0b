using System;
using System.Drawing.Design;
using DevExpress.Utils;

using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// An extension of the PositiveAxis class to handle the scaling and unit conversion of an RPM-based timescale.  
    /// Maintains the standard functionality of the base class and adds an RPM-based transform to that existing scale.
    /// </summary>
    public class TimeAxis : PositiveAxis
    {
        /// <summary>
        /// Enum which represents all valid time units for this axis.
        /// </summary>
        public enum TimeUnits
        {
            /// <summary>
            /// Seconds.
            /// </summary>
            Seconds = 0,
            
            /// <summary>
            /// Rotations.
            /// </summary>
            Rotations = 1
        };
        
        /// <summary>
        /// Gets/sets the time unit displayed in this axis.  See TimeUnits, above, for the 
        /// available units.
        /// </summary>
        public TimeUnits TimeDisplay
        {
            get {
                // The SecToRot flag counts only while the RPM is positive. After the RPM is
                // cleared, the axis reports seconds even if the flag is still set.
                if (((this.transforms & DataTransforms.SecToRot) != 0) && (dAvgRPM > 0))
                    return TimeUnits.Rotations;
                else
                    return TimeUnits.Seconds;
            }
            set {
                this.SetTimeDisplayUnits(value, false);
            }
        }

        /// <summary>
        /// The average RPM during the test.  0 indicates an unknown RPM value
        /// or no rotation data.
        /// </summary>
        protected double dAvgRPM;

        /// <summary>
        /// The minimum average RPM used through any part of the test.  This should 
        /// be slightly less than dAvgRPM, since dAvgRPM occurs on the maximum side 
        /// of time data.  Generally dAvgRPM maps beyond the end of the time axis range.
        /// </summary>
        protected double dMinRPM;

        /// <summary>
        /// The maximum average RPM used through any part of the test.  This should 
        /// be slightly greater than dAvgRPM, since dAvgRPM occurs on the maximum side 
        /// of time data.
        /// </summary>
        protected double dMaxRPM;

        /// <summary>
        /// Sets the time display units for this axis.  Valid unit values are specified 
        /// in the TimeUnits enumeration above.  This also allows the user to notify the axis that
        /// the change was set by user (instead of default by/by the code).
        /// </summary>
        /// <param name="units">The units to display.</param>
        /// <param name="userSet">True if the change was made by the user.</param>
        public void SetTimeDisplayUnits(TimeUnits units, bool userSet)
        {
            // A rotation request with no known RPM falls back to seconds, since there is no rate
            // to convert with.
            if ((units == TimeUnits.Rotations) && (dAvgRPM <= 0)) {
                units = TimeUnits.Seconds;
            }

            DataTransforms transforms = DataTransforms.None;
            if (units == TimeUnits.Rotations && dAvgRPM > 0)
                transforms |= DataTransforms.SecToRot;

            // Only the SecToRot bit is compared. The parent is called only when that bit actually
            // changes, so Linear and Log stay as they are.
            DataTransforms currTime = (this.transforms & DataTransforms.SecToRot);
            if (currTime != transforms) {
                if (currTime != DataTransforms.None)
                    this.pcParent.DisableAxisTransform(paType, currTime);
                if (transforms != DataTransforms.None)
                    this.pcParent.EnableAxisTransform(this.paType, transforms, null);
            }
            // The parent is notified even when the units did not change, so a repeated user choice
            // is still reported.
            if (Parent != null) {
                Parent.NotifyAxisUnitChange(this.paType, QuavirexPlot.AxisUnitChangeType.TimeUnit, userSet);
            }
        }

        /// <summary>
        /// Returns the RPM value for this axis.  If value is zero, there may be no 
        /// rotational data.
        /// </summary>
        public double RPM
        {
            get {
                return this.dAvgRPM;
            }
        }

        /// <summary>
        /// Sets the RPM value for this axis's conversion to rotation units.
        /// If the minimum is &lt;= 0 or any value is negative, rotation-unit conversion will be disabled.
        /// </summary>
        /// <param name="dMin">The minimum value of RPM through the test.
        /// It's best to set this to be slightly lower than dAvg.</param>
        /// <param name="dAvg">The average value of RPM through the test.
        /// This is generally associated with the largest value of the time domain.</param>
        /// <param name="dMax">The maximum value of RPM through the test.
        /// It's best to set this to be slightly larger than dAvg.</param>
        public void SetRPM(double dMin, double dAvg, double dMax)
        {
            // Capture the current view in unconverted seconds using the old RPM, before AdjustRPM
            // replaces it. Reversing this order would unscale with the new RPM and shift the view.
            UnscaleRangeOffset();
            AdjustRPM(dMin, dAvg, dMax);
            // Reconvert the saved seconds with the new RPM, so the same span of test time stays in
            // view. With 60 RPM, 10 rotations are 10 seconds; at 120 RPM those 10 seconds become
            // 20 rotations.
            RescaleRangeOffset(true, true);
        }

        /// <summary>
        /// Adjust the unit conversion without altering the current view range.  This method 
        /// is recommended over SetRPM(), since it does not change the scale range.
        /// </summary>
        public void AdjustRPM(double dMin, double dAvg, double dMax)
        {
            // Any invalid input clears all three values together. An RPM of zero turns rotation
            // conversion off everywhere, because every SecToRot branch also checks for a positive
            // RPM.
            if (dMin <= 0 || dAvg < 0 || dMax < 0) {
                dMinRPM = 0;
                dAvgRPM = 0;
                dMaxRPM = 0;
                return;
            }

            dMinRPM = dMin;
            dAvgRPM = dAvg;
            dMaxRPM = dMax;
        }

        /// <summary>
        /// Restores user-set minimum/maximum values to their unscaled values (based on the current 
        /// RPM value).  This method can be called as part of a subsequent RPM adjustment to 
        /// ensure that the saved-ranges are preserved through the next call to 
        /// RescaleRangeOffset().
        /// </summary>
        protected override void UnscaleRangeOffset()
        {
            this.dSaveMin = UnscaleValue(dOffset, this.dAvgRPM);
            this.dSaveMax = UnscaleValue(dOffset + dRange, this.dAvgRPM);
        }

        /// <summary>
        /// Reconverts saved user-set min/max back to actual min/max using the new RPM
        /// value (and then re-transforms based on the current scale transform, if set).
        /// </summary>
        protected override void RescaleRangeOffset(bool bNotify)
        {
            RescaleRangeOffset(bNotify, false);
        }
        protected void RescaleRangeOffset(bool bNotify, bool keepFixedTicks)
        {
            // Rounding to 8 places removes tiny float error from the scale and unscale round trip,
            // so a range that should land on a whole value stays on it.
            this.dOffset = Math.Round(this.ScaleValue(dSaveMin, this.dAvgRPM), 8);  // round to avoid issues with rounded screen display.
            this.dRange = Math.Round(this.ScaleValue(dSaveMax, this.dAvgRPM) - dOffset, 8);

            // SetRPM passes keepFixedTicks, which leaves the ticks of a fixed scale in place.
            // Every other path recalculates them.
            if (!keepFixedTicks || !bFixedScale) {
                RecalcTicks();
            }
            if (bNotify && this.pcParent != null) {
                this.pcParent.RefreshDisplay(LayoutChange.Range, this.paType);
            }
        }

        /// <summary>
        /// The smallest value that is valid for converting to log units.
        /// </summary>
        protected override double MinLogValue
        {
            get {
                // The threshold goes through the same Linear and rotation steps as data in
                // ScaleValue, so it compares in the same units as the converted value.
                double minLogVal = this.minLogValue;
                
                if ((this.transforms & DataTransforms.Linear) != 0)
                    minLogVal = this.scaleCoeff0 + this.scaleCoeff1 * minLogVal;
                
                if (((this.transforms & DataTransforms.SecToRot) != 0) && (dAvgRPM > 0))
                    minLogVal *= (dAvgRPM / 60.0f);

                return minLogVal;
            }
        }

        /// <summary>
        /// Scales the value according to the current scale transform.  Includes RPM-based rotation conversion if associated with the axis.
        /// </summary>
        protected override double ScaleValue(double dValue)
        {
            return ScaleValue(dValue, this.dAvgRPM);
        }

        /// <summary>
        /// Scales the value according to the current scale transform and the supplied RPM value (which can be different from the dAvgRPM property).
        /// </summary>
        protected double ScaleValue(double dValue, double dRPM)
        {
            // Order is Linear, then rotations, then Log. UnscaleValue undoes these steps in
            // reverse, so the two must keep matching orders.
            if ((this.transforms & DataTransforms.Linear) != 0)
                dValue = this.scaleCoeff0 + this.scaleCoeff1 * dValue;

            if (((this.transforms & DataTransforms.SecToRot) != 0) && (dRPM > 0))
                dValue *= (dRPM / 60.0f);
            
            if ((this.transforms & DataTransforms.Log) != 0) {
                // Values at or below the log threshold are clamped to it, which avoids taking the
                // log of zero or a negative number.
                if (dValue <= this.MinLogValue)
                    dValue = Math.Log10(this.MinLogValue);
                else
                    dValue = Math.Log10(dValue);
            }
            return dValue;
        }

        /// <summary>
        /// Converts the data value (after scale transform) back to its original value, including RPM-based rotation conversion if available.
        /// </summary>
        protected override double UnscaleValue(double dValue)
        {
            return UnscaleValue(dValue, this.dAvgRPM);
        }

        /// <summary>
        /// Converts the data value (after scale transform) back to its original value, including the supplied RPM-based rotation conversion (which can be different than the dAvgRPM property).
        /// </summary>
        protected double UnscaleValue(double dValue, double dRPM)
        {
            // This is the inverse of ScaleValue, applied in reverse order: undo Log, then
            // rotations, then Linear.
            if ((this.transforms & DataTransforms.Log) != 0)
                dValue = Math.Pow(10, dValue);

            if (((this.transforms & DataTransforms.SecToRot) != 0) && (dRPM > 0))
                dValue /= (dRPM / 60.0f);

            if ((this.transforms & DataTransforms.Linear) != 0)
                dValue = (dValue - this.scaleCoeff0) / this.scaleCoeff1;

            return dValue;
        }

        /// <summary>
        /// The postfix (x-axis) or prefix (y-axis) to the axis label.  For time axes, this is typically units based.
        /// </summary>
        public override string GetAxisPostfix()
        {
            if (((this.transforms & DataTransforms.SecToRot) != 0) && (dAvgRPM > 0))
                return " " + Resources.Axis_Rotations_Postfix;

            return " " + Resources.Axis_Sec_Postfix;
        }

        /// <summary>
        /// Returns a combination of data transform flags that indicate the valid transforms for 
        /// this axis.
        /// </summary>
        public override DataTransforms ValidTransforms
        {
            get {
                DataTransforms dvalidList = DataTransforms.Linear | DataTransforms.Log;
                // Rotation display is offered only while an RPM is known.
                if (dAvgRPM > 0)
                    dvalidList |= DataTransforms.SecToRot;
                return dvalidList;
            }
        }

        /// <summary>
        /// Returns a combination of context menu feature flags that indicate the valid context menu features for 
        /// this axis.
        /// </summary>
        public override Axis.ContextMenuFeatures ValidContextMenuFeatures
        {
            get {
                return ContextMenuFeatures.ZoomPan | ContextMenuFeatures.Time | ContextMenuFeatures.Test;
            }
        }

        /// <summary>
        /// Adjust the data range using intelligent logic for the data set, trying to fit an exact 
        /// power of ten from the data set on either end (minimum/maximum).  
        /// </summary>
        /// <param name="oDataMinimum">The minimum value in the data set.</param>
        /// <param name="oDataMaximum">The maximum value in the data set.</param>
        /// <param name="bIgnoreIncludes">If false, includes set in calls to IncludeInRange() will be 
        /// utilized when scaling the axis.</param>
        /// <param name="bNotify">True to notify the parent of the plot regarding the change.</param>
        internal override void AdjustRange(object oDataMinimum, object oDataMaximum, bool bIgnoreIncludes, bool bNotify)
        {
            double dMin, dMax;
            double dActualMin = DrawingMath.ToDouble(oDataMinimum);
            double dActualMax = DrawingMath.ToDouble(oDataMaximum);
            
            // Based upon the dataset, scale the min/max to a power of 10.
            if (bFixedScale) {
                if (this.dFixedMinimum.HasValue) {
                    this.dMinimum = (double)this.dFixedMinimum.Value;
                } else {
                    this.dMinimum = dActualMin;
                }
                if (this.dFixedMaximum.HasValue) {
                    this.dMaximum = (double)this.dFixedMaximum.Value;
                } else {
                    this.dMaximum = dActualMax;
                }
                this.dMinimum = Math.Round(ScaleValue(this.dMinimum, dAvgRPM), 8);  // round to avoid roundoff display issues
                this.dMaximum = Math.Round(ScaleValue(this.dMaximum, dAvgRPM), 8);
                // When the limits are equal or reversed, the maximum is nudged just above the
                // minimum so the axis range is never zero or negative.
                if (this.dMaximum <= this.dMinimum) {
                    this.dMaximum = this.dMinimum + 0.0000000001;  // some small number to allow the axis range to be non-zero.
                }
            } else if (bUserScale) {
                if (this.dUserMinimum.HasValue) {
                    this.dMinimum = (double)this.dUserMinimum.Value;
                } else {
                    this.dMinimum = dActualMin;
                }
                if (this.dUserMaximum.HasValue) {
                    this.dMaximum = (double)this.dUserMaximum.Value;
                } else {
                    this.dMaximum = dActualMax;
                }
                this.dMinimum = Math.Round(ScaleValue(this.dMinimum, dAvgRPM), 8);  // round to avoid roundoff display issues
                this.dMaximum = Math.Round(ScaleValue(this.dMaximum, dAvgRPM), 8);
                if (this.dMaximum <= this.dMinimum) {
                    this.dMaximum = this.dMinimum + 0.0000000001;  // some small number to allow the axis range to be non-zero.
                }
            } else {
                // Zero is widened into the range only when the data does not already cover it.
                if (this.bIncludeZero) {
                    dMin = dMax = 0;
                    if (dActualMin < dMin)
                        dMin = dActualMin;
                    if (dActualMax > dMax)
                        dMax = dActualMax;
                } else {
                    dMin = dActualMin;
                    dMax = dActualMax;
                }
                if (!bIgnoreIncludes) {
                    // Include limits can only widen the data range, never narrow it.
                    if (oIncludeMin != null && dIncludeMin < dMin)
                        dMin = dIncludeMin;
                    if (oIncludeMax != null && dIncludeMax > dMax)
                        dMax = dIncludeMax;
                }

                // Scaling happens before the range is rounded, so the rounded limits fall on nice
                // values in the displayed units, whether rotations or log, and not in raw seconds.
                dMin = ScaleValue(dMin, dAvgRPM);
                dMax = ScaleValue(dMax, dAvgRPM);
                ScaleNumericRange(ref dMin, ref dMax);
                this.dMinimum = Math.Round(dMin, 8);  // round to avoid roundoff display issues
                this.dMaximum = Math.Round(dMax, 8);   // round to avoid roundoff display issues
            }

            // Set the range 
            this.dRange = Math.Round(this.dMaximum - this.dMinimum, 8);   // round to avoid roundoff display issues.
            // The offset is the scaled minimum. UnscaleRangeOffset later turns offset and range
            // back into seconds.
            this.dOffset = Math.Round(this.dMinimum, 8);           // round to avoid roundoff display issues.

            // recalc the actual ticks for the greater range.
            this.RecalcTicks();

            // Tell the plot to redisplay the new range
            if (bNotify && this.pcParent != null) {
                this.pcParent.RefreshDisplay(LayoutChange.Range, this.paType);
                // The scale change is reported only when a notification is requested, after the
                // display refresh.
                this.pcParent.NotifyAxisScaleChange(this.paType);
            }
        }
    }
}
