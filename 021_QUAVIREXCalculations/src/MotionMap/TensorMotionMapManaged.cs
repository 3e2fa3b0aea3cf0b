using Emgu.CV;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace QUAVIREX.Calculations.MotionMap
{
    /// <summary>
    /// Managed wrapper for the 'TensorMotionMap' native class.
    /// </summary>
    public class TensorMotionMapManaged
    {
        #region DLL Interface

        /// <summary>
        /// Constructor for the native class.
        /// </summary>
        /// <param name="blocks">
        /// A guess as to how many passes over the dataset are needed to complete the analysis. (For performance and memory usage tuning.)
        /// </param>
        /// <param name="frameCount">
        /// The total number of video frames to be given to the analysis.
        /// </param>
        /// <param name="width">
        /// Width in pixels of frames to be analyzed.
        /// </param>
        /// <param name="height">
        /// Height in pixels of frames to be analyzed.
        /// </param>
        /// <param name="sampleRateHz">
        /// Frame rate of camera in hertz.
        /// </param>
        /// <param name="gamma">
        /// Applies a gamma correction to the incoming frames causing frequency response to essentially improve across all frequencies.
        /// </param>
        /// <param name="specStartBin">
        /// The lowest frequency bin to include for analysis. Typically means the lowest few bins are ignored.
        /// </param>
        /// <returns>
        /// Returns a reference to the native class instance.
        /// </returns>
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr tensorMmConstructor(uint specStartBin, uint frameCount, uint width, uint height, float sampleRateHz, float gamma, uint blocks, uint downLevels, float minEigenValue, float maxEigenRatio, float spatialSigma, float distanceMeters, float focalMilliMeters, float pixelSizeMicroMeters, uint spatialMedianLen);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr legacyMmConstructor(uint specStartBin, uint frameCount, uint width, uint height, float sampleRateHz, float gamma, uint blocks);

        /// <summary>
        /// Destructor for the native class.
        /// </summary>
        /// <param name="pObj">
        /// The reference to the native class instance.
        /// </param>
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void tensorMmDestructor(IntPtr pObj);

        /// <summary>
        /// Preloads PyTorch components. Saves users having to wait during a later analysis.
        /// </summary>
        /// <param name="dummyArray">
        /// An unused array, but it has to pass in an array for the method to work.
        /// </param>
        /// <param name="len">
        /// Length of the dummy array.
        /// </param>
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe void torchPreload(byte* dummyArray, uint len);

        /// <summary>
        /// Loads a frame from memory.
        /// </summary>
        /// <param name="pObj">
        /// The reference to the native class instance.
        /// </param>
        /// <param name="frameIdx">
        /// The index of the frame being loaded.
        /// </param>
        /// <param name="frame">
        /// An array of 16-bit grayscale pixels representing the frame in left to right, top to bottom order.
        /// </param>
        /// <returns>
        /// Returns 0 on success.
        /// </returns>
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int tensorMmLoadFrame(IntPtr pObj, uint frameIdx, UInt16* frame);

        /// <summary>
        /// Changes the analysis gamma setting.
        /// </summary>
        /// <param name="pObj">
        /// The reference to the native class instance.
        /// </param>
        /// <param name="gamma">
        /// The gamma setting to be applied.
        /// </param>
        /// <returns>
        /// Returns 0 on success.
        /// </returns>
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int tensorMmSetGamma(IntPtr pObj, float gamma);

        /// <summary>
        /// Gets the estimated minimum number of passes through the analysis needed to complete the tensor analysis work.
        /// </summary>
        /// <param name="pObj">
        /// The reference to the native class instance.
        /// </param>
        /// <returns>
        /// The estimated number of passes.
        /// </returns>
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint tensorMmGetPasses(IntPtr pObj);

        /// <summary>
        /// Deletes all currently loaded frames from the native class. This allows for a new video to be loaded and reanalyzed without creating a new instance of the native class.
        /// </summary>
        /// <param name="pObj">
        /// The reference to the native class instance.
        /// </param>
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void tensorMmClearFrames(IntPtr pObj);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int tensorMmSetDistanceImage(IntPtr pObj, IntPtr frameMat);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int tensorMmSetCalculationMask(IntPtr pObj, IntPtr frameMat);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern float tensorMmPixelMeasurement(IntPtr pObj, uint binIdx, uint measType, uint direction, float pixelFrac, IntPtr inclusionMat);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern float tensorMmCompositeMeasurement(IntPtr pObj, uint type, uint measType, uint direction, float pixelFrac, IntPtr inclusionMat, int startBin, int endBin);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern float tensorMmCompositeStatistic(IntPtr pObj, uint type, uint statType, float stateParam, uint measType, uint direction, IntPtr inclusionMat, int startBin, int endBin, uint preFilter, uint preFilterKernel);
        
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int tensorMmCompositeMeasurements(IntPtr pObj, float* measurements, uint count, uint type, uint measType, uint direction, IntPtr inclusionMat, int startBin, int endBin, uint preFilter, uint preFilterKernel);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int tensorMmMaxMeasurements(IntPtr pObj);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int TensorMotionMapProgressCallbackDelegate(int value);
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int tensorMmCalculateMotionMap(IntPtr pObj, TensorMotionMapProgressCallbackDelegate callback, byte calcFlow);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int tensorMmSlice(IntPtr pObj, uint binIdx, byte* frame, uint count, uint measType, uint direction, uint gaussKernel, float gaussSigma, float lowerBound, float upperBound, float transparency, byte fillBelow, byte fillAbove, IntPtr inclusionMat);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int tensorMmCompositeSlice(IntPtr pObj, uint type, byte* frame, uint count, uint measType, uint direction, uint gaussKernel, float gaussSigma, float lowerBound, float upperBound, float transparency, byte fillBelow, byte fillAbove, IntPtr inclusionMat, int startBin, int endBin);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int tensorMmSetColorMap(IntPtr pObj, IntPtr frameMat);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int tensorPmSlice(IntPtr pObj, uint binIdx, byte* frame, uint count, uint measType, uint direction, uint gaussKernel, float gaussSigma, float lowerBound, float upperBound, float transparency, byte fillBelow, byte fillAbove, IntPtr inclusionMat);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int tensorPmSetColorMap(IntPtr pObj, IntPtr frameMat);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int tensorMmMaxSpectrum(IntPtr pObj, uint measType, uint direction, float* spectrum, uint bins, IntPtr inclusionMat);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int tensorMmAvgSpectrum(IntPtr pObj, uint measType, uint direction, float* spectrum, uint bins, IntPtr inclusionMat);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int tensorMmStdDevSpectrum(IntPtr pObj, uint measType, uint direction, float* spectrum, uint bins, IntPtr inclusionMat);
        
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int tensorMmSave(IntPtr pObj, [MarshalAs(UnmanagedType.LPWStr)] string filename);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int tensorMmLoad(IntPtr pObj, [MarshalAs(UnmanagedType.LPWStr)] string filename);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int tensorMfSave(IntPtr pObj, [MarshalAs(UnmanagedType.LPWStr)] string filename);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int tensorMfLoad(IntPtr pObj, [MarshalAs(UnmanagedType.LPWStr)] string filename);

        #endregion
        #region Enums

        public enum CompositeMapType
        {
            StdDev,
            Peak,
            Average,
            Overall,
            WaveformPeak,
            // names that callers use: an alias shares its member's value, the others have their own
            CompositeOverall = Overall,
            Gmax = 5,
            Map = Peak,
            Maximum = 7,
            StandardDev = StdDev,
        }

        public enum CompositeStatisticType
        {
            AbsoluteMax,
            StdDevAboveMean,
            Median,
            InterQuartileRange,
            // names that callers use: an alias shares its member's value, the others have their own
            StandardDeviationAboveMean = StdDevAboveMean,
        }

        public enum MapDataPreFilter
        {
            None,
            Average,
            Gaussian,
            Median,
            // names that callers use: an alias shares its member's value, the others have their own
            PreFilterGaussian = Gaussian,
            PreFilterMedian = Median,
            PreFilterNone = None,
        }

        #endregion

        /// <summary>
        /// Preloads pytorch functionality while a user waits for software to load. This will preempt them waiting when analysis begins later on.
        /// </summary>
        public static unsafe void PreLoad()
        {
            byte[] dummy = new byte[100];
            fixed (byte* d = dummy) torchPreload(d, 100);
        }

        private IntPtr _unmanagedInstance;

        private int _frameCount;

        /// <summary>
        /// Width of analyzed frames.
        /// </summary>
        public readonly int Width;

        /// <summary>
        /// Height of analyzed frames.
        /// </summary>
        public readonly int Height;

        /// <summary>
        /// Bytes per mebibyte (1 &lt;&lt; 20 = 1048576).
        /// </summary>
        private readonly long _bPerMb = 1L << 20;

        private float _sampleRateHz;

        /// <summary>
        /// Rainbow palette of 21 colour stops, running from mostly blue at row 0 to red at row 20.
        /// FractToColor interpolates linearly between adjacent rows. Column 0 is treated as red and
        /// column 2 as blue when these are turned into Bgr values.
        /// </summary>
        private float[,] _rainbowColorMap =
        {
            {0, 4, 254},
            {0, 42, 238},
            {0, 80, 220},
            {0, 118, 204},
            {0, 146, 196},
            {0, 170, 192},
            {0, 194, 188},
            {0, 210, 138},
            {0, 222, 76},
            {0, 236, 14},
            {59, 242, 0},
            {135, 246, 0},
            {212, 252, 0},
            {248, 236, 2},
            {250, 202, 8},
            {252, 167, 12},
            {254, 132, 16},
            {254, 90, 6},
            {254, 50, 0},
            {246, 26, 0},
            {240, 1, 0},
        };


        /// <summary>
        /// Constructor for legacy usage, without benefit of tensor algorithm.
        /// </summary>
        public TensorMotionMapManaged(int desiredPasses,
            int frameCount,
            int width,
            int height,
            float sampleRateHz,
            float gamma = 2.0f,
            int spectStartBin = 2)
        {
            _frameCount = frameCount;
            Width = width;
            Height = height;
            _sampleRateHz = sampleRateHz;

            // The legacy constructor passes desiredPasses to the native code exactly as given,
            // with no estimate from available memory. A value of 0 reaches the native code as 0.
            _unmanagedInstance = legacyMmConstructor((uint)spectStartBin, (uint)frameCount, (uint)width, (uint)height, sampleRateHz, gamma, (uint)desiredPasses);

            // Both default palettes go through the native setters, so they apply only if the
            // native instance was created (the pointer is non-zero).
            SetDefaultMotionColorMap();
            SetDefaultPhaseColorMap();
        }

        /// <summary>
        /// Constructor for usage with the tensor algorithm.
        /// </summary>
        public TensorMotionMapManaged(int desiredPasses,
            int frameCount,
            int width,
            int height,
            float sampleRateHz,
            float distanceMeters,
            float focalMilliMeters,
            float pixelMicroMeters,
            float gamma = 2.0f,
            int downLevels = 5,
            float minEigenValue = 0.0005f,
            float maxEigenRatio = 25.0f,
            float spatialSigma = 0f,
            int spatialMedianLen = 3,
            int specStartBin = 2)
        {
            _frameCount = frameCount;
            Width = width;
            Height = height;
            _sampleRateHz = sampleRateHz;

            // The counter reports available physical memory in megabytes. Scaling by 1024 * 1024
            // turns it into bytes, so it can be compared with calcMemory.
            var availableMemoryCounter = new PerformanceCounter("Memory", "Available MBytes");
            float availableMemory = availableMemoryCounter.NextValue() * 1024 * 1024;
            float totalPixels = width * height;

            // The tensor stage runs on an image shrunk by a factor of 2^(downLevels - 1). The
            // integer division truncates. For example, width 1920 with downLevels 5 gives a
            // divisor of 16 and a calculation width of 120. downLevels must be at least 1; a value
            // of 0 gives a divisor of (int)0.5 = 0.
            float calculationWidth = width / (int)Math.Pow(2, downLevels - 1);
            float calculationHeight = height / (int)Math.Pow(2, downLevels - 1);
            float scaledPixels = calculationWidth * calculationHeight;

            // When no pass count is given, increase the passes until the estimated memory demand fits in available memory.
            int passes = 0;
            // Only the raw-frame term (8 bytes per pixel per frame) is divided by passes. All
            // other terms are fixed, so if they alone exceed available memory, more passes cannot
            // help. The loop gives up at 100 passes.
            if (desiredPasses == 0)
            {
                float calcMemory;
                do
                {
                    ++passes;
                    calcMemory = 0;
                    // Example: 640x480 pixels, 1000 frames, one pass. This term alone is 8 *
                    // 307200 * 1000, about 2.46 GB. The 1.15 factor at the end adds a 15% margin
                    // to the whole estimate.
                    calcMemory = (8 * totalPixels * frameCount) / passes;
                    calcMemory += 4 * totalPixels;
                    // This term and the later frameCount terms assume frameCount >= 1. With
                    // frameCount 0, (frameCount - 1) becomes negative.
                    calcMemory += 16 * scaledPixels * 2 * (frameCount - 1);
                    calcMemory += 4 * scaledPixels * 2;
                    calcMemory += 4 * totalPixels;
                    calcMemory += 12 * totalPixels;
                    calcMemory += 8 * scaledPixels * 2 * frameCount;
                    calcMemory += 8 * scaledPixels * frameCount;
                    calcMemory *= 1.15f;

                    if (passes >= 100)
                        break;
                } while (calcMemory > availableMemory);
            }
            else
            {
                passes = desiredPasses;
            }

            _unmanagedInstance = tensorMmConstructor((uint)specStartBin, (uint)frameCount, (uint)width, (uint)height, sampleRateHz, gamma, (uint)passes, (uint)downLevels,
                    minEigenValue, maxEigenRatio, spatialSigma, distanceMeters, focalMilliMeters, pixelMicroMeters, (uint)spatialMedianLen);

            SetDefaultMotionColorMap();
            SetDefaultPhaseColorMap();
        }

        /// <summary>
        /// Loads a 16-bit grayscale frame for analysis.
        /// </summary>
        /// <param name="frameIdx">
        /// The index of the frame being loaded.
        /// </param>
        /// <param name="frame">
        /// Array of 16-bit pixel values, in row-major (left to right, top to bottom) order.
        /// </param>
        public unsafe bool LoadFrame(uint frameIdx, UInt16[] frame)
        {
            bool result = false;
            // The frame must contain exactly Width * Height pixels and the native instance must
            // exist; otherwise false is returned without calling the native code. A null array
            // fails on the Length check, and that check happens after fixed has already accepted
            // it.
            fixed (UInt16* f = frame) result = _unmanagedInstance != IntPtr.Zero && frame.Length == Width * Height ? tensorMmLoadFrame(_unmanagedInstance, frameIdx, f) == 0 : false;
            return result; /* This is convoluted because fixed() cannot be used in combination with conditional operators. */
        }

        /// <summary>
        /// Set the frame gamma value to apply to analysis of incoming frame data prior to calculating maps.
        /// </summary>
        /// <returns>True on success.</returns>
        public bool SetGamma(float gamma)
        {
            // This pattern repeats in every member: when the native instance has been disposed or
            // was never created, the call returns false, 0 or -1 instead of calling into the DLL.
            return (_unmanagedInstance != IntPtr.Zero) ? (tensorMmSetGamma(_unmanagedInstance, gamma) == 0) : false;
        }

        /// <summary>
        /// Save a current motion map to disk.
        /// </summary>
        /// <param name="filename">The path to the destination file.</param>
        /// <returns>True if file was successfully saved</returns>
        public bool SaveMap(string filename)
        {
            return (_unmanagedInstance != IntPtr.Zero) ? (tensorMmSave(_unmanagedInstance, filename) == 0) : false;
        }

        /// <summary>
        /// Load a map previously saved to disk with SaveMap.
        /// </summary>
        /// <param name="filename">The path to the file in disk.</param>
        public bool LoadMap(string filename)
        {
            return (_unmanagedInstance != IntPtr.Zero) ? (tensorMmLoad(_unmanagedInstance, filename) == 0) : false;
        }

        /// <summary>
        /// Save unwrapped flow maps to disk.
        /// </summary>
        /// <param name="filename">The path to the destination file.</param>
        /// <returns>True if file was successfully saved</returns>
        public bool SaveFlow(string filename)
        {
            return (_unmanagedInstance != IntPtr.Zero) ? (tensorMfSave(_unmanagedInstance, filename) == 0) : false;
        }

        /// <summary>
        /// Load a flow previously saved to disk with SaveFlow.
        /// </summary>
        /// <param name="filename">The path to the file in disk.</param>
        public bool LoadFlow(string filename)
        {
            return (_unmanagedInstance != IntPtr.Zero) ? (tensorMfLoad(_unmanagedInstance, filename) == 0) : false;
        }

        /// <summary>
        /// Gets the number of passes over the input data that are required for the analysis to be performed. (Which affects processing time.)
        /// </summary>
        public UInt32 GetPasses()
        {
            return (_unmanagedInstance != IntPtr.Zero) ? (tensorMmGetPasses(_unmanagedInstance)) : 0;
        }

        /// <summary>
        /// Calculates the motion map, presuming the constructor and data has been setup.
        /// </summary>
        /// <returns>Returns false on failure.</returns>
        public bool CalculateMotionMap(TensorMotionMapProgressCallbackDelegate callback, bool calcFlow = false)
        {
            if (_unmanagedInstance != IntPtr.Zero)
            {
                // The native interface takes the flag as a byte: 1 means compute flow, 0 means
                // skip it.
                byte flow = (byte)(calcFlow ? 1 : 0);
                // The native code calls this callback for the duration of the call. The caller
                // must keep the delegate alive until this call returns, or it may be
                // garbage-collected while native code still holds it.
                return (tensorMmCalculateMotionMap(_unmanagedInstance, callback, flow) == 0);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the current distance image, which will be taken into account for further range calculations.
        /// </summary>
        /// <param name="zDistanceMat">
        /// A 32-bit floating point Mat defining the pixel-by-pixel distance information.
        /// </param>
        /// <returns>True on success.</returns>
        public bool SetDistanceImage(Mat zDistanceMat)
        {
            // Only the Mat's native pointer crosses the boundary. The Mat must stay alive and
            // unchanged for as long as the native code may use it.
            return (_unmanagedInstance != IntPtr.Zero) ? (tensorMmSetDistanceImage(_unmanagedInstance, zDistanceMat.Ptr) == 0) : false;
        }

        public bool SetCalculationMask(Mat calcMaskMat)
        {
            return (_unmanagedInstance != IntPtr.Zero) ? (tensorMmSetCalculationMask(_unmanagedInstance, calcMaskMat.Ptr) == 0) : false;
        }

        /// <summary>
        /// Gets a measurement at a specific pixel and frequency bin.
        /// </summary>
        /// <param name="binIdx">
        /// The index of the frequency bin.
        /// </param>
        /// <param name="measType">
        /// The type of measurement (Amplitude, Phase, etc.)
        /// </param>
        /// <param name="direction">
        /// Whether it is a horizontal, vertical, or both directions.
        /// </param>
        /// <param name="pixelFrac">
        /// The amount of the range going from bottom to top of a souce map.
        /// </param>
        public float PixelMeasurement(uint binIdx, uint measType, uint direction, float pixelFrac, Mat inclusionMat)
        {
            if (_unmanagedInstance != IntPtr.Zero)
            {
                IntPtr inclusionRef = inclusionMat.Ptr;
                return tensorMmPixelMeasurement(_unmanagedInstance, binIdx, measType, direction, pixelFrac, inclusionRef);
            }
            else
            {
                // -1 marks "no native instance". Callers cannot tell this apart from a genuine
                // measurement of -1.
                return -1.0f;
            }
        }

        /// <summary>
        /// Gets the composite measurement, a similar statistic to that collapsed simply due to frequency filtering, from a specific point in the map.
        /// </summary>
        /// <param name="type">
        /// The composite weitghting used for statistic (current options are standard deviation and peak).
        /// </param>
        /// <param name="measType">
        /// The type of measurement (Amplitude, Phase, etc.)
        /// </param>
        /// <param name="direction">
        /// Whether it is a horizontal, vertical, or both directions.
        /// </param>
        /// <param name="pixelFrac">
        /// The amount of the range going from bottom to top of a souce map.
        /// </param>
        public float CompositeMeasurement(CompositeMapType type, uint measType, uint direction, float pixelFrac, Mat inclusionMat, int startBin = -1, int endBin = -1)
        {
            uint compositeType = (uint)type;
            if (_unmanagedInstance != IntPtr.Zero)
            {
                IntPtr inclusionRef = inclusionMat.Ptr;
                // startBin and endBin default to -1, and the values are forwarded unchanged to the
                // native code.
                return tensorMmCompositeMeasurement(_unmanagedInstance, compositeType, measType, direction, pixelFrac, inclusionRef, startBin, endBin);
            }
            else
            {
                return -1.0f;
            }
        }

        public float CompositeStatistic(CompositeMapType type, CompositeStatisticType statType, float statParam, uint measType, uint direction, Mat inclusionMat, MapDataPreFilter preFilter = MapDataPreFilter.None, uint preFilterKernelSize = 3, int startBin = -1, int endBin = -1)
        {
            if (_unmanagedInstance != IntPtr.Zero)
            {
                IntPtr inclusionRef = inclusionMat.Ptr;
                return tensorMmCompositeStatistic(_unmanagedInstance, (uint)type, (uint)statType, statParam, measType, direction, inclusionRef, startBin, endBin, (uint)preFilter, preFilterKernelSize);
            }
            else
            {
                return -1.0f;
            }
        }

        public unsafe int CompositeMeasurements(float[] measurements, CompositeMapType type, uint measType, uint direction, Mat inclusionMat, MapDataPreFilter preFilter = MapDataPreFilter.None, uint preFilterKernelSize = 3, int startBin = -1, int endBin = -1)
        {
            if (_unmanagedInstance != IntPtr.Zero)
            {
                fixed (float* m = measurements)
                {
                    IntPtr inclusionRef = inclusionMat.Ptr;
                    // The array length is passed as the capacity, so the native code writes at
                    // most measurements.Length values. A return of 0 also covers the case where
                    // there is no native instance.
                    return tensorMmCompositeMeasurements(_unmanagedInstance, m, (uint)measurements.Length, (uint)type, measType, direction, inclusionRef, startBin, endBin, (uint)preFilter, preFilterKernelSize);
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The motion map at one frequency bin drawn as a BGRA overlay of the map's size (null when
        /// there is no native instance or the native call fails). lower/upper are the fractions of
        /// the range shown, transparency the overlay's opacity.
        /// </summary>
        public unsafe Image<Bgra, Byte> MotionSlice(uint binIdx, uint measType, uint direction, uint gaussKernel, float gaussSigma, float lower, float upper, float transparency, bool fillBelow, Mat inclusionMat, bool fillAbove)
        {
            if (_unmanagedInstance == IntPtr.Zero)
            {
                return null;
            }
            Image<Bgra, Byte> img = new Image<Bgra, Byte>(Width, Height);
            fixed (byte* frame = img.Data)
            {
                if (tensorMmSlice(_unmanagedInstance, binIdx, frame, (uint)(Width * Height * 4), measType, direction, gaussKernel, gaussSigma, lower, upper, transparency, (byte)(fillBelow ? 1 : 0), (byte)(fillAbove ? 1 : 0), inclusionMat.Ptr) != 0)
                {
                    return null;
                }
            }
            return img;
        }

        /// <summary>
        /// As MotionSlice, for a composite over the bins startBin..endBin (-1: all).
        /// </summary>
        public unsafe Image<Bgra, Byte> CompositeSlice(CompositeMapType type, uint measType, uint direction, uint gaussKernel, float gaussSigma, float lower, float upper, float transparency, bool fillBelow, Mat inclusionMat, bool fillAbove, int startBin = -1, int endBin = -1)
        {
            if (_unmanagedInstance == IntPtr.Zero)
            {
                return null;
            }
            Image<Bgra, Byte> img = new Image<Bgra, Byte>(Width, Height);
            fixed (byte* frame = img.Data)
            {
                if (tensorMmCompositeSlice(_unmanagedInstance, (uint)type, frame, (uint)(Width * Height * 4), measType, direction, gaussKernel, gaussSigma, lower, upper, transparency, (byte)(fillBelow ? 1 : 0), (byte)(fillAbove ? 1 : 0), inclusionMat.Ptr, startBin, endBin) != 0)
                {
                    return null;
                }
            }
            return img;
        }

        /// <summary>
        /// As MotionSlice, the phase at one frequency bin drawn with the phase colour map.
        /// </summary>
        public unsafe Image<Bgra, Byte> PhaseSlice(uint binIdx, uint measType, uint direction, uint gaussKernel, float gaussSigma, float lower, float upper, float transparency, bool fillBelow, Mat inclusionMat, bool fillAbove)
        {
            if (_unmanagedInstance == IntPtr.Zero)
            {
                return null;
            }
            Image<Bgra, Byte> img = new Image<Bgra, Byte>(Width, Height);
            fixed (byte* frame = img.Data)
            {
                if (tensorPmSlice(_unmanagedInstance, binIdx, frame, (uint)(Width * Height * 4), measType, direction, gaussKernel, gaussSigma, lower, upper, transparency, (byte)(fillBelow ? 1 : 0), (byte)(fillAbove ? 1 : 0), inclusionMat.Ptr) != 0)
                {
                    return null;
                }
            }
            return img;
        }

        /// <summary>
        /// Gets the highest number of measurements available at any given pixel. (The size of a spectrum for an individual pixel.)
        /// </summary>
        public int MaxMeasurements()
        {
            if (_unmanagedInstance != IntPtr.Zero)
            {
                return tensorMmMaxMeasurements(_unmanagedInstance);
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// Sets the motion palette for color rendering.
        /// </summary>
        public bool SetMotionColorMap(Mat colorMapMat)
        {
            return (_unmanagedInstance != IntPtr.Zero) ? (tensorMmSetColorMap(_unmanagedInstance, colorMapMat.Ptr) == 0) : false;
        }

        public void SetDefaultMotionColorMap()
        {
            // A 256-row, 1-column lookup table. Row i gets the rainbow colour at fraction i / 255.
            // For example, row 128 gives a fraction of about 0.502, which lands between stops 10
            // and 11.
            Image<Bgr, byte> colorMap = new Image<Bgr, byte>(1, 256);
            for (int i = 0; i < 256; ++i)
            {
                float ratio = (i / ((float)255));
                colorMap[i, 0] = FractToColor(ratio);
            }
            Mat colorMapMat = colorMap.Mat;
            SetMotionColorMap(colorMapMat);
        }

        /// <summary>
        /// Rainbow matrix for approximation on grayscale coloring
        /// </summary>
        private Bgr FractToColor(float palFract)
        {
            int indexLow;
            int indexHigh;
            float remainder = 0;
            // Fractions at or below 0 are clamped to the first stop, and those at or above 1 to
            // the last stop. This keeps indexHigh within the table, because indexLow + 1 is only
            // used when palFract < 1.
            if (palFract <= 0.0f)
            {
                indexLow = indexHigh = 0;
            }
            else if (palFract >= 1.0f)
            {
                indexLow = indexHigh = _rainbowColorMap.GetLength(0) - 1;
            }
            else
            {
                // Example: a fraction of 0.5 times 20 gives 10.0, so indexLow is 10, indexHigh is
                // 11 and the remainder is 0.
                palFract *= _rainbowColorMap.GetLength(0) - 1;
                indexLow = (int)Math.Floor(palFract);
                indexHigh = indexLow + 1;
                remainder = palFract - indexLow;
            }
            try
            {
                int newBlue = (int)(((_rainbowColorMap[indexHigh, 0] - _rainbowColorMap[indexLow, 0]) * remainder) + _rainbowColorMap[indexLow, 0]);
                int newGreen = (int)(((_rainbowColorMap[indexHigh, 1] - _rainbowColorMap[indexLow, 1]) * remainder) + _rainbowColorMap[indexLow, 1]);
                int newRed = (int)(((_rainbowColorMap[indexHigh, 2] - _rainbowColorMap[indexLow, 2]) * remainder) + _rainbowColorMap[indexLow, 2]);
                // The new Bgr(b, g, r) is given the column-2 value as blue and the column-0 value
                // as red.
                return (new Bgr(newRed, newGreen, newBlue));
            }
            catch (Exception e)
            {
                // If an index lookup fails, the colour is black and the exception is discarded.
                string message = e.Message;
                return (new Bgr(0, 0, 0));
            }

        }

        public bool SetPhaseColorMap(Mat colorMapMat)
        {
            return (_unmanagedInstance != IntPtr.Zero) ? (tensorPmSetColorMap(_unmanagedInstance, colorMapMat.Ptr) == 0) : false;
        }

        public void SetDefaultPhaseColorMap(int bitMask = 0)
        {
            Bgr black = new Bgr(0, 0, 0);
            Bgr[] colors = {
                new Bgr(0, 255, 255),
                new Bgr(51, 206, 254),
                new Bgr(2, 154, 254),
                new Bgr(2, 50, 254),
                new Bgr(0, 0, 204),
                new Bgr(102, 2, 204),
                new Bgr(154, 51, 154),
                new Bgr(154, 51, 102),
                new Bgr(153, 51, 51),
                new Bgr(153, 102, 50),
                new Bgr(154, 154, 50),
                new Bgr(102, 154, 2),
                new Bgr(0, 153, 51),
                new Bgr(51, 154, 103),
                new Bgr(51, 206, 154),
                new Bgr(2, 254, 205)
            };

            // The phase table is 256 rows in 16 bands of 16 rows, one band per entry in colors.
            // Bit n of bitMask blacks out band n. For example, a bitMask of 0x0001 makes rows 0 to
            // 15 black.
            Image<Bgr, byte> colorMap = new Image<Bgr, byte>(1, 256);
            for (int r = 0; r < colorMap.Rows; ++r)
                for (int c = 0; c < colorMap.Cols; ++c)
                {
                    int selector = r / 16;
                    int bit = (int)Math.Pow(2, selector);
                    if ((bit & bitMask) > 0)
                        colorMap[r, c] = black;
                    else
                        colorMap[r, c] = colors[selector];
                }

            Mat colorMapMat = colorMap.Mat;
            SetPhaseColorMap(colorMapMat);
        }

        /// <summary>
        /// Returns the spectrum index representing the specific frequency value given (or -1) if no spectrum is defined/loaded, or freq is invalid.)
        /// </summary>
        public int FreqToBin(float freq)
        {
            int bins = FreqBins();
            int binIdx = -1;

            if (bins > 0 && freq >= 0)
            {
                // The bin spacing is sampleRate / (frameCount - 1), not sampleRate / frameCount.
                // Example: 100 Hz and 101 frames give 1 Hz per bin.
                List<float> freqs = Enumerable.Range(0, bins).Select(i => _sampleRateHz / (_frameCount - 1) * i).ToList();

                // The minimum is taken over (distance, frequency) tuples. On a tie in distance,
                // the lower frequency wins.
                float closest = freqs.Min(i => (Math.Abs(freq - i), i)).i;

                binIdx = freqs.IndexOf(closest);
            }

            return binIdx;
        }

        public float BinToFreq(int binIdx)
        {
            int bins = FreqBins();

            // A frameCount of 1 gives a division by zero in the float arithmetic, so DeltaFreq and
            // these frequencies become infinite or NaN.
            float[] freqs = Enumerable.Range(0, bins).Select(i => _sampleRateHz / (_frameCount - 1) * i).ToArray();

            if (binIdx < bins && binIdx >= 0)
                return freqs[binIdx];
            else
                return -1.0f;
        }

        /// <summary>
        /// Gets the total number of frames loaded into the analysis
        /// </summary>
        public int TotalNumFrames
        {
            get
            {
                return _frameCount;
            }
        }

        /// <summary>
        /// Gets the number of bins in the analysis spectrum.
        /// </summary>
        public int FreqBins()
        {
            // Example: 101 frames give floor(100 / 2) + 1 = 51 bins, and 100 frames give 50 bins.
            return ((int)Math.Floor((_frameCount - 1) / 2.0)) + 1;
        }

        public float DeltaFreq()
        {
            return _sampleRateHz / (_frameCount - 1);
        }

        public int MaxMaxSpectrumBin(uint measType, uint direction, Mat inclusionMat)
        {
            int bins = FreqBins();
            if (bins > 0)
            {
                float[] maxSpect = new float[bins];
                if (MaxSpectrum(measType, direction, maxSpect, inclusionMat))
                {
                    float max = float.MinValue;
                    int binIdx = -1;
                    // Bins 0 and 1 are skipped regardless of specStartBin. If there are fewer than
                    // 3 bins, the result is -1.
                    for (int bin = 2; bin < bins; ++bin)
                    {
                        if (maxSpect[bin] > max)
                        {
                            max = maxSpect[bin];
                            binIdx = bin;
                        }
                    }
                    return binIdx;
                }
            }

            return -1;
        }

        public unsafe bool MaxSpectrum(uint measType, uint direction, float[] spectrum, Mat inclusionMat)
        {
            // A null spectrum array gives a null pointer from fixed, and Length then throws
            // outside the try block.
            fixed (float* s = spectrum)
            {
                if (_unmanagedInstance != IntPtr.Zero)
                {
                    try
                    {
                        IntPtr inclusionRef = inclusionMat.Ptr;
                        return tensorMmMaxSpectrum(_unmanagedInstance, measType, direction, s, (uint)spectrum.Length, inclusionRef) == 0;
                    }
                    catch (Exception e)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        public unsafe bool AvgSpectrum(uint measType, uint direction, float[] spectrum, Mat inclusionMat)
        {
            fixed (float* s = spectrum)
            {
                if (_unmanagedInstance != IntPtr.Zero)
                {
                    IntPtr inclusionRef = inclusionMat.Ptr;
                    try
                    {
                        return tensorMmAvgSpectrum(_unmanagedInstance, measType, direction, s, (uint)spectrum.Length, inclusionRef) == 0;
                    }
                    catch (Exception e)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        public unsafe bool StdDevSpectrum(uint measType, uint direction, float[] spectrum, Mat inclusionMat)
        {
            fixed (float* s = spectrum)
            {
                if (_unmanagedInstance != IntPtr.Zero)
                {
                    IntPtr inclusionRef = inclusionMat.Ptr;
                    try
                    {
                        return tensorMmStdDevSpectrum(_unmanagedInstance, measType, direction, s, (uint)spectrum.Length, inclusionRef) == 0;
                    }
                    catch (Exception e)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// This is not IDisposable and there is no finalizer, so the native instance is freed only
        /// by calling this explicitly. Calling it again is harmless because the pointer is reset to
        /// zero.
        /// </summary>
        public void Dispose()
        {
            if (_unmanagedInstance != IntPtr.Zero)
            {
                tensorMmDestructor(_unmanagedInstance);
            }
            _unmanagedInstance = IntPtr.Zero;
        }
    }
}
