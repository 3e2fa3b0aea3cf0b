/*
 * Declares the delegate types that controls in this namespace use for callbacks and events, so a
 * raiser and its handlers agree on one parameter list. The file holds only signatures, and
 * behaviour lives in whatever method is attached. Where a delegate returns a value or has out
 * parameters and several handlers are combined, the caller sees what the last handler invoked
 * produced. When a call through the delegate omits an optional parameter, the default comes from
 * these declarations, whatever defaults the attached method itself declares.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using ImageAccess;
using Hierarchy;
using LorraRex;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
public delegate void AddRuleDelegate(Logic_Control.LogicBlock logicBlock);
public delegate void AddSensorDelegate(SensorBase sensor, enLogicContainerType containerType);
/// <summary>
/// Calls that pass only enabled get forceRecalc false from this declaration; the motion map and
/// phase map state delegates repeat the same pattern.
/// </summary>
public delegate void AlarmOverlayStateChangeDelegate(bool enabled, bool forceRecalc = false);
/// <summary>
/// The handler receives the whole wfrmX and wfrmY arrays with startIdx and endIdx instead of
/// trimmed copies, so both arrays are read with the same index bounds; plotImage is passed
/// alongside the raw samples.
/// </summary>
public delegate void AttachPathDelegate(IItem context, Roi roi, float[] wfrmX, float[] wfrmY, int startIdx, int endIdx, double deltaTime, double firstTime, enDirection direction, enAmplitudeUnits units, string strUnits, Bitmap plotImage);
public delegate void AttachSpectrumDelegate(IItem context, Roi roi, float[] spec, double deltaFrq, double frqMin, enDirection direction, enAmplitudeUnits units, string strUnits, Bitmap plotImage);
public delegate void AttachWaveformDelegate(IItem context, Roi roi, float[] wfrm, double deltaTime, double firstTime, enDirection direction, enAmplitudeUnits units, string strUnits, Bitmap plotImage);
/// <summary>
/// extSpec defaults to null and extDeltaFreq to 0, so a call passing only roi, dir, mode and freq
/// reaches the handler with no external spectrum and a zero spacing, and the handler must expect
/// that.
/// </summary>
public delegate void InitFilterForSpectFreqDelegate(Roi roi, enDirection dir, enFilterMode mode, float freq, float[] extSpec = null, double extDeltaFreq = 0d);
public delegate void BackupDatabaseDelegate();
public delegate void BrightnessChangedDelegate(int brightnessValue);
public delegate void BufferingDelegate(PlaybackQueue caller, int bufferingCount);
public delegate void CancelRequestDelegate();
public delegate void ChildItemDeletedDelegate(Guid context);
/// <summary>
/// A handler must assign both out values before it returns or it will not compile; the delegate
/// itself returns nothing.
/// </summary>
public delegate void CurrentPixelScalingInfoDelegate(out double pixelSize, out double focalLength);
public delegate List<SegmentedObject> CurrentSegmentsDelegate();
public delegate void ControlValueChangedDelegate();
/// <summary>
/// Returns a bool and hands back three grayscale Emgu CV images, a zoom factor and a nullable
/// offset; stOffset can come back null, so callers must test it before use.
/// </summary>
public delegate bool CurrentStereoInfoRequestDelegate(double dist, enDistanceUnits distUnits, bool reset, out Emgu.CV.Image<Emgu.CV.Structure.Gray, byte> imageL, out Emgu.CV.Image<Emgu.CV.Structure.Gray, byte> imageR, out Emgu.CV.Image<Emgu.CV.Structure.Gray, byte> imageThR, out float zoomFact, out float? stOffset);
public delegate bool CurrentStereoSourceLiveDelegate();
public delegate void DataDeletedDelegate(enItemType type, Guid context);
public delegate void DeleteAllAvailableDelegate();
public delegate void DeleteElementDelegate(Logic_Control.ILogicEntity iLogicEntity, enLogicContainerType containerType);
public delegate void DeleteItemDelegate(IItem context);
public delegate void DeleteObjectAlarmBasisDelegate();
/// <summary>
/// Takes a start and end index and returns the tooltip text; with several handlers attached, only
/// the last one's string reaches the caller.
/// </summary>
public delegate string DeltaToolTipDelegate(int start, int end);
public delegate void DisplayCoordinatesChangedHandler(Object sender);
public delegate void DoubleClickSelectionDelegate();
public delegate void DropDownButtonOpenedDelegate(Object sender);
public delegate void DropDownStateChanged(int mode);
public delegate void EventInfoRequestDelegate();
public delegate void ExportDifferenceDelegate(ExportContainer_Base ec, string idShort, string idLong, float[] diff, double deltaTime, double firstTime, string units);
public delegate void ExportOrbitDelegate(BasePlot plotContext, enExportDataRequestType exportDataRequestType);
public delegate void ExportPathDelegate(BasePlot plotContext, enExportDataRequestType exportDataRequestType);
public delegate void ExportSpectrumDelegate(BasePlot plotContext, enExportDataRequestType exportDataRequestType);
public delegate void ExportTransientDelegate(BasePlot plotContext, enExportDataRequestType exportDataRequestType);
public delegate void ExportTrendDelegate(BasePlot plotContext, enExportDataRequestType exportDataRequestType);
public delegate void ExportWaveformDelegate(BasePlot plotContext, enExportDataRequestType exportDataRequestType);
public delegate void FileSelectedDelegate(string path);
public delegate void FolderSelectedDelegate(string directory);
public delegate AlarmOverlayCalculator GetAlarmOverlayCalculatorDelegate();

public delegate Bitmap GetContextForEmailDelegate();
/// <summary>
/// Returns an object array for point idx of data set iSet; the element types are whatever the
/// attached handler puts in, so callers must cast.
/// </summary>
public delegate object[] GetDataPointDelegate(int iSet, int idx);
public delegate MapManager GetMapManagerDelegate();
public delegate MotionMapCalculator GetMotionMapCalculatorDelegate();
public delegate MotionMapCalculator_Uncal GetMotionMapCalculatorDelegate_Uncal();
public delegate IItem GetNavigationContextDelegate();
public delegate PhaseMapCalculator_Uncal GetPhaseMapCalculatorDelegate_Uncal();
public delegate RecordingProperties GetRecordingPropertiesDelegate();
public delegate void GiveUpFocusDelegate();
public delegate void HierarchyChangedDelegate(Guid context);
public delegate void HierarchyItemCreatedDelegate(Guid context);
public delegate void HierarchyItemDeletedDelegate(Guid context);
public delegate void ImageSaveDelegate(Bitmap img, bool saveToReport);
public delegate bool InUpdateScalingDelegate();
public delegate void InfoButtonPressedDelegate();
public delegate void ItemListSelectedDelegate(List<IItem> selection);
public delegate void ItemSelectedDelegate(IItem selection, IItem rootItem);
public delegate void ItemsDroppedDelegate(IItem context, enItemActionType actionType);
public delegate void JobCreatedDelegate(IItem job);


public delegate void KeyDelegate(Keys key, Keys modifier);
public delegate void LayoutChangeDelegate(Object oSender, LayoutChange type, Object hint);
/// <summary>
/// Returns a BasePlot chosen from roi, type and layout; forceOpen and keepOpen are passed through
/// for the handler to act on.
/// </summary>
public delegate BasePlot LocatePlotDelegate(Roi roi, PlotType type, PlotOrientation layout, bool forceOpen, bool keepOpen);
public delegate void MaximizeRecordingStateChangeDelegate(bool enabled);
public delegate void MainButtonClickedDelegate();
public delegate bool ManageLicenseDelegate();
/// <summary>
/// The bool return and the three out values lines, text and hide all come from the handler, which
/// must set each out value on every path before returning.
/// </summary>
public delegate bool MeasurementOverlayNotifyDelegate(object oSender, MeasurementOverlay.OverlayUpdates type, object oInfo, out int lines, out string[] text, out bool hide);
public delegate void MicrocursorDlgDisplayDelegate(Form parentForm);
public delegate void MiddlePaneDoubleClickDelegate(IItem selection);
public delegate void MotionMapStateChangeDelegate(bool enabled, bool forceRecalc = false);
public delegate void MotionMapStateChangeDelegate_Uncal(bool enabled, bool forceRecalc = false);

public delegate void MultipleItemsSelectedDelegate(List<IItem> selectedItems);

public delegate void NewDataAvailableDelegate(enItemType type, Guid context);

public delegate void NotifyLicenseChangeDelegate(bool forceClose);
/// <summary>
/// Only the first four arguments are required: roiAction defaults to Remove and every XML string
/// after it defaults to null. A call giving only newFilename, recProps, newFilterInfo and
/// newAnalysisSettingsXML therefore passes Remove and seven null XML strings.
/// </summary>
public delegate void OpenNewRecordingDelegate(string newFilename, out RecordingProperties recProps, FilterInfo newFilterInfo, string newAnalysisSettingsXML, enRoiAction roiAction = enRoiAction.Remove, string newRoiXml = null, string newAnnotXml = null, string newAmpRegXml = null, string newMapRegXml = null, string newMapRegUncalXml = null,  string newDistMarkXml = null, string newSegObjXml = null);
public delegate void OptionsRequestedDelegate();
public delegate void OrbitDisplayDelegate();

public delegate void OrbitPlotCloseDelegate();
public delegate void PathPlotCloseDelegate();
public delegate void PathPlotDisplayDelegate();
public delegate Boolean PerformValidationDelegate(IItem selection, IItem rootItem);
public delegate void PhaseMapStateChangeDelegate(bool enabled, bool forceRecalc = false);

public delegate void PlotExpandedDelegate(PlotType type, bool expanded, enDirection direction);
/// <summary>
/// doClear defaults to false, so a bare call sends false.
/// </summary>
public delegate void PlotPanelStateChangeDelegate(bool doClear = false);


/// <summary>
/// The attribute only silences a code-analysis rule and has no effect at run time; ptIdx and value
/// are nullable, so each can be sent as null on its own.
/// </summary>
[SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes", Justification = "<Pending>")]
public delegate void PointSyncRequestHandler(object sender, int? ptIdx, float? value);

public delegate void PlotSavedDelegate(string savedFile, bool saveToReport);
public delegate void PlotWindowClosedDelegate(PlotType plotType);
/// <summary>
/// Returns a single enResult for the whole list of ROIs rather than one per ROI.
/// </summary>
public delegate enResult ROIDefinedDelegate(List<Roi> listROIs);
public delegate void RefreshPlotsDelegate(Roi roi, enPlotRefreshReason reason);
public delegate void RefreshStereoImageDelegate();
public delegate void RemoveAllAvailableDelegate();
public delegate void RemoveAllInfoDelegate();
public delegate void RemoveSensorDelegate(SensorBase sensor, enLogicContainerType containerType);

public delegate void RenameRecordingDelegate(string newFilename, out RecordingProperties recProps);
public delegate void ResetPreferencesDelegate();

public delegate void ReturnToLiveDelegate();
public delegate void SaveCompositeCascadePlotImageDelegate(enSaveImageType saveType, BaseCascadePlot sender);
public delegate void SaveCompositePlotImageDelegate(enSaveImageType saveType, BasePlot sender, enPlotSavePurpose savePurpose);
public delegate void SetCopyBufferItemsDelegate(List<IItem> copyBufferItems, enItemActionType type);
public delegate void SetCopyROIsBufferDelegate(IItem sourceItem, String roiXML);

public delegate void SetDragDropBufferContentDelegate(BufferContent content);
public delegate void SetFilterCopyBufferDelegate(IItem sourceItem, FilterInfo filterInfo);
public delegate void SetWaveformPhaseReference(WaveformPlot wfPlot, double frequency, double zeroAngle);
public delegate void SettingsButtonPressedDelegate();
public delegate void SetupOptionsRequestedDelegate();
public delegate void SharedPreferencesChangedDelegate();
public delegate void ShowContextMenuDelegate(Object sender);
public delegate void ShowPlotImageDelegate();
public delegate void SimpleCallbackDelegate();

public delegate void SpanEventDelegate(Object sender, int startFrame, int stopFrame);
public delegate void SpecifyValueRequestDelegate();
public delegate void SpectrumDisplayDelegate();
public delegate void SpectrumPlotCloseDelegate();
public delegate void SpeedChangedEventDelegate(int speedIndex);
public delegate void StopPlaybackRequestDelegate();
/// <summary>
/// Takes non-nullable bounds, unlike the export span delegate below, whose start and end may be
/// null.
/// </summary>
public delegate void SynchronizeAmplificationSpanDelegate(Double start, Double end);
/// <summary>
/// Nullable start and end let either bound be sent as null independently.
/// </summary>
public delegate void SynchronizeExportSpanDelegate(Double? start, Double? end);
public delegate string ToolTipTextSourceDelegate();
public delegate void ToolTipUpdateDelegate(Object sender, string tipText, Point tipCoord);
public delegate void TopFreqChangedDelegate(TopFreqContainer tfc);
public delegate void TopFreqSelectedDelegate(TopFreqContainer tfc);

public delegate void TransientPlotCloseDelegate();
public delegate void TransientPlotDisplayDelegate();
public delegate void TrendDisplayDelegate();
public delegate void UpdateFilePropertiesDelegate(RecordingProperties recProps);
public delegate void UpdateGridOptionsDelegate(Color gridColor, int gridSize);
/// <summary>
/// Takes seventeen positional parameters, two of them with leading underscores kept as named.
/// Adding, removing or reordering one changes every handler and every call site, since a method
/// only binds when its parameter list matches.
/// </summary>
public delegate void UpdatePlotPreferencesDelegate(structAmpUnits ampunits, enUnitMode[] unitModes, bool autoPeakLoc, bool harmSpecCursor, int numHarmCursor, bool autoscale, bool displayMicrocursorMsg, bool limOrbitRevs, float revsLimit, bool limOrbitSpec, bool limTransSpec,
                                                    bool wfrmTimeRevs, bool specFreqOrders, bool specLogAmpl, bool _specDecibelAmpl, float _decibelRef, bool showLegend);
public delegate void UpdateScalingDelegate();
public delegate void UpdateSharedPreferencesDelegate();
public delegate void UpdatingAcqPropertiesDelegate(RecordingProperties rp);
public delegate void UpdatingDialogDisplayedDelegate();
public delegate void UserContextMenuDelegate();
public delegate void WaveformDisplayDelegate();
public delegate void WaveformPlotCloseDelegate();
public delegate void WritePreferencesDelegate();
}
