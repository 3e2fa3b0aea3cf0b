using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// Base class for plot controls.
	/// </summary>
	public abstract partial class QuavirexPlot : UserControl, ISupportInitialize, IDrawable, IOverlayable, IOpacity
	{
		/// <summary>
		/// Adds loading statistics to loading reports.
		/// </summary>
		/// <param name="stateInfo"></param>
		public void CheckLoading(Object stateInfo)
		{
			// Runs as a timer-style callback (the Object parameter is ignored). Reports the mean
			// needPaint value over the paints since the last call, then resets the running totals
			// so each report covers one interval only.
			float fLoadingPercentage = 0.0f;

			// No paint happened since the last report, so the pending needPaint value itself is
			// reported instead of dividing by zero.
			if (loadingCount < 1)
			{
				fLoadingPercentage = needPaint;
			}
			else
			{
				// Example: three paints that saw needPaint values 2, 0 and 1 give loadingSum 3 and
				// loadingCount 3, so 1.0 is reported.
				fLoadingPercentage = (float)loadingSum / loadingCount;
			}

			// Notify listeners of the latest loading report
			LoadingReport?.Invoke(this, fLoadingPercentage);

			// reset rolling loading statistics
			loadingSum = 0;
			// The totals are reset only after listeners have been told, so a handler that reads
			// them still sees the interval just reported.
			loadingCount = 0;
		}

		/// <summary>
		/// Layout helper for derived classes.
		/// </summary>
		/// <param name="bNotify">Defines whether or not listeners are to be notified of the recalculated layout.</param>
		protected abstract void RecalcLayout(bool bNotify);

		/// <summary>
		/// Take a screen coordinates and return a point with axis values.
		/// </summary>
		protected abstract void ScreenToWorld(int iSet, PointF p, out object o1, out object o2, out object o3);

		/// <summary>
		/// Set true to prevent plot from updating until it is reset/cleared.
		/// </summary>
		public bool SuppressUpdates
		{
			get { return suppressPaint; }
			set
			{
				// Setting true only stops painting; clearing it invalidates at once so the display
				// catches up with whatever changed meanwhile.
				suppressPaint = value;
				if (!suppressPaint)
				{
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Handle paint events.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// A skipped paint leaves needPaint and the loading totals untouched, so pending work
			// keeps counting toward the next report.
			if (!Visible || suppressPaint)
			{
				return;
			}

			// paintActive stays true for the whole DoPaint call. If DoPaint throws, it is not
			// cleared here, because there is no try/finally.
			paintActive.Flag = true;
			DoPaint(e.Graphics);
			paintActive.Flag = false;

			// accumulate loading information
			loadingSum += needPaint;
			// The needPaint value is added before it is cleared below. Swapping these two steps
			// would make every loading sample zero.
			loadingCount++;

			// clear the need to paint after each paint event because we did it
			needPaint = 0;
		}

		/// <summary>
		/// Paint the plot; the base class only draws a message centered in the control.
		/// </summary>
		public virtual void DoPaint(Graphics grfS)
		{
			grfS.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
			grfS.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

			var sfPrompt = new StringFormat();
			sfPrompt.Alignment = StringAlignment.Center;
			sfPrompt.LineAlignment = StringAlignment.Center;

			// Integer division puts the centre on a whole pixel. The center/center StringFormat
			// centres the text on that point.
			var p1 = new PointF(Width / 2, Height / 2);
			var msg = Resources.PlotControl_InstantiationWarning;
			// The measured size is not used; only DrawString affects the output.
			grfS.MeasureString(msg, msgFont);
			grfS.DrawString(msg, msgFont, blkBrush, p1, sfPrompt);

			// The StringFormat is disposed here because this method creates it on every paint.
			sfPrompt.Dispose();
		}

		/// <summary>
		/// Select whether or not to automatically adjust font sizes based on the control's size.
		/// </summary>
		public bool AutoscaleFonts
		{
			get
			{
				return autoscaleFonts;
			}
			set
			{
				if (autoscaleFonts != value)
				{
					autoscaleFonts = value;
					// Changing the scaling mode goes through RecalcLayout(), which calls
					// RecalcLayout(true), so listeners are told about the resulting layout.
					RecalcLayout();
				}
			}
		}

		/// <summary>
		/// Query on smart font scaling.
		/// </summary>
		/// <returns></returns>
		public bool GetAutoscaleFonts()
		{
			return autoscaleFonts;
		}

		/// <summary>
		/// Scaling factor applied to all fonts after smart font sizing is done.
		/// </summary>
		public float UserFontScaleFactor
		{
			get
			{
				return userFScale;
			}
			set
			{
				if (userFScale != value)
				{
					userFScale = value;
					// The layout is redone only when the value actually changes. Font sizes depend
					// on this factor through AdjustFontSizes, which multiplies it into fScale.
					RecalcLayout();
				}
			}
		}

		/// <summary>
		/// Query font scaling factor.
		/// </summary>
		/// <returns></returns>
		public float GetFontScaleFactor()
		{
			// Returns the effective factor (automatic scaling times the user factor), not the user
			// factor alone.
			return fScale;
		}

		/// <summary>
		/// Update fonts used in this instance (e.g. when smart font scaling is invoked).
		/// </summary>
		protected virtual void AdjustFontSizes()
		{
			float fX, fY;
			// With autoscaling off, fScale falls back to 1 before the user factor is applied, so
			// fonts get exactly userFScale times their base size.
			fX = fY = fScale = 1;

			// determine font scaling factor
			if (autoscaleFonts)
			{
				float fWidth, fHeight;
				// The data area is preferred once it has been laid out. Before that, the whole
				// client area stands in so that the first layout still gets a usable scale.
				if (!dataArea.IsEmpty)
				{
					fWidth = dataArea.Width;
					fHeight = dataArea.Height;
				}
				else
				{
					fWidth = ClientRectangle.Width;
					fHeight = ClientRectangle.Height;
				}
				fX = fWidth / DrawingTools.FontScalingFactor;
				fY = fHeight / DrawingTools.FontScalingFactor;
				// The smaller ratio wins so text fits the tighter dimension. Example: a 400x200
				// area with a divisor of 200 gives fX 2 and fY 1, so fScale is 1.
				fScale = (fX < fY) ? fX : fY;
			}

			// adjust for user requested scaling of fonts
			fScale *= userFScale;

			// update instance fonts
			if (fntAxisTickBase != null)
			{
				// Fonts are always rebuilt from the unscaled base fonts, so repeated calls do not
				// compound the scaling. The previously created Font objects are replaced here
				// without being disposed.
				fntAxisTick = new Font(fntAxisTickBase.FontFamily.Name, fntAxisTickBase.Size * fScale, fntAxisTickBase.Style, fntAxisTickBase.Unit);
			}
			else
			{
				fntAxisTick = null;
			}
			if (fntAxisLabelBase != null)
			{
				fntAxisLabel = new Font(fntAxisLabelBase.FontFamily.Name, fntAxisLabelBase.Size * fScale, fntAxisLabelBase.Style, fntAxisLabelBase.Unit);
			}
			else
			{
				fntAxisLabel = null;
			}
			if (overlayFontBase != null)
			{
				overlayFont = new Font(overlayFontBase.FontFamily.Name, overlayFontBase.Size * fScale, overlayFontBase.Style, overlayFontBase.Unit);
			}
			else
			{
				overlayFont = null;
			}
			if (activeOverlayFontBase != null)
			{
				activeOverlayFont = new Font(activeOverlayFontBase.FontFamily.Name, activeOverlayFontBase.Size * fScale, activeOverlayFontBase.Style, activeOverlayFontBase.Unit);
			}
			else
			{
				activeOverlayFont = null;
			}
			if (msgFontBase != null)
			{
				msgFont = new Font(msgFontBase.FontFamily.Name, msgFontBase.Size * fScale, msgFontBase.Style, msgFontBase.Unit);
			}
			else
			{
				msgFont = null;
			}

			// adjust overlay display
			for (int i = 0; i < overlayPane.Length; i++)
			{
				if (overlayPane[i] != null)
				{
					overlayPane[i].Reset();
				}
			}
		}

		/// <summary>
		/// Keep track of maximum outward difference between axes lines and axes label extents (considers L, T, R, and B).
		/// </summary>
		/// <remarks>
		/// They are the same sign if the labels protrude.
		/// </remarks>
		protected void AdjustExtraBorders(RectangleF frame, RectangleF label)
		{
			// Each extra border only grows here. Callers must zero the four extras before
			// measuring a new set of labels, otherwise an old, larger overhang persists.
			if (label.Left < frame.Left)
			{
				if (frame.Left - label.Left > extraLeftBorder)
				{
					extraLeftBorder = frame.Left - label.Left;
				}
			}
			if (label.Right > frame.Right)
			{
				if (label.Right - frame.Right > extraRightBorder)
				{
					extraRightBorder = label.Right - frame.Right;
				}
			}
			if (label.Top < frame.Top)
			{
				if (frame.Top - label.Top > extraTopBorder)
				{
					extraTopBorder = frame.Top - label.Top;
				}
			}
			if (label.Bottom > frame.Bottom)
			{
				if (label.Bottom - frame.Bottom > extraBottomBorder)
				{
					extraBottomBorder = label.Bottom - frame.Bottom;
				}
			}
		}

		/// <summary>
		/// Update minor aspects of the display and internal coordinates for the sake of accuracy.
		/// </summary>
		protected virtual void RecalcLayout()
		{
			RecalcLayout(true);
		}

		/// <summary>
		/// Update extremes of display for the cursor info area.
		/// </summary>
		/// <remarks>
		/// Notes:
		///		1. If it is visible, the info area will have its height/width changed since
		///			the axes labels may have changed.
		///		2. If it is invisible, the height/width will be set to zero (data area should then expand to fill).
		/// </remarks>
		protected void CursInfoLayout()
		{
			// check for info area visibility
			if (modeCursors == PlotCursorMode.Off || cursorDisplay == null || cursorDisplayMode == PlotCursorDisplayMode.None || cursorDisplayMode == PlotCursorDisplayMode.External)
			{
				// Zero size here lets the data area take the space back. The display is hidden
				// only in modes this control places itself; with External or None its visibility
				// is left to its owner.
				fCursInfoHt = 0;
				fCursInfoWd = 0;
				if (cursorDisplay != null && cursorDisplayMode != PlotCursorDisplayMode.External && cursorDisplayMode != PlotCursorDisplayMode.None)
				{
					cursorDisplay.Visible = false;
				}
			}
			else
			{
				cursorDisplay.Visible = true;
				// Only Right places the readout beside the plot and uses its width. Every other
				// visible mode consumes height instead.
				switch (cursorDisplayMode)
				{
					case PlotCursorDisplayMode.Right:
					{
						fCursInfoHt = 0;
						fCursInfoWd = cursorDisplay.Width;
						break;
					}
					default:
					{
						fCursInfoHt = cursorDisplay.Height;
						fCursInfoWd = 0;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Indicate desire to hide overlay panes when they are empty.
		/// </summary>
		public bool HideEmptyOverlayPanes
		{
			get
			{
				return hideEmptyOverlayPanes;
			}
			set
			{
				if (hideEmptyOverlayPanes != value)
				{
					hideEmptyOverlayPanes = value;
					// Pane visibility changes the layout, so a layout refresh is requested rather
					// than a plain repaint.
					RefreshDisplay(LayoutChange.Layout);
				}
			}
		}

		/// <summary>
		/// Update display parameters of the measurement overlay panes.
		/// </summary>
		protected void OverlayPaneLayout()
		{
			// A pane is shown only if it exists, is enabled in the measurementOverlays flags, and
			// either has content or empty panes are allowed.
			if (overlayPane[0] != null && (measurementOverlays & MeasurementOverlays.Left) > 0 && (overlayPane[0].IsOverlayVisible || !hideEmptyOverlayPanes))
			{
				leftOverlayWidth = overlayPane[0].PreferredWidth;
				// The left pane spans the full control height at x = 0. Its width is truncated to
				// whole pixels.
				var rect = new Rectangle(0, 0, (int)leftOverlayWidth, Height);
				overlayPane[0].Bounds = rect;
				overlayPane[0].Visible = true;
			}
			else
			{
				leftOverlayWidth = 0;
				if (overlayPane[0] != null)
				{
					overlayPane[0].Visible = false;
				}
			}
			if (overlayPane[1] != null && (measurementOverlays & MeasurementOverlays.Right) > 0 && (overlayPane[1].IsOverlayVisible || !hideEmptyOverlayPanes))
			{
				rightOverlayWidth = overlayPane[1].PreferredWidth;
				// The right pane is anchored to the right edge. Example: Width 600 and preferred
				// width 120.7 give bounds starting at x 480 with width 120.
				var rect = new Rectangle(Width - (int)rightOverlayWidth, 0, (int)rightOverlayWidth, Height);
				overlayPane[1].Bounds = rect;
				overlayPane[1].Visible = true;
			}
			else
			{
				rightOverlayWidth = 0;
				if (overlayPane[1] != null)
				{
					overlayPane[1].Visible = false;
				}
			}
		}

		/// <summary>
		/// Broadcast an event for a right-click.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="rtClickPoint"></param>
		/// <param name="mnuRightClick"></param>
		protected void NotifyRightClicks(PlotClickType type, PointF rtClickPoint, ref ContextMenuStrip mnuRightClick)
		{
			// mnuRightClick is passed by reference so a handler can substitute or clear the menu
			// that the caller then shows.
			RightClicked?.Invoke(this, rtClickPoint, type, ref mnuRightClick);
		}

		/// <summary>
		/// Broadcast information regarding layout changes (if any).
		/// </summary>
		protected void NotifyLayoutChanges()
		{
			// Accumulated changes are reported once, then cleared, so the same change is never
			// broadcast twice.
			if (layoutChanges != LayoutChange.None)
			{
				LayoutChanged?.Invoke(this, layoutChanges, layoutChangeAxis);
				// Range and center changes alter the world-to-screen mapping, so overlays must
				// rescale their readouts.
				if ((layoutChanges & LayoutChange.Range) > 0 || (layoutChanges & LayoutChange.Center) > 0)
				{
					NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.Scale, null);
				}
				layoutChanges = LayoutChange.None;
				layoutChangeAxis = PlotAxis.Unknown;
			}
		}

		/// <summary>
		/// Broadcast information regarding the selected data point.
		/// </summary>
		/// <param name="oX"></param>
		protected void NotifyPointSelection(int iSet, int iPoint, object oX, object oY, object oZ, bool isBump)
		{
			// Coordinates are normalized first and then ordered. Overlays receive these adjusted
			// but still transformed values, while event listeners receive untransformed ones.
			NormalizeCoordinates(ref oX, ref oY, ref oZ);
			OrderCoordinates(ref oX, ref oY, ref oZ);

			if (PointSelected != null)
			{
				object x, y, z;
				// dataSetList is indexed without a range check, so iSet must be a valid set index.
				DataSet ds = dataSetList[iSet];
				if (ds != null)
				{
					// Only numeric axes are untransformed back to data units. Values on other axes
					// pass through as objects.
					if (oX != null && axis[axisDataIndex[0]] is NumericAxis)
					{
						x = ds.data.UntransformValue(axisDataIndex[0], DrawingMath.ToDouble(oX));
					}
					else
					{
						x = oX;
					}
					if (oY != null && (axis[axisDataIndex[1]] is NumericAxis))
					{
						y = ds.data.UntransformValue(axisDataIndex[1], DrawingMath.ToDouble(oY));
					}
					else
					{
						y = oY;
					}
					if (oZ != null && (axis[axisDataIndex[2]] is NumericAxis))
					{
						z = ds.data.UntransformValue(axisDataIndex[2], DrawingMath.ToDouble(oZ));
					}
					else
					{
						z = oZ;
					}
					// Listeners are not told when all three coordinates are null. Overlays are
					// still notified below in every case.
					if (x != null || y != null || z != null)
					{
						PointSelected(this, iSet, iPoint, x, y, z, isBump);
					}
				}
			}
			NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.Point, new NotifyInfoPoint(iSet, iPoint, oX, oY, oZ));
			// Records that a selection exists so that the next deselection sends exactly one
			// clearing notice to the overlays.
			pointSelected = true;
		}

		/// <summary>
		/// Broadcast an event for requests to zoom in/out based on a drag of an area on the plot.
		/// </summary>
		/// <param name="coordTL"></param>
		/// <param name="coordBR"></param>
		protected void NotifyAreaZoomRequest(object[] coordTL, object[] coordBR)
		{
			AreaZoomRequest?.Invoke(this, coordTL, coordBR);
		}

		/// <summary>
		/// Event to notify that the list of visible data points is changed.
		/// </summary>
		public event VisiblePointsChangedDelegate VisiblePointsChanged;

		/// <summary>
		/// Notify clients that the list of visible data points is changed.
		/// </summary>
		protected void NotifyVisiblePointsChanged()
		{
			if (VisiblePointsChanged != null)
			{
				VisiblePointsChanged(this);
			}
		}

		/// <summary>
		/// Broadcast information regarding the deselection of a data point.
		/// </summary>
		protected void NotifyPointDeselection()
		{
			if (pointSelected)
			{
				// A null info object tells the overlays that no point is selected.
				NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.Point, null);
			}
			pointSelected = false;
		}

		/// <summary>
		/// Allows the derived class to normalize X,Y,Z coordinates before notifying overlays.
		/// </summary>
		/// <remarks>
		/// This function changes the input coordinates. Future overlay notifications would then be normalized.
		/// </remarks>
		protected virtual void NormalizeCoordinates(ref object o1, ref object o2, ref object o3)
		{
		}

		/// <summary>
		/// Remembers location of items in a point-ID paired notification.
		/// </summary>
		/// <remarks>
		/// This function is best used in conjunction with NormalizeCoordinates() since it assumes the
		///	input coordinates have already been reordered.
		/// </remarks>
		protected virtual void OrderCoordinates(ref object o1, ref object o2, ref object o3)
		{
		}

		/// <summary>
		/// Takes points that have been ordered and makes them visually appropriate for paired notification.
		/// </summary>
		/// <remarks>
		/// This function changes the input coordinates. Future overlay notifications would then be reordered.
		/// </remarks>
		protected virtual void ReorderCoordinates(ref object o1, ref object o2, ref object o3)
		{
		}

		/// <summary>
		/// Broadcast change notifications for cursors.
		/// </summary>
		protected virtual void NotifyCursorMove(int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
		{
			NormalizeCoordinates(ref oX, ref oY, ref oZ);
			OrderCoordinates(ref oX, ref oY, ref oZ);

			if (CursorMoved != null)
			{
				object x, y, z;
				// Same conversion as for point selection. When the data set is null, listeners are
				// skipped but overlays are still updated below.
				DataSet ds = dataSetList[iSet];
				if (ds != null)
				{
					if (oX != null && axis[axisDataIndex[0]] is NumericAxis)
					{
						x = ds.data.UntransformValue(axisDataIndex[0], DrawingMath.ToDouble(oX));
					}
					else
					{
						x = oX;
					}
					if (oY != null && (axis[axisDataIndex[1]] is NumericAxis))
					{
						y = ds.data.UntransformValue(axisDataIndex[1], DrawingMath.ToDouble(oY));
					}
					else
					{
						y = oY;
					}
					if (oZ != null && (axis[axisDataIndex[2]] is NumericAxis))
					{
						z = ds.data.UntransformValue(axisDataIndex[2], DrawingMath.ToDouble(oZ));
					}
					else
					{
						z = oZ;
					}
					if (x != null || y != null || z != null)
					{
						CursorMoved(this, iSet, iPt1, iPt2, fract, x, y, z, isBump);
					}
				}
			}
			NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.Cursor, new NotifyInfoCursor(iSet, iPt1, iPt2, fract, oX, oY, oZ));
		}

		/// <summary>
		/// Broadcast change notifications for reference cursors.
		/// </summary>
		protected virtual void NotifyReferenceCursorMove(int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
		{
			NormalizeCoordinates(ref oX, ref oY, ref oZ);
			OrderCoordinates(ref oX, ref oY, ref oZ);

			// Unlike the other notifiers, there is no null check on the data set here, so ds must
			// be non-null whenever a listener is attached.
			if (ReferenceCursorMoved != null)
			{
				object x, y, z;
				DataSet ds = dataSetList[iSet];
				if (oX != null && axis[axisDataIndex[0]] is NumericAxis)
				{
					x = ds.data.UntransformValue(axisDataIndex[0], DrawingMath.ToDouble(oX));
				}
				else
				{
					x = oX;
				}
				if (oY != null && (axis[axisDataIndex[1]] is NumericAxis))
				{
					y = ds.data.UntransformValue(axisDataIndex[1], DrawingMath.ToDouble(oY));
				}
				else
				{
					y = oY;
				}
				if (oZ != null && (axis[axisDataIndex[2]] is NumericAxis))
				{
					z = ds.data.UntransformValue(axisDataIndex[2], DrawingMath.ToDouble(oZ));
				}
				else
				{
					z = oZ;
				}
				if (x != null || y != null || z != null)
				{
					ReferenceCursorMoved(this, iSet, iPt1, iPt2, fract, x, y, z, isBump);
				}
			}
			NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates.RefCursor, new NotifyInfoCursor(iSet, iPt1, iPt2, fract, oX, oY, oZ));
		}

		/// <summary>
		/// Broadcast change notifications for measurement overlays.
		/// </summary>
		protected void NotifyMeasurementOverlays(MeasurementOverlay.OverlayUpdates updates, Object oInfo)
		{
			if (updates != MeasurementOverlay.OverlayUpdates.None)
			{
				// Exactly two panes are notified, left and right, and both slots must be non-null
				// here, unlike in the layout code, which checks for null.
				for (int i = 0; i < 2; i++)
				{
					overlayPane[i].NotifyOverlays(updates, oInfo);
				}
			}
		}

		/// <summary>
		/// Take a point with axis values and return its location in pixels.
		/// </summary>
		protected virtual PointF ScaleWorldToScreen(int iSet, object o1, object o2, object o3)
		{
			// Values are scaled through axes 0, 1 and 2 in fixed order, not through axisDataIndex,
			// so the axis order must match the order the derived WorldToScreen expects.
			o1 = axis[0].ScaleValue(o1);
			o2 = axis[1].ScaleValue(o2);
			o3 = axis[2].ScaleValue(o3);
			return WorldToScreen(iSet, o1, o2, o3);
		}

		/// <summary>
		/// Take a screen coordinates and return a point with axis values.
		/// </summary>
		protected virtual void UnscaleScreenToWorld(int iSet, PointF p, out object o1, out object o2, out object o3)
		{
			// This is the inverse of ScaleWorldToScreen: the screen point is mapped to world
			// values first, then each axis removes its scaling.
			ScreenToWorld(iSet, p, out o1, out o2, out o3);
			o1 = axis[0].UnscaleValue(o1);
			o2 = axis[1].UnscaleValue(o2);
			o3 = axis[2].UnscaleValue(o3);
		}

		/// <summary>
		/// Take a screen coordinates and return a point with axis values.
		/// </summary>
		protected virtual object[] ScreenToWorld(int iSet, PointF p)
		{
			var o = new object[3];
			ScreenToWorld(iSet, p, out o[0], out o[1], out o[2]);
			return o;
		}

		/// <summary>
		/// Take a screen coordinates and return a point with axis values.
		/// </summary>
		protected virtual object[] UnscaleScreenToWorld(int iSet, PointF p)
		{
			var o = new object[3];
			UnscaleScreenToWorld(iSet, p, out o[0], out o[1], out o[2]);
			return o;
		}

		/// <summary>
		/// Indicates to cull points that do not fall in the visible area of the plot and, if so, their connecting lines.
		/// </summary>
		public bool CheckConnectingLines
		{
			get
			{
				return checkConnectingLines;
			}
			set
			{
				checkConnectingLines = value;
				// Changing the culling rule changes which points are kept, so the data is
				// refreshed rather than just repainted.
				RefreshData();
			}
		}

		/// <summary>
		/// Check if a point will make a visual difference on the plot.  Requires the previous point for checking line connections.
		/// </summary>
		/// <remarks>
		/// Updates the visible points bounds for this set (if necessary).
		/// </remarks>
		protected virtual bool WillPointShow(PointF pt, RectangleF frame, PointF prevPt, TraceAttributes.FillStyle fill, out bool ptShows)
		{
			// first, check if a highlighted point will be seen
			if (pt.X >= frame.Left && pt.X <= frame.Right && pt.Y >= frame.Top && pt.Y <= frame.Bottom)
			{
				// update data area bounds
				if (pt.X < pointsMinX)
				{
					// Points inside the frame widen the running visible bounds. These bounds start
					// inverted in BuildPointsList, so the first point inside the frame sets both
					// its minimum and its maximum.
					pointsMinX = pt.X;
				}
				if (pt.X > pointsMaxX)
				{
					pointsMaxX = pt.X;
				}
				if (pt.Y < pointsMinY)
				{
					pointsMinY = pt.Y;
				}
				if (pt.Y > pointsMaxY)
				{
					pointsMaxY = pt.Y;
				}

				ptShows = true;
				return true;
			}

			// also check highlighted point for the area fill directions
			if (pt.X >= frame.Left && pt.X <= frame.Right)
			{
				// A vertical fill can be seen whenever its X lies within the frame, even if Y is
				// off screen, so only the X bounds are updated.
				if (fill == TraceAttributes.FillStyle.VerticalArea || fill == TraceAttributes.FillStyle.VerticalBars)
				{
					// update data area bounds
					if (pt.X < pointsMinX)
					{
						pointsMinX = pt.X;
					}
					if (pt.X > pointsMaxX)
					{
						pointsMaxX = pt.X;
					}
					ptShows = true;
					return true;
				}
			}
			if (pt.Y >= frame.Top && pt.Y <= frame.Bottom)
			{
				if (fill == TraceAttributes.FillStyle.HorizontalArea || fill == TraceAttributes.FillStyle.HorizontalBars)
				{
					// update data area bounds
					if (pt.Y < pointsMinY)
					{
						pointsMinY = pt.Y;
					}
					if (pt.Y > pointsMaxY)
					{
						pointsMaxY = pt.Y;
					}
					ptShows = true;
					return true;
				}
			}

			// next, check for points virtually on the visible area
			ptShows = false;
			// ptShows stays false from here on. A true result below means only that the line from
			// the previous point crosses the frame.
			if (!checkConnectingLines || prevPt.IsEmpty)
			{
				return false;
			}
			else
			{
				// check if the line does not cross the viewing frame
				if (pt.X < frame.Left && prevPt.X < frame.Left || pt.X > frame.Right && prevPt.X > frame.Right || pt.Y < frame.Top && prevPt.Y < frame.Top || pt.Y > frame.Bottom && prevPt.Y > frame.Bottom)
				{
					return false;
				}

				// check vertical and horizontal lines
				if (Math.Abs(pt.X - prevPt.X) < 0.00001)
				{
					return pt.X >= frame.Left && pt.X <= frame.Right;
				}
				if (Math.Abs(pt.X - prevPt.X) < 0.00001)
				{
					return pt.Y >= frame.Top && pt.Y <= frame.Bottom;
				}

				// calculate a line
				double s = (pt.Y - prevPt.Y) / (pt.X - prevPt.X);
				double b = -s * pt.X + pt.Y;

				// check left and right edges
				double x = frame.Left;
				double y = s * x + b;
				// The segment is tested against the infinite line at each edge. The endpoints were
				// already shown to straddle or lie near the frame.
				if (y >= frame.Top && y <= frame.Bottom)
				{
					return true;
				}
				x = frame.Right;
				y = s * x + b;
				if (y >= frame.Top && y <= frame.Bottom)
				{
					return true;
				}

				// check bottom and top edges
				y = frame.Top;
				x = (y - b) / s;
				if (x >= frame.Left && x <= frame.Right)
				{
					return true;
				}
				y = frame.Bottom;
				x = (y - b) / s;
				if (x >= frame.Left && x <= frame.Right)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Helper function for subclasses to build a pixel location table for visible points in the display.
		/// </summary>
		/// <remarks>
		/// Assumes that a dataArea and all axes have been reset, and, where needed, ancillary data is already calculated.
		/// </remarks>
		protected virtual void BuildPointsList()
		{
			BuildPointsList(false);
		}

		/// <summary>
		/// Helper function for subclasses to build a pixel location table for visible points in the display.
		/// </summary>
		/// <remarks>
		/// Assumes that a dataArea and all axes have been reset, and, where needed, ancillary data is already calculated.
		/// </remarks>
		protected virtual void BuildPointsList(bool bFullWindow)
		{
			bool bModifiedSamples = false;
			var o = new Object[3];
			// A value of -1 means no pair of consecutive points has been measured yet.
			double fMinPixelSeparation = -1.0;

			// The bounds start inverted so that the first visible point sets both its minimum and
			// its maximum. If no point is visible, pointsRect ends up with a negative size.
			pointsMinX = dataArea.Right;
			pointsMaxX = dataArea.Left;
			pointsMinY = dataArea.Bottom;
			pointsMaxY = dataArea.Top;

			// process each set of data and its corresponding layout; display one set at a time
			for (int s = 0; s < dataSetList.Count; s++)
			{
				DataSet ds = dataSetList[s];
				// ignore hidden traces
				if (ds.hidden)
				{
					// garbage collect
					if (ds.pointsList != null)
					{
						// Hidden sets drop their tables and mark every index as -1, so drawing
						// code sees no points for them.
						ds.pointsList = null;
					}
					if (ds.pointsCref != null)
					{
						ds.pointsCref = null;
					}
					ds.nPointsList = 0;
					ds.firstVisPt = -1;
					ds.lastVisPt = -1;
					ds.maxVisPt = -1;
					ds.minVisPt = -1;
				}
				else
				{
					ds.origin = Origin(s);
					RectangleF frame;
					if (bFullWindow)
					{
						// A full-window frame uses the whole control, shrunk by borderGap on each
						// side, instead of the data area.
						frame = new RectangleF(0, 0, Width, Height);
						frame.Inflate(-borderGap, -borderGap);
					}
					else
					{
						frame = ds.frame.IsEmpty ? dataArea : ds.frame;
					}
					// The previous counts and indices are saved so that a change can be detected
					// after rebuilding.
					int tnPointsList = ds.nPointsList;
					int tfirstVisPt = ds.firstVisPt;
					int tlastVisPt = ds.lastVisPt;
					int tmaxVisPt = ds.maxVisPt;
					int tminVisPt = ds.minVisPt;
					if (ds.pointsList != null)
					{
						ds.pointsList = null;
					}
					if (ds.pointsCref != null)
					{
						ds.pointsCref = null;
					}
					ds.nPointsList = 0;
					ds.firstVisPt = -1;
					ds.lastVisPt = -1;
					ds.maxVisPt = -1;
					ds.minVisPt = -1;

					// allocate room for the maximum number of possible points (actual points and gaps count simultaneously)
					PointF[] pTemp = new PointF[2 * ds.data.ValidPoints];
					int[] cTemp = new int[2 * ds.data.ValidPoints];
					int count = 0;

					// sequentially determine (for gap detection) and save coordinates
					PointF pPrevPt = PointF.Empty;
					PointF pPrevVisPt = PointF.Empty;
					int prevIndex = -1;
					int currIndex = -1;
					bool isLastVis = false;
					bool isCurVis = false;
					bool isLastPt = false;
					int first, last;
					ds.data.GetValidPoints(out first, out last);
					for (int l = first; l <= last; l++)
					{
						// Points that GetPoint rejects are skipped without updating pPrevPt, so a
						// segment joins the neighbouring accepted points.
						if (ds.data.GetPoint(l, true, out o[0], out o[1], out o[2], out isLastPt))
						{
							// axisDataIndex picks which data column feeds each screen axis.
							PointF pPt = WorldToScreen(s, o[axisDataIndex[0]], o[axisDataIndex[1]], o[axisDataIndex[2]]);
							currIndex = l;
							if (WillPointShow(pPt, frame, pPrevPt, ds.trace.FillMode, out isCurVis))
							{
								if (isCurVis)
								{
									// keep track of minVisPt and maxVisPt
									if (ds.minVisPt < 0 || l < ds.minVisPt)
									{
										ds.minVisPt = l;
									}
									if (ds.maxVisPt < 0 || l > ds.maxVisPt)
									{
										ds.maxVisPt = l;
									}
								}

								// insert a continuation between two discontinuous points
								if (!isLastVis && !pPrevVisPt.IsEmpty)
								{
									pTemp[count] = pPrevVisPt;
									cTemp[count] = prevIndex;
									count++;
								}

								// keep track of first/last drawn points (isCurVis flags only real (vs. index gap) points)
								if (isCurVis)
								{
									// firstVisPt and lastVisPt are indexes into pointsList, not
									// data indexes; minVisPt and maxVisPt hold data indexes.
									if (ds.firstVisPt < 0)
									{
										ds.firstVisPt = count;
									}
									ds.lastVisPt = count;
								}

								// insert this point into the points list
								pTemp[count] = pPt;
								cTemp[count] = currIndex;

								// check for a notion of minimum separation between two consecutive points
								if (count > 0)
								{
									double dx = pTemp[count].X - pTemp[count - 1].X;
									double dy = pTemp[count].Y - pTemp[count - 1].Y;
									double sep = Math.Sqrt(dx * dx + dy * dy);
									if (fMinPixelSeparation < 0 || sep < fMinPixelSeparation)
									{
										fMinPixelSeparation = sep;
									}
								}

								count++;
								isLastVis = true;
							}
							else
							{
								// insert a visible final point
								if (isLastVis)
								{
									// assumes there is a previous point
									pTemp[count] = pPt;
									cTemp[count] = currIndex;
									count++;

									// insert a gap
									isLastVis = false;
									// A gap is the empty point paired with cref -1; drawing code
									// must treat it as a line break.
									pTemp[count] = (PointF)Point.Empty;
									cTemp[count] = -1;
									count++;
								}
								// save the last point in the event it is needed to smooth display
								pPrevVisPt = pPt;
								prevIndex = currIndex;
							}

							// save the previous (visible or not) point
							pPrevPt = pPt;
						}
					}
					// The tables are trimmed to their exact size so that nPointsList equals the
					// length of both arrays.
					ds.pointsList = new PointF[count];
					Array.Copy(pTemp, ds.pointsList, count);
					ds.pointsCref = new int[count];
					Array.Copy(cTemp, ds.pointsCref, count);
					ds.nPointsList = count;

					// detect if points list changes in any meaningful way
					if (tnPointsList != ds.nPointsList || tfirstVisPt != ds.firstVisPt || tlastVisPt != ds.lastVisPt || tmaxVisPt != ds.maxVisPt || tminVisPt != ds.minVisPt)
					{
						bModifiedSamples = true;
					}
				}
			}

			// cursors snap when a snap mode is set or when points are close enough together
			bCursorSnap = (cursorSnapMode != PlotCursorSnapMode.None);
			// With fewer than two entries the separation stays -1, which also turns snapping on.
			if (fMinPixelSeparation <= (2 * fPtSnapRadius))
			{
				bCursorSnap = true;
			}

			// compute overall bounding box for the points
			// NOTE: dataArea appears to be left:bottom and right:top
			pointsRect = new RectangleF(pointsMinX, pointsMinY, pointsMaxX - pointsMinX, pointsMaxY - pointsMinY);

			// notify clients of a change in the points shown
			if (bModifiedSamples)
			{
				NotifyVisiblePointsChanged();
			}
		}

		/// <summary>
		/// Reorder the "traces" for the data sets (as defined by derived class).
		/// </summary>
		protected virtual void OrderTraces()
		{
			// The order array is reallocated only when the number of sets changes. With no sets it
			// is null and the loop below does nothing.
			if (traceOrder == null || traceOrder.Length != dataSetList.Count)
			{
				if (dataSetList.Count > 0)
				{
					traceOrder = new int[dataSetList.Count];
				}
				else
				{
					traceOrder = null;
				}
			}
			for (int iS = 0; iS < dataSetList.Count; iS++)
			{
				traceOrder[iS] = iS;
			}
		}

		/// <summary>
		/// Prepare to draw the points on a plot.
		/// </summary>
		protected virtual void BeforeDrawDataSetPoints(Graphics grf, int iS, int iT)
		{
		}

		/// <summary>
		/// Clean up to finish drawing the points on a plot.
		/// </summary>
		protected virtual void AfterDrawDataSetPoints(Graphics grf, int iS, int iT)
		{
		}

		/// <summary>
		/// Allow the derived class to clip the drawing to an appropriate region.
		/// </summary>
		/// <param name="grf"></param>
		/// <param name="iS"></param>
		protected virtual void SetDataSetClip(Graphics grf, int iS)
		{
		}

		/// <summary>
		/// Allow the derived class to unclip the drawing to an appropriate region.
		/// </summary>
		/// <param name="grf"></param>
		/// <param name="iS"></param>
		protected virtual void ResetDataSetClip(Graphics grf, int iS)
		{
		}

		/// <summary>
		/// Set to true for highlighting points that were deemed invalid for the user's criteria.
		/// </summary>
		public bool ShowNaNFlags
		{
			get
			{
				return bShowNaNs;
			}
			set
			{
				bShowNaNs = value;
				RefreshData();
			}
		}

		/// <summary>
		/// Color to use when drawing NaN points.
		/// </summary>
		public Color NaNColor
		{
			get
			{
				return nanColor;
			}
			set
			{
				nanColor = value;
				RefreshData();
			}
		}

		/// <summary>
		/// Shape to use when drawing NaN points.
		/// </summary>
		public TraceAttributes.PointShapeType NaNShape
		{
			get
			{
				return nanShape;
			}
			set
			{
				nanShape = value;
				RefreshData();
			}
		}

		/// <summary>
		/// Width of line to use when drawing NaN points.
		/// </summary>
		public int NanPenWidth
		{
			get
			{
				return nanPenWidth;
			}
			set
			{
				nanPenWidth = value;
				if (nanPenWidth < 0)
				{
					nanPenWidth = 0;
				}

				RefreshData();
			}
		}

		/// <summary>
		/// Size as seen on screen to use when drawing NaN points.
		/// </summary>
		public int NaNSize
		{
			get
			{
				return nanSize;
			}
			set
			{
				nanSize = value;
				if (nanSize < 1)
				{
					nanSize = 1;
				}
				RefreshData();
			}
		}

		/// <summary>
		/// Size as seen on screen to use when drawing center of NaN points (when drawn as hour glass).
		/// </summary>
		public int NaNSize2
		{
			get
			{
				return nanSize2;
			}
			set
			{
				nanSize2 = value;
				if (nanSize2 < 0)
				{
					nanSize2 = 0;
				}
				RefreshData();
			}
		}

		/// <summary>
		/// Flag to enable filling NaN shapes when drawing them.
		/// </summary>
		public bool NaNFill
		{
			get
			{
				return nanFill;
			}
			set
			{
				nanFill = value;
				RefreshData();
			}
		}

		/// <summary>
		/// Convert from data set index to trace number.
		/// </summary>
		protected virtual int TraceForDataSet(int iS)
		{
			int tr = iS;
			if (traceOrder != null)
			{
				// traceOrder must cover iS; there is no bounds check here, unlike in
				// DataSetsForTrace.
				tr = traceOrder[iS];
			}
			return tr;
		}

		/// <summary>
		/// Map a trace number to a possible set of data sets.
		/// </summary>
		/// <param name="iT"></param>
		/// <returns></returns>
		protected virtual int[] DataSetsForTrace(int iT)
		{
			// 1->1 default
			var sets = new int[1];
			sets[0] = iT;

			// find dataset drawn here
			if (traceOrder != null && iT >= 0 && iT < traceOrder.Length)
			{
				sets[0] = traceOrder[iT];
			}

			return sets;
		}

		/// <summary>
		/// Draw debugging info for a DataSet object.
		/// </summary>
		protected virtual void DrawDataSetInfo(Graphics grf, int s)
		{
			if (s < 0 || s >= dataSetList.Count)
			{
				return;
			}
			DataSet ds = dataSetList[s];

			// testing code for the DataSet frame
			var p1 = new Pen(ds.trace.LineColor, 0);
			grf.DrawRectangle(p1, Rectangle.Round(ds.frame));
			PointF pOrigin = ds.origin;
			grf.DrawLine(p1, pOrigin.X - 5, pOrigin.Y - 5, pOrigin.X + 5, pOrigin.Y + 5);
			grf.DrawLine(p1, pOrigin.X - 5, pOrigin.Y + 5, pOrigin.X + 5, pOrigin.Y - 5);
			p1.Dispose();
		}

		/// <summary>
		/// Polygon creation for drawing fill for a vertical fill direction between two points given a base.
		/// </summary>
		protected virtual PointF[] VerticalFillPolygon(int s, DataSet ds, int p1, int p2, float fillBase)
		{
			var polygon = new PointF[4];
			// The polygon goes along the points, then drops to the base at each X, giving the area
			// under a segment. p1 and p2 must be valid pointsList indexes.
			polygon[0] = ds.pointsList[p1];
			polygon[1] = ds.pointsList[p2];
			polygon[2].X = ds.pointsList[p2].X;
			polygon[2].Y = fillBase;
			polygon[3].X = ds.pointsList[p1].X;
			polygon[3].Y = fillBase;

			return polygon;
		}

		/// <summary>
		/// Polygon creation for drawing fill for a horizontal fill direction between two points given a base.
		/// </summary>
		protected virtual PointF[] HorizontalFillPolygon(int s, DataSet ds, int p1, int p2, float fillBase)
		{
			var polygon = new PointF[4];
			// Same as the vertical case, except the fill extends horizontally to an X base.
			polygon[0] = ds.pointsList[p1];
			polygon[1] = ds.pointsList[p2];
			polygon[2].X = fillBase;
			polygon[2].Y = ds.pointsList[p2].Y;
			polygon[3].X = fillBase;
			polygon[3].Y = ds.pointsList[p1].Y;

			return polygon;
		}
	}
}
