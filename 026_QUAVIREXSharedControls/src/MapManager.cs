/*
 * Owns the motion-map tensor for one recording, held in a single shared instance, and serves maps,
 * spectra and measurements from it. SetRecording stores the recording. CalculateBasis builds and
 * processes the tensor and saves it as a .cmm file beside the recording, and Width, Height and the
 * queries then read that tensor. Queries take an inclusion mask chosen by area name: full frame, a
 * region mask cached from an .mbr file, or a named segmented object. Maps and spectra first
 * refresh the tensor's distance image. Reset, a forced recalculation and a failed calculation
 * dispose the tensor.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ImageAccess;
using QUAVIREX.Calculations.MotionMap;
using QUAVIREX.Common;
using QUAVIREX.Segmentation;
using LorraRex;

using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

namespace QUAVIREX.Shared.Controls
{
    public class MapManager
    {
        /// <summary>
        /// These area names are compared with ActiveArea strings; any other non-empty name is
        /// looked up as a segmented object name.
        /// </summary>
        public static string AREA_FULL = "Full Frame";
        public static string AREA_REGION = "Map Regions";
        private static MapManager _instance = null;
        private QUAVIREX_log _logger;
        private AppSettingsShared _appSettingsShared;
        private ImageFileAccess _imageFileAccess;
        private RecordingProperties _recProps;
        /// <summary>
        /// This class owns the tensor and disposes it in Reset, on a forced recalculation, and when
        /// processing does not end with OK.
        /// </summary>
        private TensorMotionMapManaged _tmm;
        private enUnitSystem _unitSystem;
        /// <summary>
        /// Holds three modes in this order: the displacement mode from settings, an
        /// acceleration-ratio mode picked from the unit system, and the acceleration mode from
        /// settings.
        /// </summary>
        private enUnitMode[] _unitModes;
        private SegmentedObjectManager _som;

        /// <summary>
        /// Cached region mask of Width*Height bytes, loaded on demand by RegionDefined; null means
        /// either not loaded yet or no region.
        /// </summary>
        private byte[] _regionMask;
        /// <summary>
        /// Cached path of the region file; Reset and CalculateBasis clear it so it is derived again
        /// from the current recording.
        /// </summary>
        private string _regionFilename;

        private bool _useRegion;
        private static string BASIS_REGION_EXTENSION = ".mbr";
        private ArrayFileAccess _afa;

        private string _directoryName;
        private string _subDirectoryName;

        private string _recordingPath;
        private string _recordingName;

        private void UpdateMapDistances()
        {
            // Does nothing until both a tensor and recording properties exist, which also keeps
            // Width and Height from being read without a tensor.
            if (_tmm != null && _recProps != null)
            {
                if (_som == null)
                {
                    _som = SegmentedObjectManager.Instance;
                }

                float distanceMeters;
                // For example, 10 feet becomes 3.048; every unit other than Feet is passed through
                // unconverted.
                if (_recProps.DistanceUnits == enDistanceUnits.Feet)
                {
                    // have to convert feet to meters for the calculations library
                    distanceMeters = (float) (_recProps.Distance * 0.3048d);
                }
                else
                {
                    distanceMeters = (float) _recProps.Distance;
                }
                // Width and Height come from the tensor, so the distance image always matches the
                // tensor's frame size, and it reflects the segmented objects as they are right
                // now.
                Mat distMat = SegmentedObject.CalculateDistanceImage(_som.SegmentedObjects, distanceMeters, this.Width, this.Height);
                _tmm.SetDistanceImage(distMat);
            }
        }

        // Singleton implementation
        public static MapManager Instance
        {
            get
            {
                // Created on first access; after Release the next access builds a new instance
                // whose unit settings stay unset until Initialize runs.
                if (_instance == null)
                {
                    _instance = new MapManager();
                }
                return _instance;
            }
        }

        public static void Release()
        {
            if (_instance != null)
            {
                // Reset disposes the tensor before the instance is dropped.
                _instance.Reset();
                _instance = null;
            }
        }
        //======

        private MapManager()
        {
            Reset();
        }

        public void Initialize(QUAVIREX_log logger, AppSettingsShared appSettingsShared)
        {
            _logger = logger;
            _appSettingsShared = appSettingsShared;
            _unitSystem = _appSettingsShared.UnitSystem;
            // EnglishUS picks the g-ratio acceleration mode; every other unit system picks meters
            // per second squared.
            enUnitMode acMode = (_unitSystem == enUnitSystem.EnglishUS ? enUnitMode.GRatio : enUnitMode.MPerSecSq);
            _unitModes = new enUnitMode[] { _appSettingsShared.UnitModeDisplacement, acMode, _appSettingsShared.UnitModeAcceleration };
        }

        public AppSettingsShared AppSettingsShared
        {
            get
            {
                return _appSettingsShared;
            }
            set
            {
                // Recomputes the unit system and modes the same way Initialize does, so the two
                // must be kept in step.
                _appSettingsShared = value;
                _unitSystem = _appSettingsShared.UnitSystem;
                enUnitMode acMode = (_unitSystem == enUnitSystem.EnglishUS ? enUnitMode.GRatio : enUnitMode.MPerSecSq);
                _unitModes = new enUnitMode[] { _appSettingsShared.UnitModeDisplacement, acMode, _appSettingsShared.UnitModeAcceleration };
            }
        }

        public QUAVIREX_log Logger
        {
            get
            {
                return _logger;
            }
        }

        public void Reset()
        {
            // Clears the recording, the region cache and the tensor, but keeps the logger,
            // settings, unit modes and file helper.
            _regionMask = null;
            _regionFilename = null;
            _recProps = null;
            _imageFileAccess = null;
            if (_tmm != null)
            {
                _tmm.Dispose();
            }
            _tmm = null;
        }


        public void SetRecording(ImageFileAccess imageFileAccess, RecordingProperties recProps)
        {
            // Only stores the recording, so an existing tensor is kept and CalculateBasis keeps
            // returning true for it until Reset runs or forceRecalc is passed; a cached region
            // filename also stays until CalculateBasis clears it.
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
        }

        public bool CalculateBasis(MotionMapPalette palette = null, bool forceRecalc = false)
        {
            if (_imageFileAccess == null || _recProps == null)
            {
                return false;
            }

            // The region cache is dropped on every call, even when the existing basis is reused,
            // so the next region lookup reloads from the recording's .mbr file.
            _regionFilename = null;
            _regionMask = null;

            // A forced recalculation disposes the old tensor, so a new one is built and processed
            // below.
            if (forceRecalc)
            {
                if (_tmm != null)
                {
                    _tmm.Dispose();
                }
                _tmm = null;
            }

            // check if the basis calculation has already been done, then use the existing one.
            if (_tmm != null)
            {
                return true;
            }
            // The values below are fixed inputs to the tensor constructor and are not taken from
            // settings.
            CalculateMapBasis tmmCalc = new CalculateMapBasis(_logger);
            int descent = 0;
            float signalPC = 0.0005f;
            float noisePC = 25.0f;
            float alpha = 0f;
            int thold = 5;
            float modulationMax = 2.0f;
            float distanceMeters;
            if (_recProps.DistanceUnits == enDistanceUnits.Feet)
            {
                // have to convert feet to meters for the calculations library
                distanceMeters = (float) (_recProps.Distance * 0.3048d);
            }
            else
            {
                distanceMeters = (float) _recProps.Distance;
            }
            // this object MUST BE DISPOSED of when the calling application is done using it.
            _tmm = new TensorMotionMapManaged(
                descent, (int) _recProps.TotalNumImages, (int) _recProps.Width, (int) _recProps.Height, 
                (float) _recProps.Framerate, distanceMeters, (float) _recProps.FocalLength, (float) _recProps.PixelSize, 
                modulationMax, thold, signalPC, noisePC, alpha);
            // Processing reports its outcome through DialogResult; only OK keeps the tensor.
            tmmCalc.Process(_imageFileAccess, _recProps, _tmm);

            if (tmmCalc.DialogResult == DialogResult.OK)
            {
                // The basis file takes the recording's file name with a .cmm extension, placed in
                // the directory from GetDivFilesDirectory; for example, run1.avi becomes run1.cmm
                // there.
                string tmmDirectory = _imageFileAccess.GetDivFilesDirectory();
                string file = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".cmm"));
                string tmmFile = Path.Combine(tmmDirectory, file);  
                _tmm.SaveMap(tmmFile);

                // The palette is applied only after a successful new calculation; the reuse path
                // above leaves the color map unchanged.
                if (palette != null)
                {
                    UpdateMotMapPalette(palette);
                }
                return true;
            }
            // Any other result disposes the processed tensor, so HaveBasis and the queries see no
            // basis.
            _tmm.Dispose();
            _tmm = null;
            return false;
        }

        public bool BasisFileExists
        {
            get
            {
                // check for the basis file (this is the cmm file)
                if (_imageFileAccess == null)
                {
                    return false;
                }
                // Uses the same path rule as CalculateBasis, so this checks the exact file that
                // call saves.
                string tmmDirectory = _imageFileAccess.GetDivFilesDirectory();
                string file = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".cmm"));
                string tmmFile = Path.Combine(tmmDirectory, file);

                return File.Exists(tmmFile);
            }
        }

        public bool HaveBasis
        {
            get
            {
                // True only when the tensor is in memory and its file is on disk; the saved file
                // alone is not enough.
                return _tmm != null && this.BasisFileExists;
            }
        }

        public RecordingProperties RecordingProperties
        {
            get
            {
                return _recProps;
            }
        }

        public Mat FormInclusionMask(string activeArea)
        {
            // Always returns a single-channel 8-bit mask the size of the tensor frame; a null or
            // empty name, an undefined region and an unknown object name all fall back to an
            // all-ones full-frame mask.
            Mat inclMat = null;

            if (!String.IsNullOrEmpty(activeArea))
            { 

                if (activeArea == MapManager.AREA_FULL)
                {
                    // Full frame yields ones, not 255, while a segmented object mask is multiplied
                    // by 255, so mask values differ by source.
                    inclMat = Mat.Ones(this.Height, this.Width, DepthType.Cv8U, 1);
                }
                else if (activeArea == MapManager.AREA_REGION)
                {
                    if (this.RegionDefined)
                    {
                        // The region bytes fill a Width by Height image row by row; this works
                        // because only masks of exactly Width*Height bytes are kept or loaded.
                        Image<Gray, Byte> regImgGrayByte = new Image<Gray, byte>(this.Width, this.Height);
                        regImgGrayByte.Bytes = _regionMask;
                        inclMat = regImgGrayByte.Mat;
                    }
                }
                else
                {
                    if (_som == null)
                    {
                        _som = SegmentedObjectManager.Instance;
                    }
                    SegmentedObject segObjSelected = null;
                    // The first object whose name equals the area name wins; names are compared
                    // exactly, case included.
                    foreach (SegmentedObject segObj in _som.SegmentedObjects)
                    {
                        if (activeArea == segObj.Name)
                        {
                            segObjSelected = segObj;
                            break;
                        }
                    }
                    if (segObjSelected != null)
                    {
                        // Only the first prediction's mask is used; First throws if the object has
                        // no predictions.
                        inclMat = 255 * SegmentationPredictor.BitmapToMatMask(segObjSelected.Predictions.First().Mask);
                    }
                }
            }

            if (inclMat == null)
            {
                inclMat = Mat.Ones(this.Height, this.Width, DepthType.Cv8U, 1);
            }
            return inclMat;
        }

        public Bitmap FormMap(enMapType mapType, MotionMapPrefs prefs, Mat inclMat = null, int phsAngMask = 0)
        {
            // Only Motion and Phase maps are built here; any other type throws.
            if (mapType != enMapType.Motion && mapType != enMapType.Phase)
            {
                throw new Exception("MapManager.FormMap - invalid mapType");
            }
            string activeArea = mapType == enMapType.Motion ? prefs.ActiveArea : prefs.PhsActiveArea;
            // A mask passed in by the caller takes precedence over the one derived from the
            // preferences' area name.
            Mat motionMapIncl = (inclMat != null ? inclMat : this.FormInclusionMask(activeArea));

            this.UpdateMapDistances();

            // convert string enum to an int
            // 0=displacement , 1=velocity , 2=acceleration
            uint motionValueType = (mapType == enMapType.Motion ? this.AmplUnitsToUint(prefs.MotMapAmplUnits) : this.AmplUnitsToUint(prefs.PhsMapAmplUnits));

            // 0=positive , 1=negative) , 2=magnitude
            uint signType = (mapType == enMapType.Motion ? this.DirectionToUint(prefs.MotMapDirection) : this.DirectionToUint(prefs.PhsMapDirection));

            bool fillBelow = false;
            // The Threshold palette always draws with fill-below off, whatever the preference
            // says.
            if (prefs.PaletteName != "Threshold")
            {
                fillBelow = prefs.FillBelow;
            }

            bool fillAbove = prefs.FillAbove;

            // 0=none, 1=auto, 2=manual
            int peakFindingMode = 1;

            int modeNumber = 0;
            float modeHeightThreshold = 0f;
            // Peak finding is fixed at 1 just above, so this branch always runs and sets the mode
            // count and height threshold.
            if (peakFindingMode != 0)
            {
                modeNumber = 13;
                modeHeightThreshold = 5.0f;
            }

            // Finds the strongest spectrum bin inside the mask; when it is 0, or maps to a
            // frequency of 0 or less, no map is formed and null is returned.
            int maxMaxBin = _tmm.MaxMaxSpectrumBin(motionValueType, signType, motionMapIncl);
            if (maxMaxBin > 0 && _tmm.BinToFreq(maxMaxBin) > 0)
            {
                int colorBin;
                float lowerMapLimitPct, upperMapLimitPct, alpha;

                if (mapType == enMapType.Motion)
                {
                    // A chosen frequency is used only in Frequency mode and only when it is not
                    // negative; otherwise bin 0 is passed.
                    if (prefs.MapMode == enMotMapMode.Frequency && prefs.Frequency >= 0)
                    {
                        colorBin = _tmm.FreqToBin(prefs.Frequency);
                    }
                    else
                    {
                        colorBin = 0;
                    }
                    // Preference percentages become fractions and transparency becomes opacity:
                    // LowLimit 20, HighLimit 90 and Transparency 25 give 0.2, 0.9 and alpha 0.75.
                    lowerMapLimitPct = prefs.LowLimit / 100.0f;
                    upperMapLimitPct = prefs.HighLimit / 100.0f;
                    alpha = 1.0f - (prefs.Transparency / 100.0f);

                    Image<Bgra, Byte> img = null;
                    if (prefs.MapMode == enMotMapMode.Frequency)
                    {
                        img = _tmm.MotionSlice((uint)colorBin, motionValueType, signType,
                            (uint)modeNumber, modeHeightThreshold, lowerMapLimitPct, upperMapLimitPct, alpha, fillBelow, motionMapIncl, fillAbove);
                    }
                    else
                    {
                        // Other map modes draw a composite chosen by the preferences' spec type;
                        // ToCompositeMapType throws for a type it does not map.
                        img = _tmm.CompositeSlice(ToCompositeMapType(prefs.MotMapSpecType), motionValueType, signType,
                            (uint)modeNumber, modeHeightThreshold, lowerMapLimitPct, upperMapLimitPct, alpha, fillBelow, motionMapIncl, fillAbove);
                    }

                    if (img != null)
                    {
                        return img.AsBitmap();
                    }
                }
                else if (mapType == enMapType.Phase)
                {
                    // Without a positive phase frequency, the phase map is drawn at the strongest
                    // bin found above.
                    if (prefs.PhsFrequency > 0)
                    {
                        colorBin = _tmm.FreqToBin(prefs.PhsFrequency);
                    }
                    else
                    {
                        colorBin = maxMaxBin;
                    }
                    // Only the lower limit comes from preferences, and the upper limit is fixed at
                    // 100 percent; for example, a threshold of 30 gives 0.3.
                    lowerMapLimitPct = prefs.PhsAmplTHold / 100.0f;
                    upperMapLimitPct = 1.0f;
                    alpha = 1.0f - (prefs.PhsTransparency / 100.0f);
                    // The phase color map is set again from the angle mask before every phase
                    // slice.
                    _tmm.SetDefaultPhaseColorMap(phsAngMask);
                    Image<Bgra, Byte> img = _tmm.PhaseSlice((uint)colorBin, motionValueType, signType,
                        (uint)modeNumber, modeHeightThreshold, lowerMapLimitPct, upperMapLimitPct, alpha, fillBelow, motionMapIncl, fillAbove);

                    if (img != null)
                    {
                        return img.AsBitmap();
                    }
                }

            }
            return null;
        }

        public float[] GetActiveSpectrum(enMotMapSpecType specType, enMotMapAmplitudeUnits mapAmplUnits, enMotMapDirectionality mapDirection, string activeArea = null)
        {
            // Needs a tensor; a null area name falls back to the full-frame mask, and the result
            // holds one value per frequency bin.
            Mat motionMapIncl = FormInclusionMask(activeArea);

            this.UpdateMapDistances();

            // convert string enum to an int
            // 0=displacement , 1=velocity , 2=acceleration
            uint motionValueType = AmplUnitsToUint(mapAmplUnits);

            // 0=positive , 1=negative) , 2=magnitude
            uint signType = DirectionToUint(mapDirection);

            // allocate a spectrum to get the contents
            float[] spectrum = new float[_tmm.FreqBins()];

            if (specType == enMotMapSpecType.Average)
            {
                if (_tmm.AvgSpectrum(motionValueType, signType, spectrum, motionMapIncl))
                {
                    return spectrum;
                }
            }
            else if (specType == enMotMapSpecType.Maximum)
            {
                if (_tmm.MaxSpectrum(motionValueType, signType, spectrum, motionMapIncl))
                {
                    return spectrum;
                }
            }
            else if (specType == enMotMapSpecType.StandardDev)
            {
                if (_tmm.StdDevSpectrum(motionValueType, signType, spectrum, motionMapIncl))
                {
                    return spectrum;
                }
            }

            // Reached when the spec type is not Average, Maximum or StandardDev, or when the
            // tensor call returns false.
            return null;
        }

        public int Width
        {
            get
            {
                // Reads the tensor without a null check, so a basis must exist; FrequencyBins and
                // DeltaFreq instead return 0 when there is none.
                return _tmm.Width;
            }
        }
        public int Height
        {
            get
            {
                return _tmm.Height;
            }
        }
        public int FrequencyBins
        {
            get
            {
                if (_tmm == null)
                {
                    return 0;
                }
                return _tmm.FreqBins();
            }
        }
        public float DeltaFreq
        {
            get
            {
                if (_tmm == null)
                {
                    return 0f;
                }
                return _tmm.DeltaFreq();
            }
        }
        public float IndexToFrequency(int freqIndex)
        {
            // Conversions between bin index and frequency are done by the tensor, which must
            // exist.
            return _tmm.BinToFreq(freqIndex);
        }
        public int FrequencyToIndex(float frequency)
        {
            return _tmm.FreqToBin(frequency);
        }

        public float PixelMeasurement(uint binIdx, enMotMapAmplitudeUnits amplUnits, enMotMapDirectionality direction, float pixelFrac, Mat inclusionMat = null)
        {
            // Without a mask, the whole frame counts.
            if (inclusionMat == null)
            {
                inclusionMat = Mat.Ones(this.Height, this.Width, DepthType.Cv8U, 1);
            }
            uint amplUnitInt = this.AmplUnitsToUint(amplUnits);
            uint directionInt = DirectionToUint(direction);
            return _tmm.PixelMeasurement(binIdx, amplUnitInt, directionInt, pixelFrac, inclusionMat);
        }

        public uint AmplUnitsToUint(enMotMapAmplitudeUnits unit)
        {
            // Only Displacement (0) and Acceleration (1) are accepted; any other unit throws.
            switch (unit)
            {
                case enMotMapAmplitudeUnits.Displacement:
                    return 0;
                case enMotMapAmplitudeUnits.Acceleration:
                    {
                        return 1;
                    }
                default:
                    throw new Exception("MapManager.AmplUnitsToUint - invalid unit");
            }
        }

        public uint DirectionToUint(enMotMapDirectionality dir)
        {
            // Out maps to 0, In to 1 and Magnitude to 2; any other value throws.
            switch (dir)
            {
                case enMotMapDirectionality.Out:
                    return 0;
                case enMotMapDirectionality.In:
                {
                    return 1;
                }
                case enMotMapDirectionality.Magnitude:
                {
                    return 2;
                }
                default:
                    throw new Exception("MapManager.DirectionToUint - invalid dir");
            }
        }

        public TensorMotionMapManaged.CompositeMapType ToCompositeMapType(QUAVIREX.Common.enMotMapSpecType type)
        {
            // Accepts only StandardDev, Average and Maximum; anything else throws.
            if (type == QUAVIREX.Common.enMotMapSpecType.StandardDev)
            {
                return TensorMotionMapManaged.CompositeMapType.StandardDev;
            }
            else if (type == QUAVIREX.Common.enMotMapSpecType.Average)
            {
                return TensorMotionMapManaged.CompositeMapType.Average;
            }
            if (type == QUAVIREX.Common.enMotMapSpecType.Maximum)
            {
                return TensorMotionMapManaged.CompositeMapType.Maximum;
            }
            throw new Exception("MapManager.ToCompositeMapType - unrecognized type");
        }
        public float CompositeMeasurement(enMotMapSpecType type, enMotMapAmplitudeUnits amplUnit, enMotMapDirectionality direction, float pixelFrac, Mat inclusionMat = null)
        {
            if (inclusionMat == null)
            {
                inclusionMat = Mat.Ones(this.Height, this.Width, DepthType.Cv8U, 1);
            }

            // The conversions below throw for an unsupported type, unit or direction before the
            // tensor is asked for anything.
            TensorMotionMapManaged.CompositeMapType compType = this.ToCompositeMapType(type);
            uint amplUnitInt = this.AmplUnitsToUint(amplUnit);
            uint directionInt = DirectionToUint(direction);
            return _tmm.CompositeMeasurement(compType, amplUnitInt, directionInt, pixelFrac, inclusionMat);
        }

        public enUnitSystem UnitSystem
        {
            get
            {
                return _unitSystem;
            }
        }

        public enUnitMode[] UnitModes
        {
            get
            {
                return _unitModes;
            }
        }

        public void UpdateMotMapPalette(MotionMapPalette plt)
        {
            // Builds a 256-entry single-column color table that becomes the tensor's motion color
            // map; a tensor must exist.
            Image<Bgr, byte> palBarBgrUnscaled = new Image<Bgr, byte>(1, 256);
            Image<Rgb, byte> palBarRgbUnscaled = new Image<Rgb, byte>(1, 256);
            for (int i = 0; i < 256; i++)
            {
                // Row i maps to i*100/255 percent: row 0 is 0, row 128 is about 50.2 and row 255
                // is 100.
                float colorPct = ((float)i) * 100 / ((float)255);
                palBarBgrUnscaled[i, 0] = new Bgr(plt.PctToColor(colorPct, false));
                palBarRgbUnscaled[i, 0] = new Rgb(plt.PctToColor(colorPct, false));
            }

            Mat palBarBgrMat = palBarBgrUnscaled.Mat;

            _tmm.SetMotionColorMap(palBarBgrMat);
        }

        #region Region Support

        public bool RegionDefined
        {
            get
            {
                // Once cached, this stays true without checking the file again until Reset,
                // CalculateBasis or UpdateRegionMask clears the mask.
                if (_regionMask != null)
                {
                    return true;
                }
                if (this.RegionFileExists)
                {
                    _regionMask = this.LoadRegion();
                }
                return _regionMask != null;
            }
        }

        public void UpdateRegionMask(byte[] regMask)
        {
            // A mask is kept only when it has exactly Width*Height bytes, for example 307200 for a
            // 640 by 480 frame; anything else, null included, is treated as removing the region.
            if (regMask != null && regMask.Length == (_tmm.Width * _tmm.Height))
            {
                _regionMask = regMask;
            }
            else
            {
                _regionMask = null;
            }
            
            // A kept mask is written to the region file; a removed mask deletes that file, so
            // RegionDefined does not reload it.
            if (_regionMask != null)
            {
                this.SaveRegion(regMask);
            }
            else
            {
                // delete the region file
                if (this.RegionFileExists)
                {
                    this.DeleteRegionFile();
                }

            }
        }

        public string RegionFilename
        {
            get
            {
                // Derived once from the recording and then cached; stays null while no recording
                // is set.
                if (_regionFilename == null)
                {
                    if (_imageFileAccess != null)
                    {
                        string regionDirectory = _imageFileAccess.GetDivFilesDirectory();
                        string regionFile = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), MapManager.BASIS_REGION_EXTENSION));
                        _regionFilename = Path.Combine(regionDirectory, regionFile);
                    }
                }
                return _regionFilename;
            }
        }
        public bool SaveRegion(byte[] mask)
        {
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }
            // Returns true only when the write reports NO_ERROR.
            return _afa.WriteByteArray(this.RegionFilename, mask) == (int)ERRORS.NO_ERROR;
        }
        public byte[] LoadRegion()
        {
            if (_afa == null)
            {
                _afa = new ArrayFileAccess(_logger);
            }

            // The read buffer is sized from the tensor frame, so a tensor must exist.
            byte[] ba = new byte[this.Width * this.Height];
            // A failed read returns null, so the region counts as undefined.
            if (_afa.ReadByteArray(this.RegionFilename, ba) == (int)ERRORS.NO_ERROR)
            {
                return ba;
            }
            return null;
        }

        public bool RegionFileExists
        {
            get
            {
                return this.RegionFilename != null && File.Exists(this.RegionFilename);
            }
        }

        public void DeleteRegionFile()
        {
            // A null filename makes File.Exists return false, so nothing is deleted.
            if (File.Exists(this.RegionFilename))
            {
                File.Delete(this.RegionFilename);
            }
        }

        #endregion
    }
}
