/*
 * Hosts one waveform plot for a single hierarchy waveform item and fills it with that item's
 * samples. The constructor takes plot options from the item's units, orientation and image, builds
 * a WaveformPlot, docks it into panelX, and only then loads the data through SetData. Most public
 * methods cast _plot to WaveformPlot and pass the call on. Point-sync requests from the plot are
 * raised again through this container's own event, and export returns at most one entry.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Licensing;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls {
    public class WaveformPlotContainer_Hierarchy : BasePlotContainer_Hierarchy {

        private IPlotManager _pltMgr;
        private PlotDelegateContainer _pdc;

        public event PointSyncRequestHandler PointSyncRequest;

        public WaveformPlotContainer_Hierarchy(IPlotManager pltMgr, Roi roi, Hierarchy.IItem hierarchyItem, ImageProvider imageProvider, PlotPanelStateChangeDelegate ppscd, SetupOptionsRequestedDelegate sord, UpdateScalingDelegate usd, 
            PlotDelegateContainer pdc, SaveCompositePlotImageDelegate scpid, SynchronizeExportSpanDelegate sesd, SynchronizeAmplificationSpanDelegate sasd, SetWaveformPhaseReference swpr, LocatePlotDelegate lpd, bool spectraAllowed, QUAVIREX.Common.enFreqUnits defFreqUnits, bool defTimeRevs, bool showLegend)
            : base(roi, hierarchyItem, imageProvider, ppscd, sord, lpd) {

            InitializeComponent();

            _pltMgr = pltMgr;
            _pdc = pdc;

            ShowPlotImageDelegate spid = null;
            // spid stays null unless the item is a Waveform that has an ROI image, so the plot
            // only gets the callback that shows the image when an image exists.
            if (_associatedIItem as Hierarchy.Waveform != null) {
                if ((_associatedIItem as Hierarchy.Waveform).ROIImage != null) {
                    spid = new ShowPlotImageDelegate(ShowPlotImage);
                }
            }

            bool allowScaling = true;
            // From here on the item must be a Hierarchy.Waveform, because these casts are used
            // directly and a null cast result would throw. Scaling is turned off only for RefEU
            // and AForce units.
            if ((_associatedIItem as Hierarchy.Waveform).Units == QUAVIREX.Common.enAmplitudeUnits.RefEU || (_associatedIItem as Hierarchy.Waveform).Units == QUAVIREX.Common.enAmplitudeUnits.AForce) {
                allowScaling = false;
            }
            // Every orientation other than Straight maps to Transverse.
            enDirection enDir = ((_associatedIItem as Hierarchy.Waveform).Orientation == QUAVIREX.Common.ROIOrientation.Straight) ? enDirection.Straight : enDirection.Transverse;
            _plot = new WaveformPlot(pltMgr, roi, imageProvider, new PlotExpandedDelegate(OnPlotExpanded), sord, usd, enDir, _pdc, scpid, sesd, sasd, lpd, swpr, spectraAllowed, defFreqUnits, defTimeRevs, showLegend, spid, false, allowScaling); 
            _plot.Name = roi.Name;
            _plot.PlotName = _plot.Name;
            _plot.OrientationLabelText = ConstructPlotName();
            AdjustPlotFont();
            // The handler is attached before the plot is added to the panel, so requests raised
            // from then on reach PointSyncRequest.
            _plot.PointSyncRequest += new PointSyncRequestHandler(_plot_PointSyncRequest);
            this.panelX.Controls.Add(_plot);
            _plot.Dock = DockStyle.Fill;
            _plot.IsHistoricalPlot = true;

            this.Text = "Waveform Plot";
            // The minimum size is computed after the plot is docked into panelX.
            CalcMinSize();

            // Data is loaded last because SetData casts _plot, which only exists once the plot has
            // been created above.
            SetData();
        }

        /// <summary>
        /// The match uses the ROI name alone. X and Y both return the same single plot, and any
        /// other orientation or name gives null.
        /// </summary>
        public BasePlot LocatePlot(Roi roi, PlotOrientation orientation) {
            if (_associatedROI.Name == roi.Name) {
                if (orientation == PlotOrientation.X) {
                    return _plot;
                }
                else if (orientation == PlotOrientation.Y) {
                    return _plot;
                }
            }
            return null;
        }

        /// <summary>
        /// With no subscribers the request is dropped, because raising a null event would throw.
        /// </summary>
        private void _plot_PointSyncRequest(object sender, int? ptIdx, float? value) {
            if (PointSyncRequest != null) {
                PointSyncRequest(sender, ptIdx, value);
            }
        }

        public void SetData() {

            // The whole sample array is passed, from offset 0 with a count of d.Length.
            float[] d = (_associatedIItem as Hierarchy.Waveform).Data;
            double dt = (_associatedIItem as Hierarchy.Waveform).DeltaTime;
            // The sample rate is the inverse of the sample spacing: a DeltaTime of 0.001 s gives
            // 1000 samples per second. A DeltaTime of zero yields infinity through double division
            // rather than an exception.
            double sampleRate = 1 / dt;
            double rpm = (_associatedIItem as Hierarchy.Waveform).RPM;

            (_plot as WaveformPlot).SetData(false, d, 0, d.Length, sampleRate, 0, 0, false);
        }

        public void UpdateWaveformOptionsXY(bool defTimeRevs) {
            (_plot as WaveformPlot).UpdateWaveformOptions(defTimeRevs);
        }

        public void SetDefFreqUnitsXY(QUAVIREX.Common.enFreqUnits freqUnits) {
            (_plot as WaveformPlot).DefaultFrequencyUnits = freqUnits;
        }

        public void EnableSpectrumRegionSynchXY(bool enable) {
            (_plot as WaveformPlot).EnableSpecRegionSynch(enable);
        }

        public void SetPhaseReference(WaveformPlot plt, double frequency, double zeroAngle) {
            (_plot as WaveformPlot).SetPhaseReference(plt, frequency, zeroAngle);
        }

        public void AccumulateDetails(bool accum) {
            (_plot as WaveformPlot).AccumulateDetails(accum);
        }

        /// <summary>
        /// The image is shown in a modal 960x540 window in zoom mode, so the call blocks until the
        /// user closes it.
        /// </summary>
        protected void ShowPlotImage() {
            if (_associatedIItem != null) {
                Hierarchy.Waveform w = _associatedIItem as Hierarchy.Waveform;
                if (w != null && w.ROIImage != null) {
                    Form f = new Form { Text = w.Name, Size = new Size(960,540)};
                    PictureBox pb = new PictureBox();
                    pb.SizeMode = PictureBoxSizeMode.Zoom;
                    pb.Dock = DockStyle.Fill;
                    f.Controls.Add(pb);
                    pb.Image = w.ROIImage;
                    f.ShowDialog();
                }
            }
        }

        /// <summary>
        /// The units follow the container's source units: Disp gives DispWfrmAmplUnits, Accel gives
        /// AccelWfrmAmplUnits, and any other source falls back to AForce.
        /// </summary>
        public QUAVIREX.Common.enAmplitudeUnits CurrentAmpUnits {
            get {
                if (_associatedROI.CalculationContainer.SourceAmpUnits == QUAVIREX.Common.enAmplitudeUnits.Disp) {
                    return _associatedROI.CalculationContainer.DispWfrmAmplUnits;
                }
                else if (_associatedROI.CalculationContainer.SourceAmpUnits == QUAVIREX.Common.enAmplitudeUnits.Accel) {
                    return _associatedROI.CalculationContainer.AccelWfrmAmplUnits;
                }
                else {
                    return QUAVIREX.Common.enAmplitudeUnits.AForce;
                }
            }
        }

        /// <summary>
        /// The list holds zero or one entry. The plot's data is included when all plots are
        /// requested or when the context is this plot, and it is skipped if GetExportData returns
        /// null.
        /// </summary>
        public List<ExportContainer_Waveform> GetWaveformDataForExport(BasePlot context, enExportDataRequestType exportDataRequestType) {
            List<ExportContainer_Waveform> result = new List<ExportContainer_Waveform>();

            if (_plot != null) {
                if (exportDataRequestType == enExportDataRequestType.AllPlots || context == _plot) {
                    ExportContainer_Waveform ecw = (_plot as WaveformPlot).GetExportData();
                    if (ecw != null) {
                        result.Add(ecw);
                    }
                }
            }
            return result;
        }

        #region VS Designer Generated Code
        /// <summary>
        /// The designer components are released only when disposing is true, and the base class
        /// always gets to clean up after them.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "WaveformPlotsXY";
        }
        #endregion
    }
}
