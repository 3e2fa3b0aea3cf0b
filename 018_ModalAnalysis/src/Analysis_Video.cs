using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Globalization;

using Hierarchy;
using ImageAccess;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Modal.Calculations;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using LorraRex;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

using ControlSharedResources = QUAVIREX.Shared.Controls.Properties.Resources;

namespace ModalAnalysis
{
	/// <summary>
	/// Presents a details view of the modal analysis results for a modal session.
	/// </summary>
	public partial class Analysis_Video : UserControl, IAnalysisPane
	{
		// Statics.
		private const uint MAX_PLAYBACK_SPEED = 25;
		
		// Attributes.
		private Form _parentForm;
		private AppSettingsModal _appSettingsModal;
		private MeasLocEditorPanel _mlep;
		private ImageControl _imageControl;
		private ModalProjectStruct _project;
		private long _maxShift;
		private bool _amplifyLimitsChanged;

		private ContextMenu _contextMenuFreqs;
		private MenuItem _miRemove;
		private MenuItem _miAdd;
		private MenuItem _miRecToMA;

		private FabricateFilterCalcs _fabFilterCalcs;

		private PictureButton buttonPlay;
		private PictureButton buttonPause;
		private PictureButton buttonExport;
		private EnableDisableButton buttonLoop;
		private ColorSlider sliderRecordingLoc;
		private AmplificationSlider _ampSlider;
		private PlaybackSpeedSlider _playbackSlider;
		private PictureButton buttonRecInfo;
		private RecordingInfoDlg _rid;
		private ExportSpecification _es;
		private ExportVideo _ev;
		
		private uint _imgIdx = 0;
		private DateTime _imgDate;
		private uint _endIndex;
		private uint _requestedPlaybackSpeed = 30;
		private uint _actualPlaybackSpeed;
		private PlaybackQueue _playbackQueue;
		private BufferingDialogPbQ _bufferingDlg;
		private int _bufferingCount = 0;
		private DateTime _bufferingStart = DateTime.MinValue;
		private bool _bufferingTimerPause = false;
		private int _brightnessLevel = 0;
		private bool _loopPlaybackEnabled;
		private bool _dispAmplificationWarning;
		private bool _sliderSetFromTimer = false;
		private bool _inLoadFile = false;
		private bool _isReloadFile = false;
		private bool _ampRefCancel = false;
		private bool _inSliderLowerSpanAdjust;
		private bool _inSliderUpperSpanAdjust;
		
		private ProcessRefFrame _prf;
		private byte[] _amplifyRegion;
		private enRegionSegmentSense _regionDefaultSense = enRegionSegmentSense.Include;
		private bool _regionEditActive = false;
		private bool _regionSegmentActive = false;
		private const int BUTTON_RSEP = 5;
		private const int PLAYBACK_BAR_MIN_WIDTH = 400;
		
		private ushort[] _ampRefFrame;

		private string _currentRecPath;
		private RecordingProperties _recProps;
		private DateTime _firstImageTime = DateTime.MinValue;
		private ImageFileAccess _imageFileAccess;
		private ImageFileAccess _imageFileAccess_base;
		private string _launchRecPath;
		private QUAVIREX_log _logger;

		private GenericProcessingDlg _processingDialog;
		private volatile bool _playbackHandlerCancelRequest;
		private volatile bool _playbackHandlerActive;
		private DateTime _lastPlaybackHandlerTick;
		private int _timerInterval;
		private volatile bool _playbackTimerActive;
		private bool _playbackTimerStarting;
		private int _playbackTimerInterval;
		private bool _playbackSkipFrames;
		private AutoResetEvent _playbackTimerWakeUp;
		private Image<Gray, byte> _currStImgL;
		private Image<Gray, byte> _currStImgR;
		private Image<Gray, byte> _currStImgThR;
		private int _currStImgIdx = -1;
		private bool _textBoxCurrentChanged = false;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public Analysis_Video(Form parentForm)
		{
			InitializeComponent();

			_parentForm = parentForm;

			_appSettingsModal = MainModalForm.GetAppSettingsModal();
			_logger = MainModalForm.GetLogger();
			ImageProvider ip = MainModalForm.GetImageProvider();

			_mlep = new MeasLocEditorPanel(_logger, ip, true, true);
			_mlep.Dock = DockStyle.Fill;
			_mlep.AutoScroll = true;
			panelMeasLoc.Controls.Add(_mlep);

			_imageFileAccess = new ImageFileAccess(_logger);
			_imageFileAccess_base = new ImageFileAccess(_logger);
			_prf = new ProcessMeanOcv(_logger, _imageFileAccess);

			_imageControl = new ImageControl(_logger, OnROIDefined, null, MainModalForm.AppId, false);
			_imageControl.Dock = DockStyle.Fill;
			_imageControl.CenterImageControls = true;
			_imageControl.AllowGrid(true);
			_imageControl.SetGridStateDefault(_appSettingsModal.GetGridColor(), _appSettingsModal.GridSize);
			_imageControl.AllowAnnotations = true;
			_imageControl.AllowPlotAnnotations = false;
			_imageControl.AllowThresholdMapping = true;
			_imageControl.ThresholdChanged += new ImageControl.ThresholdChangedHandler(ImageControl_ThresholdChanged);
			_imageControl.AllowTransientAmplification = _prf.TransientAmplificationSupported;
			_imageControl.TransAmplActiveChanged += ImageControl_TransAmplActiveChanged;
			_imageControl.TransAmplSpanChanged += ImageControl_TranAmplSpanChanged;
			_imageControl.EditActiveChanged += _imageControl_EditActiveChanged;
			_imageControl.EnableROI(enROIMode.Points, true);
			_imageControl.AllowShaftROIs = false;
			_imageControl.AllowTransientROIs = false;
			_imageControl.AllowMotionVectorOptions = true;
			_imageControl.RoiColors = MainModalForm.GetRoiColors();
			_imageControl.HideRoiMode = true;
			_imageControl.AllowMeasLocs = true;
			_imageControl.MeasLocsActive = true;  
			_imageControl.MeasLocsActiveChanged += new ImageControl.MeasLocsActiveChangedHandler(_imageControl_MeasLocsActiveChanged);
			_imageControl.AnnotationContainer.CurrentPixelScalingInfoHandler = OnCurrentPixelScalingInfoRequest;
			_imageControl.AnnotationContainer.AllowRoiUnhide = false;
			_imageControl.ShowRoiProperties = true;
			_imageControl.SharedSettings = MainModalForm.GetAppSettingsShared();
			_imageControl.SetGridOptionsDelegate(new UpdateGridOptionsDelegate(OnUpdateGridOptions));
			panelImageControl.Controls.Add(_imageControl);
			_mlep.SetImageControl(_imageControl);

			_ampSlider = new AmplificationSlider(ip, OnAmpFactor_ValueChanged, false);
			_ampSlider.Dock = DockStyle.Fill;
			_ampSlider.EnablePlaidAmplification(false);
			_ampSlider.OnPlaidAmp(null, null);
			panelAmplification.Controls.Add(_ampSlider);

			_playbackSlider = new PlaybackSpeedSlider(ip, OnPlaybackSpeed_ValueChanged, false);
			_playbackSlider.Dock = DockStyle.Fill;
			panelPlaybackSpeed.Controls.Add(_playbackSlider);
			
			buttonRecInfo = ip.BuildButton(52, 54, 53, enButtonSize.tiny, false, false);
			buttonRecInfo.Click += buttonRecInfo_Click;
			toolTip.SetToolTip(buttonRecInfo, ControlSharedResources.ID_RecordingInfo);
			buttonRecInfo.SetImage(enButtonState.Enabled);
			panelRecInfo.Controls.Add(buttonRecInfo);
			
			_contextMenuFreqs = new ContextMenu();
			_miRemove = new MenuItem("Remove", new EventHandler(OnRemoveFrequency));
			_contextMenuFreqs.MenuItems.Add(_miRemove);
			_miAdd = new MenuItem("Add", new EventHandler(OnAddFrequency));
			_contextMenuFreqs.MenuItems.Add(_miAdd);
			listViewFrequencies.ContextMenu = _contextMenuFreqs;

			LayoutPlaybackControls();

			_playbackQueue = new PlaybackQueue(_imageFileAccess, _parentForm, _logger, "");
			_playbackQueue.BufferHoldChanged += _playbackQueue_BufferHoldChanged;
			
			_ev = new ExportVideo(_logger, null, _imageControl.AnnotationContainer,
				MainModalForm.GetAppSettingsShared());
				
			// Need to update display if measurement locations are changed elsewhere...
			MeasLocChangeManager.Instance.MeasLocChangedEvent += new MeasLocChangeManager.MeasLocChangedDelegate(MeasLocChanged);		
			AppControl.Instance.ReleaseImageFilesEvent += new AppControl.ReleaseImageFiles(ReleaseImageFiles);
		}
		
		private void _imageControl_MeasLocsActiveChanged(object sender)
		{
		}
		
		private void ReleaseImageFiles()
		{
			// Playback stops before the files close so the queue's fill threads no longer read the
			// recording.
			ShutDownPlayback();
			
			// Release image file
			CloseRecordingFile();
		}
		
		private void _imageControl_EditActiveChanged(object sender, bool editActive)
		{
			// Playback pauses and play stays disabled while an edit is active.
			if (editActive == true)
			{
				PausePlayback();
				buttonPlay.SetImage(enButtonState.Disabled);
			}
			else
			{
				buttonPlay.SetImage(enButtonState.Enabled);
			}
		}
		
		private void OnUpdateGridOptions(Color xgridColor, int xgridSize)
		{
			bool gridEnabled = false;
			Color gridColor = Color.Empty;
			PointF? gridAnchor = null;
			SizeF gridSize = SizeF.Empty;
			
			_imageControl.GetGridState(out gridEnabled, out gridColor, out gridAnchor, out gridSize);
	
			// Settings are stored only once the grid has an anchor and a size. The stored grid
			// size is the width and height averaged and converted to screen units.
			if (gridAnchor.HasValue && !gridSize.IsEmpty)
			{
				_recProps.GridEnabled = gridEnabled;
				_recProps.GridColor = gridColor;
				_recProps.GridAnchor = gridAnchor;
				_recProps.GridSize = gridSize;
				
				float gridSizeFloat = (gridSize.Width + gridSize.Height) / 2;
				float scrFactor = _imageControl.ScreenToImageFactor;
				
				_appSettingsModal.GridSize = (int)Math.Round(gridSizeFloat / _imageControl.ScreenToImageFactor);

				_appSettingsModal.GridEnabled = gridEnabled;

				_appSettingsModal.SetGridColor(gridColor);
			
			}
		}
		
		/// <summary>
		/// Lays out the playback controls in the appropriate panel.
		/// </summary>
		private void LayoutPlaybackControls()
		{
			ImageProvider ip = MainModalForm.GetImageProvider();
			
			// Start at the left of the panel.
			int x = 0;
			int y = 0;
			
			// * [Play] * [Pause] [===]|||||||||||||||||||||||||[>>>] [Loop] *
			// Next is the play button.
			buttonPlay = ip.BuildButton(6, 7, 8, enButtonSize.standard, false, false);
			buttonPlay.Click += new EventHandler(buttonPlay_Click);
			buttonPlay.Location = new Point(x, y);
			toolTip.SetToolTip(buttonPlay, ControlSharedResources.ID_PlayAmplified);
			panelPlaybackControls.Controls.Add(buttonPlay);
			
			// Next is the pause button.
			buttonPause = ip.BuildButton(9, 10, 11, enButtonSize.standard, false, false);
			buttonPause.Click += new EventHandler(buttonPause_Click);
			buttonPause.Location = new Point(x, y);
			toolTip.SetToolTip(buttonPause, ControlSharedResources.ID_Pause);
			panelPlaybackControls.Controls.Add(buttonPause);

			x += buttonPause.Width;
			
			// Next is the loop button.
			buttonLoop = ip.BuildEnableDisableButton(25, 27, 26, 28, enButtonSize.standard, false);
			buttonLoop.Click += new EventHandler(buttonLoop_Click);
			buttonLoop.Location = new Point(x, y);
			toolTip.SetToolTip(buttonLoop, ControlSharedResources.ID_Loop);
			panelPlaybackControls.Controls.Add(buttonLoop);
			
			// Next is the export button.
			buttonExport = ip.BuildButton(22, 23, 24, enButtonSize.standard, false, false);
			buttonExport.Click += new EventHandler(buttonExport_Click);
			toolTip.SetToolTip(buttonExport, ControlSharedResources.ID_ExportVideo);
			panelPlaybackControls.Controls.Add(buttonExport);
			
			//--+
			// Next is the location slider.
			//--+
			sliderRecordingLoc = new ColorSlider(false);
			x = buttonLoop.Right + BUTTON_RSEP;
			sliderRecordingLoc.Location = new Point(x, 6); // Nice.
			
			// Make it as wide as the area between the loop and export buttons.
			x = buttonExport.Left - buttonLoop.Right - 10;
			
                        sliderRecordingLoc.BarSize = 10;
                        sliderRecordingLoc.BarInnerColor = Color.LightGray;
                        sliderRecordingLoc.BarOuterColor = Color.DarkGray;
                        sliderRecordingLoc.ElapsedInnerColor = Color.FromArgb(225, 225, 225);
                        sliderRecordingLoc.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
                        sliderRecordingLoc.Minimum = 0;
                        sliderRecordingLoc.LowerSpanEnabled = true;
                        sliderRecordingLoc.SetUpperSpanEnabled(true);
                        sliderRecordingLoc.ThumbPenColor = Color.FromArgb(75, 75, 75);
                        sliderRecordingLoc.ThumbSize = 12;
                        sliderRecordingLoc.Value = 0;

			panelPlaybackControls.Controls.Add(sliderRecordingLoc);
			sliderRecordingLoc.ValueChanged += new EventHandler(sliderRecordingLoc_ValueChanged);
			sliderRecordingLoc.LowerSpanChanged += SliderRecordingLoc_LowerSpanChanged;
			sliderRecordingLoc.UpperSpanChanged += SliderRecordingLoc_UpperSpanChanged;

			panelPlaybackControls_Resize(this, null);
		}

