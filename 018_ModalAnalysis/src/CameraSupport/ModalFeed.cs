/*
 * Provides the shared base for camera feeds used in modal capture, leaving discovery, setup,
 * streaming and per-camera settings to derived classes. It stores the callbacks through which a
 * feed reports new images, image properties, unplugging and warnings, and SetDelegates or
 * ClearDelegates swap all four at once. Shared helpers centre a default image window on the
 * sensor, run StopFeed on a worker thread, and map left and right serial numbers to camera
 * indices. SetCameraIndices relies on _camerasFound already holding the number of cameras to
 * search.
 */
using System;
using System.Drawing;
using System.Threading;
using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using LorraRex;

namespace ModalAnalysis.CameraSupport
{
    public abstract class ModalFeed : ICameraFeed
    {
        protected QUAVIREX_log _logger;
        protected BufferPool _bufferPool;

        protected NewImageDelegate _ncid;
        protected SetImagePropertiesDelegate _sipd;
        protected CameraUnpluggedDelegate _cud;
        protected CameraFeedWarningDelegate _cfwd;

        protected uint _camerasFound;
        /// <summary>
        /// True while a background stop is running; StopFeedBackground sets it before the worker
        /// starts.
        /// </summary>
        protected bool _stoppingFeedBkg;

        /// <summary>
        /// Static, so the external trigger setting is shared by every feed instance of any derived
        /// type.
        /// </summary>
        protected static bool _extTrigEnabled;

        /// <summary>
        /// Indices into the discovered cameras for the left and right units, or -1 after
        /// SetCameraIndices fails to find a distinct pair; before that call they are 0.
        /// </summary>
        protected int _leftIdx;
        protected int _rightIdx;

        protected ModalDaqAcqState _daqAcqState;
        protected bool _daqAcquire;
        protected bool _daqStartup;

        public abstract void ImagePropertiesUpdate(int camIdx = 0);

        public abstract string CameraModel { get; }

        public abstract enCameraModel CameraType { get; }

        public abstract string CameraSerialNumber { get; }

        public abstract string GetCameraSerialNumber(int camIdx);

        public abstract bool IsCameraAvailable(uint msTimeout);

        public abstract uint DiscoverCameras();

        public abstract bool HaveCamera { get; }

        public abstract bool FoundColorCamera { get; }

        public abstract bool InitializeFeed(
            bool resetCameraProperties, 
            AppSettingsModal appSettingsModal,
            AppSettingsShared appSettingsShared);

        public abstract bool InitializeCameras(
            bool resetCameraProperties, 
            AppSettingsModal appSettingsModal,
            AppSettingsShared appSettingsShared);

        public abstract bool IsActive { get; }

        protected abstract void GetFullSensorSize(out ushort width, out ushort height);

        protected abstract void GetDefaultSize(out ushort width, out ushort height);

        public abstract bool ActivateFeed();

        public abstract void StopGrabLoop();

        public abstract void Reset();

        public abstract bool GrabImages { get; set; }

        public abstract void ShutDown();

        public abstract void StopFeed();

        public abstract void RestartFeed(
            AppSettingsModal appSettingsModal,
            AppSettingsShared appSettingsShared);

        public abstract bool CameraValid { get; }

        public virtual QUAVIREX_log Logger
        {
            get { return _logger; }
        }

        public abstract bool GetCurrentCameraProperties(int camIdx, CameraProperties props);

        public abstract CameraProperties GetCurrentCameraProperties(int camIdx);

        /// <summary>
        /// Replaces all four callbacks together and stores nulls as given; ClearDelegates below
        /// sets all four back to null.
        /// </summary>
        public void SetDelegates(
            SetImagePropertiesDelegate sipd, 
            NewImageDelegate ncid,
            CameraUnpluggedDelegate cud, 
            CameraFeedWarningDelegate cfwd)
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

        public uint CamerasFound
        {
            get { return _camerasFound; }
        }

        public abstract void UpdateCameraFramerate(float framerateVal);

        public abstract bool IsFramerateManual { get; }

        public abstract bool UseEfsShutter { get; }

        public abstract void UpdateCameraShutter(float shutterVal);

        public abstract bool GainSupported { get; }

        public abstract void UpdateCameraGain(float gainVal);

        public abstract bool AnalogGainSupported { get; }

