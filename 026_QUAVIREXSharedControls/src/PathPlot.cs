/*
 * Shows a two-dimensional path plot: one ROI's X and Y displacement waveforms are drawn against
 * each other, with optional overlay traces dropped in from other path plots. SetData stores the
 * raw arrays and builds DC-adjusted and non-adjusted display sets. DisplayTraces then pairs the
 * sets from TraceDataSets into XY data, and ScaleTraces, AdjustRange and OnResetScale set a shared
 * value span and the scale mode for both axes. Point indices become times through _offset and
 * _deltaTime. This conversion drives the playback tracker, the cursor readout and cursor sync with
 * other plots. Context-menu handlers toggle DC adjust, export the path or attach it to hierarchy
 * items through the PlotDelegateContainer.
 */
using QUAVIREX.Common;
using QUAVIREX.Common.Algorithms;
using QUAVIREX.Common.DataH5File;
using QUAVIREX.Common.UI;
using QUAVIREX.Calculations;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Hierarchy;

namespace QUAVIREX.Shared.Controls
{
	public class PathPlot : BasePlot
	{
		#region Constructor

		public PathPlot(IPlotManager pltMgr, Roi roi, ImageProvider imageProvider, PlotExpandedDelegate ped, SetupOptionsRequestedDelegate sord, UpdateScalingDelegate usd, enDirection direction, PlotDelegateContainer pdc, SaveCompositePlotImageDelegate scpid, LocatePlotDelegate lpd, enFreqUnits defFreqUnits, bool showLegend, ShowPlotImageDelegate spid = null)
			: base(pltMgr, roi, imageProvider, ped, sord, usd, PlotType.Path, direction, scpid, lpd, defFreqUnits, showLegend, spid)
		{
			// The setup below sits between AccumulateDetails(true) and AccumulateDetails(false);
			// UpdatePlotDetails returns early while _accumDetails is above zero, so nothing is
			// written to the ROI's plot details partway through setup.
			InitializeComponent();
			_hasTracker = true;
			AccumulateDetails(true);
			_roi.DataChanged += _roi_DataChanged;
			_roi.UnitsChanged += _roi_UnitsChanged;
			_pdc = pdc;

			plot.PathStyleUserLimts = true;
			// BeginUpdate/EndUpdate batch the setup and the two right-hand measurement overlays,
			// "revs" and "errors", which DisplayTraces later refills by name with two lines each.
			plot.BeginUpdate();
			QuavirexPlotSetup.SetupPathPlot(plot, _roi);
			// Autoscaling is off because the axis ranges are set explicitly by AdjustRange and
			// OnResetScale, which keep X and Y on the same span.
			plot.CanAutoscaleAxes = false;
			MeasurementOverlay oR = new MeasurementOverlay("revs");
			string[] pLines = { "Revs:", " " };
			oR.SetText(2, pLines);
			oR.TextAlignment = StringAlignment.Near;
			// SizingString fixes the overlay pane width from a template text rather than from the
			// current contents, so the pane does not resize as values change.
			oR.SizingString = "    X.XX - X.XX";
			plot.AddMeasurementOverlay(OverlayPaneType.Right, oR);
			MeasurementOverlay oE = new MeasurementOverlay("errors");
			string[] eLines = { "Errors:", " " };
			oE.SetText(2, eLines);
			oE.TextAlignment = StringAlignment.Near;
			oE.SizingString = "Errors:X";
			oE.TextColor = Color.Red;
			plot.AddMeasurementOverlay(OverlayPaneType.Right, oE);
			plot.EndUpdate();
			AccumulateDetails(false);
		}

		#endregion Constructor

		#region Mouse and Drag & Drop event handlers

		protected override void UpdatePlotDetails()
		{
			if (_accumDetails > 0)
				return;
			// The X limits are cast to double? because the path axes carry numeric values; the
			// trailing true flag is passed unchanged to SetPathDetails.
			_roi.PlotDetails.SetPathDetails(_limitToSpec, _useExternalLimits, _minAmp_extern, _maxAmp_extern, _ampUnit_extern, (double?)_minX_extern, (double?)_maxX_extern, _xUnit_extern, _showLegend, _dcAdjust, true);
		}

		protected override void Plot_MouseMove(object sender, MouseEventArgs e)
		{
			// A drag starts only with the left button held, with no modifier or with Ctrl, and
			// only once the pointer leaves the drag box recorded on mouse-down; an empty box means
			// no press was recorded.
			if (!plot.DragActive && (e.Button & MouseButtons.Left) == MouseButtons.Left &&
				(Control.ModifierKeys == Keys.None || (Control.ModifierKeys & Keys.Control) == Keys.Control)
				&& _dragBoxFromMouseDown != Rectangle.Empty && !_dragBoxFromMouseDown.Contains(e.X, e.Y))
			{
				DragDropEffects dropEffect = DragDropEffects.Move;
				// The container carries the raw arrays, offset and source plot so the drop target
				// can build its own overlay and can ignore drops onto the plot they came from.
				DataObject dataObj = new DataObject(new PathDragDropContainer(_roi.Name, _roi.DisplayName, _arWfrmX_original, _arWfrmY_original, _offset, plot, _isHistoricalPlot));
				plot.DoDragDrop(dataObj, dropEffect);
			}
		}

		#endregion Mouse and Drag & Drop event handlers

		#region Plot measurement overlay overrides

