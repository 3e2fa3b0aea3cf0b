/*
 * Adapts a camera driver shim to the generic CameraProperties contract. The constructor and Update
 * copy framerate, shutter, analog gain and image geometry from the shim into base-class fields,
 * while framerate limits and shutter minimum are read live from the shim on each access. Replicate
 * and CopyTo duplicate the full field set, and the copy points at the same shim and feed objects.
 * Shutter values convert to and from a 0–100 scale whose top is the shim maximum times a static
 * factor shared by all instances.
 */
using MelvaLia;
using QUAVIREX.CameraControls;
using QUAVIREX.Common;
using System;

namespace ModalAnalysis.CameraSupport
{
    public class IrisMACameraProperties : CameraProperties
    {
        /// <summary>
        /// Static, so changing it moves ShutterMax, and with it every percentage conversion, for
        /// every instance at once; the default of 1 leaves the shim maximum unchanged.
        /// </summary>
        static float _shutterMaxFactor = 1f;

        /// <summary>
        /// Floor applied in MinHeight, whatever smaller value the base class or the override
        /// allows.
        /// </summary>
        const ushort IMAGE_STEP_SIZE_Y = 4; // 4 rows is the minimum adjustment we allow

        private IrisHSShim _shim;
        private IrisMAModalFeed _feed;
        private int _camIndex;
        /// <summary>
        /// Zero means no override; see MinHeight.
        /// </summary>
        private ushort _minHeightOverride;

        /// <summary>
        /// The base constructor receives a snapshot of the shim's current settings, and
        /// framerateReq defaults to -1 when the caller has no specific request.
        /// </summary>
        public IrisMACameraProperties(IrisHSShim shim,
                                      IrisMAModalFeed feed,
                                      int cameraIndex,
                                      float framerateReq = -1,
                                      bool frameSyncMode = false,
                                      ushort minHeightOverride = 0) :
                                      base(shim.Framerate,
                                           (float)shim.Shutter,
                                           shim.AnalogGain,
                                           shim.Width,
                                           shim.Height,
                                           shim.Left,
                                           shim.Top,
                                           shim.MaxWidth,
                                           shim.MaxHeight,
                                           shim.ImageSizeStepX,
                                           shim.ImageSizeStepY,
                                           shim.ImageOffsetStepX,
                                           shim.ImageOffsetStepY,
                                           shim.ImageFormat,
                                           frameSyncMode,
                                           framerateReq)
        {
            _shim = shim;
            _feed = feed;
            _camIndex = cameraIndex;
            _frameSyncMode = frameSyncMode;
            _minHeightOverride = minHeightOverride;
        }

        public void Update(int cameraIndex, float framerateReq, bool frameSyncMode, ushort minHeightOverride)
        {
            // Each instance is tied to one camera, so a mismatched index aborts the refresh before
            // any field is overwritten.
            if (cameraIndex != _camIndex)
            {
                throw new Exception("IrisMACameraProperties.Update - Camera index inconsistency");
            }

            // A value of zero or below keeps the earlier request; passing -1, for example, leaves
            // _framerateReq as it was.
            if (framerateReq > 0)
            {
            	_framerateReq = framerateReq;
            }

            // This is the rate the shim reports now, which can differ from the requested rate kept
            // above.
            _framerateSet = _shim.Framerate;

            _shutter = _shim.Shutter;
            _analogGain = _shim.AnalogGain;

            _width = _shim.Width;
            _height = _shim.Height;
            _left = _shim.Left;
            _top = _shim.Top;
            _maxWidth = _shim.MaxWidth;
            _maxHeight = _shim.MaxHeight;
            _imageSizeStepX = _shim.ImageSizeStepX;
            _imageSizeStepY = _shim.ImageSizeStepY;
            _imageOffsetStepX = _shim.ImageOffsetStepX;
            _imageOffsetStepY = _shim.ImageOffsetStepY;

            _bitsPerPix = 12; // need 12 for effective ram calculation
            _frameSyncMode = frameSyncMode;
            _minHeightOverride = minHeightOverride;
        }

        public override CameraProperties Replicate()
        {
            // Produces an independent object with the same field values that shares the shim and
            // feed references.
            return new IrisMACameraProperties(this);
        }

        /// <summary>
        /// Every field is copied by hand, so any field added to this class must also be added here
        /// and in CopyTo.
        /// </summary>
        private IrisMACameraProperties(IrisMACameraProperties cp)
        {
            _shim = cp._shim;
            _feed = cp._feed;
            _camIndex = cp._camIndex;
            _framerateReq = cp._framerateReq;
            _framerateSet = cp._framerateSet;
            _shutter = cp._shutter;
            _analogGain = cp._analogGain;
            _width = cp._width;
            _height = cp._height;
            _top = cp._top;
            _left = cp._left;
            _maxWidth = cp._maxWidth;
            _maxHeight = cp._maxHeight;
            _imageSizeStepX = cp._imageSizeStepX;
            _imageSizeStepY = cp._imageSizeStepY;
            _imageOffsetStepX = cp._imageOffsetStepX;
            _imageOffsetStepY = cp._imageOffsetStepY;
            _bitsPerPix = cp._bitsPerPix;
            _frameSyncMode = cp._frameSyncMode;
            _minHeightOverride = cp._minHeightOverride;
        }

