using System;
using System.Runtime.InteropServices;

namespace RecordingViewer
{
    /// <summary>
    /// Packed with no padding so the managed layout matches the byte layout being read: 2 doubles,
    /// 3 ints, then 5 and 128 ints in place, 560 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ModalHeader
    {
        public double frameRate;
        public double daqSampleRate;
        public int numDaqWaveform;
        public int numRoiWaveform;
        public int tachWaveformSamples;
        /// <summary>
        /// ByValArray needs the array to hold exactly SizeConst elements when it is marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)] public int[] daqWaveformSamples;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)] public int[] roiWaveformSamples;
    }

    /// <summary>
    /// Values follow the FFTW sign convention: forward transform is -1, backward is +1.
    /// </summary>
    public enum fftw_direction
    {
        Forward = -1,
        Backward = 1,
    }

    /// <summary>
    /// Flag bits combine with OR; Measure is zero, so it is what remains when no other bit is set.
    /// </summary>
    [Flags]
    public enum fftw_flags : uint
    {
        Measure = 0,
        DestroyInput = 1U << 0,
        Unaligned = 1U << 1,
        ConserveMemory = 1U << 2,
        Exhaustive = 1U << 3,
        PreserveInput = 1U << 4,
        Patient = 1U << 5,
        Estimate = 1U << 6,
    }

    /// <summary>
    /// From fftw.h
    /// </summary>
    public enum fftw_kind : uint
    {
        /// <summary>
        /// Real input, halfcomplex-format output.
        /// </summary>
        R2HC = 0,
        /// <summary>
        /// Halfcomplex-format input, real output.
        /// </summary>
        HC2R = 1,
        /// <summary>
        /// Hartley transforms. Real input and output.
        /// </summary>
        DHT = 2,
        /// <summary>
        /// Types of discrete cosine transforms.
        /// </summary>
        REDFT00 = 3,
        /// <summary>
        /// Types of discrete cosine transforms.
        /// </summary>
        REDFT01 = 4,
        /// <summary>
        /// Types of discrete cosine transforms.
        /// </summary>
        REDFT10 = 5,
        /// <summary>
        /// Types of discrete cosine transforms.
        /// </summary>
        REDFT11 = 6,
        /// <summary>
        /// Types of discrete sine transforms.
        /// </summary>
        RODFT00 = 7,
        /// <summary>
        /// Types of discrete sine transforms.
        /// </summary>
        RODFT01 = 8,
        /// <summary>
        /// Types of discrete sine transforms.
        /// </summary>
        RODFT10 = 9,
        /// <summary>
        /// Types of discrete sine transforms.
        /// </summary>
        RODFT11 = 10,
    }

    /// <summary>
    /// Single-precision complex pair, real first, matching the native layout.
    /// </summary>
    public struct MKL_Complex8
    {
        /// <summary>
        /// Real component.
        /// </summary>
        public float real;
        /// <summary>
        /// Imaginary component
        /// </summary>
        public float imag;
    }

    /// <summary>
    /// Double-precision form of the same pair.
    /// </summary>
    public struct MKL_Complex16
    {
        /// <summary>
        /// Real component.
        /// </summary>
        public double real;
        /// <summary>
        /// Imaginary component
        /// </summary>
        public double imag;
    }

    public enum enFeatureType
    {
        AllFeatures,
        BestSingleCorner,
        BestCorners,
        HorizontalEdges,
        VerticalEdges,
        // "all features" are found as good features to track (DispCalcs.FindFeatures)
        GoodFeatures = AllFeatures
    }

    public enum enThresholdType
    {
        None,
        PeakPresent,
        PopulationPercentage
    }

    public enum enStitchingType
    {
        OneRecording = 0,
        TwoRecordings
    }

    internal enum SensorType
    {
        Hammer,
        ProximityProbe,
        Accelerometer
    }
}
