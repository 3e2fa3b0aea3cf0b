using FlyCapture2Managed;
using QUAVIREX.Common;

namespace QUAVIREX_PointGrey_Acquisition
{
    /// <summary>
    /// Settings of one Point Grey camera as the camera accepted them: rate, shutter and gain with
    /// their property limits, the Format7 window and its steps, and the pixel format.
    /// </summary>
    public class PointGreyCameraProperties : QUAVIREX_Acquisition.CameraProperties
    {
        private int _camIndex;
        private int _tachIndex;
        private float _framerateRequested;
        private CameraPropertyInfo _framerateInfo;
        private CameraPropertyInfo _shutterInfo;
        private float _gain;
        private CameraPropertyInfo _gainInfo;
        private ushort _width;
        private ushort _height;
        private ushort _left;
        private ushort _top;
        private ushort _maxWidth;
        private ushort _maxHeight;
        private ushort _imageSizeStepX;
        private ushort _imageSizeStepY;
        private ushort _imageOffsetStepX;
        private ushort _imageOffsetStepY;
        private enImageFormat _imageFormat;
        private bool _triggerMode;
        private ushort _minHeightOverride;

        public PointGreyCameraProperties(int cameraIndex, int tachIndex, float framerate, CameraPropertyInfo framerateInfo,
                                         float shutter, CameraPropertyInfo shutterInfo, float gain, CameraPropertyInfo gainInfo,
                                         ushort width, ushort height, ushort left, ushort top, ushort maxWidth, ushort maxHeight,
                                         ushort imageSizeStepX, ushort imageSizeStepY, ushort imageOffsetStepX, ushort imageOffsetStepY,
                                         enImageFormat imageFormat, bool triggerMode, ushort minHeightOverride)
        {
            _camIndex = cameraIndex;
            _tachIndex = tachIndex;
            _framerateRequested = framerate;
            FramerateSet = framerate;
            _framerateInfo = framerateInfo;
            Shutter = shutter;
            _shutterInfo = shutterInfo;
            _gain = gain;
            _gainInfo = gainInfo;
            _width = width;
            _height = height;
            _left = left;
            _top = top;
            _maxWidth = maxWidth;
            _maxHeight = maxHeight;
            _imageSizeStepX = imageSizeStepX;
            _imageSizeStepY = imageSizeStepY;
            _imageOffsetStepX = imageOffsetStepX;
            _imageOffsetStepY = imageOffsetStepY;
            _imageFormat = imageFormat;
            _triggerMode = triggerMode;
            _minHeightOverride = minHeightOverride;
        }

        public float Framerate { get { return FramerateSet; } }
        public float FramerateRequested { get { return _framerateRequested; } set { _framerateRequested = value; } }
        /// <summary>Highest rate the camera allows at the current window.</summary>
        public float FMax { get { return _framerateInfo.absMax; } }
        /// <summary>Longest shutter (ms) the camera allows at the current rate.</summary>
        public float ShutterMax { get { return _shutterInfo.absMax; } }
        /// <summary>Shutter as a percentage of its maximum.</summary>
        public float ShutterPercentage { get { return _shutterInfo.absMax > 0 ? 100f * Shutter / _shutterInfo.absMax : 0; } }
        public float Gain { get { return _gain; } set { _gain = value; } }
        public ushort Width { get { return _width; } }
        public ushort Height { get { return _height; } }
        public ushort Left { get { return _left; } }
        public ushort Top { get { return _top; } }
        public enImageFormat ImageFormat { get { return _imageFormat; } }
    }
}
