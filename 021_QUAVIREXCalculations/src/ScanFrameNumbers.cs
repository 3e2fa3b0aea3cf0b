/*
 * Reads the stored frame number of every image in a mono recording on a worker task and records
 * where the sequence breaks from 0, 1, 2 and so on. PerformScan stores its inputs, runs
 * ProcessImages and maps the outcome to a Result. Cancel stops the loop between images, and
 * Results hands back the numbers and mismatch positions after a scan.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QUAVIREX.Common;
using ImageAccess;
using LorraRex;

namespace QUAVIREX.Calculations
{
    public class ScanFrameNumbers
    {
        private readonly QUAVIREX_log _logger;

        private ImageFileAccess _imageFileAccess;
        private RecordingProperties _recProps;
        private IProgress<int> _progress;
        private int _percentComplete;
        private CancellationTokenSource _cts;

        private uint[] _indices;
        private List<uint> _mismatches;
        private uint _zeroIdx;

        public ScanFrameNumbers(QUAVIREX_log logger)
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

                // Stereo recordings throw here and end as Result.Failure through the catch below.
                if (recProps.IsStereo)
                {
                    throw new Exception("ScanFrameNumbers stereo processing not implemented");
                }
                else
                {
                    await Task.Run(() => this.ProcessImages(), this._cts.Token).ConfigureAwait(false);

                }

                // A cancelled loop returns normally, so cancellation is read from the token
                // afterwards. A cancelled scan leaves the index array only partly filled.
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
        /// Valid only after ProcessImages has run; before that, _mismatches is null and reading its
        /// Count throws.
        /// </summary>
        public void Results(out uint[] imageIndices, out int errors, out uint[] errorsAt)
        {
            imageIndices = this._indices;
            errors = this._mismatches.Count;
            errorsAt = this._mismatches.ToArray();
        }

        /// <summary>
        /// Has no effect outside PerformScan, because _cts is null then.
        /// </summary>
        public void Cancel()
        {
            this._cts?.Cancel();
        }

        private void ProcessImages()
        {
            if(this._imageFileAccess == null)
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
            this._indices = new uint[totalImages];
            this._mismatches = new List<uint>();

            uint frameNumber;
            DateTime timestamp;

            for (uint i = 0; i < totalImages; i++)
            {
                if (this._cts.IsCancellationRequested)
                {
                    return;
                }

                _imageFileAccess.ReadRawImageDetails(i, _recProps, out frameNumber, out timestamp);
                _indices[i] = (uint)frameNumber;

                // The first image must carry frame number 0, and each later one the previous
                // number plus one. For example, 0, 1, 3, 4 flags only index 2, the position where
                // the jump appears.
                if (i == 0)
                {
                    if (_indices[i] != 0)
                    {
                        _mismatches.Add(i);
                    }
                }
                else
                {
                    if (_indices[i] != _indices[i - 1] + 1)
                    {
                        _mismatches.Add(i);
                    }
                }

                this.UpdateProgress((int)i, totalImages);
            }
            _progress?.Report(100);
        }

        /// <summary>
        /// Reports only when the whole percentage rises. The loop passes i, which peaks at
        /// totalImages - 1, so this stays below 100 and the final 100 comes from the report after
        /// the loop.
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
