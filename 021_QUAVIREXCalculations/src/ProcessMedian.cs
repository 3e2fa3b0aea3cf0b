/*
 * Computes a per-pixel median reference frame. DoWork picks a chunk of pixels small enough for
 * available memory and reads every frame in parallel, copying only that chunk into a
 * frames-by-pixels table. It then sorts each pixel's values across frames in parallel and writes
 * the middle value into _refFrame, repeating chunk by chunk until all pixels are done. Reading
 * accounts for half the reported progress and sorting for the other half.
 */
using System;
using System.Threading.Tasks;
using ImageAccess;
using QUAVIREX.Common;
using LorraRex;

namespace QUAVIREX.Calculations
{
    [Obsolete("ProcessMedian has been deprecated, please use ProcessMeanOcv instead")]
    public class ProcessMedian : ProcessRefFrame
    {
        public ProcessMedian(QUAVIREX_log logger, ImageFileAccess imageFileAccess)
            : base(null, imageFileAccess)
        {
        }

        /// <summary>
        /// Only stores the frame range, because DoWork builds its buffers and _refFrame fresh on
        /// every run.
        /// </summary>
        public override void Calculate(uint startFrame, uint numFrames, bool unused)
        {
            if (_recProps == null) { throw new Exception("ProcessRefFrame - Setup not called"); }
            _startFrame = startFrame;
            _numFrames = numFrames;

            _externalAbort = false;
        }

