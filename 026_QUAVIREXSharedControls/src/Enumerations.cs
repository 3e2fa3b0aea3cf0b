using System;

namespace QUAVIREX.Shared.Controls
{
public enum enUserRole                
{
    None, 
    guest, 
    owner, 
    admin, 
    super
};

public enum enApplication             
{ 
    Acquisition, 
    MotionAmplification, 
    MotionExplorer, 
    MotionMonitor, 
    MotionStudio, 
    CableTension, 
    ModalAnalysis,
    MissionExplorer, 
    Unknown, 
    // names that callers use: an alias shares its member's value, the others have their own
    DeathStar = 9,
    PostAcq = 10,
    Modal = ModalAnalysis,
    eModal = ModalAnalysis,
};

public enum enButtonSize              
{ 
    Small, 
    Medium, 
    Large, 
    ExtraLarge, 
    Separator, 
    // names that callers use: an alias shares its member's value, the others have their own
    ICON24 = Small,
    XSmall = 6,
    standard = 7,
    tiny = 8,
};

public enum enButtonState             
{ 
    Active, 
    Disabled, 
    Hover, 
    // names that callers use: an alias shares its member's value, the others have their own
    EB_STATE_1 = 3,
    EB_STATE_2 = 4,
    Enabled = Active,
};

public enum enActionControlType       
{ 
    Ribbon, 
    ContextMenu, 
    Both,
    // names that callers use: an alias shares its member's value, the others have their own
    None = 3,
};

public enum enActionState             
{ 
    None, 
    True, 
    False
};

/// <summary>
/// Values are used as image indexes, so the declared order must match the order of images in the
/// image list.
/// </summary>
public enum enEnableDisableButtonState  
{ 
    // These states map to image indexes, so DO NOT REORDER!
    Enable, 
    Disable, 
    EnableHover, 
    DisableHover, 
    Inactive, 
    InactiveEnabled, 
    InactiveEnabledHover 
};

public enum enDefaultLineFreq         
{ 
    Fifty, 
    Sixty, 
    // names that callers use: an alias shares its member's value, the others have their own
    DEFAULT_60HZ = Sixty,
    Hz60 = Sixty,
    eLineFreq60Hz = Sixty,
};

/// <summary>
/// Values serve as image indexes; keep the order in step with the matching image list.
/// </summary>
public enum enImageIndexExtraSmall  
{ 
    ROI_Calc_Mode_Standard, 
    ROI_Calc_Mode_Shaft_Horz, 
    ROI_Calc_Mode_Shaft_Vert, 
    ROI_Calc_Mode_Transient, 
    ROI_Calc_Mode_Stereo,
    ROI_Calc_Mode_FixedStandard
};

/// <summary>
/// Values serve as image indexes; keep the order in step with the device image list.
/// </summary>
public enum enImageIndexDevices     
{ 
    Oryx, 
    Grasshopper, 
    Digiducer, 
    Sensor420mA, 
    Tachometer, 
    MX, 
    Light
};

/// <summary>
/// Export, hover and disabled images are indexed by these values in declared order, unlike the
/// large set below where disabled comes before hover.
/// </summary>
public enum enImageIndexExtraLarge  
{ 
    Export, 
    ExportHover, 
    ExportDisabled
};

/// <summary>
/// Each button occupies consecutive indexes in the large image list; inserting a value shifts every
/// later image, so add new entries at the end.
/// </summary>
public enum enImageIndexLarge       
{ 
    Record, 
    RecordDisabled, 
    RecordHover, 
    Stop, 
    StopDisabled, 
    StopHover, 
    Play, 
    PlayDisabled, 
    PlayHover, 
    Pause, 
    PauseDisabled, 
    PauseHover, 
    Finalize, 
    FinalizeDisabled, 
    FinalizeHover, 
    Discard, 
    DiscardDisabled, 
    DiscardHover, 
    AmplificationLevel, 
    MotionAmp, 
    MotionAmpDisabled, 
    MotionAmpHover, 
    Export, 
    ExportDisabled, 
    ExportHover, 
    RepeatEnable, 
    RepeatEnableHover, 
    RepeatDisable, 
    RepeatDisableHover, 
    ExtractEnable, 
    ExtractDisable, 
    ExtractHover, 
    TrimRecording, 
    TrimRecordingHover, 
    Trigger, 
    TriggerDisabled, 
    TriggerHover, 
    TriggerArm, 
    TriggerArmDisabled, 
    TriggerArmHover, 
    TriggerPre, 
    TriggerPreDisabled, 
    TriggerPreHover, 
    FanStop, 
    FanStopDisabled, 
    FanStopHover,
    MotionAmpAI,
    MotionAmpAIDisabled,
    MotionAmpAIHover
};

public enum enDirection               
{ 
    X, 
    Y, 
    X_Y, 
    Z,
    // names that callers use: an alias shares its member's value, the others have their own
    Horizontal = X,
    Straight = 4,
    Transverse = 5,
    Vertical = Y,
};

public enum enDirectionCombination    
{ 
    XY, 
    XZ, 
    YX, 
    YZ, 
    ZX, 
    ZY
}

public enum enGridViewColumns       
{ 
    Name,
    Description, 
    Size,
    Type,
    Id,
    DateCollected, 
    RecordingType,
    FocalLength,
    Distance, 
    AssetSpeed,
    ImageSize,
    Framerate,
    Gain,
    Brightness,
    Binning,
    CameraModel,
    SerialNumber,
    Amplified,
    Stabilized,
    FiltersApplied
};

public enum enContourType             { Unknown, Overall, Frequency, CoherenceMap = 3 };
public enum enCameraView              { Configure, Review };
public enum enFilterMenuAction        { NoOp, ROI, MotionMap, Options };
public enum RoiMenuAction
{
    NoOp,
    Add,
    DeleteActive,
    DeleteAll,
    AddArray,
    // names that callers use: an alias shares its member's value, the others have their own
    Invalid = 5,
    NoAction = NoOp,
};
/// <summary>
/// Flags enum: values combine bitwise, so a refresh can carry several reasons at once, and new
/// members need an unused bit.
/// </summary>
[Flags]
public enum LayoutChange            
{ 
    None = 0, 
    Layout = 1, 
    Range = 2,
    /// <summary>
    /// Center takes bit 32 rather than 4, so values 4, 8 and 16 are unused; All is 1 | 2 | 32 = 35.
    /// </summary>
    Center = 32,
    /// <summary>
    /// All is built from the members rather than a literal, so it stays correct if one of those
    /// values changes.
    /// </summary>
    All = Range | Layout | Center,
    // names that callers use: an alias shares its member's value, the others have their own
    Unknown = 4,
};
public enum enFilterMode            
{ 
    Manual, 
    AmplitudeThreshold, 
    TopPeaks, 
    Fabricate, 
    Smoothing 
};
public enum PlotCursorDataType      
{ 
    Time, 
    Frequency, 
    DateTime 
};
public enum PlotCursorSnapMode      
{ 
    SnapToLine, 
    SnapToPoint, 
    DropToPoint, 
    // names that callers use: an alias shares its member's value, the others have their own
    None = 3,
    Off = None,
};
public enum PlotCursorFlagType
{ 
    None, 
    Square, 
    Diamond,
    Circle, 
    UpTriangle, 
    DownTriangle,
    Square_Filled, 
    Diamond_Filled, 
    Circle_Filled,
    UpTriangle_Filled, 
    DownTriangle_Filled,
    Plus, 
    X, 
    Circle_Plus, 
    Circle_X, 
    Circle_HBar, 
    Circle_VBar, 
    Square_Plus, 
    Square_X, 
    Square_HBar, 
    Square_VBar,
    // names that callers use: an alias shares its member's value, the others have their own
    Cross = 21,
    DownArrowTri = 22,
    LineHoriz = 23,
    NoFlag = None,
    Star = 24,
    UpArrowTri = 25,
};
public enum PlotCursorFlagLocation
{ 
    Centered, 
    Above, 
    Below
};
public enum PlotCursorDisplayMode   
{ 
    None, 
    External, 
    Top, 
    Right,
    // names that callers use: an alias shares its member's value, the others have their own
    Off = None,
    ScaledToMatchScreen = 4,
    ShowInfoInCursorPane = 5,
}
public enum PlotAxis                
{ 
    Unknown, 
    X, 
    Y, 
    Z, 
    PolarAngle, 
    PolarRadius, 
    YY, 
    // names that callers use: an alias shares its member's value, the others have their own
    AltY = YY,
    None = Unknown,
    XAxis = X,
    X_AXIS = X,
    Y1 = Y,
    YAxis = Y,
    Y_AXIS = Y,
};
public enum PlotOrientation         
{ 
    Unspecified, 
    X, 
    Y, 
    Z, 
    // names that callers use: an alias shares its member's value, the others have their own
    Horizontal = X,
    Vertical = Y,
};
public enum UserLimitAxes           
{ 
    X, 
    Y, 
    Z, 
    All 
};
public enum TriState                
{ 
    Set, 
    Clear, 
    Mixed
};

public enum LensSetType                                 { Undefined, M, MX, EdgePanTilt, LensService, IrisMA, LTFastec = 6, LTIrisMA = IrisMA, LTPointGrey = 7, LTUnknown = Undefined };

public enum RegionSegmentCreateType                     { Rectangle, Ellipse, Polygon };
public enum AnnotationCreateType                        
{ 
    Line, 
    Rectangle, 
    Ellipse, 
    Text, 
    Polygon, 
    Polyline, 
    Image, 
    Plot, 
    ROI, 
    DateTime, 
    Logo, 
    MeasDistance, 
    MeasAngle, 
    BulletList, 
    ZoomBox,
    RoiArrayCreate,
    ScaledGrid
};

public enum DistanceMarkerDragActionType                { Start, Drag, End };

public enum BulletType                                  { Dot, Dash, Number}

/// <summary>
/// The trailing comment marks this as the source kind for the classic image display.
/// </summary>
public enum enImageSource { Undefined, Recording, OfflineFolder, SnapshotFile };    // classic image display
public enum ROICalcState                                { Unknown, Uncalculated, CalcPrep, InProgress, Invalid, Success, Cancel, Error, Abort, RecalcNeeded, Transformed = 10 };
public enum enImageResourceChangeState                  { None, ROI, MotionMap, MotionMap_Uncal, PhaseMap_Uncal, StereoImages, TVRegistration };
public enum enMapType                                   { Amplitude, Phase, Alarm = 2, Motion = 3, RawMap = Alarm, Gradient = Motion };   // RawMap is the alarm map AlarmEvaluationManager forms, Gradient the motion map MapManager forms
public enum enExportDataRequestType                     { SinglePlot, AllPlots};
public enum enExportFileType                            { Video, Movie, VIDEO = Video };

/// <summary>
/// Flags enum with one bit per mode from 0x0001 to 0x0010; All is 0x001F, the OR of those five
/// bits.
/// </summary>
[Flags]
public enum PlotCursorMode
{ 
    None =                  0x0000, 
    Off =                   0x0001,
    Single =                0x0002, 
    Differential =          0x0004, 
    Harmonic =              0x0008, 
    Sideband =              0x0010,
    /// <summary>
    /// A new mode bit must also be added here, or All will not include it.
    /// </summary>
    All =                   0x001F,
    // names that callers use: an alias shares its member's value, the others have their own
    Active = 32,
    ActiveHarmonic = 64,
    ActiveSimple = 128,
    Normal = 256,
    Orthogonal = 512,
    Rectanglar = Rectangle,
    Rectangle = 1024,
}

public enum enResult
{
    Undefined,
    OK,
    NoOBJ,
    NoImage,
    Uncalibrated,
    NoFP,
    NoEXPCSV,
    NoEXPOBJ,
    NoIP,
    NoHEplanes,
    NoOE,
    NoGoodRef,
    NoKern,
    NoCalibratedRef,
    NoOutlineEdges,
    UserCancel,
    CoordinatesExceedImageBoundaryError,
    NoImageResultsPresent,
    // names that callers use: an alias shares its member's value, the others have their own
    Abort = 18,
    CANCEL = UserCancel,
    Cancel = UserCancel,
    Cancelled = UserCancel,
    Error = 19,
    Failed = 20,
    Ok = OK,
    Okay = OK,
    SUCCESS = OK,
    Success = OK,
    Unknown = Undefined,
    doROI_FAILED = Failed,
    doSUCCESS = OK,
    eError = Error,
    eSuccess = OK,
    error = Error,
    invalid = 21,
    noTrackedPoints = 22,
    ok = OK,
};

public enum OverlayPaneType                             { Unknown, Left, Right, Bottom = Right, Top = Right, UPPER_LEFT = Left };

public enum AnnotationMenuAction
{
    NoOp,
    Line,
    Rectangle,
    Ellipse,
    Text,
    Polygon,
    Polyline,
    Image,
    Plot,
    DateTime,
    Logo,
    MeasDistance,
    MeasAngle,
    BulletList,
    ZoomBox,
    ScaledGrid,
    DeleteActive,
    DeleteAll,
    // names that callers use: an alias shares its member's value, the others have their own
    Invalid = 18,
    NoAction = NoOp,
};

/// <summary>
/// Flags enum; bits are sparse, for example HzToOrders | SecToRot is 0x0210, and None is 0 so it
/// tests as "no transform set".
/// </summary>
[Flags]
public enum DataTransforms                              { Linear            = 0x0001, 
                                                          HzToOrders        = 0x0010,
                                                          HzToCpm           = 0x0020,
                                                          SecToRot          = 0x0200,
                                                          /// <summary>
                                                          /// Decibel and Log sit in high bits (0x20000000 and
                                                          /// 0x40000000), well away from the unit conversion
                                                          /// bits, so they combine freely with them.
                                                          /// </summary>
                                                          Decibel           = 0x0000_0000_2000_0000,
                                                          Log               = 0x0000_0000_4000_0000,
                                                          None              = 0,
                                                          // names that callers use: an alias shares its member's value, the others have their own
                                                          New = 2,
                                                         };
                                
/// <summary>
/// Flags enum so one validation pass can report several faults, such as NoName | Distance = 3.
/// </summary>
[Flags]
public enum DistMarkerInvalidItem                       { None = 0, NoName = 1, Distance = 2, Length = 4, DupName_Location = 8, DupName_Object = 16 };

public enum enPlotPreferencesControlContext             { Sidebar, Options };
public enum enWaveformPlotStartLocAction                { None, Undo, Align };

public enum PlotActiveAction                            { Click, GotFocus, LostFocus };

internal enum DynamicCursorType                         { Unknown, Active, Reference, Harmonic, Sideband };

public enum PlacementAction
{
    MoveUp,
    MoveDown,
    MoveLeft,
    MoveRight,
    WidthPlus,
    WidthMinus,
    HeightPlus,
    HeightMinus
};

/// <summary>
/// Mirrors the Windows DWM attribute id, so the value 33 must stay as it is for native calls to
/// work.
/// </summary>
public enum DWMWINDOWATTRIBUTE
{
    DWMWA_WINDOW_CORNER_PREFERENCE = 33
};
/// <summary>
/// Values follow the Windows DWM corner preference constants and are passed as numbers, so they
/// must not be renumbered.
/// </summary>
public enum DWM_WINDOW_CORNER_PREFERENCE
{
    DWMWCP_DEFAULT = 0,
    DWMWCP_DONOTROUND = 1,
    DWMWCP_ROUND = 2,
    DWMWCP_ROUNDSMALL = 3
};

/// <summary>
/// Each failed load sets its own bit, so a single result can report several store sections that
/// failed together.
/// </summary>
[Flags]
public enum AnnotationStoreLoadErrors
{
    None =                              0x00000000,
    AmpRegionsLoadFailure =             0x00000001,
    ROIsLoadFailure =                   0x00000002,
    AnnotationsLoadFailure =            0x00000004,            
    MapRegionsLoadFailure =             0x00000008,
    MapRegionsUncalLoadFailure =        0x00000010,
}
/// <summary>
/// Flags enum naming which overlay panes are enabled; All is Left | Right = 3.
/// </summary>
[Flags]
public enum MeasurementOverlays
{
    None = 0,
    Left = 1,
    Right = 2,
    All = Left | Right,
    // names that callers use: an alias shares its member's value, the others have their own
    Cursor = Right,
    MarkPointCoordinates = Right,
}
}
