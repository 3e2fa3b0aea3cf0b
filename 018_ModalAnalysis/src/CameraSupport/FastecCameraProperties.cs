/*
 * Wraps a camera shim as a CameraProperties. The constructor fills the base from the shim's
 * current values, and Update reads them again later. Replicate and CopyTo copy every field but
 * share the shim and feed references, so copies still drive the same camera. Shutter percentages
 * map linearly between ShutterMin and ShutterMax, and ShutterMax is scaled by a static factor that
 * all instances share. Gain is reported as unsupported and its members throw. MinHeight combines
 * the base minimum, a step constant and an optional override.
 */
using System;

namespace ModalAnalysis.CameraSupport
{
    public class FastecCameraProperties : CameraProperties
    {
        /// <summary>
        /// Lower bound applied in MinHeight no matter what the base class reports.
        /// </summary>
        private const ushort IMAGE_STEP_SIZE_Y  = 4;
        
        private MelvaLia.FastecShim   _shim;
        private FastecModalFeed             _feed;
        private int                         _camIndex;

        // Min height is too small by default for modal applications.
        private ushort _minHeightOverride;

        /// <summary>
        /// Multiplies the shim's ShutterMax. Because it is static, changing it affects ShutterMax
        /// and the percent conversions of every instance.
        /// </summary>
        private static float _shutterMaxFactor = 1;

        /// <summary>
        /// The base receives a snapshot of the shim's values at construction; later camera changes
        /// appear only after Update.
        /// </summary>
        public FastecCameraProperties(MelvaLia.FastecShim shim, FastecModalFeed feed, int cameraIndex, 
                                      float framerateReq = -1f, bool frameSyncMode = false,
                                      ushort minHeightOverride = 0) 
            : base(shim.Framerate, shim.Shutter, shim.AnalogGain, shim.Width, shim.Height, shim.Left, shim.Top, shim.MaxWidth, shim.MaxHeight,
                   shim.ImageSizeStepX, shim.ImageSizeStepY, shim.ImageOffsetStepX, shim.ImageOffsetStepY, shim.ImageFormat,
                   frameSyncMode, framerateReq)
        {
            //  Initialize device type and settings
            _shim = shim;
            _feed = feed;
            _camIndex = cameraIndex;
            _frameSyncMode = frameSyncMode;
            _minHeightOverride = minHeightOverride;
        }

        /// <summary>
        /// Refresh internal state from camera
        /// </summary>
        public void Update(int cameraIndex, float framerateReq, bool frameSyncMode, ushort minHeightOverride)
        {
            // A mismatched index throws before any field changes.
            if(cameraIndex != _camIndex)
            {
                throw new Exception("FastecCameraProperties.Update - Camera index inconsistency");
            }

            // A non-positive request, such as the -1 default, keeps the earlier request.
            if (framerateReq > 0)
            {
                _framerateReq = framerateReq;                
            }

            _framerateSet   = _shim.Framerate;
            _shutter        = _shim.Shutter;
            _analogGain     = _shim.AnalogGain;
            _width          = _shim.Width;
            _height         = _shim.Height;
            _left           = _shim.Left;
            _top            = _shim.Top;
            _maxWidth       = _shim.MaxWidth;
            _maxHeight      = _shim.MaxHeight;
            _imageSizeStepX = _shim.ImageSizeStepX;
            _imageSizeStepY = _shim.ImageSizeStepY;
            _imageOffsetStepX  = _shim.ImageOffsetStepX;
            _imageOffsetStepY  = _shim.ImageOffsetStepY;
            // Update fixes this at 12 bits instead of reading it from the shim.
            _bitsPerPix        = 12;
            _frameSyncMode     = frameSyncMode;
            _minHeightOverride = minHeightOverride;
        }

        //  This facility replicates object instances without 
        //  breaking any inter-process links, like those used to control the camera.
        public override CameraProperties Replicate()
        {
            // Delegates to the private copy constructor.
            return new FastecCameraProperties(this);
        }

        //  This private copy constructor is used to create replicates.
        //  We carefully only replicate attributes that make sense.

