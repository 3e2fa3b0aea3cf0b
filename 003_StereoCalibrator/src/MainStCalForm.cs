using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.CvEnum;
using LorraRex;
using LorraRex.Convert;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using StereoCalibrator.CalibrationCalcs;
using StereoCalibrator.CameraSupport;

namespace StereoCalibrator
{
    /// <summary>
    /// The stereo calibrator's main window: the live images of the rig's left and right camera,
    /// each searched for the calibration board of the settings, its corners drawn and counted, and
    /// the options dialog. The settings are read at the start and written after the options and at
    /// the end.
    /// </summary>
    public partial class MainStCalForm : Form
    {
        private AppSettingsStCal _appSettings;
        private AppSettingsShared _appSettingsShared;
        private AppSettingsIO _appSettingsIO;
        private BoardProperties _board;
        private PointGreyStCamFeed _feed;
        private ushort _bitsPerPixel;
        /// <summary>
        /// 1 while a pair of frames is searched and shown; the frames that arrive meanwhile are dropped.
        /// </summary>
        private int _busy;

        public MainStCalForm()
        {
            InitializeComponent();
            LoadStoredPrefs();
        }

        private void LoadStoredPrefs()
        {
            _appSettingsIO = new AppSettingsIO(AppSettingsStCal.Filename);
            IAppSettings app = new AppSettingsStCal();
            _appSettingsIO.Load(ref app);
            _appSettings = (AppSettingsStCal)app;

            app = new AppSettingsShared();
            new AppSettingsIO(AppSettingsShared.Filename).Load(ref app);
            _appSettingsShared = (AppSettingsShared)app;

            this.Size = _appSettings.WindowSize;
            this.Location = _appSettings.WindowLocation;
            if (_appSettings.WindowState == FormWindowState.Maximized)
                this.WindowState = FormWindowState.Maximized;

            _board = new BoardProperties(_appSettings.CheckerboardWidth, _appSettings.CheckerboardHeight,
                _appSettings.CheckerboardSquareSizeMm, CalibrationPattern.Checkerboard);
        }

        private void MainStCalForm_Shown(object sender, EventArgs e)
        {
            _feed = PointGreyStCamFeed.Instance;
            uint found = _feed.DiscoverCameras();
            if (found == 0)
            {
                labelStatus.Text = "No camera found.";
                return;
            }
            if (found == 2)
            {
                // The pair is told apart by serial number: the lower one is the left camera.
                string[] serials = { _feed.GetCameraSerialNumber(0), _feed.GetCameraSerialNumber(1) };
                Array.Sort(serials);
                _feed.SetCameraIndices(serials[0], serials[1]);
                labelStatus.Text = "Stereo pair: left camera " + serials[0] + ", right camera " + serials[1] + ".";
            }
            else
            {
                _feed.LeftCameraIndex = 0;
                labelStatus.Text = "One camera (" + _feed.GetCameraSerialNumber(0) + "): a stereo pair needs two.";
            }
            _feed.SetDelegates(OnImageProperties, OnNewImages, null, null);
            if (_feed.InitializeFeed(_appSettings, _appSettingsShared))
                _feed.PushFrames = true;    // the feed's timer triggers the cameras
        }

        private void OnImageProperties(CameraProperties cp, enAcquisitionType type)
        {
            _bitsPerPixel = cp.BitsPerPixel;
        }

        /// <summary>
        /// Called on the feed's grab thread with one frame per camera: the pair is copied into 8-bit
        /// images, searched on a worker and shown, and the frames go back to the pool.
        /// </summary>
        private void OnNewImages(ushort width, ushort height, LightweightImage[] images)
        {
            if (Interlocked.CompareExchange(ref _busy, 1, 0) == 0)
            {
                Mat left = ToMat(width, height, images, _feed.LeftCameraIndex);
                Mat right = ToMat(width, height, images, _feed.RightCameraIndex);
                ThreadPool.QueueUserWorkItem(state => ShowPair(left, right));
            }
            foreach (LightweightImage lwi in images)
                BufferPool.Instance.ReleaseBuffer(lwi._bytes);
        }

        private Mat ToMat(ushort width, ushort height, LightweightImage[] images, int camIdx)
        {
            if (camIdx < 0 || camIdx >= images.Length)
                return null;
            Mat mat = new Mat(height, width, DepthType.Cv8U, 1);
            if (_bitsPerPixel == 12)
                ConvertImageData.ConvertBytesTwelveToBytesEight(width, height, images[camIdx]._bytes, mat.DataPointer);
            else
                Marshal.Copy(images[camIdx]._bytes, 0, mat.DataPointer, width * height);
            return mat;
        }

        private void ShowPair(Mat left, Mat right)
        {
            // A board of 10 x 7 squares has 9 x 6 inner corners, the points that the search finds.
            Size pattern = new Size(_board.Columns - 1, _board.Rows - 1);
            Bitmap leftImage, rightImage;
            string leftText = Locate(left, pattern, "Left", out leftImage);
            string rightText = Locate(right, pattern, "Right", out rightImage);
            try
            {
                BeginInvoke(new Action(() =>
                {
                    Show(pictureBoxLeft, labelLeft, leftImage, leftText);
                    Show(pictureBoxRight, labelRight, rightImage, rightText);
                    Interlocked.Exchange(ref _busy, 0);
                }));
            }
            catch (InvalidOperationException)
            {
                // the window has closed
            }
        }

        private static string Locate(Mat image, Size pattern, string side, out Bitmap bitmap)
        {
            bitmap = null;
            if (image == null)
                return side + " camera";
            var (numPointsFound, imgMat) = CalibrationCalcs.CalibrationCalcs.LocateChessboardCorners(image, pattern);
            bitmap = imgMat.ToBitmap();
            image.Dispose();
            return side + " camera: " + (numPointsFound == pattern.Width * pattern.Height ? numPointsFound + " corners" : "no chessboard");
        }

        private static void Show(PictureBox pictureBox, Label label, Bitmap bitmap, string text)
        {
            Image old = pictureBox.Image;
            pictureBox.Image = bitmap;
            old?.Dispose();
            label.Text = text;
        }

        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (UserPreferences dlg = new UserPreferences(_appSettings, _appSettingsShared))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    _appSettingsIO.Save(_appSettings);
            }
        }

        private void MainStCalForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_feed != null)
            {
                // Stopping the cameras first releases the grab thread's wait for a frame.
                _feed.PushFrames = false;
                _feed.Reset();
                PointGreyStCamFeed.Release();
            }

            if (this.WindowState == FormWindowState.Normal)
            {
                _appSettings.WindowSize = this.Size;
                _appSettings.WindowLocation = this.Location;
            }
            _appSettings.WindowState = this.WindowState;
            _appSettings.SetSoftwareVersion(Assembly.GetExecutingAssembly().GetName().Version);
            _appSettingsIO.Save(_appSettings);
        }
    }
}
