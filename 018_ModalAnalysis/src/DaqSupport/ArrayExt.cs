/*
 * Copies one row of a rectangular primitive array into a new one-dimensional array with a single
 * byte-level block copy. This works because a two-dimensional array stores its elements row after
 * row.
 */
using System;
using System.Runtime.InteropServices;

namespace ModalAnalysis.DaqSupport
{
    public static class ArrayExt
    {
        public static T[] GetRow<T>(this T[,] array, int row)
        {
            if (!typeof(T).IsPrimitive)
            {
                throw new InvalidOperationException("Not supported for managed types.");
            }

            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            int cols = array.GetUpperBound(1) + 1;
            T[] arr = new T[cols];
            int size;

            // Determine the memory size when marshaled to the native DLL
            if (typeof(T) == typeof(bool))
            {
                size = 1;
            }
            else if (typeof(T) == typeof(char))
            {
                size = 2;
            }
            else
            {
                size = Marshal.SizeOf(typeof(T));
            }

            // Offsets are counted in bytes. For row 2 of an int[3,4], cols is 4 and size is 4, so
            // 16 bytes are copied starting at byte 32.
            System.Buffer.BlockCopy(array, row * cols * size, arr, 0, cols * size);

            return arr;
        }
    }
}
