/*
 * Shows a progress dialog while a camera recording downloads on a worker thread, then closes
 * itself with a DialogResult that reports the outcome. OnLoad subscribes to the feed's events,
 * calls PreventSleep and starts DoDownload, which passes GetUserAnswer and ShowVisibleWarning to
 * DownloadStart as callbacks. Each progress event becomes a percentage and a frame-count text in a
 * queue, and a 250 ms timer shows only the newest entry on the UI thread. The completion, unplug
 * and fatal-failure handlers set DialogResult and close the form, and OnFormClosing undoes the
 * subscriptions, the timer and the sleep block. On completion, one comma-separated record is
 * appended to an optional info file, with a header line first when the file is new.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Collections.Concurrent;
using System.Reflection;
using System.Drawing;
using System.Timers;

using LorraRex;

namespace ModalAnalysis.CameraSupport
{
    public class DownloadRecording : Form
    {
        private QUAVIREX_log                         _logger;
        private QUAVIREX.Common.UI.ICameraActions    _feed;
        private string                          _outputFile;
        private QUAVIREX.Common.UI.UserRecProps      _userProps;
        private float                           _actualFramerate;
        /// <summary>
        /// Path of the file that _feed_DownloadComplete appends a record to; null skips that step.
        /// </summary>
        private string                          _infoFile;
        /// <summary>
        /// Last write time of the executing assembly's file, added as a buildDate column to every
        /// info record.
        /// </summary>
        private DateTime                        _buildDate;
        /// <summary>
        /// Static, so every instance shares one timer. Each new dialog replaces it in
        /// InitUpdateTimer, and the timer is disposed in OnFormClosing when the dialog closes.
        /// </summary>
        private static System.Timers.Timer      _timerProgUpdate;
        private uint?                           _turboOverride;
        //
        private Thread _downloadThread;

        // The driver calls a callback to update the UI after every successive frame that we download.  In a
        //  multi-camera system, an update will come for each camera.  That means tens of thousands of UI
        //  updates in rapid succession, and the UI cannot keep up.  To work around this problem, the
        //  callback only adds entries to a thread-safe queue, and the UI is updated on a timer event.
        //  Here are the declarations:

        public class DownloadProgressInfo
        {
            /// <summary>
            /// Already clamped to 0–100 when enqueued, so it can go straight into
            /// progressBar.Value.
            /// </summary>
            public int percent;
            public string strDebug;
            /// <summary>
            /// Text of the form "updated / total" frames, shown in labelDetails.
            /// </summary>
            public string strDetails;

            public DownloadProgressInfo(int pct, string debug, string details)
            {
                this.percent   = pct;
                this.strDebug  = debug;
                this.strDetails = details;
            }
        }

        //  Here's the queue:
        protected ConcurrentQueue<DownloadProgressInfo> _progressInfoQueue;

        private System.ComponentModel.IContainer components;
        private ProgressBar progressBar;
        private Button buttonCancel;
        private Label labelAction;
        private Label labelDetails;
        private Panel pnlWarning;
        private ToolTip toolTip;
        private Label labelDebug;
        private Button buttonForceError;


        /// <summary>
        /// Setting Enabled starts the Elapsed events; these helpers are static because the timer
        /// field is static.
        /// </summary>
        static private void StartUpdateTimer()
        {
            _timerProgUpdate.Enabled = true;
        }
        static private void StopUpdateTimer()
        {
            _timerProgUpdate.Enabled = false;
        }


        public DownloadRecording(QUAVIREX_log logger, QUAVIREX.Common.UI.ICameraActions feed, string outputFile, QUAVIREX.Common.UI.UserRecProps userProps, string infoFile, float actualFramerate)
        {
            // Must run first: the labels and panel set below exist only after it.
            InitializeComponent();

            _logger       = logger;
            _feed         = feed;
            _outputFile   = outputFile;
            _userProps    = userProps;
            _actualFramerate = actualFramerate;
            _infoFile     = infoFile;
            // Clears the designer's placeholder texts.
            labelDetails.Text = string.Empty;
            labelDebug.Text = string.Empty;

            FileInfo fi = new FileInfo(Assembly.GetExecutingAssembly().Location);
            _buildDate = fi.LastWriteTime;
            pnlWarning.Visible = false;
            // The force-error button stays hidden, so its click handler is reached only if
            // something makes it visible.
            buttonForceError.Visible = false;

            //  Event handlers to update the UI
            _progressInfoQueue = new ConcurrentQueue<DownloadProgressInfo>();
            InitUpdateTimer();
            // The timer starts before the window handle exists; the tick handler checks
            // IsHandleCreated before it invokes.
            StartUpdateTimer();
        }

        void InitUpdateTimer()
        {
            // At 250 ms the labels change at most four times a second. Elapsed is raised on a
            // thread-pool thread, which is why the tick handler uses Invoke.
            _timerProgUpdate = new System.Timers.Timer(250);
            // Hook up the Elapsed event for the timer. 
            _timerProgUpdate.Elapsed += timerProgUpdate_Tick;
            _timerProgUpdate.AutoReset = true;            
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            pnlWarning.Visible = false;

            // Subscribed once the form loads and removed again in OnFormClosing. These events may
            // be raised off the UI thread, so the handlers marshal through Invoke.
            _feed.DownloadProgressUpdate += _feed_DownloadProgressUpdate;
            _feed.DownloadComplete       += _feed_DownloadComplete;
            _feed.DownloadCancelled      += _feed_DownloadCancelled;
            _feed.FatalDownloadFailure   += _feed_FatalDownloadFailure;
            _feed.CameraUnplugged        += _feed_CameraUnplugged;

            // Download the video from the camera...
            NativeMethods.PreventSleep();
            // The download runs on its own thread, so OnLoad returns and the dialog keeps pumping
            // messages, which the worker's Invoke calls need. PreventSleep above is paired with
            // AllowSleep in OnFormClosing.
            _downloadThread = new Thread(DoDownload);
            _downloadThread.Start();
        }

        private void DoDownload()
        {
            // A false return means the download could not start; nothing else would close the
            // dialog then, so it reports Abort and closes itself.
            if(! _feed.DownloadStart(_outputFile, _userProps, GetUserAnswer, ShowVisibleWarning, _turboOverride, false, _actualFramerate, true))
            {
                // The download runs on its own thread, so the user interface is updated through Invoke.
                this.Invoke(new Action(() =>
                {
                    DialogResult = System.Windows.Forms.DialogResult.Abort;
                    MessageBox.Show("Error initializing download of recording", "Download Aborted");
                    Close();
                }));
            }
        }

        // Wraps calls to MessageBox.Show(...)
        private DialogResult GetUserAnswer(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Invoke blocks the calling thread until the message box is dismissed, so rslt holds
            // the user's answer by the time it is returned.
            var rslt = DialogResult.None;
            this.Invoke(new Action(() =>
            {
                rslt = MessageBox.Show(this, message, title, buttons, icon);
            }));

            return rslt;
        }

        private void ShowVisibleWarning(string message)
        {
            // Invoke throws when there is no handle or the form is disposed; warnings that arrive
            // then are dropped.
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.Invoke(new Action(() =>
                {
                    // The tooltip holds only the latest message; the icon stays visible until the
                    // cancel handler hides it.
                    toolTip.SetToolTip(pnlWarning, message);
                    pnlWarning.Visible = true;
                }));
            }
        }

        /// <summary>
        /// Maps the final state to DialogResult, appends the info record, then closes. An unknown
        /// state throws before the record is written or the form is closed.
        /// </summary>
        private void _feed_DownloadComplete(object sender, QUAVIREX.Common.DownloadCompleteState state, string info, string infoHdr)
        {
            switch (state)
            {
                case QUAVIREX.Common.DownloadCompleteState.Success: 
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                    break;
                case QUAVIREX.Common.DownloadCompleteState.Cancelled:   
                    DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    break;
                case QUAVIREX.Common.DownloadCompleteState.Failed:      
                    DialogResult = System.Windows.Forms.DialogResult.Abort;
                    break;
                default:
                    throw new Exception("DownloadRecording._feed_DownloadComplete - Unrecognized state");
            }
   
            // Any I/O failure while writing the record is ignored, so the dialog still closes.
            try
            {
                if (_infoFile != null)
                {
                    // A buildDate column is added to both lines; the value is the assembly time in
                    // yyyy/MM/dd HH:mm:ss.fff, wrapped in single quotes.
                    infoHdr += ",buildDate";
                    info += ",'" + _buildDate.ToString("yyyy/MM/dd HH:mm:ss.fff") + "'";

                    // The header is written only when the file is new, so later downloads add rows
                    // under a single header. Append mode creates the file if it is missing.
                    if(! File.Exists(_infoFile))
                    {
                        // Write header and a record
                        StreamWriter writer = new StreamWriter(_infoFile, true);
                        writer.WriteLine(infoHdr);
                        writer.WriteLine(info);
                        writer.Close();
                    }
                    else
                    {
                        // Write a record
                        StreamWriter writer = new StreamWriter(_infoFile, true);
                        writer.WriteLine(info);
                        writer.Close();
                    }
                }
            }
            catch(Exception)
            {
                // just supress the exception
            }

            try
            {
                // Same handle and disposal guard as in ShowVisibleWarning.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.Invoke(new Action(() =>
                    {
                        Close();
                    }));
                }
            }
            catch (Exception)
            {
                // just supress the exception
            }
        }

        private void _feed_CameraUnplugged(object sender)
        {
            // No sets this outcome apart from the OK, Cancel and Abort results of the other
            // handlers.
            DialogResult = System.Windows.Forms.DialogResult.No;

            //  Show this error message for some types of camera feeds.
            bool showErrorBox = false;
            // The error box appears only for a FastecModalFeed whose IsModalTrigger is false.
            if (_feed is FastecModalFeed && !((FastecModalFeed)_feed).IsModalTrigger)
            {
                showErrorBox = true;
            }

            if (showErrorBox)
            {
                // This box has no owner and is shown before Close is invoked, so the dialog stays
                // open until the user dismisses it.
                System.Windows.Forms.MessageBox.Show("Communication with the camera was interrupted.  Download has been aborted.",
                                                     "Communication Error",
                                                     System.Windows.Forms.MessageBoxButtons.OK,
                                                     System.Windows.Forms.MessageBoxIcon.Error);
            }

            this.Invoke(new Action(() =>
            {
                Close();
            }));
        }

        /// <summary>
        /// Does not close the form. It switches the dialog to a "cancelling" or "aborting" state
        /// and hides the controls, including Cancel so it cannot be pressed twice. Other handlers
        /// call Close.
        /// </summary>
        private void _feed_DownloadCancelled(object sender, QUAVIREX.Common.DownloadCompleteState state)
        {
            this.Invoke(new Action(() =>
            {
                if (state == QUAVIREX.Common.DownloadCompleteState.Cancelled)
                {
                    labelAction.Text = "Cancelling Download...";
                }
                else if (state == QUAVIREX.Common.DownloadCompleteState.Failed)
                {
                    labelAction.Text = "Aborting Download...";
                }
                else
                {
                    // Any state other than Cancelled or Failed shows placeholder text.
                    labelAction.Text = "? ? ?";
                }
                labelDetails.Visible = false;
                labelDebug.Visible = false;
                progressBar.Visible = false;
                buttonCancel.Visible = false;
                pnlWarning.Visible = false;
            }));
        }

        void _feed_FatalDownloadFailure(object sender)
        {
            if (this.IsHandleCreated && !this.IsDisposed)
            {
                this.Invoke(new Action(() =>
                {
                    // Set inside the UI-thread call so the result is in place before Close.
                    DialogResult = System.Windows.Forms.DialogResult.Abort;
                    Close();
                }));
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Detaches every handler attached in OnLoad, so later feed events no longer reach this
            // form.
            _feed.DownloadComplete -= _feed_DownloadComplete;
            _feed.DownloadCancelled -= _feed_DownloadCancelled;
            _feed.DownloadProgressUpdate -= _feed_DownloadProgressUpdate;
            _feed.FatalDownloadFailure -= _feed_FatalDownloadFailure;
            _feed.CameraUnplugged -= _feed_CameraUnplugged;
            _timerProgUpdate.Elapsed -= timerProgUpdate_Tick;
            // Because the field is static, a later dialog creates its own timer in
            // InitUpdateTimer.
            _timerProgUpdate.Dispose();
            NativeMethods.AllowSleep();

            base.OnFormClosing(e);
        }

        // A high rate of download stream errors is reported to the user as a visible warning.
        void _feed_DownloadProgressUpdate(object sender, uint max, uint start, uint end, uint current, uint rcvd, uint dropped)
        {
            // The error percentage is read only from a FastecModalFeed; other feed types report
            // none here.
            float f1 = (_feed is FastecModalFeed) ? ((FastecModalFeed)_feed).DownloadStreamErrorPercent : 0f;
            // Error rates above 10 percent show the warning icon with the rate to two decimals. A
            // lower rate does not hide an icon already shown.
            if (f1 > 10f)
            {
                ShowVisibleWarning(string.Format("Download errors: {0:f2} %", f1));
            }

            try
            {
                // The range is inclusive. Example: start 100, end 199, rcvd 149, dropped 5 gives
                // 100 total, 50 good, 45 updated, 45 percent and "45 / 100". If rcvd is below
                // start, good is 0. Good is capped at total.
                uint nTotalFrames = 1 + end - start;             
                uint nGoodFrames = 0;
                if (rcvd >= start)
                {
                    nGoodFrames = 1 + (rcvd - start);
                }
                if (nGoodFrames > nTotalFrames)
                {
                    nGoodFrames = nTotalFrames;
                }
                uint nUpdatedFrames = (nGoodFrames > dropped) ? (uint)(nGoodFrames - dropped) : 0;
                int percent = (int)Math.Round(100f * (float)nUpdatedFrames / (float) nTotalFrames);
                // Clamped because setting a ProgressBar value outside its default 0–100 range
                // throws.
                if (percent < 0)
                {
                    percent = 0;
                }
                if (percent > 100)
                {
                    percent = 100;
                }
                string strDebug = string.Empty;

                string details = @"" + nUpdatedFrames.ToString() + " / " + nTotalFrames.ToString();

                // The UI is updated from the queue on a timer event.
                _progressInfoQueue.Enqueue(new DownloadProgressInfo(percent, strDebug, details));
            }
            catch (Exception)
            {
            }
        }

        // Cancel Button
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Only asks the feed to cancel. The dialog stays open until the feed raises its cancel
            // and completion events.
            _feed.DownloadCancel();
        }
        
        /// <summary>
        /// Runs on a thread-pool thread. Entries may still be enqueued during the drain, so the
        /// loop runs until one entry is left. It sleeps 5 ms per discarded entry.
        /// </summary>
        private void timerProgUpdate_Tick(object source, ElapsedEventArgs e)
        {
            DownloadProgressInfo dpi;

            // Only use the most recent info
            if(_progressInfoQueue.Count > 0)
            {
                while (_progressInfoQueue.Count>1)
                {
                    _progressInfoQueue.TryDequeue(out dpi);
                    Thread.Sleep(5);
                }

                // Only the last entry is shown; older progress is thrown away.
                if (_progressInfoQueue.TryDequeue(out dpi) && !this.IsDisposed && this.IsHandleCreated)
                {
                    try
                    {
                        this.Invoke(new Action(() =>
                        {
                            // Assigned only when the value differs, which avoids redrawing the bar
                            // for every tick.
                            if (dpi.percent != progressBar.Value)
                            {
                                progressBar.Value = dpi.percent;
                            }
                            labelDebug.Text = string.Empty;
                            labelDetails.Text = dpi.strDetails;
                        }));
                    }
                    catch (Exception)
                    {
                        // Don't care about exceptions here...
                    }
                }
            }
        }

        private void buttonForceError_Click(object sender, EventArgs e)
        {
            if(_feed is FastecModalFeed)
            {
                // Reaches the shim through the feed's Properties and turns on its
                // ForceDownloadReadErrors flag. Non-Fastec feeds are ignored.
                MelvaLia.FastecShim shim = (MelvaLia.FastecShim)((FastecModalFeed)_feed).Properties;
                if (shim != null)
                {
                    shim.ForceDownloadReadErrors = true;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components owns the tooltip, so it is disposed here.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. ControlBox is off, so the title bar has no close button; the handlers
        /// above close the dialog through Close.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadRecording));
            this.progressBar = new ProgressBar();
            this.buttonCancel = new Button();
            this.labelAction = new Label();
            this.labelDetails = new Label();
            this.pnlWarning = new Panel();
            this.toolTip = new ToolTip(this.components);
            this.labelDebug = new Label();
            this.buttonForceError = new Button();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new Point(89, 117);
            this.progressBar.Margin = new Padding(4, 5, 4, 5);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(241, 35);
            this.progressBar.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new Point(157, 169);
            this.buttonCancel.Margin = new Padding(4, 5, 4, 5);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(103, 35);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // labelAction
            // 
            this.labelAction.Location = new Point(-1, 32);
            this.labelAction.Margin = new Padding(4, 0, 4, 0);
            this.labelAction.Name = "labelAction";
            this.labelAction.Size = new Size(423, 32);
            this.labelAction.TabIndex = 0;
            this.labelAction.Text = "Downloading recording from camera...";
            this.labelAction.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelDetails
            // 
            this.labelDetails.Location = new Point(-1, 72);
            this.labelDetails.Margin = new Padding(4, 0, 4, 0);
            this.labelDetails.Name = "labelDetails";
            this.labelDetails.Size = new Size(423, 32);
            this.labelDetails.TabIndex = 3;
            this.labelDetails.Text = "nnnn / NNNN";
            this.labelDetails.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pnlWarning
            // 
            this.pnlWarning.BackgroundImage = global::ModalAnalysis.Properties.Resources.warning;
            this.pnlWarning.BackgroundImageLayout = ImageLayout.Center;
            this.pnlWarning.Location = new Point(359, 111);
            this.pnlWarning.Name = "pnlWarning";
            this.pnlWarning.Size = new Size(48, 48);
            this.pnlWarning.TabIndex = 4;
            // 
            // labelDebug
            // 
            this.labelDebug.Font = new Font("Segoe UI", 8.25F);
            this.labelDebug.Location = new Point(-1, 0);
            this.labelDebug.Margin = new Padding(4, 0, 4, 0);
            this.labelDebug.Name = "labelDebug";
            this.labelDebug.Size = new Size(423, 32);
            this.labelDebug.TabIndex = 5;
            this.labelDebug.Text = "debug info here";
            this.labelDebug.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // buttonForceError
            // 
            this.buttonForceError.Font = new Font("Segoe UI", 8.25F);
            this.buttonForceError.Location = new Point(13, 169);
            this.buttonForceError.Margin = new Padding(4, 5, 4, 5);
            this.buttonForceError.Name = "buttonForceError";
            this.buttonForceError.Size = new Size(79, 35);
            this.buttonForceError.TabIndex = 6;
            this.buttonForceError.Text = "Force Read Error";
            this.buttonForceError.UseVisualStyleBackColor = false;
            this.buttonForceError.Click += new EventHandler(this.buttonForceError_Click);
            // 
            // DownloadRecording
            // 
            this.AutoScaleDimensions = new SizeF(8F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLightLight;
            this.ClientSize = new Size(419, 223);
            this.ControlBox = false;
            this.Controls.Add(this.buttonForceError);
            this.Controls.Add(this.labelDebug);
            this.Controls.Add(this.pnlWarning);
            this.Controls.Add(this.labelDetails);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelAction);
            this.Font = new Font("Segoe UI", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadRecording";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Downloading Recording";
            this.ResumeLayout(false);
        }

    }
}
