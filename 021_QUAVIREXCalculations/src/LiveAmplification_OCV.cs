using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Util;
using System;
using QUAVIREX.Common;


namespace QUAVIREX.Calculations {
    public class LiveAmplification {
        private LorraRex.QUAVIREX_log _logger;

        private int _width;
        private int _height;
        private int _left;
        private int _top;
        private int _pixelsInImage;
        private double _framerate;
        private bool _bayer;

        private int _ampFactor;
        private int _pbFactor;

        private float _shutterPct;
        private float _gainPct;

        // Frame rotation and inter-frame delta
        private QUAVIREX.Common.enFrameOrientation _rotation;
        private double _frameDelta;

        // reference accumulation state
        private int _span = 2; // user-controlled amplification span (default = 2)
        private double _refScale = 1.0; // 1 / _span
        private bool _haveRefIdx = false;
        private ulong _firstRefIdx = 0;
        private ulong _lastRefIdx = 0;

        // concurrency + reusable mats (single-threaded operations)
        private object _lockOcv;
        private Mat _frm_8; // 8-bit buffer for input frames
        private Mat _amp_8; // 8-bit buffer for output frames
        private Mat _frm_16; // borrowed from BufferPool for prepared frames
        private Mat _ref_16; // temporary reference mat
        private Mat _sum_16; // reusable 16U accumulator
        private Mat _amp_16; // reusable 16U amplified result
        private Mat _sub_16; // reusable 16S subtraction result
        private Mat _tmp_16; // reusable 16S temporary

        public LiveAmplification(LorraRex.QUAVIREX_log logger) {
            _logger = logger;
            _lockOcv = new object();
        }

        //  Properties expected by other code
        //
        public int AmplificationSpan { get => _span; }
        public int PixelsInImage { get => _pixelsInImage; }
        public int Width { get => _width; }
        public int Height { get => _height; }
        public int Left { get => _left; }
        public int Top { get => _top; }
        public double Framerate { get => _framerate; }
        public float ShutterPct { get => _shutterPct; set => _shutterPct = value; }
        public float GainPct { get => _gainPct; set => _gainPct = value; }
        public bool Bayer { get => _bayer; }

        public enFrameOrientation FrameRotation { get => _rotation; set => _rotation = value; }
        public double FrameDelta { get => _frameDelta; set => _frameDelta = value; }

        public int AmplificationFactor { get => _ampFactor; set => _ampFactor = value; }
        public int PlaybackFactor { get => _pbFactor; set => _pbFactor = value; }

        // SetUp sets geometry and resets buffers (call Reset() explicitly)
        public void SetUp(int width, int height, int left, int top, float framerate, float shutterPct, float gainPct, bool bayer, QUAVIREX.Common.enFrameOrientation frameRot, int span,
                          int ampFactor, int pbFactor, double frameDelta) {
            _width = width;
            _height = height;
            _left = left;
            _top = top;
            _pixelsInImage = width * height;

            lock ( _lockOcv ) {
                // allocate long-lived mats
                _frm_8?.Dispose();
                _amp_8?.Dispose();
                _frm_8 = new Mat( _height, _width, DepthType.Cv8U, 1 );
                _amp_8 = new Mat( _height, _width, DepthType.Cv8U, 1 );

                // release BufferPool references so they can be replaced
                if ( _frm_16 != null ) {
                    LorraRex.BufferPool.Instance.ReleaseBuffer( _frm_16 );
                    _frm_16 = null;
                }
                _sum_16?.Dispose();
                if ( _ref_16 != null ) {
                    LorraRex.BufferPool.Instance.ReleaseBuffer( _ref_16 );
                    _ref_16 = null;
                }
                _amp_16?.Dispose();
                _sub_16?.Dispose();
                _tmp_16?.Dispose();

                _frm_16 = null; // will be obtained from BufferPool in PrepFrame
                // The accumulator is allocated here but not zeroed. Reset() is needed before the
                // first NewFrame so the sum starts from zero.
                _sum_16 = new Mat( _height, _width, DepthType.Cv16U, 1 );
                _ref_16 = null; // will be obtained from BufferPool in NewFrame
                _amp_16 = new Mat( _height, _width, DepthType.Cv16U, 1 );
                _sub_16 = new Mat( _height, _width, DepthType.Cv16S, 1 );
                _tmp_16 = new Mat( _height, _width, DepthType.Cv16S, 1 );

                // Update pyramid processor resolution to match new frame size
                PyramidAmplification.Instance.SetResolution(_width, _height);
                PyramidAmplification.Instance.SetLevels( PyramidAmplification.Instance.PyramidLayers );

                // reset accumulation state
                _haveRefIdx = false;
                _firstRefIdx = 0;
                _lastRefIdx = 0;
            }

            // These fields are assigned outside the lock, so a frame being processed concurrently
            // may see a mix of old and new settings.
            _framerate = framerate;

            _shutterPct = shutterPct;
            _gainPct = gainPct;
            _bayer = bayer;

            _rotation = frameRot;

            _span = span;
            // A span of zero makes the scale infinite, and a negative span wraps when cast to
            // ulong in NewFrame. The span must be at least 1.
            _refScale = 1.0 / _span;

            _ampFactor = ampFactor;
            _pbFactor = pbFactor;

            _frameDelta = frameDelta;
        }

