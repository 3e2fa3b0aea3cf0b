/*
 * Tool window that lets a user zoom and pan the X or Y axis of whichever plot the plot manager
 * reports as active, or step that plot's cursor or reference cursor, by buttons or by pinch
 * gestures. The constructor builds thirteen RepeatButtons from image resources, and the four radio
 * buttons pick which subset is shown; rbMode_CheckedChanged centres that subset over the group box
 * and then calls UpdateControls. UpdateControls enables each button from the active plot's axis
 * limits and cursor state, while ProcessClick turns a button's Name into an axis or cursor call.
 * Plot events re-run UpdateControls unless _cmdActive shows the change came from ProcessClick,
 * which refreshes once itself when the command is done.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alteridem.WinTouch;       // Required for using GestureListener

namespace QUAVIREX.Shared.Controls
{
    //  Contains a plot popup with controls for manipulating zoom/pan
    //  the plot it is attached to.
    public partial class PlotTouchPopup : Form
    {
        /// <summary>
        /// Created in code by CreateRepeatButton rather than by the designer; the X pan buttons
        /// reuse the right and left arrow images and the Y pan buttons the up and down ones.
        /// </summary>
        private RepeatButton btnZoomInX;            
        private RepeatButton btnZoomOutX;
        private RepeatButton btnPanUpX;
        private RepeatButton btnPanDownX;
        private RepeatButton btnZoomInY;
        private RepeatButton btnZoomOutY;
        private RepeatButton btnPanUpY;
        private RepeatButton btnPanDownY;
        private RepeatButton btnResetZoomPan;
        private RepeatButton btnRight;
        private RepeatButton btnLeft;
        private RepeatButton btnMicroRight;
        private RepeatButton btnMicroLeft;
        /// <summary>
        /// Every created button in left-to-right placement order; rbMode_CheckedChanged walks this
        /// list to find the visible ones, so a new button has to be added here in the position it
        /// should take.
        /// </summary>
        private List<Button> _btnList;
        /// <summary>
        /// Rebuilt from _btnList on each layout pass and holds only the buttons of the current
        /// mode.
        /// </summary>
        private List<Button> _visibleBtnList;

        /// <summary>
        /// Same 48 by 48 size as the designer's btnTemplate, and the width used in the centring
        /// sum.
        /// </summary>
        readonly private Size BUTTON_SIZE = new Size(48, 48);
        /// <summary>
        /// Horizontal gap in pixels between neighbouring buttons.
        /// </summary>
        readonly private int BUTTON_SEP = 42;
        /// <summary>
        /// Copied from btnTemplate's Y so every created button sits on the row where the template
        /// was placed.
        /// </summary>
        private int _btnLocY;
        private IPlotManager _pltMgr;
        private Form _owner;
        private string _baseTitle;      //  base plot title manager after the ':'
        /// <summary>
        /// Replaced whenever the active plot changes; only its Zoom event is handled.
        /// </summary>
        private GestureListener _gestureListener;
        /// <summary>
        /// Changed only in _pltMgr_ActivePlotChanged, which moves the plot event subscriptions
        /// along with it.
        /// </summary>
        private QuavirexPlotXY _activePlot;  //  tracks the active plot we are attached to

        //  assoc with plotmanager for getting notified of 
        //      plot active changed
        //  assoc with active plot for:
        //      cursor movement
        //      ref cursor movement
        //      xaxis changes
        //      yaxis changes
        
        private bool _inUpdate;     //  Blocks recursion because of updates changing active cursor events
        /// <summary>
        /// Set for the length of one ProcessClick so the plot's own change events skip
        /// UpdateControls until the command has finished.
        /// </summary>
        private bool _cmdActive;    //  false: vcr command to change active cursor is not active, true: it is
        
        //  Zoom limiter used to reduce zoom in/out sensitivity
        private int _zoomThresh = 10;
        /// <summary>
        /// With _zoomThresh at 10, a pinch that keeps growing zooms on its 1st event, counts up
        /// through events 2 to 10, resets without zooming on the 11th and zooms again on the 12th,
        /// giving one zoom per 11 events; zoom in and zoom out share this counter.
        /// </summary>
        private int _zoomLimiter;                      //  This var gets incremented until it hits _zoomThresh then it zooms and resets to 0 - reduces zoom in/out sensitivity

        /// <param name="owner">The form that is being displayed on.  This provides the behavior
        ///     we are looking for in that we have minimized behavior and ownership of other windows</param>
        public PlotTouchPopup(Form owner, IPlotManager plotManager)
        {
            InitializeComponent();

            _pltMgr = plotManager;
            _owner = owner;
            // The form passed in is the owner until an active plot with a parent form takes over.
            this.Owner = _owner;

            // From here on the popup follows the plot manager: each active plot change rebinds it
            // and may show or hide it.
            _pltMgr.ActivePlotChanged += new ActivePlotChangedDelegate(_pltMgr_ActivePlotChanged);

            _baseTitle = this.Text;

            // btnTemplate is only a layout sample: its font and Y position are copied, then it is
            // removed from the form so it never shows.
            Font standardFont = btnTemplate.Font;
            _btnLocY = btnTemplate.Location.Y;
            this.Controls.Remove(btnTemplate);

            // Each name given here is matched verbatim by the switch in ProcessClick, so renaming
            // a button breaks its action.
            btnZoomInX = CreateRepeatButton("btnZoomInX", 
                Properties.Resources.plotZoomIn, Properties.Resources.plotZoomInDisabled, standardFont);

            btnZoomOutX = CreateRepeatButton("btnZoomOutX", 
                Properties.Resources.plotZoomOut, Properties.Resources.plotZoomOutDisabled, standardFont);

            btnPanUpX = CreateRepeatButton("btnPanUpX", 
                Properties.Resources.plotRight, Properties.Resources.plotRightDisabled, standardFont);

            btnPanDownX = CreateRepeatButton("btnPanDownX", 
                Properties.Resources.plotLeft, Properties.Resources.plotLeftDisabled, standardFont);

            btnZoomInY = CreateRepeatButton("btnZoomInY", 
                Properties.Resources.plotZoomIn, Properties.Resources.plotZoomInDisabled, standardFont);

            btnZoomOutY = CreateRepeatButton("btnZoomOutY", 
                Properties.Resources.plotZoomOut, Properties.Resources.plotZoomOutDisabled, standardFont);

            btnPanUpY = CreateRepeatButton("btnPanUpY", 
                Properties.Resources.plotUp, Properties.Resources.plotUpDisabled, standardFont);

            btnPanDownY = CreateRepeatButton("btnPanDownY", 
                Properties.Resources.plotDown, Properties.Resources.plotDownDisabled, standardFont);

            btnResetZoomPan = CreateRepeatButton("btnResetZoomPan", 
                Properties.Resources.plotZoomReset, Properties.Resources.plotZoomResetDisabled, standardFont);
            // Reset is the only button created with EnableRepeat set to false.
            btnResetZoomPan.EnableRepeat = false;

            btnRight = CreateRepeatButton("btnRight", 
                Properties.Resources.plotRight, Properties.Resources.plotRightDisabled, standardFont);

            btnLeft = CreateRepeatButton("btnLeft", 
                Properties.Resources.plotLeft, Properties.Resources.plotLeftDisabled, standardFont);

            btnMicroRight = CreateRepeatButton("btnMicroRight", 
                Properties.Resources.plotMicroRight, Properties.Resources.plotMicroRightDisabled, standardFont);

            btnMicroLeft = CreateRepeatButton("btnMicroLeft", 
                Properties.Resources.plotMicroLeft, Properties.Resources.plotMicroLeftDisabled, standardFont);

            _btnList = new List<Button>();
            _visibleBtnList = new List<Button>();
            _btnList.Add(btnZoomInX);
            _btnList.Add(btnZoomOutX);
            _btnList.Add(btnPanUpX);
            _btnList.Add(btnPanDownX);
            _btnList.Add(btnZoomInY);
            _btnList.Add(btnZoomOutY);
            _btnList.Add(btnPanUpY);
            _btnList.Add(btnPanDownY);
            _btnList.Add(btnResetZoomPan);
            _btnList.Add(btnLeft);
            _btnList.Add(btnRight);
            _btnList.Add(btnMicroLeft);
            _btnList.Add(btnMicroRight);

            // Checking X raises rbMode_CheckedChanged through the designer wiring, which lays out
            // the X axis buttons; with no active plot yet, UpdateControls leaves every control
            // disabled.
            rbXAxis.Checked = true;
        }

        /// <summary>
        /// Builds one image button at the standard size, routes both its Click and its RptClick
        /// through the handlers to ProcessClick, and adds it straight to the form rather than to
        /// gbxBorder; rbMode_CheckedChanged positions it later.
        /// </summary>
        private RepeatButton CreateRepeatButton(string name, Image imgEnable, Image imgDisable, Font font)
        {
            RepeatButton repeatBtn = new RepeatButton(imgEnable, imgDisable);
            repeatBtn.Name = name;

            repeatBtn.BackgroundImageLayout = ImageLayout.Stretch;

            repeatBtn.Size = BUTTON_SIZE;
            repeatBtn.Font = font;

            repeatBtn.UseVisualStyleBackColor = true;

            repeatBtn.Click += new EventHandler(btn_Click);
            repeatBtn.RptClick += new EventHandler(btn_RptClick);

            this.Controls.Add(repeatBtn);

            return repeatBtn;
        }

        /// <summary>
        /// Rebinds the popup when the manager reports a new active plot, which may be null; when
        /// both old and new are null the branch still runs and just drops any gesture listener, and
        /// the layout is redone at the end because micro button visibility depends on the plot.
        /// </summary>
        void _pltMgr_ActivePlotChanged(object sender, QuavirexPlotXY activePlot)
        {
            //  If the active plot has changed then update to the new active plot if we are not showing
            //  deleted plot.
            if (_activePlot == null || activePlot != _activePlot)
            {
                // The old plot's handlers are removed before _activePlot is replaced, so a plot
                // that is no longer active cannot keep calling UpdateControls.
                if (_activePlot != null)
                {
                    //  Make sure owner gets zero or one and only one reference to the popup
                    try
                    {
                        //  Just in case somehow plot created without a form
                        Owner = _owner;
                    }
                    catch
                    {
                        // If restoring the original owner throws, the popup is left with no owner
                        // instead of the switch failing.
                        Owner = null;
                    }
                    
                    _activePlot.AxisScaleChange -= _activePlot_AxisScaleChange;
                    _activePlot.CursorMoved -= _activePlot_CursorMoved;
                    _activePlot.ReferenceCursorMoved -= new QuavirexPlotXY.CursorMoveDelegate(_activePlot_ReferenceCursorMoved);
                    _activePlot.CursorClear -= new QuavirexPlot.CursorClearDelegate(_activePlot_CursorClear);
                }
                
                _activePlot = activePlot;
                
                // Called after the field is set, since AssignGestureListener tests _activePlot
                // rather than its argument.
                AssignGestureListener(_activePlot);
                
                if (_activePlot != null)
                {
                    _activePlot.AxisScaleChange += _activePlot_AxisScaleChange;
                    _activePlot.CursorMoved += _activePlot_CursorMoved;
                    _activePlot.ReferenceCursorMoved += new QuavirexPlotXY.CursorMoveDelegate(_activePlot_ReferenceCursorMoved);
                    _activePlot.CursorClear += new QuavirexPlot.CursorClearDelegate(_activePlot_CursorClear);

                    // A plot hosted in a form takes over ownership of the popup; otherwise the
                    // original owner set above stays.
                    if (_activePlot.ParentForm != null)
                    {
                        Owner = _activePlot.ParentForm;
                    }
                }
            }
            
            // Visibility follows the active plot, so a new plot shows the popup again even after
            // the user closed it, because closing only hides it.
            if (!IsDisposed)
            {
                Visible = _activePlot != null;
            }

            // Updates buttons based on the controlling axis
            rbMode_CheckedChanged(null, null);
        }

        /// <summary>
        /// All four plot event handlers share one rule: ignore the event while ProcessClick is
        /// running a command, otherwise refresh the enabled states.
        /// </summary>
        void _activePlot_CursorClear(object oSender)
        {
            if (_cmdActive)
                return;

            UpdateControls();
        }

        private void _activePlot_CursorMoved(object oSender, int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
        {
            if (_cmdActive)
                return;

            UpdateControls();
        }

        private void _activePlot_ReferenceCursorMoved(object oSender, int iSet, int iPt1, int iPt2, float fract, object oX, object oY, object oZ, bool isBump)
        {
            if (_cmdActive)
                return;

            UpdateControls();
        }

        void _activePlot_AxisScaleChange(object oSender, PlotAxis axis)
        {
            if (_cmdActive)
                return;

            UpdateControls();
        }

        //  Called on any button navigation change for the button mode and active cursor
        private void rbMode_CheckedChanged(object sender, EventArgs e)
        {
            // Each radio shows its own group: X or Y shows that axis's four buttons plus reset,
            // and either cursor radio shows the four step buttons.
            btnZoomInX.Visible = rbXAxis.Checked;
            btnZoomOutX.Visible = rbXAxis.Checked;
            btnPanUpX.Visible = rbXAxis.Checked;
            btnPanDownX.Visible = rbXAxis.Checked;

            btnZoomInY.Visible = rbYAxis.Checked;
            btnZoomOutY.Visible = rbYAxis.Checked;
            btnPanUpY.Visible = rbYAxis.Checked;
            btnPanDownY.Visible = rbYAxis.Checked;

            btnResetZoomPan.Visible = rbXAxis.Checked || rbYAxis.Checked;

            btnRight.Visible = rbCursor.Checked || rbRefCursor.Checked;
            btnLeft.Visible = rbCursor.Checked || rbRefCursor.Checked;
            btnMicroRight.Visible = rbCursor.Checked || rbRefCursor.Checked;
            btnMicroLeft.Visible = rbCursor.Checked || rbRefCursor.Checked;


            // Micro step buttons are hidden when the plot has MicroCursor off; with no plot they
            // keep the visibility the radios gave them.
            if (_activePlot != null && _activePlot.MicroCursor == false)
            {
                btnMicroLeft.Visible = false;
                btnMicroRight.Visible = false;
            }

            _visibleBtnList.Clear();
            for (int i = 0; i < _btnList.Count; i++)
            {
                if (_btnList[i].Visible)
                {
                    _visibleBtnList.Add(_btnList[i]);
                }
            }

            // Centring example with the designer's group box (left 12, width 462): X mode shows 5
            // buttons, so totalW is 5*48 + 4*42 = 408 and startX is 12 + (462 - 408)/2 = 39;
            // cursor mode with micro steps shows 4, giving 318 and 84, and without them 2, giving
            // 138 and 174.
            int totalW = BUTTON_SIZE.Width * _visibleBtnList.Count + BUTTON_SEP * (_visibleBtnList.Count - 1);  //pixels
            int startX = gbxBorder.Left + (gbxBorder.Width - totalW) / 2;

            for (int i = 0; i < _visibleBtnList.Count; i++)
            {
                // The buttons lie over the group box area but were added to the form after it, so
                // they are brought to the front to draw above it.
                _visibleBtnList[i].BringToFront();
                _visibleBtnList[i].Location = new Point(startX, _btnLocY);
                startX += BUTTON_SIZE.Width + BUTTON_SEP;
            }

            // Every layout pass ends with a refresh, so changing mode also updates the enabled
            // states.
            UpdateControls();
        }

        private void UpdateControls()
        {
            // Setting rbXAxis.Checked below raises rbMode_CheckedChanged, which calls back into
            // here; this flag ends that nested call, and the outer call then finishes with X mode
            // selected.
            if (_inUpdate)
                return;

            _inUpdate = true;

            // Everything starts disabled and is turned back on only from the active plot's state,
            // so with no plot every control stays off.
            rbXAxis.Enabled = false;
            rbYAxis.Enabled = false;
            rbCursor.Enabled = false;
            rbRefCursor.Enabled = false;

            btnZoomInX.Enabled = false;
            btnZoomOutX.Enabled = false;
            btnPanUpX.Enabled = false;
            btnPanDownX.Enabled = false;

            btnZoomInY.Enabled = false;
            btnZoomOutY.Enabled = false;
            btnPanUpY.Enabled = false;
            btnPanDownY.Enabled = false;

            btnResetZoomPan.Enabled = false;

            btnRight.Enabled = false;
            btnLeft.Enabled = false;
            btnMicroRight.Enabled = false;
            btnMicroLeft.Enabled = false;

            if (_activePlot != null)
            {
                rbXAxis.Enabled = true;
                rbYAxis.Enabled = true;
                
                rbCursor.Enabled = _activePlot.ActiveCursorDisplayed;
                rbRefCursor.Enabled = _activePlot.ReferenceCursorDisplayed;

                // If the chosen cursor is no longer displayed, the mode falls back to X axis, and
                // the checks below then read the new radio state.
                if (rbCursor.Enabled == false && rbCursor.Checked)
                {
                    rbXAxis.Checked = true;
                }

                if (rbRefCursor.Enabled == false && rbRefCursor.Checked)
                {
                    rbXAxis.Checked = true;
                }
                
                if (rbXAxis.Checked)
                {
                    // Each button is disabled at its axis limit: zoom in at minimum range, zoom
                    // out at full range, and the two pan buttons at the pan maximum and minimum.
                    btnZoomInX.Enabled = !_activePlot.XAxis.AtMinRange;
                    btnZoomOutX.Enabled = !_activePlot.XAxis.AtFullRange;
                    btnPanUpX.Enabled = !_activePlot.XAxis.AtPanMax;
                    btnPanDownX.Enabled = !_activePlot.XAxis.AtPanMin;

                    // Reset is offered only while the selected axis is away from full range.
                    btnResetZoomPan.Enabled = !_activePlot.XAxis.AtFullRange;
                }

                if (rbYAxis.Checked)
                {
                    btnZoomInY.Enabled = !_activePlot.YAxis.AtMinRange;
                    btnZoomOutY.Enabled = !_activePlot.YAxis.AtFullRange;
                    btnPanUpY.Enabled = !_activePlot.YAxis.AtPanMax;
                    btnPanDownY.Enabled = !_activePlot.YAxis.AtPanMin;

                    
                    btnResetZoomPan.Enabled = !_activePlot.YAxis.AtFullRange;
                }

                if (rbCursor.Checked || rbRefCursor.Checked)
                {
                    // Left and right stay on in cursor modes; the micro steps follow the plot's
                    // MicroCursor setting.
                    btnRight.Enabled = true;
                    btnLeft.Enabled = true;
                    btnMicroRight.Enabled = _activePlot.MicroCursor;
                    btnMicroLeft.Enabled = _activePlot.MicroCursor;
                }
            }

            _inUpdate = false;
        }

        /// <summary>
        /// A single click and the repeat event of a held button both run the same command through
        /// ProcessClick.
        /// </summary>
        private void btn_Click(object sender, EventArgs e)
        {
            Button btn = sender as Button;

            ProcessClick(btn);
        }

        private void btn_RptClick(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            
            ProcessClick(btn);
        }

        /// <summary>
        /// Runs the pressed button's command against the active plot, choosing the action by the
        /// button's Name; UpdateControls then runs once, so a button whose axis has reached a limit
        /// is disabled.
        /// </summary>
        private void ProcessClick(Button btn)
        {
            if (_activePlot == null)
                return;

            // When GetCursor reports no cursor both stay null and the zoom calls receive null; X
            // zoom is given the cursor point and Y zoom the cursor's axis object.
            object oPt = null;
            object oAxis= null;

            object oPtA, oAxisA, oOther;
            if (_activePlot.GetCursor(out oPtA, out oAxisA, out oOther))
            {
                oPt = oPtA;
                oAxis = oAxisA;
            }
            
            _cmdActive = true;
            
            switch (btn.Name)
            {
                case "btnZoomInX":
                    _activePlot.XAxis.ZoomIn(oPt);
                    break;

                case "btnZoomOutX":
                    _activePlot.XAxis.ZoomOut(oPt);
                    break;

                case "btnPanUpX":
                    _activePlot.XAxis.PanUp();
                    break;

                case "btnPanDownX":
                    _activePlot.XAxis.PanDown();
                    break;

                case "btnZoomInY":
                    _activePlot.YAxis.ZoomIn(oAxis);
                    break;

                case "btnZoomOutY":
                    _activePlot.YAxis.ZoomOut(oAxis);
                    break;

                case "btnPanUpY":
                    _activePlot.YAxis.PanUp();
                    break;

                case "btnPanDownY":
                    _activePlot.YAxis.PanDown();
                    break;
                    
                // Reset acts on whichever axis radio is checked; in the cursor modes the button is
                // hidden.
                case "btnResetZoomPan":
                    if (rbXAxis.Checked)
                    {
                        _activePlot.XAxis.ResetZoomPan();
                    }
                    else if (rbYAxis.Checked)
                    {
                        _activePlot.YAxis.ResetZoomPan();
                    }
                    else
                    {
                        throw new Exception("PlotTouchPopup.btn_Click - Invalid btnResetZoomPan click!");
                    }
                    break;

                // For the step buttons the checked radio picks the main or the reference cursor;
                // the first argument is true for right and false for left, the second true only
                // for the micro buttons.
                case "btnRight":
                    if (rbCursor.Checked)
                    {
                        _activePlot.BumpActiveCursor(true, false);
                    }
                    else if (rbRefCursor.Checked)
                    {
                        _activePlot.BumpReferenceCursor(true, false);
                    }
                    else
                    {
                        throw new Exception("PlotTouchPopup.btn_Click - Invalid btnRight click!");
                    }
                    break;

                case "btnLeft":
                    if (rbCursor.Checked)
                    {
                        _activePlot.BumpActiveCursor(false, false);
                    }
                    else if (rbRefCursor.Checked)
                    {
                        _activePlot.BumpReferenceCursor(false, false);
                    }
                    else
                    {
                        throw new Exception("PlotTouchPopup.btn_Click - Invalid btnLeft click!");
                    }
                    break;

                case "btnMicroRight":
                case "_btnRptMicroRight":
                    if (rbCursor.Checked)
                    {
                        _activePlot.BumpActiveCursor(true, true);
                    }
                    else if (rbRefCursor.Checked)
                    {
                        _activePlot.BumpReferenceCursor(true, true);
                    }
                    else
                    {
                        throw new Exception("PlotTouchPopup.btn_Click - Invalid btnMicroRight click!");
                    }

                    break;

                case "btnMicroLeft":
                    if (rbCursor.Checked)
                    {
                        _activePlot.BumpActiveCursor(false, true);
                    }
                    else if (rbRefCursor.Checked)
                    {
                        _activePlot.BumpReferenceCursor(false, true);
                    }
                    else
                    {
                        throw new Exception("PlotTouchPopup.btn_Click - Invalid btnMicroLeft click!");
                    }
                    break;

                // Any button name not listed here throws, so each new button needs its own case.
                default:
                    throw new Exception("PlotTouchPopup.btn_Click - Unrecognized button");
            }

            // Cleared before the refresh so UpdateControls sees the finished state of the command.
            _cmdActive = false;
            UpdateControls();
        }

        

        /// <summary>
        /// A close by the user only hides the popup and keeps the instance for reuse; an
        /// Application.Exit close and every other reason close normally.
        /// </summary>
        private void PlotTouchPopup_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }

            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        /// <summary>
        /// Drops the previous plot's listener, then attaches a new one to the active plot,
        /// subscribes only to its Zoom event and calls DisablePan with the plot's handle; with no
        /// active plot no listener is left.
        /// </summary>
        private void AssignGestureListener(QuavirexPlotXY activePlot)
        {
            if (_gestureListener != null)
            {
                _gestureListener.ReleaseHandle();
                _gestureListener = null;
            }
            
            if (_activePlot != null)
            {
                _gestureListener = new GestureListener(activePlot);
                _gestureListener.Zoom += _gestureListener_Zoom;

                _gestureListener.DisablePan(true, _activePlot.Handle);
            }
        }

        /// <summary>
        /// Turns a pan offset into one step per event: axes need more than 10 units of offset,
        /// cursors more than 2. On X the direction is reversed, so a positive X offset pans down,
        /// while on Y a positive offset pans up.
        /// </summary>
        private void _gestureListener_Pan(object sender, PanEventArgs e)
        {
            if (_activePlot == null)
                return;

            int minPanThresh = 10;
            
            if (rbYAxis.Checked)
            {
                if (e.PanOffset.Y > minPanThresh)
                {
                    _activePlot.YAxis.PanUp();
                }
                if (e.PanOffset.Y < -minPanThresh)
                {
                    _activePlot.YAxis.PanDown();
                }
            }

            if (rbXAxis.Checked)
            {
                if (e.PanOffset.X > minPanThresh)
                {
                    _activePlot.XAxis.PanDown();
                }
                if (e.PanOffset.X < -minPanThresh)
                {
                    _activePlot.XAxis.PanUp();
                }
            }

            if (rbCursor.Checked)
            {
                minPanThresh = 2;

                if (e.PanOffset.X > minPanThresh)
                {
                    _activePlot.BumpActiveCursor(true, false);
                }
                if (e.PanOffset.X < -minPanThresh)
                {
                    _activePlot.BumpActiveCursor(false, false);
                }
            }

            if (rbRefCursor.Checked)
            {
                minPanThresh = 2;

                if (e.PanOffset.X > minPanThresh)
                {
                    _activePlot.BumpReferenceCursor(true, false);
                }
                if (e.PanOffset.X < -minPanThresh)
                {
                    _activePlot.BumpReferenceCursor(false, false);
                }
            }
        }

        /// <summary>
        /// Pinch zoom on the selected axis, using the same cursor-based arguments as the zoom
        /// buttons; PercentChange above 1 zooms in, below 1 zooms out, and exactly 1 does nothing.
        /// </summary>
        private void _gestureListener_Zoom(object sender, ZoomEventArgs e)
        {
            if (_activePlot == null)
                return;

            object oPt = null;
            object oAxis = null;
            
            object oPtA, oAxisA, oOther;
            if (_activePlot.GetCursor(out oPtA, out oAxisA, out oOther))
            {
                oPt = oPtA;
                oAxis = oAxisA;
            }

            // Each new gesture restarts the limiter so its first event zooms at once.
            if (e.Begin)
            {
                _zoomLimiter = 0;
            }

            if (e.PercentChange > 1.0)
            {
                if (_zoomLimiter == 0)
                {
                    if (rbXAxis.Checked)
                    {
                        _activePlot.XAxis.ZoomIn(oPt);
                    }
                    if (rbYAxis.Checked)
                    {
                        _activePlot.YAxis.ZoomIn(oAxis);
                    }
                }
                else if (_zoomLimiter == _zoomThresh)
                {
                    // Reaching the threshold resets the counter without zooming, so the following
                    // event zooms.
                    _zoomLimiter = 0;
                    return;
                }
                _zoomLimiter++;
            }
            
            
            if (e.PercentChange < 1.0)
            {
                if (_zoomLimiter == 0)
                {
                    if (rbXAxis.Checked)
                    {
                        _activePlot.XAxis.ZoomOut(oPt);
                    }
                    if (rbYAxis.Checked)
                    {
                        _activePlot.YAxis.ZoomOut(oAxis);
                    }
                }
                else if (_zoomLimiter == _zoomThresh)
                {
                    _zoomLimiter = 0;
                    return;
                }
                _zoomLimiter++;
            }
        }
    }
}
