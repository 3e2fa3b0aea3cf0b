namespace FlyCapture2Managed
{
   #region Enumerators

      public enum InterfaceType
      {
         Ieee1394 = 0,
         Usb2 = 1,
         Usb3 = 2,
         GigE = 3,
         Unknown = 4,
         USB2 = Usb2,             // spelling used by callers
      };

      /// <summary>
      /// Members after S100 are numbered sequentially and Unknown is -1; keep the order aligned
      /// with the native enum.
      /// </summary>
      public enum BusSpeed
      {
         S100 = 0,
         S200,
         S400,
         S480,
         S800,
         S1600,
         S3200,
         S5000,
         GigE_10Base_T,
         GigE_100Base_T,
         GigE_1000Base_T,
         GigE_10000Base_T,
         Fastest,
         Any,
         Unknown = -1,
         S_FASTEST = Fastest,     // spellings used by callers
         SFastest = Fastest
      };

      public enum PCIeBusSpeed
      {
         Speed_2_5 = 0,          // 2.5 GT/s
         Speed_5_0 = 1,          // 5.0 GT/s
         Unknown = -1
      };

      /// <summary>
      /// NumberOfModes counts entries (32) and must stay last.
      /// </summary>
      public enum Mode
      {
         Mode0,
         Mode1,
         Mode2,
         Mode3,
         Mode4,
         Mode5,
         Mode6,
         Mode7,
         Mode8,
         Mode9,
         Mode10,
         Mode11,
         Mode12,
         Mode13,
         Mode14,
         Mode15,
         Mode16,
         Mode17,
         Mode18,
         Mode19,
         Mode20,
         Mode21,
         Mode22,
         Mode23,
         Mode24,
         Mode25,
         Mode26,
         Mode27,
         Mode28,
         Mode29,
         Mode30,
         Mode31,
         NumberOfModes,
         MODE_0 = Mode0,          // spellings used by callers
         MODE_7 = Mode7
      };

      public enum VideoMode
      {
         VideoMode160x120Yuv444,
         VideoMode320x240Yuv422,
         VideoMode640x480Yuv411,
         VideoMode640x480Yuv422,
         VideoMode640x480Rgb,
         VideoMode640x480Y8,
         VideoMode640x480Y16,
         VideoMode800x600Yuv422,
         VideoMode800x600Rgb,
         VideoMode800x600Y8,
         VideoMode800x600Y16,
         VideoMode1024x768Yuv422,
         VideoMode1024x768Rgb,
         VideoMode1024x768Y8,
         VideoMode1024x768Y16,
         VideoMode1280x960Yuv422,
         VideoMode1280x960Rgb,
         VideoMode1280x960Y8,
         VideoMode1280x960Y16,
         VideoMode1600x1200Yuv422,
         VideoMode1600x1200Rgb,
         VideoMode1600x1200Y8,
         VideoMode1600x1200Y16,
         /// <summary>
         /// Format7 modes share one entry; NumberOfVideoModes must remain the final member.
         /// </summary>
         VideoModeFormat7,
         NumberOfVideoModes
      };

      public enum FrameRate
      {
         FrameRate1_875,
         FrameRate3_75,
         FrameRate7_5,
         FrameRate15,
         FrameRate30,
         FrameRate60,
         FrameRate120,
         FrameRate240,
         /// <summary>
         /// FrameRateFormat7 has value 8, so NumberOfFrameRates is 9.
         /// </summary>
         FrameRateFormat7,   // 8
         NumberOfFrameRates
      };

      public enum BandwidthAllocation
      {
          Off,
          On,
          Unsupported,
          Unspecified
      };

      public enum GrabMode
      {
         DropFrames,
         BufferFrames,
         Unspecified,
         BUFFER_FRAMES = BufferFrames,   // spellings used by callers
         BufferFrame = BufferFrames
      };

      /// <summary>
      /// Negative values are sentinels; zero means no wait.
      /// </summary>
      public enum GrabTimeout
      {
         None = 0,
         Infinite = -1,
         Unspecified = -2
      };

      public enum ImageFileFormat
      {
         /// <summary>
         /// Value -1 makes Pgm equal 0, and the following formats count up from there.
         /// </summary>
         FromFileExtension = -1,
         Pgm,
         Ppm,
         Bmp,
         Jpeg,
         Jpeg2000,
         Tiff,
         Png,
         Raw
      };

      /// <summary>
      /// Undefined is -1, so Ok equals 0; the order must follow the native error codes.
      /// </summary>
      public enum ErrorType
      {
         Undefined = -1,
         Ok,
         Failed,
         NotImplemented,
         FailedBusMasterConnection,
         NotConnected,
         InitFailed,
         NotInitialized,
         InvalidParameter,
         InvalidSettings,
         InvalidBuManager,
         MemoryAllocationFailed,
         LowLevelFailure,
         NotFound,
         FailedGuid,
         InvalidPacketSize,
         InvalidMode,
         NotInFormat7,
         NotSupported,
         Timeout,
         BusMasterFailed,
         InvalidGeneration,
         LutFailed,
         IidcFailed,
         StrobeFailed,
         TriggerFailed,
         PropertyFailed,
         PropertyNotPresent,
         RegisterFailed,
         ReadRegisterFailed,
         WriteRegisterFailed,
         IsochFailed,
         IsochAlreadyStarted,
         IsochNotStarted,
         IsochStartFailed,
         IsochRetrieveBufferFailed,
         IsochStopFailed,
         IsochSyncFailed,
         IsochBandwidthExceeded,
         ImageConversionFailed,
         ImageLibraryFailure,
         BufferTooSmall,
         ImageConsistencyError,
         IncompatibleDriver,
         INVALID_BUS_MANAGER = InvalidBuManager,   // spellings used by callers
         TimeOut = Timeout,
         IsochBufferTooSmall = BufferTooSmall,
      };

      public enum ManagedCallbackType
      {
         BusReset,
         Arrival,
         Removal,
         BusArrival = Arrival,    // spellings used by callers
         BusRemoval = Removal
      };

      public enum ColorProcessingAlgorithm
      {
         Default,
         NoColorProcessing,
         NearestNeighbor,
         EdgeSensing,
         HQLinear,
         Rigorous,
         IPP,
         Directional,
      };

      public enum GigEPropertyType
      {
         Heartbeat,
         HeartbeatTimeout,
         PacketSize,
         PacketDelay,
      };

      public enum StatisticsChannel 
      { 
         Grey = 0, 
         Red, 
         Green, 
         Blue, 
         Hue, 
         Saturation, 
         Lightness,
         NumberOfStatisticsChannels
      };

      public enum OSType
      {
          WindowsX86,
          WindowsX64,
          LinuxX86,
          LinuxX64,
          Mac,
          UnknownOS
      };

      public enum ByteOrder
      {
         LittleEndian,
         BigEndian
      };

      public enum BayerTileFormat
      {
         None = 0,
         RGGB = 1,
         GRBG = 2,
         GBRG = 3,
         BGGR = 4
      };

      /// <summary>
      /// Values are single-bit flags except the Bgr/Rgbu group, which reuse high bits with low bits
      /// set; Rgb aliases Rgb8.
      /// </summary>
      public enum PixelFormat
      {
         /// <summary>
         /// unchecked is needed because 0x80000000 exceeds int range and becomes negative.
         /// </summary>
         PixelFormatMono8 = unchecked((int)0x80000000),   // 8 bits of mono information.
         PixelFormat411Yuv8 = 0x40000000,          // YUV 4:1:1.
         PixelFormat422Yuv8 = 0x20000000,          // YUV 4:2:2.
         PixelFormat444Yuv8 = 0x10000000,          // YUV 4:4:4.
         PixelFormatRgb8 = 0x08000000,             // R = G = B = 8 bits.
         PixelFormatMono16 = 0x04000000,           // 16 bits of mono information.
         PixelFormatRgb16 = 0x02000000,            // R = G = B = 16 bits.
         PixelFormatSignedMono16 = 0x01000000,     // 16 bits of signed mono information.
         PixelFormatSignedRgb16 = 0x00800000,      // R = G = B = 16 bits signed.
         PixelFormatRaw8 = 0x00400000,             // 8 bit raw data output of sensor.
         PixelFormatRaw16 = 0x00200000,            // 16 bit raw data output of sensor.
         PixelFormatMono12 = 0x00100000,           // 12 bits of mono information.
         PixelFormatRaw12 = 0x00080000,            // 12 bit raw data output of sensor.
         PixelFormatBgr = unchecked((int)0x80000008),     // 24 bit BGR.
         PixelFormatBgru = 0x40000008,             // 32 bit BGRU.
         PixelFormatRgb = PixelFormatRgb8,         // 24 bit RGB.
         PixelFormatRgbu = 0x40000002,             // 32 bit RGBU.
         PixelFormatBgr16 = 0x02000001,            // R = G = B = 16 bits.
         PixelFormatBgru16 = 0x2000002,            // 64 bit BGRU.
         PixelFormat422Yuv8Jpeg = 0x40000001,      // JPEG compressed stream.
         /// <summary>
         /// Set explicitly to 20; this is a count, not a flag, and is not derived from the members
         /// above.
         /// </summary>
         NumberOfPixelFormats = 20,                // Number of pixel formats.
         PIXEL_FORMAT_RAW8 = PixelFormatRaw8,        // spellings used by callers
         PIXEL_FORMAT_422YUV8 = PixelFormat422Yuv8,
      };

      public enum PropertyType
      {
           Brightness
          ,AutoExposure
          ,Sharpness
          ,WhiteBalance
          ,Hue
          ,Saturation
          ,Gamma
          ,Iris
          ,Focus
          ,Zoom
          ,Pan
          ,Tilt
          ,Shutter
          ,Gain
          ,TriggerMode
          ,TriggerDelay
          ,FrameRate
          ,Temperature
          ,Unspecified
        };


       public enum DriverType
        {
             /// <summary>
             /// Sequential from 0, with Unknown set to -1.
             /// </summary>
             Ieee1394_Cam           // IEEE-1394 Camera using the FlyCapture2 interface
            ,Ieee1394_Pro           // Pro IEEE-1394 Camera using the Pro interface
            ,Ieee1394_Juju          // IEEE-1394 Camera using the JuJu interface
            ,Ieee1394_Video1394     // IEEE-1394 Camera using the Video1394 interface
            ,Ieee1394_Raw1394       // IEEE-1394 Camera using the Raw1394 interface
            ,Usb_None               // Generic USB camera
            ,Usb_Cam                // USB camera using the FlyCapture2 interface
            ,Usb3_Pro               // Pro USB3 Camera using the FlyCapture2 interface
            ,GigE_None              // Generic GigE camera
            ,GigE_Filter            // GigE Camera using the filter interface
            ,GigE_Pro               // Pro GigE Camera using the Pro interface
            ,Unknown = -1
        };
    #endregion
}
// End of FlyCapture2Managed
