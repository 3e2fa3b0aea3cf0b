using System;
using System.IO;
using System.Runtime.InteropServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Viewer.Tests
{
    /// <summary>
    /// Loads the native libraries in the order the programs do, before any test runs. Mono opens
    /// every P/Invoke library RTLD_GLOBAL, and OpenCvSharp's native library carries its own FFmpeg
    /// and links GTK 3: loaded first (as the ROI-finding test can), it takes over DBAccess's FFmpeg
    /// calls and meets Windows Forms' GTK 2 in one process. The programs open a window and a
    /// recording before any OpenCV call; so does this.
    /// </summary>
    internal static class LoadOrder
    {
        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string file, int mode);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            new System.Windows.Forms.Control().Dispose();    // Windows Forms' X11 driver (GTK 2 desktop colours)
            dlopen(Path.Combine(Path.GetDirectoryName(typeof(LoadOrder).Assembly.Location), "libDBAccess.so"), 0x102);   // RTLD_NOW | RTLD_GLOBAL
        }
    }
}
