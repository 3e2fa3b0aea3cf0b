/*
 * Computes and renders motion-map overlays for one recording through a single shared instance. The
 * instance holds the recording's basis-file access and header, a peak list taken from the basis
 * spectrum, and cached threshold grids for each map mode. BuildOverlay opens the basis files or
 * rebuilds them with a background cube calculation behind a modal progress dialog. It then picks
 * or builds the grid for the current map mode, updates autoscale limits and colors the grid
 * through the selected palette into a labeled bitmap. Logger must be assigned before Initialize,
 * because its setter creates the preferences and palettes that Initialize and the render path
 * read. An abstract palette base at the end turns a palette fraction into a color by interpolating
 * between rows of an RGB table.
 */
using DevExpress.XtraCharts.Native;
using DevExpress.XtraPrinting;
using Emgu.CV;
using Emgu.CV.CvEnum;
using ImageAccess;
using QUAVIREX.Calculations;
using QUAVIREX.Calculations.MotionMap;
using QUAVIREX.Shared.Controls.Frequency;
using LorraRex;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
   /// <summary>
   /// Lazily created singleton that owns all motion-map state for the recording passed to
   /// Initialize; listeners learn of state changes through the events below.
   /// </summary>
   public class MotionMapCalculator_Uncal
   {
      public delegate void ChangeHandler(object sender);
      /// <summary>
      /// Raised when the peak list or basis spectrum is replaced, and by every Reset.
      /// </summary>
      public event ChangeHandler SpectChanged;
      /// <summary>
      /// Raised by ForceMotionMapRecalculation after the basis files have been deleted and all
      /// cached grids dropped.
      /// </summary>
      public event ChangeHandler Recalculate;
      /// <summary>
      /// Raised whenever the cached colorbar bitmaps are discarded, which BuildGradient does on
      /// every render.
      /// </summary>
      public event ChangeHandler BarBitmapsChanged;
      /// <summary>
      /// Raised by SetPalette once for each palette whose name matches.
      /// </summary>
      public event ChangeHandler PaletteChanged;
      /// <summary>
      /// Raised from the cube-calculation completion handler after the progress dialog has been
      /// closed with OK.
      /// </summary>
      public event ChangeHandler CalcsCompleted;

      /// <summary>
      /// Callback the host application supplies so this class can ask whether the map is currently
      /// shown.
      /// </summary>
      public delegate bool FeatureActiveDelegate();

      private LorraRex.QUAVIREX_log _logger;
      /// <summary>
      /// Created on first access to Instance without any locking, and cleared by Release.
      /// </summary>
      private static MotionMapCalculator_Uncal _instance;
      private MotionBasisAccess_Uncal _mBA;
      private MotionBasisFileHeader_Uncal _mBHdr;
      private PeakUtil _pkUtil;
      /// <summary>
      /// Up to ten peaks, taken from the header's advanced peak arrays or computed by PeakUtil from
      /// the active spectrum.
      /// </summary>
      private Peak[] _pkList;
      /// <summary>
      /// Occurrence percentages matching _pkList; filled only for MS_ADVANCED10 and null otherwise.
      /// </summary>
      private float[] _pkOccPct;
      private MotionMapPrefs_Uncal _mPrf;
      private MotionMapPalette_Uncal _mPlt;
      /// <summary>
      /// Filled once by the Logger setter; entry 0 becomes the initial palette.
      /// </summary>
      private List<MotionMapPalette_Uncal> _paletteList;
      private int _width;
      private int _height;
      /// <summary>
      /// Set from preferences in Initialize and back to Full by Reset; BuildOverlay reads
      /// Preferences.MapMode directly instead.
      /// </summary>
      private enMotMapMode _mapMode;

      private ImageAccess.RecordingProperties _recProps;
      private ImageAccess.ImageFileAccess _imageFileAccess;
      private double _diskSpaceLimit;

      private QUAVIREX.Common.enMotMapSpecType _defMotMapSpecType;
      private QUAVIREX.Common.enMotMapSpecType _defFilterSpecType;

      private string _recordingFile;
      private Form _owner;

      /// <summary>
      /// Set only by a successful Initialize; BuildOverlay returns null while it is false.
      /// </summary>
      private bool _initialized;


      // Active overlay and threshold levels
      private MotionMapThresholdContainer_Uncal _mmtcActive;
      /// <summary>
      /// Grid of contour 0, the overall map used in Full mode.
      /// </summary>
      private MotionMapThresholdContainer_Uncal _mmtcOverall;
      /// <summary>
      /// Contour index that _mmtcFreq was loaded from; -1 after Reset.
      /// </summary>
      private int _idxFreq;
      /// <summary>
      /// Grid of the contour at _idxFreq, used in Frequency mode.
      /// </summary>
      private MotionMapThresholdContainer_Uncal _mmtcFreq;
      /// <summary>
      /// Synthetic vertical ramp used in Linear mode; built only from _width and _height, so it
      /// needs no basis data.
      /// </summary>
      private MotionMapThresholdContainer_Uncal _mmtcLinear;
      /// <summary>
      /// Synthetic triangular pattern used in NonLinear mode.
      /// </summary>
      private MotionMapThresholdContainer_Uncal _mmtcDistr;

      private RecCubeCalcs_Uncal _recCubeCalcs;
      private GenericProcessingDlg _processingDlg;

      // Constants
      const int BLUR_KERNEL_SIZE = 80; // Kernel size is usually 2-3% of max dimension
      const double BLUR_SIGMA = 7.0;
      const double DRAWN_FEATURE_PERCENT = 2.5 / 100.0;
      const Double RAD_TO_DEG = (180.0 / Math.PI);       // radians to degrees
      /// <summary>
      /// Lazily builds the single instance; the constructor runs Reset, so a new instance starts
      /// uninitialized with no recording.
      /// </summary>
      public static MotionMapCalculator_Uncal Instance
      {
         get
         {
            if (_instance == null)
            {
               _instance = new MotionMapCalculator_Uncal();
            }
            return _instance;
         }
      }

      /// <summary>
      /// Reset closes any open basis files and raises SpectChanged before the reference is dropped;
      /// the next Instance access builds a fresh object with no logger, palettes or preferences.
      /// </summary>
      public static void Release()
      {
         if (_instance != null)
         {
            _instance.Reset();
            _instance = null;
         }
      }

      private MotionMapCalculator_Uncal()
      {
         Reset();
      }

      public bool Initialized { get { return _initialized; } }

      /// <summary>
      /// Returns false, leaving the instance uninitialized, when the recording file is missing or
      /// either access object is null. Reset runs only when the file name or the frame size differs
      /// from the last call, so reopening the same recording keeps the loaded header and cached
      /// grids.
      /// </summary>
      public bool Initialize(Form owner, string recordingFile,
                              ImageAccess.ImageFileAccess imageFileAccess,
                              ImageAccess.RecordingProperties recProps,
                              double diskSpaceLimit,
                              QUAVIREX.Common.enMotMapSpecType defMotMapSpecType,
                              QUAVIREX.Common.enMotMapSpecType defFilterSpecType)
      {
         _initialized = false;
         if (recordingFile == null || recordingFile.Length <= 0 || !File.Exists(recordingFile))
            return false;
         if (imageFileAccess == null ||  recProps == null)
            return false;

         _imageFileAccess = imageFileAccess;
         _recProps = recProps;
         _diskSpaceLimit = diskSpaceLimit;

         _defMotMapSpecType = defMotMapSpecType;
         _defFilterSpecType = defFilterSpecType;

         // The access objects and defaults are assigned before this Reset, and Reset does not
         // clear them, so they survive the reset.
         if (_recordingFile != recordingFile || _width != recProps.Width || _height != recProps.Height)
            Reset();

         _recordingFile = recordingFile;
         _width = recProps.Width;
         _height = recProps.Height;
         // Preferences is null until Logger has been assigned, so calling Initialize earlier
         // throws here.
         _mapMode = Preferences.MapMode;

         _owner = owner;
         _initialized = true;

         return true;
      }

      // call ResetBasis() before calling IndexToFrequency or FrequencyToIndex since
      // the frequency spacing is obtained from the basis file header
      public void ResetBasis()
      {
         // A new access object is created on every call; the header is replaced only for open
         // results 0 or 2, and any other result keeps the previous header.
         _mBA = new MotionBasisAccess_Uncal(_logger, _recordingFile, _recProps);
         if (_mBA.InitializeBasisFile())
         {
            MotionBasisFileHeader_Uncal hdr;
            byte rslt = _mBA.OpenBasisFile(out hdr);
            if (rslt == 0 || rslt == 2)   // Success or old version
               _mBHdr = hdr;
         }
      }

      /// <summary>
      /// Closes the files and forgets the header, but keeps the access object for reuse.
      /// </summary>
      public void ReleaseBasis()
      {
         if (_mBA != null)
            _mBA.CloseBasisFiles();
         _mBHdr = null;
      }

      /// <summary>
      /// Clears everything tied to the current recording: the file name, the size, the cached
      /// grids, the basis access and header, and the peaks. It leaves the logger, palettes,
      /// preferences, access objects and owner form in place.
      /// </summary>
      public void Reset()
      {
         _recordingFile = null;
         _width = 0;
         _height = 0;
         _mapMode = enMotMapMode.Full;
         _mmtcActive = null;
         _mmtcOverall = null;
         _mmtcFreq = null;
         _mmtcLinear = null;
         _mmtcDistr = null;
         if (_mBA != null)
            _mBA.CloseBasisFiles();
         _mBA = null;
         _mBHdr = null;
         _pkList = null;
         _pkOccPct = null;
         _idxFreq = - 1;
         _initialized = false;

         SpectChanged?.Invoke(this);
      }

      // return value is < 0.0 for failure
      public float IndexToFrequency(int freqIndex)
      {
         if (_mBHdr == null)
            return -1F;

         if (freqIndex < 0 || freqIndex >= _mBHdr.TotalNumContours)
            return -1F;
         // Linear mapping from the header, e.g. FirstBinFreq 0.5 and DeltaFreq 0.25 give index 4
         // -> 0.5 + 4 * 0.25 = 1.5 Hz.
         return _mBHdr.FirstBinFreq + freqIndex * _mBHdr.DeltaFreq;
      }

      // return value is < 0 for failure
      public int FrequencyToIndex(float frequency)
      {
         if (_mBHdr == null)
            return -1;

         if (frequency < 0F)
            return -1;

         // note: the line below assumes that the peak at FirstBinFreq is stored with an index of zero.
         //  The effective result is that the peak placement will be up to 1/2 bin width off.

         int idx = (int)Math.Round((frequency - _mBHdr.FirstBinFreq) / _mBHdr.DeltaFreq);
         // Rounds to the nearest bin, e.g. 1.6 Hz with FirstBinFreq 0.5 and DeltaFreq 0.25 gives
         // (1.1 / 0.25) = 4.4 -> index 4; results outside the contour count give -1.
         if (idx < 0 || idx >= _mBHdr.TotalNumContours)
            return -1;

         return idx;
      }

      /// <summary>
      /// Passed to ProcessAsync so the background calculation can report messages to the user.
      /// </summary>
      void ShowMessage(string caption, string message)
      {
         MessageBox.Show(message, caption);
      }


      /// <summary>
      /// Rebuilds the basis files by running the cube calculation on a thread-pool task while a
      /// modal progress dialog blocks this thread. Returns true only when the dialog closes with
      /// OK, which the completion handler does; closing it with Cancel through AbortCubeProcessing
      /// or the dialog's cancel action returns false.
      /// </summary>
      protected bool CalculateBasis(QUAVIREX.Calculations.HideMapOverlayDelegate hmod)
      {
         if (_imageFileAccess == null || _recProps == null)
            return false;

         // Inform the main app to hide the motion map overlay
         if (hmod != null)
         {
            hmod(true);
         }

         _recCubeCalcs = new RecCubeCalcs_Uncal(_logger);
         // Subscribing before the task starts means the completion event cannot fire before a
         // handler is attached.
         _recCubeCalcs.CubeCalcsComplete += _recCubeCalcs_CubeCalcsComplete;
         _processingDlg = new GenericProcessingDlg("Preparing Map Data", _recCubeCalcs.Cancel);

         // Progress<T> posts its callback to the synchronization context in which it was created,
         // so dialog updates run on the thread that created it rather than on the worker.
         var progress = new Progress<int>(value => 
         {
            _processingDlg.UpdateProgress(value);
            return;
         });
         // The task is not awaited; completion comes back only through the CubeCalcsComplete
         // event.
         Task.Run(() =>
         {
            return _recCubeCalcs.ProcessAsync(_imageFileAccess, _recProps, _recordingFile, _diskSpaceLimit, ShowMessage, progress);
         });

         // Blocks here until the completion handler or an abort closes the dialog.
         DialogResult rslt = _processingDlg.ShowDialog(_owner);

         // tell the main app to restore the map overlay state
         if (hmod != null)
         {
            hmod(false);
         }

         return rslt == DialogResult.OK;
      }

      /// <summary>
      /// Detaches itself so this calculator object does not call back again, then ends the modal
      /// wait in CalculateBasis with OK.
      /// </summary>
      private void _recCubeCalcs_CubeCalcsComplete(object sender)
      {
         _recCubeCalcs.CubeCalcsComplete -= _recCubeCalcs_CubeCalcsComplete;
         _processingDlg.CloseWithResult(DialogResult.OK);
         
         // Don't call Reset() because that triggers MMC to close the basis file leaving
         // it unavailable for the subsequent call to BuildOverlay
         CalcsCompleted?.Invoke(this);

      }

      public bool CubeProcessingActive
      {
         get
         { 
            // Reports false before any calculation has been started.
            return _recCubeCalcs != null && _recCubeCalcs.ProcessingActive; 
         }
      }

      /// <summary>
      /// Cancels the running calculation and closes the dialog with Cancel, so CalculateBasis
      /// returns false.
      /// </summary>
      public void AbortCubeProcessing()
      {
         if (_recCubeCalcs != null && _recCubeCalcs.ProcessingActive)
            _recCubeCalcs.Cancel();
         if (_processingDlg != null && _processingDlg.Visible)
         {
            _processingDlg.CloseWithResult(DialogResult.Cancel);
         }
      }

      // This passes handling of the ability to show the map to the main application so we don't need
      // another Preferences object here.
      FeatureActiveDelegate _getMotMapActive;
      /// <summary>
      /// Assigned by the host application; IsMotionMapActive calls it on each read.
      /// </summary>
      public FeatureActiveDelegate GetMotionMapActiveHandler { get { return _getMotMapActive; } set { _getMotMapActive = value; } }

      // Uses the callback to determine if the main application is currently showing the map.
      public bool IsMotionMapActive
      {
         get
         {
            // False when no handler has been assigned.
            return _getMotMapActive != null && _getMotMapActive();
         }
      }

      // This should be coming from the project file and get assigned by the main application
      public QUAVIREX.Common.enMotMapSpecType DefaultMotMapSpecType
      {
         get
         {
            return _defMotMapSpecType;
         }
         set
         {
            _defMotMapSpecType = value;
         }
      }

      // This should be coming from the project file and get assigned by the main application
      public QUAVIREX.Common.enMotMapSpecType DefaultFilterSpecType
      {
         get
         {
            return _defFilterSpecType;
         }
         set
         {
            _defFilterSpecType = value;
         }
      }

      public LorraRex.QUAVIREX_log Logger
      {
         get
         {
            return _logger;
         }
         set
         {
            // Only the first assignment builds the peak utility, the three palettes and the
            // preferences; later assignments replace only the logger field.
            _logger = value;
            if (_pkUtil == null)
               _pkUtil = new PeakUtil(_logger);
            if (_mPlt == null)
            {
               _paletteList = new List<MotionMapPalette_Uncal>();
               _paletteList.Add(new MotionMapPalette_Rainbow_Uncal(_logger, this));
               _paletteList.Add(new MotionMapPalette_Ironbow_Uncal(_logger, this));
               _paletteList.Add(new MotionMapPalette_Threshold_Uncal(_logger, this));
               _mPlt = _paletteList[0];
            }
            if (_mPrf == null)
               _mPrf = new MotionMapPrefs_Uncal(_logger, _defMotMapSpecType, _defFilterSpecType, this);
         }
      }

      public MotionMapPrefs_Uncal Preferences { get { return _mPrf; } }
      public MotionMapPalette_Uncal Palette { get { return _mPlt; } }
      public List<MotionMapPalette_Uncal> AvailablePalettes { get { return _paletteList; } }
      /// <summary>
      /// Compares names exactly; when nothing matches, the palette stays unchanged and no event is
      /// raised. The loop goes on after a match, so a later palette with the same name wins.
      /// </summary>
      public void SetPalette(string paletteName)
      {
         foreach (MotionMapPalette_Uncal pal in _paletteList)
         {
            if (pal.Name == paletteName)
            {
               _mPlt = pal;
               PaletteChanged?.Invoke(this);
            }
         }
      }

      /// <summary>
      /// Renders a grid supplied by the caller instead of basis data; values must hold width *
      /// height entries, e.g. 4 x 3 needs 12. Nearly flat data (range under 0.0005) returns null.
      /// The new grid becomes the active one, so UpdateCurrentOverlay re-renders it later.
      /// </summary>
      public Bitmap BuildExternOverlay(int width, int height, float[]values, out MotionMapThresholdContainer_Uncal mmtc, string appId = null, int labelShift = 0)
      {
         mmtc = null;
         if (_mPlt == null || _mPrf == null)
            return null;

         if (values == null)
            return null;

         if (values.Length != width * height)
            throw new ArgumentException("MotionMapCalculator.BuildExternOverlay - inconsistent array size");

         var minVal = values.Min();
         var maxVal = values.Max();
         if (Math.Abs(maxVal - minVal) < 0.0005f)
         {
            return null;
         }

         mmtc = new MotionMapThresholdContainer_Uncal(width, height);
         mmtc.Data = values;
         UpdateScalingLimits(mmtc);
         
         return BuildGradient(mmtc, appId, labelShift);
      }

      public Bitmap BuildOverlay(bool forFilt = false, bool forceRecalc = false, QUAVIREX.Calculations.HideMapOverlayDelegate hmod = null, QUAVIREX.Calculations.MotionMapLongCalcNotification longCalcNotification = null)
      {
         // Palette and preferences exist only after Logger has been set, and _initialized only
         // after a successful Initialize.
         if (!_initialized || _mPlt == null || _mPrf == null)
            return null;
         
         // Cleared so an early return leaves no stale active grid for UpdateCurrentOverlay.
         _mmtcActive = null;

         bool ln = false;
         if (_mBA == null)
            _mBA = new MotionBasisAccess_Uncal(_logger, _recordingFile, _recProps);
         // A missing header or a forced recalculation drops every cached grid, because each of
         // them depends on the basis data.
         if (_mBHdr == null | forceRecalc)
         {
            _mmtcActive = null;
            _mmtcOverall = null;
            _mmtcFreq = null;
            _mmtcLinear = null;
            _mmtcDistr = null;
         }
         // Reopens the basis when there is no header, when recalculation is forced, or when the
         // contour files are gone; only a failed open or missing contours lead to the long
         // CalculateBasis run.
         if (_mBHdr == null | forceRecalc || !_mBA.ContourFilesExist)
         {
            MotionBasisFileHeader_Uncal hdr = null;
            byte rslt = _mBA.OpenBasisFile(out hdr);
            if (rslt != 0 || !_mBA.ContourFilesExist)
            {
               if (!ln)
               {
                  // Lets the caller warn the user before the blocking calculation starts.
                  if (longCalcNotification != null)
                     longCalcNotification();
                  ln = true;
               }
               if (!CalculateBasis(hmod))
                  return null;

               // After a successful calculation the basis must open with result 0, or no overlay
               // is built.
               rslt = _mBA.OpenBasisFile(out hdr);
               if (rslt != 0)
                  return null;
            }

            _mBHdr = hdr;

            // The spectrum type comes from the filter preference when forFilt is set, and from the
            // motion-map preference otherwise.
            QUAVIREX.Common.enMotMapSpecType ast = forFilt ? _mPrf.FilterSpecType : _mPrf.MotMapSpecType;
            if (ast == QUAVIREX.Common.enMotMapSpecType.MS_ADVANCED10)
            {
               // Advanced basis files store ten peaks with amplitudes and occurrence percentages
               // directly in the header.
               _pkList = new Peak[10];
               _pkOccPct = new float[10];
               for (int pc = 0; pc < _pkList.Length; pc++)
               {
                  _pkList[pc] = new Peak(hdr.AdvPkFreq[pc], hdr.AdvPkAmpl[pc]);
                  _pkOccPct[pc] = hdr.AdvPkOccPct[pc];
               }
            }
            else // Anything other than MS_ADVANCED10
            {
               // Other spectrum types get their ten peaks computed from the active spectrum using
               // the header's bin spacing.
               _pkList = _pkUtil.PeakList(10, _mBHdr.GetActiveSpec(ast),
                                _mBHdr.DeltaFreq,
                                _mBHdr.FirstBinFreq);
               _pkOccPct = null;
            }

            // Listeners are told only when the header and peaks were reloaded.
            SpectChanged?.Invoke(this);
         }

         if (Preferences.MapMode == enMotMapMode.Linear)
         {
            if (_mmtcLinear == null)
            {
               // Row h gets 100 * (height - h) / height across its whole width, e.g. height 100
               // gives 100 on the top row and 1 on the bottom row.
               float[] dv = new float[_width * _height];
               for (int h = 0; h < _height; h++)
               {
                  float v = 100 * ((float)(_height - h) / _height);
                  for (int w = 0; w < _width; w++)
                  {
                     dv[h * _width + w] = v;
                  }
               }
               _mmtcLinear = new MotionMapThresholdContainer_Uncal(_width, _height);
               _mmtcLinear.Data = dv;
            }
            _mmtcActive = _mmtcLinear;
         }
         else if (Preferences.MapMode == enMotMapMode.NonLinear)
         {
            if (_mmtcDistr == null)
            {
               float[] dv = new float[_width * _height];
               for (int h = 0; h < _height; h++)
               {
                  // Each row fills its left part with value v and sets the rest to 0. For width
                  // 110 and height 100, row 50 gives f 0.5, v 50 and w1 = 10 + 50 = 60, so columns
                  // 0-59 hold 50; the top row fills 10 columns, the bottom row 109.
                  float f = (_height - h) / (float)_height;
                  float v = 100 * f;
                  int w1 = 10 + (int)((_width - 10) * (1 - f));
                  for (int w = 0; w < _width; w++)
                  {
                     if (w < w1)
                        dv[h * _width + w] = v;
                     else
                        dv[h * _width + w] = 0;
                  }
               }
               _mmtcDistr = new MotionMapThresholdContainer_Uncal(_width, _height);
               _mmtcDistr.Data = dv;
            }
            _mmtcActive = _mmtcDistr;
         }
         else if (Preferences.MapMode == enMotMapMode.Full)
         {
            if (_mmtcOverall == null && _mBHdr != null)
            {
               // Contour 0 is the overall map; the buffer is sized from the header while the
               // container uses the recording size, so the two sizes are expected to agree.
               float[] tda = new float[_mBHdr.Width * _mBHdr.Height];
               float f;
               _mBA.ReadMotionMapContourUncal(0, out f, tda);
               _mmtcOverall = new MotionMapThresholdContainer_Uncal(_width, _height);
               _mmtcOverall.Data = tda;
            }
            Preferences.CurrentMapType = enContourType.Overall;
            _mmtcActive = _mmtcOverall;
         }
         else if (Preferences.MapMode == enMotMapMode.Frequency)
         {
            // The frequency grid is reloaded when it is missing or when the preferred frequency
            // now maps to a different contour index.
            if (_mmtcFreq == null || (FrequencyToIndex(Preferences.Frequency) != _idxFreq))
            {
               if (_mBHdr != null)
               {
                  _idxFreq = FrequencyToIndex(Preferences.Frequency);
                  // If the frequency from the Preferences is not representable in the contour data, we are going to set
                  // the index to the frequency corresponding to the peak with the largest amplitude in the spectrum.
                  if (_pkList != null && _pkList.Length > 0 && (_idxFreq < 0 || _idxFreq >= _mBHdr.TotalNumContours))
                  {
                     var spec = forFilt ? _mBHdr.GetActiveSpec(_mPrf.FilterSpecType) : _mBHdr.GetActiveSpec(_mPrf.MotMapSpecType);
                     int peakIdx = -1;
                     float maxAmpl = float.MinValue;
                     for (int n = 2; n < spec.Length; n++)
                     {
                        if (spec[n] > maxAmpl)
                        {
                           maxAmpl = spec[n];
                           peakIdx = n;
                        }
                        _idxFreq = peakIdx;
                     }
                  }
                  // Clamping keeps the read inside the contour range, e.g. if the spectrum has no
                  // more than two entries the scan leaves -1, which becomes contour 0.
                  if (_idxFreq < 0)
                     _idxFreq = 0;
                  if (_idxFreq >= _mBHdr.TotalNumContours)
                     _idxFreq = _mBHdr.TotalNumContours - 1;

                  float[] tda = new float[_mBHdr.Width * _mBHdr.Height];
                  float f;
                  _mBA.ReadMotionMapContourUncal((uint)_idxFreq, out f, tda);
                  _mmtcFreq = new MotionMapThresholdContainer_Uncal(_width, _height);
                  _mmtcFreq.Data = tda;
                  // Writes the snapped frequency of the chosen contour back to preferences, so the
                  // label and later comparisons use the value that was actually loaded.
                  Preferences.Frequency = IndexToFrequency(_idxFreq);
               }
            }
            Preferences.CurrentMapType = enContourType.Frequency;
            _mmtcActive = _mmtcFreq;
         }
         

         if (_mmtcActive == null)
            return null;
         // Autoscale limits are refreshed from the newly chosen grid before every render.
         UpdateScalingLimits();
         return BuildGradient(_mmtcActive);
      }

      /// <summary>
      /// Loads the frequency grid the same way as the Frequency branch of BuildOverlay, always
      /// using the motion-map spectrum type. It does not make that grid active, and it does nothing
      /// until a header is loaded.
      /// </summary>
      public void SetDefaultFrequency()
      {
         if (_mBHdr != null)
         {
            _idxFreq = FrequencyToIndex(Preferences.Frequency);
            // If the frequency from the Preferences is not representable in the contour data, we are going to set
            // the index to the frequency corresponding to the peak with the largest amplitude in the spectrum.
            if (_pkList != null && _pkList.Length > 0 && (_idxFreq < 0 || _idxFreq >= _mBHdr.TotalNumContours))
            {
               var spec = _mBHdr.GetActiveSpec(Preferences.MotMapSpecType);
               int peakIdx = -1;
               float maxAmpl = float.MinValue;
               for (int n = 2; n < spec.Length; n++)
               {
                  if (spec[n] > maxAmpl)
                  {
                     maxAmpl = spec[n];
                     peakIdx = n;
                  }
                  _idxFreq = peakIdx;
               }
            }
            if (_idxFreq < 0)
               _idxFreq = 0;
            if (_idxFreq >= _mBHdr.TotalNumContours)
               _idxFreq = _mBHdr.TotalNumContours - 1;

            float[] tda = new float[_mBHdr.Width * _mBHdr.Height];
            float f;
            _mBA.ReadMotionMapContourUncal((uint)_idxFreq, out f, tda);
            _mmtcFreq = new MotionMapThresholdContainer_Uncal(_width, _height);
            _mmtcFreq.Data = tda;
            Preferences.Frequency = IndexToFrequency(_idxFreq);
         }
      }

      /// <summary>
      /// A grid passed in becomes the active one. The distribution percentages from preferences go
      /// to the grid's autoscale calculation, and the resulting levels go back into preferences.
      /// Returns false when there is no active grid, otherwise whatever SetAutoscaleLimits returns.
      /// </summary>
      public bool UpdateScalingLimits(MotionMapThresholdContainer_Uncal mmtc = null)
      {
         if (mmtc != null)
            _mmtcActive = mmtc;

         if (_mmtcActive == null)
            return false;

         float hAutoLimitLowPct;
         float lAutoLimitLowPct;
         float hAutoLimitHighPct;
         float lAutoLimitHighPct;

         Preferences.GetDistributionPercentages(out hAutoLimitLowPct, out lAutoLimitLowPct, out hAutoLimitHighPct, out lAutoLimitHighPct);

         float luTresh;
         float luMeanFract;
         float luMin;
         float luMax;

         _mmtcActive.GetAutoscaleLevels(hAutoLimitLowPct, lAutoLimitLowPct, hAutoLimitHighPct, lAutoLimitHighPct,
                                          out luTresh, out luMeanFract, out luMin, out luMax);
         return Preferences.SetAutoscaleLimits(luTresh, luMeanFract, luMax, luMax);
      }

      public void GetBasisAndRegionStatus(out bool haveBasisFile, out bool haveBasis, out bool haveRegionFile)
      {
         haveBasisFile = false;
         haveBasis = false;
         haveRegionFile = false;

         // Creating the access object only derives the file names and does not open anything.
         if (_mBA == null)
            _mBA = new MotionBasisAccess_Uncal(_logger, _recordingFile, _recProps);

         haveBasisFile = File.Exists(_mBA.BasisFilename);
         if (haveBasisFile)
         {
            MotionBasisFileHeader_Uncal hdr;
            // Loads the header only when none is held and the open returns exactly 0; peaks are
            // then taken from the filter spectrum.
            if (_mBHdr == null && _mBA.OpenBasisFile(out hdr) == 0)
            {
               _mBHdr = hdr;
               _pkList = _pkUtil.PeakList(10, _mBHdr.GetActiveSpec(this._mPrf.FilterSpecType),
                                _mBHdr.DeltaFreq,
                                2f * _mBHdr.DeltaFreq
                                );

               SpectChanged?.Invoke(this);
            }

            if (_mBHdr != null) 
               haveBasis = true;
         }
         // Checked whether or not a basis file exists.
         haveRegionFile = File.Exists(_mBA.RegionFilename);
      }

      public bool RegionDefined
      {
         get
         {
            if (_mBA == null)
               return false;
            // False until an access object exists.
            return _mBA.RegionDefined;
         }
      }

      public bool UseRegion
      {
         get
         {
            if (_mBHdr == null)
               return false;
            return _mBHdr.UseRegion;
         }
      }

      // called by the region editor dialog
      public void UpdateRegionMask(byte[] regMask)
      {
         // Assume we need to recalc map
         bool fmmr = false;

         // Do file maintenance first because _mBA.RegionDefined depends on delete the existing file
         _mBA.DeleteRegionFile();  // start from scratch
         // A mask of the wrong size, or null, leaves the region file deleted, which clears the
         // region.
         if (regMask != null && regMask.Length == _mBHdr.Width * _mBHdr.Height)
         {
            _mBA.SaveRegion(regMask);
            fmmr = true;
         }

         // Keeps the header flag in step with whether a region file now exists; any change, like a
         // saved mask, triggers a full recalculation.
         if (_mBHdr.UseRegion != _mBA.RegionDefined)
         {
            _mBHdr.UseRegion = _mBA.RegionDefined;
            fmmr = true;
         }

         // force the map maintenance logic to recalc the map
         if (fmmr)
            ForceMotionMapRecalculation();
      }

      // called by map settings dialog
      public void UpdateUseRegion(bool useRegion)
      {
         // Without a defined region the flag is forced off without recalculating; otherwise only a
         // real change triggers recalculation.
         if (!_mBA.RegionDefined)
         {
            _mBHdr.UseRegion = false;  // force it off if no region is defined
            return;
         }
         if (_mBHdr.UseRegion != useRegion)
         {
            _mBHdr.UseRegion = useRegion;
            ForceMotionMapRecalculation();
         }
      }

      // This is called by the highlight setup dialogs.
      public void ForceMotionMapRecalculation()
      {
         // Does nothing before a recording is set; needs the access object to exist.
         if (_recordingFile == null || _recordingFile.Length <= 0)
            return;

         _mBA.UpdateSettings();
         // Files are closed before deletion; with the header and all grids cleared, the next
         // BuildOverlay finds no basis and recalculates it.
         _mBA.CloseBasisFiles();
         _mBA.DeleteMotionBasisFiles_Uncal(true, false);  // basis and peaks, not profile
         _mBHdr = null;
         _mmtcActive = null;
         _mmtcOverall = null;
         _mmtcFreq = null;
         _mmtcLinear = null;
         _mmtcDistr = null;
         Recalculate?.Invoke(this);
      }

      // companion to ForceMotionMapRecalculation
      public MotionBasisFileHeader_Uncal BasisFileHeader
      {
         // Returns the cached header, or opens the basis file once and caches the header when the
         // open returns 0.
         get
         {
            if (_mBHdr != null)
               return _mBHdr;

            if (_mBA == null)
               return null;
            MotionBasisFileHeader_Uncal hdr;
            if (_mBA.OpenBasisFile(out hdr) == 0)
               _mBHdr = hdr;
            return _mBHdr;
         }
      }

      public Bitmap UpdateCurrentOverlay()
      {
         // Re-renders the active grid with the current palette and preferences without reloading
         // data or autoscaling; null when no grid is active.
         return BuildGradient(_mmtcActive);
      }

      public double AssetSpeed { get { return _recProps.AssetSpeed; } }
      public ImageAccess.RecordingProperties RecordingProperties
      {
         get { return _recProps; }
      }

      #region Colorbar Bitmaps

      /// <summary>
      /// Colorbar images built on demand by the getters below and cleared by ResetBarBitmaps.
      /// </summary>
      Bitmap _horzBar;
      Bitmap _vertBar;

      public void ResetBarBitmaps()
      {
         _horzBar = null;
         _vertBar = null;

         BarBitmapsChanged?.Invoke(this);
      }

      /// <summary>
      /// Colors each grid value through the palette into a 32-bit ARGB bitmap, then draws a
      /// frequency or Overall label near the bottom-left corner. Returns null when there is no grid
      /// or palette, or when the palette rejects the grid's scale.
      /// </summary>
      Bitmap BuildGradient(MotionMapThresholdContainer_Uncal mmtc,
         string appId = null, int labelShift = 0)
      {
         if (mmtc == null || _mPlt == null)
            return null;

         // The palette settings for the scale are about to change, so cached colorbars are
         // discarded.
         ResetBarBitmaps();

         int sizeof2D = mmtc.Width * mmtc.Height;

         // start by setting up the colors in the palette for the current scale
         if (!_mPlt.SetRenderParameters(mmtc))
            return null;

         // Color the current data according to the palette - include alpha blending

         int[,] blockv = new int[mmtc.Height, mmtc.Width];
         for (int i = 0; i < sizeof2D; i++)
         {
            // Grid data is row-major, e.g. width 5 and i 7 give x 2, y 1.
            int x = i % mmtc.Width;
            int y = i / mmtc.Width;
            blockv[y, x] = _mPlt.ValueToColor(mmtc.Data[i]).ToArgb();
         }

         // Bitmap.LockBits is slow, use Unsafe code instead
         //
         // Pin the block buffer using GCHandle rather than fixed keyword because for some reason
         // fixed doesn't want to allow out scope access to the buffer
         var gch = GCHandle.Alloc(blockv, GCHandleType.Pinned);
         // Obtain the address of the pinned buffer.
         var scan0 = gch.AddrOfPinnedObject();
         // The bitmap wraps the pinned block array rather than copying it, so it is copied into
         // overlayBitmap before the handle is freed, and the wrapper is not used afterwards.
         Bitmap unsafeBitmap = new Bitmap(mmtc.Width, mmtc.Height, 4 * mmtc.Width, PixelFormat.Format32bppArgb, scan0);

         // The copy owns its own pixels, so the pinned array can be released right after.
         Bitmap overlayBitmap = new Bitmap(unsafeBitmap);
         gch.Free();

         string label = "?";
         // The "Modal Amplified" caller gets the display frequency; other callers get the
         // preference frequency in Frequency mode, or "Overall".
         if (appId != null && appId.Equals("Modal Amplified", StringComparison.InvariantCultureIgnoreCase))
         {
            label = string.Format("Frequency: {0:f2} Hz", _mPrf.DisplayFrequency);
         }
         else
         {
            label = _mPrf.MapMode == enMotMapMode.Frequency ? string.Format("Frequency: {0:f2} Hz", _mPrf.Frequency) : "Overall";
         }
         using (Graphics graphics = Graphics.FromImage(overlayBitmap))
         {
            // Font size scales with image height, e.g. 1080 px gives 24, with a minimum of 16.
            float fontSiz = overlayBitmap.Height / 45.0f;
            if (fontSiz < 16)
               fontSiz = 16;
            var font = new Font("Segoe UI", fontSiz);
            var txtSiz = TextRenderer.MeasureText("X", font);
            // Left margin is one character width plus labelShift; the text top sits 1.5 text
            // heights above the bottom edge.
            Point pnt = new Point(labelShift + txtSiz.Width, (overlayBitmap.Height - txtSiz.Height * 3/2));
            TextRenderer.DrawText(graphics, label, font, pnt, Color.Black);
            // The black pass drawn first and the white pass shifted one pixel up-left give the
            // label a dark shadow that stays readable on any map color.
            pnt.Offset(-1, -1);
            TextRenderer.DrawText(graphics, label, font, pnt, Color.White);
         }

         return overlayBitmap;
      }

      public Bitmap GetHorizontalBarBitmap()
      {
         // A 100 x 2 strip where column j gets the color for j * SliderRangeFract, fully opaque,
         // so the low end is on the left.
         if (_horzBar == null)
         {
            int w = 100;
            int h = 2;

            int[,] block = new int[h, w];
            for (int i = 0; i < h; i++)
               for (int j = 0; j < w; j++)
                  block[i, j] = _mPlt.PctToColor(j * Preferences.SliderRangeFract, opaque: true).ToArgb();

            var gch = GCHandle.Alloc(block, GCHandleType.Pinned);
            var scan0 = gch.AddrOfPinnedObject();
            Bitmap unsafeBitmap = new Bitmap(w, h, 4 * w, PixelFormat.Format32bppArgb, scan0);
            _horzBar = new Bitmap(unsafeBitmap);
            gch.Free();
         }
         return _horzBar;
      }

      public Bitmap GetVerticalBarBitmap()
      {
         // A 2 x 100 strip where row i uses (100 - i) * SliderRangeFract, so the top row shows the
         // high end and the bottom row 1 * SliderRangeFract.
         if (_vertBar == null)
         {
            int w = 2;
            int h = 100;

            int[,] block = new int[h, w];
            for (int i = 0; i < h; i++)
               for (int j = 0; j < w; j++)
                  block[i, j] = _mPlt.PctToColor((100 - i) * Preferences.SliderRangeFract, opaque: true).ToArgb();

            var gch = GCHandle.Alloc(block, GCHandleType.Pinned);
            var scan0 = gch.AddrOfPinnedObject();
            Bitmap unsafeBitmap = new Bitmap(w, h, 4 * w, PixelFormat.Format32bppArgb, scan0);
            _vertBar = new Bitmap(unsafeBitmap);
            gch.Free();
         }
         return _vertBar;
      }
      #endregion
      /// <summary>
      /// Closes the files but keeps the access object and header, unlike ReleaseBasis.
      /// </summary>
      public void CloseMotionMapFiles()
      {
         if (_mBA != null)
         {
            _mBA.CloseBasisFiles();
         }
      }
   }

   /// <summary>
   /// Palette base whose colors come from _cols, a table of rows each holding R, G and B in columns
   /// 0-2.
   /// </summary>
   public abstract class MotionMapPalette_ColorTable_Uncal : MotionMapPalette_Uncal
   {
      protected int[,] _cols;

      public MotionMapPalette_ColorTable_Uncal(LorraRex.QUAVIREX_log logger, MotionMapCalculator_Uncal mmc)
          : base(logger, mmc)
      {
      }

      protected int NumCols
      {
         get
         {
            if (_cols == null)
               return 0;
            // Number of color rows; 0 while no table is set.
            return _cols.GetLength(0);
         }
      }

      /// <summary>
      /// Maps a palette fraction to a color. NaN gives fully transparent gray. At or below 0 the
      /// first row is used, and at or above 1 the last row, each made transparent unless the
      /// matching fill flag is set. Values between are interpolated, e.g. 5 rows and 0.6 give 2.4,
      /// so rows 2 and 3 are mixed with weight 0.4.
      /// </summary>
      protected override Color FractToColor(float palFract, bool opaque = false)
      {
         if (Single.IsNaN(palFract))
            return Color.FromArgb(0, Color.Gray);   // 0 is no alpha

         int idx_a;               // lower interpolation index
         int idx_b;               // upper interpolation index 
         float interp = 0.0F;
         // Opaque callers such as the colorbars get alpha 255; otherwise the palette's maximum
         // alpha is used.
         int opc = opaque ? 255 : _maxAlpha;

         // Below palette region, use 1st color
         if (palFract <= 0.0F)
         {
            idx_a = idx_b = 0;
            if (!_fillBelow)
               opc = 0;
         }
         // Above palette region, use last color
         else if (palFract >= 1.0F)
         {
            idx_a = idx_b = NumCols - 1;
            if (!_fillAbove)
               opc = 0;
         }
         // Inside palette region, extended to accomodate x == NumCols
         else
         {
            palFract *= NumCols - 1;

            // Get lower and uppper indecies
            idx_a = (int)Math.Floor(palFract);
            idx_b = idx_a + 1;

            // Get fraction above lower index
            interp = palFract - idx_a;
         }

         // Interpolate colors at fractional index
         try
         {
            // Each channel is lower + (upper - lower) * interp, truncated to int; an empty table
            // makes the index invalid, and the catch then returns black.
            int ret_R = (int)((_cols[idx_b, 0] - _cols[idx_a, 0]) * interp + _cols[idx_a, 0]);
            int ret_G = (int)((_cols[idx_b, 1] - _cols[idx_a, 1]) * interp + _cols[idx_a, 1]);
            int ret_B = (int)((_cols[idx_b, 2] - _cols[idx_a, 2]) * interp + _cols[idx_a, 2]);

            // return result
            return Color.FromArgb(opc, ret_R, ret_G, ret_B);
         }
         catch (Exception)
         {
            return Color.Black;
         }
      }
   }

}
