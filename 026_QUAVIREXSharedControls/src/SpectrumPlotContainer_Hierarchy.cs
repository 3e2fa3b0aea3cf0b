/*
 * Hosts one SpectrumPlot for a historical spectrum item taken from a hierarchy, and loads that
 * item's data into it. The constructor builds the plot from the container's delegates and display
 * options, docks it in panelX, applies the spectrum options and calls SetData last. The public
 * helpers that cast _plot to SpectrumPlot rely on that construction having run. Point-sync
 * requests from the plot are raised again from this container's own event. Export helpers switch
 * the plot's expansion and collect its export data, and an image viewer is offered only when the
 * item carries an ROI image.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using QUAVIREX.Common;
using QUAVIREX.Common.Drawing;

namespace QUAVIREX.Shared.Controls
{
    public class SpectrumPlotContainer_Hierarchy : BasePlotContainer_Hierarchy
    {
        /// <summary>
        /// Raised again from the hosted plot's PointSyncRequest, so callers subscribe to the
        /// container instead of the inner plot.
        /// </summary>
        public event PointSyncRequestHandler PointSyncRequest;

        private IPlotManager _pltMgr;
        private PlotDelegateContainer _pdc;
        private UpdateScalingDelegate _usd;
        private InUpdateScalingDelegate _iusd;
        private System.ComponentModel.IContainer components;

        public SpectrumPlotContainer_Hierarchy(IPlotManager pltMgr, Roi roi, Hierarchy.IItem hierarchyItem, ImageProvider imageProvider, PlotPanelStateChangeDelegate ppscd, SetupOptionsRequestedDelegate sord, PlotDelegateContainer pdc, bool autoPeakLocate, SaveCompositePlotImageDelegate scpid, LocatePlotDelegate lpd, InitFilterForSpectFreqDelegate ifsfd, bool harmCursor, int numHarmCursor, QUAVIREX.Common.enFreqUnits defFreqUnits, bool defFreqOrders, bool defLogAmpl, bool defDecibelAmpl, float defDecibelVRef, bool showLegend, bool dispMicrocursorMsg, MicrocursorDlgDisplayDelegate mddd, UpdateScalingDelegate usd, InUpdateScalingDelegate iusd)
            : base(roi, hierarchyItem, imageProvider, ppscd, sord, lpd)
        {
            InitializeComponent();
            _pltMgr = pltMgr;
            _pdc = pdc;
            _usd = usd;
            _iusd = iusd;
            // The plot gets a show-image callback only when the spectrum has an ROI image;
            // otherwise null is passed. The cast requires _associatedIItem to be a
            // Hierarchy.Spectrum.
            ShowPlotImageDelegate spid = null;
            if(((Hierarchy.Spectrum)_associatedIItem).ROIImage != null)
            {
                spid = new ShowPlotImageDelegate(ShowPlotImage);
            }
            // A Horizontal ROI orientation gives a horizontal panel, and every other orientation
            // value gives Vertical.
            enDirection panelOrientation = (((Hierarchy.Spectrum)_associatedIItem).Orientation == QUAVIREX.Common.ROIOrientation.Horizontal) ?
                enDirection.Horizontal : enDirection.Vertical;

            _plot = new SpectrumPlot(pltMgr, roi, imageProvider, new PlotExpandedDelegate(OnPlotExpanded), sord, panelOrientation, _pdc,
                scpid, lpd, ifsfd, defFreqUnits, defFreqOrders, defLogAmpl, defDecibelAmpl, defDecibelVRef, showLegend, dispMicrocursorMsg, mddd, _usd, _iusd, spid );

            _plot.Name = roi.Name;
            _plot.PointSyncRequest += new PointSyncRequestHandler(_plot_PointSyncRequest);
            // PlotName copies Name, so it must come after Name is set from the ROI name.
            _plot.PlotName = _plot.Name;
            _plot.OrientationLabelText = ConstructPlotName();
            AdjustPlotFont();
            panelX.Controls.Add(_plot);
            _plot.Dock = DockStyle.Fill;
            _plot.IsHistoricalPlot = true;
            Text = "Spectrum Plot";
            CalcMinSize();
            UpdateSpectrumOptionsXY(
                autoPeakLocate,
                harmCursor, numHarmCursor, defFreqOrders, defLogAmpl, defDecibelAmpl, defDecibelVRef);
            // Data is loaded only after the plot is docked and its options are applied.
            SetData();
        }
        public void PrepareExport(bool exporting)
        {
            if(_plot != null)
            {
                _plot.ForceExpand(exporting);
                // if exporting, hide any empty panes, i.e. if overlay pane is now empty; turn back on otherwise
                _plot.Plot.HideEmptyOverlayPanes = exporting;
                if(!exporting)
                {
                    _plot.HideOverlayTraces(false, true); // optionally hide overlay traces and messages
                }       
            }

        }

        public BasePlot LocatePlot(Roi roi, PlotOrientation orientation)
        {
            // The match is on ROI name only. This container holds a single plot, so both X and Y
            // return it, and any other orientation or ROI name returns null.
            if(_associatedROI.Name == roi.Name)
            {
                if(orientation == PlotOrientation.X)
                    return _plot;
                if(orientation == PlotOrientation.Y)
                    return _plot;
            }
            return null;
        }
        private void _plot_PointSyncRequest(object sender, int? ptIdx, float? value)
        {
            // With no subscribers the request is dropped.
            if(PointSyncRequest != null)
                PointSyncRequest(sender, ptIdx, value);
        }
        public void SetData()
        {
            // Each call reads the item's current Data, so calling it again reloads the plot.
            // Acquisition mode, lighting and acquisition type are fixed, with zeros for the
            // numeric arguments.
            float[] data = ((Hierarchy.Spectrum)_associatedIItem).Data;
            // df is twice DeltaFreq times the point count; for example, 512 points at 0.5 spacing
            // give 2 × 0.5 × 512 = 512.
            double df = 2d * ((Hierarchy.Spectrum)_associatedIItem).DeltaFreq * (double)data.Length;
            double rpm = ((Hierarchy.Spectrum)_associatedIItem).RPM;
            ((SpectrumPlot)_plot).SetData(false, data, df, enAcquisitionMode.Historical, enLightingType.Stroboscopic, 0, 0.0, enAcquisitionType.Running);
        }

        /// <summary>
        /// Forwards to the plot and is also called once by the constructor with its default
        /// options.
        /// </summary>
        public void UpdateSpectrumOptionsXY(bool autoPeakLocate, bool harmCursor, int numHarmCursor, bool defFreqOrders, bool defLogAmpl, bool defDecibelAmpl, float defDecibelVRef)
        {
            ((SpectrumPlot)_plot).UpdateSpectrumOptions(autoPeakLocate, harmCursor, numHarmCursor, defFreqOrders, defLogAmpl, defDecibelAmpl, defDecibelVRef);
        }

        /// <summary>
        /// Changes only the plot's default frequency units and reloads no data.
        /// </summary>
        public void SetDefFreqUnitsXY( QUAVIREX.Common.enFreqUnits freqUnits )
        {
            ((SpectrumPlot)_plot).DefaultFrequencyUnits = freqUnits;
        }


        public void AccumulateDetails(bool accum)
        {
            ((SpectrumPlot)_plot).AccumulateDetails(accum);
        }

        /// <summary>
        /// Returns the current amplitude units display used in this spectrum.
        /// </summary>
        public enAmplitudeUnits CurrentAmpUnits
        {
            get
            {
                // A displacement source reports the displacement spectrum units, and an
                // acceleration source reports the acceleration spectrum units. Any other source
                // reports PhaseAngle.
                if( _associatedROI.CalculationContainer.SourceAmpUnits == enAmplitudeUnits.Displacement )
                    return _associatedROI.CalculationContainer.DispSpecAmplUnits;
                else if( _associatedROI.CalculationContainer.SourceAmpUnits == enAmplitudeUnits.Acceleration )
                    return _associatedROI.CalculationContainer.AccelSpecAmplUnits;
                else
                    return enAmplitudeUnits.PhaseAngle;
            }
        }

        // added so that the user can view a spectrum plot image (if one has been created at time of spectrum calculation)
        protected void ShowPlotImage()
        {
            if(_associatedIItem != null)
            {
                Hierarchy.Spectrum s = _associatedIItem as Hierarchy.Spectrum;
                if(s.ROIImage != null)
                {
                    // Opens a 960×540 window titled with the spectrum name, with the image zoomed
                    // to fit and its aspect ratio kept.
                    System.Windows.Forms.Form f = new System.Windows.Forms.Form{Text=s.Name, Size=new System.Drawing.Size(960,540)};
                    var picBox = new System.Windows.Forms.PictureBox();
                    picBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
                    picBox.Dock = System.Windows.Forms.DockStyle.Fill;
                    f.Controls.Add(picBox);
                    picBox.Image = s.ROIImage;

                    // ShowDialog is modal, so the caller waits until the window is closed.
                    f.ShowDialog();
                }
            }
        }


        public List<ExportContainer_Spectrum> GetSpectrumDataForExport(BasePlot context, enExportDataRequestType exportDataRequestType)
        {
            List<ExportContainer_Spectrum> expList = new List<ExportContainer_Spectrum>();
            if(_plot != null)
            {
                // With AllPlots every call contributes; otherwise only a context equal to this
                // container's plot does.
                if(exportDataRequestType == enExportDataRequestType.AllPlots || context == _plot)
                {
                    ExportContainer_Spectrum sXY = ((SpectrumPlot)_plot).GetExportData();
                    if(sXY != null)
                        expList.Add(sXY);
                }
            }

            // The list is empty, never null, when nothing matches or the plot returns no export
            // data.
            return expList;
        }

        protected override void Dispose(bool disposing)
        {
            // The designer components are released only on explicit disposal, and base disposal
            // always follows.
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The constructor calls this first, so the Text set here is later replaced by "Spectrum
        /// Plot".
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
