namespace LorraRex.Convert
{
    /// <summary>
    /// The same conversions, with the result taken from BufferPool (pool named after the method):
    /// the caller hands it back with BufferPool.Instance.ReleaseBuffer.
    /// </summary>
    public static partial class ConvertImageData
    {
        #region Pooled
        public static byte[] ConvertBytesTwelveToBytesEightPooled(ushort width, ushort height, byte[] bytesTwelve)
        {
            byte[] bytesEight = BufferPool.Instance.GetU8Buffer("ConvertBytesTwelveToBytesEightPooled", width * height);
            ConvertBytesTwelveToBytesEight(width, height, bytesTwelve, bytesEight);
            return bytesEight;
        }

        public static byte[] ConvertBytesTwelveToBytesEightPooled(ushort width, ushort height, byte[] bytesTwelve, int threshold_low, int threshold_high)
        {
            byte[] bytesEight = BufferPool.Instance.GetU8Buffer("ConvertBytesTwelveToBytesEightPooled", width * height);
            TwelveToEight(bytesTwelve, bytesEight, threshold_low, threshold_high);
            return bytesEight;
        }

        public static ushort[] ConvertBytesTwelveToWordsSixteenPooled(ushort width, ushort height, byte[] bytesTwelve)
        {
            ushort[] wordsSixteen = BufferPool.Instance.GetU16Buffer("ConvertBytesTwelveToWordsSixteenPooled", width * height);
            TwelveToSixteen(bytesTwelve, wordsSixteen);
            return wordsSixteen;
        }

        public static byte[] ConvertWordsSixteenToBytesTwelvePooled(ushort width, ushort height, ushort[] wordsSixteen)
        {
            byte[] bytesTwelve = BufferPool.Instance.GetU8Buffer("ConvertWordsSixteenToBytesTwelvePooled", (width * height * 3 + 1) / 2);
            SixteenToTwelve(wordsSixteen, width * height, bytesTwelve);
            return bytesTwelve;
        }

        public static ushort[] ConvertBytesEightToWordsSixteenPooled(ushort width, ushort height, byte[] bytesEight)
        {
            ushort[] wordsSixteen = BufferPool.Instance.GetU16Buffer("ConvertBytesEightToWordsSixteenPooled", width * height);
            EightToSixteen(bytesEight, wordsSixteen);
            return wordsSixteen;
        }

        public static byte[] ConvertBytesSixteenToBytesEightPooled(ushort width, ushort height, byte[] bytesSixteen)
        {
            byte[] bytesEight = BufferPool.Instance.GetU8Buffer("ConvertBytesSixteenToBytesEightPooled", width * height);
            SixteenBytesToEight(bytesSixteen, bytesEight, false, 0, 0);
            return bytesEight;
        }

        public static byte[] ConvertBytesSixteenToBytesEightPooled(ushort width, ushort height, byte[] bytesSixteen, int threshold_low, int threshold_high)
        {
            byte[] bytesEight = BufferPool.Instance.GetU8Buffer("ConvertBytesSixteenToBytesEightPooled", width * height);
            SixteenBytesToEight(bytesSixteen, bytesEight, true, threshold_low, threshold_high);
            return bytesEight;
        }

        public static byte[] ConvertWordsSixteenToBytesEightPooled(ushort width, ushort height, ushort[] wordsSixteen)
        {
            byte[] bytesEight = BufferPool.Instance.GetU8Buffer("ConvertWordsSixteenToBytesEightPooled", width * height);
            SixteenToEight(wordsSixteen, bytesEight, false, 0, 0);
            return bytesEight;
        }

        public static byte[] ConvertWordsSixteenToBytesEightPooled(ushort width, ushort height, ushort[] wordsSixteen, int threshold_low, int threshold_high)
        {
            byte[] bytesEight = BufferPool.Instance.GetU8Buffer("ConvertWordsSixteenToBytesEightPooled", width * height);
            SixteenToEight(wordsSixteen, bytesEight, true, threshold_low, threshold_high);
            return bytesEight;
        }

        public static byte[] ThresholdBytesEightToBytesEightPooled(ushort width, ushort height, byte[] bytesEight, int threshold_low, int threshold_high)
        {
            byte[] result = BufferPool.Instance.GetU8Buffer("ThresholdBytesEightToBytesEightPooled", width * height);
            ThresholdEight(bytesEight, result, threshold_low, threshold_high);
            return result;
        }
        #endregion
    }
}
