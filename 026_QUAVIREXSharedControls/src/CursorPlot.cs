/*
 * Extends an XY plot with a differential cursor, a right-pane text overlay listing cursor,
 * reference and difference coordinates, a right-click menu, optional peak location, and Ctrl+C and
 * Ctrl+R forwarding. Cursor-move and point-select events pass through a one-shot suppression flag,
 * then go to UpdateCursorPosition. That method may locate a peak, draw it as a "locPeak" trace
 * overlay and widen the Y range, and it always restores the X-axis range offset afterwards. The
 * overlay text is not pushed; the overlay asks for it through OvlyCursorNotificationCatcher, which
 * rebuilds the lines from the current cursor positions each time. Reference-cursor moves only
 * reach a virtual hook that does nothing here.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUAVIREX.Shared.Controls
{
    #region Class Definition

    #region DirSpectrumPlot

    public class CursorPlot : QuavirexPlotXY
    {
        #region Private data members

        /// <summary>
        /// Prefixed to every value line, so values sit indented under their coordinate-name line.
        /// </summary>
        protected const string _PAD = "    ";

        // Private Variables
        protected bool _ignoreObjSelection;
        /// <summary>
        /// Created and registered in the constructor; its text comes entirely from
        /// OvlyCursorNotificationCatcher.
        /// </summary>
        protected MeasurementOverlay _ovlyCursor = null;

        private bool _allowPeakLocate = false;
        /// <summary>
        /// Holds the amplitude of the located peak while the "locPeak" overlay is shown, and is
        /// null otherwise; every path that removes that overlay also clears it.
        /// </summary>
        private double? _peakLocAmp = null;
        /// <summary>
        /// Both stay null until SetKeyHandlers is called, and OnKeyDown checks for null before
        /// invoking them.
        /// </summary>
        private KeyDelegate _cpd = null;
        private KeyDelegate _ctr = null;
        /// <summary>
        /// Set from the point of each right-click that reaches FormContextMenu.
        /// </summary>
        private PointF _ptRtClick = PointF.Empty;

        #endregion
        #region Constructors

        /// <summary>
        /// Event hooks are attached before the overlay setup, and the overlay is given a one-line
        /// placeholder so its pane has height before any cursor exists.
        /// </summary>
        public CursorPlot() : base()
        {
            PointSelected += new QuavirexPlot.PointSelectDelegate(Plot_PointSelected);
            CursorMoved += new QuavirexPlot.CursorMoveDelegate(Plot_CursorMoved);
            ReferenceCursorMoved += new QuavirexPlot.CursorMoveDelegate(Plot_ReferenceCursorMoved);

            RightClicked += new QuavirexPlot.RightClickDelegate(Plot_RightClicked);

            CursorMode = PlotCursorMode.Differential;
            MicroCursor = true;

            AutoScaleYAxisToXAxisRange = true;

            // add cursor info mm overlay
            EnableMeasurementOverlay(MeasurementOverlays.Right);

            // set cursor mm overlay frame (border)
            OverlayPane cursorFrameParams = GetOverlayPane(OverlayPaneType.Right);
            cursorFrameParams.SizingString = "Spectrum Start:";
            cursorFrameParams.ShowFrame = false;
            ClearOverlays();

            // create (cursor and/or legend) mm overlay
            _ovlyCursor = new MeasurementOverlay("cursor");

            // initialize overlay with one blank line to make the pane tall enough for initialization
            string[] initText = { " " };
            // The placeholder is one line, and SkipLines below is 1, so that first line counts as
            // the title and is not shown as cursor data.
            _ovlyCursor.SetText(1, initText);
            // skip the overlay title line when displaying cursor info data
            _ovlyCursor.SkipLines = 1;
            // paint cursor overlay on the bottom pane
            _ovlyCursor.PaneBottom = true;
            _ovlyCursor.TextAlignment = StringAlignment.Near;
            _ovlyCursor.SizingString = "AMP - X / AMP - Y";
            _ovlyCursor.NotifyCallback = new MeasurementOverlayNotifyDelegate(OvlyCursorNotificationCatcher);
            // The filter limits callbacks to cursor and reference-cursor updates.
            _ovlyCursor.NotifyFilter = MeasurementOverlay.OverlayUpdates.Cursor | MeasurementOverlay.OverlayUpdates.RefCursor;
            AddMeasurementOverlay(OverlayPaneType.Right, _ovlyCursor);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// The flag suppresses exactly one following event, whichever of the three handlers
        /// receives it first, then resets itself.
        /// </summary>
        private void Plot_CursorMoved(object oSender, int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
        {
            if (_ignoreObjSelection)
            {
                _ignoreObjSelection = false;
                return;
            }
            UpdateCursorPosition(false, isBump);
        }

        private void Plot_ReferenceCursorMoved(object oSender, int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
        {
            if (_ignoreObjSelection)
            {
                _ignoreObjSelection = false;
                return;
            }
            UpdateReferenceCursorPosition(isBump);
        }
 
        private void Plot_PointSelected(object oSender, int iSet, int iPoint, object oX, object oY, object oZ, bool isBump)
        {
            if (_ignoreObjSelection)
            {
                _ignoreObjSelection = false;
                return;
            }
            UpdateCursorPosition(false, isBump);
        }

        /// <summary>
        /// Empty hook for derived classes; nothing in this class reacts to reference-cursor moves
        /// otherwise.
        /// </summary>
        protected virtual void UpdateReferenceCursorPosition(bool isBump)
        {
        }
 
        /// <summary>
        /// Always returns true. hide is set only when the request is not a cursor request, in which
        /// case a single blank line is returned.
        /// </summary>
        protected virtual bool OvlyCursorNotificationCatcher(object oSender, MeasurementOverlay.OverlayUpdates type, object oInfo, out int lines, out string[] text, out bool hide)
        {
            hide = false;

            if (oInfo is NotifyInfoCursor) // this is a cursor type request
            {

                // we need to construct a list of ranges for each axis
                string[] xRange = new string[2];
                // xRange[0] and xRange[1] hold the X and Y display formats, indexed by dimension.
                // Both are read before the Y format is adjusted below, so the difference line uses
                // the Y format as it stood before this call.
                GetAxisCursInfoFormat(PlotAxis.X, out xRange[0]);
                GetAxisCursInfoFormat(PlotAxis.Y, out xRange[1]);

                string[] names = new string[] { string.Empty, string.Empty, string.Empty };
                object[] epts = new object[3], rpts = new object[3];
                string[] estrs = new string[] { string.Empty, string.Empty, string.Empty };
                string[] rstrs = new string[] { string.Empty, string.Empty, string.Empty };

                GetCoordinateNames(out names);
                GetCursorTransf(out epts[0], out epts[1], out epts[2]);
                GetReferenceCursorTransf(out rpts[0], out rpts[1], out rpts[2]);

                // The check runs after the cursor data has been fetched; plots with more than two
                // dimensions throw from inside the overlay callback.
                if (Dimensions > 2)
                {
                    throw new Exception("More than 2 dimensions not supported!");
                }

                // check amplitude scale to see if it can use more digits by default
                string formatStr = "0.00";
                string ampFormatStr;
                GetAxisCursInfoFormat(PlotAxis.Y, out ampFormatStr);

                // A Y format without "0.00" in it is replaced by "0.00". A wider format such as
                // "0.0000" contains "0.00", so it is kept, and once widened it is never shrunk
                // back here.
                if (!ampFormatStr.Contains(formatStr))
                {
                    SetAxisCursInfoFormat(PlotAxis.Y, formatStr);
                }

                // Example: amplitude 0.0004 rounds to 0 at 2 and 3 places, so two zeros are
                // appended, and it is nonzero at 4 places, giving "0.0000". An amplitude of 0 or
                // 0.00004 runs the loop to ii = 5 and gives "0.00000".
                if (epts[1] != null)
                {
                    // as long as we only have 2 digits to the right of decimal show more digits
                    float ampMag = DrawingMath.ToFloat(epts[1]);
                    int ii = 2;
                    for (; ii <= 4; ii++)
                    {
                        float ten2ii = (float)Math.Round(ampMag, ii);
                        if (ten2ii != 0) break;
                        formatStr += "0";
                    }

                    if (ii != 2)
                    {
                        SetAxisCursInfoFormat(PlotAxis.Y, formatStr);
                    }
                }

                // count the number of lines we'll need
                lines = 0;
                // Each entry is a pair of lines: names, then values. Active cursor alone gives 2,
                // active plus reference gives 6, reference alone gives 2, and with no cursors the
                // array is empty.
                lines = 0;
                if (epts[0] != null)
                {
                    GetCoordinateStrings(epts, out estrs);
                    lines += 2; // we'll have at least one line
                    if (rpts[0] != null)
                    {
                        GetCoordinateStrings(rpts, out rstrs);
                        lines += 4; // ref & delta
                    }
                } 
 
                if (epts[0] == null && rpts[0] != null)
                {
                    GetCoordinateStrings(rpts, out rstrs);
                    lines += 2; // ref only
                }
                text = new string[lines];
                int id = 0;
                if (epts[0] != null)
                {
                    // The entries start as null, and string += treats null as empty. For two
                    // dimensions this yields the names "X / Y" and the values _PAD + "x / y".
                    for (int ii = 0; ii < Dimensions; ii++)
                    {
                        // but do it once before loop
                        if (ii == 0)
                        {
                            text[id + 1] += _PAD;
                        }

                        // add space between multiple point cursor coord names
                        if (ii > 0)
                        {
                            text[id] += " / ";
                            text[id + 1] += " / ";
                        }
                        // add names for each cursor dimension
                        text[id] += names[ii];
                        text[id + 1] += estrs[ii];
                    }
                    id += 2;
                    if (rpts[0] != null)
                    {
                        for (int ii = 0; ii < Dimensions; ii++)
                        {
                            // but do it once before loop
                            if (ii == 0)
                            {
                                // new strings can be built off previous
                                text[id] += "Ref-";
                                text[id + 1] += _PAD;
                            }

                            // add space between multiple point cursor coord names
                            if (ii > 0)
                            {
                                text[id] += " / ";
                                text[id + 1] += " / ";
                            }

                            // add names for each cursor dimension
                            text[id] += names[ii];
                            text[id + 1] += rstrs[ii];
                        }
                        id += 2;
                        for (int ii = 0; ii < Dimensions; ii++)
                        {
                            // but do it once before loop
                            if (ii == 0)
                            {
                                // new strings can be built off previous
                                text[id] += "Dif-";
                                text[id + 1] += _PAD;
                            }

                            // add space between multiple point cursor coord names
                            if (ii > 0)
                            {
                                text[id] += " / ";
                                text[id + 1] += " / ";
                            }

                            // add names for each cursor dimension
                            text[id] += names[ii];

                            // The difference is worked from the already formatted strings, so it
                            // uses the displayed rounding. Example: "12.50" and "10.25" give 2.25,
                            // shown as "2.25" with a "0.00" format; the order never matters
                            // because of Math.Abs.
                            double dif = Math.Abs((double.Parse(estrs[ii]) - double.Parse(rstrs[ii])));

                            text[id + 1] += dif.ToString(xRange[ii]);
                        }

                        id += 2;
                    }
                 }

                else if (rpts[0] != null)
                {
                    for (int ii = 0; ii < Dimensions; ii++)
                    {
                        // but do it once before loop
                        if (ii == 0)
                        {
                            // new strings can be built off previous
                            text[id] += "Ref-";
                            text[id + 1] += _PAD;
                        }

                        // add space between multiple point cursor coord names
                        if (ii > 0)
                        {
                            text[id] += " / ";
                            text[id + 1] += " / ";
                        }

                        // add names for each cursor dimension
                        text[id] += names[ii];
                        text[id + 1] += rstrs[ii];
                    }
                    id += 2;
 
                }
            }
            else
            {
                // For any other request the overlay gets one blank line and is told to hide.
                lines = 0;
                lines = 1;
                text = new string[] { " " };
                hide = true;
           }
            return true;
        }

        /// <summary>
        /// Whether to show item at peak location, if found near cursor position.
        /// </summary>
        public bool AllowPeakLocate
        {
            get { return _allowPeakLocate; }
            set { _allowPeakLocate = value; }
        }
        #endregion

        #region Context menu

        private void Plot_RightClicked(object oSender, PointF pt, QuavirexPlot.PlotClickType type, ref ContextMenuStrip mnuContextMenu)
        {
            // Clicks on either axis or on the cursor info add no items at all.
            if (type == QuavirexPlot.PlotClickType.X_Axis || type == QuavirexPlot.PlotClickType.Y_Axis || type == QuavirexPlot.PlotClickType.CursorInfo)
            {
                return;
            }
            FormContextMenu(type, pt, ref mnuContextMenu);
        }

        /// <summary>
        /// Records the click point, adds "Locate Peak" only when AllowPeakLocate is on, then
        /// appends the shared items.
        /// </summary>
        protected virtual void FormContextMenu(QuavirexPlot.PlotClickType type, PointF pt, ref ContextMenuStrip menu)
        {
            _ptRtClick = pt;

            if (_allowPeakLocate)
            {
                ToolStripMenuItem miLocal = new ToolStripMenuItem("Locate Peak", null, new EventHandler(OnLocatePeak));
                miLocal.Enabled = true;
                menu.Items.Add(miLocal);
            }
            AddBaseContextMenuItems(type, ref menu);
        }
        private void OnLocatePeak(object obj, EventArgs args)
        {
            // Runs peak location at the current active cursor; the false argument means it is not
            // treated as a bump.
            UpdateCursorPosition(true, false);
        }
        protected void AddBaseContextMenuItems(QuavirexPlot.PlotClickType type, ref ContextMenuStrip menu)
        {
            ToolStripMenuItem miResetScale = new ToolStripMenuItem("Reset Scale", null, new EventHandler(OnResetScale));
            menu.Items.Add(miResetScale);

            // Offered only in differential mode, and enabled only while an active cursor is shown.
            if ((CursorMode & PlotCursorMode.Differential) != 0)
            {
                ToolStripMenuItem smiSetRefCursor = new ToolStripMenuItem("Set Reference Cursor", null, new EventHandler(OnSetRefCursor), Keys.R | Keys.Control);
                smiSetRefCursor.Enabled = ActiveCursorDisplayed;
                menu.Items.Add(smiSetRefCursor);
            }

            ToolStripMenuItem smiClearCursors = new ToolStripMenuItem("Clear Cursors", null, new EventHandler(OnClearCursors));
            smiClearCursors.Enabled = CursorsDisplayed;
            menu.Items.Add(smiClearCursors);
        }
        protected void OnResetScale(object obj, EventArgs args)
        {
            if (IsDisposed)
            {
                return;
            }
            XAxis.SetAutoScale(true);
            YAxis.SetAutoScale(true);
        }
        /// <summary>
        /// Moves the reference cursor to where the active cursor was and clears the active one; it
        /// does nothing when there is no active cursor.
        /// </summary>
        protected virtual void OnSetRefCursor(object obj, EventArgs args)
        {
            int iSet, iPt1, iPt2;
            float fract;
            if (GetCursor(out iSet, out iPt1, out iPt2, out fract))
            {
                ClearActiveCursor();
                ReferenceCursorToPosition(iSet, iPt1, iPt2, fract);
            }
        }
        protected virtual void OnClearCursors(object obj, EventArgs args)
        {
            ClearCursors(true);
            // Undoes the peak state exactly as the no-peak branch of UpdateCursorPosition does,
            // but only if a "locPeak" overlay was actually removed.
            if (RemoveActiveOverlay("locPeak"))
            {
                _peakLocAmp = null;
                TrueRangeYAxis(true);
                HeadRoom = 0;
            }
        }
        #endregion
        #region Protected overridables

        /// <summary>
        /// Peak location runs only when it is requested, the move is not a bump, and an active
        /// cursor exists. If it fails or is skipped, any earlier peak overlay is removed. The X
        /// range offset is captured first and written back afterwards if it changed, so moving the
        /// cursor never scrolls the X axis.
        /// </summary>
        private void UpdateCursorPosition(bool peakLocate, bool isBump)
        {
            double bin = 0.0, amp = 0.0, twoWay = 0.0, bin2 = 0.0, amp2 = 0.0, twoWay2 = 0.0;
            int iSet = 0;
            bool located = false;

            object oldX, oldY;
            XAxis.GetRangeOffset(out oldX, out oldY);

            int iPt1, iPt2;
            float fract;
            if (peakLocate && !isBump && GetCursor(out iSet, out iPt1, out iPt2, out fract))
            {
                Data1Num pData = (Data1Num)GetData(iSet);
                GetDataPointDelegate getDataPoint = new GetDataPointDelegate(OnGetDataPoint);
                located = SpectrumDisplayHelper.LocatePeak(iSet, iPt1, iPt2, fract, pData.BinSize, pData.FirstBin, pData.Points, getDataPoint, out bin, out amp, out twoWay, out bin2, out amp2, out twoWay2);
            }
            if (located)
            {
                // Moves the cursor onto the located bin and amplitude, even if they lie off the
                // original data point.
                CursorOffData(iSet, bin, amp, null);
                CursorFlag = PlotCursorFlagType.DownTriangle_Filled;
                // The six LocatePeak outputs become a 3-point trace, with the two arrays paired by
                // index.
                float[] vals = { (float)twoWay, (float)bin, (float)amp2 };
                float[] vals2 = { (float)bin2, (float)amp, (float)twoWay2 };
                Data2Num pLocData = new Data2Num();
                pLocData.Populate(vals.Length, vals, vals2);
                TraceOverlay pOverlay = new TraceOverlay("locPeak");
                pOverlay.TraceData = pLocData;
                pOverlay.ShowPoints = false;
                pOverlay.LineColor = QuavirexPlotSetup.ColorLocateOverlay;
                pOverlay.LineWidth = 2;
                AddActiveOverlay(pOverlay);
                _peakLocAmp = amp;
                // The peak amplitude is forced into the Y range, with headroom of 6; both are
                // undone whenever the overlay is removed.
                IncludeInRangeYAxis(amp /* data point */, true);
                HeadRoom = 6;
            }
            else
            {
                CursorFlag = PlotCursorFlagType.Circle_Filled;
                if (RemoveActiveOverlay("locPeak"))
                {
                    _peakLocAmp = null;
                    TrueRangeYAxis(true);
                    HeadRoom = 0;
                }
            }
            object newX, newY;
            XAxis.GetRangeOffset(out newX, out newY);
            if (DrawingMath.ToDouble(newX) != DrawingMath.ToDouble(oldX) || DrawingMath.ToDouble(newY) != DrawingMath.ToDouble(oldY))
            {
                XAxis.SetRangeOffset(oldX, oldY, true, false);
            }
        }

        /// <summary>
        /// Used by LocatePeak to read individual points of the set.
        /// </summary>
        private object[] OnGetDataPoint(int iSet, int idx)
        {
            return ((Data1Num)GetData(iSet)).GetPoint(idx, false);
        }

        public void SetKeyHandlers(KeyDelegate cpd, KeyDelegate ctr)
        {
            _cpd = cpd;
            _ctr = ctr;
        }

        #endregion
        #region Misc Overrides and support methods
        /// <summary>
        /// We want arrow keys to get to case level handlers.
        /// Prevent the control handle conflicts with key down processing.
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool IsInputKey(Keys keyData)
        {
            // Plain and Shift-held arrow keys are reported as input keys, so they reach key
            // handling instead of being taken by WinForms for focus navigation.
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                // prevent default processing on shifted arrow keys
                case Keys.Left | Keys.Shift:
                case Keys.Up | Keys.Shift:
                case Keys.Right | Keys.Shift:
                case Keys.Down | Keys.Shift:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The base handler runs first; e.Control is also true when Shift or Alt are held, so
            // Ctrl+Shift+C is forwarded too, with the full modifiers passed along.
            base.OnKeyDown(e);

            switch (e.KeyCode)
            {
                case Keys.C:
                    if (e.Control)
                    {
                        if (_cpd != null) _cpd(e.KeyCode, e.Modifiers);
                    }

                    break;

                case Keys.R:
                    if (e.Control)
                    {
                        if (_ctr != null) _ctr(e.KeyCode, e.Modifiers);
                    }
                    break;
            }
        }
        #endregion
    }
    #endregion

    #endregion
}
