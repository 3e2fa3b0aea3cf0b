/*
 * Wraps a native video-reading session. InitializeImport allocates an unmanaged buffer whose size
 * comes from the native SessionSize, and the native side fills it and reports frame size, frame
 * interval, duration and seekability. SetPosition and the two ReadFrame overloads pass that same
 * session pointer back to read frames into a managed int array or straight into a locked bitmap.
 * ReleaseVideoInput returns the session to native code and frees the buffer. The session field is
 * the only shared state, so InitializeImport must come first and ReleaseVideoInput last. Each
 * wrapper returns the native status byte, traces it when nonzero and treats zero as success.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace ImageAccess
{
    public class MP4_Import
    {
        /// <summary>
        /// Unmanaged session buffer owned by this instance; zero until InitializeImport allocates
        /// it, and zero again after ReleaseVideoInput frees it.
        /// </summary>
        IntPtr session = (IntPtr)0;

        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SessionSize();

        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe byte InitializeVideoInput(
            [MarshalAs(UnmanagedType.LPWStr)] string importFile, IntPtr session, 
            int* width, int* height, long* hnsPerFrame, long* hnsDuration, bool* canSeek);

        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte SetVideoPosition(IntPtr session, long hnsPosition);

        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe byte ReadVideoFrame(IntPtr session, long* timeStamp, byte* pFrame);

        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReleaseVideo(IntPtr session);

        /// <summary>
        /// The out values are zeroed first so callers see zeros on the early returns. It returns 2
        /// if the file does not exist and 3 if it is empty, and neither case allocates unmanaged
        /// memory.
        /// </summary>
        public unsafe byte InitializeImport(string importFile, out int width, out int height, out long hnsPerFrame, out long hnsDuration, out bool canSeek)
        {
            byte stat = 0x00;
            width = 0;
            height = 0;
            hnsPerFrame = 0;
            hnsDuration = 0;
            canSeek = false;

            if (!File.Exists(importFile))
                return 0x02;

            FileInfo fInfo = new FileInfo(importFile);
            if (fInfo.Length <= 0)
                return 0x03;

            int size = SessionSize();
            // The buffer is allocated before native initialization runs, so ReleaseVideoInput is
            // still needed to free it even when the status is nonzero.
            session = Marshal.AllocHGlobal(size);
            // The out parameters are pinned so the native call can write straight into the
            // caller's variables.
            fixed (int* pWidth = &width, pHeight = &height)
            {
                fixed (long* pPerFrame = &hnsPerFrame, pDuration = &hnsDuration)
                {
                    fixed (bool* pSeek = &canSeek)
                    {
                        stat = InitializeVideoInput(importFile, session, pWidth, pHeight, pPerFrame, pDuration, pSeek);
                    }
                }
            }

            if (stat != 0)
                Trace.WriteLine("Error in MP4_Import.InitializeImprot (" + stat + ")");

            return stat;
        }

        public byte SetPosition(long hnsPosition)
        {
            byte stat = SetVideoPosition(session, hnsPosition);
            if (stat != 0)
                Trace.WriteLine("Error in MP4_Import.SetPosition (" + stat + ")");

            return stat;
        }

        public unsafe byte ReadFrame(out long timeStamp, ref int[] data)
        {
            byte stat;
            fixed (long* pTime = &timeStamp)
            {
                // data must hold a whole frame, because the native reader writes through the
                // pinned array as raw bytes and decides on its own how many bytes to write.
                fixed (int* pFrame = data)
                {
                    stat = ReadVideoFrame(session, pTime, (byte*)pFrame);
                }
            }
            if (stat != 0)
                Trace.WriteLine("Error in MP4_Import.ReadFrame_data (" + stat + ")");
            return stat;
        }

        /// <summary>
        /// Locks the whole bitmap in its own pixel format and lets the native reader write at
        /// Scan0, so the bitmap's size and format must match the frames the session produces. The
        /// bits are unlocked before the status is checked.
        /// </summary>
        public unsafe byte ReadFrame(out long timeStamp, ref Bitmap bmp)
        {
            byte stat;
            Rectangle lockBitmap = new Rectangle(0, 0, bmp.Width, bmp.Height);
            BitmapData bmpData = bmp.LockBits(lockBitmap, ImageLockMode.ReadWrite, bmp.PixelFormat);
            IntPtr ptr = bmpData.Scan0;
            fixed (long* pTime = &timeStamp)
            {
                stat = ReadVideoFrame(session, pTime, (byte*)ptr);
            }
            bmp.UnlockBits(bmpData);
            if (stat != 0)
                Trace.WriteLine("Error in MP4_Import.ReadFrame_bmp (" + stat + ")");
            return stat;
        }

        /// <summary>
        /// Call only after InitializeImport has allocated the session. Resetting the field to zero
        /// marks that no live session remains.
        /// </summary>
        public void ReleaseVideoInput()
        {
            ReleaseVideo(session);
            Marshal.FreeHGlobal(session);
            session = new IntPtr(0);
        }
    }
}