		private void Analysis_Video_Load(object sender, EventArgs e)
		{
			// We want to handle the splitter on the left
			panelMeasLoc.Height = panelLeft.ClientSize.Height / 2;
		}

		/// <summary>
		/// Updates the display with the current project.
		/// </summary>
		public void UpdateDisplay(ModalProjectStruct project)
		{
			// Project must be valid.
			if (project == null)
				return;
			
			// We need to know if project is the version that was last displayed
			// via UpdateDisplay
			if (_project == project)
			{
				PopulateFrequencyList();
				return;
			}
				
			
			_project = project;
			_mlep.ImageOrientation = _project.ModalTemplate.AcquisitionProperties.FrameOrientation;
			_mlep.ImageSource = ImageSourceType.Recording;

			List<string> associatedRecordings = project.GetAssociatedRecordings();
			
			if (associatedRecordings.Count > 0)
			{
				// The recording is reloaded only when the first associated recording differs from
				// the one shown. A match skips the reload, and the project data is still refreshed
				// below.
				if (_currentRecPath != null && string.Compare(associatedRecordings[0], _currentRecPath) == 0)
				{
					// We're already set to the proper recording so no reload is needed...
				}
				else
				{
					_currentRecPath = associatedRecordings[0];
					LoadFile(false);
					AmplifyCurrentIndex();
					if (!_imageControl.IsRawImageValid)
					{
						Trace.WriteLine("No raw image!");
					}
					// Load the annotations...
					LoadAnnotations();	
				}
			}
			
			_mlep.SetMeasurementLocations(project, true, true);
			
			PopulateFrequencyList();

			// Clear out any active annotations
			if (_imageControl != null && _imageControl.AnnotationContainer != null)
			{
				_imageControl.AnnotationContainer.ActivateAnnotation((Annotation)null);
			}

			if (_project.MeasurementLocations.Count > 0)
			{
				_imageControl.UpdateRoiData();
			}

			// Always lock the ROI's in the ModalAnalysis program
			_imageControl.LockROIs = true;

			ModalDisplacement.ProcessChangedMeasurementLocations(_project);
		}
		
		/// <summary>
		/// Provide the current pixel scaling for the displayed recording
		/// </summary>
		private void OnCurrentPixelScalingInfoRequest(out double pixelSize, out double focalLength)
		{
			pixelSize = _recProps.PixelSize;
			focalLength = _recProps.FocalLength;
		}
		
		public void PopulateFrequencyList()
		{
			listViewFrequencies.Items.Clear();
			if (_project == null)
				return;

			listViewFrequencies.Items.Add(new ListViewItem("Unfiltered"));

			foreach (ModeShape ms in _project.GetActiveModeShapes(true))
			{
				string foundInProject = ms.Source == ModeShapeSource.UserDefined ? "(User Defined)" : string.Empty;
				ListViewItem lvi = new ListViewItem((ms.CenterFrequency).ToString("0.00") + " Hz " + foundInProject);
				lvi.Tag = ms;
				listViewFrequencies.Items.Add(lvi);
			}
			listViewFrequencies.Items[0].Selected = true;
		}
		
		private void OnRemoveFrequency(object sender, EventArgs args)
		{
			ListViewItem lvi = listViewFrequencies.FocusedItem;
			// Only mode shape items can be removed. User-defined shapes leave the project, and the
			// others are only set inactive.
			if (lvi.Tag is ModeShape)
			{
				listViewFrequencies.Items.Remove(lvi);
				ModeShape ms = lvi.Tag as ModeShape;
				if (ms.Source == ModeShapeSource.UserDefined)
					_project.RemoveModeShape(ms);
				else
					ms.Active = false;
				// Select the "unfiltered" item again...
				listViewFrequencies.Items[0].Selected = true;
			}
		}

		private void OnAddFrequency(object sender, EventArgs args)
		{
			AddModeShapeDlg dlg = new AddModeShapeDlg();
			dlg.Populate(_project);
			dlg.ShowDialog();
			if (dlg.DialogResult == DialogResult.OK)
			{
				ModeShape ms = dlg.GetSpecifiedModeShape();
				string foundInProject = ms.Source == ModeShapeSource.UserDefined ? "(User Defined)" : string.Empty;
				ListViewItem lvi = new ListViewItem((ms.CenterFrequency).ToString("0.00") + " Hz " + foundInProject);
				lvi.Tag = ms;
				listViewFrequencies.Items.Add(lvi);
			}
		}
		
		private void OnFreqRecToMA(object sender, EventArgs args)
		{
			// Filter the recording at the selected frequency if necessary, then open it in motion amplification.
			ListViewItem lvi = listViewFrequencies.FocusedItem;
			if (lvi.Tag is ModeShape)
			{
				ModeShape ms = lvi.Tag as ModeShape;
				List<string> recNames = _project.GetAssociatedRecordings();
				if (recNames.Count == 0)
				{
					MessageBox.Show("No recordings");
					return;
				}
				string baseRecName = recNames[0];
				if (string.IsNullOrEmpty(ms.FilteredRecording))
				{
					FilterAndLoadRecording(baseRecName, ms);
				}
				if (string.IsNullOrEmpty(ms.FilteredRecording))
				{
					MessageBox.Show("Could not filter recording");
					return;
				}
				_launchRecPath = _project.GetFilteredRecording(ms);

				MainModalForm mmf = _parentForm as MainModalForm;
				mmf.SendRecordingToMA(_launchRecPath);
			}
		}
		
		private void OnSampleToMA(object sender, EventArgs args)
		{
			// The sender is one of the sample menu items.
			MenuItem mi = sender as MenuItem;
			if (mi != null)
			{
				int sampIdx = mi.Index;
				List<string> recNames = _project.GetAssociatedRecordings();
				if (sampIdx >= recNames.Count)
				{
					MessageBox.Show($"No recording found for sample {sampIdx + 1}");
					return;
				}
				_launchRecPath = recNames[sampIdx];
				MainModalForm mmf = _parentForm as MainModalForm;
				mmf.SendRecordingToMA(_launchRecPath);
			}
		}

		private void listViewFrequencies_MouseDown(object sender, MouseEventArgs e)
		{
			// A single context menu is used; its items are enabled depending on what was clicked.
			//  Disable deletion if the clicked spot has no ModeShape tag
			if (e.Button == MouseButtons.Right)
			{
				// The "Open in Motion Amplification" item is rebuilt on each right-click. Mode
				// shape items get a direct handler. The "Unfiltered" item gets one sub-item for
				// each associated recording.
				if (_miRecToMA != null)
				{
					_contextMenuFreqs.MenuItems.Remove(_miRecToMA);
				}
				bool hitListItem = false;
				ListViewItem activeItem = null;
				foreach (ListViewItem lvItem in listViewFrequencies.Items)
				{
					if (lvItem.Bounds.Contains(e.Location) == true)
					{
						hitListItem = true;
						activeItem = lvItem;
						break;
					}
				}
				if (hitListItem == true)
				{
					if (activeItem != null && activeItem.Tag != null)
					{
						_miRemove.Visible = true;
						_miRecToMA = new MenuItem("Open in Motion Amplification",
							new EventHandler(this.OnFreqRecToMA));
						_contextMenuFreqs.MenuItems.Add(_miRecToMA);
					}
					else
					{
						_miRemove.Visible = false;
						_miRecToMA = new MenuItem("Open in Motion Amplification");
						List<string> recNames = _project.GetAssociatedRecordings();
						for (int i = 0; i < recNames.Count; i++)
						{
							MenuItem mi2 = new MenuItem(string.Format("Sample {0}", i + 1),
								new EventHandler(this.OnSampleToMA));
							_miRecToMA.MenuItems.Add(mi2);
						}
						_contextMenuFreqs.MenuItems.Add(_miRecToMA);
					}
					_miAdd.Visible = false;
				}
				else
				{
					_miRemove.Visible = false;
					_miAdd.Visible = true;
				}
			}
		}
		
		private void ListViewFrequencies_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (e.IsSelected == false)
			{
				return;
			}
			
			if (listViewFrequencies.SelectedItems.Count == 0)
				return;

			List<string> files = _project.GetAssociatedRecordings();
			if (files.Count == 0)
			{
				MessageBox.Show("No recordings");
				return;
			}
			
			buttonPause_Click(this, null);
			
			CloseRecordingFile();
			
			string baseRecName = files[0];

			// Load either the raw recording or the filtered recording.
			ModeShape ms = listViewFrequencies.SelectedItems[0].Tag as ModeShape;

			// If ms is null that means the unfiltered item was selected.
			if (ms == null)
			{
				_currentRecPath = baseRecName;
				LoadFile(false);
				_imgIdx = 0;
				AmplifyCurrentIndex();
			}
			else
			{
				// Ctrl-click deletes the stored filtered recording for this frequency, and the
				// filtering below then builds it again.
				bool deleteRecord = false;
				if (Control.ModifierKeys.HasFlag(Keys.Control))
				{
					// When we detect a CTRL click on the list item, we delete the associated frequency recording.
					deleteRecord = true;
				}

				bool recordLoaded = false;
				// FilteredRecording holds only a file name. GetFilteredRecording turns it into a
				// path, and the file can be missing, in which case it is filtered again.
				if (!string.IsNullOrEmpty(ms.FilteredRecording))
				{
					_currentRecPath = _project.GetFilteredRecording(ms);
					if (File.Exists(_currentRecPath))
					{
						if (deleteRecord == true)
						{
							_imageFileAccess_base.DeleteQuavirexRecording(_currentRecPath, true);
						}
						else
						{
							LoadFile(false);
							_imgIdx = 0;
							AmplifyCurrentIndex();
							recordLoaded = true;
						}
					}
				}
				if (!recordLoaded)
				{
					// Need to do FilterandLoad
					if (FilterAndLoadRecording(baseRecName, ms, deleteRecord) == false)
					{
						// The selection is forced back on a separate thread with short delays,
						// because changing it inside its own ItemSelectionChanged handler would
						// re-enter this handler.
						Thread forceUnfilteredSelection = new Thread(new ThreadStart(ForceUnfilteredSelection));
						forceUnfilteredSelection.Start();
						return;
					}
				}
			}
			UpdateMeasLocs(ms);
		}
		
		void ForceUnfilteredSelection()
		{
			System.Threading.Thread.Sleep(100);
			// The other items are cleared first, and item 0 is selected in a later step, so the
			// single-select list raises one clean selection of "Unfiltered".
			this.Invoke(new Action(delegate()
			{
				for (int i = 1; i < listViewFrequencies.Items.Count; i++)
				{
					listViewFrequencies.Items[i].Focused = false;
					listViewFrequencies.Items[i].Selected = false;
				}
			}));
			
			System.Threading.Thread.Sleep(100);
			this.Invoke(new Action(delegate()
			{
				listViewFrequencies.Items[0].Focused = true;
				listViewFrequencies.Items[0].Selected = true;
				listViewFrequencies.Select();
			}));
		}
		
		private void UpdateMeasLocs(ModeShape ms)
		{
			if (_imageControl.IsRawImageValid == false)
			{
				AmplifyCurrentIndex();
				_imageControl.ForceImageUpdate();
			}

			if (ms != null && _recProps != null)
			{
				foreach (MeasurementLocationStruct mlp in _project.MeasurementLocations)
				{
					if (mlp.ItemType == ItemType.Optical)
					{
						// Filtered triaxes are computed only for optical locations not already
						// cached for this mode shape. New filtering clears the cache.
						if (!ms.FilteredOpticalTriaxes.ContainsKey(mlp.Id))
						{
							OpticalTriax ot = ModalDisplacement.ComputeFilteredOpticalTriax(_logger, ParentForm, _project, _imageFileAccess, _recProps, mlp, DateTime.Now);
							ms.FilteredOpticalTriaxes.Add(mlp.Id, ot);
						}
					}
				}
			}
			_mlep.SetMeasurementLocations(_project, true, true);
			foreach (Roi r in _imageControl.AnnotationContainer.GetROIs())
			{
				_mlep.UpdateFilteredRoiData(r, ms);
			}
		}