        public override async Task<Result> ProcessImagesAsync(IProgress<int> progress)
        {
            _progress = progress;
            // An existing token source is reused unless it has been cancelled, in which case a
            // fresh one is created for this run.
            if (_cts == null || _cts.IsCancellationRequested)
            {
                _cts = new System.Threading.CancellationTokenSource();
            }

            return await Task.Run(() =>
            {
                return DoWork();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Main worker function, see ProcessImagesAsync
        /// </summary>
        private Result DoWork()
        {
            if (_recProps == null) { throw new Exception("DoWork: _recProps"); }
            if (_cts == null) { throw new Exception("DoWork: _cts"); }

            Result retVal = Result.Ok;

            // Holds the pixel count of one frame, Width*Height, and is used as such below.
            int totNumImages = _recProps.Width * _recProps.Height;

            int pixelsInLoop = totNumImages;
            int pixelsRemainingInLoop = totNumImages;

            long bytesNeeded;

            // 16 bit samples for the reference frame plus _numFrames 16 bit samples for each pixel in the loop.
            // Allow 10% for overhead
            //
            while (true)
            {
                // For a 1000x1000 frame and 100 frames, this is 2,000,000 + 200,000,000 bytes, or
                // 192 MB after integer division. The check then asks for 192 + 19 = 211 MB. If
                // that is not available, the chunk halves to 500,000 pixels and the check repeats.
                bytesNeeded = 2L * totNumImages;                 // Data bytes needed
                bytesNeeded += 2L * _numFrames * pixelsInLoop;   // Data bytes needed
                long megsNeeded = bytesNeeded / (1024 * 1024);
                if (MemoryHelpers.IsMemoryAvailable((int)megsNeeded + ((int)megsNeeded / 10)))
                {                                                // Determine if there is room given extra overhead for processing
                    break;
                }
                // Get a smaller portion of the frame and try again
                pixelsInLoop /= 2;
            }

            int pixOffset = 0;

            _refFrame = new ushort[totNumImages];

            // Number of chunks, rounded up. For 1001 pixels and a chunk of 250, (1000/250)+1 = 5
            // chunks: four of 250 and one of 1.
            int t = ((totNumImages - 1) / pixelsInLoop) + 1;
            // Each frame read in each chunk adds this much, so all reads together total 50%.
            double readDelta = 1.0 / _numFrames * 100.0 / 2 / t;
            double readComplete = 0.0;
            // Each pixel sorted adds this much, so all sorts together total the other 50%.
            double sortDelta = 1.0 / totNumImages * 100.0 / 2;
            double sortComplete = 0.0;
            int currentPercentComplete = 0;

            while (pixelsRemainingInLoop > 0)
            {
                // One row per frame, each holding only this chunk's pixels, so memory grows with
                // chunk size rather than full frame size.
                ushort[][] pixOverTime = new ushort[_numFrames][];
                for (int i = 0; i < pixOverTime.Length; i++)
                {
                    pixOverTime[i] = new ushort[pixelsInLoop];
                }

                // Set to 10000 while the parallel reads run, then restored after the loop.
                _imageFileAccess.SetMutextTimeout(10000);
                Parallel.For(0, _numFrames, (idx, loopState) =>
                {
                    // Check if cancellation should occur in this thread
                    if (_cts.Token.IsCancellationRequested)
                    {
                        loopState.Stop();
                        retVal = Result.Cancelled;
                    }

                    uint frameNum = _startFrame + (uint)idx;
                    ushort[] trfFrameData = null;

                    // Up to six read attempts, with 10 ms between them, while ReadImagePooled
                    // returns no data.
                    for (int attempt = 0; ; attempt++)
                    {
                        DateTime acqDate;
                        byte[] buffer;
                        _imageFileAccess.ReadImagePooled(frameNum, _recProps, out acqDate, out trfFrameData, false, out buffer, false, false);
                        if ((trfFrameData != null) || (attempt >= 5))
                            break;
                        System.Threading.Thread.Sleep(10);
                    }
                    // Copies only this chunk's slice, starting at pixOffset, before the pooled
                    // frame buffer is released.
                    Array.Copy(trfFrameData, pixOffset, pixOverTime[idx], 0, pixelsInLoop);
                    // Return frame buffer to pool
                    BufferPool.Instance.ReleaseBuffer(trfFrameData);
                    System.Threading.Interlocked.Exchange(ref readComplete, readComplete + readDelta);
                    UpdateProgress(readComplete, sortComplete, ref currentPercentComplete);
                });
                _imageFileAccess.RestoreMutexTimeout();

                if (_cts.Token.IsCancellationRequested)
                {
                    retVal = Result.Cancelled;
                    break;
                }

                // For 9 frames this is index 4, the true middle. For 10 frames it is index 5, the
                // upper of the two middle values.
                int medianIdx = (int)(_numFrames / 2);
                Parallel.For(0, pixelsInLoop, (j, loopState) =>
                {
                    // Check if cancellation should occur in this thread
                    if (_cts.Token.IsCancellationRequested)
                    {
                        loopState.Stop();
                        retVal = Result.Cancelled;
                    }

                    // Use pooled buffer for sorting
                    ushort[] sortBuff = BufferPool.Instance.GetU16Buffer("mdn_tmp", (int)_numFrames);
                    // Gathers pixel j's value from every frame into one buffer so Array.Sort can
                    // order them.
                    for (int i = 0; i < _numFrames; i++)
                    {
                        sortBuff[i] = pixOverTime[i][j];
                    }
                    Array.Sort(sortBuff);
                    _refFrame[j + pixOffset] = sortBuff[medianIdx];
                    // Return buffer to pool
                    BufferPool.Instance.ReleaseBuffer(sortBuff);
                    System.Threading.Interlocked.Exchange(ref sortComplete, sortComplete + sortDelta);
                    UpdateProgress(readComplete, sortComplete, ref currentPercentComplete);
                });

                if (_cts.Token.IsCancellationRequested)
                {
                    retVal = Result.Cancelled;
                    break;
                }

                // Advances to the next chunk and shrinks the last chunk to what remains, so
                // pixOffset + pixelsInLoop never passes the end of the frame.
                pixelsRemainingInLoop -= pixelsInLoop;
                pixOffset += pixelsInLoop;
                if (pixelsInLoop > pixelsRemainingInLoop) { pixelsInLoop = pixelsRemainingInLoop; }
            }
            
            // Clean up unused buffers from memory
            BufferPool.Instance.ReleaseUnused();
            // Sends a final 100, because the accumulated float deltas can stop just under 100.
            _progress?.Report(100);

            return retVal;
        }
    } // class ProcessMedian
}
