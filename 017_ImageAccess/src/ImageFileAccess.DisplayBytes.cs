/*
 * Turns a raw frame buffer into 8-bit grayscale bytes for display. The conversion is chosen from
 * the recording's Bayer flag, its 8- or 12-bit format and whether thresholds are applied. The file
 * also exposes the per-file image count as an int and a small holder type pairing a directory name
 * with a delete flag.
 */
using System.IO;

using LorraRex.Convert;
using LorraRex.ConvertImage;
using QUAVIREX.Common;
using LorraRex;

namespace ImageAccess
{
    public partial class ImageFileAccess
    {
        #region Image Conversion

        /// <summary>
        /// Bayer frames go from raw bytes to 16-bit words, then through optional thresholding, then
        /// to grayscale with the frame orientation applied. Other frames are converted or
        /// thresholded straight to 8-bit. adjustedWidth and height are passed unchanged to every
        /// converter, so they must describe the layout of bytes.
        /// </summary>
        public static byte[] GetDisplayBytes(byte[] bytes, RecordingProperties props, bool ignoreThreshold, ushort adjustedWidth, ushort height)
        {
            byte[] grayBytes;

            if (props.IsBayerImages)
            {
                ushort[] bayerWords = null;
                if (props.ImageFormat == enImageFormat.E12Bit)
                {
                    bayerWords = ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(adjustedWidth, height, bytes);
                }
                else if (props.ImageFormat == enImageFormat.E08Bit)
                {
                    bayerWords = ConvertImageData.ConvertBytesEightToWordsSixteenPooled(adjustedWidth, height, bytes);
                }

                // Thresholding here runs on the widened 16-bit words before the Bayer-to-gray
                // step, not on the final gray bytes.
                if (!ignoreThreshold)
                {
                    bayerWords = ConvertImageData.ThresholdWordsSixteenToWordsSixteen(adjustedWidth, height, bayerWords,
                        props.Threshold_Low, props.Threshold_High);
                }

                grayBytes = ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleImageBytes(adjustedWidth, height, (int)props.FrameOrientationApplied, bayerWords);
            }
            else
            {
                if (!ignoreThreshold)
                {
                    // With thresholds on, 12-bit data is narrowed to 8 bits by the converter
                    // overload that takes the limits. Any format other than E12Bit is treated as
                    // already 8-bit.
                    if (props.ImageFormat == enImageFormat.E12Bit)
                    {
                        grayBytes = ConvertImageData.ConvertBytesTwelveToBytesEight(adjustedWidth, height, bytes,
                            props.Threshold_Low, props.Threshold_High);
                    }
                    else
                    {
                        grayBytes = ConvertImageData.ThresholdBytesEightToBytesEight(adjustedWidth, height, bytes,
                            props.Threshold_Low, props.Threshold_High);
                    }
                }
                else
                {
                    if (props.ImageFormat == enImageFormat.E12Bit)
                    {
                        grayBytes = ConvertImageData.ConvertBytesTwelveToBytesEight(adjustedWidth, height, bytes);
                    }
                    else
                    {
                        // 8-bit data with no threshold is returned as the very same array, not a
                        // copy, so changes to the result show up in the caller's input buffer.
                        grayBytes = bytes;
                    }
                }
            }

            return grayBytes;
        }

        #endregion Image Conversion

        #region Data Get and Set
        public int GetImagesInEachFileCount()
        {
            return (int)_imagesInEachFile;
        }

        #endregion Data Get and Set

        #region Directory deletion management

        public class DirectoryDeleteCtrl
        {
            public bool DeleteInProgress;
            public string DirectoryName;
        }

        #endregion Directory deletion management
    }
}
