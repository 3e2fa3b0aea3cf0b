/*
 * Defines the fixed UUIDs of the sensor's services and characteristics, plus helpers that turn
 * byte buffers into values. StructureToByteArray and ByteArrayToStructure copy a value-type struct
 * to or from a byte array through a temporary unmanaged buffer, so the byte layout follows the
 * struct's StructLayout. ConvertFromQFormat reads little-endian signed 16-bit samples and scales
 * them to g. It uses a power-of-two factor that GetScalingDivisor picks from the GMode.
 */
using System;

namespace QUAVIREX.ConnectSens
{
    public static class Constants
    {
        /// <summary>
        /// The {0} slot takes a four-digit number, so 9500 gives a first group of 90829500: the
        /// eight hex digits Guid.Parse expects. Every UUID below shares the other groups and
        /// differs only in that number.
        /// </summary>
        private const string BaseServiceUuid = "9082{0}-5B49-42CB-9683-3A68B834786F";

        /// <summary>
        /// Each block uses one hundred: the service ends in 00 and its characteristics count up
        /// from 01.
        /// </summary>
        public static Guid ParametricsServiceUuid = Guid.Parse(string.Format(BaseServiceUuid, 9500));
        public static Guid ConfigDataCharacteristicUuid = Guid.Parse(string.Format(BaseServiceUuid, 9501));
        public static Guid VersionUuid = Guid.Parse(string.Format(BaseServiceUuid, 9502));

        public static Guid DataServiceUuid = Guid.Parse(string.Format(BaseServiceUuid, 9600));
        public static Guid ZAxisDataCharacteristicUuid = Guid.Parse(string.Format(BaseServiceUuid, 9601));
        public static Guid TempCharacteristicUuid = Guid.Parse(string.Format(BaseServiceUuid, 9602));
        public static Guid ZAxisPageCharacteristicUuid = Guid.Parse(string.Format(BaseServiceUuid, 9603));
        public static Guid XAxisDataCharacteristicUuid = Guid.Parse(string.Format(BaseServiceUuid, 9604));
        public static Guid XAxisPageCharacteristicUuid = Guid.Parse(string.Format(BaseServiceUuid, 9605));
        public static Guid YAxisDataCharacteristicUuid = Guid.Parse(string.Format(BaseServiceUuid, 9606));
        public static Guid YAxisPageCharacteristicUuid = Guid.Parse(string.Format(BaseServiceUuid, 9607));

        public static Guid StatusServiceUuid = Guid.Parse(string.Format(BaseServiceUuid, 9700));
        public static Guid StatusCharacteristicUuid = Guid.Parse(string.Format(BaseServiceUuid, 9701));
        public static Guid BatteryCharacteristicUuid = Guid.Parse(string.Format(BaseServiceUuid, 9702));

        /// <summary>
        /// Its number, 9703, continues the 97xx block after the battery characteristic.
        /// </summary>
        public static Guid ReadingQueCharacteristicUuid = Guid.Parse(string.Format(BaseServiceUuid, 9703));
    }

    public static class Helpers
    {
        public static byte[]StructureToByteArray<T>(T structure) where T : struct
        {
            // SizeOf honours the packing attribute, so ConfigDataOut yields 8 bytes here.
            int size = System.Runtime.InteropServices.Marshal.SizeOf(structure);
            byte[] arr = new byte[size];

            // The unmanaged buffer is freed in the finally block even when a copy throws.
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            try
            {
                System.Runtime.InteropServices.Marshal.StructureToPtr(structure, ptr, true);
                System.Runtime.InteropServices.Marshal.Copy(ptr, arr, 0, size);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
            }

            return arr;
        }

        public static T ByteArrayToStructure<T>(byte[] byteArray) where T : struct
        {
            int size = System.Runtime.InteropServices.Marshal.SizeOf<T>();
            // The length must match exactly, for example 18 bytes for ConfigDataIn; shorter or
            // longer buffers are rejected rather than truncated or padded.
            if (byteArray.Length != size)
            {
                throw new ArgumentException("Byte array length does not match structure size.");
            }

            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            try
            {
                System.Runtime.InteropServices.Marshal.Copy(byteArray, 0, ptr, size);
                return System.Runtime.InteropServices.Marshal.PtrToStructure<T>(ptr);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Convert accel raw values to floats with scale conversion.
        /// </summary>
        public static float[] ConvertFromQFormat(byte[] sensorData, GMode gModeDesired)
        {
            if (sensorData == null)
                return null;
            // Each sample is two bytes. With an odd length the last byte is ignored, because the
            // division rounds down and the loop needs both bytes of a pair.
            float[] values = new float[sensorData.Length / 2];
            int j = 0;
            // create conversion factor based on the desired G mode
            double multFactor = 1 / Math.Pow(2, GetScalingDivisor(gModeDesired));
            for (int i = 0; i + 1 < sensorData.Length; i += 2)
            {
                // shift bytes into int16, accounting for little endian
                Int16 tempVal = (Int16)((sensorData[i + 1] << 8) | (sensorData[i]));

                // scale to g
                values[j++] = tempVal * (float)multFactor;
            }
            return values;
        }

        /// <summary>
        /// Each step up in range lowers the exponent by one, doubling the g value per count; G64
        /// uses 2^-9, so 4096 counts read as 8.0 g.
        /// </summary>
        private static int GetScalingDivisor(GMode gModeDesired)
        {
            switch (gModeDesired)
            {
                case GMode.G8:
                    return 12;
                case GMode.G16:
                    return 11;
                case GMode.G32:
                    return 10;
                case GMode.G64:
                    return 9;
                default:
                    throw new ArgumentOutOfRangeException(nameof(gModeDesired), $"Unsupported GMode: {gModeDesired}");
            }
        }
    }
}
