/*
 * Handles mouse hit-testing on the XY plot and in-place editing of axis limits. ClickType sorts a
 * point into a region, checking the axis minimum/maximum click marks first and then the screen
 * layout bands. DoClickLimit opens a shared FloatTextBox over a clicked mark and prefills it with
 * the current limit. The key and leave handlers then either cancel the box or call
 * ProcessClickLimit, which checks the entry and writes user scales to one or both axes.
 * DoClickLimit sets the fields _axIdxULim, _isMinULim, _ftxULim and _ftxULimChanged, and the
 * handlers and ResetTickChange read them later, so DoClickLimit has to run first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public partial class QuavirexPlotXY : QuavirexPlot
    {
        #region Mouse Operations

        /// <summary>
        /// Checks axis 0 (X) before axis 1 (Y), then the layout bands in a fixed order, and the
        /// first match wins. A point on a mark therefore never counts as DataArea or an axis band,
        /// even if it lies inside one.
        /// </summary>
        protected virtual PlotClickType ClickType(Point pt, out RectangleF tickRect)
        {
            // tickRect is only filled when a point lands on an axis click mark; every other result
            // leaves it Empty.
            tickRect = RectangleF.Empty;

            // check special ticks on axis borders
            RectangleF rect;
            Axis.ClickMarkType resultTick;
            if (axis[0].PointInMinMaxClickMark(pt, out rect, out resultTick))
            {
                // The rectangle is stored before the mark type is checked. If a mark is neither
                // Minimum nor Maximum, the rect stays set and the point falls through to the
                // following tests.
                tickRect = rect;
                if (resultTick == Axis.ClickMarkType.Minimum)
                    return PlotClickType.X_AxisMinTick;
                else if (resultTick == Axis.ClickMarkType.Maximum)
                    return PlotClickType.X_AxisMaxTick;
            }

            if (axis[1].PointInMinMaxClickMark(pt, out rect, out resultTick))
            {
                tickRect = rect;
                if (resultTick == Axis.ClickMarkType.Minimum)
                    return PlotClickType.Y_AxisMinTick;
                else if (resultTick == Axis.ClickMarkType.Maximum)
                    return PlotClickType.Y_AxisMaxTick;
            }

            // The cursor info strip test uses only Y, so it spans the full width and takes
            // priority over the overlay panes. The left edge of the plot is xSpare/2 +
            // extraLeftBorder + leftOverlayWidth. For example, with 20, 5 and 30 that edge is 45,
            // so X < 45 is the left overlay, and the data area starts at 45 + fYAxisWd. A point
            // between 45 and that value falls through to the Y_Axis test. Anything below the data
            // area's bottom bound and right of the Y axis is X_Axis.
            if (pt.Y < extraTopBorder + fCursInfoHt + 2)
                return PlotClickType.CursorInfo;
            else if (pt.X < xSpare / 2 + extraLeftBorder + leftOverlayWidth)
                return PlotClickType.LeftOverlayPane;
            else if (pt.X > Size.Width - rightOverlayWidth - extraRightBorder - xSpare / 2)
                return PlotClickType.RightOverlayPane;
            // current point is in plot area for sure, check axes tick marks    
            else if (pt.X >= xSpare / 2 + extraLeftBorder + leftOverlayWidth + fYAxisWd && pt.X < this.Size.Width - borderGap - fCursInfoWd - rightOverlayWidth - extraRightBorder - xSpare / 2
                && pt.Y >= ySpare / 2 + extraTopBorder + fCursInfoHt + borderGap &&
                pt.Y < Size.Height - ySpare / 2 - extraBottomBorder - fXAxisHt - fLegendHt)
                return PlotClickType.DataArea;
            // check axes selected tick marks    
            else if ((pt.X >= xSpare / 2 + extraLeftBorder + leftOverlayWidth && pt.X <= xSpare / 2 + extraLeftBorder + leftOverlayWidth + fYAxisWd)
                && pt.Y >= ySpare / 2 + extraTopBorder + fCursInfoHt + borderGap &&
                pt.Y < Size.Height - ySpare / 2 - extraBottomBorder - fXAxisHt - fLegendHt)
                return PlotClickType.Y_Axis;
            else if (pt.X > xSpare / 2 + extraLeftBorder + fYAxisWd + leftOverlayWidth &&
                pt.X < Size.Width - xSpare / 2 - extraRightBorder - rightOverlayWidth - borderGap &&
                pt.Y >= Size.Height - ySpare / 2 - extraBottomBorder - fXAxisHt - fLegendHt)
                return PlotClickType.X_Axis;
            else
                return PlotClickType.Inactive;
        }

        /// <summary>
        /// Determine data values for given point in plot area.
        /// </summary>
        /// <param name="pt">Point within plot area.</param>
        /// <param name="x">X value or null if value cannot be determined (i.e., not in plot area)</param>
        /// <param name="y">Y value or null if value cannot be determined (i.e., not in plot area)</param>
        protected virtual void PointCoords(Point pt, out float? x, out float? y, out DateTime dt)
        {
            // The outputs start as "no value": x and y null and dt MinValue. Each axis is then
            // filled only when the point lies inside its band, so a point over the Y axis still
            // gets a y but no x.
            x = null;
            y = null;
            dt = DateTime.MinValue;

            // get x value - make sure x is within plot area
            if (pt.X > xSpare / 2 + extraLeftBorder + leftOverlayWidth + fYAxisWd &&
                pt.X < Size.Width - xSpare / 2 - extraRightBorder - rightOverlayWidth)
            {
                // determine x value
                object xx = AxisScreenToWorld(PlotAxis.X, 0, pt.X);
                // A time-based X axis returns a DateTime, which goes to dt and leaves x null.
                // Callers need to check both x and dt to know whether an X value was found.
                if (xx is DateTime)
                    dt = (DateTime)xx;
                else
                    x = DrawingMath.ToFloat(xx);
            }

            // get y value - make sure y is within plot area
            if (pt.Y >= fCursInfoHt &&
                pt.Y < Size.Height - ySpare / 2 - extraBottomBorder - fXAxisHt - fLegendHt)
            {
                // determine y value
                object yy = AxisScreenToWorld(PlotAxis.Y, 0, pt.Y);
                // The Y band's upper bound is only fCursInfoHt, so points in the top border
                // spacing still get a y value.
                y = DrawingMath.ToFloat(yy);
            }
        }

        /// <summary>
        /// Only a click in DataArea may start a drag zoom. Subclasses can override this to allow
        /// other regions.
        /// </summary>
        protected virtual bool CanInitAreaZoom(Point pt, QuavirexPlot.PlotClickType type)
        {
            return type == QuavirexPlot.PlotClickType.DataArea;
        }

        /// <summary>
        /// When true, ProcessClickLimit treats the entered number as a magnitude and sets both axes
        /// to the symmetric range -v..v. This mode takes precedence over PathStyleUserLimts.
        /// </summary>
        public bool OrbitStyleUserLimts
        {
            get { return _orbitStyleUserLimits; }
            set { _orbitStyleUserLimits = value; }
        }

        /// <summary>
        /// When true, and orbit style is off, a limit entered on one axis is also written to the
        /// other axis, so both share the same range.
        /// </summary>
        public bool PathStyleUserLimts
        {
            get { return _pathStyleUserLimits; }
            set { _pathStyleUserLimits = value; }
        }

        /// <summary>
        /// tgt is the mark rectangle from ClickType. axIdx is 0 for X and 1 for Y, and isMin
        /// selects which end is edited. Both are stored in fields before any check, because the
        /// key, leave and apply methods read them later. Axes that do not support a user scale, or
        /// are not NumericAxis, leave the box closed.
        /// </summary>
        protected void DoClickLimit(RectangleF tgt, int axIdx, bool isMin)
        {
            // process user limit request
            _axIdxULim = axIdx;
            _isMinULim = isMin;
            if (!axis[_axIdxULim].UserScaleSupported)
                return;
            NumericAxis axULim = axis[_axIdxULim] as NumericAxis;
            if (axULim == null)
                return;

            // create textbox if it doesn't already exist
            if (_ftxULim == null)
            {
                // The box is created once and reused for every later click. Handlers are attached
                // only here, so they are never added twice.
                _ftxULim = new FloatTextBox();
                _ftxULim.Font = fntAxisLabel;
                _ftxULim.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
                _ftxULim.TextAlign = HorizontalAlignment.Right;
                _ftxULim.KeyDown += new KeyEventHandler(_ftxULim_KeyDown);
                _ftxULim.Leave += new EventHandler(_ftxULim_Leave);
                this.Controls.Add(_ftxULim);
            }

            // Only a PositiveAxis forbids negative entries; every other numeric axis allows them.
            NumericAxis yAxis = axis[_axIdxULim] as PositiveAxis;
            _ftxULim.AllowNegative = (yAxis == null) ? true : false;

            // position and initialize text box
            if (axis[_axIdxULim].TickDecimals != null)
                _ftxULim.DecimalPlaces = (int)axis[_axIdxULim].TickDecimals;
            // The box is sized to fit five label characters and aligned to the mark rectangle. The
            // Y minimum box is bottom-aligned, the X minimum box is left-aligned, and the others
            // are top- and right-aligned. For example, with tgt (100,200,40,20) and a size of
            // 50x15, a Y minimum puts the box at X = 140 - 50 = 90 and Y = 200 + 20 - 15 = 205.
            SizeF sz = GetLabelStringSize("XXXXX");
            float Y = tgt.Y;
            if (_axIdxULim == 1 && _isMinULim)
                Y = tgt.Y + tgt.Height - sz.Height;
            float X = tgt.Right - sz.Width;
            if (_axIdxULim == 0 && _isMinULim)
                X = tgt.X;
            _ftxULim.Location = Point.Round(new PointF(X, Y));
            _ftxULim.Size = Size.Round(sz);

            // determine number to display
            object sMinUser;
            // The prefill falls back in order: the user limit, then the range offset (for min) or
            // offset plus range (for max), then the data limit. If none of these exists, the box
            // is left blank.
            object sMaxUser;
            DateTime? sByUser;
            axULim.GetUserScale(out sMinUser, out sMaxUser, out sByUser);
            object dataMin, dataMax;
            axULim.GetDataLimits(out dataMin, out dataMax);
            object rngOffset;
            object rngRange;
            axULim.GetRangeOffset(out rngRange, out rngOffset);
            object rngMin, rngMax;
            axULim.GetRangeLimits(out rngMin, out rngMax);
            DataTransforms transform;
            double[] transformParam;
            axULim.GetTransforms(out transform, out transformParam);
            // A pure Log or Decibel axis shows its values unchanged. Every other accepted
            // transform shows values through ScaleValue, so the number matches the axis labels.
            if (transform == DataTransforms.Log || transform == DataTransforms.Decibel)
            {
                // take transformation into account
                if (_isMinULim)
                {
                    if (sMinUser != null)
                        _ftxULim.Value = DrawingMath.ToFloat(sMinUser);
                    else if (rngOffset != null)
                        _ftxULim.Value = DrawingMath.ToFloat(rngOffset);
                    else if (dataMin != null)
                        _ftxULim.Value = DrawingMath.ToFloat(dataMin);
                    else
                        _ftxULim.Text = string.Empty;
                }
                else
                {
                    // If there is no user maximum, the upper end comes from offset plus range; for
                    // example, an offset of 10 and a range of 5 gives 15.
                    if (sMaxUser != null)
                        _ftxULim.Value = DrawingMath.ToFloat(sMaxUser);
                    else if (rngOffset != null && rngRange != null)
                        _ftxULim.Value = DrawingMath.ToFloat(rngOffset) + DrawingMath.ToFloat(rngRange);
                    else if (dataMax != null)
                        _ftxULim.Value = DrawingMath.ToFloat(dataMax);
                    else
                        _ftxULim.Text = string.Empty;
                }
            }
            else
            {
                // A transform with other flags combined with Log or Decibel reaches this branch
                // and throws instead of being shown.
                if ((transform & DataTransforms.Log) == DataTransforms.Log || (transform & DataTransforms.Decibel) == DataTransforms.Decibel)
                    throw new Exception("QuavirexPlotXY.DoClickLimit - unsupported axis transformation");

                if (_isMinULim)
                {
                    if (sMinUser != null)
                        _ftxULim.Value = DrawingMath.ToFloat(axULim.ScaleValue(sMinUser));
                    else if (rngOffset != null)
                        _ftxULim.Value = DrawingMath.ToFloat(axULim.ScaleValue(rngOffset));
                    else if (dataMin != null)
                        _ftxULim.Value = DrawingMath.ToFloat(axULim.ScaleValue(dataMin));
                    else
                        _ftxULim.Text = string.Empty;
                }
                else
                {
                    // The offset and the range are each scaled separately and then added together.
                    if (sMaxUser != null)
                        _ftxULim.Value = DrawingMath.ToFloat(axULim.ScaleValue(sMaxUser));
                    else if (rngOffset != null && rngRange != null)
                        _ftxULim.Value = DrawingMath.ToFloat(axULim.ScaleValue(rngOffset)) + DrawingMath.ToFloat(axULim.ScaleValue(rngRange));
                    else if (dataMax != null)
                        _ftxULim.Value = DrawingMath.ToFloat(axULim.ScaleValue(dataMax));
                    else
                        _ftxULim.Text = string.Empty;
                }
            }

            // The text is selected so that typing replaces it. The changed flag is cleared, so
            // leaving without a keystroke closes the box without applying anything. Capture keeps
            // mouse input on the box while it is open.
            _ftxULim.SelectAll();
            _ftxULimChanged = false;
            _ftxULim.Enabled = true;
            _ftxULim.Visible = true;
            _ftxULim.Focus();
            _ftxULim.Capture = true;
        }

        /// <summary>
        /// Return applies the entry and Escape closes the box without applying. Any other key marks
        /// the entry as edited, which lets the Leave handler apply it.
        /// </summary>
        void _ftxULim_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                ProcessClickLimit();
            else if (e.KeyCode == Keys.Escape)
            {
                _ftxULim.Visible = false;
                _ftxULim.Enabled = false;
                _ftxULim.Capture = false;
                _ftxULimChanged = false;
                Focus();
            }
            else
                _ftxULimChanged = true;
        }

        /// <summary>
        /// Losing focus applies the entry only if it was edited; otherwise the box is simply
        /// closed. When the box is already hidden and disabled, as after Escape or a successful
        /// apply moves focus back to the plot, neither branch runs.
        /// </summary>
        void _ftxULim_Leave(object sender, EventArgs e)
        {
            if (_ftxULim.Visible && _ftxULim.Enabled && _ftxULimChanged)
                ProcessClickLimit();
            else if (_ftxULim.Visible || _ftxULim.Enabled)
            {
                _ftxULim.Visible = false;
                _ftxULim.Enabled = false;
                _ftxULim.Capture = false;
                _ftxULimChanged = false;
                Focus();
            }
        }

        /// <summary>
        /// Turns the text box entry into user scale limits for the axis in _axIdxULim. The err
        /// string stays empty on success. On failure the box stays open so the user can correct the
        /// entry.
        /// </summary>
        private void ProcessClickLimit()
        {
            string err = string.Empty;

            NumericAxis ax = axis[_axIdxULim] as NumericAxis;
            if (ax == null)
                return;

            // In orbit style, a blank box clears the limits on both axes. A number sets both axes
            // to the same symmetric range; for example, -3 gives v = 3 and the range -3..3. Only
            // the Y axis call passes true as the last argument.
            if (_orbitStyleUserLimits)
            {
                // remove existing user limits for both axes - we will set again below
                if (string.IsNullOrWhiteSpace(_ftxULim.Text))
                {
                    axis[0].ClearUserScale(true);
                    axis[1].ClearUserScale(true);
                }
                else
                {
                    float v = Math.Abs(DrawingMath.ToFloat(ax.UnscaleValue(_ftxULim.Value)));
                    // A magnitude below 1e-5 is rejected because it would give a range of almost
                    // zero width.
                    if (v < 1e-5)
                        err = "too close to origin";
                    else
                    {
                        axis[0].SetUserScale(-v, v, false);
                        axis[1].SetUserScale(-v, v, true);
                    }
                }
            }
            else
            {
                // A value of -1 means no mirroring. In path style the other axis is the opposite
                // index: 0 for 1 and 1 for 0.
                int otherAxisIdx = -1;
                if (_pathStyleUserLimits)
                    otherAxisIdx = _axIdxULim == 0 ? 1 : 0;

                // get existing user limits on this axis
                object sMinUser;
                object sMaxUser;
                DateTime? sByUser;
                ax.GetUserScale(out sMinUser, out sMaxUser, out sByUser);
                // The current user limits are read so that the end not being edited keeps its
                // value when SetUserScale is called.
                float? minUser = null;
                if (sMinUser != null)
                    minUser = DrawingMath.ToFloat(sMinUser);
                float? maxUser = null;
                if (sMaxUser != null)
                    maxUser = DrawingMath.ToFloat(sMaxUser);

                // determine limits based on current data
                object axisMin;
                object axisMax;
                ax.GetDataLimits(out axisMin, out axisMax);
                // The data limits bound the entry: a new minimum must sit below the data maximum,
                // and a new maximum above the data minimum.
                float axMin = DrawingMath.ToFloat(axisMin);
                float axMax = DrawingMath.ToFloat(axisMax);

                DataTransforms transform;
                double[] transformParam;
                ax.GetTransforms(out transform, out transformParam);
                // A pure Log or Decibel axis takes the entry as typed. The other branch runs it
                // through UnscaleValue to get back to stored units before comparing.
                if (transform == DataTransforms.Log || transform == DataTransforms.Decibel)
                {
                    if (_isMinULim)
                    {
                        if (string.IsNullOrWhiteSpace(_ftxULim.Text))
                        {
                            // A blank entry removes the lower limit and keeps the current upper
                            // one, on the mirrored axis first and then on the edited axis.
                            if (otherAxisIdx >= 0)
                                axis[otherAxisIdx].SetUserScale((object)null, maxUser, true);
                            ax.SetUserScale((object)null, maxUser, true);
                        }
                        else
                        {
                            float newValue = DrawingMath.ToFloat(_ftxULim.Value);
                            // The new minimum must be at least 1e-5 below both the current user
                            // maximum and the data maximum. For example, with a maxUser of 10, an
                            // entry of 10 gives a difference of 0 and an error.
                            if (maxUser != null && (double)(maxUser - newValue) < 1e-5)
                                err = Properties.Resources.BadUserLimitLower_UpperLimit;
                            else if (axMax - newValue < 1e-5)
                                err = Properties.Resources.BadUserLimitLower_DataMax;
                            else
                            {
                                minUser = newValue;
                                // The mirrored axis is written before the edited axis, with the
                                // same pair of limits.
                                if (otherAxisIdx >= 0)
                                    axis[otherAxisIdx].SetUserScale((object)minUser, maxUser, true);
                                ax.SetUserScale((object)minUser, maxUser, true);
                            }
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(_ftxULim.Text))
                        {
                            // A blank entry removes the upper limit and keeps the current lower
                            // one.
                            if (otherAxisIdx >= 0)
                                axis[otherAxisIdx].SetUserScale(minUser, (object)null, true);
                            ax.SetUserScale(minUser, (object)null, true);
                        }
                        else
                        {
                            float newValue = DrawingMath.ToFloat(_ftxULim.Value);
                            // This is the same check for the upper end: the entry must be at least
                            // 1e-5 above both the user minimum and the data minimum.
                            if (minUser != null && (double)(newValue - minUser) < 1e-5)
                                err = Properties.Resources.BadUserLimitUpper_LowerLimit;
                            else if (newValue - axMin < 1e-5)
                                err = Properties.Resources.BadUserLimitUpper_DataMin;
                            else
                            {
                                maxUser = newValue;
                                if (otherAxisIdx >= 0)
                                    axis[otherAxisIdx].SetUserScale(minUser, maxUser, true);
                                ax.SetUserScale(minUser, maxUser, true);
                            }
                        }
                    }
                }
                else
                {
                    // As in DoClickLimit, Log or Decibel combined with other flags is refused with
                    // an exception.
                    if ((transform & DataTransforms.Log) == DataTransforms.Log || (transform & DataTransforms.Decibel) == DataTransforms.Decibel)
                        throw new Exception("QuavirexPlotXY.ProcessClickLimit - unsupported axis transformation");

                    if (_isMinULim)
                    {
                        if (string.IsNullOrWhiteSpace(_ftxULim.Text))
                        {
                            if (otherAxisIdx >= 0)
                                axis[otherAxisIdx].SetUserScale((object)null, maxUser, true);
                            ax.SetUserScale((object)null, maxUser, true);
                        }
                        else
                        {
                            // The box shows scaled values, but the stored limits and the data
                            // limits are unscaled. The entry is therefore unscaled before it is
                            // compared or stored.
                            float newValue = DrawingMath.ToFloat(ax.UnscaleValue(_ftxULim.Value));
                            if (maxUser != null && (double)(maxUser - newValue) < 1e-5)
                                err = Properties.Resources.BadUserLimitLower_UpperLimit;
                            else if (axMax - newValue < 1e-5)
                                err = Properties.Resources.BadUserLimitLower_DataMax;
                            else
                            {
                                minUser = newValue;
                                if (otherAxisIdx >= 0)
                                    axis[otherAxisIdx].SetUserScale((object)minUser, maxUser, true);
                                ax.SetUserScale(minUser, maxUser, true);
                            }
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(_ftxULim.Text))
                        {
                            if (otherAxisIdx >= 0)
                                axis[otherAxisIdx].SetUserScale(minUser, (object)null, true);
                            ax.SetUserScale(minUser, (object)null, true);
                        }
                        else
                        {
                            float newValue = DrawingMath.ToFloat(ax.UnscaleValue(_ftxULim.Value));
                            // For example, with minUser 2 and data minimum 0, an entry of 1 gives
                            // 1 - 2 < 1e-5 and is rejected with the lower-limit message.
                            if (minUser != null && (double)(newValue - minUser) < 1e-5)
                                err = Properties.Resources.BadUserLimitUpper_LowerLimit;
                            else if (newValue - axMin < 1e-5)
                                err = Properties.Resources.BadUserLimitUpper_DataMin;
                            else
                            {
                                maxUser = newValue;
                                if (otherAxisIdx >= 0)
                                    axis[otherAxisIdx].SetUserScale(minUser, maxUser, true);
                                ax.SetUserScale(minUser, maxUser, true);
                            }
                        }
                    }
                }
            }

            // On error the message is shown and focus returns to the still-open box. On success
            // the box is hidden, released and cleared, and focus goes back to the plot.
            if (err.Length > 0)
            {
                MessageBox.Show(err, Properties.Resources.BadUserLimitTitle);
                _ftxULim.Focus();
            }
            else
            {
                _ftxULim.Visible = false;
                _ftxULim.Enabled = false;
                _ftxULim.Capture = false;
                _ftxULimChanged = false;
                Focus();
            }
        }

        /// <summary>
        /// Follows the same steps as ProcessClickLimit, with two differences. In orbit style it
        /// clears both axes whatever the text says. Calls on the mirrored axis pass false as the
        /// last argument, while the edited axis still gets true. It reads _ftxULim and the shared
        /// axis fields, so DoClickLimit must have run first.
        /// </summary>
        private void ResetTickChange()
        {
            string err = string.Empty;

            NumericAxis ax = axis[_axIdxULim] as NumericAxis;
            if (ax == null)
                return;

            // In orbit style the limits on both axes are cleared; no limit is set again here.
            if (_orbitStyleUserLimits)
            {
                // remove existing user limits for both axes
                axis[0].ClearUserScale(true);
                axis[1].ClearUserScale(true);
            }
            else
            {
                // As in ProcessClickLimit, -1 means only the edited axis is changed.
                int otherAxisIdx = -1;
                if (_pathStyleUserLimits)
                    otherAxisIdx = _axIdxULim == 0 ? 1 : 0;

                // get existing user limits on this axis
                object sMinUser;
                object sMaxUser;
                DateTime? sByUser;
                ax.GetUserScale(out sMinUser, out sMaxUser, out sByUser);
                float? minUser = null;
                if (sMinUser != null)
                    minUser = DrawingMath.ToFloat(sMinUser);
                float? maxUser = null;
                if (sMaxUser != null)
                    maxUser = DrawingMath.ToFloat(sMaxUser);

                // determine limits based on current data
                object axMin;
                object axMax;
                ax.GetDataLimits(out axMin, out axMax);
                float axisMin = DrawingMath.ToFloat(axMin);
                float axisMax = DrawingMath.ToFloat(axMax);

                DataTransforms transform;
                double[] transformParam;
                ax.GetTransforms(out transform, out transformParam);
                if (transform == DataTransforms.Log || transform == DataTransforms.Decibel)
                {
                    if (_isMinULim)
                    {
                        if (string.IsNullOrWhiteSpace(_ftxULim.Text))
                        {
                            // The mirrored axis receives false and the edited axis receives true.
                            if (otherAxisIdx >= 0)
                                axis[otherAxisIdx].SetUserScale((object)null, maxUser, false);
                            ax.SetUserScale((object)null, maxUser, true);
                        }
                        else
                        {
                            float newValue = DrawingMath.ToFloat(_ftxULim.Value);
                            // The lower-limit check is the same as in ProcessClickLimit: the value
                            // must be at least 1e-5 below the user maximum and the data maximum.
                            if (maxUser != null && (double)(maxUser - newValue) < 1e-5)
                                err = Properties.Resources.BadUserLimitLower_UpperLimit;
                            else if (axisMax - newValue < 1e-5)
                                err = Properties.Resources.BadUserLimitLower_DataMax;
                            else
                            {
                                minUser = newValue;
                                if (otherAxisIdx >= 0)
                                    axis[otherAxisIdx].SetUserScale((object)minUser, maxUser, false);
                                ax.SetUserScale((object)minUser, maxUser, true);
                            }
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(_ftxULim.Text))
                        {
                            if (otherAxisIdx >= 0)
                                axis[otherAxisIdx].SetUserScale(minUser, (object)null, false);
                            ax.SetUserScale(minUser, (object)null, true);
                        }
                        else
                        {
                            float newValue = DrawingMath.ToFloat(_ftxULim.Value);
                            // The upper-limit check must clear both the user minimum and the data
                            // minimum by 1e-5.
                            if (minUser != null && (double)(newValue - minUser) < 1e-5)
                                err = Properties.Resources.BadUserLimitUpper_LowerLimit;
                            else if (newValue - axisMin < 1e-5)
                                err = Properties.Resources.BadUserLimitUpper_DataMin;
                            else
                            {
                                maxUser = newValue;
                                if (otherAxisIdx >= 0)
                                    axis[otherAxisIdx].SetUserScale(minUser, maxUser, false);
                                ax.SetUserScale(minUser, maxUser, true);
                            }
                        }
                    }
                }
                else
                {
                    if ((transform & DataTransforms.Log) == DataTransforms.Log || (transform & DataTransforms.Decibel) == DataTransforms.Decibel)
                        throw new Exception("QuavirexPlotXY.ProcessClickLimit - unsupported axis transformation");

                    if (_isMinULim)
                    {
                        if (string.IsNullOrWhiteSpace(_ftxULim.Text))
                        {
                            if (otherAxisIdx >= 0)
                                axis[otherAxisIdx].SetUserScale((object)null, maxUser, false);
                            ax.SetUserScale((object)null, maxUser, true);
                        }
                        else
                        {
                            // Outside pure Log or Decibel, the entry is unscaled before it is
                            // compared with the unscaled limits.
                            float newValue = DrawingMath.ToFloat(ax.UnscaleValue(_ftxULim.Value));
                            if (maxUser != null && (double)(maxUser - newValue) < 1e-5)
                                err = Properties.Resources.BadUserLimitLower_UpperLimit;
                            else if (axisMax - newValue < 1e-5)
                                err = Properties.Resources.BadUserLimitLower_DataMax;
                            else
                            {
                                minUser = newValue;
                                if (otherAxisIdx >= 0)
                                    axis[otherAxisIdx].SetUserScale((object)minUser, maxUser, false);
                                ax.SetUserScale(minUser, maxUser, true);
                            }
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(_ftxULim.Text))
                        {
                            if (otherAxisIdx >= 0)
                                axis[otherAxisIdx].SetUserScale(minUser, (object)null, false);
                            ax.SetUserScale(minUser, (object)null, true);
                        }
                        else
                        {
                            float newValue = DrawingMath.ToFloat(ax.UnscaleValue(_ftxULim.Value));
                            if (minUser != null && (double)(newValue - minUser) < 1e-5)
                                err = Properties.Resources.BadUserLimitUpper_LowerLimit;
                            else if (newValue - axisMin < 1e-5)
                                err = Properties.Resources.BadUserLimitUpper_DataMin;
                            else
                            {
                                maxUser = newValue;
                                if (otherAxisIdx >= 0)
                                    axis[otherAxisIdx].SetUserScale(minUser, maxUser, false);
                                ax.SetUserScale(minUser, maxUser, true);
                            }
                        }
                    }
                }
            }

            // Closes or reopens the box exactly as ProcessClickLimit does, depending on whether
            // err was set.
            if (err.Length > 0)
            {
                MessageBox.Show(err, Properties.Resources.BadUserLimitTitle);
                _ftxULim.Focus();
            }
            else
            {
                _ftxULim.Visible = false;
                _ftxULim.Enabled = false;
                _ftxULim.Capture = false;
                _ftxULimChanged = false;
                Focus();
            }
        }
        #endregion
    }
}
