using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Security.AccessControl;

# pragma warning disable 1591
# pragma warning disable 0105

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Cuda;

using QUAVIREX;
using QUAVIREX.Common;
using LorraRex;
using LorraRex.Convert;
using LorraRex.ConvertImage;
# pragma warning restore 0105
# pragma warning restore 1591

namespace ImageAccess
{
    /// <summary>
    /// This is a proof of concept class to add capabilities to access QUAVIREX image files.
    /// </summary>
    public partial class ImageFileAccess
    {
        # region ReadImage Stereo Methods
        /// <summary>
        /// Reads a pair of image arrays into Mat objects, as 16-bs/px (ushort).
        /// Images are from the left and right cameras at indices in positions
        /// matched to those of the RecordingProperties class.
        /// </summary>
        /// <param name="imageIndex"> the index (0-based) of the image</param>
        /// <param name="props">RecProperties read from the .ini file. Used to read
        /// the image file and fill the Mat objects.</param>
        /// <param name="dateTimeL">out: timestamp for the left image</param>
        /// <param name="dateTimeR">out: timestamp for the right image</param>
        /// <param name="frmL_16">Mat to attach the left 16-bits/px (ushort) pixel buffer to</param>
        /// <param name="frmR_16">Mat to attach the right 16-bits/px (ushort) pixel buffer to</param>
        /// <returns>0 on success or a non-zero error code on failure<br/>
        /// On failure, DateTime is set to DateTime.MinValue.
        /// </returns>
        unsafe public byte ReadImagePairWords(uint imageIndex, RecordingProperties props, out DateTime dateTimeL,
                                            out DateTime dateTimeR, Mat frmL_16, Mat frmR_16)
        {
            if (!_stereo)
            {
                throw new Exception("ImageFileAccess.ReadImagePairWords called with _stereo = false");
            }

            //check for Mat objects with allocated data of the correct size and type
            if ((props == null) || (frmL_16 == null) || (frmL_16.Depth != DepthType.Cv16U) ||
                            (frmL_16.Width != props.Width) || (frmL_16.Height != props.Height) ||
                            (frmR_16 == null) || (frmR_16.Depth != DepthType.Cv16U) ||
                            (frmR_16.Width != props.Width) || (frmR_16.Height != props.Height))
            {
                throw new Exception("ImageFileAccess.ReadImageWords - Image/Mat mismatch");
            }

            // The chunk number is truncated to ushort, so indices past 65535 chunks wrap to a
            // lower chunk instead of failing the range check.
            ushort chunkIndex_L = (ushort)(imageIndex / _imagesInEachFile);
            // Right-camera chunks are stored after all left-camera chunks, so the right chunk sits
            // half the list further on; with 6 chunks, left chunk 1 pairs with right chunk 4.
            ushort chunkIndex_R = (ushort)(chunkIndex_L + _imgFilePtrList.Count / 2);

            // The Count read in the line above runs before this null test, so a null list throws
            // before this check is reached.
            if ((_imgFilePtrList == null) || (_imgFilePtrList.Count <= chunkIndex_L) || (_imgFilePtrList.Count <= chunkIndex_R))
            {
                dateTimeL = DateTime.MinValue;
                dateTimeR = DateTime.MinValue;
                // Assigning null here only clears the local parameters; the caller's Mat objects
                // are unchanged and keep whatever data they held.
                frmL_16 = null;
                frmR_16 = null;
                return 1;
            }

            IntPtr pChunk_L = _imgFilePtrList[chunkIndex_L];
            IntPtr pChunk_R = _imgFilePtrList[chunkIndex_R];

            long timeStamp_L;
            long timeStamp_R;
            uint timeStampMillis_L;
            uint timeStampMillis_R;
            // Every chunk holds the same number of images, so the remainder is the 0-based
            // position within the chunk; with 100 per file, image 250 is item 50 of chunk 2.
            uint imageIndexInChunk = imageIndex % _imagesInEachFile;
            byte retVal_L = 0, retVal_R = 0;

            // read the raw image bytes.
            byte[] imageBytes_L = new byte[_bytesPerImage];
            // The array is pinned only for the native call so the reader can write straight into
            // managed memory without the collector moving it.
            fixed (byte* pImgL = imageBytes_L)
            {
                retVal_L = DBAccessInvoke.ReadImage(pChunk_L, _chunkMutexList[chunkIndex_L], _chunkMutexTimeout,
                                        imageIndexInChunk, pImgL, _bytesPerImage, &timeStamp_L,
                                        &timeStampMillis_L);
            }

            byte[] imageBytes_R = new byte[_bytesPerImage];
            fixed (byte* pImgR = imageBytes_R)
            {
                retVal_R = DBAccessInvoke.ReadImage(pChunk_R, _chunkMutexList[chunkIndex_R], _chunkMutexTimeout,
                                        imageIndexInChunk, pImgR, _bytesPerImage, &timeStamp_R,
                                        &timeStampMillis_R);
            }

            // Either side failing fails the whole pair; the left error code is reported first when
            // both fail.
            if ((retVal_L != 0) || (retVal_R != 0))
            {
                dateTimeL = DateTime.MinValue;
                dateTimeR = DateTime.MinValue;
                frmL_16 = null;
                frmR_16 = null;
                if (retVal_L != 0)
                {
                    return retVal_L;
                }
                if (retVal_R != 0)
                {
                    return retVal_R;
                }
                // Unreachable, since one of the two codes above is always non-zero inside this
                // branch.
                return 3;
            }

            // Any format other than QUAVIREX_12F is treated as 8-bit here, so a 16-bit recording would
            // be unpacked wrongly by this method.
            if (props.ImageFormat == enImageFormat.QUAVIREX_12F)
            {
                // The conversion writes through the Mat's data pointer, which is why the size and
                // depth were checked up front; a smaller Mat would be overrun.
                ConvertImageData.ConvertBytesTwelveToWordsSixteen(props.Width, props.Height, imageBytes_L, frmL_16.DataPointer);
                ConvertImageData.ConvertBytesTwelveToWordsSixteen(props.Width, props.Height, imageBytes_R, frmR_16.DataPointer);
            }
            else
            {
                ConvertImageData.ConvertBytesEightToWordsSixteen(props.Width, props.Height, imageBytes_L, frmL_16.DataPointer);
                ConvertImageData.ConvertBytesEightToWordsSixteen(props.Width, props.Height, imageBytes_R, frmR_16.DataPointer);
            }

            // A timestamp that cannot be converted leaves both times at MinValue but the method
            // still returns success with valid pixels.
            try
            {
                dateTimeL = ConvertImageData.ConvertFromUnix(timeStamp_L);
                // The millisecond field is scaled to ticks and then divided by 1000, so 250
                // becomes 2500 ticks (0.25 ms), not 250 ms; the nearest-millisecond wording in the
                // summaries does not match this arithmetic.
                dateTimeL = new DateTime(dateTimeL.Ticks + ((long)(timeStampMillis_L * 10000UL)) / 1000L/*capTimeMillis*/);
                dateTimeR = ConvertImageData.ConvertFromUnix(timeStamp_R);
                dateTimeR = new DateTime(dateTimeR.Ticks + ((long)(timeStampMillis_R * 10000UL)) / 1000L/*capTimeMillis*/);
            }
            catch (Exception) { dateTimeL = DateTime.MinValue; dateTimeR = DateTime.MinValue; }

            return 0;
        }

