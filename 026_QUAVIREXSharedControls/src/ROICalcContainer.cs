using System;
using System.Drawing;
using System.Xml;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using QUAVIREX.Common;
using QUAVIREX.Calculations;
using System.Collections.Generic;
using QUAVIREX.Calculations.Filtering;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// ROI CalcContainer Class
    /// stores Spec, Model data
    /// provides functions for Unit Mode management (acceleration, displacement, velocity)
    /// Refactored 1/17/2016 - to take logger, removeing logger dependence from calling code
    /// </summary>
    public class ROICalcContainer
    {
        #region Double Fields
        /// <summary>
        /// The ROI this data belongs to. TrimData, RotateData, CropData and ScaleWfrmForDisplay
        /// read its CalculationMode, and the transient limit helpers read its LineColor and
        /// PlotDetails. The transient constructor reads AnchorImage and writes TransCalcIndex, so
        /// all of those paths need a non-null ROI. The parameterless and XML paths leave it null
        /// until the Roi setter is used.
        /// </summary>
        private Roi _roi = null;

        // Raw data - Displacement
        private float[] _wfrmX = null;  // X dir displacement waveform (in.)
        private float[] _wfrmY = null;  // Y dir displacement waveform (in.)
        /// <summary>
        /// The third-axis waveform is filled only by the three-axis constructor, the copy
        /// constructor and archives of version 16 or later. TrimData, RescaleData and RotateData
        /// leave it untouched.
        /// </summary>
        private float[] _wfrmZ = null;  // Z dir displacement waveform (in.)

        // Displacement Spectrum
        private float[] _specX = null; // X dir spectrum (in/rev)
        private float[] _specY = null; // Y dir (in/rev)
        /// <summary>
        /// The third-axis spectrum is, like _wfrmZ, not recomputed by TrimData. For display it is
        /// reached through GetScaledSpecDisplay when the orientation is neither X nor Y.
        /// </summary>
        private float[] _specZ = null;

        // start stop for X,Y wfrm, specs
        private double _specStart;
        /// <summary>
        /// Time span of the data. TrimData resets it to 0 and (frames - 1) / framerate, and
        /// archives older than version 2 derive _specEnd the same way from the X waveform length.
        /// For example, 500 samples at 250 per second give 499 / 250 = 1.996.
        /// </summary>
        private double _specEnd;

        // anchor location for placing graph and annotations
        private float _anchorX;
        /// <summary>
        /// _anchorX and _anchorY carry two meanings depending on how the container was built. The
        /// plain and three-axis constructors store the static anchor as passed, while the transient
        /// constructor stores the offset from the tracked pixel at the calc index to
        /// ROI.AnchorImage. StdAnchorX and TransPathAnchorX both return the same field.
        /// </summary>
        private float _anchorY;
        /// <summary>
        /// Set only by the three-axis constructor, the copy constructor and archives of version 16
        /// or later; otherwise it stays 0.
        /// </summary>
        private float _anchorZ;

        // Right edge anchor location for placing graph and annotations
        private float _anchorRightX;
        /// <summary>
        /// Right-edge anchor pair, archived as anchRtX and anchRtY and read back only for version
        /// 17 or later. RotateData swaps and negates it together with the main anchor, and CropData
        /// shifts it by the crop origin.
        /// </summary>
        private float _anchorRightY;

        // TransPath - Detail
        private bool[] _transErrors = null;      // flagged errors in trans/path displ. wfrm
        private float[] _transWfrmX = null;      // X-dir trans/path displ. wfrm
        private float[] _transWfrmY = null;      // Y-dir trans/path displ. wfrm
        // TransPath - Smoothed
        private float[] _transSmoothWfrmX = null;// X-dir trans/path displacement wfrm smoothed
        /// <summary>
        /// In TransPath mode TrimData subtracts these smoothed values from the detail arrays sample
        /// by sample to rebuild _wfrmX and _wfrmY. Detail and smoothed arrays must therefore share
        /// one indexing.
        /// </summary>
        private float[] _transSmoothWfrmY = null;// Y-dir trans/path displacement wfrm smoothed

        /// <summary>
        /// Image coordinates per frame. RotateData maps them point by point with
        /// Common.Helpers.RotatedPoint, and CropData shifts them by the crop origin. The transient
        /// constructor reads the entry at the calc index to derive the anchor offset.
        /// </summary>
        private float[] _transPixX = null;       // centroid behavior in X (pixels)
        private float[] _transPixY = null;       // centroid behavior in Y (pixels)

        /// <summary>
        /// Each segment carries a data range (DataStartIdx..DataEndIdx) and a path range
        /// (PathStartIdx..PathEndIdx). IsIndexInSegment uses the data range, while the
        /// active-segment check and every display window use the path range. The copy constructor
        /// shares these segment objects with its source.
        /// </summary>
        private QUAVIREX.Calculations.TransPathSegment[] _transPathSegs = null; // RTP Path Segments
        /// <summary>
        /// Index into _transPathSegs, where -1 means no active segment. In that case
        /// TransPathActiveSegment returns null, and the methods that read its PathStartIdx throw
        /// NullReferenceException.
        /// </summary>
        private int _transActiveSeg = -1;   // index of segment defining active path location

        /// <summary>
        /// Jagged array with one outer entry per frame, which TrimData slices by frame range; each
        /// inner array holds that frame's feature points. An inner entry may be null, and the copy,
        /// rotate and crop loops skip it.
        /// </summary>
        PointF[][] _transFeatureLocs = null;  // overlay tracking path overlay left
        PointF[][] _rightFeatureLocs = null;  // overlay tracking path overlay right (v17)

        /// <summary>
        /// The same field backs StdCalcIndex and TransCalcIdx, and -1 means no index. The transient
        /// constructor moves it to the nearest data-segment boundary when it falls outside every
        /// segment. TrimData shifts it by the trim start and steps it off error frames.
        /// </summary>
        private int _calcIdx = -1;     // index into source waveform for image capture, displacement probing

        private const float DoubleIntegratorTableResolution = 0.5f;
        /// <summary>
        /// Holds 33 entries spaced DoubleIntegratorTableResolution (0.5) apart, so the table spans
        /// 0 to 16 in frequency. DoubleIntegratorLookup interpolates linearly between neighbouring
        /// entries.
        /// </summary>
        public static readonly float[] DoubleIntegratorTable = new float[33] {0f, 111.88f, 316.42f, 457.74f, 502.9f,
                                                                              489.36f, 447.5f, 398.7f, 351.22f, 306.48f,
                                                                              268.81f, 235.54f, 207.59f, 183.87f, 163.43f,
                                                                              145.91f, 131f, 118.32f, 106.86f, 97.05f,
                                                                              88.72f, 81.32f, 74.7f, 68.63f, 63.63f,
                                                                              59.03f, 54.77f, 50.96f, 47.69f, 44.54f,
                                                                              41.74f, 39.25f, 36.92f };

        private const float DoubleIntegratorCrossoverFreq = 16.0f; //Hz

        private const float IntegratorTableResolution = 0.25f;
        /// <summary>
        /// Holds 41 entries spaced IntegratorTableResolution (0.25) apart, spanning 0 to 10 in
        /// frequency. IntegratorLookup interpolates linearly between neighbours.
        /// </summary>
        public static readonly float[] IntegratorTable = new float[41] {0f, 4.04f, 7.74f, 10.54f, 12.82f,
                                                                        14.36f, 15.13f, 15.64f, 15.55f, 15.49f,
                                                                        15.13f, 14.77f, 14.27f, 13.82f, 13.28f,
                                                                        12.82f, 12.3f, 11.9f, 11.36f, 11.06f,
                                                                        10.6f, 10.29f, 9.86f, 9.59f, 9.2f,
                                                                        8.98f, 8.64f, 8.43f, 8.13f, 7.94f,
                                                                        7.66f, 7.49f, 7.24f, 7.09f, 6.86f,
                                                                        6.73f, 6.53f, 6.39f, 6.21f, 6.09f,
                                                                        5.91f };

        private const float IntegratorCrossoverFreq = 10.0f; //Hz

        /// <summary>
        /// Sample rate used throughout. The time step is 1 / _framerate, and the frequency step is
        /// _framerate / 2 divided by the number of spectrum points. A rate of 0 gives an infinite
        /// time step through double division rather than an exception.
        /// </summary>
        private double _framerate = 0d;

        /// <summary>
        /// Both steps are null until computed. The constructors and CoreFromXml compute both, and
        /// the Convert and Scale methods refill either lazily when it is null or not positive,
        /// taking the frequency step from the length of the array they were handed.
        /// </summary>
        private double? _deltaFreq = null;
        private double? _deltaTime = null;
        /// <summary>
        /// Passed through unchanged into every ScaledDataSetF. It is archived as rpm and read back
        /// only from version 15, so older archives leave it at 0.
        /// </summary>
        private double _rpm = 0;

        private QUAVIREX.Common.enUnitSystem _unitSystem;   // user metric or english units
        /// <summary>
        /// SpecAmplUnitString and GetSpecConversionFactor index this array with the integer value
        /// of an enAmplitudeUnits, so it needs an entry for each unit they are called with. The
        /// copy constructor and both preference setters keep the caller's array by reference.
        /// </summary>
        private QUAVIREX.Common.enUnitMode[] _unitModes;    //  [acceleration? displacement? velocity?]
        private QUAVIREX.Common.enAcquisitionMode _acqMode;
        private QUAVIREX.Common.enLightingType _lightingType;  // flash or strobe lighting

        /// <summary>
        /// Selects which preference pair applies. Displacement uses the disp* members of _ampUnits
        /// and Acceleration the accel* members; any other value makes WfrmAmpUnits and SpecAmpUnits
        /// report Custom.
        /// </summary>
        private QUAVIREX.Common.enAmplitudeUnits _sourceAmpUnits;  // source amplitude units: Disp, Vel, Accel - of signals grabbed from camera

        /// <summary>
        /// Holds six target units: waveform and spectrum targets for displacement sources, the same
        /// pair for acceleration sources, and the transient and path targets. UpdateUnitPrefs
        /// compares and copies them member by member.
        /// </summary>
        private structAmpUnits _ampUnits;  // collections of application ROI amplitude unit preferences

        private QUAVIREX.Common.enFreqUnits _freqUnits;    // frequency units

        private double _distance;
        private string _distanceName;
        private QUAVIREX.Common.enDistanceUnits _distanceUnit;

        /// <summary>
        /// _errorCount caches the number of true flags in _errors. The constructors, TrimData and
        /// CoreFromXml set it, but the Errors setter does not, so assigning Errors leaves
        /// GetErrorCount reporting the earlier count.
        /// </summary>
        private bool[] _errors;
        private int _errorCount;

        /// <summary>
        /// -1 marks the MaxNumSamples cache as not yet computed.
        /// </summary>
        private int _maxNumSamples = -1;
        #endregion

        #region Constructors

        /// <summary>
        /// ROICalcContainer constructor - encapsulates all the stuff we need to have for calculations
        /// </summary>
        /// <param name="roi"></param>
        /// <param name="wfrmX"></param>
        /// <param name="wfrmY"></param>
        /// <param name="specX"></param>
        /// <param name="specY"></param>
        /// <param name="specStart"></param>
        /// <param name="specEnd"></param>
        /// <param name="framerate"></param>
        /// <param name="rpm"></param>
        /// <param name="unitSystem"></param>
        /// <param name="acqMode"></param>
        /// <param name="lightingType"></param>
        /// <param name="ampUnits"></param>
        /// <param name="sourceAmpUnit"></param>
        /// <param name="unitModes"></param>
        /// <param name="errors"></param>
        public ROICalcContainer(Roi roi,
                                float[] wfrmX, float[] wfrmY,
                                float[] specX, float[] specY,
                                double specStart, double specEnd,
                                double framerate, double rpm,
                                QUAVIREX.Common.enUnitSystem unitSystem, QUAVIREX.Common.enAcquisitionMode acqMode, QUAVIREX.Common.enLightingType lightingType,
                                structAmpUnits ampUnits, QUAVIREX.Common.enAmplitudeUnits sourceAmpUnit, QUAVIREX.Common.enUnitMode[] unitModes,
                                QUAVIREX.Common.enFreqUnits freqUnits,
                                bool[] errors,
                                double distance, QUAVIREX.Common.enDistanceUnits distanceUnit, string distanceName,
                                int calcIdx,
                                float anchorX = 0f, float anchorY = 0f)
        {
            // Stores every array by reference, so later in-place edits by the caller or by
            // RotateData and RescaleData are seen on both sides until an array is replaced. The Z
            // axis, right-edge anchor, transient arrays and path segments keep their defaults.
            _roi = roi;

            _wfrmX = wfrmX;
            _wfrmY = wfrmY;
            _specX = specX;
            _specY = specY;
            _specStart = specStart;
            _specEnd = specEnd;

            _framerate = framerate;

            _unitSystem = unitSystem;
            _acqMode = acqMode;
            _lightingType = lightingType;
            _ampUnits = ampUnits;
            _sourceAmpUnits = sourceAmpUnit;

            _unitModes = unitModes;
            _freqUnits = freqUnits;

            // These steps run after the spectra and frame rate are assigned, because
            // UpdateDeltaFreq reads _specX, _specY and _framerate. A frame rate of 1000 with 512
            // spectrum points gives a step of 1000 / 2 / 512 = 0.9765625.
            _deltaTime = (1d / _framerate);
            UpdateDeltaFreq();

            _rpm = rpm;

            _errors = errors;
            _errorCount = 0;
            // Counts the true flags once here, and a null or empty array leaves the count at 0.
            // For example, flags {false, true, true, false} give 2.
            if (_errors != null && _errors.Length > 0)
            {
                for (int i = 0; i < _errors.Length; i++)
                {
                    if (_errors[i])
                        _errorCount++;
                }
            }

            _distance = distance;
            _distanceName = distanceName;
            _distanceUnit = distanceUnit;

            _calcIdx = calcIdx;

            _anchorX = anchorX;
            _anchorY = anchorY;
        }

        /// <summary>
        /// Constructor - /w 3 axis support
        /// </summary>
        /// <param name="roi"></param>
        /// <param name="wfrmX"></param>
        /// <param name="wfrmY"></param>
        /// <param name="wfrmZ"></param>
        /// <param name="specX"></param>
        /// <param name="specY"></param>
        /// <param name="specZ"></param>
        /// <param name="specStart"></param>
        /// <param name="specEnd"></param>
        /// <param name="framerate"></param>
        /// <param name="rpm"></param>
        /// <param name="unitSystem"></param>
        /// <param name="ampUnits"></param>
        /// <param name="sourceAmpUnit"></param>
        /// <param name="unitModes"></param>
        /// <param name="freqUnits"></param>
        /// <param name="errors"></param>
        /// <param name="distance"></param>
        /// <param name="distanceUnit"></param>
        /// <param name="distanceName"></param>
        /// <param name="calcIdx"></param>
        /// <param name="anchorX"></param>
        /// <param name="anchorY"></param>
        /// <param name="anchorZ"></param>
        /// <param name="anchorRightX"></param>
        /// <param name="anchorRightY"></param>
        /// <param name="leftFeatureLocs"></param>
        /// <param name="rightFeatureLocs"></param>
        public ROICalcContainer(Roi roi,
                                float[] wfrmX, float[] wfrmY, float[] wfrmZ,
                                float[] specX, float[] specY, float[] specZ,
                                double specStart, double specEnd,
                                double framerate, double rpm,
                                QUAVIREX.Common.enUnitSystem unitSystem,   structAmpUnits ampUnits, QUAVIREX.Common.enAmplitudeUnits sourceAmpUnit, QUAVIREX.Common.enUnitMode[] unitModes,
                                QUAVIREX.Common.enFreqUnits freqUnits,
                                bool[] errors,
                                double distance, QUAVIREX.Common.enDistanceUnits distanceUnit, string distanceName = null,
                                int calcIdx = -1,
                                float anchorX = 0f, float anchorY = 0f, float anchorZ=0f,
                                float anchorRightX = 0f, float anchorRightY = 0f,
                                PointF[][] leftFeatureLocs = null,
                                PointF[][] rightFeatureLocs = null)
        {
            // This three-axis variant has no acquisition-mode or lighting parameters and fixes
            // them to StripChart and Strobe below. It takes both left and right feature overlays.
            // Its transient arrays and path segments stay null, so methods that need an active
            // path segment throw NullReferenceException on an instance built this way.
            _roi = roi;

            _wfrmX = wfrmX;
            _wfrmY = wfrmY;
            _wfrmZ = wfrmZ;
            _specX = specX;
            _specY = specY;
            _specZ = specZ;
            _specStart = specStart;
            _specEnd = specEnd;

            _framerate = framerate;

            _unitSystem = unitSystem;
            _acqMode = QUAVIREX.Common.enAcquisitionMode.StripChart;
            _lightingType = QUAVIREX.Common.enLightingType.Strobe;

            _ampUnits = ampUnits;
            _sourceAmpUnits = sourceAmpUnit;

            _unitModes = unitModes;
            _freqUnits = freqUnits;

            _deltaTime = (1d / _framerate);
            UpdateDeltaFreq();

            _rpm = rpm;

            _errors = errors;
            _errorCount = 0;
            if (_errors != null && _errors.Length > 0)
            {
                for (int i = 0; i < _errors.Length; i++)
                {
                    if (_errors[i])
                        _errorCount++;
                }
            }

            _distance = distance;
            _distanceName = distanceName;
            _distanceUnit = distanceUnit;

            _calcIdx = calcIdx;

            _anchorX = anchorX;
            _anchorY = anchorY;
            _anchorZ = anchorZ;
            _anchorRightX = anchorRightX;
            _anchorRightY = anchorRightY;

            // The left overlay is kept in _transFeatureLocs, which TransFeatureLocs and
            // LeftFeatureLocs both return.
            _transFeatureLocs = leftFeatureLocs;
            _rightFeatureLocs = rightFeatureLocs;
        }

        /// <summary>
        /// Constructor - With transient data
        /// </summary>
        /// <param name="roi"></param>
        /// <param name="wfrmX"></param>
        /// <param name="wfrmY"></param>
        /// <param name="specX"></param>
        /// <param name="specY"></param>
        /// <param name="specStart"></param>
        /// <param name="specEnd"></param>
        /// <param name="framerate"></param>
        /// <param name="rpm"></param>
        /// <param name="unitSystem"></param>
        /// <param name="acqMode"></param>
        /// <param name="lightingType"></param>
        /// <param name="ampUnits"></param>
        /// <param name="sourceAmpUnit"></param>
        /// <param name="unitModes"></param>
        /// <param name="freqUnits"></param>
        /// <param name="errors"></param>
        /// <param name="distance"></param>
        /// <param name="distanceUnit"></param>
        /// <param name="distanceName"></param>
        /// <param name="transWfrmX"></param>
        /// <param name="transWfrmY"></param>
        /// <param name="transErrors"></param>
        /// <param name="transSmoothWfrmX"></param>
        /// <param name="transSmoothWfrmY"></param>
        /// <param name="transCalcIdx"></param>
        /// <param name="transPixX"></param>
        /// <param name="transPixY"></param>
        /// <param name="transPathSegs"></param>
        /// <param name="transActiveSeg"></param>
        /// <param name="transFeatureLocs"></param>
        public ROICalcContainer(Roi roi,
                                float[] wfrmX, float[] wfrmY,
                                float[] specX, float[] specY,
                                double specStart, double specEnd,
                                double framerate, double rpm,
                                QUAVIREX.Common.enUnitSystem unitSystem, QUAVIREX.Common.enAcquisitionMode acqMode, QUAVIREX.Common.enLightingType lightingType,
                                structAmpUnits ampUnits, QUAVIREX.Common.enAmplitudeUnits sourceAmpUnit, QUAVIREX.Common.enUnitMode[] unitModes,
                                QUAVIREX.Common.enFreqUnits freqUnits,
                                bool[] errors,
                                double distance, QUAVIREX.Common.enDistanceUnits distanceUnit, string distanceName,
                                float[] transWfrmX, float[] transWfrmY,
                                bool[] transErrors,
                                float[] transSmoothWfrmX, float[] transSmoothWfrmY,
                                int transCalcIdx = -1,
                                float[] transPixX = null, float[] transPixY = null,
                                QUAVIREX.Calculations.TransPathSegment[] transPathSegs = null, int transActiveSeg = -1,
                                PointF[][] transFeatureLocs = null)
        {
            // This transient variant takes detail, smoothed and pixel tracks per axis plus path
            // segments, on top of the standard data. Its calc index comes from transCalcIdx and
            // may be moved into a data segment, and its anchor fields end up holding offsets
            // rather than the static anchor. It takes no Z data, right-edge anchors or right
            // overlay.
            _roi = roi;

            _wfrmX = wfrmX;
            _wfrmY = wfrmY;
            _specX = specX;
            _specY = specY;
            _specStart = specStart;
            _specEnd = specEnd;

            _framerate = framerate;

            _unitSystem = unitSystem;
            _acqMode = acqMode;
            _lightingType = lightingType;
            _ampUnits = ampUnits;
            _sourceAmpUnits = sourceAmpUnit;

            _unitModes = unitModes;
            _freqUnits = freqUnits;

            _deltaTime = (1d / _framerate);
            UpdateDeltaFreq();

            _rpm = rpm;

            _errors = errors;
            _errorCount = 0;
            if (_errors != null && _errors.Length != 0)
            {
                for (int i = 0; i < _errors.Length; i++)
                {
                    if (_errors[i])
                        _errorCount++;
                }
            }

            _distance = distance;
            _distanceName = distanceName;
            _distanceUnit = distanceUnit;

            // transCalcIdx is this constructor's only calc index. It is corrected below before the
            // anchor offsets are computed, so the offsets use the corrected index.
            _calcIdx = transCalcIdx;

            _transErrors = transErrors;
            _transWfrmX = transWfrmX;
            _transWfrmY = transWfrmY;
            _transSmoothWfrmX = transSmoothWfrmX;
            _transSmoothWfrmY = transSmoothWfrmY;

            _transPixX = transPixX;
            _transPixY = transPixY;
            _transPathSegs = transPathSegs;
            _transActiveSeg = transActiveSeg;
            // When segments exist and the calc index lies outside every data range, it is replaced
            // by the nearest segment boundary that IsIndexInSegment reports. The replacement is
            // written both here and to the ROI's TransCalcIndex. With a non-empty segment list
            // that boundary is always a real segment index, never -1, and _roi must not be null.
            if (_transPathSegs != null && _transPathSegs.Length > 0)
            {
                int altIdx;
                if (!IsIndexInSegment(transCalcIdx, out altIdx))
                {
                    _calcIdx = altIdx;
                    _roi.TransCalcIndex = _calcIdx;
                }
            }

            _transFeatureLocs = transFeatureLocs;

            // v15a - refactor so we only have static version of standard anchor in the container.  transiet / path anchor returns delta for image location adjustment.
            _anchorX = roi.AnchorImage != null && _transPixX != null && _calcIdx >= 0 && _transPixX.Length > _calcIdx ? roi.AnchorImage.Value.X - _transPixX[_calcIdx] : 0.0f;
            // Each anchor is ROI.AnchorImage minus the tracked pixel at the calc index:
            // AnchorImage.X 120 and _transPixX[_calcIdx] 100 give 20. It is 0 when the ROI has no
            // AnchorImage, the track is null or the index is outside it. roi is dereferenced in
            // both lines, so it must not be null.
            _anchorY = roi.AnchorImage != null && _transPixY != null && _calcIdx >= 0 && _transPixY.Length > _calcIdx ? roi.AnchorImage.Value.Y - _transPixY[_calcIdx] : 0.0f;
        }

        /// <summary>
        /// Constructor - with ROI reference only
        /// </summary>
        /// <param name="roi"></param>
        public ROICalcContainer(Roi roi)
        {
            // Every other field keeps its default: arrays and steps null, frame rate 0, and calc
            // index, active segment and sample cache all -1.
            _roi = roi;
        }

        /// <summary>
        /// parameter-less constructor
        /// </summary>
        public ROICalcContainer()
        { }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="src"></param>
        public ROICalcContainer(ROICalcContainer src, Roi roi)
        {
            // Builds an independent copy for a different ROI by giving each data array its own
            // buffer. TrimData, RotateData, CropData or RescaleData on one instance therefore
            // leave the other unchanged. _unitModes and the path segment objects stay shared, and
            // the time and frequency steps are recomputed rather than copied. The sample cache,
            // UnitString, archived ROI name and archive version are not copied and start at their
            // defaults.
            _roi = roi;

            if (src._wfrmX != null)
            {
                _wfrmX = new float[src._wfrmX.Length];
                src._wfrmX.CopyTo(_wfrmX, 0);
            }

            if (src._wfrmY != null)
            {
                _wfrmY = new float[src._wfrmY.Length];
                src._wfrmY.CopyTo(_wfrmY, 0);
            }

            if (src._specX != null)
            {
                _specX = new float[src._specX.Length];
                src._specX.CopyTo(_specX, 0);
            }

            if (src._specY != null)
            {
                _specY = new float[src._specY.Length];
                src._specY.CopyTo(_specY, 0);
            }

            if (src._wfrmZ != null)
            {
                _wfrmZ = new float[src._wfrmZ.Length];
                src._wfrmZ.CopyTo(_wfrmZ, 0);
            }

            if (src._specZ != null)
            {
                _specZ = new float[src._specZ.Length];
                src._specZ.CopyTo(_specZ, 0);
            }

            _specStart = src._specStart;
            _specEnd = src._specEnd;

            _framerate = src._framerate;

            _unitSystem = src._unitSystem;
            _acqMode = src._acqMode;
            _lightingType = src._lightingType;

            // just a shallow copy, not an entirely new array instance
            _ampUnits = src._ampUnits;
            _sourceAmpUnits = src._sourceAmpUnits;
            
            _unitModes = src._unitModes;

            _freqUnits = src._freqUnits;

            // Both steps are recomputed from the copied frame rate and spectra, so a DeltaTime or
            // DeltaFreq assigned on the source through its setter does not carry over.
            _deltaTime = (1d / _framerate);
            UpdateDeltaFreq();

            _rpm = src.RPM;

            if (src._errors != null)
            {
                _errors = new bool[src._errors.Length];
                src._errors.CopyTo(_errors, 0);
            }

            _errorCount = src._errorCount;

            _distance = src._distance;
            _distanceName = src._distanceName;
            _distanceUnit = src._distanceUnit;

            _calcIdx = src._calcIdx;

            if (src._transErrors != null)
            {
                _transErrors = new bool[src._transErrors.Length];
                src._transErrors.CopyTo(_transErrors, 0);
            }

            if (src._transWfrmX != null)
            {
                _transWfrmX = new float[src._transWfrmX.Length];
                src._transWfrmX.CopyTo(_transWfrmX, 0);
            }

            if (src._transWfrmY != null)
            {
                _transWfrmY = new float[src._transWfrmY.Length];
                src._transWfrmY.CopyTo(_transWfrmY, 0);
            }

            if (src._transSmoothWfrmX != null)
            {
                _transSmoothWfrmX = new float[src._transSmoothWfrmX.Length];
                src._transSmoothWfrmX.CopyTo(_transSmoothWfrmX, 0);
            }

            if (src._transSmoothWfrmY != null)
            {
                _transSmoothWfrmY = new float[src._transSmoothWfrmY.Length];
                src._transSmoothWfrmY.CopyTo(_transSmoothWfrmY, 0);
            }

            if (src._transPixX != null)
            {
                _transPixX = new float[src._transPixX.Length];
                src._transPixX.CopyTo(_transPixX, 0);
            }

            if (src._transPixY != null)
            {
                _transPixY = new float[src._transPixY.Length];
                src._transPixY.CopyTo(_transPixY, 0);
            }

            if (src._transPathSegs != null)
            {
                // new array, segment references are shared since TransPathSegment is a class reference type - not a struct
                _transPathSegs = new TransPathSegment[src._transPathSegs.Length];
                for (int i = 0; i < src._transPathSegs.Length; i++)
                {
                    _transPathSegs[i] = src._transPathSegs[i];
                }
            }
            _transActiveSeg = src._transActiveSeg;

            // Inner point arrays are copied as well. PointF is a value type, so the copied points
            // are independent, which matters because RotateData and CropData write each point's X
            // and Y in place. Null inner entries stay null.
            if (src._transFeatureLocs != null)
            {
                _transFeatureLocs = new PointF[src._transFeatureLocs.Length][];
                for (int i = 0; i < src._transFeatureLocs.Length; i++)
                {
                    if (src._transFeatureLocs[i] != null)
                    {
                        _transFeatureLocs[i] = new PointF[src._transFeatureLocs[i].Length];
                        src._transFeatureLocs[i].CopyTo(_transFeatureLocs[i], 0);
                    }
                }
            }

            if (src._rightFeatureLocs != null)
            {
                _rightFeatureLocs = new PointF[src._rightFeatureLocs.Length][];
                for (int i = 0; i < src._rightFeatureLocs.Length; i++)
                {
                    if (src._rightFeatureLocs[i] != null)
                    {
                        _rightFeatureLocs[i] = new PointF[src._rightFeatureLocs[i].Length];
                        src._rightFeatureLocs[i].CopyTo(_rightFeatureLocs[i], 0);
                    }
                }
            }

            _anchorX = src._anchorX;
            _anchorY = src._anchorY;
            _anchorZ = src._anchorZ;
            _anchorRightX = src._anchorRightX;
            _anchorRightY = src._anchorRightY;
        }

        #endregion Constructors

        #region Resampling Functions

        /// <summary>
        /// Linear interpolation in IntegratorTable: the frequency divided by 0.25 gives a
        /// fractional index, whose integer part picks the lower entry and whose fraction weights
        /// the upper one. For example, 1.1 gives 4.4, so 0.6 * 12.82 + 0.4 * 14.36 = 13.436. The
        /// entry at index + 1 is always read, so the frequency must be at least 0 and below 10. At
        /// 10 or above, the read passes the 41-entry table and throws IndexOutOfRangeException.
        /// </summary>
        public float IntegratorLookup(float frequency)
        {
            float frequency_index_float = frequency / IntegratorTableResolution;
            int frequency_index_int = (int)frequency_index_float;
            float frequency_residual = frequency_index_float - frequency_index_int;

            return (1.0f - frequency_residual) * IntegratorTable[frequency_index_int] + frequency_residual * IntegratorTable[frequency_index_int + 1];
        }

        /// <summary>
        /// Same interpolation over DoubleIntegratorTable with 0.5 spacing: 3.2 gives index 6.4, so
        /// 0.6 * 447.5 + 0.4 * 398.7 = 427.98. The next entry is always read and the table has 33
        /// entries, so valid inputs run from 0 up to but not including 16.
        /// </summary>
        public float DoubleIntegratorLookup(float frequency)
        {
            float frequency_index_float = frequency / DoubleIntegratorTableResolution;
            int frequency_index_int = (int)frequency_index_float;
            float frequency_residual = frequency_index_float - frequency_index_int;

            return (1.0f - frequency_residual) * DoubleIntegratorTable[frequency_index_int] + frequency_residual * DoubleIntegratorTable[frequency_index_int + 1];
        }

        /// <summary>
        /// Derives the frequency step as the half sample rate divided by the spectrum length,
        /// preferring _specX and falling back to _specY when X is null or empty. For example, a
        /// frame rate of 500 with 250 points gives 500 / 2 / 250 = 1. With neither spectrum the
        /// step stays null: DeltaFreq then reads 0, and the spectrum conversions derive a step from
        /// whatever array they are given.
        /// </summary>
        public void UpdateDeltaFreq()
        {
            _deltaFreq = null;
            int numSpecPts = 0;
            if (_specX != null && _specX.Length != 0)
            {
                numSpecPts = _specX.Length;
            }
            else if (_specY != null && _specY.Length != 0)
            {
                numSpecPts = _specY.Length;
            }
            if (numSpecPts > 0)
            {
                _deltaFreq = _framerate / 2.0 / numSpecPts;
            }
        }

        // v15a / v15b - service potential roi segment changes after a waveform crop
        /// <summary>
        /// Determines if a waveform index is in a data segment
        /// Does not exclude index in a data gap
        /// </summary>
        /// <param name="idx">data index</param>
        /// <param name="altIdx">specifies the closest index in a data segment if the returned value is false </param>
        /// <returns>flag indicating if index is in a data segment</returns>
        public bool IsIndexInSegment(int idx, out int altIdx)
        {
            // Walks the segments in array order, so it relies on them being sorted by DataStartIdx
            // with non-overlapping ranges. The first segment whose start lies beyond idx means idx
            // sits in the gap before it, and an idx inside a start..end range returns true. An idx
            // beyond the last segment maps to the last DataEndIdx. A null or empty list returns
            // false with altIdx -1.
            altIdx = -1;

            if (_transPathSegs == null || _transPathSegs.Length == 0)
                return false;
            for (int i = 0; i < _transPathSegs.Length; i++)
            {
                // In the gap case the closer neighbouring boundary wins. With segments 10..20 and
                // 30..40, idx 24 has offsets 4 and 6 and picks 20. Idx 25 has 5 and 5, and the
                // strict less-than sends ties to the later start, 30. Before the first segment
                // there is no previous one, so idx 3 picks 10.
                if (idx < _transPathSegs[i].DataStartIdx)
                {
                    if (i > 0)
                    {
                        int prevOffset = idx - _transPathSegs[i - 1].DataEndIdx;
                        int currOffset = _transPathSegs[i].DataStartIdx - idx;
                        if (prevOffset < currOffset)
                            altIdx = _transPathSegs[i - 1].DataEndIdx;
                        else
                            altIdx = _transPathSegs[i].DataStartIdx;
                    }
                    else
                        altIdx = _transPathSegs[i].DataStartIdx;
                    return false;
                }
                else if (idx <= _transPathSegs[i].DataEndIdx)
                {
                    return true;
                }
            }
            altIdx = _transPathSegs[_transPathSegs.Length - 1].DataEndIdx;
            return false;
        }

        // v15
        /// <summary>
        /// Determines if a waveform index is in the active path segment
        /// </summary>
        /// <param name="idx">data index</param>
        /// <param name="altIdx">specifies the closest index in the active path segment if the returned value is false</param>
        /// <returns>flag indicating if index is in the active path segment</returns>
        public bool IsIndexInActiveSegment(int idx, out int altIdx)
        {
            // Checks only the active segment's path range, inclusive at both ends, and otherwise
            // clamps to the nearer end. With path range 100..149, 120 returns true, 90 gives
            // altIdx 100 and 160 gives 149. With no segments or no active segment it returns false
            // and altIdx stays -1. An active index at or past the segment count is not checked
            // here and throws.
            altIdx = -1;

            if (_transPathSegs == null
                    || _transPathSegs.Length == 0
                    || _transActiveSeg < 0)
                return false;
            if (idx >= _transPathSegs[_transActiveSeg].PathStartIdx
                    && idx <= _transPathSegs[_transActiveSeg].PathEndIdx)
                return true;
            if (idx < _transPathSegs[_transActiveSeg].PathStartIdx)
                altIdx = _transPathSegs[_transActiveSeg].PathStartIdx;
            else if (idx > _transPathSegs[_transActiveSeg].PathEndIdx)
                altIdx = _transPathSegs[_transActiveSeg].PathEndIdx;
            return false;
        }

        #endregion

        #region Properties & Accessors

        /// <summary>
        /// ROI property - read / write
        /// </summary>
        public Roi Roi
        {
            get
            {
                return _roi;
            }
            set
            {
                _roi = value;
            }
        }

        #region Unit Mode Properties
        /// <summary>
        /// Unit Mode Properties
        /// </summary>
        /// <param name="unitSystem"></param>
        /// <param name="unitModes"></param>
        public void SetUnitsPrefs(QUAVIREX.Common.enUnitSystem unitSystem, structAmpUnits ampUnits, QUAVIREX.Common.enUnitMode[] unitModes, QUAVIREX.Common.enFreqUnits freqUnits)
        {
            // Overwrites all four preferences without checking for changes and keeps unitModes by
            // reference. UpdateUnitPrefs is the change-detecting variant, and it leaves the
            // frequency units set here alone.
            _unitSystem = unitSystem;
            _ampUnits = ampUnits;
            _unitModes = unitModes;
            _freqUnits = freqUnits;
        }

        /// <summary>
        /// Unit System property - read only
        /// </summary>
        public QUAVIREX.Common.enUnitSystem UnitSystem
        {
            get
            {
                return _unitSystem;
            }
        }

        /// <summary>
        /// UnitMode property - read only
        /// </summary>
        public QUAVIREX.Common.enUnitMode[] UnitModes
        {
            get
            {
                return _unitModes;
            }
        }

        /// <summary>
        /// Updates the unit preferences
        /// </summary>
        /// <param name="unitModes"></param>
        /// <returns>true if preferences changes</returns>
        public bool UpdateUnitPrefs(QUAVIREX.Common.enUnitSystem unitSystem, structAmpUnits ampUnits, QUAVIREX.Common.enUnitMode[] unitModes)
        {
            // Returns true when the unit system, any of the six amplitude unit members or the unit
            // modes differ. For example, the same system and modes with only pathAmpUnits going
            // from Displacement to Velocity returns true and updates only that member.
            bool unitPrefsChanged = false;

            if (_unitSystem != unitSystem)
            {
                _unitSystem = unitSystem;
                unitPrefsChanged = true;
            }

            // compare amplitude units and update only if changed
            //   We're just going to do this the easy way - 
            //   check the number of unit members
            if (_ampUnits.dispWfrmAmpUnits != ampUnits.dispWfrmAmpUnits)
            {
                _ampUnits.dispWfrmAmpUnits = ampUnits.dispWfrmAmpUnits;
                unitPrefsChanged = true;
            }
            if (_ampUnits.accelWfrmAmpUnits != ampUnits.accelWfrmAmpUnits)
            {
                _ampUnits.accelWfrmAmpUnits = ampUnits.accelWfrmAmpUnits;
                unitPrefsChanged = true;
            }
            if (_ampUnits.dispSpecAmpUnits != ampUnits.dispSpecAmpUnits)
            {
                _ampUnits.dispSpecAmpUnits = ampUnits.dispSpecAmpUnits;
                unitPrefsChanged = true;
            }
            if (_ampUnits.accelSpecAmpUnits != ampUnits.accelSpecAmpUnits)
            {
                _ampUnits.accelSpecAmpUnits = ampUnits.accelSpecAmpUnits;
                unitPrefsChanged = true;
            }
            if (_ampUnits.transAmpUnits != ampUnits.transAmpUnits)
            {
                _ampUnits.transAmpUnits = ampUnits.transAmpUnits;
                unitPrefsChanged = true;
            }
            if (_ampUnits.pathAmpUnits != ampUnits.pathAmpUnits)
            {
                _ampUnits.pathAmpUnits = ampUnits.pathAmpUnits;
                unitPrefsChanged = true;
            }

            // compare unit modes and update only if some have changed
            bool unitModesChanged = false;
            // Compares the first _unitModes.Length entries and reads unitModes at each of them.
            // The new array must therefore be at least as long as the current one, _unitModes must
            // not be null, and extra trailing entries are not compared. On a difference the
            // caller's array replaces the stored one by reference.
            for (int i = 0; i < _unitModes.Length; i++)
            {
                if (_unitModes[i] != unitModes[i])
                {
                    unitModesChanged = true;
                    break;
                }
            }

            if (unitModesChanged)
            {
                _unitModes = unitModes;
                unitPrefsChanged = true;
            }

            return unitPrefsChanged;
        }
        #endregion Unit Mode Properties

        #region waveform, spec helpers
        /// <summary>
        /// specialized for Roi canvas overlay refresh
        /// </summary>
        public int MaxNumSamples
        {
            get
            {
                // Computed on first read as the longest of the standard and transient X and Y
                // waveforms, ignoring null arrays, and 0 when all are null. The Z waveform is not
                // considered. The cache is never reset, so arrays replaced later through the
                // setters or TrimData do not change the value returned.
                if (_maxNumSamples < 0)
                {
                    _maxNumSamples = 0;
                    if (_wfrmX != null && _wfrmX.Length > _maxNumSamples)
                        _maxNumSamples = _wfrmX.Length;
                    if (_wfrmY != null && _wfrmY.Length > _maxNumSamples)
                        _maxNumSamples = _wfrmY.Length;
                    if (_transWfrmX != null && _transWfrmX.Length > _maxNumSamples)
                        _maxNumSamples = _transWfrmX.Length;
                    if (_transWfrmY != null && _transWfrmY.Length > _maxNumSamples)
                        _maxNumSamples = _transWfrmY.Length;
                }
                return _maxNumSamples;
            }
        }

        /// <summary>
        /// Accessor - for lecacy MobileUI
        /// </summary>
        /// <param name="wfrmX">X dir displacement in user units (microns, mil, mm, in)</param>
        /// <param name="wfrmY">Y dir displacement in user units</param>
        public void GetWaveforms(out float[] wfrmX, out float[] wfrmY, out float[] wfrmZ)
        {
            // Hands out the stored arrays themselves, so a caller's edits change this container's
            // data.
            wfrmX = _wfrmX;
            wfrmY = _wfrmY;
            wfrmZ = _wfrmZ;
        }

        /// <summary>
        /// X spectrum accessor
        /// </summary>
        public float[] SpecX
        {
            get { return _specX; }
            set { _specX = value; }
        }

        /// <summary>
        /// Accessor - for trend extents determination
        /// Abs min is safe to assume to be zero
        /// </summary>
        /// <param name="ampMax"></param>
        /// <param name="ampMin"></param>
        public void GetSpecXLimits(out float ampMin, out float ampMax)
        {
            // always start at 0 for amplitude units
            ampMin = 0;
            // The maximum is in stored units, not display units. LINQ Max throws
            // ArgumentNullException when _specX is null and InvalidOperationException when it is
            // empty.
            ampMax = _specX.Max();
        }

        /// <summary>
        /// Y spectrum accessor
        /// </summary>
        public float[] SpecY
        {
            get { return _specY; }
            set { _specY = value; }
        }

        /// <summary>
        /// 3rd axis spectrum accessor
        /// </summary>
        public float[] SpecZ
        {
            get { return _specZ; }
            set { _specZ = value; }
        }

        /// <summary>
        /// Spec in user units
        /// Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampMax"></param>
        /// <param name="ampMin"></param>
        public void GetSpecYLimits(out float ampMin, out float ampMax)
        {
            // always start at 0 for amplitude units
            ampMin = 0;
            // Same as GetSpecXLimits for _specY: values are in stored units, and a null or empty
            // spectrum makes Max throw.
            ampMax = _specY.Max();
        }

        /// <summary>
        /// Spec in X in display units
        /// Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampUnit"></param>
        public float[] GetSpecXDisplay(out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            // Goes through ConvertSpecForDisplay, which may set _deltaFreq from this spectrum's
            // length when no positive step is cached yet.
            float[] result = ConvertSpecForDisplay(_specX, out ampUnit);
            return result;
        }

        /// <summary>
        /// Spec in X in display units
        /// Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampMinDisp"></param>
        /// <param name="ampMaxDisp"></param>
        public void GetSpecXLimitsDisplay(out float ampMinDisp, out float ampMaxDisp, out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            // The whole spectrum is converted before its maximum is taken, so the limit is in the
            // returned display unit rather than the stored one.
            float[] dispSpecX = ConvertSpecForDisplay(_specX, out ampUnit);
            // always start at 0 for amplitude units
            ampMinDisp = 0;
            ampMaxDisp = dispSpecX.Max();
        }

        /// <summary>
        /// Spec in Y in display units
        /// Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampUnit"></param>
        /// <returns></returns>
        public float[] GetSpecYDisplay(out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            return ConvertSpecForDisplay(_specY, out ampUnit);
        }

        /// <summary>
        /// Spec in Y
        /// Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampMinDisp"></param>
        /// <param name="ampMaxDisp"></param>
        public void GetSpecYLimitsDisplay(out float ampMinDisp, out float ampMaxDisp, out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            float[] dispSpecY = ConvertSpecForDisplay(_specY, out ampUnit);
            // always start at 0 for amplitude units
            ampMinDisp = 0;
            ampMaxDisp = dispSpecY.Max();
        }

        /// <summary>
        /// Spec Accessor
        /// Data value conversion - basic RMS <-> PK conversion handled here
        /// </summary>
        /// <param name="orient"></param>
        /// <param name="color"></param>
        /// <param name="legendName"></param>
        public QUAVIREX.Common.ScaledDataSetF GetScaledSpecDisplay(PlotOrientation orient, Color color, string legendName = null)
        {
            // Any orientation other than X or Y falls through to the Z spectrum, which is null
            // unless three-axis data was supplied. The axis letter becomes the first name of the
            // scaled set and legendName the second.
            if (orient == PlotOrientation.X)
                return ScaleSpecForDisplay(_specX, "X", legendName, color);
            else if (orient == PlotOrientation.Y)
                return ScaleSpecForDisplay(_specY, "Y", legendName, color);
            else
                return ScaleSpecForDisplay(_specZ, "Z", legendName, color);
        }
        #endregion

        #region Basic Waveform Display Functions

        /// <summary>
        /// X waveform accessor
        /// </summary>
        public float[] WfrmX
        { 
            get { return _wfrmX; } 
            set { _wfrmX = value; }
        }

        /// <summary>
        /// Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampMax"></param>
        /// <param name="ampMin"></param>
        public void GetWfrmXLimits(out float ampMin, out float ampMax)
        {
            // Raw limits in stored units. Nothing guards against null here, so a null or empty
            // waveform makes LINQ Min throw.
            ampMin = _wfrmX.Min();
            ampMax = _wfrmX.Max();
        }

        /// <summary>
        /// Y waveform accessor
        /// </summary>
        public float[] WfrmY
        { 
            get { return _wfrmY; } 
            set { _wfrmY = value; }
        }

        /// <summary>
        /// Z waveform accessor
        /// </summary>
        public float[] WfrmZ
        {
            get { return _wfrmZ; }
            set { _wfrmZ = value; }
        }

        /// <summary>
        /// Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampMin"></param>
        /// <param name="ampMax"></param>
        public void GetWfrmYLimits(out float ampMin, out float ampMax)
        {
            // Same as GetWfrmXLimits for _wfrmY, again in stored units.
            ampMin = _wfrmY.Min();
            ampMax = _wfrmY.Max();
        }

        #region X Waveform

        /// <summary>
        /// Waveform Accessor - for trend extents determination
        ///   Abs Min for waveform data can be non-zero
        /// </summary>
        /// <param name="ampUnit"></param>
        public float[] GetWfrmXDisplay(out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            // Converts the full X waveform to the target from WfrmAmpUnits. Even in TransPath mode
            // every sample is converted, whereas ScaleWfrmForDisplay windows to the active
            // segment.
            return ConvertWfrmForDisplay(_wfrmX, out ampUnit);
        }

        /// <summary>
        /// Waveform Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampMinDisp"></param>
        /// <param name="ampMaxDisp"></param>
        public void GetWfrmXLimitsDisplay(out float ampMinDisp, out float ampMaxDisp, out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            // A null waveform yields limits 0..0 with AmpDisplayUnit.None instead of an exception.
            // Otherwise the limits come from the converted copy, so they match the returned unit.
            if (_wfrmX == null)
            {
                ampMinDisp = 0.0f;
                ampMaxDisp = 0.0f;
                ampUnit = QUAVIREX.Common.AmpDisplayUnit.None;
                return;
            }

            float[] dispWfrmX = ConvertWfrmForDisplay(_wfrmX, out ampUnit);
            ampMinDisp = dispWfrmX.Min();
            ampMaxDisp = dispWfrmX.Max();
        }
        #endregion

        #region Y Waveform

        /// <summary>
        /// Waveform Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampUnit"></param>
        public float[] GetWfrmYDisplay(out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            return ConvertWfrmForDisplay(_wfrmY, out ampUnit);
        }

        /// <summary>
        /// Waveform Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampMinDisp"></param>
        /// <param name="ampMaxDisp"></param>
        public void GetWfrmYLimitsDisplay(out float ampMinDisp, out float ampMaxDisp, out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            if (_wfrmY == null)
            {
                ampMinDisp = 0.0f;
                ampMaxDisp = 0.0f;
                ampUnit = QUAVIREX.Common.AmpDisplayUnit.None;
                return;
            }
            float[] dispWfrmY = ConvertWfrmForDisplay(_wfrmY, out ampUnit);
            ampMinDisp = dispWfrmY.Min();
            ampMaxDisp = dispWfrmY.Max();
        }
        #endregion

        #region Z Waveform

        /// <summary>
        /// Waveform Accessor - for trend extents determination
        ///   Abs Min for waveform data can be non-zero
        /// </summary>
        /// <param name="ampUnit"></param>
        public float[] GetWfrmZDisplay(out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            return ConvertWfrmForDisplay(_wfrmZ, out ampUnit);
        }

        /// <summary>
        /// Waveform Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampMinDisp"></param>
        /// <param name="ampMaxDisp"></param>
        public void GetWfrmZLimitsDisplay(out float ampMinDisp, out float ampMaxDisp, out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            if (_wfrmZ == null)
            {
                ampMinDisp = 0.0f;
                ampMaxDisp = 0.0f;
                ampUnit = QUAVIREX.Common.AmpDisplayUnit.None;
                return;
            }

            float[] dispWfrmZ = ConvertWfrmForDisplay(_wfrmZ, out ampUnit);
            ampMinDisp = dispWfrmZ.Min();
            ampMaxDisp = dispWfrmZ.Max();
        }
        #endregion

        /// <summary>
        /// X/Y waveform Accessor - for normalized unit display
        /// </summary>
        /// <param name="wfrmX"></param>
        /// <param name="wfrmY"></param>
        public void GetScaledWfrmsDisplay(out QUAVIREX.Common.ScaledDataSetF wfrmX, out QUAVIREX.Common.ScaledDataSetF wfrmY, 
            Color color,
            enDirectionCombination axisOrient,
            string labelString = null)
        {
            // The first letter of the combination picks the array for wfrmX and the second the
            // array for wfrmY. For example, YZ scales _wfrmY as wfrmX and _wfrmZ as wfrmY, and any
            // unlisted value behaves like XY. In every case, when the two sets come back in
            // different display units, they are passed together to Common.Helpers.NormalizeUnits
            // with AmpDisplayUnit.None.
            switch (axisOrient)
            {
                case enDirectionCombination.XY:
                    wfrmX = ScaleWfrmForDisplay(_wfrmX, "X", labelString, color);
                    wfrmY = ScaleWfrmForDisplay(_wfrmY, "Y", labelString, color);
                    if (wfrmX.DispUnit != wfrmY.DispUnit)
                    {
                        ScaledDataSet[] arSds = new ScaledDataSetF[2] {wfrmX, wfrmY};
                        Common.Helpers.NormalizeUnits(arSds, Common.AmpDisplayUnit.None);
                    }
                    break;
                case enDirectionCombination.XZ:
                    wfrmX = ScaleWfrmForDisplay(_wfrmX, "X", labelString, color);
                    wfrmY = ScaleWfrmForDisplay(_wfrmZ, "Z", labelString, color);
                    if (wfrmX.DispUnit != wfrmY.DispUnit)
                    {
                        ScaledDataSet[] arSds = new ScaledDataSetF[2] { wfrmX, wfrmY };
                        Common.Helpers.NormalizeUnits(arSds, Common.AmpDisplayUnit.None);
                    }
                    break;
                case enDirectionCombination.YX:
                    wfrmX = ScaleWfrmForDisplay(_wfrmY, "Y", labelString, color);
                    wfrmY = ScaleWfrmForDisplay(_wfrmX, "X", labelString, color);
                    if (wfrmX.DispUnit != wfrmY.DispUnit)
                    {
                        ScaledDataSet[] arSds = new ScaledDataSetF[2] { wfrmX, wfrmY };
                        Common.Helpers.NormalizeUnits(arSds, Common.AmpDisplayUnit.None);
                    }
                    break;
                case enDirectionCombination.YZ:
                    wfrmX = ScaleWfrmForDisplay(_wfrmY, "Y", labelString, color);
                    wfrmY = ScaleWfrmForDisplay(_wfrmZ, "Z", labelString, color);
                    if (wfrmX.DispUnit != wfrmY.DispUnit)
                    {
                        ScaledDataSet[] arSds = new ScaledDataSetF[2] { wfrmX, wfrmY };
                        Common.Helpers.NormalizeUnits(arSds, Common.AmpDisplayUnit.None);
                    }
                    break;
                case enDirectionCombination.ZX:
                    wfrmX = ScaleWfrmForDisplay(_wfrmZ, "Z", labelString, color);
                    wfrmY = ScaleWfrmForDisplay(_wfrmX, "X", labelString, color);
                    if (wfrmX.DispUnit != wfrmY.DispUnit)
                    {
                        ScaledDataSet[] arSds = new ScaledDataSetF[2] { wfrmX, wfrmY };
                        Common.Helpers.NormalizeUnits(arSds, Common.AmpDisplayUnit.None);
                    }
                    break;
                case enDirectionCombination.ZY:
                    wfrmX = ScaleWfrmForDisplay(_wfrmZ, "Z", labelString, color);
                    wfrmY = ScaleWfrmForDisplay(_wfrmY, "Y", labelString, color);
                    if (wfrmX.DispUnit != wfrmY.DispUnit)
                    {
                        ScaledDataSet[] arSds = new ScaledDataSetF[2] { wfrmX, wfrmY };
                        Common.Helpers.NormalizeUnits(arSds, Common.AmpDisplayUnit.None);
                    }
                    break;
                default:
                    wfrmX = ScaleWfrmForDisplay(_wfrmX, "X", labelString, color);
                    wfrmY = ScaleWfrmForDisplay(_wfrmY, "Y", labelString, color);
                    if (wfrmX.DispUnit != wfrmY.DispUnit)
                    {
                        ScaledDataSet[] arSds = new ScaledDataSetF[2] { wfrmX, wfrmY };
                        Common.Helpers.NormalizeUnits(arSds, Common.AmpDisplayUnit.None);
                    }
                    break;
            }
        }

        public QUAVIREX.Common.ScaledDataSetF GetScaledWfrmDisplay(PlotOrientation orient, Color color, string labelString = null)
        {
            // As in GetScaledSpecDisplay, any orientation other than X or Y selects the Z
            // waveform. In TransPath mode ScaleWfrmForDisplay windows the result to the active
            // segment's path range.
            if (orient == PlotOrientation.X)
                return ScaleWfrmForDisplay(_wfrmX, "X", labelString, color);
            else if (orient == PlotOrientation.Y)
                return ScaleWfrmForDisplay(_wfrmY, "Y", labelString, color);
            else
                return ScaleWfrmForDisplay(_wfrmZ, "Z", labelString, color);
        }
        #endregion

        #region Quality Management
        /// <summary>
        /// Accessor
        /// </summary>
        public bool[] Errors
        {
            get { return _errors; }
            set { _errors = value; }
        }
        #endregion

        #region Database Management - Core Data for CalcContainer
        /// <summary>
        /// StdCalcIndex Accessor
        /// v15a - deprecated
        /// </summary>
        public int StdCalcIndex { get { return _calcIdx; } }

        /// <summary>
        /// Archived location of the static anchor.
        /// Translate to Roi.AnchorImage for Core ImageCanvas Display Support
        /// .. ROI static anchor
        /// </summary>
        public float StdAnchorX { get { return _anchorX; } }
        /// <summary>
        /// Archived location of the static anchor.
        /// Translate to Roi.AnchorImage for Core ImageCanvas Display Support
        /// .. ROI static anchor
        /// </summary>
        public float StdAnchorY { get { return _anchorY; } }
        /// <summary>
        /// z offset from origin (focal plan for ISO alignment) for anchor image
        /// </summary>
        public float StdAnchorZ { get { return _anchorZ; } }

        /// <summary>
        /// V16- Archived location of the right edge static anchor.
        /// Translate to Roi.AnchorRightImage for Core ImageCanvas Display Support
        /// .. ROI static anchor
        /// </summary>
        public float AnchorRightX { get { return _anchorRightX; } }
        /// <summary>
        /// V16 Archived location of the right edge static anchor.
        /// Translate to Roi.AnchorRightImage for Core ImageCanvas Display Support
        /// .. ROI static anchor
        /// </summary>
        public float AnchorRightY { get { return _anchorRightY; } }
        #endregion Database Management - Core Data for CalcContainer

        #region Transient Path Waveform Utilities

        /// <summary>
        /// Transient Path Error Flag Accessor
        /// </summary>
        public bool[] TransErrors
        {
            get { return _transErrors; }
            set { _transErrors = value; }
        }

        #region X Waveform
        /// <summary>
        /// Waveform Accessor
        /// </summary>
        public float[] TransWfrmX
        {
            get { return _transWfrmX; }
        }

        /// <summary>
        /// Waveform Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampMinDisp"></param>
        /// <param name="ampMaxDisp"></param>
        public void GetTransWfrmXLimitsDisplay(out float ampMinDisp, out float ampMaxDisp, out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            // Scales the detail X waveform over the active segment in transient units. It restores
            // the DC offset when the ROI's transient X plot details have DC_Adjust off, then scans
            // the same path window for limits. It needs a non-null ROI and an active segment; a
            // null TransPathActiveSegment throws here.
            QUAVIREX.Common.ScaledDataSetF transWfrmX = ScaleTransientWfrmForDisplay(_transWfrmX, string.Empty, string.Empty, _roi.LineColor);
            TransientPlotDetails plotDet = _roi.PlotDetails.GetPlotDetails(PlotType.Transient, PlotOrientation.X) as TransientPlotDetails;
            if (plotDet != null && plotDet.DC_Adjust == false)
                transWfrmX = transWfrmX.RestoreDcOffset();
            float[] buffer = transWfrmX.Values;

            ampUnit = transWfrmX.DispUnit;
            TransPathSegment currSeg = TransPathActiveSegment;
            // Values is read at absolute positions startIdx..startIdx + numSamples - 1, so the
            // scan relies on the scaled set keeping full-waveform indexing. With path range
            // 100..149 it reads positions 100 through 149, which is 50 samples. An empty range
            // would leave the limits at Single.MaxValue and Single.MinValue.
            int startIdx = currSeg.PathStartIdx;
            int numSamples = 1 + currSeg.PathEndIdx - currSeg.PathStartIdx;
            ampMinDisp = Single.MaxValue;
            ampMaxDisp = Single.MinValue;
            for (int i = 0; i < numSamples; i++)
            {
                float value = buffer[i + startIdx];
                if (value < ampMinDisp)
                    ampMinDisp = value;
                if (value > ampMaxDisp)
                    ampMaxDisp = value;
            }
        }
        #endregion

        #region Y Waveform
        /// <summary>
        /// Waveform Accessor
        /// </summary>
        public float[] TransWfrmY
        {
            get { return _transWfrmY; }
        }

        /// <summary>
        /// Waveform Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampMinDisp"></param>
        /// <param name="ampMaxDisp"></param>
        public void GetTransWfrmYLimitsDisplay(out float ampMinDisp, out float ampMaxDisp, out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            // Y counterpart of GetTransWfrmXLimitsDisplay; the DC decision comes from the
            // transient Y plot details.
            QUAVIREX.Common.ScaledDataSetF transWfrmY = ScaleTransientWfrmForDisplay(_transWfrmY, string.Empty, string.Empty, _roi.LineColor);
            TransientPlotDetails plotDet = _roi.PlotDetails.GetPlotDetails(PlotType.Transient, PlotOrientation.Y) as TransientPlotDetails;
            if (plotDet != null && plotDet.DC_Adjust == false)
                transWfrmY = transWfrmY.RestoreDcOffset();
            float[] buffer = transWfrmY.Values;

            ampUnit = transWfrmY.DispUnit;
            TransPathSegment currSeg = TransPathActiveSegment;
            int startIdx = currSeg.PathStartIdx;
            int numSamples = 1 + currSeg.PathEndIdx - currSeg.PathStartIdx;
            ampMinDisp = Single.MaxValue;
            ampMaxDisp = Single.MinValue;
            for (int i = 0; i < numSamples; i++)
            {
                float value = buffer[i + startIdx];
                if (value < ampMinDisp)
                    ampMinDisp = value;
                if (value > ampMaxDisp)
                    ampMaxDisp = value;
            }
        }
        #endregion

        #region Smoothed X Waveform
        /// <summary>
        /// Waveform Smooth Accessor
        /// </summary>
        public float[] TransSmoothWfrmX
        {
            get { return _transSmoothWfrmX; }
        }

        /// <summary>
        /// Waveform Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampMinDisp"></param>
        /// <param name="ampMaxDisp"></param>
        public void GetTransSmoothWfrmXLimitsDisplay(out float ampMinDisp, out float ampMaxDisp, out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            // Scales the smoothed X waveform over the active path window in path units. The DC
            // decision is read from the path plot details registered for orientation Y.
            QUAVIREX.Common.ScaledDataSetF transWfrmX = ScaleTransPathWfrmForDisplay(_transSmoothWfrmX, string.Empty, string.Empty, _roi.LineColor);
            PathPlotDetails plotDet = _roi.PlotDetails.GetPlotDetails(PlotType.Path, PlotOrientation.Y) as PathPlotDetails;
            if (plotDet != null && plotDet.DC_Adjust == false)
                transWfrmX = transWfrmX.RestoreDcOffset();
            float[] buffer = transWfrmX.Values;

            ampUnit = transWfrmX.DispUnit;
            TransPathSegment currSeg = TransPathActiveSegment;
            int startIdx = currSeg.PathStartIdx;
            int numSamples = 1 + currSeg.PathEndIdx - currSeg.PathStartIdx;
            ampMinDisp = Single.MaxValue;
            ampMaxDisp = Single.MinValue;
            for (int i = 0; i < numSamples; i++)
            {
                float value = buffer[i + startIdx];
                if (value < ampMinDisp)
                    ampMinDisp = value;
                if (value > ampMaxDisp)
                    ampMaxDisp = value;
            }
        }
        #endregion

        #region Smoothed Y Waveform
        /// <summary>
        /// Waveform Smooth Accessor
        /// </summary>
        public float[] TransSmoothWfrmY
        {
            get { return _transSmoothWfrmY; }
        }

        /// <summary>
        /// Waveform Accessor - for trend extents determination
        /// </summary>
        /// <param name="ampMinDisp"></param>
        /// <param name="ampMaxDisp"></param>
        public void GetTransSmoothWfrmYLimitsDisplay(out float ampMinDisp, out float ampMaxDisp, out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            // Smoothed Y counterpart, using path units and the path plot details for orientation
            // Y.
            QUAVIREX.Common.ScaledDataSetF transWfrmY = ScaleTransPathWfrmForDisplay(_transSmoothWfrmY, string.Empty, string.Empty, _roi.LineColor);
            PathPlotDetails plotDet = _roi.PlotDetails.GetPlotDetails(PlotType.Path, PlotOrientation.Y) as PathPlotDetails;
            if (plotDet != null && plotDet.DC_Adjust == false)
                transWfrmY = transWfrmY.RestoreDcOffset();
            float[] buffer = transWfrmY.Values;

            ampUnit = transWfrmY.DispUnit;
            TransPathSegment currSeg = TransPathActiveSegment;
            int startIdx = currSeg.PathStartIdx;
            int numSamples = 1 + currSeg.PathEndIdx - currSeg.PathStartIdx;
            ampMinDisp = Single.MaxValue;
            ampMaxDisp = Single.MinValue;
            for (int i = 0; i < numSamples; i++)
            {
                float value = buffer[i + startIdx];
                if (value < ampMinDisp)
                    ampMinDisp = value;
                if (value > ampMaxDisp)
                    ampMaxDisp = value;
            }
        }
        #endregion

        /// <summary>
        /// X/Y waveform Accessor - for normalized unit display
        /// </summary>
        /// <param name="wfrm"></param>
        /// <param name="wfrmSm"></param>
        /// <param name="orient"></param>
        /// <param name="color"></param>
        public void GetScaledTransWfrmsDisplay(out QUAVIREX.Common.ScaledDataSetF wfrm, out QUAVIREX.Common.ScaledDataSetF wfrmSm,
            PlotOrientation orient, Color color)
        {
            // Orientation X picks the X detail and smoothed arrays, and every other orientation
            // picks the Y pair. Both are scaled over the active segment in transient units and
            // named "detail" and "smoothed". They are normalized together when their display units
            // differ.
            float[] sourceWfrm = orient == PlotOrientation.X ? _transWfrmX : _transWfrmY;
            float[] sourceSmWfrm = orient == PlotOrientation.X ? _transSmoothWfrmX : _transSmoothWfrmY;
            wfrm = ScaleTransientWfrmForDisplay(sourceWfrm, "detail", PlotAnnotation.OrientationString(orient), color);
            wfrmSm = ScaleTransientWfrmForDisplay(sourceSmWfrm, "smoothed", PlotAnnotation.OrientationString(orient), color);
            if (wfrm.DispUnit != wfrmSm.DispUnit)
            {
                ScaledDataSet[] arSds = new ScaledDataSetF[2] { wfrm, wfrmSm };
                Common.Helpers.NormalizeUnits(arSds, Common.AmpDisplayUnit.None);
            }
        }

        /// <summary>
        /// X/Y transient path waveform Accessor - for normalized unit display
        /// </summary>
        /// <param name="wfrmX"></param>
        /// <param name="wfrmY"></param>
        public void GetScaledTransPathWfrmsDisplay(out QUAVIREX.Common.ScaledDataSetF wfrmX, out QUAVIREX.Common.ScaledDataSetF wfrmY, Color color)
        {
            // Names both sets from MainTag, giving "primaryX" and "primaryY". Both smoothed arrays
            // are scaled in path units over the active segment.
            wfrmX = ScaleTransPathWfrmForDisplay(_transSmoothWfrmX, MainTag + "X", null, color);
            wfrmY = ScaleTransPathWfrmForDisplay(_transSmoothWfrmY, MainTag + "Y", null, color);
            if (wfrmX.DispUnit != wfrmY.DispUnit)
            {
                ScaledDataSet[] arSds = new ScaledDataSetF[2] { wfrmX, wfrmY };
                Common.Helpers.NormalizeUnits(arSds, Common.AmpDisplayUnit.None);
            }
        }
        #endregion Transient Path Waveform Utilities

        #region transient/Path calc utilities

        /// <summary>
        /// StdCalcIndex Accessor
        /// v15 critical reference for transient / trend computation
        /// </summary>
        public int TransCalcIdx { get { return _calcIdx; } }// v15a - revised meaning

        /// <summary>
        /// ROI Attribute - for canvas overlay display
        /// </summary>
        /// <param name="transWfrmX"></param>
        /// <param name="transWfrmY"></param>
        /// <param name="transSmoothWfrmX"></param>
        /// <param name="transSmoothWfrmY"></param>
        public void GetTransientWaveforms(out float[] transWfrmX, out float[] transWfrmY, out float[] transSmoothWfrmX, out float[] transSmoothWfrmY)
        {
            // Returns the stored arrays by reference for overlay drawing.
            transWfrmX = _transWfrmX;
            transWfrmY = _transWfrmY;
            transSmoothWfrmX = _transSmoothWfrmX;
            transSmoothWfrmY = _transSmoothWfrmY;
        }

        /// <summary>
        /// Accessor for Plot use
        ///   read-only
        /// </summary>
        public QUAVIREX.Calculations.TransPathSegment[] TransPathSegments { get { return _transPathSegs; } }

        /// <summary>
        /// Helper to return transient path segment that is currently being managed by this ROI CalcContainer
        /// .. Active Segment Index is managed by the UI - path interface and updated in the plot manager
        /// </summary>
        /// <returns>active transient path segment</returns>
        public QUAVIREX.Calculations.TransPathSegment TransPathActiveSegment
        {
            get
            {
                // Returns null rather than throwing when the active index is -1, the list is null
                // or the index is past its end. Callers that read PathStartIdx on the result must
                // handle that case.
                if (_transActiveSeg >= 0
                        && _transPathSegs != null
                        && _transPathSegs.Length > _transActiveSeg)
                    return _transPathSegs[_transActiveSeg];
                return null;
            }
        }

        /// <summary>
        /// Accessor for Plot Control use
        ///   read-only
        /// </summary>
        public float[] TransPixX { get { return _transPixX; } }

        /// <summary>
        /// Accessor for Plot Control use
        ///   read-only
        /// </summary>
        public float[] TransPixY { get { return _transPixY; } }

        /// <summary>
        /// transient/path anchor X
        /// Accessor for Plot Control use
        ///   read-only
        ///   not an archived value
        /// </summary>
        public float TransPathAnchorX { get { return _anchorX; } }

        /// <summary>
        /// transient/path anchor Y
        /// Accessor for Plot Control use
        ///   read-only
        ///   not an archived value
        /// </summary>
        public float TransPathAnchorY { get { return _anchorY; } }

        /// <summary>
        /// TransFeatureLocs and LeftFeatureLocs are two names for the same left overlay array;
        /// RightFeatureLocs reads the separate right overlay.
        /// </summary>
        public PointF[][] TransFeatureLocs { get { return _transFeatureLocs; } }

        public PointF[][] LeftFeatureLocs { get { return _transFeatureLocs; } }
        public PointF[][] RightFeatureLocs { get { return _rightFeatureLocs; } }

        #endregion

        #region Distance Management

        /// <summary>
        /// Distance Accessor
        ///   Warning -- Primarily for use by Plot Control
        /// </summary>
        public DistanceInfo GetDistanceInfo()
        {
            // Builds a new DistanceInfo on each call. Archives older than version 4 give distance
            // -1 with an empty name, and archives older than version 12 give an Unspecified unit.
            return new DistanceInfo(_distanceName, _distance, _distanceUnit);
        }
        #endregion

        #region Error Management
        
        /// <summary>
        /// Error Counter Accessor
        /// Not Strictly necessary ... trivial for caller to calc from Error Flag Array
        ///   Warning -- Primarily for use by Plot Control
        /// </summary>
        /// <param name="count"></param>
        /// <param name="percentage"></param>
        public void GetErrorCount(out int count, out double percentage)
        {
            // The percentage is the cached count divided by the flag array length times 100, so 5
            // of 200 gives 2.5. A null or empty array gives 0 percent, while the stored count is
            // still reported.
            count = _errorCount;
            percentage = 0.0;
            if (_errors != null && _errors.Length > 0)
                percentage = (double)_errorCount / (double)_errors.Length * 100.0;
        }

        #endregion

        #region Acquisition Mode Parameters

        /// <summary>
        /// Spec Start
        /// </summary>
        public double SpecStart
        {
            get
            {
                return _specStart;
            }
            set
            {
                _specStart = value;
            }
        }

        /// <summary>
        /// Spec End
        /// </summary>
        public double SpecEnd
        {
            get
            {
                return _specEnd;
            }
            set
            {
                _specEnd = value;
            }
        }
        #endregion

        #region Amplitude Unit Management and Reporting

        /// <summary>
        /// Unit String for Waveforms
        /// </summary>
        /// <param name="bShort"></param>
        /// <returns></returns>
        public string WfrmAmplUnitString(bool bShort, QUAVIREX.Common.AmpDisplayUnit dispUnit)
        {
            // Custom and Radians sources skip the lookup and return UnitString. Otherwise a
            // Displacement source uses dispWfrmAmpUnits, an Acceleration source uses
            // accelWfrmAmpUnits, and any other source keeps Displacement. For example, a
            // displacement source whose waveform target is Velocity, shown in IPS with bShort
            // true, gives "Vel (in/sec)".
            if (_sourceAmpUnits == enAmplitudeUnits.Custom || _sourceAmpUnits == enAmplitudeUnits.Radians)
                return UnitString;

            QUAVIREX.Common.enAmplitudeUnits currWfrmUnits = enAmplitudeUnits.Displacement;
            if (_sourceAmpUnits == enAmplitudeUnits.Displacement)
                currWfrmUnits = _ampUnits.dispWfrmAmpUnits;
            else if (_sourceAmpUnits == enAmplitudeUnits.Acceleration)
                currWfrmUnits = _ampUnits.accelWfrmAmpUnits;
            return WfrmAmplUnitString(bShort, currWfrmUnits, dispUnit);
        }

        public string TransientWfrmAmplUnitString(bool bShort, QUAVIREX.Common.AmpDisplayUnit dispUnit)
        {
            // Transient labels use transAmpUnits regardless of the source unit, and the path
            // variant below does the same with pathAmpUnits.
            return WfrmAmplUnitString(bShort, _ampUnits.transAmpUnits, dispUnit);
        }

        public string TransPathWfrmAmplUnitString(bool bShort, QUAVIREX.Common.AmpDisplayUnit dispUnit)
        {
            return WfrmAmplUnitString(bShort, _ampUnits.pathAmpUnits, dispUnit);
        }

        public string WfrmAmplUnitString(bool bShort, QUAVIREX.Common.enAmplitudeUnits ampUnits, QUAVIREX.Common.AmpDisplayUnit dispUnit)
        {
            // Builds the quantity name, then appends the display unit in parentheses. Custom
            // returns UnitString at once with no suffix. An unlisted value such as Radians adds no
            // name, so the result can be just the suffix, e.g. " (in)". A display unit without a
            // case adds nothing.
            string retStr = String.Empty;
            if (ampUnits == enAmplitudeUnits.Displacement)
                retStr += (bShort ? "Disp" : "Displacement");
            else if (ampUnits == enAmplitudeUnits.Velocity)
                retStr += (bShort ? "Vel" : "Velocity");
            else if (ampUnits == enAmplitudeUnits.Acceleration)
                retStr += (bShort ? "Accel" : "Acceleration");
            else if (ampUnits == enAmplitudeUnits.Custom)
                return UnitString;

            switch (dispUnit)
            {
                case QUAVIREX.Common.AmpDisplayUnit.Mil:
                    retStr += " (mils)";
                    break;
                case QUAVIREX.Common.AmpDisplayUnit.In:
                    retStr += " (in)";
                    break;
                case QUAVIREX.Common.AmpDisplayUnit.Ft:
                    retStr += " (ft)";
                    break;
                case QUAVIREX.Common.AmpDisplayUnit.Um:
                    retStr += " (microns)";
                    break;
                case QUAVIREX.Common.AmpDisplayUnit.Mm:
                    retStr += " (mm)";
                    break;
                case QUAVIREX.Common.AmpDisplayUnit.Cm:
                    retStr += " (cm)";
                    break;
                case QUAVIREX.Common.AmpDisplayUnit.M:
                    retStr += " (m)";
                    break;
                case QUAVIREX.Common.AmpDisplayUnit.IPS:
                    retStr += " (in/sec)";
                    break;
                case QUAVIREX.Common.AmpDisplayUnit.MMPS:
                    retStr += " (mm/sec)";
                    break;
                case QUAVIREX.Common.AmpDisplayUnit.G:
                    retStr += " (G's)";
                    break;
                default:
                    break;
            }

            return retStr;
        }

        /// <summary>
        /// v16 - Unit string for Spectrum units
        /// </summary>
        /// <param name="bShort"></param>
        /// <param name="dispUnit"></param>
        /// <returns></returns>
        public string SpecAmplUnitString(bool bShort, QUAVIREX.Common.AmpDisplayUnit dispUnit, bool decibel)
        {
            // Picks the spectrum target from the source the same way WfrmAmplUnitString does, but
            // only Custom falls back to UnitString. A Radians source therefore reaches the
            // labelling with Displacement as its target.
            if (_sourceAmpUnits == enAmplitudeUnits.Custom)
                return UnitString;
            QUAVIREX.Common.enAmplitudeUnits currSpecUnits = enAmplitudeUnits.Displacement;
            if (_sourceAmpUnits == enAmplitudeUnits.Displacement)
                currSpecUnits = _ampUnits.dispSpecAmpUnits;
            else if (_sourceAmpUnits == enAmplitudeUnits.Acceleration)
                currSpecUnits = _ampUnits.accelSpecAmpUnits;

            // v16 - adding unit mode
            string retStr = (_sourceAmpUnits != enAmplitudeUnits.Custom && _unitModes != null) ?
                QUAVIREX.Calculations.SharedPlotHelper.GetUnitModeDisplayString(_unitModes[(int)currSpecUnits]) + " " : 
                String.Empty;

            // When unit modes are set, the label starts with the unit-mode text for the target
            // unit, looked up in _unitModes by the unit's integer value, followed by a space. The
            // decibel flag below replaces the unit suffix with " (dB)".
            if (currSpecUnits == enAmplitudeUnits.Displacement)
                retStr += (bShort ? "Disp" : "Displacement");
            else if (currSpecUnits == enAmplitudeUnits.Velocity)
                retStr += (bShort ? "Vel" : "Velocity");
            else if (currSpecUnits == enAmplitudeUnits.Acceleration)
                retStr += (bShort ? "Accel" : "Acceleration");
            
            if (decibel)
                retStr += " (dB)";
            else
            {
                switch (dispUnit)
                {
                    case QUAVIREX.Common.AmpDisplayUnit.Mil:
                        retStr += " (mils)";
                        break;
                    case QUAVIREX.Common.AmpDisplayUnit.In:
                        retStr += " (in)";
                        break;
                    case QUAVIREX.Common.AmpDisplayUnit.Ft:
                        retStr += " (ft)";
                        break;
                    case QUAVIREX.Common.AmpDisplayUnit.Um:
                        retStr += " (microns)";
                        break;
                    case QUAVIREX.Common.AmpDisplayUnit.Mm:
                        retStr += " (mm)";
                        break;
                    case QUAVIREX.Common.AmpDisplayUnit.Cm:
                        retStr += " (cm)";
                        break;
                    case QUAVIREX.Common.AmpDisplayUnit.M:
                        retStr += " (m)";
                        break;
                    case QUAVIREX.Common.AmpDisplayUnit.IPS:
                        retStr += " (in/sec)";
                        break;
                    case QUAVIREX.Common.AmpDisplayUnit.MMPS:
                        retStr += " (mm/sec)";
                        break;
                    case QUAVIREX.Common.AmpDisplayUnit.G:
                        retStr += " (G's)";
                        break;
                    default:
                        break;
                }
            }

            return retStr;
        }

        /// <summary>
        /// Class that stores Source Amplitude Units
        /// General data source for calcContainer
        /// Friday 11/13/2015
        ///     If Loaded from an Archive, capturedUnit is populated from unit specified with that archive (typically a Disp source)
        ///     and the old calcualtions - conversion functions use it
        ///     ... As a Result source units must match up with current loaded units
        ///   revised to distinguish from the (internal) data acquisition Acq or File Calc)
        /// </summary>
        public QUAVIREX.Common.enAmplitudeUnits SourceAmpUnits
        {
            get
            {
                return _sourceAmpUnits;
            }
            set
            {
                _sourceAmpUnits = value;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public QUAVIREX.Common.enAmplitudeUnits DispWfrmAmplUnits
        {
            get
            {
                return _ampUnits.dispWfrmAmpUnits;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public QUAVIREX.Common.enAmplitudeUnits AccelWfrmAmplUnits
        {
            get
            {
                return _ampUnits.accelWfrmAmpUnits;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public QUAVIREX.Common.enAmplitudeUnits WfrmAmpUnits
        {
            get
            {
                // Target unit for standard waveforms, chosen by the source. ConvertWfrmForDisplay
                // and the Scale*Wfrm methods pass it on and record it in each ScaledDataSetF. Any
                // source other than Displacement or Acceleration yields Custom.
                if (_sourceAmpUnits == enAmplitudeUnits.Displacement)
                    return _ampUnits.dispWfrmAmpUnits;
                if (_sourceAmpUnits == enAmplitudeUnits.Acceleration)
                    return _ampUnits.accelWfrmAmpUnits;
                return enAmplitudeUnits.Custom;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public QUAVIREX.Common.enAmplitudeUnits DispSpecAmplUnits
        {
            get
            {
                return _ampUnits.dispSpecAmpUnits;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public QUAVIREX.Common.enAmplitudeUnits AccelSpecAmplUnits
        {
            get
            {
                return _ampUnits.accelSpecAmpUnits;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public QUAVIREX.Common.enAmplitudeUnits SpecAmpUnits
        {
            get
            {
                // Spectrum counterpart, passed on by ConvertSpecForDisplay, ScaleSpecForDisplay
                // and ScaleSpecOvlyForDisplay. Sources other than Displacement or Acceleration
                // again yield Custom.
                if (_sourceAmpUnits == enAmplitudeUnits.Displacement)
                    return _ampUnits.dispSpecAmpUnits;
                if (_sourceAmpUnits == enAmplitudeUnits.Acceleration)
                    return _ampUnits.accelSpecAmpUnits;
                return enAmplitudeUnits.Custom;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public enAmplitudeUnits TransAmplUnits
        {
            get
            {
                return _ampUnits.transAmpUnits;
            }
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public enAmplitudeUnits PathAmplUnits
        {
            get
            {
                return _ampUnits.pathAmpUnits;
            }
        }

        /// <summary>
        /// Message Extension to enFreqUnits
        ///   Redundant - Candidate for Elimination
        /// </summary>
        public QUAVIREX.Common.enFreqUnits FreqUnits
        {
            get
            {
                return _freqUnits;
            }
        }

        #endregion

        #region Freq and Time Management

        /// <summary>
        /// Framerate Accessor
        ///   Warning -- Primarily for use by Plot Control
        /// </summary>
        public double Framerate
        {
            get
            {
                return _framerate;
            }
        }

        /// <summary>
        /// deltaFreq Accessor
        ///   Warning -- Primarily for use by Plot Control
        /// </summary>
        public float DeltaFreq
        {
            get
            {
                // Null reads as 0. A value stored through the setter is overwritten by the next
                // UpdateDeltaFreq call, from a constructor, TrimData or CoreFromXml. A
                // non-positive value is replaced lazily by the spectrum conversions.
                if (_deltaFreq != null)
                    return (float)(double)_deltaFreq;
                return 0;
            }
            set
            {
                _deltaFreq = value;
            }
        }

        /// <summary>
        /// deltaTime Accessor
        ///   Warning -- Primarily for use by Plot Control
        /// </summary>
        public float DeltaTime
        {
            get
            {
                // Null reads as 0. A value of zero or less set here is replaced by 1 / frame rate
                // the next time a waveform conversion runs.
                if (_deltaTime != null)
                    return (float)(double)_deltaTime;
                return 0;
            }
            set
            {
                _deltaTime = value;
            }
        }
        #endregion

        #region RPM

        /// <summary>
        /// RPM Accessor
        ///   Warning -- Primarily for use by Plot Control
        /// </summary>
        public double RPM
        {
            get { return _rpm; }
            set { _rpm = value; }
        }
        #endregion

        #region Capture Waveform
        /// <summary>
        /// Spectra Amplitude Unit Conversion (getting used for routines that take SpecUnits member as parameter)
        /// </summary>
        /// <param name="arSpec"></param>
        /// <param name="ampUnit">display unit of the returned spectrum</param>
        /// <returns></returns>
        public float[] ConvertSpecForDisplay(float[] arSpec, out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            // When no positive step is cached, it is derived from this array's length and stored,
            // so the first spectrum converted fixes the step for later calls. For example, a frame
            // rate of 1000 with a 400-point array gives 1.25. A null array throws here when the
            // step has to be derived.
            if (_deltaFreq == null || _deltaFreq <= 0)
                _deltaFreq = _framerate / 2.0 / arSpec.Length;

            // Passes false for the flag where ScaleSpecForDisplay passes true; the other arguments
            // are the same.
            float[] outputData = QUAVIREX.Calculations.SpectrumHelper.ConvertSpecForDisplay(arSpec, (double)_deltaFreq, _unitModes,
                                                                                       _sourceAmpUnits, SpecAmpUnits, _unitSystem, false, out ampUnit);
            return outputData;
        }

        /// <summary>
        /// Spectra Amplitude Unit Conversion (getting used for Plot Control)
        /// </summary>
        /// <param name="arSpec"></param>
        /// <returns></returns>
        public QUAVIREX.Common.ScaledDataSetF ScaleSpecForDisplay(float[] arSpec, string name, string name2, Color idColor)
        {
            QUAVIREX.Common.AmpDisplayUnit ampUnitToReturn;

            // Wraps the converted spectrum in a ScaledDataSetF carrying the frequency step, RPM,
            // the SpecAmpUnits target and the display unit the helper chose. The values 2 and the
            // full length fill the places where the waveform methods pass a start offset and a
            // point count.
            if (_deltaFreq == null || _deltaFreq <= 0)
                _deltaFreq = _framerate / 2.0 / arSpec.Length;

            // calcset needed for sure cause i see no guarantee we could call this before convertSpecForDispay, even if normally we call it after
            float[] dispSpec = QUAVIREX.Calculations.SpectrumHelper.ConvertSpecForDisplay(arSpec, (double)_deltaFreq, _unitModes,
                                                                                     _sourceAmpUnits, SpecAmpUnits, _unitSystem, true, out ampUnitToReturn);
            // use the return values from the call!
            return new QUAVIREX.Common.ScaledDataSetF(dispSpec, (float)_deltaFreq, (float)_rpm, 2, dispSpec.Length,
                                                 SpecAmpUnits, ampUnitToReturn, name, name2, idColor);
        }

        public QUAVIREX.Common.ScaledDataSetF ScaleSpecOvlyForDisplay(float[] arSpec, double deltaFreq, double rpm,
            enAmplitudeUnits sourceAmpUnits, string name, string name2, Color idColor)
        {

            // Uses the caller's frequency step, RPM and source unit, but this container's unit
            // modes, spectrum target and unit system. An overlay from another source is thus shown
            // in the same units as this container's own spectra. It neither reads nor sets
            // _deltaFreq.
            QUAVIREX.Common.AmpDisplayUnit ampUnitToReturn;

                // calcset needed for sure cause i see no guarantee we could call this before convertSpecForDispay, even if normally we call it after
            float[] dispSpec = QUAVIREX.Calculations.SpectrumHelper.ConvertSpecForDisplay(arSpec, (double)deltaFreq, _unitModes,
                                                                                     sourceAmpUnits, SpecAmpUnits, _unitSystem, true, out ampUnitToReturn);
            // use the return values from the call!
            return new QUAVIREX.Common.ScaledDataSetF(dispSpec, (float)deltaFreq, (float)rpm, 2, dispSpec.Length,
                                                 SpecAmpUnits, ampUnitToReturn, name, name2, idColor);
        }

        /// <summary>
        /// Gets scaling factor - spec unit modes = {rms, AP, max}
        /// </summary>
        /// <param name="specAmpUnits"></param>
        /// <returns></returns>
        private float GetSpecConversionFactor(QUAVIREX.Common.enAmplitudeUnits specAmpUnits)
        {
            // Maps the unit mode stored for the given amplitude unit to a multiplier: Rms gives
            // 0.7071, AP gives 1 and any other mode gives 2. The enum's integer value indexes
            // _unitModes.
            if (_unitModes[(int)specAmpUnits] == QUAVIREX.Common.enUnitMode.Rms)
                return 0.7071f; // ~ 1/sqrt(2);
            else if (_unitModes[(int)specAmpUnits] == QUAVIREX.Common.enUnitMode.AP)
                return 1;
            // else unitMode is max - or some non-standard enum value ...
            return 2;
        }

        /// <summary>
        /// Waveform Amplitude Conversion
        /// </summary>
        /// <param name="arWfrm"></param>
        /// <param name="ampUnit">display unit of the returned waveform</param>
        /// <returns></returns>
        public float[] ConvertWfrmForDisplay(float[] arWfrm, out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            // we do a full display - we do not handle partial display files
            if (_deltaTime == null || _deltaTime <= 0)
                _deltaTime = 1 / _framerate;

            // Converts every sample, with no windowing to the active segment, from the source unit
            // to the WfrmAmpUnits target in the current unit system. The time step was refilled
            // above if it was missing or not positive. This passes false where the Scale* variants
            // pass true.
            float[] result = QUAVIREX.Calculations.WaveformHelper.ConvertWfrmForDisplay(arWfrm, (double)_deltaTime,
                                                                                   _sourceAmpUnits, WfrmAmpUnits, _unitSystem, false, out ampUnit);

            return result;
        }

        /// <summary>
        /// Waveform Amplitude Conversion
        /// </summary>
        /// <param name="arWfrm"></param>
        /// <returns></returns>
        public QUAVIREX.Common.ScaledDataSetF ScaleWfrmForDisplay(float[] arWfrm, string name, string name2, Color idColor)
        {
            if (_deltaTime == null || _deltaTime <= 0)
                _deltaTime = 1 / _framerate;

            QUAVIREX.Common.AmpDisplayUnit ampUnitToReturn;

            // dispWfrm needed for sure cause i see no guarantee we could call this before convertWfrmForDispay, even if normally we call it after
            float[] dispWfrm = QUAVIREX.Calculations.WaveformHelper.ConvertWfrmForDisplay(arWfrm, (double)_deltaTime,
                                                                                     _sourceAmpUnits, WfrmAmpUnits, _unitSystem, true, out ampUnitToReturn);

            int offset = 0;
            int numPts = dispWfrm.Length;
            // The ROI's mode is read in every case, so a ROI must be attached. In TransPath mode
            // the set is limited to the active segment's path range, e.g. path 100..149 gives
            // offset 100 and 50 points, and an active segment is required. Other modes cover the
            // whole array from offset 0.
            if (_roi.CalculationMode == enROICalculationMode.TransPath)
            {
                TransPathSegment currSeg = TransPathActiveSegment;
                offset = currSeg.PathStartIdx;
                numPts = 1 + currSeg.PathEndIdx - currSeg.PathStartIdx;
            }

            // use the return values from the call!
            return new QUAVIREX.Common.ScaledDataSetF(dispWfrm, (float)_deltaTime, (float)_rpm, offset, numPts,
                                                 WfrmAmpUnits, ampUnitToReturn, name, name2, idColor);
        }

        public QUAVIREX.Common.ScaledDataSetF ScaleWfrmForDisplay(float[] arWfrm, int offset, int numPts,
            string name, string name2, Color idColor)
        {
            // The caller supplies the window here, and neither the calculation mode nor the active
            // segment is consulted, so this overload works without path segments.
            if (_deltaTime == null || _deltaTime <= 0)
                _deltaTime = 1 / _framerate;

            QUAVIREX.Common.AmpDisplayUnit ampUnitToReturn;

            // dispWfrm needed for sure cause i see no guarantee we could call this before convertWfrmForDispay, even if normally we call it after
            float[] dispWfrm = QUAVIREX.Calculations.WaveformHelper.ConvertWfrmForDisplay(arWfrm, (double)_deltaTime,
                                                                                     _sourceAmpUnits, WfrmAmpUnits, _unitSystem, true, out ampUnitToReturn);

            return new QUAVIREX.Common.ScaledDataSetF(dispWfrm, (float)_deltaTime, (float)_rpm, offset, numPts,
                                                 WfrmAmpUnits, ampUnitToReturn, name, name2, idColor);
        }

        public QUAVIREX.Common.ScaledDataSetF ScaleWfrmOvlyForDisplay(float[] arWfrm, double deltaTime, double rpm,
            int offset, int numPt, enAmplitudeUnits sourceAmpUnits, string name, string name2, Color idColor)
        {
            // Overlay variant: it uses the caller's time step, RPM and source unit with this
            // container's waveform target and unit system, and leaves the cached _deltaTime alone.
            QUAVIREX.Common.AmpDisplayUnit ampUnitToReturn;

            // dispWfrm needed for sure cause i see no guarantee we could call this before convertWfrmForDispay, even if normally we call it after
            float[] dispWfrm = QUAVIREX.Calculations.WaveformHelper.ConvertWfrmForDisplay(arWfrm, deltaTime,
                                                                                     sourceAmpUnits, WfrmAmpUnits, _unitSystem, true, out ampUnitToReturn);

            return new QUAVIREX.Common.ScaledDataSetF(dispWfrm, (float)deltaTime, (float)rpm, offset, numPt,
                                                 WfrmAmpUnits, ampUnitToReturn, name, name2, idColor);
        }

        public QUAVIREX.Common.ScaledDataSetT ScaleTrendForDisplay(DateTime[] times, float[] arTrend,
                                                              QUAVIREX.Common.enCalculationType paramType, string name, string name2, Color idColor)
        {
            // TrendHelper converts the trend values from the source unit for the given calculation
            // type, using this container's unit system and modes. The resulting set records
            // _sourceAmpUnits as its unit.
            float[] dispWfrm = QUAVIREX.Calculations.TrendHelper.ConvertTrendForDisplay(arTrend, _sourceAmpUnits,
                                                                                     paramType, _unitSystem, _unitModes);

            // use the return values from the call!
            return new QUAVIREX.Common.ScaledDataSetT(times, dispWfrm, _sourceAmpUnits, name, name2, idColor);
        }
 
        /// <summary>
        /// Transient waveform scaling over the active path segment
        /// </summary>
        /// <param name="arWfrm"></param>
        /// <returns></returns>
        public QUAVIREX.Common.ScaledDataSetF ScaleTransientWfrmForDisplay(float[] arWfrm, string name, string name2, Color idColor)
        {
            QUAVIREX.Common.AmpDisplayUnit ampUnitToReturn;
            // The window is the active segment's inclusive path range, so path 100..149 gives
            // startIdx 100 and 50 points. The segment is read before any other work, so a missing
            // active segment throws NullReferenceException. The target is transAmpUnits regardless
            // of the source.
            TransPathSegment ps = TransPathActiveSegment;
            int startIdx = ps.PathStartIdx;
            int numPt = 1 + ps.PathEndIdx - ps.PathStartIdx;

            if (_deltaTime == null || _deltaTime <= 0)
                _deltaTime = 1 / _framerate;
            float[] dispWfrm = QUAVIREX.Calculations.WaveformHelper.ConvertWfrmForDisplay(arWfrm, (double)_deltaTime, _sourceAmpUnits,
                                                                                     _ampUnits.transAmpUnits, _unitSystem, true, out ampUnitToReturn, startIdx, numPt);

            return new QUAVIREX.Common.ScaledDataSetF(dispWfrm, (float)_deltaTime, (float)_rpm, startIdx, numPt, _ampUnits.transAmpUnits,
                                                 ampUnitToReturn, name, name2, idColor);
        }

        public QUAVIREX.Common.ScaledDataSetF ScaleTransientWfrmForDisplay(float[] arWfrm, int offset, int numPt,
            string name, string name2, Color idColor)
        {
            QUAVIREX.Common.AmpDisplayUnit ampUnitToReturn;

            // Same as the overload above, but with a caller-chosen window, so no active segment is
            // needed.
            if (_deltaTime == null || _deltaTime <= 0)
                _deltaTime = 1 / _framerate;
            float[] dispWfrm = QUAVIREX.Calculations.WaveformHelper.ConvertWfrmForDisplay(arWfrm, (double)_deltaTime, _sourceAmpUnits,
                                                                                     _ampUnits.transAmpUnits, _unitSystem, true, out ampUnitToReturn, offset, numPt);

            return new QUAVIREX.Common.ScaledDataSetF(dispWfrm, (float)_deltaTime, (float)_rpm, offset, numPt, _ampUnits.transAmpUnits,
                                                 ampUnitToReturn, name, name2, idColor);
        }

        /// <summary>
        /// Path waveform scaling over the active path segment
        /// </summary>
        /// <param name="arWfrm"></param>
        /// <returns></returns>
        public QUAVIREX.Common.ScaledDataSetF ScaleTransPathWfrmForDisplay(float[] arWfrm, string name, string name2, Color idColor)
        {
            QUAVIREX.Common.AmpDisplayUnit ampUnitToReturn;
            // Windows exactly like the transient scaler but converts to pathAmpUnits.
            TransPathSegment ps = TransPathActiveSegment;
            int startIdx = ps.PathStartIdx;
            int numPt = 1 + ps.PathEndIdx - ps.PathStartIdx;

            if (_deltaTime == null || _deltaTime <= 0)
                _deltaTime = 1 / _framerate;
            float[] dispWfrm = QUAVIREX.Calculations.WaveformHelper.ConvertWfrmForDisplay(arWfrm, (double)_deltaTime, _sourceAmpUnits,
                                                                                     _ampUnits.pathAmpUnits, _unitSystem, true, out ampUnitToReturn, startIdx, numPt);

            return new QUAVIREX.Common.ScaledDataSetF(dispWfrm, (float)_deltaTime, (float)_rpm, startIdx, numPt, _ampUnits.pathAmpUnits,
                                                 ampUnitToReturn, name, name2, idColor);
        }

        /// <summary>
        /// Transient waveform conversion over the active path segment
        /// </summary>
        /// <param name="arWfrm"></param>
        /// <returns></returns>
        public float[] ConvertTransientWfrmForDisplay(float[] arWfrm, out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            // Returns only the converted array over the active path window in transient units,
            // without wrapping it in a ScaledDataSetF; an active segment is required.
            TransPathSegment ps = TransPathActiveSegment;
            int startIdx = ps.PathStartIdx;
            int numPt = 1 + ps.PathEndIdx - ps.PathStartIdx;

            if (_deltaTime == null || _deltaTime <= 0)
                _deltaTime = 1 / _framerate;
            return QUAVIREX.Calculations.WaveformHelper.ConvertWfrmForDisplay(arWfrm, (double)_deltaTime, _sourceAmpUnits,
                                                                         _ampUnits.transAmpUnits, _unitSystem, true, out ampUnit, startIdx, numPt);
        }

        /// <summary>
        /// Path waveform conversion
        /// </summary>
        /// <param name="arWfrm"></param>
        /// <returns></returns>
        public float[] ConvertTransPathWfrmForDisplay(float[] arWfrm, out QUAVIREX.Common.AmpDisplayUnit ampUnit)
        {
            if (_deltaTime == null || _deltaTime <= 0)
                _deltaTime = 1 / _framerate;
            // Passes 0 and 0 for the window arguments instead of the active segment bounds, so
            // unlike the transient conversion it does not depend on an active segment.
            return QUAVIREX.Calculations.WaveformHelper.ConvertWfrmForDisplay(arWfrm, (double)_deltaTime,  _sourceAmpUnits,
                                                                         _ampUnits.pathAmpUnits, _unitSystem, true, out ampUnit, 0, 0);
        }

        #endregion Capture Waveform

        #region ROI Name to Support External Client management
        /// <summary>
        /// Name of the ROI, or the archived name when no ROI is attached
        /// </summary>
        public string RoiName
        {
            get
            {
                // An attached ROI's name takes priority. Without one, the name read from an
                // archive is returned, which is null for a container that was neither loaded from
                // XML nor given a ROI.
                if (_roi != null)
                {
                    return _roi.Name;
                }
                return _roiName;
            }
        }
        #endregion
        #endregion Properties & Accessors

        #region Archive Serialization - XML...
        /// <summary>
        /// XML Serialization
        /// </summary>
        /// <param name="xw"></param>
        public virtual void ToXml(XmlTextWriter xw)
        {
            // CoreToXml is virtual, so a subclass can add content inside the same RoiCalcContainer
            // element.
            try
            {
                // Failures are traced and rethrown, so the caller learns that the element may be
                // unclosed or partial in the writer.
                xw.WriteStartElement("RoiCalcContainer");
                CoreToXml(xw);
                xw.WriteEndElement();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Writes the container content
        /// </summary>
        /// <param name="xw"></param>
        protected virtual void CoreToXml(XmlTextWriter xw)
        {
            // Writes elements in exactly the order CoreFromXml reads them, always at the current
            // version, so any change to the sequence must be mirrored there behind a version gate.
            // Numbers are written with ToString in the current culture, while the reader parses
            // floating values with the CultureInfo it is given, so that culture must match the one
            // used for writing. Enums are written as integers.
            xw.WriteElementString("version", version.ToString());
            // The ROI name is archived so that RoiName can still answer after loading without a
            // ROI.
            xw.WriteElementString("roiName", RoiName);
            DrawingTools.FloatArrayToXml(_wfrmX, "wfrmX", xw);
            DrawingTools.FloatArrayToXml(_wfrmY, "wfrmY", xw);
            DrawingTools.FloatArrayToXml(_wfrmZ, "wfrmZ", xw);
            DrawingTools.FloatArrayToXml(_specX, "specX", xw);
            DrawingTools.FloatArrayToXml(_specY, "specY", xw);
            DrawingTools.FloatArrayToXml(_specZ, "specZ", xw);
            DrawingTools.BoolArrayToXml(_errors, "errors", xw);
            xw.WriteElementString("errorCount", _errorCount.ToString());
            xw.WriteElementString("framerate", _framerate.ToString());
            xw.WriteElementString("unitSystem", ((int)_unitSystem).ToString());
            // The count is written first so the reader can size its array. A null array is saved
            // as count 0 and reads back as an empty array, not null.
            if (_unitModes == null)
                xw.WriteElementString("unitModes", (0).ToString());
            else
            {
                xw.WriteElementString("unitModes", _unitModes.Length.ToString());
                for (int i = 0; i < _unitModes.Length; i++)
                    xw.WriteElementString("unitModes_" + i.ToString(), ((int)_unitModes[i]).ToString());
            }
            xw.WriteElementString("acqMode", ((int)_acqMode).ToString());
            xw.WriteElementString("lightingType", ((int)_lightingType).ToString());

            xw.WriteElementString("dispWfrmAmpUnits", ((int)_ampUnits.dispWfrmAmpUnits).ToString());
            xw.WriteElementString("dispSpecAmpUnits", ((int)_ampUnits.dispSpecAmpUnits).ToString());
            xw.WriteElementString("accelWfrmAmpUnits", ((int)_ampUnits.accelWfrmAmpUnits).ToString());
            xw.WriteElementString("accelSpecAmpUnits", ((int)_ampUnits.accelSpecAmpUnits).ToString());
            xw.WriteElementString("transAmpUnits", ((int)_ampUnits.transAmpUnits).ToString());
            xw.WriteElementString("pathAmpUnits", ((int)_ampUnits.pathAmpUnits).ToString());

            xw.WriteElementString("freqUnits", ((int)_freqUnits).ToString());

            xw.WriteElementString("specStart", _specStart.ToString());
            xw.WriteElementString("specEnd", _specEnd.ToString());
            xw.WriteElementString("distance", _distance.ToString());
            xw.WriteElementString("distanceName", _distanceName);
            xw.WriteElementString("distanceUnit", ((int)_distanceUnit).ToString());

            // The calc index is archived as transCalcIdx and the anchors as transPathAnchX and
            // transPathAnchY, whichever constructor produced them.
            xw.WriteElementString("transCalcIdx", _calcIdx.ToString());
            DrawingTools.FloatArrayToXml(_transWfrmX, "transWfrmX", xw);
            DrawingTools.FloatArrayToXml(_transWfrmY, "transWfrmY", xw);
            DrawingTools.BoolArrayToXml(_transErrors, "transErrors", xw);
            DrawingTools.FloatArrayToXml(_transSmoothWfrmX, "transSmoothWfrmX", xw);
            DrawingTools.FloatArrayToXml(_transSmoothWfrmY, "transSmoothWfrmY", xw);
            DrawingTools.FloatArrayToXml(_transPixX, "transPixX", xw);
            DrawingTools.FloatArrayToXml(_transPixY, "transPixY", xw);
            xw.WriteElementString("transPathAnchX", _anchorX.ToString());
            xw.WriteElementString("transPathAnchY", _anchorY.ToString());
            xw.WriteElementString("anchZ", _anchorZ.ToString());
            // The segment count precedes the segments so the reader knows how many tpSeg_ elements
            // follow; a count of 0 reads back as a null list.
            int numPathSegs = _transPathSegs != null ? _transPathSegs.Length : 0;
            xw.WriteElementString("numTransSegs", numPathSegs.ToString());
            for (int i = 0; i < numPathSegs; i++)
                _transPathSegs[i].ToXml("tpSeg_" + i.ToString(), xw);
            xw.WriteElementString("tpActSeg", _transActiveSeg.ToString());
            // Both overlays use the same count-then-items layout, and each inner point array goes
            // to PointFArrayToXml as it is, including null.
            int numFeatures = _transFeatureLocs != null ? _transFeatureLocs.Length : 0;
            xw.WriteElementString("numFeatures", numFeatures.ToString());
            for (int i = 0; i < numFeatures; i++)
            {
                DrawingTools.PointFArrayToXml(_transFeatureLocs[i], "feature_" + i.ToString(), xw);
            }

            int numRightFeatures = _rightFeatureLocs != null ? _rightFeatureLocs.Length : 0;
            xw.WriteElementString("numRtFeatures", numRightFeatures.ToString());
            for (int i = 0; i < numRightFeatures; i++)
            {
                DrawingTools.PointFArrayToXml(_rightFeatureLocs[i], "rtFeature_" + i.ToString(), xw);
            }

            // The reader takes these last elements after the overlays, behind version gates 15 and
            // 17, matching this order.
            xw.WriteElementString("rpm", _rpm.ToString());

            xw.WriteElementString("anchRtX", _anchorRightX.ToString());
            xw.WriteElementString("anchRtY", _anchorRightY.ToString());
        }

        /// <summary>
        /// XML Deserialization
        /// </summary>
        /// <param name="xr"></param>
        /// <param name="ci"></param>
        /// <returns></returns>
        public static ROICalcContainer FromXml(XmlTextReader xr, CultureInfo ci)
        {
            // Creates an empty container, fills it through the virtual CoreFromXml and consumes
            // the closing element. Any failure, including a parse error or a version newer than
            // this code accepts, is rethrown wrapped in an Exception whose inner exception holds
            // the cause. The result has no ROI until the Roi setter is used.
            ROICalcContainer result = null;
            try
            {
                xr.ReadStartElement("RoiCalcContainer");
                result = new ROICalcContainer();
                result.CoreFromXml(xr, ci);
                xr.ReadEndElement();
            }
            catch (Exception ex)
            {
                throw new Exception("RoiCalcContainer deserialize exception", ex);
            }
            return result;
        }

        protected virtual void CoreFromXml(XmlTextReader xr, CultureInfo ci)
        {
            // Reads the archived version first and rejects anything newer than the current one.
            // Each later group of elements is read only for the versions that wrote it, because
            // ReadElementString requires the next element to have the given name and throws
            // otherwise.
            _fromXmlVer = int.Parse(xr.ReadElementString("version"));
            if (_fromXmlVer > version)
                throw new Exception("Invalid Annotation version");
            _roiName = xr.ReadElementString("roiName");
            _wfrmX = DrawingTools.FloatArrayFromXml("wfrmX", xr);
            _wfrmY = DrawingTools.FloatArrayFromXml("wfrmY", xr);
            if (_fromXmlVer >= 16)
            {
                _wfrmZ = DrawingTools.FloatArrayFromXml("wfrmZ", xr);
            }
            _specX = DrawingTools.FloatArrayFromXml("specX", xr);
            _specY = DrawingTools.FloatArrayFromXml("specY", xr);
            if (_fromXmlVer >= 16)
            {
                _specZ = DrawingTools.FloatArrayFromXml("specZ", xr);
            }
            // Archives before version 8 stored raw waveforms at this point; they are read only to
            // advance the reader and are then discarded.
            if (_fromXmlVer < 8)
            {
                DrawingTools.FloatArrayFromXml("rawWfrmX", xr);
                DrawingTools.FloatArrayFromXml("rawWfrmY", xr);
            }
            _errorCount = 0;
            _errors = null;
            // Version 2 archives may or may not contain error flags, so the reader checks the
            // current element name before reading them. From version 3 they are always present,
            // and versions 0 and 1 leave the flags null and the count 0.
            if (_fromXmlVer == 2 && xr.Name == "errors")
            {
                _errors = DrawingTools.BoolArrayFromXml("errors", xr);
                _errorCount = int.Parse(xr.ReadElementString("errorCount"));
            }
            if (_fromXmlVer >= 3)
            {
                _errors = DrawingTools.BoolArrayFromXml("errors", xr);
                _errorCount = int.Parse(xr.ReadElementString("errorCount"));
            }
            // Floating values parse with NumberStyles.Any and the supplied culture. Integers and
            // enums parse with int.Parse and no culture, matching the plain integers the writer
            // emits.
            _framerate = Double.Parse(xr.ReadElementString("framerate"), NumberStyles.Any, ci);
            _unitSystem = (QUAVIREX.Common.enUnitSystem)int.Parse(xr.ReadElementString("unitSystem"));
            // Reads the stored count and then that many unitModes_i elements; a count of 0 leaves
            // an empty, non-null array.
            int unitModesLen = int.Parse(xr.ReadElementString("unitModes"));
            _unitModes = new QUAVIREX.Common.enUnitMode[unitModesLen];
            for (int i = 0; i < _unitModes.Length; i++)
            {
                _unitModes[i] = (QUAVIREX.Common.enUnitMode)int.Parse(xr.ReadElementString("unitModes_" + i.ToString()));
            }
            _acqMode = (QUAVIREX.Common.enAcquisitionMode)int.Parse(xr.ReadElementString("acqMode"));
            _lightingType = (QUAVIREX.Common.enLightingType)int.Parse(xr.ReadElementString("lightingType"));

            // From version 15 the amplitude preferences are split by source. Older archives supply
            // only the displacement waveform and spectrum targets, under older element names, and
            // the acceleration targets default to Acceleration.
            if (_fromXmlVer >= 15)
            {
                _ampUnits.dispWfrmAmpUnits = (QUAVIREX.Common.enAmplitudeUnits)int.Parse(xr.ReadElementString("dispWfrmAmpUnits"));
                _ampUnits.dispSpecAmpUnits = (QUAVIREX.Common.enAmplitudeUnits)int.Parse(xr.ReadElementString("dispSpecAmpUnits"));
                _ampUnits.accelWfrmAmpUnits = (QUAVIREX.Common.enAmplitudeUnits)int.Parse(xr.ReadElementString("accelWfrmAmpUnits"));
                _ampUnits.accelSpecAmpUnits = (QUAVIREX.Common.enAmplitudeUnits)int.Parse(xr.ReadElementString("accelSpecAmpUnits"));
            }
            else
            {
                _ampUnits.dispWfrmAmpUnits = (QUAVIREX.Common.enAmplitudeUnits)int.Parse(xr.ReadElementString("wfrmAmpUnits"));
                _ampUnits.dispSpecAmpUnits = (QUAVIREX.Common.enAmplitudeUnits)int.Parse(xr.ReadElementString("specAmpUnits"));
                _ampUnits.accelWfrmAmpUnits = QUAVIREX.Common.enAmplitudeUnits.Acceleration;
                _ampUnits.accelSpecAmpUnits = QUAVIREX.Common.enAmplitudeUnits.Acceleration;
            }

            // Transient and path targets exist from version 14; older archives leave whatever
            // values _ampUnits already held.
            if (_fromXmlVer >= 14)
            {
                _ampUnits.transAmpUnits = (QUAVIREX.Common.enAmplitudeUnits)int.Parse(xr.ReadElementString("transAmpUnits"));
                _ampUnits.pathAmpUnits = (QUAVIREX.Common.enAmplitudeUnits)int.Parse(xr.ReadElementString("pathAmpUnits"));
            }

            _freqUnits = (QUAVIREX.Common.enFreqUnits) int.Parse(xr.ReadElementString("freqUnits"));
            // Archives before version 2 have no span, so it is derived as (X samples - 1) / frame
            // rate: 1001 samples at 500 per second give 2.0. That branch needs a non-null X
            // waveform.
            if (_fromXmlVer >= 2)
            {
                _specStart = Double.Parse(xr.ReadElementString("specStart"), NumberStyles.Any, ci);
                _specEnd = Double.Parse(xr.ReadElementString("specEnd"), NumberStyles.Any, ci);
            }
            else
            {
                _specStart = 0;
                _specEnd = (_wfrmX.Length - 1) / _framerate;
            }
            // Distance exists from version 4. Older archives get -1 and an empty name, and
            // IsDistanceAware uses the same cut-off.
            if (_fromXmlVer >= 4)
            {
                _distance = Double.Parse(xr.ReadElementString("distance"), NumberStyles.Any, ci);
                _distanceName = xr.ReadElementString("distanceName");
            }
            else
            {
                _distance = -1;
                _distanceName = String.Empty;
            }
            if (_fromXmlVer >= 12)
            {
                _distanceUnit = (QUAVIREX.Common.enDistanceUnits)int.Parse(xr.ReadElementString("distanceUnit"));
            }
            else
            {
                _distanceUnit = QUAVIREX.Common.enDistanceUnits.Unspecified;
            }
            
            // Version 6 and later write the full transient block. Within it, transErrors is absent
            // from versions 8 and 9, anchZ appears from 16, segments from 7 and the active index
            // from 8. Without tpActSeg, _transActiveSeg keeps its initial -1.
            if (_fromXmlVer >= 6)
            {
                _calcIdx = int.Parse(xr.ReadElementString("transCalcIdx"));
                _transWfrmX = DrawingTools.FloatArrayFromXml("transWfrmX", xr);
                _transWfrmY = DrawingTools.FloatArrayFromXml("transWfrmY", xr);
                if (_fromXmlVer < 8 || _fromXmlVer >= 10)
                    _transErrors = DrawingTools.BoolArrayFromXml("transErrors", xr);
                _transSmoothWfrmX = DrawingTools.FloatArrayFromXml("transSmoothWfrmX", xr);
                _transSmoothWfrmY = DrawingTools.FloatArrayFromXml("transSmoothWfrmY", xr);
                _transPixX = DrawingTools.FloatArrayFromXml("transPixX", xr);
                _transPixY = DrawingTools.FloatArrayFromXml("transPixY", xr);
                _anchorX = Single.Parse(xr.ReadElementString("transPathAnchX"), NumberStyles.Any, ci);
                _anchorY = Single.Parse(xr.ReadElementString("transPathAnchY"), NumberStyles.Any, ci);
                if (_fromXmlVer >= 16)
                {
                    _anchorZ = Single.Parse(xr.ReadElementString("anchZ"), NumberStyles.Any, ci);
                }
                // Segments are cleared before the optional read, so a count of 0 or an archive
                // before version 7 leaves the list null.
                _transPathSegs = null;
                if (_fromXmlVer >= 7)
                {
                    int numPathSegs = int.Parse(xr.ReadElementString("numTransSegs"));
                    if (numPathSegs > 0)
                    {
                        _transPathSegs = new TransPathSegment[numPathSegs];
                        for (int i = 0; i < numPathSegs; i++)
                        {
                            _transPathSegs[i] = new QUAVIREX.Calculations.TransPathSegment();
                            _transPathSegs[i].FromXml("tpSeg_" + i.ToString(), xr);
                        }
                    }
                }
                if (_fromXmlVer >= 8)
                {
                    _transActiveSeg = int.Parse(xr.ReadElementString("tpActSeg"));
                }
            }
            else if (_fromXmlVer >= 5)
            {
                _transWfrmX = DrawingTools.FloatArrayFromXml("transWfrmX", xr);
                _transWfrmY = DrawingTools.FloatArrayFromXml("transWfrmY", xr);
                _transSmoothWfrmX = DrawingTools.FloatArrayFromXml("transSmoothWfrmX", xr);
                _transSmoothWfrmY = DrawingTools.FloatArrayFromXml("transSmoothWfrmY", xr);
                // Version 5 archives may hold transSmoothOffset where later ones hold
                // transCalcIdx, and the reader tells them apart by the current element name. The
                // offset is parsed and discarded, and the calc index is set to 0.
                if (xr.Name == "transSmoothOffset")
                {
                    int.Parse(xr.ReadElementString("transSmoothOffset"));
                    _calcIdx = 0;
                }
                else
                {
                    _calcIdx = int.Parse(xr.ReadElementString("transCalcIdx"));
                }
                _transPixX = DrawingTools.FloatArrayFromXml("transPixX", xr);
                _transPixY = DrawingTools.FloatArrayFromXml("transPixY", xr);
            }
            else
            {
                // Archives before version 5 carry no transient data, so every transient field is
                // cleared and the calc index is set to -1.
                _calcIdx = -1;
                _transWfrmX = null;
                _transWfrmY = null;
                _transErrors = null;
                _transSmoothWfrmX = null;
                _transSmoothWfrmY = null;
                _transPixX = null;
                _transPixY = null;
                _transPathSegs = null;
            }

            // The left overlay appears from version 11 and the right one from 18; a count of 0 or
            // an older archive leaves an overlay null.
            _transFeatureLocs = null;
            if (_fromXmlVer >= 11)
            {
                int numFeatures = int.Parse(xr.ReadElementString("numFeatures"));
                if (numFeatures > 0)
                {
                    _transFeatureLocs = new PointF[numFeatures][];
                    for (int i = 0; i < numFeatures; i++)
                    {
                        _transFeatureLocs[i] = DrawingTools.PointFArrayFromXml("feature_" + i.ToString(), xr, ci);
                    }
                }
            }

            _rightFeatureLocs = null;
            if (_fromXmlVer >= 18)
            {
                int numRtFeatures = int.Parse(xr.ReadElementString("numRtFeatures"));
                if (numRtFeatures > 0)
                {
                    _rightFeatureLocs = new PointF[numRtFeatures][];
                    for (int i = 0; i < numRtFeatures; i++)
                    {
                        _rightFeatureLocs[i] = DrawingTools.PointFArrayFromXml("rtFeature_" + i.ToString(), xr, ci);
                    }
                }
            }

            // RPM comes from version 15 and the right-edge anchors from 17; older archives leave
            // them at their initial 0.
            if (_fromXmlVer >= 15)
            {
                _rpm = Double.Parse(xr.ReadElementString("rpm"), NumberStyles.Any, ci);
            }

            if (_fromXmlVer >= 17)
            {
                _anchorRightX = Single.Parse(xr.ReadElementString("anchRtX"), NumberStyles.Any, ci);
                _anchorRightY = Single.Parse(xr.ReadElementString("anchRtY"), NumberStyles.Any, ci);

            }

            // Steps are derived last, once the frame rate and spectra are known. The archived
            // errorCount is kept as read, not recounted.
            _deltaTime = 1 / _framerate;
            UpdateDeltaFreq();
        }

        // v15
        public int FromXmlVersion { get { return _fromXmlVer; } }
        /// <summary>
        /// False for containers not loaded from XML, since _fromXmlVer starts at -1.
        /// </summary>
        public bool IsDistanceAware { get { return _fromXmlVer >= 4; } }

        #endregion Archive Serialization - XML...

        #region Support Functions added for Analysis Client

        /// <summary>
        /// Trims the data to the given index range and recomputes the spectra
        /// </summary>
        /// <param name="startIdx"></param>
        /// <param name="endIdx"></param>
        public virtual void TrimData(LorraRex.QUAVIREX_log logger, int startIdx, int endIdx)
        {
            // Keeps only frames startIdx..endIdx inclusive. Every sliced array must cover that
            // range, because Array.Copy throws when it runs past a source. Order matters: the calc
            // index moves using the untrimmed _errors, transient arrays are sliced next, and
            // segments are rebuilt from the sliced transient flags. Only then are the standard
            // waveforms rebuilt or sliced, the spectra recomputed and the errors recounted.
            MKL_FFT mkl_fft = null;
            float[] source = null;
            float[] window = null;
            bool[] badData = null;
            // Frames 100..599 at 250 per second give 500 frames and a span of 499 / 250 = 1.996.
            double framePeriod = 1 / _framerate;
            int numFrames = (1 + endIdx - startIdx);

            _specStart = 0.0;
            _specEnd = (numFrames -1) * framePeriod;
            // The calc index is shifted into the trimmed range. If it lands before the start it
            // restarts at 0 and steps forward past frames flagged in _errors; if it lands at or
            // past the end it restarts at the last frame and steps back. Flags are read at
            // _calcIdx + startIdx because _errors is still untrimmed here, so it must not be null
            // when the index falls outside. For example, index 50 with start 100 gives -50 and
            // then 0.
            if (_calcIdx >= 0)
            {
                _calcIdx -= startIdx;
                // v15
                if (_calcIdx < 0)
                {
                    _calcIdx = 0;
                    while (_calcIdx < numFrames && _errors[_calcIdx + startIdx])
                        _calcIdx++;
                }
                // v15
                if (_calcIdx >= numFrames)
                {
                    _calcIdx = numFrames -1;
                    // If every frame is flagged, the backward walk stops at 0, so the index always
                    // ends within 0..numFrames - 1.
                    while (_calcIdx > 0 && _errors[_calcIdx + startIdx])
                        _calcIdx--;
                }
            }

            // v15
            // * transient and path waveforms
            if (_transErrors != null && _transWfrmX.Length > 0)
            {
                // Each transient array is replaced by a fresh copy of frames startIdx..endIdx, so
                // any other holder of the old array keeps its full length.
                badData = new bool[numFrames];
                Array.Copy(_transErrors, startIdx, badData, 0, numFrames);
                _transErrors = badData;
            }
            if (_transWfrmX != null && _transWfrmX.Length > 0)
            {
                source = new float[numFrames];
                Array.Copy(_transWfrmX, startIdx, source, 0, numFrames);
                _transWfrmX = source;
            }
            if (_transWfrmY != null && _transWfrmY.Length > 0)
            {
                source = new float[numFrames];
                Array.Copy(_transWfrmY, startIdx, source, 0, numFrames);
                _transWfrmY = source;
            }
            if (_transSmoothWfrmX != null && _transSmoothWfrmX.Length > 0)
            {
                source = new float[numFrames];
                Array.Copy(_transSmoothWfrmX, startIdx, source, 0, numFrames);
                _transSmoothWfrmX = source;
            }
            if (_transSmoothWfrmY != null && _transSmoothWfrmY.Length > 0)
            {
                source = new float[numFrames];
                Array.Copy(_transSmoothWfrmY, startIdx, source, 0, numFrames);
                _transSmoothWfrmY = source;
            }
            if (_transPixX != null && _transPixX.Length > 0)
            {
                source = new float[numFrames];
                Array.Copy(_transPixX, startIdx, source, 0, numFrames);
                _transPixX = source;
            }
            if (_transPixY != null && _transPixY.Length > 0)
            {
                source = new float[numFrames];
                Array.Copy(_transPixY, startIdx, source, 0, numFrames);
                _transPixY = source;
            }
            if (_transFeatureLocs != null && _transFeatureLocs.Length > 0)
            {
                // The outer overlay array is sliced by frame, while the inner point arrays are
                // shared with the previous outer array rather than copied.
                PointF[][] source1 = new PointF[numFrames][];
                for (int i = 0; i < numFrames; i++)
                {
                    source1[i] = _transFeatureLocs[i + startIdx];
                }
                _transFeatureLocs = source1;
            }

            if (_rightFeatureLocs != null && _rightFeatureLocs.Length > 0)
            {
                PointF[][] source1 = new PointF[numFrames][];
                for (int i = 0; i < numFrames; i++)
                {
                    source1[i] = _rightFeatureLocs[i + startIdx];
                }
                _rightFeatureLocs = source1;
            }

            // Segments are rebuilt from the trimmed transient flags by
            // ProcessTransDispl.FindPathSegments, and LocatePrimarySegment picks the active one
            // around the shifted calc index. If no segments result, the list becomes empty and the
            // active index -1, and the TransPath branch below then clears the standard waveforms.
            if (_transPathSegs != null)
            {
                List<TransPathSegment> pathSegs = ProcessTransDispl.FindPathSegments(_transErrors);

                if (pathSegs != null && pathSegs.Count > 0)
                {
                    TransPathSegment[] tmpSegs = null;
                    tmpSegs = pathSegs.ToArray();
                    _transPathSegs = tmpSegs;
                    _transActiveSeg = ProcessTransDispl.LocatePrimarySegment(_calcIdx, _transPathSegs);
                }
                else
                {
                    _transPathSegs = new TransPathSegment[0];
                    _transActiveSeg = -1; // v15a - explicitly set to none found
                }
            }
            // In TransPath mode the standard waveforms become detail minus smoothed over the
            // active segment's data range, with matching error flags; detail 0.52 and smoothed
            // 0.50 give 0.02. ps.DataLength must equal DataEndIdx - DataStartIdx + 1 for the loop
            // to fill the new arrays exactly. Other modes slice _wfrmX, _wfrmY and _errors
            // directly, and neither branch touches the Z arrays.
            if (_roi.CalculationMode == enROICalculationMode.TransPath)
            {
                TransPathSegment ps = _transPathSegs != null && _transActiveSeg >= 0 ?_transPathSegs[_transActiveSeg] : null;
                if (ps != null)
                {
                    _errors = new bool[ps.DataLength];
                    _wfrmX = new float[ps.DataLength];
                    _wfrmY = new float[ps.DataLength];
                    int j = 0;

                    for (int i = ps.DataStartIdx; i <= ps.DataEndIdx; i++)
                    {
                        _errors[j] = _transErrors[i];
                        _wfrmX[j] = (float)(_transWfrmX[i] - _transSmoothWfrmX[i]);
                        _wfrmY[j] = (float)(_transWfrmY[i] - _transSmoothWfrmY[i]);
                        j++;
                    }
                }
                else
                {
                    _errors = null;
                    _wfrmX = null;
                    _wfrmY = null;
                }
            }
            else
            {
                if (_wfrmX != null && _wfrmX.Length > 0)
                {
                    source = new float[numFrames];
                    Array.Copy(_wfrmX, startIdx, source, 0, numFrames);
                    _wfrmX = source;
                }
                if (_wfrmY != null && _wfrmY.Length > 0)
                {
                    source = new float[numFrames];
                    Array.Copy(_wfrmY, startIdx, source, 0, numFrames);
                    _wfrmY = source;
                }
                if (_errors != null && _errors.Length > 0)
                {
                    badData = new bool[numFrames];
                    Array.Copy(_errors, startIdx, badData, 0, numFrames);
                    _errors = badData;
                }
            }
            _specX = null;
            _specY = null;
            // Spectra are recomputed only when more than 64 samples remain. Otherwise they stay
            // null.
            if (_wfrmX != null && _wfrmX.Length > 64)
            {
                // Each spectrum is computed from a private copy of the waveform. A Hanning window
                // is applied first and the FFT then runs on the windowed data with
                // enWindowType.None. Cleanup releases each FFT object before the next axis creates
                // its own, sized to that axis's length.
                source = new float[_wfrmX.Length];
                Array.Copy(_wfrmX, source, source.Length);
                mkl_fft = new MKL_FFT(logger, source.Length);
                if (mkl_fft != null)
                {
                    window = Windowing.Hanning(source);
                    _specX = mkl_fft.Execute(window, QUAVIREX.Common.enWindowType.None);
                    mkl_fft.Cleanup();
                }
            }
            if (_wfrmY != null && _wfrmY.Length > 64)
            {
                source = new float[_wfrmY.Length];
                Array.Copy(_wfrmY, source, source.Length);
                mkl_fft = new MKL_FFT(logger, source.Length);
                if (mkl_fft != null)
                {
                    window = Windowing.Hanning(source);
                    _specY = mkl_fft.Execute(window, QUAVIREX.Common.enWindowType.None);
                    mkl_fft.Cleanup();
                }
            }
            // The frequency step follows the new spectrum length and becomes null when neither
            // spectrum was computed; the error count is then rebuilt from the trimmed flags.
            UpdateDeltaFreq();
            // reset error count
            _errorCount = 0;
            if (_errors != null && _errors.Length != 0)
            {
                for (int i = 0; i < _errors.Length; i++)
                {
                    if (_errors[i])
                        _errorCount++;
                }
            }
        }

        public virtual void RotateData(LorraRex.QUAVIREX_log logger,
                                       RotateFlipType rotateMode, Size imageSize)
        {
            // Rotates the data to match an image rotated by rotateMode, in three ordered steps:
            // swap X and Y (flipX), negate X (flipY), negate Y (flipCoor). Traced for a sample (x,
            // y), Rotate90 gives (y, -x), Rotate180 gives (-x, -y) and Rotate270 gives (-y, x).
            // RotateNoneFlipNone returns at once, and any flip mode throws ArgumentException.
            bool flipX = false;  // flip
            bool flipY = false;
            bool flipCoor = false; // swap x and y
            switch (rotateMode)
            {
                case RotateFlipType.RotateNoneFlipNone:
                    return;
                case RotateFlipType.Rotate90FlipNone:
                    flipX = true;
                    flipCoor = true;
                    break;
                case RotateFlipType.Rotate180FlipNone:
                    flipY = true;
                    flipCoor = true;
                    break;
                case RotateFlipType.Rotate270FlipNone:
                    flipX = true;
                    flipY = true;
                    break;
                default:
                    throw new ArgumentException("RoiCalcContainer.RotateData - Unexpected rotate mode specified");
            }

            // The swap exchanges array references, spectra included, so it must run before the
            // negations, which then act on the swapped arrays. Transient arrays are swapped only
            // in TransPath mode, while both anchor pairs are swapped in every mode.
            if (flipX)
            {
                // first set raw data using "std" computations
                // accept that primary anchor at transiient location will be wrong for raw data set
                // changes to tranisient valifcation algorithms would be required to avoid this hack ...
                float[] tmpArr = _wfrmX;    // X dir displacement waveform (in.)
                _wfrmX = _wfrmY;            // Y dir displacement waveform (in.)
                _wfrmY = tmpArr;
                tmpArr = _specX;            // X dir spectrum (in/rev)
                _specX = _specY;            // Y dir (in/rev)
                _specY = tmpArr;
                if (_roi.CalculationMode == enROICalculationMode.TransPath)
                {
                    tmpArr = _transWfrmX;       // X-dir trans/path displ. wfrm
                    _transWfrmX = _transWfrmY;  // Y-dir trans/path displ. wfrm
                    _transWfrmY = tmpArr;
                    tmpArr = _transSmoothWfrmX;       // X-dir trans/path detail displ. wfrm
                    _transSmoothWfrmX = _transSmoothWfrmY;  // Y-dir trans/path detail displ. wfrm
                    _transSmoothWfrmY = tmpArr;
                }
                float tmpAnchor = _anchorX;
                _anchorX = _anchorY;
                _anchorY = tmpAnchor;
                tmpAnchor = _anchorRightX;
                _anchorRightX = _anchorRightY;
                _anchorRightY = tmpAnchor;
            }

            // Negation edits arrays in place, so anything else holding these arrays sees the
            // change, and spectra are not negated. Transient arrays are negated only in TransPath
            // mode; anchors are negated in every mode.
            if (flipY)
            {
                // reverse values in waveforms - this should be sufficient ...
                // (graph paper vs image coor.s)

                if (_wfrmX != null)
                {
                    for (int i = 0; i < _wfrmX.Length; i++)
                    {
                        _wfrmX[i] = -_wfrmX[i];
                    }
                }
                if (_roi.CalculationMode == enROICalculationMode.TransPath)
                {
                    if (_transWfrmX != null)
                    {
                        for (int i = 0; i < _transWfrmX.Length; i++)
                        {
                            _transWfrmX[i] = -_transWfrmX[i];
                        }
                    }
                    // if we ever push down the path location data into the detail structure,
                    //   the smoothed values would also need to be recomputed, or flipped
                    //   (but they get recomputed currently)
                    if (_transSmoothWfrmX != null)
                    {
                        for (int i = 0; i < _transSmoothWfrmX.Length; i++)
                        {
                            _transSmoothWfrmX[i] = -_transSmoothWfrmX[i];
                        }
                    }
                }
                _anchorX = -_anchorX;
                _anchorRightX = -_anchorRightX;
            }

            // Same in-place negation for the Y side, with the same TransPath-only rule for the
            // transient arrays.
            if (flipCoor)  // swap x and y
            {
                // reverse values in waveforms
                if (_wfrmY != null)
                {
                    for (int i = 0; i < _wfrmY.Length; i++)
                    {
                        _wfrmY[i] = -_wfrmY[i];
                    }
                }
                // if we ever push down the path location data into the detail structure,
                //   the smoothed values would also need to be recomputed, or flipped
                if (_roi.CalculationMode == enROICalculationMode.TransPath)
                {
                    if (_transWfrmY != null)
                    {
                        for (int i = 0; i < _transWfrmY.Length; i++)
                        {
                            _transWfrmY[i] = -_transWfrmY[i];
                        }
                    }
                    if (_transSmoothWfrmY != null)
                    {
                        for (int i = 0; i < _transSmoothWfrmY.Length; i++)
                        {
                            _transSmoothWfrmY[i] = -_transSmoothWfrmY[i];
                        }
                    }
                }
                _anchorY = -_anchorY;
                _anchorRightY = -_anchorRightY;
            }

            // Pixel tracks and overlay points are image positions, so they go through
            // Common.Helpers.RotatedPoint with the image size instead of the swap and negate
            // steps, and only in TransPath mode. Pixel tracks are skipped when either array is
            // null or the X and Y lengths differ.
            if (_roi.CalculationMode == enROICalculationMode.TransPath)
            {
                // replicating the operation of RotateFlip for pixel locations
                if (_transPixX != null && _transPixY != null && _transPixX.Length == _transPixY.Length)
                {
                    for (int i = 0; i < _transPixX.Length; i++)
                    {
                        PointF newPoint = Common.Helpers.RotatedPoint(
                            new PointF(_transPixX[i], _transPixY[i]), rotateMode, imageSize);
                        _transPixX[i] = newPoint.X;
                        _transPixY[i] = newPoint.Y;
                    }
                }

                if (_transFeatureLocs != null)
                {
                    for (int i = 0; i < _transFeatureLocs.Length; i++)
                    {
                        if (_transFeatureLocs[i] != null)
                        {
                            for (int j = 0; j < _transFeatureLocs[i].Length; j++)
                            {
                                PointF newPoint = Common.Helpers.RotatedPoint(
                                    new PointF(_transFeatureLocs[i][j].X, _transFeatureLocs[i][j].Y), rotateMode, imageSize);
                                // Assigning .X and .Y on an array element changes the stored
                                // PointF, because array elements of a value type are variables.
                                _transFeatureLocs[i][j].X = newPoint.X;
                                _transFeatureLocs[i][j].Y = newPoint.Y;
                            }
                        }
                    }
                }

                if (_rightFeatureLocs != null)
                {
                    for (int i = 0; i < _rightFeatureLocs.Length; i++)
                    {
                        if (_rightFeatureLocs[i] != null)
                        {
                            for (int j = 0; j < _rightFeatureLocs[i].Length; j++)
                            {
                                PointF newPoint = Common.Helpers.RotatedPoint(
                                    new PointF(_rightFeatureLocs[i][j].X, _rightFeatureLocs[i][j].Y), rotateMode, imageSize);
                                _rightFeatureLocs[i][j].X = newPoint.X;
                                _rightFeatureLocs[i][j].Y = newPoint.Y;
                            }
                        }
                    }
                }
            }
        }

        public virtual void CropData(LorraRex.QUAVIREX_log logger, RectangleF cropRect)
        {
            // pixel locations are currently only stored for transient
            if (_roi.CalculationMode == enROICalculationMode.TransPath)
            {
                // Shifts every stored image position by the crop origin so it stays relative to
                // the cropped image. For example, a pixel at X 300 with a crop starting at X 100
                // becomes 200. Waveforms and spectra are not changed.
                if (_transPixX != null)
                {
                    for (int i = 0; i < _transPixX.Length; i++)
                        _transPixX[i] -= cropRect.X;
                }
                if (_transPixY != null)
                {
                    for (int i = 0; i < _transPixY.Length; i++)
                        _transPixY[i] -= cropRect.Y;
                }
                if (_transFeatureLocs != null)
                {
                    for (int i = 0; i < _transFeatureLocs.Length; i++)
                    {
                        if (_transFeatureLocs[i] != null)
                        {
                            for (int j = 0; j < _transFeatureLocs[i].Length; j++)
                            {
                                _transFeatureLocs[i][j].X -= cropRect.X;
                                _transFeatureLocs[i][j].Y -= cropRect.Y;
                            }
                        }
                    }
                }
                if (_rightFeatureLocs != null)
                {
                    for (int i = 0; i < _rightFeatureLocs.Length; i++)
                    {
                        if (_rightFeatureLocs[i] != null)
                        {
                            for (int j = 0; j < _rightFeatureLocs[i].Length; j++)
                            {
                                _rightFeatureLocs[i][j].X -= cropRect.X;
                                _rightFeatureLocs[i][j].Y -= cropRect.Y;
                            }
                        }
                    }
                }
                // Both anchor pairs are shifted the same way as the pixel tracks, which holds for
                // the offset anchors of transient containers too.
                _anchorX -= cropRect.X;
                _anchorY -= cropRect.Y;

                _anchorRightX -= cropRect.X;
                _anchorRightY -= cropRect.Y;
            }
        }

        public virtual void RescaleData(float scaleFactor)
        {
            // transient / path waveforms
            if (_transWfrmX != null && _transWfrmX.Length > 0)
            {
                // Multiplies each sample in place, and each Parallel.For iteration writes one
                // distinct index, so no two iterations touch the same element. A factor of 2 turns
                // 0.015 into 0.03. Spectra are scaled by the same factor. Z arrays, pixel tracks,
                // overlays, anchors and the cached time and frequency steps are left unchanged.
                Parallel.For(0, _transWfrmX.Length, i => { _transWfrmX[i] *= scaleFactor; });
            }
            if (_transWfrmY != null && _transWfrmY.Length > 0)
            {
                Parallel.For(0, _transWfrmY.Length, i => { _transWfrmY[i] *= scaleFactor; });
            }
            if (_transSmoothWfrmX != null && _transSmoothWfrmX.Length > 0)
            {
                Parallel.For(0, _transSmoothWfrmX.Length, i => { _transSmoothWfrmX[i] *= scaleFactor; });
            }
            if (_transSmoothWfrmY != null && _transSmoothWfrmY.Length > 0)
            {
                Parallel.For(0, _transSmoothWfrmY.Length, i => { _transSmoothWfrmY[i] *= scaleFactor; });
            }

            // General displacement waveforms
            if (_wfrmX != null && _wfrmX.Length > 0)
            {
                Parallel.For(0, _wfrmX.Length, i => { _wfrmX[i] *= scaleFactor; });
            }
            if (_wfrmY != null && _wfrmY.Length > 0)
            {
                Parallel.For(0, _wfrmY.Length, i => { _wfrmY[i] *= scaleFactor; });
            }

            // spec waveforms
            if (_specX != null && _specX.Length > 0)
            {
                Parallel.For(0, _specX.Length, i => { _specX[i] *= scaleFactor; });
            }
            if (_specY != null && _specY.Length > 0)
            {
                Parallel.For(0, _specY.Length, i => { _specY[i] *= scaleFactor; });
            }
        }

        #endregion Support Functions added for Analysis Client

        #region General Processing Helpers..
        /// <summary>
        /// Utility to prep a rectangle for qualification in creation of ROI
        ///  1) enforcing even x/y start and width/height
        ///  2) adding width/height to modulo 8.
        ///  May also want to assure no interior ROI rectangle is wider than 5760 pixels (180 * 16 pix/deg)
        ///  Also For Rotated ROI Configuration, the roi rect must be normalized to modulo 4 to
        ///  allow the rotate correction to work if a 90/270 rotation is applied
        /// </summary>
        /// <param name="imageSize"></param>
        /// <returns></returns>
        public static Rectangle NormalizeRoiRectForCalcs(Rectangle roiRect, Size imageSize)
        {
            // Pads width and height up to multiples of 4, moving the origin back by half the
            // remainder in integer division. It then bumps odd origins up by one, clamps at 0 and
            // pulls back by 2 when the right or bottom edge overruns the image. With image 640x480
            // and rect (11, 7, 30, 17), width becomes 32 and X 10, height 20 and Y 7 then 8,
            // giving (10, 8, 32, 20). Rectangle is a value copy, so the caller's rectangle is
            // unchanged.
            int w = roiRect.Width % 4;
            if (w != 0)
            {
                roiRect.Width += (4 - w);
                roiRect.X -= w/2; 
            }
            int h = roiRect.Height % 4;
            if (h != 0)
            {
                roiRect.Height += (4 - h);
                roiRect.Y -= h / 2;
            }
            if (roiRect.X % 2 != 0)
                roiRect.X++;
            if (roiRect.Y % 2 != 0)
                roiRect.Y++;
            if (roiRect.X < 0)
                roiRect.X = 0;
            if (roiRect.Y < 0)
                roiRect.Y = 0;
            // The pull-back happens once and by 2, which keeps the origin even; a rectangle that
            // still overruns the image afterwards is returned as it is.
            if (roiRect.Right > imageSize.Width)
                roiRect.X -= 2;
            if (roiRect.Bottom > imageSize.Height)
                roiRect.Y -= 2;

            if (roiRect.X % 2 != 0
                || roiRect.Y % 2 != 0
                || roiRect.Width % 4 != 0
                || roiRect.Height % 4 != 0)
                throw new Exception("ROI Rectangle normalization failure");

            return roiRect;
        }
        #endregion General Processing Helpers..

        #region SPIKE
        /// <summary>
        /// string field to support Spike interface to display unit label for waveforms
        ///  Remarks --  A String that will be substituted to "deprecate" the old enumerated
        ///  unit mode based temporary implementation mechanism.
        /// </summary>
        public String UnitString
        {
            // Returned instead of a built label by WfrmAmplUnitString for Custom or Radians
            // sources, by the explicit-unit overload for Custom targets, and by SpecAmplUnitString
            // for Custom sources. It starts empty.
            get { return _unitString; }
            set { _unitString = value; }
        }

        private String _unitString = String.Empty;
        #endregion SPIKE

        /// <summary>
        /// RoiName
        /// </summary>
        protected string _roiName;
        /// <summary>
        /// Prefix for the path waveform names built by GetScaledTransPathWfrmsDisplay, giving
        /// "primaryX" and "primaryY".
        /// </summary>
        public static readonly string MainTag = "primary";

        /// <summary>
        /// CoreToXml writes this value, and CoreFromXml uses it as the highest version it accepts.
        /// Every version gate in CoreFromXml follows this numbering, so a newly archived field
        /// needs a higher number here and a read gated on it.
        /// </summary>
        protected int version = 18;  // version 18: CodeRed 4.8a - anchor right edge image
        // version 17: CodeRed 4.7  - anchor image
        // version 16: version v16 - 2x & 3x support, model refactoring
        // version 15: CodeRed 4.6  - Max RPM
        // version 14: CodeRed 4.5  - unit prefs refactoring
        // version 13: CodeRed 4.4ish - spike refactoring to support run-time unit switch (Generic Units)
        // version 12: CodeRed 4.4  - added distance unit support, spike support for synch unit switching
        // version 11: CodeRed 3.6  - added transient Feature locations
        // version 10: CodeRed 3.4  - code cleanup - refactoring, see comments
        // version 9: CodeRed 3.3  - new version to force refresh of archives since Emgu library was corrected
        // version 8: Pie-in-the-sky  - RPM Table Lookup in algorithms
        // version 7: CodeRed 2.0  - added support for multiple transPath segments
        // version 6: CodeRed 1.6  - messed up, fix needed for restored files (will update as transSmthOffset always = 0)
        // version 5: CodeRed 1.5  - multiple updates

        protected int _fromXmlVer = -1;
    }
}
