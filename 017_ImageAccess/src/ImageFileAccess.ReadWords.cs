namespace ImageAccess
{
    using Emgu.CV;
    using Emgu.CV.Structure;
    using LorraRex;
    using ConvertImage = LorraRex.ConvertImage;
    using LorraRex.Convert;
    using QUAVIREX.Common;
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using System.Text;

    public partial class ImageFileAccess
    {
        /// <summary>
        /// Reads a rectangle of a CAP frame with the native ROI readers and returns it through
        /// capWords for the 12-bit format or capBytes for the 8-bit format; the other out array
        /// stays null. Rows in the result are adjusted_width long, which is roiSize.Width rounded
        /// up to a multiple of 4, so callers must step through rows by adjusted_width, not by
        /// roiSize.Width. Returns 0 on success, 2 when a native reader reports a non-positive
        /// result and 0xFF for any other ImageFormat.
        /// </summary>
        public unsafe byte ReadCapImageROI(uint imageIndex, RecordingProperties props, Point roiPoint, Size roiSize, out int adjusted_width, out byte[] capBytes, out ushort[] capWords, bool stripeMethod = false)
        {
            // Both preconditions throw instead of returning a status code, unlike
            // ReadCapImagePooled, which reports a missing CAP handle as status 1.
            if (props.IsCapFormat == false)
            {
                throw new Exception("ImageFileAccess.ReadCapImageROI called with props.IsCapFormat = false");
            }
            if (_pCapFile == IntPtr.Zero)
            {
                throw new Exception("ImageFileAccess.ReadCapImageROI called with _pCapFile == IntPtr.Zero");
            }

            int x = roiPoint.X;
            int y = roiPoint.Y;
            int width = roiSize.Width;
            int height = roiSize.Height;
            byte[] buffer = null;

            bool ret;
            // The out values are set before any branch so every return path, including the early
            // error returns, leaves them defined; the array that does not match the format stays
            // null.
            capBytes = null;
            capWords = null;
            adjusted_width = width;
            // Pads the width up to the next multiple of 4: width 10 gives 10 % 4 = 2, so 4 - 2 = 2
            // is added and adjusted_width becomes 12, while width 12 is left unchanged. The native
            // readers are called with this padded width and the result arrays are sized by it.
            if (width % 4 != 0)
            {
                adjusted_width += 4 - width % 4;
            }
            if (props.ImageFormat == enImageFormat.Twelve)
            {
                // One 16-bit word per pixel of the padded rectangle; adjusted_width 12 and height
                // 100 give 1,200 words.
                capWords = new ushort[adjusted_width * height];

                // The band path sizes its scratch from the full frame width props.Width, whereas
                // the row path below sizes it from the padded ROI width.
                if (stripeMethod)
                {
                    int numColGroups;
                    // numColGroups is props.Width / 5 rounded up: a 1282-pixel frame gives 256
                    // with remainder 2, so 257 groups, while a 1280-pixel frame gives exactly 256.
                    if (props.Width % 5 == 0)
                    {
                        numColGroups = props.Width / 5;
                    }
                    else
                    {
                        numColGroups = props.Width / 5 + 1;
                    }
                    // Scratch is 8 bytes per column group for each ROI row; 257 groups and height
                    // 100 request 205,600 bytes under the pool name for this path.
                    buffer = BufferPool.Instance.GetU8Buffer(poolName: "capRoi12_s", length: height * numColGroups * 8);
                    // Pins the result and scratch arrays so the native reader can write through
                    // raw pointers; the pins end with the fixed blocks, so neither pointer may be
                    // kept past them.
                    fixed (ushort* pRes = capWords)
                    {
                        fixed (byte* pBuf = buffer)
                        {
                            // A positive native result counts as success; zero or a negative value
                            // becomes status 2 and skips the rest of the method.
                            ret = 0 < DBAccessInvoke.CapReadRoi12_band(_pCapFile, imageIndex, (uint)x, (uint)y, (uint)adjusted_width, (uint)height, pBuf, pRes);
                            if (ret == false)
                            {
                                return 2;
                            }

                        }
                    }
                }
                else
                {
                    // Row-path scratch is (10 + adjusted_width) * 2 bytes per ROI row, so
                    // adjusted_width 12 and height 100 request 4,400 bytes.
                    buffer = BufferPool.Instance.GetU8Buffer(poolName: "capRoi12_r", length: height * (10 + adjusted_width) * 2);
                    fixed (ushort* pRes = capWords)
                    {
                        fixed (byte* pBuf = buffer)
                        {
                            ret = 0 < DBAccessInvoke.CapReadRoi12(_pCapFile, imageIndex, (uint)x, (uint)y, (uint)adjusted_width, (uint)height, pBuf, pRes);
                            if (ret == false)
                            {
                                return 2;
                            }
                        }
                    }
                }
            }
            else if (props.ImageFormat == enImageFormat.Eight)
            {
                // One byte per pixel of the padded rectangle, e.g. 1,200 bytes for a 12 by 100
                // region.
                capBytes = new byte[adjusted_width * height];

                if (stripeMethod)
                {
                    // The 8-bit band reader gets one byte per full-frame column for each ROI row;
                    // a 1280-wide frame and 100 rows request 128,000 bytes.
                    buffer = BufferPool.Instance.GetU8Buffer(poolName: "capRoi8_s", length: height * props.Width);
                    fixed (byte* pRes = capBytes)
                    {
                        fixed (byte* pBuf = buffer)
                        {
                            ret = 0 < DBAccessInvoke.CapReadRoi8_band(_pCapFile, imageIndex, (uint)x, (uint)y, (uint)adjusted_width, (uint)height, pBuf, pRes);
                            if (ret == false)
                            {
                                return 2;
                            }
                        }
                    }
                }
                else
                {
                    // Unlike the 12-bit row path, this scratch does not grow with the ROI height:
                    // it is 10 + adjusted_width bytes in total, e.g. 22 bytes for adjusted_width
                    // 12.
                    buffer = BufferPool.Instance.GetU8Buffer(poolName: "capRoi8_r", length: 10 + adjusted_width);
                    fixed (byte* pRes = capBytes)
                    {
                        fixed (byte* pBuf = buffer)
                        {
                            ret = 0 < DBAccessInvoke.CapReadRoi8(_pCapFile, imageIndex, (uint)x, (uint)y, (uint)adjusted_width, (uint)height, pBuf, pRes);
                            if (ret == false)
                            {
                                return 2;
                            }
                        }
                    }
                }
            }
            else
            {
                // Any format other than Twelve or Eight, including Sixteen, is rejected with 0xFF
                // before any pool buffer is taken, so there is nothing to release.
                return 0xFF;
            }

            // Hands the scratch buffer back to the pool; capBytes and capWords are new arrays
            // owned by the caller and are not pooled.
            if (buffer != null)
            {
                BufferPool.Instance.ReleaseU8Buffer(buffer);
            }

            return 0;
        }

        /// <summary>
        /// Wraps ReadCapImageROI and packs its output into a single-channel 16-bit Emgu image of
        /// exactly roiSize, trimming the padded columns; 8-bit CAP data are widened to words first.
        /// A non-zero ROI status is returned unchanged with imageOut left null, and a bit depth
        /// other than 8 or 12 throws.
        /// </summary>
        public byte ReadCapImageROI16Bit(uint imageIndex, RecordingProperties props, Point roiPoint, Size roiSize, out Image<Gray, ushort> imageOut, bool stripeMethod = false, string label = null)
        {
            imageOut = null;
            byte retVal = ReadCapImageROI(imageIndex, props, roiPoint, roiSize, out int adjusted_width, out byte[] capBytes, out ushort[] capWords, stripeMethod);
            if (retVal != 0)
            {
                return retVal;
            }

            // The branch follows the bit depth reported by the native CAP layer, not
            // props.ImageFormat, and that depth decides whether capBytes or capWords supplies the
            // pixels.
            int bpp = DBAccessInvoke.CapBitsPerPixel();
            // The swap flag is queried but its value is not used anywhere in this method.
            _ = DBAccessInvoke.CapSwapBytes();

            ushort[] formattedWords;
            if (bpp == 8)
            {
                // Widens each byte to one word over the padded width, so the result has
                // adjusted_width * height entries, the same shape as capWords on the 12-bit path.
                formattedWords = ConvertImageData.ConvertBytesEightToWordsSixteen(width: (ushort)adjusted_width, height: (ushort)roiSize.Height, bytesEight: capBytes);
            }
            else if (bpp == 12)
            {
                formattedWords = capWords;
            }
            else
            {
                throw new Exception("ImageFileAccess.ReadCapImage unsupported CAP bit depth");
            }
            // Buffer.BlockCopy copies the words as raw memory, two bytes per pixel in machine byte
            // order, because the Emgu Bytes setter takes a byte array; 1,200 words become 2,400
            // bytes.
            byte[] formattedBytes = new byte[formattedWords.Length * 2];
            Buffer.BlockCopy(src: formattedWords, srcOffset: 0, dst: formattedBytes, dstOffset: 0, count: formattedBytes.Length);

            // The image is created at the padded width so its rows match the flat array: with
            // adjusted_width a multiple of 4, each row of 2-byte pixels spans a whole number of
            // 4-byte units.
            Image<Gray, ushort> newImage = new Image<Gray, ushort>(width: adjusted_width, height: roiSize.Height);

            newImage.Bytes = formattedBytes;
            // Setting the ROI to the requested width and then calling Copy yields an image of
            // roiSize alone; for width 10 padded to 12, the two extra columns of every row are
            // dropped.
            newImage.ROI = new Rectangle(0, 0, roiSize.Width, roiSize.Height);
            imageOut = newImage.Copy(null);

            return 0;
        }

        /// <summary>
        /// Reads one non-CAP frame as an 8-bit bitmap, thresholding it with props.Threshold_Low and
        /// props.Threshold_High unless ignoreThreshold is set. CAP recordings are handed to
        /// ReadCapImagePooled and a stereo-configured instance throws. Returns 1 for a missing
        /// chunk handle and any non-zero native status unchanged, with dateTime set to MinValue and
        /// image to null in both cases.
        /// </summary>
        public unsafe byte ReadImagePooled(uint imageIndex, RecordingProperties props, bool ignoreThreshold, out DateTime dateTime, out System.Drawing.Bitmap image)
        {
            if (props.IsCapFormat)
            {
                return ReadCapImagePooled(imageIndex, props, ignoreThreshold, out dateTime, out image);
            }

            if (_stereo)
            {
                throw new Exception("ImageFileAccess.ReadImage called with _stereo = true");
            }

            // Frames are spread over chunk files of _imagesInEachFile frames each: with 100 frames
            // per file, imageIndex 250 maps to chunk 2 here and to frame 50 within that chunk
            // below. The cast to ushort keeps only the low 16 bits of the chunk number.
            ushort adjusted_index = (ushort)(imageIndex / _imagesInEachFile);

            // A null chunk list or a chunk number past the end of the list is reported as status 1
            // instead of throwing.
            if (_imgFilePtrList == null || _imgFilePtrList.Count <= adjusted_index)
            {
                dateTime = DateTime.MinValue;
                image = null;
                return 1;
            }

            IntPtr filePtr = _imgFilePtrList[adjusted_index];

            // Scratch for one whole stored frame, _bytesPerImage bytes, used for every pixel
            // format on this path.
            byte[] rawFileBytes = BufferPool.Instance.GetU8Buffer(poolName: "ifa_raw8", length: (int)_bytesPerImage);
            long targetTime; uint timeMS;
            uint reducedIndex = imageIndex % _imagesInEachFile;
            byte ret = 0;
            fixed (byte* pBuf = rawFileBytes)
            {
                // The native read is given this chunk's mutex and _chunkMutexTimeout, copies frame
                // reducedIndex of the chunk into pBuf and writes the stored time as a seconds
                // value and an extra count through the two pointers.
                ret = DBAccessInvoke.ReadImage(fchunkFile: filePtr, mutexHandle: _chunkMutexList[adjusted_index], mutexTimeout: _chunkMutexTimeout,
                                                imageIndex: reducedIndex, dataOut: pBuf, byteArraySize: _bytesPerImage, 
                                                dataTime: &targetTime, dataTimeExtra: &timeMS);
            }

            if (ret != 0)
            {
                dateTime = DateTime.MinValue;
                image = null;
                return ret;
            }

            byte[] convertedFileBytes;
            // The thresholded conversions take the low and high thresholds from props and return
            // pooled outputs; the unthresholded path converts Sixteen and Twelve without a range.
            if (ignoreThreshold == false)
            {
                if (props.ImageFormat == enImageFormat.Sixteen)
                {
                    convertedFileBytes = ConvertImageData.ConvertBytesSixteenToBytesEightPooled(width: (ushort)props.Width, height: (ushort)props.Height, bytesSixteen: rawFileBytes, threshold_low: props.Threshold_Low, threshold_high: props.Threshold_High);
                }
                else if (props.ImageFormat == enImageFormat.Twelve)
                {
                    convertedFileBytes = ConvertImageData.ConvertBytesTwelveToBytesEightPooled(width: (ushort)props.Width, height: (ushort)props.Height, bytesTwelve: rawFileBytes, threshold_low: props.Threshold_Low, threshold_high: props.Threshold_High);
                }
                else
                {
                    convertedFileBytes = ConvertImageData.ThresholdBytesEightToBytesEightPooled(width: (ushort)props.Width, height: (ushort)props.Height, bytesEight: rawFileBytes, threshold_low: props.Threshold_Low, threshold_high: props.Threshold_High);
                }
            }
            else
            {
                if (props.ImageFormat == enImageFormat.Sixteen)
                {
                    convertedFileBytes = ConvertImageData.ConvertBytesSixteenToBytesEight(width: (ushort)props.Width, height: (ushort)props.Height, bytesSixteen: rawFileBytes);
                }
                else if (props.ImageFormat == enImageFormat.Twelve)
                {
                    convertedFileBytes = ConvertImageData.ConvertBytesTwelveToBytesEight(width: (ushort)props.Width, height: (ushort)props.Height, bytesTwelve: rawFileBytes);
                }
                else
                {
                    // No copy is made for 8-bit frames without thresholding, so convertedFileBytes
                    // and rawFileBytes are the same array; the release code below depends on
                    // detecting this.
                    convertedFileBytes = rawFileBytes;
                }
            }

            try
            {
                // The extra count is added at 10 ticks per unit, one microsecond each: timeMS
                // 250000 gives 250000 * 10000 / 1000 = 2,500,000 ticks, a quarter of a second. The
                // cast to long is applied before the division by 1000.
                dateTime = ConvertImageData.ConvertFromUnix(targetTime);
                dateTime = new DateTime(dateTime.Ticks + (long)(timeMS * (ulong)TimeSpan.TicksPerMillisecond) / 1000);
            }
            catch (Exception)
            {
                // Any exception while converting the stored time leaves dateTime at
                // default(DateTime) instead of failing the whole read.
                dateTime = default;
            }

            // The converted buffer goes back to the pool right after BuildBitmap returns, so the
            // bitmap it builds has to hold its own pixel data.
            image = BuildBitmap(width: props.Width, height: props.Height, buffer8: convertedFileBytes);
            BufferPool.Instance.ReleaseBuffer(convertedFileBytes);
            // The reference check stops one array from being returned to the pool twice when the
            // unthresholded 8-bit path reused rawFileBytes as its output.
            if (!ReferenceEquals(rawFileBytes, convertedFileBytes))
            {
                BufferPool.Instance.ReleaseBuffer(rawFileBytes);
            }
            return 0;
        }


        /// <summary>
        /// Convenience overload that asks for the 16-bit data only, without display bytes or Bayer
        /// conversion; the discarded display array comes back null.
        /// </summary>
        public byte ReadImagePooled(uint imageIndex, RecordingProperties recProps, out DateTime dateTime, out ushort[] formattedBytes)
        {
            byte[] dummyBytes;
            return ReadImagePooled(imageIndex, recProps, out dateTime, out formattedBytes, false, out dummyBytes, false, false);
        }

        /// <summary>
        /// Reads one frame as 16-bit words in buffers from BufferPool.Instance, optionally
        /// converting Bayer data to grayscale and building 8-bit display bytes. CAP recordings go
        /// to ReadCapImagePooled. On the non-CAP path a missing chunk returns 1 and a failed native
        /// read returns its status, with all outs null and every buffer taken here already
        /// released.
        /// </summary>
        public unsafe byte ReadImagePooled(uint imageIndex, RecordingProperties recProps, out DateTime dateTime, out ushort[] dataWords, bool incDispBytes, out byte[] displayBytes, bool dataColToGray = false, bool dispColToGray = false)
        {
            if (recProps.IsCapFormat)
            {
                return ReadCapImagePooled(imageIndex, recProps, out dateTime, out dataWords, incDispBytes, out displayBytes, dataColToGray, dispColToGray);
            }
            else
            {
                // Same chunk mapping as the bitmap reader: imageIndex 250 with 100 frames per file
                // reads frame 50 of chunk 2.
                ushort adjusted_index = (ushort)(imageIndex / _imagesInEachFile);

                if (_imgFilePtrList == null || _imgFilePtrList.Count <= adjusted_index)
                {
                    dateTime = DateTime.MinValue;
                    dataWords = null;
                    displayBytes = null;
                    return 1;
                }

                IntPtr filePtr = IntPtr.Zero;
                filePtr = _imgFilePtrList[adjusted_index];
                byte[] rawFileBytes = null;
                ushort[] rawFileWords = null;

                long targetTime; uint timeMS;
                uint reducedIndex = imageIndex % _imagesInEachFile;
                byte ret;
                // Sixteen-bit frames are read straight into a word buffer of _bytesPerImage / 2
                // entries, which the native call sees as bytes, so they need no later conversion;
                // other formats are read as bytes and widened below.
                if (recProps.ImageFormat == enImageFormat.Sixteen)
                {
                    rawFileWords = BufferPool.Instance.GetU16Buffer(poolName: "ifa_raw16", length: (int)_bytesPerImage / 2);
                    fixed (ushort* pRes = rawFileWords)
                    {
                        ret = DBAccessInvoke.ReadImage(fchunkFile: filePtr, mutexHandle: _chunkMutexList[adjusted_index], mutexTimeout: _chunkMutexTimeout,
                                                        imageIndex: reducedIndex, dataOut: (byte*)pRes, byteArraySize: _bytesPerImage, 
                                                        dataTime: &targetTime, dataTimeExtra: &timeMS);
                    }
                }
                else
                {
                    rawFileBytes = BufferPool.Instance.GetU8Buffer(poolName: "ifa_raw8", length: (int)_bytesPerImage);
                    fixed (byte* pRes = rawFileBytes)
                    {
                        ret = DBAccessInvoke.ReadImage(fchunkFile: filePtr, mutexHandle: _chunkMutexList[adjusted_index], mutexTimeout: _chunkMutexTimeout,
                                                        imageIndex: reducedIndex, dataOut: pRes, byteArraySize: _bytesPerImage, 
                                                        dataTime: &targetTime, dataTimeExtra: &timeMS);
                    }
                }

                // On a failed read whichever scratch buffer was taken goes back to the pool before
                // the outs are cleared, so a failure leaves nothing outstanding.
                if (ret != 0)
                {
                    if (rawFileBytes != null)
                    {
                        BufferPool.Instance.ReleaseBuffer(rawFileBytes);
                    }
                    if (rawFileWords != null)
                    {
                        BufferPool.Instance.ReleaseBuffer(rawFileWords);
                    }

                    dateTime = DateTime.MinValue;
                    dataWords = null;
                    displayBytes = null;
                    return ret;
                }

                // Same time rule as above: the extra count adds one microsecond per unit, but here
                // a conversion exception is not caught.
                dateTime = ConvertImageData.ConvertFromUnix(targetTime);
                dateTime = new DateTime(dateTime.Ticks + (long)(timeMS * (ulong)TimeSpan.TicksPerMillisecond) / 1000);

                if (recProps.ImageFormat == enImageFormat.Sixteen)
                {
                    // Ownership of the 16-bit buffer passes to dataWords; nulling rawFileWords
                    // stops the release step below from returning an array the caller still holds.
                    dataWords = rawFileWords;
                    rawFileWords = null;
                }
                else if (recProps.ImageFormat == enImageFormat.Twelve)
                {
                    // Twelve and Eight data are widened into pooled word arrays, leaving
                    // rawFileBytes free to be released after the conversion.
                    dataWords = ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(width: (ushort)recProps.Width, height: (ushort)recProps.Height, bytesTwelve: rawFileBytes);
                }
                else
                {
                    dataWords = ConvertImageData.ConvertBytesEightToWordsSixteenPooled(width: (ushort)recProps.Width, height: (ushort)recProps.Height, bytesEight: rawFileBytes);
                }

                // Replaces dataWords with a grayscale copy built with the applied frame
                // orientation; the colour-filter words go back to the pool once result has been
                // filled, and result becomes the returned array.
                if (recProps.IsBayerImages & dataColToGray)
                {
                    ushort[] result = BufferPool.Instance.GetU16Buffer(poolName: "ifa_raw16", length: dataWords.Length);
                    ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(
                                                        width: (ushort)recProps.Width,
                                                        height: (ushort)recProps.Height,
                                                        iRot: (int)recProps.FrameOrientationApplied,
                                                        words16: dataWords,
                                                        grayscaleVals: result);
                    BufferPool.Instance.ReleaseBuffer(dataWords);
                    dataWords = result;
                }

                // Only raw bytes from the Twelve and Eight paths remain to be released here;
                // rawFileWords is already null after the Sixteen handover above.
                if (rawFileBytes != null)
                {
                    BufferPool.Instance.ReleaseBuffer(rawFileBytes);
                }
                if (rawFileWords != null)
                {
                    BufferPool.Instance.ReleaseBuffer(rawFileWords);
                }

                // Display bytes are built from dataWords after any grayscale step: Bayer frames
                // become gray or colour image bytes using the frame orientation, and other frames
                // are thresholded with Threshold_Low and Threshold_High.
                if (incDispBytes)
                {
                    if (recProps.IsBayerImages)
                    {
                        if (dispColToGray)
                        {
                            displayBytes = ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytesPooled(
                                                                                    width: (ushort)recProps.Width,
                                                                                    height: (ushort)recProps.Height,
                                                                                    iRot: (int)recProps.FrameOrientationApplied,
                                                                                    words16: dataWords);
                        }
                        else
                        {
                            displayBytes = ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToColorImageBytesPooled(
                                                                                    width: (ushort)recProps.Width,
                                                                                    height: (ushort)recProps.Height,
                                                                                    iRot: (int)recProps.FrameOrientationApplied,
                                                                                    words16: dataWords);
                        }
                    }
                    else
                    {
                        displayBytes = ConvertImageData.ConvertWordsSixteenToBytesEightPooled(width: (ushort)recProps.Width, height: (ushort)recProps.Height, wordsSixteen: dataWords, threshold_low: recProps.Threshold_Low, threshold_high: recProps.Threshold_High);
                    }
                }
                else
                {
                    displayBytes = null;
                }
                // ret is always 0 at this point, because any non-zero native status has already
                // been returned above.
                return ret;
            }
        }

        /// <summary>
        /// CAP counterpart of the pooled word reader: reads frame imageIndex through the CAP
        /// handle, converts it by the bit depth the native layer reports and returns pooled word
        /// and display buffers. Returns 1 when no CAP file is open and 2 when the native read
        /// fails, with dateTime at MinValue and both arrays null.
        /// </summary>
        public unsafe byte ReadCapImagePooled(uint imageIndex, RecordingProperties recProps, out DateTime dateTime, out ushort[] dataWords, bool incDispBytes, out byte[] displayBytes, bool dataColToGray = false, bool dispColToGray = false)
        {
            // A wrong format is treated as a caller error and throws, while a missing CAP handle
            // below is reported as status 1.
            if (recProps.IsCapFormat == false)
            {
                throw new Exception("ImageFileAccess.ReadCapImagePooled called with props.IsCapFormat = false");
            }

            // Outs are given their failure values first so the early returns leave them defined.
            long targetTime = 0;
            uint timeMS = 0;
            dateTime = DateTime.MinValue;
            dataWords = null;
            displayBytes = null;
            if (_pCapFile == IntPtr.Zero)
            {
                return 1;
            }

            // One frame of raw CAP data, _bytesPerImage bytes, filled by a single native call.
            byte[] rawFileBytes = BufferPool.Instance.GetU8Buffer(poolName: "ifa_craw8", length: (int)_bytesPerImage);
            fixed (byte* pBuf = rawFileBytes)
            {
                // The CAP read is addressed by the global frame index with no chunk mapping, uses
                // _capMutexTimeout, and reports a seconds value and an extra count as out values;
                // a positive result means success.
                bool ret = 0 < DBAccessInvoke.CapRead(_pCapFile, _capMutexTimeout, address: imageIndex, result: pBuf, out ulong dataTimeSub_dateTimeInSeconds, out uint dataTimeExtra_dateTimeInMilliSeconds);
                if (ret == false)
                {
                    // The raw buffer is returned before leaving with status 2, so a failed read
                    // holds no pool buffer.
                    BufferPool.Instance.ReleaseBuffer(rawFileBytes);
                    return 2;
                }
                targetTime = (long)dataTimeSub_dateTimeInSeconds;
                timeMS = dataTimeExtra_dateTimeInMilliSeconds;
            }

            // Bit depth and the byte-swap setting come from the native CAP layer after the read,
            // and both conversions below receive the swap flag.
            int bpp = DBAccessInvoke.CapBitsPerPixel();
            bool CapSwapBytes = DBAccessInvoke.CapSwapBytes();

            // Unlike the bitmap reader, an exception from the time conversion propagates out of
            // this method.
            dateTime = ConvertImageData.ConvertFromUnix(targetTime);
            dateTime = new DateTime(dateTime.Ticks + (long)(timeMS * (ulong)TimeSpan.TicksPerMillisecond) / 1000);
            if (bpp == 8)
            {
                // Eight-bit CAP data pass through a native 8-to-8 conversion into Width * Height
                // bytes, e.g. 1,228,800 for 1280 by 960, before being widened to pooled words.
                byte[] convertedBytes = BufferPool.Instance.GetU8Buffer(poolName: "ifa_ccnv8", length: (recProps.Width * recProps.Height));
                fixed (byte* pRes = convertedBytes)
                {
                    fixed (byte* pBuf = rawFileBytes)
                    {
                        DBAccessInvoke.ConvertCapImage8to8(resultEight: (IntPtr)pRes, dataEight: (IntPtr)pBuf, numPixels: (uint)convertedBytes.Length, swapBytes: CapSwapBytes);
                    }
                }

                dataWords = ConvertImageData.ConvertBytesEightToWordsSixteenPooled(width: (ushort)recProps.Width, height: (ushort)recProps.Height, bytesEight: convertedBytes);
                // The intermediate 8-bit buffer is released as soon as the words exist, since only
                // dataWords is returned.
                BufferPool.Instance.ReleaseBuffer(convertedBytes);
            }
            else if (bpp == 12)
            {
                // Twelve-bit CAP data are unpacked by the native layer directly into a pooled word
                // array of Width * Height entries, which becomes dataWords without a further copy.
                ushort[] bytesTwelveResult = BufferPool.Instance.GetU16Buffer(poolName: "ifa_ccnv16", length: recProps.Width * recProps.Height);
                fixed (ushort* pRes = bytesTwelveResult)
                {
                    fixed (byte* pBuf = rawFileBytes)
                    {
                        DBAccessInvoke.ConvertCapImage12to16(resultTwelve: (IntPtr)pRes, dataTwelve: (IntPtr)pBuf, numPixels: (uint)bytesTwelveResult.Length, swapBytes: CapSwapBytes);
                    }
                }
                dataWords = bytesTwelveResult;
            }
            else
            {
                // Any bit depth other than 8 or 12 throws.
                throw new Exception("ImageFileAccess.ReadCapImagePooled unsupported CAP bit depth");
            }

            if (rawFileBytes != null)
            {
                BufferPool.Instance.ReleaseBuffer(rawFileBytes);
            }

            if (incDispBytes)
            {
                // Display bytes for CAP frames are always thresholded grayscale using
                // Threshold_Low and Threshold_High; there is no Bayer branch on this path.
                displayBytes = ConvertImageData.ConvertWordsSixteenToBytesEightPooled(width: (ushort)recProps.Width, height: (ushort)recProps.Height, wordsSixteen: dataWords, threshold_low: recProps.Threshold_Low, threshold_high: recProps.Threshold_High);
            }
            else
            {
                displayBytes = null;
            }
            return 0;
        }

        /// <summary>
        /// Non-pooled convenience overload that returns words only; colToGray is passed on as
        /// dataColToGray.
        /// </summary>
        public byte ReadImage(uint imageIndex, RecordingProperties recProps, out DateTime dateTime, out ushort[] formattedBytes, bool colToGray = false)
        {
            byte[] dummyBytes;
            return ReadImage(imageIndex, recProps, out dateTime, out formattedBytes, false, out dummyBytes, colToGray, false);
        }

        /// <summary>
        /// Same shape as the overload above but goes through ReadImageUnsafe, which opens the chunk
        /// file for this one read.
        /// </summary>
        public byte ReadImageUnsafe(uint imageIndex, RecordingProperties recProps, out DateTime dateTime, out ushort[] formattedBytes, bool colToGray = false)
        {
            byte[] dummyBytes;
            return ReadImageUnsafe(imageIndex, recProps, out dateTime, out formattedBytes, false, out dummyBytes, colToGray, false);
        }

        /// <summary>
        /// Reads one frame as freshly allocated 16-bit words with optional display bytes. CAP
        /// recordings go to ReadCapImage and stereo recordings to the left channel of
        /// ReadImagePairChan; mono frames follow the chunk mapping, conversions and status codes of
        /// the pooled word reader but with new arrays, so nothing has to be returned to the pool.
        /// </summary>
        public unsafe byte ReadImage(uint imageIndex, RecordingProperties recProps, out DateTime dateTime, out ushort[] dataWords, bool incDispBytes, out byte[] displayBytes,
                                        bool dataColToGray = false, bool dispColToGray = false)
        {
            if (recProps.IsCapFormat)
            {
                return ReadCapImage(imageIndex, recProps, out dateTime, out dataWords, incDispBytes, out displayBytes, dataColToGray, dispColToGray);
            }
            else
            {
                if (recProps.IsStereo)
                {
                    // Stereo recordings read only the left channel through this method.
                    return ReadImagePairChan(enStereoChannel.LT, imageIndex, recProps, out dateTime, out dataWords, incDispBytes, out displayBytes);
                }
                else
                {
                    if (_stereo)
                    {
                        // A stereo-configured instance cannot serve a mono read and throws here.
                        throw new Exception("ImageFileAccess.ReadImage called with _stereo = true");
                    }

                    // Chunk number by division and frame within the chunk by remainder, as in the
                    // pooled readers.
                    ushort adjusted_index = (ushort)(imageIndex / _imagesInEachFile);

                    if (_imgFilePtrList == null || _imgFilePtrList.Count <= adjusted_index)
                    {
                        dateTime = DateTime.MinValue;
                        dataWords = null;
                        displayBytes = null;
                        return 1;
                    }

                    IntPtr filePtr = IntPtr.Zero;
                    filePtr = _imgFilePtrList[adjusted_index];
                    byte[] rawFileBytes = null;
                    ushort[] rawFileWords = null;

                    long targetTime; uint timeMS;
                    uint reducedIndex = imageIndex % _imagesInEachFile;
                    byte ret;
                    if (recProps.ImageFormat == enImageFormat.Sixteen)
                    {
                        // Arrays are allocated per call instead of pooled; for Sixteen the word
                        // array filled by the native call becomes dataWords directly.
                        rawFileWords = new ushort[_bytesPerImage / 2];
                        fixed (ushort* pRes = rawFileWords)
                        {
                            ret = DBAccessInvoke.ReadImage(fchunkFile: filePtr, mutexHandle: _chunkMutexList[adjusted_index], mutexTimeout: _chunkMutexTimeout,
                                                            imageIndex: reducedIndex, dataOut: (byte*)pRes, byteArraySize: _bytesPerImage, 
                                                            dataTime: &targetTime, dataTimeExtra: &timeMS);
                        }
                    }
                    else
                    {
                        rawFileBytes = new byte[_bytesPerImage];
                        fixed (byte* pRes = rawFileBytes)
                        {
                            ret = DBAccessInvoke.ReadImage(fchunkFile: filePtr, mutexHandle: _chunkMutexList[adjusted_index], mutexTimeout: _chunkMutexTimeout,
                                                            imageIndex: reducedIndex, dataOut: pRes, byteArraySize: _bytesPerImage, 
                                                            dataTime: &targetTime, dataTimeExtra: &timeMS);
                        }
                    }

                    // No release step is needed on failure, since neither raw array came from the
                    // pool.
                    if (ret != 0)
                    {
                        dateTime = DateTime.MinValue;
                        dataWords = null;
                        displayBytes = null;
                        return ret;
                    }

                    // Time rule as in the other readers, one microsecond per unit of the extra
                    // count; a conversion exception propagates.
                    dateTime = ConvertImageData.ConvertFromUnix(targetTime);
                    dateTime = new DateTime(dateTime.Ticks + (long)(timeMS * (ulong)TimeSpan.TicksPerMillisecond) / 1000);

                    if (recProps.ImageFormat == enImageFormat.Sixteen)
                    {
                        dataWords = rawFileWords;
                    }
                    else if (recProps.ImageFormat == enImageFormat.Twelve)
                    {
                        // Twelve and Eight data are widened into new word arrays; the raw byte
                        // array is simply left to the garbage collector.
                        dataWords = ConvertImageData.ConvertBytesTwelveToWordsSixteen(width: (ushort)recProps.Width, height: (ushort)recProps.Height, bytesTwelve: rawFileBytes);
                    }
                    else
                    {
                        dataWords = ConvertImageData.ConvertBytesEightToWordsSixteen(width: (ushort)recProps.Width, height: (ushort)recProps.Height, bytesEight: rawFileBytes);
                    }

                    if (recProps.IsBayerImages & dataColToGray)
                    {
                        // The grayscale copy goes into a new array with the applied frame
                        // orientation, and the colour-filter words are dropped.
                        ushort[] result = new ushort[dataWords.Length];
                        ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(
                                                            width: (ushort)recProps.Width,
                                                            height: (ushort)recProps.Height,
                                                            iRot: (int)recProps.FrameOrientationApplied,
                                                            words16: dataWords,
                                                            grayscaleVals: result);
                        dataWords = result;
                    }

                    // Display bytes follow the same rules as the pooled reader, but every
                    // conversion here returns a new array.
                    if (incDispBytes)
                    {
                        if (recProps.IsBayerImages)
                        {
                            if (dispColToGray)
                            {
                                displayBytes = ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytes(
                                                                                        width: (ushort)recProps.Width,
                                                                                        height: (ushort)recProps.Height,
                                                                                        iRot: (int)recProps.FrameOrientationApplied,
                                                                                        words16: dataWords);
                            }
                            else
                            {
                                displayBytes = ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToColorImageBytes(
                                                                                        width: (ushort)recProps.Width,
                                                                                        height: (ushort)recProps.Height,
                                                                                        iRot: (int)recProps.FrameOrientationApplied,
                                                                                        words16: dataWords);
                            }
                        }
                        else
                        {
                            displayBytes = ConvertImageData.ConvertWordsSixteenToBytesEight(
                                                                    width: (ushort)recProps.Width,
                                                                    height: (ushort)recProps.Height,
                                                                    wordsSixteen: dataWords,
                                                                    threshold_low: recProps.Threshold_Low,
                                                                    threshold_high: recProps.Threshold_High);
                        }
                    }
                    else
                    {
                        displayBytes = null;
                    }

                    // ret is 0 here, since any non-zero status returned earlier.
                    return ret;
                }
            }
        }

        /// <summary>
        /// Non-pooled CAP reader with the same read and conversion steps as ReadCapImagePooled,
        /// except that a missing CAP handle throws and the returned arrays are allocated fresh;
        /// only the raw buffer and the 8-bit intermediate come from the pool. Returns 2 when the
        /// native read fails.
        /// </summary>
        public unsafe byte ReadCapImage(uint imageIndex, RecordingProperties recProps, out DateTime dateTime, out ushort[] dataWords, bool incDispBytes, out byte[] displayBytes,
                                            bool dataColToGray = false, bool dispColToGray = false)
        {
            if (recProps.IsCapFormat == false)
            {
                throw new Exception("ImageFileAccess.ReadCapImage called with props.IsCapFormat = false");
            }
            if (_pCapFile == IntPtr.Zero)
            {
                throw new Exception("ImageFileAccess.ReadCapImage called with _pCapFile == IntPtr.Zero");
            }

            // Raw CAP data use the same pool name as the pooled CAP reader; this buffer is
            // released on every path that returns normally.
            byte[] rawFileBytes = BufferPool.Instance.GetU8Buffer(poolName: "ifa_craw8", length: (int)_bytesPerImage);
            long targetTime = 0;
            uint timeMS = 0;
            dateTime = DateTime.MinValue;
            dataWords = null;
            displayBytes = null;
            fixed (byte* pBuf = rawFileBytes)
            {
                // Positive native result means success; on failure the raw buffer is released and
                // status 2 returned.
                bool ret = 0 < DBAccessInvoke.CapRead(_pCapFile, _capMutexTimeout, address: imageIndex, result: pBuf, out ulong dataTimeSub_dateTimeInSeconds, out uint dataTimeExtra_dateTimeInMilliSeconds);
                if (ret == false)
                {
                    BufferPool.Instance.ReleaseBuffer(rawFileBytes);
                    return 2;
                }
                targetTime = (long)dataTimeSub_dateTimeInSeconds;
                timeMS = dataTimeExtra_dateTimeInMilliSeconds;
            }

            int bpp = DBAccessInvoke.CapBitsPerPixel();
            bool CapSwapBytes = DBAccessInvoke.CapSwapBytes();

            dateTime = ConvertImageData.ConvertFromUnix(targetTime);
            dateTime = new DateTime(dateTime.Ticks + (long)(timeMS * (ulong)TimeSpan.TicksPerMillisecond) / 1000);
            // The branch follows the bit depth reported by the native CAP layer, with the swap
            // flag passed to both conversions.
            if (bpp == 8)
            {
                byte[] convertedBytes = BufferPool.Instance.GetU8Buffer(poolName: "ifa_ccnv8", length: (recProps.Width * recProps.Height));
                fixed (byte* pRes = convertedBytes)
                {
                    fixed (byte* pBuf = rawFileBytes)
                    {
                        DBAccessInvoke.ConvertCapImage8to8(resultEight: (IntPtr)pRes, dataEight: (IntPtr)pBuf, numPixels: (uint)convertedBytes.Length, swapBytes: CapSwapBytes);
                    }
                }

                // The widened words are a new array, so only the intermediate 8-bit buffer goes
                // back to the pool.
                dataWords = ConvertImageData.ConvertBytesEightToWordsSixteen(width: (ushort)recProps.Width, height: (ushort)recProps.Height, bytesEight: convertedBytes);
                BufferPool.Instance.ReleaseBuffer(convertedBytes);
            }
            else if (bpp == 12)
            {
                // Twelve-bit data are unpacked by the native layer straight into the new array of
                // Width * Height words that is returned.
                dataWords = new ushort[recProps.Width * recProps.Height];
                fixed (ushort* pRes = dataWords)
                {
                    fixed (byte* pBuf = rawFileBytes)
                    {
                        DBAccessInvoke.ConvertCapImage12to16(resultTwelve: (IntPtr)pRes, dataTwelve: (IntPtr)pBuf, numPixels: (uint)dataWords.Length, swapBytes: CapSwapBytes);
                    }
                }
            }
            else
            {
                // Any bit depth other than 8 or 12 throws.
                throw new Exception("ImageFileAccess.ReadCapImage unsupported CAP bit depth");
            }

            if (rawFileBytes != null)
            {
                BufferPool.Instance.ReleaseBuffer(rawFileBytes);
            }

            if (incDispBytes)
            {
                // Display bytes are thresholded grayscale built into a new array, with no Bayer
                // handling on the CAP path.
                displayBytes = ConvertImageData.ConvertWordsSixteenToBytesEight(width: (ushort)recProps.Width, height: (ushort)recProps.Height,
                                                                        wordsSixteen: dataWords, threshold_low: recProps.Threshold_Low, threshold_high: recProps.Threshold_High);
            }
            else
            {
                displayBytes = null;
            }

            return 0;
        }

        /// <summary>
        /// Reads one mono frame without the cached chunk handles or their mutexes: it builds the
        /// chunk file name, opens that file for this call, reads with the native unsafe reader and
        /// schedules the close on a background task. Conversions and outputs then match the mono
        /// path of ReadImage, using fresh arrays.
        /// </summary>
        public unsafe byte ReadImageUnsafe(uint imageIndex, RecordingProperties recProps, out DateTime dateTime, out ushort[] dataWords, bool incDispBytes, out byte[] displayBytes,
                                            bool dataColToGray = false, bool dispColToGray = false)
        {
            // Chunk number as in the other readers, but the file name uses it plus 1: imageIndex
            // 250 with 100 frames per file opens chunk file 3 and reads frame 50 in it.
            ushort fileIndex = (ushort)(imageIndex / _imagesInEachFile);

            IntPtr filePtr = IntPtr.Zero;

            byte[] rawFileBytes = null;
            ushort[] rawFileWords = null;

            long targetTime; uint timeMS;
            uint reducedIndex = imageIndex % _imagesInEachFile;
            byte ret = 0;
            try
            {
                //get filename string and open file to IntPtr
                StringBuilder filename = GenerateDivFilename(directoryName: _directoryName, baseFilename: _baseFilename, frameNumber: (ushort)(fileIndex + 1), fileExtension: null);
                filePtr = DBAccessInvoke.OpenImageChunk(filename);
                // When the chunk cannot be opened, all cached chunk handles and the header file
                // handle are closed and _pHeaderFile is reset to zero.
                if (filePtr == IntPtr.Zero)
                {
                    CloseAllImageChunks();
                    if (_pHeaderFile != IntPtr.Zero)
                    {
                        _ = DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
                        _pHeaderFile = IntPtr.Zero;
                    }
                }

                if (recProps.ImageFormat == enImageFormat.Sixteen)
                {
                    rawFileWords = new ushort[_bytesPerImage / 2];
                    fixed (ushort* pRes = rawFileWords)
                    {
                        // This native read receives no mutex or timeout, unlike the reads through
                        // _imgFilePtrList.
                        ret = DBAccessInvoke.ReadImageUnsafe(fchunkFile: filePtr, imageIndex: reducedIndex, dataOut: (byte*)pRes, byteArraySize: _bytesPerImage, 
                                                        dataTime: &targetTime, dataTimeExtra: &timeMS);
                    }
                }
                else
                {
                    rawFileBytes = new byte[_bytesPerImage];
                    fixed (byte* pRes = rawFileBytes)
                    {
                        ret = DBAccessInvoke.ReadImageUnsafe(fchunkFile: filePtr, imageIndex: reducedIndex, dataOut: pRes, byteArraySize: _bytesPerImage, 
                                                        dataTime: &targetTime, dataTimeExtra: &timeMS);
                    }
                }

                // A non-zero native status is returned as is; the finally block below still
                // schedules the close of the opened handle.
                if (ret != 0)
                {
                    dateTime = DateTime.MinValue;
                    dataWords = null;
                    displayBytes = null;
                    return ret;
                }
            }
            finally
            {
                // The close runs on a thread-pool task that is not awaited, so the read returns
                // without waiting for the handle to close; the lambda captures filePtr, skips a
                // zero handle, and the finally block runs on every exit from the try, including
                // the early return and exceptions.
                _ = System.Threading.Tasks.Task.Run(() =>
                {
                    if (filePtr != IntPtr.Zero)
                    {
                        DBAccessInvoke.CloseImageChunkUnsafe(filePtr);
                    }
                });
            }

            try
            {
                // Same time rule as elsewhere, one microsecond per unit of the extra count, but a
                // conversion exception leaves dateTime at default(DateTime).
                dateTime = ConvertImageData.ConvertFromUnix(targetTime);
                dateTime = new DateTime(dateTime.Ticks + (long)(timeMS * (ulong)TimeSpan.TicksPerMillisecond) / 1000);
            }
            catch (Exception)
            {
                dateTime = default;
            }

            // For Sixteen the word array filled by the native read is returned directly; Twelve
            // and Eight are widened into new word arrays.
            if (recProps.ImageFormat == enImageFormat.Sixteen)
            {
                dataWords = rawFileWords;
            }
            else if (recProps.ImageFormat == enImageFormat.Twelve)
            {
                dataWords = ConvertImageData.ConvertBytesTwelveToWordsSixteen(width: (ushort)recProps.Width, height: (ushort)recProps.Height, bytesTwelve: rawFileBytes);
            }
            else
            {
                dataWords = ConvertImageData.ConvertBytesEightToWordsSixteen(width: (ushort)recProps.Width, height: (ushort)recProps.Height, bytesEight: rawFileBytes);
            }

            // The grayscale copy uses the applied frame orientation and replaces the colour-filter
            // words in a new array.
            if (recProps.IsBayerImages & dataColToGray)
            {
                ushort[] result = new ushort[dataWords.Length];
                ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(
                                                    width: (ushort)recProps.Width,
                                                    height: (ushort)recProps.Height,
                                                    iRot: (int)recProps.FrameOrientationApplied,
                                                    words16: dataWords,
                                                    grayscaleVals: result);
                dataWords = result;
            }

            // Display bytes follow the same Bayer and threshold rules as ReadImage, each built
            // into a new array.
            if (incDispBytes)
            {
                if (recProps.IsBayerImages)
                {
                    if (dispColToGray)
                    {
                        displayBytes = ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytes(
                                                                                width: (ushort)recProps.Width,
                                                                                height: (ushort)recProps.Height,
                                                                                iRot: (int)recProps.FrameOrientationApplied,
                                                                                words16: dataWords);
                    }
                    else
                    {
                        displayBytes = ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToColorImageBytes(
                                                                                width: (ushort)recProps.Width,
                                                                                height: (ushort)recProps.Height,
                                                                                iRot: (int)recProps.FrameOrientationApplied,
                                                                                words16: dataWords);
                    }
                }
                else
                {
                    displayBytes = ConvertImageData.ConvertWordsSixteenToBytesEight(
                                                            width: (ushort)recProps.Width,
                                                            height: (ushort)recProps.Height,
                                                            wordsSixteen: dataWords,
                                                            threshold_low: recProps.Threshold_Low,
                                                            threshold_high: recProps.Threshold_High);
                }
            }
            else
            {
                displayBytes = null;
            }

            // ret is 0 here, since any non-zero native status returned inside the first try block.
            return ret;
        }
    }
}
