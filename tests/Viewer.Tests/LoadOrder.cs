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
    /// Loads the native libraries in the order the viewer does (see tests/SharedControls.Tests/LoadOrder.cs):
    /// Windows Forms and libDBAccess before any OpenCV call.
    /// </summary>
    internal static class LoadOrder
    {
        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string file, int mode);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Ui.Start();         // Windows Forms' first control, on the tests' one UI thread (Mono's sync context posts to the thread of the first)
            dlopen(Path.Combine(Path.GetDirectoryName(typeof(LoadOrder).Assembly.Location), "libDBAccess.so"), 0x102);   // RTLD_NOW | RTLD_GLOBAL
        }
    }
}
