/*
 * Every member takes an implicit value in declaration order, from ExportSettings at 0 to
 * RemoteAnalysis_Disabled at 70. Each value is therefore the member's position in the list, so
 * inserting or removing one renumbers every member after it.
 */
namespace QUAVIREX.Shared.Controls
{
    public enum enImageIndexMedium
    {
        // The order and numbering of these enums should NEVER be changed. For historical compatibility, always add new icons to the END of
        // this series.

        // Settings icons
        ExportSettings,
        ExportSettingsHover,
        ExportSettingsDisabled,

        // Arrows
        Arrow_Right,
        Arrow_Right_Hover,
        Arrow_Left,
        Arrow_Left_Hover,
        Arrow_Up,
        Arrow_Up_Hover,
        Arrow_Down,
        Arrow_Down_Hover,

        // Annotation Types
        Text,
        Text_Hover,
        Circle,
        Circle_Hover,
        Square,
        Square_Hover,

        // Misc.
        Info,
        Info_Hover,
        Help,
        Help_Hover,
        LicenseAgreement,
        LicenseAgreement_Hover,
        LicenseMgmnt,
        LicenseMgmnt_Hover,
        AcqApp,
        AcqApp_Hover,
        MotionAmpApp,
        MotionAmpApp_Hover,
        ExportRecording,
        ExportRecording_Hover,

        /// <summary>
        /// PlaybackSpeed (31), AmplificationFactor (32) and Brightness (33) have no hover member,
        /// and AmplificationFactor_Disabled sits far below at 58.
        /// </summary>
        PlaybackSpeed,
        AmplificationFactor,
        Brightness,
        CableApp,
        CableApp_Hover,
        /// <summary>
        /// Filter is 36, Filter_Disabled 37 and Filter_Hover 38, so disabled precedes hover here,
        /// unlike RecordingInfo (52 to 54).
        /// </summary>
        Filter,
        Filter_Disabled,
        Filter_Hover,
        Quadrilateral,
        Quadrilateral_Hover,
        Line,
        Line_Hover,
        ResetPrefs,
        ResetPrefs_Hover,


        // Extraction Icons
        Extraction_Complete_Connected,
        Extaction_Available,
        Extaction_Transferring,
        Extaction_Pending,

        DatabaseInfo,

        Disconnected,
        Monitoring,

        RecordingInfo,
        RecordingInfo_Hover,
        RecordingInfo_Disabled,

        BrowseLinkedRecordings,
        BrowseLinkedRecordings_Hover,
        BrowseLinkedRecordings_Disabled,

        AmplificationFactor_Disabled,

        Fan_Enable,
        Fan_Disable_EnableHover,
        Fan_DisableHover,

        BackupPrefs,
        BackupPrefs_Hover,
        Minimize,
        Minimize_Hover,
        Maximize,
        Maximize_Hover,

        RemoteAnalysis,
        RemoteAnalysis_Hover,
        /// <summary>
        /// RemoteAnalysis_Disabled is 70, the highest value, so the next member appended takes 71.
        /// </summary>
        RemoteAnalysis_Disabled,
    }
}