        /// <summary>
        /// Reads a pair of image arrays into byte arrays.
        /// The first one recorded is presumed to be the first in the entire sequence of image
        /// pairs, regardless of the number stored in each pair of chunk (.img) files
        /// since that is not stored in the .ini or recording, the caller must check it when
        /// needed.
        /// </summary>
        /// <param name="imageIndex">0-based index of the image</param>
        /// <param name="recProps">The RecordingProperties for the images to be read.</param>
        /// <param name="dateTimeL">out: timestamp to the nearest millisecond for left image.</param>
        /// <param name="dateTimeR">out: timestamp to the nearest millisecond for right image.</param>
        /// <param name="imageBytesL">returns the left raw image bytes.</param>
        /// <param name="imageBytesR">returns the right raw image bytes.</param>
        /// <returns>0 on success or a non-zero error code on failure<br/>
        /// On failure, DateTime is set to DateTime.MinValue.
        /// </returns>
        unsafe public byte ReadRawImagePair(uint imageIndex, RecordingProperties recProps, out DateTime dateTimeL, out DateTime dateTimeR,
                                            out byte[] imageBytesL, out byte[] imageBytesR)
        {
            // Allocate new raw image bytes for two frames.
            imageBytesL = new byte[_bytesPerImage];
            imageBytesR = new byte[_bytesPerImage];

            // The buffers are allocated before the call, so on failure the caller still receives
            // arrays of the right size, just with unread contents.
            return ReadRawImagePairInternal(imageIndex, recProps, out dateTimeL, out dateTimeR, imageBytesL, imageBytesR);
        }

        /// <summary>
        /// Reads a pair of image arrays into byte arrays.
        /// The first one recorded is presumed to be the first in the entire sequence of image
        /// pairs, regardless of the number stored in each pair of chunk (.img) files
        /// since that is not stored in the .ini or recording, the caller must check it when
        /// needed.
        /// </summary>
        /// <param name="imageIndex">0-based index of the image</param>
        /// <param name="recProps">The RecordingProperties for the images to be read.</param>
        /// <param name="dateTimeL">out: timestamp to the nearest millisecond for left image.</param>
        /// <param name="dateTimeR">out: timestamp to the nearest millisecond for right image.</param>
        /// <param name="imageBytesL">buffer that receives the left image bytes.</param>
        /// <param name="imageBytesR">buffer that receives the right image bytes.</param>
        /// <returns>0 on success or a non-zero error code on failure<br/>
        /// On failure, DateTime is set to DateTime.MinValue.
        /// </returns>
        unsafe internal byte ReadRawImagePairInternal(uint imageIndex, RecordingProperties recProps, out DateTime dateTimeL, out DateTime dateTimeR,
                                            byte[] imageBytesL, byte[] imageBytesR)
        {
            if (!_stereo)
            {
                throw new Exception("ImageFileAccess.ReadRawImagePairInternal called with _stereo = false");
            }

            ushort chunkIndex_L = (ushort)(imageIndex / _imagesInEachFile);
            ushort chunkIndex_R = (ushort)(chunkIndex_L + _imgFilePtrList.Count / 2);

            if ((_imgFilePtrList == null) || (_imgFilePtrList.Count <= chunkIndex_L) || (_imgFilePtrList.Count <= chunkIndex_R))
            {
                dateTimeL = DateTime.MinValue;
                dateTimeR = DateTime.MinValue;
                // Nulling these parameters has no effect on the caller, whose arrays are passed by
                // value.
                imageBytesL = null;
                imageBytesR = null;
                return 1;
            }

            IntPtr pChunk_L = _imgFilePtrList[chunkIndex_L];
            IntPtr pChunk_R = _imgFilePtrList[chunkIndex_R];

            long timeStamp_L;
            long timeStamp_R;
            uint timeStampMillis_L;
            uint timeStampMillis_R;
            //the chunk needs an index starting at zero, so mod
            uint imageIndexInChunk = imageIndex % _imagesInEachFile;
            byte retVal_L = 0, retVal_R = 0;

            //try to read left/right byte
            fixed (byte* pImgL = imageBytesL)
            {
                retVal_L = DBAccessInvoke.ReadImage(pChunk_L, _chunkMutexList[chunkIndex_L], _chunkMutexTimeout,
                                        imageIndexInChunk, pImgL, _bytesPerImage, &timeStamp_L,
                                        &timeStampMillis_L);
            }
            retVal_R = 0;
            fixed (byte* pImgR = imageBytesR)
            {
                retVal_R = DBAccessInvoke.ReadImage(pChunk_R, _chunkMutexList[chunkIndex_R], _chunkMutexTimeout,
                                        imageIndexInChunk, pImgR, _bytesPerImage, &timeStamp_R,
                                        &timeStampMillis_R);
            }
            //fail if either could not be read
            if ((retVal_L != 0) || (retVal_R != 0))
            {
                dateTimeL = DateTime.MinValue;
                dateTimeR = DateTime.MinValue;
                if (retVal_L != 0)
                {
                    return retVal_L;
                }
                else //retVal_R != 0
                {
                    return retVal_R;
                }
            }

            try
            {
                dateTimeL = ConvertImageData.ConvertFromUnix(timeStamp_L);
                // Unlike the other readers, these times are marked Utc, so callers comparing times
                // across methods may see differing Kind values.
                dateTimeL = new DateTime(dateTimeL.Ticks + ((long)(timeStampMillis_L * 10000UL)) / 1000L/*capTimeMillis*/, DateTimeKind.Utc);
                dateTimeR = ConvertImageData.ConvertFromUnix(timeStamp_R);
                dateTimeR = new DateTime(dateTimeR.Ticks + ((long)(timeStampMillis_R * 10000UL)) / 1000L/*capTimeMillis*/, DateTimeKind.Utc);
            }
            catch (Exception) { dateTimeL = DateTime.MinValue; dateTimeR = DateTime.MinValue; }
            return 0;
        }

