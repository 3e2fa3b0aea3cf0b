/*
 * Runs a frame-filtering job implemented in CalculationsOptimized.dll on a recorded file, in a
 * plain and an HDR variant. InitFilter or InitHdrFilter create the native job, PushFilter,
 * PushHdrFilter and SetMask configure it, and ProcessImagesAsync or ProcessImagesHdrAsync run the
 * blocking native loop on a thread-pool thread, reporting progress through the delegate given to
 * the constructor. The native functions take no handle argument, so the job being configured lives
 * on the native side rather than in this object. CancelFiltering signals the native side and the
 * token source shared with a running process call.
 */
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Emgu.CV;
using QUAVIREX.Common;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ImageAccess;

namespace QUAVIREX.Calculations
{
    public class FilterOptimized
    {
        private readonly ILogger _logger;

        /// <summary>
        /// StdCall matches the convention of the native imports, so the native loop can call this
        /// delegate back with an int progress value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ProgressCallbackDelegate(int value);

        /// <summary>
        /// Created by a process call when none exists and disposed and cleared in its finally
        /// block, so it is non-null only while processing runs; CancelFiltering relies on that to
        /// tell whether anything is running.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Held in a field so the delegate stays referenced while native code calls it; a collected
        /// delegate would leave the native side calling a dangling function pointer.
        /// </summary>
        private readonly ProgressCallbackDelegate _progressCallbackDelegate;

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int CreateFilteredRecording([MarshalAs(UnmanagedType.LPWStr)] string srcName,
            [MarshalAs(UnmanagedType.LPWStr)] string dstName,
            int startFrame,
            int endFrame);

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int DestroyFilteredRecording();

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void DoWorkFilterRecording(ProgressCallbackDelegate progressCallback);


        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void CancelFilteredRecording();

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddFilter(int type, float cutoffLow, float cutoffHigh);

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int SetPixelMask(
            byte* pMask,
            UInt32 num_pixels
            );

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int CreateFilteredHdrRecording(
            [MarshalAs(UnmanagedType.LPWStr)] string srcName,
            [MarshalAs(UnmanagedType.LPWStr)] string dstName,
            int framesHdr,
            float framerateHdr,
            int numFramesToProcess);

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int CommitFilteredHdrRecording();

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void DoWorkFilterHdrRecording(ProgressCallbackDelegate progressCallback);
        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AddHdrFilter(float freq);

        public FilterOptimized(ILogger logger, ProgressCallbackDelegate progressCallbackDelegate)
        {
            _logger = logger;
            _progressCallbackDelegate = progressCallbackDelegate;
        }

        public async Task<Result> ProcessImagesAsync()
        {
            // Checked before any work starts because the native loop receives this delegate as its
            // progress callback.
            if(_progressCallbackDelegate == null)
            {
                throw new InvalidOperationException("_progressCallbackDelegate cannot be NULL");
            }

            try
            {
                if (_cts == null)
                {
                    _cts = new CancellationTokenSource();
                }

                // The native call blocks until all frames are processed, so it runs on a
                // thread-pool thread; the token only prevents the delegate from starting if
                // already cancelled and does not interrupt the native call once it runs.
                await Task.Run(() =>
                {
                    //process frames
                    DoWorkFilterRecording(_progressCallbackDelegate);
                }, _cts.Token).ConfigureAwait(false);

                // A cancellation requested while the native call ran turns the result into
                // OperationCancelled even though the call returned normally.
                return _cts.Token.IsCancellationRequested ? Result.OperationCancelled : Result.OK;
            }
            catch (Exception ex)
            {
                // Any exception lands here, including the TaskCanceledException from awaiting a
                // task whose token was cancelled before it started, and is reported as
                // Result.Error.
                _logger?.LogError("FilterOptimized.ProcessImages threw an exception " + ex.Message, ex);
                return Result.Error;
            }
            finally
            {
                // Clearing the source makes the next process call create a fresh one and makes a
                // later CancelFiltering return without signalling.
                _cts?.Dispose();
                _cts = null;
            }
        }

        public async Task<Result> ProcessImagesHdrAsync()
        {
            if (_progressCallbackDelegate == null)
            {
                throw new InvalidOperationException("_progressCallbackDelegate cannot be NULL");
            }

            try
            {
                if (_cts == null)
                {
                    _cts = new CancellationTokenSource();
                }

                // Same pattern as ProcessImagesAsync, running the HDR native loop instead.
                await Task.Run(() =>
                {
                    //process frames
                    DoWorkFilterHdrRecording(_progressCallbackDelegate);
                }, _cts.Token).ConfigureAwait(false);

                return _cts.Token.IsCancellationRequested ? Result.OperationCancelled : Result.OK;
            }
            catch (Exception ex)
            {
                _logger?.LogError("FilterOptimized.ProcessImagesHdrAsync threw an exception " + ex.Message, ex);
                return Result.Error;
            }
            finally
            {
                _cts?.Dispose();
                _cts = null;
            }
        }

        public void CancelFiltering()
        {
            if (_cts == null)
            {
                return;
            }
            // CancelFilteredRecording is the only signal sent to the native side; cancelling the
            // token afterwards is what makes the awaiting call report OperationCancelled.
            CancelFilteredRecording();
            _cts?.Cancel();
        }
        public bool InitFilter(string inputFile, string outputFile, int startFrame, int endFrame)
        {
            // The native cancel is sent unconditionally before the new job is created, even when
            // nothing is running.
            CancelFilteredRecording();
            var result = CreateFilteredRecording(inputFile, outputFile, startFrame, endFrame);
            return result == 0; // success
        }

        public bool InitHdrFilter(string inputFile, string outputFile, int newSamples, float newFrameRate)
        {
            CancelFilteredRecording();
            // -1 is passed as numFramesToProcess; the sample count and frame rate come from the
            // caller.
            var result = CreateFilteredHdrRecording(inputFile, outputFile, newSamples, newFrameRate, -1);
            return result == 0; // success
        }

        public bool CommitHdrFilter()
        {
            var result = CommitFilteredHdrRecording();
            return result == 0; // success
        }

        public int PushFilter(int type, float cutoffLow, float cutoffHigh)
        {
            // Returns the native status code unchanged, unlike the Init methods which reduce it to
            // a bool.
            return FilterOptimized.AddFilter(type, cutoffLow, cutoffHigh);
        }

        public int PushHdrFilter(float freq)
        {
            return FilterOptimized.AddHdrFilter(freq);
        }

        public unsafe int SetMask(byte[] mask)
        {
            // One byte per element is passed; a null mask throws on Length, and an empty array is
            // pinned as a null pointer with a count of 0.
            uint count = (uint)mask.Length;
            fixed (byte* pMask = mask) {
                return SetPixelMask(pMask, count);
            }
        }
    }
}
