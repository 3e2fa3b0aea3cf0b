using ImageAccess;
using QUAVIREX.Common;
using LorraRex;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace QUAVIREX.Calculations.MotionMap
{
    public class RecCubeCalcs_Uncal
    {
        private readonly QUAVIREX_log _logger;

        private byte[] _regMask;
        private int _actRegPixels;
        private int _percentCoreComplete;
        private long _totalCoreOperations;

        private readonly int _kN = 25;
        private readonly int _kM = 15;

        private ConcurrentQueue<LwSpect> _specQueue;

        private ImageFileAccess _imageFileAccess;
        private RecordingProperties _recProps;
        private uint _numFrames;
        private uint _numPixels;
        private uint _stereoOvlpNumPixels;

        private readonly long _bPerMb = 1024 * 1024;
        private MotionBasisAccess_Uncal _mba;
        private MotionBasisFileHeader_Uncal _mbfh;
        private float _deltaFreq;
        private PeakUtil _pkUtil;
        private string _filename;
        private IProgress<int> _progress;
        private CancellationTokenSource _cts;

        public RecCubeCalcs_Uncal(QUAVIREX_log logger)
        {
            _logger = logger;
        }

        internal class LwSpect
        {
            public int PixIdx;
            public float[] Magnitude;

            public LwSpect(uint idx, float[] mag)
            {
                this.PixIdx = (int)idx;
                this.Magnitude = mag;
            }
        }

        public async Task<Result> ProcessAsync(ImageFileAccess imageFileAccess, RecordingProperties recProps, string filename, double diskSpaceLimit, Action<string, string> action, IProgress<int> progress)
        {
            Result ret = Result.Ok;

            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
            _filename = filename;
            _progress = progress;

            _cts = new CancellationTokenSource();

            _specQueue = new ConcurrentQueue<LwSpect>();
            _pkUtil = new PeakUtil(_logger);
            BufferPool.Instance.EnableLog = true;
            BufferPool.Instance.AutoPruneSeconds = 0;  // disable autopruning in processing

            try
            {
                _numFrames = _recProps.TotalNumImages;
                _numPixels = (uint)_recProps.Width * (uint)_recProps.Height;
                _stereoOvlpNumPixels = (uint)_recProps.DisplayWidth * (uint)_recProps.DisplayHeight;

                _percentCoreComplete = 0;

                _mba = new MotionBasisAccess_Uncal(_logger, _filename, _recProps);

                if (!PerformDiskCheck(action, diskSpaceLimit))
                    return Result.Cancel;

                MotionBasisFileHeader_Uncal mbfh = null;

                // Bin width of the one-sided spectrum: Nyquist divided by the number of bins. E.g.
                // 1000 fps and 2000 frames gives 500 / 1000 = 0.5 Hz per bin. _numFrames / 2 is
                // integer division, so an odd frame count drops the half frame, and fewer than 2
                // frames divides by zero.
                _deltaFreq = ((float)_recProps.EffectiveFramerate / 2f) / (_numFrames / 2);

                if (_mba.BasisFileExists)
                {
                    _mba.OpenBasisFile(out mbfh);
                }
                else
                {
                    _mba.InitializeBasisFile();
                }

                // ProcessImages runs on a pool thread and checks _cts itself. The token passed
                // here only stops the task if cancellation happens before it starts.
                await Task.Run(ProcessImages, _cts.Token).ConfigureAwait(false);

                BufferPool.Instance.SetDefaults();

                // ProcessImages returns early on cancellation without throwing, so cancellation is
                // detected here rather than by an exception.
                if (_cts.Token.IsCancellationRequested)
                    ret = Result.Cancel;
            }
            catch (Exception)
            {
                ret = Result.Error;
            }
            finally
            {
                // Any run that did not finish cleanly deletes the partial basis files, so a later
                // run never opens a half-written file as if it existed.
                if (ret != Result.Ok)
                {
                    _mba.CloseBasisFiles();
                    _mba.DeleteMotionBasisFiles_Uncal(false, false);
                }

                // Setting _cts to null is what makes ProcessingActive report false.
                _cts?.Dispose();
                _cts = null;
            }

            return ret;
        }

        public delegate void CubeCalcsCompleteHandler(object sender);

        public event CubeCalcsCompleteHandler CubeCalcsComplete;

        public bool ProcessingActive
        {
            get
            {
                return (_cts != null);
            }
        }

        public void Cancel()
        {
            _cts?.Cancel();
        }


        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MKLCreateDescriptor(int count);

        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern int MKLExecuteFFT_Forward(MKL_Complex8* input, MKL_Complex8* output);

        public unsafe void ExecuteFFT(float[] original, enWindowType windowType, float[] mag, sbyte[] phase)
        {
            // mag and phase must each hold exactly half the input length. Only the non-negative
            // frequency bins of the real-input FFT are kept.
            if (original == null || mag == null || phase == null ||
                mag.Length != original.Length / 2 || phase.Length != original.Length / 2)
            {
                throw new ArgumentException("RecCubeProgressDialog.ExecuteFFT - invalid arrays");
            }

            // Buffers are looked up by name in the shared pool. ExecuteFFT is called from one loop
            // at a time in ProcessImages; calling it concurrently with itself would share the
            // named buffers.
            MKL_Complex8[] fcin = BufferPool.Instance.GetC8Buffer("fft_in", original.Length);
            MKL_Complex8[] fcout = BufferPool.Instance.GetC8Buffer("fft_out", original.Length);

            for (int i = 0; i < original.Length; i++)
            {
                fcin[i].real = original[i];
                fcin[i].imag = 0f;
            }

            fixed (MKL_Complex8* pfcin = fcin)
            {
                fixed (MKL_Complex8* pfcout = fcout)
                {
                    // The native descriptor must already have been created for this length by
                    // MKLCreateDescriptor; ProcessImages does this once before the chunk loop.
                    MKLExecuteFFT_Forward(pfcin, pfcout);
                }
            }

            // The Hann window halves the average amplitude, so its magnitudes are doubled to
            // compensate. The extra factor 2 on every bin folds the discarded negative-frequency
            // half back into a one-sided amplitude.
            var fixup = 1f;

            if (windowType == enWindowType.Hann)
            {
                fixup = 2f;
            }

            for (int i = 0; i < mag.Length; i++)
            {
                mag[i] = (float)Math.Sqrt(fcout[i].real * fcout[i].real + fcout[i].imag * fcout[i].imag) * 2f * fixup;
                // Phase is packed into a signed byte: -pi..pi maps to -127..127, about 1.4 degrees
                // per step.
                phase[i] = (sbyte)(127.0 * Math.Atan2(fcout[i].imag, fcout[i].real) / Math.PI);
            }

            BufferPool.Instance.ReleaseBuffer(fcin);
            BufferPool.Instance.ReleaseBuffer(fcout);
        }

        public unsafe void ExecuteFFTPooled(float[] original, enWindowType windowType,
            out float[] mag, out float[] phase)
        {
            if (original == null)
            {
                throw new ArgumentException("RecCubeProgressDialog.ExecuteFFTPooled - invalid arrays");
            }

            MKL_Complex8[] fcin = BufferPool.Instance.GetC8Buffer("fft_in", original.Length);
            MKL_Complex8[] fcout = BufferPool.Instance.GetC8Buffer("fft_out", original.Length);

            for (int i = 0; i < original.Length; i++)
            {
                // Only the real part is set here. The imaginary parts keep whatever the pooled
                // buffer last held.
                fcin[i].real = original[i];
            }

            fixed (MKL_Complex8* pfcin = fcin)
            {
                fixed (MKL_Complex8* pfcout = fcout)
                {
                    MKLExecuteFFT_Forward(pfcin, pfcout);
                }
            }

            var fixup = 1f;

            if (windowType == enWindowType.Hann)
            {
                fixup = 2f;
            }

            // The caller receives pooled buffers and owns their release. The phase here is in
            // degrees (float), unlike the sbyte scaling in ExecuteFFT.
            mag = BufferPool.Instance.GetFltBuffer("fft_mag", original.Length / 2);
            phase = BufferPool.Instance.GetFltBuffer("fft_phs", original.Length / 2);

            for (int i = 0; i < mag.Length; i++)
            {
                mag[i] = (float)Math.Sqrt(fcout[i].real * fcout[i].real + fcout[i].imag * fcout[i].imag) * 2f * fixup;
                phase[i] = (float)(Math.Atan2(fcout[i].imag, fcout[i].real) * 180.0 / Math.PI);
            }

            //// We don't release these buffers yet because they are used by the caller
        }

        public bool PerformDiskCheck(Action<string, string> action, double diskSpaceWarningLimit)
        {
            // Old map files are deleted first so the free-space figure counts the space they will
            // release.
            _mba.DeleteOldMotionMapFiles_Uncal();

            double freeSpace = PerformanceInfo.GetFreeDiskSpace(Path.GetDirectoryName(_mba.BasisFilename));
            double spaceNeeded = 0;

            // tags will be around ~ 7 k
            spaceNeeded += 7168;

            // means and variances will exist for every pixel - each will be 4 bytes
            // with 1+2*2  pixels, time = 0.3 minutes, means, variances = 133 MB
            spaceNeeded += _numPixels * 4d * 2d;

            // if we capture all data, space needed is half the number of images, 4 bytes, times numPixels
            // 2 is for  interleaved/demuxed set
            // with 1+2*2  pixels, time = 0.3 minutes, basis value for each pixel = 270 MB.
            spaceNeeded += _numPixels * 4d * (_numFrames / 2) * 2d;

            // add 1% extra
            spaceNeeded += .01 * spaceNeeded;

            // convert bytes to GB
            if ((spaceNeeded / (1024 * 1024 * 1024)) > freeSpace)
            {
                if (action != null)
                {
                    action("Disk Space Check", "There is not enough disk space available to produce a map data files.  Please make additional disk space available.");
                }
                return false;
            }

            // spaceNeeded/1,048,576,000.0 is the same as spaceNeeded/(1024.0*1024*1024) to the 3 digit accuracy of the display
            // but on a max image data file it can add +/- 1 MB that would incorrectly tip over the 5 Gb size limit
            if (freeSpace < diskSpaceWarningLimit)
            {
                string str = $"Current free disk space is {freeSpace:#.#} GB.  Warning limit is set to {diskSpaceWarningLimit:#.#} GB.";

                if (action != null)
                {
                    action("Disk Space Warning", str);
                }
            }

            return true;
        }

        private void ProcessImages()
        {
            var deltaFreq = _deltaFreq;

            // motion basis file should already be open
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();

            _mba.OpenBasisFile(out _mbfh);

            if (_mbfh == null)
            {
                throw new Exception("RecCubeCalcs.ProcessImages - Unable to open motion basis file");
            }

            int numSp = _mbfh.SpectrumLength;

            // First, find largest number of pixels(my) that I can fit in memory given this recording and available memory
            // then do the calcs on 'my' sub-cubes layer by layer and save data

            uint numOfSubCubes = 1;     // start with one chunk of pixels, divide by numFrames
            double tmp;
            bool addMore;
            uint myFloor;
            long estSize;

            // Halve the chunk size until the memory estimate fits. myFloor is the ceiling of
            // pixels per chunk, e.g. 1000 pixels over 3 chunks gives 334, with addMore marking
            // that the last chunk is shorter. The loop never ends if even one pixel per chunk does
            // not fit.
            while (true)
            {
                tmp = (double)_numPixels / numOfSubCubes;
                addMore = false;
                tmp -= (int)tmp;
                myFloor = (uint)((double)_numPixels / numOfSubCubes);

                if (tmp > 0)
                {
                    myFloor++;
                    addMore = true;
                }

                // now figure out how many bytes we will need to process.  byte is for each image.  Actually need 2*numFrames bytes to additionally store demux sets
                // for 10,000 images (2 pixels) = *.2 minutes   -- is 2 b/c demuxing and storing motion basis for sets of 2 images
                // new buffer.GetChunkedValues
                long pixChunk = 0;

                estSize = 0;
                // we need 1 chunk of _numPixels for working untouched data
                long pixStorage = pixChunk + _numPixels;

                // need 4 bytes to store float mean for every pixel
                pixStorage += 4L * _numPixels * 2;

                // need 4 bytes to store SpecArray (both avg and peak)
                pixStorage += (long)(4 * numSp);
                pixStorage += (long)(4 * numSp);

                // need 4 byte storage as well for var
                pixStorage += 4L * _numPixels * 2;

                // subCubes are made up of myFloor * numFrames blocks of uint16's (from processing image)
                estSize += 2L * _numFrames * myFloor;

                // then magnitude - is add/compare to myFloor(8byte) buffers, pixValues (16k each) and 512 freq storage - 24 bytes/px for FrameNum of images
                long subCubeMag = (long)(2 * numSp * myFloor * 4);
                estSize += subCubeMag;

                int estMb = (int)((pixStorage
                                + (2L * _numPixels * 8)
                                + (4L * _numFrames * 8)
                                + (8L * _numFrames * 2 * 8)
                                + (4L * numSp * 2 * 8)
                                + estSize) / _bPerMb);

                // Ask for the estimate plus 10% headroom.
                bool adequateMemory = MemoryHelpers.IsMemoryAvailable(estMb + estMb / 10);

                if (adequateMemory)
                {
                    break;
                }

                numOfSubCubes *= 2;
            }

            int processed = 0;

            // These counts are weights in the same units as the processed increments below, so the
            // ratio of done to total approximates fraction complete.
            long tOneStep = ((long)_numFrames + myFloor) / 10;
            long tPixProcessing = 2L * _numFrames * _numPixels / 50000;
            tPixProcessing += 2L * _numPixels / 5000;
            tPixProcessing += (tPixProcessing) / 50;  // fudge factor is to make the core fft processing step slightly longer, so start of second pass isn't slower than end
            long chunkTime = ((long)_numFrames + (long)myFloor + numSp) * (long)numOfSubCubes;    //add a couple of ticks to fudge time so progress doesn't start over

            _totalCoreOperations = tOneStep + tPixProcessing + chunkTime;

            // Without a usable region mask every pixel is active.
            _regMask = null;
            _actRegPixels = (int)_numPixels;

            if (_mbfh.UseRegion)
            {
                _regMask = new byte[_numPixels];
                if (!_mba.GetRegion(_regMask))
                {
                    _regMask = null;
                }
            }

            if (_regMask != null)
            {
                // Counts mask pixels set to zero and subtracts them, leaving the region size used
                // as the average-spectrum divisor.
                Parallel.For(0, _numPixels, (j, loopState) =>
                {
                    if (_regMask[j] == 0)
                    {
                        Interlocked.Decrement(ref _actRegPixels);
                    }
                });
            }

            // first find mean of all pixel intensity across time

            float[] mean = new float[_numPixels];

            // then find std-dev^2 of all pixel intensity across time
            float[] var = new float[_numPixels];

            // first find mean of all pixel intensity across time
            _imageFileAccess.SetMutextTimeout(10000);  // on parallel reads in video file, increase timeout

            // First pass: per-pixel sums across frames. Frames are read in parallel, so sums use
            // AtomicAdd. Masked-out pixels keep mean 0.
            Parallel.For(0, _numFrames, (i, loopState) =>
            {
                if (_cts.IsCancellationRequested)
                {
                    loopState.Stop();
                    return;
                }

                ushort[] pixels;
                _imageFileAccess.ReadImagePooled((uint)i, _recProps, out _, out pixels, false, out _, true, false);

                // add the pixel's value to the mean
                for (var idx = 0; idx < _numPixels; ++idx)
                {
                    if ((_regMask == null) || (_regMask[idx] != 0))  // condition is true if there is no region, or if there is one and it is true
                    {
                        AtomicAdd(ref mean[idx], pixels[idx]);
                    }

                    if (idx % 50000 == 0)  // i.e., every 50000 pixels
                    {
                        Interlocked.Increment(ref processed);
                        UpdateCoreProgress(processed);
                    }
                }

                BufferPool.Instance.ReleaseBuffer(pixels);
            });

            _imageFileAccess.RestoreMutexTimeout();

            if (_cts.IsCancellationRequested)
                return;

            // The sum is divided by the full frame count even when frames were skipped by
            // cancellation; that case returns before the values are used.
            Parallel.For(0, _numPixels, (j, loopState) =>
            {
                mean[j] /= _numFrames;

                if (j % 5000 != 0)
                    return;

                Interlocked.Increment(ref processed);
                UpdateCoreProgress(processed);
            });

            if (_cts.IsCancellationRequested)
                return;

            _imageFileAccess.SetMutextTimeout(10000);  // on parallel reads in video file, increase timeout
            // Second pass needs the finished mean, so it can only start after the first pass
            // completes.
            Parallel.For(0, _numFrames, (i, loopState) =>
            {
                if (_cts.IsCancellationRequested)
                {
                    loopState.Stop();
                    return;
                }

                ushort[] pixels;
                float offset;
                _imageFileAccess.ReadImagePooled((uint)i, _recProps, out _, out pixels, false, out _, true, false);

                // add the squared deviation to the variance sum
                offset = 0.0f;

                for (var idx = 0; idx < _numPixels; ++idx)
                {
                    if ((_regMask == null) || (_regMask[idx] != 0))
                    {
                        offset = pixels[idx] - mean[idx];
                        AtomicAdd(ref var[idx], offset * offset);
                    }

                    if (idx % 50000 == 0)
                    {
                        Interlocked.Increment(ref processed);
                        UpdateCoreProgress(processed);
                    }
                }

                BufferPool.Instance.ReleaseBuffer(pixels);
            });

            _imageFileAccess.RestoreMutexTimeout();

            if (_cts.IsCancellationRequested)
                return;

            // Sample variance, dividing by N-1. One frame gives 0 and a NaN or infinite result.
            float fract = _numFrames - 1;

            Parallel.For(0, _numPixels, (j, loopState) =>
            {
                var[j] /= fract;

                if (j % 5000 != 0)
                    return;

                Interlocked.Increment(ref processed);
                UpdateCoreProgress(processed);
            });

            _mba.SaveMean(mean);
            _mba.SaveVariance(var);

            if (_cts.IsCancellationRequested)
                return;

            BufferPool.Instance.PruneAll();
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();

            // now create subcube with myFloor*numFrames elements position
            // assuming the number of frames in a streamed image cube is huge (several thousand)
            // and only a few memory sets (<20) can be snarfed per calculation.
            // each set is - I have to build Xcans as I do readImages
            // this - all calcs that depend on reading the image file (the bigger problem)

            float[] avgSpecArray = new float[numSp];
            float[] pkSpecArray = new float[numSp];

            ushort[][] pixValues;
            pixValues = new ushort[_numFrames][];

            for (var i = 0; i < _numFrames; i++)
            {
                pixValues[i] = new ushort[myFloor];
            }

            if (_cts.IsCancellationRequested)
                return;

            // Per-chunk FFT results, indexed by pixel within the chunk and then by frequency bin.
            float[][] magData = new float[myFloor][];
            sbyte[][] phaseData = new sbyte[myFloor][];

            for (var i = 0; i < myFloor; i++)
            {
                magData[i] = new float[numSp];
                phaseData[i] = new sbyte[numSp];
                if (i % 10 == 0)
                {
                    Interlocked.Increment(ref processed);
                    UpdateCoreProgress(processed);
                }
            }

            // Full-image buffers for one frequency bin, which is how the basis file is laid out.
            float[] hldMag = new float[_numPixels];
            sbyte[] hldPh = new sbyte[_numPixels];

            // Descriptor length must match the hldInp length (_numFrames) that each FFT uses.
            MKLCreateDescriptor((int)_recProps.TotalNumImages);

            // Hann window applied to each pixel's time series before the FFT.
            float[] hannWin = new float[_numFrames];
            for (var f = 0; f < _numFrames; f++)
            {
                hannWin[f] = 0.5f - 0.5f * (float)Math.Cos(2.0 * Math.PI * f / _numFrames);
            }

            for (uint iCube = 0; iCube < numOfSubCubes; iCube++)
            {
                if (_cts.IsCancellationRequested)
                    return;

                // this should never happen, but should never under-estimate layer
                uint pixelsThisChunk = myFloor;

                // Only the last chunk can be shorter. E.g. 1000 pixels in chunks of 334 leaves
                // 1000 - 2*334 = 332.
                if ((iCube == numOfSubCubes - 1) && addMore)
                {
                    pixelsThisChunk = _numPixels - (iCube * myFloor);  // to total = _numPixels
                }

                uint srcIdx = iCube * myFloor;

                _imageFileAccess.SetMutextTimeout(10000);  // on parallel reads in video file, increase timeout

                Parallel.For(0, _numFrames, (idx, loopState) =>
                {
                    if (_cts.IsCancellationRequested)
                    {
                        loopState.Stop();
                        return;
                    }

                    ushort[] pixels = null;

                    // sometimes this gets null, probably under heavy load.  Just retry
                    int count = 0;

                    // Up to five retries, 10 ms apart, when the pooled read returns null. After
                    // the last try pixels may still be null, and Array.Copy would throw.
                    while (true)
                    {
                        _imageFileAccess.ReadImagePooled((uint)idx, _recProps, out _, out pixels, false, out _, true, false);

                        //  cast and only copy to extnt of pixels in layer
                        if ((pixels != null) || (count >= 5))
                            break;

                        count++;
                        Thread.Sleep(10);  // give time for other readers to finish
                    }

                    // Only this chunk's pixel range is kept from each frame, transposing to
                    // frame-by-pixel for the chunk.
                    Array.Copy(pixels, srcIdx, pixValues[idx], 0, pixelsThisChunk);
                    BufferPool.Instance.ReleaseBuffer(pixels);

                    Interlocked.Increment(ref processed);
                    UpdateCoreProgress(processed);
                });

                _imageFileAccess.RestoreMutexTimeout();

                if (_cts.IsCancellationRequested)
                    return;

                BufferPool.Instance.PruneAll();

                // process it
                for (uint pix = 0; pix < pixelsThisChunk; pix++)
                {
                    if (_cts.IsCancellationRequested)
                        return;

                    var pixIdx = (iCube * myFloor) + pix;

                    // Pixels skipped here leave magData from the previous chunk or zero. They
                    // still count toward progress so the total stays consistent.
                    if (_recProps.IsStereo && StereoHelperExt.IsPixelOutsideOverlapRegion(pixIdx, _recProps))
                    {
                        Interlocked.Increment(ref processed);
                        UpdateCoreProgress(processed);
                        continue;
                    }

                    if ((_regMask != null) && (_regMask[pixIdx] == 0))
                    {
                        Interlocked.Increment(ref processed);
                        UpdateCoreProgress(processed);
                        continue;
                    }

                    float[] hldInp = BufferPool.Instance.GetFltBuffer("rcp_inp", (int)_numFrames);
                    var meanValue = mean[pixIdx];

                    for (var f = 0; f < _numFrames; f++)
                    {
                        // The mean is removed first so the zero-frequency bin does not dominate
                        // the average and peak spectra.
                        hldInp[f] = (pixValues[f][pix] - meanValue) * hannWin[f];
                    }

                    //fft
                    ExecuteFFT(hldInp, enWindowType.Hann, magData[pix], phaseData[pix]);

                    // capture peak and average
                    //
                    // I could have a data race here with the avg, max array
                    Parallel.For(0, magData[pix].Length, (i, loopState) =>
                    {
                        avgSpecArray[i] += magData[pix][i];

                        if (magData[pix][i] > pkSpecArray[i])
                        {
                            pkSpecArray[i] = magData[pix][i];
                        }
                    });

                    BufferPool.Instance.ReleaseBuffer(hldInp);

                    Interlocked.Increment(ref processed);
                    UpdateCoreProgress(processed);
                }

                if (_cts.IsCancellationRequested)
                    return;

                if (_cts.IsCancellationRequested)
                    return;

                // Demultiplex the Cscans--- instead of coming Cscan, Cscan, Cscan
                // like they would read out of the cube by pixel, we have transformed the cube.
                // We want to re-arrange them so they are Cscan*/2, Cscan* + Cscan*/2 + 1
                // this puts the frequency data back into bin-order

                // beginning of each set has an entire disk read/write which is a lot of time.  Breaking the image down
                // into sets that approximately equal the LOH (intLimit pixels) mmeans the disk read/write time is minimal

                LorraRex.BufferPool.Instance.PruneAll();

                // Single chunk: the whole image is written bin by bin in one pass.
                if (numOfSubCubes == 1)
                {
                    for (var i = 0; i < numSp; i++)
                    {
                        if (_cts.IsCancellationRequested)
                            return;

                        var freq = i * deltaFreq;
                        // This loop runs over all pixels, relying on myFloor == _numPixels when
                        // there is one chunk.
                        for (var m = 0; m < _numPixels; m++)
                        {
                            hldMag[m] = magData[m][i];
                            hldPh[m] = phaseData[m][i];
                        }

                        _mba.AddPixFreq_Uncal(hldMag, hldPh, (uint)i, freq);
                        Interlocked.Increment(ref processed);
                        UpdateCoreProgress(processed);
                    }

                    _mba.UpdateAndCloseFiles(numSp);   // no temporary file to update

                }
                else if (iCube == 0)
                {
                    for (var i = 0; i < numSp; i++)
                    {
                        if (_cts.IsCancellationRequested)
                            return;

                        var freq = i * deltaFreq;
                        for (var m = 0; m < pixelsThisChunk; m++)
                        {
                            hldMag[m] = magData[m][i];
                            hldPh[m] = phaseData[m][i];
                        }

                        _mba.AddPixFreq_Uncal(hldMag, hldPh, (uint)i, freq);
                        Interlocked.Increment(ref processed);
                        UpdateCoreProgress(processed);
                    }

                    // The files are closed after the first chunk and reopened so later chunks can
                    // read back and update each bin.
                    _mba.UpdateAndCloseFiles(numSp);  // this opens a temporary file for updating on the next pass
                    _mba.OpenBasisFile(out _mbfh);

                }
                else
                {
                    var tIdx = new uint();
                    float readFreq = 0f;

                    for (var i = 0; i < numSp; i++)
                    {
                        if (_cts.IsCancellationRequested)
                            return;

                        // Later chunks read the whole bin row back, overwrite only their own pixel
                        // range, and write it back, so earlier chunks' data survives.
                        _mba.ReadPixFreq_Uncal((uint)i, hldMag, hldPh, out readFreq);

                        for (int m = 0; m < pixelsThisChunk; m++)
                        {
                            tIdx = iCube * myFloor + (uint)m;

                            hldMag[tIdx] = magData[m][i];
                            hldPh[tIdx] = phaseData[m][i];
                        }

                        _mba.UpdatePixFreq_Uncal((uint)i, hldMag, hldPh);
                        Interlocked.Increment(ref processed);
                        UpdateCoreProgress(processed);
                    }
                }
            }

            // finally
            // save off average intensity spectrum across the entire
            // image region as part of the tag data
            float denom = _numPixels;

            if (_regMask != null)
            {
                denom = _actRegPixels;
            }
            else if (_recProps.IsStereo)
            {
                // if there is no region on a stereo video, then we're going to assume there is a region that is equal
                // to the overlap region, so we need that pixel count.
                denom = _stereoOvlpNumPixels;
            }

            for (var i = 0; i < avgSpecArray.Length; i++)
            {
                avgSpecArray[i] /= denom;
            }

            // The header carries the spectra, start frequency 0 and bin width, and is serialized
            // before the final close.
            _mbfh.UpdateSpectra(avgSpecArray, pkSpecArray, 0.0f, deltaFreq);
            MotionBasisFileHeader_Uncal.Serialize(_mba.BasisFilename, _mbfh);
            _mba.UpdateAndCloseFiles(numSp);

            BufferPool.Instance.ReleaseUnused(false);
            BufferPool.Instance.PruneAll();

            // release resources
            mean = null; var = null;
            for (int i = 0; i < _numFrames; i++)
            {
                pixValues[i] = null;
            }
            pixValues = null;
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();

            CubeCalcsComplete?.Invoke(this);
        }

        /// <summary>
        /// Progress is reported in tenths of a percent (0..1000), not percent. Only increases are
        /// reported, so out-of-order calls from parallel workers never move the bar backwards.
        /// </summary>
        private void UpdateCoreProgress(double numComplete)
        {
            // allow for the known percentage that other steps consume, then update the rest
            int newPercent =
                (int)(1000.0 * numComplete / _totalCoreOperations);

            // The read and write of _percentCoreComplete are not atomic; two threads may report
            // the same value, but the guard still keeps reports non-decreasing per thread.
            if (newPercent <= _percentCoreComplete)
                return;

            _percentCoreComplete = newPercent;
            _progress?.Report(_percentCoreComplete);
        }

        /// <summary>
        /// Lock-free float accumulate: retries until no other thread changed target between the
        /// read and the swap. CompareExchange compares bit patterns, so a NaN in target would loop
        /// forever.
        /// </summary>
        private static void AtomicAdd(ref float target, float value)
        {
            float initial, computed;
            do
            {
                initial = target;
                computed = initial + value;
            }
            while (Interlocked.CompareExchange(ref target, computed, initial) != initial);
        }
    }
}
