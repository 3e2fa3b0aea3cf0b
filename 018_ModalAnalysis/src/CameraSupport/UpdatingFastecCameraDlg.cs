/*
 * Shows a small wait dialog whose spinner animates while the camera properties report
 * Reconfiguring, and then closes itself. The constructor starts a background worker immediately.
 * The worker advances the spinner every 100 ms through Invoke on the UI thread. Once Reconfiguring
 * turns false or cancellation is requested, it waits for the window handle and closes the form.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using LorraRex;
using QUAVIREX.Common.UI;
using QUAVIREX.Shared.Controls;

namespace ModalAnalysis.CameraSupport {
    public partial class UpdatingFastecCameraDlg : Form {
        QUAVIREX_log _logger;
        ICameraProperties _properties;
        System.ComponentModel.BackgroundWorker _handleUpdate;
        Bitmap[]    _spinnerBitmaps;
        /// <summary>
        /// The index is -1 until the constructor shows frame 0. The worker increments it before
        /// use, so the first animated frame is 1, and it wraps to 0 after the last bitmap.
        /// </summary>
        int         _currentSpinnerBitmap   = -1;

        public UpdatingFastecCameraDlg(QUAVIREX_log logger, ICameraProperties properties) {
            InitializeComponent();

            _logger = logger;
            _properties = properties;

            _handleUpdate = new System.ComponentModel.BackgroundWorker();
            _handleUpdate.WorkerSupportsCancellation = true;
            _handleUpdate.DoWork += new System.ComponentModel.DoWorkEventHandler(HandleCameraUpdate);

            _spinnerBitmaps = UpdatingSpinner.UpdatingSpinnerBitmaps;
            this.pictureBoxSpinner.Image = _spinnerBitmaps[0];
            _currentSpinnerBitmap = 0;
            this.pictureBoxSpinner.Location = new Point((this.ClientSize.Width - this.pictureBoxSpinner.Width)/2, pictureBoxSpinner.Location.Y);


            bool started = false;
            // Tries up to five times, 250 ms apart, while an earlier run is still cancelling. The
            // worker created just above is not busy, so the first pass starts it.
            for (int i = 0; i < 5; ++i) {
                if (_handleUpdate.IsBusy && _handleUpdate.CancellationPending) {
                    System.Threading.Thread.Sleep(250);
                    continue;
                } else {
                    _handleUpdate.RunWorkerAsync();
                    started = true;
                    break;
                }
            }
            if (!started) {
                throw new Exception("UpdatingFastecCameraDlg.constructor - Could not start up HandleCameraUpdate worker");
            }
        }

        private void UpdatingFastecCameraDlg_FormClosing(object sender, FormClosingEventArgs e) {
        }

        private void HandleCameraUpdate(object sender, System.ComponentModel.DoWorkEventArgs e) {
            System.ComponentModel.BackgroundWorker _worker = sender as System.ComponentModel.BackgroundWorker;
            while (!_worker.CancellationPending) {
                if (_worker.CancellationPending) {
                    e.Cancel = true;
                    break;
                }
                // If Reconfiguring is already false when the worker starts, the loop ends at once
                // and the form closes as soon as its handle exists.
                if (!_properties.Reconfiguring) {
                    e.Cancel = true;
                    break;
                }
                if (++_currentSpinnerBitmap >= _spinnerBitmaps.Length) {
                    _currentSpinnerBitmap = 0;
                }


                // Before the handle exists the index still advances but nothing is drawn, because
                // Invoke needs a window handle.
                if (this != null && this.IsHandleCreated) {
                    this.Invoke(new Action(() => {
                        pictureBoxSpinner.Image = _spinnerBitmaps[_currentSpinnerBitmap];
                        this.Invalidate();
                        this.Update();
                    }));
                }
                System.Threading.Thread.Sleep(100);
            }

            // Closing must be marshalled to the UI thread and is skipped if the form was already
            // disposed. It waits for the window handle, since the work can end before the form is shown.
            while (!this.IsHandleCreated && !this.IsDisposed) {
                System.Threading.Thread.Sleep(100);
            }
            if (this.IsHandleCreated && !this.IsDisposed) {
                this.Invoke(new Action(() => {
                    this.Close();
                }));
            }
        }
    }
}