		protected override bool OvlyCursorNotificationCatcher(object oSender, MeasurementOverlay.OverlayUpdates type, object oInfo, out int lines, out string[] text, out bool hide)
		{
			hide = false;
			// Only cursor notifications produce readout text; any other notification hides the
			// overlay with a single blank line.
			if (oInfo is NotifyInfoCursor)
			{
				string pTText = "Time (sec)";
				string[] pText = new string[2];
				plot.GetAxisCursInfoFormat(PlotAxis.X, out pText[0]);
				plot.GetAxisCursInfoFormat(PlotAxis.Y, out pText[1]);
				int iSet, iPt1, iPt2;
				float fract;
				bool isCursor = plot.GetCursor(out iSet, out iPt1, out iPt2, out fract);
				float pos = -1.0f;
				// The cursor position is read as a fractional point index. For example, iPt1 = 10,
				// iPt2 = 11 and fract = 0.4 give pos = 10.4. With no cursor, pos stays at -1.
				if (isCursor)
				{
					pos = iPt1;
					if (iPt2 >= 0)
						pos += (fract * (iPt2 - iPt1));
				}
				string[] pCrdNm = new string[] { string.Empty, string.Empty, string.Empty };
				object[] pCrdSx = new object[] { null, null, null };
				object[] pCrdSy = new object[] { null, null, null };
				string[] pCrdSt = new string[] { string.Empty, string.Empty, string.Empty };
				plot.GetCoordinateNames(out pCrdNm);
				plot.GetCursorTransf(out pCrdSx[0], out pCrdSx[1], out pCrdSx[2]);
				// When _diffAmpToFreq is set, the cursor's own coordinates replace the Y transform
				// slots; the readout itself only uses pCrdSx.
				if (_diffAmpToFreq)
				{
					plot.GetCursor(out pCrdSy[0], out pCrdSy[1], out pCrdSy[2]);
				}
				// The readout format below only handles X and Y, so a plot with a third dimension
				// stops here with an exception.
				if (plot.Dimensions > 2)
					throw new Exception("More than 2 dimensions not supported!");
				lines = 0;
				lines = 2;
				if (pCrdSx[0] != null)
				{
					plot.GetCoordinateStrings(pCrdSx, out pCrdSt);
					// Two more lines hold the coordinate names and values, for four lines in
					// total; without a cursor transform only the time lines are shown.
					lines += 2;
				}
				text = new string[lines];
				int cnt = 0;
				text[cnt] = pTText;
				// Time is _baseTime plus the fractional index times _deltaTime. For example,
				// _baseTime 0.5 s, pos 10.4 and _deltaTime 0.01 s give "0.604".
				text[cnt + 1] = _PAD + ((_baseTime + (pos * _deltaTime)).ToString("f3"));
				cnt += 2;
				if (pCrdSx[0] != null)
				{
					// Builds the names line and the values line together, separated by " / ", so
					// two dimensions produce text such as "X / Y" over the matching values.
					for (int i = 0; i < plot.Dimensions; i++)
					{
						if (i == 0)
							text[cnt + 1] += _PAD; // add a space for dimensions that do not display names
						if (i > 0)
						{
							text[cnt] += " / ";
							text[cnt + 1] += " / ";
						}
						text[cnt] += pCrdNm[i];
						text[cnt + 1] += pCrdSt[i];
					}
					cnt += 2;
				}
			}
			else
			{
				lines = 0;
				lines = 1;
				text = new string[] { " " };
				hide = true;
			}
            // The result is always true; CursorDisplayLinesAdjust receives the line count and hide
            // flag so the overlay can be sized or hidden.
            CursorDisplayLinesAdjust(lines, hide);
            return true;
		}

		#endregion Plot measurement overlay overrides

		#region Frame index methods

		public override void DoFrameIndexUpdate(object sender, uint index)
		{
			// Frame updates can arrive while the control is hidden, not yet created or already
			// disposed; all of these are ignored.
			if (!Visible || !IsHandleCreated || IsDisposed)
				return;
			if (plot != null && plot.DataSets > 0)
			{
				bool isTracking = false;
				Data pDat = null;
				// Converts the absolute frame index to a point index in this plot's data. For
				// example, index 120 with _offset 50 gives point 70, and the tracker shows only if
				// 70 is below the data's point count.
				int pt = (int)(index - _offset);
				if (pt >= 0 && plot != null && plot.DataSets > 0)
				{
					pDat = plot.GetData(0);
					if (pt < pDat.Points)
						isTracking = true;
				}
				CrosshairOverlay pCO = (CrosshairOverlay)plot.GetActiveOverlay("tracker");
				if (isTracking && pCO != null)
				{
					object[] pPos = plot.GetData(0).GetPoint(pt);
					// The stored point is passed through each axis's UnscaleValue before it
					// becomes the crosshair coordinate.
					object pTmpX = plot.XAxis.UnscaleValue(pPos[0]);
					object pTmpY = plot.YAxis.UnscaleValue(pPos[1]);
					pPos[0] = pTmpX;
					pPos[1] = pTmpY;
					if (!pCO.Visible)
						pCO.Visible = true;
					pCO.SetCrosshairCoordinate(pPos);
				}
				else if (pCO != null)
				{
					// Frames before the data start or past its end hide the tracker rather than
					// leaving it at a stale position.
					pCO.Visible = false;
				}
			}
			if (Visible && IsHandleCreated && !IsDisposed)
			{
				try
				{
					// Invoke runs the repaint on the control's thread, because frame updates may
					// come from elsewhere. Any exception is written to trace output and not
					// propagated.
					Invoke(new System.Action(() =>
					{
						Update();
					}));
				}
				catch (Exception ex)
				{
					System.Diagnostics.Trace.WriteLine(ex.Message);
				}
			}
		}

		#endregion Frame index methods

		#region Drag & drop event handlers

		protected override void Plot_DragOver(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(typeof(PathDragDropContainer)))
			{
				// Only path drag containers are accepted; other data shows the no-drop cursor.
				e.Effect = DragDropEffects.None;
				return;
			}
			else if ((e.Data.GetData(typeof(PathDragDropContainer)) as PathDragDropContainer).Plot == sender)
			{
				// A drag over its own source plot returns without setting Move, so dropping a
				// plot's path onto itself is not offered.
				return;
			}
			e.Effect = DragDropEffects.Move;
		}

