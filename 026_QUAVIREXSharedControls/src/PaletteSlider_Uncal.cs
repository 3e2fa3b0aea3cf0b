/*
 * Draws and drives a two-thumb range slider for Windows Forms whose bar image comes from a
 * supplied calculator object and whose low and high integer values stay between Minimum and
 * Maximum and at least minimumSpan apart. Property setters, keyboard keys and mouse dragging all
 * write sliderValueLow and sliderValueHigh, and changes reach listeners through ValuesChanged as
 * values multiplied by _rangeScale. Thumb and bar rectangles are recomputed on each paint and
 * stored, and the mouse handlers hit-test against those stored rectangles, so geometry is only
 * current after a paint. While _autoSet is true, range updates pushed from the calculator's
 * preferences raise no ValuesChanged. A timer-driven tooltip shows the value under the cursor,
 * converted by frames per second or degrees per frame.
 */
namespace QUAVIREX.Shared.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using LorraRex;

    /// <summary>
    /// Summary description for PaletteSlider.
    /// </summary>
    [DefaultEvent("ValuesChanged")]
    [DefaultProperty("BarInnerColor")]
    public class PaletteSlider_Uncal : System.Windows.Forms.Control
    {
        /// <summary>
        /// Source of the bar bitmaps, the logger and the range preferences; DrawPaletteSlider asks
        /// it for a bitmap on every paint.
        /// </summary>
        private MotionMapCalculator_Uncal _mmc;
        /// <summary>
        /// Copied from the calculator in SetMotionMapCalculator; passing a null calculator leaves
        /// the previous logger in place.
        /// </summary>
        private QUAVIREX_log _logger;

        /// <summary>
        /// Swaps the calculator: both handlers are removed from the previous one before the field
        /// is replaced, so an old calculator no longer repaints or rescales this control. When the
        /// new calculator already holds a positive SliderRangeFract that differs from the current
        /// scale, the range handler runs at once so the thumbs pick up the stored limits without
        /// waiting for a RangeChanged event. Passing null only detaches.
        /// </summary>
        public void SetMotionMapCalculator(MotionMapCalculator_Uncal mmc)
        {
            if (_mmc != null)
            {
                _mmc.Preferences.RangeChanged -= Preferences_RangeChanged;
                _mmc.BarBitmapsChanged -= _mmc_BarBitmapsChanged;
            }
            _mmc = mmc;
            if (_mmc != null)
            {
                _logger = _mmc.Logger;

                _mmc.Preferences.RangeChanged += Preferences_RangeChanged;
                _mmc.BarBitmapsChanged += _mmc_BarBitmapsChanged;

                if (_mmc.Preferences.SliderRangeFract > 0 && _mmc.Preferences.SliderRangeFract != _rangeScale)
                {
                    // Called with a null sender; the handler does not read it.
                    Preferences_RangeChanged(null);
                }
            }
        }

        /// <summary>
        /// Repaints when the calculator reports new bar bitmaps, since the bitmap is fetched again
        /// on each paint.
        /// </summary>
        private void _mmc_BarBitmapsChanged(object sender)
        {
            ForceUpdate();
        }

        /// <summary>
        /// Scale factor as a percentage: a _rangeScale of 0.25 reads as 25.
        /// </summary>
        public float RangePercentage
        {
            get { return 100.0f * _rangeScale; }
        }

        /// <summary>
        /// Runs on RangeChanged and from SetMotionMapCalculator, and does nothing unless
        /// SliderRangeFract differs from the current scale. The new scale is stored before the
        /// limits are written so they convert into slider units with it, and _autoSet keeps the
        /// value setters from raising ValuesChanged or calling ForceUpdate meanwhile.
        /// </summary>
        private void Preferences_RangeChanged(object sender)
        {
            // range has changed, update slider
            if (_mmc.Preferences.SliderRangeFract != _rangeScale)
            {
                _autoSet = true;
                _rangeScale = _mmc.Preferences.SliderRangeFract;
                // Low is applied again after high, because the first pass is limited by the high
                // value still in place at that moment.
                ScaledValueLow = _mmc.Preferences.CurrentLimitLow;
                ScaledValueHigh = _mmc.Preferences.CurrentLimitHigh;
                ScaledValueLow = _mmc.Preferences.CurrentLimitLow;
                // Cleared only after all three assignments, so listeners get no event from this
                // path at all.
                _autoSet = false;
            }
        }

        /// <summary>
        /// Marks the control for repaint and then forces an immediate paint on the UI thread
        /// through Invoke, which blocks the caller until that paint is done. A hidden control does
        /// nothing, and without a window handle only Invalidate runs, since Invoke cannot be used
        /// before the handle exists.
        /// </summary>
        public void ForceUpdate()
        {
            if (Visible)
            {
                Invalidate();
                if (Visible && IsHandleCreated)
                {
                    // Called on the UI thread, Invoke runs the delegate directly; from another
                    // thread it waits for the UI thread, which is why the value setters call this
                    // only after leaving _lockObj.
                    Invoke(new Action(() =>
                    {
                        Update();
                    }));
                }
            }
        }

        /// <summary>
        /// Copies the event into a local first, so an unsubscribe on another thread between the
        /// null check and the call cannot leave a null delegate to invoke. Listeners receive scaled
        /// values, and a hidden low thumb arrives as 0 because SliderValueLow reads 0 then.
        /// </summary>
        protected void NotifyValuesChanged()
        {
            var handler = ValuesChanged;
            if (handler != null)
            {
                handler(this, ScaledValueLow, ScaledValueHigh);
            }
        }
        /// <summary>
        /// Turning the low thumb on pushes the stored low down to minimumSpan below high; if that
        /// falls under Minimum, low takes Minimum and high moves up instead. Example with Minimum 0
        /// and span 2: stored low 5 and high 1 give low -1, then low 0 and high 2. Listeners hear
        /// of that only outside _autoSet. Turning it off keeps the stored low, which the getter
        /// then hides as 0.
        /// </summary>
        public bool ShowLowThumb
        {
            get { return _showLowThumb; }
            set
            {
                _showLowThumb = value;
                if (_showLowThumb && sliderValueLow > sliderValueHigh - minimumSpan)
                {
                    sliderValueLow = sliderValueHigh - minimumSpan;
                    if (sliderValueLow < barMinimum)
                    {
                        sliderValueLow = barMinimum;
                        sliderValueHigh = sliderValueLow + minimumSpan;
                    }
                    if (!_autoSet)
                    {
                        NotifyValuesChanged();
                        ForceUpdate();
                    }
                }
                Invalidate();
            }
        }
        /// <summary>
        /// Thickness of the drawn bar across the control in pixels; zero or less leaves the middle
        /// third of the control, as worked out in DrawPaletteSlider.
        /// </summary>
        public int BarSize
        {
            get
            {
                return this.barSize;
            }
            set
            {
                this.barSize = value;
                this.Invalidate();
            }
        }
        public int ThumbSize
        {
            get
            {
                return this.thumbSize;
            }
            set
            {
                // Accepts only 1 up to one less than the control's length along the bar in the
                // current orientation, which keeps the drag divisor in HandleOnMouseMove positive
                // at the time it is set; anything else throws and keeps the old size.
                if (value > 0 && value < (barOrientation == Orientation.Horizontal ? ClientRectangle.Width : ClientRectangle.Height))
                {
                    thumbSize = value;
                }
                else
                {
                    throw (new System.ArgumentOutOfRangeException("ThumbSize must be greather than zero and less than half of Slider width"));
                }
                Invalidate();
            }
        }
        public System.Drawing.Size ThumbRoundRectSize
        {
            get
            {
                return this.thumbRoundRectSize;
            }
            set
            {
                // Each dimension below 1 becomes 1, so CreateRoundRectPath never gets a zero or
                // negative corner size. Example: (0, 6) is stored as (1, 6).
                int height = value.Height,
                    width = value.Width;

                if (height <= 0)
                {
                    height = 1;
                }
                if (width <= 0)
                {
                    width = 1;
                }

                thumbRoundRectSize = new System.Drawing.Size(width, height);
                Invalidate();
            }
        }
        public Orientation Orientation
        {
            get
            {
                return this.barOrientation;
            }
            set
            {
                // Changing orientation swaps Width and Height, so a 200 by 30 horizontal slider
                // becomes 30 by 200; setting the same orientation again changes nothing.
                if (barOrientation != value)
                {
                    this.barOrientation = value;
                    int swapSize = Width;
                    Width = Height;
                    Height = swapSize;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Reads mouse capture, which OnMouseDown sets and OnMouseUp clears.
        /// </summary>
        public bool IsMouseDown
        {
            get
            {
                return this.Capture;
            }
        }

        public int SliderValueLow
        {
            get
            {
                // Reads 0 while the low thumb is hidden, whatever value is stored, and the setter
                // ignores writes then.
                if (!_showLowThumb)
                {
                    return 0;
                }
                else
                {
                    return sliderValueLow;
                }
            }
            set
            {
                if (!_showLowThumb)
                {
                    return;
                }

                bool changed = false;
                lock (_lockObj)
                {
                    // Clamped in order to Minimum, Maximum, then minimumSpan below high, so the
                    // last rule wins. Example with range 0 to 100, high 75 and span 2: 90 passes
                    // the first two checks and is lowered to 73.
                    if (value < barMinimum)
                    {
                        value = barMinimum;
                    }
                    if (value > barMaximum)
                    {
                        value = barMaximum;
                    }
                    if (value > sliderValueHigh - minimumSpan)
                    {
                        value = sliderValueHigh - minimumSpan;
                    }

                    // Only a real change sets the flag, so writing the current value again raises
                    // no event and no repaint.
                    if (sliderValueLow != value)
                    {
                        sliderValueLow = value;
                        changed = true;
                    }
                }

                // Listeners and the repaint run after the lock is released: ForceUpdate waits in
                // Invoke for the UI thread, which may be waiting for the lock in OnMouseDown.
                if (changed && !_autoSet)
                {
                    NotifyValuesChanged();
                    ForceUpdate();
                }
            }
        }
        public int SliderValueHigh
        {
            get
            {
                return this.sliderValueHigh;
            }
            set
            {
                bool changed = false;
                lock (_lockObj)
                {
                    // Clamped to Minimum and Maximum, then raised to minimumSpan above low when
                    // the low thumb shows, and that last rule wins. Example with low 25 and span
                    // 2: 10 passes the range checks and becomes 27.
                    if (value < barMinimum)
                    {
                        value = barMinimum;
                    }
                    if (value > barMaximum)
                    {
                        value = barMaximum;
                    }
                    if (_showLowThumb)
                    {
                        if (value < sliderValueLow + minimumSpan)
                        {
                            value = sliderValueLow + minimumSpan;
                        }
                    }

                    if (sliderValueHigh != value)
                    {
                        sliderValueHigh = value;
                        changed = true;
                    }
                }

                // Listeners and the repaint run after the lock is released: ForceUpdate waits in
                // Invoke for the UI thread, which may be waiting for the lock in OnMouseDown.
                if (changed && !_autoSet)
                {
                    NotifyValuesChanged();
                    ForceUpdate();
                }
            }
        }

        /// <summary>
        /// Slider units times _rangeScale. The setter divides and rounds with Math.Round's default
        /// midpoint-to-even rule, then goes through SliderValueLow for clamping. Example with scale
        /// 0.5: setting 12.3 gives 24.6, rounded to 25, read back as 12.5; setting 12.25 gives
        /// 24.5, rounded to 24.
        /// </summary>
        public float ScaledValueLow
        {
            get { return SliderValueLow * _rangeScale; }
            set
            {
                int sliderVal = (int)Math.Round(value / _rangeScale);
                SliderValueLow = sliderVal;
            }
        }

        /// <summary>
        /// Same conversion as ScaledValueLow, clamped by the SliderValueHigh setter.
        /// </summary>
        public float ScaledValueHigh
        {
            get { return SliderValueHigh * _rangeScale; }
            set
            {
                int sliderVal = (int)Math.Round(value / _rangeScale);
                SliderValueHigh = sliderVal;
            }
        }

        /// <summary>
        /// Must stay below Maximum or the setter throws without changing anything. Raising it above
        /// a shown low thumb moves low up to it, and high follows when the gap drops under
        /// minimumSpan. These writes bypass the SliderValue setters, so ValuesChanged fires here
        /// even while _autoSet is set. Example: low 25, high 27, new Minimum 30 gives low 30 and
        /// high 32.
        /// </summary>
        public int Minimum
        {
            get
            {
                return this.barMinimum;
            }
            set
            {
                if (value < barMaximum)
                {
                    this.barMinimum = value;
                    if (_showLowThumb)
                    {
                        if (this.sliderValueLow < this.barMinimum)
                        {
                            this.sliderValueLow = this.barMinimum;
                            if (sliderValueHigh < sliderValueLow + minimumSpan)
                            {
                                this.sliderValueHigh = this.sliderValueLow + minimumSpan;
                            }
                            NotifyValuesChanged();
                        }
                    }
                    Invalidate();
                }
                else
                {
                    throw (new System.ArgumentOutOfRangeException("Minimal value is greather than maximal one"));
                }
            }
        }
        /// <summary>
        /// Must stay above Minimum or the setter throws. Lowering it under high moves high down to
        /// it, and a shown low thumb follows to keep minimumSpan, with ValuesChanged raised
        /// directly. Example: low 60, high 75, new Maximum 61 gives high 61 and low 59.
        /// </summary>
        public int Maximum
        {
            get
            {
                return this.barMaximum;
            }
            set
            {
                if (value > barMinimum)
                {
                    this.barMaximum = value;
                    if (this.sliderValueHigh > this.barMaximum)
                    {
                        this.sliderValueHigh = this.barMaximum;
                        if (_showLowThumb)
                        {
                            if (this.sliderValueLow > this.sliderValueHigh - minimumSpan)
                            {
                                this.sliderValueLow = this.sliderValueHigh - minimumSpan;
                            }
                        }
                        NotifyValuesChanged();
                    }
                    Invalidate();
                }
                else
                {
                    throw (new System.ArgumentOutOfRangeException("Maximal value is lower than minimal one"));
                }
            }
        }
        /// <summary>
        /// Step for the arrow keys in OnKeyDown, cast to int before it is applied.
        /// </summary>
        public uint SmallChange
        {
            get
            {
                return this.smallChange;
            }
            set
            {
                this.smallChange = value;
            }
        }
        /// <summary>
        /// Step for Page Up and Page Down in OnKeyDown.
        /// </summary>
        public uint LargeChange
        {
            get
            {
                return this.largeChange;
            }
            set
            {
                this.largeChange = value;
            }
        }
        public bool DrawFocusRectangle
        {
            get
            {
                return this.drawFocusRectangle;
            }
            set
            {
                this.drawFocusRectangle = value;
                Invalidate();
            }
        }
        /// <summary>
        /// While the mouse is captured and this is on, thumbs are drawn with alpha 175.
        /// </summary>
        public bool DrawSemitransparentThumb
        {
            get
            {
                return this.drawSemitransparentThumb;
            }
            set
            {
                this.drawSemitransparentThumb = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Enables the lightened palette while the cursor is over the control and the darker
        /// outline on a hovered or dragged thumb.
        /// </summary>
        public bool MouseEffects
        {
            get
            {
                return this.mouseEffects;
            }
            set
            {
                this.mouseEffects = value;
                Invalidate();
            }
        }
        public int MouseWheelBarPartitions
        {
            get
            {
                return this.mouseWheelBarPartitions;
            }
            set
            {
                // Must be positive; zero or less throws and keeps the previous value.
                if (value > 0)
                {
                    this.mouseWheelBarPartitions = value;
                }
                else
                {
                    throw (new System.ArgumentOutOfRangeException("MouseWheelBarPartitions has to be greather than zero"));
                }
            }
        }
        /// <summary>
        /// Outer and inner thumb colors feed the thumb gradient; each color setter repaints.
        /// </summary>
        public System.Drawing.Color ThumbOuterColor
        {
            get
            {
                return this.thumbOuterColor;
            }
            set
            {
                this.thumbOuterColor = value;
                Invalidate();
            }
        }
        public System.Drawing.Color ThumbInnerColor
        {
            get
            {
                return this.thumbInnerColor;
            }
            set
            {
                this.thumbInnerColor = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Outline color of both thumbs, darkened with ControlPaint.Dark on a hovered or dragged
        /// thumb when mouse effects are on.
        /// </summary>
        public System.Drawing.Color ThumbPenColor
        {
            get
            {
                return this.thumbPenColor;
            }
            set
            {
                this.thumbPenColor = value;
                Invalidate();
            }
        }
        public System.Drawing.Color BarOuterColor
        {
            get
            {
                return this.barOuterColor;
            }
            set
            {
                this.barOuterColor = value;
                Invalidate();
            }
        }
        public System.Drawing.Color BarInnerColor
        {
            get
            {
                return this.barInnerColor;
            }
            set
            {
                this.barInnerColor = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Color of the border drawn around the bar image.
        /// </summary>
        public System.Drawing.Color BarPenColor
        {
            get
            {
                return this.barPenColor;
            }
            set
            {
                this.barPenColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Draws two short marks at the zero position, and only on a vertical slider.
        /// </summary>
        public bool DrawCenter
        {
            get
            {
                return this.drawCenter;
            }
            set
            {
                this.drawCenter = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Write-only; when true, dragging no longer raises ValuesChanged on every move and
        /// listeners get the result from OnMouseUp.
        /// </summary>
        public bool OnlyAnnounceMouseUp
        {
            set
            {
                this._onlyAnnounceMouseUp = value;
            }
        }
        #region Components declaration
        private int barSize;
        private int thumbSize = 15;//15
        private Size thumbRoundRectSize = new Size(8, 8);//8,8
        private Orientation barOrientation;
        /// <summary>
        /// Recomputed on every paint by DrawPaletteSlider; OnMouseDown, HandleOnMouseMove and
        /// OnMouseUp hit-test against these last painted positions.
        /// </summary>
        private Rectangle barRect, barHalfRect,
                          thumbRectLow, thumbRectHigh,
                          thumbHalfRectLow, thumbHalfRectHigh,
                          spanRect;
        /// <summary>
        /// When false the low value reads as 0, cannot be set, and its thumb is neither drawn nor
        /// hit-tested.
        /// </summary>
        private bool _showLowThumb = true;
        /// <summary>
        /// _tooltipEnabled is the switch set by EnableBarTooltip; _showToolTip is armed by each
        /// timer tick and cleared after each paint of the tooltip.
        /// </summary>
        private bool _tooltipEnabled = false;
        private bool _showToolTip = false;
        private Font _tooltipFont = null;  // Default font
        private Color _tooltipBackColor;
        private Color _tooltipForeColor;
        private bool _tooltipShowDegrees = false;
        /// <summary>
        /// Divisor for the tooltip value when degrees are off; the degree factor below is a
        /// multiplier when they are on.
        /// </summary>
        private double _tooltipFramesPerSec = 1.0;
        private double _tooltipDegPerFrame = 1.0;
        /// <summary>
        /// Set only during Preferences_RangeChanged; it stops the value setters and ShowLowThumb
        /// from raising ValuesChanged or calling ForceUpdate.
        /// </summary>
        private bool _autoSet = false;

        /// <summary>
        /// Values in slider units within barMinimum and barMaximum; low is kept at least
        /// minimumSpan below high.
        /// </summary>
        private int sliderValueLow = 25;//25
        private int sliderValueHigh = 75;//75
        private int barMaximum = 100;//100
        private int barMinimum = 0;//0
        private uint smallChange = 1;//1
        private uint largeChange = 5;//5
        private bool drawCenter = false;

        /// <summary>
        /// Multiplier from slider units to the scaled values listeners see; taken from the
        /// calculator's SliderRangeFract.
        /// </summary>
        private float _rangeScale = 1.0f;

        private bool drawFocusRectangle = true;
        private bool drawSemitransparentThumb = true;
        private bool mouseEffects = true;
        private bool _onlyAnnounceMouseUp = false;
        private int mouseWheelBarPartitions = 10;
        /// <summary>
        /// Guards the two slider value setters and the whole of OnMouseDown.
        /// </summary>
        private object _lockObj = new object();

        private System.Drawing.Color thumbOuterColor = Color.White;
        private System.Drawing.Color thumbInnerColor = Color.Gainsboro;
        private System.Drawing.Color thumbPenColor = Color.Silver;
        private System.Drawing.Color barOuterColor = Color.SkyBlue;
        private System.Drawing.Color barInnerColor = Color.DarkSlateBlue;
        private System.Drawing.Color barPenColor = Color.Gainsboro;

        /// <summary>
        /// Number of decimals in the tooltip text, used as the precision of the F format.
        /// </summary>
        private const int TOOLTIP_FRM = 2;

        /// <summary>
        /// Called with this control on a right click; null means no menu is shown.
        /// </summary>
        private ShowContextMenuDelegate _showExternContextMenu;
        #endregion

        /// <summary>
        /// Written by the mouse handlers and read by OnPaint; every access in this class locks on
        /// the _tooltip instance itself.
        /// </summary>
        protected class BarToolTip
        {
            public Point Cursor;
            /// <summary>
            /// FrameNo holds the clamped slider value under the cursor; Value is that value after
            /// the degree or frame-rate conversion.
            /// </summary>
            public int FrameNo;
            public double Value;
            public String Text;
            public Rectangle Rect;
        }

        private BarToolTip _tooltip = new BarToolTip();

        /// <summary>
        /// Which thumb the keyboard moves; OnMouseDown sets it, and None makes OnKeyDown ignore the
        /// arrow and page keys.
        /// </summary>
        protected enum enActiveThumb { None, Low, High };
        // The current thumb remembered to use it when hitting key movements
        private enActiveThumb _clickedThumb;

        #region State variables
        /// <summary>
        /// Capture flags mark the thumb being dragged between mouse down and up; the region flags
        /// only choose the darker outline when painting.
        /// </summary>
        private bool mouseInRegion, thumbCaptureLow, thumbCaptureHigh,
                     mouseInThumbRegionLow, mouseInThumbRegionHigh;
        /// <summary>
        /// Kept only as a source of the tooltip font and colors; the constructor removes it from
        /// Controls.
        /// </summary>
        private System.Windows.Forms.Label lblTooltipRef;
        /// <summary>
        /// Drives the tooltip: the first tick comes after TOOLTIP_INITIAL, later ones after
        /// TOOLTIP_UPDATE.
        /// </summary>
        private System.Windows.Forms.Timer toolTipTimer;
        private int minimumSpan = 2;     // Low and High thumbs cannot be closer than it.
        #endregion

        /// <summary>
        /// Timer intervals in milliseconds: 200 before the first tooltip after entering, 10 between
        /// later refreshes.
        /// </summary>
        private const int TOOLTIP_INITIAL = 200;
        private const int TOOLTIP_UPDATE = 10;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Events of Slider
        /// <summary>
        /// Values passed are slider values multiplied by _rangeScale.
        /// </summary>
        public delegate void ValuesChangedHandler(
                                        object sender,
                                        float valueLow, float valueHigh);
        /// <summary>
        /// Raised from the value setters, Minimum, Maximum, ShowLowThumb, drag moves and mouse up.
        /// </summary>
        public event ValuesChangedHandler ValuesChanged;
        #endregion

        public PaletteSlider_Uncal(int valueLow, int valueHigh)
        {
            // Required by the Windows Form Designer
            InitializeComponent();

            // Style flags make the control paint itself with double buffering, take focus and
            // allow a transparent background.
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.ResizeRedraw |
                     ControlStyles.Selectable |
                     ControlStyles.UserMouse |
                     ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);
            _tooltipEnabled = false;
            _showToolTip = false;
            // Takes the designer label's font and colors as the tooltip style before the label is
            // removed.
            _tooltipFont = lblTooltipRef.Font;
            _tooltipBackColor = lblTooltipRef.BackColor;
            _tooltipForeColor = lblTooltipRef.ForeColor;
            _tooltipFramesPerSec = 1.0;
            _tooltipDegPerFrame = 1.0;
            // The text label for tool tip messages is not visible
            Controls.Remove(lblTooltipRef);

            BackColor = Color.Transparent;
            _showLowThumb = true;
            // Low is set before high and again after it, so a low above the default high of 75
            // is kept. Example: (80, 90) gives low 80 and high 90.
            SliderValueLow = valueLow;
            SliderValueHigh = valueHigh;
            // Another example: (10, 11) gives low 10, then high raised to 12 by minimumSpan, then
            // low 10 again.
            SliderValueLow = valueLow;

            // Right-click handling runs through Click, not through OnMouseDown.
            Click += new EventHandler(PaletteSlider_Click);
        }// PaletteSlider(int valueLow, int valueHigh)

        // Constructor that uses on-off thumb
        public PaletteSlider_Uncal()
            : this(25, 75)
        {

        }// PaletteSlider()


        /// <summary>
        /// Draws the slider with the lightened palette only while enabled, with mouse effects on
        /// and the cursor inside; a disabled control uses the normal colors. The tooltip is painted
        /// once per armed tick: after drawing it, _showToolTip is cleared and the timer restarted,
        /// so the next tick arms it again.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Draw slider
            if (!Enabled)
            {
                DrawPaletteSlider(e, thumbOuterColor, thumbInnerColor, thumbPenColor,
                    barOuterColor, barInnerColor, barPenColor);
                return;
            }
            else
            {
                if (mouseEffects)
                {
                    if (mouseInRegion)
                    {
                        Color[] lightColors =
                            LightenColors(thumbOuterColor, thumbInnerColor,
                                thumbPenColor, barOuterColor,
                                barInnerColor, barPenColor);
                        DrawPaletteSlider(e, lightColors[0], lightColors[1],
                            lightColors[2], lightColors[3], lightColors[4],
                            lightColors[5]);

                    }
                    else
                    {
                        DrawPaletteSlider(e, thumbOuterColor, thumbInnerColor,
                            thumbPenColor, barOuterColor, barInnerColor,
                            barPenColor);
                    }
                }
                else
                {
                    DrawPaletteSlider(e, thumbOuterColor, thumbInnerColor,
                        thumbPenColor, barOuterColor, barInnerColor,
                        barPenColor);
                }
            }

            if (_tooltipEnabled && _showToolTip )
            {
                SolidBrush foreBrush = new SolidBrush(_tooltipForeColor);
                SolidBrush backBrush = new SolidBrush(_tooltipBackColor);
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;

                lock (_tooltip)
                {
                    if (_tooltip.Text != null && _tooltip.Text.Length > 0)
                    {
                        // Size of text rectangle
                        Size stringSize = TextRenderer.MeasureText(_tooltip.Text, _tooltipFont);
                        // One pixel of padding on each side of the measured text.
                        stringSize.Width += 2;
                        stringSize.Height += 2;

                        // Cursor position needs to match text rectangle position,
                        // which is relative to edge of bar, not center
                        Point barCenterOrigin = new Point((barRect.Left + barRect.Right) / 2,
                            (barRect.Top + barRect.Bottom) / 2);
                        Point textRectOrigin = new Point(_tooltip.Cursor.X, barCenterOrigin.Y - stringSize.Height / 2);
                        // Example: bar center at x 100, text 40 wide: a cursor at 150 puts the box
                        // from 110 to 150; a cursor at 50 puts it from 50 to 90.
                        if (_tooltip.Cursor.X > barCenterOrigin.X)
                        {
                            // Shift left by text width so it won't run off the edge
                            textRectOrigin.X -= stringSize.Width;
                        }

                        // Stored so the mouse handlers can later invalidate exactly this area.
                        _tooltip.Rect = new Rectangle(textRectOrigin, stringSize);

                        // Draw string
                        e.Graphics.FillRectangle(backBrush, _tooltip.Rect);
                        e.Graphics.DrawString(_tooltip.Text, _tooltipFont, foreBrush, _tooltip.Rect, format);

                        _showToolTip = false;
                        toolTipTimer.Enabled = true;
                    }
                }

            } // _showToolTip

        }//void OnPaint(PaintEventArgs )

        /// <summary>
        /// Lays out the thumbs, bar and span from the current values and client size, stores those
        /// rectangles in fields for hit-testing, then draws the bar bitmap, its border, optional
        /// center marks and the thumbs. Every exception thrown inside is caught and dropped, so a
        /// failure part way leaves the rest of the frame undrawn with no error raised.
        /// </summary>
        private void DrawPaletteSlider(PaintEventArgs e, System.Drawing.Color thumbOuterColorPaint, System.Drawing.Color thumbInnerColorPaint, System.Drawing.Color thumbPenColorPaint, System.Drawing.Color barOuterColorPaint, System.Drawing.Color barInnerColorPaint, System.Drawing.Color barPenColorPaint)
        {
            try
            {
                LinearGradientMode gradientMode;

                if (barOrientation == Orientation.Horizontal)
                {
                    int arrowPixelsTop, arrowPixelsBottom;
                    if (_showLowThumb)
                    {
                        // The thumb's left edge maps the value linearly onto the width minus one
                        // thumb, so Maximum puts the thumb flush with the right edge. Example:
                        // width 200, thumb 15, range 0 to 100, low 25: 25 × 185 / 100 = 46 after
                        // integer division.
                        arrowPixelsTop = ((sliderValueLow - barMinimum) * (ClientRectangle.Width - thumbSize)) / (barMaximum - barMinimum);
                        // Leaves 2 pixels above the thumb and 3 below.
                        thumbRectLow = new Rectangle(arrowPixelsTop, 2, thumbSize - 1, ClientRectangle.Height - 5);
                    }
                    else
                    {
                        // A hidden low thumb gets an empty rectangle, which Contains never
                        // matches.
                        thumbRectLow = new Rectangle(0, 2, 0, 0);
                    }
                    arrowPixelsBottom = ((sliderValueHigh - barMinimum) * (ClientRectangle.Width - thumbSize)) / (barMaximum - barMinimum);
                    thumbRectHigh = new Rectangle(arrowPixelsBottom, 2, thumbSize - 1, ClientRectangle.Height - 5);
                }
                else
                {
                    int arrowPixelsLeft, arrowPixelsRight;
                    if (_showLowThumb)
                    {
                        // Vertical values run upward: the distance is measured from Maximum, so
                        // Maximum sits at the top.
                        arrowPixelsLeft = ((barMaximum - sliderValueLow) * (ClientRectangle.Height - thumbSize)) / (barMaximum - barMinimum);
                        thumbRectLow = new Rectangle(2, arrowPixelsLeft, ClientRectangle.Width - 5, thumbSize - 1);
                    }
                    else
                    {
                        thumbRectLow = new Rectangle(2, 0, 0, 0);
                    }
                    arrowPixelsRight = ((barMaximum - sliderValueHigh) * (ClientRectangle.Height - thumbSize)) / (barMaximum - barMinimum);
                    thumbRectHigh = new Rectangle(2, arrowPixelsRight, ClientRectangle.Width - 5, thumbSize - 1);
                }

                // Starts from the full client area and is shrunk below to the drawn bar.
                barRect = ClientRectangle;
                thumbHalfRectLow = thumbRectLow;
                thumbHalfRectHigh = thumbRectHigh;
                Bitmap rainbowBmp = null;

                if (barOrientation == Orientation.Horizontal)
                {
                    gradientMode = LinearGradientMode.Vertical;
                    rainbowBmp = _mmc.GetHorizontalBarBitmap();

                    // Reduce color range a bit so that areas above/below the centered range
                    // aren't lost due to width of thumbs
                    int halfBarDiff = barSize > 0 ? (barRect.Height - barSize) / 2 : barRect.Height / 3;

                    // Example with height 36: BarSize 10 removes 13 from each side and leaves a
                    // 10-pixel bar; BarSize 0 removes 12 from each side and leaves 12.
                    barRect.Inflate(-1, -halfBarDiff);
                    barHalfRect = barRect;
                    barHalfRect.Height /= 2;

                    // Half-height rectangles set the gradient period; with TileFlipXY the thumb
                    // fades from outer to inner over the first half and mirrors back over the
                    // second.
                    thumbHalfRectLow.Height /= 2;
                    thumbHalfRectHigh.Height /= 2;

                    int valueLowPixel = (thumbRectLow.Left + thumbRectLow.Right) / 2;
                    int valueHighPixel = (thumbRectHigh.Left + thumbRectHigh.Right) / 2;

                    // Span between the two thumb centers, across the full bar thickness.
                    spanRect = new Rectangle(valueLowPixel, barRect.Top, valueHighPixel - valueLowPixel, barRect.Height);
                }
                else
                {
                    gradientMode = LinearGradientMode.Horizontal;
                    rainbowBmp = _mmc.GetVerticalBarBitmap();

                    // Reduce color range a bit so that areas above/below the centered range
                    // aren't lost due to width of thumbs
                    int halfBarDiff = barSize > 0 ? (barRect.Width - barSize) / 2 : barRect.Width / 3;

                    barRect.Inflate(-halfBarDiff, -1);
                    barHalfRect = barRect;
                    barHalfRect.Width /= 2;

                    thumbHalfRectLow.Width /= 2;
                    thumbHalfRectHigh.Width /= 2;

                    int valueLowPixel = (thumbRectLow.Top + thumbRectLow.Bottom) / 2;
                    int valueHighPixel = (thumbRectHigh.Top + thumbRectHigh.Bottom) / 2;

                    // The vertical span runs from the high thumb's center down to the low thumb's,
                    // since high sits above low.
                    spanRect = new Rectangle(barRect.Left, valueHighPixel, barRect.Width, valueLowPixel - valueHighPixel);
                }

                // No path is built for a hidden low thumb, and the low drawing below is skipped in
                // that case.
                GraphicsPath pathLow = _showLowThumb ? CreateRoundRectPath(thumbRectLow, thumbRoundRectSize) : null;
                GraphicsPath pathHigh = CreateRoundRectPath(thumbRectHigh, thumbRoundRectSize);

                using (SolidBrush highlightBrush = new SolidBrush(Color.LightGreen))
                {
                    // The calculator's bitmap is stretched to fill the shrunk bar rectangle.
                    e.Graphics.DrawImage(rainbowBmp, barRect);
                    using (Pen barBorderPen = new Pen(barPenColorPaint, 0.5f))
                    {
                        e.Graphics.DrawRectangle(barBorderPen, barRect);

                    }
                }

                // Skipped for extreme int bounds and for horizontal bars.
                if (drawCenter && barMaximum != Int32.MaxValue && barMinimum != Int32.MinValue && barOrientation == Orientation.Vertical)
                {
                    using (SolidBrush brush = new SolidBrush(Color.LightGray))
                    {
                        Pen pen = new Pen(brush, 3);

                        // Places the mark where zero falls with Maximum at the top. Example:
                        // client height 200 gives a bar height of 198; with range -100 to 100,
                        // (196 × 100) / 200 + 2 = 100, the middle.
                        int pixel = (((barHalfRect.Height - 2) * barMaximum) / (barMaximum - barMinimum)) + 2;

                        // Draw line to symbolize 0.0 percentage
                        e.Graphics.DrawLine(pen, new Point(0, pixel), new Point(10, pixel));
                        e.Graphics.DrawLine(pen, new Point(20, pixel), new Point(30, pixel));
                    }
                }

                Color thumbOuterColorUsing = thumbOuterColorPaint;
                Color thumbInnerColorUsing = thumbInnerColorPaint;

                // Alpha 175 of 255 while the mouse is captured, so the bar shows through a dragged
                // thumb.
                if (Capture && drawSemitransparentThumb)
                {
                    thumbOuterColorUsing = Color.FromArgb(175, thumbOuterColorPaint);
                    thumbInnerColorUsing = Color.FromArgb(175, thumbInnerColorPaint);
                }

                if (_showLowThumb)
                {
                    // Low thumb
                    using (LinearGradientBrush brushLow = new LinearGradientBrush(thumbHalfRectLow,
                                                                        thumbOuterColorUsing, thumbInnerColorUsing,
                                                                        gradientMode))
                    {
                        // TileFlipXY mirrors the gradient past the half rectangle instead of
                        // restarting it.
                        brushLow.WrapMode = WrapMode.TileFlipXY;

                        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        e.Graphics.FillPath(brushLow, pathLow);

                        Color penC = thumbPenColorPaint;
                        if (this.mouseEffects)
                        {
                            // Either dragging or hovering darkens the outline.
                            if (thumbCaptureLow || mouseInThumbRegionLow)
                            {
                                penC = System.Windows.Forms.ControlPaint.Dark(penC);
                            }

                        }
                        using (Pen penLow = new Pen(penC))
                        {
                            e.Graphics.DrawPath(penLow, pathLow);
                        }
                    }
                }

                // High thumb
                using (LinearGradientBrush brushHigh = new LinearGradientBrush(thumbHalfRectHigh,
                                                                   thumbOuterColorUsing, thumbInnerColorUsing,
                                                                   gradientMode))
                {

                    brushHigh.WrapMode = WrapMode.TileFlipXY;

                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    e.Graphics.FillPath(brushHigh, pathHigh);
                    Color penH = thumbPenColorPaint;

                    // State variables used when the mouse button is pressed
                    if (this.mouseEffects)
                    {
                        if (thumbCaptureHigh || mouseInThumbRegionHigh)
                        {
                            penH = System.Windows.Forms.ControlPaint.Dark(penH);
                        }

                    }
                    using (Pen penHigh = new Pen(penH))
                    {
                        e.Graphics.DrawPath(penHigh, pathHigh);
                    }
                }
            }

            catch (Exception)
            {
            }
        }

        #region Interface
        /// <summary>
        /// Sets low before high without the repeated low used elsewhere, so low is limited by the
        /// old high. Example at scale 1 with 25 to 75: (80, 90) ends as 73 to 90.
        /// </summary>
        public void SetScaledValues(float valueLow, float valueHigh)
        {
            ScaledValueLow = valueLow;
            ScaledValueHigh = valueHigh;
        }

        /// <summary>
        /// The stored delegate is invoked by PaletteSlider_Click on a right click.
        /// </summary>
        public void SetContextMenuProvider(ShowContextMenuDelegate showContextMenu)
        {
            _showExternContextMenu = showContextMenu;
        }
        #endregion

        #region EventHandlers
        private void PaletteSlider_Click(object sender, EventArgs e)
        {
            // Reads the button from the MouseEventArgs carried by a mouse click.
            if (((MouseEventArgs)e).Button == MouseButtons.Right)
            {
                if (_showExternContextMenu != null)
                    _showExternContextMenu(this);
            }
        }

        /// <summary>
        /// Repaint so OnPaint switches between the disabled and enabled drawing.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            this.Invalidate();
        }

        /// <summary>
        /// Entering restarts the tooltip delay: nothing shows until the first tick after
        /// TOOLTIP_INITIAL arms _showToolTip.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.mouseInRegion = true;
            Invalidate();
            _showToolTip = false;
            toolTipTimer.Interval = TOOLTIP_INITIAL;
            toolTipTimer.Enabled = true; // & _showToolTip = false when the time is over

        }

        /// <summary>
        /// Clears hover state and the tooltip under its lock and stops the timer, so no tooltip
        /// stays drawn once the cursor has left.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.mouseInRegion = false;
            mouseInThumbRegionLow = false;
            mouseInThumbRegionHigh = false;

            lock (_tooltip)
            {
                // Probably unnecessary, as drawing the tooltip ignores anything outside of it
                if (!_tooltip.Rect.IsEmpty)
                {
                    this.Invalidate(_tooltip.Rect);
                }

                _tooltip.Cursor = Point.Empty;
                _tooltip.Text = string.Empty;
                _tooltip.Rect = Rectangle.Empty;
            }


            toolTipTimer.Enabled = false;
            _showToolTip = false;
            Invalidate();
        }

        /// <summary>
        /// Chooses a thumb to drag under _lockObj, using the rectangles from the last paint, for a
        /// left press on an enabled control. A press on a thumb takes that thumb, low first where
        /// they overlap; a press elsewhere takes the thumb on that side, or the nearer one between
        /// them with ties going to high. It then captures the mouse and runs the drag code at once,
        /// so the chosen thumb jumps to the cursor.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            lock (_lockObj)
            {
                base.OnMouseDown(e);
                // If we hit the left mouse button...
                if ((e.Button == MouseButtons.Left) && Enabled)
                {
                    // ...and we hit one of the thumbs, capture mouse input
                    if (_showLowThumb && thumbRectLow.Contains(e.Location))
                    {
                        thumbCaptureLow = true;
                    }
                    else if (thumbRectHigh.Contains(e.Location))
                    {
                        thumbCaptureHigh = true;
                    }
                    else
                    {
                        // ...Otherwise, if we hit the bar off of the thumb, we'll take the closest thumb to that
                        // and jump to that thumb position.
                        if (barOrientation == Orientation.Horizontal)
                        {
                            // Left of the low thumb's right edge means low; right of the high
                            // thumb's left edge means high.
                            if (_showLowThumb && e.Location.X < thumbRectLow.Right)
                            {
                                thumbCaptureLow = true;
                            }
                            else if (e.Location.X > thumbRectHigh.Left)
                            {
                                thumbCaptureHigh = true;
                            }
                            else
                            {
                                // Apparently in the middle (in the space between low and high bars, or they're both off)
                                // Pick the one that's closer, if they're both displayed. Otherwise use high.
                                if (_showLowThumb)
                                {
                                    // Example: low ends at 50, high starts at 120, click at 80: 30
                                    // to low and 40 to high, so low is taken.
                                    int distToLow = e.Location.X - thumbRectLow.Right;
                                    int distToHigh = thumbRectHigh.Left - e.Location.X;
                                    if (distToLow < distToHigh)
                                    {
                                        thumbCaptureLow = true;
                                    }
                                    else
                                    {
                                        thumbCaptureHigh = true;
                                    }
                                }
                                else
                                {
                                    thumbCaptureHigh = true;
                                }
                            }
                        }
                        else
                        {
                            // The vertical layout puts low below high, so anything below low's top
                            // edge goes to low and anything above high's bottom edge goes to high.
                            if (_showLowThumb && e.Location.Y > thumbRectLow.Top)
                            {
                                thumbCaptureLow = true;
                            }
                            else if (e.Location.Y < thumbRectHigh.Bottom)
                            {
                                thumbCaptureHigh = true;
                            }
                            else
                            {
                                // Apparently in the middle (in the space between low and high bars, or they're both off)
                                // Pick the one that's closer, if they're both displayed. Otherwise use high.
                                if (_showLowThumb)
                                {
                                    int distToLow = thumbRectLow.Top - e.Location.Y;
                                    int distToHigh = e.Location.Y - thumbRectHigh.Bottom;
                                    if (distToLow < distToHigh)
                                    {
                                        thumbCaptureLow = true;
                                    }
                                    else
                                    {
                                        thumbCaptureHigh = true;
                                    }
                                }
                                else
                                {
                                    thumbCaptureHigh = true;
                                }
                            }
                        }
                    }

                    // Remember the active thumb
                    if (thumbCaptureLow)
                    {
                        //low thumb
                        _clickedThumb = enActiveThumb.Low;
                    }
                    else if (thumbCaptureHigh)
                    {
                        // high thumb
                        _clickedThumb = enActiveThumb.High;
                    }
                    else
                    {
                        _clickedThumb = enActiveThumb.None;
                    }

                    // Capture also switches the thumbs to the semi-transparent drawing and makes
                    // IsMouseDown true.
                    this.Capture = true;
                    // Runs the drag logic with the press position, so the thumb jumps here before
                    // any move.
                    HandleOnMouseMove(e, true);
                }
            }
        }// OnMouseDown(MouseEventArgs 

        /// <summary>
        /// Moves only the thumb last chosen by a mouse press: Down and Left lower and Up and Right
        /// raise by SmallChange, Page Down and Page Up by LargeChange. Going through the
        /// SliderValue setters applies their clamping, ValuesChanged and immediate repaint.
        /// Example: high 75, LargeChange 5, Page Up gives 80. The event is passed on to the base
        /// class in every case.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            if (_clickedThumb == enActiveThumb.High)
            {
                switch (e.KeyCode)
                {
                    case System.Windows.Forms.Keys.Down:
                    case System.Windows.Forms.Keys.Left:
                        {
                            // Lower slider by the small change
                            this.SliderValueHigh -= (int)smallChange;
                            e.Handled = true;
                            break;
                        }

                    case System.Windows.Forms.Keys.Up:
                    case System.Windows.Forms.Keys.Right:
                        {
                            // Raise slider by the small change
                            this.SliderValueHigh += (int)smallChange;
                            e.Handled = true;
                            break;
                        }

                    case System.Windows.Forms.Keys.Next: // PageDown
                        {
                            // Lower slider by the large change
                            this.SliderValueHigh -= (int)largeChange;
                            e.Handled = true;
                            break;
                        }

                    case System.Windows.Forms.Keys.Prior: // PageUp
                        {
                            // Raise slider by the large change
                            this.SliderValueHigh += (int)largeChange;
                            e.Handled = true;
                            break;
                        }
                }

            }
            // Low keys also require a visible low thumb, whose setter would ignore the write
            // otherwise.
            if (_showLowThumb && _clickedThumb == enActiveThumb.Low)
            {
                switch (e.KeyCode)
                {
                    case System.Windows.Forms.Keys.Down:
                    case System.Windows.Forms.Keys.Left:
                        {
                            // Lower slider by the small change
                            this.SliderValueLow -= (int)smallChange;
                            e.Handled = true;
                            break;
                        }

                    case System.Windows.Forms.Keys.Up:
                    case System.Windows.Forms.Keys.Right:
                        {
                            // Raise slider by the small change
                            this.SliderValueLow += (int)smallChange;
                            e.Handled = true;
                            break;
                        }

                    case System.Windows.Forms.Keys.Next: // PageDown
                        {
                            // Lower slider by the large change
                            this.SliderValueLow -= (int)largeChange;
                            e.Handled = true;
                            break;
                        }

                    case System.Windows.Forms.Keys.Prior: // PageUp
                        {
                            // Raise slider by the large change
                            this.SliderValueLow += (int)largeChange;
                            e.Handled = true;
                            break;
                        }
                }

            }


            base.OnKeyDown(e);
        }//protected override void OnKeyDown(KeyEventArgs e)

        /// <summary>
        /// Routes every key except Tab, and any key while Shift alone is held, to OnKeyDown, so
        /// arrow and page keys move thumbs instead of focus.
        /// </summary>
        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            if (keyData == System.Windows.Forms.Keys.Tab || Control.ModifierKeys == System.Windows.Forms.Keys.Shift)
                return base.ProcessDialogKey(keyData);
            // Reported as handled even when no thumb is active, so such keys go no further.
            OnKeyDown(new System.Windows.Forms.KeyEventArgs(keyData));
            return true;
        }


        /// <summary>
        /// Plain moves share the drag code with OnMouseDown.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            this.HandleOnMouseMove(e, false);
        }

        /// <summary>
        /// Updates hover flags, drags the captured thumb while the left button is held, refreshes
        /// the tooltip text, then invalidates. Drag values are written straight to the fields and
        /// clamped here rather than through the property setters, so ForceUpdate is not called;
        /// ValuesChanged is raised here unless OnlyAnnounceMouseUp was set.
        /// </summary>
        private void HandleOnMouseMove(MouseEventArgs e, bool fromMouseDown)
        {
            base.OnMouseMove(e);

            Point mouseLocation = new Point(e.Location.X, e.Location.Y);

            if (_showLowThumb)
            {
                if (this.thumbRectLow.Contains(e.Location))
                {
                    mouseInThumbRegionLow = true;
                }
                else
                {
                    mouseInThumbRegionLow = false;
                }
            }
            else
            {
                mouseInThumbRegionLow = false;
            }

            if (this.thumbRectHigh.Contains(e.Location))
            {
                mouseInThumbRegionHigh = true;
            }
            else
            {
                mouseInThumbRegionHigh = false;
            }

            // If we have the thumb capture and the left mouse button is pressed...
            if ((thumbCaptureLow || thumbCaptureHigh) && e.Button == MouseButtons.Left)
            {
                // ...figure out where the mouse cursor is in relation to the whole control...
                int pos = (barOrientation == Orientation.Horizontal) ? mouseLocation.X : mouseLocation.Y;

                // Extra intricacy to compensate for the fact that we are setting the start
                // of a thumb, but we will likely want to have the thumb always move along
                // its center instead, as if the withdrawn portion of the thumb were also
                // pressed up against the edge of the control (extreme value) when it reaches
                // the edge of the bar
                int thumbHalfWidth = thumbSize >> 1;
                // Example: thumbSize 15 gives a half of 7, so a cursor at x 100 becomes 93.
                pos -= thumbHalfWidth;

                // ...divide with the client width of the trackbar...
                float scaling;
                if (barOrientation == Orientation.Horizontal)
                {
                    // Divides the range by the travel of the thumb's left edge. Example: width 200
                    // and half 7 give 100 / 186, so pos 93 maps to 50 after truncation.
                    scaling = (float)(barMaximum - barMinimum) / (float)(ClientSize.Width - (2 * thumbHalfWidth));

                    if (thumbCaptureLow)
                    {
                        sliderValueLow = (int)((pos * scaling) + barMinimum);
                    }
                    else
                    {
                        this.sliderValueHigh = (int)((pos * scaling) + barMinimum);
                    }
                }
                else
                {
                    scaling = (float)(barMaximum - barMinimum) / (float)(ClientSize.Height - (2 * thumbHalfWidth));

                    if (thumbCaptureLow)
                    {
                        // Vertical values grow upward, so the offset is subtracted from Maximum.
                        sliderValueLow = (int)(barMaximum - (pos * scaling));
                    }
                    else
                    {
                        this.sliderValueHigh = (int)(barMaximum - (pos * scaling));
                    }
                }

                // Low is clamped to Minimum and to minimumSpan below high, which also keeps it
                // under Maximum while high is in range.
                if (thumbCaptureLow)
                {
                    if (sliderValueLow <= barMinimum)
                    {
                        sliderValueLow = barMinimum;
                    }
                    else if (sliderValueLow > sliderValueHigh - minimumSpan)
                    {
                        sliderValueLow = sliderValueHigh - minimumSpan;
                    }
                }
                else
                {
                    // The else-if chain applies only the first matching rule: span above low, then
                    // Maximum, then Minimum. Example with low 25 and span 2: a computed 20 becomes
                    // 27.
                    if (_showLowThumb && sliderValueHigh < sliderValueLow + minimumSpan)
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

                if (!_onlyAnnounceMouseUp)
                {
                    NotifyValuesChanged();
                }
            }

            // Tooltip text is refreshed only once the timer has armed _showToolTip.
            if (_tooltipEnabled && _showToolTip)
            {
                // Spans the bar's horizontal extent and the full client height.
                Rectangle barRect = new Rectangle(this.barRect.Left, ClientRectangle.Top, this.barRect.Width, ClientRectangle.Height);
                if (barRect.Contains(e.Location))
                {
                    // Still over the bar: clear the old tooltip area, set the text for the value
                    // under the cursor and keep the timer running
                    int half = thumbSize >> 1;
                    // Same mapping as the drag code, then clamped to the range, since the
                    // half-thumb margin at either end maps outside it.
                    int val = barOrientation == Orientation.Horizontal
                        ? (int)((e.X - half) * ((float)(barMaximum - barMinimum) / (float)(ClientSize.Width - (2 * half))) + barMinimum)
                        : (int)(barMaximum - (e.Y - half) * ((float)(barMaximum - barMinimum) / (float)(ClientSize.Height - (2 * half))));
                    val = Math.Max(barMinimum, Math.Min(barMaximum, val));
                    lock (_tooltip)
                    {
                        if (!_tooltip.Rect.IsEmpty)
                        {
                            Invalidate(_tooltip.Rect);
                        }
                        _tooltip.Cursor = e.Location;
                        _tooltip.FrameNo = val;
                        // Example: 25 frames per second and value 50 give 2.00; with degrees on
                        // and 1.5 per frame, 75.00.
                        _tooltip.Value = _tooltipShowDegrees ? val * _tooltipDegPerFrame : val / _tooltipFramesPerSec;
                        _tooltip.Text = _tooltip.Value.ToString("F" + TOOLTIP_FRM);
                    }

                    // Keeps the timer running so the next tick arms the paint of the new text.
                    toolTipTimer.Enabled = true;
                }
                else
                {
                    // Outside the bar the old tooltip area is repainted and the tooltip cleared.
                    lock (_tooltip)
                    {
                        if (!_tooltip.Rect.IsEmpty)
                        {
                            Invalidate(_tooltip.Rect);
                        }
                        _tooltip.Cursor = Point.Empty;
                        _tooltip.Text = string.Empty;
                        _tooltip.Rect = Rectangle.Empty;
                    }
                }

            }

            this.Invalidate();
        }//void OnMouseMove(MouseEventArgs e)

        /// <summary>
        /// Ends a drag: releases capture, restores the default cursor and updates hover flags at
        /// the release point. Only if a thumb was being dragged is ValuesChanged raised, once, with
        /// the final values; that is the event listeners rely on when OnlyAnnounceMouseUp is set.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Capture = false;
            this.Cursor = System.Windows.Forms.Cursors.Default;

            if (_showLowThumb)
            {
                if (this.thumbRectLow.Contains(e.Location))
                {
                    mouseInThumbRegionLow = true;
                }
                else
                {
                    mouseInThumbRegionLow = false;
                }
            }
            else
            {
                mouseInThumbRegionLow = false;
            }

            if (this.thumbRectHigh.Contains(e.Location))
            {
                mouseInThumbRegionHigh = true;
            }
            else
            {
                mouseInThumbRegionHigh = false;
            }
            // Release mouse capture
            if (thumbCaptureLow || thumbCaptureHigh)
            {
                thumbCaptureLow = false;
                thumbCaptureHigh = false;
                NotifyValuesChanged();
            }

            Invalidate();
        }//protected override OnMouseUp(MouseEventArgs e)

        /// <summary>
        /// Focus changes repaint the control.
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

        /// <summary>
        /// Turns on the bar tooltip; val is degrees per frame when showDegrees is true and frames
        /// per second otherwise, and the factor for the other mode keeps its previous value.
        /// Nothing shows until the timer started in OnMouseEnter ticks.
        /// </summary>
        public void EnableBarTooltip(bool showDegrees, double val)
        {
            _tooltipEnabled = true;
            _tooltipShowDegrees = showDegrees;
            if (_tooltipShowDegrees)
            {
                _tooltipDegPerFrame = val;
            }
            else
            {
                _tooltipFramesPerSec = val;
            }
        }

        /// <summary>
        /// Stops tooltip painting, text updates and arming by the timer; any stored tooltip text is
        /// left as it is.
        /// </summary>
        public void DisableBarTooltip()
        {
            _tooltipEnabled = false;
        }

        #region mouse tool tip
        /// <summary>
        /// Each tick is one-shot: the timer stops, switches to the short refresh interval after the
        /// first delay and arms _showToolTip; OnPaint restarts it after drawing the tooltip.
        /// </summary>
        private void toolTipTimer_Tick(object sender, EventArgs e)
        {
            this.toolTipTimer.Enabled = false;
            if (this.toolTipTimer.Interval != TOOLTIP_UPDATE)
                this.toolTipTimer.Interval = TOOLTIP_UPDATE;
            if (_tooltipEnabled)
                this._showToolTip = true;
        }
        #endregion
        #endregion

        #region util
        /// <summary>
        /// Builds a rounded rectangle from straight edges and quarter arcs, going clockwise from
        /// the top edge. size is the full ellipse used at each corner, so each corner radius is
        /// half of it; 8 by 8 gives 4-pixel radii. Arc angles are in degrees, with 0 pointing right
        /// and 90 pointing down.
        /// </summary>
        public static GraphicsPath CreateRoundRectPath(Rectangle rect, Size size)
        {
            var path = new GraphicsPath();

            // Top - TopRight - Right
            path.AddLine(rect.Left + (size.Width / 2), rect.Top, rect.Right - (size.Width / 2), rect.Top);
            path.AddArc(rect.Right - size.Width, rect.Top, size.Width, size.Height, 270, 90);
            path.AddLine(rect.Right, rect.Top + (size.Height / 2), rect.Right, rect.Bottom - (size.Width / 2));

            // Right - BottomRight - Bottom
            path.AddArc(rect.Right - size.Width, rect.Bottom - size.Height, size.Width, size.Height, 0, 90);
            path.AddLine(rect.Right - (size.Width / 2), rect.Bottom, rect.Left + (size.Width / 2), rect.Bottom);
            path.AddArc(rect.Left, rect.Bottom - size.Height, size.Width, size.Height, 90, 90);

            // Left
            path.AddLine(rect.Left, rect.Bottom - (size.Height / 2), rect.Left, rect.Top + (size.Height / 2));

            // Top Left
            path.AddArc(rect.Left, rect.Top, size.Width, size.Height, 180, 90);

            return path;
        }

        /// <summary>
        /// Returns a new array with ControlPaint.Light applied to each color in the same order, so
        /// OnPaint can index the result like its arguments.
        /// </summary>
        public static Color[] LightenColors(params Color[] colorsToLighten)
        {
            var retColors = new Color[colorsToLighten.Length];
            for (int i = 0; i < colorsToLighten.Length; ++i)
            {
                retColors[i] = System.Windows.Forms.ControlPaint.Light(colorsToLighten[i]);
            }
            return retColors;
        }
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container owns toolTipTimer, which InitializeComponent created with
            // it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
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
            // PaletteSlider_Uncal
            // 
            this.Size = new System.Drawing.Size(200, 30);
            this.ResumeLayout(false);

        }
        #endregion

    }// class
}// namespace
