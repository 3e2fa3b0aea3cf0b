using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using LorraRex;
using LorraRex.ConvertImage;
using LorraRex.Convert;
using QUAVIREX.Common;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;
using System.Drawing;


namespace ImageAccess
{
    public partial class ImageFileAccess
    {
        /// <summary>
        /// Read a CAP-format recording frame into a preallocated 16-bit
        /// (ushort) Mat, mirroring some of the parent ReadImageWords behavior.
        /// Throws if the file is not a CAP, is stereo, or the Mat geometry does
        /// not match the recording properties. Read failures are returned as
        /// byte codes.
        /// </summary>
        /// <param name="imageIndex"></param>
        /// <param name="recProps"></param>
        /// <param name="dateTime"></param>
        /// <param name="frm_16"></param>
        /// <returns></returns>
        public byte ReadCapImageWords(uint imageIndex, RecordingProperties recProps, out DateTime dateTime, Mat frm_16)
        {
            if (!(recProps.IsCapFormat))
            {
                throw new System.Exception("ImageFileAccess.ReadCapImageWords called with recProps.IsCapFormat = false");
            }

            if (_stereo)
            {
                throw new System.Exception("ImageFileAccess.ReadCapImageWords called with _stereo = true");
            }

            if (recProps == null || frm_16 == null || frm_16.Depth != DepthType.Cv16U
                || frm_16.Width != recProps.Width || frm_16.Height != recProps.Height)
            {
                throw new System.Exception("ImageFileAccess.ReadImageWords - Image/Mat mismatch");
            }

            // _bytesPerImage is the size of one stored frame, so the pooled buffer can hold the
            // raw CAP frame before it is unpacked.
            uint nImageSize = _bytesPerImage;
            // The pool key names the buffer. The same key is used by the other CAP readers, so
            // each path must release the buffer on every return, including the early read-failure
            // return.
            byte[] imageBytes = BufferPool.Instance.GetU8Buffer("ifa_craw8", (int)nImageSize);

            long nLastUpdateUnixtime = 0;
            uint nLastUpdateUnixtimeMS = 0;
            dateTime = DateTime.MinValue;
            {
                ulong ret64 = 0;
                uint mSec = 0;
                unsafe
                {
                    fixed (byte* pBuff = imageBytes)
                    {
                        // CapRead reports failure as a value of zero or less. That failure becomes
                        // return code 2, separate from code 1, which the chunk readers use when a
                        // chunk is not open.
                        if (DBAccessInvoke.CapRead(_pCapFile, _capMutexTimeout, imageIndex, pBuff, out ret64, out mSec) <= 0)
                        {
                            // Release before the early return, or the pooled buffer stays checked
                            // out.
                            BufferPool.Instance.ReleaseBuffer(imageBytes);
                            return 2;
                        }
                        nLastUpdateUnixtime = (long)ret64;
                        nLastUpdateUnixtimeMS = (uint)mSec;
                    }
                }
            }

            // Bit depth and byte order come from the CAP library itself and not from recProps.
            // They are queried only after a successful read.
            int bitsPerPixel = DBAccessInvoke.CapBitsPerPixel();
            bool swapBytes = DBAccessInvoke.CapSwapBytes();
            var absoluteTime = ConvertImageData.ConvertFromUnix(nLastUpdateUnixtime);
            // TicksPerMillisecond is a long, so the uint millisecond field is widened before the
            // multiply and cannot overflow. For example, 500 gives 500 * 10000 / 1000 = 5000 ticks
            // added to the whole-second time.
            long adjustedTicks = absoluteTime.Ticks + (nLastUpdateUnixtimeMS * TimeSpan.TicksPerMillisecond / 1000);
            dateTime = new DateTime(adjustedTicks);

            if (bitsPerPixel == 8)
            {
                // 8-bit CAP: unpack to bytes, then widen to 16-bit into frm_16.
                byte[] tmp8 = BufferPool.Instance.GetU8Buffer("ifa_ccnv8", recProps.Width * recProps.Height);
                unsafe
                {
                    fixed (byte* pDst8 = tmp8)
                    fixed (byte* pSrc8 = imageBytes)
                    {
                        DBAccessInvoke.ConvertCapImage8to8((IntPtr)pDst8, (IntPtr)pSrc8, (uint)tmp8.Length, swapBytes);
                    }
                }
                // Widening writes straight into the Mat's native buffer. This relies on the
                // geometry check above, which ensures the Mat holds exactly Width * Height 16-bit
                // pixels.
                ConvertImageData.ConvertBytesEightToWordsSixteen(recProps.Width, recProps.Height, tmp8, frm_16.DataPointer);
                BufferPool.Instance.ReleaseBuffer(tmp8);
            }
            else if (bitsPerPixel == 12)
            {
                // 12-bit CAP packed → ushort
                ushort[] frm_16_arr = new ushort[recProps.Width * recProps.Height];
                unsafe
                {
                    fixed (ushort* p16 = frm_16_arr)
                    fixed (byte* p8 = imageBytes)
                    {
                        // The pixel count, not a byte count, is passed as the length. The packed
                        // source must therefore hold at least 1.5 bytes per pixel.
                        DBAccessInvoke.ConvertCapImage12to16((IntPtr)p16, (IntPtr)p8, (uint)frm_16_arr.Length, swapBytes);
                    }
                }
                frm_16.SetTo(frm_16_arr);
            }
            else
            {
                throw new System.Exception("ImageFileAccess.ReadCapImageWords unsupported CAP bit depth");
            }

            // Reached only after a successful read. The pooled raw buffer is released here once
            // the conversion is done.
            if (imageBytes != null)
            {
                BufferPool.Instance.ReleaseBuffer(imageBytes);
            }

            return 0;
        }