		protected override void Plot_DragDrop(object sender, DragEventArgs e)
		{
			// Only move or copy drops are handled; DragOver sets Move for accepted data.
			if (e.Effect != DragDropEffects.Move && e.Effect != DragDropEffects.Copy)
				return;
			DragDropKeyState dragState = new DragDropKeyState(e.KeyState);
			if (e.Data.GetDataPresent(typeof(PathDragDropContainer)))
			{
				PathDragDropContainer pPDDC = (PathDragDropContainer)e.Data.GetData(typeof(PathDragDropContainer));
				if (pPDDC.Plot == sender)
				{
					return;
				}
				PathOverlayTrace pOT = new PathOverlayTrace(_roi, pPDDC);
				// A plain drop replaces all existing overlays, while a Ctrl drop adds to them. A
				// trace whose name is already plotted never clears the others.
				if (!dragState.Ctrl && plot.LocateDataSet(pOT.Name) < 0)
					RemoveAllOverlayTraces();
				AddOverlayTrace(pOT);
				// The overlay is drawn using this ROI's current RPM from its calculation
				// container.
				DisplayDataOverlay(pOT, _roi.CalculationContainer.RPM);
			}
		}

		#endregion Drag & drop event handlers

		#region Cursor Sync methods and eventhandlers

		protected override void OnClearCursors(object obj, EventArgs args)
		{
			plot.ClearCursors(true);
			// Clearing is broadcast to other plots only when the manager and this plot both have
			// cursor sync turned on.
			if (_pltMgr.SyncPlotCursors && _cursorSyncEnabled)
				PlotCursorSyncEvents.Instance.NotifyPlotCursorsClear(this, PlotCursorDataType.Time);
		}

		protected override void OnPlotCursorsClear(object sender, PlotCursorDataType dataType)
		{
			if (!_pltMgr.SyncPlotCursors || !_cursorSyncEnabled)
				return;
			// Ignores notifications that come from this plot or from anything that is not a
			// BasePlot, so a plot never reacts to its own broadcast.
			if (sender == null || !(sender is BasePlot) || sender == this)
				return;
			if (dataType != PlotCursorDataType.Time)
				return;
			// _inCursorSync is set around the local change so that Plot_CursorMoved does not
			// broadcast the synced update back out again.
			_inCursorSync = true;
			plot.ClearCursors(true);
			_inCursorSync = false;
		}

		protected override void OnPlotCursorUpdated(object sender, bool isReference, PlotCursorDataType dataType, object tVal)
		{
			if (!_pltMgr.SyncPlotCursors || !_cursorSyncEnabled)
				return;
			if (sender == null || !(sender is BasePlot) || sender == this)
				return;
			if (dataType != PlotCursorDataType.Time)
				return;
			if (tVal == null)
				return;
			// Turns the broadcast time back into a fractional point index, the reverse of
			// Plot_CursorMoved. For example, with _firstTime 0.5 s and _deltaTime 0.01 s, a time
			// of 0.6025 s gives about 10.25, so points 10 and 11 with a fraction of 0.25.
			double tValD = (DrawingMath.ToDouble(tVal) - _firstTime) / _deltaTime;
			int tValP0 = (int)tValD;
			int tValP1 = tValP0 + 1;
			double tValF = tValD - tValP0;
			// Times before the data or past _nDataPoints leave this plot's cursor unchanged.
			if (tValP0 < 0 || tValP0 > _nDataPoints || tValP1 < 0 || tValP1 > _nDataPoints)
				return;
			_inCursorSync = true;
			if (isReference)
			{
				try
				{
					// If the plot cannot place the cursor, or throws while trying, the cursor is
					// cleared instead of being left at its old position.
					if (!plot.ReferenceCursorToPosition(0, tValP0, tValP1, (float)tValF))
						plot.ClearReferenceCursor();
				}
				catch
				{
					plot.ClearReferenceCursor();
				}
			}
			else
			{
				try
				{
					if (!plot.CursorToPosition(0, tValP0, tValP1, (float)tValF))
						plot.ClearActiveCursor();
				}
				catch
				{
					plot.ClearActiveCursor();
				}
			}
			_inCursorSync = false;
		}