        private FastecCameraProperties(FastecCameraProperties cp)
        {
            // The shim and feed are copied as references, so the replica controls the same camera
            // through the same links.
            _shim             = cp._shim; 
            _feed             = cp._feed;
            _camIndex         = cp._camIndex;
            _framerateReq     = cp._framerateReq;
            _framerateSet     = cp._framerateSet;
            _shutter          = cp._shutter;
            _analogGain       = cp._analogGain;
            _width            = cp._width;
            _height           = cp._height;
            _top              = cp._top;
            _left             = cp._left;
            _maxWidth         = cp._maxWidth;
            _maxHeight        = cp._maxHeight;
            _imageSizeStepX   = cp._imageSizeStepX;
            _imageSizeStepY   = cp._imageSizeStepY;
            _imageOffsetStepX = cp._imageOffsetStepX;
            _imageOffsetStepY = cp._imageOffsetStepY;
            _bitsPerPix       = cp._bitsPerPix;
            _frameSyncMode    = cp._frameSyncMode;
            _minHeightOverride = cp._minHeightOverride;
        }
        /// <summary>
        /// Copies the same field set as the copy constructor into an existing instance, including
        /// the camera index, so cp afterwards describes this camera.
        /// </summary>
        public void CopyTo(FastecCameraProperties cp)
        {
            cp._shim = _shim;             
            cp._feed = _feed;
            cp._camIndex = _camIndex;
            cp._framerateReq = _framerateReq;     
            cp._framerateSet = _framerateSet;
            cp._shutter = _shutter;        
            cp._analogGain = _analogGain;   
            cp._width = _width;          
            cp._height = _height;         
            cp._top = _top;              
            cp._left = _left;             
            cp._maxWidth = _maxWidth;        
            cp._maxHeight = _maxHeight;       
            cp._imageSizeStepX   = _imageSizeStepX; 
            cp._imageSizeStepY   = _imageSizeStepY; 
            cp._imageOffsetStepX = _imageOffsetStepX;
            cp._imageOffsetStepY = _imageOffsetStepY;
            cp._bitsPerPix       = _bitsPerPix;  
            cp._frameSyncMode    = _frameSyncMode;
            cp._minHeightOverride = _minHeightOverride;
        }

        public int CameraIndex
        {
            get
            {
                return _camIndex;
            }
        }

        // Framerate
        public override float FramerateMin 
        {
            get { return _shim.FramerateMin; }
        }
        public override float FramerateMax 
        {
            get { return _shim.FramerateMax; }
        }

        // Shutter
        public override float ShutterPercentage 
        { 
            get
            {
                // Example: with ShutterMin 10, ShutterMax 110 and _shutter 60, the result is 50.
                // Results are clamped to 0–100.
                float f = ((_shutter - ShutterMin) / (ShutterMax - ShutterMin)) * 100f;

                if (f < 0f)
                {
                    f = 0f;
                }

                if (f > 100f)
                {
                    f = 100f;
                }

                return f;
            }
            set
            {
                // The inverse of the getter, without clamping: 50 gives 60 in the example above,
                // and values past 100 land beyond ShutterMax.
                _shutter = (value / 100) * (ShutterMax - ShutterMin) + ShutterMin;
            }
        }

        public float ShutterValueToPercent(float shutterValue)
        {
            // Same formula and clamping as ShutterPercentage, applied to any shutter value.
            float f = ((shutterValue - ShutterMin) / (ShutterMax - ShutterMin)) * 100f;

            if (f < 0f)
            {
                f = 0f;
            }

            if (f > 100f)
            {
                f = 100f;
            }

            return f;
        }

        public float ShutterPercentToValue(float shutterPercent)
        {
            // The percentage is clamped first, so the result always lies between ShutterMin and
            // ShutterMax; in the example above, 150 gives 110.
            float f = shutterPercent;

            if (f < 0f)
            {
                f = 0f;
            }

            if (f > 100f)
            {
                f = 100f;
            }

            return (f / 100f) * (ShutterMax - ShutterMin) + ShutterMin;
        }

        public override float ShutterMin 
        {
            get { return _shim.ShutterMin; }
        } 

        public static float ShutterMaxFactor
        {
            get { return (_shutterMaxFactor); }
            set { _shutterMaxFactor = value;  }
        }

        public override float ShutterMax
        {
            // Example: factor 1.5 with a shim maximum of 20 gives 30.
            get { return (_shutterMaxFactor * _shim.ShutterMax); }
        }


        // Analog Gain
        public override bool AnalogGainSupported 
        { 
            get { return true; } 
        }
        public override QUAVIREX.Common.enAnalogGain AnalogGain
        {
            get
            {
                return _analogGain;
            }
            set
            {
                _analogGain = value;
            }
        }

        // Gain
        public override bool GainSupported 
        { 
            // False here, and the Gain members below throw NotImplementedException.
            get { return false; } 
        }
        public override float Gain
        {
            get
            {
                throw (new NotImplementedException());
            }
            set
            {
                throw (new NotImplementedException()); 
            }
        }
        public override float GainPercentage
        {
            get 
            { 
                throw (new NotImplementedException());
            }
            set 
            { 
                throw (new NotImplementedException());
            }
        }
        public override float GainMin 
        {
            get { throw (new NotImplementedException()); }
        }
        public override float GainMax 
        {
            get { throw (new NotImplementedException()); }
        }

        /// <summary>
        /// Minimum height overrides
        /// </summary>
        public override ushort MinimumHeightOverride
        {
            get { return _minHeightOverride; }
            set { _minHeightOverride = value;  }
        }

        // Area of Interest
        public override ushort MinHeight
        {
            get
            {
                // Example: base minimum 2 gives 4. An override of 16 then gives 16, an override of
                // 3 gives 4, and 0 means no override and also gives 4.
                ushort baseMinHeight = Math.Max(base.MinHeight,  IMAGE_STEP_SIZE_Y);

                if (_minHeightOverride > 0)
                {
                    return Math.Max(_minHeightOverride, baseMinHeight);
                }
                else
                {
                    return baseMinHeight;
                }                
            }
        }
    }
}
