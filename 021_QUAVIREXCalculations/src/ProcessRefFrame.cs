using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ImageAccess;
using QUAVIREX.Common;
using LorraRex;

namespace QUAVIREX.Calculations
{
    /// <summary>
    /// Calculates a reference frame (average frame)
    /// Interface is designed to be non-blocking
    /// </summary>
    public abstract class ProcessRefFrame
    {
        protected QUAVIREX_log _logger;
        protected Microsoft.Extensions.Logging.ILogger _anotherLogger;

        protected ImageFileAccess _imageFileAccess;

        /// <summary>
        /// Recording properties, set in this class
        /// </summary>
        protected RecordingProperties _recProps;
        /// <summary>
        /// Stereo channel, set in this class
        /// </summary>
        protected enStereoChannel _stChan;

        protected int _pixelsInImage;
        protected ushort[] _refFrame;
        protected uint _startFrame, _numFrames;
        protected bool _externalAbort;

        protected CancellationTokenSource _cts;
        protected IProgress<int> _progress;

        object _lockTransRef;
        ushort[] _transRefFrame;
        BlockingCollection<TmpReadContainer> _transQueue;

        protected bool _transAmpl;
        protected List<TransFrame> _transFrames;
        /// <summary>
        /// Window length in frames for transient amplification; Setup replaces it, with a default
        /// of 10.
        /// </summary>
        protected int _transSpan = 2;
        public const int DEFAULT_TRANS_AMPL_FRAMES = 10;

        bool _cancelTransRef;
        int _numTransRefAddsQ;
        int _numTransRefAddsF;

        public abstract void Calculate(uint startFrame, uint numFrames, bool useCuda);
        public abstract Task<Result> ProcessImagesAsync(IProgress<int> progress);

        public ProcessRefFrame(QUAVIREX_log logger, ImageFileAccess imageFileAccess)
        {
            _logger = logger;
            _imageFileAccess = imageFileAccess;
            _lockTransRef = new object();
        }

        public void Setup(RecordingProperties recProps, enStereoChannel stChan = enStereoChannel.EST_Monoscopic, bool transAmpl = false, int transSpan = DEFAULT_TRANS_AMPL_FRAMES)
        {
            _recProps = recProps;
            _stChan = stChan;
            // Setup must run before any calculation. InitTransRef depends on _pixelsInImage, so
            // that is set first.
            _pixelsInImage = _recProps.Width * _recProps.Height;

            InitTransRef();
            // Set after InitTransRef, so a subclass init does not see the new flag or span.
            _transAmpl = transAmpl;
            _transSpan = transSpan;
        }

        public void Cleanup() { CleanupTransRef(); }

        protected void UpdateProgress(double readComplete, double sortComplete, ref int currentPercentComplete)
        {
            // Reported percent only ever increases and is capped at 100, so parallel callers may
            // skip values but never go backwards.
            int totalPercentComplete = (int)(readComplete + sortComplete);
            if (totalPercentComplete > currentPercentComplete)
            {
                currentPercentComplete = totalPercentComplete;
                if (currentPercentComplete <= 100)
                {
                    _progress?.Report(currentPercentComplete);
                }
            }
        }

        public enStereoChannel StereoChannel { get { return _stChan; } }

        /// <summary>
        /// Return the reference frame for the main thread usage
        /// </summary>
        public ushort[] GetReferenceFrame()
        {
            if (_refFrame == null) { throw new NullReferenceException("_refFrame"); }
            return _refFrame;
        }

        public void AbortAmplification()
        {
            _externalAbort = true;
            _cts?.Cancel();
        }

        public bool TransientAmplificationActive
        {
            get { return _transAmpl; }
            set
            {
                if (_transAmpl != value)
                {
                    _transAmpl = value;
                    // Turning amplification on clears the cancel flag and empties the window, so
                    // the next request rebuilds it from scratch.
                    if (_transAmpl) { _cancelTransRef = false; ResetTransRef(_stChan); }
                }
            }
        }