        // Reset current accumulation window
        public virtual void Reset() {
            lock ( _lockOcv ) {
                LockedReset();
            }
        }

        // must be called with _lockOcv held
        protected void LockedReset() {
            _haveRefIdx = false;
            _firstRefIdx = 0;
            _lastRefIdx = 0;

            _sum_16?.Dispose();
            _sum_16 = Mat.Zeros( _height, _width, DepthType.Cv16U, 1 );
        }

        /// <summary>
        /// Return all allocated buffers
        /// </summary>
        public virtual void Cleanup() {
            lock ( _lockOcv ) {
                _frm_8?.Dispose();
                _amp_8?.Dispose();
                if ( _frm_16 != null ) {
                    LorraRex.BufferPool.Instance.ReleaseBuffer( _frm_16 );
                    _frm_16 = null;
                }
                _sum_16?.Dispose();
                if ( _ref_16 != null ) {
                    LorraRex.BufferPool.Instance.ReleaseBuffer( _ref_16 );
                    _ref_16 = null;
                }
                _amp_16?.Dispose();
                _sub_16?.Dispose();
                _tmp_16?.Dispose();
            }
        }

        public AmplFrame PrepFrame( ulong frameIdx, RawFrame img, enImageFormat imgFormat ) {
            // This check runs outside the lock, so a concurrent Cleanup or SetUp is not excluded
            // here.
            if ( _frm_8 == null )
                throw new System.Exception( "LiveAmplification_Ocv.PrepFrame - _frm_8 == null" );

            lock ( _lockOcv ) {
                // Handle 8-bit or 12-bit data
                if ( imgFormat == enImageFormat.M_12 )
                    LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight( ( ushort ) _width, ( ushort ) _height, img.Data, _frm_8.DataPointer ); // convert to 8-bit Mat
                else {
                    // Handle 8-bit input
                    if ( imgFormat == enImageFormat.M_8 )
                        _frm_8.SetTo( img.Data );
                }

                if ( _frm_16 != null ) {
                    LorraRex.BufferPool.Instance.ReleaseBuffer( _frm_16 );
                    _frm_16 = null;
                }
                _frm_16 = LorraRex.BufferPool.Instance.GetMatBuffer( "lva16U", _height, _width, DepthType.Cv16U, 1 );
                _frm_8.ConvertTo( _frm_16, DepthType.Cv16U ); // convert to 16-bit Mat

                AmplFrame res = new AmplFrame(frameIdx, _frm_16, img.Created);
                // The pooled buffer now belongs to the returned AmplFrame, which releases it on
                // Dispose. The field is cleared so SetUp or Cleanup cannot release it a second
                // time.
                _frm_16 = null;
                return res;
            }
        }

        public AmplRefFrame NewFrame( AmplFrame frame ) {
            if ( _sum_16 == null )
                throw new System.Exception( "LiveAmplification_Ocv.NewFrame - _sum_16 == null" );

            AmplRefFrame res = null;

            lock ( _lockOcv ) {
                // check for continuity of frame stack
                if ( _haveRefIdx && frame.Index - _lastRefIdx > 1 ) {
                    LockedReset();
                }

                if ( !_haveRefIdx ) {
                    _firstRefIdx = frame.Index;
                    _haveRefIdx = true;
                }

                _lastRefIdx = frame.Index;

                // accumulate into sum (reuse preallocated accumulator)
                CvInvoke.Add( _sum_16, frame.Data, _sum_16, null, DepthType.Cv16U );

                // if accumulated span reached, compute reference and notify
                if ( _haveRefIdx && (1 + _lastRefIdx - _firstRefIdx) >= (ulong)_span ) {
                    if ( _ref_16 != null ) {
                        LorraRex.BufferPool.Instance.ReleaseBuffer( _ref_16 );
                        _ref_16 = null;
                    }
                    _ref_16 = LorraRex.BufferPool.Instance.GetMatBuffer( "lva16U", _height, _width, DepthType.Cv16U, 1 );
                    // The sum is scaled by 1/span to give the mean frame, rounded to 16U. Example:
                    // span 2, sums 201 and 200 give about 100.5 and 100.
                    _sum_16.ConvertTo( _ref_16, DepthType.Cv16U, _refScale );

                    res = new AmplRefFrame(_firstRefIdx, _lastRefIdx, _ref_16);
                    // Ownership of the pooled buffer passes to the returned AmplRefFrame. Clearing
                    // the field keeps a later release in this class from returning a buffer the
                    // caller still uses.
                    _ref_16 = null;
                    // reset for next span
                    LockedReset();
                }
            }

            return res;
        }