		protected override void Plot_CursorMoved(object oSender, int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
		{
			// _ignoreObjSelection swallows exactly one cursor event and is reset here, so only the
			// next event after it is set is skipped.
			if (_ignoreObjSelection)
			{
				_ignoreObjSelection = false;
				return;
			}
			if (_inCursorSync)
				return;
			if (_pltMgr.SyncPlotCursors && _cursorSyncEnabled)
			{
				// Broadcasts absolute time from the point index, the fraction and _offset. For
				// example, iPt1 10, fract 0.25, _offset 50 and _deltaTime 0.01 give 0.6025 s; iPt2
				// is not used.
				double tVal = (((double)iPt1 + fract + _offset) * _deltaTime);
				PlotCursorSyncEvents.Instance.NotifyPlotCursorUpdated(this, false, PlotCursorDataType.Time, tVal);
			}
			UpdateCursorPosition(isBump);
		}

		protected override void Plot_ReferenceCursorMoved(object oSender, int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
        {
            if (_ignoreObjSelection)
            {
                _ignoreObjSelection = false;
                return;
            }
            if (_inCursorSync)
                return;
            if (_pltMgr.SyncPlotCursors && _cursorSyncEnabled)
            {
				// Same time conversion as the active cursor, but sent with isReference true so
				// receivers move their reference cursor.
				double tVal = (((double)iPt1 + fract + _offset) * _deltaTime);
				PlotCursorSyncEvents.Instance.NotifyPlotCursorUpdated(this, true, PlotCursorDataType.Time, tVal);
            }
            UpdateReferenceCursorPosition(isBump);
        }

		protected override void Plot_PointSelected(object oSender, int iSet, int iPoint, object oX, object oY, object oZ, bool isBump)
        {
            if (_ignoreObjSelection)
            {
                _ignoreObjSelection = false;
                return;
            }
            if (_pltMgr.SyncPlotCursors && _cursorSyncEnabled)
            {
				// A selected point has no fraction, so its time is simply (iPoint + _offset) *
				// _deltaTime.
				double tVal = (iPoint + _offset) * _deltaTime;
				PlotCursorSyncEvents.Instance.NotifyPlotCursorUpdated(this, false, PlotCursorDataType.Time, tVal);
            }
			UpdateCursorPosition(isBump);
        }

		#endregion Cursor Sync methods and eventhandlers

		#region Menu and property methods

		protected override void FormContextMenu(QuavirexPlot.PlotClickType type, PointF pt, ref ContextMenuStrip menu)
        {
			// if there is something in the menu already, separate our additions with a dash line
			if (menu.Items.Count > 0)
			{
				menu.Items.Add("-");
			}
			// if we have a valid cursor position add the menu item for moving the video to that
			int iSet, iPt1, iPt2;
			float fract;
			// Seeking playback needs a live cursor and a live plot, so historical plots never get
			// this item.
			if (plot.GetCursor(out iSet, out iPt1, out iPt2, out fract) && !_isHistoricalPlot)
			{
				ToolStripMenuItem tsiUpPbPos = new ToolStripMenuItem("Update Playback Position", null, new EventHandler(OnUpdatePlaybackPosition));
				menu.Items.Add(tsiUpPbPos);
				menu.Items.Add("-");
			}
			if (_pltMgr.CurrentRecording != null)
			{
				ToolStripMenuItem tsiExport = new ToolStripMenuItem("Export Path Data", null);
				ToolStripMenuItem tsiExportCurrent = new ToolStripMenuItem("Current Plot", null, new EventHandler(OnExportPath));
				// Each export item carries its request type in Tag, and OnExportPath reads it back
				// from there.
				tsiExportCurrent.Tag = enExportDataRequestType.SinglePlot;
				tsiExport.DropDownItems.Add(tsiExportCurrent);
				ToolStripMenuItem tsiExportAll = new ToolStripMenuItem("All Transient Path Plots", null, new EventHandler(OnExportPath));
				tsiExportAll.Tag = enExportDataRequestType.AllPlots;
				tsiExport.DropDownItems.Add(tsiExportAll);
				menu.Items.Add(tsiExport);
			}
			// Attaching needs a navigation context, so it is only offered for live plots outside
			// classic mode.
			if (!_isHistoricalPlot && !_pltMgr.ClassicMode)
			{
				//attach files to hierarchy
				IItem nc = _pdc.GetNavigationContext(); // gets our current context for our window so we can populate our jobs and measurement locations
				if (nc != null && nc is Asset)
				{
					//Get a list of jobs at or below the selected asset
					nc.Refresh();
					ToolStripMenuItem tsiAttach = new ToolStripMenuItem("Attach Path");
					ToolStripMenuItem tsiAttachToJobs = new ToolStripMenuItem(_pdc.SharedPrefs.JobKeyword + "s");
					foreach (Job j in (nc as Asset).GetChildJobs())
					{
						ToolStripMenuItem tsiAttachToJob = new ToolStripMenuItem(j.Name, null, new EventHandler(OnAttachPath));
						// The Tag holds the destination item, which OnAttachPath passes on as the
						// attach target.
						tsiAttachToJob.Tag = j;
						tsiAttachToJobs.DropDownItems.Add(tsiAttachToJob);
					}
					tsiAttach.DropDownItems.Add(tsiAttachToJobs);
					ToolStripMenuItem tsiAttachToMeases = new ToolStripMenuItem(_pdc.SharedPrefs.MeasLocKeyword + "s");
					foreach (MeasurementLocation m in (nc as Asset).GetChildMeasurementLocations())
					{
						ToolStripMenuItem tsiAttachToMeas = new ToolStripMenuItem(m.Name, null, new EventHandler(OnAttachPath));
						tsiAttachToMeas.Tag = m;
						tsiAttachToMeases.DropDownItems.Add(tsiAttachToMeas);
					}
					tsiAttach.DropDownItems.Add(tsiAttachToMeases);
					menu.Items.Add(tsiAttach);
				}
				else if (nc != null && nc.Parent != null && nc.Parent.Type == enItemType.Site)
				{
					nc.Refresh();
					ToolStripMenuItem tsiAttach = new ToolStripMenuItem("Attach Path to Unassigned " + _pdc.SharedPrefs.JobKeyword + " Container", null, new EventHandler(OnAttachPath));
					tsiAttach.Tag = nc;
					menu.Items.Add(tsiAttach);
				}
			}
			menu.Items.Add("-");
			ToolStripMenuItem tsiDcAdj = new ToolStripMenuItem("DC Adjust", null, new EventHandler(OnDcAdjust));
			// The check mark shows the current DC adjust state; clicking the item toggles it
			// through the DC_Adjust property.
			tsiDcAdj.Checked = _dcAdjust;
			menu.Items.Add(tsiDcAdj);
			menu.Items.Add("-");
			AddBaseContextMenuItems(type, ref menu);
		}

		public override bool GetLimits_Local(out double ampMin, out double ampMax, out AmpDisplayUnit ampUnit, out object xMin, out object xMax, out AmpDisplayUnit? xUnit)
		{
			// Limits are recomputed lazily, only when traces changed since the last ScaleTraces.
			if (TracesChanged)
				ScaleTraces();
			xMin = _minVal_local;
			xMax = _maxVal_local;
			xUnit = _ampUnit_local;
			// X and Y share one unit and one span on a path plot, so the same local minimum and
			// maximum are returned for both amplitude and X.
			ampMin = (double)xMin;
			ampMax = (double)xMax;
			ampUnit = _ampUnit_local;
			return _limitsValid;
		}

		public override void GetUserLimits_Local(out double? ampUMin, out double? ampUMax, out DateTime? ampUSet, out AmpDisplayUnit ampUnit, out object xUMin, out object xUMax, out DateTime? xUset, out AmpDisplayUnit? xUnit)
		{
			ampUMin = null;
			ampUMax = null;
			object pMin, pMax;
			plot.YAxis.GetUserScale(out pMin, out pMax, out ampUSet);
			// A user limit counts only when its set time is non-null; otherwise both bounds stay
			// null even if the axis reports values.
			if (ampUSet != null)
			{
				if (pMin != null)
					ampUMin = DrawingMath.ToDouble(pMin);
				if (pMax != null)
					ampUMax = DrawingMath.ToDouble(pMax);
			}
			ampUnit = _ampUnit_local;
			xUMin = null;
			xUMax = null;
			plot.XAxis.GetUserScale(out pMin, out pMax, out xUset);
			if (xUset != null)
			{
				if (pMin != null)
					xUMin = pMin;
				if (pMax != null)
					xUMax = pMax;
			}
			xUnit = _ampUnit_local;
		}

		public override void ClearUserLimits(UserLimitAxes axes)
        {
            if (axes == UserLimitAxes.X || axes == UserLimitAxes.All)
                plot.XAxis.ClearUserScale(true);
            if (axes == UserLimitAxes.Y || axes == UserLimitAxes.All)
                plot.YAxis.ClearUserScale(true);
            // Passes isExtern true so the scale is recomputed and the range adjusted after the
            // clear.
            OnResetScale(false, true);
        }

		protected override void OnResetScale(bool ctxClick = false, bool isExtern = false)
		{
			if (plot.IsDisposed)
				return;
			bool localMenuSelect = ctxClick;
			bool commandLnSelect = isExtern;
			if (localMenuSelect)
			{
				// From the context menu with external limits active, clearing is handed to the
				// plot-type container, which owns those limits, and this method stops here.
				if (_useExternalLimits && _pltTypCntr != null)
				{
					_pltTypCntr.ClearUserLimits(UserLimitAxes.All);
					return;
				}
				else
				{
					plot.XAxis.ClearUserScale(true);
					plot.YAxis.ClearUserScale(true);
				}
			}
			if (_useExternalLimits)
			{
				// The X axis gets a fixed external scale only when both bounds exist; the Y axis
				// always takes the external amplitude limits.
				if (_minX_extern != null && _maxX_extern != null)
					plot.XAxis.SetFixedScale(_minX_extern, _maxX_extern, true);
				plot.YAxis.SetFixedScale(_minAmp_extern, _maxAmp_extern, true);
			}
			else
			{
				// Without external limits, each axis uses its user scale when one is stored and
				// autoscale otherwise.
				if (plot.XAxis.UserScaleAvailable)
					plot.XAxis.SetUserScale(true);
				else
					plot.XAxis.SetAutoScale(true);
				if (plot.YAxis.UserScaleAvailable)
					plot.YAxis.SetUserScale(true);
				else
					plot.YAxis.SetAutoScale(true);
			}
			// Only menu or external calls rescale and readjust. AdjustRange itself calls this
			// method with both flags false, so the flags also prevent a loop between the two.
			if (commandLnSelect || localMenuSelect)
            {
				ScaleTraces();
				AdjustRange();
            }
			UpdatePlotDetails();
		}

		#endregion Menu and property methods

		#region Support methods

		protected override ScaledDataSet[] TraceDataSets
		{
			get
			{
				// The list is built only when missing or empty, then reused. The primary X and Y
				// sets come first, followed by each overlay's X and Y.
				if (_traceDataSets == null || _traceDataSets.Count <= 0)
				{
					if (_traceDataSets == null)
						_traceDataSets = new List<ScaledDataSet>();
					if (_arWfrmX_display != null)
						_traceDataSets.Add(_arWfrmX_display);
					if (_arWfrmY_display != null)
						_traceDataSets.Add(_arWfrmY_display);
					// DisplayTraces reads this list in consecutive pairs, so each overlay's X must
					// directly precede its Y. Rebuilding also pushes the current DC adjust setting
					// into every overlay.
					for (int i = 0; i < OverlayCount; i++)
					{
						PathOverlayTrace pOT = (PathOverlayTrace)GetOverlay(i);
						pOT.DC_Adjust = _dcAdjust;
						if (pOT.DataDisplayX != null)
							_traceDataSets.Add(pOT.DataDisplayX);
						if (pOT.DataDisplayY != null)
							_traceDataSets.Add(pOT.DataDisplayY);
					}
				}
				return _traceDataSets.ToArray();
			}
		}

		protected override void Overlay_DestinationUnitsChanged(object sender)
		{
			if (sender is PathOverlayTrace)
				OverlaysChanged();
		}

		private void _roi_DataChanged(object sender, bool hasData)
		{
			// A distance change on the container redraws with the current data; any other data
			// change clears the plot.
			if (_container.ObjectDistanceChange)
				DisplayTraces(false);
			else
				ClearData();
		}

		/// <summary>
		/// Labels both axes with the same unit string, taken from _ampUnit_current, prefixed "X - "
		/// and "Y - ".
		/// </summary>
		public void UpdatePathUnitLabels(QuavirexPlotXY plot, Roi roi)
		{
			if (roi != null && roi.CalculationContainer != null)
			{
				string pAmpUnitStr = roi.CalculationContainer.TransPathWfrmAmplUnitString(false, _ampUnit_current);
				plot.XAxisLabel = "X - " + pAmpUnitStr;
				plot.YAxisLabel = "Y - " + pAmpUnitStr;
			}
		}

		private void _roi_UnitsChanged(object sender)
		{
			if (plot.IsDisposed)
				return;
			TracesChanged = true;

			// clear our axis scales as we might have changed our max
            plot.XAxis.ClearUserScale(true);
			plot.YAxis.ClearUserScale(true);
			UpdatePathUnitLabels(plot, _roi);
			RefreshData();
        }

		private void RefreshData()
		{
			// Does nothing until SetData has displayed data, so unit, speed and option changes
			// before then are harmless.
			if (_dataDisplayed)
			{
				TracesChanged = true;
				_arWfrmX_display_noDC = _roi.CalculationContainer.ScaleTransPathWfrmForDisplay(_arWfrmX_original, MainTag + "X", LabelString, _roi.LineColor);
				_arWfrmY_display_noDC = _roi.CalculationContainer.ScaleTransPathWfrmForDisplay(_arWfrmY_original, MainTag + "Y", LabelString, _roi.LineColor);
				// The DC variant is derived from the non-DC one with RestoreDcOffset(0); the
				// _dcAdjust flag then picks which pair is displayed.
				_arWfrmX_display_DC = _arWfrmX_display_noDC.RestoreDcOffset(0);
				_arWfrmY_display_DC = _arWfrmY_display_noDC.RestoreDcOffset(0);
				if (_dcAdjust)
				{
					_arWfrmX_display = _arWfrmX_display_noDC;
					_arWfrmY_display = _arWfrmY_display_noDC;
				}
				else
				{
					_arWfrmX_display = _arWfrmX_display_DC;
					_arWfrmY_display = _arWfrmY_display_DC;
				}
				_offset = (int)_arWfrmX_display.Offset;
				DisplayTraces(false);
				// Cursors are cleared because their point positions refer to the data as it was
				// before rescaling.
				ClearAllCursors();
				UpdatePlotDetails();
			}
		}

		/// <summary>
		/// The spec-limit flag takes effect on the next draw, where DisplayTraces restricts valid
		/// points to the spec window.
		/// </summary>
		public void UpdatePathOptions(bool limitSpec)
		{
			_limitToSpec = limitSpec;
			RefreshData();
		}

		public override void HandleSpeedChange(double speed)
		{
			base.HandleSpeedChange(speed);
			RefreshData();
		}

		public void HandleSpectrumLimitChange()
        {
            RefreshData();
        }

		protected void ScaleTraces()
		{
			_limitsValid = false;
			// With no traces, the limits fall back to 0 to 1 so the axes still have a usable
			// range.
			if (TraceDataSets.Length == 0)
			{
				_minVal_curr = 0;
				_maxVal_curr = 1;
				_minVal_local = 0;
				_maxVal_local = 1;
				_limitsValid = true;
				return;
			}
			_minVal_curr = double.MaxValue;
			_maxVal_curr = double.MinValue;
			_minVal_local = double.MaxValue;
			_maxVal_local = double.MinValue;
			// The shared display unit is normalized across all trace sets, with um passed as the
			// fallback.
			_ampUnit_local = Helpers.NormalizeUnits(TraceDataSets, AmpDisplayUnit.um);
			_ampUnit_current = _ampUnit_local;
			// The first pass records the local limits before any switch to an external unit.
			for (int i = 0; i < TraceDataSets.Length; i++)
			{
				ScaledDataSetF pSDS = TraceDataSets[i] as ScaledDataSetF;
				if (pSDS != null)
				{
					if (pSDS.Minimum < _minVal_local)
						_minVal_local = pSDS.Minimum;
					if (pSDS.Maximum > _maxVal_local)
						_maxVal_local = pSDS.Maximum;
				}
			}
			if (_useExternalLimits)
			{
				// With external limits, every set is switched to the external unit. That is why
				// the second pass reads minimum and maximum again.
				if (_ampUnit_extern != _ampUnit_current)
				{
					foreach (ScaledDataSet sds in TraceDataSets)
						((ScaledDataSetF)sds).DispUnit = _ampUnit_extern;
					_ampUnit_current = _ampUnit_extern;
				}
			}
			else if (_ampUnit_local != _ampUnit_current)
			{
				foreach (ScaledDataSet sds in TraceDataSets)
					((ScaledDataSetF)sds).DispUnit = _ampUnit_local;
				_ampUnit_current = _ampUnit_local;
			}

			for (int i = 0; i < TraceDataSets.Length; i++)
			{
				ScaledDataSetF pSDS = TraceDataSets[i] as ScaledDataSetF;
				if (pSDS != null)
				{
					if (pSDS.Minimum < _minVal_curr)
						_minVal_curr = pSDS.Minimum;
					if (pSDS.Maximum > _maxVal_curr)
						_maxVal_curr = pSDS.Maximum;
				}
			}
			object xMin, xMax;
			DateTime? xTme;
			plot.XAxis.GetUserScale(out xMin, out xMax, out xTme);
			object yMin, yMax;
			DateTime? yTme;
			plot.YAxis.GetUserScale(out yMin, out yMax, out yTme);
			// A stored Y user scale overrides the data span for the current limits, which
			// AdjustRange then applies to both axes.
			if (yTme != null)
			{
				if (yMin != null)
					_minVal_curr = DrawingMath.ToDouble(yMin);
				if (yMax != null)
					_maxVal_curr = DrawingMath.ToDouble(yMax);
			}
			_limitsValid = true;
			TracesChanged = false;
		}

		protected override void DisplayTraces(bool isSetData = false)
		{
			ScaleTraces();
			UpdatePathUnitLabels(plot, _roi);
			string[] pDipLines;
			int pSpecStart = 0, pSpecEnd = 0;
			if (_limitToSpec)
			{
				// Spec start and end times become point indices. For example, SpecStart 0.25 s
				// with _deltaTime 0.01 s gives point 25.
				pSpecStart = (int)Math.Round(_roi.CalculationContainer.SpecStart / _deltaTime);
				pSpecEnd = (int)Math.Round(_roi.CalculationContainer.SpecEnd / _deltaTime);
				pDipLines = new string[] { _PAD, _PAD };
			}
			else
			{
				pDipLines = new string[] { _PAD, _PAD };
			}
			plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "revs", 2, pDipLines);
			// Each pair of sets becomes one XY data set, with the first of the pair as X and the
			// second as Y.
			for (int i = 0; i < TraceDataSets.Length; i += 2)
			{
				ScaledDataSetF ds0 = TraceDataSets[i] as ScaledDataSetF;
				ScaledDataSetF ds1 = TraceDataSets[i + 1] as ScaledDataSetF;
				if (ds0 != null && ds1 != null)
				{
					Data2Num data = new Data2Num();
					data.Populate(ds0.NumPoints, ds0.Values, ds1.Values, (int)ds0.Offset);
					if (_roi != null && _roi.CalculationContainer != null)
						data.RPM = _roi.CalculationContainer.RPM;
					if (_limitToSpec)
						data.SetValidPoints(pSpecStart, pSpecEnd);
					int pIndx = plot.LocateDataSet(ds0.Name);
					// A set already on the plot is updated in place. A new one uses SetData for
					// the first pair, which replaces the plot's data, and AddData for overlays.
					if (pIndx >= 0)
					{
						plot.ForceRescale();
						plot.UpdateData(pIndx, data);
					}
					else
					{
						if (i == 0)
							plot.SetData(data, null, ds0.Name, ds0.Name2, ds0.IdColor);
						else
							plot.AddData(data, null, ds0.Name, ds0.Name2, ds0.IdColor);
					}
				}
			}
			if (_errorCount > 0)
				pDipLines = new string[] { "Errors:", _PAD + _errorCount.ToString() + " (" + _errorPercent.ToString("0.0") + "%)" };
			else
				pDipLines = new string[] { _PAD, _PAD };
			plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "errors", 2, pDipLines);
			CrosshairOverlay pCO = (CrosshairOverlay)plot.GetActiveOverlay("tracker");
			// The playback tracker is created once and starts hidden; DoFrameIndexUpdate shows it
			// when a frame falls inside the data.
			if (pCO == null)
			{
				pCO = new CrosshairOverlay("tracker");
				pCO.CrosshairColor = QuavirexPlotSetup.ColorPlaybackMarker;
				pCO.FlagType = PlotCursorFlagType.Circle_Filled;
				pCO.FlagSize = 10f;
				pCO.HorizontalLineLength = (plot.Width / 2) - 5;
				pCO.VerticalLineLength = (plot.Width / 2) - 5;
				pCO.Visible = false;
				plot.AddActiveOverlay(pCO);
			}
			AdjustRange();
		}

