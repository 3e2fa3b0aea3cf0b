/*
 * Averages a series of 16-bit frames into a reference image, then brightens each later frame by
 * how far it rises above that reference. SetUp sizes every OpenCV buffer and must run first,
 * because it also creates the frame list that Reset clears. AddFrame adds each frame into a 32-bit
 * per-pixel sum. GetReferenceFrame divides that sum by the frame count and keeps the result as the
 * reference, which AmplifyFrame uses until Reset or SetUp discards it. Every member that touches
 * the shared buffers holds one lock.
 */
using System;
using System.Collections.Generic;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.Util;
using LorraRex.Convert;
using LorraRex;

namespace QUAVIREX.Calculations
{
    public class AcqAmplification
    {     
        private QUAVIREX_log _logger = null;
        private int _width = 0;
        private int _height = 0;
        private int _pixelsInImage = 0;
        private List<AmplFrame> _frames = null;
        /// <summary>
        /// Number of frames summed since the last reset; it is the divisor that turns _sum_32 into
        /// the average reference.
        /// </summary>
        private uint _sumFrames = 0;
        
        // Emgu data storage
        private Object _lockOcv;
        private Mat _amp_8 = null;
        private Mat _frm_16 = null;
        private Mat _ref_16 = null;
        private Mat _amp_16 = null;
        private Mat _tmp_16 = null;
        private Mat _frm_32 = null;
        private Mat _ref_32 = null;
        /// <summary>
        /// A 16-bit sum would saturate after 16 full-scale 12-bit frames (16 × 4095 = 65520), so
        /// the running total is held as signed 32-bit.
        /// </summary>
        private Mat _sum_32 = null;
             
        public AcqAmplification(QUAVIREX_log logger)
        {
            _logger = logger;
            _lockOcv = new Object();
        }
        
        public int PixelsInImage  
        { 
            get { return _pixelsInImage; }
        }
        
        public int Width
        {
            get { return _width; }
        }        
        
        public int Height
        {
            get { return _height; }
        }
        
        /// <summary>
        /// Disposes and reallocates each working Mat at the new size, drops any reference frame,
        /// then resets the sum.
        /// </summary>
        public void SetUp( int width, int height )
        {
            _width = width;
            _height = height;

            _pixelsInImage = width * height;

            lock ( _lockOcv )
            {
                _amp_8?.Dispose( );
                _amp_8 = new Mat(_height, _width, DepthType.Cv8U, 1 );
                
                _frm_16?.Dispose();
                _ref_16?.Dispose();
                _amp_16?.Dispose();
                _tmp_16?.Dispose();
                
                _frm_16 = new Mat(_height, _width, DepthType.Cv16U, 1 );
                _ref_16 = null;
                _amp_16 = new Mat(_height, _width, DepthType.Cv16U, 1 );
                _tmp_16 = new Mat(_height, _width, DepthType.Cv16U, 1 );
                
                _frm_32?.Dispose();
                _sum_32?.Dispose();
                _ref_32?.Dispose();
                
                _frm_32 = new Mat(_height, _width, DepthType.Cv32S, 1 );
                _sum_32 = new Mat(_height, _width, DepthType.Cv32S, 1 );
                _ref_32 = null;
                if ( _frames == null )
                {
                    _frames = new List<AmplFrame>( );
                }
            }
            
            Reset( );
        }
        public virtual void Reset()
        {
            lock ( _lockOcv )
            {
                LockedReset();
            }
        }
        
