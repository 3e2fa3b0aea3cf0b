/*
 * Captures triggered records of several analog input channels from a data acquisition board
 * through the OpenLayers library, while the analog output plays a frame clock waveform that is
 * sampled back as a sync channel. A caller sets the frame rate with Init and the record length,
 * trigger and scaling with Configure, fills ChannelConfigArray and the channel indices, and calls
 * SetDelegates before AcquireData. AcquireData builds the device setup in LoadDeviceConfig, starts
 * input and output together, then blocks until HandleBufferDone marks the record complete or the
 * caller cancels. HandleBufferDone runs from the input subsystem's buffer-done event and fills the
 * circular channel buffers and the sample and tach counts. AcquireData copies the last window out
 * of those buffers, and GetData returns scaled copies of it.
 */
using System;
using System.Windows.Forms;
using OpenLayers.Base;
using LorraRex;
using System.Linq;
using System.Collections.Generic;
using System.Threading;

namespace ModalAnalysis.DaqSupport
{
    public class DT9837A
    {
        private QUAVIREX_log _logger = null;

        IDaqAcquire _da;
        /// <summary>
        /// _pretriggerSamples is the number of scans kept before the trigger crossing. _sampleCount
        /// counts scans collected from the crossing onward and is compared with _samplesRequested
        /// to end the record.
        /// </summary>
        private double _sampleRate,_triggerLevel;
        private int _samplesRequested, _pretriggerSamples,_sampleCount;

        /// <summary>
        /// Final records copied out of the circular buffers by AcquireData. A cancel sets them to
        /// null, which makes GetData return null.
        /// </summary>
        double [] _stimChan,_syncChan,_sensorChan, _readbackChan;
        /// <summary>
        /// _triggered switches HandleBufferDone from trigger search to accumulation. _bAcqComplete
        /// ends the wait loop in AcquireData and stops input and output buffers from being
        /// requeued.
        /// </summary>
        private bool _triggered, _bAcqComplete;
        private double _hammerScale, _accelScale;

        /// <summary>
        /// One circular history per channel role. Start sizes each to twice the requested record,
        /// so it can hold the record plus as many pretrigger scans again.
        /// </summary>
        CircBuffer<double> _triggerChBuff, _syncChBuff, _refChBuff, _aux1ChBuff, _aux2ChBuff;

        // DT9837 definitions
        private DeviceMgr deviceMgr = DeviceMgr.Get();
        private Device masterDevice;
        private AnalogInputSubsystem ainSS;
        private AnalogOutputSubsystem aoutSS;
        private SimultaneousStart simstartSS;
        private OlBuffer[] masterDaqBuffers;
        private OlBuffer outputBuffer;
        /// <summary>
        /// Number of input buffers of 1024 scans each that HandleBufferDone keeps in rotation.
        /// </summary>
        private readonly int _numBuffers = 4;
        private readonly int _divider = 100;
        private double _bufferUpdateRateMs = 500;
        private double[] _outputSignal;
        private double _frameRate;
        /// <summary>
        /// Set by SetWaveFreq, it sizes both the generated waveform and each output buffer.
        /// </summary>
        private int _samplesPerChannel;

        //Tach
        private uint _tachCount;
        /// <summary>
        /// Start creates a new one, so the last-sample state used for edge detection does not carry
        /// over between acquisitions.
        /// </summary>
        private TachProcessor _tachProcessor;

        // Event handler delegate from the main form
        private ModalAcquisitionStateDelegate _masd;

        /// <summary>
        /// Allow the main form to set the event handler method
        /// </summary>
        /// <param name="masd"></param>
        public void SetDelegates(ModalAcquisitionStateDelegate masd)
        {
            // Must be called before AcquireData, since Start, Stop and HandleBufferDone invoke
            // this delegate directly.
            _masd = masd;
        }

        /// <summary>
        /// Physical analog input channel numbers. LoadDeviceConfig appends AOReadback (7) to the
        /// input channel list, so the output waveform is sampled alongside the sensors and read
        /// back as the sync channel.
        /// </summary>
        private enum AIChannelMap
        {
            IEPEForceSensor = 0,
            IEPESensor1,
            IEPESensor2,
            VoltsSensor1,
            Tach,
            TachPhase,
            GatePhase,
            AOReadback,
        }

        private enum AOChannelMap
        {
            FrameSyncGenerator = 0,
        }

        /// <summary>
        /// Waveform shapes for GenerateOutputSignal. LoadDeviceConfig requests TTLClock.
        /// </summary>
        private enum WavegenType
        {
            Sine = 0,
            Ramp,
            Square,
            TTLClock
        }

        /// <summary>
        /// Per-channel settings applied by AddAIChannel. The position in ChannelConfigArray is the
        /// physical input channel number, and Sensitivity is inverted into the driver's sensor
        /// gain.
        /// </summary>
        public class ChannelConfig
        {
            public ExcitationCurrentSource CurrentSource = ExcitationCurrentSource.Internal;
            public CouplingType CouplingMode;
            public double Sensitivity = 1.0;
            public double Offset;
            public double Gain = 1.0;
        }

        #region Supported Frame rates

        /// <summary>
        /// Frame rates offered to callers. The clock lookups compare a rate exactly against the
        /// RequestedFramerate of each entry in _clockPairings, and a rate with no entry yields a
        /// clock of 0.
        /// </summary>
        private static readonly double[] _supportedFrameRates = new[] { 480.0, 400.0, 360.0, 240.0, 200.0, 180.0, 120.0, 100.0 };
        /// <summary>
        /// ToList builds a new list on every access, so callers cannot change the array behind it.
        /// </summary>
        public static List<double> SupportedFrameRates => _supportedFrameRates.ToList();

        #endregion

