/*
 * Lays out and drives the stacked plots of one ROI: X and Y are required, Z is optional, and every
 * Z access is guarded by a null check. On resize the panels are stacked top to bottom beside an
 * optional color bar, and the height is split among the expanded plots. Most other members pass
 * one call to each plot in X, Y, Z order, or fold per-plot state into one answer, such as whether
 * any data is shown, how many plots show data, or the minimum size. GetLimits_Overall merges each
 * plot's local limits into one amplitude range in a common unit and one axis range, then picks the
 * most recently set user limits across the plots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Class for use with XY plots (scatterplot, orbit)
    /// Container class for 2 QuavirexPlots
    /// Handles resizing of 2 QuavirexPanels
    /// </summary>
    public abstract class BasePlotXYContainer : BasePlotContainer, IPlotTypeContainer
    {
        #region Fields
        /// <summary>
        /// _plot_X and _plot_Y are dereferenced with no null check in every member below, so both
        /// must be assigned before any of those members runs.
        /// </summary>
        protected BasePlot _plot_X;
        protected BasePlot _plot_Y;
        /// <summary>
        /// Optional third plot; when null, counts, layout, forwarding and limit merging cover only
        /// X and Y.
        /// </summary>
        protected BasePlot _plot_Z;

        /// <summary>
        /// Checked separately from _plot_Z in resize: a non-null panel whose _plot_Z is null is
        /// laid out at collapsed height.
        /// </summary>
        protected Panel panelZ;

        protected bool _showPlotX = true;
        protected bool _showPlotY = true;
        #endregion

        #region Constructors

        public BasePlotXYContainer(Roi roi, ImageProvider imageProvider, PlotPanelStateChangeDelegate ppscd, SetupOptionsRequestedDelegate sord, LocatePlotDelegate lpd)
            : base(roi, imageProvider, ppscd, sord, lpd)
        {

        }

        #endregion

        #region Methods

        /// <summary>
        /// Counts plots that exist, not plots that are expanded: 2, or 3 when _plot_Z is set.
        /// </summary>
        public int NumPanels()
        {
            int ret = 2;
            if (_plot_Z != null)
                ret++;

            return ret;
        }

        #endregion

        #region Base Class Overrides

        /// <summary>
        /// True as soon as any plot reports DataDisplayed; Z is asked only when it exists.
        /// </summary>
        public override bool DataDisplayed
        {
            get
            {
                bool ret = false;
                if (_plot_X.DataDisplayed)
                    ret = true;
                if (_plot_Y.DataDisplayed)
                    ret = true;
                if (_plot_Z != null)
                    if (_plot_Z.DataDisplayed)
                        ret = true;
                return ret;
            }
        }

        /// <summary>
        /// Number of plots currently showing data, from 0 to 3.
        /// </summary>
        public override int PlotsDisplayed
        {
            get
            {
                int ret = 0;
                if (_plot_X.DataDisplayed)
                    ret += 1;
                if (_plot_Y.DataDisplayed)
                    ret += 1;
                if (_plot_Z != null)
                    if (_plot_Z.DataDisplayed)
                        ret++;
                return ret;
            }
        }

        /// <summary>
        /// Width: every panel gets ClientSize.Width, held in panelHeightTotal, less the color bar
        /// width when the bar is shown, and each panel is shifted right by that width. Height: each
        /// expanded plot gets ClientSize.Height divided by the number of expanded plots, minus the
        /// summed collapsed heights, and each collapsed plot gets PANEL_HEIGHT_COLLAPSED. Example:
        /// height 600, X and Y expanded, no Z, no color bar gives panelHeight = 600 / 2 - 0 = 300,
        /// so X sits at y 0 and Y at y 300, each 300 tall.
        /// </summary>
        protected override void BasePlotContainer_Resize(object sender, EventArgs e)
        {
            int panelHeight;
            int drawingWidth;
            int panelXWidth = 0;


            int panelHeightTotal = ClientSize.Width;
            int panelHeightTotalCollapsed = 0;
            int numPanelsExpanded = 0;

            if (_plot_X.Expanded) { numPanelsExpanded += 1; }
            else { panelHeightTotalCollapsed += PANEL_HEIGHT_COLLAPSED; }
            if (_plot_Y.Expanded) { numPanelsExpanded += 1; }
            else { panelHeightTotalCollapsed += PANEL_HEIGHT_COLLAPSED; }
            if (_plot_Z != null)
            {
                if (_plot_Z.Expanded) { numPanelsExpanded += 1; }
                else { panelHeightTotalCollapsed += PANEL_HEIGHT_COLLAPSED; }
            }

            // The guard avoids a division by zero when every plot is collapsed; in that case
            // panelHeight is read by no branch below.
            if (numPanelsExpanded > 0)
            {
                panelHeight = ClientSize.Height / numPanelsExpanded;
                panelHeight -= panelHeightTotalCollapsed;
            }
            else
            {
                panelHeight = panelHeightTotalCollapsed;
            }

            // The color bar takes the left strip at full client height; the plot panels start at
            // its right edge and lose the same amount of width.
            if (_bShowColorBar == true)
            {
                panelXWidth = panelROIColor.Width;
                panelHeightTotal -= panelROIColor.Width;
                panelROIColor.Size = new Size(panelROIColor.Width, ClientSize.Height);
            }

            // transY holds the bottom edge of the panels placed so far, so Y starts just below X
            // and Z just below Y.
            int transY = 0;
            panelX.Location = new Point(panelXWidth, 0);
            if (_plot_X.Expanded)
            {
                panelX.Size = new Size(panelHeightTotal, panelHeight);
                transY += panelHeight;
            }
            else
            {
                panelX.Size = new Size(panelHeightTotal, PANEL_HEIGHT_COLLAPSED);
                transY += PANEL_HEIGHT_COLLAPSED;
            }

            panelY.Location = new Point(panelXWidth, transY);
            if (_plot_Y.Expanded)
            {
                panelY.Size = new Size(panelHeightTotal, panelHeight);
                transY += panelHeight;
            }
            else
            {
                panelY.Size = new Size(panelHeightTotal, PANEL_HEIGHT_COLLAPSED);
                transY += PANEL_HEIGHT_COLLAPSED;
            }

            // Z is the last panel, so transY is not advanced after it.
            if (panelZ != null)
            {
                panelZ.Location = new Point(panelXWidth, transY);
                if ((_plot_Z != null) && (_plot_Z.Expanded))
                {
                    // a panel exists for Z, and a plot is associated with it, and it is expanded
                    panelZ.Size = new Size(panelHeightTotal, panelHeight);
                }
                else
                {
                    panelZ.Size = new Size(panelHeightTotal, PANEL_HEIGHT_COLLAPSED);
                }
            }
        }

        /// <summary>
        /// Clears the data of every plot, including Z when it exists.
        /// </summary>
        public override void ClearDataXY()
        {
            _plot_X.ClearData();
            _plot_Y.ClearData();
            if (_plot_Z != null)
            {
                _plot_Z.ClearData();
            }
        }

        /// <summary>
        /// Each plot removes its overlays for the ROIs in the list.
        /// </summary>
        public override void RemoveRoiOverlays(List<Roi> roiList)
        {
            _plot_X.RemoveRoiOverlays(roiList);
            _plot_Y.RemoveRoiOverlays(roiList);
            if (_plot_Z != null)
            {
                _plot_Z.RemoveRoiOverlays(roiList);
            }
        }

        /// <summary>
        /// Passes the new speed to each plot in turn.
        /// </summary>
        public override void SpeedChangeHandler(double speed)
        {
            _plot_X.HandleSpeedChange(speed);
            _plot_Y.HandleSpeedChange(speed);
            if (_plot_Z != null)
            {
                _plot_Z.HandleSpeedChange(speed);
            }
        }

        /// <summary>
        /// Minimum height adds PANEL_HEIGHT_EXPANDED for each expanded plot and
        /// PANEL_HEIGHT_COLLAPSED for each collapsed one, and the minimum width is always
        /// MIN_WIDTH. Example: X expanded, Y collapsed and no Z gives PANEL_HEIGHT_EXPANDED +
        /// PANEL_HEIGHT_COLLAPSED.
        /// </summary>
        public override void CalcMinSize()
        {
            int minHeight = 0;
            if (_plot_X.Expanded)
            {
                minHeight += PANEL_HEIGHT_EXPANDED;
            }
            else
            {
                minHeight += PANEL_HEIGHT_COLLAPSED;
            }

            if (_plot_Y.Expanded)
            {
                minHeight += PANEL_HEIGHT_EXPANDED;
            }
            else
            {
                minHeight += PANEL_HEIGHT_COLLAPSED;
            }

            if (_plot_Z != null)
            {
                if ((_plot_Z != null) && (_plot_Z.Expanded))
                {
                    minHeight += PANEL_HEIGHT_EXPANDED;
                }
                else
                {
                    minHeight += PANEL_HEIGHT_COLLAPSED;
                }
            }

            this.MinimumSize = new Size(MIN_WIDTH, minHeight);
        }

        /// <summary>
        /// Counts expanded plots, from 0 to 3; NumPanels counts existing plots instead.
        /// </summary>
        public override int NumPanelsExpanded()
        {
            int ret = 0;
            if (_plot_X.Expanded)
                ret++;
            if (_plot_Y.Expanded)
                ret++;
            if (_plot_Z != null)
                if (_plot_Z.Expanded)
                    ret++;
            return ret;
        }

        /// <summary>
        /// Returns an image only when X is expanded and plotOfInterest is either null, meaning any
        /// plot, or X itself; otherwise it returns null, so a caller naming one plot gets null from
        /// the other getters.
        /// </summary>
        public PlotImageInfo GetPlotBitmap_X(BasePlot plotOfInterest)
        {
            if (_plot_X.Expanded)
            {
                if ((plotOfInterest == null) || (plotOfInterest == _plot_X))
                {
                    return new PlotImageInfo(_plot_X, _plot_X.CopyCompositePlot(false, QuavirexPlotSetup.COMPOSITE_XY_SIZE, true, true), RoiColor, RoiName);
                }
            }

            return null;
        }

        /// <summary>
        /// Same rules as GetPlotBitmap_X, applied to the Y plot.
        /// </summary>
        public PlotImageInfo GetPlotBitmap_Y(BasePlot plotOfInterest)
        {
            if (_plot_Y.Expanded)
            {
                if ((plotOfInterest == null) || (plotOfInterest == _plot_Y))
                {
                    return new PlotImageInfo(_plot_Y, _plot_Y.CopyCompositePlot(false, QuavirexPlotSetup.COMPOSITE_XY_SIZE, true, true), RoiColor, RoiName);
                }
            }

            return null;
        }

        /// <summary>
        /// Same rules again, and also null when there is no Z plot.
        /// </summary>
        public PlotImageInfo GetPlotBitmap_Z(BasePlot plotOfInterest)
        {
            if (_plot_Z != null)
            {
                if (_plot_Z.Expanded)
                {
                    if ((plotOfInterest == null) || (plotOfInterest == _plot_Z))
                    {
                        return new PlotImageInfo(_plot_Z, _plot_Z.CopyCompositePlot(false, QuavirexPlotSetup.COMPOSITE_XY_SIZE, true, true), RoiColor, RoiName);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false if a queried plot's GetLimits_Local fails, if no amplitude unit was
        /// collected, or if the units fall in different categories. Throws if a plot reports null
        /// axis limits or an axis type that is neither double nor DateTime. On success, the ampL
        /// and xL outputs hold the widest merged ranges, and the user-limit outputs hold the most
        /// recently set values, or null where none are set.
        /// </summary>
        public virtual bool GetLimits_Overall(out double ampLMin, out double ampLMax, out QUAVIREX.Common.AmpDisplayUnit ampUnit, out double? ampUMin, out double? ampUMax, out DateTime? ampULimSet, out object xLMin, out object xLMax, out object xUMin, out object xUMax, out DateTime? xULimSet)
        {
            // MaxValue and MinValue act as starting values for any real limit to replace; when the
            // CalculationMode skips a merge below, the matching outputs come back with these
            // values.
            ampLMin = double.MaxValue;
            ampLMax = double.MinValue;
            ampUnit = new QUAVIREX.Common.AmpDisplayUnit();
            ampUMin = null;
            ampUMax = null;
            ampULimSet = null;
            xLMin = double.MaxValue;
            xLMax = double.MinValue;
            xUMin = null;
            xUMax = null;
            xULimSet = null;

            List<QUAVIREX.Common.AmpDisplayUnit> ampDisplayUnitList = new List<QUAVIREX.Common.AmpDisplayUnit>();
            List<double> lMinList = new List<double>();
            List<double> lMaxList = new List<double>();
            List<double[]> lMinMaxList = new List<double[]>();
            List<object> axisMinList = new List<object>();
            List<object> axisMaxList = new List<object>();
            QUAVIREX.Common.AmpDisplayUnit? limitsUnit = null;

            QUAVIREX.Common.AmpDisplayUnit ampDisplayUnit_X = new QUAVIREX.Common.AmpDisplayUnit();
            QUAVIREX.Common.AmpDisplayUnit ampDisplayUnit_Y = new QUAVIREX.Common.AmpDisplayUnit();

            // X is queried unless the ROI is Y-only, Y unless it is X-only, and Z whenever it
            // exists; every list is filled in that same X, Y, Z order.
            if (_associatedROI.CalculationMode != QUAVIREX.Common.enROICalculationMode.YOnly)
            {
                if (_plot_X.GetLimits_Local(out double lMin_X, out double lMax_X, out ampDisplayUnit_X, out object axisMin_X, out object axisMax_X, out limitsUnit) == false)
                {
                    return false;
                }

                lMinList.Add(lMin_X);
                lMaxList.Add(lMax_X);
                ampDisplayUnitList.Add(ampDisplayUnit_X);
                // Each min and max is also kept as a pair, so both can be read again after unit
                // normalization.
                lMinMaxList.Add(new double[] { lMin_X, lMax_X });
                if ((axisMin_X == null) || (axisMax_X == null))
                    throw (new Exception("BasePlotXY.GetLimits_Overall - _plot_X null X axis limits"));
                axisMinList.Add(axisMin_X);
                axisMaxList.Add(axisMax_X);
            }

            if (_associatedROI.CalculationMode != QUAVIREX.Common.enROICalculationMode.XOnly)
            {
                if (_plot_Y.GetLimits_Local(out double lMin_Y, out double lMax_Y, out ampDisplayUnit_Y, out object axisMin_Y, out object axisMax_Y, out limitsUnit) == false)
                {
                    return false;
                }

                lMinList.Add(lMin_Y);
                lMaxList.Add(lMax_Y);
                ampDisplayUnitList.Add(ampDisplayUnit_Y);
                lMinMaxList.Add(new double[] { lMin_Y, lMax_Y });
                if ((axisMin_Y == null) || (axisMax_Y == null))
                    throw (new Exception("BasePlotXY.GetLimits_Overall - _plot_Y null X axis limits"));
                axisMinList.Add(axisMin_Y);
                axisMaxList.Add(axisMax_Y);

            }

            if (_plot_Z != null)
            {
                if (_plot_Z.GetLimits_Local(out double lMin_Z, out double lMax_Z, out QUAVIREX.Common.AmpDisplayUnit ampDisplayUnit_Z, out object axisMin_Z, out object axisMax_Z, out limitsUnit) == false)
                {
                    return false;
                }

                lMinList.Add(lMin_Z);
                lMaxList.Add(lMax_Z);
                ampDisplayUnitList.Add(ampDisplayUnit_Z);
                lMinMaxList.Add(new double[] { lMin_Z, lMax_Z });
                if ((axisMin_Z == null) || (axisMax_Z == null))
                    throw (new Exception("BasePlotXY.GetLimits_Overall - _plot_Z null X axis limits"));
                axisMinList.Add(axisMin_Z);
                axisMaxList.Add(axisMax_Z);

            }

            // The amplitude merge runs unless the ROI is Y-only. Every collected unit must be in
            // the same category as X's unit. If all units equal X's unit, that unit is used
            // directly; otherwise NormalizeUnits picks a common unit and the min and max lists are
            // rebuilt from lMinMaxList.
            if (_associatedROI.CalculationMode != QUAVIREX.Common.enROICalculationMode.YOnly)
            {
                if (ampDisplayUnitList.Count <= 0)
                {
                    return false;
                }
                else
                {
                    if (!ampDisplayUnitList.All(au => QUAVIREX.Common.Helpers.AmpDisplayUnitCategory(au) == QUAVIREX.Common.Helpers.AmpDisplayUnitCategory(ampDisplayUnit_X)))
                    {
                        return false;
                    }

                    if (ampDisplayUnitList.All(au => au == ampDisplayUnit_X))
                    {
                        ampUnit = ampDisplayUnit_X;
                    }
                    else
                    {
                        // lMinList and lMaxList are refilled from the pair arrays after this call,
                        // so the arrays' contents once NormalizeUnits returns are what gets
                        // merged.
                        ampUnit = QUAVIREX.Common.Helpers.NormalizeUnits(ampDisplayUnitList, lMinMaxList);
                        lMinList.Clear();
                        lMaxList.Clear();
                        foreach (double[] curLMinMax in lMinMaxList)
                        {
                            lMinList.Add(curLMinMax[0]);
                            lMaxList.Add(curLMinMax[1]);
                        }
                    }

                    // Sorting ascending puts the smallest minimum first and the largest maximum
                    // last. Example: X gives [0, 5] and Y gives [-2, 3] in the same unit, so
                    // ampLMin = -2 and ampLMax = 5.
                    lMinList.Sort();
                    ampLMin = lMinList[0];
                    lMaxList.Sort();
                    ampLMax = lMaxList[lMaxList.Count - 1];
                }
            }

            // The axis merge runs unless the ROI is X-only. Every plot must report the same axis
            // type, because every entry is cast to the type of the first collected minimum.
            if (_associatedROI.CalculationMode != QUAVIREX.Common.enROICalculationMode.XOnly)
            {
                if (axisMinList[0] is double)
                {
                    xLMin = (double)axisMinList[0];
                    xLMax = (double)axisMaxList[0];
                    // The min keeps the smaller value and the max keeps the larger value across
                    // plots, giving the widest range.
                    for (int i = 1; i < axisMinList.Count; i++)
                    {
                        if ((double)axisMinList[i] < (double)xLMin)
                            xLMin = (double)axisMinList[i];
                        if ((double)axisMaxList[i] > (double)xLMax)
                            xLMax = (double)axisMaxList[i];
                    }
                }
                else if (axisMinList[0] is DateTime)
                {
                    // DateTime axes merge the same way: the earliest start and the latest end are
                    // kept.
                    xLMin = (DateTime)axisMinList[0];
                    xLMax = (DateTime)axisMaxList[0];
                    for (int i = 1; i < axisMinList.Count; i++)
                    {
                        if ((DateTime)axisMinList[i] < (DateTime)xLMin)
                            xLMin = (DateTime)axisMinList[i];
                        if ((DateTime)axisMaxList[i] > (DateTime)xLMax)
                            xLMax = (DateTime)axisMaxList[i];
                    }

                }
                else
                    throw (new Exception("BasePlotXY.GetLimits_Overall - unsupported X axis value type"));
            }

            // Amplitude and axis user limits are tracked separately; each set is taken from
            // whichever plot has the most recent set-time for it.
            DateTime? earliestULimSet = null;
            double? overallAmpUMin = null;
            double? overallAmpUMax = null;
            DateTime? latestULimSet = null;
            object overallXUMin = null;
            object overallXUMax = null;

            {
                double? curAmpUMin;
                double? curAmpUMax;
                DateTime? curAmpULimSet;
                object curXUMin;
                object curXUMax;
                DateTime? curXULimSet;
                QUAVIREX.Common.AmpDisplayUnit ampUmin_Unit;

                // Each plot's user amplitude limits are converted from that plot's own unit into
                // the merged ampUnit before they are kept.
                _plot_X.GetUserLimits_Local(out curAmpUMin, out curAmpUMax, out curAmpULimSet, out ampUmin_Unit, out curXUMin, out curXUMax, out curXULimSet, out limitsUnit);
                if (curAmpULimSet != null)
                {
                    // Because the comparison is >, earliestULimSet ends up holding the latest
                    // amplitude set-time seen, and that plot's limits win. Example: X set at time
                    // t1 and Y at a later t2, so Y's limits are kept.
                    if ((earliestULimSet == null) || (curAmpULimSet > earliestULimSet))
                    {
                        earliestULimSet = curAmpULimSet;
                        overallAmpUMin = curAmpUMin;
                        overallAmpUMax = curAmpUMax;
                        if (ampUmin_Unit != ampUnit)
                        {
                            // Each bound is converted only when present; a missing bound stays
                            // null.
                            if (curAmpUMin != null)
                            {
                                overallAmpUMin = QUAVIREX.Common.Helpers.ConvertValue(ampUmin_Unit, (double)curAmpUMin, ampUnit);
                            }
                            if (curAmpUMax != null)
                            {
                                overallAmpUMax = QUAVIREX.Common.Helpers.ConvertValue(ampUmin_Unit, (double)curAmpUMax, ampUnit);
                            }
                        }
                    }
                }
                // Axis user limits are taken without conversion from the plot with the latest axis
                // set-time.
                if (curXULimSet != null)
                {
                    if ((latestULimSet == null) || (latestULimSet < curXULimSet))
                    {
                        latestULimSet = curXULimSet;
                        overallXUMin = curXUMin;
                        overallXUMax = curXUMax;
                    }
                }

                _plot_Y.GetUserLimits_Local(out curAmpUMin, out curAmpUMax, out curAmpULimSet, out ampUmin_Unit, out curXUMin, out curXUMax, out curXULimSet, out limitsUnit);
                if (curAmpULimSet != null)
                {
                    if ((earliestULimSet == null) || (curAmpULimSet > earliestULimSet))
                    {
                        earliestULimSet = curAmpULimSet;
                        overallAmpUMin = curAmpUMin;
                        overallAmpUMax = curAmpUMax;
                        if (ampUmin_Unit != ampUnit)
                        {
                            if (curAmpUMin != null)
                            {
                                overallAmpUMin = QUAVIREX.Common.Helpers.ConvertValue(ampUmin_Unit, (double)curAmpUMin, ampUnit);
                            }
                            if (curAmpUMax != null)
                            {
                                overallAmpUMax = QUAVIREX.Common.Helpers.ConvertValue(ampUmin_Unit, (double)curAmpUMax, ampUnit);
                            }
                        }
                    }
                }
                if (curXULimSet != null)
                {
                    if ((latestULimSet == null) || (latestULimSet < curXULimSet))
                    {
                        latestULimSet = curXULimSet;
                        overallXUMin = curXUMin;
                        overallXUMax = curXUMax;
                    }
                }

                if (_plot_Z != null)
                {
                    _plot_Z.GetUserLimits_Local(out curAmpUMin, out curAmpUMax, out curAmpULimSet, out ampUmin_Unit, out curXUMin, out curXUMax, out curXULimSet, out limitsUnit);
                    if (curAmpULimSet != null)
                    {
                        if ((earliestULimSet == null) || (curAmpULimSet > earliestULimSet))
                        {
                            earliestULimSet = curAmpULimSet;
                            overallAmpUMin = curAmpUMin;
                            overallAmpUMax = curAmpUMax;
                            if (ampUmin_Unit != ampUnit)
                            {
                                if (curAmpUMin != null)
                                {
                                    overallAmpUMin = QUAVIREX.Common.Helpers.ConvertValue(ampUmin_Unit, (double)curAmpUMin, ampUnit);
                                }
                                if (curAmpUMax != null)
                                {
                                    overallAmpUMax = QUAVIREX.Common.Helpers.ConvertValue(ampUmin_Unit, (double)curAmpUMax, ampUnit);
                                }
                            }
                        }
                    }
                    if (curXULimSet != null)
                    {
                        if ((latestULimSet == null) || (latestULimSet < curXULimSet))
                        {
                            latestULimSet = curXULimSet;
                            overallXUMin = curXUMin;
                            overallXUMax = curXUMax;
                        }
                    }
                }

                // Outputs are filled only when some plot had a set-time; otherwise they keep the
                // null they got at the start of the method.
                if (earliestULimSet != null)
                {
                    ampULimSet = earliestULimSet;

                    if (overallAmpUMin != null)
                    {
                        ampUMin = (double)overallAmpUMin;
                    }
                    if (overallAmpUMax != null)
                    {
                        ampUMax = (double)overallAmpUMax;
                    }
                }

                if (latestULimSet != null)
                {
                    xULimSet = latestULimSet;

                    if (overallXUMin != null)
                    {
                        xUMin = overallXUMin;
                    }
                    if (overallXUMax != null)
                    {
                        xUMax = overallXUMax;
                    }
                }

                // Returns true even when no plot has user limits; null user outputs then mean none
                // are set.
                return true;
            }

        }

        /// <summary>
        /// Every plot gets the same external limits, with pltTypCntr passed through to each one.
        /// </summary>
        public virtual void SetLimits_Extern(object pltTypCntr, double ampMin, double ampMax, QUAVIREX.Common.AmpDisplayUnit ampUnit, double xMin, double xMax)
        {
            _plot_X.SetLimits_Extern(pltTypCntr, ampMin, ampMax, ampUnit, xMin, xMax);
            _plot_Y.SetLimits_Extern(pltTypCntr, ampMin, ampMax, ampUnit, xMin, xMax);
            if (_plot_Z != null)
            {
                _plot_Z.SetLimits_Extern(pltTypCntr, ampMin, ampMax, ampUnit, xMin, xMax);
            }
        }

        /// <summary>
        /// Clears the user limits on the given axes for every plot.
        /// </summary>
        public void ClearUserLimits(UserLimitAxes axes)
        {
            _plot_X.ClearUserLimits(axes);
            _plot_Y.ClearUserLimits(axes);
            if (_plot_Z != null)
            {
                _plot_Z.ClearUserLimits(axes);
            }
        }

        /// <summary>
        /// Switches every plot to external limits; UseLocalLimits below switches them all back.
        /// </summary>
        public virtual void UseExternalLimits()
        {
            _plot_X.UseExternalLimits();
            _plot_Y.UseExternalLimits();
            if (_plot_Z != null)
            {
                _plot_Z.UseExternalLimits();
            }
        }

        public virtual void UseLocalLimits()
        {
            _plot_X.UseLocalLimits();
            _plot_Y.UseLocalLimits();
            if (_plot_Z != null)
            {
                _plot_Z.UseLocalLimits();
            }
        }

        public virtual void SetShowLegend(bool enable)
        {
            _plot_X.SetShowLegend(enable);
            _plot_Y.SetShowLegend(enable);
            if (_plot_Z != null)
            {
                _plot_Z.SetShowLegend(enable);
            }
        }
        #endregion
    }
}
