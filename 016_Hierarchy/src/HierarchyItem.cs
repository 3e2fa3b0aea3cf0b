/*
 * Defines the shared vocabulary of the hierarchy: item kinds, image-list positions, cut/copy and
 * removal modes, recording sources, recurrence and sensor settings, and the interfaces for items,
 * recording holders, reorderable items, file links and status-view entries. Several enums give
 * extra names to existing values, so those names compare equal and can't appear as separate switch
 * cases. The image index enums are used by position, since items cast a member to int for
 * ImageIndex, so member order is the index.
 */
using QUAVIREX.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;

namespace Hierarchy
{
    public enum enImageSize { Small, Medium, Large };

    public interface IBlockDataItem
    {
        Bitmap ROIImage { get; }
        Bitmap PlotImage { get; }
        Guid RecordingID { get; }
    }

    public enum enCutCopyType
    {
        /// <summary>
        /// Move is 0 and Copy is 1; Cut, CutItem and cut all equal Move, so a switch that names
        /// Move can't also name any of them.
        /// </summary>
        Move,
        Copy,
        // names that callers use: an alias shares its member's value, the others have their own
        Cut = Move,
        CutItem = Move,
        cut = Move,
    }

    /// <summary>
    /// The first 39 members take values 0 to 38 from their position, e.g. MonitoringCamera is 8 and
    /// VirtualSensor is 16, the type VirtualSensor's constructor sets.
    /// </summary>
    public enum enItemType
    {
        Root,
        Folder,
        Asset,
        Job,
        UnassignedJobContainer,
        Recording,
        FileLink,
        MovieProject,
        MonitoringCamera,
        MonitoringDevice,
        MonitoringLight,

        DeviceRoot,
        Trigger_ROI,
        Trigger_Time,
        Trigger_External,
        ExternalSensor,
        VirtualSensor,
        TimerSensor,

        Trigger,
        Sensor,             // Used by triggers/complex triggers in place of external/virtual sensors
        Trigger_Complex,
        MeasurementLocation,
        Waveform,
        Spectrum,
        Parameter,
        ParameterValue,
        SpotSensor,
        Trigger_Spot,
        Mission,
        TransientPath,
        EdgeSensor,
        Trigger_Edge,
        Modal_Project,
        ModalContainer,
        Modal_Sample,
        ProductionCountSensor,
        Trigger_ProductionCount,
        Trigger_VariableDuration,
        UnassignedModalContainer,
        // names that callers use: an alias shares its member's value, the others have their own
        ASSET = Asset,
        /// <summary>
        /// COMPANY, Company, Hierarchy, eCompany and itCompany all resolve to Root, 0; an alias may
        /// name a member declared further down, as COMPANY and UNKNOWN do.
        /// </summary>
        COMPANY = Company,
        /// <summary>
        /// The explicit values 39 to 79 start right after UnassignedModalContainer's positional 38;
        /// adding an unvalued member above UnassignedModalContainer would move it to 39 and make it
        /// equal CUSTOMERCONTACT.
        /// </summary>
        CUSTOMERCONTACT = 39,
        Company = Root,
        Container = 41,
        DEFAULT = 42,
        DeflectionShape = 43,
        Extra1 = 44,
        Extra2 = 45,
        FOLDER = Folder,
        File = 46,
        Filter = 47,
        INSTRUMOT = 48,
        Image = 49,
        MLOCATION_FILE = 50,
        MeasLocation = MeasurementLocation,
        Modal = 51,
        ModalIdentification = 52,
        ModalProject = Modal_Project,
        MtnMagConsolidation = 53,
        OtherCamera = 54,
        PhaseMagConsolidation = 55,
        RecordingCMR = 56,
        Separator = 57,
        Site = 58,
        SpectrumPersisted = 59,
        TeammateAsset = 60,
        ThreeDView = 61,
        UNKNOWN = Unknown,
        USER = 62,
        Unknown = 63,
        Workspace = 64,
        Analog = 65,
        Artifact = 66,
        AutoAssetFile = 67,
        Bearing = 68,
        BearingMeasurements = 69,
        BearingModel = 70,
        BearingSpecification = 71,
        Hierarchy = Root,
        JobFile = 72,
        Jobs = UnassignedJobContainer,
        MachineLocation = 73,
        MachineModel = 74,
        MachineModels = 75,
        ModalJobFile = Modal_Project,
        ModalJobFolder = UnassignedModalContainer,
        ModalJobModels = ModalContainer,
        MonitoringCameras = DeviceRoot,
        OdsFile = 76,
        Project = Asset,
        Projects = Folder,
        ScatterbackgroundFile = 77,
        Sensors = Sensor,
        Stream = 78,
        Video = 79,
        eCompany = Company,
        itAsset = Asset,
        itCompany = Company,
        itFolder = Folder,
        itMeasurementLocation = MeasurementLocation,
    }