        private List<ClockPairing> _clockPairings;

        /// <summary>
        /// Must be assigned before AcquireData. Its length decides how many physical channels,
        /// starting at 0, go into the input channel list.
        /// </summary>
        public ChannelConfig[] ChannelConfigArray;

        /// <summary>
        /// Physical channel numbers that HandleBufferDone reads for the reference, aux and trigger
        /// roles. Each must be one of the channels added from ChannelConfigArray. TriggerIdx
        /// defaults to 0.
        /// </summary>
        public int RefIdx = 1;
        public int Aux1Idx = 2;
        public int Aux2Idx = 3;
        public int TriggerIdx;

        /// <summary>
        /// When true, HandleBufferDone skips the trigger search, and AcquireData returns only the
        /// requested scans with no pretrigger.
        /// </summary>
        private bool _operationalMode;

        /// <summary>
        /// Fills the table that GetADCClockFrequency and GetDACClockFrequency search to turn a
        /// frame rate into clock frequencies.
        /// </summary>
        public DT9837A()
        {
            _clockPairings = new List<ClockPairing>();
            _clockPairings.Add(new ClockPairing(25.0, 480.0, 480.0, 12000.0, 12000.0));
            _clockPairings.Add(new ClockPairing(15.0, 400.0, 400.0, 6000.0, 12000.0));
            _clockPairings.Add(new ClockPairing(25.0, 360.0, 360.0, 9000.0, 18000.0));
            _clockPairings.Add(new ClockPairing(25.0, 240.0, 240.0, 6000.0, 12000.0));
            _clockPairings.Add(new ClockPairing(30.0, 200.0, 200.0, 6000.0, 12000.0));
            _clockPairings.Add(new ClockPairing(50.0, 180.0, 180.0, 9000.0, 18000.0));
            _clockPairings.Add(new ClockPairing(50.0, 120.0, 120.0, 6000.0, 12000.0));
            _clockPairings.Add(new ClockPairing(60.0, 100.0, 100.0, 6000.0, 12000.0));
        }

        /// <summary>
        /// Only stores the frame rate and logger; the device is opened later in LoadDeviceConfig.
        /// Returns true when the driver reports at least one device.
        /// </summary>
        public bool Init(double requestedFramerate)
        {
            _logger = MainModalForm.GetLogger();
            _frameRate = requestedFramerate;

            return deviceMgr.GetDeviceNames().Count() > 0;

        }
   
        /// <summary>
        /// Stores the acquisition parameters; nothing reaches the device until Start. The
        /// pretrigger count is truncated, e.g. 10% of 2048 scans gives 204.8, stored as 204.
        /// Returns true on every call.
        /// </summary>
        public bool Configure(double sampleRate, int samples, double triggerLevel, double pretriggerPct, double hammerScale, double accelScale)
        {
            _sampleRate = sampleRate;
            _triggerLevel = triggerLevel;        
            _pretriggerSamples = (int)((pretriggerPct / 100) * samples);
            _samplesRequested = samples;
            _triggered = false;
            _bAcqComplete = false;
            _hammerScale = hammerScale;
            _accelScale = accelScale;
            return true;
        }


        /// <summary>
        /// Resets the per-acquisition flags and counts and creates fresh circular buffers before
        /// configuring the device, so the histories start empty. Returns false when configuration
        /// or the joint start throws OlException; other exceptions propagate to the caller.
        /// </summary>
        private bool Start()
        {
            _triggered = false;
            _bAcqComplete = false;
            _sampleCount = 0;
            _tachCount = 0;

            _tachProcessor = new TachProcessor();

            _triggerChBuff = new CircBuffer<double>(2 * _samplesRequested);
            _syncChBuff = new CircBuffer<double>(2 * _samplesRequested);
            _refChBuff = new CircBuffer<double>(2 * _samplesRequested);
            _aux1ChBuff = new CircBuffer<double>(2 * _samplesRequested);
            _aux2ChBuff = new CircBuffer<double>(2 * _samplesRequested);

            try
            {
                LoadDeviceConfig();
                // The main form hears that the board is running before the joint start. The joint
                // start launches input and output together, after LoadDeviceConfig has called
                // PreStart.
                _masd(ModalDaqAcqState.Running, false, 0);
                simstartSS.Start();
            } catch(OlException e)
            {
                String s = e.Message;
                return false;
            }

            PostAcqMsg(AcqMessage.Started);
            return true;
        }