        public int TransientAmplificationSpan
        {
            get { return _transSpan; }
            set
            {
                // Taken under the window lock, so a span change never lands halfway through
                // building a window.
                lock (_lockTransRef)
                {
                    _transSpan = value;
                }
            }
        }

        public void CancelTransientAmplification()
        {
            _cancelTransRef = true;
        }

        public virtual bool TransientAmplificationSupported { get { return false; } }

        public void SetQueue(BlockingCollection<TmpReadContainer> transAmplQueue)
        {
            _transQueue = transAmplQueue;
        }

        /// <summary>
        /// Finds the span frames ending at idx, shifted right near the start and left near the end.
        /// For example, with span 10 and 100 images: idx 3 gives 0..9, idx 50 gives 41..50, and idx
        /// 95 gives 90..99.
        /// </summary>
        public bool TransSpanForIndex(int idx, out int startIdx, out int endIdx)
        {
            startIdx = -1;
            endIdx = -1;
            if (_recProps == null) { return false; }
            if (idx >= _recProps.TotalNumImages) { return false; }

            if (!_transAmpl)
            {
                startIdx = idx;
                endIdx = idx;
                return true;
            }

            lock (_lockTransRef)
            {
                // Start with the span out to the left of the requested image
                startIdx = (idx > (_transSpan - 1)) ? idx - (_transSpan - 1) : 0;
                // If the requested image is "close" to the end of the recording, the resulting span may be off the end
                // If so, then shift the span to the left so that it lies at the very end of the recording
                if ((startIdx + _transSpan) >= _recProps.TotalNumImages)
                {
                    startIdx = (int)_recProps.TotalNumImages - _transSpan;
                }
                // Clamps to 0 when the recording is shorter than the span; the window is then
                // shorter than _transSpan and fails validation.
                if (startIdx < 0) { startIdx = 0; }
                endIdx = startIdx + _transSpan - 1;
            }
            // The following SHOULD NOT happen
            if ((idx < startIdx) || (idx > endIdx))
            {
                throw new Exception("ProcessRefFrame.TransSpanForIndex - Requested index not included in span!");
            }

            return true;
        }

        /// <summary>
        /// Lists the span frames not already held. It assumes _transFrames is contiguous from its
        /// first to its last index.
        /// </summary>
        public bool ReqdFramesForIndex(int idx, out List<int> frames)
        {
            if (_transFrames == null) { throw new NullReferenceException("_transFrames"); }

            frames = new List<int>();
            if (!TransSpanForIndex(idx, out int startIdx, out int endIdx)) { return false; }
            // Load the list of all the frames
            for (int i = startIdx; i <= endIdx; i++)
            {
                frames.Add(i);
            }
            // Remove the frames we already have
            if (_transFrames.Count > 0)
            {
                int t1 = _transFrames[0].Index;
                int t2 = _transFrames[_transFrames.Count - 1].Index;
                for (int i = t1; i <= t2; i++)
                {
                    if (frames.Contains(i))
                    {
                        frames.Remove(i);
                    }
                }
            }
            return true;
        }

        protected bool GetFrame(int idx, out DateTime trfDateTime, out ushort[] trfFrameData, out bool fromQueue)
        {
            byte[] buffer = null;

            fromQueue = false;
            trfFrameData = null;
            trfDateTime = DateTime.MinValue;

            if (_cancelTransRef) { return false; }

            // First see if image is available from the transient buffer read queue
            if ((_transQueue != null) && (_transQueue.Count > 0))
            {
                TmpReadContainer trc;
                bool reached = false;
                // Discard until the (only) queue read thread has already gotten past the requested index or gone idle
                do
                {
                    trc = _transQueue.First();
                    if (trc._idx >= idx) { reached = true; break; }
                    TmpReadContainer discTrc = _transQueue.Take();
                    BufferPool.Instance.ReleaseBuffer(discTrc._data);
                } while (_transQueue.Count > 0);

                // The requested index has to exist in the queue at this point
                if (reached && (trc._idx <= idx))
                {
                    trc = _transQueue.Take();
                    if (trc._idx == idx)
                    {
                        trfFrameData = trc._data;
                        trfDateTime = trc._date;
                        fromQueue = true;
                    }
                }
            }

            // If not from queue, use the main file access

            if (trfFrameData == null)
            {
                byte retVal = 0;
                if (!_recProps.IsStereo)
                {
                    retVal = _imageFileAccess.ReadImagePooled((uint)idx, _recProps, out trfDateTime, out trfFrameData);
                }
                else
                {
                    retVal = _imageFileAccess.ReadImagePairChanPooled(_stChan, (uint)idx, _recProps, out trfDateTime, out trfFrameData, false, out buffer, false, false);
                }

                // Any non-zero code from the read is treated as failure, and an empty result is
                // returned.
                if ((retVal != 0) || (trfFrameData == null))
                {
                    trfFrameData = null;
                    trfDateTime = DateTime.MinValue;
                }
            }

            return (trfFrameData != null);
        }

