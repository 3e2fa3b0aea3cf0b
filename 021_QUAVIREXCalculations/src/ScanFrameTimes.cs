/*
 * Measures the time between consecutive image timestamps of a recording, for one camera or both
 * cameras of a stereo pair, and flags gaps far from the period implied by the frame rate.
 * PerformScan resets the statistics, then runs ProcessImages or ProcessStereoImages on a worker
 * task. These loops fill per-gap arrays, running sums, minima, maxima and drop lists, and Results
 * hands the fields back. Cancel stops a loop between images, and only a loop that finishes divides
 * its sums into averages and reports 100 percent.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using ImageAccess;
using QUAVIREX.Common;
using LorraRex;

namespace QUAVIREX.Calculations
{
    public class ScanFrameTimes
    {
        private readonly QUAVIREX_log _logger;

        ImageFileAccess _imageFileAccess;
        RecordingProperties _recProps;

        /// <summary>
        /// One entry per gap between images, so the length is TotalNumImages - 1. Entry k holds the
        /// time from image k to image k + 1, in milliseconds.
        /// </summary>
        float[] _leftFrameTimes;
        float[] _rightFrameTimes;
        float _expectedFrameTime;
        float _leftAvgFrameTime;
        float _leftMinFrameTime;
        float _leftMaxFrameTime;
        float _rightAvgFrameTime;
        float _rightMinFrameTime;
        float _rightMaxFrameTime;
        int _leftFrameDrops;
        int _rightFrameDrops;
        int _percentComplete;
        List<uint> _leftFrameDropIdx;
        List<uint> _rightFrameDropIdx;
        IProgress<int> _progress;

        CancellationTokenSource _cts;

        public ScanFrameTimes(QUAVIREX_log logger)
        {
            this._logger = logger;
        }

        public async Task<Result> PerformScan(ImageFileAccess imageFileAccess, RecordingProperties recProps, IProgress<int> progress)
        {
            try
            {
                this._imageFileAccess = imageFileAccess;
                this._recProps = recProps;
                this._progress = progress;

                this._cts = new CancellationTokenSource();
                this._percentComplete = 0;

                this._leftFrameTimes = null;
                this._rightFrameTimes = null;
                // Expected period in milliseconds; for example, 50 fps gives 1000 / 50 = 20 ms. A
                // frame rate of 0 gives infinity, since this is floating-point division.
                this._expectedFrameTime = (float)(1000.0 / this._recProps.EffectiveFramerate);
                this._leftAvgFrameTime = 0.0f;
                // Min starts at float.MaxValue and max at float.MinValue so the first gap replaces
                // both.
                this._leftMinFrameTime = float.MaxValue;
                this._leftMaxFrameTime = float.MinValue;
                this._rightAvgFrameTime = 0.0f;
                this._rightMinFrameTime = float.MaxValue;
                this._rightMaxFrameTime = float.MinValue;
                this._leftFrameDrops = 0;
                this._rightFrameDrops = 0;

                // Only the stereo path fills the right-camera fields. In a mono scan the right
                // arrays stay null and the right numbers keep the values set above.
                if (recProps.IsStereo)
                {
                    await Task.Run(() => this.ProcessStereoImages(), this._cts.Token).ConfigureAwait(false);
                }
                else
                {
                    await Task.Run(() => this.ProcessImages(), this._cts.Token).ConfigureAwait(false);
                }

                // Cancellation is read from the token after the loop returns normally. A cancelled
                // scan keeps partial arrays and undivided sums.
                return this._cts.Token.IsCancellationRequested ? Result.Cancelled : Result.Success;
            }
            catch (Exception e)
            {
                return Result.Failure;
            }
            finally
            {
                this._cts?.Dispose();
                this._cts = null;
            }
        }

        /// <summary>
        /// The "Avg" values are the mean of all deltas of a completed scan.
        /// Min and max stay at their start values when there are fewer than 2 images.
        /// </summary>
        public void Results(out float expectedFrameTime, 
            out float[] leftFrameTimes, out float leftAvgFrameTime, out float leftMinFrameTime, 
            out float leftMaxFrameTime, out int leftFrameDrops, out List<uint> leftFrameDropIdx,
            out float[] rightFrameTimes, out float rightAvgFrameTime, out float rightMinFrameTime, 
            out float rightMaxFrameTime, out int rightFrameDrops, out List<uint> rightFrameDropIdx)
        {
            expectedFrameTime = this._expectedFrameTime;
            leftFrameTimes = this._leftFrameTimes;
            leftAvgFrameTime = this._leftAvgFrameTime;
            leftMinFrameTime = this._leftMinFrameTime;
            leftMaxFrameTime = this._leftMaxFrameTime;
            leftFrameDrops = this._leftFrameDrops;
            leftFrameDropIdx = this._leftFrameDropIdx;
            rightFrameTimes = this._rightFrameTimes;
            rightAvgFrameTime = this._rightAvgFrameTime;
            rightMinFrameTime = this._rightMinFrameTime;
            rightMaxFrameTime = this._rightMaxFrameTime;
            rightFrameDrops = this._rightFrameDrops;
            rightFrameDropIdx = this._rightFrameDropIdx;
        }

        /// <summary>
        /// Has effect only while PerformScan is running; at other times _cts is null.
        /// </summary>
        public void Cancel()
        {
            this._cts?.Cancel();
        }

        private void ProcessImages()
        {
            if (this._imageFileAccess == null)
            {
                throw new NullReferenceException(nameof(this._imageFileAccess));
            }
            if (this._recProps == null)
            {
                throw new NullReferenceException(nameof(this._recProps));
            }
            if (this._cts == null)
            {
                throw new NullReferenceException(nameof(this._cts));
            }

            int totalImages = (int)this._recProps.TotalNumImages;
            // A recording with no images gives length -1, which throws, and PerformScan's catch
            // turns that into Result.Failure. A single image gives an empty array and no gaps.
            this._leftFrameTimes = new float[totalImages - 1];
            this._leftFrameDropIdx = new List<uint>();

            // load first image
            DateTime previousTimestamp;
            byte[] previousData;
            // The first image only seeds previousTimestamp, so each later iteration needs just one
            // read.
            this._imageFileAccess.ReadRawImage(0, this._recProps, out previousTimestamp, out previousData);

            for (int i = 1; i < totalImages; i++)
            {
                if (this._cts.IsCancellationRequested)
                {
                    return;
                }

                // load current image
                DateTime currentTimestamp;
                this._imageFileAccess.ReadRawImage((uint)i, this._recProps, out currentTimestamp, out previousData);

                // calc frame time delta in ms
                double deltaMs = (currentTimestamp - previousTimestamp).TotalMilliseconds;
                this._leftFrameTimes[i - 1] = (float)deltaMs;
                this._leftAvgFrameTime += this._leftFrameTimes[i - 1];
                if (this._leftFrameTimes[i - 1] < this._leftMinFrameTime)
                {
                    this._leftMinFrameTime = this._leftFrameTimes[i - 1];
                }
                if (this._leftFrameTimes[i - 1] > this._leftMaxFrameTime)
                {
                    this._leftMaxFrameTime = this._leftFrameTimes[i - 1];
                }

                // A gap counts as a drop when it differs from the expected period by more than
                // half of it. At 20 ms, anything outside 10 to 30 ms is flagged, both too short
                // and too long (40 ms, for example). The stored index is the gap's index, i - 1.
                if (Math.Abs(this._leftFrameTimes[i - 1] - this._expectedFrameTime) > 0.5f * this._expectedFrameTime)
                {
                    this._leftFrameDrops++;
                    this._leftFrameDropIdx.Add((uint)(i - 1));
                }

                //  store current info
                previousTimestamp = currentTimestamp;

                this.UpdateProgress(i, totalImages);
            }

            // Turns the running sum into the mean, and is reached only when the loop was not
            // cancelled.
            if (this._leftFrameTimes.Length > 0)
            {
                this._leftAvgFrameTime /= this._leftFrameTimes.Length;
            }

            this._progress?.Report(100);
        }

        private void ProcessStereoImages()
        {
            if (this._imageFileAccess == null)
            {
                throw new NullReferenceException(nameof(this._imageFileAccess));
            }
            if (this._recProps == null)
            {
                throw new NullReferenceException(nameof(this._recProps));
            }
            if (this._cts == null)
            {
                throw new NullReferenceException(nameof(this._cts));
            }

            int totalImages = (int)this._recProps.TotalNumImages;
            this._leftFrameTimes = new float[totalImages - 1];
            this._rightFrameTimes = new float[totalImages - 1];
            this._leftFrameDropIdx = new List<uint>();
            this._rightFrameDropIdx = new List<uint>();

            // load first image
            DateTime previousTimestampL;
            DateTime previousTimestampR;
            byte[] previousDataL;
            byte[] previousDataR;
            // Pair 0 seeds both previous timestamps. Left and right are then timed independently
            // under the same rules.
            this._imageFileAccess.ReadRawImagePair(0, this._recProps, out previousTimestampL, out previousTimestampR, out previousDataL, out previousDataR);

            for (int i = 1; i < totalImages; i++)
            {
                if (this._cts.IsCancellationRequested)
                {
                    return;
                }

                // load current image
                DateTime currentTimestampL;
                DateTime currentTimestampR;
                this._imageFileAccess.ReadRawImagePair((uint)i, this._recProps, out currentTimestampL, out currentTimestampR, out previousDataR, out previousDataL);

                // calc frame time delta in ms
                double deltaMsL = (currentTimestampL - previousTimestampL).TotalMilliseconds;
                this._leftFrameTimes[i - 1] = (float)deltaMsL;
                this._leftAvgFrameTime += this._leftFrameTimes[i - 1];
                if (this._leftFrameTimes[i - 1] < this._leftMinFrameTime)
                {
                    this._leftMinFrameTime = this._leftFrameTimes[i - 1];
                }
                if (this._leftFrameTimes[i - 1] > this._leftMaxFrameTime)
                {
                    this._leftMaxFrameTime = this._leftFrameTimes[i - 1];
                }

                if (Math.Abs(this._leftFrameTimes[i - 1] - this._expectedFrameTime) > 0.5f * this._expectedFrameTime)
                {
                    this._leftFrameDrops++;
                    this._leftFrameDropIdx.Add((uint)(i - 1));
                }

                double deltaMsR = (currentTimestampR - previousTimestampR).TotalMilliseconds;
                this._rightFrameTimes[i - 1] = (float)deltaMsR;
                this._rightAvgFrameTime += this._rightFrameTimes[i - 1];
                if (this._rightFrameTimes[i - 1] < this._rightMinFrameTime)
                {
                    this._rightMinFrameTime = this._rightFrameTimes[i - 1];
                }
                if (this._rightFrameTimes[i - 1] > this._rightMaxFrameTime)
                {
                    this._rightMaxFrameTime = this._rightFrameTimes[i - 1];
                }

                if (Math.Abs(this._rightFrameTimes[i - 1] - this._expectedFrameTime) > 0.5f * this._expectedFrameTime)
                {
                    this._rightFrameDrops++;
                    this._rightFrameDropIdx.Add((uint)(i - 1));
                }


                //  store current info
                previousTimestampL = currentTimestampL;
                previousTimestampR = currentTimestampR;

                this.UpdateProgress(i, totalImages);
            }

            // Both arrays have the same length, so checking the left one also guards the right
            // division.
            if (this._leftFrameTimes.Length > 0)
            {
                this._leftAvgFrameTime /= this._leftFrameTimes.Length;
                this._rightAvgFrameTime /= this._rightFrameTimes.Length;
            }

            this._progress?.Report(100);
        }


        /// <summary>
        /// For example, with 201 images the loops pass at most 200, so 200 / 201 is reported as 99.
        /// The 100 comes only from the report after a completed loop.
        /// </summary>
        private void UpdateProgress(int imagesProcessed, int totalImages)
        {
            int newPercentComplete = (int)((double)imagesProcessed / totalImages * 100);
            if (newPercentComplete > this._percentComplete)
            {
                this._percentComplete = newPercentComplete;
                if (this._percentComplete <= 100)
                {
                    this._progress?.Report(this._percentComplete);
                }
            }
        }
    }
}
