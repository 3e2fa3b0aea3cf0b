/*
 * Reads recorded frames back out of chunked image files or a CAP file and turns them into
 * displayable 8-bit data: GDI+ Bitmaps, raw byte arrays, or cropped Emgu CV gray images of a
 * region of interest. A global image index is split into a chunk number (imageIndex /
 * _imagesInEachFile) and a position inside that chunk. The mutex-guarded readers use the handle
 * and mutex already held in _imgFilePtrList and _chunkMutexList, while the Unsafe readers open the
 * chunk file themselves and close it afterwards on a background task. Pixels then pass through
 * similar stages: bit-depth conversion, optional thresholding with props.Threshold_Low and
 * Threshold_High, Bayer demosaicing when props.IsBayerImages is set, and wrapping into the output
 * type. CAP recordings go to separate readers that ask DBAccessInvoke for bit depth and byte order
 * after each read, and timestamps are built from a whole-second value plus a sub-second count
 * returned by the native read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Text;


using System.Runtime.InteropServices;

using System.Drawing;

using QUAVIREX.Common;

namespace ImageAccess
{
    public partial class ImageFileAccess
    {

        /// <summary>
        /// Read the image from the file and convert it to a Bitmap.
        /// Returns the DateTime from UNIX time converted to local time.
        /// </summary>
        /// <param name="imageIndex">0-based index of image to read.</param>
        /// <param name="props">The recording properties holding the bit depth and pixel format to use.</param>
        /// <param name="ignoreThreshold">Whether to apply threshold when converting to 8-bit Bytes.</param>
        /// <param name="dateTime">Should be set to a meaningful DateTime on success.</param>
        /// <param name="image">Bitmap built from the image data.</param>
        /// <returns>
        /// 0x00 CmdSuccessful<br />
        /// 0x02 ErrUserMemoryAccessViolation — Output buffer too small<br />
        /// 0x07 ErrDrivemapMutexTimeout — Mutex read timeout<br />
        /// 0xff CmdBufferOverflow — Unknown error<br />
        /// <br /><br />
        /// Pim Namespace:<br />
        /// 0x01 No Such Feature<br />
        /// 0x03 Error Create Event<br />
        /// 0x04 Invalid Read<br />
        /// 0x05 Invalid Write<br />
        /// 0x06 AutoRetry<br />
        /// 0x07 Mutex Creation Failed<br />
        /// 0x08 Invalid File Id<br />
        /// 0x09 General Exception<br />
        /// </returns>
        public unsafe byte ReadImage(uint imageIndex, RecordingProperties props,
            bool ignoreThreshold, out DateTime dateTime, out Bitmap image, Boolean colToGray = false)
        {
            // CAP recordings do not use the chunk list; the request goes to ReadCapImage without
            // colToGray, so CAP frames come back as the 8-bit bitmap built there and skip the
            // stereo crop at the end of this method.
            if (props.IsCapFormat)
            {
                return ReadCapImage(imageIndex, props, ignoreThreshold, out dateTime, out image);
            }
            // Splits the global index into a chunk number; with 2000 images per file, imageIndex
            // 4500 gives listIndex 2 and, below, imageIndexInChunk 500.
            ushort listIndex = (ushort)(imageIndex / _imagesInEachFile);

            // Guards against a chunk that has no entry in the open-chunk list, or a list that was
            // never built: returns 1 with a MinValue time and a null image instead of indexing
            // past the end.
            if (_imgFilePtrList == null || _imgFilePtrList.Count <= listIndex)
            {
                //out parameters
                dateTime = DateTime.MinValue;
                image = null;
                return 1; // Pim.ErrorCodes.General_Exception;
            }

            IntPtr fileHandlerPtr = IntPtr.Zero;
            //pull the correct file pointer from the fileHandlerPtr list
            fileHandlerPtr = _imgFilePtrList[listIndex];

            byte[] rawImage8Bit = new byte[_bytesPerImage];
            ushort[] rawImage16Bit = null;
            long unix = 0;
            uint unixMS = 0;
            uint imageIndexInChunk = imageIndex % this._imagesInEachFile;
            byte ret = 0;

            if (props.IsBayerImages)
            {
                // For Bayer data stored as 16-bit words the frame is read straight into a ushort
                // array of half as many elements, reached as bytes through the pointer cast; no
                // widening follows, because neither the 12-bit nor the 8-bit branch below matches
                // this format.
                if (props.ImageFormat == enImageFormat.ImageFormat16BitMonochrome)  //for later
                {
                    rawImage16Bit = new ushort[_bytesPerImage / 2];

                    fixed (ushort* imagePtr = rawImage16Bit)
                    {
                        // The handle, the chunk's mutex from _chunkMutexList and
                        // _chunkMutexTimeout all go to the native reader together; a mutex timeout
                        // or any other failure comes back as a non-zero code and the buffer is not
                        // used.
                        ret = DBAccessInvoke.ReadImage(
                            fileHandlerPtr, _chunkMutexList[listIndex],
                            _chunkMutexTimeout, imageIndexInChunk,
                            (byte*)imagePtr,
                            _bytesPerImage, &unix, &unixMS);
                    }
                }
                else
                {
                    rawImage8Bit = new byte[_bytesPerImage];

                    fixed (byte* imagePtr = rawImage8Bit)
                    {
                        ret = DBAccessInvoke.ReadImage(
                            fileHandlerPtr, _chunkMutexList[listIndex],
                            _chunkMutexTimeout, imageIndexInChunk,
                            imagePtr,
                            _bytesPerImage, &unix, &unixMS);
                    }
                }
                //out parameters
                if (ret != 0)
                {
                    // On a failed read both outputs get defined empty values before the native
                    // code is returned unchanged.
                    dateTime = DateTime.MinValue;
                    image = null;
                    return ret; // Smart_Manta_API.Defines.CmdReturn.ErrDrivemapMutexTimeout | Smart_Manta_API.Defines.CmdReturn.ErrUserMemoryAccessViolation;
                }
                    
                // 12-bit and 8-bit Bayer frames are widened to one 16-bit word per pixel, so the
                // threshold and demosaic steps below work on a single layout whatever the stored
                // depth.
                if (props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome)
                {
                    //watch how this conversion is done later on.
                    rawImage16Bit = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(props.Width, props.Height, rawImage8Bit);
                }
                else if (props.ImageFormat == enImageFormat.ImageFormat8BitMonochrome)
                {
                    rawImage16Bit = LorraRex.Convert.ConvertImageData.ConvertBytesEightToWordsSixteenPooled(props.Width, props.Height, rawImage8Bit);
                }

                // Thresholding is applied to the words before demosaicing, using
                // props.Threshold_Low and props.Threshold_High, so the colour or gray conversion
                // sees the clipped values.
                if (!ignoreThreshold)
                {
                    rawImage16Bit = LorraRex.Convert.ConvertImageData.ThresholdWordsSixteenToWordsSixteen(props.Width, props.Height, rawImage16Bit, props.Threshold_Low, props.Threshold_High);
                }
                // colToGray picks the grayscale demosaic, otherwise a colour Bitmap is produced;
                // both receive props.FrameOrientationApplied, so any orientation handling happens
                // here and not in the stereo crop below.
                if (colToGray)
                {
                    image = (Bitmap)LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImage(props.Width, props.Height, (int)props.FrameOrientationApplied, rawImage16Bit);
                }
                else
                {
                    image = (Bitmap)LorraRex.ConvertImage.
                    ConvertBayerImageData.ConvertBayerWordsSixteenToColorImage
                    (props.Width, props.Height, (int)props.FrameOrientationApplied, rawImage16Bit);
                }

            }
            else
            {
                // Monochrome path: the stored bytes are read as they are and then reduced to one
                // byte per pixel for BuildBitmap.
                rawImage8Bit = new byte[_bytesPerImage];

                fixed (byte* imagePtr = rawImage8Bit)
                {
                    ret = DBAccessInvoke.ReadImage(
                        fileHandlerPtr, _chunkMutexList[listIndex],
                        _chunkMutexTimeout, imageIndexInChunk,
                        imagePtr,
                        _bytesPerImage, &unix, &unixMS);
                }
                //out parameters
                if (ret != 0)
                {
                    dateTime = DateTime.MinValue;
                    image = null;
                    return ret; // Smart_Manta_API.Defines.CmdReturn.ErrDrivemapMutexTimeout | Smart_Manta_API.Defines.CmdReturn.ErrUserMemoryAccessViolation;
                }
                byte[] thresholdedBytes;
                if (!ignoreThreshold)
                {
                    // With thresholds every format goes through a call that also applies
                    // Threshold_Low and Threshold_High; 16- and 12-bit data are reduced to 8 bits
                    // in the same step, and 8-bit data is rewritten by
                    // ThresholdBytesEightToBytesEight.
                    if (props.ImageFormat == enImageFormat.ImageFormat16BitMonochrome)
                    {
                        thresholdedBytes = LorraRex.Convert.ConvertImageData.ConvertBytesSixteenToBytesEight(props.Width, props.Height, rawImage8Bit, props.Threshold_Low, props.Threshold_High);
                    }
                    else if (props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome)
                    {
                        thresholdedBytes = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(props.Width, props.Height, rawImage8Bit, props.Threshold_Low, props.Threshold_High);
                    }
                    else
                    {
                        thresholdedBytes = LorraRex.Convert.ConvertImageData.ThresholdBytesEightToBytesEight(props.Width, props.Height, rawImage8Bit, props.Threshold_Low, props.Threshold_High);
                    }

                }
                else
                {
                    //QUAVIREX is discarding thresholds - you are good to ignore thresholds for sure.
                    if (props.ImageFormat == enImageFormat.ImageFormat16BitMonochrome)
                    {
                        thresholdedBytes = LorraRex.Convert.ConvertImageData.ConvertBytesSixteenToBytesEight(props.Width, props.Height, rawImage8Bit);
                    }
                    else if (props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome)
                    {
                        thresholdedBytes = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(props.Width, props.Height, rawImage8Bit);
                    }
                    else
                    {
                        // 8-bit data without thresholds needs no conversion, so the raw read
                        // buffer itself becomes the bitmap source.
                        thresholdedBytes = rawImage8Bit;
                    }
                }

                // BuildBitmap gets props.Width and props.Height, so the converted buffer has to
                // match that frame size.
                image = BuildBitmap(props.Width, props.Height, thresholdedBytes);

            }
            try
            {
                // The native read returned a whole-second value in unix and a sub-second count in
                // unixMS; ConvertFromUnix turns the first into a DateTime.
                dateTime = LorraRex.Convert.ConvertImageData.ConvertFromUnix(unix);
                // Adds (unixMS * 10000) / 1000 ticks to that second; for unixMS = 250 this is
                // 2,500,000 / 1000 = 2500 ticks.
                dateTime = new DateTime(dateTime.Ticks + ((long)unixMS * 10000) / 1000);
            }
            catch (Exception)
            {
                // Any failure here, such as a tick count outside the DateTime range, gives the
                // default DateTime instead of an exception, and the image is still returned.
                dateTime = new DateTime();
            }
            // Stereo frames are cropped to props.StereoOverlapRonL with Bitmap.Clone, keeping the
            // source pixel format; dateTime is already set by this point.
            if (props.IsStereo)
            {
                if (!props.StereoOverlapRonL.IsEmpty)
                {
                    try
                    {
                        // Bitmap.Clone throws when the rectangle does not fit inside the bitmap;
                        // that case ends in a null image and code 4.
                        image = image.Clone(props.StereoOverlapRonL, image.PixelFormat);
                    }
                    catch (Exception)
                    {
                        image = null;
                        return 4;
                    }
                }
                else
                {
                    // this is where we are wiping out the images
                    image = null;
                    // An empty overlap rectangle also ends in a null image and code 4, so a stereo
                    // recording with no overlap set never yields a bitmap from this method.
                    return 4;
                }
            }
            // Code 0 is reached only after a successful read and, for stereo recordings, a
            // successful crop.
            return 0;
        }

        /// <summary>
        /// Entry point for CAP frames; all work, including buffer pooling and timestamp assembly,
        /// happens in ReadCapImagePooled.
        /// </summary>
        public byte ReadCapImage(uint imageIndex, RecordingProperties props,
            bool ignoreThreshold, out DateTime dateTime, out Bitmap image)
        {
            return ReadCapImagePooled(imageIndex, props, ignoreThreshold, out dateTime, out image);
        }

            /// <summary>
            /// Reads one CAP frame into pooled buffers, reduces it to 8 bits per pixel according to
            /// the bit depth the native CAP reader reports, and returns a Bitmap plus timestamp.
            /// </summary>
            public unsafe byte ReadCapImagePooled(uint imageIndex, RecordingProperties props,
            bool ignoreThreshold, out DateTime dateTime, out Bitmap image)
        {
            // Calling this for a non-CAP recording, or while _pCapFile is still zero, surfaces as
            // an exception rather than a return code.
            if (!props.IsCapFormat) { throw new Exception("ImageFileAccess.ReadCapImage called with props.IsCapFormat = false"); }
            if (_pCapFile == IntPtr.Zero) { throw new Exception("ImageFileAccess.ReadCapImage called with _pCapFile == IntPtr.Zero"); }

            // read the 8-bit raw data from the file
            byte[] rawImage8Bit = LorraRex.BufferPool.Instance.GetU8Buffer("ifa_craw8",(int)_bytesPerImage);

            // read first to get the timestamp
            long unix = 0;
            uint unixMS = 0;
            // Outputs are set before the read so the early return on a failed CapRead leaves them
            // defined.
            dateTime = DateTime.MinValue;
            image = null;

            ulong frame_no;
            uint wrdiff;
            fixed (byte* imgptr = rawImage8Bit)
            {
                // CapRead fills the rented raw buffer; a result of zero or less hands that buffer
                // back to the pool before returning 2, so no rented array stays out on this path.
                if (DBAccessInvoke.CapRead(_pCapFile, _capMutexTimeout, imageIndex, imgptr,
                    out frame_no, out wrdiff) <= 0)
                {
                    LorraRex.BufferPool.Instance.ReleaseBuffer(rawImage8Bit);
                    return 2;
                }
                // frame_no becomes the seconds value and wrdiff the sub-second count used for the
                // timestamp below.
                unix = (long)frame_no;
                unixMS = (uint)wrdiff;
            }

            // get the format information
            int bpp = DBAccessInvoke.CapBitsPerPixel();
            // Bit depth and byte swapping are asked of the native side after the read, with no
            // file argument, and decide how the raw bytes are unpacked below.
            bool swap = DBAccessInvoke.CapSwapBytes();

            byte[] thresholdedBytes;
            // 8-bit frames are copied into a Width*Height buffer by ConvertCapImage8to8, with byte
            // order set by swap; the length passed is the intermediate buffer's size.
            if (bpp == 8)
            {
                byte[] intermediateBytes = LorraRex.BufferPool.Instance.GetU8Buffer("ifa_ccnv8",props.Width * props.Height);
                fixed (byte* intimgbytes = intermediateBytes, 
                    cnvimgBytes = rawImage8Bit)
                {
                    DBAccessInvoke.ConvertCapImage8to8(
                        (IntPtr)intimgbytes, (IntPtr)cnvimgBytes, (uint)intermediateBytes.Length, swap);
                }
                
                // With thresholds a new pooled result is produced, so the intermediate buffer goes
                // back at once; without them the intermediate buffer itself becomes the result and
                // is released after BuildBitmap.
                if (!ignoreThreshold)
                {
                    thresholdedBytes = LorraRex.Convert.ConvertImageData.ThresholdBytesEightToBytesEightPooled(props.Width, props.Height, intermediateBytes, props.Threshold_Low, props.Threshold_High);
                    LorraRex.BufferPool.Instance.ReleaseBuffer(intermediateBytes);
                }
                else
                {
                    thresholdedBytes = intermediateBytes;
                }
            }
            else if (bpp == 12)
            {
                // 12-bit frames are unpacked to two bytes per pixel, so a 640 x 480 frame needs
                // 614,400 bytes, and then reduced to a new one-byte-per-pixel pooled buffer, which
                // lets the intermediate buffer be released on both branches.
                byte[] intermediateBytes = LorraRex.BufferPool.Instance.GetU8Buffer("ifa_ccnv12",
                    2 * props.Width * props.Height);
                fixed (byte* intimgbytes = intermediateBytes,
                    cnvimgBytes = rawImage8Bit)
                {
                    DBAccessInvoke.ConvertCapImage12to16(
                        (IntPtr)intimgbytes, (IntPtr)cnvimgBytes, (uint)intermediateBytes.Length, swap);
                }
                
                if (!ignoreThreshold)
                {
                    thresholdedBytes = LorraRex.Convert.ConvertImageData.ConvertBytesSixteenToBytesEightPooled(props.Width, props.Height, intermediateBytes, props.Threshold_Low, props.Threshold_High);
                }
                else
                {
                    thresholdedBytes = LorraRex.Convert.ConvertImageData.ConvertBytesSixteenToBytesEightPooled(props.Width, props.Height, intermediateBytes);
                }
                LorraRex.BufferPool.Instance.ReleaseBuffer(intermediateBytes);
            }
            else
            {
                // Any other reported bit depth throws.
                throw new Exception("ImageFileAccess.ReadCapImage unsupported CAP bit depth");
            }

            // The 8-bit buffer is returned to the pool straight after BuildBitmap, so it may be
            // used only during that call.
            image = BuildBitmap(props.Width, props.Height, thresholdedBytes);
            LorraRex.BufferPool.Instance.ReleaseBuffer(thresholdedBytes);

            // release this memory now that it's read and manipulated
            LorraRex.BufferPool.Instance.ReleaseBuffer(rawImage8Bit);

            // Same timestamp assembly as ReadImage: seconds from frame_no plus (wrdiff * 10000) /
            // 1000 ticks, with the default DateTime on failure.
            try
            {
                dateTime = LorraRex.Convert.ConvertImageData.ConvertFromUnix(unix);
                dateTime = new DateTime(dateTime.Ticks + ((long)unixMS * 10000) / 1000);
            }
            catch (Exception)
            {
                dateTime = new DateTime();
            }
            // CAP frames get no stereo crop, so code 0 follows any successful read and conversion.
            return 0;
        }

        /// <summary>
        /// Read the image from the file and convert it to a Bitmap.
        /// Returns the DateTime from UNIX time converted to local time.
        /// </summary>
        /// <param name="imageIndex">0-based index of image to read.</param>
        /// <param name="props">The recording properties holding the bit depth and pixel format to use.</param>
        /// <param name="ignoreThreshold">Whether to apply threshold when converting to 8-bit Bytes.</param>
        /// <param name="dateTime">Should be set to a meaningful DateTime on success.</param>
        /// <param name="image">Bitmap built from the image data.</param>
        /// <returns>
        /// ErrUserMemoryAccessViolation — Output buffer too small<br />
        /// ErrDrivemapMutexTimeout — Mutex read timeout<br />
        /// CmdBufferOverflow — Unknown error<br />
        /// </returns>
        public unsafe byte ReadImageUnsafe(uint imageIndex, RecordingProperties props, 
            bool ignoreThreshold, out DateTime dateTime, out Bitmap image, Boolean colToGray = false)
        {
            // Same index split as ReadImage, but the chunk is found by file name instead of
            // _imgFilePtrList, so neither the open-chunk list nor a chunk mutex is needed.
            ushort listIndex = (ushort)(imageIndex / _imagesInEachFile);

            IntPtr fileHandlePtr = IntPtr.Zero;

            byte[] rawImage8Bit = new byte[_bytesPerImage];
            ushort[] rawImage16Bit = null;
            long unix = 0;
            uint unixMS = 0;
            uint imageIndexInChunk = imageIndex % _imagesInEachFile;
            byte ret = 0;
            try
            {
                // Chunk file names are numbered from 1, so listIndex 0 opens the name
                // GenerateDivFilename builds for number 1; the handle opened here belongs to this
                // call and is closed in the finally block.
                StringBuilder chunkFileName = GenerateDivFilename(_directoryName, _baseFilename, (ushort)(listIndex + 1));
                string chunkFileNameString = chunkFileName.ToString();
                fileHandlePtr = DBAccessInvoke.OpenImageChunk(chunkFileName);

                // On a zero handle the failure is logged, all open chunks and the header file are
                // closed, and _pHeaderFile is cleared so it is not closed twice; execution then
                // continues to the read below with the zero handle, and the native return code
                // decides the result.
                if (fileHandlePtr == IntPtr.Zero)
                {
                    var mystring = string.Format("Error: ReadImageUnsafe for Frame[{0}] returned 0x00 file_handle for file:[{1}]", imageIndex, chunkFileNameString);
                    _logger.LogToDesktop_ForPrototypingOnly(mystring);
                    CloseAllImageChunks();
                    if (_pHeaderFile != IntPtr.Zero)
                    {
                        DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
                        _pHeaderFile = IntPtr.Zero;
                    }
                }

                // From here the Bayer and monochrome branches mirror ReadImage step for step,
                // except that DBAccessInvoke.ReadImageUnsafe takes no mutex or timeout.
                if (props.IsBayerImages)
                {
                    if (props.ImageFormat == enImageFormat.ImageFormat16BitMonochrome)  //for later
                    {
                        rawImage16Bit = new ushort[_bytesPerImage / 2];

                        fixed (ushort* imagePtr = rawImage16Bit)
                        {
                            ret = DBAccessInvoke.ReadImageUnsafe(
                                fileHandlePtr,
                                imageIndexInChunk,
                                (byte*)imagePtr,
                                _bytesPerImage, &unix, &unixMS);
                        }
                    }
                    else
                    {
                        rawImage8Bit = new byte[_bytesPerImage];

                        fixed (byte* imagePtr = rawImage8Bit)
                        {
                            ret = DBAccessInvoke.ReadImageUnsafe(
                                fileHandlePtr,
                                imageIndexInChunk,
                                imagePtr,
                                _bytesPerImage, &unix, &unixMS);
                        }
                    }
                    //out parameters
                    if (ret != 0)
                    {
                        // Returning from inside the try still runs the finally block, so the chunk
                        // handle is closed on a failed read as well.
                        dateTime = DateTime.MinValue;
                        image = null;
                        return ret; // Smart_Manta_API.Defines.CmdReturn.ErrDrivemapMutexTimeout | Smart_Manta_API.Defines.CmdReturn.ErrUserMemoryAccessViolation;
                    }

                    if (props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome)
                    {
                        //watch how this conversion is done later on.
                        rawImage16Bit = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(props.Width, props.Height, rawImage8Bit);
                    }
                    else if (props.ImageFormat == enImageFormat.ImageFormat8BitMonochrome)
                    {
                        rawImage16Bit = LorraRex.Convert.ConvertImageData.ConvertBytesEightToWordsSixteenPooled(props.Width, props.Height, rawImage8Bit);
                    }


                    if (!ignoreThreshold)
                    {
                        rawImage16Bit = LorraRex.Convert.ConvertImageData.ThresholdWordsSixteenToWordsSixteen(props.Width, props.Height, rawImage16Bit, props.Threshold_Low, props.Threshold_High);
                    }
                    if (colToGray)
                    {
                        image = (Bitmap)LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImage(props.Width, props.Height, (int)props.FrameOrientationApplied, rawImage16Bit);
                    }
                    else
                    {
                        image = (Bitmap)LorraRex.ConvertImage.
                        ConvertBayerImageData.ConvertBayerWordsSixteenToColorImage
                        (props.Width, props.Height, (int)props.FrameOrientationApplied, rawImage16Bit);
                    }

                }
                else
                {
                    rawImage8Bit = new byte[_bytesPerImage];

                    fixed (byte* imagePtr = rawImage8Bit)
                    {
                        ret = DBAccessInvoke.ReadImageUnsafe(
                            fileHandlePtr,
                            imageIndexInChunk,
                            imagePtr,
                            _bytesPerImage, &unix, &unixMS);
                    }
                    //out parameters
                    if (ret != 0)
                    {
                        dateTime = DateTime.MinValue;
                        image = null;
                        return ret; // Smart_Manta_API.Defines.CmdReturn.ErrDrivemapMutexTimeout | Smart_Manta_API.Defines.CmdReturn.ErrUserMemoryAccessViolation;
                    }
                    byte[] thresholdedBytes;
                    if (!ignoreThreshold)
                    {
                        if (props.ImageFormat == enImageFormat.ImageFormat16BitMonochrome)
                        {
                            thresholdedBytes = LorraRex.Convert.ConvertImageData.ConvertBytesSixteenToBytesEight(props.Width, props.Height, rawImage8Bit, props.Threshold_Low, props.Threshold_High);
                        }
                        else if (props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome)
                        {
                            thresholdedBytes = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(props.Width, props.Height, rawImage8Bit, props.Threshold_Low, props.Threshold_High);
                        }
                        else
                        {
                            thresholdedBytes = LorraRex.Convert.ConvertImageData.ThresholdBytesEightToBytesEight(props.Width, props.Height, rawImage8Bit, props.Threshold_Low, props.Threshold_High);
                        }
                    }
                    else
                    {
                        //QUAVIREX is discarding thresholds - you are good to ignore thresholds for sure.
                        if (props.ImageFormat == enImageFormat.ImageFormat16BitMonochrome)
                        {
                            thresholdedBytes = LorraRex.Convert.ConvertImageData.ConvertBytesSixteenToBytesEight(props.Width, props.Height, rawImage8Bit);
                        }
                        else if (props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome)
                        {
                            thresholdedBytes = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(props.Width, props.Height, rawImage8Bit);
                        }
                        else
                        {
                            thresholdedBytes = rawImage8Bit;
                        }
                    }
                    image = BuildBitmap(props.Width, props.Height, thresholdedBytes);

                }
            }
            finally
            {
                // The close runs on a thread-pool task that is not awaited, so the method returns
                // without waiting for it; the lambda captures fileHandlePtr, which does not change
                // after the open.
                _ = Task.Run(() =>
                {
                    if (fileHandlePtr != IntPtr.Zero)
                    {
                        DBAccessInvoke.CloseImageChunkUnsafe(fileHandlePtr);
                    }
                });
            }
            // Timestamp assembly and the stereo crop run after the close has been scheduled and
            // use only values already copied out of the file.
            try
            {
                dateTime = LorraRex.Convert.ConvertImageData.ConvertFromUnix(unix);
                dateTime = new DateTime(dateTime.Ticks + ((long)unixMS * 10000) / 1000);
            }
            catch (Exception)
            {
                dateTime = new DateTime();
            }
            // Stereo handling is the same as in ReadImage: crop to StereoOverlapRonL, or a null
            // image and code 4 when the rectangle is empty or Clone fails.
            if (props.IsStereo)
            {
                if (!props.StereoOverlapRonL.IsEmpty)
                {
                    try
                    {
                        image = image.Clone(props.StereoOverlapRonL, image.PixelFormat);
                    }
                    catch (Exception)
                    {
                        image = null;
                        return 4;
                    }
                }
                else
                {
                    // this is where we are wiping out the images
                    image = null;
                    return 4;
                }
            }
            return 0;
        }

        /// <summary>
        /// Read the image from the file into bytes without converting to
        /// Bitmap and without converting to Image&lt;Gray, Byte&gt; to save time.
        /// Returns the DateTime from UNIX time converted to local time.
        /// </summary>
        /// <param name="imageIndex">0-based index of image to read.</param>
        /// <param name="props">The recording properties holding the bit depth and pixel format to use.</param>
        /// <param name="ignoreThreshold">Whether to apply threshold when converting to 8-bit Bytes.</param>
        /// <param name="dateTime">Should be set to a meaningful DateTime on success.</param>
        /// <param name="bytes">8-bit Byte array possibly used later in GetImage().</param>
        /// <returns>
        /// IMAGE_SUCCESS = 0,<br />
        /// IMAGE_MUTEX_TIMEOUT,<br />
        /// IMAGE_CREATE_FILE_FAILED,<br />
        /// IMAGE_MEMORY_COPY_FAILED,<br />
        /// IMAGE_INVALID_FILE_ID,<br />
        /// IMAGE_CREATE_READ_EVENT_FAILED
        /// </returns>
        /// <remarks>
        /// Bayer images are not supported.
        /// Ignores _stereo flag.
        /// </remarks>
        public unsafe byte ReadImageDS(uint imageIndex,
            RecordingProperties props, bool ignoreThreshold, out DateTime dateTime, out byte[] bytes)
        {

            // CAP recordings go to the eight-argument ReadCapImagePooled overload; its ushort[]
            // output lands in a local that is discarded, and the caller receives bytes and
            // dateTime.
            if (props.IsCapFormat)
            {
                ushort[] words;
                return ReadCapImagePooled(imageIndex, props, out dateTime, out words, true, out bytes, false, false);
            }
            // Same chunk lookup and guard as ReadImage; a missing chunk returns 1 with bytes set
            // to null.
            ushort listIndex = (ushort)(imageIndex / _imagesInEachFile);

            if (_imgFilePtrList == null || _imgFilePtrList.Count <= listIndex)
            {
                //out parameters
                dateTime = DateTime.MinValue;
                bytes = null;
                return 1; // Pim.ErrorCodes.General_Exception;
            }

            IntPtr fileHandlerPtr = IntPtr.Zero;
            //pull the correct file pointer from the fileHandlerPtr list
            fileHandlerPtr = _imgFilePtrList[listIndex];

            bytes = new byte[_bytesPerImage];
            long unix = 0;
            uint unixMS = 0;
            uint imageIndexInChunk = imageIndex % _imagesInEachFile;
            byte ret = 0;

            // Bayer recordings are rejected with an exception rather than a return code.
            if (props.IsBayerImages)
            {
                throw new Exception("IsBayerImages not supported.");
            }
            else
            {
                bytes = new byte[_bytesPerImage];
                // The frame is read directly into the array that is handed back to the caller.
                fixed (byte* imagePtr = bytes)
                {
                    ret = DBAccessInvoke.ReadImage(
                        fileHandlerPtr, _chunkMutexList[listIndex],
                        _chunkMutexTimeout, imageIndexInChunk,
                        imagePtr,
                        _bytesPerImage, &unix, &unixMS);
                }

                //out parameters
                if (ret != 0)
                {
                    // On a failed read bytes is not reset and still refers to the buffer passed to
                    // the native reader.
                    dateTime = DateTime.MinValue;
                    return ret; // Smart_Manta_API.Defines.CmdReturn.ErrDrivemapMutexTimeout | Smart_Manta_API.Defines.CmdReturn.ErrUserMemoryAccessViolation;
                }
                // Each conversion returns a new array that replaces bytes; without thresholds,
                // 8-bit frames match neither format check and bytes stays the raw read buffer.
                if (!ignoreThreshold)
                {
                    if (props.ImageFormat == enImageFormat.ImageFormat16BitMonochrome)
                    {
                        bytes = LorraRex.Convert.ConvertImageData.ConvertBytesSixteenToBytesEight(props.Width, props.Height, bytes, props.Threshold_Low, props.Threshold_High);
                    }
                    else if (props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome)
                    {
                        bytes = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(props.Width, props.Height, bytes, props.Threshold_Low, props.Threshold_High);
                    }
                    else
                    {
                        bytes = LorraRex.Convert.ConvertImageData.ThresholdBytesEightToBytesEight(props.Width, props.Height, bytes, props.Threshold_Low, props.Threshold_High);
                    }
                }
                else
                {
                    //QUAVIREX is discarding thresholds - you are good to ignore thresholds for sure.
                    if (props.ImageFormat == enImageFormat.ImageFormat16BitMonochrome)
                    {
                        bytes = LorraRex.Convert.ConvertImageData.ConvertBytesSixteenToBytesEight(props.Width, props.Height, bytes);
                    }
                    else if (props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome)
                    {
                        bytes = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(props.Width, props.Height, bytes);
                    }                    
                }                
            }
            try
            {
                dateTime = LorraRex.Convert.ConvertImageData.ConvertFromUnix(unix);
                dateTime = new DateTime(dateTime.Ticks + ((long)unixMS * 10000) / 1000);
            }
            catch (Exception)
            {
                dateTime = new DateTime();
            }
            // No Bayer handling or stereo crop happens here, so code 0 follows any successful
            // read.
            return 0;
        }
       
        /// <summary>
        /// Please use this method when you know you are going to extract a subimage
        /// on all the images in a given file.  Like for making thumbnails.
        /// Data is not saved in the ImageFileAccess
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileIndex"></param>
        /// <param name="props"></param>
        /// <param name="roiPoint"></param>
        /// <param name="roiSize"></param>
        /// <returns></returns>
        public unsafe List<System.ValueTuple<int, Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>>> ReadROIsBytesUpToChunkSize(
            string fileName, int fileIndex, int firstImageIndexInSet, RecordingProperties props, Point roiPoint, Size roiSize,
            int maxChunkSize = 512 * 1024 * 1024) // 536,870,912 bytes or 512MB
        {
            // Rounds the ROI width up to a multiple of four, so 10 becomes 12 and 12 stays 12;
            // Emgu CV aligns Gray byte image rows to four bytes, so the padded width lets a flat
            // buffer be assigned to Image.Bytes row for row.
            int roiWidthForFourMultiple = roiSize.Width % 4 == 0 ? roiSize.Width : roiSize.Width + (4 - (roiSize.Width % 4));
            // 12-bit pixels take one and a half bytes, so a 12 x 5 ROI needs 60 * 1.5 = 90 bytes,
            // while 8-bit data needs 60.
            uint roiBytesEach = (uint)(props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome
                    ? (int)(uint)(roiWidthForFourMultiple * roiSize.Height * 1.5)
                    : roiWidthForFourMultiple * roiSize.Height);
            // Each frame takes _bytesPerImage plus IMAGE_HEADER_LENGTH bytes in the file; this
            // stride is used both to seek and to count whole frames in a read.
            int imageByteLengthInFile = (int)_bytesPerImage + IMAGE_HEADER_LENGTH;

            // Integer division keeps the read buffer under maxChunkSize: a 1,048,576-byte frame
            // plus 16 header bytes gives a stride of 1,048,592, so 511 frames per read and a
            // 535,830,512-byte buffer.
            int imagesAllowedPerChunk = maxChunkSize / imageByteLengthInFile; // includes the 16 byte header on each image
            // This caps the ROIs kept over the whole call, not per read; with 90-byte ROIs it is
            // 536,870,912 / 90 = 5,965,232, and imageRois is sized to it.
            uint roisAllowedPerChunk = (uint)maxChunkSize / roiBytesEach;  // data only, no headers

            int chunkLengthBytes = imagesAllowedPerChunk * imageByteLengthInFile; // maxChunkSize;// default 512MB
            // Reading starts at frame firstImageIndexInSet of fileName, which is opened directly
            // and not through the chunk handles held by the class.
            int startingImageByteIndexInFile = firstImageIndexInSet *imageByteLengthInFile;
            byte[] heapData = new byte[chunkLengthBytes];
            byte[][] imageRois = new byte[roisAllowedPerChunk][];
            int roisFilled = 0;
            // FileShare.ReadWrite lets the file stay open for reading and writing elsewhere while
            // this stream reads it.
            using (FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Seek(startingImageByteIndexInFile, SeekOrigin.Begin);
                int readLength = 0;
                // Each pass refills heapData from the current file position, so frames are handled
                // in batches of at most imagesAllowedPerChunk until the file ends or the ROI cap
                // is reached.
                while (roisFilled <= roisAllowedPerChunk && (readLength = fs.Read(heapData, 0, heapData.Length)) > 0)
                {
                    int imagesRead = 0;
                    // Only whole frames in the bytes just read are handled; a trailing partial
                    // frame in a read is not counted.
                    imagesRead = readLength / imageByteLengthInFile;
                    // lastImageIndex holds how many ROIs earlier batches produced, so ROI i of
                    // this batch is stored after them while i still addresses frame i inside
                    // heapData.
                    var lastImageIndex = roisFilled;
                    for (int i = 0; i < imagesRead; i++)
                    {
                        imageRois[lastImageIndex + i] = new byte[roiBytesEach];
                        
                        fixed (byte* heapPtr = heapData, imageRoiPtr = imageRois[(int)(lastImageIndex + i)])
                        {
                            // The native call gets the batch buffer, the frame's position in it,
                            // the ROI rectangle, the full image width, the pixel format and
                            // _bytesPerImage, and fills the ROI array just allocated.
                            DBAccessInvoke.FindImageRegionBytesUnsafe(heapPtr, (uint)i,
                                (uint)roiPoint.X, (uint)roiPoint.Y, (uint)roiSize.Width, (uint)roiSize.Height,
                                props.Width, (uint)props.ImageFormat, imageRoiPtr, _bytesPerImage);
                        }

                        roisFilled++;
                        // Both breaks stop as soon as the cap is reached, so imageRois is never
                        // indexed past its length.
                        if (roisFilled >= roisAllowedPerChunk) break;

                    }
                    if (roisFilled >= roisAllowedPerChunk) break;
                }
            }
            List<System.ValueTuple<int, Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>>> result = new List<System.ValueTuple<int, Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>>>();
            for (int imgRoiIndex = 0; imgRoiIndex < roisFilled; imgRoiIndex++)
            {
                // GetDisplayBytes gets true in the position where ReadImageROIUnsafe passes
                // ignoreThreshold, and the padded width, so its output lines up with the padded
                // Image below.
                byte[] imageData = GetDisplayBytes(imageRois[imgRoiIndex], props, true, (ushort)roiWidthForFourMultiple, (ushort)roiSize.Height);
                //convert back into a Image<Gray, byte>  to be consistent with the getThumbnailBytesImage... code
                Emgu.CV.Image<Emgu.CV.Structure.Gray, byte> im = new Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>(roiWidthForFourMultiple, roiSize.Height);
                im.Bytes = imageData;
                // The ROI limits the image to the requested width, and Copy returns a new image of
                // just that region without the padding columns.
                im.ROI = new Rectangle(0, 0, roiSize.Width, roiSize.Height);

                // Global index = images per file * fileIndex + firstImageIndexInSet + position;
                // with 2000 per file, fileIndex 3, firstImageIndexInSet 100 and the sixth ROI
                // (index 5) this is 6105.
                int globalimgindex = ((int)_imagesInEachFile * fileIndex) + imgRoiIndex + firstImageIndexInSet;
                result.Add(new System.ValueTuple<int, Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>>(globalimgindex, im.Copy()));
            }
            // ROIs are listed in file order; the list ends early once the cap in
            // roisAllowedPerChunk is reached.
            return result;
        }


        /// <summary>
        /// This method requires that the image header already be loaded with the header data
        /// for the imageAccess is not stereo. 
        /// </summary>
        /// <returns></returns>
        public unsafe byte ReadImageROIUnsafe(uint imageIndex,
            RecordingProperties props, Point roiPoint, Size roiSize, bool ignoreThreshold,
            out DateTime dateTime, out Emgu.CV.Image<Emgu.CV.Structure.Gray, byte> imageOut)
        {

            // Outputs get defaults first, so every return path, including the exception path,
            // leaves them defined.
            dateTime = DateTime.MinValue;
            imageOut = null;

            IntPtr fileHandlePtr = IntPtr.Zero;
            var sw = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                // This exception is thrown inside the try, so it is caught below, logged and
                // turned into code 255 rather than reaching the caller.
                if (_stereo)
                {
                    throw new Exception("ImageFileAccess.ReadImageROIUnsafe called with _stereo = true");
                }

                // shift the index by the number of images in each file.  first file fileindex starts at 0 for first set of images (2000)
                if ((props.ImageFormat != enImageFormat.ImageFormat8BitMonochrome) && (props.ImageFormat != enImageFormat.ImageFormat12BitMonochrome))
                {
                    // Only 8- and 12-bit monochrome layouts are read here; any other format
                    // returns 255 before a file is opened.
                    imageOut = null;
                    return 255;
                }
                
                ushort listIndex = (ushort)(imageIndex / _imagesInEachFile);

                //construct a full path to the chunk file.
                StringBuilder chunkFileName = GenerateDivFilename(_directoryName, _baseFilename, (ushort)(listIndex + 1));
                string chunkFileNameString = chunkFileName.ToString();
                // Chunk names are numbered from 1, as in ReadImageUnsafe, and the chunk is opened
                // read-only.
                fileHandlePtr = DBAccessInvoke.OpenImageChunkReadOnly(chunkFileName);

                // As in ReadImageUnsafe, a zero handle is logged and closes all chunks and the
                // header file, after which the region read is still attempted.
                if (fileHandlePtr == IntPtr.Zero)
                {
                    var mystring = string.Format("Error: ImageFileAccess.ReadImageROIUnsafe for Frame[{0}] returned 0x00 file_handle for file:[{1}]", imageIndex, chunkFileNameString);
                    _logger.LogToDesktop_ForPrototypingOnly(mystring);
                    CloseAllImageChunks();
                    if (_pHeaderFile != IntPtr.Zero)
                    {
                        DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
                        _pHeaderFile = IntPtr.Zero;
                    }
                }

                // Padding matches ReadROIsBytesUpToChunkSize: width rounded up to a multiple of
                // four, with 1.5 bytes per pixel for 12-bit data.
                int imageRegionWidth = roiSize.Width % 4 == 0 ? roiSize.Width : roiSize.Width + (4 - (roiSize.Width % 4));
                byte[] imagedataForThumb = props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome ?
                    new byte[(int)((uint)(imageRegionWidth * roiSize.Height) * 1.5)] : new byte[imageRegionWidth * roiSize.Height];
                byte ret = 0;

                uint imgIndexInChunk = imageIndex % _imagesInEachFile;

                long unix =0;
                uint millis;
                fixed (byte* imgPtr = imagedataForThumb)
                {
                    // The region read receives the unpadded ROI size and a buffer sized for the
                    // padded width, and it also returns the frame's timestamp parts.
                    ret = DBAccessInvoke.ReadImageRegionBytesUnsafe(
                        fileHandlePtr,
                        imgIndexInChunk,
                        (uint)roiPoint.X, (uint)roiPoint.Y, (uint)roiSize.Width, (uint)roiSize.Height,
                        props.Width,
                        (uint)props.ImageFormat, // ImageFormat12BitMonochrome or  ImageFormat8BitMonochrome
                        imgPtr, _bytesPerImage,
                        &unix, &millis);
                }

                // A failing region read returns its own code, and dateTime stays MinValue.
                if (ret != 0)
                {
                    imageOut = null;
                    return ret;
                }

                try
                {
                    dateTime = LorraRex.Convert.ConvertImageData.ConvertFromUnix(unix);
                    dateTime = new DateTime(dateTime.Ticks + ((long)millis * 10000) / 1000);
                }
                catch (Exception)
                {
                    dateTime = new DateTime();
                }

                // GetDisplayBytes receives ignoreThreshold together with the padded width and ROI
                // height, so its bytes match the padded Image built next.
                var imageData = GetDisplayBytes(imagedataForThumb, props, ignoreThreshold, (ushort)imageRegionWidth, (ushort)roiSize.Height);
                //convert back into a Image<Gray, byte>  to be consistent with the getThumbnailBytesImage... code
                Emgu.CV.Image<Emgu.CV.Structure.Gray, byte> im = new Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>(imageRegionWidth, roiSize.Height);
                im.Bytes = imageData;
                //this crop is what MultiROIOut should be doing.  Otherwise it's got columns you need to crop.
                im.ROI = new Rectangle(0, 0, roiSize.Width, roiSize.Height);
                // Copy detaches the cropped region from the padded image, so the caller gets an
                // image exactly roiSize wide and high.
                imageOut = im.Copy();

                return 0;
            }
            catch (Exception e)
            {                
                // Any exception, including the stereo check above, is logged and ends in code 255
                // once the finally block has run.
                _logger.LogToDesktop_ForPrototypingOnly(string.Format("Error occurred in ReadImageROI: [{0}]", e));
            }
            finally
            {
                // The handle is closed on an unawaited background task on every path: success,
                // failed read or exception.
                _ = Task.Run(() =>
                {
                    if (fileHandlePtr != IntPtr.Zero)
                    {
                        DBAccessInvoke.CloseImageChunkUnsafe(fileHandlePtr);
                    }
                });

            }
            return 255;
        }

        /// <summary>
        /// Mutex-guarded ROI reader working on the open chunk list; unlike ReadImageROIUnsafe it
        /// handles Bayer data, lets the stereo exception reach the caller, and hands back no
        /// timestamp.
        /// </summary>
        public unsafe byte ReadImageROI(uint imageIndex,
            RecordingProperties props, Point roiPoint, Size roiSize, bool ignoreThreshold,
            out Emgu.CV.Image<Emgu.CV.Structure.Gray, byte> imageOut, bool stripeMethod=false)
        {
            if (props.IsCapFormat)
            {
                // stripeMethod is only passed on for CAP recordings; the chunk-file path below
                // does not use it.
                return ReadCapImageROI8Bit(imageIndex, props, roiPoint, roiSize, ignoreThreshold, out imageOut, stripeMethod);
            }
            if (_stereo)
            {
                // Nothing in this method catches this exception, so stereo recordings make the
                // call throw.
                throw new Exception("ImageFileAccess.ReadImageROI called with _stereo = true");
            }

            // shift the index by the number of images in each file.  first file fileindex starts at 0 for first set of images (2000)
            ushort listIndex = (ushort)(imageIndex / _imagesInEachFile);

            // Same open-chunk guard as ReadImage, returning 1 with a null image.
            if (_imgFilePtrList == null || _imgFilePtrList.Count <= listIndex)
            {
                //out parameters
                imageOut = null;
                return 1;
            }

            IntPtr fileHandlePtr = IntPtr.Zero;
            //pull the correct file pointer from the fileHandlerPtr list
            fileHandlePtr = _imgFilePtrList[listIndex];
            long unix = 0;
            uint millis;
            uint imgIndexInChunk = imageIndex % _imagesInEachFile;
            int width = roiSize.Width;
            int height = roiSize.Height;
            // Width is padded to a multiple of four as in the other ROI readers; the height is
            // used unchanged.
            if (roiSize.Width % 4 != 0)
            {
                width = roiSize.Width + (4 - (roiSize.Width % 4));
            }      
            // Buffer size depends on format: 1.5 bytes per padded pixel for 12-bit, one for 8-bit;
            // any other format leaves it null and returns 255 before the file is touched.
            byte[] imagedataForThumb = props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome ?
                new byte[(int)((uint)(width * roiSize.Height) * 1.5)] : 
                (props.ImageFormat == enImageFormat.ImageFormat8BitMonochrome ? new byte[width * roiSize.Height] 
                  : (Byte[])null);
            if (imagedataForThumb == null)
            {
                imageOut = null;
                return 255;
            }
            byte ret = 0;
            fixed (byte* imgPtr = imagedataForThumb)
            {
                // Uses the chunk's mutex and timeout like ReadImage; the ROI origin and unpadded
                // size select the region, and props.Width is the full frame width.
                ret = DBAccessInvoke.ReadImageRegionBytes(fileHandlePtr, _chunkMutexList[listIndex],
                    _chunkMutexTimeout, imgIndexInChunk,
                    (uint)roiPoint.X, (uint)roiPoint.Y, (uint)roiSize.Width, (uint)roiSize.Height, props.Width,
                    (uint)props.ImageFormat, // ImageFormat12BitMonochrome or  ImageFormat8BitMonochrome
                    imgPtr, _bytesPerImage,
                    &unix, &millis);
            }
            //out parameters
            if (ret != 0)
            {
                imageOut = null;
                return ret;
            }
            
            byte[] imageData;
            // Bayer ROIs follow ReadImage's Bayer path at the padded width: widen to 16-bit words,
            // threshold if asked, then demosaic to grayscale bytes using
            // props.FrameOrientationApplied.
            if (props.IsBayerImages)
            {
                ushort[] rawImage16Bit = null;
                if (props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome)
                {
                    //watch how this conversion is done later on.
                    rawImage16Bit = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled((ushort)width, (ushort)roiSize.Height, imagedataForThumb);
                }
                else if (props.ImageFormat == enImageFormat.ImageFormat8BitMonochrome)
                {
                    rawImage16Bit = LorraRex.Convert.ConvertImageData.ConvertBytesEightToWordsSixteenPooled((ushort)width, (ushort)roiSize.Height, imagedataForThumb);
                }

                if (!ignoreThreshold)
                {
                    rawImage16Bit = LorraRex.Convert.ConvertImageData.ThresholdWordsSixteenToWordsSixteen((ushort)width, (ushort)roiSize.Height, rawImage16Bit, props.Threshold_Low, props.Threshold_High);
                }
                
                imageData = LorraRex.ConvertImage.
                ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytes 
                    ((ushort)width, (ushort)roiSize.Height, (int)props.FrameOrientationApplied, rawImage16Bit);

            }
            else
            {
                // Monochrome ROIs are reduced to 8 bits; 8-bit data without thresholds is used
                // exactly as read.
                if (!ignoreThreshold)
                {
                    if (props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome)
                    {
                        imageData =
                        LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight((ushort)width, (ushort)roiSize.Height, imagedataForThumb, props.Threshold_Low, props.Threshold_High);
                    }
                    else
                    {
                        imageData =
                        LorraRex.Convert.ConvertImageData.ThresholdBytesEightToBytesEight((ushort)width, (ushort)roiSize.Height, imagedataForThumb, props.Threshold_Low, props.Threshold_High);

                    }
                }
                else
                {
                    //QUAVIREX is discarding thresholds - you are good to ignore thresholds for sure.
                    if (props.ImageFormat == enImageFormat.ImageFormat12BitMonochrome)
                    {
                        imageData =
                        LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight((ushort)width, (ushort)roiSize.Height, imagedataForThumb);
                    }
                    else
                    {
                        imageData = imagedataForThumb;
                    }
                }
        
            }

            //convert back into a Image<Gray, byte>  to be consistent with the getThumbnailBytesImage... code
            Emgu.CV.Image<Emgu.CV.Structure.Gray, byte> im = new Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>(width, roiSize.Height);
            // imageData holds padded rows of width bytes, matching the Image row stride; the ROI
            // and Copy then drop the padding columns.
            im.Bytes = imageData;
            //this crop is what MultiROIOut should be doing.  Otherwise it's got columns you need to crop.
            im.ROI = new Rectangle(0, 0, roiSize.Width, roiSize.Height);
            imageOut = im.Copy();

            // Code 0 follows a successful read and conversion.
            return 0;
        }

        /// <summary>
        /// Read an ROI from a video image. Bit depth of the video is autodetected.
        /// If the video supports 8-bit output, it is read directly; if it is a 12- or 16-bit video,
        /// it is converted to 8-bit output. Currently, no attempt to produce a high-contrast image is done;
        /// the low 8 bits of each pixel are returned.
        /// </summary>
        /// <param name="imageIndex"></param>
        /// <param name="props"></param>
        /// <param name="roiPoint"></param>
        /// <param name="roiSize"></param>
        /// <param name="ignoreThreshold"></param>
        /// <param name="imageOut"></param>
        /// <param name="stripeMethod">Set to true to read using the 'stripe' method - read linewise or if too few columns, by combining lines combined from the original video. This is often faster when the number of stripes are limited.</param>
        /// <param name="label">Optionally passed in, this is the micro_id. Debugging use to output commands to text file to be compared with ImageAccessLib in C++.</param>
        /// <returns></returns>
        public byte ReadCapImageROI8Bit(uint imageIndex,
            RecordingProperties props, Point roiPoint, Size roiSize, bool ignoreThreshold,
            out Emgu.CV.Image<Emgu.CV.Structure.Gray, byte> imageOut, bool stripeMethod = false, string label = null)
        {
            // imageOut stays null on every return that is not a success.
            imageOut = null;

            // ReadCapImageROI reads the region using stripeMethod and reports the row width it
            // used in roiWidth; the code below takes br8 for 8-bit data and bw16 for 12-bit data,
            // and any non-zero code is returned unchanged.
            byte retval = ReadCapImageROI(imageIndex, props, roiPoint, roiSize,
                        out int roiWidth, out byte[] br8, out ushort[] bw16, stripeMethod);
            if (retval != 0)
            {
                return retval;
            }

            // Bit depth is asked of the native CAP side after the read to choose which of br8 and
            // bw16 holds the pixels.
            int bpp = DBAccessInvoke.CapBitsPerPixel();
            bool swap = DBAccessInvoke.CapSwapBytes();
            byte[] display8;
            // display8 is allocated within functions ConvertWordsSixteenToBytesEight()
            if (bpp == 8)
            {
                // With thresholds 8-bit data is rewritten into a new array; without them br8 is
                // used directly.
                if (!ignoreThreshold)
                {
                    display8 = LorraRex.Convert.ConvertImageData.ThresholdBytesEightToBytesEight(
                        (ushort)roiWidth, (ushort)roiSize.Height,
                        br8, props.Threshold_Low, props.Threshold_High);
                }
                else
                {
                    display8 = br8; // result from ReadCapImageROI()
                }
            }
            else if (bpp == 12)
            {
                // 12-bit data arrives as 16-bit words and is reduced to one byte per pixel, with
                // or without Threshold_Low and Threshold_High.
                if (!ignoreThreshold)
                {
                    display8 = LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesEight(
                        (ushort)roiWidth, (ushort)roiSize.Height,
                        bw16,
                        props.Threshold_Low, props.Threshold_High);
                }
                else
                {
                    display8 = LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesEight(
                        (ushort)roiWidth, (ushort)roiSize.Height,
                        bw16);
                }
            }
            else
            {
                // Any other bit depth throws, as in ReadCapImagePooled.
                throw new Exception("ImageFileAccess.ReadCapImage unsupported CAP bit depth");
            }

            //convert back into a Image<Gray, byte>  to be consistent with the getThumbnailBytesImage... code
            Emgu.CV.Image<Emgu.CV.Structure.Gray, byte> im = new Emgu.CV.Image<Emgu.CV.Structure.Gray, byte>(roiWidth, roiSize.Height);
            // The Image is built at roiWidth rather than roiSize.Width, so display8 has to hold
            // roiWidth * height bytes; the ROI then crops to the requested width before Copy.
            im.Bytes = display8;
            im.ROI = new Rectangle(0, 0, roiSize.Width, roiSize.Height);
            imageOut = im.Copy();

            return 0;
        }
    }
}
