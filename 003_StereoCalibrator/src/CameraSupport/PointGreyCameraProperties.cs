using System;
using FlyCapture2Managed;
using QUAVIREX.Common;

namespace StereoCalibrator.CameraSupport
{
    /// <summary>
    /// Settings of one stereo camera as PointGreyStCamFeed read them back: frame rate, shutter and
    /// gain with the camera's limits for each, the Format7 window and its steps, and the bit depth.
    /// </summary>
    public class PointGreyCameraProperties : CameraProperties
    {
        private CameraPropertyInfo _framerateInfo;
        private CameraPropertyInfo _shutterInfo;
        private CameraPropertyInfo _gainInfo;
        private ushort _minHeightOverride;

        /// <summary>
        /// Static, so the factor that discovery sets (0.9 with two cameras) applies to every camera.
        /// </summary>
        private static float _shutterMaxFactor = 1f;

        public PointGreyCameraProperties(float framerate, CameraPropertyInfo framerateInfo, float shutter, CameraPropertyInfo shutterInfo,
                                         float gain, CameraPropertyInfo gainInfo, ushort width, ushort height, ushort left, ushort top,
                                         ushort maxWidth, ushort maxHeight, ushort imageSizeStepX, ushort imageSizeStepY,
                                         ushort imageOffsetStepX, ushort imageOffsetStepY, enImageFormat imageFormat, bool frameSyncMode)
            // The base class names the two bit depths by its own formats: Raw8 is 8 bits per pixel, Raw12 is 12.
            : base(framerate, shutter, gain, width, height, left, top, maxWidth, maxHeight, imageSizeStepX, imageSizeStepY,
                   imageOffsetStepX, imageOffsetStepY, imageFormat == enImageFormat.RAW8 ? enImageFormat.Mono8BitBiDir : enImageFormat.Mono12BitBiDir,
                   frameSyncMode)
        {
            _framerateInfo = framerateInfo;
            _shutterInfo = shutterInfo;
            _gainInfo = gainInfo;
        }

        /// <summary>
        /// The copy shares the property info structs with this one.
        /// </summary>
        public override CameraProperties Replicate()
        {
            return (CameraProperties)MemberwiseClone();
        }

        public static float ShutterMaxFactor
        {
            get { return _shutterMaxFactor; }
            set { _shutterMaxFactor = value; }
        }

        public override float FramerateMin { get { return _framerateInfo.absMin; } }
        public override float FramerateMax { get { return _framerateInfo.absMax; } }

        public override float ShutterMin { get { return _shutterInfo.absMin; } }
        public override float ShutterMax { get { return ShutterMaxFactor * _shutterInfo.absMax; } }

        /// <summary>
        /// Shutter as a percentage of its range, 0 to 100.
        /// </summary>
        public override float ShutterPercentage
        {
            get { return Math.Max(0f, Math.Min(100f, (_shutter - ShutterMin) / (ShutterMax - ShutterMin) * 100f)); }
            set { _shutter = ShutterMin + value / 100f * (ShutterMax - ShutterMin); }
        }

        public override bool GainSupported { get { return true; } }
        public override float Gain { get { return _gain; } set { _gain = value; } }
        public override float GainMin { get { return _gainInfo.absMin; } }
        public override float GainMax { get { return _gainInfo.absMax; } }

        public override float GainPercentage
        {
            get { return (_gain - GainMin) / (GainMax - GainMin) * 100f; }
            set { _gain = GainMin + value / 100f * (GainMax - GainMin); }
        }

        public override bool AnalogGainSupported { get { return false; } }
        public override enAnalogGain AnalogGain { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

        public override ushort MinimumHeightOverride
        {
            get { return _minHeightOverride; }
            set { _minHeightOverride = value; }
        }
    }
}
