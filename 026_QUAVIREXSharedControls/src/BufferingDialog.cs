/*
 * Shows a small fixed dialog with a spinner image and a message, and closes itself after a delay
 * of whole seconds plus 10 ms. The constructor lays out the controls and creates a WinForms Timer,
 * and UpdateCount sets that timer's interval from a count. The Load handler puts the embedded
 * spinner image in place and starts the timer, and the timer also starts and stops as the form is
 * shown or hidden. The first tick stops the timer, sets DialogResult to OK and hides the form,
 * which ends a ShowDialog call with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    public class BufferingDialog : Form
    {
        private QUAVIREX_log _logger;
        private Timer _bufferingTimer;
        private bool _ignoreLimit;
        private System.ComponentModel.IContainer components;
        private Label label1;
        private PictureBox pictureBoxSpinner;

        public BufferingDialog(QUAVIREX_log logger, int count, bool ignoreLimit = false)
        {
            InitializeComponent();
            _logger = logger;
            _ignoreLimit = ignoreLimit;
            _bufferingTimer = new Timer();
            _bufferingTimer.Tick += new EventHandler(timer_Tick);
            UpdateCount(count);
            // Centres the spinner horizontally: with the designed 161-pixel client width and
            // 96-pixel box, (161 - 96) / 2 = 32. Load repeats this with the client width at load
            // time.
            pictureBoxSpinner.Location = new System.Drawing.Point((ClientSize.Width - pictureBoxSpinner.Width) / 2, pictureBoxSpinner.Location.Y);
        }

        private void BufferingDialog_Load(object sender, EventArgs e)
        {
            Bitmap testFile = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.buffering.gif"));
            pictureBoxSpinner.Image = testFile;
            pictureBoxSpinner.Location = new System.Drawing.Point((ClientSize.Width - pictureBoxSpinner.Width) / 2, pictureBoxSpinner.Location.Y);
            _bufferingTimer.Start();
        }

        public string Message
        {
            get
            {
                return this.label1.Text;
            }
            set
            {
                this.label1.Text = value;
            }
        }

        public Font MessageFont
        {
            get
            {
                return this.label1.Font;
            }
            set
            {
                this.label1.Font = value;
            }
        }

        /// <summary>
        /// Converts a count of seconds to milliseconds, capped at 5 seconds unless ignoreLimit was
        /// given. For example, 8 gives 5010 ms, or 8010 ms with ignoreLimit, and 0 gives 10 ms. A
        /// count below zero gives an interval under 1, which Timer.Interval rejects with an
        /// exception.
        /// </summary>
        public void UpdateCount(int count)
        {
            int displayAdditionalSeconds = count;
            if (displayAdditionalSeconds > 5 && !_ignoreLimit)
            {
                //cap the miximm display size so the user does not have to wait too long
                displayAdditionalSeconds = 5;
            }
            _bufferingTimer.Interval = (displayAdditionalSeconds * 1000) + 10;
        }

        public int Interval
        {
            get
            {
                return _bufferingTimer.Interval;
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            _bufferingTimer.Stop();
            this.DialogResult = DialogResult.OK;
            this.Hide();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
                _bufferingTimer.Start();
            else
                _bufferingTimer.Stop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The timer is created with new Timer() rather than through components, so it is
            // disposed here separately.
            if (disposing && (_bufferingTimer != null))
            {
                _bufferingTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BufferingDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBoxSpinner = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpinner)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label1.Location = new System.Drawing.Point(0, 126);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(161, 28);
            this.label1.TabIndex = 0;
            this.label1.Text = "Buffering...";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBoxSpinner
            // 
            this.pictureBoxSpinner.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxSpinner.Location = new System.Drawing.Point(32, 12);
            this.pictureBoxSpinner.Name = "pictureBoxSpinner";
            this.pictureBoxSpinner.Size = new System.Drawing.Size(96, 96);
            this.pictureBoxSpinner.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxSpinner.TabIndex = 1;
            this.pictureBoxSpinner.TabStop = false;
            // 
            // BufferingDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(161, 154);
            this.Controls.Add(this.pictureBoxSpinner);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BufferingDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.BufferingDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpinner)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
