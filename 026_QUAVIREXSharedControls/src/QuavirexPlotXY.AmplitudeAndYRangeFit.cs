/*
 * Estimates a data set's Y value at a given X by linear interpolation, and fits the Y axis to the
 * data visible in the current X range. GetAmplitudeAt walks the valid points of one data set
 * segment by segment, using numeric X values or DateTime ticks depending on the X axis type.
 * ScaleYAxisToXAxisRange gathers a Y minimum and maximum from data sets, Y-axis markers, traces
 * and optional Y-axis range limits, then adjusts and redraws the Y axis. NotifyAxisScaleChange
 * reruns that fit after each X-axis change while the auto-scale flag is set, and WillPointShow
 * keeps points the base clipping would hide.
 */
using System;
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
	public partial class QuavirexPlotXY : QuavirexPlot
	{
		public virtual object GetAmplitudeAt(int iSet, object oX)
		{
			// use linear interpolation on line segment

			object oAmp = null;
			// An out-of-range set index gives null rather than an exception.
			if (iSet < 0 || iSet >= dataSetList.Count)
			{
				return null;
			}

			if (axis[GetAxisID(PlotAxis.X)] is NumericAxis)
			{
				float fX = DrawingMath.ToFloat(oX);
				object oXThis, oYThis;
				object flag;

				DataSet ds = dataSetList[iSet];

				int iFirstValidPoint, iLastValidPoint;
				ds.data.GetValidPoints(out iFirstValidPoint, out iLastValidPoint);

				// The first and last valid points bound the interpolation span.
				ds.data.GetPoint(iFirstValidPoint, false, out oXThis, out oYThis, out flag);

				object oXNext, oYNext;
				ds.data.GetPoint(iLastValidPoint, false, out oXNext, out oYNext, out flag);

				float fXThis, fYThis, fXNext, fYNext;
				fXThis = DrawingMath.ToFloat(oXThis);
				fXNext = DrawingMath.ToFloat(oXNext);

				// There is no extrapolation: an X outside the span of valid points gives null.
				// With a single valid point the span passes, but the loop below has no segment, so
				// the result stays null.
				if (fX < fXThis || fX > fXNext)
				{
					return null;
				}
				for (int i = iFirstValidPoint; i < iLastValidPoint; i++)
				{
					ds.data.GetPoint(i, false, out oXThis, out oYThis, out flag);
					ds.data.GetPoint(i + 1, false, out oXNext, out oYNext, out flag);
					fXThis = DrawingMath.ToFloat(oXThis);
					fYThis = DrawingMath.ToFloat(oYThis);
					fXNext = DrawingMath.ToFloat(oXNext);
					fYNext = DrawingMath.ToFloat(oYNext);
					// Reached only when X lands exactly on a point, since earlier segments already
					// handled smaller values.
					if (fX <= fXThis)
					{
						oAmp = fYThis;
						break;
					}
					if (fX > fXThis && fX < fXNext)
					{
						// Interpolates back from the segment's right end. For points (0,10) and
						// (4,30) with X = 1, this gives 30 - (3 * 20 / 4) = 15.
						oAmp = fYNext - ((fXNext - fX) * (fYNext - fYThis) / (fXNext - fXThis));
						break;
					}
					// On the last segment, an X equal to the final point's X takes that point's Y.
					if ((i == (iLastValidPoint - 1)) && (fX >= fXNext))
					{
						oAmp = fYNext;
						break;
					}
				}
			}
			else if (axis[GetAxisID(PlotAxis.X)] is DateTimeAxis)
			{
				DateTime dt = (DateTime) oX;
				long lX = dt.Ticks;
				object oXThis, oYThis;
				object flag;

				DataSet ds = dataSetList[iSet];

				int iFirstValidPoint, iLastValidPoint;
				ds.data.GetValidPoints(out iFirstValidPoint, out iLastValidPoint);

				ds.data.GetPoint(iFirstValidPoint, false, out oXThis, out oYThis, out flag);
				// One valid point returns its Y at once, before the range check, whatever the
				// requested time.
				if (iFirstValidPoint == iLastValidPoint)
				{
					return oYThis;
				}

				object oXNext, oYNext;
				ds.data.GetPoint(iLastValidPoint, false, out oXNext, out oYNext, out flag);

				DateTime dtxThis = (DateTime) oXThis;
				DateTime dtxNext = (DateTime) oXNext;

				long lXThis, lXNext;
				float fYThis, fYNext;
				lXThis = dtxThis.Ticks;
				lXNext = dtxNext.Ticks;
				if (lX < lXThis || lX > lXNext)
				{
					return null;
				}
				for (int i = iFirstValidPoint; i < iLastValidPoint; i++)
				{
					ds.data.GetPoint(i, false, out oXThis, out oYThis, out flag);
					ds.data.GetPoint(i + 1, false, out oXNext, out oYNext, out flag);
					dtxThis = (DateTime) oXThis;
					lXThis = dtxThis.Ticks;
					fYThis = DrawingMath.ToFloat(oYThis);
					dtxNext = (DateTime) oXNext;
					lXNext = dtxNext.Ticks;
					fYNext = DrawingMath.ToFloat(oYNext);
					if (lX <= lXThis)
					{
						oAmp = fYThis;
						break;
					}
					if (lX > lXThis && lX < lXNext)
					{
						// The tick difference is a long times a float, so the arithmetic runs in
						// float.
						oAmp = fYNext - ((lXNext - lX) * (fYNext - fYThis) / (lXNext - lXThis));
						break;
					}
					if ((i == (iLastValidPoint - 1)) && (lX >= lXNext))
					{
						oAmp = fYNext;
						break;
					}
				}
			}
			else
			{
				// Only numeric and DateTime X axes are handled.
				throw new System.Exception("Unsupported x-axis type for GetAmplitudeAt.");
			}
			return oAmp;
		}

		public bool AutoScaleYAxisToXAxisRange
		{
			get
			{
				return bAutoScaleYAxisToXAxisRange;
			}
			set
			{
				bAutoScaleYAxisToXAxisRange = value;
				// Turning the flag on fits the Y axis at once. Turning it off restores the Y
				// axis's own scaling mode, checking fixed first, then user, then auto.
				if (bAutoScaleYAxisToXAxisRange)
				{
					ScaleYAxisToXAxisRange();
				}
				else
				{
					if (YAxis.FixedScaleActive)
					{
						YAxis.SetFixedScale(true);
					}
					else if (YAxis.UserScaleActive)
					{
						YAxis.SetUserScale(true);
					}
					else
					{
						YAxis.SetAutoScale(true);
					}
				}
			}
		}

		public bool IncludedValsInAutoscaleYAxisToXAxisRange
		{
			get
			{
				return _includedValsInAutoscaleYAxisToXAxisRange;
			}
			set
			{
				_includedValsInAutoscaleYAxisToXAxisRange = value;
			}
		}

		public virtual void ScaleYAxisToXAxisRange()
		{
			double dblMin = double.MaxValue, dblMax = double.MinValue;

			object oRangeStart, oRangeOffset;
			// The first out argument receives the offset (range width) and the second the start.
			// The end is computed as start plus offset, below.
			XAxis.GetRangeOffset(out oRangeOffset, out oRangeStart);
			// Passed to AdjustRange as whether the X axis is not at its full range.
			bool bFullDepthRange = (!XAxis.AtFullRange);
			object oRangeEnd;
			object oLimitMin, oLimitMax;
			if (oRangeStart is DateTime)
			{
				TimeSpan tsRangeOffset = (TimeSpan) oRangeOffset;
				DateTime dtRangeStart = (DateTime) oRangeStart;
				DateTime dtEnd = dtRangeStart + tsRangeOffset;
				oRangeStart = dtRangeStart;
				oRangeEnd = dtEnd;
			}
			else
			{
				double dblRangeOffset = DrawingMath.ToDouble(oRangeOffset);
				double dblRangeStart = DrawingMath.ToDouble(oRangeStart);
				double dblEnd = dblRangeStart + dblRangeOffset;
				oRangeStart = dblRangeStart;
				oRangeEnd = dblEnd;
			}

			// get the datasets
			for (int i = 0; i < dataSetList.Count; ++i)
			{
				DataSet ds = dataSetList[i];
				// Data sets on the alternate axis are left out of the Y fit.
				if (ds.data.AlternateAxis)
				{
					continue;
				}
				
				int iStart, iEnd;
				ds.data.GetPointsInSpan(0, oRangeStart, oRangeEnd, out iStart, out iEnd);
				// A negative index means no points fall in the span, so that set adds nothing.
				if (iStart >= 0 && iEnd >= 0)
				{
					ds.data.GetDataLimitsInRange(iStart, iEnd, 1, out oLimitMin, out oLimitMax);
					double tmp;
					tmp = DrawingMath.ToDouble(oLimitMin);
					if (tmp < dblMin)
					{
						dblMin = tmp;
					}
					tmp = DrawingMath.ToDouble(oLimitMax);
					if (tmp > dblMax)
					{
						dblMax = tmp;
					}
				}
			}

			foreach (ActiveOverlay overlay in activeOvlyList)
			{
				if (overlay is MarkerOverlay)
				{
					MarkerOverlay marker = overlay as MarkerOverlay;
					if (marker.Axis == PlotAxis.Y)
					{
						MarkerOverlay.CoordinateType eType;
						object[] oMarkerCoords;
						marker.GetMarkerCoordinates(out eType, out oMarkerCoords);
						// Element 1 of the coordinates is taken as the marker's Y value.
						if (oMarkerCoords != null && oMarkerCoords.Length > 1)
						{
							double tmp = DrawingMath.ToDouble(oMarkerCoords[1]);
							if (tmp < dblMin)
							{
								dblMin = tmp;
							}
							if (tmp > dblMax)
							{
								dblMax = tmp;
							}
						}
					}
				}
				if (overlay is TraceOverlay)
				{
					Data data = (overlay as TraceOverlay).TraceData;
					int iStart, iEnd;
					data.GetPointsInSpan(0, oRangeStart, oRangeEnd, out iStart, out iEnd);
					if (iStart >= 0 && iEnd >= 0)
					{
						data.GetDataLimitsInRange(iStart, iEnd, 1, out oLimitMin, out oLimitMax);
						double tmp;
						tmp = DrawingMath.ToDouble(oLimitMin);
						if (tmp < dblMin)
						{
							dblMin = tmp;
						}
						tmp = DrawingMath.ToDouble(oLimitMax);
						if (tmp > dblMax)
						{
							dblMax = tmp;
						}
					}
				}
			}

			//30Aug2011 add values specified in YAxis-level RangeLimits
			if (_includedValsInAutoscaleYAxisToXAxisRange)
			{
				object minLim, maxLim;
				YAxis.IncludeInRangeLimits(out minLim, out maxLim);
				if (minLim != null) //we want the minVal of the YAxis range to at least include this value
				{
					double tmp = DrawingMath.ToDouble(minLim);
					if (tmp < dblMin)
					{
						dblMin = tmp;
					}
				}
				if (maxLim != null) //we want the maxVal of the YAxis range to at least include this value
				{
					double tmp = DrawingMath.ToDouble(maxLim);
					if (tmp > dblMax)
					{
						dblMax = tmp;
					}
				}
			}

			// adjust the y axis
			if (dblMax >= dblMin)
			{
				oRangeStart = dblMin;
				oRangeEnd = dblMax;
				object oCurrentRangeOffset, oCurrentRangeStart;
				YAxis.GetRangeOffset(out oCurrentRangeOffset, out oCurrentRangeStart);
				YAxis.AdjustRange(oRangeStart, oRangeEnd, bFullDepthRange, false);

				YAxis.Log("ScaleYAxisToXAxisRange min = " + dblMin.ToString() + " max = " + dblMax.ToString());

				// The Y range is applied before the display is refreshed for the range change.
				RefreshDisplay(LayoutChange.Range, PlotAxis.Y);
				YAxis.GetRangeOffset(out oCurrentRangeOffset, out oCurrentRangeStart);
			}
		}

		internal override void NotifyAxisScaleChange(PlotAxis axis)
		{
			// The base handling runs first, then the Y axis is refitted only for X-axis changes
			// while auto-scaling is on.
			base.NotifyAxisScaleChange(axis);
			if (axis == PlotAxis.X)
			{
				if (bAutoScaleYAxisToXAxisRange)
				{
					ScaleYAxisToXAxisRange();
				}
			}
			object oRangeOffset, oRangeScale;
			YAxis.GetRangeOffset(out oRangeScale, out oRangeOffset);
		}

		protected override bool WillPointShow(PointF pt, RectangleF frame, PointF prevPt, TraceAttributes.FillStyle fill, out bool ptShows)
		{
			bool bRet = base.WillPointShow(pt, frame, prevPt, fill, out ptShows);
			//if the fixed or user scale is active then we don't want to clip by x- or y- axis
			//since we may autoscale to the y-axis later.  However if the point is outside the
			//drawn frame (horizontally) then we don't show.
			if (!bRet || !ptShows)
			{
				if (axis[GetAxisID(PlotAxis.Y)].FixedScaleActive || axis[GetAxisID(PlotAxis.Y)].UserScaleActive)
				{
					// The frame check is inclusive on both the left and right edges.
					if ((pt.X >= frame.Left) && (pt.X <= frame.Right))
					{
						ptShows = true;
						return true;
					}
				}
			}
			return bRet;
		}

	} // class QuavirexPlotXY
}
