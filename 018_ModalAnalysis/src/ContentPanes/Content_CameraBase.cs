/*
 * Base user control for panes that show live or recorded camera images. It owns the frame queues,
 * the worker threads that turn queued raw frames into displayed images and saturation overlays,
 * and the code that pushes project acquisition settings to whichever camera feed FeedManager
 * holds. Frames enter _liveFeedQueue and _satOvlyQueue and are reduced to the newest one by
 * FramesToLiveFeed and FramesToSatOvly, which pass them to _imageControl. Setting changes flow
 * from UpdateCamerasForProject through the per-feed UpdateCamerasForProject* and
 * HandleSizeRateShutterChange* methods into OnUpdatingDialogSizeRateShutter*, which apply the
 * staged size, rate and exposure in that order. _lastDispLock, _currStPairLock and _liveCountLock
 * guard state shared between the worker threads and the UI, and code here reads _project and
 * _imageControl without assigning them, so derived panes set both.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Emgu.Util;
using Emgu.CV;
using Emgu.CV.Structure;

using QUAVIREX;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;

using ImageAccess;
using ModalAnalysis.CameraSupport;
using QUAVIREX.Modal.Structs;
using LorraRex;

namespace ModalAnalysis.ContentPanes
{
    /// <summary>
    /// This class is the base for any content panes that have camera image
    /// displays. It handles all the logic for managing the cameras and displaying
    /// the images.
    /// </summary>
    public partial class Content_CameraBase : UserControl, IModalContentPane, IModalCameraPane
    {
        #region Variables

        /// <summary>
        /// Log sink given to the constructor; passed on to FeedManager, the updating dialogs and
        /// ModalFrameSize.
        /// </summary>
        protected QUAVIREX_log _logger;
        /// <summary>
        /// Set by the first OnPaint so the Shown event fires once; ResetShownEvent clears it so the
        /// next paint raises Shown again.
        /// </summary>
        private bool _shown;

        protected AppSettingsModal _appSettingsModal;
        protected AppSettingsShared _appSettingsShared;

        /// <summary>
        /// Project whose settings drive the camera updates and whose recordings are shown when
        /// nothing is streaming; it is not assigned in this class, so a derived pane must set it
        /// before the methods that read it run.
        /// </summary>
        protected ModalProjectStruct _project;

        /// <summary>
        /// The shared FeedManager.Instance; whether its FeedPG, FeedF or FeedMA member is set
        /// decides which camera-specific branch the update methods take, checked in that order.
        /// </summary>
        protected FeedManager _feedMgr;
        protected MainModalForm _mainForm;
        /// <summary>
        /// Cached properties of camera 0; most camera changes re-read it from
        /// _feedMgr.Feed.GetCurrentCameraProperties(0), so read it after such a refresh rather than
        /// relying on an older copy.
        /// </summary>
        protected CameraProperties _cameraProps;

        /// <summary>
        /// Live frames waiting for FramesToLiveFeed; feedF_MA_LiveFrame adds to it and the worker
        /// discards all but the newest before displaying.
        /// </summary>
        protected ConcurrentQueue<ModalRawFrame> _liveFeedQueue;
        /// <summary>
        /// Frames waiting for FramesToSatOvly, which turns the newest one into a saturation overlay
        /// and discards the rest.
        /// </summary>
        protected ConcurrentQueue<ModalRawFrame> _satOvlyQueue;

        protected Thread _liveFeedThread;
        /// <summary>
        /// Shared by StartImageThreads, StopImageThreads and FramesToLiveFeed: Active tells whether
        /// the worker runs, CancelRequested asks it to stop, and Error carries an exception out of
        /// its loop.
        /// </summary>
        protected ThreadControlBlock _liveFeedThreadCtl;
        protected int LIVE_UPDATE_INTERVAL = 50;

        protected Thread _satOvlyThread;
        protected ThreadControlBlock _satOvlyThreadCtl;
        /// <summary>
        /// Minimum gap in milliseconds between saturation overlay updates that FramesToLiveFeed
        /// makes for bitmap frames.
        /// </summary>
        protected int SAT_OVLY_UPDATE_INTERVAL = 250;

        private Thread _operationsTimerThread;
        /// <summary>
        /// Control block of OperationsTimer, the loop started in the constructor that runs the
        /// reconfigure watchdog and the sync-in polling.
        /// </summary>
        private LorraRex.ThreadControlBlock _operationsTimerThreadCtl;

        protected DateTime _imageUpdateTime;
        /// <summary>
        /// Time of the last overlay made by FramesToLiveFeed, compared with
        /// SAT_OVLY_UPDATE_INTERVAL.
        /// </summary>
        protected DateTime _saturationUpdateTime;

        protected DateTime _currStPairUpdateTime;
        /// <summary>
        /// ST_PAIR_UPDATE_INTERVAL / 5, that is 50 ms, is the poll step OnCurrentStereoInfoRequest
        /// uses while waiting for a stereo pair.
        /// </summary>
        protected int ST_PAIR_UPDATE_INTERVAL = 250;
        /// <summary>
        /// Latest stereo frame pair indexed by camera index; guarded by _currStPairLock, and
        /// ResetCurrStPair returns its Data buffers to BufferPool.
        /// </summary>
        protected ModalRawFrame[] _currStPair = null;
        protected object _currStPairLock;

        /// <summary>
        /// While true, CurrentCameraChanged returns without touching the display.
        /// </summary>
        protected bool _bDisableUpdates = false;
        protected ImageProvider _imageProvider;
        protected ImageControl _imageControl;
        /// <summary>
        /// Orientation passed with each image and overlay that the worker threads send to
        /// _imageControl.
        /// </summary>
        protected enFrameOrientation _frameOrientation;

        protected UpdatingCameraDlg _updatingDlg;
        /// <summary>
        /// Set after a new frame size or exposure has been applied, marking that the display must
        /// resize.
        /// </summary>
        protected bool _triggerResize;

        private Bitmap[] _ltmSpinImages;

        /// <summary>
        /// Guards _lastDispImage and _tHoldUpdateNeeded, which the live feed thread writes while
        /// UI-side code reads or sets them.
        /// </summary>
        protected object _lastDispLock = new object();
        /// <summary>
        /// Range used when amplifying frames; it starts at full range THRESHOLD_MIN..THRESHOLD_MAX,
        /// which the bitmap path in FramesToLiveFeed treats as no thresholding.
        /// </summary>
        protected int _thresholdLow = ThresholdMapping.THRESHOLD_MIN;
        protected int _thresholdHigh = ThresholdMapping.THRESHOLD_MAX;
        protected ThresholdSetMode _thresholdSetBy = ThresholdSetMode.HardCoded;
        /// <summary>
        /// Countdown for a pending auto-threshold: -1 means none, UpdateThresholdIfNeeded sets 2,
        /// and FramesToLiveFeed decrements it once per packed frame and calls PerformAutoThreshold
        /// when it reaches 0.
        /// </summary>
        protected int _tHoldUpdateNeeded = -1;
        /// <summary>
        /// Cache key and results of GetEfsShutterRange; -1 means not computed, so the first call
        /// made with a frame size fills them in.
        /// </summary>
        protected float _efsCalcHeight = -1.0F;
        protected float _efsShutterMin = -1.0F;
        protected float _efsShutterMax = -1.0F;

        /// <summary>
        /// Pooled 8-bit copy of the last packed live frame, handed to the threshold editor by
        /// ImageControl_NeedThresholdImage; a replaced copy goes back to BufferPool, and bitmap
        /// frames set it to null.
        /// </summary>
        protected byte[] _lastDispImage = null;

        protected FirewallHelper _fwHelper;
        protected string _exePath;
        protected string _exeName;

        /// <summary>
        /// Recording image index held in _currImgL, _currImgR and _currImgThR; -1 means no cached
        /// stereo images.
        /// </summary>
        protected int _currStImgIdx = -1;

        /// <summary>
        /// Selector opened by _feedMgr_SelectCamera, kept so CamSele_RefreshCameraList can refill
        /// its list while it is open.
        /// </summary>
        private Form _camSele = null;

        /// <summary>
        /// Whether the active updating popup was on screen when the selector opened, so
        /// CamSele_FormClosing knows to show it again.
        /// </summary>
        private bool _activePopupVisible = false;

        //Rectangle where the image should be displayed
        protected Rectangle _requestedImageRectangle = Rectangle.Empty;

        /// <summary>
        /// Brightness percentage staged for the OnUpdatingDialogSizeRateShutter* methods: -1 keeps
        /// the current exposure, 0 to 100 sets a new one.
        /// </summary>
        protected float _requestedBrightnessPerCent = -1.0F;
        /// <summary>
        /// Shutter value captured before a size or rate change; restored afterwards when no
        /// brightness percentage is requested.
        /// </summary>
        protected float _preSRSreqShutterVal = -1.0F;

        protected bool _projectLoaded;

        /// <summary>
        /// Frame size used to unpack packed live frames and reported by GetCurrentImageSize; not
        /// assigned in this class.
        /// </summary>
        protected ushort _currWidth;
        protected ushort _currHeight;

        /// <summary>
        /// Stereo view the user picked; CurrentCameraChanged turns it into a channel, a visible
        /// camera index and display rectangles.
        /// </summary>
        protected enStereoView _currStereoView = enStereoView.StereoLeft;
        protected enStereoChannel _currStereoChan = enStereoChannel.Left;
        protected int _visibleCameraIndex;

        /// <summary>
        /// Per-camera flags and times sized by PointGreyModalFeed.MaxCameras and reset by the
        /// constructor.
        /// </summary>
        private bool[] _bufferQueued = new bool[(int)PointGreyModalFeed.MaxCameras];
        private DateTime[] _imageTime = new DateTime[(int)PointGreyModalFeed.MaxCameras];

        private CameraDataInconsistentDlg _badDataPopup = null;
        private bool _badDataReported = false;

        private DateTime _lastFramerateFailPopup;

        /// <summary>
        /// Frame size chosen by ModalFrameSize.BestModalFrameSize in the camera update methods; it
        /// supplies the requested image rectangle and the height that GetEfsShutterRange keys on.
        /// </summary>
        protected ModalFrameSize _currMfs;
        /// <summary>
        /// Carry the fmaxOnly argument into the background threads started by
        /// UpdateCamerasForProjectMA and UpdateCamerasForProjectF.
        /// </summary>
        private bool _updateCamerasMA_fmaxOnly = false;
        private bool _updateCamerasF_fmaxOnly = false;
        /// <summary>
        /// Bits per pixel passed to UpdateImageBppSizeOffset in the PG size change; 0 as
        /// initialised.
        /// </summary>
        protected int _requestedBpp = 0;
        protected float _requestedFramerate = 0.0F;

        protected int onUpdDlgSizeTries = 0;

        /// <summary>
        /// Watchdog length in OperationsTimer passes; at 100 ms per pass, 100 ticks lets a
        /// reconfiguration run about 10 s before ForceReconfiguringClear is called.
        /// </summary>
        private readonly int MAX_RECONFIG_TICKS = 100;

        /// <summary>
        /// Guards the cached recording stereo images declared below.
        /// </summary>
        protected object _currImgLock;
        protected Image<Gray, byte> _currImgL = null;
        protected Image<Gray, byte> _currImgR = null;
        protected Image<Gray, byte> _currImgThR = null;

        protected bool _feedMA_EventsLinked;
        protected bool _feedF_EventsLinked;
        protected bool _feedPG_EventsLinked;
        /// <summary>
        /// While true, feedF_MA_LiveFrame counts arriving frames into _numliveFrames under
        /// _liveCountLock.
        /// </summary>
        protected bool _countLiveFrames = false;
        protected int _numliveFrames = 0;
        protected readonly object _liveCountLock = new object();

        /// <summary>
        /// Watchdog state: feedF_CameraReconfiguring and StartReconfigureTimer arm it, and
        /// OperationsTimer counts _reconnfigureTicks down.
        /// </summary>
        private bool _reconfigureTimer;
        private int _reconnfigureTicks;

        /// <summary>
        /// Modeless dialog shown while the F camera reconfigures; created once per reconfiguration
        /// and disposed when it closes.
        /// </summary>
        protected UpdatingFastecCameraDlg _updFastecDlg;
        protected System.Windows.Forms.Control _hadFocus;

        /// <summary>
        /// Modal dialog shown while HandleConfigureCameras runs; OnConfigCamerasDialogDisplayed
        /// closes it with the outcome.
        /// </summary>
        protected UpdatingCameraCancelDlg _updatingCancelDlg = null;
        protected Label _labelConfigPrompt = null;
        protected bool _promptConfig = false;

        /// <summary>
        /// Interval in milliseconds between CurrentSyncInFps calls that OperationsTimer makes while
        /// sync-in logging is on.
        /// </summary>
        private readonly int LOG_SYNC_IN_TICKS = 1000;
        private bool _logSyncInStatus;
        private DateTime _lastLogSyncInStatus = DateTime.Now;

        #endregion Variables

        #region public stuff

        /// <summary>
        /// Raised from OnPaint on the first paint after construction or after ResetShownEvent.
        /// </summary>
        public event EventHandler Shown;


        #endregion public stuff

        #region Construction

        /// <summary>
        /// Connects the pane to the shared FeedManager and starts the operations timer thread. The
        /// singleton is initialised only if no earlier pane did so, while its acquisition state is
        /// set back to NotInitialized on every construction. The thread name reads the virtual
        /// SourceAbbrev, which C# resolves to a derived override even though the derived
        /// constructor body has not yet run.
        /// </summary>
        public Content_CameraBase(QUAVIREX_log logger, MainModalForm mainForm, AppSettingsShared appSettingsShared, AppSettingsModal appSettingsModal)
        {
            InitializeComponent();

            DateTime dtBuild = BuildInfo.GetBuildDate(Assembly.GetExecutingAssembly(), TimeZoneInfo.Local);
            String sBuildTime = dtBuild.ToShortDateString() + " " + dtBuild.ToShortTimeString();

            _logger = logger;
            _mainForm = mainForm;
            _appSettingsShared = appSettingsShared;
            _appSettingsModal = appSettingsModal;

            _feedMgr = FeedManager.Instance;
            // FeedManager is a singleton shared by all panes, so a second pane reuses the first
            // initialisation instead of repeating it.
            if (!_feedMgr.IsInitialized)
            {
                _feedMgr.Initialize(_logger, _mainForm, _appSettingsModal, _appSettingsShared);
            }

            // Lets the feed manager ask this pane which camera to open; _feedMgr_SelectCamera
            // answers.
            FeedManager.SetSelectCameraDelegates(
                _feedMgr_SelectCamera);

            _liveFeedQueue = new ConcurrentQueue<ModalRawFrame>();
            _satOvlyQueue = new ConcurrentQueue<ModalRawFrame>();

            _liveFeedThread = null;
            _liveFeedThreadCtl = new ThreadControlBlock();
            _satOvlyThread = null;
            _satOvlyThreadCtl = new ThreadControlBlock();

            _operationsTimerThread = null;
            _operationsTimerThreadCtl = new ThreadControlBlock();

            _currImgLock = new object();
            _currStPairLock = new object();

            _imageProvider = new ImageProvider();

            for (int i = 0; i < (int)PointGreyModalFeed.MaxCameras; i++)
            {
                _bufferQueued[i] = false;
                _imageTime[i] = DateTime.MinValue;
            }

            _ltmSpinImages = UpdatingSpinner.Spinner24Bitmaps;

            //Make sure we are in the correct state if coming back from somewhere else 
            _feedMgr.AcquisitionState = enAcquisitionState.NotInitialized;

            // The control block is reset before the thread starts, and OperationsTimer marks
            // itself Active; as a background thread it does not keep the process alive on exit.
            _operationsTimerThreadCtl.Reset();
            _operationsTimerThread = new Thread(OperationsTimer)
            {
                Name = this.SourceAbbrev + "_OpsTimer",
                IsBackground = true
            };
            _operationsTimerThread.Start();
            _fwHelper = new FirewallHelper(_logger);

            var assm = Assembly.GetExecutingAssembly();
            _exePath = assm.Location;
            _exeName = assm.GetName().Name;
        }

        /// <summary>
        /// Returns the handle of the camera the F feed should open: IntPtr.Zero when there is no F
        /// feed or the user does not confirm a choice, the sole camera when exactly one is found,
        /// and otherwise the camera picked in the selector. The picked SelectedIndex indexes guids,
        /// which comes from the same GetAllValidCameras call as the lists given to SetUp.
        /// </summary>
        private System.IntPtr _feedMgr_SelectCamera(object sender)
        {
            IntPtr selectedGuid = IntPtr.Zero;
            FastecModalFeed feedF = _feedMgr.FeedF;
            if (feedF == null)
            {
                return selectedGuid;
            }

            List<IntPtr> guids;
            List<string> modelNames;
            List<string> serialnumbers;
            List<string> guidList;
            feedF.GetAllValidCameras(out guids, out modelNames,
                out serialnumbers, out guidList);

            if (guids.Count == 1)
            {
                selectedGuid = guids[0];
            }
            else
            {
                // Create it
                _camSele = new FastecCameraSelector();
                FastecCameraSelector camSelector = (FastecCameraSelector)_camSele;
                // Handlers are attached before SetUp and ShowDialog so list refreshes and popup
                // hiding work from the first display.
                camSelector.RefreshCameraList += new CameraEventHandler(CamSele_RefreshCameraList);
                _camSele.Shown += new EventHandler(CamSele_Shown);
                _camSele.FormClosing += new FormClosingEventHandler(CamSele_FormClosing);

                camSelector.SetUp(modelNames, serialnumbers, guidList);

                DialogResult ret = DialogResult.None;

                // ShowDialog runs inside Invoke so the selector is created and shown on the UI
                // thread even when this delegate is called from another thread; ret is read after
                // Invoke returns.
                Invoke(new Action(() =>
                {
                    ret = camSelector.ShowDialog(_mainForm);
                }));

                // A cancelled dialog or a SelectedIndex below 0 leaves the zero handle.
                if (ret == DialogResult.OK && camSelector.SelectedIndex >= 0)
                {
                    selectedGuid = guids[camSelector.SelectedIndex];
                }
            }

            return selectedGuid;
        }

        /// <summary>
        /// Shows the updating popup again if CamSele_Shown hid it when the selector opened.
        /// </summary>
        private void CamSele_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_activePopupVisible)
            {
                FastecModalFeed.ActiveUpdatingPopup.Show();
            }
        }

        /// <summary>
        /// Remembers whether the updating popup was visible and hides it while the selector is open
        /// so the two windows do not stack.
        /// </summary>
        private void CamSele_Shown(object sender, EventArgs e)
        {
            _activePopupVisible =
                (
                FastecModalFeed.ActiveUpdatingPopup != null
                && FastecModalFeed.ActiveUpdatingPopup.Visible
                );
            if (_activePopupVisible)
            {
                FastecModalFeed.ActiveUpdatingPopup.Hide();
            }
        }

        /// <summary>
        /// Re-queries the F feed and refills the open selector with the new model names, serial
        /// numbers and identifiers.
        /// </summary>
        private void CamSele_RefreshCameraList(object sender)
        {
            if (_camSele != null)
            {
                FastecCameraSelector camSelector = (FastecCameraSelector)_camSele;
                List<IntPtr> guids;
                List<string> camNames;
                List<string> serialnumbers;
                List<string> guidList;
                _feedMgr.FeedF.GetAllValidCameras(out guids, out camNames, out serialnumbers, out guidList);
                camSelector.SetUp(camNames, serialnumbers, guidList);
            }
        }

        /// <summary>
        /// Used in exception and message texts; derived panes override it to name themselves.
        /// </summary>
        public virtual string SourceName { get { return "Content_CameraBase"; } }
        /// <summary>
        /// Prefix of the operations thread name, read during construction.
        /// </summary>
        public virtual string SourceAbbrev { get { return "mdlCBas"; } }

        #endregion Construction

        #region event subscribtion

        /// <summary>
        /// Base painting runs first, then Shown fires once until ResetShownEvent rearms it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!_shown)
            {
                _shown = true;
                Shown?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Lets a derived pane raise Shown again on its next paint, for example when it is brought
        /// back into view.
        /// </summary>
        protected void ResetShownEvent()
        {
            _shown = false;
        }

        #endregion event subscription

        #region image thread control

        /// <summary>
        /// Starts whichever of the two image workers is not marked Active, so a running worker is
        /// left alone; each control block is reset before its thread starts, and both threads are
        /// background threads.
        /// </summary>
        protected void StartImageThreads()
        {
            if (!_liveFeedThreadCtl.Active)
            {
                _liveFeedThreadCtl.Reset();
                _liveFeedThread = new Thread(FramesToLiveFeed);
                _liveFeedThread.Name = "mdlCfg_LiveFeed";
                _liveFeedThread.IsBackground = true;
                _liveFeedThread.Start();
            }
            if (!_satOvlyThreadCtl.Active)
            {
                _satOvlyThreadCtl.Reset();
                _satOvlyThread = new Thread(FramesToSatOvly);
                _satOvlyThread.Name = "mdlCfg_SatOvly";
                _satOvlyThread.IsBackground = true;
                _satOvlyThread.Start();
            }
        }

        /// <summary>
        /// Only raises the cancel flags and returns at once; each worker notices on its next pass
        /// (after the current frame or a 50 ms idle sleep), then clears its flags, marks itself
        /// inactive and releases queued buffers.
        /// </summary>
        protected void StopImageThreads()
        {
            _liveFeedThreadCtl.CancelRequested = true;
            _satOvlyThreadCtl.CancelRequested = true;
        }

        #endregion image thread control




        #region CameraProperties interface

        /// <summary>
        /// Stores the supplied properties, lets the derived pane refresh its exposure controls and
        /// schedules an auto-threshold when one is due; _imageControl must already exist because
        /// UpdateThresholdIfNeeded reads it.
        /// </summary>
        public void SetImagePropertiesHandler(CameraProperties cp, enAcquisitionType type = enAcquisitionType.MechanicalSetup)
        {
            _cameraProps = cp;
            UpdateExposureControls();
            UpdateThresholdIfNeeded();
        }

        /// <summary>
        /// Empty hook for derived panes that show exposure controls.
        /// </summary>
        public virtual void UpdateExposureControls()
        {
        }

        #endregion CameraProperties interface




        #region IModalContentPane interface

        /// <summary>
        /// Members here that throw NotImplementedException must be overridden by any derived pane
        /// whose code path calls them.
        /// </summary>
        public virtual void UpdateLensSet(List<float> allowedFocalLengths)
        {
            throw new NotImplementedException();
        }

        public virtual bool GetFocalLength(out float focalLength)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A stereo request on a stereo project gets the feed manager's allowed stereo focal
        /// lengths; anything else passes an empty float array, which binds to the protected array
        /// overload.
        /// </summary>
        public virtual void UpdateCameraSetupOptions(bool stereo)
        {
            if (stereo && _project.IsStereo)
            {
                UpdateLensSet(_feedMgr.AllowedStereoFocalLengths);
            }
            else
            {
                UpdateLensSet(new float[] { });
            }
        }

        protected virtual void UpdateLensSet(float[] allowedFocalLengths)
        {
            throw new NotImplementedException();
        }

        public virtual bool ChangingContext(bool appClosing = false)
        {
            throw new NotImplementedException();
        }

        public virtual void LoadProject(ModalProjectStruct project)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Saturation is offered only when the project has no stored data. Threshold mapping is
        /// turned on when there is stored data, or when the camera type is not PointGreyColor and
        /// no F feed exists; otherwise it is turned off.
        /// </summary>
        protected void EnableThresholdingAndSaturation()
        {
            _imageControl.AllowSaturation(!_project.HasStoredData);

            if (_project.HasStoredData
                || (_project.CameraType != CameraType.PointGreyColor && _feedMgr.FeedF == null))
            {
                _imageControl.AllowThresholdMapping = true;
            }
            else
            {
                _imageControl.AllowThresholdMapping = false;
            }
        }

        /// <summary>
        /// True only for a non-empty name of an existing file that OpenImageFile opens with status
        /// 0; the file is closed right after the probe, and null, empty or missing names return
        /// false without opening anything.
        /// </summary>
        protected bool CheckRecordingAccess(string filename)
        {
            if (filename != null && filename.Length > 0)
            {
                if (File.Exists(filename))
                {
                    ImageFileAccess imgAccess = new ImageFileAccess();

                    RecordingProperties recProperties;
                    bool success = imgAccess.OpenImageFile(filename, out recProperties) == 0;
                    imgAccess.CloseImageFile();
                    return success;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows frame 0 of a recording in _imageControl, amplified with the current threshold
        /// range. Nothing happens if the file does not open with status 0, and a missing properties
        /// object or an empty recording closes the file and returns. With loadThresholdInfo set,
        /// stored thresholds replace the pane's values only after the frame has been drawn, so they
        /// affect later displays.
        /// </summary>
        protected void DisplayRecordingImage(string filename, bool loadThresholdInfo = false)
        {
            ImageFileAccess imgAccess = new ImageFileAccess();

            RecordingProperties recProperties = null;
            if (imgAccess.OpenImageFile(filename, out recProperties) == 0)
            {
                if ((recProperties == null) || (recProperties.TotalNumImages == 0))
                {
                    imgAccess.CloseImageFile();
                    return;
                }

                //Display the image
                if (recProperties.IsStereo)
                {
                    // Stereo recordings show only the right-on-left overlap rectangle with the
                    // rest faded; mono recordings show the full frame without a sub-image.
                    _imageControl.SubImageDisplay = recProperties.StereoOverlapRonL;
                    _imageControl.FadeBeyondRect = Rectangle.Empty;
                    _imageControl.FadeBeyondSub = true;
                }
                else
                {
                    _imageControl.SubImageDisplay = Rectangle.Empty;
                }
                _imageControl.AllowStereo = recProperties.IsStereo;




                DateTime imageTime;
                ushort[] data;

                // Mono recordings read frame 0 directly; stereo ones read frame 0 of the channel
                // held in _currStereoChan.
                if (!recProperties.IsStereo)
                {
                    imgAccess.ReadImagePooled(0, recProperties, out imageTime, out data);
                }
                else
                {
                    byte[] dataLim;
                    imgAccess.ReadImagePairChanPooled(_currStereoChan, 0, recProperties, out imageTime, out data, false, out dataLim, false, false);
                }



                if (data != null)
                {
                    // The pooled buffer holds one amplified byte per 16-bit sample and is passed
                    // to SetImage together with the raw samples; a null read skips the display.
                    byte[] ampBytes = BufferPool.Instance.GetU8Buffer("mda", data.Length);
                    QUAVIREX.Calculations.AmplificationUtility.CalculateAmplifiedFrame(recProperties.Width, recProperties.Height,
                        data, null, 0, 0, _thresholdLow, _thresholdHigh, ampBytes);

                    _imageControl.SetImage(0, imageTime, ampBytes, recProperties.Width, recProperties.Height, 0, data, enFrameOrientation.Normal);
                }

                if (loadThresholdInfo)
                {
                    // UnSet means the recording carries no thresholds, so the pane keeps its own
                    // range and mode.
                    if (recProperties.Threshold_SetBy != ThresholdSetMode.UnSet)
                    {
                        _thresholdLow = recProperties.Threshold_Low;
                        _thresholdHigh = recProperties.Threshold_High;
                        _thresholdSetBy = recProperties.Threshold_SetBy;
                    }
                }
                imgAccess.CloseImageFile();
            }
        }

        /// <summary>
        /// Schedules an auto-threshold only while thresholding is on, not being edited and set by
        /// HardCodedRun. Setting the counter to 2 under _lastDispLock means FramesToLiveFeed calls
        /// PerformAutoThreshold on the second packed frame it processes afterwards, not the first.
        /// </summary>
        protected void UpdateThresholdIfNeeded()
        {
            if (_imageControl.ThresholdingActive && !_imageControl.ThresholdEditingActive &&
                _thresholdSetBy == ThresholdSetMode.HardCodedRun)
            {
                lock (_lastDispLock)
                {
                    _tHoldUpdateNeeded = 2;
                }
            }
        }

        /// <summary>
        /// Supplies the 8-bit image the threshold editor works on. With an active feed it returns
        /// the last live copy under _lastDispLock, which can be null. Otherwise it reads frame 0 of
        /// the first associated recording, throwing when there is none and returning null when the
        /// file does not open; the threshold fields sit at full range during that read and are
        /// restored afterwards.
        /// </summary>
        protected byte[] ImageControl_NeedThresholdImage()
        {
            byte[] result;
            if (_feedMgr.Feed != null && _feedMgr.Feed.IsActive)
            {
                lock (_lastDispLock)
                {
                    result = _lastDispImage;
                }
            }
            else
            {
                result = null;

                int tLowSav = _thresholdLow;
                int tHighSav = _thresholdHigh;
                _thresholdLow = ThresholdMapping.THRESHOLD_MIN;
                _thresholdHigh = ThresholdMapping.THRESHOLD_MAX;
                List<string> recordings = _project.GetAssociatedRecordings();
                if (recordings.Count <= 0)
                {
                    throw new Exception("Content_CameraBase.ImageControl_NeedThresholdImage - Project has no associated recordings");
                }

                ImageFileAccess imgAccess = new ImageFileAccess();
                if (imgAccess.OpenImageFile(recordings[0], out RecordingProperties recProperties) == 0)
                {
                    DateTime imageTime = default(DateTime);
                    ushort[] data = null;
                    imgAccess.ReadImage(0, recProperties, out imageTime, out data, true, out result, false, false);
                    imgAccess.CloseImageFile();
                }
                _thresholdLow = tLowSav;
                _thresholdHigh = tHighSav;
            }
            return result;
        }

        /// <summary>
        /// Copies the new range and mode from _imageControl into the pane. When nothing streams or
        /// the project has stored data, the first recording is redrawn with the new range; the
        /// cached stereo pair is dropped in both cases so the next live stereo request waits for a
        /// fresh pair.
        /// </summary>
        protected void ImageControl_ThresholdChanged(object sender)
        {
            _imageControl.GetThresholdMapping(out _thresholdLow, out _thresholdHigh, out _thresholdSetBy);
            if (_feedMgr.Feed == null || !_feedMgr.Feed.IsActive || _project.HasStoredData)
            {
                List<string> recordings = _project.GetAssociatedRecordings();
                if (recordings.Count > 0)
                {
                    DisplayRecordingImage(recordings[0]);
                }
            }

            ResetCurrStPair();
        }

        public virtual void GetCurrentDistance(out double distance, out enDistanceUnits distanceUnits)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reports the pane's stored size without querying the camera.
        /// </summary>
        public virtual void GetCurrentImageSize(out ushort width, out ushort height)
        {
            width = _currWidth;
            height = _currHeight;
        }

        #endregion IModalContentPane interface




        #region IModalCameraPane interface


        /// <summary>
        /// Maps the modal 8-bit and 12-bit formats to the common enum; any other value throws with
        /// SourceName in the message.
        /// </summary>
        protected enImageFormat ToCommonImageFormat(QUAVIREX.Modal.Structs.ImageFormat modalImageFormat)
        {
            switch (modalImageFormat)
            {
                case QUAVIREX.Modal.Structs.ImageFormat.Eight_bit:
                    return enImageFormat.Eight_bit;
                case QUAVIREX.Modal.Structs.ImageFormat.Twelve_bit:
                    return enImageFormat.Twelve_bit;
            }
            throw new Exception(SourceName + ".ToCommonImageFormat - Unsupported ImageFormat specified");
        }

        /// <summary>
        /// FlippedVertical folds into Normal, so this conversion cannot tell the two apart; the
        /// other flips map one to one and unknown values throw.
        /// </summary>
        public enFrameOrientation ToCommonFrameOrientation(FrameOrientation modalFrameOrientation)
        {
            switch (modalFrameOrientation)
            {
                case FrameOrientation.Normal:
                case FrameOrientation.FlippedVertical:
                    return enFrameOrientation.Normal;

                case FrameOrientation.FlippedHorizontal:
                    return enFrameOrientation.FlippedHorizontal;

                case FrameOrientation.Flipped180:
                    return enFrameOrientation.Flipped180;

                case FrameOrientation.FlippedDiagonal:
                    return enFrameOrientation.FlippedDiagonal;
            }
            throw new Exception(SourceName + ".ToCommonFrameOrientation - Unsupported modalFrameOrientation specified");
        }
        /// <summary>
        /// Common Normal maps to modal FlippedVertical and unknown values fall back to Normal. A
        /// round trip therefore returns FlippedVertical for both modal Normal and modal
        /// FlippedVertical: Normal becomes Normal, which comes back as FlippedVertical.
        /// </summary>
        public FrameOrientation FromCommonFrameOrientation(enFrameOrientation frameOrientation)
        {
            switch (frameOrientation)
            {
                case enFrameOrientation.Normal:
                    return FrameOrientation.FlippedVertical;

                case enFrameOrientation.FlippedHorizontal:
                    return FrameOrientation.FlippedHorizontal;

                case enFrameOrientation.Flipped180:
                    return FrameOrientation.Flipped180;

                case enFrameOrientation.FlippedDiagonal:
                    return FrameOrientation.FlippedDiagonal;
            }
            return FrameOrientation.Normal;
        }

        /// <summary>
        /// Resets the display after a camera or stereo view switch. It does nothing while updates
        /// are disabled, without a project or when the project has stored data. Annotations are
        /// cleared and distances switched off, then the visible camera, sub-image and fade
        /// rectangles are chosen, and finally ROI editing is enabled or hidden; exceptions thrown
        /// inside are caught and not reported.
        /// </summary>
        protected void CurrentCameraChanged()
        {
            if (_bDisableUpdates)
                return;

            try
            {
                if (_project == null)
                {
                    return;
                }

                if (_project.HasStoredData)
                {
                    // Can't change cameras for stored data
                    return;
                }

                _imageControl.AnnotationContainer.ClearAnnotations();
                _imageControl.AllowDistances = false;

                //Reset the image display
                if (_project.IsStereo && _feedMgr.StereoCalibrated)
                {
                    // The right view reads the right channel; the left and overlap views read the
                    // left.
                    _currStereoChan = _currStereoView == enStereoView.StereoRight ? enStereoChannel.Right : enStereoChannel.Left;
                    _visibleCameraIndex = _currStereoChan == enStereoChannel.Left ? _feedMgr.Feed.LeftCameraIndex : _feedMgr.Feed.RightCameraIndex;
                    Rectangle subImageDisplay = Rectangle.Empty;
                    Rectangle fadeImageDisplay = Rectangle.Empty;
                    Rectangle imageFullRect = new Rectangle(0, 0, _currWidth, _currHeight);
                    // Left and right views show the full frame and fade the region that overlaps
                    // the other camera; the overlap view shows only the right-on-left overlap
                    // taken from the left camera, with no fade rectangle.
                    switch (_currStereoView)
                    {
                        case enStereoView.StereoLeft:
                            subImageDisplay = imageFullRect;
                            fadeImageDisplay = _feedMgr.StereoOverlapRonL;
                            _visibleCameraIndex = _feedMgr.Feed.LeftCameraIndex;
                            break;

                        case enStereoView.StereoRight:
                            subImageDisplay = imageFullRect;
                            fadeImageDisplay = _feedMgr.StereoOverlapLonR;
                            _visibleCameraIndex = _feedMgr.Feed.RightCameraIndex;
                            break;

                        case enStereoView.StereoOverlap:
                            subImageDisplay = _feedMgr.StereoOverlapRonL;
                            _visibleCameraIndex = _feedMgr.Feed.LeftCameraIndex;
                            break;

                        default:
                            throw new Exception(SourceName + ".CurrentCameraChanged - Unrecognized stereo view");
                    }
                    _imageControl.SubImageDisplay = subImageDisplay;
                    _imageControl.FadeBeyondRect = fadeImageDisplay;
                    _imageControl.FadeBeyondSub = true;
                }
                else
                {
                    // Mono or uncalibrated stereo shows camera 0 full frame with no sub-image or
                    // fading.
                    _visibleCameraIndex = 0;
                    _imageControl.SubImageDisplay = System.Drawing.Rectangle.Empty;
                    _imageControl.FadeBeyondRect = System.Drawing.Rectangle.Empty;
                    _imageControl.FadeBeyondSub = false;
                }

                //ROIs and data collection are only allowed if it is mono or the overlapping bit when stereo
                if ((_feedMgr.Feed != null && _feedMgr.Feed.CamerasFound != 2) || (_currStereoView == enStereoView.StereoOverlap))
                {
                    // Reached when a feed exists with a camera count other than two, or the
                    // overlap view is selected; two cameras in the left or right view, or no feed
                    // outside the overlap view, hide ROIs and block creating or deleting them.
                    _imageControl.AnnotationContainer.UnhideAllROIs();
                    _imageControl.CanCreateROIs = true;
                    _imageControl.CanDeleteROIs = true;
                }
                else
                {
                    _imageControl.AnnotationContainer.HideAllROIs();
                    _imageControl.CanCreateROIs = false;
                    _imageControl.CanDeleteROIs = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called from base class to do the mechanism specific work of displaying the new camera frame
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="lwi"></param>
        public virtual void NewCameraImage(ushort width, ushort height, LightweightImage[] lwi)
        {
            throw new NotImplementedException();
        }

        public virtual void OnCameraFeedWarning(object sender, enPGFeedWarning warning, object details)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only shows a message; derived panes override this to react to a lost camera.
        /// </summary>
        public virtual void LostCamera(enAcquisitionState state)
        {
            MessageBox.Show(SourceName + ".LostCamera: Recovery attempts not yet implemented");
        }

        public virtual void UpdateStereoSettings()
        {
            throw new NotImplementedException();
        }

        #endregion IModalCameraPane interface




        #region frame display functions

        /* Take queued frames as they come in and move them from the live frame queue to be
         * displayed on _imageControl. This primarily performs the image amplification
         * and threshold application functions */
        //GPC_POINTGREY
        protected void FramesToLiveFeed()
        {
            // Marks the worker running and loops until cancel or disposal, sleeping 50 ms whenever
            // the queue is empty. Frames carrying packed Data are amplified and thresholded;
            // frames carrying a Bitmap are thresholded or copied; both reach _imageControl through
            // Invoke. An exception for one frame skips it, while one outside the per-frame handler
            // ends the loop and is shown in a message box.
            _liveFeedThreadCtl.Active = true;
            try
            {
                while (true)
                {
                    // IsDisposed is checked as well, so the thread ends once the control is
                    // disposed even if no cancel was requested.
                    if (_liveFeedThreadCtl.CancelRequested || this.IsDisposed)
                    {
                        break;
                    }

                    // Don't let the queue get long. Discard early frames if that happens
                    int qLength = _liveFeedQueue.Count;
                    if (qLength > 0)
                    {
                        ModalRawFrame discardFrm;
                        // Older frames are dequeued and their pooled buffers released, with a 5 ms
                        // sleep each, until one remains; frames arriving meanwhile extend the
                        // loop. Example: four queued frames release the first three and display
                        // the fourth.
                        while (_liveFeedQueue.Count > 1)
                        {
                            if (_liveFeedQueue.TryDequeue(out discardFrm))
                            {
                                BufferPool.Instance.ReleaseBuffer(discardFrm.Data);
                            }
                            Thread.Sleep(5);
                        }

                        ModalRawFrame frm;
                        if (_liveFeedQueue.TryDequeue(out frm))
                        {
                            try
                            {
                                // Packed frames: Data holds 12-bit packed samples whose size
                                // follows _currWidth and _currHeight.
                                if (frm.Data != null)
                                {
                                    ushort bits = 0;
                                    ushort[] dataValues = null;
                                    System.Drawing.Image colorImage = null;
                                    ushort[] grayscaleVals = null;
                                    bits = 12;
                                    byte[] ampBytes = null;

                                    // The 8-bit copy for the threshold editor and the
                                    // auto-threshold countdown share _lastDispLock with
                                    // UpdateThresholdIfNeeded and ImageControl_NeedThresholdImage;
                                    // the previous copy is released before it is replaced.
                                    lock (_lastDispLock)
                                    {
                                        if (_lastDispImage != null)
                                        {
                                            BufferPool.Instance.ReleaseBuffer(_lastDispImage);
                                        }
                                        _lastDispImage = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEightPooled(
                                            _currWidth, _currHeight, frm.Data);
                                        // Starting at 2, the first frame takes the counter to 1
                                        // and the second to 0, which triggers
                                        // PerformAutoThreshold; the third drops it to -1, where it
                                        // stays until set again.
                                        if (_tHoldUpdateNeeded >= 0)
                                        {
                                            if (--_tHoldUpdateNeeded == 0)
                                            {
                                                _imageControl.PerformAutoThreshold();
                                            }
                                        }
                                    }

                                    //fast routine to get values for sensor
                                    dataValues = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(_currWidth, _currHeight, frm.Data);

                                    // Do the amplification here and set the display image directly
                                    if (_feedMgr.Feed.CameraType == enCameraModel.Blackfly_BFLY_PGE_50S5C)
                                    {
                                        //amplification populates "colorImage"
                                        grayscaleVals = BufferPool.Instance.GetU16Buffer("acqGsv", dataValues.Length);
                                        // The camera type Blackfly_BFLY_PGE_50S5C gets a color
                                        // frame built from the 16-bit samples, with grayscaleVals
                                        // filled alongside; other types get thresholded 8-bit
                                        // bytes that replace frm.Data.
                                        colorImage = QUAVIREX.Calculations.AmplificationUtility.CalculateAmplifiedFrameColor(_currWidth, _currHeight,
                                            dataValues, null, 0, 0, _thresholdLow, _thresholdHigh, enFrameOrientation.Normal, grayscaleVals);
                                    }
                                    else
                                    {
                                        //returns amplified bytes to ampBytes
                                        ampBytes = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEightPooled(_currWidth, _currHeight, frm.Data, _thresholdLow, _thresholdHigh);
                                        // The packed buffer is returned once the amplified bytes
                                        // exist, and frm.Data now holds the amplified buffer that
                                        // SetImage receives.
                                        BufferPool.Instance.ReleaseBuffer(frm.Data); //no longer needed
                                        frm.Data = ampBytes;
                                    }

                                    if (colorImage != null || frm.Data != null)
                                    {
                                        if (colorImage != null)
                                        {
                                            // SetImage runs on the UI thread through Invoke, which
                                            // blocks this worker until it returns; only then are
                                            // the sample and packed buffers released.
                                            this.Invoke(new Action(() =>
                                            {
                                                _imageControl.SetImage(null, null, colorImage, 12,
                                                    grayscaleVals,
                                                    _frameOrientation);
                                            }));
                                            BufferPool.Instance.ReleaseBuffer(dataValues);

                                            BufferPool.Instance.ReleaseBuffer(frm.Data); //no longer needed
                                        }
                                        else
                                        {
                                            this.Invoke(new Action(() =>
                                            {
                                                _imageControl.SetImage(null, null, frm.Data, _currWidth, _currHeight, bits, dataValues, _frameOrientation);
                                            }));
                                        }
                                    }
                                }
                                else if (frm.Image != null)
                                {
                                    try
                                    {
                                        Bitmap bmp = null;
                                        // Bitmap frames: a range narrower than full means
                                        // thresholding is applied; full range means a plain copy.
                                        if (_thresholdLow != ThresholdMapping.THRESHOLD_MIN || _thresholdHigh != ThresholdMapping.THRESHOLD_MAX)
                                        {
                                            ushort width = (ushort)frm.Image.Width;
                                            ushort height = (ushort)frm.Image.Height;

                                            byte[] src = ImageFileAccess.BitmapToByteArray((System.Drawing.Bitmap)frm.Image);
                                            // calculate bytes per pixel
                                            int bpp = src.Length / (width * height);

                                            // Thresholding runs only when BitmapToByteArray
                                            // returns exactly one byte per pixel; otherwise bmp
                                            // stays null. Example: 640×480 with 307200 bytes
                                            // qualifies, while 1228800 bytes for the same size
                                            // does not.
                                            if (src.Length == width * height)
                                            {
                                                // Build bitmaps
                                                ImageFileAccess.BuildBitmap(width, height, src).Dispose();

                                                // Threshold image
                                                byte[] destb = LorraRex.Convert.ConvertImageData.ThresholdBytesEightToBytesEight(width, height, src, _thresholdLow, _thresholdHigh);
                                                Bitmap bm = ImageFileAccess.BuildBitmap(width, height, destb);

                                                bmp = bm;
                                            }
                                        }
                                        else
                                        {
                                            // The frame is drawn into a new 32-bit ARGB bitmap so
                                            // the display receives its own bitmap rather than the
                                            // frame's image object.
                                            bmp = new Bitmap(frm.Image.Width, frm.Image.Height, PixelFormat.Format32bppArgb);
                                            using (Graphics g = Graphics.FromImage(bmp))
                                            {
                                                g.DrawImage(frm.Image, new Rectangle(0, 0, bmp.Width, bmp.Height));
                                            }
                                        }

                                        try
                                        {
                                            // ObjectDisposedException from Invoke is ignored,
                                            // covering a control disposed while the frame was
                                            // being prepared.
                                            Invoke(new Action(() =>
                                            {
                                                _imageControl.SetImage(null, null, bmp, _frameOrientation);
                                            }));
                                        }
                                        catch (System.ObjectDisposedException) { }

                                        // The overlay for bitmap frames is rebuilt from the
                                        // frame's original image at most once per
                                        // SAT_OVLY_UPDATE_INTERVAL (250 ms); the timestamp
                                        // advances even when saturation display is off.
                                        TimeSpan sinceUpdate = new TimeSpan(DateTime.Now.Ticks - _saturationUpdateTime.Ticks);
                                        if (sinceUpdate.TotalMilliseconds > SAT_OVLY_UPDATE_INTERVAL)
                                        {
                                            if (_imageControl.SaturationEnabled)
                                            {
                                                // Use last image to set overlay
                                                Bitmap satBmp = SaturationHelper.EvaluateSaturation((Bitmap)frm.Image);
                                                _imageControl.SetSaturationOverlay(satBmp, _frameOrientation);
                                            }
                                            _saturationUpdateTime = DateTime.Now;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Trace.WriteLine("FastecAcqForm.DisplayLiveImages - Exception:  " + ex.ToString());
                                    }

                                    // Bitmap frames have no packed copy for the threshold editor,
                                    // so the old copy is released and cleared.
                                    lock (_lastDispLock)
                                    {
                                        if (_lastDispImage != null)
                                        {
                                            BufferPool.Instance.ReleaseBuffer(_lastDispImage);
                                        }
                                        _lastDispImage = null;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // A failing frame is skipped and the loop moves on to the next
                                // one.
                                continue;
                            }
                        }
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is stored in the control block so the exit code below can report
                // it.
                _liveFeedThreadCtl.Error = ex;
            }

            // Thread exit stuff
            if (_liveFeedThreadCtl.Error != null)
            {
                // The error is shown on the UI thread with this control as owner.
                Invoke(new Action(() =>
                {
                    //set error status and return
                    MessageBox.Show(this, _liveFeedThreadCtl.Error.Message, "Error in Content_CameraBase.FramesToLiveFeed");
                }));
            }
            else if (_liveFeedThreadCtl.CancelRequested)
            {
                // Thread canceled - make sure we have no errors
            }

            // Clearing both flags lets StartImageThreads start a new worker later; FlushQueues
            // then returns the buffers of frames still waiting in both queues.
            _liveFeedThreadCtl.Active = false;
            _liveFeedThreadCtl.CancelRequested = false;

            FlushQueues();
        }

        /// <summary>
        /// Builds saturation overlays from the newest frame in _satOvlyQueue, sleeping 50 ms when
        /// it is empty and stopping when cancel is requested. Packed frames are unpacked to 16-bit
        /// words, converted to 8-bit and evaluated against 255, regardless of SaturationEnabled;
        /// bitmap frames are evaluated directly, but only while saturation display is enabled.
        /// Errors end the loop and are shown in a message box.
        /// </summary>
        protected void FramesToSatOvly()
        {
            _satOvlyThreadCtl.Active = true;
            try
            {
                while (true)
                {
                    if (_satOvlyThreadCtl.CancelRequested)
                    {
                        break;
                    }

                    // Don't let the queue get long. Discard early frames if that happens
                    int qLength = _satOvlyQueue.Count;
                    if (qLength > 0)
                    {
                        ModalRawFrame discardFrm;
                        // Same trimming as the live worker: older frames and their buffers are
                        // released until only the newest remains.
                        while (_satOvlyQueue.Count > 1)
                        {
                            if (_satOvlyQueue.TryDequeue(out discardFrm))
                            {
                                BufferPool.Instance.ReleaseBuffer(discardFrm.Data);
                            }
                            Thread.Sleep(5);
                        }

                        ModalRawFrame frm;
                        if (_satOvlyQueue.TryDequeue(out frm))
                        {
                            if (frm.Data != null) //Sierra is Data (12-bit packed)
                            {
                                ushort[] dataValues = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToWordsSixteenPooled(_currWidth, _currHeight, frm.Data);
                                // For Blackfly_BFLY_PGE_50S5C the Bayer-pattern samples are
                                // collapsed to 16-bit grayscale first; the original buffer is
                                // released and dataValues then refers to the grayscale buffer,
                                // which the later release returns.
                                if (_feedMgr.Feed.CameraType == enCameraModel.Blackfly_BFLY_PGE_50S5C)
                                {
                                    //need to handle packet differently - green is all even and odd, represented in each separate channel
                                    //for now, convert to gray and let saturation rotine perform scaling
                                    ushort[] grayscaleVals = BufferPool.Instance.GetU16Buffer("acqGsv", dataValues.Length);
                                    LorraRex.ConvertImage.ConvertBayerImageData.ConvertBayerWordsSixteenToGrayscaleSixteen(_currWidth, _currHeight, 0, dataValues, grayscaleVals);
                                    BufferPool.Instance.ReleaseBuffer(dataValues);
                                    dataValues = grayscaleVals;
                                }

                                // The 8-bit bytes are wrapped in a temporary bitmap that is
                                // disposed once the overlay exists; the 8-bit, sample and packed
                                // buffers are then returned to the pool.
                                byte[] lastDisp = LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesEightPooled(_currWidth, _currHeight, dataValues);

                                Bitmap lastBmp = ImageFileAccess.BuildBitmap(_currWidth, _currHeight, lastDisp);
                                Bitmap satBmp = SaturationHelper.EvaluateSaturation(lastBmp, 255);
                                lastBmp.Dispose();
                                _imageControl.SetSaturationOverlay(satBmp, _frameOrientation);

                                BufferPool.Instance.ReleaseBuffer(lastDisp);
                                BufferPool.Instance.ReleaseBuffer(dataValues);
                                BufferPool.Instance.ReleaseBuffer(frm.Data);
                            }
                            else if (_imageControl.SaturationEnabled)
                            {
                                // Use last image to set overlay
                                Bitmap satBmp = SaturationHelper.EvaluateSaturation((Bitmap)frm.Image);
                                _imageControl.SetSaturationOverlay(satBmp, _frameOrientation);
                                //No release
                            }
                        }
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }
                }
            }
            catch (Exception ex)
            {
                _satOvlyThreadCtl.Error = ex;
            }

            // Thread exit stuff
            if (_satOvlyThreadCtl.Error != null)
            {
                Invoke(new Action(() =>
                {
                    //set error status and return
                    MessageBox.Show(this, _satOvlyThreadCtl.Error.Message, "Error in Content_CameraBase.FramesToSatOvly");
                }));
            }
            else if (_satOvlyThreadCtl.CancelRequested)
            {
                // Thread canceled - make sure we have no errors
            }

            // As in FramesToLiveFeed the flags are cleared for a restart; only the saturation
            // queue is drained here, releasing each remaining frame's buffer and retrying after 5
            // ms when TryDequeue returns false.
            _satOvlyThreadCtl.Active = false;
            _satOvlyThreadCtl.CancelRequested = false;

            while (_satOvlyQueue.Count > 0)
            {
                ModalRawFrame dequeueFrm;
                if (!_satOvlyQueue.TryDequeue(out dequeueFrm))
                {
                    Thread.Sleep(5);
                }
                else
                {
                    BufferPool.Instance.ReleaseBuffer(dequeueFrm.Data);
                }
            }
        }

        /// <summary>
        /// Detaches the handler and drops the reference so a later report can open a new popup;
        /// neither switch has a branch that does anything.
        /// </summary>
        private void _badDataPopup_FormClosed(object sender, FormClosedEventArgs e)
        {
            switch (_badDataPopup.DialogResult)
            {
                case DialogResult.Cancel:
                default:
                    break;

                case DialogResult.OK:
                    break;
            }

            switch (e.CloseReason)
            {
                default:
                    break;
            }
            _badDataPopup.FormClosed -= _badDataPopup_FormClosed;
            _badDataPopup = null;
        }

        #endregion frame display functions




        #region updating helper functions

        //GPC_POINTGREY
        protected void PauseFeed()
        {
            // Stops the feed's grab loop; the PG size change pairs this with ResumeFeed.
            _feedMgr.Feed.StopGrabLoop();
        }

        //GPC_POINTGREY
        protected void ResumeFeed()
        {
            // A failed ActivateFeed shows a message but does not throw, so the caller carries on.
            if (!_feedMgr.Feed.ActivateFeed())
            {
                MessageBox.Show(this.SourceName + ".ResumeFeed - _feedMgr.Feed.ActivateFeed failure");
            }
        }

        /// <summary>
        /// Applies a brightness percentage through the EFS shutter range. Values outside 0–100 show
        /// ID_EfsShutterError and return false without touching the camera. Otherwise the
        /// percentage becomes a shutter time; within 0.00001 of the current shutter it returns true
        /// early, skipping the threshold and stereo resets. Example: range 0.1 to 1.8 at 50% gives
        /// 0.95. Exceptions are rethrown wrapped with SourceName and the original text.
        /// </summary>
        protected bool SetEfsShutterPercent(float pct)
        {
            try
            {
                if ((pct < 0.0f) || (pct > 100.0f))
                {
                    MessageBox.Show(this, QUAVIREX.Shared.Controls.Properties.Resources.ID_EfsShutterError);
                    pct = EfsShutterToPercent(_cameraProps.Shutter);
                    return false;
                }

                float shutter = EfsPercentToShutter(pct);
                if (Math.Abs(shutter - _cameraProps.Shutter) < 0.00001F)
                {
                    return true;
                }
                _cameraProps.Shutter = shutter;

                _feedMgr.Feed.UpdateCameraShutter(_cameraProps.Shutter);
            }
            catch (Exception ex)
            {
                throw new Exception(SourceName + ".SetEfsShutterPercent - Exception:" + Environment.NewLine + ex.ToString());
            }
            // After a real change, an auto-threshold is scheduled and the stereo pair dropped so
            // both follow the new exposure.
            UpdateThresholdIfNeeded();
            ResetCurrStPair();
            return true;
        }

        /// <summary>
        /// Like SetEfsShutterPercent but based on the properties' own ShutterPercentage, compared
        /// exactly; after the percentage is assigned, the Shutter value read back from _cameraProps
        /// is what goes to the camera.
        /// </summary>
        protected bool SetShutterPercent(float pct)
        {
            try
            {
                if (pct < 0f || pct > 100f)
                {
                    MessageBox.Show(this, QUAVIREX.Shared.Controls.Properties.Resources.ID_EfsShutterError);
                    pct = _cameraProps.ShutterPercentage;
                    return false;
                }

                if (pct == _cameraProps.ShutterPercentage)
                {
                    return true;
                }
                _cameraProps.ShutterPercentage = pct;

                _feedMgr.Feed.UpdateCameraShutter(_cameraProps.Shutter);
            }
            catch (Exception ex)
            {
                throw new Exception(SourceName + ".SetShutterPercent - Exception:" + Environment.NewLine + ex.ToString());
            }
            UpdateThresholdIfNeeded();
            ResetCurrStPair();
            return true;
        }

        /// <summary>
        /// Recomputes the EFS limits only when the frame height differs from the cached one;
        /// without a chosen frame size nothing happens, and without camera properties the cache
        /// stays as it is. The maximum grows linearly with height: 200 rows gives 0.9 × 2.0 = 1.8,
        /// and 400 rows gives 0.9 × (2.0 + 1.2) = 2.88; the minimum is the camera's ShutterMin.
        /// </summary>
        protected void GetEfsShutterRange()
        {
            if (_currMfs == null) return;

            if ((_cameraProps != null) && (_efsCalcHeight != _currMfs.Height))
            {
                _efsCalcHeight = _currMfs.Height;
                _efsShutterMax = 0.9f * (2.0F + 0.006f * (_efsCalcHeight - 200));
                _efsShutterMin = _cameraProps.ShutterMin;
            }
        }

        protected void GetEfsShutterLimits(out float min, out float max)
        {
            GetEfsShutterRange();
            min = _efsShutterMin;
            max = _efsShutterMax;
        }

        /// <summary>
        /// Linear map of a shutter time onto 0–100 inside the EFS range, clamped at both ends.
        /// Example: range 0.1 to 1.8 and shutter 0.95 give 100 × 0.85 / 1.7 = 50, while 2.0 clamps
        /// to 100.
        /// </summary>
        protected float EfsShutterToPercent(float shutter)
        {
            GetEfsShutterRange();
            float pct = 100.0F * (shutter - _efsShutterMin) / (_efsShutterMax - _efsShutterMin);
            if (pct < 0.0f) pct = 0.0f;
            if (pct > 100.0f) pct = 100.0f;

            return pct;
        }

        /// <summary>
        /// Inverse of EfsShutterToPercent, clamped to the range: 25% of 0.1..1.8 gives 0.1 + 0.25 ×
        /// 1.7 = 0.525.
        /// </summary>
        protected float EfsPercentToShutter(float percent)
        {
            GetEfsShutterRange();

            float shutter = _efsShutterMin + (percent / 100.0f) * (_efsShutterMax - _efsShutterMin);
            if (shutter < _efsShutterMin) shutter = _efsShutterMin;
            if (shutter > _efsShutterMax) shutter = _efsShutterMax;

            return shutter;
        }

        /// <summary>
        /// Pushes the project's acquisition settings to the active feed, choosing PG, then F, then
        /// MA. The PG path runs on the calling thread and calls CompletionCallback before
        /// returning; the F and MA paths return at once and call it from a background thread when
        /// finished. With no typed feed, or a missing feed or camera properties, the callback is
        /// not called.
        /// </summary>
        protected void UpdateCamerasForProject(SimpleCallbackDelegate CompletionCallback, bool fmaxOnly = false)
        {
            if (_feedMgr.FeedPG != null)
            {
                UpdateCamerasForProjectPG(CompletionCallback, fmaxOnly);
            }
            else if (_feedMgr.FeedF != null)
            {
                UpdateCamerasForProjectF(CompletionCallback, fmaxOnly);
            }
            else if (_feedMgr.FeedMA != null)
            {
                UpdateCamerasForProjectMA(CompletionCallback, fmaxOnly);
            }
        }


        #region IrisMA

        /// <summary>
        /// Reads camera 0 properties, then runs DoUpdateCamerasForProjectMA followed by the
        /// callback on a new background thread; fmaxOnly reaches that thread through
        /// _updateCamerasMA_fmaxOnly.
        /// </summary>
        protected void UpdateCamerasForProjectMA(SimpleCallbackDelegate CompletionCallback, bool fmaxOnly = false)
        {
            if (_feedMgr.Feed == null)
            {
                return;
            }

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            if (_cameraProps == null)
            {
                return;
            }

            _updateCamerasMA_fmaxOnly = fmaxOnly;
            new Thread(() =>
            {
                DoUpdateCamerasForProjectMA();
                CompletionCallback();
            })
            {
                IsBackground = true
            }.Start();
        }

        /// <summary>
        /// Runs on the background thread. Each setting is read from the camera when its cached
        /// value is not valid and changed only when it differs; changes go through the Do*MA
        /// methods, which show a modal dialog through Invoke, so this thread waits for each one.
        /// Analog gain is applied only for an fmaxOnly update, while 12-bit depth and no binning
        /// are enforced on every run.
        /// </summary>
        private void DoUpdateCamerasForProjectMA()
        {
            MelvaLia.IrisHSShim shim = _feedMgr.FeedMA.Shim;

            if (_updateCamerasMA_fmaxOnly)
            {
                if (!shim.CameraInfo.AnalogGainSettingValid)
                {
                    shim.GetAnalogGainSetting();
                }
               enAnalogGain reqAnologGain = (enAnalogGain)_project.ModalTemplate.AcquisitionProperties.AnalogGain;
                if (reqAnologGain != shim.CameraInfo.AnalogGain)
                {
                    DoSetAnalogGainMA(reqAnologGain);
                }
            }

            if (!shim.CameraInfo.BitDepthSettingValid)
            {
                shim.GetBitDepthSetting();
            }
            if (shim.CameraInfo.BitDepth != enImageFormat.Twelve_bit)
            {
                DoSetBitDepthMA(enImageFormat.Twelve_bit);
            }

            if (!shim.CameraInfo.BinningSettingValid)
            {
                shim.GetBinningSetting();
            }
            if (shim.CameraInfo.Binning != enBinning.none)
            {
                DoSetBinningMA(enBinning.none);
            }

            // Relative difference check: actual 98 against requested 100 differs by 2%, so 98 is
            // used; actual 90 differs by 10%, over the 5% limit, so the requested 100 is used.
            double frequency = _project.ActualFramerate;
            if (Math.Abs((_project.ActualFramerate - _project.RequestedFramerate) / _project.RequestedFramerate) > 0.05)
            {
                frequency = _project.RequestedFramerate;
            }

            // The chosen rate selects the frame size, which later supplies
            // _requestedImageRectangle and the EFS shutter range.
            _currMfs = ModalFrameSize.BestModalFrameSize(_logger, frequency, _project, _feedMgr.MinimumStereoImageWidth, _feedMgr.IsSlowMA);

            // Derived panes get ModalFramerateUpdate after the new frame size is chosen and before
            // it is applied.
            ModalFramerateUpdate();
            LogCurrentCapturePropsMA(".DoUpdateCamerasForProjectMA - before HandleSizeRateShutterChange");
            // fmaxOnly passes -1 so the current exposure is kept; a full update applies the
            // template's brightness percentage.
            if (_updateCamerasMA_fmaxOnly)
            {
                HandleSizeRateShutterChangeMA((float)frequency, -1.0F);
            }
            else
            {
                HandleSizeRateShutterChangeMA((float)frequency, (float)_project.ModalTemplate.AcquisitionProperties.BrightnessPercent);
            }
            LogCurrentCapturePropsMA(".DoUpdateCamerasForProjectMA - after HandleSizeRateShutterChange");
        }

        /// <summary>
        /// Empty hook called after _currMfs is chosen in each camera update path.
        /// </summary>
        protected virtual void ModalFramerateUpdate()
        {
        }

        /// <summary>
        /// Refreshes the MA shim's current settings and re-reads camera 0 properties into
        /// _cameraProps.
        /// </summary>
        private void LogCurrentCapturePropsMA(string heading)
        {
            if (_feedMgr.FeedMA == null)
            {
                return;
            }

            MelvaLia.IrisHSShim shim = _feedMgr.FeedMA.Shim;
            shim.CurrentSettings();

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
        }

        #endregion IrisMA




        #region Fastec

        /// <summary>
        /// F counterpart of UpdateCamerasForProjectMA with the same early returns, background
        /// thread and callback order.
        /// </summary>
        protected void UpdateCamerasForProjectF(SimpleCallbackDelegate CompletionCallback, bool fmaxOnly = false)
        {
            if (_feedMgr.Feed == null)
            {
                return;
            }

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            if (_cameraProps == null)
            {
                return;
            }

            _updateCamerasF_fmaxOnly = fmaxOnly;
            new Thread(() =>
            {
                DoUpdateCamerasForProjectF();
                CompletionCallback();
            })
            {
                IsBackground = true
            }.Start();
        }

        /// <summary>
        /// Each camera write is followed by WaitForFOpCompletion so the next write starts after the
        /// camera stops reconfiguring. Analog gain is set only for fmaxOnly updates, the 12-bit
        /// format is written on every run, and the rate choice, frame-size selection and brightness
        /// handling match the MA path.
        /// </summary>
        private void DoUpdateCamerasForProjectF()
        {
            if (_updateCamerasF_fmaxOnly)
            {
                _feedMgr.Feed.UpdateCameraAnalogGain((enAnalogGain)_project.ModalTemplate.AcquisitionProperties.AnalogGain);
                WaitForFOpCompletion(".DoUpdateCamerasForProjectF -  after _feedMgr.Feed.UpdateCameraAnalogGain");
            }

            _feedMgr.Feed.UpdateCameraImageFormat(enImageFormat.Twelve_bit);
            WaitForFOpCompletion(".DoUpdateCamerasForProjectF -  after _feedMgr.Feed.UpdateCameraImageFormat");

            double frequency = _project.ActualFramerate;
            if (Math.Abs((_project.ActualFramerate - _project.RequestedFramerate) / _project.RequestedFramerate) > 0.05)
            {
                //prefer project requested when values differ noticeably
                frequency = _project.RequestedFramerate;
            }

            _currMfs = ModalFrameSize.BestModalFrameSize(_logger, frequency, _project, _feedMgr.MinimumStereoImageWidth, _feedMgr.IsSlowMA);

            ModalFramerateUpdate();
            LogCurrentCapturePropsF(".DoUpdateCamerasForProjectF - before HandleSizeRateShutterChangeF");
            if (_updateCamerasF_fmaxOnly)
            {
                HandleSizeRateShutterChangeF((float)frequency, -1.0F);
            }
            else
            {
                HandleSizeRateShutterChangeF((float)frequency, (float)_project.ModalTemplate.AcquisitionProperties.BrightnessPercent);
            }
            WaitForFOpCompletion(".DoUpdateCamerasForProjectF - after HandleSizeRateShutterChangeF");
            LogCurrentCapturePropsF(".DoUpdateCamerasForProjectF - after HandleSizeRateShutterChangeF");
        }

        // Set above must take effect before the following set commands.
        // Add a small operation in order to avoid potential hangups later
        protected void WaitForFOpCompletion(string label)
        {
            // Sleeps 50 ms, then polls every 100 ms while Properties.Reconfiguring is true,
            // stopping after 10,000 ms counted in 100 ms steps, so the wait lasts at most about
            // 10.05 s and reports nothing on timeout.
            Thread.Sleep(50);
            for (int ticks = 0; _feedMgr.FeedF.Properties.Reconfiguring && ticks < 10 * 1000; ticks += 100)
            {
                Thread.Sleep(100);
            }
        }

        private void LogCurrentCapturePropsF(string heading)
        {
            FastecModalFeed feedF = _feedMgr.FeedF;
        }

        #endregion Fastec




        #region PointGrey

        /// <summary>
        /// Runs on the calling thread, unlike the F and MA variants. A full update applies gain:
        /// the template gain percent when the feed supports gain, else the template analog gain
        /// mapped to the feed's enum, with unknown values treated as off. It then forces 12-bit
        /// format, picks rate and frame size as the other paths do, applies them through
        /// HandleSizeRateShutterChange, refreshes _cameraProps and calls the callback; the
        /// brightness percentage is passed even for fmaxOnly.
        /// </summary>
        protected void UpdateCamerasForProjectPG(SimpleCallbackDelegate CompletionCallback, bool fmaxOnly = false)
        {
            if (_feedMgr.Feed == null)
            {
                return;
            }
            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            if (_cameraProps == null)
            {
                return;
            }

            double frm_freq;

            if (!fmaxOnly)
            {
                if (_feedMgr.Feed.GainSupported)
                {
                    double gainVal = _project.ModalTemplate.AcquisitionProperties.GainPercent;
                    // Gain is written only when it differs from the camera's current value.
                    if (gainVal != _cameraProps.Gain)
                    {
                        _feedMgr.Feed.UpdateCameraGain((float)gainVal);
                    }
                }
                else if (_feedMgr.Feed.AnalogGainSupported)
                {
                    AnalogGain ag = _project.ModalTemplate.AcquisitionProperties.AnalogGain;
                    enAnalogGain pg_ga;
                    switch (ag)
                    {
                        case AnalogGain.off:
                            pg_ga = enAnalogGain.off;
                            break;

                        case AnalogGain.GainOne:
                            pg_ga = enAnalogGain.GainOne;
                            break;

                        case AnalogGain.GainTwo:
                            pg_ga = enAnalogGain.GainTwo;
                            break;

                        default:
                            pg_ga = enAnalogGain.off;
                            break;
                    }
                    if (_cameraProps.AnalogGain != pg_ga)
                    {
                        _feedMgr.Feed.UpdateCameraAnalogGain(pg_ga);
                    }
                }
            }

            if (_cameraProps.ImageFormat != enImageFormat.Twelve_bit)
            {
                _feedMgr.Feed.UpdateCameraImageFormat(enImageFormat.Twelve_bit);
            }

            frm_freq = _project.ActualFramerate;
            if (Math.Abs((_project.ActualFramerate - _project.RequestedFramerate) / _project.RequestedFramerate) > 0.05)
            {
                //prefer project requested when values differ noticeably
                frm_freq = _project.RequestedFramerate;
            }

            _currMfs = ModalFrameSize.BestModalFrameSize(_logger, frm_freq, _project, _feedMgr.MinimumStereoImageWidth, _feedMgr.IsSlowMA);

            ModalFramerateUpdate();
            HandleSizeRateShutterChange((float)frm_freq, (float)_project.ModalTemplate.AcquisitionProperties.BrightnessPercent);

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            CompletionCallback();
        }

        /// <summary>
        /// Empties both queues and returns each frame's Data buffer to BufferPool without disposing
        /// frame images. A failed TryDequeue while the count is positive waits 5 ms and retries; a
        /// null queue is skipped.
        /// </summary>
        protected void FlushQueues()
        {
            //Clear live feed queue without disposing of images
            while (_liveFeedQueue != null && _liveFeedQueue.Count > 0)
            {
                ModalRawFrame frm;
                if (!_liveFeedQueue.TryDequeue(out frm))
                {
                    Thread.Sleep(5);
                }
                else
                {
                    BufferPool.Instance.ReleaseBuffer(frm.Data);
                }
            }
            //Clear saturation queue without disposing of images
            while (_satOvlyQueue != null && _satOvlyQueue.Count > 0)
            {
                ModalRawFrame frm;
                if (!_satOvlyQueue.TryDequeue(out frm))
                {
                    Thread.Sleep(5);
                }
                else
                {
                    BufferPool.Instance.ReleaseBuffer(frm.Data);
                }
            }
        }

        #endregion PointGrey

        #endregion updating helper functions




        #region size/rate/brightness change update prep

        /// <summary>
        /// Dispatcher for size, rate and exposure changes: it needs a feed and camera 0 properties,
        /// then hands off to the PG, F or MA routine in that priority and throws when none of the
        /// three feeds exists. The defaults are rate 0 and brightness -1, where -1 keeps the
        /// current exposure.
        /// </summary>
        protected void HandleSizeRateShutterChange(float reqFramerate = 0f, float reqBrightPct = -1F)
        {
            if (_feedMgr.Feed == null)
            {
                return;
            }

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            if (_cameraProps == null)
            {
                return;
            }

            if (_feedMgr.FeedPG != null)
            {
                HandleSizeRateShutterChangePG(reqFramerate, reqBrightPct);
            }
            else if (_feedMgr.FeedF != null)
            {
                HandleSizeRateShutterChangeF(reqFramerate, reqBrightPct);
            }
            else if (_feedMgr.FeedMA != null)
            {
                HandleSizeRateShutterChangeMA(reqFramerate, reqBrightPct);
            }
            else
            {
                throw new Exception("HandleSizeRateShutterChange - unsupported feed type");
            }
        }
        #region IrisMA

        /// <summary>
        /// Stages the requested rectangle, rate and brightness in fields and applies them
        /// synchronously through OnUpdatingDialogSizeRateShutterMA; the shutter read before any
        /// change goes into _preSRSreqShutterVal. Without a chosen frame size the previously staged
        /// rectangle stays.
        /// </summary>
        protected void HandleSizeRateShutterChangeMA(float reqFramerate = 0f, float reqBrightPct = -1F)
        {
            if (_feedMgr.FeedMA == null)
            {
                return;
            }

            MelvaLia.IrisHSShim shim = _feedMgr.FeedMA.Shim;
            shim.CurrentSettings();

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            if (_cameraProps == null)
            {
                return;
            }

            _preSRSreqShutterVal = _cameraProps.Shutter;

            if (_currMfs != null)
            {
                _requestedImageRectangle = _currMfs.Rectangle;
            }

            // Rates are rounded up, so 29.3 becomes 30. The brightness rule that follows keeps -1
            // as preserve and keeps values above 0.0005; 0, tiny values and other negatives become
            // 50, so both 0 and -5 request 50%.
            _requestedFramerate = (float)Math.Ceiling(reqFramerate);

            // in this function below -1 is code for value preservation
            //     0 to 100 is a percentage
            _requestedBrightnessPerCent = (reqBrightPct == -1F || reqBrightPct > 0.0005) ? reqBrightPct : 50F;

            OnUpdatingDialogSizeRateShutterMA();

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
        }

        /// <summary>
        /// Applies the staged values in the order size, rate, exposure, refreshing shim settings
        /// and _cameraProps after each write. If the new rectangle has more pixels than the current
        /// one and a rate is requested, the rate is also set before the size: 640×480 (307200) to
        /// 1280×1024 (1310720) sets the rate first. The rectangle is skipped when empty or
        /// unchanged, and the rate only when it is positive and already equals the camera's.
        /// </summary>
        protected void OnUpdatingDialogSizeRateShutterMA()
        {
            MelvaLia.IrisHSShim shim = _feedMgr.FeedMA.Shim;
            shim.CurrentSettings();

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            if (_cameraProps == null)
            {
                return;
            }
            LogCurrentCapturePropsMA(".OnUpdatingDialogSizeRateShutterMA - initial settings update");

            //trigger resize to avoid color removal with 8-bit changes
            if (_requestedImageRectangle.IsEmpty || _requestedImageRectangle == _cameraProps.ImageRectangle)
            {
            }
            else
            {
                int actualFrameSize = _cameraProps.Width * _cameraProps.Height;
                int minFrameSize = _requestedImageRectangle.Width * _requestedImageRectangle.Height;
                if (minFrameSize > actualFrameSize && _requestedFramerate > 0f)
                {
                    shim.SetFramerate(_requestedFramerate);
                    shim.CurrentSettings();
                    _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
                    LogCurrentCapturePropsMA(".OnUpdatingDialogSizeRateShutterMA - after setting frame rate");
                }

                shim.SetImageRectangle(_requestedImageRectangle);
                shim.CurrentSettings();
                _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
                LogCurrentCapturePropsMA(".OnUpdatingDialogSizeRateShutterMA - after setting frame size");
            }

            if ((_requestedFramerate > 0f) && (_requestedFramerate == shim.CameraInfo.Framerate))
            {
            }
            else
            {
                shim.SetFramerate(_requestedFramerate);
                shim.CurrentSettings();
                _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
                LogCurrentCapturePropsMA(".OnUpdatingDialogSizeRateShutterMA - after setting frame rate");
            }

            // a requested percentage sets a new exposure; otherwise the original exposure value is preserved
            float requestedExposure = -1F;
            bool preserveExposure;
            // A percentage of 0 or more is compared with the camera's brightness percentage and
            // converted to a shutter value only when different; -1 restores the shutter captured
            // before the size and rate writes if they moved it. The value is rounded to a whole
            // number for SetShutterSpeed.
            if (_requestedBrightnessPerCent >= 0)
            {
                // new percentage specified
                preserveExposure = (_requestedBrightnessPerCent == shim.CameraInfo.BrightnessPercentage);
                if (!preserveExposure)
                {
                    requestedExposure = ShutterPercentToValueMA(_requestedBrightnessPerCent);
                }
            }
            else
            {
                // this is only used for the config camera popup
                preserveExposure = (_preSRSreqShutterVal == _cameraProps.Shutter);
                if (!preserveExposure)
                {
                    requestedExposure = _preSRSreqShutterVal;
                }
            }

            if (!preserveExposure)
            {
                shim.SetShutterSpeed((int)Math.Round(requestedExposure));

                shim.CurrentSettings();
                _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
                LogCurrentCapturePropsMA(".OnUpdatingDialogSizeRateShutterMA - after setting shutter");
            }

            // Marks that the display must resize for the new frame.
            _triggerResize = true;
        }

        /// <summary>
        /// Maps an MA shutter value onto 0–100 between the camera's minimum and maximum shutter,
        /// clamped. Example: limits 10 and 1010 with value 510 give 50. Throws when there is no MA
        /// feed.
        /// </summary>
        public float ShutterValueToPercentMA(float shutterValue)
        {
            if (_feedMgr == null || _feedMgr.FeedMA == null)
            {
                throw new Exception(SourceName + ".ShutterValueToPercentMA called with null feed");
            }

            MelvaLia.IrisHSShim shim = _feedMgr.FeedMA.Shim;
            float pct = 100.0F * (shutterValue - shim.CameraInfo.MinimumShutter) / ((float)shim.CameraInfo.MaximumShutter - (float)shim.CameraInfo.MinimumShutter);
            if (pct < 0.0f)
            {
                pct = 0.0f;
            }
            if (pct > 100.0f)
            {
                pct = 100.0f;
            }

            return pct;
        }

        /// <summary>
        /// Inverse of ShutterValueToPercentMA with the percentage clamped first: 50 gives 510 for
        /// limits 10 and 1010, and 150 is treated as 100, giving 1010.
        /// </summary>
        public float ShutterPercentToValueMA(float shutterPercent)
        {
            if (_feedMgr == null || _feedMgr.FeedMA == null)
            {
                throw new Exception(SourceName + ".ShutterPercentToValueMA called with null feed");
            }
            MelvaLia.IrisHSShim shim = _feedMgr.FeedMA.Shim;

            float percent = shutterPercent;
            if (percent < 0) percent = 0;
            if (percent > 100) percent = 100;

            float value = ((percent / 100.0F) * ((float)shim.CameraInfo.MaximumShutter - (float)shim.CameraInfo.MinimumShutter)) + (float)shim.CameraInfo.MinimumShutter;

            return value;
        }

        #endregion IrisMA




        #region Fastec

        /// <summary>
        /// F counterpart of HandleSizeRateShutterChangeMA with the same rounding and brightness
        /// rules, applying through OnUpdatingDialogSizeRateShutterF.
        /// </summary>
        protected void HandleSizeRateShutterChangeF(float reqFramerate = 0f, float reqBrightPct = -1F)
        {
            if (_feedMgr.FeedF == null)
            {
                return;
            }

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            if (_cameraProps == null)
            {
                return;
            }

            _preSRSreqShutterVal = _cameraProps.Shutter;

            if (_currMfs != null)
            {
                _requestedImageRectangle = _currMfs.Rectangle;
            }

            _requestedFramerate = (float)Math.Ceiling(reqFramerate);

            // in this function below -1 is code for value preservation
            //     0 to 100 is a percentage
            _requestedBrightnessPerCent = (reqBrightPct == -1F || reqBrightPct > 0.0005) ? reqBrightPct : 50F;

            OnUpdatingDialogSizeRateShutterF();

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
        }

        /// <summary>
        /// Same order as the MA version (size, rate, exposure), but writes go to FeedF.Properties
        /// and each one is followed by WaitForFOpCompletion. _cameraProps must be a
        /// FastecCameraProperties here, because the cast below throws InvalidCastException for any
        /// other type.
        /// </summary>
        protected void OnUpdatingDialogSizeRateShutterF()
        {
            MelvaLia.FastecShim shim = (MelvaLia.FastecShim)_feedMgr.FeedF.Properties;
            shim.CurrentCaptureSettings();

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            //trigger resize to avoid color removal with 8-bit changes
            if (_requestedImageRectangle.IsEmpty || _requestedImageRectangle == _cameraProps.ImageRectangle)
            {
            }
            else
            {
                int actualFrameSize = _cameraProps.Width * _cameraProps.Height;
                int minFrameSize = _requestedImageRectangle.Width * _requestedImageRectangle.Height;
                if (minFrameSize > actualFrameSize && _requestedFramerate > 0f)
                {
                    _feedMgr.FeedF.Properties.Framerate = (float)_requestedFramerate;
                    WaitForFOpCompletion(".OnUpdatingDialogSizeRateShutterF - after setting frame rate");
                    LogCurrentCapturePropsF(".OnUpdatingDialogSizeRateShutterF - after setting frame rate");
                }

                // The four geometry values are written between switching
                // AccumulateCaptureSettingChanges on and off, and the wait comes after the final
                // switch.
                _feedMgr.FeedF.Properties.AccumulateCaptureSettingChanges = true;
                _feedMgr.FeedF.Properties.Width = (ushort)_requestedImageRectangle.Width;
                _feedMgr.FeedF.Properties.Height = (ushort)_requestedImageRectangle.Height;
                _feedMgr.FeedF.Properties.Left = (ushort)_requestedImageRectangle.Left;
                _feedMgr.FeedF.Properties.Top = (ushort)_requestedImageRectangle.Top;
                _feedMgr.FeedF.Properties.AccumulateCaptureSettingChanges = false;
                WaitForFOpCompletion(".OnUpdatingDialogSizeRateShutterF - after setting frame size");
                LogCurrentCapturePropsF(".OnUpdatingDialogSizeRateShutterF - after setting frame size");
            }

            shim.CurrentCaptureSettings();
            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);

            if (_requestedFramerate > 0f && _requestedFramerate == _cameraProps.Framerate)
            {
            }
            else
            {
                _feedMgr.FeedF.Properties.Framerate = (float)_requestedFramerate;
                WaitForFOpCompletion(".OnUpdatingDialogSizeRateShutterF - after setting frame rate");
                LogCurrentCapturePropsF(".OnUpdatingDialogSizeRateShutterF - after setting frame rate");
            }

            shim.CurrentCaptureSettings();
            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);

            // a requested percentage sets a new exposure; otherwise the original exposure value is preserved
            float requestedExposure = _cameraProps.Shutter;
            bool preserveExposure;
            FastecCameraProperties fcp = (FastecCameraProperties)_cameraProps;
            if (_requestedBrightnessPerCent >= 0.0f)
            {
                // new percentage specified
                preserveExposure = (_requestedBrightnessPerCent == _cameraProps.ShutterPercentage);
                if (!preserveExposure)
                {
                    requestedExposure = fcp.ShutterPercentToValue(_requestedBrightnessPerCent);
                }
            }
            else
            {
                // Restoring the captured shutter clamps it to ShutterMin..ShutterMax as reported
                // after the size and rate writes.
                preserveExposure = (_preSRSreqShutterVal == _cameraProps.Shutter);
                if (!preserveExposure)
                {
                    requestedExposure = _preSRSreqShutterVal;
                    if (requestedExposure > _cameraProps.ShutterMax)
                    {
                        requestedExposure = _cameraProps.ShutterMax;
                    }
                    if (requestedExposure < _cameraProps.ShutterMin)
                    {
                        requestedExposure = _cameraProps.ShutterMin;
                    }
                }
            }

            if (!preserveExposure)
            {
                _feedMgr.FeedF.Properties.Shutter = requestedExposure;
                WaitForFOpCompletion(".OnUpdatingDialogSizeRateShutterF - after setting shutter");
                LogCurrentCapturePropsF(".OnUpdatingDialogSizeRateShutterF - after setting shutter");
            }

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            _triggerResize = true;
        }

        #endregion Fastec




        #region PointGrey

        /// <summary>
        /// PG counterpart: the rate is not rounded, and nothing happens without a chosen frame
        /// size. Geometry, rate and exposure are compared with the camera, and when none differ it
        /// returns without a dialog. Otherwise it disables the pane, shows UpdatingCameraDlg
        /// modally with OnUpdatingDialogSizeRateShutterPG as its work, and after the dialog closes
        /// re-enables the pane, drops the stereo pair and refreshes _cameraProps.
        /// </summary>
        protected void HandleSizeRateShutterChangePG(float reqFramerate = 0f, float reqBrightPct = -1F)
        {
            if (_feedMgr.FeedPG == null)
            {
                return;
            }

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            if (_cameraProps == null)
            {
                return;
            }

            if (_currMfs == null) return;

            _preSRSreqShutterVal = _cameraProps.Shutter;
            _requestedImageRectangle = _currMfs.Rectangle;
            _requestedFramerate = reqFramerate;
            // Same brightness rule as the MA and F routines: -1 preserves, values above 0.0005
            // pass, and anything else becomes 50.
            _requestedBrightnessPerCent = (reqBrightPct == -1F || reqBrightPct > 0.0005) ? reqBrightPct : 50F;

            // is size different?
            bool size_diff = (_cameraProps.Width != _currMfs.Width || _cameraProps.Height != _currMfs.Height || _cameraProps.Left != _currMfs.Left || _cameraProps.Top != _currMfs.Top);

            // is rate unchanged?
            bool rate_same = (_requestedFramerate == _cameraProps.Framerate);

            // is exposure unchanged? must account for rounding issues
            bool exposure_same = true;
            // A percentage counts as unchanged when its EFS shutter is within 0.00001 of the
            // camera's; with -1 the comparison is against the value read a few lines above, so it
            // holds.
            if (_requestedBrightnessPerCent >= 0F)
            {
                exposure_same = Math.Abs(EfsPercentToShutter(_requestedBrightnessPerCent) - _cameraProps.Shutter) < 0.00001f;
            }
            else
            {
                exposure_same = _preSRSreqShutterVal == _cameraProps.Shutter;
            }

            if (!size_diff && rate_same && exposure_same)
            {
                return;
            }



            // Update repaints the disabled pane before the modal dialog starts its own message
            // loop.
            Enabled = false;
            Update();
            _updatingDlg = new UpdatingCameraDlg(_logger, OnUpdatingDialogSizeRateShutterPG);
            _updatingDlg.ShowDialog(_mainForm);
            _updatingDlg.Dispose();
            _updatingDlg = null;
            Enabled = true;

            ResetCurrStPair();

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
        }

        /* Do all the updating here */
        protected void OnUpdatingDialogSizeRateShutterPG()
        {
            // Work done while UpdatingCameraDlg is open. A geometry change pauses the grab loop,
            // applies the rectangle with _requestedBpp, flags a resize and resumes. A rate change
            // happens with the external frame trigger switched off and back on. Exposure then
            // follows the percentage through SetEfsShutterPercent, or restores the captured
            // shutter clamped to the EFS range. Closing the dialog with OK through Invoke lets
            // HandleSizeRateShutterChangePG continue.
            onUpdDlgSizeTries = 0;


            if (_requestedImageRectangle.IsEmpty || _requestedImageRectangle == _cameraProps.ImageRectangle)
            {
            }
            else
            {
                PauseFeed();

                _feedMgr.Feed.UpdateImageBppSizeOffset(_requestedImageRectangle, _requestedBpp);

                _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);

                _triggerResize = true;

                ResumeFeed();

            }

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            if (!(_requestedFramerate == _cameraProps.Framerate))
            {
                _feedMgr.FeedPG.SetExtFrameTriggerMode(false); //disable trigger

                //update camera frequency to requested size
                _feedMgr.FeedPG.UpdateCameraFramerate(_requestedFramerate);
                _feedMgr.FeedPG.SetExtFrameTriggerMode(true);   //enable trigger
            }

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            if (_requestedBrightnessPerCent >= 0F)
            {
                float shutter = EfsPercentToShutter(_requestedBrightnessPerCent);
                if (Math.Abs(shutter - _cameraProps.Shutter) > 0.00001F)
                {
                    // SetEfsShutterPercent also schedules an auto-threshold and drops the stereo
                    // pair.
                    SetEfsShutterPercent(_requestedBrightnessPerCent);
                }
            }
            else
            {
                if (_preSRSreqShutterVal != _cameraProps.Shutter)
                {
                    // The EFS range is refreshed first because the frame size may have changed
                    // above, and the range depends on height.
                    GetEfsShutterRange();

                    float shutter = _preSRSreqShutterVal;
                    if (shutter > _efsShutterMax) shutter = _efsShutterMax;
                    if (shutter < _efsShutterMin) shutter = _efsShutterMin;

                    _feedMgr.Feed.UpdateCameraShutter(shutter);
                }
            }

            _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
            Invoke(new Action(() =>
            {
                _updatingDlg.CloseWithResult(DialogResult.OK);
            }));
        }

        #endregion PointGrey

        #endregion size/rate/brightness change update prep




        #region stereo helpers

        /// <summary>
        /// Disposes the cached recording stereo images and marks the cache empty, so the next
        /// OnCurrentStereoInfoRequest reads them again; images handed out earlier are these same
        /// objects.
        /// </summary>
        protected void ResetCurrentStereoImage()
        {
            if (_currImgL != null)
            {
                _currImgL.Dispose();
                _currImgL = null;
            }
            if (_currImgR != null)
            {
                _currImgR.Dispose();
                _currImgR = null;
            }
            if (_currImgThR != null)
            {
                _currImgThR.Dispose();
                _currImgThR = null;
            }
            _currStImgIdx = -1;
        }

        protected bool HaveCurrStPair
        {
            get
            {
                lock (_currStPairLock)
                {
                    return _currStPair != null;
                }
            }
        }

        /// <summary>
        /// Returns the pair's pooled buffers and clears it under _currStPairLock, the lock
        /// OnCurrentStereoInfoRequest holds while reading the pair.
        /// </summary>
        protected void ResetCurrStPair()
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
                _currStPair = null;
            }
        }

        /// <summary>
        /// Clears both stereo caches and sets the pair time to MinValue, older than any update
        /// interval.
        /// </summary>
        protected void OnRefreshStereoImage()
        {
            ResetCurrentStereoImage();
            ResetCurrStPair();
            _currStPairUpdateTime = DateTime.MinValue;
        }

        /// <summary>
        /// Live unless the project has stored data and its acquisition is complete; false without a
        /// project.
        /// </summary>
        protected bool OnStereoSourceLiveRequest()
        {
            return _project != null && (!_project.HasStoredData || !_project.AcquisitionComplete);
        }

        /// <summary>
        /// Fills the left, right and thresholded-right images for the stereo view, plus zoom factor
        /// and stereo offset, and is limited to Geometry acquisitions. Completed stored projects
        /// read image 0 of the first recording and cache it, reusing the cache unless reset is set;
        /// live projects need two cameras, calibration and a right camera, and build new 8-bit
        /// images from the latest pair. False means no images; a project without recordings or an
        /// unusable recording throws.
        /// </summary>
        protected bool OnCurrentStereoInfoRequest(double dist, enDistanceUnits distUnits, bool reset,
            out Image<Gray, byte> imageL, out Image<Gray, byte> imageR, out Image<Gray, byte> imageThR,
            out float zoomFact, out float? stOffset)
        {
            imageL = null;
            imageR = null;
            imageThR = null;
            stOffset = null;
            ushort requestedStereoImageIndex = 0;
            zoomFact = _imageControl.ZoomFactor;

            if (_project.ModalTemplate.AcquisitionType != AcquisitionType.Geometry)
            {
                //For now, only geometry produces a stereo image
                return false;
            }

            // Recording path; cached images are returned as the same objects held in the fields.
            if (_project.HasStoredData && _project.AcquisitionComplete)
            {
                /* Extract from recording */
                List<string> recordings = _project.GetAssociatedRecordings();
                if (recordings.Count <= 0)
                {
                    throw new Exception(SourceName + ".OnCurrentStereoInfoRequest - Project has no associated recordings");
                }

                ImageFileAccess imgAccess = new ImageFileAccess();
                RecordingProperties recProps;
                if (imgAccess.OpenImageFile(recordings[0], out recProps) != 0)
                {
                    imgAccess.CloseImageFile();
                    return false;
                }

                if ((recProps == null) || (recProps.TotalNumImages == 0) || !recProps.IsStereo)
                {
                    throw new Exception(SourceName + ".OnCurrentStereoInfoRequest - Invalid recording");
                }

                // Offset computed for the requested distance and units from the recording's stereo
                // data.
                stOffset = recProps.StereoOffsetAtDistance(dist, distUnits);

                if (!reset && _currImgL != null && _currImgR != null && _currImgThR != null &&
                    _currStImgIdx == requestedStereoImageIndex)
                {
                    imageL = _currImgL;
                    imageR = _currImgR;
                    imageThR = _currImgThR;
                    imgAccess.CloseImageFile();
                    return true;
                }

                ResetCurrentStereoImage();
                DateTime imageTime;
                Image<Gray, byte> leftImg;
                Image<Gray, byte> rightImg;
                Image<Gray, byte> thrImg = null;

                // The pair read fills leftImg and rightImg; a second read of the right channel
                // supplies thrImg, returned as imageThR.
                if (imgAccess.ReadImagePair(requestedStereoImageIndex, recProps, true, out imageTime, out imageTime, out leftImg, out rightImg) != 0)
                {
                    imgAccess.CloseImageFile();
                    return false;
                }
                if (imgAccess.ReadImagePairChan(enStereoChannel.Right, requestedStereoImageIndex, recProps, false, out imageTime, out thrImg) != 0)
                {
                    imgAccess.CloseImageFile();
                    return false;
                }
                _currImgL = leftImg;
                _currImgR = rightImg;
                _currImgThR = thrImg;
                _currStImgIdx = requestedStereoImageIndex;

                imageL = _currImgL;
                imageR = _currImgR;
                imageThR = _currImgThR;
                imgAccess.CloseImageFile();

                return true;
            }
            else if (_feedMgr.Feed.CamerasFound != 2 || !_feedMgr.StereoCalibrated)
            {
                //Live stereo needs two cameras and calibration data
                return false;
            }
            else if (_feedMgr.Feed.RightCameraIndex < 0)
            {
                //No live stereo - no right camera
                return false;
            }

            float plane, offset;
            // The live offset is the plane value from the feed manager's calibration.
            _feedMgr.CalculateStereoOffset(out plane, out offset);
            stOffset = plane;

            lock (_currStPairLock)
            {
                if (_currStPair == null)
                {
                    // Waits up to 10 polls of ST_PAIR_UPDATE_INTERVAL / 5 = 50 ms, about 500 ms,
                    // for a pair to appear, and returns false if none does.
                    for (int i = 0; _currStPair == null && i < 10; i++)
                    {
                        Thread.Sleep(ST_PAIR_UPDATE_INTERVAL / 5);
                    }
                    if (_currStPair == null)
                    {
                        return false;
                    }
                }

                if (_feedMgr.Feed != null && _feedMgr.Feed.CamerasFound > 0)
                {
                    _cameraProps = _feedMgr.Feed.GetCurrentCameraProperties(0);
                }

                // Images are sized from camera 0 properties and the pair is indexed by the feed's
                // left and right camera indices; the right frame is converted a second time with
                // the current threshold range for imageThR.
                imageL = new Image<Gray, byte>(_cameraProps.Width, _cameraProps.Height);
                imageL.Bytes = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(
                    _cameraProps.Width, _cameraProps.Height, _currStPair[_feedMgr.Feed.LeftCameraIndex].Data);
                imageR = new Image<Gray, byte>(_cameraProps.Width, _cameraProps.Height);
                imageR.Bytes = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(
                    _cameraProps.Width, _cameraProps.Height, _currStPair[_feedMgr.Feed.RightCameraIndex].Data);

                imageThR = new Image<Gray, byte>(_cameraProps.Width, _cameraProps.Height);
                imageThR.Bytes = LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(
                    _cameraProps.Width, _cameraProps.Height, _currStPair[_feedMgr.Feed.RightCameraIndex].Data,
                    _thresholdLow, _thresholdHigh);
            }

            return true;
        }

        #endregion stereo helpers

        #region generic functions

        /// <summary>
        /// Owner-draw handler for drop-down combo boxes: selected items use the ButtonHighlight
        /// system brush and others the combo's ForeColor; an index of -1 draws only the background
        /// and focus rectangle.
        /// </summary>
        private void comboBoxDropDownList_Draw(Object sender, DrawItemEventArgs e)
        {
            var combobox = (ComboBox)sender;
            if (combobox == null)
            {
                return;
            }

            var itemIndex = e.Index >= 0 ? e.Index : -1;
            Brush brush = ((e.State & DrawItemState.Selected) > 0) ? SystemBrushes.ButtonHighlight : new SolidBrush(combobox.ForeColor);

            e.DrawBackground();

            if (itemIndex != -1)
            {
                e.Graphics.DrawString(combobox.Items[itemIndex].ToString(), e.Font, brush, e.Bounds, StringFormat.GenericDefault);
            }

            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Swallows typed characters so the list cannot be changed by typing.
        /// </summary>
        private void comboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Swallows Delete as well.
        /// </summary>
        private void comboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                e.Handled = true;
        }

        public virtual void Cleanup()
        {
            throw new NotImplementedException();
        }

        public virtual void OnMeasLocSettingsRequest()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Idles the F camera if one exists; does nothing otherwise, and the MA version below works
        /// the same way.
        /// </summary>
        protected void ForceFastecCameraIdle()
        {
            if (_feedMgr.FeedF == null)
            {
                return;
            }
            _feedMgr.FeedF.ForceCameraIdle();
        }

        protected void ForceIrisMACameraIdle()
        {
            if (_feedMgr.FeedMA == null)
            {
                return;
            }
            _feedMgr.FeedMA.ForceCameraIdle();
        }

        public void ShowLiveFrameHistory()
        {
        }

        /// <summary>
        /// Frame event for the F and MA feeds: frames are queued for display only while the project
        /// is live, and counted whenever counting is on, even without a project.
        /// </summary>
        protected void feedF_MA_LiveFrame(object sender, System.Drawing.Image img)
        {
            if (_project != null)
            {
                if (!_project.HasStoredData || !_project.AcquisitionComplete)
                {
                    _liveFeedQueue.Enqueue(new ModalRawFrame(img));
                }
            }

            lock (_liveCountLock)
            {
                if (_countLiveFrames)
                {
                    _numliveFrames += 1;
                }
            }
        }

        protected void feedF_MA_LiveStreamingStateChanged(object sender, bool enabled)
        {
        }

        /// <summary>
        /// Switches sync-in logging; enabling restarts the 1000 ms interval, so the first
        /// CurrentSyncInFps call comes about a second later.
        /// </summary>
        protected void LogSyncInStatus(bool enable)
        {
            if (_logSyncInStatus != enable)
            {
                if (enable)
                {
                    _lastLogSyncInStatus = DateTime.Now;
                }
                _logSyncInStatus = enable;
            }
        }

        /// <summary>
        /// Background loop started by the constructor, waking every 100 ms until cancelled. For the
        /// reconfigure watchdog it ends the watch as soon as the F camera leaves Reconfiguring, and
        /// after MAX_RECONFIG_TICKS passes, about 10 s, forces the flag clear. While sync-in
        /// logging is on and an F feed exists it calls CurrentSyncInFps once per LOG_SYNC_IN_TICKS.
        /// Errors end the loop and are shown in a message box.
        /// </summary>
        protected void OperationsTimer()
        {
            _operationsTimerThreadCtl.Active = true;
            try
            {
                while (true)
                {
                    if (_operationsTimerThreadCtl.CancelRequested)
                    {
                        break;
                    }

                    if (_reconfigureTimer)
                    {
                        if (!_feedMgr.FeedF.Properties.Reconfiguring)
                        {
                            _reconfigureTimer = false;
                        }
                        else
                        {
                            if (--_reconnfigureTicks <= 0)
                            {
                                _reconfigureTimer = false;
                                _feedMgr.FeedF.Properties.ForceReconfiguringClear();
                            }
                        }
                    }

                    if (_logSyncInStatus)
                    {
                        if ((DateTime.Now - _lastLogSyncInStatus).TotalMilliseconds >= LOG_SYNC_IN_TICKS)
                        {
                            if (_feedMgr.FeedF != null)
                            {
                                ((MelvaLia.FastecShim)_feedMgr.FeedF.Properties).CurrentSyncInFps();
                                _lastLogSyncInStatus = DateTime.Now;
                            }
                        }
                    }

                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                _operationsTimerThreadCtl.Error = ex;
            }

            // Thread exit stuff
            if (_operationsTimerThreadCtl.Error != null)
            {
                Invoke(new Action(() =>
                {
                    //set error status and return
                    MessageBox.Show(this, _operationsTimerThreadCtl.Error.Message, "Error in " + this.SourceName + " .OperationsTimer");
                }));
            }
            else if (_operationsTimerThreadCtl.CancelRequested)
            {
                // Thread canceled - make sure we have no errors
            }

            _operationsTimerThreadCtl.Active = false;
            _operationsTimerThreadCtl.CancelRequested = false;
        }

        /// <summary>
        /// Null when there is no main form; otherwise the main form decides which control has
        /// focus.
        /// </summary>
        protected Control GetFocusedControl()
        {
            MainModalForm mainForm = _mainForm;
            if (mainForm == null)
            {
                return null;
            }

            return mainForm.GetFocusedControl();
        }

        /// <summary>
        /// Raised when the F camera starts reconfiguring: re-arms the watchdog, then on the UI
        /// thread records the focused control, disables and repaints the pane, and unless one is
        /// already open shows a modeless UpdatingFastecCameraDlg centred over the main form.
        /// Example: a form 1200 wide at X 100 and a dialog 400 wide place the dialog at 100 + 400 =
        /// 500.
        /// </summary>
        protected void feedF_CameraReconfiguring(object sender)
        {
            if (_reconfigureTimer)
            {
                _reconfigureTimer = false;
            }
            _reconnfigureTicks = MAX_RECONFIG_TICKS;
            _reconfigureTimer = true;

            this.Invoke(new Action(() =>
            {
                _hadFocus = GetFocusedControl();
                this.Enabled = false;
                this.Update();
            }));

            if (_updFastecDlg == null)
            {
                _updFastecDlg = new UpdatingFastecCameraDlg(_logger, _feedMgr.FeedF.Properties);
                _updFastecDlg.FormClosed += _updFastecDlg_FormClosed;
                this.Invoke(new Action(() =>
                {
                    _updFastecDlg.Show(_mainForm);
                    _updFastecDlg.Location = new System.Drawing.Point(
                        _mainForm.Location.X + ((_mainForm.Width - _updFastecDlg.Width) / 2),
                        _mainForm.Location.Y + ((_mainForm.Height - _updFastecDlg.Height) / 2));
                    _updFastecDlg.Update();
                }));
            }
        }

        /// <summary>
        /// Re-arms the watchdog for another MAX_RECONFIG_TICKS passes without touching the UI.
        /// </summary>
        protected void StartReconfigureTimer()
        {
            if (_reconfigureTimer)
            {
                _reconfigureTimer = false;
            }
            _reconnfigureTicks = MAX_RECONFIG_TICKS;
            _reconfigureTimer = true;
        }

        /// <summary>
        /// When the reconfiguration dialog closes, the UI thread re-enables the pane, activates the
        /// main form and disposes the dialog so the next reconfiguration builds a new one;
        /// PostConfigUpdateUI then runs on the current thread.
        /// </summary>
        protected void _updFastecDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.Invoke(new Action(() =>
            {
                this.Enabled = true;
                _mainForm.Activate();
                if (_updFastecDlg != null)
                {
                    _updFastecDlg.Dispose();
                    _updFastecDlg = null;
                }
            }));
            PostConfigUpdateUI();
        }

        /// <summary>
        /// Empty hook for derived panes after a reconfiguration dialog closes.
        /// </summary>
        protected virtual void PostConfigUpdateUI()
        {
        }

        /// <summary>
        /// Runs FeedManager.ConfigureCameras behind a modal cancelable dialog and returns true only
        /// when it ends with OK. The label and prompt flag are parked in fields for
        /// OnConfigCamerasDialogDisplayed, the cancel flag is cleared first, and while open the
        /// dialog is registered as the active updating popup so the camera selector can hide and
        /// restore it. The pane stays disabled until the dialog closes.
        /// </summary>
        protected bool HandleConfigureCameras(Label labelPrompt, bool prompt = false)
        {
            Enabled = false;
            Update();

            _labelConfigPrompt = labelPrompt;
            _promptConfig = prompt;

            _feedMgr.CancelConfigCameras = false;
            _updatingCancelDlg = new UpdatingCameraCancelDlg(OnConfigCamerasDialogDisplayed, "Configuring Cameras");
            _updatingCancelDlg.CancelRequested += _updatingCancelDlg_CancelRequested;
            _updatingCancelDlg.Shown += _updatingCancelDlg_Shown;
            _updatingCancelDlg.FormClosed += _updatingCancelDlg_FormClosed;

            FastecModalFeed.ActiveUpdatingPopup = _updatingCancelDlg;
            DialogResult result = _updatingCancelDlg.ShowDialog(_mainForm);
            FastecModalFeed.ActiveUpdatingPopup = null;

            _updatingCancelDlg.CancelRequested -= _updatingCancelDlg_CancelRequested;
            _updatingCancelDlg.Dispose();
            _updatingCancelDlg = null;
            Enabled = true;

            return result == DialogResult.OK;
        }

        /// <summary>
        /// Hides the configure dialog without closing it, so HandleConfigureCameras keeps waiting
        /// for its result.
        /// </summary>
        public void HideUpdatingDialog()
        {
            if (_updatingCancelDlg != null && _updatingCancelDlg.Visible)
            {
                _updatingCancelDlg.Visible = false;
            }
        }

        private void _updatingCancelDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void _updatingCancelDlg_Shown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets the flag that OnConfigCamerasDialogDisplayed checks once configuring returns.
        /// </summary>
        private void _updatingCancelDlg_CancelRequested(object sender)
        {
            _feedMgr.CancelConfigCameras = true;
        }
        #region configure cameras

        /// <summary>
        /// Work callback of the configure dialog. A cancelled run closes with Cancel even if
        /// configuring also failed; otherwise failure gives No and success OK. The close runs on
        /// the UI thread and is skipped if the dialog reference is already gone.
        /// </summary>
        private void OnConfigCamerasDialogDisplayed()
        {
            bool ok = _feedMgr.ConfigureCameras(this, _labelConfigPrompt, _project, _promptConfig);

            DialogResult rslt = DialogResult.OK;
            if (_feedMgr.CancelConfigCameras)
            {
                rslt = DialogResult.Cancel;
            }
            else if (!ok)
            {
                rslt = DialogResult.No;
            }

            Invoke(new Action(() =>
            {
                if (_updatingCancelDlg != null)
                {
                    _updatingCancelDlg.CloseWithResult(rslt);
                }
            }));
        }

        #endregion configure cameras 




        protected void LogMeasLocPositions()
        {
        }

        /// <summary>
        /// Sets the MA analog gain behind a modal UpdatingCameraDlg shown on the UI thread through
        /// Invoke, so a background caller blocks until it closes; the target reaches
        /// OnSetAnalogGainMA through _tgtAnalogGain. Returns false without an MA feed or when the
        /// dialog ends with anything but OK, res starting as Ignore.
        /// </summary>
        public bool DoSetAnalogGainMA(enAnalogGain analogGain)
        {
            if (_feedMgr.FeedMA == null)
            {
                return false;
            }

            _tgtAnalogGain = analogGain;
            _setAnalogGainDlg = new UpdatingCameraDlg(_logger, OnSetAnalogGainMA);
            DialogResult res = DialogResult.Ignore;
            Invoke(new Action(() =>
            {
                res = _setAnalogGainDlg.ShowDialog(this);
            }));
            return res == DialogResult.OK;
        }

        private enAnalogGain _tgtAnalogGain;
        private UpdatingCameraDlg _setAnalogGainDlg;
        /// <summary>
        /// Dialog work: writes the stored gain and closes the dialog with OK through Invoke; with
        /// no feed or shim it returns at once.
        /// </summary>
        private void OnSetAnalogGainMA()
        {
            if (_feedMgr.FeedMA == null)
            {
                return;
            }

            MelvaLia.IrisHSShim shim = _feedMgr.FeedMA.Shim;
            if (shim == null)
            {
                return;
            }

            shim.SetAnalogGain(_tgtAnalogGain);

            Invoke(new Action(() =>
            {
                _setAnalogGainDlg.CloseWithResult(DialogResult.OK);
            }));
        }

        /// <summary>
        /// Same dialog pattern for bit depth, with an extra shim check before the dialog is
        /// created.
        /// </summary>
        private bool DoSetBitDepthMA(enImageFormat bitDepth)
        {
            if (_feedMgr.FeedMA == null)
            {
                return false;
            }

            if (_feedMgr.FeedMA.Shim == null)
            {
                return false;
            }

            _tgtBitDepth = bitDepth;
            _setBitDepthDlg = new UpdatingCameraDlg(_logger, OnSetBitDepthMA, null);
            DialogResult res = DialogResult.Ignore;
            Invoke(new Action(() =>
            {
                res = _setBitDepthDlg.ShowDialog(this);
            }));
            return res == DialogResult.OK;
        }

        private enImageFormat _tgtBitDepth;
        private UpdatingCameraDlg _setBitDepthDlg;
        private void OnSetBitDepthMA()
        {
            if (_feedMgr.FeedMA == null)
            {
                return;
            }

            MelvaLia.IrisHSShim shim = _feedMgr.FeedMA.Shim;
            if (shim == null)
            {
                return;
            }

            shim.SetBitDepth(_tgtBitDepth);

            Invoke(new Action(() =>
            {
                _setBitDepthDlg.CloseWithResult(DialogResult.OK);
            }));
        }

        private Rectangle _tgtImageRectangle = Rectangle.Empty;
        private UpdatingCameraDlg _setImageRectangleDlg;

        /// <summary>
        /// Same dialog pattern for binning, with the target held in _tgtBinning.
        /// </summary>
        private bool DoSetBinningMA(enBinning binning)
        {
            if (_feedMgr.FeedMA == null)
            {
                return false;
            }

            _tgtBinning = binning;
            _setBinningDlg = new UpdatingCameraDlg(_logger, OnSetBinningMA, null);
            DialogResult res = DialogResult.Ignore;
            Invoke(new Action(() =>
            {
                res = _setBinningDlg.ShowDialog(this);
            }));
            return res == DialogResult.OK;
        }

        private enBinning _tgtBinning;
        private UpdatingCameraDlg _setBinningDlg;
        /// <summary>
        /// After writing, binning is read back if marked invalid, and CompleteBinningSetting runs
        /// only when the camera reports the requested value; the dialog closes with OK either way.
        /// </summary>
        private void OnSetBinningMA()
        {
            if (_feedMgr.FeedMA == null)
            {
                return;
            }

            MelvaLia.IrisHSShim shim = _feedMgr.FeedMA.Shim;
            if (shim == null)
            {
                return;
            }

            shim.SetBinning(_tgtBinning);
            if (!shim.CameraInfo.BinningSettingValid)
            {
                shim.GetBinningSetting();
            }

            if (shim.CameraInfo.Binning == _tgtBinning)
            {
                shim.CompleteBinningSetting();
            }

            Invoke(new Action(() =>
            {
                _setBinningDlg.CloseWithResult(DialogResult.OK);
            }));
        }

        #endregion generic functions




        #region Dispose

        /// <summary>
        /// Disposes designer components, then the base control; FramesToLiveFeed sees IsDisposed on
        /// its next pass and leaves its loop.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose
    }
}
