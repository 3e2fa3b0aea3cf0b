/*
 * Resamples a recording in the frequency domain on a BackgroundWorker while this form shows a
 * progress bar modally. SpecificFreq or BandFilter stores its inputs in fields, creates the 12-bit
 * output file with the new frame count and frame rate, starts the worker and then blocks in
 * ShowDialog until the completion handler sets DialogResult. The worker reads every input frame
 * and sends each pixel's time series through Execute to get half-spectrum magnitude and phase. It
 * also takes each pixel's mean as a reference, then builds each output sample as that mean plus
 * cosines at the chosen frequencies, clamped to 0..4095. The frames are written with scaled
 * timestamps, the file is closed and the reference frame is written. Progress counts both
 * per-pixel passes, so the total is twice the pixel count.
 */
using ImageAccess;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using LorraRex.Convert;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RecordingViewer;

public class FabricateProcessing : Form

{
    BackgroundWorker _processThread;
    ImageFileAccess _imageFileAccess;
    RecordingProperties _recPropsIn;
    List<double> _freqsToInclude;
    /// <summary>
    /// Frame count of the output file. The reconstruction can evaluate the cosines at any number of
    /// instants, so this need not match the input frame count.
    /// </summary>
    int _newSamples;
    RecordingProperties _recPropsOut;
    ImageFileAccess _ifa_out;
    int _pixCount;
    /// <summary>
    /// Highest percentage reported so far. UpdateProgress only reports values above it, so the bar
    /// never moves backwards.
    /// </summary>
    int _percentComplete;
    /// <summary>
    /// Two per-pixel passes each add one to the shared counter, so this is set to twice the pixel
    /// count.
    /// </summary>
    int _totalNumOperations;

    /// <summary>
    /// In BandFilter, 1, 3 and 4 keep peaks inside bins _idxLow.._idxHigh and 2 keeps peaks outside
    /// them. Any other value keeps no frequencies, so every output pixel equals its mean.
    /// </summary>
    int _bandFilterType;
    /// <summary>
    /// Spectrum bin indices, not frequencies. Bin i stands for i * deltaFreq.
    /// </summary>
    int _idxLow;
    int _idxHigh;

    /// <summary>
    /// One instance is shared by every iteration of the parallel band-filter loop.
    /// </summary>
    PeakUtil _pkUtil;

    /// <summary>
    /// Called once per job with the input frame count before the per-pixel transforms. Execute
    /// passes buffers of that same length to the forward call.
    /// </summary>
    [DllImport("Calculations.dll", EntryPoint = "MKLCreateDescriptor", CallingConvention = CallingConvention.Cdecl)]
    public static extern int MKLCreateDescriptor(int count);

