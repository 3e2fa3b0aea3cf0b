using System;
using System.Runtime.InteropServices;

namespace RecordingViewer
{
    /// <summary>
    /// The single-precision calls of the FFTW library (libfftw3f) that FFT_Fwd and FFT_Rev make.
    /// </summary>
    public class fftwf
    {
        const string Library = "libfftw3f.so.3";

        [DllImport(Library, EntryPoint = "fftwf_free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void free(IntPtr mem);

        [DllImport(Library, EntryPoint = "fftwf_execute", CallingConvention = CallingConvention.Cdecl)]
        public static extern void execute(IntPtr plan);

        [DllImport(Library, EntryPoint = "fftwf_destroy_plan", CallingConvention = CallingConvention.Cdecl)]
        public static extern void destroy_plan(IntPtr plan);
    }
}
