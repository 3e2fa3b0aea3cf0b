/*
 * Shows the frequency spectrum of one ROI in one direction and keeps its axes, cursors and
 * map-frequency markers in step with the data. SetData stores the raw spectrum, derives the bin
 * width and the frequency range, and has the ROI's CalculationContainer scale a display copy.
 * DisplayTraces then calls ScaleTraces to find amplitude and frequency limits and settle a common
 * display unit, pushes each trace into the plot without its first two bins, and finishes through
 * AdjustRange, OnResetScale and UpdatePlotDetails. ROI events, cursor-sync events, map-preference
 * callbacks, drag/drop of other spectra and context-menu handlers re-enter this path or change the
 * cursor and peak-marker state. The TracesChanged flag, the limit fields and _peakLocAmp connect
 * these entry points.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Calculations;

namespace QUAVIREX.Shared.Controls
{

    /// <summary>
    /// Spectrum plot built on BasePlot: the main spectrum is trace 0, and spectra dropped from
    /// other plots are added as overlay traces.
    /// </summary>
    public class SpectrumPlot : BasePlot
    {
        #region Fields

        /// <summary>
        /// Supplies the navigation context, shared keyword preferences and the export and attach
        /// callbacks used by the context-menu handlers.
        /// </summary>
        private PlotDelegateContainer _pdc;
        /// <summary>
        /// Called in DisplayTraces before an existing data set is replaced; a true result skips
        /// ForceRescale for that update.
        /// </summary>
        private InUpdateScalingDelegate _iusd;        
        /// <summary>
        /// Called by InitFiltering with the cursor frequency; when it is null, the filter menu
        /// handlers do nothing.
        /// </summary>
        private InitFilterForSpectFreqDelegate _ifsfd;
        /// <summary>
        /// Raw spectrum exactly as passed to SetData; RefreshData rescales it again after unit
        /// changes, and drag/drop and attach pass it on unscaled.
        /// </summary>
        private float[] _arSpec_original;        // QUAVIREX.Common.ScaledDataSetF instance is made in ROI_SpectrumCalcComplete and scaling is done via CalculationContainer directly on calculation
        /// <summary>
        /// Display copy of the spectrum built by ScaleSpecForDisplay; it is entry 0 of
        /// TraceDataSets when present, and its first two values are left out of the plot and of
        /// exported data.
        /// </summary>
        private QUAVIREX.Common.ScaledDataSetF _arSpec_display;
        /// <summary>
        /// Bin width, set in SetData as framerate / 2 / number of bins; for example 2000 / 2 / 1000
        /// = 1.0.
        /// </summary>
        private double _deltaFreq;
        /// <summary>
        /// First plotted frequency, two bins above zero, matching the two values DisplayTraces
        /// drops.
        /// </summary>
        private double _freqMin;
        /// <summary>
        /// Top of the spectrum, bin width times bin count, which equals half the frame rate.
        /// </summary>
        private double _freqMax;
        private double _framerate;
        /// <summary>
        /// Error count and percentage shown in the red exceptions overlay on the right pane; a
        /// count of 0 shows blank lines instead.
        /// </summary>
        private int _errorCount;
        private double _errorPercent;
        /// <summary>
        /// The _local limits come from the traces' own maxima before any unit change, and
        /// GetLimits_Local reports them. The _curr limits come after unit normalization and user
        /// scales, and AdjustRange uses them to set the axis range.
        /// </summary>
        private double _minValAmp_local;
        private double _maxValAmp_local;
        /// <summary>
        /// The amplitude minimum is always 0 unless a user Y scale overrides the _curr value.
        /// </summary>
        private double _minValAmp_curr;
        private double _maxValAmp_curr;
        private double _minValFrq_local;
        private double _maxValFrq_local;
        private double _minValFrq_curr;
        private double _maxValFrq_curr;
        /// <summary>
        /// Cleared at the start of ScaleTraces and set again when it finishes; returned by
        /// GetLimits_Local.
        /// </summary>
        private bool _limitsValid;
        /// <summary>
        /// When true, every cursor move runs peak location and the "Locate Peak" menu item is
        /// hidden.
        /// </summary>
        private bool _autoPeakLocate;
        /// <summary>
        /// Selects the harmonic cursor mode over the simple one; it starts false, so the
        /// constructor always sets simple mode.
        /// </summary>
        private bool _harmCursor;        
        /// <summary>
        /// When true and the container reports RPM &gt; 0, the frequency axis starts in orders
        /// rather than Hz or CPM.
        /// </summary>
        private bool _defFreqOrders = true;
        private bool _defLogAmpl;
        private bool _defDecibelAmpl;
        /// <summary>
        /// Reference value copied to the static NumericAxis.DecibelVRef, which every axis reads.
        /// </summary>
        private float _defDecibelVRef = 1f;
        /// <summary>
        /// Sound-file acquisitions always show orders when RPM &gt; 0 and use the alternate
        /// frequency axis label.
        /// </summary>
        private QUAVIREX.Common.enAcquisitionType _acqType;
        /// <summary>
        /// Together with _mddd, controls whether a plot click opens the microcursor message dialog.
        /// </summary>
        private bool _dispMicrocursorMsg;
        private MicrocursorDlgDisplayDelegate _mddd;
        /// <summary>
        /// Blank filler text that keeps the exceptions overlay two lines tall when there is nothing
        /// to report.
        /// </summary>
        private const string PAD = "    ";
        /// <summary>
        /// Point passed to the most recent FormContextMenu call.
        /// </summary>
        private PointF _ptRtClick = PointF.Empty;
        /// <summary>
        /// Set only while _pmc_PhaseMapStateChanged runs, so that PhaseMapPrefsChanged redraws the
        /// marker even when the frequency itself has not changed.
        /// </summary>
        private bool _phaseMapStateChange;
        /// <summary>
        /// Frequency last applied by PhaseMapPrefsChanged; the starting value of -2 fails the freq
        /// &gt;= 0 test every marker check uses.
        /// </summary>
        private float _prevPhaseMapFreq = -2f;
        /// <summary>
        /// Y value of the located peak while the "locPeak" overlay exists, otherwise null;
        /// GetLimits_Local raises the reported amplitude maximum to it.
        /// </summary>
        private double? _peakLocAmp;
        /// <summary>
        /// False until DisplayTraces picks the frequency units once; the constructor and a change
        /// of defaults in UpdateSpectrumOptions reset it.
        /// </summary>
        private bool _xUnitsInitialized;
        /// <summary>
        /// Designer container, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        #region Construction/Disposal

        /// <summary>
        /// Builds the plot in a fixed order. It creates components, holds back detail updates,
        /// hooks the ROI events, stores the callbacks and defaults, then configures the plot
        /// between BeginUpdate and EndUpdate. The last steps add the exceptions overlay and release
        /// detail updates.
        /// </summary>
        public SpectrumPlot(
            IPlotManager pltMgr,
            Roi roi,
            ImageProvider imageProvider,
            PlotExpandedDelegate ped,
            SetupOptionsRequestedDelegate sord,
            enDirection direction,
            PlotDelegateContainer pdc,
            SaveCompositePlotImageDelegate scpid,
            LocatePlotDelegate lpd,
            InitFilterForSpectFreqDelegate ifsfd,
            QUAVIREX.Common.enFreqUnits defFreqUnits,
            bool defFreqOrders,
            bool defLogAmpl,
            bool defDecibelAmpl,
            float defDecibelVRef,
            bool showLegend,            
            bool dispMicrocursorMsg,
            MicrocursorDlgDisplayDelegate mddd,
            UpdateScalingDelegate usd,
            InUpdateScalingDelegate iusd,
            ShowPlotImageDelegate spid = null
            )
            : base(pltMgr, roi, imageProvider, ped, sord, usd, PlotType.Spectrum, direction, scpid, lpd, defFreqUnits, showLegend, spid)
        {
            // Creates the component container and hooks Resize, so that labels are recalculated
            // when the control changes size.
            InitializeComponent();
            // UpdatePlotDetails returns early while _accumDetails is above zero, so no details are
            // written to the ROI between this call and AccumulateDetails(false).
            AccumulateDetails(true);
            // Both handlers are removed again in Dispose; without that, the ROI would keep calling
            // a disposed plot.
            _roi.DataChanged += new Roi.DataChangedHandler(_roi_DataChanged);
            _roi.UnitsChanged += new Roi.UnitsChangedHandler(_roi_UnitsChanged);
            _pdc = pdc;
            _ifsfd = ifsfd;            
            _iusd = iusd;
            _dispMicrocursorMsg = dispMicrocursorMsg; 
            _mddd = mddd;         
            _defFreqOrders = defFreqOrders;            
            _defLogAmpl = defLogAmpl;
            _defDecibelAmpl = defDecibelAmpl;
            _defDecibelVRef = defDecibelVRef;
            // Spectrum plots do not follow playback position.
            _trackPlayback = false;            
            plot.BeginUpdate();
            // The standard spectrum setup runs first, so the log, decibel and reference settings
            // below override whatever it chose for the Y axis.
            QuavirexPlotSetup.SetupSpectrumPlot(plot, _roi);
            ((PositiveAxis)plot.YAxis).LogDisplay = _defLogAmpl;
            ((PositiveAxis)plot.YAxis).DecibelDisplay = _defDecibelAmpl;
            // DecibelVRef is set through the type name, so it is a static value shared by all
            // plots, and the last plot to set it wins.
            NumericAxis.DecibelVRef = _defDecibelVRef;
            // _harmCursor is still false here, so this always selects ActiveSimple until
            // UpdateSpectrumOptions changes it.
            plot.CursorMode = _harmCursor ? PlotCursorMode.ActiveHarmonic : PlotCursorMode.ActiveSimple;
            plot.MicroCursor = true;
            // Lets Y autoscaling consider only data inside the visible X range.
            plot.AutoScaleYAxisToXAxisRange = true;
            // Sends autoscale requests to AxisAutoscaleHandler, so external limits and the plot
            // type container take part.
            plot.AxisAutoscaleOverride = AxisAutoscaleHandler;
            // Overlay found again by the name "exceptions" in DisplayTraces, which replaces its
            // text after each data update.
            MeasurementOverlay oCount = new MeasurementOverlay("exceptions");
            // Two padding lines plus a fixed sizing string keep the overlay width stable whether
            // or not errors are shown.
            string[] szInit = { PAD, PAD };
            oCount.SetText(2, szInit);
            oCount.TextAlignment = StringAlignment.Near;
            oCount.SizingString = "Exceptions:X";
            oCount.TextColor = Color.Red;
            plot.AddMeasurementOverlay(OverlayPaneType.Right, oCount);
            plot.EndUpdate();
            AccumulateDetails(false);
            // Ensures the first DisplayTraces call chooses the frequency units.
            _xUnitsInitialized = false;
        }

        /// <summary>
        /// Releases the designer components and detaches from the ROI before the base class
        /// disposes the plot.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && _roi != null)
            {
                // Removing with a new delegate instance works because delegate equality compares
                // the target object and the method.
                _roi.DataChanged -= new Roi.DataChangedHandler(_roi_DataChanged);
                _roi.UnitsChanged -= new Roi.UnitsChangedHandler(_roi_UnitsChanged);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup: creates the container, uses font scaling and attaches the resize
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Resize += new EventHandler(SpectrumPlot_Resize);
        }

        #endregion

        #region Public overrides
        /// <summary>
        /// Rebuilds the Y axis label from the current decibel transform and pushes orientation,
        /// axis display, external limits and legend state into the ROI's PlotDetails.
        /// </summary>
        protected override void UpdatePlotDetails()
        {
            // Skipped while updates are being held back or before any calculation container
            // exists.
            if (_accumDetails > 0 || _roi.CalculationContainer == null)
            {
                return;
            }
            DataTransforms xforms;
            double[] xformParams;
            plot.YAxis.GetTransforms(out xforms, out xformParams);
            
            // The Y axis transform flags tell whether values are currently shown in decibels; the
            // label text changes with that.
            bool isDecibel = ((xforms & DataTransforms.Decibel) != 0) ? true : false;
            // Plots 260 pixels tall or less get the compact form of the unit label.
            plot.YAxisLabel = _roi.CalculationContainer.SpecAmplUnitString(plot.Height <= 260, _ampUnit_current, isDecibel);
            _roi.PlotDetails.SetSpectrumDetails(
                Orientation,
                ((FrequencyAxis)plot.XAxis).FrequencyDisplay,
                ((PositiveAxis)plot.YAxis).LogDisplay,
                _useExternalLimits,
                _minAmp_extern,
                _maxAmp_extern,
                _ampUnit_extern,
                _showLegend,
                true);
        }

        #endregion Public overrides

        #region Content ContextMenu

        /// <summary>
        /// Builds the right-click menu in a fixed order: peak location, map frequencies, waveform
        /// reference, export, attach, filter initialization and finally the base items. Each group
        /// is added only when its preconditions hold.
        /// </summary>
        protected override void FormContextMenu(QuavirexPlot.PlotClickType type, PointF pt, ref ContextMenuStrip menu)
        {
            _ptRtClick = pt;
            // Manual peak location is only offered when automatic location is off, because
            // otherwise every cursor move already locates the peak.
            if (!_autoPeakLocate)
            {
                ToolStripMenuItem locatePeakItem = new ToolStripMenuItem("Locate Peak", null, OnLocatePeak);
                locatePeakItem.Enabled = true;
                menu.Items.Add(locatePeakItem);
            }
            // The calibrated motion-map item needs a loaded basis and an active map.
            if (_mmc != null && _mmc.HaveBasis && _mmc.IsMotionMapActive)
            {
                ToolStripMenuItem mmf = new ToolStripMenuItem("Set Calibrated Motion Map Frequency", null, OnUpdateMotionMapFreq);
                menu.Items.Add(mmf);
            }
            // The uncalibrated motion-map item needs a basis header of the uncalibrated type; it
            // uses the same handler as the calibrated item.
            if (_mmc_Uncal != null && _mmc_Uncal.BasisFileHeader is ImageAccess.MotionBasisFileHeader_Uncal && _mmc_Uncal.IsMotionMapActive)
            {
                ToolStripMenuItem mmUncal = new ToolStripMenuItem("Set Motion Map Frequency", null, OnUpdateMotionMapFreq);
                menu.Items.Add(mmUncal);
            }
            // The phase map also requires an uncalibrated basis header and an active map.
            if (_pmc != null && _pmc.BasisFileHeader is ImageAccess.MotionBasisFileHeader_Uncal && _pmc.IsPhaseMapActive)
            {
                ToolStripMenuItem pmf = new ToolStripMenuItem("Set Phase Map Frequency", null, OnUpdatePhaseMapFreq);
                menu.Items.Add(pmf);
            }
            // Waveform reference, export and attach items are left out during acquisition.
            if (!IsAcquisition)
            {
                menu.Items.Add("-");
                // A phase reference is only offered for an ROI with non-zero area, and is enabled
                // only while the active cursor is shown, because the handler reads its position.
                if (_roi.Width != 0 && _roi.Height != 0)
                {
                    ToolStripMenuItem wfrmRef = new ToolStripMenuItem("Set Waveform Phase Reference", null, OnSetWfrmPhaseRef);
                    wfrmRef.Enabled = (plot.ActiveCursorDisplayed);
                    menu.Items.Add(wfrmRef);
                    menu.Items.Add("-");
                }
                // The parent item has no handler; each child's Tag carries the request type that
                // OnExportSpectrum reads back.
                ToolStripMenuItem exportCurrent = new ToolStripMenuItem("Export Spectrum Data", null);
                ToolStripMenuItem exportCurrentPlot = new ToolStripMenuItem("Current Plot", null, OnExportSpectrum);
                exportCurrentPlot.Tag = enExportDataRequestType.SinglePlot;
                exportCurrent.DropDownItems.Add(exportCurrentPlot);
                ToolStripMenuItem exportAllPlot = new ToolStripMenuItem("All Spectrum Plots", null, OnExportSpectrum);
                exportAllPlot.Tag = enExportDataRequestType.AllPlots;
                exportCurrent.DropDownItems.Add(exportAllPlot);
                menu.Items.Add(exportCurrent);
                // Attaching is only offered for live plots outside classic mode.
                if (!_isHistoricalPlot && !_pltMgr.ClassicMode)
                {
                    // When the navigation context is an asset, the menu lists every child job and
                    // measurement location, each tagged with its hierarchy item for
                    // OnAttachSpectrum.
                    Hierarchy.IItem nav = _pdc.GetNavigationContext();
                    if (nav != null && nav is Hierarchy.Asset)
                    {
                        // The item is refreshed before its children are listed, so the submenus
                        // reflect the current hierarchy.
                        nav.Refresh();
                        ToolStripMenuItem attachItem = new ToolStripMenuItem("Attach Spectrum");
                        // The submenu caption is the configured job keyword with "s" appended.
                        ToolStripMenuItem jobs = new ToolStripMenuItem(_pdc.SharedPrefs.JobKeyword + "s");                        foreach (Hierarchy.Job j in (nav as Hierarchy.Asset).GetChildJobs())
                        {
                            ToolStripMenuItem mi = new ToolStripMenuItem(j.Name, null, OnAttachSpectrum);
                            mi.Tag = j;
                            jobs.DropDownItems.Add(mi);
                        }
                        attachItem.DropDownItems.Add(jobs);
                        ToolStripMenuItem mls = new ToolStripMenuItem(_pdc.SharedPrefs.MeasLocKeyword + "s");
                        // Measurement locations are listed the same way, under their plural
                        // keyword.
                        foreach (Hierarchy.MeasurementLocation m in (nav as Hierarchy.Asset).GetChildMeasurementLocations())
                        {
                            ToolStripMenuItem mi = new ToolStripMenuItem(m.Name, null, OnAttachSpectrum);
                            mi.Tag = m;
                            mls.DropDownItems.Add(mi);
                        }
                        attachItem.DropDownItems.Add(mls);
                        menu.Items.Add(attachItem);
                    }
                    else if (nav != null && nav.Parent != null && nav.Parent.Type == Hierarchy.enItemType.MeasLocation)
                    {
                        // When the context's parent is a measurement location, a single item is
                        // offered, tagged with the context item itself.
                        nav.Refresh();
                        ToolStripMenuItem attachItem = new ToolStripMenuItem(
                            "Attach Spectrum to Unassigned " + _pdc.SharedPrefs.JobKeyword + " Container",
                            null,
                            OnAttachSpectrum);
                        attachItem.Tag = nav;
                        menu.Items.Add(attachItem);
                    }
                }
            }
            // Filter initialization needs a live, non-acquisition plot with a visible active
            // cursor, because the caption shows the cursor frequency.
            if (!IsAcquisition && plot.ActiveCursorDisplayed && !IsHistoricalPlot)
            {
                object[] crsrCoordTransf = new object[3];
                // Transformed coordinates give the cursor frequency as displayed, in the current
                // axis units.
                plot.GetCursorTransf(out crsrCoordTransf[0], out crsrCoordTransf[1], out crsrCoordTransf[2]);
                string[] crsrCoordTransfStr;
                plot.GetCoordinateStrings(crsrCoordTransf, out crsrCoordTransfStr);
                // The axis postfix is trimmed with Substring(2, Length - 3), which drops its first
                // two characters and its last one; it must be at least three characters long.
                string units = plot.XAxis.GetAxisPostfix();                
                menu.Items.Add("-");
                ToolStripMenuItem initFilterItem = new ToolStripMenuItem(
                    ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.InitFilter) +
                    crsrCoordTransfStr[0] + " " + units.Substring(2, units.Length - 3));
                // The parent item's Name is its caption, while each child's Name is its menu key.
                initFilterItem.Name = ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.InitFilter);
                // The Manual and Fabricate children both end in InitFiltering and differ only in
                // the mode they pass.
                var manualItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.InitFiltManual), null, InitFiltManual_Click);
                manualItem.Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.InitFiltManual);
                manualItem.Enabled = true;
                initFilterItem.DropDownItems.Add(manualItem);
                var fabricateItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.InitFiltHdr), null, InitFiltHdr_Click);
                fabricateItem.Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.InitFiltHdr);
                fabricateItem.Enabled = true;
                initFilterItem.DropDownItems.Add(fabricateItem);
                menu.Items.Add(initFilterItem);
            }
            // A separator always precedes the base items, which come last in every menu.
            menu.Items.Add("-");
            AddBaseContextMenuItems(type, ref menu);
        }

        /// <summary>
        /// Starts filter initialization in manual mode.
        /// </summary>
        private void InitFiltManual_Click(object obj, EventArgs args)
        {
            InitFiltering(enFilterMode.Manual);
        }

        /// <summary>
        /// Starts filter initialization in Fabricate mode.
        /// </summary>
        private void InitFiltHdr_Click(object obj, EventArgs args)
        {
            InitFiltering(enFilterMode.Fabricate);
        }

        /// <summary>
        /// Reads the raw cursor X (data units, not the transformed display value) and passes it to
        /// the filter callback with this ROI and direction; the last two arguments are always null
        /// and 0.0.
        /// </summary>
        private void InitFiltering(enFilterMode mode)
        {
            if (_ifsfd == null || !plot.ActiveCursorDisplayed)
            {
                return;
            }
            object[] crsrCoord = new object[3];
            plot.GetCursor(out crsrCoord[0], out crsrCoord[1], out crsrCoord[2]);
            // DrawingMath.ToFloat converts the boxed cursor X to the float that the callback
            // takes.
            _ifsfd(_roi, _direction, mode, DrawingMath.ToFloat(crsrCoord[0]), null, 0.0);            
            return;
        }

        /// <summary>
        /// Converts the clicked item's Tag into an export request; any Tag other than SinglePlot
        /// becomes AllPlots.
        /// </summary>
        private void OnExportSpectrum(object obj, EventArgs args)
        {
            if (_pdc != null && _pdc.ExportSpectrum != null)
            {                
                enExportDataRequestType requestType;
                enExportDataRequestType tag = (enExportDataRequestType)(((ToolStripMenuItem)obj).Tag);
                if(tag == enExportDataRequestType.SinglePlot)
                {
                    requestType = enExportDataRequestType.SinglePlot;
                }
                else
                {
                    requestType = enExportDataRequestType.AllPlots;
                }
                _pdc.ExportSpectrum(this, requestType);
            }
        }

        /// <summary>
        /// Finds or opens the waveform plot for the same ROI and orientation through _lpd and
        /// passes it the spectrum cursor's X value unchanged. It does nothing if there is no cursor
        /// or the lookup does not return a WaveformPlot.
        /// </summary>
        private void OnSetWfrmPhaseRef(object sender, EventArgs e)
        {
            object xVal;
            object yVal;
            object zVal;
            if (!plot.GetCursor(out xVal, out yVal, out zVal))
            {
                return;
            }
            double timeVal = DrawingMath.ToDouble(xVal);
            // The waveform plot is looked up with the orientation that matches this plot's
            // direction.
            PlotOrientation po = _direction == enDirection.Horizontal ? PlotOrientation.Horizontal : PlotOrientation.Vertical;
            WaveformPlot wp = _lpd(_roi, PlotType.Waveform, po, true, true) as WaveformPlot;
            if (wp != null)
            {
                wp.SetPhaseReference(timeVal);
            }
        }

        /// <summary>
        /// Base key handling runs first; only keys it leaves unhandled reach the plus and minus
        /// zoom of the Y axis.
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

        #endregion

        #region PhaseMapPrefs Handlers

        /// <summary>
        /// Places the "mapFreq" crosshair at the motion-map frequency on data set 0, or hides it.
        /// For example, with data limits of 2 to 500, a frequency of 600 fails the range test and
        /// the marker is hidden.
        /// </summary>
        public override void MotMapFreqChanged(object sender, float freq, bool freqActive, bool mapActive)
        {
            bool validFreq = false;
            // A frequency counts as valid only if it is non-negative, data exists, and it lies
            // inside data set 0's X limits, inclusive.
            if (freq >= 0 && plot != null && plot.DataSets > 0)
            {
                object xMin; object xMax;
                // Dimension 0 of data set 0 holds its X, that is frequency, limits.
                plot.GetData(0).GetDataLimits(0, out xMin, out xMax);
                float minX = DrawingMath.ToFloat(xMin);
                float maxX = DrawingMath.ToFloat(xMax);
                if (freq >= minX & freq <= maxX)
                {
                    validFreq = true;
                }
            }

            // The crosshair exists only after the first DisplayTraces; before that, nothing is
            // shown or hidden.
            CrosshairOverlay crossHairOverlay = plot.GetActiveOverlay("mapFreq") as CrosshairOverlay;
            if (freqActive && validFreq && mapActive && crossHairOverlay != null)
            {
                // The marker sits on the curve: its Y value is read from data set 0 at the map
                // frequency.
                object yVal = plot.GetAmplitudeAt(0, freq);
                object[] coord = { freq, yVal, null };
                if (!crossHairOverlay.Visible)
                {
                    crossHairOverlay.Visible = true;
                }
                crossHairOverlay.SetCrosshairCoordinate(coord);
                return;
            }
            if (crossHairOverlay != null)
            {
                crossHairOverlay.Visible = false;
            }
        }

        /// <summary>
        /// Moves or hides the phase-map crosshair, but only when the controller reports a frequency
        /// change or a map state change is being forced. This method reads _pmc without a null
        /// check, so it needs a phase-map controller.
        /// </summary>
        public override void PhaseMapPrefsChanged(object sender, bool forceRecalc)
        {
            // Without the forced flag, turning the map on or off at an unchanged frequency would
            // leave the marker as it was.
            if (_pmc.FrequencyChange || _phaseMapStateChange)
            {
                float freq = _pmc.Frequency;
                bool validFreq = false;
                if (freq >= 0 && plot != null && plot.DataSets > 0)
                {
                    object xMin; object xMax;
                    plot.GetData(0).GetDataLimits(0, out xMin, out xMax);
                    float minX = DrawingMath.ToFloat(xMin);
                    float maxX = DrawingMath.ToFloat(xMax);
                    if (freq >= minX & freq <= maxX)
                    {
                        validFreq = true;
                    }

                }
                CrosshairOverlay crossHairOverlay = plot.GetActiveOverlay("mapFreq") as CrosshairOverlay;
                // Unlike the motion-map case, only the map's active state and the frequency range
                // decide visibility here.
                if (_pmc.IsPhaseMapActive && validFreq && crossHairOverlay != null)
                {
                    object yVal = plot.GetAmplitudeAt(0, freq);
                    object[] coord = {freq, yVal, null};
                    if (!crossHairOverlay.Visible)
                    {
                        crossHairOverlay.Visible = true;
                    }
                    crossHairOverlay.SetCrosshairCoordinate(coord);
                }
                else if ( crossHairOverlay != null)
                {
                    crossHairOverlay.Visible = false;
                }
                // Recorded even when the marker was hidden.
                _prevPhaseMapFreq = freq;
            }
        }

        /// <summary>
        /// Forces one marker update for the state change, then clears the flag so later preference
        /// changes again need a real frequency change.
        /// </summary>
        public override void _pmc_PhaseMapStateChanged(object sender, bool mapActive)
        {
            _phaseMapStateChange = true;
            PhaseMapPrefsChanged(null, false);
            _phaseMapStateChange = false;
        }

        #endregion

        #region Cursor Handlers

        /// <summary>
        /// Clears both cursors and tells synced plots with the same X data type. It then runs
        /// UpdateCursorPosition without peak location, which restores the round cursor flag and
        /// removes any peak trace.
        /// </summary>
        protected override void OnClearCursors(object obj, EventArgs args)
        {
            plot.ClearCursors(true);
            if (_pltMgr.SyncPlotCursors && _cursorSyncEnabled)
            {
                PlotCursorSyncEvents.Instance.NotifyPlotCursorsClear(this, AxisDataType(plot.XAxis));
            }

            UpdateCursorPosition(false, false);
        }

        /// <summary>
        /// Cursor moves from the base class locate the peak only when the automatic option is on.
        /// </summary>
        protected override void UpdateCursorPosition(bool isBump)
        {
            UpdateCursorPosition(_autoPeakLocate, isBump);
        }

        /// <summary>
        /// Moves the cursor to a located peak and draws the peak trace, or removes both. The X
        /// range offset is captured first and put back at the end, so peak location never scrolls
        /// the plot sideways.
        /// </summary>
        private void UpdateCursorPosition(bool peakLocate, bool isBump)
        {
            double peakAmp = 0.0;
            double peakFreq = 0.0;

            double lastAmp = 0.0, prevAmp = 0.0;
            double lastFreq = 0.0, prevFreq = 0.0;

            int iSet = 0;
            bool modified = false;
            object xOffset, yOffset;
            plot.XAxis.GetRangeOffset(out xOffset, out yOffset);
            int idx, nPts;
            float harmFreq;

            // Peak location runs only when it is requested, the move is not a keyboard bump, and
            // the cursor sits on a data set; this overload also returns the point index, point
            // count and harmonic frequency.
            if (peakLocate && !isBump && plot.GetCursor(out iSet, out idx, out nPts, out harmFreq))
            {
                Data1Num d1n = (Data1Num)plot.GetData(iSet);
                // LocatePeak reads neighbouring points through this callback into data set iSet.
                GetDataPointDelegate gdpd = OnGetDataPoint;
                modified = SpectrumDisplayHelper.LocatePeak(iSet, idx, nPts, harmFreq,
                    d1n.BinSize, d1n.FirstBin, d1n.Points, gdpd,
                    out peakAmp, out peakFreq, out lastAmp, out lastFreq, out prevAmp, out prevFreq);
            }

            if (modified)
            {
                // The cursor leaves the data points and is drawn at the located position, marked
                // with a filled down-triangle.
                plot.CursorOffData(iSet, peakAmp, peakFreq);
                plot.CursorFlag = PlotCursorFlagType.DownTriangle_Filled;
                // The three-point trace goes through the last, peak and previous values returned
                // by LocatePeak, in the same X/Y pairing that CursorOffData uses.
                float[] xArray = { (float)lastAmp, (float)peakAmp, (float)prevAmp };
                float[] yArray = { (float)lastFreq, (float)peakFreq, (float)prevFreq };
                Data2Num data = new Data2Num();
                data.Populate(xArray.Length, xArray, yArray);
                TraceOverlay traceOverlay = new TraceOverlay("locPeak");
                traceOverlay.TraceData = data;
                traceOverlay.ShowPoints = false;
                traceOverlay.LineColor = QuavirexPlotSetup.ColorLocateOverlay;
                traceOverlay.LineWidth = 2;
                plot.AddActiveOverlay(traceOverlay);
                // Keeps the peak's Y value so GetLimits_Local can include a peak that rises above
                // the data maximum.
                _peakLocAmp = peakFreq;
                // The Y range is extended to the peak, and 6 units of headroom keep the marker off
                // the top edge.
                plot.IncludeInRangeYAxis(peakFreq, true);
                plot.HeadRoom = 6.0f;
            }
            else
            {
                // Without a located peak, the cursor goes back to the round flag.
                if (plot.CursorFlag != PlotCursorFlagType.Circle_Filled)
                {
                    plot.CursorFlag = PlotCursorFlagType.Circle_Filled;
                }
                // The Y range and headroom are reset only if a peak trace was actually removed.
                if (plot.RemoveActiveOverlay("locPeak"))
                {
                    _peakLocAmp = null;
                    plot.TrueRangeYAxis(true);
                    plot.HeadRoom = 0f;
                }
            }

            object xOffsetNew, yOffsetNew;
            plot.XAxis.GetRangeOffset(out xOffsetNew, out yOffsetNew);
            // Any shift of the X range offset during the update is undone by restoring the
            // captured offset.
            if (DrawingMath.ToDouble(xOffsetNew) != DrawingMath.ToDouble(xOffset) ||
                DrawingMath.ToDouble(yOffsetNew) != DrawingMath.ToDouble(yOffset))
            {
                plot.XAxis.SetRangeOffset(xOffset, yOffset, true, false);
            }
        }

        /// <summary>
        /// While a peak trace is shown, cursor notifications whose X and Y match the current cursor
        /// or reference cursor return false with no lines. All other notifications go to the base
        /// handler.
        /// </summary>
        protected override bool OvlyCursorNotificationCatcher(object oSender, MeasurementOverlay.OverlayUpdates type, object oInfo, out int lines, out string[] text, out bool hide)
        {
            lines = 0;
            text = null;
            hide = false;
            if (plot.GetActiveOverlay("locPeak") != null)
            {
                NotifyInfoCursor oNIC = oInfo as NotifyInfoCursor;
                if (oNIC != null)
                {
                    object[] coord = new object[3];
                    if (type == MeasurementOverlay.OverlayUpdates.Cursor)
                    {
                        plot.GetCursorTransf(out coord[0], out coord[1], out coord[2]);
                    }
                    else if (type == MeasurementOverlay.OverlayUpdates.RefCursor)
                    {
                        plot.GetReferenceCursorTransf(out coord[0], out coord[1], out coord[2]);
                    }
                    bool showPeak = true;
                    // Only the first two coordinates are compared; the third is ignored.
                    for (int i = 0; i < 2; i++)
                    {
                        if (oNIC.coord[i] != coord[i])
                        {
                            showPeak = false;
                            break;
                        }
                    }
                    if (showPeak)
                    {
                        return false;
                    }
                }
            }
            return base.OvlyCursorNotificationCatcher(oSender, type, oInfo, out lines, out text, out hide);
        }

        /// <summary>
        /// Follows cursor moves made on another BasePlot when plot cursor sync is enabled and both
        /// X axes have the same data type. Any peak state here is dropped first.
        /// </summary>
        protected override void OnPlotCursorUpdated(object sender, bool isReference, PlotCursorDataType dataType, object xVal)
        {
            if (!_pltMgr.SyncPlotCursors || !_cursorSyncEnabled)
            {
                return;
            }
            if (sender == null || !(sender is BasePlot) || sender == this)
            {
                return;
            }
            if (AxisDataType(plot.XAxis) != dataType)
            {
                return;
            }
            if (xVal == null)
            {
                return;
            }
            if (plot.CursorFlag != PlotCursorFlagType.Circle_Filled)
            {
                plot.CursorFlag = PlotCursorFlagType.Circle_Filled;
            }
            if (plot.RemoveActiveOverlay("locPeak"))
            {
                _peakLocAmp = null;
                plot.TrueRangeYAxis(true);
                plot.HeadRoom = 0f;
            }
            object y = null;
            // GetAmplitudeAt may throw for an X that this data cannot answer; that case is treated
            // like no amplitude, and the cursor is cleared instead of moved.
            try
            {
                y = plot.GetAmplitudeAt(0, xVal);
            }
            catch
            {
                y = null;
            }
            // Set only while this plot moves its own cursor to follow another plot, and cleared
            // right after.
            _inCursorSync = true;
            if (y != null)
            {
                if (isReference)
                {
                    plot.ReferenceCursorToCoordinate(xVal, y, null);
                }
                else
                {
                    plot.CursorToCoordinate(xVal, y, null);
                }
            }
            else
            {
                if (isReference)
                {
                    plot.ClearReferenceCursor();
                }
                else
                {
                    plot.ClearActiveCursor();
                }
            }
            _inCursorSync = false;
        }

        #endregion

        #region Context Menu Handlers

        /// <summary>
        /// Point reader handed to LocatePeak; it returns point idx of data set iSet, with false as
        /// the second argument.
        /// </summary>
        private object[] OnGetDataPoint(int iSet, int idx)
        {
            return ((Data1Num)plot.GetData(iSet)).GetPoint(idx, false);
        }

        /// <summary>
        /// Locates the peak once at the current cursor, whether or not automatic location is on.
        /// </summary>
        private void OnLocatePeak(object obj, EventArgs args)
        {
            UpdateCursorPosition(true, false);
        }

        /// <summary>
        /// Sends the cursor frequency as a point sync request, which is how a new motion-map
        /// frequency is chosen; it does nothing without a cursor.
        /// </summary>
        private void OnUpdateMotionMapFreq(object sender, EventArgs e)
        {
            object xVal, yVal, zVal;
            if (plot.GetCursor(out xVal, out yVal, out zVal))
            {
                NotifyPointSyncRequest(null, (float)DrawingMath.ToFloat(xVal));
            }
        }

        /// <summary>
        /// Same request path as the motion-map item; only the menu entry differs.
        /// </summary>
        private void OnUpdatePhaseMapFreq(object sender, EventArgs e)
        {
            object xVal, yVal, zVal;
            if (plot.GetCursor(out xVal, out yVal, out zVal))
            {
                NotifyPointSyncRequest(null, (float)DrawingMath.ToFloat(xVal));
            }
        }

        #endregion        

        #region #Drag/Drop Handlers

        /// <summary>
        /// Starts a drag once the left button leaves the drag box recorded at mouse down, with no
        /// modifier or with Ctrl held, and no plot drag in progress.
        /// </summary>
        protected override void Plot_MouseMove(object sender, MouseEventArgs e)
        {
            if (!plot.DragActive && (e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                if ((Control.ModifierKeys == Keys.None || (Control.ModifierKeys & Keys.Control) == Keys.Control) && _dragBoxFromMouseDown != Rectangle.Empty)
                {
                    if (!_dragBoxFromMouseDown.Contains(e.X, e.Y))
                    {
                        DragDropEffects dXdE = DragDropEffects.Move;
                        // The package carries the unscaled spectrum with the container's bin
                        // width, RPM and source units, so the target can scale it in its own
                        // units; the plot reference lets the target reject drops onto the source.
                        DataObject dataObj = new DataObject(new SpecDragDropContainer(_roi.Name, _roi.DisplayName, _direction, _arSpec_original, _roi.CalculationContainer.DeltaFreq, _roi.CalculationContainer.RPM, plot, _roi.CalculationContainer.SourceAmpUnits, _isHistoricalPlot));
                        plot.DoDragDrop(dataObj, dXdE);
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only spectrum packages; a package from this same plot returns before Effect is
        /// set to Move.
        /// </summary>
        protected override void Plot_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(SpecDragDropContainer)) == true)
            {
                SpecDragDropContainer ddc = e.Data.GetData(typeof(SpecDragDropContainer)) as SpecDragDropContainer;
                if (ddc.Plot == sender)
                    return; // Cannot drop onto self
            }
            else
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Adds a dropped spectrum as an overlay trace. Without Ctrl, and when no data set of that
        /// name exists yet, all earlier overlays are removed first; with Ctrl, the new trace is
        /// added to them.
        /// </summary>
        protected override void Plot_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Effect != DragDropEffects.Move && e.Effect != DragDropEffects.Copy)
                return;
            DragDropKeyState keyState = new DragDropKeyState(e.KeyState);

            if (e.Data.GetDataPresent(typeof(SpecDragDropContainer)) == true)
            {
                SpecDragDropContainer ddc = e.Data.GetData(typeof(SpecDragDropContainer)) as SpecDragDropContainer;
                if (ddc.Plot == sender)
                {
                    return; // Cannot drop onto self
                }
                SpectrumOverlayTrace sot = new SpectrumOverlayTrace(_roi, ddc);

                // A drop whose name already matches a data set keeps the other overlays.
                if (!keyState.Ctrl && plot.LocateDataSet(sot.Name) < 0)
                {
                    this.RemoveAllOverlayTraces();
                }
                this.AddOverlayTrace(sot);
                // The overlay is shown at this ROI's RPM, so order units match the main trace
                // before the scale is reset.
                this.DisplayDataOverlay(sot, _roi.CalculationContainer.RPM);
                OnResetScale();
            }
            else
            {
                return;
            }
        }

        #endregion
        #region Limits Handlers

        /// <summary>
        /// Reports the data-driven limits and recalculates them first if traces changed. For
        /// example, a local maximum of 0.8 with a located peak at 1.2 reports 1.2. X units are
        /// always null, and the result is false if ScaleTraces did not finish.
        /// </summary>
        public override bool GetLimits_Local(out double ampMin, out double ampMax, out AmpDisplayUnit ampUnit, out object xMin, out object xMax, out AmpDisplayUnit? xUnit)
        {
            if (TracesChanged)
            {
                ScaleTraces();
            }
            ampMin = _minValAmp_local;
            ampMax = _maxValAmp_local;
            if (_peakLocAmp.HasValue && _peakLocAmp > _maxValAmp_local)
            {
                ampMax = (double)_peakLocAmp;
            }
            ampUnit = _ampUnit_local;
            xMin = _minValFrq_local;
            xMax = _maxValFrq_local;
            xUnit = null;
            return _limitsValid;
        }

        /// <summary>
        /// Reads any user-set scales from both axes; values are filled in only when the axis
        /// reports a set time. Amplitudes are converted to double, while frequency limits stay as
        /// the axis's own objects.
        /// </summary>
        public override void GetUserLimits_Local(out double? ampUMin, out double? ampUMax, out DateTime? ampUSet, out AmpDisplayUnit ampUnit, out object xUMin, out object xUMax, out DateTime? xUSet, out AmpDisplayUnit? xUnit)
        {
            ampUMin = ampUMax = null;
            object minVal;
            object maxVal;
            plot.YAxis.GetUserScale(out minVal, out maxVal, out ampUSet);
            if (ampUSet.HasValue)
            {
                if (minVal != null)
                {
                    ampUMin = DrawingMath.ToDouble(minVal);
                }
                if (maxVal != null)
                {
                    ampUMax = DrawingMath.ToDouble(maxVal);
                }
            }
            ampUnit = _ampUnit_local;
            xUMin = xUMax = null;
            xUnit = null;
            plot.XAxis.GetUserScale(out minVal, out maxVal, out xUSet);
            if (xUSet.HasValue)
            {
                if (minVal != null)
                {
                    xUMin = minVal;
                }
                if (maxVal != null)
                {
                    xUMax = maxVal;
                }
            }
        }
        #endregion

        #region #AxisAutoScale_Event_Handlers
        /// <summary>
        /// Handles an autoscale request for one axis. With external limits and a plot type
        /// container, the container clears its user limits for that axis (All for any other axis
        /// value) and the method returns. Otherwise the axis drops its user scale and goes back to
        /// external fixed limits or autoscale.
        /// </summary>
        protected void AxisAutoscaleHandler(object oSender, PlotAxis axis)
        {
            if (plot.IsDisposed)
            {
                return;
            }
            if (_useExternalLimits && _pltTypCntr != null)
            {
                UserLimitAxes axes = UserLimitAxes.All;
                switch (axis)
                {
                    case PlotAxis.X:
                        axes = UserLimitAxes.X;
                        break;
                    case PlotAxis.Y:
                        axes = UserLimitAxes.Y;
                        break;
                }
                _pltTypCntr.ClearUserLimits(axes);
                return;
            }
            else
            {
                if (axis == PlotAxis.X)
                {
                    plot.XAxis.ClearUserScale(true);
                    // External limits can be set here only when no plot type container exists; the
                    // axis then uses the stored external range.
                    if (_useExternalLimits)
                    {
                        plot.XAxis.SetFixedScale(_minX_extern, _maxX_extern, true);
                    }
                    else
                    {
                        plot.XAxis.SetAutoScale(true);
                    }
                }
                else if (axis == PlotAxis.Y)
                {
                    plot.YAxis.ClearUserScale(true);
                    if (_useExternalLimits)
                    {
                        plot.YAxis.SetFixedScale(_minAmp_extern, _maxAmp_extern, true);
                    }
                    else
                    {
                        plot.YAxis.SetAutoScale(true);
                    }
                }
            }
            // Details are written only on the local path; the container path returns before this.
            UpdatePlotDetails();
        }

        /// <summary>
        /// Clears user scales for the chosen axes, then re-applies scaling without the context-menu
        /// behaviour.
        /// </summary>
        public override void ClearUserLimits(UserLimitAxes axes)
        {
            if (axes == UserLimitAxes.X || axes == UserLimitAxes.All)
            {
                plot.XAxis.ClearUserScale(true);
            }
            if (axes == UserLimitAxes.Y || axes == UserLimitAxes.All)
            {
                plot.YAxis.ClearUserScale(true);
            }
            OnResetScale(false, true);
        }

        /// <summary>
        /// Re-applies scaling in priority order: external fixed limits, else a saved user scale,
        /// else autoscale. From the context menu it first drops user scales, or lets the container
        /// clear its limits and returns.
        /// </summary>
        protected override void OnResetScale(bool ctxClick = false, bool isExtern = false)
        {
            if (plot.IsDisposed)
            {
                return;
            }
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
            if (_useExternalLimits)
            {
                plot.XAxis.SetFixedScale(_minX_extern, _maxX_extern, true);
                plot.YAxis.SetFixedScale(_minAmp_extern, _maxAmp_extern, true);
            }
            else
            {
                if (plot.XAxis.UserScaleAvailable)
                {
                    plot.XAxis.SetUserScale(true);
                }
                else
                {
                    plot.XAxis.SetAutoScale(true);
                }
                if (plot.YAxis.UserScaleAvailable)
                {
                    plot.YAxis.SetUserScale(true);
                }
                else
                {
                    plot.YAxis.SetAutoScale(true);
                }
            }

            UpdatePlotDetails();
        }

        #endregion  
        
        #region Properties

        /// <summary>
        /// Builds the list of traces lazily, rebuilding it whenever it is null or empty. The main
        /// display spectrum comes first, then the overlays' display data. If there is no main
        /// spectrum, the first overlay becomes entry 0 and DisplayTraces treats it as the primary
        /// data set.
        /// </summary>
        protected override ScaledDataSet[] TraceDataSets
        {
            get
            {
                if (_traceDataSets == null || _traceDataSets.Count <= 0)
                {
                    if (_traceDataSets == null)
                    {
                        _traceDataSets = new List<ScaledDataSet>();
                    }
                    if (_arSpec_display != null)
                    {
                        _traceDataSets.Add(_arSpec_display);
                    }
                    for (int i = 0; i < OverlayCount; i++)
                    {                        
                        // Every overlay is cast to SpectrumOverlayTrace; any other overlay type
                        // would throw here.
                        SpectrumOverlayTrace oTrace = (SpectrumOverlayTrace)GetOverlay(i);
                        if (oTrace.DataDisplay != null)
                        {
                            _traceDataSets.Add(oTrace.DataDisplay);
                        }
                    }                    
                }
                // ToArray returns a new array each time, so changing the result does not change
                // the cached list.
                return _traceDataSets.ToArray();
            }
        }

        #endregion

        #region Util functios

        /// <summary>
        /// Applies changed spectrum options. Peak location and harmonic settings take effect on the
        /// next cursor move. Changed display defaults re-apply frequency units, log and decibel
        /// display at once. The cursor position is captured before the cursor mode changes and
        /// restored afterwards.
        /// </summary>
        public void UpdateSpectrumOptions(bool autoPeakLocate, bool harmCursor, int numHarmCursor, bool defFreqOrders, bool defLogAmpl, bool defDecibelAmpl, float defDecibelVRef)
        {
            _autoPeakLocate = autoPeakLocate;
            _harmCursor = harmCursor;
            if (_defFreqOrders != defFreqOrders || _defLogAmpl != defLogAmpl || _defDecibelAmpl != defDecibelAmpl || _defDecibelVRef != defDecibelVRef)
            {
                _xUnitsInitialized = false;
                _defFreqOrders = defFreqOrders;                
                _defLogAmpl = defLogAmpl;
                _defDecibelAmpl = defDecibelAmpl;
                _defDecibelVRef = defDecibelVRef;
                // The calculation container is read without a null check, so it must exist before
                // this is called.
                if (_roi.CalculationContainer.RPM > 0 && (_defFreqOrders || _acqType == QUAVIREX.Common.enAcquisitionType.SoundFiles))
                {
                    ((FrequencyAxis)(plot.XAxis)).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Orders;                    
                }
                else if (_defFreqUnits == enFreqUnits.Hertz)
                {
                    ((FrequencyAxis)(plot.XAxis)).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
                }
                else
                {
                    ((FrequencyAxis)(plot.XAxis)).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Cpm;
                }
                ((PositiveAxis)(plot.YAxis)).LogDisplay = _defLogAmpl;
                ((PositiveAxis)(plot.YAxis)).DecibelDisplay = _defDecibelAmpl;
                NumericAxis.DecibelVRef = _defDecibelVRef;
            }
            object xVal, yVal, lVal;
            // The cursor's position is read before the cursor mode or harmonic count changes, so
            // it can be restored to the same coordinate afterwards.
            bool haveCS = plot.GetCursor(out xVal, out yVal, out lVal);
            plot.HarmonicCursorCount = numHarmCursor;
            plot.CursorMode = _harmCursor ? PlotCursorMode.ActiveHarmonic : PlotCursorMode.ActiveSimple;
            if (haveCS)
            {
                plot.CursorToCoordinate(xVal, yVal, lVal);
            }
        }

        /// <summary>
        /// Only unit changes on spectrum overlay traces cause overlays to be redrawn.
        /// </summary>
        protected override void Overlay_DestinationUnitsChanged(object sender)
        {
            if (sender is SpectrumOverlayTrace)
            {
                OverlaysChanged();
            }
        }

        #endregion // Util functios

        #region Roi Event Handlers

        /// <summary>
        /// On an object-distance change the traces are redrawn; any other data change clears the
        /// plot. The hasData flag is not used.
        /// </summary>
        private void _roi_DataChanged(object sender, bool hasData)
        {
            if (_container.ObjectDistanceChange)
            {
                DisplayTraces();
            }
            else
            {
                ClearData();
            }
        }

        /// <summary>
        /// Refreshes the Y unit label and, unless only labels are wanted or the user chose
        /// frequency units, also the X frequency units. Nothing happens unless the ROI calculation
        /// succeeded.
        /// </summary>
        private void UpdateSpectrumUnitLabels(QuavirexPlotXY plot, Roi roi, bool labelsOnly = false)
        {
            if (roi != null && roi.CalculationState == ROICalcState.Success && roi.CalculationContainer != null)
            {
                bool smallSize = plot.Height <= 260;
                DataTransforms xforms;
                double[] xformParams;
                plot.YAxis.GetTransforms(out xforms, out xformParams);

                bool isDecibel = ((xforms & DataTransforms.Decibel) != 0) ? true : false;
                plot.YAxisLabel = roi.CalculationContainer.SpecAmplUnitString(smallSize, _ampUnit_current, isDecibel);
                if (!labelsOnly && !_freqUnitsUser.HasValue)
                {
                    // Orders need RPM > 0 and either the orders default or a sound-file
                    // acquisition; otherwise the container's frequency units choose Hz or CPM.
                    if (_roi.CalculationContainer.RPM > 0 && (_defFreqOrders || _acqType == QUAVIREX.Common.enAcquisitionType.SoundFiles))
                    {
                        ((FrequencyAxis)(plot.XAxis)).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Orders;
                    }
                    else if (roi.CalculationContainer.FreqUnits == enFreqUnits.Hertz)
                    {
                        ((FrequencyAxis)(plot.XAxis)).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
                    }
                    else
                    {
                        ((FrequencyAxis)(plot.XAxis)).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Cpm;
                    }
                }
            }
        }

        /// <summary>
        /// A unit change invalidates the scaling: user scales are dropped, any located peak is
        /// cleared, and the original spectrum is rescaled and redrawn.
        /// </summary>
        private void _roi_UnitsChanged(object sender)
        {
            if (plot.IsDisposed)
            {
                return;
            }
            TracesChanged = true;
            plot.XAxis.ClearUserScale(true);
            plot.YAxis.ClearUserScale(true);
            // A non-round cursor flag or a peak trace means a located peak whose position no
            // longer matches the new units.
            if (plot.CursorFlag != PlotCursorFlagType.Circle_Filled || plot.GetActiveOverlay("locPeak") != null)
            {
                ClearCursor();
            }
            RefreshData();
        }

        /// <summary>
        /// Rebuilds the display copy from the raw spectrum with the current units, then redraws,
        /// clears every cursor and updates details. It does nothing while no data is shown.
        /// </summary>
        private void RefreshData()
        {
            if (_dataDisplayed)
            {
                TracesChanged = true;
                // The label passed here comes from DirectionString(_direction), while SetData
                // passes LabelString.
                _arSpec_display = _roi.CalculationContainer.ScaleSpecForDisplay(_arSpec_original, BasePlot.MainTag, DirectionString(_direction), _roi.LineColor);
                DisplayTraces();
                ClearAllCursors();
                UpdatePlotDetails();
            }
        }

        #endregion 

        #region Display Functions

        /// <summary>
        /// Recalculates amplitude and frequency limits and a common display unit for all traces,
        /// then clears TracesChanged. With no traces, amplitude defaults to 0..1 and frequency to
        /// 0.._freqMax.
        /// </summary>
        protected void ScaleTraces()
        {
            _limitsValid = false;
            if (TraceDataSets.Length == 0)
            {
                _minValAmp_curr = 0.0;
                _maxValAmp_curr = 1.0;
                _minValAmp_local = 0.0;
                _maxValAmp_local = 1.0;
                _minValFrq_curr = 0;
                _maxValFrq_curr = _freqMax;
                _minValFrq_local = 0;
                _maxValFrq_local = _freqMax;
                _limitsValid = true;
                return;
            }

            _minValAmp_curr = 0.0;
            // Maxima start at double.MinValue and stay there if no trace is a ScaledDataSetF.
            _maxValAmp_curr = double.MinValue;
            _minValAmp_local = 0.0;
            _maxValAmp_local = double.MinValue;
            _minValFrq_curr = 0;
            _maxValFrq_curr = _freqMax;
            _minValFrq_local = 0;
            _maxValFrq_local = _freqMax;            
            
            // Determine the normalized spectrum units
            _ampUnit_local = QUAVIREX.Common.Helpers.NormalizeUnits(TraceDataSets, AmpDisplayUnit.EU);
            // The current unit starts equal to the normalized unit, and external limits may
            // replace it below.
            _ampUnit_current = _ampUnit_local;
            // Check for Maximum in original data
            for (int i = 0; i < TraceDataSets.Length; i++)
            {
                // These maxima are taken before any unit change and become the local limits.
                ScaledDataSetF oTrace = TraceDataSets[i] as ScaledDataSetF;
                if (oTrace != null && oTrace.Maximum > _maxValAmp_local)
                {
                    _maxValAmp_local = oTrace.Maximum;
                }
            }
            // Check for normalization to external limits or not
            if (_useExternalLimits)
            {
                // With external limits in a different unit, every trace is switched to that unit
                // so that all traces share the external axis.
                if (_ampUnit_extern != _ampUnit_current)
                {
                    // This loop casts each entry to ScaledDataSetF directly, unlike the "as" casts
                    // in the loops around it.
                    foreach (ScaledDataSetF oTrace in TraceDataSets)
                    {
                        (oTrace as ScaledDataSetF).DispUnit = _ampUnit_extern;
                    }
                    _ampUnit_current = _ampUnit_extern;
                }
            }
            else if (_ampUnit_local != _ampUnit_current)
            {
                foreach (ScaledDataSetF oTrace in TraceDataSets)
                {
                    (oTrace as ScaledDataSetF).DispUnit = _ampUnit_local;
                }
                _ampUnit_current = _ampUnit_local;
            }
            // Check for Maximum in scaled data
            for (int i = 0; i < TraceDataSets.Length; i++)
            {
                ScaledDataSetF oTrace = TraceDataSets[i] as ScaledDataSetF;
                if (oTrace != null && oTrace.Maximum > _maxValAmp_curr)
                {
                    _maxValAmp_curr = oTrace.Maximum;
                }
            }            
            
            object xMin, xMax;
            DateTime? xSet;
            plot.XAxis.GetUserScale(out xMin, out xMax, out xSet);
            // A user-set X or Y scale overrides the current limits, one end at a time; a null end
            // keeps the value from the data.
            if (xSet.HasValue)
            {
                if (xMin != null)
                {
                    _minValFrq_curr = DrawingMath.ToDouble(xMin);
                }
                if (xMax != null)
                {
                    _maxValFrq_curr = DrawingMath.ToDouble(xMax);
                }                
            }
            object yMin, yMax;
            DateTime? ySet;
            plot.YAxis.GetUserScale(out yMin, out yMax, out ySet);
            if (ySet.HasValue)
            {
                if (yMin != null)
                {
                    _minValAmp_curr = DrawingMath.ToDouble(yMin);
                }
                if (yMax != null)
                {
                    _maxValAmp_curr = DrawingMath.ToDouble(yMax);
                }
            }
            _limitsValid = true;
            TracesChanged = false;
        }

        /// <summary>
        /// Pushes every trace into the plot, picks the frequency units once, refreshes the
        /// exceptions text and creates the map-frequency crosshair if it does not exist yet. It
        /// always ends in AdjustRange.
        /// </summary>
        protected override void DisplayTraces(bool isSetData = false)
        {
            ScaleTraces();
            UpdateSpectrumUnitLabels(plot, _roi);            

            // Check state: Initial a dataset or replace dataset data
            int iTrim = 2;
            for (int i = 0; i < TraceDataSets.Length; i++)
            {
                ScaledDataSetF oTrace = TraceDataSets[i] as ScaledDataSetF;
                if (oTrace == null)
                {
                    continue;
                }
                // Setup data
                Data1Num spectrumData = new Data1Num();
                spectrumData.Populate((oTrace.NumPoints - iTrim), oTrace.Values, iTrim, (float)oTrace.Delta, 2*(float)oTrace.Delta);
                spectrumData.RPM = oTrace.RPM;               

                // Traces are matched to plot data sets by name, so an existing set has its data
                // replaced rather than a duplicate being added.
                int iDsIdx = plot.LocateDataSet(oTrace.Name);
                if (iDsIdx >= 0)
                {
                    bool suppressDataSetDraw = false;
                    if (_iusd != null)
                    {
                        // The callback can suppress the forced rescale, for example while scaling
                        // is being updated elsewhere.
                        suppressDataSetDraw = _iusd();
                    }
                    if (!suppressDataSetDraw)
                    {
                        plot.ForceRescale();
                    }
                    plot.UpdateData(iDsIdx, spectrumData);   
                }
                else
                {
                    // A new first trace replaces the plot's data, and later traces are added
                    // beside it.
                    if (i == 0)
                    {
                        plot.SetData(spectrumData, null, oTrace.Name, oTrace.Name2, oTrace.IdColor, false);
                    }
                    else
                    {
                        plot.AddData(spectrumData, null, oTrace.Name, oTrace.Name2, oTrace.IdColor, false, false);
                    }
                }
            }

            // After the first call, units change only through UpdateSpectrumOptions or the user,
            // and later data updates keep them.
            if (!_xUnitsInitialized)
            {
                if (_roi != null && _roi.CalculationContainer != null && _roi.CalculationContainer.RPM > 0 && (_defFreqOrders || _acqType == QUAVIREX.Common.enAcquisitionType.SoundFiles))
                {
                    ((FrequencyAxis)(plot.XAxis)).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Orders;                    
                }
                else if (_defFreqUnits == enFreqUnits.Hertz)
                {
                    ((FrequencyAxis)(plot.XAxis)).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
                }
                else
                {
                    ((FrequencyAxis)(plot.XAxis)).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Cpm;
                }
                _xUnitsInitialized = true;
            }

            string[] szText;
            // For example, 12 errors at 3.456 % show "12 (3.5%)" under "Exceptions:", since the
            // "0.0" format rounds to one decimal.
            if (_errorCount > 0)
            {
                szText = new string[] { "Exceptions:", "    " + _errorCount.ToString() + " (" + _errorPercent.ToString("0.0") + "%)" };
            }
            else
            {
                szText = new string[] { PAD, PAD };
            }
            plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "exceptions", 2, szText);
            // The crosshair is created only once; its vertical line length is based on the plot
            // height at that moment.
            CrosshairOverlay crossHairOverlay = plot.GetActiveOverlay("mapFreq") as CrosshairOverlay;
            if (crossHairOverlay == null)
            {
                crossHairOverlay = new CrosshairOverlay("mapFreq", 0);
                crossHairOverlay.CrosshairColor = QuavirexPlotSetup.ColorSpecFreqSyncMarker;
                crossHairOverlay.FlagType = PlotCursorFlagType.Circle;
                crossHairOverlay.FlagSize = 10f;
                crossHairOverlay.HorizontalLineLength = 0;
                crossHairOverlay.VerticalLineLength = (plot.Height / 2) - 5;
                crossHairOverlay.LineWidth = 2;
                crossHairOverlay.Visible = false;                
                plot.AddActiveOverlay(crossHairOverlay);
                // On creation the marker takes its first state from the calibrated motion map,
                // then the uncalibrated one, then the phase map; each block sets visibility, so
                // the last controller present decides.
                if (_mmc != null && _mmc.Preferences != null)
                {
                    float freq;
                    bool freqActive;
                    bool mapActive;
                    _mmc.Preferences.GetFreqStatus(out freq, out freqActive, out mapActive);
                    bool validFreq = false;
                    if (freq >= 0 && plot != null && plot.DataSets > 0)
                    {
                        object xMin; object xMax;
                        plot.GetData(0).GetDataLimits(0, out xMin, out xMax);
                        float minX = DrawingMath.ToFloat(xMin);
                        float maxX = DrawingMath.ToFloat(xMax);
                        if (freq >= minX & freq <= maxX)
                        {
                            validFreq = true;
                        }
                    }
                    if (freqActive && validFreq && mapActive && crossHairOverlay != null)
                    {
                        object yVal = plot.GetAmplitudeAt(0, freq);
                        object[] coord = { freq, yVal, null };
                        if (!crossHairOverlay.Visible)
                        {
                            crossHairOverlay.Visible = true;
                        }
                        crossHairOverlay.SetCrosshairCoordinate(coord);
                    }
                    else if (crossHairOverlay != null)
                    {
                        crossHairOverlay.Visible = false;
                    }
                }
                // The uncalibrated motion map applies the same range and activity checks as the
                // calibrated one.
                if (_mmc_Uncal != null && _mmc_Uncal.Preferences != null)
                {
                    float freq;
                    bool freqActive;
                    bool mapActive;
                    _mmc_Uncal.Preferences.GetFreqStatus(out freq, out freqActive, out mapActive);
                    bool validFreq = false;
                    if (freq >= 0 && plot != null && plot.DataSets > 0)
                    {
                        object xMin; object xMax;
                        plot.GetData(0).GetDataLimits(0, out xMin, out xMax);
                        float minX = DrawingMath.ToFloat(xMin);
                        float maxX = DrawingMath.ToFloat(xMax);
                        if (freq >= minX & freq <= maxX)
                        {
                            validFreq = true;
                        }
                    }

                    if (freqActive && validFreq && mapActive && crossHairOverlay != null)
                    {
                        object yVal = plot.GetAmplitudeAt(0, freq);
                        object[] coord = { freq, yVal, null };
                        if (!crossHairOverlay.Visible)
                        {
                            crossHairOverlay.Visible = true;
                        }
                        crossHairOverlay.SetCrosshairCoordinate(coord);
                    }
                    else if (crossHairOverlay != null)
                    {
                        crossHairOverlay.Visible = false;
                    }
                }
                // The phase map needs only its frequency and active state.
                if (_pmc != null)
                {
                    float freq = _pmc.Frequency;
                    bool validFreq = false;
                    if (freq >= 0 && plot != null && plot.DataSets > 0)
                    {
                        object xMin; object xMax;
                        plot.GetData(0).GetDataLimits(0, out xMin, out xMax);
                        float minX = DrawingMath.ToFloat(xMin);
                        float maxX = DrawingMath.ToFloat(xMax);
                        if (freq >= minX & freq <= maxX)
                        {
                            validFreq = true;
                        }

                    }
                    if (validFreq && _pmc.IsPhaseMapActive && crossHairOverlay != null)
                    {
                        object yVal = plot.GetAmplitudeAt(0, freq);
                        object[] coord = { freq, yVal, null };
                        if (!crossHairOverlay.Visible)
                        {
                            crossHairOverlay.Visible = true;
                        }
                        crossHairOverlay.SetCrosshairCoordinate(coord);
                    }
                    else if (crossHairOverlay != null)
                    {
                        crossHairOverlay.Visible = false;
                    }
                }
            }

            // AdjustRange also resets the scale and the export bitmap after every redraw.
            AdjustRange();
        }

        /// <summary>
        /// Resets both axes to the data's true range, then widens them to the current limits; only
        /// the second IncludeInRange on each axis applies the change. Scaling and the export bitmap
        /// are then refreshed.
        /// </summary>
        protected override void AdjustRange()
        {
            plot.XAxis.TrueRange(false);
            plot.XAxis.IncludeInRange(_minValFrq_curr, false);
            plot.XAxis.IncludeInRange(_maxValFrq_curr, true);
            plot.YAxis.TrueRange(false);
            plot.YAxis.IncludeInRange(_minValAmp_curr, false);
            plot.YAxis.IncludeInRange(_maxValAmp_curr, true);
            OnResetScale();
            InitExportBitmap();                        
        }

        #endregion

        #region Layout/Display Functions

        /// <summary>
        /// Main entry for new spectrum data. It clears unit overrides, any located peak and the
        /// cursor, stores the acquisition values and, when a spectrum is given, derives the
        /// frequency grid and displays it. Otherwise it shows an empty or no-data message. Overlay
        /// state is restored from the ROI details in both cases.
        /// </summary>
        public void SetData(bool uncalc, float[] arSpec, double framerate, enAcquisitionMode acqMode, enLightingType lightingType, int errorCount, double errorPercent, enAcquisitionType acqType)
        {
            ClearUnitOverrides();
            TracesChanged = true;
            if (_roi != null && _roi.CalculationContainer != null)
            {
                DataTransforms xforms;
                double[] xformParams;
                plot.YAxis.GetTransforms(out xforms, out xformParams);

                bool isDecibel = ((xforms & DataTransforms.Decibel) != 0) ? true : false;
                // This label always uses the full-size form; a later resize or UpdatePlotDetails
                // picks the compact form for short plots.
                plot.YAxisLabel = _roi.CalculationContainer.SpecAmplUnitString(false, _ampUnit_current, isDecibel);
            }            
            if (plot.CursorFlag != PlotCursorFlagType.Circle_Filled || plot.GetActiveOverlay("locPeak") != null)
            {
                ClearCursor();
            }
            _acqType = acqType;
            // Sound-file acquisitions get their own frequency axis label resource.
            plot.XAxisLabel = _acqType == QUAVIREX.Common.enAcquisitionType.SoundFiles ? QUAVIREX.Shared.Controls.Properties.Resources.EfsFrequency : QUAVIREX.Shared.Controls.Properties.Resources.Frequency;
            _framerate = framerate;
            _arSpec_original = arSpec;
            _errorCount = errorCount;
            _errorPercent = errorPercent;
            if (_arSpec_original != null)
            {
                // For example, a frame rate of 2000 and 1000 bins give 1.0 per bin, _freqMin 2.0
                // and _freqMax 1000. An empty array divides by zero and gives an infinite or NaN
                // width.
                _deltaFreq = _framerate / 2.0 / _arSpec_original.Length;
                // A bin width below 0.0005 rounds to zero at three decimals, so the cursor readout
                // gets an optional fourth digit.
                if (Math.Round(_deltaFreq, 3) == 0)
                {
                    plot.SetAxisCursInfoFormat(PlotAxis.X, "0.000#");
                }
                else
                {
                    plot.SetAxisCursInfoFormat(PlotAxis.X, "0.000");
                }                
                // The calculation container is used here without the null check made above, so it
                // must exist whenever a spectrum is passed.
                _arSpec_display = _roi.CalculationContainer.ScaleSpecForDisplay(_arSpec_original, BasePlot.MainTag, LabelString, _roi.LineColor);
                _freqMin = 2.0 * _deltaFreq;
                _freqMax = _deltaFreq * _arSpec_original.Length;

                _maxValFrq_local = _freqMax;
                _maxValFrq_curr = _freqMax;
                object xMax;
                DateTime? xSet;
                // A user-set X maximum is kept as the current upper limit, so new data does not
                // undo the user's zoom.
                plot.XAxis.GetUserScale(out _, out xMax, out xSet);
                if (xSet.HasValue && xMax != null)
                {
                    _maxValFrq_curr = DrawingMath.ToDouble(xMax);
                }
                DisplayTraces(true);

                labelNoData.Visible = false;
                _dataDisplayed = true;
            }
            else
            {
                // An uncalculated ROI shows an empty label, and a calculated one without data
                // shows the no-data message.
                if (uncalc)
                {
                    labelNoData.Text = string.Empty;
                }
                else
                {
                    labelNoData.Text = NoDataMessage;
                }
                labelNoData.Visible = true;
                _maxValFrq_local = 0;
                _maxValFrq_curr = 0;
                _dataDisplayed = false;
            }
            RefreshOverlaysFromDetails();
        }

        /// <summary>
        /// Only labels are refreshed on resize, because the compact Y label depends on plot height.
        /// </summary>
        private void SpectrumPlot_Resize(object sender, EventArgs e)
        {
            UpdateSpectrumUnitLabels(plot, _roi, true);
        }

        /// <summary>
        /// Restores the round cursor flag, removes any peak trace and resets the Y range, then
        /// clears both cursors.
        /// </summary>
        private void ClearCursor()
        {
            if (plot.CursorFlag != PlotCursorFlagType.Circle_Filled)
            {
                plot.CursorFlag = PlotCursorFlagType.Circle_Filled;
            }
            if (plot.RemoveActiveOverlay("locPeak"))
            {
                _peakLocAmp = null;
                plot.TrueRangeYAxis(true);
                plot.HeadRoom = 0f;
            }
            plot.ClearCursors(true);
        }

        /// <summary>
        /// Returns the largest display amplitude among the overlay traces, or false with
        /// float.MinValue when there are none.
        /// </summary>
        protected override bool OverlaysMaxAmpl(out float maxAmp)
        {
            maxAmp = float.MinValue;
            if (OverlayCount <= 0)
            {
                return false;
            }
            for (int i = 0; i < OverlayCount; i++)
            {
                SpectrumOverlayTrace oTrace = GetOverlay(i) as SpectrumOverlayTrace;
                if (oTrace.MaxAmpDisplay > maxAmp)
                {
                    maxAmp = oTrace.MaxAmpDisplay;
                }
            }
            return true;
        }

        #region Snapshot Handling Methods

        /// <summary>
        /// Attaches the raw spectrum and a composite image of the plot to the hierarchy item in the
        /// menu item's Tag. The amplitude units are always IPS with an empty string argument, and
        /// the display copy must exist.
        /// </summary>
        private void OnAttachSpectrum(object obj, EventArgs args)
        {
            if (_pdc != null && _pdc.AttachSpectrum != null)
            {
                float[] arSpecOnly = new float[_arSpec_display.NumPoints - 2];
                for (int i = 0; i < arSpecOnly.Length; i++)
                {
                    arSpecOnly[i] = _arSpec_display.Values[i + 2];
                }
                Hierarchy.IItem item = (obj as ToolStripMenuItem).Tag as Hierarchy.IItem;
                // The image is a composite copy of the plot at the default size.
                Bitmap bmp = CopyCompositePlot(false, Size.Empty, true, true);
                _pdc.AttachSpectrum(item, _roi, _arSpec_original, _deltaFreq, _freqMin, _direction, enAmplitudeUnits.IPS, string.Empty, bmp);
            }
        }
        #endregion

        /// <summary>
        /// After base click handling, shows the microcursor message dialog over the parent form
        /// when that option is on.
        /// </summary>
        protected override void Plot_Click(object sender, EventArgs e)
        {
            base.Plot_Click(sender, e);
            if (_dispMicrocursorMsg && _mddd != null)
            {
                _mddd(this.ParentForm);
            }
        }

        /// <summary>
        /// Packages the trimmed display spectrum with its bin width, start frequency, overall value
        /// and labels for export; the result is null when nothing is displayed.
        /// </summary>
        public ExportContainer_Spectrum GetExportData()
        {
            if (_arSpec_display == null)
                return null;

            // The overall value is calculated from every display value, including the two leading
            // bins that are left out of the exported array.
            double overall = SpectrumHelper.CalculateOverall(_arSpec_display.Values);
            // The exported array skips the same two leading bins as the plot, so its first value
            // belongs to _freqMin.
            float[] arSpecOnly = new float[_arSpec_display.NumPoints - 2];
            for (int i = 0; i < arSpecOnly.Length; i++)
            {
                arSpecOnly[i] = _arSpec_display.Values[i + 2];
            }

            string plotName;

            // Historical plots use the control name; live plots build a name from the ROI color,
            // the optional ROI name and the orientation, for example "Red ROI Fan - " followed by
            // the orientation text.
            if (this._isHistoricalPlot)
                plotName = this.Name;
            else
            {
                plotName = _roi.LineColor.Name + " ROI";
                string roiName = GetRoiName();
                if (roiName.Length > 0)
                    plotName += " " + roiName;
                plotName += " - " + GetPlotOrientation();
            }

            return new ExportContainer_Spectrum(
                _pltMgr,
                _defFreqUnits,
                (float)_roi.Distance,
                _roi.DistanceUnit.ToString(),
                arSpecOnly,
                _deltaFreq,
                _freqMin,
                overall,
                _direction,
                plot.YAxisLabel,
                plotName, _isHistoricalPlot);
        }

        #endregion
    }
}