        // Random-access read of a display image. CAP-format recordings are
        // dispatched to ReadCapImageDisplayBytes; other files are read from the
        // open image chunks.
        public byte ReadImageDisplayBytes(uint imageIndex,
                                  RecordingProperties recProps,
                                  out DateTime dateTime,
                                  out byte[] displayBytes,
                                  bool colToGray = false)
        {
            // CAP recordings are handled before the stereo and format checks, so those checks
            // apply only to chunk-file recordings.
            if (recProps.IsCapFormat)
            {
                return ReadCapImageDisplayBytes(imageIndex, recProps, out dateTime, out displayBytes, colToGray);
            }
            if (_stereo)
            {
                throw new System.Exception("ImageFileAccess.ReadImageDisplayBytes called with _stereo = true");
            }
            if (recProps.ImageFormat == enImageFormat.Raw_16)
            {
                throw new System.Exception("ImageFileAccess.ReadImageDisplayBytes - Raw_16 format not supported");
            }
            // Images are split across chunk files of _imagesInEachFile images each. For example,
            // with 1000 per file, index 2500 is chunk 2 at position 500 inside that chunk.
            ushort chunk = (ushort)(imageIndex / _imagesInEachFile);
            // A chunk index beyond the opened chunk list is reported as code 1, with null output
            // and a MinValue time, rather than thrown.
            if (_imgFilePtrList == null || _imgFilePtrList.Count <= chunk)
            {
                dateTime = DateTime.MinValue;
                displayBytes = null;
                return 1;// Unable to open file. Perhaps file does not exist.
            }
            IntPtr imgFilePtr = IntPtr.Zero;
            imgFilePtr = _imgFilePtrList[chunk];
            long nLastUpdateUnixtime = 0;
            uint nLastUpdateUnixtimeMS = 0;
            uint nImageSize = _bytesPerImage;
            byte[] imageBytes = null;
            byte ret = 0;
            uint indexInChunk = imageIndex % _imagesInEachFile;

            // A new array is allocated on every call here, unlike the CAP paths, which use the
            // buffer pool.
            imageBytes = new byte[nImageSize];

            unsafe
            {
                fixed (byte* pBuff = imageBytes)
                {
                    ret = DBAccessInvoke.ReadImage(imgFilePtr, _chunkMutexList[chunk], _chunkMutexTimeout, indexInChunk, pBuff, nImageSize, &nLastUpdateUnixtime, &nLastUpdateUnixtimeMS);
                }
            }
            // A non-zero code from the native read is passed back to the caller unchanged. The out
            // values are still assigned because C# requires it.
            if (ret != 0)
            {
                dateTime = DateTime.MinValue;
                displayBytes = null;
                return ret;
            }

            var absoluteTime = ConvertImageData.ConvertFromUnix(nLastUpdateUnixtime);
            long adjustedTicks = absoluteTime.Ticks + (nLastUpdateUnixtimeMS * TimeSpan.TicksPerMillisecond / 1000);
            dateTime = new DateTime(adjustedTicks);

            // Bayer data is first widened to 16-bit words so the demosaic step has one input form,
            // whether the source is 12-bit or 8-bit.
            if (recProps.IsBayerImages)
            {
                ushort[] imageWords = null;

                if (recProps.ImageFormat == enImageFormat.Raw_12)
                {
                    imageWords = ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled((ushort)recProps.Width, (ushort)recProps.Height, imageBytes);
                }
                else
                {
                    imageWords = ConvertImageData.ConvertBytesEightToWordsSixteenPooled((ushort)recProps.Width, (ushort)recProps.Height, imageBytes);
                }

                if (colToGray)
                {
                    // Frame orientation is applied during the Bayer conversion, so the returned
                    // bytes are already oriented.
                    displayBytes = ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytes((ushort)recProps.Width, (ushort)recProps.Height, (int)(recProps.FrameOrientationApplied), imageWords);
                }
                else
                {
                    displayBytes = ConvertBayerImageData.ConvertBayerWordsSixteenToColorImageBytes((ushort)recProps.Width, (ushort)recProps.Height, (int)(recProps.FrameOrientationApplied), imageWords);
                }
            }
            else
            {
                if (recProps.ImageFormat == enImageFormat.Raw_12)
                {
                    // Non-Bayer 12-bit data is reduced straight to one byte per pixel, with no
                    // thresholds passed.
                    displayBytes = ConvertImageData.ConvertBytesTwelveToBytesEight((ushort)recProps.Width, (ushort)recProps.Height, imageBytes);
                }
                else
                {
                    // Non-Bayer 8-bit data is returned as a copy, so the caller owns the result.
                    displayBytes = new byte[imageBytes.Length];
                    // Since both imageBytes and displayBytes are the same size,
                    //   copy all bytes in imageBytes to the output buffer
                    System.Buffer.BlockCopy(imageBytes, 0, displayBytes, 0, imageBytes.Length);
                }
            }

            return ret;
        }

        // CAP-aware random-access read for CAP-format recordings.
        // CAP bit depth drives selection:
        //   bitsPerPixel == 8  → write directly to destination bytes
        //   bitsPerPixel == 12 → convert 12→16, then down to 8-bit display bytes
        // Other bit depths throw. Called only when recProps.IsCapFormat == true.
        // Read failures are returned as byte codes.
        public byte ReadCapImageDisplayBytes(uint imageIndex,
                                          RecordingProperties recProps,
                                          out DateTime dateTime,
                                          out byte[] displayBytes,
                                          bool colToGray = false)
        {
            if (!(recProps.IsCapFormat))
            {
                throw new System.Exception("ImageFileAccess.ReadCapImageDisplayBytes called with props.IsCapFormat = false");
            }

            // Unlike ReadCapImageWords, this path checks for an open CAP handle before reading,
            // and throws if none is open.
            if (_pCapFile == IntPtr.Zero)
            {
                throw new System.Exception("ImageFileAccess.ReadCapImageDisplayBytes called with _pCapFile == IntPtr.Zero");
            }

            uint nImageSize = _bytesPerImage;
            // This uses the same pool key as the other CAP readers. The buffer is released on both
            // the failure path and the success path below.
            byte[] imageBytes = BufferPool.Instance.GetU8Buffer("ifa_craw8", (int)nImageSize);

            long nLastUpdateUnixtime = 0;
            uint nLastUpdateUnixtimeMS = 0;
            dateTime = DateTime.MinValue;
            displayBytes = null;
            {
                ulong ret64 = 0;
                uint mSec = 0;
                unsafe
                {
                    fixed (byte* pBuff = imageBytes)
                    {
                        if (DBAccessInvoke.CapRead(_pCapFile, _capMutexTimeout, imageIndex, pBuff, out ret64, out mSec) <= 0)
                        {
                            BufferPool.Instance.ReleaseBuffer(imageBytes);
                            return 2;
                        }
                        nLastUpdateUnixtime = (long)ret64;
                        nLastUpdateUnixtimeMS = (uint)mSec;
                    }
                }
            }

            int bitsPerPixel = DBAccessInvoke.CapBitsPerPixel();
            bool swapBytes = DBAccessInvoke.CapSwapBytes();
            var absoluteTime = ConvertImageData.ConvertFromUnix(nLastUpdateUnixtime);
            long adjustedTicks = absoluteTime.Ticks + (nLastUpdateUnixtimeMS * TimeSpan.TicksPerMillisecond / 1000);
            dateTime = new DateTime(adjustedTicks);

            if (bitsPerPixel == 8)
            {
                // fast path: straight buffer copy, bytes to bytes 
                displayBytes = new byte[recProps.Width * recProps.Height];
                unsafe
                {
                    fixed (byte* pDst = displayBytes)
                    fixed (byte* pSrc = imageBytes)
                    {
                        DBAccessInvoke.ConvertCapImage8to8((IntPtr)pDst, (IntPtr)pSrc, (uint)displayBytes.Length, swapBytes);
                    }
                }
            }
            else if (bitsPerPixel == 12)
            {
                // slower path: convert from 12 to 16-bit, downshift to 8-bit buffer
                ushort[] tmpU16 = BufferPool.Instance.GetU16Buffer("ifa_ccnv16", recProps.Width * recProps.Height);
                unsafe
                {
                    fixed (ushort* pDst16 = tmpU16)
                    fixed (byte* pSrc8 = imageBytes)
                    {
                        DBAccessInvoke.ConvertCapImage12to16((IntPtr)pDst16, (IntPtr)pSrc8, (uint)tmpU16.Length, swapBytes);
                    }
                }
                // Only this 12-bit CAP path applies the recording's low and high thresholds when
                // reducing to 8 bits. The 8-bit path copies values through unchanged.
                displayBytes = ConvertImageData.ConvertWordsSixteenToBytesEightPooled((ushort)recProps.Width, (ushort)recProps.Height, tmpU16, recProps.Threshold_Low, recProps.Threshold_High);
                BufferPool.Instance.ReleaseBuffer(tmpU16);
            }
            else
            {
                throw new System.Exception("ImageFileAccess.ReadCapImage unsupported CAP bit depth");
            }

            if (imageBytes != null)
            {
                BufferPool.Instance.ReleaseBuffer(imageBytes);
            }

            return 0;
        }

