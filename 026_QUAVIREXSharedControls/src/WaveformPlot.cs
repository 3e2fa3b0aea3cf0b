/*
 * Draws one region's waveform for a single direction, together with dragged-in overlay traces,
 * right-hand text panels, a playback crosshair, spectrum-region markers and phase readouts.
 * SetData stores the raw samples and has the region's calculation container build a scaled display
 * copy. DisplayTraces then recomputes limits through ScaleTraces, pushes every trace into the plot
 * and calls AdjustRange to set the axes. Spectrum start and end, in seconds, are shared with other
 * plots through the SpecRegionEvents singleton: drags, step buttons and menu items broadcast
 * limits, and each subscribed plot clamps them in OnSpecRegionUpdated before storing them through
 * SetSpecRegion. Phase angles are computed here and published through the phase-reference
 * delegate.
 */
using QUAVIREX.Common;
using System.Windows.Forms;
using System.Collections.Generic;
using static QUAVIREX.Shared.Controls.TimeAxis;
using System;
using System.Diagnostics;

namespace QUAVIREX.Shared.Controls
{
    public class WaveformPlot : BasePlot
    {
        #region Private Delcarations
        // Containers
        private PlotDelegateContainer _pdc;
        private System.ComponentModel.IContainer components;

        // Data
        private float[] _arWfrm_original;
        /// <summary>
        /// Scaled copy of the raw samples built by the calculation container; when present it is
        /// the main trace and the first entry of TraceDataSets.
        /// </summary>
        private ScaledDataSetF _arWfrm_display;

        /// <summary>
        /// Index of the first sample within the full recording. Playback sync subtracts it from
        /// incoming frame indices and adds it to outgoing ones, and times the first point as
        /// _offset * _deltaTime.
        /// </summary>
        private int _offset;
        private int _numPts;

        /// <summary>
        /// Two sets of limits: the _local values are the extremes of all traces before any
        /// external-unit switch or user zoom, while the _curr values are read after the unit switch
        /// and then overridden by any user scale. ScaleTraces fills both, and AdjustRange feeds
        /// only the _curr values to the axes.
        /// </summary>
        private double _minValAmp_local;
        private double _maxValAmp_local;
        private double _minValAmp_curr;
        private double _maxValAmp_curr;

        /// <summary>
        /// The local time span also bounds the spectrum region: every clamp in the spectrum-region
        /// code keeps start and end between these two values.
        /// </summary>
        private double _minValTime_local;
        private double _maxValTime_local;
        private double _minValTime_curr;
        private double _maxValTime_curr;

        /// <summary>
        /// Cleared at the start of ScaleTraces and set again at its end; GetLimits_Local returns it
        /// so callers can tell whether the limits have been filled in.
        /// </summary>
        private bool _limitsValid;

        /// <summary>
        /// Seconds from recording start to the trigger; the -1 default means no trigger, and
        /// UpdateTriggerIndicator draws nothing while it is negative.
        /// </summary>
        private double _triggerIndicatorSeconds = -1;

        /// <summary>
        /// When true and the region reports an RPM above zero, the time axis shows rotations
        /// instead of seconds.
        /// </summary>
        private bool _defTimeRevs;
        /// <summary>
        /// Seconds per sample, 1 / framerate as set in SetData; it also converts the 64-sample
        /// minimum region width into seconds.
        /// </summary>
        private double _deltaTime;
        /// <summary>
        /// Time of the first stored sample (_offset * _deltaTime); cursor export positions and
        /// attach calls measure from it.
        /// </summary>
        private double _firstTime;

        // Spectrum limits
        private bool _spectrumAllowed = true;
        /// <summary>
        /// Spectrum region limits in seconds on this plot's time axis; all spectrum-region methods
        /// read and write these two values.
        /// </summary>
        private double _specStart;
        private double _specEnd;

        /// <summary>
        /// Shown in the red Exceptions panel when the count is above zero; both values are set only
        /// by SetData.
        /// </summary>
        private int _errorCount;
        private double _errorPercent;

        // Delegates
        private SynchronizeExportSpanDelegate _sesd;
        /// <summary>
        /// Caller-supplied callbacks: export and amplification span take the spectrum limits (or a
        /// single cursor time with the other side null), and the phase callback receives a
        /// reference plot, frequency and zero angle.
        /// </summary>
        private SynchronizeAmplificationSpanDelegate _sasd;
        private SetWaveformPhaseReference _swpr;

        // flags
        private bool _enableSpectRegionSync;
        private bool _enableSpecReset;
        /// <summary>
        /// When false the context menu offers neither Update Playback Position nor the Export Span
        /// items, since both depend on the same check.
        /// </summary>
        private bool _enableUpdatePlaybackPosition = true;

        // Preset measurement overlays
        MeasurementOverlay _ovlyMaxPkPk;
        MeasurementOverlay _ovlySpecLims;
        MeasurementOverlay _ovlyPhase;
        MeasurementOverlay _ovlyErr;

        // Spectrum Region buttons
        private RepeatButton buttonSpecRegForward;
        private RepeatButton buttonSpecRegBack;
        private Button buttonWaterfall;

        /// <summary>
        /// The modal difference popup is kept here while open so HandleFormVisibleChanged can close
        /// it if the host form hides.
        /// </summary>
        private RoiDifferencePlotPopup _diffPlot;

        /// <summary>
        /// Cleared when the time-revs option changes so the next DisplayTraces chooses seconds or
        /// rotations again.
        /// </summary>
        private bool _xUnitsInitialized;

        /// <summary>
        /// Set while this plot's own waveform is the phase reference; UpdatePhaseReference uses it
        /// to choose between the reference line and a relative angle.
        /// </summary>
        private bool _isPhaseReference;

        /// <summary>
        /// The reference is identified by region name and direction, and its frequency and zero
        /// angle are kept so the relative phase can be recomputed after new data or a unit change.
        /// </summary>
        string _phaseRefRoi = string.Empty;
        enDirection _phaseRefDir = enDirection.X_Y;
        double _phaseRefFreq;
        double _phaseRefZero;

        // total number of lines the mouse cursor display takes up when not hidden.
        private int _cursorLines;
        /// <summary>
        /// Starts hidden so PreventOverlayCollisions reserves no cursor lines until
        /// CursorDisplayLinesAdjust reports otherwise.
        /// </summary>
        private bool _cursorHidden = true;

        #endregion

        #region Constructor
        public WaveformPlot(IPlotManager pltMgr, Roi roi, ImageProvider imageProvider, PlotExpandedDelegate ped, SetupOptionsRequestedDelegate sord, UpdateScalingDelegate usd, 
            enDirection direction, PlotDelegateContainer pdc, SaveCompositePlotImageDelegate scpid, SynchronizeExportSpanDelegate sesd, SynchronizeAmplificationSpanDelegate sasd,
            LocatePlotDelegate lpd, SetWaveformPhaseReference swpr, bool spectrumAllowed, enFreqUnits defFreqUnits, bool defTimeRevs, bool showLegend, 
            ShowPlotImageDelegate spid = null, bool enableUpdatePlaybackPosition = true, bool symmetricAboutZero = true) :
            base(pltMgr, roi, imageProvider, ped, sord, usd, PlotType.Waveform, direction, scpid, lpd, defFreqUnits, showLegend, spid)
        {
            // Creates the components container that Dispose releases.
            InitializeComponent();

            _hasTracker = true;

            // Detail writes are held back during setup: UpdatePlotDetails returns while the
            // accumulation counter is above zero, and the matching AccumulateDetails(false) comes
            // after the panels are in place.
            AccumulateDetails(true);

            // Both handlers are removed again in Dispose; until then the region holds a reference
            // to this control.
            _roi.UnitsChanged += _roi_UnitsChanged;
            _roi.DataChanged += _roi_DataChanged;

            _pdc = pdc;

            _sesd = sesd;
            _sasd = sasd;
            _swpr = swpr;
            _spectrumAllowed = spectrumAllowed;
            _enableUpdatePlaybackPosition = enableUpdatePlaybackPosition;
            _defTimeRevs = defTimeRevs;


            // Set waveform plot properties
            plot.BeginUpdate();
            QuavirexPlotSetup.SetupWaveformPlot(plot, _roi, symmetricAboutZero);
            plot.CursorMode = PlotCursorMode.Differential;
            // Replaces the plot's own autoscale so a reset returns an axis to external limits,
            // hands clearing to the plot-type container, or autoscales, as AxisAutoscaleHandler
            // decides.
            plot.AxisAutoscaleOverride = new QuavirexPlot.AxisAutoscaleDelegate(AxisAutoscaleHandler);
            toolTip.SetToolTip(panelWarn, Properties.Resources.OvlyPhaseRefWarning);

            // Measurement overlays
            _ovlyMaxPkPk = new MeasurementOverlay("maxPkPk");
            // SetText reserves the panel's line count; the sizing string is text of the expected
            // width used to lay out the entry.
            _ovlyMaxPkPk.SetText(2, new string[] { "Max Pk-Pk:", " " });
            _ovlyMaxPkPk.TextAlignment = System.Drawing.StringAlignment.Near;
            _ovlyMaxPkPk.SizingString = "Max Pk-Pk:X";
            plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlyMaxPkPk);

            // Acquisition plots get no spectrum-limits panel, so _ovlySpecLims stays null there
            // and PreventOverlayCollisions returns without hiding anything.
            if (!IsAcquisition)
            {
                _ovlySpecLims = new MeasurementOverlay("specLims");
                _ovlySpecLims.SetText(4, new string[] { "Spectrum Start:", " ", "Spectrum End:", " " });
                _ovlySpecLims.TextAlignment = System.Drawing.StringAlignment.Near;
                _ovlySpecLims.SizingString = "Spectrum Start:X";
                plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlySpecLims);
            }

