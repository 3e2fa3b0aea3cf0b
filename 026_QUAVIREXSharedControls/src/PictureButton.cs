/*
 * A PictureBox used as an image button. It shows one tile of a shared ImageList chosen by its
 * state (Active, Disabled or Hover) and switches to the hover tile while the mouse is over an
 * active button. Outside code sets the state through SetImage, and the mouse handlers use
 * _stateBeforeHover to restore the right tile on leave.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Alteridem.WinTouch;

namespace QUAVIREX.Shared.Controls
{
    public class PictureButton : PictureBox
    {
        private int _active;
        private int _disabled;
        private int _hover;
        private ImageList _imageList;
        private enButtonState _state;
        /// <summary>
        /// The state restored on mouse leave. SetImage updates it during a hover, so a change made
        /// while hovered survives the leave.
        /// </summary>
        private enButtonState _stateBeforeHover;
        private bool _allowDisbledClicks;
        private GestureListener _gestrueListener;

        private const int BUTTON_SIZE_SMALL_X = 26;
        private const int BUTTON_SIZE_SMALL_Y = 26;
        private const int BUTTON_SIZE_SMALL_X_TOUCH = 48;
        private const int BUTTON_SIZE_SMALL_Y_TOUCH = 48;
        private const int BUTTON_SIZE_MEDIUM_X = 32;
        private const int BUTTON_SIZE_MEDIUM_Y = 32;
        private const int BUTTON_SIZE_MEDIUM_X_TOUCH = 48;
        private const int BUTTON_SIZE_MEDIUM_Y_TOUCH = 48;
        private const int SEPARATOR_SIZE_SMALL_X = 7;
        private const int SEPARATOR_SIZE_SMALL_X_TOUCH = 22;

        public PictureButton(int active, int disabled, int hover, enButtonSize buttonSize, ImageList imageList, bool touchUIMode = false, bool allowDisabledClicks = false)
        {
            _active = active;
            _disabled = disabled;
            _hover = hover;
            _allowDisbledClicks = allowDisabledClicks;
            _imageList = imageList;

            MouseEnter += new EventHandler(this.imageControlButton_MouseEnter);
            MouseLeave += new EventHandler(this.imageControlButton_MouseLeave);
            
            // The size comes from the same size and touch flag used to pick the strip, so a small
            // button is 26x26, matching its tiles.
            this.Size = GetImageSize(buttonSize, touchUIMode);
            this.Margin = new Padding(0, 1, 0, 1);
            Image = _imageList.Images[_active];
            this.Name = active.ToString() + ", " + disabled.ToString() + ", " + hover.ToString();
            _state = enButtonState.Active;

            if (touchUIMode)
            {
                // Reading this.Handle creates the window handle if needed, so the listener can
                // switch off all gestures on it, long press included.
                _gestrueListener = new GestureListener(this);
                _gestrueListener.DisableAllGestures(true, this.Handle);
                _gestrueListener.DisableLongPress = true;
            }
        }

        public void SetImage(enButtonState state)
        {
            // If the button is hovered and code sets Disabled, _stateBeforeHover becomes Disabled
            // and the disabled tile shows. The later mouse leave then keeps it Disabled. Setting
            // Hover changes only the image and _state.
            if (_state == enButtonState.Hover)
                _stateBeforeHover = state;

            if (state == enButtonState.Active)
            {
                Image = _imageList.Images[_active];
                _stateBeforeHover = state;
            }
            else if (state == enButtonState.Disabled)
            {
                Image = _imageList.Images[_disabled];
                _stateBeforeHover = state;
            }
            else
                Image = _imageList.Images[_hover];
            _state = state;
        }

        /// <summary>
        /// A size value not listed here leaves the default 0x0 Size, although ImageProvider maps
        /// such values to its 64x64 strip.
        /// </summary>
        public static Size GetImageSize(enButtonSize size, bool touchUIMode = false)
        {
            Size sizeOut = new Size();

            if (size == enButtonSize.Separator)
            {
                if (!touchUIMode)
                    sizeOut = new Size(7, 26);
                else
                    sizeOut = new Size(SEPARATOR_SIZE_SMALL_X_TOUCH, 48);
            }
            else if (size == enButtonSize.Small)
            {
                if (!touchUIMode)
                    sizeOut = new Size(26, 26);
                else
                    sizeOut = new Size(48, 48);
            }
            else if (size == enButtonSize.Medium)
            {
                if (!touchUIMode)
                    sizeOut = new Size(32, 32);
                else
                    sizeOut = new Size(48, 48);
            }
            else if (size == enButtonSize.Large)
            {
                sizeOut = new Size(48, 48);
            }
            else if (size == enButtonSize.ExtraLarge)
            {
                sizeOut = new Size(64, 64);
            }

            return sizeOut;
        }

        private void imageControlButton_MouseEnter(object sender, EventArgs e)
        {
            // The state is saved before any change so that leave can restore it. A disabled button
            // keeps its disabled tile while hovered.
            _stateBeforeHover = _state;

            if (sender is PictureButton)
            {
                if ((sender as PictureButton).CurrentState == enButtonState.Active)
                    (sender as PictureButton).SetImage(enButtonState.Hover);
            }
        }

        private void imageControlButton_MouseLeave(object sender, EventArgs e)
        {
            if (sender is PictureButton)
            {
                // Any state other than Active before the hover, Hover included, is restored as
                // Disabled.
                if (_stateBeforeHover == enButtonState.Active)
                    (sender as PictureButton).SetImage(enButtonState.Active);
                else
                    (sender as PictureButton).SetImage(enButtonState.Disabled);
            }
        }

        public void UpdateButtonImages(int active, int disabled, int hover, enButtonSize buttonSize, bool touchUIMode = false)
        {
            _active = active;
            _disabled = disabled;
            _hover = hover;

            this.Size = GetImageSize(buttonSize, touchUIMode);

            // The stored indices change, but the new tiles appear only at the next SetImage call,
            // such as the next mouse enter or leave. Invalidate repaints at the new size.
            this.Invalidate();
        }

        public enButtonState CurrentState { get { return _state; } }

        protected override void OnClick(EventArgs e)
        {
            // Active and Hover buttons click normally. A disabled button raises Click only when
            // allowDisabledClicks was true.
            if(_state == enButtonState.Disabled && !_allowDisbledClicks)
                return;

            base.OnClick(e);
        }
    }
}
