/*
 * Thin wrapper over a native filtering library, plus the DoWork handlers that drive it from a
 * BackgroundWorker. A run is set up with InitFilter or InitHdrFilter, given filters with
 * PushFilter or PushHdrFilter, executed by ProcessImages or ProcessImagesHdr on the worker thread,
 * and on the Hdr path finished with CommitHdrFilter. The native loop calls GetProgress, which
 * forwards progress to the worker and turns a pending cancellation into a native cancel and a
 * cancelled result. The worker and its event args are stored per run, so one instance serves one
 * run at a time.
 */
using ImageAccess;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace QUAVIREX.Shared.Controls
{
    internal class FilterOptimized
    {
        /// <summary>
        /// Kept in a field so the delegate handed to native code stays reachable while the native
        /// loop may call it; a temporary could be garbage collected mid-run.
        /// </summary>
        private ProgressCallbackDelegate _progressCallbackDelegate;

        private BackgroundWorker bw;

        /// <summary>
        /// Stored by the DoWork handler so the callback can mark the run cancelled.
        /// </summary>
        private DoWorkEventArgs _e;

        #region Constructor 
        public FilterOptimized()
        {
            _progressCallbackDelegate = new ProgressCallbackDelegate(GetProgress);
        }

        #endregion

        #region External Methods

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ProgressCallbackDelegate(int value);

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 CreateFilteredRecording([MarshalAs(UnmanagedType.LPWStr)] string srcName, [MarshalAs(UnmanagedType.LPWStr)] string dstName, 
            Int32 startFrame, Int32 endFrame);

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 DestroyFilteredRecording();

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void DoWorkFilterRecording(ProgressCallbackDelegate progressCallback);

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void CancelFilteredRecording();

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 AddFilter(Int32 type, float cutoffLow, float cutoffHigh);

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static unsafe extern Int32 SetPixelMask(byte* pMask, uint num_pixels);

        // Hdr Recording calls
        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 CreateFilteredHdrRecording([MarshalAs(UnmanagedType.LPWStr)] string srcName, [MarshalAs(UnmanagedType.LPWStr)] string dstName, Int32 framesHdr, float framerateHdr, int numFramesToProcess);

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 CommitFilteredHdrRecording();

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void DoWorkFilterHdrRecording(ProgressCallbackDelegate progressCallback);

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Int32 AddHdrFilter(float freq);
        #endregion


        #region Public Methods 
        /// <summary>
        /// Called from native code on the worker thread; setting Cancel on the stored args makes
        /// RunWorkerCompleted report Cancelled once the native loop returns.
        /// </summary>
        public void GetProgress(int val)
        {
            if (val == 300)
            {
                _e.Cancel = true;
            }
            
            bw.ReportProgress(val);
            // CancellationPending is polled once per callback, so a cancel request takes effect at
            // the next progress report.
            if (bw.CancellationPending)
            {
                CancelFilteredRecording();
                _e.Cancel = true;
            }
        }

        public void ProcessImages(object sender, DoWorkEventArgs e)
        {
            _e = e;
            // Must be set before the native loop starts, because GetProgress uses both on its
            // first callback.
            bw = sender as BackgroundWorker;

            try
            {
                DoWorkFilterRecording(_progressCallbackDelegate);
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        public void ProcessImagesHdr(object sender, DoWorkEventArgs e)
        {
            _e = e;
            bw = sender as BackgroundWorker;
            try
            {
                DoWorkFilterHdrRecording(_progressCallbackDelegate);
            }
            catch (Exception exception)
            {
                throw exception;
            }

        }
        #endregion Public Methods

        #region Filter Methods 
        public bool InitFilter(string inputFile, string outputFile, Int32 startFrame, Int32 endFrame)
        {
            // Any earlier native run is cancelled before a new one is created; a nonzero creation
            // status gives false.
            CancelFilteredRecording();

            if (CreateFilteredRecording(inputFile, outputFile, startFrame, endFrame) != 0)
            {
                return false;
            }

            return true;
        }

        public bool InitHdrFilter(string inputFile, string outputFile, Int32 newSamples, float newFrameRate, int numFramesToProcess)
        {
            CancelFilteredRecording();

            if (CreateFilteredHdrRecording(inputFile, outputFile, newSamples, newFrameRate, numFramesToProcess) != 0)
            {
                return false;
            }

            return true;
        }

        public bool CommitHdrFilter()
        {
            // Returns true only for a zero native status.
            if (CommitFilteredHdrRecording() != 0)
            {
                return false;
            }

            return true;
        }

        public Int32 PushFilter(Int32 type, float cutoffLow, float cutoffHigh)
        {
            return AddFilter(type, cutoffLow, cutoffHigh);
        }

        public Int32 PushHdrFilter(float freq)
        {
            return AddHdrFilter(freq);
        }

        public unsafe Int32 SetMask(byte[] mask)
        {
            uint size = (uint)mask.Length;
            // fixed pins the array only for the duration of the call, giving the native side a
            // stable pointer and the element count; an empty array yields a null pointer with size
            // zero.
            fixed (byte* pMask = mask)
            {
                return SetPixelMask(pMask, size);
            }
        }
        #endregion
    }
}
