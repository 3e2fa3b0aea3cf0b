/*
 * Computes a mean reference frame with Emgu CV Mats. DoWork reads each frame in the requested
 * range and converts it from 16-bit to 32-bit float. It adds each frame into a running sum, then
 * scales the sum by 1/numFrames back to 16-bit. The same Mats serve the transient amplification
 * window: the base class adds and removes frames from the sum, and GetTransRefFrame divides by the
 * span. The base Setup allocates the Mats through InitTransRef, Calculate zeroes the sum, and
 * ProcessImagesAsync runs DoWork on the thread pool. Every Mat update shown here happens under
 * _lockObj.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Emgu.CV;
using Emgu.CV.Cuda;
using Emgu.CV.CvEnum;
using ImageAccess;
using Microsoft.Extensions.Logging;
using QUAVIREX.Common;
using LorraRex;

namespace QUAVIREX.Calculations
{
    /// <summary>
    /// Overrides the base hooks, so the sliding-window reference is kept as one float sum rather
    /// than recomputed per request.
    /// </summary>
    public class ProcessMeanOcv : ProcessRefFrame
    {
        // Thread safety locking object
        private object _lockObj;

        // Local use images
        private Mat _add_16, _ref_16, _add_32, _sum_32;

        // Preload images
        private Mat _pld_16, _pld_32;
        /// <summary>
        /// Set inside Preload's lock once its throwaway Mats have been created and disposed.
        /// </summary>
        private bool _preloaded;

        /// <summary>
        /// The constructor does not wait for the Preload task. Init also takes _lockObj, so Preload
        /// and a later Setup cannot interleave their Mat work.
        /// </summary>
        public ProcessMeanOcv(QUAVIREX_log logger, ImageFileAccess imageFileAccess)
            : base(logger, imageFileAccess)
        {
            try
            {
                _lockObj = new object();
                _preloaded = false;
                Task.Run(() =>
                {
                    Preload();
                });
            }
            finally
            {
                _anotherLogger?.LogTrace("ProcessMeanOcv: Constructor exited");
            }
        }

        /// <summary>
        /// Returns true where the base returns false, because this class supplies the Add, Remove
        /// and Get overrides that transient amplification calls.
        /// </summary>
        public override bool TransientAmplificationSupported { get { return true; } }

        /// <summary>
        /// Reports Emgu's CudaInvoke.HasCuda as it stands when queried.
        /// </summary>
        public static bool IsCudaAvailable
        {
            get { return CudaInvoke.HasCuda; }
        }

        /// <summary>
        /// Setup must have run first, because Reset sizes the new sum from _recProps. The run
        /// covers frames startFrame through startFrame + numFrames - 1.
        /// </summary>
        public override void Calculate(uint startFrame, uint numFrames, bool useCuda)
        {
            if (_recProps == null) { throw new Exception("ProcessRefFrame - Setup not called"); }
            _startFrame = startFrame;
            _numFrames = numFrames;
            _externalAbort = false;

            // Starts the sum from zero, so DoWork does not add this run's frames to a previous
            // total.
            Reset();
        }

        /// <summary>
        /// Disposes the old token source and creates a fresh one, so AbortAmplification cancels
        /// this run and earlier cancellations do not carry over.
        /// </summary>
        public override async Task<Result> ProcessImagesAsync(IProgress<int> progress)
        {
            _progress = progress;
            if (_cts != null) { _cts.Dispose(); }
            _cts = new CancellationTokenSource();

            return await Task.Run(() =>
            {
                return DoWork();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// The base call empties the window's frame list, and Reset zeroes the sum, so the list and
        /// the sum stay consistent.
        /// </summary>
        public override void ResetTransRef(enStereoChannel stChan = enStereoChannel.EST_Monoscopic)
        {
            base.ResetTransRef(stChan);
            Reset();
        }

        /// <summary>
        /// Creates a 100x100 16-bit Mat and a 100x100 32-bit Mat, then disposes both at once. It
        /// runs under _lockObj.
        /// </summary>
        private void Preload()
        {
            try
            {
                lock (_lockObj)
                {
                    _pld_16?.Dispose();
                    _pld_32?.Dispose();
                    _pld_16 = new Mat(100, 100, DepthType.Cv16U, 1);
                    _pld_32 = new Mat(100, 100, DepthType.Cv32F, 1);
                    _pld_16?.Dispose();
                    _pld_32?.Dispose();

                    _preloaded = true;
                }
            }
            finally
            {
                _anotherLogger?.LogTrace("ProcessMeanOcv: Preload() exited");
            }
        }

        /// <summary>
        /// Allocates four single-channel Mats with Height rows and Width columns. InitTransRef
        /// calls this during Setup, so the Mats exist before Calculate or DoWork. Any existing Mats
        /// are disposed first, so a repeated Setup replaces them.
        /// </summary>
        private void Init()
        {
            try
            {
                if (_recProps == null) { throw new Exception("ProcessImages: _recProps"); }
                lock (_lockObj)
                {
                    _add_16?.Dispose();
                    _ref_16?.Dispose();
                    _add_16 = new Mat((int)_recProps.Height, (int)_recProps.Width, DepthType.Cv16U, 1);
                    _ref_16 = new Mat((int)_recProps.Height, (int)_recProps.Width, DepthType.Cv16U, 1);

                    _add_32?.Dispose();
                    _sum_32?.Dispose();
                    _add_32 = new Mat((int)_recProps.Height, (int)_recProps.Width, DepthType.Cv32F, 1);
                    _sum_32 = new Mat((int)_recProps.Height, (int)_recProps.Width, DepthType.Cv32F, 1);
                }
            }
            finally
            {
                _anotherLogger?.LogTrace("ProcessMeanOcv: Init() exited");
            }
        }

        /// <summary>
        /// Mat.Zeros builds a new zero-filled float Mat and assigns it to the sum field.
        /// </summary>
        private void Reset()
        {
            if (_recProps == null) { throw new Exception("ProcessImages: _recProps"); }
            _sum_32 = Mat.Zeros((int)_recProps.Height, (int)_recProps.Width, DepthType.Cv32F, 1);
        }

        /// <summary>
        /// Runs through Cleanup and CleanupTransRef. It takes _lockObj so no add or divide is
        /// mid-way while the Mats are disposed.
        /// </summary>
        private void Clean()
        {
            lock (_lockObj)
            {
                _add_16?.Dispose();
                _ref_16?.Dispose();

                _add_32?.Dispose();
                _sum_32?.Dispose();
            }
        }

        /// <summary>
        /// Main worker function, see ProcessImagesAsync
        /// </summary>
        private Result DoWork()
        {
            // The Mats come from Setup and _cts from ProcessImagesAsync. Calling DoWork directly,
            // without both, throws here.
            if (_recProps == null) { throw new Exception("DoWork: _recProps"); }
            if (_cts == null) { throw new Exception("DoWork: _cts"); }
            if (_add_16 == null) { throw new Exception("DoWork: _add_16"); }
            if (_sum_32 == null) { throw new Exception("DoWork: _sum_32"); }
            if (_ref_16 == null) { throw new Exception("DoWork: _ref_16"); }

            Result retVal = Result.Ok;

            // Cleared first, so GetReferenceFrame throws until a run completes; a cancelled run
            // leaves it null.
            _refFrame = null;

            // Progress per frame read; with 200 frames, each frame adds 0.5 and the last one
            // reaches 100.
            double readDelta = 1.0 / _numFrames * 100.0;
            double readComplete = 0.0;
            int currentPercentComplete = 0;
            DateTime trfDateTime;
            ushort[] trfFrameData = null;

            // Cancellation is checked before every read, so an abort stops at a frame boundary and
            // the partial sum is not scaled.
            for (uint i = 0; i < _numFrames; i++)
            {
                if (_cts.Token.IsCancellationRequested)
                {
                    retVal = Result.Cancelled;
                    return retVal;
                }

                uint frameNum = _startFrame + i;
                // A failed read is passed on to the caller, so no stale or missing frame data
                // is summed.
                _imageFileAccess.ReadImage(frameNum, _recProps, out trfDateTime, out trfFrameData);

                // Lock the Add to sum operation so it remains thread safe during transient amplification calculations.
                lock (_lockObj)
                {
                    // 1. Convert frame buffer to Mat
                    _add_16.SetTo<ushort>(trfFrameData);
                    // 2. Convert to 32-bit float
                    _add_16.ConvertTo(_add_32, DepthType.Cv32F);
                    // 3. Add to sum
                    CvInvoke.Add(_add_32, _sum_32, _sum_32, null, DepthType.Cv32F);
                }

                // UpdateProgress reports only when the whole-number percent rises, so with 0.5 per
                // frame it reports every second frame.
                readComplete += readDelta;
                UpdateProgress(readComplete, 0.0, ref currentPercentComplete);
            }

            if (_cts.Token.IsCancellationRequested)
            {
                retVal = Result.Cancelled;
                return retVal;
            }

            // Sized Width*Height, which matches _ref_16's element count from Init, so CopyTo fills
            // it exactly.
            _refFrame = new ushort[(_recProps.Width) * (_recProps.Height)];
            lock (_lockObj)
            {
                // 4. Divide by num frames to get average
                double cnt = _numFrames;
                // ConvertTo multiplies each element by 1/cnt and rounds and saturates into 16-bit.
                // For example, a sum of 3001 over 4 frames gives 750.25, stored as 750.
                _sum_32.ConvertTo(_ref_16, DepthType.Cv16U, 1.0 / cnt, 0.0);

                // 5. Output
                _ref_16.CopyTo<ushort>(_refFrame);
            }

            // Sends a final 100, because the accumulated float deltas can stop just short of 100
            // and truncate to 99.
            _progress?.Report(100);

            return retVal;
        }

        /// <summary>
        /// The base creates the frame list and output array, then Init creates the Mats. The base
        /// Setup calls this override.
        /// </summary>
        protected override void InitTransRef()
        {
            base.InitTransRef();
            Init();
        }

        /// <summary>
        /// The base releases pooled window frames first, then Clean disposes the Mats.
        /// </summary>
        protected override void CleanupTransRef()
        {
            base.CleanupTransRef();
            Clean();
        }

        /// <summary>
        /// The caller holds _lockTransRef but not _lockObj, so this add takes _lockObj to serialise
        /// against DoWork, which uses the same Mats.
        /// </summary>
        protected override void AddFrameToTransRef(ushort[] framedata)
        {
            // Set sum
            if ((_ref_16 == null) || (_add_16 == null) || ((_ref_16.Width * _ref_16.Height) != framedata.Length))
            {
                // Rejects a frame whose length differs from the Mat's pixel count, because SetTo
                // would not fill the Mat correctly.
                throw new Exception("ProcessMeanOcv.AddFrameToTransRef - Inconsistent setup");
            }
            lock (_lockObj)
            {
                _add_16.SetTo<ushort>(framedata);
                _add_16.ConvertTo(_add_32, DepthType.Cv32F);
                CvInvoke.Add(_sum_32, _add_32, _sum_32, null, DepthType.Cv32F);
            }
        }

        /// <summary>
        /// Mirrors AddFrameToTransRef with Subtract, so a frame leaving the window takes out
        /// exactly what it added. The base calls it for frames outside the new span.
        /// </summary>
        protected override void RemoveFrameFromTransRef(ushort[] framedata)
        {
            // Subtract instead of add
            if ((_ref_16 == null) || (_add_16 == null) || ((_ref_16.Width * _ref_16.Height) != framedata.Length))
            {
                throw new Exception("ProcessMeanOcv.RemoveFrameFromTransRef - Inconsistent setup");
            }
            lock (_lockObj)
            {
                _add_16.SetTo<ushort>(framedata);
                _add_16.ConvertTo(_add_32, DepthType.Cv32F);
                CvInvoke.Subtract(_sum_32, _add_32, _sum_32, null, DepthType.Cv32F);
            }
        }

        /// <summary>
        /// Divides by _transSpan, the window length, not by _numFrames. With a span of 10 and a
        /// pixel sum of 5000, the output is 500. The base calls this only after confirming the
        /// window holds exactly _transSpan consecutive frames.
        /// </summary>
        protected override void GetTransRefFrame(ref ushort[] refFrame)
        {
            // Output ref frame image to ushort array provided
            if (
                (_recProps == null) || (_ref_16 == null) || (_sum_32 == null) ||
                ((_ref_16.Width * _ref_16.Height) != (_recProps.Width * _recProps.Height)) ||
                (refFrame.Length != ((_ref_16.Width * _ref_16.Height)))
               )
            {
                throw new Exception("ProcessMeanOcv.GetTransRefFrame - Invalid setup");
            }

            lock (_lockObj)
            {
                double cnt = _transSpan;
                _sum_32.ConvertTo(_ref_16, DepthType.Cv16U, 1.0 / cnt, 0.0);
                _ref_16.CopyTo(refFrame);
            }
        }
    } // class ProcessMeanOcv
}
