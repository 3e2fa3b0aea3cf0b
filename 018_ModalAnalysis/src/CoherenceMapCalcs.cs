/*
 * Wraps a native calculation object that is held as an IntPtr handle, created in the constructor
 * and released in the finalizer. Each public member forwards to an imported function of the native
 * library and passes that handle first. Callers open a cube by name and render it with a progress
 * callback, which CancelRenderCube can stop from another thread. They can then query the cube's
 * dimensions and read single frames as width*height byte arrays. Reference data goes in as a
 * pinned float array together with its length.
 */
using System;
using System.Runtime.InteropServices;

namespace ModalAnalysis
{
    public class CoherenceMapCalcs
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced, so every native call in this class
        /// uses the same native object until the finalizer frees it.
        /// </summary>
        private readonly IntPtr _calcsPointer;

        public string Name
        {
            // The imported getter's return is marshalled as a BSTR (see its MarshalAs attribute),
            // and the marshaller turns it into a managed string.
            get => GetFrfMapCalcsName(_calcsPointer);
            set => SetFrfMapCalcsName(_calcsPointer, value);
        }

        public CoherenceMapCalcs()
        {
            _calcsPointer = CreateFrfMapCalcs();
        }

        ~CoherenceMapCalcs()
        {
            // Runs on the garbage collector's finalizer thread once the wrapper is unreachable,
            // and deletes the native object.
            DeleteFrfMapCalcs(_calcsPointer);
        }

        public void SetReference(float[] reference)
        {
            unsafe
            {
                // Pinning stops the GC from moving the array while native code reads it, and the
                // pointer is valid only inside this block; a null array fails at reference.Length.
                fixed (float* pReference = reference)
                {
                    SetReference(_calcsPointer, pReference, reference.Length);
                }
            }
        }

        public void GetFrfAtIndex(int index, float scale, out byte[] frame)
        {
            // The native reader writes width*height bytes of the open cube's bin into the frame.
            GetCubeDims(out int width, out int height, out int numBins);
            // For example, a 64x48 cube yields a 3072-byte frame; numBins is not used here.
            frame = new byte[width * height];
            unsafe
            {
                fixed (byte* pFrame = frame)
                {
                    // Index picks the bin to read, and scale goes to the native reader unchanged.
                    ReadFRFMap(_calcsPointer, index, scale, pFrame);
                }
            }
        }

        public void test_cb(int progress)
        {
            Console.WriteLine("Progress = {0}", progress);
        }

        /// <summary>
        /// StdCall lets native code call the delegate as a plain function pointer, passing one int
        /// progress value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void callback(int value);

        public int OpenCube(string name)
        {
            return OpenCube(_calcsPointer, name);
        }

        public void DeleteCube(string name)
        {
            DeleteCube(_calcsPointer, name);
        }

        public int GetCubeDims(out int width, out int height, out int numBins)
        {
            return GetCubeDims(_calcsPointer, out width, out height, out numBins);
        }

        /// <summary>
        /// Called from the UI thread while RenderCube is still running on a worker thread.
        /// </summary>
        public void CancelRenderCube()
        {
            CancelRenderCube(_calcsPointer);
        }

        /// <summary>
        /// Blocks until rendering ends; CoherenceMapCubeDlg treats 0 as success, 1 as cancelled, 2
        /// as out of memory, 3 as a storage I/O error and any other value as unknown.
        /// </summary>
        public int RenderCube(callback progressCallback)
        {
            return RenderCube(_calcsPointer, progressCallback);
        }

        [DllImport("ModalCalcLib.dll")]
        private static extern IntPtr CreateFrfMapCalcs();

        [DllImport("ModalCalcLib.dll")]
        private static extern void DeleteFrfMapCalcs(IntPtr frfMapCalcsPointer);

        [DllImport("ModalCalcLib.dll")]
        private static extern void SetFrfMapCalcsName(IntPtr frfMapCalcsPointer, string name);

        [DllImport("ModalCalcLib.dll")]
        [return: MarshalAs(UnmanagedType.BStr)]
        private static extern string GetFrfMapCalcsName(IntPtr frfMapCalcsPointer);

        [DllImport("ModalCalcLib.dll")]
        private static extern unsafe void SetReference(IntPtr frfMapCalcsPointer, float* pReference, int numFloats);

        [DllImport("ModalCalcLib.dll")]
        private static extern unsafe void ReadFRFMap(IntPtr frfMapCalcsPointer, int index, float scale, byte* pFrame);

        [DllImport("ModalCalcLib.dll")]
        private static extern int OpenCube(IntPtr frfMapCalcsPointer, string name);

        [DllImport("ModalCalcLib.dll")]
        private static extern int DeleteCube(IntPtr frfMapCalcsPointer, string name);

        [DllImport("ModalCalcLib.dll")]
        private static extern int RenderCube(IntPtr frfMapCalcsPointer, callback progressCallback);

        [DllImport("ModalCalcLib.dll")]
        private static extern void CancelRenderCube(IntPtr frfMapCalcsPointer);

        [DllImport("ModalCalcLib.dll")]
        private static extern int CloseCube(IntPtr frfMapCalcsPointer);

        [DllImport("ModalCalcLib.dll")]
        private static extern int GetCubeDims(IntPtr frfMapCalcsPointer, out int width, out int height, out int numBins);
    }
}