		protected override void AdjustRange()
		{
			// Both axes get the same span from _minVal_curr to _maxVal_curr, so the path keeps
			// equal scaling in X and Y.
			plot.XAxis.TrueRange();
			plot.XAxis.IncludeInRange(_minVal_curr);
			plot.XAxis.IncludeInRange(_maxVal_curr, true);
			plot.YAxis.TrueRange();
			plot.YAxis.IncludeInRange(_minVal_curr);
			plot.YAxis.IncludeInRange(_maxVal_curr, true);
			OnResetScale();

			// The export bitmap is refreshed after every range change so that exported images
			// match the display.
			InitExportBitmap();

		}

		public void SetData(bool uncalc, float[] arWfrmX, float[] arWfrmY, int ofsWfrm, double framerate, int errorCount, double errorPercent, bool isLongTerm = false)
		{
			// DC adjust defaults to on, except for live slow-motion acquisitions and for long-term
			// historical plots.
			if (!IsHistoricalPlot)
				_dcAdjust = PlotManager.AcquisitionType != enAcquisitionType.SlowMotion;
			else
				_dcAdjust = !isLongTerm;
			TracesChanged = true;
			// For example, 100 frames per second gives a _deltaTime of 0.01 s, and an offset of 50
			// puts _baseTime and _firstTime at 0.5 s.
			_deltaTime = 1.0 / framerate;
			_arWfrmX_original = arWfrmX;
			_arWfrmY_original = arWfrmY;
			_offset = ofsWfrm;
			_baseTime = _offset * _deltaTime;
			_firstTime = _offset * _deltaTime;
			// _nDataPoints stays zero without data, so cursor sync then rejects every incoming
			// time except the one at point 0.
			_nDataPoints = 0;

			_errorCount = errorCount;
			_errorPercent = errorPercent;
			if (_arWfrmX_original == null || _arWfrmY_original == null)
			{
				// An uncalculated ROI shows a blank label; a failed calculation shows
				// NoDataMessage.
				if (uncalc)
					labelNoData.Text = string.Empty;
				else
					labelNoData.Text = NoDataMessage;
				labelNoData.Visible = true;
				_dataDisplayed = false;
			}
			else
			{
				_nDataPoints = _arWfrmX_original.Length;
				_arWfrmX_display_noDC = _roi.CalculationContainer.ScaleTransPathWfrmForDisplay(_arWfrmX_original, MainTag + "X", LabelString, _roi.LineColor);
				_arWfrmY_display_noDC = _roi.CalculationContainer.ScaleTransPathWfrmForDisplay(_arWfrmY_original, MainTag + "Y", LabelString, _roi.LineColor);
				_arWfrmX_display_DC = _arWfrmX_display_noDC.RestoreDcOffset(0);
				_arWfrmY_display_DC = _arWfrmY_display_noDC.RestoreDcOffset(0);
				if (_dcAdjust)
				{
					_arWfrmX_display = _arWfrmX_display_noDC;
					_arWfrmY_display = _arWfrmY_display_noDC;
				}
				else
				{
					_arWfrmX_display = _arWfrmX_display_DC;
					_arWfrmY_display = _arWfrmY_display_DC;
				}
				// _offset is replaced by the display set's offset, while _baseTime and _firstTime
				// keep the value derived from ofsWfrm.
				_offset = (int)_arWfrmX_display.Offset;
				labelNoData.Visible = false;
				DisplayTraces(true);
				_dataDisplayed = true;
			}
			RefreshOverlaysFromDetails();
		}