    public enum enTriggerModifier
    {
        None,
        Adaptive,
        OneTimeUse
    }

    /// <summary>
    /// OK is 0, NeedsUpdate 1 and NewerVersion 2; Update and MustUpdateSoftware share the last two
    /// values.
    /// </summary>
    public enum enDatabaseState
    {
        OK,
        NeedsUpdate,
        NewerVersion,
        // names that callers use: an alias shares its member's value, the others have their own
        MustUpdateSoftware = NewerVersion,
        Update = NeedsUpdate,
    }

    /// <summary>
    /// No value is explicit, so each member is its position, Company 0 through ModalProject 27, and
    /// inserting one shifts every later index.
    /// </summary>
    public enum enLargeHierarchyImageIndexes
    {
        Company,
        Folder,
        Asset,
        Job,
        UnassignedJobs,
        Recording,
        Video,
        Image,
        Pdf,
        OtherFile,
        Warning,
        MovieProject,
        Trigger_Timer,
        Trigger_ROI,
        Trigger_ExternalSensor,
        Trigger_Manual,
        SearchResults,
        Trigger_Complex,
        Waveform,
        Spectrum,
        Parameter_Multiple,
        Parameter_Single,
        Trigger_Spot,
        Trigger_EdgeCyclical,
        Trigger_ProductionCount,
        Trigger_VariableDuration,
        ModalContainer,
        ModalProject
    }

    /// <summary>
    /// Positions are the indexes items return: VirtualSensor.ImageIndex returns Virtual_Sensor,
    /// which is 59; the blank lines group members but do not change numbering, so any insertion
    /// shifts all later icons.
    /// </summary>
    public enum enSmallHierarchyImageIndexes
    {
        Company,
        Folder,
        Asset,
        Job,
        UnassignedJobFolder,
        Recording_Amplified,
        Video,
        Image,
        Pdf,
        File,
        Recording_Unavailable,
        Recording_SingleFrame,
        Video_Unavailable,
        Image_Unavailable,
        Pdf_Unavailable,
        File_Unavailable,
        ThisPC,
        Drive,
        UserDocs,
        QUAVIREX_Recordings,
        MovieProject,
        Measurement_Location,
        Waveform,
        Spectrum,
        TrendParameter,
        SingleParameterValue,
        QUAVIREX_Videos,
        QUAVIREX_OtherFiles,

        Camera_Connected,
        Camera_Disconnected,
        Device_Connected,
        Device_Disconnected,
        DeviceNetwork,

        Trigger_ROI,
        Trigger_Timer,
        Trigger_External,
  
        Sensor_Connected,
        Sensor_Disconnected,

        Trigger_Manual,

        Trigger_ROI_Disabled,
        Trigger_Timer_Disabled,
        Trigger_External_Disabled,
        Camera_Monitoring,
        Device_Monitoring,
        Sensor_Monitoring,

        Extraction_Pending,
        Extraction_Available,
        Extraction_Transferring,
        Extraction_Complete,