        /// <summary>
        /// Overwrites the target in place instead of creating a new object, so code already holding
        /// the target sees the new values.
        /// </summary>
        public void CopyTo(IrisMACameraProperties cp)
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
            cp._imageSizeStepX = _imageSizeStepX;
            cp._imageSizeStepY = _imageSizeStepY;
            cp._imageOffsetStepX = _imageOffsetStepX;
            cp._imageOffsetStepY = _imageOffsetStepY;
            cp._bitsPerPix = _bitsPerPix;
            cp._frameSyncMode = _frameSyncMode;
            cp._minHeightOverride = _minHeightOverride;
        }

        public int CameraIndex
        {
            get { return _camIndex; }
        }

        public override float FramerateMin
        {
            get { return _shim.FramerateMin; }
        }

        public override float FramerateMax
        {
            get { return _shim.FramerateMax; }
        }

        /// <summary>
        /// This is the shutter value represented as a percentage between the shutter min and
        /// max values, adjusted by the shutter max factor
        /// </summary>
        public override float ShutterPercentage
        {
            get
            {
                // With ShutterMin 10 and ShutterMax 110, a shutter of 60 gives (60 - 10) / 100 *
                // 100 = 50. The clamps cover a stored shutter outside the range, which can happen
                // after ShutterMaxFactor is lowered.
                float pct = (_shutter - ShutterMin) / (ShutterMax - ShutterMin) * 100f;

                if (pct < 0) pct = 0;

                if (pct > 100) pct = 100;

                return pct;
            }
            set
            {
                // Not clamped: with min 10 and max 110, 25 gives 35, while 150 gives 160, beyond
                // ShutterMax.
                _shutter = value / 100f * (ShutterMax - ShutterMin) + ShutterMin;
            }
        }

        /// <summary>
        /// Same mapping as the ShutterPercentage getter, but for any value, and _shutter is left
        /// unchanged.
        /// </summary>
        public float ShutterValueToPercent(float shutterValue)
        {
            float pct = (shutterValue - ShutterMin) / (ShutterMax - ShutterMin) * 100f;

            if (pct < 0) pct = 0;

            if (pct > 100) pct = 100;

            return pct;
        }

        public float ShutterPercentToValue(float shutterPercent)
        {
            // The input is clamped before scaling, so 120 returns ShutterMax and -5 returns
            // ShutterMin.
            float pct = shutterPercent;

            if (pct < 0) pct = 0;

            if (pct > 100) pct = 100;

            return pct / 100f * (ShutterMax - ShutterMin) + ShutterMin;
        }

        public override float ShutterMin
        {
            get { return _shim.ShutterMin; }
        }

        public static float ShutterMaxFactor
        {
            get { return _shutterMaxFactor; }
            set { _shutterMaxFactor = value; }
        }

        public override float ShutterMax
        {
            // With a factor of 0.5 and a shim maximum of 200, this reports 100, which also shrinks
            // the range used by every percentage conversion.
            get { return _shutterMaxFactor * _shim.ShutterMax; }
        }

        public override bool AnalogGainSupported
        {
            get { return true; }
        }
        public override enAnalogGain AnalogGain
        {
            get
            {
                return _analogGain;
            }
            // Only the local field changes; this setter does not write anything to the shim.
            set
            {
                _analogGain = value;
            }
        }

        /// <summary>
        /// Only analog gain is available, so callers must check this flag first; the Gain members
        /// below throw NotImplementedException.
        /// </summary>
        public override bool GainSupported
        {
            get { return false; }
        }

        public override float Gain
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override float GainPercentage
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override float GainMin
        {
            get { throw new NotImplementedException(); }
        }

        public override float GainMax
        {
            get { throw new NotImplementedException(); }
        }

        public override ushort MinimumHeightOverride
        {
            get { return _minHeightOverride; }
            set { _minHeightOverride = value; }
        }

        public override ushort MinHeight
        {
            get
            {
                // The base minimum is raised to at least the 4-row step; a base minimum of 2
                // becomes 4.
                ushort minH = Math.Max(base.MinHeight, IMAGE_STEP_SIZE_Y);
                // An override can only raise the minimum: an override of 16 returns 16, while 3
                // still returns 4 because minH wins.
                if (_minHeightOverride > 0)
                {
                    return Math.Max(_minHeightOverride, minH);
                }
                else
                {
                    return minH;
                }
            }
        }
    }
}
