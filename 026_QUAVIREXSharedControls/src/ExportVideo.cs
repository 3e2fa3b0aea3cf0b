/*
 * Turns a range of recording frames into an MP4 or GIF file through four BackgroundWorker stages:
 * one reads raw frames, one amplifies them, one composes each into a full output frame buffer
 * holding video panels, plots and banner bitmaps, and one hands the buffers to the encoder and
 * reports progress. The stages pass work through three FIFO queues, each locked on itself for
 * enqueue and dequeue. Producers sleep while a queue holds more than MAX_QUEUE_SIZE items. The
 * expected call order is InitExport, then BuildAuxBitmaps, optionally FindActiveROIs, then
 * PerformExport. PerformExport lays out the frame, opens the encoder, starts the workers and shows
 * the dialog modally. The layout rectangles computed once by LayoutExportFrame are shared state
 * that every frame render reads on the worker threads.
 */
using System;
using System.Windows.Forms;
using ImageAccess;
using LorraRex;
using Hierarchy;
using QUAVIREX.Common;
using QUAVIREX.Calculations;
using System.Drawing.Imaging;
using System.Threading;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraPdfViewer;
using QUAVIREX.Shared.Controls.Properties;
using System.IO;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Dialog that manages exporting the currently loaded recording as a motion amplified mp4 video.
    /// </summary>
    public class ExportVideo : System.Windows.Forms.Form
    {
        #region local vars

        #region external objects

        /// <summary>
        /// Passed on to the bitmap annotator and the GIF exporter at construction.
        /// </summary>
        private QUAVIREX_log _logger;

        /// <summary>
        /// The pipeline order is read, amplify, reformat, export. Only the export worker is wired
        /// for progress and completion, so that stage alone decides when the dialog ends and with
        /// what result.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _readThread;
        private System.ComponentModel.BackgroundWorker _amplifyThread;
        private System.ComponentModel.BackgroundWorker _reformatThread;
        private System.ComponentModel.BackgroundWorker _exportThread;

        /// <summary>
        /// Source of raw frames for ReadFrames and ReadAndAmplifyFrame; set by InitExport.
        /// </summary>
        private ImageFileAccess _imageFileAccess;
        private Recording _currentRecording;
        /// <summary>
        /// Supplies frame count, dimensions, Bayer/stereo flags, thresholds and grid settings used
        /// throughout reading, amplifying and composing.
        /// </summary>
        private RecordingProperties _recProps;
        private ProcessRefFrame _prf;
        /// <summary>
        /// Fixed reference frame used inside the amplification range when transient amplification
        /// is off; when null, each frame becomes its own reference.
        /// </summary>
        private ushort[] _ampRefFrame;
        private uint _ampStartFrame;    // absolute
        private uint _ampEndFrame;      // absolute
        /// <summary>
        /// Greater than zero means AmplifyActive; the value is also printed in the info banner
        /// text.
        /// </summary>
        private double _ampFactor;
        private int _brightnessLevel;
        /// <summary>
        /// Output of the read stage; enqueue and dequeue lock the queue itself, while the Count
        /// checks used for waiting are made without the lock.
        /// </summary>
        private Queue<ReadContainer> _readQueue;
        /// <summary>
        /// Output of the amplify stage, consumed by ReformatFrames.
        /// </summary>
        private Queue<AmplifiedContainer> _amplifiedQueue;
        /// <summary>
        /// Composed output frames, each _outputWidth * _outputHeight * 4 bytes, consumed by
        /// ExportFrames.
        /// </summary>
        private Queue<byte[]> _reformattedQueue;
        /// <summary>
        /// Only one of the two encoders is used per export, chosen by _exportExtension in
        /// PerformExport, ExportFrames and the completion handler.
        /// </summary>
        private MP4_Storage _recordingExport;
        private GifExport _gifExport;
        private string _exportFile;
        private Bitmap _logoBmp;
        private Bitmap _descBmp;
        private string _exportDesc;
        private Bitmap _infoBmp;
        private string _infoStr;
        /// <summary>
        /// Speed asked for by the caller; used for the info text and to derive _frameDelta against
        /// the capped _actualExportSpeed.
        /// </summary>
        private uint _requestedExportSpeed;
        private double _actualExportSpeed;
        /// <summary>
        /// Highest percentage reported so far; UpdateProgress only reports when a new value exceeds
        /// it, so the bar never moves backwards.
        /// </summary>
        private int _currentPercentComplete;
        private AnnotationContainer _annotationContainer;
        /// <summary>
        /// ROIs handed to the annotator for every frame; replaced wholesale by FindActiveROIs or
        /// SetActiveROIs rather than edited in place.
        /// </summary>
        private List<Roi> _activeROIs = new List<Roi>();
        private IPlotExport _plotMgr;
        private BitmapAnnotator _bitmapAnnotator;
        /// <summary>
        /// Crop of the recording being exported; its size sets the aspect used to fit the video
        /// targets and the size of the scaled stereo and original bitmaps.
        /// </summary>
        private Rectangle _exportRegion;    // absolute
        // Frame Generation
        private uint _startFrame;   // absolute
        private uint _endFrame;     // absolute
        /// <summary>
        /// Loop bound shared by all four workers, so each stage handles exactly this many items.
        /// </summary>
        private uint _expectedFrames;
        /// <summary>
        /// Step between source frame indices. For example, 1.0 exports every frame and 4.0 exports
        /// every fourth frame.
        /// </summary>
        private double _frameDelta;         // Expected per-frame step through merged frame set
        private bool _gridEnabled;
        private Size _displaySize;
        private bool _includeMotionMap;
        private bool _includePhaseMap;
        private bool _showPhaseMapLegend;
        /// <summary>
        /// When both maps are enabled, PrepareFrameBitmaps blends the motion overlay and ignores
        /// the phase overlay.
        /// </summary>
        private Bitmap _motionOverlay;
        private Bitmap _phaseOverlay;
        /// <summary>
        /// Stored by PerformExport and not read elsewhere in this class.
        /// </summary>
        private List<Roi> _includeRois;

        #endregion external objects

        /// <summary>
        /// Defaults to a 640x360 frame at the high bitrate until SetExportSize and SetExportQuality
        /// change them in LayoutExportFrame.
        /// </summary>
        private int _outputWidth = 640;
        private int _outputHeight = 360;
        private int _outputBitrate = ExportVideo.BITRATE_HIGH;

        /// <summary>
        /// Output height left after the top info banner and the bottom logo/description banner are
        /// reserved, recomputed on each layout.
        /// </summary>
        private int _availableHeight;

        private enExportType _exportType;
        private enOrientation _videoLayout;
        private bool _includePlot;
        private Roi _roiForPlot;
        private PlotType _plotType;
        private bool _showPlotOvlys;
        private bool _showPlotLegend;
        private PlotOrientation _plotOrientation;
        private enPlotLayout _plotLayout;
        private enOrientation _videoToPlotLayout;
        private bool _includeDesc;
        private bool _includeLogo;
        private bool _includeInfo;

        // augmented rendering
        private Font _fontPlotLbl = new Font(new FontFamily("Segoe UI"), 18, System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel);
        /// <summary>
        /// Measured once in BuildAuxBitmaps from a sample string, so every plot label strip has the
        /// same height.
        /// </summary>
        private SizeF _szPlotLabel = SizeF.Empty;
        // actual rendering
        private int _plotLabelBorder = 4;    // pixels outside and inside of label rectangle
        /// <summary>
        /// Label strip height, equal to the border on both sides plus the rounded text height. For
        /// example, a 25 px text height gives 2*4+25 = 33 px.
        /// </summary>
        private int _plotLabelHeight;
        /// <summary>
        /// Width of the coloured bar down the left edge of each plot cell, drawn in the plotted
        /// ROI's line colour.
        /// </summary>
        private int _plotBarWidth = 10;
        /// <summary>
        /// Padding on all four sides of each banner bitmap inside its banner cell.
        /// </summary>
        private int _sepLogoDesc = 24;
        /// <summary>
        /// Gap between adjacent panels, such as video and plot or the two halves of a split panel.
        /// </summary>
        private int _sep = 10;

        /// <summary>
        /// Handed unchanged to the MP4 encoder's InitializeExport; SetExportQuality chooses among
        /// these three values.
        /// </summary>
        private const int BITRATE_HIGH = 25000000;
        private const int BITRATE_MEDIUM = 6000000;
        private const int BITRATE_LOW = 1500000;

        /// <summary>
        /// Selects MP4 or GIF output; set by PerformExport.
        /// </summary>
        private enExportExtension _exportExtension;

        /// <summary>
        /// Provides the logo bitmap, the export folder and annotator settings.
        /// </summary>
        private AppSettingsShared _appSettingsShared;

        // run time export geometry calcs (possibly refactor as local vars later)
        private Rectangle _videoPanelRect = Rectangle.Empty;
        /// <summary>
        /// Each *Rect field is the cell allotted in the output frame. The matching *Tgt field is
        /// the area actually drawn and copied, placed inside its cell and checked against the
        /// output bounds.
        /// </summary>
        private Rectangle _videoAmplRect = Rectangle.Empty;
        private Rectangle _videoOrigRect = Rectangle.Empty;
        private Rectangle _plotPanelRect = Rectangle.Empty;
        private Rectangle _plotOneRect = Rectangle.Empty;
        private Rectangle _plotTwoRect = Rectangle.Empty;
        private Rectangle _logoRect = Rectangle.Empty;
        private Rectangle _descRect = Rectangle.Empty;
        private Rectangle _infoRect = Rectangle.Empty;
        /// <summary>
        /// Target rectangles are in output-frame pixels. An empty target means that element is
        /// skipped both when rendering and when validating.
        /// </summary>
        private Rectangle _videoAmplTgt = Rectangle.Empty;
        private Rectangle _videoOrigTgt = Rectangle.Empty;
        private Rectangle _plotOneTgt = Rectangle.Empty;
        private Rectangle _plotTwoTgt = Rectangle.Empty;
        private Rectangle _logoTgt = Rectangle.Empty;
        private Rectangle _descTgt = Rectangle.Empty;
        private Rectangle _infoTgt = Rectangle.Empty;
        /// <summary>
        /// Plot views found through the plot manager during layout; _plotTwo is null unless a dual
        /// layout or spectrum-and-waveform was chosen.
        /// </summary>
        private BasePlot _plotOne;
        private BasePlot _plotTwo;

        /// <summary>
        /// Used in three ways: as the height of the scratch measuring bitmap, as the 100 ms
        /// back-pressure sleep in the workers, and as the 100x100 fallback plot size when no plot
        /// is found.
        /// </summary>
        private const int DEFAULT_AUX_HEIGHT = 100;
        /// <summary>
        /// A BMP file written by GDI+ starts with a 14-byte file header and a 40-byte info header;
        /// pixel indexing into the saved bytes starts after these 54 bytes.
        /// </summary>
        private const int BMP_HEADER_BYTES = 54;
        /// <summary>
        /// Banner text size at 1080p; BuildAuxBitmaps scales it down for smaller outputs.
        /// </summary>
        private const int DEFAULT_FONT_SIZE = 28;

        private System.ComponentModel.IContainer components;
        private Label label1;
        private ProgressBar progressBarExport;
        private Button buttonCancel;

        /// <summary>
        /// Requested speeds at or above this are capped to it, and the frame step is raised to
        /// compensate.
        /// </summary>
        public const uint MAX_PLAYBACK_SPEED = 25;
        /// <summary>
        /// A queue may grow slightly past this, because producers check the count only after
        /// enqueuing.
        /// </summary>
        private const int MAX_QUEUE_SIZE = 200;

        /// <summary>
        /// Mask restricting amplification to a region; when null, the whole frame is amplified.
        /// </summary>
        private byte[] _amplifyRegion = null;

        // used to pass the amplified start frame onto the crop dialog
        private AmplifiedContainer _startFrameData;
        /// <summary>
        /// Start-frame bitmaps built by PrepareStartFrameBitmaps; used when rendering a preview
        /// frame outside the worker pipeline.
        /// </summary>
        private Bitmap _startFrameAmplBmp;
        private Bitmap _startFrameOrigBmp;
        /// <summary>
        /// Start frame annotated without cropping or resizing, exposed through CurrExpAmplImage for
        /// the crop dialog.
        /// </summary>
        private Bitmap _cropDlgAmplBmp;

        #endregion

        #region Constructor/Initialization

        /// <summary>
        /// Create an instance of the export dialog.
        /// </summary>
        /// <param name="logger">Logging mechanism for exception logging.</param>
        public ExportVideo(QUAVIREX_log logger, IPlotExport plotMgr, AnnotationContainer annotCont, AppSettingsShared appSettingsShared)
        {
            // Runs first so that the progress bar and cancel button exist before any worker can
            // report progress.
            InitializeComponent();

            _logger = logger;
            
            _annotationContainer = annotCont;
            _plotMgr = plotMgr;
            // The annotator starts with an empty name; its ROI and annotation XML are loaded later
            // in InitExport.
            _bitmapAnnotator = new BitmapAnnotator(string.Empty, appSettingsShared, _logger);

            // Setup the BackgroundWorker that will do the reading from disk in a background thread.
            _readThread = new System.ComponentModel.BackgroundWorker();
            // Each worker runs one pipeline stage, and all of them support cancellation so that
            // CleanupWorkers can stop every stage.
            _readThread.DoWork += new System.ComponentModel.DoWorkEventHandler(ReadFrames);
            _readThread.WorkerSupportsCancellation = true;

            // Setup the BackgroundWorker that will do the amplification in a background thread.
            _amplifyThread = new System.ComponentModel.BackgroundWorker();
            _amplifyThread.DoWork += new System.ComponentModel.DoWorkEventHandler(AmplifyFrames);
            _amplifyThread.WorkerSupportsCancellation = true;

            // Setup the BackgroundWorker that will handle final processing in a background thread.
            _reformatThread = new System.ComponentModel.BackgroundWorker();
            _reformatThread.DoWork += new System.ComponentModel.DoWorkEventHandler(ReformatFrames);
            _reformatThread.WorkerSupportsCancellation = true;

            // Setup the BackgroundWorker that will export in a background thread.
            _exportThread = new System.ComponentModel.BackgroundWorker();
            // BackgroundWorker raises ProgressChanged and RunWorkerCompleted on the
            // synchronization context captured at RunWorkerAsync, which lets these handlers touch
            // form controls when PerformExport runs on the UI thread.
            _exportThread.ProgressChanged +=new System.ComponentModel.ProgressChangedEventHandler(ProgressUpdate);
            _exportThread.DoWork += new System.ComponentModel.DoWorkEventHandler(ExportFrames);
            _exportThread.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(exportFrames_RunWorkerCompleted);
            _exportThread.WorkerSupportsCancellation = true;
            _exportThread.WorkerReportsProgress = true;

            // The encoders and queues are created once and reused for every export; PerformExport
            // clears the queues before each run.
            _recordingExport = new MP4_Storage();
            _gifExport = new GifExport( _logger );

            _readQueue = new Queue<ReadContainer>();
            _amplifiedQueue = new Queue<AmplifiedContainer>();
            _reformattedQueue = new Queue<byte[]>();

			// Needed later by BuildAuxBitmaps for the logo and by GetExportFilename-style folder
			// checks in PerformExport.
			_appSettingsShared = appSettingsShared;
        }

        /// <summary>
        /// Initialize variables for an export operation.
        /// </summary>
        /// <param name="currentRecording"></param>
        /// <param name="imageFileAccess"></param>
        /// <param name="recProps"></param>
        /// <param name="prf"></param>
        /// <param name="ampRefFrame"></param>
        /// <param name="ampStartFrame"></param>
        /// <param name="ampEndFrame"></param>
        /// <param name="ampFactor"></param>
        /// <param name="brightnessLevel"></param>
        /// <param name="ampRegion"></param>
        /// <param name="requestedExportSpeed"></param>
        /// <param name="exportDesc"></param>
        /// <param name="startFrame"></param>
        /// <param name="endFrame"></param>
        /// <param name="exportRegion"></param>
        /// <param name="gridEnabled"></param>
        /// <param name="displaySize"></param>
        /// <param name="motionOverlay"></param>
        /// <param name="phaseOverlay"></param>
        public void InitExport(Recording currentRecording, ImageFileAccess imageFileAccess
            , RecordingProperties recProps, ProcessRefFrame prf, ushort[] ampRefFrame, uint ampStartFrame, uint ampEndFrame, double ampFactor, int brightnessLevel, byte[] ampRegion
            , ref uint requestedExportSpeed, string exportDesc
            , uint startFrame, uint endFrame, Rectangle exportRegion
            , bool gridEnabled, Size displaySize
            , Bitmap motionOverlay, Bitmap phaseOverlay)
        {
            // Puts the plot manager into export mode; PrepareExport(false) undoes this in the
            // completion handler, in FormClosing and in RestorePlots.
            if (_plotMgr != null)
            {
                _plotMgr.PrepareExport(true);
            }

            // Emptying the list makes a later FindActiveROIs see a change and rebuild the
            // start-frame bitmaps, unless it also finds no ROIs.
            _activeROIs.Clear();

            _currentRecording = currentRecording;
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
            _prf = prf;
            _ampRefFrame = ampRefFrame;
            _ampStartFrame = ampStartFrame;
            _ampEndFrame = ampEndFrame;
            _ampFactor = ampFactor;
            _brightnessLevel = brightnessLevel;
            _amplifyRegion = ampRegion;
            _requestedExportSpeed = requestedExportSpeed;
            _exportDesc = exportDesc;
            _startFrame = startFrame;
            _endFrame = endFrame;
            _exportRegion = exportRegion;
            _gridEnabled = gridEnabled;
            _displaySize = displaySize;
            _motionOverlay = motionOverlay;
            _phaseOverlay = phaseOverlay;

            // Clamps the range to the last frame. For example, with 500 images an end frame of 600
            // becomes 499; the amplification end is clamped the same way.
            if (_endFrame >= _recProps.TotalNumImages)
            {
                _endFrame = (uint)(_recProps.TotalNumImages - 1);
            }
            if (_ampEndFrame >= _recProps.TotalNumImages)
            {
                _ampEndFrame = (uint)(_recProps.TotalNumImages - 1);
            }
            
            // Gives the annotator a full-frame target size for the start-frame bitmaps built
            // below, before LayoutExportFrame computes the real target.
            _videoAmplTgt = new Rectangle(0, 0, _outputWidth, _outputHeight);

            // The blobs are reset before being reloaded from the annotation container, so the
            // annotator reflects the container's current ROIs and annotations.
            _bitmapAnnotator.ROIBlob = null;
            _bitmapAnnotator.AnnotationBlob = null;
            _bitmapAnnotator.ROIBlob = _annotationContainer.GetROIsXml();
            _bitmapAnnotator.AnnotationBlob = _annotationContainer.GetAnnotationsXml();

            // Reads and amplifies the start frame at once, so every field above must already be
            // assigned.
            PrepareStartFrameBitmaps();
        }

        /// <summary>
        /// Builds the logo, description and info banner bitmaps at a size matched to the output
        /// resolution. LayoutExportFrame places them only if they exist at layout time.
        /// </summary>
        public void BuildAuxBitmaps(enExportVideoSize exportVideoSize)
        {
            // Banner sizes are designed for 1080p and scaled down. For example, a 300x90 logo
            // becomes 200x60 at 720p and 100x30 at 360p; unknown sizes use the 360p factor.
            double scaleFactor;
            switch (exportVideoSize)
            {
                case enExportVideoSize.Hd1080:
                    scaleFactor = 1.0;
                    break;
                case enExportVideoSize.Hd720:
                    scaleFactor = 2.0 / 3;
                    break;
                case enExportVideoSize.Vga360:
                default:
                    scaleFactor = 1.0 / 3;
                    break;
            }

            // The small bitmap exists only to obtain a Graphics object for text measurement.
            using (Graphics g = Graphics.FromImage(new Bitmap(30, DEFAULT_AUX_HEIGHT)))
            {
                _szPlotLabel = g.MeasureString("X vs Y", _fontPlotLbl); // pretty small
                // The label height is fixed from a short sample string, so longer labels are only
                // clipped horizontally and never change the strip height.
                _plotLabelHeight = 2 * _plotLabelBorder + (int)Math.Round(_szPlotLabel.Height);
            }

            // The logo is redrawn onto a black background at the scaled size, so transparent areas
            // of the settings logo export as black. The width and height are truncated, not
            // rounded.
            _logoBmp = null;
            {
                _logoBmp = _appSettingsShared.LogoBmp;
                int h = (int)(_logoBmp.Height * scaleFactor);
                int w = (int)(_logoBmp.Width * scaleFactor);
                Bitmap resizedLogoBmp = new Bitmap(w, h);
                using (Graphics g = Graphics.FromImage(resizedLogoBmp))
                {
                    g.FillRectangle(new SolidBrush(Color.Black), 0, 0, w, h);
                    g.DrawImage(_logoBmp, 0, 0, w, h);
                }
                _logoBmp = resizedLogoBmp;
            }

            _descBmp = null;
            // With an empty description, _descBmp stays null and LayoutExportFrame reserves no
            // description cell.
            if (_exportDesc.Length > 0)
            {
                // Font pixel size is truncated. For example, 28 * 1/3 = 9.33 becomes 9 px at 360p,
                // and 28 * 2/3 = 18.67 becomes 18 px at 720p.
                int fSz = (int)(DEFAULT_FONT_SIZE * scaleFactor);
                Font fntDesc = new Font( new FontFamily("Arial"), fSz, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
                Bitmap tempDescBmp = new Bitmap(30, DEFAULT_AUX_HEIGHT);
                SizeF szDesc = SizeF.Empty;
                using (Graphics g = Graphics.FromImage(tempDescBmp))
                {
                    szDesc = g.MeasureString(_exportDesc, fntDesc);
                }
                // The first bitmap is only for measuring; the real bitmap is sized to the rounded
                // measured text, so the text fills it with no margin.
                tempDescBmp = new Bitmap((int)Math.Round(szDesc.Width), (int)Math.Round(szDesc.Height));
                using (Graphics g = Graphics.FromImage(tempDescBmp))
                {
                    g.FillRectangle(new SolidBrush(Color.Black), 0, 0, tempDescBmp.Width, tempDescBmp.Height);
                    g.DrawString(_exportDesc, fntDesc, new SolidBrush(Color.LightGray), new PointF(0, 0));
                }
                _descBmp = tempDescBmp;
            }

            // GetInfoString always returns text beginning with a fixed label, so this branch
            // always builds the info bitmap. It uses the requested speed, not the capped playback
            // speed.
            _infoStr = GetInfoString(_requestedExportSpeed);
            if (_infoStr.Length > 0)
            {
                int fSz = (int)(DEFAULT_FONT_SIZE * scaleFactor);
                Font fntDesc = new Font(new FontFamily("Arial"), fSz, System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
                Bitmap tempInfoBmp = new Bitmap(30, DEFAULT_AUX_HEIGHT);
                SizeF szInfo = SizeF.Empty;
                using (Graphics g = Graphics.FromImage(tempInfoBmp))
                {
                    szInfo = g.MeasureString(_infoStr, fntDesc);
                }
                tempInfoBmp = new Bitmap((int)Math.Round(szInfo.Width), (int)Math.Round(szInfo.Height));
                using (Graphics g = Graphics.FromImage(tempInfoBmp))
                {
                    g.FillRectangle(new SolidBrush(Color.Black), 0, 0, tempInfoBmp.Width, tempInfoBmp.Height);
                    g.DrawString(_infoStr, fntDesc, new SolidBrush(Color.LightGray), new PointF(0, 0));
                }
                _infoBmp = tempInfoBmp;
            }
        }

        #region properties

        /// <summary>
        /// True whenever the amplification factor is positive.
        /// </summary>
        public bool AmplifyActive { get { return (_ampFactor > 0); } }
        public Rectangle ExportRegion { get { return _exportRegion; } set { _exportRegion = value; } }

        /// <summary>
        /// Both the dialog's container and the annotator's own container are rescaled, because
        /// rendering goes through the annotator's copy.
        /// </summary>
        public void RescaleMotionVectors()
        {
            _annotationContainer.RescaleMotionVectors();
            _bitmapAnnotator.AnnotationContainer.RescaleMotionVectors();
        }

        #endregion

        #region static utility methods

        // returns the export filename based on the specified recording and export extension.
        // Checks if the export Filename exists (disk or Hierarchy) and modifies the candidate Filename as necessary
        public static string GetExportFilename(Recording currentRecording, AppSettingsShared appSettingsShared, string extension)
        {
            // Takes the file name of the recording's link path, swaps in the requested extension
            // and places it in the configured video folder.
            string exportFile = System.IO.Path.GetFileName(currentRecording.LinkPath);
            exportFile = System.IO.Path.ChangeExtension(exportFile, extension);
            exportFile = System.IO.Path.Combine(appSettingsShared.VideoDirectory, exportFile);

            // create a var w/o extension
            string exportFileMinusExt = exportFile.Substring(0, exportFile.Length - 4);
            string candidateExportFile = exportFile;
            
            bool isAvailable = false;
            int suffix = 1;
            // Tries the plain name first, then name_1, name_2 and so on. For example, if rec.mp4
            // and rec_1.mp4 are taken, the result is rec_2.mp4.
            while (!isAvailable)
            {
                bool candidateExists = false;
                if (currentRecording.Parent != null)
                {
                    foreach (IItem child in currentRecording.Parent.GetChildren())
                    {
                        // A candidate counts as taken if any sibling FileLink of the recording has
                        // the same path, ignoring case, or if the file already exists on disk.
                        if (child is FileLink && String.Equals((child as FileLink).LinkPath, candidateExportFile, StringComparison.OrdinalIgnoreCase))
                        {
                            candidateExists = true;
                        }
                    }
                }
                if (File.Exists(candidateExportFile))
                {
                    candidateExists = true;
                }

                if (candidateExists)    // candidateExport already exists in hierarchy
                {
                    candidateExportFile = exportFileMinusExt + "_" + (suffix).ToString() + "." + extension;
                    ++suffix;
                }
                else
                {
                    isAvailable = true;
                    exportFile = candidateExportFile;
                }

            }

            return exportFile;
        }

        #endregion

        #endregion

        #region Modeless export (render) method

        /// <summary>
        /// Computes every cell and target rectangle of the output frame in a fixed order: banners,
        /// remaining height, the video/plot split, the plot split, the video split, then fitting
        /// and bounds checks. It also locates and prepares the plots it will draw.
        /// </summary>
        public void LayoutExportFrame(enExportType exportType, enOrientation videoLayout
            , bool includePlot, Roi roiForPlot, enPlotType plotType, bool showPlotOverlays, bool showPlotLegend, enPlotLayout plotLayout, enOrientation videoToPlotLayout
            , bool includeDesc, bool includeInfo, bool includeLogo, enExportVideoSize exportVideoSize, enExportVideoBitrate exportVideoBitrate
            , bool includeMotionMap, bool includePhaseMap, bool showPhaseMapLegend)
        {
            // remember choices for future operations that don't involve re-prompting the user
            _includeDesc = includeDesc;
            _includeInfo = includeInfo;
            _includeLogo = includeLogo;

            _exportType = exportType;
            _videoLayout = videoLayout;
            _includePlot = includePlot;
            _roiForPlot = roiForPlot;
            _videoToPlotLayout = videoToPlotLayout;

            _includeMotionMap = includeMotionMap;
            _includePhaseMap = includePhaseMap;
            _showPhaseMapLegend = showPhaseMapLegend;

            // Maps the UI plot type to the plot manager's type; any value not listed stays
            // Unspecified.
            _plotType = PlotType.Unspecified;
            if (plotType == enPlotType.Orbit)
            {
                _plotType = PlotType.Orbit;
            }
            else if (plotType == enPlotType.Spectrum)
            {
                _plotType = PlotType.Spectrum;
            }
            else if (plotType == enPlotType.Waveform)
            {
                _plotType = PlotType.Waveform;
            }
            else if (plotType == enPlotType.SpecAndWfrm)
            {
                _plotType = PlotType.SpectrumAndWaveform;
            }
            else if (plotType == enPlotType.Transient)
            {
                _plotType = PlotType.Transient;
            }
            else if (plotType == enPlotType.Path)
            {
                _plotType = PlotType.Path;
            }
            _showPlotOvlys = showPlotOverlays;
            _showPlotLegend = showPlotLegend;
            _plotLayout = plotLayout;
            _plotOrientation = PlotOrientation.Unspecified;
            // Only single-plot layouts set an orientation; dual layouts leave it Unspecified and
            // pick explicit orientations when locating the two plots.
            if (_plotLayout == enPlotLayout.SingleX ||
                _plotLayout == enPlotLayout.SingleXAngled ||
                _plotLayout == enPlotLayout.SingleXZ
                )
            {
                _plotOrientation = PlotOrientation.X;
            }
            else if (_plotLayout == enPlotLayout.SingleY ||
                _plotLayout == enPlotLayout.SingleYAngled ||
                _plotLayout == enPlotLayout.SingleYZ
                )
            {
                _plotOrientation = PlotOrientation.Y;
            }
            else if (_plotLayout == enPlotLayout.SingleZ ||
                _plotLayout == enPlotLayout.SingleZAngled ||
                _plotLayout == enPlotLayout.SingleZStacked
                )
            {
                _plotOrientation = PlotOrientation.Z;
            }

            // The output size must be set before any rectangle is computed, because every cell is
            // derived from _outputWidth and _outputHeight.
            SetExportSize(exportVideoSize);
            SetExportQuality(exportVideoBitrate);

            _availableHeight = _outputHeight;

            // Every rectangle is reset, so cells from a previous layout cannot survive into a
            // layout that no longer uses them.
            _videoPanelRect = Rectangle.Empty;
            _videoAmplRect = Rectangle.Empty;
            _videoOrigRect = Rectangle.Empty;
            _plotPanelRect = Rectangle.Empty;
            _plotOneRect = Rectangle.Empty;
            _plotTwoRect = Rectangle.Empty;
            _logoRect = Rectangle.Empty;
            _descRect = Rectangle.Empty;
            _infoRect = Rectangle.Empty;
            _videoAmplTgt = Rectangle.Empty;
            _videoOrigTgt = Rectangle.Empty;
            _plotOneTgt = Rectangle.Empty;
            _plotTwoTgt = Rectangle.Empty;
            _logoTgt = Rectangle.Empty;
            _descTgt = Rectangle.Empty;
            _infoTgt = Rectangle.Empty;

            int w, h;

            // first carve out the panel for the logo/desc group and reduce overall height (if necessary)
            if (_includeLogo && _logoBmp != null)
            {
                // The logo cell sits at the bottom-right, padded 24 px on each side. For example,
                // a 100x30 logo at 640x360 gives a 148x78 cell at (492, 282).
                w = _sepLogoDesc + _logoBmp.Width + _sepLogoDesc;
                h = _sepLogoDesc + _logoBmp.Height + _sepLogoDesc;
                _logoRect = new Rectangle(_outputWidth - w, _outputHeight - h, w, h);
            }
            if (_includeDesc && _descBmp != null)
            {
                w = _sepLogoDesc + _descBmp.Width + _sepLogoDesc;
                h = _sepLogoDesc + _descBmp.Height + _sepLogoDesc;
                // The description cell sits at the bottom-left and the info cell at the top-right.
                _descRect = new Rectangle(0, _outputHeight - h, w, h);
            }
            if (_includeInfo && _infoBmp != null)
            {
                w = _sepLogoDesc + _infoBmp.Width + _sepLogoDesc;
                h = _sepLogoDesc + _infoBmp.Height + _sepLogoDesc;
                _infoRect = new Rectangle(_outputWidth - w, 0, w, h);
            }
            // Vertically centres the shorter banner against the taller one. For example, a 78 px
            // logo cell beside a 60 px description cell moves the description up by 9 px.
            if (!_logoRect.IsEmpty && !_descRect.IsEmpty)
            {
                if (_logoRect.Height > _descRect.Height)
                {
                    _descRect.Y -= (_logoRect.Height - _descRect.Height) / 2;
                }
                else
                {
                    _logoRect.Y -= (_descRect.Height - _logoRect.Height) / 2;
                }
            }

            // set aside banner region at top and bottom of frame for logo/desc and info text
            _availableHeight = _outputHeight - Math.Max(_logoRect.Height, _descRect.Height) - _infoRect.Height;
            // The info banner's height becomes the Y offset of the video and plot panels, so they
            // start below it. The remaining height is the output height minus the taller bottom
            // banner and the info banner, for example 360 - 78 - 62 = 220.
            int addlPlotHeight = _infoRect.Height;

            Size videoAmplSz, plotSz;

            if (_includePlot)
            {
                // A value of -1 means no path segment; only a TransPath ROI supplies real start
                // and end indices to the plot export bitmap.
                int smanStart = -1;     // used to pass smanStart, smanEnd for orbiter overlay in exported plot
                int smanEnd = -1;
                if (_roiForPlot.CalculationMode == enROICalculationMode.TransPath)
                {
                    TransPathSegment activeSegment = _roiForPlot.CalculationContainer.TransPathActiveSegment;
                    smanStart = (int)activeSegment.PathStartIdx;
                    smanEnd = (int)activeSegment.PathEndIdx;
                }

                // Side by side, each half is (640 - 10) / 2 = 315 px wide, with the plot panel
                // starting at x = 325.
                if (_videoToPlotLayout == enOrientation.Horizontal)
                {
                    // divide display region in equal halves (minus the separation between)
                    w = (_outputWidth - _sep) / 2;
                    h = _availableHeight;
                    _videoPanelRect = new Rectangle(0, addlPlotHeight, w, h);
                    _plotPanelRect = new Rectangle(w + _sep, addlPlotHeight, w, h);
                }
                else
                {
                    // Stacked, each half gets (available height - 10) / 2. For example, (220 - 10)
                    // / 2 = 105 px, with the plot panel below the video panel.
                    w = _outputWidth;
                    h = (_availableHeight - _sep) / 2;
                    _videoPanelRect = new Rectangle(0, addlPlotHeight, w, h);
                    _plotPanelRect = new Rectangle(0, h + _sep + addlPlotHeight, w, h);
                }

                // Two plots are used for spectrum-and-waveform, or for any type other than Path or
                // Orbit when one of the six dual layouts is chosen. Everything else takes the
                // single-plot branch.
                if (_plotType == PlotType.SpectrumAndWaveform
                    || (_plotType != PlotType.Path && _plotType != PlotType.Orbit && (
                                        _plotLayout == enPlotLayout.DualYX ||
                                        _plotLayout == enPlotLayout.DualXY ||
                                        _plotLayout == enPlotLayout.DualXAandZ ||
                                        _plotLayout == enPlotLayout.DualZandXA ||
                                        _plotLayout == enPlotLayout.DualYAandZ ||
                                        _plotLayout == enPlotLayout.DualZandYA
                                    )
                ))
                {
                    if (_plotType == PlotType.SpectrumAndWaveform) // Spectrum/Waveform
                    {
                        _plotOne = _plotMgr.LocatePlot(_roiForPlot, PlotType.Spectrum, _plotOrientation); //orientation ignored
                        _plotTwo = _plotMgr.LocatePlot(_roiForPlot, PlotType.Waveform, _plotOrientation); //orientation ignored
                    }
                    else if (_plotLayout == enPlotLayout.DualXAandZ || _plotLayout == enPlotLayout.DualZandXA) // XA and Z
                    {
                        _plotOne = _plotMgr.LocatePlot(_roiForPlot, _plotType, PlotOrientation.X);
                        _plotTwo = _plotMgr.LocatePlot(_roiForPlot, _plotType, PlotOrientation.Z);
                    }
                    else if (_plotLayout == enPlotLayout.DualYAandZ || _plotLayout == enPlotLayout.DualZandYA) // YA and Z
                    {
                        _plotOne = _plotMgr.LocatePlot(_roiForPlot, _plotType, PlotOrientation.Y);
                        _plotTwo = _plotMgr.LocatePlot(_roiForPlot, _plotType, PlotOrientation.Z);
                    }
                    else    // YX, XY
                    {
                        _plotOne = _plotMgr.LocatePlot(_roiForPlot, _plotType, PlotOrientation.X);
                        _plotTwo = _plotMgr.LocatePlot(_roiForPlot, _plotType, PlotOrientation.Y);
                    }

                    // Each located plot is expanded, told to hide empty overlay panes, given the
                    // overlay visibility, moved to the start frame and then asked to initialise
                    // its export bitmap, in that order.
                    if (_plotOne != null)
                    {
                        // ensure this plot is expanded in the main UI as we will need to re-render before exporting...
                        if (!_plotOne.Expanded)
                        {
                            _plotOne.ForceExpand(true);
                        }

                        if (!_plotOne.Plot.HideEmptyOverlayPanes)
                        {
                            _plotOne.Plot.HideEmptyOverlayPanes = true;
                        }

                        _plotOne.HideOverlayTraces(!_showPlotOvlys, false);

                        // The frame index is set before InitExportBitmap, so the export bitmap
                        // starts from the first exported frame.
                        _plotOne.DoFrameIndexUpdate(null, _startFrame);
                        _plotOne.Plot.InitExportBitmap(_plotOne.HasTracker, smanStart, smanEnd);
                    }
                    if (_plotTwo != null)
                    {
                        // ensure this plot is expanded in the main UI as we will need to re-render before exporting...
                        if (!_plotTwo.Expanded)
                        {
                            _plotTwo.ForceExpand(true);
                        }

                        if (!_plotTwo.Plot.HideEmptyOverlayPanes)
                        {
                            _plotTwo.Plot.HideEmptyOverlayPanes = true;
                        }

                        _plotTwo.HideOverlayTraces(!_showPlotOvlys, false);

                        _plotTwo.DoFrameIndexUpdate(null, _startFrame);
                        _plotTwo.Plot.InitExportBitmap(_plotTwo.HasTracker, smanStart, smanEnd);
                    }

                    // These layouts stack the two plots vertically and the rest place them side by
                    // side. Single-axis layouts reach this branch only through
                    // spectrum-and-waveform.
                    if (_plotLayout == enPlotLayout.DualYX || _plotLayout == enPlotLayout.SingleXZ ||
                        _plotLayout == enPlotLayout.SingleYZ || _plotLayout == enPlotLayout.SingleZStacked ||
                        _plotLayout == enPlotLayout.DualXAandZ || _plotLayout == enPlotLayout.DualYAandZ)
                    {
                        // vertically stacked
                        w = _plotPanelRect.Width;
                        // For example, a 315x220 plot panel splits into two 315x105 cells
                        // separated by 10 px.
                        h = (_plotPanelRect.Height - _sep) / 2;

                        _plotOneRect = new Rectangle(_plotPanelRect.X, _plotPanelRect.Y, w, h);
                        _plotTwoRect = new Rectangle(_plotPanelRect.X, _plotOneRect.Bottom + _sep, w, h);
                    }
                    else
                    {
                        // Side by side, for example, a 640x105 panel splits into two 315x105
                        // cells.
                        w = (_plotPanelRect.Width - _sep) / 2;
                        h = _plotPanelRect.Height;

                        _plotOneRect = new Rectangle(_plotPanelRect.X, _plotPanelRect.Y, w, h);
                        _plotTwoRect = new Rectangle(_plotOneRect.Right + _sep, _plotPanelRect.Y, w, h);
                    }

                }
                else
                {
                    // A single plot gets the whole plot panel as its cell.
                    _plotOne = _plotMgr.LocatePlot(_roiForPlot, _plotType, _plotOrientation);
                    _plotTwo = null;

                    if (_plotOne != null)
                    {
                        // ensure this plot is expanded in the main UI as we will need to re-render before exporting...
                        if (!_plotOne.Expanded)
                        {
                            _plotOne.ForceExpand(true);
                        }

                        if (!_plotOne.Plot.HideEmptyOverlayPanes)
                        {
                            _plotOne.Plot.HideEmptyOverlayPanes = true;
                        }

                        _plotOne.HideOverlayTraces(!_showPlotOvlys, false);
                        _plotOne.DoFrameIndexUpdate(null, _startFrame);
                        _plotOne.Plot.InitExportBitmap(_plotOne.HasTracker, smanStart, smanEnd);
                    }

                    _plotOneRect = _plotPanelRect;
                }

            }
            else
            {
                // Without a plot, the video panel takes the full width and the full remaining
                // height.
                _plotOne = null;
                _plotTwo = null;
                _videoPanelRect = new Rectangle(0, addlPlotHeight, _outputWidth, _availableHeight);
            }

            // With both videos, the original takes the top or left cell and the amplified video
            // takes the other; the split uses the same 10 px gap arithmetic as the plot panel.
            if (exportType == enExportType.BothVideos)
            {
                if (_videoLayout == enOrientation.Vertical)
                {
                    // Top and Bottom
                    w = _videoPanelRect.Width;
                    h = (_videoPanelRect.Height - _sep) / 2;

                    _videoOrigRect = new Rectangle(_videoPanelRect.X, _videoPanelRect.Y, w, h);
                    _videoAmplRect = new Rectangle(_videoPanelRect.X, _videoOrigRect.Bottom + _sep, w, h);
                }
                else
                {
                    w = (_videoPanelRect.Width - _sep) / 2;
                    h = _videoPanelRect.Height;

                    _videoOrigRect = new Rectangle(_videoPanelRect.X, _videoPanelRect.Y, w, h);
                    _videoAmplRect = new Rectangle(_videoOrigRect.Right + _sep, _videoPanelRect.Y, w, h);
                }
            }
            else
            {
                // With amplified-only output, the original cell stays empty, so no original video
                // is rendered.
                _videoAmplRect = _videoPanelRect;
            }

            // Both video targets are fitted from the export region's size, so the original and
            // amplified videos keep the same aspect.
            videoAmplSz = new Size(_exportRegion.Width, _exportRegion.Height);
            if (!_videoAmplRect.IsEmpty)
            {
                // The amplified target is computed by DrawingMath.AspectWithinRectangle from the
                // export region size and the cell; the original target uses the same call.
                _videoAmplTgt = DrawingMath.AspectWithinRectangle(videoAmplSz, _videoAmplRect);
            }
            if (!_videoOrigRect.IsEmpty)
            {
                _videoOrigTgt = DrawingMath.AspectWithinRectangle(videoAmplSz, _videoOrigRect);
            }

            // Both plot targets are fitted using plot one's size, or 100x100 when no plot was
            // found. The extra arguments reserve the orientation bar width and the label strip
            // height.
            plotSz = _plotOne != null ? _plotOne.Size : new Size(DEFAULT_AUX_HEIGHT, DEFAULT_AUX_HEIGHT);
            // Compute remainder of target rectangle layout that depends on _plotOne.Size (which is render-time dependent)
            if (!_plotOneRect.IsEmpty)
            {
                // layout to allocate screen real-estate for the orientation label and then aspect-within for the render bitmap
                _plotOneTgt = DrawingMath.AspectWithinRectangle(plotSz, _plotOneRect, _plotBarWidth, _plotLabelHeight);
            }
            if (!_plotTwoRect.IsEmpty)
            {
                _plotTwoTgt = DrawingMath.AspectWithinRectangle(plotSz, _plotTwoRect, _plotBarWidth, _plotLabelHeight);
            }

            if (!_logoRect.IsEmpty)
            {
                // Banner bitmaps are placed at their own size inside the padding and are never
                // scaled.
                _logoTgt = new Rectangle(_logoRect.X + _sepLogoDesc, _logoRect.Y + _sepLogoDesc, _logoBmp.Width, _logoBmp.Height);
            }
            if (!_descRect.IsEmpty)
            {
                _descTgt = new Rectangle(_descRect.X + _sepLogoDesc, _descRect.Y + _sepLogoDesc, _descBmp.Width, _descBmp.Height);
            }
            if (!_infoRect.IsEmpty)
            {
                _infoTgt = new Rectangle(_infoRect.X + _sepLogoDesc, _infoRect.Y + _sepLogoDesc, _infoBmp.Width, _infoBmp.Height);
            }
            // Any non-empty target that reaches outside the output frame aborts the layout with an
            // exception; empty targets pass the check.
            if (!IsTargetRectangleValid(_videoAmplTgt))
            {
                throw new Exception("ExportVideo.LayoutExportFrame - Invalid _videoAmplTgt");
            }
            if (!IsTargetRectangleValid(_videoOrigTgt))
            {
                throw new Exception("ExportVideo.LayoutExportFrame - Invalid _videoOrigTgt");
            }
            if (!IsTargetRectangleValid(_plotOneTgt))
            {
                throw new Exception("ExportVideo.LayoutExportFrame - Invalid _plotOneTgt");
            }
            if (!IsTargetRectangleValid(_plotTwoTgt))
            {
                throw new Exception("ExportVideo.LayoutExportFrame - Invalid _plotTwoTgt");
            }
            if (!IsTargetRectangleValid(_logoTgt))
            {
                throw new Exception("ExportVideo.LayoutExportFrame - Invalid _logoTgt");
            }
            if (!IsTargetRectangleValid(_descTgt))
            {
                throw new Exception("ExportVideo.LayoutExportFrame - Invalid _descTgt");
            }
            if (!IsTargetRectangleValid(_infoTgt))
            {
                throw new Exception("ExportVideo.LayoutExportFrame - Invalid _descTgt");
            }
        }

        /// <summary>
        /// Lets callers learn where the two video images were placed in the output frame after
        /// layout.
        /// </summary>
        public void GetVideoTargets(out Rectangle videoAmplTgt, out Rectangle videoOrigTgt)
        {
            videoAmplTgt = _videoAmplTgt;
            videoOrigTgt = _videoOrigTgt;
        }

        /// <summary>
        /// Empty rectangles count as valid. Otherwise the rectangle must lie fully inside 0..width
        /// and 0..height, so the byte copy never writes past the frame buffer.
        /// </summary>
        private bool IsTargetRectangleValid(Rectangle destRect)
        {
            if (!destRect.IsEmpty)
            {
                if (destRect.Left < 0 || destRect.Top < 0 || destRect.Right > _outputWidth || destRect.Bottom > _outputHeight)
                {
                    return false; // arg reference or overrun
                }
            }
            return true;
        }

        /// <summary>
        /// Renders at the annotation container's current frame index, using the start-frame
        /// bitmaps.
        /// </summary>
        private byte[] RenderExportFrameBytes()
        {
            uint idx = _annotationContainer.CurrentFrameIndex;
            return RenderExportFrameBytes(idx);
        }

        private byte[] RenderExportFrameBytes(uint idx)
        {
            // Allocates 4 bytes per pixel. For example, 640*360*4 = 921,600 bytes;
            // ClearExportArray then sets every pixel to opaque black.
            byte[] imgBytes = new byte[_outputWidth * _outputHeight * (32 / 8)]; // all black
            RenderExportFrameBytes(ref imgBytes, idx, _startFrameAmplBmp, _startFrameOrigBmp);
            return imgBytes;
        }

        /// <summary>
        /// Composes one output frame by overwriting regions of the buffer in a fixed order: clear,
        /// amplified video, original video, plot one, plot two, logo, description, info. Later
        /// regions overwrite earlier ones where they overlap.
        /// </summary>
        private void RenderExportFrameBytes(ref byte[] imgBytes, uint idx, Bitmap amplBmp, Bitmap origBmp)
        {
            ClearExportArray(imgBytes);

            // amplified video
            if (!_videoAmplTgt.IsEmpty)
            {
                // A scratch bitmap at the target size receives the amplified image scaled to fill
                // it, so the later byte copy is one-to-one.
                Bitmap augAmplBmp = new Bitmap(_videoAmplTgt.Width, _videoAmplTgt.Height);
                Rectangle srcAmplRect = new Rectangle(0, 0, _videoAmplTgt.Width, _videoAmplTgt.Height);
                using (Graphics grfxAmpl = Graphics.FromImage(augAmplBmp))
                {
                    if (amplBmp != null)
                    {
                        grfxAmpl.DrawImage(amplBmp, srcAmplRect);
                    }
                    else
                    {
                        // With no amplified bitmap, the scratch bitmap keeps its initial zeroed
                        // pixels and only a trace line is written.
                        System.Diagnostics.Trace.WriteLine("Huh?");
                    }
                    // add legend
                    if (_includePhaseMap && _showPhaseMapLegend)
                    {
                        // The colour-wheel legend is drawn 10 px from the top-right corner of the
                        // amplified image. The generated Resources property deserializes a fresh
                        // image on each access, so disposing it here does not affect later frames.
                        Image img = Resources.color_wheel_100;
                        int legendX = srcAmplRect.Width - img.Width - 10;
                        int legendY = 10;
                        grfxAmpl.DrawImage(img, new Point(legendX, legendY));
                        img.Dispose();
                    }
                }
                BitmapIntoExportArray(augAmplBmp, imgBytes, _videoAmplTgt);
                augAmplBmp.Dispose();
            }

            // original video
            if (!_videoOrigTgt.IsEmpty)
            {
                // The original video is composed the same way as the amplified one, without a
                // legend.
                Bitmap augOrigBmp = new Bitmap(_videoOrigTgt.Width, _videoOrigTgt.Height);
                Rectangle srcOrigRect = new Rectangle(0, 0, _videoOrigTgt.Width, _videoOrigTgt.Height);
                using (Graphics grfxOrig = Graphics.FromImage(augOrigBmp))
                {
                    if (origBmp != null)
                    {
                        grfxOrig.DrawImage(origBmp, srcOrigRect);
                    }
                    else
                    {
                        System.Diagnostics.Trace.WriteLine("Huh?");
                    }
                }
                BitmapIntoExportArray(augOrigBmp, imgBytes, _videoOrigTgt);
                augOrigBmp.Dispose();
            }
            
            // plot 1
            if (!_plotOneTgt.IsEmpty && _plotOne != null && _plotOne.Plot != null && _plotOne.Plot.Width > 0 && _plotOne.Plot.Height > 0)
            {
                // The plot is drawn only when it has a non-empty target and a plot control with
                // positive size.
                Bitmap augPlotBmp = new Bitmap(_plotOneTgt.Width, _plotOneTgt.Height);

                using (Graphics grfxPlot = Graphics.FromImage(augPlotBmp))
                {
                    // plot orientation bar
                    SolidBrush lineCrossBrush = new SolidBrush(_roiForPlot.LineColor);
                    // The coloured bar spans the full cell height at the left, in the ROI's line
                    // colour.
                    Rectangle roiBarRect = new Rectangle(0, 0, _plotBarWidth, _plotOneTgt.Height);
                    grfxPlot.FillRectangle(lineCrossBrush, roiBarRect);
                    lineCrossBrush.Dispose();

                    // plot orientation background
                    SolidBrush stringBackgroundBrush = new SolidBrush(QuavirexPlotSetup.ColorPlotOrientBackground);
                    // The label strip runs across the top of the cell, to the right of the bar.
                    roiBarRect = new Rectangle(_plotBarWidth, 0, _plotOneTgt.Width - _plotBarWidth, _plotLabelHeight);   // use roiBarRect as it has lower left corner at 0,0 instead of moving with _plotBarWidth
                    grfxPlot.FillRectangle(stringBackgroundBrush, roiBarRect);
                    stringBackgroundBrush.Dispose();

                    // plot orientation display string
                    SolidBrush stringForegroundBrush = new SolidBrush(QuavirexPlotSetup.ColorPlotOrientForeground);
                    // The label is "name - orientation" when the ROI has a display name, otherwise
                    // just the orientation.
                    string plotLabel = (_roiForPlot.DisplayName != null && _roiForPlot.DisplayName.Length > 0 ? _roiForPlot.DisplayName + " - " + _plotOne.GetPlotOrientation() : _plotOne.GetPlotOrientation());
                    grfxPlot.DrawString(plotLabel, _fontPlotLbl, stringForegroundBrush, _plotBarWidth + _plotLabelBorder, _plotLabelBorder);
                    stringForegroundBrush.Dispose();

                    // The plot image fills what remains. For example, with a 33 px label strip, a
                    // 315x105 cell draws the plot into (10, 33, 305, 72).
                    Rectangle srcPlotRect = new Rectangle( _plotBarWidth, _plotLabelHeight, _plotOneTgt.Width - _plotBarWidth, _plotOneTgt.Height - _plotLabelHeight);
                    // The plot bitmap is fetched for the frame being rendered and disposed right
                    // after drawing.
                    Bitmap plotBmp = _plotOne.Plot.GetExportPlotBitmap(idx);

                    if (plotBmp != null)
                    {
                        grfxPlot.DrawImage(plotBmp, srcPlotRect);
                        plotBmp.Dispose();
                    }
                }

                BitmapIntoExportArray(augPlotBmp, imgBytes, _plotOneTgt);
                augPlotBmp.Dispose();
            }

            // plot 2
            if (!_plotTwoTgt.IsEmpty && _plotTwo != null && _plotTwo.Plot != null && _plotTwo.Plot.Width > 0 && _plotTwo.Plot.Height > 0)
            {
                // The second plot is composed exactly like the first, in its own cell.
                Bitmap augPlotBmp = new Bitmap(_plotTwoTgt.Width, _plotTwoTgt.Height);

                using (Graphics grfxPlot = Graphics.FromImage(augPlotBmp))
                {
                    // plot orientation bar
                    SolidBrush lineCrossBrush = new SolidBrush(_roiForPlot.LineColor);
                    Rectangle roiBarRect = new Rectangle(0, 0, _plotBarWidth, _plotTwoTgt.Height);
                    grfxPlot.FillRectangle(lineCrossBrush, roiBarRect);
                    lineCrossBrush.Dispose();

                    // plot orientation background
                    SolidBrush stringBackgroundBrush = new SolidBrush(QuavirexPlotSetup.ColorPlotOrientBackground);
                    roiBarRect = new Rectangle(_plotBarWidth, 0, _plotTwoTgt.Width - _plotBarWidth, _plotLabelHeight);   // use roiBarRect as it has lower left corner at 0,0 instead of moving with _plotBarWidth
                    grfxPlot.FillRectangle(stringBackgroundBrush, roiBarRect);
                    stringBackgroundBrush.Dispose();

                    // plot orientation display string
                    SolidBrush stringForegroundBrush = new SolidBrush(QuavirexPlotSetup.ColorPlotOrientForeground);
                    string plotLabel = (_roiForPlot.DisplayName != null && _roiForPlot.DisplayName.Length > 0 ? _roiForPlot.DisplayName + " - " + _plotTwo.GetPlotOrientation() : _plotTwo.GetPlotOrientation());
                    grfxPlot.DrawString(plotLabel, _fontPlotLbl, stringForegroundBrush, _plotBarWidth + _plotLabelBorder, _plotLabelBorder);
                    stringForegroundBrush.Dispose();

                    Rectangle srcPlotRect = new Rectangle(_plotBarWidth, _plotLabelHeight, _plotTwoTgt.Width - _plotBarWidth, _plotTwoTgt.Height - _plotLabelHeight);
                    Bitmap plotBmp = _plotTwo.Plot.GetExportPlotBitmap(idx);

                    if (plotBmp != null)
                    {
                        grfxPlot.DrawImage(plotBmp, srcPlotRect);
                        plotBmp.Dispose();
                    }
                }

                BitmapIntoExportArray(augPlotBmp, imgBytes, _plotTwoTgt);
                augPlotBmp.Dispose();
            }

            // logo
            if (!_logoTgt.IsEmpty)
            {
                // The prebuilt banner bitmaps are copied directly at their own size.
                BitmapIntoExportArray(_logoBmp, imgBytes, _logoTgt);
            }

            // desc
            if (!_descTgt.IsEmpty)
            {
                BitmapIntoExportArray(_descBmp, imgBytes, _descTgt);
            }

            // info
            if (!_infoTgt.IsEmpty)
            {
                BitmapIntoExportArray(_infoBmp, imgBytes, _infoTgt);
            }
        }

        /// <summary>
        /// Produces a preview Bitmap of the current frame. The byte copy assumes a stride of
        /// width*4, which holds for a 32-bit format.
        /// </summary>
        public Bitmap RenderExportFrameBitmap()
        {
            byte[] bytes = RenderExportFrameBytes();
            Bitmap bmp = new Bitmap(_outputWidth, _outputHeight, PixelFormat.Format32bppArgb);
            Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            IntPtr ptr = bmpData.Scan0;
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, ptr, bytes.Length);
            bmp.UnlockBits(bmpData);
            return bmp;
        }

        /// <summary>
        /// Draws coloured placeholder blocks and captions for each cell and target instead of real
        /// content, showing the computed layout.
        /// </summary>
        public Bitmap TestRenderExportFrameBitmap()
        {
            Bitmap bmp = new Bitmap(_outputWidth, _outputHeight, PixelFormat.Format32bppArgb);
            using (Graphics grfx = Graphics.FromImage(bmp))
            {
                Font fnt = new Font("Arial", 48);
                SolidBrush brushBlk = new SolidBrush(Color.Black);
                SolidBrush brushRed = new SolidBrush(Color.Red);
                SolidBrush brushGrn = new SolidBrush(Color.Green);
                SolidBrush brushBlu = new SolidBrush(Color.Blue);
                SolidBrush brushPnk = new SolidBrush(Color.Pink);
                SolidBrush brushGrnLite = new SolidBrush(Color.LightGreen);
                SolidBrush brushBluLite = new SolidBrush(Color.LightBlue);
                grfx.FillRectangle(brushBlk, new Rectangle(0, 0, _outputWidth, _outputHeight));
                if (!_videoPanelRect.IsEmpty)
                {
                    grfx.FillRectangle(brushGrn, _videoPanelRect);

                    // video frames
                    if (!_videoAmplRect.IsEmpty)
                    {
                        grfx.FillRectangle(brushGrnLite, _videoAmplTgt);
                        DrawingTools.DrawCenteredTextInRect(grfx, "Frm Ampl", fnt, brushBlk, _videoAmplTgt);
                    }
                    if (!_videoOrigRect.IsEmpty)
                    {
                        grfx.FillRectangle(brushGrnLite, _videoOrigTgt);
                        DrawingTools.DrawCenteredTextInRect(grfx, "Frm Orig", fnt, brushBlk, _videoOrigTgt);
                    }
                }

                if (!_plotPanelRect.IsEmpty)
                {
                    grfx.FillRectangle(brushBlu, _plotPanelRect);

                    if (!_plotOneRect.IsEmpty)
                    {
                        grfx.FillRectangle(brushBluLite, _plotOneTgt);
                        DrawingTools.DrawCenteredTextInRect(grfx, "Plot 1", fnt, brushBlk, _plotOneTgt);
                    }
                    if (!_plotTwoRect.IsEmpty)
                    { 
                        grfx.FillRectangle(brushBluLite, _plotTwoTgt);
                        DrawingTools.DrawCenteredTextInRect(grfx, "Plot 2", fnt, brushBlk, _plotTwoRect);
                    }
                }

                if (!_logoRect.IsEmpty)
                {
                    grfx.FillRectangle(brushRed, _logoRect);
                    grfx.FillRectangle(brushPnk, _logoTgt);
                    DrawingTools.DrawCenteredTextInRect(grfx, "Logo", fnt, brushBlk, _logoTgt);
                }
                if (!_descRect.IsEmpty)
                {
                    grfx.FillRectangle(brushRed, _descRect);
                    grfx.FillRectangle(brushPnk, _descTgt);
                    DrawingTools.DrawCenteredTextInRect(grfx, "Desc", fnt, brushBlk, _descTgt);
                }
            }
            return bmp;
        }

        // sets up target array with amplified bmp
        // amplBmp is size of amplification export rectangle
        private void BitmapIntoExportArray(Bitmap bmp, byte[] imgBytes, Rectangle destRect)
        {
            // The whole destination must fit inside the output frame, otherwise an
            // ArgumentException is thrown before any byte is written.
            if (destRect.Left < 0 || destRect.Top < 0 || destRect.Right > _outputWidth || destRect.Bottom > _outputHeight)
            {
                throw new ArgumentException("BitmapIntoExportArray - destRect not within image boundary");
            }
            // Byte offset of the destination's left edge within a row. For example, x = 325 gives
            // 1300 bytes.
            int horzOffset = destRect.X * 4;     // 4 bytes per pixel

            // simplest way to "extract" original source pixels irrespective of format: save as .bmp, skip 54-byte header and discard alpha channel
            byte[] bmpBytes;
            // Saving to BMP turns any source pixel format into a plain byte array. The indexing
            // below reads 4 bytes per pixel starting right after the 54-byte header.
            using( MemoryStream ms = new MemoryStream() )
            {
                bmp.Save( ms, System.Drawing.Imaging.ImageFormat.Bmp );
                bmpBytes = ms.ToArray();
            }

            // The loop indexes the source as srcW*4 bytes per row, so the bitmap's width and
            // height must match the destination rectangle's size.
            int srcH = bmp.Height;
            int srcW = bmp.Width;

            // BMP bottom-up to regular top-down
            System.Threading.Tasks.Parallel.For(0, srcH, (int i, System.Threading.Tasks.ParallelLoopState loopState) =>
            {
                // BMP rows are stored bottom-up, so file row i holds source row srcH-1-i.
                int y = srcH - i - 1;
                for (int j = 0; j < srcW; ++j)
                {
                    int bmpIdx = (i * srcW + j) * 4 + BMP_HEADER_BYTES;
                    // The export buffer is filled bottom-up: image row destRect.Y + y lands in
                    // buffer row _outputHeight-1-destRect.Y-y. For example, with a 360 px output
                    // and destRect.Y = 20, source row 0 goes to buffer row 339.
                    int expIdx = ((_outputHeight - 1 - y - destRect.Y) * _outputWidth + j) * 4 + horzOffset;
                    if( expIdx >= 0 || expIdx < imgBytes.Length - 4 )
                    {
                        imgBytes[expIdx] = bmpBytes[bmpIdx];
                        imgBytes[expIdx + 1] = bmpBytes[bmpIdx + 1];
                        imgBytes[expIdx + 2] = bmpBytes[bmpIdx + 2];
                        imgBytes[expIdx + 3] = bmpBytes[bmpIdx + 3];
                    }
                }
            });
        }

        /// <summary>
        /// Same copy as BitmapIntoExportArray, but each source row y is written to buffer row
        /// destRect.Y + y, so the result is top-down. It performs no bounds check on the
        /// destination.
        /// </summary>
        private void BitmapIntoExportArrayFlipVert(Bitmap bmp, byte[] imgBytes, Rectangle destRect)
        {
            int horzOffset = destRect.X * 4;     // 4 bytes per pixel

            // simplest way to "extract" original source pixels irrespective of format: save as .bmp, skip 54-byte header and discard alpha channel
            byte[] bmpBytes;
            using( MemoryStream ms = new MemoryStream() )
            {
                bmp.Save( ms, System.Drawing.Imaging.ImageFormat.Bmp);
                bmpBytes = ms.ToArray();
            }

            int srcH = bmp.Height;
            int srcW = bmp.Width;

            // BMP bottom-up to regular top-down
            System.Threading.Tasks.Parallel.For(0, srcH, (int i, System.Threading.Tasks.ParallelLoopState loopState) =>
            {
                int y = srcH - i - 1;
                for (int j = 0; j < srcW; ++j)
                {
                    int bmpIdx = (i * srcW + j) * 4 + BMP_HEADER_BYTES;
                    int expIdx = ((y + destRect.Y) * _outputWidth + j) * 4 + horzOffset;
                    imgBytes[expIdx] = bmpBytes[bmpIdx];
                    imgBytes[expIdx + 1] = bmpBytes[bmpIdx + 1];
                    imgBytes[expIdx + 2] = bmpBytes[bmpIdx + 2];
                    imgBytes[expIdx + 3] = bmpBytes[bmpIdx + 3];
                }
            });
        }

        /// <summary>
        /// Black-fill imgBytes for a new frame render.
        /// </summary>
        private void ClearExportArray(byte[] imgBytes)
        {
            // Writes opaque black in B, G, R, A byte order. Each parallel iteration fills one row,
            // so no two iterations touch the same bytes.
            System.Threading.Tasks.Parallel.For(0, _outputHeight, (int i, System.Threading.Tasks.ParallelLoopState loopState) =>
            {
                // start with black
                for (int j = 0; j < _outputWidth; ++j)
                {
                    int exportIdx = (i * _outputWidth + j) * 4;
                    imgBytes[exportIdx] = 0;    // B
                    imgBytes[exportIdx + 1] = 0;    // G
                    imgBytes[exportIdx + 2] = 0;    // R
                    imgBytes[exportIdx + 3] = 255;    //A
                }
            });
        }

        #endregion

        /// <summary>
        /// Start an export operation in a background thread.
        /// </summary>
        /// <param name="exportFile"></param>
        /// <param name="exportType"></param>
        /// <param name="videoLayout"></param>
        /// <param name="includePlot"></param>
        /// <param name="roiForPlot"></param>
        /// <param name="plotType"></param>
        /// <param name="plotLayout"></param>
        /// <param name="videoToPlotLayout"></param>
        /// <param name="includeDesc"></param>
        /// <param name="includeInfo"></param>
        /// <param name="includeLogo"></param>
        /// <param name="exportVideoSize"></param>
        /// <param name="exportVideoBitrate"></param>
        /// <param name="includeMotionMap"></param>
        /// <param name="includePhaseMap"></param>
        /// <param name="showPhaseMapLegend"></param>
        /// <param name="exportExtension"></param>
        /// <param name="includeRois">Previously included Rois for Export, used in testing</param>
        public void PerformExport(string exportFile, enExportType exportType, enOrientation videoLayout, bool includePlot, Roi roiForPlot, enPlotType plotType, enPlotLayout plotLayout, enOrientation videoToPlotLayout, bool includeDesc, bool includeInfo, bool includeLogo, enExportVideoSize exportVideoSize, enExportVideoBitrate exportVideoBitrate, bool includeMotionMap, bool includePhaseMap, bool showPhaseMapLegend, enExportExtension exportExtension, List<Roi> includeRois = null)
        {
            // remember choices for future operations that don't involve re-prompting the user
            _exportFile = exportFile;
            // The choices are stored so that the worker threads and the completion handler can
            // read them.
            _includeDesc = includeDesc;
            _includeInfo = includeInfo;
            _includeLogo = includeLogo;

            _exportType = exportType;
            _videoLayout = videoLayout;
            _includePlot = includePlot;
            _roiForPlot = roiForPlot;
            _videoToPlotLayout = videoToPlotLayout;
            _includeMotionMap = includeMotionMap;
            _includePhaseMap = includePhaseMap;
            _exportExtension = exportExtension;
            _includeRois = includeRois;

            // LayoutExportFrame, called below with the raw plotType and plotLayout, overwrites
            // _plotType and _plotOrientation with its own mapping.
            _plotType = PlotType.Unspecified;
            if (plotType == enPlotType.Orbit)
            {
                _plotType = PlotType.Orbit;
            }
            else if (plotType == enPlotType.Spectrum)
            {
                _plotType = PlotType.Spectrum;
            }
            else if (plotType == enPlotType.Waveform)
            {
                _plotType = PlotType.Waveform;
            }
            else if (plotType == enPlotType.Transient)
            {
                _plotType = PlotType.Transient;
            }
            else if (plotType == enPlotType.Path)
            {
                _plotType = PlotType.Path;
            }
            _plotLayout = plotLayout;
            _plotOrientation = PlotOrientation.Unspecified;
            if (_plotLayout == enPlotLayout.SingleX)
            {
                _plotOrientation = PlotOrientation.X;
            }
            else if (_plotLayout == enPlotLayout.SingleY)
            {
                _plotOrientation = PlotOrientation.Y;
            }

            // clear export command queues
            _readQueue.Clear();
            _amplifiedQueue.Clear();
            _reformattedQueue.Clear();

            // Setup ProgressBar
            _currentPercentComplete = 0;
            // Resetting the stored percentage lets UpdateProgress report again from the first
            // frame.
            progressBarExport.Value = _currentPercentComplete;

            #region Determine the layout of the export frame
            // The overlay and legend flags come from the fields, meaning from the previous
            // LayoutExportFrame call, because PerformExport takes no parameters for them.
            LayoutExportFrame(_exportType, _videoLayout, _includePlot, _roiForPlot, plotType, _showPlotOvlys, _showPlotLegend, plotLayout, _videoToPlotLayout
                , _includeDesc, _includeInfo, _includeLogo, exportVideoSize, exportVideoBitrate
                , includeMotionMap, includePhaseMap, showPhaseMapLegend
                            );
            #endregion

            // check for export directory
            if (!Directory.Exists(_appSettingsShared.VideoDirectory))
            {
                // If the folder is missing but its drive root exists, the folder is created. If
                // the root is missing too, the export ends with a Cancel result before any file or
                // worker is started.
                string path = Path.GetPathRoot(_appSettingsShared.VideoDirectory);
                if (!Directory.Exists(path))
                {
                    MessageBox.Show("Drive " + path + " not found or inaccessible.  Please go to settings menu and verify specified Export Folder.", "Export Folder Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DialogResult = DialogResult.Cancel;
                    return;
                }
                else
                {
                    Directory.CreateDirectory(_appSettingsShared.VideoDirectory);
                }
            }

            // throttle requestedSpeed down to max supported playback speed
            if( _requestedExportSpeed < MAX_PLAYBACK_SPEED )
            {
                // Speeds below 25 are used as the playback rate; anything from 25 up is played at
                // 25.
                _actualExportSpeed = _requestedExportSpeed;
            }
            else
            {
                _actualExportSpeed = 25;
            }


            if( _requestedExportSpeed <= _actualExportSpeed )
            {
                // A higher requested speed skips frames instead of playing faster. For example,
                // 100 requested against 25 actual gives a step of 4.0, and 30 requested gives 1.2.
                _frameDelta = 1.0;
            }
            else
            {
                _frameDelta = _requestedExportSpeed / _actualExportSpeed;
            }
            // The frame count is truncated. For example, frames 0 to 999 with a step of 4 give
            // 999/4 = 249.75, so 249 frames.
            _expectedFrames = (uint)((_endFrame - _startFrame) / (_frameDelta));

            // The output file's extension is forced to match the chosen format.
            string extension = exportExtension == enExportExtension.Mp4 ? "mp4" : "gif";
            if (!string.Equals(Path.GetExtension(_exportFile), extension, StringComparison.OrdinalIgnoreCase))
            {
                _exportFile = Path.ChangeExtension(_exportFile, extension);
            }
            byte success = 0;
            if (exportExtension == enExportExtension.Mp4)
            {
                // The MP4 encoder is opened with the output size, the capped speed as frame rate
                // and the chosen bitrate; a non-zero return means failure.
                success = _recordingExport.InitializeExport(_exportFile, (uint)_outputWidth, (uint)_outputHeight, (uint)_actualExportSpeed, (uint)_outputBitrate, false);
            }
            else
            {
                // The GIF exporter may adjust the frame count and step, so both are read back
                // before the workers start.
                success = _gifExport.InitializeExport(_exportFile, _actualExportSpeed, _expectedFrames, exportVideoBitrate, exportVideoSize, _frameDelta);
                _expectedFrames = _gifExport.GifExpectedFrames;
                _frameDelta = _gifExport.GifFrameDelta;
            }
            // On failure no worker is started and the dialog is never shown.
            if (success != 0)
            {
                MessageBox.Show("Error initializing recording.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // A worker counts as started only if RunWorkerAsync returned normally. It throws
            // InvalidOperationException while the worker is busy, and the empty catch leaves the
            // flag false.
            bool readThreadStarted = false;
            bool amplifyThreadStarted = false;
            bool reformatThreadStarted = false;
            bool threadStarted = false;

            #region Start operations (and reset progress bar)
            try
            {
                // Tell the background worker to start the amplification operation.
                // This will call AmplifyFrames()...
                for (int i = 0; i < 5; ++i)
                {
                    // Each worker gets up to five attempts, 250 ms apart. All four run
                    // concurrently, coupled only through the queues.
                    if (!_readThread.IsBusy || !_readThread.CancellationPending)
                    {
                        _readThread.RunWorkerAsync();
                        readThreadStarted = true;
                        break;
                    }
                    else
                    {
                        Thread.Sleep(250);
                    }
                }
                for (int i = 0; i < 5; ++i)
                {
                    if (!_amplifyThread.IsBusy || !_amplifyThread.CancellationPending)
                    {
                        _amplifyThread.RunWorkerAsync();
                        amplifyThreadStarted = true;
                        break;
                    }
                    else
                    {
                        Thread.Sleep(250);
                    }
                }
                for (int i = 0; i < 5; ++i)
                {
                    if (!_reformatThread.IsBusy || !_reformatThread.CancellationPending)
                    {
                        _reformatThread.RunWorkerAsync();
                        reformatThreadStarted = true;
                        break;
                    }
                    else
                    {
                        Thread.Sleep(250);
                    }
                }
                for (int i = 0; i < 5; ++i)
                {
                    if (!_exportThread.IsBusy || !_exportThread.CancellationPending)
                    {
                        _exportThread.RunWorkerAsync();
                        threadStarted = true;
                        break;
                    }
                    else
                    {
                        Thread.Sleep(250);
                    }
                }
            }
            catch( Exception )
            {
            }
            #endregion

            // ShowDialog blocks here until the completion handler sets DialogResult, which ends
            // the modal loop.
            if( readThreadStarted && amplifyThreadStarted && reformatThreadStarted && threadStarted )
                {
                ShowDialog();
            }
            else
            {
                // If any worker failed to start, those that did start are asked to cancel.
                CleanupWorkers();
                MessageBox.Show("Problem initiating mp4 export.  Please wait a few seconds and try again.", "Export Initialization Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Fill read queue with images in background thread.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReadFrames(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The sender is the read worker, whose cancellation flag is polled once per frame.
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;

            // Pre-allocate lists outside loop to reduce GC pressure
            List<ReadContainer> newItems = new List<ReadContainer>();

            for (uint i = 0; i < _expectedFrames; ++i)
            {
                // Every stage computes the same index sequence. Math.Round uses
                // round-half-to-even, so with step 1.5 from 0, index 1.5 becomes 2 and index 4.5
                // becomes 4.
                uint idx = (uint)Math.Round(_startFrame + (_frameDelta * i));

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                newItems.Clear();   // Reuse existing list

                DateTime frameTime;
                ushort[] imgToAmplify;
                // Amplified-only output reads just the amplification input and stores null for the
                // original bytes.
                if( _exportType == enExportType.OnlyAmplifiedImage )
                {
                    _imageFileAccess.ReadImage(idx, _recProps, out frameTime, out imgToAmplify, false);

                    newItems.Add(new ReadContainer(idx, frameTime, imgToAmplify
                        , null    // unloaded
                        ));
                }
                else    // we also need the original bitmap
                {
                    byte[] origBytes;
                    // Both-videos output also reads the original image bytes, which the amplify
                    // stage passes on as the original video.
                    _imageFileAccess.ReadImage(idx, _recProps, out frameTime, out imgToAmplify, true, out origBytes, false, false);
                    
                    newItems.Add(new ReadContainer(idx, frameTime, imgToAmplify, origBytes));
                }

                foreach (ReadContainer item in newItems)
                {
                    // Items are enqueued one at a time under the queue lock.
                    lock (_readQueue) _readQueue.Enqueue(item);
                }

                // Wait if queue too large
                while (_readQueue.Count > MAX_QUEUE_SIZE && !worker.CancellationPending)
                {
                    // Back-pressure: the reader sleeps 100 ms at a time while more than 200 frames
                    // are queued, unless cancellation is requested.
                    Thread.Sleep(DEFAULT_AUX_HEIGHT);
                }
            }
        }

        /// <summary>
        /// Amplify regions in background thread.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AmplifyFrames(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Takes one read item per expected frame and produces exactly one amplified item for
            // it, so the queues stay in frame order.
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;

            for (uint i = 0; i < _expectedFrames; ++i)
            {
                // The index matches the dequeued item's index because both stages walk the same
                // sequence through a FIFO queue. It is used only to choose the reference frame.
                uint idx = (uint)Math.Round(_startFrame + (_frameDelta * i));
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // If read list empty, sleep and wait for next interval
                while (_readQueue.Count == 0)
                {
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // Polls every 25 ms for input and checks for cancellation on each pass.
                    Thread.Sleep(25);
                }

                // Dequeue next item
                ReadContainer item;
                lock (_readQueue) item = _readQueue.Dequeue();

                if (item != null)
                {
                    ushort[] imgToAmplify = item.ReadBytes_12;
                    ushort[] refFrame = null;
                    // Inside the amplification range, the reference is the per-frame transient
                    // reference if transient amplification is active, else the fixed reference,
                    // else the frame itself. Outside the range, null is passed.
                    if (idx >= _ampStartFrame && idx <= _ampEndFrame)
                    {
                        if (_prf.TransientAmplificationActive)
                        {
                            refFrame = _prf.TransientReferenceFrame((int)idx);
                        }
                        else if (_ampRefFrame != null)
                        {
                            refFrame = _ampRefFrame;
                        }
                        else
                        {
                            refFrame = imgToAmplify;
                        }
                    }

                    // calculate the raw bytes, but save as a bitmap if the source is bayer data
                    AmplifiedContainer amplifiedFrame = null;
                    // Bayer recordings produce colour Image objects; the original colour image is
                    // converted only when both videos are exported.
                    if (_recProps.IsBayerImages)
                    {
                        Image origImage = null;
                        if (_exportType == enExportType.BothVideos)
                        {
                            origImage = LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToColorImage(_recProps.Width, _recProps.Height, (int)_recProps.FrameOrientationApplied, imgToAmplify);
                        }
                        Image amplImage = null;
                        ushort[] amplifiedImg = new ushort[imgToAmplify.Length];
                        // With a region mask, only that region is amplified; otherwise the whole
                        // frame is.
                        if (_amplifyRegion != null)
                        {
                            amplImage = AmplificationUtility.CalculateAmplifiedRegionFrameColor(_recProps.Width, _recProps.Height, imgToAmplify, refFrame, _amplifyRegion, _ampFactor, _brightnessLevel, _recProps.Threshold_Low, _recProps.Threshold_High, _recProps.FrameOrientationApplied, amplifiedImg);
                        }
                        else
                        {
                            amplImage = AmplificationUtility.CalculateAmplifiedFrameColor(_recProps.Width, _recProps.Height, imgToAmplify, refFrame, _ampFactor, _brightnessLevel, _recProps.Threshold_Low, _recProps.Threshold_High, _recProps.FrameOrientationApplied, amplifiedImg, true);
                        }
                        amplifiedFrame = new AmplifiedContainer(item.Index, item.Date, origImage, amplImage);
                    }
                    else
                    {
                        byte[] amplFrame;
                        if (_amplifyRegion != null)
                        {
                            amplFrame = AmplificationUtility.CalculateAmplifiedRegionFrame(_recProps.Width, _recProps.Height, imgToAmplify, refFrame, _amplifyRegion, _ampFactor, _brightnessLevel, _recProps.Threshold_Low, _recProps.Threshold_High);
                        }
                        else
                        {
                            amplFrame = AmplificationUtility.CalculateAmplifiedFrame(_recProps.Width, _recProps.Height, imgToAmplify, refFrame, _ampFactor, _brightnessLevel, _recProps.Threshold_Low, _recProps.Threshold_High, true);
                        }
                        // Mono recordings carry byte arrays; the original video uses the 8-bit
                        // bytes from the read stage.
                        amplifiedFrame = new AmplifiedContainer(item.Index, item.Date, item.ReadBytes_8, amplFrame);
                    }

                    lock (_amplifiedQueue) _amplifiedQueue.Enqueue(amplifiedFrame);
                }

                // Wait if Export queue too large
                while (_amplifiedQueue.Count > MAX_QUEUE_SIZE && !worker.CancellationPending)
                {
                    // Back-pressure on the amplified queue works the same way as in the read
                    // stage.
                    Thread.Sleep(DEFAULT_AUX_HEIGHT);
                }
            }
        }

        /// <summary>
        /// Composes each amplified item into a complete output frame buffer, using the layout
        /// computed by LayoutExportFrame.
        /// </summary>
        private void ReformatFrames(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;

            for (uint i = 0; i < _expectedFrames; ++i)
            {
                // The index is passed to the renderer so the plots draw the matching frame.
                uint idx = (uint)Math.Round(_startFrame + (_frameDelta * i));

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // If amplify list empty, sleep and wait for next interval
                while (_amplifiedQueue.Count == 0)
                {
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    Thread.Sleep(25);
                }

                // Dequeue next item
                AmplifiedContainer item;
                lock (_amplifiedQueue) item = _amplifiedQueue.Dequeue();

                if (item != null)
                {
                    // A fresh buffer is made for each frame, because the queued buffer is handed
                    // on to the export stage.
                    byte[] outputFrom = new byte[_outputWidth * _outputHeight * (32 / 8)];  // black initial content

                    // convert amplified bitmap (calculated color or converted mono)
                    Bitmap amplBmp, origBmp, amplBmpFull;
                    // The crop-dialog full-size bitmap is not needed here, so it is not built.
                    PrepareFrameBitmaps(item, out amplBmp, out origBmp, false, out amplBmpFull);

                    RenderExportFrameBytes(ref outputFrom, idx, amplBmp, origBmp);
                    // Both per-frame bitmaps are disposed once their pixels have been copied into
                    // the buffer.
                    amplBmp.Dispose();
                    origBmp?.Dispose();

                    lock (_reformattedQueue) _reformattedQueue.Enqueue(outputFrom);
                }

                // Wait if Export queue too large
                while (_reformattedQueue.Count > MAX_QUEUE_SIZE && !worker.CancellationPending)
                {
                    // Back-pressure on the reformatted queue, which holds the largest items at
                    // width*height*4 bytes each.
                    Thread.Sleep(DEFAULT_AUX_HEIGHT);
                }
            }
        }

        /// <summary>
        /// Reads and amplifies one frame synchronously with the same reference-frame rules as the
        /// amplify stage. It always reads the original bytes, whatever the export type.
        /// </summary>
        public AmplifiedContainer ReadAndAmplifyFrame(uint idx)
        {
            DateTime frameTime;
            ushort[] imgToAmplify;
            byte[] origBytes;
            _imageFileAccess.ReadImage(idx, _recProps, out frameTime, out imgToAmplify, true, out origBytes, false, false);
                    
            // Outside the amplification range the reference stays null; inside, transient, fixed
            // and self references are tried in that order.
            ushort[] refFrame = null;
            if (idx >= _ampStartFrame && idx <= _ampEndFrame)
            {
                if (_prf.TransientAmplificationActive)
                {
                    refFrame = _prf.TransientReferenceFrame((int)idx);
                }
                else if (_ampRefFrame != null)
                {
                    refFrame = _ampRefFrame;
                }
                else
                {
                    refFrame = imgToAmplify;
                }
            }

            // calculate the raw bytes, but save as a bitmap if the source is bayer data
            AmplifiedContainer amplifiedFrame = null;
            // Bayer data yields colour images, and the original image is built only for
            // both-videos export; mono data yields byte arrays.
            if (_recProps.IsBayerImages)
            {
                Image origImage = null;
                if (_exportType == enExportType.BothVideos)
                {
                    origImage = LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToColorImage(_recProps.Width, _recProps.Height, (int)_recProps.FrameOrientationApplied, imgToAmplify);
                }
                Image amplImage = null;
                ushort[] amplifiedImg = new ushort[imgToAmplify.Length];
                if (_amplifyRegion != null)
                {
                    amplImage = AmplificationUtility.CalculateAmplifiedRegionFrameColor(_recProps.Width, _recProps.Height, imgToAmplify, refFrame, _amplifyRegion, _ampFactor, _brightnessLevel, _recProps.Threshold_Low, _recProps.Threshold_High, _recProps.FrameOrientationApplied, amplifiedImg);
                }
                else
                {
                    amplImage = AmplificationUtility.CalculateAmplifiedFrameColor(_recProps.Width, _recProps.Height, imgToAmplify, refFrame, _ampFactor, _brightnessLevel, _recProps.Threshold_Low, _recProps.Threshold_High, _recProps.FrameOrientationApplied, amplifiedImg, true);
                }
                amplifiedFrame = new AmplifiedContainer(idx, frameTime, origImage, amplImage);
            }
            else
            {
                byte[] amplFrame;
                if (_amplifyRegion != null)
                {
                    amplFrame = AmplificationUtility.CalculateAmplifiedRegionFrame(_recProps.Width, _recProps.Height, imgToAmplify, refFrame, _amplifyRegion, _ampFactor, _brightnessLevel, _recProps.Threshold_Low, _recProps.Threshold_High);
                }
                else
                {
                    amplFrame = AmplificationUtility.CalculateAmplifiedFrame(_recProps.Width, _recProps.Height, imgToAmplify, refFrame, _ampFactor, _brightnessLevel, _recProps.Threshold_Low, _recProps.Threshold_High, true);
                }
                amplifiedFrame = new AmplifiedContainer(idx, frameTime, origBytes, amplFrame);
            }

            return amplifiedFrame;
        }

        // call prior to init export and prior to crop dialog to setup the active ROI set for overlays
        public void FindActiveROIs(Roi roiForPlot, enPlotType plotType, enPlotLayout plotLayout, bool showPlotOvlys)
        {
            // Builds the ROI set whose overlays must appear in the export. If it differs from the
            // current set, the set is replaced and the start-frame bitmaps are rebuilt.
            List<Roi> tempList = new List<Roi>();

            // include active ROI if showMotionVectors true, plus all active OverlaidPlot ROIs assoc. with full annotations
            List<Roi> lroi = _annotationContainer.GetROIs();
            foreach (Roi r in lroi)
            {
                // Visible ROIs are included when motion vectors are shown; visible TransPath ROIs
                // are always included.
                if (!r.Hidden && (_annotationContainer.ShowMotionVectors || r.CalculationMode == enROICalculationMode.TransPath))
                {
                    tempList.Add(r);
                }
            }

            // include source ROIs for exported plot annotations
            List<Annotation> lant = _annotationContainer.GetPlotAnnotations();
            // Plot annotations with no ROI or a hidden ROI are removed from the returned list. The
            // index steps back after each removal so the next element is not skipped.
            for (int i = 0; i < lant.Count; ++i)
            {
                if (((PlotAnnotation)(object)lant[i]).RegionOfInterest == null || ((PlotAnnotation)(object)lant[i]).RegionOfInterest.Hidden)
                {
                    lant.RemoveAt(i);
                    --i;
                }
            }
            // Each remaining annotation adds its ROI once, plus every visible ROI named as an
            // overlay source in that annotation's plot.
            foreach (PlotAnnotation pa in lant)
            {
                if (!tempList.Contains(pa.RegionOfInterest))
                {
                    tempList.Add(pa.RegionOfInterest);
                }

                // also include source ROI info for overlays within the exported plot annotations
                if (pa.RegionOfInterest.PlotDetails != null)
                {
                    PlotOverlayDetails pod = pa.RegionOfInterest.PlotDetails.GetPlotOverlayDetails(pa.PlotType, pa.PlotDirection);
                    if (pod != null)
                    {
                        foreach (OverlayTraceDetails otd in pod.OverlayTraces)
                        {
                            foreach (Roi r in lroi)
                            {
                                // Sources are matched by ROI name, and the search stops at the
                                // first visible match whether or not it was already in the set.
                                if (!r.Hidden && r.Name == otd.SourceRoiName)   // docked Roi
                                {
                                    if (tempList.Contains(r))
                                    {
                                        break;
                                    }
                                    tempList.Add(r);
                                    break;
                                }
                            }
                        }
                    }
                }

            }

            // also include source ROI info for overlays within the selected exported plot
            if (roiForPlot != null)
            {
                // The ROI chosen for the exported plot is always part of the set.
                if (!tempList.Contains(roiForPlot))
                {
                    tempList.Add(roiForPlot);
                }

                // also include source ROI info for overlays within the current, active exported plot
                if (roiForPlot.PlotDetails != null && _showPlotOvlys)
                {
                    PlotType[] plotTypes;
                    PlotOrientation[] plotOrientations;
                    // Expands the plot type and layout into parallel arrays of types and
                    // orientations, one entry per plot in the layout.
                    EnumHelper.ToPlotTypeAndOrientation(plotType, plotLayout, out plotTypes, out plotOrientations);
                    for(int plotIndex = 0; plotIndex < plotTypes.Length; ++plotIndex)
                    {
                        PlotOverlayDetails pod = roiForPlot.PlotDetails.GetPlotOverlayDetails(plotTypes[plotIndex], plotOrientations[plotIndex]);
                        if (pod != null)
                        {
                            foreach (OverlayTraceDetails otd in pod.OverlayTraces)
                            {
                                foreach (Roi r in lroi)
                                {
                                    if (!r.Hidden && r.Name == otd.SourceRoiName)   // docked Roi
                                    {
                                        if (tempList.Contains(r))
                                        {
                                            break;
                                        }
                                        tempList.Add(r);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Two sets count as equal when they have the same count and every new ROI is in the
            // old list, ignoring order. For example, {A, B} against {B, A} is no change, but {A,
            // B} against {A, C} is a change.
            bool noChange = tempList.Count == _activeROIs.Count;
            if (noChange)
            {
                foreach (Roi r in tempList)
                {
                    if (!_activeROIs.Contains(r))
                    {
                        noChange = false;
                        break;
                    }
                }
            }
            if (!noChange)
            {
                _activeROIs = tempList;
                // Rebuilding re-reads and re-amplifies the start frame, so it runs only when the
                // set actually changed.
                PrepareStartFrameBitmaps();
            }
        }

        // cropDlg allows for presentation / setup BEFORE active ROI set is known
        public void SetActiveROIs(List<Roi> actROIs)
        {
            // Replaces the list reference without rebuilding the start-frame bitmaps.
            _activeROIs = actROIs;
        }

        /// <summary>
        /// Refreshes the start-frame amplified, original and uncropped annotated bitmaps from a
        /// fresh read of _startFrame.
        /// </summary>
        public void PrepareStartFrameBitmaps()
        {
            _startFrameData = ReadAndAmplifyFrame( _startFrame );
            PrepareFrameBitmaps(_startFrameData, out _startFrameAmplBmp, out _startFrameOrigBmp, true, out _cropDlgAmplBmp);
        }

        /// <summary>
        /// Returns the annotated start frame from PrepareStartFrameBitmaps, or null before it has
        /// run.
        /// </summary>
        public Bitmap CurrExpAmplImage { get { return _cropDlgAmplBmp; } }

        /// <summary>
        /// Turns one amplified item into display bitmaps in a fixed order: base image, motion or
        /// phase overlay, grid, annotation, stereo clipping, and finally the original image.
        /// </summary>
        public void PrepareFrameBitmaps(AmplifiedContainer ac, out Bitmap amplBmp, out Bitmap origBmp, bool includeAmplFull, out Bitmap amplBmpFull  )
        {
            amplBmp = null;
            origBmp = null;
            amplBmpFull = null;

            // amplified video
            Bitmap calcBmp = _recProps.IsBayerImages ? (Bitmap)ac.AmplifiedImage : ImageFileAccess.BuildBitmap(_recProps.Width, _recProps.Height, ac.AmplifiedBytes);

            // The base image is the Bayer colour image itself, or a bitmap built from the mono
            // bytes. When a map is requested and its overlay exists, the overlay is alpha-blended
            // over the frame at recording size.
            if (_includeMotionMap || _includePhaseMap)
            {
                Bitmap overlay = _includeMotionMap ? _motionOverlay : _phaseOverlay;
                if (overlay != null)
                {
                    Bitmap mergedMotionMap = new Bitmap((int)_recProps.Width, (int)_recProps.Height, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(mergedMotionMap))
                    {
                        Rectangle dstRect = new Rectangle(0, 0, (int)_recProps.Width, (int)_recProps.Height);
                        Rectangle srcRect = new Rectangle(0, 0, (int)_recProps.Width, (int)_recProps.Height);
                        g.DrawImage(calcBmp, dstRect, srcRect, GraphicsUnit.Pixel);
                        g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                        g.DrawImage(overlay, dstRect, srcRect, GraphicsUnit.Pixel);
                    }
                    calcBmp = mergedMotionMap;
                }
            }

            // grid
            if (_gridEnabled && _recProps.AnalysisSettings.GridEnabled)
            {
                // The grid is drawn only when it is enabled both here and in the recording's
                // analysis settings, with an anchor and a non-empty size.
                if (_recProps.AnalysisSettings.GridAnchor.HasValue)
                {
                    if (_recProps.AnalysisSettings.GridSize.IsEmpty == false)
                    {
                        Bitmap gridLinesBmp = new Bitmap((int)_recProps.Width, (int)_recProps.Height, PixelFormat.Format32bppArgb);
                        using (Graphics g = Graphics.FromImage(gridLinesBmp))
                        {
                            Rectangle dstRect = new Rectangle(0, 0, (int)_recProps.Width, (int)_recProps.Height);
                            Rectangle srcRect = new Rectangle(0, 0, (int)_recProps.Width, (int)_recProps.Height);
                            g.DrawImage(calcBmp, dstRect, srcRect, GraphicsUnit.Pixel);
                            // Mono recordings draw the grid across the whole bitmap; stereo
                            // recordings draw it against the display size and the overlap
                            // rectangle.
                            if (_recProps.IsStereo == false)
                            {
                                GridHelper.DrawGrid(g, _recProps.AnalysisSettings.GridColor, _recProps.AnalysisSettings.GridAnchor.Value, _recProps.AnalysisSettings.GridSize, calcBmp.Width, calcBmp.Height);
                            }
                            else
                            {
                                GridHelper.DrawGrid(g, _recProps.AnalysisSettings.GridColor, _recProps.AnalysisSettings.GridAnchor.Value, _recProps.AnalysisSettings.GridSize, (int)_recProps.DisplayWidth, (int)_recProps.DisplayHeight, _recProps.StereoOverlapRonL);
                            }
                        }
                        calcBmp = gridLinesBmp;
                    }
                }
            }

            // The full bitmap is annotated with no export region and no target size, for the crop
            // dialog.
            if (includeAmplFull)
            {
                // apply annotations to amplified bitmap
                amplBmpFull = _bitmapAnnotator.AnnotatedBitmap(calcBmp, ac.Index, ac.Date, _exportRegion, Size.Empty, _activeROIs);
            }

            if (_recProps.IsStereo == false)
            {
                // apply annotations to amplified bitmap
                calcBmp = _bitmapAnnotator.AnnotatedBitmap(calcBmp, ac.Index, ac.Date, _exportRegion, _videoAmplTgt.Size, _activeROIs);
            }
            else
            {
                // apply annotations to amplified bitmap BUT only assign the ROI & clip off extra pixels, we'll resize prior to video frame assembly
                calcBmp = _bitmapAnnotator.AnnotatedBitmap(calcBmp, ac.Index, ac.Date, Rectangle.Empty, Size.Empty, _activeROIs);
                // Stereo frames are annotated uncropped, then cut to the overlap rectangle.
                calcBmp = calcBmp.Clone(_recProps.StereoOverlapRonL, calcBmp.PixelFormat);

                // if necessary, apply scaling
                if (_recProps.DisplayWidth != _exportRegion.Width || _recProps.DisplayHeight != _exportRegion.Height)
                {
                    Bitmap bmp = new Bitmap(_exportRegion.Width, _exportRegion.Height);
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        // This overload draws the part of the clipped image inside _exportRegion
                        // at the top-left of a bitmap of the region's size, without scaling.
                        g.DrawImage(calcBmp, 0, 0, _exportRegion, GraphicsUnit.Pixel);
                    }
                    calcBmp = bmp;
                }
            }
            amplBmp = calcBmp;

            // original video
            if (_exportType == enExportType.BothVideos)
            {
                // The original video is built only for both-videos export and is clipped and cut
                // to the export region the same way as the amplified one.
                Bitmap origBmpRaw = _recProps.IsBayerImages ? (Bitmap)ac.OriginalImage : ImageFileAccess.BuildBitmap(_recProps.Width, _recProps.Height, ac.ReadBytes);

                if (_recProps.IsStereo)
                {
                    origBmpRaw = origBmpRaw.Clone(_recProps.StereoOverlapRonL, origBmpRaw.PixelFormat);
                }

                // if necessary, apply scaling
                if (_recProps.DisplayWidth != _exportRegion.Width || _recProps.DisplayHeight != _exportRegion.Height)
                {
                    Bitmap bmp = new Bitmap(_exportRegion.Width, _exportRegion.Height);
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.DrawImage(origBmpRaw, 0, 0, _exportRegion, GraphicsUnit.Pixel);
                    }
                    origBmpRaw = bmp;
                }
                origBmp = origBmpRaw;
            }
        }

        /// <summary>
        /// for every frame : amplify, merge region onto original frame (for ampl. only method this is just a pass-through...).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportFrames(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The final stage writes each composed buffer to the encoder and drives the progress
            // bar.
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;

            for (uint i = 0; i < _expectedFrames; ++i)
            {
                // The index is used only for progress reporting.
                uint idx = (uint)Math.Round( _startFrame + _frameDelta * i );
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // If reformatted list empty, sleep and wait for next interval
                while (_reformattedQueue.Count == 0)
                {
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    Thread.Sleep(25);
                }

                // Dequeue next item
                byte[] item;
                lock (_reformattedQueue) item = _reformattedQueue.Dequeue();

                if (item != null)
                {
                    int success = 0;
                    if (_exportExtension == enExportExtension.Mp4)
                    {
                        // A non-zero return from either encoder means the frame could not be
                        // written.
                        success = _recordingExport.AddFrame(item);
                    }
                    else
                    {
                        success = _gifExport.AddFrame(item);
                    }
                    if (success != 0)
                    {
                        // On a write failure the amplify stage is cancelled and this stage ends as
                        // cancelled, which makes the completion handler delete the file.
                        MessageBox.Show("Error writing frames.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        _amplifyThread.CancelAsync();
                        e.Cancel = true;
                        return;
                    }

                    // Progress counts the position within the source range, not the frames
                    // written. For example, with start 100, end 199 and step 4, frame i = 10 is
                    // index 140, giving 41 of 100, which is 41%.
                    UpdateProgress((int)(idx - _startFrame) + 1, worker);
                }
            }
        }

        private void UpdateProgress(int framesComplete, System.ComponentModel.BackgroundWorker worker)
        {
            // With step 1 the percentage climbs to 100 on the last frame. With larger steps the
            // last index may fall short of the end frame, so the bar can stop below 100.
            int percentComplete = (int)(((double)framesComplete / (_endFrame - _startFrame + 1)) * 100.0);
            if (percentComplete > _currentPercentComplete)
            {
                _currentPercentComplete = percentComplete;
                // Reporting only on an increase limits cross-thread progress messages to at most
                // 100 per export.
                worker.ReportProgress(_currentPercentComplete);
            }
        }

        /// <summary>
        /// Runs on the thread that started the export worker, so it may set the progress bar value
        /// directly.
        /// </summary>
        private void ProgressUpdate(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Update user interface...
            progressBarExport.Value = e.ProgressPercentage;
        }

        private void exportFrames_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Plots leave export mode and the encoder is finalized on every outcome, before the
            // result is decided.
            if (_plotMgr != null)
            {
                _plotMgr.PrepareExport(false);
            }

            // Cleanup and exit dialog
            if (_exportExtension == enExportExtension.Mp4)
            {
                _recordingExport.FinalizeExport();
            }
            else
            {
                _gifExport.FinalizeExport();
            }

            // An exception from the export stage is shown and gives a Cancel result; a cancelled
            // run also deletes the partial file.
            if (e.Error != null)
            {
                DialogResult = DialogResult.Cancel;
                MessageBox.Show(e.Error.Message, "Error in ExportVideo.exportFrames_RunWorkerCompleted");
                return;
            }
            else if (e.Cancelled == true)
            {
                DialogResult = DialogResult.Cancel;
                File.Delete(_exportFile); // go ahead and kill the current export if cancelled
            }
            else
            {
                DialogResult = DialogResult.OK;
            }

            // Hiding, together with the DialogResult set above, ends ShowDialog in PerformExport.
            this.Hide();
        }

        /// <summary>
        /// Cancel export operation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Only requests cancellation; the dialog closes later when the export worker stops and
            // its completion handler runs.
            CleanupWorkers();
        }

        /// <summary>
        /// Cancel all the background workers.
        /// </summary>
        private void CleanupWorkers()
        {
            // CancelAsync only sets each worker's flag; the workers check it between frames and
            // while waiting on their queues.
            _readThread.CancelAsync();
            _amplifyThread.CancelAsync();
            _reformatThread.CancelAsync();
            _exportThread.CancelAsync();
        }

        /// <summary>
        /// Returns the path actually written, including any extension change made in PerformExport.
        /// </summary>
        public string GetExportFile()
        {
            return _exportFile;
        }

        private void ExportVideo_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)   // Covers App.Close when Recording Tool Zero / Disclaimer not yet accepted
            {
                return;
            }

            // On any other close, plots leave export mode, and a Cancel result also cancels all
            // workers.
            if (_plotMgr != null)
            {
                _plotMgr.PrepareExport(false);
            }

            if (DialogResult == DialogResult.Cancel)
            {
                CleanupWorkers();
            }
        }

        /// <summary>
        /// Lets a caller take the plot manager out of export mode when it ends an export setup
        /// without running one.
        /// </summary>
        public void RestorePlots()
        {
            if (_plotMgr != null)
            {
                _plotMgr.PrepareExport(false);
            }
        }

        #region private utility methods

        /// <summary>
        /// Maps the size choice to a fixed 16:9 resolution; an unknown value keeps the previous
        /// size.
        /// </summary>
        private void SetExportSize(enExportVideoSize exportVideoSize)
        {
            switch (exportVideoSize)
            {
                case enExportVideoSize.Hd1080:
                    _outputHeight = 1080;
                    _outputWidth = 1920;
                    break;
                case enExportVideoSize.Hd720:
                    _outputHeight = 720;
                    _outputWidth = 1280;
                    break;
                case enExportVideoSize.Vga360:
                    _outputHeight = 360;
                    _outputWidth = 640;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps the quality choice to one of three bitrates; an unknown value keeps the previous
        /// bitrate.
        /// </summary>
        private void SetExportQuality(enExportVideoBitrate exportVideoBitrate)
        {
            switch (exportVideoBitrate)
            {
                case enExportVideoBitrate.High:
                    _outputBitrate = BITRATE_HIGH;
                    break;
                case enExportVideoBitrate.Medium:
                    _outputBitrate = BITRATE_MEDIUM;
                    break;
                case enExportVideoBitrate.Low:
                    _outputBitrate = BITRATE_LOW;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Combines the amplification factor and the given speed into the info banner text.
        /// </summary>
        private string GetInfoString(uint speed)
        {
            return "Amplification Factor: " + _ampFactor.ToString() + "  Playback Speed: " + speed.ToString() + " fps";
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposes only the designer's component container before the base form cleanup.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the small fixed tool window: a caption, the progress bar and the Cancel button.
        /// The window stays on top and centres over its parent.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            progressBarExport = new ProgressBar();
            buttonCancel = new Button();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(65, 29);
            label1.Name = "label1";
            label1.Size = new Size(184, 13);
            label1.TabIndex = 0;
            label1.Text = "Exporting motion amplification video...";
            // 
            // progressBarExport
            // 
            progressBarExport.Location = new Point(67, 65);
            progressBarExport.Name = "progressBarExport";
            progressBarExport.Size = new Size(181, 23);
            progressBarExport.TabIndex = 1;
            // 
            // buttonCancel
            // 
            buttonCancel.Location = new Point(120, 110);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = false;
            buttonCancel.Click += buttonCancel_Click;
            // 
            // ExportVideo
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.ControlLightLight;
            ClientSize = new Size(314, 145);
            Controls.Add(buttonCancel);
            Controls.Add(progressBarExport);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ExportVideo";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Exporting Video";
            TopMost = true;
            FormClosing += ExportVideo_FormClosing;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
