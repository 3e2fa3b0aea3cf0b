using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Util;
using ImageAccess;
using QUAVIREX.Calculations;
using QUAVIREX.Shared.Controls;

namespace RecordingViewer
{
    /// <summary>
    /// Finds a target image in the frames of a recording with QuavirexTargetDetector and outlines
    /// where it lies. The target is the QUAVIREX text target unless an image file is chosen.
    /// </summary>
    public partial class TargetFinderUI : Form
    {
        private readonly LorraRex.QUAVIREX_log _logger;
        private string _filename;
        private ImageFileAccess _ifa;
        private RecordingProperties _recProps;
        private uint _imgIdx;
        private Bitmap _frame;

        //---------------------
        public TargetFinderUI(LorraRex.QUAVIREX_log logger, AppSettingsShared appSettingsShared)
        {
            this.InitializeComponent();
            this._logger = logger;
        }

        //---------------------
        public void SetProperties(string filename, ImageFileAccess ifa, RecordingProperties rp)
        {
            this._filename = filename;
            this._ifa = ifa;
            this._recProps = rp;
            this._imgIdx = 0;
            this.Text = "Target Finder - " + Path.GetFileName(filename);

            this.ShowFrame();
        }

        //---------------------
        private void ShowFrame()
        {
            this._ifa.ReadImage(this._imgIdx, this._recProps, true, out DateTime ts, out this._frame, false);
            this.pictureBoxFrame.Image = this._frame;
            this.textBoxImgIdx.Text = this._imgIdx.ToString();
        }

        #region Buttons
        //---------------------
        private void buttonTarget_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Images (*.png;*.bmp;*.jpg)|*.png;*.bmp;*.jpg|All files (*.*)|*.*";
            if (ofd.ShowDialog(this) == DialogResult.OK)
            {
                this.textBoxTarget.Text = ofd.FileName;
            }
        }

        //---------------------
        private void buttonFind_Click(object sender, EventArgs e)
        {
            // An empty target path uses the QUAVIREX text target, as the distance markers do.
            byte[] target = this.textBoxTarget.Text.Length == 0 ? QUAVIREX.Shared.Controls.Properties.Resources.QUAVIREX_Text_Target : File.ReadAllBytes(this.textBoxTarget.Text);
            QuavirexTargetDetector detector = new QuavirexTargetDetector(target);

            (VectorOfVectorOfDMatch matches, List<PointF[]> corners, VectorOfKeyPoint keypoints, Mat descriptors) = detector.FindMatches(this._frame);

            // Only the first set of corners is drawn, as with the distance markers.
            if (corners.Count <= 0 || corners[0] == null)
            {
                this.labelResult.Text = "No target identified";
                this.pictureBoxFrame.Image = this._frame;
                return;
            }

            PointF[] box = corners[0];
            this.labelResult.Text = string.Format("Target at ({0:0.0}, {1:0.0}), {2} matches", box[0].X, box[0].Y, matches[0].Size);
            this.pictureBoxFrame.Image = detector.OverlayBoundingBox(this._frame, box);
        }

        //---------------------
        private void buttonPrev_Click(object sender, EventArgs e)
        {
            if (this._imgIdx <= 0)
            {
                return;
            }

            this._imgIdx--;
            this.ShowFrame();
        }

        //---------------------
        private void buttonNext_Click(object sender, EventArgs e)
        {
            this._imgIdx++;

            if (this._imgIdx >= this._recProps.TotalNumImages)
            {
                this._imgIdx = 0;
            }

            this.ShowFrame();
        }
        #endregion
    }
}
