/*
 * Hosts a vertical stack of transient path plot containers: one for each visible ROI that has path
 * plotting enabled, and one for each hierarchy transient path. SetupPlots reconciles both
 * container lists against the incoming ROIs and hierarchy items, reusing matches and creating the
 * rest, then rebuilds the panel through BasePlotCtrl_Resize with _updatePlots raised. SetData
 * pushes waveforms and error counts into matching containers and finishes with UpdateScaling,
 * which each container also receives as a callback. UpdateScaling gathers every plot's local
 * limits, brings them to one unit, lets the newest user limit override them, and applies one
 * shared scale only under autoscale with no failed plot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Calculations;
using System.Linq;

namespace QUAVIREX.Shared.Controls
{
    public class PathPlotCtrl : BasePlotCtrl, IPlotTypeContainer
    {
        /// <summary>
        /// Plot manager used by SetupPlots to remove, re-add and create hierarchy ROIs, and handed
        /// to each new container.
        /// </summary>
        private IPlotManager _pltMgr;
        /// <summary>
        /// Delegate container stored only so SetupPlots can pass it to every container it creates.
        /// </summary>
        private PlotDelegateContainer _pdc = null;
        /// <summary>
        /// Horizontal pixels kept free beside the plots when the resize handler computes plot
        /// width.
        /// </summary>
        protected int _colorBarOffset = 35;

        /// <summary>
        /// Keeps the plot manager and delegate container for later container creation; the
        /// remaining dependencies go to the base control.
        /// </summary>
        public PathPlotCtrl(LorraRex.QUAVIREX_log logger, IPlotManager pltMgr, ImageProvider imageProvider, SetupOptionsRequestedDelegate sord, PlotDelegateContainer pdc, SaveCompositePlotImageDelegate scpid, SynchronizeExportSpanDelegate sesd, SynchronizeAmplificationSpanDelegate sasd, LocatePlotDelegate lpd, enFreqUnits defFreqUnits) : base(logger, imageProvider, sord, scpid, lpd, defFreqUnits)
            {
                _pltMgr = pltMgr;
                _pdc = pdc;
                this.Text = "Transient Path Plots";
            }
        
        /// <summary>
        /// Each ROI is matched to its container; ROIs without one are skipped. The color always
        /// refreshes, but data is re-sent only when forced, not yet displayed, or the ROI needs
        /// calculation or is volatile.
        /// </summary>
        public void SetData(List<Roi> listROIs, double framerate, double rpm, bool force = false) //Force refresh no matter what.  We do not save this data -- which has been
        {   //causing SetData to skip a forced refresh.
            foreach (Roi activeROI in listROIs)
            { //if color is the same & not calculated yet, skip it
                PathPlotContainer plotContainer = FindPlot(activeROI) as PathPlotContainer;
                if (plotContainer != null)
                {
                    plotContainer.RefreshColor();
                    // A volatile ROI therefore refreshes on every call, even when force is false.
                    if (force || !plotContainer.DataDisplayed || activeROI.CalculationNeeded || activeROI.Volatile)
                    {
                        float[] xdata = null;
                        float[] ydata = null;
                        int startIndex = 0;
                        int numErrors = 0;
                        double errorPercent = 0.0f;

                        // Waveforms are read only from a settled ROI; a volatile or uncalculated
                        // ROI reaches SetDataXY with null x and y arrays.
                        if (!activeROI.Volatile && !activeROI.CalculationNeeded) {
                            activeROI.CalculationContainer.GetTransientWaveforms(out var dummy1, out var dummy2, out xdata, out ydata);
                        }
                        
                        //get errors
                        if (activeROI.CalculationContainer != null)
                        {
                            // Error count and percentage stay 0 when the ROI has no calculation
                            // container.
                            activeROI.CalculationContainer.GetErrorCount(out numErrors, out errorPercent);

                            // The active segment's path start index sets where plotting begins;
                            // without a segment it stays 0.
                            TransPathSegment activeSegment = activeROI.CalculationContainer.TransPathActiveSegment;
                            if (activeSegment != null)
                                startIndex = activeSegment.PathStartIdx;
                        }

                        // The container clears its existing plot only when the ROI is
                        // Uncalculated; other states pass clear as false.
                        bool clear = activeROI.CalculationState == ROICalcState.Uncalculated;
                        plotContainer.SetDataXY(clear, xdata, ydata, startIndex, framerate, numErrors, errorPercent);
                    }
                }
            }
            
            // Rescaling runs once after all containers are updated, so the shared limits reflect
            // every new data set together.
            UpdateScaling();
        }

        /// <summary>
        /// Exporting forces each plot expanded and hides empty overlay panes; leaving export mode
        /// re-shows overlay traces. Only the ROI container list is touched, not the hierarchy list.
        /// </summary>
        public void PrepareExport(bool exporting)
        {
            foreach (PathPlotContainer activeContainer in _listPlotContainers)
            {
                activeContainer.Plot.ForceExpand(exporting);
                activeContainer.Plot.Plot.HideEmptyOverlayPanes = exporting;
                if(!exporting)
                {
                    activeContainer.Plot.HideOverlayTraces(false, true);
                }
            }
        }

        /// <summary>
        /// Returns null when the ROI has no container; otherwise the container chooses which of its
        /// plots matches the ROI.
        /// </summary>
        public BasePlot LocatePlot(Roi roi)
        {
            PathPlotContainer container = (PathPlotContainer)FindPlot(roi);
            if (container != null)
                return container.LocatePlot(roi);
            return null;
        }

        // Helps to remove ROI overlays when an ROI gets deleted
        protected override void RemoveRoiOverlays(List<Roi> roiList)
        {
            // Walks only the ROI container list and asks each plot to drop overlays for the
            // removed ROIs.
            foreach (BasePlotContainer container in _listPlotContainers)
            {
                ((PathPlotContainer)container).Plot.RemoveRoiOverlays(roiList);
            }
        }

        /// <summary>
        /// Runs in two passes, hierarchy items first and ROIs second. Each pass builds a new list
        /// of kept and created containers, then replaces the field, so any container whose item is
        /// absent from the input is dropped. The layout is rebuilt at the end.
        /// </summary>
        public void SetupPlots(List<Roi> listROIs, List<Hierarchy.TransientPath> hierarchyTransPath, bool autoscale, bool showLegend, bool limitSpec) //needs to accept a list of BOTH types, never would be both at the same time though
        {
            List<BasePlotContainer_Hierarchy> updatedListPlotContainersHier = new List<BasePlotContainer_Hierarchy>();
            List<BasePlotContainer> updatedListPlotContainers = new List<BasePlotContainer>();

            //remove any and all existing hierarchy ROIs - we will be re-generating a new list below to hopefully simplify.
            foreach (Roi hrdROI in _listHierarchyROIs)
            {
                // Every hierarchy ROI is unregistered first. The pass below re-registers only
                // those whose item is still present, so stale ones stay removed.
                _pltMgr.RemoveHierarchyROI(hrdROI);
            }
            _listHierarchyROIs.Clear();

            foreach (Hierarchy.TransientPath hierarchy in hierarchyTransPath)
            {
                bool found = false;

                foreach (BasePlotContainer_Hierarchy container in _listPlotContainers_Hierarchy)
                {
                    // A matching container is refreshed and kept, and its existing ROI is
                    // registered again with the plot manager and the local list.
                    if (hierarchy.Equals(container.AssociatedIItem))
                    {
                        container.UpdateInfo();
                        //restore to hierarchyROIs list
                        _pltMgr.AddHierarchyROI(container.AssociatedROI);
                        _listHierarchyROIs.Add(container.AssociatedROI);
                        updatedListPlotContainersHier.Add(container);
                        found = true;
                    }
                }

                if (!found)
                {
                    //trans path doesn't exist - add it
                    Roi nROI = _pltMgr.AddHierarchyROI(hierarchy);
                    _listHierarchyROIs.Add(nROI);
                    PathPlotContainer_Hierarchy ppC = new PathPlotContainer_Hierarchy(_pltMgr, nROI, hierarchy, _imageProvider, _ppscd, _sord, UpdateScaling, _pdc, _scpid, _lpd, _defFreqUnits, showLegend);
                    updatedListPlotContainersHier.Add(ppC);
                }
            }
            _listPlotContainers_Hierarchy = updatedListPlotContainersHier; //set it back, since we've determined which ones are stale and added any new ones.

            //Lets repeat this whole thing for the normal collection too its would be more typesafe to do this individually, but this way the methods can generalize type

            foreach (Roi roi in listROIs)
            {
                // Hidden ROIs, and ROIs with ShowPathPlot off, get no container, so any existing
                // one for them falls out of the list below.
                if (roi.ShowPathPlot && !roi.Hidden)
                {
                    bool found = false;
                    foreach (BasePlotContainer container in _listPlotContainers)
                    {
                        if (container.AssociatedROI.Equals(roi))
                        {
                            updatedListPlotContainers.Add(container);
                            found = true;
                        }
                    }

                    if (!found)
                    {
                        //ROI doesn't exist - add it
                        PathPlotContainer ppC = new PathPlotContainer(_pltMgr, roi, _imageProvider, _ppscd, _sord, UpdateScaling, _pdc, _scpid, _lpd, _defFreqUnits, showLegend);
                        // The sync handler is attached only when a container is created; reused
                        // containers keep the subscription from their creation, so each subscribes
                        // once.
                        ppC.PointSyncRequest += plotPointSyncRequest;
                        updatedListPlotContainers.Add(ppC);
                    }
                }
            }
            _listPlotContainers = updatedListPlotContainers; //set it back, since we've determined which ones are stale and added any new ones.

            // Stays true, so every ROI container shows its color bar.
            bool power = true;

            for (int i = 0; i < _listPlotContainers.Count; i++)
            {
                PathPlotContainer activeContainer = _listPlotContainers[i] as PathPlotContainer;

                // Stale curves are cleared for ROIs that still need calculation, so old data is
                // not shown until SetData supplies new results.
                if (activeContainer.AssociatedROI.CalculationNeeded)
                {
                    activeContainer.ClearDataXY();
                }
                activeContainer.ShowColorBar(power);
            }

            foreach (PathPlotContainer activeContainer in _listPlotContainers)
            {
                activeContainer.Plot.UpdatePathOptions(limitSpec);
            }

            // _updatePlots is raised only for this resize call, so the handler clears and re-adds
            // the panel's controls. Ordinary resizes only reposition the existing ones.
            _autoscale = autoscale;
            _updatePlots = true;
            BasePlotCtrl_Resize(null, null);
            _updatePlots = false;        
        }

        /// <summary>
        /// Forwards a container's point-sync request to the control's own notification and drops
        /// the sender.
        /// </summary>
        private void plotPointSyncRequest(object sender, int? ptIdx, float? value)
        {
            // sender is actually BasePlot object
            NotifyPointSyncRequest(ptIdx, value);
        }

        /// <summary>
        /// Applies the accumulate flag to plots in both container lists.
        /// </summary>
        public override void AccumulateDetails(bool accum)
        {
            foreach (PathPlotContainer ppc in _listPlotContainers)
            {
                ppc.Plot.AccumulateDetails(accum);
            }

            foreach (PathPlotContainer_Hierarchy ppc_h in _listPlotContainers_Hierarchy)
            {
                ppc_h.Plot.AccumulateDetails(accum);
            }
        }

        /// <summary>
        /// Pushes the limit-spec option to plots in both lists, without rebuilding them as
        /// SetupPlots does.
        /// </summary>
        public void UpdatePathOptions(bool limitSpec)
        {
            foreach (PathPlotContainer ppc in _listPlotContainers)
            {
                ppc.Plot.UpdatePathOptions(limitSpec);
            }
            foreach (PathPlotContainer_Hierarchy ppc_h in _listPlotContainers_Hierarchy)
            {
                ppc_h.Plot.UpdatePathOptions(limitSpec);
            }
        }

        /// <summary>
        /// The stored default reaches containers created later by SetupPlots; only existing ROI
        /// containers are updated here.
        /// </summary>
        public override void SetDefFreqUnits(enFreqUnits freqUnits)
        {
            _defFreqUnits = freqUnits;
            foreach (PathPlotContainer activeContainer in _listPlotContainers)
            {
                activeContainer.SetDefFreqUnits(freqUnits);
            }
        }

        /// <summary>
        /// The base control handles the speed first, then each ROI container receives it.
        /// </summary>
        public override void SpeedChangeHandler(double speed)
        {
            base.SpeedChangeHandler(speed);
            foreach (PathPlotContainer activeContainer in _listPlotContainers)
            {
                activeContainer.SpeedChangeHandler(speed);
            }
        }
        
        /// <summary>
        /// Legend visibility goes to both container lists.
        /// </summary>
        public override void SetShowLegend(bool enable)
        {
            foreach (PathPlotContainer plotContainer in _listPlotContainers)
            {
                plotContainer.SetShowLegend(enable);
            }
            foreach (PathPlotContainer_Hierarchy plotContainer in _listPlotContainers_Hierarchy)
            {
                plotContainer.SetShowLegend(enable);
            }
        }

        /// <summary>
        /// Each plot contributes two pairs, an amplitude min/max and an x min/max, each with its
        /// own unit. A false return from any plot clears noErrors, which later sends every plot
        /// back to its local limits. A plot with null x limits or a null x unit throws
        /// ArgumentException.
        /// </summary>
        public override void UpdateScaling()
        {
            bool noErrors = true;

            double minScale = double.MaxValue;
            double maxScale = double.MinValue;
            AmpDisplayUnit curUnit = AmpDisplayUnit.dB;
            List<AmpDisplayUnit> ampListAu = new List<AmpDisplayUnit>();

            List<double> amp_xValues = new List<double>();
            List<double> amp_yValues = new List<double>();

            List<double[]> values_list = new List<double[]>();

            //all of the local magnitude extrema will be taken into account here
            foreach (PathPlotContainer ppc in _listPlotContainers)
            {
                // A failed plot stops the scan of its own list only; the hierarchy loop below
                // still runs.
                if (!ppc.Plot.GetLimits_Local(out double limitMin, out double limitMax, out AmpDisplayUnit min_au, out object limitXMin, out object limitXMax, out AmpDisplayUnit? max_au))
                {
                    noErrors = false;
                    break;
                }

                if (limitXMin == null || limitXMax == null || max_au == null)
                {
                    throw new ArgumentException("PathPlot has null x value limits");
                }

                // Pairs are kept only when both units are known and equal, so a plot whose two
                // units differ adds nothing to the shared scale.
                if (min_au != AmpDisplayUnit.Unknown && max_au != AmpDisplayUnit.Unknown && min_au == max_au)
                {
                    amp_xValues.Add(limitMin);
                    amp_yValues.Add(limitMax);
                    ampListAu.Add(min_au);
                    values_list.Add(new double[] { limitMin, limitMax });

                    amp_xValues.Add((double)limitXMin);
                    amp_yValues.Add((double)limitXMax);
                    ampListAu.Add(max_au.Value);
                    values_list.Add(new double[] { (double)limitXMin, (double)limitXMax });
                }
            }

            foreach(PathPlotContainer_Hierarchy ppc in _listPlotContainers_Hierarchy)
            {
                if (!ppc.Plot.GetLimits_Local(out double limitMin, out double limitMax, out AmpDisplayUnit min_au, out object limitXMin, out object limitXMax, out AmpDisplayUnit? max_au))
                {
                    noErrors = false;
                    break;
                }

                if (limitXMin == null || limitXMax == null || max_au == null)
                {
                    throw new ArgumentException("PathPlot has null x value limits");
                }

                if (min_au != AmpDisplayUnit.Unknown && max_au != AmpDisplayUnit.Unknown && min_au == max_au)
                {
                    amp_xValues.Add(limitMin);
                    amp_yValues.Add(limitMax);
                    ampListAu.Add(min_au);
                    values_list.Add(new double[] { limitMin, limitMax });

                    amp_xValues.Add((double)limitXMin);
                    amp_yValues.Add((double)limitXMax);
                    ampListAu.Add(max_au.Value);
                    values_list.Add(new double[] { (double)limitXMin, (double)limitXMax });
                }
            }

            // With no usable pairs, the method returns and no plot's limits are changed, not even
            // a switch to local limits.
            if (ampListAu.Count <= 0)
                return;

            // With mixed units, NormalizeUnits picks the common unit. The lists are rebuilt from
            // values_list after the call, so converted values must come back through those same
            // arrays.
            if (ampListAu.All(au => au == ampListAu[0]))
            {
                //all units are same
                curUnit = ampListAu[0];
            }
            else
            {
                //need to normalize to one unit
                curUnit = Helpers.NormalizeUnits(ampListAu, values_list);

                amp_xValues.Clear();
                amp_yValues.Clear();

                foreach (var values in values_list)
                {
                    amp_xValues.Add(values[0]);
                    amp_yValues.Add(values[1]);
                }
            }

            // Sorting leaves the smallest minimum first and the largest maximum last. Pairs
            // [-40,-10] and [-60,-20] give a scale of -60 to -10.
            amp_xValues.Sort();
            minScale = amp_xValues[0];
            amp_yValues.Sort();
            maxScale = amp_yValues[amp_yValues.Count - 1];

            //NOW WE DO USER LIMITS

            //define some variables used in the logic in the for loops

            DateTime? userLimitsMaxTime = null;
            double? userLimitsMinX = null;
            double? userLimitsMaxX = null;
            AmpDisplayUnit userLimitsMaxAU = AmpDisplayUnit.dB;

            // User limits are not merged. The single newest timestamp across all plots wins,
            // whether it is a min or a max entry. A min entry supplies ulMinX/ulMaxX, and a max
            // entry supplies the object values cast to double. If plot A's min entry is at t=5 and
            // plot B's max entry is at t=8, only B's values are used.
            foreach (PathPlotContainer ppc in _listPlotContainers)
            {
                ppc.Plot.GetUserLimits_Local(out double? ulMinX, out double? ulMaxX, out DateTime? ulMinT, out AmpDisplayUnit ulMinAU, out object ulMinXValue, out object ulMaxXValue, out DateTime? ulMaxT, out AmpDisplayUnit? ulMaxAU);

                if (ulMinT != null && (userLimitsMaxTime == null || ulMinT.Value > userLimitsMaxTime.Value))
                {
                    userLimitsMaxTime = ulMinT.Value;
                    userLimitsMaxAU = ulMinAU;
                    userLimitsMinX = ulMinX;
                    userLimitsMaxX = ulMaxX;
                }
                // The max entry is checked after the min entry, so it replaces the min entry's
                // values when its time is later.
                if (ulMaxT != null && (userLimitsMaxTime == null || ulMaxT.Value > userLimitsMaxTime.Value))
                {
                    userLimitsMaxTime = ulMaxT.Value;
                    userLimitsMaxAU = ulMaxAU.Value;

                    //We can cast directly here to a double, because in the calculation for the user time to show it hooks in here to hand back the value, which must be double
                    userLimitsMinX = (double?)ulMinXValue;
                    userLimitsMaxX = (double?)ulMaxXValue;
                }
            }

            // Same rule for hierarchy plots; a later entry here overrides any ROI plot entry found
            // above.
            foreach (PathPlotContainer_Hierarchy ppc in _listPlotContainers_Hierarchy)
            {
                ppc.Plot.GetUserLimits_Local(out double? ulMinX, out double? ulMaxX, out DateTime? ulMinT, out AmpDisplayUnit ulMinAU, out object ulMinXValue, out object ulMaxXValue, out DateTime? ulMaxT, out AmpDisplayUnit? ulMaxAU);

                if (ulMinT != null && (userLimitsMaxTime == null || ulMinT.Value > userLimitsMaxTime.Value))
                {
                    userLimitsMaxTime = ulMinT.Value;
                    userLimitsMaxAU = ulMinAU;
                    userLimitsMinX = ulMinX;
                    userLimitsMaxX = ulMaxX;
                }
                if (ulMaxT != null && (userLimitsMaxTime == null || ulMaxT.Value > userLimitsMaxTime.Value))
                {
                    userLimitsMaxTime = ulMaxT.Value;
                    userLimitsMaxAU = ulMaxAU.Value;

                    //We can cast directly here to a double, because in the calculation for the user time to show it hooks in here to hand back the value, which must be double
                    userLimitsMinX = (double?)ulMinXValue;
                    userLimitsMaxX = (double?)ulMaxXValue;
                }
            }

            // When any user limit exists, the scale unit switches to its unit. A side the user
            // limit does not supply keeps its data-derived bound.
            if (userLimitsMaxTime != null)
            {
                curUnit = userLimitsMaxAU;

                if (userLimitsMaxX != null)
                {
                    maxScale = Helpers.ConvertValue(userLimitsMaxAU, userLimitsMaxX.Value, curUnit);
                }

                if (userLimitsMinX != null)
                {
                    minScale = Helpers.ConvertValue(userLimitsMaxAU, userLimitsMinX.Value, curUnit);
                }
            }

            // Under autoscale with no failed plot, every plot gets the same min, max and unit for
            // both limit pairs. Otherwise each plot falls back to its own local limits.
            foreach (PathPlotContainer activeContainer in _listPlotContainers)
            {
                if (_autoscale && noErrors)
                {
                    activeContainer.Plot.SetLimits_Extern(this, minScale, maxScale, curUnit, minScale, maxScale, curUnit);
                }
                else
                {
                    activeContainer.Plot.UseLocalLimits();
                }
            }

            foreach(PathPlotContainer_Hierarchy activeContainer in _listPlotContainers_Hierarchy)
            {
                if(_autoscale && noErrors)
                {
                    activeContainer.Plot.SetLimits_Extern(this, minScale, maxScale, curUnit, minScale, maxScale, curUnit);
                }
                else
                {
                    activeContainer.Plot.UseLocalLimits();
                }
            }
        }

        /// <summary>
        /// Clears the given user-limit axes on plots in both lists.
        /// </summary>
        public void ClearUserLimits(UserLimitAxes axes)
        {
            foreach (PathPlotContainer activeContainer in _listPlotContainers)
            {
                activeContainer.Plot.ClearUserLimits(axes);
            }

            foreach (PathPlotContainer_Hierarchy activeContainer in _listPlotContainers_Hierarchy)
            {
                activeContainer.Plot.ClearUserLimits(axes);
            }
        }
        

        /// <summary>
        /// The base handler runs first, and autohide may reset the panel before plots are laid out.
        /// With no containers in either list, the panel is hidden and the draw-ROI label is shown
        /// instead.
        /// </summary>
        protected override void BasePlotCtrl_Resize(object sender, EventArgs e)
        {
            base.BasePlotCtrl_Resize(sender, e);
            if (_autohide)
                ResetPanelPlots();

            if (_listPlotContainers.Count <= 0 && _listPlotContainers_Hierarchy.Count <= 0)
            {
                // Children are removed only during a SetupPlots rebuild; a plain resize leaves
                // them in place.
                if (_updatePlots)
                    panelPlots.Controls.Clear();
                panelPlots.Visible = false;

                labelDrawROI.Visible = true;
                labelDrawROI.BringToFront();

                return;
            }
            else
            {
                panelPlots.Visible = true;
                panelPlots.BringToFront();

                labelDrawROI.Visible = false;
            }

            // Layout is suspended while sizes and positions change, so the panel lays out once at
            // ResumeLayout.
            this.SuspendLayout();

            if (_updatePlots)
                panelPlots.Controls.Clear();

            // The width starts at the fixed panel width and grows only when the client area
            // exceeds it plus the color bar offset. It is then capped so the expanded height fits
            // the client height, keeping the aspect ratio. If PanelWidth were 400 and
            // PanelHeightExpanded 300, a 1000x600 client would give 965, then the cap 600*400/300
            // = 800, a scale of 2.0 and an expanded height of 600.
            int targetWidth = PathPlotContainer.PanelWidth;
            float plotScaleFactorWidth = 1.0f;
            if (this.ClientSize.Width > targetWidth + _colorBarOffset)
            {
                targetWidth = this.ClientSize.Width - _colorBarOffset;
                if (targetWidth > this.ClientSize.Height * PathPlotContainer.PanelWidth / PathPlotContainer.PanelHeightExpanded)
                {
                    // Integer arithmetic truncates this cap to whole pixels before the scale
                    // factor is computed.
                    targetWidth = this.ClientSize.Height * PathPlotContainer.PanelWidth / PathPlotContainer.PanelHeightExpanded;
                }
                plotScaleFactorWidth = (float)targetWidth / (float)(PathPlotContainer.PanelWidth);
            }
            int targetHeightExpanded = (int)Math.Round(PathPlotContainer.PanelHeightExpanded * plotScaleFactorWidth);

            int vPos = 0;

            // Hierarchy containers are stacked first and ROI containers below them, each starting
            // at the running vPos. Only visible ROIs in Transient_Path mode are placed.
            foreach (BasePlotContainer_Hierarchy activeContainer in _listPlotContainers_Hierarchy)
            {
                if (!activeContainer.AssociatedROI.Hidden && activeContainer.AssociatedROI.CalculationMode == enROICalculationMode.Transient_Path)
                {
                    // A container with exactly one expanded panel gets the scaled expanded height;
                    // any other count gets the fixed collapsed height, which is not scaled.
                    int targetHeight = activeContainer.NumPanelsExpanded() == 1 ? targetHeightExpanded : PathPlotContainer.PanelHeightCollapsed;
                    activeContainer.Size = new Size(targetWidth, targetHeight);
                    activeContainer.Location = new Point(0, vPos);
                    if (_updatePlots)
                        panelPlots.Controls.Add(activeContainer);
                    vPos += targetHeight;
                }
            }

            foreach (BasePlotContainer activeContainer in _listPlotContainers)
            {
                if (!activeContainer.AssociatedROI.Hidden && activeContainer.AssociatedROI.CalculationMode == enROICalculationMode.Transient_Path)
                {
                    // Same sizing rule as the hierarchy containers, continuing from where they
                    // ended.
                    int targetHeight = activeContainer.NumPanelsExpanded() == 1 ? targetHeightExpanded : PathPlotContainer.PanelHeightCollapsed;
                    activeContainer.Size = new Size(targetWidth, targetHeight);
                    activeContainer.Location = new Point(0, vPos);
                    if (_updatePlots)
                        panelPlots.Controls.Add(activeContainer);
                    vPos += targetHeight;
                }
            }

            this.ResumeLayout(true);
        }

        /// <summary>
        /// Collects images from ROI containers first, then hierarchy containers, and skips
        /// containers that return no image for the requested plot.
        /// </summary>
        public List<PlotImageInfo> GetAllPlots(BasePlot plotOfInterest)
        {
            List<PlotImageInfo> list = new List<PlotImageInfo>();
            for (int i = 0; i < _listPlotContainers.Count; i++)
            {
                PathPlotContainer plotContainer = (_listPlotContainers[i] as PathPlotContainer);
                PlotImageInfo newImage = plotContainer.GetPlotBitmap(plotOfInterest);
                if(newImage != null)
                    list.Add(newImage);
            }
            for (int i = 0; i < _listPlotContainers_Hierarchy.Count; i++)
            {
                PathPlotContainer_Hierarchy plotContainer_hierarchy = (_listPlotContainers_Hierarchy[i] as PathPlotContainer_Hierarchy);
                PlotImageInfo newImage = plotContainer_hierarchy.GetPlotBitmap(plotOfInterest);
                if (newImage != null)
                    list.Add(newImage);
            }
            return list;
        }

        /// <summary>
        /// Only ROI containers receive the spectrum limit change; hierarchy containers are not
        /// notified.
        /// </summary>
        public void HandleSpectrumLimitChange()
        {
            foreach (PathPlotContainer activeContainer in _listPlotContainers)
            {
                activeContainer.HandleSpectrumLimitChange();
            }
        }

        /// <summary>
        /// Concatenates each container's export data, ROI containers first and hierarchy containers
        /// after, in list order.
        /// </summary>
        public List<ExportContainer_Base> GetTransPathDataForExport(BasePlot context, enExportDataRequestType exportDataRequestType)
        {
            List<ExportContainer_Base> retList = new List<ExportContainer_Base>();
            foreach (PathPlotContainer ppc in _listPlotContainers)
            {
                retList.AddRange(ppc.GetTransPathDataForExport(context, exportDataRequestType));
            }

            foreach (PathPlotContainer_Hierarchy ppc_h in _listPlotContainers_Hierarchy)
            {
                retList.AddRange(ppc_h.GetTransPathDataForExport(context, exportDataRequestType));
            }
            return retList;
        }
    }
}
