/*
 * Keeps one shared camera manager that chooses one of three camera feeds, connects it to a single
 * camera pane at a time and tracks stereo setup. Initialize supplies the logger, main form and
 * settings. ConfigureCameras then polls the three feeds, discovers one or two cameras, activates
 * the chosen feed and starts grabbing. AttachToFeed and DetachFromFeed route the feed's callbacks
 * to a pane, and ReleaseCameras stops acquisition. Assigning StereoActive runs
 * UpdateStereoCalibration, which loads calibration files for the two connected camera serial
 * numbers; CalculateStereoOffset and the overlap rectangles are derived from that calibration.
 * Listeners learn of initialization, attach, detach, configuration, release, recalibration and
 * unplug through FeedUpdate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;

using QUAVIREX.Modal.Structs;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.Calculations;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Shared.Controls.StereoCal;

using LorraRex;

namespace ModalAnalysis.CameraSupport {
	public class FeedManager {
		// Instance private variables
		protected QUAVIREX_log _logger;
		// Startup Data
		private AppSettingsModal _appSettingsModal;
		private AppSettingsShared _appSettingsShared;
		// Form and associates
		private MainModalForm _mainForm;
		private bool _initialized;

		// Cameras
		private ModalFeed _feed;
		/// <summary>
		/// The constructor fills these three fields from their types' own singletons. _feed is only
		/// ever null or one of these three, because ConfigureCameras is the only place that assigns
		/// it a feed.
		/// </summary>
		private PointGreyModalFeed _feedPG;
		private FastecModalFeed _feedF;
		private IrisMAModalFeed _feedMA;

		// Camera setup state
		private bool _stereoActive;
		private bool _stereoLicensed;
		private bool _stereoCalibrated;
		/// <summary>
		/// ReleaseCameras sets this flag so that the next StereoActive assignment recalculates
		/// calibration even when the value does not change; the setter clears it afterwards.
		/// </summary>
		private bool _resetStereoActive;
		private StereoCalibrationFile[] _stereoCalibrationFiles;
		private StereoCalibration _activeStereoCalibration;
		private StereoRectificationWrapper _steroRectification;
		private IModalCameraPane _activePane;
		private ImageControl _imageControl;

		// Callback Support
		static SelectCameraHandler _selectCameraDelegate;
		public event CameraEventHandler FeedUpdate;

		// Singleton setup....
		static FeedManager _instance;
		/// <summary>
		/// The instance is created on first access. Release nulls it, so the next access constructs
		/// a new FeedManager, which fetches the feed singletons again.
		/// </summary>
		public static FeedManager Instance {
			get {
				if (_instance == null) {
					_instance = new FeedManager();
				}
				return _instance;
			}
		}
		/// <summary>
		/// The handler is kept statically and passed on only to the static setter of _feedF's type;
		/// the other two feeds never receive it.
		/// </summary>
		public static void SetSelectCameraDelegates(SelectCameraHandler sch) {
			_selectCameraDelegate = sch;
			FastecModalFeed.SetSelectCameraDelegates(_selectCameraDelegate);
		}

		public static void ClearSelectCameraDelegates() {
			_selectCameraDelegate = null;
			FastecModalFeed.ClearSelectCameraDelegates();
		}

		/// <summary>
		/// Delegates are cleared before shutdown, and the instance is nulled last, so Instance
		/// cannot return a feed that has been shut down.
		/// </summary>
		public static void Release() {
			ClearSelectCameraDelegates();
			if (_instance != null) {
				_instance.ShutDown();
				_instance = null;
			}
		}

		// Instance data
		enAcquisitionState _acquisitionState = enAcquisitionState.Disconnected;

		/// <summary>
		/// This is the wall-clock limit of the polling loop in ConfigureCameras. It is checked once
		/// per pass, so one pass of three availability checks can run past it.
		/// </summary>
		private readonly double MAX_FIND_SEC = 10;


		/// <summary>
		/// UpdateStereoCalibration rebuilds both lists. Each holds the distinct values found in the
		/// current calibration files.
		/// </summary>
		List<float> _stereoFocalLengths = new List<float>();
		List<float> _stereoBaselines = new List<float>();
		private FeedManager() {
			_initialized = false;
			_feedPG = PointGreyModalFeed.Instance;
			_feedMA = IrisMAModalFeed.Instance;
			_feedF = FastecModalFeed.Instance;
		}

		// Public Properties
		public bool IsInitialized {
			get {
				return _initialized;
			}
		}

		public QUAVIREX_log Logger {
			get {
				return _logger;
			}
		}

		public Form MainForm {
			get {
				return _mainForm;
			}
		}

		/// <summary>
		/// Call this before ConfigureCameras and ReleaseCameras. The settings are passed on by
		/// InitializeCameras, and _mainForm is used for Invoke calls and dialogs.
		/// </summary>
		public void Initialize(QUAVIREX_log logger, MainModalForm mainForm, AppSettingsModal appSettingsModal, AppSettingsShared appSettingsShared) {
			_logger = logger;
			_mainForm = mainForm;
			_feedMA.MainForm = _mainForm;

			_appSettingsModal = appSettingsModal;
			_appSettingsShared = appSettingsShared;

			_initialized = true;
			if (FeedUpdate != null) {
				FeedUpdate(this);
			}

		}

		/// <summary>
		/// For each feed, delegates are cleared, the feed is shut down, its type's singleton is
		/// released and the field is nulled, in that order. Because the fields are nulled, a
		/// repeated call does nothing. _feed is dropped last because it points at one of the three.
		/// </summary>
		public void ShutDown() {
			if (_feedPG != null) {
				_feedPG.ClearDelegates();
				_feedPG.ShutDown();
				PointGreyModalFeed.Release();
				_feedPG = null;
			}
			if (_feedMA != null) {
				_feedMA.ClearDelegates();
				_feedMA.ShutDown();
				IrisMAModalFeed.Release();
				_feedMA = null;
			}
			if (_feedF != null) {
				_feedF.ClearDelegates();
				_feedF.ShutDown();
				FastecModalFeed.Release();
				_feedF = null;
			}
			_feed = null;
		}


		/// <summary>
		/// The type is Unset when there is no feed. For _feedF the type is chosen by camera
		/// model-name prefix, so a model matching neither prefix also gives Unset.
		/// </summary>
		public CameraType ActiveFeedCameraType {
			get {
				CameraType ct = CameraType.Unset;

				if (_feed != null) {
					if (_feed is PointGreyModalFeed)
						ct = CameraType.PointGrey;
					if (_feed is IrisMAModalFeed)
						ct = CameraType.IrisMA;

					if (_feed is FastecModalFeed) {
						string model = _feedF.CameraModel;
						if (model.StartsWith("IL5Q"))
							ct = CameraType.FastecIL;
						if (model.StartsWith("HS5"))
							ct = CameraType.FastecHS;
					}
				}
				return ct;
			}
		}

		public IModalCameraPane ActivePane {
			get {
				return _activePane;
			}
		}

		public ModalFeed AttachToFeed(IModalCameraPane pane, ImageControl imageControl, ModalProjectStruct project) {
			// Panes are compared by control Name. Attaching the same pane again does not detach
			// it, so the feed keeps running without interruption.
			if (_activePane != null && ((UserControl)_activePane).Name != ((UserControl)pane).Name) {
				DetachFromFeed();
			}

			_activePane = pane;
			_imageControl = imageControl;

			// The pane and image control are stored even without a feed, because stereo
			// calibration and message boxes use _activePane. In that case null is returned and no
			// delegates are wired.
			if (_feed == null) {
				return null;
			}

			// Frames, image properties and warnings go straight to the pane. An unplug goes
			// through OnCameraUnplugged so that _acquisitionState is set to Disconnected.
			_feed.SetDelegates(_activePane.SetImagePropertiesHandler,
							   _activePane.NewCameraImage,
							   this.OnCameraUnplugged,
							   _activePane.OnCameraFeedWarning
							  );

			project.CameraType = ActiveFeedCameraType;

			// The StereoActive setter can show a license message and recalculate stereo
			// calibration, so the pane must already be stored.
			StereoActive = project.IsStereo;
			_feed.GrabImages = true;
			// FeedPG and FeedF return null unless _feed is of that type, so only the matching
			// feed-specific switch runs.
			if (FeedPG != null) {
				FeedPG.PushFrames = true;
			}
			if (FeedF != null) {
				FeedF.Properties.LiveEnable();
			}

			if (FeedUpdate != null) {
				FeedUpdate(this);
			}
			return _feed;
		}

		/// <summary>
		/// Pushing and live mode are stopped before grabbing and before the delegates are cleared.
		/// When _feed is null nothing happens, and the stored pane stays attached.
		/// </summary>
		public void DetachFromFeed() {
			if (_feed != null) {
				if (FeedPG != null) {
					FeedPG.PushFrames = false;
				}
				if (FeedF != null) {
					FeedF.LiveDisable();
				}
				_feed.GrabImages = false;
				_feed.ClearDelegates();

				_imageControl = null;
				_activePane = null;

				if (FeedUpdate != null) {
					FeedUpdate(this);
				}
			}
		}

		public ModalFeed Feed {
			get {
				return _feed;
			}
		}

		/// <summary>
		/// This gives a typed view of _feed that is null when another feed or no feed is active. By
		/// contrast, _feedMA stays non-null whether or not it is the active feed.
		/// </summary>
		public IrisMAModalFeed FeedMA {
			get {
				IrisMAModalFeed ret = null;
				if (_feed is IrisMAModalFeed) {
					ret = _feed as IrisMAModalFeed;
				}
				return ret;
			}
		}

		public FastecModalFeed FeedF {
			get {
				FastecModalFeed ret = null;
				if (_feed is FastecModalFeed) {
					ret = _feed as FastecModalFeed;
				}
				return ret;
			}
		}

		public PointGreyModalFeed FeedPG {
			get {
				PointGreyModalFeed ret = null;
				if (_feed is PointGreyModalFeed) {
					ret = _feed as PointGreyModalFeed;
				}
				return ret;
			}
		}

		/// <summary>
		/// This checks the _feedMA singleton itself, whichever feed is active.
		/// </summary>
		public bool IsIrisMACameraActive {
			get {
				return _feedMA != null && _feedMA.HaveCamera;
			}
		}

		public bool IsFastecCameraActive {
			get {
				return _feedF != null && _feedF.HaveCamera;
			}
		}

		public bool IsFeedActive {
			get {
				return _feed != null && _feed.IsActive;
			}
		}

		public bool StereoActive {
			get {
				return _stereoActive;
			}
			// A request for true without a license becomes false. Recalculation runs only when the
			// value changes or a reset is pending. Example: licensed, set to true, but no file
			// matches the pane's focal length: UpdateStereoCalibration leaves _stereoCalibrated
			// false, so _stereoActive ends false and the pane is refreshed.
			set {
				if (value == true && !_stereoLicensed) {
					if (_activePane != null) {
						MessageBox.Show((UserControl)_activePane, "Your license does not support stereo cameras.", "Stereo Acquisition Not Supported");
					}
					value = false;
				}
				if (_resetStereoActive || _stereoActive != value) {
					_stereoActive = value;
					UpdateStereoCalibration();
					if (!_stereoCalibrated) {
						_stereoActive = false;
					}

					if (_activePane != null) {
						_activePane.UpdateStereoSettings();
					}
					_resetStereoActive = false;
				}
			}
		}

		public bool StereoLicensed {
			get {
				return _stereoLicensed;
			}
			set {
				_stereoLicensed = value;
			}
		}

		public bool StereoCalibrated {
			get {
				return _stereoCalibrated;
			}
		}

		public StereoCalibration ActiveStereoCalibration {
			get {
				return _activeStereoCalibration;
			}
		}

		public enAcquisitionState AcquisitionState {
			get {
				return _acquisitionState;
			}
			set {
				_acquisitionState = value;
			}
		}
		bool _cancelConfigCameras;
		/// <summary>
		/// ConfigureCameras polls this flag while searching and throws if it is already true on
		/// entry. After a cancel, the caller must set it back to false before configuring again.
		/// </summary>
		public bool CancelConfigCameras {
			get {
				return _cancelConfigCameras;
			}
			set {
				if (_cancelConfigCameras != value) {
					_cancelConfigCameras = value;
				}
			}
		}

		/// <summary>
		/// Blocks the calling thread for up to MAX_FIND_SEC seconds plus feed timeouts, and longer
		/// for stream negotiation. The prompt label is only touched through caller.Invoke. Requires
		/// _acquisitionState to be Ready or Disconnected.
		/// </summary>
		public bool ConfigureCameras(Control caller, Label labelPrompt, ModalProjectStruct project, bool prompt = false) {
			if (_acquisitionState != enAcquisitionState.Ready && _acquisitionState != enAcquisitionState.Disconnected) {
				throw new Exception("FeedManager.ConfigureCameras called with _acquisitionState not Ready or Disconnected");
			}
			if (_cancelConfigCameras != false) {
				throw new Exception("FeedManager.ConfigureCameras called with _cancelConfigCameras = true");
			}

			caller.Invoke((Action)delegate {
				if (prompt)
					labelPrompt.Text = "Configuring Cameras";
				if (labelPrompt != null)
					labelPrompt.Visible = prompt;
			});

			_feed = null;
			uint foundCount = 0;
			if (project != null)
				project.CameraType = CameraType.Unset;

			// Depending on the status of the various cameras ....
			DateTime start = DateTime.Now;
			// Each pass checks _feedPG, then _feedMA, then _feedF, and the first available feed
			// wins. The loop ends when a feed is found, when cancellation is requested, or when
			// the time limit is reached.
			while (_feed == null && !_cancelConfigCameras) {
				if ((DateTime.Now - start).TotalSeconds >= MAX_FIND_SEC) {
					break;
				}
				if (_feed == null && _feedPG.IsCameraAvailable(10)) {
					_feed = _feedPG;
				}
				if (_feed == null && _feedMA.IsCameraAvailable(10)) {
					_feed = _feedMA;
				}
				if (_feed == null && _feedF.IsCameraAvailable(10)) {
					_feed = _feedF;
				}
			}

			if (_feed != null) {
				foundCount = _feed.DiscoverCameras();
			}

			// Only one or two cameras are accepted. For example, three discovered cameras, or
			// none, make the method return false.
			if (_feed == null || _cancelConfigCameras || foundCount < 1 || foundCount > 2) {
				caller.Invoke((Action)delegate {
					if (prompt)
						labelPrompt.Visible = false;
				});

				return false;
			}

			// These two feed types are checked again and activated before InitializeCameras, and
			// then activated once more below; _feedPG is activated only after InitializeCameras.
			if (_feed is IrisMAModalFeed) {
				if (!_feedMA.IsCameraAvailable(10)) {
					return false;
				}
				if (!_feedMA.ActivateFeed()) {
					return false;
				}
			}

			if (_feed is FastecModalFeed) {
				if (!_feedF.IsCameraAvailable(10)) {
					return false;
				}
				if (!_feedF.ActivateFeed()) {
					return false;
				}
			}

			_feed.InitializeCameras(true, _appSettingsModal, _appSettingsShared);
			if (!_feed.ActivateFeed()) {
				if (prompt) {
					labelPrompt.Visible = false;
				}
				MessageBox.Show((UserControl)_activePane, "Camera configuration failure");
				if (FeedUpdate != null) {
					FeedUpdate(this);
				}
				return false;
			}


			// The camera type is recorded only after activation succeeds, and StereoActive is
			// assigned afterwards so calibration can read serial numbers from the activated feed.
			if (project != null) {
				project.CameraType = ActiveFeedCameraType;

				StereoActive = project.IsStereo;
			}
			_feed.GrabImages = true;
			if (FeedPG != null) {
				FeedPG.PushFrames = true;
			}
			if (FeedMA != null) {
				bool ready = _feedMA.LiveReady;
				_feedMA.LiveEnable();
			}
			if (FeedF != null) {
				if (!FeedF.LiveReady) {
					FeedF.InitializeStreams(true, true);
				}
				//Wait for stream negotiation or error
				for (int i = 0; !((MelvaLia.FastecShim)FeedF.Properties).NegotiationCompleted && i < 10000; i += 100) {
					System.Threading.Thread.Sleep(100);
				}
				if (!((MelvaLia.FastecShim)FeedF.Properties).NegotiationFailed) {
					FeedF.LiveEnable();
				}
			}
			caller.Invoke((Action)delegate {
				if (prompt)
					labelPrompt.Visible = false;
			});

			if (FeedUpdate != null) {
				FeedUpdate(this);
			}
			return true;
		}

		/// <summary>
		/// Does nothing when there is no feed. With reset false, _feed is kept, so IsFeedActive and
		/// AttachToFeed still see it. Setting _resetStereoActive makes the next StereoActive
		/// assignment redo calibration.
		/// </summary>
		public void ReleaseCameras(ImageControl imageControl, Label labelPrompt = null, bool prompt = false, bool reset = false) {
			if (_feed == null) {
				return;
			}
			if (_acquisitionState != enAcquisitionState.Ready && _acquisitionState != enAcquisitionState.Disconnected) {
				throw new Exception("Content_Configure.ReleaseCameras called with _acqState not Ready or Disconnected");
			}
			if (labelPrompt != null) {
				if (prompt)
					labelPrompt.Text = "Releasing Cameras";
				labelPrompt.Visible = prompt;
			}
			if (_activePane != null) {
				// The pane is repainted through the main form's thread both before and after the
				// feed is stopped; this needs Initialize to have set _mainForm.
				_mainForm.Invoke((Action)delegate {
					((UserControl)_activePane).Invalidate();
					((UserControl)_activePane).Update();
				});
			}
			if (FeedPG != null) {
				FeedPG.PushFrames = false;
			}
			if (FeedF != null) {
				FeedF.LiveDisable();
			}
			_feed.StopGrabLoop();
			_feed.Reset();
			_resetStereoActive = true;
			imageControl.ClearImage();

			if (prompt) {
				_mainForm.Invoke((Action)delegate {
					labelPrompt.Visible = false;
				});
			}

			if (_activePane != null) {
				_mainForm.Invoke((Action)delegate {
					((UserControl)_activePane).Invalidate();
					((UserControl)_activePane).Update();
				});
			}

			if (FeedUpdate != null) {
				FeedUpdate(this);
			}

			if (reset) {
				_feed = null;
			}
		}

		/// <summary>
		/// Any missing link in the chain of feed, shim and camera information gives false rather
		/// than an exception.
		/// </summary>
		public bool IsSlowMA {
			get {
				if (_feedMA == null) {
					return false;
				}
				if (_feedMA.Shim == null) {
					return false;
				}
				if (_feedMA.Shim.CameraInfo == null) {
					return false;
				}
				return _feedMA.Shim.CameraInfo.SpeedMode == enSpeedMode.Slow;
			}
		}

		/// <summary>
		/// Returns a copy, so callers cannot change the internal list.
		/// </summary>
		public float[] AllowedStereoFocalLengths {
			get {
				return _stereoFocalLengths.ToArray();
			}
		}

		public float[] AllowedStereoBaselines {
			get {
				return _stereoBaselines.ToArray();
			}
		}

		/// <summary>
		/// Clears the calibrated flag first, so any early exit leaves stereo uncalibrated. The real
		/// work happens only with a pane, a license, more than one found camera and stereo active,
		/// and it uses the serial numbers of cameras 0 and 1.
		/// </summary>
		public void UpdateStereoCalibration() {
			_stereoCalibrated = false;
			if (_activePane == null) {
				return;
			}
			if (_stereoLicensed && _feed != null && _feed.CamerasFound > 1) {
				if (_stereoActive) {
					string reason = string.Empty;

					if (StereoCalibration.Logger == null) {
						StereoCalibration.Logger = _logger;
					}
					string[] serialNumbers = new string[2];
					serialNumbers[0] = _feed.GetCameraSerialNumber(0);
					serialNumbers[1] = _feed.GetCameraSerialNumber(1);

					_stereoFocalLengths = new List<float>();
					_stereoBaselines = new List<float>();

					_stereoCalibrationFiles = StereoCalibration.GetCalibrationFiles(serialNumbers[0], serialNumbers[1]).ToArray();
					if (_stereoCalibrationFiles.Length > 0) {
						foreach (StereoCalibrationFile scf in _stereoCalibrationFiles) {
							if (!_stereoFocalLengths.Contains(scf.FocalLength)) {
								_stereoFocalLengths.Add(scf.FocalLength);
							}
							if (!_stereoBaselines.Contains(scf.Baseline)) {
								_stereoBaselines.Add(scf.Baseline);
							}
						}
						if (_activePane != null) {
							_activePane.UpdateLensSet(_stereoFocalLengths);
						}
						if (_activePane != null) {
							_activePane.UpdateCameraSetupOptions(true);
						}
						float focalLength;
						// The focal length the pane reports selects the first calibration file
						// whose focal length is exactly equal; a near match is not accepted.
						_activePane.GetFocalLength(out focalLength);
						bool foundCalibration = false;
						foreach (StereoCalibrationFile scf in _stereoCalibrationFiles) {
							if (scf.FocalLength == focalLength) {
								foundCalibration = true;
								// An already loaded calibration with the same file name is reused
								// instead of being rebuilt.
								if (_activeStereoCalibration == null || _activeStereoCalibration.CalibrationFileName != scf.FileName) {
									_activeStereoCalibration = new StereoCalibration(scf);
								}
								break;
							}
						}
						if (foundCalibration && _activeStereoCalibration != null && _activeStereoCalibration.FocalLength == focalLength) {
							_stereoCalibrated = true;
							_steroRectification = new StereoRectificationWrapper(_activeStereoCalibration.CalibrationFilePath);
							// Cameras are assigned left and right by the serial numbers in the
							// calibration, not by discovery order.
							_feed.SetCameraIndices(_activeStereoCalibration.LeftSerialNo, _activeStereoCalibration.RightSerialNo);
						} else {
							reason = "3D calibration files not available for connected cameras.";
						}
						// Answering No closes the main form and returns without raising
						// FeedUpdate. Cancelling the file dialog, or choosing Cancel at the
						// overwrite prompt, returns to the Yes/No question. Choosing No at the
						// overwrite prompt copies only the files not yet installed.
						if (reason.Length > 0) {
							string message;
							OpenFileDialog ofd;
							DialogResult dlg;
							string[] destinationFiles;
							bool overWrite;
							while (true) {
								message = reason;
								message += Environment.NewLine + Environment.NewLine;
								message += "Do you wish to locate and install the appropriate 3D calibration files?  If not, the application will close.";
								if (MessageBox.Show((UserControl)this.ActivePane, message, "3D Acquisition Initialization Failure", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
									_mainForm.Close();
									return;
								}
								ofd = new OpenFileDialog();
								ofd.Filter = "3D Calibration Files (*.xml)|*.xml";
								ofd.Title = "Please locate your 3D Calibration Files";
								ofd.Multiselect = true;
								dlg = ofd.ShowDialog(this._mainForm);
								if (dlg == DialogResult.OK && ofd.FileNames.Length > 0) {
									string destinationDirectory = StereoCalibration.StereoCalibrationDirectory;
									destinationFiles = new string[ofd.FileNames.Length];
									bool fileExists = false;
									for (int i = 0; i < ofd.FileNames.Length; ++i) {
										destinationFiles[i] = Path.Combine(destinationDirectory, Path.GetFileName(ofd.FileNames[i]));
										if (File.Exists(destinationFiles[i])) {
											fileExists = true;
										}
									}
									overWrite = true;
									if (!fileExists) {
										break;
									}
									message = "One or more of the selected 3D calibration files have already been installed.  Do you want to overwrite them?";
									dlg = MessageBox.Show(this._mainForm, message, "File Already Installed", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
									if (dlg != DialogResult.Cancel) {
										overWrite = dlg == DialogResult.Yes ? true : false;
										break;
									}
								}
							}
							// An existing destination is deleted before copying, because File.Copy
							// without an overwrite flag throws when the target exists.
							for (int i = 0; i < ofd.FileNames.Length; ++i) {
								if (!File.Exists(destinationFiles[i]) || overWrite) {
									if (File.Exists(destinationFiles[i])) {
										File.Delete(destinationFiles[i]);
									}
									File.Copy(ofd.FileNames[i], destinationFiles[i]);
								}
							}
							// The copied files are not loaded during this call, so
							// _stereoCalibrated stays false and the StereoActive setter turns
							// stereo off.
							dlg = MessageBox.Show(this._mainForm, "Please restart QUAVIREX Acquisition for the changes to take effect", "Files Installed", MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					} else {
						MessageBox.Show(this._mainForm, "Stereo calibration information not available for connected cameras.", "Stereo Acquisition Not Supported");
					}
				}

			}
			// _activePane is non-null here, because the method returned earlier when it was null.
			if (!_stereoCalibrated) {
				_activePane.UpdateCameraSetupOptions(false);
			}
			if (FeedUpdate != null) {
				FeedUpdate(this);
			}
		}

		int _minStImgWidth;
		int _minStImgHeight;
		public int MinimumStereoImageWidth {
			get {
				return _minStImgWidth;
			}
		}

		public int MinimumStereoImageHeight {
			get {
				return _minStImgHeight;
			}
		}

		/// <summary>
		/// Both outputs stay -1 when false is returned before the computation. Example: an offset
		/// of -200 gives _minStImgWidth = |round(-220)| = 220 and widthLimit = 220.
		/// </summary>
		public bool CalculateStereoOffset(out float offset, out float widthLimit) {
			offset = -1;
			widthLimit = -1;
			if (StereoCalibrated == false) {
				return false;
			}
			if (_activePane == null) {
				return false;
			}
			double distance;
			enDistanceUnits units;
			_activePane.GetCurrentDistance(out distance, out units);
			double pixelPitch = 5.86;
			double fl = _activeStereoCalibration.FocalLength;
			double bl = _activeStereoCalibration.CalibratedBaseline;
			offset = StereoHelper.StereoOffset(distance, units, pixelPitch, fl, bl);
			try {
				_minStImgWidth = Math.Abs((int)Math.Round(offset*1.1f));
				_minStImgHeight = _feed.MinimumHeightOverride;
				widthLimit = (float)Math.Abs(1.1f * offset);
			} catch (Exception) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Example: camera 0 width 1920 and offset 200 (limit 220) give (200, 0, 1720, height). The
		/// result is empty when the width is not greater than the limit, for instance a width of
		/// 200.
		/// </summary>
		public Rectangle StereoOverlapRonL {
			get {
				if (_feed.CamerasFound < 2 || !StereoCalibrated) {
					return Rectangle.Empty;
				}
				float offset;
				float widthLimit;
				if (!CalculateStereoOffset(out offset, out widthLimit)) {
					return Rectangle.Empty;
				}
				int offsetInt = Math.Abs((int)Math.Round(offset));
				int limitInt = Math.Abs((int)Math.Round(widthLimit));
				CameraProperties currentCP = _feed.GetCurrentCameraProperties(0);
				if (currentCP == null || currentCP.Width <= limitInt) {
					return Rectangle.Empty;
				}
				return new Rectangle(offsetInt, 0, currentCP.Width - offsetInt, (int)currentCP.Height);
			}
		}

		/// <summary>
		/// With the same example, width 1920 and offset 200, the result is (0, 0, 1720, height);
		/// this is the left-aligned counterpart of StereoOverlapRonL.
		/// </summary>
		public Rectangle StereoOverlapLonR {
			get {
				if (_feed.CamerasFound < 2 || !StereoCalibrated) {
					return Rectangle.Empty;
				}
				float offset;
				float widthLimit;
				if (!CalculateStereoOffset(out offset, out widthLimit)) {
					return Rectangle.Empty;
				}
				int offsetInt = Math.Abs((int)Math.Round(offset));
				int limitInt = Math.Abs((int)Math.Round(widthLimit));
				CameraProperties currentCP = _feed.GetCurrentCameraProperties(0);
				if (currentCP == null || currentCP.Width <= limitInt) {
					return Rectangle.Empty;
				}
				return new Rectangle(0, 0, currentCP.Width - offsetInt, (int)currentCP.Height);
			}
		}
		
		/// <summary>
		/// The pane receives the acquisition state from before the unplug, and only then is the
		/// state set to Disconnected.
		/// </summary>
		public void OnCameraUnplugged() {
			_activePane.LostCamera(_acquisitionState);
			_acquisitionState = enAcquisitionState.Disconnected;

			if(FeedUpdate!=null)
				FeedUpdate(this);
		}
	}
}
