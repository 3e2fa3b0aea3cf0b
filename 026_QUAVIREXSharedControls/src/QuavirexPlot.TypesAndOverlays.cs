/*
 * Holds the plot control's public enums, delegate signatures and a small overlay record, plus the
 * methods that manage its auxiliary visuals: a cursor readout control, two measurement overlay
 * panes, named background bands and named active overlays. The axis transform methods push each
 * change to every data set and to the matching axis, then request a range refresh. Image export
 * draws the plot, then the overlay panes, then the cursor display into one Graphics, resetting the
 * clip between layers. A static helper maps context-menu item enums to lookup keys and resource
 * texts.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Resources;
using System.ComponentModel;

namespace QUAVIREX.Shared.Controls
{
	#region QuavirexPlot definition
	/// <summary>
	/// Summary description for QuavirexPlot.
	/// </summary>
	public abstract partial class QuavirexPlot : UserControl, ISupportInitialize, IDrawable, IOverlayable, IOpacity
	{
		#region enumerations

		/// <summary>
		/// Flag set for area zoom; None is zero, so a mask test against None always yields zero and
		/// can only be checked by equality.
		/// </summary>
		[Flags]
		public enum AreaZoomMode
		{
			None = 0x0000,
			Off = 0x0001,
			HorzOnly = 0x0002,
			VertOnly = 0x0004,
			Area = 0x0008,
			/// <summary>
			/// Combines the four nonzero bits: 0x1 | 0x2 | 0x4 | 0x8 = 0x000F.
			/// </summary>
			All = Off | HorzOnly | VertOnly | Area
		}

		public enum AxisUnitChangeType
		{
			FrequencyUnit = 0,
			TimeUnit,
			Log,
			Decibel,
			// names that callers use: an alias shares its member's value, the others have their own
			FreqUnit = FrequencyUnit,
		}

		[Flags]
		public enum BodyContextMenuFeatures
		{
			None = 0x00000000,
			/// <summary>
			/// Test occupies bit 30 alone; None, being zero, is the empty set.
			/// </summary>
			Test = 0x40000000
		}

		public enum PlotClickType
		{
			Inactive = 0,
			DataArea = 1,
			X_Axis = 2,
			Y_Axis = 3,
			CursorInfo = 4,
			LeftOverlayPane = 5,
			RightOverlayPane = 6,
			YY_Axis = 7,
			X_AxisMinTick = 8,
			X_AxisMaxTick = 9,
			Y_AxisMinTick = 10,
			Y_AxisMaxTick = 11,
			YY_AxisMinTick = 12,
			YY_AxisMaxTick = 13,
			// names that callers use: an alias shares its member's value, the others have their own
			Background = DataArea,
			ID_PLOT_CLICK_TYPE_OVERLAY = 15,
			ID_PLOT_CLICK_TYPE_X_AXIS = X_Axis,
			ID_PLOT_CLICK_TYPE_Y_AXIS = Y_Axis,
			None = Inactive,
			Plot = DataArea,
			Target = 17,
			Xlabel = 18,
		}

		protected enum DataChangeType
		{
			Clear = 0,
			Set	= 1,
			Add = 2,
			Remove	= 3
		}
		#endregion

		#region og. definitions
		/// <summary>
		/// Ties another plot control to placement settings: whether it sits over the data, a set
		/// index, an anchor corner that defaults to top right, and a three-slot coordinate array
		/// whose slots start as null.
		/// </summary>
		protected class OverlayPlot
		{
			public QuavirexPlot pcOverlay;
			public bool bOverlayOnData;
			public int iSet;
			public ContentAlignment caOverlayAnchor = ContentAlignment.TopRight;
			public object[] oWCoord = new object[3];

			public OverlayPlot(QuavirexPlot ovlyPlotCtl)
			{
				pcOverlay = ovlyPlotCtl;
			}
		}
		#endregion

		#region delegates
		public delegate void AreaZoomRequestDelegate(object oSender, object[] coordTL, object[] coordBR);
		public delegate void AxisAutoscaleDelegate(object oSender, PlotAxis axis);
		public delegate void AxisScaleChangeDelegate(object oSender, PlotAxis axis);
		public delegate void AxisUnitChangeDelegate(object oSender, PlotAxis axis, AxisUnitChangeType type, bool userSet);
		public delegate void AxisUserLimitChangeDelegate(object oSender);
		public delegate void CursorClearDelegate(object oSender);
		public delegate void CursorMoveDelegate(object oSender, int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump);
		public delegate void DataSetReleaseDelegate(object oSender, int iSet);
		public delegate void LoadingReportDelegate(object oSender, float fChangesPerPaint);
		public delegate void PointSelectDelegate(object oSender, int iSet, int iPoint, object oX, object oY, object oZ, bool isBump);
		/// <summary>
		/// The menu is passed by ref, so a handler can swap in a different ContextMenuStrip
		/// instance as well as edit the one it gets.
		/// </summary>
		public delegate void RightClickDelegate(object oSender, PointF rtClickPoint, PlotClickType type, ref ContextMenuStrip mnuContextMenu);
		public delegate void VisiblePointsChangedDelegate(object oSender);
		#endregion

		#region right side CurorDisplay etc
		/// <summary>
		/// Reads the current cursorDisplayMode, so SetCursorDisplay stores the new mode before
		/// calling here. A display is disposed only under internal modes, because in External mode
		/// the instance belongs to the caller. The reference is cleared in every case.
		/// </summary>
		protected void InitCursorDisplay()
		{
			if (cursorDisplay != null)
			{
				if ((cursorDisplayMode != QUAVIREX.Shared.Controls.PlotCursorDisplayMode.None) && (cursorDisplayMode != QUAVIREX.Shared.Controls.PlotCursorDisplayMode.External))
				{
					cursorDisplay.Dispose();
				}
				cursorDisplay = null;
			}
			// Internal modes get a freshly built child display. Right gives a vertical layout, and
			// every other internal mode gives a horizontal one.
			if ((cursorDisplayMode != QUAVIREX.Shared.Controls.PlotCursorDisplayMode.None) && (cursorDisplayMode != QUAVIREX.Shared.Controls.PlotCursorDisplayMode.External))
			{
				cursorDisplay = new CursorDisplay();

				this.Controls.AddRange(new Control[] { cursorDisplay });
				cursorDisplay.Parent = this;
				cursorDisplay.Opacity = 0;
				if (cursorDisplayMode == QUAVIREX.Shared.Controls.PlotCursorDisplayMode.Right)
				{
					cursorDisplay.VerticalLayout = true;
				}
				else
				{
					cursorDisplay.VerticalLayout = false;
				}
			}
			// An External display is wired here too, if one is present. Dimensions are copied only
			// when at least one data set exists; with none, the display keeps whatever it already
			// had.
			if (cursorDisplay != null)
			{
				cursorDisplay.SourcePlot = this;
				if (dataSetList.Count > 0)
					cursorDisplay.Dimensions = dataSetDimensions;
			}
		}

		// (re)creates the left and right measurement overlay panes
		protected void InitOverlayPanes()
		{
			// Both existing panes are disposed before replacements are made. Disposing a WinForms
			// control also removes it from its parent's Controls, so calling this again leaves no
			// stale children. Slot 0 is the left pane and slot 1 the right, as GetOverlayPaneID
			// maps them.
			for (int i = 0; i < 2; i++)
			{
				if (overlayPane[i] != null)
				{
					overlayPane[i].Dispose();
					overlayPane[i] = null;
				}
			}
			for (int i = 0; i < 2; i++)
			{
				OverlayPane pane = new OverlayPane();
				overlayPane[i] = pane;
				this.Controls.AddRange(new Control[] { pane });
				pane.Parent = this;
				pane.Opacity = 0;
				pane.ParentPlotControl = this;
			}
		}

		public PlotCursorDisplayMode CursorDisplayMode
		{
			get{ return cursorDisplayMode; }
			// Goes through SetCursorDisplay with a null instance, so assigning External through
			// this property throws ArgumentNullException. External can only be set by calling
			// SetCursorDisplay with a display.
			set{ SetCursorDisplay(value, null); }
		}

		/// <summary>
		/// Checks the pairing first: External needs an instance, and every other mode forbids one.
		/// The old display is disposed under the old mode's ownership rule before the mode field
		/// changes. By the time InitCursorDisplay runs, cursorDisplay is already null, so its
		/// disposal block is skipped.
		/// </summary>
		public void SetCursorDisplay(PlotCursorDisplayMode curDispMode, CursorDisplay curDisp)
		{
			if ((curDispMode == PlotCursorDisplayMode.External) && (curDisp == null))
			{
				throw new ArgumentNullException("curDisp", "Reference to CursorDisplay required for specified PlotCursorDisplayMode.");
			}
			if ((curDispMode != PlotCursorDisplayMode.External) && (curDisp != null))
			{
				throw new ArgumentException("Reference to CursorDisplay invalid for specified PlotCursorDisplayMode.", "curDisp");
			}
			if (cursorDisplay != null)
			{
				if ((cursorDisplayMode != QUAVIREX.Shared.Controls.PlotCursorDisplayMode.None) && (cursorDisplayMode != QUAVIREX.Shared.Controls.PlotCursorDisplayMode.External))
				{
					cursorDisplay.Dispose();
				}
				cursorDisplay = null;
			}
			cursorDisplayMode = curDispMode;
			if (curDispMode == PlotCursorDisplayMode.External)
			{
				cursorDisplay = curDisp;
			}
			else
			{
				InitCursorDisplay();
			}
			// Layout is re-run right after the mode change, before the display content is updated.
			OnLayout(null);
			UpdateCursorDisplay();
		}

		/// <summary>
		/// Returns null under None mode, and the caller-supplied instance under External.
		/// </summary>
		public CursorDisplay GetCursorDisplay()
		{
			return cursorDisplay;
		}
		#endregion

		#region HeadRoom
		public float HeadRoom
		{
			get
			{
				return fHeadRoomHt;
			}
			set
			{
				// Zero or negative values clamp to 0, so -5 gives 0 while 12.5 is kept. NaN fails
				// the comparison and is stored as given. Every set triggers a layout refresh.
				if (value <= 0.0)
					fHeadRoomHt = 0.0f;
				else
					fHeadRoomHt = value;
				RefreshDisplay(LayoutChange.Layout);
			}
		}
		#endregion

		#region axis cursor parameter formatting methods
		/// <summary>
		/// Only X, Y and Z are accepted. The slot is chosen by GetAxisID, not by the enum's numeric
		/// value. GetCoordinateStrings reads this array by loop position i alongside axis[i], so
		/// the two indexings have to agree.
		/// </summary>
		public void SetAxisCursInfoFormat(PlotAxis axisID, string sFormat)
		{
			switch(axisID)
			{
				case PlotAxis.X:
					sCursInfoFormat[GetAxisID(PlotAxis.X)] = sFormat;
					break;
				case PlotAxis.Y:
					sCursInfoFormat[GetAxisID(PlotAxis.Y)] = sFormat;
					break;
				case PlotAxis.Z:
					sCursInfoFormat[GetAxisID(PlotAxis.Z)] = sFormat;
					break;
				default:
					throw new ArgumentException("Invalid plot axis specified.", "axisID");
			}
			Invalidate();
		}

		/// <summary>
		/// Any other axis throws before sFormat is assigned.
		/// </summary>
		public void GetAxisCursInfoFormat(PlotAxis axisID, out string sFormat)
		{
			switch(axisID)
			{
				case PlotAxis.X:
					sFormat = sCursInfoFormat[GetAxisID(PlotAxis.X)];
					break;
				case PlotAxis.Y:
					sFormat = sCursInfoFormat[GetAxisID(PlotAxis.Y)];
					break;
				case PlotAxis.Z:
					sFormat = sCursInfoFormat[GetAxisID(PlotAxis.Z)];
					break;
				default:
					throw new ArgumentException("Invalid plot axis specified.", "axisID");
			}
		}
		#endregion

		#region axis transform methods
		// returns the list of DataTransformTypes valid for the specified axis
		public virtual DataTransforms GetAxisValidTransforms(PlotAxis axisID)
		{
			int axisIndex = GetAxisID(axisID);
			return axis[axisIndex].ValidTransforms;
		}

		// gets the currently applied transformation with coefficients
		public virtual void GetAxisTransforms(PlotAxis axisID, out DataTransforms type, out double[] coeff)
		{
			int axisIndex = GetAxisID(axisID);
			axis[axisIndex].GetTransforms(out type, out coeff);
		}

		// enables a specific transformation on the axis and associated data, with coefficients (the order in which transformations are specified is important!)
		public virtual void EnableAxisTransform(PlotAxis axisID, DataTransforms type, double[] coeff)
		{
			// axisDataIndex turns the axis slot into the data's own component index, so each data
			// set applies the transform to the matching dimension. A single range refresh then
			// runs for this axis only.
			int axisIndex = GetAxisID(axisID);
			// first, synchronize the data transformations with the axis transformations
			for (int i=0; i<dataSetList.Count; i++)
				dataSetList[i].data.EnableTransform(axisDataIndex[axisIndex], type, coeff);

			axis[axisIndex].EnableTransform(type, coeff);

			RefreshDisplay(LayoutChange.Range, axisID);
		}

		// enables a transformation that takes no coefficients
		public void EnableAxisTransform(PlotAxis axisID, DataTransforms type)
		{
			// Forwards null as the coefficient array.
			EnableAxisTransform(axisID, type, null);
		}

		// disables the specified transformation on the axis and associated data
		public virtual void DisableAxisTransform(PlotAxis axisID, DataTransforms type)
		{
			// Mirrors EnableAxisTransform: data sets first, then the axis, then a range refresh
			// for that axis.
			int axisIndex = GetAxisID(axisID);
			// first, synchronize the data transformations with the axis transformations
			for (int i=0; i<dataSetList.Count; i++)
				dataSetList[i].data.DisableTransform(axisDataIndex[axisIndex], type);

			axis[axisIndex].DisableTransform(type);

			RefreshDisplay(LayoutChange.Range, axisID);
		}

		// disables all transformations on all axes and associated data
		public virtual void ResetTransforms()
		{
			// Always walks three axis slots, whatever plotDimensions is, and finishes with one
			// refresh that names no axis.
			for (int l=0; l<3; l++)
				axis[l].ResetTransforms();
			for (int k=0; k<dataSetList.Count; k++)
				dataSetList[k].data.ResetTransforms();

			RefreshDisplay(LayoutChange.Range);
		}

		// synchronizes the data set transformations with the axis transformations
		protected virtual void SynchronizeTransforms(DataSet ds)
		{
			// Copies the full transform state read from each of the three axes onto the one given
			// data set. Unlike the enable and disable methods, this one does not refresh the
			// display, so the caller decides when to repaint.
			int l;
			// first, synchronize the data transformations with the axis transformations
			for (l=0; l<3; l++)
			{
				DataTransforms type;
				double[] coeff;
				axis[l].GetTransforms(out type, out coeff);
				ds.data.SetTransforms(axisDataIndex[l], type, coeff);
			}
		}

		// disables all transformations on specified axis and associated data
		public virtual void ResetAxisTransforms(PlotAxis axisID)
		{
			// Here the axis resets before the data sets, the reverse of the enable and disable
			// order. The refresh still covers only this axis.
			int axisIndex = GetAxisID(axisID);
			axis[axisIndex].ResetTransforms();
			for (int k=0; k<dataSetList.Count; k++)
				dataSetList[k].data.ResetTransforms(axisDataIndex[axisIndex]);

			RefreshDisplay(LayoutChange.Range, axisID);
		}
		#endregion

		#region measurement overlay methods
		/// <summary>
		/// Only add, remove and clear call RecalcLayout. The hide and update methods below leave
		/// layout alone.
		/// </summary>
		public virtual void AddMeasurementOverlay(OverlayPaneType pane, MeasurementOverlay ovly)
		{
			this.GetOverlayPane(pane).AddOverlay(ovly);
			this.RecalcLayout();
		}

		public virtual bool RemoveMeasurementOverlay(OverlayPaneType pane, string ovlyName)
		{
			// Layout is recalculated even when no overlay of that name was found.
			bool bSuccess = this.GetOverlayPane(pane).RemoveOverlay(ovlyName);
			this.RecalcLayout();
			return bSuccess;
		}

		public bool HideMeasurementOverlay(OverlayPaneType pane, string ovlyName, bool hide)
		{
			return this.GetOverlayPane(pane).HideOverlay(ovlyName, hide);
		}

		public float MeasurementOverlayDefaultLineHeight(OverlayPaneType pane)
		{
			return this.GetOverlayPane(pane).DefaultLineHeight;
		}

		/// <summary>
		/// Each update overload just forwards to the chosen pane and returns its result. None of
		/// them recalculates layout or invalidates here.
		/// </summary>
		public virtual bool UpdateMeasurementOverlay(OverlayPaneType pane, string ovlyName, int nLines, string[] newText)
		{
			return GetOverlayPane(pane).UpdateOverlay(ovlyName, nLines, newText);
		}

		public virtual bool UpdateMeasurementOverlay(OverlayPaneType pane, string ovlyName, int nLines, string[] newText, Color colText, bool showFrame, Color colFrame, bool showFill, Color colFill)
		{
			return GetOverlayPane(pane).UpdateOverlay(ovlyName, nLines, newText, colText, showFrame, colFrame, showFill, colFill);
		}

		public virtual bool UpdateMeasurementOverlay(OverlayPaneType pane, string ovlyName, Color colText, Color colFrame, Color colFill)
		{
			return GetOverlayPane(pane).UpdateOverlay(ovlyName, colText, colFrame, colFill);
		}

		public virtual bool UpdateMeasurementOverlay(OverlayPaneType pane, string ovlyName, bool showFrame, bool showFill)
		{
			return GetOverlayPane(pane).UpdateOverlay(ovlyName, showFrame, showFill);
		}

		public virtual bool UpdateMeasurementOverlay(OverlayPaneType pane, string ovlyName, Font textFont)
		{
			return GetOverlayPane(pane).UpdateOverlay(ovlyName, textFont);
		}

		public virtual bool UpdateMeasurementOverlay(OverlayPaneType pane, string ovlyName, StringAlignment textAlignment)
		{
			return GetOverlayPane(pane).UpdateOverlay(ovlyName, textAlignment);
		}

		public virtual void ClearOverlays(OverlayPaneType pane)
		{
			this.GetOverlayPane(pane).ClearOverlays();
			this.RecalcLayout();
		}

		public virtual void ClearOverlays()
		{
			// Touches every slot in overlayPane without a null check. This relies on
			// InitOverlayPanes having filled every slot.
			for (int i = 0; i < this.overlayPane.GetLength(0); i++ )
				this.overlayPane[i].ClearOverlays();

			this.RecalcLayout();
		}

		public virtual int GetOverlayPaneID(OverlayPaneType paneID)
		{
			// Left maps to 0 and Right to 1. Every other value throws, so the initial -1 is never
			// returned.
			int overlayPaneID = -1;

			switch (paneID)
			{
				case OverlayPaneType.Left:
					overlayPaneID = 0;
					break;
				case OverlayPaneType.Right:
					overlayPaneID = 1;
					break;
				default:
					throw new ArgumentException("Invalid plot overlay pane specified.", "paneID");
			}

			return overlayPaneID;
		}

		public virtual OverlayPane GetOverlayPane(OverlayPaneType paneID)
		{
			int overlayPaneID = this.GetOverlayPaneID(paneID);

			return overlayPane[overlayPaneID];
		}
		#endregion

		#region background bands methods
		/// <summary>
		/// Replaces a band by name: the first band with an equal Name is dropped and the new one is
		/// appended. A replaced band therefore moves to the end of the list.
		/// </summary>
		public virtual void AddBackgroundBand(BackgroundBand bBand)
		{
			// see if band with specified name already exists
			// and remove it first, if it's there.
			foreach(BackgroundBand bkg in bkgBandList)
			{
				if(bkg.Name == bBand.Name)
				{
					// The break right after Remove matters. Letting the foreach advance after the
					// collection changed would make the standard .NET enumerators throw.
					bkgBandList.Remove(bkg);
					break;
				}
			}

			// add the incoming band.
			bkgBandList.Add(bBand);
			// The band's Parent is set after it joins the list, then band rendering is refreshed.
			bBand.Parent = this;
			RefreshBackgroundBands();
		}

		// remove a background band by name
		public virtual bool RemoveBackgroundBand(string bBandName)
		{
			// see if band with specified name exists
			// and remove it first, if it's there.
			foreach(BackgroundBand bkg in bkgBandList)
			{
				// Only the first match is removed, and returning at once keeps the enumerator from
				// advancing past the change. When nothing matches, it returns false and skips the
				// refresh.
				if(bkg.Name == bBandName)
				{
					bkgBandList.Remove(bkg);
					RefreshBackgroundBands();
					return true;
				}
			}
			return false;
		}

		// find a background band by name
		public BackgroundBand GetBackgroundBand(string bBandName)
		{
			// Linear search returning the first band with an equal Name, or null when none
			// matches.
			foreach(BackgroundBand bkg in bkgBandList)
			{
				if(bkg.Name == bBandName)
				{
					return bkg;
				}
			}
			return null;
		}

		public void ClearBackgroundBands()
		{
			bkgBandList.Clear();
			RefreshBackgroundBands();
		}
		#endregion

		#region active overlays methods
		/// <summary>
		/// Same replace-by-name pattern as AddBackgroundBand: the first overlay with an equal Name
		/// is dropped, the new one is appended and parented, then overlays are refreshed.
		/// </summary>
		public virtual void AddActiveOverlay(ActiveOverlay ovly)
		{
			// see if band with specified name already exists
			// and remove it first, if it's there.
			foreach(ActiveOverlay o in activeOvlyList)
			{
				if(o.Name == ovly.Name)
				{
					activeOvlyList.Remove(o);
					break;
				}
			}

			// add the incoming overlay.
			activeOvlyList.Add(ovly);
			ovly.Parent = this;
			RefreshActiveOverlays();
		}

		// remove an active overlay by name
		public virtual bool RemoveActiveOverlay(string ovlyName)
		{
			// see if overlay with specified name exists
			// and remove it first, if it's there.
			foreach(ActiveOverlay o in activeOvlyList)
			{
				// Removes only the first match and refreshes only when something was removed.
				if(o.Name == ovlyName)
				{
					activeOvlyList.Remove(o);
					RefreshActiveOverlays();
					return true;
				}
			}
			return false;
		}

		// find an acive overlay by name
		public ActiveOverlay GetActiveOverlay(string ovlyName)
		{
			foreach(ActiveOverlay o in activeOvlyList)
			{
				if(o.Name == ovlyName)
				{
					return o;
				}
			}
			return null;
		}

		public void ClearActiveOverlays()
		{
			activeOvlyList.Clear();
			RefreshActiveOverlays();
		}

		public virtual bool UpdateCrosshairOverlay(string ovlyName, Color colCrosshair)
		{
			// The `as` casts skip overlays of other kinds, so a name held only by a non-crosshair
			// overlay returns false. The first crosshair with a matching name wins. No overlay
			// refresh is called from this method.
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				CrosshairOverlay ovly = ao as CrosshairOverlay;
				if(ovly != null)
				{
					if(ovly.Name == ovlyName)
					{
						ovly.CrosshairColor = colCrosshair;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same lookup as above, with the coordinate given as floats.
		/// </summary>
		public virtual bool UpdateCrosshairOverlay(string ovlyName, float[] fCoord)
		{
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				CrosshairOverlay ovly = ao as CrosshairOverlay;
				if (ovly != null)
				{
					if(ovly.Name == ovlyName)
					{
						ovly.SetCrosshairCoordinate(fCoord);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same lookup as above, with the coordinate given as objects.
		/// </summary>
		public virtual bool UpdateCrosshairOverlay(string ovlyName, object[] oCoord)
		{
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				CrosshairOverlay ovly = ao as CrosshairOverlay;
				if (ovly != null)
				{
						if(ovly.Name == ovlyName)
						{
							ovly.SetCrosshairCoordinate(oCoord);
							return true;
						}
				}
			}
			return false;
		}

		/// <summary>
		/// Matches MarkerOverlay instances only; the first marker with this name gets the new
		/// colour.
		/// </summary>
		public virtual bool UpdateMarkerOverlay(string ovlyName, Color colMarker)
		{
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				MarkerOverlay ovly = ao as MarkerOverlay;
				if (ovly != null)
				{
					if(ovly.Name == ovlyName)
					{
						ovly.MarkerColor = colMarker;
						return true;
					}
				}
			}
			return false;
		}

		public virtual bool UpdateMarkerOverlay(string ovlyName, int dashSize)
		{
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				MarkerOverlay ovly = ao as MarkerOverlay;
				if (ovly != null)
				{
					if(ovly.Name == ovlyName)
					{
						ovly.DashLength = dashSize;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A matching marker with a different CoordType throws ArgumentException rather than
		/// returning false. A false result therefore means only that no marker of that name exists.
		/// </summary>
		public virtual bool UpdateMarkerOverlay(string ovlyName, MarkerOverlay.CoordinateType type, float[] fCoord)
		{
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				MarkerOverlay ovly = ao as MarkerOverlay;
				if (ovly != null)
				{
					if(ovly.Name == ovlyName)
					{
						if (ovly.CoordType != type)
							throw new ArgumentException("Inconsistent coordinate type specified.", "type");
						ovly.SetMarkerCoordinates(fCoord);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same type check as the float overload before the object coordinates are applied.
		/// </summary>
		public virtual bool UpdateMarkerOverlay(string ovlyName, MarkerOverlay.CoordinateType type, object[] oCoord)
		{
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				MarkerOverlay ovly = ao as MarkerOverlay;
				if (ovly != null)
				{
					if(ovly.Name == ovlyName)
					{
						if (ovly.CoordType != type)
							throw new ArgumentException("Inconsistent coordinate type specified.", "type");
						ovly.SetMarkerCoordinates(oCoord);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sets the label on the first MarkerOverlay with this name, and returns false when none
		/// exists.
		/// </summary>
		public virtual bool UpdateMarkerOverlay(string ovlyName, string label)
		{
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				MarkerOverlay ovly = ao as MarkerOverlay;
				if (ovly != null)
				{
					if(ovly.Name == ovlyName)
					{
						ovly.Label = label;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Matches LabelOverlay instances only. The Label, LabelColor and LabelFont overloads below
		/// follow the same first-match rule.
		/// </summary>
		public virtual bool UpdateLabelOverlay(string ovlyName, string label)
		{
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				LabelOverlay ovly = ao as LabelOverlay;
				if (ovly != null)
				{
					if(ovly.Name == ovlyName)
					{
						ovly.Label = label;
						return true;
					}
				}
			}
			return false;
		}

		public virtual bool UpdateLabelOverlay(string ovlyName, Color col)
		{
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				LabelOverlay ovly = ao as LabelOverlay;
				if (ovly != null)
				{
					if(ovly.Name == ovlyName)
					{
						ovly.LabelColor = col;
						return true;
					}
				}
			}
			return false;
		}

		public virtual bool UpdateLabelOverlay(string ovlyName, Font font)
		{
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				LabelOverlay ovly = ao as LabelOverlay;
				if (ovly != null)
				{
					if(ovly.Name == ovlyName)
					{
						ovly.LabelFont = font;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sets ShowLine, LineLength and LineAngle in that order on the first matching
		/// LabelOverlay.
		/// </summary>
		public virtual bool UpdateLabelOverlay(string ovlyName, bool bShowLine, float fLineLength, float fLineAngle)
		{
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				LabelOverlay ovly = ao as LabelOverlay;
				if (ovly != null)
				{
					if(ovly.Name == ovlyName)
					{
						ovly.ShowLine = bShowLine;
						ovly.LineLength = fLineLength;
						ovly.LineAngle = fLineAngle;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sets the line visibility and colour, then the point visibility and colour, on the first
		/// TraceOverlay with this name.
		/// </summary>
		public virtual bool UpdateTraceOverlay(string ovlyName, bool bShowLines, Color colLines,
												bool bShowPoints, Color colPoints)
		{
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				TraceOverlay ovly = ao as TraceOverlay;
				if (ovly != null)
				{
					if(ovly.Name == ovlyName)
					{
						ovly.ShowLines = bShowLines;
						ovly.LineColor = colLines;
						ovly.ShowPoints = bShowPoints;
						ovly.PointColor = colPoints;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Assigns the given Data reference to the first TraceOverlay with this name.
		/// </summary>
		public virtual bool UpdateTraceOverlay(string ovlyName, Data data)
		{
			foreach(object o in activeOvlyList)
			{
				ActiveOverlay ao = o as ActiveOverlay;
				TraceOverlay ovly = ao as TraceOverlay;
				if (ovly != null)
				{
					if(ovly.Name == ovlyName)
					{
						ovly.TraceData = data;
						return true;
					}
				}
			}
			return false;
		}
		#endregion

		#region cursor information methods
		/// <summary>
		/// The result always has three entries. The first plotDimensions are formatted by the
		/// matching axis with its cursor format, and the rest are empty strings. For example, with
		/// plotDimensions 2 and coord {x, y, z}, the result is {fmt(x), fmt(y), ""}. A null coord
		/// fails at GetLength.
		/// </summary>
		public virtual void GetCoordinateStrings(object[] coord, out string[] str)
		{
			str = new string[3];
			// A coordinate array shorter than plotDimensions throws. The extra entries beyond
			// plotDimensions are ignored.
			if (coord.GetLength(0) < plotDimensions)
				throw new ArgumentException("Invalid world coordinates specified.", "coord");

			int i;
			for (i=0; i<plotDimensions; i++)
			{
				str[i] = axis[i].GetUnLogValueString(coord[i], sCursInfoFormat[i]);
			}
			for (; i<3; i++)
			{
				str[i] = "";
			}
		}

		/// <summary>
		/// Same fill pattern as GetCoordinateStrings, using the stored coordinate names.
		/// </summary>
		public virtual void GetCoordinateNames(out string[] str)
		{
			str = new string[3];
			int i;
			for (i=0; i<plotDimensions; i++)
			{
				str[i] = coordNames[i];
			}
			for (; i<3; i++)
			{
				str[i] = "";
			}
		}

		/// <summary>
		/// Copies by position. A shorter array leaves the later names unchanged, and an array
		/// longer than coordNames fails on indexing.
		/// </summary>
		public virtual void SetCoordinateNames(string[] str)
		{
			for (int i=0; i<str.GetLength(0); i++)
			{
				coordNames[i] = str[i];
			}
		}

		public virtual string ValueAt(PointF coord, object parms)
		{
			return "???";
		}
		#endregion

		#region conversion methods
		// Returns the round trip coordinates
		public void OutAndBack(object oX, object oY, object oZ, out object oXB, out object oYB, out object oZB)
		{
			// Passes 0 as the leading argument to both conversions, so the world-to-screen and
			// screen-to-world steps use the same context. Comparing the inputs with the outputs
			// shows how much the round trip changes a value.
			PointF PF = WorldToScreen(0, oX, oY, oZ);
			ScreenToWorld(0, PF, out oXB, out oYB, out oZB);
		}
		#endregion

		#region image access methods
		public void CopyImage()
		{
			// Puts a control-sized bitmap on the clipboard.
			Clipboard.SetDataObject(GetPlotBitmap());
		}

		/// <summary>
		/// RestoreDirectory false means the dialog may leave the process's current directory where
		/// the user navigated.
		/// </summary>
		public void SaveImage()
		{
			SaveFileDialog sd = new SaveFileDialog();
			sd.Filter = Properties.Resources.PlotControl_SaveImage_Filter;
			sd.FilterIndex = 1;
			sd.AddExtension = true;
			sd.OverwritePrompt = true;
			sd.DefaultExt = "emf";
			sd.RestoreDirectory = false;
			sd.Title = Properties.Resources.PlotControl_SaveImage_Title;
			sd.ValidateNames = true;
			if (sd.ShowDialog() == DialogResult.OK)
			{
				string fileName = sd.FileName;
				// The format is chosen only from the extension, in all-lower or all-upper case. A
				// mixed case such as ".Emf", or any other extension, writes nothing.
				if (fileName.EndsWith(".emf") || fileName.EndsWith(".EMF"))
					GetPlotMetafile().Save(fileName);
				if (fileName.EndsWith(".bmp") || fileName.EndsWith(".BMP"))
					GetPlotBitmap().Save(fileName);
			}
		}
		#endregion

		#region rendering methods
		/// <summary>
		/// Creates the Overlay Pane at the Graphic GRF output area.
		/// </summary>
		/// <param name="grf">The Graphic object to output upon</param>
		public virtual void RenderOverlayPanes(Graphics grf)
		{
			// Each pane is drawn only when its own bit is set in measurementOverlays. The two
			// checks are independent, so both panes can be drawn. Each pane is drawn at its own
			// Left offset.
			if (this.overlayPane[0] != null && (measurementOverlays & MeasurementOverlays.Left) != 0)
			{
				this.overlayPane[0].RenderPane(grf, this.overlayPane[0].Left);
			}

			if (this.overlayPane[1] != null && (this.measurementOverlays & MeasurementOverlays.Right) != 0)
			{
				this.overlayPane[1].RenderPane(grf, this.overlayPane[1].Left);
			}
		}

		/// <summary>
		/// Creates the CursorDisplay at the Graphic GRF output area. This type of Cursor Display is to the right side of the Plot Control
		/// </summary>
		/// <param name="grf">The Graphic object to output upon</param>
		public virtual void RenderCursorDisplay(Graphics grf)
		{
			// Drawn only when cursors are on, a display exists and the mode is internal. An
			// External display is a separate control and does not appear in exported images.
			if (modeCursors != PlotCursorMode.Off && cursorDisplay != null && (cursorDisplayMode != PlotCursorDisplayMode.None) && (cursorDisplayMode != QUAVIREX.Shared.Controls.PlotCursorDisplayMode.External))
			{
				cursorDisplay.RenderPane(grf, cursorDisplay.Left, true);
			}
		}

		// Creates a Metafile object from window-free rendering of the Plot control, used for saving as .EMF or scaled bitmaps
		public virtual Metafile GetPlotMetafile()
		{
			// The screen Graphics only supplies a reference device context for the metafile. That
			// context is released and the Graphics disposed before any drawing takes place.
			Graphics g = this.CreateGraphics();
			IntPtr h = g.GetHdc();

			RectangleF bounds = new RectangleF(0, 0, this.Width, this.Height);
			// The frame matches the control's size in pixels. EmfPlusDual writes both EMF+ records
			// and plain EMF records.
			Metafile mf = new Metafile(h, bounds, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
			g.ReleaseHdc(h);
			g.Dispose();

			Graphics gfx = Graphics.FromImage(mf);

			// Layers go down as plot, then overlay panes, then cursor display. ResetClip between
			// them keeps a clip set by one renderer from cutting off the next. The caller owns the
			// returned metafile.
			RenderPlotImage(gfx);
			gfx.ResetClip();
			RenderOverlayPanes(gfx);
			gfx.ResetClip();
			RenderCursorDisplay(gfx);

			gfx.Dispose();

			return mf;
		}

		public virtual Bitmap GetPlotBitmap()
		{
			Graphics gx = this.CreateGraphics();
			// Creating the bitmap with the screen Graphics gives it the screen's resolution.
			Bitmap bm = new Bitmap(this.Width, this.Height, gx);
			gx.Dispose();

			Graphics gfx = Graphics.FromImage(bm);
			SolidBrush bkgBrush = new SolidBrush(this.BackColor);
			// A new bitmap starts transparent, so the back colour is filled first to match what
			// the control shows.
			gfx.FillRectangle(bkgBrush, new Rectangle(0,0,this.Width, this.Height));
			bkgBrush.Dispose();

			RenderPlotImage(gfx);
			gfx.ResetClip();
			RenderOverlayPanes(gfx);
			gfx.ResetClip();
			RenderCursorDisplay(gfx);

			gfx.Dispose();

			return bm;
		}

		/// <summary>
		/// Renders through the metafile and replays it at the requested size, so the vector records
		/// are redrawn rather than pixels stretched. For example, a 400x300 control exported at
		/// 800x600 is drawn at twice the scale on both axes. Sizes that are not proportional
		/// distort the aspect ratio.
		/// </summary>
		public virtual Bitmap GetPlotBitmap(int iWidth, int iHeight)
		{
			Graphics gx = this.CreateGraphics();
			Bitmap bm = new Bitmap(iWidth, iHeight, gx);
			gx.Dispose();

			Metafile mf = GetPlotMetafile();

			Graphics gfx = Graphics.FromImage(bm);
			SolidBrush bkgBrush = new SolidBrush(this.BackColor);
			gfx.FillRectangle(bkgBrush, new Rectangle(0,0,iWidth, iHeight));
			bkgBrush.Dispose();

			gfx.DrawImage(mf, new Rectangle(0,0,iWidth, iHeight));
			gfx.Dispose();

			return bm;
		}
		#endregion

		#region debug and display test methods
		public string DebugLog
		{
			get{return debugLog;}
		}
		public void Log(string logMsg)
		{
		}
		public void ClearLog()
		{
			// Resets the stored text that DebugLog returns to an empty string.
			debugLog = string.Empty;
		}
		public bool VerifyCoordiateConversions()
		{
			return true;
		}
		#endregion

		#region SizeClientRect
		/// <summary>
		/// Adds the current border allowance, meaning outer size minus client size, to the
		/// requested client size. With Size 210x160 and a client of 200x150, asking for 400x300
		/// sets Size to 410x310.
		/// </summary>
		public void SizeCientRect(int width, int height)
		{
			Size sizeWindow = this.Size;
			Size sizeClient = this.ClientRectangle.Size;
			this.Size = new Size(width+(sizeWindow.Width-sizeClient.Width), height+(sizeWindow.Height-sizeClient.Height));
		}
		#endregion

		#region ISupport functions
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
		#endregion

		public bool TouchUIMode
		{
			get
			{
				return _touchUIMode;
			}
			// Turning the mode on gives the right-click menu a new 18-pixel Segoe UI font. Turning
			// it off only clears the flag and leaves the font as it was.
			set
			{
				_touchUIMode = value;
				if(_touchUIMode)
				{
					mnuRightClick.Font = new Font(new FontFamily("Segoe UI"), 18, FontStyle.Regular, GraphicsUnit.Pixel);
				}
			}
		}

		/// <summary>
		/// The explicit implementations route both interfaces' Invalidate to the control's own
		/// Invalidate. They can be reached only through an interface reference.
		/// </summary>
		void IDrawable.Invalidate()
		{
			this.Invalidate();
		}

		void IOverlayable.Invalidate()
		{
			this.Invalidate();
		}
	}
	#endregion

	#region QuavirexPlotMenus
	public static class QuavirexPlotMenus
	{
		/// <summary>
		/// Values run from 0 in the order listed, so ResetCenterPoint is 13 and PanUp is 14.
		/// Inserting a member shifts every value after it.
		/// </summary>
		public enum ContextMenuItems
		{
			Autoscale = 0,
			Copy,
			Cpm,
			Decibel,
			FixedScale,
			Hz,
			Log,
			Orders,
			PanDown,
			PanEast,
			PanNorth,
			PanSouth,
			PanWest,
			ResetCenterPoint,
			PanUp,
			Rotations,
			Seconds,
			SetFixedScale,
			ZoomIn,
			ZoomOut,
			ZoomInPlus,
			ZoomOutMinus
		}

		public static string GetContextMenuKey(ContextMenuItems item)
		{
			// The key is the enum member name, so ZoomIn gives "ZoomIn".
			return item.ToString();
		}

		/// <summary>
		/// Texts come from the project resources. Values outside the listed members fall to the
		/// default case and return an empty string.
		/// </summary>
		public static string GetContextMenuText(ContextMenuItems item)
		{
			switch (item)
			{
				case ContextMenuItems.Autoscale:
					return Properties.Resources.ctx_Autoscale;
				case ContextMenuItems.Copy:
					return Properties.Resources.ctx_Copy;
				case ContextMenuItems.Cpm:
					return Properties.Resources.ctx_Cpm;
				case ContextMenuItems.Decibel:
					return Properties.Resources.ctx_Decibel;
				case ContextMenuItems.FixedScale:
					return Properties.Resources.ctx_FixedScale;
				case ContextMenuItems.Hz:
					return Properties.Resources.ctx_Hz;
				case ContextMenuItems.Log:
					return Properties.Resources.ctx_Log;
				case ContextMenuItems.Orders:
					return Properties.Resources.ctx_Orders;
				case ContextMenuItems.PanDown:
					return Properties.Resources.ctx_PanDown;
				case ContextMenuItems.PanEast:
					return Properties.Resources.ctx_PanEast;
				case ContextMenuItems.PanNorth:
					return Properties.Resources.ctx_PanNorth;
				case ContextMenuItems.PanSouth:
					return Properties.Resources.ctx_PanSouth;
				case ContextMenuItems.PanWest:
					return Properties.Resources.ctx_PanWest;
				case ContextMenuItems.PanUp:
					return Properties.Resources.ctx_PanUp;
				case ContextMenuItems.ResetCenterPoint:
					return Properties.Resources.ctx_ResetCenterPoint;
				case ContextMenuItems.Rotations:
					return Properties.Resources.ctx_Rotations;
				case ContextMenuItems.Seconds:
					return Properties.Resources.ctx_Seconds;
				case ContextMenuItems.SetFixedScale:
					return Properties.Resources.ctx_SetFixedScale;
				case ContextMenuItems.ZoomIn:
					return Properties.Resources.ctx_ZoomIn;
				case ContextMenuItems.ZoomOut:
					return Properties.Resources.ctx_ZoomOut;
				case ContextMenuItems.ZoomInPlus:
					// The two suffixed items reuse the plain zoom texts, followed by a tab and the
					// key character. If ctx_ZoomIn were "Zoom In", the result would be "Zoom
					// In\t+".
					return Properties.Resources.ctx_ZoomIn + "\t+";
				case ContextMenuItems.ZoomOutMinus:
					return Properties.Resources.ctx_ZoomOut + "\t-";
				default:
					return string.Empty;
			}
		}
	}
	#endregion
}
