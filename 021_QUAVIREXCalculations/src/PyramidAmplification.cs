/*
 * Exposes a native frame-amplification object to managed code. The constructor creates one native
 * instance and keeps its handle. The AmplifyFrame overloads pin their managed buffers and forward
 * them, with that handle, to the matching export, and Dispose releases the instance. Frames come
 * in as 16-bit arrays or Emgu Mat objects and go out as 8-bit or 16-bit arrays, along with a byte
 * region mask, frame size, amplification factor, brightness level and two thresholds. Only the
 * Active setter raises PyramidAmplificationUpdatedEvent; the other settings are plain properties
 * that do not reach the native object by themselves.
 */
using System;
using System.Runtime.InteropServices;
using Emgu.CV;

namespace QUAVIREX.Calculations
{
    /// <summary>
    /// Wraps one native amplification object from QUAVIREX.Vision.dll; every native call passes its
    /// handle and is skipped when the handle is zero.
    /// </summary>
    public class PyramidAmplification
    {
        /// <summary>
        /// Handle returned by pyramidAmplificationConstructor. Zero means there is no native
        /// object, either because that call returned zero or because Dispose has run.
        /// </summary>
        private IntPtr _unmanagedInstance;

        #region Singleton

        private static PyramidAmplification _instance;
        /// <summary>
        /// Created on the first read of Instance. Dispose does not clear _instance, so afterwards
        /// this property keeps returning the same object, and all of its native calls are skipped.
        /// The public constructor still allows more native objects besides this one.
        /// </summary>
        public static PyramidAmplification Instance => _instance ?? (_instance = new PyramidAmplification());

        #endregion

        #region Methods that alloc/dealloc memory - handled in unmanaged contexts

        /// <summary>
        /// Exports are resolved by name in QUAVIREX.Vision.dll with the stdcall convention. The
        /// pointer returned here must be passed to every other export and, at the end, to
        /// pyramidAmplificationDestructor.
        /// </summary>
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr pyramidAmplificationConstructor();
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void pyramidAmplificationDestructor(IntPtr pObj);

        #endregion

        #region Public members

        /// <summary>
        /// Changing PyramidLayers neither calls SetLevels nor raises the update event. Callers that
        /// want the native pyramid to follow it must call SetLevels themselves.
        /// </summary>
        public bool ExposeControls { get; set; } = true;
        public int PyramidLayers { get; set; } = 4;
        public bool StereoSynthesis { get; set; } = true;
        private bool _active;

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe void pyramidAmplificationAmplifyFrame8(IntPtr pObj, ushort* frame, ushort* refFrame, byte* outFrame, byte* regionMask, int width, int height, double ampFactor, int brightnessLevel, int threshold_low, int threshold_high);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe void pyramidAmplificationAmplifyFrame16(IntPtr pObj, ushort* frame, ushort* refFrame, ushort* outFrame, byte* regionMask, int width, int height, double ampFactor, int brightnessLevel, int threshold_low, int threshold_high);

        /// <summary>
        /// Takes the input and reference frames as native Mat pointers instead of raw buffers; the
        /// output and mask are still raw pointers.
        /// </summary>
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe void pyramidAmplificationAmplifyFrameMat(IntPtr pObj, IntPtr frameMat, IntPtr refFrameMat, byte* outFrame, byte* regionMask, int width, int height, double ampFactor, int brightnessLevel, int threshold_low, int threshold_high);


        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void pyramidAmplificationSetResolution(IntPtr pObj, int width, int height);

        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void pyramidAmplificationSetLevels(IntPtr pObj, int levels);

        public PyramidAmplification()
        {
            _unmanagedInstance =
                pyramidAmplificationConstructor(); // create unmanaged instance - always use singleton to avoid excessive static unmanaged objects
        }

        /// <summary>
        /// The handle is reset to zero after release, so a second Dispose or any later native call
        /// is skipped.
        /// </summary>
        public void Dispose()
        {
            if (_unmanagedInstance != IntPtr.Zero)
            {
                pyramidAmplificationDestructor(_unmanagedInstance); // release unmanaged memory resources
                _unmanagedInstance = IntPtr.Zero;
            }
        }