		public bool DC_Adjust
        {
            get { return _dcAdjust; }
            set
            {
                // Acts only on an actual change; it swaps display sets, redraws, clears cursors,
                // saves the setting, hides the tracker and calls _usd.
                if (_dcAdjust != value)
                {
                    _dcAdjust = value;
					if (_dcAdjust)
					{
						_arWfrmX_display = _arWfrmX_display_noDC;
						_arWfrmY_display = _arWfrmY_display_noDC;
					}
					else
					{
						_arWfrmX_display = _arWfrmX_display_DC;
						_arWfrmY_display = _arWfrmY_display_DC;
					}
					// Without data both display sets are null, so the offset is only taken when
					// one exists.
					if (_arWfrmX_display != null)
						_offset = _arWfrmX_display.Offset;
                    TracesChanged = true;
                    DisplayTraces(false);
					ClearAllCursors();
					UpdatePlotDetails();
					CrosshairOverlay pCO = (CrosshairOverlay)plot.GetActiveOverlay("tracker");
					if (pCO != null)
						pCO.Visible = false;
					_usd.Invoke();
				}
            }
        }

		private void OnDcAdjust(object obj, EventArgs args)
		{
			DC_Adjust = !DC_Adjust;
		}

        private void OnExportPath(object obj, EventArgs args)
		{
			if (_pdc != null && _pdc.ExportPath != null)
			{
				enExportDataRequestType exportData;
				// Any tag other than SinglePlot is treated as a request for all plots.
				if ((enExportDataRequestType)((ToolStripMenuItem)obj).Tag == enExportDataRequestType.SinglePlot)
					exportData = enExportDataRequestType.SinglePlot;
				else
					exportData = enExportDataRequestType.AllPlots;
				_pdc.ExportPath(this, exportData);
			}
		}