		/// <summary>
		/// Filters the base recording at the mode shape's center frequency and loads the result.
		/// </summary>
		/// <param name="baseRecName"></param>
		/// <param name="ms"></param>
		/// <param name="hdrOptimization">If true, the user is asked for an optimized filter length first.</param>
		/// <returns></returns>
		public bool FilterAndLoadRecording(string baseRecName, ModeShape ms, bool hdrOptimization = false)
		{
			CloseRecordingFile();

			if (_fabFilterCalcs == null)
			{
				_fabFilterCalcs = new FabricateFilterCalcs((QUAVIREX_log)null);
			}

			RecordingProperties fRecProps;
			_imageFileAccess_base.OpenImageFile(baseRecName, out fRecProps);

			double filterFreq = ms.CenterFrequency;

			double numHalfCycles = 5;
			double overSample = 3.0;
			// fabTime is the frame count of the fabricated recording. Example: 5 × 200 fps ÷ 20 Hz
			// × 3 gives 150. It is capped at the source frame count times 5.
			int fabTime = (int)(Math.Round(numHalfCycles * fRecProps.Framerate / filterFreq * overSample));
			int recLength = (int)(fRecProps.TotalNumImages * numHalfCycles);
			if (fabTime > recLength)
			{
				fabTime = recLength;		// Nyquist check
			}
			bool result = DiskSpaceManager.PerformCheck_Analysis(_project.FileName, fRecProps.Width, fRecProps.Height, fabTime);
			// The fabricated recording's rate is the source rate times numHalfCycles. Example: 200
			// fps gives 1000.
			double frameRate = fRecProps.Framerate * numHalfCycles;
			string fileName = Path.Combine(Path.GetDirectoryName(baseRecName), Path.GetFileNameWithoutExtension(baseRecName) 
				+ "_HDR_" + ms.CenterFrequency.ToString("0.00") + Path.GetExtension(baseRecName));
			DialogResult dlgRes = DialogResult.None;
			if (result)
			{
				List<FilterDefinition> fDefs = new List<FilterDefinition>();
				fDefs.Add(new FilterDefinition(enFilterType.MaComb, (float)filterFreq, (float)filterFreq));
				
				int optimizedLength = -1;
				if (hdrOptimization)
				{
					Analysis_Controls.HDR_Optimization optimizationDlg = new Analysis_Controls.HDR_Optimization();
					optimizationDlg.Populate(_project, (float)filterFreq);
					if (optimizationDlg.ShowDialog() == DialogResult.OK)
					{
						optimizedLength = optimizationDlg.GetOptimizedLength();
					}
				}
				
				dlgRes = _fabFilterCalcs.PerformFiltering(fRecProps, _imageFileAccess_base,
					fileName, fDefs, fabTime, frameRate, false, null, optimizedLength);
				// A newly computed filtered recording invalidates the cached filtered triaxes.
				if (dlgRes == DialogResult.OK)
				{
					ms.FilteredOpticalTriaxes.Clear();
				}
			}
			_imageFileAccess_base.CloseImageFile();
			// On success, only the file name is stored on the mode shape. The project is saved and
			// the hierarchy refreshed before the new recording loads.
			if (dlgRes == DialogResult.OK)
			{
				string fname = Path.GetFileName(fileName);
				ms.FilteredRecording = fname;
				_project.Save(null);
				MainModalForm.Hierarchy_ModalProject?.PullSamples();
				CommEvents.Instance.NotifyHierarchyChanged(MainModalForm.Hierarchy_ModalProject.Id);
				_currentRecPath = _project.GetFilteredRecording(ms);
				LoadFile(false);
				return true;
			}
			return false;
		}

		private void panelVideo_Resize(object sender, EventArgs e)
		{			
			// Determine the height usable for the various controls.
			panelImageControl.Size = new Size(panelVideo.Width - 60, panelVideo.Height - 80);
			
			// Size the playback controls.
			panelPlaybackControls.Size = new Size(panelImageControl.Width, panelPlaybackControls.Height);
			panelPlaybackControls.Location = new Point(panelPlaybackControls.Location.X, panelImageControl.Location.Y + panelImageControl.Height + 5);
			
			// Calculate the height of the panels.
			int availableHeight = panelVideo.Height - 130;
			int panelHeight = availableHeight / 2;
			
			// Size and position the amplification slider panel.
			panelAmplification.Size = new Size(panelAmplification.Width, panelHeight);
			panelAmplification.Location = new Point(panelVideo.Width - panelAmplification.Width - 2, 45);
			
			// Size and position the playback speed panel.
			panelPlaybackSpeed.Size = new Size(panelPlaybackSpeed.Width, panelHeight);
			panelPlaybackSpeed.Location = new Point(panelVideo.Width - panelAmplification.Width - 2, 
				panelAmplification.Location.Y + panelAmplification.Height + 5);
			
			// Position the info panel at top right above the controls.
			panelRecInfo.Location = new Point(panelVideo.Width - panelRecInfo.Width - 10, 6);
		}		
			
		private void panelPlaybackControls_Resize(object sender, EventArgs e)
		{
			// Mono scales the pane inside InitializeComponent, before the constructor has made
			// the buttons.
			if (buttonExport == null)
				return;

			// The export button sits in the right edge of the region.
			buttonExport.Location = new Point(panelPlaybackControls.Width - buttonExport.Width - BUTTON_RSEP, 
				buttonExport.Location.Y);
			
			// The location bar stretches to the right edge minus the button and some room for the label.
			sliderRecordingLoc.Size = new Size(panelPlaybackControls.Width - 165, 
				sliderRecordingLoc.Height);

			labelDuration.Location = new Point(panelPlaybackControls.Width - 110, 
				labelDuration.Location.Y);
		}
	
		/// <summary>
		/// Handles the click event on the play button.
		/// </summary>
		private void buttonPlay_Click(object sender, EventArgs e)
		{
			// Disable the play button.
			buttonPlay.SetImage(enButtonState.Disabled);
			buttonPlay.Visible = false;
			_bufferingCount = 0;
			
			// If we're starting at the end of the sequence, rewind.
			if (_imgIdx >= _endIndex)
			{
				_imgIdx = 0;
				sliderRecordingLoc.Value = (int)_imgIdx;
			}

			// Start caching frames...
			_playbackQueue.FillQueue(_imgIdx, true);

			// Start the playback timer.
			PlaybackTimerStart();

			// Enable the pause button.
			buttonPause.SetImage(enButtonState.Enabled);
			buttonPause.Visible = true;

			// Stop the label tool tip for the bar.
			sliderRecordingLoc.DisableBarTooltip();

			_imageControl.AllowDistanceEditing = false;
			_imageControl.ClosePopupControls();

			_imageControl.PlaybackActive = true;
		}
		
		/// <summary>
		/// Handles the click event on the pause button.
		/// </summary>
		private void buttonPause_Click(object sender, EventArgs e)
		{
			// Stop things...
			_playbackQueue.CancelFill(true);

			// Stop the playback timer.
			PlaybackTimerStop();
		
			// Enable the play button.
			buttonPlay.SetImage(enButtonState.Enabled);
			buttonPlay.Visible = true;
			
			// Disable the pause button.
			buttonPause.SetImage(enButtonState.Disabled);
			buttonPause.Visible = false;
			
			if (_recProps != null)
				sliderRecordingLoc.EnableBarTooltip(_recProps.Framerate, null, null);
				
			_imageControl.AllowDistanceEditing = true;
			_imageControl.AllowThresholdMappingEditing = true;
			_imageControl.PlaybackActive = false;
		}

		/// <summary>
		/// Handles a click event on the Loop enable/disable button.
		/// </summary>
		private void buttonLoop_Click(object sender, EventArgs e)
		{
			// Toggle the state.
			_loopPlaybackEnabled = !_loopPlaybackEnabled;
			
			// Set the appropriate button state.
			SetLoopButtonState();
		}
		
		/// <summary>
		/// Sets the state of the Loop button based on the current looping enable state.
		/// </summary>
		private void SetLoopButtonState()
		{
			// Set the appropriate button state.
			if (_loopPlaybackEnabled)
				buttonLoop.SetImage(enEnableDisableButtonState.Enable);
			else
				buttonLoop.SetImage(enEnableDisableButtonState.Disable);
		}

