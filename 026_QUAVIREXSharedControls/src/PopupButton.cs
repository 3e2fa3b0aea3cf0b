/*
 * Borderless form, hidden from the taskbar, holding one flat button that fills it and sized to the
 * system caption button; the button's click, hover and leave are raised again as
 * PopupButtonClicked, PopupButtonHover and PopupButtonLeave with the form itself as sender.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    //  A borderless popup button form sized like a caption button
    public partial class PopupButton : Form
    {
        public event PopupButtonActionHandler PopupButtonClicked;
        public event PopupButtonActionHandler PopupButtonHover;
        public event PopupButtonActionHandler PopupButtonLeave;

        public PopupButton()
        {
            InitializeComponent();

            BackColor = System.Drawing.SystemColors.ControlLightLight;
            button.BackColor = BackColor;
            button.FlatAppearance.BorderColor = BackColor;

            // MaximumSize keeps the form from growing past the caption button size.
            Size = SystemInformation.CaptionButtonSize;
            MaximumSize = SystemInformation.CaptionButtonSize;
        }
        
        private void button_Click(object sender, EventArgs e)
        {
            // Nothing is raised when no handler is attached.
            if (PopupButtonClicked != null)
                PopupButtonClicked(this);
        }

        public Size StandardSize
        {
            // returns the size of the caption button
            get { return SystemInformation.CaptionButtonSize; }
        }

        public delegate void PopupButtonActionHandler(object sender);
        
        private void button_MouseHover(object sender, EventArgs e)
        {
            if (PopupButtonHover != null)
                PopupButtonHover(this);
        }

        private void button_MouseLeave(object sender, EventArgs e)
        {
            if (PopupButtonLeave != null)
                PopupButtonLeave(this);
        }
    }
}
