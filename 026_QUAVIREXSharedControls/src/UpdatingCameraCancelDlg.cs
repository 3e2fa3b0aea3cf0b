/*
 * Shows a wait dialog with a spinner, a title and a Cancel button, and runs a caller-supplied
 * delegate on a background thread once the dialog is shown. The Cancel button never stops that
 * thread or closes the form; it only sets IsCancelRequested and raises CancelRequested for the
 * owner to act on. The dialog closes only through CloseWithResult, which marshals Close onto the
 * form's thread, so it can be called from the worker. Any user close before that is silently
 * refused. The waitForInit flag is only stored here, exposed, and cleared by InitCompleted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace QUAVIREX.Shared.Controls
{
    public class UpdatingCameraCancelDlg : Form
    {
        private UpdatingDialogDisplayedDelegate _uddd;
        /// <summary>
        /// Falls back to the default title when the caller passes null or an empty string.
        /// </summary>
        private string _title;
        private bool _waitForInit;
        private bool _controlledClose;
        private Thread _updateHandlerThread;
        /// <summary>
        /// Set by the Cancel button and never reset by this class.
        /// </summary>
        private bool _cancelRequested;

        private IContainer components;
        private Label lblTitle;
        private PictureBox pictureBoxSpinner;
        private Button btnCancel;

        public delegate void CancelRequestedHandler(object sender);
        public event CancelRequestedHandler CancelRequested;
            
        public UpdatingCameraCancelDlg(UpdatingDialogDisplayedDelegate uddd, string title = null, bool waitForInit = false)
        {
            this._uddd = uddd;
            _waitForInit = waitForInit;
            if (title != null && title.Length > 0)
            {
                _title = title;
            }
            else
            {
                _title = "Updating Camera...";
            }

            InitializeComponent();

            // Centers the spinner in the designer width, (161 - 96) / 2 = 32; Shown recenters it
            // after any widening.
            this.pictureBoxSpinner.Location = new Point((ClientSize.Width - pictureBoxSpinner.Width) / 2, pictureBoxSpinner.Location.Y);            
        }

        private void UpdatingCameraCancelDlg_Shown(object sender, EventArgs e)
        {
            this._controlledClose = false;
            this.DialogResult = DialogResult.None;

            using (Graphics g = this.CreateGraphics())
            {
                // Widens the form so the title fits with a 40-pixel margin, and the anchored label
                // stretches with it.
                SizeF sz = g.MeasureString(_title, this.Font);
                if (sz.Width > (this.Width - 40))
                {
                    this.Width = (int)sz.Width + 40;
                }

                //Center the PictureBox Spinner
                Point p = new Point((ClientRectangle.Width / 2) - (pictureBoxSpinner.Width / 2), pictureBoxSpinner.Location.Y);
                pictureBoxSpinner.Location = p;

                // The Cancel button is recentered together with the spinner, so both stay in the
                // middle of a widened form.
                Point p2 = new Point((ClientRectangle.Width / 2) - (btnCancel.Width / 2), btnCancel.Location.Y);
                btnCancel.Location = p2;
            }

            if (this.lblTitle.Text != _title)
            {
                this.lblTitle.Text = _title;
            }

            this.Refresh();

            if (this._uddd != null)
            {                
                // Started after the repaint, as a background thread so that it cannot keep the
                // process alive.
                _updateHandlerThread = new Thread(new ThreadStart(_uddd.Invoke));
                _updateHandlerThread.IsBackground = true;
                _updateHandlerThread.Start();
            }
        }

        private void UpdatingCameraCancelDlg_Load(object sender, EventArgs e)
        {            
            Bitmap bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.updating.gif"));

            this.pictureBoxSpinner.Image = bmp;
        }

        public bool ControlledClose
        {
            get
            {
                return this._controlledClose;
            }
        }

        /// <summary>
        /// The flag and the result are set before Close runs, so FormClosing lets this close
        /// through.
        /// </summary>
        public void CloseWithResult(DialogResult result)
        {
            _controlledClose = true;
            DialogResult = result;

            try
            {
                // Invoke runs Close on the form's thread and waits for it; any exception from it,
                // such as a missing window handle, is caught and ignored.
                this.Invoke(new Action(() => this.Close()));
            }
            catch (Exception error){
                String error_text = error.Message;
            }
        }

        public bool WaitingForInit
        {
            get
            {
                return _waitForInit;
            }
        }

        public void InitCompleted()
        {
            _waitForInit = false;
        }

        /// <summary>
        /// Sets the label directly, so it has to be called on the form's thread.
        /// </summary>
        public void UpdateLabel (string label)
        {
            lblTitle.Text = label;
        }

        private void UpdatingCameraCancelDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }

            // we do not want this to not close without command...?
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Every user close is refused until CloseWithResult has been called, with no
                // prompt.
                if (this._controlledClose == false)
                {
                    e.Cancel = true;
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            _cancelRequested = true;
            // Handlers run on the UI thread right after the flag is set; with no subscribers, only
            // the flag records the request.
            this.CancelRequested?.Invoke(this);
        }

        public bool IsCancelRequested
        {
            get
            {
                return this._cancelRequested;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.pictureBoxSpinner = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpinner)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitle.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.lblTitle.Location = new System.Drawing.Point(0, 123);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(161, 32);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Updating Camera...";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblTitle.UseWaitCursor = true;
            // 
            // pictureBoxSpinner
            // 
            this.pictureBoxSpinner.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxSpinner.Location = new System.Drawing.Point(33, 12);
            this.pictureBoxSpinner.Name = "pictureBoxSpinner";
            this.pictureBoxSpinner.Size = new System.Drawing.Size(96, 96);
            this.pictureBoxSpinner.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBoxSpinner.TabIndex = 2;
            this.pictureBoxSpinner.TabStop = false;
            this.pictureBoxSpinner.UseWaitCursor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(43, 161);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // UpdatingCameraCancelDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(161, 190);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.pictureBoxSpinner);
            this.Controls.Add(this.lblTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdatingCameraCancelDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.TopMost = true;
            this.UseWaitCursor = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdatingCameraCancelDlg_FormClosing);
            this.Load += new System.EventHandler(this.UpdatingCameraCancelDlg_Load);
            this.Shown += new System.EventHandler(this.UpdatingCameraCancelDlg_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpinner)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