		/// <summary>
		/// Handles a click event on the export button.
		/// </summary>
		private void buttonExport_Click(object sender, EventArgs e)
		{
			if ((_imageControl.AnyEditActive) || (_imageControl.AnyCreateActive))
			{
				MessageBox.Show(this, ControlSharedResources.ExportEditAcive, ControlSharedResources.ExportEditActiveCaption,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// Stop playback.
			PausePlayback();

			// If we don't have any images, do nothing.
			if (_currentRecPath == null || _currentRecPath.Length == 0 || _recProps.TotalNumImages == 0)
				return;
			
			// If Transient Amplification is not active and the amp slider is enabled
			// AND we don't have a reference frame, make the user disable amplification before 
			// we export.
			if (!_prf.TransientAmplificationActive 
				&& _ampSlider.Value > 0 && _ampRefFrame == null)
			{
				// The prompt wording depends on whether the amplify span covers the whole
				// recording.
				string span = (_recProps.AmplifyStartFrame == 0 && _recProps.AmplifyEndFrame == _endIndex) ?
					Properties.Resources.FullRecording : Properties.Resources.SpecdAmplSpan;
				string promptText = string.Format(ControlSharedResources.AmplifyEnableForExportPrompt, span);

				if (MessageBox.Show(this, promptText, Properties.Resources.AmplifyDisabled,
				    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
				{
					return;
				}
				
				this.OnReamplify(_recProps.AmplifyStartFrame, _recProps.AmplifyEndFrame, true);
				
				if (_ampRefFrame == null)
					return;
			}
			
			// Check the lower/export bar.  It may not actually be set to move the export region so we do that.
			if (_recProps.ExportStartFrame != sliderRecordingLoc.LowerSpanStart
				|| _recProps.ExportEndFrame != sliderRecordingLoc.LowerSpanEnd)
			{
				_recProps.ExportStartFrame = sliderRecordingLoc.LowerSpanStart;
				_recProps.ExportEndFrame = sliderRecordingLoc.LowerSpanEnd;
			}
			
			// The export span must cover at least 4 frames.
			if (_recProps.ExportEndFrame - _recProps.ExportStartFrame < 4)
			{
				MessageBox.Show(this, ControlSharedResources.ExportSpanError, ControlSharedResources.ExportSpanErrorTitle,
				    MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// Determine the playback speed.
			uint playbackFramerate = _requestedPlaybackSpeed;

			// Get the current dimensions of the visible image.
			Rectangle rcImgWnd = _imageControl.GetCurrentVisibleImagePixelRectangle();
			Rectangle rcScrWnd = _imageControl.GetCurrentVisibleImageScreenRectangle();
			Size szImgScrn = rcScrWnd.Size;

			AppSettingsModal as1 = MainModalForm.GetAppSettingsModal();
			_ev.InitExport(null, _imageFileAccess, _recProps, _prf, _ampRefFrame, (uint)_recProps.AmplifyStartFrame, (uint)_recProps.AmplifyEndFrame,
					(double)_ampSlider.Value, _brightnessLevel, _amplifyRegion, ref playbackFramerate, string.Empty,
					(uint)_recProps.ExportStartFrame, (uint)_recProps.ExportEndFrame, rcImgWnd, _imageControl.GridEnabled, szImgScrn, null, null);

			// Create the export dialog and init with the maximum export duration.
			if (_es == null)
			{
				_es = new ExportSpecification(_ev, _logger);
			}
			// The maximum duration is in seconds at the playback rate that InitExport may have
			// adjusted through ref.
			double maxDuration = (double)(_recProps.ExportEndFrame - _recProps.ExportStartFrame) / playbackFramerate;

			// Get the directory where the video will be stored.
			string vidStoreDir = as1.VideoDirectory;
			if (!Directory.Exists(vidStoreDir))
				Directory.CreateDirectory(vidStoreDir);
			
			// Assemble the filename.
			string file = Path.GetFileNameWithoutExtension(_currentRecPath);
			string filespec = Path.Combine(vidStoreDir, file + "_exp");
			string expFilename = filespec + ".mp4";
			string filename = expFilename;
			
			// Make sure the name is unique.
			bool unique = false;
			int index = 1;
			while (!unique)
			{
				bool exists = false;
				if(File.Exists(filename))
					exists = true;
				
				if (exists)
				{
					filename = filespec + "_" + index + ".mp4";
					++index;
				}
				else
				{
					unique = true;
					expFilename = filename;
				}
			}
			
			// Init the dialog.
			_es.SetProperties(expFilename, (uint)_recProps.ExportStartFrame, MainModalForm.GetAppSettingsModal(),
				_imageControl.GetROIs(), maxDuration, _imageControl.MeasLocsActive, _recProps);
				
			// Show the export dialog.
			_es.ShowDialog(this);
			
			// Get the state of the dialog.
			if (_es.DialogResult == DialogResult.OK)
			{
				// Get the user property results.
				_es.GetResults(out filename, out bool embedData, out enExportVideoSize resType, 
					out enExportVideoBitrate vbType, out List<Roi> roiSelected, out Rectangle rcCustomCrop);
				
				// Set the custom rectangle if nec.
				_ev.ExportRegion = rcCustomCrop;
				
				// Set the ROI data for the export.
				_ev.SetActiveROIs(roiSelected);

				// Build auxillary images.
				_ev.BuildAuxBitmaps(resType);

				_ev.PerformExport(filename, enExportType.Video, enOrientation.Portrait, false, null,
					enPlotType.Wave, enPlotLayout.Single, enOrientation.Portrait, false, false, embedData,
					resType, vbType, false, false, false, enExportExtension.KeepMp4, roiSelected);

				if (_ev.DialogResult == DialogResult.OK)
				{
					string exportFile = _ev.GetExportFile();

					ExportComplete dlg = new ExportComplete(exportFile, enExportFileType.Video, false);
					dlg.ShowDialog();
					// Add the exported file to the project.
					IItem addedItem = MainModalForm.Hierarchy_ModalProject.AddModalFile(exportFile);
					// Now let the Hierarchy Treeview knows to update
					if (!(addedItem is null))
						CommEvents.Instance.NotifyHierarchyChanged(addedItem.Id);
				}
				return;
			}

			// Didn't set our Request property.  Restore the display.
			_ev.RestorePlots();
		}
		
		/// <summary>
		/// Handles changes to the loop/span@export bar lower span of the range slider on the playback panel.
		/// Only active while playback is paused.
		/// </summary>
		private void SliderRecordingLoc_LowerSpanChanged(object sender, int startFrame, int stopFrame)
		{
			// Ignored while LoadFile or SetControlStateBaseOnMode pushes stored spans into the
			// slider.
			if (_inSliderLowerSpanAdjust)
				return;
			
			// Update the recording properties.
			_recProps.ExportStartFrame = sliderRecordingLoc.LowerSpanStart;
			_recProps.ExportEndFrame = sliderRecordingLoc.LowerSpanEnd;
		}

		private void SliderRecordingLoc_UpperSpanChanged(object sender, int startFrame, int stopFrame)
		{
			if (_inSliderUpperSpanAdjust)
				return;
			
			// Update the recording properties.
			_amplifyLimitsChanged = true;
			_recProps.AmplifyStartFrame = startFrame;
			_recProps.AmplifyEndFrame = stopFrame;
			
			// Set the current image to correspond to the new ref image...
			AmplifyCurrentIndex();
			
			// Reset the playback queue parameters.
			_playbackQueue.SetParameters(_recProps, _requestedPlaybackSpeed, _actualPlaybackSpeed, _prf, _ampRefFrame,
				(uint) _recProps.AmplifyStartFrame, (uint) _recProps.AmplifyEndFrame, MainModalForm.GetAppSettingsModal(),
				_ampSlider.Value, _brightnessLevel, _endIndex, enStereoChannel.Left);
			
			// If playback is on, cancel it...
			if (IsPlaybackTimerActive)
				CancelPlayback(null);
		}
		
		/// <summary>
		/// Handles a value-changed event on the recording location slider.
		/// </summary>
		private void sliderRecordingLoc_ValueChanged(object sender, EventArgs e)
		{
			// Can only do something if we have a valid recording.
			// Ignore the event if it's a result of a timer callback.
			if (_sliderSetFromTimer == false && _imgIdx != sliderRecordingLoc.Value)
			{
				_playbackSkipFrames = true;

				// Set the new image index.
				uint newImgIdx = (uint)sliderRecordingLoc.Value;
				_imgIdx = newImgIdx;

				// Request the image at the new index.
				AmplifyCurrentIndex();
				_playbackQueue.SetParameters(_recProps, _requestedPlaybackSpeed, _actualPlaybackSpeed, _prf, _ampRefFrame,
					(uint)_recProps.AmplifyStartFrame, (uint)_recProps.AmplifyEndFrame, MainModalForm.GetAppSettingsModal(),
					_ampSlider.Value, _brightnessLevel, _endIndex, enStereoChannel.Left);

				// If playback is on, cancel it...
				if (IsPlaybackTimerActive)
					CancelPlayback(_imgIdx);

				_playbackSkipFrames = false;
			}

			// Set the value display.
			labelCurrent.Text = GetValueDisplayString(sliderRecordingLoc.Value);
			
			// Turn off the text box if on.
			if (textBoxCurrent.Focused || textBoxCurrent.Visible)
			{
				labelCurrent.Visible = true;
				textBoxCurrent.Visible = false;
				this.labelCurrent.Focus();
			}
		}
		
		private void PlaybackHandler(object stateInfo)
		{
			// Runs on a thread-pool thread, so every UI touch from here goes through Invoke. The
			// wake-up event is created here, so PlaybackTimerResume can find it null before the
			// first start and then only sets the flags.
			_playbackTimerWakeUp = new AutoResetEvent(false);
			_playbackHandlerActive = true;
			_lastPlaybackHandlerTick = DateTime.Now;
			while (!_playbackHandlerCancelRequest)     // i.e., manually canceled
			{
				if (_playbackTimerStarting)
				{
					_playbackTimerStarting = false;
					_lastPlaybackHandlerTick = DateTime.Now;
					Thread.Sleep(_playbackTimerInterval);
				}
				else if (!_playbackHandlerCancelRequest)
				{
					_lastPlaybackHandlerTick = DateTime.Now;

					if (_playbackTimerActive)
					{
						PlaybackNextFrame();
					}

					// Subtracts the time spent on the frame from the interval so ticks stay near
					// the requested rate. Example: 36 ms interval with 10 ms of work leaves a 26
					// ms wait. Waits of 1 ms or less fall back to a 1 ms sleep so the loop never
					// spins.
					int dispInterval = (int)(_playbackTimerInterval - (DateTime.Now - _lastPlaybackHandlerTick).TotalMilliseconds);
					if (dispInterval > 1)
					{
						_playbackTimerWakeUp.WaitOne(dispInterval);
					}
					else
					{
						Thread.Sleep(1);
					}
				}
			}
			// Clears the cancel flag on exit so that the next PlaybackTimerStart can queue a fresh
			// handler.
			_playbackHandlerCancelRequest = false;
			_playbackHandlerActive = false;
		}
		
		/// <summary>
		/// Starts the playback for the current file.
		/// </summary>
		private void PlaybackTimerStart()
		{
			// A zero interval means CalculatePlaybackSpeed has not run, or ran with no recording
			// loaded. Starting the loop in that state would make it spin without waiting.
			if (PlaybackTimerInterval <= 0)
				throw new Exception("PlaybackTimerStart called with invalid PlaybackTimerInterval");

			_playbackHandlerCancelRequest = false;
			// Only one handler loop may run at a time. If one is still running, re-arming the
			// flags reuses it.
			if (!_playbackHandlerActive)
			{
				ThreadPool.QueueUserWorkItem(PlaybackHandler);
			}
			_playbackTimerStarting = true;
			_playbackTimerActive = true;
		}
		
		/// <summary>
		/// Stops recording data play back at the current point.
		/// </summary>
		private void PlaybackTimerStop()
		{
			// Clears the active flag only when a loop exists. The cancel request ends the loop
			// after its current pass.
			if (_playbackHandlerActive)
			{
				_playbackTimerActive = false;
			}
			_playbackHandlerCancelRequest = true;
		}

		private void PlaybackTimerResume()
		{
			// Setting the starting flag makes the loop wait one full interval before it shows the
			// next frame. The Set call wakes it early from its current wait.
			_playbackTimerStarting = true;
			_playbackTimerActive = true;
			_playbackTimerWakeUp?.Set();
		}

		private void PlaybackTimerPause()
		{
			_playbackTimerActive = false;
		}
		
		/// <summary>
		/// Processes a playback timer tick event.
		/// </summary>
		private void PlaybackNextFrame()
		{
			// See if we can ignore this tick because we're resetting due to
			// a user drag of the position slider.
			if (_playbackSkipFrames)
				return;

			// Check the buffer to see if we're ready...
			if (_imgIdx >= 0 && _imgIdx < _endIndex)
			{
				bool qHoldAtTerminus;
				AmpContainer ampCont = _playbackQueue.GetNextAmplifiedFrame(out qHoldAtTerminus);

				// The queue reports that it is holding at the end of the span. The pause click
				// must run on the UI thread, so it is marshalled with Invoke.
				if (qHoldAtTerminus && buttonPause.CurrentState == enButtonState.Enabled)
				{
					this.Invoke(new Action(() => buttonPause_Click(null, null)));
				}

				if (ampCont == null)
				{
					return;
				}

				// Get an amplified image and its capture time.
				_imgIdx = ampCont._idx;
				_imgDate = ampCont._date;

				// Display the frame.
				DisplayNextImageAsync(ampCont);
			}

			// If the index reaches the end stop the playback and disable the buttons
			if (_imgIdx >= _endIndex)
			{
				// Looping pauses the tick, refills the queue from frame 0, then resumes. Filling
				// while ticks still run could show frames from the old position.
				if (_loopPlaybackEnabled)
				{
					PlaybackTimerPause();
					
					// Set the next index to display.
					_imgIdx = 0;

					// Refill the playback buffers before looping around...
					_playbackQueue.FillQueue(_imgIdx, false);
					
					// Start a timer again to allow the current timer to stop before starting again.
					PlaybackTimerResume();
				}
				else
				{
					// Stop the playback timer.
					PlaybackTimerStop();

					// The button and slider state must change on the UI thread. This mirrors
					// buttonPause_Click, except that the fill is not cancelled.
					this.Invoke(new Action(() =>
					{
						// Enable the play button.
						buttonPlay.SetImage(enButtonState.Enabled);
						buttonPlay.Visible = true;
						// Disable the pause button.
						buttonPause.SetImage(enButtonState.Disabled);
						buttonPause.Visible = false;
						
						if (_recProps != null)
							sliderRecordingLoc.EnableBarTooltip(_recProps.Framerate, null, null);
							
						_imageControl.AllowDistanceEditing = true;
						_imageControl.AllowThresholdMappingEditing = true;
						_imageControl.PlaybackActive = false;
					}));
				}
			}
		}
		
		/// <summary>
		/// Handles a Buffering Required event from the play back queue.
		/// </summary>
		private void _playbackQueue_BufferHoldChanged(object sender, bool holding, int stops)
		{
			if(holding)
			{
				PlaybackTimerPause();
				_bufferingTimerPause = true;
				
				// A single stop only pauses the tick. The modal buffering dialog appears only from
				// the second stop on, and the whole panel is disabled while it is shown.
				if (stops > 1)
				{
					// Show the buffering dialog.
					++_bufferingCount;
					if (_bufferingDlg == null)
					{
						_bufferingDlg = new BufferingDialogPbQ(_logger, _playbackQueue);
						_bufferingDlg.VisibleChanged += _bufferingDlg_VisibleChanged;
					}
					
					// The user cannot dismiss the dialog.
					this.Invoke(new Action(() => 
					 {
						_bufferingDlg.Location = new Point(this.Location.X + this.Width/2 - _bufferingDlg.Width/2, 
							this.Location.Y + this.Height/2 - _bufferingDlg.Height/2);
						 _bufferingDlg.Show(this);

						this.Enabled = false;
					}));
				}
			}
			else
			{
				// Resumes only a pause that buffering caused. A user pause, or a loop that has
				// already ended, stays as it is.
				if(_playbackHandlerActive && _bufferingTimerPause)
				{
					PlaybackTimerResume();
					_bufferingTimerPause = false;
				}
			}
		}
		
		private void _bufferingDlg_VisibleChanged(object sender, EventArgs e)
		{
			// When the dialog is hidden, the panel is enabled again. If the dialog's close button
			// was used, playback is also paused.
			if (!_bufferingDlg.Visible)
			{
				//--+
				// Restore this form and its controls.
				//--+
				this.Invoke(new Action(() => 
				{
					this.Enabled = true;
				}));
				
				// If the user clicked the close button, do same here.
				if (_bufferingDlg.CloseClicked)
				{
					this.Invoke(new Action(() => 
					{
						buttonPause_Click(null, null);
					}));
				}
			}
		}
		
		/// <summary>
		/// Amplifies the current raw/filtered image at the current index and
		/// displays the result.
		/// </summary>
		private void AmplifyCurrentIndex()
		{
			// Don't do anything while we're loading the file or when there's no image
			if (_inLoadFile)
				return;

			if (_recProps == null || _recProps.TotalNumImages == 0)
			{
				return;
			}

			// Get the current raw frame.
			_imageFileAccess.ReadImagePooled(_imgIdx, _recProps, out _imgDate, out ushort[] rgbyteRecording);
			if (rgbyteRecording != null)
			{
				// Determine whether the current image is in the range of the 
				// reference image.  If so and a reference image is available, 
				// we need it for amplification.
				ushort[] refFrame = null;
				// The reference frame applies only inside the inclusive amplify span. Frames
				// outside it are passed a null reference.
				if (_imgIdx >= _recProps.AmplifyStartFrame && _imgIdx <= _recProps.AmplifyEndFrame)
				{
					if (_prf.TransientAmplificationActive)
					{
						// We need to read and store the previous (reference) frame for each new curr frame we load.
						refFrame = _prf.TransientReferenceFrame((int)_imgIdx);
					}
					else if (_ampRefFrame != null)
					{
						// Standard 8-frame calc doesn't need to be updated
						refFrame = _ampRefFrame;
					}
				}
				
				// If the current image is Color Bayer, we need to use a different display path.
				if (_recProps.IsBayerImages)
				{
					// Display the next image w/amplification; returns the relevant info.
					System.Drawing.Image funnyPic = null;
					// Bayer frames take the colour path. The pooled grey-value buffer is filled
					// alongside the colour image and passed to the display as the raw data.
					ushort[] refData = BufferPool.Instance.GetU16Buffer("ampGsv", rgbyteRecording.Length);
					if (_amplifyRegion != null)
					{
						funnyPic = AmplificationUtility.CalculateAmplifiedRegionFrameColor(_recProps.Width, _recProps.Height,
							rgbyteRecording, refFrame, _amplifyRegion, _ampSlider.Value, _brightnessLevel,
							_recProps.Threshold_Low, _recProps.Threshold_High, _recProps.FrameOrientationApplied, refData);
					}
					else if (_amplifyRegion == null && _regionEditActive && _regionSegmentActive
						&& _regionDefaultSense == enRegionSegmentSense.Include)
					{
						funnyPic = AmplificationUtility.CalculateAmplifiedFrameColor(_recProps.Width, _recProps.Height,
							rgbyteRecording, refFrame, 0.0, _brightnessLevel,
							_recProps.Threshold_Low, _recProps.Threshold_High, _recProps.FrameOrientationApplied, refData, true);
					}
					else
					{
						funnyPic = AmplificationUtility.CalculateAmplifiedFrameColor(_recProps.Width, _recProps.Height,
							rgbyteRecording, refFrame, _ampSlider.Value, _brightnessLevel,
							_recProps.Threshold_Low, _recProps.Threshold_High, _recProps.FrameOrientationApplied, refData, true);
					}
					DisplayNextImage(_imgIdx, _imgDate, funnyPic, refData);
				}
				else
				{
					byte[] amplifiedImageData = BufferPool.Instance.GetU8Buffer("amp", rgbyteRecording.Length);
					if (_amplifyRegion != null)
					{
						AmplificationUtility.CalculateAmplifiedRegionFrame(_recProps.Width, _recProps.Height,
							rgbyteRecording, refFrame, _amplifyRegion, _ampSlider.Value, _brightnessLevel,
							_recProps.Threshold_Low, _recProps.Threshold_High, amplifiedImageData);
					}
					else if (_amplifyRegion == null && _regionEditActive && _regionSegmentActive
						&& _regionDefaultSense == enRegionSegmentSense.Include)
					{
						AmplificationUtility.CalculateAmplifiedFrame(_recProps.Width, _recProps.Height,
							rgbyteRecording, refFrame, 0.0, _brightnessLevel,
							_recProps.Threshold_Low, _recProps.Threshold_High, amplifiedImageData, true);
					}
					else
					{
						AmplificationUtility.CalculateAmplifiedFrame(_recProps.Width, _recProps.Height,
							rgbyteRecording, refFrame, _ampSlider.Value, _brightnessLevel,
							_recProps.Threshold_Low, _recProps.Threshold_High, amplifiedImageData, true);
					}
					// Display the next image w/amplification; returns the relevant info.
					DisplayNextImage(_imgIdx, _imgDate, amplifiedImageData, rgbyteRecording);
				}
			}
		}

		/// <summary>
		/// Displays the next image in the sequence according to the
		/// current value of the playback position slider.
		/// </summary>
		private void DisplayNextImage(uint idx, DateTime idxDate, byte[] amplifiedBytes, ushort[] twelveBitRaw)
		{
			_imageControl.SetImage(idx, idxDate, amplifiedBytes, _recProps.Width, _recProps.Height,
				0, twelveBitRaw, enFrameOrientation.Normal);
		}

		private void DisplayNextImage(uint idx, DateTime idxDate, Image amplifiedImage, ushort[] twelveBitRaw)
		{
			_imageControl.SetImage(idx, idxDate, amplifiedImage, 0, twelveBitRaw, enFrameOrientation.Normal);
		}
		
		/// <summary>
		/// Called from the playback thread. SetImage is called directly, and only the slider update
		/// is marshalled.
		/// </summary>
		private void DisplayNextImageAsync(AmpContainer ampCont)
		{
			if (ampCont == null)
				return;
			
			if (ampCont._bytes != null)
				_imageControl.SetImage(ampCont._idx, ampCont._date, ampCont._bytes, _recProps.Width, _recProps.Height,
					0, null, enFrameOrientation.Normal);
			else
				_imageControl.SetImage(ampCont._idx, ampCont._date, ampCont._image,
					0, ampCont._grayVals, enFrameOrientation.Normal);
					
			// Display the frame now.
			try
			{
				this.Invoke(new Action(() =>
				{
					// The flag stops sliderRecordingLoc_ValueChanged from treating this
					// timer-driven move as a user seek, which would cancel and refill playback.
					_sliderSetFromTimer = true;
					sliderRecordingLoc.Value = (int)ampCont._idx;
					_sliderSetFromTimer = false;
				}));
			}
			catch { }
		}
		
		/// <summary>
		/// Gets whether the playback timer is active.
		/// </summary>
		private bool IsPlaybackTimerActive => _playbackTimerActive;
		
		/// <summary>
		/// Gets or sets the playback timer's interval.
		/// </summary>
		private int PlaybackTimerInterval
		{
			get
			{
				return _playbackTimerInterval;
			}
			
			set
			{
				_playbackTimerInterval = value;
			}
		}
		
		/// <summary>
		/// Stops playback and shuts down the player.
		/// </summary>
		public void ShutDownPlayback()
		{
			PlaybackTimerStop();
			
			// Shut down any fill/dump threads.
			_playbackQueue.CancelFill(false);
		}
		
		/// <summary>
		/// Cancels playback.
		/// </summary>
		private void CancelPlayback(uint? forceIdx)
		{
			// Order matters here: stop filling, pause ticks, and drop queued frames before
			// refilling from the possibly new index and resuming. Otherwise old frames could be
			// displayed after the change.
			_playbackQueue.CancelFill(false);
			PlaybackTimerPause();
			_imageControl.ClearImageQueue();
			if (forceIdx.HasValue) _imgIdx = forceIdx.Value;
			_playbackQueue.FillQueue(_imgIdx, false);
			PlaybackTimerResume();
		}
		
		/// <summary>
		/// Returns whether there is a valid _currentRecPath
		/// </summary>
		private bool CurrentRecPathValid
		{
			get
			{
				return _currentRecPath != null && _currentRecPath.Length > 0;
			}
		}

		/// <summary>
		/// Handles a change to the value of the amplification factor.
		/// </summary>
		private void OnAmpFactor_ValueChanged()
		{
			// A nonzero factor needs either transient amplification or a reference frame. Without
			// one, the user is offered filtering at the selected frequency. The "Unfiltered" item
			// has no ModeShape, so it returns quietly.
			if (_ampSlider.Value > 0 && !_prf.TransientAmplificationActive 
				&& _ampRefFrame == null && CurrentRecPathValid)
			{
				PausePlayback();

				List<string> files = _project.GetAssociatedRecordings();
				ModeShape ms = listViewFrequencies.SelectedItems[0].Tag as ModeShape;
				if (ms == null)
					return;

				string message = "A filtered recording does not exist for the selected frequency. " +
					string.Format("Would you like to filter at {0} Hz?", Math.Round(ms.CenterFrequency, 2));

				DialogResult result = MessageBox.Show(this, message, "Filtered Recording Does Not Exist",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (result != DialogResult.Yes)
				{
					return;
				}

				string baseRecName = files[0];
				if (ms != null && baseRecName != null && baseRecName.Length > 0)
				{
					if (FilterAndLoadRecording(baseRecName, ms))
					{
						UpdateMeasLocs(ms);
					}
				}
			}
			else
			{
				if (CurrentRecPathValid)
				{
					AmplifyCurrentIndex();
					_playbackQueue.SetParameters(_recProps, _requestedPlaybackSpeed, _actualPlaybackSpeed, _prf, _ampRefFrame,
						(uint)_recProps.AmplifyStartFrame, (uint)_recProps.AmplifyEndFrame, MainModalForm.GetAppSettingsModal(),
						_ampSlider.Value, _brightnessLevel, _endIndex, enStereoChannel.Left);
					if (IsPlaybackTimerActive) CancelPlayback(null);
				}
			}
		}
		
		/// <summary>
		/// Handles a change to the value of the playback speed selector.
		/// </summary>
		private void OnPlaybackSpeed_ValueChanged()
		{
			bool speedChanged;
			CalculatePlaybackSpeed(out speedChanged);
			if (speedChanged)
			{
				// With no recording loaded, CalculatePlaybackSpeed reports a change and sets both
				// speeds to 0. In that case filtering is offered instead of applying the speed.
				if (_recProps == null && _ampRefFrame == null && CurrentRecPathValid)
				{
					List<string> files = _project.GetAssociatedRecordings();
					ModeShape ms = listViewFrequencies.SelectedItems[0].Tag as ModeShape;
					if (ms == null)
						return;

					string message = "A filtered recording does not exist for the selected frequency. " + 
						string.Format("Would you like to filter at {0} Hz?", Math.Round(ms.CenterFrequency, 2));

					DialogResult result = MessageBox.Show(this, message, "Filtered Recording Does Not Exist",
						MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (result != DialogResult.Yes)
					{
						return;
					}

					string baseRecName = files[0];

					if (ms != null && baseRecName != null && baseRecName.Length > 0)
					{
						if (FilterAndLoadRecording(baseRecName, ms))
						{
							UpdateMeasLocs(ms);
						}
					}
				}
				else
				{
					AmplifyCurrentIndex();
					_playbackQueue.SetParameters(_recProps, _requestedPlaybackSpeed, _actualPlaybackSpeed, _prf, _ampRefFrame,
						(uint)_recProps.AmplifyStartFrame, (uint)_recProps.AmplifyEndFrame, MainModalForm.GetAppSettingsModal(), 
						_ampSlider.Value, _brightnessLevel, _endIndex, enStereoChannel.Left);
					if (IsPlaybackTimerActive) CancelPlayback(null);
				}
			}
		}
		
		/// <summary>
		/// If we're in a play mode, this pauses it as if the pause button had been pressed.
		/// </summary>
		public void PausePlayback()
		{
			if ((buttonPause != null) && (buttonPause.Visible))
				buttonPause_Click(null, null);
		}
		
		/// <summary>
		/// Calculates the playback speed based on the current slider setting and the recording.
		/// </summary>
		/// <param name="speedChanged">Returns a value indicating whether the playback
		/// speed used has changed.</param>
		private void CalculatePlaybackSpeed(out bool speedChanged)
		{
			// With no recording, both speeds become 0 and the timer interval is not recomputed.
			// PlaybackTimerStart would then reject the stale or zero interval.
			if (_recProps == null)
			{
				_requestedPlaybackSpeed = 0;
				_actualPlaybackSpeed = 0;
				speedChanged = true;
				return;
			}
			
			uint newVal = 0;
			if (_recProps.IsShaftInspection || _recProps.IsHighResTmprl || _recProps.IsLongTerm
				|| _recProps.EffectiveFramerate < 1)
			{
				// Don't base playback speed on framerate.
				newVal = PlaybackSpeedHelper
					.GetPlaybackSpeedFromIndex(_playbackSlider.Value, 0.0);
			}
			else
			{
				// Figure out what the playback speed should be based on the frame rate of the recording and the slider value.
				newVal = PlaybackSpeedHelper
					.GetPlaybackSpeedFromIndex(_playbackSlider.Value, _recProps.EffectiveFramerate);
			}
			
			speedChanged = _requestedPlaybackSpeed != newVal;
				
			// Set the requested playback speed and determine whether the current CPU
			// can handle that rate or whether we need to limit it.
			_requestedPlaybackSpeed = newVal;
			// The display rate is capped at MAX_PLAYBACK_SPEED (25 fps), whatever speed was
			// requested. The export still uses the requested speed.
			if (_requestedPlaybackSpeed < MAX_PLAYBACK_SPEED)
				_actualPlaybackSpeed = _requestedPlaybackSpeed;
			else
				_actualPlaybackSpeed = MAX_PLAYBACK_SPEED;

			// Set the playback timer's interval.
			_timerInterval = (int)(1000.0 / _actualPlaybackSpeed);

			// Shorten the interval to leave room for the frame handling itself.
			double ff = 0.9 - 0.1 * (1.0 - (25.0 - _actualPlaybackSpeed) / 25.0);

			_playbackTimerInterval = (int)(_timerInterval * ff);
		}

		/// <summary>
		/// Gets a string value representing the supplied index value in terms of its corresponding
		/// time position in the source recording.
		/// </summary>
		private string GetValueDisplayString(int index)
		{
			return GetValueDisplayString(index, 0);
		}
		
		/// <summary>
		/// Gets a string value representing the supplied index value in terms of its corresponding
		/// time position in the source recording.  Truncates to maxChars if specified.
		/// </summary>
		private string GetValueDisplayString(int index, int maxChars)
		{
			string newTime = "?";
			// The total duration decides the format. Hours are shown if it is an hour or more,
			// minutes if it is a minute or more, otherwise plain seconds.
			TimeSpan ts = new TimeSpan((long)(TimeSpan.TicksPerSecond * _recProps.TotalNumImages / _recProps.EffectiveFramerate));
			bool showHours = ts.Hours > 0;
			bool showMin = ts.Minutes > 0;
			TimeSpan oneFrame = new TimeSpan((long)(TimeSpan.TicksPerSecond / _recProps.EffectiveFramerate));
			string[] frameParts = oneFrame.ToString().Split('.');
			string timeDecPart = frameParts.Length <= 1 ? string.Empty : frameParts[1];
			
			TimeSpan indVal = new TimeSpan((long)(TimeSpan.TicksPerSecond * index / _recProps.EffectiveFramerate));
			if (showHours)
			{
				newTime = indVal.Hours.ToString("0") + ":";
				newTime += indVal.Minutes.ToString("00") + ":";
				newTime += indVal.Seconds.ToString("00");
			}
			else if (showMin)
			{
				newTime = indVal.Minutes.ToString("00") + ":";
				double seconds = indVal.TotalSeconds - indVal.Minutes * 60;
				newTime += seconds.ToString("00.##");
			}
			else
			{
				// The number of decimals follows the length of one frame period. Two decimals are
				// always used, plus one '#' digit for each further leading zero of the fraction.
				// Example: at 1000 fps, one frame is 0.001 s, which gives "0.00#".
				string decPart = string.Empty;
				if (frameParts.Length > 1)
				{
					for (int dp = 0; dp < timeDecPart.Length; dp++)
					{
						decPart += dp < 2 ? "0" : "#";
						if (timeDecPart[dp] != '0')
							break;
					}
				}
				if (decPart.Length < 2)
				{
					decPart = "00";
				}
				newTime = indVal.TotalSeconds.ToString("0." + decPart);
			}
			
			// Truncates to maxChars, then trims trailing zeros while the text is longer than 4
			// characters, then drops a dangling '.'.
			if (maxChars > 0 && newTime.Length > maxChars)
			{
				newTime = newTime.Substring(0, maxChars);
				for(;newTime.Length > 4 && newTime[newTime.Length - 1] == '0';)
					newTime = newTime.Substring(0, newTime.Length - 1);
				if (newTime[newTime.Length - 1] == '.')
					newTime = newTime.Substring(0, newTime.Length - 1);
			}
			
			return newTime;
		}
		
		private void OnReamplify(int startFrame, int endFrame, bool noUserCheck)
		{
			// We can only do something useful if there is a valid recording currently loaded...
			if (!CurrentRecPathValid)
				return;
			
			// Make sure playback isn't running.
			PausePlayback();
			
			// Update the recording properties and request amplification processing.  If the range of
			// frames is nominally the entire recording, let's just create a reference image for the entire
			// range of frames.
			if (startFrame == 0 && endFrame == _endIndex)
			{
				// Get rid of any partial reference file.
				_imageFileAccess.RemovePartialAmpFile();
				
				// Try to load existing reference image file first.
				uint start, stop;
				_ampRefFrame = _imageFileAccess.GetReferenceFrame(_recProps, out start, out stop);
				_recProps.AmplifyStartFrame = (int)start;
				_recProps.AmplifyEndFrame = (int)stop;

				// If we're not successful, calculate a new one and save it.
				if (_ampRefFrame == null)
				{
					if (noUserCheck || MessageBox.Show(this, Properties.Resources.AmplifyFullRecordingPrompt,
						    Properties.Resources.AmplificationRequest, MessageBoxButtons.YesNo,
					    MessageBoxIcon.Question) == DialogResult.Yes)
					{
						_recProps.AmplifyStartFrame = 0;
						_recProps.AmplifyEndFrame = (int)_recProps.TotalNumImages - 1;
						DialogResult result = DialogResult.None;
						
						// Process in a dialog during which the user can cancel...
						_prf.Calculate((uint)_recProps.AmplifyStartFrame, _recProps.TotalNumImages, false);
						// Full-span references are written with the final flag true. This is what
						// FullReferenceFrameExists checks when the slider's "full amplify needed"
						// mark is set.
						_processingDialog = new GenericProcessingDlg(
							Path.GetFileNameWithoutExtension(_currentRecPath), null, 1, true);
						_processingDialog.Invisibility = true;
						var progress = new Progress<int>(value => _processingDialog.UpdateProgress(value));
						Task.Run(() => _prf.ProcessImagesAsync(progress));

						result = _processingDialog.ShowDialog();

						if (result == DialogResult.OK)
						{
							// Get the reference frame.
							_ampRefFrame = _prf.GetReferenceFrame();
							
							// Save it.
							_imageFileAccess.WriteReferenceFrame(_ampRefFrame, (uint)_ampRefFrame.Length, 0,
							    _recProps.TotalNumImages - 1, true);

							// Remove the indicator from the slider about the need to do this...
							sliderRecordingLoc.FullAmplifyNeeded = false;
						}
						else if (result == DialogResult.Abort)
						{
							this.CloseRecordingFile();
							LoadFile(true);
						}
						else
						{
							MessageBox.Show(this, Properties.Resources.RecordingPrepCancel, Properties.Resources.AmplifyDisabled,
							    MessageBoxButtons.OK, MessageBoxIcon.Information);
							_ampRefFrame = null;
							_ampSlider.Value = 0;
						}
					}
					else
					{
						_ampRefFrame = null;
						_ampSlider.Value = 0;
					}
				}
			}
			else
			{
				if (noUserCheck || MessageBox.Show(this, Properties.Resources.AmplifyRecordingSpanPrompt, 
				    Properties.Resources.AmplificationRequest, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					_recProps.AmplifyStartFrame = startFrame;
					_recProps.AmplifyEndFrame = endFrame;
					_prf.Calculate((uint)_recProps.AmplifyStartFrame, (uint)(_recProps.AmplifyEndFrame
						- _recProps.AmplifyStartFrame + 1), false);
					_processingDialog = new GenericProcessingDlg(
						Path.GetFileNameWithoutExtension(_currentRecPath), null, 1, true);
					_processingDialog.Invisibility = true;
					var progress = new Progress<int>(value => _processingDialog.UpdateProgress(value));
					Task.Run(() => _prf.ProcessImagesAsync(progress));

					// In the partial-span case, only an OK result reads and saves the reference
					// frame.
					if (_processingDialog.ShowDialog() == DialogResult.OK)
					{
						// Get the reference frame.
						_ampRefFrame = _prf.GetReferenceFrame();
						
						// Save it.
						_imageFileAccess.WriteReferenceFrame(_ampRefFrame, (uint)_ampRefFrame.Length,
						    (uint)_recProps.AmplifyStartFrame, (uint)_recProps.AmplifyEndFrame, false);
					}
					else
					{
						MessageBox.Show(this, Properties.Resources.RecordingSpanPrepCancel, Properties.Resources.AmplifyDisabled,
						    MessageBoxButtons.OK, MessageBoxIcon.Information);
						_ampRefFrame = null;
						_ampSlider.Value = 0;
					}
				}
				else
				{
					_ampRefFrame = null;
					_ampSlider.Value = 0;
				}
			}

			// If this is LongTerm and the amplify range is the full recording, limit amplify range to the TotalNumImages
			if ((_recProps.AcquisitionDevice == enAcquisitionDevice.LongTerm) && (_recProps.AmplifyStartFrame == 0)
				&& (_recProps.AmplifyEndFrame > _endIndex))
			{
				_recProps.AmplifyEndFrame = (int)_endIndex;
			}

			sliderRecordingLoc.SetUpperSpan(_recProps.AmplifyStartFrame, _recProps.AmplifyEndFrame);
			
			_amplifyLimitsChanged = false;
			
			// Set the current image to correspond to the new ref image...
			AmplifyCurrentIndex();
			
			// Reset the playback queue parameters.
			_playbackQueue.SetParameters(_recProps, _requestedPlaybackSpeed, _actualPlaybackSpeed, _prf, _ampRefFrame,
				(uint) _recProps.AmplifyStartFrame, (uint) _recProps.AmplifyEndFrame, MainModalForm.GetAppSettingsModal(),
				_ampSlider.Value, _brightnessLevel, _endIndex, enStereoChannel.Left);
		}

		private void LoadFile(bool resetThresholds)
		{
			LoadFile(resetThresholds, false);
		}

		/// <summary>
		/// Loads the file at the path defined by _currentRecPath.
		/// </summary>
		private void LoadFile(bool resetThresholds, bool recalROIs)
		{
			if(!CurrentRecPathValid)
				return;

			// While this flag is set, AmplifyCurrentIndex, LocateReferenceFile and threshold
			// events do nothing. Control events fired during the reset cannot then read a
			// half-loaded recording.
			_inLoadFile = true;

			ResetCurrentStereoImage();

			labelCurrent.Visible = true;
			textBoxCurrent.Visible = false;
			
			//--+
			// Reset the UI state.
			//--+
			_prf.CancelTransientAmplification();
			_imageControl.ResetTransientAmplification();
			_imageControl.ClosePopupControls();

			_imageControl.AllowMotionMap(false, null);
			_imageControl.EnableMotionMap = false;
			_imageControl.SetMotionOverlay_Uncal(null);
			_imageControl.ResetMotionMapPrefs_Uncal();

			_imageControl.AllowPhaseMap(false, null);
			_imageControl.EnablePhaseMap = false;
			_imageControl.SetPhaseOverlay_Uncal(null);
			_imageControl.ResetPhaseMapPrefs_Uncal();

			_imageControl.ResetAlarmOverlayPrefs();

			// The thresholds of the outgoing recording are copied into the project before the file
			// is closed. They can then be reapplied to the next recording unless resetThresholds
			// is set.
			if (_recProps != null && _recProps.Threshold_SetBy != ThresholdSetMode.NoneSet)
			{
				_project.ModalTemplate.AcquisitionProperties.RecThresholdLow = _recProps.Threshold_Low;
				_project.ModalTemplate.AcquisitionProperties.RecThresholdHigh = _recProps.Threshold_High;
				_project.ModalTemplate.AcquisitionProperties.RecThresholdSetBy = (int)_recProps.Threshold_SetBy;
			}

			// Close the prior recording if any.  The stop button must be pressed before we get here, so no need
			// to kill the timer.
			_imageFileAccess.CloseImageFile();
			
			// Open the indicated recording and get its properties.
			int r = _imageFileAccess.OpenImageFile(_currentRecPath, out _recProps);
			
			// Reload the most recent mapping values.
			if (_recProps != null && !resetThresholds && _project.ModalTemplate.AcquisitionProperties.RecThresholdSetBy != 0)
			{
				_recProps.Threshold_Low = _project.ModalTemplate.AcquisitionProperties.RecThresholdLow;
				_recProps.Threshold_High = _project.ModalTemplate.AcquisitionProperties.RecThresholdHigh;
				_recProps.Threshold_SetBy = (ThresholdSetMode)_project.ModalTemplate.AcquisitionProperties.RecThresholdSetBy;
			}
						
			switch (r)
			{
				case (int)FileError.NoError:
					if (_recProps.TotalNumImages == 0)
						MessageBox.Show(ControlSharedResources.ID_NoImagesInRecording, ControlSharedResources.ID_FileOpen,
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				
				case (int)FileError.IncompatibleVersion:
				case (int)FileError.NoImagesInRecording:
					MessageBox.Show(ControlSharedResources.ID_OpenInvalidFileVersion, ControlSharedResources.ID_FileOpen, 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				
				case (int)FileError.NoSummaryFound:
					MessageBox.Show(ControlSharedResources.ID_OpenFilesMissing, ControlSharedResources.ID_FileOpen, 
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
			}
			
			// If the open failed or the recording holds no images, disable all controls.
			if (r != (int)FileError.NoError || _recProps.TotalNumImages == 0)
			{
				buttonPlay.SetImage(enButtonState.Disabled);
				if (buttonPause.Visible)
				{
					buttonPause.Visible = false;
					buttonPlay.Visible = true;
				}
				buttonExport.SetImage(enButtonState.Disabled);
				
				sliderRecordingLoc.Enabled = false;
				_imageControl.AllowDistanceEditing = false;
				_imageControl.AllowObjectEditing = false;
				_imageControl.AllowThresholdMappingEditing = false;
				_imageControl.EnableSaveImage = false;
				_imageControl.EnableMotionMap = false;
				_imageControl.EnablePhaseMap = false;

				_imageControl.EnableTransientAmplification(false, 0.0, 0);
				_imageControl.ClearImage();
				_isReloadFile = false;
				_inLoadFile = false;

				_imageFileAccess.CloseImageFile();

				return;
			}
			
			// Reset the amplification reference data.
			_ampRefFrame = null;
			_ampRefCancel = false;

            LoadAnalysisSettings();
			_imageControl.EnableTransientAmplification(false, _recProps.EffectiveFramerate, _recProps.TotalNumImages);
			
			_imageControl.AnnotationContainer.CurrentStereoInfoRequestHandler = OnCurrentStereoInfoRequest;

			panelAmplification.Enabled = true;
			_ampSlider.SliderEnabled(true, true);
			panelAmplification.Visible = true;

			// Setup the transient amplification processor with the
			// current recording.
			_prf.Setup(_recProps, enStereoChannel.Left, false, 10);

			// Start at the beginning of the recording...
			_imgIdx = 0;
			_brightnessLevel = 0;

			if (_recProps.IsStereo)
			{
				_imageControl.SubImageDisplay = _recProps.StereoOverlapRonL;
			}
			else
			{
				_imageControl.SubImageDisplay = Rectangle.Empty;
			}

			_imageControl.AllowStereo = _recProps.IsStereo;

			_imageControl.AllowTransientAmplification = _prf.TransientAmplificationSupported 
				&& !_recProps.IsHighResTmprl
				&& !_recProps.IsShaftInspection;
			_imageControl.AllowAnnotationEditing = false;
			_imageControl.ClearAnnotations();
			_imageControl.ClearRegion();
			_imageControl.ClearDistances(false);

			_imageControl.EnableSaveImage = false;

			_imageControl.EnableEditRecording = true;

			_imageControl.AllowMotionMap(false, null);
			_imageControl.AllowPhaseMap(false, null);

			if (_recProps.IsFabricated)
			{
				_imageControl.LimitMapFmax(true, (float)_recProps.Fmax);
			}
			else
			{
				_imageControl.LimitMapFmax(false, 0.0f);
			}
			_imageControl.EnableStabilize = _recProps.Stabilized == 0 && !_recProps.IsSingleFrame;
			_imageControl.EnableTrim = false;
			
			_imageControl.AllowMotionVectorOptions = !_recProps.IsSingleFrame;
			_imageControl.AllowROIMode = !_recProps.IsSingleFrame;

			// Setup ROIs to never edit/move them, since Analysis does make use of the ROI definitions
			_imageControl.LockROIs = true;

			_imageControl.EnableRotate = false;
			_imageControl.EnableCrop = false;

			LoadAnnotations();

			_imageControl.EnableTransientAmplification(true, _recProps.EffectiveFramerate, _recProps.TotalNumImages);
			_imageControl.ActivateTransientAmplification(true);

			if (resetThresholds)
				_imageControl.ClearMapping();

			_imageControl.SetThresholdLimits(_recProps.Threshold_Low, _recProps.Threshold_High,
			    _recProps.Threshold_SetBy);
			bool thOn = _recProps.Threshold_Low != ThresholdMapping.THRESHOLD_MIN
				|| _recProps.Threshold_High != ThresholdMapping.THRESHOLD_MAX;
			_imageControl.ThresholdMappingActive(thOn);
			_imageControl.ResetZoom();
			_imageControl.SetBrightnessValue(_brightnessLevel);
			_imageControl.SetDefaultDistance(_project.ModalTemplate.DefaultDistance, 
				 ModalHelpers.ToCommonDistanceUnit(_project.ModalTemplate.DistanceUnit));
			 
			// Configure both the playback rate slider and the playback start/stop control.
			_imageControl.ClearImage();

			// _endIndex is the last valid frame (count minus 1). Playback ends when _imgIdx
			// reaches it. This assumes TotalNumImages is at least 1, which the check above
			// ensures.
			_endIndex = _recProps.TotalNumImages - 1;
			
			if (!_isReloadFile)
			{
				if (_recProps.IsFabricated || _recProps.IsLongTerm)
				{
					_playbackSlider.SliderEnabled(true, 1, true);
				}
				else
				{
					_playbackSlider.SliderEnabled(true, 4, true);
				}

				if (_recProps.IsFabricated)
				{
					_playbackSlider.SetLimits_MaxLimited(_recProps.EffectiveFramerate, 0);
				}
				else
				{
					_playbackSlider.SetLimits(_recProps.EffectiveFramerate);
				}
				
				double defaultDesired;  // framerate
				// For fabricated recordings, the default speed is the effective rate divided by
				// 1.5 times the filter's high cutoff. Example: 300 fps with a 20 Hz cutoff gives
				// 10.
				if (_recProps.IsFabricated && _recProps.AppliedFilters.Count > 0)
				{
					// 1.5 times the filter frequency gives visually accurate playback of fabricated recordings.
					float fltFreq = _recProps.AppliedFilters[0].HighCutoff;
					float oversample = 1.5f;
					defaultDesired = _recProps.EffectiveFramerate / (fltFreq * oversample);
				}
				else
				{
					// Empirically chosen fraction of the recording frame rate, limited to 25.
					double FreqOfInterest = 0.083;
					// Example: 120 fps times 0.083 is about 10 fps. At 301 fps or more the result
					// is held to 25.
					defaultDesired = FreqOfInterest * _recProps.EffectiveFramerate;
					if (defaultDesired > 25)
						defaultDesired = 25;
				}

                _playbackSlider.Value = PlaybackSpeedHelper.GetIndexFromSpeed((int)Math.Round(defaultDesired), _recProps.EffectiveFramerate);
                CalculatePlaybackSpeed(out bool speedChanged);
			}
			sliderRecordingLoc.FullAmplifyNeeded = !_imageFileAccess.FullReferenceFrameExists();
			sliderRecordingLoc.EnableBarTooltip(_recProps.EffectiveFramerate, null, null);

			sliderRecordingLoc.SetEventIndicatorEnabled(false, null);

			// Reset the image controls
			_imageControl.ClearROIs();
			_imageControl.ClearImage();
			
			sliderRecordingLoc.ReamplifyAllowed = !_prf.TransientAmplificationActive;
			sliderRecordingLoc.Value = (int)_imgIdx;

			_inLoadFile = false;
			_isReloadFile = false;

			_imageControl.SetThresholdLimits(_recProps.Threshold_Low, _recProps.Threshold_High,
			    _recProps.Threshold_SetBy);

			// Display the reference image before amplification...
			AmplifyCurrentIndex();

			// Enable the play and loop buttons, and show the amplification
			// factor bar.
			buttonPlay.Enabled = true;
			buttonLoop.Enabled = true;
			panelAmplification.Visible = true;
			panelPlaybackSpeed.Visible = true;

			panelPlaybackControls.Visible = true;
			sliderRecordingLoc.Maximum = (int)_endIndex;
			sliderRecordingLoc.Value = (int)_imgIdx;
			
			// The guard flags stop the span-changed handlers from writing back to _recProps or
			// rebuilding the queue while the stored spans are being applied.
			_inSliderLowerSpanAdjust = true;
			sliderRecordingLoc.SetLowerSpan(_recProps.ExportStartFrame, _recProps.ExportEndFrame);
			_inSliderLowerSpanAdjust = false;
			
			_inSliderUpperSpanAdjust = true;
			sliderRecordingLoc.SetUpperSpan(_recProps.AmplifyStartFrame, _recProps.AmplifyEndFrame);
			_inSliderUpperSpanAdjust = false;
			
			labelDuration.Text = GetValueDisplayString((int)_endIndex, 8);
			labelCurrent.Text = GetValueDisplayString(sliderRecordingLoc.Value);
			
			// Reset the playback queue parameters.
			_playbackQueue.SetParameters(_recProps, _requestedPlaybackSpeed, _actualPlaybackSpeed, _prf, _ampRefFrame,
				(uint) _recProps.AmplifyStartFrame, (uint) _recProps.AmplifyEndFrame, MainModalForm.GetAppSettingsModal(),
				_ampSlider.Value, _brightnessLevel, _endIndex, enStereoChannel.Left);
			
			// Setup UI state.
			buttonPlay.SetImage(enButtonState.Enabled);
			buttonPlay.Visible = true;
			buttonPause.SetImage(enButtonState.Disabled);
			buttonPause.Visible = false;
			
			buttonExport.SetImage(enButtonState.Enabled);
			sliderRecordingLoc.Enabled = true;
			
			sliderRecordingLoc.EnableBarTooltip(_recProps.Framerate, null, null);
			
			_imageControl.AllowDistanceEditing = true;
			_imageControl.AllowObjectEditing = true;
			_imageControl.AllowThresholdMappingEditing = true;
			
			SetControlStateBaseOnMode();
			
			_imageControl.AllowDateTimeAnnotations = !_recProps.IsShaftInspection && !_recProps.IsFabricated;

			// Apply app settings
			AppSettingsShared appSettings = MainModalForm.GetAppSettingsShared();
			_imageControl.AnnotationContainer.SetUnitsPrefs(appSettings.UnitSystem,
				appSettings.UnitsWaveform, appSettings.UnitsAccelWaveform,
				appSettings.UnitsSpectrum, appSettings.UnitsAccelSpectrum,
				appSettings.UnitsTransient, appSettings.UnitsTransPath,
				appSettings.UnitModeDisplacement, appSettings.UnitModeVelocity,
				appSettings.UnitModeAcceleration, appSettings.FrequencyUnits);
			_imageControl.AnnotationContainer.AutoscalePlots = appSettings.Autoscale;
		}
		
		private void ResetCurrentStereoImage()
		{
			if(_currStImgL != null)
			{
				_currStImgL.Dispose();
				_currStImgL = null;
			}
			if(_currStImgR != null)
			{
				_currStImgR.Dispose();
				_currStImgR = null;
			}
			if(_currStImgThR != null)
			{
				_currStImgThR.Dispose();
				_currStImgThR = null;
			}
			_currStImgIdx = -1;
		}

		private bool OnCurrentStereoInfoRequest(double dist, enDistanceUnits distUnits, bool reset, out Image<Gray, Byte> imageL,
			out Image<Gray, Byte> imageR, out Image<Gray, Byte> imageThR, out float zoomFact, out float? stOffset)
		{
			if (_project.ModalTemplate.AcquisitionType != AcquisitionType.Stereo)
			{
				// This shouldn't happen, based on conditional enablement of the problem situation, but may as well be defensive
				throw new Exception("Analysis_Video.OnCurrentStereoInfoRequest called for non-stereo project!");
			}
			
			// Get the left image...
			imageL = null;
			imageR = null;
			imageThR = null;
			stOffset = null;

			zoomFact = _imageControl.ZoomFactor;

			zoomFact = _imageControl.ZoomFactor;
			if (_project.ModalTemplate.AcquisitionType != AcquisitionType.Stereo)
				{
					// This shouldn't happen, based on conditional enablement of the problem situation, but may as well be defensive
					return false;
				}
			
			if (_project.HasStoredData)
				{
					List<string> baseRecNames = _project.GetAssociatedRecordings();
					if (baseRecNames.Count <= 0)
						throw new Exception("Analysis_Video.OnCurrentStereoInfoRequest - Project has no associated recordings");
					ImageFileAccess accessL = new ImageFileAccess();
					if (accessL.OpenImageFile(baseRecNames[0], out RecordingProperties rProps) == (int)FileError.NoError)
					{
						if (rProps == null || rProps.TotalNumImages == 0 || !rProps.IsStereo)
							throw new Exception("Content_Acquire.OnCurrentStereoInfoRequest - Invalid recording");

						stOffset = rProps.StereoOffsetAtDistance(dist, distUnits);

						// The cached stereo images are reused only for the same frame, and only
						// when no reset was asked for. ResetCurrentStereoImage disposes them, so
						// callers must not keep them across frames.
						if (!reset && _currStImgL != null && _currStImgR != null && _currStImgThR != null
						    && _currStImgIdx == _imgIdx)
						{
							imageL = _currStImgL;
							imageR = _currStImgR;
							imageThR = _currStImgThR;

							accessL.CloseImageFile();
							return true;
						}

						ResetCurrentStereoImage();
						// The pair is read into the cache fields. The right channel is then read a
						// second time into the threshold image. Any read failure closes the file
						// and returns false.
						if (accessL.ReadImagePair(_imgIdx, rProps, true, out _, out DateTime date, out _currStImgL, out _currStImgR) != (int)FileError.NoError)
						{
							accessL.CloseImageFile();
							return false;
						}
						if (accessL.ReadImagePairChan(enStereoChannel.Right, _imgIdx, rProps, false, out date, out _currStImgThR) != (int)FileError.NoError)
						{
							accessL.CloseImageFile();
							return false;
						}
						_currStImgIdx = (int) _imgIdx;
						imageL = _currStImgL;
						imageR = _currStImgR;
						imageThR = _currStImgThR;
						accessL.CloseImageFile();
						return true;
					}
				}
			return false;
		}
		
		/// <summary>
		/// Adjusts the UI to match the current mode of operation.
		/// </summary>
		private void SetControlStateBaseOnMode()
		{
			// Set the export button visibility...
			buttonExport.Visible = true;
			sliderRecordingLoc.SetUpperSpanEnabled(true);
			sliderRecordingLoc.SetLowerSpanSliderText(ControlSharedResources.ID_Export, 
				ControlSharedResources.ID_ExportStartTip, 
				ControlSharedResources.ID_ExportEndTip, GetExportDeltaToolTip);
			sliderRecordingLoc.LowerSpanColor = Color.Green;
			
			_inSliderLowerSpanAdjust = true;
			sliderRecordingLoc.SetLowerSpan(_recProps.ExportStartFrame, _recProps.ExportEndFrame);
			_inSliderLowerSpanAdjust = false;

			sliderRecordingLoc.Refresh();
		}
		
		private string GetExportDeltaToolTip(int startFrame, int endFrame)
		{
			// The duration shown is at the requested playback speed, not the recording's frame
			// rate. It matches the maxDuration the export dialog is given.
			double seconds = (double)(endFrame - startFrame) / _requestedPlaybackSpeed;
			TimeSpan ts = new TimeSpan((long)(TimeSpan.TicksPerSecond * seconds));
			double secs = ts.TotalSeconds - ts.Minutes * 60;
			string strTime = string.Format("{0:D2}:{1:F2}", ts.Minutes, secs);
			return Environment.NewLine + "Duration: " + strTime;
		}
		
		public void CloseRecordingFile()
		{
			// Settings, annotations and thresholds are saved before the files close. With no
			// recording open there is nothing to save.
			if (!CurrentRecPathValid || _recProps == null)
				return;

			if (_imageControl != null && _imageControl.AnnotationContainer != null)
			{
				_imageControl.AnnotationContainer.ActivateAnnotation((Annotation)null);
			}
			SaveAnalysisSettings();
			SaveAnnotations();

			if (_recProps != null && _recProps.Threshold_SetBy != ThresholdSetMode.NoneSet)
			{
				_project.ModalTemplate.AcquisitionProperties.RecThresholdLow = _recProps.Threshold_Low;
				_project.ModalTemplate.AcquisitionProperties.RecThresholdHigh = _recProps.Threshold_High;
				_project.ModalTemplate.AcquisitionProperties.RecThresholdSetBy = (int)_recProps.Threshold_SetBy;

				_project.Save(null);
			}

			// Close the recording.
			_imageFileAccess.CloseImageFile();
			_imageFileAccess_base.CloseImageFile();
		}
		
		public void MeasLocChanged()
		{
			if(_project != null)
			{
				_mlep.SetMeasurementLocations(_project, true, true);
			}
		}

		public enResult OnROIDefined(List<Roi> listROIs)
		{
			// Don't edit while in playback mode.
			PausePlayback();

			return _mlep.OnROIDefined(listROIs);
		}

		private void LoadAnnotations()
		{
			if (_project != null && _imageControl != null && _imageControl.AnnotationContainer != null)
			{
				if (CurrentRecPathValid && _recProps != null)
				{
					string baseDir = Path.GetDirectoryName(_currentRecPath);
					string fnameBase = Path.GetFileNameWithoutExtension(_currentRecPath);
					// Annotations are stored next to the recording, in a sub-folder named after
					// it: <dir>/<name>/<name>.van.
					string fpName = Path.Combine(baseDir, fnameBase, fnameBase) + ".van";
					if (File.Exists(fpName))
					{
						string xmlContent = File.ReadAllText(fpName);
						_imageControl.AnnotationContainer.SetAnnotationsXml(xmlContent, false);
					}
					else
					{
						_imageControl.AnnotationContainer.ClearAnnotations();
					}
				}
				else
				{
					_imageControl.AnnotationContainer.ClearAnnotations();
				}
			}
		}

		public void SaveAnnotations()
		{
			if (_project != null && _imageControl != null && _imageControl.AnnotationContainer != null)
			{
				_imageControl.AnnotationContainer.ActivateAnnotation((Annotation)null);
				if (CurrentRecPathValid && _recProps != null)
				{
					string baseDir = Path.GetDirectoryName(_currentRecPath);
					string fnameBase = Path.GetFileNameWithoutExtension(_currentRecPath);
					string fpName = Path.Combine(baseDir, fnameBase, fnameBase) + ".van";
					// The write is skipped when the recording's sub-folder does not exist. The
					// folder is never created here.
					if (Directory.Exists(Path.GetDirectoryName(fpName)))
					{
						string xmlContent = _imageControl.AnnotationContainer.GetAnnotationsXml();
						File.WriteAllText(fpName, xmlContent);
					}
				}
			}
		}
		
		/// <summary>
		/// Loads analysis settings for the current rec props.
		/// </summary>
		public void LoadAnalysisSettings()
		{
			if (CurrentRecPathValid && _recProps != null)
			{
				string baseDir = Path.GetDirectoryName(_currentRecPath);
				string fnameBase = Path.GetFileNameWithoutExtension(_currentRecPath);
				string fpName = Path.Combine(baseDir, fnameBase, fnameBase) + ".vas";
				if (_recProps.AnalysisSettings == null)
				{
					_recProps.AnalysisSettings = new AnalysisSettings();
				}
				if (File.Exists(fpName))
				{
					string xmlContent = File.ReadAllText(fpName);
					_recProps.SetAnalysisSettingsXml(xmlContent);
				}
				else
				{
					// With no settings file, the amplify and export spans both default to the
					// whole recording, 0..count-1.
					_recProps.AmplifyStartFrame = 0;
					_recProps.AmplifyEndFrame = (int)_recProps.TotalNumImages - 1;
					_recProps.ExportStartFrame = 0;
					_recProps.ExportEndFrame = (int)_recProps.TotalNumImages - 1;
				}
			}
		}
		
		public void SaveAnalysisSettings()
		{
			if (CurrentRecPathValid && _recProps != null)
			{
				string baseDir = Path.GetDirectoryName(_currentRecPath);
				string fnameBase = Path.GetFileNameWithoutExtension(_currentRecPath);
				string fpName = Path.Combine(baseDir, fnameBase, fnameBase) + ".vas";
				if (Directory.Exists(Path.GetDirectoryName(fpName)))
				{
					string xmlContent = _recProps.GetAnalysisSettingsXml();
					File.WriteAllText(fpName, xmlContent);
				}
			}
		}

		private void labelCurrent_Click(Object sender, EventArgs e)
		{
			labelCurrent.Visible = false;
			textBoxCurrent.Visible = true;
			textBoxCurrent.Text = labelCurrent.Text;
			textBoxCurrent.Focus();
		}
		
		private void textBoxCurrent_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Allow only control keys, digits and the time separators.
			if ((char.IsControl(e.KeyChar) != true) &&
				(char.IsDigit(e.KeyChar) != true) &&
				(e.KeyChar != '.') &&
				(e.KeyChar != ':'))
			      e.Handled = true;
		}
		
		private void textBoxCurrent_KeyDown(object sender, KeyEventArgs e)
		{			
			// Check for a return key.
			if (e.KeyCode == Keys.Return)
			{
				ProcessChangedCurrentValue();
				return;
			}
			
			if (e.KeyCode == Keys.Escape)
			{
				labelCurrent.Visible = true;
				textBoxCurrent.Visible = false;
				_textBoxCurrentChanged = false;
				return;
			}
			
			_textBoxCurrentChanged = true;
		}
		
		private void textBoxCurrent_Leave(object sender, EventArgs e)
		{
			if (textBoxCurrent.Enabled == true)
			{
				if (_textBoxCurrentChanged)
					ProcessChangedCurrentValue();
			}
		}
		
		public bool IsNumeric(string str)
		{
			// An empty string counts as numeric. Callers check the length before parsing.
			return str.All(c => "0123456789".Contains(c));
		}
		
		private void ProcessChangedCurrentValue()
		{
			_textBoxCurrentChanged = false;
			// Accepts ss[.f], mm:ss[.f] or hh:mm:ss[.f]. Only the seconds part may carry a
			// fraction. More than two colons is rejected.
			long newIdx = _recProps.TotalNumImages;
			string hh = string.Empty, mm = string.Empty, ss = string.Empty, frac = string.Empty;
			int hVal = 0, mVal = 0, sVal = 0;
			double fracVal = 0.0;
			string[] numStrSplit = textBoxCurrent.Text.Split(':');
			int timeItems = numStrSplit.Length - 1;

			if (timeItems <= 2)
			{
				if (timeItems == 2)
				{
					hh = numStrSplit[0];
					mm = numStrSplit[1];
					ss = numStrSplit[2];
				}
				else if (timeItems == 1)
				{
					mm = numStrSplit[0];
					ss = numStrSplit[1];
				}
				else
				{
					ss = numStrSplit[0];
				}

				if (hh.Length > 0)
				{
					if (!IsNumeric(hh))
					{
						ShowTimeSpanError();
						return;
					}
					hVal = int.Parse(hh);
				}
				if (mm.Length > 0)
				{
					if (!IsNumeric(mm))
					{
						ShowTimeSpanError();
						return;
					}
					mVal = int.Parse(mm);
				}
				if (ss.Length > 0)
				{
					int period = ss.IndexOf('.');
					if (period >= 0)
					{
						frac = ss.Substring(period);		// frac includes the '.'
						string period2Frac = ss.Substring(period + 1);
						if (period2Frac.Length > 0 && !IsNumeric(period2Frac))
						{
							ShowTimeSpanError();
							return;
						}
						ss = ss.Substring(0, period);
						if (ss.Length > 0 && !IsNumeric(ss))
						{
							ShowTimeSpanError();
							return;
						}
					}
					sVal = ss.Length > 0 ? int.Parse(ss) : 0;
					if (frac.Length > 1)
					{
						fracVal = double.Parse(frac, CultureInfo.InvariantCulture);
					}
				}
				TimeSpan ts = new TimeSpan(hVal, mVal, sVal);
				if (fracVal > 0.0)
				{
					ts += new TimeSpan((long)(TimeSpan.TicksPerSecond * fracVal));
				}
				// The time is converted to a frame at the effective frame rate and clamped to
				// 0..count-1. Example: "1.5" at 100 fps gives frame 150.
				newIdx = (int)Math.Round(ts.TotalSeconds * _recProps.EffectiveFramerate);
				if (newIdx < 0)
					newIdx = 0;
				if (newIdx >= _recProps.TotalNumImages)
				{
					newIdx = _recProps.TotalNumImages - 1;
				}
				if (newIdx < _recProps.TotalNumImages)
				{
					labelCurrent.Text = GetValueDisplayString((int)newIdx);
					sliderRecordingLoc.Value = (int)newIdx;
				}
				labelCurrent.Visible = true;
				textBoxCurrent.Visible = false;
				return;
			}
			ShowTimeSpanError();
		}
		
		private void ShowTimeSpanError()
		{
			MessageBox.Show("Invalid time span string entered." + Environment.NewLine +
				"Please use the form ssss[.fff] or [[hh:]mm:]ss[.ffff] where items in [..] are optional", "Unrecognized Time Span String",
				MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		
		private void ImageControl_TransAmplActiveChanged(object sender, bool transAmplActive, int transAmplSpan)
		{
			PausePlayback();
			
			// Update transient amplification state and span...
			_prf.TransientAmplificationSpan = transAmplSpan;
			_prf.TransientAmplificationActive = transAmplActive;
			// Note: Upper span does amplification...
			sliderRecordingLoc.ReamplifyAllowed = !_prf.TransientAmplificationActive;
				
			if (_inLoadFile == false)
			{
				// Check for reference frame file when we start up...
				if (!_prf.TransientAmplificationActive)
					LocateReferenceFile();
				
				// If we deactivated, go ahead and amplify...
				if (!transAmplActive && _ampRefFrame == null)
				{
					// Re-activate transient amplification since we don't want to just throw
					// away an amplification setting the user may need.  A reference file should
					// be created.
					_imageControl.ActivateTransientAmplification(true);
				}
				else
				{
					// Setup the playback queue parameters.  We do this anyway in case the reference
					// frame has been updated...
					_playbackQueue.SetParameters(_recProps, _requestedPlaybackSpeed, _actualPlaybackSpeed, _prf, _ampRefFrame,
						(uint) _recProps.AmplifyStartFrame, (uint) _recProps.AmplifyEndFrame, MainModalForm.GetAppSettingsModal(),
						_ampSlider.Value,_brightnessLevel, _endIndex, enStereoChannel.Left);
				}
				
				// Re-amplify the current frame...
				AmplifyCurrentIndex();
			}
		}
		private void ImageControl_TranAmplSpanChanged(object sender, int transAmplSpan)
		{
			if(transAmplSpan == _prf.TransientAmplificationSpan)
			{
				// No Change.
				return;
			}
			
			// Update transient amplification span...
			_prf.TransientAmplificationSpan = transAmplSpan;
			
			// Update the display and playback queue...
			AmplifyCurrentIndex();
			_playbackQueue.SetParameters(_recProps, _requestedPlaybackSpeed, _actualPlaybackSpeed, _prf, _ampRefFrame,
				(uint) _recProps.AmplifyStartFrame, (uint) _recProps.AmplifyEndFrame, MainModalForm.GetAppSettingsModal(),
				_ampSlider.Value, _brightnessLevel, _endIndex, enStereoChannel.Left);
			if (IsPlaybackTimerActive) CancelPlayback(null);
		}
		
		private void LocateReferenceFile()
		{
			if (_inLoadFile)
				return;
			
			// A pending cancel is used up once: it skips a single lookup of the reference file.
			if (_ampRefCancel)
			{
				// Clr cancel flag, but don't read the reference file...
				_ampRefCancel = false;
				return;
			}
			
			// See if there's an existing reference image file.  If so, set the amplification
			// factors to match.  Otherwise, the user will have to calculate a reference file
			// later.
			if (!_amplifyLimitsChanged)
			{
				uint start, stop;
				_ampRefFrame = _imageFileAccess.GetReferenceFrame(_recProps, out start, out stop);
				// A saved reference frame is kept only if its stored span equals the current
				// amplify span. Otherwise a new one is computed.
				if (_ampRefFrame != null && _recProps.AmplifyStartFrame == start && _recProps.AmplifyEndFrame == stop)
					return;
			}
			
			_ampRefFrame = null;
			this.OnReamplify(_recProps.AmplifyStartFrame, _recProps.AmplifyEndFrame, false);
		}
		
		/// <summary>
		/// Handles a change of the threshold mapping by clearing and reloading the
		/// thresholding bar.  These properties will not be saved, but will be reloaded.
		/// </summary>
		private void ImageControl_ThresholdChanged(object sender)
		{
			int thresholdLow = 0, thresholdHigh = 0;
			ThresholdSetMode thresholdSetMode = ThresholdSetMode.NoneSet;
			_imageControl.GetThresholdMapping(out thresholdLow, out thresholdHigh, out thresholdSetMode);
			if (_inLoadFile == false)
			{
				_recProps.Threshold_Low = thresholdLow;
				_recProps.Threshold_High = thresholdHigh;
				_recProps.Threshold_SetBy = thresholdSetMode;

				AmplifyCurrentIndex();
				_playbackQueue.SetParameters(_recProps, _requestedPlaybackSpeed, _actualPlaybackSpeed, _prf, _ampRefFrame,
					(uint) _recProps.AmplifyStartFrame, (uint) _recProps.AmplifyEndFrame, MainModalForm.GetAppSettingsModal(),
					_ampSlider.Value,_brightnessLevel, _endIndex, enStereoChannel.Left);
				if (IsPlaybackTimerActive) CancelPlayback(null);
			}
		}

		private void buttonRecInfo_Click(object sender, EventArgs e)
		{
			if (!CurrentRecPathValid || _recProps == null)
			{
				return;
			}

			PausePlayback();

			DateTime tickTime = DateTime.Now;
			if (_recProps.TotalNumImages > 0)
			{
				_imageFileAccess.ReadImagePooled(0, _recProps, out tickTime, out ushort[] scratchBuff);
				BufferPool.Instance.ReleaseBuffer(scratchBuff);
			}

			var appSettings = MainModalForm.GetAppSettingsShared();
			if (_rid == null)
			{
				ImageProvider provider = MainModalForm.GetImageProvider();
				double freqPlotMax = 100.0;
				enFreqUnits freqYUnits = enFreqUnits.Hz;
				_rid = new RecordingInfoDlg(enApplication.Modal, _currentRecPath, _recProps, 
					_imageFileAccess, tickTime, provider, _logger, freqPlotMax, freqYUnits, appSettings.UnitSystem,
					null, null, false, false);
			}
			else
			{
				_rid.SetFileInfo(_currentRecPath, _recProps, _imageFileAccess, tickTime, appSettings.UnitSystem);
			}
			_rid.ShowDialog();
		}

		public void Cleanup()
		{
			// The handlers on the singleton managers must be removed, or those managers keep this
			// panel alive.
			ShutDownPlayback();
			//Eliminates a memory leak when navigating between analysis sessions
			MeasLocChangeManager.Instance.MeasLocChangedEvent -= new MeasLocChangeManager.MeasLocChangedDelegate(MeasLocChanged);
			// ..and remove the handler
			AppControl.Instance.ReleaseImageFilesEvent -= new AppControl.ReleaseImageFiles(ReleaseImageFiles);
		}

		/// <summary>
		/// Shows the measurement location settings.
		/// </summary>
		public void OnMeasLocSettingsRequest()
		{
			_mlep.OnMeasLocSettings(this, null);
		}
	}
}
