/*
 * Adapts a camera driver shim (MelvaLia.FastecShim) to the modal-analysis feed contract
 * (ModalFeed) and to ICameraActions, as one lazily created instance. The private constructor
 * subscribes to the shim's events, and most handlers re-raise them under this class's own events.
 * ShutDown releases the shim and detaches the same handlers. Setup runs DiscoverCameras, then
 * InitializeFeed (InitializeCameras, then ActivateFeed, which picks and activates a camera into
 * _cameraHandle). A capture runs StartCapture (idle to arm), then TriggerCapture (arm to record),
 * then CompleteModalCapture (to playback). The progress handler keeps interim frame counts, which
 * the Acq* properties return until the shim's actual values become valid.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Net.NetworkInformation;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using LorraRex;
using System.Windows.Forms;
using System.Threading;
using MathNet.Numerics.Statistics;

namespace ModalAnalysis.CameraSupport
{
    /// <summary>
    /// Most ICameraActions members forward straight to _shim. The ModalFeed overrides also use the
    /// inherited state _camerasFound, _daqAcqState, _daqAcquire and _sipd, which this class reads
    /// and writes but does not declare.
    /// </summary>
    public sealed class FastecModalFeed : ModalFeed, ICameraActions
    {
        /// <summary>
        /// The shared shim from FastecShim.Instance. Every camera command, and every event this
        /// class relays, goes through this one object.
        /// </summary>
        private MelvaLia.FastecShim _shim;
        /// <summary>
        /// Non-zero while a camera is activated. GetCamera and GetSpecificCamera set it from
        /// ActivateCamera's result, and Reset and the disconnect handler zero it. HaveCamera,
        /// LiveDisable and GetSpecificCamera test it.
        /// </summary>
        private IntPtr _cameraHandle;
        /// <summary>
        /// Cached properties for the single camera index. GetCurrentCameraProperties or
        /// UpdateCameraProperties builds it on first use and refreshes it afterwards.
        /// UpdateImageBppSizeOffset reads its AnalogGain, so it must exist before that call.
        /// </summary>
        private FastecCameraProperties _cameraProps;
        /// <summary>
        /// Highest "current" frame value reported by recording progress since the last
        /// StartCapture.
        /// </summary>
        private uint _totalImages;
        /// <summary>
        /// The four _prg counts come from recording-progress events. The Acq* properties return
        /// them only while _shim.ActualValuesValid is false, and StartCapture zeroes all four
        /// before arming.
        /// </summary>
        private uint _prgPreTriggerImages;
        private uint _prgUserPreTriggerImages;
        private uint _prgPostTriggerImages;
        private uint _prgUserPostTriggerImages;
        /// <summary>
        /// StartCapture zeroes this, and StoredImages exposes it.
        /// </summary>
        private uint _storedImages;

        private AppSettingsShared _appSettingsShared;
        private AppSettingsModal _appSettingsModal;

        /// <summary>
        /// Static, so it holds across instances. GetCamera calls it to choose a camera whenever one
        /// or more valid cameras are present and the current handle is not among them. Release
        /// clears it.
        /// </summary>
        private static SelectCameraHandler _selectCameraDelegate = null;

        private static FastecModalFeed _instance = null;
        /// <summary>
        /// Static slot exposed through ActiveUpdatingPopup. This class only stores and returns it.
        /// </summary>
        private static System.Windows.Forms.Form _activeUpdatingPopup = null;

        /// <summary>
        /// Frames one acquisition needs, computed by UpdateFramerateAndDuration as ceil(duration ×
        /// rate). PrepForAcquisition scales it by _frameBufferMultiplier before sizing the
        /// recording.
        /// </summary>
        private int _bufferedFrames;
        private const double _frameBufferMultiplier = 1.5;

        /// <summary>
        /// Built on first read. Release nulls _instance, so the next read constructs a fresh feed
        /// that subscribes to the shim again. If the constructor throws, _instance stays null and
        /// the next read tries again.
        /// </summary>
        public static FastecModalFeed Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FastecModalFeed();
                }
                return _instance;
            }
        }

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

        public event DownloadCompleteHandler DownloadComplete;
        public event DownloadCancelledHandler DownloadCancelled;
        public event CameraEventHandler FatalDownloadFailure;

        /// <summary>
        /// Replaces any earlier selector, so only one is active at a time.
        /// </summary>
        public static void SetSelectCameraDelegates(SelectCameraHandler sch)
        {
            _selectCameraDelegate = sch;
        }

        public static void ClearSelectCameraDelegates()
        {
            _selectCameraDelegate = null;
        }
        public static System.Windows.Forms.Form ActiveUpdatingPopup
        {
            get { return _activeUpdatingPopup; }
            set { _activeUpdatingPopup = value; }
        }

        /// <summary>
        /// Release *this* object back to a known level. Called when the camera app has finished.
        /// </summary>
        public static void Release()
        {
            // Cleared even when no instance exists, so a later session never calls a selector
            // installed for an earlier one.
            FastecModalFeed.ClearSelectCameraDelegates();

            if (_instance != null)
            {
                _instance.LogString("FastecModalFeed.Release - shutting down");

                // ShutDown runs before the reference is dropped, so the shim's event lists no
                // longer point at this object once it is discarded.
                _instance.ShutDown();
                _instance = null;
            }
        }


        /// <summary>
        /// Paired tables: each index gives a 16:9 size, largest first (1920×1080 down to 128×72).
        /// GetDefaultROI takes the first pair the sensor can hold, so both arrays must stay the
        /// same length and in descending order.
        /// </summary>
        private readonly ushort[] width16 = { 1920, 1600, 1280, 1024, 800, 640, 448, 320, 128 };
        private readonly ushort[] height9 = { 1080, 900, 720, 576, 450, 360, 252, 180, 72 };

        private IntPtr _cam_h = System.IntPtr.Zero;

        /// <summary>
        /// -1 until UpdateFramerateAndDuration stores 1/rate. _acqFrameTimeout likewise stays -1
        /// until AcquisitionFrameTimeout is assigned.
        /// </summary>
        private double _frameTimeSec = -1;
        private int _acqFrameTimeout = -1;

        private FastecModalFeed()
        {
            try
            {
                LogString("FastecModalFeed.Constructor");

                _shim = MelvaLia.FastecShim.Instance;
                // Set before any capture. IsModalTrigger reads it back, and TriggerCapture passes
                // it as StateControl's second argument when entering record.
                _shim.ModalTrigger = true;

                _cameraHandle = IntPtr.Zero;

                // Each handler below re-raises the matching event of this class. ShutDown removes
                // exactly this list, so a handler added here must also be removed there.
                _shim.LiveFrame += new LiveFrameHandler(_shim_LiveFrame);
                _shim.LiveStreamingStateChanged += new LiveStreamingStateHandler(_shim_LiveStreamingStateChanged);
                _shim.PlaybackFrame += new PlaybackFrameHandler(_shim_PlaybackFrame);
                _shim.PropertiesChanged += new PropertiesChangedHandler(_shim_PropertiesChanged);
                _shim.CameraReconfiguring += new CameraEventHandler(_shim_CameraReconfiguring);
                _shim.ReconfigureFinished += new CameraEventHandler(_shim_ReconfigureFinished);
                _shim.StateChanged += new StateChangedHandler(_shim_StateChanged);
                _shim.RecordingProgressUpdate += new RecordingProgressUpdateHandler(_shim_RecordingProgressUpdate);
                _shim.DownloadProgressUpdate += new DownloadProgressUpdateHandler(_shim_DownloadProgressUpdate);

                _shim.DownloadComplete += new DownloadCompleteHandler(_shim_DownloadComplete);
                _shim.DownloadCancelled += new DownloadCancelledHandler(_shim_DownloadCancelled);
                _shim.FatalDownloadFailure += new CameraEventHandler(_shim_FatalDownloadFailure);
                _shim.CameraDisconnected += new CameraEventHandler(_shim_CameraDisconnected);
                _shim.CameraParameterError += new CameraEventHandler(_shim_CameraParameterError);
            }
            catch (Exception ex)
            {
                LogString("Exception in FastecModalFeed.Constructor" + Environment.NewLine + ex.ToString());
                // A failure is logged and rethrown, so the Instance getter never stores a
                // half-built feed.
                throw ex;
            }
        }

        /// <summary>
        /// Releases the shim first, then detaches the handlers. A failure inside FastecShim.Release
        /// is logged and does not stop the detaching.
        /// </summary>
        public override void ShutDown()
        {
            LogString("FastecModalFeed.Shutdown");
            LogFlush();

            try
            {
                LogString("FastecModalFeed.Shutdown - calling FastecShim.Release");
                LogFlush();
                MelvaLia.FastecShim.Release();
                LogString("FastecModalFeed.Shutdown - back from FastecShim.Release");
                LogFlush();
            }
            catch (Exception e)
            {
                LogString("FastecModalFeed.Shutdown - Exception: " + Environment.NewLine + e.ToString());
                LogFlush();
            }

            LogString("FastecModalFeed.Shutdown - detaching _shim events");
            LogFlush();

            // Removing a new delegate instance still unsubscribes the one added in the
            // constructor, because C# delegate equality compares the target object and the method.
            _shim.LiveFrame -= new LiveFrameHandler(_shim_LiveFrame);
            _shim.LiveStreamingStateChanged -= new LiveStreamingStateHandler(_shim_LiveStreamingStateChanged);
            _shim.PlaybackFrame -= new PlaybackFrameHandler(_shim_PlaybackFrame);
            _shim.PropertiesChanged -= new PropertiesChangedHandler(_shim_PropertiesChanged);
            _shim.CameraReconfiguring -= new CameraEventHandler(_shim_CameraReconfiguring);
            _shim.ReconfigureFinished -= new CameraEventHandler(_shim_ReconfigureFinished);
            _shim.StateChanged -= new StateChangedHandler(_shim_StateChanged);
            _shim.RecordingProgressUpdate -= new RecordingProgressUpdateHandler(_shim_RecordingProgressUpdate);
            _shim.DownloadProgressUpdate -= new DownloadProgressUpdateHandler(_shim_DownloadProgressUpdate);
            _shim.DownloadComplete -= new DownloadCompleteHandler(_shim_DownloadComplete);
            _shim.DownloadCancelled -= new DownloadCancelledHandler(_shim_DownloadCancelled);
            _shim.FatalDownloadFailure -= new CameraEventHandler(_shim_FatalDownloadFailure);
            _shim.CameraDisconnected -= new CameraEventHandler(_shim_CameraDisconnected);
            _shim.CameraParameterError -= new CameraEventHandler(_shim_CameraParameterError);

            LogString("FastecCModalFeed.Shutdown - end");
            LogFlush();
        }

        public override QUAVIREX_log Logger { get { return _logger; } }

        /// <summary>
        /// The relay handlers below pass the shim's sender through unchanged and raise nothing when
        /// no one is subscribed. Only the progress and state handlers substitute this object as
        /// sender.
        /// </summary>
        private void _shim_CameraParameterError(object sender)
        {
            LogString("FastecModalFeed._shim_CameraParameterError event");
            LogFlush();

            if (CameraParameterError != null)
            {
                CameraParameterError(sender);
            }
        }

        private void _shim_ReconfigureFinished(object sender)
        {
            if (ReconfigureFinished != null)
            {
                ReconfigureFinished(sender);
            }
        }

        private void _shim_FatalDownloadFailure(object sender)
        {
            LogString("FastecModalFeed._shim_FatalDownloadFailure - invoking FatalDownloadFailure event");
            LogFlush();

            if (FatalDownloadFailure != null)
            {
                FatalDownloadFailure(sender);
            }
        }

        private void _shim_CameraDisconnected(object sender)
        {
            LogString("FastecModalFeed._shim_CameraDisconnected event");
            // Zeroed before CameraUnplugged is raised. HaveCamera then reads false, and GetCamera
            // or GetSpecificCamera treat the camera as not attached.
            _cameraHandle = IntPtr.Zero;
            if (CameraUnplugged != null)
            {
                CameraUnplugged(sender);
            }
        }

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
            throw (ex);
        }
        private void LogFlush()
        {
        }

        /**
         * New for Fastec to retrieve even more information about the 
         * timings and operation of the buffer transfer from the camera
         * to the host.
         */
        public bool ActualValuesValid
        {
            get { return _shim.ActualValuesValid; }
        }

        /// <summary>
        /// Asks the shim to refresh only when its values are invalid, then checks again. If the
        /// values are still invalid, it returns before logging any counts, so callers must test
        /// ActualValuesValid afterwards rather than assume success.
        /// </summary>
        public void UpdateActualValues()
        {
            if (!_shim.ActualValuesValid)
            {
                LogString("FastecModalFeed.UpdateActualValues - calling _shim.UpdateActualValues");
                _shim.UpdateActualValues();
            }

            if (!_shim.ActualValuesValid)
            {
                LogString("FastecModalFeed.UpdateActualValues - _shim.ActualValuesValid = false");
                return;
            }

            LogString("FastecModalFeed.UpdateActualValues");
            LogString(String.Format("     preTrigger {0}  preTriggerUser {1}",
                _shim.ActualPreTriggerFrames,
                _shim.ActualPreTriggerFramesUser));
            LogString(String.Format("     postTrigger {0} postTriggerUser {1}",
                _shim.ActualPostTriggerFrames,
                _shim.ActualPostTriggerFramesUser) +
                String.Format("  postTriggerNonUser {0}", _shim.ActualPostTriggerFramesNonUser));
            LogString(String.Format("     total {0}  totalUser {1}",
                _shim.ActualTotalFrames,
                _shim.ActualTotalFramesUser));
            LogFlush();
        }


        private void _shim_DownloadComplete(object sender, DownloadCompleteState state, string info, string infoHdr)
        {
            LogString("FastecModalFeed._shim_DownloadComplete - raising DownloadComplete event");

            if (DownloadComplete != null)
            {
                DownloadComplete(sender, state, info, infoHdr);
            }
        }

        private void _shim_DownloadCancelled(object sender, DownloadCompleteState state)
        {
            LogString("FastecModalFeed._shim_DownloadCancelled - raising DownloadCancelled event");

            if (DownloadCancelled != null)
            {
                DownloadCancelled(sender, state);
            }
        }

        private void _shim_PlaybackFrame(object sender, uint frame_no, Image img, bool eos)
        {
            if (PlaybackFrame != null)
            {
                PlaybackFrame(sender, frame_no, img, eos);
            }
        }

        /// <summary>
        /// Turns raw progress into the _prg counts that the Acq* properties fall back on. Only the
        /// ARM and RECORD states change those counts; in any other state only _totalImages may
        /// change before the event is raised.
        /// </summary>
        private void _shim_RecordingProgressUpdate(object sender, uint num_frames, uint trigger, uint current)
        {
            LogString("FastecModalFeed._shim_RecordingProgressUpdate (" + MelvaLia.FastecShim.CommandCodeString(_shim.State) + ") - num_frames = " + num_frames.ToString() +
                " trigger = " + trigger.ToString() + " current = " + current.ToString());

            // Pre-trigger example: current 50, ActualPreTriggerFramesNonUser 10,
            // RequestedPreTriggerFrames 30. That gives _prgPreTriggerImages 50, and user
            // pre-trigger 40 clamped to 30. Updates stop once current passes TriggerFrame, so the
            // last value at or below the trigger is kept.
            if (_shim.State == MelvaLia.FastecShim.FI_STATE_ARM)
            {
                if (current <= _shim.TriggerFrame)
                {
                    _prgPreTriggerImages = current;
                    // The signed arithmetic avoids unsigned wrap-around. With current 3 and
                    // non-user 10, the result is -7, which becomes 0 instead of a huge uint.
                    int tmp = (int)current - (int)_shim.ActualPreTriggerFramesNonUser;
                    if (tmp < 0)
                    {
                        tmp = 0;
                    }
                    _prgUserPreTriggerImages = (uint)tmp;
                    if (_prgUserPreTriggerImages > _shim.RequestedPreTriggerFrames)
                    {
                        _prgUserPreTriggerImages = _shim.RequestedPreTriggerFrames;
                    }
                }
            }
            else if (_shim.State == MelvaLia.FastecShim.FI_STATE_RECORD)
            {
                // Post-trigger example: current 120 and _prgPreTriggerImages 50 give 70
                // post-trigger frames. With non-user post frames 5 and MaxUserPostTriggerFrames
                // 60, 70 + 5 exceeds 60, so the user post-trigger count becomes 60 − 5 = 55.
                int tmp = (int)current - (int)_prgPreTriggerImages;
                if (tmp < 0)
                {
                    tmp = 0;
                }
                _prgPostTriggerImages = (uint)tmp;
                _prgUserPostTriggerImages = _prgPostTriggerImages;
                if ((_prgUserPostTriggerImages + _shim.ActualPostTriggerFramesNonUser) > _shim.MaxUserPostTriggerFrames)
                {
                    _prgUserPostTriggerImages = _shim.MaxUserPostTriggerFrames - _shim.ActualPostTriggerFramesNonUser;
                }
            }

            // Keeps the running maximum, so a smaller later report does not lower the total.
            if (current > _totalImages)
            {
                _totalImages = current;
            }

            if (RecordingProgressUpdate != null)
            {
                // Raised with this feed as sender rather than the shim, and the three values are
                // passed through untouched.
                RecordingProgressUpdate(this, num_frames, trigger, current);
            }
        }

        private void _shim_DownloadProgressUpdate(object sender, uint max, uint start, uint end, uint current, uint rcvd, uint dropped)
        {
            // Log-and-relay only. The six counters go to subscribers exactly as received, with
            // this feed as sender.
            LogString("FastecModalFeed._shim_DownloadProgressUpdate (" + MelvaLia.FastecShim.CommandCodeString(_shim.State) + ") - max = " + max.ToString() + " start = " + start.ToString() +
                " end = " + end.ToString() + " current = " + current.ToString() + " proc = " + rcvd.ToString() + " dropped = " + dropped.ToString());

            if (DownloadProgressUpdate != null)
            {
                DownloadProgressUpdate(this, max, start, end, current, rcvd, dropped);
            }
        }

        /// <summary>
        /// Polls the shim's state on demand. Any code outside the five known states, including
        /// undefined, reads as Disconnected.
        /// </summary>
        public QUAVIREX.Common.CameraFeedState CurrentCameraState
        {
            get
            {
                switch (_shim.CurrentCameraState)
                {
                    case MelvaLia.FastecShim.FI_STATE_UNDEFINED:
                        return CameraFeedState.Disconnected;
                    case MelvaLia.FastecShim.FI_STATE_IDLE:
                        return CameraFeedState.Idle;
                    case MelvaLia.FastecShim.FI_STATE_ARM:
                        return CameraFeedState.Arm;
                    case MelvaLia.FastecShim.FI_STATE_RECORD:
                        return CameraFeedState.Record;
                    case MelvaLia.FastecShim.FI_STATE_PLAYBACK:
                        return CameraFeedState.Playback;
                    default:
                        return CameraFeedState.Disconnected;
                }
            }
        }

        /// <summary>
        /// Translates the shim's state code into CameraFeedState and raises StateChanged with this
        /// feed as sender. NONE, UNDEFINED and any unknown code all map to Disconnected.
        /// </summary>
        private void _shim_StateChanged(object sender, object state)
        {
            QUAVIREX.Common.CameraFeedState feedState = CameraFeedState.Disconnected;
            // The state arrives boxed as object. Unboxing to uint throws InvalidCastException if
            // the boxed value is any other type.
            uint newState = (uint)state;

            LogString("FastecModalFeed._shim_StateChanged - newState = " + MelvaLia.FastecShim.CommandCodeString(newState));
            LogFlush();

            switch (newState)
            {
                case MelvaLia.FastecShim.FI_STATE_IDLE:
                    feedState = CameraFeedState.Idle;
                    break;
                case MelvaLia.FastecShim.FI_STATE_ARM:
                    feedState = CameraFeedState.Arm;
                    break;
                case MelvaLia.FastecShim.FI_STATE_RECORD:
                    feedState = CameraFeedState.Record;
                    break;
                case MelvaLia.FastecShim.FI_STATE_PLAYBACK:
                    // Entering playback is when the final counts become readable. The code tries
                    // once to make the actual values valid, and logs if it cannot; playback is
                    // still reported either way.
                    if (!_shim.ActualValuesValid)
                    {
                        LogString("FastecModalFeed._shim_StateChanged (" +
                            MelvaLia.FastecShim.CommandCodeString(newState) +
                            ") - calling UpdateActualValues!");
                        LogFlush();

                        UpdateActualValues();
                    }
                    if (!_shim.ActualValuesValid)
                    {
                        LogString("FastecModalFeed._shim_StateChanged (" +
                            MelvaLia.FastecShim.CommandCodeString(newState) +
                            ") - Unable to update actual values!");
                        LogFlush();
                    }

                    if (RecordingProgressUpdate != null)
                    {
                        // Sends a synthetic final progress step: PlaybackAvailImages as both frame
                        // count and current position, and the non-user pre-trigger count as the
                        // trigger.
                        RecordingProgressUpdate(this, PlaybackAvailImages, PlaybackNonUserTrigger, PlaybackAvailImages);
                    }
                    feedState = CameraFeedState.Playback;
                    break;
                case MelvaLia.FastecShim.FI_STATE_NONE:
                case MelvaLia.FastecShim.FI_STATE_UNDEFINED:
                default:
                    feedState = CameraFeedState.Disconnected;
                    break;
            }

            if (StateChanged != null)
            {
                StateChanged(this, feedState);
            }
        }

        private void _shim_CameraReconfiguring(object sender)
        {
            if (CameraReconfiguring != null)
            {
                CameraReconfiguring(sender);
            }
        }

        public uint StoredImages
        {
            get { return _storedImages; }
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
        /// <summary>
        /// The Acq* properties follow one rule: the shim's actual values when ActualValuesValid,
        /// otherwise the _prg counts from progress events. The two NonUser properties always read
        /// the shim.
        /// </summary>
        public uint AcqPostTriggerImages
        {
            get
            {
                if (_shim.ActualValuesValid)
                {
                    return _shim.ActualPostTriggerFrames;
                }
                else
                {
                    return _prgPostTriggerImages;
                }
            }
        }
        public uint AcqUserPostTriggerImages
        {
            get
            {
                if (_shim.ActualValuesValid)
                {
                    return _shim.ActualPostTriggerFramesUser;
                }
                else
                {
                    return _prgUserPostTriggerImages;
                }
            }
        }
        public uint AcqNonUserPreTriggerImages
        {
            get
            {
                return _shim.ActualPreTriggerFramesNonUser;
            }
        }
        public uint AcqNonUserPostTriggerImages
        {
            get
            {
                return _shim.ActualPostTriggerFramesNonUser;
            }
        }
        public uint AcqPreTriggerImages
        {
            get
            {
                if (_shim.ActualValuesValid)
                {
                    return _shim.ActualPreTriggerFrames;
                }
                else
                {
                    return _prgPreTriggerImages;
                }
            }
        }
        public uint AcqUserPreTriggerImages
        {
            get
            {
                if (_shim.ActualValuesValid)
                {
                    return _shim.ActualPreTriggerFramesUser;
                }
                else
                {
                    return _prgUserPreTriggerImages;
                }
            }
        }
        public uint AcqTotalImages
        {
            get
            {
                if (_shim.ActualValuesValid)
                {
                    // The sum of the pre- and post-trigger counts from whichever source is valid.
                    // For example, 50 pre and 70 post report 120.
                    return _shim.ActualPreTriggerFrames + _shim.ActualPostTriggerFrames;
                }
                else
                {
                    return _prgPreTriggerImages + _prgPostTriggerImages;
                }
            }
        }
        public uint AcqUserTotalImages
        {
            get
            {
                if (_shim.ActualValuesValid)
                {
                    return _shim.ActualPreTriggerFramesUser + _shim.ActualPostTriggerFramesUser;
                }
                else
                {
                    return _prgUserPreTriggerImages + _prgUserPostTriggerImages;
                }
            }
        }
        public uint ReqPreTriggerFramesNonUser
        {
            get { return _shim.RequestedPreTriggerFramesNonUser; }
        }
        public uint ReqPostTriggerFramesNonUser
        {
            get { return _shim.RequestedPostTriggerFramesNonUser; }
        }

        public Rectangle ImageToSensorRectangle(Rectangle imageRect)
        {
            return _shim.ImageToSensorRectangle(imageRect);
        }

        private void _shim_PropertiesChanged(object sender, ushort flags, bool changesComplete)
        {
            // The shim's flags argument is dropped; subscribers see only whether the change set is
            // complete.
            if (CameraPropertiesChanged != null)
            {
                CameraPropertiesChanged(sender, changesComplete);
            }
        }

        private void _shim_LiveFrame(object sender, Image img)
        {
            if (LiveFrame != null)
            {
                LiveFrame(sender, img);
            }
        }

        private void _shim_LiveStreamingStateChanged(object sender, bool enabled)
        {
            if (LiveStreamingStateChanged != null)
            {
                LiveStreamingStateChanged(sender, enabled);
            }
        }

        #region CameraSupport Abstract Implementations

        /// <summary>
        /// Determines if camera is functional.
        /// </summary>
        public override bool IsCameraAvailable(uint msTimeout)
        {
            Stopwatch tmout_timer = Stopwatch.StartNew();
            List<nint> handles;
            List<string> names;
            List<string> models;
            List<string> serials;

            do
            {
                _shim.GetAvailableCameras(out handles, out names, out models, out serials);
                if (handles.Count > 0)
                {
                    foreach (string model in models)
                    {
                        if (ValidateFastecModel(model))
                        {
                            return true;
                        }
                    }
                }
                Thread.Sleep(100);
            } while (tmout_timer.Elapsed.TotalMilliseconds < msTimeout);

            return false;
        }

        /// <summary>
        /// Obtains handles and names of valid cameras
        /// </summary>
        public bool GetAllValidCameras(out List<nint> handles, out List<string> names, out List<string> models, out List<string> serials)
        {
            _shim.GetAvailableCameras(out handles, out names, out models, out serials);

            // Filter out all invalid models
            for (int i = 0; i < handles.Count; i++)
            {
                // Removing at i shifts later entries down, so i-- re-examines the same slot. For
                // example, with models A(bad), B(good), entry 0 is removed, i returns to 0, and B
                // is checked next.
                if (!ValidateFastecModel(models[i]))
                {
                    handles.RemoveAt(i);
                    names.RemoveAt(i);
                    models.RemoveAt(i);
                    serials.RemoveAt(i);
                    i--;
                }
            }
            return handles.Count > 0;
        }

        /// <summary>
        /// don't know but assuming not (we don't have any fastec color cameras)
        /// </summary>
        public override bool FoundColorCamera
        {
            get { return false; }
        }

        /// <summary>
        /// confirms mono camera has not extended model number "xxxxXxC"
        /// </summary>
        private bool ValidateFastecModel(string model)
        {
            if (model.StartsWith("IL5Q") && !model.Contains("C"))
            {
                return true;
            }
            if (model.StartsWith("HS5") && model.Contains("Q") && !model.Contains("C"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loops until it can decide. It returns true if the current handle is still listed or a
        /// new camera activates, and false if the selector declines or activation fails. It loops
        /// while no valid camera is present. On each timeout it asks the user; Cancel throws
        /// NoCameraException and Retry restarts the timer, so it never returns false for lack of
        /// cameras.
        /// </summary>
        private bool GetCamera(uint msTimeout, bool initLive = true, bool initPlayback = true)
        {
            Stopwatch tmout_timer = Stopwatch.StartNew();

            while (true)
            {
                GetAllValidCameras(out var handles, out var names, out var models, out var serials);
                if (handles.Count > 0)
                {
                    // An already-active camera that is still listed wins, and no selector or
                    // activation runs.
                    if (_cameraHandle != IntPtr.Zero)
                    {
                        for (int i = 0; i < handles.Count; i++)
                        {
                            if (handles[i] == _cameraHandle)
                            {
                                return true;
                            }
                        }
                    }

                    if (_selectCameraDelegate != null)
                    {
                        // if there is a delegate, it's primary purpose is generally to prompt the user for the camera to use
                        IntPtr selCam = _selectCameraDelegate(this);
                        if (selCam == IntPtr.Zero)
                        {
                            return false;
                        }

                        // The selector's handle is activated as returned; it is not checked
                        // against the valid list first.
                        _cameraHandle = _shim.ActivateCamera(selCam, true, true);
                        if (_cameraHandle != IntPtr.Zero)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // otherwise just use the first one we find
                        _cameraHandle = IntPtr.Zero;
                        _cameraHandle = _shim.ActivateCamera(handles[0], true, true);
                        if (_cameraHandle != IntPtr.Zero)
                        {
                            return true;
                        }
                    }
                    // Once any valid camera is seen, a failed activation ends the call with false
                    // rather than polling again.
                    return false;
                }

                Thread.Sleep(100);

                // The timeout check runs only after a pass that found no valid camera, followed by
                // the 100 ms sleep.
                if (tmout_timer.Elapsed.TotalMilliseconds >= msTimeout)
                {
                    if (MessageBox.Show("No cameras detected.  Please connect camera and press retry.  Cancel will close the application.", 
                                        "No Camera", MessageBoxButtons.RetryCancel, MessageBoxIcon.Stop) == DialogResult.Cancel)
                    {
                        throw new NoCameraException();
                    }

                    tmout_timer.Reset();
                    tmout_timer.Start();
                }
            }
        }

        /// <summary>
        /// Activates one named camera without prompting. It returns false for a zero handle, for a
        /// different camera already attached, or for a handle that is not present with a valid
        /// model. Re-requesting the handle already held activates it again.
        /// </summary>
        private bool GetSpecificCamera(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
            {
                return false;
            }
            if (_cameraHandle != IntPtr.Zero && _cameraHandle != handle)
            {
                LogString("FastecCameraFeed.GetSpecificCamera - Different camera already attached");
                LogFlush();
                return false;
            }
            _shim.GetAvailableCameras(out var handles, out var names, out var models, out var serials);
            for (int i = 0; i < handles.Count; i++)
            {
                if (ValidateFastecModel(models[i]) && handles[i] == handle)
                {
                    _cameraHandle = IntPtr.Zero;
                    _cameraHandle = _shim.ActivateCamera(handles[i], true, true);
                    if (_cameraHandle != IntPtr.Zero)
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
            get { return _cameraHandle != IntPtr.Zero; }
        }

        public override string CameraModel
        {
            get { return _shim.ActiveCameraModel; }
        }

        public override enCameraModel CameraType
        {
            get { return enCameraModel.MONO_FASTEC; }
        }

        public override string CameraSerialNumber
        {
            get { return _shim.ActiveCameraSerialNumber; }
        }

        public override string GetCameraSerialNumber(int camIdx)
        {
            // This feed drives a single camera, so only index 0 has a serial number; any other
            // index throws ArgumentException.
            if (camIdx == 0)
            {
                return _shim.ActiveCameraSerialNumber;
            }
            throw new ArgumentException("FastecModalFeed.GetCameraSerialNumber - non-zero camIdx");
        }

        /// <returns>Camera firmware version</returns>
        public string GetCameraFirmwareVersion(bool refresh)
        {
            return _shim.GetActiveCameraFirmwareVersion(refresh);
        }

        /// <summary>
        /// Wraps GetSpecificCamera so any exception becomes false, after logging.
        /// </summary>
        public bool IsSpecificCameraReady(IntPtr handle)
        {
            try
            {
                if (!GetSpecificCamera(handle))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogString("FastecCameraFeed.IsSpecificCameraReady - Exception:" + Environment.NewLine + ex.ToString());
                LogFlush();
                return false;
            }
            return true;
        }

        public void SetFPN()
        {
            // Writes FPN_Mode only when it differs from the sensor mode, so repeated calls do not
            // reconfigure the camera.
            if (_shim.FPN_Mode != MelvaLia.FastecShim.FI_FPN_MODE_SENSOR)
            {
                LogString("FastecModalFeed.SetFPN - setting FPN_Mode to Fastec.FI_FPN_MODE_SENSOR");
                _shim.FPN_Mode = MelvaLia.FastecShim.FI_FPN_MODE_SENSOR;
            }
        }

        /// <summary>
        /// Verify if this PC is setup for the camera connection
        /// </summary>
        /// <returns>true = setup properly</returns>
        public bool  CheckAdaptorSettings(string cameraModal, out string issue)
        {
            issue = string.Empty;

            string nicId = _shim.CameraInterfaceName;
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (networkInterface.Id == nicId)
                {
                    LogString($"FastecModalFeed::CheckAdaptorSettings() NetworkInterfaceType = {networkInterface.NetworkInterfaceType}");

                    // A matched adaptor of any non-Ethernet type fails at once, whatever its
                    // operational status.
                    if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
                    {
                        issue = "Only direct ethernet connections are supported for MX cameras.";
                        return false;
                    }

                    if (networkInterface.OperationalStatus == OperationalStatus.Up)
                    {
                        if (networkInterface.Supports(NetworkInterfaceComponent.IPv4))
                        {
                            IPInterfaceProperties properties = networkInterface.GetIPProperties();
                            if (properties != null)
                            {
                                // Example: an adaptor with MTU 1500 passes only when CameraModel
                                // starts with "HS5". With an MTU of 9000 or more, any model
                                // passes.
                                IPv4InterfaceProperties ipv4_properties = properties.GetIPv4Properties();
                                if (ipv4_properties != null)
                                {
                                    // HS cameras do not require jumbo packets and Alexandria/IL cameras do.
                                    if (((CameraModel != null) && CameraModel.StartsWith("HS5")) || (ipv4_properties.Mtu >= 9000))
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        issue = "Jumbo packets are not enabled." + Environment.NewLine + "Download of recordings will fail!";
                                        return false;
                                    }
                                }
                            }
                        }
                        // Reached when the adaptor is up but lacks IPv4 support, or
                        // GetIPProperties or GetIPv4Properties returned null.
                        issue = "Could not retrieve network adaptor properties";
                        return false;
                    }
                    else
                    {
                        issue = "Network adaptor not active";
                        return false;
                    }
                }
            }
            // Reached when no adaptor Id matched, including when the shim's interface name is
            // empty or null.
            issue = "Network adaptor not found.";
            return false;
        }

        public bool CheckForSameCameraFrameSizePosition(AppSettingsModal appSettings)
        {
            // Any one of the four geometry values differing from the saved settings makes the
            // frame count as changed.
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
        /// Picks the largest 16:9 size from the tables that fits the sensor, and centres it.
        /// Example: with a 1280×1024 sensor, 1920×1080 and 1600×900 do not fit and 1280×720 does,
        /// giving offsets (1280−1280)/2 = 0 and (1024−720)/2 = 152.
        /// </summary>
        public void GetDefaultROI(out ushort width, out ushort height,
                                  out ushort offsetX, out ushort offsetY)
        {
            width = 0;
            height = 0;

            for (int i = 0; i < width16.Length; i++)
            {
                if (_shim.MaxWidth >= width16[i] && _shim.MaxHeight >= height9[i])
                {
                    width = width16[i];
                    height = height9[i];
                    break;
                }
            }
            if (width == 0 || height == 0)
            {
                width = _shim.MaxWidth;
                height = _shim.MinHeight;
            }

            // The integer division rounds an odd margin down, so a 1-pixel spare column sits on
            // the right or bottom.
            offsetX = (ushort)((_shim.MaxWidth - width) / 2);
            offsetY = (ushort)((_shim.MaxHeight - height) / 2);
        }

        /// <summary>
        /// Only commands the idle state; the settings argument is not read here.
        /// </summary>
        public void RestartFeed(AppSettingsModal appSettings)
        {
            // a hard reset of the camera is required before a new ROI registers
            _shim.StateControl(MelvaLia.FastecShim.FI_STATE_IDLE, false);
        }

        public string StateString
        {
            get { return _shim.StateString; }
        }

        public void ForceCameraIdle()
        {
            _shim.ForceCameraIdle();
        }

        public QUAVIREX.Common.UI.ICameraProperties Properties
        {
            get { return _shim; }
        }

        public void InitializeStreams(bool initLive, bool initPlayback)
        {
            _shim.InitializeStreams(initLive, initPlayback);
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

        public void LiveDisable()
        {
            // Skipped when no camera is activated, so StopFeed can run after a disconnect or Reset
            // without commanding the shim.
            if (_cameraHandle != IntPtr.Zero)
            {
                _shim.LiveDisable();
            }
        }

        public void PlaybackReset()
        {
            _shim.PlaybackReset();
        }

        public bool PlaybackLoop
        {
            get { return _shim.PlaybackLoop; }
            set { _shim.PlaybackLoop = value; }
        }
        public void PlaybackPlay()
        {
            // Play sends Continuous with no frame. Pause and MoveTo both send Pause, and MoveTo
            // adds the target frame, so seeking leaves playback paused.
            _shim.PlaybackControl(PlaybackAction.Continuous, null);
        }
        public void PlaybackPause()
        {
            _shim.PlaybackControl(PlaybackAction.Pause, null);
        }
        public void PlaybackMoveTo(uint frame_num)
        {
            _shim.PlaybackControl(PlaybackAction.Pause, frame_num);
        }

        public uint PlaybackTrigger
        {
            get { return _shim.PlaybackTrigger; }
        }

        public uint PlaybackAvailImages
        {
            // Adds one to PlaybackCurrentMax. For example, a max of 999 reports 1000 images, which
            // _shim_StateChanged sends as both count and position on entering playback.
            get { return _shim.PlaybackCurrentMax + 1; }
        }

        public uint PlaybackNonUserTrigger { get { return _shim.ActualPreTriggerFramesNonUser; } }

        public bool DownloadStart(string outputFile,
                                  QUAVIREX.Common.UI.UserRecProps uProps,
                                  QUAVIREX.Common.UI.GetAnswerHandler getAnswer,
                                  QUAVIREX.Common.UI.ShowVisibleWarningHandler showWarning,
                                  uint? turboDelayOverride,
                                  bool amplifyOnDownload = false,
                                  float actualFramerate = 0.0f,
                                  bool isModal = false)
        {
            // Passes every argument through unchanged. Download progress and outcome reach
            // subscribers through the relayed DownloadProgressUpdate, DownloadComplete,
            // DownloadCancelled and FatalDownloadFailure events.
            return _shim.DownloadStart(outputFile, uProps, getAnswer, showWarning, turboDelayOverride, amplifyOnDownload, actualFramerate, isModal);
        }

        public void DownloadCancel()
        {
            LogString("FastecModalFeed.DownloadCancel - calling _shim.DownloadCancel");
            _shim.DownloadCancel(false);
        }

        /// <summary>
        /// Both commands return true unconditionally; the result does not reflect whether the
        /// camera acted.
        /// </summary>
        public bool PowerDownCamera()
        {
            _shim.StateControl(MelvaLia.FastecShim.FI_STATE_POWERDOWN, false);
            return true;
        }
        public bool UpdateCameraFirmware()
        {
            _shim.StateControl(MelvaLia.FastecShim.FI_STATE_UPDATE, false);
            return true;
        }

        public Boolean AdjustTrigger(out bool error)
        {
            LogString("FastecModalFeed.AdjustTrigger");
            LogFlush();

            return _shim.AdjustTrigger(out error);
        }

        /// <summary>
        /// Refuses unless the shim is idle. It then zeroes every progress counter, so the running
        /// maximum and the ARM and RECORD derivations start fresh for this capture.
        /// </summary>
        public bool StartCapture()
        {
            LogString("FastecModalFeed.StartCapture");

            // check state as required
            if (_shim.State != MelvaLia.FastecShim.FI_STATE_IDLE)
            {
                LogString("FastecModalFeed.StartCapture - current state is not FI_STATE_IDLE - Aborting");
                return false;
            }

            _storedImages = 0;
            _totalImages = 0;
            _prgPostTriggerImages = 0;
            _prgPreTriggerImages = 0;
            _prgUserPreTriggerImages = 0;
            _prgUserPostTriggerImages = 0;

            _shim.StateControl(MelvaLia.FastecShim.FI_STATE_ARM, false);
            return true;
        }

        /// <summary>
        /// Refuses unless armed. Entering record with IsModalTrigger is what makes the progress
        /// handler start deriving post-trigger counts.
        /// </summary>
        public bool TriggerCapture()
        {
            LogString("FastecModalFeed.TriggerCapture");
            LogFlush();

            // check state as required
            if (_shim.State != MelvaLia.FastecShim.FI_STATE_ARM)
            {
                LogString("FastecModalFeed.TriggerCapture - current state is not FI_STATE_ARM - Aborting");
                LogFlush();

                return false;
            }

            _shim.StateControl(MelvaLia.FastecShim.FI_STATE_RECORD, IsModalTrigger);

            return true;
        }

        /// <summary>
        /// Forces idle from any state, with no state check, and reports true.
        /// </summary>
        public bool AbortCapture()
        {
            _shim.StateControl(MelvaLia.FastecShim.FI_STATE_IDLE, false);
            return true;
        }

        public bool CompleteModalCapture()
        {
            _shim.StateControl(MelvaLia.FastecShim.FI_STATE_PLAYBACK, false);
            return true;
        }
        public bool FramerateQualitySupported
        {
            get { return false; }
        }

        public event CameraEventHandler CameraUnplugged;

        public bool IsUpdateComplete()
        {
            return _shim.IsUpdateComplete();
        }

        #endregion

        /// <summary>
        /// Resets the inherited indices and DAQ state. It then caps the count at one, whatever
        /// AvailableCamerasCount reports, so camIdx 0 is the only index later methods accept.
        /// </summary>
        public override uint DiscoverCameras()
        {
            _camerasFound = 0;
            _leftIdx = _rightIdx = -1;
            SetDaqAcqState(ModalDaqAcqState.Unspecified);
            _camerasFound = _shim.AvailableCamerasCount > 0 ? 1u : 0u;
            return _camerasFound;
        }

        /// <summary>
        /// Stores the settings even when nothing was found. _camerasFound comes from
        /// DiscoverCameras, so calling this first returns false.
        /// </summary>
        public override bool InitializeCameras(bool resetCameraProperties, AppSettingsModal appSettingsModal, AppSettingsShared appSettingsShared)
        {
            _appSettingsModal = appSettingsModal;
            _appSettingsShared = appSettingsShared;

            if (_camerasFound > 0)
            {
                for (int camIdx = 0; camIdx < _camerasFound; camIdx++)
                {
                    InitCamera(camIdx, resetCameraProperties);
                }
                return true;
            }
            return false;
        }

        private void InitCamera(int camIdx, bool resetCameraProperties)
        {
            _shim.ResetExtIO();
        }

        /// <summary>
        /// Returns null for an index outside 0.._camerasFound−1, or if building or refreshing
        /// throws. On success the caller gets a Replicate copy, never the cached object.
        /// </summary>
        public override CameraProperties GetCurrentCameraProperties(int camIdx)
        {
            CameraProperties properties = null;
            if (camIdx < 0 || camIdx >= _camerasFound)
            {
                return properties;
            }

            try
            {
                if (_cameraProps == null)
                {
                    _cameraProps = new FastecCameraProperties(_shim, this, camIdx, -1.0f, false, 0);
                }
                else
                {
                    // Refreshes the cache with framerateReq -1 instead of rebuilding it.
                    UpdateCameraProperties(camIdx, -1);
                }
                properties = _cameraProps.Replicate();
            }
            catch (Exception)
            {
                return null;
            }
            return properties;

        }

        /// <summary>
        /// Rebuilds when the cache is missing or holds another index, otherwise updates it in
        /// place. It always passes maximizeHRes false and MinimumHeightOverride (0). An
        /// out-of-range index leaves the cache untouched.
        /// </summary>
        public void UpdateCameraProperties(int camIdx, float framerateReq = -1.0f)
        {
            if (_camerasFound > 0 && (camIdx >= 0 && camIdx < _camerasFound))
            {
                bool maximizeHRes = false;

                if (_cameraProps == null || _cameraProps.CameraIndex != camIdx)
                {
                    _cameraProps = new FastecCameraProperties(_shim, this, camIdx, framerateReq, maximizeHRes, MinimumHeightOverride);
                }
                else
                {
                    _cameraProps.Update(camIdx, framerateReq, maximizeHRes, MinimumHeightOverride);
                }
            }
        }

        public override void UpdateCameraFramerate(float framerateVal)
        {
            _shim.Framerate = framerateVal;
        }

        public override bool UseEfsShutter
        {
            get { return false; }
        }

        public override void UpdateCameraShutter(float shutterVal)
        {
            _shim.Shutter = shutterVal;
        }

        public override bool GainSupported
        {
            get { return false; }
        }

        public override bool AnalogGainSupported
        {
            get { return true; }
        }

        public override void UpdateCameraAnalogGain(enAnalogGain analogGainVal)
        {
            // Like the image-format setter below, it writes the shim only on an actual change.
            if (_shim.AnalogGain != analogGainVal)
            {
                _shim.AnalogGain = analogGainVal;
            }
        }

        public override void UpdateCameraImageFormat(enImageFormat bitDepth)
        {
            if (_shim.ImageFormat != bitDepth)
            {
                _shim.ImageFormat = bitDepth;
            }
        }

        /// <summary>
        /// An empty rectangle with bpp 0 changes nothing. Bpp 0 and 12 both force 8-bit mono, no
        /// binning and the cached analog gain, then apply the rectangle; any other bpp throws. It
        /// reads _cameraProps.AnalogGain, so the cache must already exist.
        /// </summary>
        public override void UpdateImageBppSizeOffset(Rectangle tgtRect, int tgtBpp)
        {
            if (tgtRect.IsEmpty && tgtBpp == 0)
            {
                return;
            }

            switch (tgtBpp)
            {
                case 0:
                case 12:
                    if (Properties.ImageFormat != enImageFormat.F8_MONO)
                    {
                        Properties.ImageFormat = enImageFormat.F8_MONO;
                    }
                    if (Properties.Binning != enBinning.BIN_NONE)
                    {
                        Properties.Binning = enBinning.BIN_NONE;
                    }
                    if (Properties.AnalogGain != _cameraProps.AnalogGain)
                    {
                        Properties.AnalogGain = _cameraProps.AnalogGain;
                    }
                    // The four geometry writes are bracketed by AccumulateCaptureSettingChanges
                    // true and false, and the false write comes only after all four are set.
                    Properties.AccumulateCaptureSettingChanges = true;
                    Properties.Width = (ushort)tgtRect.Width;
                    Properties.Height = (ushort)tgtRect.Height;
                    Properties.Left = (ushort)tgtRect.Left;
                    Properties.Top = (ushort)tgtRect.Top;
                    Properties.AccumulateCaptureSettingChanges = false;
                    break;
                default:
                    throw new Exception("FastecModalFeed.UpdateImageBppSizeOffset - tgtBpp must be 0 or 12!");
            }
        }

        /// <summary>
        /// Refreshes the cache, then passes it (not a copy) to _sipd if one is set. A negative
        /// index or no discovered camera does nothing.
        /// </summary>
        public override void ImagePropertiesUpdate(int camIdx)
        {
            if (_camerasFound > 0 && camIdx >= 0)
            {
                UpdateCameraProperties(camIdx, -1);
                _sipd?.Invoke(_cameraProps, enAcquisitionType.MODAL);
            }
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

        public override void Reset()
        {
            // The handle is zeroed before DeactivateCamera. It runs only while a camera is held,
            // so repeated Reset calls are harmless.
            if (_cameraHandle != IntPtr.Zero)
            {
                _cameraHandle = IntPtr.Zero;
                _shim.DeactivateCamera(false);
            }
        }

        /// <summary>
        /// Initializes the found camera, takes it (ActivateFeed) and reports its properties to the
        /// pane; frames then arrive through the live stream.
        /// </summary>
        public override bool InitializeFeed(bool resetCameraProperties, AppSettingsModal appSettingsModal, AppSettingsShared appSettingsShared)
        {
            // The order matters. InitializeCameras must succeed before ActivateFeed can pick a
            // camera, and ImagePropertiesUpdate(0) needs both. The || stops at the first failure,
            // and on failure _grabImages is left unchanged.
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
        /// Saves the shared settings, commands idle, then re-enables grabbing and the live stream,
        /// in that order.
        /// </summary>
        public override void RestartFeed(AppSettingsModal appSettingsModal, AppSettingsShared appSettingsShared)
        {
            _appSettingsShared = appSettingsShared;
            RestartFeed(appSettingsModal);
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

        public override bool GetCurrentCameraProperties(int camIdx, CameraProperties props)
        {
            // A null props skips the query and returns false. A non-null props must be a
            // FastecCameraProperties, or the cast throws InvalidCastException; it is filled by
            // CopyTo from a fresh copy.
            FastecCameraProperties current = props != null ? GetCurrentCameraProperties(camIdx) as FastecCameraProperties : null;
            current?.CopyTo((FastecCameraProperties)props);
            return current != null;
        }

        /// <summary>
        /// The camera has no digital gain (GainSupported is false): nothing to set.
        /// </summary>
        public override void UpdateCameraGain(float gainVal)
        {
        }

        public override bool FrameUpdateRequired(CameraProperties cp)
        {
            // True when any of width, height, left or top differs from cp. The frame-rate check
            // below compares floats directly.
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

        public override void SetExtFrameTriggerMode(bool enable)
        {
            // Configures the shim first, then records the choice in the static flag shared with
            // ModalFeed.
            SetExternalSyncIn(enable);
            ModalFeed._extTrigEnabled = enable;
        }

        /// <summary>
        /// Needs DiscoverCameras to have found a camera. GetCamera's 10-second timeout only decides
        /// when the user is prompted; it does not make this return false.
        /// </summary>
        public override bool ActivateFeed()
        {
            if (_camerasFound <= 0)
            {
                return false;
            }
            if (!GetCamera(10000, true, true))
            {
                return false;
            }
            return true;
        }

        public override bool IsActive
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Example: rate 2000 and duration 1.5 give frame time 0.0005 s and 3000 buffered frames.
        /// Rate 1000 and duration 0.0015 give 1.5, rounded up to 2.
        /// </summary>
        public override void UpdateFramerateAndDuration(double rate, double duration)
        {
            double frameTime = 1.0 / rate;

            _frameTimeSec = frameTime;

            _bufferedFrames = (int)Math.Ceiling(duration * rate);
        }

        /// <summary>
        /// Acts only on a change. _daqAcquire becomes true on entering Running and false on any
        /// other state, and AcquisitionActive reports it.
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
                if (_daqAcqState != ModalDaqAcqState.Running && _daqAcquire == true)
                {
                    _daqAcquire = false;
                }
            }
        }

        public override bool AcquisitionActive
        {
            get
            {
                return _daqAcquire;
            }
        }

        /// <summary>
        /// Manages the mechanics of InitRecordingFrames for Fastec
        /// </summary>
        public void PrepForAcquisition()
        {
            _shim.InitRecordingFrames(0u, (uint)Math.Ceiling(_bufferedFrames * _frameBufferMultiplier));
        }

        public void Log_IOSettings(string hdr = null)
        {
            _shim.Log_IOSettings(hdr);
        }

        public void Log_IOSettingsSyncIn(string hdr = null)
        {
            _shim.Log_IOSettingsSyncIn(hdr);
        }

        public void Log_ModalSetup(string hdr = null)
        {
            _shim.Log_ModalSetup(hdr);
        }

        public bool SetUpSyncIn(float extFramerate)
        {
            return _shim.SetUpSyncIn(extFramerate);
        }

        public void SetExternalSyncIn(bool enable)
        {
            _shim.EnableExternalSyncIn(enable);
        }

        public void LogCurrentSyncInSettings()
        {
            // Refreshes the shim's current I/O settings before logging them, so the log reflects
            // the camera's present configuration.
            _shim.CurrentIOSettings();
            _shim.Log_CurrentSyncInSettings("Current SyncIn settings:");
        }

        public override int AcquisitionFrameTimeout
        {
            get
            {
                return _acqFrameTimeout;
            }
            set
            {
                _acqFrameTimeout = value;
            }
        }

        public override uint ActualFrameCount 
        { 
            get 
            { 
                // The shim's TotalFrames. ActualCameraFrames below reads ActualTotalFrames
                // instead.
                return _shim.TotalFrames; 
            }
        }

        public uint ActualCameraFrames
        {
            get
            {
                return _shim.ActualTotalFrames;
            }
        }

        public override ushort MinimumHeightOverride
        {
            get { return 0; }
        }

        public override float MaximumUseableFramerate(int camIdx)
        {
            // The same shim maximum for any camIdx.
            return _shim.FramerateMax;
        }

        /// <summary>
        /// The three error percentages read the shim's live, playback and download streams
        /// separately.
        /// </summary>
        public float LiveStreamErrorPercent
        {
            get
            {
                return _shim.LiveStreamErrorPercent;
            }
        }

        public float PlaybackStreamErrorPercent
        {
            get
            {
                return _shim.PlaybackStreamErrorPercent;
            }
        }

        public float DownloadStreamErrorPercent
        {
            get
            {
                return _shim.DownloadStreamErrorPercent;
            }
        }

        /// <summary>
        /// Pairs a raw byte array with a timestamp. The constructor keeps the caller's array
        /// reference, so later changes to that array show through _bytes.
        /// </summary>
        public class LightweightImage
        {
            public Byte[] _bytes;
            public DateTime _timeStamp;
            public LightweightImage(Byte[] bytes, DateTime timeStamp)
            {
                _bytes = bytes;
                _timeStamp = timeStamp;
            }
        }
    }
}
