/*
 * Declares the contracts that context-menu builders, undo entries, plot and overlay hosts,
 * annotation hosts and the plot manager expose to the shared controls, plus one struct for
 * spectrum segments. Code here only names members, so a control can work through these interfaces
 * without knowing the class behind them. Several interfaces overlap: IDrawable and IOverlayable
 * both declare Invalidate, and IOverlayable addresses each overlay by pane and name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;
using DevExpress.XtraCharts;
using DevExpress.Utils.Menu;
using QUAVIREX.Common;
using LorraRex;
using Hierarchy;
using ImageAccess;

namespace QUAVIREX.Shared.Controls
{
public interface IContextMenuProvider
{
    /// <summary>
    /// Returns a Task, so the menu may still be filling when the call returns unless the caller
    /// awaits it; productionCountEnabled defaults to false for callers that omit it.
    /// </summary>
    Task Populate(List<IItem> selItems, DXPopupMenu menu, bool acquisitionEnabled,
        bool amplificationEnabled, bool studioEnabled, bool modalEnabled, bool searchResultsDisplayed, bool productionCountEnabled = false);
}

public interface IUndoable
{
    string Description { get; }
    object SourceObject { get; }
    int SequenceNumber { get; }  
}

public interface IPlotTypeContainer
{
    void ClearUserLimits(UserLimitAxes axes);
}

public interface IDrawable
{
    /// <summary>
    /// A class implementing both IDrawable and IOverlayable can satisfy this member and the
    /// Invalidate in IOverlayable with one public method.
    /// </summary>
    void Invalidate();

    bool GetAutoscaleFonts();
    float GetFontScaleFactor();
    void RefreshDisplay(LayoutChange reason);

    /// <summary>
    /// The overload with hint carries extra information alongside the LayoutChange flags; the other
    /// overload takes only the reason.
    /// </summary>
    void RefreshDisplay(LayoutChange reason, Object hint);

    void DoKeyDown(Object sender, KeyEventArgs e);
    void DoMouseDown(Object sender, MouseEventArgs e);
    void DoMouseMove(Object sender, MouseEventArgs e);
    void DoMouseUp(Object sender, MouseEventArgs e);
}

public interface IImageSource
{ 
    byte[] RawImageCurrentIndex();
}

public interface IOverlayable
{
    void Invalidate();

    MeasurementOverlays CurrentMeasurementOverlays { get; }
    void EnableMeasurementOverlay(MeasurementOverlays overlays);
    void DisableMeasurementOverlay(MeasurementOverlays overlays);

    void AddMeasurementOverlay(OverlayPaneType pane, MeasurementOverlay ovly);
    bool RemoveMeasurementOverlay(OverlayPaneType pane, string ovlyName);
    /// <summary>
    /// Each overload finds the overlay by pane and ovlyName and returns a bool that the caller
    /// should check.
    /// </summary>
    bool UpdateMeasurementOverlay(OverlayPaneType pane, string ovlyName, int nLines, string[] newText);
    bool UpdateMeasurementOverlay(OverlayPaneType pane, string ovlyName, 
        int nLines, string[] newText,
        Color colText, bool showFrame, Color colFrame, bool showFill, Color colFill);
    bool UpdateMeasurementOverlay(OverlayPaneType pane, string ovlyName, Color colText, Color colFrame, Color colFill);
    bool UpdateMeasurementOverlay(OverlayPaneType pane, string ovlyName, bool showFrame, bool showFill);
    bool UpdateMeasurementOverlay(OverlayPaneType pane, string ovlyName, Font textFont);
    bool UpdateMeasurementOverlay(OverlayPaneType pane, string ovlyName, StringAlignment textAlignment);

    void ClearOverlays(OverlayPaneType pane);
    void ClearOverlays();

    int GetOverlayPaneID(OverlayPaneType paneID);

    OverlayPane GetOverlayPane(OverlayPaneType paneID);
}

public interface IOpacity
{
    int Opacity { get; set; }
}

public interface IDistanceMarker
{
    string DistanceName { get; set; }
    double Distance { get; set; }
    bool ActiveDistance { get; set; }
    bool IsCalculated { get; }
    bool IsDefault { get; set; }
    bool IsFromTarget { get; set; }
}

public interface RegionSegment
{
    enRegionSegmentSense Sense { get; set; }
}

/// <summary>
/// A struct with public fields: assigning it or adding it to a list copies start and end but only
/// the reference to spec, so the copies share one array.
/// </summary>
public struct SpecRegionSegment
{
    public float[] spec;
    public double start;
    public double end;
}

public interface IPlotManager
{
    QUAVIREX_log Logger { get; }

    ExportDifferenceDelegate ExportDifferenceHandler { get; }

    event ActivePlotChangedDelegate ActivePlotChanged;

    double PixelSize { get; }
    double FocalLength { get; }
    void PlotSaveHandler(Bitmap bmp, string sugName);

    bool SwapXYAxes { get; }

    enAcquisitionType AcquisitionType { get; }
    Roi AddHierarchyROI(IItem item);
    void AddHierarchyROI(Roi roi);
    void RemoveHierarchyROI(Roi roi);
    structAmpUnits GetAmpUnits();

    void OnPlotActiveAction(QuavirexPlotXY plot, PlotActiveAction action, PlotType plotType);
    void OnPlotContainerClosed(PlotType plotType);

    /// <summary>
    /// Overloaded: this form takes no data, while the one further down takes a list of segments and
    /// the originating waveform plot.
    /// </summary>
    void DisplaySpectrumCascade(); 

    Hierarchy.Recording CurrentRecording { get; }
    RecordingProperties CurrentRecordingProperties { get; }

    bool ClassicMode { get; set; }
    bool TouchUIMode { get; }

    bool SpecRegionsLocked { get; set; }
    bool SpecRegionsSynced { get; set; }
    double SpecRegStart { get; set; }
    double SpecRegEnd { get; set; }
    bool SpecRegCalculating { get; set; }
    double SpecRegionStepPerc { get; set; }
    double Framerate { get; }
    bool SyncPlotCursors { get; set; }

    void StartCalculateSpectrumRegion(double start, double end, Roi roi);
    void DisplaySpectrumCascade(List<SpecRegionSegment> specs, WaveformPlot originWfrmPlot);
    TimeSpan RecordingStartToTriggerDuration { get; set; }
}

public interface IPlotExport
{
    void PrepareExport(bool exporting);
    BasePlot LocatePlot(Roi roi, PlotType type, PlotOrientation layout);
}

public interface IAnnotatable
{
    Form ParentForm { get; }
    Size ImageSize { get; }
    Rectangle FullImageScreenRectangle { get; }
    Point TargetTopRight { get; }
    PointF FrameCenter { get; }
    /// <summary>
    /// Nullable, so an implementer can report that there is no current frame; callers must check
    /// for null.
    /// </summary>
    uint? CurrentFrameIndex { get; }
    Bitmap GetCurrentFrameImage(Rectangle imgRect);

    /// <summary>
    /// Both conversions return a nullable point, so callers must test HasValue before reading the
    /// result.
    /// </summary>
    PointF? DisplayToImage(PointF dispPt);
    PointF? ImageToDisplay(PointF imgPt);

    DialogResult DisplayMessage(String message, String title, MessageBoxButtons buttons);
    bool DisplayWarning(String message, String title, bool showCancel);

    void AnnotationPropertiesChanged(Object sender, ObjectAction.ObjectActionType type, Annotation annot, Annotation origAnnot);

    // Display info:
    event DisplayCoordinatesChangedHandler DisplayCoordinatesChanged;
}
}