        private void OnAttachPath(object obj, EventArgs args)
		{
			if (_pdc != null && _pdc.AttachPath != null)
			{
				IItem pAttachDest = ((ToolStripMenuItem)obj).Tag as IItem;
				// The attachment combines a snapshot of the composite plot image with the raw
				// waveforms, limited to the active segment's index range.
				Bitmap pBmp = CopyCompositePlot(false, Size.Empty, true, true);
				TransPathSegment pTPS = _roi.CalculationContainer.TransPathActiveSegment;
				// The original, unscaled arrays are sent with NM as their unit and the current
				// _firstTime and _deltaTime, so the receiver can rebuild times.
				_pdc.AttachPath(pAttachDest, _roi, _arWfrmX_original, _arWfrmY_original, pTPS.DataStartIdx, pTPS.DataEndIdx, _deltaTime, _firstTime, _direction, enAmplitudeUnits.NM, string.Empty, pBmp);
			}
		}
		#endregion Support methods

		#region Data access and exporting methods

		protected override string NoDataMessage { get { return "Unable to calculate displacement for both X and Y directions."; } }

		protected override bool OverlaysMaxAmpl(out float maxAmp)
		{
			maxAmp = float.MinValue;
			// With no overlays, the method returns false and maxAmp is float.MinValue; otherwise
			// it returns the largest overlay display amplitude.
			if (OverlayCount <= 0)
				return false;
			for (int i = 0; i < OverlayCount; i++)
			{
				PathOverlayTrace pOT = GetOverlay(i) as PathOverlayTrace;
				if (pOT.MaxAmpDisplay > maxAmp)
					maxAmp = pOT.MaxAmpDisplay;
			}
			return true;

		}

