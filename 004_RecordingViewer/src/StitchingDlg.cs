/*
 * Splits the first frame of a recording into overlapping left and right halves and stitches them
 * back together through StitchingCalcs. Setup must supply the file access and recording properties
 * before Process is clicked. The right half is shifted down by the offset box and rotated by the
 * angle box before matching. The frame, both halves, the match picture and the composite each
 * appear in their own picture box.
 */
namespace RecordingViewer
{
    using System;
    using System.Windows.Forms;
    using Emgu.CV;
    using Emgu.CV.CvEnum;
    using Emgu.CV.Structure;

    public partial class StitchingDlg : Form
    {
        ImageAccess.ImageFileAccess _imageFileAccess;
        ImageAccess.RecordingProperties _recProps;

        public StitchingDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The click handler uses both fields without checking them.
        /// </summary>
        public void Setup(ImageAccess.ImageFileAccess imageFileAccess, ImageAccess.RecordingProperties recProps)
        {
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
        }
        private void buttonProcess_Click(object sender, EventArgs e)
        {
            // Read The image for the first index
            DateTime imageTime;
            System.Drawing.Bitmap bt;
            _imageFileAccess.ReadImage(0,_recProps,true,out imageTime,out bt,false);
            pictureBox0.Image = bt;
            // Determine the overlap size
            Single overlapPerc = Convert.ToSingle(textBoxOverlap.Text);
            // A 1000-pixel-wide frame at 10% gives 100, already a multiple of 4. A 1030-pixel
            // frame gives 103, which is rounded up to 104.
            int overlap = (int)(bt.Width * overlapPerc / 100.0f);
            int remainder = overlap % 4;
            // Set the size to be divisable by 4
            if (remainder != 0)
                overlap += 4 - remainder;

            // Each half is half the width plus the overlap. For a width of 1000 and an overlap of
            // 100, the left half covers columns 0–599 and the right half 400–999, so they share
            // 200 columns.
            int editWidth = ((int)bt.Width / 2) + overlap;
            // Get All the bytes for the first index
            ushort[] shortBuf = null;
            byte[] sourceBuf = null;
            // The raw buffer is read as one byte per pixel with a row stride of bt.Width, which
            // the copy loops below assume.
            _imageFileAccess.ReadImage(0, _recProps, out imageTime, out shortBuf, true, out sourceBuf, false, false);
            // Copy the left portion and the right portion into seperate images.
            byte[] leftBuffer = new byte[editWidth * bt.Height];
            for(int y=0;y<bt.Height;y++)
            {
                for(int x=0;x<editWidth;x++)
                {
                    leftBuffer[y * editWidth + x] = sourceBuf[y * bt.Width + x];
                }
            }
            // Put the left portion into an image
            Image<Gray,byte> leftImage= null;
            unsafe
            {
                fixed (byte* srcptrbeg = leftBuffer)
                {
                    IntPtr srcbptr = (IntPtr)srcptrbeg;
                    // This Image constructor wraps the pinned buffer without copying it. Copy() is
                    // needed to get an image that owns its pixels, because the pointer is valid
                    // only inside the fixed block.
                    leftImage = new Image<Gray, byte>(editWidth, (int)_recProps.Height, editWidth, srcbptr).Copy();
                }
            }
            //Offset the image to the left so that the overlap is the only section in the buffer
            byte[] leftOffsetBuffer = new byte[overlap * bt.Height];
            int baseX = editWidth - overlap;
            for (int y = 0; y < bt.Height;y++)
            {
                for(int x=0;x<overlap;x++)
                {
                    leftOffsetBuffer[y * overlap + x] = sourceBuf[y * bt.Width + baseX + x];
                }
            }
            unsafe
            {
                fixed (byte* srcptrbeg = leftOffsetBuffer)
                {
                    IntPtr srcbptr = (IntPtr)srcptrbeg;
                    new Image<Gray, byte>(overlap, (int)_recProps.Height, overlap, srcbptr);
                }
            }
            pictureBoxLeft.Image = leftImage.AsBitmap();
            byte[] rightBuffer = new byte[editWidth * bt.Height];
            for(int y=0; y< bt.Height;y++)
            {
                for(int x=0;x<editWidth;x++)
                {
                    // Starting at column bt.Width - editWidth takes the rightmost editWidth
                    // columns of each row.
                    rightBuffer[y * editWidth + x] = sourceBuf[(bt.Width - editWidth) + (y * bt.Width) + x];
                }
            }
            Image<Gray, byte> rightImage = null;
            unsafe
            {
                fixed (byte* srcptrbeg = rightBuffer)
                {
                    IntPtr srcbptr = (IntPtr)srcptrbeg;
                    rightImage = new Image<Gray, byte>(editWidth, (int)_recProps.Height, editWidth, srcbptr).Copy();
                    // Non-numeric text in the offset or rotation box makes Convert throw a
                    // FormatException.
                    int offset = Convert.ToInt32(textBoxOffset.Text);
                    if (offset != 0)
                    {
                        // A positive offset moves the right half down into a taller black image,
                        // so an offset of 5 adds five black rows on top.
                        Image<Gray, byte> ngImage = new Image<Gray, byte>(new System.Drawing.Size(editWidth, _recProps.Height + offset));
                        rightImage.ROI = new System.Drawing.Rectangle(0, 0, editWidth, (int)_recProps.Height);
                        ngImage.ROI = new System.Drawing.Rectangle(0, offset, editWidth, (int)_recProps.Height);
                        CvInvoke.cvCopy(rightImage, ngImage, IntPtr.Zero);
                        CvInvoke.cvResetImageROI(ngImage);
                        rightImage = ngImage;
                    }
                    int angle = Convert.ToInt32(textBoxAngle.Text);
                    // The angle is in degrees with a black fill, and the true flag keeps the
                    // original size, so corners may be cut off.
                    if (angle != 0)
                        rightImage = rightImage.Rotate(angle, new Gray(0),true);
                }
            }
            pictureBoxRight.Image = rightImage.AsBitmap();
            Emgu.CV.Image<Bgr, byte> analysis;
            Emgu.CV.Image<Gray,byte> composite;
            // The right half is the model warped onto the left half's frame. Either output can
            // come back null, and the null-conditional calls then clear the picture boxes.
            StitchingCalcs.DetectComputeMatch(rightImage, leftImage, out analysis, out composite);

            pictureBoxAnalysis.Image = analysis?.AsBitmap();
            pictureBoxComposite.Image = composite?.AsBitmap();
        }
    }
}