        public bool AmplifyFrame( AmplFrame frm, AmplRefFrame refFrm, ref byte[] ampFrame, int thLow = 0, int thHigh = 255 ) {
            if ( _amp_16 == null || _sub_16 == null || _tmp_16 == null || _amp_8 == null )
                throw new System.Exception( "LiveAmplification_Ocv.AmplifyFrame - _amp_16, _sub_16, _tmp_16 or _amp_8 == null" );

            try {
                lock ( _lockOcv ) {
                    // A missing current frame gives false without touching the output.
                    if ( frm == null || frm.Data == null )
                        return false;
                    // A reference without data is rejected. A null reference means the frame is
                    // passed through unamplified below.
                    if ( refFrm != null && refFrm.Data == null )
                        return false;

                    Mat curFrm = frm.Data;

                    if ( refFrm != null && refFrm.Data != null ) {
                        // Apply temporal amplification
                        // Check for pyramidal amplification is active
                        if ( !PyramidAmplification.Instance.Active ) {
                            // Subtraction goes to 16S so that pixels darker than the reference
                            // keep a negative difference instead of clamping at zero. Example:
                            // current 100, reference 103 gives -3; with factor 10 this becomes
                            // -30, and the output is 70.
                            CvInvoke.Subtract( curFrm, refFrm.Data, _sub_16, null, DepthType.Cv16S );
                            // The scaled difference saturates at the 16S range. At 8-bit source
                            // levels a factor up to about 128 stays in range; a larger factor
                            // clips large differences.
                            _sub_16.ConvertTo( _tmp_16, DepthType.Cv16S, _ampFactor );
                            // The sum is saturated into 16U, so a pixel pushed below zero becomes
                            // 0, not a wrapped value.
                            CvInvoke.Add( _tmp_16, curFrm, _amp_16, null, DepthType.Cv16U );
                            // ConvertTo with no scale saturates, so values above 255 clip to
                            // white. The data only ever holds 8-bit levels widened to 16 bits, so
                            // no rescaling is applied.
                            _amp_16.ConvertTo( _amp_8, DepthType.Cv8U ); // convert to 8U
                            _amp_8.CopyTo( ampFrame );
                        } else {
                            // Apply pyramidal amplfication
                            PyramidAmplification.Instance.AmplifyFrame( curFrm, refFrm.Data, ampFrame, null, _width, _height, _ampFactor, 0, thLow, thHigh );
                        }
                    } else {
                        curFrm.ConvertTo( _amp_8, Emgu.CV.CvEnum.DepthType.Cv8U ); // convert to 8U
                        _amp_8.CopyTo( ampFrame );
                    }
                }
            } catch ( Exception ) {
                return false;
            }

            return true;
        }

    }//class LiveAmplification



    /// <summary>
    /// Temporary raw frame with bytes
    /// </summary>
    public class RawFrame {
        public DateTime Created;
        public byte[] Data;

        // constructor
        public RawFrame( byte[] data ) {
            // An empty or null payload is refused here, so the conversion code never sees a
            // zero-length buffer.
            if ( data == null || data.Length == 0 )
                throw new System.ArgumentException( "RawFrame - invalid data" );

            Data = data;
            Created = DateTime.Now;
        }
    }//class RawFrame


    /// <summary>
    /// Temporary openCV frame 
    /// </summary>
    public class AmplFrame : IDisposable {
        public ulong Index;
        public DateTime Created;
        /// <summary>
        /// The frame owns this pooled Mat until Dispose returns it. The caller must dispose each
        /// frame exactly once.
        /// </summary>
        internal Mat Data; // This is a managed object from LorraRex.BufferPool; no need for SafeHandle

        // constructor
        public AmplFrame( ulong index, Mat data, DateTime created ) {
            if ( data == null )
                throw new System.ArgumentException( "AmplFrame - invalid data" );

            Index = index;
            Data = data;
            Created = created;
        }

        // Dispose implementation
        public void Dispose() {
            // Return buffer to the pool if still owned by us
            if ( Data != null ) {
                LorraRex.BufferPool.Instance.ReleaseBuffer( Data );
                Data = null;
            }
        }
    }//class AmplFrame


    /// <summary>
    /// Temporary openCV reference frame 
    /// </summary>
    public class AmplRefFrame : IDisposable {
        public ulong StartIndex;
        public ulong EndIndex;
        public Mat Data; // This is a managed object from LorraRex.BufferPool; no need for SafeHandle

        // constructor
        public AmplRefFrame( ulong startIndex, ulong endIndex, Mat data ) {
            if ( data == null )
                throw new System.ArgumentException( "AmplRefFrame - invalid data" );

            StartIndex = startIndex;
            EndIndex = endIndex;
            Data = data;
        }

        // Dispose implementation
        public void Dispose() {
            // Return buffer to the pool if still owned by us
            if ( Data != null ) {
                LorraRex.BufferPool.Instance.ReleaseBuffer( Data );
                Data = null;
            }
        }
    }//class AmplRefFrame

}