            // Starts hidden with one blank line; SetPhaseReference later writes two lines, and
            // UpdatePhaseReference and AdjustOvlyPhaseRefWarning treat more than one line as phase
            // being shown.
            _ovlyPhase = new MeasurementOverlay("phase");
            _ovlyPhase.SetText(1, new string[] { " " });
            _ovlyPhase.TextAlignment = System.Drawing.StringAlignment.Near;
            _ovlyPhase.SizingString = "    XXX.X (XXXX.XX Hz)";
            _ovlyPhase.Hidden = true;
            plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlyPhase);

            // Red and hidden until DisplayTraces finds a non-zero error count.
            _ovlyErr = new MeasurementOverlay("exceptions");
            _ovlyErr.SetText(2, new string[] { _PAD, _PAD });
            _ovlyErr.TextAlignment = System.Drawing.StringAlignment.Near;
            _ovlyErr.SizingString = "Exceptions:X";
            _ovlyErr.TextColor = System.Drawing.Color.Red;
            _ovlyErr.Hidden = true;
            plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlyErr);

            plot.EndUpdate();


            _diffAmpToFreq = true;

            AccumulateDetails(false);

            // Labels and Axes
            _xUnitsInitialized = false;

            ////// notify the plot when its trigger is activated
            SetTriggerIndicatorSeconds();

            // Spectrum Region Buttons
            if (!_isHistoricalPlot && !IsAcquisition)
            {
                // Created only for live, non-acquisition plots; the panels start hidden and
                // SpecRegButtonsVisible shows them while spectrum regions are locked.
                buttonSpecRegBack = new RepeatButton(Properties.Resources.specRegionBack, Properties.Resources.specRegionBack_Grey);
                buttonSpecRegBack.Size = panelSpecRegionBack.Size;
                buttonSpecRegBack.BackgroundImageLayout = ImageLayout.Stretch;
                buttonSpecRegBack.FlatStyle = FlatStyle.Flat;
                buttonSpecRegBack.FlatAppearance.BorderSize = 0;
                buttonSpecRegBack.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(221, 221, 221, 221);
                // Back steps the region toward earlier time through
                // CalculateSpecRegionStep(false), forward through the handler below with true.
                buttonSpecRegBack.RptClick += new System.EventHandler(buttonSpecRegBack_RepeatClick);
                toolTip.SetToolTip(buttonSpecRegBack, "Spectrum Region Back");
                panelSpecRegionBack.Controls.Add(buttonSpecRegBack);
                panelSpecRegionBack.Visible = false;

                buttonSpecRegForward = new RepeatButton(Properties.Resources.specRegionForward, Properties.Resources.specRegionForward_Grey);
                buttonSpecRegForward.Size = panelSpecRegionForward.Size;
                buttonSpecRegForward.BackgroundImageLayout = ImageLayout.Stretch;
                buttonSpecRegForward.FlatStyle = FlatStyle.Flat;
                buttonSpecRegForward.FlatAppearance.BorderSize = 0;
                buttonSpecRegForward.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(221, 221, 221, 221);
                buttonSpecRegForward.RptClick += new System.EventHandler(buttonSpecRegForward_RepeatClick);
                toolTip.SetToolTip(buttonSpecRegForward, "Spectrum Region Forward");
                panelSpecRegionForward.Controls.Add(buttonSpecRegForward);
                panelSpecRegionForward.Visible = false;

                // Opens the waterfall spectrum built from CalculateSpecRegionSegments for the
                // current region width.
                buttonWaterfall = new Button();
                buttonWaterfall.Size = panelWaterfall.Size;
                buttonWaterfall.BackgroundImageLayout = ImageLayout.Center;
                buttonWaterfall.BackgroundImage = Properties.Resources.stack_16;
                buttonWaterfall.FlatStyle = FlatStyle.Flat;
                buttonWaterfall.FlatAppearance.BorderSize = 0;
                buttonWaterfall.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(221, 221, 221, 221);
                buttonWaterfall.Click += new System.EventHandler(buttonWaterfall_Click);
                toolTip.SetToolTip(buttonWaterfall, "Show Waterfall Spectrum");
                panelWaterfall.Controls.Add(buttonWaterfall);
                panelWaterfall.Visible = false;

                // Spectrum Region Events
                SpecRegionEvents.Instance.SpecRegionUpdatedEvent += OnSpecRegionUpdated;
                // With the subscription above, these connect this plot to spectrum-region
                // broadcasts from every plot, this one included; Dispose removes them again.
                SpecRegionEvents.Instance.SpecRegionSyncEvent += OnSpecRegionSync;
                SpecRegionEvents.Instance.SpecRegionLockEvent += OnSpecRegionLock;
                SpecRegionEvents.Instance.SpecRegionResetEvent += OnSpecRegionReset;
                SpecRegionEvents.Instance.SpecRegionUpdateSpanEvent += OnSpecRegionUpdateSpan;
            }
        }
        #endregion

        #region Public Properties

        public string GetDirectionString
        {
            // Direction label text for this plot's direction, as also used in the difference-plot
            // menu items and messages.
            get { return DirectionString(_direction); }
        }

        protected override void HandleFormVisibleChanged(bool isVisible)
        {
            // Hides and disposes an open difference popup and clears the field, so the code after
            // ShowDialog finds null and skips its own Dispose.
            if (!isVisible && _diffPlot != null)
            {
                _diffPlot.Visible = false;
                _diffPlot.Dispose();
                _diffPlot = null;
            }
            base.HandleFormVisibleChanged(isVisible);
        }

        #endregion

        #region Protected Functions

        protected override void UpdatePlotDetails()
        {
            // Skipped during accumulation; otherwise writes orientation, time display mode,
            // external-limit settings and legend state to the region's plot details.
            if (_accumDetails > 0) return;

            _roi.PlotDetails.SetWaveformDetails(this.Orientation, ((TimeAxis)(plot.XAxis)).TimeDisplay, 
                _useExternalLimits, _minAmp_extern, _maxAmp_extern, _ampUnit_extern, _showLegend, true);
        }

        protected override void FormContextMenu(QuavirexPlot.PlotClickType type, System.Drawing.PointF pt, ref System.Windows.Forms.ContextMenuStrip menu)
        {
            // Acquisition plots get only the base menu items; every section below is added only
            // when its own preconditions hold.
            if (!IsAcquisition)
            {
                // Playback position
                bool enablePlaybackPosition = false;
                // Playback and export-span items need a placed cursor and the playback option;
                // enablePlaybackPosition records both, so the Export Span section below depends on
                // the same check.
                if (plot.GetCursor(out int yValCrsIdx, out int xValCrsIdx, out int dataSeriesIdx, out float cursorXDispValue) && _enableUpdatePlaybackPosition)
                {
                    enablePlaybackPosition = true;
                    var itemPlayback = new ToolStripMenuItem("Update Playback Position", null, OnUpdatePlaybackPosition);
                    menu.Items.Add(itemPlayback);
                    menu.Items.Add("-");
                }

                // Plot difference
                if (OverlayCount == 1)
                {
                    // Difference plots compare against exactly one overlay, and neither this plot
                    // nor the overlay may be historical.
                    var src = GetOverlay(0);
                    if (!IsHistoricalPlot && !src.IsHistorical)
                    {
                        var miDiff = new ToolStripMenuItem("Difference Plot");
                        // An overlay in the same direction can be differenced direction by
                        // direction, relative or absolute.
                        if (src.SourceDirection == _direction)
                        {
                            var miDiffDir = new ToolStripMenuItem("Relative " + DirectionString(_direction), null, OnDiffRelDir);
                            miDiffDir.Enabled = true;
                            miDiff.DropDownItems.Add(miDiffDir);

                            var miDiffDirAbs = new ToolStripMenuItem("Absolute " + DirectionString(_direction), null, OnDiffAbsDir);
                            miDiffDirAbs.Enabled = true;
                            miDiff.DropDownItems.Add(miDiffDirAbs);
                        }
                        // Vector differences are offered only against a different region; which
                        // combinations appear depends on the directions of both sides.
                        if (src.SourceRoi.Name != this._roi.Name)
                        {
                            // Any mix of X and Y on the two sides offers the XY combination; the
                            // item's Tag carries the combination to the handler.
                            if ((((_direction == enDirection.X) && (src.SourceDirection == enDirection.X)) ||
                                 ((_direction == enDirection.Y) && (src.SourceDirection == enDirection.Y))) ||
                                (((_direction == enDirection.X) && (src.SourceDirection == enDirection.Y)) ||
                                 ((_direction == enDirection.Y) && (src.SourceDirection == enDirection.X))))
                            {
                                var miDiffXY = new ToolStripMenuItem("Relative XY", null, OnDiffRelVec);
                                miDiffXY.Tag = enDirectionCombination.XY;
                                miDiffXY.Enabled = true;
                                miDiff.DropDownItems.Add(miDiffXY);
                                var miDiffRelAbsXY = new ToolStripMenuItem("Absolute XY", null, OnDiffAbsVec);
                                miDiffRelAbsXY.Tag = enDirectionCombination.XY;
                                miDiffRelAbsXY.Enabled = true;
                                miDiff.DropDownItems.Add(miDiffRelAbsXY);
                            }
                            // Because && binds tighter than ||, the Z-waveform check applies only
                            // to the X/X pair; the Z/Z, X/Z and Z/X pairs offer XZ on direction
                            // alone.
                            if ((_roi.CalculationContainer.WfrmZ != null) && (_direction == enDirection.X) && (src.SourceDirection == enDirection.X) ||
                                ((_direction == enDirection.Z) && (src.SourceDirection == enDirection.Z)) ||
                                ((_direction == enDirection.X) && (src.SourceDirection == enDirection.Z)) ||
                                ((_direction == enDirection.Z) && (src.SourceDirection == enDirection.X)))
                            {
                                var miDiffXZ = new ToolStripMenuItem("Relative XZ", null, OnDiffRelVec);
                                miDiffXZ.Tag = enDirectionCombination.XZ;
                                miDiffXZ.Enabled = true;
                                miDiff.DropDownItems.Add(miDiffXZ);
                                var miDiffXZAbs = new ToolStripMenuItem("Absolute XZ", null, OnDiffAbsVec);
                                miDiffXZAbs.Tag = enDirectionCombination.XZ;
                                miDiffXZAbs.Enabled = true;
                                miDiff.DropDownItems.Add(miDiffXZAbs);
                            }
                            // Same grouping as the XZ case: the Z-waveform check applies to Y/Y
                            // only, while Z/Z, Y/Z and Z/Y offer YZ on direction alone.
                            if ((_roi.CalculationContainer.WfrmZ != null) && (_direction == enDirection.Y) && (src.SourceDirection == enDirection.Y) ||
                                ((_direction == enDirection.Z) && (src.SourceDirection == enDirection.Z)) ||
                                ((_direction == enDirection.Y) && (src.SourceDirection == enDirection.Z)) ||
                                ((_direction == enDirection.Z) && (src.SourceDirection == enDirection.Y)))
                            {
                                var miDiffYZ = new ToolStripMenuItem("Relative YZ", null, OnDiffRelVec);
                                miDiffYZ.Tag = enDirectionCombination.YZ;
                                miDiffYZ.Enabled = true;
                                miDiff.DropDownItems.Add(miDiffYZ);
                                var miDiffYZAbs = new ToolStripMenuItem("Absolute YZ", null, OnDiffAbsVec);
                                miDiffYZAbs.Tag = enDirectionCombination.YZ;
                                miDiffYZAbs.Enabled = true;
                                miDiff.DropDownItems.Add(miDiffYZAbs);
                            }
                        }
                        // The submenu and its separator are added only when at least one
                        // difference item applies.
                        if (miDiff.DropDownItems.Count > 0)
                        {
                            menu.Items.Add(miDiff);
                            menu.Items.Add("-");
                        }
                    }
                }

                // Waveform export
                var miExportWfrm = new ToolStripMenuItem("Export Waveform Data", null);
                // Both export items share one handler; the Tag carries the request type it reads
                // back.
                var miExportPlot = new ToolStripMenuItem("Current Plot", null, OnExportWaveform);
                miExportPlot.Tag = enExportDataRequestType.SinglePlot;
                miExportWfrm.DropDownItems.Add(miExportPlot);
                var miExportAll = new ToolStripMenuItem("All Waveform Plots", null, OnExportWaveform);
                miExportAll.Tag = enExportDataRequestType.AllPlots;
                miExportWfrm.DropDownItems.Add(miExportAll);
                menu.Items.Add(miExportWfrm);

                // Attach waveform
                if (!_isHistoricalPlot && !_pltMgr.ClassicMode)
                {
                    // With an asset selected, the menu lists its child jobs and measurement
                    // locations, each item tagged with its target; when the selection's parent is
                    // a container, one item tagged with the selection itself is offered.
                    var navItem = _pdc.GetNavigationContext();
                    if (navItem is Hierarchy.Asset)
                    {
                        navItem.Refresh();
                        var miAttachWfrm = new ToolStripMenuItem("Attach Waveform");
                        // Submenu captions are the configured keywords with an s appended.
                        var miAttachJobs = new ToolStripMenuItem(_pdc.SharedPrefs.JobKeyword + "s");
                        var listJobs = (navItem as Hierarchy.Asset).GetChildJobs();
                        foreach (Hierarchy.Job job in listJobs)
                        {
                            var miJob = new ToolStripMenuItem(job.Name, null, OnAttachWaveform);
                            miJob.Tag = job;
                            miAttachJobs.DropDownItems.Add(miJob);
                        }
                        miAttachWfrm.DropDownItems.Add(miAttachJobs);
                        var miAttachMeas = new ToolStripMenuItem(_pdc.SharedPrefs.MeasLocKeyword + "s");
                        var listMeas = (navItem as Hierarchy.Asset).GetChildMeasurementLocations();
                        foreach (Hierarchy.MeasurementLocation meas in listMeas)
                        {
                            var miMeas = new ToolStripMenuItem(meas.Name, null, OnAttachWaveform);
                            miMeas.Tag = meas;
                            miAttachMeas.DropDownItems.Add(miMeas);
                        }
                        miAttachWfrm.DropDownItems.Add(miAttachMeas);
                        menu.Items.Add(miAttachWfrm);
                    }
                    else if ((navItem != null) && (navItem.Parent != null) && (navItem.Parent.Type == Hierarchy.enItemType.Container))
                    {
                        navItem.Refresh();
                        var miAttachWfrm = new ToolStripMenuItem("Attach Waveform to Unassigned " + _pdc.SharedPrefs.JobKeyword + " Container", null, OnAttachWaveform);
                        miAttachWfrm.Tag = navItem;
                        menu.Items.Add(miAttachWfrm);
                    }
                }

                // Spectrum-region controls are offered only when a spectrum is allowed for this
                // data.
                if (_spectrumAllowed)
                {
                    // Spectrum Region Sync/Lock/Reset
                    menu.Items.Add("-");
                    var miSpecLock = new ToolStripMenuItem("Spectrum Data Region");
                    // Lock is left out when the region already covers the whole waveform, compared
                    // at two decimals.
                    if (ShowSpecRegionLockOptions())
                    {
                        var miLock = new ToolStripMenuItem("Lock Spectrum Regions");
                        miLock.CheckOnClick = true;
                        miLock.Enabled = true;
                        miLock.Checked = _pltMgr.SpecRegionsLocked;
                        miLock.CheckedChanged += MenuItem_LockSpecRegions;
                        miSpecLock.DropDownItems.Add(miLock);
                    }
                    if (_enableSpectRegionSync)
                    {
                        var miSync = new ToolStripMenuItem("Synchronize Spectrum Regions");
                        miSync.CheckOnClick = true;
                        miSync.Enabled = true;
                        miSync.Checked = _pltMgr.SpecRegionsSynced;
                        miSync.CheckedChanged += MenuItem_SyncSpecRegions;
                        miSpecLock.DropDownItems.Add(miSync);
                    }
                    // Reset is disabled when UpdateSpecLimits found the region equal to the full
                    // data span.
                    var miReset = new ToolStripMenuItem("Reset", null, MenuItem_ResetSpecRegions);
                    miReset.Enabled = _enableSpecReset;
                    miSpecLock.DropDownItems.Add(miReset);

                    var miSyncAmpSpan = new ToolStripMenuItem("Synchronize Amplification Span", null, OnSynchAmpSpan);
                    miSyncAmpSpan.Enabled = true;
                    miSpecLock.DropDownItems.Add(miSyncAmpSpan);

                    var miSynSpan = new ToolStripMenuItem("Synchronize Export Span", null, OnSynchExportSpan);
                    miSynSpan.Enabled = true;
                    miSpecLock.DropDownItems.Add(miSynSpan);

                    menu.Items.Add(miSpecLock);
                }

                // Export Span
                if (enablePlaybackPosition)
                {
                    menu.Items.Add("-");
                    var miExpSpan = new ToolStripMenuItem("Export Span");
                    var miExpStart = new ToolStripMenuItem("Set Export Start to Cursor Position", null, OnCurExpStart);
                    miExpStart.Enabled = true;
                    miExpSpan.DropDownItems.Add(miExpStart);
                    var miExpEnd = new ToolStripMenuItem("Set Export End to Cursor Position", null, OnCurExpEnd);
                    miExpEnd.Enabled = true;
                    miExpSpan.DropDownItems.Add(miExpEnd);
                    menu.Items.Add(miExpSpan);
                }

                // Set/Clear Phase Reference
                menu.Items.Add("-");
                // Phase-reference items need a region with non-zero width and height.
                if ((_roi.Width != 0) && (_roi.Height != 0))
                {
                    var miSetRef = new ToolStripMenuItem("Set Phase Reference", null, OnSetPhaseRef);
                    miSetRef.Enabled = true;
                    menu.Items.Add(miSetRef);

                    var miClearRef = new ToolStripMenuItem("Clear Phase Reference", null, OnClearPhaseRef);
                    miClearRef.Enabled = true;
                    menu.Items.Add(miClearRef);

                    menu.Items.Add("-");
                }
            }

            // Add common/base context menu items
            AddBaseContextMenuItems(type, ref menu);
        }

        /// <summary>
        /// Re-checks the condition the menu used, then asks RoiDifferenceCalcs for the relative
        /// difference between this region and the overlay's source region in this plot's direction.
        /// </summary>
        private void OnDiffRelDir(object sender, EventArgs e)
        {
            if (!((OverlayCount == 1) && (GetOverlay(0).SourceDirection == _direction)))
                return;

            WaveformOverlayTrace trc = (WaveformOverlayTrace)GetOverlay(0);
            ScaledDataSetF sdsDiff;
            bool[] outThreshold;
            int minutesDelta;
            if (RoiDifferenceCalcs.DifferenceRelativeDirection(_roi, trc.SourceRoi, _direction, out sdsDiff, out outThreshold, out minutesDelta))
            {
                // Counts samples flagged outside the threshold; e.g. 25 of 1000 flagged gives 2.5
                // percent.
                int countOutside = 0;
                for (int i = 0; i < outThreshold.Length; i++)
                    if (outThreshold[i]) countOutside++;
                double percentOutside = 100.0 * countOutside / outThreshold.Length;

                // The popup is modal; it is kept in _diffPlot while open so
                // HandleFormVisibleChanged can close it, and disposed here if still set
                // afterwards.
                _diffPlot = new RoiDifferencePlotPopup(GetExportData(), _pltMgr, _roi);
                _diffPlot.SetData(sdsDiff, minutesDelta, _direction, trc.SourceRoi, trc.SourceDirection, _direction, false, _roi.CalculationContainer.RPM,
                    _defTimeRevs, countOutside, percentOutside);
                _diffPlot.ShowDialog(this);
                if (_diffPlot != null) { _diffPlot.Dispose(); _diffPlot = null; }
            }
            else
            {
                MessageBox.Show("Unable to compute relative " + DirectionString(_direction) + " difference", "Plot Not Available", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Same flow as OnDiffRelDir, but the calculation also takes the plot manager, the popup is
        /// told the result is absolute, and the rotations flag is passed as false.
        /// </summary>
        private void OnDiffAbsDir(object sender, EventArgs e)
        {
            if (!((OverlayCount == 1) && (GetOverlay(0).SourceDirection == _direction)))
                return;

            WaveformOverlayTrace trc = (WaveformOverlayTrace)GetOverlay(0);
            ScaledDataSetF sdsDiff;
            bool[] outThreshold;
            int minutesDelta;
            if (RoiDifferenceCalcs.DifferenceAbsoluteDirection(_pltMgr, _roi, trc.SourceRoi, _direction, out sdsDiff, out outThreshold, out minutesDelta))
            {
                int countOutside = 0;
                for (int i = 0; i < outThreshold.Length; i++)
                    if (outThreshold[i]) countOutside++;
                double percentOutside = 100.0 * countOutside / outThreshold.Length;

                _diffPlot = new RoiDifferencePlotPopup(GetExportData(), _pltMgr, _roi);
                _diffPlot.SetData(sdsDiff, minutesDelta, _direction, trc.SourceRoi, trc.SourceDirection, _direction, true, _roi.CalculationContainer.RPM,
                    false, countOutside, percentOutside);
                _diffPlot.ShowDialog(this);
                if (_diffPlot != null) { _diffPlot.Dispose(); _diffPlot = null; }
            }
            else
            {
                MessageBox.Show("Unable to compute absolute " + DirectionString(_direction) + " difference", "Plot Not Available", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Vector variant: the clicked item's Tag gives the direction pair, the popup receives it
        /// before SetData, and X_Y is passed as the result direction.
        /// </summary>
        private void OnDiffRelVec(object sender, EventArgs e)
        {
            if (OverlayCount != 1)
                return;

            enDirectionCombination dirComb = (enDirectionCombination)(sender as ToolStripMenuItem).Tag;
            WaveformOverlayTrace trc = (WaveformOverlayTrace)GetOverlay(0);
            ScaledDataSetF sdsDiff;
            bool[] outThreshold;
            int minutesDelta;
            if (RoiDifferenceCalcs.DifferenceRelativeVector(_roi, trc.SourceRoi, dirComb, out sdsDiff, out outThreshold, out minutesDelta))
            {
                int countOutside = 0;
                for (int i = 0; i < outThreshold.Length; i++)
                    if (outThreshold[i]) countOutside++;
                double percentOutside = 100.0 * countOutside / outThreshold.Length;

                _diffPlot = new RoiDifferencePlotPopup(GetExportData(), _pltMgr, _roi);
                _diffPlot.DirectionCombination = dirComb;
                _diffPlot.SetData(sdsDiff, minutesDelta, _direction, trc.SourceRoi, trc.SourceDirection, enDirection.X_Y, false, 
                    _roi.CalculationContainer.RPM, _defTimeRevs, countOutside, percentOutside);
                _diffPlot.ShowDialog(this);
                if (_diffPlot != null) { _diffPlot.Dispose(); _diffPlot = null; }
            }
            else
            {
                MessageBox.Show("Unable to compute relative XY difference", "Plot Not Available", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Absolute vector variant: like OnDiffRelVec, but with the plot manager in the
        /// calculation, the absolute flag set and the rotations flag false.
        /// </summary>
        private void OnDiffAbsVec(object sender, EventArgs e)
        {
            if (OverlayCount != 1)
                return;

            enDirectionCombination dirComb = (enDirectionCombination)(sender as ToolStripMenuItem).Tag;
            WaveformOverlayTrace trc = (WaveformOverlayTrace)GetOverlay(0);
            ScaledDataSetF sdsDiff;
            bool[] outThreshold;
            int minutesDelta;
            if (RoiDifferenceCalcs.DifferenceAbsoluteVector(_pltMgr, _roi, trc.SourceRoi, dirComb, out sdsDiff, out outThreshold, out minutesDelta))
            {
                int countOutside = 0;
                for (int i = 0; i < outThreshold.Length; i++)
                    if (outThreshold[i]) countOutside++;
                double percentOutside = 100.0 * countOutside / outThreshold.Length;

                _diffPlot = new RoiDifferencePlotPopup(GetExportData(), _pltMgr, _roi);
                _diffPlot.DirectionCombination = dirComb;
                _diffPlot.SetData(sdsDiff, minutesDelta, _direction, trc.SourceRoi, trc.SourceDirection, enDirection.X_Y, true, 
                    _roi.CalculationContainer.RPM, false, countOutside, percentOutside);
                _diffPlot.ShowDialog(this);
                if (_diffPlot != null) { _diffPlot.Dispose(); _diffPlot = null; }
            }
            else
            {
                MessageBox.Show("Unable to compute absolute XY difference", "Plot Not Available", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        protected override void Plot_KeyDown(object sender, KeyEventArgs e)
        {
            // The base handler runs first; only keys it leaves unhandled reach the plus/minus
            // amplitude zoom.
            base.Plot_KeyDown(sender, e);
            if (!e.Handled)
            {
                switch (e.KeyCode)
                {
                    case Keys.Oemplus:
                        plot.YAxis.ZoomIn();
                        e.Handled = true;
                        break;
                    case Keys.OemMinus:
                        plot.YAxis.ZoomOut();
                        e.Handled = true;
                        break;
                }
            }
        }
        #endregion

        #region Animation Functions
        public override void DoFrameIndexUpdate(object sender, uint index)
        {
            // Frame updates can arrive for a plot that is hidden, not yet created or disposed;
            // such calls are ignored.
            if (!(Visible && IsHandleCreated && !IsDisposed)) return;

            bool hasVal = false;
            Data ds = null;
            // Frame indices count from the recording start, so subtracting _offset gives this
            // plot's sample index; a negative result leaves hasVal false and hides the crosshair.
            int curFrame = (int)index - _offset;

            if (curFrame >= 0 && plot != null && plot.DataSets > 0)
            {
                ds = plot.GetData(0);
                // Historical plots driven by an annotation container convert video frames to
                // samples: frame 60 at 30 fps is 2 s, and with a _deltaTime of 0.001 that becomes
                // sample 2000.
                if (_isHistoricalPlot && sender is AnnotationContainer)
                {
                    var annCntnr = sender as AnnotationContainer;
                    double seconds = 1.0 / annCntnr.RecProperties.Framerate;
                    curFrame = (int)Math.Round(curFrame * seconds / _deltaTime);
                }
                // Positions past the last point also hide the crosshair.
                if (curFrame < ds.Points)
                    hasVal = true;
            }

            var coord = (CrosshairOverlay)plot.GetActiveOverlay("tracker");
            if (hasVal && coord != null)
            {
                // The stored point is in display scale; both axes unscale it before the crosshair
                // coordinate is set.
                object[] crd = ds.GetPoint(curFrame);
                object x = plot.XAxis.UnscaleValue(crd[0]);
                object y = plot.YAxis.UnscaleValue(crd[1]);
                crd[0] = x; crd[1] = y;
                if (!coord.Visible) coord.Visible = true;
                coord.SetCrosshairCoordinate(crd);
            }
            else if (coord != null) coord.Visible = false;

            // The state check is repeated before the repaint, which Invoke runs on the control's
            // thread; any exception there is only written to the trace.
            if (Visible && IsHandleCreated && !IsDisposed) 
            {
                try { 
                    Invoke(new Action(() => { Update(); })); 
                }
                catch (Exception ex) { 
                    Trace.WriteLine(ex.Message); 
                }
            }
        }

        private void OnUpdatePlaybackPosition(object sender, EventArgs e)
        {
            // Inverse of DoFrameIndexUpdate: the cursor's sample index plus _offset is sent as the
            // frame to sync to, e.g. cursor 150 with offset 200 requests frame 350.
            if (plot.GetCursor(out _, out int xValCrsIdx, out _, out _))
            {
                NotifyPointSyncRequest(xValCrsIdx + _offset, null);
            }
        }
        #endregion

        #region Drag/Drop Functions

        protected override void Plot_MouseMove(object sender, MouseEventArgs e)
        {
            // Starts a drag of this waveform once the left button leaves the drag box recorded on
            // mouse-down, with no modifier or with Ctrl held; nothing happens while the plot's own
            // drag is active.
            if (plot.DragActive) return;

            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                if (ModifierKeys == Keys.None || (ModifierKeys & Keys.Control) == Keys.Control)
                {
                    if ((_dragBoxFromMouseDown != System.Drawing.Rectangle.Empty) && (!_dragBoxFromMouseDown.Contains(e.X, e.Y)))
                    {
                        // The mouse has moved outside the rectangle.
                        DragDropEffects dropEffect = DragDropEffects.Move;
                        // The payload carries the raw samples, timing, RPM, offset and source
                        // units so a drop target can build its own overlay in its own display
                        // units.
                        DataObject dataObj = new DataObject(new WfrmDragDropContainer(_roi.Name, _roi.DisplayName, 
                            _direction, _arWfrm_original, _roi.CalculationContainer.DeltaTime, _roi.CalculationContainer.RPM, 
                            _offset, _numPts, plot, _roi.CalculationContainer.SourceAmpUnits, _isHistoricalPlot));
                        plot.DoDragDrop(dataObj, dropEffect);
                    }
                }
            }
        }

        protected override void Plot_DragOver(object sender, DragEventArgs e)
        {
            // Only waveform payloads are accepted; one coming from this same plot returns before
            // the effect is set to Move.
            if (e.Data.GetDataPresent(typeof(WfrmDragDropContainer)))
            {
                if ((e.Data.GetData(typeof(WfrmDragDropContainer)) as WfrmDragDropContainer).Plot == sender) return;
            }
            else
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            e.Effect = DragDropEffects.Move;
        }

        protected override void Plot_DragDrop(object sender, DragEventArgs e)
        {
            // Only Move or Copy drops are handled; the key state decides below whether existing
            // overlays are kept.
            if (e.Effect != DragDropEffects.Move && e.Effect != DragDropEffects.Copy) return;

            DragDropKeyState state = new DragDropKeyState(e.KeyState);

            if (e.Data.GetDataPresent(typeof(WfrmDragDropContainer)))
            {
                WfrmDragDropContainer wfddc = e.Data.GetData(typeof(WfrmDragDropContainer)) as WfrmDragDropContainer;
                if (wfddc.Plot == sender) return;

                // Acceleration-sensor waveforms cannot be shown on a displacement plot, so the
                // drop is refused with a message.
                if ((wfddc.SourceAmpUnits == enAmplitudeUnits.Acceleration_Gs) && 
                    (_roi.CalculationContainer.WfrmAmpUnits == enAmplitudeUnits.Displ_mil))
                {
                    MessageBox.Show("Cannot convert a waveform from an acceleration sensor to displacement", "Invalid Overlay", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // Create overlay and store
                WaveformOverlayTrace trc = new WaveformOverlayTrace(_roi, wfddc);

                // Without Ctrl the new trace replaces all overlays, unless a data set with the
                // trace's name is already on the plot.
                if (!state.Ctrl && plot.LocateDataSet(trc.Name) < 0)
                {
                    // Remove existing overlays before adding new one
                    RemoveAllOverlayTraces();
                }

                // Add the trace, set the data
                AddOverlayTrace(trc);
                // Renders the overlay using this region's RPM, then repositions the phase warning
                // since the overlay set changed.
                DisplayDataOverlay(trc, _roi.CalculationContainer.RPM);
                AdjustOvlyPhaseRefWarning();
            }
        }

        private void AdjustOvlyPhaseRefWarning()
        {
            // Acts only while the phase panel shows a value at a known position and at least one
            // overlay exists; otherwise the warning is hidden.
            if (_ovlyPhase != null && !_ovlyPhase.Hidden && _ovlyPhase.Lines > 1 && _ovlyPhase.VertPos >= 0 && OverlayCount > 0)
            {
                var ovlyOther = GetOverlay(0);
                // just a straight comparison of roi/direction names
                if (OverlayCount == 1 && ovlyOther.SourceRoi.Name == _phaseRefRoi && ovlyOther.SourceDirection == _phaseRefDir)
                {
                    panelWarn.Visible = false;
                }
                else
                {
                    // Places the warning at the control's right edge, level with the phase panel
                    // inside the plot.
                    int x = ClientRectangle.Right - panelWarn.Width;
                    int y = plot.Top + _ovlyPhase.VertPos;
                    panelWarn.Location = new System.Drawing.Point(x, y);
                    panelWarn.Visible = true;
                }
            }
            else
                panelWarn.Visible = false;
        }

        #endregion

        #region Axis Limits/Zooming
        // Get plot amplitude limits
        public override bool GetLimits_Local(out double ampMin, out double ampMax, out AmpDisplayUnit ampUnit, out object xMin, out object xMax, out AmpDisplayUnit? xUnit)
        {
            // this will start a new scaling process if it's been indicated
            if (TracesChanged) ScaleTraces();

            // Values come from the last ScaleTraces run; time limits are boxed doubles and the x
            // unit is always null here.
            ampMin = _minValAmp_local;
            ampMax = _maxValAmp_local;
            ampUnit = _ampUnit_local;

            xMin = _minValTime_local;
            xMax = _maxValTime_local;
            xUnit = null;

            return _limitsValid;
        }

        // Get plot user defined limits/units
        public override void GetUserLimits_Local(out double? ampUMin, out double? ampUMax, out DateTime? ampUSet, out AmpDisplayUnit ampUnit,
                                        out object xUMin, out object xUMax, out DateTime? xUSet, out AmpDisplayUnit? xUnit)
        {
            // Amplitude user limits are reported only when the axis returns a set time, and
            // converted to double; time limits are passed through as objects.
            ampUMin = null;
            ampUMax = null;
            plot.YAxis.GetUserScale(out object y1, out object y2, out ampUSet);
            if (ampUSet != null)
            {
                if (y1 != null)
                    ampUMin = DrawingMath.ToDouble(y1);
                if (y2 != null)
                    ampUMax = DrawingMath.ToDouble(y2);
            }
            ampUnit = _ampUnit_local;

            xUMin = null;
            xUMax = null;
            xUnit = null;

            plot.XAxis.GetUserScale(out object x1, out object x2, out xUSet);
            if (xUSet != null)
            {
                if (x1 != null)
                    xUMin = x1;
                if (x2 != null)
                    xUMax = x2;
            }
        }

        protected void AxisAutoscaleHandler(object oSender, PlotAxis axis)
        {
            // With external limits and a plot-type container the container clears the user limits
            // for the matching axis; any other axis value clears all.
            if (plot.IsDisposed) return;
            if (
               _useExternalLimits && _pltTypCntr != null)
            {
                var userAxis = UserLimitAxes.All;
                switch (axis)
                {
                    case PlotAxis.X:
                        userAxis = UserLimitAxes.X;
                        break;
                    case PlotAxis.Y:
                        userAxis = UserLimitAxes.Y;
                        break;
                }
                _pltTypCntr.ClearUserLimits(userAxis);
            }
            else
            {
                // Otherwise the axis drops its user scale and returns to the external limits when
                // they are in use, else autoscales, and the plot details are saved.
                if (axis == PlotAxis.X)
                {
                    plot.XAxis.ClearUserScale(true);
                    if (_useExternalLimits)
                        plot.XAxis.SetFixedScale(_minX_extern, _maxX_extern);
                    else
                        plot.XAxis.SetAutoScale();
                }
                else if (axis == PlotAxis.Y)
                {
                    plot.YAxis.ClearUserScale(true);
                    if (_useExternalLimits)
                        plot.YAxis.SetFixedScale(_minAmp_extern, _maxAmp_extern);
                    else
                        plot.YAxis.SetAutoScale();
                }
                UpdatePlotDetails();
            }
        }

        public override void ClearUserLimits(UserLimitAxes axes)
        {
            // Clears the user scale on the requested axes; ctxClick is false, so OnResetScale goes
            // straight to SetAxisFullRange.
            if (axes == UserLimitAxes.X || axes == UserLimitAxes.All)
                plot.XAxis.ClearUserScale(true);
            if (axes == UserLimitAxes.Y || axes == UserLimitAxes.All)
                plot.YAxis.ClearUserScale(true);
            OnResetScale(false, true);
        }

        protected override void OnResetScale(bool ctxClick = false, bool isExtern = false)
        {
            if (plot.IsDisposed) return;
            // A context-menu reset with external limits and a container hands the clear to the
            // container and stops; otherwise it clears both user scales before the full range is
            // applied.
            if (ctxClick)
            {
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
            SetAxisFullRange();
        }

        private void SetAxisFullRange()
        {
            // External limits take precedence; otherwise each axis returns to its stored user
            // scale when one is available, else autoscales.
            if (_useExternalLimits)
            {
                plot.XAxis.SetFixedScale(_minX_extern, _maxX_extern);
                plot.YAxis.SetFixedScale(_minAmp_extern, _maxAmp_extern);
            }
            else
            {
                if (plot.XAxis.UserScaleAvailable)
                    plot.XAxis.SetUserScale();
                else
                    plot.XAxis.SetAutoScale();
                if (plot.YAxis.UserScaleAvailable)
                    plot.YAxis.SetUserScale();
                else
                    plot.YAxis.SetAutoScale();
            }

            UpdatePlotDetails();
        }

        #endregion

        protected override ScaledDataSet[] TraceDataSets
        {
            get
            {
                // Built lazily: when the cache is null or empty it receives the main trace, if
                // any, then each overlay's display data, and is reused until it is emptied again.
                // DisplayTraces relies on the main trace being first.
                if (_traceDataSets == null || _traceDataSets.Count <= 0)
                {
                    if (_traceDataSets == null)
                        _traceDataSets = new List<ScaledDataSet>();

                    if (_arWfrm_display != null)
                        _traceDataSets.Add(_arWfrm_display);


                    for (int i = 0; i < OverlayCount; i++)
                    {
                        var trc = (WaveformOverlayTrace)GetOverlay(i);
                        if (trc.DataDisplay != null)
                            _traceDataSets.Add(trc.DataDisplay);
                    }
                }
                return _traceDataSets.ToArray();
            }
        }

        protected override void OnClearOverlays(object obj, EventArgs args)
        {
            // After overlays are cleared the axis ranges and the phase warning are recomputed.
            base.OnClearOverlays(obj, args);
            AdjustRange();
            AdjustOvlyPhaseRefWarning();
        }

        // Update waveform specific plot options
        public void UpdateWaveformOptions(bool defTimeRevs)
        {
            // A changed time-revs option takes effect at once; rotations are used only when the
            // region's RPM is above zero.
            if (_defTimeRevs != defTimeRevs)
            {
                _xUnitsInitialized = false;
                _defTimeRevs = defTimeRevs;
                if (_roi.CalculationContainer.RPM > 0 && _defTimeRevs)
                    ((TimeAxis)plot.XAxis).TimeDisplay = TimeUnits.Rotations;
                else
                    ((TimeAxis)plot.XAxis).TimeDisplay = TimeUnits.Seconds;
            }
        }

        protected override void Overlay_DestinationUnitsChanged(object sender)
        {
            var el = sender as WaveformOverlayTrace;
            // When this plot's units become displacement, an overlay from an acceleration source
            // is removed with a message; overlays are refreshed afterwards.
            if ((el.SourceRoi.CalculationContainer.SourceAmpUnits == enAmplitudeUnits.Acceleration_Gs) && (el.DestinationRoi.CalculationContainer.WfrmAmpUnits == enAmplitudeUnits.Displ_mil))
            {
                MessageBox.Show(OrientationLabel.Text + ": Cannot convert waveform overlay from an acceleration sensor to displacement.  Overlay will be removed.", "Invalid Overlay", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                RemoveOverlayTrace(el);
            }
            if (el != null) OverlaysChanged();
        }

        #region Private Functions

        #region Roi Events

        private void _roi_DataChanged(object sender, bool hasData)
        {
            // A distance change reported by the container redraws with the current traces; any
            // other data change clears the plot.
            if (_container.ObjectDistanceChange)
                DisplayTraces(false);
            else
                ClearData();
        }

        private void UpdateWaveformUnitLabels(QuavirexPlotXY plot, Roi roi, bool labelsOnly = false)
        {
            // Acts only after a successful calculation. The amplitude label is shortened when the
            // plot is 260 pixels tall or less, and the time mode is chosen only when labelsOnly is
            // false and the user has not set a time unit.
            if ((roi != null) && (roi.CalculationState == ROICalcState.Success) &&
                (roi.CalculationContainer != null))
            {
                bool useShortLabel = plot.Height <= 260;  // at full-screen size
                if (_roi != null && _roi.CalculationContainer != null)
                {
                    plot.YAxisLabel = _roi.CalculationContainer.WfrmAmplUnitString(useShortLabel, _ampUnit_current);
                }

                if (!labelsOnly && !_timeUnitsUser.HasValue)  // don't update if user has changed value
                {
                    if (_roi.CalculationContainer.RPM > 0.0 && _defTimeRevs)
                        ((TimeAxis)plot.XAxis).TimeDisplay = TimeUnits.Rotations;
                    else
                        ((TimeAxis)plot.XAxis).TimeDisplay = TimeUnits.Seconds;
                }
            }
        }

        private void _roi_UnitsChanged(object sender)
        {
            // Zoom limits set in the old units no longer match the data, so both user scales are
            // dropped before the data is rescaled.
            if (plot.IsDisposed) return;

            TracesChanged = true;
            plot.XAxis.ClearUserScale(true);
            plot.YAxis.ClearUserScale(true);

            RefreshData();
        }

        private void RefreshData()
        {
            // Only while data is shown: re-scales the raw samples in the current units, refreshes
            // offset and count from the scaled set, redraws, clears cursors that may now be out of
            // range, and saves the details.
            if (_dataDisplayed)
            {
                TracesChanged = true;
                _arWfrm_display = _roi.CalculationContainer.ScaleWfrmForDisplay(_arWfrm_original, BasePlot.MainTag,
                    DirectionString(_direction), _roi.LineColor);

                _offset = _arWfrm_display.Offset;
                _numPts = _arWfrm_display.NumPoints;

                DisplayTraces();

                // Make sure any existing cursor positions are still within range
                ClearAllCursors();

                UpdatePlotDetails();
            }
        }
        #endregion

        protected void ScaleTraces()
        {
            // Marks the limits incomplete until the end of the method; GetLimits_Local returns
            // this flag.
            _limitsValid = false;

            // Initialize
            if (TraceDataSets.Length == 0)
            {
                // With no traces every limit falls back to 0..1 so the axes still get a valid
                // range.
                _minValAmp_curr = 0.0;
                _maxValAmp_curr = 1.0;
                _minValAmp_local = 0.0;
                _maxValAmp_local = 1.0;
                _minValTime_curr = 0.0;
                _maxValTime_curr = 1.0;
                _minValTime_local = 0.0;
                _maxValTime_local = 1.0;
                _limitsValid = true;
                return;
            }
            // Starting at the opposite extremes lets the first trace set each limit.
            _minValAmp_curr = double.MaxValue;
            _maxValAmp_curr = double.MinValue;
            _minValAmp_local = double.MaxValue;
            _maxValAmp_local = double.MinValue;
            _minValTime_curr = double.MaxValue;
            _maxValTime_curr = double.MinValue;
            _minValTime_local = double.MaxValue;
            _maxValTime_local = double.MinValue;

            // Find local limits
            _ampUnit_local = QUAVIREX.Common.Helpers.NormalizeUnits(TraceDataSets, AmpDisplayUnit.Auto);
            // NormalizeUnits picks one display unit for all traces; the local limits below are
            // read before any switch to external units.
            _ampUnit_current = _ampUnit_local;
            for (int i = 0; i < TraceDataSets.Length; i++)
            {
                ScaledDataSetF sds = TraceDataSets[i] as ScaledDataSetF;
                if (sds != default(ScaledDataSetF))
                {
                    if (sds.Minimum < _minValAmp_local) { _minValAmp_local = sds.Minimum; }
                    if (sds.Maximum > _maxValAmp_local) { _maxValAmp_local = sds.Maximum; }
                    // A trace spans Delta * Offset to Delta * (Offset + NumPoints) seconds; e.g.
                    // Delta 0.001, Offset 100 and NumPoints 1000 give 0.1 to 1.1 s.
                    if ((sds.Delta * sds.Offset) < _minValTime_local) { _minValTime_local = (sds.Delta * sds.Offset); }
                    if ((sds.Delta * (sds.Offset + sds.NumPoints)) > _maxValTime_local) { _maxValTime_local = (sds.Delta * (sds.Offset + sds.NumPoints)); }
                }
            }

            // Update local units and re-scale if necessary
            if (_useExternalLimits)
            {
                // With external limits every trace switches to the external unit so all traces
                // share the units of those limits.
                if (_ampUnit_extern != _ampUnit_current)
                {
                    // Update all traces to external units
                    foreach (ScaledDataSetF sds in TraceDataSets)
                    {
                        if (sds != default(ScaledDataSetF))
                            sds.DispUnit = _ampUnit_extern;
                    }
                    _ampUnit_current = _ampUnit_extern;
                }
            }
            else
            {
                // Without external limits the traces use the normalized local unit.
                if (_ampUnit_local != _ampUnit_current)
                {
                    // Update all traces to local units
                    foreach (ScaledDataSetF sds in TraceDataSets)
                    {
                        if (sds != default(ScaledDataSetF))
                            sds.DispUnit = _ampUnit_local;
                    }
                    _ampUnit_current = _ampUnit_local;
                }
            }

            // Find current limits
            for (int i = 0; i < TraceDataSets.Length; i++)
            {
                // Second pass after the unit switch, so the current amplitude limits are in the
                // displayed units.
                ScaledDataSetF sds = TraceDataSets[i] as ScaledDataSetF;
                if (sds != default(ScaledDataSetF))
                {
                    if (sds.Minimum < _minValAmp_curr) { _minValAmp_curr = sds.Minimum; }
                    if (sds.Maximum > _maxValAmp_curr) { _maxValAmp_curr = sds.Maximum; }
                    if ((sds.Delta * sds.Offset) < _minValTime_curr) { _minValTime_curr = (sds.Delta * sds.Offset); }
                    if ((sds.Delta * (sds.Offset + sds.NumPoints)) > _maxValTime_curr) { _maxValTime_curr = (sds.Delta * (sds.Offset + sds.NumPoints)); }
                }
            }

            // Get user limits if defined
            plot.XAxis.GetUserScale(out object xUMin, out object xUMax, out var tmp);
            // A user zoom overrides the current limits, each side only when the axis holds a value
            // for it.
            if (tmp != null)
            {
                if (xUMin != null)
                    _minValTime_curr = DrawingMath.ToDouble(xUMin);
                if (xUMax != null)
                    _maxValTime_curr = DrawingMath.ToDouble(xUMax);
            }
            plot.YAxis.GetUserScale(out object yUMin, out object yUMax, out tmp);
            if (tmp != null)
            {
                if (yUMin != null)
                    _minValAmp_curr = DrawingMath.ToDouble(yUMin);
                if (yUMax != null)
                    _maxValAmp_curr = DrawingMath.ToDouble(yUMax);
            }

            _limitsValid = true;

            // Clearing the flag stops GetLimits_Local from rescaling again until traces change.
            TracesChanged = false;
        }

        protected override void DisplayTraces(bool isSetData = false)
        {
            // Scaling comes first so labels, data and ranges below all use the units it settles
            // on.
            ScaleTraces();
            UpdateWaveformUnitLabels(plot, _roi);

            for (int i = 0; i < TraceDataSets.Length; i++)
            {
                
                ScaledDataSetF ds = TraceDataSets[i] as ScaledDataSetF;
                if (ds != default(ScaledDataSetF))
                {

                    var wfrm = new Data1Num();
                    // The samples start at time Offset * Delta with one value per Delta seconds.
                    wfrm.Populate(ds.NumPoints, ds.Values, 0, ds.Delta, ds.Offset * ds.Delta);
                    wfrm.RPM = ds.RPM;

                    // Check if a dataSet exists for the current wfrm
                    int j = plot.LocateDataSet(ds.Name);
                    // A data set already on the plot under this trace's name is updated in place;
                    // otherwise the first trace replaces the plot's data and later traces are
                    // added beside it.
                    if (j >= 0)
                    {
                        // Update the waveform dataset
                        plot.ForceRescale();
                        plot.UpdateData(j, wfrm);
                    }
                    else if (i == 0)
                    {
                        // Add the data
                        plot.SetData(wfrm, null, ds.Name, ds.Name2, ds.IdColor, false);
                    }
                    else
                    {
                        // add the data but do not remove from here
                        plot.AddData(wfrm, null, ds.Name, ds.Name2, ds.IdColor, false, false);
                    }
                }
            }

            // Max Pk-Pk spans all data sets on the plot; e.g. a main trace of -2..3 with an
            // overlay of -4..1 shows 7.000.
            var minVal = double.MaxValue;
            var maxVal = double.MinValue;
            for (var k = 0; k < plot.DataSets; k++)
            {
                plot.GetDataSet(k).data.GetDataLimits(1, out object ycMin, out object ycMax);
                double yMinValue = DrawingMath.ToDouble(ycMin);
                double yMaxValue = DrawingMath.ToDouble(ycMax);
                if (yMinValue < minVal) { minVal = yMinValue; }
                if (yMaxValue > maxVal) { maxVal = yMaxValue; }
            }


            // The time mode is chosen once after each reset of the flag, so a user change in
            // between is not overwritten.
            if (!_xUnitsInitialized)
            {
                if (_roi != null && _roi.CalculationContainer != null && _roi.CalculationContainer.RPM > 0.0 && _defTimeRevs)
                    ((TimeAxis)plot.XAxis).TimeDisplay = TimeUnits.Rotations;
                else
                    ((TimeAxis)plot.XAxis).TimeDisplay = TimeUnits.Seconds;

                _xUnitsInitialized = true;
            }

            // Update measurement overlay
            string[] arRight = new string[] { string.Empty };
            // An axis symmetric about zero shows peak-to-peak; otherwise only the maximum value is
            // shown, under the same panel name.
            if (((NumericAxis)plot.YAxis).SymmetricAboutZero)
            {
                arRight = new string[2] { "Max Pk-Pk:", _PAD + (maxVal - minVal).ToString("0.000") };
                plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "maxPkPk", 2, arRight);
            }
            else
            {
                arRight = new string[2] { "Max Value:", _PAD + maxVal.ToString("0.000") };
                plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "maxPkPk", 2, arRight);
            }

            bool hideExc = false;
            // E.g. 12 exceptions at 1.5 percent read "12 (1.5%)"; a zero count blanks the panel
            // and hides it.
            if (_errorCount > 0)
                arRight = new string[2] { "Exceptions:", _PAD + _errorCount.ToString() + " (" + _errorPercent.ToString("0.0") + "%)" };
            else
            {
                arRight = new string[1] { " " };
                hideExc = true;
            }
            plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "exceptions", arRight.Length, arRight);
            plot.HideMeasurementOverlay(OverlayPaneType.Right, "exceptions", hideExc);

            // only once do we create an active (crosshair) overlay
            var pt = (CrosshairOverlay)plot.GetActiveOverlay("tracker");
            // The tracker is created once and found again by its name in DoFrameIndexUpdate; its
            // line length comes from the plot height at creation.
            if (pt == null)
            {
                // Create tracker if it doesn't exist
                pt = new CrosshairOverlay("tracker");
                pt.CrosshairColor = QuavirexPlotSetup.ColorPlaybackMarker;
                pt.FlagType = PlotCursorFlagType.Circle_Filled;
                pt.FlagSize = 10;
                pt.HorizontalLineLength = 0;
                pt.VerticalLineLength = plot.Height / 2 - 5;
                pt.LineWidth = 2;
                pt.Visible = false;
                plot.AddActiveOverlay(pt);
            }

            AdjustRange();

        }

        protected override void AdjustRange()
        {
            // Set axis scale to current limits
            plot.XAxis.TrueRange(false);
            plot.XAxis.IncludeInRange(_minValTime_curr);
            plot.XAxis.IncludeInRange(_maxValTime_curr, true);

            plot.YAxis.TrueRange(false);
            plot.YAxis.IncludeInRange(_minValAmp_curr);
            plot.YAxis.IncludeInRange(_maxValAmp_curr, true);

            OnResetScale();
            InitExportBitmap();
        }

        public void SetData(bool uncalc, float[] arWfrm, int ofsWfrm, int nptWfrm, double framerate, int errorCount, double errorPercent, bool spectrumAllowed)
        {
            // New data arrives here. Timing and raw data are stored first, the display copy is
            // built, DisplayTraces runs before the spectrum markers, and the trigger marker is
            // added after the plot data is updated.
            _spectrumAllowed = spectrumAllowed;

            ClearUnitOverrides();

            TracesChanged = true;
            // Update axis units (this may override a pending DisplayTraces())
            if (_roi != null && _roi.CalculationContainer != null)
            {
                // The label uses the current unit before any rescale; DisplayTraces may set it
                // again.
                plot.YAxisLabel = _roi.CalculationContainer.WfrmAmplUnitString(false, _ampUnit_current);
            }

            // The cursor format gains a digit when the sample period rounds to 0 at three
            // decimals: 5000 fps gives 0.0002 s and "0.000#", while 500 fps gives 0.002 s and
            // "0.000".
            _deltaTime = 1.0 / framerate;
            if (Math.Round(_deltaTime, 3) == 0)
                plot.SetAxisCursInfoFormat(PlotAxis.X, "0.000#");
            else
                plot.SetAxisCursInfoFormat(PlotAxis.X, "0.000");

            _arWfrm_original = arWfrm;
            _offset = ofsWfrm;
            _numPts = nptWfrm;
            _firstTime = _offset * _deltaTime;

            _errorCount = errorCount;
            _errorPercent = errorPercent;

            // Without data the no-data label shows, empty for an uncalculated region, and the time
            // span and spectrum region are zeroed.
            if (_arWfrm_original == null)
            {
                if (uncalc)
                    labelNoData.Text = string.Empty;
                else
                    labelNoData.Text = NoDataMessage;
                labelNoData.Visible = true;

                _minValTime_local = 0.0;
                _maxValTime_local = 0.0;
                _specStart = 0.0;
                _specEnd = 0.0;

                _dataDisplayed = false;
                SpecRegButtonsVisible = false;
            }
            else
            {
                // Scale and convert the data for display if we have any
                _arWfrm_display = _roi.CalculationContainer.ScaleWfrmForDisplay(_arWfrm_original, BasePlot.MainTag,
                    LabelString, _roi.LineColor);

                // Update display
                labelNoData.Visible = false;
                DisplayTraces(true);
                // Full range is applied after the data is on the plot so the axes cover it.
                SetAxisFullRange();


                _specStart = _roi.CalculationContainer.SpecStart;
                _specEnd = _roi.CalculationContainer.SpecEnd;

                // transient path spectrum limits are relative to the start of the data
                if (_roi.CalculationMode == enROICalculationMode.Trans_Path && _specStart < _minValTime_local)
                {
                    // Transient-path limits are relative to the data start: a stored 0.5..1.5
                    // region with data starting at 2.0 s becomes 2.5..3.5.
                    _specStart += _minValTime_local;
                    _specEnd += _minValTime_local;
                }
                UpdateSpecLimits();
                _dataDisplayed = true;

                // Update phase angle reference if needed
                UpdatePhaseReference();

                // Trigger indicator? : must occur after plot.UpdateData (i.e., DisplayTraces)
                UpdateTriggerIndicator();
            }

            // Runs for both the data and no-data cases.
            RefreshOverlaysFromDetails();
            AdjustOvlyPhaseRefWarning();

            _listAssociatedMeasLocs = null;
        }

        #region Export Functions

        private void OnExportWaveform(object obj, EventArgs args)
        {
            if (_pdc != null && _pdc.ExportWaveform != null)
            {
                enExportDataRequestType requestType;
                // Reads the request type from the clicked item's Tag; anything but SinglePlot
                // exports all plots.
                if ((enExportDataRequestType)(obj as ToolStripMenuItem).Tag == enExportDataRequestType.SinglePlot)
                    requestType = enExportDataRequestType.SinglePlot;
                else
                    requestType = enExportDataRequestType.AllPlots;
                _pdc.ExportWaveform(this, requestType);
            }
        }

        #endregion

        #region Amplitude Specific Methods

        #region Spectrum Region Functions

        // Check if spectrum region options should be displayed
        private bool ShowSpecRegionLockOptions()
        {
            // Compares at two decimals, so a 0.001..4.999 region on 0..5 s of data counts as the
            // full waveform and hides the lock option.
            bool showSpecRegionOptions = true;

            // Check if the current spectrum data region includes the entire waveform
            if (System.Math.Round(_specStart, 2) == System.Math.Round(_minValTime_local, 2) &&
                System.Math.Round(_specEnd, 2) == System.Math.Round(_maxValTime_local, 2))
            {
                showSpecRegionOptions = false;
            }

            return showSpecRegionOptions;
        }

        private void UpdateSpecLimitMarkerColors()
        {
            // Spectrum region limit markers
            MarkerOverlay markerStart = (MarkerOverlay)plot.GetActiveOverlay("specStart");
            // Locked regions use orange square flags, unlocked ones the default color with round
            // flags; markers not yet created are skipped.
            if (markerStart != null)
            {
                markerStart.MarkerColor = _pltMgr.SpecRegionsLocked ? System.Drawing.Color.Orange : QuavirexPlotSetup.ColorSpecLimitMarkers;
                markerStart.FlagType = _pltMgr.SpecRegionsLocked ? PlotCursorFlagType.Square_Filled : PlotCursorFlagType.Circle_Filled;
            }

            MarkerOverlay markerEnd = (MarkerOverlay)plot.GetActiveOverlay("specEnd");
            if (markerEnd != null)
            {
                markerEnd.MarkerColor = _pltMgr.SpecRegionsLocked ? System.Drawing.Color.Orange : QuavirexPlotSetup.ColorSpecLimitMarkers;
                markerEnd.FlagType = _pltMgr.SpecRegionsLocked ? PlotCursorFlagType.Square_Filled : PlotCursorFlagType.Circle_Filled;
            }
        }

        private void UpdateSpecLimits()
        {
            // Acquisition plots have no spectrum markers or panel.
            if (IsAcquisition) return;  // bypass calcs for DataAcq mode

            // Display only if spectrum is currently available
            if (_spectrumAllowed && _arWfrm_original != null && _arWfrm_original.Length > 64)
            {

                float[] xStart = { (float)_specStart }; float[] xEnd = { (float)_specEnd };

                // Spectrum region limit markers
                MarkerOverlay markerStart = (MarkerOverlay)plot.GetActiveOverlay("specStart");
                // A new marker gets the Adjusting handler for the current lock state, and the step
                // buttons follow that state; OnSpecRegionLock swaps the handler later. An existing
                // marker is only moved.
                if (markerStart == null)
                {
                    markerStart = new MarkerOverlay("specStart", PlotAxis.X, MarkerOverlay.CoordinateType.Absolute);
                    markerStart.SetMarkerCoordinates(xStart);
                    markerStart.MarkerColor = _pltMgr.SpecRegionsLocked ? System.Drawing.Color.Orange : QuavirexPlotSetup.ColorSpecLimitMarkers;
                    markerStart.LabelStyle = MarkerOverlay.LabelType.Tip;
                    markerStart.FlagType = _pltMgr.SpecRegionsLocked ? PlotCursorFlagType.Square_Filled : PlotCursorFlagType.Circle_Filled;
                    // Touch mode uses larger flags for easier grabbing.
                    markerStart.FlagSize = _pltMgr.TouchUIMode ? 20 : 12;
                    markerStart.LineWidth = 2;
                    markerStart.Adjustable = true;
                    if (_pltMgr.SpecRegionsLocked) {
                        markerStart.Adjusting += LockedSpecRegionAdjustingCatcher;
                        SpecRegButtonsVisible = true;
                    } else {
                        markerStart.Adjusting += SpecRegionAdjustingCatcher;
                        SpecRegButtonsVisible = false;
                    }
                    markerStart.Adjusted += SpecRegionAdjustedCatcher;
                    plot.AddActiveOverlay(markerStart);
                }
                else
                    markerStart.SetMarkerCoordinates(xStart);

                MarkerOverlay markerEnd = (MarkerOverlay)plot.GetActiveOverlay("specEnd");
                if (markerEnd == null)
                {
                    markerEnd = new MarkerOverlay("specEnd", PlotAxis.X, MarkerOverlay.CoordinateType.Absolute);
                    markerEnd.SetMarkerCoordinates(xEnd);
                    markerEnd.MarkerColor = _pltMgr.SpecRegionsLocked ? System.Drawing.Color.Orange : QuavirexPlotSetup.ColorSpecLimitMarkers;
                    markerEnd.LabelStyle = MarkerOverlay.LabelType.Tip;
                    markerEnd.FlagType = _pltMgr.SpecRegionsLocked ? PlotCursorFlagType.Square_Filled : PlotCursorFlagType.Circle_Filled;
                    markerEnd.FlagSize = _pltMgr.TouchUIMode ? 20 : 12;
                    markerEnd.LineWidth = 2;
                    markerEnd.Adjustable = true;
                    if (_pltMgr.SpecRegionsLocked) {
                        markerEnd.Adjusting += LockedSpecRegionAdjustingCatcher;
                        SpecRegButtonsVisible = true;
                    } else {
                        markerEnd.Adjusting += SpecRegionAdjustingCatcher;
                        SpecRegButtonsVisible = false;
                    }
                    markerEnd.Adjusted += SpecRegionAdjustedCatcher;
                    plot.AddActiveOverlay(markerEnd);
                }
                else
                    markerEnd.SetMarkerCoordinates(xEnd);

                // Spectrum measurement overlays
                string[] arTip1 = new string[] { "Spectrum Start:", _PAD + _specStart.ToString("0.000") + " sec", "Spectrum End:", _PAD + _specEnd.ToString("0.000") + " sec" };
                plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "specLims", 4, arTip1);

                // Reset is enabled when either limit differs, exactly, from the full local span.
                _enableSpecReset = false;
                if (_arWfrm_display != null)
                {
                    if (_specStart != _minValTime_local)
                        _enableSpecReset = true;
                    if (_specEnd != _maxValTime_local)
                        _enableSpecReset = true;
                }
            }
            else    // remove the spectrum limit indicators if they previously existed
            {
                plot.RemoveActiveOverlay("specStart");
                plot.RemoveActiveOverlay("specEnd");
                string[] arTip1 = new string[] { " ", " ", " ", " " };
                plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "specLims", 4, arTip1);
                _enableSpecReset = false;
            }
        }
        #endregion

        public void SpecRegionAdjustingCatcher(object o)
        {
            // Live drag of an unlocked marker; ignored while a spectrum calculation runs.
            if (_pltMgr.SpecRegCalculating) return;

            MarkerOverlay mo = o as MarkerOverlay;
            if (mo != null)
            {
                mo.GetMarkerCoordinates(out MarkerOverlay.CoordinateType coordType, out object[] coords);
                // Only absolute marker coordinates are handled; only the dragged limit changes and
                // it is clamped to the data.
                if (coordType != MarkerOverlay.CoordinateType.Absolute)
                    return;
                double newStart = _specStart;
                double newEnd = _specEnd;
                if (mo.Name == "specStart")
                    newStart = DrawingMath.ToDouble(coords[0]);
                else if (mo.Name == "specEnd")
                    newEnd = DrawingMath.ToDouble(coords[0]);
                else
                    return;

                // Check if the spec region is below the minimum threshold
                if (newStart < _minValTime_local)
                    newStart = _minValTime_local;
                if (newEnd > _maxValTime_local)
                    newEnd = _maxValTime_local;
                // A region under 64 samples is refused by broadcasting the unchanged limits, which
                // puts the markers back; e.g. 0.05 s at a _deltaTime of 0.001 is 50 samples.
                if ((newEnd - newStart) / _deltaTime < 64)
                {
                    SpecRegionEvents.Instance.NotifySpecRegionUpdated(_specStart, _specEnd, _roi);
                    return;
                }

                SpecRegionEvents.Instance.NotifySpecRegionUpdated(newStart, newEnd, _roi);
            }
        }

        public void LockedSpecRegionAdjustingCatcher(object o)
        {
            // Locked drag keeps the region width, moving the other limit by the same amount and
            // pinning at the data ends.
            if (_pltMgr.SpecRegCalculating) return;

            MarkerOverlay mo = o as MarkerOverlay;
            if (mo != null)
            {
                mo.GetMarkerCoordinates(out MarkerOverlay.CoordinateType coordType, out object[] coords);
                if (coordType != MarkerOverlay.CoordinateType.Absolute)
                    return;

                double newStart = _specStart;
                double newEnd = _specEnd;
                double range = _specEnd - _specStart;
                if (mo.Name == "specStart")
                {
                    newStart = DrawingMath.ToDouble(coords[0]);
                    // With range 1 and data 0..5, dragging start to 4.5 pins it at 4.0 with end
                    // 5.0, and dragging it below 0 gives 0..1.
                    if (newStart < _minValTime_local)
                    {
                        newStart = _minValTime_local;
                        newEnd = newStart + range;
                    }
                    else if (newStart > (_maxValTime_local - range))
                    {
                        newStart = (_maxValTime_local - range);
                        newEnd = _maxValTime_local;
                    }
                    else
                    {
                        double diff = newStart - _specStart;
                        newEnd = _specEnd + diff;
                    }
                }
                else if (mo.Name == "specEnd")
                {
                    // Same rule mirrored for the end marker: past the end pins to the last range,
                    // below min + range pins to the first.
                    newEnd = DrawingMath.ToDouble(coords[0]);
                    if (newEnd > _maxValTime_local)
                    {
                        newEnd = _maxValTime_local;
                        newStart = newEnd - range;
                    }
                    else if (newEnd < (_minValTime_local + range))
                    {
                        newEnd = (_minValTime_local + range);
                        newStart = _minValTime_local;
                    }
                    else
                    {
                        double diff = newEnd - _specEnd;
                        newStart = _specStart + diff;
                    }
                }
                else
                    return;

                SpecRegionEvents.Instance.NotifySpecRegionUpdated(newStart, newEnd, _roi);
            }
        }

        public void SpecRegionAdjustedCatcher(object o)
        {
            // When a drag finishes, the spectrum calculation starts for the stored limits, which
            // the Adjusting broadcasts have already updated.
            if (_pltMgr.SpecRegCalculating) return;
            _pltMgr.StartCalculateSpectrumRegion(_specStart, _specEnd, _roi);
        }

        private void CalculateSpecRegionStep(bool forward)
        {
            // Steps by a fraction of the width and keeps the width; e.g. 1..3 with step 0.25 moves
            // forward to 1.5..3.5, or with a 3.2 s end of data to 1.2..3.2.
            double newStart = _specStart;
            double newEnd = _specEnd;
            double range = _specEnd - _specStart;
            double increment = range * _pltMgr.SpecRegionStepPerc;

            if (forward)
            {
                newEnd += increment;
                if (newEnd > _maxValTime_local)
                    newEnd = _maxValTime_local;
                newStart = newEnd - range;
            }

            if (!forward)
            {
                newStart -= increment;
                if (newStart < _minValTime_local)
                    newStart = _minValTime_local;
                newEnd = newStart + range;
            }

            _specStart = newStart;
            _specEnd = newEnd;
        }

        private void OnSpecRegionReset()
        {
            // A reset broadcast returns this plot to its full data span.
            SetSpecRegion(_minValTime_local, _maxValTime_local);
        }

        protected void OnSpecRegionUpdated(double start, double end, Roi roi)
        {
            // Transient-path plots clamp incoming limits to their own data before storing them.
            if (_roi.CalculationMode == enROICalculationMode.Trans_Path)
            {
                if (_pltMgr.SpecRegionsLocked)  // Keep the locked range within the data
                {
                    double range = end - start;
                    // Locked: the width is kept and the region slides back inside the data, or
                    // becomes the full span when the data is shorter than the width.
                    if ((_maxValTime_local - _minValTime_local) < range) { start = _minValTime_local; end = _maxValTime_local; }
                    else if (start < _minValTime_local) { start = _minValTime_local; end = start + range; }
                    else if (end > _maxValTime_local) { end = _maxValTime_local; start = end - range; }
                }
                else
                {
                    // Check if the spec region has been moved off the ends of the data

                    // if both are off, set them back to the full range
                    if (start < _minValTime_local && end > _maxValTime_local)
                    {
                        // Unlocked: a region past both ends becomes the full span; one past a
                        // single end is pinned there and widened to at least 64 samples.
                        start = _minValTime_local;
                        end = _maxValTime_local;
                    }
                    else if (start < _minValTime_local)
                    {
                        start = _minValTime_local;
                        // E.g. _deltaTime 0.001 with start pinned at 0 and end 0.03 widens the end
                        // to 0.064.
                        if (end - start < _deltaTime * 64)
                        {
                            end = start + _deltaTime * 64;
                        }
                    }
                    else if (end > _maxValTime_local)
                    {
                        end = _maxValTime_local;
                        if (end - start < _deltaTime * 64)
                        {
                            start = end - _deltaTime * 64;
                        }
                    }
                }
            }

            if (_pltMgr.SpecRegionsSynced || roi == null)
            {
                // Synced plots and broadcasts without a region accept the limits; otherwise only
                // the plot of the named region does.
                SetSpecRegion(start, end);
            }
            else
            {
                if (_roi.Equals(roi))
                {
                    SetSpecRegion(start, end);
                }
            }
        }

        private void OnSpecRegionUpdateSpan(double span)
        {
            // Lock sets a common width: each plot keeps its start and extends to the span, sliding
            // back when the end passes the data.
            if (_arWfrm_original == null)
                return;

            _specEnd = _specStart + span;
            if (_specEnd > _maxValTime_local)
            {
                _specEnd = _maxValTime_local;
                _specStart = _specEnd - span;
            }
            SetSpecRegion(_specStart, _specEnd);
        }

        public void SetSpecRegion(double start, double end)
        {
            // The plot's copy is clamped to the data span; the limits are also written to the
            // calculation container before the markers are redrawn.
            _specStart = start;
            _specEnd = end;

            if (_specStart < _minValTime_local) _specStart = _minValTime_local;
            if (_specEnd > _maxValTime_local) _specEnd = _maxValTime_local;

            // Update the spectal limits stored on the history ROI
            // These will be persisted to the database on save
            if (_roi.CalculationContainer != null)
            {
                _roi.CalculationContainer.SpecStart = start;
                _roi.CalculationContainer.SpecEnd = end;
            }

            UpdateSpecLimits();
        }

        private void MenuItem_ResetSpecRegions(object sender, EventArgs e)
        {
            // Turns sync off, broadcasts a reset so every plot returns to its full span, turns the
            // lock off with a notice when set, then recalculates for this plot's full span with no
            // region given.
            _pltMgr.SpecRegionsSynced = false;
            SpecRegionEvents.Instance.NotifySpecRegionReset();

            if (_pltMgr.SpecRegionsLocked)
            {
                _pltMgr.SpecRegionsLocked = false;
                SpecRegionEvents.Instance.NotifySpecRegionLock();
            }

            _pltMgr.StartCalculateSpectrumRegion(_minValTime_local, _maxValTime_local, null);
        }

        private void MenuItem_LockSpecRegions(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            // Locking broadcasts this plot's width to every plot before calculating; the lock
            // event always follows so every plot swaps marker handlers.
            _pltMgr.SpecRegionsLocked = item.Checked;

            if (_pltMgr.SpecRegionsLocked)
            {
                // Update the lock start/end range
                double range = _specEnd - _specStart;
                SpecRegionEvents.Instance.NotifySpecRegionUpdateSpan(range);
                // Calculate the spectrum now with the current data
                _pltMgr.StartCalculateSpectrumRegion(_specStart, _specEnd, null);
            }

            SpecRegionEvents.Instance.NotifySpecRegionLock();
        }

        private void MenuItem_SyncSpecRegions(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            // Syncing broadcasts this plot's limits and then calculates for its region; unchecking
            // only clears the flag.
            _pltMgr.SpecRegionsSynced = item.Checked;

            if (_pltMgr.SpecRegionsSynced)
            {
                SpecRegionEvents.Instance.NotifySpecRegionSync(_specStart, _specEnd, _roi);
                // Calculate the spectrum now after the region has been synced
                _pltMgr.StartCalculateSpectrumRegion(_specStart, _specEnd, AssociatedRoi);
            }
        }

        // Event callbacks

        private void OnSpecRegionSync(double start, double end, Roi roi)
        {
            // A sync broadcast is handled like an ordinary update; OnSpecRegionUpdated applies it
            // to this plot when sync is on.
            OnSpecRegionUpdated(start, end, roi);
        }

        public void OnSpecRegionLock()
        {
            // Historical plots ignore lock changes.
            if (_isHistoricalPlot)
                return;

            MarkerOverlay markerStart = (MarkerOverlay)plot.GetActiveOverlay("specStart");
            MarkerOverlay markerEnd = (MarkerOverlay)plot.GetActiveOverlay("specEnd");

            // Locked drags keep width, unlocked drags move one limit; removing a handler that is
            // not attached has no effect, so the swap works from either state.
            if (_pltMgr.SpecRegionsLocked)
            {
                UpdateSpecLimitMarkerColors();

                if (markerStart != null){
                    markerStart.Adjusting -= SpecRegionAdjustingCatcher;
                    markerStart.Adjusting += LockedSpecRegionAdjustingCatcher;
                }
                if (markerEnd != null){
                    markerEnd.Adjusting -= SpecRegionAdjustingCatcher;
                    markerEnd.Adjusting += LockedSpecRegionAdjustingCatcher;
                }

                // Step buttons appear only when the region has current, non-volatile data.
                if (!_roi.CalculationNeeded && !_roi.Volatile && _arWfrm_original != null)
                {
                    SpecRegButtonsVisible = true;
                }

            }
            if (!_pltMgr.SpecRegionsLocked)
            {
                UpdateSpecLimitMarkerColors();

                if (markerStart != null)
                {
                    markerStart.Adjusting -= LockedSpecRegionAdjustingCatcher;
                    markerStart.Adjusting += SpecRegionAdjustingCatcher;
                }
                if (markerEnd != null)
                {
                    markerEnd.Adjusting -= LockedSpecRegionAdjustingCatcher;
                    markerEnd.Adjusting += SpecRegionAdjustingCatcher;
                }
                SpecRegButtonsVisible = false;
            }
        }

        public double SpecStart { get { return _specStart;}}
        public double SpecEnd { get { return _specEnd;}}
        public Roi AssociatedRoi { get { return _roi; } }
        public void EnableSpecRegionSynch(bool enable)
        {
            // Controls whether the Synchronize Spectrum Regions menu item is offered.
            _enableSpectRegionSync = enable;
        }

        public bool SpecRegButtonsVisible
        {
            set
            {
                // The three panels are always shown or hidden together; the getter-less property
                // only drives them.
                if (value)
                {
                    panelSpecRegionForward.Visible = true;
                    panelSpecRegionBack.Visible = true;
                    panelWaterfall.Visible = true;
                }
                else
                {
                    panelSpecRegionForward.Visible = false;
                    panelSpecRegionBack.Visible = false;
                    panelWaterfall.Visible = false;
                }
            }
        }

        // Button events
        private void buttonSpecRegForward_RepeatClick(object sender, EventArgs e)
        {
            // Ignored while a calculation runs; otherwise steps, broadcasts the new limits, then
            // starts the calculation for this region.
            if (_pltMgr.SpecRegCalculating) return;

            CalculateSpecRegionStep(true);
            SpecRegionEvents.Instance.NotifySpecRegionUpdated(_specStart, _specEnd, _roi);
            _pltMgr.StartCalculateSpectrumRegion(_specStart, _specEnd, _roi);
        }

        private void buttonSpecRegBack_RepeatClick(object sender, EventArgs e)
        {
            // Backward step with the same sequence as the forward button.
            if (_pltMgr.SpecRegCalculating) return;

            CalculateSpecRegionStep(false);
            SpecRegionEvents.Instance.NotifySpecRegionUpdated(_specStart, _specEnd, _roi);
            _pltMgr.StartCalculateSpectrumRegion(_specStart, _specEnd, _roi);
        }

        private void buttonWaterfall_Click(object sender, EventArgs e)
        {
            // Computes every segment on the UI thread before handing the list to the plot manager.
            List<SpecRegionSegment> lstSpecRegionSegment = CalculateSpecRegionSegments();
            _pltMgr.DisplaySpectrumCascade(lstSpecRegionSegment, this);
        }

        public List<SpecRegionSegment> CalculateSpecRegionSegments()
        {
            // Slides a window of the current width across the data in steps of the width times the
            // step fraction; e.g. width 1, step 0.25 and data 0..2 give five segments starting at
            // 0, 0.25, 0.5, 0.75 and 1.0.
            List<SpecRegionSegment> lstSpecRegionSegment = new List<SpecRegionSegment>();

            double dRange = _specEnd - _specStart;
            double dIncrement = dRange * _pltMgr.SpecRegionStepPerc;

            double dStart = _minValTime_local;
            double dEnd = dRange + _minValTime_local;

            while (dEnd <= _maxValTime_local)
            {
                SpecRegionSegment srs = CalculateSpecRegionSegment(dStart, dEnd);
                srs.start = dStart;
                srs.end = dEnd;
                lstSpecRegionSegment.Add(srs);

                dStart += dIncrement;
                dEnd = dStart + dRange;
            }

            return lstSpecRegionSegment;
        }

        public SpecRegionSegment CalculateSpecRegionSegment(double start, double end)
        {
            // Most calculation parameters have already been set on the calculation container.
            float[] arSpec = null;

            // Sample period comes from the plot manager's framerate, not from _deltaTime.
            double deltaTime = 1.0 / _pltMgr.Framerate;
            int pathStart = 0;

            //NOTE: Subtracting the transient index from the start value is a temporary hack.
            //      Knowing which points are valid is hard without the cross-correlator windows.
            if (_roi.CalculationMode == enROICalculationMode.Trans_Path)
            {
                // Transient-path times are shifted by the active segment's start index before
                // indexing the raw samples.
                pathStart = _roi.CalculationContainer.TransPathActiveSegment.PathStartIdx;
            }
            // Start below 0 becomes 0 and end past the array becomes its length.
            int startIndex = (int)Math.Round(start / deltaTime) - pathStart;
            if (startIndex < 0) startIndex = 0;         // Temporary hack

            int endIndex = (int)Math.Round(end / deltaTime) - pathStart;
            if (endIndex > _arWfrm_original.Length) endIndex = _arWfrm_original.Length;   // Temporary hack

            // Select out the region to calc the spectrum on
            float[] arSelect = new float[endIndex - startIndex - 1];
            // Copies endIndex - startIndex - 1 samples; e.g. 0.5..1.0 s at 1000 fps gives indices
            // 500 and 1000 and 499 samples.
            Array.Copy(_arWfrm_original, startIndex, arSelect, 0, arSelect.Length);

            // The FFT is sized to the selection, the Hanning window is applied before it runs, and
            // Cleanup follows once the result is stored.
            QUAVIREX.Calculations.Filtering.MKL_FFT fft = new QUAVIREX.Calculations.Filtering.MKL_FFT((LorraRex.QUAVIREX_log)null, arSelect.Length);
            var arWindowed = QUAVIREX.Calculations.Windowing.Hanning(arSelect);
            arSpec = fft.Execute(arWindowed, enWindowType.Hanning);

            SpecRegionSegment srs = new SpecRegionSegment();
            srs.spec = arSpec;
            fft.Cleanup();

            return srs;
        }

        private void OnSynchAmpSpan(object sender, EventArgs e)
        {
            // Hands this region's limits to the amplification-span callback.
            _sasd(_specStart, _specEnd);
        }

        private void OnSynchExportSpan(object sender, EventArgs e)
        {
            // Hands this region's limits to the export-span callback.
            _sesd(_specStart, _specEnd);
        }
        #endregion


        public override void ClearData()
        {
            // No waveform-specific clearing here; the base does all the work.
            base.ClearData();
        }

        private void OnCurExpStart(object sender, EventArgs e)
        {
            // The export time counts from the first stored sample: offset 200 at 0.001 s gives
            // 0.2, and cursor index 50 gives 0.25; null leaves the end unchanged.
            if (plot.GetCursor(out _, out int xValCrsIdx, out _, out float cursorXDispValue))
            {
                var exportTime = _firstTime + xValCrsIdx * _deltaTime;
                _sesd(exportTime, null);
            }
        }

        private void OnCurExpEnd(object sender, EventArgs e)
        {
            // Same time rule as OnCurExpStart, sent as the end with the start left null.
            if (plot.GetCursor(out _, out int xValCrsIdx, out _, out float cursorXDispValue))
            {
                var exportTime = _firstTime + xValCrsIdx * _deltaTime;
                _sesd(null, exportTime);
            }
        }

        private void OnSetPhaseRef(object sender, EventArgs e)
        {
            // The dialog caps the frequency at half the framerate.
            PhaseReferenceDlg dlg = new PhaseReferenceDlg(_roi.CalculationContainer.Framerate / 2, _defFreqUnits,
                _pltMgr.TouchUIMode);
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                SetPhaseReference(dlg.Frequency);
            }
        }

        public void SetPhaseReference(double frequency)
        {
            // Computes this waveform's phase at the chosen frequency, marks this plot as reference
            // and publishes it with that angle as zero.
            double zeroPhase = 0.0;
            DrawingMath.WaveformPhaseAtFrequency(_arWfrm_original, _roi.CalculationContainer.Framerate, frequency, ref zeroPhase);
            _isPhaseReference = true;
            _swpr(this, frequency, zeroPhase);
        }

        private void OnClearPhaseRef(object sender, EventArgs e)
        {
            // A null reference plot is the clear request; the three-argument SetPhaseReference
            // then hides the phase line.
            _swpr(null, 0, 0);
        }
        // May have been passed the same plot that we're displaying
        public void SetPhaseReference(WaveformPlot refPlot, double frequency, double zeroAngle)
        {
            // Shows the phase readout for a reference; nothing happens when the control has no
            // size.
            if (this.Width <=0.0 && this.Height <=0)
                return;

            bool hideOvly = false;
            // Display or clear phase angle
            string[] arLine;

            // Frequency and zero angle are stored even when the reference is cleared; the region
            // and direction change only for a non-null reference.
            _phaseRefFreq = frequency;
            _phaseRefZero = zeroAngle;

            if (refPlot != null)
            {
                _phaseRefRoi = refPlot._roi.Name;
                _phaseRefDir = refPlot._direction;
            }         

            _isPhaseReference = false;

            // E.g. 29.5 reads "(29.50 Hz)" in Hertz, or "(1770 CPM)" in cycles per minute.
            string freqStr = _defFreqUnits == enFreqUnits.Hertz ? "(" + frequency.ToString("f2") + " Hz)" : "(" + (frequency * 60.0).ToString("f0") + " CPM)";
            // No reference or no waveform clears and hides the line.
            if (refPlot == null || _arWfrm_original == null)
            {
                // No waveform present, clear it out
                arLine = new string[] { " " };
                hideOvly = true;
            }
            else if (_phaseRefRoi == _roi.Name && _phaseRefDir == _direction)
            {
                // We are the phase reference
                _isPhaseReference = true;
                arLine = new string[2] { "Phase Reference:", _PAD + freqStr };
            }
            else
            {
                double phase = 0.0;
                DrawingMath.WaveformPhaseAtFrequency(_arWfrm_original, _roi.CalculationContainer.Framerate, frequency, ref phase);
                // Other plots show their own phase at that frequency relative to the reference's
                // zero angle.
                double relAngle = DrawingMath.RelativeAngularDifference(zeroAngle, phase);
                arLine = new string[2] { "Relative Phase:", _PAD + relAngle.ToString("f2") + " " + freqStr };
            }
          
            plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "phase", arLine.Length, arLine);
            plot.HideMeasurementOverlay(OverlayPaneType.Right, "phase", hideOvly);

            // The new line count can push panels out, so overlap and the warning are rechecked.
            PreventOverlayCollisions(); 
            AdjustOvlyPhaseRefWarning();
        }

        public override enFreqUnits DefaultFrequencyUnits
        {
            get { return _defFreqUnits; }
            set
            {
                // Only an actual change rewrites the phase line.
                if (_defFreqUnits != value)
                {
                    _defFreqUnits = value;
                    UpdatePhaseReference(true);
                }
            }
        }

        private void UpdatePhaseReference(bool unitChange = false)
        {
            // Runs only while a phase value is shown.
            if (_ovlyPhase != null && _ovlyPhase.Lines > 1)
            {
                // Display or clear phase angle
                string[] arLine = null;
                if (_isPhaseReference)
                {
                    // A unit change just rewrites the reference line; new data on the reference
                    // clears the reference everywhere, since its zero angle came from the old
                    // waveform.
                    if (unitChange)
                    {
                        string freqStr = _defFreqUnits == enFreqUnits.Hertz ? "(" + _phaseRefFreq.ToString("f2") + " Hz)" : "(" + (_phaseRefFreq * 60.0).ToString("f0") + " CPM)";
                        arLine = new string[2] { "Phase Reference:", _PAD + freqStr };
                        plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "phase", arLine.Length, arLine);
                    }
                    else
                        _swpr(null, 0, 0);
                }
                else
                {
                    double phase = 0.0;
                    // Other plots recompute their relative angle against the stored zero.
                    DrawingMath.WaveformPhaseAtFrequency(_arWfrm_original, _roi.CalculationContainer.Framerate, _phaseRefFreq, ref phase);
                    double relAngle = DrawingMath.RelativeAngularDifference(_phaseRefZero, phase);
                    string freqStr = _defFreqUnits == enFreqUnits.Hertz ? "(" + _phaseRefFreq.ToString("f2") + " Hz)" : "(" + (_phaseRefFreq * 60.0).ToString("f0") + " CPM)";
                    arLine = new string[2] { "Relative Phase:", _PAD + relAngle.ToString("f2") + " " + freqStr };
                    plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "phase", arLine.Length, arLine);
                }
            }
        }
        protected override void CursorDisplayLinesAdjust(int lines, bool hidden)
        {
            // The cursor display takes lines from the right pane, so overlap and the warning are
            // rechecked.
            _cursorLines = lines;
            _cursorHidden = hidden;
            PreventOverlayCollisions();
            AdjustOvlyPhaseRefWarning();
        }

        // Hide measurement overlays that don't fit, without removing them
        protected void PreventOverlayCollisions()
        {

            // Only expanded plots that have all four panels are checked.
            if (!Expanded) { return; }
            if (_ovlyMaxPkPk == null || _ovlySpecLims == null || _ovlyPhase == null || _ovlyErr == null) { return; }

            float lineHt = plot.MeasurementOverlayDefaultLineHeight(OverlayPaneType.Right);
            // E.g. height 200 at 16 px per line gives 12 lines, 9 with a 3-line cursor; panels of
            // 2, 4, 2 and 2 lines total 10, so only Exceptions is hidden.
            int maxLines = (int)Math.Floor(this.Height / lineHt);
            if (!_cursorHidden)
            {
                maxLines -= _cursorLines;
            }

            int totalLines = 0;
            bool hideMaxPkPk = false;
            totalLines += _ovlyMaxPkPk.Lines;
            bool hideSpecLims = false;
            totalLines += _ovlySpecLims.Lines;
            bool hidePhase = false;
            totalLines += _ovlyPhase.Lines;
            bool hideErr = false;
            totalLines += _ovlyErr.Lines;
            // Panels drop in a fixed order (exceptions, spectrum limits, max, then phase) until
            // the rest fit.
            if (totalLines > maxLines)
            {
                hideErr = true; totalLines -= _ovlyErr.Lines;
            }
            if (totalLines > maxLines)
            {
                hideSpecLims = true; totalLines -= _ovlySpecLims.Lines;
            }
            if (totalLines > maxLines)
            {
                hideMaxPkPk = true; totalLines -= _ovlyMaxPkPk.Lines;
            }
            if (totalLines > maxLines)
            {
                hidePhase = true; totalLines -= _ovlyPhase.Lines;
            }

            // Hiding is applied only where the state changes.
            if (_ovlyMaxPkPk.Hidden != hideMaxPkPk)
            {
                plot.HideMeasurementOverlay(OverlayPaneType.Right, "maxPkPk", hideMaxPkPk);
            }
            if (_ovlySpecLims.Hidden != hideSpecLims)
            {
                plot.HideMeasurementOverlay(OverlayPaneType.Right, "specLims", hideSpecLims);
            }
            if (_ovlyPhase.Hidden != hidePhase)
            {
                plot.HideMeasurementOverlay(OverlayPaneType.Right, "phase", hidePhase);
            }
            if (_ovlyErr.Hidden != hideErr)
            {
                plot.HideMeasurementOverlay(OverlayPaneType.Right, "exceptions", hideErr);
            }
        }

        #region Overlay amplitude limits, in absence of user scale/limits

        protected override bool OverlaysMaxAmpl(out float maxAmp)
        {
            // Largest overlay display maximum; false with no overlays.
            maxAmp = float.MinValue;
            if (OverlayCount <= 0)
            {
                return false;
            }

            for (int i = 0; i < OverlayCount; i++)
            {
                var ovly = (GetOverlay(i) as WaveformOverlayTrace);
                if (ovly.MaxAmpDisplay > maxAmp)
                {
                    maxAmp = ovly.MaxAmpDisplay;
                }
            }
            return true;
        }

        protected override bool OverlaysMinAmpl(out float minAmp)
        {
            // Smallest overlay display minimum; false with no overlays.
            minAmp = float.MaxValue;
            if (OverlayCount <= 0)
            {
                return false;
            }

            for (int i = 0; i < OverlayCount; i++)
            {
                var ovly = (GetOverlay(i) as WaveformOverlayTrace);
                if (ovly.MinAmpDisplay < minAmp)
                {
                    minAmp = ovly.MinAmpDisplay;
                }
            }
            return true;
        }
        #endregion

        private void OnAttachWaveform(object obj, EventArgs args)
        {
            if (_pdc != null && _pdc.AttachWaveform != null)
            {
                // The item Tag is the target hierarchy item; a composite plot image goes with the
                // raw samples and timing.
                Hierarchy.IItem hi = (obj as ToolStripMenuItem).Tag as Hierarchy.IItem;
                var wfrm = this.CopyCompositePlot(false, System.Drawing.Size.Empty, true, true);
                // Displacement source units are sent as Displ_mil; other units pass through.
                _pdc.AttachWaveform(hi, _roi, _arWfrm_original, _deltaTime, _firstTime, _direction,
                    _roi.CalculationContainer.SourceAmpUnits == enAmplitudeUnits.Displacement ? enAmplitudeUnits.Displ_mil : _roi.CalculationContainer.SourceAmpUnits, string.Empty, wfrm);
            }
        }



        public ExportContainer_Waveform GetExportData()
        {
            // No scaled data means nothing to export.
            if (_arWfrm_display == null)
                return null;

            string traceName;
            if (_isHistoricalPlot)
                traceName = this.Name;
            else
            {
                // Live plots are named from the line color, the region name when present and the
                // orientation, e.g. "Red ROI Left - " followed by the orientation text.
                traceName = this._roi.LineColor.Name + " ROI";
                string roiName = GetRoiName();
                if (roiName.Length > 0)
                    traceName += " " + roiName;
                traceName += " - " + GetPlotOrientation();
            }

            return new ExportContainer_Waveform(_pltMgr, _defFreqUnits, (float)_roi.Distance, _roi.DistanceUnit.ToString(), _arWfrm_display.Values, _deltaTime, _firstTime, _direction, plot.YAxisLabel, traceName, _isHistoricalPlot);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Historical plots never subscribed; removing a handler that was not added has no
            // effect.
            if (!_isHistoricalPlot)
            {
                SpecRegionEvents.Instance.SpecRegionUpdatedEvent -= OnSpecRegionUpdated;
                SpecRegionEvents.Instance.SpecRegionSyncEvent -= OnSpecRegionSync;
                SpecRegionEvents.Instance.SpecRegionLockEvent -= OnSpecRegionLock;
                SpecRegionEvents.Instance.SpecRegionResetEvent -= OnSpecRegionReset;
                SpecRegionEvents.Instance.SpecRegionUpdateSpanEvent -= OnSpecRegionUpdateSpan;
            }
            if (disposing && _roi != null)
            {
                _roi.UnitsChanged -= _roi_UnitsChanged;
                _roi.DataChanged -= _roi_DataChanged;
            }

            // The base is disposed only once.
            if (!this.IsDisposed)
                base.Dispose(disposing);
        }
        private void SetTriggerIndicatorSeconds()
        {
            // MinValue leaves the default -1, so no trigger marker is drawn.
            if(_pltMgr.RecordingStartToTriggerDuration!= TimeSpan.MinValue)
                _triggerIndicatorSeconds = _pltMgr.RecordingStartToTriggerDuration.TotalSeconds;
        }
        private void UpdateTriggerIndicator()
        {
            if (_triggerIndicatorSeconds < 0)
                return;


            // A goldenrod vertical line at the trigger time, on the same axis as the samples.
            var earlyTrigger = new MarkerOverlay("x_triggerTime", PlotAxis.X, MarkerOverlay.CoordinateType.Absolute);
            earlyTrigger.SetMarkerCoordinates(new float[] { (float)_triggerIndicatorSeconds });
            earlyTrigger.LineWidth = 2;
            earlyTrigger.MarkerColor = System.Drawing.Color.Goldenrod;
            plot.AddActiveOverlay(earlyTrigger);
        }

        /// <summary>
        /// Sets up the components container and font-based scaling.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
