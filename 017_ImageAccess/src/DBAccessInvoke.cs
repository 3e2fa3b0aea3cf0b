/**
*   @brief Image-access definition.
*/
using System;
using System.Runtime.InteropServices;
using System.Text;

using QUAVIREX.Common;

namespace ImageAccess
{
    /// <summary>
    /// @brief Invokes access to the compiled database access
    /// </summary>
    static public class DBAccessInvoke
    {
        #region Header (...)

        /// <summary>
        /// Every entry point in this class binds by method name to an export of the native DBAccess
        /// library with the cdecl convention. The library is only located when a method is first
        /// called, so a missing binary surfaces then as DllNotFoundException. StringBuilder
        /// arguments are marshalled as ANSI buffers, the DllImport default, and the native side may
        /// write back into them.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateHeaderFile(
            System.Text.StringBuilder filename,
            HeaderFileInfo fi,
            System.Text.StringBuilder dirname,
            out IntPtr status);

        /// <summary>
        /// Unlike CreateHeaderFile, which takes a HeaderFileInfo value, the header info here goes
        /// through a raw IntPtr. The caller owns that memory and must keep it valid for the call.
        /// The capacity of fileVersion sets how many characters the native side can return.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ReadHeaderFile(
            System.Text.StringBuilder filename,
            IntPtr pHeaderFileInfo,
            System.Text.StringBuilder fileVersion,
            out IntPtr status);

        /// <summary>
        /// The mutex handles travel as an IntPtr array, which is pinned and passed as a pointer to
        /// its first element with no length. numImgFiles is the only count the native side
        /// receives.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte PrepareChunkFiles(
            UInt16 numImgFiles,
            IntPtr[] chunkMutexArray);

        /// <summary>
        /// Takes only the handle and returns the native one-byte result unchanged.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte CloseHeaderFile(
            IntPtr pFile);

        /// <summary>
        /// Each Update call below takes the header handle as its first argument and returns one
        /// byte straight from the native code.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte UpdateHeaderFile(
            IntPtr pFile,
            UInt32 num_images);

        /// <summary>
        /// The UInt32 array is pinned for the call and passed as a bare pointer with no length, so
        /// its size has to match what the native side reads.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte Update3DHeaderFile(
            IntPtr pFile, UInt32[] stOlap);

        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte UpdateHeaderFileStructVersion(
            IntPtr pFile, UInt32 structVersion);

        /// <summary>
        /// Format and location both travel as single bytes, so callers must narrow any wider values
        /// before the call.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte UpdateHeaderCapFileInfo(
            IntPtr pFile, Byte capFormat, Byte capFileLocation);

        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte UpdateHeaderFileAcquisitionDevice(
            IntPtr pFile, UInt32 acqDevice);

        /// <summary>
        /// Enum arguments marshal as their underlying integer values. The three Byte arguments near
        /// the end travel as one-byte values, not as marshalled booleans. description is copied
        /// into an ANSI buffer for the call.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte UpdateHeaderFileProperties(
            IntPtr pFile, double focalLength, double distance,
            System.Text.StringBuilder description,
            enFrameOrientation appliedOrientation,
            UInt16 newWidth, UInt16 newHeight, enImageFormat format, double actualFramerate,
            double assetSpeed, UInt32 preTrrigerFrames, double prevFocalLength, double prevDistance,
            double prevSpeed,
            Byte varFramerate, Byte changedFlD, Byte distanceCalculated,
            double brightness);

        /// <summary>
        /// Has the same argument list as CreateHeaderFile but returns a UInt16 instead of a
        /// pointer, with status still coming back through the out parameter.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt16 GetRecordingType(
            System.Text.StringBuilder filename,
            HeaderFileInfo fi,
            System.Text.StringBuilder dirname,
            out IntPtr status);

        #endregion

        #region Chunk (...)

        /// <summary>
        /// Like OpenImageChunk and OpenImageChunkReadOnly, takes only the file name and returns a
        /// raw native pointer that .NET does not track or release.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateImageChunk(
            StringBuilder filename);

        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenImageChunk(
            StringBuilder filename);

        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenImageChunkReadOnly(
            StringBuilder filename);

        /// <summary>
        /// Pointer parameters are passed through without marshalling, so callers pin image buffers
        /// with fixed for the length of the call. byte_length is the only size the native side
        /// receives for imgBytes. The timestamp is split into an Int64 and a separate UInt32 part.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern Byte AddImage(
            IntPtr pFile,
            Byte* imgBytes,
            UInt32 byte_length,
            UInt32 image_index,
            Int64 time_stamp,
            UInt32 micro_seconds);

        /// <summary>
        /// Takes the same image arguments as AddImage, preceded by chunkMutex, a wait timeout and
        /// idxCurrentFile.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern Byte AddImage_Concurrent(
            IntPtr pFile,
            IntPtr chunkMutex,
            UInt32 timeout,
            UInt32 idxCurrentFile,
            Byte* imgBytes,
            UInt32 byte_length,
            UInt32 image_index,
            Int64 time_stamp,
            UInt32 micro_seconds);

        /// <summary>
        /// Uses the same mutex and timeout pair as AddImage_Concurrent, but takes no file index or
        /// timestamp, so only the bytes at image_index are passed.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern Byte UpdateImage(
            IntPtr pFile,
            IntPtr chunkMutex,
            UInt32 timeout,
            Byte* imgBytes,
            UInt32 byte_length,
            UInt32 image_index);

        /// <summary>
        /// The three trailing pointers are passed through as given, so each must be valid writable
        /// storage of its type, such as the address of a local taken inside an unsafe block.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern Byte ReadImageDetails(
            IntPtr pFile,
            IntPtr chunkMutex,
            UInt32 timeout,
            UInt32 image_index,
            UInt32 byte_length,
            UInt32* imgIdx,
            Int64* time_stamp,
            UInt32* micro_seconds);


        /// <summary>
        /// dataOut must point to at least byteArraySize writable bytes. The native side writes the
        /// full frame there.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern Byte ReadImage(
            IntPtr fchunkFile,
            IntPtr mutexHandle,
            UInt32 mutexTimeout,
            UInt32 imageIndex,
            Byte* dataOut,
            UInt32 byteArraySize,
            Int64* dataTime,
            UInt32* dataTimeExtra);

        /// <summary>
        /// Does the same read as ReadImage without the mutex handle and timeout, and the same
        /// buffer-size rule applies to dataOut.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern Byte ReadImageUnsafe(
            IntPtr fchunkFile,
            UInt32 imageIndex,
            Byte* dataOut,
            UInt32 byteArraySize,
            Int64* dataTime,
            UInt32* dataTimeExtra);

        /// <summary>
        /// Chunk closes come in two forms that match the reads: this one takes a mutex and timeout,
        /// while CloseImageChunkUnsafe takes only the handle.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte CloseImageChunk(
            IntPtr pFile,
            IntPtr chunkMutex,
            UInt32 timeout);

        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte CloseImageChunkUnsafe(
            IntPtr pFile);

        #region Median

        /// <summary>
        /// referenceBytes is a UInt16 pointer whose length travels separately in referenceLength.
        /// The header info comes in through a raw pointer, as with ReadHeaderFile.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern Byte ReadMedianFile(
            StringBuilder filename,
            IntPtr pReferenceFileInfo,
            UInt16* referenceBytes,
            UInt32 referenceLength, 
            StringBuilder fileVersion);
         
        /// <summary>
        /// Counterpart of ReadMedianFile for writing: the ReferenceFileInfo is passed as a managed
        /// value instead of a raw pointer.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern Byte CreateMedianFile( 
            StringBuilder filename,
            ReferenceFileInfo mfi,
            UInt16* reference_bytes,
            UInt32 referenceLength);

        #endregion

        /// <summary>
        /// The region is given by its origin x, y and its extent dim_x by dim_y. image_width and
        /// format are passed alongside it, and imgBytes with byte_length is a buffer the caller
        /// pins.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern Byte ReadImageRegionBytes(
            IntPtr pFile,
            IntPtr chunk_mutex,
            UInt32 timeout,
            UInt32 image_index,
            UInt32 x,
            UInt32 y,
            UInt32 dim_x,
            UInt32 dim_y,
            UInt32 image_width,
            UInt32 format,
            Byte* imgBytes,
            UInt32 byte_length,
            Int64* time_stamp,
            UInt32* micro_seconds);

        /// <summary>
        /// Does the same region read as ReadImageRegionBytes without the mutex handle and timeout.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern Byte ReadImageRegionBytesUnsafe(
            IntPtr pFile,
            UInt32 image_index,
            UInt32 x,
            UInt32 y,
            UInt32 dim_x,
            UInt32 dim_y,
            UInt32 image_width,
            UInt32 format,
            Byte* imgBytes,
            UInt32 byte_length,
            Int64* time_stamp,
            UInt32* micro_seconds);

        /// <summary>
        /// Takes no file handle. The source is the caller-supplied bytesToSearch buffer, which must
        /// stay pinned along with imgBytes for the call.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern Byte FindImageRegionBytesUnsafe(
            Byte* bytesToSearch,
            UInt32 image_index,
            UInt32 x,
            UInt32 y,
            UInt32 dim_x,
            UInt32 dim_y,
            UInt32 image_width,
            UInt32 format,
            Byte* imgBytes,
            UInt32 byte_length);

        #endregion

        #region Cap_v7 (...)
        /// <summary>
        /// CapOpen and C2POpen each take only a file name and return a raw pointer, and the Cap and
        /// C2P calls below take such a pointer as pFile.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CapOpen(
            StringBuilder filename);

        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr C2POpen(
            StringBuilder filename);

        /// <summary>
        /// Closes with a timeout but, unlike CloseImageChunk, takes no separate mutex handle.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern Byte CapClose(
            IntPtr pFile,
            UInt32 timeout);

        /// <summary>
        /// The caller must size result from CapImageSize for the same handle.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int CapRead(
            IntPtr pFile,
            UInt32 timeout,
            UInt32 address,
            Byte* result,
            out UInt64 timeStamp,
            out UInt32 microSeconds);

        /// <summary>
        /// The 12 and 8 variants differ only in the output element type: UInt16 for 12 and Byte for
        /// 8. rowBytes is a separate byte buffer passed alongside.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int CapReadRoi12(
            IntPtr pFile,
            UInt32 frameNum,
            UInt32 x,
            UInt32 y,
            UInt32 dim_x,
            UInt32 dim_y,
            Byte* rowBytes,
            UInt16* imgBytes);

        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int CapReadRoi8(
            IntPtr pFile,
            UInt32 frameNum,
            UInt32 x,
            UInt32 y,
            UInt32 dim_x,
            UInt32 dim_y,
            Byte* rowBytes,
            Byte* imgBytes);

        /// <summary>
        /// Has a signature identical to CapReadRoi12; only the export name differs.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int CapReadRoi12_band(
            IntPtr pFile,
            UInt32 frameNum,
            UInt32 x,
            UInt32 y,
            UInt32 dim_x,
            UInt32 dim_y,
            Byte* rowBytes,
            UInt16* imgBytes);

        /// <summary>
        /// Has a signature identical to CapReadRoi8; only the export name differs.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int CapReadRoi8_band(
            IntPtr pFile,
            UInt32 frameNum,
            UInt32 x,
            UInt32 y,
            UInt32 dim_x,
            UInt32 dim_y,
            Byte* rowBytes,
            Byte* imgBytes);

        /// <summary>
        /// The HeaderFileInfo goes by reference, so the native code can fill the caller's copy. The
        /// Boolean result marshals as a 4-byte Win32 BOOL, the default for bool returns.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean C2PGetMetadata(
            IntPtr pFile,
            ref HeaderFileInfo fi);

        /// <summary>
        /// The out parameters are marshalled as pointers to the caller's variables. imgBytes is a
        /// raw pointer and must stay pinned for the call.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int C2PReadAndPack(
            IntPtr pFile,
            UInt32 frameNum,
            Byte* imgBytes,
            out UInt64 timeStamp,
            out UInt32 microSeconds);

        /// <summary>
        /// Returns the size directly as a UInt32 for the given handle, with no status byte.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 C2PGetPackedSize(
            IntPtr pFile);

        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 CapImageSize(
            IntPtr pFile);

        /// <summary>
        /// CapMetadataSize, CapBitsPerPixel and CapSwapBytes take no handle, so their answers do
        /// not depend on any opened file.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 CapMetadataSize();
        
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CapBitsPerPixel();
        
        /// <summary>
        /// The Boolean return marshals as a 4-byte BOOL by default.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean CapSwapBytes();
        
        /// <summary>
        /// Buffers are IntPtr rather than typed pointers, so the call needs no unsafe context.
        /// Callers pass pinned or unmanaged addresses, and swapBytes marshals as a 4-byte BOOL.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ConvertCapImage8to8(
            IntPtr resultEight,
            IntPtr dataEight,
            UInt32 numPixels,
            Boolean  swapBytes);
        
        /// <summary>
        /// numPixels counts the output pixels. resultTwelve receives 16-bit output and so needs room
        /// for the wider result.
        /// </summary>
        [DllImport("DBAccess", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ConvertCapImage12to16(
            IntPtr resultTwelve,
            IntPtr dataTwelve,
            UInt32 numPixels,
            Boolean  swapBytes);

        #endregion
    }
}
