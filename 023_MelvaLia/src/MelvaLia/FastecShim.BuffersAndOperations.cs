/*
 * Manages the receive buffer pool for camera downloads, the database of discovered cameras, the
 * derived actual frame counts, and the shim's two worker loops. AllocateDownloadBuffers sizes each
 * buffer and the pool from the camera's region of interest, and AddDownloadBuffers later tops up
 * the free queue; every buffer is held in a dictionary and, while idle, also in a free queue.
 * Discovery adds cameras keyed by handle, while SetCameraOffline removes one and, for the active
 * camera, zeroes _camera_handle, which makes the allocation methods return early and the download
 * loop idle. ProcessQueuedOperations runs queued settings and state changes one at a time when no
 * command is busy, and also runs the busy and start-monitor watchdogs. ProcessDownloadBuffers
 * dequeues received buffers, tracks end of stream and restarts a paused download once the queue
 * drains, while UpdateActualValues splits the downloaded frames into the counts the Actual
 * properties return.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Concurrent;
using ImageAccess;
using QUAVIREX.Common.UI;
using System.Timers;
using FastecImaging;
using QUAVIREX.Common;
using QUAVIREX.Common.Management;

using Timer = System.Timers.Timer;
using QUAVIREX.Calculations;

namespace MelvaLia
{
    // IMPLEMENTATION CONSIDERATIONS.
    //
    // Consideration: When Fastec Truns off power, they test for surge conditions.  Since Altasight does not trickle power down, 
    //                this can punt the system and cause the hardware to get stuck.  
    //
    //      Solution: Trickle power down of the Fastec camera by
    //              1. Monitor the Fastec data streams  (could use FI_DISCOVERY events)
    //              2. Once 2 seconds pass with no activity, allow Altasight Battery power to shutdown
    //
    // Consideration: While camera is shutting down, it may not service FCL commands!
    //
    // Fastec FCL Issues:
    //
    // * Since the Fastec FCL library control multiple cameras, disconnecting from FCL is the only way to get rid of un-tracked cameras 
    //   on a FCL client.
    // * The FCL library does not offer a way to get rid of un-tracked cameras while maintaining the connection to FCL
    // * Since the Camera List does not persist in our process, disconnecting and reconnecting to FCL client necessitates initializing
    //   the user camera parameters again.
    // * Once you connect to FCL, you cannot change the network configuration.  FCL Disables the ability to configure the network
    //   so there is no way for the Altasight software to configure the network properly.  Network configuration changes must be 
    //   made before FCL is running and before cameras are attempting to connect via Fastec software (Let's Connect)
    //
    /// <summary>
    /// Wrapper for Fastec's unmanaged Fastec.dll_
    /// Used by Fastec1Instance and Fastec2Instance
    /// </summary>
    public sealed partial class FastecShim : ICameraProperties
    {
        /// <summary>
        /// Allocates buffers to receive live or recorded image data from Fastec.dll_
        /// Called by PrepareDownload
        /// </summary>
        public void AllocateDownloadBuffers()
        {
            // Without an open camera handle and its info there is no region of interest to size
            // buffers from, so nothing is allocated; AddDownloadBuffers and ProcessDownloadBuffers
            // apply the same guard.
            if ((_camera_handle == IntPtr.Zero) || (_camera_info == null))
            {
                return;
            }
            // When the cached download settings are flagged invalid they are fetched first, before
            // the sensor region of interest is read from the cached capture settings.
            if (!_camera_info.DownloadSettingsValid)
            {
                GetDownloadSettings();
            }
            uint w = _camera_info.CaptureSettings.sensor.roi_width;
            int h = (int)_camera_info.CaptureSettings.sensor.roi_height;
            // The pixel count per frame drives three things below: the buffer size, the tiered
            // buffer count and the tiered turbo delay.
            int pixels = (int)w * h;
            // This local bytes-per-pixel value is 2 for the server-side implementation and 4
            // otherwise. It is separate from the BytesPerPixel property, which the tiers below
            // compare with 12.
            int bytesPerPixel = _isSeverSideImplementation ? 2 : 4;
            int totalBytes = 11048 + (pixels * bytesPerPixel); // Fastec forces 16-bits/pixel, to extend bytesPerPixel through the whole chain
            // Each buffer is at least 1 MiB. Example: a 100x100 region on the client side gives
            // 11048 + 10000*4 = 51048 bytes, which is raised to 1048576; a 640x480 region gives
            // 11048 + 307200*4 = 1239848 bytes, which is kept as is.
            if (totalBytes < 1048576)
            {
                totalBytes = 1048576;
            }
            // Set _downloadBuffersInit depending on frame size
            if (pixels > 200000)
            {
                // Frames over 200000 pixels get 200 buffers whatever BytesPerPixel is. Smaller
                // frames get more buffers, and each lower tier gives 200 fewer when BytesPerPixel
                // equals 12.
                _downloadBuffersInit = 200;
            }
            else if (pixels > 20000)
            {
                _downloadBuffersInit = (BytesPerPixel == 12) ? 400u : 600u;
            }
            else if (pixels > 8000)
            {
                _downloadBuffersInit = (BytesPerPixel == 12) ? 600u : 800u;
            }
            else
            {
                _downloadBuffersInit = (BytesPerPixel == 12) ? 800u : 1000u;
            }
            if (Binning == enBinning.x2)
            {
                // x2 binning multiplies the count by four. For example, a 10000-pixel frame with
                // BytesPerPixel not 12 gives 800, which becomes 3200, and the next check caps that
                // at 2000.
                _downloadBuffersInit *= 4;
            }
            if (_downloadBuffersInit > 2000)
            {
                _downloadBuffersInit = 2000;
            }
            // The count is also limited to the download chunk size, so a chunk size of 500 caps it
            // at 500 even when the tier produced 2000.
            if (_downloadBuffersInit > _downloadChunkSize)
            {
                _downloadBuffersInit = (uint)_downloadChunkSize;
            }
            // A changed buffer size makes every existing buffer unusable: the old set is released,
            // the new size is recorded, and the loop below allocates a full set at the new size.
            // When the size is unchanged, the existing buffers are kept and only topped up.
            if (_downloadBufferBytes != totalBytes)
            {
                DeAllocateDownloadBuffers();
                // The logged value is the size being replaced, because it is written before
                // _downloadBufferBytes is updated.
                LogString(string.Format("FastecShim.AllocateDownloadBuffers entered - _downloadBufferBytes -> {0}", _downloadBufferBytes));
                _downloadBufferBytes = totalBytes;
            }
            if (_downloadBufferBytes <= 0)
            {
                return;
            }
            // Allocate memory to hold the frame data as it is downloaded.
            while (_download_buffers.Count < (_downloadBuffersInit + 75))
            {
                // The pool grows until it holds the tier count plus 75; for example, 200 for a
                // 640x480 frame gives 275. It is the dictionary that is measured, so buffers
                // currently out of the free queue count toward the total.
                FastecRxBuffer buffer = new FastecRxBuffer(_downloadBufferBytes);
                // Every buffer is registered in _download_buffers under its header.buffer value
                // and also queued as free. A duplicate key cannot be resolved here, so it is
                // logged and thrown.
                if (!_download_buffers.TryAdd(buffer.header.buffer, buffer))
                {
                    LogAndThrow(new Exception("FastecShim.AllocateDownloadBuffers - _download_buffers.TryAdd failure!"));
                }
                _download_buffers_free.Enqueue(buffer);
            }
            // _downloadBuffersMax keeps the largest pool size reached so far; AddDownloadBuffers
            // updates it the same way.
            if (_download_buffers.Count > _downloadBuffersMax)
            {
                _downloadBuffersMax = _download_buffers.Count;
            }
            // Set _downloadTurboDelayInit and _downloadTurboDelay depending on frame size, unless overridden
            if (_turboDelayOverride != null)
            {
                // An explicit override replaces the tiered delay, but the x2 binning multiplier
                // and the 2000 cap below still apply to it.
                _downloadTurboDelayInit = _turboDelayOverride.Value;
            }
            else if (pixels > 200000)
            {
                // The turbo delay tiers follow the buffer tiers with larger values. For example, a
                // 10000-pixel frame with BytesPerPixel not 12 gets 1200, x2 binning makes that
                // 4800, and the cap brings it down to 2000.
                _downloadTurboDelayInit = 200;
            }
            else if (pixels > 20000)
            {
                _downloadTurboDelayInit = (BytesPerPixel == 12) ? 400u : 800u;
            }
            else if (pixels > 8000)
            {
                _downloadTurboDelayInit = (BytesPerPixel == 12) ? 800u : 1200u;
            }
            else
            {
                _downloadTurboDelayInit = (BytesPerPixel == 12) ? 1200u : 1600u;
            }
            if (Binning == enBinning.x2)
            {
                _downloadTurboDelayInit *= 4;
            }
            if (_downloadTurboDelayInit > 2000)
            {
                _downloadTurboDelayInit = 2000;
            }
            // Both the working delay and its recorded maximum restart from the initial value every
            // time buffers are allocated.
            _downloadTurboDelay = _downloadTurboDelayInit;
            _downloadTurboDelayMax = _downloadTurboDelay;
        }

        /// <summary>
        /// Release buffers previously allocated by AllocateDownloadBuffers
        /// </summary>
        private void DeAllocateDownloadBuffers()
        {
            // Any exception is logged and swallowed, so AllocateDownloadBuffers still goes on to
            // record the new size and allocate a fresh set.
            try
            {
                if (!_download_buffers.IsEmpty)
                {
                    // Clearing the dictionary drops the entry of every buffer, including any that
                    // are not in the free queue. Only the buffers dequeued below are disposed by
                    // this method.
                    _download_buffers.Clear();
                }
                while (_download_buffers_free.Count > 0)
                {
                    FastecRxBuffer buffer = null;
                    // Another thread could empty the queue between the Count check and TryDequeue,
                    // so the dequeued value is null-checked before Dispose.
                    _ = _download_buffers_free.TryDequeue(out buffer);
                    buffer?.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogString("FastecShim.DeAllocateDownloadBuffers threw an exception " + ex.ToString());
                LogFlush();
            }
        }

        /// <summary>
        /// Add download buffers as needed when the Download Buffers Ramp Up feature is engaged.
        /// </summary>
        public void AddDownloadBuffers()
        {
            // Ensure class instances are not simultaneously calling into here.  This isn't only
            // a shim concern, because some SDK wrappers may have multiple camera pairs trying to engage
            // (private) download buffer ramp-up at the same time.  Use try enter lock to avoid dead locking.
            if (!Monitor.TryEnter(_addDlBufLock))
            {
                // Another caller already holds the lock, so this call returns at once without
                // adding buffers instead of waiting; the caller holding the lock does the top-up.
                LogString("FastecShim.AddDownloadBuffers - blocked");
                return;
            }
            try
            {
                // A non-positive size means AllocateDownloadBuffers has not yet set a buffer size,
                // so there is no size to build new buffers from.
                if (_downloadBufferBytes <= 0)
                {
                    return; //preallocate has not been called
                }
                if ((_camera_handle == IntPtr.Zero) || (_camera_info == null))
                {
                    return; //preallocate has not been called
                }
                while (_download_buffers_free.Count < MAX_DL_BUFFERS_RESERVE)
                {
                    // Unlike AllocateDownloadBuffers, which counts the whole pool, this loop tops
                    // up the free queue alone to MAX_DL_BUFFERS_RESERVE. The pool therefore grows
                    // until that many buffers are idle, however many are already in use.
                    FastecRxBuffer buffer = null;
                    try
                    {
                        buffer = new FastecRxBuffer(_downloadBufferBytes);
                    }
                    catch (OutOfMemoryException)
                    {
                        // An allocation failure ends the top-up quietly, keeping whatever was
                        // added so far; the pool maximum and the log line below are still updated.
                        LogString("FastecShim.AddDownloadBuffers - Out of memory!");
                        LogFlush();
                        break;
                    }
                    catch (Exception ex)
                    {
                        LogString("FastecShim.AddDownloadBuffers - Exception:" + Environment.NewLine + ex.ToString());
                        LogFlush();
                        break;
                    }
                    if (!_download_buffers.TryAdd(buffer.header.buffer, buffer))
                    {
                        // A duplicate key throws out of the loop, but the finally block still
                        // releases _addDlBufLock, so later calls are not locked out.
                        LogAndThrow(new Exception("FastecShim.AddDownloadBuffers - _download_buffers.TryAdd failure!"));
                    }
                    _download_buffers_free.Enqueue(buffer);
                }
                if (_download_buffers.Count > _downloadBuffersMax)
                {
                    _downloadBuffersMax = _download_buffers.Count;
                }
                LogDownloadBuffersBrief("FastecShim.AddDownloadBuffers");
                _ = _download_buffers.Count;
            }
            finally
            {
                Monitor.Exit(_addDlBufLock);
            }
        }

        /// <summary>
        /// Called when an FI_DISCOVERY event is received from the Fastec library.
        /// Represents a navigable Fastec camera
        ///
        /// Cameras that don't match FCL_TEST_FindThisCamera are not added to the database.
        /// </summary>
        /// <param name="cam_h"></param>
        /// <param name="cam_info"></param>
        private void CameraDatabaseAdd(IntPtr cam_h, Fastec.FI_CAMERA_INFORMATION cam_info)
        {
            FastecCameraInfo fastecIndex;
            // Cameras are keyed by handle. The library can report the same camera more than once,
            // and a handle that is already present takes the else branch and is only logged.
            if (_availableCameras.TryGetValue(cam_h, out fastecIndex) == false)
            {
                bool wouldAdd = false; // enough to be enabled to catch camera discovery during FCL_TEST mode

                // FindThis Logic
                if (!string.IsNullOrEmpty(_FCL_Test_FindThisCamera)) // only add the camera if it is what the test wants.
                {
                    string foundName = CharsToString(cam_info.user_defined_name);
                    // The test filter matches on the start of the user-defined name, so a filter
                    // of "Cam" accepts both "Cam1" and "Camera". Cameras that do not match stay
                    // out of the database and raise no callback.
                    if (!foundName.StartsWith(_FCL_Test_FindThisCamera))
                    {
                        LogString("FastecShim.CameraDatabaseAdd FCL_TEST: Ignoring camera: " + foundName + " Looking for " + _FCL_Test_FindThisCamera);
                        wouldAdd = false;
                    }
                    else
                    {
                        LogString("FastecShim.CameraDatabaseAdd FCL_TEST: Found camera: " + foundName + ")");
                        wouldAdd = true;
                    }
                }
                else
                {
                    // Not FCL_TEST mode -- Normal discovery
                    wouldAdd = true;
                    LogString("FastecShim.CameraDatabaseAdd - Adding camera " + CharsToString(cam_info.user_defined_name)
                        + string.Format(" (0x + {0:X})", cam_h.ToInt64()));
                }
                LogFlush();

                if(wouldAdd == true)
                {
                    // The entry keeps the handle, the user-defined name as Name, and the full
                    // discovery record, from which GetAvailableCameras later reads the model name
                    // and serial number.
                    fastecIndex = new FastecCameraInfo(cam_h, CharsToString(cam_info.user_defined_name));
                    fastecIndex.CameraInformation = cam_info;
                    if (_availableCameras.TryAdd(cam_h, fastecIndex) == false)
                    {
                        // TryAdd can fail only if another thread added the same handle after the
                        // TryGetValue check; that case is treated as fatal and thrown.
                        LogAndThrow(new Exception("FastecShim.CameraDatabaseAdd - Unable to add camera to _availableCameras"));
                    }
                    // The discovery callback receives the serial number, not the name or handle,
                    // and only for cameras that were actually added.
                    _discoveredFastecCameraCallBack?.Invoke(CharsToString(cam_info.serial_number));
                }
            }
            else
            {
                // From the Fastec Library Documentation:
                // **IMPORTANT NOTE: it may happen that the camera is discovered multiple times. In this case simply ignore discover repeated messages.**
                LogString("FastecShim.CameraDatabaseAdd - Ignore repeat FI_DISCOVERY for " + CharsToString(cam_info.user_defined_name));
                LogFlush();
            }
        }

        /// <summary>
        /// Subscribe to events from the camera.
        /// </summary>
        /// <param name="cam_h"></param>
        /// <returns></returns>
        private bool SubscribeToCameraEvents(IntPtr cam_h)
        {
            // On failure this returns false after logging; the camera database is neither changed
            // nor read here.
            if (Fastec.FI_subscribe(_client_handle, cam_h) != Fastec.FI_OK)
            {
                LogString("FastecShim.CameraDatabaseAdd - Could not subscribe to events from camera 0x" + cam_h.ToInt64().ToString("X"));
                LogFlush();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unsubscribe from camera events, remove the camera from the database.
        /// </summary>
        /// <param name="cam_h"></param>
        private void CameraDatabaseDel(IntPtr cam_h)
        {
            LogString("FastecShim.CameraDatabaseDel: cam_h = 0x" + cam_h.ToInt64().ToString("X") + "  _client_Handle = 0x" + ((IntPtr)_client_handle).ToInt64().ToString("X"));
            LogFlush();
            FastecCameraInfo fastecIndex;
            // A handle that is not in the database is ignored entirely, with no unsubscribe or
            // handle release attempted.
            if (_availableCameras.TryGetValue(cam_h, out fastecIndex) == true)
            {
                LogString("FastecShim.CameraDatabaseDel - FI_unsubscribe (0x" + cam_h.ToInt64().ToString("X") + ")");
                LogFlush();
                // Failures to unsubscribe or to release the handle are only logged, so the entry
                // is still removed and the caller cannot tell that either step failed.
                if (Fastec.FI_unsubscribe(_client_handle, cam_h) != Fastec.FI_OK)
                {
                    LogString("FastecShim.CameraDatabaseDel - FI_unsubscribe failed (0x" + cam_h.ToInt64().ToString("X") + ")");
                    LogFlush();
                }
                if (Fastec.FI_release_handle(_client_handle, cam_h) != Fastec.FI_OK)
                {
                    LogString("FastecShim.CameraDatabaseDel - FI_release_handle failed (0x" + cam_h.ToInt64().ToString("X") + ")");
                    LogFlush();
                }
                // TryRemove can fail only if another thread removed the handle after the lookup
                // above; that case is thrown through LogAndThrow.
                if (_availableCameras.TryRemove(cam_h, out fastecIndex) == false)
                {
                    LogAndThrow(new Exception("FastecShim.CameraDatabaseDel - Unable to remove camera from _availableCameras"));
                }
            }
        } 

        /// <summary>
        /// Get count of available cameras.
        /// </summary>
        public int AvailableCamerasCount
        {
            get
            {
                return _availableCameras.Count;
            }
        }

        /// <summary>
        /// Get a list of available cameras.
        /// </summary>
        /// <param name="handles"></param>
        /// <param name="names"></param>
        /// <param name="modelNames"></param>
        /// <param name="serialNumbers"></param>
        public void GetAvailableCameras(out System.Collections.Generic.List<IntPtr> handles, out System.Collections.Generic.List<string> names, out System.Collections.Generic.List<string> modelNames, out System.Collections.Generic.List<string> serialNumbers)
        {
            handles = new System.Collections.Generic.List<IntPtr>();
            names = new System.Collections.Generic.List<string>();
            modelNames = new System.Collections.Generic.List<string>();
            serialNumbers = new System.Collections.Generic.List<string>();
            // ToArray takes a snapshot, so discovery or removal on other threads cannot disturb
            // the loop. The four lists are filled in the same order and share their indexes.
            var list = _availableCameras.ToArray();
            foreach (var entry in list)
            {
                handles.Add(entry.Key);
                names.Add(entry.Value.Name);
                modelNames.Add(CharsToString(entry.Value.CameraInformation.model_name));
                serialNumbers.Add(CharsToString(entry.Value.CameraInformation.serial_number));
            }
        }

        /// <summary>
        /// Called (internally) when a wired connection has been lost, or unexpected error
        /// has occurred.
        ///
        ///  Turn state machine off (LiveDisable), release camera-so-state handle, stop accepting / handling streams from camera.
        /// </summary>
        public void SetCameraOffline()
        {
            // This acts on the active camera's handle; a handle that is not in the database leads
            // only to the log lines.
            SetCameraOffline(_camera_handle);
        }

        /// <summary>
        /// Called (internally/remotely) when a wired connection has been lost, or unexpected error
        /// has occurred.
        ///
        ///  Turn state machine off (LiveDisable), release camera-so-state handle, stop accepting / handling streams from camera.
        /// </summary>
        private void SetCameraOffline(IntPtr cam_h)
        {
            LogString("FastecShim.SetCameraOffline (0x" + cam_h.ToInt64().ToString("X") + ")");
            LogFlush();
            FastecCameraInfo cameraInfo;
            try
            {
                if (_availableCameras.TryGetValue(cam_h, out cameraInfo))
                {
                    // The flag is set on the database entry before CameraDatabaseDel removes it,
                    // so any other holder of that same object sees it.
                    cameraInfo.GoingOffline = true;
                    CameraDatabaseDel(cam_h);
                    if (cam_h == _camera_handle)
                    {
                        // For the active camera, _camera_info is expected to be the entry just
                        // flagged. If its flag is still false the two are out of step, and this is
                        // only logged.
                        if (!_camera_info.GoingOffline)
                        {
                            LogString("FastecShim.SetCameraOffline - WARNING:  _camera_info.GoingOffline == false  (_camera_info inconsistency)");
                            LogFlush();
                        }
                        // Clearing the valid flags makes later readers, such as
                        // RequestedTotalFrames and AllocateDownloadBuffers, fetch settings again
                        // instead of using cached ones.
                        _camera_info.ClearValidFlags();
                        lock (_downloadStartMonitor)
                        {
                            // Turning the start monitor off under its lock stops
                            // ProcessQueuedOperations from counting ticks toward the download
                            // pause for a camera that is gone.
                            _downloadStartMonitor.Active = false;
                        }
                        LogString("FastecShim.SetCameraOffline - Active camera disconnected  (_camera_handle -> IntPtr.Zero)");
                        LogFlush();
                        // With the handle zeroed, the allocation methods return early and
                        // ProcessDownloadBuffers idles until a camera is opened again.
                        // CameraDisconnected is raised only after this, so handlers already see
                        // the zeroed handle.
                        _camera_handle = IntPtr.Zero;
                        CameraDisconnected?.Invoke(this);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including those thrown by CameraDatabaseDel, are logged and not
                // passed on, so callers always return normally.
                LogString("FastecShim.SetCameraOffline - Exception " + Environment.NewLine + ex.ToString());
                LogFlush();
            }
            LogString("FastecShim.SetCameraOffline - end");
            LogFlush();
        }
              
        /// <summary>
        /// Total frames user has configured capture settings for.
        /// </summary>
        public uint        RequestedTotalFrames
        {
            get
            {
                // Capture settings are fetched only when they are read after being flagged
                // invalid; the two properties below follow the same pattern.
                if (!_camera_info.CaptureSettingsValid)
                {
                    GetCaptureSettings();
                }
                return _camera_info.UserTotalFrames;
            }
        }

        /// <summary>
        /// Post-trigger frames user has configured capture settings for.
        /// </summary>
        public uint RequestedPostTriggerFrames
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                {
                    GetCaptureSettings();
                }
                return _camera_info.UserRecordingFrames;
            }
        }

        /// <summary>
        /// These are the pre-trigger frames the user configured. UpdateActualValues reads the same
        /// UserPreTriggerFrames field directly, without this refresh.
        /// </summary>
        public uint RequestedPreTriggerFrames
        {
            get
            {
                if (!_camera_info.CaptureSettingsValid)
                {
                    GetCaptureSettings();
                }
                return _camera_info.UserPreTriggerFrames;
            }
        }

        /// <summary>
        /// Indicates if actual values have been successfully calculated since last live / replay start.
        /// </summary>
        public bool ActualValuesValid
        {
            get
            {
                // The flag is read under _actValuesLock, so it is never seen as set while
                // UpdateActualValues is still filling in the values it guards.
                lock (_actValuesLock)
                {
                    return _actValuesValid;
                }
            }
        }

        /// <summary>
        /// Replay of saved video is asynchronous and must be started by separate mechanism.
        /// We need to ignore playback setting trigger, current, and max
        /// </summary>
        public bool ModalTrigger
        {
            // When true, UpdateActualValues ignores the playback current_max and trigger values
            // and counts every post-trigger frame as non-user.
            get
            {
                return _modalTrigger;
            }
            set
            {
                _modalTrigger = value;
            }
        }

        /// <summary>
        /// Updates actual values, depending on modal triggering setting.
        /// </summary>
        public void UpdateActualValues()
        {
            LogString("FastecShim.UpdateActualValues - begin");
            LogFlush();
            // While the values are still valid nothing is done. The playback and download settings
            // are read fresh only when an update is actually needed.
            if (!ActualValuesValid)
            {
                GetPlaybackSettings();
                GetDownloadSettings();
                List<string> logStrings = new List<string>();
                logStrings.Add("FastecShim.UpdateActualValues");
                logStrings.Add(string.Format("     DownloadSettings.stop_max = {0} _modalTrigger = {1}", _camera_info.DownloadSettings.stop_max, _modalTrigger));
                if (!_modalTrigger)
                {
                    logStrings.Add(string.Format("     PlaybackSettings.current_max = {0}", _camera_info.PlaybackSettings.current_max)
                        + string.Format(" PlaybackSettings.trigger = {0}", _camera_info.PlaybackSettings.trigger));
                }
                // A stop_max of zero, or a current_max of zero outside modal mode, leaves
                // _actValuesValid false, so the next call tries again.
                if ((_camera_info.DownloadSettings.stop_max <= 0) || (!_modalTrigger && _camera_info.PlaybackSettings.current_max <= 0))
                {
                    logStrings.Add("  Nonsensical frame range.  Unable to update actual values!");
                }
                else
                {
                    lock (_actValuesLock)
                    {
                        // This is the number of frames from the trigger to the end of the
                        // recording, taken from the playback settings. In modal mode it stays 0,
                        // so every frame before stop_max counts as pre-trigger.
                        uint toEndOfRecording = 0;
                        if (!_modalTrigger)
                        {
                            toEndOfRecording = _camera_info.PlaybackSettings.current_max - _camera_info.PlaybackSettings.trigger;
                        }
                        // Example without modal trigger: stop_max 999, current_max 1000 and
                        // trigger 800 give toEndOfRecording 200, 999 + 1 = 1000 frames available,
                        // and 999 - 200 = 799 pre-trigger frames.
                        _actFramesAvailable = 1 + (long)_camera_info.DownloadSettings.stop_max;
                        _actPreTriggerFrames = _camera_info.DownloadSettings.stop_max - toEndOfRecording;
                        // The user pre-trigger frames are the configured count, capped at what
                        // exists, and the rest are non-user. Continuing the example, 300
                        // configured frames give 300 user and 799 - 300 = 499 non-user frames.
                        _actPreTriggerFramesUser = _camera_info.UserPreTriggerFrames;
                        if (_actPreTriggerFramesUser > _actPreTriggerFrames)
                        {
                            _actPreTriggerFramesUser = _actPreTriggerFrames;
                        }
                        _actPreTriggerFramesNonUser = 0;
                        if (_actPreTriggerFrames > _actPreTriggerFramesUser)
                        {
                            _actPreTriggerFramesNonUser = _actPreTriggerFrames - _actPreTriggerFramesUser;
                        }
                        // The post-trigger frames are whatever remains after the pre-trigger ones:
                        // 1000 - 799 = 201 in the example. In modal mode this works out to
                        // stop_max + 1 - stop_max = 1.
                        _actPostTriggerFrames = _actFramesAvailable - _actPreTriggerFrames;
                        if (_actPostTriggerFrames < 0)
                        {
                            _actPostTriggerFrames = 0;
                        }
                        if (_modalTrigger)
                        {
                            // In modal mode no post-trigger frame is counted as a user frame.
                            _actPostTriggerFramesNonUser = _actPostTriggerFrames;
                            _actPostTriggerFramesUser = 0;
                        }
                        else
                        {
                            // The requested non-user count is taken first and the user share is
                            // what remains, capped at the configured recording frames. With 10
                            // requested non-user and 150 configured, the 201 frames split as 191
                            // user, which is then capped to 150 user and 51 non-user.
                            _actPostTriggerFramesNonUser = _reqPostTriggerFramesNonUser;
                            _actPostTriggerFramesUser = _actPostTriggerFrames - _actPostTriggerFramesNonUser;
                            if (_actPostTriggerFramesUser < 0)
                            {
                                _actPostTriggerFramesUser = 0;
                            }
                            // RequestedPostTriggerFrames may call GetCaptureSettings at this
                            // point, while _actValuesLock is still held.
                            if (_actPostTriggerFramesUser > RequestedPostTriggerFrames)
                            {
                                _actPostTriggerFramesUser = RequestedPostTriggerFrames;
                                _actPostTriggerFramesNonUser = _actPostTriggerFrames - _actPostTriggerFramesUser;
                            }
                        }
                        // The user total is the sum of the user pre- and post-trigger shares: 300
                        // + 150 = 450 in the example.
                        _actFramesAvailableUser = _actPreTriggerFramesUser + _actPostTriggerFramesUser;
                        // These clamps keep every value at zero or above, because the Actual
                        // properties cast them to uint and a negative value would turn into a very
                        // large count.
                        if (_actFramesAvailable < 0)
                        {
                            _actFramesAvailable = 0;
                        }
                        if (_actFramesAvailableUser < 0)
                        {
                            _actFramesAvailableUser = 0;
                        }
                        if (_actPreTriggerFrames < 0)
                        {
                            _actPreTriggerFrames = 0;
                        }
                        if (_actPreTriggerFramesUser < 0)
                        {
                            _actPreTriggerFramesUser = 0;
                        }
                        if (_actPreTriggerFramesNonUser < 0)
                        {
                            _actPreTriggerFramesNonUser = 0;
                        }
                        if (_actPostTriggerFrames < 0)
                        {
                            _actPostTriggerFrames = 0;
                        }
                        if (_actPostTriggerFramesUser < 0)
                        {
                            _actPostTriggerFramesUser = 0;
                        }
                        if (_actPostTriggerFramesNonUser < 0)
                        {
                            _actPostTriggerFramesNonUser = 0;
                        }
                        logStrings.Add(string.Format("     _actPreTriggerFrames {0}  _actPreTriggerFramesUser {1}", _actPreTriggerFrames, _actPreTriggerFramesUser)
                            + string.Format("  _actPreTriggerFramesNonUser {0}", _actPreTriggerFramesNonUser));
                        logStrings.Add(string.Format("     _actPostTriggerFrames {0}  _actPostTriggerFramesUser {1}", _actPostTriggerFrames, _actPostTriggerFramesUser)
                            + string.Format("  _actPostTriggerFramesNonUser {0}", _actPostTriggerFramesNonUser));
                        logStrings.Add(string.Format("     _actFramesAvailable {0}  _actFramesAvailableUser {1}", _actFramesAvailable, _actFramesAvailableUser));
                        // The flag is set inside the lock together with the values, so
                        // ActualValuesValid turns true only once all of them have been written.
                        _actValuesValid = true;
                    }
                }
                // The log lines are collected during the update and written in one call after the
                // lock is released.
                LogStrings(logStrings.ToArray());
                LogFlush();
            }
            LogString("FastecShim.UpdateActualValues - end");
            LogFlush();

        }

        /// <summary>
        /// All frames available.
        /// </summary>
        public uint        ActualTotalFrames
        {
            get
            {
                // This getter and the Actual getters below return the last values computed by
                // UpdateActualValues, without taking _actValuesLock and without checking
                // ActualValuesValid.
                return (uint)_actFramesAvailable;
            }
        }
        /// <summary>
        /// All frames considered user frames.
        /// </summary>
        public uint        ActualTotalFramesUser
        {
            get
            {
                return (uint)_actFramesAvailableUser;
            }
        }
        /// <summary>
        /// Available pre-trigger frames.
        /// </summary>
        public uint     ActualPreTriggerFrames
        {
            get
            {
                return (uint)_actPreTriggerFrames;
            }
        }
               
        /// <summary>
        /// Available post-trigger frames.
        /// </summary>
        public uint    ActualPostTriggerFrames
        {
            get
            {
                return (uint)_actPostTriggerFrames;
            }
        }

        /// <summary>
        /// Available post-trigger frames considered user frames.
        /// </summary>
        public uint    ActualPostTriggerFramesUser
        {
            get
            {
                return (uint)_actPostTriggerFramesUser;
            }
        }

        /// <summary>
        /// Available post-trigger frames not considered user frames.
        /// </summary>
        public uint    ActualPostTriggerFramesNonUser
        {
            get
            {
                return (uint)_actPostTriggerFramesNonUser;
            }
        }

        /// <summary>
        /// Configured user frames.
        /// </summary>
        public uint MaxUserPostTriggerFrames
        {
            get
            {
                // This reads the cached user recording frames directly, without the refresh that
                // RequestedPostTriggerFrames performs, although both return the same field.
                return _camera_info.UserRecordingFrames;
            }
        }

        /// <summary>
        /// Available pre-trigger frames considered user frames.
        /// </summary>
        public uint     ActualPreTriggerFramesUser
        {
            get
            {
                return (uint)_actPreTriggerFramesUser;
            }
        }

        /// <summary>
        /// Available pre-trigger frames not considered user frames.
        /// </summary>
        public uint     ActualPreTriggerFramesNonUser
        {
            get
            {
                return (uint)_actPreTriggerFramesNonUser;
            }
        }

        public uint RequestedPreTriggerFramesNonUser
        {
            get
            {
                return _reqPreTriggerFramesNonUser; 
            }
        }
        public uint RequestedPostTriggerFramesNonUser
        {
            get
            {
                // UpdateActualValues uses this requested post-trigger non-user count as the
                // starting non-user share when it splits the post-trigger frames.
                return _reqPostTriggerFramesNonUser;
            }
        }
        /// <summary>
        /// Worker thread that processes queued operations, or restarts preview when the
        /// _camera_handle becomes available.
        /// </summary>
        private void ProcessQueuedOperations()
        {
            // Active is set on entry and cleared on exit, so the controlling code can tell whether
            // the thread is running; CancelRequested is the normal way out of the loop.
            _processQueuedOperationsThreadCtl.Active = true;
            try
            {
                while (true)
                {
                    if (_processQueuedOperationsThreadCtl.CancelRequested)
                    {
                        break;
                    }
                    //  Check for _armReconfigureFinished
                    if (!CommandBusy && _operationQueue.IsEmpty && _armReconfigureFinished)
                    {
                        // ReconfigureFinished fires once per arming, and only when no command is
                        // busy and the queue is empty. Clearing the flag first stops it from
                        // firing again on the next pass.
                        LogString("FastecShim.ProcessQueuedOperations - _armReconfigureFinished -> false  Invoking ReconfigureFinished");
                        LogFlush();
                        _armReconfigureFinished = false;
                        ReconfigureFinished?.Invoke(this);
                    }
                    if (!CommandBusy)
                    {
                        // Only one queued operation is taken per pass, and only while no command
                        // is busy, so operations run in queue order with a sleep between each.
                        string outDeque = string.Empty;
                        FastecQueuedOperation queued = null;
                        if (_operationQueue.TryDequeue(out queued))
                        {
                            if (queued.Type == FastecQueuedOperationType.StateChange)
                            {
                                FastecQueuedStateChange queuedStateChange = queued as FastecQueuedStateChange;
                                if (queuedStateChange != null)
                                {
                                    outDeque = "StateChange: " + CommandCodeString(queuedStateChange.CommandCode);
                                    // For code 8, which the log text names as the review state,
                                    // the actual frame counts are brought up to date first if
                                    // needed, so they are valid before NotifyStateChanged runs.
                                    if (queuedStateChange.CommandCode == 8)
                                    {
                                        if (!ActualValuesValid)
                                        {
                                            LogString("FastecShim.ProcessQueuedOperations - qsc.CommandCode == Fastec.FI_STATE_REVIEW  Calling UpdateActualValues");
                                            LogFlush();
                                            UpdateActualValues();
                                        }
                                    }
                                    NotifyStateChanged(queuedStateChange.CommandCode, "ProcessQueuedOperations");
                                }
                            }
                            else if (queued.Type == FastecQueuedOperationType.CaptureSetting)
                            {
                                FastecQueuedCaptureSetting queuedCaptureSetting = queued as FastecQueuedCaptureSetting;
                                if (queuedCaptureSetting != null)
                                {
                                    outDeque = string.Format("CaptureSetting: {0}", queuedCaptureSetting.Parameter);
                                    // Each capture parameter maps to one setter that receives the
                                    // queued item. RecordingFrames and RecordingFramesForce both
                                    // go to SetRecordingFrames.
                                    switch (queuedCaptureSetting.Parameter)
                                    {
                                        case FastecQueuedCaptureParameter.AccumulateCaptureSettings:
                                            SetAccumulateCaptureSettingChanges(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.Framerate:
                                            SetFramerate(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.RecordingFrames:
                                        case FastecQueuedCaptureParameter.RecordingFramesForce:
                                            SetRecordingFrames(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.Duration:
                                            SetDuration(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.Shutter:
                                            SetShutter(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.ShutterPercentage:
                                            SetShutterPercentage(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.Binning:
                                            SetBinning(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.ActivateLowLight:
                                            DoActivateLowLight(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.DeactivateLowLight:
                                            DoDeactivateLowLight(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.AdjustLowLight:
                                            DoAdjustLowLight(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.Width:
                                            SetWidth(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.Height:
                                            SetHeight(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.Left:
                                            SetLeft(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.Top:
                                            SetTop(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.BitsPerPixel:
                                            SetBitsPerPixel(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.FPN_Mode:
                                            SetFPN_Mode(queuedCaptureSetting);
                                            break;
                                        case FastecQueuedCaptureParameter.EnablePreserveRecordingLength:
                                            SetEnablePreserveRecordingLength(queuedCaptureSetting);
                                            break;
                                        default:
                                            // An unknown parameter throws, which leaves the loop
                                            // through the catch below, records the error and ends
                                            // this worker thread.
                                            throw new Exception("FastecShim.ProcessQueuedOperations - Unrecognized Parameter");
                                    }
                                }
                            }
                            else if (queued.Type == FastecQueuedOperationType.AnalogGain)
                            {
                                FastecQueuedAnalogGainSetting queuedGainSetting = queued as FastecQueuedAnalogGainSetting;
                                if (queuedGainSetting != null)
                                {
                                    outDeque = string.Format("AnalogGainSetting: {0}", queuedGainSetting.Parameter);
                                }
                                switch (queuedGainSetting.Parameter)
                                {
                                    case FastecQueuedAnalogGainParameter.SetGain:
                                        SetAnalogGain(queuedGainSetting);
                                        break;
                                    default:
                                        throw new Exception("FastecShim.ProcessQueuedOperations - Unrecognized Parameter");
                                }
                            }
                            else if (queued.Type == FastecQueuedOperationType.IO)
                            {
                                FastecQueuedIOSetting queuedIO = queued as FastecQueuedIOSetting;
                                if (queuedIO != null)
                                {
                                    outDeque = string.Format("IOSetting: {0}", queuedIO.Parameter);
                                    switch (queuedIO.Parameter)
                                    {
                                        case FastecQueuedIOParameter.SyncIn:
                                            SetExtSyncIn(queuedIO);
                                            break;
                                        case FastecQueuedIOParameter.FanDisable:
                                            SetFanDisable(queuedIO);
                                            break;
                                        default:
                                            throw new Exception("FastecShim.ProcessQueuedOperations - Unrecognized Parameter");
                                    }
                                }
                            }
                            else
                            {
                                // An unknown operation type is only logged, and the loop carries
                                // on.
                                outDeque = "Unrecognized";
                                LogString("FastecShim.ProcessQueuedOperations - Unrecognized FastecQueuedOperationType");
                                LogFlush();
                            }
                            LogString(string.Format("FastecShim.ProcessQueuedOperations - {0}  (_operationQueue.Count = {1})",
                                outDeque, _operationQueue.Count));
                            LogFlush();
                        }
                    }
                    else
                    {
                        // While a command is busy, each pass adds 100 to _commandMs. Once the
                        // total exceeds 10000, which takes more than 100 busy passes, the busy
                        // flag is forced off as a watchdog.
                        bool setting = false;
                        lock (_commandLock)
                        {
                            _commandMs += 100;
                            if (_commandMs > 10000)
                            {
                                if (_commandBusy)
                                {
                                    _commandBusy = false;
                                    _commandMs = 0;
                                    // The setting flag records that this pass cleared the busy
                                    // flag, so the recovery below runs outside _commandLock and
                                    // only once per timeout.
                                    setting = true;
                                }
                            }
                        }
                        if (setting)
                        {
                            LogString("FastecShim.ProcessQueuedOperations - commandBusy set for more than 10 sec!");
                            LogString("FastecShim.ProcessQueuedOperations - _commandBusy --> false");
                            LogFlush();
                            // To recover from a stuck command, listeners are told the capture
                            // setup changed. Live is restarted if _restartLive is set and
                            // re-enabled if either flag is set, and then both flags are cleared.
                            NotifySetupChanged(FastecSettingType.Capture);
                            LogFlush();
                            if (_restartLive)
                            {
                                LiveStart();
                            }
                            if (_restartLive || _reenableLive)
                            {
                                LiveEnable();
                            }
                            _reenableLive = false;
                            _restartLive = false;
                        }
                    }
                    // Each pass sleeps for TURBO_DELAY_INC. The counters above and below add 100
                    // per pass, so their limits measure passes and match milliseconds only when a
                    // pass lasts about 100 ms.
                    Thread.Sleep(TURBO_DELAY_INC);
                    lock (_downloadStartMonitor)
                    {
                        // The start monitor is shared with ProcessDownloadBuffers and
                        // SetCameraOffline, which all use it under its own lock. When its ticks
                        // pass 5000 the download is paused with QueueTimeout, and the monitor is
                        // switched off so this fires only once.
                        if (_downloadStartMonitor.Active)
                        {
                            _downloadStartMonitor.Ticks += 100;
                            if (_downloadStartMonitor.Ticks > 5000)
                            {
                                LogString("FastecShim.ProcessQueuedOperations - No valid frames received in 5 sec."
                                    + "  (StartMonitor.GotBuffer = " + _downloadStartMonitor.GotBuffer.ToString() + ") PAUSING DOWNLOAD TO TRY TO RECOVER");
                                _downloadStartMonitor.Active = false;
                                _downloadStartMonitor.Pause = true;
                                LogStartMonitor(_downloadStartMonitor);
                                DownloadPause(DownloadPauseType.QueueTimeout);
                            }
                        } 
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the thread. It is kept in Error for the controlling code
                // instead of being rethrown.
                _processQueuedOperationsThreadCtl.Error = ex;
            }
            Debug.Assert(_processQueuedOperationsThreadCtl.Error == null);
            Debug.Assert(!_processQueuedOperationsThreadCtl.CancelRequested);
            // CancelRequested is cleared on the way out, so the thread can be started again with a
            // fresh request state.
            _processQueuedOperationsThreadCtl.Active = false;
            _processQueuedOperationsThreadCtl.CancelRequested = false;
        }

        /// <summary>
        /// Worker thread that processes download buffers callbacks via events.
        /// 
        /// Getting the EndOfStream results in ProcessDownloadBuffers sending IAmDone events.
        ///
        /// </summary>
        private void ProcessDownloadBuffers()
        {
            // _procEOS holds the last end-of-stream state seen, and it starts false every time
            // this thread starts.
            _processDownloadBuffersThreadCtl.Active = true;
            _procEOS = false;
            try
            {
                while (true)
                {
                    if (_processDownloadBuffersThreadCtl.CancelRequested)
                    {
                        break;
                    }
                    lock (_dlResetEOSLock)
                    {
                        // Other code requests an end-of-stream reset through _dlResetEOS. The
                        // request is consumed here under _dlResetEOSLock, so _procEOS itself is
                        // only changed by this thread.
                        if (_dlResetEOS)
                        {
                            _procEOS = false;
                            _dlResetEOS = false;
                        }
                    }
                    if ((_camera_handle == IntPtr.Zero) || (_camera_info == null))
                    {
                        // Ensure we will not allocate buffers until camera is open
                        Thread.Sleep(PAUSE_COUNT);
                        // The loop keeps waiting in PAUSE_COUNT sleeps until both the handle and
                        // its info are set.
                        continue;
                    }
                    _maxRcvdFrame = -1;
                    lock (_downloadBufferBlock)
                    {
                        // The highest received frame and the dropped-frame counters are read under
                        // the _downloadBufferBlock lock, so this pass works from one snapshot.
                        // SyncDroppedFrameInfo may adjust the counters passed by ref, and a
                        // warning is logged when it reports a correction.
                        _maxRcvdFrame = _downloadBufferBlock.MaxRcvdFrame;
                        if (_downloadBufferBlock.SyncDroppedFrameInfo(ref _downloadCurDroppedFrames, ref _downloadMaxDroppedFrames))
                        {
                            LogString("FastecShim.ProcessDownloadBuffers - WARNING: _downloadCurDroppedFrames sync correction");
                        }
                    }
                    FastecDownloadBuffer buffer;
                    if (!_downloadBufferQueue.TryDequeue(out buffer))
                    {
                        // An empty queue costs a 5 ms sleep before the next try.
                        Thread.Sleep(5);
                    }
                    else
                    {
                        // Only changes in the end-of-stream state are acted on. A buffer whose
                        // frame number equals _downloadChunkPauseInitFrame is taken as the end of
                        // the previous chunk and leaves _procEOS unchanged.
                        if (_procEOS != buffer.EndOfStream)
                        {
                            if (buffer.FrameNumber == _downloadChunkPauseInitFrame)
                            {
                                LogString("FastecShim.ProcessDownloadBuffers - Ignoring EndOfStream of previous chunk");
                                LogFlush();
                            }
                            else
                            {
                                LogString(string.Format("FastecShim.ProcessDownloadBuffers - _procEOS -> {0}", buffer.EndOfStream));
                                LogFlush();
                                _procEOS = buffer.EndOfStream;
                            }
                        }
                        // Each dequeued buffer updates the last-dequeue time and resets the
                        // drop-recovery timeout count, recording that buffers are still arriving.
                        _lastDownloadBufferDequeue = DateTime.Now;
                        _downloadDropRecoverTimeouts = 0;
                        // The buffer is processed together with the snapshot of the highest
                        // received frame taken above.
                        ProcessDownloadBuffer(buffer, _maxRcvdFrame);
                        if (DownloadState == ShimDownloadState.Pausing)
                        {
                            // While pausing, the download restarts once this thread has drained
                            // the queue. Until then, the start monitor's ticks are reset whenever
                            // it is waiting on this thread (ProcWait), so ProcessQueuedOperations
                            // does not time it out while buffers are still being worked through.
                            if (_downloadBufferQueue.Count <= 0)
                            {
                                LogString("FastecShim.ProcessDownloadBuffers - _downloadBufferQueue.Count <= 0  Calling DownloadRestart");
                                DownloadRestart();
                            }
                            else
                            {
                                lock (_downloadStartMonitor)
                                {
                                    if (_downloadStartMonitor.Active)
                                    {
                                        if (_downloadStartMonitor.ProcWait)
                                        {
                                            _downloadStartMonitor.Ticks = 0;
                                        }
                                    }
                                }
                            }
                        }
                        // Sleep(0) gives up the rest of the time slice between buffers without
                        // adding a fixed delay.
                        Thread.Sleep(0);
                    }
                }
            }
            catch (Exception ex)
            {
                _processDownloadBuffersThreadCtl.Error = ex;
            }
            Debug.Assert(_processDownloadBuffersThreadCtl.Error == null);
            Debug.Assert(!_processDownloadBuffersThreadCtl.CancelRequested);
            _processDownloadBuffersThreadCtl.Active = false;
            _processDownloadBuffersThreadCtl.CancelRequested = false;
        }
    }
}
