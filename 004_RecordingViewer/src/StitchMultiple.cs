/*
 * Lets the user pick two recordings, previews the first frame of each, and on Process turns frame
 * 0 of both into 8-bit grayscale Emgu images and passes them to StitchingCalcs.DetectComputeMatch,
 * showing the returned match image and composite. Each browse handler opens its file through its
 * own ImageFileAccess and fills the matching RecordingProperties, which Process then reads, so
 * both recordings must be opened before Process is pressed. One OpenFileDialog serves both browse
 * buttons. Both files are closed when the form closes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Imaging;
using QUAVIREX;
using ImageAccess;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Emgu.CV.Features2D;
using Emgu.CV.XFeatures2D;
using System.Windows.Forms.DataVisualization.Charting;

namespace RecordingViewer
{
    public partial class StitchMultiple : Form
    {
        /// <summary>
        /// Shared by both browse buttons, so each browse starts from the InitialDirectory the
        /// previous selection left behind.
        /// </summary>
        OpenFileDialog _ofd;
        ImageFileAccess _imageFileAccess_1;
        ImageFileAccess _imageFileAccess_2;
        string _filename_1, _filename_2;
        /// <summary>
        /// Filled by OpenImageFile in the browse handlers; buttonProcess_Click takes Width and
        /// Height from these to shape the images.
        /// </summary>
        RecordingProperties _recProps_1, _recProps_2;
        public StitchMultiple()
        {
            InitializeComponent();
            _imageFileAccess_1 = new ImageFileAccess();
            _imageFileAccess_2 = new ImageFileAccess();
            string strApplicationData, strUserPath;
            strApplicationData = "%userprofile%";
            // Browsing starts in the user's Documents\QUAVIREX\Recordings folder.
            strUserPath = System.IO.Path.Combine(Environment.ExpandEnvironmentVariables(strApplicationData), "Documents", "QUAVIREX", "Recordings");
            _ofd = new OpenFileDialog();
            _ofd.InitialDirectory = strUserPath;
        }


        /// <summary>
        /// Frame 0 of each recording is read as bytes and wrapped as a Width-by-Height gray image
        /// whose row stride equals Width, so the buffer must hold one byte per pixel with no row
        /// padding, e.g. 640 by 480 needs 307200 bytes.
        /// </summary>
        private void buttonProcess_Click(object sender, EventArgs e)
        {
            DateTime time_1_temp, time_2_temp;
            ushort[] usRec_1, usRec_2;
            byte[] byteRec_1, byteRec_2;
            _imageFileAccess_1.ReadImage(0, _recProps_1, out time_1_temp, out usRec_1, true, out byteRec_1, false, false);
            // create image from the pixel buffer
            Emgu.CV.Image<Emgu.CV.Structure.Gray, byte> rec1 = null;
            unsafe
            {
                // The array is pinned only inside this block, so Clone copies the pixels into
                // memory the image owns; without it rec1 would keep pointing at an array the
                // garbage collector is free to move once the block ends.
                fixed (byte* pt = byteRec_1)
                {
                    IntPtr ptr1 = (IntPtr)pt;
                    rec1 = new Image<Gray, byte>((int)_recProps_1.Width, (int)_recProps_1.Height, (int)_recProps_1.Width, ptr1).Clone();
                }
            }

            _imageFileAccess_2.ReadImage(0, _recProps_2, out time_2_temp, out usRec_2, true, out byteRec_2, false, false);
            Emgu.CV.Image<Emgu.CV.Structure.Gray, byte> rec2;
            unsafe
            {
                fixed (byte* pt = byteRec_2)
                {
                    IntPtr ptr1 = (IntPtr)pt;
                    rec2 = new Image<Gray, byte>((int)_recProps_2.Width, (int)_recProps_2.Height, (int)_recProps_2.Width, ptr1).Clone();
                }
            }
            Emgu.CV.Image<Bgr, byte> imgMatchResult;
            Emgu.CV.Image<Gray, byte> imgComposite;
            // Recording 2 is passed as the first argument and recording 1 as the second.
            StitchingCalcs.DetectComputeMatch(rec2, rec1, out imgMatchResult, out imgComposite);

            // view
            pictureBoxAnalysis.Image = imgMatchResult?.AsBitmap();
            pictureBoxComposite.Image = imgComposite?.AsBitmap();
        }

        private void buttonBrowseRec1_Click(object sender, EventArgs e)
        {
            if (_ofd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                _filename_1 = _ofd.FileName;
                textBoxFile1.Text = Path.GetFileName(_filename_1);
                _ofd.InitialDirectory = Path.GetFullPath(_filename_1);
                // A nonzero return counts as failure: a message is shown and the left preview is
                // cleared, while the file name stays in the text box.
                if (_imageFileAccess_1.OpenImageFile(_filename_1, out _recProps_1) != 0)
                {
                    MessageBox.Show("Problem loading file: " + _filename_1);
                    pictureBoxLeft.Image = null;
                }
                else
                {
                    DateTime time;
                    Bitmap bmp;
                    // Only frame 0 is read, as a bitmap for the preview.
                    _imageFileAccess_1.ReadImage(0, _recProps_1, true, out time, out bmp, false);
                    pictureBoxLeft.Image = bmp;
                }
            }
        }


        /// <summary>
        /// Same steps as buttonBrowseRec1_Click, using the second ImageFileAccess, properties and
        /// the right preview.
        /// </summary>
        private void buttonBrowseRec2_Click(object sender, EventArgs e)
        {
            if (_ofd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                _filename_2 = _ofd.FileName;
                textBoxFile2.Text = Path.GetFileName(_filename_2);
                _ofd.InitialDirectory = Path.GetFullPath(_filename_2);
                if (_imageFileAccess_2.OpenImageFile(_filename_2, out _recProps_2) != 0)
                {
                    MessageBox.Show("Problem loading file: " + _filename_2);
                    pictureBoxRight.Image = null;
                }
                else
                {
                    DateTime time;
                    Bitmap bmp;
                    _imageFileAccess_2.ReadImage(0, _recProps_2, true, out time, out bmp, false);
                    pictureBoxRight.Image = bmp;
                }
            }
        }

        /// <summary>
        /// Both files are closed here whether or not each was opened by a browse.
        /// </summary>
        private void StitchMultiple_FormClosing(object sender, FormClosingEventArgs e)
        {
            _imageFileAccess_1.CloseImageFile();
            _imageFileAccess_2.CloseImageFile();
        }
    }
}