        // Random-access read into a preallocated 8-bit Emgu Mat.
        // CAP-format frames are dispatched through ReadCapImageDisplayBytes.
        public byte ReadImageDisplayBytes(uint imageIndex,
                                  RecordingProperties recProps,
                                  out DateTime dateTime,
                                  Mat frm_8)
        {
            if (recProps.IsCapFormat)
            {
                // This overload dispatches to the Mat version of the CAP reader, which performs
                // its own geometry check.
                return ReadCapImageDisplayBytes(imageIndex, recProps, out dateTime, frm_8);
            }
            if (_stereo)
            {
                throw new System.Exception("ImageFileAccess.ReadImageDisplayBytes called with _stereo = true");
            }
            if (recProps.ImageFormat == enImageFormat.Raw_16)
            {
                throw new System.Exception("ImageFileAccess.ReadImageDisplayBytes - Raw_16 format not supported");
            }

            // The Mat must be 8-bit and exactly the recording's Width x Height. The writes below
            // go straight into its buffer, with no resize.
            if (recProps == null || frm_8 == null || frm_8.Depth != DepthType.Cv8U
                || frm_8.Width != recProps.Width || frm_8.Height != recProps.Height)
            {
                throw new System.Exception("ImageFileAccess.ReadImageDisplayBytes - Image/Mat mismatch");
            }

            ushort chunk = (ushort)(imageIndex / _imagesInEachFile);
            if (_imgFilePtrList == null || _imgFilePtrList.Count <= chunk)
            {
                dateTime = DateTime.MinValue;
                // This only clears the local parameter. The caller's Mat is left untouched, and
                // the caller should rely on the return code.
                frm_8 = null;
                return 1;// Unable to open file. Perhaps file does not exist.
            }
            IntPtr imgFilePtr = IntPtr.Zero;
            imgFilePtr = _imgFilePtrList[chunk];
            long nLastUpdateUnixtime = 0;
            uint nLastUpdateUnixtimeMS = 0;
            uint nImageSize = _bytesPerImage;
            byte[] imageBytes = null;
            byte ret = 0;
            uint indexInChunk = imageIndex % _imagesInEachFile;

            imageBytes = new byte[nImageSize];
            unsafe
            {
                fixed (byte* pBuff = imageBytes)
                {
                    ret = DBAccessInvoke.ReadImage(imgFilePtr, _chunkMutexList[chunk], _chunkMutexTimeout, indexInChunk, pBuff, nImageSize, &nLastUpdateUnixtime, &nLastUpdateUnixtimeMS);
                }
            }
            // On a read error the Mat is not written, so it keeps whatever pixels it held before.
            if (ret != 0)
            {
                dateTime = DateTime.MinValue;
                return ret;
            }

            var absoluteTime = ConvertImageData.ConvertFromUnix(nLastUpdateUnixtime);
            long adjustedTicks = absoluteTime.Ticks + (nLastUpdateUnixtimeMS * TimeSpan.TicksPerMillisecond / 1000);
            dateTime = new DateTime(adjustedTicks);

            if (recProps.ImageFormat == enImageFormat.Raw_12)
            {
                // The 12-to-8 conversion writes directly into the Mat's native data pointer.
                ConvertImageData.ConvertBytesTwelveToBytesEight((ushort)recProps.Width, (ushort)recProps.Height, imageBytes, frm_8.DataPointer);
            }
            else
            {
                // SetTo copies the raw bytes, which assumes an 8-bit frame of _bytesPerImage equal
                // to Width * Height.
                frm_8.SetTo(imageBytes);
            }

            return ret;
        }

