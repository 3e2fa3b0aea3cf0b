/*
 * Gives fixed integer values to named small-image variants. The head block mixes pinned and
 * implicit values, so declaration order and numeric order differ there, yet it uses 0 to 23
 * exactly once each. From FolderDisabled (23) to LiveAmpl_Inactive (389) nothing is pinned, so
 * each member is its predecessor plus one. The closing names are pinned to 390 to 394.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enImageIndexSmall
    {
        // The order and numbering of these enums should NEVER change.

        // Zoom
        ZoomIn,
        /// <summary>
        /// ZoomInHover is pinned to 19, so ZoomOut must be set back to 1 explicitly; left implicit
        /// it would become 20 and silently share ZoomOutHover's value, since C# permits duplicate
        /// enum values.
        /// </summary>
        ZoomInHover = 19,
        ZoomOut = 1,
        ZoomOutHover = 20,
        ZoomReset = 2,
        ZoomResetHover = 21,
        /// <summary>
        /// Separator is pinned to 3, so PanLeft, PanRight, PanUp and PanDown take 4 to 7
        /// implicitly.
        /// </summary>
        Separator = 3,

        // Pan
        PanLeft,
        PanRight,
        PanUp,
        PanDown,
        /// <summary>
        /// The hover run restarts at 14, giving 15 to 17 to the next three; without this value the
        /// four hovers would take 8 to 11 and collide with the disabled run.
        /// </summary>
        PanLeftHover = 14,
        PanRightHover,
        PanUpHover,
        PanDownHover,
        /// <summary>
        /// The disabled run is set back to 8, filling 8 to 11, and Gridlines then takes 12
        /// implicitly.
        /// </summary>
        PanLeftDisabled = 8,
        PanRightDisabled,
        PanUpDisabled,
        PanDownDisabled,


        // Other
        Gridlines,
        /// <summary>
        /// GridlinesHover takes 18, the one value between PanDownHover (17) and ZoomInHover (19).
        /// </summary>
        GridlinesHover = 18,

        /// <summary>
        /// Folder is pinned to 13, the slot between Gridlines (12) and PanLeftHover (14).
        /// </summary>
        Folder = 13,
        /// <summary>
        /// FolderHover is 22, after ZoomResetHover (21), and FolderDisabled takes 23 implicitly;
        /// from here on, inserting a line renumbers every later member.
        /// </summary>
        FolderHover = 22,
        FolderDisabled,

        /// <summary>
        /// Annotations is 24, with its disabled and hover forms at 25 and 26; the order of base,
        /// disabled and hover changes from group to group, so no fixed offset links a variant to
        /// its base.
        /// </summary>
        Annotations,
        Annotations_Disabled,
        Annotations_Hover,

        Plus,
        Plus_Hover,

        Minus,
        Minus_Hover,

        Info,
        Info_Hover,

        Settings,
        SettingsHover,

        Grid_Enable,
        Grid_Disable_EnableHover,
        Grid_DisableHover,

        /// <summary>
        /// AcqROI_DisableHover is 38, while AcqROI_Enable, AcqROI_Disable and AcqROI_EnableHover
        /// are 49 to 51, and AcqROI_Inactive is 226.
        /// </summary>
        AcqROI_DisableHover,

        Waveform_Enable,
        Waveform_EnableHover_Disable,
        Waveform_DisableHover,

        Spectrum_Enable,
        Spectrum_EnableHover_Disable,
        Spectrum_DisableHover,

        /// <summary>
        /// Collapse (45) and Expand (46) precede both hovers (47, 48), and their disabled forms sit
        /// at 157 and 158.
        /// </summary>
        Collapse,
        Expand,
        Collapse_Hover,
        Expand_Hover,

        AcqROI_Enable,
        AcqROI_Disable,
        AcqROI_EnableHover,

        OpenFile,
        OpenFile_Disabled,
        OpenFile_Hover,

        CreateNew,
        CreateNew_Disabled,
        CreateNew_Hover,

        EditProject,
        EditProject_Disabled,
        EditProject_Hover,

        ReconnectCamera,
        ReconnectCamera_Disabled,
        ReconnectCamera_Hover,

        /// <summary>
        /// Framerate_Good is 64, Framerate_Bad 65 and Framerate_None 66.
        /// </summary>
        Framerate_Good,
        Framerate_Bad,
        Framerate_None,

        InfoSmall,
        InfoSmall_Hover,

        Rename,
        Rename_Hover,

        ExportProject,
        ExportProject_Hover,

        Save,
        Save_Hover,
        Save_Disabled,

        Stabilize,
        Stabilize_Disabled,
        Stabilize_Hover,

        Remove,
        Remove_Hover,

        AddSurvey,
        AddSurvey_Hover,

        ExportSurvey,
        ExportSurvey_Hover,
        ExportSurvey_Disabled,

        Reset,
        Reset_Hover,

        Orbit_Enable,
        Orbit_EnableHover_Disable,
        Orbit_DisableHover,

        CreateProject,
        CreateProject_Hover,

        ROI_Mode_Standard,
        ROI_Mode_Standard_Hover,
        ROI_Mode_Accumulate,
        ROI_Mode_Accumulate_Hover,

        AmplReg_Enable,
        AmplReg_Disable_EnableHover,
        AmplReg_DisableHover,

        AdjustThreshold_Inactive,
        AdjustThreshold_Disabled,
        AdjustThreshold_Active_InactiveHover,

        DistMrk_Enable,
        DistMrk_Disable_EnableHover,
        DistMrk_DisableHover,

        ListInfo_Standard,
        ListInfo_Hover,
        ListInfo_Disabled,

        PreviewFullscreen,
        PreviewFullscreen_Hover,

        PreviewWindowed,
        PreviewWindowed_Hover,

        Play,
        Play_Disabled,
        Play_Hover,

        Pause,
        Pause_Disabled,
        Pause_Hover,

        PreviousFrame,
        PreviousFrame_Disabled,
        PreviousFrame_Hover,

        NextFrame,
        NextFrame_Disabled,
        NextFrame_Hover,

        ROIDel,
        ROIDel_Disabled,
        ROIDel_Hover,

        ScreenImage,
        ScreenImage_Disabled,
        ScreenImage_Hover,

        /// <summary>
        /// Company is 131.
        /// </summary>
        Company,

        Asset,
        DeviceHierarchy,

        MonitoringDevice,
        MonitoringCamera,

        Trigger_ROI,
        Trigger_Timer,
        Trigger_ExternalSignal,

        Warning,

        /// <summary>
        /// Light_Off (140) and its hover (141) precede Light_On (142, 143), and Light_Off_Disabled
        /// follows at 144.
        /// </summary>
        Light_Off,
        Light_Off_Hover,
        Light_On,
        Light_On_Hover,
        Light_Off_Disabled,

        /// <summary>
        /// Plus_Disabled is 145 and Minus_Disabled 146, far from Plus (27) and Minus (29), because
        /// only appending keeps earlier values in place.
        /// </summary>
        Plus_Disabled,
        Minus_Disabled,

        PowerDown,
        PowerDown_Hover,
        PowerDown_Disabled,

        ExternalSensor,

        /// <summary>
        /// The three calc modes take 151 to 153 and their hovers 154 to 156, so each hover equals
        /// its base plus three.
        /// </summary>
        ROI_Calc_Mode_Standard,
        ROI_Calc_Mode_Shaft_Horz,
        ROI_Calc_Mode_Shaft_Vert,
        ROI_Calc_Mode_Standard_Hover,
        ROI_Calc_Mode_Shaft_Horz_Hover,
        ROI_Calc_Mode_Shaft_Vert_Hover,

        Collapse_Disabled,
        Expand_Disabled,

        Start,
        Start_Disabled,
        Start_Hover,

        Cancel,
        Cancel_Hover,

        Analyze,
        Analyze_Hover,

        Trigger_Manual,

        CalcSpeed,
        CalcSpeed_Hover,

        Trim_Enable,
        Trim_Disable_EnableHover,
        Trim_DisableHover,
        Saturation_Enable,
        Saturation_Disable_EnableHover,
        Saturation_DisableHover,

        Warning_Hover,

        MotionMapUncal_Enable,
        MotionMapUncal_Disable_EnableHover,
        MotionMapUncal_DisableHover,

        MotionMapUncal_Inactive,
        Trim_Inactive,
        AmplReg_Inactive,

        AdjustThreshold_ActiveHover,

        ReturnToLive,
        ReturnToLive_Disabled,
        ReturnToLive_Hover,

        ROI_Calc_Mode_Transient,
        ROI_Calc_Mode_Transient_Hover,
        Trans_Enable,
        Trans_EnableHover_Disable,
        Trans_DisableHover,

        Analyze_DisableHover,

        MoveUp,
        MoveUp_Hover,
        MoveDown,
        MoveDown_Hover,

        /// <summary>
        /// The disabled triggers start at 196, which is 60 above Trigger_ROI (136).
        /// </summary>
        Trigger_ROI_Disabled,
        Trigger_Timer_Disabled,
        Trigger_ExternalSignal_Disabled,

        Nav_Fwd,
        Nav_Fwd_Hover,
        Nav_Fwd_Disabled,

        Nav_Back,
        Nav_Back_Hover,
        Nav_Back_Disabled,

        Nav_Up,
        Nav_Up_Hover,
        Nav_Up_Disabled,

        TransAmpl_Inactive,
        TransAmpl_Enable,
        TransAmpl_EnableHover_Disable,
        TransAmpl_DisableHover,

        LiveAmpl_Enable,
        LiveAmpl_Disable_EnableHover,
        LiveAmpl_DisableHover,

        TransientMA_Slow,

        MotionVectorOpts_Enabled,
        MotionVectorOpts_EnabledHover,
        MotionVectorOpts_Disabled,

        TransientMA_Fast,

        MaximizeCamera_Enable,
        MaximizeCamera_Disable_EnableHover,
        MaximizeCamera_DisableHover,
        MaximizeCamera_Inactive,

        Tachometer_Speed_Trigger,
        Trigger_Speed_Disabled,

        AcqROI_Inactive,

        /// <summary>
        /// Delete is 227, Delete_Hover 231 and Delete_Disabled 235, with Path and Search members
        /// between them.
        /// </summary>
        Delete,

        Path_Enable,
        Path_EnableHover_Disable,
        Path_DisableHover,

        Delete_Hover,

        Search,
        Search_Hover,
        Search_Disabled,

        Delete_Disabled,

        EditRecording_Enable,
        EditRecording_Hover,
        EditRecording_Disabled,

        MX_Camera_Enabled,        
        MX_Camera_Disabled,

        Light,

        Virtual_Sensor,

        Latest_Value,

        Trigger_Complex,
        Trigger_Complex_Disabled,

        PhaseMap_Enable,
        PhaseMap_Disable_EnableHover,
        PhaseMap_DisableHover,
        PhaseMap_Inactive,
        MeasurementLocation,
        PhaseMap_InactiveEnabled,
        PhaseMap_InactiveEnabledHover,
        MotionMapUncal_InactiveEnabled,
        MotionMapUncal_InactiveEnabledHover,

        Assistant_Enabled,
        Assistant_Hover,
        Assistant_Disabled,

        Trend_Enable,
        Trend_EnableHover_Disable,
        Trend_DisableHover,

        ROI_Calc_Mode_Stereo,
        ROI_Calc_Mode_Stereo_Hover,

        Camera_Pair,
        Camera_Pair_Hover,

        ClosePlot,
        ClosePlot_Hover,

        Create,
        Create_Hover,

        Filter_Enable,
        Filter_Disabled,
        Filter_Hover,

        /// <summary>
        /// Camera_Left takes 272 to 274, and the Right and Overlap triples follow at 275 and 278.
        /// </summary>
        Camera_Left,
        Camera_Left_Hover,
        Camera_Left_Disabled,
        Camera_Right,
        Camera_Right_Hover,
        Camera_Right_Disabled,
        Camera_Overlap,
        Camera_Overlap_Hover,
        Camera_Overlap_Disabled,

        Crop_Enable,
        Crop_Disable,
        Crop_Enable_Hover,
        Crop_Disable_Hover,
        Crop_Inactive,

        ROI_Calc_Mode_Shaft_Horz_Disable,
        ROI_Calc_Mode_Shaft_Horz_Disable_Hover,
        ROI_Calc_Mode_Shaft_Horz_Inactive,

        ROI_Calc_Mode_Shaft_Vert_Disable,
        ROI_Calc_Mode_Shaft_Vert_Disable_Hover,
        ROI_Calc_Mode_Shaft_Vert_Inactive,

        ROI_Calc_Mode_Transient_Disable,
        ROI_Calc_Mode_Transient_Disable_Hover,
        ROI_Calc_Mode_Transient_Inactive,

        /// <summary>
        /// Grid_Inactive is 295, while Grid_Enable is 35.
        /// </summary>
        Grid_Inactive,
        NoiseReduction_Enable,
        NoiseReduction_EnableHover_Disable,
        NoiseReduction_DisableHover,
        NoiseReduction_Inactive,

        PanMode_Enable,
        PanMode_Hover,
        PanMode_Disabled,

        AlignOvly_Enable,
        AlignOvly_Disable,
        AlignOvly_EnableHover,
        AlignOvly_DisableHover,
        AlignOvly_Inactive,

        Ovly_Transparent,
        Ovly_Opaque,

        Unlink,
        Link,
        Unlink_Hover,
        Link_Hover,

        ROI_Calc_Mode_FixedStandard,
        ROI_Calc_Mode_FixedStandard_Hover,
        ROI_Calc_Mode_FixedStandard_Disable,
        ROI_Calc_Mode_FixedStandard_Disable_Hover,
        ROI_Calc_Mode_FixedStandard_Inactive,

        AmplReg_InactiveEnabled,
        AmplReg_InactiveEnabledHover,

        DistMrk_Inactive,
        DistMrk_InactiveEnabled,
        DistMrk_InactiveEnabledHover,

        MonitoringDevice_EdgePanTilt,
        MonitoringDevice_Edge,        

        Saturation_Inactive,

        /// <summary>
        /// The triples from ApertureClose (327 to 329) through BrightnessAuto (348 to 350) each
        /// take three consecutive values.
        /// </summary>
        ApertureClose,
        ApertureClose_Disable,        
        ApertureClose_Hover,

        ApertureOpen,
        ApertureOpen_Disable,
        ApertureOpen_Hover,

        FocusFar,
        FocusFar_Disable,
        FocusFar_Hover,

        FocusNear,
        FocusNear_Disable,
        FocusNear_Hover,

        FocusAuto,
        FocusAuto_Disable,
        FocusAuto_Hover,

        ZoomWide,
        ZoomWide_Disable,
        ZoomWide_Hover,

        ZoomTelephoto,
        ZoomTelephoto_Disable,
        ZoomTelephoto_Hover,

        BrightnessAuto,
        BrightnessAuto_Disable,
        BrightnessAuto_Hover,

        Trigger_ProductionCount,
        Trigger_ProductionCount_Disabled,

        FilterWizard,
        FilterWizard_Disabled,
        FilterWizard_Hover,

        ScreenImage_DisableHover,

        Trigger_VariableDuration,
        Trigger_VariableDuration_Disabled,

        PositiveSelection_Enable,
        PositiveSelection_EnableHover_Disable,
        PositiveSelection_DisableHover,

        NegativeSelection_Enable,
        NegativeSelection_EnableHover_Disable,
        NegativeSelection_DisableHover,

        /// <summary>
        /// MotionMap takes 365 to 370, Objects 371 to 376 and AlarmOverlay 377 to 382, six values
        /// per family.
        /// </summary>
        MotionMap_Enable,
        MotionMap_Disable_EnableHover,
        MotionMap_DisableHover,
        MotionMap_Inactive,
        MotionMap_InactiveEnabled,
        MotionMap_InactiveEnabledHover,

        Objects_Enable,
        Objects_Disable_EnableHover,
        Objects_DisableHover,
        Objects_Inactive,
        Objects_InactiveEnabled,
        Objects_InactiveEnabledHover,

        AlarmOverlay_Enable,
        AlarmOverlay_Disable_EnableHover,
        AlarmOverlay_DisableHover,
        AlarmOverlay_Inactive,
        AlarmOverlay_InactiveEnabled,
        AlarmOverlay_InactiveEnabledHover,

        AcqAccel_Enable,
        AcqAccel_EnableHover,
        AcqAccel_Inactive,

        QuickGif_Enable,
        QuickGif_EnableHover,
        QuickGif_Inactive,

        /// <summary>
        /// LiveAmpl_Inactive is 389, the last implicit value; a member inserted right after it
        /// would take 390 and silently share that value with AnnotationDelete.
        /// </summary>
        LiveAmpl_Inactive,
        // names that callers use: an alias shares its member's value, the others have their own
        AnnotationDelete = 390,
        AnnotationDeleteAll = 391,
        ROI_Calc_Mode_Disable = 392,
        ROI_Delete = 393,
        ROI_DeleteAll = 394,
}
}
