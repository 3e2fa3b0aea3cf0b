/*
 * Copies one row of a rectangular primitive array into a new one-dimensional array with a single
 * byte-level block copy.
 */
using System;
using System.Runtime.InteropServices;

namespace RecordingViewer
{
    public static class ArrayExt
    {
        public static T[] GetRow<T>(this T[,] array, int row) 
        {
            if (!typeof(T).IsPrimitive) 
                throw new InvalidOperationException("Not supported for managed types."); 
            if (array == null) 
                throw new ArgumentNullException("array"); 
 
            int cols = array.GetUpperBound(1) + 1; 
            T[] outArray = new T[cols]; 

            int size;

            // Buffer.BlockCopy counts bytes, so the managed element size is needed; Marshal.SizeOf
            // reports marshalled sizes, which differ for bool and char.
            if (typeof(T) == typeof(bool)) size = 1; 
            else if (typeof(T) == typeof(char)) size = 2; 
            else size = Marshal.SizeOf<T>();

            Buffer.BlockCopy(array, row * cols * size, outArray, 0, cols * size);

            return outArray;
        }
    }
}
