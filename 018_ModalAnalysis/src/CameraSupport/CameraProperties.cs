/*
 * Holds one camera's capture settings: frame rate, shutter, gain or analog gain, image window,
 * sensor limits and bit depth. Derived classes supply the camera-specific ranges, percentage views
 * and Replicate, while this base keeps the shared fields. The frame rate is tracked twice, as the
 * value requested and the value the camera reports, and Framerate prefers a pending request. Bit
 * depth and image format are two views of one field, so only 8 and 12 bits are accepted.
 */
using System;
using System.Drawing;
using QUAVIREX.Common;

namespace ModalAnalysis.CameraSupport
{
    public abstract class CameraProperties
    {
        /// <summary>
        /// The rate asked for; zero or below means no request is pending, and the constructors
        /// default it to -1.
        /// </summary>
        protected float _framerateReq;
        /// <summary>
        /// The rate the camera is actually set to, used by Framerate whenever no request is
        /// pending.
        /// </summary>
        protected float _framerateSet;
        protected float _shutter;
        protected float _gain;
        protected ushort _width;
        protected ushort _height;
        protected ushort _top;
        protected ushort _left;
        protected ushort _maxWidth;
        protected ushort _maxHeight;
        protected ushort _imageSizeStepX;
        protected ushort _imageSizeStepY;
        protected ushort _imageOffsetStepX;
        protected ushort _imageOffsetStepY;
        protected ushort _bitsPerPix;
        protected enAnalogGain _analogGain;
        protected bool _frameSyncMode;

        /// <summary>
        /// Returns a copy made by the derived class, which decides how its own extra state is
        /// carried over.
        /// </summary>
        public abstract CameraProperties Replicate();

        /// <summary>
        /// Builds properties for a camera with numeric gain, so _analogGain keeps its default
        /// value. An image format other than the 8-bit and 12-bit ones throws from the ImageFormat
        /// setter.
        /// </summary>
        public CameraProperties(
            float framerateSet,
            float shutter,
            float gain,
            ushort width,
            ushort height,
            ushort left,
            ushort top,
            ushort maxWidth,
            ushort maxHeight,
            ushort imageSizeStepX,
            ushort imageSizeStepY,
            ushort imageOffsetStepX,
            ushort imageOffsetStepY,
            enImageFormat imageFormat,
            bool frameSyncMode,
            float framerateReq = -1f)
        {
            _framerateSet = framerateSet;
            _framerateReq = framerateReq;
            _shutter = shutter;
            _gain = gain;
            _width = width;
            _height = height;
            _top = top;
            _left = left;
            _maxWidth = maxWidth;
            _maxHeight = maxHeight;
            _imageSizeStepX = imageSizeStepX;
            _imageSizeStepY = imageSizeStepY;
            _imageOffsetStepX = imageOffsetStepX;
            _imageOffsetStepY = imageOffsetStepY;
            ImageFormat = imageFormat;
            _frameSyncMode = frameSyncMode;
        }

        /// <summary>
        /// Same as the numeric-gain constructor, but it stores an analog gain setting instead and
        /// leaves _gain at 0.
        /// </summary>
        public CameraProperties(
            float framerateSet,
            float shutter,
            enAnalogGain analogGain, 
            ushort width,
            ushort height,
            ushort left,
            ushort top,
            ushort maxWidth,
            ushort maxHeight,
            ushort imageSizeStepX,
            ushort imageSizeStepY,
            ushort imageOffsetStepX,
            ushort imageOffsetStepY,
            enImageFormat imageFormat,
            bool frameSyncMode,
            float framerateReq = -1f)
        {
            _framerateSet = framerateSet;
            _framerateReq = framerateReq;
            _shutter = shutter;
            _analogGain = analogGain;
            _width = width;
            _height = height;
            _top = top;
            _left = left;
            _maxWidth = maxWidth;
            _maxHeight = maxHeight;
            _imageSizeStepX = imageSizeStepX;
            _imageSizeStepY = imageSizeStepY;
            _imageOffsetStepX = imageOffsetStepX;
            _imageOffsetStepY = imageOffsetStepY;
            ImageFormat = imageFormat;
            _frameSyncMode = frameSyncMode;
        }

        /// <summary>
        /// Leaves every field at its default, so _bitsPerPix is 0 and reading ImageFormat throws
        /// until BitsPerPixel or ImageFormat is set.
        /// </summary>
        protected CameraProperties()
        {
        }

