/*
 * Plots an orbit: one displacement waveform of the ROI's calculation container against another,
 * with the pair chosen by the axis orientation. SetData picks the two waveforms and scales them
 * for display. DisplayTraces turns them, and any dropped overlay traces, into paired X/Y data
 * sets, optionally cut to one block of revolutions or to the spectrum window. ScaleTraces computes
 * one amplitude magnitude, and AdjustRange uses it to give both axes the same ±range. Cursor moves
 * become a time value shared through PlotCursorSyncEvents, and incoming times are mapped back to
 * sample indices. Settings such as the revolution limits, spectrum limiting and orientation are
 * written back through UpdatePlotDetails.
 */
using QUAVIREX.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Diagnostics;



namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Orbit variant of BasePlot: the X axis and Y axis both show amplitude, and time appears only
    /// through cursor, tracker and revolution-block handling.
    /// </summary>
    public class OrbitPlot : BasePlot
    {
        /// <summary>
        /// Revolution-block state: whether limiting is on, revolutions per block, samples per
        /// block, the current block, the block count and whether blocks have been computed.
        /// Clearing HaveRevBlocks makes the next DisplayTraces call DefineRevBlocks again.
        /// </summary>
        OrbitRevLimits _revLimits = new OrbitRevLimits();
        private ExportOrbitDelegate _eod;
        /// <summary>
        /// The raw waveform assigned to the horizontal axis for the current orientation, taken from
        /// the calculation container in SetData and handed unchanged to the drag-drop container.
        /// </summary>
        private float[] _arWfrmX_original;
        /// <summary>
        /// The raw waveform assigned to the vertical axis, paired index by index with the
        /// horizontal one.
        /// </summary>
        private float[] _arWfrmY_original;
        /// <summary>
        /// Display-scaled copy of the horizontal waveform; together with the vertical copy it forms
        /// the first X/Y pair in TraceDataSets.
        /// </summary>
        private ScaledDataSetF _arWfrmX_display;
        private ScaledDataSetF _arWfrmY_display;

        /// <summary>
        /// Sample offset of the waveform start within the recording. DoFrameIndexUpdate subtracts
        /// it from frame indices, and SetData derives the start time from it.
        /// </summary>
        private int _offset;
        /// <summary>
        /// Largest absolute amplitude over all trace sets, found in ScaleTraces before any unit
        /// change; GetLimits_Local reports it as a symmetric ±range.
        /// </summary>
        double _valAmp_local = 0;
        /// <summary>
        /// Amplitude magnitude after unit adjustment, replaced by a user Y scale when one is set;
        /// AdjustRange forces ±this value onto both axes.
        /// </summary>
        double _valAmp_curr = 0;
        /// <summary>
        /// False while ScaleTraces is running and true once it finishes; GetLimits_Local returns it
        /// as its result.
        /// </summary>
        bool _limitsValid = false;

        /// <summary>
        /// Seconds per sample, set in SetData as 1/framerate. Every conversion between sample index
        /// and time uses it.
        /// </summary>
        private double _deltaTime = 1.0;
        /// <summary>
        /// Time of the first plotted sample (_offset × _deltaTime); incoming synced cursor times
        /// are measured from it.
        /// </summary>
        private double _firstTime = 0.0;
        /// <summary>
        /// Length of the raw horizontal waveform, or 0 when nothing is displayed; it bounds the
        /// sample indices accepted from synced cursors.
        /// </summary>
        private int _nDataPoints = 0;
        /// <summary>
        /// Error count and percentage from the last SetData, shown in the red "errors" overlay when
        /// the count is above zero.
        /// </summary>
        private int _errorCount;
        private double _errorPercent;
        private enDirectionCombination _axisOrientation;
        private bool _limitToSpec;
        /// <summary>
        /// Start time added to the cursor offset in the cursor overlay text; SetData sets it to the
        /// same value as _firstTime.
        /// </summary>
        private double _baseTime;
        private IContainer components;

        /// <summary>
        /// Reads the saved orientation, wires ROI events, configures the plot and adds the "revs"
        /// and "errors" text overlays. The setup runs between AccumulateDetails(true) and
        /// AccumulateDetails(false). While _accumDetails is above zero, UpdatePlotDetails writes
        /// nothing.
        /// </summary>
        public OrbitPlot(IPlotManager pltMgr, Roi roi, ImageProvider imageProvider, 
                         PlotExpandedDelegate ped, SetupOptionsRequestedDelegate sord,
                         UpdateScalingDelegate usd, enDirection direction, ExportOrbitDelegate eod, 
                         SaveCompositePlotImageDelegate scpid, LocatePlotDelegate lpd, QUAVIREX.Common.enFreqUnits defFreqUnits, bool showLegend)
            : base(pltMgr, roi, imageProvider,ped,sord,usd,QUAVIREX.Common.PlotType.Orbit,direction,scpid,lpd,defFreqUnits,showLegend)
        {
            InitializeComponent();

            OrbitPlotDetails orbitPlotDetails = roi.PlotDetails.GetOrbitDetails();
            if (orbitPlotDetails != null)
            {
                _axisOrientation = orbitPlotDetails.AxisOrientation;
            }
            else
            {
                // Without saved orbit details the plot starts as X against Y.
                _axisOrientation = enDirectionCombination.XY;
            }
            _hasTracker = true;
            AccumulateDetails(true);
            // Both handlers are removed again in Dispose.
            _roi.DataChanged += new Roi.DataChangedHandler(_roi_DataChanged);
            _roi.UnitsChanged += new Roi.UnitsChangedHandler(_roi_UnitsChanged);

            _eod = eod;

            // Routes the plot's autoscale requests to AxisAutoscaleHandler, which rebuilds the
            // symmetric range instead of fitting each axis to its data.
            plot.OrbitStyleUserLimts = true;

            plot.AxisAutoscaleOverride = AxisAutoscaleHandler;

            // QuavirexPlot Setup
            plot.BeginUpdate();

            // Set base controls
            QuavirexPlotSetup.SetupOrbitPlot(plot, _roi);

            // Two-line "revs" overlay. DisplayTraces later fills the second line with the current
            // revolution range. The sizing string reserves width for text like "0.00 - 5.00".
            MeasurementOverlay ovMiscMarker = new MeasurementOverlay("revs");
            string[] text = { "Revs:", " " };
            ovMiscMarker.SetText(2, text);
            ovMiscMarker.TextAlignment = StringAlignment.Near;
            ovMiscMarker.SizingString = "    X.XX - X.XX";
            plot.AddMeasurementOverlay(OverlayPaneType.Right, ovMiscMarker);

            // Two-line "errors" overlay in red; DisplayTraces blanks it when the error count is
            // zero.
            MeasurementOverlay ovPlotDefects = new MeasurementOverlay("errors");
            string[] text2 = { "Errors:", " " };
            ovPlotDefects.SetText(2, text2);
            ovPlotDefects.TextAlignment = StringAlignment.Near;
            ovPlotDefects.SizingString = "Errors:X";
            ovPlotDefects.TextColor = System.Drawing.Color.Red;
            plot.AddMeasurementOverlay(OverlayPaneType.Right, ovPlotDefects);

            plot.EndUpdate();
            AccumulateDetails(false);
        }

        /// <summary>
        /// Stores the revolution limits, spectrum limiting, external amplitude limits, legend flag
        /// and orientation in the ROI's plot details; the constructor reads the orientation back
        /// from there. It writes nothing while _accumDetails is positive.
        /// </summary>
        protected override void UpdatePlotDetails()
        {
           if (_accumDetails > 0) return;
           _roi.PlotDetails.SetOrbitDetails(_revLimits,
                                            _limitToSpec,
                                            _useExternalLimits,
                                            _minAmp_extern,
                                            _maxAmp_extern,
                                            _ampUnit_extern,
                                            _showLegend,
                                            _axisOrientation);
        }

        /// <summary>
        /// A left-button drag, with no modifier key or with Ctrl, that leaves the drag box packs
        /// this plot's raw waveforms, offset, plot reference and orientation into an
        /// OrbitDragDropContainer. Plot_DragDrop of the receiving plot turns that container into an
        /// overlay trace.
        /// </summary>
        protected override void Plot_MouseMove(object sender, MouseEventArgs e)
        {
            if (!plot.DragActive)
            {
                if (e.Button.HasFlag(MouseButtons.Left))
                {
                    if (Control.ModifierKeys == Keys.None ||
                        Control.ModifierKeys.HasFlag(Keys.Control))
                    {
                        // if the mouse moves outside the rectangle, start the drag
                        if ((_dragBoxFromMouseDown != Rectangle.Empty) && !_dragBoxFromMouseDown.Contains(e.X, e.Y))
                        { 
                            // Proceed with the drag and drop, passing in the list item.
                            DragDropEffects dropEffect = DragDropEffects.Move;  
                            DataObject ddObj = new DataObject(new OrbitDragDropContainer(_roi.Name, _roi.DisplayName, _arWfrmX_original, _arWfrmY_original, _offset, plot, _axisOrientation));
                            plot.DoDragDrop(ddObj, dropEffect);
                        }
                    }
                }
            }
        }

        #region Overrides
        /// <summary>
        /// Clears this plot's cursors and, when cursor sync is on, tells other plots to clear their
        /// time cursors as well.
        /// </summary>
        protected override void OnClearCursors(object obj, EventArgs args)
        {
            plot.ClearCursors(true);
            if (_pltMgr.SyncPlotCursors && _cursorSyncEnabled)
            {
                PlotCursorSyncEvents.Instance.NotifyPlotCursorsClear(this,PlotCursorDataType.Time);
            }
        }
        /// <summary>
        /// Handles a clear broadcast by another plot. Its own broadcasts, senders that are not
        /// plots, and non-time cursors are ignored. _inCursorSync is set around the clear so cursor
        /// callbacks raised meanwhile return early and do not broadcast again.
        /// </summary>
        protected override void OnPlotCursorsClear(object sender, PlotCursorDataType dataType)
        {
            if (!_pltMgr.SyncPlotCursors || !_cursorSyncEnabled) return;

            // Sanity checks
            if (sender == null || !(sender is BasePlot) || sender == this) return;
            if (dataType != PlotCursorDataType.Time) return;

            _inCursorSync = true;
            plot.ClearCursors(true);
            _inCursorSync = false;
        }
        /// <summary>
        /// Maps a broadcast time to a fractional sample index as (t − _firstTime) / _deltaTime. For
        /// example, _firstTime 0.5, _deltaTime 0.01 and t 0.537 give xVal 3.7, so the cursor goes
        /// between points 3 and 4 at fraction 0.7.
        /// </summary>
        protected override void OnPlotCursorUpdated(object sender, bool isReference, PlotCursorDataType dataType, object tVal)
        {
            if (!_pltMgr.SyncPlotCursors || !_cursorSyncEnabled) return;

            // Sanity checks
            if (sender == null || !(sender is BasePlot) || sender == this) return;
            if (dataType != PlotCursorDataType.Time) return;
            if (tVal == null) return;

            // Locate specified time point
            double xVal = (DrawingMath.ToDouble(tVal) - _firstTime) / _deltaTime;
            int cur1 = (int)xVal;
            int cur2 = cur1 + 1;
            double fract = xVal - cur1;

            // Indices outside 0.._nDataPoints are dropped. With no data, _nDataPoints is 0, so
            // cur2 ≥ 1 fails and nothing moves.
            if (cur1 < 0 || cur1 > _nDataPoints || cur2 < 0 || cur2 > _nDataPoints) return;

            _inCursorSync = true;
            // In revolution-block mode the view first jumps to the block holding the target
            // sample: with 250 samples per block, sample 730 gives block 2. The cursor is then
            // placed in the redrawn data.
            if (_revLimits.LimitRevs && _roi.CalculationContainer.RPM > 0)
            {
                // Update current block
                int block = (int)(cur1 / _revLimits.SampPerBlock);
                if (block >= 0 && block <= _revLimits.MaxBlock)
                {
                    _revLimits.Block = block;
                    RefreshData();
                    UpdatePlotDetails();
                }
            }
            // A false return or an exception from positioning clears that cursor, so no cursor is
            // left at a stale spot.
            if (isReference)
            {
                try
                {
                    if (!plot.ReferenceCursorToPosition(0, cur1, cur2, (float)fract))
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
                    if (!plot.CursorToPosition(0, cur1, cur2, (float)fract))
                        plot.ClearActiveCursor();
                }
                catch
                {
                    plot.ClearActiveCursor();
                }
            }
            _inCursorSync = false;
        }
        /// <summary>
        /// Skips this event once when a selection is to be ignored, and returns without doing
        /// anything during an incoming sync. Otherwise it broadcasts (iPt1 + fract) × _deltaTime,
        /// for example (10 + 0.5) × 0.002 = 0.021 s, and then updates the cursor readout.
        /// </summary>
        protected override void Plot_CursorMoved(object oSender, int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
        {
            if (_ignoreObjSelection)
            {
                _ignoreObjSelection = false;
                return;
            }
            if (_inCursorSync) return;
            if (_pltMgr.SyncPlotCursors && _cursorSyncEnabled)
            {
                double tVal = ((double)iPt1 + fract) * _deltaTime;
                PlotCursorSyncEvents.Instance.NotifyPlotCursorUpdated(this,false,PlotCursorDataType.Time,tVal);
            }
            UpdateCursorPosition(isBump);
        }
        /// <summary>
        /// Same flow as Plot_CursorMoved, but the broadcast is marked as a reference cursor and the
        /// reference readout is updated.
        /// </summary>
        protected override void Plot_ReferenceCursorMoved(object oSender, int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
        {
            if (_ignoreObjSelection)
            {
                _ignoreObjSelection = false;
                return;
            }
            if (_inCursorSync) return;
            if (_pltMgr.SyncPlotCursors && _cursorSyncEnabled)
            {
                double tVal = ((double)iPt1 + fract) * _deltaTime;
                PlotCursorSyncEvents.Instance.NotifyPlotCursorUpdated(this,true,PlotCursorDataType.Time,tVal);
            }
            UpdateReferenceCursorPosition(isBump);
        }
        /// <summary>
        /// A point selection broadcasts the whole point's time, iPoint × _deltaTime, as an active
        /// cursor. Unlike the cursor-move handlers it has no _inCursorSync check.
        /// </summary>
        protected override void Plot_PointSelected(object oSender, int iSet, int iPoint, object oX, object oY, object oZ, bool isBump)
        {
            if (_ignoreObjSelection)
            {
                _ignoreObjSelection = false;
                return;
            }
            if (_pltMgr.SyncPlotCursors && _cursorSyncEnabled)
            {
                double tVal = (double)iPoint * _deltaTime;
                PlotCursorSyncEvents.Instance.NotifyPlotCursorUpdated(this,false,PlotCursorDataType.Time,tVal);
            }
            UpdateCursorPosition(isBump);
        }
        /// <summary>
        /// Builds the cursor overlay text. It always has two lines, "Time (sec)" and the cursor
        /// time. Two more lines are added with the coordinate names and values, joined by " / ",
        /// when the plot returns transformed cursor coordinates. Any notification other than a
        /// cursor update gives one blank, hidden line.
        /// </summary>
        protected override bool OvlyCursorNotificationCatcher(object oSender, MeasurementOverlay.OverlayUpdates type, object oInfo, out int lines, out string[] text, out bool hide)
        {
            hide = false;

            if (oInfo is NotifyInfoCursor)
            {
                string strLeadingText = "Time (sec)";

                // new data for 'cursor' type overlay
                string[] coordNames = new string[2];
                plot.GetAxisCursInfoFormat(PlotAxis.X, out coordNames[0]);
                plot.GetAxisCursInfoFormat(PlotAxis.Y, out coordNames[1]);
                int set, pt1, pt2;
                float fract;
                bool isCursorSet = plot.GetCursor(out set, out pt1, out pt2, out fract);

                // The fractional cursor point becomes the time _baseTime + offset × _deltaTime.
                // For example, _baseTime 1.0, pt1 40, pt2 41, fract 0.2 and _deltaTime 0.01 give
                // 40.2 and the text "1.402". With no cursor set, the offset stays −1, so the time
                // shown is one sample before _baseTime.
                float cursorOffset = -1;
                if (isCursorSet)
                {
                    cursorOffset = (float)pt1;
                    if (pt2 >= 0)
                        cursorOffset += fract * ((float)pt2 - (float)pt1);
                }

                // update the measurement info based on the cursor position
                string[] names = new[] { string.Empty, string.Empty, string.Empty };
                object[] coords = new object[3];
                object[] oVals = new object[3];
                string[] cursInfo = new[] { string.Empty, string.Empty, string.Empty };
                plot.GetCoordinateNames(out names);
                plot.GetCursorTransf(out coords[0], out coords[1], out coords[2]);
                if (_diffAmpToFreq)
                {
                    plot.GetCursor(out oVals[0], out oVals[1], out oVals[2]);
                }

                // Only two dimensions are handled in the text below; a plot with more makes this
                // throw.
                if (plot.Dimensions > 2)
                    throw new Exception("More than 2 dimensions not supported!");

                // Counts the text lines: 2 for the time, plus 2 when coordinate strings are
                // available.
                lines = 0;
                lines += 2;

                // cursor selection
                if (coords[0] != null)
                {
                    // NOTE: assuming 2-dimensional for now
                    plot.GetCoordinateStrings(coords, out cursInfo);
                    lines += 2;
                }
                text = new string[lines];
                int index = 0;
                text[index + 0] = strLeadingText;
                text[index + 1] = _PAD + (_baseTime + cursorOffset * _deltaTime).ToString("f3");
                index += 2;

                if (coords[0] != null)
                {
                    // Line index+0 collects the coordinate names and line index+1 the values, for
                    // example "Amp - X / Amp - Y". The value line starts with the pad.
                    for (int i = 0; i < plot.Dimensions; ++i)
                    {
                        if (i == 0)
                        {
                            text[index + 1] += _PAD;
                        }
                        if (i > 0)
                        {
                            text[index + 0] += " / ";
                            text[index + 1] += " / ";
                        }

                        text[index + 0] += names[i];
                        text[index + 1] += cursInfo[i];

                    }
                    index += 2;
                }
            }
            else
            {
                // Non-cursor notifications show a single blank line and ask for the overlay to be
                // hidden.
                lines = 0;
                lines += 1;

                text = new string[1] { " " };
                hide = true;

            }
            // Resizes the cursor display area for the line count and hidden state worked out
            // above.
            CursorDisplayLinesAdjust(lines, hide);

            return true;
        }

        /// <summary>
        /// Moves the playback tracker to the sample matching a frame index. The point is index −
        /// _offset, so index 120 with offset 100 gives point 20. The tracker shows only if that
        /// point exists in the first data set, and is hidden otherwise.
        /// </summary>
        public override void DoFrameIndexUpdate(object sender, uint index)
        {
            if (!Visible) return;
            if (!IsHandleCreated) return;
            if (IsDisposed) return;

            // Crosshair setup
            if (plot != null && plot.DataSets > 0)
            {
                bool validPoint = false;
                Data data = null;
                int xPos = (int)index - _offset;
                if (xPos >= 0)
                {
                    if (plot != null && plot.DataSets > 0)
                    {
                        data = plot.GetData(0);
                        if (xPos < data.Points)
                        {
                            validPoint = true;
                        }
                    }
                }

                CrosshairOverlay ovr = (CrosshairOverlay)plot.GetActiveOverlay("tracker");
                if (validPoint && ovr != null)
                {
                    object[] coord = plot.GetData(0).GetPoint(xPos);

                    if (!ovr.Visible)
                        ovr.Visible = true;

                    ovr.SetCrosshairCoordinate(coord);
                }
                else if (ovr != null)
                {
                    ovr.Visible = false;
                }
            }

            // Update is run through Invoke so the repaint finishes before this method returns; a
            // failed Invoke is only written to the trace output.
            if (Visible && IsHandleCreated && !IsDisposed)
            {
                // we need to make this function synchronous to avoid errors with
                // the preview/filtered selection marker and the frame index marker
                try
                {
                    Invoke(new Action(() => { Update(); }));
                }
                catch (Exception exc)
                {
                    System.Diagnostics.Trace.WriteLine(exc.Message);
                }
            }
        }

        /// <summary>
        /// Only orbit drag containers are accepted, with Move. A container from this same plot
        /// returns without changing e.Effect, and any other data is refused.
        /// </summary>
        protected override void Plot_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(OrbitDragDropContainer)))
            {
                // Don't accept drops from the same plot
                if ((e.Data.GetData(typeof(OrbitDragDropContainer)) as OrbitDragDropContainer).Plot == sender) return;
            }
            else
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Accepts orbit drops from another plot only when the orientations match, because the
        /// overlay pairs the waveforms in its source's order. Without Ctrl, and when no data set
        /// already has the overlay's name, existing overlays are removed first, so only one overlay
        /// stays. With Ctrl, overlays add up.
        /// </summary>
        protected override void Plot_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Effect != DragDropEffects.Move && e.Effect != DragDropEffects.Copy) return;

            DragDropKeyState keyState = new DragDropKeyState(e.KeyState);

            if (e.Data.GetDataPresent(typeof(OrbitDragDropContainer)))
            {
                OrbitDragDropContainer dropOrbit = e.Data.GetData(typeof(OrbitDragDropContainer)) as OrbitDragDropContainer;

                // Don't allow drops from the same plot
                if (dropOrbit.Plot == sender) return;

                // Abort drags if the orientations are different
                if (_axisOrientation != dropOrbit.AxisOrientation)
                {
                    MessageBox.Show("Overlay not allowed.  Orientation does not match.");
                    return;
                }

                OrbitOverlayTrace overlay = new OrbitOverlayTrace(_roi, dropOrbit);

                // Only 1 overlay allowed per family unless the ctrl key is pressed
                if (!keyState.Ctrl && plot.LocateDataSet(overlay.Name) < 0)
                {
                    RemoveAllOverlayTraces();
                }

                AddOverlayTrace(overlay);
                DisplayDataOverlay(overlay, _roi.CalculationContainer.RPM);

            }
        }
        /// <summary>
        /// Builds the context menu. Next/Prev Revs items appear in revolution-block mode with a
        /// positive RPM. The 3D orientation submenu appears only for a StereoRoi, since it needs a
        /// Z waveform. The export submenu appears only when a recording is loaded. The base plot's
        /// items are added last.
        /// </summary>
        protected override void FormContextMenu(QuavirexPlot.PlotClickType type, PointF pt, ref ContextMenuStrip menu)
        {
            if (_revLimits.LimitRevs && _roi.CalculationContainer.RPM > 0)
            {
                ToolStripMenuItem itemNextBlock = new ToolStripMenuItem("Next Revs", null, OnNextRevBlock);
                // Next is enabled only below MaxBlock − 1: with MaxBlock 4, the menu can step
                // through blocks 0 to 3.
                itemNextBlock.Enabled = (_revLimits.Block < _revLimits.MaxBlock - 1);
                menu.Items.Add(itemNextBlock);

                ToolStripMenuItem itemPrevBlock = new ToolStripMenuItem("Prev Revs", null, OnPrevRevBlock);
                itemPrevBlock.Enabled = (_revLimits.Block > 0);
                menu.Items.Add(itemPrevBlock);

                menu.Items.Add("-");
            }
            if (menu.Items.Count > 0) menu.Items.Add("-");

            if (_pltMgr.CurrentRecording != null)
            {
                if (_roi is StereoRoi)
                {
                    ToolStripMenuItem itemOrientation = new ToolStripMenuItem("3D Orientation");

                    ToolStripMenuItem itemOrientationXY = new ToolStripMenuItem("X vs Y", null, OnAxisOrientationChanged);
                    // Each orientation item carries its enDirectionCombination in Tag, and
                    // OnAxisOrientationChanged reads it back from there.
                    itemOrientationXY.Tag = enDirectionCombination.XY;
                    itemOrientation.DropDownItems.Add(itemOrientationXY);

                    ToolStripMenuItem itemOrientationXZ = new ToolStripMenuItem("X vs Z", null, OnAxisOrientationChanged);
                    itemOrientationXZ.Tag = enDirectionCombination.XZ;
                    itemOrientation.DropDownItems.Add(itemOrientationXZ);

                    ToolStripMenuItem itemOrientationYX = new ToolStripMenuItem("Y vs X", null, OnAxisOrientationChanged);
                    itemOrientationYX.Tag = enDirectionCombination.YX;
                    itemOrientation.DropDownItems.Add(itemOrientationYX);

                    ToolStripMenuItem itemOrientationYZ = new ToolStripMenuItem("Y vs Z", null, OnAxisOrientationChanged);
                    itemOrientationYZ.Tag = enDirectionCombination.YZ;
                    itemOrientation.DropDownItems.Add(itemOrientationYZ);

                    ToolStripMenuItem itemOrientationZX = new ToolStripMenuItem("Z vs X", null, OnAxisOrientationChanged);
                    itemOrientationZX.Tag = enDirectionCombination.ZX;
                    itemOrientation.DropDownItems.Add(itemOrientationZX);

                    ToolStripMenuItem itemOrientationZY = new ToolStripMenuItem("Z vs Y", null, OnAxisOrientationChanged);
                    itemOrientationZY.Tag = enDirectionCombination.ZY;
                    itemOrientation.DropDownItems.Add(itemOrientationZY);

                    menu.Items.Add(itemOrientation);
                    menu.Items.Add("-");
                }

                ToolStripMenuItem itemExport = new ToolStripMenuItem("Export Orbit Data");
                ToolStripMenuItem itemExportSinglePlot = new ToolStripMenuItem("Current Plot", null,
                    OnExportOrbit);
                // The export items carry their request type in Tag, which OnExportOrbit turns into
                // a request type for the export delegate.
                itemExportSinglePlot.Tag = enExportDataRequestType.SinglePlot;
                itemExport.DropDownItems.Add(itemExportSinglePlot);

                ToolStripMenuItem itemExportAllPlot = new ToolStripMenuItem("All Orbit Plots", null,
                    OnExportOrbit);
                itemExportAllPlot.Tag = enExportDataRequestType.AllPlots;
                itemExport.DropDownItems.Add(itemExportAllPlot);

                menu.Items.Add(itemExport);
                menu.Items.Add("-");
            }

            AddBaseContextMenuItems(type, ref menu);
        }
        /// <summary>
        /// Moves one block forward, redraws the data and stores the new block in the plot details;
        /// it uses the same upper bound as the menu item.
        /// </summary>
        void OnNextRevBlock(object obj, EventArgs args)
        {
            if (_revLimits.Block < _revLimits.MaxBlock - 1)
            {
                _revLimits.Block++;
                RefreshData();
                UpdatePlotDetails();
            }
        }
        /// <summary>
        /// Moves one block back, down to block 0 at the lowest.
        /// </summary>
        void OnPrevRevBlock(object obj, EventArgs args)
        {
            if (_revLimits.Block > 0)
            {
                _revLimits.Block--;
                RefreshData();
                UpdatePlotDetails();
            }
        }
        /// <summary>
        /// Reports a symmetric amplitude range ±_valAmp_local in the local unit, rescaling first if
        /// the traces changed. The X limits are null because both axes show amplitude.
        /// </summary>
        public override bool GetLimits_Local(out double ampMin, out double ampMax, out AmpDisplayUnit ampUnit, out object xMin, out object xMax, out AmpDisplayUnit? xUnit)
        {
            if (TracesChanged)
            {
                ScaleTraces();
 
            }
            ampMin = -_valAmp_local;
            ampMax = _valAmp_local;
            ampUnit = _ampUnit_local;
            xMin = null;
            xMax = null;
            xUnit = null;
            return _limitsValid;
        }

        /// <summary>
        /// A user Y scale is reported as a symmetric range by its largest magnitude: a stored max
        /// of −3.2 gives −3.2 to 3.2 with the time it was set. Without one, everything except the
        /// unit stays null.
        /// </summary>
        public override void GetUserLimits_Local(out double? ampUMin, out double? ampUMax, out DateTime? ampUSet, out AmpDisplayUnit ampUnit, out object xUMin, out object xUMax, out DateTime? xUset, out AmpDisplayUnit? xUnit)
        {
            ampUMin = null;
            ampUMax = null;
            ampUSet = null;
            ampUnit = _ampUnit_local;

            object min, max;
            DateTime? set;
            plot.YAxis.GetUserScale(out min, out max, out set);
            if (set != null)
            {
                ampUSet = set;
                ampUMax = Math.Abs(DrawingMath.ToDouble(max));
                ampUMin = -ampUMax;
            }

            xUMin = null;
            xUMax = null;
            xUset = null;
            xUnit = null;
        }

        /// <summary>
        /// Autoscale with external limits is handed to the plot type container, which clears the
        /// shared user limits. Otherwise both axes drop their user scales and true ranges, and the
        /// traces are rescaled. The symmetric range is rebuilt and the settings are saved.
        /// </summary>
        protected void AxisAutoscaleHandler(object oSender, PlotAxis axis)
        {
            if (plot.IsDisposed) return;

            if (_useExternalLimits && _pltTypCntr != null)
            {
                _pltTypCntr.ClearUserLimits(UserLimitAxes.All);
                return; 
            }

            // clear user scales and set autoscale
            plot.XAxis.ClearUserScale(true);
            plot.YAxis.ClearUserScale(true);

            plot.XAxis.TrueRange(true);
            plot.YAxis.TrueRange(true);

            ScaleTraces();
            AdjustRange();
            UpdatePlotDetails();
        }

        /// <summary>
        /// Clears the user scale of both axes whatever the axes argument says, then resets the
        /// scale as an external request so the traces are rescaled.
        /// </summary>
        public override void ClearUserLimits(UserLimitAxes axes)
        {
            plot.XAxis.ClearUserScale(true);
            plot.YAxis.ClearUserScale(true);
            OnResetScale(false, true);
        }
        /// <summary>
        /// Applies the scale: external limits set the same fixed range on both axes so the orbit
        /// stays square. Otherwise each axis uses its user scale if it has one, or autoscale. A
        /// context-menu reset with external limits only clears the shared limits. Only context or
        /// external resets rescale, so the plain call from AdjustRange does not loop back into
        /// AdjustRange.
        /// </summary>
        protected override void OnResetScale(bool ctxClick = false, bool isExtern = false)
        {
            if (plot.IsDisposed) return;

            if (ctxClick)
            {
                if (_useExternalLimits && _pltTypCntr != null)
                {
                    _pltTypCntr.ClearUserLimits(UserLimitAxes.All);
                    return;
                }

                plot.XAxis.ClearUserScale(true);
                plot.YAxis.ClearUserScale(true);
            }

            if (_useExternalLimits)
            {
                plot.XAxis.SetFixedScale(_minAmp_extern, _maxAmp_extern);
                plot.YAxis.SetFixedScale(_minAmp_extern, _maxAmp_extern);
            }
            else
            {
                // set scale to local or global user limits if they exist, or autoscale
                if (plot.XAxis.UserScaleAvailable)
                    plot.XAxis.SetUserScale();
                else
                    plot.XAxis.SetAutoScale();

                if (plot.YAxis.UserScaleAvailable)
                    plot.YAxis.SetUserScale();
                else
                    plot.YAxis.SetAutoScale();
            }

            // Non-short-circuit OR of two bools; either flag alone triggers the rescale.
            if (ctxClick | isExtern)
            {
                ScaleTraces();
                AdjustRange();
            }
            UpdatePlotDetails();
        }
        /// <summary>
        /// Returns a cached list of display sets: main X, main Y, then each overlay's X and Y.
        /// DisplayTraces reads it two at a time as X/Y pairs, so the order matters. The list is
        /// rebuilt here only when it is null or empty.
        /// </summary>
        protected override ScaledDataSet[] TraceDataSets
        {
            get
            {
                if (_traceDataSets == null || _traceDataSets.Count <= 0)
                {
                    if (_traceDataSets == null)
                        _traceDataSets = new List<ScaledDataSet>();

                    if (_arWfrmX_display != null)
                        _traceDataSets.Add(_arWfrmX_display);

                    if (_arWfrmY_display != null)
                        _traceDataSets.Add(_arWfrmY_display);

                    for (int i = 0; i < OverlayCount; ++i)
                    {
                        OrbitOverlayTrace overlay = (OrbitOverlayTrace)GetOverlay(i);
                        if (overlay.DataDisplayX != null)
                            _traceDataSets.Add(overlay.DataDisplayX);

                        if (overlay.DataDisplayY != null)
                            _traceDataSets.Add(overlay.DataDisplayY);
                    }
                }
                return _traceDataSets.ToArray();
            }
        }

        /// <summary>
        /// Unit changes of an orbit overlay trigger the overlay refresh; other senders are ignored.
        /// </summary>
        protected override void Overlay_DestinationUnitsChanged(object sender)
        {
            if (sender is OrbitOverlayTrace)
            {
                OverlaysChanged();
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// A distance-only change of the container redraws the current traces. Any other data
        /// change clears the plot, since the old waveforms no longer match.
        /// </summary>
        void _roi_DataChanged(object sender, bool hasData)
        {
            // We can do this if only the distance or the object name changes.  That won't require a new measurement
            if (_container.ObjectDistanceChange)
            {
                DisplayTraces(false);
            }
            else
            {
                ClearData();
            }
        }

        /// <summary>
        /// Sets the orientation caption, with the ROI name first when names are shown, the axis
        /// labels and the cursor coordinate names. The first letter of the orientation is the
        /// horizontal axis. Units come from _ampUnit_current, so this runs after ScaleTraces.
        /// </summary>
        private void UpdateOrbitUnitLabels(QuavirexPlotXY plot, Roi roi)
        {
            if (roi != null && roi.CalculationContainer != null)
            {
                OrientationLabelText = roi.Container.SharedSettings.ShowRoiNames ? roi.DisplayName + " - " : string.Empty;
                string strUnits = roi.CalculationContainer.WfrmAmplUnitString(false, _ampUnit_current);

                switch (_axisOrientation)
                {
                    case enDirectionCombination.XY:
                        OrientationLabelText += "X vs Y";
                        plot.XAxisLabel = "X - " + strUnits;
                        plot.YAxisLabel = "Y - " + strUnits;
                        plot.SetCoordinateNames(new string[] {"Amp - X","Amp - Y"});
                        break;
                    case enDirectionCombination.XZ:
                        OrientationLabelText += "X vs Z";
                        plot.XAxisLabel = "X - " + strUnits;
                        plot.YAxisLabel = "Z - " + strUnits;
                        plot.SetCoordinateNames(new string[] { "Amp - X", "Amp - Z" });
                        break;
                    case enDirectionCombination.YX:
                        OrientationLabelText += "Y vs X";
                        plot.XAxisLabel = "Y - " + strUnits;
                        plot.YAxisLabel = "X - " + strUnits;
                        plot.SetCoordinateNames(new string[] { "Amp - Y", "Amp - X" });
                        break;
                    case enDirectionCombination.YZ:
                        OrientationLabelText += "Y vs Z";
                        plot.XAxisLabel = "Y - " + strUnits;
                        plot.YAxisLabel = "Z - " + strUnits;
                        plot.SetCoordinateNames(new string[] { "Amp - Y", "Amp - Z" });
                        break;
                    case enDirectionCombination.ZX:
                        OrientationLabelText += "Z vs X";
                        plot.XAxisLabel = "Z - " + strUnits;
                        plot.YAxisLabel = "X - " + strUnits;
                        plot.SetCoordinateNames(new string[] { "Amp - Z", "Amp - X" });
                        break;
                    case enDirectionCombination.ZY:
                        OrientationLabelText += "Z vs Y";
                        plot.XAxisLabel = "Z - " + strUnits;
                        plot.YAxisLabel = "Y - " + strUnits;
                        plot.SetCoordinateNames(new string[] { "Amp - Z", "Amp - Y" });
                        break;
                }
            }
        }

        /// <summary>
        /// Static text for an orientation; values outside the six cases fall back to "X vs Y".
        /// </summary>
        public static string GetOrbitUnitLabel(enDirectionCombination axisOrient)
        {
            switch (axisOrient)
            {
                case enDirectionCombination.XY:
                    return "X vs Y";
                case enDirectionCombination.XZ:
                    return "X vs Z";
                case enDirectionCombination.YX:
                    return "Y vs X";
                case enDirectionCombination.YZ:
                    return "Y vs Z";
                case enDirectionCombination.ZX:
                    return "Z vs X";
                case enDirectionCombination.ZY:
                    return "Z vs Y";
                default:
                    return "X vs Y";
            }
        }

        /// <summary>
        /// A unit change drops both user scales, since they are in the old unit. It rescales the
        /// displayed waveforms (RefreshData does nothing without data) and relabels the axes.
        /// </summary>
        void _roi_UnitsChanged(object sender)
        {
            if (plot.IsDisposed) return;

            TracesChanged = true;
            plot.XAxis.ClearUserScale(true);
            plot.YAxis.ClearUserScale(true);
            
            RefreshData();

            UpdateOrbitUnitLabels(plot, _roi);
        }

        /// <summary>
        /// Switches orientation and clears overlays first, because dropped overlays must match the
        /// orientation. It reruns SetData with the same offset, error figures and framerate
        /// 1/_deltaTime (0.002 s gives 500). A value outside the six cases leaves the orientation
        /// and data as they were.
        /// </summary>
        private void SetAxisOrientation(enDirectionCombination axisOrientation)
        {
            OnClearOverlays(null, null);
            switch (axisOrientation)
            {
                case enDirectionCombination.XY:
                    _axisOrientation = enDirectionCombination.XY;
                    SetData(false, _offset, 1.0/_deltaTime, _errorCount, _errorPercent);
                    break;
                case enDirectionCombination.XZ:
                    _axisOrientation = enDirectionCombination.XZ;
                    SetData(false, _offset, 1.0/_deltaTime, _errorCount, _errorPercent);
                    break;
                case enDirectionCombination.YX:
                    _axisOrientation = enDirectionCombination.YX;
                    SetData(false, _offset, 1.0/_deltaTime, _errorCount, _errorPercent);
                    break;
                case enDirectionCombination.YZ:
                    _axisOrientation = enDirectionCombination.YZ;
                    SetData(false, _offset, 1.0/_deltaTime, _errorCount, _errorPercent);
                    break;
                case enDirectionCombination.ZX:
                    _axisOrientation = enDirectionCombination.ZX;
                    SetData(false, _offset, 1.0/_deltaTime, _errorCount, _errorPercent);
                    break;
                case enDirectionCombination.ZY:
                    _axisOrientation = enDirectionCombination.ZY;
                    SetData(false, _offset, 1.0/_deltaTime, _errorCount, _errorPercent);
                    break;
            }

            UpdateOrbitUnitLabels(plot, _roi);
        }

        void OnAxisOrientationChanged(object sender, EventArgs e)
        {
            // The new orientation comes from the Tag set on each orientation item in
            // FormContextMenu.
            enDirectionCombination axisOrientation = (enDirectionCombination)((sender as ToolStripMenuItem).Tag);
            SetAxisOrientation(axisOrientation);
        }

        #endregion

        /// <summary>
        /// Rescales the raw waveforms for display, takes the offset from the scaled horizontal set,
        /// redraws and clears all cursors, since their sample positions may no longer hold. It does
        /// nothing while no data is displayed.
        /// </summary>
        private void RefreshData()
        {
            if (_dataDisplayed)
            {
                TracesChanged = true;
                _arWfrmX_display = _roi.CalculationContainer.ScaleWfrmForDisplay(_arWfrmX_original, MainTag + "X", GetRoiName(), _roi.LineColor);
                _arWfrmY_display = _roi.CalculationContainer.ScaleWfrmForDisplay(_arWfrmY_original, MainTag + "Y", GetRoiName(), _roi.LineColor);
                _offset = _arWfrmX_display.Offset;

                DisplayTraces();

                ClearAllCursors();
                UpdatePlotDetails();
            }
        }

        /// <summary>
        /// Returns a new OrbitRevLimits built from the current one, so callers cannot change the
        /// live block state through it.
        /// </summary>
        public OrbitRevLimits GetRevLimits()
        {
            return new OrbitRevLimits(_revLimits);
        }

        /// <summary>
        /// Splits the data into blocks of Limit revolutions. With 1200 rpm and _deltaTime 0.001: 20
        /// rev/s, so 1/(20 × 0.001) = 50 samples per revolution. A limit of 5 gives 250 samples per
        /// block. With 1000 points, MaxBlock starts at 4; block 4 would start at sample 1000, not
        /// below the end, so MaxBlock drops to 3.
        /// </summary>
        private void DefineRevBlocks(double rpm, int dataPts)
        {
            int iStartPt = 0;
            int iEndPt = dataPts;

            // With spectrum limiting (not in compression acquisition) the block count is based on
            // the spectrum window in samples instead of the full length.
            if (_limitToSpec && _pltMgr.AcquisitionType != enAcquisitionType.Compression)
            {
                iStartPt = (int)Math.Round(_roi.CalculationContainer.SpecStart / _deltaTime);
                iEndPt = (int)Math.Round(_roi.CalculationContainer.SpecEnd / _deltaTime);
            }

            double revPerSec = rpm / 60.0;
            double samplesPerSecond = 1.0 / (revPerSec * _deltaTime);

            _revLimits.SampPerBlock = _revLimits.Limit * samplesPerSecond;

            _revLimits.MaxBlock = (int)Math.Truncate((iEndPt - iStartPt) / _revLimits.SampPerBlock);
            int lastStartSample = (int)Math.Round(_revLimits.MaxBlock * _revLimits.SampPerBlock);
            // Lowers MaxBlock until the block starting at MaxBlock × SampPerBlock begins before
            // iEndPt; with 1100 points the first check (1000 < 1100) already passes and MaxBlock
            // stays 4.
            while (lastStartSample >= iEndPt)
            {
                _revLimits.MaxBlock--;
                lastStartSample = (int)Math.Round(_revLimits.MaxBlock * _revLimits.SampPerBlock);
            }

            _revLimits.HaveRevBlocks = true;

            UpdatePlotDetails();
        }

        /// <summary>
        /// Takes new revolution and spectrum settings and redraws. HaveRevBlocks is cleared so the
        /// blocks are recomputed even when nothing changed.
        /// </summary>
        public void UpdateOrbitOptions(bool limitRevs, float revsLimit, bool limitSpec)
        {
            // Always reload even if there is no change so Rev Blocks are cleared
            _revLimits.HaveRevBlocks = false;

            _revLimits.LimitRevs = limitRevs;
            _revLimits.Limit = revsLimit;

            _limitToSpec = limitSpec;

            RefreshData();
        }

        /// <summary>
        /// The RPM decides the samples per block, so a speed change invalidates the blocks before
        /// the redraw.
        /// </summary>
        public override void HandleSpeedChange(double speed)
        {
            base.HandleSpeedChange(speed);
            _revLimits.HaveRevBlocks = false;
            RefreshData();
        }

        /// <summary>
        /// The spectrum window can bound the blocks and the valid points, so a change invalidates
        /// the blocks and redraws.
        /// </summary>
        public void HandleSpectrumLimitChange()
        {
            _revLimits.HaveRevBlocks = false;
            RefreshData();
        }

        // scale all wfrms to engr units
        protected void ScaleTraces()
        {
            _limitsValid = false;

            if (TraceDataSets.Length == 0)
            {
                _valAmp_local = 1.0;
                _valAmp_curr = 1.0;
                _limitsValid = true;
                TracesChanged = false;
                return;
            }

            // calculate local engr units
            _ampUnit_local = QUAVIREX.Common.Helpers.NormalizeUnits(TraceDataSets, AmpDisplayUnit.DefUnit);
            _ampUnit_current = _ampUnit_local;

            double minAmp = double.MaxValue, maxAmp = double.MinValue;
            for (int i = 0; i < TraceDataSets.Length; ++i)
            {
                ScaledDataSetF data = TraceDataSets[i] as ScaledDataSetF;
                if (data != null)
                {
                    if (data.Minimum < minAmp) minAmp = data.Minimum;
                    if (data.Maximum > maxAmp) maxAmp = data.Maximum;
                }
            }

            // For example, a minimum of −2.5 and a maximum of 1.8 give a magnitude of 2.5.
            _valAmp_local = Math.Max(Math.Abs(minAmp), Math.Abs(maxAmp));

            // adjust wfrms if already autoscaled and changes were made
            if (_useExternalLimits)
            {
                if (_ampUnit_extern != _ampUnit_current)
                {
                    foreach (ScaledDataSet data in TraceDataSets)
                        ((ScaledDataSetF)data).DispUnit = _ampUnit_extern;
                    _ampUnit_current = _ampUnit_extern;
                }
            }
            else
            {
                if (_ampUnit_local != _ampUnit_current)
                {
                    foreach (ScaledDataSet data in TraceDataSets)
                        ((ScaledDataSetF)data).DispUnit = _ampUnit_local;
                    _ampUnit_current = _ampUnit_local;
                }
            }

            // The extremes are measured again because a display-unit change above changes the
            // values' scale.
            minAmp = double.MaxValue; maxAmp = double.MinValue;
            for (int i = 0; i < TraceDataSets.Length; ++i)
            {
                ScaledDataSetF data = TraceDataSets[i] as ScaledDataSetF;
                if (data != null)
                {
                    if (data.Minimum < minAmp) minAmp = data.Minimum;
                    if (data.Maximum > maxAmp) maxAmp = data.Maximum;
                }
            }

            // Get the current autoscaled limits
            object min, max;
            DateTime? set;

            // A user-set Y scale overrides the data extent with ±|max|, so user zoom survives the
            // redraw.
            plot.YAxis.GetUserScale(out min, out max, out set);
            if (set != null)
            {
                maxAmp = Math.Abs(DrawingMath.ToDouble(max));
                minAmp = -maxAmp;
            }

            _valAmp_curr = Math.Max(Math.Abs(minAmp), Math.Abs(maxAmp));

            _limitsValid = true;
            TracesChanged = false;
        }

        /// <summary>
        /// Rescales and relabels, then walks the trace sets in X/Y pairs. Each pair becomes one
        /// Data2Num carrying the RPM, limited to the current revolution block or the spectrum
        /// window. It is updated in place if a set with its X name exists, or added otherwise.
        /// Finally it refreshes the text overlays, adds the tracker once, and rebuilds the range.
        /// </summary>
        protected override void DisplayTraces(bool isSetData = false)
        {
            ScaleTraces();

            UpdateOrbitUnitLabels(plot, _roi);

            string[] info = { _PAD, _PAD };

            for (int index = 0; index < TraceDataSets.Length; index += 2)
            {
                ScaledDataSetF dataX = TraceDataSets[index] as ScaledDataSetF;
                ScaledDataSetF dataY = TraceDataSets[index + 1] as ScaledDataSetF;

                if (dataX != null && dataY != null)
                {
                    // Copy data into a Data2Num for charting
                    Data2Num data = new Data2Num();
                    data.Populate(dataX.NumPoints, dataX.Values, dataY.Values, 0);
                    if (_roi != null && _roi.CalculationContainer != null)
                    {
                        data.RPM = _roi.CalculationContainer.RPM;
                    }

                    if (_revLimits.LimitRevs && _roi.CalculationContainer != null && _roi.CalculationContainer.RPM > 0)
                    {
                        if (!_revLimits.HaveRevBlocks) DefineRevBlocks(_roi.CalculationContainer.RPM, data.Points);

                        // Block window: with 250 samples per block and Block 2, points 500 to 750
                        // are valid. The end is clamped to one below the data length, or the
                        // spectrum end, so the last block cannot overrun.
                        int startPt = (int)Math.Round(_revLimits.Block * _revLimits.SampPerBlock);
                        int endPt = (int)Math.Round((_revLimits.Block + 1) * _revLimits.SampPerBlock);
                        int lim = _limitToSpec && _pltMgr.AcquisitionType != enAcquisitionType.Compression ? (int)Math.Round(_roi.CalculationContainer.SpecEnd / _deltaTime) : data.Points;
                        if (endPt >= lim) endPt = lim - 1;
                        data.SetValidPoints(startPt, endPt);

                        if (index == 0)
                        {
                            // Only the first pair sets the range text: Block 2 with Limit 5 gives
                            // "10.00 - 15.00".
                            info = new string[] {"Revs:",
                                                _PAD + (_revLimits.Block * _revLimits.Limit).ToString("f2") + " - " + ((_revLimits.Block + 1) * _revLimits.Limit).ToString("f2")};
                        }
                    }
                    else if (_limitToSpec && _pltMgr.AcquisitionType != enAcquisitionType.Compression && _roi.CalculationContainer != null)
                    {
                        // Spectrum window in samples: SpecStart 0.2 s and _deltaTime 0.001 give
                        // start point 200.
                        int startPt = (int)Math.Round(_roi.CalculationContainer.SpecStart / _deltaTime);
                        int endPt = (int)Math.Round(_roi.CalculationContainer.SpecEnd / _deltaTime);
                        data.SetValidPoints(startPt, endPt);
                        if (index == 0)
                        {
                            info = new string[] {_PAD, _PAD};
                        }
                    }

                    // Sets are matched by their X name, so redrawing the same trace replaces its
                    // data instead of adding a copy.
                    int set = plot.LocateDataSet(dataX.Name);
                    if (set >= 0)
                        {
                            plot.ForceRescale();
                            plot.UpdateData(set, data);
                    }
                    else
                    {
                        // initialize the chart and draw data
                        if (index == 0)
                        {
                            // The first pair replaces the plot's data with SetData; later pairs
                            // (overlays) are added after it.
                            plot.SetData(data, null, dataX.Name, dataX.Name2, 
                                        dataX.IdColor, false);
                        }
                        else
                        {
                            plot.AddData(data, null, dataX.Name, dataX.Name2, 
                                        dataX.IdColor, false, false);
                        }
 
                    }
                }
            }

            // Outside revolution-block mode the "revs" overlay gets padded blank lines.
            plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "revs", 2, info);

            if (_errorCount > 0)
            {
                // For example, 3 errors at 1.24 % read "3 (1.2%)".
                info = new string[] {"Errors:", _PAD + _errorCount.ToString() + " (" + _errorPercent.ToString("0.0") + "%)"};
            }
            else
            {
                info = new string[] { _PAD, _PAD };
            }
            plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "errors", 2, info);

            // add a tracker if needed
            CrosshairOverlay ovr = (CrosshairOverlay)plot.GetActiveOverlay("tracker");
            // The tracker crosshair is created once, hidden, with lines half the plot width minus
            // 5 long; DoFrameIndexUpdate makes it visible.
            if (ovr == null)
            {
                ovr = new CrosshairOverlay("tracker", 0);
                ovr.CrosshairColor = QuavirexPlotSetup.ColorPlaybackMarker;
                ovr.FlagType = PlotCursorFlagType.Circle_Filled;
                ovr.FlagSize = 10.0f;
                ovr.HorizontalLineLength = plot.Width / 2 - 5;
                ovr.VerticalLineLength = plot.Width / 2 - 5;
                ovr.Visible = false;
                plot.AddActiveOverlay(ovr);
            }
            AdjustRange();
        }

        /// <summary>
        /// Resets both axes' ranges and includes ±_valAmp_curr on each, so the orbit is centred on
        /// zero with equal axes. It then applies the user, automatic or external scale and rebuilds
        /// the export bitmap.
        /// </summary>
        protected override void AdjustRange()
        {
            plot.XAxis.TrueRange(false);
            plot.YAxis.TrueRange(false);

            plot.XAxis.IncludeInRange(_valAmp_curr, false);
            plot.XAxis.IncludeInRange(-_valAmp_curr, true);
            plot.YAxis.IncludeInRange(_valAmp_curr, false);
            plot.YAxis.IncludeInRange(-_valAmp_curr, true);

            OnResetScale();
            InitExportBitmap();
        }

        /// <summary>
        /// Loads new results: sets the sample time (framerate 500 gives 0.002 s) and picks the
        /// waveform pair for the orientation. It stores the offset (100 gives a start time of 0.2
        /// s) and the error figures, then either shows the no-data label or scales and draws the
        /// traces.
        /// </summary>
        public void SetData(bool uncalc, int ofsWfrm, double framerate, int errorCount, double errorPercent)
        {
            TracesChanged = true;
            // A new data set may differ in length or rate, so revolution blocks must be
            // recomputed.
            _revLimits.HaveRevBlocks = false;

            _deltaTime = 1.0 / framerate;
            
            if (_roi.CalculationContainer != null)
            {
                switch (_axisOrientation)
                {
                    case enDirectionCombination.XY:
                        _arWfrmX_original = _roi.CalculationContainer.WfrmX;
                        _arWfrmY_original = _roi.CalculationContainer.WfrmY;
                        break;
                    case enDirectionCombination.XZ:
                        _arWfrmX_original = _roi.CalculationContainer.WfrmX;
                        _arWfrmY_original = _roi.CalculationContainer.WfrmZ;
                        break;
                    case enDirectionCombination.YX:
                        _arWfrmX_original = _roi.CalculationContainer.WfrmY;
                        _arWfrmY_original = _roi.CalculationContainer.WfrmX;
                        break;
                    case enDirectionCombination.YZ:
                        _arWfrmX_original = _roi.CalculationContainer.WfrmY;
                        _arWfrmY_original = _roi.CalculationContainer.WfrmZ;
                        break;
                    case enDirectionCombination.ZX:
                        _arWfrmX_original = _roi.CalculationContainer.WfrmZ;
                        _arWfrmY_original = _roi.CalculationContainer.WfrmX;
                        break;
                    case enDirectionCombination.ZY:
                        _arWfrmX_original = _roi.CalculationContainer.WfrmZ;
                        _arWfrmY_original = _roi.CalculationContainer.WfrmY;
                        break;
                }
            }
            
            _offset = ofsWfrm;
            _baseTime = _offset * _deltaTime;
            _firstTime = _offset * _deltaTime;
            _nDataPoints = 0;

            _errorCount = errorCount;
            _errorPercent = errorPercent;

            // With no container or a missing waveform the label shows. It stays blank for an
            // uncalculated ROI and shows NoDataMessage otherwise. _dataDisplayed is false, so
            // RefreshData does nothing until new data arrives.
            if (_roi.CalculationContainer == null || _arWfrmX_original == null || _arWfrmY_original == null)
            {
                if (uncalc)
                    labelNoData.Text = string.Empty;
                else
                    labelNoData.Text = NoDataMessage;

                labelNoData.Visible = true;
                _dataDisplayed = false;
            }
            else
            {
                // Bounds the sample indices accepted from synced cursors.
                _nDataPoints = _arWfrmX_original.Length;
                _arWfrmX_display = _roi.CalculationContainer.ScaleWfrmForDisplay(_arWfrmX_original, MainTag + "X", GetRoiName(), _roi.LineColor);
                _arWfrmY_display = _roi.CalculationContainer.ScaleWfrmForDisplay(_arWfrmY_original, MainTag + "Y", GetRoiName(), _roi.LineColor);
                labelNoData.Visible = false;
                // _dataDisplayed is set only after the first draw, so RefreshData calls made
                // during DisplayTraces return early.
                DisplayTraces(true);
                _dataDisplayed = true;
            }
            // Reapplies the overlays recorded in the plot details after the main traces are in
            // place.
            RefreshOverlaysFromDetails();
        }

        /// <summary>
        /// Passes the request to the export delegate: the SinglePlot tag exports this plot, and any
        /// other tag asks for all orbit plots. Nothing happens without a delegate.
        /// </summary>
        void OnExportOrbit(object obj, EventArgs args)
        {
            if (_eod != null)
            {
                enExportDataRequestType type;
                if ((enExportDataRequestType)((ToolStripMenuItem)obj).Tag == enExportDataRequestType.SinglePlot)
                {
                    type = enExportDataRequestType.SinglePlot;
                }
                else
                {
                    type = enExportDataRequestType.AllPlots;
                }
                _eod(this, type);
            }
        }
        protected override string NoDataMessage
        {
            get
            {
                return "Unable to calculate displacement for both X and Y directions.";
            }
        }
        /// <summary>
        /// Largest display amplitude among the overlays. It returns false, with maxAmp at
        /// float.MinValue, when there are none.
        /// </summary>
        protected override bool OverlaysMaxAmpl(out float maxAmp)
        {
            maxAmp = float.MinValue;
            if (OverlayCount <= 0) return false;

            for (int i = 0; i < OverlayCount; ++i)
            {
                OrbitOverlayTrace ovr = GetOverlay(i) as OrbitOverlayTrace;
                if (ovr.MaxAmpDisplay > maxAmp)
                    maxAmp = ovr.MaxAmpDisplay;
            }
            return true;
        }

        public enDirectionCombination AxisOrientation
        {
            get
            {
                return _axisOrientation;
            }
        }

        public override string GetPlotOrientation()
        {
            return GetOrbitUnitLabel(_axisOrientation);
        }

        /// <summary>
        /// Packs the display-scaled waveforms, timing and labels for export. It returns null
        /// without a container or display data. The label is the line colour name plus " ROI", the
        /// ROI name when there is one, and the orientation, for example "Red ROI - X vs Y".
        /// </summary>
        public ExportContainer_Orbit GetExportData()
        {
            if (_roi.CalculationContainer == null) return null;

            string roiInfo = _roi.LineColor.Name + " ROI";
            string strRoiName = GetRoiName();
            if (strRoiName.Length > 0)
                roiInfo += " " + strRoiName;

            roiInfo += " - " + GetOrbitUnitLabel(_axisOrientation);

            string strAmplitudeUnits = _roi.CalculationContainer.WfrmAmplUnitString(false, _ampUnit_current);

            if (_arWfrmX_display == null || _arWfrmY_display == null) return null;

            return new ExportContainer_Orbit(_pltMgr, _defFreqUnits, (float)_roi.Distance, _roi.DistanceUnit.ToString(), _arWfrmX_display.Values,
                        _arWfrmY_display.Values, _deltaTime, _firstTime, _axisOrientation, strAmplitudeUnits, roiInfo, _isHistoricalPlot);
        }

        /// <summary>
        /// Unsubscribes from the ROI events; a new delegate for the same handler and target removes
        /// the one added in the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing && _roi != null)
            {
                _roi.DataChanged -= new Roi.DataChangedHandler(_roi_DataChanged);
                _roi.UnitsChanged -= new Roi.UnitsChangedHandler(_roi_UnitsChanged);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the component container that Dispose releases, and sets font-based auto scaling.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
