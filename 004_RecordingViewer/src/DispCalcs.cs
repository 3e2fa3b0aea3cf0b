/*
 * Runs a modal progress dialog that measures, frame by frame, how far a set of tracked points
 * moves inside a region of interest (ROI) of a recording, using pyramidal Lucas-Kanade optical
 * flow. PerformCalcs stores every setting in fields, sizes one result slot per frame, starts a
 * BackgroundWorker and then blocks in ShowDialog. DoWork calls a CalculateDisplacement overload
 * per frame: in parallel when each frame is compared to a fixed reference, and one at a time when
 * each frame builds on the previous one. Each call writes the mean point shift, an error flag and
 * an annotated ROI image into shared arrays. After the loop the series is optionally centred on
 * its mean and peak-to-peak ranges are computed, and the completion handler closes the dialog so
 * the caller can fetch everything through GetData. Static helpers pick points in an ROI and
 * enlarge an ROI within the frame.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using ImageAccess;
using QUAVIREX.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RecordingViewer
{
    /// <summary>
    /// Form that owns the worker, every per-run setting and the result arrays; it can run more than
    /// once, because PerformCalcs allocates new result arrays on each call.
    /// </summary>
    public class DispCalcs : Form
    {
        /// <summary>
        /// Receives error and timing messages; only the second constructor sets it.
        /// </summary>
        readonly LorraRex.QUAVIREX_log _logger;

        /// <summary>
        /// Wired in both constructors; its DoWork runs off the UI thread while ShowDialog keeps the
        /// form modal.
        /// </summary>
        BackgroundWorker _processThread;
        ImageFileAccess _imageFileAccess;
        RecordingProperties _recProps;
        enFeatureType _featType;
        /// <summary>
        /// With _compareToRef true, every frame is tracked against the fixed _roiImageGray and the
        /// starting points; with it false, each frame builds on the previous frame's result.
        /// _convertToMils multiplies stored amplitudes by the factor computed in DoWork.
        /// </summary>
        bool _compareToRef, _convertToMils;
        /// <summary>
        /// _maxIterations and _flowEpsilon form the optical-flow stop criterion, _searchSize is the
        /// side of the square search window and _maxLevels the pyramid depth.
        /// </summary>
        int _maxIterations;
        double _flowEpsilon;
        int _searchSize;
        int _maxLevels;
        /// <summary>
        /// Only used by GetROIWithFeatures, which passes it to FindFeatures.
        /// </summary>
        int _numFeatures;
        /// <summary>
        /// _distance is in feet or meters, as _recProps.DistanceUnits says; with _focalLength and
        /// _pixelSize it yields the pixel-to-mils factor.
        /// </summary>
        double _distance, _focalLength, _pixelSize;

        /// <summary>
        /// ROI top-left corner in full-frame coordinates; it is passed to every ROI read together
        /// with _roiSize.
        /// </summary>
        Point _roiPnt;
        Size _roiSize;
        /// <summary>
        /// _refInputFeaturesArray is the caller's own array, not a copy, so the caller sees it
        /// rewritten in compare-to-previous mode. _Original is a private copy taken at the start;
        /// it is the base for cumulative positions and for the addFeatureLoc offset.
        /// </summary>
        PointF[] _refInputFeaturesArray, _refInputFeaturesArray_Original;
        /// <summary>
        /// Fixed reference ROI; the chunked path always tracks from it.
        /// </summary>
        Image<Gray, byte> _roiImageGray;

        /// <summary>
        /// One slot per frame holding the mean X and Y shift of the tracked points, in pixels, or
        /// in mils after conversion.
        /// </summary>
        double[] _amplitudeDataX, _amplitudeDataY;
        /// <summary>
        /// Per slot, 0 means at least one point was tracked and 1 means none was; a slot whose call
        /// threw keeps its default 0.
        /// </summary>
        int[] _error;
        /// <summary>
        /// Per-frame ROI in colour with the tracked points drawn on it; a slot stays null if its
        /// call threw before the store.
        /// </summary>
        Image<Rgb, byte>[] _comparisonROIs;

        /// <summary>
        /// Peak-to-peak ranges of the final X and Y series, set by UpdatePkPkValues.
        /// </summary>
        double _pkPkX, _pkPkY;
        /// <summary>
        /// Static, so shared by all instances: ExpandROI grows each side by half of this fraction
        /// of the ROI size.
        /// </summary>
        static double _increasePercent = 0.25;
        /// <summary>
        /// Upper limit on the growth per side, as a fraction of the full frame size.
        /// </summary>
        static double _thresholdPercent = 0.02;
        /// <summary>
        /// When set, AdjustDC returns the series means, and UpdatePkPkValues subtracts them from
        /// every slot.
        /// </summary>
        bool _adjustDC;
        /// <summary>
        /// When set, the position of the first starting point is added to every slot after the mean
        /// is removed.
        /// </summary>
        bool _addFeatureLoc;
        bool _measureReads; // Flag for measuring read speeds only

        /// <summary>
        /// 12 inches per foot times 1000 mils per inch.
        /// </summary>
        const double MILS_PER_FOOT = 12000d;
        const double MILS_PER_METER = 39370.1;

        /// <summary>
        /// Leaves _logger null; the worker wiring matches the logging constructor.
        /// </summary>
        public DispCalcs()
        {
            InitializeComponent();

            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += new ProgressChangedEventHandler(this.ProgressUpdate);
            _processThread.DoWork += new DoWorkEventHandler(this.DoWork);
            _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.processImages_RunWorkerCompleted);
            // Both flags are required: without them CancelAsync and ReportProgress throw
            // InvalidOperationException.
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }

        /// <summary>
        /// Same wiring as the parameterless constructor, plus the logger used in the catch blocks
        /// and the read-speed timings.
        /// </summary>
        public DispCalcs(LorraRex.QUAVIREX_log logger)
        {
            InitializeComponent();

            _logger = logger;
            _processThread = new BackgroundWorker();
            _processThread.ProgressChanged += new ProgressChangedEventHandler(this.ProgressUpdate);
            _processThread.DoWork += new DoWorkEventHandler(this.DoWork);
            _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.processImages_RunWorkerCompleted);
            _processThread.WorkerSupportsCancellation = true;
            _processThread.WorkerReportsProgress = true;
        }
        /// <summary>
        /// Order matters: every field and result array must exist before RunWorkerAsync, because
        /// DoWork starts writing them at once; ShowDialog then blocks until the completion handler
        /// sets DialogResult. Every result array is sized from _recProps.TotalNumImages.
        /// </summary>
        public void PerformCalcs(ImageFileAccess imageFileAccess, RecordingProperties recProps, enFeatureType featType, bool compareToRef, bool convertToMils, int maxIterations, double flowEpsilon, int searchSize, int maxLevels, int numFeatures, Point roiPnt, Size roiSize, PointF[] refInputFeaturesArray, Image<Gray, byte> roiImageGray, double distance, double focalLength, double pixelSize
            , bool adjustDC, bool addFeatureLoc, bool measureReads = false)
        {
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
            _featType = featType;
            _compareToRef = compareToRef;
            _convertToMils = convertToMils;
            _maxIterations = maxIterations;
            _flowEpsilon = flowEpsilon;
            _searchSize = searchSize;
            _maxLevels = maxLevels;
            _numFeatures = numFeatures;
            _roiPnt = roiPnt;
            _roiSize = roiSize;
            _refInputFeaturesArray = refInputFeaturesArray;

            // The copy is made before any frame is processed, so cumulative positions are always
            // measured from the starting points even though the working array is rewritten.
            _refInputFeaturesArray_Original = new PointF[_refInputFeaturesArray.Length];
            for (int i = 0; i < _refInputFeaturesArray.Length; i++)
            {
                _refInputFeaturesArray_Original[i] = new PointF(_refInputFeaturesArray[i].X, _refInputFeaturesArray[i].Y);
            }


            _roiImageGray = roiImageGray;
            _distance = distance;
            _focalLength = focalLength;
            _pixelSize = pixelSize;
            _adjustDC = adjustDC;
            _addFeatureLoc = addFeatureLoc;
            _measureReads = measureReads;

            // Clears progress left over from an earlier run of the same form.
            progressBarCalcs.Value = 0;
            // Frame index maps to slot idx−1 in the per-frame read path and to slot idx in the
            // chunked path.
            _amplitudeDataX = new double[_recProps.TotalNumImages];
            _amplitudeDataY = new double[_recProps.TotalNumImages];
            _error = new int[_recProps.TotalNumImages];
            _comparisonROIs = new Image<Rgb, byte>[_recProps.TotalNumImages];
            // The worker must be started before ShowDialog, since ShowDialog does not return until
            // the dialog is closed.
            _processThread.RunWorkerAsync();
            ShowDialog();
        }

        //Method to Process the Images in Background

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker; // Assign the sender to worker thread.
            int count = 0;
            int percentComplete = 0; // Keeps the count for how many images we have already processed.
            double factor;

            //********************************************************************************

            //Convert distance to mils
            double distance;
            // Example: 10 feet gives 120000 mils; with pixel size 5 and focal length 50, factor =
            // 120000 × (5 / 1000) / 50 = 12, the value each pixel amplitude is multiplied by when
            // _convertToMils is set.
            if (_recProps.DistanceUnits == enDistanceUnits.Feet)
            {
                distance = _distance * MILS_PER_FOOT;
            }
            else
            {
                distance = _distance * MILS_PER_METER;
            }

            //Convert pixel size to mils
            factor = distance * (_pixelSize / 1000.0) / _focalLength;

            //********************************************************************************

            if (_measureReads)
            {
                // Calculate number of bytes read
                long totalBytesRead = 0;
                // The chunked path reads ROIs in batches straight from the .div files in the
                // recording's directory instead of reading frame by frame.
                string dirPath = _imageFileAccess.GetDivFilesDirectory();

                // Bounds the chunk loop for each file.
                int imagesInEachFile = _imageFileAccess.GetImagesInEachFileCount();

                //Get available memory and divide it by 2 to avoid memory overload
                ulong availableMemory = LorraRex.SystemInfoHelper.GetAvailableMemoryBytes() / 2;
                //Divide the available memory by the number of processors to avoid memory overload
                ulong maxChunkSizeByte = availableMemory / (ulong)(Environment.ProcessorCount * 2);
                // Example: 16 GiB available becomes 8 GiB; with 8 processors it is divided by 16,
                // giving 512 MiB per chunk. Larger values are clamped to int.MaxValue.
                int maxChunkSize = maxChunkSizeByte <= int.MaxValue ? (int)maxChunkSizeByte : int.MaxValue;

                // Rounds the width up to a multiple of 4; e.g. 101 becomes 104, while 100 stays
                // 100.
                int roiWidth = (_roiSize.Width % 4 != 0) ? (_roiSize.Width + (4 - _roiSize.Width % 4)) : _roiSize.Width;

                // Planar12 takes 1.5 bytes per pixel, so a 104×50 ROI counts as 7800 bytes; any
                // other format counts as 1 byte per pixel.
                int imageROISize = (_recProps.ImageFormat == enImageFormat.Planar12) ? (int)(roiWidth * _roiSize.Height * 1.5) :
                    roiWidth * _roiSize.Height;

                // Used only to tell whether a chunk came back full; e.g. 512 MiB / 7800 gives
                // 68829 ROIs.
                int numberOfRoisPerChunk = maxChunkSize / imageROISize;

                //Parallel.ForEach with .DIV files limit = num of .DIV files in each recording
                string[] files = Directory.GetFiles(dirPath, "*.div");
                // Sorting by name puts the zero-padded file numbers in ascending order.
                Array.Sort(files);

                ParallelOptions parallelOptionsDiv = new ParallelOptions();
                // Compare-to-previous reads one file at a time, in order.
                parallelOptionsDiv.MaxDegreeOfParallelism = _compareToRef ? Environment.ProcessorCount : 1;

                Parallel.ForEach(files, parallelOptionsDiv, fileName =>
                {
                    // The last four characters, minus one, give the file's zero-based index;
                    // "c0_0003" gives 2.
                    string name = Path.GetFileNameWithoutExtension(fileName);
                    //Example: "c0_0000" get the last 4 characters "0000" and convert to int:
                    int fileIdx = int.Parse(name.Substring(name.Length - 4)) - 1;

                    // numROIReadThisChunk keeps the size of the latest chunk for the loop test.
                    int frameIdxStartPos = 0, numROIReadThisChunk = 0;
                    // Reading goes on while the file still has frames and the latest chunk came
                    // back full; a short chunk ends that file.
                    do
                    {
                        // Each result item pairs a frame index with its ROI image; the overload
                        // called below uses Item1 directly as the slot index.
                        var result = _imageFileAccess.ReadROIsBytesUpToChunkSize(fileName, fileIdx, frameIdxStartPos, _recProps, _roiPnt, _roiSize,
                            maxChunkSize);
                        // Moves the next chunk's start past the ROIs just returned.
                        frameIdxStartPos += numROIReadThisChunk = result.Count;
                        foreach (var tuple in result)
                        {
                            totalBytesRead += tuple.Item2.Bytes.Length;
                            CalculateDisplacement(tuple.Item1, tuple.Item2, factor);
                            // count is incremented atomically because several files may be
                            // processed at once.
                            Interlocked.Increment(ref count);
                            int newPercentComplete = (int)(count / (float)_recProps.TotalNumImages * 100);

                            // Progress is reported only when the whole percent changes, so there
                            // are about 100 ProgressChanged events per run rather than one per
                            // frame.
                            if (percentComplete != newPercentComplete)
                            {
                                Interlocked.Exchange(ref percentComplete, newPercentComplete);
                                worker.ReportProgress(percentComplete);
                            }
                        }
                    } while (frameIdxStartPos < imagesInEachFile && numROIReadThisChunk == numberOfRoisPerChunk);
                });

                // This must come after the loop, because the means and ranges need every slot
                // filled.
                var adjustDC = AdjustDC();
                UpdatePkPkValues(adjustDC.avgX, adjustDC.avgY);
            }
            else
            {
                // The upper bound is exclusive, so frames 1 through TotalNumImages−1 are
                // processed. Frame i writes slot i−1, and frame 0 serves only as the first
                // previous image in compare-to-previous mode.
                long start = 1, count1 = _recProps.TotalNumImages;

                // Using Parallel.For
                ParallelOptions parallelOptionsNew = new ParallelOptions();
                // The tracking pass uses half the logical processors; compare-to-previous runs one
                // frame at a time, in order.
                parallelOptionsNew.MaxDegreeOfParallelism = _compareToRef ? Environment.ProcessorCount / 2 : 1;
                // In compare-to-previous mode, frame i reads the slot that frame i−1 wrote and
                // rewrites the shared starting points, which is why that mode runs one frame at a
                // time.
                Parallel.For(start, count1, parallelOptionsNew, (i, loopState) =>
                {
                    CalculateDisplacement((int)i, factor); //Convert the long long i to int
                    Interlocked.Increment(ref count);
                    int newPercentComplete = (int)(count / (float)_recProps.TotalNumImages * 100);

                    if (percentComplete != newPercentComplete)
                    {
                        Interlocked.Exchange(ref percentComplete, newPercentComplete);
                        worker.ReportProgress(percentComplete);
                    }
                });

                // Same post-processing as in the chunked path, once every frame is done.
                var adjustDC = AdjustDC();
                UpdatePkPkValues(adjustDC.avgX, adjustDC.avgY);
            }

        }

        /// <summary>
        /// Times three ways of reading the recording and logs each result; sender must be a
        /// BackgroundWorker that allows progress reports. Any exception is logged and not rethrown.
        /// </summary>
        public void MeasureReadSpeeds(object sender)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int count = 0;
            int percentComplete = 0;
            try
            {
                // Measure read speeds using FileStream
                int numThreads = Environment.ProcessorCount; // Number of logical processors
                // 512 MiB, used both as the seek offset and as the buffer size.
                int chunkSize = 512 * 1024 * 1024; // 512MB chunk size
                string dirPath = _imageFileAccess.GetDivFilesDirectory();
                string searchPattern = "*.div";
                long totalBytesRead = 0;

                Stopwatch stopwatch = Stopwatch.StartNew();
                string[] files = Directory.GetFiles(dirPath, searchPattern);
                ParallelOptions parallelOptions = new ParallelOptions();
                parallelOptions.MaxDegreeOfParallelism = numThreads;

                Parallel.ForEach(files, parallelOptions, file =>
                {
                    //chunkSize to skip header
                    using (FileStream stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // For a file no longer than chunkSize, the read below returns 0 bytes.
                        stream.Seek(chunkSize, SeekOrigin.Begin);
                        byte[] buffer = new byte[chunkSize];

                        using (BinaryReader reader = new BinaryReader(stream))
                        {
                            // A single Read may return fewer bytes than requested; Interlocked.Add
                            // sums the counts across threads.
                            Interlocked.Add(ref totalBytesRead, reader.Read(buffer, 0, buffer.Length));
                        }
                    }
                });
                stopwatch.Stop();
                _logger.LogToDesktop_ForPrototypingOnly($"FileStream read of [{totalBytesRead}] bytes took [{stopwatch.ElapsedMilliseconds}]ms from files in:[{dirPath}] with ChunkSize[{chunkSize}]bytes, FileParallelism:[{numThreads}]");

                //Read only the Region of Interest (ROI) of each image
                stopwatch.Restart();
                // Reads frames 1 through TotalNumImages−1 as ROIs for timing only; the images are
                // discarded.
                long startRoi = 1, countRoi = _recProps.TotalNumImages;
                ParallelOptions parallelOptionsRoi = new ParallelOptions();
                parallelOptionsRoi.MaxDegreeOfParallelism = numThreads;
                Parallel.For(startRoi, countRoi, parallelOptionsRoi, (idx, loopState) =>
                {
                    Image<Gray, byte> image = new Image<Gray, byte>(_roiSize);
                    _imageFileAccess.ReadImageROIUnsafe((uint)idx, _recProps, _roiPnt, _roiSize, true, out DateTime dateTime, out image);

                    Interlocked.Increment(ref count);
                    int newPercentComplete = (int)(count / (float)_recProps.TotalNumImages * 100);

                    if (percentComplete != newPercentComplete)
                    {
                        Interlocked.Exchange(ref percentComplete, newPercentComplete);
                        worker.ReportProgress(percentComplete);
                    }
                });
                stopwatch.Stop();
                // The logged size is an estimate: width padded to a multiple of 4, times height,
                // times TotalNumImages; e.g. a 101×50 ROI over 1000 frames gives 104 × 50 × 1000 =
                // 5,200,000 pixels.
                int readWidth = _roiSize.Width;
                if (_roiSize.Width % 4 != 0)
                {
                    readWidth = readWidth + (4 - _roiSize.Width % 4);
                }
                double totalBytes = readWidth * _roiSize.Height * (long)_recProps.TotalNumImages;
                // Bits per pixel are 8 for Mono8, 12 for Planar12 and 16 for any other format; the
                // 5,200,000 pixels above are 7,800,000 bytes in Planar12.
                var depthInBits = _recProps.ImageFormat switch
                {
                    enImageFormat.Mono8 => 8,
                    //Planar12 is 12 bits per pixel
                    enImageFormat.Planar12 => 12,
                    _ => 16
                };
                long totalBytesRead2 = (long)(totalBytes * (depthInBits / 8.0));
                // "#,0" adds thousands separators to the logged number.
                string totalBytesRead2Str = totalBytesRead2.ToString("#,0");
                _logger.LogToDesktop_ForPrototypingOnly($"ReadImageROIUnsafe for [{_recProps.TotalNumImages}] frames and [{totalBytesRead2Str}] bytes took [{stopwatch.ElapsedMilliseconds}]ms with degree of parallelism [{numThreads}] from file:[{_imageFileAccess.GetFilename()}]");

                //Change count back to 0
                count = 0;
                // Resets progress so the full-frame pass starts the bar from zero; the FileStream
                // pass reports no progress.
                percentComplete = 0;

                //Read the whole images
                stopwatch.Restart();
                // Same frame range as the ROI pass, but whole images are read.
                long startFull = 1, countFull = _recProps.TotalNumImages;
                ParallelOptions parallelOptionsFull = new ParallelOptions();
                parallelOptionsFull.MaxDegreeOfParallelism = numThreads;
                Parallel.For(startFull, countFull, parallelOptionsFull, (idx, loopState) =>
                {
                    _imageFileAccess.ReadImageUnsafe((uint)idx, _recProps, true, out DateTime dateTime, out Bitmap bmp, false);

                    Interlocked.Increment(ref count);
                    int newPercentComplete = (int)(count / (float)_recProps.TotalNumImages * 100);

                    if (percentComplete != newPercentComplete)
                    {
                        Interlocked.Exchange(ref percentComplete, newPercentComplete);
                        worker.ReportProgress(percentComplete);
                    }
                });
                stopwatch.Stop();

                // No width padding here; e.g. 1920×1200 Mono8 over 1000 frames gives 2,304,000,000
                // bytes.
                double totalBytes2 = _recProps.Width * _recProps.Height * (long)_recProps.TotalNumImages;
                var depthInBits2 = _recProps.ImageFormat switch
                {
                    enImageFormat.Mono8 => 8,
                    enImageFormat.Planar12 => 12,
                    _ => 16
                };
                long totalBytesRead3 = (long)(totalBytes2 * (depthInBits2 / 8.0));
                string totalBytesRead3Str = totalBytesRead3.ToString("#,0");
                _logger.LogToDesktop_ForPrototypingOnly($"ReadImageUnsafe for [{_recProps.TotalNumImages}] frames and [{totalBytesRead3Str}] bytes took [{stopwatch.ElapsedMilliseconds}]ms from file:[{_imageFileAccess.GetFilename()}]");
            }
            catch (Exception e)
            {
                _logger.LogToDesktop_ForPrototypingOnly($"Error occurred in MeasureReadSpeeds: [{e}]");
            }
        }

        /// <summary>
        /// Returns the mean of every slot, including slots flagged as errors, when _adjustDC is
        /// set, and (0, 0) otherwise, so the later subtraction changes nothing. Example: X values
        /// 1, 2 and 6 give 3. Empty arrays give NaN, because 0.0 / 0 is NaN.
        /// </summary>
        private (double avgX, double avgY) AdjustDC()
        {
            double avgX = 0.0, avgY = 0.0;
            if (_adjustDC)
            {
                var totalX = 0.0;
                var totalY = 0.0;
                for (int idx = 0; idx < _amplitudeDataX.Length; idx++)
                {
                    totalX += _amplitudeDataX[idx];
                    totalY += _amplitudeDataY[idx];
                }

                avgX = totalX / _amplitudeDataX.Length;
                avgY = totalY / _amplitudeDataY.Length;
            }

            return (avgX, avgY);
        }

        /// <summary>
        /// Rewrites every slot in place and records the ranges. Example: X values 4 and 6 with mean
        /// 5 become −1 and 1; with addFeatureLoc and a first starting X of 30 they become 29 and
        /// 31, and the range stays 2.
        /// </summary>
        private void UpdatePkPkValues(double avgX, double avgY)
        {
            // Min and max start from the first value, so the peak-to-peak range is that of the
            // data. Example: values 2 and 5 give 3.
            double minX = 0.0, maxX = 0.0, minY = 0.0, maxY = 0.0;
            for (int idx = 0; idx < _amplitudeDataX.Length; idx++)
            {
                _amplitudeDataX[idx] -= avgX;
                _amplitudeDataY[idx] -= avgY;

                // Needs at least one starting point whenever _addFeatureLoc is set, since it reads
                // element 0. The shift moves the whole series but leaves the range unchanged.
                if (_addFeatureLoc)
                {
                    _amplitudeDataX[idx] += _refInputFeaturesArray_Original[0].X;
                    _amplitudeDataY[idx] += _refInputFeaturesArray_Original[0].Y;
                }

                //Determine max & min values
                if (idx == 0 || _amplitudeDataX[idx] > maxX)
                {
                    maxX = _amplitudeDataX[idx];
                }
                if (idx == 0 || _amplitudeDataX[idx] < minX)
                {
                    minX = _amplitudeDataX[idx];
                }
                if (idx == 0 || _amplitudeDataY[idx] > maxY)
                {
                    maxY = _amplitudeDataY[idx];
                }
                if (idx == 0 || _amplitudeDataY[idx] < minY)
                {
                    minY = _amplitudeDataY[idx];
                }
            }

            // Ranges are computed after the mean and offset are applied, so they match the values
            // GetData returns.
            _pkPkX = maxX - minX;
            _pkPkY = maxY - minY;
        }

        /// <summary>
        /// Per-frame read path: idx is the frame number in the recording, at least 1 here, and the
        /// result goes to slot idx−1. The previous frame, idx−1, is read afresh as the reference
        /// unless _compareToRef is set.
        /// </summary>
        public void CalculateDisplacement(int idx, double factor)
        {
            //This function is optimized for the amplitude reading plots - for engine data and video.
            try
            {
                Image<Gray, byte> imageRef;
                if (_compareToRef)
                {
                    imageRef = _roiImageGray;
                }
                else
                {
                    _imageFileAccess.ReadImageROIUnsafe((uint)(idx - 1), _recProps, _roiPnt, _roiSize, true, out DateTime tempDt, out imageRef);
                }
                // The out parameter below replaces this pre-allocated image.
                var imageLatestGray = new Image<Gray, byte>(_roiSize);
                _imageFileAccess.ReadImageROIUnsafe((uint)idx, _recProps, _roiPnt, _roiSize, true, out DateTime dt, out imageLatestGray);

                // YX, outputs
                PointF[] outputFeatures;
                byte[] status;
                float[] err;

                // Tracks the current starting points from imageRef into the latest ROI. With
                // LkGetMinEigenvals, points whose minimum eigenvalue falls below 1e-4 are marked
                // as not found (status 0).
                CvInvoke.CalcOpticalFlowPyrLK(
                    imageRef,
                    imageLatestGray,
                    _refInputFeaturesArray,
                    new Size(_searchSize, _searchSize),
                    _maxLevels,
                    new MCvTermCriteria(_maxIterations, _flowEpsilon),
                    out outputFeatures,
                    out status,
                    out err,
                    flag: LKFlowFlag.LkGetMinEigenvals,
                    minEigThreshold: 1e-4);

                List<PointF> goodStartFeaturesArray = new List<PointF>();
                List<PointF> goodFeaturesArray = new List<PointF>();
                // Only status 1 pairs are kept, and start and end points are added together, so
                // the two lists stay aligned index by index.
                for (int i = 0; i < status.Length; i++)
                {
                    if (status[i] == 1)
                    {
                        goodStartFeaturesArray.Add(_refInputFeaturesArray[i]);
                        goodFeaturesArray.Add(outputFeatures[i]);
                    }
                }

                // The colour copy is stored even when no point is tracked, so every processed
                // frame has an image to display.
                var image = imageLatestGray.Convert<Rgb,byte>();

                if (goodStartFeaturesArray.Any())
                {
                    // The ref locals alias the shared slots, so the two assignments below write
                    // directly into the result arrays.
                    ref double amplitudeX = ref _amplitudeDataX[idx - 1];
                    ref double amplitudeY = ref _amplitudeDataY[idx - 1];

                    (double amplitudeX, double amplitudeY) amplitudeData = CalculateAmplitudeDataXY(idx, factor, goodStartFeaturesArray.ToArray(), goodFeaturesArray.ToArray());
                    amplitudeX = amplitudeData.amplitudeX;
                    amplitudeY = amplitudeData.amplitudeY;

                    // The starting points become the original positions plus the cumulative shift,
                    // with X added and Y subtracted; e.g. original (30, 40) with stored (2, −1)
                    // becomes (32, 41). This runs before the mils conversion, so the positions
                    // stay in pixels.
                    if (!_compareToRef)
                    {
                        for (int i = 0; i < _refInputFeaturesArray.Length; i++)
                        {
                            PointF newRefFeature = new PointF(_refInputFeaturesArray_Original[i].X + (float)_amplitudeDataX[idx - 1], _refInputFeaturesArray_Original[i].Y - (float)_amplitudeDataY[idx - 1]);
                            _refInputFeaturesArray[i] = newRefFeature; //Necessary for cumulative displacement
                        }
                    }

                    // Conversion comes last, so the slot holds mils while the point update above
                    // used pixels; CalculateAmplitudeDataXY divides by factor when reading the
                    // slot back.
                    if (_convertToMils)
                    {
                        _amplitudeDataX[idx - 1] *= factor;
                        _amplitudeDataY[idx - 1] *= factor;
                    }

                    // 0 marks a frame where at least one point was tracked.
                    _error[idx - 1] = 0;
                    Displacement.DrawFeatures(goodFeaturesArray.ToArray(), image);
                }
                else
                {
                    // 1 marks a frame where no point was tracked; its amplitude slot keeps its
                    // current value.
                    _error[idx - 1] = 1;
                }
                // Stored in both branches, with points drawn only when tracking succeeded.
                _comparisonROIs[idx - 1] = image;
            }
            catch (Exception e)
            {
                // Any failure is logged for that frame; its slots keep whatever they held before.
                _logger.LogToDesktop_ForPrototypingOnly($"Error occurred in CalculateDisplacement for Frame[{idx}]: [{e}]");
            }
        }


        /// <summary>
        /// Chunked path: idx is the zero-based slot and the ROI comes in from the caller. The
        /// reference image is always _roiImageGray; in compare-to-previous mode only the point
        /// positions move. idx+1 is passed on to keep the 1-based numbering
        /// CalculateAmplitudeDataXY expects.
        /// </summary>
        public void CalculateDisplacement(int idx, Image<Gray, byte> currentROI, double factor)
        {
            //This function is optimized for reading Video Displacement engine data (or any .div that isn't raw .mbb or .IMG2)
            //since we have direct access to the .div frame data. In that particular case, we don't need to taking the
            //slow step to read through larger 1920x1200 images for region of interest that we only use _roiSize in size.
            try
            {
                // YX, outputs
                PointF[] outputFeatures;
                byte[] status;
                float[] err;

                CvInvoke.CalcOpticalFlowPyrLK(
                    _roiImageGray,
                    currentROI,
                    _refInputFeaturesArray,
                    new Size(_searchSize, _searchSize),
                    _maxLevels,
                    new MCvTermCriteria(_maxIterations, _flowEpsilon),
                    out outputFeatures,
                    out status,
                    out err,
                    flag: LKFlowFlag.LkGetMinEigenvals,
                    minEigThreshold: 1e-4);

                // Keeps aligned start and end pairs for points with status 1, as in the other
                // overload.
                List<PointF> goodStartFeaturesArray = new List<PointF>();
                List<PointF> goodFeaturesArray = new List<PointF>();
                for (int i = 0; i < status.Length; i++)
                {
                    if (status[i] == 1)
                    {
                        goodStartFeaturesArray.Add(_refInputFeaturesArray[i]);
                        goodFeaturesArray.Add(outputFeatures[i]);
                    }
                }

                Image<Rgb, byte> image = currentROI.Convert<Rgb, byte>();

                if (goodStartFeaturesArray.Any())
                {
                    // Slot idx here, where the per-frame overload uses idx−1.
                    ref double amplitudeX = ref _amplitudeDataX[idx];
                    ref double amplitudeY = ref _amplitudeDataY[idx];

                    (double amplitudeX, double amplitudeY) amplitudeData = CalculateAmplitudeDataXY(idx + 1, factor, goodStartFeaturesArray.ToArray(), goodFeaturesArray.ToArray());
                    amplitudeX = amplitudeData.amplitudeX;
                    amplitudeY = amplitudeData.amplitudeY;

                    // Cumulative update as in the other overload, done before the mils conversion
                    // so the points stay in pixels.
                    if (!_compareToRef)
                    {
                        for (int i = 0; i < _refInputFeaturesArray.Length; i++)
                        {
                            PointF newRefFeature = new PointF(_refInputFeaturesArray_Original[i].X + (float)_amplitudeDataX[idx], _refInputFeaturesArray_Original[i].Y - (float)_amplitudeDataY[idx]);
                            _refInputFeaturesArray[i] = newRefFeature; //Necessary for cumulative displacement
                        }
                    }

                    if (_convertToMils)
                    {
                        _amplitudeDataX[idx] *= factor;
                        _amplitudeDataY[idx] *= factor;
                    }

                    // The flags and images use the same meaning as in the per-frame overload.
                    _error[idx] = 0;
                    Displacement.DrawFeatures(goodFeaturesArray.ToArray(), image);
                }
                else
                {
                    _error[idx] = 1;
                }
                _comparisonROIs[idx] = image;
            }
            catch (Exception e)
            {
                _logger.LogToDesktop_ForPrototypingOnly($"Error occurred in CalculateDisplacement for Frame[{idx}/{_recProps.TotalNumImages - 1}]: [{e}]");
            }
        }

        /// <summary>
        /// Returns the mean shift of the tracked points. With _compareToRef: e.g. shifts of 1 and 3
        /// in X give 2. In compare-to-previous mode the previous frame's stored value is added to
        /// each shift. Both arrays must be the same non-empty length, since the result divides by
        /// their length. idx is 1-based; slot idx−2 must already hold the previous frame's final
        /// value.
        /// </summary>
        public (float amplitudeX, float amplitudeY) CalculateAmplitudeDataXY(int idx, double factor, PointF[] inputGoodFeaturesArray, PointF[] outputGoodFeaturesArray)
        {
            float amplitudeX = 0.0f, amplitudeY = 0.0f;
            if (_compareToRef)
            {
                for (int i = 0; i < outputGoodFeaturesArray.Length; i++)
                {
                    amplitudeX += outputGoodFeaturesArray[i].X - inputGoodFeaturesArray[i].X;
                    amplitudeY += outputGoodFeaturesArray[i].Y - inputGoodFeaturesArray[i].Y;
                }
            }
            else //Compare to previous
            {
                //For first image, compare to _refInputFeaturesArray_Original
                //For all other images, compare to _refInputFeaturesArray which is already cumulative
                double xSub = 0.0, ySub = 0.0;
                // Frame 1 has no previous slot, so nothing is added for it.
                if (idx > 1) //idx is 1-based index
                {
                    xSub = _amplitudeDataX[idx - 2];
                    ySub = _amplitudeDataY[idx - 2];

                    //Note that _amplitudeData will already be converted to mils by this point so need to convert back to pixels
                    if (_convertToMils)
                    {
                        // Example: a stored 24 mils with factor 12 goes back to 2 pixels; with a
                        // new X shift of 0.5, the result is 2.5 pixels.
                        xSub /= factor;
                        ySub /= factor;
                    }
                }

                for (int i = 0; i < outputGoodFeaturesArray.Length; i++)
                {
                    // X adds the previous value while Y subtracts it, matching the Y sign used
                    // when the points are moved.
                    amplitudeX += (float)(xSub + (outputGoodFeaturesArray[i].X - inputGoodFeaturesArray[i].X));
                    amplitudeY += (float)(-ySub + (outputGoodFeaturesArray[i].Y - inputGoodFeaturesArray[i].Y));
                }
            }

            // The sums are divided by the number of tracked pairs; e.g. X sums of 5 over 2 points
            // give 2.5.
            return (amplitudeX / outputGoodFeaturesArray.Length, amplitudeY / outputGoodFeaturesArray.Length);
        }

        /// <summary>
        /// Hands out references to the internal arrays, not copies. A later PerformCalcs allocates
        /// new arrays, so arrays already returned keep their values.
        /// </summary>
        public void GetData(out double[] amplitudeDataX, out double[] amplitudeDataY, out double pkPkX, out double pkPkY, out int[] error, out Image<Rgb, byte>[] comparisonROIs)
        {
            amplitudeDataX = _amplitudeDataX;
            amplitudeDataY = _amplitudeDataY;
            pkPkX = _pkPkX;
            pkPkY = _pkPkY;
            error = _error;
            comparisonROIs = _comparisonROIs;
        }

        /// <summary>
        /// The percent passed in stays within the bar's 0–100 range, because count never exceeds
        /// TotalNumImages.
        /// </summary>
        private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
        {
            // This function fires on the UI thread so it's safe to edit
            // the UI control directly, no funny business with Control.Invoke :)
            // Update the progressBar with the integer supplied to us from the
            // ReportProgress() function.  
            progressBarCalcs.Value = e.ProgressPercentage;
        }

        // ProcessImages_RunWorkerCompleted is the finishing section of the BackgroundWorker event.

        private void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // First check if an error was raised
            if (e.Error != null)
            {
                // Then set a flag to indicate that an error occurred
                DialogResult = DialogResult.Cancel;

                // Show the error message
                MessageBox.Show(e.Error.Message, "Error in DispCalcs.processImages_RunWorkerCompleted");
                // Setting DialogResult on the modal form ends the ShowDialog call in PerformCalcs,
                // so returning here without Hide still closes the dialog.
                return;
            }
            else if (e.Cancelled)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
            // Hide also ends the modal loop after DialogResult has been set.
            Hide();
        }

        /// <summary>
        /// Only requests cancellation: CancelAsync sets CancellationPending on the worker.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _processThread.CancelAsync();
        }
        /// <summary>
        /// Picks tracking points in a grayscale ROI by feature type. For corners and edges it
        /// returns null, after showing a message box, when none are accepted, so callers must
        /// handle null. Any type not matched below is treated as vertical edges.
        /// </summary>
        public static PointF[] FindFeatures(enFeatureType featType, Image<Gray, byte> imageForFeaturesGray, int numFeatures)
        {
            PointF[] featuresArray = null;
            if (featType == enFeatureType.GoodFeatures)
            {
                // Corner detector limited to numFeatures points, with quality level 0.01, minimum
                // distance 1, block size 3, Harris off and k 0.04.
                GFTTDetector algorithm = new GFTTDetector(numFeatures, 0.01, 1, 3, false, 0.04);

                MKeyPoint[] keyPoints = null;
                try
                {
                    keyPoints = algorithm.Detect(imageForFeaturesGray);
                }
                catch (Exception exc)
                {
                    exc.ToString();
                }

                // Only the location of each keypoint is kept.
                featuresArray = new PointF[keyPoints.Length];
                for (int i = 0; i < keyPoints.Length; i++)
                {
                    featuresArray[i] = keyPoints[i].Point;
                }

            }
            else if (featType == enFeatureType.BestSingleCorner || featType == enFeatureType.BestCorners)
            {
                // Harris response map in 32-bit float, with block size 5, aperture 3 and k 0.04.
                Mat cornerMat = new Mat(imageForFeaturesGray.Size, DepthType.Cv32F, 1);
                CvInvoke.CornerHarris(imageForFeaturesGray, cornerMat, 5, 3, 0.04);

                Image<Gray, float> featureImage = cornerMat.ToImage<Gray, float>();
                double minValue = 0, maxValue = 0;
                Point minLoc = new Point(0, 0), maxLoc = new Point(0, 0);
                // maxLoc receives the position of the strongest response.
                CvInvoke.MinMaxLoc(cornerMat, ref minValue, ref maxValue, ref minLoc, ref maxLoc);

                // 8-bit copy used for thresholding in the multi-corner case.
                Image<Gray, byte> image8Bit = featureImage.Convert<Gray, byte>();

                List<PointF> featureLocationsList = new List<PointF>();

                if (featType == enFeatureType.BestSingleCorner)
                {
                    featureLocationsList.Add(new PointF(maxLoc.X, maxLoc.Y));
                }
                else
                {
                    // The threshold is 90% of the 8-bit value at the strongest point; e.g. 200
                    // gives 180, and only pixels above 180 are taken.
                    byte threshold = (byte)(image8Bit.Data[maxLoc.Y, maxLoc.X, 0]*0.9);
                    for (int j = 0; j < image8Bit.Rows; j++)
                    {
                        for (int k = 0; k < image8Bit.Cols; k++)
                        {
                            if (image8Bit.Data[j, k, 0] > threshold)
                            {
                                featureLocationsList.Add(new PointF(k, j));
                            }
                        }
                    }
                }

                // Accepts the points only when they cover less than 1/20 of the pixels; e.g. a
                // 100×50 ROI allows at most 249 points.
                if (featureLocationsList.Count < ((image8Bit.Rows * image8Bit.Cols)/20))
                {
                    featuresArray = new PointF[featureLocationsList.Count];
                    for (int i = 0; i < featuresArray.Length; i++)
                    {
                        featuresArray[i] = new PointF(featureLocationsList[i].X, featureLocationsList[i].Y);
                    }
                }
                else
                {
                    MessageBox.Show("No corners detected.");
                    return null;
                }
            }
            else if (featType == enFeatureType.HorizontalEdges)
            {
                // Inverting makes dark lines bright; the adaptive mean threshold, with block 15
                // and C −2, then turns them white in the binary image.
                Image<Gray, byte> binary = new Image<Gray, byte>(new Size(imageForFeaturesGray.Width, imageForFeaturesGray.Height));
                CvInvoke.AdaptiveThreshold(~imageForFeaturesGray, binary, 255, AdaptiveThresholdType.MeanC, ThresholdType.Binary,
                    15, -2);

                Image<Gray, byte> temp = binary.Clone();
                // The kernel is one row high and 1/5 of the width wide; e.g. 200 columns give 40.
                int horizontalSize = temp.Cols / 5;

                // Eroding and then dilating, twice each, with this kernel removes white runs
                // shorter than it and restores longer ones, leaving only the horizontal lines.
                Mat horizontalStructure = CvInvoke.GetStructuringElement(MorphShapes.Rectangle, new Size(horizontalSize, 1), new Point(-1, -1));
                // Apply morphology operations
                CvInvoke.Erode(temp, temp, horizontalStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));
                CvInvoke.Dilate(temp, temp, horizontalStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));

                Image<Gray, byte> horizontal = temp.Clone();
                //Blur to get maximum point for each image line
                CvInvoke.Blur(horizontal, horizontal, new Size(2, 2), new Point(-1, -1));

                // After the 2×2 blur, only pixels whose whole neighbourhood was white stay at
                // exactly 255, so the scan below finds the solid cores of the lines.
                List<PointF> maxPoints = new List<PointF>();

                // Each column is scanned top to bottom, and every run of 255 pixels adds one
                // point. A run that reaches the last row is never closed, so it adds no point.
                for (int c = 0; c < horizontal.Cols; c++)
                {
                    bool locatedWhitePixel = false;
                    int firstWhitePointIdx = 0;
                    int lastWhitePointIdx = 0;
                    for (int r = 0; r < horizontal.Rows; r++)
                    {
                        if (horizontal.Data[r, c, 0] == 255)
                        {
                            if (!locatedWhitePixel)
                            {
                                locatedWhitePixel = true;
                                firstWhitePointIdx = r;
                            }
                        }
                        else if (locatedWhitePixel)
                        {
                            lastWhitePointIdx = r - 1;
                            if (firstWhitePointIdx == lastWhitePointIdx)
                            {
                                // A run one pixel tall is recorded at row r, the row that ended
                                // it.
                                maxPoints.Add(new PointF(c, r));
                            }
                            else
                            {
                                // Example: a run over rows 10 to 14 gives 10 + 4 / 2 = 12.
                                int middle = firstWhitePointIdx + (lastWhitePointIdx - firstWhitePointIdx) / 2;
                                maxPoints.Add(new PointF(c, middle));
                            }
                            locatedWhitePixel = false;
                        }
                    }
                }

                // Without any run, the caller gets null after the message box.
                if (maxPoints.Count == 0)
                {
                    MessageBox.Show("No horizontal edges detected.");
                    return null;
                }

                featuresArray = new PointF[maxPoints.Count];
                for (int i = 0; i < maxPoints.Count; i++)
                {
                    featuresArray[i] = maxPoints[i];
                }
            }
            else
            {
                // Same steps as for horizontal edges with the axes swapped, used for every
                // remaining feature type.
                Image<Gray, byte> binary = new Image<Gray, byte>(new Size(imageForFeaturesGray.Width, imageForFeaturesGray.Height));
                CvInvoke.AdaptiveThreshold(~imageForFeaturesGray, binary, 255, AdaptiveThresholdType.MeanC, ThresholdType.Binary,
                    15, -2);

                Image<Gray, byte> temp = binary.Clone();
                // The kernel is one column wide and 1/5 of the height tall.
                int verticalSize = temp.Rows / 5;

                Mat verticalStructure = CvInvoke.GetStructuringElement(MorphShapes.Rectangle, new Size(1, verticalSize), new Point(-1, -1));
                // Apply morphology operations
                CvInvoke.Erode(temp, temp, verticalStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));
                CvInvoke.Dilate(temp, temp, verticalStructure, new Point(-1, -1), 2, BorderType.Constant, new MCvScalar(0));

                Image<Gray, byte> vertical = temp.Clone();
                //Blur to get maximum point for each image line
                CvInvoke.Blur(vertical, vertical, new Size(2, 2), new Point(-1, -1));

                List<PointF> maxPoints = new List<PointF>();

                // Each row is scanned left to right, and each white run adds its middle column.
                for (int r = 0; r < vertical.Rows; r++)
                {
                    bool locatedWhitePixel = false;
                    int firstWhitePointIdx = 0;
                    int lastWhitePointIdx = 0;
                    for (int c = 0; c < vertical.Cols; c++)
                    {
                        if (vertical.Data[r, c, 0] == 255)
                        {
                            if (!locatedWhitePixel)
                            {
                                locatedWhitePixel = true;
                                firstWhitePointIdx = c;
                            }
                        }
                        else if (locatedWhitePixel)
                        {
                            lastWhitePointIdx = c - 1;
                            if (firstWhitePointIdx == lastWhitePointIdx)
                            {
                                maxPoints.Add(new PointF(c, r));
                            }
                            else
                            {
                                int middle = firstWhitePointIdx + (lastWhitePointIdx - firstWhitePointIdx) / 2;
                                maxPoints.Add(new PointF(middle, r));
                            }
                            locatedWhitePixel = false;
                        }
                    }
                }

                // Without any run, the caller gets null after the message box.
                if (maxPoints.Count == 0)
                {
                    MessageBox.Show("No vertical edges detected.");
                    return null;
                }

                featuresArray = new PointF[maxPoints.Count];
                for (int i = 0; i < maxPoints.Count; i++)
                {
                    featuresArray[i] = maxPoints[i];
                }
            }

            return featuresArray;
        }

        /// <summary>
        /// Enlarges an ROI on every side and clips it to the frame. Growth per side is round(size ×
        /// 0.25 / 2), using banker's rounding: width 100 gives 12.5, which rounds to 12. Growth is
        /// capped at 2% of the frame; e.g. a width of 400 gives 50, which a 1920-wide frame caps to
        /// 38.
        /// </summary>
        public static void ExpandROI(Size roiSize, Point roiLoc, Size maxSize, out Size newRoiSize, out Point newRoiLoc)
        {
            int increaseByWidth = (int) Math.Round(roiSize.Width * _increasePercent / 2);
            // The cap is truncated to a whole pixel when applied.
            if (increaseByWidth > (maxSize.Width * _thresholdPercent))
            {
                increaseByWidth = (int)(maxSize.Width * _thresholdPercent);
            }

            int newRoiLocX;
            // A left edge that would reach 0 or less is set to 0.
            if ((roiLoc.X - increaseByWidth) > 0)
            {
                newRoiLocX = roiLoc.X - increaseByWidth;
            }
            else
            {
                newRoiLocX = 0;
            }

            int newRoiWidth;
            // The test uses the original left edge, roiLoc.X, plus the full growth on both sides.
            if ((roiLoc.X + roiSize.Width + (increaseByWidth * 2)) < maxSize.Width)
            {
                newRoiWidth = roiSize.Width + (increaseByWidth * 2);
            }
            else
            {
                // When the grown ROI would pass the right edge, the width runs from the new left
                // edge to the frame edge.
                newRoiWidth = maxSize.Width - newRoiLocX;
            }

            // The vertical growth is computed and capped the same way as the horizontal growth.
            int increaseByHeight = (int)Math.Round(roiSize.Height * _increasePercent / 2);
            if (increaseByHeight > (maxSize.Height * _thresholdPercent))
            {
                increaseByHeight = (int)(maxSize.Height * _thresholdPercent);
            }

            int newRoiLocY;
            if ((roiLoc.Y - increaseByHeight) > 0 )
            {
                newRoiLocY = roiLoc.Y - increaseByHeight;
            }
            else
            {
                newRoiLocY = 0;
            }

            int newRoiHeight;
            if ((roiLoc.Y + roiSize.Height + (increaseByHeight * 2)) < maxSize.Height)
            {
                newRoiHeight = roiSize.Height + (increaseByHeight * 2);
            }
            else
            {
                // When the grown ROI would pass the bottom, the height runs from the original top
                // edge, roiLoc.Y, to the frame bottom.
                newRoiHeight = maxSize.Height - roiLoc.Y;
            }
            
            newRoiSize = new Size(newRoiWidth, newRoiHeight);
            newRoiLoc = new Point(newRoiLocX, newRoiLocY);
        }

        /// <summary>
        /// Only in compare-to-previous mode and for idx above 0: it reads the whole previous frame,
        /// crops the ROI, finds points on it and returns a colour bitmap with them drawn. In every
        /// other case bmpSource is null.
        /// </summary>
        public void GetROIWithFeatures(uint idx, out Bitmap bmpSource)
        {
            if (!_compareToRef && idx > 0)
            {
                _imageFileAccess.ReadImage(idx - 1, _recProps, true, out DateTime dt, out Bitmap bmp, false);
                var imageRef = bmp.ToImage<Gray, byte>();
                imageRef.ROI = new Rectangle(_roiPnt, _roiSize);
                // Copy returns only the ROI set on the line above, so feature search runs on
                // ROI-sized data.
                var image = imageRef.Copy();
                var features = FindFeatures(_featType, image, _numFeatures);
                var imageColor = image.Convert<Rgb, byte>();
                Displacement.DrawFeatures(features, imageColor);
                bmpSource = imageColor.AsBitmap();
            }
            else
            {
                bmpSource = null;
            }
        }

        #region Implementation Details
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Controls created in InitializeComponent; progressBarCalcs is updated by ProgressUpdate
        /// and buttonCancel calls buttonCancel_Click.
        /// </summary>
        private Label label1;
        private ProgressBar progressBarCalcs;
        private Button buttonCancel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Designer components are released only on explicit disposal; the base class is always
			// called.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Builds a small fixed, top-most tool window centred on its parent, with a label, the
        /// progress bar and a Cancel button wired to buttonCancel_Click.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new System.Windows.Forms.Label();
            progressBarCalcs = new System.Windows.Forms.ProgressBar();
            buttonCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(94, 29);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(126, 13);
            label1.TabIndex = 0;
            label1.Text = "Performing Calculations...";
            // 
            // progressBarCalcs
            // 
            progressBarCalcs.Location = new System.Drawing.Point(67, 65);
            progressBarCalcs.Name = "progressBarCalcs";
            progressBarCalcs.Size = new System.Drawing.Size(181, 23);
            progressBarCalcs.TabIndex = 1;
            // 
            // buttonCancel
            // 
            buttonCancel.Location = new System.Drawing.Point(120, 110);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = false;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // DispCalcs
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.SystemColors.ControlLightLight;
            ClientSize = new System.Drawing.Size(314, 145);
            Controls.Add(buttonCancel);
            Controls.Add(progressBarCalcs);
            Controls.Add(label1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DispCalcs";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Displacement Calculations";
            TopMost = true;
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
