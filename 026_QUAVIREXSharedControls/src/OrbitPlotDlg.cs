/*
 * Shows orbit plots in a form, with one OrbitPlotContainer for each ROI passed in, stacked down
 * panelPlots. SetupPlots keeps the containers whose ROI is still listed and appends new ones after
 * them. It then sets colour bars and orbit options and rebuilds the layout through
 * BasePlotDlg_Resize, which clears and re-adds every visible container on each resize. SetData
 * feeds updated XY data to the containers that need it and ends with UpdateScaling, which sets one
 * shared range or falls back to each plot's local limits. Closing the form calls the close
 * delegate, except during an application exit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraBars.Docking;
using DevExpress.XtraPrinting;

namespace QUAVIREX.Shared.Controls
{
    public class OrbitPlotDlg : BasePlotDlg, IPlotTypeContainer
    {
        /// <summary>
        /// Width kept free beside the plots; it is added into MinimumSize and subtracted from the
        /// client width in BasePlotDlg_Resize.
        /// </summary>
        protected int _colorBarOffset = 35;

        /// <summary>
        /// Called from FormClosing unless the application itself is exiting; a null value is
        /// skipped.
        /// </summary>
        private OrbitPlotCloseDelegate _opcd;
        private ExportOrbitDelegate    _eod;
        private IPlotManager           _pltMgr;


        // ================================================================================================================
        // CTORS
        // ----------------------------------------------------------------------------------------------------------------

        public OrbitPlotDlg(LorraRex.QUAVIREX_log logger, IPlotManager pltMgr, OrbitPlotCloseDelegate opcd,
                            ImageProvider imageProvider, SetupOptionsRequestedDelegate sord, ExportOrbitDelegate eod,
                            SaveCompositePlotImageDelegate scpid, LocatePlotDelegate lpd, QUAVIREX.Common.enFreqUnits defFreqUnits)
          : base(logger, imageProvider, sord, scpid, lpd, defFreqUnits)
        {
            // The designer controls are created first, so they exist before the handler and the
            // minimum size below are set.
            InitializeComponent();

            _pltMgr = pltMgr;
            _opcd = opcd;
            _eod = eod;
            this.FormClosing += new FormClosingEventHandler(OrbitPlotXY_FormClosing);
            this.Text = "Orbit Plots";

            // The panel width is used for both dimensions: the panel width plus the offset wide,
            // and the panel width tall.
            this.MinimumSize = new Size(OrbitPlotContainer.PanelWidth + _colorBarOffset,
                                        OrbitPlotContainer.PanelWidth);
        }


        // ================================================================================================================
        // PUBLIC MEMBERS
        // ----------------------------------------------------------------------------------------------------------------

        public void SetData(List<Roi> listROIs, double framerate, double rpm, bool force=false)
        {
            // ROIs without an orbit container are skipped, so a new ROI shows data only after
            // SetupPlots has run for it.
            foreach (Roi roi in listROIs)
            {
                OrbitPlotContainer poc = FindPlot(roi) as OrbitPlotContainer;
                if (poc != null)
                {
                    // The ROI colour is refreshed on every call, even when no new data is sent.
                    poc.RefreshColor();

                    // Data is re-sent when forced, when nothing has been displayed yet, when the
                    // calculation is stale, or when the ROI is volatile; otherwise the current
                    // plot is kept.
                    if (force || !poc.DataDisplayed || roi.CalculationNeeded || roi.Volatile)
                    {
                        float[] revs = null;
                        float[] spec = null;

                        // Only data calculated after the data is uploaded will be plotted
                        if (!roi.Volatile && !roi.CalculationNeeded )
                        {
                            float[] rpmWave;
                            roi.CalculationContainer.GetWaveforms(out revs, out spec, out rpmWave);
                        }

                        // Another reason to show data is that the calculation is now invalid
                        // and the user needs to be able to see what data was skipped

                        int startRow = 0;
                        int numErrors = 0;
                        double errorRatio = 0.0;

                        // With no calculation container the plot gets zero errors and starts at
                        // row 0.
                        if (roi.CalculationContainer != null)
                        {
                            roi.CalculationContainer.GetErrorCount(out numErrors, out errorRatio);

                            // Determine active segment (in TransPath calculation, there are two segments)
                            QUAVIREX.Calculations.TransPathSegment activePath = roi.CalculationContainer.TransPathActiveSegment;
                            if (activePath != null)
                            {
                                // In a TransPath calculation only the active segment is plotted,
                                // so drawing starts at that segment's first index.
                                startRow = activePath.PathStartIdx;
                            }
                        }

                        // An ROI still uncalculated asks the container to reset its XY data.
                        bool resetXY = roi.CalculationState == ROICalcState.Uncalculated;

                        poc.SetDataXY(resetXY, startRow, framerate, numErrors, errorRatio);
                    }
                }
            }

            // The shared range is worked out once, after all containers are updated.
            UpdateScaling();
        }

        /// <summary>
        /// Called with true before an export and false afterwards; exporting forces every plot
        /// expanded and hides empty overlay panes, and restoring shows the overlay traces again.
        /// </summary>
        public void PrepareExport(bool exporting)
        {
            foreach (OrbitPlotContainer plotCont in _listPlotContainers)
            {
                plotCont.Plot.ForceExpand(exporting);

                plotCont.Plot.Plot.HideEmptyOverlayPanes = exporting;
                if (!exporting)
                    plotCont.Plot.HideOverlayTraces(false, true);
            }
        }

        /// <summary>
        /// Null when no orbit container belongs to the ROI; otherwise the container chooses the
        /// plot.
        /// </summary>
        public BasePlot LocatePlot(Roi roi)
        {
            OrbitPlotContainer opc = (OrbitPlotContainer)FindPlot(roi);
            if (opc != null)
            {
                return opc.LocatePlot(roi);
            }

            return null;
        }

        protected override void RemoveRoiOverlays(List<Roi> roiList)
        {
            foreach (BasePlotContainer plotCont in _listPlotContainers)
            {
                ((OrbitPlotContainer)plotCont).Plot.RemoveRoiOverlays(roiList);
            }
        }


        // ================================================================================================================
        // PROTECTED MEMBERS
        // ----------------------------------------------------------------------------------------------------------------

        private void OrbitPlotXY_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close caused by an application exit skips the callback; any other close reason
            // invokes it.
            if (e.CloseReason != CloseReason.ApplicationExitCall)
            {
                if (_opcd != null)
                {
                    _opcd();
                }
            }
        }

        public void SetupPlots(List<Roi> listROIs, bool autoscale, bool showLegend, bool limitRevs, float revsLimit, bool limitSpec)
        {
            // One list for the reused containers and one for the ROIs that still need a new
            // container.
            List<BasePlotContainer> listPlotContainers = new();
            List<Roi> listCreateNew = new();

            // Will shortcut and use existing plot container if available,
            // otherwise a new one will be created.

            foreach (Roi roi in listROIs)
            {
                // Unlike the embedded control, every ROI gets a container here, whatever its orbit
                // or hidden flags; hidden ROIs are skipped only at layout.
                bool newPlot = true;
                foreach (BasePlotContainer plotcont in _listPlotContainers)
                {
                    // The match does not break, so an ROI that equals two old containers keeps
                    // both.
                    if (plotcont.AssociatedROI.Equals(roi))
                    {
                        listPlotContainers.Add(plotcont);
                        newPlot = false;
                    }
                }

                if (newPlot)
                {
                    listCreateNew.Add(roi);
                }
            }

            // Swapping first and appending afterwards puts reused containers ahead of new ones,
            // whatever order listROIs has.
            _listPlotContainers = listPlotContainers;

            foreach (Roi roi in listCreateNew)
            {
                // UpdateScaling is passed in as a callback so that a container's own limit changes
                // rerun the shared scaling.
                OrbitPlotContainer newPlotContainer = new(_pltMgr, roi, _imageProvider, _ppscd, _sord, UpdateScaling, _eod, _scpid, _lpd, _defFreqUnits, showLegend);
                _listPlotContainers.Add(newPlotContainer);
            }

            // The colour bar appears only with more than one plot: one plot shows none, two plots
            // both show it.
            bool showColorBar = _listPlotContainers.Count > 1;
            for (int i = 0; i < _listPlotContainers.Count; i++)
            {
                OrbitPlotContainer orbitPltCont = _listPlotContainers[i] as OrbitPlotContainer;
                // Data from a calculation that must be redone is cleared so it is not shown as
                // current.
                if (orbitPltCont.AssociatedROI.CalculationNeeded)
                    orbitPltCont.ClearDataXY();

                orbitPltCont.ShowColorBar(showColorBar);
            }

            foreach (OrbitPlotContainer orbitPltCont in _listPlotContainers)
            {
                orbitPltCont.Plot.UpdateOrbitOptions(limitRevs, revsLimit, limitSpec);
            }

            // The autoscale setting is only recorded here and takes effect the next time
            // UpdateScaling runs.
            _autoscale = autoscale;
            BasePlotDlg_Resize(null, null);
        }

        public override void AccumulateDetails(bool accum)
        {
            foreach (BasePlotContainer pltCont in _listPlotContainers)
            {
                ((OrbitPlotContainer)pltCont).Plot.AccumulateDetails(accum);
            }
        }

        public override void SetShowLegend(bool enable)
        {
            foreach (BasePlotContainer pltCont in _listPlotContainers)
            {
                ((OrbitPlotContainer)pltCont).Plot.SetShowLegend(enable);
            }
        }

        public void UpdateOrbitOptions(bool limitRevs, float revsLimit, bool limitSpec)
        {
            foreach (BasePlotContainer pltCont in _listPlotContainers)
            {
                ((OrbitPlotContainer)pltCont).Plot.UpdateOrbitOptions(limitRevs, revsLimit, limitSpec);
            }
        }

        public override void SetDefFreqUnits(QUAVIREX.Common.enFreqUnits freqUnits)
        {
            _defFreqUnits = freqUnits;

            foreach (OrbitPlotContainer orbitPltCont in _listPlotContainers)
            {
                orbitPltCont.SetDefFreqUnits(freqUnits);
            }
        }

        public override void SpeedChangeHandler(double speed)
        {
            base.SpeedChangeHandler(speed);

            foreach (OrbitPlotContainer orbitPltCont in _listPlotContainers)
            {
                orbitPltCont.SpeedChangeHandler(speed);
            }
        }

        /// <summary>
        /// Produces one range shared by all plots. The first pass merges each plot's local range,
        /// starting from the first plot with units and combining later ones through NormalizeUnits;
        /// ranges 0..4 and -1..2 in the same units give -1..4. The second pass lets the newest user
        /// limit override that range. The result is applied only when both autoscale flags are
        /// true.
        /// </summary>
        public override void UpdateScaling()
        {
            bool autoscale = true;
            double minVal = double.MaxValue;
            double maxVal = Double.MinValue;
            QUAVIREX.Common.AmpDisplayUnit units = QUAVIREX.Common.AmpDisplayUnit.NOTSET;

            foreach (BasePlotContainer plotCont in _listPlotContainers)
            {
                OrbitPlotContainer orbitPltCont = (OrbitPlotContainer)plotCont;

                double localMinZ;
                double localMaxZ;
                QUAVIREX.Common.AmpDisplayUnit localUnits;
                object localOrientationUnits;
                object localOrientationDeviceUnits;
                QUAVIREX.Common.AmpDisplayUnit? localFreqUnits;

                // If any plot cannot report its limits, the loop stops and every plot falls back
                // to its local limits.
                if (!orbitPltCont.Plot.GetLimits_Local(out localMinZ, out localMaxZ,
                                                       out localUnits,
                                                       out localOrientationUnits,
                                                       out localOrientationDeviceUnits,
                                                       out localFreqUnits))
                {
                    autoscale = false;
                    break;
                }

                // Plots whose units are not yet set do not take part in the range.
                if (localUnits != QUAVIREX.Common.AmpDisplayUnit.NOTSET)
                {
                    if (units == QUAVIREX.Common.AmpDisplayUnit.NOTSET)
                    {
                        minVal = localMinZ;
                        maxVal = localMaxZ;
                        units = localUnits;
                    }
                    else
                    {
                        double[] min = new double[] { minVal, maxVal };
                        double[] max = new double[] { localMinZ, localMaxZ };
                        // The merged values are read back from both arrays after the call, so the
                        // bounds follow whatever units it returns.
                        units = QUAVIREX.Common.Helpers.NormalizeUnits(units, min, localUnits, max);
                        minVal = (float)Math.Min(min[0], max[0]);
                        maxVal = (float)Math.Max(min[1], max[1]);
                    }
                }
            }

            // Across all plots, only the user limit with the latest timestamp is used.
            DateTime? latestUserLimitDateTime = null;
            foreach (BasePlotContainer plotCont in _listPlotContainers)
            {
                double? minUserLimit;
                double? maxUserLimit;
                DateTime? userLimitDateTime;
                QUAVIREX.Common.AmpDisplayUnit userLimitUnits;
                object localOrientationUnits;
                object localOrientationDeviceUnits;
                DateTime? localUserLimitDateTime;
                QUAVIREX.Common.AmpDisplayUnit? localFreqUnits;

                ((OrbitPlotContainer)plotCont).Plot.GetUserLimits_Local(out minUserLimit, out maxUserLimit, out userLimitDateTime,
                    out userLimitUnits, out localOrientationDeviceUnits,
                    out localOrientationUnits, out localUserLimitDateTime, out localFreqUnits);

                if (!userLimitDateTime.HasValue)
                    continue;

                // Get the most recent axis setup
                if (latestUserLimitDateTime.HasValue && userLimitDateTime <= latestUserLimitDateTime)
                    continue;

                latestUserLimitDateTime = userLimitDateTime;

                // X-axis is symmetrical around 0 -- and for now, we only really care about X
                maxVal = Math.Abs(Convert.ToDouble(maxUserLimit));
                minVal = -maxVal;
            }

            foreach (OrbitPlotContainer plotCont in _listPlotContainers)
            {
                // The units set are the ones from the first pass, even when a user limit replaced
                // the bounds.
                if (_autoscale & autoscale)
                {
                    plotCont.Plot.SetLimits_Extern(this, minVal, maxVal, units, null, null, null);
                }
                else
                {
                    plotCont.Plot.UseLocalLimits();
                }
            }
        }

        public void ClearUserLimits(UserLimitAxes axes)
        {
            foreach (OrbitPlotContainer plotCont in _listPlotContainers)
                plotCont.Plot.ClearUserLimits(axes);
        }

        protected override void BasePlotDlg_Resize(object sender, EventArgs e)
        {
            base.BasePlotDlg_Resize(sender, e);

            // With no containers the hint label is brought to the front and layout stops here.
            if (_listPlotContainers.Count <= 0)
            {
                this.labelDrawROI.Visible = true;
                this.labelDrawROI.BringToFront();
                return;
            }

            this.panelPlots.BringToFront();
            this.labelDrawROI.Visible = false;

            this.SuspendLayout();
            // Every resize clears and re-adds the visible containers, so containers of hidden ROIs
            // drop out of the panel.
            this.panelPlots.Controls.Clear();

            //
            // Tries to fill the available space while still maintaining
            // the expanded aspect ratio.
            //
            int width = OrbitPlotContainer.PanelWidth;
            float scale = 1.0f;
            // A client narrower than the base width plus the offset keeps the base width and a
            // scale of 1.
            if (this.ClientSize.Width > (width + _colorBarOffset))
            {
                width = this.ClientSize.Width - _colorBarOffset;

                // The width is capped at the client height times PathPlotContainer's
                // width-to-expanded-height ratio. With a base width of 400 and a client 635 wide
                // with enough height, the width becomes 600 and the scale 1.5.
                int maxWidth = this.ClientSize.Height * PathPlotContainer.PanelWidth / PathPlotContainer.PanelHeightExpanded;
                if (width > maxWidth)
                    width = maxWidth;

                scale = (float)width / (float)OrbitPlotContainer.PanelWidth;
            }

            int expandedHeightScaled = (int)Math.Round(OrbitPlotContainer.PanelHeightExpanded * scale);

            int y = 0;
            foreach (BasePlotContainer plotCont in _listPlotContainers)
            {
                if (!plotCont.AssociatedROI.Hidden)
                {
                    // A container with exactly one expanded panel gets the scaled expanded height;
                    // any other uses the fixed collapsed height.
                    int height = plotCont.NumPanelsExpanded() == 1 ? expandedHeightScaled : OrbitPlotContainer.PanelHeightCollapsed;
                    plotCont.Size = new Size(width, height);
                    plotCont.Location = new Point(0, y);
                    this.panelPlots.Controls.Add(plotCont);

                    // Only visible plots move y down, so they stack without gaps.
                    y += height;
                }
            }

            this.ResumeLayout(true);
        }

        public List<PlotImageInfo> GetAllPlots(BasePlot plotOfInterest)
        {
            List<PlotImageInfo> retnPlots = new();

            // Width in pixels of the ROI-colour strip drawn to the left of each returned bitmap.
            int clrOfsW = 25;

            for (int curROI = 0; curROI < _listPlotContainers.Count; curROI++)
            {
                OrbitPlotContainer cont = _listPlotContainers[curROI] as OrbitPlotContainer;
                // The brush takes the container's ROI colour, so each image can be matched to its
                // ROI.
                SolidBrush pen = new(cont.RoiColor);
                PlotImageInfo img = cont.GetPlotBitmap(plotOfInterest);

                if (img != null)
                {
                    Bitmap origBmp = img.PlotBitmap;
                    // The new bitmap is clrOfsW pixels wider: the colour strip fills x 0..24 and
                    // the plot is drawn from x 25, so a 600×400 plot becomes 625×400.
                    Bitmap bmp = new(origBmp.Width + clrOfsW, origBmp.Height);
                    Rectangle rect = new(0, 0, clrOfsW, origBmp.Height);
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.FillRectangle(pen, rect);
                        g.DrawImage(origBmp, clrOfsW, 0);
                    }

                    // The returned info holds the widened bitmap in place of the original.
                    img.PlotBitmap = bmp;

                    retnPlots.Add(img);
                }

            }

            return retnPlots;
        }

        /// <summary>
        /// Passes a spectrum limit change on to every container, in list order.
        /// </summary>
        public void HandleSpectrumLimitChange()
        {
            foreach (BasePlotContainer pltCont in _listPlotContainers)
            {
                ((OrbitPlotContainer)pltCont).HandleSpectrumLimitChange();
            }
        }
    }
}
