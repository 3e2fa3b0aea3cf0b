/*
 * Hosts one orbit plot container per ROI that has orbit display turned on and is not hidden,
 * stacked vertically in panelPlots. SetupPlots rebuilds the container list, reusing containers
 * whose ROI matches, applies colour-bar and orbit options, and lays the containers out through
 * BasePlotCtrl_Resize. SetData pushes fresh XY data into the containers whose ROIs need it and
 * then calls UpdateScaling. UpdateScaling merges every plot's local range and the newest user axis
 * limit into one shared range, or falls back to each plot's own limits. Most other public methods
 * pass one setting on to every container in _listPlotContainers, the state all of them share.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using DevExpress.XtraPrinting;

using ScottPlot;



namespace QUAVIREX.Shared.Controls
{
    public class OrbitPlotCtrl : BasePlotCtrl, IPlotTypeContainer
    {
        /// <summary>
        /// Pixels held back from the client width in BasePlotCtrl_Resize before the plot width is
        /// worked out; it also raises the client width at which scaling starts.
        /// </summary>
        protected int _colorBarOffset = 35;

        /// <summary>
        /// Kept only to be handed to each new OrbitPlotContainer created in SetupPlots, together
        /// with _pltMgr.
        /// </summary>
        private ExportOrbitDelegate  _eod;
        private IPlotManager         _pltMgr;


        // ================================================================================================================
        // CTORS
        // ----------------------------------------------------------------------------------------------------------------

        public OrbitPlotCtrl(LorraRex.QUAVIREX_log logger, IPlotManager pltMgr,
                             ImageProvider imageProvider, SetupOptionsRequestedDelegate sord,
                             ExportOrbitDelegate eod,
                             SaveCompositePlotImageDelegate scpid, LocatePlotDelegate lpd, QUAVIREX.Common.enFreqUnits defFreqUnits)
          : base(logger, imageProvider, sord, scpid, lpd, defFreqUnits)
        {
            _pltMgr = pltMgr;
            _eod = eod;
            this.Text = "Orbit Plots";
        }


        // ================================================================================================================
        // PUBLIC MEMBERS
        // ----------------------------------------------------------------------------------------------------------------

        public void SetData(List<Roi> listROIs, double framerate, bool force = false)
        {
            // Each ROI is matched to its container through FindPlot, and ROIs with no orbit
            // container are skipped silently, so a new ROI shows data only once SetupPlots has
            // created its container.
            foreach (Roi roi in listROIs)
            {
                OrbitPlotContainer poc = FindPlot(roi) as OrbitPlotContainer;
                if (poc != null)
                {
                    // The colour is refreshed on every call, even when the plotted data is left as
                    // it is.
                    poc.RefreshColor();

                    // Data is re-sent only when forced, when the container has never shown data,
                    // when the ROI's calculation is stale, or when the ROI is volatile; otherwise
                    // the plot keeps what it already displays.
                    if (force || !poc.DataDisplayed || roi.CalculationNeeded || roi.Volatile)
                    {
                        float[] revs = null;
                        float[] spec = null;

                        // Only data calculated after the data is uploaded will be plotted
                        if (!roi.Volatile && !roi.CalculationNeeded)
                        {
                            float[] rpm;
                            roi.CalculationContainer.GetWaveforms(out revs, out spec, out rpm);
                        }

                        // Another reason to show data is that the calculation is now invalid
                        // and the user needs to be able to see what data was skipped

                        int startRow = 0;
                        int numErrors = 0;
                        double errorRatio = 0.0;

                        // Without a calculation container the plot is given zero errors, a zero
                        // error ratio and a start row of 0.
                        if (roi.CalculationContainer != null)
                        {
                            roi.CalculationContainer.GetErrorCount(out numErrors, out errorRatio);

                            // Determine active segment (in TransPath calculation, there are two segments)
                            QUAVIREX.Calculations.TransPathSegment activePath = roi.CalculationContainer.TransPathActiveSegment;
                            if (activePath != null)
                            {
                                // For a TransPath calculation only the active segment is plotted,
                                // so drawing starts at that segment's first index instead of row
                                // 0.
                                startRow = activePath.PathStartIdx;
                            }
                        }

                        // An uncalculated ROI makes the container reset its XY data instead of
                        // keeping the previous trace.
                        bool resetXY = roi.CalculationState == ROICalcState.Uncalculated;

                        poc.SetDataXY(resetXY, startRow, framerate, numErrors, errorRatio);
                    }
                }
            }

            // Scaling is recomputed once, after all ROIs, so the shared range reflects every plot
            // updated in this call.
            UpdateScaling();
        }

        /// <summary>
        /// Called with true before an export and false afterwards: while exporting, every plot is
        /// forced expanded and empty overlay panes are hidden; on the way back, overlay traces are
        /// shown again.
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
        /// Returns null when the ROI has no orbit container; otherwise the container picks the plot
        /// that belongs to the ROI.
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

        public void SetupPlots(List<Roi> listROIs, bool autoscale, bool showLegend, bool limitRevs, float revsLimit, bool limitSpec)
        {
            // Built fresh so that containers for ROIs that are no longer listed, are hidden, or
            // have orbit display off drop out of _listPlotContainers.
            List<BasePlotContainer> listPlotContainers = new();

            // Will shortcut and use existing plot container if available,
            // otherwise a new one will be created.
            foreach (Roi roi in listROIs)
            {
                if (roi.ShowOrbit && !roi.Hidden)
                {
                    bool found = false;
                    foreach (BasePlotContainer plotCont in _listPlotContainers)
                    {
                        // Containers are matched by ROI equality, and the loop does not stop at
                        // the first match, so a duplicate entry in the old list would be carried
                        // over twice.
                        if (plotCont.AssociatedROI.Equals(roi))
                        {
                            listPlotContainers.Add(plotCont);
                            found = true;
                        }
                    }

                    if (!found)
                    {
                        // Each new container receives UpdateScaling as a callback, which ties its
                        // own limit changes back into the shared scaling.
                        OrbitPlotContainer newPlotContainer = new(_pltMgr, roi, _imageProvider, _ppscd, _sord, UpdateScaling, _eod, _scpid, _lpd, _defFreqUnits, showLegend);
                        listPlotContainers.Add(newPlotContainer);
                    }
                }
            }

            // The list is swapped before the options loop, so that loop and the resize below see
            // only current containers, in the order of listROIs.
            _listPlotContainers = listPlotContainers;

            // In this control the colour bar is shown on every plot, however many there are.
            bool showColorBar = true;
            foreach (OrbitPlotContainer orbitPltCont in _listPlotContainers)
            {
                // Stale data is cleared here so that a plot does not go on showing a trace from a
                // calculation that has to be redone.
                if (orbitPltCont.AssociatedROI.CalculationNeeded)
                    orbitPltCont.ClearDataXY();

                orbitPltCont.ShowColorBar(showColorBar);

                orbitPltCont.Plot.UpdateOrbitOptions(limitRevs, revsLimit, limitSpec);
            }

            _autoscale = autoscale;
            // _updatePlots is true only for this one resize call, so the panel's child controls
            // are cleared and re-added now; ordinary resize events only move and size them.
            _updatePlots = true;
            BasePlotCtrl_Resize(null, null);
            _updatePlots = false;
        }

        public override void AccumulateDetails(bool accum)
        {
            foreach(BasePlotContainer pltCont in _listPlotContainers)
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
        /// Computes one range for all orbit plots. In the first pass each plot reports its local
        /// min/max and units; the first plot with units sets the range, and later ones are merged
        /// through NormalizeUnits. For example, ranges -2..3 and -4..1 in the same units merge to
        /// -4..3. If any plot cannot report its limits, autoscale is dropped and every plot uses
        /// its local limits.
        /// </summary>
        public override void UpdateScaling()
        {
            bool autoscale = true;
            double minVal = double.MaxValue;
            double maxVal = double.MinValue;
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

                // A single plot that cannot report its limits ends the loop and switches off the
                // shared range for every plot.
                if (!orbitPltCont.Plot.GetLimits_Local(out localMinZ, out localMaxZ, out localUnits, out localOrientationUnits, out localOrientationDeviceUnits, out localFreqUnits))
                {
                    autoscale = false;
                    break;
                }

                // Plots that have no units yet leave the range untouched.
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
                        // The merged bounds are read back from the two arrays after the call, so
                        // any conversion it applies to them is picked up together with the
                        // returned units.
                        units = QUAVIREX.Common.Helpers.NormalizeUnits(units, min, localUnits, max);
                        minVal = (float)Math.Min(min[0], max[0]);
                        maxVal = (float)Math.Max(min[1], max[1]);
                    }
                }
            }

            // Second pass: the user limit with the latest timestamp across all plots replaces the
            // autoscaled range.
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

                ((OrbitPlotContainer)plotCont).Plot.GetUserLimits_Local(out minUserLimit, out maxUserLimit, out userLimitDateTime, out userLimitUnits, out localOrientationDeviceUnits, out localOrientationUnits, out localUserLimitDateTime, out localFreqUnits);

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
                // Both the stored autoscale setting and the result of the first pass must hold;
                // the units passed on are those of the first pass, even when a user limit set the
                // range.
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


        // ================================================================================================================
        // PROTECTED MEMBERS
        // ----------------------------------------------------------------------------------------------------------------

        protected override void BasePlotCtrl_Resize(object sender, EventArgs e)
        {
            base.BasePlotCtrl_Resize(sender, e);

            // With autohide on, the panel's plots are reset before any layout is done.
            if (_autohide)
            {
                ResetPanelPlots();
            }

            // The empty check also counts hierarchy containers; when there is nothing to show, the
            // panel is hidden and the draw-ROI hint is shown in its place.
            if (_listPlotContainers.Count <= 0 && _listPlotContainers_Hierarchy.Count <= 0)
            {
                if (_updatePlots)
                    this.panelPlots.Controls.Clear();

                this.panelPlots.Visible = false;
                this.labelDrawROI.Visible = true;
                this.labelDrawROI.BringToFront();
                return;
            }

            this.panelPlots.Visible = true;
            this.panelPlots.BringToFront();
            this.labelDrawROI.Visible = false;

            // Layout is suspended so that the size and location changes below cause a single
            // layout pass at ResumeLayout.
            this.SuspendLayout();

            if (_updatePlots)
                this.panelPlots.Controls.Clear();

            //
            // Tries to fill the available space while still maintaining
            // the expanded aspect ratio.
            //
            int width = OrbitPlotContainer.PanelWidth;
            float scale = 1.0f;
            // Scaling applies only when the client is wider than the base panel width plus the
            // offset; a narrower client keeps the base width and a scale of 1.
            if (this.ClientSize.Width > (width + _colorBarOffset))
            {
                width = this.ClientSize.Width - _colorBarOffset;

                // The width is capped at the client height times PathPlotContainer's
                // width-to-expanded-height ratio. Say the base width is 400 and the client is 835
                // wide and tall enough: the width becomes 800, the scale 2.0, and the expanded
                // height doubles.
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
                    // Only a container with exactly one expanded panel gets the scaled expanded
                    // height; every other container gets the fixed collapsed height.
                    int height = plotCont.NumPanelsExpanded() == 1 ? expandedHeightScaled : OrbitPlotContainer.PanelHeightCollapsed;
                    plotCont.Size = new Size(width, height);
                    plotCont.Location = new Point(0, y);

                    if (_updatePlots)
                        this.panelPlots.Controls.Add(plotCont);

                    // Hidden ROIs take no space, so the visible plots stack without gaps.
                    y += height;
                }
            }

            this.ResumeLayout(true);
        }

        /// <summary>
        /// Collects one bitmap per container for the given plot, in container order, leaving out
        /// containers that return null.
        /// </summary>
        public List<PlotImageInfo> GetAllPlots(BasePlot plotOfInterest)
        {
            List<PlotImageInfo> retn = new();

            for (int curROI = 0; curROI < _listPlotContainers.Count; curROI++)
            {
                OrbitPlotContainer cont = _listPlotContainers[curROI] as OrbitPlotContainer;
                PlotImageInfo img = cont.GetPlotBitmap(plotOfInterest);
                if(img != null) 
                    retn.Add(img);
            }

            return retn;
        }

        public void HandleSpectrumLimitChange()
        {
            foreach (BasePlotContainer pltCont in _listPlotContainers)
            {
                ((OrbitPlotContainer)pltCont).HandleSpectrumLimitChange();
            }
        }

        /// <summary>
        /// Joins each container's export entries in container order.
        /// </summary>
        public List<ExportContainer_Base> GetOrbitDataForExport(BasePlot context, enExportDataRequestType exportDataRequestType)
        {
            List<ExportContainer_Base> orbitDataForExports = new();

            foreach (OrbitPlotContainer plotCont in _listPlotContainers)
            {
                orbitDataForExports.AddRange(plotCont.GetOrbitDataForExport(context, exportDataRequestType));
            }

            return orbitDataForExports;
        }
    }
}
