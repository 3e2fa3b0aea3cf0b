using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.CvEnum;
using ImageAccess;
using LorraRex;
using LorraRex.Convert;
using QUAVIREX.Common;

namespace ModalAnalysis
{
	/// <summary>
	/// Makes the calibrated recording of a 3D sample: each left/right pair of the uncalibrated
	/// recording is undistorted and rectified with the pair's stereo calibration (the OpenCV
	/// storage file that FeedManager picked for the cameras), so that a point lies on the same row
	/// in both images, and written to the destination in the source's format. The dialog shows the
	/// progress and closes itself: OK when the recording is written, Abort with a message when it
	/// could not be.
	/// </summary>
	public class StereoCalibrationDialog : Form
	{
		private QUAVIREX_log _logger;
		private string _sourceFile;
		private string _destinationFile;
		private string _calibrationFile;
		private Label _labelText;
		private ProgressBar _progressBar;

		public StereoCalibrationDialog(QUAVIREX_log logger, string sourceFile, string destinationFile, string calibrationFile)
		{
			_logger = logger;
			_sourceFile = sourceFile;
			_destinationFile = destinationFile;
			_calibrationFile = calibrationFile;

			Text = "3D Calibration";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ControlBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(360, 80);
			_labelText = new Label { Text = "Calibrating the 3D recording...", Location = new Point(12, 10), Size = new Size(336, 20) };
			_progressBar = new ProgressBar { Location = new Point(12, 40), Size = new Size(336, 23), Minimum = 0, Maximum = 100 };
			Controls.Add(_labelText);
			Controls.Add(_progressBar);
			Shown += StereoCalibrationDialog_Shown;
		}

		private async void StereoCalibrationDialog_Shown(object sender, EventArgs e)
		{
			IProgress<int> progress = new Progress<int>(value => _progressBar.Value = value);
			try
			{
				await Task.Run(() => Calibrate(progress));
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "The 3D recording could not be calibrated:\n" + ex.Message, "3D Calibration", MessageBoxButtons.OK, MessageBoxIcon.Error);
				DialogResult = DialogResult.Abort;
			}
			Close();
		}

		private void Calibrate(IProgress<int> progress)
		{
			ImageFileAccess src = new ImageFileAccess();
			if (src.OpenImageFile(_sourceFile, out RecordingProperties rp) != 0 || !rp.IsStereo)
			{
				throw new Exception(_sourceFile + " is not a 3D recording");
			}

			Mat mtxL = new Mat(), mtxR = new Mat(), distL = new Mat(), distR = new Mat(), rot = new Mat(), trns = new Mat();
			using (FileStorage fs = new FileStorage(_calibrationFile, FileStorage.Mode.Read))
			{
				fs.GetNode("newMtxL").ReadMat(mtxL);
				fs.GetNode("newMtxR").ReadMat(mtxR);
				fs.GetNode("distL").ReadMat(distL);
				fs.GetNode("distR").ReadMat(distR);
				fs.GetNode("rot").ReadMat(rot);
				fs.GetNode("trns").ReadMat(trns);
			}

			Size size = new Size(rp.Width, rp.Height);
			Mat r1 = new Mat(), r2 = new Mat(), p1 = new Mat(), p2 = new Mat(), q = new Mat();
			Rectangle roi1 = Rectangle.Empty, roi2 = Rectangle.Empty;
			CvInvoke.StereoRectify(mtxL, distL, mtxR, distR, size, rot, trns, r1, r2, p1, p2, q,
				StereoRectifyType.CalibZeroDisparity, 0, size, ref roi1, ref roi2);
			Mat mapLx = new Mat(), mapLy = new Mat(), mapRx = new Mat(), mapRy = new Mat();
			CvInvoke.InitUndistortRectifyMap(mtxL, distL, r1, p1, size, DepthType.Cv32F, 1, mapLx, mapLy);
			CvInvoke.InitUndistortRectifyMap(mtxR, distR, r2, p2, size, DepthType.Cv32F, 1, mapRx, mapRy);

			// ImageFileAccess reads the pairs as 12-bit words; they are written back in the source's
			// format (packed 12-bit, or 8-bit).
			bool twelveBit = rp.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA;
			ImageFileAccess dst = new ImageFileAccess();
			if (!dst.InitializeImageFile(_destinationFile, new RecordingProperties(rp)))
			{
				src.CloseImageFile();
				throw new Exception(_destinationFile + " could not be created");
			}

			uint count = rp.TotalNumImages;
			for (uint idx = 0; idx < count; idx++)
			{
				src.ReadImagePair(idx, rp, out DateTime timeL, out DateTime timeR, out ushort[] wordsL, out ushort[] wordsR, false, out _, out _);
				ushort[] left = Rectify(wordsL, size, mapLx, mapLy);
				ushort[] right = Rectify(wordsR, size, mapRx, mapRy);
				QUAVIREX_ImagePair pair = twelveBit
					? new QUAVIREX_ImagePair(ConvertImageData.ConvertWordsSixteenToBytesTwelve(rp.Width, rp.Height, left),
						ConvertImageData.ConvertWordsSixteenToBytesTwelve(rp.Width, rp.Height, right), idx, timeL, timeR)
					: new QUAVIREX_ImagePair(ConvertImageData.ConvertWordsSixteenToBytesEight(rp.Width, rp.Height, left),
						ConvertImageData.ConvertWordsSixteenToBytesEight(rp.Width, rp.Height, right), idx, timeL, timeR);
				dst.AddImagePair(pair, false);
				progress.Report((int)(100 * (idx + 1) / count));
			}
			dst.UpdateAndCloseImageFile(count);
			src.CloseImageFile();
		}

		private static ushort[] Rectify(ushort[] words, Size size, Mat mapX, Mat mapY)
		{
			ushort[] rectified = new ushort[words.Length];
			using (Mat image = new Mat(size, DepthType.Cv16U, 1))
			using (Mat remapped = new Mat())
			{
				image.SetTo(words);
				CvInvoke.Remap(image, remapped, mapX, mapY, Inter.Linear);
				remapped.CopyTo(rectified);
			}
			return rectified;
		}
	}
}
