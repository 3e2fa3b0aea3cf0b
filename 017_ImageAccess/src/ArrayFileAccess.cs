/*
 * Writes and reads whole float and byte arrays as files through native functions in DBAccess.dll.
 * Each method pins the managed array with fixed and passes its pointer and element count to the
 * native call. It then either maps the native byte result to an ERRORS code or passes it through
 * unchanged. Reading into a new array first asks the native side for the file's size to set the
 * array length, while the overloads that take a caller's array use that array's own length.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using LorraRex;
using LorraRex.Convert;

namespace ImageAccess
{
    public class ArrayFileAccess
    {
        // defines
        private const uint MAX_FILE_BYTES = 2147483647;

        // properties
        private static QUAVIREX_log _logger;

        // constructor
        public ArrayFileAccess()
        {
        }

        /// <summary>
        /// The logger field is static, so each call to this constructor replaces the logger for
        /// every instance, and the parameterless constructor leaves whatever was set before.
        /// </summary>
        public ArrayFileAccess(QUAVIREX_log logger)
        {
            // assign function pointer to logger
            _logger = logger;

        }

        // public

        public QUAVIREX_log Logger
        {
            get { return _logger; }
        }

        /// <summary>
        /// fArray must not be null, since its Length is read before the call. The native result is
        /// reduced to two codes: any nonzero value becomes FAILED_TO_WRITE_TO_FILE and zero becomes
        /// NO_ERROR.
        /// </summary>
        public unsafe byte WriteFloatArray(string fileStr, float[] fArray)
        {
            byte result;
            StringBuilder argfilename;
            uint argelements;
            string fileName = Path.GetFileNameWithoutExtension(fileStr);
            string strPath = Path.GetDirectoryName(fileStr);
            int size = fArray.Length;
            // fixed pins the array so the garbage collector cannot move it while native code reads
            // through the pointer; the pointer is only valid inside this block, which is why the
            // call sits here. An empty array gives a null pointer and an element count of 0.
            fixed (float* argdata = fArray)
            {
                argfilename = new StringBuilder(fileStr);
                argelements = (uint)fArray.Length;
                result = WriteFloatArrayFile(argfilename, argelements, argdata);
            }
            if (result != 0)
            {
                return (byte)ERRORS.FAILED_TO_WRITE_TO_FILE;
            }
            else
            {
                return (byte)ERRORS.NO_ERROR;
            }
        }
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe byte WriteFloatArrayFile(StringBuilder filename, uint elements, float* data);

        /// <summary>
        /// Returns null when the file does not exist or the native read reports a nonzero result,
        /// otherwise a new array holding the file's contents.
        /// </summary>
        public unsafe float[] ReadFloatArray(string fileStr)
        {
            if (!File.Exists(fileStr))
            {
                return null;
            }
            // The value from GetFloatArrayFileSize is used directly as the float count: 1024 gives
            // a 1024-element array, and that same count is passed to the read.
            float[] fArray = new float[(int)GetFloatArrayFileSize(new StringBuilder(fileStr))];
            byte result;
            StringBuilder argfilename;
            uint argelements;
            fixed (float* argdata = fArray)
            {
                argfilename = new StringBuilder(fileStr);
                argelements = (uint)fArray.Length;
                result = ReadFloatArrayFile(argfilename, argelements, argdata);
            }
            if (result != 0)
            {
                return null;
            }
            return fArray;
        }
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern uint GetFloatArrayFileSize(StringBuilder filename);
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe byte ReadFloatArrayFile(StringBuilder filename, uint elements, float* data);

        /// <summary>
        /// Fills a caller-supplied array instead of allocating one. The count passed to the native
        /// read is fArray.Length, not the file's size, and the native result is returned unchanged,
        /// so apart from FILE_NOT_FOUND the meaning of a nonzero value comes from the native
        /// library.
        /// </summary>
        public unsafe byte ReadFloatArray(string fileStr, float[] fArray)
        {
            if (!File.Exists(fileStr))
            {
                return (byte)ERRORS.FILE_NOT_FOUND;
            }
            uint size = GetFloatArrayFileSize(new StringBuilder(fileStr));
            byte result;
            StringBuilder argfilename;
            uint argelements;
            fixed (float* argdata = fArray)
            {
                argfilename = new StringBuilder(fileStr);
                argelements = (uint)fArray.Length;
                result = ReadFloatArrayFile(argfilename, argelements, argdata);
            }
            return result;
        }

        /// <summary>
        /// Same flow as WriteFloatArray for bytes: bArray must not be null, and any nonzero native
        /// result is reported as FAILED_TO_WRITE_TO_FILE.
        /// </summary>
        public unsafe byte WriteByteArray(string fileStr, byte[] bArray)
        {
            byte result;
            StringBuilder argfilename;
            uint argelements;
            string fileName = Path.GetFileNameWithoutExtension(fileStr);
            string strPath = Path.GetDirectoryName(fileStr);
            int size = bArray.Length;
            fixed (byte* argdata = bArray)
            {
                argfilename = new StringBuilder(fileStr);
                argelements = (uint)bArray.Length;
                result = WriteByteArrayFile(argfilename, argelements, argdata);
            }
            if (result != 0)
            {
                return (byte)ERRORS.FAILED_TO_WRITE_TO_FILE;
            }
            else
            {
                return (byte)ERRORS.NO_ERROR;
            }
        }
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe byte WriteByteArrayFile(StringBuilder filename, uint elements, byte* data);

        /// <summary>
        /// Byte version of ReadFloatArray: sized by GetByteArrayFileSize, and null on a missing
        /// file or a nonzero native result.
        /// </summary>
        public unsafe byte[] ReadByteArray(string fileStr)
        {
            if (!File.Exists(fileStr))
            {
                return null;
            }
            byte[] bArray = new byte[(int)GetByteArrayFileSize(new StringBuilder(fileStr))];
            byte result;
            StringBuilder argfilename;
            uint argelements;
            fixed (byte* argdata = bArray)
            {
                argfilename = new StringBuilder(fileStr);
                argelements = (uint)bArray.Length;
                result = ReadByteArrayFile(argfilename, argelements, argdata);
            }
            if (result != 0)
            {
                return null;
            }
            return bArray;
        }
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern uint GetByteArrayFileSize(StringBuilder filename);
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe byte ReadByteArrayFile(StringBuilder filename, uint elements, byte* data);

        /// <summary>
        /// Reads into the caller's byte array using bArray.Length as the count and returns the
        /// native result unchanged, or FILE_NOT_FOUND when the file is missing.
        /// </summary>
        public unsafe byte ReadByteArray(string fileStr, byte[] bArray)
        {
            if (!File.Exists(fileStr))
            {
                return (byte)ERRORS.FILE_NOT_FOUND;
            }
            uint size = GetByteArrayFileSize(new StringBuilder(fileStr));
            byte result;
            StringBuilder argfilename;
            uint argelements;
            fixed (byte* argdata = bArray)
            {
                argfilename = new StringBuilder(fileStr);
                argelements = (uint)bArray.Length;
                result = ReadByteArrayFile(argfilename, argelements, argdata);
            }
            return result;
        }
    }
}