        /// <summary>
        /// Stops output before input and waits in 10 ms steps until each reports it has stopped,
        /// then tells the main form Stopped. An OlException skips that report and returns false.
        /// </summary>
        private bool Stop()
        {
            try
            {
                if (aoutSS.IsRunning)
                {
                    aoutSS.Stop();
                    while (aoutSS.IsRunning)
                    {
                        Thread.Sleep(10);
                    }
                }

                if (ainSS.IsRunning)
                {
                    ainSS.Stop();
                    while (ainSS.IsRunning)
                    {
                        Thread.Sleep(10);
                    }
                }
            }
            catch (OlException ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }

            _masd(ModalDaqAcqState.Stopped, false, 0);
            return true;
        }
        /// <summary>
        /// Blocks the calling thread until the record is complete or the caller cancels. Data
        /// arrive meanwhile through HandleBufferDone, which sets _bAcqComplete.
        /// </summary>
        public void AcquireData(IDaqAcquire da, bool operationalMode)
        {
            bool bUserCancelled = false;
            _da = da;
            _operationalMode = operationalMode;

            if (!Start())       // start the DAQ buffered read
            {
                // on a board error, stop the Daq and tell the main form to cancel
                Stop();
                _da.CancelDaqAcquire();
                return;
            }

            // Polls every 10 ms. The flag is set either by HandleBufferDone once enough scans are
            // in, or here on a cancel request.
            while (!_bAcqComplete)
            {
                //check for user abort from the main form
                if (_da.DaqAcquireCancelRequested)
                {
                    bUserCancelled = true;
                    _bAcqComplete = true;
                    // Clearing the records makes GetData return null for a cancelled run.
                    _stimChan = null;
                    _syncChan = null;
                    _sensorChan = null;
                    _readbackChan = null;
                    PostAcqMsg(AcqMessage.Completed);
                }
                Thread.Sleep(10);                  
            }

            Stop();	    // stop the Daq, or Daq has stopped because of error on main thread


            // Done, successfully or not?
            if (bUserCancelled)
            {
                // on abnormal termination, tell the main form to cancel
                _da.CancelDaqAcquire();
            }
            else
            {
                // Outside operational mode the window starts _pretriggerSamples before the
                // crossing, e.g. 2048 requested with 204 pretrigger reads the last 2252 scans.
                // HandleBufferDone cut the final buffer where the record ends, so the last scans
                // are the record itself. The sensor record comes from the reference buffer and the
                // readback record from the aux1 buffer.
                if (operationalMode == false)
                {
                    // pull out time buffers
                    _stimChan = _triggerChBuff.ReadLast(_samplesRequested + _pretriggerSamples);
                    _syncChan = _syncChBuff.ReadLast(_samplesRequested + _pretriggerSamples);
                    _sensorChan = _refChBuff.ReadLast(_samplesRequested + _pretriggerSamples);
                    _readbackChan = _aux1ChBuff.ReadLast(_samplesRequested + _pretriggerSamples);
                }
                else
                {
                    // pull out time buffers
                    _stimChan = _triggerChBuff.ReadLast(_samplesRequested);
                    // No trigger search took place in operational mode, so the last
                    // _samplesRequested scans are the whole record.
                    _syncChan = _syncChBuff.ReadLast(_samplesRequested);
                    _sensorChan = _refChBuff.ReadLast(_samplesRequested);
                    _readbackChan = _aux1ChBuff.ReadLast(_samplesRequested);

                }
            }
        }

        /// <summary>
        /// Makes the next HandleBufferDone call accumulate from the start of its buffer, as if the
        /// stimulus had been seen. _sampleCount keeps its value, 0 after Start, so a full record
        /// still follows.
        /// </summary>
        public void ForceTrigger()
        {
            // Force resync, even though we may not have triggered (did not see stimulus)
            _triggered = true;
            PostAcqMsg(AcqMessage.Triggered);
        }

        /// <summary>
        /// Returns null after a cancel. The force and sensor data are scaled into new arrays, so
        /// the stored ones stay in volts and every call returns the same values.
        /// </summary>
        public List<double []>GetData()
        {
            // Both records are also null before any acquisition has finished.
            if (_stimChan == null || _syncChan == null)
                return null;
            else
            {
                // List order is scaled force, sync, scaled sensor, readback.
                List<double[]> retList = new List<double[]>();
                retList.Add(_stimChan.Select(x => x / _hammerScale).ToArray());
                retList.Add(_syncChan);
                retList.Add(_sensorChan.Select(x => x / _accelScale).ToArray());
                retList.Add(_readbackChan);
                return retList;
            }
        }

        /// <summary>
        /// Forwards progress to the IDaqAcquire passed to AcquireData, so it works only after that
        /// call has stored it.
        /// </summary>
        private void PostAcqMsg(AcqMessage msg)
        {
            _da.DaqAcquireProgress(msg);
        }

        #region AODaq Event Handlers
        /// <summary>
        /// Returns each finished output buffer to the queue while acquisition runs, so the four
        /// queued copies of the frame clock keep cycling. Once _bAcqComplete is set, the buffers
        /// are left to drain.
        /// </summary>
        public void HandleOutBufferDone(object sender, BufferDoneEventArgs bufferDoneData)
        {
            OlBuffer olBuffer = bufferDoneData.OlBuffer;
            if (!_bAcqComplete)
                if (aoutSS.WrapSingleBuffer == false)
                {
                    aoutSS.BufferQueue.QueueBuffer(olBuffer);
                }                     
        }

        public void HandleOutQueueStopped(object sender, GeneralEventArgs eventData)
        {
        }

        public void HandleOutQueueDone(object sender, GeneralEventArgs eventData)
        {
            Console.WriteLine(String.Format
                    ("Queue Done received on {0} element {1} at time {2}",
                     eventData.Subsystem, eventData.Subsystem.Element,
                     eventData.DateTime.ToString("T")));
        }

        /// <summary>
        /// Shows driver runtime errors from either subsystem in a message box. Acquisition state is
        /// left unchanged.
        /// </summary>
        public void HandleDriverRunTimeErrorEvent(Object sender, DriverRunTimeErrorEventArgs eventData)
        {
            MessageBox.Show(String.Format("Error: {0} Occured on {1} subsystem {2} element {3} at time {4}",
                         eventData.Message, eventData.Subsystem.SynchronizationMode,
                          eventData.Subsystem, eventData.Subsystem.Element, eventData.DateTime.ToString("T")), "Error");
        }

