using System.Drawing;

namespace IxveTo.Sdk
{
    /// <summary>
    /// A mutable snapshot of camera settings and status held on the client side. It does no
    /// synchronization of its own.
    /// </summary>
    public class LocalCameraState
    {
        /// <summary>
        /// True when a camera is connected. False otherwise.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// True when a camera has been successfully connected and we are available to grab frames. 
        /// False otherwise.
        /// </summary>
        public bool IsStreaming { get; set; }

        /// <summary>
        /// True when the camera is grabbing frames into the live recording buffer.
        /// </summary>
        public bool IsRecording { get; set; }

        /// <summary>
        /// True when the camera is in low-light mode, false otherwise.
        /// </summary>
        public bool IsLowLightModeOn { get; set; }

        /// <summary>
        /// True when the camera cooling fans are on, false otherwise.
        /// </summary>
        public bool AreFansOn { get; set; }

        /// <summary>
        /// True when the hardware sync-in signal is enabled, false otherwise.
        /// </summary>
        public bool IsSyncInOn { get; set; }

        public IxveToEnumImageFormat BitDepth { get; set; }
        public Rectangle ROI { get; set; }
        public float FPS { get; set; }
        public int ShutterSpeed { get; set; }
        public float Brightness { get; set; }
        public float LowLightBrightness { get; set; }
        public uint RequestedRecordingLength { get; set; }      // IMA: lengthInFrames requested
        /// <summary>
        /// By the IMA note, this derives from requested frames over frame rate. For example, 1000
        /// frames at 500 FPS gives 2 seconds.
        /// </summary>
        public float MaxRecordingDurationSeconds { get; set; }  // IMA: lengthInFrames / selectedFPS
        public uint MaxRecordingFrameCount { get; set; }        // IMA: MaxImages
        public uint PreTriggerFrames { get; set; }
        public uint CapturedFrames { get; set; }
        public IxveToEnumAnalogGain Gain { get; set; }
        public IxveToEnumBinning Binning { get; set; }
        public IxveToEnumSpeedMode SpeedMode { get; set; }
        public bool LowLightEnabled { get; set; }
        public float MaxRecordingDuration { get; set; }
        public bool LiveMAOn { get; set; }

        /// <summary>
        /// Image subscription ROI in the server's reported actual orientation
        /// (after any server-side flip). Use this when drawing ROI overlays over
        /// the subscription image stream, instead of <see cref="ROI"/>.
        /// </summary>
        public Rectangle AdjustedLiveDispROI { get; set; }

        /// <summary>
        /// All members start at their type defaults: false, zero, an empty Rectangle and the first
        /// enum value.
        /// </summary>
        public LocalCameraState()
        {
        }
    }
}