        Tach_Connected,
        Tach_Disconnected,
        Tach_Monitoring,
        Trigger_Speed,
        Trigger_Speed_Disabled,
        MX_Connected,
        MX_Disconnected,
        MX_Monitoring,

        Sensor_Collection,
        Trigger_Collection,

        Virtual_Sensor,
        Measurement_Collection,

        Trigger_Complex,
        Trigger_Complex_Disabled,

        Light,
        FolderVirtualSensors,
        Orbit,
        TransientPath,
        TransientDetail,
        Trigger_Spot,
        Recording_Reference,

        Edge_Connected,
        Edge_Disconnected,
        Edge_Monitoring,

        EdgePT_Connected,
        EdgePT_Disconnected,
        EdgePT_Monitoring,

        EdgePTTrigger,
        EdgePTTrigger_Disabled,

        // Modal 9.0.0
        ModalContainer,
        Modal_Project,
        Modal_Sample,
        Trigger_ProductionCount,
        Trigger_ProductionCount_Disabled,
        Trigger_VariableDuration,
        Trigger_VariableDuration_Disabled,
        Modal_Project_Unavailable
    }

    /// <summary>
    /// image and video equal Image 1 and Video 0.
    /// </summary>
    public enum enFileLinkType
    {
        Video,
        Image,
        PDF,
        Other,
        // names that callers use: an alias shares its member's value, the others have their own
        image = Image,
        video = Video,
    }

    public enum enRecordingSource
    {
        Unknown,
        IrisM,
        IrisMX,
        IrisCM,
        IrisPX,
        IrisMA
    }

    public enum enRecurrenceType
    {
        Hourly,
        Daily,
        Weekly,
        Monthly,
        None
    }

    /// <summary>
    /// Each value is the rate in hertz, so casting Hz44100 to int gives 44100.
    /// </summary>
    public enum enSensorSampleRate
    {
        Hz8000 = 8000,
        Hz11025 = 11025,
        Hz16000 = 16000,
        Hz22050 = 22050,
        Hz32000 = 32000,
        Hz44100 = 44100,
        Hz48000 = 48000
    }

    public enum enTriggerOrientation
    {
        X, 
        Y
    }

    /// <summary>
    /// This removal mode is the first argument of IItem.Delete; JustLinks and WithFiles equal
    /// LinksOnly 0 and LinksAndFiles 1.
    /// </summary>
    public enum enRemoveType
    {
        LinksOnly,
        LinksAndFiles,
        // names that callers use: an alias shares its member's value, the others have their own
        JustLinks = LinksOnly,
        WithFiles = LinksAndFiles,
    }

    /// <summary>
    /// Common contract of hierarchy nodes: identity, name, type, tree links, persistence calls and
    /// the image index that the image enums supply.
    /// </summary>
    public interface IItem
    {
        Guid Id { get; } // will be same as MyBase.Values
        string Name { get; set; } // will be MyBase.Text
        string Description { get; set; }
        enItemType Type { get; set; }
        List<IItem> Children { get; set; }
        IItem Parent { get; set; }
        int DatabaseID { get; }
        /// <summary>
        /// Takes a removal mode and a DeleteConfirmationDelegate, which receives an IItem and an
        /// in-use flag and returns a bool.
        /// </summary>
        void Delete(enRemoveType removeType, DeleteConfirmationDelegate dcd);
        void Update();
        void Refresh();
        int ImageIndex { get; }
        IItem Paste(IItem destination, enCutCopyType type);
        List<IItem> GetChildren();
        void VerifyChildOrder();
        long SizeOnDisk { get; }
        bool VisibleInHierarchy { get; set; }
    }