        // CAP-aware random-access read into a preallocated 8-bit Emgu Mat.
        // Called by ReadImageDisplayBytes when recProps.IsCapFormat == true.
        // Mirrors the Emgu overload's argument order and Mat geometry check.
        // CAP bit depth drives selection:
        //   bitsPerPixel == 8  → write directly into frm_8
        //   bitsPerPixel == 12 → convert 12→16, then down to 8-bit into frm_8
        // Other bit depths throw. Read failures are returned as byte codes.
        public byte ReadCapImageDisplayBytes(uint imageIndex,
                                          RecordingProperties recProps,
                                          out DateTime dateTime,
                                          Mat frm_8)
        {
            if (!(recProps.IsCapFormat))
            {
                throw new System.Exception("ImageFileAccess.ReadCapImageDisplayBytes called with props.IsCapFormat = false");
            }

            if (_pCapFile == IntPtr.Zero)
            {
                throw new System.Exception("ImageFileAccess.ReadCapImageDisplayBytes called with _pCapFile == IntPtr.Zero");
            }

            if (recProps == null || frm_8 == null || frm_8.Depth != DepthType.Cv8U
                    || frm_8.Width != recProps.Width || frm_8.Height != recProps.Height)
            {
                throw new System.Exception("ImageFileAccess.ReadImageDisplayBytes - Image/Mat mismatch");
            }

            uint nImageSize = _bytesPerImage;
            byte[] imageBytes = BufferPool.Instance.GetU8Buffer("ifa_craw8", (int)nImageSize);

            long nLastUpdateUnixtime = 0;
            uint nLastUpdateUnixtimeMS = 0;
            dateTime = DateTime.MinValue;
            {
                ulong ret64 = 0;
                uint mSec = 0;
                unsafe
                {
                    fixed (byte* pBuff = imageBytes)
                    {
                        if (DBAccessInvoke.CapRead(_pCapFile, _capMutexTimeout, imageIndex, pBuff, out ret64, out mSec) <= 0)
                        {
                            BufferPool.Instance.ReleaseBuffer(imageBytes);
                            return 2;
                        }
                        nLastUpdateUnixtime = (long)ret64;
                        nLastUpdateUnixtimeMS = (uint)mSec;
                    }
                }
            }

            int bitsPerPixel = DBAccessInvoke.CapBitsPerPixel();
            bool swapBytes = DBAccessInvoke.CapSwapBytes();
            var absoluteTime = ConvertImageData.ConvertFromUnix(nLastUpdateUnixtime);
            long adjustedTicks = absoluteTime.Ticks + (nLastUpdateUnixtimeMS * TimeSpan.TicksPerMillisecond / 1000);
            dateTime = new DateTime(adjustedTicks);

            // The pixel count is passed to the native converters as the element count for both the
            // source and the destination.
            int pixelCount = (int)(recProps.Width * recProps.Height);

            if (bitsPerPixel == 8)
            {
                unsafe
                {
                    fixed (byte* pSrc = imageBytes)
                    {
                        // 8-bit CAP frames are unpacked straight into the Mat's own buffer. No
                        // intermediate array is used.
                        DBAccessInvoke.ConvertCapImage8to8(
                            (IntPtr)frm_8.DataPointer,
                            (IntPtr)pSrc,
                            (uint)pixelCount,
                            swapBytes);
                    }
                }
            }
            else if (bitsPerPixel == 12)
            {
                // Convert 12-bit CAP → 16-bit words then down to bytes
                byte[] scratch16 = BufferPool.Instance.GetU8Buffer("ifa_ccnv8", 2 * recProps.Width * recProps.Height);
                unsafe
                {
                    fixed (byte* pScratch = scratch16)
                    fixed (byte* pSrc = imageBytes)
                    {
                        DBAccessInvoke.ConvertCapImage12to16(
                            (IntPtr)pScratch,
                            (IntPtr)pSrc,
                            (uint)pixelCount,
                            swapBytes);
                    }
                }
                // Unlike the array overload, this reduction passes no thresholds.
                frm_8.SetTo(ConvertImageData.ConvertBytesSixteenToBytesEight(recProps.Width, recProps.Height, scratch16));
                BufferPool.Instance.ReleaseBuffer(scratch16);
            }
            else
            {
                throw new System.Exception("ImageFileAccess.ReadCapImage unsupported CAP bit depth");
            }

            if (imageBytes != null)
            {
                BufferPool.Instance.ReleaseBuffer(imageBytes);
            }

            return 0;
        }

        /// <summary>
        /// Read a raw image from already open image chunk file. Does not read image data
        /// but only the Unixtime, MilliSecond and ActImageIndex (see out parameter below)
        /// </summary>
        /// <param name="imageIndex">Zeroth-based image index</param>
        /// <param name="recProps">Current recording properties</param>
        /// <param name="actImageIndex">Actual image index. From start, or UINT_MAX</param>
        /// <param name="dateTime">Date/time of when image was originally recorded</param>
        /// <returns>0, no error, else see RecordingError for non-zero codes</returns>
        public byte ReadRawImageDetails(UInt32 imageIndex, RecordingProperties recProps, out UInt32 actImageIndex, out DateTime dateTime)
        {
            // The image data is not read. Only the actual index and the timestamp come back, and
            // they are UInt32.MaxValue and MinValue on failure.
            return ReadRawImageDetailsInternal(imageIndex, recProps, out actImageIndex, out dateTime);
        }


        /// <summary>
        /// Read a raw image from already open image chunk file. Returns raw bytes as stored
        /// in the recording (e.g. packed 12bit image bytes).
        /// </summary>
        /// <param name="imageIndex"></param>
        /// <param name="recProps"></param>
        /// <param name="dateTime"></param>
        /// <param name="imageBytes"></param>
        /// <returns></returns>
        public byte ReadRawImage(UInt32 imageIndex, RecordingProperties recProps, out DateTime dateTime, out Byte[] imageBytes)
        {
            // The array is sized from _bytesPerImage, which is the stored, packed frame size.
            imageBytes = new byte[_bytesPerImage];
            return ReadRawImageInternal(imageIndex, recProps, out dateTime, imageBytes);
        }



        #region ReadRawImageROI
        /// <summary>
        /// Read an ROI from already open image chunk file.
        /// </summary>
        /// <param name="imageIndex"></param>
        /// <param name="recProps"></param>
        /// <param name="roiPoint"></param>
        /// <param name="roiSize"></param>
        /// <param name="dateTime"></param>
        /// <param name="imageOut"></param>
        /// <returns></returns>
        public byte ReadRawImageROI(UInt32 imageIndex, RecordingProperties recProps, Point roiPoint, Size roiSize, out DateTime dateTime, out Image<Gray, Byte> imageOut)
        {
            return ReadRawImageInternalROI(imageIndex, recProps, roiPoint, roiSize, out dateTime, out imageOut);
        }


        /// <summary>
        /// Read a raw image into existing array from already open image chunk file.
        /// </summary>
        /// <param name="imageIndex"></param>
        /// <param name="recProps"></param>
        /// <param name="dateTime"></param>
        /// <param name="imageBytes"></param>
        /// <returns></returns>
        public byte ReadRawImageIntoExistingByteArray(UInt32 imageIndex, RecordingProperties recProps, out DateTime dateTime, Byte[] imageBytes)
        {
            // The supplied array is pinned and filled in place. It must be at least _bytesPerImage
            // bytes long, because that size is what the native read is given.
            if (imageBytes == null)
            {
                throw new System.Exception("imageBytes cannot be null");
            }

            return ReadRawImageInternal(imageIndex, recProps, out dateTime, imageBytes);
        }


