/*
 * Runs a two-stage playback pipeline on thread-pool workers. ReadFrames reads raw frames from
 * _startIndex to _endIndex into _frameQueue, stepping by _frameDelta. AmplifyFrames takes those
 * frames in order, amplifies each against a reference frame and adds the result to _amplQueue,
 * which the display side drains through GetNextAmplifiedFrame. When transient amplification is
 * active, the reader also puts every frame the reference needs into _transQueue, which
 * SetParameters hands to the ProcessRefFrame object. SetParameters must run before FillQueue;
 * FillQueue stops any running workers, returns queued buffers to BufferPool, resets the buffering
 * state and starts both workers again, while CancelFill stops and drains without restarting.
 * Workers and callers coordinate through the Active and CancelRequested flags of two
 * ThreadControlBlock objects and through the buffering-hold fields, whose changes raise
 * BufferHoldChanged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ImageAccess;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    public class PlaybackQueue
    {
        /// <summary>
        /// Receives the hold flag and the number of buffering stops since the last FillQueue. The
        /// event is raised on the caller's thread in FillQueue and GetNextAmplifiedFrame, and on
        /// the amplifier's thread-pool thread in AmplifyFrames.
        /// </summary>
        public delegate void BufferHoldChangedHandler(object sender, bool holding, int stops);
        public event BufferHoldChangedHandler BufferHoldChanged;

        private Form _parentForm;
        private QUAVIREX_log _logger;

        /// <summary>
        /// Their ratio sets _frameDelta in SetParameters.
        /// </summary>
        private double _requestedPlaybackSpeed;
        private double _actualPlaybackSpeed;

        private RecordingProperties _recProps;
        private double _ampFactor;
        private int _brightnessLevel;
        /// <summary>
        /// First frame of the current fill, set by FillQueue; both workers derive every later index
        /// from it.
        /// </summary>
        private uint _startIndex;
        private ImageFileAccess _imageFileAccess;

        /// <summary>
        /// Serializes the stop-and-restart sequences of FillQueue and CancelFill; the workers never
        /// take this lock and only use the control-block flags.
        /// </summary>
        object _threadCtlSync;

        ThreadControlBlock _readThreadCtl;
        ThreadControlBlock _amplThreadCtl;

        /// <summary>
        /// Frames needed to build transient reference frames; it is handed to _prf in SetParameters
        /// and filled by ReadFrames.
        /// </summary>
        BlockingCollection<TmpReadContainer> _transQueue;
        /// <summary>
        /// Raw frames for the playback positions, filled by ReadFrames and taken by AmplifyFrames.
        /// The collection is unbounded, so only the reader's polling keeps it near FRAME_QUEUE_MAX.
        /// </summary>
        BlockingCollection<TmpReadContainer> _frameQueue;
        /// <summary>
        /// Finished frames for display; the amplifier stops adding while AMPL_QUEUE_MAX items are
        /// waiting.
        /// </summary>
        BlockingCollection<AmpContainer> _amplQueue;

        /// <summary>
        /// The hold target is 20 frames plus 10 per buffering stop after the first, capped at five
        /// extra steps, so it ranges from 20 to 70.
        /// </summary>
        const int BUFFERING_HOLD_FRAMES = 20;
        const int BUFFERING_HOLD_INCREMENT = 10;

        /// <summary>
        /// Buffering state shared by GetNextAmplifiedFrame, which starts a hold, and AmplifyFrames,
        /// which ends it.
        /// </summary>
        int _bufferingStops;
        bool _bufferingHold;
        int _bufferingHoldCount;
        DateTime _bufferingHoldStart;

        /// <summary>
        /// Requested speed above which SetParameters warns while transient amplification is active.
        /// </summary>
        readonly int TRANS_AMPL_PB_SPEED_WARN = 30;

        private const int FRAME_QUEUE_MAX = 20;
        private const int AMPL_QUEUE_MAX = 250;

        /// <summary>
        /// Last frame of playback, inclusive in both worker loops.
        /// </summary>
        private uint _endIndex;

        enStereoChannel _stChan;

        private ProcessRefFrame _prf;

        private ushort[] _ampRefFrame;
        /// <summary>
        /// Inclusive window of frames that get a reference frame; frames outside it are amplified
        /// with a null reference.
        /// </summary>
        private uint _ampStartFrame;
        private uint _ampEndFrame;

        /// <summary>
        /// Index step per displayed frame, never below 1; a fractional step is applied by
        /// truncating a product, as in ReadFrames.
        /// </summary>
        private double _frameDelta;

        /// <summary>
        /// When not null, the region variants of the amplification calls are used with this array.
        /// </summary>
        private byte[] _amplifyRegion;

        private string _appId;
        /// <summary>
        /// Once true, this instance does not show the speed warning dialog again.
        /// </summary>
        private bool _sessionTaPbSpeedWarn;

        /// <summary>
        /// Highest frame index already put into _transQueue during this fill; ReadFrames skips
        /// required frames at or below it, and FillQueue and CancelFill reset it to -1.
        /// </summary>
        private int _transQueueLastIdx = -1;

        /// <summary>
        /// Each worker sets its field to its own thread and clears it in its finally block;
        /// FillQueue and CancelFill use them to abort a worker that does not end.
        /// </summary>
        Thread _readFramesThread;
        Thread _amplFramesThread;

        /// <summary>
        /// Label of the last stage each worker passed, updated as it moves through its loop.
        /// </summary>
        string _readFramesStatus = string.Empty;
        string _amplFramesStatus = string.Empty;

        public PlaybackQueue(ImageFileAccess imageFileAccess, Form parentForm, QUAVIREX_log logger, string appId)
        {
            _parentForm = parentForm;
            _logger = logger;

            _appId = appId;

            _threadCtlSync = new object();
            _readThreadCtl = new ThreadControlBlock();
            _amplThreadCtl = new ThreadControlBlock();

            _imageFileAccess = imageFileAccess;

            _transQueue = new BlockingCollection<QUAVIREX.Calculations.TmpReadContainer>();

            _frameQueue = new BlockingCollection<QUAVIREX.Calculations.TmpReadContainer>();

            _amplQueue = new BlockingCollection<AmpContainer>();

            _transQueueLastIdx = -1;
        }

        /// <summary>
        /// Stores the settings for the next FillQueue, may show the speed warning dialog on the
        /// parent form, attaches _transQueue to prf and derives _frameDelta; appSettings and prf
        /// must not be null.
        /// </summary>
        public void SetParameters(RecordingProperties recProps, double requestedPlaybackSpeed, double actualPlaybackSpeed,
            ProcessRefFrame prf, ushort[] ampRefFrame, uint ampStartFrame, uint ampEndFrame,
            IAppSettingsTransAmpWarn appSettings, 
            double ampFactor, int brightnessLevel, uint endIndex, 
            enStereoChannel stChan = enStereoChannel.Mono)
        {
            _recProps = recProps;

            _requestedPlaybackSpeed = requestedPlaybackSpeed;
            _actualPlaybackSpeed = actualPlaybackSpeed;

            _prf = prf;

            _ampRefFrame = ampRefFrame;
            _ampStartFrame = ampStartFrame;
            _ampEndFrame = ampEndFrame;

            _ampFactor = ampFactor;
            _brightnessLevel = brightnessLevel;

            _endIndex = endIndex;

            _stChan = stChan;

            // Despite its name, dontShow is true when the setting asks for the warning and it has
            // not yet appeared in this session, that is, when the dialog is due.
            bool dontShow = appSettings.DispTransAmplPbSpeedWarn && (!_sessionTaPbSpeedWarn);

            // The dialog appears only for transient amplification with a positive factor at
            // requested speeds above 30.
            if (dontShow && _prf.TransientAmplificationActive && _ampFactor > 0.0 && _requestedPlaybackSpeed > TRANS_AMPL_PB_SPEED_WARN)
            {
                // The constructor argument is true when _appId equals either of the two
                // acquisition app ID resources.
                TAmplPbWarnDlg dlg = new TAmplPbWarnDlg((_appId == Controls.Properties.Resources.appID_Acquisition_PointGrey || _appId == Controls.Properties.Resources.appID_Acquisition_Basler));
                if (dlg.ShowDialog(_parentForm) == DialogResult.OK)
                {
                    // After OK, dontShow becomes the negation of GetDontShow(); any other result
                    // leaves it true.
                    dontShow = (!dlg.GetDontShow());
                }
                // Inside this branch the first two conditions already held on entry, so the
                // setting is turned off exactly when dontShow ended up false.
                if ((!_sessionTaPbSpeedWarn) &&
                    appSettings.DispTransAmplPbSpeedWarn 
                    && (!dontShow))
                {
                    appSettings.DispTransAmplPbSpeedWarn = false;
                }

                // Set whatever the answer, so later calls skip the dialog.
                _sessionTaPbSpeedWarn = true;
            }

            // Done on every call, so _prf always reads from the queue that ReadFrames fills.
            _prf.SetQueue(_transQueue);

            // Example: requested 100 and actual 25 give a step of 4, so every fourth frame is
            // queued; a requested speed at or below the actual one plays every frame.
            if (_requestedPlaybackSpeed <= _actualPlaybackSpeed)
            {
                _frameDelta = 1.0;
            }
            else
            {
                _frameDelta = (_requestedPlaybackSpeed / _actualPlaybackSpeed);
            }
        }

        public enStereoChannel StereoChannel
        {
            get
            {
                return _stChan;
            }
        }

        public void PreventPlaybackSpeedWarning()
        {
            _sessionTaPbSpeedWarn = true;
        }

        /// <summary>
        /// Recomputes the hold target from _bufferingStops. Example: 3 stops give an adjustment of
        /// 2 and a target of 20 + 2 * 10 = 40; 0 or 1 stops give 20, and 6 or more give 70.
        /// </summary>
        void AdjustBufferingHoldCount()
        {
            double framesNeeded = (double)(_endIndex - _startIndex) / _frameDelta;

            int stopsAdj = _bufferingStops - 1;
            if (stopsAdj < 0)
            {
                stopsAdj = 0;
            }

            if (stopsAdj > 5)
            {
                stopsAdj = 5;
            }

            _bufferingHoldCount = BUFFERING_HOLD_FRAMES + (stopsAdj * BUFFERING_HOLD_INCREMENT);
        }

        /// <summary>
        /// Raises BufferHoldChanged synchronously on the calling thread.
        /// </summary>
        void NotifyBufferingHoldChanged()
        {
            if (BufferHoldChanged != null)
            {
                BufferHoldChanged(this, _bufferingHold, _bufferingStops);
            }
        }

        /// <summary>
        /// Restarts buffering from currentIndex: it stops both workers, discards everything queued,
        /// resets the buffering counters and starts fresh workers. The caller is blocked until the
        /// old workers have ended or been aborted.
        /// </summary>
        public void FillQueue(uint currentIndex, bool isPlayClick = false)
        {
            _startIndex = currentIndex;

            lock (_threadCtlSync)
            {
                int ct = 0;
                // Cancellation is cooperative: the flags are set, and the loop polls every 50 ms
                // until both workers clear Active in their finally blocks.
                while (_readThreadCtl.Active || _amplThreadCtl.Active)
                {
                    if (_readThreadCtl.Active)
                    {
                        if (!_readThreadCtl.CancelRequested)
                        {
                            _readThreadCtl.CancelRequested = true;
                        }
                    }
                    if (_amplThreadCtl.Active)
                    {
                        if (!_amplThreadCtl.CancelRequested)
                        {
                            _amplThreadCtl.CancelRequested = true;
                        }
                    }

                    ct++;

                    // First true at iteration 600, about 30 seconds in, and then every 100
                    // iterations; only then is a still-active worker aborted.
                    if ((ct % 100 == 0) && ct > 500)
                    {
                        if (_readThreadCtl.Active)
                        {
                            if (_readFramesThread != null)
                            {
                                _readFramesThread.Abort();
                                // If the worker's finally block ran during the join, it has
                                // already cleared the flags and nulled the field; otherwise the
                                // flags are cleared here so the wait loop can end.
                                if (_readFramesThread != null)
                                {
                                    _readFramesThread.Join(1000);
                                }
                                if (_readFramesThread != null)
                                {
                                    _readThreadCtl.Active = false;
                                    _readThreadCtl.CancelRequested = false;
                                }
                            }
                            else
                            {
                                // The thread field is filled only once the queued work item starts
                                // running, so Active with a null field means the worker has not
                                // started.
                                throw new Exception("PlaybackQueue.FillQueue - _readThreadCtl.Active = true, but _readFramesThread = null");
                            }
                        }

                        if (_amplThreadCtl.Active)
                        {
                            if (_amplFramesThread != null)
                            {
                                _amplFramesThread.Abort();
                                if (_amplFramesThread != null)
                                {
                                    _amplFramesThread.Join(1000);
                                }
                                if (_amplFramesThread != null)
                                {
                                    _amplThreadCtl.Active = false;
                                    _amplThreadCtl.CancelRequested = false;
                                }
                            }
                            else
                            {
                                throw new Exception("PlaybackQueue.FillQueue - _amplThreadCtl.Active = true, but _amplFramesThread = null");
                            }
                        }
                    } 

                    Thread.Sleep(50);
                }
            }

            // Each discarded item's pooled buffer goes back to BufferPool; Take is only reached
            // while Count is above zero.
            TmpReadContainer item = null;
            while (_transQueue.Count > 0)
            {
                item = _transQueue.Take();
                BufferPool.Instance.ReleaseBuffer(item._data);
            }
            while (_frameQueue.Count > 0)
            {
                item = _frameQueue.Take();
                BufferPool.Instance.ReleaseBuffer(item._data);
            }
            while (_amplQueue.Count > 0)
            {
                // An amplified item can carry two pooled arrays and an image: both arrays are
                // handed back and the image, if any, is disposed.
                AmpContainer ampItem = _amplQueue.Take();
                BufferPool.Instance.ReleaseBuffer(ampItem._bytes);
                BufferPool.Instance.ReleaseBuffer(ampItem._grayVals);
                ampItem._image?.Dispose();
            }
            // Reset so the reader reads reference frames again from the new position.
            _transQueueLastIdx = -1;

            // A new fill starts with no stops and no hold, with the target back at 20, and
            // listeners are told the hold is off.
            _bufferingStops = 0;
            _bufferingHold = false;
            AdjustBufferingHoldCount();
            NotifyBufferingHoldChanged();

            lock (_threadCtlSync)
            {
                try
                {
                    // Reset comes before queuing each worker. Active is set here, before the
                    // worker starts, so a FillQueue or CancelFill that follows immediately waits
                    // for it.
                    _readThreadCtl.Reset();
                    _readThreadCtl.Active = true;
                    System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(ReadFrames));

                    // The amplifier may start before the reader; it sleeps while _frameQueue is
                    // empty.
                    _amplThreadCtl.Reset();
                    _amplThreadCtl.Active = true;
                    System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(AmplifyFrames));
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Stops both workers and discards queued frames like the first half of FillQueue, but does
        /// not restart and does not touch the buffering counters; it returns true on every path
        /// that does not throw.
        /// </summary>
        public bool CancelFill(bool isPauseClick = false)
        {
            lock (_threadCtlSync)
            {
                int ct = 0;
                while (_readThreadCtl.Active || _amplThreadCtl.Active)
                {
                    if (_readThreadCtl.Active)
                    {
                        if (!_readThreadCtl.CancelRequested)
                        {
                            _readThreadCtl.CancelRequested = true;
                        }
                    }
                    if (_amplThreadCtl.Active)
                    {
                        if (!_amplThreadCtl.CancelRequested)
                        {
                            _amplThreadCtl.CancelRequested = true;
                        }
                    }

                    ct++;

                    if ((ct % 100 == 0) && ct > 500)
                    {
                        if (_readThreadCtl.Active)
                        {
                            if (_readFramesThread != null)
                            {
                                _readFramesThread.Abort();
                                if (_readFramesThread != null)
                                {
                                    _readFramesThread.Join(1000);
                                }
                                if (_readFramesThread != null)
                                {
                                    _readThreadCtl.Active = false;
                                    _readThreadCtl.CancelRequested = false;
                                }
                            }
                            else
                            {
                                throw new Exception("PlaybackQueue.CancelFill - _readThreadCtl.Active = true, but _readFramesThread = null");
                            }
                        }

                        if (_amplThreadCtl.Active)
                        {
                            if (_amplFramesThread != null)
                            {
                                _amplFramesThread.Abort();
                                if (_amplFramesThread != null)
                                {
                                    _amplFramesThread.Join(1000);
                                }
                                if (_amplFramesThread != null)
                                {
                                    _amplThreadCtl.Active = false;
                                    _amplThreadCtl.CancelRequested = false;
                                }
                            }
                            else
                            {
                                throw new Exception("PlaybackQueue.CancelFill - _amplThreadCtl.Active = true, but _amplFramesThread = null");
                            }
                        }
                    }

                    // Polls every 10 ms here, so the abort step first runs after about 6 seconds
                    // rather than 30.
                    Thread.Sleep(BUFFERING_HOLD_INCREMENT);
                }
            }

            TmpReadContainer item = null;
            while (_transQueue.Count > 0)
            {
                item = _transQueue.Take();
                BufferPool.Instance.ReleaseBuffer(item._data);
            }
            while (_frameQueue.Count > 0)
            {
                item = _frameQueue.Take();
                BufferPool.Instance.ReleaseBuffer(item._data);
            }
            AmpContainer ampItem = null;
            while (_amplQueue.Count > 0)
            {
                ampItem = _amplQueue.Take();
                BufferPool.Instance.ReleaseBuffer(ampItem._bytes);
                BufferPool.Instance.ReleaseBuffer(ampItem._grayVals);
                ampItem._image?.Dispose();
            }
            _transQueueLastIdx = -1;

            return true;
        }

        public byte[] AmplificationRegion
        {
            get
            {
                return _amplifyRegion;
            }
            set
            {
                _amplifyRegion = value;
            }
        }

        // the read queue thread...
        private void ReadFrames(Object stateInfo)
        {
            // Records its own thread so FillQueue and CancelFill can abort it; FillQueue already
            // set Active before queueing.
            _readFramesThread = Thread.CurrentThread;
            _readFramesStatus = "initializing";
            _readThreadCtl.Active = true;
            uint frameCt;
            uint i;
            DateTime fileTime;
            ushort[] imgArr;
            bool framePut;
            uint newIndex;

            try
            {
                // Walks playback positions from _startIndex to _endIndex inclusive, adding one raw
                // frame per position to _frameQueue, until it reaches the end, a cancel request or
                // an error.
                frameCt = _startIndex;
                i = 0;
                while (frameCt <= _endIndex)
                {
                    _readFramesStatus = "top of loop";
                    if (_readThreadCtl.CancelRequested)
                    {
                        _readFramesStatus = "cancel 1";
                        break;
                    }

                    // When the queue is full, the worker waits 30 ms and retries the same position
                    // without advancing.
                    if (_frameQueue.Count >= FRAME_QUEUE_MAX)
                    {
                        _readFramesStatus = "queue max";
                        Thread.Sleep((int)(1000 * 30 / 1000));
                    }
                    else
                    {
                        framePut = false;
                        if (_prf != null)
                        {
                            // _prf lists the frame indices that the reference for this position
                            // needs. Each index above _transQueueLastIdx is read and queued, so
                            // frames shared with the previous position's list are not read again.
                            if (_prf.TransientAmplificationActive && _ampFactor > 0.0)
                            {
                                _readFramesStatus = "transAmplSection";

                                List<int> reqdFrames;

                                if (!_prf.ReqdFramesForIndex((int)frameCt, out reqdFrames))
                                {
                                    throw new Exception("PlaybackQueue.ReadFrames - Error from _prf.ReqdFramesForIndex");
                                }
                                foreach (int reqdFrameIdx in reqdFrames)
                                {
                                    if (reqdFrameIdx > _transQueueLastIdx)
                                    {
                                        if (_readThreadCtl.CancelRequested)
                                        {
                                            // Only leaves the inner loop; the cancel check after
                                            // it ends the outer one.
                                            break;
                                        }
                                        byte bRes = 0;
                                        // Mono recordings read the frame directly; stereo ones
                                        // read the channel chosen in SetParameters.
                                        if (!_recProps.IsStereo)
                                        {
                                            bRes = _imageFileAccess.ReadImagePooled((uint)reqdFrameIdx, _recProps, out fileTime, out imgArr);
                                        }
                                        else
                                        {
                                            byte[] emptyArr = null;
                                            bRes = _imageFileAccess.ReadImagePairChanPooled(_stChan, (uint)reqdFrameIdx, _recProps, out fileTime, out imgArr, false, out emptyArr, false, false);
                                        }

                                        // A nonzero result or a missing image throws; the catch
                                        // below records it in the control block, which ends the
                                        // worker.
                                        if (bRes != 0 || imgArr == null)
                                        {
                                            throw new Exception("PlaybackQueue.ReadFrames - FILE READ ERROR");
                                        }

                                        TmpReadContainer rc = new TmpReadContainer((uint)reqdFrameIdx, fileTime, imgArr);
                                        _transQueue.Add(rc);
                                        _transQueueLastIdx = (int)reqdFrameIdx;

                                        // When the playback position itself is among the required
                                        // frames, a second container built from rc goes to
                                        // _frameQueue and the separate read below is skipped.
                                        if (reqdFrameIdx == frameCt)
                                        {
                                            _frameQueue.Add(new TmpReadContainer(rc));
                                            framePut = true;
                                        }
                                    }
                                }
                            }
                        }
                        _readFramesStatus = "after transAmplSection";

                        if (_readThreadCtl.CancelRequested)
                        {
                            _readFramesStatus = "cancel 2";
                            break;
                        }

                        // Normal path, also used when transient amplification is off or the
                        // position was not among the required frames.
                        if (!framePut)
                        {
                            _readFramesStatus = "before read image";

                            byte bRes = 0;
                            if (!_recProps.IsStereo)
                            {
                                bRes = _imageFileAccess.ReadImagePooled(frameCt, _recProps, out fileTime, out imgArr);
                            }
                            else
                            {
                                byte[] emptyArr = null;
                                bRes = _imageFileAccess.ReadImagePairChanPooled(_stChan, frameCt, _recProps, out fileTime, out imgArr, false, out emptyArr, false, false);
                            }

                            if (bRes != 0 || imgArr == null)
                            {
                                throw new Exception("PlaybackQueue.ReadFrames - FILE READ ERROR");
                            }

                            _readFramesStatus = "before queue.Add";
                            _frameQueue.Add(new TmpReadContainer(frameCt, fileTime, imgArr));
                        }

                        _readFramesStatus = "update nxtIdx";

                        i++;

                        // Each index is start + truncated(delta * i), not a running sum, so a
                        // fractional step does not drift. Example: start 100 and step 2.5 give
                        // 102, 105, 107, 110.
                        newIndex = _startIndex + (uint)(_frameDelta * i);
                        // When a step jumps past the end from a frame before it, the end frame
                        // itself is read last. Example: start 0, end 10 and step 4 give 0, 4, 8,
                        // 10; the next step from 10 exceeds the end without being clamped, which
                        // ends the loop.
                        if (newIndex > _endIndex && frameCt < _endIndex)
                        {
                            newIndex = _endIndex;
                        }

                        frameCt = newIndex;

                        _readFramesStatus = "bottom of loop";

                        Thread.Sleep(1);
                    }
                }
            }
            catch (ThreadAbortException ex)
            {
                // Errors, aborts included, are stored in the control block and not rethrown.
                _readFramesStatus = "thread abort";
                _readThreadCtl.Error = ex;
            }
            catch (Exception ex)
            {
                _readFramesStatus = "catch";
                _readThreadCtl.Error = ex;
            }
            finally
            {
                _readFramesStatus = "ready to clear Active, CancelRequested";
                // Clearing Active is what lets the wait loops in FillQueue and CancelFill end.
                _readThreadCtl.Active = false;
                _readThreadCtl.CancelRequested = false;

                _readFramesStatus = "exiting";
                _readFramesThread = null;
            }
        }

        private void AmplifyFrames(Object stateInfo)
        {
            // Records its thread for aborts, as ReadFrames does.
            _amplFramesThread = Thread.CurrentThread;
            _amplFramesStatus = "initializing";
            _amplThreadCtl.Active = true;
            try
            {
                uint framesRendered = 0;
                // frameCt follows the reader's index sequence from the same start, step and end,
                // so the nth frame taken matches the nth computed index; containers are labelled
                // with frameCt, not with the frame's own index.
                uint frameCt = _startIndex;
                while (frameCt <= _endIndex)
                {
                    _amplFramesStatus = "top of loop";
                    if (_amplThreadCtl.CancelRequested)
                    {
                        _amplFramesStatus = "cancel 1";
                        break;
                    }

                    // Waits 20 ms while 250 amplified frames are waiting for display.
                    if(_amplQueue.Count >= AMPL_QUEUE_MAX)
                    {
                        _amplFramesStatus = "queue max count";
                        Thread.Sleep(20);
                    }
                    else
                    {
                        // Waits 40 ms for the reader when no raw frame is queued.
                        if(_frameQueue.Count <= 0)
                        {
                            _amplFramesStatus = "empty frameQueue";
                            Thread.Sleep((int)(1000*40/1000));
                        }
                        else
                        {
                            _amplFramesStatus = "frameQueue take";
                            TmpReadContainer rfItem = _frameQueue.Take();
                            ushort[] fimgData = rfItem._data;

                            ushort[] refFrame = null;

                            // A reference frame is chosen only with a positive factor and frameCt
                            // inside the inclusive window: per frame from _prf in transient mode,
                            // otherwise the fixed reference; in every other case null is passed.
                            if (_ampFactor > 0.0)
                            {
                                bool amplifyFrame = ((frameCt >= _ampStartFrame) && (frameCt <= _ampEndFrame));
                                if (amplifyFrame)
                                {
                                    if (_prf.TransientAmplificationActive)
                                    {
                                        _amplFramesStatus = "trans ref frame";
                                        refFrame = _prf.TransientReferenceFrame((int)frameCt);
                                    }
                                    else
                                    {
                                        _amplFramesStatus = "ref frame";
                                        if (_ampRefFrame != null)
                                        {
                                            refFrame = _ampRefFrame;
                                        }
                                    }
                                }
                            }

                            _amplFramesStatus = "amplify";

                            AmpContainer item = null;

                            // Bayer recordings produce a color Image plus a pooled grayscale
                            // array; others fill a pooled byte buffer sized to the frame's pixel
                            // count.
                            if (_recProps.IsBayerImages)
                            {
                                Image img = null;

                                ushort[] grayArr = BufferPool.Instance.GetU16Buffer("ampGsv", fimgData.Length);
                                if (null != _amplifyRegion)
                                {
                                    img = AmplificationUtility.CalculateAmplifiedRegionFrameColor(
                                        _recProps.Width, _recProps.Height, fimgData, refFrame,
                                        _amplifyRegion, _ampFactor, _brightnessLevel,
                                        _recProps.Threshold_Low, _recProps.Threshold_High,
                                        _recProps.FrameOrientationApplied, grayArr);
                                }
                                else
                                {
                                    img = AmplificationUtility.CalculateAmplifiedFrameColor(
                                        _recProps.Width, _recProps.Height, fimgData, refFrame,
                                        _ampFactor, _brightnessLevel,
                                        _recProps.Threshold_Low, _recProps.Threshold_High,
                                        _recProps.FrameOrientationApplied, grayArr, true);
                                }

                                // Once the frame is amplified, its raw pooled buffer is returned
                                // here.
                                BufferPool.Instance.ReleaseBuffer(fimgData);

                                if (img != null)
                                {
                                    item = new AmpContainer(frameCt, rfItem._date, img, grayArr);
                                }
                            }
                            else
                            {
                                byte[] ampFrame = BufferPool.Instance.GetU8Buffer("pba", fimgData.Length);

                                if (null != _amplifyRegion)
                                {
                                    AmplificationUtility.CalculateAmplifiedRegionFrame(
                                        _recProps.Width, _recProps.Height, fimgData, refFrame,
                                        _amplifyRegion, _ampFactor, _brightnessLevel,
                                        _recProps.Threshold_Low, _recProps.Threshold_High, ampFrame);
                                }
                                else
                                {
                                    AmplificationUtility.CalculateAmplifiedFrame(
                                        _recProps.Width, _recProps.Height, fimgData, refFrame,
                                        _ampFactor, _brightnessLevel,
                                        _recProps.Threshold_Low, _recProps.Threshold_High, ampFrame, true);
                                }

                                BufferPool.Instance.ReleaseBuffer(fimgData);

                                if (ampFrame != null)
                                {
                                    item = new AmpContainer(frameCt, rfItem._date, ampFrame);
                                }
                            }

                            // A missing result ends the worker, and the finally block then cancels
                            // the reader.
                            if (item == null)
                            {
                                _amplFramesStatus = "amplify failed";
                                break;
                            }

                            _amplFramesStatus = "amplQueue add";
                            _amplQueue.Add(item);
                            _amplFramesStatus = "after amplQueue add";

                            // Ends a hold started by GetNextAmplifiedFrame once the queue reaches
                            // the hold target or the reader has stopped. Example: after 2 stops
                            // the target is 30 frames.
                            if (_bufferingHold)
                            {
                                _amplFramesStatus = "buffering hold";
                                if (_amplQueue.Count >= _bufferingHoldCount ||
                                    (!_readThreadCtl.Active))
                                {
                                    _bufferingHold = false;
                                    TimeSpan bufferingHeldFor = DateTime.Now - _bufferingHoldStart;
                                    NotifyBufferingHoldChanged();
                                }
                            }

                            _amplFramesStatus = "update count, nxtIdx";

                            framesRendered++;

                            // Same index computation and end clamp as in ReadFrames, which keeps
                            // the two workers in step.
                            uint newIndex = _startIndex + (uint)(_frameDelta * framesRendered);
                            if (newIndex > _endIndex && frameCt < _endIndex)
                            {
                                newIndex = _endIndex;
                            }

                            frameCt = newIndex;

                            _amplFramesStatus = "bottom of loop";

                            Thread.Sleep(1);
                        }
                    }
                }
            }
            catch (ThreadAbortException ex)
            {
                _amplFramesStatus = "thread abort";
                _amplThreadCtl.Error = ex;
            }
            catch (Exception ex)
            {
                _amplFramesStatus = "catch";
                _amplThreadCtl.Error = ex;
            }
            finally
            {
                // Whatever ended the amplifier, the reader is told to stop too.
                if (_readThreadCtl.Active)
                {
                    _readThreadCtl.CancelRequested = true;
                }

                // A hold that is still open is closed and announced, so listeners do not stay in
                // the hold state.
                if (_bufferingHold)
                {
                    _amplFramesStatus = "buffering hold 2";
                    _bufferingHold = false;
                    NotifyBufferingHoldChanged();
                }

                _amplFramesStatus = "clearing Active, CancelRequested";
                _amplThreadCtl.Active = false;
                _amplThreadCtl.CancelRequested = false;

                _amplFramesStatus = "exiting";
                _amplFramesThread = null;
            }
        }

        /// <summary>
        /// Returns null when nothing is ready. While the reader and amplifier are running, an empty queue
        /// starts a buffering hold: the stop count goes up, and the hold target grows with it.
        /// </summary>
        public AmpContainer GetNextAmplifiedFrame(out bool clickPause)
        {
            // clickPause is always set to false.
            clickPause = false;
            AmpContainer ret = null;

            if (_amplQueue.Count <= 0)
            {
                // The _bufferingHold check limits a hold to one stop per empty spell. Example: the
                // third empty spell sets stops to 3 and the target to 40.
                if ((!_bufferingHold) && _readThreadCtl.Active && _amplThreadCtl.Active)
                {
                    _bufferingHold = true;
                    _bufferingHoldStart = DateTime.Now;
                    _bufferingStops++;
                    AdjustBufferingHoldCount();
                    NotifyBufferingHoldChanged();
                }
                return ret;
            }

            // The container leaves the queue here, so FillQueue and CancelFill no longer release
            // its buffers.
            ret = _amplQueue.Take();

            return ret;
        }
    }

    /// <summary>
    /// One amplified frame with its index and timestamp. The byte constructor fills _bytes and the
    /// image constructor fills _image and _grayVals, leaving the other fields null. FillQueue and
    /// CancelFill return both arrays to BufferPool and dispose the image when they discard one.
    /// </summary>
    public class AmpContainer
    {
        public uint _idx;

        public DateTime _date;
        
        public byte[] _bytes;

        public Image _image;
        public ushort[] _grayVals;

        public AmpContainer(uint idx, DateTime idxDate, byte[] bytes)
        {
            _idx = idx;
            _date = idxDate;

            _bytes = bytes;

            _image = null;
            _grayVals = null;
        }
        public AmpContainer(uint idx, DateTime idxDate, Image amplImage, ushort[] grayscaleVals)
        {
            _idx = idx;
            _date = idxDate;

            _bytes = null;

            _image = amplImage;
            _grayVals = grayscaleVals;
        }
    }
}
