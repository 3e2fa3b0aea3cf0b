/*
 * A small dialog tied to a PlaybackQueue. The constructor subscribes to the queue's
 * BufferHoldChanged event, and the handler hides the dialog once the hold ends. When the user
 * closes the window, the close is cancelled and turned into a hide, and _closeClicked records it
 * so callers can read CloseClicked and stop waiting. Showing the dialog again, or a hold ending
 * while it is visible, clears that flag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace QUAVIREX.Shared.Controls
{
    public partial class BufferingDialogPbQ : Form
    {
        private LorraRex.QUAVIREX_log _logger;

        private PlaybackQueue _pbq;
        private bool _closeClicked;

        public BufferingDialogPbQ(LorraRex.QUAVIREX_log logger, PlaybackQueue pbq)
        {
            InitializeComponent();

            _logger = logger;
            _pbq = pbq;
            _pbq.BufferHoldChanged += new PlaybackQueue.BufferHoldChangedHandler(_pbq_BufferHoldChanged);
            // Centres the spinner horizontally and keeps the designer's Y. With the designer sizes
            // this gives (161 - 96) / 2 = 32 by integer division.
            pictureBoxSpinner.Location = new System.Drawing.Point((this.ClientSize.Width - pictureBoxSpinner.Width) / 2, pictureBoxSpinner.Location.Y);
        }

        private void _pbq_BufferHoldChanged(object sender, bool holding, int stops)
        {
            if ((!holding) && (this.Visible))
            {
                // reset the close flag in case the 'close' was clicked previously
                _closeClicked = false;
                // Invoke runs the Hide on the form's UI thread and waits for it to finish, which
                // lets this handler run on whichever thread raises the event.
                this.Invoke((Action)(() => { this.Hide(); }));
            }
        }

        private void BufferingDialogPbQ_Load(object sender, EventArgs e)
        {
            Bitmap bmp = new Bitmap(GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.buffering.gif"));
            pictureBoxSpinner.Image = bmp;

            // Centres the spinner again after the image is set, using the client width as it
            // stands at Load.
            pictureBoxSpinner.Location = new System.Drawing.Point((this.ClientSize.Width - pictureBoxSpinner.Width) / 2, pictureBoxSpinner.Location.Y);
        }

        /// <summary>
        /// property to set/change the buffering message
        /// </summary>
        public string Message
        {
            get => label1.Text;
            set { label1.Text = value; }
        }

        /// <summary>
        /// property to set/change the buffering message font
        /// </summary>
        public System.Drawing.Font MessageFont
        {
            get => label1.Font;
            set { label1.Font = value; }
        }

        /// <summary>
        /// Returns whether the window close button is clicked or not
        /// 
        /// Don't wait for buffer to finish if it is already clicked
        /// </summary>
        public bool CloseClicked => _closeClicked;

        private void BufferingDialogPbQ_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close requested through Application.Exit goes ahead unchanged. Close reasons other
            // than a user close also fall through without being cancelled.
            if(e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }

            // A user close is cancelled and becomes a hide, so the same instance can be shown
            // again. The flag lets waiting code give up on the buffer.
            if(e.CloseReason == CloseReason.UserClosing)
            {
                _closeClicked = true;
                e.Cancel = true;

                Hide();
            }
        }

        private void BufferingDialogPbQ_VisibleChanged(object sender, EventArgs e)
        {
            if(Visible)
            {
                _closeClicked = false;
            }
        }
    }
}