        /// <summary>
        /// Read a raw image pair into existing arrays from already open image chunk file.
        /// </summary>
        /// <param name="imageIndex"></param>
        /// <param name="recProps"></param>
        /// <param name="dateTimeL"></param>
        /// <param name="dateTimeR"></param>
        /// <param name="imageBytesL"></param>
        /// <param name="imageBytesR"></param>
        /// <returns></returns>
        public byte ReadRawImagePairIntoExistingByteArrays(UInt32 imageIndex, RecordingProperties recProps, out DateTime dateTimeL, out DateTime dateTimeR, Byte[] imageBytesL, Byte[] imageBytesR)
        {
            // Both buffers are required, even when only one side is wanted.
            if ((imageBytesL == null) || (imageBytesR == null))
            {
                throw new System.Exception("imageBytes cannot be null");
            }

            return ReadRawImagePairInternal(imageIndex, recProps, out dateTimeL, out dateTimeR, imageBytesL, imageBytesR);
        }
        #endregion ReadRawImageROI

        // ------------------
        // Internal Helpers
        // ------------------
        #region internal helpers
        /// <summary>
        /// Given a properly opened image chunk file, read details of requested image but not actual image data
        /// </summary>
        /// <param name="imageIndex">Zeroth-based index of requested image</param>
        /// <param name="recProps">Current recording properties</param>
        /// <param name="actImageIndex">Actual image index, or UINT_MAX is invalid</param>
        /// <param name="dateTime">Date/time of when image was originally recorded</param>
        /// <returns>Zero if no error, else see RecordingError for non-zero codes</returns>
        internal unsafe byte ReadRawImageDetailsInternal(UInt32 imageIndex, RecordingProperties recProps, out UInt32 actImageIndex, out DateTime dateTime)
        {
            // The details read exists only for chunk files. CAP recordings throw here instead of
            // being dispatched.
            if (recProps.IsCapFormat)
            {
                throw new System.Exception("ImageFileAccess.ReadRawImageDetailsInternal is not CAP aware");
            }

            if (_stereo)
            {
                throw new System.Exception("ImageFileAccess.ReadRawImageDetailsInternal called with _stereo = true");
            }

            // Same chunk split as the full read. The cast to ushort limits the number of
            // addressable chunks to 65536.
            ushort chunk = (ushort)(imageIndex / _imagesInEachFile);

            if (_imgFilePtrList == null || _imgFilePtrList.Count <= chunk)
            {
                actImageIndex = UInt32.MaxValue;
                dateTime = DateTime.MinValue;
                return 1;// Unable to open file. Perhaps file does not exist.
            }
            IntPtr imgFilePtr = IntPtr.Zero;
            imgFilePtr = _imgFilePtrList[chunk];

            long nLastUpdateUnixtime = 0;
            uint nIndexInChunk = imageIndex % _imagesInEachFile;
            uint nLastUpdateUnixtimeMS;
            uint nActIndex;
            byte ret = 0;
            // _bytesPerImage is passed so the native side can locate the frame inside the chunk
            // without reading its pixels.
            ret = DBAccessInvoke.ReadImageDetails(imgFilePtr, _chunkMutexList[chunk], _chunkMutexTimeout, nIndexInChunk, _bytesPerImage, &nActIndex, &nLastUpdateUnixtime, &nLastUpdateUnixtimeMS);
            if (ret != 0)
            {
                actImageIndex = UInt32.MaxValue;
                dateTime = DateTime.MinValue;
                return ret;
            }

            actImageIndex = nActIndex;

            // Convert DateTime
            try
            {
                // A timestamp that ConvertFromUnix or the DateTime constructor cannot represent is
                // turned into MinValue, and the method still returns 0.
                dateTime = ConvertImageData.ConvertFromUnix(nLastUpdateUnixtime);
                // The result is marked as UTC. The CAP paths build their DateTime without a Kind.
                dateTime = new DateTime(dateTime.Ticks + nLastUpdateUnixtimeMS * TimeSpan.TicksPerMillisecond / 1000, DateTimeKind.Utc);
            }
            catch (Exception e)
            {
                dateTime = DateTime.MinValue;
            }
            return 0;
        }


        /// <summary>
        /// Given a properly opened image chunk file, read back a specific image.
        /// CAP-format files are read through ReadCapImageToRawPackedInternal.
        /// </summary>
        /// <param name="imageIndex">Zeroth-based index of requested image</param>
        /// <param name="recProps">Current recording properties</param>
        /// <param name="dateTime">Date/time of when image was originally recorded</param>
        /// <param name="imageBytes">Output packed image bytes</param>
        /// <returns>Zero if no error, else see RecordingError for non-zero codes</returns>
        internal unsafe byte ReadRawImageInternal(UInt32 imageIndex, RecordingProperties recProps, out DateTime dateTime, Byte[] imageBytes)
        {
            if (recProps.IsCapFormat)
            {
                // CAP recordings are read and packed into the same layout as chunk images, so
                // callers of ReadRawImage see one format.
                return ReadCapImageToRawPackedInternal(imageIndex, recProps, out dateTime, imageBytes);
            }
            if (_stereo)
            {
                throw new System.Exception("ImageFileAccess.ReadRawImageInternal called with _stereo = true");
            }
            ushort chunk = (ushort)(imageIndex / _imagesInEachFile);
            if (_imgFilePtrList == null || _imgFilePtrList.Count <= chunk)
            {
                dateTime = DateTime.MinValue;
                // Setting this parameter to null has no effect on the caller's array. Only the
                // return code 1 signals the failure.
                imageBytes = null;
                return 1;// Unable to open file. Perhaps file does not exist.
            }
            IntPtr imgFilePtr = IntPtr.Zero;
            imgFilePtr = _imgFilePtrList[chunk];

            long nLastUpdateUnixtime = 0;
            uint nIndexInChunk = imageIndex % _imagesInEachFile;
            uint nLastUpdateUnixtimeMS;
            byte ret = 0;
            // The caller's array is pinned for the duration of the native read only.
            fixed (Byte* pBuff = imageBytes)
            {
                ret = DBAccessInvoke.ReadImage(imgFilePtr, _chunkMutexList[chunk], _chunkMutexTimeout, nIndexInChunk, pBuff, _bytesPerImage, &nLastUpdateUnixtime, &nLastUpdateUnixtimeMS);
            }
            if (ret != 0)
            {
                dateTime = DateTime.MinValue;
                return ret;
            }

            // Convert DateTime
            try
            {
                dateTime = ConvertImageData.ConvertFromUnix(nLastUpdateUnixtime);
                dateTime = new DateTime(dateTime.Ticks + nLastUpdateUnixtimeMS * TimeSpan.TicksPerMillisecond / 1000, DateTimeKind.Utc);
            }
            catch (Exception e)
            {
                dateTime = DateTime.MinValue;
            }
            return 0;
        }


