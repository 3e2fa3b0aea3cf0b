/*
 * Wraps one native object, held as an opaque handle, behind a managed class. The constructor
 * creates the native object and the finalizer deletes it, so its lifetime follows garbage
 * collection of the wrapper and not an explicit release. Every public member forwards to a native
 * export with that same handle. Name, reference, cube open and render, cancel and frame reads
 * therefore all act on one native instance. Arrays handed to native code are pinned with fixed
 * only while each call runs.
 */
using ImageAccess;
using QUAVIREX.Shared.Controls;
using System.Runtime.InteropServices;

namespace RecordingViewer.ModalRevised
{
    public class FrfMapCalcs
    {
        /// <summary>
        /// Opaque native handle. It is zero until the constructor stores the result of
        /// CreateFrfMapCalcs, and it is passed unchanged as the first argument of every native
        /// call.
        /// </summary>
        private readonly nint _frfMapCalcsPointer = 0;

        [DllImport("ModalCalcLib.dll", EntryPoint = "CreateFrfMapCalcs")]
        private static extern nint CreateFrfMapCalcs();

        [DllImport("ModalCalcLib.dll", EntryPoint = "DeleteFrfMapCalcs")]
        private static extern void DeleteFrfMapCalcs(nint frfMapCalcsPointer);

        [DllImport("ModalCalcLib.dll", EntryPoint = "SetFrfMapCalcsName")]
        private static extern void SetFrfMapCalcsName(nint frfMapCalcsPointer, String name);

        /// <summary>
        /// The returned string is marshalled as a BSTR, which the interop layer converts to a
        /// managed string and frees.
        /// </summary>
        [DllImport("ModalCalcLib.dll", EntryPoint = "GetFrfMapCalcsName")]
        [return:MarshalAs(UnmanagedType.BStr)]
        private static extern String GetFrfMapCalcsName(nint frfMapCalcsPointer);

        [DllImport("ModalCalcLib.dll", EntryPoint = "SetReference")]
        private static extern unsafe void SetReference(nint frfMapCalcsPointer, float * pReference, int numFloats);

        [DllImport("ModalCalcLib.dll", EntryPoint = "ReadFRFMap")]
        private static extern unsafe void ReadFRFMap(nint frfMapCalcsPointer, int index, float scale, byte* pFrame);

        [DllImport("ModalCalcLib.dll", EntryPoint = "OpenCube")]
        private static extern int OpenCube(nint frfMapCalcsPointer, string name);

        [DllImport("ModalCalcLib.dll", EntryPoint = "RenderCube")]
        private static extern int RenderCube(nint frfMapCalcsPointer, callback cb);

        [DllImport("ModalCalcLib.dll", EntryPoint = "CancelRenderCube")]
        private static extern void CancelRenderCube(nint frfMapCalcsPointer);

        [DllImport("ModalCalcLib.dll", EntryPoint = "CloseCube")]
        private static extern int CloseCube(nint frfMapCalcsPointer);

        [DllImport("ModalCalcLib.dll", EntryPoint = "CubeExists")]
        private static extern bool CubeExists(nint frfMapCalcsPointer, string filename);

        [DllImport("ModalCalcLib.dll", EntryPoint = "GetCubeDims")]
        private static extern int GetCubeDims(nint frfMapCalcsPointer, out int width, out int height, out int numBins);

        /// <summary>
        /// StdCall layout lets native code call the delegate as a plain function pointer taking one
        /// int; RenderCube passes it straight through to the native render.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void callback(int value);

        public FrfMapCalcs()
        {
            _frfMapCalcsPointer = CreateFrfMapCalcs();
        }
        /// <summary>
        /// Runs on the finalizer thread when the wrapper is collected. There is no Dispose, so the
        /// native object stays alive until collection.
        /// </summary>
        ~FrfMapCalcs()
        {
            DeleteFrfMapCalcs(_frfMapCalcsPointer);
        }

        public string Name
        {
            get
            {
                return GetFrfMapCalcsName(_frfMapCalcsPointer);
            }
            set
            {
                SetFrfMapCalcsName(_frfMapCalcsPointer, value);
            }
        }

        /// <summary>
        /// The array is pinned while the native call runs, and its element count is passed with the
        /// pointer. A null array gives a null pointer, and then reference.Length throws
        /// NullReferenceException.
        /// </summary>
        public unsafe void SetReference(float[] reference)
        {
            fixed (float* pReference = reference)
            {
                SetReference(_frfMapCalcsPointer, pReference, reference.Length);
            }
        }

        /// <summary>
        /// frame must be allocated by the caller with the size the native reader writes, which is
        /// width×height from GetCubeDims.
        /// </summary>
        public unsafe void GetFrfAtIndex(int index, float scale, byte[] frame)
        {
            // Pinning keeps frame from moving while the native reader writes into it; the pin ends
            // as soon as the call returns.
            fixed (byte* p = frame)
            {
                ReadFRFMap(_frfMapCalcsPointer, index, scale, p);
            }
        }
        /// <summary>
        /// Matches the callback signature, so it can be handed to RenderCube to print each int it
        /// receives to the console.
        /// </summary>
        public void test_cb(int progress)
        {
            Console.WriteLine("Progress = {0}", progress);
        }

        public int OpenCube(string name)
        {
            return OpenCube(_frfMapCalcsPointer, name);
        }

        public int GetCubeDims(out int width, out int height, out int numBins)
        {
            return GetCubeDims(_frfMapCalcsPointer, out width, out height, out numBins);
        }

        /// <summary>
        /// Blocks until the native render returns. Meanwhile the delegate, marshalled to a function
        /// pointer, may be called from native code with an int.
        /// </summary>
        public void RenderCube(FrfMapCalcs.callback cb)
        {
            RenderCube(_frfMapCalcsPointer, cb);
        }

        /// <summary>
        /// Makes a RenderCube running on another thread stop early and delete its partial cube.
        /// </summary>
        public void CancelRenderCube()
        {
            CancelRenderCube(_frfMapCalcsPointer);
        }

        /// <summary>
        /// Forwards the filename to the native CubeExists export; the bool return uses the default
        /// 4-byte Win32 BOOL marshalling.
        /// </summary>
        public bool IsCubeCreated(string filename)
        {
            return CubeExists(_frfMapCalcsPointer, filename);
        }
    }
}
