namespace FlyCapture2Managed
{
    #region Enumeration Definitions

    /// <summary>
    /// Managed video mode enumeration.
    /// </summary>
    public enum VideoMode
    {
        /// <summary>
        /// 160x120, YUV444.
        /// </summary>
        VideoMode160x120Yuv444 = 0,

        /// <summary>
        /// 320x240 YUV422.
        /// </summary>
        VideoMode320x240Yuv422 = 1,

        /// <summary>
        /// 640x480 YUV411.
        /// </summary>
        VideoMode640x480Yuv411 = 2,

        /// <summary>
        /// 640x480 YUV422.
        /// </summary>
        VideoMode640x480Yuv422 = 3,

        /// <summary>
        /// 640x480 RGB.
        /// </summary>
        VideoMode640x480Rgb = 4,

        /// <summary>
        /// 640x480 Y8.
        /// </summary>
        VideoMode640x480Y8 = 5,

        /// <summary>
        /// 640x480 Y16.
        /// </summary>
        VideoMode640x480Y16 = 6,

        /// <summary>
        /// 800x600 YUV422.
        /// </summary>
        VideoMode800x600Yuv422 = 7,

        /// <summary>
        /// 800x600 RGB.
        /// </summary>
        VideoMode800x600Rgb = 8,

        /// <summary>
        /// 800x600 Y8.
        /// </summary>
        VideoMode800x600Y8 = 9,

        /// <summary>
        /// 800x600 Y16.
        /// </summary>
        VideoMode800x600Y16 = 10,

        /// <summary>
        /// 1024x768 YUV422.
        /// </summary>
        VideoMode1024x768Yuv422 = 11,

        /// <summary>
        /// 1024x768 RGB.
        /// </summary>
        VideoMode1024x768Rgb = 12,

        /// <summary>
        /// 1024x768 Y8.
        /// </summary>
        VideoMode1024x768Y8 = 13,

        /// <summary>
        /// 1024x768 Y16.
        /// </summary>
        VideoMode1024x768Y16 = 14,

        /// <summary>
        /// 1280x960 YUV422.
        /// </summary>
        VideoMode1280x960Yuv422 = 15,

        /// <summary>
        /// 1280x960 RGB.
        /// </summary>
        VideoMode1280x960Rgb = 16,

        /// <summary>
        /// 1280x960 Y8.
        /// </summary>
        VideoMode1280x960Y8 = 17,

        /// <summary>
        /// 1280x960 Y16.
        /// </summary>
        VideoMode1280x960Y16 = 18,

        /// <summary>
        /// 1600x1200 YUV422.
        /// </summary>
        VideoMode1600x1200Yuv422 = 19,

        /// <summary>
        /// 1600x1200 RGB.
        /// </summary>
        VideoMode1600x1200Rgb = 20,

        /// <summary>
        /// 1600x1200 Y8.
        /// </summary>
        VideoMode1600x1200Y8 = 21,

        /// <summary>
        /// 1600x1200 Y16.
        /// </summary>
        VideoMode1600x1200Y16 = 22,

        /// <summary>
        /// Format 7 video mode.
        /// </summary>
        VideoModeFormat7 = 23,

        /// <summary>
        /// The number of available video modes.
        /// </summary>
        NumberOfVideoModes = 24
    };

    #endregion
}
