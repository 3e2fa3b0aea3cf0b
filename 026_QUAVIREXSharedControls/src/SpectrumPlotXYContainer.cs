/*
 * Builds a set of spectrum plots for one ROI and hands data and settings out to them. The
 * constructor always creates X and Y SpectrumPlot children, and creates a Z plot only when the ROI
 * is a StereoRoi. Each plot is docked into its own panel. Incoming spectra go to the X and Y
 * plots, and they are crossed over when the plot manager's SwapXYAxes flag is set. Options,
 * frequency units, detail accumulation, export preparation and export collection go to every plot
 * that exists. Point-sync requests from any child are raised again through this container's own
 * event, so callers need only one subscription.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Holds the per-axis spectrum plots of a single ROI and acts as the one entry point for
    /// changing them.
    /// </summary>
    public class SpectrumPlotXYContainer : BasePlotXYContainer
    {
        /// <summary>
        /// Read on every SetData call for SwapXYAxes and AcquisitionType, so a change there applies
        /// from the next data update.
        /// </summary>
        private IPlotManager _pltMgr;
        /// <summary>
        /// Passed as it is to each child plot and not used here otherwise.
        /// </summary>
        private PlotDelegateContainer _pdc;

        //Scaling Synchronization
        private UpdateScalingDelegate _usd;
        /// <summary>
        /// Both scaling delegates are only passed on to the child plots, so the plots can
        /// synchronise their scaling themselves.
        /// </summary>
        private InUpdateScalingDelegate _iusd;

        /// <summary>
        /// Raised with the originating child plot as sender, so subscribers can tell which axis
        /// asked for the sync.
        /// </summary>
        public event PointSyncRequestHandler PointSyncRequest;

        /// <summary>
        /// The ROI, image provider, state-change, setup and locate delegates go to the base class,
        /// and everything else is used to build the child plots.
        /// </summary>
        public SpectrumPlotXYContainer(IPlotManager pltMgr, Roi roi, ImageProvider imageProvider,
            PlotPanelStateChangeDelegate ppscd, SetupOptionsRequestedDelegate sord,
            PlotDelegateContainer pdc, bool autoPeakLocate, SaveCompositePlotImageDelegate scpid,
            LocatePlotDelegate lpd, InitFilterForSpectFreqDelegate ifsfd, bool harmCursor, int numHarmCursor,
           enFreqUnits defFreqUnits, bool defFreqOrders, bool defLogAmpl, bool defDecibelAmpl, float defDecibelVRef,
              bool showLegend, bool dispMicrocursorMsg , MicrocursorDlgDisplayDelegate mddd, UpdateScalingDelegate usd, InUpdateScalingDelegate iusd)
                        : base(roi, imageProvider, ppscd, sord, lpd)
        {
            // Runs first so the designer container exists before the plots are added; the caption
            // it sets is replaced further down.
            InitializeComponent();

            _pltMgr = pltMgr;
            _pdc = pdc;

            //Scaling Synchronization
            _usd = usd;
            _iusd = iusd;

            // Each plot gets this container's OnPlotExpanded as its expand callback, and the last
            // constructor argument is null for all three plots.
            _plot_X = new SpectrumPlot(pltMgr, roi, imageProvider, OnPlotExpanded, sord, enDirection.X, _pdc, scpid, lpd, ifsfd, defFreqUnits, defFreqOrders, defLogAmpl, defDecibelAmpl, defDecibelVRef , showLegend, dispMicrocursorMsg, mddd, _usd, _iusd, null);
            // The name combines an axis prefix and the ROI name, for example ROI "R1" gives
            // "SX_R1". The same string is copied into PlotName.
            _plot_X.Name = "SX" + "_" + roi.Name;
            _plot_X.PointSyncRequest += _plot_PointSyncRequest;

            ((BasePlot)_plot_X).PlotName = _plot_X.Name;
            _plot_X.Dock = DockStyle.Fill;
            panelX.Controls.Add(_plot_X);

            _plot_Y = new SpectrumPlot(pltMgr, roi, imageProvider, OnPlotExpanded, sord, enDirection.Y, _pdc, scpid, lpd, ifsfd, defFreqUnits, defFreqOrders, defLogAmpl, defDecibelAmpl, defDecibelVRef , showLegend, dispMicrocursorMsg, mddd, _usd, _iusd, null);
            _plot_Y.Name = "SY" + "_" + roi.Name;
            _plot_Y.PointSyncRequest += _plot_PointSyncRequest;

            ((BasePlot)_plot_Y).PlotName = _plot_Y.Name;
            _plot_Y.Dock = DockStyle.Fill;
            panelY.Controls.Add(_plot_Y);

            // The Z panel exists only for stereo ROIs, so every later use of _plot_Z other than
            // SetDataXYZ first checks for null.
            if(roi is StereoRoi)
            {
                panelZ = new Panel();
                this.Controls.Add(panelZ);

                _plot_Z = new SpectrumPlot(pltMgr, roi, imageProvider, OnPlotExpanded, sord, enDirection.Z, _pdc, scpid, lpd, ifsfd, defFreqUnits, defFreqOrders, defLogAmpl, defDecibelAmpl, defDecibelVRef , showLegend, dispMicrocursorMsg, mddd,  _usd, _iusd, null);
                _plot_Z.Name = "SZ" + "_" + roi.Name;
                ((BasePlot)_plot_Z).PlotName = _plot_Z.Name;
                _plot_Z.PointSyncRequest += _plot_PointSyncRequest;

                panelZ.Controls.Add(_plot_Z);
                // Dock is set after the control is added, unlike X and Y, but the plot still fills
                // the new panel.
                _plot_Z.Dock = DockStyle.Fill;
            }

            // Replaces the caption that InitializeComponent sets.
            this.Text = "Spectrum Plot";

            // Called after all plots exist, so a Z plot, if any, is already in place when the
            // minimum size is worked out.
            CalcMinSize();
            // Runs last so the initial options reach every plot, including Z.
            UpdateSpectrumOptionsXY(autoPeakLocate, harmCursor, numHarmCursor, defFreqOrders, defLogAmpl, defDecibelAmpl, defDecibelVRef);
        }

        /// <summary>
        /// With exporting true, each plot is forced to expand and empty overlay panes are hidden.
        /// With false, both are undone and HideOverlayTraces(false, true) is called to restore the
        /// overlay traces.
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

            if (_plot_Z != null)
            {
                _plot_Z.ForceExpand(exporting);
                _plot_Z.Plot.HideEmptyOverlayPanes = exporting;
                if (!exporting)
                {
                    _plot_Z.HideOverlayTraces(false, true);
                }
            }


        }

        /// <summary>
        /// The ROI is matched by Name, not by reference. Any other ROI or orientation returns null,
        /// and Z returns whatever _plot_Z holds, which stays null when no Z plot was created.
        /// </summary>
        public BasePlot LocatePlot(Roi roi, PlotOrientation orientation)
        {
            if ( _associatedROI.Name == roi.Name)
            {
                if(orientation == PlotOrientation.X)
                {
                    return _plot_X;
                }
                else if(orientation == PlotOrientation.Y)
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
        /// Checks for null so that no exception occurs when nobody has subscribed.
        /// </summary>
        private void _plot_PointSyncRequest(object sender, int? ptIdx, float? value)
        {
            if(PointSyncRequest != null)
            {
                PointSyncRequest(sender, ptIdx, value);
            }
        }



        /// <summary>
        /// Only X and Y are updated. For example, when SwapXYAxes is true, arSpecY goes to the X
        /// plot and arSpecX to the Y plot.
        /// </summary>
        public void SetDataXY( bool uncalc, float[] arSpecX, float[] arSpecY, double framerate, 
            enAcquisitionMode acqMode, enLightingType lightingType, int errorCount, double errorPercent)
        {
            float[] arDataX = _pltMgr.SwapXYAxes ? arSpecY : arSpecX;
            float[] arDataY = _pltMgr.SwapXYAxes ? arSpecX : arSpecY;

            // Read once, so both plots get the same acquisition type for this update.
            enAcquisitionType acqType = _pltMgr.AcquisitionType;

            (_plot_X as SpectrumPlot).SetData(uncalc, arDataX, framerate, acqMode, lightingType, errorCount, errorPercent, acqType);
            (_plot_Y as SpectrumPlot).SetData(uncalc, arDataY, framerate, acqMode, lightingType, errorCount, errorPercent, acqType);
        }

        /// <summary>
        /// Z data is never swapped. This method needs a Z plot, because _plot_Z is used without a
        /// null check.
        /// </summary>
        public void SetDataXYZ(bool uncalc,  float[] arSpecX, float[] arSpecY, float[] arSpecZ, 
            double framerate, enAcquisitionMode acqMode, enLightingType lightingType, int errorCount, double errorPercent)
        {
            float[] arDataX = _pltMgr.SwapXYAxes ? arSpecY : arSpecX;
            float[] arDataY = _pltMgr.SwapXYAxes ? arSpecX : arSpecY;
        
            enAcquisitionType acqType = _pltMgr.AcquisitionType;

           (_plot_X as SpectrumPlot).SetData(uncalc, arDataX, framerate, acqMode, lightingType, errorCount, errorPercent, acqType);
           (_plot_Y as SpectrumPlot).SetData(uncalc, arDataY, framerate, acqMode, lightingType, errorCount, errorPercent, acqType);
           (_plot_Z as SpectrumPlot).SetData( uncalc , arSpecZ, framerate, acqMode, lightingType, errorCount, errorPercent, acqType);
        }

       

        /// <summary>
        /// Used by the constructor for the initial settings and by callers to change them later, so
        /// the values are pushed to each existing plot.
        /// </summary>
        public void UpdateSpectrumOptionsXY(bool autoPeakLocate, bool harmCursor, int numHarmCursor, bool defFreqOrders, bool defLogAmpl, bool defDecibelAmpl, float defDecibelVRef)
        {
            (_plot_X as SpectrumPlot).UpdateSpectrumOptions(autoPeakLocate, harmCursor, numHarmCursor, defFreqOrders, defLogAmpl, defDecibelAmpl, defDecibelVRef);
            (_plot_Y as SpectrumPlot).UpdateSpectrumOptions(autoPeakLocate, harmCursor, numHarmCursor, defFreqOrders, defLogAmpl, defDecibelAmpl, defDecibelVRef);
            if(_plot_Z != null)
            {
                (_plot_Z as SpectrumPlot).UpdateSpectrumOptions(autoPeakLocate, harmCursor, numHarmCursor, defFreqOrders, defLogAmpl, defDecibelAmpl, defDecibelVRef);
            }
        }

        /// <summary>
        /// Sets the default frequency units on every existing plot.
        /// </summary>
        public void SetDefFreqUnitsXY(enFreqUnits freqUnits)
        {
            (_plot_X as SpectrumPlot).DefaultFrequencyUnits = freqUnits;
            (_plot_Y as SpectrumPlot).DefaultFrequencyUnits = freqUnits;
            if(_plot_Z != null)
            {
                (_plot_Z as SpectrumPlot).DefaultFrequencyUnits = freqUnits;
            }
        }

        /// <summary>
        /// Passes the accumulate flag to every existing plot.
        /// </summary>
        public void AccumulateDetails(bool accum)
        {
            (_plot_X as SpectrumPlot).AccumulateDetails(accum);
            (_plot_Y as SpectrumPlot).AccumulateDetails(accum);
            if (_plot_Z != null)
            {
                (_plot_Z as SpectrumPlot).AccumulateDetails(accum);
            }
        }

        //Export Data
        public List<ExportContainer_Spectrum> GetSpectrumDataForExport( BasePlot context, enExportDataRequestType exportDataRequestType)
        {
            // Plots are checked in X, Y, Z order. A plot is included when all plots are requested
            // or when it is the context plot, and a plot whose GetExportData returns null adds
            // nothing, so the list can be empty.
            List<ExportContainer_Spectrum> lstExportData = new List<ExportContainer_Spectrum>();

            if (_plot_X != null)
            {
                if (exportDataRequestType == enExportDataRequestType.AllPlots || context == _plot_X)
                {
                    ExportContainer_Spectrum ec = (_plot_X as SpectrumPlot).GetExportData();
                    if (ec != null)
                    {
                        lstExportData.Add(ec);
                    }
                }
            }

            if (_plot_Y != null)
            {
                if (exportDataRequestType == enExportDataRequestType.AllPlots || context == _plot_Y)
                {
                    ExportContainer_Spectrum ec = (_plot_Y as SpectrumPlot).GetExportData();
                    if (ec != null)
                    {
                        lstExportData.Add(ec);
                    }
                }
            }   

            if (_plot_Z != null)
            {
                if (exportDataRequestType == enExportDataRequestType.AllPlots || context == _plot_Z)
                {
                    ExportContainer_Spectrum ec = (_plot_Z as SpectrumPlot).GetExportData();
                    if (ec != null)
                    {
                        lstExportData.Add(ec);
                    }
                }
            }

            return lstExportData;
        }

 


        #region Base Form Overrides

        /// <summary>
        /// Disposes the designer container here and leaves the rest of the cleanup to the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer Generated Code

        /// <summary>
        /// Designer component container, created in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Sets only the container, the font scaling mode and a placeholder caption. The child
        /// plots are added by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "SpectrumPlotsXY";
        }

        #endregion
    }
}
