/*
 * Shows firmware update progress in two bars, downloading and then installing, each clamped to
 * 0–100. Any install progress marks the download as done. CameraRestarting opens a modeless
 * spinner owned by this form, and FormClosing closes and disposes it. Whenever the content is
 * measured, the client height grows so the message and labels fit. On show, the window is then
 * shrunk and moved as needed to stay inside its screen's working area.
 */
using MelvaLia;
using LorraRex;
using System;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls;

namespace QUAVIREX.CameraControls
{
    public partial class IrisHSFirmwareUpdateProgressDlg : Form
    {
        QUAVIREX_log _logger;
        IrisHSShim _shim;
        /// <summary>
        /// The restart spinner. It is null when none has been shown, and it is set back to null
        /// when FormClosing takes it over.
        /// </summary>
        UpdatingCameraDlg _rebootSpinner;

        public IrisHSFirmwareUpdateProgressDlg(QUAVIREX_log logger, IrisHSShim shim)
        {
            InitializeComponent();
            _logger = logger;
            _shim = shim;

            // Hide the technically-unused Cancel button.
            buttonCancel.Enabled = false;
            buttonCancel.Visible = false;
            buttonCancel.TabStop = false;
            buttonCancel.AccessibleName = string.Empty;
            buttonCancel.AccessibleRole = AccessibleRole.None;

            pnlFocus.Focus();
            pnlFocus.Visible = false;
            pnlFocus.Enabled = false;
            pnlFocus.TabStop = false;

            // Fits the content with the starting font. OnShown fits it again once the form is on a
            // screen.
            EnsureContentFits();
        }

        public int DownloadProgress
        {
            get
            {
                return progressBarDownload.Value;
            }
            set
            {
                // Clamps before assigning, because ProgressBar.Value throws outside
                // Minimum..Maximum (0..100 here). For example, 150 becomes 100 and -5 becomes 0.
                int filteredValue = value;

                if (filteredValue < 0)
                {
                    filteredValue = 0;
                }

                if (filteredValue > 100)
                {
                    filteredValue = 100;
                }

                progressBarDownload.Value = filteredValue;
            }
        }


        public int InstallProgress
        {
            get
            {
                return progressBarInstalling.Value;
            }
            set
            {
                int filteredValue = value;

                if (filteredValue < 0)
                {
                    filteredValue = 0;
                }

                if (filteredValue > 100)
                {
                    filteredValue = 100;
                }

                progressBarInstalling.Value = filteredValue;
                // Install progress means the download finished, so the download bar is only raised
                // to full, never lowered.
                if (progressBarDownload.Value < 100)
                {
                    progressBarDownload.Value = 100;
                }
            }
        }


        public void CameraRestarting()
        {
          // A live spinner already exists, so repeated calls show no second one.
          if (_rebootSpinner is { IsDisposed: false })
            {
                return;
            }

            if (_rebootSpinner is not null)
            {
                _rebootSpinner.Dispose();
                _rebootSpinner = null;
            }

            _rebootSpinner = new UpdatingCameraDlg(_logger, null, "Waiting for Camera Restart", false);
            try
            {
                // Shows it modeless with this form as owner. If Show throws, the spinner is
                // disposed and the field cleared before rethrowing, so no half-shown dialog stays
                // referenced.
                _rebootSpinner.Show(this);
            }
            catch
            {
                _rebootSpinner.Dispose();
                _rebootSpinner = null;
                throw;
            }
        }

        private void IrisHSFirmwareUpdateProgressDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clears the field before closing, so a later CameraRestarting call builds a fresh
            // spinner. The finally block disposes the spinner even if CloseWithResult throws.
            UpdatingCameraDlg rebootSpinner = _rebootSpinner;
            _rebootSpinner = null;

            if (rebootSpinner is { IsDisposed: false })
            {
                try
                {
                    rebootSpinner.CloseWithResult(DialogResult.OK);
                }
                finally
                {
                    rebootSpinner.Dispose();
                }
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            EnsureContentFits();
            KeepWithinWorkingArea();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            EnsureContentFits();
        }

        // No OnDpiChanged override: Mono's Windows Forms lacks it and the form would not load. A
        // DPI change rescales the fonts, and OnFontChanged fits the content again.

        private void EnsureContentFits()
        {
            if (layoutPanel is null || textMessage1 is null || labelDownload is null || labelInstalling is null)
            {
                return;
            }

            UpdateProgressLabelMinimumSizes();

            // Text width is the panel's client width minus its padding, for example 360 − 24 =
            // 336. The floor of 1 keeps the width constraint positive.
            int messageTextWidth = Math.Max(1, layoutPanel.ClientSize.Width - layoutPanel.Padding.Horizontal);
            int messagePreferredHeight = textMessage1.GetPreferredSize(new Size(messageTextWidth, 0)).Height;
            // The message keeps at least its designed 34-pixel height but grows when wrapped text
            // needs more.
            textMessage1.MinimumSize = new Size(0, Math.Max(34, messagePreferredHeight));

            int requiredHeight = layoutPanel.GetPreferredSize(new Size(layoutPanel.Width, 0)).Height;
            // The form only grows here and never shrinks, so a later call with a smaller font
            // keeps the larger size.
            if (requiredHeight > ClientSize.Height)
            {
                ClientSize = new Size(ClientSize.Width, requiredHeight);
            }
        }

        private void UpdateProgressLabelMinimumSizes()
        {
            // Measures one line of "Ag" to cover both ascender and descender height. Adding 7 with
            // a floor of 21 turns, for example, a 15-pixel line into a 22-pixel label.
            int labelTextHeight = TextRenderer.MeasureText("Ag", Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding).Height;
            int labelMinimumHeight = Math.Max(21, labelTextHeight + 7);
            labelDownload.MinimumSize = new Size(0, labelMinimumHeight);
            labelInstalling.MinimumSize = new Size(0, labelMinimumHeight);
        }

        private void KeepWithinWorkingArea()
        {
            // No handle yet means no screen placement to check, so the call is skipped.
            if (!IsHandleCreated)
            {
                return;
            }

            Rectangle workingArea;
            try
            {
                workingArea = Screen.FromControl(this).WorkingArea;
            }
            catch (Exception)
            {
                // A positioning failure should not prevent the firmware updater
                // from continuing normally.
                return;
            }

            // Leaves a 24-pixel margin inside the working area. The floor of 1 keeps the size
            // positive on a tiny area.
            int maximumWidth = Math.Max(1, workingArea.Width - 24);
            int maximumHeight = Math.Max(1, workingArea.Height - 24);
            if (Width > maximumWidth || Height > maximumHeight)
            {
                Size = new Size(Math.Min(Width, maximumWidth), Math.Min(Height, maximumHeight));
            }

            // Clamps the window's edges inside the area. For example, with area 0..1920, width 400
            // and X 1700, maximumX is 1520, so X becomes 1520. If the window is wider than the
            // area, it is pinned to the left edge.
            int maximumX = Math.Max(workingArea.Left, workingArea.Right - Width);
            int maximumY = Math.Max(workingArea.Top, workingArea.Bottom - Height);
            int horizontalLocation = Math.Max(workingArea.Left, Math.Min(Location.X, maximumX));
            int verticalLocation = Math.Max(workingArea.Top, Math.Min(Location.Y, maximumY));
            if (horizontalLocation != Location.X || verticalLocation != Location.Y)
            {
                Location = new Point(horizontalLocation, verticalLocation);
            }
        }
    }
}