        /// <summary>
        /// Reads a pair of images into pooled 16-bit word arrays.
        /// The first one recorded is presumed to be the first in the entire sequence of image
        /// pairs, regardless of the number stored in each pair of chunk (.img) files
        /// since that is not stored in the .ini or recording, the caller must check it when
        /// needed.
        /// </summary>
        /// <param name="imageIndex">0-based index of the image</param>
        /// <param name="recProps">The RecordingProperties for the images to be read.</param>
        /// <param name="dateTimeL">out: timestamp to the nearest millisecond for left image.</param>
        /// <param name="dateTimeR">out: timestamp to the nearest millisecond for right image.</param>
        /// <param name="dataWordsL">returns the left image words.</param>
        /// <param name="dataWordsR">returns the right image words.</param>
        /// <returns>0 on success or a non-zero error code on failure<br/>
        /// On failure, DateTime is set to DateTime.MinValue, arrays to null.
        /// </returns>
        public byte ReadImagePairPooled(uint imageIndex, RecordingProperties recProps, out DateTime dateTimeL, out DateTime dateTimeR,
                                            out ushort[] dataWordsL, out ushort[] dataWordsR)
        {
            // Delegates with display bytes off, so both display outputs always come back null.
            return ReadImagePairPooled(imageIndex, recProps, out dateTimeL, out dateTimeR,
                                            out dataWordsL, out dataWordsR, false, out _, out _);
        }
        /// <summary>
        /// Reads a pair of images into pooled 16-bit word arrays and, optionally, display bytes.
        /// The first one recorded is presumed to be the first in the entire sequence of image
        /// pairs, regardless of the number stored in each pair of chunk (.img) files
        /// since that is not stored in the .ini or recording, the caller must check it when
        /// needed.
        /// </summary>
        /// <param name="imageIndex">0-based index of the image</param>
        /// <param name="recProps">The RecordingProperties for the images to be read.</param>
        /// <param name="dateTimeL">out: timestamp to the nearest millisecond for left image.</param>
        /// <param name="dateTimeR">out: timestamp to the nearest millisecond for right image.</param>
        /// <param name="dataWordsL">returns the left image words.</param>
        /// <param name="dataWordsR">returns the right image words.</param>
        /// <param name="incDispBytes">true to also return display bytes.</param>
        /// <param name="displayBytesL">returns the left display bytes, or null.</param>
        /// <param name="displayBytesR">returns the right display bytes, or null.</param>
        /// <param name="dataColToGray">convert Bayer image words to grayscale.</param>
        /// <param name="dispColToGray">convert Bayer display bytes to grayscale.</param>
        /// <returns>0 on success or a non-zero error code on failure<br/>
        /// On failure, DateTime is set to DateTime.MinValue, arrays to null.
        /// </returns>
        unsafe public byte ReadImagePairPooled(uint imageIndex, RecordingProperties recProps, out DateTime dateTimeL, out DateTime dateTimeR,
                                            out ushort[] dataWordsL, out ushort[] dataWordsR, bool incDispBytes, out byte[] displayBytesL, out byte[] displayBytesR,
                                            bool dataColToGray = false, bool dispColToGray = false)
        {
            if (!_stereo)
            {
                throw new Exception("ImageFileAccess.ReadRawImagePairInternal called with _stereo = false");
            }

            ushort chunkIndex_L = (ushort)(imageIndex / _imagesInEachFile);
            ushort chunkIndex_R = (ushort)(chunkIndex_L + _imgFilePtrList.Count / 2);

            if ((_imgFilePtrList == null) || (_imgFilePtrList.Count <= chunkIndex_L) || (_imgFilePtrList.Count <= chunkIndex_R))
            {
                dateTimeL = DateTime.MinValue;
                dateTimeR = DateTime.MinValue;
                dataWordsL = null;
                dataWordsR = null;
                displayBytesL = null;
                displayBytesR = null;
                return 1;
            }

            IntPtr pChunk_L = _imgFilePtrList[chunkIndex_L];
            IntPtr pChunk_R = _imgFilePtrList[chunkIndex_R];
            
            long timeStamp_L;
            long timeStamp_R;
            uint timeStampMillis_L;
            uint timeStampMillis_R;
            //the chunk needs an index starting at zero, so mod
            uint imageIndexInChunk = imageIndex % _imagesInEachFile;

            byte[] imageBytes_L = null;
            byte[] imageBytes_R = null;
            // Both sides request the same pool key; the two arrays must be distinct for the pair
            // to be read correctly, and both are returned to the pool on every path.
            imageBytes_L = LorraRex.BufferPool.Instance.GetU8Buffer("ifa_raw8", (int)_bytesPerImage);
            imageBytes_R = LorraRex.BufferPool.Instance.GetU8Buffer("ifa_raw8", (int)_bytesPerImage);

            byte retVal_L = 0;
            fixed (byte* pImgL = imageBytes_L)
            {
                retVal_L = DBAccessInvoke.ReadImage(pChunk_L, _chunkMutexList[chunkIndex_L], _chunkMutexTimeout,
                                        imageIndexInChunk, pImgL, _bytesPerImage, &timeStamp_L,
                                        &timeStampMillis_L);
            }
            byte retVal_R = 0;
            fixed (byte* pImgR = imageBytes_R)
            {
                retVal_R = DBAccessInvoke.ReadImage(pChunk_R, _chunkMutexList[chunkIndex_R], _chunkMutexTimeout,
                                        imageIndexInChunk, pImgR, _bytesPerImage, &timeStamp_R,
                                        &timeStampMillis_R);
            }
            //fail if either could not be read
            if ((retVal_L != 0) || (retVal_R != 0))
            {
                // Raw buffers go back to the pool on failure too, otherwise each failed read would
                // leak a pooled buffer.
                if (imageBytes_L != null)
                {
                    LorraRex.BufferPool.Instance.ReleaseBuffer(imageBytes_L);
                }
                if (imageBytes_R != null)
                {
                    LorraRex.BufferPool.Instance.ReleaseBuffer(imageBytes_R);
                }
                dateTimeL = DateTime.MinValue;
                dateTimeR = DateTime.MinValue;
                dataWordsL = null;
                dataWordsR = null;
                displayBytesL = null;
                displayBytesR = null;
                if (retVal_L != 0)
                {
                    return retVal_L;
                }
                else //retVal_R != 0
                {
                    return retVal_R;
                }
            }

            // There is no try/catch here, so an out-of-range timestamp throws after the raw
            // buffers have already been released.
            dateTimeL = ConvertImageData.ConvertFromUnix(timeStamp_L);
            dateTimeL = new DateTime(dateTimeL.Ticks + ((long)(timeStampMillis_L * 10000UL)) / 1000L/*capTimeMillis*/);
            dateTimeR = ConvertImageData.ConvertFromUnix(timeStamp_R);
            dateTimeR = new DateTime(dateTimeR.Ticks + ((long)(timeStampMillis_R * 10000UL)) / 1000L/*capTimeMillis*/);

            if (recProps.ImageFormat == enImageFormat.QUAVIREX_12F)
            {
                dataWordsL = ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(recProps.Width, recProps.Height, imageBytes_L);
                dataWordsR = ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(recProps.Width, recProps.Height, imageBytes_R);
            }
            else
            {
                dataWordsL = ConvertImageData.ConvertBytesEightToWordsSixteenPooled(recProps.Width, recProps.Height, imageBytes_L);
                dataWordsR = ConvertImageData.ConvertBytesEightToWordsSixteenPooled(recProps.Width, recProps.Height, imageBytes_R);
            }
            
            // Grayscale conversion needs a separate destination, so a second pooled buffer is
            // taken and the unpacked one is released once converted.
            if (recProps.IsBayerImages && dataColToGray)
            {
                ushort[] tmp_16L = LorraRex.BufferPool.Instance.GetU16Buffer("ifa_raw16", dataWordsL.Length);
                ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(recProps.Width, recProps.Height, (int)recProps.FrameOrientationApplied, dataWordsL, tmp_16L);
                LorraRex.BufferPool.Instance.ReleaseBuffer(dataWordsL);
                dataWordsL = tmp_16L;
                ushort[] tmp_16R = LorraRex.BufferPool.Instance.GetU16Buffer("ifa_raw16", dataWordsR.Length);
                ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(recProps.Width, recProps.Height, (int)recProps.FrameOrientationApplied, dataWordsR, tmp_16R);
                LorraRex.BufferPool.Instance.ReleaseBuffer(dataWordsR);
                dataWordsR = tmp_16R;
            }

            // The raw bytes are no longer needed once unpacked, so they are released before the
            // display conversion runs.
            if (imageBytes_L != null)
            {
                LorraRex.BufferPool.Instance.ReleaseBuffer(imageBytes_L);
            }
            if (imageBytes_R != null)
            {
                LorraRex.BufferPool.Instance.ReleaseBuffer(imageBytes_R);
            }
            // Display bytes come from the already-converted words, so with dataColToGray set a
            // Bayer image is demosaiced from data that is already gray.
            if (incDispBytes)
            {
                if (recProps.IsBayerImages)
                {
                    if (dispColToGray)
                    {
                        displayBytesL = ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytesPooled(recProps.Width, recProps.Height, (int)recProps.FrameOrientationApplied, dataWordsL);
                        displayBytesR = ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytesPooled(recProps.Width, recProps.Height, (int)recProps.FrameOrientationApplied, dataWordsR);
                    }
                    else
                    {
                        displayBytesL = ConvertBayerImageData.ConvertBayerWordsSixteenToColorImageBytesPooled(recProps.Width, recProps.Height, (int)recProps.FrameOrientationApplied, dataWordsL);
                        displayBytesR = ConvertBayerImageData.ConvertBayerWordsSixteenToColorImageBytesPooled(recProps.Width, recProps.Height, (int)recProps.FrameOrientationApplied, dataWordsR);
                    }
                }
                else
                {
                    // Non-Bayer display bytes are windowed between the recording thresholds when
                    // the 16-bit words are cut to 8 bits.
                    displayBytesL = ConvertImageData.ConvertWordsSixteenToBytesEightPooled(recProps.Width, recProps.Height, dataWordsL, recProps.Threshold_Low, recProps.Threshold_High);
                    displayBytesR = ConvertImageData.ConvertWordsSixteenToBytesEightPooled(recProps.Width, recProps.Height, dataWordsR, recProps.Threshold_Low, recProps.Threshold_High);
                }
            }
            else
            {
                displayBytesL = null;
                displayBytesR = null;
            }
            return 0;
        }