    [DllImport("Calculations.dll", EntryPoint = "MKLExecuteFFT_Forward", CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int MKLExecuteFFT_Forward(MKL_Complex8* input, MKL_Complex8* output);

    private Label label1;
    private System.ComponentModel.IContainer components = null;

    public FabricateProcessing()
    {
        InitializeComponent();
        // The next line builds PeakUtil with a null argument. Only its PeakList method is used
        // here.
        _pkUtil = new PeakUtil(null);
    }

    /// <summary>
    /// Precondition: every frequency must round to a bin below the spectrum length, which is half
    /// the input frame count. Example: 100 fps and 200 frames give 100 bins of 0.5 Hz, so 12.3 Hz
    /// maps to bin 25 and anything from 49.75 Hz up is out of range. The exception then reaches the
    /// completion handler through e.Error.
    /// </summary>
    public void SpecificFreq(ImageAccess.ImageFileAccess imageFileAccess, RecordingProperties recPropsIn, List<double> freqsToInclude, string newFile, int newSamples, double newFramerate)
    {
        // A new worker is created on each call and the three handlers are attached to it. These
        // handlers drive the progress bar and close the dialog.
        _processThread = new BackgroundWorker();
        _processThread.ProgressChanged += new ProgressChangedEventHandler(ProgressUpdate);
        _processThread.DoWork += new DoWorkEventHandler(ProcessImagesSpecific);
        _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processImages_RunWorkerCompleted);
        _processThread.WorkerSupportsCancellation = true;
        _processThread.WorkerReportsProgress = true;

        _imageFileAccess = imageFileAccess;
        _recPropsIn = recPropsIn;
        _freqsToInclude = freqsToInclude;
        _newSamples = newSamples;

        _ifa_out = new ImageFileAccess();
        // The output properties copy the input and then override the frame count and the two frame
        // rates. The file must be initialised before the worker starts adding images to it.
        _recPropsOut = new RecordingProperties(_recPropsIn, null);
        // The frames are added 12-bit packed, so the header says 12-bit whatever the source.
        _recPropsOut.ImageFormat = enImageFormat.TwelveBit;
        _recPropsOut.TotalNumImages = (UInt32)_newSamples;
        _recPropsOut.Framerate = newFramerate;
        _recPropsOut.ActualFramerate = newFramerate;
        _ifa_out.InitializeImageFile(newFile, _recPropsOut, false);

        _pixCount = (int)(_recPropsIn.Width * _recPropsIn.Height);
        _totalNumOperations = _pixCount * 2;

        // The bar and the percent field are reset before the worker starts, because the form can
        // be reused for another job.
        progressBarPreparing.Value = 0;
        _percentComplete = 0;
        _processThread.RunWorkerAsync();

        // Blocks the caller until processImages_RunWorkerCompleted sets DialogResult, which ends
        // the modal loop.
        this.ShowDialog();
    }

    private unsafe void ProcessImagesSpecific(object sender, DoWorkEventArgs e)
    {
        BackgroundWorker worker = sender as BackgroundWorker;

        ushort[][] inputValues = new ushort[_recPropsIn.TotalNumImages][];
        ushort[][] outputValues = new ushort[_recPropsOut.TotalNumImages][];
        float[][] specAmpArray = new float[_pixCount][];
        float[][] specPhaseArray = new float[_pixCount][];

        for (int i = 0; i < _recPropsOut.TotalNumImages; i++)
        {
            outputValues[i] = new ushort[_pixCount];
        }
        for (int i = 0; i < _pixCount; i++)
        {
            specAmpArray[i] = new float[_recPropsOut.TotalNumImages];
            specPhaseArray[i] = new float[_recPropsOut.TotalNumImages];
        }

        // The reader's mutex timeout is raised for the parallel reads below and restored as soon
        // as they finish.
        _imageFileAccess.SetMutextTimeout(10000);

        // Each iteration writes only its own slot of inputValues, so the reads need no locking.
        Parallel.For(0, _recPropsIn.TotalNumImages, (long idx, ParallelLoopState loopState) =>
            {
                DateTime timestamp;
                ushort[] imageWords;
                _imageFileAccess.ReadImage((uint)idx, _recPropsIn, out timestamp, out imageWords, false);
                inputValues[idx] = imageWords;
            });

        _imageFileAccess.RestoreMutexTimeout();

        int complete = 0;

        // Holds each pixel's rounded mean over all input frames. It is the baseline of every
        // output sample and is also written as the file's reference frame.
        ushort[] refArra = new ushort[_pixCount];
        MKLCreateDescriptor((int)_recPropsIn.TotalNumImages);


        int numImagesOut = (int)_recPropsOut.TotalNumImages;
        // Output frames per input frame. For example, 400 output frames from 200 input frames
        // gives 2. It is used only to spread out the timestamps.
        var ratoIn_Out = (float)numImagesOut / (float)_recPropsIn.TotalNumImages;

        // First pass. Each iteration gathers one pixel across all frames, transforms it and
        // averages it. It writes only index pixIdx of the shared arrays.
        Parallel.For(0, _pixCount, (int pixIdx, ParallelLoopState loopState) =>
            {
                ushort[] imageArray = new ushort[_recPropsIn.TotalNumImages];
                for (int o = 0; o < _recPropsIn.TotalNumImages; o++)
                {
                    imageArray[o] = inputValues[o][pixIdx];
                }
                float[] v1 = new float[imageArray.Length];
                Array.Copy(imageArray, v1, imageArray.Length);
                Execute(v1, QUAVIREX.Common.enWindowType.enHamming, out specAmpArray[pixIdx], out specPhaseArray[pixIdx]);
                float total = 0;
                for (int ib = 0; ib < imageArray.Length; ib++)
                {
                    total += imageArray[ib];
                }
                float rav = total / imageArray.Length;
                // Example: the samples 1000, 1001 and 1003 average 1001.33, which is stored as
                // 1001.
                refArra[pixIdx] = (ushort)Math.Round((double)rav);

                // The counter is shared by all iterations, so it is incremented atomically. The
                // value passed on is read afterwards and may already include other iterations.
                Interlocked.Increment(ref complete);

                //Update progress
                UpdateProgress(complete, worker);
            });


        // The spectrum spans 0 to half the frame rate across N/2 bins. Example: 100 fps and 200
        // frames give 50 / 100 = 0.5 Hz per bin.
        var deltaFreq = ((float)_recPropsIn.Framerate / 2) / specAmpArray[0].Length;

        Parallel.For(0, _pixCount, (int pixIdx, ParallelLoopState loopState) =>
            {
                // Each iteration gets its own copy of the frequency list.
                List<double> freqsToInclude = new List<double>();
                freqsToInclude.AddRange(_freqsToInclude);
                for (int oImage = 0; oImage < numImagesOut; oImage++)
                {
                    // Time of this output frame at the output frame rate. Example: frame 30 at 60
                    // fps is 0.5 s.
                    var timeScal = (float)oImage / (float)_recPropsOut.Framerate;
                    var rav = (float)refArra[pixIdx];
                    foreach (double fpri in freqsToInclude)
                    {
                        int fIdx = (int)Math.Round(fpri / deltaFreq);
                        // Adds that bin's amplitude as a cosine at the exact requested frequency.
                        // The phase is converted back from the degrees that Execute returns.
                        rav += specAmpArray[pixIdx][fIdx] * (float)Math.Cos(2 * Math.PI * fpri * timeScal + specPhaseArray[pixIdx][fIdx] * Math.PI / 180);
                    }

                    ushort pixelValV;
                    // The output is stored 12-bit packed, so values are clamped to 0..4095.
                    // Example: -3.2 becomes 0 and 5000.4 becomes 4095.
                    if (rav < 0)
                    {
                        pixelValV = 0;
                    }
                    else
                    {
                        pixelValV = (ushort)Math.Round(rav);
                        if (pixelValV > 4095)
                        {
                            pixelValV = 4095;
                        }
                    }
                    outputValues[oImage][pixIdx] = pixelValV;
                }

                Interlocked.Increment(ref complete);

                //Update progress
                UpdateProgress(complete, worker);
            });

        DateTime startTime;
        ushort[] refImageWords;
        // Only the timestamp of input frame 0 is used, as the start time of the output.
        _imageFileAccess.ReadImage(0, _recPropsIn, out startTime, out refImageWords, false);
        for (uint imgIdx = 0; imgIdx < numImagesOut; ++imgIdx)
        {
            // Seconds since the start are the output index divided by the input frame rate and by
            // the ratio. Example: at 100 fps and ratio 2, frame 10 is 0.05 s, which is 500000
            // ticks of 100 ns.
            var scaledFramrate = (float)imgIdx / (float)_recPropsIn.Framerate / ratoIn_Out;
            DateTime dt = new DateTime(startTime.Ticks + (long)(10000000f * scaledFramrate));
            // Converts the 16-bit words to 12-bit packed bytes using the input width and height,
            // which the output shares.
            QUAVIREX_Image im = new QUAVIREX_Image(ConvertImageData.ConvertWordsSixteenToBytesTwelve(_recPropsIn.Width, _recPropsIn.Height, outputValues[imgIdx]), imgIdx, dt);
            _ifa_out.AddImage(im, false);
        }

        // The file is closed with the output frame count before the reference frame is written.
        // The reference frame covers frames 0 to the last output frame.
        _ifa_out.UpdateAndCloseImageFile((uint)numImagesOut);
        _ifa_out.WriteReferenceFrame(refArra, (UInt32)(refArra.Length), 0, _recPropsOut.TotalNumImages - 1, true);
    }

    /// <summary>
    /// Same flow as SpecificFreq, but the frequencies are chosen per pixel from spectral peaks, as
    /// set by the filter type and the inclusive bin range.
    /// </summary>
    public void BandFilter(ImageAccess.ImageFileAccess imageFileAccess, RecordingProperties recPropsIn, int bandFilterType, int idxLow, int idxHigh, string newFile, int newSamples, double newFramerate)
    {
        _processThread = new BackgroundWorker();
        _processThread.ProgressChanged += new ProgressChangedEventHandler(ProgressUpdate);
        _processThread.DoWork += new DoWorkEventHandler(ProcessImagesBandFilter);
        _processThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processImages_RunWorkerCompleted);
        _processThread.WorkerSupportsCancellation = true;
        _processThread.WorkerReportsProgress = true;

        _imageFileAccess = imageFileAccess;
        _recPropsIn = recPropsIn;
        _newSamples = newSamples;

        _bandFilterType = bandFilterType;
        _idxLow = idxLow;
        _idxHigh = idxHigh;

        _ifa_out = new ImageFileAccess();
        _recPropsOut = new RecordingProperties(_recPropsIn, null);
        // The frames are added 12-bit packed, so the header says 12-bit whatever the source.
        _recPropsOut.ImageFormat = enImageFormat.TwelveBit;
        _recPropsOut.TotalNumImages = (UInt32)_newSamples;
        _recPropsOut.Framerate = newFramerate;
        _recPropsOut.ActualFramerate = newFramerate;
        _ifa_out.InitializeImageFile(newFile, _recPropsOut, false);

        _pixCount = _recPropsIn.Width * _recPropsIn.Height;
        _totalNumOperations = _pixCount * 2;

        progressBarPreparing.Value = 0;
        _percentComplete = 0;
        _processThread.RunWorkerAsync();

        this.ShowDialog();
    }

