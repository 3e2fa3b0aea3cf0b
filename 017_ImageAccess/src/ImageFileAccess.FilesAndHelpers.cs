namespace ImageAccess
{
    using Emgu.CV;
    using Emgu.CV.Structure;
    using LorraRex.Convert;
    using QUAVIREX.Common;
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    public partial class ImageFileAccess
    {
        #region File names

        /// <summary>
        /// Full name of one chunk file of the recording: directoryName\baseFilename_NNNN.div, with
        /// the 1-based chunk number in four digits. Right-eye chunks of a stereo recording pass
        /// fileExtension "A", which is added to the name: baseFilenameA_NNNN.div, so the last four
        /// characters of every chunk name stay its number.
        /// </summary>
        private StringBuilder GenerateDivFilename(string directoryName, string baseFilename, ushort frameNumber, string fileExtension = null)
        {
            string name = string.Format("{0}{1}_{2:D4}.div", baseFilename, fileExtension, frameNumber);
            return new StringBuilder(Path.Combine(directoryName, name));
        }

        /// <summary>
        /// The header file name of the recording that is open or being written.
        /// </summary>
        public string GetFilename()
        {
            return _currFilename;
        }

        /// <summary>
        /// The folder beside the header file that holds the chunk files and the companion files.
        /// </summary>
        public string GetDivFilesDirectory()
        {
            return _directoryName;
        }

        #endregion File names

        #region Image size

        /// <summary>
        /// Bytes that one frame takes in a chunk file: one byte per pixel for 8-bit, two pixels in
        /// three bytes for packed 12-bit (an odd pixel count rounds up, (3n+1)/2), two bytes per
        /// pixel for 16-bit.
        /// </summary>
        public uint BytesPerImage(RecordingProperties recProps)
        {
            uint pixels = (uint)recProps.Width * recProps.Height;
            switch (recProps.ImageFormat)
            {
                case enImageFormat.TwelveBit: return (3 * pixels + 1) / 2;
                case enImageFormat.SixteenBit: return 2 * pixels;
                default: return pixels;
            }
        }

        #endregion Image size

        #region RectangleToArray/ArrayToRectangle

        /// <summary>
        /// The header keeps a rectangle as four values: X, Y, Width, Height.
        /// </summary>
        private uint[] RectangleToArray(Rectangle rect)
        {
            return new uint[] { (uint)rect.X, (uint)rect.Y, (uint)rect.Width, (uint)rect.Height };
        }

        public static Rectangle ArrayToRectangle(uint[] values)
        {
            if (values == null || values.Length < 4)
            {
                return Rectangle.Empty;
            }
            return new Rectangle((int)values[0], (int)values[1], (int)values[2], (int)values[3]);
        }

        #endregion RectangleToArray/ArrayToRectangle

        #region BuildBitmap

        /// <summary>
        /// An 8-bit grey bitmap (indexed, grey palette) of width x height from one byte per pixel,
        /// row after row. The pixels are copied, so buffer8 may be reused afterwards.
        /// </summary>
        public static Bitmap BuildBitmap(ushort width, ushort height, byte[] buffer8)
        {
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            ColorPalette palette = bmp.Palette;
            for (int i = 0; i < 256; i++)
            {
                palette.Entries[i] = _palette_8Bit[i];
            }
            bmp.Palette = palette;

            BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            for (int row = 0; row < height; row++)
            {
                Marshal.Copy(buffer8, row * width, data.Scan0 + row * data.Stride, width);
            }
            bmp.UnlockBits(data);
            return bmp;
        }

        #endregion BuildBitmap

        #region Reference frame

        /// <summary>
        /// The reference (median) frame file: name\name.amp for a reference over the whole
        /// recording, name\name.amq for one over part of it.
        /// </summary>
        private string ReferenceFilename(bool full)
        {
            return Path.Combine(_directoryName, _baseFilename + (full ? _fullExt : _partExt));
        }

        /// <summary>
        /// Writes the reference frame (length 16-bit values) computed over frames start..end.
        /// full marks a reference over the whole recording. Returns 0 on success.
        /// </summary>
        public unsafe byte WriteReferenceFrame(ushort[] referenceFrame, uint length, uint start, uint end, bool full)
        {
            ReferenceFileInfo rfi = new ReferenceFileInfo();
            rfi.file_version = CURRENT_FILE_VERSION;
            rfi.start_frame = start;
            rfi.end_frame = end;
            fixed (ushort* pRef = referenceFrame)
            {
                return DBAccessInvoke.CreateMedianFile(new StringBuilder(ReferenceFilename(full)), rfi, pRef, length);
            }
        }

        /// <summary>
        /// Reads the saved reference frame, the full one if present, else the partial one, with the
        /// span of frames it was computed over. Returns null (and 0, 0) when there is none.
        /// </summary>
        public unsafe ushort[] GetReferenceFrame(RecordingProperties recProps, out uint start, out uint stop)
        {
            start = 0;
            stop = 0;
            string filename = ReferenceFilename(true);
            if (!File.Exists(filename))
            {
                filename = ReferenceFilename(false);
                if (!File.Exists(filename))
                {
                    return null;
                }
            }

            ushort[] referenceFrame = new ushort[recProps.Width * recProps.Height];
            IntPtr pInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ReferenceFileInfo)));
            try
            {
                byte ret;
                fixed (ushort* pRef = referenceFrame)
                {
                    ret = DBAccessInvoke.ReadMedianFile(new StringBuilder(filename), pInfo, pRef, (uint)referenceFrame.Length,
                        new StringBuilder(CURRENT_FILE_VERSION));
                }
                if (ret != 0)
                {
                    return null;
                }
                ReferenceFileInfo rfi = (ReferenceFileInfo)Marshal.PtrToStructure(pInfo, typeof(ReferenceFileInfo));
                start = rfi.start_frame;
                stop = rfi.end_frame;
            }
            finally
            {
                Marshal.FreeHGlobal(pInfo);
            }
            return referenceFrame;
        }

        public bool FullReferenceFrameExists()
        {
            return File.Exists(ReferenceFilename(true));
        }

        public void RemovePartialAmpFile()
        {
            string filename = ReferenceFilename(false);
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }

        #endregion Reference frame

        #region ReadImageROI16Bit

        /// <summary>
        /// Reads a region of one frame as 16-bit words (8-bit pixels widened, 12-bit unpacked), with
        /// no thresholds, into a new image of exactly roiSize. Capture-format recordings go to ReadCapImageROI16Bit. Returns 1 when the
        /// chunk for the index is not open, 255 for a format the region read does not handle, or
        /// the native code when the read fails.
        /// </summary>
        public unsafe byte ReadImageROI16Bit(uint imageIndex, RecordingProperties props, Point roiPoint, Size roiSize, out Image<Gray, ushort> imageOut)
        {
            imageOut = null;
            if (props.IsCapFormat)
            {
                return ReadCapImageROI16Bit(imageIndex, props, roiPoint, roiSize, out imageOut);
            }
            if (_stereo)
            {
                throw new Exception("ImageFileAccess.ReadImageROI16Bit called with _stereo = true");
            }

            ushort listIndex = (ushort)(imageIndex / _imagesInEachFile);
            if (_imgFilePtrList == null || _imgFilePtrList.Count <= listIndex)
            {
                return 1;
            }

            // Rows come back padded to a multiple of 4 pixels, as in ReadImageROI.
            int width = roiSize.Width % 4 == 0 ? roiSize.Width : roiSize.Width + (4 - (roiSize.Width % 4));
            bool twelveBit = props.ImageFormat == enImageFormat.TwelveBit;
            if (!twelveBit && props.ImageFormat != enImageFormat.EightBit)
            {
                return 255;
            }
            byte[] regionBytes = new byte[twelveBit ? (3 * width * roiSize.Height + 1) / 2 : width * roiSize.Height];

            long unix;
            uint micros;
            byte ret;
            fixed (byte* pRegion = regionBytes)
            {
                ret = DBAccessInvoke.ReadImageRegionBytes(_imgFilePtrList[listIndex], _chunkMutexList[listIndex],
                    _chunkMutexTimeout, imageIndex % _imagesInEachFile,
                    (uint)roiPoint.X, (uint)roiPoint.Y, (uint)roiSize.Width, (uint)roiSize.Height, props.Width,
                    (uint)props.ImageFormat, pRegion, _bytesPerImage, &unix, &micros);
            }
            if (ret != 0)
            {
                return ret;
            }

            ushort[] words = twelveBit
                ? ConvertImageData.ConvertBytesTwelveToWordsSixteen((ushort)width, (ushort)roiSize.Height, regionBytes)
                : ConvertImageData.ConvertBytesEightToWordsSixteen((ushort)width, (ushort)roiSize.Height, regionBytes);
            byte[] wordBytes = new byte[words.Length * 2];
            Buffer.BlockCopy(words, 0, wordBytes, 0, wordBytes.Length);

            Image<Gray, ushort> image = new Image<Gray, ushort>(width, roiSize.Height);
            image.Bytes = wordBytes;
            image.ROI = new Rectangle(0, 0, roiSize.Width, roiSize.Height);
            imageOut = image.Copy();
            return 0;
        }

        #endregion ReadImageROI16Bit

        #region Recording files

        /// <summary>
        /// The acquisition type stored in the header of a recording, without opening it. Unknown
        /// (0) when the header cannot be read.
        /// </summary>
        public static enAcquisitionType GetRecordingType(string filename)
        {
            IntPtr status;
            ushort type = DBAccessInvoke.GetRecordingType(new StringBuilder(filename), new HeaderFileInfo(), new StringBuilder(), out status);
            return status == IntPtr.Zero ? (enAcquisitionType)type : default(enAcquisitionType);
        }

        /// <summary>
        /// True when the header file of the recording cannot be opened exclusively, i.e. another
        /// program (or another ImageFileAccess) holds it.
        /// </summary>
        public static bool IsRecordingInUse(string filename)
        {
            try
            {
                using (new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return File.Exists(filename);
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
        }

        /// <summary>
        /// Reads only the header of a recording into recProps (left as it was on failure). Returns
        /// the OpenImageFile codes: 0, 1 unknown version, 2 unsupported version, 4 not found.
        /// </summary>
        public byte GetHeaderInfo(string filename, ref RecordingProperties recProps)
        {
            if (!File.Exists(filename))
            {
                return 4;
            }
            ImageFileAccess header = new ImageFileAccess(_logger);
            header._currFilename = filename;
            int retCode = header.OpenHeaderFile(out HeaderFileInfo fi);
            header.CloseImageFile();
            if (retCode == 0)
            {
                recProps = new RecordingProperties(fi);
            }
            return (byte)retCode;
        }

        /// <summary>
        /// Deletes a recording (its header and its folder) by name, closing it first if it is the
        /// one open here. wait as for DeleteCurrentRecording.
        /// </summary>
        public void DeleteQuavirexRecording(string filename, bool wait = true)
        {
            if (_currFilename != null && Path.GetFullPath(_currFilename) == Path.GetFullPath(filename))
            {
                CloseImageFile();
            }
            _currFilename = filename;
            SetupBaseFilename(filename, out _directoryName, out _baseFilename);
            DeleteCurrentRecording(wait);
        }

        public static void DeleteRecordingFiles(string filename, bool wait)
        {
            new ImageFileAccess(_logger).DeleteQuavirexRecording(filename, wait);
        }

        /// <summary>
        /// Renames a closed recording: the header file, its folder, and every file in the folder
        /// named after the recording (chunks, reference and motion-basis files).
        /// </summary>
        public static enRenameResult RenameRecording(string oldFilename, string newFilename)
        {
            if (File.Exists(newFilename))
            {
                return enRenameResult.FileAlreadyExists;
            }
            if (IsRecordingInUse(oldFilename))
            {
                return enRenameResult.FileAlreadyOpen;
            }
            SetupBaseFilename(oldFilename, out string oldDir, out string oldBase);
            SetupBaseFilename(newFilename, out string newDir, out string newBase);
            if (Directory.Exists(newDir))
            {
                return enRenameResult.FileAlreadyExists;
            }

            File.Move(oldFilename, newFilename);
            if (Directory.Exists(oldDir))
            {
                Directory.Move(oldDir, newDir);
                foreach (string file in Directory.GetFiles(newDir, oldBase + "*"))
                {
                    string name = Path.GetFileName(file);
                    File.Move(file, Path.Combine(newDir, newBase + name.Substring(oldBase.Length)));
                }
            }
            return enRenameResult.Success;
        }

        #endregion Recording files

        #region Bitmap helpers

        /// <summary>
        /// The pixels of a bitmap, row after row without the stride padding, in its own pixel
        /// format (so bytes per pixel = length / (width * height)).
        /// </summary>
        public static byte[] BitmapToByteArray(Bitmap bmp)
        {
            int rowBytes = bmp.Width * Image.GetPixelFormatSize(bmp.PixelFormat) / 8;
            byte[] bytes = new byte[rowBytes * bmp.Height];
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
            for (int row = 0; row < bmp.Height; row++)
            {
                Marshal.Copy(data.Scan0 + row * data.Stride, bytes, row * rowBytes, rowBytes);
            }
            bmp.UnlockBits(data);
            return bytes;
        }

        /// <summary>
        /// One grey byte per pixel: the palette grey of an 8-bit bitmap, else the luminance.
        /// </summary>
        public static byte[] ImageIntensitiesBuffered(Bitmap bmp)
        {
            if (bmp.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                return BitmapToByteArray(bmp);
            }
            byte[] argb = ArgbBytes(bmp);
            byte[] gray = new byte[bmp.Width * bmp.Height];
            for (int i = 0; i < gray.Length; i++)
            {
                gray[i] = (byte)((argb[4 * i + 2] * 299 + argb[4 * i + 1] * 587 + argb[4 * i] * 114) / 1000);
            }
            return gray;
        }

        /// <summary>
        /// A region mask of width x height bytes from a mask bitmap: 255 where the pixel is
        /// opaque and not black (include), 0 elsewhere (exclude).
        /// </summary>
        public static byte[] ImageMask(Bitmap bmp)
        {
            byte[] argb = ArgbBytes(bmp);
            byte[] mask = new byte[bmp.Width * bmp.Height];
            for (int i = 0; i < mask.Length; i++)
            {
                bool include = argb[4 * i + 3] != 0 && (argb[4 * i] | argb[4 * i + 1] | argb[4 * i + 2]) != 0;
                mask[i] = include ? (byte)255 : (byte)0;
            }
            return mask;
        }

        private static byte[] ArgbBytes(Bitmap bmp)
        {
            if (bmp.PixelFormat == PixelFormat.Format32bppArgb)
            {
                return BitmapToByteArray(bmp);
            }
            // Drawn into a new 32-bit bitmap: Mono's Clone keeps the source's pixel format.
            using (Bitmap argb = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(argb))
                {
                    g.DrawImage(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
                }
                return BitmapToByteArray(argb);
            }
        }

        #endregion Bitmap helpers

        #region Rotation

        /// <summary>
        /// Rotates frame imageIndex in place from the recording's applied orientation to the
        /// requested one. The frame keeps its byte size; the caller swaps Width and Height in the
        /// header afterwards for a quarter turn. Safe to call for several frames at once.
        /// </summary>
        public byte RotateImage(uint imageIndex, RecordingProperties recProps)
        {
            byte ret = ReadRawImage(imageIndex, recProps, out DateTime dateTime, out byte[] imageBytes);
            if (ret != 0)
            {
                return ret;
            }
            RotateFrameBytes(imageBytes, recProps);
            return UpdateImage(imageIndex, imageBytes);
        }

        /// <summary>
        /// Rotates a frame about to be written (its own array, in place) from the applied
        /// orientation of recProps to the requested one.
        /// </summary>
        public void RotateQuavirexImageOcv(QUAVIREX_Image image, RecordingProperties recProps)
        {
            if (image.Bytes != null)
            {
                RotateFrameBytes(image.Bytes, recProps);
            }
            else if (image.Words != null)
            {
                ushort[] rotated = RotateQuarterTurns(image.Words, recProps.Width, recProps.Height, QuarterTurns(recProps));
                Array.Copy(rotated, image.Words, rotated.Length);
            }
        }

        /// <summary>
        /// Clockwise quarter turns from the applied to the requested orientation (Rotate_90 is a
        /// quarter turn clockwise).
        /// </summary>
        private static int QuarterTurns(RecordingProperties recProps)
        {
            return (((int)recProps.FrameOrientationRequested - (int)recProps.FrameOrientationApplied) % 4 + 4) % 4;
        }

        /// <summary>
        /// Rotates a stored frame (8-bit, packed 12-bit or 16-bit) in place.
        /// </summary>
        private static void RotateFrameBytes(byte[] frame, RecordingProperties recProps)
        {
            int turns = QuarterTurns(recProps);
            ushort w = recProps.Width, h = recProps.Height;
            if (turns == 0)
            {
                return;
            }
            if (recProps.ImageFormat == enImageFormat.TwelveBit)
            {
                ushort[] rotated = RotateQuarterTurns(ConvertImageData.ConvertBytesTwelveToWordsSixteen(w, h, frame), w, h, turns);
                for (int p = 0; p < rotated.Length; p++)
                {
                    // Two pixels in three bytes: byte0 = P0[11:4], byte1 = P0[3:0] << 4 | P1[3:0], byte2 = P1[11:4].
                    int b = p / 2 * 3, v = rotated[p] & 0x0FFF;
                    if (p % 2 == 0)
                    {
                        frame[b] = (byte)(v >> 4);
                        frame[b + 1] = (byte)((frame[b + 1] & 0x0F) | (v & 0x0F) << 4);
                    }
                    else
                    {
                        frame[b + 2] = (byte)(v >> 4);
                        frame[b + 1] = (byte)((frame[b + 1] & 0xF0) | (v & 0x0F));
                    }
                }
            }
            else if (recProps.ImageFormat == enImageFormat.SixteenBit)
            {
                ushort[] words = new ushort[w * h];
                Buffer.BlockCopy(frame, 0, words, 0, words.Length * 2);
                Buffer.BlockCopy(RotateQuarterTurns(words, w, h, turns), 0, frame, 0, words.Length * 2);
            }
            else
            {
                Array.Copy(RotateQuarterTurns(frame, w, h, turns), frame, w * h);
            }
        }

        /// <summary>
        /// A w x h image turned clockwise by turns quarter turns (h x w for an odd count).
        /// </summary>
        private static T[] RotateQuarterTurns<T>(T[] src, int w, int h, int turns)
        {
            T[] dst = new T[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    T v = src[y * w + x];
                    switch (turns)
                    {
                        case 1: dst[x * h + (h - 1 - y)] = v; break;
                        case 2: dst[(h - 1 - y) * w + (w - 1 - x)] = v; break;
                        case 3: dst[(w - 1 - x) * h + y] = v; break;
                        default: dst[y * w + x] = v; break;
                    }
                }
            }
            return dst;
        }

        #endregion Rotation

        #region Directory deletion management

        /// <summary>
        /// Thread procedure of DeleteCurrentRecording(wait = false): deletes the folder named in
        /// _directoryDeleteCtrl, with DeleteInProgress set while it runs.
        /// </summary>
        private void DoDirectoryDelete()
        {
            string directoryName;
            lock (_directoryDeleteCtrl)
            {
                _directoryDeleteCtrl.DeleteInProgress = true;
                directoryName = _directoryDeleteCtrl.DirectoryName;
            }
            try
            {
                Directory.Delete(directoryName, true);
            }
            catch (Exception exp)
            {
                _logger?.LogToDesktop_ForPrototypingOnly("ImageFileAccess.DoDirectoryDelete: " + exp.Message);
            }
            finally
            {
                lock (_directoryDeleteCtrl)
                {
                    _directoryDeleteCtrl.DeleteInProgress = false;
                }
            }
        }

        #endregion Directory deletion management
    }
}
