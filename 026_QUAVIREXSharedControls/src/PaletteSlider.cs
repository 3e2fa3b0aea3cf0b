/*
 * Provides a two-thumb range slider that draws a bar image from a MotionMapCalculator and keeps a
 * low and a high integer value inside Minimum..Maximum, at least minimumSpan apart while both
 * thumbs are shown. Painting computes the thumb rectangles from the values and stores them in
 * fields. The mouse handlers hit-test those stored rectangles and map the cursor back to values,
 * so hit testing follows the last paint. Listeners get changes through ValuesChanged as values
 * multiplied by _rangeScale. Nothing of the bar or thumbs is drawn until SetMotionMapCalculator
 * supplies a calculator, because painting fetches the bar bitmap first. A one-shot timer throttles
 * an optional value tooltip that follows the cursor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.CompilerServices;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// In the designer, double-clicking the control wires ValuesChanged, and the property grid
    /// opens on BarInnerColor.
    /// </summary>
    [DefaultEvent("ValuesChanged"), DefaultProperty("BarInnerColor")]
    public class PaletteSlider : Control
    {
        /// <summary>
        /// Holds the tooltip's cursor, text and last drawn rectangle. OnPaint, HandleOnMouseMove
        /// and OnMouseLeave share it and also use it as their lock object.
        /// </summary>
        private BarToolTip _tooltip = new BarToolTip();

        /// <summary>
        /// The two values are the scaled ones (ScaledValueLow and ScaledValueHigh), not the raw
        /// integers, so a hidden thumb reports Minimum or Maximum times the scale.
        /// </summary>
        public delegate void ValuesChangedHandler(object sender, float valueLow, float valueHigh);

        /// <summary>
        /// Raised only through NotifyValuesChanged. That happens on each drag step unless
        /// OnlyAnnounceMouseUp is set, once on mouse up after a drag, and from the value and
        /// visibility setters.
        /// </summary>
        public event ValuesChangedHandler ValuesChanged;

        ///<summary>
        /// MotionMapCalculator
        ///</summary>
        MotionMapCalculator _mmc;

        ///<summary>
        /// Logger
        ///</summary>
        LorraRex.QUAVIREX_log _logger;

        /// <summary>
        /// Layout rectangles in client coordinates, rebuilt on every paint by DrawPaletteSlider.
        /// Mouse hit tests and the tooltip placement read whatever the last paint left here.
        /// </summary>
        private Rectangle barRect;
        /// <summary>
        /// Upper (horizontal) or left (vertical) half of barRect. Only the DrawCenter marker reads
        /// it.
        /// </summary>
        private Rectangle barHalfRect;
        /// <summary>
        /// Half-size copies of the thumb rectangles, used as the gradient brush area so that the
        /// mirrored tiling runs outer colour, inner colour, outer colour across the thumb.
        /// </summary>
        private Rectangle thumbHalfRectLow;
        private Rectangle thumbHalfRectHigh;
        /// <summary>
        /// Area between the two thumb centres, recomputed on each paint.
        /// </summary>
        private Rectangle spanRect;
        private Rectangle thumbRectLow;
        private Rectangle thumbRectHigh;

        /// <summary>
        /// Set by EnableBarTooltip and cleared by DisableBarTooltip. OnPaint and HandleOnMouseMove
        /// check it together with _showToolTip.
        /// </summary>
        private bool _tooltipEnabled;
        /// <summary>
        /// Armed by the timer tick and disarmed right after a tooltip is drawn or the mouse leaves.
        /// This limits how often the tooltip is rebuilt.
        /// </summary>
        private bool _showToolTip;
        /// <summary>
        /// Font and colours are copied from lblTooltipRef in the constructor, so the designer label
        /// acts only as a style template.
        /// </summary>
        private Font _tooltipFont;
        private Color _tooltipBackColor;
        private Color _tooltipForeColor;
        /// <summary>
        /// Chooses the tooltip conversion. When true the tooltip shows frame times
        /// _tooltipDegPerFrame, otherwise frame divided by _tooltipFramesPerSec. Both factors start
        /// at 1.
        /// </summary>
        private bool _tooltipShowDegrees;
        private double _tooltipFramesPerSec;
        private double _tooltipDegPerFrame;

        /// <summary>
        /// When a thumb is hidden, its getter returns the bound, its setter is ignored, and its
        /// rectangle is collapsed to zero size so that hit tests miss it.
        /// </summary>
        private bool _showLowThumb = true;
        private bool _showHighThumb = true;
        /// <summary>
        /// Multiplier between the integer slider values and the scaled values. With 1f the two are
        /// equal, and RangePercentage reports 100.
        /// </summary>
        private float _rangeScale = 1f;

        /// <summary>
        /// Designer container. It owns toolTipTimer, so Dispose releases the timer through it.
        /// </summary>
        private IContainer components;
        private Label lblTooltipRef;
        private Timer toolTipTimer;

        ///<summary>
        /// Set MotionMapCalculator
        ///</summary>
        public void SetMotionMapCalculator(MotionMapCalculator mmc)
        {
            // Detaching from the previous calculator first means that passing the same instance
            // twice still leaves a single subscription, and an old calculator no longer repaints
            // this control.
            if (_mmc != null)
            {
                _mmc.BarBitmapsChanged -= _mmc_BarBitmapsChanged;
            }
            _mmc = mmc;
            if (_mmc != null)
            {
                // The logger is taken from the calculator, so _logger is only set once a non-null
                // calculator has been supplied.
                _logger = _mmc.Logger;
                _mmc.BarBitmapsChanged += _mmc_BarBitmapsChanged;
            }
        }
        /// <summary>
        /// Runs when the calculator reports new bar bitmaps and repaints, so the next
        /// DrawPaletteSlider call fetches the fresh image.
        /// </summary>
        private void _mmc_BarBitmapsChanged(object sender)
        {
            ForceUpdate();
        }
        ///<summary>
        /// Percentage of range
        ///</summary>
        public float RangePercentage
        {
            get
            {
                // Expresses the scale as a percent, for example 0.5f gives 50.
                return _rangeScale * 100.0f;
            }
        }
        ///<summary>
        /// Force UI Update
        ///</summary>
        public void ForceUpdate()
        {
            // Hidden controls are skipped entirely. Invalidate only marks the area dirty, while
            // Update forces the paint to happen now.
            if (Visible)
            {
                Invalidate();//Force Refresh
                // Invoke needs a window handle, hence the IsHandleCreated check. From a worker
                // thread, Invoke blocks until the UI thread has run Update. On the UI thread it
                // runs directly.
                if (Visible && this.IsHandleCreated)
                {
                    Invoke(new Action(() => { Update();}));
                }
            }
        }

        protected void NotifyValuesChanged()
        {
            // Reads through the scaled getters, so listeners see Minimum or Maximum (times the
            // scale) for a hidden thumb rather than the stored field.
            if (ValuesChanged != null)
            {
                ValuesChanged(this, ScaledValueLow, ScaledValueHigh);
            }
        }

        ///<summary>
        /// Show or hide low bar
        ///</summary>
        public bool ShowLowThumb
        {
            get
            {
                return _showLowThumb;
            }
            set
            {
                // Re-showing the low thumb may find the stored low too close to the high value,
                // because the high value could move freely while low was hidden. Low is pulled
                // down to high minus minimumSpan.
                _showLowThumb = value;
                if (_showLowThumb)
                {
                    if (sliderValueLow > sliderValueHigh - minimumSpan)
                    {
                        sliderValueLow = sliderValueHigh - minimumSpan;
                        // If pulling low down passes Minimum, both are rebuilt from the bottom.
                        // With Minimum 0, high 1 and span 2, low becomes 0 and high becomes 2.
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
                }
                // Runs for both showing and hiding, so the thumb appears or disappears without
                // waiting for another input.
                Invalidate();//Fix for when visibility does not update until user moves the slider
            }
        }
        ///<summary>
        /// Show or hide high bar
        ///</summary>
        public bool ShowHighThumb
        {
            get
            {
                return _showHighThumb;
            }
            set
            {
                _showHighThumb = value;
                // Mirror of ShowLowThumb. High is pushed up to low plus minimumSpan. If that
                // passes Maximum, high becomes Maximum and low is set to Maximum minus the span.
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
                        if (!_autoSet)
                        {
                            NotifyValuesChanged();
                            ForceUpdate();
                        }
                    }
                }
                Invalidate();//Fix for when visibility does not update until user moves the slider
            }
        }

        /// <summary>
        /// A value of 0 leaves the middle third of the client area for the bar. A positive value
        /// sets the bar thickness. With a height of 30 and BarSize 12, the bar is inset by 9 on
        /// each side.
        /// </summary>
        private int barSize = 0; //width or height of the bar, depending of the orientation
                                 ///<summary>
                                 /// Size of the bar
                                 ///</summary>
        public int BarSize
        {
            get
            {
                return barSize;
            }
            set
            {
                barSize = value;
                Invalidate();
            }
        }

        private int thumbSize = 15;
        ///<summary>
        /// Size of the thumb
        ///</summary>
        public int ThumbSize
        {
            get
            {
                return thumbSize;
            }
            set
            {
                // The thumb must fit along the bar: with a width of 200, horizontal sizes of 1 to
                // 199 are accepted. Any other value throws and keeps the previous size.
                if ((value > 0) & (value < ((barOrientation == Orientation.Horizontal) ? this.ClientRectangle.Width : this.ClientRectangle.Height)))
                {
                    thumbSize = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("ThumbSize must be greather than zero and less than half of Slider width");
                }
                Invalidate();
            }
        }

        private Size thumbRoundRectSize = new Size(8, 8);
        ///<summary>
        /// Size of the round rect
        ///</summary>
        public Size ThumbRoundRectSize
        {
            get
            {
                return thumbRoundRectSize;
            }
            set
            {
                // Zero or negative corner sizes are raised to 1, so CreateRoundRectPath always
                // builds arcs with a positive size.
                int height = value.Height;
                int width = value.Width;
                if (height <= 0)
                {
                    height = 1;
                }
                if (width <= 0)
                {
                    width = 1;
                }
                thumbRoundRectSize = new Size(width, height);
                Invalidate();
            }
        }

        private Orientation barOrientation;
        ///<summary>
        /// Orientation of the bar and thumb
        ///</summary>
        public Orientation Orientation
        {
            get
            {
                return barOrientation;
            }
            set
            {
                // Width and height are swapped, so a 200x30 horizontal slider becomes 30x200
                // vertical. The equality check keeps a repeated assignment from swapping the size
                // back.
                if (barOrientation != value)
                {
                    barOrientation = value;
                    int tmp = Width;
                    Width = Height;
                    Height = tmp;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// While true, the value and visibility setters change the fields without raising
        /// ValuesChanged or forcing a repaint. It starts as false.
        /// </summary>
        private bool _autoSet = false;

        ///<summary>
        /// Is the left mouse button pressed
        ///</summary>
        public bool IsMouseDown
        {
            get
            {
                // Capture is set by OnMouseDown and cleared by OnMouseUp, so this reports an
                // active drag started on the control.
                return Capture;
            }
        }
        /// <summary>
        /// Raw integer value, kept in Minimum..Maximum and below sliderValueHigh by minimumSpan
        /// whenever both thumbs are shown.
        /// </summary>
        private int sliderValueLow = 25;
        ///<summary>
        /// Value of the low slider
        ///</summary>
        public int SliderValueLow
        {
            get
            {
                // The stored value survives hiding. It is only masked here, and it is realigned
                // when the thumb is shown again.
                if (!_showLowThumb)
                {
                    return barMinimum;
                }
                return sliderValueLow;
            }
            set
            {
                // Assignments to a hidden thumb are dropped, not stored for later.
                if (!_showLowThumb) return;
                bool changed = false;
                // Clamps in order: first to the range, then below the high value. With range
                // 0..100, high 75 and span 2, assigning 80 stores 73 and assigning -5 stores 0.
                lock (_lockObj)
                {
                    if (value < barMinimum)
                    {
                        value = barMinimum;
                    }
                    if (value > barMaximum)
                    {
                        value = barMaximum;
                    }
                    if (_showHighThumb)
                    {
                        if (value > sliderValueHigh - minimumSpan)
                        {
                            value = sliderValueHigh - minimumSpan;
                        }
                    }
                    // Assigning the current value changes nothing and raises no event.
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
        /// <summary>
        /// Raw integer value, kept in Minimum..Maximum and above sliderValueLow by minimumSpan
        /// whenever both thumbs are shown.
        /// </summary>
        private int sliderValueHigh = 75;
        ///<summary>
        /// Value of the high slider
        ///</summary>
        public int SliderValueHigh
        {
            get
            {
                // As with the low thumb, the stored value stays in the field while hidden, and
                // Maximum is reported instead.
                if (!_showHighThumb)
                {
                    return barMaximum;
                }
                return sliderValueHigh;
            }
            set
            {
                if (!_showHighThumb) return;

                bool changed = false;
                // Clamps to the range, then above the low value. With low 25 and span 2, assigning
                // 20 stores 27.
                lock (_lockObj)
                {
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
        public float ScaledValueLow
        {
            get
            {
                // Uses the public getter, so a hidden low thumb yields Minimum times the scale.
                return (float)(SliderValueLow * _rangeScale);
            }
            set
            {
                // Converts back by dividing and rounding to the nearest integer, with .5 going to
                // the even neighbour. With scale 0.5, 10.3 becomes 20.6 and then 21. The result
                // then goes through the SliderValueLow clamping.
                int scaledVal = (int)Math.Round(value / _rangeScale);
                SliderValueLow = scaledVal;
            }
        }
        public float ScaledValueHigh
        {
            get
            {
                return (float)(SliderValueHigh * _rangeScale);
            }
            set
            {
                // Same conversion as ScaledValueLow, then clamped by the SliderValueHigh setter.
                int scaledVal = (int)Math.Round(value / _rangeScale);
                SliderValueHigh = scaledVal;
            }
        }

        private int barMinimum = 0;
        ///<summary>
        /// Minimum value
        ///</summary>
        public int Minimum
        {
            get
            {
                return barMinimum;
            }
            set
            {
                // Minimum must stay strictly below Maximum; otherwise the setter throws and the
                // old bound is kept.
                if (value < barMaximum)
                {
                    barMinimum = value;
                    // Raising Minimum past the low value drags low up, and high too if the gap
                    // would shrink. From 25/75, Minimum 30 gives 30/75; from 25/31, it gives
                    // 30/32. Listeners are told even while _autoSet is true.
                    if (_showLowThumb && sliderValueLow < barMinimum)
                    {
                        sliderValueLow = barMinimum;
                        if (_showHighThumb && sliderValueHigh < sliderValueLow + minimumSpan)
                        {
                            sliderValueHigh = sliderValueLow + minimumSpan;
                        }
                        NotifyValuesChanged();
                    }
                    Invalidate();
                }
                else
                {
                    throw new ArgumentOutOfRangeException("Minimal value is greather than maximal one");
                }
            }
        }

        private int barMaximum = 100;
        ///<summary>
        /// Maximal value
        ///</summary>
        public int Maximum
        {
            get
            {
                return barMaximum;
            }
            set
            {
                // Maximum must stay strictly above Minimum; otherwise the setter throws.
                if (value > barMinimum)
                {
                    barMaximum = value;
                    // Lowering Maximum below the high value pulls high down, and low too if
                    // needed. From 25/75, Maximum 60 gives 25/60.
                    if (_showHighThumb && sliderValueHigh > barMaximum)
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
                    throw new ArgumentOutOfRangeException("Maximal value is lower than minimal one");
                }
            }
        }

        /// <summary>
        /// Step for the arrow keys in OnKeyDown. It is cast to int there, then clamped by the value
        /// setters.
        /// </summary>
        private uint smallChange = 1;
        ///<summary>
        /// Small change
        ///</summary>
        public uint SmallChange
        {
            get
            {
                return smallChange;
            }
            set
            {
                smallChange = value;
            }
        }
        /// <summary>
        /// Step for Page Up (Prior) and Page Down (Next) in OnKeyDown.
        /// </summary>
        private uint largeChange = 5;
        ///<summary>
        /// Large change
        ///</summary>
        public uint LargeChange
        {
            get
            {
                return largeChange;
            }
            set
            {
                largeChange = value;
            }
        }

        private bool drawFocusRectangle = true;
        ///<summary>
        /// Draw focus rectange when control os focused
        ///</summary>
        public bool DrawFocusRectangle
        {
            get
            {
                return drawFocusRectangle;
            }
            set
            {
                drawFocusRectangle = value;
                Invalidate();
            }
        }

        /// <summary>
        /// When true, both thumbs are drawn with alpha 175 while the mouse is captured.
        /// </summary>
        private bool drawSemitransparentThumb = true;
        public bool DrawSemitransparentThumb
        {
            get
            {
                return drawSemitransparentThumb;
            }
            set
            {
                drawSemitransparentThumb = value;
                Invalidate();
            }
        }
        /// <summary>
        /// When true, hovering lightens every colour and darkens the border of the hovered or
        /// dragged thumb.
        /// </summary>
        private bool mouseEffects = true;
        ///<summary>
        /// Draws thumb brighter when mouse is in Thumb region
        ///</summary>
        public bool MouseEffects
        {
            get
            {
                return mouseEffects;
            }
            set
            {
                mouseEffects = value;
                Invalidate();
            }
        }
        private int mouseWheelBarPartitions = 10;
        ///<summary>
        /// How many partitions will bar have when using mousewheel (SmallChange = (Maximum - Minimum) / MouseWheelBarPartitions)
        ///</summary>
        public int MouseWheelBarPartitions
        {
            get
            {
                return mouseWheelBarPartitions;
            }
            set
            {
                // Only positive counts are stored; zero or negative throws and keeps the old
                // count.
                if (value > 0)
                {
                    mouseWheelBarPartitions = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("MouseWheelBarPartitions has to be greather than zero");
                }
            }
        }

        /// <summary>
        /// Thumb gradient colour at both edges of the thumb. ThumbInnerColor fills the middle,
        /// because the brush covers half the thumb and tiles flipped.
        /// </summary>
        private Color thumbOuterColor = Color.White;
        ///<summary>
        /// Outer color of the thumb
        ///</summary>
        public Color ThumbOuterColor
        {
            get
            {
                return thumbOuterColor;
            }
            set
            {
                thumbOuterColor = value;
                Invalidate();
            }
        }

        private Color thumbInnerColor = Color.Gainsboro;
        ///<summary>
        /// Inner color of the thumb
        ///</summary>
        public Color ThumbInnerColor
        {
            get
            {
                return thumbInnerColor;
            }
            set
            {
                thumbInnerColor = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Colour of the thumb outline, darkened by ControlPaint.Dark while that thumb is hovered
        /// or dragged.
        /// </summary>
        private Color thumbPenColor = Color.Silver;
        ///<summary>
        /// Border color of the thumb
        ///</summary>
        public Color ThumbPenColor
        {
            get
            {
                return thumbPenColor;
            }
            set
            {
                thumbPenColor = value;
                Invalidate();
            }
        }

        private Color barOuterColor = Color.SkyBlue;
        ///<summary>
        /// Outer color of the bar
        ///</summary>
        public Color BarOuterColor
        {
            get
            {
                return barOuterColor;
            }
            set
            {
                barOuterColor = value;
                Invalidate();
            }
        }

        private Color barInnerColor = Color.DarkSlateBlue;

        ///<summary>
        /// Inner color of the bar
        ///</summary>
        public Color BarInnerColor
        {
            get
            {
                return barInnerColor;
            }
            set
            {
                barInnerColor = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Colour of the thin rectangle drawn around the bar bitmap.
        /// </summary>
        private Color barPenColor = Color.Gainsboro;
        ///<summary>
        /// Border color of the bar
        ///</summary>
        public Color BarPenColor
        {
            get
            {
                return barPenColor;
            }
            set
            {
                barPenColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Only takes effect in vertical orientation. It draws two short grey strokes at a height
        /// derived from the range. For range -100..100 and a client height of 200, they sit at y
        /// 100, where the value 0 is.
        /// </summary>
        private bool drawCenter = false;
        ///<summary>
        /// Draws a line in the middle of the slider
        ///</summary>
        public bool DrawCenter
        {
            get
            {
                return drawCenter;
            }
            set
            {
                drawCenter = value;
                Invalidate();
            }
        }

        private bool _onlyAnnounceMouseUp = false;
        /// <summary>
        /// When true, dragging no longer raises ValuesChanged on each move. OnMouseUp still raises
        /// it once when the drag ends.
        /// </summary>
        public bool OnlyAnnounceMouseUp
        {
            set
            {
                _onlyAnnounceMouseUp = value;
            }
        }

        /// <summary>
        /// Guards the low and high fields in the value setters. OnMouseDown holds it for its whole
        /// handling, including the first drag step run from there.
        /// </summary>
        private object _lockObj = new object();
        /// <summary>
        /// Smallest allowed distance between low and high while both thumbs are shown.
        /// </summary>
        private int minimumSpan = 2;

        public PaletteSlider(int valueLow, int valueHigh)
        {
            InitializeComponent();
            // SupportsTransparentBackColor must be on before BackColor is set to Transparent
            // below, or WinForms rejects that colour. Selectable lets the control take focus for
            // the keyboard handling.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.UserMouse | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            _tooltipEnabled = false;
            _showToolTip = false;
            // The label's font and colours are captured before the label is taken out of the
            // control tree.
            _tooltipFont = lblTooltipRef.Font;
            _tooltipBackColor = lblTooltipRef.BackColor;
            _tooltipForeColor = lblTooltipRef.ForeColor;
            _tooltipFramesPerSec = 1;
            _tooltipDegPerFrame = 1;
            this.Controls.Remove(lblTooltipRef);// Required to not take up mouse events
            this.BackColor = Color.Transparent;
            _showLowThumb = true;
            _showHighThumb = true;
            // Low is set before high and again after it, so a low above the default high of 75
            // is kept. new PaletteSlider(80, 90) gives low 80 and high 90.
            this.SliderValueLow = valueLow;
            this.SliderValueHigh = valueHigh;
            this.SliderValueLow = valueLow;
            this.Click += PaletteSlider_Click;
        }
        /// <summary>
        /// Starts with the low value at 25 and the high value at 75 on the default 0..100 range.
        /// </summary>
        public PaletteSlider() : this(25, 75) { }

        protected override void OnPaint(PaintEventArgs e)
        {
            // A disabled slider is painted with the plain colours and without the tooltip,
            // whatever the mouse state.
            if (!Enabled)
            {
                DrawPaletteSlider(e, thumbOuterColor, thumbInnerColor, thumbPenColor, barOuterColor, barInnerColor, barPenColor);
                return;
            }
            if (mouseEffects && mouseInRegion)
            {
                // ControlPaint.Light is applied to all six colours at once, and the result keeps
                // the same order as passed.
                Color[] colors = LightenColors(new Color[] { thumbOuterColor, thumbInnerColor, thumbPenColor, barOuterColor, barInnerColor, barPenColor });
                DrawPaletteSlider(e, colors[0], colors[1], colors[2], colors[3], colors[4], colors[5]);
            }
            else
            {
                DrawPaletteSlider(e, thumbOuterColor, thumbInnerColor, thumbPenColor, barOuterColor, barInnerColor, barPenColor);
            }

            // Each arming of _showToolTip draws the tooltip once. Then the flag is cleared and the
            // timer restarted, so the next one can appear only after a tick.
            if (_tooltipEnabled && _showToolTip)
            {
                var br0 = new SolidBrush(_tooltipForeColor);
                var br3 = new SolidBrush(_tooltipBackColor);

                var f1 = new StringFormat();
                f1.Alignment = StringAlignment.Center;
                f1.LineAlignment = StringAlignment.Center;

                lock (_tooltip)
                {
                    if (_tooltip.Text != null && _tooltip.Text.Length > 0)
                    {
                        // Text size plus 2 pixels of padding in each direction.
                        Size textSize = TextRenderer.MeasureText(_tooltip.Text, _tooltipFont);
                        textSize.Width += 2;
                        textSize.Height += 2;
                        var barCenter = new Point((barRect.Left + barRect.Right) / 2, (barRect.Top + barRect.Bottom) / 2);
                        // Centred vertically on the bar and anchored at the cursor. Past the bar's
                        // midpoint it flips left of the cursor: with centre x 100, cursor 150 and
                        // text width 40, the left edge is 110.
                        Point toolTipTopLeft = new Point(_tooltip.Cursor.X, barCenter.Y - textSize.Height / 2);
                        if (_tooltip.Cursor.X > barCenter.X)
                        {
                            toolTipTopLeft.X -= textSize.Width;
                        }
                        // The drawn rectangle is kept so that the next mouse move or leave can
                        // invalidate exactly this area to erase it.
                        _tooltip.Rect = new Rectangle(toolTipTopLeft, textSize);
                        e.Graphics.FillRectangle(br3, _tooltip.Rect);
                        e.Graphics.DrawString(_tooltip.Text, _tooltipFont, br0, _tooltip.Rect, f1);
                        _showToolTip = false;
                        toolTipTimer.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes all layout rectangles from the current values, then draws the bar bitmap, its
        /// border and each visible thumb. Any exception in this work ends the method without
        /// drawing the rest.
        /// </summary>
        private void DrawPaletteSlider(PaintEventArgs e, Color thumbOuterColorPaint, Color thumbInnerColorPaint, Color thumbPenColorPaint, Color barOuterColorPaint, Color barInnerColorPaint, Color barPenColorPaint)
        {
            try
            {
                if (barOrientation == Orientation.Horizontal)
                {
                    int lowLoc, highLoc;
                    if (_showLowThumb)
                    {
                        // Maps the value onto the track length minus one thumb. With width 200,
                        // thumb 15 and range 0..100, a low value of 25 gives 25*185/100 = 46 in
                        // integer arithmetic.
                        lowLoc = (sliderValueLow - barMinimum) * (ClientRectangle.Width - thumbSize) / (barMaximum - barMinimum);
                        // Inset 2 pixels from the top and 3 from the bottom. The thumb is one
                        // pixel narrower than thumbSize, so its outline stays inside the slot.
                        thumbRectLow = new Rectangle(lowLoc, 2, thumbSize - 1, ClientRectangle.Height - 5);
                    }
                    else
                    {
                        //In case the user turns it off the lower thumb then set the location to the low boundary
                        thumbRectLow = new Rectangle(0, barMinimum + 2, 0, 0);
                    }
                    if (_showHighThumb)
                    {
                        highLoc = (sliderValueHigh - barMinimum) * (ClientRectangle.Width - thumbSize) / (barMaximum - barMinimum);
                        thumbRectHigh = new Rectangle(highLoc, 2, thumbSize - 1, ClientRectangle.Height - 5);
                    }
                    else
                    {
                        //In case the user turns it off the high thumb then set the location to the high boundary
                        thumbRectHigh = new Rectangle(0, barMaximum - 2, 0, 0);
                    }
                }
                else
                {
                    int lowLoc, highLoc;
                    if (_showLowThumb)
                    {
                        // Measured from the top using Maximum minus the value, so larger values
                        // sit higher. With height 200, thumb 15 and range 0..100, a low value of
                        // 25 gives 75*185/100 = 138.
                        lowLoc = (barMaximum - sliderValueLow) * (ClientRectangle.Height - thumbSize) / (barMaximum - barMinimum);
                        thumbRectLow = new Rectangle(2, lowLoc, ClientRectangle.Width - 5, thumbSize - 1);
                    }
                    else //In case the user turns it off the lower thumb then set the location to the low boundary
                    {
                        thumbRectLow = new Rectangle(barMinimum + 2, 0, 0, 0);
                    }
                    if (_showHighThumb)
                    {
                        highLoc = (barMaximum - sliderValueHigh) * (ClientRectangle.Height - thumbSize) / (barMaximum - barMinimum);
                        thumbRectHigh = new Rectangle(2, highLoc, ClientRectangle.Width - 5, thumbSize - 1);
                    }
                    else
                    {
                        //In case the user turns it off the high thumb then set the location to the high boundary
                        thumbRectHigh = new Rectangle(barMaximum - 2, 0, 0, 0);
                    }
                }
                // Starts from the full client area and is inset below according to BarSize.
                barRect = ClientRectangle;

                thumbHalfRectLow = thumbRectLow;
                thumbHalfRectHigh = thumbRectHigh;
                Bitmap foreBmp = null;
                LinearGradientMode mode;
                if (barOrientation == Orientation.Horizontal)
                {
                    //Bar 
                    mode = LinearGradientMode.Vertical;
                    // The calculator supplies the bitmap for this control. It is drawn stretched
                    // into barRect.
                    foreBmp = _mmc.GetHorizontalBarBitmap(this);
                    // With BarSize 0 and height 30, the bar is inset by 10 top and bottom (and 1
                    // left and right), leaving a 10-pixel band.
                    int barHeight = barSize > 0 ? (barRect.Height - barSize) / 2 : barRect.Height / 3; ;
                    barRect.Inflate(-1, -barHeight);

                    barHalfRect = barRect;
                    barHalfRect.Height /= 2;

                    // Halving the gradient area makes the flipped tiling mirror the gradient back
                    // at the thumb's far edge.
                    thumbHalfRectLow.Height /= 2;
                    thumbHalfRectHigh.Height /= 2;

                    var lowCenter = (thumbRectLow.Left + thumbRectLow.Right) / 2;
                    var highCenter = (thumbRectHigh.Left + thumbRectHigh.Right) / 2;
                    // Spans from the centre of the low thumb to the centre of the high thumb
                    // across the bar's height.
                    spanRect = new Rectangle(lowCenter, barRect.Top, highCenter - lowCenter, barRect.Height);
                }
                else
                {
                    mode = LinearGradientMode.Horizontal;
                    foreBmp = _mmc.GetVerticalBarBitmap(this);
                    int barWidth = barSize > 0 ? (barRect.Width - barSize) / 2 : barRect.Width / 3;
                    barRect.Inflate(-barWidth, -1);

                    barHalfRect = barRect;
                    barHalfRect.Width /= 2;

                    thumbHalfRectLow.Width /= 2;
                    thumbHalfRectHigh.Width /= 2;

                    var lowCenter = (thumbRectLow.Top + thumbRectLow.Bottom) / 2;
                    var highCenter = (thumbRectHigh.Top + thumbRectHigh.Bottom) / 2;
                    // In vertical layout the high thumb is above, so the span runs from the high
                    // centre down to the low centre.
                    spanRect = new Rectangle(barRect.Left, highCenter, barRect.Width, lowCenter - highCenter);
                }

                //Thumb
                GraphicsPath thumbLow = _showLowThumb ? CreateRoundRectPath(thumbRectLow, thumbRoundRectSize) : null;
                GraphicsPath thumbHih = _showHighThumb ? CreateRoundRectPath(thumbRectHigh, thumbRoundRectSize) : null;

                //Draw
                using (SolidBrush solidBrush = new SolidBrush(Color.LightGreen))
                {
                    e.Graphics.DrawImage(foreBmp, barRect);
                    using (var penBar = new Pen(barPenColorPaint, 0.5f))
                    {
                        e.Graphics.DrawRectangle(penBar, barRect);
                    }
                }

                if (drawCenter && barMaximum != int.MaxValue && barMinimum != int.MinValue && barOrientation == Orientation.Vertical)
                {
                    using (SolidBrush solidBrush = new SolidBrush(Color.LightGray))
                    {
                        Pen p = new Pen(solidBrush, 3);
                        // Places the marker at Maximum divided by the range, measured along the
                        // bar height with a 2-pixel offset. That is the position of 0 when the
                        // range is symmetric.
                        int Center = (barHalfRect.Height - 2) * barMaximum / (barMaximum - barMinimum) + 2;
                        e.Graphics.DrawLine(p, new Point(0, Center), new Point(10, Center));
                        e.Graphics.DrawLine(p, new Point(20, Center), new Point(30, Center));
                    }
                }

                Color topInnerColor = thumbOuterColorPaint;
                Color bottomInnerColor = thumbInnerColorPaint;

                // While dragging, both thumbs get alpha 175 of 255, so the bar image shows
                // through.
                if (Capture && drawSemitransparentThumb)
                {
                    topInnerColor = Color.FromArgb(175, thumbOuterColorPaint);
                    bottomInnerColor = Color.FromArgb(175, thumbInnerColorPaint);
                }

                if (_showLowThumb)
                {
                    using (LinearGradientBrush grBrush = new LinearGradientBrush(thumbHalfRectLow, topInnerColor, bottomInnerColor, mode))
                    {
                        // TileFlipXY mirrors the half-size gradient past its edge, giving outer,
                        // inner, outer colours across the thumb.
                        grBrush.WrapMode = WrapMode.TileFlipXY;

                        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        e.Graphics.FillPath(grBrush, thumbLow);

                        Color thumbPenCol = thumbPenColorPaint;
                        // The border darkens for the thumb being dragged or under the cursor.
                        // Hover state comes from HandleOnMouseMove and OnMouseUp.
                        if (mouseEffects && (thumbCaptureLow || mouseInThumbRegionLow))
                        {
                            thumbPenCol = ControlPaint.Dark(thumbPenCol);
                        }

                        using (Pen p = new Pen(thumbPenCol))
                        {
                            e.Graphics.DrawPath(p, thumbLow);
                        }
                    }
                }
                if (_showHighThumb)
                {
                    using (LinearGradientBrush grBrush = new LinearGradientBrush(thumbHalfRectHigh, topInnerColor, bottomInnerColor, mode))
                    {
                        grBrush.WrapMode = WrapMode.TileFlipXY;

                        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        e.Graphics.FillPath(grBrush, thumbHih);

                        Color thumbPenCol = thumbPenColorPaint;
                        // Same border rule as for the low thumb, using the high thumb's capture
                        // and hover flags.
                        if (mouseEffects && (thumbCaptureHigh || mouseInThumbRegionHigh))
                        {
                            thumbPenCol = ControlPaint.Dark(thumbPenCol);
                        }

                        using (Pen p = new Pen(thumbPenCol))
                        {
                            e.Graphics.DrawPath(p, thumbHih);
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Low is applied before high, and each setter clamps against the other's current value.
        /// The low assignment therefore sees the old high value.
        /// </summary>
        public void SetScaledValues(float valueLow, float valueHigh)
        {
            this.ScaledValueLow = valueLow;
            this.ScaledValueHigh = valueHigh;
        }

        /// <summary>
        /// Callback used on right click to show a menu supplied from outside. It is null until
        /// SetContextMenuProvider is called.
        /// </summary>
        private ShowContextMenuDelegate _showExternContextMenu;
        public void SetContextMenuProvider(ShowContextMenuDelegate showContextMenu)
        {
            this._showExternContextMenu = showContextMenu;
        }
        private void PaletteSlider_Click(object sender, EventArgs e)
        {
            // The button is read from the MouseEventArgs that mouse clicks deliver. Only a right
            // click with a provider set opens the external menu, and the control is passed in.
            MouseEventArgs me = (MouseEventArgs)e;
            if (me.Button == MouseButtons.Right && _showExternContextMenu != null)
            {
                _showExternContextMenu(this);
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            // OnPaint draws a disabled control without hover effects or tooltip, so a change of
            // state needs a repaint.
            Invalidate();
        }

        private bool mouseInRegion = false;

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Starts the tooltip delay: the first tick comes after TOOLTIP_INITIAL milliseconds,
            // and later ticks use the shorter interval.
            mouseInRegion = true;
            Invalidate();
            _showToolTip = false;
            toolTipTimer.Interval = TOOLTIP_INITIAL;
            toolTipTimer.Enabled = true;
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mouseInRegion = false;

            // Thumb hover flags are cleared too, so no border stays darkened after the cursor has
            // left.
            mouseInThumbRegionLow = false;
            mouseInThumbRegionHigh = false;

            // The last tooltip area is erased and its state reset under the same lock that
            // painting uses.
            lock (_tooltip)
            {
                if (!_tooltip.Rect.IsEmpty)
                {
                    Invalidate(_tooltip.Rect);//remove old tool tip
                }
                _tooltip.Cursor = Point.Empty;
                _tooltip.Text = String.Empty;
                _tooltip.Rect = Rectangle.Empty;
            }

            toolTipTimer.Enabled = false;
            _showToolTip = false;
            Invalidate();
        }
        /// <summary>
        /// OnMouseDown sets one of the capture flags to choose the thumb being dragged. OnMouseUp
        /// clears both.
        /// </summary>
        private bool thumbCaptureLow = false;
        private bool thumbCaptureHigh = false;
        private bool mouseInThumbRegionLow = false;
        private bool mouseInThumbRegionHigh = false;

        /// <summary>
        /// Timer intervals in milliseconds: TOOLTIP_INITIAL is the delay after entering,
        /// TOOLTIP_UPDATE the throttle between tooltip refreshes.
        /// </summary>
        private const int TOOLTIP_INITIAL = 200;
        private const int TOOLTIP_UPDATE = 10;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            lock (_lockObj)
            {
                base.OnMouseDown(e);
                // Only a left press on an enabled slider starts a drag. Other buttons just pass
                // through to the base handler.
                if ((e.Button == MouseButtons.Left) && Enabled)
                {
                    // A press directly on a thumb picks that thumb. The low thumb is tested first,
                    // so where the two rectangles overlap the low thumb wins.
                    if (_showLowThumb && thumbRectLow.Contains(e.Location))
                    {
                        thumbCaptureLow = true;
                    }
                    else if (_showHighThumb && thumbRectHigh.Contains(e.Location))
                    {
                        thumbCaptureHigh = true;
                    }
                    else if (barOrientation == Orientation.Horizontal)
                    {
                        // A press before the low thumb's right edge drags low, and a press after
                        // the high thumb's left edge drags high. Presses in the gap go to the
                        // nearer thumb.
                        if (_showLowThumb && e.Location.X < thumbRectLow.Right)
                        {
                            thumbCaptureLow = true;
                        }
                        else if (_showHighThumb && e.Location.X > thumbRectHigh.Left)
                        {
                            thumbCaptureHigh = true;
                        }
                        else if (_showLowThumb && _showHighThumb)
                        {
                            // Gap distances: with the low thumb's right edge at 60, the high
                            // thumb's left edge at 140 and a press at 90, distLow is 30 and
                            // distHigh 50, so low is dragged. A tie goes to high.
                            var distLow = e.Location.X - thumbRectLow.Right;
                            var distHigh = thumbRectHigh.Left - e.Location.X;
                            if (distLow < distHigh)
                            {
                                thumbCaptureLow = true;
                            }
                            else
                            {
                                thumbCaptureHigh = true;
                            }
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
                    else //vertical
                    {
                        // In vertical layout the low thumb lies lower on screen, at a larger Y, so
                        // the comparisons are reversed compared with the horizontal branch.
                        if (_showLowThumb && e.Location.Y > thumbRectLow.Top)
                        {
                            thumbCaptureLow = true;
                        }
                        else if (_showHighThumb && e.Location.Y < thumbRectHigh.Bottom)
                        {
                            thumbCaptureHigh = true;
                        }
                        else if (_showLowThumb && _showHighThumb)
                        {
                            var distLow = thumbRectLow.Top - e.Location.Y;
                            var distHigh = e.Location.Y - thumbRectHigh.Bottom;
                            if (distLow < distHigh)
                            {
                                thumbCaptureLow = true;
                            }
                            else
                            {
                                thumbCaptureHigh = true;
                            }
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

                    // Remembers the pressed thumb for the keyboard after the mouse is released.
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
                    // Capturing the mouse keeps move events coming when the cursor leaves the
                    // control. It also switches on the semitransparent thumb drawing.
                    Capture = true;

                    // The first drag step runs right away, so the chosen thumb jumps to the press
                    // point before any movement.
                    HandleOnMouseMove(e, true);
                }
            }
        }

        protected enum enActiveThumb
        {
            None, Low, High
        }
        /// <summary>
        /// Keeps its value after mouse up, so the keys act on the last pressed thumb. Before any
        /// press it is None and the keys do nothing.
        /// </summary>
        private enActiveThumb _clickedThumb = enActiveThumb.None;
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The keys go through the public setters, so clamping, the minimum span and
            // notification all apply. With high 75 and SmallChange 1, Left gives 74.
            if (_showHighThumb && _clickedThumb == enActiveThumb.High)
            {
                switch (e.KeyCode)
                {
                    case Keys.Left:
                    case Keys.Down:
                        SliderValueHigh -= (int)smallChange;
                        e.Handled = true;
                        break;
                    case Keys.Up:
                    case Keys.Right:
                        SliderValueHigh += (int)smallChange;
                        e.Handled = true;
                        break;
                    // Keys.Next is Page Down and Keys.Prior is Page Up. They step by LargeChange.
                    case Keys.Next:
                        SliderValueHigh -= (int)largeChange;
                        e.Handled = true;
                        break;
                    case Keys.Prior:
                        SliderValueHigh += (int)largeChange;
                        e.Handled = true;
                        break;
                }
            }
            if (_showLowThumb && _clickedThumb == enActiveThumb.Low)
            {
                switch (e.KeyCode)
                {
                    case Keys.Left:
                    case Keys.Down:
                        SliderValueLow -= (int)smallChange;
                        e.Handled = true;
                        break;
                    case Keys.Up:
                    case Keys.Right:
                        SliderValueLow += (int)smallChange;
                        e.Handled = true;
                        break;
                    case Keys.Next:
                        SliderValueLow -= (int)largeChange;
                        e.Handled = true;
                        break;
                    case Keys.Prior:
                        SliderValueLow += (int)largeChange;
                        e.Handled = true;
                        break;
                }
            }
            base.OnKeyDown(e);
        }
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Tab, and any key pressed while exactly Shift is held, keep normal dialog handling
            // such as focus movement.
            if (((keyData == Keys.Tab) | (ModifierKeys == Keys.Shift)))
            {
                return base.ProcessDialogKey(keyData);
            }
            else
            {
                // Other keys, arrows included, go to OnKeyDown and are reported as handled, so
                // they move the active thumb instead of the focus.
                this.OnKeyDown(new KeyEventArgs(keyData));
                return true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            HandleOnMouseMove(e, false);
        }

        /// <summary>
        /// Shared by real mouse moves and by OnMouseDown. It updates the hover flags, the dragged
        /// value and the tooltip, then repaints.
        /// </summary>
        private void HandleOnMouseMove(MouseEventArgs e, bool fromMouseDown)
        {
            base.OnMouseMove(e);

            Point p = e.Location;
            mouseInThumbRegionLow = _showLowThumb && thumbRectLow.Contains(e.Location);
            mouseInThumbRegionHigh = _showHighThumb && thumbRectHigh.Contains(e.Location);
            if ((thumbCaptureLow || thumbCaptureHigh) && e.Button == MouseButtons.Left)
            {
                // Half a thumb is subtracted so that the cursor maps to the thumb's centre rather
                // than its leading edge.
                int loc = (barOrientation == Orientation.Horizontal) ? p.X : p.Y;

                int halfElement = thumbSize >> 1;
                loc = loc - halfElement;
                float ratio;

                if (barOrientation == Orientation.Horizontal)
                {
                    // Values per pixel over the usable track. With width 200, thumb 15 and range
                    // 0..100, the half thumb is 7 and the ratio is 100/186. Cursor x 100 gives loc
                    // 93 and the value 50.
                    ratio = (float)(barMaximum - barMinimum) / (float)(ClientSize.Width - 2 * halfElement);

                    if (thumbCaptureLow)
                    {
                        // Writes the field directly, bypassing the setter, so the clamping below
                        // is the only range check during a drag.
                        sliderValueLow = (int)(loc * ratio + barMinimum);
                    }
                    else
                    {
                        sliderValueHigh = (int)(loc * ratio + barMinimum);
                    }
                }
                else
                {
                    ratio = (float)(barMaximum - barMinimum) / (float)(ClientSize.Height - 2 * halfElement);

                    if (thumbCaptureLow)
                    {
                        // Vertical mapping counts down from Maximum, so the top of the control
                        // gives Maximum.
                        sliderValueLow = (int)(barMaximum - (loc * ratio));
                    }
                    else
                    {
                        sliderValueHigh = (int)(barMaximum - (loc * ratio));
                    }
                }

                if (thumbCaptureLow)
                {
                    // Low is clamped to Minimum first, then kept minimumSpan below high. With high
                    // 50, dragging low to 60 stores 48.
                    if (sliderValueLow <= barMinimum)
                    {
                        sliderValueLow = barMinimum;
                    }
                    else if (_showHighThumb && sliderValueLow > sliderValueHigh - minimumSpan)
                    {
                        sliderValueLow = sliderValueHigh - minimumSpan;
                    }
                    else if (sliderValueLow > barMaximum)
                    {
                        sliderValueLow = barMaximum;
                    }
                }
                else
                {
                    // High is held minimumSpan above low first, then clamped to the range bounds.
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
                // When OnlyAnnounceMouseUp is set, the intermediate values are only painted.
                // OnMouseUp announces the final pair.
                if (!_onlyAnnounceMouseUp)
                {
                    NotifyValuesChanged();
                }
            }
            // Recomputes the tooltip only after the timer has armed _showToolTip, which limits
            // tooltip updates to one per timer tick.
            if (_tooltipEnabled && _showToolTip)
            {
                // The hover area spans the bar's horizontal extent and the full client height.
                Rectangle barClientRect = new Rectangle(barRect.Left, this.ClientRectangle.Top, barRect.Width, this.ClientRectangle.Height);
                if (barClientRect.Contains(e.Location))
                {
                    int loc = (barOrientation == Orientation.Horizontal) ? e.X : e.Y;

                    int halfElement = thumbSize >> 1;
                    loc = loc - halfElement;
                    float ratio;
                    int val = 0;

                    if (barOrientation == Orientation.Horizontal)
                    {
                        ratio = (float)(barMaximum - barMinimum) / (float)(ClientSize.Width - 2 * halfElement);
                        // Same mapping as the drag, then clamped to the range, so the tooltip
                        // shows the value a press at the cursor would produce.
                        val = (int)(loc * ratio + barMinimum);
                    }
                    else
                    {
                        ratio = (float)(barMaximum - barMinimum) / (float)(ClientSize.Height - 2 * halfElement);
                        val = (int)(barMaximum - (loc * ratio));
                    }
                    if (val < barMinimum)
                    {
                        val = barMinimum;
                    }
                    else if (val > barMaximum)
                    {
                        val = barMaximum;
                    }

                    lock (_tooltip)
                    {
                        if (!_tooltip.Rect.IsEmpty)
                        {
                            Invalidate(_tooltip.Rect);//remove old tool tip
                        }
                        _tooltip.Cursor = e.Location;
                        _tooltip.FrameNo = val;
                        // Converts the raw value: with a frame rate of 25, the value 50 becomes 2,
                        // shown as "2.00".
                        _tooltip.Value = _tooltipShowDegrees ? val * _tooltipDegPerFrame : val / _tooltipFramesPerSec;
                        // TOOLTIP_FRM sets the number of decimals in the fixed-point format.
                        _tooltip.Text = _tooltip.Value.ToString("F" + TOOLTIP_FRM);
                    }
                    // The timer restarts here so that a later tick can arm the next refresh.
                    toolTipTimer.Enabled = true;
                }
                else
                {
                    // Outside the bar the old tooltip is erased and its state reset, so OnPaint
                    // finds no text to draw.
                    lock (_tooltip)
                    {
                        if (!_tooltip.Rect.IsEmpty)
                        {
                            Invalidate(_tooltip.Rect);//remove old tool tip
                        }
                        _tooltip.Cursor = Point.Empty;
                        _tooltip.Text = String.Empty;
                        _tooltip.Rect = Rectangle.Empty;
                    }
                }
            }
            // Repaints on every move so that hover highlighting and thumb positions follow the
            // cursor.
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Releasing the capture ends the semitransparent thumb drawing on the next paint.
            Capture = false;
            this.Cursor = Cursors.Default;
            // Hover is recomputed at the release point, so a thumb released under the cursor stays
            // highlighted.
            mouseInThumbRegionLow = _showLowThumb && thumbRectLow.Contains(e.Location);
            mouseInThumbRegionHigh = _showHighThumb && thumbRectHigh.Contains(e.Location);

            // Only the end of a drag notifies. This is the single announcement in
            // OnlyAnnounceMouseUp mode.
            if (thumbCaptureLow || thumbCaptureHigh)
            {
                thumbCaptureLow = false;
                thumbCaptureHigh = false;
                NotifyValuesChanged();
            }
            Invalidate();
        }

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
        /// Builds a rounded rectangle clockwise from the top edge, alternating straight sides with
        /// quarter arcs of the given corner size. GraphicsPath joins each new segment to the
        /// previous end. For a 14x25 rect with 8x8 corners, the top line runs from Left+4 to
        /// Right-4. The caller owns the returned path.
        /// </summary>
        public static GraphicsPath CreateRoundRectPath(Rectangle rect, Size size)
        {
            GraphicsPath round = new GraphicsPath();
            round.AddLine(rect.Left + size.Width / 2, rect.Top, rect.Right - size.Width / 2, rect.Top);
            round.AddArc(rect.Right - size.Width, rect.Top, size.Width, size.Height, 270, 90);
            round.AddLine(rect.Right, rect.Top + size.Height / 2, rect.Right, rect.Bottom - size.Width / 2);
            round.AddArc(rect.Right - size.Width, rect.Bottom - size.Height, size.Width, size.Height, 0, 90);
            round.AddLine(rect.Right - size.Width / 2, rect.Bottom, rect.Left + size.Width / 2, rect.Bottom);
            round.AddArc(rect.Left, rect.Bottom - size.Height, size.Width, size.Height, 90, 90);
            round.AddLine(rect.Left, rect.Bottom - size.Height / 2, rect.Left, rect.Top + size.Height / 2);
            round.AddArc(rect.Left, rect.Top, size.Width, size.Height, 180, 90);
            return round;
        }
        public static Color[] LightenColors(params Color[] colorsToLighten)
        {
            // Returns a new array in the same order, leaving the input untouched. An empty input
            // gives an empty array.
            Color[] returnArray = new Color[colorsToLighten.Length];
            for (int i = 0; i < colorsToLighten.Length; i++)
            {
                returnArray[i] = ControlPaint.Light(colorsToLighten[i]);
            }
            return returnArray;
        }

        ///<summary>
        /// if showDegrees is true, val is _tooltipDegPerFrame else it is _tooltipFramesPerSec 
        ///</summary>
        public void EnableBarTooltip(bool showDegrees, double val)
        {
            // Only the factor for the chosen mode is replaced; the other keeps its previous value,
            // which starts at 1. The tooltip first appears after the timer has been started by a
            // mouse enter.
            _tooltipEnabled = true;
            _tooltipShowDegrees = showDegrees;
            if (showDegrees)
            {
                _tooltipDegPerFrame = val;
            }
            else
            {
                _tooltipFramesPerSec = val;
            }
        }
        ///<summary>
        /// Disables bar tooltips
        ///</summary>
        public void DisableBarTooltip()
        {
            // Painting and mouse moves check this flag, and the timer tick no longer arms the
            // tooltip.
            _tooltipEnabled = false;
        }
        private void toolTipTimer_Tick(object sender, EventArgs e)
        {
            // The timer works one shot at a time: each tick stops it, and it is restarted by a
            // mouse move over the bar or after a tooltip is drawn.
            toolTipTimer.Enabled = false;
            if (toolTipTimer.Interval != TOOLTIP_UPDATE)
            {
                // After the initial delay, all later ticks use the short refresh interval until
                // the next mouse enter resets it.
                toolTipTimer.Interval = TOOLTIP_UPDATE;
            }
            // The tick only arms the flag and does not repaint. The tooltip text and drawing
            // happen on the next mouse move and paint.
            if (_tooltipEnabled)
            {
                _showToolTip = true;
            }
        }
        private const int TOOLTIP_FRM = 2;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // The container owns toolTipTimer, so disposing it releases the timer as well.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup. The label serves only as a source of tooltip font and colours and is
        /// removed from Controls in the constructor. The timer's Tick drives the tooltip throttle.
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
            // PaletteSlider
            // 
            this.Size = new System.Drawing.Size(200, 30);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Mutable tooltip state. Cursor is the anchor point, FrameNo the raw slider value under
        /// it, Value the converted number, Text its formatted form, and Rect the last drawn area,
        /// which is empty when nothing is shown.
        /// </summary>
        protected class BarToolTip
        {
            public Point Cursor;
            public int FrameNo;
            public double Value;
            public string Text;
            public Rectangle Rect;
        }
    }
}
