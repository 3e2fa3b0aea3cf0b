using System;
using System.Diagnostics;
using System.Drawing;
using System.Collections.Generic;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// NumericAxis is an Axis class that handles an floating point or integer data.
	/// </summary>
	public class NumericAxis : Axis
	{
		protected double	dRawMaximum = 100.0;
		protected double	dRawMinimum;
		protected double?	dFixedMinimum = null;
		protected double?	dFixedMaximum = null;
		protected double?	dUserMinimum = null;
		protected double?	dUserMaximum = null;
		protected double	dIncludeMin;
		protected double	dIncludeMax;
		protected double	dataMinimum;
		protected double	dataMaximum = 100.0;
		
		protected double	dRange = 100.0;
		protected double	dOffset;
		protected double	dPixelsPerUnit = 1.0;
		protected double	dPixelsInset;
		protected double 	dFirstTick;
		protected double	dTickUnit = 2.0;
		protected double	dMinimumRange = 0.00001;
		protected double	dTickStep = 20.0;
		
		protected bool		bIncludeZero;
		protected bool		bSymAboutZero;
		
		protected double	dSaveMin;
		protected double	dSaveMax;
		
		protected double	minLogValue = 1e-10;
		protected int		forceTickCount = 0;			// 0 == Not Set
		
		public NumericAxis()
		{
			Log("Constructor - NumericAxis");
		}
	
		public override bool FixedScaleSupported
		{
			get { return (true); }
		}
		
		public override bool UserScaleSupported
		{
			get { return (true); }
		}
	
		/// Chart will always encompass zero?  (Only applies when there is no
		/// user or fixed scale.)
		public bool	IncludeZero
		{
			get { return (bIncludeZero); }
			set { bIncludeZero = value; }
		}
		
		/// Chart range is made symmetric about zero?
		public bool SymmetricAboutZero
		{
			get { return (bSymAboutZero); }
			set { bSymAboutZero = value; }
		}
		
		public override string GetAxisPrefix()
		{
			return ("");
		}
		/// <summary>
		/// DataMinimum as object
		/// </summary>
		public override object	Minimum
		{
			get
			{
				return ((float)(ScaleValue (dataMinimum)));
			}
			set
			{
				dataMinimum = UnscaleValue(DrawingMath.ToDouble (value));
			}
		}
		/// <summary>
		/// DataMinimum as double
		/// </summary>
		protected virtual double dMinimum
		{
			get
			{
				return (Math.Round (ScaleValue (dataMinimum), 8));
			}
			set
			{
				dataMinimum = UnscaleValue(value);
			}
		}
		
		/// <summary>
		/// DataMaximum as object
		/// </summary>
		public override object	Maximum
		{
			get
			{
				return ((float)(ScaleValue (dataMaximum)));
			}
			set
			{
				dataMaximum = UnscaleValue(DrawingMath.ToDouble (value));
			}
		}
		protected virtual double	dMaximum
		{
			get
			{
				return ( Math.Round (ScaleValue (dataMaximum), 8));
			}
			set
			{
				dataMaximum = UnscaleValue(value);
			}
		}
		internal override object Range
		{
			get { return(dRange); }
			set
			{
				 dRange = Math.Round (ToDouble (value), 8);
				Log ("NumericAxis.Range(set): dRange = " + dRange.ToString());
			}
		}
		internal override object Offset
		{
			get { return(dOffset); }
			set
			{
				 dOffset = Math.Round (ToDouble (value), 8);
				Log ("NumericAxis.Offset(set): dOffset = " + dOffset.ToString());
			}
		}
		
		public override object CenterValue
		{
			get { return (dOffset + dRange / 2.0); }
		}
		
		public override bool	AtFullRange
		{
			get
			{ 
				return (dRange >= (dMaximum - dMinimum));
			}
		}
		
		public override bool	AtMinRange
		{
			get { return (dRange <= dMinimumRange); }
		}
		 
		public override bool	AtPanMin
		{
			get
			{ 
				return (dOffset <= dMinimum); 
			}
		 }
		
		public override bool	AtPanMax
		{
			get
			{ 
				return (dOffset >= dMaximum - dRange); 
			}
		 }
		
		public override void	SetFullRange(object oDataMin, object oDataMax, bool bNotify)
		{
			DataTransforms	save = transforms;
			// The New flag is cleared while this method calls ScaleValue internally. It is
			// restored before AdjustRange, so AdjustRange sees the caller's flags.
			transforms &= ~DataTransforms.New;	// clear the new flag - we don't want a new transform for internal use

			// A null limit gives the default range 0..1 with a tick unit of 0.1.
			if (oDataMin == null  ||  oDataMax == null)
			{
				Log("SetFullRange");
				dMinimum = 0.0;
				dMaximum = 1.0;
				dRawMinimum = 0.0;
				dRawMaximum = 1.0;
				dTickUnit = 0.1;
			}
			else
			{
				Log("SetFullRange:  oDataMin = " + oDataMin.ToString() + "  oDataMax = " + oDataMax.ToString());

				// record the data limits
				dRawMinimum = ToDouble (oDataMin);
				dRawMaximum = ToDouble (oDataMax);
			
				double		lo, hi;
			
				if (bIncludeZero)
				{
					lo = hi = 0.0;
					if (dRawMinimum < lo)
						lo = dRawMinimum;
					if (dRawMaximum > hi)
						hi = dRawMaximum;
				}
				else
				{
					lo = dRawMinimum;
					hi = dRawMaximum;
				}
			
				// compute good range and tick mark values
				ScaleNumericRange(ref lo, ref hi);
				dMinimum = Math.Round (lo, 8);
				dMaximum = Math.Round (hi, 8);
			}
			
			// compute minLogValue for this data set
			if (dRawMinimum > 0)
				minLogValue = Math.Pow (10.0, Math.Floor (Math.Log10 (dRawMinimum)));
			else
				minLogValue = 1e-10;
				
			Log ("dRawMinimum = " + dRawMinimum.ToString() + "  minLogValue = " + minLogValue.ToString());

			transforms = save;
			AdjustRange(bNotify);	
		}
		
		public override void SetFixedScale(object oFixMin, object oFixMax, bool bNotify)
		{
			string sMin = (oFixMin == null) ? "null" : oFixMin.ToString();
			string sMax = (oFixMax == null) ? "null" : oFixMax.ToString();
			Log("SetFixedScale:  oFixMin = " + sMin + "  oFixMax = " + sMax
				+ " bNotify = " + bNotify.ToString());
			
			dFixedMinimum = null;
			if (oFixMin != null)
				dFixedMinimum = ToDouble (oFixMin);
			
			dFixedMaximum = null;
			if (oFixMax != null)
				dFixedMaximum = ToDouble (oFixMax);
			
			// bFixedScale follows whether either limit is set, so passing two nulls switches the
			// fixed scale off.
			bFixedScale = FixedScaleAvailable; 
			AdjustRange(bNotify);	
		}
		
		public override bool	FixedScaleAvailable
		{
			get { return (dFixedMinimum != null  || dFixedMaximum != null); }
		}
		
		public override void	ClearFixedScale(bool bNotify)
		{
			Log("ClearFixedScale:  bNotify = " + bNotify.ToString());
			
			dFixedMinimum = null;
			dFixedMaximum = null;
			bFixedScale = false;
			AdjustRange(bNotify);
		}
		
		public override bool	GetFixedScale(out object oMin, out object oMax)
		{
			oMin = oMax = null;
			if (!FixedScaleAvailable)
				return (false);
			
			oMin = dFixedMinimum;
			oMax = dFixedMaximum;
			return (true);
		}
		
		public override void SetUserScale(object oUsrMin, object oUsrMax, bool bNotify)
		{
			string sMin = (oUsrMin == null) ? "null" : oUsrMin.ToString();
			string sMax = (oUsrMax == null) ? "null" : oUsrMax.ToString();
			
			Log("SetUserScale:  oUsrMin = " + sMin + "  oUsrMax = " + sMax
				+ " bNotify = " + bNotify.ToString());
			
			dUserMinimum = null;
			if (oUsrMin != null)
				dUserMinimum = ToDouble (oUsrMin);
			
			dUserMaximum = null;
			if (oUsrMax != null)
				dUserMaximum = ToDouble (oUsrMax);
			
			// A time is recorded only when at least one limit is set. GetUserScale returns this
			// time.
			if (oUsrMin == null && oUsrMax == null)
				_userLimitSetTime = null;
			else
				_userLimitSetTime = DateTime.Now;

			bUserScale = UserScaleAvailable;		
			
			if (bNotify && pcParent != null)
				pcParent.NotifyAxisUserLimitChange ();
			
			AdjustRange(bNotify);
		}
		
		public override bool	UserScaleAvailable
		{
			get { return (dUserMinimum != null  || dUserMaximum != null); }
		}
		
		public override void	ClearUserScale(bool bNotify)
		{
			Log("ClearUserScale:  bNotify = " + bNotify.ToString());
			
			dUserMinimum = null;
			dUserMaximum = null;
			bUserScale = false;
			_userLimitSetTime = null;
			
			if (bNotify && pcParent != null)
				pcParent.NotifyAxisUserLimitChange ();
			
			AdjustRange(bNotify);
		}
		
		public override void	GetUserScale(out object oMin, out object oMax, out DateTime? set)
		{
			oMin = dUserMinimum;
			oMax = dUserMaximum;
			set = _userLimitSetTime;
		}
		
		public override void	IncludeInRange(object oValue, bool bNotify, bool bReset)
		{
			if (bReset)
			{
				oIncludeMin = null;			// flag no values
				oIncludeMax = null;			// flag no values
			}
			
			bool	bNeedToCheck = false;
			double	dVal = ToDouble (oValue);
			// The include window only grows. A null marker means it is empty, so the first value
			// sets both ends. AdjustRange runs only when an end moves.
			if (oIncludeMin == null  ||  dVal < dIncludeMin)
			{
				dIncludeMin = dVal;
				oIncludeMin = dIncludeMin;
				bNeedToCheck = true;
			}
			if (oIncludeMax == null  ||  dVal > dIncludeMax)
			{
				dIncludeMax = dVal;
				oIncludeMax = dIncludeMax;
				bNeedToCheck = true;
			}
			
			if (bNeedToCheck)
				AdjustRange(bNotify);
		}
		
		public override void	TrueRange(bool bNotify)
		{
			oIncludeMin = null;			// flag no values
			oIncludeMax = null;			// flag no values
		
			AdjustRange(bNotify);
		}
		
		internal override void AdjustRange(bool bNotify)
		{
			AdjustRange (dRawMinimum, dRawMaximum, false, bNotify);
		}
		
		internal override void AdjustRange(object oDataMinimum, object oDataMaximum, bool bIgnoreIncludes,
			bool bNotify)
		{
			double dMin = DrawingMath.ToDouble (oDataMinimum);
			double dMax = DrawingMath.ToDouble (oDataMaximum);

			// The priority is fixed over user over automatic. A missing fixed or user end falls
			// back to the data limit. A reversed or empty span is widened by 1e-10, so dRange is
			// never zero or negative.
			if (this.bFixedScale)
			{
				// Both set?
				if (dFixedMinimum != null)
					dMinimum = (double)dFixedMinimum;
				else
					dMinimum = dMin;				
				if (dFixedMaximum != null)
					dMaximum = (double) dFixedMaximum;
				else
					dMaximum = dMax;
				dMinimum = Math.Round (ScaleValue (dMinimum), 8);
				dMaximum = Math.Round (ScaleValue (dMaximum), 8);
				if (dMaximum <= dMinimum)
				{
					dMaximum = dMinimum + 0.0000000001;
				}
			}
			else if (this.bUserScale)
			{
				if (dUserMinimum != null)
					dMinimum = (double)dUserMinimum;
				else if (!bIgnoreIncludes  &&  oIncludeMin != null)
					dMinimum = Math.Min (dMin, dIncludeMin);
				else
					dMinimum = dMin;
				if (dUserMaximum != null)
					dMaximum = (double) dUserMaximum;
				else if (!bIgnoreIncludes  &&  oIncludeMax != null)
					dMaximum = Math.Max (dMax, dIncludeMax);
				else
					dMaximum = dMax;
					
				dMinimum = Math.Round (ScaleValue (dMinimum), 8);
				dMaximum = Math.Round (ScaleValue (dMaximum), 8);
				if (dMaximum <= dMinimum)
				{
					dMaximum = dMinimum + 0.0000000001;
				}
			}
			else
			{
				double	lo, hi;
				
				// AutoRange
				if (bIncludeZero)
				{
					lo = hi = 0.0;
					if (dMin < lo)
						lo = dMin;
					if (dMax > hi)
						hi = dMax;
				}
				else
				{
					lo = dMin;
					hi = dMax;
				}

				if (!bIgnoreIncludes)
				{
					if (oIncludeMin != null  &&  dIncludeMin < lo)
						lo = dIncludeMin;
					if (oIncludeMax != null  &&  dIncludeMax > hi)
						hi = dIncludeMax;
				}

				// NOTE:  Hack...
				//  I added the ScaleValue() returns because otherwise,
				//  the MultiTraceAxis tries to duplicate them by applying 
				//  Fft scale transforms to the raw signal limits (with lots
				//  of infinity values), leading to negative infinity limits
				//  and a crash.
				//  What would really be nice would be a way to link the raw
				//  signal limits with the squared fft values in the same
				//  axis label region without doing it this way...
				lo = ScaleValue (lo);
				hi = ScaleValue (hi);
			
				// Compute good range and tick mark values
				ScaleNumericRange(ref lo, ref hi);
				dMinimum = Math.Round (lo, 8);
				dMaximum = Math.Round (hi, 8);
				
				// This branch is reached only if bUserScale is set, and the else-if above excludes
				// that.
				if (bUserScale)						// should never happen...
				{
					if (dUserMinimum != null)
						dMinimum = Math.Round (ScaleValue ((double)dUserMinimum), 8);
					if (dUserMaximum != null)
						dMaximum = Math.Round (ScaleValue ((double)dUserMaximum), 8);
					if (dMaximum <= dMinimum)
					{
						dMaximum = dMinimum + 0.0000000001;
					}
				}
			}
			
			// Fitting to the full range resets zoom and pan, because offset and range are set to
			// the entire computed span.
			dRange = Math.Round (dMaximum - dMinimum, 8);
			dOffset = Math.Round (dMinimum, 8);
			Log ("NumericAxis.AdjustRange: dRange = " + dRange.ToString() + "  dOffset = " + dOffset.ToString());
			
			RecalcTicks();
			
			if (bNotify  &&  pcParent != null)
			{
				pcParent.RefreshDisplay (LayoutChange.Range, paType);
				pcParent.NotifyAxisScaleChange (paType);
			}
		}
		
		protected override void	UnscaleRangeOffset()
		{
			// The window is saved in raw data units, so it survives a change of transforms.
			// RescaleRangeOffset maps it back through the new scale.
			dSaveMin = UnscaleValue (dOffset);
			dSaveMax = UnscaleValue (dOffset + dRange);
		}
		
		protected override void	RescaleRangeOffset(bool bNotify)
		{
			dOffset = Math.Round (ScaleValue(dSaveMin), 8);
			dRange = Math.Round (ScaleValue(dSaveMax) - dOffset, 8);
			Log ("NumericAxis.ResceleRangeOffset: dRange = " + dRange.ToString() + "  dOffset = " + dOffset.ToString());

			// The Number might be out-of-range since the data could have been changed -- 
			// recalculate min/max from the counter/char data
			RecalcTicks ();
			if (bNotify  &&  pcParent != null)
				pcParent.RefreshDisplay (LayoutChange.Range, paType);
		}
		
		public override void GetDataLimits(out object oMin, out object oMax)
		{
			double	dMn, dMx;
			
			GetDataLimits (out dMn, out dMx);
			oMin = dMn;
			oMax = dMx;
		}
		
		protected virtual void GetDataLimits(out double dMin, out double dMax)
		{
			if (bIncludeZero)
			{
				dMin = dMax = 0;
				if (dRawMinimum < dMin)
					dMin = dRawMinimum;
				if (dRawMaximum > dMax)
					dMax = dRawMaximum;
			}
			else
			{
				dMin = dRawMinimum;
				dMax = dRawMaximum;
			}
				
			if (oIncludeMin != null  &&  dIncludeMin < dMin)
				dMin = dIncludeMin;
			if (oIncludeMax != null  &&  dIncludeMax > dMax)
				dMax = dIncludeMax;
		}
		
		protected virtual void GetScaledDataLimits(out double dMin, out double dMax)
		{
			GetDataLimits (out dMin, out dMax);
			dMin = ScaleValue (dMin);
			dMax = ScaleValue (dMax);
		}
		
		/// <summary>
		/// Utility to scale data to a "Nice" range for display.
		/// </summary>
		/// <param name="oMin">Pass in actual min.  Pass back adjusted min.</param>
		/// <param name="oMax">Pass in actual max.  Pass back adjusted max.</param>
		internal override void ScaleRange(ref object oMin, ref object oMax)
		{
			double	dMin = (double)oMin;
			double	dMax = (double)oMax;
			
			ScaleNumericRange (ref dMin, ref dMax);
			oMin = dMin;
			oMax = dMax;
		}
		
		/// <summary>
		/// Utility to compute the order of magnitude of a value.
		/// </summary>
		/// <param name="dVal">A value of any sign or magnitude.</param>
		/// <returns>Order of magnitude of the value between +308 and -308.</returns>
		protected double	OrderOfMagnitude(double dVal)
		{
			double	dAbs = Math.Abs (dVal);
			
			// Magnitudes below 1e-10 count as order 0 instead of Log10 going toward negative
			// infinity.
			if (dAbs < 0.0000000001)
				return (0);
				
			return (Math.Floor (Math.Log10 (dAbs)));
		}
		
		/// <summary>
		/// Utility to compute the mantissa of a value.
		/// </summary>
		/// <param name="dVal">A value of any sign or magnitude.</param>
		/// <returns>Mantissa of the value between 0 and 10.</returns>
		protected double	Mantissa(double dVal)
		{
			double	dAbs = Math.Abs (dVal);
			
			if (dAbs < 0.0000000001)
				return (0);
				
			double	dExp = Math.Pow (10, Math.Floor (Math.Log10 (dAbs)));		// e.g. 0.02e-4 = 0.2e-5
			double	dMant = dVal / dExp;
			
			// This traces when the value is not an exact integer multiple of its power of ten.
			// Rounding to 3 places lets 1-2-5 checks match values with round-off, for example
			// 1.9999999 becomes 2.
			if (dMant != Math.Floor (dMant))
				Trace.WriteLine ("Non integer dMant = " + dMant.ToString());
				
			return (Math.Round (dMant, 3));
		}
		
		
		/// <summary>
		/// Function to decrease 1-2-5-10 interval
		/// </summary>
		/// <param name="interval">A 1-2-5 value that should be reduced in size.</param>
		/// <returns>1-2-5 smaller value</returns>
		protected double ReduceInterval(double interval)
		{
			double dMant = Mantissa (interval);
			
			// The steps from 5 go to 2, from 2 to 1, and from 1 to 0.5. Any other mantissa throws,
			// so callers must pass 1-2-5 values only.
			if (dMant == 5.0)
				return (Math.Round (interval * 0.4, 6));		// shrink a bit slower if we start with mantissa 5
			else if (dMant == 2.0)
				return (Math.Round (interval * 0.5, 6));
			else if (dMant == 1.0)
				return (Math.Round (interval * 0.5, 6));
			else
				throw new ArgumentException ("ReduceInterval: non-interval value specified");
		}
		
		
		/// <summary>
		/// Function to increase 1-2-5-10 interval
		/// </summary>
		/// <param name="interval">A 1-2-5 value that should be increased in size.</param>
		/// <returns>1-2-5 larger value</returns>
		protected double IncreaseInterval(double interval)
		{
			double dMant = Mantissa (interval);
			
			// The steps go from 1 to 2, from 2 to 5, and from 5 to 10.
			if (dMant == 5.0)
				return (Math.Round (interval * 2.0, 6));
			else if (dMant == 2.0)
				return (Math.Round (interval * 2.5, 6));
			else if (dMant == 1.0)
				return (Math.Round (interval * 2.0, 6));
			else
				throw new ArgumentException ("IncreaseInterval: non-interval value specified");
		}
		
		/// <summary>
		/// Utility to compute the range and tick unit based on raw data range.
		/// </summary>
		/// <param name="dMin">Raw minimum value.</param>
		/// <param name="dMax">Raw maximum value.</param>
		/// <param name="dp10tick">Order of magnitude of tick interval.</param>
		/// <param name="factor">Factor of magnitude of tick interval.</param>
		protected void	ComputeTickUnit(double dMin, double dMax, out double dp10tick,
										out double factor)
		{
			// order of magnitude of min and max
			double	p10Min, mMin;
			GetOrder (dMin, out p10Min, out mMin);
			
			double	p10Max, mMax;
			GetOrder (dMax, out p10Max, out mMax);
			
			// order of magnitude of range
			double p10Range, mRange;
			GetOrder (dMax - dMin, out p10Range, out mRange);

			// order of magnitude of tick change			
			if (p10Range < p10Min  &&  p10Range < p10Max)
				dp10tick = p10Range;
			else if (mMin == 0.0)			// min is at power of 10?
				dp10tick = p10Max;
			else if (mMax == 0.0)			// Max is at power of 10?
				dp10tick = p10Min;
			else
			{
				dp10tick = p10Min;
				if (p10Max > dp10tick)
					dp10tick = p10Max;
			}
				
			// initial tick unit - just keep making smaller until we have two ticks
			factor = 1;
			dTickUnit = dp10tick * factor;
			while ((dMax - dMin) / dTickUnit < 2.0)
			{
				factor = ReduceInterval (factor);
				dTickUnit = dp10tick * factor;
			}
			
			while ((dMax - dMin) / dTickUnit > 2.0)
			{
				factor = IncreaseInterval (factor);
				dTickUnit = dp10tick * factor;
			}
		}
		
		
		/// <summary>
		/// Utility to scale data to a "Nice" range for display
		/// </summary>
		/// <param name="dMin">Pass in actual min, pass back adjusted min.</param>
		/// <param name="dMax">Pass in actual max, pass back adjusted max.</param>
		protected void ScaleNumericRange(ref double dMin, ref double dMax)
		{
			double	dStartMin = dMin;
			double	dStartMax = dMax;
			
			// Fix problematic data ranges first
			if (dMax <= dMin  ||  Math.Abs (dMax - dMin) < 0.0000000001)
			{
				if (MinimumRange != null)
				{
					double	dHalfRange = dMin;		// we use dHalfWidth as an intermediate - see next two usages
		
					dMin = dHalfRange - ScaleValue (dMinimumRange) / 2;
					dMax = dHalfRange + ScaleValue (dMinimumRange) / 2;
				}
				else
				{
					// for really small ranges, we have to go down in magnitude to get a "nice" number
					// to make the range really small
					if (dMax <= dMin)
					{
						// we only care about the order of magnitude
						double	dp10, dMant;
						GetOrder (dMin, out dp10, out dMant);
						// Pick something needs a lot smaller range.
						dp10 /= 10;
						dMin = dMin - dp10;
						dMax = dMin + 2.0 * dp10;
					}
					
					// still not Big enough?
					if (Math.Abs (dMax - dMin) < 0.0000000001)
					{
						if (dMin == 0.0)
						{
							dMax = 0.0000000001;
						}
						else if (dMax == 0.0)
						{
							dMin = -0.0000000001;
						}
						else
						{
							double	dt = 0.0000000001 - Math.Abs (dMax - dMin);
							dMin = dMin - dt / 2;
							dMax = dMax + dt / 2;
						}
					}
				}
				
				// The restart point is reset so the 10% margin below is measured against the
				// repaired span and not the empty one.
				dStartMin = dMin;
				dStartMax = dMax;
			}
			
			// impose minimum range limit
			if (MinimumRange != null  &&  dMax - dMin < ScaleValue (dMinimumRange))
			{
				double	dHalf = (dMin + dMax) / 2;
				
				dMin = dHalf - ScaleValue (dMinimumRange) / 2;		// Yes, replacing dMin!
				dMax = dHalf + ScaleValue (dMinimumRange) / 2;		// Yes, replacing dMax!!
			}

			// compute good range and tick mark values
			double	dp10tick;
			double	factor;
			
			ComputeTickUnit (dMin, dMax, out dp10tick, out factor);
			
			double	dp10new = dTickUnit;
			
			// make the over-run on the scaled interval nice and small - 10% seems OK
			double	dMarg = 0.1 * (dStartMax - dStartMin);
			
			// We need the margin to be the same scale as the range.
			dMin = dp10new * Math.Floor (dMin / dp10new);
			dMax = dp10new * Math.Ceiling (dMax / dp10new);
			
			while (Math.Abs (dMin - dStartMin) > dMarg  ||  Math.Abs (dMax - dStartMax) > dMarg)
			{
				// re-adjust the tick unit
				factor = ReduceInterval (factor);
				dp10new = dp10tick * factor;

				// Over-run max scaled interval
				dMin = dp10new * Math.Floor (dStartMin / dp10new);
				dMax = dp10new * Math.Ceiling (dStartMax / dp10new);
			}
			
			// impose symmetry about zero if requested
			if (bSymAboutZero)
			{
				// Symmetry is applied after snapping. For example, -3..8 becomes -8..8.
				double	dt = Math.Max (Math.Abs (dMin), Math.Abs (dMax));
				dMin = -dt;
				dMax = dt;
			}
			
			Log("ScaleNumericRange:  dMin = " + dMin.ToString() + "  dMax = " + dMax.ToString() + "  dTickUnit = " + dTickUnit.ToString());
		}
		
		/// <summary>
		/// When set, this count replaces the label-measuring search in RecalcTicks.
		/// </summary>
		public int	ForceTickCount
		{
			get { return (forceTickCount); }
			set
			{
				if (value <= 0)
					forceTickCount = 0;
				else
					forceTickCount = value;
			}
		}
		
		internal override void RecalcTicks()
		{
			float				val;
			
			// Make sure we're fully initialized
			if (fontTicks == null)
				throw new Exception ("null fontTicks in NumericAxis.RecalcTicks");
				
			// No reasonable ticks?
			if (dPixelsPerUnit * dRange < 10)
				return;

			// Let somebody call us before we're done with the initialization
			if (pcParent == null  ||  pcParent.IsDisposed)
				return;
			
			// start out with whatever ends up being a 4/8/16 character format
			// - back off as needed for the actual range/tick-rate
			tickDecimals = null;
			
			// tickList is rebuilt only inside this lock. Every return path from here on leaves the
			// list in a consistent state, even if it is empty.
			lock (tickList)
			{
				tickList.Clear();
				
				// could happen in setting axis limits on an empty axis
				if (Math.Abs (dTickUnit) < 0.0000000001)
					return;
			
				// if a logarithmic scale, create the tick marks in a special manner
				if ((transforms & DataTransforms.Log) != 0)
				{
					dTickStep = 1.0;
					
					// In log mode dRange is measured in decades, so ticks is the number of whole
					// decades shown. For example, a range of 1e-2..1e5 gives dRange 7, so ticks is
					// 7 and the decade step becomes 2.
					int			ticks = (int)Math.Floor (dRange / dTickStep);
					
					// Between 10^0 and 10^9 is max for readable range (0 to 7).
					if (ticks > 6)
					{
						// let's downsize to 10^0 to 10^3
						dTickStep = 2;
					}
					
					// Many decades - one major tick per decade step
					if (ticks > 3)
					{
						// Major ticks fall on whole exponents only. Ceiling skips a partial first
						// decade. For example, an offset of -1.3 starts at -1, which is 10^-1.
						dFirstTick = Math.Ceiling (dOffset);
						double	dTop = dOffset + dRange;
						
						for (double dTick = dFirstTick; dTick <= dTop; dTick += dTickStep)
						{
							val = (float)UnscaleValue (dTick);
							
							TickMark	tick = new TickMark();
							tick.value = val;
							tick.scaledValue = (float)dTick;
							tick.priority = 0;
							tickList.Add(tick);
						}
						
						return;
					}
					
					// Skip places that are not reasonable scales
					if (ticks <= 3)
					{
						// start with an order of magnitude just below where the first data lives
						double	dOrder, dMant;
						
						GetOrder (UnLogValue (dOffset), out dOrder, out dMant);
						// When the data does not start on an exact power, the mantissa is rounded
						// up to the next whole multiple. For example, 0.0034 gives order 0.001 and
						// mantissa 3.4, so the first tick is 0.004.
						dMant = Math.Ceiling (dMant);			// ceiling is one decade below floor
						
						// up to an order of magnitude above the top value
						double	dMax = UnLogValue (dOffset + dRange);
						
						// collect 1's, 2's, and 5's per decade.
						double		d = dOrder * dMant;
						
						while (d <= dMax)
						{
							val = (float)UnscaleValue (LogValue (d));
							
							TickMark	tick = new TickMark();
							tick.value = val;
							tick.scaledValue = (float)LogValue (d);
							if (dMant == 1.0)
								tick.priority = 0;		// integer decade major tick
							else if (dMant == 5.0)
								tick.priority = 1;		// minor tick
							else
								tick.priority = 2;
							tickList.Add(tick);
							
							dMant += 1.0;
							// After mantissa 9 the next tick is 1 in the next decade. For example,
							// 0.009 is followed by 0.01.
							if (dMant >= 10.0)
							{
								dOrder *= 10.0;
								dMant = 1.0;
							}
							
							d = dOrder * dMant;						
						}
						
						// If there aren't a bunch of ticks, we need to subdivide the decade.
						if (tickList.Count <= 3.0 * dTickRange)
						{
							// Now start over...
							tickList.Clear();
							
							// Divide the order of magnitude nearest by 10
							GetOrder (UnLogValue (dOffset), out dOrder, out dMant);

							// In the subdivided pass, dt is the start mantissa rounded up to a
							// tenth, so the ticks then step by one tenth of the decade. For
							// example, with mantissa 3.42, dt is 3.5 and dStart is 3.5 times the
							// order.
							double	dt = Math.Ceiling (10 * dMant) / 10;
							dMant = Math.Ceiling (dMant);
															
							double	dStart = dt * dOrder;
							dMant = 10.0 * (dt - dMant);
							if (dMant < 1.0)
								dMant = 1;

							// Step uses the next order of magnitude
							dOrder /= 10.0;
							
							d = dStart;
							while (d <= dMax)
							{
								val = (float)UnscaleValue (LogValue (d));
								
								TickMark	tick = new TickMark();
								tick.value = val;
								tick.scaledValue = (float)LogValue (d);
								if (dMant == 1.0)
									tick.priority = 0;		// integer decade major tick
								else if (dMant == 5.0)
									tick.priority = 1;		// minor tick
								else
									tick.priority = 2;
								tickList.Add(tick);
								
								dMant += 1.0;
								if (dMant >= 10.0)
								{
									dOrder *= 10.0;
									dMant = 1.0;
								}
								
								d = dStart + dOrder * dMant;	
							}
						}
						
						return;
					}
				}
				else	// normal linear axis
				{
					double	dMin = dOffset;
					double	dMax = dOffset + dRange;
					dMin = Math.Round (dMin, 4);
					dMax = Math.Round (dMax, 4);
					
					// Nothing to see here...
					if (dMax - dMin < 0.0000000001)
						return;
					
					if (bSymAboutZero)
						dMin = -(dMax = Math.Max (Math.Abs (dMin), Math.Abs (dMax)));

					double	dMant, dOrder;
					ComputeTickUnit (dMin, dMax, out dOrder, out dMant);
					
					double	dp10new = dTickUnit;

					// Compute reasonable ordinate intervals for checking fits
					if (forceTickCount > 0)
					{
						// For a forced count of N ticks the target step is span/(N-1), because N
						// ticks enclose N-1 gaps. The two loops then move along the 1-2-5 ladder.
						// The increase loop ends at or above the target, and the reduce loop can
						// then go below it. For example, with span 10 and N=6 the target is 2, and
						// the 1-2-5 ladder reaches exactly 2.
						double	intv = (dMax - dMin) / (double) Math.Max (forceTickCount - 1, 1);
						while (dp10new < intv)
							dp10new = IncreaseInterval (dp10new);
						while (dp10new > intv)
							dp10new = ReduceInterval (dp10new);
					}
					else
					{
						// Try out possible displays using the scope color/value formats
						List<TargetTickSet>	alTargets = new List<TargetTickSet> ();
						
						// 10000 vertical positions at sig figs is probably too many -
						// this is just a guided guess for initial greedy algorithm
						int		iTicks = 11;
						
						// Loop for an approximate interval and the exact format
						float		wide = (float)(dPixelsPerUnit * dRange);
						bool		bVert = rotateTicks;
						
						// The largest label times the tick count should not take more than
						// 60% of the axis for a comfortable fit.
						float			maxPct = 0.6F;
						
						Graphics		gr = null;
						
						if (pcParent != null)
							gr = pcParent.CreateGraphics();
						
						// Initial search is just geometric steps of interval.
						int		ticks = 1 + (int)Math.Floor (Math.Round ((dMax - dMin) / dp10new, 6));
						// This is a greedy search. Each pass tries a 1-2-5 step that is one notch
						// smaller, measures the labels, and keeps the candidate if it fits. The
						// search stops once a step would give 11 or more ticks.
						do
						{
							dTickStep = dp10new;
							
							// Divide by ten to get a zero starting point
							//  since the zeroth here is always on the ordinate
							if (dMin <= 0.0  &&  dMax >= 0.0)
								dFirstTick = 0.0;
							else
								dFirstTick = Math.Round (dTickUnit * Math.Ceiling (dMin / dTickUnit), 6);
								
							// Fine adjust - the subtraction avoids internal round-off leading to an extra tick
							while (dFirstTick - 0.9 * dTickStep >= dMin)
								dFirstTick -= dTickStep;
							
							// local optimization for working out the best fit of tick labels for a suggested
							// ordinate placement
							double		avgWd = 0.0;
							double		valWd;
							
							double		avgSigfigs = 0.0;
							double		sigfigs;
							
							// just count the number of sig figs in the interval spacing once
							double		sigFigsStep = 0.0;
							string		sVal = dTickStep.ToString (formatTicks);
							CheckString (sVal, out valWd, out sigfigs);
							sigFigsStep = sigfigs;
							
							double			avgSigFigs2 = 0.0;

							// Find out how dense the grid labels are in this possible format setting
							ticks = 0;
							float			maxHt = 1.0f;
							// Each tick value is rounded to 10 places, and the 0.1-step slack lets
							// a top tick that round-off puts just above dMax still be included.
							for (double d = dFirstTick; (d = Math.Round (d, 10)) <= dMax + 0.1 * dTickStep; d += dTickStep)
							{				
								if (d != 0.0  &&  Math.Abs(d) < 0.0000000001)
									d = 0.0;
								
								sVal = d.ToString (formatTicks);
								
								CheckString (sVal, out valWd, out sigfigs);
								
								// gr is null when pcParent is null, but the early return on a
								// missing parent in this method makes that path unreachable here.
								SizeF	size = gr.MeasureString (sVal, fontTicks);
								
								// compute total length of string in requested direction
								if (bVert)
								{
									avgWd += size.Height;
									if (size.Height > maxHt)
										maxHt = size.Height;
								}
								else
								{
									avgWd += size.Width;
									if (size.Width > maxHt)
										maxHt = size.Width;
								}
								
								avgSigfigs += valWd;
								avgSigFigs2 += sigfigs;
								
								++ticks;
							}
								
							// A candidate is kept only if it has at least two ticks and the widest
							// label times the tick count uses no more than 60% of the axis length.
							// For example, with 6 labels of 40 px on a 500 px axis, 240/500 is
							// 0.48, so the candidate passes.
							if (ticks >= 2  &&  !(maxHt * ticks / wide > maxPct))
							{
								avgSigfigs /= ticks;
								avgWd /= ticks;
								avgSigFigs2 /= ticks;
				
								// A lower fact wins. It adds the step's significant figures to the
								// average label length and the average significant figures, then
								// divides by the count, so more ticks and shorter labels both
								// score better.
								double	fact = (sigFigsStep + avgSigfigs + avgSigFigs2) / ticks;
								
								TargetTickSet	tts = new TargetTickSet();
								tts.ticks = ticks;
								tts.interval = dp10new;
								tts.first = dFirstTick;
								tts.avgWd = avgSigfigs;
								tts.sigfigs = avgSigFigs2;
								tts.sigFigsStep = sigFigsStep;
								tts.fact = fact;
								alTargets.Add (tts);
							}
							
							dp10new = ReduceInterval (dp10new);
							
							ticks = 1 + (int)Math.Floor (Math.Round ((dMax - dMin) / dp10new, 6));
						}
						while (ticks < iTicks);
						
						if (gr != null)
							gr.Dispose();

						if (alTargets.Count > 0)
						{
							// There will be at least one solution we may choose from
							double	leastFact = 0.0;
							int		leastIdx = -1;
							
							for (int i = 0; i < alTargets.Count; ++i)
							{
								TargetTickSet	tts = alTargets[i];
								
								// leastFact of 0 or less marks "nothing picked yet", so the first
								// candidate is always taken.
								if (leastFact <= 0.0  ||  tts.fact < leastFact)
								{
									leastFact = tts.fact;
									leastIdx = i;
								}
							}
							
							TargetTickSet	choose = alTargets[leastIdx];
							dTickStep = choose.interval;
							dFirstTick = choose.first;
							
						}
						else
						{
							// The greedy algorithm (convergent search on target ticks)	wasn't able to 
							// figure out a way to space the ordinate ticks so there were enough horizontal
							// labels that fit
							dTickStep = dRange;
							dFirstTick = dOffset;
						}
					}
					
					// Reverse engineer the number of decades in the step tick
					//  to decide how more right-side granularity we need on each label
					
					double	dptick = Math.Floor (Math.Log10 (dTickStep));
					int		tickDigits = 5;
					
					if (dptick >= 1)
						tickDigits = 0;					// Big number, large magnitude (format will pick the right number of digits to show
					else
						tickDigits = 1 + (int)Math.Abs (dptick);
						
					if (tickDigits < 0)
						tickDigits = 0;
					// Avoid near-zero round-off noise in formatting to string
					if (tickDigits > 15)
						tickDigits = 15;
					
					tickDecimals = tickDigits;
					
					// Be careful not to let accumulated floating point error change the count of ticks from iTicks.
					// Accumulated error may change d from negative to positive, which leads to an extraneous tick.
					for (double d = dFirstTick; (d = Math.Round (d, 10)) <= dMax + 0.1 * dTickStep; d += dTickStep)
					{
						// 0.0 is a weird value -- below is an edge case to avoid noisy rounding near zero
						if (d != 0.0 && Math.Abs(d) < 0.0000000001)
							d = 0.0;
							
						double	dForm = Math.Round (d, tickDigits);
						val = (float)UnscaleValue (dForm);
						
						TickMark	tick = new TickMark();
						tick.value = val;
						tick.scaledValue = (float)dForm;
						tick.priority = 0;		// major tick
						
						tickList.Add(tick);
					}
					
					// Set up half-ticks
					int			gridTickCount = tickList.Count;
					
					// These tick counts pick which inner ticks are drawn less strongly. The end
					// ticks always keep priority 0. A midpoint or the thirds get 1, and the rest
					// get 2 or 3.
					switch (gridTickCount)
					{
						case 3:
						case 4:
						case 6:
							for (int i = 1; i < tickList.Count - 1; ++i)
							{
								tickList[i].priority = 1;
							}
							break;
							
						case 5:
							for (int i = 1; i < tickList.Count - 1; ++i)
							{
								TickMark	tick = tickList[i];
								if (i == 2)
									tick.priority = 1;
								else
									tick.priority = 2;
							}
							break;
							
						case 7:
							for (int i = 1; i < tickList.Count - 1; ++i)
							{
								TickMark	tick = tickList[i];
								if (i == 3)
									tick.priority = 1;
								else
									tick.priority = 2;
							}
							break;
							
						case 8:
							for (int i = 1; i < tickList.Count - 1; ++i)
							{
								TickMark	tick = tickList[i];
								if (i == 2  ||  i == 5)
									tick.priority = 1;
								else
									tick.priority = 2;
							}
							break;
							
						case 9:
							for (int i = 1; i < tickList.Count - 1; ++i)
							{
								TickMark	tick = tickList[i];
								if (i == 4)
									tick.priority = 1;
								else if (i == 2  ||  i == 6)
									tick.priority = 2;
								else
									tick.priority = 3;
							}
							break;
							
						case 10:
							for (int i = 1; i < tickList.Count - 1; ++i)
							{
								TickMark	tick = tickList[i];
								
								if (i == 3  ||  i == 6)
									tick.priority = 1;
								else
									tick.priority = 2;
							}
							break;
							
						case 11:
							for (int i = 1; i < tickList.Count - 1; ++i)
							{
								TickMark	tick = tickList[i];
								
								if (i == 5)
									tick.priority = 1;
								else
									tick.priority = 2;
							}
							break;
							
						default:
							Log ("Unexpected tick count (" + tickList.Count.ToString() + ") in NumericAxis RecalcTicks");
							break;
					}
				}
			}
		}
		
		
		/// <summary>
		/// Utilities for computing labels from values.
		/// </summary>
		/// <param name="sVal">String of text representation.</param>
		/// <param name="width">Width on target screen.</param>
		/// <param name="sigFigs">Number of significant figures being shown in the string.</param>
		public void CheckString (string sVal, out double width, out double sigFigs)
		{
			int		offset;
			bool	bZero;
			
			// The width is the number of characters, not the pixels.
			width = (double)sVal.Length;

			// Trim the "non-valued" portion of the string (e.g. "0" in "20", "." in "20.0", ".00" in "20.00")
			offset = sVal.Length - 1;
			// offset ends on the last character that is neither '0' nor '.', so trailing zeros and
			// decimal points are not counted as significant figures. For example, in "20.00"
			// offset falls on '2'.
			for (int i = sVal.Length - 1; i >= 0; --i)
			{
				if (sVal[i] != '0'  &&  sVal[i] != '.')
				{
					offset = i;
					break;
				}
			}
			
			// Count the number of "valued" digits in the string
			sigFigs = 0.0;
			bZero = true;

			// skip heading zeroes and periods
			for (int i = 0; i <= offset; ++i)
			{
				if (!bZero  ||  sVal[i] != '0')
				{
					// stop ignoring zero's after the first one that
					//  didn't precede the pattern start
					if (bZero)
						bZero = false;
						
					// ignore decimal points
					if (sVal[i] == '.')
						continue;
					
					// Numeral?  Otherwise, probably reached the end of the numeric string.
					if (!char.IsNumber (sVal[i]))
						break;
						
					sigFigs += 1.0;
				}
			}
		}
		
		/// <summary>
		/// Utility function to return the axis' logarithmic setting.
		/// </summary>
		/// <param name="dValue">Un-transformed data value.</param>
		/// <returns>Transformed axis value</returns>
		internal double UnLogValue(double dValue)
		{
			if ((transforms & DataTransforms.Log) != 0)
				dValue = Math.Pow (10.0, dValue);
				
			return (dValue);
		}
		/// <summary>
		/// Utility function to convert to the axis' logarithmic scaling.
		/// </summary>
		/// <param name="dValue">Un-transformed data value.</param>
		/// <returns>Transformed axis value</returns>
		internal double LogValue(double dValue)
		{
			if ((transforms & DataTransforms.Log) != 0)
			{
				// Values at or below the floor are clamped to log10(MinLogValue), so zero and
				// negative data never reach Math.Log10.
				if (dValue <= MinLogValue)
					return (Math.Log10 (MinLogValue));
				else
					return (Math.Log10 (dValue));
			}
				
			return (dValue);
		}
		
		/// <summary>
		/// Utility function to return the axis' logarithmic setting.
		/// </summary>
		/// <param name="dValue">Un-transformed data value.</param>
		/// <returns>Transformed axis value</returns>
		internal double UnDecibelValue(double dValue)
		{
			if ((transforms & DataTransforms.Log) != 0)
				dValue = Math.Pow (10.0, dValue / 20.0);
				
			return (dValue);
		}
		/// <summary>
		/// Utility function to convert to the axis' logarithmic scaling.
		/// </summary>
		/// <param name="dValue">Un-transformed data value.</param>
		/// <returns>Transformed axis value</returns>
		internal double DecibelValue(double dValue)
		{
			if ((transforms & DataTransforms.Log) != 0)
			{
				if (dValue <= MinLogValue)
					return (20.0 * Math.Log10 (MinLogValue));
				else
					return (20.0 * Math.Log10 (dValue));
			}
				
			return (dValue);
		}
		
		protected virtual double MinLogValue
		{
			get
			{
				double	dVal = minLogValue;
				
				// The floor is moved through the same linear transform as the data, so it is
				// compared in the same units inside ScaleValue.
				if ((transforms & DataTransforms.Linear) != 0)
					dVal = scaleCoeff0 + scaleCoeff1 * dVal;
					
				return (dVal);
			}
		}
		
		/// <summary>
		/// dMag is the power of ten at or below |dVal|, and dMul is the signed multiplier. For
		/// example, -0.034 gives 0.01 and -3.4. Values near zero give 1 and 0, and callers treat
		/// that as "at a power of ten".
		/// </summary>
		protected void GetOrder(double dVal, out double dMag, out double dMul)
		{
			double	dAbs = Math.Abs (dVal);
			if (dAbs < 0.0000000001)
			{
				// dMul is 0 here, which ComputeTickUnit reads as "value sits on a power of ten".
				dMag = 1.0;
				dMul = 0.0;
				return;
			}

			dMag = Math.Pow (10, Math.Floor (Math.Log10 (dAbs)));
			dMul = dVal / dMag;
		}
		
		public override void SetMap (double dSize, double dInset)
		{
			dPixelSpan = dSize;
			dPixelsInset = dInset;
			// The pixels per data unit use the span minus the inset. A zero dRange gives infinity,
			// and RecalcTicks then handles that through its 10-pixel test.
			dPixelsPerUnit = (dSize - dInset) / dRange;
			
			RecalcTicks();
		}
		
		public static float DecibelVRef
		{
			get { return ((float)_decibelVRef); }
			set
			{
				if (_decibelVRef != value)
					_decibelVRef = value;
			}
		}
		protected static double _decibelVRef = 1.0;
		
		/// <summary>
		/// The order is linear, then log, then decibel. UnscaleValue undoes them in reverse.
		/// Changing either order breaks round trips. For example, with coefficients 0 and 2 and Log
		/// set, 50 becomes 100, which then becomes 2.
		/// </summary>
		protected override double ScaleValue(double dValue)
		{
			double	dVal = dValue;
			
			// order matters...
			if ((transforms & DataTransforms.Linear) != 0)
                dVal = scaleCoeff0 + scaleCoeff1 * dValue;
			if ((transforms & DataTransforms.Log) != 0)
			{
				if (dVal <= MinLogValue)
					dVal = Math.Log10 (MinLogValue);
				else
					dVal = Math.Log10 (dVal);
			}
			
			// decibel charting
			if ((transforms & DataTransforms.Decibel) != 0)
			{
				// With a reference of 1, a value of 10 gives 20 dB. Values at or below the floor
				// are clamped to the floor's dB value.
				if (dVal <= MinLogValue)
					dVal = 20.0 * Math.Log10 (MinLogValue / _decibelVRef);
				else
					dVal = 20.0 * Math.Log10 (dVal / _decibelVRef);
			}

			return (dVal);
		}
		
		protected override double UnscaleValue(double dValue)
		{
			double	dVal = dValue;
			
			// log charting
			if ((transforms & DataTransforms.Log) != 0)
			{
				// The exponent is clamped to ±25, so Math.Pow cannot overflow or underflow for
				// extreme screen positions in a log view.
				if (dVal > 25)
					dVal = 25;
				if (dVal < -25)
					dVal = -25;
				
				dVal = Math.Pow (10, dVal);
			}
			
			// decibel charting
			if ((transforms & DataTransforms.Decibel) != 0)
                dVal = _decibelVRef * Math.Pow (10.0, dVal / 20.0);
			
			// last, undo the linear scaling
			if ((transforms & DataTransforms.Linear) != 0)
				dVal = (dVal - scaleCoeff0) / scaleCoeff1;
				
			return (dVal);
		}
		
		public override double GetMap()
		{
			return (dPixelsPerUnit);
		}
		
		public override double GetInset()
		{
			return (dPixelsInset);
		}
		
		public override float MapValue(object oValue)
		{
			// handles nulls from user-requested transforms rejects
			if (oValue == null)
				return (0.0f);
				
			double dVal = ToDouble (oValue);
					
			// screen = inset + pixelsPerUnit × (value - offset). For example, with an inset of 10,
			// 2 px/unit and offset 5, the value 8 maps to 16.
			return ((float)(dPixelsInset + (dPixelsPerUnit * (dVal - dOffset))));
		}
		
		public override float MapRange(object oRange)
		{
			// handles nulls from user-requested transforms rejects
			if (oRange == null)
				return (0.0f);

			double dRng = ToDouble (oRange);
					
			return ((float)(dPixelsPerUnit * dRng));
		}
		
		public override float ScaleMapRange(object oRange, object oCenter)
		{
			double dRng = ToDouble (oRange);
			double dCen = ToDouble (oCenter);
			double	dMin = dCen - dRng / 2.0;
			double	dMax = dCen + dRng / 2.0;

			dMin = ScaleValue (dMin);
			dMax = ScaleValue (dMax);
			
			return ((float)(dPixelsPerUnit * Math.Abs (dMax - dMin)));
		}
	
		public override object ScreenToWorld(float fScreen)
		{
			// This is the exact inverse of MapValue, but the result is truncated to float
			// precision.
			return ((float)(((fScreen - dPixelsInset) / dPixelsPerUnit) + dOffset));
		}
		
		public override object ScreenRangeToWorld(float fRange)
		{
			return((float)(fRange / dPixelsPerUnit));
		}
		
		public override object UnscaleScreenRangeToWorld(float fRange, float fCenter)
		{
			// limits of the drag rectangle horizontally
			float		fMin = fCenter - fRange / 2.0f;
			float		fMax = fCenter + fRange / 2.0f;
			
			// get real units
			object		oMin = ScreenToWorld (fMin);
			object		oMax = ScreenToWorld (fMax);
			
			// unscale if log
			oMin = UnscaleValue (oMin);
			oMax = UnscaleValue (oMax);

			// get the absolute range
			return (AdjustValue (oMax, oMin, false));
		}
		
		public override string GetValueString (object oValue, string sFormat)
		{
			float		fVal = ToFloat (oValue);
				
			if (sFormat != null  &&  sFormat.Length > 0)
				return (fVal.ToString (sFormat));
			else
				return (fVal.ToString ("G6"));
		}
		
		public override string GetUnLogValueString (object oValue, string sFormat)
		{
			double		dVal = ToDouble (oValue);
			if ((transforms & DataTransforms.Log) != 0)
				dVal = Math.Pow (10.0, dVal);
				
			if (sFormat != null  &&  sFormat.Length > 0)
				return (dVal.ToString (sFormat));
			else
				return (dVal.ToString ("G6"));
		}
		
		public override string GetDifferenceString (object oVal1, object oVal2, string sFormat)
		{
			float		fV1 = ToFloat (oVal1);
			float		fDelta = Math.Abs (ToFloat (oVal2) - fV1);
				
			if (sFormat != null  &&  sFormat.Length > 0)
				return (fDelta.ToString (sFormat));
			else
				return (fDelta.ToString ("G6"));
		}
		
		public override object GetDifference (object oVal1, object oVal2)
		{
			// to allow for a start value of null (i.e. charting dormant)
			float		fV1 = ToFloat (oVal1);

			// A null second value means charting has not started, so the first value is returned
			// as the difference.
			if (oVal2 == null)
				return (fV1);
			else
				return (Math.Abs (ToFloat (oVal2) - fV1));
		}
		
		public override void CenterSpanToLimits (object oCenter, object oSpan, out object oMin, out object oMax)
		{
			float		fCentr = ToFloat (oCenter);
			float		fSpan = ToFloat (oSpan);

			oMin = fCentr - fSpan / 2.0f;
			oMax = fCentr + fSpan / 2.0f;
		}
		
		public override object AdjustValue (object oVal, object oMag, bool bIncrement)
		{
			float		fVal = ToFloat (oVal);
			float		fMag = ToFloat (oMag);
			
			if (bIncrement)
				fVal += fMag;
			else
				fVal -= fMag;
				
			return (fVal);
		}
		
		public override string GetUnLogDifferenceString (object oVal1, object oVal2, string sFormat)
		{
			double		dV1 = DrawingMath.ToDouble (oVal1);
			if ((transforms & DataTransforms.Log) != 0)
				dV1 = Math.Pow (10.0, dV1);
				
			double		dV2 = DrawingMath.ToDouble (oVal2);
			if ((transforms & DataTransforms.Log) != 0)
				dV2 = Math.Pow (10.0, dV2);
				
			float		fDelta = (float)Math.Abs(dV2 - dV1);
				
			if (sFormat != null  &&  sFormat.Length > 0)
				return (fDelta.ToString (sFormat));
			else
				return (fDelta.ToString ("G6"));
		}
		
		protected void NormalizeRange()
		{
			NormalizeRange (true);
		}
		
		protected virtual void NormalizeRange(bool bNotify)
		{
			// keep the range sane
			if (bLimitZoomPan)
			{
				// The limits are applied in this order: widen to the minimum range, shrink to the
				// full range, then slide the offset into [dMinimum, dMaximum - dRange].
				if (MinimumRange != null  &&  dRange < dMinimumRange)
					dRange = dMinimumRange;
				if (dRange > dMaximum - dMinimum)
					dRange = dMaximum - dMinimum;
				if (dOffset < dMinimum)
					dOffset = dMinimum;
				if (dOffset + dRange > dMaximum)
					dOffset = dMaximum - dRange;
			}
			
			dRange = Math.Round (dRange, 6);
			dOffset = Math.Round (dOffset, 6);
			
			Log("NumericAxis.NormalizeRange (1): dRange = " + dRange.ToString() + "  dOffset = " + dOffset.ToString());

			// range contains the full min/max?
			// Compute on unscaled data to "flatten" min/max markers to the "counter" ranges
			double		dMin = dOffset;
			double		dMax = dOffset + dRange;
			
			double	dp10tick;
			double	factor;
			
			ComputeTickUnit (dMin, dMax, out dp10tick, out factor);
			
			double	dStartMin = dMin;
			double	dStartMax = dMax;
			
			double	dp10new = dTickUnit;
			
			// make the over-run on the scaled interval nice and small - 10% seems OK
			double	dMarg = 0.1 * (dStartMax - dStartMin);
			
			// We need the margin to be the same scale as the range.
			dMin = dp10new * Math.Floor (dMin / dp10new);
			dMax = dp10new * Math.Ceiling (dMax / dp10new);
			
			while (Math.Abs (dMin - dStartMin) > dMarg  ||  Math.Abs (dMax - dStartMax) > dMarg)
			{
				// re-adjust the tick unit
				factor = ReduceInterval (factor);
				dp10new = dp10tick * factor;

				// Over-run max scaled interval
				dMin = dp10new * Math.Floor (dStartMin / dp10new);
				dMax = dp10new * Math.Ceiling (dStartMax / dp10new);
			}
		
			dOffset = dMin;
			dRange = Math.Round (dMax - dMin, 6);
			
			Log("NumericAxis.NormalizeRange(2): dRange = " + dRange.ToString() + "  dOffset = " + dOffset.ToString());

			// recompute the tick marks
			RecalcTicks();
			
			// allow the chart to compute whatever it need to display for
			// the data at a new range.
			if (bNotify  &&  pcParent != null)
			{
				pcParent.RefreshDisplay (LayoutChange.Range, paType);
				pcParent.NotifyAxisScaleChange (paType);
			}
		}
		
		
		public override void GetRangeLimits (out object oRMin, out object oRMax)
		{
			Log ("NumericAxis.GetRangeLimits: dMn = " + dOffset.ToString() + "  dMx = " + (dOffset + dRange).ToString());
			
			double dMax = UnscaleValue (dOffset + dRange);
			double dMin = UnscaleValue (dOffset);
			oRMin = dMin;
			oRMax = dMax;
			
			Log("NumericAxis.GetRangeLimits: oRMin = " + oRMin.ToString() + "  oRMax = " + oRMax.ToString());
		}
		
		public override void GetRangeOffset (out object oRange, out object oOffset)
		{
			Log ("NumericAxis.GetRangeOffset: dRange = " + dRange.ToString() + "  dOffset = " + dOffset.ToString());
			
			// Decided I needing it unscaled here, first of all...
			double dMax = UnscaleValue (dOffset + dRange);
			double dMin = UnscaleValue (dOffset);
			oRange = dMax - dMin;
			oOffset = dMin;
			
			Log ("NumericAxis.GetRangeOffset: oRange = " + oRange.ToString() + "  oOffset = " + oOffset.ToString());
		}
		
		public override void SetRangeOffset (object oRange, object oOffset, bool bNotify, bool bNormalize = true)
		{
			Log ("NumericAxis.SetRangeOffset: oRange = " + oRange.ToString() + "  oOffset = " + oOffset.ToString());
			
			// Have to scale the raw values first...
			double	min = ToDouble (oOffset);
			// This local shadows the dRange field and holds the upper bound offset+range, not a
			// width. The two ends are scaled on their own because a log range cannot be scaled as
			// a width.
			double	dRange = min + ToDouble (oRange);
			
			min = ScaleValue (min);
			double	max = ScaleValue (dRange);
				
			this.dRange = Math.Round (max - min, 8);
			this.dOffset = Math.Round (min, 8);

			if (bNormalize)
			{
				NormalizeRange (bNotify);
				return;
			}
			
			if (bNotify  &&  pcParent != null)
			{
				pcParent.RefreshDisplay (LayoutChange.Range, paType);
				pcParent.NotifyAxisScaleChange (paType);
			}
		}
		
		public override object	MinimumRange
		{
			get
			{
				// 0.00001 and below is the "unset" sentinel. That is also what the setter stores
				// for null.
				if (dMinimumRange <= 0.00001)
					return (null);
				else
					return (UnscaleValue (dMinimumRange));
			}
			set
			{
				if (value != null)
				{
					// Basically, you need to specify the range in the data units (e.g. DT, Sec)
					double dMin = ToDouble (value);
					// The minimum range is stored in scaled units. For example, in log mode a
					// minimum of 100 is stored as 2.
					double dMax = ScaleValue (dMin);
					
					dMinimumRange = dMax;
				}
				else
					dMinimumRange = 0.00001;
			}
		}
		
		public override void ZoomIn()
		{
			// Zooming in stops at the minimum range. A FixedCenter zoom first moves the offset by
			// a quarter of the range, so the centre stays the same.
			if (dRange <= dMinimumRange)
				return;
				
			if (zoomMode == Axis.ZoomMethod.FixedCenter)
				dOffset += (dRange / 4);
			dRange /= 2;
			
			if (dRange < dMinimumRange)
				dRange = dMinimumRange;
			
			NormalizeRange();
		}
		
		public override void ZoomIn(object about)
		{
			if (dRange <= dMinimumRange)
				return;
				
			double dVal = ToDouble (about);
			
			// The new window of half the width starts a quarter of the old range below about, so
			// about becomes the new centre.
			dOffset = dVal - (dRange / 4.0);
			
			dRange /= 2.0;
			
			if (dRange < dMinimumRange)
				dRange = dMinimumRange;
			
			NormalizeRange();
		}
		
		public override void ZoomOut()
		{
			// Some of the AngleAxis limits can cause problems if zoomed beyond the prezoom boundaries.
			if (bLimitZoomPan)
			{
				if (dRange > dMaximum - dMinimum)
					dRange = dMaximum - dMinimum;
				// When zoom is limited and the view already covers the full data span, it snaps to
				// the full range and does not double again.
				if (dRange >= dMaximum - dMinimum)
				{
					// Once we get this far wide, make sure we're at the full range...
					if (dOffset != dMinimum)
					{
						dOffset = dMinimum;
					}
					return;
				}
			}

			if (zoomMode == Axis.ZoomMethod.FixedCenter)
				dOffset -= (dRange / 2);
			dRange *= 2;
			
			NormalizeRange();
		}
		
		public override void ZoomOut(object about)
		{
			// Some of the AngleAxis limits can cause problems if zoomed beyond the prezoom boundaries.
			if (bLimitZoomPan)
			{
				if (dRange > dMaximum - dMinimum)
					dRange = dMaximum - dMinimum;
				if (dRange >= dMaximum - dMinimum)
				{
					// Once we get this far wide, make sure we're at the full range...
					if (dOffset != dMinimum)
					{
						dOffset = dMinimum;
					}
					return;
				}
			}
			
			double dVal = ToDouble (about);
			
			// The new window is twice dRange wide and starts dRange below about, so about becomes
			// the centre.
			dOffset = dVal - dRange;
			
			dRange *= 2.0;
			
			NormalizeRange();
		}
		
		internal void	PolarZoomIn()
		{
			// Only the pixel mapping is scaled. The range, offset and ticks are left unchanged.
			dPixelsInset *= 2.0;
			dPixelsPerUnit *= 2.0;
		}
		
		internal void	PolarZoomOut()
		{
			dPixelsInset /= 2.0;
			dPixelsPerUnit /= 2.0;
		}
		
		public override void PanUp()
		{
			// Each pan moves the window by half its width. When zoom is limited it is pinned
			// inside the data span before normalizing.
			dOffset += dRange / 2;
			if (bLimitZoomPan)
			{
				if (dOffset + dRange > dMaximum)
					dOffset = dMaximum - dRange;
				if (dOffset < dMinimum)
					dOffset = dMinimum;
			}
			
			NormalizeRange();
		}
		
		public override void PanDown()
		{
			dOffset -= dRange / 2;
			if (bLimitZoomPan)
			{
				if (dOffset + dRange > dMaximum)
					dOffset = dMaximum - dRange;
				if (dOffset < dMinimum)
					dOffset = dMinimum;
			}
			
			NormalizeRange();
		}
		
		public override void ResetZoomPan()
		{
			dRange = dMaximum - dMinimum;
			dOffset = dMinimum;
			
			NormalizeRange();
		}
		
		public override DataTransforms ValidTransforms
		{
			get
			{
				// NOTE: oddly, using a log transform here would mean linear with respect to a log function input...
				return (DataTransforms.Linear);
			}
		}
		
		public override Axis.ContextMenuFeatures ValidContextMenuFeatures
		{
			get
			{
				return (ContextMenuFeatures.ZoomPan | ContextMenuFeatures.Test);
			}
		}

		protected class TargetTickSet
		{
			public int		ticks;
			public double	interval;
			public double	first;
			public double	avgWd;
			public double	sigfigs;
			public double	sigFigsStep;
			public double	fact;
		}
	}
}
