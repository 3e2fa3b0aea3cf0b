/*
 * Maps DateTime values onto a chart axis by keeping two sets of limits: full-scale limits, taken
 * from raw data, included values, or fixed or user overrides, and a visible window (tOffset plus
 * tRange) that zoom and pan move within them. New limits come in through SetFullRange or
 * AdjustRange, which round the data span outward to calendar boundaries in ScaleTimeRange and pick
 * a tick unit as a side effect. NormalizeRange then clamps the window, picks the unit again from
 * the window width, rebuilds tick marks in RecalcTicks and notifies the parent chart. SetMap fixes
 * the pixels per 100-nanosecond DateTime tick that MapValue and ScreenToWorld use, and until it
 * runs the default of 10 applies. Labels and difference strings use resource formats chosen by the
 * current tick unit, and values are never transformed.
 */
using System;
using System.Diagnostics;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
    // a scaled version of chart.Axis requiring tValues of type DateTime
    // IMPORTANT!!! tOffset and tRange are always actual 
    //    (un-normalized, un-scaled) DateTimeAxis axis limits MUST be used
    public class DateTimeAxis : Axis
    {
        /// <summary>
        /// Gives a five-day window ending at midnight today, with the offset and the first tick
        /// both at the window start.
        /// </summary>
        public DateTimeAxis()
            : base()
        {
            tMaximum = System.DateTime.Today;
            tRange = new TimeSpan(5, 0, 0, 0);
            tMinimum = tMaximum - tRange;
            tOffset = tMinimum;
            tFirstTick = tMinimum;
            Log("Constructor - DateTimeAxis");
        }

        /// <summary>
        /// Stores range, offset and minimum range exactly as given, bypassing the two-tick floor of
        /// the MinimumRange setter. It then recomputes the tick unit and ticks through
        /// NormalizeRange without notifying the parent.
        /// </summary>
        internal void SynchRange(TimeSpan range, DateTime offset,
            TimeSpan minRange)
        {
            tRange = range;
            tOffset = offset;
            tMinimumRange = minRange;
            NormalizeRange(false);
        }

        /// <summary>
        /// Exposes the tick unit last chosen by ScaleTimeRange or NormalizeRange.
        /// </summary>
        internal DTUnit TickMarkUnit => tuTickUnit;

        // return data Min (this may be overriden to return an analysis Min)
        public override object Minimum
        {
            get => tMinimum;
            // The setters cast, so a value that is not a DateTime throws. They only store the
            // value and do not recompute the window or the ticks.
            set => tMinimum = (DateTime)value;
        }

        // return data Max (this may be overriden to return an analysis Max)
        public override object Maximum
        {
            get => tMaximum;
            set => tMaximum = (DateTime)value;
        }

        /// <summary>
        /// Midpoint of the visible window. Halving truncates, so a range of 5 ticks gives the
        /// offset plus 2 ticks.
        /// </summary>
        public override object CenterValue => tOffset + new TimeSpan(tRange.Ticks / 2);

        internal override object Range
        {
            get => tRange;
            // Range and Offset store without normalizing, so the tick unit and the tick list keep
            // their old values until something calls NormalizeRange or RecalcTicks.
            set => tRange = (TimeSpan)value;
        }

        internal override object Offset
        {
            get => tOffset;
            set => tOffset = (DateTime)value;
        }

        /// <summary>
        /// Uses the same comparison as ZoomOut under bLimitZoomPan, where a window this wide stops
        /// growing.
        /// </summary>
        public override bool AtFullRange => tRange >= (tMaximum - tMinimum);

        /// <summary>
        /// Compares against the tMinimumRange field, which is at least 2 ticks even when
        /// MinimumRange reports null.
        /// </summary>
        public override bool AtMinRange => tRange <= tMinimumRange;

        public override bool AtPanMin => tOffset <= tMinimum;

        /// <summary>
        /// The window sits at its right-hand pan limit once its end, offset plus range, reaches
        /// tMaximum.
        /// </summary>
        public override bool AtPanMax => tOffset >= (tMaximum - tRange);

        /// <summary>
        /// Boxes the typed limits from the protected overload, so an override there also changes
        /// what callers of this object form get.
        /// </summary>
        public override void GetDataLimits(out object oMin, out object oMax)
        {
            GetDataLimits(out DateTime tMin, out DateTime tMax);
            oMin = tMin;
            oMax = tMax;
        }

        /// <summary>
        /// Returns the raw data limits stored by SetFullRange, not the rounded full-scale limits.
        /// </summary>
        protected virtual void GetDataLimits(out DateTime tMin, out DateTime tMax)
        {
            tMin = tRawMinimum;
            tMax = tRawMaximum;
        }

        // set expanded full scale limits from raw values to avoid ticks at ends
        public override void SetFullRange(object oDataMin, object oDataMax,
            bool bNotify)
        {
            // If either bound is missing, the axis falls back to the seven days ending now. Raw
            // and full-scale limits are equal here and are not rounded outward.
            if ((oDataMin == null) || (oDataMax == null))
            {
                Log("SetFullRange");
                tMaximum = DateTime.Now;
                tMinimum = tMaximum.AddDays(-7);
                tRawMaximum = tMaximum;
                tRawMinimum = tMinimum;
                tRange = tMaximum - tMinimum;
                tOffset = tMinimum;
                // The tick unit is set here because ScaleTimeRange does not run on this path.
                tuTickUnit = DTUnit.Days;
            }
            else
            {
                Log("SetFullRange:  oDataMin = " + oDataMin.ToString()
                    + "  oDataMax = " + oDataMax.ToString());
                DateTime tMin, tMax;
                // A bound that is not a DateTime throws inside the try, and the exception is only
                // traced. The raw fields then keep their earlier values, or the minimum is new and
                // the maximum old if only the second cast fails, and scaling continues with them.
                try
                {
                    tRawMinimum = (DateTime)oDataMin;
                    tRawMaximum = (DateTime)oDataMax;
                }
                catch (Exception oEx)
                {
                    Trace.WriteLine("Exception in SetFullRange: " + oEx.ToString());
                }
                // Scaling works on copies, so the raw limits stay unrounded for later AdjustRange
                // calls, which start again from tRawMinimum and tRawMaximum.
                tMin = tRawMinimum;
                tMax = tRawMaximum;
                ScaleTimeRange(ref tMin, ref tMax);
                tMinimum = tMin;
                tMaximum = tMax;
                // Shows the whole rounded span. This path rebuilds ticks but does not call
                // NormalizeRange or notify the parent.
                tRange = tMaximum - tMinimum;
                tOffset = tMinimum;
            }
            RecalcTicks();
        }

        public override void IncludeInRange(object oValue, bool bNotify,
            bool bReset)
        {
            // bReset forgets earlier included values, so the new value becomes both include
            // bounds.
            if (bReset)
            {
                oIncludeMin = null;
                oIncludeMax = null;
            }
            bool bChange = false;
            DateTime tValue = (DateTime)oValue;
            // oIncludeMin and oIncludeMax act as has-value flags for the typed fields. While a
            // flag is null, the next value always sets that bound.
            if ((oIncludeMin == null) || (tValue < tIncludeMin))
            {
                tIncludeMin = tValue;
                oIncludeMin = tIncludeMin;
                bChange = true;
            }
            if ((oIncludeMax == null) || (tValue > tIncludeMax))
            {
                tIncludeMax = tValue;
                oIncludeMax = tIncludeMax;
                bChange = true;
            }
            // if any value outside range, adjust range
            if (bChange)
            {
                // Recomputes only when a bound was extended, so a value already inside the include
                // bounds leaves the axis alone. The recomputation starts from the raw data limits
                // and lets includes widen them: raw data ending at 12:00 plus an included 13:30
                // makes scaling end from 13:30.
                AdjustRange(bNotify);
            }
        }

        public override void TrueRange(bool bNotify)
        {
            // With the include bounds dropped, the next AdjustRange uses only the raw data limits.
            oIncludeMin = null;
            oIncludeMax = null;
            AdjustRange(bNotify);
        }

        public override void SetFixedScale(object oFixMin, object oFixMax, bool bNotify)
        {
            string sMin = oFixMin == null ? "null" : oFixMin.ToString();
            string sMax = oFixMax == null ? "null" : oFixMax.ToString();
            Log("SetFixedScale:  oFixMin = " + sMin
                + "  oFixMax = " + sMax
                + " bNotify = " + bNotify);
            // Each bound is optional, and a null bound falls back to the raw data limit in
            // AdjustRange. A non-DateTime maximum throws after the minimum has already been
            // stored.
            tFixedMinimum = null;
            if (oFixMin != null)
            {
                tFixedMinimum = (DateTime)oFixMin;
            }
            tFixedMaximum = null;
            if (oFixMax != null)
            {
                tFixedMaximum = (DateTime)oFixMax;
            }
            // Fixed scale is on when either bound is set. In AdjustRange it takes precedence over
            // a user scale.
            bFixedScale = FixedScaleAvailable;
            AdjustRange(bNotify);
        }

        public override bool FixedScaleAvailable => tFixedMinimum != null || tFixedMaximum != null;

        public override void ClearFixedScale(bool bNotify)
        {
            Log("ClearFixedScale:  bNotify = " + bNotify);
            tFixedMinimum = null;
            tFixedMaximum = null;
            // With both bounds cleared, AdjustRange falls back to the user scale if one is set, or
            // else to the scaled raw data.
            bFixedScale = false;
            AdjustRange(bNotify);
        }

        public override bool GetFixedScale(out object oMin, out object oMax)
        {
            // Returns false with null outputs when neither bound is set. Otherwise a single output
            // may still be null, because an empty nullable boxes to null.
            oMin = null;
            oMax = null;
            if (!FixedScaleAvailable)
            {
                return false;
            }
            oMin = tFixedMinimum;
            oMax = tFixedMaximum;
            return true;
        }

        public override void SetUserScale(object oUsrMin, object oUsrMax, bool bNotify)
        {
            string sMin = oUsrMin == null ? "null" : oUsrMin.ToString();
            string sMax = oUsrMax == null ? "null" : oUsrMax.ToString();
            Log("SetUserScale:  oUsrMin = " + sMin
                + "  oUsrMax = " + sMax
                + " bNotify = " + bNotify);
            // Follows the same optional-bound rules as SetFixedScale, but a user scale only
            // applies while no fixed scale is active.
            tUserMinimum = null;
            if (oUsrMin != null)
            {
                tUserMinimum = (DateTime)oUsrMin;
            }
            tUserMaximum = null;
            if (oUsrMax != null)
            {
                tUserMaximum = (DateTime)oUsrMax;
            }
            // Records when user limits were last set so GetUserScale can report it. Passing two
            // nulls also clears that time.
            if (oUsrMin == null && oUsrMax == null)
            {
                _userLimitSetTime = null;
            }
            else
            {
                _userLimitSetTime = DateTime.Now;
            }
            bUserScale = UserScaleAvailable;
            // The parent is told about the user limit change before the range is recomputed.
            // AdjustRange may then notify it again about the scale change.
            if (bNotify && pcParent != null)
            {
                pcParent.NotifyAxisUserLimitChange();
            }
            AdjustRange(bNotify);
        }

        public override bool UserScaleAvailable => tUserMinimum != null || tUserMaximum != null;

        public override void ClearUserScale(bool bNotify)
        {
            Log("ClearUserScale:  bNotify = " + bNotify);
            // Also clears the recorded set time, matching SetUserScale called with two nulls.
            tUserMinimum = null;
            tUserMaximum = null;
            bUserScale = false;
            _userLimitSetTime = null;
            if (bNotify && pcParent != null)
            {
                pcParent.NotifyAxisUserLimitChange();
            }
            AdjustRange(bNotify);
        }

        public override void GetUserScale(out object oMin, out object oMax, out DateTime? set)
        {
            // Returns the stored user bounds, each possibly null, along with the time they were
            // set, which is null when no user limit is active.
            oMin = tUserMinimum;
            oMax = tUserMaximum;
            set = _userLimitSetTime;
        }

        /// <summary>
        /// Object wrapper over ScaleTimeRange. Both values must be boxed DateTime or the casts
        /// throw.
        /// </summary>
        internal override void ScaleRange(ref object oMin, ref object oMax)
        {
            DateTime tMin = (DateTime)oMin;
            DateTime tMax = (DateTime)oMax;
            ScaleTimeRange(ref tMin, ref tMax);
            oMin = tMin;
            oMax = tMax;
        }

        /// <summary>
        /// Rounds a span outward to whole calendar units and sets tuTickUnit as a side effect. A
        /// unit is first picked from the raw width. Each unit block then rounds the minimum down
        /// and the maximum up to that unit's boundary. If the rounded span is under three units,
        /// the block restores the unrounded values and hands over to the next finer unit. The
        /// blocks are separate if statements, so one call can fall through several units.
        /// </summary>
        protected void ScaleTimeRange(ref DateTime tMin,ref DateTime tMax)
        {
            TimeSpan tsDiff = tMax - tMin;
            // A reversed, equal or sub-millisecond span cannot be rounded. With no minimum range
            // set (MinimumRange is null at 2 ticks or less), the limits come back untouched and
            // the tick unit is left as it was.
            if (tMax <= tMin || tsDiff.TotalMilliseconds < 1)
            {
                // we have non-positive range or sub-millisecond
                if (MinimumRange == null)
                {
                    return;
                }
                // Otherwise a minimum-range window is centered on tMin. tsDiff now holds only half
                // of that range, and the half is what picks the unit below: a 10-minute minimum
                // gives 5 minutes and so Minutes.
                DateTime tCtr = tMin;
                tsDiff = new TimeSpan(tMinimumRange.Ticks / 2);
                tMin = tCtr - tsDiff;
                tMax = tCtr + tsDiff;
            }
            // back-up in case we extend to full usage
            DateTime tMinSave = tMin;
            // Each finer level restores these copies before rounding again, so rounding done at a
            // coarser level never carries into a finer one.
            DateTime tMaxSave = tMax;
            // set tickUnit at given chart size (1000 pixels)
            if (tsDiff.TotalDays >= 730)
            {
                // The starting thresholds are looser than the three-unit checks below. For
                // example, a 76-day span picks Months first and may still drop to Days after month
                // rounding.
                tuTickUnit = DTUnit.Years;
            }
            else if (tsDiff.TotalDays >= 50)
            {
                tuTickUnit = DTUnit.Months;
            }
            else if (tsDiff.TotalDays >= 3)
            {
                tuTickUnit = DTUnit.Days;
            }
            else if (tsDiff.TotalHours >= 3)
            {
                tuTickUnit = DTUnit.Hours;
            }
            else if (tsDiff.TotalMinutes >= 3)
            {
                tuTickUnit = DTUnit.Minutes;
            }
            else if (tsDiff.TotalSeconds >= 3)
            {
                tuTickUnit = DTUnit.Seconds;
            }
            else
            {
                tuTickUnit = DTUnit.Milliseconds;
            }
            // check if we've overrun at this level and refine or expand
            if (tuTickUnit == DTUnit.Years)
            {
                // Years: the minimum moves to the start of its year and the maximum to the start
                // of the next year. A maximum already on day 1 but with a time of day is caught by
                // the comparison with the original value and moved one more year. Mid-year in year
                // N to late in year N+2 rounds to N through N+3, a three-year difference, so Years
                // stays.
                tMin = tMin.Date;
                if (tMin.DayOfYear > 1)
                {
                    tMin = tMin.AddDays(-(tMin.DayOfYear - 1));
                }
                DateTime tOrigDate = tMax;
                tMax = tMax.Date;
                if (tMax.DayOfYear > 1)
                {
                    tMax = tMax.AddDays(-(tMax.DayOfYear - 1));
                    tMax = tMax.AddYears(1);
                }
                // be sure we're at end of range
                if (tOrigDate > tMax) tMax = tMax.AddYears(1);
                // if the range if less than 3 years, scale to months
                if ((tMax.Year - tMin.Year) < 3)
                {
                    // A whole-year difference under three falls back to Months, using the
                    // unrounded limits.
                    tMin = tMinSave;
                    tMax = tMaxSave;
                    tuTickUnit = DTUnit.Months;
                }
            }
            if (tuTickUnit == DTUnit.Months)
            {
                // Months: the minimum goes to the first of its month and the maximum to the first
                // of the next month, with the same time-of-day catch as Years. The 10th of month M
                // to the 25th of M+2 rounds to three whole months, 89 to 92 days, and below 90 it
                // drops to Days.
                tMin = tMin.Date;
                if (tMin.Day > 1)
                {
                    tMin = tMin.AddDays(-(tMin.Day - 1));
                }
                DateTime tOrigDate = tMax;
                tMax = tMax.Date;
                if (tMax.Day > 1)
                {
                    tMax = tMax.AddDays(-(tMax.Day - 1));
                    tMax = tMax.AddMonths(1);
                }
                // be sure we're at end of range
                if(tOrigDate > tMax) tMax = tMax.AddMonths(1);
                // if the range is less than 3 months, scale to days
                TimeSpan tsScaledDiff = tMax - tMin;
                if (tsScaledDiff.TotalDays < 90)
                {
                    tMin = tMinSave;
                    tMax = tMaxSave;
                    tuTickUnit = DTUnit.Days;
                }
            }
            if (tuTickUnit == DTUnit.Days)
            {
                // Days keeps the minimum at midnight and moves the maximum to the next midnight
                // unless it is exactly midnight already. 10:20 on day 1 to 08:00 on day 5 becomes
                // midnight of day 1 to midnight of day 6, five days, so Days stays.
                tMin = tMin.Date;
                DateTime tOrigDate = tMax;
                tMax = tMax.Date;
                // be sure we're at end of range
                if(tMax < tOrigDate) tMax = tMax.AddDays(1.0);
                // if the range is less than 3 days, scale to hours
                TimeSpan tsScaledDiff = tMax - tMin;
                if (tsScaledDiff.TotalDays < 3)
                {
                    tMin = tMinSave;
                    tMax = tMaxSave;
                    tuTickUnit = DTUnit.Hours;
                }
            }
            if (tuTickUnit == DTUnit.Hours)
            {
                // zero out minutes and seconds
                tsDiff = new TimeSpan(0, 0, tMin.Minute, tMin.Second, tMin.Millisecond);
                // Hours subtracts the minute, second and millisecond parts to floor each limit to
                // the hour. 09:40:10 to 13:05 becomes 09:00 to 14:00, five hours, so Hours stays.
                tMin = tMin - tsDiff;
                DateTime tOrigDate = tMax;
                tsDiff = new TimeSpan(0, 0, tMax.Minute, tMax.Second, tMax.Millisecond);
                tMax = tMax - tsDiff;
                // be sure we're at end of range
                if (tMax < tOrigDate) tMax = tMax.AddHours(1.0);
                // if the range is less than 3 hours, scale to minutes
                TimeSpan tsScaledDiff = tMax - tMin;
                if (tsScaledDiff.TotalHours < 3)
                {
                    tMin = tMinSave;
                    tMax = tMaxSave;
                    tuTickUnit = DTUnit.Minutes;
                }
            }
            if (tuTickUnit == DTUnit.Minutes)
            {
                // zero out seconds
                tsDiff = new TimeSpan(0, 0, 0, tMin.Second, tMin.Millisecond);
                // Minutes floors to the whole minute and rounds the maximum up the same way. A
                // rounded span under three minutes drops to Seconds.
                tMin = tMin - tsDiff;
                DateTime tOrigDate = tMax;
                tsDiff = new TimeSpan(0, 0, 0, tMax.Second, tMax.Millisecond);
                tMax = tMax - tsDiff;
                // be sure we're at end of range
                if (tMax < tOrigDate) tMax = tMax.AddMinutes(1.0);
                // if the range is less than 3 minutes, scale to seconds
                TimeSpan tsScaledDiff = tMax - tMin;
                if (tsScaledDiff.TotalMinutes < 3)
                {
                    tMin = tMinSave;
                    tMax = tMaxSave;
                    tuTickUnit = DTUnit.Seconds;
                }
            }
            if (tuTickUnit == DTUnit.Seconds)
            {
                // zero out milliseconds
                tsDiff = new TimeSpan(0, 0, 0, 0, tMin.Millisecond);
                // Seconds floors to whole seconds. A rounded span under three seconds drops to
                // Milliseconds, which keeps the unrounded limits because no block rounds at that
                // unit.
                tMin = tMin - tsDiff;
                DateTime tOrigDate = tMax;
                tsDiff = new TimeSpan(0, 0, 0, 0, tMax.Millisecond);
                tMax = tMax - tsDiff;
                // be sure we're at end of range
                if (tMax < tOrigDate) tMax = tMax.AddSeconds(1.0);
                // if the range is less than 3 seconds, scale to milliseconds
                TimeSpan tsScaledDiff = tMax - tMin;
                if (tsScaledDiff.TotalSeconds < 3)
                {
                    tMin = tMinSave;
                    tMax = tMaxSave;
                    tuTickUnit = DTUnit.Milliseconds;
                }
            }
        }

        #region override Axis functions

        /// <summary>
        /// Ordered from coarse to fine, the same order in which ScaleTimeRange falls through.
        /// RecalcTicks and MinimumRange-based scaling both treat Milliseconds as the final case.
        /// </summary>
        public enum DTUnit
        {
            Years,
            Months,
            Days,
            Hours,
            Minutes,
            Seconds,
            Milliseconds
        }

        internal override void RecalcTicks()
        {
            // A missing tick font throws before anything else, even when there is no parent to
            // draw on.
            if(fontTicks == null)
            {
                throw new Exception("null fontTicks in DateTimeAxis.RecalcTicks");
            }
            // Without a live parent, the tick list is left exactly as it was.
            if(pcParent == null || pcParent.IsDisposed) return;

            // Everything from clearing the list to assigning priorities happens under one lock on
            // tickList, so code locking the same list never sees it half built.
            lock(tickList)
            {
                tickList.Clear();
                // determine which ticks fit in range at current tickUnit scale
                long lOffset;
                // These locals shadow the tOffset field, which is reached here as this.tOffset.
                // The local tOffset is reused after the switch as the end of the tick loop.
                DateTime tOffset, tSpanEnd;
                int nCount;
                switch (tuTickUnit)
                {
                    case DTUnit.Years:
                        // find number of ticks about for this scale
                        tOffset = this.tOffset;
                        tSpanEnd = this.tOffset + tRange;
                        // Years and months vary in length, so the count steps one calendar unit at
                        // a time until it passes the window end, rounding up: a 2.5-year window
                        // counts 3.
                        nCount = 0;
                        while (tOffset < tSpanEnd)
                        {
                            tOffset = tOffset.AddYears(1);
                            nCount++;
                        }
                        // FindTickCount turns the unit count into a target number of marks. The
                        // step is the number of whole units between marks, at least 1, and the
                        // target is raised if stepping would need more marks. If it returned 6 for
                        // 10 units, the step is 10/5 = 2, and 10/2 = 5 needs no raise.
                        int nTargetTicks = FindTickCount(nCount);
                        nTickStep = nCount / (nTargetTicks - 1);
                        if (nTickStep < 1)
                        {
                            nTickStep = 1;
                        }
                        if (nTargetTicks < (nCount / nTickStep))
                        {
                            nTargetTicks = nCount / nTickStep;
                        }
                        nTicks = nTargetTicks;
                        // now locate first tick on or after start of range
                        tFirstTick = this.tOffset;
                        // Moves back to day 1 of the offset's year, then forward one year if that
                        // lands before the offset. The offset's time of day is carried along.
                        if (tFirstTick.DayOfYear > 1)
                        {
                            tFirstTick = tFirstTick.AddDays(-(tFirstTick.DayOfYear - 1));
                        }
                        if (tFirstTick < this.tOffset)
                        {
                            tFirstTick = tFirstTick.AddYears(1);
                        }
                        break;
                    case DTUnit.Months:
                        // find number of ticks about for this scale
                        tOffset = this.tOffset;
                        tSpanEnd = this.tOffset + tRange;
                        nCount = 0;
                        while (tOffset < tSpanEnd)
                        {
                            tOffset = tOffset.AddMonths(1);
                            nCount++;
                        }
                        nTicks = FindTickCount(nCount);
                        nTickStep = nCount / (nTicks - 1);
                        if (nTickStep < 1)
                        {
                            nTickStep = 1;
                        }
                        if (nTicks < (nCount / nTickStep))
                        {
                            nTicks = nCount / nTickStep;
                        }
                        // now locate first tick on or after start of range
                        tFirstTick = this.tOffset;
                        // Same alignment as Years, using day 1 of the offset's month and a
                        // one-month step forward.
                        if (tFirstTick.Day > 1)
                        {
                            tFirstTick = tFirstTick.AddDays(-(tFirstTick.Day - 1));
                        }
                        if (tFirstTick < this.tOffset)
                        {
                            tFirstTick = tFirstTick.AddMonths(1);
                        }
                        break;
                    case DTUnit.Days:
                        // Fixed-length units use truncating division of the window, so a 10.9-day
                        // window counts 10. The rest of each branch mirrors the step and target
                        // logic of Years.
                        nCount = (int)tRange.TotalDays;
                        nTicks = FindTickCount(nCount);
                        nTickStep = nCount / (nTicks - 1);
                        if (nTickStep < 1)
                        {
                            nTickStep = 1;
                        }
                        if (nTicks < (nCount / nTickStep))
                        {
                            nTicks = nCount / nTickStep;
                        }
                        // now locate first tick on or after start of range
                        tFirstTick = this.tOffset.Date;
                        if (tFirstTick < this.tOffset)
                        {
                            tFirstTick = tFirstTick.AddDays(1);
                        }
                        break;
                    case DTUnit.Hours:
                        nCount = (int)tRange.TotalHours;
                        nTicks = FindTickCount(nCount);
                        nTickStep = nCount / (nTicks - 1);
                        if (nTickStep < 1)
                        {
                            nTickStep = 1;
                        }
                        if (nTicks < (nCount / nTickStep))
                        {
                            nTicks = nCount / nTickStep;
                        }
                        // now locate first tick on or after start of range
                        tFirstTick = this.tOffset;
                        // zero out minutes and seconds
                        TimeSpan tsDiff = new TimeSpan(0, 0, tFirstTick.Minute, tFirstTick.Second,
                            tFirstTick.Millisecond);
                        // Hours, minutes and seconds floor the offset the same way and step one
                        // unit forward if the floor lies before it, giving the first whole unit on
                        // or after the offset.
                        tFirstTick = tFirstTick - tsDiff;
                        if (tFirstTick < this.tOffset)
                        {
                            tFirstTick = tFirstTick.AddHours(1.0);
                        }
                        break;
                    case DTUnit.Minutes:
                        nCount = (int)tRange.TotalMinutes;
                        nTicks = FindTickCount(nCount);
                        nTickStep = nCount / (nTicks - 1);
                        if (nTickStep < 1)
                        {
                            nTickStep = 1;
                        }
                        if (nTicks < (nCount / nTickStep))
                        {
                            nTicks = nCount / nTickStep;
                        }
                        // now locate first tick on or after start of range
                        tFirstTick = this.tOffset;
                        // zero out seconds
                        tsDiff = new TimeSpan(0, 0, 0, tFirstTick.Second,
                            tFirstTick.Millisecond);
                        tFirstTick = tFirstTick - tsDiff;
                        if (tFirstTick < this.tOffset)
                        {
                            tFirstTick = tFirstTick.AddMinutes(1.0);
                        }
                        break;
                    case DTUnit.Seconds:
                        nCount = (int)tRange.TotalSeconds;
                        nTicks = FindTickCount(nCount);
                        nTickStep = nCount / (nTicks - 1);
                        if (nTickStep < 1)
                        {
                            nTickStep = 1;
                        }
                        if (nTicks < (nCount / nTickStep))
                        {
                            nTicks = nCount / nTickStep;
                        }
                        // now locate first tick on or after start of range
                        tFirstTick = this.tOffset;
                        // zero out milliseconds
                        tsDiff = new TimeSpan(0, 0, 0, 0,
                            tFirstTick.Millisecond);
                        tFirstTick = tFirstTick - tsDiff;
                        if (tFirstTick < this.tOffset)
                        {
                            tFirstTick = tFirstTick.AddSeconds(1.0);
                        }
                        break;
                    default:
                        // sub-second by definition
                        nCount = (int)tRange.TotalMilliseconds;
                        nTicks = FindTickCount(nCount);
                        nTickStep = nCount / (nTicks - 1);
                        if (nTickStep < 1)
                        {
                            nTickStep = 1;
                        }
                        if (nTicks < (nCount / nTickStep))
                        {
                            nTicks = nCount / nTickStep;
                        }
                        // now locate first tick on or after start of range
                        tFirstTick = this.tOffset;
                        break;
                }
                // display ticks a bit past visible range
                lOffset = tRange.Ticks;
                // Ticks may continue past the visible end by the factor dTickRange of the window
                // width. If dTickRange were 1.1, a 10-hour window would get ticks up to 11 hours
                // after the offset.
                lOffset = (long)(dTickRange * lOffset);
                tOffset = this.tOffset + new TimeSpan(lOffset);
                for (DateTime tTick = tFirstTick;
                     tTick <= tOffset;
                     )
                {
                    // Each mark stores the same DateTime as value and scaledValue, because this
                    // axis applies no scaling, and starts at priority 0.
                    TickMark tmNew = new TickMark();
                    tmNew.value = tTick;
                    tmNew.scaledValue = tmNew.value;
                    tmNew.priority = 0;
                    // The size check right after adding caps the list at 2 × nTicks + 1 marks.
                    tickList.Add(tmNew);
                    // make sure we arent going overboard
                    if (tickList.Count > (2 * nTicks)) break;
                    // go to next tick
                    switch (tuTickUnit)
                    {
                        case DTUnit.Years:
                            // AddYears and AddMonths step by calendar units, so aligned ticks stay
                            // on year or month starts even though those units differ in length.
                            tTick = tTick.AddYears(nTickStep);
                            break;
                        case DTUnit.Months:
                            tTick = tTick.AddMonths(nTickStep);
                            break;
                        case DTUnit.Days:
                            tTick = tTick.AddDays(nTickStep);
                            break;
                        case DTUnit.Hours:
                            tTick = tTick.AddHours(nTickStep);
                            break;
                        case DTUnit.Minutes:
                            tTick = tTick.AddMinutes(nTickStep);
                            break;
                        case DTUnit.Seconds:
                            tTick = tTick.AddSeconds(nTickStep);
                            break;
                        default:
                            tTick = tTick.AddMilliseconds(nTickStep);
                            break;
                    }
                }
                // determine if any ticks are to be high or low priority
                //    first, all intermediate are mid-priority
                // then if we have 3-9 intermediates, high priority is major gridlines
                switch (tickList.Count)
                {
                    // End marks stay at priority 0. With 3, 4 or 6 marks, every interior mark gets
                    // priority 1. With 5, 7, 8 or 9 marks, selected interior marks get 1 and the
                    // rest 2: 9 marks give indices 2, 4 and 6 priority 1 and indices 1, 3, 5 and 7
                    // priority 2.
                    case 3:
                    case 4:
                    case 6:
                        for (int i = 1; i < (tickList.Count - 1); i++)
                        {
                            tickList[i].priority = 1;
                        }
                        break;
                    case 5:
                        for (int i = 1; i < (tickList.Count - 1); i++)
                        {
                            TickMark tmtmp = tickList[i];
                            if (i == 2)
                            {
                                tmtmp.priority = 1;
                            }
                            else
                            {
                                tmtmp.priority = 2;
                            }
                        }
                        break;
                    case 7:
                        for (int i = 1; i < (tickList.Count - 1); i++)
                        {
                            TickMark tmtmp = tickList[i];
                            if (i == 3)
                            {
                                tmtmp.priority = 1;
                            }
                            else
                            {
                                tmtmp.priority = 2;
                            }
                        }
                        break;
                    case 8:
                        for (int i = 1; i < (tickList.Count - 1); i++)
                        {
                            TickMark tmtmp = tickList[i];
                            if (i == 2 || i == 5)
                            {
                                tmtmp.priority = 1;
                            }
                            else
                            {
                                tmtmp.priority = 2;
                            }
                        }
                        break;
                    case 9:
                        for (int i = 1; i < (tickList.Count - 1); i++)
                        {
                            TickMark tmtmp = tickList[i];
                            if (i == 2 || i == 4 || i == 6)
                            {
                                tmtmp.priority = 1;
                            }
                            else
                            {
                                tmtmp.priority = 2;
                            }
                        }
                        break;
                    default:
                        // Any other count, including 0 to 2 or more than 9, leaves every mark at
                        // priority 0 and only logs.
                        Log("Unexpected tick count (" + tickList.Count + ") in DateTimeAxis RecalcTicks");
                        break;
                }
            }
        }

        public override void SetMap(double dSize, double dInset)
        {
            dPixelSpan = dSize;
            dPixelsInset = dInset;
            // dPixelsPerTick counts pixels per 100-nanosecond DateTime tick of the visible window,
            // not per tick mark. 1000 pixels, inset 0 and a one-day window of 864,000,000,000
            // ticks give about 1.16e-9, and a zero range makes it infinite.
            dPixelsPerTick = (dSize - dInset) / tRange.Ticks;
            RecalcTicks();
        }

        public override double GetMap() => dPixelsPerTick;

        public override double GetInset() => dPixelsInset;

        public override float MapValue(object oValue)
        {
            // Null or a non-DateTime maps to pixel 0 rather than throwing. With the one-day
            // mapping above, a value 12 hours after the offset maps to pixel 500.
            if (oValue == null) return (0);
            if (!(oValue is DateTime)) return (0);
            TimeSpan tspan = (DateTime)oValue - tOffset;
            return (float)(dPixelsInset + (dPixelsPerTick * tspan.Ticks));
        }

        public override float MapRange(object oRange)
        {
            if (oRange == null) return (0);
            // The cast has no type check, so a non-TimeSpan throws. There is no inset here because
            // only a length is measured.
            TimeSpan tspan = (TimeSpan)oRange;
            return (float)(dPixelsPerTick * tspan.Ticks);
        }

        public override object ScreenToWorld(float fScreen)
        {
            // Inverse of MapValue. The cast to long truncates toward zero, dropping any fraction
            // of a tick.
            TimeSpan tspan = new TimeSpan((long)((fScreen - dPixelsInset)
                / dPixelsPerTick));
            return (tOffset + tspan);
        }

        public override object ScreenRangeToWorld(float fRange)
        {
            return new TimeSpan((long)(fRange / dPixelsPerTick));
        }

        public override string GetValueString(object oValue, string sFormat)
        {
            DateTime tNew = (DateTime)oValue;
            // A caller format wins. Otherwise the resource format depends on the tick unit and on
            // which date components of the window start and end differ.
            if (sFormat != null && sFormat.Length > 0)
            {
                return tNew.ToString(sFormat);
            }
            DateTime tStart = tOffset;
            DateTime tEnd = tOffset + tRange;
            // Each flag compares only one component, so a window from the 5th of one month to the
            // 5th of the next sets bDiffMonths but not bDiffDays.
            var bDiffDays = (tStart.Day != tEnd.Day);
            var bDiffMonths = (tStart.Month != tEnd.Month);
            var bDiffYears = (tStart.Year != tEnd.Year);
            if (tuTickUnit == DTUnit.Years)
            {
                return tNew.ToString(Properties.Resources.TimeAxis_Years_Format);
            }
            else if (tuTickUnit == DTUnit.Months)
            {
                return tNew.ToString(Properties.Resources.TimeAxis_Months_Format);
            }
            else if (tuTickUnit == DTUnit.Days)
            {
                // Days, Hours and Minutes switch to fuller formats when the window crosses a year,
                // month or day. Seconds checks only the day, and Years, Months and Milliseconds
                // each use a single format.
                if (bDiffYears)
                {
                    return tNew.ToString(Properties.Resources.TimeAxis_YearsDays_Format);
                }
                return tNew.ToString(Properties.Resources.TimeAxis_Days_Format);
            }
            else if (tuTickUnit == DTUnit.Hours)
            {
                if (bDiffYears)
                {
                    return tNew.ToString(Properties.Resources.TimeAxis_YearsHours_Format);
                }
                if (bDiffMonths)
                {
                    return tNew.ToString(Properties.Resources.TimeAxis_MonthsHours_Format);
                }
                if (bDiffDays)
                {
                    return tNew.ToString(Properties.Resources.TimeAxis_DaysHours_Format);
                }
                return tNew.ToString(Properties.Resources.TimeAxis_Hours_Format);
            }
            else if (tuTickUnit == DTUnit.Minutes)
            {
                if (bDiffYears)
                {
                    return tNew.ToString(Properties.Resources.TimeAxis_YearsMinutes_Format);
                }
                if (bDiffMonths)
                {
                    return tNew.ToString(Properties.Resources.TimeAxis_MonthsMinutes_Format);
                }
                if (bDiffDays)
                {
                    return tNew.ToString(Properties.Resources.TimeAxis_DaysMinutes_Format);
                }
                return tNew.ToString(Properties.Resources.TimeAxis_Minutes_Format);
            }
            else if (tuTickUnit == DTUnit.Seconds)
            {
                if (bDiffDays)
                {
                    return tNew.ToString(Properties.Resources.TimeAxis_DaysSeconds_Format);
                }
                return tNew.ToString(Properties.Resources.TimeAxis_Seconds_Format);
            }
            else
            {
                return tNew.ToString(Properties.Resources.TimeAxis_Subsecond_Format);
            }
        }

        public override string GetDifferenceString(object oVal1, object oVal2,
            string sFormat)
        {
            string sForm = "G6";
            if (sFormat != null && sFormat.Length > 0)
            {
                sForm = sFormat;
            }
            DateTime tBase = (DateTime)oVal1;
            TimeSpan tSpan = (DateTime)oVal2 - tBase;
            // The span is made non-negative, so the argument order does not matter.
            if (tSpan.Ticks < 0) tSpan = tSpan.Negate();
            string sRes = "";
            // Years, Months and Days all report the difference in days, while Seconds and
            // Milliseconds both report seconds. For example, 1,500 ms with the default G6 gives
            // 1.5 followed by the seconds postfix.
            if ((tuTickUnit == DTUnit.Years) ||
                (tuTickUnit == DTUnit.Months) ||
                tuTickUnit == DTUnit.Days)
            {
                sRes = tSpan.TotalDays.ToString(sForm) + " "
                    + Properties.Resources.TimeAxis_Days_Postfix;
            }
            else if (tuTickUnit == DTUnit.Hours)
            {
                sRes = tSpan.TotalHours.ToString(sForm) + " "
                    + Properties.Resources.TimeAxis_Hours_Postfix;
            }
            else if (tuTickUnit == DTUnit.Minutes)
            {
                sRes = tSpan.TotalMinutes.ToString(sForm) + " "
                    + Properties.Resources.TimeAxis_Minutes_Postfix;
            }
            else
            {
                sRes = tSpan.TotalSeconds.ToString(sForm) + " "
                    + Properties.Resources.TimeAxis_Seconds_Postfix;
            }
            return sRes;
        }

        public override object GetDifference(object oVal1, object oVal2)
        {
            DateTime oStart = (DateTime)oVal1;
            DateTime oEnd;
            if (oVal2 == null)
            {
                // A null end is replaced with DateTime tick 0, so the result is the start's
                // distance from DateTime.MinValue.
                oEnd = new DateTime(0);
            }
            else
            {
                oEnd = (DateTime)oVal2;
            }
            TimeSpan oSpan = oEnd - oStart;
            if (oSpan.Ticks < 0) oSpan = oSpan.Negate();
            return oSpan;
        }

        public override void CenterSpanToLimits(object oCenter, object oSpan,
            out object oMin, out object oMax)
        {
            DateTime tCenter = (DateTime)oCenter;
            TimeSpan tSpan = (TimeSpan)oSpan;
            // Halving truncates, so an odd span of 5 ticks gives limits 2 ticks either side, a
            // total width of 4.
            long lDiff = tSpan.Ticks / 2;
            TimeSpan tsDiff = new TimeSpan(lDiff);
            oMin = tCenter - tsDiff;
            oMax = tCenter + tsDiff;
        }

        public override object AdjustValue(object oVal, object oMag, bool bIncrement)
        {
            // Shifts a DateTime by a TimeSpan in either direction. DateTime arithmetic throws if
            // the result leaves the representable range.
            DateTime tVal = (DateTime)oVal;
            TimeSpan tMag = (TimeSpan)oMag;
            if (bIncrement)
            {
                tVal += tMag;
            }
            else
            {
                tVal -= tMag;
            }
            return tVal;
        }

        protected void NormalizeRange()
        {
            // The parameterless form notifies the parent, and every zoom and pan operation uses
            // it.
            NormalizeRange(true);
        }

        protected void NormalizeRange(bool bNotify)
        {
            // Clamping applies only under bLimitZoomPan. The window is widened to tMinimumRange
            // when a minimum is set, and a window at least as wide as the full scale is pinned to
            // tMinimum. Pan bounds are enforced by PanUp and PanDown, not here.
            if (bLimitZoomPan)
            {
                if ((MinimumRange != null) &&
                    (tRange < tMinimumRange))
                {
                    tRange = tMinimumRange;
                }
                if (tRange >= (tMaximum - tMinimum))
                {
                    tOffset = tMinimum;
                }
            }
            // set tickUnit at given chart size (1000 pixels)
            if (tRange.TotalDays >= 1095)   // 3 years
            {
                // The unit here comes from the window width, using the same three-unit limits as
                // ScaleTimeRange's rounding checks. Halving a 4-day window to 2 days therefore
                // switches ticks from Days to Hours.
                tuTickUnit = DTUnit.Years;
            }
            else if (tRange.TotalDays >= 90)    // 3 months
            {
                tuTickUnit = DTUnit.Months;
            }
            else if (tRange.TotalDays >= 3)
            {
                tuTickUnit = DTUnit.Days;
            }
            else if (tRange.TotalHours >= 3)
            {
                tuTickUnit = DTUnit.Hours;
            }
            else if (tRange.TotalMinutes >= 3)
            {
                tuTickUnit = DTUnit.Minutes;
            }
            else if (tRange.TotalSeconds >= 3)
            {
                tuTickUnit = DTUnit.Seconds;
            }
            else
            {
                tuTickUnit = DTUnit.Milliseconds;
            }
            // Ticks are rebuilt on every call, including when bNotify is false.
            RecalcTicks();
            if (bNotify && pcParent != null)
            {
                pcParent.RefreshDisplay(LayoutChange.Range, paType);
                pcParent.NotifyAxisScaleChange(paType);
            }
            Log("NormalizeRange:  tMinimum = " + tMinimum
                + " tMaximum = " + tMaximum
                + " tRange = " + tRange
                + " tOffset = " + tOffset);
        }

        public override void GetRangeLimits(out object oRMin, out object oRMax)
        {
            // Reports the visible window, not the full-scale limits.
            oRMin = tOffset;
            oRMax = tOffset + tRange;
            Log("DateTimeAxis.GetRangeLimits: oRMin = " + oRMin
                + "  oRMax = " + oRMax);
        }

        public override void GetRangeOffset(out object oRange, out object oOffset)
        {
            oRange = tRange;
            oOffset = tOffset;
        }

        public override void SetRangeOffset(object oRange, object oOffset,
            bool bNotify, bool bNormalize = true)
        {
            Log("SetRangeOffset:  oRange = " + oRange + " oOffset = " + oOffset);
            // Range and offset are taken as given. With bNormalize false, the tick unit and ticks
            // stay as they were, but the parent is still notified.
            tRange = (TimeSpan)oRange;
            tOffset = (DateTime)oOffset;
            if (bNormalize)
            {
                NormalizeRange(bNotify);
            }
            else
            {
                if (bNotify && pcParent != null)
                {
                    pcParent.RefreshDisplay(LayoutChange.Range, paType);
                    pcParent.NotifyAxisScaleChange(paType);
                }
            }
        }

        public override object MinimumRange
        {
            get
            {
                // Two ticks is the floor. The getter reports null at or below it, and the setter
                // stores it for null or any value not larger, so this property never sets
                // tMinimumRange below 2 ticks.
                TimeSpan tsMinPossible = new TimeSpan(2);
                if (tMinimumRange <= tsMinPossible)
                {
                    return null;
                }
                return tMinimumRange;
            }
            set
            {
                TimeSpan tsMinPossible = new TimeSpan(2);
                if (value != null)
                {
                    if ((TimeSpan)value > tsMinPossible)
                    {
                        tMinimumRange = (TimeSpan)value;
                    }
                    else
                    {
                        tMinimumRange = new TimeSpan(2);
                    }
                }
                else
                {
                    tMinimumRange = new TimeSpan(2);
                }
            }
        }

        // ZOOM/PAN operations - available based on paFeature
        public override void ZoomIn()
        {
            // No zoom happens once the window is already below the minimum. Otherwise the halved
            // window is clamped up to the minimum.
            if (tRange < tMinimumRange) return;
            // FixedCenter keeps the midpoint: offset + R/4 with range R/2 leaves it at offset +
            // R/2, so 00:00 to 08:00 becomes 02:00 to 06:00. Other modes keep the left edge.
            if (zoomMode == ZoomMethod.FixedCenter)
            {
                // move to 1/4 point before halving interval
                tOffset += TimeSpan.FromTicks(tRange.Ticks / 4);
            }
            tRange = TimeSpan.FromTicks(tRange.Ticks / 2);
            if (tRange < tMinimumRange)
            {
                tRange = tMinimumRange;
            }
            NormalizeRange();
        }

        public override void ZoomIn(object about)
        {
            if (tRange < tMinimumRange) return;
            DateTime tAbout = (DateTime)about;
            // move to 1/4 point before halving interval
            tOffset = tAbout - TimeSpan.FromTicks(tRange.Ticks / 4);
            tRange = TimeSpan.FromTicks(tRange.Ticks / 2);
            if (tRange < tMinimumRange)
            {
                tRange = tMinimumRange;
            }
            NormalizeRange();
        }

        public override void ZoomOut()
        {
            // Under bLimitZoomPan, an overwide window is cut to the full scale, and a full-width
            // window only snaps to tMinimum and returns before NormalizeRange runs.
            if (bLimitZoomPan)
            {
                if (tRange > (tMaximum - tMinimum))
                {
                    tRange = tMaximum - tMinimum;
                }
                if (tRange >= (tMaximum - tMinimum))
                {
                    if (tOffset != tMinimum)
                    {
                        tOffset = tMinimum;
                    }
                    return;
                }
            }
            // FixedCenter moves the offset back by R/2 before doubling, which keeps the midpoint.
            // Other modes grow only to the right.
            if (zoomMode == ZoomMethod.FixedCenter)
            {
                // halve the interval before doubling
                tOffset -= TimeSpan.FromTicks(tRange.Ticks / 2);
            }
            tRange = tRange + tRange;
            NormalizeRange();
        }

        public override void ZoomOut(object about)
        {
            if (bLimitZoomPan)
            {
                if (tRange > (tMaximum - tMinimum))
                {
                    tRange = tMaximum - tMinimum;
                }
                if (tRange >= (tMaximum - tMinimum))
                {
                    if (tOffset != tMinimum)
                    {
                        tOffset = tMinimum;
                    }
                    return;
                }
            }
            DateTime tAbout = (DateTime)about;
            // Centers the doubled window on the given point, starting at about − R with width 2R.
            // Afterwards, only NormalizeRange's full-width pin to tMinimum applies.
            tOffset = tAbout - tRange;
            tRange = tRange + tRange;
            NormalizeRange();
        }

        public override void PanUp()
        {
            // Moves by half a window. Under bLimitZoomPan the end is first kept at or before
            // tMaximum and then the start at or after tMinimum, so a window wider than the full
            // scale ends up at tMinimum.
            TimeSpan tsShift = TimeSpan.FromTicks(tRange.Ticks / 2);
            tOffset += tsShift;
            if (bLimitZoomPan)
            {
                if ((tOffset + tRange) > tMaximum)
                {
                    tOffset = tMaximum - tRange;
                }
                if (tOffset < tMinimum)
                {
                    tOffset = tMinimum;
                }
            }
            NormalizeRange();
        }

        public override void PanDown()
        {
            // Same as PanUp, but toward earlier times.
            TimeSpan tsShift = TimeSpan.FromTicks(tRange.Ticks / 2);
            tOffset -= tsShift;
            if (bLimitZoomPan)
            {
                if ((tOffset + tRange) > tMaximum)
                {
                    tOffset = tMaximum - tRange;
                }
                if (tOffset < tMinimum)
                {
                    tOffset = tMinimum;
                }
            }
            NormalizeRange();
        }

        public override void ResetZoomPan()
        {
            // Restores the full-scale window and notifies through NormalizeRange.
            tRange = tMaximum - tMinimum;
            tOffset = tMinimum;
            NormalizeRange();
        }

        #endregion

        #region methods not implemented

        protected override void UnscaleRangeOffset() { }
        protected override void RescaleRangeOffset(bool bNotify) { }
        internal override void AdjustRange(bool bNotify)
        {
            // Recomputes from the raw data limits, letting include bounds widen them.
            AdjustRange(tRawMinimum, tRawMaximum, false, bNotify);
        }

        internal override void AdjustRange(object oDataMinimum,
            object oDataMaximum, bool bIgnoreIncludes, bool bNotify)
        {
            DateTime tMinScaled, tMaxScaled;

            // Both data arguments must be boxed DateTime, even when a fixed or user scale
            // overrides them.
            DateTime tDataMin = (DateTime)oDataMinimum;
            DateTime tDataMax = (DateTime)oDataMaximum;
            // Precedence runs fixed scale, then user scale, then data with includes. Only the last
            // is rounded by ScaleTimeRange, so fixed and user limits are used exactly as given.
            if (bFixedScale)
            {
                if (tFixedMinimum.HasValue)
                {
                    tMinimum = tFixedMinimum.Value;
                }
                else
                {
                    tMinimum = tDataMin;
                }
                if (tFixedMaximum.HasValue)
                {
                    tMaximum = tFixedMaximum.Value;
                }
                else
                {
                    tMaximum = tDataMax;
                }
                // Inverted or equal limits get a one-second span: a fixed minimum of 10:00 with
                // data ending at 09:00 gives 10:00 to 10:00:01.
                if (tMaximum <= tMinimum) tMaximum = tMinimum + new TimeSpan(0, 0, 1);
            }
            else if (bUserScale)
            {
                if (tUserMinimum.HasValue)
                {
                    tMinimum = tUserMinimum.Value;
                }
                else
                {
                    tMinimum = tDataMin;
                }
                if (tUserMaximum.HasValue)
                {
                    tMaximum = tUserMaximum.Value;
                }
                else
                {
                    tMaximum = tDataMax;
                }
                if (tMaximum <= tMinimum) tMaximum = tMinimum + new TimeSpan(0, 0, 1);

            }
            else
            {
                tMinScaled = tDataMin;
                tMaxScaled = tDataMax;
                // Includes only widen the data span, never narrow it.
                if (!bIgnoreIncludes)
                {
                    if ((oIncludeMin != null) && (tIncludeMin < tMinScaled))
                    {
                        tMinScaled = tIncludeMin;
                    }
                    if ((oIncludeMax != null) && (tIncludeMax > tMaxScaled))
                    {
                        tMaxScaled = tIncludeMax;
                    }
                }
                ScaleTimeRange(ref tMinScaled, ref tMaxScaled);
                tMinimum = tMinScaled;
                tMaximum = tMaxScaled;
            }

            // Every path ends in full-scale view, with the window equal to the new limits.
            tRange = tMaximum - tMinimum;
            tOffset = tMinimum;
            NormalizeRange(bNotify);
            // With bNotify, the parent gets these refresh and scale-change calls in addition to
            // the ones made inside NormalizeRange.
            if (bNotify && pcParent != null)
            {
                pcParent.RefreshDisplay(LayoutChange.Range, paType);
                pcParent.NotifyAxisScaleChange(paType);
            }
        }

        /// <summary>
        /// No data transform applies to time values, and ScaleValue and UnscaleValue below return
        /// their argument.
        /// </summary>
        public override DataTransforms ValidTransforms => DataTransforms.None;

        public override ContextMenuFeatures ValidContextMenuFeatures => ContextMenuFeatures.ZoomPan | ContextMenuFeatures.Test;

        internal override object ScaleValue(object oValue) => oValue;

        internal override object UnscaleValue(object oValue) => oValue;
        #endregion
        /// <summary>
        /// Floor for the window width in DateTime ticks. At 2 ticks, MinimumRange reports null.
        /// </summary>
        protected TimeSpan tMinimumRange = new TimeSpan(2);
        /// <summary>
        /// Full-scale limits after rounding or overrides. Zoom and pan stay inside them when
        /// bLimitZoomPan is set.
        /// </summary>
        protected DateTime tMinimum;
        protected DateTime tMaximum;
        /// <summary>
        /// Data limits exactly as passed to SetFullRange, which AdjustRange rescales from.
        /// </summary>
        protected DateTime tRawMinimum;
        protected DateTime tRawMaximum;
        /// <summary>
        /// Optional overrides, where a null bound falls back to the data limit.
        /// </summary>
        protected DateTime? tFixedMinimum;
        protected DateTime? tFixedMaximum;
        protected DateTime? tUserMinimum;
        protected DateTime? tUserMaximum;
        
        /// <summary>
        /// Include extremes, meaningful only while oIncludeMin or oIncludeMax is non-null.
        /// </summary>
        protected DateTime tIncludeMin;
        protected DateTime tIncludeMax;
        /// <summary>
        /// Visible window width and start, so tOffset + tRange is the window end.
        /// </summary>
        protected TimeSpan tRange;
        protected DateTime tOffset;
        /// <summary>
        /// Current tick unit, written by ScaleTimeRange and NormalizeRange and read by RecalcTicks
        /// and the label methods.
        /// </summary>
        protected DTUnit tuTickUnit = DTUnit.Days;
        protected DateTime tFirstTick;
        /// <summary>
        /// Target mark count and units between marks from the last RecalcTicks.
        /// </summary>
        protected int nTicks;
        protected int nTickStep;
        /// <summary>
        /// Pixels per DateTime tick, with 10.0 applying until SetMap is called.
        /// </summary>
        protected double dPixelsPerTick = 10.0;
        protected double dPixelsInset;
    }
}
