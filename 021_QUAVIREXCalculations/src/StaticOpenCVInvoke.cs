/*
 * Declares the native entry points of the vision library that drive video stabilization, all using
 * the Cdecl calling convention. StabilizeOpenCV wraps them: it passes a configuration built in
 * unmanaged memory, runs DoWork on a thread-pool task with a progress callback, and calls
 * CancelVideoStab to stop it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Emgu.CV.CvEnum;
using Emgu.Util;
using QUAVIREX.Common;


namespace QUAVIREX.Calculations
{
    public static class StaticOpenCVInvoke
    {
        static StaticOpenCVInvoke()
        {
        }

        /// <summary>
        /// Native code calls this delegate back, so the caller must keep a reference to it for as
        /// long as DoWork runs; StabilizeOpenCV holds it in a readonly field.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ProgressCallbackDelegate(int value);

        /// <summary>
        /// pConfig may be IntPtr.Zero, which CreateStabilizer passes when no configuration is
        /// loaded.
        /// </summary>
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CreateVideoStab(StringBuilder srcName, StringBuilder dstName, IntPtr pConfig);
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddVideoStabRoi(int x, int y, int width, int height);
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InitializeVideoStab();
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DestroyVideoStab();
        /// <summary>
        /// StabilizeOpenCV runs this inside Task.Run, so it does not block the UI thread.
        /// </summary>
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DoWork(ProgressCallbackDelegate progressCallback);
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CancelVideoStab();
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CheckForErrors();
        /// <summary>
        /// LoadStabConfiguration keeps GPU use on only when this value matches an entry in its
        /// table.
        /// </summary>
        [DllImport("QUAVIREX.Vision.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetComputeCapability();
    }
}