        /// <summary>
        /// Returns the request while one is pending and the set rate otherwise; e.g. request 60
        /// with set 58.7 gives 60, and request -1 with set 58.7 gives 58.7.
        /// </summary>
        public float Framerate
        {
            get
            {
                return (_framerateReq > 0f) ? _framerateReq : _framerateSet;
            }
        }

        public float FramerateSet
        {
            get { return _framerateSet; }
            set
            {
                _framerateSet = value;
                // When the reported rate differs from a pending request by more than 1, the
                // request is replaced by the reported rate truncated to a whole number; e.g.
                // request 60 and reported 30.7 leave a request of 30. A difference of 1 or less
                // keeps the request.
                if ((_framerateReq > 0f) && (Math.Abs(_framerateSet - _framerateReq) > 1.0f))
                {
                    // assume in progress framerate change
                    _framerateReq = (int)_framerateSet;
                }
            }
        }

        public float FramerateRequested
        {
            get { return _framerateReq; }
            set { _framerateReq = value; }
        }

        /// <summary>
        /// Half the set frame rate, ignoring any pending request; e.g. a set rate of 120 gives 60.
        /// </summary>
        public float FMax
        {
            get { return _framerateSet / 2f; }
        }


        public abstract float FramerateMin { get; }

        public abstract float FramerateMax { get; }

        public float Shutter
        {
            get { return _shutter; }
            set { _shutter = value; }
        }

        public abstract float ShutterPercentage { get; set; }

        public abstract float ShutterMin { get; }

        public abstract float ShutterMax { get; }

        public abstract bool GainSupported { get; }

        public abstract float Gain { get; set; }

        public abstract float GainPercentage { get; set; }

        public abstract float GainMin { get; }

        public abstract float GainMax { get; }

        public abstract bool AnalogGainSupported { get; }

        public abstract enAnalogGain AnalogGain { get; set; }

        public ushort Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public ushort Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public ushort Top
        {
            get { return _top; }
            set { _top = value; }
        }

        public ushort Left
        {
            get { return _left; }
            set { _left = value; }
        }

        /// <summary>
        /// Built from the current left, top, width and height, so each read returns a new Rectangle
        /// and editing it does not change these properties.
        /// </summary>
        public Rectangle ImageRectangle
        {
            get { return new Rectangle(_left, _top, _width, _height); }
        }

        /// <summary>
        /// The smallest width is taken to be one horizontal size step.
        /// </summary>
        public ushort MinWidth
        {
            get { return _imageSizeStepX; }
        }

        public ushort MaxWidth
        {
            get { return _maxWidth; }
        }

        public abstract ushort MinimumHeightOverride { get; set; }

        /// <summary>
        /// Virtual so a derived class can replace it; here the smallest height is one vertical size
        /// step.
        /// </summary>
        public virtual ushort MinHeight
        {
            get { return _imageSizeStepY; }
        }

        public ushort MaxHeight
        {
            get { return _maxHeight; }
        }

        public ushort ImageSizeStepX
        {
            get { return _imageSizeStepX; }
        }

        public ushort ImageSizeStepY
        {
            get { return _imageSizeStepY; }
        }

        public ushort ImageOffsetStepX
        {
            get { return _imageOffsetStepX; }
        }

        public ushort ImageOffsetStepY
        {
            get { return _imageOffsetStepY; }
        }

        public ushort BitsPerPixel
        {
            get { return _bitsPerPix; }
            set { _bitsPerPix = value; }
        }

        public enImageFormat ImageFormat
        {
            get 
            { 
                // Maps 12 bits to the 12-bit format and 8 bits to the 8-bit format; any other
                // count, including the 0 left by the protected constructor, throws.
                if (_bitsPerPix == 12)
                {
                    return enImageFormat.Mono12BitBiDir;
                }
                else if (_bitsPerPix == 8)
                {
                    return enImageFormat.Mono8BitBiDir;
                }
                else
                {
                    throw new Exception("CameraProperties.ImageFormat.get - Unexpected _bitsPerPix value");
                } 
            }

            set
            {
                // The reverse mapping; any other format throws and leaves _bitsPerPix unchanged.
                if (value == enImageFormat.Mono12BitBiDir)
                {
                    _bitsPerPix = 12;
                }
                else if (value == enImageFormat.Mono8BitBiDir)
                {
                    _bitsPerPix = 8;
                }
                else
                {
                    throw new Exception("CameraProperties.ImageFormat.set - Unexpected enImageFormat value");
                }
            }
        }

        public bool FrameSyncMode
        {
            get { return _frameSyncMode; }
            set { _frameSyncMode = value; }
        }
    }
}
