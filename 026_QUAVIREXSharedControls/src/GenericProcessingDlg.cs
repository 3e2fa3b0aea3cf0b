using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Progress dialog for a long calculation that runs elsewhere and reports 0-100 through
    /// UpdateProgress. With closeOnComplete it closes itself with DialogResult.OK at 100, so
    /// ShowDialog returns when the work is done; a Cancel button appears when a cancel delegate is
    /// given and closes it with DialogResult.Cancel.
    /// </summary>
    public class GenericProcessingDlg : Form
    {
        private Label _labelText;
        private ProgressBar _progressBar;
        private Button _buttonCancel;
        private CancelRequestDelegate _crd;
        private bool _closeOnComplete;
        private int _progress;

        public GenericProcessingDlg(string title, string text = null, int progressStep = 1, bool closeOnComplete = true)
            : this(title, text, null, progressStep, closeOnComplete)
        {
        }

        public GenericProcessingDlg(string title, CancelRequestDelegate crd) : this(title, null, crd, 1, true)
        {
        }

        public GenericProcessingDlg(string title, string text, CancelRequestDelegate crd, int progressStep, bool closeOnComplete)
        {
            _crd = crd;
            _closeOnComplete = closeOnComplete;

            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, crd != null ? 110 : 80);

            _labelText = new Label { Text = text ?? string.Empty, Location = new Point(12, 10), Size = new Size(336, 20) };
            _progressBar = new ProgressBar { Location = new Point(12, 40), Size = new Size(336, 23), Minimum = 0, Maximum = 100, Step = progressStep };
            Controls.Add(_labelText);
            Controls.Add(_progressBar);
            if (crd != null)
            {
                _buttonCancel = new Button { Text = "Cancel", Location = new Point(273, 75), Size = new Size(75, 23) };
                _buttonCancel.Click += buttonCancel_Click;
                Controls.Add(_buttonCancel);
            }
            Shown += GenericProcessingDlg_Shown;
        }

        /// <summary>
        /// When true the dialog runs without showing its window (fully transparent).
        /// </summary>
        public bool Invisibility
        {
            get { return Opacity == 0; }
            set { Opacity = value ? 0 : 1; }
        }

        public int Progress
        {
            get { return _progress; }
        }

        /// <summary>
        /// Sets the progress (0-100) from any thread; at 100 a closeOnComplete dialog closes with OK.
        /// </summary>
        public void UpdateProgress(int value)
        {
            _progress = Math.Max(0, Math.Min(100, value));
            if (!IsHandleCreated)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(ShowProgress));
                return;
            }
            ShowProgress();
        }

        public void UpdateText(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => _labelText.Text = text));
                return;
            }
            _labelText.Text = text;
        }

        /// <summary>
        /// Closes the dialog with the given result, from any thread (the calculation's completion
        /// event is raised on its worker thread).
        /// </summary>
        public void CloseWithResult(DialogResult result)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => CloseWithResult(result)));
                return;
            }
            DialogResult = result;
            Close();
        }

        private void ShowProgress()
        {
            _progressBar.Value = _progress;
            if (_closeOnComplete && _progress >= 100 && Visible)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void GenericProcessingDlg_Shown(object sender, EventArgs e)
        {
            // Progress reported before the window existed.
            ShowProgress();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _crd?.Invoke();
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