        protected bool GetFrames(int startIdx, int endIdx, out List<TmpReadContainer> frames, out int nQ, out int nF)
        {
            byte[] streamBuffer = null;

            nQ = 0;
            nF = 0;
            frames = new List<TmpReadContainer>();
            for (int i = startIdx; i <= endIdx; i++)
            {
                // Cancelling mid-load returns false. Buffers already collected in frames are not
                // released to the pool here.
                if (_cancelTransRef) { return false; }

                bool fromQueue = false;

                // First see if image is available from the transient buffer read queue
                if ((_transQueue != null) && (_transQueue.Count > 0) && (endIdx >= startIdx))
                {
                    TmpReadContainer trc;
                    bool reached = false;
                    // Discard until the (only) queue read thread has already gotten past the requested index or gone idle
                    do
                    {
                        trc = _transQueue.First();
                        if (trc._idx >= i) { reached = true; break; }
                        // Clean up old, unused frames in the queue
                        TmpReadContainer discTrc = _transQueue.Take();
                        BufferPool.Instance.ReleaseBuffer(discTrc._data);
                    } while (_transQueue.Count > 0);

                    // The requested index has to exist in the queue at this point
                    if (reached && (trc._idx <= i))
                    {
                        trc = _transQueue.Take();
                        if (trc._idx == i)
                        {
                            frames.Add(trc);
                            nQ++;
                            fromQueue = true;
                        }
                    }
                }

                // If not from queue, use the main file access

                if (!fromQueue)
                {
                     byte retVal = 0;
                    if (!_recProps.IsStereo)
                    {
                        retVal = _imageFileAccess.ReadImagePooled((uint)i, _recProps, out DateTime trfDateTime, out ushort[] trfFrameData);
                        if ((retVal != 0) || (trfFrameData == null)) { throw new Exception("ProcessRefFrame.GetFrames - FILE READ ERROR"); }
                        frames.Add(new TmpReadContainer((uint)i, trfDateTime, trfFrameData));
                    }
                    else
                    {
                        retVal = _imageFileAccess.ReadImagePairChanPooled(_stChan, (uint)i, _recProps, out DateTime trfDateTime, out ushort[] trfFrameData, false, out streamBuffer, false, false);
                        if ((retVal != 0) || (trfFrameData == null)) { throw new Exception("ProcessRefFrame.GetFrames - FILE READ ERROR"); }
                        frames.Add(new TmpReadContainer((uint)i, trfDateTime, trfFrameData));
                    }
                    nF++;
                }
            }
            // The result must be one entry per index, in order, or the caller gives up on this
            // window.
            if (frames.Count != (1 + endIdx - startIdx)) { return false; }
            for (int i = startIdx; i <= endIdx; i++)
            {
                if (frames[i - startIdx]._idx != i) { return false; }
            }

            return true;
        }

        public void TransRefFrameAdds(out int queue, out int file)
        {
            queue = _numTransRefAddsQ;
            file = _numTransRefAddsF;
        }