        /// <summary>
        /// Reads one channel of an image pair into a pooled 16-bit word array and, optionally, display bytes.
        /// The first one recorded is presumed to be the first in the entire sequence of image
        /// pairs, regardless of the number stored in each pair of chunk (.img) files
        /// since that is not stored in the .ini or recording, the caller must check it when
        /// needed.
        /// </summary>
        /// <param name="stChan">The stereo channel to read.</param>
        /// <param name="imageIndex">0-based index of the image</param>
        /// <param name="recProps">The RecordingProperties for the images to be read.</param>
        /// <param name="dateTime">out: timestamp to the nearest millisecond.</param>
        /// <param name="dataWords">returns the image words.</param>
        /// <param name="incDispBytes">true to also return display bytes.</param>
        /// <param name="displayBytes">returns the display bytes, or null.</param>
        /// <param name="dataColToGray">convert Bayer image words to grayscale.</param>
        /// <param name="dispColToGray">convert Bayer display bytes to grayscale.</param>
        /// <returns>0 on success or a non-zero error code on failure<br/>
        /// On failure, DateTime is set to DateTime.MinValue, arrays to null.
        /// </returns>
        unsafe public byte ReadImagePairChanPooled(enStereoChannel stChan, uint imageIndex, RecordingProperties recProps, out DateTime dateTime,
                                            out ushort[] dataWords, bool incDispBytes, out byte[] displayBytes,
                                            bool dataColToGray = false, bool dispColToGray = false)
        {
            if (!_stereo)
            {
                throw new Exception("ImageFileAccess.ReadRawImagePairInternal called with _stereo = false");
            }

            ushort chunkIndex_L = (ushort)(imageIndex / _imagesInEachFile);
            // Both chunk indices are computed and range-checked even though only one channel is
            // read, so a missing partner chunk still fails the request.
            ushort chunkIndex_R = (ushort)(chunkIndex_L + _imgFilePtrList.Count / 2);

            if ((_imgFilePtrList == null) || (_imgFilePtrList.Count <= chunkIndex_L) || (_imgFilePtrList.Count <= chunkIndex_R))
            {
                dateTime = DateTime.MinValue;
                dataWords = null;
                displayBytes = null;
                return 1;
            }

            IntPtr pChunk_L = _imgFilePtrList[chunkIndex_L];
            IntPtr pChunk_R = _imgFilePtrList[chunkIndex_R];

            long timeStamp_L;
            uint timeStampMillis_L;
            //the chunk needs an index starting at zero, so mod
            uint imageIndexInChunk = imageIndex % _imagesInEachFile;

            byte[] imageBytes_L = null;
            imageBytes_L = LorraRex.BufferPool.Instance.GetU8Buffer("ifa_raw8", (int)_bytesPerImage);

            byte retVal_L = 0;
            fixed (byte* pImgL = imageBytes_L)
            {
                // If left is requested read it otherwise read right.
                if (stChan == enStereoChannel.STEREO_CHAN_A)
                {
                    retVal_L = DBAccessInvoke.ReadImage(pChunk_L, _chunkMutexList[chunkIndex_L], _chunkMutexTimeout,
                                            imageIndexInChunk, pImgL, _bytesPerImage, &timeStamp_L,
                                            &timeStampMillis_L);
                }
                else
                {
                    retVal_L = DBAccessInvoke.ReadImage(pChunk_R, _chunkMutexList[chunkIndex_R], _chunkMutexTimeout,
                                            imageIndexInChunk, pImgL, _bytesPerImage, &timeStamp_L,
                                            &timeStampMillis_L);
                }
            }
            //fail if it could not be read
            if (retVal_L != 0)
            {
                if (imageBytes_L != null)
                {
                    LorraRex.BufferPool.Instance.ReleaseBuffer(imageBytes_L);
                }
                dateTime = DateTime.MinValue;
                dataWords = null;
                displayBytes = null;
                return retVal_L;
            }

            dateTime = ConvertImageData.ConvertFromUnix(timeStamp_L);
            dateTime = new DateTime(dateTime.Ticks + ((long)(timeStampMillis_L * 10000UL)) / 1000L/*capTimeMillis*/);

            if (recProps.ImageFormat == enImageFormat.QUAVIREX_12F)
            {
                dataWords = ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(recProps.Width, recProps.Height, imageBytes_L);
            }
            else
            {
                dataWords = ConvertImageData.ConvertBytesEightToWordsSixteenPooled(recProps.Width, recProps.Height, imageBytes_L);
            }

            if (recProps.IsBayerImages && dataColToGray)
            {
                ushort[] tmp_16L = LorraRex.BufferPool.Instance.GetU16Buffer("ifa_raw16", dataWords.Length);
                ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(recProps.Width, recProps.Height, (int)recProps.FrameOrientationApplied, dataWords, tmp_16L);
                LorraRex.BufferPool.Instance.ReleaseBuffer(dataWords);
                dataWords = tmp_16L;
            }

            if (imageBytes_L != null)
            {
                LorraRex.BufferPool.Instance.ReleaseBuffer(imageBytes_L);
            }

            if (incDispBytes)
            {
                if (recProps.IsBayerImages)
                {
                    if (dispColToGray)
                    {
                        displayBytes = ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytesPooled(recProps.Width, recProps.Height, (int)recProps.FrameOrientationApplied, dataWords);
                    }
                    else
                    {
                        displayBytes = ConvertBayerImageData.ConvertBayerWordsSixteenToColorImageBytesPooled(recProps.Width, recProps.Height, (int)recProps.FrameOrientationApplied, dataWords);
                    }
                }
                else
                {
                    displayBytes = ConvertImageData.ConvertWordsSixteenToBytesEightPooled(recProps.Width, recProps.Height, dataWords, recProps.Threshold_Low, recProps.Threshold_High);
                }
            }
            else
            {
                displayBytes = null;
            }
            return 0;
        }

