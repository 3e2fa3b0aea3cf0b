/*
 * Draws a picture-box button made of a mode image with an arrow strip beside it, and lets the user
 * pick one of several modes from a context menu. The constructor stores per-mode image lists and
 * descriptions, sizes the control, draws the first image and fills the menu with one item per
 * mode, each tagged with its index. BuildButtonImage composites the image for a visual state, and
 * mouse enter and leave, SetState, SetMode, Disable and Reenable all redraw through it. A click
 * left of the mode image's width calls the main-button delegate, and a click elsewhere opens the
 * menu. Picking a menu item changes the mode, redraws the button and reports the new mode through
 * the state-changed delegate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    public class EnableDisableDropDownButton : PictureBox
    {
        QUAVIREX_log _logger;
        private bool _allowMasterClick = true;

        /// <summary>
        /// Per-mode lists read by _currentMode. Each mode needs an entry in _imgIdx, _imgIdxHover,
        /// _descriptions and _imgIdxDropDown; the two disable lists fall back to entry 0 when they
        /// are shorter.
        /// </summary>
        List<enImageIndexSmall> _imgIdx;
        List<enImageIndexSmall> _imgIdxHover;
        List<enImageIndexSmall> _imgIdxDisable;
        List<enImageIndexSmall> _imgIdxDisableHover;
        List<string> _descriptions;
        List<enImageIndexExtraSmall> _imgIdxDropDown;
        ImageList _imageList_button;
        ImageList _imageList_aux;
        ImageList _imageList_items;

        /// <summary>
        /// Holds only resting states (Enable, Disable, Inactive). Hover states are drawn but never
        /// stored here, so leaving the control can redraw the resting image.
        /// </summary>
        enEnableDisableButtonState _currentState;
        /// <summary>
        /// Zero-based mode index into the per-mode lists, set from defValue, a menu item Tag or
        /// SetMode; it must stay below _imgIdx.Count for the image lookups to succeed.
        /// </summary>
        int _currentMode;
        /// <summary>
        /// Together with _prevEnabledState, lets Reenable return to the resting state that Disable
        /// recorded.
        /// </summary>
        bool _disabledState;
        enEnableDisableButtonState? _prevEnabledState;

        MainButtonClickedDelegate _mbcd;
        DropDownStateChanged _ddsc;
        /// <summary>
        /// Raised with the menu strip as its argument each time the context menu has opened.
        /// </summary>
        public DropDownButtonOpenedDelegate DropDownOpened;

        ContextMenuStrip _ms;

        /// <summary>
        /// Each size pair is used both for the control and for the composite bitmap, so image parts
        /// drawn beyond it are clipped.
        /// </summary>
        bool _touchUIMode;
        const int BUTTON_SIZE_X = 34;  //includes drop down button
        const int BUTTON_SIZE_Y = 26;  //includes drop down button
        const int BUTTON_SIZE_X_TOUCH = 70;  //includes drop down button
        const int BUTTON_SIZE_Y_TOUCH = 48;  //includes drop down button

        /// <summary>
        /// defValue is the starting mode index. ddsc receives the mode index after each menu pick,
        /// and mbcd is called for clicks over the mode image. touchUIMode selects the larger size
        /// and an 18-pixel menu font.
        /// </summary>
        public EnableDisableDropDownButton(List<enImageIndexSmall> imgIdx, List<enImageIndexSmall> imgIdxHover, List<enImageIndexSmall> imgIdxDisable, List<enImageIndexSmall> imgIdxDisableHover, List<string> descriptions, List<enImageIndexExtraSmall> imgIdxDropDown, int defValue, ImageList imageList_button, ImageList imageList_items, ImageList imageList_aux, DropDownStateChanged ddsc, MainButtonClickedDelegate mbcd, bool touchUIMode = false)
        {
            _imgIdx = imgIdx;
            _imgIdxHover = imgIdxHover;
            _imgIdxDisable = imgIdxDisable;
            _imgIdxDisableHover = imgIdxDisableHover;
            _descriptions = descriptions;
            _imgIdxDropDown = imgIdxDropDown;
            _imageList_button = imageList_button;
            _imageList_items = imageList_items;
            _imageList_aux = imageList_aux;
            _currentMode = defValue;
            _ddsc = ddsc;
            _mbcd = mbcd;
            _touchUIMode = touchUIMode;

            this.MouseEnter += imageControlButton_MouseEnter;
            this.MouseLeave += imageControlButton_MouseLeave;

            _ms = new ContextMenuStrip();
            _ms.Opened += _ms_Opened;
            if (!touchUIMode)
            {
                this.Size = new Size(BUTTON_SIZE_X, BUTTON_SIZE_Y);
            }
            else
            {
                this.Size = new Size(BUTTON_SIZE_X_TOUCH, BUTTON_SIZE_Y_TOUCH);
                _ms.Font = new System.Drawing.Font("Segoe UI", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            }

            this.Margin = new Padding(0, 1, 0, 1);
            // The first image is always drawn in the Enable state, which also sets _currentState
            // to Enable.
            BuildButtonImage(enEnableDisableButtonState.Enable);
            this.Click += DropDownButton_Click;

            // Builds one menu item per mode, with the Tag holding the mode index that
            // menuItem_Click and the checkmark loop read back. The loop runs to _imgIdx.Count, so
            // _descriptions and _imgIdxDropDown need at least that many entries.
            for (int i = 0; i < _imgIdx.Count; i++)
            {
                ToolStripMenuItem tsmi = new ToolStripMenuItem(_descriptions[i], _imageList_items.Images[(int)_imgIdxDropDown[i]]);
                tsmi.Tag = i;
                tsmi.Click += menuItem_Click;
                _ms.Items.Add(tsmi);
            }

            // Setting the strip as the control's ContextMenuStrip also lets WinForms open it on a
            // right click.
            this.ContextMenuStrip = _ms;
        }

        private void _ms_Opened(object sender, EventArgs e)
        {
            DropDownOpened?.Invoke(sender);
        }

        private void LogStatus(string hdr)
        {
        }


        public void SetState(enEnableDisableButtonState state)
        {
            BuildButtonImage(state);
            LogStatus("EnableDisableOptionButton.SetState(" + state.ToString() + ")");
        }

        /// <summary>
        /// When set, replaces the mode image in the Inactive state; the value is cast to the image
        /// index type and used directly as an index into the button image list.
        /// </summary>
        int? _inactiveImageIndex;
        public int? SetInactiveImageIndex
        {
            get { return _inactiveImageIndex; }
            set { _inactiveImageIndex = value; }
        }

        /// <summary>
        /// Composites two bitmaps side by side: the mode image at the left edge and an aux image
        /// starting at the mode image's width. Example: a mode image 24 pixels wide in the 34x26
        /// bitmap puts the aux image at x = 24, leaving 10 pixels for it.
        /// </summary>
        private void BuildButtonImage(enEnableDisableButtonState state)
        {
            int btnSizeX, btnSizeY;
            if (!_touchUIMode)
            {
                btnSizeX = BUTTON_SIZE_X;
                btnSizeY = BUTTON_SIZE_Y;
            }
            else
            {
                btnSizeX = BUTTON_SIZE_X_TOUCH;
                btnSizeY = BUTTON_SIZE_Y_TOUCH;
            }

            Bitmap bmComposite = new Bitmap(btnSizeX, btnSizeY);
            Bitmap bm1;
            Bitmap bm2;
            // Only the resting branches update _currentState, and hover branches change just the
            // image. Aux image 1 goes with resting states and aux image 2 with hover states.
            if (state == enEnableDisableButtonState.Enable)
            {
                bm1 = _imageList_button.Images[(int)_imgIdx[_currentMode]] as Bitmap;
                bm2 = _imageList_aux.Images[1] as Bitmap;
                _currentState = state;
            }
            else if (state == enEnableDisableButtonState.EnableHover)
            {
                bm1 = _imageList_button.Images[(int)_imgIdxHover[_currentMode]] as Bitmap;
                bm2 = _imageList_aux.Images[2] as Bitmap;
            }
            else if (state == enEnableDisableButtonState.Disable)
            {
                // Falls back to entry 0 when the disable list is shorter than the mode index; for
                // example, mode 2 with a one-entry list uses entry 0.
                int ids = _currentMode < _imgIdxDisable.Count ? _currentMode : 0;
                bm1 = _imageList_button.Images[(int)_imgIdxDisable[ids]] as Bitmap;
                bm2 = _imageList_aux.Images[1] as Bitmap;
                _currentState = state;
            }
            else if (state == enEnableDisableButtonState.DisableHover)
            {
                int ids = _currentMode < _imgIdxDisableHover.Count ? _currentMode : 0;
                bm1 = _imageList_button.Images[(int)_imgIdxDisableHover[ids]] as Bitmap;
                bm2 = _imageList_aux.Images[2] as Bitmap;
            }
            else if (state == enEnableDisableButtonState.Inactive)
            {
                // Uses the index from SetInactiveImageIndex when one is set, and the normal mode
                // image otherwise.
                int ndx = (int)(_inactiveImageIndex.HasValue ? (enImageIndexSmall)_inactiveImageIndex.Value : _imgIdx[_currentMode]);
                bm1 = _imageList_button.Images[ndx] as Bitmap;
                bm2 = _imageList_aux.Images[1] as Bitmap;
                _currentState = state;
            }
            else
            {
                throw new Exception("EnableDisableOptionButton - unrecognized state");
            }

            int x1, x2, y1, y2, w1, h1, w2, h2;
            x1 = 0;
            y1 = 0;
            x2 = 0;
            y2 = 0;
            w1 = bm1.Width;
            h1 = bm1.Height;
            w2 = bm2.Width;
            h2 = bm2.Height;
            using (Graphics g = Graphics.FromImage(bmComposite))
            {
                g.DrawImage(bm1, x1, y1, w1, h1);
                g.DrawImage(bm2, x2 + w1, y2, w2, h2);
            }
            Image = bmComposite;

            LogStatus("EnableDisableOptionButton.BuildButtonImage(" + state.ToString() + ")");
        }

        /// <summary>
        /// Switches a resting state to its hover image. Inactive is redrawn unchanged, so an
        /// inactive button shows no hover.
        /// </summary>
        private void imageControlButton_MouseEnter(object sender, EventArgs e)
        {
            if (sender is EnableDisableOptionButton)
            {
                if (!(sender as EnableDisableOptionButton).Enabled)
                    return;
            }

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

        /// <summary>
        /// Redraws the stored resting state, undoing the hover image that MouseEnter drew.
        /// </summary>
        private void imageControlButton_MouseLeave(object sender, EventArgs e)
        {
            if (sender is EnableDisableOptionButton)
            {
                if (!(sender as EnableDisableOptionButton).Enabled)
                    return;
            }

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

        public enEnableDisableButtonState CurrentState { get { return _currentState; } }

        public bool AllowMasterClick
        {
            get { return _allowMasterClick; }
            set { _allowMasterClick = value; }
        }

        /// <summary>
        /// Inactive buttons ignore clicks. Otherwise the menu checkmarks are first refreshed to
        /// mark the current mode, so any menu shown below is up to date.
        /// </summary>
        private void DropDownButton_Click(object sender, EventArgs e)
        {
            if (_currentState == enEnableDisableButtonState.Inactive)
                return;

            LogStatus("EnableDisableOptionButton.DropDownButton_Click");

            foreach (ToolStripMenuItem item in _ms.Items)
            {
                item.Checked = ((int)item.Tag == _currentMode);
            }

            // Only mouse clicks go further; a Click raised without MouseEventArgs does nothing
            // more.
            MouseEventArgs me = e as MouseEventArgs;
            if (me != null)
            {
                // The split point is the width of mode 0's image. Example: with a 24-pixel-wide
                // image, a click at X = 10 runs the main action and a click at X = 28 opens the
                // menu.
                int w1 = (_imageList_button.Images[(int)_imgIdx[0]] as Bitmap).Width;

                if ((!_touchUIMode && me.X < w1) ||
                    (_touchUIMode && me.X < w1))
                {
                    // In touch mode, a right click on the mode image opens the menu instead of
                    // running the main action.
                    if (_touchUIMode && (e as MouseEventArgs).Button == MouseButtons.Right)
                    {
                        // The menu is placed at the cursor's screen position rather than relative
                        // to the control.
                        _ms.Show(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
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
                    _ms.Show(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
                }
            }

        }

        public bool DisabledState { get { return _disabledState; } }

        /// <summary>
        /// Does nothing unless Disable has run and recorded a previous state. In that case it
        /// redraws that state and clears the disabled flag.
        /// </summary>
        public void Reenable()
        {
            if (!_disabledState)
                return;

            if (!_prevEnabledState.HasValue)
                return;

            BuildButtonImage(_prevEnabledState.Value);
            _disabledState = false;
            LogStatus("EnableDisableOptionButton.Reenable");
        }

        /// <summary>
        /// The resting state is recorded only when the button is not already disabled, so repeated
        /// calls keep the state from before the first one. Drawing Inactive also makes
        /// DropDownButton_Click ignore clicks.
        /// </summary>
        public void Disable()
        {
            if (!_disabledState)
                _prevEnabledState = _currentState;

            if (_prevEnabledState == enEnableDisableButtonState.Disable)
            {
                BuildButtonImage(enEnableDisableButtonState.Inactive);
            }
            else
            {
                BuildButtonImage(enEnableDisableButtonState.Inactive);
            }

            _disabledState = true;
            LogStatus("EnableDisableOptionButton.Disable");
        }

        /// <summary>
        /// The Tag set in the constructor becomes the new mode. The image is redrawn in the current
        /// resting state, then the mode is passed to _ddsc, which must be non-null here.
        /// </summary>
        private void menuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem clickedItem = sender as ToolStripMenuItem;
            if (clickedItem != null)
            {
                _currentMode = (int)clickedItem.Tag;
            }

            BuildButtonImage(_currentState);
            _ddsc(_currentMode);
        }

        /// <summary>
        /// Unlike a menu pick, this does not call _ddsc; the menu checkmarks catch up on the next
        /// click.
        /// </summary>
        public void SetMode(int mode)
        {
            _currentMode = mode;
            BuildButtonImage(_currentState);
        }
    }
}