        /// <summary>
        /// Get the packed image size in bytes for the currently open CAP file,
        /// or 0 if no CAP file is open.
        /// </summary>
        public UInt32 GetCapPackedSize()
        {
            // Returns 0 when no CAP file is open, so a caller can use 0 to mean "not a CAP
            // recording".
            if (_pCapFile != IntPtr.Zero)
            {
                return DBAccessInvoke.C2PGetPackedSize(_pCapFile);
            }
            return 0;
        }

        /// <summary>
        /// CAP-aware internal read. Reads from the open CAP handle and packs
        /// the frame into the caller's byte array.
        /// </summary>
        internal unsafe byte ReadCapImageToRawPackedInternal(UInt32 imageIndex, RecordingProperties recProps, out DateTime dateTime, Byte[] imageBytes)
        {
            if (!(recProps.IsCapFormat))
            {
                throw new System.Exception("ImageFileAccess.ReadCapImageToRawPackedInternal called with props.IsCapFormat = false");
            }

            if (_stereo)
            {
                throw new System.Exception("ImageFileAccess.ReadCapImageToRawPackedInternal called with _stereo = true");
            }

            long nLastUpdateUnixtime = 0;
            uint nLastUpdateUnixtimeMS = 0;
            dateTime = DateTime.MinValue;

            byte ret = 0;
            fixed (Byte* pBuff = imageBytes)
            {
                ulong tmpTime = 0;
                uint tmpMS = 0;
                // Any non-zero native status is narrowed to a byte and returned as-is.
                ret = (byte)DBAccessInvoke.C2PReadAndPack(_pCapFile, imageIndex, pBuff, out tmpTime, out tmpMS);
                if (ret != 0)
                {
                    // The early return leaves dateTime at MinValue, which was set above for this
                    // case.
                    return ret;
                }
                nLastUpdateUnixtime = (long)tmpTime;
                nLastUpdateUnixtimeMS = (uint)tmpMS;
            }

            // Queried for parity with ReadCapImageWords; C2PReadAndPack already
            // produces the packed layout, so no further conversion is done here.
            int bitsPerPixel = DBAccessInvoke.CapBitsPerPixel();
            bool swapBytes = DBAccessInvoke.CapSwapBytes();

            try
            {
                dateTime = ConvertImageData.ConvertFromUnix(nLastUpdateUnixtime);
                // Out-of-range times are caught below and reported as MinValue, with a return of
                // 0.
                dateTime = new DateTime(dateTime.Ticks + nLastUpdateUnixtimeMS * TimeSpan.TicksPerMillisecond / 1000);
            }
            catch (Exception e)
            {
                dateTime = DateTime.MinValue;
            }
            return 0;
        }


        /// <summary>
        /// Read a region of interest of an image from the open image chunk files.
        /// </summary>
        /// <param name="imageIndex"></param>
        /// <param name="recProps"></param>
        /// <param name="roiPoint"></param>
        /// <param name="roiSize"></param>
        /// <param name="dateTime"></param>
        /// <param name="imageOut"></param>
        /// <param name="ignoreThreshold">if false, bytes in input array will be thresholded</param>
        /// <returns></returns>
        internal unsafe byte ReadRawImageInternalROI(UInt32 imageIndex, RecordingProperties recProps, Point roiPoint, Size roiSize, out DateTime dateTime, out Emgu.CV.Image<Emgu.CV.Structure.Gray, Byte> imageOut, Boolean ignoreThreshold=true)
        {
            if (recProps.IsCapFormat)
            {
                throw new System.Exception("ImageFileAccess.ReadRawImageInternalROI is not CAP aware");
            }

            if (_stereo)
            {
                throw new System.Exception("ImageFileAccess.ReadRawImageInternalROI called with _stereo = true");
            }

            // A chunk index beyond the opened chunk list gives code 1 with a null image, as in the
            // full-frame read.
            ushort chunk = (ushort)(imageIndex / _imagesInEachFile);
            if (_imgFilePtrList == null || _imgFilePtrList.Count <= chunk)
            {
                dateTime = DateTime.MinValue;
                imageOut = null;
                return 1;// Unable to open file. Perhaps file does not exist.
            }
            IntPtr imgFilePtr = IntPtr.Zero;
            imgFilePtr = _imgFilePtrList[chunk];

            long nLastUpdateUnixtime = 0;
            uint nIndexInChunk = imageIndex % _imagesInEachFile;
            uint nLastUpdateUnixtimeMS;
            byte ret = 0;

            // Each ROI row is rounded up to a multiple of 4 bytes. For example, a width of 10
            // becomes 12, and a width of 8 stays 8.
            int iModWidth = roiSize.Width;
            if ((roiSize.Width % 4) != 0)
            {
                iModWidth += (4 - (roiSize.Width % 4));
            }

            // create array size 1.5x area for 12bit; 1x area for 8bit
            byte[] baFramesRoi;
            // Buffer size follows the stored format. Raw_8 uses one byte per pixel. Raw_12 uses
            // 1.5 bytes per pixel, so a 12 x 5 padded ROI needs 90 bytes.
            switch (recProps.ImageFormat)
            {
                case enImageFormat.Raw_8:
                    baFramesRoi = new byte[iModWidth * roiSize.Height];
                    break;
                case enImageFormat.Raw_12:
                    baFramesRoi = new byte[(UInt32)(iModWidth * roiSize.Height * 1.5)];
                    break;
                default:
                    // dateTime is assigned before the throw only because C# requires out values to
                    // be set.
                    dateTime = DateTime.MinValue;
                    throw new System.NotImplementedException(string.Format("ReadRawImageROI unsupported format '{0}'", recProps.ImageFormat));
            }

            fixed (Byte* pBuff = baFramesRoi)
            {
                // The requested, unpadded width is passed together with the full image width
                // (recProps.Width), so the native side can step across source rows. The output
                // rows land in the padded buffer.
                ret = DBAccessInvoke.ReadImageRegionBytes(imgFilePtr, _chunkMutexList[chunk], _chunkMutexTimeout, nIndexInChunk,
                    (uint)roiPoint.X,
                    (uint)roiPoint.Y,
                    (uint)roiSize.Width,
                    (uint)roiSize.Height,
                    recProps.Width, 
                    (uint)recProps.ImageFormat,
                    pBuff, _bytesPerImage, &nLastUpdateUnixtime, &nLastUpdateUnixtimeMS);
            }
            if (ret != 0)
            {
                dateTime = DateTime.MinValue;
                imageOut = null;
                return ret;
            }


            Byte[] imgData = null;

            if (recProps.IsBayerImages)
            {
                ushort[] imageWords = null;

                if (recProps.ImageFormat == enImageFormat.Raw_12)
                {
                    // Conversions here use the padded width, because that is the row length of
                    // baFramesRoi.
                    imageWords = ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled((ushort)iModWidth, (ushort)roiSize.Height, baFramesRoi);
                }
                else if (recProps.ImageFormat == enImageFormat.Raw_8)
                {
                    imageWords = ConvertImageData.ConvertBytesEightToWordsSixteenPooled((ushort)iModWidth, (ushort)roiSize.Height, baFramesRoi);
                }

                // With ignoreThreshold left at its default of true, no thresholding is done.
                // Public callers reach only that default.
                if (!ignoreThreshold)
                {
                    imageWords = ConvertImageData.ThresholdWordsSixteenToWordsSixteen((ushort)iModWidth, (ushort)roiSize.Height, imageWords, recProps.Threshold_Low, recProps.Threshold_High);
                }

                // Bayer ROIs are always returned as grayscale.
                imgData = ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytes((ushort)iModWidth, (ushort)roiSize.Height, (int)(recProps.FrameOrientationApplied), imageWords);
            }
            else if (!ignoreThreshold)
            {
                if (recProps.ImageFormat == enImageFormat.Raw_12)
                {
                    imgData = ConvertImageData.ConvertBytesTwelveToBytesEight((ushort)iModWidth, (ushort)roiSize.Height, baFramesRoi, recProps.Threshold_Low, recProps.Threshold_High);
                }
                else
                {
                    imgData = ConvertImageData.ThresholdBytesEightToBytesEight((ushort)iModWidth, (ushort)roiSize.Height, baFramesRoi, recProps.Threshold_Low, recProps.Threshold_High);
                }
            } 
            else
            {
                // Raw_8 without thresholding hands the read buffer straight to the image, with no
                // copy.
                imgData = recProps.ImageFormat == enImageFormat.Raw_12 ? ConvertImageData.ConvertBytesTwelveToBytesEight((ushort)iModWidth, (ushort)roiSize.Height, baFramesRoi) : baFramesRoi;
            }

            // Convert DateTime
            try
            {
                dateTime = ConvertImageData.ConvertFromUnix(nLastUpdateUnixtime);
                dateTime = new DateTime(dateTime.Ticks + nLastUpdateUnixtimeMS * TimeSpan.TicksPerMillisecond / 1000, DateTimeKind.Utc);
            }
            catch (Exception e)
            {
                dateTime = DateTime.MinValue;
            }

            // Image uses the 4-byte padded width; crop back to the requested ROI size.
            Image<Gray, byte> tmpImage = new Image<Gray, byte>(iModWidth, roiSize.Height);
            tmpImage.Bytes = imgData;
            // Copy honors the ROI, so imageOut is exactly roiSize and does not share memory with
            // tmpImage.
            tmpImage.ROI = new Rectangle(0, 0, roiSize.Width, roiSize.Height);
            imageOut = tmpImage.Copy();
            return 0;
        }
        #endregion internal helpers