        /// <summary>
        /// Reads a region of one channel of an image pair into an 8-bit grayscale image.
        /// The first one recorded is presumed to be the first in the entire sequence of image
        /// pairs, regardless of the number stored in each pair of chunk (.img) files
        /// since that is not stored in the .ini or recording, the caller must check it when
        /// needed.
        /// </summary>
        /// <param name="stChan">The stereo channel to read.</param>
        /// <param name="imageIndex">0-based index of the image</param>
        /// <param name="props">RecProperties read from the .ini file. Used to read
        /// the image file and build the returned image.</param>
        /// <param name="roiPoint">The point of the capture region in full frame coords.</param>
        /// <param name="roiSize">The size of the capture region.</param>
        /// <param name="ignoreThreshold">true to skip applying the recording thresholds.</param>
        /// <param name="dateTime">out: timestamp to the nearest millisecond.</param>
        /// <param name="imageOut">returns the region image.</param>
        /// <returns>0 on success or a non-zero error code on failure<br/>
        /// On failure, DateTime is set to DateTime.MinValue, the image to null.
        /// </returns>
        unsafe public byte ReadImagePairChanROI(enStereoChannel stChan, uint imageIndex, RecordingProperties props, Point roiPoint, Size roiSize,
                                                bool ignoreThreshold, out DateTime dateTime, out Image<Gray, byte> imageOut)
        {
            if (!_stereo)
            {
                throw new Exception("ImageFileAccess.ReadImagePairChanROI called with _stereo = false");
            }

            ushort chunkIndex_L = (ushort)(imageIndex / _imagesInEachFile);
            ushort chunkIndex_R = (ushort)(chunkIndex_L + _imgFilePtrList.Count / 2);

            if ((_imgFilePtrList == null) || (_imgFilePtrList.Count <= chunkIndex_L) || (_imgFilePtrList.Count <= chunkIndex_R))
            {
                dateTime = DateTime.MinValue;
                imageOut = null;
                return 1;
            }

            IntPtr pChunk_L = _imgFilePtrList[chunkIndex_L];
            IntPtr pChunk_R = _imgFilePtrList[chunkIndex_R];

            ushort chunkIndex = (stChan == enStereoChannel.STEREO_CHAN_A) ? chunkIndex_L : chunkIndex_R;
            IntPtr pChunk = (stChan == enStereoChannel.STEREO_CHAN_A) ? pChunk_L : pChunk_R;

            long timeStamp_L;
            uint timeStampMillis_L;
            //the chunk needs an index starting at zero, so mod
            uint imageIndexInChunk = imageIndex % _imagesInEachFile;

            uint roiW = (uint)roiSize.Width;
            uint roiH = (uint)roiSize.Height;
            
            byte[] imageBytes;
            // Add padding to preventing cutting the image off at the edges when converting from bytes to Mat.
            int ROIwidth = roiSize.Width;
            if (roiSize.Width % 4 != 0)
            {
                ROIwidth += 4 - roiSize.Width % 4;
            }
            if (props.ImageFormat == enImageFormat.QUAVIREX_12F)
            {
                // Packed 12-bit data takes 1.5 bytes per pixel, so a 12 x 5 padded region needs 90
                // bytes.
                imageBytes = new byte[(int)((ROIwidth * roiSize.Height) * 1.5)];
            }
            else if (props.ImageFormat == enImageFormat.QUAVIREX_8U)
            {
                imageBytes = new byte[ROIwidth * roiSize.Height];
            }
            else
            {
                imageOut = null;
                dateTime = DateTime.MinValue;
                // 255 is returned for formats the region reader does not handle, including 16-bit
                // recordings.
                return 255;
            }

            byte retVal = 0;
            fixed (byte* pImgL = imageBytes)
            {
                //read a ROI from the chunk .img file
                retVal = DBAccessInvoke.ReadImageRegionBytes(pChunk, _chunkMutexList[chunkIndex], _chunkMutexTimeout,
                                            imageIndexInChunk, (uint)roiPoint.X, (uint)roiPoint.Y, roiW, roiH,
                                            props.Width, (uint)props.ImageFormat, pImgL, _bytesPerImage, &timeStamp_L,
                                            &timeStampMillis_L);
            }
            if (retVal != 0)
            {
                dateTime = DateTime.MinValue;
                imageOut = null;
                return retVal;
            }

            //convert bytes to correct depth bytes
            byte[] byte8_data;
            if (props.IsBayerImages)
            {
                ushort[] imageWords = null;
                if (props.ImageFormat == enImageFormat.QUAVIREX_12F)
                {
                    imageWords = ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled((ushort)ROIwidth, (ushort)roiSize.Height, imageBytes);
                }
                else if (props.ImageFormat == enImageFormat.QUAVIREX_8U)
                {
                    imageWords = ConvertImageData.ConvertBytesEightToWordsSixteenPooled((ushort)ROIwidth, (ushort)roiSize.Height, imageBytes);
                }
                // For Bayer data the thresholds are applied to the 16-bit words before demosaicing
                // rather than to the final bytes.
                if (!ignoreThreshold)
                {
                    imageWords = ConvertImageData.ThresholdWordsSixteenToWordsSixteen((ushort)ROIwidth, (ushort)roiSize.Height, imageWords, props.Threshold_Low, props.Threshold_High);
                }
                byte8_data = ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytes((ushort)ROIwidth, (ushort)roiSize.Height, (int)props.FrameOrientationApplied, imageWords);
            }
            else if(!ignoreThreshold)
            {
                if (props.ImageFormat == enImageFormat.QUAVIREX_12F)
                {
                    byte8_data = ConvertImageData.ConvertBytesTwelveToBytesEight((ushort)ROIwidth, (ushort)roiSize.Height, imageBytes,
                                                                                                    props.Threshold_Low, props.Threshold_High);
                }
                else
                {
                    byte8_data = ConvertImageData.ThresholdBytesEightToBytesEight((ushort)ROIwidth, (ushort)roiSize.Height, imageBytes,
                                                                                                    props.Threshold_Low, props.Threshold_High);
                }
            }
            else
            {
                if (props.ImageFormat == enImageFormat.QUAVIREX_12F)
                {
                    byte8_data = ConvertImageData.ConvertBytesTwelveToBytesEight((ushort)ROIwidth, (ushort)roiSize.Height, imageBytes);
                }
                else
                {
                    // With QUAVIREX_8U and no thresholds the raw bytes are already 8-bit gray, so they
                    // are used unchanged.
                    byte8_data = imageBytes;
                }
            }

            try
            {
                dateTime = ConvertImageData.ConvertFromUnix(timeStamp_L);
                dateTime = new DateTime(dateTime.Ticks + ((long)(timeStampMillis_L * 10000UL)) / 1000L/*capTimeMillis*/);
            }
            catch (Exception) { dateTime = DateTime.MinValue; }

            //create a Mat 
            imageOut = new Image<Gray, byte>(ROIwidth, roiSize.Height);
            ((CvArray<byte>)imageOut).Bytes = byte8_data;
            // Setting the ROI to the requested size and copying gives an image that drops the
            // padding columns.
            imageOut.ROI = new Rectangle(0, 0, roiSize.Width, roiSize.Height);
            imageOut = imageOut.Copy(null);
            return 0;
        }

