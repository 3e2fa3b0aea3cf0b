using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using LorraRex;
using QUAVIREX.Common;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// An open modal project: its project file (.mdl, which holds the ModalTemplate), the folder of
    /// its sample recordings beside it (named after the project), the unit preferences it shows
    /// its data in, and the calculations over its data (ModalProjectStruct.Data.cs).
    /// </summary>
    public partial class ModalProjectStruct
    {
        public delegate void ProjectSavedDelegate(object sender);
        public delegate void AcquisitionCompleteChangedDelegate(object sender, bool acquisitionComplete);

        /// <summary>
        /// Raised after each save, so that the main window can show the project's name.
        /// </summary>
        public event ProjectSavedDelegate ProjectSaved;
        public event AcquisitionCompleteChangedDelegate AcquisitionCompleteChanged;

        /// <summary>
        /// Version of the calculations; a project calculated with an older one is recalculated
        /// when it is opened.
        /// </summary>
        public const int CurrentCalculationVersion = 1;

        public const int MAX_MLOC_NAME_LEN = 12;

        private QUAVIREX_log _logger;
        private AppSettingsModal _settings;

        /// <summary>
        /// A project without a file, on a default template (the DAQ devices try their clocks on
        /// one).
        /// </summary>
        public ModalProjectStruct()
        {
            ModalTemplate = new ModalTemplate();
            _settings = new AppSettingsModal();
            SetUnitPreferences(_settings);
        }

        /// <summary>
        /// A new project (or a clone) that will be saved as fileName from the given template.
        /// Nothing is written until Save.
        /// </summary>
        public ModalProjectStruct(string fileName, ModalTemplate template, AppSettingsModal settings, QUAVIREX_log logger)
        {
            FileName = fileName;
            ModalTemplate = template;
            ModalTemplate.Name = Path.GetFileNameWithoutExtension(fileName);
            _settings = settings ?? new AppSettingsModal();
            _logger = logger;
            SetUnitPreferences(_settings);
        }

        /// <summary>
        /// Opens the project file fileName. Throws when the file can't be read or holds no modal
        /// project (SerializationException, InvalidDataException). With calculateDerivedData the
        /// derived measurements of an acquired project are calculated at once.
        /// </summary>
        public ModalProjectStruct(string fileName, AppSettingsModal settings, QUAVIREX_log logger, bool calculateDerivedData)
        {
            FileName = fileName;
            _settings = settings ?? new AppSettingsModal();
            _logger = logger;
            ModalTemplate = ReadTemplate(fileName);
            SetUnitPreferences(_settings);

            if (calculateDerivedData && AcquisitionComplete && HasStoredData)
                CalculateAllDerivedMeasData();
        }

        #region Project file

        public string FileName { get; private set; }

        /// <summary>
        /// The folder of the project's recordings: beside the project file, named after it.
        /// </summary>
        public string RecordingDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(FileName))
                    return null;
                return Path.Combine(Path.GetDirectoryName(FileName), Path.GetFileNameWithoutExtension(FileName));
            }
        }

        public ModalTemplate ModalTemplate { get; private set; }

        /// <summary>
        /// Writes the template to the project file and makes sure the recording folder exists.
        /// When the file can't be written the user is told in a message over owner; with no owner
        /// the error goes to the caller.
        /// </summary>
        public void Save(IWin32Window owner)
        {
            try
            {
                Directory.CreateDirectory(RecordingDirectory);
                using (FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write))
                {
                    new BinaryFormatter().Serialize(fs, ModalTemplate);
                }
            }
            catch (Exception e) when (owner != null && (e is IOException || e is UnauthorizedAccessException || e is SerializationException))
            {
                MessageBox.Show(owner, "The project could not be saved to " + FileName + ":\n" + e.Message, "Project Save Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            ProjectSaved?.Invoke(this);
        }

        /// <summary>
        /// The template stored in a project file, to start a copy of that project from.
        /// </summary>
        public static ModalTemplate CopyModalTemplate(string fileName)
        {
            return ReadTemplate(fileName);
        }

        private static ModalTemplate ReadTemplate(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                ModalTemplate template = new BinaryFormatter().Deserialize(fs) as ModalTemplate;
                if (template == null)
                    throw new InvalidDataException(fileName + " holds no modal project");
                return template;
            }
        }

        /// <summary>
        /// False when the project file was written by a later template version than this program's,
        /// so that parts of it may not have been read.
        /// </summary>
        public bool CheckTemplateVersion(out string localVersion, out string templateVersion)
        {
            localVersion = ModalTemplate.TemplateVersion;
            templateVersion = ModalTemplate.Version;

            Version local, stored;
            if (!Version.TryParse(localVersion, out local) || !Version.TryParse(templateVersion ?? string.Empty, out stored))
                return false;
            return stored <= local;
        }

        #endregion

        #region Settings of the template

        public InputMode InputMode
        {
            get { return ModalTemplate.InputMode; }
            set { ModalTemplate.InputMode = value; }
        }

        public CameraType CameraType
        {
            get { return ModalTemplate.AcquisitionProperties.CameraType; }
            set { ModalTemplate.AcquisitionProperties.CameraType = value; }
        }

        public DaqHW DaqHwType
        {
            get { return ModalTemplate.DaqHwType; }
            set { ModalTemplate.DaqHwType = value; }
        }

        public DaqDevice DaqDevice
        {
            get { return ModalTemplate.DaqDevice; }
        }

        public DataAcquisition DataAcquisition
        {
            get { return ModalTemplate.DataAcquisitionConfiguration; }
        }

        public ShakerProperties ShakerProperties
        {
            get { return ModalTemplate.ShakerProperties; }
        }

        public StabilityProperties StabilityProperties
        {
            get { return ModalTemplate.StabilityProperties; }
        }

        public PlotProperties PlotProperties
        {
            get { return ModalTemplate.PlotProperties; }
        }

        public bool IsStereo
        {
            get { return ModalTemplate.AcquisitionType == AcquisitionType.Stereo; }
        }

        public bool WideImageFormat
        {
            get { return ModalTemplate.AcquisitionProperties.WideImageFormat; }
        }

        /// <summary>
        /// The frame rate asked for: twice the chosen Fmax.
        /// </summary>
        public double RequestedFramerate
        {
            get { return 2.0 * ModalTemplate.AcquisitionProperties.Fmax_Value; }
            set { ModalTemplate.AcquisitionProperties.Fmax_Value = value / 2.0; }
        }

        public double RequestedFmax
        {
            get { return ModalTemplate.AcquisitionProperties.Fmax_Value; }
        }

        /// <summary>
        /// The frame rate the DAQ's clocks reached; the requested one until a device has set it.
        /// </summary>
        public double ActualFramerate
        {
            get { return ModalTemplate.ActualFramerate > 0 ? ModalTemplate.ActualFramerate : RequestedFramerate; }
            set { ModalTemplate.ActualFramerate = value; }
        }

        public double ActualFmax
        {
            get { return ActualFramerate / 2.0; }
        }

        /// <summary>
        /// ADC samples per camera frame.
        /// </summary>
        public double UpsampleFactor
        {
            get { return ModalTemplate.UpsampleFactor; }
            set { ModalTemplate.UpsampleFactor = value; }
        }

        /// <summary>
        /// Seconds recorded before the trigger.
        /// </summary>
        public double PretriggerDuration
        {
            get { return DataAcquisition.SampleDuration * DataAcquisition.PreTriggerPercent / 100.0; }
        }

        public double TotalSampleDuration
        {
            get { return DataAcquisition.SampleDuration + PretriggerDuration; }
        }

        /// <summary>
        /// DAQ samples recorded after the trigger.
        /// </summary>
        public int PostTriggerSampleCount
        {
            get { return (int)(DataAcquisition.SampleDuration * DataAcquisition.AnalysisSampleRate); }
        }

        public bool AcquisitionComplete
        {
            get { return ModalTemplate.AcquisitionComplete; }
            set
            {
                if (ModalTemplate.AcquisitionComplete != value)
                {
                    ModalTemplate.AcquisitionComplete = value;
                    AcquisitionCompleteChanged?.Invoke(this, value);
                }
            }
        }

        /// <summary>
        /// True once a sample has been acquired into the project.
        /// </summary>
        public bool HasStoredData
        {
            get { return ModalTemplate.ModalDataContainer != null && ModalTemplate.ModalDataContainer.Count > 0; }
        }

        /// <summary>
        /// Set while the Acquire pane shows a recording before it is kept.
        /// </summary>
        public bool IsPreRecordingDownload { get; set; }

        public bool PolarCalcs
        {
            get { return ModalTemplate.PolarCalcs; }
            set { ModalTemplate.PolarCalcs = value; }
        }

        public bool FilterFRF
        {
            get { return ModalTemplate.FilterFRF; }
            set { ModalTemplate.FilterFRF = value; }
        }

        public bool JointFit
        {
            get { return ModalTemplate.JointFit; }
            set { ModalTemplate.JointFit = value; }
        }

        public bool ApplyWindowToWfrmPlots
        {
            get { return ModalTemplate.ApplyWindowToWfrmPlots; }
            set { ModalTemplate.ApplyWindowToWfrmPlots = value; }
        }

        #endregion

        #region Unit preferences

        public enUnitSystem UnitSystem { get; private set; }

        /// <summary>
        /// How displacement, velocity and acceleration amplitudes are shown.
        /// </summary>
        public enUnitMode[] UnitModes { get; private set; }
        public bool ShowFreqPlotsInDb { get; private set; }
        public bool UnwrapPhasePlots { get; private set; }

        public void SetUnitPreferences(AppSettingsModal settings)
        {
            _settings = settings;
            UnitSystem = settings.UnitSystem;
            UnitModes = new enUnitMode[] { settings.UnitModeDisplacement, settings.UnitModeVelocity, settings.UnitModeAcceleration };
            ShowFreqPlotsInDb = settings.ShowFreqPlotsInDb;
            UnwrapPhasePlots = settings.UnwrapPhasePlots;
        }

        #endregion

        #region Measurement locations and measurements

        public List<MeasurementLocationStruct> MeasurementLocations
        {
            get { return ModalTemplate.MeasurementLocations; }
        }

        private int FindLocationIndex(ItemType itemType)
        {
            for (int i = 0; i < MeasurementLocations.Count; i++)
            {
                if (MeasurementLocations[i].ItemType == itemType)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Index of the force input's location, -1 for none.
        /// </summary>
        public int StimulusMeasLocIndex
        {
            get { return FindLocationIndex(ItemType.Input); }
        }

        /// <summary>
        /// Index of the reference accelerometer's location, -1 for none.
        /// </summary>
        public int ReferenceMeasLocIndex
        {
            get { return FindLocationIndex(ItemType.MOTION_REFERENCE); }
        }

        public MeasurementLocationStruct FindMeasurementLocation(string id)
        {
            return MeasurementLocations.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Every measurement of every location, in location order.
        /// </summary>
        public List<MeasurementStruct> GetMeasurements()
        {
            List<MeasurementStruct> measurements = new List<MeasurementStruct>();
            foreach (MeasurementLocationStruct loc in MeasurementLocations)
                measurements.AddRange(loc.Measurements);
            return measurements;
        }

        private MeasurementStruct FindMeasurement(string id)
        {
            return GetMeasurements().FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Removes a location with its derived measurements.
        /// </summary>
        public void RemoveMeasurementLocation(int index)
        {
            MeasurementLocations.RemoveAt(index);
            ValidateDerivedMeasData();
        }

        /// <summary>
        /// Brings the derived measurements in line with the changed locations (dropping those whose
        /// measurements went, adding the new ones when they are generated automatically) and
        /// calculates their data again.
        /// </summary>
        public void MeasurementLocationChanged()
        {
            ValidateDerivedMeasData();
            if (_settings != null && _settings.AutoGenerateDerivedMeasurements)
                GenerateDerivedMeasurements();
            CalculateAllDerivedMeasData();
        }

        /// <summary>
        /// The windows changed: the derived measurements' data is calculated with the new ones.
        /// </summary>
        public void WindowingChanged()
        {
            CalculateAllDerivedMeasData();
            MeasLocChangeManager.Instance.NotifyWindowingChanged();
        }

        /// <summary>
        /// Full paths of the samples' recordings, in acquisition order.
        /// </summary>
        public List<string> GetAssociatedRecordings()
        {
            List<string> recordings = new List<string>();
            if (ModalTemplate.ModalDataContainer == null)
                return recordings;
            foreach (ModalRecord record in ModalTemplate.ModalDataContainer)
            {
                if (!string.IsNullOrEmpty(record.RecordingFileName))
                    recordings.Add(Path.Combine(RecordingDirectory, record.RecordingFileName));
            }
            return recordings;
        }

        #endregion

        #region Derived measurements

        /// <summary>
        /// A copy of the derived measurements list.
        /// </summary>
        public List<DerivedMeasurement> GetDerivedMeasurements()
        {
            return new List<DerivedMeasurement>(ModalTemplate.DerivedMeasurements);
        }

        public void AddDerivedMeasurement(DerivedMeasurement derivedMeasurement)
        {
            ModalTemplate.DerivedMeasurements.Add(derivedMeasurement);
            if (HasStoredData)
                CalculateDerivedMeasData(derivedMeasurement);
        }

        public void RemoveAllDerivedMeasurements()
        {
            ModalTemplate.DerivedMeasurements = new List<DerivedMeasurement>();
            ModalTemplate.ModeShapes.RemoveAll(x => x.Source != ModeShapeSource.UserDefined);
            ModalTemplate.AlignedModeShapes.Clear();
        }

        /// <summary>
        /// Drops the derived measurements whose numerator or denominator no longer exists, and an
        /// operational denominator that went with its location.
        /// </summary>
        public void ValidateDerivedMeasData()
        {
            ModalTemplate.DerivedMeasurements.RemoveAll(dm =>
                dm.Numerator == null || dm.Denominator == null ||
                FindMeasurement(dm.Numerator.Id) == null || FindMeasurement(dm.Denominator.Id) == null);

            if (ModalTemplate.OperationalDenominator != null && FindMeasurement(ModalTemplate.OperationalDenominator.Id) == null)
                ModalTemplate.OperationalDenominator = null;
        }

        /// <summary>
        /// The measurement that responses are divided by: the force input, or for operational
        /// projects the chosen denominator.
        /// </summary>
        private MeasurementStruct DefaultDenominator()
        {
            if (InputMode == InputMode.Operational)
                return ModalTemplate.OperationalDenominator;
            int input = StimulusMeasLocIndex;
            return input >= 0 ? MeasurementLocations[input].Measurements.FirstOrDefault() : null;
        }

        /// <summary>
        /// Adds a derived measurement for each measurement (other than the denominator) that has
        /// none over the default denominator.
        /// </summary>
        private void GenerateDerivedMeasurements()
        {
            MeasurementStruct denominator = DefaultDenominator();
            if (denominator == null)
                return;
            foreach (MeasurementStruct numerator in GetMeasurements())
            {
                if (numerator.Id == denominator.Id || FindLocationItemType(numerator) == ItemType.Input)
                    continue;
                if (ModalTemplate.DerivedMeasurements.Any(dm => dm.Numerator.Id == numerator.Id && dm.Denominator.Id == denominator.Id))
                    continue;
                ModalTemplate.DerivedMeasurements.Add(new DerivedMeasurement(Guid.NewGuid().ToString(),
                    numerator.Name + "/" + denominator.Name, numerator, denominator));
            }
        }

        private ItemType FindLocationItemType(MeasurementStruct measurement)
        {
            MeasurementLocationStruct loc = FindMeasurementLocation(measurement.ParentId);
            return loc == null ? ItemType.COMPLEMENTARY : loc.ItemType;
        }

        #endregion

        #region Mode shapes

        public List<ModeShape> ModeShapes
        {
            get { return ModalTemplate.ModeShapes; }
        }

        public List<ModeShape> AlignedModeShapes
        {
            get { return ModalTemplate.AlignedModeShapes; }
        }

        /// <summary>
        /// The mode shapes in use (of the aligned data when aligned is set and there is some).
        /// </summary>
        public List<ModeShape> GetActiveModeShapes(bool aligned)
        {
            List<ModeShape> source = aligned && ModalTemplate.HaveAlignedData ? AlignedModeShapes : ModeShapes;
            return source.Where(x => x.Active).ToList();
        }

        /// <summary>
        /// Removes a mode shape, deleting the recording filtered at it.
        /// </summary>
        public void RemoveModeShape(ModeShape modeShape)
        {
            ModeShapes.Remove(modeShape);
            AlignedModeShapes.Remove(modeShape);
            if (!string.IsNullOrEmpty(modeShape.FilteredRecording))
            {
                string path = GetFilteredRecording(modeShape);
                if (File.Exists(path))
                {
                    File.Delete(path);
                    ModalAnalysis.CommEvents.Instance.NotifyFilteredRecordingRemoved();
                }
            }
        }

        /// <summary>
        /// Full path of the recording filtered at a mode shape.
        /// </summary>
        public string GetFilteredRecording(ModeShape modeShape)
        {
            if (string.IsNullOrEmpty(modeShape.FilteredRecording))
                return null;
            return Path.Combine(RecordingDirectory, modeShape.FilteredRecording);
        }

        #endregion

        #region Shaker excitation

        /// <summary>
        /// Writes the shaker signal that ShakerProperties.ExcitationResource names (a .wav that ships
        /// in this assembly) to the user's temporary folder and returns its path, which also becomes
        /// the project's ExcitationFile, the file the sound card plays. Null when no signal is
        /// named.
        /// </summary>
        public string ExtractShakerExcitationResource()
        {
            string name = ExcitationResourceName(ShakerProperties.ExcitationResource);
            if (name == null)
                return null;

            Assembly assembly = typeof(ModalProjectStruct).Assembly;
            string resource = assembly.GetManifestResourceNames().First(x => x.EndsWith("." + name, StringComparison.Ordinal));
            string folder = Path.Combine(Path.GetTempPath(), "QUAVIREX", "Modal");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            using (Stream stream = assembly.GetManifestResourceStream(resource))
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                stream.CopyTo(fs);
            }

            if (!ShakerProperties.UserDefinedFile)
                ShakerProperties.ExcitationFile = path;
            return path;
        }

        private static string ExcitationResourceName(enExcitationResource resource)
        {
            switch (resource)
            {
                case enExcitationResource.CHIRP:
                    return "chirp.wav";
                case enExcitationResource.CHIRP_LINEAR:
                    return "chirp_linear.wav";
                case enExcitationResource.CHIRP_LINEAR_10:
                    return "chirp_linear_10.wav";
                case enExcitationResource.NOISE:
                    return "noise.wav";
            }
            return null;
        }

        #endregion
    }
}