        public abstract void UpdateCameraAnalogGain(enAnalogGain analogGainVal);

        public abstract bool FrameUpdateRequired(CameraProperties cp);

        public abstract bool FramerateUpdateRequired(CameraProperties cp);

        public abstract void UpdateImageBppSizeOffset(Rectangle tgtRect, int tgtBpp);

        public abstract void UpdateCameraImageFormat(enImageFormat bitDepth);

        public abstract void SetExtFrameTriggerMode(bool enable);

        public abstract void UpdateFramerateAndDuration(double rate, double duration);

        public abstract void SetDaqAcqState(ModalDaqAcqState state);

        public abstract bool AcquisitionActive { get; }

        public abstract int AcquisitionFrameTimeout { get; set; }

        public abstract uint ActualFrameCount { get; }

        public abstract float MaximumUseableFramerate(int camIdx);

        public abstract ushort MinimumHeightOverride { get; }

        /// <summary>
        /// Returns the derived class's default window size plus offsets that centre it on the full
        /// sensor; e.g. a 1920 by 1080 default on a 2560 by 2048 sensor gives offsets 320 and 484.
        /// A zero width or height gives offsets of 0.
        /// </summary>
        public void GetDefaultROI(
            out ushort width, 
            out ushort height,
            out ushort offsetX,
            out ushort offsetY,
            enDefaultLineFreq defLineFreq)
        {
            GetDefaultSize(out width, out height);

            ushort wSss, hSss;
            GetFullSensorSize(out wSss, out hSss);

            if ((width == 0) || (height == 0))
            {
                offsetX = 0;
                offsetY = 0;
            }
            else
            {
                // The ushort values are promoted to int for the subtraction, and the halved
                // difference is cast back to ushort.
                offsetX = (ushort)((wSss - width) / 2);
                offsetY = (ushort)((hSss - height) / 2);
            }
        }

        /// <summary>
        /// Returns false while a background stop is already running. The flag is set before the
        /// thread starts, so a second quick call does not start another.
        /// </summary>
        public bool StopFeedBackground()
        {
            if (_stoppingFeedBkg)
            {
                return false;
            }

            _stoppingFeedBkg = true;
            // The stop runs on its own thread, so this returns true at once, before StopFeed has
            // finished.
            Thread thread = new Thread(new ThreadStart(DoStopFeedBackground));
            thread.Start();
            return true;
        }

        /// <summary>
        /// Clears the flag only after StopFeed returns, which is what lets the next
        /// StopFeedBackground call start a new stop.
        /// </summary>
        private void DoStopFeedBackground()
        {
            _stoppingFeedBkg = true;
            StopFeed();
            _stoppingFeedBkg = false;
        }

        /// <summary>
        /// Shortcut for camera index 0.
        /// </summary>
        public bool GetCurrentCameraProperties(CameraProperties props)
        {
            return GetCurrentCameraProperties(0, props);
        }

        /// <summary>
        /// Compares every discovered camera's serial number with both targets, ignoring case, and
        /// keeps the last match for each side. Both indices end as -1 unless both serials were
        /// found at different indices; e.g. passing the same serial for left and right makes the
        /// indices equal, so both reset to -1.
        /// </summary>
        public void SetCameraIndices(string leftSerialNo, string rightSerialNo)
        {
            _leftIdx = -1;
            _rightIdx = -1;
            for (int idx = 0; idx < _camerasFound; idx++)
            {
                String serNo = GetCameraSerialNumber(idx);
                if (String.Compare(serNo, leftSerialNo, true) == 0)
                {
                    _leftIdx = idx;
                }
                if (String.Compare(serNo, rightSerialNo, true) == 0)
                {
                    _rightIdx = idx;
                }
            }
            if ((_leftIdx < 0) || (_rightIdx < 0) || (_leftIdx == _rightIdx))
            {
                _leftIdx = -1;
                _rightIdx = -1;
            }
        }

        public int LeftCameraIndex
        {
            get { return _leftIdx; }
        }

        public int RightCameraIndex
        {
            get { return _rightIdx; }
        }

        /// <summary>
        /// Does nothing here; derived classes may override it to write the properties out.
        /// </summary>
        public virtual void LogCameraProps(CameraProperties props, string header)
        {
        }
    }
}