        /// <summary>
        /// Reads a single image into an array of 16-bit words.
        /// image dims and image index should already be checked.
        /// </summary>
        public unsafe byte ReadImageWords(uint imageIndex, RecordingProperties recProps, out DateTime dateTime, ushort[] words, bool colToGray = false)
        {
            
            // CAP recordings are dispatched before the null check below, so a null recProps throws
            // a NullReferenceException here rather than the mismatch message.
            if (recProps.IsCapFormat)
            {
                return ReadCapImageWords(imageIndex, recProps, out dateTime, words, colToGray);
            }
            if (_stereo)
            {
                throw new Exception("ImageFileAccess.ReadImageWords called with _stereo = true");
            }

            //check for Mat objects with allocated data of the correct size and type
            if ((recProps == null) || (words == null) || (words.Length != recProps.Width * recProps.Height))
            {
                throw new Exception("ImageFileAccess.ReadImageWords - Image/words mismatch");
            }

            ushort chunkIndex = (ushort)(imageIndex / _imagesInEachFile);

            if ((_imgFilePtrList == null) || (_imgFilePtrList.Count <= chunkIndex))
            {
                dateTime = DateTime.MinValue;
                // This clears only the local reference; the caller's array keeps its old contents.
                words = null;
                return 1;
            }

            IntPtr pChunk = new IntPtr();
            pChunk = _imgFilePtrList[chunkIndex];

            byte[] imageBytes = null;
            
            long timeStamp;
            uint timeStampMillis;
            //the chunk needs an index starting at zero, so mod.
            uint imageIndexInChunk = imageIndex % _imagesInEachFile;
            byte retVal;

            //we need to get words, so try an unsafe read and fix to copy the data directly
            //into our outgoing words  array
            if (recProps.ImageFormat == enImageFormat.QUAVIREX_16U)
            {
                // read the raw image words
                fixed (ushort* pWordsW = &words[0])
                {
                    retVal = DBAccessInvoke.ReadImage(pChunk, _chunkMutexList[chunkIndex], _chunkMutexTimeout,
                                            imageIndexInChunk, (byte*)pWordsW, _bytesPerImage, &timeStamp,
                                            &timeStampMillis);
                }
            }
            else
            {
                // read the raw image bytes.
                imageBytes = new byte[_bytesPerImage];
                fixed (byte* pImg = imageBytes)
                {
                    retVal = DBAccessInvoke.ReadImage(pChunk, _chunkMutexList[chunkIndex], _chunkMutexTimeout,
                                            imageIndexInChunk, pImg, _bytesPerImage, &timeStamp,
                                            &timeStampMillis);
                }
            }
            if (retVal != 0)
            {
                dateTime = DateTime.MinValue;
                return retVal;
            }

            dateTime = ConvertImageData.ConvertFromUnix(timeStamp);
            dateTime = new DateTime(dateTime.Ticks + ((long)(timeStampMillis * 10000UL)) / 1000L/*capTimeMillis*/);

            //convert bytes to words.  
            fixed (ushort* pWord = &words[0])
            {
                IntPtr p_words = new IntPtr(pWord);
                if (recProps.ImageFormat == enImageFormat.QUAVIREX_12F)
                {
                    ConvertImageData.ConvertBytesTwelveToWordsSixteen(recProps.Width, recProps.Height,
                                                imageBytes, p_words);
                }
                else if (recProps.ImageFormat != enImageFormat.QUAVIREX_16U)
                {
                    ConvertImageData.ConvertBytesEightToWordsSixteen(recProps.Width, recProps.Height,
                                                imageBytes, p_words);
                }
            }

            // The conversion cannot run in place, so the result goes to a temporary array and is
            // copied back into the caller's array.
            if (recProps.IsBayerImages & colToGray)
            {
                ushort[] temp16 = new ushort[words.Length];
                ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(recProps.Width, recProps.Height, (int)recProps.FrameOrientationApplied, words, temp16);
                Array.Copy(temp16, words, temp16.Length);
            }
            return retVal;
        }

