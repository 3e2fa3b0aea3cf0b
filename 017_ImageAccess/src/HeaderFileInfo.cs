using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.InteropServices;
using QUAVIREX.Common;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace ImageAccess
{
  /// <summary>
  /// Definition of the header in an image file
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1)]
  public struct HeaderFileInfo
  {
      /// <summary>
      /// The version of the header structure used.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
      public string fileVersion;
      /// <summary>
      /// A user assigned description.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 151)]
      public string userDesc;
      /// <summary>
      /// The focal length of the lens.
      /// </summary>
      public double focalLength;
      /// <summary>
      /// The distance to the object.
      /// </summary>
      public double distance;
      /// <summary>
      /// The distance units.
      /// </summary>
      public enDistanceUnits distanceUnits;
      /// <summary>
      /// The image width in pixels.
      /// </summary>
      public ushort imageWidth;
      /// <summary>
      /// The image height in pixels.
      /// </summary>
      public ushort imageHeight;
      /// <summary>
      /// The image format.
      /// </summary>
      public enImageFormat imageFormat;
      /// <summary>
      /// The framerate the images were recorded at in frames per second.
      /// </summary>
      public double framerate;
      /// <summary>
      /// The gain the images were recorded at.
      /// </summary>
      public double gain;
      /// <summary>
      /// The shutter time the images were recorded at in milliseconds.
      /// </summary>
      public double shutter;
      /// <summary>
      /// The driver name in the Windows registry
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 70)]
      public string driverName;
      /// <summary>
      /// The firmware build time in the Phantom camera.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 30)]
      public string firmwareBuildTime;
      /// <summary>
      /// The firmware version in the Phantom camera.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 12)]
      public string firmwareVersion;
      /// <summary>
      /// The IIDC version used in acquiring the images.
      /// </summary>
      public uint iidcVersion;
      /// <summary>
      /// The model name of the Phantom camera.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 60)]
      public string modelName;
      /// <summary>
      /// The sensor size in the Phantom camera in inches.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 60)]
      public string sensorInfo;
      /// <summary>
      /// The sensor resolution of the Phantom camera in pixels.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
      public string sensorResolution;
      /// <summary>
      /// The serial number of the Phantom camera.
      /// </summary>
      public uint serialNumber;
      /// <summary>
      /// The number of images saved per recording.
      /// </summary>
      public uint numImagesEachFile;
      /// <summary>
      /// The total number of images contained in the recording.
      /// </summary>
      public uint totalNumImages;
      /// <summary>
      /// The demo file flag.  If set the file is a demo file and will show as a blue screen when viewed.
      /// </summary>
      public byte demoFile;
      /// <summary>
      /// The lighting type is the driver control.
      /// </summary>
      public enLightingType lightingType;
      /// <summary>
      /// The type of acquisition mode.
      /// </summary>
      public enAcquisitionMode acquisitionMode;
      /// <summary>
      /// The brightness that the images were recorded at.
      /// </summary>
      public ushort brightness;
      /// <summary>
      /// The line frequency that the images were recorded at.
      /// </summary>
      public double lineFreq;
      /// <summary>
      /// The file version that the recording was originally acquired as.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
      public string collectedFileVersion;
      /// <summary>
      /// Flag indicating if the acquisition was stabilized with a tripod, Contologic, etc.
      /// </summary>
      public byte stabilized;
      /// <summary>
      /// How many filters have been applied sequentially to the original recording to produce this recording.
      /// </summary>
      public byte filterCount;
      /// <summary>
      /// The filters applied to the original recording to be obtain this recording.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
      public FilterDefStruct[] appliedFilters;
      /// <summary>
      /// The unique ID of this recording.
      /// </summary>
      public Guid recordingID;
      /// <summary>
      /// The unique ID of the recording the first time it was recorded on-board.
      /// </summary>
      public Guid orignalRecordingID;
      /// <summary>
      /// The unique ID of the recording this recording was produced from.  If nothing has been done
      /// to cause changes re tone level, contrast, stabilization, then this ID should match the original recording ID.
      /// </summary>
      public Guid parentRecordingID;
      /// <summary>
      /// The requested orientation of the recording when recording was done on-board.
      /// </summary>
      public enFrameOrientation frameOrientationRequested;
      /// <summary>
      /// The actual orientation of the recording when recording was done on-board.
      /// </summary>
      public enFrameOrientation frameOrientationApplied;
      /// <summary>
      /// The on-sensor left start point of the ROI when recording was done on-board.
      /// </summary>
      public ushort imageLeft;
      /// <summary>
      /// The on-sensor top start point of the ROI when recording was done on-board.
      /// </summary>
      public ushort imageTop;
      /// <summary>
      /// The maximum camera frame rate possible with the camera utilized for this recording.
      /// </summary>
      public double fmax;
      /// <summary>
      /// The type of recording.  This is either a single shot recording, circular recording, manual trigger, sort, etc.
      /// </summary>
      public enAcquisitionType acquisitionType;
      /// <summary>
      /// The actual framerate.
      /// </summary>
      public double actualFramerate;
      /// <summary>
      /// The serial number of the Phantom camera displayed as a string.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
      public string serialNumberString;
      /// <summary>
      /// The analog gain used in the camera.  This used only by phantom cameras and merely describes which of
      /// the different analog gain algorithms we use.  It doesn't tell you any real gain value.
      /// </summary>
      public enAnalogGain analogGain;

      /// <summary>
      /// The binning value.
      /// </summary>
      public enBinning binning;

      /// <summary>
      /// The order, types and sizes of every field fix the byte layout of the header on disk. With
      /// Pack = 1 there is no padding, so inserting, removing or resizing any field shifts every
      /// later field and breaks existing files.
      /// </summary>
      public double assetSpeed;
      public double strobeFreq;
      public double strobeCycles;
      public double degPerFrame;
      public double dBrightness;
      public enAcquisitionDevice acquisitionDevice;
      public uint preTriggerImages;
      public double prevFocalLength;
      public double prevDistance;
      public double secPerFrame;

      public enTimeUnit frameTimeUnit;

      /// <summary>
      /// Long term memory duration in seconds if this record is cine and was saved in ltm.
      /// </summary>
      public uint ltmDuration;

      /// <summary>
      /// ValidateRecording treats a struct version of 0 as meaning this field may hold data in an
      /// older form.
      /// </summary>
      public byte varFramerate;
      public byte stMasterIdx;
      public double efsShutterMin;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
      public string stSerialNumberString;
      public double stBaseline;
      /// <summary>
      /// ByValArray fields marshal exactly SizeConst elements, so these arrays must be given that
      /// length before the struct is written.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
      public uint[] stOlapRonL;

      /// <summary>
      /// Enum fields take the size of their underlying type, so changing the base type of any of
      /// these enums changes this layout.
      /// </summary>
      public enELensType eLensType;
      /// <summary>
      /// Applicable only if eLensType = enELensType_QUAVIREX.
      /// </summary>
      public float eLensAperture;
      /// <summary>
      /// Applicable only if eLensType = enELensType_QUAVIREX and eLensAperture <= 22 (f2.8-f22).
      /// </summary>
      public float eLensFocus;
      /// <summary>
      /// Applicable only if eLensType = enELensType_QUAVIREX and eLensAperture = 23 (EXT).
      /// </summary>
      public float eLensZoom;
      public double timerDelay;

      // Strings with null bytes for empty values are retrieved into C# as "" (dotnet does not record the null bytes).
      // Strings with a value are retrieved into C# with the same value, and no nulls at the end.
      // To handle this, we pad everytime we add a new string field. That is, if you add a new 32-length string field,
      // you will need to do: ChangedByteVal += value by 32; to the new string in ValidateHeaderFile(); If there are two
      // strings, do: ChangedByteVal += (value by 32)*2;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
      public string eLensModel;

      /// <summary>
      /// Zero marks a header written before struct versioning. ValidateRecordingHeader raises it to
      /// RecordingProperties.CURRENT_STRUCT_VERSION.
      /// </summary>
      public ushort structVersion;
      public byte capFormat;
      public byte capFileLocation;
      /// <summary>
      /// The spare fields and spareBytes keep room for future fields. A new field should take its
      /// bytes from spareBytes, e.g. adding one double means reducing 855 to 847, so the total
      /// header size stays the same.
      /// </summary>
      public UInt32 spare_uint32;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
      public double[] spare_doubles;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
      public float[] spare_floats2;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
      public double[] spare_doubles2;
      public double prevSpeed;
      public byte stLeftIdx;
      public byte changedVals;
      public byte distanceCalculated;

      /// <summary>
      /// Spare bytes
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 855)]
      public byte[] spareBytes;
  }
}
