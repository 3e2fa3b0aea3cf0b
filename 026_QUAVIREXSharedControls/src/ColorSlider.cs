/*
 * A Windows Forms slider control that paints its own bar, a filled "elapsed" part, an optional
 * secondary region and a rounded thumb, and maps mouse, wheel and keyboard input to an integer
 * value between Minimum and Maximum, raising ValueChanged and Scroll. It can also show two
 * independent spans as triangle handles below (lower) and above (upper) a horizontal bar. These
 * are dragged with the mouse or set from context menus and reported through LowerSpanChanged,
 * UpperSpanChanged and ReamplifyRequest. Paint computes thumbRect, barRect and the handle regions
 * into fields, and the mouse handlers hit-test against those cached shapes, so input always works
 * from the most recent paint. A timer-gated tooltip shows span positions in seconds, drawn inside
 * the control or handed to an external callback.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using QUAVIREX.Common;
using ImageAccess;
using QUAVIREX.Shared;
using System.Collections.Generic;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Designer metadata: BarInnerColor is the property selected first in the property grid and
    /// Scroll is the event a designer double-click wires up.
    /// </summary>
    [DefaultProperty("BarInnerColor"), DefaultEvent("Scroll")]
    public class ColorSlider : System.Windows.Forms.Control
    {
        /// <summary>
        /// SingleRegion fills from the bar's left end to the thumb centre; DoubleRegion fills to
        /// secondaryValue with the elapsed colours and from there to the thumb with the secondary
        /// colours (horizontal layout only).
        /// </summary>
        private enSliderType sliderType = enSliderType.SingleRegion;
        /// <summary>
        /// Recomputed on every paint; OnMouseDown, HandleOnMouseMove, OnMouseUp and
        /// ColorSlider_Click hit-test against this cached rectangle.
        /// </summary>
        private Rectangle thumbRect = Rectangle.Empty;
        /// <summary>
        /// The bar after its margins are removed; span drags convert pointer X back into a value
        /// relative to this rectangle.
        /// </summary>
        private Rectangle barRect = Rectangle.Empty;
        /// <summary>
        /// Half of the bar (or thumb) along the cross axis, used as the gradient rectangle so that,
        /// with TileFlipXY, the gradient mirrors and runs outer-inner-outer across the full shape.
        /// </summary>
        private Rectangle barHalfRect = Rectangle.Empty;
        private Rectangle thumbHalfRect = Rectangle.Empty;
        /// <summary>
        /// The filled part of the bar, rebuilt each paint from the current value.
        /// </summary>
        private Rectangle elapsedRect = Rectangle.Empty;
        /// <summary>
        /// Reset to Rectangle.Empty each paint and only filled in DoubleRegion mode, so its IsEmpty
        /// test decides whether the secondary fill is drawn.
        /// </summary>
        private Rectangle secondaryRect = Rectangle.Empty;

        #region Span Data
        /// <summary>
        /// Caption fragment for the lower span menu items, e.g. "Set " + text + " Start" and "Reset
        /// " + text + " Span".
        /// </summary>
        private string _lowerSpanSliderText = "Export";
        /// <summary>
        /// Every span action exists as two MenuItem instances, one for the thumb menu and one for
        /// the general menu, and their Enabled states are always switched in pairs.
        /// </summary>
        private MenuItem _resetUpperSpan_thumb   = null;
        private MenuItem _resetUpperSpan_general = null;
        /// <summary>
        /// Caption fragment for the upper span menu items; it is read only when those items are
        /// created or the menus rebuilt.
        /// </summary>
        private string _upperSpanSliderText = "Amplification";
        private MenuItem _upperSpan_thumb   = null;
        private MenuItem _upperSpan_general = null;
        private MenuItem _setValue_thumb = null;
        private MenuItem _setValue_general = null;

        /// <summary>
        /// Shown on a right-click over the thumb; replaced by a new instance whenever a span kind
        /// is enabled.
        /// </summary>
        private ContextMenu _thumbContextMenu   = null;
        /// <summary>
        /// Shown on a right-click elsewhere when no other branch in ColorSlider_Click applies.
        /// </summary>
        private ContextMenu _generalContextMenu = null;
        /// <summary>
        /// Holds the single "Trigger Event Information" item, shown when a right-click hits an
        /// event indicator.
        /// </summary>
        private ContextMenu _eventContextMenu = null;
        private MenuItem _resetLowerSpan_thumb   = null;
        private MenuItem _resetLowerSpan_general = null;

        /// <summary>
        /// Set by EnableBarTooltip; without it the timer tick never sets _showToolTip and no
        /// tooltip text is built.
        /// </summary>
        private bool   _tooltipEnabled = false;
        /// <summary>
        /// Gate raised by toolTipTimer_Tick and cleared after each internal draw, so tooltip text
        /// is rebuilt and drawn at most once per timer interval.
        /// </summary>
        private bool   _showToolTip = false;
        /// <summary>
        /// Font and colours are taken from lblTooltipRef in the constructor and exposed read-only
        /// for external tooltip renderers.
        /// </summary>
        private Font   _tooltipFont = null;
        private Color  _tooltipBackColor = Color.Empty;
        private Color  _tooltipForeColor = Color.Empty;
        /// <summary>
        /// Divisor that turns frame counts into seconds for tooltip text, e.g. a span from 50 to
        /// 300 at 25.0 reads 10 sec.
        /// </summary>
        private double _tooltipFramesPerSec = 1.0;

        /// <summary>
        /// When the start and end texts are equal, the tooltip shows the span duration; when they
        /// differ, it shows the position of the handle being hovered or dragged.
        /// </summary>
        private string _lowerSpanStartTipText = "Export start:";
        private string _lowerSpanEndTipText = "Export end:";
        /// <summary>
        /// Optional callback whose result is appended to the lower span tooltip, given the current
        /// start and end.
        /// </summary>
        private DeltaToolTipDelegate _lowerSpanDeltaTipTextCallback = null;
        private string _upperSpanStartTipText = "Amplify start:";
        private string _upperSpanEndTipText = "Amplify end:";
        /// <summary>
        /// Supplies thumb tooltip text; the thumb shows a tooltip only when this is set.
        /// </summary>
        private ToolTipTextSourceDelegate _externToolTipTextSource = null;
        /// <summary>
        /// When set, tooltip text and screen position are passed here instead of being painted by
        /// the control.
        /// </summary>
        private ToolTipUpdateDelegate _externToolTipTarget = null;
        /// <summary>
        /// Created only in touch mode, where it turns off the window's gestures and long-press
        /// handling.
        /// </summary>
        private Alteridem.WinTouch.GestureListener _gestureListener;
        /// <summary>
        /// Shared by OnPaint, HandleOnMouseMove and OnMouseLeave; every access to its fields
        /// happens under lock on this object.
        /// </summary>
        private BarToolTip _tooltip = new BarToolTip();

        /// <summary>
        /// Bar thickness in pixels; 0 means one third of the control's cross size is used as the
        /// margin on each side.
        /// </summary>
        private int  barSize = 0;
        private Orientation barOrientation = Orientation.Horizontal;

        /// <summary>
        /// Thumb length along the bar axis in pixels; it also shortens the travel used to map
        /// positions to values.
        /// </summary>
        private int thumbSize = 15;
        /// <summary>
        /// Corner ellipse size for the thumb outline, clamped to at least 1x1 by its setter.
        /// </summary>
        private Size thumbRoundRectSize = new Size(8, 8);

        
        /// <summary>
        /// Enables drawing and dragging of the lower span handles and the lower span menu items.
        /// </summary>
        private bool _lowerSpanEnabled = false;
        /// <summary>
        /// Lower span bounds in slider units; drag code keeps start strictly below end, while the
        /// public setters only clamp against the bar limits.
        /// </summary>
        private int lowerSpanStart = 0;
        private int lowerSpanEnd   = 0;
        private Color _lowerSpanColor = Color.Green;

        /// <summary>
        /// When true, resetting the upper span leaves the Reamplify items enabled.
        /// </summary>
        private bool _fullAmpNeeded = false;
        /// <summary>
        /// Controls whether the Reamplify items are added to the menus at all.
        /// </summary>
        private bool _reamplifyAllowed = true;
        private bool _upperSpanEnabled = false;
        private int upperSpanStart = 0;
        /// <summary>
        /// Baseline of the upper span last assigned through the UpperSpanStart/UpperSpanEnd
        /// properties; Reamplify is enabled only while the span differs from this baseline.
        /// </summary>
        private int currentUpperSpanStart = 0;
        private int upperSpanEnd   = 0;
        private int currentUpperSpanEnd = 0;
        private Color _upperSpanColor = Color.Blue;

        /// <summary>
        /// Enables drawing of event indicator lines and the event context menu.
        /// </summary>
        private bool eventIndicatorEnabled = false;
        private EventInfoRequestDelegate _eird;
        /// <summary>
        /// Event positions in slider units; only those strictly between the limits are drawn, and
        /// only in horizontal layout.
        /// </summary>
        private List<int> eventIndicatorIndexList = null;
        /// <summary>
        /// Index into the drawn indicators (eventIndicatorRegionList) of the last indicator
        /// right-clicked; -1 until one is hit.
        /// </summary>
        private int currentEventIndicatorIndex = -1;
        /// <summary>
        /// Hit rectangles of the indicators drawn in the last paint, in drawing order, so its
        /// indices match drawn indicators rather than every entry of eventIndicatorIndexList.
        /// </summary>
        private List<Rectangle> eventIndicatorRegionList = null;

        /// <summary>
        /// Adds the "Specify Value" item to both menus; the callback decides what happens when it
        /// is picked.
        /// </summary>
        private bool specifyValueEnabled = false;
        private SpecifyValueRequestDelegate _svrd;

        /// <summary>
        /// Current value; the Value setter clamps it, though thumb drags and the limit setters also
        /// write it directly.
        /// </summary>
        private int sliderValue = 50;
        private int barMinimum = 0;
        private int barMaximum = 100;
        /// <summary>
        /// Step for the arrow keys; largeChange is the step for PageUp and PageDown.
        /// </summary>
        private uint smallChange = 1;
        private uint largeChange = 20;

        /// <summary>
        /// The second value shown in DoubleRegion mode; set through SetValue and reset to the
        /// minimum when SliderType changes.
        /// </summary>
        private int secondaryValue = 0;
        /// <summary>
        /// Set by SetValue when secondaryValue changes, so the Value setter repaints and raises
        /// ValueChanged even if the primary value is unchanged.
        /// </summary>
        private bool secondaryFlag = false;

        /// <summary>
        /// drawCenter marks the zero line and drawTickMarks draws quarter marks; both use fixed x
        /// offsets meant for a narrow vertical bar.
        /// </summary>
        private bool drawCenter = false;
        private bool drawTickMarks = false;
        
        private bool drawFocusRectangle = true;
        private bool drawSemitransparentThumb = true;
        /// <summary>
        /// When true, hovering lightens all colours and hovering or dragging the thumb darkens its
        /// outline.
        /// </summary>
        private bool mouseEffects = true;
        /// <summary>
        /// The bar range is split into this many wheel steps; one notch moves the value by range /
        /// partitions.
        /// </summary>
        private int mouseWheelBarPartitions = 10;
        /// <summary>
        /// When true, a thumb drag raises InitialValueChanged on press instead of ValueChanged on
        /// every move, and ValueChanged then comes from OnMouseUp.
        /// </summary>
        private bool _onlyAnnounceMouseUp = false;

        private Color thumbOuterColor = Color.White;
        private Color thumbInnerColor = Color.Gainsboro;
        private Color thumbPenColor = Color.Silver;
        private Color barOuterColor = Color.SkyBlue;
        private Color barInnerColor = Color.DarkSlateBlue;
        private Color barPenColor = Color.Gainsboro;
        private Color elapsedOuterColor = Color.DarkGreen;
        private Color elapsedInnerColor = Color.Chartreuse;
        private Color secondaryOuterColor = Color.DarkGoldenrod;
        private Color secondaryInnerColor = Color.Gold;

        /// <summary>
        /// When the control is disabled and this is true, the elapsed and secondary parts are
        /// painted in bar colours, so only the thumb stands out.
        /// </summary>
        protected bool _stdDisableColors = false;

        #endregion

        #region Span Event Regions And Control Points
        /// <summary>
        /// Base points of the span handles from the last paint; a drag stores the offset between
        /// the pointer and these points so the handle does not jump when grabbed.
        /// </summary>
        private Point upperSpanStartBase = Point.Empty;
        private Point upperSpanEndBase   = Point.Empty;
        /// <summary>
        /// Hit-test regions of the handles, rebuilt each paint and left null when a span is
        /// disabled or the bar is vertical, which makes every hit test skip them.
        /// </summary>
        private Region upperSpanStartRegion = null;
        private Region upperSpanEndRegion = null;

        private Point lowerSpanStartBase = Point.Empty;
        private Point lowerSpanEndBase = Point.Empty;
        private Region lowerSpanStartRegion = null;
        private Region lowerSpanEndRegion = null;
        #endregion

        #region Mouse State
        /// <summary>
        /// True between MouseEnter and MouseLeave; selects the lightened palette in OnPaint.
        /// </summary>
        private bool mouseInRegion = false;
        /// <summary>
        /// Set when a left press lands outside every span handle; while it is set, mouse moves
        /// drive the value.
        /// </summary>
        private bool thumbCapture = false;
        /// <summary>
        /// At most one of these four drag flags is set by a press; they are cleared on mouse up,
        /// which is when the span change event is raised.
        /// </summary>
        private bool lowerSpanStartDrag = false;
        private bool lowerSpanEndDrag = false;
        private bool upperSpanStartDrag = false;
        private bool upperSpanEndDrag = false;
        /// <summary>
        /// Handle base X minus the pointer X at press time, added back to each move's X during a
        /// drag.
        /// </summary>
        private int spanDragOffset = 0;
        /// <summary>
        /// Hover flags recomputed on every move and on mouse up; OnMouseLeave keeps the tooltip
        /// while any of them is still set.
        /// </summary>
        private bool mouseInThumbRegion = false;
        private bool mouseInUpperSpanStart = false;
        private bool mouseInUpperSpanEnd = false;
        private bool mouseInLowerSpanStart = false;
        private bool mouseInLowerSpanEnd = false;
        #endregion

        /// <summary>
        /// Owns the tooltip timer so Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Never displayed: removed from Controls in the constructor after its font and colours are
        /// copied.
        /// </summary>
        private System.Windows.Forms.Label lblTooltipRef;
        /// <summary>
        /// One-shot timer: each tick disables it, and it is re-enabled by OnPaint, OnMouseEnter or
        /// HandleOnMouseMove.
        /// </summary>
        private System.Windows.Forms.Timer toolTipTimer;

        /// <summary>
        /// Milliseconds before the first tooltip after the pointer enters; TOOLTIP_UPDATE is the
        /// interval for later refreshes.
        /// </summary>
        private const int TOOLTIP_INITIAL = 200;
        private const int TOOLTIP_UPDATE = 10;
        private const int TOOLTIP_FRM = 2;

        /// <summary>
        /// Raised on every committed value change, including clamps made by Minimum, Maximum and
        /// SetLimits.
        /// </summary>
        public event System.EventHandler ValueChanged;
        /// <summary>
        /// Raised on a thumb press only in OnlyAnnounceMouseUp mode.
        /// </summary>
        public event System.EventHandler InitialValueChanged;
        public event System.Windows.Forms.ScrollEventHandler Scroll;
        public event SpanEventDelegate LowerSpanChanged;
        public event SpanEventDelegate UpperSpanChanged;
        /// <summary>
        /// Raised from the Reamplify menu item with the current upper span.
        /// </summary>
        public event SpanEventDelegate ReamplifyRequest;
        /// <summary>
        /// When set, it can take over right-clicks in place of the built-in menus.
        /// </summary>
        private ShowContextMenuDelegate _showExternContextMenu = null;

        /// <summary>
        /// Switching type resets secondaryValue to the minimum so a stale secondary region is not
        /// drawn; it does not repaint by itself.
        /// </summary>
        public enSliderType SliderType
        {
            get { return sliderType; }
            set
            {
                sliderType = value;
                secondaryValue = barMinimum;
            }
        }

        public Rectangle ThumbRect { get { return thumbRect; } }

        /// <summary>
        /// Changing the thickness repaints; 0 restores the one-third margin rule.
        /// </summary>
        public int BarSize
        {
            get { return barSize; }
            set
            {
                barSize = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Accepts only values above zero and below the control's length along the bar; any other
        /// value throws before Invalidate runs.
        /// </summary>
        public int ThumbSize
        {
            get { return thumbSize; }
            set
            {
                if (value > 0 & value < ((barOrientation == Orientation.Horizontal) ? ClientRectangle.Width : ClientRectangle.Height)) thumbSize = value;
                else throw new System.ArgumentOutOfRangeException("ThumbSize must be greather than zero and less than half of Slider width");
                Invalidate();
            }
        }
        /// <summary>
        /// Non-positive dimensions become 1, so the corner arcs never get a zero size.
        /// </summary>
        public Size ThumbRoundRectSize
        {
            get { return thumbRoundRectSize; }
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
        /// <summary>
        /// Write-only; the new colour appears on the next repaint.
        /// </summary>
        public Color LowerSpanColor
        {
            set
            {
                _lowerSpanColor = value;
            }
        }

        public Color UpperSpanColor
        {
            set 
            {
                _upperSpanColor = value;
            }
        }


        /// <summary>
        /// Swapping orientation swaps Width and Height, so a 200x30 horizontal slider becomes
        /// 30x200; setting the same orientation does nothing.
        /// </summary>
        public Orientation Orientation
        {
            get { return barOrientation; }
            set
            {
                if (barOrientation != value)
                {
                    barOrientation = value;
                    int portSize = Width;
                    Width = Height;
                    Height = portSize;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Write-only; enabling creates new thumb and general menus and reset items that start
        /// disabled, then BuildContextMenus refills both menus from the current flags. Disabling
        /// only clears the flag.
        /// </summary>
        public bool LowerSpanEnabled { set 
        { 
            _lowerSpanEnabled = value;
            if (_lowerSpanEnabled)
            {
                _thumbContextMenu = new ContextMenu();
                _generalContextMenu = new ContextMenu();
                string itemText = "Reset " + _lowerSpanSliderText + " Span";
                _resetLowerSpan_thumb = new MenuItem(itemText, OnResetLowerSpan);
                _resetLowerSpan_thumb.Enabled = false;
                _resetLowerSpan_general = new MenuItem(itemText, OnResetLowerSpan);
                _resetLowerSpan_general.Enabled = false;
                
                BuildContextMenus();
            }
        } }
        /// <summary>
        /// Null tip texts become empty strings, so passing neither selects duration mode with an
        /// empty label; the menus are rebuilt to pick up the new caption.
        /// </summary>
        public void SetLowerSpanSliderText(string text, string startTipText = null, string endTipText = null, DeltaToolTipDelegate deltaTipCallback = null)
        {
            _lowerSpanSliderText = text;
            _lowerSpanStartTipText = (startTipText != null) ? startTipText : string.Empty;
            _lowerSpanEndTipText = (endTipText != null) ? endTipText : string.Empty;

            _lowerSpanDeltaTipTextCallback = deltaTipCallback;

            BuildContextMenus();
        }

        /// <summary>
        /// Clamps only against Minimum, not against LowerSpanEnd; repaint and LowerSpanChanged
        /// happen only while the lower span is enabled.
        /// </summary>
        public int LowerSpanStart
        {
            get { return lowerSpanStart; }
            set 
            { 
                lowerSpanStart = value;
                if (lowerSpanStart < barMinimum)
                {
                    lowerSpanStart = barMinimum;
                }
                if (_lowerSpanEnabled)
                {
                    Invalidate();

                    if (LowerSpanChanged != null)
                        LowerSpanChanged(this, lowerSpanStart, lowerSpanEnd);
                }
            }
        }

        /// <summary>
        /// Clamps only against Maximum; like LowerSpanStart it raises LowerSpanChanged only while
        /// the lower span is enabled.
        /// </summary>
        public int LowerSpanEnd
        {
            get { return lowerSpanEnd; }
            set 
            { 
                lowerSpanEnd = value;
                if (lowerSpanEnd > barMaximum)
                {
                    lowerSpanEnd = barMaximum;
                }
                if (_lowerSpanEnabled)
                {
                    Invalidate();

                    if (LowerSpanChanged != null)
                        LowerSpanChanged(this, lowerSpanStart, lowerSpanEnd);
                }
            }
        }

        /// <summary>
        /// Rebuilds the menus only on a real change while the upper span is enabled; the value is
        /// read again when the upper span is reset.
        /// </summary>
        public bool FullAmplifyNeeded
        {
            get { return _fullAmpNeeded; }
            set 
            { 
                if (_fullAmpNeeded != value)
                {
                    _fullAmpNeeded = value;
                    if(_upperSpanEnabled)
                    {
                        BuildContextMenus();
                    }
                }
            }
        }

        /// <summary>
        /// A change rebuilds the menus so the Reamplify items are added or left out.
        /// </summary>
        public bool ReamplifyAllowed
        {
            get { return _reamplifyAllowed; }
            set
            {
                if (_reamplifyAllowed != value)
                {
                    _reamplifyAllowed = value;
                    if (_upperSpanEnabled)
                    {
                        BuildContextMenus();
                    }
                }
            }
        }

        /// <summary>
        /// Enabling replaces both menus and creates the upper span items; Reset starts enabled only
        /// when the span already differs from the full range, and Reamplify starts disabled until
        /// the span moves away from its baseline.
        /// </summary>
        public void SetUpperSpanEnabled(bool enabled)
        {
            _upperSpanEnabled = enabled;
            if (_upperSpanEnabled)
            {
                _thumbContextMenu = new ContextMenu();
                _generalContextMenu = new ContextMenu();
          
                _resetUpperSpan_thumb = new MenuItem("Reset " + _upperSpanSliderText + " Span", OnResetUpperSpan);
                _resetUpperSpan_thumb.Enabled = false;
                _resetUpperSpan_general = new MenuItem("Reset " + _upperSpanSliderText + " Span", OnResetUpperSpan);
                _resetUpperSpan_general.Enabled = false;

                if (upperSpanStart != barMinimum || upperSpanEnd != barMaximum)
                {
                    _resetUpperSpan_thumb.Enabled = true;
                    _resetUpperSpan_general.Enabled = true;
                }

                _upperSpan_thumb = new MenuItem("Reamplify Recording", OnReamplifyRecording);
                _upperSpan_thumb.Enabled = false;
                _upperSpan_general = new MenuItem("Reamplify Recording", OnReamplifyRecording);
                _upperSpan_general.Enabled = false;

                BuildContextMenus();
            }
        }
        /// <summary>
        /// Only stores the text; captions are built in SetUpperSpanEnabled and BuildContextMenus,
        /// so set it before enabling the upper span.
        /// </summary>
        public void SetUpperSpanSliderText(string text)
        {
            _upperSpanSliderText = text;
        }

        /// <summary>
        /// Clamps below Minimum, enables Reset when the span is no longer the full range, and moves
        /// the Reamplify baseline, so a span assigned here never counts as a pending change. The
        /// reset items it touches are created by SetUpperSpanEnabled(true).
        /// </summary>
        public int UpperSpanStart
        {
            get { return upperSpanStart; }
            set 
            { 
                upperSpanStart = value;
                if (upperSpanStart < barMinimum)
                {
                    upperSpanStart = barMinimum;
                }
                if (upperSpanStart != barMinimum || upperSpanEnd != barMaximum)
                {
                    _resetUpperSpan_thumb.Enabled = true;
                    _resetUpperSpan_general.Enabled = true;
                }

                if (_upperSpanEnabled)
                {
                    Invalidate();
                }

                currentUpperSpanStart = upperSpanStart;
            }
        }

        /// <summary>
        /// Mirror of UpperSpanStart: clamps above Maximum and moves the end baseline.
        /// </summary>
        public int UpperSpanEnd
        {
            get { return upperSpanEnd; }
            set 
            { 
                upperSpanEnd = value;
                if (upperSpanEnd > barMaximum)
                {
                    upperSpanEnd = barMaximum;
                }
                if (upperSpanStart != barMinimum || upperSpanEnd != barMaximum)
                {
                    _resetUpperSpan_thumb.Enabled = true;
                    _resetUpperSpan_general.Enabled = true;
                }

                if (_upperSpanEnabled)
                {
                    Invalidate();
                }

                currentUpperSpanEnd = upperSpanEnd;
            }
        }

        /// <summary>
        /// Enabling builds a new event menu and stores the callback; disabling keeps the index list
        /// but stops paint from drawing indicators.
        /// </summary>
        public void SetEventIndicatorEnabled(bool enabled, EventInfoRequestDelegate eird)
        {
            eventIndicatorEnabled = enabled;
            _eird = eird;
            if (eventIndicatorEnabled)
            {
                _eventContextMenu = new ContextMenu();
                string itemText = "Trigger Event Information";
                _eventContextMenu.MenuItems.Add(new MenuItem(itemText, OnEventInfoRequest));
            }
        }

        /// <summary>
        /// The list is read on every paint; replace it and invalidate to change the indicators
        /// shown.
        /// </summary>
        public List<int> EventIndicatorIndexList { get { return eventIndicatorIndexList; } set { eventIndicatorIndexList = value; } }
        public int CurrentEventIndicatorIndex { get { return currentEventIndicatorIndex; } }

        /// <summary>
        /// Menu handler for the event menu; the caller reads CurrentEventIndicatorIndex to learn
        /// which indicator was clicked.
        /// </summary>
        private void OnEventInfoRequest (object sender, EventArgs e)
        {
            // Request event info frame in absolute (not relative) context
            if (_eird != null)
                _eird();
        }

        /// <summary>
        /// Reuses any existing menus, creates both Specify Value items and rebuilds the menus
        /// before storing the callback. Disabling only clears the callback, so the items remain in
        /// place until the next rebuild and then do nothing.
        /// </summary>
        public void SetSpecifyValuenEnabled(bool enabled, SpecifyValueRequestDelegate svrd)
        {
            specifyValueEnabled = enabled;
            if (specifyValueEnabled)
            {
                if (_generalContextMenu == null)
                    _generalContextMenu = new ContextMenu();

                _setValue_general = new MenuItem("Specify Value", OnSpecifyValue);

                if (_thumbContextMenu == null)
                    _thumbContextMenu = new ContextMenu();
                _setValue_thumb = new MenuItem("Specify Value", OnSpecifyValue);

                BuildContextMenus();

                _svrd = svrd;
            }
            else
                _svrd = null;
        }

        /// <summary>
        /// Menu handler for both Specify Value items.
        /// </summary>
        void OnSpecifyValue(object sender, EventArgs e)
        {
            if (_svrd != null)
                _svrd();
        }

		/// <summary>
		/// Mouse capture is taken on a left press in OnMouseDown and released in OnMouseUp, so this
		/// is true only during a left-button drag.
		/// </summary>
		public bool IsMouseDown
		{
			get { return this.Capture; }
		}
        
        /// <summary>
        /// Clamps to the limits, e.g. 150 with limits 0..100 becomes 100. It commits only on a real
        /// change or a pending DoubleRegion secondary update, under the same lock as OnMouseDown.
        /// Because that lock is re-entrant on the UI thread, a ValueChanged handler may set Value
        /// again.
        /// </summary>
        public int Value 
        {
            get { return sliderValue; }
            set 
            {
                bool valChanged = false;
                lock (_lockObj)
                {
                    // Prevent a value outside of limits
                    if (value < barMinimum)
                        value = barMinimum;
                    else if (value > barMaximum)
                        value = barMaximum;

                    // Just skip it if there is nothing to change
                    if (sliderValue != value || (sliderType == enSliderType.DoubleRegion && secondaryFlag))
                    {
                        valChanged = true;


                        sliderValue = value;

                        if (ValueChanged != null)
                            ValueChanged(this, new EventArgs());

                        Invalidate();

                        secondaryFlag = false;
                    }
                }

                if (valChanged && Visible && IsHandleCreated)
                {
                    // The synchronous repaint is queued to the UI thread and runs after the setter
                    // returns, which keeps Update out of the lock and out of the ValueChanged call
                    // chain.
                    BeginInvoke(new Action(()=>
                        {
                            this.Update();
                        }));
                }
            }
        }

        /// <summary>
        /// Accepts only values below the current Maximum and otherwise throws; the value is pulled
        /// up if needed, but the spans are left untouched.
        /// </summary>
        public int Minimum
        {
            get 
            {
                return barMinimum;
            }
            set 
            {
                if (value < barMaximum)
                {
                    barMinimum = value;

                    // Adjust slider position if needed
                    if (sliderValue < barMinimum)
                    {
                        sliderValue = barMinimum;
                        if (ValueChanged != null)
                            ValueChanged(this, new EventArgs());
                    }

                    Invalidate();
                }
                else 
                    throw new System.ArgumentOutOfRangeException("Minimal value is greather than maximal one");
            }
        }

        /// <summary>
        /// Accepts values above the current Minimum and clamps the value down if needed. Nothing is
        /// thrown: a value below the minimum makes the maximum equal the minimum, and a value equal
        /// to it leaves the maximum unchanged.
        /// </summary>
        public int Maximum
        {
            get 
            {
                return barMaximum;
            }
            set 
            {
                if (value > barMinimum)
                {
                    barMaximum = value;

                    // Adjust slider position if needed
                    if (sliderValue > barMaximum)
                    {
                        sliderValue = barMaximum;
                        if (ValueChanged != null)
                            ValueChanged(this, new EventArgs());
                    }

                    Invalidate();
                }
                if (value < barMinimum)
                    barMaximum = barMinimum;
            }
        }

        /// <summary>
        /// Sets both limits together, so no order of setter calls is needed; since min &lt; max,
        /// the value is clamped at one end at most and ValueChanged is raised at most once. It does
        /// not invalidate.
        /// </summary>
        public void SetLimits(int minimum, int maximum)
        {
            if (maximum <= minimum)
                throw new System.ArgumentOutOfRangeException("Maximal value is lower than or equal minimal one");

            barMinimum = minimum;
            barMaximum = maximum;

            // Adjust slider position if needed
            if (sliderValue < barMinimum)
            {
                sliderValue = barMinimum;
                if (ValueChanged != null)
                    ValueChanged(this, new EventArgs());
            }

            if (sliderValue > barMaximum)
            {
                sliderValue = barMaximum;
                if (ValueChanged != null)
                    ValueChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Step for Left/Right/Up/Down keys; cast to int when applied.
        /// </summary>
        public uint SmallChange
        {
            get { return smallChange; }
            set { smallChange = value; }
        }
        /// <summary>
        /// Step for PageUp/PageDown keys.
        /// </summary>
        public uint LargeChange
        {
            get { return largeChange; }
            set { largeChange = value; }
        }

        public bool DrawFocusRectangle
        {
            get { return drawFocusRectangle; }
            set
            {
                drawFocusRectangle = value;
                Invalidate();
            }
        }
        public bool DrawSemitransparentThumb
        {
            get { return drawSemitransparentThumb; }
            set 
            {
                drawSemitransparentThumb = value;
                Invalidate();
            }
        }
        public bool MouseEffects
        {
            get { return mouseEffects; }
            set
            {
                mouseEffects = value;
                Invalidate();
            }
        }
        /// <summary>
        /// Must be positive, which keeps the division in OnMouseWheel away from zero.
        /// </summary>
        public int MouseWheelBarPartitions
        {
            get { return mouseWheelBarPartitions; }
            set
            {
                if (value > 0) mouseWheelBarPartitions = value;
                else throw new System.ArgumentOutOfRangeException("MouseWheelBarPartitions has to be greather than zero");
            }
        }

        public Color ThumbOuterColor
        {
            get { return thumbOuterColor; }
            set
            {
                thumbOuterColor = value;
                Invalidate();
            }
        }
        public Color ThumbInnerColor
        {
            get { return thumbInnerColor; }
            set
            {
                thumbInnerColor = value;
                Invalidate();
            }
        }
        public Color ThumbPenColor
        {
            get { return thumbPenColor; }
            set
            {
                thumbPenColor = value;
                Invalidate();
            }
        }

        public Color BarOuterColor
        {
            get { return barOuterColor; }
            set
            {
                barOuterColor = value;

                Invalidate();
            }
        }
        public Color BarInnerColor
        {
            get { return barInnerColor; }
            set
            {
                barInnerColor = value;
                Invalidate();
            }
        }
        public Color BarPenColor
        {
            get { return barPenColor; }
            set
            {
                barPenColor = value;
                Invalidate();
            }
        }

        public Color ElapsedOuterColor
        {
            get { return elapsedOuterColor; }
            set
            {
                elapsedOuterColor = value;
                Invalidate();
            }
        }
        public Color ElapsedInnerColor
        {
            get { return elapsedInnerColor; }
            set
            {
                elapsedInnerColor = value;
                Invalidate();
            }
        }

        public Color SecondaryOuterColor
        {
            get { return secondaryOuterColor; }
            set
            {
                secondaryOuterColor = value;
                Invalidate();
            }
        }
        public Color SecondaryInnerColor
        {
            get { return secondaryInnerColor; }
            set
            {
                secondaryInnerColor = value;
                Invalidate();
            }
        }

        public bool DrawCenter
        {
            get { return drawCenter; }
            set
            {
                drawCenter = value;
                Invalidate();
            }
        }
        public bool DrawTickMarks
        {
            get { return drawTickMarks; }
            set
            {
                drawTickMarks = value;
                Invalidate();
            }
        }

        public bool OnlyAnnounceMouseUp
        {
            set
            {
                _onlyAnnounceMouseUp = value;
            }
        }

        public Font ToolTipFont { get { return _tooltipFont; } }
        public Color ToolTipBackColor { get { return _tooltipBackColor; } }
        public Color ToolTipForeColor { get { return _tooltipForeColor; } }

        public int ToolTipFrame { get { return TOOLTIP_FRM; } }
        public int ToolTipDuration { get { return TOOLTIP_INITIAL; } }    // milliseconds to show the tooltip

        #region Colormods
        /// <summary>
        /// Builds a closed rounded rectangle: each edge is a straight line inset by half the corner
        /// size, joined by quarter arcs drawn clockwise from the top right, e.g. 270 to 360 degrees
        /// for that corner.
        /// </summary>
        public static GraphicsPath CreateRoundRectPath(Rectangle rect, Size size)
        {
            GraphicsPath roundRect = new GraphicsPath();

            // Draw top line and top right corner
            roundRect.AddLine(rect.Left + size.Width / 2, rect.Top, rect.Right - size.Width / 2, rect.Top);
            roundRect.AddArc(rect.Right - size.Width, rect.Top, size.Width, size.Height, 270, 90);

            // Draw right line and bottom right corner
            roundRect.AddLine(rect.Right, rect.Top + size.Height / 2, rect.Right, rect.Bottom - size.Width / 2);
            roundRect.AddArc(rect.Right - size.Width, rect.Bottom - size.Height, size.Width, size.Height, 0, 90);

            // Draw bottom line and bottom left corner
            roundRect.AddLine(rect.Right - size.Width / 2, rect.Bottom, rect.Left + size.Width / 2, rect.Bottom);
            roundRect.AddArc(rect.Left, rect.Bottom - size.Height, size.Width, size.Height, 90, 90);

            // Draw left line and top left corner
            roundRect.AddLine(rect.Left, rect.Bottom - size.Height / 2, rect.Left, rect.Top + size.Height / 2);
            roundRect.AddArc(rect.Left, rect.Top, size.Width, size.Height, 180, 90);

            return roundRect;
        }

        /// <summary>
        /// Returns a new array with ControlPaint.Light applied to each colour, in the same order,
        /// so callers can index the results positionally.
        /// </summary>
        public static Color[] LightenColors(params Color[] colorsToLighten)
        {
            Color[] results = new Color[colorsToLighten.Length];
            for (int index = 0; index < colorsToLighten.Length; index++)
                results[index] = ControlPaint.Light(colorsToLighten[index]);
            return results;
        }
        #endregion

        /// <summary>
        /// Builds the child components, turns on owner-drawn, double-buffered, selectable painting,
        /// copies tooltip styling from the reference label, applies the limits and value, and hooks
        /// right-click handling.
        /// </summary>
        public ColorSlider(int min, int max, int value, bool touchUIMode = false)
        {
            InitializeComponent();

            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable |
                ControlStyles.UserMouse | ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            _tooltipEnabled = false;
            _showToolTip    = false;
            // The label only provides default tooltip font and colours.
            _tooltipFont    = lblTooltipRef.Font;
            _tooltipBackColor = lblTooltipRef.BackColor;
            _tooltipForeColor = lblTooltipRef.ForeColor;
            _tooltipFramesPerSec = 1.0;

            // Removed so the reference label never appears on the slider.
            this.Controls.Remove(lblTooltipRef);

            BackColor = Color.Transparent;
            // The limit nearer the current range is applied second, so neither setter compares
            // against a stale default.
            if (min >= barMaximum)
            {
                // Example: min 200, max 300 against the default 0..100: setting Maximum 300 first
                // succeeds (300 > 0), then Minimum 200 succeeds (200 < 300); in the other order
                // Minimum 200 would throw because it is not below 100.
                Maximum = max;
                Minimum = min;
            }
            else
            {
                Minimum = min;
                Maximum = max;
            }
            // Goes through the clamping setter, so an out-of-range start value lands on the
            // nearest limit.
            Value = value;

            // Right-clicks reach ColorSlider_Click, which casts the arguments to MouseEventArgs to
            // read the button and location.
            Click += new EventHandler(ColorSlider_Click);

            if (touchUIMode)
            {
                // Reading Handle forces window creation so gestures can be turned off on it
                // straight away.
                _gestureListener = new Alteridem.WinTouch.GestureListener(this);
                _gestureListener.DisableAllGestures(true, this.Handle);
                _gestureListener.DisableLongPress = true;
            }
        }

        /// <summary>
        /// Default range 0..100 starting at 50.
        /// </summary>
        public ColorSlider(bool touchUIMode = false) : this(0, 100, 50, touchUIMode) { }

        /// <summary>
        /// When true, a disabled slider hides its elapsed and secondary fill by painting them in
        /// bar colours.
        /// </summary>
        public bool WindowsDisableBehavior { get { return _stdDisableColors; } set { _stdDisableColors = value; } }

        /// <summary>
        /// Chooses the palette (disabled, hovered-and-lightened or normal), draws the slider, then
        /// draws the tooltip if the timer has raised _showToolTip. After a tooltip pass it lowers
        /// the flag and restarts the timer, which gates the next tooltip refresh.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!Enabled)
            {
                if (_stdDisableColors)
                {
                    DrawColorSlider(e, thumbOuterColor, thumbInnerColor, thumbPenColor, barOuterColor, barInnerColor, barPenColor, barOuterColor, barInnerColor, barOuterColor, barInnerColor);
                }
                else
                {
                    DrawColorSlider(e, thumbOuterColor, thumbInnerColor, thumbPenColor, barOuterColor, barInnerColor, barPenColor, elapsedOuterColor, elapsedInnerColor, secondaryOuterColor, secondaryInnerColor);
                }
            }
            else
            {
                if (mouseEffects && mouseInRegion)
                {
                    Color[] colors = LightenColors(
                        thumbOuterColor, thumbInnerColor, thumbPenColor,
                        barOuterColor, barInnerColor, barPenColor,
                        elapsedOuterColor, elapsedInnerColor,
                        secondaryOuterColor, secondaryInnerColor);

                    DrawColorSlider(e, colors[0], colors[1], colors[2], colors[3], colors[4], colors[5], colors[6], colors[7], colors[8], colors[9]);
                }
                else
                {
                    DrawColorSlider(e, thumbOuterColor, thumbInnerColor, thumbPenColor, barOuterColor, barInnerColor, barPenColor, elapsedOuterColor, elapsedInnerColor, secondaryOuterColor, secondaryInnerColor);
                }
                if (_tooltipEnabled && _showToolTip)
                {
                    SolidBrush fore_brush = new SolidBrush(_tooltipForeColor);
                    SolidBrush back_brush = new SolidBrush(_tooltipBackColor);

                    StringFormat tooltip_sf = new StringFormat();
                    tooltip_sf.Alignment = StringAlignment.Center;
                    tooltip_sf.LineAlignment = StringAlignment.Center;
                    lock (_tooltip)
                    {
                        if (_tooltip.Text != null && _tooltip.Text.Length > 0)
                        {
                            if (_externToolTipTarget == null)
                            {
                                // The text is measured with the copied font and padded by 2 pixels
                                // each way so the fill rectangle has a margin.
                                Size strSize = TextRenderer.MeasureText(_tooltip.Text, _tooltipFont);
                                strSize.Width += 2;
                                strSize.Height += 2;

                                Point barCenter = new Point((barRect.Left + barRect.Right) / 2, (barRect.Top + barRect.Bottom) / 2);
                                Point rectUL;
                                // Horizontal: the box sits centred on the bar with its left edge
                                // at the pointer, flipped to end at the pointer when it is past
                                // the bar centre so it stays inside the control.
                                if (barOrientation == Orientation.Horizontal)
                                {
                                    rectUL = new Point(_tooltip.Cursor.X, barCenter.Y - strSize.Height / 2);
                                    if (_tooltip.Cursor.X > barCenter.X)
                                        rectUL.X -= strSize.Width;
                                }
                                else
                                {
                                    // Vertical: the box is centred on the bar just above the
                                    // pointer, or moved 18 pixels below it when it would cross the
                                    // top edge.
                                    rectUL = new Point(barCenter.X - strSize.Width / 2, _tooltip.Cursor.Y - 2 - strSize.Height);
                                    if (rectUL.Y < this.ClientRectangle.Top+2)
                                        rectUL.Y = _tooltip.Cursor.Y + 18;
                                }


                                // The rectangle is stored so the next move or mouse leave can
                                // invalidate exactly this area to erase it.
                                _tooltip.Rect = new Rectangle(rectUL, strSize);

                                e.Graphics.FillRectangle(back_brush, _tooltip.Rect);
                                e.Graphics.DrawString(_tooltip.Text, _tooltipFont, fore_brush, _tooltip.Rect, tooltip_sf);
                            }

                            // Reached even when an external target does the display, so the gate
                            // and timer cycle continue either way.
                            _showToolTip = false;
                            toolTipTimer.Enabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computes thumbRect, barRect, elapsed and secondary rectangles, and the span handle
        /// regions, then paints the bar, fills, outline, marks, span handles, event indicators and
        /// thumb in that order. Any exception is written to the console instead of escaping the
        /// paint.
        /// </summary>
        private void DrawColorSlider(PaintEventArgs e, Color thumbOuterColorPaint, Color thumbInnerColorPaint, Color thumbPenColorPaint, Color barOuterColorPaint, Color barInnerColorPaint, Color barPenColorPaint, Color elapsedOuterColorPaint, Color elapsedInnerColorPaint, Color secondaryOuterColorPaint, Color secondaryInnerColorPaint)
        {
            try
            {
                LinearGradientMode mode;
                GraphicsPath thumbPath;

                // Calculate correct thumb location and barRect
                if (barOrientation == Orientation.Horizontal)
                {
                    // Example: width 200, thumb 15, range 0..100, value 50: 50 * 185 / 100 = 92.5,
                    // so the thumb starts at x 92 and keeps 2 pixels of margin at the top.
                    double pos = (double)(sliderValue - barMinimum);
                    double range = (double)(ClientRectangle.Width - thumbSize);
                    double scale = pos * range / (barMaximum - barMinimum);
                    thumbRect = new Rectangle((int)(scale), 2, thumbSize - 1, ClientRectangle.Height - 5);
                }
                else
                {
                    // Inverted so the maximum is at the top, e.g. height 200, thumb 15, range
                    // 0..100, value 75: 185 * 25 / 100 = 46.25, rounded to y 46.
                    int pos = (int)System.Math.Round(((double)(ClientRectangle.Height - thumbSize) * (barMaximum - sliderValue)) / (barMaximum - barMinimum));
                    thumbRect = new Rectangle(2, pos, ClientRectangle.Width - 5, thumbSize - 1);
                }


                secondaryRect = Rectangle.Empty;

                barRect = ClientRectangle;
                thumbHalfRect = thumbRect;
                    
                // Prepare gradients and paths, and draw bar
                if (barOrientation == Orientation.Horizontal)
                {
                    mode = LinearGradientMode.Vertical;
                    // Example: height 30 with barSize 0 gives a 10-pixel margin and a 10-pixel
                    // bar; barSize 6 gives (30 - 6) / 2 = 12 pixels of margin. Inflate also trims
                    // 1 pixel from each end.
                    int barY = (barSize > 0) ? (barRect.Height - barSize) / 2 : barRect.Height / 3;       //calc margins from eigther barsize or fractional scalar.
                    barRect.Inflate(-1, -barY);

                    barHalfRect = barRect;
                    barHalfRect.Height /= 2;
                    thumbHalfRect.Height /= 2;
                    
                    if (sliderType == enSliderType.SingleRegion)
                    {
                        elapsedRect = barRect;
                        // Width runs from the control's left edge to the thumb centre.
                        elapsedRect.Width = thumbRect.Left + thumbSize / 2;
                    }
                    else    // Double
                    {
                        // Integer versions of the thumb mapping; the secondary region spans from
                        // secondaryValue to the current value and the elapsed fill ends at
                        // secondaryValue.
                        int current   = (sliderValue - barMinimum) * (ClientRectangle.Width - thumbSize) / (barMaximum - barMinimum);
                        int secondary = (secondaryValue - barMinimum) * (ClientRectangle.Width - thumbSize) / (barMaximum - barMinimum);
                        secondaryRect = new Rectangle(secondary, barRect.Y, current - secondary, barRect.Height);
                        elapsedRect = new Rectangle(barRect.X, barRect.Y, secondary, barRect.Height);
                    }
                }
                else
                {
                    mode = LinearGradientMode.Horizontal;
                    int barX = (barSize > 0) ? (barRect.Width - barSize) / 2 : barRect.Width / 3;
                    barRect.Inflate(-barX, 0);
                    barHalfRect = barRect;
                    barHalfRect.Width /= 2;
                    thumbHalfRect.Width /= 2;

                    // With a non-negative minimum, the vertical fill starts at the thumb centre
                    // and runs toward the bottom.
                    if (barMinimum >= 0)
                    {
                        elapsedRect = new Rectangle(barRect.X, thumbRect.Top+(thumbSize/2), barRect.Width, barRect.Height - thumbRect.Top+(thumbSize / 2));
                    }
                    else
                    {

                        // Pixel row of value zero for a signed range. In vertical layout
                        // barHalfRect keeps the full height, so with height 200, thumb 15 and
                        // range -100..100: 185 * 100 / 200 + 7.5 = 100, the middle row.
                        int zeroOrg = (int)System.Math.Round((double)((barHalfRect.Height - thumbSize) * barMaximum) / (double)(barMaximum - barMinimum) + ((double)thumbSize / 2.0));

                        // Thumb centre row in integer arithmetic; the fill runs from the zero row
                        // up to it for positive values and down to it for negative ones.
                        int sliderPos = (barMaximum - sliderValue) * (ClientRectangle.Height - thumbSize) / (barMaximum - barMinimum) + thumbSize / 2;

                        if (sliderPos < zeroOrg)
                        {
                            elapsedRect = new Rectangle(barRect.X, sliderPos, barRect.Width, (zeroOrg - sliderPos));
                        }
                        else
                        {
                            elapsedRect = new Rectangle(barRect.X, zeroOrg, barRect.Width, (sliderPos - zeroOrg));
                        }
                    }
                }
                
                // The same path fills the thumb, is excluded from fills during drags, and is
                // outlined at the end.
                thumbPath = CreateRoundRectPath(thumbRect, thumbRoundRectSize);

                using (LinearGradientBrush barBrush = new LinearGradientBrush(barHalfRect, barOuterColorPaint, barInnerColorPaint, mode))
                {
                    // TileFlipXY mirrors the half-rectangle gradient across the whole bar.
                    barBrush.WrapMode = WrapMode.TileFlipXY;
                    e.Graphics.FillRectangle(barBrush, barRect);

                    using (LinearGradientBrush elapsedBrush = new LinearGradientBrush(barHalfRect, elapsedOuterColorPaint, elapsedInnerColorPaint, mode))
                    {
                        elapsedBrush.WrapMode = WrapMode.TileFlipXY;
                        // While dragging with a translucent thumb, the thumb shape is cut out of
                        // the fills so only the bar colour shows through the thumb.
                        if (this.Capture && drawSemitransparentThumb)
                        {
                            Region r1 = new Region(elapsedRect);
                            r1.Exclude(thumbPath);
                            e.Graphics.FillRegion(elapsedBrush, r1);

                            if (!secondaryRect.IsEmpty)
                            {
                                Region r2 = new Region(secondaryRect);
                                r2.Exclude(thumbPath);
                                using (LinearGradientBrush barSecondaryBrush = new LinearGradientBrush(barHalfRect, secondaryOuterColorPaint, secondaryInnerColorPaint, mode))
                                {
                                    barSecondaryBrush.WrapMode = WrapMode.TileFlipXY;
                                    e.Graphics.FillRegion(barSecondaryBrush, r2);
                                }
                            }
                        }
                        else
                        {
                            e.Graphics.FillRectangle(elapsedBrush, elapsedRect);

                            if (!secondaryRect.IsEmpty)
                            {
                                using (LinearGradientBrush barSecondaryBrush = new LinearGradientBrush(barHalfRect, secondaryOuterColorPaint, secondaryInnerColorPaint, mode))
                                {
                                    barSecondaryBrush.WrapMode = WrapMode.TileFlipXY;
                                    e.Graphics.FillRectangle(barSecondaryBrush, secondaryRect);
                                }
                            }
                        }
                    }

                    // Draw bar rectangle bo let it have one common with thumb pen
                    using (Pen barPen = new Pen(barPenColorPaint, 0.5F))
                    {
						// The vertical outline is one pixel narrower so its right edge stays
						// inside the control.
						if (barOrientation == Orientation.Vertical)
							e.Graphics.DrawRectangle(barPen, new Rectangle(barRect.Location, new Size(barRect.Width - 1, barRect.Height - 1)));
						else
							e.Graphics.DrawRectangle(barPen, new Rectangle(barRect.Location, new Size(barRect.Width, barRect.Height - 1)));
                    }
                }
                // Vertical bars only, and skipped at the int extremes where barMaximum -
                // barMinimum would overflow; two short strokes at x 0..10 and 20..30 mark the zero
                // row, leaving the bar's width between them.
                if (drawCenter && barMaximum != int.MaxValue && barMinimum != int.MinValue && barOrientation == Orientation.Vertical)
                {
                    using (SolidBrush brush = new SolidBrush(Color.LightGray))
                    {
                        Pen pen = new Pen(brush, 2);
                        int zeroOrg = (int)System.Math.Round((double)((barHalfRect.Height - thumbSize) * barMaximum) / (double)(barMaximum - barMinimum) + ((double)thumbSize / 2.0));
                        e.Graphics.DrawLine(pen, new Point(0, zeroOrg), new Point(10,zeroOrg));
                        e.Graphics.DrawLine(pen, new Point(20, zeroOrg), new Point(30, zeroOrg));
                        pen.Dispose();
                    }
                }

                // Three marks at quarter steps of barHalfRect, longer at the middle, e.g. height
                // 200 gives a step of 50 and marks 50, 100 and 150 pixels below its top.
                if (drawTickMarks && barMaximum != int.MaxValue && barMinimum != int.MinValue && this.Enabled)
                {
                    using (SolidBrush brush = new SolidBrush(Color.LightGray))
                    {
                        Pen pen = new Pen(brush, 2);
                        int step = (int)System.Math.Round((double)barHalfRect.Height / (double)4.0);
                        int ypos = barHalfRect.Top + step;
                        e.Graphics.DrawLine(pen, new Point(5, ypos), new Point(10, ypos));
                        e.Graphics.DrawLine(pen, new Point(20, ypos), new Point(25, ypos));
                        ypos += step;
                        e.Graphics.DrawLine(pen, new Point(0, ypos), new Point(10, ypos));
                        e.Graphics.DrawLine(pen, new Point(20, ypos), new Point(30, ypos));
                        ypos += step;
                        e.Graphics.DrawLine(pen, new Point(5, ypos), new Point(10, ypos));
                        e.Graphics.DrawLine(pen, new Point(20, ypos), new Point(25, ypos));
                        pen.Dispose();
                    }
                }

				// Cleared first so disabled spans or a vertical layout leave no stale hit regions
				// for the mouse handlers.
				upperSpanStartRegion = null;
                upperSpanEndRegion   = null;
                lowerSpanStartRegion = null;
                lowerSpanEndRegion   = null;
                
                #region Draw Span Control Points

				// Triangle size is the space left below the bar, e.g. height 30 with the bar at y
				// 10, 10 tall, gives 10 pixels.
				int spanSize = this.Height - (barRect.Y + barRect.Height);
                if (_lowerSpanEnabled)
                { 
                    // Make solid brushes for drawing span controls
                    if (barOrientation == Orientation.Horizontal)
                    {
                        // Make solid brushes for drawing export span controls
                        using (SolidBrush lowerSpanBrush = new SolidBrush(_lowerSpanColor))
                        {
                            // Draw Export Start Control
                            // Calculate Control Position
                            double pcnt = (double)lowerSpanStart / (double)(barMaximum - barMinimum);
                            // Example: start 25 on a 0..100 range with a bar at x 1, 198 wide: 1 +
                            // 0.25 * 198 = 50.5, truncated to 50.
                            int rectWidth = barRect.Width;
                            int pos = (int)(barRect.X + pcnt * rectWidth);
                            
                            Point lowerSpanStartCtlBase = new Point(pos, barRect.Y + barRect.Height);
                            
                            // Right-angled triangle below the bar with its vertical side at the
                            // span start and pointing right, into the span.
                            Point[] triangleStart = new Point[3];
                            triangleStart[0] = new Point(lowerSpanStartCtlBase.X, lowerSpanStartCtlBase.Y);
                            triangleStart[1] = new Point(lowerSpanStartCtlBase.X, (lowerSpanStartCtlBase.Y+spanSize));
                            triangleStart[2] = new Point(lowerSpanStartCtlBase.X + spanSize, lowerSpanStartCtlBase.Y);

                            // Fill the shape
                            e.Graphics.FillPolygon(lowerSpanBrush, triangleStart);

                            // Calculate Control Region
                            lowerSpanStartBase = lowerSpanStartCtlBase;
                            // The triangle becomes a Region kept for hit-testing; the path is
                            // disposed once the region has been built from it.
                            GraphicsPath lowerSpanStartCtlPath = new GraphicsPath();
                            lowerSpanStartCtlPath.AddPolygon(triangleStart);
                            lowerSpanStartRegion = new Region(lowerSpanStartCtlPath);
                            lowerSpanStartCtlPath.Dispose();

                            // Draw Export End Control
                            // Calculate Control Position
                            pcnt = (double)lowerSpanEnd / (double)(barMaximum - barMinimum);
                            rectWidth = barRect.Width;
                            pos = (int)(barRect.X + pcnt * rectWidth);
                            
                            // The end triangle sits one pixel lower and points left, mirroring the
                            // start.
                            Point lowerSpanEndCtlBase = new Point(pos, barRect.Y + barRect.Height + 1);
                            
                            Point[] triangleEnd = new Point[3];
                            triangleEnd[0] = new Point(lowerSpanEndCtlBase.X, lowerSpanEndCtlBase.Y);
                            triangleEnd[1] = new Point(lowerSpanEndCtlBase.X, (lowerSpanEndCtlBase.Y+spanSize));
                            triangleEnd[2] = new Point(lowerSpanEndCtlBase.X - spanSize, lowerSpanEndCtlBase.Y);

                            // Fill the shape
                            e.Graphics.FillPolygon(lowerSpanBrush, triangleEnd);
                            
                            // Calculate Control Region
                            lowerSpanEndBase = lowerSpanEndCtlBase;
                            GraphicsPath lowerSpanEndCtlPath = new GraphicsPath();
                            lowerSpanEndCtlPath.AddPolygon(triangleEnd);
                            lowerSpanEndRegion = new Region(lowerSpanEndCtlPath);
                            lowerSpanEndCtlPath.Dispose();
                        }
                    }
                }

                if (_upperSpanEnabled)
				{
                    if ( barOrientation == Orientation.Horizontal)
                    {
                        // Make solid brushes for drawing alpha span controls
                        using (SolidBrush upperSpanBrush = new SolidBrush(_upperSpanColor))
                        {
                            // Draw Alpha Start Control
                            // Calculate Control Position
                            double pcnt = (double)upperSpanStart / (double)(barMaximum - barMinimum);
                            int rectWidth = barRect.Width;
                            int pos = (int)(barRect.X + pcnt * rectWidth);
                            
                            // Upper handles hang above the bar, one pixel taller than spanSize,
                            // with the start pointing right and the end pointing left.
                            Point upperSpanStartCtlBase = new Point(pos, barRect.Y);

                            Point[] triangleStart = new Point[3];
                            triangleStart[0] = new Point(upperSpanStartCtlBase.X, upperSpanStartCtlBase.Y);
                            triangleStart[1] = new Point(upperSpanStartCtlBase.X, (upperSpanStartCtlBase.Y - spanSize - 1));
                            triangleStart[2] = new Point(upperSpanStartCtlBase.X + spanSize, upperSpanStartCtlBase.Y );

                            // Fill the shape
                            e.Graphics.FillPolygon(upperSpanBrush, triangleStart);

                            // Calculate Control Region
                            upperSpanStartBase = upperSpanStartCtlBase;
                            GraphicsPath upperSpanStartCtlPath = new GraphicsPath();
                            upperSpanStartCtlPath.AddPolygon(triangleStart);
                            upperSpanStartRegion = new Region(upperSpanStartCtlPath);
                            upperSpanStartCtlPath.Dispose();

                            
                            // Draw Alpha End Control
                            // Calculate Control Position
                            pcnt = (double)upperSpanEnd / (double)(barMaximum - barMinimum);
                            rectWidth = barRect.Width;
                            pos = (int)(barRect.X + pcnt * rectWidth);
                            
                            Point upperSpanEndCtlBase = new Point(pos, barRect.Y);

                            Point[] triangleEnd = new Point[3];
                            triangleEnd[0] = new Point(upperSpanEndCtlBase.X, upperSpanEndCtlBase.Y);
                            triangleEnd[1] = new Point(upperSpanEndCtlBase.X, (upperSpanEndCtlBase.Y - spanSize - 1));
                            triangleEnd[2] = new Point(upperSpanEndCtlBase.X - spanSize, upperSpanEndCtlBase.Y);

                            // Fill the shape
                            e.Graphics.FillPolygon(upperSpanBrush, triangleEnd);
                            
                            // Calculate Control Region
                            upperSpanEndBase = upperSpanEndCtlBase;
                            GraphicsPath upperSpanEndCtlPath = new GraphicsPath();
                            upperSpanEndCtlPath.AddPolygon(triangleEnd);
                            upperSpanEndRegion = new Region(upperSpanEndCtlPath);
                            upperSpanEndCtlPath.Dispose();

                        }
                    }
				}
                #endregion Draw Span Control Points

                #region Draw Event Indicator

                // Clear event indicator region list
                eventIndicatorRegionList = new List<Rectangle>();

                // The region list is rebuilt every paint, so indicators that are disabled or out
                // of range leave no hit areas.
                if (eventIndicatorEnabled)
                {
                    // Make solid brushes for drawing event indicators
                    if (eventIndicatorIndexList?.Count > 0)
                    { 
                        foreach (int frame in eventIndicatorIndexList)
                        { 
                            // Only positions strictly inside the limits are drawn, and only
                            // horizontally.
                            if (frame < barMaximum && frame > barMinimum && barOrientation == Orientation.Horizontal)
                            {
                                using (SolidBrush evtIndicatorBrush = new SolidBrush(Color.Goldenrod))
                                {
                                    int width = 4;
                                    int margin = 0;
                                    int max_height = ClientRectangle.Height - (margin * 2);
                                    
                                    Pen evtPen = new Pen(evtIndicatorBrush, width);

                                    // Calc position
                                    int pos = ((frame - barMinimum) * ClientRectangle.Width) / (barMaximum - barMinimum);

                                    // Add event indicator region to list
                                    eventIndicatorRegionList.Add(new Rectangle(pos-1, margin-1, width+2,  max_height+2));

                                    // Draw Indicator
                                    e.Graphics.DrawLine(evtPen, new Point(pos, margin), new Point(pos, (ClientRectangle.Height - margin)));
                                }
                            }
                        }
                    }
                }

                #endregion Draw Event Indicator

                Color thumbPathOuterColorPaint = thumbOuterColorPaint;
                Color thumbPathInnerColorPaint = thumbInnerColorPaint;
                // During a drag the thumb colours get alpha 175 out of 255 so the bar shows
                // through.
                if (this.Capture && drawSemitransparentThumb)
                {                    
                    thumbPathOuterColorPaint = Color.FromArgb(175, thumbOuterColorPaint);

                    thumbPathInnerColorPaint = Color.FromArgb(175, thumbInnerColorPaint);
                }
                
                using (LinearGradientBrush thumbBrush = new LinearGradientBrush(thumbHalfRect, thumbPathOuterColorPaint, thumbPathInnerColorPaint, mode))
                {
                    thumbBrush.WrapMode = WrapMode.TileFlipXY;
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    e.Graphics.FillPath(thumbBrush, thumbPath);

                    Color thumbPenColorPaintActual = thumbPenColorPaint;
                    // Hovering or dragging the thumb darkens its outline when mouse effects are
                    // on.
                    if (mouseEffects)
                    {
                        if (thumbCapture || mouseInThumbRegion)
                        {
                            thumbPenColorPaintActual = ControlPaint.Dark(thumbPenColorPaintActual);
                        }
                    }
                    using (Pen thumbPen = new Pen(thumbPenColorPaintActual))
                    { 
                        e.Graphics.DrawPath(thumbPen, thumbPath);
                    }
                }
            }
            catch (Exception x)
            {
                // Errors are only logged; the control keeps its previous cached rectangles and
                // regions.
                Console.WriteLine("DrawBackGround Error in " + this.Name + ":" + x.Message);
            }
        }

        /// <summary>
        /// Changing the secondary value sets the flag so the Value setter commits, e.g.
        /// SetValue(40, 10) while Value is already 40 in DoubleRegion mode still repaints and
        /// raises ValueChanged.
        /// </summary>
        public void SetValue(int primaryValue, int secValue)
        {
            if (secondaryValue != secValue)
            {
                secondaryValue = secValue;
                secondaryFlag = true;
            }
            this.Value = primaryValue;
        }

        /// <summary>
        /// A null delegate returns right-clicks to the built-in menus.
        /// </summary>
        public void SetContextMenuProvider(ShowContextMenuDelegate showContextMenu)
        {
            _showExternContextMenu = showContextMenu;
        }

        #region [ Interaction ]
        /// <summary>
        /// Right-click priority: an external provider when neither lower span nor Specify Value is
        /// enabled, then the thumb menu over the thumb, then event indicators, then the provider,
        /// then the general menu. When indicators are enabled and the click misses all of them, no
        /// menu is shown.
        /// </summary>
        private void ColorSlider_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.MouseEventArgs me = (System.Windows.Forms.MouseEventArgs) e;

            if (me.Button == MouseButtons.Right)
            {    
                if (_lowerSpanEnabled == false && specifyValueEnabled == false && _showExternContextMenu != null)
                { 
                    _showExternContextMenu(this);
                }
                else if (_thumbContextMenu != null && thumbRect.Contains(me.Location))
                {
                    _thumbContextMenu.Show(this, me.Location);
                }
                else if (eventIndicatorEnabled)
                {
                    // Uses the hit rectangles from the last paint; the first match wins and its
                    // index is stored.
                    for (int x = 0; x < eventIndicatorRegionList.Count; x++)
                    {
                        if (eventIndicatorRegionList[x].Contains(me.Location))
                        {
                            this._eventContextMenu.Show(this, me.Location);
                            currentEventIndicatorIndex = x;
                            break;
                        }
                    }
                }
                else if (_showExternContextMenu != null)
                {
                    _showExternContextMenu(this);
                }
                else if(_generalContextMenu != null)
                {
                    _generalContextMenu.Show(this, me.Location);
                }
            }
        }
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged (e);
 
            // Repaint picks the disabled or enabled palette.
            Invalidate();
        }
        /// <summary>
        /// Starts the tooltip cycle with the longer initial delay; the flag stays down until the
        /// first tick.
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
        /// Erases the tooltip and stops the timer only when no hover flag from the last move is
        /// still set; hover lightening ends either way.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            mouseInRegion = false;

            if (mouseInThumbRegion == false && 
                mouseInLowerSpanStart == false && 
                mouseInLowerSpanEnd == false && 
                mouseInUpperSpanStart == false && 
                mouseInUpperSpanEnd == false)
            {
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
                toolTipTimer.Enabled = false;
                _showToolTip = false;
            }

            Invalidate();
        }

        /// <summary>
        /// Shared by the Value setter and OnMouseDown so a press and a programmatic value change do
        /// not interleave.
        /// </summary>
        private object _lockObj = new object();

        /// <summary>
        /// A left press grabs, in order, the lower start, lower end, upper start or upper end
        /// handle, and otherwise the thumb, so clicking anywhere on the bar jumps the value there.
        /// It then captures the mouse, reports ThumbTrack with the old value and runs the move
        /// logic at once.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            lock (_lockObj)
            {
                base.OnMouseDown(e);
                if (e.Button == MouseButtons.Left && this.Enabled == true)
                {
                    if (lowerSpanStartRegion != null && lowerSpanStartRegion.IsVisible(e.Location))
                    {
                        // Capture left control point
                        spanDragOffset = lowerSpanStartBase.X - e.X;
                        lowerSpanStartDrag = true;
                        this.Cursor = Cursors.SizeWE;
                    }
                    else
                        if (lowerSpanEndRegion != null && lowerSpanEndRegion.IsVisible(e.Location))
                    {
                        // Capture right control point
                        spanDragOffset = lowerSpanEndBase.X - e.X;
                        lowerSpanEndDrag = true;
                        this.Cursor = Cursors.SizeWE;
                    }
                    else
                        if (upperSpanStartRegion != null && upperSpanStartRegion.IsVisible(e.Location))
                    {
                        // Capture left upper control point
                        spanDragOffset = upperSpanStartBase.X - e.X;
                        upperSpanStartDrag = true;
                        this.Cursor = Cursors.SizeWE;
                    }
                    else 
                        if (upperSpanEndRegion != null && upperSpanEndRegion.IsVisible(e.Location))
                    {
                            // Capture right upper control point
                            spanDragOffset = upperSpanEndBase.X - e.X;
                            upperSpanEndDrag = true;
                            this.Cursor = Cursors.SizeWE;
                    }
                    else
                    {
                        // Set thumb capture
                        thumbCapture = true;
                    }

                    // Capture keeps move and up events coming while the pointer is outside the
                    // control, and switches on the translucent thumb drawing.
                    this.Capture = true; 
               
                    if (Scroll != null)
                    {
                        Scroll(this, new ScrollEventArgs(ScrollEventType.ThumbTrack, sliderValue));
                    }
                    
                    // fromMouseDown lets the move logic raise InitialValueChanged for the press.
                    HandleOnMouseMove(e,true);
               }
            }
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            HandleOnMouseMove(e,false);
        }

        /// <summary>
        /// Refreshes hover flags, moves a dragged span handle or the thumb, rebuilds the tooltip
        /// when its gate is up, and invalidates. base.OnMouseMove runs here, so MouseMove listeners
        /// also hear a press.
        /// </summary>
        private void HandleOnMouseMove(System.Windows.Forms.MouseEventArgs e, bool fromMouseDown)
        {

            base.OnMouseMove(e);
            Point clickLocation = e.Location;

            mouseInThumbRegion = IsPointInRect(e.Location, thumbRect);
            mouseInLowerSpanStart = (lowerSpanStartRegion != null && lowerSpanStartRegion.IsVisible(clickLocation));
            mouseInLowerSpanEnd = (lowerSpanEndRegion != null && lowerSpanEndRegion.IsVisible(clickLocation));
            mouseInUpperSpanStart = (upperSpanStartRegion != null && upperSpanStartRegion.IsVisible(clickLocation));
            mouseInUpperSpanEnd = (upperSpanEndRegion != null && upperSpanEndRegion.IsVisible(clickLocation));

            if (lowerSpanStartDrag)
            {
                // Example: bar at x 1, 198 wide, range 0..100, pointer at 100 with offset -3: (97
                // - 1) / 198 * 100 = 48.48, truncated to 48. The start is held at least Minimum
                // and below the end; LowerSpanChanged waits for mouse up.
                int pos = clickLocation.X + spanDragOffset;
                int val = (int)(((double)(pos - barRect.X) / (double)barRect.Width) * (double)(barMaximum - barMinimum));
                if(val < Minimum)
                {
                    val = Minimum;
                }
                if(val >= lowerSpanEnd)
                {
                    val = lowerSpanEnd - 1;
                }

                if (val != lowerSpanStart)
                {
                    lowerSpanStart = val;
                }
                Invalidate();
            }
            if (lowerSpanEndDrag)
            {
                int pos = clickLocation.X + spanDragOffset;
                int val = (int)(((double)(pos - barRect.X) / (double)barRect.Width) * (double)(barMaximum - barMinimum));
                // The end is held above the start, then at most Maximum.
                if (val <= lowerSpanStart)
                {
                    val = lowerSpanStart + 1;
                }
                if (val > Maximum)
                {
                    val = Maximum;
                }

                if (val != lowerSpanEnd)
                {
                    lowerSpanEnd = val;
                }
                Invalidate();
            }         
            if (upperSpanStartDrag)
            {
                int pos = clickLocation.X + spanDragOffset;
                // Same mapping as the lower start, kept below the upper end; the fields change
                // directly, so the Reamplify baseline does not move.
                int val = (int)(((double)(pos - barRect.X) / (double)barRect.Width) * (double)(barMaximum - barMinimum));
                if(val < Minimum)
                {
                    val =Minimum;
                }
                if(val >= upperSpanEnd)
                {
                    val = upperSpanEnd - 1;
                }
                if (val != upperSpanStart)
                {
                    upperSpanStart = val;
                }
                Invalidate();
            }
            if (upperSpanEndDrag)
            {
                int pos = clickLocation.X + spanDragOffset;
                // The upper end is held above the upper start, then at most Maximum.
                int val = (int)(((double)(pos - barRect.X) / (double)barRect.Width) * (double)(barMaximum - barMinimum));
                if (val <= upperSpanStart)
                {
                    val = upperSpanStart + 1;
                }
                if (val > Maximum)
                {
                    val = Maximum;
                }

                if (val != upperSpanEnd)
                {
                    upperSpanEnd = val;
                }
                Invalidate();
            }

            // Maps the pointer to a value across the thumb's travel, e.g. width 200, thumb 15:
            // half 7, ratio 100 / 186, x 100 becomes (100 - 7) * 100 / 186 = 50. Vertical layout
            // inverts so the top is the maximum.
            if (thumbCapture & (e.Button == MouseButtons.Left))
            {
                ScrollEventType set = ScrollEventType.ThumbPosition;
                int orientationPos = (barOrientation == Orientation.Horizontal) ? clickLocation.X : clickLocation.Y;
                int thumbHalf = thumbSize >> 1;

                orientationPos -= thumbHalf;    // nearest scaling
                float ratio;
                if (barOrientation == Orientation.Horizontal)
                {
                    ratio = (float)(barMaximum - barMinimum) / (float)((ClientSize.Width - (2 * (thumbHalf))));
                    sliderValue = (int)(orientationPos * ratio + barMinimum);
                }
                else
                {
                    ratio = (float)(barMaximum - barMinimum) / (float)((ClientSize.Height - (2 * (thumbHalf))));
                    sliderValue = (int)(barMaximum - orientationPos * ratio);
                }

                // Values at or past the limits are clamped and reported as First or Last instead
                // of ThumbPosition.
                if (sliderValue <= barMinimum)
                {
                    sliderValue = barMinimum;
                    set = ScrollEventType.First;
                }
                else if (sliderValue >= barMaximum)     //if not added, this can result in extra events being fired
                {
                    sliderValue = barMaximum;
                    set = ScrollEventType.Last;
                }

                if (Scroll != null)
                {
                    Scroll(this, new ScrollEventArgs(set, sliderValue));
                }

                // The value is written directly rather than through Value, so ValueChanged is
                // raised here on every move unless OnlyAnnounceMouseUp is set. InitialValueChanged
                // is checked inside this test and is raised only while ValueChanged also has a
                // subscriber.
                if (ValueChanged != null)
                {
                    if (!_onlyAnnounceMouseUp)
                    {
                        ValueChanged(this, new EventArgs());
                    }
                    else if (_onlyAnnounceMouseUp && fromMouseDown)
                    {
                        if (InitialValueChanged != null)
                        {
                            InitialValueChanged(this, new EventArgs());
                        }
                    }
                }
            }

            // Tooltip work happens only after a timer tick has raised the gate, which limits how
            // often the text is rebuilt.
            if (_tooltipEnabled && _showToolTip)
            {
                bool inScale;
                if (barOrientation == Orientation.Horizontal)
                    inScale = (e.Location.X >= barRect.Left && e.Location.X <= barRect.Right);
                else
                    inScale = (e.Location.Y >= barRect.Top && e.Location.Y <= barRect.Bottom);

                bool lsActive = mouseInLowerSpanStart || lowerSpanStartDrag;
                bool leActive = mouseInLowerSpanEnd || lowerSpanEndDrag;
                bool asActive = mouseInUpperSpanStart || upperSpanStartDrag;
                bool aeActive = mouseInUpperSpanEnd || upperSpanEndDrag;
                bool tActive = mouseInThumbRegion || thumbCapture;
                // The thumb gets a tooltip only when an external text source exists; span handles
                // always get one.
                if (inScale && (lsActive || leActive || asActive || aeActive || (tActive && (_externToolTipTextSource != null))))
                {
                    int pos = (barOrientation == Orientation.Horizontal) ? e.X : e.Y;
                    int thumbHalf = thumbSize >> 1;
                    pos -= thumbHalf;    // nearest scaling

                    int toolTipVal = 0;
                    float ratio;
                    if (barOrientation == Orientation.Horizontal)
                    {
                        ratio = (float)(barMaximum - barMinimum) / (float)((ClientSize.Width - (2 * (thumbHalf))));
                        toolTipVal = (int)(pos * ratio + barMinimum);
                    }
                    else
                    {
                        ratio = (float)(barMaximum - barMinimum) / (float)((ClientSize.Height - (2 * (thumbHalf))));
                        toolTipVal = (int)(barMaximum - pos * ratio);
                    }
                    if (toolTipVal < barMinimum)
                        toolTipVal = barMinimum;
                    else if (toolTipVal > barMaximum)
                        toolTipVal = barMaximum;

                    lock (_tooltip)
                    {
                        // The previous tooltip box is invalidated so it is erased before the new
                        // text is drawn.
                        if (!_tooltip.Rect.IsEmpty)
                        {
                            Invalidate(_tooltip.Rect);
                        }

                        if (lsActive || leActive)
                        {
                            // Equal texts give the duration, e.g. start 50, end 300 at 25 fps is
                            // 10 sec; "G3" keeps three significant digits, so 12.345 reads 12.3.
                            if (_lowerSpanStartTipText == _lowerSpanEndTipText)
                            {
                                double exportDuration = (lowerSpanEnd - lowerSpanStart) / _tooltipFramesPerSec;
                                _tooltip.Text = _lowerSpanStartTipText + " " + (exportDuration).ToString("G3") + " sec";
                            }
                            else
                            {
                                if (lsActive)
                                {
                                    _tooltip.Text = _lowerSpanStartTipText + " " + (lowerSpanStart / _tooltipFramesPerSec).ToString("G3") + " sec";
                                }
                                else
                                {
                                    _tooltip.Text = _lowerSpanEndTipText + " " + (lowerSpanEnd / _tooltipFramesPerSec).ToString("G3") + " sec";
                                }
                            }

                            if (_lowerSpanDeltaTipTextCallback != null)
                            {
                                _tooltip.Text += _lowerSpanDeltaTipTextCallback(lowerSpanStart, lowerSpanEnd);
                            }
                            // Anchored at the bar bottom, where the lower handles sit.
                            _tooltip.Cursor = new Point(e.Location.X, barRect.Bottom);
                        }
                        else if (asActive || aeActive)
                        {
                            if (_upperSpanStartTipText == _upperSpanEndTipText)
                            {
                                double ampDuration = (upperSpanEnd - upperSpanStart) / _tooltipFramesPerSec;
                                _tooltip.Text = _upperSpanStartTipText + " " + (ampDuration).ToString("G3") + " sec";
                            }
                            else
                            {
                                if (asActive)
                                {
                                    _tooltip.Text = _upperSpanStartTipText + " " + (upperSpanStart / _tooltipFramesPerSec).ToString("G3") + " sec";
                                }
                                else
                                {
                                    _tooltip.Text = _upperSpanEndTipText + " " + (upperSpanEnd / _tooltipFramesPerSec).ToString("G3") + " sec";
                                }
                            }

                            // Anchored at the bar top, where the upper handles sit.
                            _tooltip.Cursor = new Point(e.Location.X, barRect.Top);
                        }
                        else if (tActive)
                        {
                            if (_externToolTipTextSource != null)
                            {
                                _tooltip.Text = _externToolTipTextSource();
                                if (barOrientation == Orientation.Horizontal)
                                    _tooltip.Cursor = new Point(e.Location.X, (barRect.Top + barRect.Bottom) / 2);
                                else
                                    _tooltip.Cursor = new Point((barRect.Left + barRect.Right) / 2, e.Location.Y);
                                // Clearing Rect makes OnPaint measure and place the new text
                                // again.
                                _tooltip.Rect = Rectangle.Empty;
                            }
                        }
                    }

                    // The text and screen position go straight to the external target, and the
                    // timer is stopped here because that target does the display.
                    if (_externToolTipTarget != null)
                    {
                        // Get out early for external updates
                        lock (_tooltip)
                        {
                            _externToolTipTarget(this, _tooltip.Text, PointToScreen(_tooltip.Cursor));
                            toolTipTimer.Enabled = false;
                        }
                    }
                    else
                    {
                        // Let the tooltip timer routine handle internal updates
                        toolTipTimer.Enabled = true;
                    }
                }
                else
                {
                    // Outside the bar or away from every handle, the tooltip is erased and an
                    // external target gets null text with an empty point as the hide signal.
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
                    
                    if (_externToolTipTarget != null)
                    {
                        _externToolTipTarget(this, null, System.Drawing.Point.Empty);
                    }
                }
            }

            Invalidate();
        }

        /// <summary>
        /// Ends span drags with a single change event each and refreshes their menu items, releases
        /// capture and cursor, recomputes hover flags, and finishes a thumb drag with EndScroll and
        /// ValueChanged, raised whether or not OnlyAnnounceMouseUp is set.
        /// </summary>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Handle Export Control Points
            if (lowerSpanStartDrag || lowerSpanEndDrag)
            {
                lowerSpanStartDrag = false;
                lowerSpanEndDrag = false;

                UpdateLowerSpanContextMenus();
                if (LowerSpanChanged != null)
                {
                    LowerSpanChanged(this, lowerSpanStart, lowerSpanEnd);
                }
            }

            // Handle Alpha Control Points
            if (upperSpanStartDrag || upperSpanEndDrag)
            {
                upperSpanStartDrag = false;
                upperSpanEndDrag = false;

                UpdateUpperSpanContextMenus();
                if (UpperSpanChanged != null)
                {
                    UpperSpanChanged(this, upperSpanStart, upperSpanEnd);
                }
            }

            this.Capture = false;
            this.Cursor = Cursors.Default;
                
            mouseInThumbRegion = IsPointInRect(e.Location, thumbRect);
            mouseInLowerSpanStart = (lowerSpanStartRegion != null && lowerSpanStartRegion.IsVisible(e.Location));
            mouseInLowerSpanEnd = (lowerSpanEndRegion != null && lowerSpanEndRegion.IsVisible(e.Location));
            mouseInUpperSpanStart = (upperSpanStartRegion != null && upperSpanStartRegion.IsVisible(e.Location));
            mouseInUpperSpanEnd = (upperSpanEndRegion != null && upperSpanEndRegion.IsVisible(e.Location));

            if (thumbCapture == true)
            {
                thumbCapture = false;

                if (Scroll != null)
                {
                    Scroll(this, new ScrollEventArgs(ScrollEventType.EndScroll, sliderValue));
                }
                if (ValueChanged != null)
                {
                    ValueChanged(this, new EventArgs());
                }
            }
            Invalidate();
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // One notch (Delta 120) on range 100 with 10 partitions moves 10 units; Delta is
            // divided by 120 first, so a partial delta such as 60 moves nothing.
            int wheelValue = (e.Delta / 120) * (barMaximum - barMinimum) / mouseWheelBarPartitions;
            SetProperValue(Value + wheelValue);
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
        /// Arrow and page keys step the value and report the matching Scroll type; Home and End
        /// jump to the limits. First or Last is reported again whenever the value ends on a limit.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            switch (e.KeyCode)
            {
                case Keys.Left:     
                case Keys.Down:
                    SetProperValue(Value - (int)smallChange);
                    if (Scroll != null) Scroll(this, new ScrollEventArgs(ScrollEventType.SmallDecrement, Value));
                    break;
                case Keys.Up:       
                case Keys.Right:
                    SetProperValue(Value + (int)smallChange);
                    if (Scroll != null) Scroll(this, new ScrollEventArgs(ScrollEventType.SmallIncrement, Value));
                    break;
                case Keys.Home:
                    Value = barMinimum;
                    break;
                case Keys.End:
                    Value = barMaximum;
                    break;
                case Keys.PageDown:   
                    SetProperValue(Value - (int)largeChange);
                    if (Scroll != null) Scroll(this, new ScrollEventArgs(ScrollEventType.LargeDecrement, Value));
                    break;
                case Keys.PageUp:   
                    SetProperValue(Value + (int)largeChange);
                    if (Scroll != null) Scroll(this, new ScrollEventArgs(ScrollEventType.LargeIncrement, Value));
                    break;
            }

            if (Scroll != null && Value == barMinimum)
                Scroll(this, new ScrollEventArgs(ScrollEventType.First, Value));
            if (Scroll != null && Value == barMaximum)
                Scroll(this, new ScrollEventArgs(ScrollEventType.Last, Value));

            // A synthetic move at the current pointer position refreshes hover flags and the
            // tooltip after a key change.
            Point cursor = PointToClient(System.Windows.Forms.Cursor.Position);
            OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, cursor.X, cursor.Y, 0));
        }
        /// <summary>
        /// Arrow, Home, End and page keys are taken over so the form does not treat them as focus
        /// navigation; Tab, keys pressed with Shift held and all other keys go to the base
        /// handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // handle TAB key and SHIFT modified keys as dialog keys
            Keys code = keyData & Keys.KeyCode;
            bool navKey = code == Keys.Left || code == Keys.Right || code == Keys.Up || code == Keys.Down ||
                          code == Keys.Home || code == Keys.End || code == Keys.PageUp || code == Keys.PageDown;
            if (keyData == Keys.Tab || Control.ModifierKeys == Keys.Shift || !navKey)
            {
                return base.ProcessDialogKey(keyData);
            }
            OnKeyDown(new KeyEventArgs(keyData));
            return true;
        }
        /// <summary>
        /// Clamps before assigning, though the Value setter clamps as well.
        /// </summary>
        private void SetProperValue(int val)
        {
            if (val < barMinimum)
                Value = barMinimum;
            else if (val > barMaximum)
                Value = barMaximum;
            else
                Value = val;
        }
        /// <summary>
        /// Strict comparisons, so a point on any edge of the rectangle is outside, unlike
        /// Rectangle.Contains.
        /// </summary>
        private static bool IsPointInRect(Point pt, Rectangle rect)
        {
            if (pt.X > rect.Left && pt.X < rect.Right && pt.Y > rect.Top && pt.Y < rect.Bottom)
                return true;
            return false;
        }
        #endregion [ Interaction ]

        #region Handle extra context menus and events
        /// <summary>
        /// Assigns the bounds without clamping or ordering and always raises LowerSpanChanged; the
        /// reset items it updates exist only after the lower span has been enabled.
        /// </summary>
        public void SetLowerSpan(int startFrame, int endFrame)
        {
            lowerSpanStart = startFrame;
            lowerSpanEnd = endFrame;
            UpdateLowerSpanContextMenus();
            if (LowerSpanChanged != null)
            {
                LowerSpanChanged(this, lowerSpanStart, lowerSpanEnd);
            }
            Invalidate();
        }

        /// <summary>
        /// Resets the lower span to the full range.
        /// </summary>
        private void OnResetLowerSpan(object sender, EventArgs e)
        {
            lowerSpanStart = this.Minimum;
            lowerSpanEnd = this.Maximum;
            UpdateLowerSpanContextMenus();
            if (LowerSpanChanged != null)
            {
                LowerSpanChanged(this, lowerSpanStart, lowerSpanEnd);
            }
            Invalidate();
        }

        /// <summary>
        /// Thumb menu handler; the end becomes the current value, and a value before the start is
        /// rejected with a message box (equal is accepted).
        /// </summary>
        private void SetLowerSpanEnd(object sender, EventArgs e)
        {
            if (sliderValue < lowerSpanStart)
            {
                MessageBox.Show("Span end value must be after start.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            lowerSpanEnd = sliderValue;
            UpdateLowerSpanContextMenus();
            if (LowerSpanChanged != null)
            {
                LowerSpanChanged(this, lowerSpanStart, lowerSpanEnd);
            }
            Invalidate();
        }

        /// <summary>
        /// The full-span test compares the start with 0 and the end with Maximum; Reset is disabled
        /// only in that case.
        /// </summary>
        private void UpdateLowerSpanContextMenus()
        {
            if (lowerSpanStart == 0 && lowerSpanEnd == barMaximum)
            {
                _resetLowerSpan_thumb.Enabled = false;
                _resetLowerSpan_general.Enabled = false;
            }
            else
            {
                _resetLowerSpan_thumb.Enabled = true;
                _resetLowerSpan_general.Enabled = true;
            }
        }

        /// <summary>
        /// Thumb menu handler; rejects a value past the end, then applies the same Reset rule as
        /// UpdateLowerSpanContextMenus.
        /// </summary>
        private void SetLowerSpanStart(object sender, EventArgs e)
        {
            if (sliderValue > lowerSpanEnd)
            {
                MessageBox.Show("Span start must be before end.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            lowerSpanStart = sliderValue;
            if (lowerSpanStart == 0 && lowerSpanEnd == barMaximum)
            {
                _resetLowerSpan_thumb.Enabled = false;
                _resetLowerSpan_general.Enabled = false;
            }
            else
            {
                _resetLowerSpan_thumb.Enabled = true;
                _resetLowerSpan_general.Enabled = true;
            }
            if (LowerSpanChanged != null)
            {
                LowerSpanChanged(this, lowerSpanStart, lowerSpanEnd);
            }
            Invalidate();
        }

        /// <summary>
        /// Applies and reports only real changes; the baseline is not moved, so any difference from
        /// it enables Reamplify.
        /// </summary>
        public void SetUpperSpan(int startFrame, int endFrame)
		{
            if (upperSpanStart != startFrame || upperSpanEnd != endFrame)
            {
                upperSpanStart = startFrame;
                upperSpanEnd =  endFrame;

                UpdateUpperSpanContextMenus();

                Invalidate();
                
                if (UpperSpanChanged != null)
                {
                    UpperSpanChanged(this, upperSpanStart, upperSpanEnd);
                }
            }
		}

        /// <summary>
        /// Restores the full range; Reamplify follows FullAmplifyNeeded, and Reset is disabled
        /// since there is nothing left to reset.
        /// </summary>
        private void OnResetUpperSpan(object sender, EventArgs e)
        {
            upperSpanStart = this.Minimum;
            upperSpanEnd = this.Maximum;
            _upperSpan_thumb.Enabled = _fullAmpNeeded;
            _upperSpan_general.Enabled = _fullAmpNeeded;
            _resetUpperSpan_thumb.Enabled = false;
            _resetUpperSpan_general.Enabled = false;
            Invalidate();
            if (UpperSpanChanged != null)
            {
                UpperSpanChanged(this, upperSpanStart, upperSpanEnd);
            }
        }

        /// <summary>
        /// Thumb menu handler; the end becomes the current value unless that lies before the start,
        /// and only a real change repaints and raises UpperSpanChanged.
        /// </summary>
        private void SetUpperSpanEnd(object sender, EventArgs e)
        {
            if (sliderValue < upperSpanStart)
            {
                MessageBox.Show("Span end must be after start.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            if (upperSpanEnd != sliderValue)
            {
                upperSpanEnd = sliderValue;

                UpdateUpperSpanContextMenus();

                Invalidate();
                if (UpperSpanChanged != null)
                {
                    UpperSpanChanged(this, upperSpanStart, upperSpanEnd);
                }
            }
        }

        /// <summary>
        /// Thumb menu handler; the start becomes the current value unless that lies past the end.
        /// </summary>
        private void SetUpperSpanStart(object sender, EventArgs e)
        {
            if (sliderValue > upperSpanEnd)
            {
                MessageBox.Show("Span start must be before end.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if (upperSpanStart != sliderValue)
            {
                upperSpanStart = sliderValue;
                UpdateUpperSpanContextMenus();
                Invalidate();
                if (UpperSpanChanged != null)
                {
                    UpperSpanChanged(this, upperSpanStart, upperSpanEnd);
                }
            }
        }

        /// <summary>
        /// Reset is enabled unless the span is exactly 0..Maximum; Reamplify is enabled only while
        /// the span differs from the baseline set by the span properties.
        /// </summary>
        private void UpdateUpperSpanContextMenus()
        {
            if (upperSpanStart == 0 && upperSpanEnd == barMaximum)
            {
                _resetUpperSpan_thumb.Enabled = false;
                _resetUpperSpan_general.Enabled = false;
            }
            else
            {
                _resetUpperSpan_thumb.Enabled = true;
                _resetUpperSpan_general.Enabled = true;
            }

            if (currentUpperSpanStart == upperSpanStart && currentUpperSpanEnd == upperSpanEnd)
            {
                _upperSpan_thumb.Enabled = false;
                _upperSpan_general.Enabled = false;
            }
            else
            {
                _upperSpan_thumb.Enabled = true;
                _upperSpan_general.Enabled = true;
            }
        }

        /// <summary>
        /// The baseline does not move here, so the Reamplify items stay enabled afterwards unless
        /// the handler assigns UpperSpanStart/UpperSpanEnd, which moves the baseline to the new
        /// span.
        /// </summary>
        private void OnReamplifyRecording(object sender, EventArgs e)
        {
            if (ReamplifyRequest != null)
            {
                ReamplifyRequest(this, upperSpanStart, upperSpanEnd);
            }
            UpdateUpperSpanContextMenus();
        }

        /// <summary>
        /// Refills both menus from scratch. Thumb menu: upper Set Start, Set End, Reset and
        /// optional Reamplify; a separator; lower Set Start, Set End and Reset; then Specify Value.
        /// The general menu holds only the reset, Reamplify and Specify Value items. The Set items
        /// are new each time, while the others are reused so their Enabled state survives a
        /// rebuild.
        /// </summary>
        private void BuildContextMenus()
        {
            if (_upperSpanEnabled == false && _lowerSpanEnabled == false && specifyValueEnabled == false)
                return;
            
            _thumbContextMenu.MenuItems.Clear();
            // Recomputed so a caption changed through SetLowerSpanSliderText reaches the existing
            // reset items.
            string itemText = "Reset " + _lowerSpanSliderText + " Span";
            if (_upperSpanEnabled)
            {
                MenuItem item1 = new MenuItem("Set " + _upperSpanSliderText + " Start", SetUpperSpanStart);
                this._thumbContextMenu.MenuItems.Add(item1);
                MenuItem item2 = new MenuItem("Set " + _upperSpanSliderText + " End", new EventHandler(SetUpperSpanEnd));
                this._thumbContextMenu.MenuItems.Add(item2);
                this._thumbContextMenu.MenuItems.Add(_resetUpperSpan_thumb);
                if (_reamplifyAllowed)
                {
                    this._thumbContextMenu.MenuItems.Add(_upperSpan_thumb);
                }
            }

            if (_lowerSpanEnabled && _upperSpanEnabled)
            {
                MenuItem item3 = new MenuItem("-");
                this._thumbContextMenu.MenuItems.Add(item3);
            }

            if (_lowerSpanEnabled)
            {
                MenuItem item4 = new MenuItem("Set " + _lowerSpanSliderText + " Start", new EventHandler(SetLowerSpanStart));
                this._thumbContextMenu.MenuItems.Add(item4);
                MenuItem item5 = new MenuItem("Set " + _lowerSpanSliderText + " End", new EventHandler(SetLowerSpanEnd));
                this._thumbContextMenu.MenuItems.Add(item5);

                _resetLowerSpan_thumb.Text = itemText;
                this._thumbContextMenu.MenuItems.Add(_resetLowerSpan_thumb); 
            }

            if (specifyValueEnabled)
            {
                _thumbContextMenu.MenuItems.Add(_setValue_thumb);
            }
            
            _generalContextMenu.MenuItems.Clear();
            if (_upperSpanEnabled)
            {
                this._generalContextMenu.MenuItems.Add(this._resetUpperSpan_general);
                if (_reamplifyAllowed)
                {
                    this._generalContextMenu.MenuItems.Add(this._upperSpan_general);
                }
            }

            if (_lowerSpanEnabled && _upperSpanEnabled)
            {
                MenuItem item3 = new MenuItem("-");
                this._generalContextMenu.MenuItems.Add(item3);
            }

            if (_lowerSpanEnabled)
            {
                _resetLowerSpan_general.Text = itemText;
                _generalContextMenu.MenuItems.Add(_resetLowerSpan_general); 
            }

            if (specifyValueEnabled)
            {
                _generalContextMenu.MenuItems.Add(_setValue_general);
            }
        }
        #endregion Handle extra context menus and events

        #region Colormod File
        /// <summary>
        /// Control.Refresh already invalidates and repaints; the extra Invalidate queues one more
        /// paint.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            Invalidate();
        }
        #endregion

        /// <summary>
        /// Turns the tooltip on with frames per second as the frame-to-seconds divisor, an optional
        /// text source for the thumb, and an optional external display target; omitting a delegate
        /// clears any earlier one.
        /// </summary>
        public void EnableBarTooltip(double val, ToolTipTextSourceDelegate extToolTipText = null, ToolTipUpdateDelegate extToolTipTarget = null)
        {
            _tooltipEnabled = true;
            _tooltipFramesPerSec = val;
            _externToolTipTextSource = extToolTipText;
            _externToolTipTarget = extToolTipTarget;
        }

        /// <summary>
        /// Only clears the flag; a box already drawn stays until the next repaint of its area.
        /// </summary>
        public void DisableBarTooltip()
        {
            _tooltipEnabled = false;
        }

        /// <summary>
        /// The first tick comes after the 200 ms entry delay, later ticks after 10 ms; each tick
        /// disables the timer and raises the gate once.
        /// </summary>
        private void toolTipTimer_Tick(object sender, EventArgs e)
        {
            toolTipTimer.Enabled = false;
            if (toolTipTimer.Interval != TOOLTIP_UPDATE)
                toolTipTimer.Interval = TOOLTIP_UPDATE; // Here after first event

            if (_tooltipEnabled)
                _showToolTip = true;
        }

        /// <summary>
        /// TimeSpan.MinValue removes the indicator; otherwise one indicator marks the trigger
        /// frame. For one acquisition type the frame is the recording's pre-trigger image count,
        /// otherwise it is framerate times seconds rounded, e.g. 1000 fps and 0.25 s give frame
        /// 250.
        /// </summary>
        public void SetTriggerEventIndicator(TimeSpan startToTrigger, RecordingProperties recProps, EventInfoRequestDelegate eird)
        {
            if (startToTrigger == TimeSpan.MinValue)
            {
                // Disable trigger indicator
                SetEventIndicatorEnabled(false, null);
                return;
            }

            // Enable trigger indicator
            SetEventIndicatorEnabled(true, eird);

            // Calulate trigger frame
            int preCnt = (recProps.AcquisitionType == enAcquisitionType.Phantom7_45x32_TN_SDK) ? (int)recProps.PreTriggerImages : (int)Math.Round(recProps.Framerate * startToTrigger.TotalSeconds);

            // Set index
            EventIndicatorIndexList = new List<int> { preCnt };
        }

        protected override void Dispose(bool disposing)
        {
            // The component container owns the tooltip timer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the reference label (its text only sizes it), the tooltip timer with its Tick
        /// handler, and a default size of 200x30.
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
            // ColorSlider
            // 
            this.Size = new System.Drawing.Size(200, 30);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Shared tooltip state: Cursor is the anchor point in client coordinates, Text the
        /// content, and Rect the last drawn box, used to erase it.
        /// </summary>
        protected class BarToolTip
        {
            public Point Cursor;
            public int FrameNo;
            public double Value;
            public string Text;
            public Rectangle Rect;

            public BarToolTip()
            {
            }
        }
    }
}
