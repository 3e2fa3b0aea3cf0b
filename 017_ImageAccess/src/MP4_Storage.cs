using System.Runtime.InteropServices;

namespace ImageAccess
{
    /// <summary>
    /// Thin wrapper over the native export session in DBAccess.dll; the native side holds one
    /// export session, so calls run in the order InitializeExport, AddFrame/AddAudio,
    /// FinalizeExport.
    /// </summary>
    public class MP4_Storage
    {
        /// <summary>
        /// Initialize export session, create filters and encoder
        /// </summary>
        /// <param name="exportFile">file path for video</param>
        /// <param name="videoWidth">video width</param>
        /// <param name="videoHeight">video height</param>
        /// <param name="exportSpeed">frame per second * 1000(e.g., 10 fps = 10000)</param>
        /// <param name="exportBitrate">desired bitrate kb per second</param>
        /// <returns></returns>
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte InitializeVideoOutput(
            [MarshalAs(UnmanagedType.LPWStr)]string exportFile,
            uint videoWidth,
            uint videoHeight,
            uint exportSpeed,
            uint exportBitrate,
            [MarshalAs(UnmanagedType.Bool)]bool includeAudio);

        /// <summary>
        /// Add a video frame
        /// </summary>
        /// <param name="pFrame">byte pointer to frame</param>
        /// <returns></returns>
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe byte AddVideoFrame(byte* pFrame);

        /// <summary>
        /// Add Audio
        /// </summary>
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe byte AddAudio(byte* pAudio, uint length);

        /// <summary>
        /// Complete video/audio encoding and release unmanaged objects
        /// </summary>
        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void FinalizeVideo();

        [DllImport("DBAccess.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Shutdown();


        /// <summary>
        /// Returns the native status byte unchanged; callers treat nonzero as failure. exportSpeed
        /// is fps times 1000, so 25 fps is passed as 25000.
        /// </summary>
        public byte InitializeExport(string exportFile, uint width, uint height, uint exportSpeed, uint exportBitrate, bool includeAudio = false)
        {
            return InitializeVideoOutput(exportFile, width, height, exportSpeed, exportBitrate, includeAudio);
        }

        public unsafe byte AddFrame(byte[] imgBytes)
        {
            byte stat = 0x00;
            // Pins the array so the garbage collector cannot move it while native code reads from
            // the pointer; the pointer is invalid once the fixed block ends.
            fixed (byte* pImg = imgBytes)
            {
                // Only a pointer is passed, so the native side assumes the array holds a full
                // frame sized for the width and height given at initialization.
                stat = AddVideoFrame(pImg);
            }
            return stat;
        }

        public unsafe byte AddAudio(byte[] audioBytes, uint length)
        {
            byte stat = 0x00;
            fixed (byte* pAudio = audioBytes)
            {
                // The length is passed separately from the array, so it must not exceed
                // audioBytes.Length.
                stat = AddAudio(pAudio, length);
            }
            return stat;
        }

        public void FinalizeExport()
        {
            FinalizeVideo();
        }
    }
}
