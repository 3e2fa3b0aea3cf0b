/*
 * Dialog shown when no acquisition hardware is recognized. Initialize disposes and reinitializes
 * the shared DaqHardware instance, covers the status panel with an overlay and starts a 2-second
 * timer. The first tick closes the overlay and refreshes the icon, status and message from the
 * detected hardware type. The second tick stops the timer and, if hardware was found, sets
 * DialogResult to OK, which closes the dialog when it is shown modally.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Modal.Structs;
using DevExpress.XtraSplashScreen;
using ModalAnalysis.DaqSupport;

namespace ModalAnalysis
{
	public partial class DaqInitDlg : Form
	{
		static string shakerFailureMsg = "Acquisition hardware has been detected. However, it is not configured for a shaker project. Please complete shaker setup and " +
			"press initialize.";
		static string noHwMsg = "No acquisition hardware detected. Please plug in acquisition hardware and press initialize.";
		static string noHwStatus = "No hardware detected.";
		ModalProjectStruct		_project;
		private LorraRex.QUAVIREX_log _logger;

		private IOverlaySplashScreenHandle _progressHandle;
		private Timer _timer;
		/// <summary>
		/// Counts timer ticks since the last Initialize click; it is reset to 0 there, so the
		/// second tick is the one that ends the wait.
		/// </summary>
		private int _ticks;

		public DaqInitDlg(ModalProjectStruct project, LorraRex.QUAVIREX_log logger)
		{
			InitializeComponent();

			_project = project;
			_logger = logger;

			if (DaqHardware.Instance.ShakerFailure)
				labelMsg.Text = shakerFailureMsg;

			pictureBox.Image = ModalAnalysis.Properties.Resources.discard;
			labelStatus.Text = noHwStatus;

			_timer = new Timer();
			_timer.Interval = 2000;
			_timer.Tick += _timer_Tick;

			UpdateControls();
		}

		private IOverlaySplashScreenHandle ShowProgressPanel(Control c)
		{
			return DevExpress.XtraSplashScreen.SplashScreenManager.ShowOverlayForm(c);
		}

		private void CloseProgressPanel(IOverlaySplashScreenHandle progressHandle)
		{
			if (progressHandle != null)
				DevExpress.XtraSplashScreen.SplashScreenManager.CloseOverlayForm(progressHandle);
		}

		private void _timer_Tick(object sender, EventArgs e)
		{
			CloseProgressPanel(_progressHandle);

			labelStatus.Text = (DaqHardware.Instance.DaqHwType == DaqHW.NONE)?noHwStatus:DaqHardware.Instance.DaqHwType.ToString();
			if (DaqHardware.Instance.DaqHwType == DaqHW.NONE)
				labelMsg.Text = DaqHardware.Instance.ShakerFailure ? shakerFailureMsg : noHwMsg;
			else
				labelMsg.Text = "Acquisition hardware detected!";
			pictureBox.Image = (DaqHardware.Instance.DaqHwType == DaqHW.NONE) ? ModalAnalysis.Properties.Resources.discard : ModalAnalysis.Properties.Resources.apply;

			// Both buttons are re-enabled only when detection failed, which lets the user retry or
			// cancel; after a successful detection they stay disabled.
			buttonOK.Enabled = (DaqHardware.Instance.DaqHwType == DaqHW.NONE);
			buttonCancel.Enabled = (DaqHardware.Instance.DaqHwType == DaqHW.NONE);
			UpdateControls();
			// With the 2000 ms interval, clicking at t=0 gives a first tick near 2 s (_ticks 0,
			// refresh only) and a second near 4 s (_ticks 1), where the timer stops.
			if (_ticks > 0)
			{
				_timer.Stop();
				if (DaqHardware.Instance.DaqHwType != DaqHW.NONE)
					this.DialogResult = System.Windows.Forms.DialogResult.OK;
			}

			_ticks++;
		}

		private void UpdateControls()
		{
			int paddingX = 2;
			// Centres the icon-and-label pair in panelMain. With the designer widths 359, 43 and
			// 32, labelStatus X = 179 - 21 + 16 = 174, and the icon X = 174 - 32 - 2 = 140.
			labelStatus.Location = new Point(panelMain.Width / 2 - labelStatus.Width / 2 + pictureBox.Width / 2, labelStatus.Location.Y);
			pictureBox.Location = new Point(labelStatus.Location.X - pictureBox.Width - paddingX, pictureBox.Location.Y);
			this.Update();
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			buttonOK.Enabled = false;
			buttonCancel.Enabled = false;
			// The singleton is disposed before Init so that detection runs again with the current
			// project.
			DaqHardware.Instance.Dispose();
			DaqHardware.Instance.Init(_project);
			_progressHandle = ShowProgressPanel(panelMain);
			_ticks = 0;
			_timer.Start();
		}
	}
}
