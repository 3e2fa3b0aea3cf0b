/*
 * Shows a small modal progress window while a BackgroundWorker creates or updates a hierarchy
 * database, then reports the outcome through DialogResult. A caller uses PrepareDatabase or
 * PrepareExportDatabase. Each stores the database key, target version and the create-or-update
 * choice in fields, starts the worker and blocks in ShowDialog. DoWork passes the worker to
 * HierarchyAccess, and ProgressUpdate copies reported percentages into the bar. On completion the
 * dialog sets OK, or Abort after showing the error, and closes itself; FormClosing refuses any
 * other close except an application exit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Hierarchy;

namespace QUAVIREX.Shared.Controls
{
    public class PreparingDatabaseDlg : System.Windows.Forms.Form
    {
        #region Types of Data

        #region Fields
        /// <summary>
        /// Created once in the constructor and shared by both Prepare methods; RunWorkerAsync
        /// throws InvalidOperationException while a run is still busy, so an instance prepares one
        /// database at a time.
        /// </summary>
        BackgroundWorker _processThread = null;
        int _dbID;
        Version _currentVersion;
        /// <summary>
        /// Read by DoWork on the worker thread, so every Prepare method sets it, together with the
        /// key and version, before calling RunWorkerAsync.
        /// </summary>
        bool _upgrade;

        #endregion  // Fields
        #endregion   // Types of Data

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PreparingDatabaseDlg"/> class.
        /// </summary>
        public PreparingDatabaseDlg()
        {
            InitializeComponent();

            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += ProgressUpdate;
            _processThread.DoWork += DoWork;
            _processThread.RunWorkerCompleted += processImages_RunWorkerCompleted;
            _processThread.WorkerSupportsCancellation = true;
            // Calling ReportProgress on this worker throws InvalidOperationException unless this
            // flag is true.
            _processThread.WorkerReportsProgress = true;
        }
        #endregion  // Constructors

        #region Methods
        #region Public Methods
        #region Void Methods

        /// <summary>
        /// Prepares the database.
        /// </summary>
        /// <param name="dbID">The db ID.</param>
        /// <param name="currentVersion">The current version.</param>
        public void PrepareDatabase(int dbID, Version currentVersion)
        {
            _dbID = dbID;
            _currentVersion = currentVersion;
            string dbVersionString = Hierarchy.HierarchyAccess.GetDBVersion(dbID);
            _upgrade = false;

            // Update only when a stored version exists and is lower: a stored "2.1" against
            // current 2.3 sets true, while a null or empty string means a create. A string that
            // Version cannot parse throws here, before the dialog opens.
            if (!string.IsNullOrEmpty(dbVersionString) && (new Version(dbVersionString) < _currentVersion))
                _upgrade = true;

            if (_upgrade)
                labelDescription.Text = "Updating QUAVIREX Database";
            else
                labelDescription.Text = "Preparing QUAVIREX Database";

            progressBar.Value = 0;
            // The worker starts before ShowDialog, which blocks until the completion handler
            // closes the form; progress and completion events are handled on this UI thread while
            // the dialog's message loop runs.
            _processThread.RunWorkerAsync();
            this.ShowDialog();
        }

        /// <summary>
        /// Prepares the export database.
        /// </summary>
        /// <param name="dbID">The db ID.</param>
        /// <param name="currentVersion">The current version.</param>
        public void PrepareExportDatabase(int dbID, Version currentVersion)
        {
            _dbID = dbID;
            _currentVersion = currentVersion;
            labelDescription.Text = "Preparing Export Database";
            // Export preparation never reads the stored version and always goes down the create
            // branch in DoWork.
            _upgrade = false;

            progressBar.Value = 0;
            _processThread.RunWorkerAsync();
            this.ShowDialog();
        }
        #endregion  // Void Methods
        #endregion  // Public Methods

        #region Private Methods
        #region Void Methods
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            // An exception thrown by either call is caught by BackgroundWorker and arrives as
            // e.Error in the completion handler, which turns it into Abort.
            if (_upgrade)
                Hierarchy.HierarchyAccess.UpdateDatabase(worker, _dbID, _currentVersion);
            else
                Hierarchy.HierarchyAccess.CreateDatabase(worker, _dbID, _currentVersion);
        }

        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            // The designer leaves the bar at its default 0 to 100 range, so a reported percentage
            // outside that range throws here.
            progressBar.Value = e.ProgressPercentage;
        }

        private void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Setting OK, or Abort when the work failed, first is what lets FormClosing allow this close.
            // Abort tells DatabaseAccessUI not to open the database.
            if (e.Error != null)
                MessageBox.Show(this, e.Error.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            this.DialogResult = (e.Error != null) ? DialogResult.Abort : DialogResult.OK;
            this.Close();
        }

        private void PreparingDatabaseDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Application.Exit must be able to close the dialog even while the work is still
            // running.
            if (e.CloseReason == CloseReason.ApplicationExitCall)
                return;

            // Prevent Cancel/Escape key or 'X' button
            if (this.DialogResult != DialogResult.OK && this.DialogResult != DialogResult.Abort)
                e.Cancel = true;
        }
        #endregion  // Void Methods
        #endregion  // Private Methods
        #endregion  // Methods

        #region Methods -- Framework Generated
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDescription = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(61, 22);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(167, 23);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "Preparing QUAVIREX Database";
            this.labelDescription.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(58, 59);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(174, 23);
            this.progressBar.TabIndex = 1;
            // 
            // PreparingDatabaseDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(284, 103);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelDescription);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "PreparingDatabaseDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Preparing Database";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PreparingDatabaseDlg_FormClosing);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion // Methods -- Framework Generated

        #region Fields -- Framework Generated
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.ProgressBar progressBar;
        #endregion   // Fields -- Framework Generated
    }
}