        /// <summary>
        /// Reads a single image from a CAP file into an array of 16-bit words.
        /// image dims and image index should already be checked.
        /// </summary>
        unsafe public byte ReadCapImageWords(uint imageIndex, RecordingProperties recProps, out DateTime dateTime, ushort[] words, bool colToGray = false)
        {
            if (!recProps.IsCapFormat)
            {
                throw new Exception("ImageFileAccess.ReadCapImageWords called with recProps.IsCapFormat = false");
            }
            if (_stereo)
            {
                throw new Exception("ImageFileAccess.ReadCapImageWords called with _stereo = true");
            }

            //check for Mat objects with allocated data of the correct size and type
            if ((recProps == null) || (words == null) || (words.Length != recProps.Width * recProps.Height))
            {
                throw new Exception("ImageFileAccess.ReadImageWords - Image/words mismatch");
            }

            // The raw buffer is sized to _bytesPerImage, which is assumed to be large enough for
            // one CAP frame.
            byte[] rawBytes = LorraRex.BufferPool.Instance.GetU8Buffer("ifa_craw8", (int)_bytesPerImage);
            
            Int64 timeStamp = 0;
            uint timeStampMillis = 0;
            dateTime = DateTime.MinValue;
            int bitDepth;
            bool swapBytes;

            //read the cap image
            fixed (byte* pImg = rawBytes)
            {
                ulong ts;
                uint tm;
                int bytesRead = DBAccessInvoke.CapRead(_pCapFile, _capMutexTimeout, imageIndex, pImg, out ts, out tm);
                // A non-positive byte count means the frame could not be read; the raw buffer is
                // returned to the pool and error code 2 is reported.
                if (bytesRead <= 0)
                {
                    LorraRex.BufferPool.Instance.ReleaseBuffer(rawBytes);
                    return 2;
                }
                timeStamp = (Int64)ts;
                timeStampMillis = tm;
            }
            
            // Bit depth and byte order are read after the frame read, so they describe the CAP
            // file currently open.
            bitDepth = DBAccessInvoke.CapBitsPerPixel();
            swapBytes = DBAccessInvoke.CapSwapBytes();

            dateTime = ConvertImageData.ConvertFromUnix(timeStamp);
            dateTime = new DateTime(dateTime.Ticks + ((long)(timeStampMillis * 10000UL)) / 1000L/*capTimeMillis*/);

            if (bitDepth == 8)
            {
                //convert to Eight unswapped
                byte[] v8bits = LorraRex.BufferPool.Instance.GetU8Buffer("ifa_ccnv8", recProps.Width * recProps.Height);
                fixed (byte* pConvertedBytes = v8bits)
                {
                    fixed (byte* pRawbytes = rawBytes)
                    {
                        DBAccessInvoke.ConvertCapImage8to8((IntPtr)pConvertedBytes, (IntPtr)pRawbytes, (uint)v8bits.Length, swapBytes);
                    }
                }

                fixed (ushort* pWords = words)
                {
                    IntPtr p_words = new IntPtr(pWords);
                    ConvertImageData.ConvertBytesEightToWordsSixteen(recProps.Width, recProps.Height,v8bits, p_words);
                }
                LorraRex.BufferPool.Instance.ReleaseBuffer(v8bits);
            }
            else if (bitDepth == 12)
            {
                fixed (ushort* pWords = words)
                {
                    fixed (byte* pRawbytes = rawBytes)
                    {
                        // 12-bit frames are unpacked straight into the caller's word array, one
                        // word per pixel.
                        DBAccessInvoke.ConvertCapImage12to16((IntPtr)pWords, (IntPtr)pRawbytes, (uint)words.Length, swapBytes);
                    }
                }
            }
            else
            {
                // An unsupported depth throws without releasing rawBytes back to the pool.
                throw new Exception("ImageFileAccess.ReadCapImageWords unsupported CAP bit depth");
            }
            if (rawBytes != null)
            {
                LorraRex.BufferPool.Instance.ReleaseBuffer(rawBytes);
            }
            return 0;
        }

