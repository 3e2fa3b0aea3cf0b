/*
 * Reads stereo image pairs, or one channel of a pair, from the open image files and returns them
 * in one of three forms: 16-bit data words with optional 8-bit display bytes, Bitmaps, or Emgu.CV
 * grayscale images. Every method turns a flat image index into a file number and an offset within
 * that file. The left file comes from the first half of _imgFilePtrList and its right partner from
 * the second half. Raw bytes are read through DBAccessInvoke.ReadImage with that file's entry in
 * _chunkMutexList. The raw 12-bit or 8-bit samples are then widened, thresholded, debayered or
 * narrowed to 8 bits as RecordingProperties directs. The reader's seconds and sub-second part are
 * combined into a DateTime, and a failed read returns a non-zero code with null images and
 * DateTime.MinValue.
 */
using System;
using System.Drawing;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using QUAVIREX.Common;
using Utility = LorraRex.Convert.ConvertImageData;

using Emgu.CV;
using Emgu.CV.Structure;

namespace ImageAccess
{
	/// <summary> The ImageFileAccess class provides access to images stored in 3D Point file (.3dp) format </summary>
	public partial class ImageFileAccess
	{
		///
		/// Public Methods
		///
		#region public methods


		/// <summary>
		/// Reads an image from each file in the stereo pair.  Properties of each image are the same.  Applies to Stereo Only.
		/// </summary>
		/// <param name="imageIndex">Both left and right image index</param>
		/// <param name="recProps">Recording properties of images in both stereo files</param>
		/// <param name="dateTimeL">Timestamp of left image</param>
		/// <param name="dateTimeR">Timestamp of right image</param>
		/// <param name="dataWordsL">Actual data values in left image data</param>
		/// <param name="dataWordsR">Actual data values in right image data</param>
		/// <param name="incDispBytes">Provide displayBytes</param>
		/// <param name="displayBytesL">Left image: data values converted to a form accessible by bitmap</param>
		/// <param name="displayBytesR">Right image: data values converted to a form accessible by bitmap</param>
		/// <param name="dataColToGray">If using a bayer camera, color images are being acquired.  Transition data in these images to grayscale.</param>
		/// <param name="dispColToGray">If using a bayer camera, color images are being acquired.  Transition image from color to grayscale.</param>
		/// <returns>0 if successful</returns>
		public byte ReadImagePair(uint imageIndex, RecordingProperties recProps, out DateTime dateTimeL, out DateTime dateTimeR,
										out ushort[] dataWordsL, out ushort[] dataWordsR, bool incDispBytes, out byte[] displayBytesL, out byte[] displayBytesR, bool dataColToGray=false, bool dispColToGray=false)
		{
			// Every pair method needs the stereo layout, in which the file list holds the left
			// files followed by the right files. A mono recording throws here instead of returning
			// a code, unlike the range and read failures further down.
			if (!_stereo)
			{
				throw new Exception("ImageFileAccess.ReadImagePair called with _stereo = false");
			}

			// Determine the file offset from the 'imageIndex'
			ushort fileNumberL = (ushort)(imageIndex / _imagesInEachFile);
			// The right files occupy the second half of the list, so the right partner is offset
			// by half the count. Example: with 6 open files and _imagesInEachFile = 100,
			// imageIndex 250 gives fileNumberL 2 and fileNumberR 2 + 3 = 5, and imgOff below is 50
			// in both files.
			ushort fileNumberR = (ushort)(fileNumberL + _imgFilePtrList.Count / 2);

			// Both files must be in range. An index past the recorded images returns code 1, and
			// every out parameter is still assigned because C# requires that before any return.
			if (_imgFilePtrList == null || _imgFilePtrList.Count <= fileNumberL || _imgFilePtrList.Count <= fileNumberR)
			{
				dateTimeL = DateTime.MinValue;
				dateTimeR = DateTime.MinValue;
				dataWordsL = null;  dataWordsR = null;
				displayBytesL = null; displayBytesR = null;
				return 1;
			}

			IntPtr ptrL = _imgFilePtrList[fileNumberL];
			IntPtr ptrR = _imgFilePtrList[fileNumberR];

			byte[] rawDataBytesL = null;
			byte[] rawDataBytesR = null;

			long timestampL, timestampR;
			UInt32 timestampMsecPart_L, timestampMsecPart_R;

			// The left and right reads use the same offset, so image k of the left file pairs with
			// image k of the right file.
			UInt32 imgOff = (UInt32)(imageIndex % _imagesInEachFile);
			byte rtnCodeL = 0, rtnCodeR = 0;

			// Each side gets its own freshly allocated buffer for one stored image, and
			// _bytesPerImage is also the length the native reader is told it may write.
			rawDataBytesL = new byte[_bytesPerImage];

			unsafe
			{
				// fixed pins the managed array so the native reader can write through the pointer
				// without the garbage collector moving it; the pointer is valid only inside this
				// block. The mutex entry with the same file number is passed along with
				// _chunkMutexTimeout.
				fixed (byte* rawBytesPtr = rawDataBytesL)
				{
					rtnCodeL = (byte)ImageAccess.DBAccessInvoke.ReadImage(ptrL, _chunkMutexList[fileNumberL], _chunkMutexTimeout, imgOff,
									rawBytesPtr, _bytesPerImage, &timestampL, &timestampMsecPart_L);
				}
			}

			rawDataBytesR = new byte[_bytesPerImage];

			unsafe
			{
				fixed (byte* rawBytesPtr = rawDataBytesR)
				{
					rtnCodeR = (byte)ImageAccess.DBAccessInvoke.ReadImage(ptrR, _chunkMutexList[fileNumberR], _chunkMutexTimeout, imgOff,
									rawBytesPtr, _bytesPerImage, &timestampR, &timestampMsecPart_R);
				}
			}

			// Both reads run before either result is checked. If either fails, all outputs are
			// cleared and the left code is returned in preference to the right one.
			if (rtnCodeL != 0 || rtnCodeR != 0)
			{
				dateTimeL = DateTime.MinValue;
				dateTimeR = DateTime.MinValue;
				dataWordsL = null;  dataWordsR = null;
				displayBytesL = null; displayBytesR = null;
				if (rtnCodeL != 0) { return rtnCodeL; }
				if (rtnCodeR != 0) { return rtnCodeR; }
				return 3;
			}
			// ConvertFromUnix gives the base DateTime, and the sub-second part is then added as
			// ticks: part × 10000 / 1000 = part × 10 ticks, so each unit is one microsecond.
			// Example: a part of 250000 adds 2,500,000 ticks, or 0.25 s. The ulong cast keeps part
			// × 10000 from overflowing 32 bits. This overload has no try/catch, so an
			// unrepresentable time throws out of the method.
			dateTimeL = LorraRex.Convert.ConvertImageData.ConvertFromUnix((long)timestampL);
			dateTimeL = new DateTime(dateTimeL.Ticks + (long)((ulong)timestampMsecPart_L * 10000) / 1000);
			dateTimeR = LorraRex.Convert.ConvertImageData.ConvertFromUnix((long)timestampR);
			dateTimeR = new DateTime(dateTimeR.Ticks + (long)((ulong)timestampMsecPart_R * 10000) / 1000);

			// Each pixel becomes one ushort. Packed 12-bit data is unpacked for TWELVE_BIT_CAMERA,
			// and any other format is treated as 8-bit.
			if (recProps.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
			{
				dataWordsL = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteen(recProps.Width, recProps.Height, rawDataBytesL);
				dataWordsR = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteen(recProps.Width, recProps.Height, rawDataBytesR);
			}
			else
			{
				dataWordsL = LorraRex.Convert.ConvertImageData.ConvertBytesEightToWordsSixteen(recProps.Width, recProps.Height, rawDataBytesL);
				dataWordsR = LorraRex.Convert.ConvertImageData.ConvertBytesEightToWordsSixteen(recProps.Width, recProps.Height, rawDataBytesR);
			}

			// According to CXP, 'dataWordsL' has representation of a Color image (with false/Bayer color)
			//					 'dataWordsR' has representation of a Color image (with false/Bayer color)
			if (recProps.IsBayerImages && dataColToGray)
			{
				// The data words are replaced with 16-bit grayscale only when the recording is
				// Bayer and dataColToGray is set. The result goes into a new array of the same
				// length, and FrameOrientationApplied is passed to the converter. The variable
				// grayDataWordsL is reused for the right side.
				ushort[] grayDataWordsL = new ushort[dataWordsL.Length];
				LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(recProps.Width, recProps.Height,
										(Int32)recProps.FrameOrientationApplied, dataWordsL, grayDataWordsL);
				dataWordsL = grayDataWordsL;

				grayDataWordsL = new ushort[dataWordsR.Length];
				LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(recProps.Width, recProps.Height,
										(Int32)recProps.FrameOrientationApplied, dataWordsR, grayDataWordsL);
				dataWordsR = grayDataWordsL;
			}

			// Display bytes are optional. Bayer recordings go through the debayer converters,
			// giving grayscale bytes when dispColToGray is set and color bytes otherwise. Other
			// recordings are narrowed to 8 bits.
			if (incDispBytes)
			{
				if (recProps.IsBayerImages)
				{
					if (dispColToGray)
					{
						displayBytesL = LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytes(recProps.Width, recProps.Height,
											(Int32)recProps.FrameOrientationApplied, dataWordsL);
						displayBytesR = LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytes(recProps.Width, recProps.Height,
											(Int32)recProps.FrameOrientationApplied, dataWordsR);
					}
					else
					{
						displayBytesL = LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToColorImageBytes(recProps.Width, recProps.Height,
											(Int32)recProps.FrameOrientationApplied, dataWordsL);
						displayBytesR = LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToColorImageBytes(recProps.Width, recProps.Height,
											(Int32)recProps.FrameOrientationApplied, dataWordsR);
					}
				}
				else
				{
					// Only the display bytes use the Threshold_Low/Threshold_High window; the data
					// words returned to the caller stay unthresholded.
					displayBytesL = LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesEight(recProps.Width, recProps.Height, dataWordsL,
										recProps.Threshold_Low, recProps.Threshold_High);
					displayBytesR = LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesEight(recProps.Width, recProps.Height, dataWordsR,
										recProps.Threshold_Low, recProps.Threshold_High);
				}
			}
			else
			{
				displayBytesL = null;
				displayBytesR = null;
			}
			// rtnCodeL is always 0 at this point, because any non-zero code has already been
			// returned above.
			return rtnCodeL;
		}

		/// <summary>
		/// Reads the pair and returns ready-to-show Bitmaps. Bayer recordings are widened to 16-bit
		/// words, optionally thresholded, then debayered to grayscale or color according to
		/// colToGray. Other recordings are reduced directly to 8-bit bytes and passed to
		/// BuildBitmap. ignoreThreshold skips the Threshold_Low/Threshold_High window. Returns 0 on
		/// success, 1 for an index outside the open files, or the reader's non-zero code.
		/// </summary>
		public byte ReadImagePair(uint imageIndex, RecordingProperties props,
								bool ignoreThreshold,
								/*OUT*/ out DateTime dateTimeL, out DateTime dateTimeR, out Bitmap imageL, out Bitmap imageR, bool colToGray = false)
		{
			if (!_stereo)
			{
				throw new Exception("ImageFileAccess.ReadImagePair called with _stereo = false");
			}

			// Determine the file offset from the 'imageIndex'
			ushort fileNumberL = (ushort)(imageIndex / _imagesInEachFile);
			// This uses the same left/right split as the data-word overload, with the right file
			// half the list count further on.
			ushort fileNumberR = (ushort)(fileNumberL + _imgFilePtrList.Count / 2);

			if (_imgFilePtrList == null || _imgFilePtrList.Count <= fileNumberL || _imgFilePtrList.Count <= fileNumberR)
			{
				dateTimeL = DateTime.MinValue;
				dateTimeR = DateTime.MinValue;
				imageL = null; imageR = null;
				return 1;
			}

			IntPtr ptrL = _imgFilePtrList[fileNumberL];
			IntPtr ptrR = _imgFilePtrList[fileNumberR];

			byte[] rawDataBytesL = null;
			byte[] rawDataBytesR = null;
			ushort[] dataWordsL = null;
			ushort[] dataWordsR = null;

			long timestampL, timestampR;
			UInt32 timestampMsecPart_L, timestampMsecPart_R;

			UInt32 imgOff = (UInt32)(imageIndex % _imagesInEachFile);
			byte rtnCodeL = 0, rtnCodeR = 0;

			// Both branches perform the same two reads and failure handling; the only difference
			// is how the raw bytes become an image afterwards.
			if (props.IsBayerImages)
			{
				rawDataBytesL = new byte[_bytesPerImage];
				unsafe
				{					
					fixed (byte* rawBytesPtr = rawDataBytesL)
					{
						rtnCodeL = (byte)ImageAccess.DBAccessInvoke.ReadImage(ptrL, _chunkMutexList[fileNumberL], _chunkMutexTimeout, imgOff,
										rawBytesPtr, _bytesPerImage, &timestampL, &timestampMsecPart_L);
					}
				}

				rawDataBytesR = new byte[_bytesPerImage];

				unsafe
				{
					fixed (byte* rawBytesPtr = rawDataBytesR)
					{
						rtnCodeR = (byte)ImageAccess.DBAccessInvoke.ReadImage(ptrR, _chunkMutexList[fileNumberR], _chunkMutexTimeout, imgOff,
										rawBytesPtr, _bytesPerImage, &timestampR, &timestampMsecPart_R);
					}
				}

				if (rtnCodeL != 0 || rtnCodeR != 0)
				{
					dateTimeL = DateTime.MinValue;
					dateTimeR = DateTime.MinValue;
					imageL = null; imageR = null;
					if (rtnCodeL != 0) { return rtnCodeL; }
					if (rtnCodeR != 0) { return rtnCodeR; }
					return 3;
				}

				// These are the pooled converters. Only TWELVE_BIT_CAMERA and EIGHT_BIT_CAMERA are
				// handled, so any other format reaches the threshold and debayer calls with
				// dataWordsL and dataWordsR still null.
				if (props.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
				{
					dataWordsL = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(
						props.Width, props.Height, rawDataBytesL);
					dataWordsR = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(
						props.Width, props.Height, rawDataBytesR);
				}
				else if (props.ImageFormat == enImageFormat.EIGHT_BIT_CAMERA)
				{
					dataWordsL = LorraRex.Convert.ConvertImageData.ConvertBytesEightToWordsSixteenPooled(
						props.Width, props.Height, rawDataBytesL);
					dataWordsR = LorraRex.Convert.ConvertImageData.ConvertBytesEightToWordsSixteenPooled(
						props.Width, props.Height, rawDataBytesR);
				}

				// Thresholding runs on the 16-bit Bayer words before debayering, so the window
				// applies to sensor values rather than to the resulting gray or color levels.
				if (!ignoreThreshold)
				{
					dataWordsL = LorraRex.Convert.ConvertImageData.ThresholdWordsSixteenToWordsSixteen(props.Width, props.Height, dataWordsL, props.Threshold_Low, props.Threshold_High);
					dataWordsR = LorraRex.Convert.ConvertImageData.ThresholdWordsSixteenToWordsSixteen(props.Width, props.Height, dataWordsR, props.Threshold_Low, props.Threshold_High);
				}

				// Convert image data from Bayer color to grayscale or color.  According to CXP, 'dataWordsR' has representation of a Color image (with false color/Bayer color).
                if (colToGray)
				{
						// colToGray selects a grayscale rendering of the Bayer data, otherwise a
						// color image is built; in both cases the converter's result is cast to
						// Bitmap.
						imageL = (Bitmap)LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImage(props.Width, props.Height,
							(Int32)props.FrameOrientationApplied, dataWordsL);
						imageR = (Bitmap)LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImage(props.Width, props.Height,
							(Int32)props.FrameOrientationApplied, dataWordsR);
				}
				else
				{
						imageL = (Bitmap)LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToColorImage(props.Width, props.Height,
							(Int32)props.FrameOrientationApplied, dataWordsL);
						imageR = (Bitmap)LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToColorImage(props.Width, props.Height,
							(Int32)props.FrameOrientationApplied, dataWordsR);
				}
			}
			else
			{
				rawDataBytesL = new byte[_bytesPerImage];
				unsafe
				{					
					fixed (byte* rawBytesPtr = rawDataBytesL)
					{
						rtnCodeL = (byte)ImageAccess.DBAccessInvoke.ReadImage(ptrL, _chunkMutexList[fileNumberL], _chunkMutexTimeout, imgOff,
										rawBytesPtr, _bytesPerImage, &timestampL, &timestampMsecPart_L);
					}
				}
				rawDataBytesR = new byte[_bytesPerImage];
				unsafe
				{					
					fixed (byte* rawBytesPtr = rawDataBytesR)
					{
						rtnCodeR = (byte)ImageAccess.DBAccessInvoke.ReadImage(ptrR, _chunkMutexList[fileNumberR], _chunkMutexTimeout, imgOff,
										rawBytesPtr, _bytesPerImage, &timestampR, &timestampMsecPart_R);
					}
				}
				if (rtnCodeL != 0 || rtnCodeR != 0)
				{
					dateTimeL = DateTime.MinValue;
					dateTimeR = DateTime.MinValue;
					imageL = null; imageR = null;
					if (rtnCodeL != 0) { return rtnCodeL; }
					if (rtnCodeR != 0) { return rtnCodeR; }
					return 3;
				}
				// Non-Bayer data goes straight to 8-bit bytes without a 16-bit stage. With
				// thresholds, 12-bit data is converted using the window and 8-bit data passes
				// through the window. Without thresholds, 12-bit data is converted plainly and
				// 8-bit raw bytes are used as they are.
				byte[] dataWordsL2, dataWordsR2;
				if (!ignoreThreshold)
				{
					if (props.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
					{
						dataWordsL2 = Utility.ConvertBytesTwelveToBytesEight(props.Width, props.Height, rawDataBytesL, props.Threshold_Low, props.Threshold_High);
						dataWordsR2 = Utility.ConvertBytesTwelveToBytesEight(props.Width, props.Height, rawDataBytesR, props.Threshold_Low, props.Threshold_High);
					}
					else
					{
						dataWordsL2 = Utility.ThresholdBytesEightToBytesEight(props.Width, props.Height, rawDataBytesL, props.Threshold_Low, props.Threshold_High);
						dataWordsR2 = Utility.ThresholdBytesEightToBytesEight(props.Width, props.Height, rawDataBytesR, props.Threshold_Low, props.Threshold_High);
					}
				}
				else
				{
					if (props.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
					{
						dataWordsL2 = Utility.ConvertBytesTwelveToBytesEight(props.Width, props.Height, rawDataBytesL);
						dataWordsR2 = Utility.ConvertBytesTwelveToBytesEight(props.Width, props.Height, rawDataBytesR);
					}
					else
					{
						// The raw arrays were freshly allocated above and are not pooled, so
						// handing them on directly shares them with nothing else.
						dataWordsL2 = rawDataBytesL;
						dataWordsR2 = rawDataBytesR;
					}
				}
				// BuildBitmap turns each 8-bit buffer into a Bitmap of props.Width × props.Height.
				imageL = BuildBitmap(props.Width, props.Height, dataWordsL2);
				imageR = BuildBitmap(props.Width, props.Height, dataWordsR2);
			}
			// Timestamps are converted only after both reads have succeeded. An exception here,
			// such as ticks beyond DateTime.MaxValue in the DateTime constructor, sets both times
			// to DateTime.MinValue, yet the method still returns 0 with valid images.
			try
			{
				dateTimeL = LorraRex.Convert.ConvertImageData.ConvertFromUnix((long)timestampL);
				dateTimeL = new DateTime(dateTimeL.Ticks + (long)((ulong)timestampMsecPart_L * 10000) / 1000);
				dateTimeR = LorraRex.Convert.ConvertImageData.ConvertFromUnix((long)timestampR);
				dateTimeR = new DateTime(dateTimeR.Ticks + (long)((ulong)timestampMsecPart_R * 10000) / 1000);
			}
            catch (Exception)
            {
				dateTimeL = DateTime.MinValue;
				dateTimeR = DateTime.MinValue;
			}

			return 0;
		}


		/// <summary>
		/// Reads an image from one file (left or right) in the stereo pair.  Properties of each image are the same.  Applies to Stereo Only.
		/// </summary>
		/// <param name="stChan">Left or right</param>
		/// <param name="imageIndex">Both left and right image index</param>
		/// <param name="recProps">Recording properties of images stored in file</param>
		/// <param name="dateTime">Timestamp of image read</param>
		/// <param name="dataWords">Actual data values in image</param>
		/// <param name="incDispBytes">Provide displayBytes</param>
		/// <param name="displayBytes">Data values converted to a form accessible by bitmap</param>
		/// <returns>0 if successful</returns>
		public byte ReadImagePairChan(enStereoChannel stChan, uint imageIndex, RecordingProperties recProps, out DateTime dateTime, out ushort[] dataWords, bool incDispBytes, out byte[] displayBytes)
		{
			// Reads one side of the pair as 16-bit data words, with optional 8-bit display bytes.
			// Bayer recordings are rejected with an exception, so only the plain widening and
			// threshold paths are needed here.
			if (!_stereo)
			{
				throw new Exception("ImageFileAccess.ReadImagePairChan called with _stereo = false");
			}

			if (recProps.IsBayerImages)
			{
				throw new Exception("ImageFileAccess.ReadImagePairChan called with recProps.IsBayerImages = true");
			}

			// Determine the file offset from the 'imageIndex'
			ushort fileNumber = (ushort)(imageIndex / _imagesInEachFile);
			// The range check requires the right file to exist even when only the left channel is
			// wanted.
			ushort fileNumberR = (ushort)(fileNumber + _imgFilePtrList.Count / 2);

			if (_imgFilePtrList == null || _imgFilePtrList.Count <= fileNumber || _imgFilePtrList.Count <= fileNumberR)
			{
				dateTime = DateTime.MinValue;
				dataWords = null;
				displayBytes = null;
				return 1;
			}

			IntPtr avPtrL = _imgFilePtrList[fileNumber];
			IntPtr avPtrR = _imgFilePtrList[fileNumberR];

			// The requested image is within this file 
			byte[] rawDataBytes = null;

			long timestamp;
			UInt32 timestampMsecPart;

			UInt32 imgOff = (UInt32)(imageIndex % _imagesInEachFile);
			byte rtnCode = 0;
			rawDataBytes = new byte[_bytesPerImage];
			unsafe
			{
				fixed (byte* rawBytesPtr = rawDataBytes)
				{
					// stChan selects both the file handle and that file's mutex entry; any value
					// other than STEREO_CHANNEL_LEFT reads the right file.
					if (stChan == enStereoChannel.STEREO_CHANNEL_LEFT)
					{
						rtnCode = (byte)ImageAccess.DBAccessInvoke.ReadImage(avPtrL,
									_chunkMutexList[fileNumber], _chunkMutexTimeout, imgOff,
									rawBytesPtr, _bytesPerImage, &timestamp, &timestampMsecPart);
					}
					else
					{
						rtnCode = (byte)ImageAccess.DBAccessInvoke.ReadImage(avPtrR,
									_chunkMutexList[fileNumberR], _chunkMutexTimeout, imgOff,
									rawBytesPtr, _bytesPerImage, &timestamp, &timestampMsecPart);
					}
				}
			}

			// On failure the reader's code is returned with outputs cleared. The raw buffer is an
			// ordinary array, so it is simply dropped.
			if (rtnCode != 0)
			{
				dateTime = DateTime.MinValue;
				dataWords = null;
				displayBytes = null;
				if (rtnCode != 0) { return rtnCode; }
			}

			// This uses the same seconds-plus-microsecond-units arithmetic as the pair overload,
			// again without a try/catch.
			dateTime = LorraRex.Convert.ConvertImageData.ConvertFromUnix((long)timestamp);
			dateTime = new DateTime(dateTime.Ticks + (long)((ulong)timestampMsecPart * 10000) / 1000);

			// The words are left unthresholded; the window in recProps only shapes displayBytes.
			if (recProps.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
			{
				dataWords = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteen(recProps.Width, recProps.Height, rawDataBytes);
			}
			else
			{
				dataWords = LorraRex.Convert.ConvertImageData.ConvertBytesEightToWordsSixteen(recProps.Width, recProps.Height, rawDataBytes);
			}

			if (incDispBytes)
			{
				displayBytes = LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesEight(recProps.Width, recProps.Height, dataWords,
									recProps.Threshold_Low, recProps.Threshold_High);
			}
			else
			{
				displayBytes = null;
			}
			// rtnCode is always 0 here, since the failure case has already returned.
			return rtnCode;
		}

		/// <summary>
		/// Reads one side into a Bitmap. The raw buffer is borrowed from LorraRex.BufferPool under
		/// the key "ifa_raw8" and is released on the failure path as well as after conversion.
		/// Bayer data is widened, optionally thresholded, and debayered to gray or color according
		/// to colToGray. Other data is reduced to 8 bits for BuildBitmap. Unlike the data-word
		/// channel overload, Bayer recordings are accepted.
		/// </summary>
		public byte ReadImagePairChan(enStereoChannel stChan, uint imageIndex, RecordingProperties props,
										bool ignoreThreshold,
										/*OUT*/ out DateTime dateTime, out Bitmap image, bool colToGray = false)
		{
			if (!_stereo)
			{
				throw new Exception("ImageFileAccess.ReadImagePairChan called with _stereo = false");
			}

			// Determine the file offset from the 'imageIndex'
			ushort fileNumber = (ushort)(imageIndex / _imagesInEachFile);
			// As in the other overloads, both the left and the right file must be in range even
			// for a one-sided read.
			ushort fileNumberR = (ushort)(fileNumber + _imgFilePtrList.Count / 2);

			if (_imgFilePtrList == null || _imgFilePtrList.Count <= fileNumber || _imgFilePtrList.Count <= fileNumberR)
			{
				dateTime = DateTime.MinValue;
				image = null;
				return 1;
			}

			IntPtr avPtrL = _imgFilePtrList[fileNumber];
			IntPtr avPtrR = _imgFilePtrList[fileNumberR];

			// The requested image is within this file 
			byte[] rawDataBytes = null;

			long timestamp;
			UInt32 timestampMsecPart;

			UInt32 imgOff = (UInt32)(imageIndex % _imagesInEachFile);
			byte rtnCode = 0;
			// The pooled buffer is requested at _bytesPerImage bytes, and the reader below is told
			// to write exactly that many.
			rawDataBytes = LorraRex.BufferPool.Instance.GetU8Buffer("ifa_raw8", (int)_bytesPerImage);

			unsafe
			{
				fixed (byte* rawBytesPtr = rawDataBytes)
				{
					if (stChan == enStereoChannel.STEREO_CHANNEL_LEFT)
					{
						rtnCode = (byte)ImageAccess.DBAccessInvoke.ReadImage(avPtrL,
									_chunkMutexList[fileNumber], _chunkMutexTimeout, imgOff,
									rawBytesPtr, _bytesPerImage, &timestamp, &timestampMsecPart);
					}
					else
					{
						rtnCode = (byte)ImageAccess.DBAccessInvoke.ReadImage(avPtrR,
									_chunkMutexList[fileNumberR], _chunkMutexTimeout, imgOff,
									rawBytesPtr, _bytesPerImage, &timestamp, &timestampMsecPart);
					}
				}
			}

			// The borrowed buffer is handed back before the early return so that a failed read
			// does not keep it out of the pool.
			if (rtnCode != 0)
			{
				if (rawDataBytes != null)
					LorraRex.BufferPool.Instance.ReleaseBuffer(rawDataBytes);
				dateTime = DateTime.MinValue;
				image = null;
				return rtnCode;
			}

			// Pull out the 12 or 16 bits of data
			if (props.IsBayerImages)
			{
				ushort[] dataWords = null;
				if (props.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
				{
					// Only the 12-bit and 8-bit formats are widened; any other format leaves
					// dataWords null for the threshold and debayer calls.
					dataWords = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(props.Width, props.Height, rawDataBytes);
				}
				else if (props.ImageFormat == enImageFormat.EIGHT_BIT_CAMERA)
				{
					dataWords = LorraRex.Convert.ConvertImageData.ConvertBytesEightToWordsSixteenPooled(props.Width, props.Height, rawDataBytes);
				}
				if (!ignoreThreshold)
				{
					dataWords = LorraRex.Convert.ConvertImageData.ThresholdWordsSixteenToWordsSixteen(props.Width, props.Height, dataWords, props.Threshold_Low, props.Threshold_High);
				}

				// According to CXP, 'dataWordsL' has representation of a Color image (with false/Bayer color)
				//					 'dataWordsR' has representation of a Color image (with false/Bayer color)
				if (colToGray)
				{
						image = (Bitmap)LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImage(
							props.Width, props.Height, (Int32)props.FrameOrientationApplied, dataWords);
				}
				else
				{
						image = (Bitmap)LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToColorImage(
							props.Width, props.Height, (Int32)props.FrameOrientationApplied, dataWords);
				}
			}
			else
			{
				byte[] dataWords;
				if (!ignoreThreshold)
				{
					if (props.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
					{
						dataWords = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(
							props.Width, props.Height, rawDataBytes, props.Threshold_Low, props.Threshold_High);
					}
					else
					{
						dataWords = LorraRex.Convert.ConvertImageData.ThresholdBytesEightToBytesEight(
							props.Width, props.Height, rawDataBytes, props.Threshold_Low, props.Threshold_High);
					}
				}
				else
				{
					if (props.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
					{
						dataWords = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(
							props.Width, props.Height, rawDataBytes);
					}
					else
					{
						// A copy is made instead of passing rawDataBytes on, so that the bitmap's
						// source does not share the pooled buffer that is released just below.
						dataWords = new byte[rawDataBytes.Length];
						Buffer.BlockCopy(rawDataBytes, 0, dataWords, 0, rawDataBytes.Length);
					}
				}
				image = BuildBitmap(props.Width, props.Height, dataWords);
			}
			// The release comes only after every conversion has finished reading rawDataBytes;
			// releasing it earlier would let the pool hand it out while it is still being read.
			if (rawDataBytes != null)
				LorraRex.BufferPool.Instance.ReleaseBuffer(rawDataBytes);

			// A timestamp that cannot be represented leaves dateTime at DateTime.MinValue, but the
			// image is still returned with code 0.
			try
			{
				dateTime = LorraRex.Convert.ConvertImageData.ConvertFromUnix((long)timestamp);
				dateTime = new DateTime(dateTime.Ticks + (long)((ulong)timestampMsecPart * 10000) / 1000);
			}
			catch (Exception)
			{
				dateTime = DateTime.MinValue;
			}

			return 0;
		}

		/// <summary>
		/// Reads an image from each file in the stereo pair.  Properties of each image have been previously read and stored. Applies to Stereo Only.
		/// </summary>
		/// <param name="imageIndex">Both left and right image index</param>
		/// <param name="props">Recording properties of displayed images</param>
		/// <param name="ignoreThreshold">Stops from using props.Threshold_Low and props.Threshold_High</param>
		/// <param name="dateTimeL">Timestamp of left image</param>
		/// <param name="dateTimeR">Timestamp of right image</param>
		/// <param name="imageL">Left Gray, byte image</param>
		/// <param name="imageR">Right Gray, byte image</param>
		/// <returns>0 if successful</returns>
		public byte ReadImagePair(uint imageIndex, RecordingProperties props,
								bool ignoreThreshold,
								/*OUT*/ out DateTime dateTimeL, out DateTime dateTimeR, out Image<Gray, Byte> imageL, out Image<Gray, Byte> imageR)
		{
			// Reads the pair into Emgu.CV 8-bit grayscale images. In this overload Bayer data is
			// always converted to grayscale, with no color option.
			if (!_stereo)
			{
				throw new Exception("ImageFileAccess.ReadImagePair called with _stereo = false");
			}

			// Image<Gray, byte> pads each row to a 4-byte step, whereas the converters produce
			// tightly packed Width × Height bytes. The two layouts match for the Bytes assignments
			// below only when Width is a multiple of 4. Example: width 640 passes, while width 642
			// would need a 644-byte row and is rejected.
			if (props.Width% 4 != 0)
			{
				throw new Exception("ImageFileAccess.ReadImagePair (Emgu.CV Image<Gray, byte>) requires width to be a multiple of 4");
			}

			// Determine the file offset from the 'imageIndex'
			ushort fileNumberL = (ushort)(imageIndex / _imagesInEachFile);
			ushort fileNumberR = (ushort)(fileNumberL + _imgFilePtrList.Count / 2);

			if (_imgFilePtrList == null || _imgFilePtrList.Count <= fileNumberL || _imgFilePtrList.Count <= fileNumberR)
			{
				dateTimeL = DateTime.MinValue;
				dateTimeR = DateTime.MinValue;
				imageL = null; imageR = null;
				return 1;
			}

			IntPtr ptrL = _imgFilePtrList[fileNumberL];
			IntPtr ptrR = _imgFilePtrList[fileNumberR];

			byte[] rawDataBytesL = null;
			byte[] rawDataBytesR = null;
			ushort[] dataWordsL = null;
			ushort[] dataWordsR = null;

			long timestampL, timestampR;
			UInt32 timestampMsecPart_L, timestampMsecPart_R;

			UInt32 imgOff = (UInt32)(imageIndex % _imagesInEachFile);
			byte rtnCodeL = 0, rtnCodeR = 0;

			// Both branches read the two files identically; the branch decides only whether the
			// data passes through the 16-bit Bayer path or the direct 8-bit path.
			if (props.IsBayerImages)
			{
				rawDataBytesL = new byte[_bytesPerImage];
				unsafe
				{					
					fixed (byte* rawBytesPtr = rawDataBytesL)
					{
						rtnCodeL = (byte)ImageAccess.DBAccessInvoke.ReadImage(ptrL, _chunkMutexList[fileNumberL], _chunkMutexTimeout, imgOff,
										rawBytesPtr, _bytesPerImage, &timestampL, &timestampMsecPart_L);
					}
				}
				rawDataBytesR = new byte[_bytesPerImage];
				unsafe
				{					
					fixed (byte* rawBytesPtr = rawDataBytesR)
					{
						rtnCodeR = (byte)ImageAccess.DBAccessInvoke.ReadImage(ptrR, _chunkMutexList[fileNumberR], _chunkMutexTimeout, imgOff,
										rawBytesPtr, _bytesPerImage, &timestampR, &timestampMsecPart_R);
					}
				}

				if (rtnCodeL != 0 || rtnCodeR != 0)
				{
					dateTimeL = DateTime.MinValue;
					dateTimeR = DateTime.MinValue;
					imageL = null; imageR = null;
					if (rtnCodeL != 0) { return rtnCodeL; }
					if (rtnCodeR != 0) { return rtnCodeR; }
					return 3;
				}

				// With any format other than TWELVE_BIT_CAMERA or EIGHT_BIT_CAMERA, the words stay
				// null.
				if (props.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
				{
					dataWordsL = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(
						props.Width, props.Height, rawDataBytesL);
					dataWordsR = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(
						props.Width, props.Height, rawDataBytesR);
				}
				else if (props.ImageFormat == enImageFormat.EIGHT_BIT_CAMERA)
				{
					dataWordsL = LorraRex.Convert.ConvertImageData.ConvertBytesEightToWordsSixteenPooled(
						props.Width, props.Height, rawDataBytesL);
					dataWordsR = LorraRex.Convert.ConvertImageData.ConvertBytesEightToWordsSixteenPooled(
						props.Width, props.Height, rawDataBytesR);
				}

				if (!ignoreThreshold)
				{
					dataWordsL = LorraRex.Convert.ConvertImageData.ThresholdWordsSixteenToWordsSixteen(props.Width, props.Height, dataWordsL, props.Threshold_Low, props.Threshold_High);
					dataWordsR = LorraRex.Convert.ConvertImageData.ThresholdWordsSixteenToWordsSixteen(props.Width, props.Height, dataWordsR, props.Threshold_Low, props.Threshold_High);
				}

				// Convert image data to grayscale.  According to CXP, 'dataWordsL' and 'dataWordsR' have representation of a Color image (with false/Bayer color).
				byte[] grayscaleBytesL = LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytes(props.Width, props.Height, (Int32)props.FrameOrientationApplied, dataWordsL);
				byte[] grayscaleBytesR = LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytes(props.Width, props.Height, (Int32)props.FrameOrientationApplied, dataWordsR);

                // Each image is created at props.Width × props.Height, and its pixels are then
                // filled from the packed grayscale buffer through the Bytes property.
                imageL = new Image<Gray, byte>((int)props.Width, (int)props.Height);
                imageL.Bytes = grayscaleBytesL;
                imageR = new Image<Gray, byte>((int)props.Width, (int)props.Height);
                imageR.Bytes = grayscaleBytesR;
			}
			else
			{
				byte[] dataWordsL2, dataWordsR2;
				rawDataBytesL = new byte[_bytesPerImage];
				unsafe
				{					
					fixed (byte* rawBytesPtr = rawDataBytesL)
					{
						rtnCodeL = (byte)ImageAccess.DBAccessInvoke.ReadImage(ptrL, _chunkMutexList[fileNumberL], _chunkMutexTimeout, imgOff,
										rawBytesPtr, _bytesPerImage, &timestampL, &timestampMsecPart_L);
					}
				}
				rawDataBytesR = new byte[_bytesPerImage];
				unsafe
				{					
					fixed (byte* rawBytesPtr = rawDataBytesR)
					{
						rtnCodeR = (byte)ImageAccess.DBAccessInvoke.ReadImage(ptrR, _chunkMutexList[fileNumberR], _chunkMutexTimeout, imgOff,
										rawBytesPtr, _bytesPerImage, &timestampR, &timestampMsecPart_R);
					}
				}

				if (rtnCodeL != 0 || rtnCodeR != 0)
				{
					dateTimeL = DateTime.MinValue;
					dateTimeR = DateTime.MinValue;
					imageL = null; imageR = null;
					if (rtnCodeL != 0) { return rtnCodeL; }
					if (rtnCodeR != 0) { return rtnCodeR; }
					return 3;
				}

				// This follows the same 8-bit selection as the Bitmap overload: the threshold
				// window is applied unless ignoreThreshold is set, and 12-bit data is always
				// narrowed.
				if (!ignoreThreshold)
				{
					if (props.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
					{
						dataWordsL2 = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(
							props.Width, props.Height, rawDataBytesL, props.Threshold_Low, props.Threshold_High);
						dataWordsR2 = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(
							props.Width, props.Height, rawDataBytesR, props.Threshold_Low, props.Threshold_High);
					}
					else
					{
						dataWordsL2 = LorraRex.Convert.ConvertImageData.ThresholdBytesEightToBytesEight(
							props.Width, props.Height, rawDataBytesL, props.Threshold_Low, props.Threshold_High);
						dataWordsR2 = LorraRex.Convert.ConvertImageData.ThresholdBytesEightToBytesEight(
							props.Width, props.Height, rawDataBytesR, props.Threshold_Low, props.Threshold_High);
					}
				}
				else
				{
					if (props.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
					{
						dataWordsL2 = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(
							props.Width, props.Height, rawDataBytesL);
						dataWordsR2 = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(
							props.Width, props.Height, rawDataBytesR);
					}
					else
					{
						// Unthresholded 8-bit raw bytes, which are fresh unpooled arrays, go into
						// the images unchanged.
						dataWordsL2 = rawDataBytesL;
						dataWordsR2 = rawDataBytesR;
					}
				}
				imageL = new Image<Gray, byte>((int)props.Width, (int)props.Height);
				imageL.Bytes = dataWordsL2;
				imageR = new Image<Gray, byte>((int)props.Width, (int)props.Height);
				imageR.Bytes = dataWordsR2;
			}
			// A time conversion error sets both timestamps to DateTime.MinValue without failing
			// the read.
			try
			{
				dateTimeL = LorraRex.Convert.ConvertImageData.ConvertFromUnix((long)timestampL);
				dateTimeL = new DateTime(dateTimeL.Ticks + (long)((ulong)timestampMsecPart_L * 10000) / 1000);
				dateTimeR = LorraRex.Convert.ConvertImageData.ConvertFromUnix((long)timestampR);
				dateTimeR = new DateTime(dateTimeR.Ticks + (long)((ulong)timestampMsecPart_R * 10000) / 1000);
			}
            catch (Exception)
            {
				dateTimeL = DateTime.MinValue;
				dateTimeR = DateTime.MinValue;
			}
			return 0;
		}

		/// <summary>
		/// Reads an image from one file (left or right) in the stereo pair. Properties of the image(s) have already been read and stored in 'props'. Applies to Stereo Only.
		/// </summary>
		/// <param name="stChan">Left or right</param>
		/// <param name="imageIndex">Both left and right image index</param>
		/// <param name="props">Recording properties of displayed image, Threshold values, Frame orientation, ...</param>
		/// <param name="ignoreThreshold">Stops from using props.Threshold_Low and props.Threshold_High</param>
		/// <param name="dateTime">Timestamp of image read</param>
		/// <param name="image">Grayscale image</param>
		/// <returns>0 if successful</returns>
		public byte ReadImagePairChan(enStereoChannel stChan, UInt32 imageIndex, RecordingProperties props,
										bool ignoreThreshold,
										out DateTime dateTime, out Image<Gray, Byte> image)
		{
			// Reads one side into an Emgu.CV grayscale image, using the same width rule and
			// conversions as the pair overload. Bayer data is always rendered as grayscale.
			if (!_stereo)
			{
				throw new Exception("ImageFileAccess.ReadImagePairChanROI called with _stereo = false");
			}

			if (props.Width% 4 != 0)
			{
				throw new Exception("ImageFileAccess.ReadImagePair (Emgu.CV Image<Gray, byte>) requires width to be a multiple of 4");
			}

			// Determine the file offset from the 'imageIndex'
			ushort fileNumberL = (ushort)(imageIndex / _imagesInEachFile);
			// The right file number is computed and range-checked even for a left-only read.
			ushort fileNumberR = (ushort)(fileNumberL + _imgFilePtrList.Count / 2);

			if (_imgFilePtrList == null || _imgFilePtrList.Count <= fileNumberL || _imgFilePtrList.Count <= fileNumberR)
			{
				dateTime = DateTime.MinValue;
				image = null;
				return 1;
			}

			IntPtr avPtrL = _imgFilePtrList[fileNumberL];
			IntPtr avPtrR = _imgFilePtrList[fileNumberR];

			// The channel is resolved once into a file number and a handle, so a single read call
			// below serves both sides; any value other than STEREO_CHANNEL_LEFT selects the right
			// file.
			ushort fileNumber = stChan == enStereoChannel.STEREO_CHANNEL_LEFT ? fileNumberL : fileNumberR;
			IntPtr avPtr = stChan == enStereoChannel.STEREO_CHANNEL_LEFT ? avPtrL : avPtrR;

			// The requested image is within this file 
			byte[] rawDataBytes = null;

			long timestamp;
			UInt32 timestampMsecPart;

			UInt32 imgOff = (UInt32)(imageIndex % _imagesInEachFile);
			byte rtnCode = 0;
			// This buffer is an ordinary array, not pooled, so it can be handed straight to the
			// image in the unthresholded 8-bit case.
			rawDataBytes = new byte[_bytesPerImage];

			unsafe
			{
				fixed (byte* rawBytesPtr = rawDataBytes)
				{
					rtnCode = (byte)ImageAccess.DBAccessInvoke.ReadImage(avPtr,
									_chunkMutexList[fileNumber], _chunkMutexTimeout, imgOff,
									rawBytesPtr, _bytesPerImage, &timestamp, &timestampMsecPart);
				}
			}

			// A failed read returns the reader's code with a null image and DateTime.MinValue.
			if (rtnCode != 0)
			{
				dateTime = DateTime.MinValue;
				image = null;
				return rtnCode;
			}

			// Pull out the 12 or 16 bits of data
			if (props.IsBayerImages)
			{
				ushort[] dataWords = null;
				// Only the 12-bit and 8-bit formats are widened; any other format leaves dataWords
				// null.
				if (props.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
				{
					dataWords = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(props.Width, props.Height, rawDataBytes);
				}
				else if (props.ImageFormat == enImageFormat.EIGHT_BIT_CAMERA)
				{
					dataWords = LorraRex.Convert.ConvertImageData.ConvertBytesEightToWordsSixteenPooled(props.Width, props.Height, rawDataBytes);
				}
				if (!ignoreThreshold)
				{
					dataWords = LorraRex.Convert.ConvertImageData.ThresholdWordsSixteenToWordsSixteen(props.Width, props.Height, dataWords, props.Threshold_Low, props.Threshold_High);
				}

				// Convert image data to grayscale.  According to CXP, 'dataWordsL' has representation of a Color image (with false/Bayer color).
				byte[] grayscaleImageBytes = LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytes(
					props.Width, props.Height, (Int32)props.FrameOrientationApplied, dataWords);

				// Convert to Emgu.CV structures
				image = new Image<Gray, byte>((int)props.Width, (int)props.Height);
				// The packed grayscale bytes fill the image; the width check above keeps their
				// layout in line with the image's rows.
				image.Bytes = grayscaleImageBytes;
			}
			else
			{
				byte[] dataWords;
				if (!ignoreThreshold)
				{
					if (props.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
					{
						dataWords = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(
							props.Width, props.Height, rawDataBytes, props.Threshold_Low, props.Threshold_High);
					}
					else
					{
						dataWords = LorraRex.Convert.ConvertImageData.ThresholdBytesEightToBytesEight(
							props.Width, props.Height, rawDataBytes, props.Threshold_Low, props.Threshold_High);
					}
				}
				else
				{
					if (props.ImageFormat == enImageFormat.TWELVE_BIT_CAMERA)
					{
						dataWords = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(
							props.Width, props.Height, rawDataBytes);
					}
					else
					{
						// Unthresholded 8-bit raw bytes are used unchanged as the image data.
						dataWords = rawDataBytes;
					}
				}
				// Convert to Emgu.CV structures
				image = new Image<Gray, byte>((int)props.Width, (int)props.Height);
				image.Bytes = dataWords;
			}

			try
			{
				// timestamp represents both left and right image capture
				dateTime = LorraRex.Convert.ConvertImageData.ConvertFromUnix((long)timestamp);
				dateTime = new DateTime(dateTime.Ticks + (long)((ulong)timestampMsecPart * 10000) / 1000);
			}
			catch (Exception)
			{
				dateTime = DateTime.MinValue;
			}

			// The method reaches this point only after a successful read; a timestamp failure
			// shows up only as DateTime.MinValue.
			return 0;
		}

		#endregion
	}
}
