/*
 * Hosts one waveform plot per axis for a region of interest: X and Y always, plus Z when the
 * region is a StereoRoi. The constructor builds each WaveformPlot from the same delegates and
 * options and docks it into its panel. It also routes every plot's PointSyncRequest through one
 * handler that re-raises this container's event. Data, option and export calls then fan out to the
 * plots in X, Y, Z order. X and Y data are exchanged on the way in when the plot manager's
 * SwapXYAxes flag is set.
 */
#region UsingDirectives
using System.Collections.Generic;
using System.Windows.Forms;
using QUAVIREX.Common.Exceptions;
#endregion UsingDirectives

namespace QUAVIREX.Shared.Controls
{
    public class WaveformPlotXYContainer : BasePlotXYContainer
    {
        #region VariableDeclarations
        /// <summary>
        /// Plot manager passed to each plot and read again on every SetDataXY and SetDataXYZ call
        /// for its SwapXYAxes flag.
        /// </summary>
        private IPlotManager _pltMgr;
        /// <summary>
        /// Shared delegate container handed unchanged to every plot this container builds.
        /// </summary>
        private PlotDelegateContainer _pdc;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion VariableDeclarations

        #region Events
        /// <summary>
        /// Subscribers get the child plot that raised the request as sender, not this container,
        /// together with its optional point index and value.
        /// </summary>
        public event PointSyncRequestHandler PointSyncRequest;
        #endregion Events

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public WaveformPlotXYContainer(IPlotManager pltMgr, Roi roi, ImageProvider imageProvider,
            PlotPanelStateChangeDelegate ppscd, SetupOptionsRequestedDelegate sord,
            UpdateScalingDelegate usd, PlotDelegateContainer pdc,
            SaveCompositePlotImageDelegate scpid, SynchronizeExportSpanDelegate sesd, SynchronizeAmplificationSpanDelegate sasd,
            SetWaveformPhaseReference swpr, LocatePlotDelegate lpd,
            bool spectraAllowed, QUAVIREX.Common.enFreqUnits defFreqUnits,
            bool defTimeRevs, bool showLegend)
            : base(roi, imageProvider, ppscd, sord, lpd)
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Both fields are stored before any plot is built, because the plot constructors below
            // take the same instances.
            _pltMgr = pltMgr;
            _pdc = pdc;
            // Each plot routes its expansion callbacks to this container's OnPlotExpanded. The
            // three plots differ only in their enDirection argument.
            _plot_X = new WaveformPlot(pltMgr, roi, imageProvider,
                                            new PlotExpandedDelegate(OnPlotExpanded), sord,
                                            usd, QUAVIREX.Shared.Controls.enDirection.X,
                                            _pdc, scpid, sesd, sasd, lpd, swpr, spectraAllowed,
                                            defFreqUnits, defTimeRevs, showLegend, null, true, true);
            // The name is the axis prefix plus the ROI name, so a ROI named "A" gives "WX_A",
            // "WY_A" and "WZ_A". PlotName is kept equal to Name.
            _plot_X.Name = "WX_" + roi.Name;
            _plot_X.PlotName = _plot_X.Name;
            // All axis plots share one handler, so a sync request from any axis reaches
            // PointSyncRequest subscribers the same way.
            _plot_X.PointSyncRequest += new PointSyncRequestHandler(_plot_PointSyncRequest);
            this.panelX.Controls.Add(_plot_X);
            // Dock is set after the plot is added, so it fills panelX.
            _plot_X.Dock = DockStyle.Fill;
            _plot_Y = new WaveformPlot(pltMgr, roi, imageProvider,
                                            new PlotExpandedDelegate(OnPlotExpanded), sord,
                                            usd, QUAVIREX.Shared.Controls.enDirection.Y,
                                            _pdc, scpid, sesd, sasd, lpd, swpr, spectraAllowed,
                                            defFreqUnits, defTimeRevs, showLegend, null, true, true);
            _plot_Y.Name = "WY_" + roi.Name;
            _plot_Y.PlotName = _plot_Y.Name;
            _plot_Y.PointSyncRequest += new PointSyncRequestHandler(_plot_PointSyncRequest);
            this.panelY.Controls.Add(_plot_Y);
            _plot_Y.Dock = DockStyle.Fill;
            // Only a StereoRoi gets a Z panel and plot. For any other ROI, _plot_Z is never
            // assigned here, which is why later methods test it for null before use.
            if (roi is StereoRoi)
            {
                // Only show Z in the bi-plane configuration
                panelZ = new Panel();
                // The Z panel is created at runtime and added to Controls, unlike panelX and
                // panelY, which are used as they already exist.
                Controls.Add(panelZ);
                _plot_Z = new WaveformPlot(pltMgr, roi, imageProvider,
                                            new PlotExpandedDelegate(OnPlotExpanded), sord,
                                            usd, QUAVIREX.Shared.Controls.enDirection.Z,
                                            _pdc, scpid, sesd, sasd, lpd, swpr, spectraAllowed,
                                            defFreqUnits, defTimeRevs, showLegend, null, true, true);
                _plot_Z.Name = "WZ_" + roi.Name;
                _plot_Z.PlotName = _plot_Z.Name;
                _plot_Z.PointSyncRequest += new PointSyncRequestHandler(_plot_PointSyncRequest);
                this.panelZ.Controls.Add(_plot_Z);
                _plot_Z.Dock = DockStyle.Fill;
            }