    /// <summary>
    /// Identical to ProcessImagesSpecific except in the second pass, where each pixel builds its
    /// own frequency list from peaks.
    /// </summary>
    private unsafe void ProcessImagesBandFilter(object sender, DoWorkEventArgs e)
    {
        BackgroundWorker worker = sender as BackgroundWorker;

        ushort[][] inputValues = new ushort[_recPropsIn.TotalNumImages][];
        ushort[][] outputValues = new ushort[_recPropsOut.TotalNumImages][];
        float[][] specAmpArray = new float[_pixCount][];
        float[][] specPhaseArray = new float[_pixCount][];

        for (int i = 0; i < _recPropsOut.TotalNumImages; i++)
        {
            outputValues[i] = new ushort[_pixCount];
        }
        for (int i = 0; i < _pixCount; i++)
        {
            specAmpArray[i] = new float[_recPropsOut.TotalNumImages];
            specPhaseArray[i] = new float[_recPropsOut.TotalNumImages];
        }

        _imageFileAccess.SetMutextTimeout(10000);

        Parallel.For(0, _recPropsIn.TotalNumImages, (long idx, ParallelLoopState loopState) =>
            {
                DateTime timestamp;
                ushort[] imageWords;
                _imageFileAccess.ReadImage((uint)idx, _recPropsIn, out timestamp, out imageWords, false);
                inputValues[idx] = imageWords;
            });

        _imageFileAccess.RestoreMutexTimeout();

        int complete = 0;

        ushort[] refArra = new ushort[_pixCount];
        MKLCreateDescriptor((int)_recPropsIn.TotalNumImages);


        int numImagesOut = (int)_recPropsOut.TotalNumImages;
        var ratoIn_Out = (float)numImagesOut / (float)_recPropsIn.TotalNumImages;

        Parallel.For(0, _pixCount, (int pixIdx, ParallelLoopState loopState) =>
            {
                ushort[] imageArray = new ushort[_recPropsIn.TotalNumImages];
                for (int o = 0; o < _recPropsIn.TotalNumImages; o++)
                {
                    imageArray[o] = inputValues[o][pixIdx];
                }
                float[] v1 = new float[imageArray.Length];
                Array.Copy(imageArray, v1, imageArray.Length);
                Execute(v1, QUAVIREX.Common.enWindowType.enHamming, out specAmpArray[pixIdx], out specPhaseArray[pixIdx]);
                float total = 0;
                for (int ib = 0; ib < imageArray.Length; ib++)
                {
                    total += imageArray[ib];
                }
                float rav = total / imageArray.Length;
                refArra[pixIdx] = (ushort)Math.Round((double)rav);

                Interlocked.Increment(ref complete);

                //Update progress
                UpdateProgress(complete, worker);
            });


        var deltaFreq = ((float)_recPropsIn.Framerate / 2) / specAmpArray[0].Length;

        Parallel.For(0, _pixCount, (int pixIdx, ParallelLoopState loopState) =>
            {
                // Starts empty. If no filter branch matches, it stays empty and the pixel's output
                // equals its mean.
                List<double> freqsToInclude = new List<double>();
                // apply filter
                if (_bandFilterType == 1 || _bandFilterType == 3 || _bandFilterType == 4)
                {
                    // The band includes both ends. Example: bins 10..20 give 11 values. The offset
                    // _idxLow * deltaFreq is passed so that Coordinate values can later be divided
                    // by deltaFreq to get back a bin index.
                    float[] pixBand = new float[_idxHigh - _idxLow + 1];
                    Array.Copy(specAmpArray[pixIdx], _idxLow, pixBand, 0, pixBand.Length);
                    Peak[] peakArray = _pkUtil.PeakList(20, pixBand, deltaFreq, _idxLow * deltaFreq);
                    if (peakArray != null)
                    {
                        float maxPeak = 0;
                        for (int k = 0; k < peakArray.Length; k++)
                        {
                            if (peakArray[k].Amplitude > maxPeak)
                            {
                                maxPeak = peakArray[k].Amplitude;
                            }
                        }
                        // Peaks must exceed 5% of the strongest peak in the band. Example: with a
                        // strongest peak of 200, a peak of 10 is dropped and one of 10.5 is kept.
                        var minThreshold = maxPeak * 0.05f;
                        for (int k = 0; k < peakArray.Length; k++)
                        {
                            if (peakArray[k].Amplitude > minThreshold)
                            {
                                freqsToInclude.Add(peakArray[k].Coordinate);
                            }
                        }
                    }
                }
                else if (_bandFilterType == 2)
                {
                    int start;

                    // The low side runs from bin 2 to _idxLow inclusive, leaving out bins 0 and 1.
                    // Math.Max turns a negative length into 0 when _idxLow is below 1.
                    start = 2;
                    float[] pixBand1 = new float[Math.Max(0, _idxLow - start + 1)];
                    Array.Copy(specAmpArray[pixIdx], start, pixBand1, 0, pixBand1.Length);
                    Peak[] peakArray1 = _pkUtil.PeakList(20, pixBand1, deltaFreq, start * deltaFreq);

                    start = _idxHigh;
                    // The high side runs from _idxHigh to the last bin inclusive. Example: 100
                    // bins and _idxHigh 80 give bins 80..99. Bins _idxLow and _idxHigh fall in
                    // these ranges as well as in the pass band.
                    float[] pixBand2 = new float[specAmpArray[pixIdx].Length - 1 - start + 1];
                    Array.Copy(specAmpArray[pixIdx], start, pixBand2, 0, pixBand2.Length);
                    Peak[] peakArray2 = _pkUtil.PeakList(20, pixBand2, deltaFreq, start * deltaFreq);

                    // One maximum is taken over both sides, so the 5% threshold is relative to the
                    // strongest peak anywhere outside the band.
                    float maxPeak = 0;
                    if (peakArray1 != null)
                    {
                        for (int k = 0; k < peakArray1.Length; k++)
                        {
                            if (peakArray1[k].Amplitude > maxPeak)
                            {
                                maxPeak = peakArray1[k].Amplitude;
                            }
                        }
                    }
                    if (peakArray2 != null)
                    {
                        for (int k = 0; k < peakArray2.Length; k++)
                        {
                            if (peakArray2[k].Amplitude > maxPeak)
                            {
                                maxPeak = peakArray2[k].Amplitude;
                            }
                        }
                    }
                    var minThreshold = maxPeak * 0.05f;
                    if (peakArray1 != null)
                    {
                        for (int k = 0; k < peakArray1.Length; k++)
                        {
                            if (peakArray1[k].Amplitude > minThreshold)
                            {
                                freqsToInclude.Add(peakArray1[k].Coordinate);
                            }
                        }
                    }
                    if (peakArray2 != null)
                    {
                        for (int k = 0; k < peakArray2.Length; k++)
                        {
                            if (peakArray2[k].Amplitude > minThreshold)
                            {
                                freqsToInclude.Add(peakArray2[k].Coordinate);
                            }
                        }
                    }
                }

                for (int oImage = 0; oImage < numImagesOut; oImage++)
                {
                    var timeScal = (float)oImage / (float)_recPropsOut.Framerate;
                    var rav = (float)refArra[pixIdx];
                    foreach (double freq in freqsToInclude)
                    {
                        // Peak coordinates are rounded to the nearest bin to look up amplitude and
                        // phase. The cosine itself uses the unrounded frequency.
                        int fIdx = (int)Math.Round(freq / deltaFreq);
                        rav += specAmpArray[pixIdx][fIdx] * (float)Math.Cos(2 * Math.PI * freq * timeScal + specPhaseArray[pixIdx][fIdx] * Math.PI / 180);
                    }

                    ushort pixelValV;
                    if (rav < 0)
                    {
                        pixelValV = 0;
                    }
                    else
                    {
                        pixelValV = (ushort)Math.Round(rav);
                        if (pixelValV > 4095)
                        {
                            pixelValV = 4095;
                        }
                    }
                    outputValues[oImage][pixIdx] = pixelValV;
                }

                Interlocked.Increment(ref complete);

                //Update progress
                UpdateProgress(complete, worker);
            });

        DateTime startTime;
        ushort[] refImageWords;
        _imageFileAccess.ReadImage(0, _recPropsIn, out startTime, out refImageWords, false);
        for (uint imgIdx = 0; imgIdx < numImagesOut; ++imgIdx)
        {
            var scaledFramrate = (float)imgIdx / (float)_recPropsIn.Framerate / ratoIn_Out;
            DateTime dt = new DateTime(startTime.Ticks + (long)(10000000f * scaledFramrate));
            QUAVIREX_Image im = new QUAVIREX_Image(ConvertImageData.ConvertWordsSixteenToBytesTwelve(_recPropsIn.Width, _recPropsIn.Height, outputValues[imgIdx]), imgIdx, dt);
            _ifa_out.AddImage(im, false);
        }

        _ifa_out.UpdateAndCloseImageFile((uint)numImagesOut);
        _ifa_out.WriteReferenceFrame(refArra, (UInt32)(refArra.Length), 0, _recPropsOut.TotalNumImages - 1, true);
    }

