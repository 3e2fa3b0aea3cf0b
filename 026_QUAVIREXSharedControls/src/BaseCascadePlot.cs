/*
 * Hosts a QuavirexPlotCascade inside panelPlot and turns its events into plot-manager
 * notifications, cursor-overlay text, a context menu, and copy and save commands, while derived
 * classes draw the data through the abstract members. The constructor must run InitializeComponent
 * first, because the panels, label and tooltip it uses are created there. The plot is then set up
 * between BeginUpdate and EndUpdate, and the cursor overlay's callback is
 * OvlyCursorNotificationCatcher. Several pieces of state are shared across calls: a one-shot
 * _ignoreObjSelection flag, the _accumDetails nesting counter that batches UpdatePlotDetails, the
 * flag choosing external or local limits, and TracesChanged, which drops the cached trace data
 * sets.
 */
using Hierarchy;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls.Properties;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public abstract partial class BaseCascadePlot : UserControl
    {
        /// <summary>
        /// Gets focus, lost-focus and click notifications, and supplies TouchUIMode and
        /// CurrentRecording.
        /// </summary>
        protected IPlotManager _pltMgr;
        protected QuavirexPlotCascade plot;
        /// <summary>
        /// Cleared in the constructor and in ClearData.
        /// </summary>
        protected bool _dataDisplayed;
        protected SetupOptionsRequestedDelegate _sord;
        /// <summary>
        /// Invoked, if set, whenever the plot reports a user change to an axis limit.
        /// </summary>
        protected UpdateScalingDelegate _usd;
        protected PlotType _type;
        protected int _cursSeries;
        protected Brush _labelBrush =
            new SolidBrush(Color.Black);
        /// <summary>
        /// Chooses Hz or CPM for the label and scaling of the frequency difference row. Set by the
        /// constructor and by DefaultFrequencyUnits.
        /// </summary>
        protected enFreqUnits dp = enFreqUnits.CPM;
        /// <summary>
        /// One-shot suppression. The next cursor-moved, reference-cursor-moved or point-selected
        /// event clears it and returns without updating any cursor position.
        /// </summary>
        protected bool _ignoreObjSelection = false;
        private SaveCompositeCascadePlotImageDelegate _scpid;
        protected LocatePlotDelegate _lpd;
        /// <summary>
        /// Indents each values row of the cursor overlay under its names row.
        /// </summary>
        protected const string _PAD = "    ";
        /// <summary>
        /// The fields from here to _xUnit_extern are stored by SetLimits_Extern. _useExternalLimits
        /// records whether they are in force.
        /// </summary>
        protected double _minAmp_extern;
        protected double _maxAmp_extern;
        protected AmpDisplayUnit _ampUnit_extern = AmpDisplayUnit.Acceleration;
        protected object _minX_extern = null;
        protected object _maxX_extern = null;
        protected AmpDisplayUnit? _xUnit_extern = null;
        protected bool _useExternalLimits = false;

        /// <summary>
        /// Its NotifyCallback is OvlyCursorNotificationCatcher, so every cursor or reference-cursor
        /// update rebuilds this overlay's text.
        /// </summary>
        protected MeasurementOverlay _ovlyCursor = null; // Overlay info cursor previous position
        protected List<MeasurementLocation> _listAssociatedMeasLocs = null; // Measurement locations associated with this plot

        /// <summary>
        /// Starts true, so no cached data sets are assumed. Set it through TracesChanged so the
        /// cache is dropped as well.
        /// </summary>
        protected bool _tracesChanged = true;
        /// <summary>
        /// Cache of trace data sets. It is set to null whenever TracesChanged turns true.
        /// </summary>
        protected List<ScaledDataSet> _traceDataSets = null;
        /// <summary> The data sets of all traces shown: the plot's own first, then its overlays. </summary>
        protected abstract ScaledDataSet[] TraceDataSets { get; }

        protected string _appName;
        protected bool _isHistoricalPlot = false;

        protected AmpDisplayUnit _ampUnit_local = AmpDisplayUnit.Acceleration;     // Local amplitude units
        protected AmpDisplayUnit _ampUnit_current = AmpDisplayUnit.Acceleration;   // Currently plotted units
        /// <summary>
        /// Used only when _mixedUnits is true. The entry at the notifying set's index is added as
        /// one extra overlay line.
        /// </summary>
        protected List<string> _listCursorOvlyUnitStr; // Measurements units
        protected bool _mixedUnits = false;
        /// <summary>
        /// Nesting depth of AccumulateDetails(true) calls. UpdatePlotDetails runs when it falls
        /// back to zero.
        /// </summary>
        protected int _accumDetails = 0;

        /// <summary>
        /// The last axis units seen, kept so a cursor refresh is forced only on a real change. Both
        /// start null, so the first unit change on a frequency or time axis always forces one.
        /// </summary>
        private FrequencyAxis.FrequencyUnits? _freqUnits = null;
        private TimeAxis.TimeUnits? _timeUnits = null;
        /// <summary>
        /// When true, the second dimension of the difference row shows a frequency, the reciprocal
        /// of the X spacing, instead of a value difference.
        /// </summary>
        protected bool _diffAmpToFreq = false;

        protected abstract void UpdatePlotDetails();
        protected abstract void OnResetScale(bool ctxClick = false);
        protected abstract void DisplayTraces(bool isSetData = false);
        protected abstract void AdjustRange();
        public abstract Bitmap CopyCompositePlot(bool copyToClipboard, Size requestedSize);
        public abstract bool GetLimits_Local(out double ampMin, out double ampMax, out AmpDisplayUnit ampUnit,
            out object xMin, out object xMax, out AmpDisplayUnit? xUnit);
        public abstract void GetUserLimits_Local(out double? ampUMin, out double? ampUMax, out DateTime? ampUSet, out AmpDisplayUnit ampUnit,
            out object xUMin, out object xUMax, out DateTime? xUset, out AmpDisplayUnit? xUnit);

        public event PointSyncRequestHandler PointSyncRequest;

        /// <summary>
        /// Builds the plot and overlay, stores the delegates and subscribes to the plot's events.
        /// Only the image list is read from imageProvider.
        /// </summary>
        public BaseCascadePlot(IPlotManager pltMgr, ImageProvider imageProvider, SetupOptionsRequestedDelegate sord, PlotType type, SaveCompositeCascadePlotImageDelegate scpid, LocatePlotDelegate lpd, enFreqUnits defFreqUnits)
        {
            InitializeComponent();

            _pltMgr = pltMgr;

            // The process name is kept for the exact string comparison in IsAcquisition.
            System.Diagnostics.Process currProc = System.Diagnostics.Process.GetCurrentProcess();
            _appName = currProc.ProcessName;

            plot = new QuavirexPlotCascade();
            plot.Name = "plot";
            this.panelPlot.Controls.Add(plot);
            plot.Dock = System.Windows.Forms.DockStyle.Fill;
            plot.AllowDrop = true;
            // Read once here. Later changes on the manager are not copied to the plot by this
            // class.
            plot.TouchUIMode = _pltMgr.TouchUIMode;

            ImageList imageList = imageProvider.GetImageList(enButtonSize.Small, false);

            panelWarn.BackColor = Color.Transparent;
            panelWarn.BackgroundImageLayout = ImageLayout.Center;
            // The warning panel gets this icon but starts hidden with an empty tooltip.
            panelWarn.BackgroundImage = imageList.Images[139];
            panelWarn.Visible = false;
            toolTip.SetToolTip(panelWarn, string.Empty);

            panelPlot.Visible = true;

            _scpid = scpid;
            _lpd = lpd;
            _sord = sord;
            dp = defFreqUnits;

            plot.KeyDown += new KeyEventHandler(Plot_KeyDown);
            plot.PointSelected += new QuavirexPlot.PointSelectDelegate(Plot_PointSelected);
            plot.CursorMoved += new QuavirexPlot.CursorMoveDelegate(Plot_CursorMoved);
            plot.ReferenceCursorMoved += new QuavirexPlot.CursorMoveDelegate(Plot_ReferenceCursorMoved);
            plot.AxisUnitChange += new QuavirexPlot.AxisUnitChangeDelegate(Plot_AxisUnitChange);
            plot.RightClicked += new QuavirexPlot.RightClickDelegate(Plot_RightClicked);
            plot.Click += Plot_Click;
            plot.GotFocus += Plot_GotFocus;
            plot.LostFocus += Plot_LostFocus;
            plot.AxisUserLimitChange += new QuavirexPlot.AxisUserLimitChangeDelegate(Plot_AxisUserLimitChange);

            _dataDisplayed = false;
            _type = type;
            // NoDataMessage is virtual and is read inside the base constructor, so an override
            // runs before the derived constructor body and must not depend on fields set there.
            labelNoData.Text = this.NoDataMessage;

            _traceDataSets = null;
            _tracesChanged = true;

            _ignoreObjSelection = false;

            // The setup, the overlay pane changes and the overlay registration below are batched
            // until EndUpdate.
            plot.BeginUpdate();

            // Setup plot.
            QuavirexPlotSetup.SetupCascadePlot(plot);

            // Create info cursor overlay
            plot.EnableMeasurementOverlay(MeasurementOverlays.Right);
            OverlayPane paneCursor = plot.GetOverlayPane(OverlayPaneType.Right);
            paneCursor.SizingString = "Spectrum Start:";
            paneCursor.ShowFrame = false;

            plot.ClearOverlays();

            _ovlyCursor = new MeasurementOverlay("cursor");
            // The overlay starts as a single blank line. NotifyFilter limits callbacks to active
            // and reference cursor updates.
            _ovlyCursor.SetText(1, new string[] { " " });
            _ovlyCursor.SkipLines = 1;
            _ovlyCursor.PaneBottom = true;
            _ovlyCursor.TextAlignment = StringAlignment.Near;
            _ovlyCursor.SizingString = "AMP - X / AMP - Y";
            _ovlyCursor.NotifyCallback = OvlyCursorNotificationCatcher;
            _ovlyCursor.NotifyFilter = MeasurementOverlay.OverlayUpdates.Cursor | MeasurementOverlay.OverlayUpdates.RefCursor;
            plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlyCursor);
            plot.EndUpdate();

        }

        /// <summary>
        /// Forwards a user axis-limit change to _usd when one is set.
        /// </summary>
        private void Plot_AxisUserLimitChange(object oSender)
        {
            _usd?.Invoke();
        }


        #region Local functions

        private void Plot_LostFocus(object sender, EventArgs e)
        {
            // Each focus or click handler passes the plot and this control's PlotType, so the
            // manager can tell which plot acted.
            _pltMgr.OnPlotActiveAction(plot, PlotActiveAction.LostFocus, _type);
        }

        private void Plot_GotFocus(object sender, EventArgs e)
        {
            _pltMgr.OnPlotActiveAction(plot, PlotActiveAction.GotFocus, _type);
        }

        protected virtual void Plot_Click(object sender, EventArgs e)
        {
            _pltMgr.OnPlotActiveAction(plot, PlotActiveAction.Click, _type);
        }

        public IPlotManager PlotManager
        {
            get
            {
                return _pltMgr;
            }
        }

        public bool IsAcquisition
        {
            get
            {
                // Exact, case-sensitive match on the process name. When true,
                // AddBaseContextMenuItems leaves out the Save Image menu.
                return _appName == "QUAVIREX Acquisition";
            }
        }

        protected void InitExportBitmap()
        {
            // Passes false and -1 sizes to the plot's export-bitmap setup.
            plot.InitExportBitmap(false, -1, -1);
        }

        public enFreqUnits DefaultFrequencyUnits
        {
            get
            {
                return dp;
            }
            set
            {
                dp = value;
            }
        }

        public string PlotName
        {
            get
            {
                return plot.Name;
            }

            set
            {
                plot.Name = value;
            }
        }

        #endregion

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

        #region Accumulate details calls

        /// <summary>
        /// Brackets batches of changes. For example, true, true, false leaves the counter at 1 with
        /// no update, and a further false drops it to 0 and calls UpdatePlotDetails. An unbalanced
        /// false at 0 drops it to -1, still updates, then clamps the counter back to 0.
        /// </summary>
        public void AccumulateDetails(bool accum)
        {
            if (accum == true)
            {
                _accumDetails++;
            }
            else
            {
                _accumDetails--;

                if (_accumDetails <= 0)
                {
                    UpdatePlotDetails();

                    if (_accumDetails < 0)
                    {
                        _accumDetails = 0;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Directions other than X and Y give an empty string.
        /// </summary>
        public string DirectionString(enDirection dir)
        {
            switch (dir)
            {
                case enDirection.X:
                    return "X";
                case enDirection.Y:
                    return "Y";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A cursor refresh is forced only when the frequency or time display unit differs from the
        /// remembered one, so the overlay text is reformatted in the new units. UpdatePlotDetails
        /// runs on every unit-change event, even while AccumulateDetails is nesting.
        /// </summary>
        private void Plot_AxisUnitChange(object oSender, PlotAxis axis, QuavirexPlot.AxisUnitChangeType type, bool userSet)
        {
            if (plot.XAxis is FrequencyAxis)
            {
                FrequencyAxis freqAxis = (FrequencyAxis)plot.XAxis;
                if (_freqUnits != freqAxis.FrequencyDisplay)
                {
                    _freqUnits = freqAxis.FrequencyDisplay;
                    plot.ForceCursorUpdate();
                }
            }
            else if (plot.XAxis is TimeAxis)
            {
                TimeAxis timeAxis = (TimeAxis)plot.XAxis;
                if (_timeUnits != timeAxis.TimeDisplay)
                {
                    _timeUnits = timeAxis.TimeDisplay;
                    plot.ForceCursorUpdate();
                }
            }

            UpdatePlotDetails();
        }

        /// <summary>
        /// Hook for derived classes to move or resize their labels once the overlay line count and
        /// hidden state are known. The base class does nothing here.
        /// </summary>
        protected virtual void CursorDisplayLinesAdjust(int lines, bool hidden)
        {
        }

        /// <summary>
        /// Builds the cursor overlay as pairs of rows, a names row then a values row, for the
        /// cursor, the reference cursor and their difference. Any notification that is not a
        /// NotifyInfoCursor yields one hidden blank line. It always returns true.
        /// </summary>
        protected virtual bool OvlyCursorNotificationCatcher(object oSender, MeasurementOverlay.OverlayUpdates type,
            object oInfo, out int lines, out string[] text, out bool hide)
        {
            hide = false;

            NotifyInfoCursor nfo = oInfo as NotifyInfoCursor;
            if (nfo != null)
            {
                // Display formats for the X and Y values, used only to print the difference
                // values.
                string[] strFmts = new string[2];
                plot.GetAxisCursInfoFormat(PlotAxis.X, out strFmts[0]);
                plot.GetAxisCursInfoFormat(PlotAxis.Y, out strFmts[1]);

                // Get cursor and Reference cursor ...

                // Calculate the number of lines ...

                string[] strNames = { string.Empty, string.Empty, string.Empty };
                object[] cursorXs = new object[3];
                object[] refCursorXs = new object[3];
                object[] cursorXvalues = new object[3];
                object[] refCursorXvalues = new object[3];
                string[] strCursorXvalues = { string.Empty, string.Empty, string.Empty };
                string[] strRefCursorXvalues = { string.Empty, string.Empty, string.Empty };

                // Axis names
                plot.GetCoordinateNames(out strNames);

                // Cursor info
                plot.GetCursorTransf(out cursorXs[0], out cursorXs[1], out cursorXs[2]);

                // Reference Cursor info
                plot.GetReferenceCursorTransf(out refCursorXs[0], out refCursorXs[1], out refCursorXs[2]);

                // Delta info
                if (_diffAmpToFreq)
                {
                    // Raw cursor values are fetched only when needed for the reciprocal-frequency
                    // difference.
                    plot.GetCursor(out cursorXvalues[0], out cursorXvalues[1], out cursorXvalues[2]);

                    plot.GetReferenceCursor(out refCursorXvalues[0], out refCursorXvalues[1], out refCursorXvalues[2]);
                }

                // The coordinate arrays hold three entries, but only two dimensions are ever
                // formatted.
                if (plot.Dimensions > 2)
                {
                    throw new Exception("More than 2 dimensions not supported!");
                }

                // Line counts work out as follows: cursor only gives 2, cursor plus reference
                // gives 6 (cursor, reference and difference pairs), reference only gives 2, and
                // neither gives 0, which leaves an empty text array.
                lines = 0;
                lines += 0;

                // Adjust lines to overlay
                if (cursorXs[0] != null)
                {
                    plot.GetCoordinateStrings(cursorXs, out strCursorXvalues);
                    lines += 2;
                    // The reference and difference rows are counted only when an active cursor is
                    // also present. When only the reference cursor is shown, its two rows are
                    // counted below.
                    if (refCursorXs[0] != null)
                    {
                        plot.GetCoordinateStrings(refCursorXs, out strRefCursorXvalues);
                        lines += 4;
                    }
                }
                else if (refCursorXs[0] != null)
                {
                    plot.GetCoordinateStrings(refCursorXs, out strRefCursorXvalues);
                    lines += 2;
                }

                // Fill in lines
                text = new string[lines];
                int index = 0;

                // Cursor info
                if (cursorXs[0] != null)
                {
                    // With two dimensions and names A and B, this produces "A / B" and "    x /
                    // y". The array entries start null, which string concatenation treats as
                    // empty.
                    for (int iDim = 0; iDim < plot.Dimensions; iDim++)
                    {
                        if (iDim == 0)
                        {
                            text[index + 1] += _PAD; // Add offset for values row
                        }
                        if (iDim > 0)
                        {
                            text[index] += " / ";
                            text[index + 1] += " / ";
                        }
                        // Cursor name
                        text[index] += strNames[iDim];
                        // Cursor value
                        text[index + 1] += strCursorXvalues[iDim];
                    }
                    index += 2;

                    // Reference cursor info
                    if (refCursorXs[0] != null)
                    {
                        // Reference cursor
                        for (int iDim = 0; iDim < plot.Dimensions; iDim++)
                        {
                            if (iDim == 0)
                            {
                                text[index] += "Ref-";
                                text[index + 1] += _PAD; // Add offset for values row
                            }
                            if (iDim > 0)
                            {
                                text[index] += " / ";
                                text[index + 1] += " / ";
                            }
                            // Cursor name
                            text[index] += strNames[iDim];
                            // Cursor value
                            text[index + 1] += strRefCursorXvalues[iDim];
                        }
                        index += 2;

                        // Delta
                        for (int iDim = 0; iDim < plot.Dimensions; iDim++)
                        {
                            if (iDim == 0)
                            {
                                text[index] += "Dif-";
                                text[index + 1] += _PAD; // Add offset for values row
                            }
                            if (iDim > 0)
                            {
                                text[index] += " / ";
                                text[index + 1] += " / ";
                            }
                            // The X spacing is turned into a frequency. For example, a cursor at
                            // 0.5 and a reference at 0.3 give 1/0.2 = 5.00 in Hz, or 300.00 when
                            // dp is CPM. Equal X positions divide by zero and give infinity rather
                            // than an exception.
                            if (_diffAmpToFreq && iDim == 1)
                            {
                                if (dp == enFreqUnits.Hz)
                                {
                                    text[index] += Resources.ID_Hz;
                                }
                                else
                                {
                                    text[index] += Resources.ID_CPM;
                                }
                                double valCCalc = 1.0 / Math.Abs(DrawingMath.ToDouble(cursorXvalues[0]) - DrawingMath.ToDouble(refCursorXvalues[0]));
                                if (dp == enFreqUnits.CPM)
                                {
                                    valCCalc *= 60.0;
                                }
                                text[index + 1] += valCCalc.ToString("0.00");
                            }
                            else
                            {
                                // Cursor name
                                text[index] += strNames[iDim];

                                // Cursor value
                                double valD = Math.Abs(double.Parse(strCursorXvalues[iDim]) - double.Parse(strRefCursorXvalues[iDim]));
                                // The difference is parsed back from the formatted coordinate
                                // strings using double.Parse under the current culture, so those
                                // strings must parse as plain numbers. Taking the absolute value
                                // makes the order of the two cursors irrelevant.
                                text[index + 1] += valD.ToString(strFmts[iDim]);
                            }
                        }
                        index += 2;
                    }
                }
                else if (refCursorXs[0] != null)
                {
                    // Just reference cursor info
                    // Reference cursor
                    for (int iDim = 0; iDim < plot.Dimensions; iDim++)
                    {
                        if (iDim == 0)
                        {
                            text[index] += "Ref-";
                            text[index + 1] += _PAD; // Add offset for values row
                        }
                        if (iDim > 0)
                        {
                            text[index] += " / ";
                            text[index + 1] += " / ";
                        }
                        // Cursor name
                        text[index] += strNames[iDim];
                        // Cursor value
                        text[index + 1] += strRefCursorXvalues[iDim];
                    }
                    index += 2;
                }
            }
            else
            {
                // Without cursor info the overlay keeps one blank line and is hidden.
                lines = 0;
                lines += 1; // extra line just in case ...
                text = new string[] { " " };
                hide = true;
            }

            // Add mixed unit string if needed ...
            if (text.Length > 1 && _mixedUnits && _listCursorOvlyUnitStr.Count > nfo.set)
            {
                // Reached only when at least one cursor row pair exists, which also means nfo is
                // non-null. The unit string for the notifying set is added as the last line.
                lines += 1; // Add a line

                var templist = text.ToList();
                templist.Add(_listCursorOvlyUnitStr[nfo.set]);
                text = templist.ToArray();
            }

            // Adjust label position
            CursorDisplayLinesAdjust(lines, hide);

            return true;
        }


        private void Plot_RightClicked(object oSender, PointF pt, QuavirexPlot.PlotClickType type, ref ContextMenuStrip mnuContextMenu)
        {
            // Clicks on either axis or on the cursor info add nothing to the menu here.
            if (type == QuavirexPlot.PlotClickType.X_Axis ||
                type == QuavirexPlot.PlotClickType.Y_Axis ||
                type == QuavirexPlot.PlotClickType.CursorInfo)
            {
                return;
            }
            else
            {
                FormContextMenu(type, pt, ref mnuContextMenu);
            }
        }

        /// <summary>
        /// Override point for menus. Derived classes can add their own items before or after
        /// calling AddBaseContextMenuItems.
        /// </summary>
        protected virtual void FormContextMenu(QuavirexPlot.PlotClickType type, PointF pt, ref ContextMenuStrip menu)
        {
            AddBaseContextMenuItems(type, ref menu);
        }


        /// <summary>
        /// Item order is Copy, then Save Image (outside acquisition only, with Include Asset Image
        /// only while a recording is current), then a separator, Reset Scale, Set Reference Cursor
        /// (differential cursor mode only) and Clear Cursors.
        /// </summary>
        protected void AddBaseContextMenuItems(QuavirexPlot.PlotClickType type, ref ContextMenuStrip menu)
        {
            ToolStripMenuItem itemCopy = new ToolStripMenuItem("Copy", null,
                new EventHandler(OnCopyPlot));
            menu.Items.Add(itemCopy);

            if (IsAcquisition == false)
            {
                ToolStripMenuItem itemSaveImage = new ToolStripMenuItem("Save Image");
                menu.Items.Add(itemSaveImage);

                ToolStripMenuItem subItemSaveVibPltOnly = new ToolStripMenuItem("Vibration Plot Only", null, new EventHandler(OnSaveImage_VibOnly));
                itemSaveImage.DropDownItems.Add(subItemSaveVibPltOnly);

                if (_pltMgr.CurrentRecording != null)
                {
                    ToolStripMenuItem subItemSaveAsset = new ToolStripMenuItem("Include Asset Image", null, new EventHandler(OnSaveImage_IncAsset));
                    itemSaveImage.DropDownItems.Add(subItemSaveAsset);
                }


            }

            menu.Items.Add("-");

            ToolStripMenuItem itemReset = new ToolStripMenuItem("Reset Scale", null, new EventHandler(OnResetScaleClick));
            menu.Items.Add(itemReset);

            if ((plot.CursorMode & PlotCursorMode.Differential) != 0)
            {
                ToolStripMenuItem itemSetRefCursor = new ToolStripMenuItem("Set Reference Cursor", null, new EventHandler(OnSetRefCursor), Keys.Control | Keys.R);
                // Enabled only while an active cursor is shown, because OnSetRefCursor needs its
                // position.
                itemSetRefCursor.Enabled = plot.ActiveCursorDisplayed;
                menu.Items.Add(itemSetRefCursor);
            }

            ToolStripMenuItem itemClearCursors = new ToolStripMenuItem("Clear Cursors", null, new EventHandler(OnClearCursors));
            itemClearCursors.Enabled = plot.CursorsDisplayed;
            menu.Items.Add(itemClearCursors);
        }

        /// <summary>
        /// The cursor handlers share one flag, so a single suppression swallows whichever of these
        /// events arrives first.
        /// </summary>
        private void Plot_CursorMoved(object oSender, int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
        {
            if (_ignoreObjSelection == true)
            {
                _ignoreObjSelection = false;
                return;
            }

            UpdateCursorPosition(isBump);
        }

        private void Plot_ReferenceCursorMoved(object oSender, int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
        {
            if (_ignoreObjSelection == true)
            {
                _ignoreObjSelection = false;
                return;
            }

            UpdateReferenceCursorPosition(isBump);
        }


        private void Plot_PointSelected(object oSender, int iSet, int iPoint, object oX, object oY, object oZ, bool isBump)
        {
            if (_ignoreObjSelection == true)
            {
                _ignoreObjSelection = false;
                return;
            }

            UpdateCursorPosition(isBump);
        }

        /// <summary>
        /// Space is marked handled on the plot, so it goes no further. It is also written to the
        /// trace output.
        /// </summary>
        protected virtual void Plot_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space)
            {
                System.Diagnostics.Trace.WriteLine("Space");
                e.Handled = true;
            }
        }

        protected virtual string NoDataMessage
        {
            get
            {
                return "No Data to Display";
            }
        }

        protected virtual string CalculatingMessage
        {
            get
            {
                return "Calculating...";
            }
        }

        public bool IsHistoricalPlot
        {
            get
            {
                return _isHistoricalPlot;
            }

            set
            {
                _isHistoricalPlot = value;
            }
        }

        /// <summary>
        /// Raises PointSyncRequest with this control as sender. Either argument may be null.
        /// </summary>
        protected virtual void NotifyPointSyncRequest(int? index, float? value)
        {
            if (PointSyncRequest != null)
            {
                PointSyncRequest(this, index, value);
            }
        }

        #region Updated cursor position after user interaction

        /// <summary>
        /// Empty hooks. Derived classes react to user cursor moves here, and isBump is passed
        /// through from the plot event.
        /// </summary>
        protected virtual void UpdateCursorPosition(bool isBump)
        {
        }

        protected virtual void UpdateReferenceCursorPosition(bool isBump)
        {

        }

        protected virtual void OnResetScaleClick(object obj, EventArgs args)
        {
            OnResetScale(true);
        }

        /// <summary>
        /// Turns the active cursor into the reference cursor. The active cursor is cleared first,
        /// then the reference is placed at its set, point pair and fraction. Nothing happens when
        /// no cursor position is available.
        /// </summary>
        protected virtual void OnSetRefCursor(object obj, EventArgs args)
        {
            int setNo, pt0, pt1;
            float xFract;
            if (plot.GetCursor(out setNo, out pt0, out pt1, out xFract))
            {
                plot.ClearActiveCursor();
                plot.ReferenceCursorToPosition(setNo, pt0, pt1, xFract);
            }
        }

        #endregion

        #region Data

        /// <summary>
        /// Only a change to true drops _traceDataSets. Setting true while it is already true leaves
        /// the cache as it is.
        /// </summary>
        protected bool TracesChanged
        {
            get
            {
                return _tracesChanged;
            }
            set
            {
                if (_tracesChanged != value)
                {
                    _tracesChanged = value;

                    if (_tracesChanged == true)
                    {
                        _traceDataSets = null;
                    }
                }
            }
        }
        /// <summary>
        /// The default ignores both the overlay and rpm and redraws every trace.
        /// </summary>
        protected virtual void DisplayDataOverlay(BaseOverlayTrace ovly, double rpm)
        {
            DisplayTraces();
        }

        #endregion

        protected virtual void OnClearCursors(object obj, EventArgs args)
        {
            plot.ClearCursors();
        }

        /// <summary>
        /// The range is recomputed before the scale is reset, so the reset works on the range left
        /// after the overlays.
        /// </summary>
        protected virtual void OnClearOverlays(object obj, EventArgs args)
        {
            AdjustRange();
            OnResetScale();
        }

        public virtual void ClearAllCursors()
        {
            plot.ClearCursors();
        }

        public virtual void ClearData()
        {
            plot.ClearData();
            _dataDisplayed = false;
        }

        public bool DataDisplayed
        {
            get
            {
                return _dataDisplayed;
            }
        }

        private void OnSetupOptions(object obj, EventArgs args)
        {
            _sord.Invoke();
        }

        #region Docking Menu

        /// <summary>
        /// Both copy paths put the composite image on the clipboard at its default size and discard
        /// the returned bitmap.
        /// </summary>
        private void OnCopyPlot(object sender, EventArgs args)
        {
            CopyCompositePlot(true, Size.Empty);
        }

        protected virtual void OnCopyPlotHandler(Keys key, Keys modifier)
        {
            CopyCompositePlot(true, Size.Empty);
        }

        /// <summary>
        /// Ctrl+R does nothing unless an active cursor is displayed.
        /// </summary>
        protected virtual void OnCtrlRHandler(Keys key, Keys modifier)
        {
            // Set Reference cursor
            if (plot.ActiveCursorDisplayed)
            {
                OnSetRefCursor(null, null);
            }
        }

        #endregion

        /// <summary>
        /// The plot bitmap goes through a PNG round trip in memory. The returned Image is a copy
        /// of the one read back, so it outlives the stream, and the caller owns it.
        /// </summary>
        protected Image CopyBaseCascadePlot()
        {
            ImageFormat iFormat = ImageFormat.Png;
            Image plotImg = null;

            using (System.IO.MemoryStream memory = new System.IO.MemoryStream())
            {
                plot.GetPlotBitmap().Save(memory, iFormat);
                using (Image loaded = Image.FromStream(memory))
                {
                    plotImg = new Bitmap(loaded);
                }
            }

            return plotImg;
        }

        #region Save Plot Image Routines

        /// <summary>
        /// Both save handlers do nothing without a delegate. They pass this control so the delegate
        /// can render it.
        /// </summary>
        private void OnSaveImage_VibOnly(object sender, EventArgs args)
        {
            if (_scpid != null)
            {
                _scpid(enSaveImageType.CurrentPlot_VibPlotOnly, this);
            }
        }

        private void OnSaveImage_IncAsset(object sender, EventArgs args)
        {
            if (_scpid != null)
            {
                _scpid(enSaveImageType.CurrentPlot_IncludeAsset, this);
            }
        }

        #endregion

        #region External Limits

        /// <summary>
        /// Stores the external limits, marks traces changed so the cached data sets are dropped,
        /// turns external limits on and redraws. The X limits and unit default to null.
        /// </summary>
        public virtual void SetLimits_Extern(double ampMin, double ampMax, AmpDisplayUnit ampUnit,
            object xMin = null, object xMax = null, AmpDisplayUnit? xUnit = null)
        {
            TracesChanged = true;

            _minAmp_extern = ampMin;
            _maxAmp_extern = ampMax;
            _ampUnit_extern = ampUnit;
            _minX_extern = xMin;
            _maxX_extern = xMax;
            _xUnit_extern = xUnit;
            _useExternalLimits = true;
            DisplayTraces();
        }

        /// <summary>
        /// Switches to the stored values without changing them. Before any SetLimits_Extern call
        /// they are zero amplitudes in Acceleration with null X limits.
        /// </summary>
        public virtual void UseExternalLimits()
        {
            _useExternalLimits = true;
            DisplayTraces();
        }

        public virtual void UseLocalLimits()
        {
            _useExternalLimits = false;
            DisplayTraces();
        }

        #endregion

        /// <summary>
        /// By default there are no overlays. The sentinel extreme is returned with false, so it
        /// cannot win a max comparison; OverlaysMinAmpl works the same way for a min comparison.
        /// </summary>
        protected virtual bool OverlaysMaxAmpl(out float maxAmp)
        {
            maxAmp = float.MinValue;
            return false;
        }

        protected virtual bool OverlaysMinAmpl(out float minAmp)
        {
            minAmp = float.MaxValue;
            return false;
        }

        /// <summary>
        /// Exposes the cascade plot through its QuavirexPlotXY base type.
        /// </summary>
        public QuavirexPlotXY Plot
        {
            get { return plot; }
        }

        #region Event Handers

        /// <summary>
        /// Arrow keys, with or without Shift, are reported as input keys so they reach OnKeyDown
        /// instead of moving focus between controls.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Up | Keys.Shift:
                case Keys.Down | Keys.Shift:
                case Keys.Left | Keys.Shift:
                case Keys.Right | Keys.Shift:
                    return true;
            }

            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The base call goes first, so KeyDown subscribers run before Ctrl+C copies or Ctrl+R
            // sets the reference cursor.
            base.OnKeyDown(e);
            switch (e.KeyCode)
            {
                case Keys.C:
                    if (e.Control == true)
                    {
                        OnCopyPlotHandler(e.KeyCode, e.Modifiers);
                    }
                    break;

                case Keys.R:
                    if (e.Control == true)
                    {
                        OnCtrlRHandler(e.KeyCode, e.Modifiers);
                    }
                    break;
            }
        }


        #endregion

        private void BaseCascadePlot_Load(object sender, EventArgs e)
        {
            // ParentForm must already exist when the control loads, or this line throws.
            this.ParentForm.VisibleChanged += ParentForm_VisibleChanged;
        }

        private void ParentForm_VisibleChanged(object sender, EventArgs e)
        {
            // ParentForm can be null by the time the event fires, and that case counts as not
            // visible.
            bool visible = (this.ParentForm != null && this.ParentForm.Visible);
            HandleFormVisibleChanged(visible);
        }

        /// <summary>
        /// Hook for derived classes, given whether the parent form is visible. The base class does
        /// nothing here.
        /// </summary>
        protected virtual void HandleFormVisibleChanged(bool isVisible)
        {
        }
    }
}
