/*
 * A Windows Forms plot control for one parameter's trend over time, plus a container that hosts it
 * as a historical plot. The container builds the TrendPlot and passes it the associated item as a
 * Hierarchy.ParameterCollection through SetData. SetData loads the timestamped values, sorts them
 * by time and has the Roi's calculation container scale them. DisplayTraces then pushes the main
 * trace and any overlays to the plot, and ScaleTraces and AdjustRange fit the axes to their
 * combined extents or to user-set limits. Trends can be dragged between plots to become overlays,
 * cursor readouts are formatted into text lines, and the scaled data can be packaged for export.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using QUAVIREX.Calculations;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /****************************************************************************/
    /**/ 
    /**/ public class TrendPlot : BasePlot 
    /**/ {
             #region Member variables

                /// <summary>
                /// Holds the callbacks used by the export menu; OnExportTrend does nothing when it
                /// or its ExportTrend member is null.
                /// </summary>
                PlotDelegateContainer _pdc = null;
                /// <summary>
                /// Source of the trend values; stays null until SetData receives a collection, and
                /// is set back to null when SetData is given null.
                /// </summary>
                Hierarchy.ParameterCollection _pColl = null;
                /// <summary>
                /// Timestamps and raw values kept as parallel lists in ascending time order, so
                /// index i in one matches index i in the other.
                /// </summary>
                List<DateTime> _times = null;
                /// <summary>
                /// The unscaled values are kept so RefreshData can rescale them from scratch after
                /// a units change without reloading the collection.
                /// </summary>
                List<float> _arTrend_original = null;
                /// <summary>
                /// The scaled main trace; null when there is no collection or the collection has no
                /// values.
                /// </summary>
                ScaledDataSetT _trendSds = null;
                /// <summary>
                /// The _local pair holds the true amplitude extents across all traces, and the
                /// _curr pair the extents actually shown, which a user-set Y scale can replace.
                /// </summary>
                double _minValAmp_local;
                double _maxValAmp_local;
                double _minValAmp_curr;
                double _maxValAmp_curr;
                /// <summary>
                /// Time extents, split the same way as the amplitude pairs: _local from the data,
                /// _curr after any user-set X scale.
                /// </summary>
                DateTime _minValTime_local;
                DateTime _maxValTime_local;
                DateTime _minValTime_curr;
                DateTime _maxValTime_curr;
                /// <summary>
                /// Cleared at the start of ScaleTraces and set again only when it finishes, so
                /// GetLimits_Local reports whether the stored extents are complete.
                /// </summary>
                bool _limitsValid;
                bool _xUnitsInitialized;
                /// <summary>
                /// Most recent cursor readout line count and hidden flag, as recorded by
                /// CursorDisplayLinesAdjust.
                /// </summary>
                int _cursorLines;
                IContainer components = null;
                /// <summary>
                /// The cursor X format set in the constructor gives three space-separated pieces
                /// (date, time, AM/PM marker); the readout puts the date on one line and joins time
                /// and marker on the next.
                /// </summary>
                char[] _splitArr = { ' ' };             // to split date from time
                bool _cursorHidden = true;

             #endregion

    /**/ 
             #region Constructors

                public TrendPlot(IPlotManager pltMgr, Roi roi, ImageProvider imageProvider, 
                                PlotExpandedDelegate ped, SetupOptionsRequestedDelegate sord, UpdateScalingDelegate usd, 
                                PlotDelegateContainer pdc, SaveCompositePlotImageDelegate scpid, LocatePlotDelegate lpd, bool showLegend,
                                ShowPlotImageDelegate spid = null) :
                                    base (pltMgr, roi, imageProvider, ped, sord, usd, PlotType.Trend, enDirection.X_Y, scpid, lpd, 
                                    enFreqUnits.Frequency, showLegend, spid)
                {
                    // Creates the components container that Dispose later releases.
                    this.InitializeComponent();

                    // init some variables
                    _times = new List<DateTime>();
                    _arTrend_original = new List<float>();

                    // Paired with AccumulateDetails(false) below to bracket the whole setup;
                    // UpdatePlotDetails returns early while _accumDetails is positive.
                    AccumulateDetails(true);

                    // Subscribed for the control's lifetime and removed again in Dispose.
                    _roi.UnitsChanged += new Roi.UnitsChangedHandler (_roi_UnitsChanged);
                
                    // set up plot stuff
                    _pdc = pdc;
                    // Setup changes are grouped between BeginUpdate and EndUpdate.
                    plot.BeginUpdate();
                    QuavirexPlotSetup.SetupTrendPlot(plot, roi);
                    // Starts in differential mode; LoadDataLists turns the cursor off when there
                    // are fewer than two points.
                    plot.CursorMode = PlotCursorMode.Differential;
                    plot.AxisAutoscaleOverride = new QuavirexPlot.AxisAutoscaleDelegate (AxisAutoscaleHandler);
                    // This format yields the three space-separated pieces that
                    // OvlyCursorNotificationCatcher splits with _splitArr; changing it would break
                    // that split.
                    plot.SetAxisCursInfoFormat(PlotAxis.X, "MM/dd/yyyy hh:mm:ss tt");
                    plot.XAxis.AllowClickLimits = false;
                    plot.EndUpdate();

                    AccumulateDetails(false);
                    _xUnitsInitialized = false;
                }
    /**/ 
             #endregion


             #region Overrides

                protected override void UpdatePlotDetails()
                {
                    if (_accumDetails > 0)
                        return;
                }

                protected  override void FormContextMenu(QuavirexPlot.PlotClickType type, PointF pt, ref ContextMenuStrip menu)
                {
                    // The trend export submenu and its separator are added only outside
                    // acquisition; the base menu items are appended in every case.
                    if (IsAcquisition == false)
                    {
                        ToolStripMenuItem itmExportTrendMenu = new ToolStripMenuItem("Export Trend Data");

                        // Both items share one handler, and the Tag tells OnExportTrend which
                        // export scope was chosen.
                        ToolStripMenuItem itmExportCurrent = new ToolStripMenuItem("Current Plot", null, OnExportTrend);
                        itmExportCurrent.Tag = enExportDataRequestType.SinglePlot;
                        itmExportTrendMenu.DropDownItems.Add(itmExportCurrent);

                        ToolStripMenuItem itmExportAll = new ToolStripMenuItem("All Trend Plots", null, OnExportTrend); 
                        itmExportAll.Tag = enExportDataRequestType.AllPlots;
                        itmExportTrendMenu.DropDownItems.Add(itmExportAll);

                        menu.Items.Add(itmExportTrendMenu);
                        menu.Items.Add("-");
                    }


                    AddBaseContextMenuItems(type, ref menu);
                }

                protected override void Plot_KeyDown(object sender, KeyEventArgs e)
                {
                    // The base handler goes first; if it marks the key handled, the zoom keys here
                    // are skipped.
                    base.Plot_KeyDown(sender, e);
                    if (e.Handled == true)
                        return;

                    // Plus and minus zoom only the Y axis; the X axis is left alone.
                    if (e.KeyCode == Keys.Oemplus)
                    {
                        plot.YAxis.ZoomIn();
                        e.Handled = true;
                        return;
                    }
                    else if (e.KeyCode == Keys.OemMinus)
                    {
                        plot.YAxis.ZoomOut();
                        e.Handled = true;
                        return;
                    }
                }

                protected override void Plot_MouseMove(object sender, MouseEventArgs e)
                {
                    // Ignored while the plot is already dragging, so a plot drag doesn't also
                    // start a drag-and-drop.
                    if (plot.DragActive == true)
                        return;

                    if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                    {
                        // Only a plain left drag or a Ctrl+left drag starts dragging; other
                        // modifier combinations do not.
                        if ((ModifierKeys == Keys.None) || 
                            ((ModifierKeys & Keys.Control) == Keys.Control))
                        {
                            // Have we moved far enough away from original mouse click?
                            if ((_dragBoxFromMouseDown != Rectangle.Empty) &&
                                (!_dragBoxFromMouseDown.Contains(e.X, e.Y)))
                            {
                                DragDropEffects dragdropeffects = DragDropEffects.Move;

                                // Packs the raw timestamps and values, the source amplitude units
                                // and the parameter type so a receiving TrendPlot can build an
                                // overlay; ToArray copies the lists into new arrays.
                                TrendDragDropContainer dd = new TrendDragDropContainer(_roi.Name,
                                                                                        _roi.DisplayName,
                                                                                        _direction,
                                                                                        _times.ToArray(),
                                                                                        _arTrend_original.ToArray(),
                                                                                        0,
                                                                                        plot,
                                                                                        _roi.CalculationContainer.SourceAmpUnits,
                                                                                        _pColl.ParameterType);

                                DataObject data = new DataObject(dd);
                                // DoDragDrop does not return until the drop has finished or been
                                // cancelled.
                                plot.DoDragDrop(data, dragdropeffects);
                            }

                        }
                    }

                }

                protected override void Plot_DragOver(object sender, DragEventArgs e)
                {
                    // Only trend containers are accepted. A drag over the plot it came from
                    // returns without setting the effect; any other trend plot gets Move.
                    if (e.Data.GetDataPresent(typeof(TrendDragDropContainer)) == true)
                    {
                        TrendDragDropContainer dd = e.Data.GetData(typeof(TrendDragDropContainer)) as TrendDragDropContainer;
                        if ((object)dd.Plot == sender)
                            return;
                    }
                    else
                    {
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                    e.Effect = DragDropEffects.Move;
                }


                protected override void Plot_DragDrop(object sender, DragEventArgs e)
                {
                    // Only Move or Copy drops are handled, which matches the Move effect that
                    // Plot_DragOver sets for valid trend data.
                    if (e.Effect == DragDropEffects.Move || e.Effect == DragDropEffects.Copy)
                    {
                        DragDropKeyState keyState = new DragDropKeyState(e.KeyState);

                        if (e.Data.GetDataPresent(typeof(TrendDragDropContainer)) == true)
                        {
                            TrendDragDropContainer dd = e.Data.GetData(typeof(TrendDragDropContainer)) as TrendDragDropContainer;
                            if ((object)dd.Plot == sender)
                                return;

                            // Overlays must share the main trace's source amplitude units; a
                            // mismatch shows a message and the drop is abandoned.
                            if (dd.SourceAmpUnits != _roi.CalculationContainer.SourceAmpUnits)
                            {
                                MessageBox.Show(String.Format("Cannot overlay trend data from differing sources: {0} to {1}", dd.SourceAmpUnits, _roi.CalculationContainer.SourceAmpUnits));
                                return;
                            }

                            TrendOverlayTrace newOverlay = new TrendOverlayTrace(_roi, dd);

                            // A plain drop replaces every existing overlay with the new one,
                            // unless a dataset with the same name is already plotted. A Ctrl drop
                            // adds to the overlays already there.
                            if (keyState.Ctrl == false)
                            {
                                int idx = plot.LocateDataSet(newOverlay.Name);
                                if (idx < 0)
                                {
                                    RemoveAllOverlayTraces();
                                }
                            }

                            AddOverlayTrace(newOverlay);
                            DisplayDataOverlay(newOverlay, _roi.CalculationContainer.RPM);
                        }
                    }
                }

                public override bool GetLimits_Local(out double ampMin, out double ampMax, out AmpDisplayUnit ampUnit, out object xMin, out object xMax, out AmpDisplayUnit? xUnit)
                {
                    // Rescales first when traces have changed, so the returned extents reflect the
                    // current data.
                    if (TracesChanged)
                        ScaleTraces();

                    ampMin = _minValAmp_local;
                    ampMax = _maxValAmp_local;
                    ampUnit = _ampUnit_local;
                    xMin = _minValTime_local;
                    xMax = _maxValTime_local;
                    // The X limits are DateTimes and have no display unit, so xUnit is always
                    // null.
                    xUnit = null;

                    return _limitsValid;
                }

                public override void GetUserLimits_Local(out double? ampUMin, out double? ampUMax, out DateTime? ampUSet, out AmpDisplayUnit ampUnit, out object xUMin, out object xUMax, out DateTime? xUSet, out AmpDisplayUnit? xUnit)
                {
                    // initialize return values
                    ampUMin = null;
                    ampUMax = null;
                    xUMin = null;
                    xUMax = null;
                    xUnit = null;

                    // get y/amplitude limits
                    object oMin;
                    object oMax;

                    plot.YAxis.GetUserScale(out oMin, out oMax, out ampUSet);	
                    // The amplitude limits are filled only when the Y axis reports a user scale
                    // set time; otherwise both stay null.
                    if (ampUSet.HasValue)
                    {
                        // Amp limits are always valid even if they're the same as the default (but not necessarily the user-set scale)
                        if (oMin != null)
                            ampUMin = DrawingMath.ToDouble(oMin);
                        if (oMax != null)
                            ampUMax = DrawingMath.ToDouble(oMax);
                    }

                    ampUnit = _ampUnit_local;

                    // get x/time limits
                    plot.XAxis.GetUserScale(out oMin, out oMax, out xUSet);
                    // Same rule for X: the DateTime limits are returned only when ampUSet's
                    // counterpart xUSet has a value, and they are passed on as raw objects.
                    if (xUSet.HasValue)
                    {
                        // X limits are always valid even if they're the same as the default (but not necessarily the user-set scale)
                        if (oMin != null)
                            xUMin = oMin;
                        if (oMax != null)
                            xUMax = oMax;
                    }
                }

                /// <summary>
                /// Called when the plot asks to autoscale an axis. With shared external limits and
                /// a container, the container clears user limits for that axis, and for any other
                /// axis value it clears all of them. Otherwise the axis is reset here.
                /// </summary>
                protected void AxisAutoscaleHandler(object oSender, PlotAxis axis)
                {
                    if (plot.IsDisposed)
                        return;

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

                    if (axis == PlotAxis.X)
                    {
                        plot.XAxis.ClearUserScale(true);
                        plot.XAxis.SetAutoScale(true);
                    }
                    else if (axis == PlotAxis.Y)
                    {
                        plot.YAxis.ClearUserScale(true);
                        // External limits without a container still pin the Y axis to the shared
                        // amplitude range; the X axis is autoscaled in both cases.
                        if (_useExternalLimits)
                            plot.YAxis.SetFixedScale(_minAmp_extern, _maxAmp_extern, true);
                        else
                            plot.YAxis.SetAutoScale(true);
                    }

                    UpdatePlotDetails();
                }

                /// <summary>
                /// Clears the user scales for the requested axes, then reapplies the full range
                /// through OnResetScale.
                /// </summary>
                public override void ClearUserLimits(UserLimitAxes axes)
                {
                    if (axes == UserLimitAxes.X || axes == UserLimitAxes.All)
                        plot.XAxis.ClearUserScale(true);
                    if (axes == UserLimitAxes.Y || axes == UserLimitAxes.All)
                        plot.YAxis.ClearUserScale(true);

                    OnResetScale(false, true);
                }

                protected override void OnResetScale(bool ctxClick = false, bool isExtern = false)
                {
                    if (plot.IsDisposed)
                        return;

                    // A context-menu reset with a container and external limits hands the work to
                    // the container and skips the local range update. A local reset clears both
                    // user scales before SetAxisFullRange.
                    if (ctxClick)
                    {
                        if (_useExternalLimits && _pltTypCntr != null)
                        {
                            _pltTypCntr.ClearUserLimits(UserLimitAxes.All);
                            return;
                        }
                        plot.XAxis.ClearUserScale(true);
                        plot.YAxis.ClearUserScale(true);
                    }

                    SetAxisFullRange();
                }

                /// <summary>
                /// Picks each axis's range in priority order: the shared external limits for both
                /// axes if used, otherwise a user scale where the axis has one, otherwise
                /// autoscale.
                /// </summary>
                private void SetAxisFullRange()
                {
                    if (_useExternalLimits)
                    {
                        plot.XAxis.SetFixedScale(_minX_extern, _maxX_extern, true);
                        plot.YAxis.SetFixedScale(_minAmp_extern, _maxAmp_extern, true);
                    }
                    else
                    {
                        if (plot.XAxis.UserScaleAvailable)
                            plot.XAxis.SetUserScale(true);
                        else
                            plot.XAxis.SetAutoScale(true);

                        if (plot.YAxis.UserScaleAvailable)
                            plot.YAxis.SetUserScale(true);
                        else
                            plot.YAxis.SetAutoScale(true);
                    }

                    UpdatePlotDetails();
                }

                /// <summary>
                /// Builds the cached trace list only when it is null or empty: the main trace first
                /// (if loaded), then every overlay that has display data. A non-empty cached list
                /// is returned as is, as a new array.
                /// </summary>
                protected override ScaledDataSet[] TraceDataSets
                {
                    get
                    {
                        if (_traceDataSets == null || _traceDataSets.Count <= 0)
                        {
                            if (_traceDataSets == null)
                                _traceDataSets = new List<ScaledDataSet>();

                            if (_trendSds != null)
                                _traceDataSets.Add(_trendSds);

                            for (int i = 0; i < OverlayCount; i++)
                            {
                                TrendOverlayTrace overlay = (TrendOverlayTrace)GetOverlay(i);
                                if (overlay.DataDisplay != null)
                                    _traceDataSets.Add(overlay.DataDisplay);
                            }
                        }

                        return _traceDataSets.ToArray();
                    }
                }

                protected override void OnClearOverlays(object obj, EventArgs args)
                {
                    base.OnClearOverlays(obj, args);
                    // Re-fits the axes after the base class removes overlays, so the range no
                    // longer includes them.
                    AdjustRange();
                }

                protected override void Overlay_DestinationUnitsChanged(object sender)
                {
                    // Only trend overlays trigger OverlaysChanged; other overlay types are ignored
                    // here.
                    if (sender is TrendOverlayTrace)
                        OverlaysChanged();
                }

                /// <summary>
                /// Rebuilds the parallel time and value lists from the collection, sorted by
                /// timestamp, then scales them into _trendSds. With no values _trendSds stays null
                /// and no scaling call is made.
                /// </summary>
                private void LoadDataLists()
                {
                    _trendSds = null;
                    _times.Clear();
                    _arTrend_original.Clear();

                    List<Hierarchy.ParameterValueStruct> vals = _pColl.ParameterValues.OrderBy(x => x.Timestamp).ToList();
                    foreach (Hierarchy.ParameterValueStruct val in vals)
                    {
                        _times.Add(val.Timestamp);
                        _arTrend_original.Add(val.Value);
                    }

                    if (_times.Count > 0)
                    {
                        _trendSds = _roi.CalculationContainer.ScaleTrendForDisplay(
                                                _times.ToArray(),
                                                _arTrend_original.ToArray(),
                                                _pColl.ParameterType,
                                                BasePlot.MainTag,
                                                _roi.Name,
                                                _roi.LineColor);
                    }

                    // Individual points are drawn only for sparse data: 9 samples show markers, 10
                    // or more do not. A differential cursor needs at least two points, so a single
                    // sample turns the cursor off.
                    plot.ShowDataPoints = _times.Count < 10 ? true : false;
                    plot.CursorMode = (_times.Count > 1 ? PlotCursorMode.Differential : PlotCursorMode.Off);
                }

                /// <summary>
                /// On a units change, the user axis scales are cleared before the data is rescaled
                /// and redrawn in the new units.
                /// </summary>
                private void _roi_UnitsChanged(object sender)
                {
                    if (plot.IsDisposed)
                        return;

                    TracesChanged = true;
                    plot.XAxis.ClearUserScale(true);
                    plot.YAxis.ClearUserScale(true);

                    RefreshData();
                }

                private void RefreshData()
                {
                    // Does nothing until SetData has displayed a collection. Otherwise it rescales
                    // the kept raw values, redraws, and clears cursors whose positions referred to
                    // the old scaling.
                    if (_dataDisplayed)
                    {
                        TracesChanged = true;
                        _trendSds = _roi.CalculationContainer.ScaleTrendForDisplay(
                                                _times.ToArray(),
                                                _arTrend_original.ToArray(),
                                                _pColl.ParameterType,
                                                BasePlot.MainTag,
                                                DirectionString(_direction),
                                                _roi.LineColor);

                        DisplayTraces();
                        ClearAllCursors();
                        UpdatePlotDetails();
                    }

                }
    
                /// <summary>
                /// With no traces, default extents are used: amplitude 0 to 1 and the last day up
                /// to now. Otherwise the extents start at the opposite numeric and DateTime limits,
                /// are narrowed by every ScaledDataSetT, and any user-set axis scale then replaces
                /// the _curr values.
                /// </summary>
                protected void ScaleTraces()
                {
                    _limitsValid = false;

                    if (TraceDataSets.Length == 0)
                    {
                        _minValAmp_curr = 0;
                        _maxValAmp_curr = 1;
                        _minValAmp_local = 0;
                        _maxValAmp_local = 1;

                        _minValTime_curr = DateTime.Now.AddDays(-1);
                        _maxValTime_curr = DateTime.Now;
                        _minValTime_local = DateTime.Now.AddDays(-1);
                        _maxValTime_local = DateTime.Now;

                        _limitsValid = true;
                        return;
                    }

                    // Starting at the opposite extremes lets the first trace's Minimum and Maximum
                    // replace them on the first comparison.
                    _minValAmp_curr = double.MaxValue;
                    _maxValAmp_curr = double.MinValue;
                    _minValAmp_local = double.MaxValue;
                    _maxValAmp_local = double.MinValue;

                    _minValTime_curr = DateTime.MaxValue;
                    _maxValTime_curr = DateTime.MinValue;
                    _minValTime_local = DateTime.MaxValue;
                    _maxValTime_local = DateTime.MinValue;

                    for (int i = 0; i < TraceDataSets.Length; i++)
                    {
                        ScaledDataSetT trace = TraceDataSets[i] as ScaledDataSetT;
                        if (trace != null)
                        {
                            // to scroll through system scales
                            if (trace.Minimum < _minValAmp_local)
                                _minValAmp_local = trace.Minimum;
                            if (trace.Maximum > _maxValAmp_local)
                                _maxValAmp_local = trace.Maximum;

                            if (trace.MinimumTime < _minValTime_local)
                                _minValTime_local = trace.MinimumTime;
                            if (trace.MaximumTime > _maxValTime_local)
                                _maxValTime_local = trace.MaximumTime;
                        }
                    }

                    // local limits were already set to true scale, possibly a user-set scale as well
                    _minValAmp_curr = _minValAmp_local;
                    _maxValAmp_curr = _maxValAmp_local;
                    _minValTime_curr = _minValTime_local;
                    _maxValTime_curr = _maxValTime_local;

                    // but, if we do have a user-set scale, use it
                    object oMin, oMax;
                    DateTime? uSet;
                    plot.XAxis.GetUserScale(out oMin, out oMax, out uSet);	
                    if (uSet.HasValue)
                    {
                        if (oMin != null)
                            _minValTime_curr = (DateTime)(oMin);
                        if (oMax != null)
                            _maxValTime_curr = (DateTime)(oMax);
                    }
                    plot.YAxis.GetUserScale(out oMin, out oMax, out uSet);	
                    if (uSet.HasValue)
                    {
                        if (oMin != null)
                            _minValAmp_curr = DrawingMath.ToDouble(oMin);
                        if (oMax != null)
                            _maxValAmp_curr = DrawingMath.ToDouble(oMax);
                    }

                    _limitsValid = true;
                    // Cleared only after a full scan, so GetLimits_Local knows later calls can
                    // skip rescaling.
                    TracesChanged = false;
                }

                /// <summary>
                /// Rescales first, sets the Y label from the parameter type and unit settings, then
                /// sends each ScaledDataSetT trace to the plot and finishes by fitting the axes in
                /// AdjustRange.
                /// </summary>
                protected override void DisplayTraces(bool isSetData = false)
                {
                    ScaleTraces();

                    if (_roi != null && _roi.CalculationContainer != null)
                    {
                        plot.YAxisLabel = TrendHelper.TrendAmpUnitString(false, _pColl.ParameterType, _roi.CalculationContainer.SourceAmpUnits, _roi.CalculationContainer.UnitString, _roi.CalculationContainer.UnitModes, _roi.CalculationContainer.UnitSystem);
                    }

                    bool setData = true;
                    for (int i = 0; i < TraceDataSets.Length; i++)
                    {
                        ScaledDataSetT trace = TraceDataSets[i] as ScaledDataSetT;
                        if (trace != null)
                            {
                            TrendData trend = new TrendData();
                            trend.Populate(trace.NumPoints, trace.Times, trace.Values);
                            trend.RPM = _roi.CalculationContainer.RPM;
                            // A trace whose name is already on the plot is updated in place.
                            // Otherwise the first new trace in this pass goes through SetData and
                            // later ones through AddData.
                            int idx = plot.LocateDataSet(trace.Name);
                            if (idx >= 0)
                            {
                                plot.ForceRescale();
                                plot.UpdateData(idx, trend);
                            }
                            else
                            {
                                if (setData == true)
                                {
                                    plot.SetData(trend, null, trace.Name, trace.Name2, trace.IdColor, false);
                                    setData = false;
                                }
                                else
                                    plot.AddData(trend, null, trace.Name, trace.Name2, trace.IdColor, false, false);
                            }
                        }
                    }
                    if (_xUnitsInitialized == false)
                    {
                        _xUnitsInitialized = true;
                    }

                    AdjustRange();
                }

                /// <summary>
                /// Resets each axis to its true range and then widens it to take in the _curr
                /// extents from ScaleTraces, before OnResetScale applies the final scale and the
                /// export bitmap is prepared.
                /// </summary>
                protected override void AdjustRange()
                {

                    plot.XAxis.TrueRange(false);
                    plot.XAxis.IncludeInRange(_minValTime_curr, false);
                    plot.XAxis.IncludeInRange(_maxValTime_curr, true);

                    plot.YAxis.TrueRange(false);
                    plot.YAxis.IncludeInRange(_minValAmp_curr, false);
                    plot.YAxis.IncludeInRange(_maxValAmp_curr, true);

                    OnResetScale(false, false);

                    InitExportBitmap();
                }

                /// <summary>
                /// Must be called to load data; the constructor only sets up the plot. A null
                /// collection clears the lists and shows the no-data label, which is left blank
                /// when uncalc is true. A non-null collection is loaded, drawn and fitted.
                /// </summary>
                public void SetData(bool uncalc, Hierarchy.ParameterCollection pColl)
                {
                    TracesChanged = true;

                    _pColl = pColl;

                    if (_pColl == null)
                    {
                        _times.Clear();
                        _arTrend_original.Clear();
                        if (uncalc == true)
                            labelNoData.Text = String.Empty;
                        else
                            labelNoData.Text = NoDataMessage;
                        labelNoData.Visible = true;

                        _dataDisplayed = false;
                    }
                    else
                    {
                        // Order matters here: the lists and _trendSds must be loaded before
                        // DisplayTraces reads TraceDataSets, and the full range is applied after
                        // the traces exist.
                        LoadDataLists();

                        labelNoData.Visible = false;
                        DisplayTraces(true);
                        SetAxisFullRange();

                        _dataDisplayed = true;
                    }

                    RefreshOverlaysFromDetails();

                    // Reset after every data change, both when data is loaded and when it is
                    // cleared.
                    _listAssociatedMeasLocs = null;
                }

                private void OnExportTrend(Object obj, EventArgs args)
                {
                    if (_pdc != null)
                    {
                        if (_pdc.ExportTrend != null)
                        {
                            ToolStripMenuItem itm = (ToolStripMenuItem)obj;
                            enExportDataRequestType exportDataRequestType;
                            // Reads back the scope stored in the menu item's Tag by
                            // FormContextMenu: SinglePlot stays SinglePlot, and any other tag
                            // value becomes AllPlots.
                            if ((enExportDataRequestType)itm.Tag == enExportDataRequestType.SinglePlot)
                                exportDataRequestType = enExportDataRequestType.SinglePlot;
                            else
                                exportDataRequestType = enExportDataRequestType.AllPlots;

                            _pdc.ExportTrend(this, exportDataRequestType);
                        }
                    }
                }

                public override void ClearData()
                {
                    base.ClearData();
                }

                /// <summary>
                /// Builds the cursor readout text. Each cursor gives its X name, the date, the time
                /// with AM/PM, then its Y name and value. When both cursors exist, difference lines
                /// follow. Non-cursor notifications produce one blank, hidden line.
                /// </summary>
                protected override bool OvlyCursorNotificationCatcher(Object oSender, MeasurementOverlay.OverlayUpdates type, Object oInfo, out int lines, out string[] text, out bool hide)
                {
                    hide = false;

                    if (oInfo is NotifyInfoCursor)
                    {
                        // Get cursor data formats
                        string[] oFormats = new string[2]; // always 2 dimensions
                        // The X and Y display formats are fetched once; the Y format is reused to
                        // format the difference value.
                        plot.GetAxisCursInfoFormat(PlotAxis.X, out oFormats[0]);
                        plot.GetAxisCursInfoFormat(PlotAxis.Y, out oFormats[1]);

                        string[] oNames = new string[] { String.Empty, String.Empty, String.Empty };
                        Object[] oCurData = new Object[] { null, null, null };
                        Object[] oRefData = new Object[] { null, null, null };
                        string[] oCurStr = new string[] { String.Empty, String.Empty, String.Empty };
                        string[] oRefStr = new string[] { String.Empty, String.Empty, String.Empty };

                        plot.GetCoordinateNames(out oNames);
                        plot.GetCursorTransf(out oCurData[0], out oCurData[1], out oCurData[2]);
                        plot.GetReferenceCursorTransf(out oRefData[0], out oRefData[1], out oRefData[2]);
                        // The line counts below fit exactly two dimensions, so a third dimension
                        // is refused before any text is written.
                        if (plot.Dimensions > 2)
                            throw new Exception("More than 2 dimensions not supported!");

                        // track lines here less PAD chacracters so that we can adjust cursor lines
                        // if trend plot is expanded.
                        lines = 0;

                        lines = 0;
                        if (oCurData[0] != null)
                        {
                            plot.GetCoordinateStrings(oCurData, out oCurStr);
                            // cursor coordinates + difference:
                            // cursor name
                            // X (cursor) + 2 formatting lines
                            // Y (cursor)
                            // Z (cursor)
                            // overall scale
                            lines += 5;
                        }
                        if (oRefData[0] != null)
                        {
                            plot.GetCoordinateStrings(oRefData, out oRefStr);
                            // reference cursor coordinates + difference:
                            // cursor name
                            // X (cursor) + 2 formatting lines
                            // Y (cursor)
                            // Z (cursor)
                            // overall scale
                            lines += 5;
                        }
                        if (oCurData[0] != null && oRefData[0] != null) // we have both coordinates so we will have difference as well
                        {
                            // difference data coordinates
                            // X (difference)
                            // Y (difference)
                            // Z (difference)
                            // overall scale
                            lines += 4;
                        }

                        // With both cursors present the array holds 5 + 5 + 4 = 14 lines; with
                        // only one cursor it holds 5.
                        text = new string[lines];
                        int idx = 0;

                        if (oCurData[0] != null)
                        {
                            for (int i = 0; i < plot.Dimensions; i++)
                            {
                                text[idx++] = oNames[i]; // X, Y, Z
                                if (i == 0)
                                {
                                    // The date-time string splits on spaces into date, time and
                                    // AM/PM; the last two are joined again so the readout uses two
                                    // lines for X, matching the count above.
                                    string[] parts = oCurStr[i].Split(_splitArr);
                                    text[idx++] = _PAD + parts[0];
                                    text[idx++] = _PAD + parts[1] + " " + parts[2];
                                }
                                else
                                    text[idx++] = _PAD + oCurStr[i];
                            }
                            if (oRefData[0] != null)
                            {
                                for (int i = 0; i < plot.Dimensions; i++)
                                {
                                    text[idx++] = "Ref-" + oNames[i]; // X, Y, Z
                                    if (i == 0)
                                    {
                                        string[] parts = oRefStr[i].Split(_splitArr);
                                        text[idx++] = _PAD + parts[0];
                                        text[idx++] = _PAD + parts[1] + " " + parts[2];
                                    }
                                    else
                                        text[idx++] = _PAD + oRefStr[i];
                                }

                                // Now difference
                                for (int i = 0; i < plot.Dimensions; i++)
                                {
                                    text[idx++] = "Dif-" + oNames[i]; // X, Y, Z
                                    if (i == 0)
                                    {
                                        // The X difference is cursor time minus reference time,
                                        // shown as days and clock time. For example, 1 day, 2
                                        // hours, 3 minutes and 4 seconds prints as 1.02:03:04.
                                        TimeSpan span = (DateTime)oCurData[0] - (DateTime)oRefData[0];
                                        text[idx++] = _PAD + span.ToString(@"d\.hh\:mm\:ss");
                                    }
                                    else
                                    {
                                        // The Y difference is the absolute gap between the two
                                        // formatted Y strings, parsed back to numbers and
                                        // formatted again with the Y axis format.
                                        double diff = Math.Abs(double.Parse(oCurStr[i]) - double.Parse(oRefStr[i]));
                                        text[idx++] += diff.ToString(oFormats[i]);
                                    }
                                }
                            }
                        }
                        else if (oRefData[0] != null)
                        {
                            for (int i = 0; i < plot.Dimensions; i++)
                            {
                                text[idx++] = "Ref-" + oNames[i]; // X, Y, Z
                                if (i == 0)
                                {
                                    string[] parts = oRefStr[i].Split(_splitArr);
                                    text[idx++] = _PAD + parts[0];
                                    text[idx++] = _PAD + parts[1] + " " + parts[2];
                                }
                                else
                                    text[idx++] = _PAD + oRefStr[i];
                            }
                        }
                    }
                    else
                    {
                        // Notifications without cursor info still return one blank line marked
                        // hidden, so the readout area is told to hide.
                        lines = 0;

                        lines = 1;
                        text = new string[] { " " };
                        hide = true;
                    }
                    // Records the line count and hidden state before returning, whichever branch
                    // was taken.
                    CursorDisplayLinesAdjust(lines, hide);
                    return true;
                }


                protected override void CursorDisplayLinesAdjust(int lines, bool hidden)
                {
                    _cursorLines = lines;
                    _cursorHidden = hidden;

                    PreventOverlayCollisions();
                }

                protected void PreventOverlayCollisions()
                {
                }

                /// <summary>
                /// Returns false with float.MinValue when there are no overlays; otherwise gives
                /// the largest display maximum across the trend overlays.
                /// </summary>
                protected override bool OverlaysMaxAmpl(out float maxAmp)
                {
                    maxAmp = float.MinValue;
                    if (OverlayCount <= 0)
                        return false;

                    for (int i = 0; i < OverlayCount; i++)
                    {
                        TrendOverlayTrace trend = GetOverlay(i) as TrendOverlayTrace;
                        if (trend.MaxAmpDisplay > maxAmp)
                            maxAmp = trend.MaxAmpDisplay;
                    }

                    return true;
                }

                /// <summary>
                /// The minimum version of the above: false with float.MaxValue when there are no
                /// overlays, otherwise the smallest display minimum.
                /// </summary>
                protected override bool OverlaysMinAmpl(out float minAmp)
                {
                    minAmp = float.MaxValue;
                    if (OverlayCount <= 0)
                        return false;

                    for (int i = 0; i < OverlayCount; i++)
                    {
                        TrendOverlayTrace trend = GetOverlay(i) as TrendOverlayTrace;
                        if (trend.MinAmpDisplay < minAmp)
                            minAmp = trend.MinAmpDisplay;
                    }

                    return true;
                }
    
                private void OnAttachTrend(Object obj, EventArgs args)
                {
                }

                /// <summary>
                /// Returns null until a scaled main trace exists. The export uses the scaled values
                /// and times, the current Y label, and the trace's second name with colons turned
                /// into dots, so a name of "A:B" becomes "A.B".
                /// </summary>
                public ExportContainer_Trend GetExportData()
                {
                    if (_trendSds == null)
                        return null;
                    string trackNo = _trendSds.Name2.Replace(':', '.');
                    ExportContainer_Trend exp = new ExportContainer_Trend(_pltMgr,
                                                                            _defFreqUnits,
                                                                            (float)_roi.Distance,
                                                                            _roi.DistanceUnit.ToString(),
                                                                            _trendSds.Values,
                                                                            _trendSds.Times,
                                                                            plot.YAxisLabel,
                                                                            trackNo,
                                                                            _isHistoricalPlot);

                    return exp;
                }

                #region Dispose

                protected override void Dispose(bool disposing)
                {
                    if (disposing && (components != null))
                    {
                        components.Dispose();
                    }
                    // Removes the handler added in the constructor. A new delegate for the same
                    // target and method compares equal, so the -= matches the original
                    // subscription.
                    if (disposing && _roi != null)
                        _roi.UnitsChanged -= new Roi.UnitsChangedHandler(_roi_UnitsChanged);
                    base.Dispose(disposing);
                }

                #endregion

                private void InitializeComponent()
                {
                    components = new Container();
                    this.AutoScaleMode = AutoScaleMode.Font;
                }
             #endregion
    /**/ }

    /****************************************************************************/
    /**/ 
    /**/ public class TrendPlotContainer_Hierarchy : BasePlotContainer_Hierarchy 
    /**/ {
             #region Member variables

                /// <summary>
                /// Kept from the constructor arguments alongside the plot it builds.
                /// </summary>
                IPlotManager _pltMgr = null;
                PlotDelegateContainer _pdc = null;
                IContainer components = null;

             #endregion
    /**/ 
             #region Constructors
                public TrendPlotContainer_Hierarchy(IPlotManager pltMgr, Roi roi, Hierarchy.IItem hierarchyItem, ImageProvider imageProvider, 
                                                    SetupOptionsRequestedDelegate sord, UpdateScalingDelegate usd, PlotDelegateContainer pdc, 
                                                    SaveCompositePlotImageDelegate scpid, LocatePlotDelegate lpd, PlotPanelStateChangeDelegate ppscd, 
                                                    enFreqUnits defFreqUnits, bool showLegend) : 
                                base (roi, hierarchyItem, imageProvider, ppscd, sord, lpd)
                {
                    // Creates the components container that this class's Dispose releases.
                    this.InitializeComponent();

                    _pltMgr = pltMgr;
                    _pdc = pdc;

                    // Trend plots don't have color bar
                    ShowColorBar(false);

                    // The plot reports expansion through this container's OnPlotExpanded; the
                    // remaining delegates are passed through unchanged.
                    _plot = new TrendPlot(
                                            pltMgr,
                                            roi, 
                                            imageProvider, 
                                            new PlotExpandedDelegate (this.OnPlotExpanded), 
                                            sord, 
                                            usd, 
                                            pdc,
                                            scpid,
                                            lpd,
                                            showLegend);

                    _plot.Name = roi.Name;
                    _plot.PlotName = _plot.Name;
                    _plot.OrientationLabelText = ConstructPlotName();
                    AdjustPlotFont();
        
                    // Added to panelX and docked to fill it, so the plot takes the panel's whole
                    // area.
                    panelX.Controls.Add(_plot);
                    _plot.Dock = DockStyle.Fill;

                    (_plot as TrendPlot).IsHistoricalPlot = true;

                    Text = "Trend Plot";
                    CalcMinSize();
                    // Loads data as the last step, once the plot is named, docked and flagged
                    // historical. Passing uncalc as true means a missing collection leaves the
                    // no-data label blank.
                    this.SetData();
                }
    /**/ 
             #endregion
    /**/ 
             #region Properties
                
                public TrendPlot Plot
                {
                    get 
                    {
                        return _plot as TrendPlot;
                    }
                }
             #endregion

             #region Public methods
                /// <summary>
                /// The associated item is cast with as, so an item that is not a
                /// Hierarchy.ParameterCollection reaches the plot as null and takes the no-data
                /// path.
                /// </summary>
                public void SetData()
                {
                    (_plot as TrendPlot).SetData(true, _associatedIItem as Hierarchy.ParameterCollection);
                }

                /// <summary>
                /// Returns a list with at most one entry. The plot is included when every plot was
                /// requested or when the request came from this plot, and only when it has scaled
                /// trend data.
                /// </summary>
                public List<ExportContainer_Trend> GetTrendDataForExport(BasePlot context, enExportDataRequestType exportDataRequestType)
                {
                    List<ExportContainer_Trend> ret = new List<ExportContainer_Trend>();

                    if (_plot != null)
                    {
                        if (exportDataRequestType == enExportDataRequestType.AllPlots || context == _plot)
                        {
                            TrendPlot trend = _plot as TrendPlot;
                            ExportContainer_Trend exp = trend.GetExportData();

                            if (exp != null)
                                ret.Add(exp);
                        }
                    }

                    return ret;
                }
             #endregion
    /**/ 
             #region Dispose

                protected override void Dispose(bool disposing)
                {
                    if (disposing && (components != null))
                    {
                        components.Dispose();
                    }
                    base.Dispose(disposing);
                }

             #endregion

                private void InitializeComponent()
                {
                    components = new Container();
                    this.AutoScaleMode = AutoScaleMode.Font;
                    this.Text = "WaveformPlotsXY";
                }
    /**/ }

    /**/ 
    /****************************************************************************/
}
