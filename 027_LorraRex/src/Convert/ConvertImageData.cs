using System;

namespace LorraRex.Convert
{
    /// <summary>
    /// Managed pixel-format conversions between the recording formats, plus Unix-time helpers.
    /// "Twelve" is packed 12-bit, two pixels in three bytes, as the recordings hold it (see 026 RotationUtility):
    /// byte0 = p0 bits 11..4, byte1 = p0 bits 3..0 in the high nibble and p1 bits 3..0 in the low
    /// nibble, byte2 = p1 bits 11..4. "Sixteen" holds those 12-bit values in 16-bit words
    /// (0..4095; as bytes, little-endian), and "Eight" is one byte per pixel, so 8 bits is 12 bits
    /// shifted by 4 each way, as ConvertBayerImageData scales. Thresholds are on the 12-bit scale
    /// of ThresholdMapping (0..4095): at or below low gives 0, at or above high gives full scale,
    /// and values between map linearly, truncated. Pixel counts are width * height; the Pooled
    /// variants are in ConvertImageData.Pooled.cs.
    /// </summary>
    public static partial class ConvertImageData
    {
        #region 12-bit packed
        public static byte[] ConvertBytesTwelveToBytesEight(ushort width, ushort height, byte[] bytesTwelve)
        {
            byte[] bytesEight = new byte[width * height];
            ConvertBytesTwelveToBytesEight(width, height, bytesTwelve, bytesEight);
            return bytesEight;
        }

        public static byte[] ConvertBytesTwelveToBytesEight(ushort width, ushort height, byte[] bytesTwelve, int threshold_low, int threshold_high)
        {
            byte[] bytesEight = new byte[width * height];
            TwelveToEight(bytesTwelve, bytesEight, threshold_low, threshold_high);
            return bytesEight;
        }

        public static void ConvertBytesTwelveToBytesEight(ushort width, ushort height, byte[] bytesTwelve, byte[] bytesEight)
        {
            for (int i = 0; i < width * height; i++)
            {
                bytesEight[i] = (byte)(Get12(bytesTwelve, i) >> 4);
            }
        }

        /// <summary>
        /// bytesEight must point to width * height bytes (e.g. a Mat's DataPointer).
        /// </summary>
        public static unsafe void ConvertBytesTwelveToBytesEight(ushort width, ushort height, byte[] bytesTwelve, IntPtr bytesEight)
        {
            byte* dst = (byte*)bytesEight;
            for (int i = 0; i < width * height; i++)
            {
                dst[i] = (byte)(Get12(bytesTwelve, i) >> 4);
            }
        }

        public static ushort[] ConvertBytesTwelveToWordsSixteen(ushort width, ushort height, byte[] bytesTwelve)
        {
            ushort[] wordsSixteen = new ushort[width * height];
            TwelveToSixteen(bytesTwelve, wordsSixteen);
            return wordsSixteen;
        }

        /// <summary>
        /// wordsSixteen must point to width * height words.
        /// </summary>
        public static unsafe void ConvertBytesTwelveToWordsSixteen(ushort width, ushort height, byte[] bytesTwelve, IntPtr wordsSixteen)
        {
            ushort* dst = (ushort*)wordsSixteen;
            for (int i = 0; i < width * height; i++)
            {
                dst[i] = (ushort)Get12(bytesTwelve, i);
            }
        }

        public static byte[] ConvertWordsSixteenToBytesTwelve(ushort width, ushort height, ushort[] wordsSixteen)
        {
            byte[] bytesTwelve = new byte[(width * height * 3 + 1) / 2];
            SixteenToTwelve(wordsSixteen, width * height, bytesTwelve);
            return bytesTwelve;
        }
        #endregion

        #region 8-bit and 16-bit
        public static ushort[] ConvertBytesEightToWordsSixteen(ushort width, ushort height, byte[] bytesEight)
        {
            ushort[] wordsSixteen = new ushort[width * height];
            EightToSixteen(bytesEight, wordsSixteen);
            return wordsSixteen;
        }

