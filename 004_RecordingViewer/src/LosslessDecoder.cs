/*
 * Wraps a native lossless video decoder handle. The constructor opens the named file through the
 * native library and caches the stream's width, height and bit depth. Ready reports whether the
 * native side can decode, DecodeFrame fills a caller-supplied buffer with one frame per call, and
 * Dispose releases the handle. Callers construct the decoder, check Ready and the cached sizes,
 * decode repeatedly, and then call Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace RecordingViewer
{
    public class LosslessDecoder
    {
        /// <summary>
        /// Native entry points. Each one after the constructor function takes the handle that the
        /// constructor function returned, and the decode call writes straight through the pointer
        /// it is given.
        /// </summary>
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr AV1LosslessDecoderConstructor([MarshalAs(UnmanagedType.LPWStr)] string filename);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void AV1LosslessDecoderDestructor(IntPtr pObj);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int AV1LosslessDecoderDecodeFrame(IntPtr pObj, ushort* frame);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AV1LosslessDecoderGetWidth(IntPtr pObj);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AV1LosslessDecoderGetHeight(IntPtr pObj);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int AV1LosslessDecoderGetBitDepth(IntPtr pObj);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool AV1LosslessDecoderStatusReady(IntPtr pObj);


        /// <summary>
        /// Native handle owned by this instance and passed back on every native call.
        /// </summary>
        private IntPtr _unmanagedInstance;

        public int _width;
        public int _height;
        public int _bitDepth;

        public LosslessDecoder(string filename)
        {
            // The sizes and bit depth are read once here, so callers can compare _width and
            // _height against expected values without further native calls.
            _unmanagedInstance = AV1LosslessDecoderConstructor(filename);
            _width = AV1LosslessDecoderGetWidth(_unmanagedInstance);
            _height = AV1LosslessDecoderGetHeight(_unmanagedInstance);
            _bitDepth = AV1LosslessDecoderGetBitDepth(_unmanagedInstance);
        }

        public void Dispose()
        {
            if (_unmanagedInstance != null)
            {
                AV1LosslessDecoderDestructor(_unmanagedInstance);
            }
        }

        public bool Ready()
        {
            return AV1LosslessDecoderStatusReady(_unmanagedInstance);
        }

        /// <summary>
        /// Pins the managed array so the native decoder can write into it for the length of the
        /// call. The caller sizes the array to _width*_height values, and a nonzero native result
        /// maps to true.
        /// </summary>
        public unsafe bool DecodeFrame(ushort[] frame)
        {
            fixed (ushort* buffer = frame)
            {
                return (AV1LosslessDecoderDecodeFrame(_unmanagedInstance, buffer) != 0) ? true : false;
            }
        }
    }
}
