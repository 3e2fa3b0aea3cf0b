/*
 * Wraps a native block file. CreateFile or OpenFile stores a native handle, AddBlock and ReadBlock
 * pass that handle with a pinned buffer and a block index, and CloseFile releases it. A zero
 * handle means no file is open, and the block methods then return COULD_NOT_OPEN_FROM_FILE without
 * calling native code. One instance holds one handle at a time; each Create or Open call
 * overwrites it, even when the native call fails and returns zero.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using LorraRex;

namespace ImageAccess
{
	public class BlockFileAccess
	{
		// defines
		private const uint MAX_FILE_BYTES = 2147483647;

		// properties
		private static QUAVIREX_log _logger;
		private uint _imagesInCurrentFile;
		private uint _imagesInEachFile;
		private UInt16 _totalFiles;
		private uint _bytesPerImage;
		private string _filename;
        /// <summary>
        /// Native handle for the open file; IntPtr.Zero when none is open.
        /// </summary>
        private IntPtr _pFile_handle;
        private const int SPARE_BYTES = 1108;
        private const int MAX_FILTERS = 100;
        private const int IMAGE_HEADER_LENGTH = 16;

        // constructor
        public BlockFileAccess()
        {
        }

        public BlockFileAccess(QUAVIREX_log logger)
        {
            // assign function pointer to logger
            _logger = logger;

        }

        // public

        public QUAVIREX_log Logger
        {
            get { return _logger; }
        }

        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr CreateBlockFile(StringBuilder filename);
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr OpenBlockFile(StringBuilder filename);
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe byte AddBlockToFile(IntPtr pFile, byte* block, uint block_length, uint block_index);
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe byte ReadBlockFromFile(IntPtr pFile, uint block_index, byte* block, uint block_length);
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern byte CloseBlockFile(IntPtr pFile);

        /// <summary>
        /// Refuses an existing path and returns FILE_EXISTS; a zero handle from the native create
        /// becomes GENERIC_FILE_ERROR.
        /// </summary>
        public byte CreateFile(string fileStr)
        {
            // check if file already exists
            if (File.Exists(fileStr))
            {
                return (byte)ERRORS.FILE_EXISTS;
            }
            //open and create file
            _filename = fileStr;
            _pFile_handle = CreateBlockFile(new StringBuilder(_filename));
            if (_pFile_handle == IntPtr.Zero)
            {
                return (byte)ERRORS.GENERIC_FILE_ERROR;
            }
            return (byte)ERRORS.NO_ERROR;
        }

        /// <summary>
        /// The reverse precondition of CreateFile: the path must already exist, or the result is
        /// FILE_NOT_FOUND.
        /// </summary>
        public byte OpenFile(string fileStr)
        {
            if (!File.Exists(fileStr))
            {
                return (byte)ERRORS.FILE_NOT_FOUND;
            }
            //open existing file
            _filename = fileStr;
            _pFile_handle = OpenBlockFile(new StringBuilder(_filename));
            if (_pFile_handle == IntPtr.Zero)
            {
                return (byte)ERRORS.GENERIC_FILE_ERROR;
            }
            return (byte)ERRORS.NO_ERROR;
        }

        /// <summary>
        /// With no file open the result is an error code, but a null or empty block throws instead.
        /// The block's full length is written at the given index, and the native result is returned
        /// unchanged.
        /// </summary>
        public unsafe byte AddBlock(byte[] block, uint index)
        {
            //check file is open
            if (_pFile_handle == IntPtr.Zero)
            {
                return (byte)ERRORS.COULD_NOT_OPEN_FROM_FILE;
            }
            byte result;
            if (block == null || block.Length == 0)
            {
                throw new Exception("block has no data");
            }
            fixed (byte* pBlock = block)
            {
                result = AddBlockToFile(_pFile_handle, pBlock, (uint)block.Length, index);
            }
            return result;
        }

        public unsafe byte ReadBlock(uint index, uint block_length, byte[] block)
        {
            //check file is open
            if (_pFile_handle == IntPtr.Zero)
            {
                return (byte)ERRORS.COULD_NOT_OPEN_FROM_FILE;
            }
            // The buffer must be exactly block_length bytes long, for example a 4096-byte array
            // with block_length 4096; a null buffer or any mismatch returns BAD_BLOCK before
            // native code runs.
            if (block == null || block.Length != block_length)
            {
                return (byte)ERRORS.BAD_BLOCK;
            }
            byte result;
            fixed (byte* pBlock = block)
            {
                result = ReadBlockFromFile(_pFile_handle, index, pBlock, block_length);
            }
            return result;
        }

        /// <summary>
        /// Does nothing when no file is open. Resetting the handle to zero after closing makes
        /// later block calls return an error and makes a second CloseFile do nothing.
        /// </summary>
        public void CloseFile()
        {
            if (_pFile_handle == IntPtr.Zero)
            {
                return;
            }

            CloseBlockFile(_pFile_handle);
            //reset file pointer & properties
            _pFile_handle = new IntPtr();
        }
    }
}