		private void OnUpdatePlaybackPosition(object sender, EventArgs e)
		{
			int iSet, iPt1, iPt2;
			float fract;
			if (plot.GetCursor(out iSet, out iPt1, out iPt2, out fract))
				NotifyPointSyncRequest(iPt1 + _offset, null);
		}

		public ExportContainer_TransPath GetExportData()
        {
			if (_arWfrmX_display == null || _arWfrmY_display == null)
				return null;
			string pNm;
			if (_isHistoricalPlot)
				pNm = Name;
			else
			{
				// Live plots are named from the ROI color, an optional ROI name and the plot
				// orientation; historical plots use the control's Name.
				pNm = _roi.LineColor.Name + " ROI";
				string pRoiNm = GetRoiName();
				if (pRoiNm.Length > 0)
					pNm += " " + pRoiNm;
				pNm += " - " + GetPlotOrientation();
			}
			string pAmpUnitStr = _roi.CalculationContainer.WfrmAmplUnitString(false, _ampUnit_current);
            // The export uses the display values, so it carries whichever DC adjust state is
            // currently shown.
            return new ExportContainer_TransPath(_pltMgr, _defFreqUnits, (float)_roi.Distance, _roi.DistanceUnit.ToString(), _arWfrmX_display.Values, _arWfrmY_display.Values, _deltaTime, _direction, pAmpUnitStr, pNm, _isHistoricalPlot);
		}

		#endregion Data access and exporting methods

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// Unsubscribes from the ROI so its events no longer call into this disposed plot.
			if (disposing && _roi != null)
			{
				_roi.DataChanged -= _roi_DataChanged;
				_roi.UnitsChanged -= _roi_UnitsChanged;
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion Component Designer generated code

		#region Member Variables

		/// <summary>
		/// Starts on, though SetData resets it from the acquisition type or plot kind on every data
		/// load.
		/// </summary>
		private bool _dcAdjust = true;

		private PlotDelegateContainer _pdc;
		/// <summary>
		/// Raw waveforms as received, kept for rescaling after unit changes and for drag and
		/// attach.
		/// </summary>
		private float[] _arWfrmX_original;
		private float[] _arWfrmY_original;
		/// <summary>
		/// Both DC variants are kept so toggling DC adjust only swaps references and does not
		/// recompute them.
		/// </summary>
		private ScaledDataSetF _arWfrmX_display_noDC;
		private ScaledDataSetF _arWfrmY_display_noDC;
		private ScaledDataSetF _arWfrmX_display_DC;
		private ScaledDataSetF _arWfrmY_display_DC;
		/// <summary>
		/// Points at either the noDC or the DC set, according to _dcAdjust.
		/// </summary>
		private ScaledDataSetF _arWfrmX_display;
		private ScaledDataSetF _arWfrmY_display;
		/// <summary>
		/// Absolute frame index of data point 0, used in every conversion between frames, points
		/// and times.
		/// </summary>
		private int _offset;
		/// <summary>
		/// Local limits come from the normalized unit; the _curr limits follow the displayed unit
		/// and any Y user scale.
		/// </summary>
		private double _minVal_local;
		private double _maxVal_local;
		private double _minVal_curr;
		private double _maxVal_curr;
		private bool _limitsValid;
		private double _deltaTime;
		private double _firstTime;
		/// <summary>
		/// Raw sample count, used as the upper bound when placing synced cursors.
		/// </summary>
		private int _nDataPoints;
		private int _errorCount;
		private double _errorPercent;

		private bool _limitToSpec;
		private double _baseTime;
		private IContainer components;
		#endregion Member Variables
	}
}
