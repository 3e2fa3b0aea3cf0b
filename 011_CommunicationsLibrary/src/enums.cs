/*
 * Declares the request kinds, application identities and result codes shared by the processes on
 * the pipes; aliases give other names to existing values.
 */
namespace CommunicationsLibrary
{
  public enum enRequestType
  {
    /// <summary>
    /// Default is value 0 and is what TransportData's parameterless constructor assigns.
    /// </summary>
    Default,
    OpenRecording,
    Acquire,
    RecordingCreated,
    RecordingChanged,
    HierarchyItemCreated,
    VideoExported,
    PlotSaved,
    HierarchyChanged,
    ApplicationClosed,
    MovieProjectCreated,
    OpenMovieProject,
    CreateMovieProject,
    FileLinkAddedRemoved,
    RecordingDeleted,
    HierarchyItemDeleted,
    SharedPrefsChanged,
    ChildItemDeleted,
    RefreshLicense,
    NewWaveformDataAvailable,
    NewSpectrumDataAvailable,
    NewTrendDataAvailable,
    NewTransientPathDataAvailable,
    WaveformDeleted,
    SpectrumDeleted,
    TrendParamDeleted,
    TransientPathDeleted,
    OpenNavigationContext,
    SharedPrefResetRequested,
    OpenModalRecording,
    NewModalProject,
    OpenModalProject,
    OpenRecordingAI,
    AddFileToReport,
    OpenReportByName,
    CLIENT_DISCONNECTED,
    FILE_CREATED,
    // Names used by the Modal application for the requests above; same values, so either name
    // reads the same request.
    HIERARCHY_CHANGED = HierarchyChanged,
    /// <summary>
    /// Each alias refers to a member by name, so it keeps pointing at the same request even if
    /// members are inserted above and shift the implicit numbers.
    /// </summary>
    HIERARCHY_ITEM_CREATED = HierarchyItemCreated,
    SHAREDPREFERENCES_CHANGED = SharedPrefsChanged,
    LICENSE_REFRESH_REQUIRED = RefreshLicense,
    OPEN_NEW_PROJECT_REQUESTED = NewModalProject,
    OPEN_PROJECT_REQUESTED = OpenModalProject,
    OPEN_MODAL_FILE = OpenModalRecording,
  }

  public enum enApplication
  {
    Explorer,
    Amplification,
    Acquisition,
    MotionStudio,
    Monitor,
    ModalAmplified
  }

  public enum enCommRequestStatus
  {
    Sucess,
    /// <summary>
    /// InitiateConnection returns this when the launched process gives no connection after 40
    /// checks 500 ms apart, about 20 seconds, and returns Failure_Retry_No when Process.Start
    /// throws.
    /// </summary>
    Failure_Retry_OK,
    Failure_Retry_No,
    PipeConnectionFailed,
    MessageTransferError,
    Success = Sucess,
  }

  public enum enWaitForMainWindowStatus
  {
    Success,
    Failure_Null_Process,
    Failure_Timeout,
    Failure_Process_Exited,
    Failure_Exception,
    InvalidMainWindow
  }
}
