/*
 * Opens a capture file through DBAccessInvoke and reads frames from it in packed form. Each
 * frame's bytes are returned with a DateTime built from the native timestamp and ms values.
 */
using LorraRex.Convert;
using System;
using System.Text;

namespace ImageAccess
{
    public class CapFileAccess
    {
        #region Public Method
        /// <summary>
        /// Returns the native handle even when metadata cannot be read, in which case imgSizePacked
        /// is 0. On success it reads frame 0 into a buffer of CapImageSize bytes and discards the
        /// result.
        /// </summary>
        public static IntPtr OpenCapFileForPack(string filename, out HeaderFileInfo fi, out int imgSizePacked)
        {
            IntPtr ptr = DBAccessInvoke.C2POpen(new StringBuilder(filename));
            fi = new HeaderFileInfo();
            if (DBAccessInvoke.C2PGetMetadata(ptr, ref fi))
            {
                var imgSize = DBAccessInvoke.CapImageSize(ptr);
                imgSizePacked = (int)DBAccessInvoke.C2PGetPackedSize(ptr);
                uint index = 0;
                unsafe
                {
                    byte[] buf = new byte[imgSize];
                    fixed (byte* pBuf = buf)
                    {
                        ulong timestamp;
                        uint ms;
                        DBAccessInvoke.C2PReadAndPack(ptr, index, pBuf, out timestamp, out ms);
                    }
                }
            }
            else
            {
                imgSizePacked = 0;
            }

            return ptr;
        }

        public static int ReadImageCapToPack(IntPtr fileHandle, HeaderFileInfo fi, int imgSize, uint indexToRead, out byte[] bytes, out DateTime dateTime)
        {
            uint index = indexToRead;
            ulong timestamp;
            uint ms;
            bytes = new byte[imgSize];          
            unsafe
            {
                fixed (byte* pBytes = bytes)
                {
                    DBAccessInvoke.C2PReadAndPack(fileHandle, index, pBytes, out timestamp, out ms);
                }
            }
            // If the conversion throws, dateTime falls back to a default DateTime; the method
            // returns 0 in every case.
            try
            {
                dateTime = ConvertImageData.ConvertFromUnix((long)timestamp);
                // Each unit of ms adds 10 ticks: an ms of 250 gives 250 × 10000 / 1000 = 2500
                // ticks, which is 0.25 milliseconds.
                dateTime = new DateTime(dateTime.Ticks + (long)(ms * 10000UL) / 1000);
            }
            catch (Exception)
            {
                dateTime = new DateTime();
            }
            return 0;
        }
        #endregion
    }
}