        /// <summary>
        /// Handles a completed input buffer: empty buffers are ignored, the trigger channel is searched for the stimulus,
        /// and samples are accumulated until the requested number of points has been collected. Until then the buffer
        /// is returned to the queue.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="bufferDoneData"></param>
        public void HandleBufferDone(object sender, BufferDoneEventArgs bufferDoneData)
        {

            if (bufferDoneData.OlBuffer.ValidSamples == 0)
                return;             // no data to be acquired
            if (_bAcqComplete)
                return;         // already aquired required number of points, safe to ignore

            try
            {
                // The sender is the input subsystem this handler was attached to in
                // LoadDeviceConfig.
                AnalogInputSubsystem ai = (AnalogInputSubsystem)sender;
                OlBuffer oLBuffer = bufferDoneData.OlBuffer;

                // ValidSamples counts values across all channels, so dividing by the channel count
                // gives scans per channel. E.g. four configured channels plus readback make 5, and
                // a full buffer of 5120 values gives 1024 scans.
                int scanCount = oLBuffer.ValidSamples / ai.ChannelList.Count;
                // IndexOf turns each physical channel number into its position in the list, and
                // the entry there selects that channel's data from the interleaved buffer.
                double[] trigChan = oLBuffer.GetDataAsVolts(ai.ChannelList[ai.ChannelList.IndexOf((int)TriggerIdx)]);
                double[] sourceChan = oLBuffer.GetDataAsVolts(ai.ChannelList[ai.ChannelList.IndexOf((int)RefIdx)]);
                double[] aux1Chan = oLBuffer.GetDataAsVolts(ai.ChannelList[ai.ChannelList.IndexOf((int)Aux1Idx)]);
                double[] aux2Chan = oLBuffer.GetDataAsVolts(ai.ChannelList[ai.ChannelList.IndexOf((int)Aux2Idx)]);
                double[] syncChan = oLBuffer.GetDataAsVolts(ai.ChannelList[ai.ChannelList.IndexOf((int)AIChannelMap.AOReadback)]);


                // The trigger search runs only until the crossing is found and never in
                // operational mode, where every buffer goes straight to accumulation.
                if (! _triggered && ! _operationalMode)
                {
                    // FindIndex gives the first scan above the trigger level, or -1 when no scan
                    // is above it. The checks below also require index > 0.
                    int index = Array.FindIndex(trigChan, x => x > _triggerLevel);
                    // When more scans follow the crossing than were requested, the buffer is cut
                    // after the last requested scan, so the history ends where the record ends.
                    if (index > 0 && scanCount - index > _samplesRequested)
                    {
                        // E.g. 1024 scans, crossing at 100 and 512 requested: 924 > 512, so
                        // scanCount becomes 612. Each channel keeps its first 612 scans, 512 of
                        // them from the crossing on.
                        scanCount = index + _samplesRequested;
                        trigChan = trigChan.Take(scanCount).ToArray();
                        syncChan = syncChan.Take(scanCount).ToArray();
                        sourceChan = sourceChan.Take(scanCount).ToArray();
                        aux1Chan = aux1Chan.Take(scanCount).ToArray();
                        aux2Chan = aux2Chan.Take(scanCount).ToArray();
                    }

                    // Look for trigger
                    _triggerChBuff.Add(trigChan);
                    _syncChBuff.Add(syncChan);
                    _refChBuff.Add(sourceChan);
                    _aux1ChBuff.Add(aux1Chan);
                    _aux2ChBuff.Add(aux2Chan);

                    // Tach edges are counted on the sync channel from the first buffer, pretrigger
                    // buffers included.
                    _tachCount += _tachProcessor.CountTachs(syncChan);

                    if (index > 0)
                    {
                        _triggered = true;
                        // Continuing the example, 612 - 100 = 512 scans are already collected,
                        // which completes the record in this same buffer.
                        _sampleCount = scanCount - index;    // start remaining points from the rest of the buffer          
                        PostAcqMsg(AcqMessage.Triggered);
                        if (_sampleCount >= _samplesRequested)
                            _bAcqComplete = true;
                    }
                    else
                    {
                        // With no crossing, only the peak trigger voltage is logged, and the
                        // buffer is requeued below.
                        Console.WriteLine("Max Value = {0}", trigChan.Max());
                    }
                }
                else
                {
                    // Scans still needed after the crossing. The buffer is cut only when fewer are
                    // needed than it holds, so a buffer that exactly fills the record is taken
                    // whole.
                    int unCollectedPoints = _samplesRequested - _sampleCount;

                    {
                        if (unCollectedPoints < scanCount)
                        {
                            _masd(ModalDaqAcqState.DataComplete, false, 0);     // inform main form acquisition is complete on this buffer

                            // we have required number of points, only take partial buffer
                            double[] partial = new double[unCollectedPoints];
                            // E.g. 2048 requested, 1800 collected and 1024 scans here: 248 scans
                            // are taken from each channel, and the count reaches exactly 2048.
                            // partial is refilled for each channel in turn. The tach count is
                            // taken right after the sync copy, before the reference data overwrite
                            // it.
                            Array.Copy(trigChan, partial, partial.Length);
                            _triggerChBuff.Add(partial);
                            Array.Copy(syncChan, partial, partial.Length);
                            _syncChBuff.Add(partial);
                            _tachCount += _tachProcessor.CountTachs(partial);
                            Array.Copy(sourceChan, partial, partial.Length);
                            _refChBuff.Add(partial);
                            Array.Copy(aux1Chan, partial, partial.Length);
                            _aux1ChBuff.Add(partial);
                            Array.Copy(aux2Chan, partial, partial.Length);
                            _aux2ChBuff.Add(partial);
                            
                            _sampleCount += unCollectedPoints;
                        }
                        else
                        {
                            // accumulate full buffer, plus the pretrigger
                            _triggerChBuff.Add(trigChan);
                            _syncChBuff.Add(syncChan);
                            _refChBuff.Add(sourceChan);
                            _aux1ChBuff.Add(aux1Chan);
                            _aux2ChBuff.Add(aux2Chan);
                            _tachCount += _tachProcessor.CountTachs(syncChan);
                            
                            _sampleCount += scanCount;

                        }
                        // Have we sampled everything?
                        if (_sampleCount >= _samplesRequested)
                            _bAcqComplete = true;
                    }
                }

                // Once complete, the buffer is not requeued, so input buffers stop circulating and
                // any later callback returns early at the completion check.
                if (!_bAcqComplete)
                {
                    // Return the buffer to the queue
                    ai.BufferQueue.QueueBuffer(oLBuffer);
                }
                else
                {
                    PostAcqMsg(AcqMessage.Completed);
                }

            }

            catch (Exception e)
            {
                // An exception in any step drops this buffer's data. The buffer still goes back to
                // the queue if the record is not complete, so acquisition continues.
                Console.WriteLine(e.Message);
                RequeueInputBuffer(bufferDoneData.OlBuffer);
            }
        }