            // This overrides the "WaveformPlotsXY" text set by InitializeComponent, because it
            // runs afterwards.
            Text = "Waveform Plot";

            // Ensure that this plot is configured with a minimum size ... 
            CalcMinSize();
        }
        #endregion Construction

        #region Methods

        /// <summary>
        /// Passing true forces every existing plot expanded and hides empty overlay panes for the
        /// export. Passing false reverses both and also calls HideOverlayTraces(false, true) on
        /// each plot, so the method is meant to be called once before and once after an export.
        /// </summary>
        public void PrepareExport(bool exporting)
        {
            if (_plot_X != null)
            {
                _plot_X.ForceExpand(exporting);
                _plot_X.Plot.HideEmptyOverlayPanes = exporting; // only hide during export
                if (!exporting) { _plot_X.HideOverlayTraces(false, true); }
            }
            if (_plot_Y != null)
            {
                _plot_Y.ForceExpand(exporting);
                _plot_Y.Plot.HideEmptyOverlayPanes = exporting; // only hide during export
                if (!exporting) { _plot_Y.HideOverlayTraces(false, true); }
            }
            if (_plot_Z != null)
            {
                _plot_Z.ForceExpand(exporting);
                _plot_Z.Plot.HideEmptyOverlayPanes = exporting; // only hide during export
                if (!exporting) { _plot_Z.HideOverlayTraces(false, true); }
            }
        }

        /// <summary>
        /// Matches the ROI by name rather than by reference. It returns null when the name differs,
        /// when the orientation is not X, Y or Z, or when Z is asked of a non-stereo container.
        /// </summary>
        public BasePlot LocatePlot(Roi roi, PlotOrientation orientation)
        {
            if (_associatedROI.Name == roi.Name)
            {
                if (orientation == PlotOrientation.X)
                {
                    return _plot_X;
                }
                else if (orientation == PlotOrientation.Y)
                {
                    return _plot_Y;
                }
                else if (orientation == PlotOrientation.Z)
                {
                    return _plot_Z;
                }
            }

            return null;
        }

        /// <summary>
        /// PointSyncRequest event handler
        /// Main purpose of this chain of event firing is to collect all containers that are currently associated
        /// with the ROI that generated the request for synchronization. The PlotManager is the only object with
        /// knowledge of which plot containers match the ROI.
        /// </summary>
        private void _plot_PointSyncRequest(object sender, int? ptIdx, float? value)
        {
            // The handler is checked for null first, so a request with no subscribers is dropped
            // silently.
            if (PointSyncRequest != null) { PointSyncRequest(sender, ptIdx, value); }
        }

        public void SetDataXY(bool uncalc, float[] arWfrmX, float[] arWfrmY, int ofsWfrm, int nptWfrm, double framerate, int errorCount, double errorPercent, bool spectrumAllowed)
        {
            // With SwapXYAxes set, the Y waveform is drawn on the X plot and the X waveform on the
            // Y plot. Both plots still get the same offset, point count, framerate and error
            // figures.
            float[] arWX = _pltMgr.SwapXYAxes ? arWfrmY : arWfrmX;
            float[] arWY = _pltMgr.SwapXYAxes ? arWfrmX : arWfrmY;
            (_plot_X as WaveformPlot).SetData(uncalc, arWX, ofsWfrm, nptWfrm, framerate, errorCount, errorPercent, spectrumAllowed);
            (_plot_Y as WaveformPlot).SetData(uncalc, arWY, ofsWfrm, nptWfrm, framerate, errorCount, errorPercent, spectrumAllowed);
        }
        /// <summary>
        /// Requires a container built for a StereoRoi, since _plot_Z is used here without a null
        /// check. The swap applies to X and Y only; the Z waveform always goes to the Z plot.
        /// </summary>
        public void SetDataXYZ(bool uncalc, float[] arWfrmX, float[] arWfrmY, float[] arWfrmZ, int ofsWfrm, int nptWfrm, double framerate, int errorCount, double errorPercent, bool spectrumAllowed)
        {
            float[] arWX = _pltMgr.SwapXYAxes ? arWfrmY : arWfrmX;
            float[] arWY = _pltMgr.SwapXYAxes ? arWfrmX : arWfrmY;
            (_plot_X as WaveformPlot).SetData(uncalc, arWX, ofsWfrm, nptWfrm, framerate, errorCount, errorPercent, spectrumAllowed);
            (_plot_Y as WaveformPlot).SetData(uncalc, arWY, ofsWfrm, nptWfrm, framerate, errorCount, errorPercent, spectrumAllowed);
            (_plot_Z as WaveformPlot).SetData(uncalc, arWfrmZ, ofsWfrm, nptWfrm, framerate, errorCount, errorPercent, spectrumAllowed);
        }

#region DelegatedMethods

