/*
 * Manages a recording's storage through the native DBAccessInvoke layer: a header file with the
 * recording metadata, plus either one cap file or a numbered series of image chunk files in a
 * directory named after the header file. InitializeImageFile writes a new header from
 * RecordingProperties and works out how many images fit in each chunk. OpenImageFile reads the
 * header back and opens either the cap file or every chunk, with a second "A" series for stereo.
 * The AddImage variants append frames, and GetFilePtr/GetFilePtrs create a new chunk and its mutex
 * each time the per-chunk counter wraps to zero. UpdateImage overwrites a stored frame by mapping
 * its global index to a chunk and an offset; all handles live in instance fields, so one instance
 * serves one recording at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using LorraRex;
using LorraRex.Convert;
using QUAVIREX.Common;

using Image = Emgu.CV.Image<Emgu.CV.Structure.Gray, ushort>;

namespace ImageAccess {
  /// <summary>
  /// Class encapsulates image storage format, so that reading/writing from file as well
  /// as stereo separation is internally managed.
  /// Class is wrapper around DLL-based data access level. All access to image files is done
  /// through this class, so that DLL need not be made aware of multiple files, stereo, 
  /// previewing (except Export), etc.
  /// 
  /// Also contains methods to convert video files to cap format and to repair missing
  /// header files.
  /// </summary>
  public partial class ImageFileAccess {
    #region Data;
    /// <summary>
    /// Size budget for one chunk file, equal to int.MaxValue. It is divided by the bytes per image
    /// plus the per-image header to give images per chunk; for example, 1,000,000-byte images give
    /// 2147483647 / 1000016 = 2147 images per chunk.
    /// </summary>
    private const uint MAX_FILE_BYTES = 0x7FFFFFFF;
    /// <summary>
    /// Grey-scale palette filled by the static constructor, where entry i is the colour (i, i, i).
    /// </summary>
    private static Color[] _palette_8Bit;

    public const string CURRENT_FILE_VERSION = "v3.0";
    /// <summary>
    /// Length of the zero-filled spare byte array written into every new header.
    /// </summary>
    private const int SPARE_BYTES = 1074;
    /// <summary>
    /// Upper limit on filter definitions stored in a header; extra filters in RecordingProperties
    /// are dropped when the header is written.
    /// </summary>
    private const int MAX_FILTERS = 100;

    /// <summary>
    /// Default wait, in milliseconds, for chunk and cap mutexes; RestoreMutexTimeout returns both
    /// timeouts to this value.
    /// </summary>
    private const uint DEFAULT_CHUNK_MUTEX_TIMEOUT = 1000;
    /// <summary>
    /// Bytes stored with each frame ahead of its pixels, counted when sizing chunks so a full chunk
    /// stays under MAX_FILE_BYTES.
    /// </summary>
    private const int IMAGE_HEADER_LENGTH = 16;

    /// <summary>
    /// Static, so the logger passed to the most recent logging constructor is shared by every
    /// instance; the parameterless constructor leaves it as it is.
    /// </summary>
    private static QUAVIREX_log _logger = null;
    private uint _chunkMutexTimeout = DEFAULT_CHUNK_MUTEX_TIMEOUT;
    private uint _capMutexTimeout = DEFAULT_CHUNK_MUTEX_TIMEOUT;
    /// <summary>
    /// Native header handle. The open and initialize paths close it once the header has been
    /// written or read, except that InitializeImageFile without createOnly leaves the handle from
    /// its final OpenHeaderFile call open.
    /// </summary>
    private IntPtr _pHeaderFile = IntPtr.Zero;
    /// <summary>
    /// Native cap file handle; non-zero only after a cap-format recording has been opened.
    /// </summary>
    private IntPtr _pCapFile = IntPtr.Zero;

    private bool _stereo = false;
    private bool _capFmt = false;

    /// <summary>
    /// Frames written to the current chunk. When it reaches _imagesInEachFile it wraps to zero, and
    /// the next add creates a new chunk.
    /// </summary>
    private uint _imagesInCurrentFile = 0;
    private uint _imagesInEachFile = 0;
    /// <summary>
    /// Chunk handles. For mono, chunks are in file order; for stereo, all left chunks come first
    /// and all right ("A") chunks follow, both when opening and when writing.
    /// </summary>
    private List<IntPtr> _imgFilePtrList = null;
    /// <summary>
    /// Native handles from PrepareChunkFiles, used as per-chunk locks for concurrent adds and
    /// updates. While writing stereo, each new pair appends the left one and then the right one.
    /// </summary>
    private List<IntPtr> _chunkMutexList = null;
    /// <summary>
    /// Chunk files created during writing. Stereo adds two per new chunk pair, so _totalFiles / 2
    /// is the number of left chunks.
    /// </summary>
    private ushort _totalFiles = 0;
    /// <summary>
    /// Frame size in bytes; concurrent adds of byte data pass this value rather than the image's
    /// own length.
    /// </summary>
    private uint _bytesPerImage = 0;

    private string _baseFilename;
    private string _directoryName;
    /// <summary>
    /// Path of the header file for the recording being created or opened.
    /// </summary>
    private string _currFilename = null;
    private string _capFilename = null;
    private string _partExt = ".amq";
    private string _fullExt = ".amp";
    /// <summary>
    /// Set to the header path once data is open or a chunk has been written; CloseImageFile uses it
    /// as the flag that something needs closing.
    /// </summary>
    private string _openFilename = null;

    private DirectoryDeleteCtrl _directoryDeleteCtrl;

    private Emgu.CV.Mat _raw_16;
    private Emgu.CV.Mat _rot_16;
    private ushort[] _rotWords;
        #endregion Data

        #region Constructor
        /// <summary>
        /// Leaves the shared static logger unchanged.
        /// </summary>
        public ImageFileAccess() {
      _imgFilePtrList = new List<IntPtr>();
    }

    /// <summary>
    /// Builds the 256-entry grey palette once, for all instances.
    /// </summary>
    static ImageFileAccess() {
      _palette_8Bit = new Color[256];
      for (int i = 0; i < 256; i++) {
        _palette_8Bit[i] = Color.FromArgb(i, i, i);
      }
    }

    /// <summary>
    /// Replaces the shared static logger for every instance, not only this one.
    /// </summary>
    public ImageFileAccess(QUAVIREX_log logger) {
      _logger = logger;
      _imgFilePtrList = new List<IntPtr>();
    }

    public QUAVIREX_log Logger {
      get { return _logger; }
    }
    #endregion Constructors

    #region ImageFormatString
    /// <summary>
    /// Any format not listed maps to "???".
    /// </summary>
    public static string ImageFormatString(enImageFormat format) {
      switch (format) {
        case enImageFormat.EightBit: return "8-bit";
        case enImageFormat.TwelveBit: return "12-bit";
        case enImageFormat.SixteenBit: return "16-bit";
        default: return "???";
      }
    }
    #endregion ImageFormatString

    #region MutexTimeout utilities

    /// <summary>
    /// One value sets both the chunk mutex wait and the cap mutex wait.
    /// </summary>
    public void SetMutextTimeout(uint timeoutMs) {
      _chunkMutexTimeout = timeoutMs;
      _capMutexTimeout = timeoutMs;
    }

    public void RestoreMutexTimeout() {
      _chunkMutexTimeout = DEFAULT_CHUNK_MUTEX_TIMEOUT;
      _capMutexTimeout = DEFAULT_CHUNK_MUTEX_TIMEOUT;
    }
    #endregion MutexTimeout utilities

    #region LogFileStatus
    /// <summary>
    /// Takes a label and does nothing with it.
    /// </summary>
    private void LogFileStatus(string label) {
    }
    #endregion LogFileStatus

    #region InitializeImageFile/SetupBaseFilename

    /// <summary>
    /// Creates data file(s) for new recording. Called once per new file added to recording.
    /// First file contains header; others only image data.
    /// </summary>
    public bool InitializeImageFile(string fileStr, RecordingProperties recordingProps, bool createOnly = false) {
      // Closes any previously open recording first. If CloseImageFile still leaves _openFilename
      // set, it is cleared so that state from the old recording does not carry over.
      if (_openFilename != null) {
        CloseImageFile();
        if (_openFilename != null) {
          _openFilename = null; // Force cleanup for second InitializeImageFile() with same filename
        }
      }

      // A header handle left over from an earlier call is closed before a new one is created.
      if (_pHeaderFile != IntPtr.Zero) {
        DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
        _pHeaderFile = IntPtr.Zero;
      }
      // The old cap file is closed with the current cap mutex timeout, and its name is dropped.
      if (_pCapFile != IntPtr.Zero) { // Typical during Save As
        DBAccessInvoke.CapClose(_pCapFile, _capMutexTimeout);
        _pCapFile = IntPtr.Zero;
        _capFilename = null;
      }

      // Names are cleared before any step that can fail, so a failed call cannot leave them
      // pointing at the previous recording.
      _baseFilename = null;
      _directoryName = null;
      _openFilename = null; // Use this name for cleanup in case of error in this method.

      _stereo = recordingProps.IsStereo;
      _capFmt = recordingProps.IsCapFormat;
      _currFilename = fileStr;
      _capFilename = null;

      // Directory and base name found here are used later to name every chunk file.
      SetupBaseFilename(fileStr, out _directoryName, out _baseFilename);

      HeaderFileInfo fileInfo = new HeaderFileInfo();
      fileInfo.fileVersion = ImageFileAccess.CURRENT_FILE_VERSION;

      fileInfo.userDesc = recordingProps.UserDescription;
      fileInfo.focalLength = recordingProps.FocalLength;
      fileInfo.distance = recordingProps.Distance;
      fileInfo.distanceUnits = recordingProps.DistanceUnits;
      fileInfo.imageWidth = recordingProps.Width;
      fileInfo.imageHeight = recordingProps.Height;
      fileInfo.imageLeft = recordingProps.Left;
      fileInfo.imageTop = recordingProps.Top;
      fileInfo.imageFormat = recordingProps.ImageFormat;
      fileInfo.framerate = recordingProps.Framerate;
      fileInfo.gain = recordingProps.Gain;
      fileInfo.shutter = recordingProps.Shutter;
      fileInfo.brightness = (ushort)recordingProps.Brightness;
      fileInfo.driverName = recordingProps.DriverName;
      fileInfo.firmwareBuildTime = recordingProps.FirmwareBuildTime;
      fileInfo.firmwareVersion = recordingProps.FirmwareVersion;
      fileInfo.iidcVersion = recordingProps.IidcVersion;
      fileInfo.modelName = recordingProps.ModelName;
      fileInfo.sensorInfo = recordingProps.SensorInfo;
      fileInfo.sensorResolution = recordingProps.SensorResolution;
      fileInfo.serialNumberString = recordingProps.SerialNumber;

      // Only cap-format headers record the total image count up front; chunk-format headers start
      // at zero.
      if (recordingProps.IsCapFormat) {
        fileInfo.totalNumImages = recordingProps.TotalNumImages;
      } else {
        fileInfo.totalNumImages = 0;
      }

      fileInfo.preTriggerImages = recordingProps.PreTriggerImages;
      fileInfo.demoFile = 0;

      fileInfo.lightingType = recordingProps.LightingType;
      fileInfo.acquisitionMode = recordingProps.AcquisitionMode;
      fileInfo.lineFreq = recordingProps.LineFreq;

      // A blank collected version is written as the current file version.
      if (string.IsNullOrEmpty(recordingProps.CollectedVersion)) {
        fileInfo.collectedFileVersion = ImageFileAccess.CURRENT_FILE_VERSION;
      } else {
        fileInfo.collectedFileVersion = recordingProps.CollectedVersion;
      }
      fileInfo.stabilized = recordingProps.Stabilized;
      fileInfo.frameOrientationRequested = recordingProps.FrameOrientationRequested;
      fileInfo.frameOrientationApplied = recordingProps.FrameOrientationApplied;

      fileInfo.acquisitionType = recordingProps.AcquisitionType;

      fileInfo.fmax = recordingProps.Fmax;

      // Clamps the filter count to MAX_FILTERS, so both filterCount and the copy loop use at most
      // 100. AppliedFilters must hold at least this many entries.
      int numWrite = recordingProps.NumFiltersApplied;
      if (numWrite > MAX_FILTERS) numWrite = MAX_FILTERS;

      fileInfo.actualFramerate = recordingProps.ActualFramerate;
      fileInfo.analogGain = recordingProps.AnalogGain;
      fileInfo.binning = recordingProps.Binning;
      fileInfo.acquisitionDevice = recordingProps.AcquisitionDevice;
      fileInfo.assetSpeed = recordingProps.AssetSpeed;
      fileInfo.strobeFreq = recordingProps.StrobeFreq;
      fileInfo.strobeCycles = recordingProps.StrobeCycles;
      fileInfo.degPerFrame = recordingProps.DegreesPerFrame;
      fileInfo.dBrightness = recordingProps.Brightness;
      fileInfo.prevFocalLength = recordingProps.PreviousFocalLength;
      fileInfo.prevDistance = recordingProps.PreviousDistance;
      fileInfo.secPerFrame = recordingProps.SecondsPerFrame;
      fileInfo.frameTimeUnit = recordingProps.FrameTimeUnit;
      fileInfo.ltmDuration = recordingProps.LongTermDuration;
      fileInfo.varFramerate = (byte)(recordingProps.VariableFramerate ? 1 : 0);
      fileInfo.efsShutterMin = recordingProps.EfsShutterMin;
      fileInfo.stMasterIdx = (byte)recordingProps.StereoMasterIndex;
      fileInfo.stLeftIdx = (byte)recordingProps.StereoLeftIndex;
      fileInfo.stSerialNumberString = recordingProps.StereoSlaveSerialNumber;
      fileInfo.stBaseline = recordingProps.StereoBaseline;
      fileInfo.stOlapRonL = RectangleToArray(recordingProps.StereoOverlapRonL);
      fileInfo.timerDelay = recordingProps.TimerDelay;
      fileInfo.filterCount = (byte)numWrite;

      // The array is always MAX_FILTERS long; entries past numWrite keep default values.
      fileInfo.appliedFilters = new FilterDefStruct[MAX_FILTERS];
      for (int ii = 0; ii < numWrite; ii++) {
        fileInfo.appliedFilters[ii].filterType = recordingProps.AppliedFilters[ii].Type;
        fileInfo.appliedFilters[ii].lowCutoff = recordingProps.AppliedFilters[ii].LowCutoff;
        fileInfo.appliedFilters[ii].highCutoff = recordingProps.AppliedFilters[ii].HighCutoff;
      }

      fileInfo.recordingID = recordingProps.RecordingId;
      fileInfo.orignalRecordingID = recordingProps.OriginalRecordingID;
      fileInfo.parentRecordingID = recordingProps.ParentRecordingID;

      fileInfo.eLensType = recordingProps.ELensType;
      fileInfo.eLensModel = recordingProps.ELensModel;
      fileInfo.eLensAperture = recordingProps.ELensAperture;
      fileInfo.eLensFocus = recordingProps.ELensFocus;
      fileInfo.eLensZoom = recordingProps.ELensZoom;

      fileInfo.structVersion = recordingProps.StructVersion;
      fileInfo.capFormat = (byte)(recordingProps.IsCapFormat ? 1 : 0);
      fileInfo.capFileLocation = (byte)(recordingProps.CapFileLocation);

      fileInfo.spareBytes = new byte[SPARE_BYTES]; // Init to zero

      // Images per chunk are computed from the byte budget and stored in the header, so
      // OpenImageFile later reads the same value back instead of recomputing it.
      _imagesInEachFile = MAX_FILE_BYTES / (BytesPerImage(recordingProps) + (uint)IMAGE_HEADER_LENGTH);
      fileInfo.numImagesEachFile = _imagesInEachFile;

      StringBuilder sbDir = new StringBuilder(_directoryName);

      IntPtr ptr;
      // The native call returns the header handle and reports a status through the out pointer,
      // which is read as an int; zero means success.
      _pHeaderFile = DBAccessInvoke.CreateHeaderFile(new StringBuilder(_currFilename), fileInfo, sbDir, out ptr);

      int retCode = ptr.ToInt32();
      // A null handle or any non-zero status counts as failure: the handle is closed if present,
      // the names are cleared and false is returned.
      if (_pHeaderFile == IntPtr.Zero ||
        retCode != 0) {
        if (_pHeaderFile != IntPtr.Zero) {
          DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
        }
        _pHeaderFile = IntPtr.Zero;
        _currFilename = null;
        _openFilename = null;
        return false;
      }

      // Write state is reset only after the header exists: no chunks, an empty slot counter, a
      // fresh mutex list, and the frame size for this recording.
      _totalFiles = 0;
      _imagesInCurrentFile = 0;
      _bytesPerImage = BytesPerImage(recordingProps);
      _imgFilePtrList.Clear();
      _chunkMutexList = new List<IntPtr>();

      if (_pHeaderFile != IntPtr.Zero) {
        DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
        _pHeaderFile = IntPtr.Zero;
      }

      FileInfo fInfo = new FileInfo(_currFilename);
      long currentFileSize = fInfo.Length;
      long headerFileSize = Marshal.SizeOf(typeof(HeaderFileInfo));

      // With createOnly the header is left closed. Otherwise OpenHeaderFile reads it back, leaving
      // _pHeaderFile open and ignoring its status and data.
      if (createOnly) return true;

      HeaderFileInfo fi;
      OpenHeaderFile(out fi);
      return true;
    }

    /// <summary>
    /// Splits the header path into the chunk directory and the chunk base name. For example,
    /// C:\rec\run1.quavirex gives the directory C:\rec\run1 and the base name run1; with no
    /// separator, the base name is the whole path without its extension.
    /// </summary>
    public static void SetupBaseFilename(string fileStr, out string directoryName, out string baseFilename) {
      // The extension (".quavirex") is removed, and the remaining path is used as the chunk
      // directory.
      string s = Path.ChangeExtension(fileStr, null);
      directoryName = s;
      int x = s.LastIndexOf(Path.DirectorySeparatorChar);
      if (x >= 0) {
        x += 1;
        baseFilename = s.Substring(x, s.Length - x);
      } else {
        baseFilename = s;
      }
    }
    #endregion InitializeImageFile/SetupBaseFilename

    #region OpenImageFile
    /// <summary>
    /// Opens header file and file with pixels.
    /// </summary>
    public byte OpenImageFile(string fileStr, out RecordingProperties recProps) {
      // Return codes here: 0 for success, 3 when a chunk cannot be opened, 4 when the header file
      // is missing, 5 when the cap file cannot be opened, and any other value is the header read
      // status. A missing file returns before any state is touched.
      if (!File.Exists(fileStr)) {
        recProps = null;
        return 4; //File not found
      }

      if (_openFilename != null) {
        CloseImageFile();
        if (_openFilename != null) {
          _openFilename = null; // Force cleanup for second OpenImageFile() with same filename
        }
      }

      if (_pHeaderFile != IntPtr.Zero) {
        DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
        _pHeaderFile = IntPtr.Zero;
      }
      if (_pCapFile != IntPtr.Zero) {
        CloseCapFile(_pCapFile);
        _pCapFile = IntPtr.Zero;
      }

      _baseFilename = null;
      _directoryName = null;
      _openFilename = null; // Use this name for cleanup in case of error in this method.

      _currFilename = fileStr;

      SetupBaseFilename(fileStr, out _directoryName, out _baseFilename);

      HeaderFileInfo fi;
      // A failed header read returns its native status cast to a byte, with the header closed and
      // the names cleared.
      int retCode = OpenHeaderFile(out fi);
      if (retCode != 0) {
        recProps = null;
        if (_pHeaderFile != IntPtr.Zero) {
          DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
          _pHeaderFile = IntPtr.Zero;
        }
        _currFilename = null;
        _openFilename = null;
        return (byte)retCode;
      }
      // Cap-format recordings keep all frames in one file: C:\rec\run1.quavirex maps to
      // C:\rec\run1\run1.cap. Chunk lists are cleared, and a failed open returns 5.
      if (fi.capFormat != 0) {
        _chunkMutexList = null;
        _imgFilePtrList.Clear();

        string subDir = Path.Combine(Path.GetDirectoryName(_currFilename), Path.GetFileNameWithoutExtension(_currFilename));
        string capFilename = Path.GetFileNameWithoutExtension(_currFilename) + ".cap";
        _capFilename = Path.Combine(subDir, capFilename);
        _pCapFile = OpenCapFile(_capFilename);
        if (_pCapFile == IntPtr.Zero) {
          recProps = null;
          return 5;
        }
      } else {
        // For chunk recordings, stereo is decided by the acquisition type read from the header,
        // not by anything the caller passes.
        _stereo = (
                    (fi.acquisitionType == enAcquisitionType.STEREO_65) ||
                    (fi.acquisitionType == enAcquisitionType.STEREO_165)
                  );
        _imagesInEachFile = fi.numImagesEachFile;
        // Chunk count is the image count divided by images per chunk, rounded up. For example,
        // 5000 images at 2147 per chunk gives 3 chunks; stereo needs 6 mutexes, one per chunk in
        // each series.
        ushort totalFiles = (ushort)Math.Ceiling((double)fi.totalNumImages / _imagesInEachFile);
        uint totalMx = _stereo ? (uint)totalFiles * 2 : (uint)totalFiles;

        IntPtr[] pChunkFiles = new IntPtr[(int)totalMx];
        // The native call fills the array with one handle per chunk file; these become the chunk
        // mutex list.
        DBAccessInvoke.PrepareChunkFiles((ushort)totalMx, pChunkFiles);
        _chunkMutexList = pChunkFiles.ToList<IntPtr>();

        _imgFilePtrList.Clear();

        // A null suffix selects the mono or left chunk names; the "A" suffix selects the right
        // stereo series.
        string subFile = null;
        for (ushort ii = 0; ii < totalFiles; ii++) {
          IntPtr pPixelFile = IntPtr.Zero;
          // Chunk numbers are 1-based, so the first file is number 1.
          pPixelFile = DBAccessInvoke.OpenImageChunk(GenerateDivFilename(_directoryName, _baseFilename, (ushort)(ii + 1), subFile));
          // Any chunk that fails to open closes every chunk opened so far and the header, and the
          // method returns 3.
          if (pPixelFile == IntPtr.Zero) {
            CloseAllImageChunks();
            if (_pHeaderFile != IntPtr.Zero) {
              DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
              _pHeaderFile = IntPtr.Zero;
            }
            recProps = null;
            return 3; // Incomplete images
          }
          _imgFilePtrList.Add(pPixelFile);
        }

        // Right chunks are appended after all left chunks, giving the order L1..Ln, R1..Rn that
        // GetFilePtrs also keeps.
        if (_stereo) {
          subFile = "A";
          for (ushort ii = 0; ii < totalFiles; ii++) {
            IntPtr pPixelFile = DBAccessInvoke.OpenImageChunk(GenerateDivFilename(_directoryName, _baseFilename, (ushort)(ii + 1), subFile));
            if (pPixelFile == IntPtr.Zero) {
              CloseAllImageChunks();
              if (_pHeaderFile != IntPtr.Zero) {
                DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
                _pHeaderFile = IntPtr.Zero;
              }
              recProps = null;
              return 3; // Incomplete images
            }
            _imgFilePtrList.Add(pPixelFile);
          }
        }
      }

      // Properties are rebuilt from the header, and the cap flag is taken from them for both cap
      // and chunk recordings.
      recProps = new RecordingProperties(fi);
      _capFmt = recProps.IsCapFormat;

      // For cap files the native layer supplies the frame size; for chunks it is computed from the
      // properties.
      _bytesPerImage = _capFmt ? DBAccessInvoke.CapImageSize(_pCapFile) : BytesPerImage(recProps);

      if (_pHeaderFile != IntPtr.Zero) {
        DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
        _pHeaderFile = IntPtr.Zero;
      }

      // Set only on full success, so CloseImageFile does nothing after a failed open.
      _openFilename = _currFilename; // Use it to flag CloseImageFile, if appropriate
      return 0;
    }
    #endregion OpenImageFile

    #region OpenHeaderFile/HeaderFileInfo Struct/RectangleToArray/ArrayToRectangle
    /// <summary>
    /// Allocates an unmanaged buffer the size of HeaderFileInfo, seeds it with a default struct,
    /// lets the native reader fill it and copies it back. The buffer is freed on both the success
    /// and the failure path. On success the header handle stays open for the caller to close.
    /// </summary>
    private int OpenHeaderFile(out HeaderFileInfo fi) {
      if (_pHeaderFile != IntPtr.Zero) {
        DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
        _pHeaderFile = IntPtr.Zero;
      }

      IntPtr tmpPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(HeaderFileInfo)));
      fi = new HeaderFileInfo();
      // The last argument is false because the fresh buffer holds no earlier structure whose
      // contents would need releasing.
      Marshal.StructureToPtr(fi, tmpPtr, false);

      IntPtr ptr = new IntPtr();
      // The current version string is passed along with the buffer; the read status comes back
      // through the out pointer.
      _pHeaderFile = DBAccessInvoke.ReadHeaderFile(new StringBuilder(_currFilename), tmpPtr, new StringBuilder(ImageFileAccess.CURRENT_FILE_VERSION), out ptr);

      int retCode = ptr.ToInt32();
      if (retCode != 0) {
        Marshal.FreeHGlobal(tmpPtr);
        tmpPtr = IntPtr.Zero;
        if (_pHeaderFile != IntPtr.Zero) {
          DBAccessInvoke.CloseHeaderFile(_pHeaderFile);
          _pHeaderFile = IntPtr.Zero;
        }
        return retCode;
      }
      fi = (HeaderFileInfo)Marshal.PtrToStructure(tmpPtr, typeof(HeaderFileInfo));
      Marshal.FreeHGlobal(tmpPtr);
      tmpPtr = IntPtr.Zero;

      return 0;
    }
    #endregion OpenHeaderFile/HeaderFileInfo Struct/RectangleToArray/ArrayToRectangle

    #region CAP Format Utilities

    public static uint CapMetadataSize() {
      return DBAccessInvoke.CapMetadataSize();
    }

    /// <summary>
    /// Row bytes depend on the format. For 12-bit, the width is rounded up to groups of five pixels
    /// at 8 bytes per group; for any other format, the width is rounded up to a multiple of 4, one
    /// byte per pixel. The rows are multiplied by the height and a fixed 64 bytes are added. For
    /// example, 1280x1024 at 12 bits gives 256 groups, 2048 bytes per row and 2,097,216 bytes in
    /// total.
    /// </summary>
    public static uint CapFrameSize(int width, int height, enImageFormat imgFmt) {
      uint frameSize = 0;

      frameSize = (uint)width;
      if (imgFmt == enImageFormat.TwelveBit) {
        if (frameSize % 5 != 0) {
          frameSize = ((frameSize / 5) + 1);
        } else {
          frameSize = (frameSize / 5);
        }
        frameSize = frameSize * 8;
      } else {
        if (frameSize % 4 == 0) {
          frameSize = (frameSize / 4);
        } else {
          frameSize = ((frameSize / 4) + 1);
        }
        frameSize = frameSize * 4;
      }

      frameSize = frameSize * (uint)height;
      frameSize += (8 * 8);

      return frameSize;
    }
    #endregion CAP Format Utilities

    #region CapFile Operations

    /// <summary>
    /// Returns the native cap handle; OpenImageFile treats IntPtr.Zero as failure.
    /// </summary>
    public IntPtr OpenCapFile(string filename) {
      return DBAccessInvoke.CapOpen(new StringBuilder(filename));
    }

    /// <summary>
    /// Waits up to the current cap mutex timeout while closing.
    /// </summary>
    public void CloseCapFile(IntPtr pCapFile) {
      DBAccessInvoke.CapClose(pCapFile, _capMutexTimeout);
    }
    #endregion CapFile Operations

    #region AddImage Variants
    /// <summary>
    /// Stamps the frame with the current local time.
    /// </summary>
    public byte AddImage(byte[] image_data, int length, int index) {
      return AddImage(image_data, length, index, DateTime.Now);
    }

    /// <summary>
    /// Mono only. The timestamp is split into whole Unix seconds and a microsecond remainder; for
    /// example, 1.25 s gives 1 s and 250000 µs. The caller's length is passed through unchanged.
    /// </summary>
    public unsafe byte AddImage(byte[] image_data, int length, int index, DateTime when) {
      if (_stereo) {
        throw new Exception("ImageFileAccess.AddImage called with _stereo = true");
      }
      IntPtr filePtr = GetFilePtr();

      byte retCode;
      double seconds = ConvertImageData.ConvertLocalTimeToUnixTimestamp(when);
      uint microSeconds = (uint)((seconds - Math.Truncate(seconds)) * 1000000f);
      if (image_data != null) {
        fixed (byte* pData = image_data) {
          retCode = DBAccessInvoke.AddImage(filePtr, pData, (uint)length, (uint)index, (long)seconds, microSeconds);
        }
      } else {
        throw new Exception("Image data was null");
      }

      // Wrapping the counter to zero makes the next add open a new chunk through GetFilePtr.
      _imagesInCurrentFile++;
      if (_imagesInCurrentFile == _imagesInEachFile) {
        _imagesInCurrentFile = 0;
      }
      return retCode;
    }

    /// <summary>
    /// Adds a single image to open data file(s). Called after InitializeImageFile for each image
    /// in recording.
    /// </summary>
    public unsafe byte AddImage(QUAVIREX_Image img, bool isLocalTime) {
      // isLocalTime chooses whether ImageTime is converted as local or universal time before being
      // split into seconds and microseconds.
      if (_stereo) {
        throw new Exception("ImageFileAccess.AddImage called with _stereo = true");
      }
      IntPtr filePtr = GetFilePtr();
      byte retCode;

      double seconds;
      if (isLocalTime) {
        seconds = ConvertImageData.ConvertLocalTimeToUnixTimestamp(img.ImageTime);
      } else {
        seconds = ConvertImageData.ConvertUniversalTimeToUnixTimestamp(img.ImageTime);
      }

      uint microSeconds = (uint)((seconds - Math.Truncate(seconds)) * 1000000f);
      // Byte data is used when present. Otherwise the word array is pinned and passed as raw
      // bytes, with its length taken from BytesLength.
      if (img.Bytes != null) {
        fixed (byte* pData = img.Bytes) {
          retCode = DBAccessInvoke.AddImage(filePtr, pData, (uint)img.BytesLength, img.ImageIndex, (long)seconds, microSeconds);
        }
      } else if (img.Words != null) {
        fixed (ushort* pData = img.Words) {
          retCode = DBAccessInvoke.AddImage(filePtr, (byte*)pData, (uint)img.BytesLength, img.ImageIndex, (long)seconds, microSeconds);
        }
      } else {
        throw new Exception("QUAVIREX_Image has no image data");
      }

      _imagesInCurrentFile++;
      if (_imagesInCurrentFile == _imagesInEachFile) {
        _imagesInCurrentFile = 0;
      }
      return retCode;
    }

    /// <summary>
    /// Writes under the current chunk's mutex, which is the last one in the list. The slot index
    /// inside the chunk is passed explicitly, before the counter advances, so the native layer can
    /// place the frame at a fixed position. Byte data uses _bytesPerImage as its length, word data
    /// uses BytesLength, and timestamps are always treated as local.
    /// </summary>
    public unsafe byte AddImageConcurrent(QUAVIREX_Image img) {
      if (_stereo) {
        throw new Exception("ImageFileAccess.AddImageConcurrent called with _stereo = true");
      }
      IntPtr filePtr = GetFilePtr();

      byte retCode;
      double seconds = ConvertImageData.ConvertLocalTimeToUnixTimestamp(img.ImageTime);
      uint microSeconds = (uint)((seconds - Math.Truncate(seconds)) * 1000000f);
      if (img.Bytes != null) {
        fixed (byte* pData = img.Bytes) {
          retCode = DBAccessInvoke.AddImage_Concurrent(filePtr,
            _chunkMutexList[_totalFiles - 1],
            _chunkMutexTimeout,
            _imagesInCurrentFile,
            pData,
            _bytesPerImage,
            img.ImageIndex,
            (long)seconds, microSeconds);
        }
      } else if (img.Words != null) {
        fixed (ushort* pData = img.Words) {
          retCode = DBAccessInvoke.AddImage_Concurrent(filePtr,
            _chunkMutexList[_totalFiles - 1],
            _chunkMutexTimeout,
            _imagesInCurrentFile,
            (byte*)pData,
            (uint)img.BytesLength,
            img.ImageIndex,
            (long)seconds, microSeconds);
        }
      } else {
        throw new Exception("QUAVIREX_Image has no image data");
      }
      _imagesInCurrentFile++;
      if (_imagesInCurrentFile == _imagesInEachFile) {
        _imagesInCurrentFile = 0;
      }
      return retCode;
    }

    /// <summary>
    /// Adds a pair of stereo images to data file(s) and syncs them if stereo in Set.
    /// </summary>
    public unsafe byte AddImagePair(QUAVIREX_ImagePair imgPair, bool isLocalTime) {
      // Stereo only. Left and right frames go to their own chunks with the same image index. The
      // left result is overwritten by the right call, so the returned code is the right image's.
      if (!_stereo) {
        throw new Exception("ImageFileAccess.AddImagePair called with _stereo = false");
      }
      IntPtr filePtrL, filePtrR;
      GetFilePtrs(out filePtrL, out filePtrR);

      byte retCode;

      double secondsL;
      double secondsR;

      if (isLocalTime) {
        secondsL = ConvertImageData.ConvertLocalTimeToUnixTimestamp(imgPair.ImageTimeL);
        secondsR = ConvertImageData.ConvertLocalTimeToUnixTimestamp(imgPair.ImageTimeR);
      } else {
        secondsL = ConvertImageData.ConvertUniversalTimeToUnixTimestamp(imgPair.ImageTimeL);
        secondsR = ConvertImageData.ConvertUniversalTimeToUnixTimestamp(imgPair.ImageTimeR);
      }
      uint microSecondsL = (uint)((secondsL - Math.Truncate(secondsL)) * 1000000f);
      uint microSecondsR = (uint)((secondsR - Math.Truncate(secondsR)) * 1000000f);

      // Both sides must carry byte data, or both must carry word data; any other mix throws.
      if (imgPair.BytesL != null && imgPair.BytesR != null) {
        fixed (byte* pL = imgPair.BytesL) {
          retCode = DBAccessInvoke.AddImage(filePtrL, pL,
            (uint)imgPair.BytesLength,
            imgPair.ImageIndex,
            (long)secondsL, microSecondsL);
        }
        fixed (byte* pR = imgPair.BytesR) {
          retCode = DBAccessInvoke.AddImage(filePtrR, pR,
            (uint)imgPair.BytesLength,
            imgPair.ImageIndex,
            (long)secondsR, microSecondsR);
        }
      } else if (imgPair.WordsL != null && imgPair.WordsR != null) {
        fixed (ushort* pL = imgPair.WordsL) {
          retCode = DBAccessInvoke.AddImage(filePtrL, (byte*)pL,
            (uint)imgPair.BytesLength,
            imgPair.ImageIndex,
            (long)secondsL, microSecondsL);
        }
        fixed (ushort* pR = imgPair.WordsR) {
          retCode = DBAccessInvoke.AddImage(filePtrR, (byte*)pR,
            (uint)imgPair.BytesLength,
            imgPair.ImageIndex,
            (long)secondsR, microSecondsR);
        }
      } else {
        throw new Exception("ImageFileAccess.AddImagePair - image data missing or inconsistent");
      }

      // Counted once per pair, because the left and right chunks fill in step.
      _imagesInCurrentFile++;
      if (_imagesInCurrentFile == _imagesInEachFile) {
        _imagesInCurrentFile = 0;
      }
      return retCode;
    }

    /// <summary>
    /// Uses the mutexes at _totalFiles - 2 and _totalFiles - 1, matching the left-then-right order
    /// in which GetFilePtrs appends each new pair's mutexes.
    /// </summary>
    public unsafe byte AddImagePairConcurrent(QUAVIREX_ImagePair imgPair) {
      if (!_stereo) {
        throw new Exception("ImageFileAccess.AddImagePairConcurrent called with _stereo = false");
      }
      IntPtr filePtrL, filePtrR;
      GetFilePtrs(out filePtrL, out filePtrR);

      byte retCode;
      double secondsL = ConvertImageData.ConvertLocalTimeToUnixTimestamp(imgPair.ImageTimeL);
      double secondsR = ConvertImageData.ConvertLocalTimeToUnixTimestamp(imgPair.ImageTimeR);
      uint microSecondsL = (uint)((secondsL - Math.Truncate(secondsL)) * 1000000f);
      uint microSecondsR = (uint)((secondsR - Math.Truncate(secondsR)) * 1000000f);

      if (imgPair.BytesL != null && imgPair.BytesR != null) {
        fixed (byte* pL = imgPair.BytesL) {
          retCode = DBAccessInvoke.AddImage_Concurrent(filePtrL,
            _chunkMutexList[_totalFiles - 2],
            _chunkMutexTimeout,
            _imagesInCurrentFile,
            pL,
            _bytesPerImage,
            imgPair.ImageIndex,
            (long)secondsL, microSecondsL);
        }
        fixed (byte* pR = imgPair.BytesR) {
          retCode = DBAccessInvoke.AddImage_Concurrent(filePtrR,
            _chunkMutexList[_totalFiles - 1],
            _chunkMutexTimeout,
            _imagesInCurrentFile,
            pR,
            _bytesPerImage,
            imgPair.ImageIndex,
            (long)secondsR, microSecondsR);
        }
      } else if (imgPair.WordsL != null && imgPair.WordsR != null) {
        fixed (ushort* pL = imgPair.WordsL) {
          retCode = DBAccessInvoke.AddImage_Concurrent(filePtrL,
            _chunkMutexList[_totalFiles - 2],
            _chunkMutexTimeout,
            _imagesInCurrentFile,
            (byte*)pL,
            (uint)imgPair.BytesLength,
            imgPair.ImageIndex,
            (long)secondsL, microSecondsL);
        }
        fixed (ushort* pR = imgPair.WordsR) {
          retCode = DBAccessInvoke.AddImage_Concurrent(filePtrR,
                      _chunkMutexList[_totalFiles - 1],
            _chunkMutexTimeout,
            _imagesInCurrentFile,
            (byte*)pR,
            (uint)imgPair.BytesLength,
            imgPair.ImageIndex,
            (long)secondsR, microSecondsR);
        }
      } else {
        throw new Exception("ImageFileAccess.AddImagePairConcurrent - image data missing or inconsistent");
      }

      _imagesInCurrentFile++;
      if (_imagesInCurrentFile == _imagesInEachFile) {
        _imagesInCurrentFile = 0;
      }
      return retCode;
    }
    #endregion AddImage Variants

    #region GetFilePtr/s
    /// <summary>
    /// When the slot counter is zero, increments _totalFiles, creates the chunk with that 1-based
    /// number, and appends its handle and a new mutex; otherwise it returns the last chunk. For
    /// example, with 2147 images per chunk, image 2148 finds the counter wrapped and creates chunk
    /// 2.
    /// </summary>
    private IntPtr GetFilePtr() {
      if (_stereo) {
        throw new Exception("ImageFileAccess.GetFilePtr called with _stereo = true");
      }
      IntPtr pFile = IntPtr.Zero;

      if (_imagesInCurrentFile == 0) {
        _totalFiles++;
        pFile = DBAccessInvoke.CreateImageChunk(
            GenerateDivFilename(_directoryName, _baseFilename, _totalFiles, null));
        _imgFilePtrList.Add(pFile);
        IntPtr[] ptrs = new IntPtr[1];
        DBAccessInvoke.PrepareChunkFiles(1, ptrs);
        _chunkMutexList.Add(ptrs[0]);
      } else {
        pFile = _imgFilePtrList[_totalFiles - 1];
      }

      // If adding images to an existing file (either previously unloaded or newly created)
      if (pFile != IntPtr.Zero && _openFilename == null) {
        _openFilename = _currFilename;
      }

      return pFile;
    }

    /// <summary>
    /// insertIndex is the current number of left chunks, so inserting the new left chunk there
    /// keeps every left chunk ahead of every right chunk. For example, from [L1, R1] with
    /// _totalFiles = 2: L2 goes in at index 1, R2 is appended, giving [L1, L2, R1, R2]. Later adds
    /// find L2 at 4 / 2 - 1 = 1 and R2 at 3.
    /// </summary>
    private void GetFilePtrs(out IntPtr pFileL, out IntPtr pFileR) {
      if (!_stereo) {
        throw new Exception("ImageFileAccess.GetFilePtrs called with _stereo = false");
      }
      pFileL = IntPtr.Zero;
      pFileR = IntPtr.Zero;

      if (_imagesInCurrentFile == 0) {
        int insertIndex = _totalFiles / 2;

        _totalFiles += 2;
        StringBuilder sb = GenerateDivFilename(_directoryName, _baseFilename, (ushort)(_totalFiles / 2), null);
        pFileL = DBAccessInvoke.CreateImageChunk(sb);
        _imgFilePtrList.Insert(insertIndex, pFileL);
        IntPtr[] ptrs = new IntPtr[1];
        DBAccessInvoke.PrepareChunkFiles(1, ptrs);
        _chunkMutexList.Add(ptrs[0]);

        sb = GenerateDivFilename(_directoryName, _baseFilename, (ushort)(_totalFiles / 2), "A");
        pFileR = DBAccessInvoke.CreateImageChunk(sb);
        _imgFilePtrList.Add(pFileR);

        ptrs = new IntPtr[1];
        DBAccessInvoke.PrepareChunkFiles(1, ptrs);
        _chunkMutexList.Add(ptrs[0]);
      } else {
        pFileL = _imgFilePtrList[_totalFiles / 2 - 1];
        pFileR = _imgFilePtrList[_totalFiles - 1];
      }

      // If adding images to an existing file (either previously unloaded or newly created)
      if (pFileL != IntPtr.Zero || pFileR != IntPtr.Zero) {    // One file might not exist as yet, but that's OK
        if (_openFilename == null) {
          _openFilename = _currFilename;
        }
      }
    }
    #endregion GetFilePtr/s

    #region UpdateImage
    /// <summary>
    /// overrideIndex, when given, replaces the image's own index. An image with neither bytes nor
    /// words returns 1 without writing.
    /// </summary>
    public byte UpdateImage(QUAVIREX_Image img, uint? overrideIndex) {
      uint index = overrideIndex.HasValue ? overrideIndex.Value : img.ImageIndex;

      if (img.Bytes != null) {
        return UpdateImage(index, img.Bytes);
      } else if (img.Words != null) {
        return UpdateImage(index, img.Words);
      }
      return 1;
    }

    /// <summary>
    /// Performed only for the purpose of filtering a specific image.
    /// </summary>
    public unsafe byte UpdateImage(uint imgIdx, byte[] imgBytes) {
      // Mono only. The global index maps to a chunk and an offset: index 5000 with 2147 per chunk
      // gives chunk 2 and offset 706. It returns 1 when that chunk is not in the list; the write
      // itself is guarded by that chunk's mutex.
      if (_stereo) {
        throw new Exception("ImageFileAccess.UpdateImage called with _stereo = true");
      }

      ushort fileIndx = (ushort)(imgIdx / _imagesInEachFile);
      if (_imgFilePtrList == null || _imgFilePtrList.Count <= fileIndx) {
        return 1;
      }

      IntPtr pFile = IntPtr.Zero;
      pFile = _imgFilePtrList[fileIndx];

      uint imagesInEachFile = (uint)(_imagesInEachFile);
      uint indexInFile = imgIdx % imagesInEachFile;

      byte retCode;
      fixed (byte* pData = imgBytes) {
        retCode = DBAccessInvoke.UpdateImage(pFile, _chunkMutexList[fileIndx], _chunkMutexTimeout, pData, (uint)imgBytes.Length, indexInFile);
      }
      return retCode;
    }

    /// <summary>
    /// Performed only for the purpose of filtering a specific image.
    /// </summary>
    public unsafe byte UpdateImage(uint imgIdx, ushort[] imgWords) {
      if (_stereo) {
        throw new Exception("ImageFileAccess.UpdateImage called with _stereo = true");
      }

      // The same chunk and offset mapping as the byte overload, returning 1 when the chunk is not
      // present.
      ushort fileIndx = (ushort)(imgIdx / _imagesInEachFile);
      if (_imgFilePtrList == null || _imgFilePtrList.Count <= fileIndx) {
        return 1;
      }

      IntPtr pFile = IntPtr.Zero;
      pFile = _imgFilePtrList[fileIndx];

      uint imagesInEachFile = (uint)(_imagesInEachFile);
      uint indexInFile = imgIdx % imagesInEachFile;

      byte retCode;
      fixed (ushort* pData = imgWords) {
        // Words are passed as raw bytes, so the length is twice the word count.
        retCode = DBAccessInvoke.UpdateImage(pFile, _chunkMutexList[fileIndx], _chunkMutexTimeout, (byte*)pData, (uint)(2 * imgWords.Length), indexInFile);
      }
      return retCode;
    }
    #endregion UpdateImage
  }
}
