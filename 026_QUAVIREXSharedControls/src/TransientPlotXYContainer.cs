/*
 * Hosts a pair of transient plots for one region of interest, one for the X direction and one for
 * the Y direction. The constructor builds both with the same collaborators, names them from the
 * region's name, docks each into its own panel and routes their point-sync requests into this
 * container's single event. The public methods fan each call out to both plots. The export helpers
 * either prepare both plots for image export or gather their transient data, filtered by which
 * plot asked.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Summary description for TransientPlotXYContainer.
    /// </summary>
    /// 
    public class TransientPlotXYContainer : BasePlotXYContainer
    {
        /// <summary>
        /// The same export delegate is passed to both the X and the Y plot, so either plot's export
        /// request reaches one handler.
        /// </summary>
        private ExportTransientDelegate _etd;

        // composite event
        public event PointSyncRequestHandler PointSyncRequest;

        public TransientPlotXYContainer(IPlotManager pltMgr,
                                 Roi roi,
                                 ImageProvider imageProvider,
                                 PlotPanelStateChangeDelegate ppscd,
                                 SetupOptionsRequestedDelegate sord,
                                 UpdateScalingDelegate usd,
                                 ExportTransientDelegate etd,
                                 SaveCompositePlotImageDelegate scpid,
                                 SynchronizeExportSpanDelegate sesd,
                                 SynchronizeAmplificationSpanDelegate sasd,
                                 LocatePlotDelegate lpd,
                                 enFreqUnits defFreqUnits,
                                 bool showLegend)
                                : base(roi, imageProvider, ppscd, sord, lpd)
        {
            // This runs before the plots are created and sets a designer title, which the
            // constructor replaces further down.
            this.InitializeComponent();
            _etd = etd;

            // create x plot portion
            _plot_X = new TransientPlot(pltMgr, roi, imageProvider, new PlotExpandedDelegate(OnPlotExpanded), sord, usd, enDirection.X, _etd, scpid, sesd, sasd, lpd, defFreqUnits, showLegend);
            // Names are the direction prefix plus the region name, so a region named "A" gives
            // "TX_A" here and "TY_A" for the Y plot, and PlotName is kept equal to Name.
            _plot_X.Name = "TX_" + roi.Name;
            _plot_X.PlotName = _plot_X.Name;
            // Each plot's request is re-raised through this container's PointSyncRequest, so
            // listeners subscribe once instead of to both plots.
            _plot_X.PointSyncRequest += new PointSyncRequestHandler(_plot_PointSyncRequest);
            this._plot_X.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelX.Controls.Add(this._plot_X);

            // create y plot portion
            _plot_Y = new TransientPlot(pltMgr, roi, imageProvider, new PlotExpandedDelegate(OnPlotExpanded), sord, usd, enDirection.Y, _etd, scpid, sesd, sasd, lpd, defFreqUnits, showLegend);
            _plot_Y.Name = "TY_" + roi.Name;
            _plot_Y.PlotName = _plot_Y.Name;
            _plot_Y.PointSyncRequest += new PointSyncRequestHandler(_plot_PointSyncRequest);
            this._plot_Y.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelY.Controls.Add(this._plot_Y);

            // Assigned after InitializeComponent so it overrides the designer's "WaveformPlotsXY".
            this.Text = "Transient Path Plot";
            // Called only after both plots have been added to their panels.
            CalcMinSize();
        }

        #region Exporting methods
       
        /// <summary>
        /// Pass true before exporting to force both plots expanded and hide empty overlay panes.
        /// Pass false afterwards to undo both settings and call HideOverlayTraces(false, true) on
        /// each plot. Either plot may be null and is then skipped.
        /// </summary>
        public void PrepareExport(bool exporting)
        {
            if (_plot_X != null)
            {
                _plot_X.ForceExpand(exporting);
                _plot_X.Plot.HideEmptyOverlayPanes = exporting;
                if (!exporting)
                {
                    _plot_X.HideOverlayTraces(false, true);
                }
            }

            if (_plot_Y != null)
            {
                _plot_Y.ForceExpand(exporting);
                _plot_Y.Plot.HideEmptyOverlayPanes = exporting;
                if (!exporting)
                {
                    _plot_Y.HideOverlayTraces(false, true);
                }
            }
        }
        #endregion

        public BasePlot LocatePlot(Roi roi, PlotOrientation orientation)
        {
            // Matches the region by name rather than by reference, so a different Roi instance
            // with the same name still finds these plots.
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
            }

            // Also reached when the names match but the orientation is neither X nor Y.
            return null;
        }

        /// <summary>
        /// Passes the original sender through, so subscribers see which plot raised the request
        /// rather than the container. Nothing happens when no one has subscribed.
        /// </summary>
        private void _plot_PointSyncRequest(object sender, int? ptIdx, float? value)
        {
            if (this.PointSyncRequest != null)
            {
                PointSyncRequest(sender, ptIdx, value);
            }
        }

        #region manage setting custom data on each plot
        /// <summary>
        /// X raw and smoothed arrays go to the X plot and Y arrays to the Y plot, while frame rate
        /// and error statistics are shared by both. Unlike PrepareExport, there is no null check,
        /// so both plots must exist, as the constructor guarantees.
        /// </summary>
        public void SetDataXY(bool uncalc,
                              float[] arWfrmX,
                              float[] arWfrmY,
                              float[] arWfrmSmoothX,
                              float[] arWfrmSmoothY,
                              double framerate,
                              int errorCount,
                              double errorPercent)
        {
            (_plot_X as TransientPlot).SetData(uncalc, arWfrmX, arWfrmSmoothX, framerate, errorCount, errorPercent);
            (_plot_Y as TransientPlot).SetData(uncalc, arWfrmY, arWfrmSmoothY, framerate, errorCount, errorPercent);
        }

        /// <summary>
        /// Forwards the same notification to the X plot and then the Y plot.
        /// </summary>
        public void HandleSpectrumLimitChange()
        {
            (_plot_X as TransientPlot).HandleSpectrumLimitChange();
            (_plot_Y as TransientPlot).HandleSpectrumLimitChange();
        }

        /// <summary>
        /// Both plots receive the same limitToSpec flag, so their options stay in step.
        /// </summary>
        public void UpdateTransientOptionsXY(bool limitToSpec)
        {
            (_plot_X as TransientPlot).UpdateTransientOptions(limitToSpec);
            (_plot_Y as TransientPlot).UpdateTransientOptions(limitToSpec);
        }

        /// <summary>
        /// Sets one unit on both plots so X and Y always show matching frequency units.
        /// </summary>
        public void SetDefFreqUnitsXY(enFreqUnits freqUnits)
        {
            (_plot_X as TransientPlot).DefaultFrequencyUnits = freqUnits;
            (_plot_Y as TransientPlot).DefaultFrequencyUnits = freqUnits;
        }

        /// <summary>
        /// Applies the same accumulate flag to both plots.
        /// </summary>
        public void AccumulateDetails(bool accum)
        {
            (_plot_X as TransientPlot).AccumulateDetails(accum);
            (_plot_Y as TransientPlot).AccumulateDetails(accum);
        }
        #endregion

        #region Data export methods
        /// <summary>
        /// With AllPlots, both plots contribute. Otherwise only the plot equal to context does; for
        /// example, when context is the Y plot, the list holds at most the Y data. X always comes
        /// before Y, and null export data is skipped, so the list can be empty.
        /// </summary>
        public List<ExportContainer_Transient> GetTransientDataForExport(BasePlot context, enExportDataRequestType exportDataRequestType)
        {
            var ret = new List<ExportContainer_Transient>();

            // add X if requested
            if (_plot_X != null)
            {
                if (exportDataRequestType == enExportDataRequestType.AllPlots || context == _plot_X)
                {
                    var exData = (_plot_X as TransientPlot).GetExportData();
                    if(exData != null)
                    {
                        ret.Add(exData);
                    }
                }
            }

            // add Y if requested
            if (_plot_Y != null)
            {
                if (exportDataRequestType == enExportDataRequestType.AllPlots || context == _plot_Y)
                {
                    var exData = (_plot_Y as TransientPlot).GetExportData();
                    if (exData != null)
                    {
                        ret.Add(exData);
                    }
                }
            }

            return ret;
        }
        #endregion


        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit dispose, not during finalization.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            // The base class is always called, whether disposing is true or false.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Sets a default title that the constructor overwrites once the plots exist.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "WaveformPlotsXY";
        }
        #endregion

        #endregion

    }
}
