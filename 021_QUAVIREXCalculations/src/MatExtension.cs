/*
 * Reads and writes a single element of a Mat through its raw data pointer. It picks a one-element
 * managed array whose type matches the Mat depth and moves bytes between that array and native
 * memory. Offsets assume that rows sit back to back with no padding.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using System;
using System.Runtime.InteropServices;

namespace QUAVIREX.Calculations
{
    /// <summary>
    /// Extension methods for Mat class
    /// </summary>
    public static class MatExtension
    {
        /// <summary>
        /// Get a value on the location, channel 0 will be returned
        /// </summary>
        /// <param name="mat">mat</param>
        /// <param name="row">The row of the element</param>
        /// <param name="col">The column of the element</param>
        /// <returns>The value</returns>
        public static dynamic GetValue(this Mat mat, int row, int col)
        {
            dynamic res = CreateElement(mat.Depth);

            // The offset is (row*Cols+col)*ElementSize; for a one-channel 16-bit Mat with 10
            // columns, row 2, column 3 sits at (2*10+3)*2 = 46 bytes. ElementSize spans all
            // channels, and only channel 0 is read.
            ReadElement((IntPtr)((long)mat.DataPointer + (row * mat.Cols + col) * mat.ElementSize), (Array)res);

            return res[0];
        }

        public static void SetValue(this Mat mat, int row, int col, dynamic value)
        {
            // Storing through dynamic needs a value that converts implicitly to the element type
            // at run time, such as an int into a 32-bit float Mat.
            dynamic v_cache = CreateElement(mat.Depth, value);
            WriteElement((Array)v_cache, (IntPtr)((long)mat.DataPointer + (row * mat.Cols + col) * mat.ElementSize));
        }

        private static void ReadElement(IntPtr source, Array destination)
        {
            // The byte count follows the array's element type, so exactly one element's width is
            // copied.
            byte[] bytes = new byte[Buffer.ByteLength(destination)];
            Marshal.Copy(source, bytes, 0, bytes.Length);
            Buffer.BlockCopy(bytes, 0, destination, 0, bytes.Length);
        }

        private static void WriteElement(Array source, IntPtr destination)
        {
            byte[] bytes = new byte[Buffer.ByteLength(source)];
            Buffer.BlockCopy(source, 0, bytes, 0, bytes.Length);
            Marshal.Copy(bytes, 0, destination, bytes.Length);
        }

        private static dynamic CreateElement(DepthType depthType, dynamic value)
        {
            dynamic res = CreateElement(depthType);

            res[0] = value;
            return res;
        }

        private static dynamic CreateElement(DepthType depthType)
        {
            if (depthType == DepthType.Cv8S)
                return new sbyte[1];
            if (depthType == DepthType.Cv8U)
                return new byte[1];
            if (depthType == DepthType.Cv16S)
                return new short[1];
            if (depthType == DepthType.Cv16U)
                return new UInt16[1];
            if (depthType == DepthType.Cv32S)
                return new int[1];
            if (depthType == DepthType.Cv32F)
                return new float[1];
            if (depthType == DepthType.Cv64F)
                return new double[1];
            // Depths not listed fall back to a float element.
            return new float[1];
        }
    }
}
