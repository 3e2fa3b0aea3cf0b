namespace CommunicationsLibrary
{
  /// <summary>
  /// Values go over the wire as names in the XML, so renaming a member breaks older peers while
  /// inserting one does not.
  /// </summary>
  public enum enRequestType
  {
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
    /// <summary>
    /// The spelling is kept because callers compare against this member name.
    /// </summary>
    Sucess,
    Failure_Retry_OK,
    Failure_Retry_No,
  }

  public enum enWaitForMainWindowStatus
  {
    Success,
    Failure_Null_Process,
    Failure_Timeout,
    Failure_Process_Exited,
    Failure_Exception
  }
}