        protected void LockedReset()
        {
            // Taking _lockOcv again when called from Reset does not block, because Monitor locks
            // are reentrant for the owning thread.
            lock ( _lockOcv )
            {
                // clear acq log
                _frames.Clear();

                // A fresh zero-filled sum means no frame added before the reset counts toward the
                // next average.
                _sum_32 = Mat.Zeros( _height, _width, DepthType.Cv32S, 1 );
                _sumFrames = 0;

                _ref_16?.Dispose( );
                _ref_16 = null;
            }
        }
        public virtual void Cleanup()
        {
            lock ( _lockOcv )
            {
                _frames?.Clear();

                _amp_8?.Dispose();
                _frm_16?.Dispose();
                _ref_16?.Dispose();
                _amp_16?.Dispose();
                _tmp_16?.Dispose();
                _frm_32?.Dispose();
                _sum_32?.Dispose();
                _ref_32?.Dispose();
            }
        }
        public void AddFrame(ImageAccess.QUAVIREX_Image img, QUAVIREX.Common.enImageFormat imgFormat)
        {
            // add frame to sum array
            lock ( _lockOcv )
            {
                // unpack 12 bit packed or 8 bit data into the pixels of '_frm_16'
                if ( imgFormat == QUAVIREX.Common.enImageFormat.BayerWord12 )
                {
                    ConvertImageData.ConvertBytesTwelveToWordsSixteen((ushort)_width, (ushort)_height, img.Bytes, _frm_16.DataPointer);
                }
                else if ( imgFormat == QUAVIREX.Common.enImageFormat.BayerWord8 )
                {
                    ConvertImageData.ConvertBytesEightToWordsSixteen((ushort)_width, (ushort)_height, img.Bytes, _frm_16.DataPointer);
                }
                    
                // Widening to 32-bit is needed before the add into the 32-bit sum. For a format
                // other than the two handled above, _frm_16 still holds the previous frame's
                // pixels, and those are what get summed.
                _frm_16.ConvertTo( _frm_32, DepthType.Cv32S );    // convert mono16 to mono 32
                CvInvoke.Add( _sum_32, _frm_32, _sum_32, null, DepthType.Cv32S );  // gray_32 += data
                _sumFrames++;
            }
        }
        
        public UInt16[] GetReferenceFrame()
        {
            UInt16[] output = new UInt16[_width * _height];

            lock ( _lockOcv )
            {
                _ref_16?.Dispose();
                _ref_16 = new Mat(_height, _width, DepthType.Cv16U, 1 );
                // The scale factor turns the sum into an average: 3 frames of 100, 110 and 120 sum
                // to 330, and 330 × (1/3) = 110. ConvertTo rounds and saturates into 0..65535.
                _sum_32.ConvertTo( _ref_16, DepthType.Cv16U, 1.0/_sumFrames );
                
                _ref_16.CopyTo(output);
                
                return output;
            }
        }
        
        /// <summary>
        /// ampFrame receives width × height bytes. Returns false on a null frame or on any OpenCV
        /// exception, and true otherwise.
        /// </summary>
        public bool AmplifyFrame( Mat frm, double ampFactor, ref byte[] ampFrame  )
        {
            // convert input image (frm) and reference image to 16-Bit grayscale images
            if ( frm == null )
            {
                return false;
            }

            try
            {
                lock ( _lockOcv )
                {
                    if ( _ref_16 != null )
                    {
                        // Unsigned 16-bit subtraction saturates at zero, so pixels at or below the
                        // reference get no boost and only brighter ones are amplified.
                        CvInvoke.Subtract( frm, _ref_16, _amp_16, null, DepthType.Cv16U );   // ampFrm = frm - ref.  
                        _amp_16.ConvertTo( _tmp_16, DepthType.Cv16U, ampFactor );
                        CvInvoke.Add( _tmp_16, frm, _amp_16, null, DepthType.Cv16U );  // gray_16 += data

                        // Example: frm 1000, ref 900, factor 5 gives 100, then 500, then 1500, and
                        // 1500 / 16 rounds to 94. Dividing by 16 maps 0..4095 onto 0..255.
                        _amp_16.ConvertTo( _amp_8, DepthType.Cv8U, 1d / 16d );
                        _amp_8.CopyTo( ampFrame );
                    }
                    else
                    {
                        // Without a reference no scaling is applied, so any pixel above 255
                        // saturates to 255.
                        frm.ConvertTo( _amp_8, DepthType.Cv8U );
                        _amp_8.CopyTo( ampFrame );
                    }
                }
            }
            catch ( Exception )
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Uses no instance state. It fails when the pixel count differs from bytes.Length or when
        /// frm is not 16-bit unsigned.
        /// </summary>
        public static bool GetFrameBytes( Mat frm, ref byte[] bytes )
        {
            // convert a 16-Bit grayscale image to a byte array
            if ( frm == null )
            {
                return false;
            }
            
            try
            {
                if ( ( frm.Width * frm.Height != bytes.Length ) || ( frm.Depth != DepthType.Cv16U ) )
                {
                    return false;
                }
                    
                Mat amp_8 = new Mat(frm.Height, frm.Width, DepthType.Cv8U, 1 );
        
                // There is no scale factor here, so 16-bit values above 255 saturate to 255 rather
                // than being divided down.
                frm.ConvertTo( amp_8, DepthType.Cv8U );     // 16-Bit -> 8-Bit
                amp_8.CopyTo( bytes );
                amp_8?.Dispose();
            }
            catch ( Exception )
            {
                return false;
            }

            return true;   
        }
    }
}