        /// <summary>
        /// Update the header with the total image count, and close the image file.
        /// </summary>
        /// <param name="totalImages">Total images in chunk</param>
        public void UpdateAndCloseImageFile(uint totalImages)
        {
            // If the header cannot be opened, the update is silently skipped and the image file is
            // left open.
            if (_pHeaderFile == IntPtr.Zero)
            {
                if (OpenHeaderFile(out _) != 0)
                {
                    // Unable to open header file
                    return;
                }
            }
            // The image count is written before CloseImageFile, because closing also closes the
            // header handle.
            DBAccessInvoke.UpdateHeaderFile(_pHeaderFile, totalImages);
            CloseImageFile();
        }



        /// <summary>
        /// Update the 3d information in the header of the image header file.
        /// </summary>
        /// <param name="stOlapRonL">Region of intersection between left and right images</param>
        public void Update3DHeaderFile(Rectangle stOlapRonL)
        {
            if (_pHeaderFile == IntPtr.Zero)
            {
                if (OpenHeaderFile(out _) != 0)
                {
                    // Unable to open header file
                    return;
                }
            }
            // The rectangle is passed to the native side as an array of uint values.
            uint[] uVal = RectangleToArray(stOlapRonL);
            DBAccessInvoke.Update3DHeaderFile(_pHeaderFile, uVal);
        }