        public ushort[] TransientReferenceFrame(int idx)
        {
            // Validate the working image based on _transFrames

            if (_transFrames == null) { throw new NullReferenceException("_transRefFrame"); }
            if (_recProps == null) { throw new Exception("ProcessRefFrame.TransientRefFrame - Setup not called"); }

            if (_cancelTransRef) { return null; }
            if (idx >= _recProps.TotalNumImages) { return null; }
            if (!_transAmpl) { return null; }

            int tries = 0;
            // The whole window update happens under one lock, so the sum, _transFrames and the
            // output frame stay consistent with each other.
            lock (_lockTransRef)
            {
                // To avoid start/stop problems with transient ref frame files, which can cause long waits for resolution, the "tries" loop has been implemented
                while (true)
                {
                    // Part 0 - figure out what we have and what we want
                    if (!TransSpanForIndex(idx, out int startIdx, out int endIdx)) { return null; }
                    // The counters report only the frames loaded for this request.
                    _numTransRefAddsQ = 0;
                    _numTransRefAddsF = 0;

                    // Part 1
                    // Is there any overlap?
                    if (_transFrames.Count > 0)
                    {
                        // No overlap: the whole window is dropped, so the sum is reset through
                        // ResetTransRef before a full reload.
                        if ((_transFrames[0].Index > endIdx) || (_transFrames[_transFrames.Count - 1].Index < startIdx))
                        {
                            // No, reset the working image for new range
                            ResetTransRef(_stChan);
                        }
                        else
                        {
                            // Yes, delete frames from back of buffer which will not be used again.
                            // Note that when we move forward, normaly deletion will occur at the front.  Since we may back up and examine images again later, delete 
                            // those from the back of the queue that are no longer used because they are these are less likely to be used soon.

                            while ((_transFrames.Count > 0) && (_transFrames[0].Index < startIdx))
                            {
                                RemoveFrameFromTransRef(_transFrames[0].Data);
                                BufferPool.Instance.ReleaseBuffer(_transFrames[0].Data);
                                _transFrames.RemoveAt(0);
                            }
                            // and delete frames from front of buffer which will not be used again
                            while ((_transFrames.Count > 0) && (_transFrames[_transFrames.Count - 1].Index > endIdx))
                            {
                                RemoveFrameFromTransRef(_transFrames[_transFrames.Count - 1].Data);
                                BufferPool.Instance.ReleaseBuffer(_transFrames[_transFrames.Count - 1].Data);
                                _transFrames.RemoveAt(_transFrames.Count - 1);
                            }
                            // Now the working image is valid for the current range - Part 2, add additional frames
                        }
                    }

                    // Part 2

                    DateTime trfDateTime;
                    ushort[] trfFrameData = null;

                    if (_transFrames.Count <= 0)
                    {
                        if (!GetFrames(startIdx, endIdx, out List<TmpReadContainer> loadFrames, out int nQ, out int nF))
                        {
                            return null;
                        }
                        for (int idxK = startIdx; idxK <= endIdx; idxK++)
                        {
                            TmpReadContainer fr = loadFrames[idxK - startIdx];
                            if (fr._idx != idxK) { return null; }
                            AddFrameToTransRef(fr._data);
                            _transFrames.Add(new TransFrame(idxK, fr._data));
                        }
                        _numTransRefAddsQ += nQ;
                        _numTransRefAddsF += nF;
                    }
                    else
                    {
                        // Add frames to the left?
                        if (startIdx < _transFrames[0].Index)
                        {
                            // Walks leftward and inserts at the front, so _transFrames stays in
                            // ascending order.
                            for (int idxK = _transFrames[0].Index - 1; idxK >= startIdx; idxK--)
                            {
                                if (GetFrame(idxK, out trfDateTime, out trfFrameData, out bool fromQueue))
                                {
                                    AddFrameToTransRef(trfFrameData);
                                    _transFrames.Insert(0, new TransFrame(idxK, trfFrameData));
                                    if (fromQueue) { _numTransRefAddsQ++; }
                                    else { _numTransRefAddsF++; }
                                }
                                else
                                {
                                    return null;
                                }
                            }
                        }

                        // Add frames to the right?
                        if (endIdx > _transFrames[_transFrames.Count - 1].Index)
                        {
                            int k = _transFrames[_transFrames.Count - 1].Index + 1;
                            // First see if image is available from the transient buffer read queue
                            if (!GetFrames(k, endIdx, out List<TmpReadContainer> loadFrames, out int nQ, out int nF))
                            {
                                return null;
                            }
                            for (int idxK = k; idxK <= endIdx; idxK++)
                            {
                                TmpReadContainer fr = loadFrames[idxK - k];
                                if (fr._idx != idxK) { return null; }
                                AddFrameToTransRef(fr._data);
                                _transFrames.Add(new TransFrame(idxK, fr._data));
                            }
                            _numTransRefAddsQ += nQ;
                            _numTransRefAddsF += nF;
                        }
                    }


                    // Part 3 Validation - Redo the loop (timeout - 3 tries)

                    bool goodtogo = true;
                    // The window must hold exactly the span frames, contiguous and matching the
                    // span's ends, before the mean can be taken. Otherwise it retries up to 3 more
                    // times.
                    if (_transFrames.Count != _transSpan) { goodtogo = false; }
                    for (int idxK = 1; idxK < _transFrames.Count; idxK++)
                    {
                        if ((_transFrames[idxK].Index - _transFrames[idxK - 1].Index) != 1)
                        {
                            goodtogo = false;
                            break;
                        }
                    }
                    if (_transFrames[0].Index != startIdx) { goodtogo = false; }
                    if (_transFrames[_transFrames.Count - 1].Index != endIdx) { goodtogo = false; }

                    if (!goodtogo)
                    {
                        if (tries >= 3)
                            return null;
                        tries++;
                        continue;
                    }
                    break;
                }


                // Complete working image for index - Part 4
                GetTransRefFrame(ref _transRefFrame);
                // Returns the shared buffer, so the next call overwrites what this caller holds.
                return _transRefFrame;
            }
        }

