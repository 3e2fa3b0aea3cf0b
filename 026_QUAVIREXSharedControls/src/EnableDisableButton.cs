/*
 * A PictureBox used as an image button that shows one of five ImageList pictures, chosen by a
 * state. Enable, Disable and Inactive are stored in _currentState. EnableHover and DisableHover
 * only swap the picture while the pointer is over the control, so MouseLeave can restore the
 * picture from the stored state. Disable parks the button in Inactive, and Reenable later restores
 * the last Enable or Disable state.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Will display 5 different states of a ImagePictureBox
    /// </summary>
    public class EnableDisableButton : PictureBox
    {
        // value of images within the ImageList
        private int _enable; 
        /// <summary>
        /// Each of these is an index into _imageList that SetImage reads on every state change, so
        /// each must be a valid position in that list.
        /// </summary>
        private int _disable;
        private int _enableHover;
        private int _disableHover;
        private int _inactive;

        // The ImageList which the EnableDisableButtons
        private ImageList _imageList;

        // A current state: Enable, Disable, EnableHover, or DisableHover
        private enEnableDisableButtonState _currentState;
        // The previous enabled state - either enable or disable
        private enEnableDisableButtonState _prevEnbaledState; 

        // default values for pixel size for each state
        private const int BUTTON_SIZE_SMALL_X = 26; 
        private const int BUTTON_SIZE_SMALL_Y = 26;
        /// <summary>
        /// Touch mode only affects the Small size, which grows from 26x26 to 48x48; the other sizes
        /// ignore it.
        /// </summary>
        private const int BUTTON_SIZE_SMALL_X_TOUCH = 48;
        private const int BUTTON_SIZE_SMALL_Y_TOUCH = 48;

        /// <summary>
        /// Constructor of an EnableDisableButton 
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="disable"></param>
        /// <param name="enableHover"></param>
        /// <param name="disableHover"></param>
        /// <param name="inactive"></param>
        /// <param name="buttonSize"></param>
        /// <param name="imageList"></param>
        /// <param name="touchUIMode"></param>
        public EnableDisableButton(int enable, int disable, int enableHover, int disableHover, int inactive, enButtonSize buttonSize, ImageList imageList, bool touchUIMode = false)
            : base()
        {
            _enable = enable;
            _disable = disable;
            _enableHover = enableHover;
            _disableHover = disableHover;
            _inactive = inactive;
            _imageList = imageList;
            this.MouseEnter += new EventHandler(imageControlButton_MouseEnter);
            this.MouseLeave += new EventHandler(imageControlButton_MouseLeave);

            // An enButtonSize outside the four handled values gets the default 0x0 size from
            // GetImageSize.
            this.Size = GetImageSize(buttonSize, touchUIMode);
            this.Margin = new Padding(0, 1, 0, 1);

            // The previous enabled state is set to match, so a Reenable before any other call
            // shows the enable image.
            _currentState = enEnableDisableButtonState.Enable;
            _prevEnbaledState = _currentState;
            this.Image = _imageList.Images[_enable];
        }


        /// <summary>
        /// Only Enable and Disable update both _currentState and _prevEnbaledState. Inactive
        /// updates only _currentState, so _prevEnbaledState only ever holds Enable or Disable.
        /// </summary>
        public void SetImage(enEnableDisableButtonState state)
        {
            if (state == enEnableDisableButtonState.Enable)
            {
                _currentState = enEnableDisableButtonState.Enable;
                this.Image = _imageList.Images[_enable];
                _prevEnbaledState = _currentState;
                return;
            }
            else if (state == enEnableDisableButtonState.EnableHover)
            {
                // The hover states change just the picture and leave _currentState alone.
                this.Image = _imageList.Images[_enableHover];
                return;
            }
            else if (state == enEnableDisableButtonState.Disable)
            {
                _currentState = enEnableDisableButtonState.Disable;
                this.Image = _imageList.Images[_disable];
                _prevEnbaledState = _currentState;
                return;
            }
            else if (state == enEnableDisableButtonState.DisableHover)
            {
                this.Image = _imageList.Images[_disableHover];
                return;
            }
            else if (state == enEnableDisableButtonState.Inactive)
            {
                _currentState = enEnableDisableButtonState.Inactive;
                this.Image = _imageList.Images[_inactive];
            }          
        }

        /// <summary>
        /// Maps the size choice to a square: Small 26 (48 in touch mode), Medium 32, Large 48 and
        /// ExtraLarge 64 pixels; any other value returns the default empty Size.
        /// </summary>
        private Size GetImageSize(enButtonSize size, bool touchUIMode = false)
        {
            Size returnSize = new Size();
            if (size == enButtonSize.Small)
            {
                if (!touchUIMode)
                {
                    returnSize = new Size(BUTTON_SIZE_SMALL_X, BUTTON_SIZE_SMALL_Y);
                }
                else
                {
                    returnSize = new Size(BUTTON_SIZE_SMALL_X_TOUCH, BUTTON_SIZE_SMALL_Y_TOUCH);
                }
            }
            else if (size == enButtonSize.Medium)
            {
                returnSize = new Size(32, 32);
            }
            else if (size == enButtonSize.Large)
            {
                returnSize = new Size(48, 48);
            }
            else if (size == enButtonSize.ExtraLarge)
            {
                returnSize = new Size(64, 64);
            }

            return returnSize;
        }

     
        void imageControlButton_MouseEnter(object sender, EventArgs e)
        {
            // While the control is not Enabled the picture is left as it was.
            if (sender is EnableDisableButton && !(sender as EnableDisableButton).Enabled)
            {
                return;
            }
            // Inactive matches neither branch, so hovering an Inactive button keeps the inactive
            // image.
            if(_currentState ==  enEnableDisableButtonState.Enable)
            {
                (sender as EnableDisableButton).SetImage(enEnableDisableButtonState.EnableHover);
            }
            else if(_currentState == enEnableDisableButtonState.Disable)
            {
                (sender as EnableDisableButton).SetImage(enEnableDisableButtonState.DisableHover);
            }
        }
       
        void imageControlButton_MouseLeave(object sender, EventArgs e)
        {
            if (sender is EnableDisableButton && !(sender as EnableDisableButton).Enabled)
            {
                return;
            }
            // Hover never changes _currentState, so the branch taken here mirrors the one taken on
            // enter.
            if (_currentState == enEnableDisableButtonState.Enable)
            {
                (sender as EnableDisableButton).SetImage(enEnableDisableButtonState.Enable);
            }
            else if (_currentState == enEnableDisableButtonState.Disable)
            {
                (sender as EnableDisableButton).SetImage(enEnableDisableButtonState.Disable);
            }
        }


        public enEnableDisableButtonState CurrentState
        {
            get { return _currentState; }
        }

        /// <summary>
        /// Example: a button in Disable gets Disable(), becomes Inactive with Disable recorded, and
        /// then Reenable shows the disable image and sets _currentState back to Disable.
        /// </summary>
        public void Reenable()
        {
            SetImage(_prevEnbaledState);
        }

        public void Disable()
        {
            // The guard keeps a repeated Disable() call from recording Inactive, so Reenable still
            // returns to the earlier Enable or Disable state.
            if(_currentState != enEnableDisableButtonState.Inactive)
            {
                _prevEnbaledState = _currentState;
            }            

            SetImage(enEnableDisableButtonState.Inactive);
        }

    }

}
