/*
 * Tracks point features from one 16-bit grayscale frame to the next through a native object in
 * CalculationsOptimized.dll. The constructor creates that object once, and every wrapper passes
 * its handle back, so Init must set the frame size and tracking parameters before Calc runs on
 * frames of that size. Calc flattens both images into ushort arrays, pins them with the point
 * buffers, and turns the native float pairs back into PointF values. Test and Test2 run the same
 * Init-then-Calc sequence on a synthetic frame pair and on caller-supplied 8-bit frames.
 */
using Emgu;
using Emgu.CV;
using Emgu.CV.Structure;
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;


namespace QUAVIREX.Calculations
{
    public partial class DisplacementHighResCalcs
    {
        private bool _enabled = false;

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr CreateHighResFlow();

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Init(IntPtr highResFlow, int width, int height, int winSize, int numLevels, int numIterations, float threshold);

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int Calc(IntPtr highResFlow, UInt16* pPrev, UInt16* pNext, int width, int height, int numFeatures, float* prevPoints, float* nextPoints);

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int GetCorners(IntPtr highResFlow, UInt16* frame, int width, int height, int numCorners, float* cornersOut, bool useSubpixel);

        /// <summary>
        /// Native handle returned by CreateHighResFlow; every native call below receives it as its
        /// first argument.
        /// </summary>
        private readonly IntPtr _highResFlow;

        /// <summary>
        /// Explicit offsets put x at byte 0 and y at byte 4, so an array of these is laid out as
        /// consecutive floats x0, y0, x1, y1 and can be handed to native code as a float pointer.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct packedPt
        {
            [FieldOffset(0)]
            public float x;

            [FieldOffset(4)]
            public float y;
        };


        /// <summary>
        /// Builds two black 640x480 frames with a filled 5x5 white square at (3,3) and at (6,6), a
        /// shift of 3 pixels on each axis, then tracks the point (3,3) between them; the tracked
        /// point is discarded and 0 is returned either way.
        /// </summary>
        public int Test()
        {
            Image<Gray, ushort> image1 = new Image<Gray, ushort>(new Size(640, 480));
            Image<Gray, ushort> image2 = new Image<Gray, ushort>(new Size(640, 480));

            image1.SetZero();
            image2.SetZero();

            MCvScalar white = new MCvScalar(65535);
            CvInvoke.Rectangle(image1,
                new Rectangle(new Point(3, 3), new Size(5, 5)),
                white,
                -1,
                Emgu.CV.CvEnum.LineType.EightConnected,
                0);
            CvInvoke.Rectangle(image2,
                new Rectangle(new Point(6, 6), new Size(5, 5)),
                white,
                -1,
                Emgu.CV.CvEnum.LineType.EightConnected,
                0);

            Init(image1.Width, image1.Height, 15, 5, 200, 1e-4f);

            PointF[] previousFeatures = new PointF[1];
            previousFeatures[0].X = 3;
            previousFeatures[0].Y = 3;

            PointF[] nextFeatures;
            Calc(image1, image2, previousFeatures, out nextFeatures);

            return 0;
        }

        public int Test2(Image<Gray, byte> img1, Image<Gray, byte> img2, PointF[] features)
        {
            Image<Gray, ushort> image1 = img1.Convert<Gray, ushort>();
            Image<Gray, ushort> image2 = img2.Convert<Gray, ushort>();

            // Scaling by 256 stretches the 8-bit range over the 16-bit one, e.g. 255 becomes
            // 65280.
            image1 = image1 * 256;
            image2 = image2 * 256;

            // The marker circle is drawn on a copy so the frame given to Calc stays unmarked;
            // features must hold at least one point or features[0] throws.
            Image<Gray, ushort> image1560 = image1.Clone();

            MCvScalar white = new MCvScalar(65535);
            CvInvoke.Circle(image1560, new Point((int)features[0].X, (int)features[0].Y), 5, white, 1);
            CvInvoke.Imshow("im1", image1560);
            // WaitKey(1) gives the HighGUI windows a moment to render without waiting for a key.
            CvInvoke.WaitKey(1);
            CvInvoke.Imshow("im2", image2);
            CvInvoke.WaitKey(1);



            Init(image1.Width, image1.Height, 15, 4, 5, 1e-5f);

            PointF[] nextFeatures;
            Calc(image1, image2, features, out nextFeatures);

            for (int i = 0; i < nextFeatures.Length; i++)
            {
                Console.WriteLine("Feature {0}: {1}->{2},{3}->{4}", i, features[i].X, nextFeatures[i].X, features[i].Y, nextFeatures[i].Y);
            }

            return 0;
        }
        public DisplacementHighResCalcs()
        {
            _highResFlow = CreateHighResFlow();
        }

        ~DisplacementHighResCalcs()
        {
        }

        public int Init(int width, int height, int winSize, int numLevels, int numIterations, float threshold)
        {
            return Init(_highResFlow, width, height, winSize, numLevels, numIterations, threshold);
        }

        /// <summary>
        /// Tracks features from prev to next (16-bit frames of Init's size); a feature that can't
        /// be tracked keeps its position.
        /// </summary>
        public unsafe int Calc(Image<Gray, ushort> prev, Image<Gray, ushort> next, PointF[] prevFeatures, out PointF[] nextFeatures)
        {
            // Both buffers are sized from the first frame, so the second frame must have the same
            // width and height.
            int width = prev.Width;
            int height = prev.Height;
            ushort[] prevData = new ushort[width * height];
            ushort[] nextData = new ushort[width * height];
            // Mat.CopyTo writes the pixels row after row into the flat array, giving the
            // contiguous buffer the native call reads.
            prev.Mat.CopyTo(prevData);
            next.Mat.CopyTo(nextData);

            packedPt[] prevPts = new packedPt[prevFeatures.Length];
            packedPt[] nextPts = new packedPt[prevFeatures.Length];
            for (int i = 0; i < prevFeatures.Length; i++)
            {
                prevPts[i].x = prevFeatures[i].X;
                prevPts[i].y = prevFeatures[i].Y;
            }

            int result;
            // Pinning stops the garbage collector from moving the four arrays while native code
            // holds raw pointers to them; the pointers are only valid inside this block.
            fixed (ushort* pPrev = prevData, pNext = nextData)
            fixed (packedPt* pPrevPts = prevPts, pNextPts = nextPts)
            {
                // nextPts starts zeroed and is written by the native side; the native return code
                // is passed back unchanged.
                result = Calc(_highResFlow, pPrev, pNext, width, height, prevPts.Length, (float*)pPrevPts, (float*)pNextPts);
            }

            nextFeatures = new PointF[prevFeatures.Length];
            for (int i = 0; i < nextFeatures.Length; i++)
            {
                nextFeatures[i] = new PointF(nextPts[i].x, nextPts[i].y);
            }
            return result;
        }
    }
}
