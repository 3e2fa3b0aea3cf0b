using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace QUAVIREX.Shared.Controls
{
    public partial class ProcessingDlg : Form
    {
        /// <summary>
        /// The worker only animates the spinner. It runs until cancellation and does none of the
        /// caller's processing.
        /// </summary>
        private BackgroundWorker _processingWorker;
        private Bitmap[] _spinnerBitmaps;
        private int _currentSpinnerBitmap = -1;
        private CancelRequestDelegate _crd = null;
        private volatile bool _finished = false;

        public ProcessingDlg(string title, string text, bool allowCancel, bool allowClose = true)
        {
            InitializeComponent();

            _processingWorker = new BackgroundWorker();
            _processingWorker.WorkerSupportsCancellation = true;
            _processingWorker.DoWork += Processing;
            _processingWorker.RunWorkerCompleted += Processing_RunWorkerCompleted;

            // At least one spinner bitmap is required, since frame 0 is shown before the worker
            // starts.
            _spinnerBitmaps = UpdatingSpinner.UpdatingSpinnerBitmaps;
            pictureBoxSpinner.Image = _spinnerBitmaps[0];
            _currentSpinnerBitmap = 0;

            Text = title;
            labelText.Text = text;
            if (allowCancel == false)
            {
                buttonCancel.Visible = false;
                labelCancel.Visible = false;
                // Shrinks the window so the hidden Cancel row falls outside it.
                Height = 200;
            }

            // CreateParams reads this flag only when the window handle is created, so DisableClose
            // affects only handles created afterwards.
            _disableClose = (allowClose == false);
        }

        private bool _disableClose = false;
        private const int CP_DISABLE_CLOSE_BUTTON = 0x200;
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams baseParams = base.CreateParams;

                if (_disableClose)
                {
                    baseParams.ClassStyle = baseParams.ClassStyle | CP_DISABLE_CLOSE_BUTTON;
                }
                return baseParams;
            }
        }
        public void DisableClose(bool allowClose)
        {
            _disableClose = !allowClose;
        }


        /// <summary>
        /// Set the delegate to be run when the cancel button is clicked.
        /// </summary>
        /// <param name="crd"></param>
        public void SetCancelDelegate(CancelRequestDelegate crd)
        {
            _crd = crd;
        }
        public void UpdateText(string title, string text)
        {
            Text = title;
            labelText.Text = text;
        }

        /// <summary>
        /// Any close except application exit stops the spinner. The close itself is never
        /// cancelled.
        /// </summary>
        private void ProcessingDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }

            // Let it know we're asking it to cancel
            _processingWorker.CancelAsync();

            // We would normally ask for confirmation here. Since there isn't a clean
            // way to detach the QUAVIREX api we don't give the user a chance to cancel the
            // form close.
        }

        /// <summary>
        /// Cancel stays disabled from the designer until now, so it cannot be clicked before the
        /// worker runs.
        /// </summary>
        private void ProcessingDlg_Shown(object sender, EventArgs e)
        {
            // Enable cancel button
            buttonCancel.Enabled = true;

            // Run thread that spins progress symbol
            _processingWorker.RunWorkerAsync();
        }

        private void Processing(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            // Frames advance every 80 ms, about 12 per second, wrapping to frame 0 after the last.
            // Cancellation is checked once per frame.
            while (true)
            {
                if (worker.CancellationPending || _finished)
                {
                    e.Cancel = true;
                    return;
                }

                // Advance to the next bitmap
                if (++_currentSpinnerBitmap >= _spinnerBitmaps.Length)
                {
                    _currentSpinnerBitmap = 0;
                }
                try
                {
                    // The image change is marshalled to the UI thread, and Invoke blocks until it
                    // is applied.
                    this.Invoke(new Action(() =>
                    {
                        pictureBoxSpinner.Image = _spinnerBitmaps[_currentSpinnerBitmap];
                    }));
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }

                System.Threading.Thread.Sleep(80);                
            }
        }

        /// <summary>
        /// The loop ends only on cancellation, so the result is either cancelled or an error. Hide
        /// runs in every case.
        /// </summary>
        private void Processing_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(this, e.Error.Message, "Error");
                Close();
            }
            else if (e.Cancelled)
            {
                Close();
            }
            Hide();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Let it know we're asking it to cancel
            _processingWorker.CancelAsync();
            // Disable the cancel button.
            buttonCancel.Enabled = false;
            // The button is disabled first, so the delegate runs at most once per dialog.
            if (_crd != null)
            {
                _crd();
            }
        }

        /// <summary>
        /// This is called to cancel the dialog from a separate thread.
        /// </summary>
        public void Finished()
        {
            _finished = true;
            // Let it know we're asking it to cancel
            _processingWorker.CancelAsync();
        }
    }
}
