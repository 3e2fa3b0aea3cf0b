/*
 * Abstract base for a camera feed: subclasses supply camera identity, start, stop and restart, and
 * frame-rate, shutter, gain and size updates. The base keeps the logger, a buffer pool and four
 * callbacks, which SetDelegates installs together and ClearDelegates nulls together. It adds a
 * default region of interest centred on the sensor, built from the two size methods that
 * subclasses implement, and a background stop that runs StopFeed on a new thread.
 */
using LorraRex;
using System.Threading;

namespace StereoCalibrator.CameraSupport
{
    public abstract class StCamFeedUsb
    {
        protected QUAVIREX_log _logger;
        protected BufferPool _bufferPool;
        protected NewImageDelegate _ncid;
        protected SetImagePropertiesDelegate _sipd;
        protected CameraUnpluggedDelegate _cud;
        protected CameraFeedWarningDelegate _cfwd;
        protected bool _stoppingFeedBkg;
        /// <summary>
        /// Static, so this flag is shared by every feed instance rather than held per camera.
        /// </summary>
        protected static bool _extTrigEnabled;
        public abstract void ImagePropertiesUpdate(int camIdx);

        protected StCamFeedUsb()
        {
        }

        public QUAVIREX_log Logger
        {
            get
            {
                return _logger;
            }
        }

        #region "Delegates"

        /// <summary>
        /// All four callbacks are replaced together; after ClearDelegates each is null, so code
        /// that raises them has to check for null first.
        /// </summary>
        public void SetDelegates(SetImagePropertiesDelegate sipd, NewImageDelegate ncid, CameraUnpluggedDelegate cud, CameraFeedWarningDelegate cfwd)
        {
            _sipd = sipd;
            _ncid = ncid;
            _cud = cud;
            _cfwd = cfwd;
        }

        public void ClearDelegates()
        {
            _sipd = null;
            _ncid = null;
            _cud = null;
            _cfwd = null;
        }

        #endregion


        #region "Camera Information"
        public abstract string CameraModel { get; }
        public abstract QUAVIREX.Common.enCameraModel CameraType { get; }
        public abstract string CameraSerialNumber { get; }
        public abstract CameraDeviceInfo CameraDeviceDetails { get; }
        public abstract bool IsCameraAvailable(uint msTimeout);
        public abstract bool FoundColorCamera { get; }
        #endregion


        #region "Camera Control"

        public abstract bool InitializeFeed(AppSettingsStCal appSettingsModal, QUAVIREX.Shared.Controls.AppSettingsShared appSettingsShared);
        protected abstract void GetFullSensorSize(out ushort width, out ushort height);
        protected abstract void GetDefaultSize(out ushort width, out ushort height);
        /// <summary>
        /// Centres the default window on the full sensor. For example, a 1920 x 1200 sensor with a
        /// 1280 x 1024 default gives offsets 320 and 88; a zero default width or height gives
        /// offsets of 0.
        /// </summary>
        public void GetDefaultROI(out ushort width, out ushort height, out ushort offsetX, out ushort offsetY, QUAVIREX.Shared.Controls.enDefaultLineFreq defLineFreq)
        {
            GetDefaultSize(out width, out height);
            ushort fullWidth, fullHeight;
            GetFullSensorSize(out fullWidth, out fullHeight);
            if (width == 0 || height == 0)
            {
                offsetX = 0;
                offsetY = 0;
            }
            else
            {
                // The ushort operands are promoted to int for the subtraction and division, and
                // the result is cast back.
                offsetX = (ushort)((fullWidth - width) / 2);
                offsetY = (ushort)((fullHeight - height) / 2);
            }
        }

        public abstract void StopFeed();

        /// <summary>
        /// Returns true only when it starts a stop thread, and false while a background stop is
        /// already running. The flag is set before the thread starts, so a second call made
        /// immediately afterwards sees it.
        /// </summary>
        public bool StopFeedBackground()
        {
            if (!_stoppingFeedBkg)
            {
                _stoppingFeedBkg = true;
                var t = new System.Threading.Thread(DoStopFeedBackground);
                t.Start();
                return true;
            }
            return false;
        }

        void DoStopFeedBackground()
        {
            // The flag is cleared only after StopFeed returns, so no new background stop can start
            // while this one is still in StopFeed.
            _stoppingFeedBkg = true;
            StopFeed();
            _stoppingFeedBkg = false;
        }
        public abstract void RestartFeed(AppSettingsStCal appSettingsModal, QUAVIREX.Shared.Controls.AppSettingsShared appSettingsShared);
        #endregion


        #region "Camera Properties"

        public abstract bool CameraValid { get; }
        public abstract bool GetCurrentCameraProperties(ref CameraProperties props);
        public abstract float UpdateCameraFramerate(float framerateVal, bool adjustForMatch = false);
        public abstract bool IsFramerateManual { get; }
        public abstract void ResetManualFramerate();
        public abstract void UpdateCameraShutter(float shutterVal);
        public abstract void UpdateCameraGain(float gainVal);
        public abstract bool FrameUpdateRequired(CameraProperties cp);
        public abstract bool FramerateUpdateRequired(CameraProperties cp);
        public abstract void UpdateImageBppSizeOffset(CameraProperties cp);

        public abstract void SetExtFrameTriggerMode(bool enable);

        /// <summary>
        /// Does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void LogCameraProps(CameraProperties props, string header)
        {
        }

        #endregion
    }
}