    /// <summary>
    /// Update the progress bar with current value
    /// </summary>
    void UpdateProgress(double numComplete, BackgroundWorker worker)
    {
        // Example: with 1000 pixels the total is 2000, and 1500 completed steps give 75%. The
        // check below also stops any report above 100.
        var tempPercent = (int)((numComplete / _totalNumOperations) * 100);
        if (tempPercent > _percentComplete)
        {
            _percentComplete = tempPercent;
            if (_percentComplete <= 100)
            {
                worker.ReportProgress(_percentComplete);
            }
        }
    }

    // Progress update
    private void ProgressUpdate(object sender, ProgressChangedEventArgs e)
    {
        // ProgressChanged is raised through the worker's synchronization context, which lets the
        // handler set the bar.
        progressBarPreparing.Value = e.ProgressPercentage;
    }

    private void processImages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // Setting DialogResult ends ShowDialog in both branches. This branch also shows the
        // exception message.
        if (e.Error != null)
        {
            this.DialogResult = DialogResult.Cancel;
            MessageBox.Show(e.Error.Message, "Error in FilterRecording.processImages_RunWorkerCompleted");
        }
        else
        {
            if (e.Cancelled)
            {
                this.DialogResult = DialogResult.Cancel;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
            this.Hide();
        }
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
        _processThread.CancelAsync();
    }