        protected virtual void InitTransRef()
        {
            if (_recProps == null) { throw new Exception("ProcessMeanCs.ResetTransRef - Setup not called"); }
            _transRefFrame = new ushort[_pixelsInImage];
            _transFrames = new List<TransFrame>();
        }

        /// <summary>
        /// Releases the window buffers without subtracting them; an override must reset its own sum
        /// to match.
        /// </summary>
        public virtual void ResetTransRef(enStereoChannel stChan = enStereoChannel.EST_Monoscopic)
        {
            if (_recProps == null) { throw new Exception("ProcessMeanCs.ResetTransRef - Setup not called"); }
            _stChan = stChan;

            while (_transFrames?.Count > 0)
            {
                BufferPool.Instance.ReleaseBuffer(_transFrames[0].Data);
                _transFrames.RemoveAt(0);
            }
        }

        protected virtual void CleanupTransRef()
        {
            if (_transFrames != null)
            {
                while (_transFrames.Count > 0)
                {
                    BufferPool.Instance.ReleaseBuffer(_transFrames[0].Data);
                    _transFrames.RemoveAt(0);
                }
            }
            _transRefFrame = null;
        }

        /// <summary>
        /// The defaults throw, so callers check TransientAmplificationSupported before turning
        /// amplification on.
        /// </summary>
        protected virtual void AddFrameToTransRef(ushort[] framedata) { throw new NotSupportedException("Transient amplification is not supported"); }
        protected virtual void RemoveFrameFromTransRef(ushort[] framedata) { throw new NotSupportedException("Transient amplification is not supported"); }
        protected virtual void GetTransRefFrame(ref ushort[] refFrame) { throw new NotSupportedException("Transient amplification is not supported"); }


        public class TransFrame
        {
            int _index;
            ushort[] _data;

            public TransFrame(int index, ushort[] frameData)
            {
                _index = index;
                _data = frameData;
            }

            public int Index { get { return _index; } }
            public ushort[] Data { get { return _data; } }
        }
    }
}
