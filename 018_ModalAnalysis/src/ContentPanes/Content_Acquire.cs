/*
 * Runs the acquisition pane: it shows the live camera image and measurement locations, then
 * collects averaged samples, each a DAQ record paired with a camera recording cut to the matching
 * frames. A sample starts on the UI thread in CollectNextSample. It passes through StartDaqAcq, an
 * optional fan-stop wait and DoStartDaqAcq on background threads, and ends in DaqAcquire, which
 * arms the DAQ, works out the frame range for the feed type and calls SaveSampleRecording to store
 * the recording and refresh plots. These threads share _runState, _acqAvgSampleCount and the
 * project's ModalDataContainer, poll flags set by buttons, and reach the UI only through Invoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Runtime;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Emgu.CV;
using Emgu.CV.Structure;
using QUAVIREX.Common.UI;
using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Calculations;
using LorraRex;
using ModalAnalysis;
using QUAVIREX.Shared.Controls;
using ImageAccess;
using IxveTo.Sdk;
using MelvaLia;
using ModalAnalysis.CameraSupport;
using ModalAnalysis.DaqSupport;
using System.Diagnostics.Contracts;
using DaqDevice = QUAVIREX.Modal.Structs.DaqDevice;
using System.Threading.Tasks;
using QUAVIREX.Shared.Controls.StereoCal;
using System.Numerics;
using NAudio.Wave;

namespace ModalAnalysis.ContentPanes
{
	/// <summary>
	/// Also acts as the DAQ callback target: DaqAcquire passes this pane to _daqHW.AcquireData, and
	/// InitializeDaqHardware registers OnDaqAcqStateChanged with the DAQ singleton. Camera frames
	/// and camera loss arrive through the base class overrides NewCameraImage and LostCamera.
	/// </summary>
	public class Content_Acquire : Content_CameraBase, IDaqAcquire
	{
		/// <summary>
		/// Status strip background used only in the Ready state; the other states use system or
		/// named colours set in SetRunState.
		/// </summary>
		private static Color READY_COLOR = Color.FromArgb(177, 214, 240);

		/// <summary>
		/// Positions of the channel arrays in the list returned by _daqHW.GetData: 0 stimulus, 1
		/// sync (also counted for tach pulses in DaqAcquire), 2 sensor. SaveSampleRecording files
		/// them under the project's stimulus and reference channel numbers; Readback is not read
		/// here.
		/// </summary>
		private enum ChannelIndex
		{
			Stimulus = 0,
			Sync,
			Sensor,
			Readback
		}

		/// <summary>
		/// Disabled is idle between series and Ready is idle between samples. FanStopWait covers
		/// the fan-stop delay. Armed and FanStopped both mean the DAQ waits for a trigger and share
		/// one case in SetRunState and UpdateAcqControls. Triggered follows the DAQ's trigger
		/// message. PreDownload holds a sample while the user previews it before download.
		/// </summary>
		public enum RunState
		{
			Disabled = 0,
			Ready,
			FanStopWait,
			FanStopped,
			Armed,
			Triggered,
			PreDownload
		}

		/// <summary>
		/// Selects whether GetNextFileName searches the project directory or the recording
		/// directory.
		/// </summary>
		public enum enModalFileType
		{
			Project = 0,
			Recordings,
		}

		/// <summary>
		/// Created anew for every sample in CompleteStartDaqAcq; runs DaqAcquire.
		/// </summary>
		private Thread _daqAcqThread;						// subsystem acquisition thread
		/// <summary>
		/// Shared by the UI and the DAQ thread. DaqAcquire sets Active for its lifetime and stores
		/// any configuration exception in Error. CancelRequested is raised by the end button,
		/// LostCamera or CancelDaqAcquire and cleared when DaqAcquire finishes.
		/// </summary>
		private ThreadControlBlock _daqAcqThreadCtl;		// controls daq subsystem acquisition thread
		/// <summary>
		/// Samples kept so far, and also the 1-based position of the newest ModalRecord in
		/// ModalDataContainer. Every path that drops a sample removes index count-1 before
		/// decrementing, e.g. dropping the third sample removes entry 2 and leaves a count of 2.
		/// </summary>
		private int _acqAvgSampleCount;						// total number of samples collected for average
		private ImageFileAccess _imageFileAccess;			// access for image file
		private RecordingProperties _recProps;				// recording's properties
		private DateTime _collectEndTime = DateTime.MinValue;	// time Collected end time
		private DateTime _writeEndTime = DateTime.MinValue;		// time file write ended
		private DateTime _acquisitionEndTime = DateTime.MinValue;	// time state changed to acquisition end
		/// <summary>
		/// Baseline for the five-second fan settle wait in DoFanStop; DateTime.MinValue when the
		/// fans were already off and no wait was needed.
		/// </summary>
		private DateTime _fanStopReqTime = DateTime.MinValue;	// time fans were stopped in attempt to eliminate error in frameitnearoundcirc
		/// <summary>
		/// Set when the DAQ reports AcqMessage.Completed, and reset to MinValue at the start of
		/// each sample in DoStartDaqAcq.
		/// </summary>
		private DateTime _daqCompleteTime = DateTime.MinValue;	// time at completion of daq read
		private string _recordingDirectory;					// name of base recording storage directory
		private string _projectDirectory;					// name of base project storage directory
		private DaqHardware _daqHW;							// interface to ni daq
		private string _sessionSavePath;					// session save path
		private MeasLocEditorPanel _measLocEditor;			// measurement location editor panel
		private int _inputWidthVScrollBar;					// width of file controls panel if show vscroll bar
		private int _inputWidthNoVScrollBar;				// width of file controls panel if don't show vscroll bar
		private string _lastRecording;						// name of most recently recorded recording
		private ProcessDisplacement _dispCalcs;				// displacement calculator instance
		private StereoDispCalcs _stereoDispCalcs;			// for stereo-specific calcs (like back-project points)
		private Analysis_Waveform _plotWfrm;				// waveform plot
		private Analysis_FRF _plotFrf;						// forced response plot
		private Analysis_Coherence _plotCoh;				// coherence plot
		/// <summary>
		/// Trigger position reported through OnDaqAcqStateChanged, counted in DAQ samples.
		/// DaqAcquire divides it by the project's UpsampleFactor to get a frame index, e.g. 5000 /
		/// 10 = 500. It is reset to 0 before each sample.
		/// </summary>
		private int _triggerIdx;							// index of image which triggered
		private MeasurementStruct _activePlotWfrmMeasurement;	// single measurement selected on wfrm plot, if any
		private DateTime _loadProjectStart;					// time project load started - for determining good window for save setup
		/// <summary>
		/// Set just before an asynchronous camera activation. Whichever of CompleteLoadProject,
		/// CompleteInitializeAcquisition or CollectNextSample runs next clears it and calls
		/// CompleteCameraActivation, so that step runs once per activation.
		/// </summary>
		private bool _completeActivation;					// activate camera before project load complete

		// dialogs and supporting state vars
		private Thread _waitForProcessingThread;
		/// <summary>
		/// Handshake with the FeedMA shim's recording processing. ProcessingNewRecordingStart sets
		/// _processingNewRecordingActive and shows this dialog on a helper thread, whose modal
		/// result lands in _processingNewRecordingResult. SaveSampleRecording polls both fields
		/// until the end event and the dialog result have arrived.
		/// </summary>
		private UpdatingCameraDlg _processingNewRecordingDlg;
		private bool _processingNewRecordingActive;
		private DialogResult _processingNewRecordingResult;
		/// <summary>
		/// Per camera, whether the current frame batch's buffer has already been handed to a queue
		/// or to the stereo pair. The first consumer takes the pooled buffer itself and later ones
		/// take copies; buffers still unclaimed go back to the pool at the end of NewCameraImage.
		/// </summary>
		private bool[] _bufferQueued;
		private DateTime[] _imageTime;				// captured times of 'live' stream
		/// <summary>
		/// Non-modal warning shown when frame sizes don't match; at most one exists until its
		/// FormClosed handler clears this field.
		/// </summary>
		private CameraDataInconsistentDlg _badDataPopup;		// topmost popup waiting for notification from hardware
		private bool _badDataReported;						// flag for reporting if camera stream has inconsistent data
		private bool _initFwUpdate;							// flags if next update is to check for firmware update
		private bool _poweringDown;							// flags if next update is being handled because we are powering down
		private bool _keepStereoUncal;						// flags if we should keep the uncalibrated stereo recording
		/// <summary>
		/// Current acquisition state; this class writes it through SetRunState, which also
		/// refreshes the status strip and buttons.
		/// </summary>
		public RunState _runState;
		/// <summary>
		/// Copied from the auto-sample switch when each sample starts; buttonEndAcq_Click uses it
		/// to request a cancel while an automatic series is between DAQ passes.
		/// </summary>
		private bool _autoAcqInProgress;
		/// <summary>
		/// Runs DoStartDaqAcq. StartDaqAcq creates it but leaves starting it to DoFanStop when the
		/// camera has a fan, so the DAQ is armed only after the fans have been stopped.
		/// </summary>
		private Thread _startDaqAcqThread;
		private bool _adjustingTrigger;
		private DownloadRecording _downloadDlg;
		private RotateRecordingProcessing _rotateDlg;
		private string _downloadInfoPath;
		/// <summary>
		/// Outcome flags for one DaqAcquire pass, reset at its start. A hard error (unusable frame
		/// range, failed save) or a user cancel (declined download, end button) sends the final
		/// step through buttonEndAcq_Click instead of continuing an automatic series.
		/// </summary>
		private bool _daqAcqHardError;
		private bool _daqAcqUserCancel;
		/// <summary>
		/// _preDownloadActive holds SaveSampleRecording in a polling loop while the user previews a
		/// sample. The download and discard buttons clear it, and discard also clears
		/// _saveRecording so the sample is dropped.
		/// </summary>
		private bool _preDownloadActive;
		private bool _saveRecording;
		/// <summary>
		/// Frame range for the FeedMA manual save, computed in DaqAcquire in the feed's frame
		/// numbering and passed to TriggerManualSave.
		/// </summary>
		private int _startFrameMA;
		private int _endFrameMA;
		private GenericProcessingDlg _measLocCalcProgressPopup;

		// acquisition button positions
		private int _acqBtnY;
		/// <summary>
		/// X positions for a row of three buttons (left, middle, right) and a row of two (left,
		/// right), computed in panelAcqControls_Resize and applied in UpdateAcqControls.
		/// </summary>
		private int _acqBtnX_3L;
		private int _acqBtnX_M;
		private int _acqBtnX_3R;
		private int _acqBtnX_2L;
		private int _acqBtnX_2R;

		/// <summary>
		/// Sound card output for shaker excitation, created on first use and reused for later
		/// samples. _playbackReader keeps the current file open during playback and is disposed
		/// when the next one replaces it.
		/// </summary>
		private NAudio.Wave.WaveOutEvent outputDevice;
		private AudioFileReader _playbackReader;

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitContMainVert;
		private System.Windows.Forms.Panel panelImage;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Label labelFullWindow;
		private System.Windows.Forms.Label labelFullImage;
		private System.Windows.Forms.Label labelCenterImageCameraSetup;
		private System.Windows.Forms.SplitContainer splitContCamVert;
		private System.Windows.Forms.TabControl tabCtrlCamPlot;
		private System.Windows.Forms.TabPage tabCamera;
		private System.Windows.Forms.TabPage tabPlots;
		private System.Windows.Forms.Label labelSampleCount;
		private System.Windows.Forms.Button buttonEndAcq;
		private System.Windows.Forms.Button buttonDiscardSample;
		private System.Windows.Forms.Panel panelAcqControls;
		private System.Windows.Forms.Label labelCenterImageDaqSetup;
		private System.Windows.Forms.Button buttonCollectNextSample;
		private System.Windows.Forms.Panel panelMLocs;
		private System.Windows.Forms.Panel panelCtrlCamera;
		private System.Windows.Forms.Label labelMeasurementLocations;
		private System.Windows.Forms.SplitContainer splitContPlotsVert;
		private System.Windows.Forms.Panel panelPlotOptions;
		private System.Windows.Forms.Label labelPlotType;
		private System.Windows.Forms.ComboBox comboPlotType;
		private System.Windows.Forms.Panel panelPlots;
		private System.Windows.Forms.Panel panelStatus;
		private System.Windows.Forms.Label labelStatus;
		private DevExpress.XtraEditors.ToggleSwitch toggleSwitchAutoAcq;
		private DevExpress.XtraEditors.ToggleSwitch toggleSwitchAcqSound;
		private System.Windows.Forms.CheckBox checkBoxApplyWindow;
		private System.Windows.Forms.Button buttonDownloadRecording;
		private DevExpress.XtraEditors.ToggleSwitch toggleSwitchPreviewImpact;
		private System.Windows.Forms.Label labelWindow;
		private System.Windows.Forms.Button buttonAdjustWindow;
		private System.Windows.Forms.Label labelAutoAcq;
		private System.Windows.Forms.Label labelPreviewImpact;
		private System.Windows.Forms.Label labelAcqSound;

		#endregion

		public Content_Acquire(LorraRex.QUAVIREX_log logger, MainModalForm mainForm, AppSettingsShared appSettingsShared, AppSettingsModal appSettingsModal) : base(logger, mainForm, appSettingsShared, appSettingsModal)
		{
			// Designer controls must exist before the splitter distance and the placeholder panels
			// below are read.
			this.InitializeComponent();

			DateTime build = QUAVIREX.Shared.Controls.BuildInfo.GetBuildDate(Assembly.GetExecutingAssembly());
			string strBuildDate = build.ToShortDateString() + " " + build.ToShortTimeString();

			this.Shown += Content_Acquire_Shown;

			_inputWidthVScrollBar = this.splitContMainVert.SplitterDistance;
			_inputWidthNoVScrollBar = _inputWidthVScrollBar - SystemInformation.VerticalScrollBarWidth;
			_daqAcqThread = null;
			_daqAcqThreadCtl = new ThreadControlBlock();
			_imageFileAccess = new ImageFileAccess();

			// initialize the media display
			_imageProvider = new QUAVIREX.Shared.Controls.ImageProvider();
			// The measurement location editor takes the bounds of the designer placeholder
			// panelMLocs, which is then removed from the camera panel.
			_measLocEditor = new MeasLocEditorPanel(_logger, _imageProvider, true, false);
			_measLocEditor.Location = this.panelMLocs.Location;
			_measLocEditor.Size = this.panelMLocs.Size;
			_measLocEditor.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			_measLocEditor.RoiDefinedResult += new MeasLocEditorPanel.RoiDefinedResultHandler(_measLocEditor_RoiDefinedResult);
			panelCtrlCamera.Controls.Add(_measLocEditor);
			panelCtrlCamera.Controls.Remove(panelMLocs);
			_measLocEditor.AutoAdjustHeight = false;
			_measLocEditor.AutoScroll = true;

			// The waveform, FRF and coherence plots all fill panelPlots and start hidden;
			// comboPlotType_SelectedIndexChanged shows one at a time. The waveform plot's
			// selection and visibility drive the input window controls.
			_plotWfrm = new Analysis_Waveform(logger, true);
			_plotWfrm.Dock = DockStyle.Fill;
			panelPlots.Controls.Add(_plotWfrm);
			_plotWfrm.Visible = false;
			_plotWfrm.MeasurementSelectionChanged += _plotWfrm_MeasurementSelectionChanged;
			_plotWfrm.VisibleChanged += _plotWfrm_VisibleChanged;

			_plotFrf = new Analysis_FRF(logger, true);
			_plotFrf.Dock = DockStyle.Fill;
			panelPlots.Controls.Add(_plotFrf);
			_plotFrf.Visible = false;

			_plotCoh = new Analysis_Coherence(logger, true);
			_plotCoh.Dock = DockStyle.Fill;
			panelPlots.Controls.Add(_plotCoh);
			_plotCoh.Visible = false;

			// initialize the preview control
			_imageControl = new QUAVIREX.Shared.Controls.ImageControl(logger, _measLocEditor.OnROIDefined, (RefreshPlotsDelegate)null, MainModalForm.AppId, false);
			// The image control forwards ROI definitions to the editor, and the editor is then
			// given the control, so both work on one display.
			panelImage.Controls.Add(_imageControl);

			// associate _measLocEditor with _imageControl - access to graphics in ReDrawImage, etc.
			_measLocEditor.SetImageControl(_imageControl);

			_imageControl.ApplicationType = enApplication.Modal;				// define this as modal app
			_imageControl.RoiColors = MainModalForm.GetRoiColors();				// Modal-specific ROI colors
			_imageControl.ShowRoiState = false;									// suppress display of ROI statistics
			_imageControl.ShowRoiProperties = false;							// suppress display of ROI properties
			_imageControl.EnableROI(enROIMode.Hide, false);						// disable normal ROI drawing by mouse
			_imageControl.AllowPlots = false;									// inhibit simple plots
			_imageControl.AllowSaturation(true);								// allow saturation
			_imageControl.CenterImageControls = true;							// don't need cut controls, ROI info, etc
			_imageControl.AllowMaxZoom = true;									// allow images to scale beyond 100%
			_imageControl.AllowThresholdMapping = true;							// allow user to map in/out colors
			_imageControl.AllowThresholdMappingEditing = true;					// allow threshold-mapped image to be edited
			_imageControl.AllowStereo = false;									// don't allow analysis for stereo recordings - for now
			_imageControl.SubImageDisplay = Rectangle.Empty;
			_imageControl.NeedThresholdImage += new ImageControl.GetThresholdImageHandler(ImageControl_NeedThresholdImage);
			_imageControl.ThresholdChanged += new ImageControl.ThresholdChangedHandler(ImageControl_ThresholdChanged);
			_imageControl.AnnotationContainer.CurrentStereoSourceLiveHandler = OnStereoSourceLiveRequest;
			_imageControl.AnnotationContainer.RefreshStereoImageHandler = OnRefreshStereoImage;
			_imageControl.AnnotationContainer.CurrentStereoInfoRequestHandler = OnCurrentStereoInfoRequest;
			_imageControl.AnnotationContainer.AllowRoiUnhide = false;

			_imageControl.AllowROIMode = true;							// allow user to create or modify ROIs
			_imageControl.AllowShaftROIs = false;						// prohibit user from defining shaft ROIs
			_imageControl.AllowTransientROIs = false;					// prohibit user from defining transient ROIs across frames

			// initialize quantities for image download
			_recordingDirectory = MainModalForm.GetAppSettingsModal().ModalProjectDirectory;
			_projectDirectory = _appSettingsModal.ModalProjectDirectory;

			_imageControl.SharedSettings = _appSettingsShared;

			// initialize the circular buffer queued flags
			_bufferQueued = new Boolean[(int)PointGreyModalFeed.MaxCameras];
			// Both per-camera arrays are indexed by the camera's position in the frame batch
			// passed to NewCameraImage, up to the feed's maximum camera count.
			_imageTime = new DateTime[(int)PointGreyModalFeed.MaxCameras];

			// initialize the displacement calculator
			_dispCalcs = new ProcessDisplacement(logger);
			_dispCalcs.Invisibility = true;

			_stereoDispCalcs = new StereoDispCalcs(_logger);
		}

		/// <summary>
		/// The input window controls are only offered while the waveform plot is showing.
		/// </summary>
		private void _plotWfrm_VisibleChanged(object sender, EventArgs e)
		{
			SetInputWindowControlsVisibility();
		}

		/// <summary>
		/// Tracks a single selected measurement. Any selection other than exactly one displayed
		/// measurement, e.g. two curves, clears _activePlotWfrmMeasurement and hides the window
		/// controls.
		/// </summary>
		private void _plotWfrm_MeasurementSelectionChanged(object sender, EventArgs e)
		{
			ModalPlot_Wfrm wfrmPlot = (ModalPlot_Wfrm)sender;

			if (wfrmPlot != null)
			{
				_activePlotWfrmMeasurement = null;

				MeasurementStruct[] ml = wfrmPlot.DisplayedMeasurements;
				if (ml != null && ml.Length == 1)
				{
					_activePlotWfrmMeasurement = ml[0];
				}

				SetInputWindowControlsVisibility();
			}
		}

		/// <summary>
		/// Shows the Window label, Apply box and Adjust button only when every condition holds. The
		/// project uses impact input with a custom input window, the waveform plot is visible, one
		/// measurement is selected, and its parent is a DAQ measurement location. Any failed check
		/// leaves all three hidden.
		/// </summary>
		private void SetInputWindowControlsVisibility()
		{
			labelWindow.Visible = false;
			checkBoxApplyWindow.Visible = false;
			buttonAdjustWindow.Visible = false;

			if (_project == null || _project.InputMode != InputMode.Impact ||
				_project.ModalTemplate.WindowProperties.InputWindowType != InputWindowType.Custom)
			{
				return;
			}

			if (!_plotWfrm.Visible)
				return;

			if (_activePlotWfrmMeasurement == null)
				return;

			// Looks up the selected measurement's parent among the project's locations; optical
			// locations never qualify.
			foreach (MeasurementLocationStruct mLoc in _project.MeasurementLocations)
			{
				// look for the measurement location that is the give measurement's parent
				if (mLoc.Id == _activePlotWfrmMeasurement.ParentId && mLoc.ItemType == ItemType.DaqMeasurementLocation)
				{
					labelWindow.Visible = true;
					checkBoxApplyWindow.Visible = true;
					buttonAdjustWindow.Visible = true;

					return;
				}
			}
		}

		#region Entry point properties / methods

		public override string SourceName
		{
			get { return "Content_Acquire"; }
		}

		public override string SourceAbbrev
		{
			get { return "mdlCAcq"; }
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Any ROI edit, whatever its result, reprocesses the project's changed measurement
		/// locations.
		/// </summary>
		private void _measLocEditor_RoiDefinedResult(object sender, enResult result)
		{
			ModalDisplacement.ProcessChangedMeasurementLocations(_project);
		}

		/// <summary>
		/// On first display the image area is laid out and the pane starts Disabled, which also
		/// sets the status text and buttons.
		/// </summary>
		private void Content_Acquire_Shown(object sender, EventArgs e)
		{
			this.panelImage_Resize(this, null);
			this.SetRunState(RunState.Disabled);

			SetInputWindowControlsVisibility();
		}

		#endregion

		#region IDaqAcquire Implementation

		/// <summary>
		/// Binds the DAQ singleton to this pane. Returns false only when no project is loaded,
		/// though _daqHW is assigned even then. For the NiDaqMx9185 hardware type with an
		/// incomplete acquisition, it first shows the DAQ init dialog modally; its result is not
		/// checked here.
		/// </summary>
		bool InitializeDaqHardware()
		{
			_daqHW = DaqHardware.Instance;

			if (_project == null)
				return false;

			if (DaqHardware.Instance.DaqHwType == DaqHW.NiDaqMx9185 && !_project.AcquisitionComplete)
			{
				DaqInitDlg dlg = new DaqInitDlg(_project, _logger);
				dlg.ShowDialog(_mainForm);
			}

			// From here on the DAQ reports state changes through OnDaqAcqStateChanged.
			_daqHW.SetDelegates(OnDaqAcqStateChanged);

			return true;
		}

		/// <summary>
		/// Called by the DAQ layer. It records the trigger index when a trigger is reported and
		/// forwards every state to the camera feed; without a feed nothing is forwarded.
		/// </summary>
		public void OnDaqAcqStateChanged(ModalDaqAcqState state, bool triggered, int trigIdx)
		{
			if (triggered)
				_triggerIdx = trigIdx;

			if (_feedMgr.Feed != null)
			{
				// In playback mode the DataComplete state is delayed 200 ms before it reaches the
				// feed.
				if (_project.ModalTemplate.InputMode == InputMode.Playback && state == ModalDaqAcqState.DataComplete)
				{
					Thread.Sleep(200);
					// in case file-based recording halted early
				}

				_feedMgr.Feed.SetDaqAcqState(state);
			}
		}

		#endregion IDaqAcquire Implementation

		#region IMainModelessObserver Implementation

		#region Entry Point Event Handlers Called from MainModalForm

		public override void UpdateLensSet(List<float> allowedFocalLengths)
		{
		}

		/// <summary>
		/// Reports the project's focal length; without a project it returns false with 0.
		/// </summary>
		public override bool GetFocalLength(out float focalLength)
		{
			if (_project != null)
			{
				focalLength = (float)_project.ModalTemplate.FocalLength;
				return true;
			}

			focalLength = 0.0F;
			return false;
		}

		public override void UpdateCameraSetupOptions(bool stereo)
		{
		}

		/// <summary>
		/// Returns false, keeping the pane, while a project holds stored samples but the
		/// acquisition isn't completed. Otherwise it saves the thresholds, into the recording
		/// fields for a complete acquisition or the live fields when not. It then closes any active
		/// annotation, reprocesses locations and saves the project. Every path that returns true
		/// detaches the feed and stops the image threads, with or without a project.
		/// </summary>
		public override bool ChangingContext(bool appClosing = false)
		{
			if (_project != null && _projectLoaded)
			{
				if (_project.HasStoredData && !_project.AcquisitionComplete)
				{
					// acquistion not complete => cannot change context
					MessageBox.Show(_mainForm, $"Please click {this.buttonEndAcq.Text} to finish the current acquisition.", "Acquisition In Progress");
					return false;
				}

				ForceFastecCameraIdle();
				UnsubscribeFeedEvents();

				if (_project.HasStoredData && _project.AcquisitionComplete)
				{
					_project.ModalTemplate.AcquisitionProperties.RecThresholdLow = _thresholdLow;
					_project.ModalTemplate.AcquisitionProperties.RecThresholdHigh = _thresholdHigh;
					_project.ModalTemplate.AcquisitionProperties.RecThresholdSetBy = (int)_thresholdSetBy;
				}
				else
				{
					_project.ModalTemplate.AcquisitionProperties.ThresholdLow = _thresholdLow;
					_project.ModalTemplate.AcquisitionProperties.ThresholdHigh = _thresholdHigh;
					_project.ModalTemplate.AcquisitionProperties.ThresholdSetBy = (int)_thresholdSetBy;
				}

				if (_imageControl != null && _imageControl.AnnotationContainer != null)
				{
					_imageControl.AnnotationContainer.ActivateAnnotation((Annotation)null);
				}

				ModalDisplacement.ProcessChangedMeasurementLocations(_project);
				_project.Save(this);
			}

			_feedMgr.DetachFromFeed();
			StopImageThreads();

			return true;
		}

		/// <summary>
		/// Switches the pane to a project. It detaches from the feed if attached, clears ROIs and
		/// the change list, and refreshes the plots only when the project object differs. If any
		/// associated recording can't be reached, _project becomes null and the pane shows the
		/// create-or-open message. A project with stored data shows its first recording and
		/// finishes at once; otherwise the camera is activated and CompleteLoadProject runs as its
		/// callback.
		/// </summary>
		public override void LoadProject(ModalProjectStruct project)
		{
			this._projectLoaded = false;
			this.ResetShownEvent();

			if (_feedMgr.ActivePane != null)
			{
				_feedMgr.DetachFromFeed();
			}

			_sessionSavePath = null;
			_imageControl.ClearROIs();

			if (_project != null && _project.HasStoredData)
			{
				_imageControl.ClearImage();
			}

			MeasLocChangeManager.Instance.ClearChangeList();

			// Compared before _project is overwritten, so reloading the same object leaves the
			// plots as they are.
			if (_project != project)
			{
				_plotWfrm.UpdateDisplay(project);
				_plotFrf.UpdateDisplay(project);
				_plotCoh.UpdateDisplay(project);
			}

			_project = project;

			// verify that project recording directories exist - new Project has none, but there may be a problem with the directory name
			bool linksValid = true;

			// Stops at the first recording that fails CheckRecordingAccess; one failure rejects
			// the whole project.
			List<string> associatedRecordings = _project.GetAssociatedRecordings();
			foreach (string recName in associatedRecordings)
			{
				if (!CheckRecordingAccess(recName))
				{
					// problem accessing recording 
					linksValid = false;
					break;
				}
			}

			if (!linksValid)
			{
				string dName = Path.GetFileNameWithoutExtension(project.FileName);

				MessageBox.Show(_mainForm, "Unable to access one or more recordings associated with project " +
					dName + ".", "Unable to Open Project", MessageBoxButtons.OK, MessageBoxIcon.Error);

				_project = null;
			}

			// Lays out the control strip now; with _project null, UpdateAcqControls inside it
			// hides the strip.
			panelAcqControls_Resize(null, null);

			if (_project == null)
			{
				splitContMainVert.Visible = false;
				labelFullWindow.Text = Properties.Resources.CreateOrOpenProject;
				labelFullWindow.Visible = true;
				this.Invalidate();
				this.Update();
				return;
			}

			this.SetRunState(RunState.Disabled);

			// Repeats the layout once the state is Disabled; it recomputes switch and button
			// positions, which depend on the project's camera type.
			panelAcqControls_Resize(null, null);

			labelFullWindow.Visible = false;
			splitContMainVert.Visible = true;

			// set up the UI from the project
			toggleSwitchAutoAcq.IsOn = _project.ModalTemplate.PlotProperties.AutoAcquisition;
			// The preview switch is the inverse of the stored AutoMxDownload setting;
			// toggleSwitchPreviewImpact_Toggled writes it back inverted.
			toggleSwitchPreviewImpact.IsOn = !_project.ModalTemplate.PlotProperties.AutoMxDownload;
			toggleSwitchAcqSound.IsOn = _project.ModalTemplate.PlotProperties.AcquisitionSoundEffects;
			SetPreviewImpactToggleStatus();
			SetAcqSoundToggleStatus();

			// Only Freq_Phase selects the FRF entry (1); any other preference, Coherence included,
			// loads as the time plot (0).
			comboPlotType.SelectedIndex = _project.ModalTemplate.PlotProperties.LiveDisplayPlotPreference == PlotPreference.Freq_Phase ? 1 : 0;

			// Orientation
			_frameOrientation = ModalHelpers.ToCommonFrameOrientation(_project.ModalTemplate.AcquisitionProperties.FrameOrientation);
			_measLocEditor.ImageOrientation = _project.ModalTemplate.AcquisitionProperties.FrameOrientation;

			// set up various lenses/default distance
			_imageControl.SetDefaultDistance(_project.ModalTemplate.DefaultDistance, ModalHelpers.ToCommonDistanceUnit(_project.ModalTemplate.DistanceUnit));

			EnableThresholdingAndSaturation();
			// Stereo projects can't draw ROI arrays.
			_imageControl.AllowRoiArray = !_project.IsStereo;

			if (_project.HasStoredData)
			{
				// we don't need to activate the camera to open a project with stored data
				// we just need to update display - validate there is some associated recording
				_imageControl.Visible = true;
				labelFullImage.Visible = false;
				_measLocEditor.ImageSource = ImageSourceType.StoredAcquisition;

				associatedRecordings = _project.GetAssociatedRecordings();
				// A project flagged as holding data must list at least one recording; an empty
				// list throws.
				if (associatedRecordings.Count <= 0)
				{
					throw new Exception("Content_Acquire.LoadProject - project.HasStoredData = true but no associated recordings");
				}

				DisplayRecordingImage(associatedRecordings[0], true);

				CompleteLoadProject();
			}
			else
			{
				_measLocEditor.ImageSource = ImageSourceType.LiveVideo;

				// Tells CompleteLoadProject to also finish camera activation when the asynchronous
				// activation calls it back.
				_completeActivation = true;
				ActivateCameraForAcquisition(CompleteLoadProject);			// activate camera asynchronously
            }
        }

        /// <summary>
        /// Finishes loading on the UI thread through Invoke, so it works as a callback from any
        /// thread. Invoke blocks until the body runs, so _projectLoaded is set only after it. It
        /// copies saved thresholds unless they are automatic and enables ROI drawing when there is
        /// stored data or a live camera. It applies threshold limits and mapping, loads locations
        /// into the editor and, for an incomplete acquisition, binds the DAQ.
        /// </summary>
        private void CompleteLoadProject()
		{
			Invoke(new Action(() =>
			{
				if (_completeActivation)
				{
					_completeActivation = false;
					CompleteCameraActivation();
				}

				if (_project.ModalTemplate.AcquisitionProperties.ThresholdSetBy != (int)ThresholdSetMode.Automatic)
				{
					_thresholdLow = _project.ModalTemplate.AcquisitionProperties.ThresholdLow;
					_thresholdHigh = _project.ModalTemplate.AcquisitionProperties.ThresholdHigh;
					_thresholdSetBy = (ThresholdSetMode)_project.ModalTemplate.AcquisitionProperties.ThresholdSetBy;
				}

				UpdateControlsForCameraSetup();

				if (_project.HasStoredData || _feedMgr.Feed != null && _feedMgr.Feed.CamerasFound > 0)
				{
					_imageControl.EnableROI(enROIMode.Draw, true);
					_imageControl.RoiUndoPermitted = true;
					_imageControl.ShowRoiProperties = true;
				}
				else
				{
					_imageControl.EnableROI(enROIMode.Hide, false);
				}

				_imageControl.SetThresholdLimits(_thresholdLow, _thresholdHigh, _thresholdSetBy);

                // Mapping counts as active whenever either limit is off its extreme, e.g. a low
                // limit above THRESHOLD_MIN.
                bool isMapping = _thresholdLow != ThresholdMapping.THRESHOLD_MIN || _thresholdHigh != ThresholdMapping.THRESHOLD_MAX;
				_imageControl.ThresholdMappingActive(isMapping);

				_measLocEditor.SetMeasurementLocations(_project, true, false);

				if (!_project.AcquisitionComplete)
				{
					InitializeDaqHardware();
				}
			}));

			_projectLoaded = true;
		}

		/// <summary>
		/// Passes a unit change on to every plot in all three plot controls.
		/// </summary>
		public void UnitPreferencesChanged()
		{
			_plotFrf.GetPlotList().ForEach(x => x.UnitPreferencesChanged());
			_plotWfrm.GetPlotList().ForEach(x => x.UnitPreferencesChanged());
			_plotCoh.GetPlotList().ForEach(x => x.UnitPreferencesChanged());
		}

		/// <summary>
		/// Activate camera operation in preparation for sample acquisition.  The Completion Callback is invoked
		/// independently of the result of camera activation because ActivateCameraForAcquisition may be invoked
		/// in several contexts.  Although it is desirable to complete camera activation prior to proceding with
		/// acquisition, project load may proceed independently.
		/// </summary>
		/// <param name="CompletionCallback"></param>
		private void ActivateCameraForAcquisition(SimpleCallbackDelegate CompletionCallback)
		{
			StartImageThreads();
			_feedMgr.AttachToFeed(this, _imageControl, _project);

			// With no active feed or no camera found, the configure-cameras UI runs; if it reports
			// success, attaching is tried once more.
			if (_feedMgr.Feed == null || !_feedMgr.Feed.IsActive || _feedMgr.Feed.CamerasFound <= 0)
			{
				// must do this bit on the GUI thread because it could persist
				if (HandleConfigureCameras(labelCenterImageCameraSetup))
				{
					// try to attach to feed again
					_feedMgr.AttachToFeed(this, _imageControl, _project);
					if (_feedMgr.Feed != null && _feedMgr.Feed.IsActive)
					{
						uint numCams = _feedMgr.Feed.CamerasFound;
					}
				}
			}

			// Events are subscribed only for an active feed with at least one camera. A FeedF feed
			// must also pass the adaptor settings check and the firewall inbound rule check;
			// either failure shows an error and closes the main form without calling
			// CompletionCallback.
			if (_feedMgr.FeedPG != null && _feedMgr.FeedPG != null && _feedMgr.Feed.IsActive && _feedMgr.Feed.CamerasFound > 0)
			{
				SubscribeFeedEvents();
			}
			else if (_feedMgr.Feed != null && _feedMgr.Feed is FastecModalFeed && _feedMgr.Feed.IsActive && _feedMgr.Feed.CamerasFound > 0)
			{
				FastecModalFeed feedF = (FastecModalFeed)_feedMgr.Feed;

				string sIssueDescription;
				bool valid = feedF.CheckAdaptorSettings(_feedMgr.FeedF.CameraModel, out sIssueDescription);

				if (!valid)
				{
					MessageBox.Show(_mainForm, sIssueDescription, "Camera Interface Setup Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					_mainForm.Close();
					return;
				}

				string sIssueDescription2;
				bool validNet = _fwHelper.CheckAppInboundRules(_exeName, _exePath, out sIssueDescription2);
				if (!validNet)
				{
					MessageBox.Show(_mainForm, sIssueDescription2 + ".  Camera communication will fail.", "Firewall Issue", MessageBoxButtons.OK, MessageBoxIcon.Error);
					_mainForm.Close();
					return;
				}
				else
				{
					SubscribeFeedEvents();
				}
			}
			else if (_feedMgr.Feed != null && _feedMgr.Feed is IrisMAModalFeed && _feedMgr.Feed.IsActive && _feedMgr.Feed.CamerasFound > 0)
			{
				// The FeedMA shim is switched to modal mode before events are hooked.
				_feedMgr.FeedMA.Shim.IsModal = true;
				SubscribeFeedEvents();
			}

			// Refreshes the current capture settings from the camera; for FeedF the properties of
			// camera 0 are also cached in _cameraProps.
			if (_feedMgr.Feed != null && _feedMgr.Feed.IsActive)
			{
				if (_feedMgr.FeedF != null)
				{
					((MelvaLia.FastecShim)_feedMgr.FeedF.Properties).CurrentCaptureSettings();
					_cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
				}

				if (_feedMgr.FeedMA != null)
				{
					_feedMgr.FeedMA.Shim.CurrentSettings();
				}

				// With a stereo project and no calibration available, the method returns before
				// UpdateCamerasForProject, running the completion callback itself.
				if (_project.IsStereo && !_feedMgr.StereoCalibrated)
				{
					_feedMgr.UpdateStereoCalibration();
					if (!_feedMgr.StereoCalibrated)
					{
						CompletionCallback();
						return;
					}
				}
				UpdateStereoSettings();
			}

			// verifies that a feed exists and everything is set for it
			UpdateCamerasForProject(CompletionCallback, false);
		}

        /// <summary>
        /// Refreshes the camera setup controls and the image properties of camera 0 on the UI
        /// thread, then resets the stored stereo pair. Callers run it once per activation through
        /// the _completeActivation flag.
        /// </summary>
        private void CompleteCameraActivation()
		{
			this.Invoke(new Action(() =>
			{
				UpdateControlsForCameraSetup();

				if (_feedMgr.Feed != null)
				{
					_feedMgr.Feed.ImagePropertiesUpdate(0);
				}

				this.ResetCurrStPair();
			}));
		}

		#endregion // Entry Point Event Handlers Called from MainModalForm

		#region Event Handlers (subscribed in ActivateCameraForAcquisition)

		/// <summary>
		/// Hooks feed events at most once per feed type, guarded by the _feed*_EventsLinked flags.
		/// An already-linked type returns at once, without checking the types after it. FeedF and
		/// FeedMA route live frames and streaming changes to the same handlers; FeedMA also reports
		/// recording processing and disconnects through its shim.
		/// </summary>
		private void SubscribeFeedEvents()
		{
			// subscribe to the events the feed will generate
			if (_feedMgr.FeedPG != null)
			{
				// For FeedPG only the linked flag is recorded here.
				if (_feedMgr.FeedPG != null && _feedPG_EventsLinked) return;

				_feedPG_EventsLinked = true;
			}

			if (_feedMgr.FeedF != null)
			{
				FastecModalFeed feedF = _feedMgr.FeedF;
				if (_feedF_EventsLinked) return;

				feedF.LiveFrame += feedF_MA_LiveFrame;
				feedF.LiveStreamingStateChanged += feedF_MA_LiveStreamingStateChanged;
				feedF.CameraReconfiguring += feedF_CameraReconfiguring;
				feedF.RecordingProgressUpdate += feedF_RecordingProgressUpdate;
				feedF.CameraUnplugged += feedF_CameraUnplugged;
				_feedF_EventsLinked = true;
			}

			if (_feedMgr.FeedMA != null)
			{
				IrisMAModalFeed feedMA = _feedMgr.FeedMA;
				if (_feedMA_EventsLinked) return;

				feedMA.LiveFrame += feedF_MA_LiveFrame;
				feedMA.LiveStreamingStateChanged += feedF_MA_LiveStreamingStateChanged;
				IrisHSShim shim = feedMA.Shim;
				shim.ProcessingNewRecordingStart += Shim_ProcessingNewRecordingStart;
				shim.ProcessingNewRecordingEnd += Shim_ProcessingNewRecordingEnd;
				shim.CameraDisconnected += Shim_CameraDisconnected;
				_feedMA_EventsLinked = true;
			}
		}

		/// <summary>
		/// Raised on the shim's background thread; LostCamera does its UI work through Invoke.
		/// </summary>
		private void Shim_CameraDisconnected(object sender)
		{
			// gets events from background shim thread
			this.LostCamera(_feedMgr.AcquisitionState);
		}

		/// <summary>
		/// Starts a helper thread rather than showing the dialog here, so this shim callback
		/// returns at once. Resetting the result to None first keeps SaveSampleRecording waiting
		/// until the dialog has closed.
		/// </summary>
		private void Shim_ProcessingNewRecordingStart(object sender)
		{
			// gets events from background shim thread
			this._processingNewRecordingResult = DialogResult.None;
			this._processingNewRecordingActive = true;
			_waitForProcessingThread = new Thread(DoProcessingWait);
			_waitForProcessingThread.Start();
		}

		/// <summary>
		/// Runs on the helper thread. It disables the pane, shows the processing dialog modally on
		/// the UI thread, then re-enables the pane. The middle Invoke blocks this thread until
		/// ProcessingNewRecordingEnd closes the dialog, and its return value is the result
		/// SaveSampleRecording waits for.
		/// </summary>
		private void DoProcessingWait()
		{
			// disable interaction with the main form
			this.Invoke(new Action(() =>
			{
				this.Enabled = false;
				this.Update();
			}));

			_processingNewRecordingDlg = new UpdatingCameraDlg(_logger, null, "Processing Recording", false);

			this.Invoke(new Action(() =>
			{
				_processingNewRecordingResult = _processingNewRecordingDlg.ShowDialog(this);
			}));

			// reenable interaction with the main form
			this.Invoke(new Action(() =>
			{
				this.Enabled = true;
				this.Update();
			}));
		}

		/// <summary>
		/// Closes the dialog with OK on the UI thread, which lets DoProcessingWait's modal call
		/// return, then clears the active flag. SaveSampleRecording resumes once the flag is
		/// cleared and the result is set.
		/// </summary>
		private void Shim_ProcessingNewRecordingEnd(object sender)
		{
			// restore 
			this.Invoke(new Action(() =>
			{
				_processingNewRecordingDlg.CloseWithResult(DialogResult.OK);
				_processingNewRecordingDlg.Dispose();
				_processingNewRecordingDlg = null;
			}));
			_processingNewRecordingActive = false;
		}

		/// <summary>
		/// Mirror of SubscribeFeedEvents, with the same per-type flags and early returns.
		/// </summary>
		private void UnsubscribeFeedEvents()
		{
			if (_feedMgr.FeedPG != null)
			{
				if (_feedMgr.FeedPG != null && !_feedPG_EventsLinked) return;

				_feedPG_EventsLinked = false;
			}

			if (_feedMgr.FeedF != null)
			{
				FastecModalFeed feedF = _feedMgr.FeedF;
				if (!_feedF_EventsLinked) return;

				feedF.LiveFrame -= feedF_MA_LiveFrame;
				feedF.LiveStreamingStateChanged -= feedF_MA_LiveStreamingStateChanged;
				feedF.CameraReconfiguring -= feedF_CameraReconfiguring;
				feedF.RecordingProgressUpdate -= feedF_RecordingProgressUpdate;
				feedF.CameraUnplugged -= feedF_CameraUnplugged;

				_feedF_EventsLinked = false;
			}

			if (_feedMgr.FeedMA != null)
			{
				IrisMAModalFeed feedMA = _feedMgr.FeedMA;
				if (!_feedMA_EventsLinked) return;

				feedMA.LiveFrame -= feedF_MA_LiveFrame;
				feedMA.LiveStreamingStateChanged -= feedF_MA_LiveStreamingStateChanged;
				IrisHSShim shim = feedMA.Shim;
				shim.ProcessingNewRecordingStart -= Shim_ProcessingNewRecordingStart;
				shim.ProcessingNewRecordingEnd -= Shim_ProcessingNewRecordingEnd;
				shim.CameraDisconnected -= Shim_CameraDisconnected;

				_feedMA_EventsLinked = false;
			}
		}

		/// <summary>
		/// Cameras are released first, and a project whose stored samples already reach
		/// NumberOfAverages needs nothing more. Otherwise, on the UI thread, a running DAQ pass is
		/// cancelled, the image hidden, the state set to Disabled and the project saved, and
		/// collected samples are wiped. A FeedF feed can't recover, so the application exits after
		/// the message. Other feeds offer a reconnect, which requests the configure pane, or exit.
		/// </summary>
		public override void LostCamera(enAcquisitionState state)
		{
			// The feed type is captured before ReleaseCameras runs.
			bool isFastec = _feedMgr.Feed is FastecModalFeed;
			var feed = _feedMgr.Feed;
			_feedMgr.ReleaseCameras(_imageControl);

			if (_project.HasStoredData && _acqAvgSampleCount >= _project.ModalTemplate.DataAcquisitionConfiguration.NumberOfAverages)
			{
				return;
			}

			// acquisition is unrecoverable/restart
			_mainForm.Invoke(new Action(() =>
			{
				if (_daqAcqThreadCtl.Active)
				{
					// feed actions will not take effect until finished
					// this causes the Dispose to hang waiting for daq to finish

					_daqAcqThreadCtl.CancelRequested = true;
					_feedMgr.Feed.SetDaqAcqState(ModalDaqAcqState.DataComplete);
				}

				_imageControl.Visible = false;
				labelFullImage.Visible = true;
				this.SetRunState(RunState.Disabled);

				if (_project != null)
				{
					_project.Save(null);
				}

				string msg = "Camera communication was interrupted.";
				// With samples collected, PrepRestartReconfig deletes the recording directory and
				// resets the count to 0.
				if (_acqAvgSampleCount > 0)
				{
					msg += $" Data samples have been discarded.";
					PrepRestartReconfig();
				}

				if (isFastec)
				{
					msg += Environment.NewLine + "Recovery is not possible.";
				}
				else
				{
					msg += Environment.NewLine + "Do you wish to reconnect?";
				}

				if (isFastec)
				{
					_mainForm.Invoke(new Action(() =>
					{
						MessageBox.Show(_mainForm, msg, "Communication Error", MessageBoxButtons.OK);
					}));

					Application.Exit();
				}
				else
				{
					DialogResult rslt = DialogResult.None;
					_mainForm.Invoke(new Action(() =>
					{
						rslt = MessageBox.Show(_mainForm, msg, "Communication Error", MessageBoxButtons.YesNo);
					}));

					if (rslt == DialogResult.Yes)
					{
						_mainForm.RequestConfigurePane(true);
					}
					else
					{
						Application.Exit();
					}
				}
			}));
		}

		private void feedF_CameraUnplugged(object sender)
		{
			LostCamera(_feedMgr.AcquisitionState);
		}

		/// <summary>
		/// This method will always be invoked on a background thread. It is critical that the
		/// background thread does not directly access the UI, but rather does it through
		/// an invoke to the GUI thread.
		/// </summary>
		public override void NewCameraImage(ushort width, ushort height, LightweightImage[] lwi)
		{
			// Every buffer in lwi comes from BufferPool and must end either in exactly one queue
			// or back in the pool; each early exit releases all of them. Without a feed or a
			// window handle no frame is shown.
			if (_feedMgr.Feed == null || !this.IsHandleCreated)
			{
				foreach (LightweightImage buffer in lwi)
				{
					BufferPool.Instance.ReleaseBuffer(buffer._bytes);
				}
				return;
			}

			// Expected size is 1.5 bytes per pixel, e.g. 640 x 480 gives 460,800 bytes. A null
			// buffer or any size mismatch in the batch rejects the whole batch.
			uint expectedBytes = (uint)width * height * 3 / 2;
			bool sizeOk = true;
			foreach (LightweightImage buffer in lwi)
			{
				if (buffer == null || expectedBytes != buffer._bytes.Length)
				{
					sizeOk = false;
					break;
				}
			}

			if (!sizeOk)
			{
				// The warning popup appears once per run of bad batches and not while the updating
				// dialog is open; the queues are flushed and the batch released either way.
				if (_updatingDlg == null && !_badDataReported)
				{
					// firmware not up-to-date: need to notify user
					this.Invoke(new Action(() =>
					{
						if (_badDataPopup == null)
						{
							_badDataPopup = new CameraDataInconsistentDlg();
							_badDataPopup.Owner = this.ParentForm;
							_badDataPopup.FormClosed += new FormClosedEventHandler(_badDataPopup_FormClosed);
							_badDataPopup.Show();
						}
					}));

					_badDataReported = true;
				}

				FlushQueues();

				for (int i = 0; i < lwi.Length; i++)
				{
					if (lwi[i] != null)
						BufferPool.Instance.ReleaseBuffer(lwi[i]._bytes);
				}

				return;
			}

			// buffer is good - discard 'bad' buffer notification popup
			_badDataReported = false;
			this.Invoke(new Action(() =>
			{
				if (_badDataPopup != null)
				{
					_badDataPopup.CloseWithOk();
				}
			}));

			// Ownership flags and capture times restart for each batch; no buffer has been handed
			// on yet.
			for (int i = 0; i < PointGreyModalFeed.MaxCameras; i++)
			{
				_bufferQueued[i] = false;
				_imageTime[i] = new DateTime();
			}

			bool isStereo = _feedMgr.Feed != null && _feedMgr.Feed.CamerasFound == 2;

			// A resize requested elsewhere is applied on the UI thread with the first good batch.
			if (_triggerResize)
			{
				this.Invoke(new Action(() =>
				{
					panelImage_Resize(this, null);
				}));
				_triggerResize = false;
			}

			if (_feedMgr.Feed != null && _project != null)
			{
				// Frames go to the display unless the project is a completed acquisition with
				// stored data.
				if (!_project.HasStoredData || !_project.AcquisitionComplete)
				{
					// not a recording or a recording without existing data
					try
					{
						// Throttles the display: a frame is queued only when more than
						// LIVE_UPDATE_INTERVAL ms have passed since the last one, so most batches
						// are just released.
						TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - this._imageUpdateTime.Ticks);
						if (ts.TotalMilliseconds > LIVE_UPDATE_INTERVAL)
						{
							// we only want to update the visible image if it has been a
							// while since the last update occurred

							_currWidth = width;
							_currHeight = height;

							// The first consumer for the visible camera takes the pooled buffer; a
							// later one gets a copy from the pool, so no two queues share an
							// array.
							if (_bufferQueued[_visibleCameraIndex])
							{
								byte[] lwiCopy = BufferPool.Instance.GetU8Buffer("rawCpy", lwi[_visibleCameraIndex]._bytes.Length);
								lwi[_visibleCameraIndex]._bytes.CopyTo(lwiCopy, 0);
								_liveFeedQueue.Enqueue(new ModalRawFrame(lwiCopy));
							}
							else
							{
								_liveFeedQueue.Enqueue(new ModalRawFrame(lwi[_visibleCameraIndex]._bytes));
								_bufferQueued[_visibleCameraIndex] = true;
							}

							this._imageUpdateTime = DateTime.Now;
						}

						// The saturation overlay has its own interval, and its timer restarts even
						// when saturation is off.
						TimeSpan ts2 = new TimeSpan(DateTime.Now.Ticks - this._saturationUpdateTime.Ticks);
						if (ts2.TotalMilliseconds > SAT_OVLY_UPDATE_INTERVAL)
						{
							if (_imageControl.SaturationEnabled)
							{
								// sat ovly
								_currWidth = width;
								_currHeight = height;

								if (_bufferQueued[_visibleCameraIndex])
								{
									byte[] lwiCopy = BufferPool.Instance.GetU8Buffer("rawCpy", lwi[_visibleCameraIndex]._bytes.Length);
									lwi[_visibleCameraIndex]._bytes.CopyTo(lwiCopy, 0);
									_satOvlyQueue.Enqueue(new ModalRawFrame(lwiCopy));
								}
								else
								{
									_satOvlyQueue.Enqueue(new ModalRawFrame(lwi[_visibleCameraIndex]._bytes));
									_bufferQueued[_visibleCameraIndex] = true;
								}
							}
							this._saturationUpdateTime = DateTime.Now;
						}

						// For a calibrated two-camera feed, the newest pair is kept for stereo
						// positioning, refreshed when none is held or ST_PAIR_UPDATE_INTERVAL has
						// passed. The swap happens under _currStPairLock after the old pair's
						// buffers go back to the pool. The array is rebuilt when its length
						// differs from the batch.
						if (_feedMgr.Feed.CamerasFound == 2 && _feedMgr.StereoCalibrated)
						{
							// 'Stereo'
							// so capture and save the newest pair for use in positional stereo analysis

							TimeSpan ts3 = new TimeSpan(DateTime.Now.Ticks - this._currStPairUpdateTime.Ticks);
							if (!HaveCurrStPair || ts3.TotalMilliseconds > ST_PAIR_UPDATE_INTERVAL)
							{
								lock (_currStPairLock)
								{
									if (_currStPair != null)
									{
										for (int i = 0; i < _currStPair.Length; i++)
										{
											BufferPool.Instance.ReleaseBuffer(_currStPair[i].Data);
										}
									}

									if (_currStPair == null || _currStPair.Length != lwi.Length)
									{
										_currStPair = new ModalRawFrame[lwi.Length];
									}

									for (int i = 0; i < lwi.Length; i++)
									{
										if (_bufferQueued[i])
										{
											byte[] lwiCopy = BufferPool.Instance.GetU8Buffer("rawCpy", lwi[i]._bytes.Length);
											lwi[i]._bytes.CopyTo(lwiCopy, 0);
											if (_currStPair[i] == null)
											{
												_currStPair[i] = new ModalRawFrame(lwiCopy);
											}
											else
											{
												_currStPair[i].Data = lwiCopy;
											}
										}
										else
										{
											if (_currStPair[i] == null)
											{
												_currStPair[i] = new ModalRawFrame(lwi[i]._bytes);
											}
											else
											{
												_currStPair[i].Data = lwi[i]._bytes;
											}
											_bufferQueued[i] = true;
										}
									}
								}
								this._currStPairUpdateTime = DateTime.Now;
								// Tells the annotation layer a new stereo pair is available.
								_imageControl.AnnotationContainer.NewStereoImage();
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}

			// Returns every buffer no consumer took, e.g. all of them when the throttle skipped
			// this batch.
			for (int i = 0; i < lwi.Length; i++)
			{
				if (!_bufferQueued[i])
				{
					BufferPool.Instance.ReleaseBuffer(lwi[i]._bytes);
				}
			}
		}

		public override void OnCameraFeedWarning(object sender, enPGFeedWarning warning, Object details)
		{
		}

		/// <summary>
		/// The project's distance unit is one above the matching enDistanceUnits value, e.g. a
		/// stored 2 becomes 1.
		/// </summary>
		public override void GetCurrentDistance(out double distance, out enDistanceUnits distanceUnits)
		{
			distance = _project.ModalTemplate.DefaultDistance;
			distanceUnits = (enDistanceUnits)((int)_project.ModalTemplate.DistanceUnit - 1);
		}

		/// <summary>
		/// With a calibration, the left camera is displayed with the stereo overlap region as its
		/// sub-image and the area beyond it faded; without one, camera 0 is shown whole.
		/// </summary>
		public override void UpdateStereoSettings()
		{
			_imageControl.AllowStereo = _feedMgr.StereoCalibrated;
			if (_feedMgr.StereoCalibrated)
			{
				_visibleCameraIndex = _feedMgr.Feed.LeftCameraIndex;
				_imageControl.SubImageDisplay = _feedMgr.StereoOverlapRonL;
				_imageControl.FadeBeyondRect = Rectangle.Empty;
				_imageControl.FadeBeyondSub = true;
			}
			else
			{
				_visibleCameraIndex = 0;
				_imageControl.SubImageDisplay = Rectangle.Empty;
				_imageControl.FadeBeyondRect = Rectangle.Empty;
				_imageControl.FadeBeyondSub = false;
			}
		}

		#endregion

		#endregion //IMainModelessObserver Implementation

		#region Fastec Event Handlers

		private void feedF_RecordingProgressUpdate(object sender, uint num_frames, uint trigger, uint current_Frame)
		{
		}

		/// <summary>
		/// Fits the image control inside the panel at (2, 5), 12 pixels narrower and 11 lower, e.g.
		/// 709 x 344 gives 697 x 333. The camera setup label is centred, and the DAQ setup label is
		/// centred horizontally 15 pixels below it.
		/// </summary>
		private void panelImage_Resize(object sender, EventArgs e)
		{
			int imageOffsetX = 2;
			int imageOffsetY = 5;
			int imageBorderX = 10;
			int imageBorderY = 6;
			int thresholdControlWidth = 0;

			if (_imageControl != null)
			{
				_imageControl.Size = new Size(this.panelImage.Width - imageOffsetX - imageBorderX - thresholdControlWidth,
																	this.panelImage.Height - imageOffsetY - imageBorderY);
				_imageControl.Location = new Point(imageOffsetX, imageOffsetY);
			}

			labelCenterImageCameraSetup.Location = new Point((this.panelImage.Width - labelCenterImageCameraSetup.Width) / 2,
																												(this.panelImage.Height - labelCenterImageCameraSetup.Height) / 2);

			labelCenterImageDaqSetup.Location = new Point((this.panelImage.Width - labelCenterImageDaqSetup.Width) / 2,
																												labelCenterImageCameraSetup.Bottom + 15);
		}

		/// <summary>
		/// Unhooks itself and clears the field so a later bad batch can open a new popup.
		/// </summary>
		private void _badDataPopup_FormClosed(object sender, FormClosedEventArgs e)
		{
			DialogResult result = _badDataPopup.DialogResult;
			CloseReason reason = e.CloseReason;

			_badDataPopup.FormClosed -= new FormClosedEventHandler(_badDataPopup_FormClosed);
			_badDataPopup = null;
		}

		#endregion // Fastec Event Handlers

		#region Methods

		/// <summary>
		/// Updates the camera messages for a live project; stored data or a missing feed leaves
		/// just the inconsistency label hidden. No cameras shows the full 'No Camera Connected'
		/// label. Otherwise the image is shown, and the inconsistency label appears when the count
		/// doesn't fit the acquisition type, e.g. two cameras on a MonoCam project.
		/// </summary>
		private void UpdateControlsForCameraSetup()
		{
			labelCenterImageCameraSetup.Visible = false;
			if (_project.HasStoredData)
			{
				return;
			}

			if (_feedMgr.Feed == null)
			{
				return;
			}

			if (_feedMgr.Feed.CamerasFound <= 0)
			{
				_imageControl.Visible = false;
				labelFullImage.Visible = true;
			}
			else
			{
				_imageControl.Visible = true;
				labelFullImage.Visible = false;

				AcquisitionType acqType = _project != null ? _project.ModalTemplate.AcquisitionType : AcquisitionType.MonoCam;
				labelCenterImageCameraSetup.Text = "Connected Cameras Inconsistent With Acquisition Type";
				labelCenterImageCameraSetup.Visible = (acqType == AcquisitionType.MonoCam && _feedMgr.Feed.CamerasFound != 1) ||
																						 (acqType == AcquisitionType.StereoCam && _feedMgr.Feed.CamerasFound != 2);
			}
		}

		/// <summary>
		/// Besides the field it sets the status text and colour, notifies AppControl, plays the
		/// state's sound cue and always ends by rebuilding the buttons. Without a project it does
		/// nothing.
		/// </summary>
		public void SetRunState(RunState state)
		{
			if (_project == null)
				return;

			if (_feedMgr.FeedMA != null && _runState == RunState.FanStopWait && state == RunState.Armed)
			{
				// MA fan stop isn't synchronous, so this would break the machine state
				return;
			}

			if (state == RunState.FanStopped)
			{
				RunState old = _runState;
			}

			_runState = state;
			string statusText = "Acquisition Status: ";

			switch (state)
			{
				case RunState.Disabled:
					// Disabled reports ReadyToExportData for a completed acquisition and
					// ReadyToRun otherwise.
					if (_project != null && _project.AcquisitionComplete)
					{
						AppControl.Instance.NotifyStateChanged(AppState.ReadyToExportData);
						panelStatus.BackColor = SystemColors.ControlLightLight;
						labelStatus.Text = statusText + "Complete";
					}
					else
					{
						AppControl.Instance.NotifyStateChanged(AppState.ReadyToRun);
						panelStatus.BackColor = SystemColors.ControlLightLight;
						labelStatus.Text = statusText + "Incomplete";
					}
					break;

				case RunState.Ready:
					AppControl.Instance.NotifyStateChanged(AppState.Running);
					labelStatus.Text = statusText + "Ready";
					panelStatus.BackColor = READY_COLOR;
					// The Ready cue plays only when the series is full, e.g. 5 of 5, not after
					// every sample.
					if (_acqAvgSampleCount == _project.DataAcquisition.NumberOfAverages)
					{
						PlayAcquisitionSound(enAcquisitionSound.Ready);
					}
					break;

				case RunState.FanStopWait:
					labelStatus.Text = statusText + "Waiting for fan stop";
					panelStatus.BackColor = Color.Pink;
					// Repaints the main form at once, since StartDaqAcq sets this state just
					// before the background fan-stop wait begins.
					_mainForm.Update();
					break;

				case RunState.FanStopped:
				case RunState.Armed:
					AppControl.Instance.NotifyStateChanged(AppState.Running);
					// Playback input has no user trigger, so it shows as acquiring without the
					// armed cue.
					if (_project.ModalTemplate.InputMode == InputMode.Playback)
					{
						labelStatus.Text = statusText + "Acquiring Data";
						panelStatus.BackColor = Color.Orange;
					}
					else
					{
						labelStatus.Text = statusText + "Awaiting Trigger";
						panelStatus.BackColor = Color.LightGreen;
						PlayAcquisitionSound(enAcquisitionSound.Armed);
					}
					break;

				case RunState.Triggered:
					AppControl.Instance.NotifyStateChanged(AppState.Running);
					labelStatus.Text = statusText + "Acquiring Data";
					panelStatus.BackColor = Color.Orange;
					PlayAcquisitionSound(enAcquisitionSound.Triggered);
					break;

				case RunState.PreDownload:
					AppControl.Instance.NotifyStateChanged(AppState.Running);
					labelStatus.Text = statusText + "Awaiting Download";
					panelStatus.BackColor = Color.Orange;
					break;
			}

			UpdateAcqControls();
		}

		/// <summary>
		/// Marshals the count text to the UI thread, e.g. '3 of 5 Samples Collected'; does nothing
		/// without a project.
		/// </summary>
		private void UpdateAcqCount(int count)
		{
			if (_project == null)
				return;

			this.Invoke(new Action(() =>
			{
				// user alert of sample counts
				labelSampleCount.Text = count.ToString() + " of " +
																	_project.DataAcquisition.NumberOfAverages.ToString() +
																	" Samples Collected";
			}));
		}

		/// <summary>
		/// The name comes from _acqAvgSampleCount, not the averageCount argument, formatted with
		/// three digits; for example, sample 7 gives "&lt;path&gt;_007.quavirex".
		/// </summary>
		private string BuildSampleFileName(int averageCount, string extension)
		{
			// Builds the session base path on first use as <ModalProjectDirectory>\<template
			// name>\<template name>, e.g. ...\Beam\Beam, so sample files sit in a folder named
			// after the template.
			if (_sessionSavePath == null || _sessionSavePath.Length <= 0)
			{
				_sessionSavePath = Path.Combine(
					MainModalForm.GetAppSettingsModal().ModalProjectDirectory,
					_project.ModalTemplate.Name,
					_project.ModalTemplate.Name);
			}

			const string numFormat = "D3";
			return _sessionSavePath + "_" + _acqAvgSampleCount.ToString(numFormat) + extension;
		}

		/// <summary>
		/// Deletes a recording folder under _recordingDirectory: files first, then subfolders
		/// recursively, then the folder itself. DirectoryInfo.GetFiles throws if the folder doesn't
		/// exist.
		/// </summary>
		private void DeleteExistingSession(string filename)
		{
			string locpath = Path.Combine(_recordingDirectory, filename);
			DirectoryInfo recDir = new DirectoryInfo(locpath);

			foreach (FileInfo file in recDir.GetFiles())
			{
				file.Delete();
			}

			foreach (DirectoryInfo subDir in recDir.GetDirectories())
			{
				subDir.Delete(true);
			}

			System.IO.Directory.Delete(locpath);
		}

		/// <summary>
		/// Prepares a new series. A project with stored data asks what to do. Overwrite or restart
		/// wipes the session folder, samples and optical triaxes, marks the acquisition incomplete,
		/// saves, and reactivates the camera with CompleteInitializeAcquisition as callback. Clone
		/// saves, detaches and asks the main form to clone, and declining the dialog changes
		/// nothing but thresholding. Without stored data it completes directly.
		/// </summary>
		private void InitializeAcquisition()
		{
			if (_project == null)
			{
				EnableThresholdingAndSaturation();
				return;
			}

			if (_sessionSavePath == null || _sessionSavePath.Length <= 0)
			{
				_sessionSavePath = Path.Combine(MainModalForm.GetAppSettingsModal().ModalProjectDirectory,
					_project.ModalTemplate.Name, _project.ModalTemplate.Name);
			}

			enProjHasDataAction action = enProjHasDataAction.Unspecified;

			if (_project.HasStoredData)
			{
				ProjectHasDataDlg dlg = new ProjectHasDataDlg();
				if (dlg.ShowDialog(_mainForm) == DialogResult.OK)
				{
					action = dlg.ProjectHasDataAction;
					switch (action)
					{
						case enProjHasDataAction.CommitOverwrite:
						case enProjHasDataAction.Restart:
							{
								// The folder deleted is the parent of the session path, e.g.
								// ...\Beam for ...\Beam\Beam, which holds every sample file.
								string dirName = Path.GetDirectoryName(_sessionSavePath);
								if (Directory.Exists(dirName))
								{
									Directory.Delete(dirName, true);
								}
								_project.ModalTemplate.ModalDataContainer.Clear();
								foreach (MeasurementLocationStruct mLoc in _project.MeasurementLocations)
								{
									if (mLoc.ItemType == ItemType.OpticalMeasurementLocation)
										mLoc.OpticalTriaxes.Clear();
								}

								_project.AcquisitionComplete = false;
								_project.Save(this);

								_completeActivation = true;
								ActivateCameraForAcquisition(CompleteInitializeAcquisition);
							}
							return;

						case enProjHasDataAction.Clone:
							{
								if (_imageControl != null && _imageControl.AnnotationContainer != null)
								{
									_imageControl.AnnotationContainer.ActivateAnnotation((Annotation)null);
								}

								ModalDisplacement.ProcessChangedMeasurementLocations(_project);
								_project.Save(this);

								_feedMgr.DetachFromFeed();
								StopImageThreads();

								// ask primary form to clone the project - this is a tad clumsy but...
								((MainModalForm)(this.ParentForm)).CloneProject(enPrimaryActionType.Acquire);
							}
							break;

						// Any other action throws.
						default:
							throw new Exception("Content_Acquire.InitializeAcquisition - Unrecognized action");
					}
				}

				EnableThresholdingAndSaturation();
			}
			else
			{
				CompleteInitializeAcquisition();
			}
		}

		/// <summary>
		/// Runs on the UI thread and first finishes a pending camera activation. It stops silently
		/// if the camera count doesn't fit the acquisition type, or with a message if a stereo
		/// project lacks calibration. Otherwise stored samples and optical triaxes are cleared and
		/// the count restarts at 0.
		/// </summary>
		private void CompleteInitializeAcquisition()
		{
			this.Invoke(new Action(() =>
			{
				if (_completeActivation)
				{
					_completeActivation = false;
					MeasLocChangeManager.Instance.NotifyMeasLocChanged();
					CompleteCameraActivation();
				}

				if (!ValidateCameraSetup())
				{
					return;
				}

				if (_project.IsStereo && !_feedMgr.StereoCalibrated)
				{
					MessageBox.Show(_mainForm, "Stereo calibration information not available for connected cameras.", "Stereo Acquisition Not Supported");
					return;
				}

				_project.ModalTemplate.ModalDataContainer.Clear();
				foreach (MeasurementLocationStruct mLoc in _project.MeasurementLocations)
				{
					if (mLoc.ItemType == ItemType.OpticalMeasurementLocation)
						mLoc.OpticalTriaxes.Clear();
				}
				_acqAvgSampleCount = 0;
				UpdateAcqCount(_acqAvgSampleCount);

				EnableThresholdingAndSaturation();
			}));
		}

		/// <summary>
		/// Closes the series: NumberOfAverages is overwritten with the samples actually kept, e.g.
		/// a target of 5 stopped at 3 becomes 3. The project is marked complete and saved, samples
		/// are pulled into the hierarchy and listeners notified. Saturation display is turned off
		/// once data exists, and the first recording is shown.
		/// </summary>
		private void CompleteAcquisition()
		{
			SetRunState(RunState.Disabled);

			_project.ModalTemplate.DataAcquisitionConfiguration.NumberOfAverages = _acqAvgSampleCount;
			int navgs = _project.ModalTemplate.DataAcquisitionConfiguration.NumberOfAverages;
			_project.AcquisitionComplete = true;
			_project.Save(this);
			MainModalForm.Hierarchy_ModalProject.PullSamples();
			CommEvents.Instance.NotifyHierarchyChanged(MainModalForm.Hierarchy_ModalProject.Id);
			_imageControl.AllowSaturation(!_project.HasStoredData);

			if (_project.HasStoredData)
			{
				List<string> associatedRecordings = _project.GetAssociatedRecordings();
				if (associatedRecordings.Count <= 0)
				{
					throw new Exception("Content_Acquire.CompleteAcquisition - project.HasStoredData = true but no associated recordings");
				}

				DisplayRecordingImage(associatedRecordings[0], false);
				UpdateControlsForCameraSetup();
			}
		}

		/// <summary>
		/// Suggests a name that no existing file in the project or recording directory starts with.
		/// An empty prevName starts from today's date as yyyy-MM-dd, and a name ending in _ plus
		/// two digits loses that suffix. Counts are appended as _01, _02 and so on.
		/// </summary>
		public string GetNextFileName(enModalFileType type, string prevName)
		{
			string projPath = (type == enModalFileType.Project) ? this._projectDirectory : this._recordingDirectory;

			string[] matches = new string[] { };

			// ensure the path is there. easier than checking it exists and
			// then doing all the subsequent counting steps.
			try
			{
				// Creates the directory if needed; any I/O failure is swallowed and leaves the
				// match list empty, so the base name comes back unchanged.
				if (!Directory.Exists(projPath))
				{
					Directory.CreateDirectory(projPath);
				}

				matches = Directory.GetFiles(projPath);
			}
			catch
			{
			}

			string dateName;
			string noExtName;
			int fileCount;

			if (prevName == string.Empty)
			{
				// start with date name
				DateTime nowTime = DateTime.Now;
				dateName = nowTime.ToString("yyyy-MM-dd");
			}
			else if (prevName.Length > 3 && prevName[prevName.Length - 3] == '_')
			{
				// we probably have a previous file count so remove it
				int currentCount;
				// Only a two-digit numeric suffix is stripped, e.g. 'Beam_03' gives 'Beam', while
				// 'Beam_ab' is kept whole.
				if (!int.TryParse(prevName.Substring(prevName.Length - 2, 2), out currentCount))
				{
					// not a count so just keep the whole name
					dateName = prevName;
				}
				else
				{
					dateName = prevName.Substring(0, prevName.Length - 3);
				}
			}
			else
			{
				// no previous file count.
				dateName = prevName;
			}

			bool dupFileName;
			noExtName = dateName;
			fileCount = 0;

			// Matching uses StartsWith, so 'Beam' also collides with 'Beam_01.mdl' and counting
			// continues. With Beam.mdl and Beam_01.mdl present, the loop tries Beam, Beam_01 and
			// Beam_02 and returns Beam_02.
			do
			{
				if (fileCount > 0)
				{
					string tenths = fileCount.ToString("D2");
					noExtName = dateName + "_" + tenths;
				}

				// look to see if there is already a project or recording with this name
				dupFileName = false;
				foreach (string match in matches)
				{
					if (Path.GetFileNameWithoutExtension(match).StartsWith(noExtName))
					{
						dupFileName = true;
						fileCount++;
						break;
					}
				}
			}
			while (dupFileName);

			return noExtName;
		}

		/// <summary>
		/// A project exists when &lt;name&gt;.mdl is in the project directory; with
		/// checkRecordings, a recording folder of that name also counts.
		/// </summary>
		private bool ProjectExists(string name, bool checkRecordings = false)
		{
			string fullProjectPath = Path.Combine(this._projectDirectory, name + ".mdl");

			if (File.Exists(fullProjectPath))
			{
				return true;
			}

			if (checkRecordings)
			{
				string fullRecordingDirPath = Path.Combine(this._recordingDirectory, name);
				if (Directory.Exists(fullRecordingDirPath))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Same rule as the on-screen warning: at least one camera, exactly one for MonoCam and
		/// exactly two for StereoCam; without a project MonoCam is assumed.
		/// </summary>
		private bool ValidateCameraSetup()
		{
			if (_feedMgr.Feed.CamerasFound <= 0)
			{
				return false;
			}

			AcquisitionType acqType = _project != null ? _project.ModalTemplate.AcquisitionType : AcquisitionType.MonoCam;
			if ((acqType == AcquisitionType.MonoCam && _feedMgr.Feed.CamerasFound != 1) || (acqType == AcquisitionType.StereoCam && _feedMgr.Feed.CamerasFound != 2))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Every FeedMA camera counts as having a fan; a FeedF camera does only when its model name
		/// starts with 'HS5'.
		/// </summary>
		private bool CameraHasFan
		{
			get
			{
				if (_feedMgr.FeedMA != null)
				{
					return true;
				}

				if (_feedMgr.FeedF != null)
				{
					if (_feedMgr.FeedF.CameraModel.StartsWith("HS5"))
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Runs on the mdl_FanStop thread. It turns the fans off and starts _startDaqAcqThread once
		/// they have settled. Each path starts that thread at most once, and a path that gives up
		/// leaves it unstarted. Fans already off start the DAQ at once and move to FanStopped.
		/// </summary>
		private void DoFanStop()
		{
			if (!CameraHasFan)
				return;

			FastecShim shim = null;
			IrisHSShim shimMA = null;

			int tot = 0;

			if (_feedMgr.FeedF != null)
			{
				shim = FastecShim.Instance;

				// have to be sure this is complete before triggering Daq acq
				if (!shim.IsFanActive)
				{
					// just publish completion
					_fanStopReqTime = DateTime.MinValue;
					_startDaqAcqThread.Start();
					Invoke(new Action(() =>
					{
						SetRunState(RunState.FanStopped);
					}));
					return;
				}

				// The request time anchors the five-second settle wait below.
				shim.FanDisable = true;
				_fanStopReqTime = DateTime.Now;
			}
			else if (_feedMgr.FeedMA != null)
			{
				shimMA = _feedMgr.FeedMA.Shim;
				if (!shimMA.FansEnabled)
				{
					_fanStopReqTime = DateTime.MinValue;
					// The fans are already off, so the DAQ starts with no settling delay.
					_startDaqAcqThread.Start();
					Invoke(new Action(() =>
					{
						SetRunState(RunState.FanStopped);
					}));
					return;
				}

				shimMA.SetFansOn(false);
				_fanStopReqTime = DateTime.Now;
			}

			if (_feedMgr.FeedF != null)
			{
				// If the disable flag hasn't taken yet, it is polled every 20 ms for up to 2000
				// ms. If it never takes, the method returns without starting the DAQ and the state
				// stays FanStopWait.
				if (!shim.FanDisable)
				{
					// inactive handling has beaten active handling => quick stop or two stop requests in a row
					tot = 0;
					while (!shim.FanDisable && tot < 2000)
					{
						System.Threading.Thread.Sleep(20);
						tot += 20;
					}

					if (!shim.FanDisable)
					{
						// fans stopping was an error so can't proceed
						return;
					}

					// bring spool up to the active state
					tot = 0;
					// Waits until five seconds have passed since the request, e.g. 2 s already
					// spent polling leaves about 3 s.
					while ((DateTime.Now - _fanStopReqTime).TotalMilliseconds < 5000.0)
					{
						Thread.Sleep(100);
						tot += 100;
					}

					_startDaqAcqThread.Start();
					return;
				}

				// feed still active and fan command still drawing power from spool
				// wait for 5 seconds, then trigger capture
				tot = 0;
				// Otherwise it waits out the same five seconds before arming; this path leaves the
				// state for the DAQ's Started message to change.
				while ((DateTime.Now - _fanStopReqTime).TotalMilliseconds < 5000.0)
				{
					Thread.Sleep(100);
					tot += 100;
				}

				_startDaqAcqThread.Start();
			}
			else if (_feedMgr.FeedMA != null)
			{
				shimMA = _feedMgr.FeedMA.Shim;
				// Waits up to 2000 ms for the shim to report the fans off; if they stay on, the
				// DAQ is never started.
				if (shimMA.FansEnabled)
				{
					// fans still active even though we were notified
					// it didn't happen, so wait and see if it occurs soon
					tot = 0;
					while (shimMA.FansEnabled && tot < 2000)
					{
						System.Threading.Thread.Sleep(20);
						tot += 20;
					}

					if (shimMA.FansEnabled)
					{
						// fans still active => problem
						return;
					}
				}

				// use constants that mimic the Fastec confirmation timing scheme above...
				const int FAN_STOP_WAIT = 5000;		// wait at least this long since request to stop
				// FAN_WAITING is 2500 ms. tot counts only this loop's sleeps, so the DAQ thread
				// starts about 2.5 s into the loop while the loop keeps waiting until 5 s after
				// the request.
				const int FAN_WAITING = FAN_STOP_WAIT - 2500;		// but also wait at least this long since the process already confirmed completion of stop
				bool asynchOk = false;

				tot = 0;
				while ((DateTime.Now - _fanStopReqTime).TotalMilliseconds < FAN_STOP_WAIT)
				{
					Thread.Sleep(100);
					tot += 100;

					if (!asynchOk && tot >= FAN_WAITING)
					{
						_startDaqAcqThread.Start();
						asynchOk = true;
					}
				}

				// SetRunState refuses Armed for FeedMA during FanStopWait, so this is where the
				// state leaves FanStopWait once the fans have settled.
				Invoke(new Action(() =>
				{
					// A sample that the DAQ, started 2.5 s ago, has already taken further (triggered,
					// awaiting download) keeps its state.
					if (_runState == RunState.FanStopWait)
					{
						SetRunState(RunState.FanStopped);
					}
				}));
			}
		}

		/// <summary>
		/// Turns the fans back on; fans already on return at once. FeedF gets up to 10 tries, each
		/// clearing FanDisable and polling up to 1000 ms in 100 ms steps for it to read back false,
		/// stopping once the fan reports active. FeedMA gets up to 10 calls to SetFansOn(true),
		/// stopping once the fans report enabled.
		/// </summary>
		private void DoFanStart()
		{
			if (!CameraHasFan)
				return;

			int tot = 0;

			if (_feedMgr.FeedF != null)
			{
				FastecShim shim = FastecShim.Instance;
				if (shim.IsFanActive)
				{
					return;
				}

				for (uint i = 0; i < 10; i++)
				{
					shim.FanDisable = false;
					tot = 0;
					while (shim.FanDisable && tot < 1000)
					{
						System.Threading.Thread.Sleep(100);
						tot += 100;
					}

					if (!shim.IsFanActive)
					{
						continue;
					}

					return;
				}
			}
			else if (_feedMgr.FeedMA != null)
			{
				IrisHSShim shimMA = _feedMgr.FeedMA.Shim;
				if (shimMA.FansEnabled)
				{
					return;
				}

				for (uint i = 0; i < 10 && !shimMA.FansEnabled; i++)
				{
					shimMA.SetFansOn(true);
				}
			}
		}

		/// <summary>
		/// Begins one sample and always creates the DAQ start thread here. With a fan camera the
		/// state goes to FanStopWait and DoFanStop starts the thread later; otherwise it starts
		/// now. Called on the UI thread, including from the end of DaqAcquire for automatic series.
		/// </summary>
		private void StartDaqAcq()
		{
			_startDaqAcqThread = new Thread(DoStartDaqAcq);
			_startDaqAcqThread.Name = "mdl_startDaqAcq";
			_startDaqAcqThread.IsBackground = true;

			if (CameraHasFan)
			{
				SetRunState(RunState.FanStopWait);

				Thread thrFanStop = new Thread(DoFanStop);
				thrFanStop.Name = "mdl_FanStop";
				thrFanStop.IsBackground = true;
				thrFanStop.Start();
			}
			else
			{
				_startDaqAcqThread.Start();
			}
		}

		/// <summary>
		/// Runs on mdl_startDaqAcq. It reads the auto switch, resets the trigger index and
		/// completion time and sets a minimum frame timeout. It clears optical results on the first
		/// sample and prepares the feed for its type, ending in CompleteStartDaqAcq, which launches
		/// DaqAcquire. An unknown feed type throws on this thread.
		/// </summary>
		private void DoStartDaqAcq()
		{
			_autoAcqInProgress = toggleSwitchAutoAcq.IsOn;
			_triggerIdx = 0;
			_daqCompleteTime = DateTime.MinValue;

			// Timeout in frames is ceil(1500 / framerate), e.g. 500 fps gives 3 and 200 fps gives
			// 8.
			int minumumFrames = (int)Math.Ceiling(1500.0 / _project.ActualFramerate);
			_feedMgr.Feed.AcquisitionFrameTimeout = minumumFrames;

			if (_feedMgr.FeedPG != null)
			{
				_feedMgr.FeedPG.PushFrames = false;
			}

			// if this is the 1st sample, reset optical measurements
			if (_acqAvgSampleCount <= 0 && _project.ModalTemplate.MeasurementLocations.Count > 0)
			{
				foreach (MeasurementLocationStruct mLoc in _project.ModalTemplate.MeasurementLocations)
				{
					mLoc.OpticalTriaxes.Clear();
				}
			}

			// validate we have a ModalDataContainer
			if (_project.ModalTemplate.ModalDataContainer == null)
			{
				_project.ModalTemplate.ModalDataContainer = new List<ModalRecord>();
			}

			uint reqFrames = (uint)Math.Ceiling(_project.ActualFramerate * (_project.DataAcquisition.SampleDuration + _project.PretriggerDuration));

			if (_feedMgr.FeedMA != null)
			{
				// default is to save automatically, but we want to NOT save automatically
				// so we can examine the data to determine if there was a trigger in the frame buffer
				// and what the start/end frame numbers are.  If there was a trigger, we can request
				// that the DLL save to disk.
				_feedMgr.FeedMA.Shim.AutoProcessNewRecording = false;
				// The pretrigger percentage is pushed to the FeedMA feed before capture.
				_feedMgr.FeedMA.UpdatePretriggerPercent(_project.DataAcquisition.PreTriggerPercent);
			}
			// first update framerate and duration so that these are current for trigger adjustment
			_feedMgr.Feed.UpdateFramerateAndDuration(_project.ActualFramerate, _project.DataAcquisition.SampleDuration);

			// Requests one large-object-heap compaction on the next full collection, then forces
			// that collection before arming.
			GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
			System.GC.Collect();

			// now setup external sync in which will also adjust camera event delay
			if (_feedMgr.FeedPG != null)
			{
				// FeedPG is prepared for the frame rate and told to flush its buffers; DaqAcquire
				// waits for that flush before configuring the DAQ.
				_feedMgr.FeedPG.PrepForAcquisition(_project.ActualFramerate);
				_feedMgr.FeedPG.FlushCameraBuffers = true;
				CompleteStartDaqAcq();
			}
			else if (_feedMgr.FeedF != null)
			{
				// For FeedF, each camera command is followed by WaitForFOpCompletion before the
				// next is sent.
				_feedMgr.FeedF.PrepForAcquisition();
				WaitForFOpCompletion("StartDaqAcq after _feedMgr.FeedF.PrepForAcquisition");

				SetupForDaqAcqF(null);
			}
			else if (_feedMgr.FeedMA != null)
			{
				_feedMgr.FeedMA.PrepForAcquisition();
				SetupForDaqAcqMA();
			}
			else
			{
				throw new Exception("Content_Acquire.StartDaqAcq - Unrecognized ModalFeed type");
			}
		}

		private void SetupForDaqAcqF(object sender)
		{
			if (_feedMgr.FeedF == null)
				return;

			// The sync-in rate is the frame rate rounded up, e.g. 499.2 gives 500.
			_feedMgr.FeedF.SetUpSyncIn((float)Math.Ceiling(_project.ActualFramerate));
			WaitForFOpCompletion("SetupForDaqAcqF after _feedMgr.FeedF.SetUpSyncIn");

			_feedMgr.FeedF.SetExternalSyncIn(true);
			WaitForFOpCompletion("SetupForDaqAcqF after _feedMgr.FeedF.SetExternalSyncIn(true)");

			bool bResult;
			// Only the returned adjusting flag is kept.
			_adjustingTrigger = _feedMgr.FeedF.AdjustTrigger(out bResult);
			WaitForFOpCompletion("SetupForDaqAcqF after _feedMgr.FeedF.AdjustTrigger");
			_ = bResult;	// don't used, but don't want a warning

			_feedMgr.FeedF.Log_ModalSetup("Modal Setup (ready to arm camera)");

			_feedMgr.FeedF.StartCapture();
			WaitForFOpCompletion("SetupForDaqAcqF after _feedMgr.FeedF.StartCapture");

			CompleteStartDaqAcq();
		}

		/// <summary>
		/// For FeedMA it clears old captures, enables external sync, initialises capture and starts
		/// the pretrigger phase before DaqAcquire is launched.
		/// </summary>
		private void SetupForDaqAcqMA()
		{
			if (_feedMgr.FeedMA == null)
				return;

			IrisHSShim shim = _feedMgr.FeedMA.Shim;
			shim.ClearCapturesDirectory();
			shim.EnableExternalSyncIn(true);
			_feedMgr.FeedMA.Log_ModalSetup("Modal Setup (ready to arm camera)");

			_feedMgr.FeedMA.InitForCapture();

			// The pretrigger phase covers sample and pretrigger durations plus one second, e.g. 2
			// s + 0.5 s gives 3.5 s.
			float totalDuration = 1.0f + (float)(_project.DataAcquisition.SampleDuration + _project.PretriggerDuration);
			shim.StartPreTrigger(totalDuration, 0, false);

			CompleteStartDaqAcq();
		}

		/// <summary>
		/// The control block is reset before the new DAQ thread starts. For shaker input,
		/// StartPlayback then runs on this calling thread and can block it while earlier playback
		/// finishes.
		/// </summary>
		private void CompleteStartDaqAcq()
		{
			_daqAcqThreadCtl.Reset();
			_daqAcqThread = new Thread(DaqAcquire);
			_daqAcqThread.Name = "mdl_DaqAcquire";
			_daqAcqThread.IsBackground = true;
			_daqAcqThread.Start();

			if (_project.ModalTemplate.InputMode == InputMode.Shaker)
			{
				StartPlayback();
			}
		}

		/// <summary>
		/// Runs one sample on mdl_DaqAcquire. It waits for the camera, configures and starts the
		/// DAQ, waits for capture to finish and restarts fans. It then handles a DAQ error or
		/// computes the frame range for the feed and saves the sample. A final Invoke chooses
		/// between stopping, the next automatic sample or Ready.
		/// </summary>
		private void DaqAcquire()
		{
			_daqAcqThreadCtl.Active = true;
			_daqAcqHardError = false;
			_daqAcqUserCancel = false;

			// first see if we have excess frames buffered
			if (_feedMgr.FeedPG != null && _feedMgr.FeedPG.FlushCameraBuffers)
			{
				int tot = 0;
				// The FeedPG flush is polled every 100 ms for at most about 10 s.
				while (_feedMgr.FeedPG.FlushCameraBuffers)
				{
					Thread.Sleep(100);
					tot += 100;

					if (tot > 10000)
						break;
				}
			}
			else if (_feedMgr.FeedF != null)
			{
				int tot = 0;
				// FeedF waits while the camera reconfigures, with no limit, and up to about 5 s
				// while the update dialog is open.
				while (_feedMgr.FeedF.Properties.Reconfiguring || (_updFastecDlg != null && tot < 5000))
				{
					Thread.Sleep(100);
					tot += 100;
				}
			}

			// Exceptions here are stored in Error and handled further down, after the camera and
			// fan steps.
			try
			{
				if (!_daqAcqThreadCtl.CancelRequested)
				{
					if (_daqHW == null)
					{
						InitializeDaqHardware();
					}

					// if ADC Clock can be changed, recalculate sample rate - it may have changed
					if (_daqHW.GetADCClockFrequency(_project.RequestedFramerate) != _project.DataAcquisition.AnalysisSampleRate)
					{
						// The sample rate is re-read from the hardware for the requested frame
						// rate and stored in the project if it differs.
						_project.DataAcquisition.AnalysisSampleRate = _daqHW.GetADCClockFrequency(_project.RequestedFramerate);
					}

					double dSampleRate = _project.DataAcquisition.AnalysisSampleRate;
					// Samples per record = duration x rate, truncated, e.g. 2 s at 5120 Hz gives
					// 10240.
					int nTotalSamples = (int)(_project.DataAcquisition.SampleDuration * dSampleRate);

					// triggerLevel is user-specified level in psi or N
					double trigLevel = _project.DataAcquisition.TriggerLevel;
					// Non-US levels are scaled by 0.224809, e.g. 100 becomes 22.48.
					if (_project.UnitSystem != enUnitSystem.US)
					{
						// convert to psi
						trigLevel *= 0.224809;
					}

					// convert Force Level from psi to volts (assume analog voltage range)
					int nChan = _project.DataAcquisition.StimulusChannelNumber;
					double dVltsPerPsi = nChan >= 0 ? _project.DaqDevice.Channels[nChan].Sensitivity : 0.0;
					// Trigger level in volts = level x channel sensitivity / 1000, e.g. 22.48 with
					// sensitivity 10 gives 0.2248 V. With no stimulus channel (-1) the sensitivity
					// and the level are 0.
					double dTriggerLevel = (trigLevel * dVltsPerPsi / 1000.0);    // (load cell sensitivity on 200 psi scale)

					double dm = dVltsPerPsi / 1000.0;

					double dPretriggerFraction = _project.DataAcquisition.PreTriggerPercent;

					int nRefChan = _project.DataAcquisition.ReferenceChannelNumber;
					// The reference channel's sensitivity is scaled the same way, or 0 with no
					// reference channel.
					double dVltsPerRefPsi = (nRefChan >= 0 ? _project.DaqDevice.Channels[nRefChan].Sensitivity : 0.0) / 1000.0;

					_daqHW.Configure(dSampleRate, nTotalSamples, dTriggerLevel, dPretriggerFraction, dm, dVltsPerRefPsi);
					_daqHW.SetDaqChannels(_project.DaqDevice);
					bool usePlaybackHw = _project.InputMode == InputMode.Playback;

					// Playback hardware is used only in Playback input mode; this pane is passed
					// as the callback target.
					_daqHW.AcquireData(this, usePlaybackHw);
				}
			}
			catch (Exception e)
			{
				_daqAcqThreadCtl.Error = e;
			}

			// wait for manual/automatic trigger or for it to return after stop trigger has been ack'd already
			while (_feedMgr.Feed != null && _feedMgr.Feed.AcquisitionActive)
			{
				// Polls in 100 ms steps, with no limit, until the feed reports acquisition
				// inactive.
				Thread.Sleep(100);
			}

			// make sure it grabs 'slightly more than enough' frames
			if (_feedMgr.FeedF != null)
			{
				// FeedF triggers the capture and turns sync-in off, then waits for the camera to
				// leave both snapshot states.
				_feedMgr.FeedF.TriggerCapture();
				_feedMgr.FeedF.SetExternalSyncIn(false);

				CameraFeedState stateAfterCapture = _feedMgr.FeedF.CurrentCameraState;
				// Timeout = whole seconds of total duration x 1000 + 5000 ms, e.g. 2.5 s gives
				// 7000 ms.
				int maxSyncTimeout = ((int)_project.TotalSampleDuration) * 1000 + 5000;		// sum times 1000 ms/s + 5000
				int tot = 0;
				while (tot < maxSyncTimeout)
				{
					stateAfterCapture = _feedMgr.FeedF.CurrentCameraState;
					if (!(stateAfterCapture == CameraFeedState.SnapshotPreTrigger || stateAfterCapture == CameraFeedState.SnapshotPostTrigger))
					{
						break;
					}

					tot += 100;
					System.Threading.Thread.Sleep(100);
				}
			}
			else if (_feedMgr.FeedMA != null)
			{
				IrisHSShim shim = _feedMgr.FeedMA.Shim;
				shim.EnableExternalSyncIn(false);
				// A cancelled FeedMA pass skips the post-trigger phase; otherwise it waits, with
				// the same timeout formula, for CameraStoreComplete.
				if (!_daqAcqUserCancel)
				{
					shim.StartPostTrigger();
					CameraFeedState stateAfterCapture = _feedMgr.FeedMA.CurrentCameraState;
					int maxSyncTimeout = ((int)_project.TotalSampleDuration) * 1000 + 5000;        // sum times 1000 ms/s + 5000
					int tot = 0;
					while (tot < maxSyncTimeout)
					{
						if (_feedMgr.FeedMA.CameraStoreComplete)
						{
							break;
						}
						tot += 100;
						System.Threading.Thread.Sleep(100);
					}
				}
			}

			// push the frames if the subsystem is acquiring
			if (_feedMgr.FeedPG != null)
			{
				_feedMgr.FeedPG.PushFrames = true;
			}

			// Fans are restarted whether or not the sample succeeded.
			if (CameraHasFan)
			{
				DoFanStart();
			}

			// process any DAQTools error from acquisition
			if (_daqAcqThreadCtl.Error != null)
			{
				// On a DAQ error the singleton is disposed, and only the NiDaqMx9185 type gets a
				// re-init dialog. If the dialog isn't accepted, or for any other type, the method
				// returns here without the final Invoke below.
				DaqHardware.Instance.Dispose();

				// display error message - this thread doesn't have access to the GUI system's 
				// error handling mechanisms - call on main thread

				bool proceed = false;
				this.Invoke(new Action(() =>
				{
					if (DaqHardware.Instance.DaqHwType == DaqHW.NiDaqMx9185)
					{
						{
							DaqInitDlg dlg = new DaqInitDlg(_project, _logger);
							if (dlg.ShowDialog(_mainForm) != DialogResult.OK)
							{
								UpdateAcqControls();
								return;
							}

							_daqHW.SetDelegates(OnDaqAcqStateChanged);
							UpdateAcqControls();
							proceed = true;
						}
					}
				}));

				if (!proceed)
				{
					return;
				}
			}
			else if (!_daqAcqThreadCtl.CancelRequested)
			{
				// Reached only without an error or a cancel. A null data list skips saving, and
				// the final step then proceeds as for a good sample.
				List<double[]> data = _daqHW.GetData();
				if (data != null)
				{
					if (_feedMgr.FeedF != null)
					{
						_feedMgr.FeedF.UpdateActualValues();
					}
					TachProcessor tachCount = new TachProcessor();

					// Three counts feed the frame range: pulses the DAQ detected, frames the feed
					// holds, and sync pulses counted in the returned sync array (data[1]).
					uint uiDaqTachCount = _daqHW.GetTachCount();			// number of detected tachs in Daq data
					uint uiTotalCapturedFrames = _feedMgr.Feed.ActualFrameCount;		// number of frames in quasi-circular buffer (PG buffer is consistent)
					int nFrameDelta = 0;									// # frames between device trigger & last frame captured
					uint uiNewTriggerFrameNumber = 0;						// frame number in image buffer corresponding to daq device trigger
					uint uiTachCountFromData = tachCount.CountTachs(data[1]);		// using the daq sync count to check for frame accuracy
					// Frames before the trigger = framerate x pretrigger duration, e.g. 500 x 0.5
					// = 250.
					uint trigFrameInPre = (uint)(_project.ActualFramerate * _project.PretriggerDuration);
					uint trigIdx = (uint)(_triggerIdx / _project.UpsampleFactor);
					// Stereo asks for one frame more than the sync count; the FeedF and FeedMA
					// paths below then subtract one.
					uint requestedFrameCount = _project.ModalTemplate.AcquisitionType == AcquisitionType.StereoCam ?
																		 uiTachCountFromData + 1 : uiTachCountFromData;

					// Cleared here; only a branch that finds a usable frame range sets it.
					_saveRecording = false;

					if (_feedMgr.FeedPG != null)
					{
						// compute frame range to save recording
						// always compute count from trigger frame as zero based index - user identifies time 0
						nFrameDelta = (int)(uiTotalCapturedFrames - uiDaqTachCount); // # frames trigger->last
						// The trigger frame depends on the DAQ hardware. NiDaq9174 uses sync count
						// + delta, e.g. 1000 + 200 = 1200, and QUAVIREX_2108 one less. Other types
						// let the feed locate the DAQ trigger index and add the pretrigger frames.
						if (_daqHW.DaqHwType == DaqHW.NiDaq9174)
						{
							uiNewTriggerFrameNumber = uiTachCountFromData + (uint)nFrameDelta;
						}
						else if (_daqHW.DaqHwType == DaqHW.QUAVIREX_2108)
						{
							// The DT9837A reports no trigger index: counted back from the newest frame
							// (0), past the frames after the record, the record's first sync pulse.
							uiNewTriggerFrameNumber = uiTachCountFromData + (uint)nFrameDelta - 1;
						}
						else
						{
							uiNewTriggerFrameNumber = _feedMgr.FeedPG.FindTriggerPosition(trigIdx) + trigFrameInPre;
						}

						// The checks run in order, and the first failure shows its message and
						// skips the save. They reject no frames, a dropped frame at or after the
						// trigger frame, and a negative delta for NiDaq9174 or one below -5 for
						// NiDaqMxUsb. Last, NiDaqMxUsb needs at least as many frames as sync
						// pulses.
						if (uiTotalCapturedFrames <= 0)
						{
							string msg = "No frames were collected during acquisition.  " +
									"Please ensure that the sync cable is connected to the camera(s).";
							_mainForm.Invoke(new Action(() =>
							{
								MessageBox.Show(_mainForm, msg, "Insufficient Frames", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}));
						}
						else if (_feedMgr.FeedPG.FrameDrops > 0 && _feedMgr.FeedPG.LastDrop >= uiNewTriggerFrameNumber)
						{
							string msg = "Acquired recording appears to have dropped frames.  " +
									"Please check your connections and settings.";
							_mainForm.Invoke(new Action(() =>
							{
								MessageBox.Show(_mainForm, msg, "Insufficient Frames", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}));
						}
						else if (_daqHW.DaqHwType == DaqHW.NiDaq9174 && nFrameDelta < 0 ||
							_daqHW.DaqHwType == DaqHW.NiDaqMxUsb && nFrameDelta < -5)
						{
							// First condition is for NiDaq9174. Trigger frame (via DAQ) must occur when Fastec is
							// firmware triggered, which exactly when last Fastec frame is captured.  Hence
							// # frames trigger -> last (computed as index difference) must be >=0.

							// Second condition is for NiDaqMxUsb.  In this case, we can go negative by a
							// fraction of a frame if we have tach counts greater than 3 and it is moderately
							// likely to be okay in any case since the Iris automatically includes as many
							// frames as are available subsequent to trigger.  We allow ourselves to go back
							// from the last captured frame by 5 frames (as of 5/10/18) to accommodate PointGrey
							// devices with up to a 4 frame buffer.
							string msg = "Acquired recording has too few frames for analysis.  " +
							"Please check your connections and settings.";
							_mainForm.Invoke(new Action(() =>
							{
								MessageBox.Show(_mainForm, msg, "Insufficient Frames", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}));
						}
						else if (_daqHW.DaqHwType == DaqHW.NiDaqMxUsb && uiTotalCapturedFrames < uiTachCountFromData)
						{
							// total capture must have at least as many frames as daq tach count
							string msg = "Acquired recording has too few frames for analysis.  " +
							"Please check your connections and settings.";
							_mainForm.Invoke(new Action(() =>
							{
								MessageBox.Show(_mainForm, msg, "Insufficient Frames", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}));
						}
						else
						{
							_saveRecording = true;
						}
					}
					else if (_feedMgr.FeedF != null)
					{
						// For FeedF, the DAQ-side trigger frame is trigger index - pretrigger
						// frames + sync count, and the delta is the DAQ pulse count minus that.
						uint uiReqPreTrigFrames = _feedMgr.FeedF.ReqPreTriggerFramesNonUser;
						uint uiReqPostTrigFrames = _feedMgr.FeedF.ReqPostTriggerFramesNonUser;
						uint uiActualFramesM1 = uiTotalCapturedFrames - 1;						// the M1 notation means minus 1
						uint uiActualCameraFramesM1 = _feedMgr.FeedF.ActualCameraFrames - 1;

						requestedFrameCount -= 1;

						// determine number of frames displaced between computed trigger and last captured frame
						// (minimum is 0 because components are defined such that the expected timing would make these coincident)
						uint uiDaqTrigFrameNew = trigIdx - trigFrameInPre + uiTachCountFromData;
						// e.g. trigger index 400, 250 pretrigger frames and 1000 sync pulses give
						// 1150; with 1160 DAQ pulses the delta is 10.
						nFrameDelta = (int)(uiDaqTachCount - uiDaqTrigFrameNew);

						// determine whether the input trigger was too early, spot on, or late
						if ((_feedMgr.FeedF.CurrentCameraState != CameraFeedState.SnapshotInactive) || uiTotalCapturedFrames <= 0)
						{
							// A camera not yet back to SnapshotInactive counts as no frames, and
							// the captured count is zeroed.
							_mainForm.Invoke(new Action(() =>
							{
								MessageBox.Show(_mainForm, "No frames were collected during acquisition.  " +
										"Please ensure that the sync cable is connected to the camera.",
										"Insufficient Frames", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}));
							uiTotalCapturedFrames = 0;
						}
						else if (nFrameDelta < 0 || uiTotalCapturedFrames < uiTachCountFromData + nFrameDelta)
						{
							_mainForm.Invoke(new Action(() =>
							{
								MessageBox.Show(_mainForm, "Acquired recording has too few frames for analysis.  " +
										"Please check your connections and settings.", "Insufficient Frames",
										MessageBoxButtons.OK, MessageBoxIcon.Error);
							}));
							uiTotalCapturedFrames = 0;
						}
						else
						{
							// uiTotalCapturedFrames==0 implies nothing worked (trigger bad or other error)
							// we expect the total frame count to be something >= tach count and likely bigger
							// also excess frames might exist from protracted timing - those excess are to last
							// frame captured.

							uint uiTrigFrame = uiActualFramesM1 - (uint)nFrameDelta;
							// The trigger frame counts back from the last frame by the delta, e.g.
							// 1500 frames give 1499 - 10 = 1489. The save then starts sync-count
							// frames before it plus the requested pretrigger, e.g. 1489 - 1000 +
							// 250 = 739.
							uint numToSave = uiTachCountFromData;

							if (uiTrigFrame >= numToSave)
							{
								// there are enough frames before presumed trigger
								uiNewTriggerFrameNumber = uiTrigFrame - numToSave;

								// reduce save count if it means the recording would end prematurely
								uiNewTriggerFrameNumber += uiReqPreTrigFrames;
								// The count is clipped to end at the last camera frame, e.g. 739 +
								// 999 > 1499 trims it to 760.
								if (uiNewTriggerFrameNumber + requestedFrameCount > uiActualCameraFramesM1)
								{
									requestedFrameCount = uiActualCameraFramesM1 - uiNewTriggerFrameNumber;
								}

								_saveRecording = true;
							}
							else
							{
								_mainForm.Invoke(new Action(() =>
								{
									MessageBox.Show(_mainForm, "Acquired recording has too few frames for synchronization.  " +
													"Please check your connections and settings.",
											"Insufficient Frames", MessageBoxButtons.OK, MessageBoxIcon.Error);
								}));
							}
						}
					}
					else if (_feedMgr.FeedMA != null)
					{
						int dbgFanSampleCount = (int)((double)_project.DataAcquisition.AnalysisSampleRate / _project.ActualFramerate);
						IrisHSShim miniShim = _feedMgr.FeedMA.Shim;
						// The shim's own frame total can exceed the feed's count; the difference
						// is subtracted from the range further down.
						int totalCapturedFrames = miniShim.TotalCapturedFrames;            // number of frames in quasi-circular buffer (MA buffer is consistent)

						requestedFrameCount -= 1;

						if (totalCapturedFrames <= 0)
						{
							_mainForm.Invoke(new Action(() =>
							{
								MessageBox.Show(_mainForm, "No frames were collected during acquisition.  " +
										"Please ensure that the sync cable is connected to the camera.",
										"Insufficient Frames", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}));
						}
						else
						{
							// DAQ sample positions are divided by UpsampleFactor to become frame
							// positions.
							int totalSamples = (int)((double)DaqHardware.Instance.TotalSamples / _project.UpsampleFactor);
							int triggeredSampleResc = (int)((double)DaqHardware.Instance.TriggeredSample / _project.UpsampleFactor);
							int preTriggerFrames = (int)(_project.ActualFramerate * _project.PretriggerDuration);
							int requestedFrames = (int)(_project.PostTriggerSampleCount / _project.UpsampleFactor);
							// Frames wanted = pretrigger frames + post-trigger frames, e.g. 250 +
							// 1000 = 1250.
							int totalFrameCount = preTriggerFrames + requestedFrames;
							int startFrameIdx = 0;
							int endFrameIdx = 0;
							int triggerFrameIdx = 0;
							int frameNumForTrigger = -1;

							if (_project.InputMode == InputMode.Playback)
							{
								// In Playback the range ends at the DAQ pulse count, e.g. 1500
								// pulses give frames 250 to 1500; fewer pulses than wanted frames
								// fail.
								frameNumForTrigger = (int)uiDaqTachCount - totalFrameCount;
								if (frameNumForTrigger >= 0)
								{
									startFrameIdx = frameNumForTrigger;
									endFrameIdx = frameNumForTrigger + totalFrameCount;
								}
							}
							else
							{
								// Other inputs count the trigger frame back from the shim's last
								// frame by the frames after the trigger, e.g. 2000 - (1500 - 400)
								// = 900. The range then runs from 900 - 250 = 650 to 2000, and a
								// trigger too early for the pretrigger fails.
								int framesAfterTrigger = (int)uiDaqTachCount - triggeredSampleResc;
								triggerFrameIdx = totalCapturedFrames - framesAfterTrigger;
								frameNumForTrigger = triggerFrameIdx - preTriggerFrames;
								if (frameNumForTrigger >= 0)
								{
									startFrameIdx = frameNumForTrigger;
									endFrameIdx = totalCapturedFrames;
									if (startFrameIdx < 0)
										startFrameIdx = 0;
									if (endFrameIdx > totalCapturedFrames)
										endFrameIdx = totalCapturedFrames;
								}
							}
							if (frameNumForTrigger < 0 || triggerFrameIdx < 0 || endFrameIdx <= startFrameIdx)
							{
								// too few frames
								// means we didn't get an sq wave of sufficient count before the recording buffer ended
								string msg = "Acquired recording has too few frames for synchronization.  ";
								// Impact users are asked to delay by at least the pretrigger
								// duration, shown to one decimal.
								if (_project.InputMode == InputMode.Impact)
								{
									msg += $"Please delay your impact slightly (at least {_project.PretriggerDuration:f1} sec).";
								}
								else
								{
									msg += "Please check your connections and settings.";
								}

								_mainForm.Invoke(new Action(() =>
								{
									MessageBox.Show(_mainForm, msg, "Insufficient Frames",
										MessageBoxButtons.OK, MessageBoxIcon.Error);
								}));
							}
							else
							{
								int expectedUnusedFrameCount = totalCapturedFrames - (int)uiTotalCapturedFrames;
								// Shifts the range into the feed's frame numbering, e.g. 2000 shim
								// frames against 1800 feed frames moves 650..2000 to 450..1800,
								// which must satisfy 0 <= start < end <= 1800.
								_startFrameMA = startFrameIdx - expectedUnusedFrameCount;
								_endFrameMA = endFrameIdx - expectedUnusedFrameCount;

								if (_startFrameMA >= 0 && _startFrameMA < _endFrameMA && _endFrameMA <= uiTotalCapturedFrames)
								{
									// Asks the camera to store only that range and waits up to 60
									// s in 100 ms steps; a store that never completes throws out
									// of DaqAcquire.
									miniShim.TriggerManualSave(_startFrameMA, _endFrameMA);

									_feedMgr.FeedMA.CameraStoreComplete = false;
									int tot = 0;
									while (!_feedMgr.FeedMA.CameraStoreComplete && tot < 60000)
									{
										tot += 100;
										System.Threading.Thread.Sleep(100);
									}
									if (!_feedMgr.FeedMA.CameraStoreComplete)
									{
										throw new Exception("Content_Acquire.DaqAcquire - Camera store failed!");
									}

									_saveRecording = true;
								}
								else // frame counts not expected for 'exact' trigger => upper percent insufficient?
								{
									_mainForm.Invoke(new Action(() =>
									{
										MessageBox.Show(_mainForm, "Unable to determine appropriate frame range.", "Insufficient Frames",
												MessageBoxButtons.OK, MessageBoxIcon.Error);
									}));
								}
							}
						}

						// Any FeedMA failure deletes the in-memory recording, stops recording and
						// turns the fans on.
						if (!_saveRecording)
						{
							miniShim.DeleteImageMemoryRecording();
							miniShim.StopRecording();
							miniShim.SetFansOn(true);
						}
					}

					if (_saveRecording)
					{
						SaveSampleRecording(data, uiNewTriggerFrameNumber, requestedFrameCount);
					}
					else
					{
						// An unusable sample releases the FeedPG circular buffer and counts as a
						// hard error.
						if (_feedMgr.FeedPG != null)
						{
							_feedMgr.FeedPG.ReleaseCircularBuffer();
						}

						_daqAcqHardError = true;
					}
				}
			}

			// Runs on the UI thread. An error or cancel goes through buttonEndAcq_Click, and the
			// state then returns to Ready. Active is still true at this point, so that handler
			// cancels and pushes DataComplete to the feed rather than asking how to end, and for
			// FeedMA discards the camera's memory recording.
			this.Invoke(new Action(() =>
			{
				if (_daqAcqHardError || _daqAcqUserCancel)
				{
					buttonEndAcq_Click(null, null);
					_autoAcqInProgress = false;
					SetRunState(RunState.Ready);
				}
				else if (!_daqAcqThreadCtl.CancelRequested && toggleSwitchAutoAcq.IsOn && _acqAvgSampleCount < _project.DataAcquisition.NumberOfAverages)
				{
					// Automatic series continue while not cancelled and fewer than
					// NumberOfAverages samples are kept, e.g. after sample 3 of 5.
					StartDaqAcq();
				}
				else
				{
					_autoAcqInProgress = false;
					SetRunState(RunState.Ready);
				}
			}));

			// Cleared last, after the UI step, so the end button still sees the pass as active
			// during it.
			_daqAcqThreadCtl.Active = false;
			_daqAcqThreadCtl.CancelRequested = false;
		}

		/// <summary>
		/// Runs on the DAQ thread. It counts the sample in, records its DAQ data as a ModalRecord
		/// and may hold for a preview. It stores the camera recording by feed type, then opens it
		/// to compute optical measurements and plots. Failures after the record is added remove
		/// entry count-1 and decrement the count; a user cancel also sets _daqAcqUserCancel.
		/// </summary>
		private void SaveSampleRecording(List<double[]> data, uint uiNewTriggerFrameNumber, uint requestedFrameCount)
		{
			// save the recording
			DateTime timestamp = DateTime.MinValue;

			_acqAvgSampleCount++;
			// A sample beyond the target raises the target, e.g. a sixth sample with 5 set makes
			// it 6.
			if (_acqAvgSampleCount > _project.ModalTemplate.DataAcquisitionConfiguration.NumberOfAverages)
			{
				_project.ModalTemplate.DataAcquisitionConfiguration.NumberOfAverages = _acqAvgSampleCount;
			}

			string noPathFileName = BuildSampleFileName(_acqAvgSampleCount, ".quavirex");
			_lastRecording = noPathFileName;

			// DAQ arrays are keyed by the project's channel numbers: stimulus from data[0] and
			// reference from data[2], each only when that channel number is 0 or more. Sync is
			// always data[1].
			DaqStream sample = new DaqStream();
			sample.Data = new Dictionary<int, double[]>();
			if (_project.ModalTemplate.DataAcquisitionConfiguration.StimulusChannelNumber >= 0)
			{
				sample.Data.Add(_project.ModalTemplate.DataAcquisitionConfiguration.StimulusChannelNumber, data[(int)ChannelIndex.Stimulus]);
			}
			if (_project.ModalTemplate.DataAcquisitionConfiguration.ReferenceChannelNumber >= 0)
			{
				sample.Data.Add(_project.ModalTemplate.DataAcquisitionConfiguration.ReferenceChannelNumber, data[(int)ChannelIndex.Sensor]);
			}
			sample.Sync = data[(int)ChannelIndex.Sync];

			// capture enough information so we can go back and create 'sample' image once recording has been saved
			ModalRecord cpd = new ModalRecord(DateTime.Today, sample, Path.GetFileName(noPathFileName));
			// The record is added before the recording exists; its timestamp is filled in once the
			// file has been read.
			_project.ModalTemplate.ModalDataContainer.Add(cpd);

			// DAQ-only locations can update now from the DAQ data; optical ones wait for the
			// recording.
			foreach (MeasurementLocationStruct mLoc in _project.MeasurementLocations)
			{
				if (mLoc.ItemType != ItemType.OpticalMeasurementLocation)
					MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(mLoc, enMeasLocChangeType.AcqCompleteSet));
			}

			// Preview applies only to impact input with a FeedF or FeedMA feed, auto-sample off
			// and preview on.
			bool doPreGrapViewRecordingDownload = _project.InputMode == InputMode.Impact &&
																										(_feedMgr.FeedF != null || _feedMgr.FeedMA != null) &&
																										!toggleSwitchAutoAcq.IsOn &&
																										toggleSwitchPreviewImpact.IsOn;
			_project.IsPreRecordingDownload = doPreGrapViewRecordingDownload;

			// Plots are refreshed from the DAQ data before the recording is fetched.
			this.Invoke(new Action(() =>
			{
				ModalDisplacement.ProcessChangedMeasurementLocations(_project);
				this.UpdatePlotDisplays(true);
			}));

			if (doPreGrapViewRecordingDownload)
			{
				// let the user review the impact before the recording is downloaded

				RunState _prevRunState = _runState;

				// The earlier state is restored once the user chooses; Discard returns below,
				// Download carries on.
				this.Invoke(new Action(() =>
				{
					SetRunState(RunState.PreDownload);
				}));

				_preDownloadActive = true;

				int tot = 0;
				// Polls every 100 ms, with no limit, until the download or discard button clears
				// the flag.
				while (_preDownloadActive)
				{
					Thread.Sleep(100);
					tot += 100;
				}

				this.Invoke(new Action(() =>
				{
					SetRunState(_prevRunState);
				}));

				// Discard has already cleared _saveRecording, removed the record and decremented
				// the count.
				if (!_saveRecording)
				{
					return;
				}
			}

			_project.IsPreRecordingDownload = false;

			double sampleRate = _project.DataAcquisition.AnalysisSampleRate;
			double focalLength = (double)_project.ModalTemplate.FocalLength;

			double selectedStereoBaseline = 0;
			string liveCalFilePath = null;

			if (_feedMgr.StereoCalibrated)
			{
				selectedStereoBaseline = _feedMgr.ActiveStereoCalibration.CalibratedBaseline;
				liveCalFilePath = _feedMgr.ActiveStereoCalibration.CalibrationFilePath;
			}

			// FeedPG writes the recording from its frame buffer starting at the trigger frame; a
			// failure shows an error and marks a hard error.
			if (_feedMgr.FeedPG != null)
			{
				if (!_feedMgr.FeedPG.SaveFrameBufferToFile(noPathFileName, uiNewTriggerFrameNumber, requestedFrameCount,
					_project.ModalTemplate.DefaultDistance, (enDistanceUnits)_project.ModalTemplate.DistanceUnit - 1,
					(double)_project.ModalTemplate.FocalLength, (enFrameOrientation)(_project.ModalTemplate.AcquisitionProperties.FrameOrientation - 1),
					_project.ActualFramerate, selectedStereoBaseline, liveCalFilePath, _thresholdLow, _thresholdHigh, _thresholdSetBy))
				{
					// error reporting
					_mainForm.Invoke(new Action(() =>
					{
						MessageBox.Show(_mainForm, "Buffered frame retrieval failed", "Unable to Save Recording",
							 MessageBoxButtons.OK, MessageBoxIcon.Error);
					}));

					_daqAcqHardError = true;
				}
			}
			else if (_feedMgr.FeedF != null)
			{
				// FeedF pauses live view for the download and restores it afterwards; any file
				// already at the target name is deleted first.
				bool bWasLive = _feedMgr.FeedF.Properties.LiveStreaming;
				if (bWasLive)
				{
					_feedMgr.FeedF.LiveDisable();
				}

				string sDir = Path.GetDirectoryName(noPathFileName);
				if (!Directory.Exists(sDir))
				{
					Directory.CreateDirectory(sDir);
				}

				_imageFileAccess.CloseImageFile();

				if (File.Exists(noPathFileName))
				{
					_imageFileAccess.DeleteQuavirexRecording(noPathFileName);
				}

				// Line frequency is 60 when the setting is Hz60, otherwise 50.
				int freq = _appSettingsShared.DefaultLineFrequency == enDefaultLineFreq.Hz60 ? 60 : 50;
				// The recording properties carry the trigger frame and frame count computed in
				// DaqAcquire; enum values are offset by 1 as elsewhere.
				UserRecProps props = new UserRecProps(focalLength, _project.ModalTemplate.DefaultDistance, (enDistanceUnits)((int)_project.ModalTemplate.DistanceUnit - 1),
						0, enAcquisitionType.Monocular, null, freq, (enFrameOrientation)(_project.ModalTemplate.AcquisitionProperties.FrameOrientation - 1),
						0, (int)uiNewTriggerFrameNumber, (int)requestedFrameCount);
				// Only non-automatic thresholds are copied into the properties.
				if (_thresholdSetBy != ThresholdSetMode.Automatic)
				{
					props.ThresholdLow = _thresholdLow;
					props.ThresholdHigh = _thresholdHigh;
					props.ThresholdSetBy = (int)_thresholdSetBy;
				}

				Thread.Sleep(500);

				DialogResult rslt = DialogResult.None;
				DialogResult retry = DialogResult.No;

				// Shows the download dialog again while the user answers Yes. OK ends the loop. No
				// means lost communication, a hard error without a retry prompt, while Abort and
				// any other result ask whether to try again.
				do
				{
					this._downloadDlg = new DownloadRecording(_logger, _feedMgr.FeedF, noPathFileName, props, _downloadInfoPath, (float)_project.ActualFramerate);

					rslt = DialogResult.None;
					this.Invoke(new Action(() =>
					{
						rslt = _downloadDlg.ShowDialog(this);
					}));

					if (rslt == DialogResult.OK)
					{
						break;
					}

					// Reset before each prompt, so a result with no prompt ends the loop; the
					// lambda's return only leaves the lambda.
					retry = DialogResult.No;
					this.Invoke(new Action(() =>
					{
						string msg;
						if (rslt == DialogResult.No)
						{
							_daqAcqHardError = true;
							msg = "Lost communication with the camera";
							MessageBox.Show(_mainForm, msg, "Unable to Download Recording",
									MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}

						if (rslt == DialogResult.Abort)
						{
							msg = "Download of the recording encountered a fatal error.";
							msg += Environment.NewLine + Environment.NewLine;
							msg += "Please check the connection with the camera and close any applications which might be limiting communication bandwidth.";
							msg += Environment.NewLine + Environment.NewLine;
							msg += "Do you want to attempt download again?";
							retry = MessageBox.Show(_mainForm, msg, "Recording Download Failed", MessageBoxButtons.YesNo, MessageBoxIcon.Error);
							return;
						}

						msg = "Download of the recording ";
						msg += rslt == DialogResult.Cancel ? "was cancelled." : "failed.";
						msg += Environment.NewLine + Environment.NewLine;
						msg += "Do you want to attempt download again?";
						retry = MessageBox.Show(_mainForm, msg, "Unable to Download Recording", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					}));
				} while (retry == DialogResult.Yes);

				// Any result but OK counts as a user cancel.
				if (rslt != DialogResult.OK)
				{
					_daqAcqUserCancel = true;
				}

				_feedMgr.FeedF.AbortCapture();
				if (bWasLive)
				{
					_feedMgr.FeedF.LiveEnable();
				}

				// When not downloaded, the record is removed, the count decremented and locations
				// notified, then the method returns without opening a file.
				if (rslt != DialogResult.OK)
				{
					// recording not downloaded
					if (_project.ModalTemplate.ModalDataContainer.Count >= _acqAvgSampleCount)
					{
						_project.ModalTemplate.ModalDataContainer.RemoveAt(_acqAvgSampleCount - 1);
					}
					_acqAvgSampleCount--;
					this.Invoke(new Action(() =>
					{
						MeasLocChangeManager.Instance.NotifyMeasLocChanged();
					}));
					_imageFileAccess.CloseImageFile();
					return;
				}
			}
			else if (_feedMgr.FeedMA != null)
			{
				IrisHSShim miniShim = _feedMgr.FeedMA.Shim;
				// FeedMA pauses live view, points the shim at the sample's folder and removes any
				// old file. The frame range fields are -1 because the manual save already chose
				// the frames.
				bool bWasLive = miniShim.CameraInfo.LiveStreaming;
				if (bWasLive)
				{
					miniShim.LiveDisable();
				}

				string sDir = Path.GetDirectoryName(noPathFileName);
				if (!Directory.Exists(sDir))
				{
					Directory.CreateDirectory(sDir);
				}

				miniShim.ClientRecordingsDirectory = sDir;
				_imageFileAccess.CloseImageFile();

				if (File.Exists(noPathFileName))
				{
					_imageFileAccess.DeleteQuavirexRecording(noPathFileName);
				}

				int freq = _appSettingsShared.DefaultLineFrequency == enDefaultLineFreq.Hz60 ? 60 : 50;
				UserRecProps props = new UserRecProps(focalLength, _project.ModalTemplate.DefaultDistance, (enDistanceUnits)((int)_project.ModalTemplate.DistanceUnit - 1),
						0, enAcquisitionType.Monocular, null, freq, (enFrameOrientation)(_project.ModalTemplate.AcquisitionProperties.FrameOrientation - 1),
						0, -1, -1);
				if (_thresholdSetBy != ThresholdSetMode.Automatic)
				{
					props.ThresholdLow = _thresholdLow;
					props.ThresholdHigh = _thresholdHigh;
					props.ThresholdSetBy = (int)_thresholdSetBy;
				}

				Thread.Sleep(500);

				miniShim.RecordingStorePath = noPathFileName;					// basically the saved file path
				miniShim.UserProperties = props;								// additional properties for Default CINE header
				// Processing is asynchronous. This waits up to 5 s for ProcessingNewRecordingStart
				// to set the active flag, then, with no limit, until the flag clears and the
				// dialog result is in.
				miniShim.DoProcessNewRecording();
				int tot = 0;
				while (!_processingNewRecordingActive && tot < 5000)
				{
					Thread.Sleep(100);
					tot += 100;
				}

				// Processing that never starts is treated as a user cancel, but the sample is kept
				// and the file opened below.
				if (!_processingNewRecordingActive)
				{
					// didn't activate
					_daqAcqUserCancel = true;
				}
				else
				{
					while (_processingNewRecordingActive || _processingNewRecordingResult == DialogResult.None)
					{
						Thread.Sleep(100);
						tot += 100;
					}

					// A result other than OK drops the sample like a failed download.
					if (_processingNewRecordingResult != DialogResult.OK)
					{
						// recording cancelled
						_daqAcqUserCancel = true;
						if (_project.ModalTemplate.ModalDataContainer.Count >= _acqAvgSampleCount)
						{
							_project.ModalTemplate.ModalDataContainer.RemoveAt(_acqAvgSampleCount - 1);
						}
						_acqAvgSampleCount--;
						this.Invoke(new Action(() =>
						{
							MeasLocChangeManager.Instance.NotifyMeasLocChanged();
						}));
						_imageFileAccess.CloseImageFile();
						return;
					}
				}

				if (bWasLive)
				{
					miniShim.LiveEnable();
				}
			}

			// For now, create & dispose uncal copy here
			if (_feedMgr.StereoCalibrated)
			{
				// For a calibrated stereo feed, the uncalibrated copy is named by inserting
				// _uncal, e.g. S_001.quavirex becomes S_001_uncal.quavirex. The calibration dialog
				// writes the calibrated recording under the original name, and the copy is deleted
				// unless _keepStereoUncal is set.
				string stUncalName = noPathFileName.Replace(".quavirex", "_uncal.quavirex");

				// if there is an active calibration then use the calibration to create calibrated stereo recording
				if (_feedMgr.ActiveStereoCalibration != null)
				{
					string calSrcName = stUncalName;
					string calDestName = calSrcName.Replace("_uncal.quavirex", ".quavirex");
					StereoCalibrationDialog scd = new StereoCalibrationDialog(_logger, calSrcName, calDestName,
						_feedMgr.ActiveStereoCalibration.CalibrationFilePath);

					this.Invoke(new Action(() =>
					{
						scd.ShowDialog(_mainForm);
					}));

					if (!_keepStereoUncal)
					{
						ImageFileAccess.DeleteRecordingFiles(calSrcName, false);
					}
				}
			}

			// Opening fails when the result isn't 0 or no properties come back; the sample is then
			// dropped as a hard error.
			if (_imageFileAccess.OpenImageFile(noPathFileName, out _recProps) != 0 || _recProps == null)
			{
				// error reporting
				_mainForm.Invoke(new Action(() =>
				{
					MessageBox.Show(_mainForm, "The sample recording is either empty or damaged.  Please ensure " +
							"that all modal hardware cables are propertly connected.",
							"Sample Recording Invalid", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}));
				_daqAcqHardError = true;
				if (_project.ModalTemplate.ModalDataContainer.Count >= _acqAvgSampleCount)
				{
					_project.ModalTemplate.ModalDataContainer.RemoveAt(_acqAvgSampleCount - 1);
				}
				_acqAvgSampleCount--;
			}
			else
			{
				// Thresholds go into the opened recording's properties, and into the project's
				// recording thresholds while those are still automatic.
				UpdateAcqCount(_acqAvgSampleCount);
				_recProps.Threshold_Low = _thresholdLow;
				_recProps.Threshold_High = _thresholdHigh;
				_recProps.Threshold_SetBy = _thresholdSetBy;

				// when the recording threshold has not been set yet, freeze the current one in project data
				if (_project.ModalTemplate.AcquisitionProperties.RecThresholdSetBy == (int)ThresholdSetMode.Automatic)
				{
					_project.ModalTemplate.AcquisitionProperties.RecThresholdLow = _thresholdLow;
					_project.ModalTemplate.AcquisitionProperties.RecThresholdHigh = _thresholdHigh;
					_project.ModalTemplate.AcquisitionProperties.RecThresholdSetBy = (int)_thresholdSetBy;
				}

				// FeedMA recording stops and fans come back on once the file has opened.
				if (_feedMgr.FeedMA != null)
				{
					IrisHSShim shim = _feedMgr.FeedMA.Shim;
					shim.StopRecording();
					shim.SetFansOn(true);
				}

				// determine if the recording needs to be rotated and let the user know it's happening
				// when they attempt to view the recording
				if (_recProps.FrameOrientationRequested != _recProps.FrameOrientationApplied)
				{
					// While rotating, the image shows a blank frame in the control's background
					// colour, sized to the recording.
					Bitmap map = new Bitmap((int)_recProps.Width, (int)_recProps.Height, PixelFormat.Format32bppArgb);
					using (Graphics grfx = Graphics.FromImage(map))
					{
						SolidBrush brush = new SolidBrush(_imageControl.BackColor);
						grfx.FillRectangle(brush, 0, 0, (int)_recProps.Width, (int)_recProps.Height);
						brush.Dispose();
					}

					_imageControl.SetImage(null, null, map);

					// don't autorotate over a recording with the original filename
					string tempFileNameSrc = noPathFileName;
					// Rotation writes to <name>_rot.quavirex; if that file or folder already
					// exists, a warning is shown and the recording stays unrotated.
					string dnameRot = Path.GetFileNameWithoutExtension(tempFileNameSrc);
					dnameRot += "_rot";
					string directory = Path.GetDirectoryName(tempFileNameSrc);
					string tempFileNameDest = Path.Combine(directory, dnameRot) + ".quavirex";
					string directoryName = Path.Combine(directory, dnameRot);

					if (File.Exists(tempFileNameDest) || Directory.Exists(directoryName))
					{
						_mainForm.Invoke(new Action(() =>
						{
							MessageBox.Show(_mainForm, Properties.Resources.AutoRotateFileConflict, Properties.Resources.ExternalRotateTitle,
														MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}));
					}
					else
					{
						_rotateDlg = new RotateRecordingProcessing(_logger);
						string[] rotInfo = new string[7];
						enResult res = _rotateDlg.PerformRotate(_recProps, _imageFileAccess, _imageControl, tempFileNameDest, _recProps.FrameOrientationRequested,
							out rotInfo[0], out rotInfo[1], out rotInfo[2], out rotInfo[3], out rotInfo[4], out rotInfo[5], out rotInfo[6]);

						// On success the original is deleted and the rotated file renamed back; if
						// the rename fails, the _rot name is kept and opened instead.
						if (res == enResult.OK)
						{
							_imageFileAccess.CloseImageFile();
							_imageFileAccess.DeleteCurrentRecording(true);
							string newName = tempFileNameSrc;

							if (ImageFileAccess.RenameRecording(tempFileNameDest, tempFileNameSrc) != enRenameResult.OK)
							{
								string msg = Properties.Resources.AutoRotateRenameFailure;
								msg += Path.GetFileNameWithoutExtension(tempFileNameDest) + ".quavirex";
								_mainForm.Invoke(new Action(() =>
								{
									MessageBox.Show(_mainForm, msg, Properties.Resources.RenameFailure,
																MessageBoxButtons.OK, MessageBoxIcon.Warning);
								}));
								newName = tempFileNameDest;
							}

							_imageFileAccess.OpenImageFile(newName, out _recProps);
						}
						else
						{
							_mainForm.Invoke(new Action(() =>
							{
								MessageBox.Show(_mainForm, QUAVIREX.Shared.Controls.Properties.Resources.RotationNotCompleted, QUAVIREX.Shared.Controls.Properties.Resources.RotationNotCompletedCaption,
														MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}));
						}
					}
				}

				// first, get the frame we'll be showing to set image
				ushort[] imageData = null;
				byte[] imageBytes = null;

				// Frame 0 is read only for its timestamp, which later becomes the record's
				// timestamp.
				if (_recProps.IsStereo)
				{
					_imageFileAccess.ReadImagePair(0, _recProps, out timestamp, out _, out _, out imageData,
						false, out _, out imageBytes, false, false);
				}
				else
				{
					_imageFileAccess.ReadImage(0, _recProps, out timestamp, out imageData, false, out imageBytes, false, false);
				}

				if (_project.MeasurementLocations.Count > 0)
				{
					// Each optical location adds ceil(100 / location count) to the bar, e.g. 3
					// locations give 34 per step; the bar is set to 100 at the end.
					int pgs = (int)Math.Ceiling(100.0f / _project.MeasurementLocations.Count);
					int progress = 0;
					_measLocCalcProgressPopup = new GenericProcessingDlg("Computing Optical Measurements", " ",
						null, 1, true);
					_mainForm.Invoke(new Action(() =>
					{
						_measLocCalcProgressPopup.Show(_mainForm);
						_measLocCalcProgressPopup.UpdateProgress(progress);
					}));
					foreach (MeasurementLocationStruct mLoc in _project.MeasurementLocations)
					{
						if (mLoc.ItemType == ItemType.OpticalMeasurementLocation)
						{
							_mainForm.Invoke(new Action(() =>
							{
								_measLocCalcProgressPopup.UpdateText("Measurement Location " + mLoc.Name);
							}));

							try
							{
								enResult result = enResult.Unknown;

								// verify that ROI is fully within image
								// the 'ImageSize' is the frame size (typically portrait) rather than the image size (typically landscape)
								// so the ROI can overlap the area that used to be occupied in the original orientation - this is not
								// permissable -- this is really another kind of rotation mismatch, although the program assumes
								// that rotations are absorbed the the ROI values - here we actually need to reprocess the ROI position
								// directly using the orientation specified in the recording - no time for stereo initial placement issues
								Rectangle desired = Rectangle.Round(mLoc.CalcROI);
								// The ROI is checked against the recording's frame, e.g. ROI (600,
								// 400, 100, 100) in a 640 x 480 frame intersects as 40 x 80, so
								// that location is skipped with a warning.
								Rectangle displayed = Rectangle.Round(mLoc.GetDisplayROI(ImageSourceType.StoredAcquisition));
								Rectangle isect = Rectangle.Intersect(new Rectangle(0, 0, (int)_recProps.Width, (int)_recProps.Height), desired);

								if (isect.Width != desired.Width || isect.Height != desired.Height)
								{
									_mainForm.Invoke(new Action(() =>
									{
										string msg = "Measurement Location " + mLoc.Name + " not fully contained in image";
										MessageBox.Show(_mainForm, msg, "Invalid Measurement Location",
												MessageBoxButtons.OK, MessageBoxIcon.Warning);
									}));
								}
								else
								{
									// Optical triax computation runs on the UI thread through
									// Invoke; exceptions from it are swallowed per location.
									this.Invoke(new Action(() =>
									{
										result = ModalDisplacement.ComputeOpticalTriax(_logger, this.ParentForm, _project, _imageFileAccess, _recProps, mLoc, timestamp, (float)sampleRate);
									}));
								}
							}
							catch (Exception)
							{
							}
							progress += pgs;
							_mainForm.Invoke(new Action(() =>
							{
								_measLocCalcProgressPopup.UpdateProgress(progress);
							}));
						}
					}

					_mainForm.Invoke(new Action(() =>
					{
						_measLocCalcProgressPopup.UpdateProgress(100);
					}));
				}

				_imageFileAccess.CloseImageFile();

				cpd.Timestamp = timestamp;
				_project.DaqSampleAlignment(cpd);

				// MinTriggerFrame becomes the smallest non-negative trigger frame over all
				// records, e.g. 12, -1 and 9 give 9; with none it stays Int32.MaxValue.
				int minTrigFrame = Int32.MaxValue;
				foreach (ModalRecord mr in _project.ModalTemplate.ModalDataContainer)
				{
					if (mr.DaqStream.TriggerFrame >= 0 && mr.DaqStream.TriggerFrame < minTrigFrame)
					{
						minTrigFrame = mr.DaqStream.TriggerFrame;
					}
				}
				_project.ModalTemplate.MinTriggerFrame = minTrigFrame;

				// cause mlocs to update any correct time waveforms
				foreach (MeasurementLocationStruct mLoc in _project.MeasurementLocations)
				{
					// All locations, optical ones included now, are marked for recomputation and
					// the graphs rebuilt.
					MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(mLoc, enMeasLocChangeType.AcqCompleteSet));
				}

				this.Invoke(new Action(() =>
				{
					ModalDisplacement.ProcessChangedMeasurementLocations(_project);	// this computes graphs
					this.UpdatePlotDisplays(true);
				}));
			}
		}

		/// <summary>
		/// Starts a frame-time scan on the thread pool and shows a modal progress dialog;
		/// Progress&lt;int&gt; posts each report to the synchronization context current when it was
		/// created.
		/// </summary>
		private void DoScanFrametimes()
		{
			// create a async task to compute tchs - requires file data not on main thread

			ScanFrameTimes sft = new ScanFrameTimes(_logger);

			GenericProcessingDlg processingDialog = new GenericProcessingDlg("Verifying Frame Times", null, 1, true);
			processingDialog.Invisibility = true;
			var progress = new Progress<int>(value =>
			{
				// Here we update the progress.
				processingDialog.UpdateProgress(value);
			});

			var asyncAction = Task.Run<Result>(() => sft.PerformScan(_imageFileAccess, _recProps, progress));

			DialogResult rslt = processingDialog.ShowDialog();

			if (rslt == DialogResult.OK)
			{
				this.Invoke(new Action(() =>
				{
				}));
			}
		}

		public bool DaqAcquireCancelRequested
		{
			get { return _daqAcqThreadCtl.CancelRequested; }
		}

		/// <summary>
		/// Only requests a cancel while the DAQ thread is active; unlike the end button it doesn't
		/// signal the feed.
		/// </summary>
		public void CancelDaqAcquire()
		{
			if (_daqAcqThreadCtl.Active)
			{
				if (!_daqAcqThreadCtl.CancelRequested)
				{
					_daqAcqThreadCtl.CancelRequested = true;
				}
			}
		}

		/// <summary>
		/// Marshals DAQ progress to the UI. Started arms, though SetRunState refuses this for
		/// FeedMA during FanStopWait. Triggered moves to Triggered and Completed records the time;
		/// other messages are ignored.
		/// </summary>
		public void DaqAcquireProgress(AcqMessage msg)        // this may well be called from a background thread
		{
			this.Invoke(new Action(() =>
			{
				// from NI DAQ
				switch (msg)
				{
					case AcqMessage.Started:
						// hope this is the first message.  if not the mainform is in the wrong state
						SetRunState(RunState.Armed);
						break;

					case AcqMessage.Triggered:
						SetRunState(RunState.Triggered);
						break;

					case AcqMessage.Completed:
						_daqCompleteTime = DateTime.Now;
						break;
				}
			}));
		}

		/// <summary>
		/// false returns to the camera tab and hides all plots. true switches to the plots tab and
		/// shows the chosen plot: setting index 0 raises SelectedIndexChanged, while an existing
		/// choice calls the handler directly to reapply it.
		/// </summary>
		private void UpdatePlotDisplays(bool show)
		{
			if (!show)
			{
				tabCtrlCamPlot.SelectTab(tabCamera);
				_plotWfrm.Visible = false;
				_plotFrf.Visible = false;
				_plotCoh.Visible = false;
				return;
			}

			tabCtrlCamPlot.SelectTab(tabPlots);

			if (comboPlotType.SelectedIndex < 0)
			{
				comboPlotType.SelectedIndex = 0;
			}
			else
			{
				comboPlotType_SelectedIndexChanged(null, null);
			}
		}

		/// <summary>
		/// Find the position of the Edge of a step function using a given threshold value
		/// </summary>
		/// <param name="input"></param>
		/// <param name="threshold">Position where there is a change in state</param>
		/// <returns></returns>
		public int FindEdge(double[] input, double threshold = 1.5)
		{
			// Returns the first index where the signal rises from below the threshold to at or
			// above it, e.g. [0, 0.2, 3, 3] gives 2. prev starts at +infinity, so index 0 is never
			// an edge; no edge, or an empty array, returns 0.
			double prev = Double.PositiveInfinity;
			double v = 0;
			int pos = 0;

			for (int i = 0; i < input.Length; i++)
			{
				v = input[i];

				if (prev < threshold && v >= threshold)
				{
					pos = i;
					break;
				}

				prev = v;
			}

			return pos;
		}

		#region UI Event Handlers

		/// <summary>
		/// Lays out the control strip: status text left and count right in the status bar, switches
		/// in a column on the left and button slots centred. With the 892-pixel panel, 142-pixel
		/// buttons and 20-pixel gaps the centre is 446. Three buttons start at 446 - 466/2 = 213,
		/// giving 213, 375 and 537; two start at 446 - 304/2 = 294, giving 294 and 456.
		/// </summary>
		private void panelAcqControls_Resize(object sender, EventArgs e)
		{
			int spY = 5;					// interior spacing
			int spX = 20;
			int tSpcY = 6;					// interior spacing for toggle switches

			// leave status at bottom
			labelStatus.Location = new Point(15, (panelStatus.Height - labelStatus.Height) / 2);
			labelSampleCount.Location = new Point(panelStatus.Right - labelSampleCount.Width - spY, (panelStatus.Height - labelSampleCount.Height) / 2);

			//Center displayed controls
			Point offset = new Point(panelAcqControls.Width / 2, (panelStatus.Top - panelAcqControls.Top) / 2);

			// make central button 'offset'
			int btnY = offset.Y - (buttonCollectNextSample.Height / 2);

			// The switch column is as wide as the widest label, and labels are shifted down half
			// the height difference, e.g. (18 - 15) / 2 = 1.
			int switchesWidthOffset = labelAutoAcq.Width;
			if (labelAcqSound.Width > switchesWidthOffset) switchesWidthOffset = labelAcqSound.Width;
			if (labelPreviewImpact.Width > switchesWidthOffset) switchesWidthOffset = labelPreviewImpact.Width;
			int switchesHeightOffset = toggleSwitchAutoAcq.Height;
			int switchesOffsetTxt = labelAutoAcq.Height;
			int switchesOffset = (switchesHeightOffset - switchesOffsetTxt) / 2;
			int toggleY;

			// PDV2, PDV3 and PDV4 cameras get three switch rows centred on the strip, including
			// Preview Impact; other cameras get two rows without it.
			if (_project != null && (_project.ModalTemplate.AcquisitionProperties.CameraType == CameraType.PDV2 ||
				_project.ModalTemplate.AcquisitionProperties.CameraType == CameraType.PDV3 ||
				_project.ModalTemplate.AcquisitionProperties.CameraType == CameraType.PDV4 )) {
				toggleY = offset.Y - (3 * switchesHeightOffset / 2) - tSpcY;
				labelAutoAcq.Location = new Point(spX, toggleY + switchesOffset);
				toggleSwitchAutoAcq.Location = new Point(spX + switchesWidthOffset + spY, toggleY);
				toggleY = offset.Y - switchesHeightOffset / 2;
				labelPreviewImpact.Location = new Point(spX, toggleY + switchesOffset);
				toggleSwitchPreviewImpact.Location = new Point(spX + switchesWidthOffset + spY, toggleY);
				toggleY = offset.Y + (switchesHeightOffset / 2) + tSpcY;
				labelAcqSound.Location = new Point(spX, toggleY + switchesOffset);
				toggleSwitchAcqSound.Location = new Point(spX + switchesWidthOffset + spY, toggleY);

			} else {
				toggleY = offset.Y - switchesHeightOffset - tSpcY / 2;
				labelAutoAcq.Location = new Point(spX, toggleY + switchesOffset);
				toggleSwitchAutoAcq.Location = new Point(spX + switchesWidthOffset + spY, toggleY);
				toggleY = offset.Y + tSpcY / 2;
				labelAcqSound.Location = new Point(spX, toggleY + switchesOffset);
				toggleSwitchAcqSound.Location = new Point(spX + switchesWidthOffset + spY, toggleY);
			}

			_acqBtnY = btnY;

			int bX = offset.X - (3 * buttonCollectNextSample.Width + 2 * spX) / 2;
			_acqBtnX_3L = bX;

			bX += buttonCollectNextSample.Width + spX;
			_acqBtnX_M = bX;

			bX += buttonCollectNextSample.Width + spX;
			_acqBtnX_3R = bX;

			bX = offset.X - (2 * buttonCollectNextSample.Width + spX) / 2;
			_acqBtnX_2L = bX;

			bX += buttonCollectNextSample.Width + spX;
			_acqBtnX_2R = bX;

			// Reapplies the current state's buttons at the new positions.
			UpdateAcqControls();
		}

		/// <summary>
		/// Rebuilds the strip for _runState: everything is hidden, then the state's controls shown.
		/// Disabled shows the collect button centred with the switches. Ready shows discard,
		/// collect and complete when samples exist, otherwise collect and cancel. Armed, FanStopped
		/// and Triggered show only Cancel, and PreDownload shows download and discard. FanStopWait
		/// shows just the count.
		/// </summary>
		private void UpdateAcqControls()
		{
			if (_project == null)
			{
				panelAcqControls.Visible = false;
				return;
			}

			panelAcqControls.Visible = true;

			// turn everything off
			buttonEndAcq.Visible = false;
			buttonDiscardSample.Visible = false;
			buttonCollectNextSample.Visible = false;
			buttonDownloadRecording.Visible = false;
			labelSampleCount.Visible = false;
			toggleSwitchAutoAcq.Visible = false;
			labelAutoAcq.Visible = toggleSwitchAutoAcq.Visible;
			SetPreviewImpactToggleStatus();
			SetAcqSoundToggleStatus();

			// A completed acquisition turns the collect button into 'New Acquisition'; shaker
			// input labels it 'Play Input Signal'.
			if (_project.AcquisitionComplete)
			{
				// project must be reloaded to do a new acquisition - which cancels saved sample data
				buttonCollectNextSample.Text = "New Acquisition";
			}
			else
			{
				// no Acquisition or in-progress
				buttonCollectNextSample.Text = _project.ModalTemplate.InputMode == InputMode.Shaker ?
						"Play Input Signal" : "Collect Sample";
			}

			if (_runState == RunState.Disabled)
			{
				// if we're not currently collecting, must be positioned to collect data, so
				// we should show sample count and the collection button
				buttonCollectNextSample.Visible = true;
				buttonCollectNextSample.Location = new Point(_acqBtnX_M, _acqBtnY);

				toggleSwitchAutoAcq.Visible = true;
				labelAutoAcq.Visible = toggleSwitchAutoAcq.Visible;
				SetPreviewImpactToggleStatus();
				SetAcqSoundToggleStatus();

				return;
			}

			int ac = _project.DataAcquisition.NumberOfAverages;
			labelSampleCount.Text = _acqAvgSampleCount.ToString() + " of " + ac.ToString() + " Samples Collected";
			labelSampleCount.Visible = true;

			if (_runState == RunState.Ready)
			{
                toggleSwitchAutoAcq.Visible = true;
				labelAutoAcq.Visible = toggleSwitchAutoAcq.Visible;
				SetPreviewImpactToggleStatus();
				SetAcqSoundToggleStatus();
				buttonDiscardSample.Visible = _acqAvgSampleCount > 0;
				buttonDiscardSample.Enabled = true;
				buttonCollectNextSample.Visible = true;
				buttonCollectNextSample.Enabled = true;
				buttonEndAcq.Text = _acqAvgSampleCount > 0 ? "Complete Acquisition" : "Cancel";
				buttonEndAcq.Visible = true;
				buttonEndAcq.Enabled = true;

				if (_acqAvgSampleCount > 0)
				{
					// more than one visible - space out nicely
					buttonDiscardSample.Location = new Point(_acqBtnX_3L, _acqBtnY);
					buttonCollectNextSample.Location = new Point(_acqBtnX_M, _acqBtnY);
					buttonEndAcq.Location = new Point(_acqBtnX_3R, _acqBtnY);
				}
				else
				{
					buttonCollectNextSample.Location = new Point(_acqBtnX_2L, _acqBtnY);
					buttonEndAcq.Location = new Point(_acqBtnX_2R, _acqBtnY);
				}
			}

			if (_runState == RunState.Armed || _runState == RunState.FanStopped)
			{
				buttonEndAcq.Text = "Cancel";
				buttonEndAcq.Location = new Point(_acqBtnX_M, _acqBtnY);
				buttonEndAcq.Visible = true;
				buttonEndAcq.Enabled = true;
			}
			else if (_runState == RunState.Triggered)
			{
				buttonEndAcq.Text = "Cancel";
				buttonEndAcq.Location = new Point(_acqBtnX_M, _acqBtnY);
				buttonEndAcq.Visible = true;
				buttonEndAcq.Enabled = true;
			}
			else if (_runState == RunState.PreDownload)
			{
				buttonDownloadRecording.Location = new Point(_acqBtnX_2L, _acqBtnY);
				buttonDownloadRecording.Visible = true;
				buttonDownloadRecording.Enabled = true;

				buttonDiscardSample.Location = new Point(_acqBtnX_2R, _acqBtnY);
				buttonDiscardSample.Visible = _acqAvgSampleCount > 0;
				buttonDiscardSample.Enabled = true;
			}
		}

		/// <summary>
		/// Serves as Cancel, as Complete Acquisition and as the error path from DaqAcquire. During
		/// a DAQ pass it cancels and signals the feed; during an automatic series between passes it
		/// only requests a cancel. With no samples it disables. Otherwise, if fewer than the target
		/// were kept, the user chooses to accept, restart or reconfigure. Every path restarts the
		/// fans and refreshes the image source.
		/// </summary>
		private void buttonEndAcq_Click(object sender, System.EventArgs e)
		{
			// interrupt the daq stuff
			_daqAcqUserCancel = true;

			// if we're running the mini and the fans were shut off, just turn them back on so we dont have any issues in the field
			if (CameraHasFan)
			{
				DoFanStart();
			}

			bool wasActive = _daqAcqThreadCtl.Active;

			if (_daqAcqThreadCtl.Active)
			{
				_daqAcqThreadCtl.CancelRequested = true;
				_feedMgr.Feed.SetDaqAcqState(ModalDaqAcqState.DataComplete);
			}
			else if (_autoAcqInProgress)
			{
				_daqAcqThreadCtl.CancelRequested = true;
			}
			else if (_acqAvgSampleCount <= 0)
			{
				SetRunState(RunState.Disabled);
			}
			else
			{
				enEndAcquisitionMode mode = enEndAcquisitionMode.Satisfied;
				bool endConfirmed = true;
				// With the target reached, completion needs no confirmation.
				if (_acqAvgSampleCount < _project.ModalTemplate.DataAcquisitionConfiguration.NumberOfAverages)
				{
					EndAcquisitionDlg dlg = new EndAcquisitionDlg();
					if (dlg.ShowDialog(_mainForm) != DialogResult.OK)
					{
						endConfirmed = false;
					}
					else
					{
						mode = dlg.EndAcquisitionMode;
					}
				}

				if (endConfirmed)
				{
					switch (mode)
					{
						case enEndAcquisitionMode.Satisfied:
							{
								CompleteAcquisition();
								SetRunState(RunState.Disabled);
							}
							break;

						// Restart and reconfigure both wipe samples and files first; restart then
						// starts a new sample, while reconfigure disables and opens the configure
						// pane.
						case enEndAcquisitionMode.Restart:
						case enEndAcquisitionMode.Reconfig:
							{
								// confirmed a restart or reconfigure
								PrepRestartReconfig();

								if (mode == enEndAcquisitionMode.Restart)
								{
									StartDaqAcq();
								}

								if (mode == enEndAcquisitionMode.Reconfig)
								{
									SetRunState(RunState.Disabled);
									ReturnToConfig();
								}
							}
							break;
					}
				}
			}

			// A FeedMA pass that was running has its in-memory recording deleted and recording
			// stopped.
			if (wasActive && _feedMgr.FeedMA != null)
			{
				IrisHSShim miniShim = _feedMgr.FeedMA.Shim;
				miniShim.DeleteImageMemoryRecording();
				miniShim.StopRecording();
			}

			EnableThresholdingAndSaturation();
			this.NotifyImageSource();
			GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
			GC.Collect();
		}

		/// <summary>
		/// Live video while the feed grabs images, otherwise the stored acquisition; the editor
		/// reloads ROIs only when the source changes.
		/// </summary>
		private void NotifyImageSource()
		{
			ImageSourceType iSource = ImageSourceType.StoredAcquisition;
			if (_feedMgr.Feed != null && _feedMgr.Feed.GrabImages)
			{
				iSource = ImageSourceType.LiveVideo;
			}

			// update meas loc ROI - which also updates the display algorithms
			if (_measLocEditor.ImageSource != iSource)
			{
				_measLocEditor.ImageSource = iSource;
				_measLocEditor.UpdateRoiLocations();
			}
		}

		/// <summary>
		/// Only acts in PreDownload: clearing the flag lets SaveSampleRecording continue to the
		/// download.
		/// </summary>
		private void buttonDownloadRecording_Click(object sender, EventArgs e)
		{
			if (_runState != RunState.PreDownload)
				return;

			_preDownloadActive = false;
			UpdateAcqCount(_acqAvgSampleCount);

			// need to notify mlocs to pop or one will be missing
			ModalDisplacement.ProcessChangedMeasurementLocations(_project);

			UpdateAcqControls();
		}

		/// <summary>
		/// Works in Ready and PreDownload. In PreDownload it also ends the preview wait with the
		/// sample marked not to save and, for FeedMA, stops and deletes the camera recording. The
		/// newest record, its file and each optical location's last triax are removed when present,
		/// and the count drops by one.
		/// </summary>
		private void buttonDiscardSample_Click(object sender, System.EventArgs e)
		{
			if (_runState != RunState.Ready && _runState != RunState.PreDownload)
			{
				return;
			}

			if (_runState == RunState.PreDownload)
			{
				_saveRecording = false;
				_preDownloadActive = false;

				if (_feedMgr.FeedMA != null)
				{
					IrisHSShim shim = _feedMgr.FeedMA.Shim;
					shim.StopRecording();
					shim.DeleteImageMemoryRecording();
				}
			}

			// delete associated files
			if (_acqAvgSampleCount > 0)
			{
				if (_project.ModalTemplate.ModalDataContainer.Count >= _acqAvgSampleCount)
				{
					ModalRecord mr = _project.ModalTemplate.ModalDataContainer[_acqAvgSampleCount - 1];
					string fName = Path.Combine(_project.RecordingDirectory, mr.RecordingFileName);
					if (File.Exists(fName))
					{
						_imageFileAccess.DeleteQuavirexRecording(fName);
					}

					_project.ModalTemplate.ModalDataContainer.RemoveAt(_acqAvgSampleCount - 1);
				}

				foreach (MeasurementLocationStruct mLoc in _project.MeasurementLocations)
				{
					if (mLoc.ItemType == ItemType.OpticalMeasurementLocation)
					{
						// A triax is removed only when the location holds at least as many as the
						// count, so only the newest sample's entry goes.
						if (mLoc.OpticalTriaxes.Count >= _acqAvgSampleCount)
						{
							mLoc.OpticalTriaxes.RemoveAt(_acqAvgSampleCount - 1);
						}
					}

					MeasLocChangeManager.Instance.UpdateChangeList(new MeasLocChange(mLoc, enMeasLocChangeType.AcqCompleteSet));
				}

				_acqAvgSampleCount--;
			}

			UpdateAcqCount(_acqAvgSampleCount);

			// possibly update plot displays
			ModalDisplacement.ProcessChangedMeasurementLocations(_project);
			UpdateAcqControls();

		}

        #region Toggle switches
        /// <summary>
        /// The switch handlers write straight into the project's plot properties; the auto switch
        /// also re-evaluates the preview and sound switches.
        /// </summary>
        private void toggleSwitchAutoAcq_Toggled(object sender, System.EventArgs e)
        {
            _project.ModalTemplate.PlotProperties.AutoAcquisition = toggleSwitchAutoAcq.IsOn;

            SetPreviewImpactToggleStatus();
            SetAcqSoundToggleStatus();
        }

        private void toggleSwitchAcqSound_Toggled(object sender, System.EventArgs e)
        {
            _project.ModalTemplate.PlotProperties.AcquisitionSoundEffects = toggleSwitchAcqSound.IsOn;
        }

        private void toggleSwitchPreviewImpact_Toggled(object sender, EventArgs e)
        {
            _project.ModalTemplate.PlotProperties.AutoMxDownload = !toggleSwitchPreviewImpact.IsOn;
        }

        /// <summary>
        /// Sound is offered only for impact input, is visible along with the auto switch, and is
        /// usable only with auto-sample on; turning auto off forces sound off and disables it.
        /// </summary>
        private void SetAcqSoundToggleStatus()
        {
            if (_project.InputMode == InputMode.Impact)
            {
                toggleSwitchAcqSound.Visible = toggleSwitchAutoAcq.Visible;

                if (toggleSwitchAutoAcq.IsOn == true)
                {
                    toggleSwitchAcqSound.Enabled = true;
                }
                else
                {
                    if (toggleSwitchAcqSound.IsOn == true)
                        toggleSwitchAcqSound.IsOn = false;
                    toggleSwitchAcqSound.Enabled = false;
                }
            }
            else
            {
                toggleSwitchAcqSound.Visible = false;
            }

            labelAcqSound.Visible = toggleSwitchAcqSound.Visible;
        }

        /// <summary>
        /// Preview is offered only for impact input on PDV2, PDV3 or PDV4 cameras and only with
        /// auto-sample off; turning auto on forces it off and disables it.
        /// </summary>
        private void SetPreviewImpactToggleStatus()
        {
            if (_project.InputMode == InputMode.Impact &&
                (_project.ModalTemplate.AcquisitionProperties.CameraType == CameraType.PDV2 ||
                _project.ModalTemplate.AcquisitionProperties.CameraType == CameraType.PDV3 ||
                _project.ModalTemplate.AcquisitionProperties.CameraType == CameraType.PDV4))
            {
                toggleSwitchPreviewImpact.Visible = toggleSwitchAutoAcq.Visible;

                if (toggleSwitchAutoAcq.IsOn == true)
                {
                    toggleSwitchPreviewImpact.IsOn = false;
                    toggleSwitchPreviewImpact.Enabled = false;
                }
                else
                {
                    toggleSwitchPreviewImpact.Enabled = true;
                }
            }
            else
            {
                toggleSwitchPreviewImpact.Visible = false;
            }

            labelPreviewImpact.Visible = toggleSwitchPreviewImpact.Visible;
        }

        #endregion

        /// <summary>
        /// Wipes the current series. Image files are released before the recording directory is
        /// deleted recursively, then stored samples and optical triaxes are cleared and the count
        /// reset. The project is saved as incomplete and pulled into the hierarchy.
        /// </summary>
        private void PrepRestartReconfig()
        {
            QUAVIREX.Modal.Structs.AppControl.Instance.NotifyReleaseImageFiles();

            // delete any stored files
            if (Directory.Exists(_project.RecordingDirectory))
            {
                Directory.Delete(_project.RecordingDirectory, true);
            }

            // update project state
            _project.ModalTemplate.ModalDataContainer.Clear();
            foreach (MeasurementLocationStruct mLoc in _project.MeasurementLocations)
            {
                if (mLoc.ItemType == ItemType.OpticalMeasurementLocation)
                    mLoc.OpticalTriaxes.Clear();
            }
            _acqAvgSampleCount = 0;

            MeasLocChangeManager.Instance.NotifyMeasLocChanged();

            _project.AcquisitionComplete = false;
            _project.Save(this);
            MainModalForm.Hierarchy_ModalProject.PullSamples();

            // redundant - will be done by SetRunState, but need to send it after the push to
            // the hierarchy to update import dialogs
            CommEvents.Instance.NotifyHierarchyChanged(MainModalForm.Hierarchy_ModalProject.Id);
        }

        /// <summary>
        /// Flushes pending location changes first. A completed project asks what to do: clone,
        /// restart (wipe, enable auto acquire and open configure) or reconfigure, while cancelling
        /// does nothing. Otherwise the next sample is collected.
        /// </summary>
        private void buttonCollectNextSample_Click(object sender, EventArgs e)
        {
            if (MeasLocChangeManager.Instance.ChangeCount > 0)
            {
                MeasLocChangeManager.Instance.NotifyMeasLocChanged();
                MeasLocChangeManager.Instance.ClearChangeList();
            }
            // if a sample was already acquired, this is like starting a new acquisition
            if (_project.AcquisitionComplete)
            {
                // allow user to change modes
                ProjectHasDataDlg dlg = new ProjectHasDataDlg();
                if (dlg.ShowDialog(_mainForm) == DialogResult.OK)
                {
                    switch (dlg.ProjectHasDataAction)
                    {
                        case enProjHasDataAction.Clone:
                            {
                                // tell the display control to release it's pointer to the recording image
                                // because that recording is about to be closed/overwritten
                                if (_imageControl != null && _imageControl.AnnotationContainer != null)
                                {
                                    _imageControl.AnnotationContainer.ActivateAnnotation((Annotation)null);
                                }

                                ModalDisplacement.ProcessChangedMeasurementLocations(_project);
                                _project.Save(this);

                                _feedMgr.DetachFromFeed();
                                StopImageThreads();

                                // ask primary form to clone the project - this is a tad clumsy but...
                                ((MainModalForm)(this.ParentForm)).CloneProject(enPrimaryActionType.Acquire);
                            }
                            return;

                        case enProjHasDataAction.Restart:
                            {
                                PrepRestartReconfig();
                                ((MainModalForm)(this.ParentForm)).EnableAutoAcquire();
                                ((MainModalForm)(this.ParentForm)).RequestContentPane(enPrimaryActionType.Configure);
                            }
                            return;

                        case enProjHasDataAction.Reconfig:
                            {
                                PrepRestartReconfig();
                                ReturnToConfig();
                            }
                            return;

                        default:
                            throw new Exception("Content_Acquire.InitializeAcquisition - Unrecognized action");
                    }
                }
                else
                {
                    // user changed their mind
                    return;
                }
            }

            // collect next sample
            CollectNextSample();
        }

        /// <summary>
        /// Validates on the UI thread through Invoke, recording the outcome in doCollect. A feed
        /// must exist, the camera count must fit the acquisition type (stereo also needs
        /// calibration), and the NiDaqMx9185 type must pass its init dialog. It then checks disk
        /// space, clears thresholding, starts a new series from Disabled, checks shaker input,
        /// waits briefly for live frames and starts the sample.
        /// </summary>
        private void CollectNextSample()
        {
            bool doCollect = false;
            this.Invoke(new Action(() =>
            {
                if (_completeActivation)
                {
                    _completeActivation = false;
                    CompleteCameraActivation();
                }

                if (_feedMgr.Feed == null)
                {
                    // display reconfigure UI

                    MessageBox.Show(_mainForm, "No camera has been detected.  Please connect your camera(s).",
                                                                "Camera Not Found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                bool validCameras = true;

                if (_project.ModalTemplate.AcquisitionType == AcquisitionType.StereoCam)
                {
                    if (_feedMgr.Feed.CamerasFound != 2 || !_feedMgr.StereoCalibrated)
                    {
                        validCameras = false;
                    }
                }

                if (_project.ModalTemplate.AcquisitionType == AcquisitionType.MonoCam && _feedMgr.Feed.CamerasFound != 1)
                {
                    validCameras = false;
                }

                if (!validCameras)
                {
                    string msg = "Current camera configuration is invalid for specified acquisition type.  " +
                                    "Please reconfigure your camera(s).";
                    MessageBox.Show(_mainForm, msg, "Invalid Camera Setup",
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (DaqHardware.Instance.DaqHwType == DaqHW.NiDaqMx9185)
                {
                    DaqInitDlg dlg = new DaqInitDlg(_project, _logger);
                    if (dlg.ShowDialog(_mainForm) != DialogResult.OK)
                    {
                        UpdateAcqControls();
                        return;
                    }

                    _daqHW = DaqHardware.Instance;
                    _daqHW.SetDelegates(OnDaqAcqStateChanged);
                    UpdateAcqControls();
                }

                UpdatePlotDisplays(false);

                doCollect = true;
            }));

            if (!doCollect)
            {
                return;
            }

            // ensure there is enough disk space to store the data
            if (!DiskSpaceManager.PerformCheck_Acquire(_project.FileName, this._currMfs.Width,
                    this._currMfs.Height, (int)Math.Ceiling(_project.TotalSampleDuration * _project.ActualFramerate),
                    _project.DataAcquisition.NumberOfAverages - this._acqAvgSampleCount,
                    (_project.ModalTemplate.AcquisitionType == AcquisitionType.StereoCam)))
            {
                // The disk check covers the remaining samples at the current frame size, e.g. 2.5
                // s at 500 fps is 1250 frames for each of 5 - 2 = 3 samples; too little space
                // stops here.
                return;
            }

            // if thresholding is enabled, turn it off before acquisition/recording of the data.  This way we'll
            // get saturation information when the display becomes active in the future
            if (_imageControl.ThresholdingActive)
            {
                // Thresholding is removed before recording. When the notice popup is enabled, the
                // method returns after showing it and the user starts the sample again.
                _imageControl.ClearMapping();
                _imageControl.ThresholdMappingActive(false);
                if (_appSettingsModal.DispThresholdOffMsg)
                {
                    Form thropForm = new THoldOffPopup();
                    thropForm.FormClosed += Thop_FormClosed;
                    thropForm.Show(this);
                    return;
                }
            }

            // Only the first sample of a series runs InitializeAcquisition.
            if (_runState == RunState.Disabled)
            {
				InitializeAcquisition();
				NotifyImageSource();
			}

            // expected shaker input must have file available.  active playback is async, as
            // is DAQ so file for shaker is guaranteed to be in place in time - if not, there is a UI issue
            if (_project.ModalTemplate.InputMode == InputMode.Shaker)
            {
                // Shaker input needs either a user file name or a built-in excitation resource.
                bool valid = true;
                if (_project.ShakerProperties.UserDefinedFile)
                {
                    if (_project.ModalTemplate.ShakerProperties.ExcitationFile == null ||
                                                _project.ModalTemplate.ShakerProperties.ExcitationFile.Length <= 0)
                    {
                        valid = false;
                    }
                }
                else
                {
                    if (_project.ShakerProperties.ExcitationResource == enExcitationResource.None)
                    {
                        valid = false;
                    }
                }

                if (!valid)
                {
                    this.Invoke(new Action(()=>
                    {
                        string msg = "No excitation file specified in Configuration";
                        MessageBox.Show(_mainForm, msg, "Shaker Project Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }));

                    return;
                }
            }

            // for PointGrey (MachVis) Fastec and Mini (other than the first in a series), we've already captured frames and saved
            // into the recording file, so we don't need to store them in the frame queue.
            if (_feedMgr.FeedPG != null)
            {
                // The FeedPG live-frame flag follows the setting on the first sample or whenever
                // it differs.
                if (_acqAvgSampleCount <= 0 || _feedMgr.FeedPG.ShowLiveAcqFrames != _appSettingsModal.ShowAcquisitionLiveFrames)
                {
                    _feedMgr.FeedPG.ShowLiveAcqFrames = _appSettingsModal.ShowAcquisitionLiveFrames;
                }
            }

            // wait until at least 4 frames have been grabbed
            lock (_liveCountLock)
            {
                // Waits up to about 1 s, in 50 polls of 20 ms, for more than 3 live frames; the
                // sample starts either way.
                _numliveFrames = 0;
                _countLiveFrames = true;
            }

            for (int i = 0; i < 1000; i += 20)
            {
                lock (_liveCountLock)
                {
                    if (_numliveFrames > 3)
                    {
                        _countLiveFrames = false;
                        break;
                    }
                }

                Thread.Sleep(20);
            }

            StartDaqAcq();
        }

        private void Thop_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Unhooks the popup and stores the don't-show choice in the settings.
            var dialog = (sender as Form);
            dialog.FormClosed -= Thop_FormClosed;

            // check if user wants to switch off dialog
            if ((sender as THoldOffPopup).GetDontShow())
            {
                _appSettingsModal.DispThresholdOffMsg = false;
            }
        }

        /// <summary>
        /// Index 0 is Time, 1 FRF and 2 Coherence, matching the combo items; the choice is stored
        /// as the project's live plot preference.
        /// </summary>
        private void comboPlotType_SelectedIndexChanged(object sender, EventArgs e)
        {
            _plotWfrm.Visible = false;
            _plotFrf.Visible = false;
            _plotCoh.Visible = false;

            if (comboPlotType.SelectedIndex == 0)
            {
                _plotWfrm.Visible = true;

                _project.ModalTemplate.PlotProperties.LiveDisplayPlotPreference = PlotPreference.WaveForm;
            }
            else if (comboPlotType.SelectedIndex == 1)
            {
                _plotFrf.Visible = true;

                _project.ModalTemplate.PlotProperties.LiveDisplayPlotPreference = PlotPreference.Freq_Phase;
            }
            else if (comboPlotType.SelectedIndex == 2)
            {
                _plotCoh.Visible = true;

                _project.ModalTemplate.PlotProperties.LiveDisplayPlotPreference = PlotPreference.Coherence;
            }

            return;
        }

        /// <summary>
        /// Leaves for the configure pane only when Disabled.
        /// </summary>
        private void ReturnToConfig()
        {
            if (_runState != RunState.Disabled)
            {
                return;
            }
            ((MainModalForm)(this.ParentForm)).RequestContentPane(enPrimaryActionType.Configure);
        }

        /// <summary>
        /// Leaving the camera tab ends any annotation edit and reprocesses locations, so the plots
        /// see the latest ROIs.
        /// </summary>
        private void tabCtrlCamPlot_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            if (e.TabPage == tabCamera)
            {
                if (_imageControl != null && _imageControl.AnnotationContainer != null)
                {
                    _imageControl.AnnotationContainer.ActivateAnnotation((Annotation)null);
                }
                ModalDisplacement.ProcessChangedMeasurementLocations(_project);
            }
        }

        private void tabCtrlCamPlot_Selected(object sender, TabControlEventArgs e)
        {
            TabPage selPage = e.TabPage;
        }

        #region Utilities

        /// <summary>
        /// Starts shaker excitation. For the NI923X_3X type the waveform is loaded into the DAQ
        /// output. Otherwise it plays on the sound card after any earlier playback ends and a
        /// delay: 3 s for the first sample, else sample duration x pretrigger percent, e.g. 2 s x
        /// 20% = 400 ms.
        /// </summary>
        private void StartPlayback()
        {
            // Load anything stimulus that may need to be done first (we know there will never more than one invocation of
            // this per device)

            ShakerProperties shake = _project.ModalTemplate.ShakerProperties;

            // NI USB only supports one analog Daq per hw device, so we either have an ouput-only or a daq-only system
            if (_daqHW.DaqHwType == DaqHW.NI923X_3X)
            {
                // A user file is read as float samples through AudioFileReader; a built-in signal
                // comes from the extracted resource through WaveFileReader.
                if (shake.UserDefinedFile)
                {
                    using (AudioFileReader reader = new AudioFileReader(shake.ExcitationFile))
                    {
                        float[] sampleBuffer = new float[reader.Length];
                        reader.Read(sampleBuffer, 0, (int)reader.Length);

                        // Samples are widened to double for LoadOutputWaveform.
                        double[] data = Array.ConvertAll<float, double>(sampleBuffer, x => x);
                        _daqHW.LoadOutputWaveform(data);
                    }
                }
                else
                {
                    // extract the default res: note that the resource extractor will return
                    // a null stream in a WAVE file if there isn't one there.
                    using (WaveStream stream = new WaveFileReader(_project.ExtractShakerExcitationResource()))
                    {
                        float[] sampleBuffer = new float[stream.Length];
                        var sampleStream = stream.ToSampleProvider();
                        sampleStream.Read(sampleBuffer, 0, (int)stream.Length);

                        double[] data = Array.ConvertAll<float, double>(sampleBuffer, x => x);
                        _daqHW.LoadOutputWaveform(data);
                    }
                }
            }
            else
            {
                if (outputDevice == null)
                {
                    outputDevice = new WaveOutEvent();
                    outputDevice.PlaybackStopped += OnPlaybackStopped;
                }

                // Load the indicated media (a built-in signal not yet extracted is, as for the DAQ output) - the reader must stay open while it is played
                AudioFileReader reader = new AudioFileReader(shake.UserDefinedFile || File.Exists(shake.ExcitationFile) ? shake.ExcitationFile : _project.ExtractShakerExcitationResource());
                // Sound card output uses 4 buffers and 1000 ms latency; the previous reader is
                // disposed only after the new one is attached.
                outputDevice.NumberOfBuffers = 4;
                outputDevice.DesiredLatency = 1000;
                outputDevice.Init(reader);
                if (_playbackReader != null)
                {
                    _playbackReader.Dispose();
                }
                _playbackReader = reader;

                // wait until current playback completes
                while (outputDevice.PlaybackState == PlaybackState.Playing)
                {
                    Thread.Sleep(50);
                }

                // start the active playback
                if (_acqAvgSampleCount == 0)
                {
                    // only has to be long enough to be assured that the first average will appear in the
                    // in the collection that the subsequent averages wait upon.
                    Thread.Sleep(3000);
                }
                else
                {
                    Thread.Sleep((int)(1000.0 * _project.DataAcquisition.SampleDuration *
                                            _project.DataAcquisition.PreTriggerPercent / 100.0));
                }
                outputDevice.Play();

            }
        }

        private void OnPlaybackStopped(object sender, StoppedEventArgs args)
        {
            // ignore at this time
        }

        /// <summary>
        /// The cues of the acquisition's steps: the camera and DAQ armed, the trigger seen, all
        /// averages collected.
        /// </summary>
        private enum enAcquisitionSound
        {
            Armed,
            Triggered,
            Ready
        }

        /// <summary>
        /// With the project's sound effects on, plays the step's cue on the sound card: a short
        /// tone, rising from Armed to Triggered, and a longer low one for Ready. Each cue has an
        /// output of its own, disposed when it has played.
        /// </summary>
        private void PlayAcquisitionSound(enAcquisitionSound sound)
        {
            if (!_project.ModalTemplate.PlotProperties.AcquisitionSoundEffects)
            {
                return;
            }

            // Armed plays 660 Hz, Triggered 880 Hz and Ready 440 Hz. Ready lasts 400 ms and the
            // others 150 ms, as a 22050 Hz mono sine at gain 0.25.
            double frequency = sound == enAcquisitionSound.Armed ? 660 : sound == enAcquisitionSound.Triggered ? 880 : 440;
            int milliseconds = sound == enAcquisitionSound.Ready ? 400 : 150;
            ISampleProvider tone = new NAudio.Wave.SampleProviders.SignalGenerator(22050, 1)
            {
                Type = NAudio.Wave.SampleProviders.SignalGeneratorType.Sin,
                Frequency = frequency,
                Gain = 0.25
            }.Take(TimeSpan.FromMilliseconds(milliseconds));

            WaveOutEvent cue = new WaveOutEvent();
            // Take ends the stream, so playback stops and this handler disposes the output.
            cue.PlaybackStopped += (sender, args) => cue.Dispose();
            cue.Init(tone);
            cue.Play();
        }

        #endregion

        #region Windowing

        private void checkBoxApplyWindow_CheckedChanged(object sender, EventArgs e)
        {
            // The apply choice is stored on the project and windowing listeners are notified.
            _project.ApplyWindowToWfrmPlots = checkBoxApplyWindow.Checked;

            MeasLocChangeManager.Instance.NotifyWindowingChanged();
        }

        /// <summary>
        /// Opens the window dialog only for a custom input window with Apply checked;
        /// WindowingChanged runs only when the percent-time parameter actually changed.
        /// </summary>
        private void buttonAdjustWindow_Click(object sender, EventArgs e)
        {
            if (_project.ModalTemplate.WindowProperties.InputWindowType != InputWindowType.Custom)
            {
                return;
            }

            if (!checkBoxApplyWindow.Checked)
            {
                return;
            }

            WindowConfigDlg dlg = new WindowConfigDlg();
            dlg.SetProperties("Force Window Configuration", "Percent Time",
                _project.ModalTemplate.WindowProperties.InputWindowParameter,
                InputWindowType.Custom, OutputWindowType.Uniform);

            if (dlg.ShowDialog(_mainForm) == DialogResult.OK)
            {
                double newParm;
                dlg.GetProperties(out newParm);

                // notify waveform column if not same
                bool difParms = (_project.ModalTemplate.WindowProperties.InputWindowParameter != newParm);

                _project.ModalTemplate.WindowProperties.InputWindowParameter = newParm;

                if (difParms)
                {
                    _project.WindowingChanged();
                }
            }
        }
        #endregion

        #endregion

        #endregion

        #region Utility Functions

        /// <summary>
        /// Blocks typing in the combo boxes.
        /// </summary>
        private void comboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // no key presses (deprecated)
            e.Handled = true;
        }

        /// <summary>
        /// Swallows the Delete key in the combo boxes.
        /// </summary>
        private void comboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
            }
        }

        #endregion // Utility Functions (may no longer be needed)

        #region Override Entry Points

        /// <summary>
        /// Releases the plots, then runs ChangingContext, which detaches the feed unless it
        /// declines because an acquisition is in progress.
        /// </summary>
        public override void Cleanup()
        {
            _plotCoh.Cleanup();
            _plotFrf.Cleanup();
            _plotWfrm.Cleanup();

            ChangingContext(false);		// just request to cleanup cameras
        }

        public override void OnMeasLocSettingsRequest()
        {
            if (_measLocEditor != null)
            {
                _measLocEditor.OnMeasLocSettings(this, null);
            }
        }

        #endregion

        #region Settings

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a 100-pixel control strip above a bottom-tabbed Camera/Plots area. The
        /// plot combo lists Time, FRF and Coherence in the order comboPlotType_SelectedIndexChanged
        /// expects. Button and switch positions set here are replaced by panelAcqControls_Resize.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContMainVert  = new System.Windows.Forms.SplitContainer();
            this.panelAcqControls = new System.Windows.Forms.Panel();
            this.labelPreviewImpact = new System.Windows.Forms.Label();
            this.labelAcqSound = new System.Windows.Forms.Label();
            this.labelAutoAcq = new System.Windows.Forms.Label();
            this.buttonDownloadRecording = new System.Windows.Forms.Button();
            this.toggleSwitchAutoAcq = new DevExpress.XtraEditors.ToggleSwitch();
            this.toggleSwitchAcqSound = new DevExpress.XtraEditors.ToggleSwitch();
            this.toggleSwitchPreviewImpact = new DevExpress.XtraEditors.ToggleSwitch();
            this.buttonDiscardSample = new System.Windows.Forms.Button();
            this.panelStatus = new System.Windows.Forms.Panel();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelSampleCount = new System.Windows.Forms.Label();
            this.buttonCollectNextSample = new System.Windows.Forms.Button();
            this.buttonEndAcq = new System.Windows.Forms.Button();
            this.tabCtrlCamPlot = new System.Windows.Forms.TabControl();
            this.tabCamera = new System.Windows.Forms.TabPage();
            this.splitContCamVert = new System.Windows.Forms.SplitContainer();
            this.panelCtrlCamera = new System.Windows.Forms.Panel();
            this.labelMeasurementLocations = new System.Windows.Forms.Label();
            this.panelMLocs = new System.Windows.Forms.Panel();
            this.panelImage = new System.Windows.Forms.Panel();
            this.labelCenterImageDaqSetup = new System.Windows.Forms.Label();
            this.labelCenterImageCameraSetup = new System.Windows.Forms.Label();
            this.labelFullImage = new System.Windows.Forms.Label();
            this.tabPlots = new System.Windows.Forms.TabPage();
            this.splitContPlotsVert = new System.Windows.Forms.SplitContainer();
            this.panelPlotOptions = new System.Windows.Forms.Panel();
            this.buttonAdjustWindow = new System.Windows.Forms.Button();
            this.labelWindow = new System.Windows.Forms.Label();
            this.checkBoxApplyWindow = new System.Windows.Forms.CheckBox();
            this.comboPlotType = new System.Windows.Forms.ComboBox();
            this.labelPlotType = new System.Windows.Forms.Label();
            this.panelPlots = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.labelFullWindow = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContMainVert)).BeginInit();
            this.splitContMainVert  .Panel1.SuspendLayout();
            this.splitContMainVert  .Panel2.SuspendLayout();
            this.splitContMainVert  .SuspendLayout();
            this.panelAcqControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toggleSwitchAutoAcq.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toggleSwitchAcqSound.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toggleSwitchPreviewImpact.Properties)).BeginInit();
            this.panelStatus.SuspendLayout();
            this.tabCtrlCamPlot.SuspendLayout();
            this.tabCamera.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContCamVert)).BeginInit();
            this.splitContCamVert.Panel1.SuspendLayout();
            this.splitContCamVert.Panel2.SuspendLayout();
            this.splitContCamVert.SuspendLayout();
            this.panelCtrlCamera.SuspendLayout();
            this.panelImage.SuspendLayout();
            this.tabPlots.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContPlotsVert)).BeginInit();
            this.splitContPlotsVert.Panel1.SuspendLayout();
            this.splitContPlotsVert.Panel2.SuspendLayout();
            this.splitContPlotsVert.SuspendLayout();
            this.panelPlotOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContMainVert
            // 
            this.splitContMainVert  .Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContMainVert  .FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContMainVert  .IsSplitterFixed = true;
            this.splitContMainVert  .Location = new System.Drawing.Point(0, 0);
            this.splitContMainVert  .Margin = new System.Windows.Forms.Padding(0);
            this.splitContMainVert  .Name = "splitContMainVert";
            this.splitContMainVert  .Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContMainVert  .Panel1
            // 
            this.splitContMainVert  .Panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitContMainVert  .Panel1.Controls.Add(this.panelAcqControls);
            this.splitContMainVert  .Panel1MinSize = 0;
            // 
            // splitContMainVert  .Panel2
            // 
            this.splitContMainVert  .Panel2.BackColor = System.Drawing.SystemColors.ControlLight;
            this.splitContMainVert  .Panel2.Controls.Add(this.tabCtrlCamPlot);
            this.splitContMainVert  .Panel2MinSize = 0;
            this.splitContMainVert  .Size = new System.Drawing.Size(892, 479);
            this.splitContMainVert  .SplitterDistance = 100;
            this.splitContMainVert  .SplitterWidth = 1;
            this.splitContMainVert  .TabIndex = 1;
            // 
            // panelAcqControls
            // 
            this.panelAcqControls.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelAcqControls.Controls.Add(this.labelPreviewImpact);
            this.panelAcqControls.Controls.Add(this.labelAcqSound);
            this.panelAcqControls.Controls.Add(this.labelAutoAcq);
            this.panelAcqControls.Controls.Add(this.buttonDownloadRecording);
            this.panelAcqControls.Controls.Add(this.toggleSwitchAutoAcq);
            this.panelAcqControls.Controls.Add(this.toggleSwitchAcqSound);
            this.panelAcqControls.Controls.Add(this.toggleSwitchPreviewImpact);
            this.panelAcqControls.Controls.Add(this.buttonDiscardSample);
            this.panelAcqControls.Controls.Add(this.panelStatus);
            this.panelAcqControls.Controls.Add(this.buttonCollectNextSample);
            this.panelAcqControls.Controls.Add(this.buttonEndAcq);
            this.panelAcqControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelAcqControls.Location = new System.Drawing.Point(0, 0);
            this.panelAcqControls.Name = "panelAcqControls";
            this.panelAcqControls.Size = new System.Drawing.Size(892, 100);
            this.panelAcqControls.TabIndex = 15;
            this.panelAcqControls.Resize += new System.EventHandler(this.panelAcqControls_Resize);
            // 
            // labelPreviewImpact
            // 
            this.labelPreviewImpact.AutoSize = true;
            this.labelPreviewImpact.Location = new System.Drawing.Point(9, 57);
            this.labelPreviewImpact.Name = "labelPreviewImpact";
            this.labelPreviewImpact.Size = new System.Drawing.Size(88, 15);
            this.labelPreviewImpact.TabIndex = 22;
            this.labelPreviewImpact.Text = "Preview Impact";
            this.labelPreviewImpact.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelAcqSound
            // 
            this.labelAcqSound.AutoSize = true;
            this.labelAcqSound.Location = new System.Drawing.Point(9, 42);
            this.labelAcqSound.Name = "labelAcqSound";
            this.labelAcqSound.Size = new System.Drawing.Size(41, 15);
            this.labelAcqSound.TabIndex = 21;
            this.labelAcqSound.Text = "Sound";
            this.labelAcqSound.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelAutoAcq
            // 
            this.labelAutoAcq.AutoSize = true;
            this.labelAutoAcq.Location = new System.Drawing.Point(9, 27);
            this.labelAutoAcq.Name = "labelAutoAcq";
            this.labelAutoAcq.Size = new System.Drawing.Size(75, 15);
            this.labelAutoAcq.TabIndex = 20;
            this.labelAutoAcq.Text = "Auto Sample";
            this.labelAutoAcq.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonDownloadRecording
            // 
            this.buttonDownloadRecording.Location = new System.Drawing.Point(332, 12);
            this.buttonDownloadRecording.Name = "buttonDownloadRecording";
            this.buttonDownloadRecording.Size = new System.Drawing.Size(142, 40);
            this.buttonDownloadRecording.TabIndex = 19;
            this.buttonDownloadRecording.Text = "Download Recording";
            this.buttonDownloadRecording.UseVisualStyleBackColor = true;
            this.buttonDownloadRecording.Click += new System.EventHandler(this.buttonDownloadRecording_Click);
            // 
            // toggleSwitchAutoAcq
            // 
            this.toggleSwitchAutoAcq.EditValue = true;
            this.toggleSwitchAutoAcq.Location = new System.Drawing.Point(104, 29);
            this.toggleSwitchAutoAcq.Name = "toggleSwitchAutoAcq";
            this.toggleSwitchAutoAcq.Properties.AutoWidth = true;
            this.toggleSwitchAutoAcq.Properties.OffText = "Off";
            this.toggleSwitchAutoAcq.Properties.OnText = "On";
            this.toggleSwitchAutoAcq.Properties.ShowText = false;
            this.toggleSwitchAutoAcq.Size = new System.Drawing.Size(50, 18);
            this.toggleSwitchAutoAcq.TabIndex = 18;
            this.toggleSwitchAutoAcq.Toggled += new System.EventHandler(this.toggleSwitchAutoAcq_Toggled);
            // 
            // toggleSwitchAcqSound
            // 
            this.toggleSwitchAcqSound.EditValue = true;
            this.toggleSwitchAcqSound.Location = new System.Drawing.Point(104, 39);
            this.toggleSwitchAcqSound.Name = "toggleSwitchAcqSound";
            this.toggleSwitchAcqSound.Properties.AutoWidth = true;
            this.toggleSwitchAcqSound.Properties.OffText = "Off";
            this.toggleSwitchAcqSound.Properties.OnText = "On";
            this.toggleSwitchAcqSound.Properties.ShowText = false;
            this.toggleSwitchAcqSound.Size = new System.Drawing.Size(50, 18);
            this.toggleSwitchAcqSound.TabIndex = 18;
            this.toggleSwitchAcqSound.Toggled += new System.EventHandler(this.toggleSwitchAcqSound_Toggled);
            // 
            // toggleSwitchPreviewImpact
            // 
            this.toggleSwitchPreviewImpact.EditValue = true;
            this.toggleSwitchPreviewImpact.Location = new System.Drawing.Point(104, 49);
            this.toggleSwitchPreviewImpact.Name = "toggleSwitchAutoDownload";
            this.toggleSwitchPreviewImpact.Properties.AutoWidth = true;
            this.toggleSwitchPreviewImpact.Properties.OffText = "Off";
            this.toggleSwitchPreviewImpact.Properties.OnText = "On";
            this.toggleSwitchPreviewImpact.Properties.ShowText = false;
            this.toggleSwitchPreviewImpact.Size = new System.Drawing.Size(50, 18);
            this.toggleSwitchPreviewImpact.TabIndex = 18;
            this.toggleSwitchPreviewImpact.Toggled += new System.EventHandler(this.toggleSwitchPreviewImpact_Toggled);
            // 
            // buttonDiscardSample
            // 
            this.buttonDiscardSample.Location = new System.Drawing.Point(169, 27);
            this.buttonDiscardSample.Name = "buttonDiscardSample";
            this.buttonDiscardSample.Size = new System.Drawing.Size(142, 40);
            this.buttonDiscardSample.TabIndex = 10;
            this.buttonDiscardSample.Text = "Discard Sample";
            this.buttonDiscardSample.UseVisualStyleBackColor = true;
            this.buttonDiscardSample.Click += new System.EventHandler(this.buttonDiscardSample_Click);
            // 
            // panelStatus
            // 
            this.panelStatus.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panelStatus.Controls.Add(this.labelStatus);
            this.panelStatus.Controls.Add(this.labelSampleCount);
            this.panelStatus.Location = new System.Drawing.Point(3, 73);
            this.panelStatus.Name = "panelStatus";
            this.panelStatus.Size = new System.Drawing.Size(885, 24);
            this.panelStatus.TabIndex = 17;
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Location = new System.Drawing.Point(5, 6);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(38, 15);
            this.labelStatus.TabIndex = 0;
            this.labelStatus.Text = "label1";
            // 
            // labelSampleCount
            // 
            this.labelSampleCount.CausesValidation = false;
            this.labelSampleCount.Location = new System.Drawing.Point(727, 6);
            this.labelSampleCount.Name = "labelSampleCount";
            this.labelSampleCount.Size = new System.Drawing.Size(171, 15);
            this.labelSampleCount.TabIndex = 12;
            this.labelSampleCount.Text = "? of ? Samples Collected";
            this.labelSampleCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonCollectNextSample
            // 
            this.buttonCollectNextSample.Location = new System.Drawing.Point(332, 27);
            this.buttonCollectNextSample.Name = "buttonCollectNextSample";
            this.buttonCollectNextSample.Size = new System.Drawing.Size(142, 40);
            this.buttonCollectNextSample.TabIndex = 16;
            this.buttonCollectNextSample.Text = "Collect Sample";
            this.buttonCollectNextSample.UseVisualStyleBackColor = true;
            this.buttonCollectNextSample.Click += new System.EventHandler(this.buttonCollectNextSample_Click);
            // 
            // buttonEndAcq
            // 
            this.buttonEndAcq.Location = new System.Drawing.Point(492, 27);
            this.buttonEndAcq.Name = "buttonEndAcq";
            this.buttonEndAcq.Size = new System.Drawing.Size(142, 40);
            this.buttonEndAcq.TabIndex = 11;
            this.buttonEndAcq.Text = "End Acquisition";
            this.buttonEndAcq.UseVisualStyleBackColor = true;
            this.buttonEndAcq.Click += new System.EventHandler(this.buttonEndAcq_Click);
            // 
            // tabCtrlCamPlot
            // 
            this.tabCtrlCamPlot.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabCtrlCamPlot.Controls.Add(this.tabCamera);
            this.tabCtrlCamPlot.Controls.Add(this.tabPlots);
            this.tabCtrlCamPlot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabCtrlCamPlot.ItemSize = new System.Drawing.Size(120, 20);
            this.tabCtrlCamPlot.Location = new System.Drawing.Point(0, 0);
            this.tabCtrlCamPlot.Name = "tabCtrlCamPlot";
            this.tabCtrlCamPlot.SelectedIndex = 0;
            this.tabCtrlCamPlot.Size = new System.Drawing.Size(892, 378);
            this.tabCtrlCamPlot.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabCtrlCamPlot.TabIndex = 0;
            this.tabCtrlCamPlot.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabCtrlCamPlot_Selected);
            this.tabCtrlCamPlot.Deselecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabCtrlCamPlot_Deselecting);
            // 
            // tabCamera
            // 
            this.tabCamera.BackColor = System.Drawing.Color.AliceBlue;
            this.tabCamera.Controls.Add(this.splitContCamVert);
            this.tabCamera.Location = new System.Drawing.Point(4, 4);
            this.tabCamera.Name = "tabCamera";
            this.tabCamera.Padding = new System.Windows.Forms.Padding(3);
            this.tabCamera.Size = new System.Drawing.Size(884, 350);
            this.tabCamera.TabIndex = 0;
            this.tabCamera.Text = "Camera";
            // 
            // splitContCamVert
            // 
            this.splitContCamVert.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitContCamVert.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContCamVert.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContCamVert.IsSplitterFixed = true;
            this.splitContCamVert.Location = new System.Drawing.Point(3, 3);
            this.splitContCamVert.Name = "splitContCamVert";
            // 
            // splitContCamVert.Panel1
            // 
            this.splitContCamVert.Panel1.BackColor = System.Drawing.Color.AliceBlue;
            this.splitContCamVert.Panel1.Controls.Add(this.panelCtrlCamera);
            // 
            // splitContCamVert.Panel2
            // 
            this.splitContCamVert.Panel2.BackColor = System.Drawing.Color.LavenderBlush;
            this.splitContCamVert.Panel2.Controls.Add(this.panelImage);
            this.splitContCamVert.Size = new System.Drawing.Size(878, 344);
            this.splitContCamVert.SplitterDistance = 165;
            this.splitContCamVert.TabIndex = 1;
            // 
            // panelCtrlCamera
            // 
            this.panelCtrlCamera.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelCtrlCamera.Controls.Add(this.labelMeasurementLocations);
            this.panelCtrlCamera.Controls.Add(this.panelMLocs);
            this.panelCtrlCamera.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCtrlCamera.Location = new System.Drawing.Point(0, 0);
            this.panelCtrlCamera.Name = "panelCtrlCamera";
            this.panelCtrlCamera.Size = new System.Drawing.Size(165, 344);
            this.panelCtrlCamera.TabIndex = 58;
            // 
            // labelMeasurementLocations
            // 
            this.labelMeasurementLocations.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelMeasurementLocations.BackColor = System.Drawing.SystemColors.ControlLight;
            this.labelMeasurementLocations.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.labelMeasurementLocations.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelMeasurementLocations.Location = new System.Drawing.Point(10, 13);
            this.labelMeasurementLocations.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelMeasurementLocations.Name = "labelMeasurementLocations";
            this.labelMeasurementLocations.Size = new System.Drawing.Size(145, 23);
            this.labelMeasurementLocations.TabIndex = 58;
            this.labelMeasurementLocations.Text = "Measurement Locations";
            this.labelMeasurementLocations.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelMLocs
            // 
            this.panelMLocs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelMLocs.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelMLocs.Location = new System.Drawing.Point(0, 43);
            this.panelMLocs.Name = "panelMLocs";
            this.panelMLocs.Size = new System.Drawing.Size(162, 290);
            this.panelMLocs.TabIndex = 57;
            // 
            // panelImage
            // 
            this.panelImage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelImage.Controls.Add(this.labelCenterImageDaqSetup);
            this.panelImage.Controls.Add(this.labelCenterImageCameraSetup);
            this.panelImage.Controls.Add(this.labelFullImage);
            this.panelImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelImage.Location = new System.Drawing.Point(0, 0);
            this.panelImage.Name = "panelImage";
            this.panelImage.Size = new System.Drawing.Size(709, 344);
            this.panelImage.TabIndex = 0;
            this.panelImage.Resize += new System.EventHandler(this.panelImage_Resize);
            // 
            // labelCenterImageDaqSetup
            // 
            this.labelCenterImageDaqSetup.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelCenterImageDaqSetup.Location = new System.Drawing.Point(202, 131);
            this.labelCenterImageDaqSetup.Name = "labelCenterImageDaqSetup";
            this.labelCenterImageDaqSetup.Size = new System.Drawing.Size(357, 41);
            this.labelCenterImageDaqSetup.TabIndex = 2;
            this.labelCenterImageDaqSetup.Text = "Data Acquistition Configuration Incomplete or Inconsistent";
            this.labelCenterImageDaqSetup.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelCenterImageDaqSetup.Visible = false;
            // 
            // labelCenterImageCameraSetup
            // 
            this.labelCenterImageCameraSetup.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelCenterImageCameraSetup.Location = new System.Drawing.Point(218, 80);
            this.labelCenterImageCameraSetup.Name = "labelCenterImageCameraSetup";
            this.labelCenterImageCameraSetup.Size = new System.Drawing.Size(323, 41);
            this.labelCenterImageCameraSetup.TabIndex = 1;
            this.labelCenterImageCameraSetup.Text = "Connected Cameras Inconsistent With Acquisition Type";
            this.labelCenterImageCameraSetup.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelFullImage
            // 
            this.labelFullImage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelFullImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelFullImage.Font = new System.Drawing.Font("Segoe UI", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelFullImage.Location = new System.Drawing.Point(0, 0);
            this.labelFullImage.Name = "labelFullImage";
            this.labelFullImage.Size = new System.Drawing.Size(709, 344);
            this.labelFullImage.TabIndex = 0;
            this.labelFullImage.Text = "No Camera Connected";
            this.labelFullImage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tabPlots
            // 
            this.tabPlots.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.tabPlots.Controls.Add(this.splitContPlotsVert);
            this.tabPlots.Location = new System.Drawing.Point(4, 4);
            this.tabPlots.Name = "tabPlots";
            this.tabPlots.Padding = new System.Windows.Forms.Padding(3);
            this.tabPlots.Size = new System.Drawing.Size(884, 350);
            this.tabPlots.TabIndex = 1;
            this.tabPlots.Text = "Plots";
            // 
            // splitContPlotsVert
            // 
            this.splitContPlotsVert.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitContPlotsVert.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContPlotsVert.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContPlotsVert.IsSplitterFixed = true;
            this.splitContPlotsVert.Location = new System.Drawing.Point(3, 3);
            this.splitContPlotsVert.Name = "splitContPlotsVert";
            this.splitContPlotsVert.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContPlotsVert.Panel1
            // 
            this.splitContPlotsVert.Panel1.BackColor = System.Drawing.Color.Honeydew;
            this.splitContPlotsVert.Panel1.Controls.Add(this.panelPlotOptions);
            // 
            // splitContPlotsVert.Panel2
            // 
            this.splitContPlotsVert.Panel2.BackColor = System.Drawing.Color.Honeydew;
            this.splitContPlotsVert.Panel2.Controls.Add(this.panelPlots);
            this.splitContPlotsVert.Size = new System.Drawing.Size(878, 344);
            this.splitContPlotsVert.SplitterDistance = 55;
            this.splitContPlotsVert.TabIndex = 2;
            // 
            // panelPlotOptions
            // 
            this.panelPlotOptions.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelPlotOptions.Controls.Add(this.buttonAdjustWindow);
            this.panelPlotOptions.Controls.Add(this.labelWindow);
            this.panelPlotOptions.Controls.Add(this.checkBoxApplyWindow);
            this.panelPlotOptions.Controls.Add(this.comboPlotType);
            this.panelPlotOptions.Controls.Add(this.labelPlotType);
            this.panelPlotOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPlotOptions.Location = new System.Drawing.Point(0, 0);
            this.panelPlotOptions.Name = "panelPlotOptions";
            this.panelPlotOptions.Size = new System.Drawing.Size(878, 55);
            this.panelPlotOptions.TabIndex = 0;
            // 
            // buttonAdjustWindow
            // 
            this.buttonAdjustWindow.Location = new System.Drawing.Point(417, 16);
            this.buttonAdjustWindow.Name = "buttonAdjustWindow";
            this.buttonAdjustWindow.Size = new System.Drawing.Size(62, 23);
            this.buttonAdjustWindow.TabIndex = 41;
            this.buttonAdjustWindow.Text = "Adjust";
            this.buttonAdjustWindow.UseVisualStyleBackColor = true;
            this.buttonAdjustWindow.Click += new System.EventHandler(this.buttonAdjustWindow_Click);
            // 
            // labelWindow
            // 
            this.labelWindow.AutoSize = true;
            this.labelWindow.Location = new System.Drawing.Point(281, 20);
            this.labelWindow.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelWindow.Name = "labelWindow";
            this.labelWindow.Size = new System.Drawing.Size(54, 15);
            this.labelWindow.TabIndex = 40;
            this.labelWindow.Text = "Window:";
            this.labelWindow.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkBoxApplyWindow
            // 
            this.checkBoxApplyWindow.AutoSize = true;
            this.checkBoxApplyWindow.Location = new System.Drawing.Point(350, 18);
            this.checkBoxApplyWindow.Name = "checkBoxApplyWindow";
            this.checkBoxApplyWindow.Size = new System.Drawing.Size(57, 19);
            this.checkBoxApplyWindow.TabIndex = 39;
            this.checkBoxApplyWindow.Text = "Apply";
            this.checkBoxApplyWindow.UseVisualStyleBackColor = true;
            this.checkBoxApplyWindow.CheckedChanged += new System.EventHandler(this.checkBoxApplyWindow_CheckedChanged);
            // 
            // comboPlotType
            // 
            this.comboPlotType.FormattingEnabled = true;
            this.comboPlotType.Items.AddRange(new object[] {
            "Time",
            "FRF",
            "Coherence"});
            this.comboPlotType.Location = new System.Drawing.Point(99, 16);
            this.comboPlotType.Margin = new System.Windows.Forms.Padding(4);
            this.comboPlotType.Name = "comboPlotType";
            this.comboPlotType.Size = new System.Drawing.Size(144, 23);
            this.comboPlotType.TabIndex = 38;
            this.comboPlotType.SelectedIndexChanged += new System.EventHandler(this.comboPlotType_SelectedIndexChanged);
            // 
            // labelPlotType
            // 
            this.labelPlotType.AutoSize = true;
            this.labelPlotType.Location = new System.Drawing.Point(20, 19);
            this.labelPlotType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelPlotType.Name = "labelPlotType";
            this.labelPlotType.Size = new System.Drawing.Size(59, 15);
            this.labelPlotType.TabIndex = 1;
            this.labelPlotType.Text = "Plot Type:";
            this.labelPlotType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelPlots
            // 
            this.panelPlots.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelPlots.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPlots.Location = new System.Drawing.Point(0, 0);
            this.panelPlots.Name = "panelPlots";
            this.panelPlots.Size = new System.Drawing.Size(878, 285);
            this.panelPlots.TabIndex = 0;
            // 
            // labelFullWindow
            // 
            this.labelFullWindow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelFullWindow.Font = new System.Drawing.Font("Segoe UI", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelFullWindow.Location = new System.Drawing.Point(0, 0);
            this.labelFullWindow.Name = "labelFullWindow";
            this.labelFullWindow.Size = new System.Drawing.Size(892, 479);
            this.labelFullWindow.TabIndex = 0;
            this.labelFullWindow.Text = "Please create or open a project file";
            this.labelFullWindow.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Content_Acquire
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.splitContMainVert);
            this.Controls.Add(this.labelFullWindow);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Content_Acquire";
            this.Size = new System.Drawing.Size(892, 479);
            this.splitContMainVert  .Panel1.ResumeLayout(false);
            this.splitContMainVert  .Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContMainVert)).EndInit();
            this.splitContMainVert  .ResumeLayout(false);
            this.panelAcqControls.ResumeLayout(false);
            this.panelAcqControls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toggleSwitchAutoAcq.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toggleSwitchAcqSound.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toggleSwitchPreviewImpact.Properties)).EndInit();
            this.panelStatus.ResumeLayout(false);
            this.panelStatus.PerformLayout();
            this.tabCtrlCamPlot.ResumeLayout(false);
            this.tabCamera.ResumeLayout(false);
            this.splitContCamVert.Panel1.ResumeLayout(false);
            this.splitContCamVert.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContCamVert)).EndInit();
            this.splitContCamVert.ResumeLayout(false);
            this.panelCtrlCamera.ResumeLayout(false);
            this.panelImage.ResumeLayout(false);
            this.tabPlots.ResumeLayout(false);
            this.splitContPlotsVert.Panel1.ResumeLayout(false);
            this.splitContPlotsVert.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContPlotsVert)).EndInit();
            this.splitContPlotsVert.ResumeLayout(false);
            this.panelPlotOptions.ResumeLayout(false);
            this.panelPlotOptions.PerformLayout();
            this.ResumeLayout(false);

        }

		#endregion
	}
}
