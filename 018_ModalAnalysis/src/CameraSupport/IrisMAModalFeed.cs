/*
 * Adapts one high-speed camera, reached through the MelvaLia.IrisHSShim singleton, to the
 * ModalFeed contract. Shim events are forwarded to this feed's own events. The feed finds and
 * activates a camera whose model passes ValidateFastecModel, and maps shutter, analog gain, bit
 * depth and ROI requests onto shim calls, writing only when a value differs. Calls must follow an
 * order: DiscoverCameras sets _camerasFound, which InitializeCameras, ActivateFeed and the
 * property methods check, and InitializeFeed then runs InitializeCameras, ActivateFeed and
 * ImagePropertiesUpdate. _cameraHandle is the shared record of the attached camera. GetCamera and
 * GetSpecificCamera set it, and a disconnect or Reset clears it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using IxveTo.Sdk;
using Emgu.CV;

using QUAVIREX.Common;
using QUAVIREX.Common.UI;

using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;

using LorraRex;

namespace ModalAnalysis.CameraSupport
{
	/// <summary>
	/// Singleton feed. The private constructor means Instance is the only way to obtain it, and
	/// Release is the only way to discard it.
	/// </summary>
	public sealed class IrisMAModalFeed : ModalFeed, QUAVIREX.Common.UI.ICameraActions
	{
		/// <summary>
		/// Paired with height9 by index. Each pair is 16:9 and the pairs run from largest to
		/// smallest, so GetDefaultROI can take the first pair that fits the sensor.
		/// </summary>
		readonly private ushort []		width16  = new ushort[] { 1920, 1600, 1280, 1024,  800, 640, 448, 320, 128 };
		readonly private ushort []		height9  = new ushort[] { 1080,  900,  720,  576,  450, 360, 252, 180,  72 };

		private MelvaLia.IrisHSShim _shim;
		private IrisMA _cameraHandle;
		private IrisMACameraProperties _cameraProps;
		/// <summary>
		/// The capture counters are cleared by InitForCapture before each capture.
		/// </summary>
		private uint _totalImages;
		private uint _prgPreTriggerImages;
		private uint _prgUserPreTriggerImages;
		private uint _prgPostTriggerImages;
		private uint _prgUserPostTriggerImages;
		private AppSettingsShared _appSettingsShared;
		private AppSettingsModal _appSettingsModal;

		/// <summary>
		/// Stored and cleared only through the two static methods below; Release clears it before
		/// shutting the instance down.
		/// </summary>
		private static SelectCameraHandler _selectCameraDelegate;

		public event LiveFrameHandler LiveFrame;
		public event LiveStreamingStateHandler LiveStreamingStateChanged;
		public event PlaybackFrameHandler PlaybackFrame;
		public event CameraPropertiesChangedHandler CameraPropertiesChanged;
		public event CameraEventHandler CameraParameterError;
		public event CameraEventHandler CameraReconfiguring;
		public event CameraEventHandler ReconfigureFinished;
		public event FeedStateChangedHandler StateChanged;
		public event RecordingProgressUpdateHandler RecordingProgressUpdate;
		public event DownloadProgressUpdateHandler DownloadProgressUpdate;

		private static IrisMAModalFeed _instance;

		/// <summary>
		/// Created lazily on first read. If the constructor throws, _instance stays null and the
		/// next read tries again. After Release, the next read builds a new instance that
		/// subscribes to the shim again.
		/// </summary>
		public static IrisMAModalFeed Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new IrisMAModalFeed();
				}

				return _instance;
			}
		}

		public static void SetSelectCameraDelegates(
			SelectCameraHandler sch)
		{
			_selectCameraDelegate = sch;
		}

		public static void ClearSelectCameraDelegates()
		{
			_selectCameraDelegate = null;
		}

		private MainModalForm _mainForm;
		/// <summary>
		/// Each assignment of a non-null form subscribes that form's firmware handlers without
		/// removing handlers added by an earlier form. ShutDown detaches only the form held at that
		/// moment. GetCamera also needs this form to show its selector when several cameras are
		/// found.
		/// </summary>
		public MainModalForm MainForm
		{
			get { return _mainForm; }
			set
			{
				_mainForm = value;
				if (_mainForm != null)
				{
					_shim.FirmwareUpdateStart += _mainForm.MA_FirmwareUpdateStart;
					_shim.FirmwareUpdateEnd += _mainForm.MA_FirmwareUpdateEnd;
					_shim.FirmwareDownloadProgress += _mainForm.MA_FirmwareDownloadProgress;
					_shim.FirmwareUploadProgress += _mainForm.MA_FirmwareUploadProgress;
				}
			}
		}

		private static System.Windows.Forms.Form _activeUpdatingPopup;
		public static System.Windows.Forms.Form ActiveUpdatingPopup
		{
			get { return _activeUpdatingPopup; }
			set { _activeUpdatingPopup = value; }
		}

		/// <summary>
		/// Clears the static delegate even when no instance exists. It then shuts down and drops
		/// the instance, so the next Instance read starts from scratch.
		/// </summary>
		public static void Release()
		{
			ClearSelectCameraDelegates();

			if (_instance != null)
			{
				_instance.LogString("IrisMAModalFeed.Release - shutting down");
				_instance.ShutDown();
				_instance = null;
			}
		}

		/// <summary>
		/// Stays -1 until UpdateFramerateAndDuration stores 1/rate. _acqFrameTimeout likewise stays
		/// -1 until AcquisitionFrameTimeout is assigned.
		/// </summary>
		double _frameTimeSec = -1;
		int _acqFrameTimeout = -1;

		/// <summary>
		/// Sets ModalTrigger on the shim before subscribing, so IsModalTrigger reads true from the
		/// start. Exceptions are logged and rethrown, so Instance never stores a half-built feed.
		/// </summary>
		private IrisMAModalFeed()
		{
			try
			{
				LogString("IrisMAModalFeed.Constructor");

				_shim = MelvaLia.IrisHSShim.Instance;
				_shim.ModalTrigger = true;

				_cameraHandle = null;

				_shim.LiveFrame += new LiveFrameHandler(_shim_LiveFrame);
				_shim.LiveStreamingStateChanged +=
						new LiveStreamingStateHandler(_shim_LiveStreamingStateChanged);
				_shim.PlaybackFrame += new PlaybackFrameHandler(_shim_PlaybackFrame);
				_shim.PropertiesChanged +=
						new PropertiesChangedHandler(_shim_PropertiesChanged);
				_shim.StateChanged += new StateChangedHandler(_shim_StateChanged);
				_shim.RecordingProgressUpdate +=
						new RecordingProgressUpdateHandler(_shim_RecordingProgressUpdate);
				_shim.CameraStoreProgressUpdate +=
						new CameraIntProgressUpdateHandler(_shim_CameraStoreProgressUpdate);
				_shim.CameraDisconnected += new CameraEventHandler(_shim_CameraDisconnected);
				_shim.CameraParameterError += new CameraEventHandler(_shim_CameraParameterError);
			}
			catch (System.Exception ex)
			{
				LogString("Exception in IrisMAModalFeed.Constructor" +
						System.Environment.NewLine + ex.ToString());
				throw ex;
			}
		}

		/// <summary>
		/// The shim is released inside its own try, so a failure there is logged and handler
		/// detachment still runs. Detaching with freshly created delegates works because delegate
		/// removal matches on target and method, not on the delegate object.
		/// </summary>
		public override void ShutDown()
		{
			{
				LogString("IrisMAModalFeed.Shutdown");
				LogFlush();

				try
				{
					LogString("IrisMAModalFeed.Shutdown - calling IrisHSShim.Release");
					LogFlush();
					MelvaLia.IrisHSShim.Release();
					LogString("IrisMAModalFeed.Shutdown - back from IrisHSShim.Release");
					LogFlush();
				}
				catch (System.Exception ex)
				{
					LogString("IrisMAModalFeed.Shutdown - Exception: " +
							System.Environment.NewLine + ex.ToString());
					LogFlush();
				}

				LogString("IrisMAModalFeed.Shutdown - detaching _shim events");
				LogFlush();

				_shim.LiveFrame -= new LiveFrameHandler(_shim_LiveFrame);
				_shim.LiveStreamingStateChanged -=
						new LiveStreamingStateHandler(_shim_LiveStreamingStateChanged);
				_shim.PlaybackFrame -= new PlaybackFrameHandler(_shim_PlaybackFrame);
				_shim.PropertiesChanged -= new PropertiesChangedHandler(_shim_PropertiesChanged);
				_shim.StateChanged -= new StateChangedHandler(_shim_StateChanged);
				_shim.RecordingProgressUpdate -=
						new RecordingProgressUpdateHandler(_shim_RecordingProgressUpdate);
				_shim.CameraStoreProgressUpdate -=
						new CameraIntProgressUpdateHandler(_shim_CameraStoreProgressUpdate);
				_shim.CameraDisconnected -= new CameraEventHandler(_shim_CameraDisconnected);
				_shim.CameraParameterError -= new CameraEventHandler(_shim_CameraParameterError);
				if (_mainForm != null)
				{
					_shim.FirmwareUpdateStart -= _mainForm.MA_FirmwareUpdateStart;
					_shim.FirmwareUpdateEnd -= _mainForm.MA_FirmwareUpdateEnd;
					_shim.FirmwareDownloadProgress -= _mainForm.MA_FirmwareDownloadProgress;
					_shim.FirmwareUploadProgress -= _mainForm.MA_FirmwareUploadProgress;
				}

				LogString("IrisMAModalFeed.Shutdown - end");
				LogFlush();
			}
		}

		public override QUAVIREX_log Logger { get { return _logger; } }

		public bool IsModalTrigger
		{
			get { return _shim.ModalTrigger; }
		}

		private void LogString(string message)
		{
		}

		private void LogAndThrow(Exception ex)
		{
			LogString(ex.Message);
			throw ex;
		}

		private void LogFlush()
		{
		}

		public bool ActualValuesValid
		{
			get { return false; }
		}

		private void _shim_DownloadComplete(object sender, DownloadCompleteState state, String info, String infoHdr)
		{
			LogString("IrisMAModalFeed._shim_DownloadComplete - raising DownloadComplete event");
			if (DownloadComplete != null)
			{
				DownloadComplete(sender, state, info, infoHdr);
			}
		}

		private void _shim_DownloadCancelled(object sender, DownloadCompleteState state)
		{
			LogString("IrisMAModalFeed._shim_DownloadCancelled - raising DownloadCancelled event");
			if (DownloadCancelled != null)
			{
				DownloadCancelled(sender, state);
			}
		}

		/// <summary>
		/// Like the other forwarders below, this one passes the shim's sender through unchanged and
		/// raises nothing when no subscriber is attached.
		/// </summary>
		private void _shim_CameraParameterError(object sender)
		{
			LogString("IrisMAModalFeed._shim_CameraParameterError event");
			LogFlush();
			if (CameraParameterError != null)
			{
				CameraParameterError(sender);
			}
		}

		private void _shim_ReconfigureFinished(object sender)
		{
			if (ReconfigureFinished != null)
				ReconfigureFinished(sender);
		}

		private void _shim_PlaybackFrame(object sender, uint frame_no, Image img, bool eos)
		{
			if (PlaybackFrame != null)
			{
				PlaybackFrame(sender, frame_no, img, eos);
			}
		}

		private void _shim_RecordingProgressUpdate(object sender, uint num_frames, uint trigger, uint current)
		{
		}

		public bool CameraStoreComplete
		{
			get { return _cameraStoreComplete; }
			set { _cameraStoreComplete = value; }
		}

		private bool _cameraStoreComplete;

		/// <summary>
		/// Marks the store complete once current reaches total. For example, 0 of 0 completes at
		/// once and 99 of 100 does not. Only InitForCapture or the setter clears the flag again.
		/// </summary>
		private void _shim_CameraStoreProgressUpdate(object sender, int current, int total)
		{
			if (current >= total)
			{
				LogString("IrisMAModalFeed._shim_CameraStoreProgressUpdate - _cameraStoreComplete -> true");
				_cameraStoreComplete = true;
			}
		}

		private void _shim_DownloadProgressUpdate(object sender, uint max, uint start, uint end, uint current, uint rcvd, uint dropped)
		{
		}

		public CameraFeedState CurrentCameraState
		{
			get { return CameraFeedState.Unknown; }
		}

		/// <summary>
		/// The cast throws if the shim sends anything other than an IrisHSCameraState. Ready is
		/// reported as Live. Any state without a case is reported as Unknown, but the event is
		/// still raised. Unlike the other forwarders, the sender passed on is this feed, not the
		/// shim.
		/// </summary>
		private void _shim_StateChanged(object sender, object state)
		{
			CameraFeedState newState = CameraFeedState.Unknown;
			MelvaLia.IrisHSCameraState stt = (MelvaLia.IrisHSCameraState) state;

			LogString(string.Format("IrisMAModalFeed._shim_StateChanged - newState = {0}", stt));
			LogFlush();

			switch (stt)
			{
				case MelvaLia.IrisHSCameraState.Idle:
					newState = CameraFeedState.Idle;
					break;
				case MelvaLia.IrisHSCameraState.Ready:
					newState = CameraFeedState.Live;
					break;
				case MelvaLia.IrisHSCameraState.Recording:
					newState = CameraFeedState.Recording;
					break;
			}

			if (StateChanged != null)
				StateChanged(this, newState);
		}

		private void _shim_CameraReconfiguring(object sender)
		{
			if (CameraReconfiguring != null)
				CameraReconfiguring(sender);
		}

		public uint RecordingImages
		{
			get { return _shim.TotalFrames; }
		}

		public uint WillCaptureImages
		{
			get { return _shim.CaptureFrames; }
		}

		public uint CaptureTriggerFrame
		{
			get { return _shim.TriggerFrame; }
		}

		public System.Drawing.Rectangle ImageToSensorRectangle(System.Drawing.Rectangle imageRect)
		{
			return _shim.ImageToSensorRectangle(imageRect);
		}

		private void _shim_PropertiesChanged(object sender, ushort flags, bool changesComplete)
		{
			if (CameraPropertiesChanged != null)
				CameraPropertiesChanged(sender, changesComplete);
		}

		private void _shim_LiveFrame(object sender, Image image)
		{
			if (LiveFrame != null)
				LiveFrame(sender, image);
		}

		private void _shim_LiveStreamingStateChanged(object sender, bool enabled)
		{
			if (LiveStreamingStateChanged != null)
				LiveStreamingStateChanged(sender, enabled);
		}

		/// <summary>
		/// Enumerates at least once even with a zero timeout. The timeout is checked only after
		/// each 100 ms sleep, so the call can run past msTimeout by one sleep plus one enumeration.
		/// A camera counts only if its model passes ValidateFastecModel.
		/// </summary>
		public override bool IsCameraAvailable(uint msTimeout)
		{
			System.Diagnostics.Stopwatch stp = System.Diagnostics.Stopwatch.StartNew();

			List<IrisMA> hndls;
			List<string> names;
			List<string> models;
			List<string> serials;

			// Loop until msTimeout expires or we locate a valid camera
			do
			{
				_shim.GetAvailableCameras(out hndls, out names, out models, out serials);

				if (hndls.Count > 0)
				{
					foreach (string model in models)
					{
						if (ValidateFastecModel(model))
						{
							return true;
						}
					}
				}


				System.Threading.Thread.Sleep(100); // Wait 100ms before trying again

				// Check for timeout
				if (stp.Elapsed.TotalMilliseconds >= msTimeout)
					return false;
			}
			while ( true );
		}

		/// <summary>
		/// Filters the four parallel lists in place, so they must have equal length. After a
		/// removal, i is decremented so the entry that shifted into slot i is examined next. For
		/// example, with models [bad, good], removing index 0 sets i to -1, and the loop's ++i
		/// checks "good" at 0.
		/// </summary>
		public bool GetAllValidCameras(
			out List<IrisMA> handles,
			out List<string> names,
			out List<string> models,
			out List<string> serials)
		{
			_shim.GetAvailableCameras(
					out handles,
					out names,
					out models,
					out serials);

			for (int i = 0; i < handles.Count; ++i)
			{
				if (!ValidateFastecModel(models[i]))
				{
					handles.RemoveAt(i);
					names.RemoveAt(i);
					models.RemoveAt(i);
					serials.RemoveAt(i);
					--i;
				}
			}

			return (handles.Count > 0);
		}


		public override bool FoundColorCamera
		{
			get { return false; }
		}

		/// <summary>
		/// Accepts models that start with "IL5Q" and contain no 'C', or that start with "HS5",
		/// contain a 'Q' and contain no 'C'. For example, "HS5Q" passes while "HS5QC" and "HS5"
		/// fail. The checks are case-sensitive, and a null model throws.
		/// </summary>
		private bool ValidateFastecModel(string model)
		{
			if (model.StartsWith("IL5Q") && !model.Contains("C"))
			{
				return true;
			}
			else if (model.StartsWith("HS5") && model.Contains("Q") && !model.Contains("C"))
			{
				return true;
			}
			
			return false;
		}

		private FastecCameraSelector _camSele;
		/// <summary>
		/// Re-enumerates valid cameras and refills the open selector. Only names, models and
		/// serials are passed, so the list shown follows the new enumeration order.
		/// </summary>
		private void CamSele_RefreshCameraList(object sender)
		{
			if (_camSele != null)
			{
				List<IrisMA> hndls;
				List<string> names, models, serials;

				GetAllValidCameras(out hndls, out names, out models, out serials);

				_camSele.SetUp(names, models, serials);
			}
		}

		/// <summary>
		/// Polls until a valid camera appears. If the attached handle is still listed, it returns
		/// true without activating again. With several cameras, the selector runs modally on the UI
		/// thread through _mainForm.Invoke, which blocks this thread until the dialog closes. After
		/// each timeout the user can Retry, which restarts the stopwatch, or Cancel, which throws
		/// NoCameraException.
		/// </summary>
		private bool GetCamera(uint msTimeout, bool initLive = true, bool initPlayback = true)
		{
			System.Diagnostics.Stopwatch stp = System.Diagnostics.Stopwatch.StartNew();

			List<IrisMA> hndls;
			List<string> names;
			List<string> models;
			List<string> serials;

			DialogResult rslt = DialogResult.Cancel;
			// Loop until msTimeout expires or we locate a valid camera
			do
			{
				GetAllValidCameras(
						out hndls,
						out names,
						out models,
						out serials);

				if (hndls.Count > 0)
				{
					if (_cameraHandle != null)
					{
						for (int i = 0; i < hndls.Count; ++i)
						{
							if (hndls[i] == _cameraHandle)
							{
								return true;
							}
						}
					}

					if (hndls.Count > 1)
					{
						_camSele = new FastecCameraSelector();
						_camSele.RefreshCameraList += CamSele_RefreshCameraList;
						_camSele.SetUp(names, models, serials);

						// Requires MainForm to have been assigned; a null form throws here.
						_mainForm.Invoke((Action)(() =>
						{
							rslt = _camSele.ShowDialog(_mainForm);
						}));
						// If the user cancels or selects nothing, _cameraHandle keeps its previous
						// value, which may be null. A null value makes the method return false
						// without calling ActivateCamera.
						if (rslt == DialogResult.OK)
						{
							if (_camSele.SelectedIndex >= 0)
							{
								_cameraHandle = hndls[_camSele.SelectedIndex];
							}
						}
					}
					else
					{
						_cameraHandle = hndls[0];
					}

					if (_cameraHandle == null)
					{
						return false;
					}

					// The camera is activated only after _cameraHandle is non-null, whether it
					// came from the single entry or from the user's choice.
					_shim.ActivateCamera(_cameraHandle, true);
					return true;
				}

				System.Threading.Thread.Sleep(100);
				if (!(stp.Elapsed.TotalMilliseconds < msTimeout))
				{
					if (System.Windows.Forms.MessageBox.Show(
							"No cameras detected.  Please connect camera and press retry.  Cancel will close the application.",
							"No Camera",
							System.Windows.Forms.MessageBoxButtons.RetryCancel,
							System.Windows.Forms.MessageBoxIcon.Hand) ==
							System.Windows.Forms.DialogResult.Cancel)
					{
						throw new NoCameraException();
					}
					else
					{
						stp.Reset();
						stp.Start();
					}
				}
			} while (true);
		}

		/// <summary>
		/// Refuses a different camera while one is attached, and refuses a handle that is absent
		/// from the current enumeration or whose model is rejected. _cameraHandle takes
		/// ActivateCamera's return value, so a null result leaves no camera attached.
		/// </summary>
		private bool GetSpecificCamera(IrisMA handle)
		{
			if (handle == null)
			{
				return false;
			}

			if (_cameraHandle != null && _cameraHandle != handle)
			{
				LogString("FastecCameraFeed.GetSpecificCamera - Different camera already attached");
				LogFlush();
				return false;
			}

			List<IrisMA> handles;
			List<string> names, models, serials;
			_shim.GetAvailableCameras(
					out handles, out names, out models, out serials);

			for (int i = 0; i < handles.Count; ++i)
			{
				if (ValidateFastecModel(models[i]) && (handles[i] == handle))
				{
					_cameraHandle = _shim.ActivateCamera(handle, true);
					if (_cameraHandle != null)
					{
						return true;
					}

					LogString("FastecCameraFeed.GetSpecificCamera - Unable to activate specified camera");
					LogFlush();
					return false;
				}
			}

			LogString("FastecCameraFeed.GetSpecificCamera - Unable to locate specified camera");
			LogFlush();
			return false;
		}

		public override bool HaveCamera
		{
			get { return (_cameraHandle != null); }
		}

		public override string CameraModel
		{
			get { return _shim.ActiveCameraModel; }
		}

		public override enCameraModel CameraType
		{
			get { return enCameraModel.Iris_MA; }
		}

		public override string CameraSerialNumber
		{
			get { return _shim.ActiveCameraSerialNumber; }
		}

		/// <summary>
		/// Only index 0 is valid, because the feed handles a single camera; any other index throws.
		/// </summary>
		public override string GetCameraSerialNumber(int camIdx)
		{
			if (camIdx == 0)
				return _shim.ActiveCameraSerialNumber;

			throw new ArgumentException("IrisMAModalFeed.GetCameraSerialNumber - non-zero camIdx");
		}

		/// <summary>
		/// Turns both a false result and any exception from GetSpecificCamera into false, so
		/// callers get a plain yes or no.
		/// </summary>
		public bool IsSpecificCameraReady(IrisMA handle)
		{
			try
			{
				if (!GetSpecificCamera(handle))
					return false;
			}
			catch (Exception ex)
			{
				LogString("FastecCameraFeed.IsSpecificCameraReady - Exception:" + System.Environment.NewLine + ex.ToString());
				LogFlush();
				return false;
			}

			return true;
		}

		public bool CheckAdaptorSettings(string cameraModal, out string issue)
		{
			issue = string.Empty;
			return true;
		}

		/// <summary>
		/// True only when width, height and both offsets all match the saved settings.
		/// </summary>
		public bool CheckForSameCameraFrameSizePosition(AppSettingsModal appSettings)
		{
			if ((_shim.Width != appSettings.CameraWidth) ||
					(_shim.Height != appSettings.CameraHeight) ||
					(_shim.Left != appSettings.CameraOffsetX) ||
					(_shim.Top != appSettings.CameraOffsetY))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Example: a 1280x1024 sensor rejects 1920x1080 and 1600x900, then takes 1280x720. The
		/// offsets become (1280-1280)/2 = 0 and (1024-720)/2 = 152. Integer division truncates, so
		/// an odd difference such as 151 gives 75.
		/// </summary>
		public void GetDefaultROI(out ushort width, out ushort height, out ushort offsetX, out ushort offsetY)
		{
			// Default to the largest 16:9 region that fits the sensor
			width = 0;
			height = 0;

			for (int idx = 0; idx < width16.Length; ++idx)
			{
				if ((_shim.MaxWidth >= width16[idx]) && (_shim.MaxHeight >= height9[idx]))
				{
					width = width16[idx];
					height = height9[idx];
					break;
				}
			}

			// Reached only when the sensor is narrower than 128 or shorter than 72, so that no
			// listed pair fits.
			if (width == 0 || height == 0)
			{
				width = _shim.MaxWidth;
				height = _shim.MinHeight;
			}

			// Center the desired region
			offsetX = (ushort)((_shim.MaxWidth - width) / 2);
			offsetY = (ushort)((_shim.MaxHeight - height) / 2);
		}

		public string StateString
		{
			get { return _shim.CurrentState.ToString(); }
		}

		public void ForceCameraIdle()
		{
			_shim.ForceCameraIdle();
		}

		public ICameraProperties Properties
		{
			get { return null; }
		}

		public MelvaLia.IrisHSShim Shim
		{
			get { return _shim; }
		}

		public bool LiveReady
		{
			get { return _shim.LiveReady; }
		}

		public bool LiveStreaming
		{
			get { return _shim.LiveStreaming; }
		}

		public void LiveEnable()
		{
			_shim.LiveEnable();
		}

		/// <summary>
		/// Unlike LiveEnable, this guards on an attached camera, so StopFeed can be called safely
		/// after a disconnect or Reset.
		/// </summary>
		public void LiveDisable()
		{
			if (_cameraHandle != null)
			{
				_shim.LiveDisable();
			}
		}

		public void PlaybackReset()
		{
			// Do nothing
		}

		public bool PlaybackLoop
		{
			set { }
			get { return false; }
		}

		private double _durationSec = 0;
		private double _preTriggerFract = 0;
		private int _bufferedFrames = 0;
		private int _preTriggerFrames = 0;
		private const double _frameBufferMultiplier = 1.5;      // make buffer larger than requested expose duration

		public bool DownloadStart(string outputFile, UserRecProps uProps,
				GetAnswerHandler getAnswer, ShowVisibleWarningHandler showWarning,
				uint? turboDelayOverride, bool amplifyOnDownload = false,
				float actualFramerate = 0f, bool isModal = false)
		{
			return false;
		}

		public void DownloadCancel()
		{
			LogString("IrisMAModalFeed.DownloadCancel - calling _shim.DownloadCancel");
		}

		public event DownloadCompleteHandler DownloadComplete;
		public event DownloadCancelledHandler DownloadCancelled;
		public event CameraEventHandler FatalDownloadFailure;

		private void _shim_FatalDownloadFailure(object sender)
		{
			LogString("IrisMAModalFeed._shim_FatalDownloadFailure - invoking FatalDownloadFailure event");
			LogFlush();

			if (FatalDownloadFailure != null)
				FatalDownloadFailure(sender);
		}

		/// <summary>
		/// Clearing the handle makes HaveCamera and CameraValid false, and makes the next GetCamera
		/// do a full search and activation.
		/// </summary>
		private void _shim_CameraDisconnected(object sender)
		{
			LogString("IrisMAModalFeed._shim_CameraDisconnected event");

			_cameraHandle = null;

			// Raise the camera unplugged event
			if (CameraUnplugged != null)
				CameraUnplugged(sender);
		}

		public bool PowerDownCamera()
		{
			// Nothing needed here (yet).  Could include controlling trigger and/or putting camera in a "low power mode".
			return true;
		}

		/// <summary>
		/// Call this before each capture, so CameraStoreComplete reflects only the new capture's
		/// store progress and the counters start at zero.
		/// </summary>
		public void InitForCapture()
		{
			LogString("IrisMAModalFeed.InitForCapture - _cameraStoreComplete -> false");
			_cameraStoreComplete = false;

			_totalImages = 0;
			_prgPostTriggerImages = 0;
			_prgPreTriggerImages = 0;
			_prgUserPreTriggerImages = 0;
			_prgUserPostTriggerImages = 0;
		}

		/// <summary>
		/// Stops recording first, then restores the fans. The call blocks while EnableCameraFan
		/// polls.
		/// </summary>
		public bool AbortCapture()
		{
			_shim.StopRecording();

			EnableCameraFan();

			return true;
		}

		/// <summary>
		/// Makes up to 10 attempts. Each attempt writes FansEnabled and then polls every 100 ms for
		/// up to 1 s, so the call can block for about 10 s. If the fans still report disabled after
		/// that, it returns without an error.
		/// </summary>
		private void EnableCameraFan()
		{
			if (_shim.FansEnabled)  // Quit if we are already set
				return;

			int cnt = 0;
			while (!_shim.FansEnabled && cnt < 10) // try to properly enable the fans up to ten times
			{
				_shim.FansEnabled = true; // Iris compatibility

				for (int t = 0; ((t < 1000) && (!_shim.FansEnabled)); t += 100)
				{
					System.Threading.Thread.Sleep(100);
				}

				++cnt;
			}
		}

		public bool FramerateQualitySupported
		{
			get { return false; }
		}
		public event CameraEventHandler CameraUnplugged;

		/// <summary>
		/// Resets the found count and both indexes and puts the DAQ state back to Unspecified. It
		/// reports at most 1 even when several cameras are available, which matches the
		/// single-camera handling elsewhere.
		/// </summary>
		public override uint DiscoverCameras()
		{
			_camerasFound = 0;
			_leftIdx = -1;
			_rightIdx = -1;
			SetDaqAcqState(ModalDaqAcqState.Unspecified);
			_camerasFound = (uint)((_shim.AvailableCamerasCount > 0) ? 1 : 0);
			return _camerasFound;
		}

		/// <summary>
		/// The settings are stored before the camera check, so they are kept even when this returns
		/// false. The loop runs at most once, because DiscoverCameras sets _camerasFound to 0 or 1.
		/// </summary>
		public override bool InitializeCameras(
			bool resetCameraProperties,
			AppSettingsModal appSettingsModal,
			AppSettingsShared appSettingsShared)
		{
			_appSettingsModal = appSettingsModal;
			_appSettingsShared = appSettingsShared;

			if ( _camerasFound <= 0 )  // Only single camera supported by this class at this time.
			{
				return false;
			}

			for (int camIdx = 0; camIdx < _camerasFound; ++camIdx)
			{
				InitCamera(camIdx, resetCameraProperties);
			}

			return true;
		}

		private void InitCamera(int camIdx, bool resetCameraProperties)
		{
			_shim.ResetExtIO();
		}

		/// <summary>
		/// The first call builds the cached properties with framerate -1, keepSize false and height
		/// override 0. Later calls refresh the cache through UpdateCameraProperties. The caller
		/// receives the result of Replicate rather than the cached object. An out-of-range index or
		/// any exception yields null.
		/// </summary>
		public override CameraProperties GetCurrentCameraProperties(int camIdx)
		{
			IrisMACameraProperties cp = null;

			if (camIdx < 0 || camIdx >= _camerasFound)
			{
				return cp;
			}

			try
			{
				if (_cameraProps == null)
				{
					_cameraProps = new IrisMACameraProperties(_shim, this, camIdx, -1, false, 0);
				}
				else
				{
					UpdateCameraProperties(camIdx);
				}

				cp = (IrisMACameraProperties) _cameraProps.Replicate();
			}
			catch (System.Exception ex)
			{
				return null;
			}

			return cp;
		}

		/// <summary>
		/// Rebuilds the cached properties when none exist or when they belong to another index;
		/// otherwise it updates them in place. A framerateReq of -1 is passed through unchanged.
		/// </summary>
		public void UpdateCameraProperties(int camIdx, float framerateReq = -1f)
		{
			if (_camerasFound <= 0 || camIdx < 0 || camIdx >= _camerasFound)
			{
				return;
			}

			bool keepSize = false;

			if ((_cameraProps == null) || (_cameraProps.CameraIndex != camIdx))
			{
				if (_cameraProps != null)
				{
					_ = _cameraProps.CameraIndex;
				}
				_cameraProps = new IrisMACameraProperties(_shim, this, camIdx, framerateReq, keepSize, MinimumHeightOverride);
			}
			else
			{
				_cameraProps.Update(camIdx, framerateReq, keepSize, MinimumHeightOverride);
			}
		}

		public override void UpdateCameraFramerate(float framerateVal)
		{
		}

		public override bool UseEfsShutter
		{
			get { return false; }
		}

		/// <summary>
		/// Rounds to the nearest integer and writes only on change. Math.Round rounds halves to
		/// even, so 2.5 becomes 2 and 3.5 becomes 4.
		/// </summary>
		public override void UpdateCameraShutter(float shutterVal)
		{
			int exp = (int) Math.Round(shutterVal);
			if (exp != _shim.CameraInfo.Shutter)
				_shim.SetShutterSpeed(exp);
		}

		public override bool GainSupported
		{
			get { return false; }
		}

		public override bool AnalogGainSupported
		{
			get { return true; }
		}

		/// <summary>
		/// Like the image format update below, this skips the shim call when the camera already
		/// holds the requested value.
		/// </summary>
		public override void UpdateCameraAnalogGain(enAnalogGain analogGainVal)
		{
			if (_shim.AnalogGain != analogGainVal)
				_shim.SetAnalogGain(analogGainVal);
		}

		public override void UpdateCameraImageFormat(enImageFormat bitDepth)
		{
			if (_shim.ImageFormat != bitDepth)
				_shim.SetBitDepth(bitDepth);
		}

		/// <summary>
		/// Refreshes the cached properties and then passes them to the _sipd callback, if one is
		/// set. An index at or past _camerasFound leaves the cache unchanged, but the callback
		/// still receives it.
		/// </summary>
		public override void ImagePropertiesUpdate(int camIdx)
		{
			if ((_camerasFound <= 0) || (camIdx < 0))
			{
				return;
			}

			UpdateCameraProperties(camIdx);
			_sipd?.Invoke(_cameraProps, enAcquisitionType.ModalTrigger);
		}

		private bool _grabImages;

		public override bool GrabImages
		{
			get { return _grabImages; }
			set { _grabImages = value; }
		}

		public override void StopGrabLoop()
		{
		}

		private IrisMA _cam_h = null;

		/// <summary>
		/// Clears the handle before deactivating, and does nothing when no camera is attached.
		/// </summary>
		public override void Reset()
		{
			if (_cameraHandle != null)
			{
				_cameraHandle = null;
				_shim.DeactivateCamera(false);
			}
		}

		/// <summary>
		/// Initializes the found camera, takes it (ActivateFeed) and reports its properties to the
		/// pane; frames then arrive through the live stream.
		/// </summary>
		public override bool InitializeFeed(bool resetCameraProperties, AppSettingsModal appSettingsModal, AppSettingsShared appSettingsShared)
		{
			if (!InitializeCameras(resetCameraProperties, appSettingsModal, appSettingsShared) || !ActivateFeed())
			{
				return false;
			}
			ImagePropertiesUpdate(0);
			_grabImages = true;
			return true;
		}

		public override void StopFeed()
		{
			_grabImages = false;
			LiveDisable();
		}

		/// <summary>
		/// Does not look for or activate a camera again; it stores the new settings and re-enables
		/// live streaming on the shim.
		/// </summary>
		public override void RestartFeed(AppSettingsModal appSettingsModal, AppSettingsShared appSettingsShared)
		{
			_appSettingsModal = appSettingsModal;
			_appSettingsShared = appSettingsShared;
			_grabImages = true;
			LiveEnable();
		}

		public override bool CameraValid
		{
			get { return HaveCamera; }
		}

		protected override void GetFullSensorSize(out ushort width, out ushort height)
		{
			width = _shim.MaxWidth;
			height = _shim.MaxHeight;
		}

		protected override void GetDefaultSize(out ushort width, out ushort height)
		{
			GetDefaultROI(out width, out height, out _, out _);
		}

		/// <summary>
		/// A null props returns false without querying the camera. Otherwise the current values are
		/// copied into props, which must be an IrisMACameraProperties or the cast throws.
		/// </summary>
		public override bool GetCurrentCameraProperties(int camIdx, CameraProperties props)
		{
			IrisMACameraProperties current = props != null ? GetCurrentCameraProperties(camIdx) as IrisMACameraProperties : null;
			current?.CopyTo((IrisMACameraProperties)props);
			return current != null;
		}

		/// <summary>
		/// The camera has no digital gain (GainSupported is false): nothing to set.
		/// </summary>
		public override void UpdateCameraGain(float gainVal)
		{
		}

		/// <summary>
		/// True when any of width, height, left or top differs from the camera's current frame.
		/// </summary>
		public override bool FrameUpdateRequired(CameraProperties cp)
		{
			return _shim.Width != cp.Width || _shim.Height != cp.Height || _shim.Left != cp.Left || _shim.Top != cp.Top;
		}

		public override bool FramerateUpdateRequired(CameraProperties cp)
		{
			return _shim.Framerate != cp.FramerateSet;
		}

		/// <summary>
		/// The frame rate is always the one set (the camera has no automatic rate).
		/// </summary>
		public override bool IsFramerateManual
		{
			get { return true; }
		}

		/// <summary>
		/// An empty rectangle leaves the frame as it is; 8 or 12 bits per pixel set the bit depth,
		/// 0 leaves it.
		/// </summary>
		public override void UpdateImageBppSizeOffset(Rectangle tgtRect, int tgtBpp)
		{
			if (!tgtRect.IsEmpty)
			{
				_shim.SetImageRectangle(tgtRect);
			}
			if (tgtBpp == 8 || tgtBpp == 12)
			{
				UpdateCameraImageFormat(tgtBpp == 8 ? enImageFormat.Mono8 : enImageFormat.Mono12);
			}
		}

		/// <summary>
		/// The flag is a static field on ModalFeed, so its value is visible to every feed, not just
		/// this one.
		/// </summary>
		public override void SetExtFrameTriggerMode(bool enable)
		{
			_shim.EnableExternalSyncIn(enable);
			ModalFeed._extTrigEnabled = enable;
		}

		/// <summary>
		/// Depends on DiscoverCameras having found a camera. GetCamera waits 10 s before first
		/// prompting the user to retry.
		/// </summary>
		public override bool ActivateFeed()
		{
			if (_camerasFound <= 0)
			{
				return false;
			}

			if (!GetCamera(10000))
			{
				return false;
			}

			return true;
		}

		public override bool IsActive
		{
			get { return true; }
		}

		/// <summary>
		/// Must run before UpdateFramerateAndDuration, which reads the fraction. For example, 25
		/// becomes 0.25.
		/// </summary>
		public void UpdatePretriggerPercent(double preTrigPct)
		{
			_preTriggerFract = preTrigPct / 100.0;
		}

		/// <summary>
		/// Example: rate 1000, duration 2 s and fraction 0.25 give 2000 buffered frames and ceil(2
		/// × 0.25 × 1000) = 500 pretrigger frames. Ceiling rounds partial frames up, so 0.0015 s at
		/// 1000 gives 2. A rate of 0 makes the frame time infinite and both counts 0.
		/// </summary>
		public override void UpdateFramerateAndDuration(double rate, double duration)
		{
			_durationSec = duration;
			_frameTimeSec = 1 / rate;

			_bufferedFrames = (int) Math.Ceiling(_durationSec * rate);
			_preTriggerFrames = (int) Math.Ceiling(_durationSec * _preTriggerFract * rate);
		}

		/// <summary>
		/// Repeating the current state changes nothing. _daqAcquire is true exactly while the state
		/// is Running and is cleared on any other state.
		/// </summary>
		public override void SetDaqAcqState(ModalDaqAcqState state)
		{
			if (_daqAcqState != state)
			{
				_daqAcqState = state;

				if (_daqAcqState == ModalDaqAcqState.Running)
				{
					_daqAcquire = true;
				}

				if ((_daqAcqState != ModalDaqAcqState.Running) && _daqAcquire)
				{
					_daqAcquire = false;
				}
			}
		}

		public override bool AcquisitionActive
		{
			get { return _daqAcquire; }
		}

		public void PrepForAcquisition()
		{
			_shim.ForceCameraIdle();
		}

		/// <summary>
		/// Calls CurrentSettings before reading CameraInfo, then logs frame rate, ROI size,
		/// shutter, brightness, analog gain and sync-in values. The header is written only when
		/// non-empty.
		/// </summary>
		public void Log_ModalSetup(string hdr = null)
		{
			_shim.CurrentSettings();
			LogString("");

			if (hdr != null && hdr.Length > 0)
				LogString(hdr);

			Rectangle roiRect = _shim.CameraInfo.SensorRoiRect;
			LogString(string.Format("    frmRt = {0:f2}  frameSize = {1}x{2}",
					_shim.CameraInfo.Framerate, roiRect.Width, roiRect.Height));
			LogString(string.Format("    exp = {0:f2}  brt% = {1:f2} ",
					_shim.CameraInfo.Shutter, _shim.CameraInfo.BrightnessPercentage) +
					string.Format("  anGn = {0}", _shim.CameraInfo.AnalogGain));
			LogString(string.Format("    syncInOn = {0}  Rate = {1:f2}",
					_shim.CameraInfo.SyncInOn, _shim.CameraInfo.SyncInRate));
			LogString("");
			LogFlush();
		}

		public override int AcquisitionFrameTimeout
		{
			get { return _acqFrameTimeout; }
			set { _acqFrameTimeout = value; }
		}

		public override uint ActualFrameCount
		{
			get { return _shim.TotalFrames; }
		}

		#region Private Members

		/// <summary>
		/// Holds a byte buffer with its timestamp in public fields. The constructor stores the
		/// array reference it is given.
		/// </summary>
		public class LightweightImage
		{
			public byte[] _bytes;
			public DateTime _timeStamp;

			public LightweightImage(byte[] bytes, DateTime timeStamp)
			{
				_bytes = bytes;
				_timeStamp = timeStamp;
			}
		}

		#endregion

		/// <summary>
		/// Zero is passed as the height override whenever camera properties are built or updated.
		/// </summary>
		public override ushort MinimumHeightOverride
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns the shim's maximum for the active camera whatever camIdx is given.
		/// </summary>
		public override float MaximumUseableFramerate(int camIdx)
		{
			return _shim.FramerateMax;
		}
	}
}