        /// <summary>
        /// Update the header properties of the image header file.
        /// </summary>
        /// <param name="recProps">RecordingProperties that contains the new values to update</param>
        public void UpdateHeaderProperties(RecordingProperties recProps, Boolean shouldUpdateBrightness = false)
        {
            if (_pHeaderFile == IntPtr.Zero)
            {
                if (OpenHeaderFile(out _) != 0)
                {
                    // Unable to open header file
                    return;
                }
            }

            // The description is passed through a StringBuilder for the native call.
            StringBuilder userDescription = new StringBuilder(recProps.UserDescription);
            byte variableFrameRate = (byte)(recProps.VariableFramerate ? 1 : 0);
            // The ChangedHeaderValues flags are narrowed to a single byte.
            byte changedValues = (byte)(recProps.ChangedHeaderValues);
            DBAccessInvoke.UpdateHeaderFileProperties(
                _pHeaderFile,
                recProps.FocalLength,
                recProps.Distance,
                userDescription,
                recProps.FrameOrientationApplied,
                recProps.Width,
                recProps.Height,
                recProps.ImageFormat,
                recProps.ActualFramerate,
                recProps.AssetSpeed,
                recProps.PreTriggerImages,
                recProps.PreviousFocalLength,
                recProps.PreviousDistance,
                recProps.PreviousAssetSpeed,
                variableFrameRate,
                changedValues,
                recProps.DistanceCalculated,
                shouldUpdateBrightness ? recProps.Brightness : -1.0);

            // Unlike the other header updates, this one closes the header afterwards. The next
            // update will reopen it.
            if (_pHeaderFile != IntPtr.Zero)
            {
                DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
                _pHeaderFile = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Update the header file field that identifies which struct version was written to this
        /// recording file.
        /// </summary>
        /// <param name="structVersion">Value from HEADER_FILE_STRUCT_VERSION_*</param>
        public void UpdateHeaderFileStructVersion(UInt32 structVersion)
        {
            if (_pHeaderFile == IntPtr.Zero)
            {
                if (OpenHeaderFile(out _) != 0)
                {
                    // Unable to open header file
                    return;
                }
            }
            DBAccessInvoke.UpdateHeaderFileStructVersion(_pHeaderFile, structVersion);
        }




        /// <summary>
        /// Update the header file with the CAP file information.
        /// </summary>
        /// <param name="capFormat">CapFormat</param>
        /// <param name="capFileLocation">CapFileLocation</param>
        public void UpdateHeaderCapFileInfo(Byte capFormat, Byte capFileLocation)
        {
            if (_pHeaderFile == IntPtr.Zero)
            {
                if (OpenHeaderFile(out _) != 0)
                {
                    // Unable to open header file
                    return;
                }
            }
            DBAccessInvoke.UpdateHeaderCapFileInfo(_pHeaderFile, capFormat, capFileLocation);
        }



        /// <summary>
        /// Update the header file field that records the acquisition device kind, so users can
        /// review what kind of device produced a recording.
        /// </summary>
        /// <param name="acqDevice">Acquisition device kind.</param>
        public void UpdateHeaderFileAcquisitionDevice(enAcquisitionDevice acqDevice)
        {
            if (_pHeaderFile == IntPtr.Zero)
            {
                if (OpenHeaderFile(out _) != 0)
                {
                    // Unable to open header file
                    return;
                }
            }
            DBAccessInvoke.UpdateHeaderFileAcquisitionDevice(_pHeaderFile, (uint)acqDevice);
        }



        /// <summary>
        /// Close all open image chunk files and their associated mutexes.
        /// </summary>
        protected void CloseAllImageChunks()
        {
            // Every chunk is closed together with its mutex. A null mutex list passes IntPtr.Zero
            // for each chunk.
            for (int i = 0; i < _imgFilePtrList.Count; i++)
            {
                IntPtr imgMutexPtr = IntPtr.Zero;
                if (_chunkMutexList != null)
                {
                    imgMutexPtr = _chunkMutexList[i];
                }
                DBAccessInvoke.CloseImageChunk(_imgFilePtrList[i], imgMutexPtr, _chunkMutexTimeout);
            }
            // After this, any chunk read returns code 1 until the chunks are opened again.
            _imgFilePtrList.Clear();
            _openFilename = null;
        }


        /// <summary>
        /// Close the image file, header file, and any other annillary structures.
        /// </summary>
        public void CloseImageFile()
        {
            // Chunks are closed first, then the header, then the CAP handle. Each handle is zeroed
            // so that a second call does nothing.
            CloseAllImageChunks();

            if (_pHeaderFile != IntPtr.Zero)
            {
                DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
                _pHeaderFile = IntPtr.Zero;
            }

            if (_pCapFile != IntPtr.Zero)
            {
                DBAccessInvoke.CapClose(_pCapFile, _capMutexTimeout);
                _pCapFile = IntPtr.Zero;
                _capFilename = null;
            }

            // Any exception from the file query is swallowed, so closing never throws here.
            try
            {
                if (_currFilename != null)
                {
                    FileInfo info = new FileInfo(_currFilename);
                    if (info.Exists)
                    {
                        long fileSize = info.Length;
                        long headerSize = Marshal.SizeOf(typeof(HeaderFileInfo));
                    }
                }
            }
            catch (Exception exp)
            {
            }
        }


        /// <summary>
        /// Delete from the file's drive the current recording, its folder and its contents, and its container folder.
        /// </summary>
        /// <param name="wait">
        /// If true, the directory is deleted right away. If false, the delete is done in a new thread,
        /// tracked by the _directoryDeleteCtrl.DeleteInProgress property.
        /// </param>
        public void DeleteCurrentRecording(Boolean wait=true)
        {
            // CloseImageFile also clears _openFilename through CloseAllImageChunks.
            if (null != _openFilename)
            {
                CloseImageFile();
                if (null != _openFilename)
                {
                    _openFilename = null;
                }
            }

            // The header is closed even if no image file was open, so the header file can be
            // deleted.
            if (_pHeaderFile != IntPtr.Zero)
            {
                DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
                _pHeaderFile = IntPtr.Zero;
            }

            if (_currFilename == null)
                return;

            // This code tries to not delete the wrong thing.
            bool shouldDelete = false;
            // The recording is deleted only when its file title equals _baseFilename and also
            // equals the last segment of _directoryName. For example, a file titled Run1 inside a
            // folder named Run1 qualifies. Any mismatch, or an empty name, returns without
            // deleting anything.
            if (_currFilename != null && _currFilename.Length > 0
                                      && _directoryName != null && _directoryName.Length > 0
                                      && _baseFilename != null && _baseFilename.Length > 0)
            {
                // Get the file name without the directory or the extension
                String strTitleNoExt = Path.GetFileNameWithoutExtension(_currFilename);

                // Split the directory into its parts
                String[] dirStr = _directoryName.Split(new char[]{Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar});

                if (strTitleNoExt != null && dirStr != null && strTitleNoExt == _baseFilename && dirStr[dirStr.Length - 1] == strTitleNoExt)
                {
                    shouldDelete = true;
                }
            }

            if (!shouldDelete)
                return;

            if (_directoryDeleteCtrl == null)
            {
                _directoryDeleteCtrl = new DirectoryDeleteCtrl();
            }

            // The header file is always deleted on the calling thread, even when the folder delete
            // runs in the background.
            if (File.Exists(_currFilename))
            {
                File.Delete(_currFilename);
            }

            if (Directory.Exists(_directoryName))
            {
                if (wait)
                {
                    // This is a recursive delete of the whole recording folder. It can throw if
                    // any file inside is still in use.
                    Directory.Delete(_directoryName, true);
                }
                else
                {
                    // The lock makes the in-progress check and the directory hand-off atomic. A
                    // second background delete started while one is running throws instead of
                    // queuing.
                    lock (_directoryDeleteCtrl)
                    {
                        if (_directoryDeleteCtrl.DeleteInProgress)
                        {
                            throw new System.Exception("ImageFileAccess.DeleteCurrentRecording - Deletion already in progress");
                        }
                        _directoryDeleteCtrl.DirectoryName = _directoryName;
                    }
                    // The thread reads the directory name from _directoryDeleteCtrl and is not
                    // joined, so this method returns before the folder is gone.
                    Thread deleteThread = new Thread(DoDirectoryDelete);
                    deleteThread.Start(); // runs in the background; not joined
                }
            }
        }
    }
}
