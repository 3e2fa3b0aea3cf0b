/*
 * Runs an OpenCV-based stabilization that turns a recording file into a new stabilized file,
 * reporting progress and status text along the way. PerformStabilizationAsync stores its arguments
 * in fields and derives sliding-window sizes from the frame rate. It then closes the input file
 * and creates, configures and initialises the StabilizeOpenCV instance before awaiting its frame
 * processing. Afterwards it reopens the input on the cancel and region-error paths and, for stereo
 * recordings, writes an overlap rectangle into the output's 3D header. The stabilizer reports back
 * through GetProgress, which either cancels or forwards to status text or clamped percentages.
 */
using System;
using System.Threading.Tasks;
using LorraRex;
using QUAVIREX.Common;
using System.Collections.Generic;
using System.Drawing;
using ImageAccess;

namespace QUAVIREX.Calculations
{
    public class ImageStabilization
    {
        public delegate void      UpdateText(string message);
        /// <summary>
        /// These three values are status codes sent over the progress channel, not percentages;
        /// they sit above 100 so they cannot clash with real progress values.
        /// </summary>
        private const int         ProgressComputeStabilization  = 150;
        private const int         ProgressPerformStabilization  = 200;
        private const int         ProgressErrorSelectedRegions  = 300;
        private readonly QUAVIREX_log  _logger;
        private string            _stabilizedFilename;
        private RecordingProperties _recProps;
        private StabilizerProperties _stabProps;
        private List<Rectangle>     _stabilizeRegion;
        private ImageFileAccess     _imageFileAccessIn;
        private readonly StabilizeOpenCV _stabilizeOpenCV;
        /// <summary>
        /// Set only by AbortStabilization; it turns a non-success, non-error result into Invalid
        /// instead of Cancelled and skips reopening the input.
        /// </summary>
        private         bool            _externalAbort  = false;
        private         IProgress<int>  _progress;
        private         UpdateText      _updateText;

        public ImageStabilization(QUAVIREX_log logger)
        {
            _logger             = logger;
            // GetProgress is handed to the stabilizer as its callback, so the stabilizer's
            // reports, including the region-error code, pass through this class.
            _stabilizeOpenCV    = new StabilizeOpenCV(_logger, GetProgress);
        }

