/*
 * Renders a PictureBox as a two-part option button: a main image from one ImageList, with an
 * indicator image from a second list drawn to its right. Clicks on the left part go to the
 * main-click delegate, and clicks further right go to the options delegate. BuildButtonImage is
 * the single place that composes the bitmap and records the persistent state. Hover looks are
 * drawn without being recorded, so MouseLeave can restore the recorded look. Disable and
 * ForceDisable save the current state in _prevEnabledState and set _disabledState. Reenable
 * redraws that saved state, or Enable once ResetHistory has cleared it.
 */
using LorraRex;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public class EnableDisableOptionButton : PictureBox
    {
        private QUAVIREX_log _logger;
        /// <summary>
        /// Indices into _imageList_button, one per look; the Enable image's width also marks where
        /// the main part ends and the options part begins on click.
        /// </summary>
        private int _enable;
        private int _disable;
        private int _enableHover;
        private int _disableHover;
        private int _inactive;
        private int _inactiveEnabled;
        private int _inactiveEnabledHover;
        private ImageList _imageList_button;        // Image list for all buttom
        /// <summary>
        /// Only indices 1 (non-hover looks) and 2 (hover looks) of this list are read.
        /// </summary>
        private ImageList _imageList_aux;      // Image list for red dots and arrow
        // Current button state.
        private enEnableDisableButtonState _currentState;
        // If true, the button mode state were "forced" to a Disabled state.
        private bool _disabledState;
        // Previous button state (just before it were forced to a Disabled state).
        private enEnableDisableButtonState? _prevEnabledState;
        // Delegate for dropdown button (is set by the caller)
        private OptionsRequestedDelegate _ord;
        /// <summary>
        /// _mbcd runs for clicks on the main part and _ord for the options part; a null delegate is
        /// simply skipped.
        /// </summary>
        private MainButtonClickedDelegate _mbcd;
        /// <summary>
        /// Selects the 70x48 size instead of 34x26 and lets a right-click on the main part open the
        /// options.
        /// </summary>
        private bool _touchUIMode;	// True if using WinTouch - button displays differently

        /// <summary>
        /// The composed bitmap is created at exactly this size, so anything drawn past it is
        /// clipped.
        /// </summary>
        private const int BUTTON_SIZE_X = 34;
        private const int BUTTON_SIZE_Y = 26;
        private const int BUTTON_SIZE_X_TOUCH = 70;
        private const int BUTTON_SIZE_Y_TOUCH = 48;

        public EnableDisableOptionButton(int enable, int disable, int enableHover, int disableHover, int inactive, int? inactiveEnabled, int? inactiveEnabledHover, ImageList imageList_button, ImageList imageList_aux, MainButtonClickedDelegate mbcd, OptionsRequestedDelegate ord, bool touchUIMode = false, QUAVIREX_log logger = null)
        {
            _logger = logger;
            _enable = enable;
            _disable = disable;
            _enableHover = enableHover;
            _disableHover = disableHover;
            _inactive = inactive;

            // When not supplied, both fall back to _inactive, so an omitted index shows the plain
            // inactive look.
            _inactiveEnabled = inactiveEnabled ?? _inactive;
            _inactiveEnabledHover = inactiveEnabledHover ?? _inactive;
            _imageList_button = imageList_button;
            _imageList_aux = imageList_aux;
            _mbcd = mbcd;
            _ord = ord;
            _touchUIMode = touchUIMode;

            this.MouseEnter += new EventHandler(imageControlButton_MouseEnter);
            this.MouseLeave += new EventHandler(imageControlButton_MouseLeave);

            if (!touchUIMode)
            {
                this.Size = new Size(BUTTON_SIZE_X, BUTTON_SIZE_Y);
            }
            else
            {
                this.Size = new Size(BUTTON_SIZE_X_TOUCH, BUTTON_SIZE_Y_TOUCH);
            }

            this.Margin = new Padding(0, 1, 0, 1);
            this.Click += new EventHandler(DropDownButton_Click);

            /// Set the current state for the transition background.
            BuildButtonImage(enEnableDisableButtonState.Enable);
            // The BuildButtonImage call above recorded Enable in _currentState, so the saved state
            // starts as Enable and the button starts outside the forced-disabled mode.
            _prevEnabledState = _currentState;
            _disabledState = false;
            LogStatus("EnableDisableOptionButton.Constructor");
        }

        private void LogStatus(string hdr)
        {
        }

        /// <summary>
        /// Resets the last state.
        /// </summary>
        public void ResetHistory()
        {
            // With the saved state cleared, Reenable falls back to Enable. If the button is
            // already disabled, a further Disable draws Inactive, because null never equals
            // Disable.
            _prevEnabledState = null;
        }

        /// <summary>
        /// Set the current state.
        /// </summary>
        /// <param name="state">State.</param>
        public void SetState(enEnableDisableButtonState state)
        {
            // Hover states passed here are drawn but not recorded in CurrentState.
            BuildButtonImage(state);
            LogStatus("EnableDisableOptionButton.SetState(" + state.ToString() + ")");
        }

        private void BuildButtonImage(enEnableDisableButtonState state)
        {
            int width;
            int height;

            if (!_touchUIMode)
            {
                width = BUTTON_SIZE_X;
                height = BUTTON_SIZE_Y;
            }
            else
            {
                width = BUTTON_SIZE_X_TOUCH;
                height = BUTTON_SIZE_Y_TOUCH;
            }
            
            Bitmap bitmapFinal = new Bitmap(width, height);
            Bitmap bitmap2;           // Alarm dot, link indicator and double-arrow top indicator.
            Bitmap bitmap1;
            // Only the four non-hover states write _currentState; hover variants change the
            // picture only, which is what lets MouseLeave and Reenable find the underlying state.
            if (state == enEnableDisableButtonState.Enable)
            {
                bitmap1 = _imageList_button.Images[_enable] as Bitmap;
                // Aux index 1 serves every non-hover look and also InactiveEnabledHover; index 2
                // serves only EnableHover and DisableHover.
                bitmap2 = _imageList_aux.Images[1] as Bitmap;
                _currentState = state;
            }
            else if (state == enEnableDisableButtonState.EnableHover)
            {
                bitmap1 = _imageList_button.Images[_enableHover] as Bitmap;
                bitmap2 = _imageList_aux.Images[2] as Bitmap;
            }
            else if (state == enEnableDisableButtonState.Disable)
            {
                bitmap1 = _imageList_button.Images[_disable] as Bitmap;
                bitmap2 = _imageList_aux.Images[1] as Bitmap;
                _currentState = state;
            }
            else if (state == enEnableDisableButtonState.DisableHover)
            {
                bitmap1 = _imageList_button.Images[_disableHover] as Bitmap;
                bitmap2 = _imageList_aux.Images[2] as Bitmap;
            }
            else if (state == enEnableDisableButtonState.Inactive)
            {
                bitmap1 = _imageList_button.Images[_inactive] as Bitmap;
                bitmap2 = _imageList_aux.Images[1] as Bitmap;
                _currentState = state;
            }
            else if (state == enEnableDisableButtonState.InactiveEnabled)
            {
                bitmap1 = _imageList_button.Images[_inactiveEnabled] as Bitmap;
                bitmap2 = _imageList_aux.Images[1] as Bitmap;
                _currentState = state;
            }
            else if (state == enEnableDisableButtonState.InactiveEnabledHover)
            {
                bitmap1 = _imageList_button.Images[_inactiveEnabledHover] as Bitmap;
                bitmap2 = _imageList_aux.Images[1] as Bitmap;
            }
            else
            {
                // Any other enum value throws before anything is drawn, leaving the old image and
                // state untouched.
                throw new System.Exception("EnableDisableOptionButton - unrecognized state");
            }

            // Draw button image.
            int w1, h1, w2, h2;
            // These values specify the spacing of the status icons at the top.
            int xSpacing = 0, ySpacing = 0;

            w1 = bitmap1.Width;
            h1 = bitmap1.Height;
            w2 = bitmap2.Width;
            h2 = bitmap2.Height;

            using (Graphics g = Graphics.FromImage(bitmapFinal))
            {
                // The aux image sits immediately right of the button image at the top edge: with a
                // button image 24 pixels wide it is drawn from x = 24, y = 0. Both images keep
                // their native sizes.
                g.DrawImage(bitmap1, 0, 0, w1, h1);
                g.DrawImage(bitmap2, w1 + xSpacing, ySpacing, w2, h2);
            }

            this.Image = bitmapFinal;
            LogStatus("EnableDisableOptionButton.BuildButtonImage(" + state.ToString() + ")");
        }

        /// <summary>
        /// Handles mouse-entered actions.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event arguments.</param>
        private void imageControlButton_MouseEnter(object sender, EventArgs e)
        {
            // While the control's Enabled property is false, hovering leaves the image as it is.
            if ((sender is EnableDisableOptionButton && !(sender as EnableDisableOptionButton).Enabled))
            {
                return;
            }

            // InactiveEnabled has no branch, so hovering over it changes nothing; Inactive is
            // redrawn as itself because it has no hover look.
            if (_currentState == enEnableDisableButtonState.Enable)
            {
                BuildButtonImage(enEnableDisableButtonState.EnableHover);
            }
            else if (_currentState == enEnableDisableButtonState.Disable)
            {
                BuildButtonImage(enEnableDisableButtonState.DisableHover);
            }
            else if (_currentState == enEnableDisableButtonState.Inactive)
            {
                BuildButtonImage(enEnableDisableButtonState.Inactive);
            }
            LogStatus("EnableDisableOptionButton.MouseEnter");
        }

        private void imageControlButton_MouseLeave(object sender, EventArgs e)
        {
            if ((sender is EnableDisableOptionButton && !(sender as EnableDisableOptionButton).Enabled))
            {
                return;
            }

            // Restores the recorded state's look after a hover; InactiveEnabled is again left
            // untouched.
            if (_currentState == enEnableDisableButtonState.Enable)
            {
                BuildButtonImage(enEnableDisableButtonState.Enable);
            }
            else if (_currentState == enEnableDisableButtonState.Disable)
            {
                BuildButtonImage(enEnableDisableButtonState.Disable);
            }
            else if (_currentState == enEnableDisableButtonState.Inactive)
            {
                BuildButtonImage(enEnableDisableButtonState.Inactive);
            }
            LogStatus("EnableDisableOptionButton.MouseLeave");
        }

        public enEnableDisableButtonState CurrentState
        {
            get
            {
                return _currentState;
            }
        }

        /// <summary>
        /// Handles click actions.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event arguments.</param>
        private void DropDownButton_Click(object sender, EventArgs e)
        {
            // Only Inactive swallows clicks; every other state shows its own hover look, if it
            // has one, and dispatches.
            if (_currentState == enEnableDisableButtonState.Inactive)
            {
                // Do nothing
                return;
            }

            // Enable and Disable get their hover look, while InactiveEnabled is redrawn as itself;
            // _currentState stays as it was.
            BuildButtonImage(_currentState == enEnableDisableButtonState.Disable ? enEnableDisableButtonState.DisableHover : _currentState == enEnableDisableButtonState.Enable ? enEnableDisableButtonState.EnableHover : _currentState);
            LogStatus("EnableDisableOptionButton.DropDownButton_Click");

            // A keyboard-triggered click carries no MouseEventArgs, so it only redraws and calls
            // neither delegate.
            MouseEventArgs args = e as MouseEventArgs;
            if (args != null)   // It were clicked with the mouse instead of with the keyboard.
            {
                // The split point is the width of the Enable image, used for every state and both
                // size modes.
                int wbtn = (_imageList_button.Images[_enable] as Bitmap).Width;
                // Both halves of this test reduce to args.X < wbtn, so the split is the same in
                // touch and standard mode.
                if ((!_touchUIMode && (args.X < wbtn)) || (_touchUIMode && args.X < wbtn))
                {
                    // It clicked in the left portion (on the button).
                    if (_touchUIMode)
                    {
                        MouseEventArgs me = e as MouseEventArgs;
                        // In touch mode a right-click on the main part opens the options instead
                        // of triggering the main action.
                        if (me.Button == MouseButtons.Right)
                        {
                            if (_ord != null)
                            {
                                _ord();
                            }
                        }
                        else
                        {
                            if (_mbcd != null)
                            {
                                _mbcd();
                            }
                        }
                    }
                    else
                    {
                        if (_mbcd != null)
                        {
                            _mbcd();
                        }
                    }
                }
                else {
                    // It clicked on the other portion (The dropdown portion).
                    if (_ord != null)
                    {
                        // Clicks at or right of wbtn open the options, for example x = 30 against
                        // a 24-pixel-wide Enable image.
                        _ord();
                    }
                }
            }
        }

        /// <summary>
        /// Resume the filter button background for the last button state.
        /// </summary>
        public void Reenable()
        {
            // Acts only after Disable or ForceDisable; otherwise the call changes nothing.
            if (!_disabledState)
            {
                return;
            }

            // The saved state is null only after ResetHistory, and Enable is then used.
            if (_prevEnabledState == null)
            {
                _prevEnabledState = enEnableDisableButtonState.Enable;
            }

            // The saved state was copied from _currentState, which only ever holds non-hover
            // states, so drawing it records it as current again.
            BuildButtonImage(_prevEnabledState.Value);
            _disabledState = false;
            LogStatus("EnableDisableOptionButton.Reenable");
        }

        /// <summary>
        /// Disable the button.
        /// </summary>
        public void Disable()
        {
            if (!_disabledState)
            {
                // Captured only on the first of consecutive disable calls, so a second Disable
                // does not overwrite the saved state with Inactive.
                _prevEnabledState = _currentState;

            }

            // A button saved in the Disable state shows InactiveEnabled; any other saved state,
            // Enable for example, shows Inactive.
            if (_prevEnabledState == enEnableDisableButtonState.Disable)
            {
                BuildButtonImage(enEnableDisableButtonState.InactiveEnabled);
            }
            else
            {
                BuildButtonImage(enEnableDisableButtonState.Inactive);
            }
            _disabledState = true;
            LogStatus("EnableDisableOptionButton.Disable");
        }

        /// <summary>
        /// Disable the button unconditionally
        /// </summary>
        public void ForceDisable()
        {
            if (!_disabledState)
            {
                _prevEnabledState = _currentState;
            }

            // Unlike Disable, this always draws Inactive whatever the saved state was, yet
            // Reenable still restores that saved state.
            BuildButtonImage(enEnableDisableButtonState.Inactive);
            _disabledState = true;
            LogStatus("EnableDisableOptionButton.Disable");
        }
    }
}