    /// <summary>
    /// Copies real samples into a complex buffer whose imaginary parts are zero and runs the native
    /// forward FFT. It returns only the first N/2 bins, for example 100 bins for 200 or 201
    /// samples, as magnitude and phase in degrees. The windowType argument is not read.
    /// </summary>
    public unsafe void Execute(float[] original, QUAVIREX.Common.enWindowType windowType, out float[] mag, out float[] phase)
    {
        // input expected to be NON Zero Padded Buffer
        MKL_Complex8[] input = new MKL_Complex8[original.Length];

        // initialize data buffers
        for (int i = 0; i < original.Length; i++)
        {
            input[i].real = original[i];
        }
        MKL_Complex8[] output = new MKL_Complex8[original.Length];

        // perform FFT
        fixed (MKL_Complex8* inPtr = input)
        {
            fixed (MKL_Complex8* outPtr = output)
            {
                // Both arrays stay pinned only for the duration of this call.
                MKLExecuteFFT_Forward(inPtr, outPtr);
            }
        }

        float inputScaleFactor = 1;

        mag = new float[original.Length / 2];
        phase = new float[original.Length / 2];
        for (int i = 0; i < mag.Length; i++)
        {
            // The magnitude is doubled to fold in the mirrored half of a real signal's spectrum.
            // inputScaleFactor is 1.
            mag[i] = (float)Math.Sqrt(output[i].real * output[i].real + output[i].imag * output[i].imag) * 2 * inputScaleFactor;
            // Atan2 gives radians, which are stored as degrees. The reconstruction loops multiply
            // by π/180 to convert them back.
            phase[i] = (float)(Math.Atan2(output[i].imag, output[i].real) * 180 / Math.PI);
        }
    }

