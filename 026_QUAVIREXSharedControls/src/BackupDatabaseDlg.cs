/*
 * Shows a small wait dialog with a spinner and a fixed title while a caller-supplied delegate runs
 * on a background thread. Once the dialog is first shown, it widens itself to fit the title,
 * recenters the spinner, repaints, and only then starts the thread. The dialog never closes
 * itself; the work's owner must call CloseWithResult, which sets the flag that FormClosing uses to
 * tell a programmatic close from a user close. A user close without that flag asks for
 * confirmation and is cancelled on No.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace QUAVIREX.Shared.Controls
{
    public class BackupDatabaseDlg : Form
    {
        /// <summary>
        /// Run once on a new thread when the dialog is shown; if it is null, the dialog just waits
        /// for CloseWithResult.
        /// </summary>
        BackupDatabaseDelegate _bdd;
        /// <summary>
        /// Reset to false on every Shown and set only by CloseWithResult, so FormClosing skips its
        /// prompt only for closes requested through that method.
        /// </summary>
        private bool _controlledClose;
        /// <summary>
        /// Marked as a background thread when started, so it does not keep the process alive after
        /// the UI exits.
        /// </summary>
        private Thread _workerThread;

        private IContainer components;
        private Label lblTitle;
        private PictureBox pictureBoxSpinner;

        public BackupDatabaseDlg(BackupDatabaseDelegate bdd)
        {
            this._bdd = bdd;

            InitializeComponent();

            // Centers the spinner horizontally, for example (161 - 96) / 2 = 32 with the designer
            // sizes; Shown recenters it if the form is widened.
            this.pictureBoxSpinner.Location = new Point((ClientSize.Width - pictureBoxSpinner.Width) / 2, pictureBoxSpinner.Location.Y);
        }


        private void BackupDatabaseDlg_Shown(object sender, EventArgs e)
        {
            this._controlledClose = false;
            this.DialogResult = DialogResult.None;

            String title = "Backing Up Hierarchy Database...";

            using (Graphics g = this.CreateGraphics())
            {
                // Keeps a 40-pixel margin around the title, for example a 180-pixel title makes
                // the form 220 wide; the label is anchored left and right, so it stretches with
                // the form.
                SizeF sz = g.MeasureString(title, this.Font);
                if (sz.Width > (this.Width - 40))
                {
                    this.Width = (int)sz.Width + 40;
                }

                //Center the PictureBox Spinner
                Point p = new Point((ClientRectangle.Width / 2) - (pictureBoxSpinner.Width / 2), pictureBoxSpinner.Location.Y);
                pictureBoxSpinner.Location = p;
            }

            if (this.lblTitle.Text != title)
            {
                this.lblTitle.Text = title;
            }

            // Forces a paint so the title and spinner are visible before the worker starts taking
            // time.
            this.Refresh();

            if (this._bdd != null)
            {
                // Started only after the layout and repaint above, so the work never begins before
                // the dialog is on screen.
                _workerThread = new Thread(new ThreadStart(_bdd.Invoke));
                _workerThread.IsBackground = true;
                _workerThread.Start();
            }
        }

        private void BackupDatabaseDlg_Load(object sender, EventArgs e)
        {
            // Loads the spinner animation from an embedded resource in this assembly.
            Bitmap bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.updating.gif"));

            this.pictureBoxSpinner.Image = bmp;
        }

        /// <summary>
        /// Calls Close directly, so it has to run on the thread that owns the form; the flag is set
        /// first so FormClosing sees a controlled close.
        /// </summary>
        public void CloseWithResult(DialogResult result)
        {
            _controlledClose = true;

            DialogResult = result;
            Close();
        }

        private void BackupDatabaseDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Application shutdown closes the dialog without any prompt.
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }

            if (e.CloseReason == CloseReason.UserClosing)
            {
                if (_controlledClose == false)
                {
                    string message = "Your scheduled hierarchy database backup has not been completed." + Environment.NewLine +
                                    Environment.NewLine + "Are you sure you want to continue?";
                    // Answering No keeps the dialog open; Yes lets it close while the delegate's
                    // thread keeps running.
                    if (MessageBox.Show(this, message, "Backup Not Complete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No)
                    {
                        e.Cancel = true;
                    }
                }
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
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpinner)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitle.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.lblTitle.Location = new System.Drawing.Point(0, 122);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(161, 32);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "?";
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
            // BackupDatabaseDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(161, 154);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBoxSpinner);
            this.Controls.Add(this.lblTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BackupDatabaseDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.TopMost = true;
            this.UseWaitCursor = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BackupDatabaseDlg_FormClosing);
            this.Load += new System.EventHandler(this.BackupDatabaseDlg_Load);
            this.Shown += new System.EventHandler(this.BackupDatabaseDlg_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSpinner)).EndInit();
            this.ResumeLayout(false);
        }

    }
}
