/*
 * Holds the application-wide user preferences shared by the controls: data directories, naming
 * keywords, export and raw logos, display units, plot defaults, ROI label fonts and sizes, backup
 * limits and dialog-suppression flags. The constructor fills in every default, creates the
 * missions directory and loads an embedded PNG into both logos. Each logo is kept three ways: PNG
 * bytes, stored width and height, and a decoded Bitmap, which is rebuilt whenever its bytes are
 * set. Update pulls another instance's values into this one field by field. Saving is handed to a
 * delegate injected through SetWritePreferencesDelegate, which is excluded from serialization.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Runtime serialization covers every instance field, including auto-property backing fields
    /// and the Bitmap fields, unless it is marked NonSerialized. Static members such as _filename
    /// and the DEFAULT_ texts are never part of a serialized instance.
    /// </summary>
    [Serializable]
    public class AppSettingsShared : IAppSettings
    {
        /// <summary>
        /// Static and exposed only through the read-only Filename property, so every instance
        /// reports the same name and it is never stored inside a serialized instance.
        /// </summary>
        private static string _filename = "quavirex_shared.cfg";

        /// <summary>
        /// These are public, static and writable, so assigning one changes the text for every user
        /// of the class in the process. They are upper-case and separate from the per-instance
        /// keywords set in the constructor.
        /// </summary>
        public static string DEFAULT_COLLECTION_TEXT = "COLLECTION";
        public static string DEFAULT_ASSET_TEXT = "ASSET";
        public static string DEFAULT_FOLDER_TEXT = "FOLDER";
        public static string DEFAULT_MEASLOC_TEXT = "MEASLOC";

        /// <summary>
        /// A compile-time constant, so assemblies that reference it embed the value 100 when they
        /// are built.
        /// </summary>
        public const int LOGO_HEIGHT = 100;

        #region Backup Parameters
        /// <summary>
        /// Per-item flags for exported plot metadata. The constructor sets none of them, so they
        /// start false until Update or a caller sets them.
        /// </summary>
        public bool ExpPltMeta_RecordingName { get; set; }
        public bool ExpPltMeta_RecordingLocation { get; set; }
        public bool ExpPltMeta_RecordingCollected { get; set; }
        public bool ExpPltMeta_AcquisitionType { get; set; }
        public bool ExpPltMeta_FocalLength { get; set; }
        public bool ExpPltMeta_Distance { get; set; }
        public bool ExpPltMeta_AssetSpeed { get; set; }
        public bool ExpPltMeta_ImageSize { get; set; }
        public bool ExpPltMeta_Framerate { get; set; }
        public bool ExpPltMeta_Gain { get; set; }
        public bool ExpPltMeta_Brightness { get; set; }
        public bool ExpPltMeta_DynamicRange { get; set; }
        public bool ExpPltMeta_Binning { get; set; }
        public bool ExpPltMeta_CameraModel { get; set; }
        public bool ExpPltMeta_SerialNumber { get; set; }
        public bool ExpPltMeta_Amplified { get; set; }
        public bool ExpPltMeta_Stabilized { get; set; }
        public bool ExpPltMeta_AppliedFilters { get; set; }
        public bool ExpPltMeta_Notes { get; set; }
        #endregion

        /// <summary>
        /// Dialog-suppression flags that start false, since they have no initializer and the
        /// constructor leaves them alone.
        /// </summary>
        public bool DontShowRoiInfoDlg { get; set; }
        public bool DontShowLocationInfoDlg { get; set; }
        public bool DontShowRoiArrayInfoDlg { get; set; }
        public bool DontShowSegmentObjectCreateDlg { get; set; }

        /// <summary>
        /// Starts at Point.Empty, which is (0, 0), and keeps that value until ObjectEditorLocation
        /// is assigned.
        /// </summary>
        protected Point _objectEditorLocation = Point.Empty;

        /// <summary>
        /// Property initializers run before the constructor body, so these two start true on every
        /// new instance.
        /// </summary>
        public bool DescriptionVisible { get; set; } = true;
        public bool SizeVisible { get; set; } = true;

        private string _softwareVersion;

        /// <summary>
        /// Set to 0.5 by its initializer rather than in the constructor. Update copies it across.
        /// </summary>
        public double SpecRegionStepPercentage { get; set; } = 0.5;

        // job stuff
        private string _strRecordingDirectory;
        /// <summary>
        /// Like the recording directory above, these paths are built in the constructor under the
        /// user's Documents folder. Of them, only the missions directory is created.
        /// </summary>
        private string _strVideoExportDirectory;
        private string _strOtherFilesDirectory;
        private string _strMissionsDirectory;
        private string _strModalDirectory;
        private string _strReportProjectDirectory;
        /// <summary>
        /// Measured in gigabytes, going by the constructor's default of 5.
        /// </summary>
        private double _diskSpaceWarningLimit;
        /// <summary>
        /// The keyword fields below get title-case defaults in the constructor. They are
        /// independent of the upper-case static DEFAULT_ texts.
        /// </summary>
        private enFreqUnits _freqUnits;
        private string _folderKeyword;
        private string _assetKeyword;
        private string _jobKeyword;
        private string _measLocKeyword;
        private string _modalNodeKeyword;
        /// <summary>
        /// The DontShowQuickStartGuide setter writes this field and Update copies it. The property
        /// getter does not read it.
        /// </summary>
        private bool _dontShowQuickStartGuide;
        private bool _dontShowAudioGuide;

        // export plots
        private byte[] _exportLogoBytes;
        /// <summary>
        /// These hold whatever width and height the caller passes with the bytes. After
        /// construction they are not measured from the decoded image, so they can differ from
        /// _logoBitmap's real size.
        /// </summary>
        private int _logoWidth;
        private int _logoHeight;

        /// <summary>
        /// The decoded form of _exportLogoBytes. UpdateLogoImage replaces it whenever the bytes are
        /// set through SetExportLogo or LogoBytes.
        /// </summary>
        private Bitmap _logoBitmap;

        private bool _dontShowAnnotationInfoDlg;

        private bool _dontShowEula;

        // acquisition
        private enDefaultLineFreq _defLineFreq;

        /// <summary>
        /// Protected, so derived settings classes can read and change it directly without going
        /// through RecordingNamingScheme.
        /// </summary>
        protected enRecordingNamingScheme _recordingNamingScheme;

        /// <summary>
        /// Chooses between the two filename formats in GetDateTimeFilename.
        /// </summary>
        protected bool _showAcqTimeMs;

        /// <summary>
        /// The constructor sets Desktop before anything else.
        /// </summary>
        protected enUIMode _uiMode;

        // grid
        protected string _acq_gridColor;
        /// <summary>
        /// The constructor defaults this to 200, and AcqGridSize exposes it.
        /// </summary>
        protected int _acq_gridSize;

        // results
        private enUnitSystem _unitSystem;
        /// <summary>
        /// Defaults to a fixed placeholder string, and the Extra property exposes it unchanged.
        /// </summary>
        private string _extra;
        /// <summary>
        /// UnitsSpectrum and UnitsWaveform are backed by these displacement fields, despite the
        /// shorter property names.
        /// </summary>
        private enAmplitudeUnits _unitsDispSpectrum;
        private enAmplitudeUnits _unitsAccelSpectrum;
        private enAmplitudeUnits _unitsDispWaveform;
        private enAmplitudeUnits _unitsAccelWaveform;
        private enAmplitudeUnits _unitsTransient;
        private enAmplitudeUnits _unitsTransPath;
        /// <summary>
        /// The result-display flags below default to false in the constructor, except where a value
        /// is set explicitly there.
        /// </summary>
        private bool _autoLocatePeaks;
        private enUnitMode _unitModeDisplacement;
        private enUnitMode _unitModeVelocity;
        private enUnitMode _unitModeAcceleration;
        private bool _harmSpecCursor;
        /// <summary>
        /// Read and written through MaxHarmonicCursors, with a default of 6.
        /// </summary>
        private int _numHarmCursor;
        private bool _autoscale;
        private bool _limitOrbitRevs;
        /// <summary>
        /// A float limit that applies together with _limitOrbitRevs, with a default of 1.
        /// </summary>
        private float _orbitRevsLimit;
        private bool _limitOrbitSpec;
        private bool _limitTransSpec;
        private bool _wfrmTimeRevs;
        private bool _specFreqOrders;
        private bool _specLogAmpl;
        private bool _specDecibelAmpl;
        /// <summary>
        /// The reference level for decibel amplitude display, with a default of 1.
        /// </summary>
        private float _decibelRef;
        private bool _showLegend;
        private bool _syncPlotCursors;

        // net spectrals
        private enMotMapSpecType _defMotMapSpecType;
        private enMotMapSpecType _defPhsMapSpecType;
        private enMotMapSpecType _defFilterSpecType;

        /// <summary>
        /// Defaults to a one-element array holding 0xffffff. CustomColorsMatch treats that value as
        /// an unset slot.
        /// </summary>
        private int[] _customColors;
        /// <summary>
        /// An opaque string that this class only stores and copies. It defaults to empty.
        /// </summary>
        protected string _userLensListsBlob;

        // raw logo
        private byte[] _rawLogoBytes;
        private int _rawLogoWidth;
        private int _rawLogoHeight;
        private Bitmap _rawLogoBitmap;

        /// <summary>
        /// The runtime serializer skips this field, so a deserialized instance has a null delegate
        /// until SetWritePreferencesDelegate is called again. Until then, WritePreferences does
        /// nothing.
        /// </summary>
        [NonSerialized]
        private WritePreferencesDelegate _wpd;

        // app version
        private enApplicationLayoutMode _layoutMode;

        // backup data
        private int _backupSizeLimitGb;
        /// <summary>
        /// Defaults to 7, next to a size limit of 20 GB.
        /// </summary>
        private int _daysBetweenBackups;

        #region ROI Names and Sizes

        /// <summary>
        /// The ROI label font is stored as separate parts (name, size, style flags and unit), and
        /// GetRoiNameFont and SetRoiNameFont convert between those parts and a Font.
        /// </summary>
        protected bool _roiDisplayNames;
        protected enRoiNamingScheme _roiNamingScheme;
        protected string _roiNamePrefix;

        protected enRoiShowDataType _roiDisplayDataType;
        protected string _roiNmFontName;
        protected float _roiNmFontSize;
        protected bool _roiNmFontBold;
        protected bool _roiNmFontItalic;
        protected bool _roiNmFontStrikeout;
        protected bool _roiNmFontUnderline;
        /// <summary>
        /// The unit must be kept with the size, because the same number means a different rendered
        /// size in points and in pixels.
        /// </summary>
        protected GraphicsUnit _roiNmFontUnit;

        /// <summary>
        /// The modal fields mirror the ROI label fields above and are read and written through the
        /// Modal-prefixed members.
        /// </summary>
        protected bool _mdlRoiDisplayNames;
        protected enRoiNamingScheme _mdlRoiNamingScheme;
        protected string _mdlRoiNamePrefix;
        protected string _mdlRoiNmFontName;
        protected float _mdlRoiNmFontSize;
        protected bool _mdlRoiNmFontBold;
        protected bool _mdlRoiNmFontItalic;
        protected bool _mdlRoiNmFontStrikeout;
        protected bool _mdlRoiNmFontUnderline;
        protected GraphicsUnit _mdlRoiNmFontUnit;

        /// <summary>
        /// Fixed ROI sizes, with each defaulting to 50.
        /// </summary>
        protected int _roiFixedWidth;
        protected int _roiFixedHeight;
        protected int _mdlRoiFixedWidth;
        protected int _mdlRoiFixedHeight;
        protected bool _dontShowFixedSizeRoiInfo;
        protected bool _dontShowFixedSizeLocationInfo;
        protected bool _dontShowAlarmEvalQuestion;
        protected bool _autoAlarmEval;

        /// <summary>
        /// Defaults to ArchStatOtsu in the constructor.
        /// </summary>
        protected enObjectFindType _defaultObjectFindType;

        #endregion

        // constructor
        public AppSettingsShared()
        {
            // handles
            _uiMode = enUIMode.Desktop;

            // prj dirs
            _strRecordingDirectory = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Recordings");
            // Environment.ExpandEnvironmentVariables leaves an undefined variable text unchanged,
            // so if %userprofile% is not set these paths keep the literal token.
            _strVideoExportDirectory = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Videos");
            _strOtherFilesDirectory = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Other Files");
            _strMissionsDirectory = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Missions");
            _strModalDirectory = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Modal Projects");
            _strReportProjectDirectory = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Reporting");
            // Only the missions directory is created at construction. The other directories are
            // just path strings and may not exist yet.
            if (!Directory.Exists(_strMissionsDirectory))
            {
                // The catch only rethrows, so a failure to create the directory propagates out of
                // the constructor and no instance is produced.
                try
                {
                    Directory.CreateDirectory(_strMissionsDirectory);
                }
                catch (Exception)
                {
                    // can't recover from here so leave application and let user know there is a problem.
                    throw;
                }
            }
            // 5 GB, matching the comment on this line.
            _diskSpaceWarningLimit = 5; // gb
            _freqUnits = enFreqUnits.RPM;
            // These defaults differ from the static DEFAULT_ texts. For example, the job keyword
            // is "Collection" here but "COLLECTION" there.
            _folderKeyword = "Folder";
            _assetKeyword = "Asset";
            _jobKeyword = "Collection";
            _measLocKeyword = "Measurement Location";
            _modalNodeKeyword = "Modal Container";

            // export plots
            Bitmap bmp = new Bitmap(this.GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.quavirex_logo.png"));
            // The embedded resource must exist under exactly this manifest name for construction
            // to succeed. Each logo gets a new bitmap of the same pixel size, so neither depends
            // on the resource stream.
            _logoBitmap = new Bitmap(bmp.Width, bmp.Height);
            _rawLogoBitmap = new Bitmap(bmp.Width, bmp.Height);
            using (Graphics g = Graphics.FromImage(_logoBitmap))
            {
                // Giving an explicit width and height draws the image at its pixel size, whatever
                // resolution is stored in the source file.
                g.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);
            }
            using (Graphics g = Graphics.FromImage(_rawLogoBitmap))
            {
                g.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);
            }
            // The logo bytes are PNG re-encodings of the drawn copies, so the bytes and the
            // bitmaps start out describing the same image.
            using (MemoryStream ms = new MemoryStream())
            {
                _logoBitmap.Save(ms, ImageFormat.Png);
                _exportLogoBytes = ms.ToArray();
            }
            using (MemoryStream ms = new MemoryStream())
            {
                _rawLogoBitmap.Save(ms, ImageFormat.Png);
                _rawLogoBytes = ms.ToArray();
            }
            // At start both logos share the source image's size. For example, a 300×80 resource
            // gives 300 and 80 for both the export and raw dimensions.
            _logoWidth = bmp.Width;
            _logoHeight = bmp.Height;

            _rawLogoWidth = bmp.Width;
            _rawLogoHeight = bmp.Height;

            // acquisition
            _defLineFreq = enDefaultLineFreq.Sixty;
            _recordingNamingScheme = enRecordingNamingScheme.Date;
            _showAcqTimeMs = false;

            // grid
            _acq_gridColor = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.Red);
            // The grid colour is stored as an HTML colour string from ColorTranslator.ToHtml, not
            // as a Color. GetAcqGridColor converts it back.
            _acq_gridSize = 200;

            // results
            _unitSystem = enUnitSystem.English;

            _extra = "Currently Unused";

            // Unit defaults follow the English unit system chosen just above: micro-inches for
            // displacement, inches per second for the accel spectrum, and g for the accel
            // waveform.
            _unitsDispSpectrum = enAmplitudeUnits.MicroInch;
            _unitsAccelSpectrum = enAmplitudeUnits.InPerSec;
            _unitsDispWaveform = enAmplitudeUnits.MicroInch;
            _unitsAccelWaveform = enAmplitudeUnits.Gs;
            _autoLocatePeaks = false;
            // The three unit modes also come back together, in this order, from UnitModes.
            _unitModeDisplacement = enUnitMode.PeakToPeak;
            _unitModeVelocity = enUnitMode.Rms;
            _unitModeAcceleration = enUnitMode.Peak;
            _harmSpecCursor = false;
            _numHarmCursor = 6;
            _autoscale = false;
            _showLegend = false;
            _syncPlotCursors = false;
            _limitOrbitRevs = false;
            // A 1 is stored even though limiting starts disabled, so switching the limit on
            // without setting a value gives 1.
            _orbitRevsLimit = 1;
            _limitOrbitSpec = false;
            _limitTransSpec = false;
            _wfrmTimeRevs = false;
            _specFreqOrders = false;
            _specLogAmpl = false;
            _specDecibelAmpl = false;
            // The decibel reference starts at 1 while decibel display is off.
            _decibelRef = 1;

            // net spectrals
            _userLensListsBlob = string.Empty;
            // The motion-map and filter defaults are both Total.
            _defMotMapSpecType = enMotMapSpecType.Total;
            _defFilterSpecType = enMotMapSpecType.Total;

            
            // backup data
            _backupSizeLimitGb = 20;
            // The backup defaults are 20 GB and 7 days.
            _daysBetweenBackups = 7;

            // app version layout
            _layoutMode = enApplicationLayoutMode.Standard;

            // A single 0xffffff slot, which CustomColorsMatch treats as equal to a null array on
            // the other side.
            _customColors = new int[] { 0xffffff };

            #region Defaults for ROI Names and Sizes

            // roi names
            _roiDisplayNames = false;
            // By default ROI names are hidden, numbered, use no prefix and show no data type.
            _roiNamingScheme = enRoiNamingScheme.Number;
            _roiNamePrefix = string.Empty;
            _roiDisplayDataType = enRoiShowDataType.None;
            // Font(string, float) measures the size in points, so this stores size 12 with
            // GraphicsUnit.Point and no style flags.
            Font nmFont = new Font("Segoe UI", 12);
            _roiNmFontName = nmFont.Name;
            _roiNmFontSize = nmFont.Size;
            _roiNmFontBold = nmFont.Bold;
            _roiNmFontItalic = nmFont.Italic;
            _roiNmFontStrikeout = nmFont.Strikeout;
            _roiNmFontUnderline = nmFont.Underline;
            _roiNmFontUnit = nmFont.Unit;

            // roi sizes
            _roiFixedWidth = 50;
            // Fixed ROI size defaults to 50 by 50.
            _roiFixedHeight = 50;



            // modal roi names
            _mdlRoiDisplayNames = false;
            _mdlRoiNamingScheme = enRoiNamingScheme.Number;
            _mdlRoiNamePrefix = string.Empty;
            // The modal label font gets its own defaults, identical to the ROI font above, so the
            // two can diverge later.
            Font mdlRoiNmFont = new Font("Segoe UI", 12);
            _mdlRoiNmFontName = mdlRoiNmFont.Name;
            _mdlRoiNmFontSize = mdlRoiNmFont.Size;
            _mdlRoiNmFontBold = mdlRoiNmFont.Bold;
            _mdlRoiNmFontItalic = mdlRoiNmFont.Italic;
            _mdlRoiNmFontStrikeout = mdlRoiNmFont.Strikeout;
            _mdlRoiNmFontUnderline = mdlRoiNmFont.Underline;
            _mdlRoiNmFontUnit = mdlRoiNmFont.Unit;

            // modal roi sizes
            _mdlRoiFixedWidth = 50;
            // Modal ROI fixed size also defaults to 50 by 50.
            _mdlRoiFixedHeight = 50;

            #endregion

            // alarm evaluation
            _defaultObjectFindType = enObjectFindType.ArchStatOtsu;
        }

        // properties
        public string SoftwareVersion
        {
            // The constructor never assigns this, so it stays null until a caller or Update sets
            // it.
            get { return _softwareVersion; }
            set { _softwareVersion = value; }
        }

        public string RecordingDirectory
        {
            get { return _strRecordingDirectory; }
            set { _strRecordingDirectory = value; }
        }

        public string ModalDirectory
        {
            get { return _strModalDirectory; }
            set { _strModalDirectory = value; }
        }

        public string VideoDirectory
        {
            get { return _strVideoExportDirectory; }
            set { _strVideoExportDirectory = value; }
        }

        public string OtherFilesDirectory
        {
            get { return _strOtherFilesDirectory; }
            set { _strOtherFilesDirectory = value; }
        }

        public string MissionsDirectory
        {
            get { return _strMissionsDirectory; }
            set { _strMissionsDirectory = value; }
        }

        public string ReportProjectDirectory
        {
            get { return _strReportProjectDirectory; }
            set { _strReportProjectDirectory = value; }
        }

        /// <summary>
        /// The value is in gigabytes, per the constructor default.
        /// </summary>
        public double DiskSpaceWarningLimit
        {
            get { return _diskSpaceWarningLimit; }
            set { _diskSpaceWarningLimit = value; }
        }

        public enFreqUnits FrequencyUnits
        {
            get { return _freqUnits; }
            set { _freqUnits = value; }
        }

        /// <summary>
        /// Read-only, so the settings file name cannot be changed through this class.
        /// </summary>
        public static string Filename
        {
            get { return _filename; }
        }

        // job settings
        public string FolderKeyword
        {
            get { return _folderKeyword; }
            set { _folderKeyword = value; }
        }
        public string AssetKeyword
        {
            get { return _assetKeyword; }
            set { _assetKeyword = value; }
        }
        public string JobKeyword
        {
            get { return _jobKeyword; }
            set { _jobKeyword = value; }
        }
        public string MeasLocKeyword
        {
            get { return _measLocKeyword; }
            set { _measLocKeyword = value; }
        }
        public string ModalNodeKeyword 
        {
            get { return _modalNodeKeyword; }
            set { _modalNodeKeyword = value; }
        }

        // misc
        public bool DontShowQuickStartGuide
        {
            get { return true; }
            set { _dontShowQuickStartGuide = value; }
        }

        public bool DontShowAudioGuide
        {
            get { return _dontShowAudioGuide; }
            set { _dontShowAudioGuide = value; }
        }

        // plot CSV exports: write the recording and distance lines
        private bool _exportPlotMetadata = true;
        /// <summary>
        /// Defaults to true through its field initializer, and Update copies it.
        /// </summary>
        public bool ExportPlotMetadata
        {
            get { return _exportPlotMetadata; }
            set { _exportPlotMetadata = value; }
        }

        // exported plots
        public void SetExportLogo(byte[] logoBytes, int width, int height)
        {
            // The width and height are stored exactly as passed. They are not checked against the
            // image in the bytes.
            _exportLogoBytes = logoBytes;
            _logoWidth = width;
            _logoHeight = height;

            // The bitmap must be rebuilt right after the bytes change so LogoBmp stays in step
            // with LogoBytes.
            UpdateLogoImage();
        }

        private void UpdateLogoImage()
        {
            // A null byte array makes the MemoryStream constructor throw ArgumentNullException,
            // and bytes that are not an image make the Bitmap constructor throw. In either case
            // _logoBitmap keeps its previous value.
            using (MemoryStream ms = new MemoryStream(_exportLogoBytes))
            using (Bitmap decoded = new Bitmap(ms))
            {
                // Copying into a new Bitmap gives an image that does not need the stream, which is
                // disposed when the using block ends.
                _logoBitmap = new Bitmap(decoded);
            }
        }

        /// <summary>
        /// Returns the same array the class holds, not a copy, so changing its contents changes the
        /// stored logo bytes without refreshing _logoBitmap.
        /// </summary>
        public byte[] GetExportLogo(out int logoWidth, out int logoHeight)
        {
            logoWidth = _logoWidth;
            logoHeight = _logoHeight;
            return _exportLogoBytes;
        }

        /// <summary>
        /// Setting LogoWidth or LogoHeight changes only the stored number. The bytes and bitmap are
        /// left as they are.
        /// </summary>
        public int LogoWidth
        {
            get { return _logoWidth; }
            set { _logoWidth = value; }
        }

        public int LogoHeight
        {
            get { return _logoHeight; }
            set { _logoHeight = value; }
        }

        public byte[] LogoBytes
        {
            get { return _exportLogoBytes; }
            // The setter re-decodes the bitmap but leaves LogoWidth and LogoHeight unchanged.
            set { _exportLogoBytes = value; UpdateLogoImage(); }
        }

        public Bitmap LogoBmp
        {
            // Hands out the held Bitmap instance itself, so a caller that disposes it leaves this
            // object with a disposed image.
            get { return _logoBitmap; }
        }

        /// <summary>
        /// Works the same way as SetExportLogo, but for the raw logo fields, which are independent
        /// of the export logo.
        /// </summary>
        public void SetRawLogo(byte[] bytes, int width, int height)
        {
            _rawLogoBytes = bytes;
            _rawLogoWidth = width;
            _rawLogoHeight = height;

            UpdateRawLogoImage();
        }

        private void UpdateRawLogoImage()
        {
            // Fails on null or non-image bytes just as UpdateLogoImage does, and the copy likewise
            // removes the dependence on the disposed stream.
            using (MemoryStream ms = new MemoryStream(_rawLogoBytes))
            using (Bitmap decoded = new Bitmap(ms))
            {
                _rawLogoBitmap = new Bitmap(decoded);
            }
        }

        /// <summary>
        /// Like GetExportLogo, this returns the held array rather than a copy.
        /// </summary>
        public byte[] GetRawLogo(out int width, out int height)
        {
            width = _rawLogoWidth;
            height = _rawLogoHeight;
            return _rawLogoBytes;
        }

        public int RawLogoWidth
        {
            get { return _rawLogoWidth; }
            set { _rawLogoWidth = value; }
        }

        public int RawLogoHeight
        {
            get { return _rawLogoHeight; }
            set { _rawLogoHeight = value; }
        }

        public byte[] RawLogoBytes
        {
            get { return _rawLogoBytes; }
            // Re-decodes the raw bitmap, while the raw dimensions keep their previous values.
            set { _rawLogoBytes = value; UpdateRawLogoImage(); }
        }

        public Bitmap RawLogoBmp
        {
            // Returns the shared instance, as LogoBmp does.
            get { return _rawLogoBitmap; }
        }

        public bool DontShowAnnotationInfoDlg
        {
            get { return _dontShowAnnotationInfoDlg; }
            set { _dontShowAnnotationInfoDlg = value; }
        }

        public bool DontShowFixedSizeRoiInfo
        {
            get { return _dontShowFixedSizeRoiInfo; }
            set { _dontShowFixedSizeRoiInfo = value; }
        }
        public bool DontShowFixedSizeLocationInfo
        {
            get { return _dontShowFixedSizeLocationInfo; }
            set { _dontShowFixedSizeLocationInfo = value; }
        }

        public bool DontShowEula
        {
            get { return _dontShowEula; }
            set { _dontShowEula = value; }
        }

        public bool DontShowAlarmEvalQuestion
        {
            get { return _dontShowAlarmEvalQuestion; }
            set { _dontShowAlarmEvalQuestion = value; }
        }
        public bool AutoAlarmEval
        {
            get { return _autoAlarmEval; }
            set { _autoAlarmEval = value; }
        }

        public enObjectFindType DefaultObjectFindType
        {
            get { return _defaultObjectFindType; }
            set { _defaultObjectFindType = value; }
        }

        /// <summary>
        /// The value is a Point struct, so the getter returns a copy and changing that copy's X or
        /// Y does not affect the stored value.
        /// </summary>
        public Point ObjectEditorLocation
        {
            get { return _objectEditorLocation; }
            set { _objectEditorLocation = value; }
        }

        #region Acquisition Properties

        public enDefaultLineFreq DefaultLineFrequency
        {
            get { return _defLineFreq; }
            set { _defLineFreq = value; }
        }

        public enRecordingNamingScheme RecordingNamingScheme
        {
            get { return _recordingNamingScheme; }
            set { _recordingNamingScheme = value; }
        }

        public bool ShowAcquisitionTimeMilliseconds
        {
            get { return _showAcqTimeMs; }
            set { _showAcqTimeMs = value; }
        }

        /// <summary>
        /// Builds a filename-safe timestamp with underscores between date parts and 24-hour HHmmss
        /// time. With milliseconds on, a literal dot and three digits follow, so a time of
        /// 14:05:09.123 ends in 140509 or 140509.123.
        /// </summary>
        public string GetDateTimeFilename(DateTime when)
        {
            if (!_showAcqTimeMs)
            {
                return when.ToString("yyyy_MM_dd_HHmmss");
            }
            else
            {
                return when.ToString("yyyy_MM_dd_HHmmss.fff");
            }
        }

        public string AcqGridColor
        {
            get { return _acq_gridColor; }
            set { _acq_gridColor = value; }
        }

        public int AcqGridSize
        {
            get { return _acq_gridSize; }
            set { _acq_gridSize = value; }
        }

        /// <summary>
        /// Converting to HTML form drops the alpha channel, so a semi-transparent colour comes back
        /// opaque from GetAcqGridColor.
        /// </summary>
        public void SetAcqGridColor(Color clr)
        {
            _acq_gridColor = System.Drawing.ColorTranslator.ToHtml(clr);
        }
        public Color GetAcqGridColor()
        {
            // Parses the stored string on every call, so an AcqGridColor value set directly as a
            // string must be in a form FromHtml accepts.
            return System.Drawing.ColorTranslator.FromHtml(_acq_gridColor);
        }
        
        #endregion

        #region IbitDisplayUnitSettings Members

        public enUnitSystem UnitSystem
        {
            get { return _unitSystem; }
            set { _unitSystem = value; }
        }

        public string Extra
        {
            get { return _extra; }
            set { _extra = value; }
        }

        /// <summary>
        /// Backed by the displacement spectrum field.
        /// </summary>
        public enAmplitudeUnits UnitsSpectrum
        {
            get { return _unitsDispSpectrum; }
            set { _unitsDispSpectrum = value; }
        }

        public enAmplitudeUnits UnitsAccelSpectrum
        {
            get { return _unitsAccelSpectrum; }
            set { _unitsAccelSpectrum = value; }
        }

        /// <summary>
        /// Backed by the displacement waveform field.
        /// </summary>
        public enAmplitudeUnits UnitsWaveform
        {
            get { return _unitsDispWaveform; }
            set { _unitsDispWaveform = value; }
        }

        public enAmplitudeUnits UnitsAccelWaveform
        {
            get { return _unitsAccelWaveform; }
            set { _unitsAccelWaveform = value; }
        }

        public enAmplitudeUnits UnitsTransient
        {
            get { return _unitsTransient; }
            set { _unitsTransient = value; }
        }

        public enAmplitudeUnits UnitsTransPath
        {
            get { return _unitsTransPath; }
            set { _unitsTransPath = value; }
        }
        
        public bool AutoLocatePeaks
        {
            get { return _autoLocatePeaks; }
            set { _autoLocatePeaks = value; }
        }

        public enUnitMode UnitModeDisplacement
        {
            get { return _unitModeDisplacement; }
            set { _unitModeDisplacement = value; }
        }

        public enUnitMode UnitModeVelocity
        {
            get { return _unitModeVelocity; }
            set { _unitModeVelocity = value; }
        }

        public enUnitMode UnitModeAcceleration
        {
            get { return _unitModeAcceleration; }
            set { _unitModeAcceleration = value; }
        }

        public enUnitMode[] UnitModes
        {
            // Each call allocates a new array in displacement, velocity, acceleration order, so
            // changing it does not affect the stored modes.
            get { return new enUnitMode[] { _unitModeDisplacement, _unitModeVelocity, _unitModeAcceleration }; }
        }

        public bool HarmonicSpectrumCursor
        {
            get { return _harmSpecCursor; }
            set { _harmSpecCursor = value; }
        }

        /// <summary>
        /// Defaults to 6 in the constructor.
        /// </summary>
        public int MaxHarmonicCursors
        {
            get { return _numHarmCursor; }
            set { _numHarmCursor = value; }
        }

        public bool Autoscale
        {
            get { return _autoscale; }
            set { _autoscale = value; }
        }

        public bool ShowLegend
        {
            get { return _showLegend; }
            set { _showLegend = value; }
        }

        public bool SyncPlotCursors
        {
            get { return _syncPlotCursors; }
            set { _syncPlotCursors = value; }
        }

        public bool LimitOrbitRevolutions
        {
            get { return _limitOrbitRevs; }
            set { _limitOrbitRevs = value; }
        }

        public float OrbitRevolutionsLimit
        {
            get { return _orbitRevsLimit; }
            set { _orbitRevsLimit = value; }
        }

        public bool LimitOrbitToSpec
        {
            get { return _limitOrbitSpec; }
            set { _limitOrbitSpec = value; }
        }

        public bool LimitTransToSpec
        {
            get { return _limitTransSpec; }
            set { _limitTransSpec = value; }
        }
        public bool DefaultWfrmTimeInRevs
        {
            get { return _wfrmTimeRevs; }
            set { _wfrmTimeRevs = value; }
        }

        public bool DefaultSpecFreqInOrders
        {
            get { return _specFreqOrders; }
            set { _specFreqOrders = value; }
        }

        public bool DefaultSpecLogAmpl
        {
            get { return _specLogAmpl; }
            set { _specLogAmpl = value; }
        }
        public bool DefaultSpecDecibelAmpl
        {
            get { return _specDecibelAmpl; }
            set { _specDecibelAmpl = value; }
        }
        /// <summary>
        /// Used as the reference level for decibel amplitudes and defaults to 1.
        /// </summary>
        public float DefaultDecibelVRef
        {
            get { return _decibelRef; }
            set { _decibelRef = value; }
        }


        #endregion

        #region IMultiColorable Members

        public int[] CustomColors
        {
            // Returns and stores the array reference itself, so the caller and this object share
            // one array.
            get { return _customColors; }
            set { _customColors = value; }
        }

        /// <summary>
        /// Compares the given array with the stored custom colours, treating a non-empty array
        /// whose slots are all 0xffffff as equal to null. For example, stored null and cols
        /// {0xffffff, 0xffffff} gives true. Stored null and an empty cols array skips that check
        /// and returns false. Stored {0xffffff} and cols {0xffffff} passes the element loop and
        /// gives true.
        /// </summary>
        public bool CustomColorsMatch(int[] cols)
        {
            if(_customColors == null && cols == null)
            {
                return true; // both null
            }
            bool bHasNon0 = false;
            // The all-0xffffff shortcut applies only when the stored array is null. A stored array
            // is always compared element by element below.
            if (cols != null && cols.Length > 0)
            {
                for (int i = 0; i < cols.Length; i++)
                {
                    if (cols[i] != 0xffffff)
                    {
                        bHasNon0 = true;
                        break;
                    }
                }
                // When no slot was found that differs from 0xffffff and the stored side is null,
                // both sides count as empty.
                if (!bHasNon0 && _customColors == null)
                {
                    return true; // both are essentially null
                }
            }
            // one is null and the other is not
            if (_customColors == null && cols != null || _customColors != null && cols == null)
            {
                // Reached when exactly one side is null, for example a stored array with a null
                // cols argument. This check also keeps the Length reads below from seeing null.
                return false;
            }
            // different lengths
            if (_customColors.Length != cols.Length)
            {
                // Arrays of different lengths never match, even when the extra slots are all
                // 0xffffff.
                return false;
            }
            // different color values
            for (int i = 0; i < _customColors.Length; i++)
            {
                // The first differing slot decides the result. For example, {0xffffff, 5} against
                // {0xffffff, 6} fails at index 1.
                if (_customColors[i] != cols[i])
                {
                    return false;
                }
            }
            // passed inspection
            return true;
        }
        #endregion

        public string UserLensListsBlob
        {
            get { return _userLensListsBlob; }
            set { _userLensListsBlob = value; }
        }

        #region Net Motion-Map Defaults

        public enMotMapSpecType DefaultMotMapSpecType
        {
            get { return _defMotMapSpecType; }
            set { _defMotMapSpecType = value; }
        }

        public enMotMapSpecType DefaultFilterSpecType
        {
            get { return _defFilterSpecType; }
            set { _defFilterSpecType = value; }
        }

        public enMotMapSpecType DefaultPhaseMapSpecType
        {
            get { return _defPhsMapSpecType; }
            set { _defPhsMapSpecType = value; }
        }

        #endregion

        /// <summary>
        /// Passing null removes the delegate, which makes WritePreferences do nothing.
        /// </summary>
        public void SetWritePreferencesDelegate(WritePreferencesDelegate wpd)
        {
            _wpd = wpd;
        }

        // backup data
        public int BackupSizeLimitGB
        {
            get { return _backupSizeLimitGb; }
            set { _backupSizeLimitGb = value; }
        }

        public int DaysBetweenBackups
        {
            get { return _daysBetweenBackups; }
            set { _daysBetweenBackups = value; }
        }

        public enApplicationLayoutMode LayoutMode
        {
            get { return _layoutMode; }
            set { _layoutMode = value; }
        }

        /// <summary>
        /// Set to Desktop in the constructor and copied by Update.
        /// </summary>
        public enUIMode UIMode
        {
            get { return _uiMode; }
            set { _uiMode = value; }
        }

        #region ROI Names and Sizes

        public bool ShowRoiNames
        {
            get { return _roiDisplayNames; }
            set { _roiDisplayNames = value; }
        }

        public enRoiShowDataType ShowRoiDataType
        {
            get { return _roiDisplayDataType; }
            set { _roiDisplayDataType = value; }
        }

        public enRoiNamingScheme RoiNamingScheme
        {
            get { return _roiNamingScheme; }
            set { _roiNamingScheme = value; }
        }

        public string RoiNamePrefix
        {
            get { return _roiNamePrefix; }
            set { _roiNamePrefix = value; }
        }

        /// <summary>
        /// Rebuilds the font from its stored parts by OR-ing one style flag per true field. For
        /// example, bold and underline give FontStyle.Bold | FontStyle.Underline. Each call
        /// allocates a new Font that the caller owns.
        /// </summary>
        public Font GetRoiNameFont()
        {
            FontStyle style = FontStyle.Regular;
            if (_roiNmFontBold) style |= FontStyle.Bold;
            if (_roiNmFontItalic) style |= FontStyle.Italic;
            if (_roiNmFontStrikeout) style |= FontStyle.Strikeout;
            if (_roiNmFontUnderline) style |= FontStyle.Underline;
            return new Font(_roiNmFontName, _roiNmFontSize, style, _roiNmFontUnit);
        }

        /// <summary>
        /// Stores only the font's parts and no reference to the Font, so the caller may dispose it
        /// afterwards. A null argument throws NullReferenceException on the first line.
        /// </summary>
        public void SetRoiNameFont(Font font)
        {
            _roiNmFontName = font.Name;
            _roiNmFontSize = font.Size;
            _roiNmFontBold = font.Bold;
            _roiNmFontItalic = font.Italic;
            _roiNmFontStrikeout = font.Strikeout;
            _roiNmFontUnderline = font.Underline;
            _roiNmFontUnit = font.Unit;
        }

        public int RoiFixedWidth
        {
            get { return _roiFixedWidth; }
            set { _roiFixedWidth = value; }
        }

        public int RoiFixedHeight
        {
            get { return _roiFixedHeight; }
            set { _roiFixedHeight = value; }
        }

        // modal versions
        public bool ShowModalRoiNames
        {
            get { return _mdlRoiDisplayNames; }
            set { _mdlRoiDisplayNames = value; }
        }

        public enRoiNamingScheme ModalRoiNamingScheme
        {
            get { return _mdlRoiNamingScheme; }
            set { _mdlRoiNamingScheme = value; }
        }

        public string ModalRoiNamePrefix
        {
            get { return _mdlRoiNamePrefix; }
            set { _mdlRoiNamePrefix = value; }
        }

        /// <summary>
        /// Works like GetRoiNameFont but reads the modal font fields, and likewise returns a new
        /// Font on each call.
        /// </summary>
        public Font GetModalRoiNameFont()
        {
            FontStyle style = FontStyle.Regular;
            if (_mdlRoiNmFontBold) style |= FontStyle.Bold;
            if (_mdlRoiNmFontItalic) style |= FontStyle.Italic;
            if (_mdlRoiNmFontStrikeout) style |= FontStyle.Strikeout;
            if (_mdlRoiNmFontUnderline) style |= FontStyle.Underline;
            return new Font(_mdlRoiNmFontName, _mdlRoiNmFontSize, style, _mdlRoiNmFontUnit);
        }

        /// <summary>
        /// Stores the parts of the given font into the modal fields and keeps no reference to it.
        /// </summary>
        public void SetModalRoiNameFont(Font font)
        {
            _mdlRoiNmFontName = font.Name;
            _mdlRoiNmFontSize = font.Size;
            _mdlRoiNmFontBold = font.Bold;
            _mdlRoiNmFontItalic = font.Italic;
            _mdlRoiNmFontStrikeout = font.Strikeout;
            _mdlRoiNmFontUnderline = font.Underline;
            _mdlRoiNmFontUnit = font.Unit;
        }

        public int ModalRoiFixedWidth
        {
            get { return _mdlRoiFixedWidth; }
            set { _mdlRoiFixedWidth = value; }
        }

        public int ModalRoiFixedHeight
        {
            get { return _mdlRoiFixedHeight; }
            set { _mdlRoiFixedHeight = value; }
        }

        #endregion

        #region Backup Properties
        /// <summary>
        /// Visibility flags that start false, and Update copies each one.
        /// </summary>
        public bool DateCollectedVisible { get; set; }
        public bool RecordingTypeVisible { get; set; }
        public bool FocalLengthVisible { get; set; }
        public bool DistanceVisible { get; set; }
        public bool AmplifiedVisible { get; set; }
        public bool AssetSpeedVisible { get; set; }
        public bool ImageSizeVisible { get; set; }
        public bool FramerateVisible { get; set; }
        public bool GainVisible { get; set; }
        public bool BrightnessVisible { get; set; }
        public bool BinningVisible { get; set; }
        public bool CameraModelVisible { get; set; }
        public bool SerialNumberVisible { get; set; }
        public bool StabilizedVisible { get; set; }
        public bool FiltersAppliedVisible { get; set; }
        #endregion

        /// <summary>
        /// These three auto-properties default to true through their initializers.
        /// </summary>
        public bool ContentPaneShowROIs { get; set; } = true;
        public bool ContentPaneShowAnnotations { get; set; } = true;

        public bool RoiFinding { get; set; } = true;
        /// <summary>
        /// Copies values from newPrefs into this instance one member at a time, and any member it
        /// does not assign keeps this instance's current value. Arrays and bitmaps are copied by
        /// reference, so afterwards both instances share the same objects. A null newPrefs throws
        /// on the first assignment.
        /// </summary>
        public void Update(AppSettingsShared newPrefs)
        {

            this._softwareVersion = newPrefs._softwareVersion;
            this._strRecordingDirectory = newPrefs._strRecordingDirectory;
            this._strVideoExportDirectory = newPrefs._strVideoExportDirectory;
            this._strOtherFilesDirectory = newPrefs._strOtherFilesDirectory;
            this._strMissionsDirectory = newPrefs._strMissionsDirectory;
            this._diskSpaceWarningLimit = newPrefs._diskSpaceWarningLimit;
            this._freqUnits = newPrefs._freqUnits;
            this._folderKeyword = newPrefs._folderKeyword;
            this._assetKeyword = newPrefs._assetKeyword;
            this._jobKeyword = newPrefs._jobKeyword;
            
            this._dontShowQuickStartGuide = newPrefs._dontShowQuickStartGuide;
            this._dontShowAudioGuide = newPrefs._dontShowAudioGuide;
            this._exportPlotMetadata = newPrefs._exportPlotMetadata;
            
            // The export logo bytes, size and bitmap are all taken from newPrefs, so they stay
            // consistent with each other without re-decoding.
            this._exportLogoBytes = newPrefs._exportLogoBytes;
            this._logoWidth = newPrefs._logoWidth;
            this._logoHeight = newPrefs._logoHeight;
            
            this._logoBitmap = newPrefs._logoBitmap;
            
            this._dontShowAnnotationInfoDlg = newPrefs._dontShowAnnotationInfoDlg;
            
            this._dontShowEula = newPrefs._dontShowEula;
            
            this._defLineFreq = newPrefs._defLineFreq;

            this._unitSystem = newPrefs._unitSystem;
            this._recordingNamingScheme = newPrefs._recordingNamingScheme;
            this._acq_gridColor = newPrefs._acq_gridColor;
            this._acq_gridSize = newPrefs._acq_gridSize;
            this._unitsDispSpectrum = newPrefs._unitsDispSpectrum;
            this._unitsAccelSpectrum = newPrefs._unitsAccelSpectrum;
            this._unitsDispWaveform = newPrefs._unitsDispWaveform;
            this._unitsAccelWaveform = newPrefs._unitsAccelWaveform;
            this._autoLocatePeaks = newPrefs._autoLocatePeaks;
            this._unitModeDisplacement = newPrefs._unitModeDisplacement;
            this._unitModeVelocity = newPrefs._unitModeVelocity;
            this._unitModeAcceleration = newPrefs._unitModeAcceleration;
            this._harmSpecCursor = newPrefs._harmSpecCursor;
            this._numHarmCursor = newPrefs._numHarmCursor;
            this._autoscale = newPrefs._autoscale;
            this._limitOrbitRevs = newPrefs._limitOrbitRevs;
            this._orbitRevsLimit = newPrefs._orbitRevsLimit;
            this._limitOrbitSpec = newPrefs._limitOrbitSpec;
            this._limitTransSpec = newPrefs._limitTransSpec;
            this._wfrmTimeRevs = newPrefs._wfrmTimeRevs;
            this._specFreqOrders = newPrefs._specFreqOrders;
            this._specLogAmpl = newPrefs._specLogAmpl;
            this._specDecibelAmpl = newPrefs._specDecibelAmpl;
            this._decibelRef = newPrefs._decibelRef;
            this._showLegend = newPrefs._showLegend;
            this._syncPlotCursors = newPrefs._syncPlotCursors;
            // Reads through the CustomColors property, which also hands back the same array, so
            // both instances share one colour array from here on.
            this._customColors = newPrefs.CustomColors;

            // net spectrals
            this._userLensListsBlob = newPrefs.UserLensListsBlob;
            

            // backup data
            this._backupSizeLimitGb = newPrefs.BackupSizeLimitGB;
            this._daysBetweenBackups = newPrefs.DaysBetweenBackups;

            // app setting
            this._layoutMode = newPrefs.LayoutMode;
            this._uiMode = newPrefs.UIMode;

            // raw logo stuff
            _rawLogoBytes = newPrefs._rawLogoBytes;
            _rawLogoWidth = newPrefs._rawLogoWidth;
            _rawLogoHeight = newPrefs._rawLogoHeight;
            _rawLogoBitmap = newPrefs._rawLogoBitmap;

            _roiFixedWidth = newPrefs.RoiFixedWidth;
            _roiFixedHeight = newPrefs.RoiFixedHeight;
            _dontShowFixedSizeRoiInfo = newPrefs.DontShowFixedSizeRoiInfo;

            // Copies every ExpPltMeta_ flag, the same flags that start false in a new instance.
            this.ExpPltMeta_RecordingName = newPrefs.ExpPltMeta_RecordingName;
            this.ExpPltMeta_RecordingLocation = newPrefs.ExpPltMeta_RecordingLocation;
            this.ExpPltMeta_RecordingCollected = newPrefs.ExpPltMeta_RecordingCollected;
            this.ExpPltMeta_AcquisitionType = newPrefs.ExpPltMeta_AcquisitionType;
            this.ExpPltMeta_FocalLength = newPrefs.ExpPltMeta_FocalLength;
            this.ExpPltMeta_Distance = newPrefs.ExpPltMeta_Distance;
            this.ExpPltMeta_AssetSpeed = newPrefs.ExpPltMeta_AssetSpeed;
            this.ExpPltMeta_ImageSize = newPrefs.ExpPltMeta_ImageSize;
            this.ExpPltMeta_Framerate = newPrefs.ExpPltMeta_Framerate;
            this.ExpPltMeta_Gain = newPrefs.ExpPltMeta_Gain;
            this.ExpPltMeta_Brightness = newPrefs.ExpPltMeta_Brightness;
            this.ExpPltMeta_DynamicRange = newPrefs.ExpPltMeta_DynamicRange;
            this.ExpPltMeta_Binning = newPrefs.ExpPltMeta_Binning;
            this.ExpPltMeta_CameraModel = newPrefs.ExpPltMeta_CameraModel;
            this.ExpPltMeta_SerialNumber = newPrefs.ExpPltMeta_SerialNumber;
            this.ExpPltMeta_Amplified = newPrefs.ExpPltMeta_Amplified;
            this.ExpPltMeta_Stabilized = newPrefs.ExpPltMeta_Stabilized;
            this.ExpPltMeta_AppliedFilters = newPrefs.ExpPltMeta_AppliedFilters;
            this.ExpPltMeta_Notes = newPrefs.ExpPltMeta_Notes;
            this._measLocKeyword = newPrefs.MeasLocKeyword;
            this.DescriptionVisible = newPrefs.DescriptionVisible;
            this.SizeVisible = newPrefs.SizeVisible;
            this.DateCollectedVisible = newPrefs.DateCollectedVisible;
            this.RecordingTypeVisible = newPrefs.RecordingTypeVisible;
            this.FocalLengthVisible = newPrefs.FocalLengthVisible;
            this.DistanceVisible = newPrefs.DistanceVisible;
            this.AmplifiedVisible = newPrefs.AmplifiedVisible;
            this.AssetSpeedVisible = newPrefs.AssetSpeedVisible;
            this.ImageSizeVisible = newPrefs.ImageSizeVisible;
            this.FramerateVisible = newPrefs.FramerateVisible;
            this.GainVisible = newPrefs.GainVisible;
            this.BrightnessVisible = newPrefs.BrightnessVisible;
            this.BinningVisible = newPrefs.BinningVisible;
            this.CameraModelVisible = newPrefs.CameraModelVisible;
            this.SerialNumberVisible = newPrefs.SerialNumberVisible;
            this.StabilizedVisible = newPrefs.StabilizedVisible;
            this.FiltersAppliedVisible = newPrefs.FiltersAppliedVisible;

            this.SpecRegionStepPercentage = newPrefs.SpecRegionStepPercentage;

            this.ContentPaneShowROIs = newPrefs.ContentPaneShowROIs;
            this.ContentPaneShowAnnotations = newPrefs.ContentPaneShowAnnotations;

            this.RoiFinding = newPrefs.RoiFinding;

            // roi names and desc
            this.ShowRoiNames = newPrefs.ShowRoiNames;

            // Fields and properties are mixed in this method, but for these members each pair
            // reads and writes the same storage, so the result is the same either way.
            this._dontShowAlarmEvalQuestion = newPrefs._dontShowAlarmEvalQuestion;
            this._autoAlarmEval = newPrefs._autoAlarmEval;

            this._defaultObjectFindType = newPrefs._defaultObjectFindType;

            return;
        }
        
        /// <summary>
        /// The class has no file input or output of its own. Saving happens only through the
        /// injected delegate, and without one this call does nothing.
        /// </summary>
        public void WritePreferences()
        {
            if(_wpd != null)
            {
                _wpd();
            }
        }


    }
}
