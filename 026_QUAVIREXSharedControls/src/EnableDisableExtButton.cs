/*
 * Shows one image from a shared image list for each visual state, with hover variants and a
 * disable/reenable history. The constructor stores the image indexes, sizes the control from a
 * size value and the touch flag, and starts in Enable. SetState picks the image and stores only
 * resting states, while mouse enter and leave switch Enable and Disable to and from their hover
 * images. Disable and ForceDisable remember the resting state from before the first disable so
 * that Reenable can restore it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    public class EnableDisableExtButton : PictureBox
    {
        QUAVIREX_log _logger;
        /// <summary>
        /// Indexes into _imageList, one for each state; the two inactive-enabled ones take the
        /// inactive image when they are not supplied.
        /// </summary>
        int _enable;
        int _disable;
        int _enableHover;
        int _disableHover;
        int _inactive;
        int _inactiveEnabled;
        int _inactiveEnabledHover;
        ImageList _imageList;

        /// <summary>
        /// Holds only resting states; hover images are shown without being stored.
        /// </summary>
        private enEnableDisableButtonState _currentState;
        private bool _disabledState;
        private enEnableDisableButtonState? _prevEnabledState;

        const int BUTTON_SIZE_SMALL_X = 26;
        const int BUTTON_SIZE_SMALL_Y = 26;
        const int BUTTON_SIZE_SMALL_X_TOUCH = 48;
        const int BUTTON_SIZE_SMALL_Y_TOUCH = 48;
        /// <summary>
        /// inactiveEnabled and inactiveEnabledHover are optional and fall back to inactive. logger
        /// may be null.
        /// </summary>
        public EnableDisableExtButton(int enable, int disable, int enableHover, int disableHover, int inactive, int? inactiveEnabled, int? inactiveEnabledHover, enButtonSize buttonSize, ImageList imageList, bool touchUIMode = false, QUAVIREX_log logger = null)
        {
            _logger = logger;

            _enable = enable;
            _disable = disable;
            _enableHover = enableHover;
            _disableHover = disableHover;
            _inactive = inactive;
            _inactiveEnabled = inactiveEnabled.HasValue? inactiveEnabled.Value : _inactive;
            _inactiveEnabledHover = inactiveEnabledHover.HasValue ? inactiveEnabledHover.Value : _inactive;
            _imageList = imageList;

            this.MouseEnter += imageControlButton_MouseEnter;
            this.MouseLeave += imageControlButton_MouseLeave;

            this.Size = GetImageSize(buttonSize, touchUIMode);

            this.Margin = new Padding(0, 1, 0, 1);
            _currentState = enEnableDisableButtonState.Enable;
            // Resting state and history both start at Enable, and the Enable image is set directly
            // without going through SetState.
            _prevEnabledState = _currentState;
            _disabledState = false;
            Image = _imageList.Images[_enable];
        }

        /// <summary>
        /// Clearing the history makes a later Reenable fall back to Enable, unless Disable runs
        /// again first from an enabled button.
        /// </summary>
        public void ResetHistory()
        {
            _prevEnabledState = null;
        }

        public bool IsDisabled { get { return _disabledState; } }

        /// <summary>
        /// Hover states swap only the image, while resting states also update _currentState.
        /// InactiveEnabled counts as resting; InactiveEnabledHover does not.
        /// </summary>
        public void SetState(enEnableDisableButtonState state)
        {
            if (state == enEnableDisableButtonState.Enable)
            {
                Image = _imageList.Images[_enable];
                _currentState = state;
            }
            else if (state == enEnableDisableButtonState.EnableHover)
            {
                Image = _imageList.Images[_enableHover];
            }
            else if (state == enEnableDisableButtonState.Disable)
            {
                Image = _imageList.Images[_disable];
                _currentState = state;
            }
            else if (state == enEnableDisableButtonState.DisableHover)
            {
                Image = _imageList.Images[_disableHover];
            }
            else if (state == enEnableDisableButtonState.Inactive)
            {
                Image = _imageList.Images[_inactive];
                _currentState = state;
            }
            else if (state == enEnableDisableButtonState.InactiveEnabled)
            {
                Image = _imageList.Images[_inactiveEnabled];
                _currentState = state;
            }
            else if (state == enEnableDisableButtonState.InactiveEnabledHover)
            {
                Image = _imageList.Images[_inactiveEnabledHover];
            }
            else
            {
                throw new Exception("EnableDisableExtButton - unrecognized state");
            }
        }

        /// <summary>
        /// Small depends on touch mode (26 or 48 square), Large always uses 48 square, and Medium
        /// and ExtraLarge are 32 and 64 square. Any other value returns a 0x0 size.
        /// </summary>
        private Size GetImageSize(enButtonSize size, bool touchUIMode = false)
        {
            Size s = new Size();
            
            if (size == enButtonSize.Small)
            {
                if (!touchUIMode)
                {
                    s = new Size(BUTTON_SIZE_SMALL_X, BUTTON_SIZE_SMALL_Y);
                }
                else
                {
                    s = new Size(BUTTON_SIZE_SMALL_X_TOUCH, BUTTON_SIZE_SMALL_Y_TOUCH);
                }
            }
            else if (size == enButtonSize.Medium)
            {
                s = new Size(32, 32);
            }
            else if (size == enButtonSize.Large)
            {
                s = new Size(BUTTON_SIZE_SMALL_X_TOUCH, BUTTON_SIZE_SMALL_Y_TOUCH);
            }
            else if (size == enButtonSize.ExtraLarge)
            {
                s = new Size(64, 64);
            }

            return s;
        }
        /// <summary>
        /// Only Enable and Disable switch to a hover image. Inactive is redrawn unchanged, and
        /// InactiveEnabled is not changed at all.
        /// </summary>
        private void imageControlButton_MouseEnter(object sender, EventArgs e)
        {
            if (sender is EnableDisableExtButton)
            {
                if (!(sender as EnableDisableExtButton).Enabled)
                    return;
            }

            if (_currentState == enEnableDisableButtonState.Enable)
            {
                SetState(enEnableDisableButtonState.EnableHover);
            }
            else if (_currentState == enEnableDisableButtonState.Disable)
            {
                SetState(enEnableDisableButtonState.DisableHover);
            }
            else if (_currentState == enEnableDisableButtonState.Inactive)
            {
                SetState(enEnableDisableButtonState.Inactive);
            }
        }

        /// <summary>
        /// Redraws the stored resting image; a button in InactiveEnabled is left as it is.
        /// </summary>
        private void imageControlButton_MouseLeave(object sender, EventArgs e)
        {
            if (sender is EnableDisableExtButton)
            {
                if (!(sender as EnableDisableExtButton).Enabled)
                    return;
            }

            if (_currentState == enEnableDisableButtonState.Enable)
            {
                SetState(enEnableDisableButtonState.Enable);
            }
            else if (_currentState == enEnableDisableButtonState.Disable)
            {
                SetState(enEnableDisableButtonState.Disable);
            }
            else if (_currentState == enEnableDisableButtonState.Inactive)
            {
                SetState(enEnableDisableButtonState.Inactive);
            }
        }

        public enEnableDisableButtonState CurrentState { get { return _currentState; } }

        /// <summary>
        /// Returns to the recorded resting state, or to Enable when the history was cleared, and
        /// then clears the disabled flag. It does nothing if the button is not currently disabled.
        /// </summary>
        public void Reenable()
        {
            if (!_disabledState)
                return;

            if (!_prevEnabledState.HasValue)
                _prevEnabledState = enEnableDisableButtonState.Enable;

            SetState(_prevEnabledState.Value);
            _disabledState = false;
        }


        /// <summary>
        /// A button resting in Disable is shown as InactiveEnabled, and any other as Inactive.
        /// Example: calling Disable from Disable shows InactiveEnabled, and a later Reenable
        /// returns to Disable.
        /// </summary>
        public void Disable()
        {
            if (!_disabledState)
                _prevEnabledState = _currentState;

            if (_prevEnabledState == enEnableDisableButtonState.Disable)
            {
                SetState(enEnableDisableButtonState.InactiveEnabled);
            }
            else
            {
                SetState(enEnableDisableButtonState.Inactive);
            }

            _disabledState = true;
        }
        /// <summary>
        /// Works like Disable but always shows Inactive, whatever state was recorded.
        /// </summary>
        public void ForceDisable()
        {
            if (!_disabledState)
                _prevEnabledState = _currentState;

            SetState(enEnableDisableButtonState.Inactive);

            _disabledState = true;
        }
    }
}