        /// <summary>
        /// Reads a single image into a 16-bit Mat.
        /// image dims and image index should already be checked.
        /// </summary>
        public unsafe byte ReadImageWords(uint imageIndex, RecordingProperties recProps, out DateTime dateTime, Mat frm_16)
        {

            if (recProps.IsCapFormat)
            {
                // Dispatches to a ReadCapImageWords overload that takes a Mat.
                return ReadCapImageWords(imageIndex, recProps, out dateTime, frm_16);
            }
            if (_stereo)
            {
                throw new Exception("ImageFileAccess.ReadImageWords called with _stereo = true");
            }

            //check for Mat objects with allocated data of the correct size and type
            if ((recProps == null) || (frm_16 == null) || (frm_16.Depth != DepthType.Cv16U) ||
                            (frm_16.Width != recProps.Width) || (frm_16.Height != recProps.Height))
            {
                throw new Exception("ImageFileAccess.ReadImageWords - Image/Mat mismatch");
            }

            ushort chunkIndex = (ushort)(imageIndex / _imagesInEachFile);

            if ((_imgFilePtrList == null) || (_imgFilePtrList.Count <= chunkIndex))
            {
                dateTime = DateTime.MinValue;
                // Clears only the local reference; the caller's Mat is left unchanged.
                frm_16 = null;
                return 1;
            }

            IntPtr pChunk = new IntPtr();
            pChunk = _imgFilePtrList[chunkIndex];

            byte[] imageBytes = null;
            ushort[] imageWords = null;

            long timeStamp;
            uint timeStampMillis;
            //the chunk needs an index starting at zero, so mod.
            uint imageIndexInChunk = imageIndex % _imagesInEachFile;
            byte retVal;

            //we need to get words, so try an unsafe read and fix to copy the data directly
            //into our words array
            if (recProps.ImageFormat == enImageFormat.QUAVIREX_16U)
            {
                // read the raw image words
                imageWords = new ushort[_bytesPerImage / 2];
                fixed (ushort* pWordsW = &imageWords[0])
                {
                    retVal = DBAccessInvoke.ReadImage(pChunk, _chunkMutexList[chunkIndex], _chunkMutexTimeout,
                                            imageIndexInChunk, (byte*)pWordsW, _bytesPerImage, &timeStamp,
                                            &timeStampMillis);
                }
            }
            else
            {
                // read the raw image bytes.
                imageBytes = new byte[_bytesPerImage];
                fixed (byte* pImg = imageBytes)
                {
                    retVal = DBAccessInvoke.ReadImage(pChunk, _chunkMutexList[chunkIndex], _chunkMutexTimeout,
                                            imageIndexInChunk, pImg, _bytesPerImage, &timeStamp,
                                            &timeStampMillis);
                }
            }
            if (retVal != 0)
            {
                dateTime = DateTime.MinValue;
                return retVal;
            }
            
            dateTime = ConvertImageData.ConvertFromUnix(timeStamp);
            dateTime = new DateTime(dateTime.Ticks + ((long)(timeStampMillis * 10000UL)) / 1000L/*capTimeMillis*/);


            //convert bytes to words.  
            if (recProps.ImageFormat == enImageFormat.QUAVIREX_16U)
            {
                // Copy Words directly to the Mat.
                frm_16.SetTo(imageWords);
            }
            else if (recProps.ImageFormat == enImageFormat.QUAVIREX_12F)
            {
                ConvertImageData.ConvertBytesTwelveToWordsSixteen(recProps.Width, recProps.Height,
                                            imageBytes, frm_16.DataPointer);
            }
            else
            {
                ConvertImageData.ConvertBytesEightToWordsSixteen(
                                            recProps.Width, recProps.Height,
                                            imageBytes, frm_16.DataPointer);
            }
            return retVal;
        }
        #endregion

    }

}
