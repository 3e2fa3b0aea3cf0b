/*
 * Shows the difference between two ROI waveforms in a popup plot, under a drawn header that says
 * which ROI and direction is subtracted from which. The constructor builds the plot, its three
 * right-pane measurement overlays and the mouse and key hooks. SetData must run next: it draws the
 * header bitmap, loads the values and fills the overlays, and CopyPlot, LabelShort and LabelLong
 * all depend on what it stores. Plot cursor changes reach OvlyCursorNotificationCatcher, whose
 * line count feeds PreventOverlayCollisions so the other overlays give way when the form is short.
 * Label and type strings are built lazily into fields that SetData resets to null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Shared.Controls.Properties;
using System.Diagnostics;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Popup window that plots one precomputed difference data set and offers export, copy,
    /// save-image, rescale and cursor commands from the plot's context menu.
    /// </summary>
    public class RoiDifferencePlotPopup : Form
    {
        #region Members
        /// <summary>
        /// Plot manager that supplies the touch-mode flag, the current-recording check and the
        /// export and save-image handlers.
        /// </summary>
        private IPlotManager _pltMgr;
        private QuavirexPlotXY _plot;
        /// <summary>
        /// Header image drawn in SetData. It is shown as pnlHeader's background and is stacked
        /// above the plot image in CopyPlot, so CopyPlot needs SetData to have run first.
        /// </summary>
        private Bitmap _bmpLabel;

        private ScaledDataSetF _diffVals;
        /// <summary>
        /// Sample offset passed to SetData, added to the data set's own Offset to place the first
        /// sample on the x axis.
        /// </summary>
        private int _timeOffset;
        private Roi _roi;
        private Roi _altRoi;
        /// <summary>
        /// Sample spacing taken from the primary ROI's calculation container; it sets the x step of
        /// the plotted data and the x-cursor readout precision.
        /// </summary>
        private double _deltaTime;
        private double _rpm;
        /// <summary>
        /// X position of the first sample, (_timeOffset + _diffVals.Offset) * _deltaTime; the
        /// export handler receives it too.
        /// </summary>
        private double _firstTime;

        private bool _defTimeRevs;
        /// <summary>
        /// Makes SetData pick the x-axis display unit only on its first call, so later calls leave
        /// the axis unit as it is.
        /// </summary>
        private bool _xUnitsInitialized = false;
        /// <summary>
        /// Only read in the cursor callback, where it chooses the Hz or CPM label and whether the
        /// frequency is multiplied by 60.
        /// </summary>
        private enFreqUnits _defFreqUnits;

        private MeasurementOverlay _ovlyMaxPkPk;
        private MeasurementOverlay _ovlyErr;
        private MeasurementOverlay _ovlyCursor;
        /// <summary>
        /// Starts true so the collision check reserves no cursor lines until the cursor callback
        /// has reported some.
        /// </summary>
        private bool _cursorHidden = true;

        private int _errorCount;
        private double _errorPercent;

        /// <summary>
        /// Callback invoked by OnKeyDown when Ctrl+C is pressed; SetKeyHandlers sets it and it may
        /// stay null.
        /// </summary>
        private KeyDelegate _cpd;

        /// <summary>
        /// Indent placed in front of value lines in the overlays so values sit under their labels.
        /// </summary>
        protected const string _PAD = "    ";

        private enDirectionCombination _directionCombination;
        private ExportContainer_Base _expCont;
        private enDirection _dir;
        private enDirection _altDir;
        private enDirection _diffDir;   //direction of difference data (not the same as _dir or _altDir if direction combination is used!)
        private bool _absolute;

        /// <summary>
        /// The four label and type caches are built on first use. Null or empty means "rebuild",
        /// and SetData clears them so new directions and ROIs show up.
        /// </summary>
        private string _typeShort;
        private string _typeLong;
        private string _labelShort;
        private string _labelLong;

        /// <summary>
        /// When true, the cursor difference line shows the second dimension as a frequency from the
        /// x spacing of the two cursors, instead of an amplitude difference.
        /// </summary>
        protected bool _diffAmpToFreq;
        /// <summary>
        /// Line count last reported by the cursor overlay callback; PreventOverlayCollisions
        /// subtracts it from the lines available.
        /// </summary>
        private int _cursorLines;
        #endregion

        #region Constructors
        /// <summary>
        /// Needs roi and its CalculationContainer to be non-null, because both are read before
        /// anything else. Data is loaded later by SetData.
        /// </summary>
        public RoiDifferencePlotPopup(ExportContainer_Base ec, IPlotManager pltMgr, Roi roi)
        {
            // Must come first, because the plot control below is added to pnlPlot, which this
            // creates.
            InitializeComponent();

            _expCont = ec;
            _pltMgr = pltMgr;
            _roi = roi;

            // default setup
            _deltaTime = _roi.CalculationContainer.DeltaTime;

            // create plot control
            this._plot = new QuavirexPlotXY();
            this._plot.Name = "plot";
            this._plot.Dock = DockStyle.Fill;
            // The plot fills the plot panel, so it resizes with the anchored panel.
            pnlPlot.Controls.Add(_plot);

            // All plot setup up to EndUpdate happens inside one update batch. The x-cursor readout
            // gets an optional fourth digit when the spacing rounds to zero at three places:
            // 0.0002 yields "0.000#", while 0.01 keeps "0.000".
            _plot.BeginUpdate();
            //setup one ROI waveform data plot
            QuavirexPlotSetup.SetupWaveformPlot(_plot, _roi, true);

            //override defaults for this plot (no symmetric scaling)
            ((NumericAxis)_plot.YAxis).SymmetricAboutZero = false;

            //calc initial x-axis cursor info text format
            //  certain deltatimes do not need as much precision
            if (Math.Round(_deltaTime, 3) == 0)
                _plot.SetAxisCursInfoFormat(PlotAxis.X, "0.000#");
            else
                _plot.SetAxisCursInfoFormat(PlotAxis.X, "0.000");

            //activate differential cursors
            _plot.CursorMode = PlotCursorMode.Differential;

            //set function to handle autoscaling
            _plot.AxisAutoscaleOverride = new QuavirexPlot.AxisAutoscaleDelegate(AxisAutoscaleHandler);

            // set up plot's measurement overlays
            _plot.ClearOverlays();

            // set up 'max pk-pk' measurement overlay
            _ovlyMaxPkPk = new MeasurementOverlay("maxPkPk");
            // Two lines, a label and a blank placeholder value; SetData replaces the placeholder
            // with the measured peak-to-peak value.
            _ovlyMaxPkPk.SetText(2, "Max Pk-Pk:", " ");
            _ovlyMaxPkPk.TextAlignment = StringAlignment.Near;
            // Sizing string the overlay uses to reserve width in the right pane.
            _ovlyMaxPkPk.SizingString = "Max Pk-Pk:X";
            _plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlyMaxPkPk);

            // Exceptions overlay, red and hidden at first; SetData shows it only when the error
            // count is above zero.
            _ovlyErr = new MeasurementOverlay("exceptions");
            _ovlyErr.SetText(2, _PAD, _PAD);
            _ovlyErr.TextAlignment = StringAlignment.Near;
            _ovlyErr.SizingString = "Exceptions:X";
            _ovlyErr.TextColor = Color.Red;
            _ovlyErr.Hidden = true;
            _plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlyErr);

            // enable the overlay
            _plot.EnableMeasurementOverlay(MeasurementOverlays.Right);

            // trick the overlay to draw below y axis labels
            OverlayPane pane = _plot.GetOverlayPane(OverlayPaneType.Right);
            pane.SizingString = "Spectrum Start:";
            pane.ShowFrame = false;

            // set up 'cursor position' measurement overlay
            _ovlyCursor = new MeasurementOverlay("cursor");
            // One blank line until the cursor callback supplies text. The overlay skips a line and
            // sits at the bottom of the pane.
            _ovlyCursor.SetText(1, " ");
            _ovlyCursor.SkipLines = 1;
            _ovlyCursor.PaneBottom = true;
            _ovlyCursor.TextAlignment = StringAlignment.Near;
            _ovlyCursor.SizingString = "AMP - X / AMP - Y";
            // The plot calls OvlyCursorNotificationCatcher only for active-cursor and
            // reference-cursor updates, and uses the lines it returns as this overlay's text.
            _ovlyCursor.NotifyCallback = new MeasurementOverlayNotifyDelegate(OvlyCursorNotificationCatcher);
            _ovlyCursor.NotifyFilter = MeasurementOverlay.OverlayUpdates.Cursor | MeasurementOverlay.OverlayUpdates.RefCursor;
            // add the overlay
            _plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlyCursor);

            // Closes the update batch opened by BeginUpdate; the plot applies the whole setup at
            // this point.
            _plot.EndUpdate();

            // KeyDown handles Space; RightClicked builds the context menu through FormContextMenu.
            _plot.KeyDown += new KeyEventHandler(Plot_KeyDown);
            _plot.RightClicked += new QuavirexPlot.RightClickDelegate(Plot_RightClicked);
            
            //reset init display flag
            _xUnitsInitialized = false;

            //set "touch UI mode" switch
            _plot.TouchUIMode = pltMgr.TouchUIMode;
        }
        #endregion

        #region Data and Controls Initialization
        /// <summary>
        /// Loads a difference data set and redraws everything that depends on it. For example,
        /// tOffset 100, a data Offset of 20 and a spacing of 0.001 place the first sample at x =
        /// 0.12. errorCount and errorPercent default to zero, which hides the exceptions overlay.
        /// </summary>
        public void SetData(ScaledDataSetF diffVals, int tOffset, enDirection dir, 
            Roi altRoi, enDirection altDir, enDirection difDir, bool isAbsolute, double rpm, 
                bool defTimeRevs, int errorCount = 0, double errorPercent = 0.0)
        {
            // Directions and the absolute flag are stored before the header is drawn, because
            // DirString and TypeLong read them.
            _dir = dir;
            _altRoi = altRoi;
            _altDir = altDir;
            _diffDir = difDir;
            _absolute = isAbsolute;
            // Clearing the caches forces TypeShort, TypeLong, LabelShort and LabelLong to rebuild
            // from the values stored above.
            _typeShort = null;
            _typeLong = null;
            _labelShort = null;
            _labelLong = null;

            // create the plot's header bitmap
            _bmpLabel = new Bitmap(pnlHeader.Width, pnlHeader.Height);
            // The header is drawn once per call at pnlHeader's current size.
            using (Graphics graph = Graphics.FromImage(_bmpLabel))
            {
                graph.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
                graph.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

                // The background is filled with the form's color so the bitmap blends with the
                // panel.
                SolidBrush brush = new SolidBrush(this.BackColor);
                graph.FillRectangle(brush, 0, 0, pnlHeader.Width, pnlHeader.Height);

                // get info for computing text locations
                SizeF strSize = graph.MeasureString("X", this.Font);
                // Layout uses the size of "X" as its unit. The color square's side is the text
                // height and the margins are the width of "X". For a 33 px header and 13 px text,
                // the square's top is 10 and the text's y is 12.
                float yText = 2 + (pnlHeader.Height - strSize.Height) / 2;
                float leftMargin = strSize.Width;
                float colHeight = strSize.Height;
                float colTop = (pnlHeader.Height - colHeight) / 2;
                float strLeft = leftMargin;

                // draw the alt ROI label
                Pen pen = new Pen(altRoi.LineColor, 2.0F);
                // Outlined square in the subtracted ROI's color, followed by a half-margin gap.
                graph.DrawRectangle(pen, strLeft, colTop, colHeight, colHeight);
                strLeft += colHeight + leftMargin / 2;

                // Text is drawn in the form's foreground color; the same brush filled the
                // background above.
                brush.Color = this.ForeColor;
                string str;
                // A display name is drawn only when it is non-empty; otherwise the direction text
                // follows the square directly.
                if (altRoi.DisplayName != null && altRoi.DisplayName.Length > 0)
                {
                    //custom display name
                    str = altRoi.DisplayName;
                    strSize = graph.MeasureString(str, this.Font);
                    graph.DrawString(str, this.Font, brush, strLeft, yText);
                    strLeft += strSize.Width;
                }
                // DirString ends with a space, which separates the direction from the next phrase.
                str = DirString(_altDir);
                strSize = graph.MeasureString(str, this.Font);
                graph.DrawString(str, this.Font, brush, strLeft, yText);
                strLeft += strSize.Width;

                // insert " Subtracted from"
                str = "Subtracted from";
                strSize = graph.MeasureString(str, this.Font);
                graph.DrawString(str, this.Font, brush, strLeft, yText);
                // An extra half margin before the primary ROI's square keeps the two groups apart.
                strLeft += strSize.Width + leftMargin / 2;


                // draw the first ROI label
                pen.Color = _roi.LineColor;
                // Primary ROI square in its own line color; the pen is reused with its color
                // changed.
                graph.DrawRectangle(pen, strLeft, colTop, colHeight, colHeight);
                strLeft += colHeight + leftMargin / 2;

                if (_roi.DisplayName != null && _roi.DisplayName.Length > 0)
                {
                    //custom display name
                    str = _roi.DisplayName;
                    strSize = graph.MeasureString(str, this.Font);
                    graph.DrawString(str, this.Font, brush, strLeft, yText);
                    strLeft += strSize.Width;
                }

                str = DirString(_dir);
                brush.Color = this.ForeColor;
                strSize = graph.MeasureString(str, this.Font);
                graph.DrawString(str, this.Font, brush, strLeft, yText);
                strLeft += strSize.Width;

                //text to display type of subtraction (Absolute XYZ, Absolute XY, Relative Z, etc.)
                bool hideDir = _dir == _altDir && _dir == _diffDir;
                // When all three directions match, for example X, X and X, the suffix reads
                // "(Absolute)" rather than "(Absolute X)". This call is the first since the cache
                // was cleared, so it fixes _typeLong for LabelLong too.
                str = "(" + TypeLong(hideDir) + ")";
                brush.Color = this.ForeColor;
                strSize = graph.MeasureString(str, this.Font);
                graph.DrawString(str, this.Font, brush, strLeft, yText);
                strLeft += strSize.Width + leftMargin;
            }
            // With ImageLayout.None the bitmap is shown unscaled at the top-left of the panel.
            pnlHeader.BackgroundImage = _bmpLabel;
            pnlHeader.BackgroundImageLayout = ImageLayout.None;


            // store data
            _rpm = rpm;
            _defTimeRevs = defTimeRevs;

            // store data
            _diffVals = diffVals;
            _timeOffset = tOffset;
            // Uses the stored spacing, so a spacing of 0 puts every sample at x = 0.
            _firstTime = (_timeOffset + _diffVals.Offset) * _deltaTime;

            // The minimum and maximum give the peak-to-peak value shown later.
            float minAmp = _diffVals.Minimum;
            float maxAmp = _diffVals.Maximum;

            Data1Num data = new Data1Num();
            // Data1Num takes the point count, values, x step and x start as floats.
            data.Populate(_diffVals.NumPoints, _diffVals.Values, 
                (float)_deltaTime, (float)_firstTime);
            data.RPM = _rpm;
            _plot.SetData(data);

            // set x-axis units
            if (!_xUnitsInitialized)
            {
                // Revolutions are used only when an rpm above zero is known and revolutions were
                // requested; otherwise the x axis shows seconds. The cast expects the waveform
                // setup to have created a time axis.
                if (_rpm > 0 && _defTimeRevs)
                    ((TimeAxis)_plot.XAxis).TimeDisplay = TimeAxis.TimeUnits.Rotations;
                else
                    ((TimeAxis)_plot.XAxis).TimeDisplay = TimeAxis.TimeUnits.Seconds;
                _xUnitsInitialized = true;
            }

            //get y-axis label units:
            _plot.YAxisLabel = _roi.CalculationContainer.WfrmAmplUnitString(false, _diffVals.UnitType, _diffVals.DispUnit);

            // update 'max pk-pk' info
            float ptToPt = maxAmp - minAmp;
            // Adds decimals while the value rounds to zero. 0.5 keeps "0.000"; 0.0004 becomes
            // "0.0000"; 0.00001 becomes "0.000000", and the loop stops adding after three extra
            // digits.
            string format = "0.000";
            for (int dec = 3; dec <= 5; dec++)
            {
                if ((float)Math.Round(ptToPt, dec) != 0.0F)
                    break;
                format = format + "0";
            }
            // The padded value line sits under the "Max Pk-Pk:" label.
            string[] str2 = { "Max Pk-Pk:", _PAD + ptToPt.ToString(format) };
            _plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "maxPkPk", 2, str2);

            // update error text measurement overlay
            _errorCount = errorCount;
            _errorPercent = errorPercent;
            bool hidden = false;
            // Five errors at 2.36 percent produce the lines "Exceptions:" and "    5 (2.4%)".
            if (_errorCount > 0)
                str2 = new string[] 
                    { 
                        "Exceptions:",
                        _PAD + _errorCount + " (" + _errorPercent.ToString("0.0") + "%)"
                    };
            else
            {
                // With no errors, a single blank line is stored and the overlay is hidden.
                str2 = new string[] { " " };
                hidden = true;
            }
            // The line count follows the array: 2 when errors exist, 1 otherwise.
            _plot.UpdateMeasurementOverlay(OverlayPaneType.Right, "exceptions", str2.Length, str2);
            _plot.HideMeasurementOverlay(OverlayPaneType.Right, "exceptions", hidden);
        }

        /// <summary>
        /// Short file-style type tag built from the absolute flag and the difference direction, for
        /// example "abs_z" or "rel_x". A combined direction uses DirectionCombination, and any
        /// value other than XZ or YZ gives "xy".
        /// </summary>
        protected string TypeShort
        {
            get
            {
                if (_typeShort == null || _typeShort.Length <= 0)
                {
                    _typeShort = string.Empty;
                    if (_absolute)
                        _typeShort += "abs_";
                    else
                        _typeShort += "rel_";

                    switch (_diffDir)
                    {
                        case enDirection.X:
                            _typeShort += "x";
                            break;
                        case enDirection.Y:
                            _typeShort += "y";
                            break;
                        case enDirection.Z:
                            _typeShort += "z";
                            break;
                        default:
                            if (_directionCombination == enDirectionCombination.XZ)
                                _typeShort += "xz";
                            else if (_directionCombination == enDirectionCombination.YZ)
                                _typeShort += "yz";
                            else
                                _typeShort += "xy";
                            break;
                    }
                }
                return _typeShort;
            }
        }

        /// <summary>
        /// Direction text with a trailing space, for example "Z ". A non-axis direction falls back
        /// to the combination: XZ, YZ, or "XY " for anything else.
        /// </summary>
        protected string DirString(enDirection dir)
        {
            switch (dir)
            {
                case enDirection.X:
                    return "X ";
                case enDirection.Y:
                    return "Y ";
                case enDirection.Z:
                    return "Z ";
                default:
                    if (_directionCombination == enDirectionCombination.XZ)
                        return "XZ ";
                    else if (_directionCombination == enDirectionCombination.YZ)
                        return "YZ ";
                    else return "XY ";
            }
        }

        /// <summary>
        /// Builds "Absolute" or "Relative", followed by the difference direction unless hideDir is
        /// set. The result is cached, so only the first call after SetData decides whether the
        /// direction appears; later calls return that string whatever hideDir they pass.
        /// </summary>
        protected string TypeLong(bool hideDir = false)
        {
            if (_typeLong == null || _typeLong.Length <= 0)
            {
                _typeLong = string.Empty;
                if (_absolute)
                    _typeLong += "Absolute";
                else
                    _typeLong += "Relative";

                if (!hideDir)
                {
                    switch (_diffDir)
                    {
                        case enDirection.X:
                            _typeLong += " X";
                            break;
                        case enDirection.Y:
                            _typeLong += " Y";
                            break;
                        case enDirection.Z:
                            _typeLong += " Z";
                            break;
                        default:
                            if (_directionCombination == enDirectionCombination.XZ)
                                _typeLong += " XZ";
                            else if (_directionCombination == enDirectionCombination.YZ)
                                _typeLong += " YZ";
                            else
                                _typeLong += " XY";
                            break;
                    }
               }
            }
            return _typeLong;
        }


        /// <summary>
        /// Short name used for export and saved images. For a red primary named "A", a blue
        /// subtracted ROI without a name and an absolute Z difference, the result is
        /// "dif_rA-b_abs_z". It reads _altRoi, so SetData must have run first.
        /// </summary>
        protected string LabelShort
        {
            get
            {
                if (_labelShort == null || _labelShort.Length <= 0)
                {
                    string priSurfix = RoiColorStringShort(_roi.LineColor);
                    if (_roi.DisplayName != null && _roi.DisplayName.Length > 0)
                    {
                        priSurfix += _roi.DisplayName;
                    }

                    string altSurfix = RoiColorStringShort(_altRoi.LineColor);
                    if (_altRoi.DisplayName != null && _altRoi.DisplayName.Length > 0)
                    {
                        altSurfix += _altRoi.DisplayName;
                    }

                    _labelShort = "dif_" + priSurfix + "-" + altSurfix + "_";

                    _labelShort += TypeShort;
                }
                return _labelShort;
            }
        }

        /// <summary>
        /// Long description passed to export. For red and blue ROIs both in X with an absolute X
        /// difference: "Difference Blue ROI X  Subtracted from Red ROI X  (Absolute)". The doubled
        /// spaces come from DirString's trailing space.
        /// </summary>
        protected string LabelLong
        {
            get
            {
                if (_labelLong == null || _labelLong.Length <= 0)
                {
                    string priSurfix = RoiColorStringLong(_roi.LineColor) + " ROI ";
                    if (_roi.DisplayName != null && _roi.DisplayName.Length > 0)
                    {
                        priSurfix = priSurfix + _roi.DisplayName + " ";
                    }
                    priSurfix += DirString(_dir);

                    string altSurfix = RoiColorStringLong(_altRoi.LineColor) + " ROI ";
                    if (_altRoi.DisplayName != null && _altRoi.DisplayName.Length > 0)
                    {
                        altSurfix = altSurfix + _altRoi.DisplayName + " ";
                    }
                    altSurfix += DirString(_altDir);

                    _labelLong = "Difference " + altSurfix + " Subtracted from " + priSurfix;

                    bool hideDir = _dir == _altDir && _dir == _diffDir;
                    _labelLong = _labelLong + " (" + TypeLong(hideDir) + ")";
                }
                return _labelLong;
            }
        }

        /// <summary>
        /// One-letter color code; purple maps to "u" because "p" is taken by pink. System.Drawing
        /// color equality also compares how a color was created, so an equal ARGB value built some
        /// other way falls through to "?".
        /// </summary>
        private string RoiColorStringShort(Color roiCol)
        {
            if (roiCol == Color.Red)
                return "r";
            else if (roiCol == Color.Blue)
                return "b";
            else if (roiCol == Color.Green)
                return "g";
            else if (roiCol == Color.Orange)
                return "o";
            else if (roiCol == Color.Yellow)
                return "y";
            else if (roiCol == Color.Pink)
                return "p";
            else if (roiCol == Color.Purple)
                return "u";
            else
                return "?";
        }

        /// <summary>
        /// Full color name for LabelLong, with "???" for any color outside the seven listed.
        /// </summary>
        private string RoiColorStringLong(Color roiCol)
        {
            if (roiCol == Color.Red)
                return "Red";
            else if (roiCol == Color.Blue)
                return "Blue";
            else if (roiCol == Color.Green)
                return "Green";
            else if (roiCol == Color.Orange)
                return "Orange";
            else if (roiCol == Color.Yellow)
                return "Yellow";
            else if (roiCol == Color.Pink)
                return "Pink";
            else if (roiCol == Color.Purple)
                return "Purple";
            else
                return "???";
        }

        /// <summary>
        /// Called by the plot in place of its own autoscaling. The Y axis is always rescaled, and X
        /// only when X was the axis asked for. It returns early once the plot has been disposed.
        /// </summary>
        protected void AxisAutoscaleHandler(object oSender, PlotAxis axis)
        {
            if (_plot.IsDisposed)
            {
                return;
            }

            if (axis == PlotAxis.X)
            {
                _plot.XAxis.SetAutoScale(true);
            }
            _plot.YAxis.SetAutoScale(true);
        }
        #endregion

        #region Overlay Notification Handlers
        /// <summary>
        /// Builds the cursor overlay text as pairs of lines, a name line and a value line. The
        /// active cursor alone or the reference alone gives 2 lines; both give 6, adding "Ref-" and
        /// "Dif-" pairs. Any notification without cursor info yields one hidden blank line. In
        /// every case it reports the line count to CursorDisplayLinesAdjust before returning.
        /// </summary>
        protected virtual bool OvlyCursorNotificationCatcher(object oSender, MeasurementOverlay.OverlayUpdates type, object oInfo, out int lines, out string[] text, out bool hide)
        {
            hide = false;
            if (oInfo is NotifyInfoCursor)
            {
                string[] str1 = new string[2];
                // The axis readout formats are used later to format the Dif values.
                _plot.GetAxisCursInfoFormat(PlotAxis.X, out str1[0]);
                _plot.GetAxisCursInfoFormat(PlotAxis.Y, out str1[1]);
                string[] str2 = new string[] { string.Empty, string.Empty, string.Empty };
                object[] o1 = new object[3];
                object[] o3 = new object[3];
                object[] o2 = new object[3];
                object[] o4 = new object[3];
                string[] str3 = new string[] { string.Empty, string.Empty, string.Empty };
                string[] str4 = new string[] { string.Empty, string.Empty, string.Empty };
                _plot.GetCoordinateNames(out str2);
                _plot.GetCursorTransf(out o1[0], out o1[1], out o1[2]);
                // Transformed positions of both cursors. A null first element means that cursor is
                // not shown, which decides how many lines are built.
                _plot.GetReferenceCursorTransf(out o3[0], out o3[1], out o3[2]);
                // Raw cursor positions are only needed for the frequency form of the Dif line.
                if (_diffAmpToFreq)
                {
                    _plot.GetCursor(out o2[0], out o2[1], out o2[2]);
                    _plot.GetReferenceCursor(out o4[0], out o4[1], out o4[2]);
                }
                // The text and coordinate arrays hold three entries, but only two dimensions are
                // formatted; more than two throws.
                if (_plot.Dimensions > 2)
                    throw new Exception("More than 2 dimensions not supported!");
                lines = 0;
                lines = 0;
                if (o1[0] != null)
                {
                    _plot.GetCoordinateStrings(o1, out str3);
                    lines = lines + 2;
                    if (o3[0] != null)
                    {
                        _plot.GetCoordinateStrings(o3, out str4);
                        lines = lines + 4;
                    }
                }
                else if (o3[0] != null)
                {
                    _plot.GetCoordinateStrings(o3, out str4);
                    lines = lines + 2;
                }
                // Unset entries start as null, and += on a null string gives the appended text, so
                // each line builds up from empty.
                text = new string[lines];
                int index = 0;
                if (o1[0] != null)
                {
                    for (int i = 0; i < _plot.Dimensions; i++)
                    {
                        // Value lines begin with the pad. The active-cursor name line gets no
                        // prefix, while the Ref and Dif pairs below add "Ref-" and "Dif-".
                        if (i == 0)
                            text[index + 1] += _PAD;
                        if (i > 0)
                        {
                            text[index] += " / ";
                            text[index + 1] += " / ";
                        }
                        text[index] += str2[i];
                        text[index + 1] += str3[i];
                    }
                    index = index + 2;
                    if (o3[0] != null)
                    {
                        for (int i = 0; i < _plot.Dimensions; i++)
                        {
                            if (i == 0)
                            {
                                text[index] += "Ref-";
                                text[index + 1] += _PAD;
                            }
                            if (i > 0)
                            {
                                text[index] += " / ";
                                text[index + 1] += " / ";
                            }
                            text[index] += str2[i];
                            text[index + 1] += str4[i];
                        }
                        index = index + 2;
                        for (int i = 0; i < _plot.Dimensions; i++)
                        {
                            if (i == 0)
                            {
                                text[index] += "Dif-";
                                text[index + 1] += _PAD;
                            }
                            if (i > 0)
                            {
                                text[index] += " / ";
                                text[index + 1] += " / ";
                            }
                            // With _diffAmpToFreq, the second dimension of the Dif line shows the
                            // frequency of the cursors' x separation. Cursors at 0.12 and 0.10
                            // give 1/0.02 = 50.00 Hz, or 3000.00 CPM. Equal x positions divide by
                            // zero and produce an infinite double rather than an exception.
                            if (_diffAmpToFreq && (i == 1))
                            {
                                if (_defFreqUnits == enFreqUnits.Hertz)
                                    text[index] += Resources.ID_Hz;
                                else
                                    text[index] += Resources.ID_CPM;
                                double val = 1 / Math.Abs(DrawingMath.ToDouble(o2[0]) -
                                                DrawingMath.ToDouble(o4[0]));
                                if (_defFreqUnits == enFreqUnits.CPM)
                                    val *= 60.0;
                                text[index + 1] += val.ToString("0.00");
                            }
                            else
                            {
                                text[index] += str2[i];
                                // The Dif value is the absolute difference of the formatted
                                // coordinate strings, parsed in the current culture. For example,
                                // 1.500 and 1.000 give 0.500 in the Y readout format.
                                double val = Math.Abs(double.Parse(str3[i]) - double.Parse(str4[i]));
                                text[index + 1] += val.ToString(str1[i]);
                            }
                        }
                        index = index + 2;
                    }
                }
                else if (o3[0] != null)
                {
                    // Only the reference cursor is shown, so only the Ref pair is written,
                    // starting at index 0.
                    for (int i = 0; i < _plot.Dimensions; i++)
                    {
                        if (i == 0)
                        {
                            text[index] += "Ref-";
                            text[index + 1] += _PAD;
                        }
                        if (i > 0)
                        {
                            text[index] += " / ";
                            text[index + 1] += " / ";
                        }
                        text[index] += str2[i];
                        text[index + 1] += str4[i];
                    }
                    index = index + 2;
                }
            }
            else
            {
                // Non-cursor notifications hide the overlay while keeping one blank line as its
                // text.
                lines = 0;
                lines = 1;
                text = new string[] { " " };
                hide = true;
            }
            // Recording the new line count lets the other overlays be shown or hidden to fit the
            // remaining space.
            CursorDisplayLinesAdjust(lines, hide);
            return true;
        }

        /// <summary>
        /// Stores the cursor overlay's size and visibility, then recomputes which right-pane
        /// overlays fit.
        /// </summary>
        protected void CursorDisplayLinesAdjust(int lines, bool hidden)
        {
            _cursorLines = lines;
            _cursorHidden = hidden;
            PreventOverlayCollisions();
        }

        /// <summary>
        /// Counts the right-pane lines that fit in the form height and drops overlays that no
        /// longer fit, exceptions first and max pk-pk second. For example, a height of 264 with a
        /// 16 px line gives 16 lines; 6 cursor lines leave 10, so 2 + 2 overlay lines all stay.
        /// </summary>
        protected void PreventOverlayCollisions()
        {
            // Does nothing until both overlays exist, because their line counts are read below.
            if (_ovlyMaxPkPk == null || _ovlyErr == null)
            {
                return;
            }
            float lineHeight = _plot.MeasurementOverlayDefaultLineHeight(OverlayPaneType.Right);
            int totalLines = (int)Math.Floor(Height / lineHeight);
            if (!_cursorHidden)
                totalLines -= _cursorLines;
            int remLines = 0;
            bool hideMaxPkPk = false;
            remLines += _ovlyMaxPkPk.Lines;
            bool hideErrors = false;
            remLines += _ovlyErr.Lines;
            // The exceptions overlay is given up first; max pk-pk is hidden only if it still does
            // not fit on its own.
            if (remLines > totalLines)
            {
                hideErrors = true;
                remLines -= _ovlyErr.Lines;
            }
            if (remLines > totalLines)
            {
                hideMaxPkPk = true;
                remLines -= _ovlyMaxPkPk.Lines;
            }
            // An overlay's hidden state is changed only when it differs from the computed one,
            // which avoids needless overlay updates.
            if (_ovlyMaxPkPk.Hidden != hideMaxPkPk)
                _plot.HideMeasurementOverlay(OverlayPaneType.Right, "maxPkPk", hideMaxPkPk);
            if (_ovlyErr.Hidden != hideErrors)
                _plot.HideMeasurementOverlay(OverlayPaneType.Right, "exceptions", hideErrors);
        }
        #endregion

        #region Event Handlers

        //*** Mouse support ***//
        #region Mouse support
        private void Plot_RightClicked(object oSender, PointF pt, QuavirexPlot.PlotClickType type, ref ContextMenuStrip mnuContextMenu)
        {
            // Clicks on either axis or on the cursor readout get no items from this form.
            if (type == QuavirexPlot.PlotClickType.X_Axis || type == QuavirexPlot.PlotClickType.Y_Axis || type == QuavirexPlot.PlotClickType.CursorInfo)
                return;

            FormContextMenu(type, pt, ref mnuContextMenu);
        }

        /// <summary>
        /// Handler for right clicking on the axis, plot, or overlays
        /// </summary>
        /// <param name="type">mouse location on the axis, plot, or an overlay</param>
        /// <param name="pt">point (x or y) on the axis clicked</param>
        /// <param name="menu">context menu to modify</param>
        protected virtual void FormContextMenu(QuavirexPlot.PlotClickType type, PointF pt, ref ContextMenuStrip menu)
        {
            // Export appears only when the plot manager has a current recording, followed by a
            // separator.
            if (_pltMgr.CurrentRecording != null)
            {
                ToolStripMenuItem itExport = new ToolStripMenuItem("Export Difference Data", null, OnExportDifference);
                menu.Items.Add(itExport);

                menu.Items.Add("-");
            }

            //add 'copy image' menu item
            ToolStripMenuItem copyToClipboardMenu = new ToolStripMenuItem("Copy", null, OnCopyPlot);
            menu.Items.Add(copyToClipboardMenu);
            ToolStripMenuItem saveImageMenu = new ToolStripMenuItem("Save Image", null, OnSaveImage);
            menu.Items.Add(saveImageMenu);

            menu.Items.Add("-");
            //add context items for resetting autoscale
            ToolStripMenuItem fullScaleMenu = new ToolStripMenuItem("Reset Scale", null, this.OnResetScale);
            menu.Items.Add(fullScaleMenu);

            // The reference-cursor item needs differential mode and is enabled only while an
            // active cursor is shown; Ctrl+R is shown as its shortcut.
            if ((_plot.CursorMode & PlotCursorMode.Differential) != 0)
            {
                ToolStripMenuItem setRefCursor = new ToolStripMenuItem("Set Reference Cursor", null,
                    new System.EventHandler(OnSetRefCursor), (Keys.R | Keys.Control));
                setRefCursor.Enabled = _plot.ActiveCursorDisplayed;
                menu.Items.Add(setRefCursor);
            }
            ToolStripMenuItem clearCursors = new ToolStripMenuItem("Clear Cursors", null,
                new System.EventHandler(OnClearCursors));
            // Clear Cursors is enabled only while some cursor is displayed.
            clearCursors.Enabled = _plot.CursorsDisplayed;
            menu.Items.Add(clearCursors);
        }

        //*** Plot Menu Event Handlers ***//
        #region Plot Menu Event Handlers

        private void OnExportDifference(object obj, EventArgs args)
        {
            // Export runs only when a manager and its difference handler exist.
            if (_pltMgr != null && _pltMgr.ExportDifferenceHandler != null)
            {
                string separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                string metadata = "Amplitude Units" + separator + _plot.YAxisLabel;

                // Passes the labels, the raw difference values, the sample spacing, the
                // first-sample position and the y-axis unit label.
                _pltMgr.ExportDifferenceHandler?.Invoke(_expCont, LabelShort, LabelLong, _diffVals.Values,
                                                        _deltaTime, _firstTime, _plot.YAxisLabel);
            }
        }

        private void OnCopyPlot(object sender, EventArgs args)
        {
            // Size.Empty means the image keeps its natural size.
            CopyPlot(true, Size.Empty);
        }

        private void OnSaveImage(object sender, EventArgs args)
        {
            // The image goes to the manager's save handler, with LabelShort as its name.
            Bitmap newBitmap = CopyPlot(false, Size.Empty);
            if (_pltMgr != null)
                _pltMgr.PlotSaveHandler(newBitmap, LabelShort);
        }

        /// <summary>
        /// Returns a new bitmap with the header above the plot, as wide as the plot image and as
        /// tall as both together. A non-empty requestedSize stretches it to exactly that size,
        /// whatever the aspect ratio. When copyToClipboard is set, the result is also placed on the
        /// clipboard.
        /// </summary>
        public Bitmap CopyPlot(bool copyToClipboard, Size requestedSize)
        {
            //this function takes a bitmap representing the current plot, appends 'label' plot header, 
            //optionally resizes it (requestedSize) and 
            //optionally copies it to the clipboard.

            // save the bitmap to a byte array, then reload it as an image
            Bitmap plotBmp = _plot.GetPlotBitmap();
            ImageFormat format = ImageFormat.Png;
            Image plotImage = null;
            using (MemoryStream stream = new MemoryStream())
            {
                // An image loaded from a stream needs that stream for its whole life, so it is
                // copied into a new Bitmap before the stream is disposed.
                plotBmp.Save(stream, format);
                using (Image loaded = Image.FromStream(stream))
                {
                    plotImage = new Bitmap(loaded);
                }
            }

            //create new bitmap
            Bitmap newBmp = new Bitmap(plotImage.Width, _bmpLabel.Height + plotImage.Height);
            //draw on it
            using (Graphics graph = Graphics.FromImage(newBmp))
            {
                graph.DrawImage(_bmpLabel, 0, 0);
                // The plot image starts right below the header, at the header's height.
                graph.DrawImage(plotImage, 0, _bmpLabel.Height);
            }

            Bitmap scaledBmp = null;
            // Without a requested size, the combined bitmap itself is returned.
            if (requestedSize == Size.Empty)
                scaledBmp = newBmp;
            else
            {
                scaledBmp = new Bitmap(requestedSize.Width, requestedSize.Height);
                using (Graphics graph = Graphics.FromImage(scaledBmp))
                {
                    graph.DrawImage(newBmp, 0, 0, requestedSize.Width, requestedSize.Height);
                }
            }
            //handle clipboard copy 
            if (copyToClipboard)
                System.Windows.Forms.Clipboard.SetImage(scaledBmp);  

            return scaledBmp;
        }

        /// <summary>
        /// Handler for 'reset full scale' menu item.
        /// </summary>
        protected void OnResetScale(object obj, EventArgs args)
        {
            // Menu events can arrive after the plot is disposed; they are ignored then.
            if (_plot.IsDisposed)
            {
                return;
            }

            //set autoscale for all axes
            SetAxisFullRange();
        }

        /// <summary>
        /// Turns autoscaling back on for both axes, which returns them to full range.
        /// </summary>
        private void SetAxisFullRange()
        {
            // reset X Axis
            _plot.XAxis.SetAutoScale(true);

            // reset Y Axis
            _plot.YAxis.SetAutoScale(true);
        }

        /// <summary>
        /// Moves the reference cursor to where the active cursor is and removes the active one, so
        /// the overlay then shows only the Ref pair. Nothing happens when no active cursor exists.
        /// </summary>
        protected virtual void OnSetRefCursor(object obj, EventArgs args)
        {
            int dim0, dim1, dim2;
            float amp;
            if (_plot.GetCursor(out dim0, out dim1, out dim2, out amp))
            {
                //move the reference cursor to the current position
                _plot.ClearActiveCursor();
                _plot.ReferenceCursorToPosition(dim0, dim1, dim2, amp);
            }
        }

        protected virtual void OnClearCursors(object obj, EventArgs args)
        {
            _plot.ClearCursors(true);
        }
        #endregion

        //*** Key Handling ***//
        #region Key Handling
        protected virtual void Plot_KeyDown(object sender, KeyEventArgs e)
        {
            // Space is marked handled and only traced; no plot action follows from it.
            if (e.KeyCode == Keys.Space)
            {
                Trace.WriteLine("Space");
                e.Handled = true;
           }
        }

        /// <summary>
        /// Stores the Ctrl+C callback used by OnKeyDown; passing null turns it off.
        /// </summary>
        public void SetKeyHandlers(KeyDelegate cpd)
        {
            _cpd = cpd;
        }

        #region Overloads

        /// <summary>
        /// Arrow keys, with or without Shift, are treated as input keys so they reach key handling
        /// instead of moving focus between controls.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    return true;
                case Keys.Up | Keys.Shift:
                case Keys.Down | Keys.Shift:
                case Keys.Left | Keys.Shift:
                case Keys.Right | Keys.Shift:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// The base handler runs first to raise KeyDown; then Ctrl+C, even with other modifiers
        /// held, is passed to the stored callback.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.KeyCode == Keys.C && e.Control)
            {
                if (_cpd != null) _cpd(e.KeyCode, e.Modifiers);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Read by DirString, TypeShort and TypeLong when a direction is not X, Y or Z. Set it
        /// before SetData, because changing it later does not clear the cached labels or redraw the
        /// header.
        /// </summary>
        public enDirectionCombination DirectionCombination
        {
            get { return _directionCombination; }
            set { _directionCombination = value; }
        }

        #endregion
        #endregion
        #region Dispose
        /// <summary>
        /// components is disposed only when it is set; base disposal then releases the form and its
        /// child controls.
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

        #region Designer Code
        private System.Windows.Forms.Panel pnlPlot;
        private System.Windows.Forms.Panel pnlHeader;
        private IContainer components;

        /// <summary>
        /// The header panel (690x33) is anchored to the top, left and right, so it keeps its
        /// height. The plot panel below it is anchored on all sides and takes all resizing. The
        /// form opens as a sizable tool window centered on its parent.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlPlot = new System.Windows.Forms.Panel();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pnlPlot
            // 
            this.pnlPlot.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlPlot.Location = new System.Drawing.Point(0, 34);
            this.pnlPlot.Name = "pnlPlot";
            this.pnlPlot.Size = new System.Drawing.Size(690, 231);
            this.pnlPlot.TabIndex = 1;
            // 
            // pnlHeader
            // 
            this.pnlHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(690, 33);
            this.pnlHeader.TabIndex = 6;
            // 
            // RoiDifferencePlotPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 264);
            this.Controls.Add(this.pnlHeader);
            this.Controls.Add(this.pnlPlot);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RoiDifferencePlotPopup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ROI Difference Plot";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
