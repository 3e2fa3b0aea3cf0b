/*
 * Aligns every frame of a recording to its first frame and writes the result as a new 12-bit
 * recording beside the source. Frame 0's 8-bit image is the reference: FAST keypoints with BRIEF
 * descriptors are computed once, and each later frame's descriptors are matched to them by Hamming
 * distance, filtered, and turned into a homography whose inverse warps the frame onto the
 * reference. The warped frames and the camera times read along the way are held in memory, then
 * cropped, scaled to 12-bit range, packed in parallel and appended in frame order to the output
 * file. Two modal windows show the reference and its detected corners during the run, and a
 * message box reports completion.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Emgu.CV.XFeatures2D;
using ImageAccess;
using LorraRex.Convert;
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RecordingViewer
{
    public class Stabilization
    {
        #region Stabilization

        /// <summary>
        /// Runs on the caller's thread and blocks on two preview dialogs and a final message box
        /// until each is closed; recProps supplies size and frame count and holds the cropped size
        /// on return.
        /// </summary>
        unsafe public static void StabilizeFrames(RecordingProperties recProps, string originalFilename, ImageFileAccess imageFileAccess_In, ImageFileAccess imageFileAccess_Out)
        {
            DateTime _CameraTime;
            ushort[] _ImageDataRaw;
            byte[] _ImageDataRaw8Ddemosaiced;

            double fminx = 0;
            double fmaxx = 0;
            double fminy = 0;
            double fmaxy = 0;

            string originalDirectory = Path.GetDirectoryName(originalFilename); ;
            // The name must contain ".quavirex", otherwise pos is -1 and Substring throws
            // ArgumentOutOfRangeException.
            int pos = originalFilename.IndexOf(".quavirex");
            string quavirexFilenameWithoutExtension = originalFilename.Substring(0, pos);
            // For run1.quavirex the output becomes run1_stab.quavirex in the same folder.
            string filename_Stabilized_QUAVIREX = quavirexFilenameWithoutExtension + "_stab.quavirex";
            string directoryFilename_Stabilized_Images = Path.Combine(originalDirectory, quavirexFilenameWithoutExtension + "_stab");
            // Any earlier output file and _stab folder are removed first, so this run starts
            // without them.
            if (File.Exists(filename_Stabilized_QUAVIREX))
                File.Delete(filename_Stabilized_QUAVIREX);
            if (Directory.Exists(directoryFilename_Stabilized_Images))
                Directory.Delete(directoryFilename_Stabilized_Images, true);

            // Frame 0 is the reference: its camera time is stored and its demosaiced 8-bit buffer
            // becomes the image every later frame is aligned to.
            imageFileAccess_In.ReadImage(0, recProps, out _CameraTime, out _ImageDataRaw, true, out _ImageDataRaw8Ddemosaiced, false);
            DateTime[] arTimes = new DateTime[recProps.TotalNumImages];
            arTimes[0] = _CameraTime;

            //convert to bytes
            byte[] imageDataRaw = new byte[recProps.Width * recProps.Height * 2];
            // Each 16-bit sample is shifted left by 4 and split into two bytes in the machine's
            // byte order, e.g. 0x0ABC becomes 0xABC0.
            for (int i = 0; i < _ImageDataRaw.Length; i++)
            {
                byte[] bytes = BitConverter.GetBytes((ushort)(_ImageDataRaw[i] << 4));
                imageDataRaw[i * 2] = bytes[0];
                imageDataRaw[i * 2 + 1] = bytes[1];
            }

            Image<Gray, byte> imageReference8 = null;

            unsafe
            {
                fixed (byte* ptr = _ImageDataRaw8Ddemosaiced)
                {
                    System.IntPtr v = (((System.IntPtr)ptr));
                    // The wrapped image points into the pinned array, so Clone copies it into its
                    // own buffer before the fixed block ends and the array may move.
                    imageReference8 = new Image<Gray, byte>(recProps.Width, recProps.Height, recProps.Width, v).Clone();
                }
            }

            Image<Gray, ushort>[] arrayImageStabilized = new Image<Gray, ushort>[recProps.TotalNumImages];

            //convert to 16-bits.
            fixed (ushort* ptr = _ImageDataRaw)
            {
                System.IntPtr v = (((System.IntPtr)ptr));
                Image<Gray, ushort> imageReference16 = new Image<Gray, ushort>(recProps.Width, recProps.Height, recProps.Width * 2, v);


            }

            // Slot 0 holds the reference itself, unwarped; converting the depth to 16-bit keeps
            // its values in 0 to 255.
            arrayImageStabilized[0] = imageReference8.ToUMat().ToImage<Gray, ushort>();

            DisplayImage(arrayImageStabilized[0].AsBitmap(), "reference image");

            // These corners (up to 1000, quality 0.01, spacing 1, block 3) feed only the preview
            // drawing below; the alignment uses the FAST and BRIEF features.
            var detector = new Emgu.CV.Features2D.GFTTDetector(1000, 0.01, 1, 3, false, 0.04);
            MKeyPoint[] keypoints = null;

            try
            {
                keypoints = detector.Detect(imageReference8);
            }
            catch (Exception err)
            {
                err.ToString();
            }



            PointF[] arr_keypoints = new PointF[keypoints.Length];

            for (int i = 0; i < keypoints.Length; i++)
            {
                arr_keypoints[i] = keypoints[i].Point;
            }

            Image<Bgr, Byte> imageReferenceBGR = imageReference8.Convert<Bgr, byte>();

            foreach (PointF pointF in arr_keypoints)
                imageReferenceBGR.Draw(new CircleF(pointF, 2), new Bgr(Color.Gold), 2);

            DisplayImage(imageReferenceBGR.AsBitmap(), "original with features");

            DateTime startTime = DateTime.Now;

            #region find match features

            //set the area to search for edges in the reference image.
            Image<Gray, byte> imageROI = imageReference8;
            // imageROI is the same object as imageReference8, so this full-frame ROI applies to
            // the reference used for matching.
            imageROI.ROI = new Rectangle(0, 0, imageROI.Width, imageROI.Height);

            // FAST with threshold 10 and non-max suppression; BRIEF then gives 32-byte binary
            // descriptors, which is why matching uses Hamming distance.
            FastFeatureDetector detector2D = new FastFeatureDetector(10, true, FastFeatureDetector.DetectorType.Type9_16);

            var extractor = new BriefDescriptorExtractor(32);
            VectorOfKeyPoint kpBase = new VectorOfKeyPoint();
            detector2D.DetectRaw(imageROI, kpBase);
            UMat featuresBase = new UMat();
            // Reference features are computed once here and reused for every later frame.
            extractor.Compute(imageROI, kpBase, featuresBase);

            #endregion

            // Frames 1 onward are read one at a time; only the warped result and the camera time
            // are kept.
            for (uint i = 1; i < recProps.TotalNumImages; i++)
            {
                imageFileAccess_In.ReadImage(i, recProps, out _CameraTime, out _ImageDataRaw, true, out _ImageDataRaw8Ddemosaiced, false);

                arTimes[i] = _CameraTime;

                unsafe
                {
                    fixed (ushort* ptr = _ImageDataRaw)
                    {
                        System.IntPtr v = (((System.IntPtr)ptr));
                        Image<Gray, ushort> imageSceneCurrentFrame16 = new Image<Gray, ushort>(recProps.Width, recProps.Height, recProps.Width * 2, v);
                    }
                }

                Image<Gray, byte> imageSceneCurrentFrame8;
                unsafe
                {
                    fixed (byte* ptr = _ImageDataRaw8Ddemosaiced)
                    {
                        System.IntPtr v = (((System.IntPtr)ptr));
                        imageSceneCurrentFrame8 = new Image<Gray, byte>(recProps.Width, recProps.Height, recProps.Width, v).Clone();
                    }
                }

                imageSceneCurrentFrame8.ROI = new Rectangle(0, 0, imageSceneCurrentFrame8.Width, imageSceneCurrentFrame8.Height);

                VectorOfKeyPoint kpToMatch = new VectorOfKeyPoint();
                detector2D.DetectRaw(imageSceneCurrentFrame8, kpToMatch);
                UMat featuresToMatch = new UMat();
                extractor.Compute(imageSceneCurrentFrame8, kpToMatch, featuresToMatch);

                // For each descriptor of the current frame the two nearest reference descriptors
                // are found, giving the ratio test below its second candidate.
                BFMatcher bf = new BFMatcher(DistanceType.Hamming, false);
                bf.Add(featuresBase);
                VectorOfVectorOfDMatch matches = new VectorOfVectorOfDMatch();

                int k = 2;
                double uniquenessThreshold = 0.80;

                bf.KnnMatch(featuresToMatch, matches, k, null);

                // One entry per current-frame descriptor, all set to 255; the votes clear entries
                // for rejected matches.
                Mat mask = new Mat(matches.Size, 1, DepthType.Cv8U, 1);
                mask.SetTo(new MCvScalar(255));

                // A match stays when its best distance is at most 0.8 of the second best, e.g. 40
                // against 60 (0.67) stays, 50 against 55 (0.91) is dropped.
                Features2DToolbox.VoteForUniqueness(matches, uniquenessThreshold, mask);

                int nonZero = CvInvoke.CountNonZero(mask);

                Mat homography = null;
                // A homography needs at least four point pairs, checked after the ratio test and
                // again after the scale (1.5 step) and rotation (20 bins) vote; RANSAC then
                // rejects pairs more than 2 pixels off.
                if (nonZero >= 4 && Features2DToolbox.VoteForSizeAndOrientation(kpBase, kpToMatch, matches, mask, 1.5, 20) >= 4)
                    homography = Features2DToolbox.GetHomographyMatrixFromMatchedFeatures(kpBase, kpToMatch, matches, mask, 2);

                // When alignment fails the identity is used, so the frame is stored as read.
                if (homography == null)
                    homography = Mat.Eye(3, 3, DepthType.Cv64F, 1);

                Mat homographyInv = new Mat();
                // The homography maps reference points to this frame's points; its inverse warps
                // the frame back onto the reference grid at the original size, with uncovered
                // pixels left black.
                CvInvoke.Invert(homography, homographyInv, Emgu.CV.CvEnum.DecompMethod.LU);

                Mat warpedImage = new Mat();

                CvInvoke.WarpPerspective(imageSceneCurrentFrame8, warpedImage, homographyInv, new System.Drawing.Size(imageSceneCurrentFrame8.Width, imageSceneCurrentFrame8.Height));

                // Stored at 16-bit depth but still holding 0 to 255 values, which the shift after
                // cropping raises to 12-bit range.
                arrayImageStabilized[(int)i] = warpedImage.ToImage<Gray, UInt16>(false);
                byte[] imageData_Stab8D = ((Image<Gray, UInt16>)arrayImageStabilized[(int)i]).Bytes;

            }
            // fminx, fmaxx, fminy and fmaxy stay 0, so (int)(0 - .999) truncates to 0 and each
            // trim starts at 0; rightTrim then takes Width % 4, e.g. 1282 gives 2 and a cropped
            // width of 1280.
            ushort leftTrim = (UInt16)(Math.Abs((int)(fminx - .999)));
            ushort rightTrim = (UInt16)(fmaxx + .999);
            ushort widthMod = (UInt16)((UInt16)(recProps.Width - leftTrim - rightTrim) % 4);
            if (widthMod != 0)
                rightTrim += widthMod;
            ushort topTrim = (UInt16)(Math.Abs((int)(fminy - .999)));
            ushort bottomTrim = (UInt16)(fmaxy + .999);


            // recProps is changed in place so the output header gets the cropped size. This must
            // happen before InitializeImageFile. The frames are added 12-bit packed, so the header
            // says 12-bit whatever the source.
            recProps.Width -= (UInt16)(leftTrim + rightTrim);
            recProps.Height -= (UInt16)(topTrim + bottomTrim);
            imageFileAccess_Out.InitializeImageFile(filename_Stabilized_QUAVIREX, new RecordingProperties(recProps) { ImageFormat = QUAVIREX.Common.enImageFormat.TwelveBit });

            QUAVIREX_Image[] arImages = new QUAVIREX_Image[arrayImageStabilized.Length];

            // Each iteration writes only its own arImages slot, so frames convert in parallel
            // without locking and are appended afterwards in index order.
            Parallel.For(0, arrayImageStabilized.Length, (idx, loopState) =>
            {
                Image<Gray, UInt16> image = arrayImageStabilized[idx];
                // recProps already holds the cropped size here, so the rectangle starts at the
                // left and top trims and spans the new width and height.
                Rectangle ROI = new Rectangle((int)leftTrim, (int)topTrim, (int)recProps.Width, (int)recProps.Height);

                Image<Gray, UInt16> imageCropped = image.Copy(ROI);

                byte[] imageData_Stab8D_Cropped = ((Image<Gray, UInt16>)imageCropped).Bytes;
                ushort[] imageData16_Stab8D_Cropped = new ushort[imageData_Stab8D_Cropped.Length / 2];
                int z = 0;
                // Each word is read back from the bytes and shifted left by 4, e.g. 255 becomes
                // 4080, the top of the 12-bit range.
                for (int i = 0; i < (imageData_Stab8D_Cropped.Length / 2); i++)
                {
                    ushort word = BitConverter.ToUInt16(imageData_Stab8D_Cropped, z);
                    word <<= 4;
                    imageData16_Stab8D_Cropped[(z / 2)] = word;
                    byte[] bytes = BitConverter.GetBytes(word);
                    z += 2;
                }


                // The converter gets the cropped size and the shifted words; its result is the
                // frame data stored in the 12-bit output.
                byte[] imageData12Packed8D = ConvertImageData.ConvertWordsSixteenToBytesTwelve(
                        recProps.Width,
                        recProps.Height,
                        imageData16_Stab8D_Cropped
                        );

                // Frame index and camera time come from the same position in the arrays filled
                // during matching.
                arImages[idx] = new QUAVIREX_Image(imageData12Packed8D, (uint)idx, arTimes[idx]);
            });

            // AddImage runs sequentially so the file holds the frames in order from 0 upward.
            for (int i = 0; i < arrayImageStabilized.Length; i++)
            {
                imageFileAccess_Out.AddImage(arImages[i], false);
            }

            // The frame count is the same as the source; only width and height shrank.
            imageFileAccess_Out.UpdateAndCloseImageFile(recProps.TotalNumImages);



            TimeSpan duration = new TimeSpan(DateTime.Now.Ticks - startTime.Ticks);

            MessageBox.Show("Stabilization complete.");
        }

        /// <summary>
        /// Opens a modal 900 by 500 window with the bitmap scaled to fit; ShowDialog blocks the
        /// caller until it is closed, pausing stabilization.
        /// </summary>
        static void DisplayImage(Bitmap bmp, string txt)
        {
            Form f = new Form() { Size = new System.Drawing.Size(900, 500) };
            PictureBox pb = new PictureBox();
            pb.SizeMode = PictureBoxSizeMode.Zoom;
            pb.Dock = DockStyle.Fill;
            f.Controls.Add(pb);
            pb.Image = bmp;
            f.Text = txt;
            f.ShowDialog();
        }
        #endregion
    }
}