        /// <summary>
        /// wordsSixteen must point to width * height words.
        /// </summary>
        public static unsafe void ConvertBytesEightToWordsSixteen(ushort width, ushort height, byte[] bytesEight, IntPtr wordsSixteen)
        {
            ushort* dst = (ushort*)wordsSixteen;
            for (int i = 0; i < width * height; i++)
            {
                dst[i] = (ushort)(bytesEight[i] << 4);
            }
        }

        public static byte[] ConvertBytesSixteenToBytesEight(ushort width, ushort height, byte[] bytesSixteen)
        {
            byte[] bytesEight = new byte[width * height];
            SixteenBytesToEight(bytesSixteen, bytesEight, false, 0, 0);
            return bytesEight;
        }

        public static byte[] ConvertBytesSixteenToBytesEight(ushort width, ushort height, byte[] bytesSixteen, int threshold_low, int threshold_high)
        {
            byte[] bytesEight = new byte[width * height];
            SixteenBytesToEight(bytesSixteen, bytesEight, true, threshold_low, threshold_high);
            return bytesEight;
        }

        public static byte[] ConvertWordsSixteenToBytesEight(ushort width, ushort height, ushort[] wordsSixteen)
        {
            byte[] bytesEight = new byte[width * height];
            SixteenToEight(wordsSixteen, bytesEight, false, 0, 0);
            return bytesEight;
        }

        public static byte[] ConvertWordsSixteenToBytesEight(ushort width, ushort height, ushort[] wordsSixteen, int threshold_low, int threshold_high)
        {
            byte[] bytesEight = new byte[width * height];
            SixteenToEight(wordsSixteen, bytesEight, true, threshold_low, threshold_high);
            return bytesEight;
        }
        #endregion

        #region Thresholds
        /// <summary>
        /// The 12-bit thresholds are brought to the 8-bit scale (times 255 / 4095), so the full
        /// range 0..4095 leaves the bytes unchanged. Returns a new array.
        /// </summary>
        public static byte[] ThresholdBytesEightToBytesEight(ushort width, ushort height, byte[] bytesEight, int threshold_low, int threshold_high)
        {
            byte[] result = new byte[width * height];
            ThresholdEight(bytesEight, result, threshold_low, threshold_high);
            return result;
        }

        /// <summary>
        /// Stretches [threshold_low, threshold_high] over the whole 12-bit range 0..4095 and
        /// returns a new array.
        /// </summary>
        public static ushort[] ThresholdWordsSixteenToWordsSixteen(ushort width, ushort height, ushort[] wordsSixteen, int threshold_low, int threshold_high)
        {
            ushort[] result = new ushort[width * height];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (ushort)Threshold(wordsSixteen[i], threshold_low, threshold_high, ThresholdMapping.THRESHOLD_MAX);
            }
            return result;
        }
        #endregion

        #region Unix time
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970-01-01 00:00 UTC to a UTC DateTime.
        /// </summary>
        public static DateTime ConvertFromUnix(long timestamp)
        {
            return UnixEpoch.AddSeconds(timestamp);
        }

