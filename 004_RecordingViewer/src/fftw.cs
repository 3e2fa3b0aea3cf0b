using System;
using System.Runtime.InteropServices;

namespace RecordingViewer
{
    /// <summary>
    /// The double-precision calls of the FFTW library (libfftw3) that FFT_Fwd and FFT_Rev make.
    /// A plan keeps the array addresses it was made with; execute transforms whatever they hold then.
    /// </summary>
    public class fftw
    {
        const string Library = "libfftw3.so.3";

        [DllImport(Library, EntryPoint = "fftw_malloc", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr fftw_malloc(UIntPtr size);

        /// <summary>
        /// length bytes aligned for FFTW's SIMD code; they go back with free.
        /// </summary>
        public static IntPtr malloc(int length)
        {
            return fftw_malloc((UIntPtr)length);
        }

        [DllImport(Library, EntryPoint = "fftw_free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void free(IntPtr mem);

        /// <summary>
        /// Plans a complex DFT of rank dimensions of sizes n between interleaved complex arrays.
        /// </summary>
        [DllImport(Library, EntryPoint = "fftw_plan_dft", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr dft(int rank, int[] n, IntPtr input, IntPtr output, fftw_direction direction, fftw_flags flags);

        [DllImport(Library, EntryPoint = "fftw_execute", CallingConvention = CallingConvention.Cdecl)]
        public static extern void execute(IntPtr plan);

        [DllImport(Library, EntryPoint = "fftw_destroy_plan", CallingConvention = CallingConvention.Cdecl)]
        public static extern void destroy_plan(IntPtr plan);
    }
}