        /// <summary>
        /// The X and Y plots are always updated, while Z is updated only when the container was
        /// built for a StereoRoi. The same pattern holds for every method in this region.
        /// </summary>
        public void UpdateWaveformOptionsXY(bool defTimeRevs)
        {
            (_plot_X as WaveformPlot).UpdateWaveformOptions(defTimeRevs);
            (_plot_Y as WaveformPlot).UpdateWaveformOptions(defTimeRevs);
            if (_plot_Z != null) { (_plot_Z as WaveformPlot).UpdateWaveformOptions(defTimeRevs); }
        }

        public void SetDefFreqUnitsXY(QUAVIREX.Common.enFreqUnits freqUnits)
        {
            (_plot_X as WaveformPlot).DefaultFrequencyUnits = freqUnits;
            (_plot_Y as WaveformPlot).DefaultFrequencyUnits = freqUnits;
            if (_plot_Z != null) { (_plot_Z as WaveformPlot).DefaultFrequencyUnits = freqUnits; }
        }

        public void EnableSpectrumRegionSynchXY(bool enable)
        {
            (_plot_X as WaveformPlot).EnableSpecRegionSynch(enable);
            (_plot_Y as WaveformPlot).EnableSpecRegionSynch(enable);
            if (_plot_Z != null) { (_plot_Z as WaveformPlot).EnableSpecRegionSynch(enable); }
        }

        /// <summary>
        /// Every axis plot receives the same reference plot, frequency and zero angle, so the phase
        /// reference is shared across X, Y and Z.
        /// </summary>
        public void SetPhaseReference(WaveformPlot plt, double frequency, double zeroAngle)
        {
            (_plot_X as WaveformPlot).SetPhaseReference(plt, frequency, zeroAngle);
            (_plot_Y as WaveformPlot).SetPhaseReference(plt, frequency, zeroAngle);
            if (_plot_Z != null) { (_plot_Z as WaveformPlot).SetPhaseReference(plt, frequency, zeroAngle); }
        }

        /// <summary>
        /// Sets the same accumulate flag on each plot, so all axes switch detail accumulation
        /// together.
        /// </summary>
        public void AccumulateDetails(bool accum)
        {
            (_plot_X as WaveformPlot).AccumulateDetails(accum);
            (_plot_Y as WaveformPlot).AccumulateDetails(accum);
            if (_plot_Z != null) { (_plot_Z as WaveformPlot).AccumulateDetails(accum); }
        }

        #endregion DelegatedMethods

        /// <summary>
        /// Called to initiate plot data collection for inclusion in export CVS file
        /// If a specific plot is referenced within the context variable, then export data
        /// for just that plot is returned. If all plots are requested, export data for every
        /// plot is returned. Called by upstream user interface code to supply active info
        /// for export CVS.
        /// </summary>
        public List<ExportContainer_Waveform> GetWaveformDataForExport(
            BasePlot context,
            QUAVIREX.Shared.Controls.enExportDataRequestType exportDataRequestType)
        {
            // Results are added in X, Y, Z order. Plots that return null export data are skipped,
            // so the list may be empty. For example, a single-plot request with context set to the
            // Y plot yields at most one entry.
            List<ExportContainer_Waveform> aec_wfrm = new List<ExportContainer_Waveform>();
            if (_plot_X != null)
            {
                // AllPlots includes every existing plot. For any other request type, a plot is
                // included only if it is the context plot itself.
                if (exportDataRequestType == enExportDataRequestType.AllPlots ||
                    context == _plot_X)
                {
                    ExportContainer_Waveform ec = (_plot_X as WaveformPlot).GetExportData();
                    if (ec != null)
                    {
                        aec_wfrm.Add(ec);
                    }
                }
            }
            if (_plot_Y != null)
            {
                if (exportDataRequestType == enExportDataRequestType.AllPlots ||
                    context == _plot_Y)
                {
                    ExportContainer_Waveform ec = (_plot_Y as WaveformPlot).GetExportData();
                    if (ec != null)
                    {
                        aec_wfrm.Add(ec);
                    }
                }
            }
            if (_plot_Z != null)
            {
                if (exportDataRequestType == enExportDataRequestType.AllPlots ||
                    context == _plot_Z)
                {
                    ExportContainer_Waveform ec = (_plot_Z as WaveformPlot).GetExportData();
                    if (ec != null)
                    {
                        aec_wfrm.Add(ec);
                    }
                }
            }

            return aec_wfrm;
        }
        #endregion Methods

        #region CleanUp
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose, not from a finalizer
            // path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base class is always called, whether or not components was disposed.
            base.Dispose(disposing);
        }
        #endregion CleanUp

        #region ComponentDesigner
        /// <summary>
        /// Required method for Designer Support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "WaveformPlotsXY";
        }
        #endregion ComponentDesigner

    }
}