        public bool Active
        {
            get => _active;
            // Raises the update event on every assignment, even when the value is unchanged.
            // Handlers run synchronously before the setter returns.
            set
            {
                _active = value;
                NotifyPyramidAmplificationUpdated();
            }
        }

        /// <summary>
        /// Each fixed block pins its array so the garbage collector cannot move it while native
        /// code holds the pointer. A null or empty array yields a null pointer rather than an
        /// exception, and that pointer is passed on as is.
        /// </summary>
        public unsafe void AmplifyFrame(ushort[] frame, ushort[] refFrame, byte[] outFrame, byte[] regionMask, int width,
            int height, double ampFactor, int brightnessLevel, int threshold_low, int threshold_high)
        {
            fixed (ushort* pFrame = frame)
            {
                fixed (ushort* pRefFrame = refFrame)
                {
                    fixed (byte* pOutFrame = outFrame)
                    {
                        fixed (byte* pRegionMask = regionMask)
                        {
                            // The handle check sits inside the pinning, so with a zero handle the
                            // arrays are pinned and released without any native call.
                            if (_unmanagedInstance != IntPtr.Zero)
                            {
                                pyramidAmplificationAmplifyFrame8(_unmanagedInstance, pFrame, pRefFrame, pOutFrame, pRegionMask, width, height, ampFactor, brightnessLevel, threshold_low, threshold_high);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Picked over the 8-bit overload when outFrame is a ushort array, and routed to the 16-bit
        /// export.
        /// </summary>
        public unsafe void AmplifyFrame(ushort[] frame, ushort[] refFrame, ushort[] outFrame, byte[] regionMask,
            int width, int height, double ampFactor, int brightnessLevel, int threshold_low, int threshold_high)
        {
            fixed (ushort* pFrame = frame)
            {
                fixed (ushort* pRefFrame = refFrame)
                {
                    fixed (ushort* pOutFrame = outFrame)
                    {
                        fixed (byte* pRegionMask = regionMask)
                        {
                            if (_unmanagedInstance != IntPtr.Zero)
                            {
                                pyramidAmplificationAmplifyFrame16(_unmanagedInstance, pFrame, pRefFrame, pOutFrame, pRegionMask, width, height, ampFactor, brightnessLevel, threshold_low, threshold_high);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the output and mask are pinned, because Mat data is already in native memory and is
        /// passed through Ptr. The Mat arguments are read only when the handle is non-zero, so a
        /// null Mat throws only then.
        /// </summary>
        public unsafe void AmplifyFrame(Mat frameMat, Mat refFrameMat, byte[] outFrame, byte[] regionMask,
            int width, int height, double ampFactor, int brightnessLevel, int threshold_low, int threshold_high)
        {
            fixed (byte* pOutFrame = outFrame)
            {
                fixed (byte* pRegionMask = regionMask)
                {
                    if (_unmanagedInstance != IntPtr.Zero)
                    {
                        pyramidAmplificationAmplifyFrameMat(_unmanagedInstance, frameMat.Ptr, refFrameMat.Ptr,
                            pOutFrame, pRegionMask, width, height, ampFactor, brightnessLevel,
                            threshold_low, threshold_high);
                    }
                }
            }
        }

        /// <summary>
        /// Forwarded with no range check here; with a zero handle this does nothing, as does
        /// SetLevels.
        /// </summary>
        public void SetResolution(int width, int height)
        {
            if (_unmanagedInstance != IntPtr.Zero)
            {
                pyramidAmplificationSetResolution(this._unmanagedInstance, width, height);
            }
        }

        public void SetLevels(int levels)
        {
            if (_unmanagedInstance != IntPtr.Zero)
            {
                pyramidAmplificationSetLevels(this._unmanagedInstance, levels);
            }
        }

        public delegate void PyramidLayersUpdated();

        public event PyramidLayersUpdated PyramidAmplificationUpdatedEvent;

        /// <summary>
        /// Public, so code other than the Active setter can raise the event. With no subscribers
        /// the call does nothing.
        /// </summary>
        public void NotifyPyramidAmplificationUpdated()
        {
            PyramidAmplificationUpdatedEvent?.Invoke();
        }

        #endregion
    }
}