        /// <summary>
        /// A local (or unspecified) time to seconds since the epoch, with the fraction kept.
        /// </summary>
        public static double ConvertLocalTimeToUnixTimestamp(DateTime date)
        {
            return (date.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }

        /// <summary>
        /// The time is taken as UTC whatever its Kind.
        /// </summary>
        public static double ConvertUniversalTimeToUnixTimestamp(DateTime date)
        {
            return (date - UnixEpoch).TotalSeconds;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Pixel i of a packed 12-bit buffer.
        /// </summary>
        private static int Get12(byte[] bytesTwelve, int i)
        {
            int k = (i >> 1) * 3;
            if ((i & 1) == 0)
            {
                return (bytesTwelve[k] << 4) | (bytesTwelve[k + 1] >> 4);
            }
            return (bytesTwelve[k + 2] << 4) | (bytesTwelve[k + 1] & 0x0F);
        }

        /// <summary>
        /// v, low and high on one scale: at or below low gives 0, at or above high gives max, and
        /// values between map linearly (truncated), as AmplificationUtility thresholds.
        /// </summary>
        private static int Threshold(long v, long low, long high, int max)
        {
            if (v <= low)
            {
                return 0;
            }
            if (v >= high)
            {
                return max;
            }
            return (int)((v - low) * max / (high - low));
        }

        private static void TwelveToEight(byte[] bytesTwelve, byte[] bytesEight, int low, int high)
        {
            for (int i = 0; i < bytesEight.Length; i++)
            {
                bytesEight[i] = (byte)Threshold(Get12(bytesTwelve, i), low, high, ThresholdMapping.THRESHOLD_MAX_8_BIT);
            }
        }

        private static void TwelveToSixteen(byte[] bytesTwelve, ushort[] wordsSixteen)
        {
            for (int i = 0; i < wordsSixteen.Length; i++)
            {
                wordsSixteen[i] = (ushort)Get12(bytesTwelve, i);
            }
        }

        /// <summary>
        /// Words above 4095 are saturated to 4095.
        /// </summary>
        private static void SixteenToTwelve(ushort[] wordsSixteen, int count, byte[] bytesTwelve)
        {
            for (int i = 0, k = 0; i < count; i += 2, k += 3)
            {
                int p0 = Math.Min((int)wordsSixteen[i], ThresholdMapping.THRESHOLD_MAX);
                int p1 = i + 1 < count ? Math.Min((int)wordsSixteen[i + 1], ThresholdMapping.THRESHOLD_MAX) : 0;
                bytesTwelve[k] = (byte)(p0 >> 4);
                bytesTwelve[k + 1] = (byte)(((p0 & 0x0F) << 4) | (p1 & 0x0F));
                if (i + 1 < count)
                {
                    bytesTwelve[k + 2] = (byte)(p1 >> 4);
                }
            }
        }

        private static void EightToSixteen(byte[] bytesEight, ushort[] wordsSixteen)
        {
            for (int i = 0; i < wordsSixteen.Length; i++)
            {
                wordsSixteen[i] = (ushort)(bytesEight[i] << 4);
            }
        }

        private static void SixteenToEight(ushort[] wordsSixteen, byte[] bytesEight, bool threshold, int low, int high)
        {
            for (int i = 0; i < bytesEight.Length; i++)
            {
                bytesEight[i] = ToEight(wordsSixteen[i], threshold, low, high);
            }
        }

        private static void SixteenBytesToEight(byte[] bytesSixteen, byte[] bytesEight, bool threshold, int low, int high)
        {
            for (int i = 0; i < bytesEight.Length; i++)
            {
                bytesEight[i] = ToEight(bytesSixteen[2 * i] | (bytesSixteen[2 * i + 1] << 8), threshold, low, high);
            }
        }

        /// <summary>
        /// Without a threshold the word is shifted down by 4, saturating at 255.
        /// </summary>
        private static byte ToEight(int word, bool threshold, int low, int high)
        {
            if (!threshold)
            {
                return (byte)Math.Min(word >> 4, ThresholdMapping.THRESHOLD_MAX_8_BIT);
            }
            return (byte)Threshold(word, low, high, ThresholdMapping.THRESHOLD_MAX_8_BIT);
        }

        /// <summary>
        /// Compares v * 4095 with the thresholds times 255, i.e. the thresholds on the 8-bit scale.
        /// </summary>
        private static void ThresholdEight(byte[] bytesEight, byte[] result, int low, int high)
        {
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = (byte)Threshold((long)bytesEight[i] * ThresholdMapping.THRESHOLD_MAX,
                                            (long)low * ThresholdMapping.THRESHOLD_MAX_8_BIT,
                                            (long)high * ThresholdMapping.THRESHOLD_MAX_8_BIT,
                                            ThresholdMapping.THRESHOLD_MAX_8_BIT);
            }
        }
        #endregion
    }
}
