using System;
using System.Collections.Generic;
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
	public abstract class Axis
	{
		#region Inner Classes
		/// <summary>
		/// Class representing a tick-mark or gridline on an axis.  Has fields that define the tick's physical 
		/// value (in data units) and its priority rating (0=highest). The priority ratings are important because
		/// a higher priority tick-mark or gridline will always be drawn, if there is not enough room to draw
		/// all ticks.  Lower priority ones will be removed first.  Only works on axes with a fixed number of
		/// ticks/gridlines, such as linear axes.
		/// </summary>
		public class TickMark
		{
            /// <summary>
            /// The tick-mark's range/value (in data units).
            /// </summary>
            public object value;
			/// <summary>
            /// The tick-mark's value as transformed for plotting.
            /// </summary>
            public object scaledValue;
			/// <summary>
            /// The tick-mark's priority rating (0=highest).  It will not be removed if there is not enough room to
			/// draw all ticks.
            /// </summary>
            public int priority;

            /// <summary>
            /// Default constructor.
            /// </summary>
            public TickMark()
            {
            }
		}
		/// <summary>
		/// Class representing the clickable area of min/max limits.  Has fields that define the boundry of clickable area.
		/// </summary>
		public class ClickMarkArea
		{
			protected RectangleF _bounds;
			public RectangleF Bounds { get { return _bounds; } }
			public void Set(RectangleF bounds) { _bounds = bounds; }
			public void Clear() { _bounds = RectangleF.Empty; }
			public bool IsEmpty { get { return _bounds.IsEmpty; } }
		}
		#endregion
		#region context menu mechanics
		/// <summary>
		/// Flags enumeration for axis context-menu features.  Features can be enabled or disabled via OR, AND NOT, etc.
		/// </summary>
		[Flags]
		public enum ContextMenuFeatures
		{
            /// <summary>
            /// No features.
            /// </summary>
            None = 0,

            /// <summary>
            /// Axis support zoom and pan.
            /// </summary>
            ZoomPan = 0x00000001,
            /// <summary>
            /// Logarithmic axis transform.
            /// </summary>
            Log = 0x00000002,
			/// <summary>
			/// Frequency domain transform toggle.
			/// </summary>
			Frequency = 0x00000004,
			/// <summary>
			/// Time domain transform toggle.
			/// </summary>
			Time = 0x00000008,
            /// <summary>
            /// Log dB transform toggle.
            /// </summary>
            Decibel = 0x00000020,
            /// <summary>
            /// Decibel has its own bit, so it can be enabled, disabled or tested apart from Log.
            /// Test sits in a high bit and is removed from the starting feature set
            /// by the constructor.
            /// </summary>
            Test = 0x40000000,
            // names that callers use: an alias shares its member's value, the others have their own
            Style = 16,
		}
		#endregion
		#region transform mechanics
		/// <summary>
		/// Enumeration for range limit operation.
		/// </summary>
		public enum ZoomMethod { FixedOffset, FixedCenter }
		#endregion
		/// <summary>
		/// List of ticks.  List must be sorted.
		/// </summary>
		protected List<TickMark> tickList = new List<TickMark>();
		/// <summary>
		/// Count of ticks behind a decimal point.
		/// </summary>
		protected int?		  tickDecimals;
		protected bool		  rotateTicks		= false;
		protected string	  formatTicks		= String.Empty;
		protected Font		  fontTicks			= null;
		protected double	  dTickRange		= 1.0;
		//UI------------------------------------------
		internal System.Collections.Generic.List<ClickMarkArea> MinClickArea = new System.Collections.Generic.List<ClickMarkArea>();
		internal System.Collections.Generic.List<ClickMarkArea> MaxClickArea = new System.Collections.Generic.List<ClickMarkArea>();
		protected bool _allowClickLimits = true;
		//----------------------------------
        /// <summary>
        /// Optional logical inclusion limits.  oIncludeMin and oIncludeMax values are native
        /// range values (i.e. not transformed).
        /// </summary>
        protected object oIncludeMin;
		protected object oIncludeMax;
		/// <summary>
		/// Dynamic pixel-per-data-unit mapping factor.
		/// </summary>
		protected double dPixelSpan = 1.0;
		/// <summary>
		/// True to force axis range to remain unchanged regardless of AdjustRange calls.
		/// </summary>
		protected bool bFixedScale = false;
		protected bool bUserScale = false;
		/// <summary>
		/// Time at which the user limits were set.
		/// </summary>
		protected DateTime? _userLimitSetTime = null;
		/// <summary>
		/// Active context menu features.
		/// </summary>
		protected ContextMenuFeatures contextMenuFeatures;
		protected DataTransforms transforms = DataTransforms.None;
		protected double scaleCoeff0 = 0.0;
		protected double scaleCoeff1 = 1.0;
		/// <summary>
		/// Owning plot.
		/// </summary>
		protected QuavirexPlot pcParent = null;
		protected PlotAxis paType;
		protected string strLabel = "";
		protected string strUnits = "";
		// support base tick
		protected bool enableBaseString = false;
		protected bool yearInBaseString = false;
		/// <summary>
		/// Method used to zoom the axis.
		/// </summary>
		protected ZoomMethod zoomMode = ZoomMethod.FixedOffset;
		/// <summary>
		/// Set limits for zoom in and zoom out
		/// </summary>
		protected bool bLimitZoomPan;
		/// <summary>
		/// Core viewer program debugging string.
		/// </summary>
		protected string debugLog;
		protected bool bLogToParent = false;
		protected string parentLogPrefix = string.Empty;

		public Axis()
		{
            tickList.Clear();
            // Every valid context-menu feature starts enabled except Test.
            // ValidContextMenuFeatures is abstract and is called here from the base constructor,
            // before any derived constructor body has run, so an override must not depend on
            // fields the derived constructor sets.
            contextMenuFeatures = ValidContextMenuFeatures & ~ContextMenuFeatures.Test;
		}
		#region Axis range mechanics
		/// <summary>
		/// Property tells the number of ticks/gridlines on the axis. 
		/// </summary>
		public virtual int Ticks
		{
			get
			{
				// The same lock object guards every read of tickList in this class. Code that
				// rebuilds the list should lock it as well.
				lock (tickList)
				{
					return tickList.Count;
				}
			}
		}
		/// <summary>
		/// Count of ticks behind a decimal point.
		/// </summary>
		public int? TickDecimals
		{
			get { return tickDecimals; }
		}
		internal bool PerpendicularTicks
		{
			get { return rotateTicks; }
			set { rotateTicks = value; }
		}
		public virtual Font TickFont
		{
			get { return fontTicks; }
			set { fontTicks = value; }
		}
		internal string TickFormat
		{
			get { return formatTicks; }
			set { formatTicks = value; }
		}
		internal double TickRange
		{
			get { return dTickRange; }
			set
			{
				dTickRange = value;
				// Values below 1.0, including negatives, are clamped to 1.0. NaN fails the
				// comparison and is stored unchanged.
				if(dTickRange < 1.0)
					dTickRange = 1.0;
			}
		}
		public abstract object Minimum{get;set;}
		public abstract object Maximum{get;set;}
		internal abstract object Range{get;set;}
		internal abstract object Offset{get;set;}
		/// <summary>
		/// Property indicates wheter at the full limit or not
		/// </summary>
		public abstract bool AtFullRange{get;}
		public abstract bool AtMinRange{get;}
		/// <summary>
		/// MinMax Limit mark of UI, clickable area
		/// </summary>
		public void ClearClickMarkAreas()
		{
			// Entries are emptied, not removed, so the list length and the index positions stay in
			// place for the next Set calls.
			for(int nItem = 0; nItem < MinClickArea.Count; ++nItem)
			{
				MinClickArea[nItem].Clear();
			}
			for(int nItem = 0; nItem < MaxClickArea.Count; ++nItem)
			{
				MaxClickArea[nItem].Clear();
			}
		}

		public void SetMinClickArea(RectangleF bounds, int idx = 0)
		{
			// The list grows with empty areas up to idx, so any non-negative index is accepted. A
			// negative idx skips the loop and makes the indexer throw.
			while(MinClickArea.Count <= idx)
			{
				MinClickArea.Add(new ClickMarkArea());
			}
			MinClickArea[idx].Set(bounds);
		}

		public ClickMarkArea GetMinClickArea(int idx = 0)
		{
			// Reading grows the list too, so the getter never returns null for a non-negative
			// index. The returned area may be empty.
			while(MinClickArea.Count <= idx)
			{
				MinClickArea.Add(new ClickMarkArea());
			}
			return MinClickArea[idx];
		}

		public void SetMaxClickArea(RectangleF bounds, int idx = 0)
		{
			while(MaxClickArea.Count <= idx)
			{
				MaxClickArea.Add(new ClickMarkArea());
			}
			MaxClickArea[idx].Set(bounds);
		}

		public ClickMarkArea GetMaxClickArea(int idx = 0)
		{
			while(MaxClickArea.Count <= idx)
			{
				MaxClickArea.Add(new ClickMarkArea());
			}
			return MaxClickArea[idx];
		}

		public bool AllowClickLimits
		{
			get { return _allowClickLimits; }
			set { this._allowClickLimits = value; }
		}

		public enum ClickMarkType
		{
			Undefined,
			Minimum,
			Maximum
		}

		/// <summary>
		/// Minimum areas are tested before maximum areas, so where the two overlap the point
		/// reports Minimum. Empty areas never match. When click limits are disabled the method
		/// always returns false, with an empty rect and type Undefined.
		/// </summary>
		public bool PointInMinMaxClickMark(Point pt, out RectangleF rect, out ClickMarkType ttype)
		{
			rect = RectangleF.Empty;
			ttype = ClickMarkType.Undefined;
			if(!_allowClickLimits)
			{
				return false;
			}
			foreach(var  ii in MinClickArea)
			{
				if(!ii.IsEmpty)
				{
					if (ii.Bounds.Contains(pt))
					{
						ttype = ClickMarkType.Minimum;
						rect = ii.Bounds;
						return true;
					}					
				}
			}
			foreach (var ii in MaxClickArea)
			{
				if (!ii.IsEmpty)
				{
					if (ii.Bounds.Contains(pt))
					{
						ttype = ClickMarkType.Maximum;
						rect = ii.Bounds;
						return true;
					}
				}
			}
			return false;
		}
		//------------------------
		// Adjusts range to accomidate
		// inclusion of oValue.
		public void IncludeInRange(object oValue, bool bNotify)
		{
			IncludeInRange(oValue, bNotify, false);
		}
		public void IncludeInRange(object oValue)
		{
			IncludeInRange(oValue, false, false);
		}
		public abstract void IncludeInRange(object oValue, bool bNotify, bool bReset);
		/// <summary>
		/// Provides a way for the axis to clamp itself to full data limits.
		/// </summary>
		public void TrueRange()
		{
			TrueRange(false);
		}
		public abstract void TrueRange(bool bNotify);
		/// <summary>
		/// Provides a way for the axis to determine its full data limits, irrespective of
		/// any current fixed/user limits and the current min / max values.
		/// </summary>
		public abstract void GetDataLimits(out object oMin, out object oMax);

		/// <summary>
		/// Gets optional range inclusion limits.  Returns null for either/all if not set.
		/// </summary>
		public virtual void IncludeInRangeLimits(out object oInclMin, out object oInclMax)
		{
			oInclMin = this.oIncludeMin;
			oInclMax = this.oIncludeMax;
		}
		#endregion // Axis range mechanics
		#region Fixed scale mechanics
		/// <summary>
		/// Accessor indicates whether or not ranges can be fixed on this axis.
		/// </summary>
		public virtual bool FixedScaleSupported { get { return false; } }
		/// <summary>
		/// Accessor indicates whether or not fixed scale feature is currently active.
		/// </summary>
		public bool FixedScaleActive { get { return bFixedScale; } }
		/// <summary>
		/// Accessor indicates whether or not fixed range limits are set on this axis.
		/// </summary>
		public abstract bool FixedScaleAvailable { get; }
		/// <summary>
		/// Fixes range based on current min/max.
		/// </summary>
		public virtual void SetFixedScale(bool bNotify)
		{
			// Fixed scale is only turned on when fixed limits are available. Unlike SetUserScale,
			// this does not clear bUserScale.
			if(FixedScaleAvailable)
			{
				Log("SetFixedScale:  bNotify = " + Convert.ToString(bNotify));
				bFixedScale = true;
				AdjustRange(bNotify);
			}
		}
		/// <summary>
		/// Same as SetFixedScale(), but specifying base numeric limits that should be used.
		/// </summary>
		public void SetFixedScale(object oFixMin, object oFixMax)
		{
			SetFixedScale(oFixMin, oFixMax, true);
		}
		public abstract void SetFixedScale(object oFixMin, object oFixMax, bool bNotify);
		/// <summary>
		/// Returns fixed limits if supported and set.
		/// </summary>
		public virtual bool GetFixedScale(out object oMin, out object oMax) { oMin = null; oMax = null; return false; }
		/// <summary>
		/// Turns off fixed limit feature.
		/// </summary>
		public abstract void ClearFixedScale(bool bNotify);
		#endregion // Fixed scale mechanics
		#region User scale mechanics
		/// <summary>
		/// Accessor indicates whether or not ranges can be user-fixed on this axis.
		/// </summary>
		public virtual bool UserScaleSupported { get { return false; } }
		/// <summary>
		/// Accessor indicates whether or not user fixed scale feature is currently active.
		/// </summary>
		public bool UserScaleActive { get { return bUserScale; } }
		/// <summary>
		/// Accessor indicates whether or not user-fixed range limits are set on this axis.
		/// </summary>
		public abstract bool UserScaleAvailable { get; }
		/// <summary>
		/// Accessor returns the time the current user limits were set.
		/// </summary>
		public System.Nullable<DateTime> UserLimitSetTime
		{
			get
			{
				// A stored set time is only reported while user scale is active. Otherwise this
				// returns null even if a time is stored.
				if(bUserScale)
					return _userLimitSetTime;
				else
					return null;
			}
		}
		/// <summary>
		/// User fixes current range, overriding fixed scale.
		/// </summary>
		public void SetUserScale()
		{
			SetUserScale(true);
		}
		public virtual void SetUserScale(bool bNotify)
		{
			// Nothing happens, including no range adjustment, unless the derived axis reports that
			// user limits are available.
			if(UserScaleAvailable)
			{
				Log("SetUserScale:  bNotify = " + Convert.ToString(bNotify));
				// User scale takes precedence: the fixed flag is cleared before the user flag is
				// set, so the two are never active together after this call.
				bFixedScale = false;
				bUserScale = true;
				AdjustRange(bNotify);
			}
		}
		/// <summary>
		/// User fixes supplied range, overriding fixed scale.
		/// </summary>
		public abstract void SetUserScale(object oUsrMin, object oUsrMax, bool bNotify);
		/// <summary>
		/// Returns user limits and the time they were set, if supported and set.
		/// </summary>
		public virtual void GetUserScale(out object oMin, out object oMax, out System.Nullable<DateTime> set)
		{
			oMin = null;
			oMax = null;
			set = null;
		}
		/// <summary>
		/// Turns off user-fixed limit feature.
		/// </summary>
		public void ClearUserScale()
		{
			ClearUserScale(true);
		}
		public abstract void ClearUserScale(bool bNotify);
		/// <summary>
		/// Turns off fixed limit feature, user fixed limit feature.
		/// </summary>
		public void SetAutoScale()
		{
			SetAutoScale(true);
		}
		public virtual void SetAutoScale(bool bNotify)
		{
			Log("SetAutoScale:  bNotify = " + Convert.ToString(bNotify));
			// Both the fixed and user flags are cleared before AdjustRange, so the range falls
			// back to automatic scaling.
			bFixedScale = false;
			bUserScale = false;
			AdjustRange(bNotify);
		}
		#endregion // User scale mechanics
		#region Mapping mechanics
		/// <summary>
		/// Transforms limit values possibly constrained by current range and fixed scale.
		/// </summary>
		internal abstract void ScaleRange(ref object oMin, ref object oMax);

		/// <summary>
		/// Provides a way for the owner to trigger recalculation of ranges and tick values
		/// after some external event.
		/// </summary>
		internal abstract void RecalcTicks();
		/// <summary>
		/// Accessor returns current range and offset.
		/// </summary>
		public abstract void GetRangeOffset(out object oRange, out object oOffset);
		/// <summary>
		/// Accessor returns current range and offset limits.
		/// </summary>
		public abstract void GetRangeLimits(out object oRMin, out object oRMax);
		/// <summary>
		/// Accessor sets current range and offset.  If bNotify is set true, relevant ticks will be recalculated.
		/// </summary>
		public abstract void SetRangeOffset(object oRange, object oOffset, bool bNotify, bool bNormalize = true);
		/// <summary>
		/// Accessor sets current range and offset.  Ticks are recalculated.
		/// </summary>
		public void SetRangeOffset(object oRange, object oOffset)
		{
			SetRangeOffset(oRange, oOffset, true);
		}
		/// <summary>
		/// Sets the screen map factors to use for the axis.
		/// </summary>
		public abstract void SetMap(double dSize, double dInset);
		/// <summary>
		/// The single-argument form is the two-argument SetMap with an inset of zero.
		/// </summary>
		public virtual void SetMap(double dSize) { SetMap(dSize, 0.0); }
		/// <summary>
		/// Acquires current container area size (screen pixels).
		/// </summary>
		public abstract double GetMap();
		/// <summary>
		/// Accessor returns current container edge inset (screen pixels).
		/// </summary>
		public abstract double GetInset();
		/// <summary>
		/// Accessor returns current pixel/data unit mapping factor.
		/// </summary>
		public virtual float PixelSpan
		{
			get
			{
				return (float)dPixelSpan;
			}
		}
		/// <summary>
		/// Converts single axis scalar value to screen pixels.
		/// </summary>
		public abstract float MapValue(object oValue);
		/// <summary>
		/// Converts single axis range (delta) value to screen pixels.
		/// </summary>
		public abstract float MapRange(object oRange);
		/// <summary>
		/// Converts single scalar axis span value to screen pixels.
		/// </summary>
		public virtual float ScaleMapRange(object oRange, object oCenter)
		{
			// The base version ignores oCenter and returns the plain MapRange result.
			return (MapRange(oRange));
		}
		#endregion // Mapping mechanics
		/// <summary>
		/// Property accessor returns set of valid context-menu features for this axis.
		/// </summary>
		public abstract ContextMenuFeatures ValidContextMenuFeatures { get; }
		/// <summary>
		/// Property accessor returns set of valid data transforms for this axis.
		/// </summary>
		public abstract DataTransforms ValidTransforms { get; }
		#region Transformation mechanics
		/// <summary>
		/// Undoes range scaling and offset on current axis prior to making transform changes.
		/// </summary>
		protected abstract void UnscaleRangeOffset();
		/// <summary>
		/// Redoes range scaling and offset on current axis after making transform changes.
		/// </summary>
		protected abstract void RescaleRangeOffset(bool bNotify);
		/// <summary>
		/// Assuming range selection has changed, this method updates the range limits if tick mark updates are allowed
		/// of the axis
		/// </summary>
		internal abstract void AdjustRange(bool bNotify);
		/// <summary>
		/// Updates range selection from the supplied data limits, optionally ignoring the inclusion limits.
		/// </summary>
		internal abstract void AdjustRange(object oDataMinimum, object oDataMaximum, bool bIgnoreIncludes, bool bNotify);
		/// <summary>
		/// Updates range selection from the supplied data limits of the owning plot.
		/// </summary>
		internal virtual void AdjustRange(object oDataMinimum, object oDataMaximum, bool bNotify)
		{
			AdjustRange(oDataMinimum, oDataMaximum, false, bNotify);
		}
		/// <summary>
		/// Accessor returns current context-menu features for axis.
		/// </summary>
		public virtual ContextMenuFeatures CurrentContextMenuFeatures
		{
			get { return contextMenuFeatures; }
		}
		/// <summary>
		/// Accessor sets enablement of the specified context-menu features.
		/// </summary>
		public virtual void EnableContextMenuFeature(ContextMenuFeatures features)
		{
			// Features this axis does not list as valid are masked off, so asking for them has no
			// effect rather than raising an error.
			features &= ValidContextMenuFeatures;
			contextMenuFeatures |= features;
        }
        /// <summary>
		/// Accessor sets disablement of the specified context-menu features.
		/// </summary>
		public virtual void DisableContextMenuFeature(ContextMenuFeatures features)
		{ 
			// The mask is applied to the request before inverting it, so features outside the
			// valid set are never cleared by this call.
			features &= ValidContextMenuFeatures;
			contextMenuFeatures &= ~features;
		}
		/// <summary>
		/// Changes the axis transform so that there will be no transform in effect.
		/// </summary>
		public virtual void ResetTransforms()
		{
			// Order matters as in EnableTransform: unscale first, then reset the state to the
			// identity (coeff0 = 0, coeff1 = 1), then rescale and notify.
			UnscaleRangeOffset();
			transforms = DataTransforms.None;
			scaleCoeff0 = 0.0;
			scaleCoeff1 = 1.0;
			RescaleRangeOffset(true);
		}
		/// <summary>
		/// Adds the specified (possibly combined) transform to be in effect on the axis.
		/// </summary>
		/// <param name="type">The transform(s) to use.</param>
		/// <param name="coeff">The parameters for transforms, which have parameters.</param>
		/// <remarks>
		/// Parameters values are as follows (the number is the offset in the coeff array:
		/// Linear(0): y = ax + b		[coeff = Scale, Shift]
		/// </remarks>
		public virtual void EnableTransform(DataTransforms type, double[] coeff)
		{
			// The range and offset are unscaled under the old transform, the transform state is
			// changed, and then they are rescaled under the new one. Changing the state without
			// this bracketing would leave the range expressed in the old transform's units.
			UnscaleRangeOffset();
			// Transforms are OR-ed into the current set, so any earlier transforms stay in effect
			// alongside the new one.
			transforms |= type;
			if((type & DataTransforms.Linear) != 0)
			{
				// Only the Linear transform reads coeff, and it must then hold at least two
				// entries: index 0 goes to scaleCoeff0 and index 1 to scaleCoeff1. Other transform
				// types never touch coeff, so it may be null for them.
				scaleCoeff0 = coeff[0]; scaleCoeff1 = coeff[1];
			}
			RescaleRangeOffset(true);
		}
		/// <summary>
		/// Removes the specified transform(s) from being in effect on the axis.
		/// </summary>
		/// <param name="type">The transform(s) to remove.</param>
		public virtual void DisableTransform(DataTransforms type)
		{
			UnscaleRangeOffset();
			transforms &= ~type;
			RescaleRangeOffset(true);
		}
		/// <summary>
		/// Returns the transforms currently in effect and their parameters.
		/// </summary>
		public virtual void GetTransforms(out DataTransforms type, out double[] coeff)
		{
			// This first assignment is always overwritten by the next line.
			type = DataTransforms.None;
			// Additive transforms.
			type = transforms;
			// Parameter transforms.
			coeff = new double[2];
			coeff[0] = scaleCoeff0;
			coeff[1] = scaleCoeff1;
		}
		/// <summary>
		/// Method assigned to handle transforming a value of the axis.  In this case, transforms values of
		/// the "physical" axis to one of type "double"--meaning, the source axis must transform its values to doubles somehow.
		/// </summary>
		public virtual double ToDouble(object obj)
		{
			return DrawingMath.ToDouble(obj);
		}
		/// <summary>
		/// Method assigned to handle transforming a value of the axis.  In this case, transforms values of
		/// the "physical" axis to one of type "float".
		/// </summary>
		public virtual float ToFloat(object obj)
		{
			return DrawingMath.ToFloat(obj);
		}
		/// <summary>
		/// Transforms values from the natural range of the axis to "scaled" or plot-ready (screen) range, which is usually float.
		/// </summary>
		internal virtual object ScaleValue(object oValue)
		{
			// Null passes through unchanged. Any other value is converted to double first, so the
			// result is a boxed double no matter what type went in.
			if(oValue == null)
				return oValue;

			return ScaleValue(ToDouble(oValue));
		}
		/// <summary>
		/// Transforms values back from "scaled" or plot-ready (screen) range, which is usually float, to the natural range of the axis.
		/// </summary>
		internal virtual object UnscaleValue(object oValue)
		{
			if(oValue == null)
				return oValue;

			return UnscaleValue(ToDouble(oValue));
		}
		/// <summary>
		/// Transforms value from the natural range of the axis to "scaled" or plot-ready (screen) range, which is usually float.
		/// </summary>
		protected virtual double ScaleValue(double dValue)
		{
			return dValue;
		}
		/// <summary>
		/// Transforms value back from "scaled" or plot-ready (screen) range, which is usually float, to the natural range of the axis.
		/// </summary>
		protected virtual double UnscaleValue(double dValue)
		{
			return dValue;
		}
		#endregion
		/// <summary>
		/// Accessor returns the specified tick.
		/// </summary>
		public virtual TickMark GetTick(int iTick)
		{
			TickMark tkm = null;
			lock(tickList)
			{
				// This throws ArgumentException, not ArgumentOutOfRangeException, for an index
				// outside 0..Count-1.
				if(iTick < 0 || iTick >= tickList.Count)
					throw new ArgumentException("Invalid tick index specified.", "iTick");
				tkm = tickList[iTick];
			}
			return tkm;
		}
		/// <summary>
		/// Accessor returns maximum priority rating of all visible ticks.
		/// </summary>
		public virtual int MaximumTickPriority
		{
			get
			{
				// The result starts at 0, so an empty list or one holding only null entries yields
				// 0. Negative priorities are never reported.
				int iPri = 0;
				lock(tickList)
				{
					for(int i = 0; i < tickList.Count; ++i)
					{
						TickMark tkm = tickList[i];
						if(tkm != null && tkm.priority > iPri) iPri = tkm.priority;
					}
				}
				return iPri;
			}
		}
		/// <summary>
		/// Accessor returns current tick value, in case the tick is transformed in some way.
		/// </summary>
		public virtual object GetTickValue(int iTick)
		{
			TickMark tkm = null;
			lock(tickList)
			{
				if(iTick < 0 || iTick >= tickList.Count)
					throw new ArgumentException("Invalid tick index specified.", "iTick");
				tkm = tickList[iTick];
			}
			// Only the list lookup happens inside the lock. The field is read after the lock is
			// released, and a null entry at this index throws here.
			return tkm.value;
		}
		/// <summary>
		/// Accessor returns current tick priority rating.
		/// </summary>
		public virtual int GetTickPriority(int iTick)
		{
			TickMark tkm = null;
			lock(tickList)
			{
				if(iTick < 0 || iTick >= tickList.Count)
					throw new ArgumentException("Invalid tick index specified.", "iTick");
				tkm = tickList[iTick];
			}
			return tkm.priority;
		}
		/// <summary>
		/// Formats the supplied axis value as a string.
		/// </summary>
		public abstract string GetValueString(object oValue, string sFormat);
		/// <summary>
		/// Returns the difference between two axis values.
		/// </summary>
		public abstract object GetDifference(object oVal1, object oVal2);
		/// <summary>
		/// Converts a center and span to minimum and maximum limits.
		/// </summary>
		public abstract void CenterSpanToLimits(object oCenter, object oSpan, out object oMin, out object oMax);
		/// <summary>
		/// Increments or decrements the supplied value by the supplied magnitude.
		/// </summary>
		public abstract object AdjustValue(object oVal, object oMag, bool bIncrement);
		/// <summary>
		/// Formats the difference between two axis values as a string.
		/// </summary>
		public abstract string GetDifferenceString(object oVal1, object oVal2, string sFormat);
		/// <summary>
		/// Transforms a screen value to the natural range of the axis.
		/// </summary>
		public abstract object ScreenToWorld(float fValue);
		public virtual string GetUnLogValueString(object oValue, string sFormat){ return GetValueString(oValue, sFormat); }
		/// <summary>
		/// Transforms supplied screen range to the natural range of the axis.
		/// Used by zoom, pan, etc.
		/// </summary>
		public abstract object ScreenRangeToWorld(float fRange);
		public virtual string GetUnLogDifferenceString(object oVal1, object oVal2, string sFormat){ return GetDifferenceString(oVal1, oVal2, sFormat); }
		/// <summary>
		/// Transforms supplied range from one range of "double" type to another, returning the new range.
		/// Center is for handling things like converting log data, etc.
		/// Used by zoom, pan, etc.
		/// </summary>
		public virtual object UnscaleScreenRangeToWorld(float fRange, float fCenter)
		{
			// The base version ignores fCenter. Only overrides that handle a non-linear transform
			// make use of it.
			return ScreenRangeToWorld(fRange);
		}
		/// <summary>
		/// Accessor tells the center of the limits.
		/// Used by zoom, pan, etc.
		/// </summary>
		public abstract object CenterValue { get; }
		/// <summary>
		/// Public method to implement zoom-in behavior. Zooms in around the center of the Limits.
		/// </summary>
		public abstract void ZoomIn();
		/// <summary>
		/// Public method to implement zoom-in behavior. Zooms in around the supplied value.
		/// </summary>
		public abstract void ZoomIn(object about);
		/// <summary>
		/// Ouput of the property tells the minimum range that the axis can zoom in to.
		/// </summary>
		public abstract object MinimumRange { get; set; }
		/// <summary>
		/// Public method to implement zoom-out behavior. Zooms out around the center of the Limits.
		/// </summary>
		public abstract void ZoomOut();
		/// <summary>
		/// Public method to implement zoom-out behavior. Zooms out around the supplied value.
		/// </summary>
		public abstract void ZoomOut(object about);
		/// <summary>
		/// Public method to implement pan-up behavior.
		/// </summary>
		public abstract void PanUp();
		/// <summary>
		/// Public method to implement pan-down behavior.
		/// </summary>
		public abstract void PanDown();
		/// <summary>
		/// Indicates whether the offset is mapped at the lower limit.
		/// </summary>
		public abstract bool AtPanMin { get; }
		/// <summary>
		/// Indicates whether the offset is mapped at the upper limit.
		/// </summary>
		public abstract bool AtPanMax { get; }
		/// <summary>
		/// Resets the zoom and pan level to the initial state before pan and zoom actions.
		/// </summary>
		public abstract void ResetZoomPan();
		/// <summary>
		/// Accessor sets the data full range
		/// </summary>
		public abstract void SetFullRange(object oDataMin, object oDataMax, bool bNotify);
		/// <summary>
		/// Accessor returns the axis' parent plot.
		/// </summary>
		public QuavirexPlot Parent
		{
			get{return pcParent;}
			set{pcParent = value;}
		}
		/// <summary>
		/// Property accessor returns this axis' orientation.
		/// </summary>
		public PlotAxis Type
		{
			get{return paType;}
			set{paType = value;}
		}
		/// <summary>
		/// Optional axis label.
		/// </summary>
		public string Label
		{
			get{return strLabel;}
			set{strLabel = value;}
		}
		/// <summary>
		/// Optional axis units label.
		/// </summary>
		public string Units
		{
			get{return strUnits;}
			set{strUnits = value;}
		}
		/// <summary>
		/// This gets the axis tick prefix which is used in the tick values.
		/// Derived classes override this to supply a prefix.
		/// </summary>
		public virtual string GetAxisPrefix()
		{
			return string.Empty;
		}
		/// <summary>
		/// This gets the axis postfix which is used in the tick values.
		/// Derived classes override this to supply a postfix.
		/// </summary>
		public virtual string GetAxisPostfix()
		{
			return string.Empty;
		}
		/// <summary>
		/// This get/sets the flag to enable tick base string
		/// </summary>
		public virtual bool EnableTickBase
		{
			get
			{
				return enableBaseString;
			}
			set
			{
				enableBaseString = value;
				// With no parent set, the flag is stored but no layout refresh is requested.
				if(pcParent != null)
					pcParent.RefreshDisplay(LayoutChange.Layout, paType);
			}
		}
		/// <summary>
		/// This get/sets the flag to include the year as the fixed part of the string in the tick base string
		/// </summary>
		public virtual bool YearInTickBase
		{
			get
			{
				return yearInBaseString;
			}
			set
			{
				yearInBaseString = value;
				// With no parent set, the flag is stored but no layout refresh is requested.
				if(pcParent != null)
					pcParent.RefreshDisplay(LayoutChange.Layout, paType);
			}
		}
		/// <summary>
		/// This property sets the method used to zoom the axis.
		/// </summary>
		public ZoomMethod ZoomMode
		{
			get { return zoomMode; }
			set { zoomMode = value; }
		}
		/// <summary>
		/// Sets the limit on zooming in and panning beyond the data.
		/// </summary>
		public bool LimitZoomPan
		{
			get { return bLimitZoomPan; }
			set { bLimitZoomPan = value; }
		}
		
		#region Tick calculations
		/// <summary>
		/// This is useful for nonlinear axes that need to find the number of tick marks.
		/// </summary>
		protected int FindTickCount(double dUnits)
		{
			// This picks a tick count from 9 down to 3 whose spacing dUnits/(count-1) has the
			// smallest fractional part. For example, with dUnits = 10, count 9 gives 1.25
			// (fraction .25), count 6 gives 2.0 (fraction 0) and wins. Ties keep the larger count
			// because only a strictly smaller fraction replaces the best. The result is always
			// between 3 and 9.
			int iBest = 9;
			double dFactor = (dUnits / (iBest-1));
			double dMinDiff = dFactor - Math.Floor(dFactor);
			for(int i = 8; i >= 3; --i)
			{
				dFactor = (dUnits / (i-1));
				double dDiff = dFactor - Math.Floor(dFactor);
				if(dDiff < dMinDiff)
				{
					dMinDiff = dDiff;
					iBest = i;
				}
			}
			return iBest;
		}
		#endregion
		#region Debugging mechanics
		public string DebugLog { get { return debugLog; } }
		/// <summary>
		/// This only records the prefix and the flag. Nothing in this class reads either of them.
		/// </summary>
		public void StartLogToParent(string logPrefix)
		{
			parentLogPrefix = logPrefix;
			bLogToParent = true;
		}
		public void StopLogToParent(){ bLogToParent = false; }
		/// <summary>
		/// This body is empty, so Log calls record nothing. DebugLog only changes through ClearLog.
		/// </summary>
		public void Log(string logMsg){  }
		public void ClearLog(){ debugLog = string.Empty; }
		#endregion
	}
}