    public interface IRecordingParent
    {
        Recording AddRecording(string path, enRecordingSource source);
        Recording AddRecording(string path, RecordingDistanceContainer dc, string distMarkerContXMl, string ampRegionXMl, string mapRegionXMl, string mapRegionUncalXMl, string annotationsXML, string roiXML, string analysisSettingsXML, System.DateTime triggerDateTime, string triggerInfo, string triggerDataXML, enRecordingSource source, FilterInfo filterInfo, string segmentedObjectsXML);
        /// <summary>
        /// Same parameter types as the overload above, with a fileGuid added after path.
        /// </summary>
        Recording AddRecording(string path, Guid fileGuid, RecordingDistanceContainer dc, string distMarkerContXMl, string ampRegionXML, string mapRegionXML, string mapRegionUncalXMl, string annotationsXML, string roiXML, string analysisSettingsXML, System.DateTime triggerDateTime, string triggerInfo, string triggerDataXML, enRecordingSource recordingSource, FilterInfo filterInfo, string segmentedObjectsXML);
        FileLink AddFileLink(string path);
        FileLink AddFileLink(string path, Guid fileGuid);
        MovieProject AddMovieProject(string name);
        MovieProject AddMovieProject(string name, string projectContentXML);
        MovieProject AddMovieProject(string name, Guid projGuid, string projectContentXML);
        /// <summary>
        /// AddWaveform and AddSpectrum default orientation to ROIOrientation.X; AddTransientPath
        /// requires it explicitly.
        /// </summary>
        Waveform AddWaveform(Guid datasetId, System.DateTime date, float[] arData, double deltaTime, enAmplitudeUnits ampUnits, string strUnits, Bitmap plotImage, Bitmap roiImage, float rpm, string name, Guid recordingID, ROIOrientation orientation = ROIOrientation.X);
        TransientPath AddTransientPath(Guid datasetId, System.DateTime date, float[] dataX, float[] dataY, int startIdx, int endIdx, double deltaTime, enAmplitudeUnits ampUnits, string strUnits, Bitmap plotImage, Bitmap roiImage, float rpm, string name, Guid recordingID, ROIOrientation orientation, bool isLongTerm);
        Spectrum AddSpectrum(Guid datasetId, System.DateTime date, float[] arData, double deltaFreq, enAmplitudeUnits ampUnits, string strUnits, Bitmap plotImage, Bitmap roiImage, float rpm, string name, Guid recordingID, ROIOrientation orientation = ROIOrientation.X);
        ParameterCollection AddParameter(Guid id, int sensorId, Guid measurementId, enCalculationType parameterType, string name, ROIOrientation orientation, System.DateTime date, float parameterValue, enAmplitudeUnits ampUnits, string unitString, Guid recordingID);
    }

    public interface IReorderable : IItem
    {
        /// <summary>
        /// Redeclares Id with a setter, hiding IItem.Id, so through this interface an item's Id can
        /// be reassigned.
        /// </summary>
        Guid Id { get; set; }
        int OrderOnParent { get; set; }
        void MoveUp(bool moveToFirst);
        void MoveDown(bool moveToLast);
        void ResetOrderValuesBasedOnCurrentOrder();
        List<IReorderable> GetSiblings(enItemType enItemType);
    }

    /// <summary>
    /// Parent is get-only here, unlike IItem; FileExists is a property and DoesFileExist a method,
    /// both present.
    /// </summary>
    public interface IFileItem
    {
        string Name { get; set; }
        string LinkPath { get; set; }
        enItemType Type { get; set; }
        IItem Parent { get; }
        bool FileExists { get; }
        bool DoesFileExist();
    }

    /// <summary>
    /// Implemented by VirtualSensor, whose DisplayName is its stored name.
    /// </summary>
    public interface IStatusViewItem
    {
        Guid Id { get; }
        string DisplayName { get; }
        string Description { get; set; }
        enItemType Type { get; set; }
        bool SupportsParameters { get; }
        /// <summary>
        /// An int rather than a bool; VirtualSensor returns 2.
        /// </summary>
        int SupportsBlockData { get; }
        bool SupportsMP4 { get; }
    }
}