        /// <summary>
        /// Only an OlException from requeueing is caught here, and it is just logged.
        /// </summary>
        private void RequeueInputBuffer(OlBuffer buffer)
        {
            try
            {
                if (!_bAcqComplete)
                    ainSS.BufferQueue.QueueBuffer(buffer);
            }
            catch (OlException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public void HandleQueueDone(object sender, GeneralEventArgs eventData)
        {

        }

        public void HandleQueueStopped(Object sender, GeneralEventArgs eventData)
        {
            String.Format("Queue Stopped received on {0} subsystem {1} element {2} at time {3}",
                          eventData.Subsystem.SynchronizationMode.ToString(), eventData.Subsystem,
                          eventData.Subsystem.Element, eventData.DateTime.ToString("T"));
        }

        public void HandleIOComplete(Object sender, GeneralEventArgs eventData)
        {
        }
        #endregion

        /// <summary>
        /// Fills data with numSamples points of the chosen shape at _frameRate. freq is cycles per
        /// output sample, e.g. 480 Hz on a 12000 Hz clock gives 0.04, a period of 25 samples. The
        /// output clock frequency must already be set, as LoadDeviceConfig does before calling.
        /// </summary>
        private void GenerateOutputSignal(WavegenType type, int numSamples, double[] data)
        {
            // Amplitude is a tenth of the output range's upper limit; the clamps below also bound
            // ramp and square values to ±10.
            double amp = aoutSS.VoltageRange.High /10;
            const double PI = Math.PI;
            double w = PI * 2;
            double freq = (double)_frameRate / (double)aoutSS.Clock.Frequency;
            double v = 0.0;
            double x = 0.0;
            int i = 0;

            switch (type)
            {

                case WavegenType.Sine:
                    // w becomes radians per sample, and x is the running phase in radians, so the
                    // cosine completes one cycle every 1/freq samples.
                    w = w * freq;
                    for (i = 0; i < numSamples; i++)
                    {
                        v = Math.Cos(x) * amp;
                        data[i] = v;
                        x = x + w;
                    }
                    break;

                case WavegenType.Ramp:
                    for (i = 0; i < numSamples; i++)
                    {
                    
                        // Triangle shape: x climbs by twice freq per sample from -0.5 to 0.5, and
                        // each wrap subtracts one cycle and flips amp, so alternate half periods
                        // run in opposite directions and a full period still spans 1/freq samples.
                        v = (2.0 * x) * amp;
                        if (v < -10)
                            v = -10;
                        else if (v > 10)
                            v = 10 ;
                        data[i] = v;
                        x = x + (2.0 * freq);
                        if (x > 0.5)
                        {
                            x = x - 1.0;
                            amp = -amp;		// 1/2 cycle ramp
                        }
                    }
                    break;

                case WavegenType.Square:
                    for (i = 0; i < numSamples; i++)
                    {
                    
                        // x is the phase in cycles, wrapped back into (-0.5, 0.5]. Negative phase
                        // gives -amp and the rest +amp.
                        if (x < 0.0)
                            v = -amp;
                        else
                            v = amp;
                        if (v < -10)
                            v = -10;
                        else if (v > 10)
                            v = 10;
                        data[i] = v;
                        x = x + freq;
                        if (x > 0.5)
                            x = x - 1;
                    }
                    break;

                case WavegenType.TTLClock:
                    for (i = 0; i < numSamples; i++)
                    {
                    
                        // Negative phase gives 3.3 V and non-negative phase 0 V, so the first
                        // sample is low. At 25 samples per period, roughly 13 samples are low,
                        // then 12 high.
                        if (x < 0.0)
                            v = 3.3;
                        else
                            v = 0.0;
                        data[i] = v;
                        x = x + freq;
                        if (x > 0.5)
                            x = x - 1;
                    }
                    break;
 
                // Only for values outside the four named shapes; fills a rising index sequence.
                default:
                    for (i = 0; i < numSamples; i++)
                    {
                        data[i] = i;
                    }
                    break;
            }     
        }

        /// <summary>
        /// Set up the DAQ output frame signal waveform
        /// </summary>
        /// <param name="Freq"></param>
        /// <param name="SampFreq"></param>
        /// <returns></returns>
        private double SetWaveFreq(double Freq, double SampFreq)
        {
            // Chooses _samplesPerChannel, the output buffer length, so the buffer holds a whole
            // number of waveform cycles, and returns the frequency that buffer produces. It starts
            // from half a second of samples, e.g. Freq 480 with SampFreq 12000 gives 6000 samples
            // holding exactly 240 cycles, and Freq is returned unchanged.
            double diffRemainder;
            double settingFreq;
            double ratio, remainder;
            int jj;
            Double minError;

            //get default samples per channel 
            _samplesPerChannel = (int)(SampFreq / 2);

            settingFreq = _samplesPerChannel * Freq / SampFreq;
            // Distance of the cycle count from its nearest integer; under 0.01 counts as a whole
            // number.
            diffRemainder = Math.Abs(settingFreq - (int)(settingFreq + 0.5));


            //need to round samples per channel to nearest integer multiple
            //in order to get best waveform output. Look through all the possibilities
            if (diffRemainder < 0.01)
            {
                return Freq;  //already have it rounded up
            }
            else
            {
                minError = 1;  //initialize to - amount of error from perfect fit

                // E.g. Freq 7 with SampFreq 100: 50 samples hold 3.5 cycles, so lengths 25 to 49
                // are tried. 43 samples hold 3.01 cycles, the closest fit, so _samplesPerChannel
                // becomes 43 and 100*3/43, about 6.98, is returned.
                ratio = Freq / SampFreq;
                //iterate through linear space to find best match
                for (int ii = _samplesPerChannel / 2; ii < _samplesPerChannel; ii++)
                {
                    jj = (int)(ii * ratio + 0.5);//multiply by ratio of frequencies to get rounding required, then round first

                    remainder = Math.Abs(ii * ratio - jj);
                    //remainder is difference between the rounding and the real value. Remaintder is small for almost integer multiple
                    if (remainder < minError)
                    {
                        //We have a better solution than what we had before
                        minError = remainder;
                        _samplesPerChannel = ii;

                    }

                }

                jj = (int)(_samplesPerChannel * ratio + 0.5);
                return (SampFreq * jj / _samplesPerChannel);

            }            
        }


        #region OpenLayers Device code
        /// <summary>
        /// Adds one physical channel to the input list with its excitation, coupling, scaling and
        /// amplifier gain, and returns the position the list gives it. The driver's sensor gain is
        /// the reciprocal of the sensitivity, e.g. 0.1 becomes 10.
        /// </summary>
        private int AddAIChannel(int channel, ExcitationCurrentSource currentSource, CouplingType coupling, double sensorGain, double sensorOffset, double ampGain)
        {
            var supChInfo = ainSS.SupportedChannels.GetChannelInfo(SubsystemType.AnalogInput, channel);
            supChInfo.ExcitationCurrentSource = currentSource;
            supChInfo.Coupling = coupling;
            supChInfo.SensorGain = 1.0 / sensorGain;
            supChInfo.SensorOffset = sensorOffset;

            var alEntry = new ChannelListEntry(supChInfo);
            alEntry.Gain = ampGain;
            return ainSS.ChannelList.Add(alEntry);
        }

        /// <summary>
        /// Linear search with exact double equality, so the rate must match a table entry exactly.
        /// No match returns 0, and with two matching entries the later one would win.
        /// </summary>
        private double GetDACClockFrequency(double frameRate)
        {
            double retVal = 0;
            for (int i = 0; i < _clockPairings.Count; i++)
            {
                if (frameRate.Equals(_clockPairings[i].RequestedFramerate))
                {
                    retVal = _clockPairings[i].DacRate;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same lookup as GetDACClockFrequency, but returns the input clock rate.
        /// </summary>
        public double GetADCClockFrequency(double frameRate)
        {
            double retVal = 0.0;
            for (int i = 0; i < _clockPairings.Count; i++)
            {
                if (frameRate.Equals(_clockPairings[i].RequestedFramerate))
                {
                    retVal = _clockPairings[i].AdcRate;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds the device setup for one acquisition. It opens the first device, attaches event
        /// handlers, rebuilds the input and output channel lists and buffer queues, and generates
        /// the frame clock. It then sets continuous flow with software triggers and readies both
        /// subsystems for the joint start. Returns false after showing a message box if Config or
        /// PreStart fails.
        /// </summary>
        private bool LoadDeviceConfig()
        {
            // Get the first device, initialize it and initialize the objects for each subsystem we use.
            string[] devs = deviceMgr.GetDeviceNames();
            // Only the first device is used; Init reports whether any exists.
            string devName = devs[0];
            masterDevice = deviceMgr.GetDevice(devName);

 
            // Subsystems and their handlers are set up only on the first call, so repeated
            // acquisitions do not attach the handlers twice.
            if (ainSS == null)
            {
                ainSS = masterDevice.AnalogInputSubsystem(0);
                ainSS.DriverRunTimeErrorEvent += HandleDriverRunTimeErrorEvent;
                ainSS.BufferDoneEvent += HandleBufferDone;
                ainSS.QueueDoneEvent += HandleQueueDone;
                ainSS.QueueStoppedEvent += HandleQueueStopped;
            }
            if (ainSS.IsRunning)
                ainSS.Stop();
       
            if (aoutSS == null)
            {
                aoutSS = masterDevice.AnalogOutputSubsystem(0);
                aoutSS.DriverRunTimeErrorEvent += HandleDriverRunTimeErrorEvent;
                aoutSS.BufferDoneEvent += HandleOutBufferDone;
                aoutSS.QueueDoneEvent += HandleOutQueueDone;
                aoutSS.QueueStoppedEvent += HandleOutQueueStopped;
                aoutSS.IOCompleteEvent += HandleIOComplete;
            }

            if (simstartSS == null)
                simstartSS = masterDevice.SimultaneousStart;

            // The input clock comes from the frame rate table; an unlisted rate gives 0.
            var globalClockFreq = GetADCClockFrequency(_frameRate);
            ainSS.Clock.Frequency = globalClockFreq;


            // configure the channels
            ainSS.ChannelList.Clear();	
            aoutSS.ChannelList.Clear();
            // Physical channels 0 to ChannelConfigArray.Length - 1 are added in order, and the
            // readback channel follows them.
            for (int i = 0; i < ChannelConfigArray.Length; i++)
                AddAIChannel(i, ChannelConfigArray[i].CurrentSource, ChannelConfigArray[i].CouplingMode, ChannelConfigArray[i].Sensitivity, ChannelConfigArray[i].Offset, ChannelConfigArray[i].Gain);

            // synch channel tach (and other biphase) needs to be very fast to allow for both transisitons to be captured
            ainSS.ChannelList.Add((int)AIChannelMap.AOReadback);

            // clear the buffers
            ainSS.BufferQueue.FreeAllQueuedBuffers();
            aoutSS.BufferQueue.FreeAllQueuedBuffers();

            // configure the buffers			
            masterDaqBuffers = new OlBuffer[_numBuffers];

            int bufferSize = 1024;
            for (int i = 0; i < _numBuffers; i++)
            {
                // Each input buffer holds 1024 scans of every listed channel, so HandleBufferDone
                // sees at most 1024 scans per callback.
                masterDaqBuffers[i] = new OlBuffer(bufferSize * ainSS.ChannelList.Count, ainSS);
                ainSS.BufferQueue.QueueBuffer(masterDaqBuffers[i]);
            }

            // Configure the frame sync clock generator (_samplesPerChannel is set to the agreed _frameRate)

            var incrSupChInfo = aoutSS.SupportedChannels.GetChannelInfo(SubsystemType.AnalogOutput, (int)AOChannelMap.FrameSyncGenerator);
            var alEntry = new ChannelListEntry(incrSupChInfo);
            aoutSS.ChannelList.Add(alEntry);

            // configured what we *intend* to output.
            aoutSS.Clock.Frequency = GetDACClockFrequency(_frameRate);

            // always call this, to work out # samples needed.
            var frequency = (decimal)SetWaveFreq(_frameRate, aoutSS.Clock.Frequency);

            // WrapSingleBuffer is set false here, so the multi-buffer branch below is taken, and
            // HandleOutBufferDone keeps requeueing those buffers.
            aoutSS.WrapSingleBuffer = false;
            // The length comes from SetWaveFreq just above, so each buffer holds a whole number of
            // frame clock cycles when the rate fits.
            _outputSignal = new double[_samplesPerChannel];
            GenerateOutputSignal(WavegenType.TTLClock, _samplesPerChannel, _outputSignal);

            if (aoutSS.WrapSingleBuffer == false)
            {
                // need to queue multiple buffers to achieve steady state
                for (int j = 0; j < 4; j++)
                {
                    // Four identical buffers, each holding the waveform once per output channel.
                    outputBuffer = new OlBuffer(_samplesPerChannel * aoutSS.ChannelList.Count, aoutSS);
                    for (short i = 0; i < aoutSS.ChannelList.Count; i++)
                    {
                        // With one output channel the waveform is written without naming a
                        // channel; with more, every channel gets the same waveform.
                        if (aoutSS.ChannelList.Count > 1)
                        {
                            outputBuffer.PutDataAsVolts(aoutSS.ChannelList[i], _outputSignal);
                        }
                        else
                        {
                            outputBuffer.PutDataAsVolts(_outputSignal);
                        }
                    }
                    aoutSS.BufferQueue.QueueBuffer(outputBuffer);
                }
            }
            else
            {
                outputBuffer.PutDataAsVolts(_outputSignal);
                aoutSS.BufferQueue.QueueBuffer(outputBuffer);     // need just one buffer, since output is on "endless stream" mode
            }


            // configure subsystems parameters
            ainSS.SynchronizationMode = SynchronizationModes.None;

            // configure DataFlow
            ainSS.DataFlow = DataFlow.Continuous;
            aoutSS.DataFlow = DataFlow.Continuous;

            // Set the trigger conditions
            ainSS.Trigger.TriggerType = TriggerType.Software;

            // gets or sets the threshold level that can be used as the trigger point.
            ainSS.Trigger.Level = 0;

            // gets or sets the channel that is monitored for analog threshold triggering.
            ainSS.Trigger.ThresholdTriggerChannel = 0;  

            // if reference triggering is specified, the board will stop sampling after the specified number of scans
            // indicated in this property have been digitized
            ainSS.ReferenceTrigger.ThresholdTriggerChannel = 0;
            ainSS.ReferenceTrigger.Level = 0;           // volts
            ainSS.ReferenceTrigger.PostTriggerScanCount = 0;

            // gets or sets the type of event that is used as the reference trigger.
            ainSS.ReferenceTrigger.TriggerType = ReferenceTriggerType.None;

            // Trigger the output as soon as the input triggers
            aoutSS.Trigger.PreTriggerSource = TriggerType.Software;
            aoutSS.Trigger.TriggerType = TriggerType.Software;

            //Buffer done not necessary for simultaneous counter output because the DAC subsystem is the one generating the clock
            ainSS.SynchronousBufferDone = false;
            aoutSS.SynchronousBufferDone = false;

            // manually add the subsystems to the simsub, in the order ADC, DAC
            simstartSS.AddSubsystem(ainSS);
            // Start later launches the subsystems added here together through this object.
            simstartSS.AddSubsystem(aoutSS);

            try
            {
                // Config must succeed for both subsystems before PreStart. An OlException from any
                // of the three calls is shown to the user and reported as false.
                ainSS.Config();
                aoutSS.Config();
                simstartSS.PreStart();
                return true;
            }
            catch (OlException oe)
            {
                MessageBox.Show(oe.Message, "Invalid Setting", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Rising edges counted on the sync channel so far in the current acquisition; Start resets
        /// the count.
        /// </summary>
        public uint GetTachCount()
        { 
            return _tachCount;
        }


        public void StartOutputTest()
        {
        }

        #region Find and Modify Hammerhead

        /// <summary>
        /// Reads the register at the base address plus the coupling offset plus channelId, so
        /// channelId 2 reads the address of EEPROM_OFFSET_COUPLING_2. Returns -1 until
        /// LoadDeviceConfig has opened a device.
        /// </summary>
        public int GetCouplingConfigEeprom(uint channelId)
        {

            if (masterDevice != null)
            {
                uint memLoc = EEPROM_MEM_BASE + EEPROM_OFFSET_COUPLING_0 + channelId;
                return (int)masterDevice.DiagReadReg(memLoc, EEPROM_REG_SIZE);                
            }
            return -1;
        }

        /// <summary>
        /// Writes 1 or 0 to the coupling register for channelId; the return value is -1 on both
        /// paths.
        /// </summary>
        public int SetCouplingConfigEeprom(uint channelId, bool bEnable)
        {
            if (masterDevice != null)
            {
                uint enableVal = (uint)(bEnable ? 1 : 0);
                uint memLoc = EEPROM_MEM_BASE + EEPROM_OFFSET_COUPLING_0 + channelId;
               masterDevice.DiagWriteReg(memLoc, enableVal, EEPROM_REG_SIZE);
            }
            return -1;
        }

        /// <summary>
        /// Same addressing as the coupling read, starting from the current source offset; -1 with
        /// no device open.
        /// </summary>
        public int GetCurrentSourceConfigEeprom(uint channelId)
        {

            if (masterDevice != null)
            {
                uint memLoc = EEPROM_MEM_BASE + EEPROM_OFFSET_CURRENT_SOURCE_0 + channelId;
                return (int)masterDevice.DiagReadReg(memLoc, EEPROM_REG_SIZE);
            }
            return -1;
        }

        /// <summary>
        /// Writes 1 or 0 to the current source register for channelId; the return value is -1 on
        /// both paths.
        /// </summary>
        public int SetCurrentSourceConfigEeprom(uint channelId, bool bEnable)
        {
            if (masterDevice != null)
            {
                uint enableVal = (uint)(bEnable ? 1 : 0);
                uint memLoc = EEPROM_MEM_BASE + EEPROM_OFFSET_CURRENT_SOURCE_0 + channelId;
                masterDevice.DiagWriteReg(memLoc, enableVal, EEPROM_REG_SIZE);
            }
            return -1;
        }

        /// <summary>
        /// Reads the single power override register; -1 with no device open.
        /// </summary>
        public int GetPowerOverrideConfigEeprom()
        {
            if (masterDevice != null)
            {
                uint memLoc = EEPROM_MEM_BASE + EEPROM_OFFSET_POWER_OVERRIDE_REG;
                return (int)masterDevice.DiagReadReg(memLoc, EEPROM_REG_SIZE);
            }
            return -1;
        }


        /// <summary>
        /// Writes 1 or 0 to the power override register; the return value is -1 on both paths.
        /// </summary>
        public int SetPowerOverrideConfigEeprom(bool bEnable)
        {
            if (masterDevice != null)
            {
                uint enableVal = (uint)(bEnable ? 1 : 0);
                uint memLoc = EEPROM_MEM_BASE + EEPROM_OFFSET_POWER_OVERRIDE_REG;
                masterDevice.DiagWriteReg(memLoc, enableVal, EEPROM_REG_SIZE);
            }
            return -1;
        }

  
        /// <summary>
        /// Offsets are added to EEPROM_MEM_BASE. Each group's channel registers are consecutive, so
        /// channel n sits at the group's _0 offset plus n.
        /// </summary>
        const uint EEPROM_MEM_BASE = 0x100000;
        const uint EEPROM_OFFSET_COUPLING_0 = 0x20;
        const uint EEPROM_OFFSET_COUPLING_1 = 0x21;
        const uint EEPROM_OFFSET_COUPLING_2 = 0x22;
        const uint EEPROM_OFFSET_COUPLING_3 = 0x23;
        const uint EEPROM_OFFSET_CURRENT_SOURCE_0 = 0x24;
        const uint EEPROM_OFFSET_CURRENT_SOURCE_1 = 0x25;
        const uint EEPROM_OFFSET_CURRENT_SOURCE_2 = 0x26;
        const uint EEPROM_OFFSET_CURRENT_SOURCE_3 = 0x27;
        const uint EEPROM_OFFSET_POWER_OVERRIDE_REG = 0x40;

        const uint EEPROM_REG_SIZE = 0x1;
        #endregion
        #endregion

        public double Framerate => _frameRate;
    }

    /// <summary>
    /// Counts rising crossings of a 1.5 threshold across successive buffers. It keeps the last
    /// sample between calls, so an edge split over two buffers is counted once.
    /// </summary>
    internal class TachProcessor
    {
        private double _prevSample;
        private readonly double threshold = 1.5;

        public TachProcessor()
        {
            // Starting at positive infinity means the very first sample can never count as an
            // edge, even if it is already high.
            _prevSample = double.PositiveInfinity;
        }

        public uint CountTachs(double[] input)
        {
            uint count = 0;
            double val;

            for (int i = 0; i < input.Length; i++)
            {
                val = input[i];
                // An edge needs the previous sample below the threshold and the current one at or
                // above it, e.g. 0, 2, 2, 0, 1.5 counts two edges.
                if (_prevSample < threshold && val >= threshold)
                {
                    count++;
                }
                _prevSample = val;
            }
            return count;
        }

        /// <summary>
        /// Counts entries whose top bit is clear, over the first samples entries, or over the whole
        /// array when samples is 0.
        /// </summary>
        public uint CountTachStripes(uint[] tachData, uint samples = 0)
        {
            uint numTachs = 0;
            uint numSamples = samples == 0 ? (uint)tachData.Length : samples;

            for (int i = 0; i < numSamples; i++)
            {
                if ((tachData[i] & 0x80000000) == 0) //Polarity of tach pulse, true = an edge
                {
                    numTachs++;
                }
            }
            return numTachs;
        }
    }
}
