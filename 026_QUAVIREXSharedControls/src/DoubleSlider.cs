/*
 * Implements a WinForms control that draws a bar with a low and a high thumb, and reports the
 * range between them through ValuesChanged. Values change through the public setters, the keyboard
 * (via those setters) or mouse drags, which write the backing fields directly and clamp them. Each
 * path keeps low and high within Minimum..Maximum and at least minimumSpan apart, then notifies
 * and repaints. DrawDoubleSlider rebuilds the thumb rectangles from the values on each paint, and
 * the mouse handlers hit-test against those stored rectangles, so hit-testing always reflects the
 * last paint. A timer, the mouse handlers and OnPaint together show a small value tooltip under
 * the cursor, and either thumb can be hidden, which parks its value at the matching bound.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Tells the designer that ValuesChanged is the event wired up on double-click and that
    /// BarInnerColor is the property selected first in the property grid.
    /// </summary>
    [DefaultEvent("ValuesChanged")]
    [DefaultProperty("BarInnerColor")]
    public class DoubleSlider : Control
    {
        #region Event Definitions

        /// <summary>
        /// Receives the values as read through the public getters, so a hidden low thumb reports 0
        /// and a hidden high thumb reports Maximum.
        /// </summary>
        public delegate void ValuesChangedHandler(object sender, int valueLow, int valueHigh);
        /// <summary>
        /// Raised by the value setters, thumb show and hide, Minimum and Maximum clamping, each
        /// drag step (unless OnlyAnnounceMouseUp is set) and the end of a drag.
        /// </summary>
        public event ValuesChangedHandler ValuesChanged;
        #endregion

        #region Delegates
        /// <summary>
        /// Held only so SetMotionMapCalculator can take its Logger into _logger.
        /// </summary>
        private MotionMapCalculator _mmc = null;
        private QUAVIREX_log _logger = null;
        #endregion

        #region Tooltip
        /// <summary>
        /// Set on every paint by DrawDoubleSlider as the client area shrunk to the bar's thickness;
        /// the tooltip code reuses it to centre the tip and to decide whether the cursor is over
        /// the bar.
        /// </summary>
        private Rectangle barRect;
        /// <summary>
        /// Half of barRect, and of each thumb rectangle below, along the cross axis; the gradient
        /// brushes are built on these halves with TileFlipXY wrap, so the gradient is mirrored
        /// across the full shape.
        /// </summary>
        private Rectangle barHalfRect;
        private Rectangle thumbHalfRectLow;
        private Rectangle thumbHalfRectHigh;
        /// <summary>
        /// Filled area between the centres of the two thumbs, drawn in the elapsed colours.
        /// </summary>
        private Rectangle spanRect;

        /// <summary>
        /// Tooltip state written by HandleOnMouseMove and OnMouseLeave and read by OnPaint, always
        /// under lock on the _tooltip instance.
        /// </summary>
        protected class BarToolTip
        {
            public Point Cursor;
            public int FrameNo;
            public double Value;
            public string Text;
            /// <summary>
            /// Set by OnPaint to the area it drew, so later moves and the mouse leaving can
            /// invalidate exactly that area to erase the old tip.
            /// </summary>
            public Rectangle Rect;
        }

        /// <summary>
        /// Also serves as the lock object for its own fields.
        /// </summary>
        private BarToolTip _tooltip = new BarToolTip();
        private bool _tooltipEnabled; // individual control enable
        /// <summary>
        /// Set by toolTipTimer_Tick and cleared by OnPaint after one draw, so the tip is redrawn
        /// once per timer cycle.
        /// </summary>
        private bool _showToolTip; // runtime toggle
        /// <summary>
        /// These three start as copies of the template label's font and colours in the constructor.
        /// </summary>
        private Font _tooltipFont;
        private Color _tooltipBackColor;
        private Color _tooltipForeColor;
        /// <summary>
        /// Chooses how a frame number becomes tooltip text: true multiplies it by
        /// _tooltipDegPerFrame, false divides it by _tooltipFramesPerSec.
        /// </summary>
        private bool _tooltipShowDegrees;
        private double _tooltipFramesPerSec;
        private double _tooltipDegPerFrame;
        #endregion

        /// <summary>
        /// Records which thumb the last left click grabbed; OnKeyDown uses it to decide which value
        /// the arrow and page keys move.
        /// </summary>
        protected enum enActiveThumb { None, Low, High }

        /// <summary>
        /// While true, the value and visibility setters change the values without raising
        /// ValuesChanged or forcing a repaint.
        /// </summary>
        private bool _autoSet;

        #region Public Methods
        /// <summary>
        /// Sets the styles and the tooltip defaults first, then assigns the starting values through
        /// the public setters so that they are clamped.
        /// </summary>
        public DoubleSlider(int valueLow, int valueHigh)
        {
            // Creates the label and the timer, which must exist before their font, colours and
            // Tick handler are used below.
            InitializeComponent();

            // OptimizedDoubleBuffer with AllPaintingInWmPaint avoids flicker on the frequent
            // repaints; SupportsTransparentBackColor must be on before BackColor is set to
            // Transparent, because WinForms rejects a transparent back colour otherwise.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable |
                ControlStyles.UserMouse | ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            _tooltipEnabled = false;
            _showToolTip = false;
            // The label is only a template for tooltip styling; removing it ensures it is never a
            // visible child of the slider.
            _tooltipFont = lblTooltipRef.Font;
            _tooltipBackColor = lblTooltipRef.BackColor;
            _tooltipForeColor = lblTooltipRef.ForeColor;
            _tooltipFramesPerSec = 1.0;
            _tooltipDegPerFrame = 1.0;

            this.Controls.Remove(lblTooltipRef);

            BackColor = Color.Transparent;
            // Both thumbs are flagged visible before the values are assigned, because the value
            // setters ignore writes while their thumb is hidden. Low is set again after high, so a
            // low above the default high of 75 is kept.
            _showLowThumb = true;
            _showHighThumb = true;
            // Example with (80, 90): the first low write is clamped to 75 - 2 = 73, high becomes
            // 90, and the second low write then stores 80, since 80 <= 90 - 2.
            SliderValueLow = valueLow;
            SliderValueHigh = valueHigh;
            SliderValueLow = valueLow;
            // Click is used only to pass right-clicks to an external context menu provider.
            this.Click += DoubleSlider_Click;
        }

        /// <summary>
        /// Starts the thumbs at 25 and 75 on the default 0..100 bar.
        /// </summary>
        public DoubleSlider()
            :
            this(25, 75)
        { }

        /// <summary>
        /// A null calculator is accepted and leaves the existing logger unchanged.
        /// </summary>
        public void SetMotionMapCalculator(MotionMapCalculator mmc)
        {
            _mmc = mmc;
            if (_mmc != null)
                _logger = _mmc.Logger;
        }


        /// <summary>
        /// Invalidate only queues a repaint; Update then paints at once, so a value change appears
        /// while a long operation is still running. Update is run through Invoke, which needs a
        /// created handle, so it is skipped until the handle exists.
        /// </summary>
        public void ForceUpdate()
        {
            if (Visible)
            {
                Invalidate();
                if (Visible && IsHandleCreated)
                {
                    Invoke(new System.Action(() => { this.Update(); }));
                }
            }
        }

        /// <summary>
        /// Reads the public getters, so subscribers see 0 for a hidden low thumb and Maximum for a
        /// hidden high thumb.
        /// </summary>
        protected void NotifyValuesChanged()
        {
            if (ValuesChanged != null)
                ValuesChanged(this, SliderValueLow, SliderValueHigh);
        }

        private bool _showLowThumb = true;
        public bool ShowLowThumb
        {
            get => _showLowThumb;
            // Showing the thumb pulls its value below high by minimumSpan; if that falls under
            // Minimum, low becomes Minimum and high is pushed up instead. Example with Minimum 0
            // and a span of 2: high 1 gives low -1, so low becomes 0 and high becomes 2. Hiding
            // the thumb parks low at Minimum so it no longer holds back high.
            set
            {
                if (_showLowThumb != value)
                {
                    _showLowThumb = value;
                    if (_showLowThumb)
                    {
                        if (sliderValueLow > sliderValueHigh - minimumSpan)
                        {
                            sliderValueLow = sliderValueHigh - minimumSpan;
                            if (sliderValueLow < barMinimum)
                            {
                                sliderValueLow = barMinimum;
                                sliderValueHigh = sliderValueLow + minimumSpan;
                            }
                        }
                    }
                    else
                    {
                        sliderValueLow = barMinimum;
                    }

                    if(_autoSet == false)
                    {
                        NotifyValuesChanged();
                        ForceUpdate();
                    }

                    // Repaints even while _autoSet suppresses notification, so the thumb still
                    // appears or disappears.
                    Invalidate();
                }
            }
        }

        private bool _showHighThumb = true;
        public bool ShowHighThumb
        {
            get => _showHighThumb;
            // Mirror of ShowLowThumb: showing lifts high to at least low + minimumSpan and, past
            // Maximum, pins high to Maximum and pulls low down; hiding parks high at Maximum,
            // which matches what the getter then reports.
            set
            {
                if (_showHighThumb != value)
                {
                    _showHighThumb = value;
                    if (_showHighThumb)
                    {
                        if (sliderValueHigh < sliderValueLow + minimumSpan)
                        {
                            sliderValueHigh = sliderValueLow + minimumSpan;
                            if (sliderValueHigh > barMaximum)
                            {
                                sliderValueHigh = barMaximum;
                                sliderValueLow = sliderValueHigh - minimumSpan;
                            }
                        }
                    }
                    else
                    {
                        sliderValueHigh = barMaximum;
                    }

                    if (_autoSet == false)
                    {
                        NotifyValuesChanged();
                        ForceUpdate();
                    }

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Factor between the integer slider values and ScaledValueLow and ScaledValueHigh.
        /// </summary>
        private float _rangeScale = 1.0f;
        /// <summary>
        /// Bar thickness across the control; 0 keeps the middle third. Example with a 30 px high
        /// horizontal control: 0 gives an inset of 10 px per side and a 10 px bar, and 20 gives an
        /// inset of 5 px per side and a 20 px bar.
        /// </summary>
        private int barSize = 0;
        public int BarSize
        {
            get => barSize;
            set
            {
                barSize = value;
                Invalidate();
            }
        }

        private int thumbSize = 15;
        public int ThumbSize
        {
            get => thumbSize;
            // Accepts only sizes above zero and below the full client width (horizontal) or height
            // (vertical). Anything else throws before the repaint and leaves the old size in
            // place.
            set
            {
                if (value > 0 &
                    value < (barOrientation == Orientation.Horizontal ?
                    ClientRectangle.Width : ClientRectangle.Height))
                {
                    thumbSize = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(
                         "ThumbSize must be greather than zero and less than half of Slider width");
                }
                Invalidate();
            }
        }

        private Size thumbRoundRectSize = new Size(8, 8);
        public Size ThumbRoundRectSize
        {
            get => thumbRoundRectSize;
            // A zero or negative dimension is raised to 1, so CreateRoundRectPath always receives
            // arcs with a positive size.
            set
            {
                int height = value.Height;
                int width = value.Width;
                if (height <= 0) height = 1;
                if (width <= 0) width = 1;
                thumbRoundRectSize = new Size(width, height);
                Invalidate();
            }
        }

        private Orientation barOrientation = Orientation.Horizontal;
        public System.Windows.Forms.Orientation Orientation
        {
            get => barOrientation;
            // Width and height are swapped on a change so that the control's long side keeps
            // running along the bar.
            set
            {
                if (barOrientation != value)
                {
                    barOrientation = value;
                    int temp = Width;
                    Width = Height;
                    Height = temp;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// True from a left mouse-down until mouse-up, because OnMouseDown sets Capture and
        /// OnMouseUp clears it.
        /// </summary>
        public bool IsMouseDown
        {
            get { return this.Capture; }
        }

        /// <summary>
        /// Rebuilt on each paint from the values, and Rectangle.Empty while the thumb is hidden, so
        /// hit tests against a hidden thumb always fail.
        /// </summary>
        private Rectangle thumbRectLow;
        private Rectangle thumbRectHigh;
        private int sliderValueLow = 25;
        public int SliderValueLow
        {
            get
            {
                if (_showLowThumb == false)
                    return 0; // 0 is the default if this thumb is not displayed

                return sliderValueLow;
            }
            // Clamps in order: first into Minimum..Maximum, then down to high - minimumSpan.
            // Example with 0..100 and high 75: writing 90 stores 73, and writing -5 stores 0.
            // ValuesChanged is raised only when the stored value actually changed, and outside the
            // lock.
            set
            {
                // ignore set of low value if Low thumb is hidden
                if (_showLowThumb == false)
                    return;

                bool changed = false;
                // The same lock is held for the whole of OnMouseDown, so a setter and a mouse-down
                // grab do not interleave.
                lock (_lockObj)
                {
                    if (value < barMinimum)
                    {
                        // cap to minimum value between bound of 0-100
                        value = barMinimum;
                    }
                    if (value > barMaximum)
                    {
                        // cap to maximum value between bound of 0-100
                        value = barMaximum;
                    }

                    if (value > sliderValueHigh - minimumSpan)
                    {
                        value = sliderValueHigh - minimumSpan;
                    }

                    if (sliderValueLow != value)
                    {
                        sliderValueLow = value;
                        changed = true;
                    }
                }

                if (changed && _autoSet == false)
                {
                    NotifyValuesChanged();
                    ForceUpdate();
                }
            }
        }

        private int sliderValueHigh = 75;
        public int SliderValueHigh
        {
            get
            {
                if (_showHighThumb == false)
                    return barMaximum; // barMaximum is the default if this thumb is not displayed

                return sliderValueHigh;
            }
            // Clamps into Minimum..Maximum, then, if the low thumb is shown, up to low +
            // minimumSpan. Example with low 25: writing 10 stores 27. It notifies only on a real
            // change.
            set
            {
                // ignore set of high value if High thumb is hidden
                if (_showHighThumb == false)
                    return;

                bool changed = false;
                lock (_lockObj)
                {
                    if (value < barMinimum)
                    {
                        // cap to minimum value between bound of 0-100
                        value = barMinimum;
                    }
                    if (value > barMaximum)
                    {
                        // cap to maximum value between bound of 0-100
                        value = barMaximum;
                    }

                    // don't allow high to go below low
                    if (_showLowThumb && value < (sliderValueLow + minimumSpan))
                    {
                        value = sliderValueLow + minimumSpan;
                    }

                    if (sliderValueHigh != value)
                    {
                        sliderValueHigh = value;
                        changed = true;
                    }
                }

                if (changed && _autoSet == false)
                {
                    NotifyValuesChanged();
                    ForceUpdate();
                }
            }
        }

        /// <summary>
        /// Example with a scale of 0.5: writing 12.3 stores Math.Round(24.6) = 25, and reading then
        /// returns 12.5, so a written value comes back rounded to a step of the scale.
        /// </summary>
        public float ScaledValueLow
        {
            get
            {
                return SliderValueLow * _rangeScale;
            }
            set
            {
                int internalValue = (int)Math.Round(value / _rangeScale);
                SliderValueLow = internalValue;
            }
        }
        public float ScaledValueHigh
        {
            get
            {
                return SliderValueHigh * _rangeScale;
            }
            set
            {
                int internalValue = (int)Math.Round(value / _rangeScale);
                SliderValueHigh = internalValue;
            }
        }

        private int barMinimum = 0;
        public int Minimum
        {
            get => barMinimum;
            // Must stay below Maximum or it throws and nothing changes. A visible low thumb now
            // under the bound is lifted to it, with high pushed to keep the span. Example: Minimum
            // 30 with low 25 and high 26 gives low 30 and high 32. This raises ValuesChanged
            // directly, even while _autoSet is true.
            set
            {
                if (value < barMaximum)
                {
                    barMinimum = value;
                    if (_showLowThumb && sliderValueLow < barMinimum)
                    {
                        sliderValueLow = barMinimum;
                        if (sliderValueHigh < sliderValueLow + minimumSpan)
                        {
                            sliderValueHigh = sliderValueLow + minimumSpan;
                        }
                        NotifyValuesChanged();
                    }
                    Invalidate();
                }
                else
                {
                    throw new ArgumentOutOfRangeException(
                         "Minimal value is greather than maximal one");
                }
            }
        }

        private int barMaximum = 100;
        public int Maximum
        {
            get => barMaximum;
            // Must stay above Minimum or it throws. A high value above the new bound is pinned to
            // it, and a visible low is pulled down to keep the span. Example: Maximum 50 with low
            // 49 and high 75 gives high 50 and low 48.
            set
            {
                if (value > barMinimum)
                {
                    barMaximum = value;
                    if (sliderValueHigh > barMaximum)
                    {
                        sliderValueHigh = barMaximum;
                        if (_showLowThumb && sliderValueLow > sliderValueHigh - minimumSpan)
                        {
                            sliderValueLow = sliderValueHigh - minimumSpan;
                        }
                        NotifyValuesChanged();
                    }
                    Invalidate();
                }
                else
                {
                    throw new ArgumentOutOfRangeException(
                         "Maximal value is lower than minimal one");
                }
            }
        }

        private uint smallChange = 1;
        /// <summary>
        /// Step for the arrow keys in OnKeyDown, cast to int before it is applied.
        /// </summary>
        public uint SmallChange
        {
            get => smallChange;
            set { smallChange = value; }
        }

        private uint largeChange = 5;
        /// <summary>
        /// Step for Page Up and Page Down in OnKeyDown.
        /// </summary>
        public uint LargeChange
        {
            get => largeChange;
            set { largeChange = value; }
        }

        private bool drawFocusRectangle = true;
        public bool DrawFocusRectangle
        {
            get => drawFocusRectangle;
            set
            {
                drawFocusRectangle = value;
                Invalidate();
            }
        }

        private bool drawSemitransparentThumb = true;
        /// <summary>
        /// While a drag holds the mouse capture, draws the thumbs at alpha 175 and leaves the span
        /// fill out under their shapes.
        /// </summary>
        public bool DrawSemitransparentThumb
        {
            get => drawSemitransparentThumb;
            set
            {
                drawSemitransparentThumb = value;
                Invalidate();
            }
        }

        private bool mouseEffects = true;
        /// <summary>
        /// Enables the lighter colours while the mouse is over the control and the darker thumb
        /// outline while a thumb is hovered or grabbed.
        /// </summary>
        public bool MouseEffects
        {
            get => mouseEffects;
            set
            {
                mouseEffects = value;
                Invalidate();
            }
        }

        private int mouseWheelBarPartitions = 10;
        public int MouseWheelBarPartitions
        {
            get => mouseWheelBarPartitions;
            // Rejects zero and negative counts with an exception and keeps the previous value.
            set
            {
                if (value > 0)
                {
                    mouseWheelBarPartitions = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException(
                         "MouseWheelBarPartitions has to be greather than zero");
                }
            }
        }

        private Color thumbOuterColor = Color.White;
        public Color ThumbOuterColor
        {
            get => thumbOuterColor;
            set
            {
                thumbOuterColor = value;
                Invalidate();
            }
        }

        private Color thumbInnerColor = Color.Gainsboro;
        public Color ThumbInnerColor
        {
            get => thumbInnerColor;
            set
            {
                thumbInnerColor = value;
                Invalidate();
            }
        }

        private Color thumbPenColor = Color.Silver;
        public Color ThumbPenColor
        {
            get => thumbPenColor;
            set
            {
                thumbPenColor = value;
                Invalidate();
            }
        }

        private Color barOuterColor = Color.SkyBlue;
        public Color BarOuterColor
        {
            get => barOuterColor;
            set
            {
                barOuterColor = value;
                Invalidate();
            }
        }

        private Color barInnerColor = Color.DarkSlateBlue;
        public Color BarInnerColor
        {
            get => barInnerColor;
            set
            {
                barInnerColor = value;
                Invalidate();
            }
        }

        private Color barPenColor = Color.Gainsboro;
        public Color BarPenColor
        {
            get => barPenColor;
            set
            {
                barPenColor = value;
                Invalidate();
            }
        }

        private Color elapsedOuterColor = Color.DarkGreen;
        public Color ElapsedOuterColor
        {
            get => elapsedOuterColor;
            set
            {
                elapsedOuterColor = value;
                Invalidate();
            }
        }

        private Color elapsedInnerColor = Color.Chartreuse;
        public Color ElapsedInnerColor
        {
            get => elapsedInnerColor;
            set
            {
                elapsedInnerColor = value;
                Invalidate();
            }
        }

        private bool drawCenter = false;
        /// <summary>
        /// Enables the centre marks, which DrawDoubleSlider draws only on vertical bars.
        /// </summary>
        public bool DrawCenter
        {
            get => drawCenter;
            set
            {
                drawCenter = value;
                Invalidate();
            }
        }

        private bool _onlyAnnounceMouseUp = false;
        /// <summary>
        /// Write-only. When true, drag steps stop raising ValuesChanged, and only the release in
        /// OnMouseUp announces the final values.
        /// </summary>
        public bool OnlyAnnounceMouseUp
        {
            set { _onlyAnnounceMouseUp = value; }
        }


        #endregion

        #region Drawing Methods

        /// <summary>
        /// Guards the value fields in the setters and the thumb selection in OnMouseDown.
        /// </summary>
        private object _lockObj = new object();

        /// <summary>
        /// Smallest gap kept between low and high by every path that changes them.
        /// </summary>
        int minimumSpan = 2;

        /// <summary>
        /// Paints the slider, lightening the colours while hovered. A disabled control is drawn in
        /// its normal colours and returns before the tooltip, so no tip is shown while disabled.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (Enabled)
            {
                if (mouseEffects && mouseInRegion)
                {
                    Color[] lightedColors = LightenColors(new Color[]
                    { thumbOuterColor, thumbInnerColor, thumbPenColor,
                  barOuterColor, barInnerColor, barPenColor});
                    DrawDoubleSlider(e, lightedColors[0], lightedColors[1], lightedColors[2],
                        lightedColors[3], lightedColors[4], lightedColors[5],
                        elapsedInnerColor, ElapsedOuterColor);

                }
                else
                {
                    DrawDoubleSlider(e, thumbOuterColor, thumbInnerColor, thumbPenColor,
                        barOuterColor, barInnerColor, barPenColor,
                        elapsedInnerColor, elapsedOuterColor);
                }
            }
            else
            {
                DrawDoubleSlider(e, thumbOuterColor, thumbInnerColor, thumbPenColor,
                    barOuterColor, barInnerColor, barPenColor,
                    elapsedInnerColor, elapsedOuterColor);
                return;
            }


            // The tip is drawn only when the timer has set _showToolTip and a mouse move has
            // filled in the text. After drawing, the flag is cleared and the timer restarted, so a
            // further draw needs another tick.
            if (_tooltipEnabled && _showToolTip)
            {
                SolidBrush boldBrush = new SolidBrush(_tooltipForeColor);
                SolidBrush backBrush = new SolidBrush(_tooltipBackColor);
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;

                lock (_tooltip)
                {
                    if ((_tooltip.Text != null) &&
                        (_tooltip.Text.Length > 0))
                    {
                        // Padding of 2 px around the measured text gives the background a small
                        // margin.
                        Size size = TextRenderer.MeasureText(_tooltip.Text, _tooltipFont);
                        size.Width += 2;
                        size.Height += 2;

                        // A local name, unrelated to the DrawCenter field: the midpoint of the bar
                        // rectangle.
                        Point drawCenter = new Point((barRect.Left + barRect.Right) / 2, (barRect.Top + barRect.Bottom) / 2);

                        // The tip sits at the cursor's x, centred on the bar vertically, and opens
                        // to the left in the right half so it stays inside the control. Example:
                        // bar centre 100, cursor at 150, tip 40 wide: it spans 110..150.
                        Point DrawAt = new Point(_tooltip.Cursor.X, drawCenter.Y - (size.Height / 2));
                        if (_tooltip.Cursor.X > drawCenter.X)
                            DrawAt.X -= size.Width;

                        _tooltip.Rect = new Rectangle(DrawAt, size);

                        e.Graphics.FillRectangle(backBrush, _tooltip.Rect);
                        e.Graphics.DrawString(_tooltip.Text, _tooltipFont, boldBrush, _tooltip.Rect,
                            format);
                        _showToolTip = false;
                        toolTipTimer.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Maps each value onto the free track length, which is the client length minus one thumb.
        /// Horizontally x = (value - Minimum) * (width - thumbSize) / (Maximum - Minimum);
        /// vertically the mapping runs from Maximum at the top. Example with a width of 200, thumb
        /// 15 and a 0..100 range: 25 gives 25 * 185 / 100 = 46 in integer arithmetic. The Minimum
        /// and Maximum setters keep the divisor above zero.
        /// </summary>
        private void DrawDoubleSlider(PaintEventArgs e,
            Color thumbOuterColorPaint, Color thumbInnerColorPaint, Color thumbPenColorPaint,
            Color barOuterColorPaint, Color barInnerColorPaint, Color barPenColorPaint,
            Color elapsedOuterColorPaint, Color elapsedInnerColorPaint)
        {
            try
            {
                if (barOrientation == Orientation.Horizontal)
                {
                    int top = (sliderValueLow - barMinimum) *
                        (ClientRectangle.Width - thumbSize) / (barMaximum - barMinimum);

                    if (_showLowThumb)
                        thumbRectLow = new Rectangle(top, 2, thumbSize - 1, ClientRectangle.Height - 5);
                    else
                        thumbRectLow = Rectangle.Empty;

                    top = (sliderValueHigh - barMinimum) *
                        (ClientRectangle.Width - thumbSize) / (barMaximum - barMinimum);

                    if (_showHighThumb)
                        thumbRectHigh = new Rectangle(top, 2, thumbSize - 1, ClientRectangle.Height - 5);
                    else
                        thumbRectHigh = Rectangle.Empty;
                }
                else
                {
                    // Vertical positions are measured from Maximum, so higher values sit nearer
                    // the top and the high thumb lies above the low one.
                    int t = (barMaximum - sliderValueLow) *
                        (ClientRectangle.Height - thumbSize) / (barMaximum - barMinimum);

                    if (_showLowThumb)
                        thumbRectLow = new Rectangle(2, t, ClientRectangle.Width - 5, thumbSize - 1);
                    else
                        thumbRectLow = Rectangle.Empty;

                    t = (barMaximum - sliderValueHigh) *
                        (ClientRectangle.Height - thumbSize) / (barMaximum - barMinimum);

                    if (_showHighThumb)
                        thumbRectHigh = new Rectangle(2, t, ClientRectangle.Width - 5, thumbSize - 1);
                    else
                        thumbRectHigh = Rectangle.Empty;
                }

                // barRect starts as the whole client area and is shrunk below to the bar's
                // thickness.
                barRect = ClientRectangle;
                thumbHalfRectLow = thumbRectLow;
                thumbHalfRectHigh = thumbRectHigh;

                LinearGradientMode mode;

                if (barOrientation == Orientation.Horizontal)
                {
                    mode = LinearGradientMode.Vertical;
                    int halfBarSize = barSize > 0 ?
                        (barRect.Height - barSize) / 2 : barRect.Height / 3;
                    barRect.Inflate(-1, -halfBarSize);
                    barHalfRect = barRect;
                    barHalfRect.Height /= 2;
                    thumbHalfRectLow.Height /= 2;
                    thumbHalfRectHigh.Height /= 2;
                    // The span runs from the centre of the low thumb to the centre of the high
                    // thumb.
                    int left = (thumbRectLow.Left + thumbRectLow.Right) / 2;
                    int right = (thumbRectHigh.Left + thumbRectHigh.Right) / 2;
                    spanRect = new Rectangle(left, barRect.Top, right - left, barRect.Height);
                }
                else
                {
                    mode = LinearGradientMode.Horizontal;
                    int halfBarSize = barSize > 0 ?
                        (barRect.Width - barSize) / 2 : barRect.Width / 3;
                    barRect.Inflate(-halfBarSize, -1);
                    barHalfRect = barRect;
                    barHalfRect.Width /= 2;
                    thumbHalfRectLow.Width /= 2;
                    thumbHalfRectHigh.Width /= 2;
                    // On a vertical bar the low centre is the lower edge of the span, so bottom -
                    // top is its height.
                    int bottom = (thumbRectLow.Top + thumbRectLow.Bottom) / 2;
                    int top = (thumbRectHigh.Top + thumbRectHigh.Bottom) / 2;
                    spanRect = new Rectangle(barRect.Left, top, barRect.Width, bottom - top);
                }

                // These paths are used both to draw the thumbs and to cut the thumb shapes out of
                // the span region during a drag.
                GraphicsPath thumbPathLow = CreateRoundRectPath(thumbRectLow, thumbRoundRectSize);
                GraphicsPath thumbPathHigh = CreateRoundRectPath(thumbRectHigh, thumbRoundRectSize);

                using (LinearGradientBrush backGroundBrush = new LinearGradientBrush(
                    barHalfRect, barOuterColorPaint, barInnerColorPaint, mode))
                {
                    // Because the brush covers only the half rectangle, TileFlipXY repeats it
                    // mirrored, so the fill blends outer to inner and back to outer across the
                    // bar.
                    backGroundBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
                    e.Graphics.FillRectangle(backGroundBrush, barRect);

                    using (LinearGradientBrush middleBrush = new LinearGradientBrush(
                    barHalfRect, elapsedOuterColorPaint, elapsedInnerColorPaint, mode))
                    {
                        middleBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
                        // With translucent thumbs during a drag, the span colour is left out under
                        // the thumb shapes so it does not show through them.
                        if (Capture && drawSemitransparentThumb)
                        {
                            Region middleRegion = new Region(spanRect);
                            middleRegion.Exclude(thumbPathLow);
                            middleRegion.Exclude(thumbPathHigh);
                            e.Graphics.FillRegion(middleBrush, middleRegion);
                        }
                        else
                        {
                            e.Graphics.FillRectangle(middleBrush, spanRect);
                        }
                    }

                    using (Pen barPen = new Pen(barPenColorPaint, 0.5f))
                    {
                        e.Graphics.DrawRectangle(barPen, barRect);
                    }
                }

                // Marks roughly where the value zero lies on a vertical bar, using two short 3 px
                // lines at x 0..10 and 20..30. It is skipped when either bound is at an Int32
                // extreme.
                if (drawCenter)
                {
                    if (barMaximum != Int32.MaxValue &&
                        barMinimum != Int32.MinValue)
                    {
                        if (barOrientation == Orientation.Vertical)
                        {
                            using (SolidBrush blueBrush = new SolidBrush(Color.LightGray))
                            {
                                // create a pen using the brush and the float value as a
                                // width argument
                                Pen blackPen = new Pen(blueBrush, 3);

                                // Example with a -50..50 range: y = (h - 2) * 50 / 100 + 2, about
                                // mid-height; with Minimum 0 the marks sit at the bottom of the
                                // bar.
                                int y = ((barHalfRect.Height - 2) * barMaximum) / (barMaximum - barMinimum) + 2;

                                e.Graphics.DrawLine(blackPen, new Point(0, y), new Point(10, y));
                                e.Graphics.DrawLine(blackPen, new Point(20, y), new Point(30, y));
                            }
                        }
                    }
                }
                Color thumbOuterColorPaintUse = thumbOuterColorPaint;
                Color thumbInnerColorPaintUse = thumbInnerColorPaint;


                if (Capture && drawSemitransparentThumb)
                {

                    // Alpha 175 of 255 makes the thumbs partly see-through while one is dragged.
                    thumbOuterColorPaintUse = Color.FromArgb(175, thumbOuterColorPaint);
                    thumbInnerColorPaintUse = Color.FromArgb(175, thumbInnerColorPaint);
                }

                if (_showLowThumb)
                {
                    using (LinearGradientBrush thumbBrushLow = new LinearGradientBrush(
                        thumbHalfRectLow, thumbOuterColorPaintUse, thumbInnerColorPaintUse, mode))
                    {
                        thumbBrushLow.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
                        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        e.Graphics.FillPath(thumbBrushLow, thumbPathLow);

                        Color thumbPenColorPaintLow = thumbPenColorPaint;
                        if (mouseEffects)
                        {
                            // A thumb outline darkens while that thumb is grabbed or under the
                            // mouse.
                            if (thumbCaptureLow || mouseInThumbRegionLow)
                            {
                                thumbPenColorPaintLow = ControlPaint.Dark(thumbPenColorPaintLow);
                            }
                        }
                        using (Pen thumbPenLow = new Pen(thumbPenColorPaintLow))
                        {
                            e.Graphics.DrawPath(thumbPenLow, thumbPathLow);
                        }
                    }
                }

                if (_showHighThumb)
                {
                    using (LinearGradientBrush thumbBrushHigh = new LinearGradientBrush(
                    thumbHalfRectHigh, thumbOuterColorPaintUse, thumbInnerColorPaintUse, mode))
                    {
                        thumbBrushHigh.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
                        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        e.Graphics.FillPath(thumbBrushHigh, thumbPathHigh);

                        Color thumbPenColorPaintHigh = thumbPenColorPaint;
                        if (mouseEffects)
                        {
                            if (thumbCaptureHigh || mouseInThumbRegionHigh)
                            {
                                thumbPenColorPaintHigh = ControlPaint.Dark(thumbPenColorPaintHigh);
                            }
                        }
                        using (Pen thumbPenHigh = new Pen(thumbPenColorPaintHigh))
                        {
                            e.Graphics.DrawPath(thumbPenHigh, thumbPathHigh);
                        }
                    }
                }
            }
            catch (Exception exc1)
            {
                // Drawing errors are only written to the console, so an exception does not leave
                // the paint handler.
                Console.WriteLine("DrawBackGround Error in " + this.Name + ":" + exc1.Message);
            }
        }

        /// <summary>
        /// Called with the slider itself on a right-click, when set.
        /// </summary>
        private ShowContextMenuDelegate _showExternContextMenu = null;

        public void SetContextMenuProvider(ShowContextMenuDelegate showContextMenu)
        {
            _showExternContextMenu = showContextMenu;
        }

        private void DoubleSlider_Click(object sender, EventArgs e)
        {
            // WinForms passes MouseEventArgs for mouse clicks, which lets the button be checked
            // here.
            if (((MouseEventArgs)e).Button == MouseButtons.Right)
            {
                if (_showExternContextMenu != null)
                {
                    _showExternContextMenu.Invoke(this);
                }
            }
        }
        #endregion

        #region Event Handlers
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }

        /// <summary>
        /// Set on enter and cleared on leave; OnPaint uses it for the lighter colours.
        /// </summary>
        private bool mouseInRegion;
        /// <summary>
        /// Each entry restarts the tooltip delay: the first tick comes after TOOLTIP_INITIAL ms,
        /// and the tip stays hidden until then.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            mouseInRegion = true;
            Invalidate();
            _showToolTip = false;
            toolTipTimer.Interval = TOOLTIP_INITIAL;
            toolTipTimer.Enabled = true;
        }

        /// <summary>
        /// Clears the hover flags, erases the tip's last area, empties its state and stops the
        /// timer, so no tip remains after leaving.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mouseInRegion = false;
            mouseInThumbRegionLow = false;
            mouseInThumbRegionHigh = false;
            lock (_tooltip)
            {
                if (!_tooltip.Rect.IsEmpty)
                    Invalidate(_tooltip.Rect);
                _tooltip.Cursor = Point.Empty;
                _tooltip.Text = string.Empty;
                _tooltip.Rect = Rectangle.Empty;
            }
            toolTipTimer.Enabled = false;
            _showToolTip = false;
            Invalidate();
        }

        private bool thumbCaptureLow = false;
        private bool thumbCaptureHigh = false;
        private enActiveThumb _clickedThumb = enActiveThumb.None;

        /// <summary>
        /// Picks the thumb to drag and then moves it to the cursor at once. A click on a thumb
        /// takes that thumb, with low winning where the two overlap.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            lock (_lockObj)
            {
                base.OnMouseDown(e);

                if (e.Button == MouseButtons.Left && Enabled == true)
                {
                    // If the mouse click is on one of the thumbs, use it...

                    if (_showLowThumb && thumbRectLow.Contains(e.Location))
                        thumbCaptureLow = true;

                    else if (_showHighThumb && thumbRectHigh.Contains(e.Location))
                        thumbCaptureHigh = true;

                    // Otherwise account for the click being near the more appropriate thumb...

                    else if (barOrientation == Orientation.Horizontal)
                    {
                        if (_showLowThumb && e.Location.X < thumbRectLow.Right)
                            thumbCaptureLow = true;

                        else if (_showHighThumb && e.Location.X > thumbRectHigh.Left)
                            thumbCaptureHigh = true;

                        else if (_showLowThumb && _showHighThumb)
                        {
                            int distA = e.Location.X - thumbRectLow.Right;
                            int distB = thumbRectHigh.Left - e.Location.X;

                            if (distA < distB)
                                thumbCaptureLow = true;
                            else
                                thumbCaptureHigh = true;
                        }
                        else if (_showLowThumb)
                        {
                            thumbCaptureLow = true;
                        }
                        else
                        {
                            thumbCaptureHigh = true;
                        }
                    }
                    else if (barOrientation == Orientation.Vertical)
                    {
                        // Vertical tests are mirrored, because the low thumb lies below the high
                        // one (larger y).
                        if (_showLowThumb && e.Location.Y > thumbRectLow.Top)
                            thumbCaptureLow = true;

                        else if (_showHighThumb && e.Location.Y < thumbRectHigh.Bottom)
                            thumbCaptureHigh = true;

                        else if (_showLowThumb && _showHighThumb)
                        {
                            int distA = thumbRectLow.Top - e.Location.Y;
                            int distB = e.Location.Y - thumbRectHigh.Bottom;

                            if (distA < distB)
                                thumbCaptureLow = true;
                            else
                                thumbCaptureHigh = true;
                        }
                        else if (_showLowThumb)
                        {
                            thumbCaptureLow = true;
                        }
                        else
                        {
                            thumbCaptureHigh = true;
                        }
                    }

                    // Kept after mouse-up, so the keyboard keeps moving the last clicked thumb.
                    if (thumbCaptureLow)
                    {
                        _clickedThumb = enActiveThumb.Low;
                    }
                    else if (thumbCaptureHigh)
                    {
                        _clickedThumb = enActiveThumb.High;
                    }
                    else
                    {
                        _clickedThumb = enActiveThumb.None;
                    }

                    Capture = true;

                    // Moves the thumb to the click at once, instead of waiting for the first mouse
                    // move.
                    HandleOnMouseMove(e, true);
                }
            }
        }

        /// <summary>
        /// Only the thumb last clicked moves, through its public setter, so clamping and
        /// notifications apply; before any click neither value changes.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (_showHighThumb && _clickedThumb == enActiveThumb.High)
            {
                switch (e.KeyCode)
                {
                    case Keys.Down:
                    case Keys.Left:
                        // Down and Left lower the value, Up and Right raise it. The uint steps are
                        // cast to int.
                        SliderValueHigh -= (int)smallChange;
                        e.Handled = true;
                        break;
                    case Keys.Up:
                    case Keys.Right:
                        SliderValueHigh += (int)smallChange;
                        e.Handled = true;
                        break;
                    case Keys.PageDown:
                        SliderValueHigh -= (int)largeChange;
                        e.Handled = true;
                        break;
                    case Keys.PageUp:
                        SliderValueHigh += (int)largeChange;
                        e.Handled = true;
                        break;
                }
            }

            if (_showLowThumb && _clickedThumb == enActiveThumb.Low)
            {
                switch (e.KeyCode)
                {
                    case Keys.Down:
                    case Keys.Left:
                        SliderValueLow -= (int)smallChange;
                        e.Handled = true;
                        break;
                    case Keys.Up:
                    case Keys.Right:
                        SliderValueLow += (int)smallChange;
                        e.Handled = true;
                        break;
                    case Keys.PageDown:
                        SliderValueLow -= (int)largeChange;
                        e.Handled = true;
                        break;
                    case Keys.PageUp:
                        SliderValueLow += (int)largeChange;
                        e.Handled = true;
                        break;
                }
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Routes every key other than Tab to OnKeyDown and consumes it, unless Shift is held, so
        /// arrow and page keys move the thumb instead of moving focus.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if ((keyData != Keys.Tab & Control.ModifierKeys != Keys.Shift))
            {
                OnKeyDown(new KeyEventArgs(keyData));
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        private bool mouseInThumbRegionLow;
        private bool mouseInThumbRegionHigh;
        protected override void OnMouseMove(MouseEventArgs e)
        {
            HandleOnMouseMove(e, false);
        }

        /// <summary>
        /// Shared by real mouse moves and by OnMouseDown with fromMouseDown true. It updates hover
        /// state, moves a grabbed thumb and refreshes the tooltip text.
        /// </summary>
        private void HandleOnMouseMove(MouseEventArgs e, bool fromMouseDown)
        {
            base.OnMouseMove(e);

            Point mouseLocation = e.Location;

            mouseInThumbRegionLow = _showLowThumb && thumbRectLow.Contains(e.Location);
            // No visibility check is needed for high, because a hidden high thumb has an empty
            // rectangle, which contains no point.
            mouseInThumbRegionHigh = thumbRectHigh.Contains(e.Location);

            if ((thumbCaptureLow || thumbCaptureHigh) && e.Button == MouseButtons.Left)
            {
                // Subtracts half a thumb, then scales by the range over the track length, which
                // inverts the paint mapping. Example with a width of 200, thumb 15 (half 7) and
                // 0..100: slope = 100 / 186; x 100 gives 93 * 0.5376, which is 49.99 and truncates
                // to 49.
                int location = barOrientation == Orientation.Horizontal ? mouseLocation.X : mouseLocation.Y;
                int halfThumb = thumbSize >> 1;
                location -= halfThumb;
                float slope;

                if (barOrientation == Orientation.Horizontal)
                {
                    slope = ((float)(barMaximum - barMinimum) / (float)(ClientSize.Width - (2 * halfThumb)));
                    if (thumbCaptureLow)
                    {
                        // Writes the field directly, bypassing the setter, so the clamping below
                        // must run before the value is used.
                        sliderValueLow = (int)(location * slope + barMinimum);
                    }
                    else
                    {
                        sliderValueHigh = (int)(location * slope + barMinimum);
                    }
                }
                else
                {
                    slope = ((float)(barMaximum - barMinimum) / (float)(ClientSize.Height - (2 * halfThumb)));
                    if (thumbCaptureLow)
                    {
                        sliderValueLow = (int)(barMaximum - (location * slope));
                    }
                    else
                    {
                        sliderValueHigh = (int)(barMaximum - (location * slope));
                    }
                }

                if (thumbCaptureLow)
                {
                    // Low is clamped to Minimum, then to high - minimumSpan, which also keeps it
                    // under Maximum.
                    if (sliderValueLow <= barMinimum)
                    {
                        sliderValueLow = barMinimum;
                    }
                    else if (sliderValueLow > (sliderValueHigh - minimumSpan))
                    {
                        sliderValueLow = sliderValueHigh - minimumSpan;
                    }
                }
                else
                {
                    // don't let high value below lower bound if Low Thumb is shown
                    if (_showLowThumb && sliderValueHigh < (sliderValueLow + minimumSpan))
                    {
                        sliderValueHigh = sliderValueLow + minimumSpan;
                    }
                    else if (sliderValueHigh >= barMaximum)
                    {
                        sliderValueHigh = barMaximum;
                    }
                    else if (sliderValueHigh < barMinimum)
                    {
                        sliderValueHigh = barMinimum;
                    }
                }

                // Raised on every drag step unless OnlyAnnounceMouseUp is set.
                if (!_onlyAnnounceMouseUp)
                    NotifyValuesChanged();
            }

            if (_tooltipEnabled && _showToolTip)
            {
                // Covers the bar's extent along x and the full height of the control.
                Rectangle hoverRect = new Rectangle(barRect.Left, ClientRectangle.Top,
                     barRect.Width, ClientRectangle.Height);

                if (hoverRect.Contains(e.Location))
                {
                    lock (_tooltip)
                    {
                        if (!_tooltip.Rect.IsEmpty)
                            Invalidate(_tooltip.Rect);
                        // The value under the cursor, mapped as a thumb drag maps it.
                        int half = thumbSize >> 1;
                        // Uses the same mapping as a drag, then clamps to Minimum..Maximum.
                        int frame = barOrientation == Orientation.Horizontal
                            ? (int)((e.X - half) * ((float)(barMaximum - barMinimum) / (float)(ClientSize.Width - (2 * half))) + barMinimum)
                            : (int)(barMaximum - (e.Y - half) * ((float)(barMaximum - barMinimum) / (float)(ClientSize.Height - (2 * half))));
                        frame = Math.Max(barMinimum, Math.Min(barMaximum, frame));
                        _tooltip.Cursor = e.Location;
                        _tooltip.FrameNo = frame;
                        // Example: at 30 frames per second frame 45 shows "1.50"; in degrees mode
                        // at 2 per frame it shows "90.00".
                        _tooltip.Value = _tooltipShowDegrees ? frame * _tooltipDegPerFrame : frame / _tooltipFramesPerSec;
                        _tooltip.Text = _tooltip.Value.ToString("F" + TOOLTIP_FRM);
                    }

                    // Restarts the one-shot timer; its tick sets _showToolTip, which lets the next
                    // paint draw the updated tip.
                    toolTipTimer.Enabled = true;
                }
                else
                {
                    lock (_tooltip)
                    {
                        // backing store drawn tooltip
                        if (!_tooltip.Rect.IsEmpty)
                            Invalidate(_tooltip.Rect);
                        // Clear it since we have exited bar:
                        _tooltip.Cursor = Point.Empty;
                        _tooltip.Text = string.Empty;
                        _tooltip.Rect = Rectangle.Empty;
                    }
                }
            }

            // Repaints on every move, so hover lightening and outline changes follow the cursor.
            Invalidate();
        }

        /// <summary>
        /// Releases the capture and, if a thumb was dragged, raises one final ValuesChanged; this
        /// is the only announcement of a drag when OnlyAnnounceMouseUp is set.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Capture = false;
            this.Cursor = System.Windows.Forms.Cursors.Default;

            mouseInThumbRegionLow = _showLowThumb && thumbRectLow.Contains(e.Location);
            mouseInThumbRegionHigh = thumbRectHigh.Contains(e.Location);

            if (thumbCaptureLow || thumbCaptureHigh)
            {
                thumbCaptureLow = false;
                thumbCaptureHigh = false;
                NotifyValuesChanged();
            }

            Invalidate();
        }

        /// <summary>
        /// Repaints when focus changes.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }
        #endregion

        #region Static Methods used in Paint
        /// <summary>
        /// Builds a clockwise outline starting on the top edge, with a quarter arc of the given
        /// size at each corner. The arcs start at 270, 0, 90 and 180 degrees and each sweep 90
        /// degrees.
        /// </summary>
        public static GraphicsPath CreateRoundRectPath(Rectangle rect, Size size)
        {
            GraphicsPath result = new GraphicsPath();

            result.AddLine(rect.Left + size.Width / 2, rect.Top,
              rect.Right - size.Width / 2, rect.Top);
            result.AddArc(rect.Right - size.Width, rect.Top,
              size.Width, size.Height, 270, 90);

            result.AddLine(rect.Right, rect.Top + size.Height / 2,
              rect.Right, rect.Bottom - size.Width / 2);
            result.AddArc(rect.Right - size.Width, rect.Bottom - size.Height,
              size.Width, size.Height, 0, 90);

            result.AddLine(rect.Right - size.Width / 2, rect.Bottom,
              rect.Left + size.Width / 2, rect.Bottom);
            result.AddArc(rect.Left, rect.Bottom - size.Height,
              size.Width, size.Height, 90, 90);

            result.AddLine(rect.Left, rect.Bottom - size.Height / 2,
              rect.Left, rect.Top + size.Height / 2);
            result.AddArc(rect.Left, rect.Top, size.Width, size.Height,
              180, 90);

            return result;
        }

        /// <summary>
        /// Returns a new array in the same order as the input; OnPaint relies on that order when it
        /// unpacks the six colours.
        /// </summary>
        public static Color[] LightenColors(params Color[] colorsToLighten)
        {
            Color[] result = new Color[colorsToLighten.Length];
            for (int i = 0; i < colorsToLighten.Length; i++)
            {
                result[i] = System.Windows.Forms.ControlPaint.Light(colorsToLighten[i]);
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Number of decimal places in the tooltip text, used as the "F" format precision.
        /// </summary>
        const int TOOLTIP_FRM = 2;

        /// <summary>
        /// val is degrees per frame when showDegrees is true and frames per second otherwise; the
        /// other factor keeps its previous value.
        /// </summary>
        public void EnableBarTooltip(bool showDegrees, double val)
        {
            _tooltipEnabled = true;
            _tooltipShowDegrees = showDegrees;
            if (_tooltipShowDegrees)
                _tooltipDegPerFrame = val;
            else
                _tooltipFramesPerSec = val;
        }

        /// <summary>
        /// Stops tooltip updates in mouse moves and drawing in OnPaint, and makes timer ticks stop
        /// setting _showToolTip.
        /// </summary>
        public void DisableBarTooltip()
        {
            _tooltipEnabled = false;
        }

        /// <summary>
        /// Delay in milliseconds before the first tip after the mouse enters.
        /// </summary>
        private const int TOOLTIP_INITIAL = 200;

        /// <summary>
        /// Delay in milliseconds between later redraws, once the first tick has passed.
        /// </summary>
        private const int TOOLTIP_UPDATE = 10;

        /// <summary>
        /// The timer works as a one-shot. Each tick disables it, switches it to the short interval
        /// after the first delay and, if tooltips are enabled, allows one draw; OnPaint or a mouse
        /// move restarts it.
        /// </summary>
        private void toolTipTimer_Tick(object sender, EventArgs e)
        {
            toolTipTimer.Enabled = false;

            if (toolTipTimer.Interval != TOOLTIP_UPDATE)
            {
                toolTipTimer.Interval = TOOLTIP_UPDATE;
            }

            if (_tooltipEnabled)
                _showToolTip = true;
        }

        #region Component Designer generated code

        /// <summary>
        /// The container owns the timer, so disposing it also disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblTooltipRef;
        private System.Windows.Forms.Timer toolTipTimer;

        /// <summary>
        /// Disposes the container and the components it owns, then the control itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated setup; the label's text, location and size matter only as a styling
        /// template, and the control starts at 200 by 30.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblTooltipRef = new System.Windows.Forms.Label();
            this.toolTipTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblTooltipRef
            // 
            this.lblTooltipRef.AutoSize = true;
            this.lblTooltipRef.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.lblTooltipRef.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTooltipRef.Location = new System.Drawing.Point(108, 110);
            this.lblTooltipRef.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblTooltipRef.Name = "lblTooltipRef";
            this.lblTooltipRef.Size = new System.Drawing.Size(140, 15);
            this.lblTooltipRef.TabIndex = 0;
            this.lblTooltipRef.Text = "100.0%, x: 0000, y: 0000";
            // 
            // toolTipTimer
            // 
            this.toolTipTimer.Tick += new System.EventHandler(this.toolTipTimer_Tick);
            // 
            // DoubleSlider
            // 
            this.Size = new System.Drawing.Size(200, 30);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
