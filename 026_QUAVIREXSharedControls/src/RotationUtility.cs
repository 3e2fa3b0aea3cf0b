using System;
using System.Threading.Tasks;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Performs pixel values rotation of raw 12-bit packed image file, not using any heavy image processing lib.
    /// No resolution loss during rotation.
    /// </summary>
    public class RotationUtility
    {
        /// <summary>
        /// Rotate the raw 12bit image 90 degree clockwise
        /// </summary>
        /// <param name="rawImgBytes">the raw image byte data array</param>
        /// <param name="rawWidth">the raw image width</param>
        /// <param name="rawHeight">the raw image height</param>
        /// <returns>rotated image byte data</returns>
        public static byte[] RotateImage_CW(byte[] rawImgBytes, UInt16 rawWidth, UInt16 rawHeight)
        {
            // for two 12-bit pixels, we need only 3 bytes
            // if the rawWidth = 1920, one row (1920 pixels / 2 pixelPairs) = 3 bytes X 960 pixelPairs = 2880 bytes
            byte[] result = new byte[rawImgBytes.Length];

            // Expects even rawWidth and rawHeight: an odd last column is skipped, and the h parity
            // test below picks the correct half-byte only when rawHeight is even. The result keeps
            // the input's byte count, with width and height swapped.
            for (int h = 0; h < rawHeight; h++)
            {
                for (int pairs = 0; pairs < rawWidth / 2; pairs++)
                {
                    int pos = h * rawWidth * 3 / 2 + pairs * 3;
                    #region ================== first byte of a pixel pair ==================
                    // Maps destination pixel index i to the byte holding its 8 whole bits. (i - 1)
                    // * 1.5 + 2 truncates to 3i/2 for even i, the pair's first byte, and to
                    // 3(i-1)/2 + 2 for odd i, its third byte. With rawHeight 1080, h 0, pairs 0: i
                    // = 1079, newPos = 1619.
                    int newPos = (int)((pairs * 2 * rawHeight + (rawHeight - h) - 1 - 1) * 1.5f) + 2; 
                    result[newPos] = rawImgBytes[pos];
                    pos++;

                    byte secondByte = rawImgBytes[pos];
                    byte xxxx_0000 = (byte)(secondByte & 0xF0);
                    xxxx_0000 >>= 4;
                    byte xxxx0000 = (byte)(secondByte & 0x0F);
                    // With even rawHeight, an even h gives an odd i, whose 4 bits go in the low
                    // half of the middle byte before it. An odd h gives an even i, whose 4 bits go
                    // in the high half of the middle byte after it.
                    if (h % 2 == 0)
                    {
                        // start from back
                        newPos -= 1;
                    }
                    else
                    {
                        // 1st pixel is the last '1 byte'
                        newPos += 1;
                        xxxx_0000 <<= 4;
                    }
                    // OR instead of assignment, because the middle byte also receives the other
                    // destination pixel's 4 bits. This relies on result starting all zero.
                    result[newPos] = (byte)(result[newPos] | (xxxx_0000));
                    pos++;
                    #endregion
                    #region ================== second byte of a pixel pair ==================
                    // The source pixel one column to the right lands rawHeight destination pixels
                    // later.
                    newPos = (int)(((pairs * 2 + 1) * rawHeight + (rawHeight - h) - 1 - 1) * 1.5f) + 2; 
                    result[newPos] = rawImgBytes[pos];
                    if (h % 2 == 0)
                    {
                        // start from back
                        newPos -= 1;
                    }
                    else
                    {
                        // 1st pixel is the last '1 byte'
                        newPos += 1;
                        xxxx0000 <<= 4;
                    }
                    result[newPos] = (byte)(result[newPos] | xxxx0000);
                    #endregion
                }
            }

            return result;
        }

        /// <summary>
        /// Rotate the raw 12bit image 90 degree counter-clockwise
        /// </summary>
        /// <param name="rawImgBytes">the raw image byte data array</param>
        /// <param name="rawWidth">the raw image width</param>
        /// <param name="rawHeight">the raw image height</param>
        /// <returns>rotated image byte data</returns>
        public static byte[] RotateImage_CCW(byte[] rawImgBytes, UInt16 rawWidth, UInt16 rawHeight)
        {
            byte[] rotatedImgBytes = new byte[rawImgBytes.Length];

            // for each row (height)
            Parallel.For(0, rawHeight, (y, loopState) =>
            {
                for (int pairs = 0; pairs < rawWidth / 2; pairs ++)
                {
                    int pos = y * rawWidth * 3 / 2 + pairs * 3;

                    #region ================== first byte of a pixel pair ==================

                    int x = y;
                    // Destination index is (rawWidth - 1 - 2*pairs) * rawHeight + y. With
                    // 1920x1080, y 0, pairs 0: i = 2072520, newPos = 3108780. The 1.5f product
                    // keeps its .5 only below 2^23, which holds for frames up to about 5.5 million
                    // pixels.
                    int newPos = (int)(((rawWidth - pairs * 2 - 1) * rawHeight + x - 1) * 1.5f) + 2;
                    rotatedImgBytes[newPos] = rawImgBytes[pos];
                    pos++;

                    // at the second byte, the 4 'leading' bits is associated with current pixel, the last 4 'trailing' bits may have not been written yet
                    byte secondByte = rawImgBytes[pos];
                    byte xxxx_0000 = (byte)(secondByte & 0xF0);
                    xxxx_0000 >>= 4;
                    byte xxxx0000 = (byte)(secondByte & 0x0F);
                    // With even rawHeight, an even y gives an even i, whose 4 bits go in the high
                    // half of the middle byte after it.
                    if (y % 2 == 0)
                    {
                        // when 'even' line, the last '2 byte' goes first
                        newPos += 1;
                        xxxx_0000 <<= 4;
                    }
                    else
                    {
                        // when 'odd' line, the last '1 byte' goes first
                        newPos -= 1;
                    }
                    // OR keeps the 4 bits the neighbouring destination pixel puts in this same
                    // byte.
                    lock (rotatedImgBytes) rotatedImgBytes[newPos] = (byte)(rotatedImgBytes[newPos] | (xxxx_0000));
                    pos++;
                    #endregion
                    #region ================== second byte of a pixel pair ==================

                    x = y;
                    newPos = (int)(((rawWidth - pairs * 2 - 2) * rawHeight + x - 1) * 1.5f) + 2;
                    rotatedImgBytes[newPos] = rawImgBytes[pos];
                    // the first 4 bits joins the '1st pixel' as the last 4 bits
                    // the next 4 bits leads the next pixel
                    if (y % 2 == 0)
                    {
                        // when 'even' line, the last '2 byte' goes first
                        newPos += 1;
                        xxxx0000 <<= 4;
                    }
                    else
                    {
                        // when 'odd' line, the last '1 byte' goes first
                        newPos -= 1;
                    }
                    lock (rotatedImgBytes) rotatedImgBytes[newPos] = (byte)(rotatedImgBytes[newPos] | xxxx0000);
                    #endregion
                }
                
            });    

            return rotatedImgBytes;
        }
    }
}