    /// <summary>
    /// Disposes the designer container when disposing, then lets the base form release its own
    /// resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private ProgressBar progressBarPreparing;
    private Button buttonCancel;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        label1 = new Label();
        progressBarPreparing = new ProgressBar();
        buttonCancel = new Button();
        SuspendLayout();
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new System.Drawing.Point(89, 32);
        label1.Name = "label1";
        label1.Size = new System.Drawing.Size(136, 13);
        label1.TabIndex = 0;
        label1.Text = "Processing Filter Request...";
        // 
        // progressBarPreparing
        // 
        progressBarPreparing.Location = new System.Drawing.Point(67, 65);
        progressBarPreparing.Name = "progressBarPreparing";
        progressBarPreparing.Size = new System.Drawing.Size(181, 23);
        progressBarPreparing.TabIndex = 1;
        // 
        // buttonCancel
        // 
        buttonCancel.Location = new System.Drawing.Point(120, 110);
        buttonCancel.Name = "buttonCancel";
        buttonCancel.Size = new System.Drawing.Size(75, 23);
        buttonCancel.TabIndex = 2;
        buttonCancel.Text = "Cancel";
        buttonCancel.UseVisualStyleBackColor = false;
        buttonCancel.Click += new EventHandler(buttonCancel_Click);
        // 
        // ProcessFilterRequest
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.None;
        BackColor = System.Drawing.SystemColors.ControlLightLight;
        ClientSize = new System.Drawing.Size(314, 145);
        Controls.Add(buttonCancel);
        Controls.Add(progressBarPreparing);
        Controls.Add(label1);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ProcessFilterRequest";
        StartPosition = FormStartPosition.CenterParent;
        Text = "Processing Filter Request";
        ResumeLayout(false);
        PerformLayout();

    }
    #endregion
}
