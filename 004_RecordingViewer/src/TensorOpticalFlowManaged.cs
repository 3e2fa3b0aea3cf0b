/*
 * Wraps a native object from QUAVIREX.Vision.dll through its handle. The constructor creates the
 * object, LoadFrame hands it frames by index, TestDisplacement passes caller-supplied x and y
 * buffers for a region, and Dispose releases it. Each call pins the managed arrays only for the
 * duration of the native call.
 */
using System;
using System.Runtime.InteropServices;

namespace RecordingViewer
{
    public class TensorOpticalFlowManaged
    {
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr tensorOfConstructor(uint frameCount, uint width, uint height, uint blocks, uint winSize, float noiseThresh, float maxEigenThresh);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void tensorOfDestructor(IntPtr pObj);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int tensorOfLoadFrame(IntPtr pObj, uint frameIdx, ushort* frame);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int tensorOfTestDisplacement(IntPtr pObj, uint ROIx, uint ROIy, double factor, double* x, uint xLen, double* y, uint yLen);

        private IntPtr _unmanagedInstance;
        private int _frameCount;
        private int _width;
        private int _height;

        public TensorOpticalFlowManaged(int frameCount, int width, int height, int pyramidLevels, float epsilon)
        {
            _frameCount = frameCount;
            _width = width;
            _height = height;
            // The window size is 2 to the power of pyramidLevels minus 1: 4 levels give 8 and 1
            // level gives 1, while 0 gives 0.5, which the cast turns into 0.
            uint windowSize = (uint)Math.Pow(2.0, pyramidLevels - 1);
            // The block count is fixed at 1 and the last threshold at 100; epsilon is passed as
            // the noise threshold.
            _unmanagedInstance = tensorOfConstructor((uint)frameCount, (uint)width, (uint)height, 1, windowSize, epsilon, 100.0f);
        }

        public unsafe bool LoadFrame(uint frameIdx, ushort[] frame)
        {
            // Pinning keeps the array in place while the native code reads it. The method returns
            // true only when the native status is 0.
            fixed (ushort* pFrame = frame)
            {
                IntPtr pObj = _unmanagedInstance;
                int status = tensorOfLoadFrame(pObj, frameIdx, pFrame);
                return status == 0;
            }
        }

        public unsafe void TestDisplacement(uint ROIx, uint ROIy, double factor, double[] x, double[] y)
        {
            // Each array's length is passed with its pointer. On a zero handle nothing is called,
            // and the native return value is discarded.
            fixed (double* xFixed = x, yFixed = y)
            {
                if (_unmanagedInstance != IntPtr.Zero)
                    tensorOfTestDisplacement(_unmanagedInstance, ROIx, ROIy, factor, xFixed, (uint)x.Length, yFixed, (uint)y.Length);
            }
        }

        public void Dispose()
        {
            // Frees the native object that the constructor created.
            if (_unmanagedInstance != null)
                tensorOfDestructor(_unmanagedInstance);
        }
    }
}
