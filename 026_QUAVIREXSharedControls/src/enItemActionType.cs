/*
 * Lists item actions with implicit values, from Cut at 0 to ConfigureExternalTrigger at 110, one
 * per member in declaration order. Because no value is pinned, inserting or removing a member
 * renumbers everything after it wherever these values are kept as integers, while appending leaves
 * earlier values unchanged.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enItemActionType
    {
        Cut,
        Copy,
        Paste,
        Delete,

        RenameRequested,
        RenameCompleted,

        NewFolder,
        NewAsset,
        NewJob,
        AddFile,
        AddRecording,
        NewRecording,
        AssignToAsset,

        Analyze,
        Play,
        OpenImage,
        OpenPdf,
        OpenOther,

        /// <summary>
        /// The drag-drop and reorder members take 18 to 24.
        /// </summary>
        DragDropMove,
        DragDropCopy,
        Reorder,
        Reorder_Up,
        Reorder_Down,
        Reorder_Top,
        Reorder_Bottom,

        Export,
        Import,

        FileMove,

        CopyFilters,
        ApplyFilters,

        BrowseVideo,
        AddText,

        ZoomInTime,
        ZoomOutTime,

        ProjectNew,
        ProjectOpen,
        ProjectOpenRecent,
        ProjectSave,
        ProjectSaveAs,
        OpenMovieProject,

        ResetTime,

        MovieSave,

        ProjectProperties,
        EditProperties,

        AddComposite,
        EditComposite,

        OpenFileLocation,

        AddMonitoringDevice,
        FindMonitoringDevice,
        AssociateCameraComplete,
        
        AddVirtualSensor,

        /// <summary>
        /// AddTrigger_ROI is 51, but later trigger additions are scattered, such as
        /// AddTrigger_Speed at 66 and AddTrigger_Complex at 73.
        /// </summary>
        AddTrigger_ROI,
        AddTrigger_EdgePanTilt,
        AddTrigger_Timer,
        AddTrigger_Sensor,
        /// <summary>
        /// Monitoring_Start is 55 and Monitoring_Stop 56, while Monitoring_All_Start and
        /// Monitoring_All_Stop are 69 and 70.
        /// </summary>
        Monitoring_Start,
        Monitoring_Stop,

        Camera_Configure,
        Camera_Review,

        AmplifyRecording,
        AssociateTriggerRequest,

        Trigger_Enable,
        Trigger_Disable,

        ExtractionTransferStorage,

        ImportExtractions,

        ManualTrigger,

        AddTrigger_Speed,

        Reconnect_Server,
        OpenInHierarchy,

        Monitoring_All_Start,
        Monitoring_All_Stop,

        PowerDown,

        AddEditAudio,

        AddTrigger_Complex,

        NewMeasLoc,

        AssociateSensorRequest,

        AddLight,

        CompactRecording,

        PrintSetup,

        OpenNavigationContextRequest,
        Initiate_Route,

        AddLineScan,
        EditLineScan,

        SetReference,
        ClearReference,

        FasmotionImport,

        LoadTemplate,
        EditTemplates,

        CopyROIs,
        PasteROIs,

        ServerProperties,

        /// <summary>
        /// The five Display members take 91 to 95.
        /// </summary>
        DisplaySpectrum,
        DisplayWaveform,
        DisplayParamTrend,
        DisplayParamStatus,
        DisplayMP4,

        DeviceShutDown,
        DeviceRestart,

        DuplicateTrigger_EdgePanTilt,

        AddModalProject,
        NewModalNode,
        NewModalProject,
        OpenModalProject,

        Stabilize,
        AddTrigger_ProductionCount,
        AddTrigger_VariableDuration,

        SharedPreferenceChange,

        ConfigureLensProperties,

        FileToReport,
        FindAssociatedReport,

        /// <summary>
        /// ConfigureExternalTrigger is 110, the highest value, so a member appended after it takes
        /// 111.
        /// </summary>
        ConfigureExternalTrigger,
    }
}
