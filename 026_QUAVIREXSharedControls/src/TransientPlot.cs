/*
 * Shows one ROI's transient waveform as a detail trace and a smoothed trace on a time axis,
 * together with optional overlay traces from other plots, a playback tracker, and right-pane
 * readouts for Max Pk-Pk and exception counts. SetData keeps the original arrays, scales them
 * through the ROI's CalculationContainer, derives a DC-restored variant of each, and picks one
 * pair according to the DC Adjust flag; RefreshData and the DC_Adjust setter make that choice
 * again later. DisplayTraces then runs ScaleTraces to get amplitude and time limits, pushes each
 * scaled set from TraceDataSets into the plot, refreshes the readouts and ends in AdjustRange and
 * the axis-scaling helpers. Traces are kept in detail/smooth pairs, and both the legend pairing
 * and the cursor text rely on that. Settings are written back to the ROI through
 * UpdatePlotDetails, which does nothing while the constructor is accumulating details.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraCharts;

using QUAVIREX.Common;
using DA = QUAVIREX.Common.DrawingAssist;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Transient plot control built on BasePlot; it owns the scaled display copies of one
    /// detail/smooth waveform pair and chooses between their DC-removed and DC-restored forms.
    /// </summary>
    public class TransientPlot : BasePlot
    {
        /// <summary>
        /// Export callback from the constructor; OnExportTransient calls it only when it is not
        /// null and passes the request type taken from the menu item.
        /// </summary>
        private ExportTransientDelegate _etd;
        /// <summary>
        /// The Transient waveform for which this Control is to display traces, original data
        /// </summary>
        private float[] _arWfrm_original;
        /// <summary>
        /// The smooth wfrm version of the Transient waveform for which this Control is to display traces, original data
        /// </summary>
        private float[] _arWfrmSmooth_original;

        /// <summary>
        /// Scaled display sets: the noDC pair comes straight from ScaleTransientWfrmForDisplay, and
        /// the DC pair is built from it with RestoreDcOffset.
        /// </summary>
        private ScaledDataSetF _arWfrm_display_noDC;
        private ScaledDataSetF _arWfrmSmooth_display_noDC;
        private ScaledDataSetF _arWfrm_display_DC;
        private ScaledDataSetF _arWfrmSmooth_display_DC;
        /// <summary>
        /// The pair actually plotted and exported; it always refers to one of the two pairs above,
        /// as selected by _dcAdjust.
        /// </summary>
        private ScaledDataSetF _arWfrm_display;
        private ScaledDataSetF _arWfrmSmooth_display;

        /// <summary>
        /// Local limits come from the first pass of ScaleTraces, in the units chosen by
        /// NormalizeUnits, and GetLimits_Local reports them.
        /// </summary>
        private double _minValAmp_local;
        private double _maxValAmp_local;
        /// <summary>
        /// Current limits come from the second pass, after any unit change, and user axis scales
        /// can override them; AdjustRange uses them.
        /// </summary>
        private double _minValAmp_curr;
        private double _maxValAmp_curr;
        private double _minValTime_local;
        private double _maxValTime_local;
        private double _minValTime_curr;
        private double _maxValTime_curr;
        /// <summary>
        /// Set false at the start of ScaleTraces and true at its end, so GetLimits_Local reports
        /// whether the last scaling completed.
        /// </summary>
        private bool _limitsValid;

        /// <summary>
        /// True selects the noDC pair for display; SetData resets it on every call according to the
        /// acquisition type.
        /// </summary>
        private bool _dcAdjust = true;
        /// <summary>
        /// Seconds per sample, 1 / framerate, used to turn sample offsets into time values, e.g. 50
        /// frames per second gives 0.02.
        /// </summary>
        private double _deltaTime;
        private int _errorCount;                // did planning come up with critical error (i.e. the trace is to be empty because of an error)
        private double _errorPercent;           // percent of errors in this waveform

        /// <summary>
        /// Span synchronisation delegates, stored here from the constructor arguments.
        /// </summary>
        private SynchronizeExportSpanDelegate _sesd;
        private SynchronizeAmplificationSpanDelegate _sasd;

        private bool _cursorHidden = true;      // is the cursor info hidden
        // overlays used for insert of standard info
        private MeasurementOverlay _ovlyMaxPkPk;
        private MeasurementOverlay _ovlyErr;

        private int _offset;                    // from the plotted arWfrm, copied for other uses
        private int _numPts;                    // from the plotted arWfrm, copied for other uses

        // indicates how many lines the cursor text is using
        private int _cursorLines;

        /// <summary>
        /// Designer container created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Wires the control to its ROI and configures the plot; most arguments go straight to
        /// BasePlot, and the export and synchronisation delegates are kept here.
        /// </summary>
        public TransientPlot(IPlotManager pltMgr, Roi roi, ImageProvider imageProvider, PlotExpandedDelegate ped, SetupOptionsRequestedDelegate sord, UpdateScalingDelegate usd, enDirection direction, ExportTransientDelegate etd, SaveCompositePlotImageDelegate scpid, SynchronizeExportSpanDelegate sesd, SynchronizeAmplificationSpanDelegate sasd, LocatePlotDelegate lpd, QUAVIREX.Common.enFreqUnits defFreqUnits, bool showLegend)
            : base(pltMgr, roi, imageProvider, ped, sord, usd, PlotType.Transient, direction, scpid, lpd, defFreqUnits, showLegend)
        {
            InitializeComponent();

            // Enables the playback crosshair that DisplayTraces creates and DoFrameIndexUpdate
            // moves.
            _hasTracker = true;

            // UpdatePlotDetails returns early while _accumDetails is above zero, so the setup
            // between this call and the matching AccumulateDetails(false) does not write plot
            // details back to the ROI.
            AccumulateDetails(true);

            _roi.DataChanged += new Roi.DataChangedHandler(_roi_DataChanged);
            _roi.UnitsChanged += new Roi.UnitsChangedHandler(_roi_UnitsChanged);
            _etd = etd;
            _sesd = sesd;
            _sasd = sasd;

            // The BeginUpdate/EndUpdate pair batches all plot setup until EndUpdate below.
            plot.BeginUpdate();

            QuavirexPlotSetup.SetupTransientPlot(plot, _roi);
            plot.CursorMode = PlotCursorMode.Differential;

            // The plot calls AxisAutoscaleHandler when it autoscales an axis, so external limits
            // and user scales are handled here rather than by the plot's default.
            plot.AxisAutoscaleOverride = AxisAutoscaleHandler;

            // Each legend entry covers two data sets, the detail trace and its smoothed trace, in
            // the order TraceDataSets builds them; the cursor text rounds the legend index down to
            // an even number for the same reason.
            plot.DataSetsPerLegendItem = 2;
            panelWarn.Visible = false;

            _ovlyMaxPkPk = new MeasurementOverlay("maxPkPk");
            string[] ovlyText = { "Max Pk-Pk:", " " };
            // Two lines are reserved up front; DisplayTraces later replaces the blank second line
            // with the Pk-Pk value.
            _ovlyMaxPkPk.SetText(2, ovlyText);          // have to set max lines for starters
            _ovlyMaxPkPk.TextAlignment = StringAlignment.Near;
            _ovlyMaxPkPk.SizingString = "Max Pk-Pk:X";
            plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlyMaxPkPk);

            _ovlyErr = new MeasurementOverlay("exceptions");
            // Both lines start as padding; the exceptions overlay stays hidden until DisplayTraces
            // finds a non-zero error count.
            ovlyText = new string[] { _PAD, _PAD };
            _ovlyErr.SetText(2, ovlyText);          // have to set max lines for starters
            _ovlyErr.TextAlignment = StringAlignment.Near;
            _ovlyErr.SizingString = "Exceptions:X";
            _ovlyErr.TextColor = Color.Red;
            _ovlyErr.Hidden = true;
            plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlyErr);

            plot.EndUpdate();

            // Makes the cursor text show the difference between cursor and reference along the
            // time axis as a frequency, 1 / |Δt|, in OvlyCursorNotificationCatcher.
            _diffAmpToFreq = true;          // enable this option for the Transient Plot

            // Ends the accumulation bracket opened above, so later changes reach UpdatePlotDetails
            // again.
            AccumulateDetails(false);
        }
        /// <summary>
        /// Writes orientation, time display, external limit settings, legend visibility and the DC
        /// Adjust flag into the ROI's PlotDetails so they persist with the ROI.
        /// </summary>
        protected override void UpdatePlotDetails()
        {
            if (_accumDetails > 0)
                return;

            // The cast requires the X axis to be a TimeAxis; any other axis type would throw
            // InvalidCastException here.
            _roi.PlotDetails.SetTransientDetails(Orientation,
                                                 ((TimeAxis)plot.XAxis).TimeDisplay,
                                                 _useExternalLimits,
                                                 _minAmp_extern,
                                                 _maxAmp_extern,
                                                 _ampUnit_extern,
                                                 _showLegend,
                                                 _dcAdjust,
                                                 true);
        }

        /// <summary>
        /// Builds the right-click menu in groups separated by "-" items: playback position,
        /// difference plots, export, DC Adjust, and then the base items.
        /// </summary>
        protected override void FormContextMenu(QuavirexPlot.PlotClickType type, PointF pt, ref ContextMenuStrip menu)
        {
            // should we deal with the playback Option
            int set, channel, pos;
            float amp;
            // The playback item is offered only when the plot currently has a cursor, since its
            // handler reads that cursor again.
            if (plot.GetCursor(out set, out channel, out pos, out amp))
            {
                ToolStripMenuItem tsmiUpdatePlayback = new ToolStripMenuItem("Update Playback Position", null, this.OnUpdatePlaybackPosition);
                menu.Items.Add(tsmiUpdatePlayback);
                menu.Items.Add("-");
            }

            // Difference plots need exactly one overlay trace to compare against this ROI.
            if (this.OverlayCount == 1)
            {
                ToolStripMenuItem tsmi1 = new ToolStripMenuItem("Difference Plot");
                ToolStripMenuItem tsmiSub1;
                // Direction-based differences only make sense when the overlay shows the same
                // direction as this plot; the XY items are offered for any direction.
                if (this.GetOverlay(0).SourceDirection == _direction)
                {
                    ToolStripMenuItem tsmiRelDir = new ToolStripMenuItem("Relative " + DirectionString(_direction), null, this.OnDiffRelDir);
                    tsmiRelDir.Enabled = true;
                    tsmi1.DropDownItems.Add(tsmiRelDir);

                    ToolStripMenuItem tsmiAbsDir = new ToolStripMenuItem("Absolute " + DirectionString(_direction), null, this.OnDiffAbsDir);
                    tsmiAbsDir.Enabled = true;
                    tsmi1.DropDownItems.Add(tsmiAbsDir);
                }
                tsmiSub1 = new ToolStripMenuItem("Relative XY", null, this.OnDiffRelVec);
                tsmiSub1.Enabled = true;
                tsmi1.DropDownItems.Add(tsmiSub1);

                tsmiSub1 = new ToolStripMenuItem("Absolute XY", null, this.OnDiffAbsVec);
                tsmiSub1.Enabled = true;
                tsmi1.DropDownItems.Add(tsmiSub1);

                menu.Items.Add(tsmi1);
                menu.Items.Add("-");
            }

            // Export needs a current recording; the menu item's Tag carries the request type that
            // OnExportTransient reads back.
            if (_pltMgr.CurrentRecording != null)
            {
                ToolStripMenuItem Export = new ToolStripMenuItem("Export Transient Detail Data");

                ToolStripMenuItem ExportCurrent = new ToolStripMenuItem("Current Plot", null, OnExportTransient);
                ExportCurrent.Tag = enExportDataRequestType.SinglePlot;
                Export.DropDownItems.Add(ExportCurrent);

                ToolStripMenuItem ExportAll = new ToolStripMenuItem("All Transient Detail Plots", null, OnExportTransient);
                ExportAll.Tag = enExportDataRequestType.AllPlots;
                Export.DropDownItems.Add(ExportAll);

                menu.Items.Add(Export);
            }
            menu.Items.Add("-");

            // Checked state mirrors _dcAdjust; clicking the item toggles it through the DC_Adjust
            // property.
            ToolStripMenuItem tsmiDC = new ToolStripMenuItem("DC Adjust", null, this.OnDcAdjust);
            tsmiDC.Checked = _dcAdjust;
            menu.Items.Add(tsmiDC);
            menu.Items.Add("-");

            AddBaseContextMenuItems(type, ref menu);
        }

        /// <summary>
        /// Computes this ROI minus the overlay's ROI in this plot's direction, relative form, and
        /// shows the result in a modal popup together with failure statistics.
        /// </summary>
        private void OnDiffRelDir(object sender, EventArgs e)
        {
            // Rechecks the same conditions the menu used, so the handler does nothing if the
            // overlays changed in the meantime.
            if (this.OverlayCount != 1)
                return;

            TransientOverlayTrace ovly = (TransientOverlayTrace)this.GetOverlay(0);
            if (ovly.SourceDirection != this._direction)
                return;

            ScaledDataSetF rsDif;
            bool[] failFlags;
            int offset;
            // On success, returns the difference set, one failure flag per sample and the sample
            // offset of the result.
            if (RoiDifferenceCalcs.DifferenceRelativeDirection(_roi, ovly.SourceRoi, this._direction,
                                                                out rsDif, out failFlags, out offset))
            {
                // Counts failed samples, e.g. 5 true flags out of 200 gives pFails = 100 * 5 / 200
                // = 2.5; the division is in double, so an empty flag array yields NaN instead of
                // throwing.
                int nFails = 0;
                for (int i = 0; i < failFlags.Length; i++)
                    if (failFlags[i])
                        nFails++;
                double pFails = 100.0 * nFails / failFlags.Length;

                // GetExportData can return null when no display data exists; the popup receives
                // whatever it returns.
                RoiDifferencePlotPopup popup = new RoiDifferencePlotPopup(GetExportData(),
                                                                          _pltMgr, _roi);

                popup.SetData(rsDif,
                              offset,
                              _direction,
                              ovly.SourceRoi,
                              ovly.SourceDirection,
                              _direction,
                              false,
                              _roi.CalculationContainer.RPM,
                              false,
                              nFails,
                              pFails);

                popup.ShowDialog(this);
                return;
            }

            System.Windows.Forms.MessageBox.Show("Unable to compute relative " + DirectionString(_direction) + " difference",
                                                 "Plot Not Available", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
        /// <summary>
        /// Same as OnDiffRelDir, but uses the absolute direction difference, which also takes the
        /// plot manager, and passes true as the seventh SetData argument.
        /// </summary>
        private void OnDiffAbsDir(object sender, EventArgs e)
        {
            if (this.OverlayCount != 1)
                return;

            TransientOverlayTrace ovly = (TransientOverlayTrace)this.GetOverlay(0);
            if (ovly.SourceDirection != this._direction)
                return;

            ScaledDataSetF rsDif;
            bool[] failFlags;
            int offset;
            // A false result falls through to the error message box below.
            if (RoiDifferenceCalcs.DifferenceAbsoluteDirection(_pltMgr,
                                                                _roi, ovly.SourceRoi,
                                                                _direction,
                                                                out rsDif, out failFlags, out offset))
            {
                int nFails = 0;
                for (int i = 0; i < failFlags.Length; i++)
                    if (failFlags[i])
                        nFails++;
                double pFails = 100.0 * nFails / failFlags.Length;

                RoiDifferencePlotPopup popup = new RoiDifferencePlotPopup(GetExportData(),
                                                                          _pltMgr, _roi);

                popup.SetData(rsDif,
                              offset,
                              _direction,
                              ovly.SourceRoi,
                              ovly.SourceDirection,
                              _direction,
                              true,
                              _roi.CalculationContainer.RPM,
                              false,
                              nFails,
                              pFails);

                popup.ShowDialog(this);
                return;
            }

            System.Windows.Forms.MessageBox.Show("Unable to compute absolute " + DirectionString(_direction) + " difference",
                                                 "Plot Not Available", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
        /// <summary>
        /// Relative XY vector difference against the single overlay; unlike the direction versions
        /// it accepts an overlay with any source direction.
        /// </summary>
        private void OnDiffRelVec(object sender, EventArgs e)
        {
            if (this.OverlayCount != 1)
                return;

            TransientOverlayTrace ovly = (TransientOverlayTrace)this.GetOverlay(0);

            ScaledDataSetF rsDif;
            bool[] failFlags;
            int offset;
            // The XY combination is fixed here, and the popup is told the result direction is X_Y.
            if (RoiDifferenceCalcs.DifferenceRelativeVector(_roi, ovly.SourceRoi,
                                                            enDirectionCombination.XY,
                                                            out rsDif, out failFlags, out offset))
            {
                int nFails = 0;
                for (int i = 0; i < failFlags.Length; i++)
                    if (failFlags[i])
                        nFails++;
                double pFails = 100.0 * nFails / failFlags.Length;

                RoiDifferencePlotPopup popup = new RoiDifferencePlotPopup(GetExportData(),
                                                                          _pltMgr, _roi);

                // The offset from the difference calculation is passed on, so the popup can place
                // the result on the sample axis.
                popup.SetData(rsDif, offset,
                              _direction,
                              ovly.SourceRoi,
                              ovly.SourceDirection,
                              enDirection.X_Y,
                              false,
                              _roi.CalculationContainer.RPM,
                              false,
                              nFails,
                              pFails);

                popup.ShowDialog(this);
                return;
            }

            System.Windows.Forms.MessageBox.Show("Unable to compute relative XY difference",
                                                 "Plot Not Available", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
        /// <summary>
        /// Absolute XY vector difference; otherwise it matches OnDiffRelVec and passes true as the
        /// seventh SetData argument.
        /// </summary>
        private void OnDiffAbsVec(object sender, EventArgs e)
        {
            if (this.OverlayCount != 1)
                return;

            TransientOverlayTrace ovly = (TransientOverlayTrace)this.GetOverlay(0);

            ScaledDataSetF rsDif;
            bool[] failFlags;
            int offset;
            if (RoiDifferenceCalcs.DifferenceAbsoluteVector(_pltMgr,
                                                            _roi, ovly.SourceRoi,
                                                            enDirectionCombination.XY,
                                                            out rsDif, out failFlags, out offset))
            {
                int nFails = 0;
                for (int i = 0; i < failFlags.Length; i++)
                    if (failFlags[i])
                        nFails++;
                double pFails = 100.0 * nFails / failFlags.Length;

                RoiDifferencePlotPopup popup = new RoiDifferencePlotPopup(GetExportData(),
                                                                          _pltMgr, _roi);

                popup.SetData(rsDif,
                              offset,
                              _direction,
                              ovly.SourceRoi,
                              ovly.SourceDirection,
                              enDirection.X_Y,
                              true,
                              _roi.CalculationContainer.RPM,
                              false,
                              nFails,
                              pFails);

                popup.ShowDialog(this);
                return;
            }

            System.Windows.Forms.MessageBox.Show("Unable to compute absolute XY difference",
                                                 "Plot Not Available", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        /// <summary>
        /// Lets the base class handle keys first; plus and minus then zoom only the amplitude axis,
        /// and only if the base left the key unhandled.
        /// </summary>
        protected override void Plot_KeyDown(object sender, KeyEventArgs e)
        {
            base.Plot_KeyDown(sender, e);

            if (!e.Handled)
            {
                if (e.KeyCode == Keys.Oemplus)
                {
                    plot.YAxis.ZoomIn();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.OemMinus)
                {
                    plot.YAxis.ZoomOut();
                    e.Handled = true;
                }
            }
        }

        //----------------------------------------------------------
        // update from playback
        //----------------------------------------------------------

        public override void DoFrameIndexUpdate(object sender, uint index)
        {
            // Moves the playback tracker to the frame with the given recording index; nothing is
            // done for a hidden, handle-less or disposed control.
            if (!Visible || !IsHandleCreated || IsDisposed)
                return;

            bool visible = false;
            Data data = null;

            // Frame indexes count from the start of the recording while the plotted points start
            // at _offset, e.g. index 1250 with _offset 1000 gives point 250, and it is visible
            // only if it is below the first data set's point count.
            int idx = (int)index - _offset;
            if (idx >= 0 && plot != null && plot.DataSets > 0)
            {
                data = plot.GetData(0);
                if (idx < data.Points)
                    visible = true;
            }

            // The tracker is hidden whenever the frame falls outside the first data set, including
            // negative idx.
            CrosshairOverlay ovly = (CrosshairOverlay)plot.GetActiveOverlay("tracker");
            if (visible && ovly != null)
            {
                // GetPoint returns values in plot scale; both are unscaled so the crosshair gets
                // data coordinates.
                object[] ptUnscaled = data.GetPoint(idx);
                object xComp = plot.XAxis.UnscaleValue(ptUnscaled[0]);
                object yComp = plot.YAxis.UnscaleValue(ptUnscaled[1]);
                ptUnscaled[0] = xComp;
                ptUnscaled[1] = yComp;

                if (!ovly.Visible)
                    ovly.Visible = true;

                // update the overlay if visible
                ovly.SetCrosshairCoordinate(ptUnscaled);
            }
            else if (ovly != null)
                ovly.Visible = false;

            // need to try to invalidate / redraw the plot from within playback manager
            // in order to asynchronously update the plot bitmap in the datarenderer
            // we can't invalidate the render, it doesn't have a parent container.
            // refreshing from the manager does not appear to be in the queue yet
            if (Visible && IsHandleCreated && !IsDisposed)
            {
                // Invoke marshals the synchronous repaint onto the UI thread; an exception from it
                // is only written to the trace output, so playback is not interrupted.
                try
                {
                    Invoke(new Action(() =>
                    {
                        Update();
                    }));
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// Sends the cursor position back to playback, adding _offset to the cursor's channel value
        /// to undo the shift applied in DoFrameIndexUpdate.
        /// </summary>
        private void OnUpdatePlaybackPosition(object sender, EventArgs e)
        {
            int set, channel, pos;
            float amp;
            if (plot.GetCursor(out set, out channel, out pos, out amp))
            {
                // The null second argument is passed through to NotifyPointSyncRequest unchanged.
                this.NotifyPointSyncRequest(channel + _offset, null);
            }
        }

        /// <summary>
        /// Starts dragging this plot's data when the left button is held with no modifier or with
        /// Ctrl and the pointer has left the drag box; nothing starts while the plot itself reports
        /// an active drag.
        /// </summary>
        protected override void Plot_MouseMove(object sender, MouseEventArgs e)
        {
            if (!plot.DragActive)
            {
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    if (Control.ModifierKeys == Keys.None || (Control.ModifierKeys & Keys.Control) == Keys.Control)
                    {
                        // An empty drag box means no mouse-down position was recorded, so no drag
                        // starts.
                        if (_dragBoxFromMouseDown != Rectangle.Empty && (!_dragBoxFromMouseDown.Contains(e.X, e.Y)))
                        {
                            // Proceed with the drag and drop.
                            DragDropEffects dropEffect = DragDropEffects.Move;
                            // The container carries the original, unscaled arrays together with
                            // _offset and _numPts, so the receiving plot can scale them itself;
                            // the plot reference lets the target reject a drop on itself.
                            DataObject dataObj = new DataObject(
                                new TransientDragDropContainer(_roi.Name, _roi.DisplayName, _direction, _arWfrm_original, _arWfrmSmooth_original, _offset, _numPts, plot));
                            plot.DoDragDrop(dataObj, dropEffect);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only TransientDragDropContainer data from another plot; for a drag back onto its
        /// own plot, e.Effect is left as it was.
        /// </summary>
        protected override void Plot_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(TransientDragDropContainer)))
            {
                // Comparing the container's plot with sender detects a drag from this plot onto
                // itself.
                if ((e.Data.GetData(typeof(TransientDragDropContainer)) as TransientDragDropContainer).Plot == sender)
                {
                    // can't drag from current plot to itself
                    return;
                }
            }
            else
            {
                // Any other data format is refused outright.
                e.Effect = DragDropEffects.None;
                return;
            }

            // if we haven't return yet, we've found something that can be Dropped
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Turns a dropped container into an overlay trace; Ctrl adds it to the existing overlays,
        /// a plain drop replaces them.
        /// </summary>
        protected override void Plot_DragDrop(object sender, DragEventArgs e)
        {
            // Ignores drops whose effect was not set to Move or Copy by the drag-over handling.
            if (e.Effect != DragDropEffects.Move && e.Effect != DragDropEffects.Copy)
                return;

            // The key state is read at drop time, so Ctrl released just before the drop counts as
            // a plain drop.
            DragDropKeyState ks = new DragDropKeyState(e.KeyState);

            if (e.Data.GetDataPresent(typeof(TransientDragDropContainer)))
            {
                TransientDragDropContainer ws = e.Data.GetData(typeof(TransientDragDropContainer)) as TransientDragDropContainer;

                if (ws.Plot == sender)         // can't drag from current plot to itself
                    return;

                // The overlay is built against this plot's ROI, so it can be scaled to this plot's
                // destination units.
                TransientOverlayTrace ovly = new TransientOverlayTrace(_roi, ws);

                // if the control button is down, we'll 'add' that new overlay, otherwise, just switch to show that new overlay.
                if (!ks.Ctrl)
                {
                    // A plain drop clears the other overlays only when this trace is not already
                    // plotted; dropping an already shown trace keeps the current overlays.
                    if (plot.LocateDataSet(ovly.Name) < 0)
                        RemoveAllOverlayTraces();
                }

                // Adds the overlay and draws it with this ROI's RPM.
                AddOverlayTrace(ovly);
                DisplayDataOverlay(ovly, _roi.CalculationContainer.RPM);
            }
        }

        /// <summary>
        /// Lazily built list of every data set to plot, in the order detail, smooth, then each
        /// overlay's detail and smooth; DisplayTraces treats index 0 as the set that replaces the
        /// plot's data, and the legend pairing expects this ordering.
        /// </summary>
        protected override QUAVIREX.Common.ScaledDataSet[] TraceDataSets
        {
            get
            {
                // The cached list is rebuilt only when it is null or empty; otherwise it is
                // returned unchanged.
                if (_traceDataSets == null || _traceDataSets.Count <= 0)
                {
                    if (_traceDataSets == null)
                        _traceDataSets = new List<QUAVIREX.Common.ScaledDataSet>();

                    // Null display sets are skipped, so the list can be empty before SetData has
                    // produced data.
                    if (_arWfrm_display != null)
                        _traceDataSets.Add(_arWfrm_display);
                    if (_arWfrmSmooth_display != null)
                        _traceDataSets.Add(_arWfrmSmooth_display);

                    // add any other data traces from overlay
                    for (int i = 0; i < this.OverlayCount; i++)
                    {
                        TransientOverlayTrace ovly = (TransientOverlayTrace)this.GetOverlay(i);
                        // Each overlay is forced to this plot's DC Adjust mode while the list is
                        // built, so all traces in the list use the same mode.
                        ovly.DC_Adjust = _dcAdjust;         // force sync
                        if (ovly.DataDisplay != null)
                            _traceDataSets.Add(ovly.DataDisplay);
                        if (ovly.DataSmoothDisplay != null)
                            _traceDataSets.Add(ovly.DataSmoothDisplay);
                    }
                }
                // Returns a new array on each access; ScaleTraces and DisplayTraces call this
                // repeatedly but share the one cached list.
                return _traceDataSets.ToArray();
            }
        }

        /// <summary>
        /// Reports this plot's own amplitude and time limits for shared scaling; returns false with
        /// zeros, a Temperature unit and null time limits when either display set is missing.
        /// </summary>
        public override bool GetLimits_Local(out double ampMin, out double ampMax, out QUAVIREX.Common.AmpDisplayUnit ampUnit,
                                             out object xMin, out object xMax, out QUAVIREX.Common.AmpDisplayUnit? xUnit)
        {
            // Both sets must exist because ScaleTraces and the limits depend on the full pair.
            if (_arWfrm_display == null || _arWfrmSmooth_display == null)
            {
                ampMin = 0; ampMax = 0;
                ampUnit = AmpDisplayUnit.Temperature;
                xMin = null; xMax = null;
                xUnit = null;
                return false;
            }

            // Rescales only when the traces were marked changed, otherwise the stored local limits
            // are reused.
            if (TracesChanged)
                ScaleTraces();

            ampMin = _minValAmp_local;
            ampMax = _maxValAmp_local;
            ampUnit = _ampUnit_local;
            xMin = _minValTime_local;
            xMax = _maxValTime_local;
            xUnit = null;
            return _limitsValid;
        }

        /// <summary>
        /// Reports user axis scales; every output stays null unless the axis reports a time for its
        /// user scale.
        /// </summary>
        public override void GetUserLimits_Local(out double? ampUMin, out double? ampUMax, out DateTime? ampUSet, out QUAVIREX.Common.AmpDisplayUnit ampUnit,
                                                 out object xUMin, out object xUMax, out DateTime? xUSet, out QUAVIREX.Common.AmpDisplayUnit? xUnit)
        {
            ampUMin = null;
            ampUMax = null;
            object miA, maA;
            plot.YAxis.GetUserScale(out miA, out maA, out ampUSet);
            // A user scale exists only when its time is not null; a null bound inside it leaves
            // that side unset.
            if (ampUSet != null)
            {
                if (miA != null)
                    ampUMin = DrawingMath.ToDouble(miA);
                if (maA != null)
                    ampUMax = DrawingMath.ToDouble(maA);
            }
            ampUnit = _ampUnit_local;

            xUMin = null;
            xUMax = null;
            xUnit = null;
            object miX, maX;
            plot.XAxis.GetUserScale(out miX, out maX, out xUSet);
            // X bounds are passed on as the axis objects themselves, without conversion to double.
            if (xUSet != null)
            {
                // we can't do anything with xUnit
                if (miX != null)
                    xUMin = miX;
                if (maX != null)
                    xUMax = maX;
            }
        }

        //----------------------------------------------------------
        //
        // autoscale support
        // 

        // NOTE: this will make sure the minimum plot is no bigger than the full user range
        //       set using the axis vales.
        //       This shouldn't be needed since the PlotManager's AutoScale keeps all the trace
        //       with min/max at the full user range chosen.
        protected void AxisAutoscaleHandler(Object oSender, PlotAxis axis)
        {
            if (plot.IsDisposed)
                return;

            // With external limits and a type container, clearing is left to the container for the
            // requested axis and nothing else happens here; axis values other than X and Y clear
            // all axes.
            if (_useExternalLimits && _pltTypCntr != null)
            {
                UserLimitAxes ula = UserLimitAxes.All;
                switch (axis)
                {
                    case PlotAxis.X: ula = UserLimitAxes.X; break;
                    case PlotAxis.Y: ula = UserLimitAxes.Y; break;
                }
                _pltTypCntr.ClearUserLimits(ula);
                return;
            }

            // Without a container, the user scale is dropped and the axis falls back to the
            // external fixed range or to autoscale.
            if (axis == PlotAxis.X)
            {
                plot.XAxis.ClearUserScale();
                if (_useExternalLimits)
                {
                    plot.XAxis.SetFixedScale(_minX_extern, _maxX_extern);
                }
                else
                    plot.XAxis.SetAutoScale();
            }
            else if (axis == PlotAxis.Y)
            {
                plot.YAxis.ClearUserScale();
                if (_useExternalLimits)
                {
                    plot.YAxis.SetFixedScale(_minAmp_extern, _maxAmp_extern);
                }
                else
                    plot.YAxis.SetAutoScale();
            }

            // update if axes are dependant on the data in the plot
            UpdatePlotDetails();
        }

        /// <summary>
        /// Applies the widest applicable range: the external limits when they are in use, otherwise
        /// a user scale where one is available, otherwise autoscale.
        /// </summary>
        private void SetAxisFullRange()
        {
            if (_useExternalLimits)
            {
                plot.XAxis.SetFixedScale(_minX_extern, _maxX_extern);
                plot.YAxis.SetFixedScale(_minAmp_extern, _maxAmp_extern);
            }
            else
            {
                // UserScaleAvailable is checked per axis, so one axis can keep a user scale while
                // the other autoscales.
                if (plot.XAxis.UserScaleAvailable)
                    plot.XAxis.SetUserScale();
                else
                    plot.XAxis.SetAutoScale();

                if (plot.YAxis.UserScaleAvailable)
                    plot.YAxis.SetUserScale();
                else
                    plot.YAxis.SetAutoScale();
            }

            // update if axes are dependant on the data in the plot
            UpdatePlotDetails();
        }

        // overriding v. base class, base class calls with only this parameter
        public override void ClearUserLimits(UserLimitAxes axes)
        {
            // Clears the requested user scales, then reapplies the full range through OnResetScale
            // without the context-click path.
            if (axes == UserLimitAxes.X || axes == UserLimitAxes.All)
                plot.XAxis.ClearUserScale();

            if (axes == UserLimitAxes.Y || axes == UserLimitAxes.All)
                plot.YAxis.ClearUserScale();

            // ctxClick false skips the external-container branch, so the call cannot loop back
            // into the container's ClearUserLimits.
            OnResetScale(false, true);
        }

        // overriding v. base class, base class takes no parameters
        protected override void OnResetScale(bool ctxClick = false, bool isExtern = false)
        {
            // Resets both axes to their full range; a context-menu reset with external limits and
            // a container hands clearing to the container instead.
            if (plot.IsDisposed)
                return;

            // Only a context-menu reset clears the user scales; AdjustRange calls this with
            // defaults and therefore keeps any user zoom.
            if (ctxClick)
            {
                if (_useExternalLimits && _pltTypCntr != null)
                {
                    _pltTypCntr.ClearUserLimits(UserLimitAxes.All);
                    return;
                }

                plot.XAxis.ClearUserScale();
                plot.YAxis.ClearUserScale();
            }

            SetAxisFullRange();
        }

        //----------------------------------------------------------

        public void UpdateTransientOptions(bool limitToSpec)
        {
            // Rebuilds the display sets from the stored originals; nothing happens until data has
            // been displayed.
            RefreshData();
        }

        // if anything changes that affects the calculations of the transient wfrm display
        // then we need to invoke this call to recalc the transient wfrm
        // but we don't need to recalc the source Data...
        // compared to PlotsFFt way, we also need to call refresh overlays...
        protected override void Overlay_DestinationUnitsChanged(Object sender)
        {
            // Only changes from transient overlay traces trigger an overlay refresh.
            if (sender is TransientOverlayTrace)
            {
                OverlaysChanged();
            }
        }

        /// <summary>
        /// handle the Roi's DataChanged event
        /// the new data may have a different number of samples 
        /// so we'd better clear the data for now
        /// </summary>
        private void _roi_DataChanged(Object sender, bool hasData)
        {
            // avoid clearing out data when we are adjusting object distance...
            bool instantDelta = _container.ObjectDistanceChange;

            // During an object distance change the traces are recalculated and redrawn in place;
            // any other data change clears the plot, because the new data may have a different
            // sample count.
            if (instantDelta)
                // redo calcs and display without clearing data... causes flicker
                DisplayTraces();
            else
                this.ClearData();
        }

        // need to redo this plot, the smoothing may have changed
        // this call is to the Distance Changed event, so we need to reupdate this plot (ChangeObjectDistance)
        private void _roi_UnitsChanged(Object sender)
        {
            // The event can arrive after the plot has been disposed.
            if (plot.IsDisposed)
                return;

            // Marks the traces changed and drops user scales, because the units of the stored
            // limits no longer match, before the sets are rebuilt.
            TracesChanged = true;

            plot.XAxis.ClearUserScale();
            plot.YAxis.ClearUserScale();

            RefreshData();
        }

        // called by Stator to update ROI usage of new spectrum limits
        public void HandleSpectrumLimitChange()
        {
            // Spectrum limits feed the display scaling, so the sets are rebuilt from the
            // originals.
            RefreshData();
        }

        // redoes the processing on the arWfrm as in the SetData operation
        private void RefreshData()
        {
            // Without displayed data the originals may be null, so nothing is rebuilt.
            if (_dataDisplayed)
            {
                TracesChanged = true;

                // Both originals are rescaled with the current ROI settings; the smoothed set is
                // tagged MainTag + SmTag so its name differs from the detail set.
                _arWfrm_display_noDC = _roi.CalculationContainer.ScaleTransientWfrmForDisplay(_arWfrm_original, MainTag, LabelString, _roi.LineColor);
                _arWfrmSmooth_display_noDC = _roi.CalculationContainer.ScaleTransientWfrmForDisplay(_arWfrmSmooth_original, MainTag + SmTag, LabelString, _roi.LineColor);

                // As in SetData, the raw trace is restored with zero and only the smoothed trace
                // is shifted by the DC offset.
                int indOffset = _arWfrmSmooth_display_noDC.Offset;
                // The DC offset is the detail value minus the smooth value at the smooth set's
                // first index, e.g. 12.4 − 10.1 = 2.3; both Values arrays must therefore be longer
                // than that offset.
                float dcOffset = _arWfrm_display_noDC.Values[indOffset] - _arWfrmSmooth_display_noDC.Values[indOffset];

                _arWfrm_display_DC = _arWfrm_display_noDC.RestoreDcOffset(0);
                _arWfrmSmooth_display_DC = _arWfrmSmooth_display_noDC.RestoreDcOffset(dcOffset);

                // Same selection as in SetData and the DC_Adjust setter: the flag set shows the
                // noDC pair, otherwise the DC pair.
                if (_dcAdjust)
                {
                    _arWfrm_display = _arWfrm_display_noDC;
                    _arWfrmSmooth_display = _arWfrmSmooth_display_noDC;
                }
                else
                {
                    _arWfrm_display = _arWfrm_display_DC;
                    _arWfrmSmooth_display = _arWfrmSmooth_display_DC;
                }

                // Only _offset is refreshed here; _numPts keeps the value from SetData or the
                // DC_Adjust setter.
                _offset = _arWfrm_display.Offset;

                DisplayTraces();
                ClearAllCursors();
                UpdatePlotDetails();
            }
        }

        /// <summary>
        /// Computes amplitude and time limits over TraceDataSets in two passes: local limits in the
        /// normalized unit, then current limits after applying the display unit, with user axis
        /// scales overriding the current ones.
        /// </summary>
        protected void ScaleTraces()
        {
            // Cleared first so GetLimits_Local reports invalid limits if scaling fails partway.
            _limitsValid = false;

            // With no traces, every limit becomes 0..1 so the axes still have a non-empty range.
            if (TraceDataSets.Length == 0)
            {
                _minValAmp_curr = 0;
                _maxValAmp_curr = 1;
                _minValAmp_local = 0;
                _maxValAmp_local = 1;

                _minValTime_curr = 0;
                _maxValTime_curr = 1;
                _minValTime_local = 0;
                _maxValTime_local = 1;

                _limitsValid = true;

                return;
            }

            // Extreme start values let the first trace set every bound.
            _minValAmp_curr = double.MaxValue;
            _maxValAmp_curr = double.MinValue;
            _minValAmp_local = double.MaxValue;
            _maxValAmp_local = double.MinValue;

            _minValTime_curr = double.MaxValue;
            _maxValTime_curr = double.MinValue;
            _minValTime_local = double.MaxValue;
            _maxValTime_local = double.MinValue;

            // Chooses one amplitude unit for all traces, with Temperature as the fallback
            // argument; it also becomes the current unit before any external override.
            _ampUnit_local = Helpers.NormalizeUnits(TraceDataSets, AmpDisplayUnit.Temperature);
            _ampUnit_current = _ampUnit_local;

            // First pass: local limits; time runs from Offset × _deltaTime to (Offset + NumPoints)
            // × _deltaTime, e.g. offset 100 and 400 points at 0.02 give 2.0 to 10.0.
            for (int n = 0; n < TraceDataSets.Length; n++)
            {
                if (TraceDataSets[n] is QUAVIREX.Common.ScaledDataSetF)
                {
                    QUAVIREX.Common.ScaledDataSetF plf = (QUAVIREX.Common.ScaledDataSetF)TraceDataSets[n];

                    if (plf.Minimum < _minValAmp_local)
                        _minValAmp_local = plf.Minimum;

                    if (plf.Maximum > _maxValAmp_local)
                        _maxValAmp_local = plf.Maximum;

                    if (_deltaTime * plf.Offset < _minValTime_local)
                        _minValTime_local = _deltaTime * (plf.Offset);

                    if (_deltaTime * (plf.Offset + plf.NumPoints) > _maxValTime_local)
                        _maxValTime_local = _deltaTime * (plf.Offset + plf.NumPoints);
                }
            }

            // insert ampUnit change here that affect all the traces before we start getting max and min

            if (_useExternalLimits)
            {
                // External limits force their unit on every trace; the cast assumes each set is a
                // ScaledDataSetF and would throw for any other type.
                if (_ampUnit_extern != _ampUnit_current)
                {
                    foreach (ScaledDataSet psf in TraceDataSets)
                        ((QUAVIREX.Common.ScaledDataSetF)psf).DispUnit = _ampUnit_extern;
                    _ampUnit_current = _ampUnit_extern;

                }
            }
            else if (_ampUnit_local != _ampUnit_current)
            {
                foreach (ScaledDataSet psf in TraceDataSets)
                    ((QUAVIREX.Common.ScaledDataSetF)psf).DispUnit = _ampUnit_local;
                _ampUnit_current = _ampUnit_local;
            }


            // Second pass repeats the scan after the unit change, since Minimum and Maximum now
            // reflect the new DispUnit.
            for (int n = 0; n < TraceDataSets.Length; n++)
            {
                if (TraceDataSets[n] is QUAVIREX.Common.ScaledDataSetF)
                {
                    QUAVIREX.Common.ScaledDataSetF plf = (QUAVIREX.Common.ScaledDataSetF)TraceDataSets[n];

                    if (plf.Minimum < _minValAmp_curr)
                        _minValAmp_curr = plf.Minimum;

                    if (plf.Maximum > _maxValAmp_curr)
                        _maxValAmp_curr = plf.Maximum;

                    if (_deltaTime * plf.Offset < _minValTime_curr)
                        _minValTime_curr = _deltaTime * (plf.Offset);

                    if (_deltaTime * (plf.Offset + plf.NumPoints) > _maxValTime_curr)
                        _maxValTime_curr = _deltaTime * (plf.Offset + plf.NumPoints);
                }
            }

            // are we using user limits
            object amin, amax;
            DateTime? atim;
            // A set user scale replaces the current limits; the axis values are converted back to
            // double.
            plot.XAxis.GetUserScale(out amin, out amax, out atim);
            if (atim != null)
            {
                // change the limits, we assume they are the same double we originally used to supply the limits
                if (amin != null)
                    _minValTime_curr = DrawingMath.ToDouble(amin);
                if (amax != null)
                    _maxValTime_curr = DrawingMath.ToDouble(amax);
            }

            object vmin, vmax;
            DateTime? vtim;
            plot.YAxis.GetUserScale(out vmin, out vmax, out vtim);
            if (vtim != null)
            {
                if (vmin != null)
                    _minValAmp_curr = DrawingMath.ToDouble(vmin);
                if (vmax != null)
                    _maxValAmp_curr = DrawingMath.ToDouble(vmax);
            }

            // Also clears TracesChanged, so GetLimits_Local will not rescale again until something
            // marks the traces changed.
            _limitsValid = true;

            TracesChanged = false;
        }

        /// <summary>
        /// Pushes every trace into the plot and refreshes the readouts, tracker and ranges;
        /// ScaleTraces runs first so the unit label and limits match the data.
        /// </summary>
        protected override void DisplayTraces(bool isSetData = false)
        {
            // Must precede the label update, which reads the _ampUnit_current chosen here.
            ScaleTraces();

            // set the ampUnit in the label to reflect the scaling...
            if (_roi != null && _roi.CalculationContainer != null)
                plot.YAxisLabel = _roi.CalculationContainer.TransientWfrmAmplUnitString(false, _ampUnit_current);

            // Each scaled set becomes a Data1Num whose x values start at Offset × _deltaTime and
            // step by _deltaTime.
            Data1Num pdn;
            for (int n = 0; n < TraceDataSets.Length; n++)
            {
                if (TraceDataSets[n] is QUAVIREX.Common.ScaledDataSetF)
                {
                    QUAVIREX.Common.ScaledDataSetF plf = (QUAVIREX.Common.ScaledDataSetF)TraceDataSets[n];
                    pdn = new Data1Num();
                    pdn.Populate(plf.NumPoints, plf.Values, plf.Offset, (float)_deltaTime, (float)(plf.Offset * (float)_deltaTime));
                    if (_roi != null && _roi.CalculationContainer != null)
                        pdn.RPM = _roi.CalculationContainer.RPM;

                    // Sets are matched to plot data sets by name, so an existing trace is updated
                    // in place instead of being added twice.
                    int ds = plot.LocateDataSet(((QUAVIREX.Common.ScaledDataSetF)TraceDataSets[n]).Name);
                    if (ds >= 0)
                    {
                        // Forcing a rescale before UpdateData makes the plot recompute its range
                        // for the new values.
                        plot.ForceRescale();
                        plot.UpdateData(ds, pdn);
                    }
                    else
                    {
                        // The first unmatched set replaces the plot's data with SetData; later
                        // ones are appended with AddData.
                        if (n == 0)
                            plot.SetData(pdn, null, plf.Name, plf.Name2, plf.IdColor, false);
                        else
                            plot.AddData(pdn, null, plf.Name, plf.Name2, plf.IdColor, false, false);
                    }
                }
            }

            // add extra information about max Pk-Pk

            double minVal = double.MaxValue;
            double maxVal = double.MinValue;
            // Max Pk-Pk spans all plotted data sets, overlays included: the highest maximum minus
            // the lowest minimum of dimension 1, e.g. −1.2..3.4 and 0.5..4.0 give 4.0 − (−1.2) =
            // 5.200.
            for (int i = 0; i < plot.DataSets; i++)
            {
                object min, max;
                plot.GetDataSet(i).data.GetDataLimits(1, out min, out max);
                double xmin = DrawingMath.ToDouble(min);
                double xmax = DrawingMath.ToDouble(max);

                if (xmin < minVal)
                    minVal = xmin;

                if (xmax > maxVal)
                    maxVal = xmax;
            }

            double pkpk = maxVal - minVal;
            string[] ovlyLines = { "Max Pk-Pk:", _PAD + pkpk.ToString("0.000") };
            plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "maxPkPk", 2, ovlyLines);

            bool hideErr = false;
            // A non-zero error count shows the count and percentage, e.g. "12 (3.5%)"; zero gives
            // one blank line and hides the overlay.
            if (_errorCount > 0)
            {
                ovlyLines = new string[] { "Exceptions:", _PAD + _errorCount.ToString() + " (" + _errorPercent.ToString("0.0") + "%)" };
            }
            else
            {
                ovlyLines = new string[] { " " };
                hideErr = true;
            }
            plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "exceptions", ovlyLines.Length, ovlyLines);
            plot.HideMeasurementOverlay(OverlayPaneType.Right, "exceptions", hideErr);

            // need the tracker
            CrosshairOverlay ovly = (CrosshairOverlay)plot.GetActiveOverlay("tracker");
            // The tracker is created only once and starts hidden; DoFrameIndexUpdate shows it when
            // a frame falls inside the data.
            if (ovly == null)
            {
                ovly = new CrosshairOverlay("tracker", 0);

                ovly.CrosshairColor = QuavirexPlotSetup.ColorPlaybackMarker;
                ovly.FlagType = PlotCursorFlagType.Circle_Filled;
                ovly.FlagSize = 10f;
                ovly.HorizontalLineLength = 0;
                // The vertical line length is taken from the plot height at creation time and is
                // not updated by this code if the plot is resized.
                ovly.VerticalLineLength = plot.Height / 2 - 5;
                ovly.LineWidth = 2;
                ovly.Visible = false;

                plot.AddActiveOverlay(ovly);
            }

            // Sets the axis ranges from the limits ScaleTraces just computed.
            AdjustRange();
        }

        /// <summary>
        /// Marks the ranges the axes must include, then reapplies the full range and prepares the
        /// export bitmap at the current size.
        /// </summary>
        protected override void AdjustRange()
        {
            // first, we unmark things, unless cursor handling does this for us

            plot.XAxis.TrueRange(false);

            // Under a user zoom the X range covers the current time limits; otherwise it spans 0
            // to MaxNumSamples × _deltaTime, e.g. 500 samples at 0.02 gives 0..10.
            if (plot.XAxis.UserScaleActive)
            {
                plot.XAxis.IncludeInRange(_minValTime_curr, false);
                plot.XAxis.IncludeInRange(_maxValTime_curr, true);
            }
            else
            {
                // Without a positive MaxNumSamples only 0 is included on X.
                plot.XAxis.IncludeInRange(0.0, false);
                if (_roi != null && _roi.CalculationContainer != null && _roi.CalculationContainer.MaxNumSamples > 0)
                    plot.XAxis.IncludeInRange(_roi.CalculationContainer.MaxNumSamples * _deltaTime, true);
            }

            // The Y range always covers the current amplitude limits, including any user override
            // from ScaleTraces.
            plot.YAxis.TrueRange(false);
            plot.YAxis.IncludeInRange(_minValAmp_curr, false);
            plot.YAxis.IncludeInRange(_maxValAmp_curr, true);

            // Default arguments skip the context-click branch, so existing user scales survive the
            // reset.
            OnResetScale();

            // Rebuilt after the range change so the export image matches the current size.
            this.InitExportBitmap();    // based on current size
        }

        /// <summary>
        /// Entry point for new waveform data: stores the originals and error statistics, builds
        /// both display pairs and draws them, or shows the no-data label when either array is null.
        /// </summary>
        public void SetData(bool uncalc, float[] arWfrm, float[] arWfrmSmooth, double framerate, int errorCount, double errorPercent)
        {
            // DC Adjust is reset on each call: off for the Full3 acquisition type, on for any
            // other.
            _dcAdjust = PlotManager.AcquisitionType != enAcquisitionType.Full3;

            this.TracesChanged = true;

            if (_roi != null && _roi.CalculationContainer != null)
                plot.YAxisLabel = _roi.CalculationContainer.TransientWfrmAmplUnitString(false, _ampUnit_current);

            // Derives seconds per sample from the frame rate.
            _deltaTime = 1.0 / framerate;

            // Sample steps under 0.0005 round to zero at three decimals and get an extra cursor
            // digit, e.g. 4000 frames per second (0.00025) uses "0.000#", 1000 (0.001) uses
            // "0.000".
            if (Math.Round(_deltaTime, 3) == 0)
                plot.SetAxisCursInfoFormat(PlotAxis.X, "0.000#");
            else
                plot.SetAxisCursInfoFormat(PlotAxis.X, "0.000");

            _arWfrm_original = arWfrm;
            _arWfrmSmooth_original = arWfrmSmooth;
            _errorCount = errorCount;
            _errorPercent = errorPercent;

            // Either array missing means no display; uncalc shows an empty label, otherwise
            // NoDataMessage.
            if (_arWfrm_original == null || _arWfrmSmooth_original == null)
            {
                if (uncalc)
                    labelNoData.Text = string.Empty;
                else
                    labelNoData.Text = NoDataMessage;
                labelNoData.Visible = true;
                _maxValTime_local = 0;
                _maxValTime_curr = 0;
                _dataDisplayed = false;
            }
            else
            {
                // Scales both originals for display; the smoothed set is tagged MainTag + SmTag so
                // DisplayTraces can tell the two data sets apart by name.
                _arWfrm_display_noDC = _roi.CalculationContainer.ScaleTransientWfrmForDisplay(_arWfrm_original, MainTag, LabelString, _roi.LineColor);
                _arWfrmSmooth_display_noDC = _roi.CalculationContainer.ScaleTransientWfrmForDisplay(_arWfrmSmooth_original, MainTag + SmTag, LabelString, _roi.LineColor);

                // calc DC offset from original Wfrms
                int indOffset = _arWfrmSmooth_display_noDC.Offset;
                // The offset is sampled at the smooth set's first index, e.g. detail 12.4 and
                // smooth 10.1 give 2.3; both arrays must extend past that index.
                float dcOffset = _arWfrm_display_noDC.Values[indOffset] - _arWfrmSmooth_display_noDC.Values[indOffset];

                // The detail set is restored with 0 while the smooth set gets the measured
                // dcOffset.
                _arWfrm_display_DC = _arWfrm_display_noDC.RestoreDcOffset(0);
                _arWfrmSmooth_display_DC = _arWfrmSmooth_display_noDC.RestoreDcOffset(dcOffset);

                // Selects the displayed pair; the DC_Adjust setter and RefreshData use the same
                // rule.
                if (_dcAdjust)
                {
                    _arWfrm_display = _arWfrm_display_noDC;
                    _arWfrmSmooth_display = _arWfrmSmooth_display_noDC;
                }
                else
                {
                    _arWfrm_display = _arWfrm_display_DC;
                    _arWfrmSmooth_display = _arWfrmSmooth_display_DC;
                }

                // Start offset and length of the displayed detail set, used for playback index
                // mapping and drag and drop.
                _offset = _arWfrm_display.Offset;
                _numPts = _arWfrm_display.NumPoints;

                labelNoData.Visible = false;
                // isSetData true, then the full range is applied, and only after both does
                // _dataDisplayed allow RefreshData to run.
                DisplayTraces(true);
                SetAxisFullRange();
                _dataDisplayed = true;
            }

            // Overlays are refreshed from the ROI's details in both the data and the no-data case.
            RefreshOverlaysFromDetails();
        }

        /// <summary>
        /// Switches between the noDC and DC pairs; setting the current value does nothing.
        /// </summary>
        public bool DC_Adjust
        {
            get { return _dcAdjust; }
            set
            {
                // Only a real change redraws, clears cursors, writes details and hides the
                // tracker.
                if (_dcAdjust != value)
                {
                    _dcAdjust = value;
                    if (_dcAdjust)
                    {
                        _arWfrm_display = _arWfrm_display_noDC;
                        _arWfrmSmooth_display = _arWfrmSmooth_display_noDC;
                    }
                    else
                    {
                        _arWfrm_display = _arWfrm_display_DC;
                        _arWfrmSmooth_display = _arWfrmSmooth_display_DC;
                    }

                    // Before SetData has run the selected set can be null, so offset and count
                    // keep their old values.
                    if (_arWfrm_display != null)
                    {
                        _offset = _arWfrm_display.Offset;
                        _numPts = _arWfrm_display.NumPoints;
                    }

                    // Marks the traces changed so ScaleTraces recomputes limits for the other
                    // pair.
                    TracesChanged = true;
                    DisplayTraces();
                    ClearAllCursors();
                    UpdatePlotDetails();

                    // The tracker position belonged to the previous pair, so it is hidden until
                    // the next playback update.
                    CrosshairOverlay ovly = (CrosshairOverlay)plot.GetActiveOverlay("tracker");
                    if (ovly != null)           // instantiate to match plot
                        ovly.Visible = false;

                    // Calls the scaling update delegate passed to the constructor.
                    _usd.Invoke();
                }
            }
        }

        /// <summary>
        /// Menu handler; toggling through the property runs the full redraw logic.
        /// </summary>
        private void OnDcAdjust(object obj, EventArgs args)
        {
            this.DC_Adjust = !this.DC_Adjust;
        }

        /// <summary>
        /// Forwards the export request in the clicked item's Tag to the export delegate, if one was
        /// given.
        /// </summary>
        private void OnExportTransient(object obj, EventArgs args)
        {
            // The Tag is set in FormContextMenu; a sender that is not a ToolStripMenuItem would
            // throw on the Tag access here.
            enExportDataRequestType et = (enExportDataRequestType)(obj as ToolStripMenuItem).Tag;
            if (et == enExportDataRequestType.SinglePlot)
            {
                if (_etd != null)
                    _etd(this, enExportDataRequestType.SinglePlot);
            }
            else
            {
                if (_etd != null)
                    _etd(this, enExportDataRequestType.AllPlots);
            }
        }

        /// <summary>
        /// Defers entirely to the base class.
        /// </summary>
        public override void ClearData()
        {
            base.ClearData();
        }

        /// <summary>
        /// Stores the cursor text size and visibility, then re-fits the measurement overlays around
        /// it.
        /// </summary>
        protected override void CursorDisplayLinesAdjust(int lines, bool hidden)
        {
            _cursorLines = lines;
            _cursorHidden = hidden;

            PreventOverlayCollisions();
        }

        // this is called by stator when refreshing a plot which is already open
        protected void PreventOverlayCollisions()
        {
            // Overlays are managed only in the expanded view, and only after the constructor has
            // created both.
            if (!Expanded)
                return;

            if (_ovlyMaxPkPk == null || _ovlyErr == null)
                return;

            float defHt = plot.MeasurementOverlayDefaultLineHeight(OverlayPaneType.Right);
            // Available lines are the control height divided by the overlay line height, less the
            // cursor lines when the cursor text is shown, e.g. 120 / 15 = 8, minus 7 cursor lines
            // leaves 1.
            int maxLines = (int)Math.Floor(((float)this.Height) / defHt);
            if (!_cursorHidden)
                // must make room for cursor text
                maxLines -= _cursorLines;

            int numLines = 0;
            bool hideMxPkPk = false;

            numLines += _ovlyMaxPkPk.Lines;

            bool hidden = false;
            numLines += _ovlyErr.Lines;
            // The exceptions overlay is dropped first, then Max Pk-Pk; with 1 free line, 2 + 2
            // lines hide exceptions and the remaining 2 still hide Max Pk-Pk.
            if (numLines > maxLines)
            {
                hidden = true;
                numLines -= _ovlyErr.Lines;
            }

            if (numLines > maxLines)
            {
                hideMxPkPk = true;
                numLines -= _ovlyMaxPkPk.Lines;
            }

            // only update if change
            if (_ovlyMaxPkPk.Hidden != hideMxPkPk)
                plot.HideMeasurementOverlay(OverlayPaneType.Right, "maxPkPk", hideMxPkPk);

            if (_ovlyErr.Hidden != hidden)
                plot.HideMeasurementOverlay(OverlayPaneType.Right, "exceptions", hidden);

        }

        /// <summary>
        /// Builds the cursor readout: time plus detail, smooth and their difference at the cursor,
        /// the same for the reference cursor, and cursor-to-reference differences; it always
        /// returns true after passing the line count on for overlay fitting.
        /// </summary>
        protected override bool OvlyCursorNotificationCatcher(object oSender, MeasurementOverlay.OverlayUpdates type, object oInfo, out int lines, out string[] text,
                                                              out bool hide)
        {
            hide = false;
            lines = 0;
            text = null;

            NotifyInfoCursor ovly = oInfo as NotifyInfoCursor;
            // Needs cursor info and at least one detail/smooth pair of data sets; otherwise one
            // blank hidden line is returned.
            if (ovly != null && plot.DataSets >= 2)
            {
                // Two-dimensional plots only; a higher dimension throws instead of producing text.
                if (plot.Dimensions > 2)
                    throw new Exception("More than 2 dimensions not supported!");

                // The axis formats are used for the detail-minus-smooth values and for the
                // non-frequency differences.
                string[] fmt = new string[2];
                plot.GetAxisCursInfoFormat(PlotAxis.X, out fmt[0]);
                plot.GetAxisCursInfoFormat(PlotAxis.Y, out fmt[1]);

                string[] axisLabels = { String.Empty, String.Empty, String.Empty };
                object[] cCursor = new object[3];
                object[] cReference = new object[3];
                object[] cCursorRPM = new object[3];
                object[] cReferenceRPM = new object[3];

                string[] sCursor = { String.Empty, String.Empty, String.Empty };
                string[] sCursor2 = { String.Empty, String.Empty, String.Empty };
                string[] sReference = { String.Empty, String.Empty, String.Empty };
                string[] sReference2 = { String.Empty, String.Empty, String.Empty };

                plot.GetCoordinateNames(out axisLabels);
                // Transformed cursor coordinates are used for display strings; the raw ones are
                // read only for the frequency difference.
                plot.GetCursorTransf(out cCursor[0], out cCursor[1], out cCursor[2]);            // source data (eg inches and Hz)
                plot.GetReferenceCursorTransf(out cReference[0], out cReference[1], out cReference[2]);
                if (_diffAmpToFreq)
                {
                    plot.GetCursor(out cCursorRPM[0], out cCursorRPM[1], out cCursorRPM[2]);            // source data (eg in and Hz)
                    plot.GetReferenceCursor(out cReferenceRPM[0], out cReferenceRPM[1], out cReferenceRPM[2]);
                }

                // A legend entry spans two data sets, so an odd index is rounded down, e.g. 3
                // becomes 2, and sets 2 and 3 are read as detail and smooth.
                int set = ovly.set;
                if (set % 2 != 0)       // adjust from legend to dataset index
                    set--;

                // Line counting: one for time if either value exists, one for detail, and two more
                // (smooth and difference) when both exist.
                if (cCursor[0] != null)
                {
                    lines = 0;
                    lines = 0;
                    // Amplitudes are read from both traces of the pair at the cursor's time.
                    object val0 = plot.GetAmplitudeAt(set, cCursor[0]);
                    object val1 = plot.GetAmplitudeAt(set + 1, cCursor[0]);
                    if (val0 != null || val1 != null)
                        lines++;
                    if (val0 != null)
                    {
                        lines++;
                        cCursor[1] = val0;
                        plot.GetCoordinateStrings(cCursor, out sCursor);
                        if (val1 != null)
                        {
                            lines += 2;
                            cCursor[1] = val1;
                            plot.GetCoordinateStrings(cCursor, out sCursor2);
                        }
                    }

                    object vaRPM0 = null;
                    object vaRPM1 = null;
                    // The reference cursor adds the same lines as the cursor, plus two for the Dif
                    // header and value lines.
                    if (cReference[0] != null)
                    {
                        vaRPM0 = plot.GetAmplitudeAt(set, cReference[0]);
                        vaRPM1 = plot.GetAmplitudeAt(set + 1, cReference[0]);
                        if (vaRPM0 != null || vaRPM1 != null)
                            lines++;
                        if (vaRPM0 != null)
                        {
                            lines++;
                            cReference[1] = vaRPM0;
                            plot.GetCoordinateStrings(cReference, out sReference);
                            if (vaRPM1 != null)
                            {
                                lines += 2;
                                cReference[1] = vaRPM1;
                                plot.GetCoordinateStrings(cReference, out sReference2);
                            }
                        }

                        lines += 2;
                    }

                    // The array is sized from the counts above; k then fills it in the same order.
                    text = new string[lines];
                    int k = 0;
                    // The time line appears when either trace has a value at the cursor.
                    if (val0 != null || val1 != null)
                        text[k++] = axisLabels[0] + ": " + sCursor[0];

                    if (val0 != null)
                    {
                        text[k++] = Properties.Resources.ID_TransPlotAmplDetail + ": " + sCursor[1];
                        if (val1 != null)
                        {
                            text[k++] = Properties.Resources.ID_TransPlotAmplSmooth + ": " + sCursor2[1];
                            // Detail minus smooth, e.g. 3.412 − 3.100 gives 0.312 in the Y format.
                            text[k] = Properties.Resources.ID_TransPlotDiff + ": ";
                            float valA = DrawingMath.ToFloat(val0);
                            float valB = DrawingMath.ToFloat(val1);

                            float valD = valA - valB;
                            text[k++] += valD.ToString(fmt[1]);
                        }

                        if (cReference[0] != null)
                        {
                            if (vaRPM0 != null || vaRPM1 != null)
                                text[k++] = "Ref-" + axisLabels[0] + ": " + sReference[0];

                            if (vaRPM0 != null)
                            {
                                text[k++] = "Ref-" + Properties.Resources.ID_TransPlotAmplDetail + ": " + sReference[1];
                                if (vaRPM1 != null)
                                {
                                    text[k++] = "Ref-" + Properties.Resources.ID_TransPlotAmplSmooth + ": " + sReference2[1];
                                    text[k] = "Ref-" + Properties.Resources.ID_TransPlotDiff + ": ";
                                    float valA = DrawingMath.ToFloat(vaRPM0);
                                    float valB = DrawingMath.ToFloat(vaRPM1);

                                    float valD = valA - valB;
                                    text[k++] += valD.ToString(fmt[1]);
                                }

                                // Builds two lines at once: text[k] collects labels such as
                                // "Dif-Time / Hz", text[k + 1] the matching values, separated by "
                                // / ".
                                for (int i = 0; i < plot.Dimensions; i++)
                                {
                                    if (i == 0)
                                    {
                                        text[k] += "Dif-";
                                        text[k + 1] += _PAD;
                                    }
                                    if (i > 0)
                                    {
                                        text[k] += " / ";
                                        text[k + 1] += " / ";
                                    }

                                    // With _diffAmpToFreq, the second slot shows a frequency
                                    // instead of an amplitude difference.
                                    if (_diffAmpToFreq && i == 1)           // second coordinate
                                    {
                                        if (_defFreqUnits == QUAVIREX.Common.enFreqUnits.Hz)
                                            text[k] += Properties.Resources.ID_Hz;
                                        else
                                            text[k] += Properties.Resources.ID_CPM;

                                        // Frequency is 1 / |cursor time − reference time|, e.g.
                                        // 2.10 and 2.00 give 10 Hz, or 600 CPM after the ×60
                                        // below; equal times give infinity.
                                        double freqDif = 1.0 / Math.Abs(DrawingMath.ToDouble(cCursorRPM[0]) - DrawingMath.ToDouble(cReferenceRPM[0]));
                                        if (_defFreqUnits == QUAVIREX.Common.enFreqUnits.CPM)
                                            freqDif *= 60;
                                        text[k + 1] += freqDif.ToString("0.00");
                                    }
                                    else
                                    {
                                        text[k] += axisLabels[i];
                                        // Other coordinates are differenced by parsing the
                                        // formatted cursor and reference strings back into
                                        // doubles.
                                        double diff = Math.Abs(Double.Parse(sCursor[i]) - Double.Parse(sReference[i]));
                                        text[k + 1] += diff.ToString(fmt[i]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without cursor info a single blank line is returned and marked hidden.
                lines = 0;
                lines = 1;
                text = new string[] { " " };
                hide = true;
            }

            // Reports the line count so PreventOverlayCollisions can make room for the cursor
            // text.
            CursorDisplayLinesAdjust(lines, hide);
            return true;
        }

        /// <summary>
        /// Packs the displayed detail and smooth values, time step and labels for export; returns
        /// null until both display sets exist.
        /// </summary>
        public ExportContainer_Transient GetExportData()
        {
            // The displayed pair is exported, so the output follows the current DC Adjust choice.
            if (_arWfrm_display == null || _arWfrmSmooth_display == null)
                return null;

            string name;
            // Historical plots use the control's Name; others are named from the ROI color, for
            // example "Red ROI", the ROI name if it is not empty, and the orientation after " - ".
            if (_isHistoricalPlot)
                name = Name;
            else
            {
                name = _roi.LineColor.Name + " ROI";
                string roiName = GetRoiName();
                if (roiName.Length > 0)
                    name += " " + roiName;
                name += " - " + GetPlotOrientation();
            }

            // The Y axis label passed here carries the unit string set in DisplayTraces or
            // SetData.
            return new ExportContainer_Transient
                (_pltMgr, _defFreqUnits,
                 (float)_roi.Distance, _roi.DistanceUnit.ToString(),
                 _arWfrm_display.Values, _arWfrmSmooth_display.Values, _deltaTime,
                 _direction, plot.YAxisLabel,
                 name);
        }

        /// <summary>
        /// Besides the designer components, detaches the two ROI event handlers so the ROI no
        /// longer calls into a disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            if (disposing && _roi != null)
            {
                // Removing a new delegate works because C# delegates with the same target and
                // method compare equal.
                _roi.DataChanged -= new Roi.DataChangedHandler(_roi_DataChanged);
                _roi.UnitsChanged -= new Roi.UnitsChangedHandler(_roi_UnitsChanged);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Minimal designer setup: creates the component container and uses font-based auto
        /// scaling.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
