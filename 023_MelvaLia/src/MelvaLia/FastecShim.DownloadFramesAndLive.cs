/*
 * Drives a background worker that takes downloaded frames off a concurrent queue and writes them
 * into a recording file, and manages the camera's live-view buffers. ProcessDownloadFrames detects
 * gaps in frame numbers and records them in _downloadBufferBlock.DroppedFramesList, queuing a
 * request buffer for each missing frame. In recovery mode it writes returning frames back into
 * their slots in the file. End-of-stream frames decide whether to pause for the next chunk or to
 * finalize the file and raise DownloadComplete with a CSV summary from LogAndCsvDownloadStats.
 * Live view follows a fixed order: LiveStart posts buffers, LiveEnable and LiveDisable turn
 * streaming on and off, and LiveStop releases the buffers. _downloadBufferBlock is used as the
 * lock for all dropped-frame and posted-buffer state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using FastecImaging;
using ImageAccess;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using static FastecImaging.Fastec;

namespace MelvaLia
{
    public sealed partial class FastecShim : ICameraProperties
    {
        /// <summary>
        /// Write-only property: it stores the discovery callback in
        /// _discoveredFastecCameraCallBack, and callers cannot read it back.
        /// </summary>
        public DiscoveredFastecCamera DiscoveredFastecCameraHandler { set => _discoveredFastecCameraCallBack = value; }

		/// <summary>
		/// Polled by callers; returns false while _operationQueue still holds work. Once the queue
		/// is empty it replays any deferred live action, clears both flags so the action happens
		/// once, and returns true.
		/// </summary>
		public bool IsUpdateComplete()
		{
			if (_operationQueue.IsEmpty)
            {
                if (_restartLive)
				{
					// LiveStart must run before LiveEnable, because LiveEnable returns early
					// unless LiveReady is set and at least one buffer is posted. _reenableLive
					// alone skips the buffer posting and only re-enables streaming.
					LiveStart();
				}
                if (_restartLive || _reenableLive)
				{
					LiveEnable();
				}
				_reenableLive = false;
                _restartLive = false;
                return true;
			}
            return false;
		}

		/// <summary>
		/// Builds a multi-line snapshot of the download buffer pool and the buffer block,
		/// optionally listing every dropped frame, and writes it to the log in one LogStrings call.
		/// </summary>
		private void LogDownloadBuffers(string hdr, bool listDrops = false)
		{
			List<string> strings = new List<string>();
            if (hdr != null && hdr.Length > 0)
            {
                strings.Add(hdr);
            }
			strings.Add($"    _download_buffers.Count = {_download_buffers.Count}  _download_buffers_free.Count = {_download_buffers_free.Count}");
			lock (_downloadBufferBlock)
			{
				// Resynchronizes the current and max dropped-frame counters by ref before they are
				// reported. A true result is logged as a correction.
				if (_downloadBufferBlock.SyncDroppedFrameInfo(ref _downloadCurDroppedFrames, ref _downloadMaxDroppedFrames))
				{
					LogString("FastecShim.LogDownloadBuffers - WARNING: _downloadCurDroppedFrames sync correction");
				}
				strings.Add($"    _downloadBufferBlock : MaxRcvdFrame = {_downloadBufferBlock.MaxRcvdFrame}" +
                    $"  ChunkStopFrame = {_downloadBufferBlock.ChunkStopFrame} DownloadStopFrame = {_downloadBufferBlock.DownloadStopFrame}" +
                    $" BuffersPosted = {_downloadBufferBlock.BuffersPosted}");
				strings.Add($"    _downloadBufferBlock.DroppedFrames ({_downloadBufferBlock.DroppedFramesList.Count})");
                if (listDrops)
                { 
                    string str = "          ";
					int i = 0;
					foreach (int droppedFrame in _downloadBufferBlock.DroppedFramesList)
					{
						str += $"{droppedFrame}  ";
                        // i counts the numbers on the current line and the line is emitted once i
                        // passes 12, so each full line holds 13 frame numbers; 30 drops print as
                        // lines of 13, 13 and 4.
                        if ((i += 1) > 12)
                        {
							strings.Add(str);
							str = "          ";
							i = 0;
						}
					}
					// Emits the final partial line; when the count is an exact multiple of 13, i
					// is already 0 and nothing extra is added.
					if (i > 0)
					{
						strings.Add(str);
					}
				}
			}
			strings.Add($"    _downloadBufferQueue.Count = {_downloadBufferQueue.Count}");
			LogStrings(strings.ToArray());
			LogFlush();
		}
		/// <summary>
		/// One-line variant of LogDownloadBuffers. Only BuffersPosted is read under the block lock;
		/// the queue and pool counts are read without it.
		/// </summary>
		private void LogDownloadBuffersBrief(string hdr)
		{
			int posted = -1;
			lock (_downloadBufferBlock)
			{
				posted = _downloadBufferBlock.BuffersPosted;
			}
			string message = (hdr != null) ? hdr : string.Empty;
			message += $"   downloadBuffers: posted = {posted}  queue {_downloadBufferQueue.Count}  free = {_download_buffers_free.Count}  total = {_download_buffers.Count}";
			LogString(message);
			LogFlush();
		}
		/// <summary>
		/// Worker thread body. Each pass honours a thread cancel, handles pending cancel or abort
		/// requests, finishes a cancellation after a quiet period, then dequeues and processes at
		/// most one frame. Any exception ends the loop and is stored in the thread control's Error.
		/// Active and CancelRequested are reset on exit either way.
		/// </summary>
		private void ProcessDownloadFrames()
		{
			_processDownloadFramesThreadCtl.Active = true;
			try
			{
				while (true)
				{
                    // Worker thread Cancel request
                    if (_processDownloadFramesThreadCtl.CancelRequested)
                    {
                        break;
                    }

					// check for download cancel or abort
					if ((_downloadCancelRequest) || (_downloadAbortRequest))
					{
						LogString($"FastecShim.ProcessDownloadFrames - DownloadState = {DownloadState}");
                        LogFlush();
						if (_downloadCancelRequest)
						{
							_downloadCancelled = true;
							LogString("FastecShim.ProcessDownLoadFrames - Processing _downloadCancelRequest");
                            LogFlush();
                        }
						if (_downloadAbortRequest)
						{
							_downloadAborted = true;
							LogString("FastecShim.ProcessDownLoadFrames - Processing _downloadAbortRequest");
                            LogFlush();
                        }
						if (_downloadInProgress)
						{
							_imageFileAccess.CloseImageFile();
							int waitedMs = 0;
							bool deleted;
							// Retries deleting the partial recording every 500 ms. Attempts happen
							// at 0, 500, 1000, 1500 and 2000 ms waited, so there are five tries at
							// most before giving up with a log line.
							while (true)
							{
								deleted = true;
								try
								{
									_imageFileAccess.DeleteCurrentRecording(true);
								}
								catch (Exception ex)
								{
									LogString("FastecShim.ProcessDownloadFrames - Exception deleting recording" + Environment.NewLine + ex.Message);
                                    LogFlush();
                                    deleted = false;
								}
								if (deleted || (waitedMs >= 2000))
								{
									break;
								}
								Thread.Sleep(500);
								waitedMs += 500;
							}
							if (!deleted)
							{
								LogString("FastecShim.ProcessDownloadFrames - Unable to delete recording!");
								LogFlush();
							}
							_downloadInProgress = false;
							// A cancel or abort that arrives while a download is in progress must
							// already have put DownloadState into Cancelling. Otherwise this throw
							// ends the worker loop through the outer catch.
							if (DownloadState != ShimDownloadState.Cancelling)
							{
								throw new Exception("FastecShim.ProcessDownloadFrames - abort/cancel with DownloadState != Cancelling");
							}
							// When both flags are set, Cancelled takes precedence over Aborted.
							DownloadCompleteState downloadCompleteState = (!_downloadCancelled) ? DownloadCompleteState.Aborted : DownloadCompleteState.Cancelled;
							LogString($"FastecShim.ProcessDownloadFrames - Invoking DownloadCancelled event  state = {downloadCompleteState}");
							DownloadCancelled?.Invoke(this, downloadCompleteState);
						}
						_downloadCancelRequest = false;
						_downloadAbortRequest = false;
					}				
					
					// if cancelling... wait 1/2 second after q dequeue... or 1.5 secs regardless
					if (DownloadState == ShimDownloadState.Cancelling)
					{
						bool cancelComplete = false;
						TimeSpan span = DateTime.Now - _lastDownloadFrameDequeue;
						if (span.TotalSeconds > 0.5)
						{
							LogString("FastecShim.ProcessDownloadFrames - Cancelling + queue empty for 0.5 sec");
                            LogFlush();
                            cancelComplete = true;
						}
						else
						{
							span = DateTime.Now - _downloadCancelledTime;
							if (span.TotalSeconds > 1.5)
							{
								LogString("FastecShim.ProcessDownloadFrames - Cancelling + waiting for 1.5 sec");
                                LogFlush();
                                cancelComplete = true;
							}
						}
						if (cancelComplete)
						{
							LogDownloadBuffers("FastecShim.ProcessDownloadFrames - _cancelComplete = true");
							lock (_downloadBufferBlock)
							{ 
								if (_downloadBufferBlock.BuffersPosted > 0)
								{
									LogString("FastecShim.ProcessDownloadFrames - BUFFERS STILL POSTED at end of cancellation!");
								}
							}
                            LogFlush();
                            // Setting Idle before raising DownloadComplete keeps this block from
                            // running again on the next pass.
                            DownloadState = ShimDownloadState.Idle;
							DownloadCompleteState cancelState = (!_downloadCancelled) ? DownloadCompleteState.Aborted : DownloadCompleteState.Cancelled;
							LogAndCsvDownloadStats(cancelState, out string downloadInfo, out string downloadHeader);
							try
							{
								_downloadAmpl?.Cleanup();
								LogString("FastecShim.ProcessDownloadFrames - Invoking DownloadComplete event (c+qe)");
								LogFlush();
								DownloadComplete?.Invoke(this, cancelState, downloadInfo, downloadHeader);
								_downloadInProgress = false;
							}
							catch (Exception ex)
							{
								LogString("FastecShim.ProcessDownloadFrames - Exception" + Environment.NewLine + ex.ToString());
								LogFlush();
                            }
                            finally
                            {
                                // Runs in finally, so memory recovery happens even when a
                                // DownloadComplete handler throws; that exception is only logged.
                                RecoverMemory("FastecShim.ProcessDownloadFrames (cancel)", true);
                            }
                        }
					}

					// With no camera handle or info, the worker only sleeps; frames stay queued
					// until a camera is present.
					if (_camera_handle == IntPtr.Zero || _camera_info == null)
					{
						Thread.Sleep(PAUSE_COUNT);                        
						continue;
					}
					FastecDownloadFrame frame = null;
					// On an empty queue it polls every 5 ms. _lastDownloadFrameDequeue moves only
					// on a successful dequeue, and that timestamp drives the 0.5 s quiet test
					// above.
					if (!_downloadFrameQueue.TryDequeue(out frame))
					{
						Thread.Sleep(5);
						continue;
					}
					_lastDownloadFrameDequeue = DateTime.Now;
					if (_downloadInProgress)
					{
						bool repeatedFrame = false;
						// Sequence checks run only in normal mode; recovered frames arrive out of
						// order by design. A previous value of uint.MaxValue means no frame has
						// been seen yet. A number at or below the previous one is treated as a
						// repeat and is skipped.
						if (!_downloadDropRecover)
						{
							if ((_prevPFrmFrameNo != uint.MaxValue) && (frame.FrameNumber < (_prevPFrmFrameNo + 1)))
							{
								LogString($"FastecShim.ProcessDownloadFrames - Repeated frame(s)! ({_prevPFrmFrameNo} --> {frame.FrameNumber}) - Ignored");
								repeatedFrame = true;
							}
							else if ((_prevPFrmFrameNo != uint.MaxValue) && (frame.FrameNumber != (_prevPFrmFrameNo + 1)))
							{
								// Example: previous 100 and current 104 gives missingCount 3.
								// Frames 101 to 103 are marked dropped, each gets a request
								// buffer, and the previous number becomes 104.
								int missingCount = (int)((frame.FrameNumber - _prevPFrmFrameNo) - 1);
								LogString($"FastecShim.ProcessDownloadFrames - {missingCount} Missing frames ({_prevPFrmFrameNo} --> {frame.FrameNumber})");
								if (missingCount > 0)
								{
									for (uint missingFrame = _prevPFrmFrameNo + 1; missingFrame < frame.FrameNumber; missingFrame = (uint)(missingFrame + 1))
									{
										lock (_downloadBufferBlock)
										{ 
											// Removing before adding keeps each frame in the list
											// once and moves it to the end.
											_downloadBufferBlock.DroppedFramesList.Remove((int)missingFrame);
											LogString($"FastecShim.ProcessDownloadFrames ({missingFrame}) - Added to dropped frames list");
											_downloadBufferBlock.DroppedFramesList.Add((int)missingFrame);
											_downloadBufferBlock.SyncDroppedFrameInfo(ref _downloadCurDroppedFrames, ref _downloadMaxDroppedFrames);
										}
										_downloadBufferQueue.Enqueue(new FastecDownloadBuffer(missingFrame));
									}
									_prevPFrmFrameNo = frame.FrameNumber;
								}
								LogFlush();
                            }
							else
							{
								// Consecutive frame: just advance the last-seen number.
								_prevPFrmFrameNo = frame.FrameNumber;
							}
						}
						if (!repeatedFrame)
						{
							ImageAccess.QUAVIREX_Image image = null;
							// Wraps the 8-bit frame bytes, number and time in an image. It is
							// rotated per frame only when the requested orientation differs from
							// the applied one.
							_downloadBytes = frame.FrameData_8;
							image = new ImageAccess.QUAVIREX_Image(_downloadBytes, frame.FrameNumber, frame.FrameTime);
							if (_downloadRecProps.FrameOrientationRequested != _downloadRecProps.FrameOrientationApplied)
							{
								_imageFileAccess.RotateQuavirexImageOcv(image, _downloadRecProps);
							}
							// Only frames saved in normal order feed the amplifier; recovered
							// frames are not added to it.
							if (!_downloadDropRecover && _amplifyOnDownload)
							{
								_downloadAmpl?.AddFrame(image, _downloadRecProps.ImageFormat);
							}
							if (!_downloadDropRecover)
							{
								// Appended in order; _downloadLastSavedFrame later serves as the
								// saved-frame count for a download that did not succeed.
								_imageFileAccess.AddImage(image, true);
								_downloadLastSavedFrame = (int)frame.FrameNumber;
							}
							else
							{
								// In recovery mode only frames still listed as dropped are
								// written; any other frame is ignored.
								bool isDropped = false;
								lock (_downloadBufferBlock)
								{  				
									isDropped = _downloadBufferBlock.DroppedFramesList.Contains((int)image.ImageIndex);
								}
								if (isDropped)
								{
									// Converts the camera frame number into its slot in the file.
									// Example: with modal trigger and _downloadStartFrame 500,
									// frame 503 goes to slot 3; at a Framerate of 1000 that is
									// 0.003 s.
									uint recordingIndex = _modalTrigger ? (image.ImageIndex - (uint)_downloadStartFrame) : (image.ImageIndex - ActualPreTriggerFramesNonUser);
									float recordingTime = (float)recordingIndex / Framerate;
									_imageFileAccess.UpdateImage(image, recordingIndex);
									LogString($"FastecShim.ProcessDownloadFrames - frame {frame.FrameNumber} (recovered) - inserted in recording ({recordingIndex} / {recordingTime} sec)");
									LogFlush();
									lock (_downloadBufferBlock)
									{ 
										_downloadBufferBlock.DroppedFramesList.Remove((int)image.ImageIndex);
										// A frame that arrived with an error goes back to the end
										// of the dropped list, so it is requested again after the
										// other drops.
										if (frame.Error)
										{
											LogString($"FastecShim.ProcessDownloadFrames ({frame.FrameNumber}) - Moved to end of dropped frames list to try again");
											LogFlush();
	                                        _downloadBufferBlock.DroppedFramesList.Add((int)image.ImageIndex);
										}
										_downloadBufferBlock.SyncDroppedFrameInfo(ref _downloadCurDroppedFrames, ref _downloadMaxDroppedFrames);
									}
								}
							}
						}
					}
					// Classified under the lock. The download is finished when MaxRcvdFrame has
					// reached DownloadStopFrame with no drops left; a chunk is finished the same
					// way against ChunkStopFrame.
					if (frame.EndOfStream)
					{
						bool downloadFinished = false;
						bool chunkFinished = false;
						lock (_downloadBufferBlock)
						{ 
							if (_downloadBufferBlock.MaxRcvdFrame >= _downloadBufferBlock.DownloadStopFrame && _downloadBufferBlock.DroppedFramesList.Count <= 0)
							{
								downloadFinished = true;
							}
							if (_downloadBufferBlock.MaxRcvdFrame >= _downloadBufferBlock.ChunkStopFrame && _downloadBufferBlock.DroppedFramesList.Count <= 0)
							{
								chunkFinished = true;
							}
						}
						// A chunk boundary pauses the download to move on. The exception is a
						// frame equal to _downloadChunkPauseInitFrame, which is the tail of the
						// chunk already paused for and must not trigger a second pause.
						if (chunkFinished && !downloadFinished)
						{
							if (frame.FrameNumber == _downloadChunkPauseInitFrame)
							{
								LogString($"FastecShim.ProcessDownloadFrames - eos / last frame ({frame.FrameNumber})  Tail of previous chunk");
								LogFlush();
							}
							else
							{
								LogString($"FastecShim.ProcessDownloadFrames - eos / last frame ({frame.FrameNumber})  chFinished = true.  Pausing to move to next chunk");
								LogFlush();
								DownloadPause(DownloadPauseType.Chunk);
							}
						}
						else if (downloadFinished)
						{
							LogString($"FastecShim.ProcessDownloadFrames - eos / last frame ({frame.FrameNumber})  Download Finished");
							LogFlush();
							if (!_downloadCancelled && !_downloadAborted)
							{
								// Inclusive range: start 0 and stop 999 give 1000 frames.
								uint framesWritten = (uint)(1 + _downloadStopFrame - _downloadStartFrame);
								if (_amplifyOnDownload)
								{
									ushort[] referenceFrame = _downloadAmpl.GetReferenceFrame();
									_imageFileAccess.WriteReferenceFrame(referenceFrame, (uint)referenceFrame.Length, 0, framesWritten, true);
								}
								// Width and height are swapped only for 90 and 270 degree
								// rotations. The header is rewritten once so that it records the
								// orientation actually applied to every saved frame.
								if (_downloadRecProps.FrameOrientationRequested != _downloadRecProps.FrameOrientationApplied)
								{
									if ((_downloadRecProps.FrameOrientationRequested == enFrameOrientation.RotCW90) || (_downloadRecProps.FrameOrientationRequested == enFrameOrientation.RotCW270))
									{
										ushort height = _downloadRecProps.Height;
										ushort width = _downloadRecProps.Width;
										_downloadRecProps.Width = height;
										_downloadRecProps.Height = width;
									}
									_downloadRecProps.FrameOrientationApplied = _downloadRecProps.FrameOrientationRequested;
									_imageFileAccess.UpdateHeaderProperties(_downloadRecProps, false);
								}
								_imageFileAccess.UpdateAndCloseImageFile(framesWritten);
							}
							lock (_downloadBufferBlock)
							{
								if (_downloadBufferBlock.BuffersPosted > 0)
								{
									LogString("FastecShim.ProcessDownloadFrames - BUFFERS STILL POSTED at end of download!");
									LogFlush();
								}
							}
							DownloadCompleteState completeState = DownloadCompleteState.Success;
							// A cancel or abort flagged before the last frame still discards the
							// finished file and reports that state instead of Success.
							if (_downloadCancelled || _downloadAborted)
							{
								_imageFileAccess.DeleteCurrentRecording(true);
								completeState = (_downloadCancelled ? DownloadCompleteState.Cancelled : DownloadCompleteState.Aborted);
							}
							LogAndCsvDownloadStats(completeState, out string downloadInfo2, out string downloadHeader2);
							// Polls every TURBO_DELAY_INC ms until DownloadState becomes Completed
							// or 5000 ms pass, logging each change. It then continues to Idle
							// either way.
							if (DownloadState != ShimDownloadState.Completed)
							{
								int lastState = -1;
								LogString("FastecShim.ProcessDownloadFrames - waiting for DownloadState == Completed");
								LogFlush();
								int waitMs = 0;
								while ((DownloadState != ShimDownloadState.Completed) && (waitMs < 5000))
								{
									waitMs += TURBO_DELAY_INC;
									Thread.Sleep(TURBO_DELAY_INC);
									if (lastState != (int)DownloadState)
									{
										LogString($"FastecShim.ProcessDownloadFrames - DownloadState = {DownloadState}");
										LogFlush();
										lastState = (int)DownloadState;
									}
								}
								LogString($"FastecShim.ProcessDownloadFrames - DownloadState  = {DownloadState} ({waitMs} ms)");
								LogFlush();
							}

							DownloadState = ShimDownloadState.Idle;
							try
							{
								_downloadAmpl?.Cleanup();
								LogString("FastecShim.ProcessDownloadFrames - Invoking DownloadComplete event (e)");
								DownloadComplete?.Invoke(this, completeState, downloadInfo2, downloadHeader2);
								_downloadInProgress = false;
							}
							finally
							{
								RecoverMemory("FastecShim.ProcessDownloadFrames (success)", true);
							}
						}
						else if (frame.FrameNumber != _currentStopFrame)
						{
							LogString($"FastecShim.ProcessDownloadFrames - WARNING: unexpected  eos / last frame ({frame.FrameNumber})");
							LogFlush();
						}
					}
					// Yields the rest of the time slice between frames without adding a fixed
					// delay.
					Thread.Sleep(0);
				}
			}
			catch (Exception error)
			{
				_processDownloadFramesThreadCtl.Error = error;
			}

            _processDownloadFramesThreadCtl.Active = false;
            _processDownloadFramesThreadCtl.CancelRequested = false;
        }
		/// <summary>
		/// Writes a readable summary to the log and builds a CSV header and data row in the out
		/// parameters. Each header fragment is appended together with its matching data fragment,
		/// so the columns stay aligned; both strings start empty.
		/// </summary>
		private void LogAndCsvDownloadStats(DownloadCompleteState state, out string downloadInfo, out string downloadHeader)
		{
			downloadInfo = string.Empty;
			downloadHeader = string.Empty;
			DateTime now = DateTime.Now;
			lock (_downloadStartMonitor)
			{
				int totErrorRetries = _downloadStartMonitor.TotErrorRetries;
				int totNoFrmRetries = _downloadStartMonitor.TotNoFrmRetries;
			}
			if (state == DownloadCompleteState.Success)
			{
				LogString("*** Download Completed ***");
			}
			else if (state == DownloadCompleteState.Cancelled)
			{
				LogString("*** Download Cancelled ***");
			}
			else
			{
				LogString("*** Download Aborted ***");
			}
			string fileName = Path.GetFileName(_downloadFile);
			LogString("    file = " + fileName);
			LogString($"    {_downloadFramesExpected}  {_downloadFrameWidth} x {_downloadFrameHeight}  {_downloadBitsPerPixel}-bit Frames  binning = {_downloadBinning}");
			LogString($"    buffers = {_downloadBuffersInit} --> {_downloadBuffersMax}");
			LogString($"    turbo delay = {_downloadTurboDelayInit} --> {_downloadTurboDelayMax}");
			// These snapshots are the values written to the CSV row below.
			uint downloadRestarts = _downloadRestarts;
			uint downloadTimeouts = _downloadTimeouts;
			uint downloadMaxDroppedFrames = _downloadMaxDroppedFrames;
			LogString($"    restarts = {_downloadRestarts}  timeouts = {_downloadTimeouts}  " + $"frmdrops = {_downloadMaxDroppedFrames}  frmRpts = {_downloadMaxRepeatedFrames}");
			// The pause counters are indexed 0 to 6 in the order of these labels, and the CSV
			// pause columns use the same order.
			LogString($"    pauses: unspec = {_downloadPauseTypes[0]}  noBuf = {_downloadPauseTypes[1]}  drop = {_downloadPauseTypes[2]}" +
                $"  rclBuf = {_downloadPauseTypes[3]}  queTO = {_downloadPauseTypes[4]}  TO {_downloadPauseTypes[5]}  chunk {_downloadPauseTypes[6]}");
			LogString($"    stream error % = {DownloadStreamErrorPercent:f2}");
			TimeSpan timeSpan = now - _downloadStartTime;
			// Example: 1280 x 1024 at 2 bytes per pixel is 2.5 MB per frame, and 1000 frames make
			// 2500 MB. Over 10 s that gives 250 MB/s and 100 frames/s.
			double mbPerFrame = (double)_downloadFrameWidth * (double)_downloadFrameHeight * BytesPerPixel / 1048576.0;
			double totalMb = mbPerFrame * (double)_downloadFramesExpected;
			double mbPerSec = totalMb / timeSpan.TotalSeconds;
			double framesPerSec = (double)_downloadFramesExpected / timeSpan.TotalSeconds;
			LogString($"    total Mb = {totalMb:f2}");
			// Built from the Hours component, so elapsed whole days do not appear in this string.
			string timeStr = timeSpan.Hours.ToString("d2") + ":" + timeSpan.Minutes.ToString("d2") + ":" + timeSpan.Seconds.ToString("d2") + "." + timeSpan.Milliseconds.ToString("d3");
			LogString("    time = " + timeStr);
			LogString($"    Mb/sec = {mbPerSec:f2}");
			LogString($"    frame/sec = {framesPerSec:f2}");
			LogFlush();
			downloadHeader += "file,status,";
			downloadInfo += fileName + ",";
			// On a non-success result the last saved frame number stands in for the count. The
			// frames column then reads "saved / expected", for example "412 / 1000".
			int framesSaved = _downloadFramesExpected;
			if (state == DownloadCompleteState.Success)
			{
				downloadInfo += "SUCCESS,";
			}
			else
			{
				framesSaved = _downloadLastSavedFrame;
				if (state == DownloadCompleteState.Cancelled)
				{
					downloadInfo += "CANCELLED,";
				}
				else
				{
					downloadInfo += "FAILURE,";
				}
			}
			downloadHeader += "camera,";
			downloadInfo += CharsToString(_camera_info.CameraInformation.model_name) + ",";			
			string framesStr = string.Empty;
			if (framesSaved != _downloadFramesExpected)
			{
				framesStr = framesSaved + " / ";
			}
			framesStr += _downloadFramesExpected;
            downloadHeader += "frames,width,height,bpp,binning,Mb/Frame,";
			downloadInfo += string.Format("{0},{1},{2},{3},{4},{5:f2},", framesStr, _downloadFrameWidth, _downloadFrameHeight, _downloadBitsPerPixel, _downloadBinning, mbPerFrame);
			downloadHeader += "initBuffers,maxBuffers,initTurboDelay,maxTurboDelay,restarts,timeouts,frmdrops,maxDrop,";
			downloadInfo += string.Format("{0},{1},{2},{3},", _downloadBuffersInit, _downloadBuffersMax, _downloadTurboDelayInit, _downloadTurboDelayMax) +
                string.Format("{0},{1},{2},{3},", downloadRestarts, downloadTimeouts, downloadMaxDroppedFrames, _downloadMaxDropBlock);
            downloadHeader += "psUnsp,psNoBuf,psDrop,psRclBuf,psQueTO,psTO,psChunk,";
			downloadInfo += string.Format("{0},{1},{2},", _downloadPauseTypes[0], _downloadPauseTypes[1], _downloadPauseTypes[2]) +
                string.Format("{0},{1},{2},{3},", _downloadPauseTypes[3], _downloadPauseTypes[4], _downloadPauseTypes[5], _downloadPauseTypes[6]);
            downloadHeader += "totalMb,sec,Mb/sec,frm/sec,strmErrPct,";
			downloadInfo += $"{totalMb:f2},{timeSpan.TotalSeconds:f3},{mbPerSec:f2},{framesPerSec:f2},{DownloadStreamErrorPercent:f2},";
            downloadHeader += "acqTime";
			// The start time is wrapped in single quotes and, as the last column, has no trailing
			// comma.
			downloadInfo += string.Format("'{0:yyyy/MM/dd HH:mm:ss.fff}'", _downloadStartTime);
		}

		/// <summary>
		/// Maps a native buffer address back to its download buffer object. A zero address, or any
		/// exception thrown by the lookup, is logged and returns null.
		/// </summary>
		private FastecRxBuffer get_download_buffer(IntPtr buf_addr)
		{
			try
			{
				if (buf_addr != IntPtr.Zero)
				{
					return _download_buffers[buf_addr];
				}
				LogString("FastecShim.get_download_buffer - unable to locate download buffer");
				LogFlush();
				return null;
			}
			catch (Exception ex)
			{
				LogString("FastecShim.get_download_buffer - Exception locating download buffer: " + ex.Message);
				LogFlush();
				return null;
			}
		}

		/// <summary>
		/// Checks ContainsKey first, so an unknown address is logged and returns null.
		/// </summary>
		private FastecRxBuffer get_liveview_buffer(IntPtr buf_addr)
		{
			FastecRxBuffer result = null;
			if (buf_addr != IntPtr.Zero && rx_live_buffers.ContainsKey(buf_addr))
			{
                result = rx_live_buffers[buf_addr];
			}
			else
			{
				LogString("FastecShim.get_liveview_buffer - unable to locate live buffer");
				LogFlush();
			}
			return result;
		}

		/// <summary>
		/// Only a zero address is screened here; any error from the lookup itself reaches the
		/// caller.
		/// </summary>
		private FastecRxBuffer get_playback_buffer(IntPtr buf_addr)
		{
			FastecRxBuffer result = null;
			if (buf_addr != IntPtr.Zero)
			{
                result = rx_playback_buffers[buf_addr];
			}
			else
			{
				LogString("FastecShim.get_playback_buffer - unable to locate playback buffer");
				LogFlush();
			}
			return result;
		}

        /// <summary>
        /// Reports false until camera info exists.
        /// </summary>
        public bool LiveReady
        { get 
            {
                if (_camera_info == null)
                {
                    return false;
                }
                return _camera_info.LiveReady; 
            }
        }

		public bool LiveStreaming
		{
			get 
            {
				if (_camera_info == null)
				{
					return false;
				}
                return _camera_info.LiveStreaming;
			}
		}

		/// <summary>
		/// Posts free live buffers to the camera through FI_live until the free queue is empty or 8
		/// are posted. For example, with 3 posted and 10 free it posts 5 and leaves 5 free. Each
		/// buffer's header is pinned while posted. On failure it is unpinned and requeued before
		/// LogAndThrow is called.
		/// </summary>
		private void LiveStart()
		{
			LogString("FastecShim.LiveStart");
			LogFlush();
			_releasingLiveBuffers = false;			
			while (rx_live_free.Count > 0 && _camera_info.LiveBuffersPosted < 8u)
			{
				FastecRxBuffer fastecRxBuffer = rx_live_free.Dequeue();
				if (FI_live(_client_handle, _camera_handle, fastecRxBuffer.PinHeader()) != 0)
				{
					fastecRxBuffer.UnpinHeader();
					rx_live_free.Enqueue(fastecRxBuffer);
					LogAndThrow(new Exception("FastecShim.LiveStream.start FI_live failure (!= FI_OK)"));
				}
				else
				{
					_camera_info.LiveBuffersPosted++;
				}
			}
			if (_camera_info.LiveBuffersPosted > 0u)
			{
				LogString($"FastecShim.LiveStart {_camera_info.LiveBuffersPosted} live buffers posted to camera");
				_camera_info.LiveReady = true;
			}
			else
			{
				LogString("FastecShim.LiveStart no live buffers available - Aborting");
			}
            _camera_info.LiveReady = true;
			LogString($"FastecShim.LiveStart - _camera_info.LiveBuffersPosted = {_camera_info.LiveBuffersPosted}");
			LogFlush();
			// Reports the current streaming flag, which LiveStart itself does not change.
			LiveStreamingStateChanged?.Invoke(this, _camera_info.LiveStreaming);
		}

		/// <summary>
		/// Does nothing without both handles. Otherwise it disables streaming first and then asks
		/// the camera to give the posted buffers back. LiveReady is then false, so LiveEnable
		/// refuses until LiveStart runs again.
		/// </summary>
		private void LiveStop()
		{
			LogString("FastecShim.LiveStop");
			LogFlush();
			if (_client_handle == IntPtr.Zero || _camera_handle == IntPtr.Zero)
			{
				return;
			}			
			_camera_info.LiveStreaming = false;
			if (FI_live_enable(_client_handle, _camera_handle, 0) != 0)
			{					
				LogAndThrow(new Exception("FastecShim.LiveStop- FI_live_enable failure (!= FI_OK)"));
			}
			LogString($"FastecShim.LiveStop - LiveBuffers: posted = {_camera_info.LiveBuffersPosted}  free = {rx_live_free.Count}  total = {rx_live_buffers.Count}");
			// call FI_live with a null buffer to pause live stream & release buffers
			LogString("FastecShim.LiveStop - requesting buffer release");
			LogFlush();
			// The release flag is raised before the release request is made; LiveStart clears it.
			_releasingLiveBuffers = true;
			if (FI_live(_client_handle, _camera_handle, IntPtr.Zero) != 0)
			{
				LogAndThrow(new Exception("FastecShim.LiveStop FI_live failure (!= FI_OK)"));
			}
			_camera_info.LiveReady = false;
			LiveStreamingStateChanged?.Invoke(this, _camera_info.LiveStreaming);
		}

		/// <summary>
		/// Refuses with a log line rather than an exception when LiveStart has not run or no buffer
		/// is posted. Before enabling, it resets the read-error and total counters, records the
		/// enable time and clears _gotLiveFrame.
		/// </summary>
		public void LiveEnable()
		{
			LogString($"FastecShim.LiveEnable - LiveBuffers: posted = {_camera_info.LiveBuffersPosted}  free = {rx_live_free.Count}  total = {rx_live_buffers.Count}");
			LogFlush();
			if (!_camera_info.LiveReady)
			{
				LogString("FastecShim.LiveEnable called without established live stream.");
				return;
			}
			if (_camera_info.LiveBuffersPosted < 1u)
			{
				LogString("FastecShim.LiveEnable called with no live buffers available");
				return;
			}

			_liveStreamRdErr = 0;
			_liveStreamTotal = 0;
            _latestLiveEnable = DateTime.Now;

            _gotLiveFrame = false;

			if (FI_live_enable(_client_handle, _camera_handle, 1) != 0)
			{
				LogAndThrow(new Exception("FastecShim.LiveEnable - FI_live_enable failure (!= FI_OK)"));
			}
			_camera_info.LiveStreaming = true;
			LiveStreamingStateChanged?.Invoke(this, _camera_info.LiveStreaming);
		}

		/// <summary>
		/// Does nothing when there is no camera info or streaming is already off. Unlike LiveStop,
		/// it leaves the posted buffers with the camera.
		/// </summary>
		public void LiveDisable()
		{
			LogString("FastecShim.LiveDisable");
			LogFlush();
			if (_camera_info == null || !_camera_info.LiveStreaming)
			{
				LogString("FastecShim.LiveDisable called without enabled live stream.");
				return;
			}
			if (FI_live_enable(_client_handle, _camera_handle, 0) != 0)
			{
				LogAndThrow(new Exception("FastecShim.LiveDisable - FI_live_enable failure (!= FI_OK)"));
			}
			_camera_info.LiveStreaming = false;
			LogString($"FastecShim.LiveDisable - LiveBuffers: posted = {_camera_info.LiveBuffersPosted}  free = {rx_live_free.Count}  total = {rx_live_buffers.Count}");
			LogFlush();
			LiveStreamingStateChanged?.Invoke(this, _camera_info.LiveStreaming);
		}

		/// <summary>
		/// Restarts live view in a fixed order: disable if streaming, stop, wait, start, then
		/// re-enable only if streaming was on before.
		/// </summary>
		public void LiveCycle()
		{
			LogString("FastecShim.LiveCycle  -begin");
			LogFlush();
			bool wasStreaming = false;
			if (_camera_info.LiveStreaming)
			{
				LiveDisable();
				wasStreaming = true;
			}
			LiveStop();
			int waitMs = 0;
			// Waits up to 5000 ms for the posted-buffer count to reach zero after the release
			// request. This loop only reads the count, and LiveStart runs even when buffers are
			// still posted.
			while (_camera_info.LiveBuffersPosted > 0 && waitMs < 5000)
			{
				waitMs += TURBO_DELAY_INC;
				Thread.Sleep(TURBO_DELAY_INC);
			}
			LogString($"FastecShim.LiveCycle - {waitMs} ms after LiveStop _camera_info.LiveBuffersPosted = {_camera_info.LiveBuffersPosted}");
			LogFlush();
			if (_camera_info.LiveBuffersPosted > 0)
			{
				LogString($"FastecShim.LiveCycle - WARNING:  Live buffer release left {_camera_info.LiveBuffersPosted} buffers posted!");
				LogFlush();
			}
			LiveStart();
			if (wasStreaming)
			{
				LiveEnable();
			}
			LogString("FastecShim.LiveCycle - end");
			LogFlush();
		}

    }
}
