using System;
using System.Collections.Generic;
using Emgu.CV;
using Emgu.CV.Structure;
using System.Drawing;
using System.Runtime.InteropServices;

using QUAVIREX.Common;
using ImageAccess;

namespace QUAVIREX.Calculations
{
    public class StereoHelperExt
    {
#region StereoCOP
        private const string STR_QuavirexVisionDll = "QUAVIREX.Vision.dll";

        /// <summary>
        /// Finds the best sparse corresponding points within the entire image
        /// </summary>
        /// <param name="showFeatures">1 if we want to view feateures, 0 otherwise</param>
        [DllImport(STR_QuavirexVisionDll, CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern int GetStereoMatch(byte* pLeftImg, byte* pRightImg, int width, int height, int left_x, int left_y, out double right_x, out double right_y, int showFeatures);

        /// <summary>
        /// Finds the best sparse corresponding points within the ROI
        /// </summary>
        /// <param name="showFeatures">1 if we want to view feateures, 0 otherwise</param>
        [DllImport(STR_QuavirexVisionDll, CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern int GetBestSparseMatchInROI(byte* pLeftImg, byte* pRightImg,
                                                         int width, int height, int roi_x, int roi_width,
                                                         out double right_x, out double right_y, int showFeatures);

        /// <summary>
        /// finds matching feature pairs
        /// </summary>
        /// <param name="width">the width of both images must match</param>
        /// <param name="height">the height of both images must match</param>
        /// <param name="numFound">the number of matching features found</param>
        /// <param name="leftFeatures">the left image features</param>
        /// <param name="rightFeatures">the right image matching features</param>
        /// <param name="showMatches">show the found matches as an image</param>
        [DllImport(STR_QuavirexVisionDll, CallingConvention = CallingConvention.Cdecl)]
        unsafe static extern int findBestCorrespondences(byte* pLeftImg, byte* pRightImg, int width, int height,
                                                         out int numFound, Point2f_Packed* leftFeatures, Point2f_Packed* rightFeatures, int showMatches);

        /// <summary>
        /// Finds matching feature points in the left and right images
        /// </summary>
        /// <param name="numFeatures">maximum number of features desired -- limited to 16 right now</param>
        public unsafe static bool GetStereoFeatures(Image<Gray,byte> left, Image<Gray, byte> right, uint numFeatures, out PointF[] leftFeature, out PointF[] rightFeature)
        {
            // convert Image to Mat
            Mat lmat = left.Mat;
            // Both Mats are copied into managed arrays sized Width*Height, which assumes one byte
            // per pixel and no row padding; the native call reads those arrays as dense buffers.
            Mat rmat = right.Mat;

            // create Bytes array to hold the Mat array
            byte[] lbytes = new byte[left.Width * left.Height];
            byte[] rbytes = new byte[right.Width * right.Height];

            // copy Mat to Bytes array
            lmat.CopyTo(lbytes);
            rmat.CopyTo(rbytes);

            // set defaults
            leftFeature = null;
            rightFeature = null;

            // the most features we return from the C++ call - change this to return
            // more features -- right now we just return 16
            const int MAX_FEATURES_COUNT = 16;

            // create calculation return values
            Point2f_Packed[] leftFeatures = new Point2f_Packed[MAX_FEATURES_COUNT];
            // The native side writes up to MAX_FEATURES_COUNT entries into each array, so both
            // must hold at least that many or the fixed pointers would be overrun.
            Point2f_Packed[] rightsFeatures = new Point2f_Packed[MAX_FEATURES_COUNT];

            // call the C++
            fixed (byte* pleft = lbytes, pright = rbytes)
            {
                // Both feature arrays stay pinned for the native call so the collector cannot move
                // them while C++ writes through the pointers.
                fixed (Point2f_Packed* pleftFeatures = leftFeatures, prightFeatures = rightsFeatures)
                {
                    // ask for no output display
                    int dispImg = 0;

                    int numFound;
                    // Any nonzero return is treated as failure; both out arrays then stay null and
                    // the caller gets false.
                    if (findBestCorrespondences(pleft, pright, left.Width, left.Height, out numFound, pleftFeatures, prightFeatures, dispImg) != 0)
                    {
                        // error - return false
                        return false;
                    }
                    else
                    {
                        // arrays returned must be same length - returned one at a time for now.
                        leftFeature = new PointF[numFound];
                        // numFound is used as returned, so both arrays always have the same length
                        // and pairs share an index.
                        rightFeature = new PointF[numFound];

                        // extract the found features 
                        for (int i = 0; i < numFound; i++)
                        {
                            leftFeature[i].X = leftFeatures[i].X;
                            leftFeature[i].Y = leftFeatures[i].Y;
                            rightFeature[i].X = rightsFeatures[i].X;
                            rightFeature[i].Y = rightsFeatures[i].Y;
                        }
                    }
                }
            }

            // restrict return to desired number of return features
            int numReturned = (int)(numFeatures > MAX_FEATURES_COUNT ? MAX_FEATURES_COUNT : numFeatures);
            // The count is capped at 16 whatever the caller asks for; for example numFeatures 40
            // with 10 found returns 10, and numFeatures 5 with 10 found returns 5.
            if (leftFeature.Length > numReturned)
            {
                Array.Resize(ref leftFeature, numReturned);
                Array.Resize(ref rightFeature, numReturned);
            }

            return true;
        }
#endregion // StereoCPP

#region StereoDelayAndSecondaryROI

        /// <summary>
        /// returns true if the pixel is outside the overlap ROI
        /// </summary>
        public static bool IsPixelOutsideOverlapRegion(uint pixel, RecordingProperties recProps)
        {
            bool isOutside = false;
            // Only the overlap rectangle on the left image is used, so the test stays in
            // left-image coordinates.
            Rectangle roi = recProps.StereoOverlapRonL;
            uint left = (uint)roi.X;
            uint top = (uint)roi.Y;
            // The pixel is a linear index into a row-major image, so row and column come from
            // dividing by the recording width.
            uint row = pixel / recProps.Width;
            uint col = pixel % recProps.Width;

            // we never compare with the right, since that will recalc ROI position

            // this should work for small limits
            long bottom = recProps.DisplayHeight - 1 + (long)top;

            // check left/top
            if (col < left)
            {
                isOutside = true;
            }
            else if (row < top)
            {
                isOutside = true;
            }
            else if (row > bottom)
            {
                isOutside = true;
            }

            // No right-edge test is made, so a column past the ROI's right side still counts as
            // inside.
            return isOutside;
        }

        /// <summary>
        /// Gets the secondary ROI starting at the current ROI.X and ending at the right edge of the image and
        /// finds where the correlation is best in the right image and updates roi accordingly.  If
        /// correlation cannot proceed, an empty ROI is returned.
        /// </summary>
        /// <param name="secOffset">not used</param>
        /// <returns>the determination of the secondary ROI</returns>
        public static unsafe enSecondaryRoiReturnCode GetSecondaryROI(Image<Gray, byte> left, Image<Gray, byte> right, RectangleF roi, float secOffset, out RectangleF secRoi)
        {
            RectangleF test = new RectangleF();

            int roiHeight = (int)roi.Height;
            // Rows are added above and below so the search band reaches
            // SECONDARY_IMAGE_WIDTH_LIMIT rows; for example a 60-row ROI gets 60 extra rows on
            // each side and becomes 180.
            int defClipTarget = (SECONDARY_IMAGE_WIDTH_LIMIT - roiHeight) / 2;
            int topSpan = (int)roi.Y;
            int btmSpan = left.Height - (int)roi.Y;
            // Each side is capped by the space available, so the band never starts above row zero;
            // near an edge the band is shorter than the limit.
            int topClip = defClipTarget <= topSpan ? defClipTarget : topSpan;
            int btmClip = defClipTarget <= btmSpan ? defClipTarget : btmSpan;
            roiHeight = roiHeight + topClip + btmClip;
            int top = (int)roi.Y - topClip;

            secRoi = RectangleF.Empty;
            int left_x = 0;

            // trim the width to a multiple of 4
            int iWidth = left.Width - left_x;
            // The width is cut down to a multiple of 4; for example 642 becomes 640, and both
            // images are cropped to the same width.
            int evenWidthAdd = iWidth % 4;
            if (evenWidthAdd != 0)
            {
                iWidth -= evenWidthAdd;
            }

            Rectangle group1_roi = new Rectangle(left_x, top, iWidth, roiHeight);
            Rectangle group2_roi = new Rectangle(0, top, iWidth, roiHeight);
            Image<Gray, byte> group1 = left;
            Image<Gray, byte> group2 = right;
            // Setting ROI here changes the ROI on the caller's own images, because group1 and
            // group2 are the same objects as left and right, so it is restored once copied.
            Rectangle group1_oldRoi = group1.ROI;
            Rectangle group2_oldRoi = group2.ROI;
            group1.ROI = group1_roi;
            group2.ROI = group2_roi;
            Image<Gray, byte> group1_copy = group1.Copy();
            // Copy gives dense buffers holding only the ROI, which is what the native call reads
            // through Bytes.
            Image<Gray, byte> group2_copy = group2.Copy();
            group1.ROI = group1_oldRoi;
            group2.ROI = group2_oldRoi;

            // get pointers to the left/right images
            fixed (byte* pLeftImg = group1_copy.Bytes, pRightImg = group2_copy.Bytes)
            {
                // call secondary ROI producing fcn
                double test_x, test_y;

                int showFeatures = 0;
                if (GetBestSparseMatchInROI(pLeftImg, pRightImg, (int)group1_copy.Width, (int)group1_copy.Height,
                    (int)roi.X - left_x, (int)roi.Width,
                    out test_x, out test_y, showFeatures) == 1)
                {
                    // A return of 1 means no match and leaves secRoi empty; any other return value
                    // is taken as success.
                    return enSecondaryRoiReturnCode.ROI_NO_MATCH;
                }

                test.Width = roi.Width;
                test.Height = roi.Height;
                test.Y = roi.Y - (float)test_y;
                // The returned offsets are subtracted from the left ROI position, so the secondary
                // ROI keeps the original size and moves only by the measured shift.
                test.X = roi.X - (float)test_x;
            }

            secRoi = test;
            return enSecondaryRoiReturnCode.ROI_FOUND;
        }
#endregion // StereoDelayAndSecondaryROI

#region SecondaryROIHelpers
        /// <summary>
        /// Target height in rows of the band searched for the secondary match.
        /// </summary>
        private const int SECONDARY_IMAGE_WIDTH_LIMIT = 180;
#endregion
    }
}
