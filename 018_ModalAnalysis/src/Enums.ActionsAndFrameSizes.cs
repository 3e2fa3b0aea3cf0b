/*
 * Declares the plot-state callback and the enums for primary workflow actions, how an acquisition
 * ended, handling of a project that already holds data, frame-size families and sizes, modal
 * button icons, and plot states.
 */
namespace ModalAnalysis
{
  public delegate void ChangePlotStateDelegate(ModalPlot_Base sender, enPlotState plotState);
  public enum enPrimaryActionType
  {
    Configure = 0,
    Acquire = 1,
    Stability = 2,
    Analyze = 3,
    Undefined = 4
  }

  public enum enEndAcquisitionMode
  {
    Unspecified = 0,
    Satisfied = 1,
    Restart = 2,
    Reconfig = 3,
  }

  public enum enProjHasDataAction
  {
    Unspecified = 0,
    Restart = 1,
    Reconfig = 2,
    Clone = 3,
    CommitOverwrite = 4
  }

  /// <summary>
  /// Picks which of the four frame-size enums below applies. Each of those enums numbers its sizes
  /// from 0 in descending order of resolution.
  /// </summary>
  public enum enMFrmSzType
  {
    PointGrey16x9 = 0,
    Fastec16x9 = 1,
    PointGreyWide = 2,
    FastecWide = 3
  }

  //The index into the lookup table enMatrixFrameSize
  public enum enPG16x9MFrmSz
  {
    FS_1920x1080 = 0,
    FS_1920x1060 = 1,
    FS_1280x720 = 2,
    FS_960x540 = 3,
    FS_640x360 = 4,
    FS_448x252 = 5
  }

  //The index into the lookup table enMatrixFrameSize
  public enum enPGWideMFrmSz
  {
    FS_1920x1080 = 0,
    FS_1920x1060 = 1,
    FS_1920x720 = 2,
    FS_1920x540 = 3,
    FS_1920x360 = 4,
    FS_1920x252 = 5
  }

  public enum enF16x9MFrmSz
  {
    FS_2560x2048 = 0,
    FS_2560x1440 = 1,
    FS_2048x1152 = 2,
    FS_1920x1080 = 3,
    FS_1600x900 = 4,
    FS_1280x720 = 5,
    FS_1024x576 = 6,
    FS_960x540 = 7,
    FS_800x448 = 8,
    FS_640x360 = 9,
    FS_448x252 = 10
  }

  /// <summary>
  /// Holds the width at 2560 and lowers only the height.
  /// </summary>
  public enum enFWideMFrmSz
  {
    FS_2560x1440 = 0,
    FS_2560x1152 = 1,
    FS_2560x1080 = 2,
    FS_2560x900 = 3,
    FS_2560x720 = 4,
    FS_2560x576 = 5,
    FS_2560x540 = 6,
    FS_2560x448 = 7,
    FS_2560x360 = 8,
    FS_2560x252 = 9
  }

  /// <summary>
  /// Icons of the modal buttons, as indexes into the image provider's strips.
  /// </summary>
  public enum StandardModalResourceIcon
  {
    /// <summary>
    /// The pressed icon directly follows its normal icon.
    /// </summary>
    IDI_AUTO_GEN = 70,
    IDI_AUTO_GEN_PRESSED = 71
  }

  public enum enPlotState
  {
    Expanded = 0,
    Collapsed = 1,
    Closed = 2
  }
}