        public async Task<(Result, int, int)> PerformStabilizationAsync(RecordingProperties recProps, ImageFileAccess imageFileAccessIn, string stabilizedFilename, List<Rectangle> stabilizeRegion, StabilizerProperties stabProps, IProgress<int> progress, UpdateText updateText = null)
        {
            _recProps               = recProps;
            _imageFileAccessIn      = imageFileAccessIn;
            string inputFileName    = imageFileAccessIn.GetFilename();

            _stabilizedFilename     = stabilizedFilename;
            _stabilizeRegion        = stabilizeRegion;
            _stabProps              = stabProps;
            _progress               = progress;
            _updateText             = updateText;

            double timePerFrameSec  = ((double)1.0 / _recProps.Framerate);
            // The radius in milliseconds is divided by the frame time in milliseconds; for
            // example, at 30 fps a 1000 ms radius gives 1000 / 33.3 = 30 frames.
            _stabProps.SlidingWindowSize        = (int)(stabProps.StabilizationTimeRadiusMs / (1000.0 * timePerFrameSec));
            if (_stabProps.SlidingWindowSize < 20)
            {
                _stabProps.SlidingWindowSize = 20;
            }
            // The wobble window is doubled after the lower clamp but before the upper clamps. For
            // example, a 150-frame window gives a 300-frame wobble window, which is then cut to
            // 200.
            _stabProps.SlidingWobbleWindowSize  = _stabProps.SlidingWindowSize * 2;
            if (_stabProps.SlidingWindowSize > 200)
            {
                _stabProps.SlidingWindowSize = 200;
            }
            if (_stabProps.SlidingWobbleWindowSize > 200)
            {
                _stabProps.SlidingWobbleWindowSize = 200;
            }

            // The input file is closed before the stabilizer is created from its filename, and it
            // is reopened further down only on the region-error and cancel paths.
            _imageFileAccessIn.CloseImageFile();

            // A failure to create the stabilizer is only printed; setup and processing still
            // continue.
            if (_stabilizeOpenCV.CreateStabilizer(_imageFileAccessIn.GetFilename(), _stabilizedFilename, true, _stabProps) != 0)
            {
                Console.WriteLine("Failed to Create Stablizer");
            }

            if (_stabilizeRegion != null)
            {
                foreach (Rectangle roi in _stabilizeRegion)
                {
                    _stabilizeOpenCV.AddROIRegion(roi.X, roi.Y, roi.Width, roi.Height);
                }
            }

            // Regions of interest are added before InitStabilizer so that initialisation sees
            // them.
            _stabilizeOpenCV.InitStabilizer();

            _progress?.Report(0);

            var result      = await _stabilizeOpenCV.ProcessFramesAsync(progress).ConfigureAwait(false);
            if (result == Result.Success)
            {
                // A nonzero error code after a successful run is treated as a failed region
                // selection and reported as Cancelled, or as Invalid if the input cannot be
                // reopened.
                if (_stabilizeOpenCV.CheckErrorCode() != 0)
                {
                    DisplayRegionError();

                    if (imageFileAccessIn.OpenImageFile(inputFileName, out _recProps) != 0)
                    {
                        return (Result.Invalid, 0, 0);
                    }

                    return (Result.Cancelled, 0, 0);
                }

                ImageFileAccess stabilizedFile  = new ImageFileAccess();
                RecordingProperties recPropsOut = default(RecordingProperties);
                if (stabilizedFile.OpenImageFile(_stabilizedFilename, out recPropsOut) == 0)
                {
                    if (_recProps.IsStereo)
                    {
                        // The stereo offset is rounded and made positive; an offset of -12.4 gives
                        // 12, so for a 1920x1080 output the right view spans (12,0,1908,1080)
                        // before it is intersected with the left overlap.
                        int alignIdx    = Math.Abs((int)Math.Round(_recProps.StereoOffset));

                        Rectangle overlapViewLeft   = _recProps.StereoOverlapRonL;
                        Rectangle overlapViewRight  = new Rectangle(alignIdx, 0, (int)recPropsOut.Width - alignIdx, (int)recPropsOut.Height);

                        overlapViewRight.Intersect(overlapViewLeft);
                        stabilizedFile.Update3DHeaderFile(overlapViewRight);
                    }

                    stabilizedFile.CloseImageFile();
                }


                // The returned size is the stabilized file's width and height, which the caller
                // may need because stabilization can change the frame size.
                return (Result.Success, (int)recPropsOut.Width, (int)recPropsOut.Height);
            }
            else if ((result == Result.Invalid) || _externalAbort)
            {
                return (Result.Invalid, 0, 0);
            }
            else if (result == Result.Error)
            {
                return (Result.Error, 0, 0);
            }

            // On any remaining result (a plain cancel), the input is reopened, the reopen result
            // is ignored, and Cancelled is returned.
            imageFileAccessIn.OpenImageFile(inputFileName, out _recProps);
            return (Result.Cancelled, 0, 0);
        }

        public void Cancel()
        {
            _stabilizeOpenCV.CancelStabilization();
        }

        /// <summary>
        /// Unlike Cancel, this also marks the run as aborted so that the caller gets Invalid back.
        /// </summary>
        public void AbortStabilization()
        {
            _externalAbort = true;
            _stabilizeOpenCV.CancelStabilization();
        }

        private void DisplayRegionError()
        {
            _updateText?.Invoke("Unable to stabilize based on the selected region");
        }

        private void GetProgress(int val)
        {
            // The region-error code cancels processing instead of showing text; the user message
            // is shown later through CheckErrorCode in PerformStabilizationAsync.
            if (val == ProgressErrorSelectedRegions)
            {
                _stabilizeOpenCV.CancelStabilization();
            }
            else
            {
                ProgressUpdate(val);
            }
        }

        private void ProgressUpdate(int progressPercentage)
        {
            // Status codes map to fixed messages; any other value is treated as a percentage and
            // clamped, so 120 reports 100 and -5 reports 0.
            switch (progressPercentage)
            {
                case ProgressComputeStabilization:
                    _updateText?.Invoke("Computing Stabilization on the Current Recording...");
                    break;
                case ProgressPerformStabilization:
                    _updateText?.Invoke("Performing Stabilization on the Current Recording...");
                    break;
                case ProgressErrorSelectedRegions:
                    DisplayRegionError();
                    break;
                default:
                    if (progressPercentage < 0)
                    {
                        _progress?.Report(0);
                    }
                    else if (progressPercentage > 100)
                    {
                        _progress?.Report(100);
                    }
                    else
                    {
                        _progress?.Report(progressPercentage);
                    }
                    break;
            }
        }
    }
}
