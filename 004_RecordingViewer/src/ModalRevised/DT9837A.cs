/*
 * Drives a DT9837A acquisition device through the OpenLayers API to capture a level-triggered
 * block of samples from four analog inputs while an analog output plays a square wave at the frame
 * rate. Configure stores the run settings. AcquireData then runs on a BackgroundWorker: Start
 * resets state and sizes the ring buffers, LoadDeviceConfig sets up the subsystems and their
 * buffer queues, and both subsystems start together. HandleBufferDone fills the ring buffers,
 * finds the trigger and sets the completion flag that AcquireData polls. After the run, Stop halts
 * both subsystems, AcquireData keeps the newest samples, and GetData returns them scaled.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using OpenLayers.Base;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using Emgu.CV;

namespace RecordingViewer.ModalRevised
{
    public class DT9837A
    {
        /// <summary>
        /// Device manager used to list the attached devices and open the first one.
        /// </summary>
        DeviceMgr deviceMgr = DeviceMgr.Get();
        private BackgroundWorker _bw;
        private double _sampleRate;
        private int _samplesRequested;
        /// <summary>
        /// Number of samples kept before the trigger crossing, worked out in Configure as a
        /// percentage of the requested length.
        /// </summary>
        private int _pretriggerSamples;
        private double _triggerLevel;
        /// <summary>
        /// Samples stored since the trigger crossing; HandleBufferDone compares it with
        /// _samplesRequested to decide when the run is complete.
        /// </summary>
        private int _sampleCount;

        /// <summary>
        /// Results of the last run, copied out of the ring buffers by AcquireData; they are set to
        /// null when a run fails to start or is cancelled, which makes GetData return null.
        /// </summary>
        private double[] _stimChan;
        private double[] _syncChan;
        private double[] _sensorChan;
        private double[] _readbackChan;

        private bool _triggered;    // Set TRUE when wail is met then set sample count
        private bool _bAcqComplete; // Set TRUE when sample count reached

        double _hammerScale;
        double _accelScale;
        /// <summary>
        /// Ring buffers holding the newest samples of each input channel; Start sizes each to twice
        /// the requested length so that the pretrigger history and the post-trigger block both fit.
        /// </summary>
        private CircBuffer<double> _stimChBuff;
        private CircBuffer<double> _syncChBuff;
        private CircBuffer<double> _accelChBuff;
        private CircBuffer<double> _voltsChBuff;

        Device masterDevice;
        AnalogInputSubsystem ainSS;
        AnalogOutputSubsystem aoutSS;
        SimultaneousStart simstartSS;

        //  a buffer for storing your data generated or retrieved
        OlBuffer[] masterDaqBuffers;
        /// <summary>
        /// Output buffer last created in LoadDeviceConfig; each one holds one full copy of
        /// _outputSignal for every output channel.
        /// </summary>
        OlBuffer outputBuffer;

        double _bufferUpdateRateMs = 500;
        readonly int _numBuffers = 4;
        readonly int _divider = 100;

        // Waveform generator
        double[] _outputSignal;
        /// <summary>
        /// Frame rate set by Configure; it picks the clock pairing and sets the frequency of the
        /// output wave.
        /// </summary>
        double _frameRate;
        /// <summary>
        /// Samples in one output buffer per channel, written by SetWaveFreq; LoadDeviceConfig sizes
        /// _outputSignal from it, so SetWaveFreq must run first.
        /// </summary>
        int _samplesPerChannel;
        /// <summary>
        /// Tach edges counted by TachProcessor on the channel 7 data of every stored block since
        /// Start, including blocks stored before the trigger.
        /// </summary>
        uint _tachCount;
        TachProcessor _tachProcessor;

        /// <summary>
        /// State callback that Start and HandleBufferDone invoke; SetDelegates must set it before
        /// AcquireData, because Start calls it without a null check.
        /// </summary>
        ModalAcquisitionStateDelegate _masd;

        // Pairings of ADC and DAC clock frequencies for each supported frame rate
        private class ClockPairing
        {
            private double _frameRate;
            private double _adcRate;
            private double _dacRate;

            public ClockPairing(double frameRate, double adcRate, double dacRate)
            {
                _frameRate = frameRate;
                _adcRate = adcRate;
                _dacRate = dacRate;
            }

            public double FrameRate { get { return _frameRate; } set { _frameRate = value; } }
            public double AdcRate { get { return _adcRate; } set { _adcRate = value; } }
            public double DacRate { get { return _dacRate; } set { _dacRate = value; } }
        }

        /// <summary>
        /// Table of frame rates and the ADC and DAC clocks used for each, filled by the constructor
        /// and searched by GetADCClockFrequency and GetDACClockFrequency.
        /// </summary>
        private List<ClockPairing> _clockPairings;

        /// <summary>
        /// Enum values are cast to int and used as hardware channel numbers: IEPEForceSensor is 0,
        /// IEPESensor1 is 1, VoltsSensor1 is 3 and AOReadback is 7.
        /// </summary>
        enum AIChannelMap { IEPEForceSensor, IEPESensor1, IEPESensor2, VoltsSensor1, Tach, TachPhase, GatePhase, AOReadback };
        enum AOChannelMap { FrameSyncGenerator };

        /// <summary>
        /// Wave shapes that GenerateOutputSignal can write; LoadDeviceConfig uses only TTLClock.
        /// </summary>
        enum WavegenType { Sine, Ramp, Square, TTLClock };

        /// <summary>
        /// With each pairing the DAC clock divided by the frame rate is a whole number of samples
        /// per output cycle. For example, 360 Hz with an 18 kHz DAC gives 50, so SetWaveFreq keeps
        /// the frame rate exactly.
        /// </summary>
        public DT9837A()
        {
            _clockPairings = new List<ClockPairing>();
            _clockPairings.Add(new ClockPairing(480.0, 1.2e4, 1.2e4));  
            _clockPairings.Add(new ClockPairing(400.0, 6e3, 12e3));
            _clockPairings.Add(new ClockPairing(360.0, 9e3, 18e3));
            _clockPairings.Add(new ClockPairing(240.0, 6e3, 12e3));
            _clockPairings.Add(new ClockPairing(200.0, 6e3, 12e3));
            _clockPairings.Add(new ClockPairing(180.0, 9e3, 18e3));
            _clockPairings.Add(new ClockPairing(120.0, 6e3, 12e3));
            _clockPairings.Add(new ClockPairing(100.0, 6e3, 12e3));
        }

        /// <summary>
        /// Stores the callback for state changes; it must be called before AcquireData.
        /// </summary>
        public void SetDelegates(ModalAcquisitionStateDelegate masd)
        {
            _masd = masd;
        }

        /// <summary>
        /// Returns true when the device manager reports at least one device name; LoadDeviceConfig
        /// later opens the first of them.
        /// </summary>
        public bool Init()
        {
            if (deviceMgr.GetDeviceNames().Count() == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only stores settings for the next run; no hardware is touched until Start. The frame
        /// rate should match an entry in _clockPairings, or both clock lookups give 0.
        /// </summary>
        public bool Configure(double sampleRate, double frameRate, int samples, double triggerLevel, 
        double pretriggerPct, double hammerScale, double accelScale)
        {
            _sampleRate = sampleRate;
            _triggerLevel = triggerLevel;
            // Pretrigger length is truncated to an int; for example, 25 percent of 4096 samples
            // gives 1024 samples kept before the crossing.
            _pretriggerSamples = (int)(pretriggerPct / 100.0 * samples);
            _samplesRequested = samples;

            _triggered = false;
            _bAcqComplete = false;

            _hammerScale = hammerScale;
            _accelScale = accelScale;
            _frameRate = frameRate;

            return true;
        }

        /// <summary>
        /// Resets the trigger state, counters and tach processor, so each run starts fresh, then
        /// configures the hardware and starts both subsystems together. It returns false if
        /// configuration fails or the driver throws an OlException.
        /// </summary>
        private bool Start()
        {
            _triggered = false;
            _bAcqComplete = false;

            _sampleCount = 0;
            _tachCount = 0;

            _tachProcessor = new TachProcessor();

            // Capacity is 2 * _samplesRequested, so reading back _samplesRequested +
            // _pretriggerSamples fits whenever the pretrigger percentage is at most 100.
            _stimChBuff = new CircBuffer<double>(2 * _samplesRequested);
            _syncChBuff = new CircBuffer<double>(2 * _samplesRequested);
            _accelChBuff = new CircBuffer<double>(2 * _samplesRequested);
            _voltsChBuff = new CircBuffer<double>(2 * _samplesRequested);

            try
            {
                if (!LoadDeviceConfig())
                {
                    return false;
                }
                // The Running state is reported before the simultaneous start, and the Started
                // message only after the start succeeds.
                _masd(ModalAcqState.Running);
                simstartSS.Start();
            }
            catch (OlException ole)
            {
                string str = ole.Message;
                return false;
            }

            PostAcqMsg(DaqHardware.AcqMessage.Started);

            return true;
        }

        /// <summary>
        /// Stops the output subsystem first and then the input subsystem, waiting on each by
        /// polling IsRunning every 10 ms. It returns false if the driver throws.
        /// </summary>
        private bool Stop()
        {
            try
            {
                // check whether or not device is still running
                if (aoutSS.IsRunning)
                {
                    // Stop device from running
                    aoutSS.Stop();

                    // wait for device to stop
                    while (aoutSS.IsRunning)
                    {
                        Thread.Sleep(10);
                    }
                }

                // check whether or not device is still running
                if (ainSS.IsRunning)
                {
                    // Stop device from running
                    ainSS.Stop();

                    // wait for device to stop
                    while (ainSS.IsRunning)
                    {
                        Thread.Sleep(10);
                    }
                }
            }
            // Device failed to stop, write the error to the console
            catch (OlException ole)
            {
                Console.WriteLine(ole.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Blocking run meant for the BackgroundWorker's DoWork. Progress messages go through bw,
        /// so the worker must allow progress reports, otherwise ReportProgress throws
        /// InvalidOperationException.
        /// </summary>
        public void AcquireData(BackgroundWorker bw)
        {
            bool bCancelled = false;
            _bw = bw;
            if (!Start())
            {
                // As after a cancel, GetData returns null for this run.
                _stimChan = null;
                _syncChan = null;
                _sensorChan = null;
                _readbackChan = null;
                return;
            }
            // _bAcqComplete is set either by HandleBufferDone, once enough post-trigger samples
            // are stored, or by the cancellation branch here; the loop only sleeps and checks for
            // cancellation.
            while (!_bAcqComplete)
            {
                if (bw.CancellationPending)
                {
                    bCancelled = true;
                    _bAcqComplete = true;
                    bw.CancelAsync();

                    _stimChan = null;
                    _syncChan = null;
                    _sensorChan = null;
                    _readbackChan = null;

                    PostAcqMsg(DaqHardware.AcqMessage.Completed);
                }
                Thread.Sleep(10);
            }
            Stop();
            // Get acquired data
            if (!bCancelled)
            {
                // Get data of requested length
                _stimChan = _stimChBuff.ReadLast(_samplesRequested + _pretriggerSamples);
                _syncChan = _syncChBuff.ReadLast(_samplesRequested + _pretriggerSamples);
                _sensorChan = _accelChBuff.ReadLast(_samplesRequested + _pretriggerSamples);
                _readbackChan = _voltsChBuff.ReadLast(_samplesRequested + _pretriggerSamples);
            }
            else
            {
                bw.CancelAsync();
            }
        }

        /// <summary>
        /// Returns the four channels in the order force, channel 7, sensor and channel 3. The force
        /// and sensor channels are divided by _hammerScale and _accelScale; the other two are
        /// returned as stored.
        /// </summary>
        public List<double[]> GetData()
        {
            if (_stimChan == null || _syncChan == null)
            {
                return null;
            }

            List<double[]> retList = new List<double[]>();
            // Force and sensor data are scaled into new arrays, so the stored ones stay in volts
            // and every call returns the same values.
            retList.Add(_stimChan.Select(x => x / _hammerScale).ToArray());
            retList.Add(_syncChan);
            retList.Add(_sensorChan.Select(x => x / _accelScale).ToArray());
            retList.Add(_readbackChan);

            return retList;
        }

        // Report the acquisition state to the background worker
        private void PostAcqMsg(DaqHardware.AcqMessage msg)
        {
            // The message enum is passed as the progress percentage, so the worker's
            // ProgressChanged handler must cast it back to AcqMessage.
            _bw.ReportProgress((int)msg);
        }

        /// <summary>
        /// Because WrapSingleBuffer is false, each finished output buffer is queued again, so the
        /// frame-sync wave keeps playing until the acquisition completes.
        /// </summary>
        public void HandleOutBufferDone(object sender, BufferDoneEventArgs bufferDoneData)
        {
            OlBuffer tmpOlBuffer = bufferDoneData.OlBuffer;

            if (!_bAcqComplete)
            {
                if (!aoutSS.WrapSingleBuffer)
                {
                    aoutSS.BufferQueue.QueueBuffer(tmpOlBuffer);
                }
            }
        }


        public void HandleOutQueueStopped(object sender, GeneralEventArgs eventData)
        {
        }


        public void HandleOutQueueDone(object sender, GeneralEventArgs eventData)
        {
            Console.WriteLine(String.Format("Queue Done received on {0} element {1} at time {2}", eventData.Subsystem,
                eventData.Subsystem.Element, eventData.DateTime.ToString("T")));
        }

        public void HandleDriverRunTimeErrorEvent(object sender, DriverRunTimeErrorEventArgs eventData)
        {
            string errorMsg = "Error: {0} Occured on {1} subsystem {2} element {3} at time {4}";
            MessageBox.Show(String.Format(errorMsg, eventData.Subsystem.SynchronizationMode.ToString(), eventData.Message, eventData.Subsystem,
                eventData.Subsystem.Element, eventData.DateTime.ToString("T")), "Error");
        }

        /// <summary>
        /// Runs for each filled input buffer. Before the trigger it stores every block and looks
        /// for the first force sample above _triggerLevel. After the trigger it stores samples
        /// until _sampleCount reaches _samplesRequested. The buffer is queued again only while the
        /// run is incomplete.
        /// </summary>
        public void HandleBufferDone(object sender, BufferDoneEventArgs bufferDoneData)
        {
            // Empty buffers and buffers that arrive after completion are ignored and are not
            // queued again.
            if (bufferDoneData.OlBuffer.ValidSamples == 0 || _bAcqComplete)
            {
                return;
            }
            try
            {
                // Cast the sender object to the correct type for our analog input subsystem
                AnalogInputSubsystem aiSS = sender as AnalogInputSubsystem;

                // declare and instance of our current buffer that we want to use to getting our buffered data
                OlBuffer curOlBuffer = bufferDoneData.OlBuffer;

                // store the number of samples collected for each channel
                int samplesPerChannel = curOlBuffer.ValidSamples / aiSS.ChannelList.Count;

                // get the data from this buffer as volts
                double[] stimChanData = curOlBuffer.GetDataAsVolts(aiSS.ChannelList[aiSS.ChannelList.IndexOf(0)]);
                // ChannelList.IndexOf turns each hardware channel number (0, 7, 1, 3) into its
                // position in the list, so the lookups do not depend on the order channels were
                // added.
                double[] syncChanData = curOlBuffer.GetDataAsVolts(aiSS.ChannelList[aiSS.ChannelList.IndexOf(7)]);
                double[] sensorChanData = curOlBuffer.GetDataAsVolts(aiSS.ChannelList[aiSS.ChannelList.IndexOf(1)]);
                double[] voltsChanData = curOlBuffer.GetDataAsVolts(aiSS.ChannelList[aiSS.ChannelList.IndexOf(3)]);

                // Before the trigger every whole block is stored, so the ring buffers always hold
                // the newest history for the pretrigger part.
                if (!_triggered)
                {
                    // In Pre-Trigger wail for trigger in the last acq
                    int indexBelow = Array.FindIndex(stimChanData, x => x > _triggerLevel);
                    // A trigger block that holds more than the requested samples after the
                    // crossing is cut to them, as the final block is below.
                    if (indexBelow > 0 && samplesPerChannel - indexBelow > _samplesRequested)
                    {
                        // Example: with 500 requested samples, a 1024-sample block and a crossing
                        // at index 100, the block is cut to 600 samples and _sampleCount becomes
                        // 500, which completes the run at once.
                        samplesPerChannel = indexBelow + _samplesRequested;
                        Array.Resize(ref stimChanData, samplesPerChannel);
                        Array.Resize(ref syncChanData, samplesPerChannel);
                        Array.Resize(ref sensorChanData, samplesPerChannel);
                        Array.Resize(ref voltsChanData, samplesPerChannel);
                    }
                    _stimChBuff.Add(stimChanData);
                    _syncChBuff.Add(syncChanData);
                    _accelChBuff.Add(sensorChanData);
                    _voltsChBuff.Add(voltsChanData);
                    // Tach edges are counted on the channel 7 data of every stored block, whether
                    // or not it holds the trigger.
                    _tachCount += _tachProcessor.CountTachs(syncChanData);

                    // A crossing at index 0 is not taken as a trigger, since only an index greater
                    // than 0 passes this test.
                    if (indexBelow > 0)
                    {
                        _triggered = true;

                        // Counts only the samples from the crossing to the end of the stored
                        // block.
                        _sampleCount = samplesPerChannel - indexBelow;

                        PostAcqMsg(DaqHardware.AcqMessage.Triggered);
                        if (_sampleCount >= _samplesRequested)
                        {
                            _masd(ModalAcqState.Complete);
                            _bAcqComplete = true;
                        }
                    }
                }
                else
                {
                    // Calc remaining samples
                    int remainingSamples = _samplesRequested - _sampleCount;
                    // When the block holds more than the remaining count, only its first
                    // remainingSamples samples are stored. If remaining equals the block length,
                    // the whole block is stored by the else branch.
                    if (remainingSamples < samplesPerChannel)
                    {
                        _masd(ModalAcqState.Complete);

                        // One scratch array is filled in turn with each channel's leading samples
                        // and added to each ring buffer.
                        double[] partialData = new double[remainingSamples];

                        Array.Copy(stimChanData, partialData, partialData.Length);
                        _stimChBuff.Add(partialData);

                        Array.Copy(syncChanData, partialData, partialData.Length);
                        _syncChBuff.Add(partialData);
                        // Tach edges are counted here, while partialData still holds the channel 7
                        // samples and before the sensor copy overwrites it.
                        _tachCount += _tachProcessor.CountTachs(partialData);

                        Array.Copy(sensorChanData, partialData, partialData.Length);
                        _accelChBuff.Add(partialData);

                        Array.Copy(voltsChanData, partialData, partialData.Length);
                        _voltsChBuff.Add(partialData);

                        _sampleCount += remainingSamples;
                    }
                    else
                    {
                        // Example: 4096 requested and 3000 stored leaves 1096, so a full
                        // 1024-sample block is stored and the count becomes 4024; the next block
                        // then supplies only 72 samples.
                        _stimChBuff.Add(stimChanData);
                        _syncChBuff.Add(syncChanData);
                        _accelChBuff.Add(sensorChanData);
                        _voltsChBuff.Add(voltsChanData);
                        _tachCount += _tachProcessor.CountTachs(syncChanData);

                        _sampleCount += samplesPerChannel;
                    }

                    // Completion is set here for both branches; AcquireData sees it on its next
                    // poll.
                    if (_sampleCount >= _samplesRequested)
                    {
                        _bAcqComplete = true;
                    }
                }

                // Queuing the buffer again keeps the acquisition running; after completion the
                // buffers are left out of the queue and the Completed message is posted.
                if (!_bAcqComplete)
                {
                    aiSS.BufferQueue.QueueBuffer(curOlBuffer);
                }
                else
                {
                    PostAcqMsg(DaqHardware.AcqMessage.Completed);
                }
            }
            catch (OlException ole)
            {
                Console.WriteLine(ole.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public void HandleQueueDone(object sender, GeneralEventArgs eventData)
        {
        }

        public void HandleQueueStopped(object sender, GeneralEventArgs eventData)
        {
            string queueStoppedMsg = "Queue Stopped received on {0} subsystem {1} element {2} at time {3}";
            string.Format(queueStoppedMsg, eventData.Subsystem.SynchronizationMode.ToString(),
                eventData.Subsystem, eventData.Subsystem.Element, eventData.DateTime.ToString("T"));

        }

        public void HandleIOComplete(object sender, GeneralEventArgs eventData)
        {
        }

        /// <summary>
        /// Fills data with numSamples samples of the chosen shape. The phase theta advances by
        /// frame rate / DAC clock per sample, which is the number of cycles per sample.
        /// </summary>
        private void GenerateOutputSignal(WavegenType type, int numSamples, double[] data)
        {
            // Amplitude is one tenth of the output range's upper limit; Ramp and Square clamp
            // their values to ±10 V.
            double volts = aoutSS.VoltageRange.High / 10.0;
            double twoPi = 2 * Math.PI;
            // Example: 360 Hz at an 18 kHz clock gives 0.02 cycles per sample, so one cycle takes
            // 50 samples.
            double ratio = _frameRate / aoutSS.Clock.Frequency;
            double val = 0;
            double theta = 0;

            switch (type)
            {
                case WavegenType.Sine:
                    ratio *= twoPi;
                    for (int j = 0; j < numSamples; ++j)
                    {
                        val = Math.Cos(theta) * volts;
                        data[j] = val;
                        theta += ratio;
                    }
                    break;

                case WavegenType.Ramp:
                    for (int j = 0; j < numSamples; ++j)
                    {
                        val = 2.0 * theta * volts;
                        if (val < -10.0) val = -10.0;
                        else if (val > 10.0) val = 10.0;
                        data[j] = val;
                        theta += ratio * 2.0;
                        if (theta > 0.5)
                        {
                            theta -= 1.0;
                            volts = -volts;
                        }
                    }
                    break;

                case WavegenType.Square:
                    for (int j = 0; j < numSamples; ++j)
                    {
                        if (theta < 0)
                        {
                            val = -volts;
                        }
                        else
                        {
                            val = volts;
                        }
                        if (val < -10.0) val = -10.0;
                        else if (val > 10.0) val = 10.0;
                        data[j] = val;
                        theta += ratio;
                        if (theta > 0.5) theta -= 1.0;
                    }
                    break;

                // theta is kept in (-0.5, 0.5] by subtracting 1 after it passes 0.5. The output is
                // 0 V while theta is at least 0 and 3.3 V while it is negative, so each cycle is
                // about half low and then half high.
                case WavegenType.TTLClock:
                    for (int j = 0; j < numSamples; ++j)
                    {
                        if (theta < 0)
                        {
                            val = 3.3;
                        }
                        else
                        {
                            val = 0.0;
                        }
                        data[j] = val;
                        theta += ratio;
                        if (theta > 0.5) theta -= 1.0;
                    }
                    break;

                // Any unlisted shape writes the sample index as its value.
                default:
                    for (int j = 0; j < numSamples; ++j)
                    {
                        data[j] = j;
                    }
                    break;
            }
        }

        /// <summary>
        /// Picks the samples per output buffer (_samplesPerChannel) so the buffer holds an almost
        /// whole number of cycles, and returns the frequency that buffer really produces. It starts
        /// with half a second of samples and returns Freq unchanged if that length is within 0.01
        /// cycle of a whole count; for example, 360 Hz at 18000 Hz gives 9000 samples and exactly
        /// 180 cycles.
        /// </summary>
        private double SetWaveFreq(double Freq, double SampFreq)
        {
            // start with half a second of samples per channel
            _samplesPerChannel = (int)(SampFreq / 2);

            // test frequency to verify resolution is within .01 Hz
            double numCyclesTst = Freq * _samplesPerChannel / SampFreq;

            // distance of the cycle count from the nearest integer
            double hvTst = Math.Abs(numCyclesTst - (int)(numCyclesTst + 0.5));

            // wave frequency can be created at current sample frequency
            if (hvTst < 0.01) return Freq;

            // calculate samples that are possible per cycle for the frequency setting
            double freqRatio = Freq / SampFreq;
            double currErr = 1;
            double v;
            // Otherwise it searches lengths from a quarter to half a second for the smallest
            // distance from a whole cycle count; the strict comparison keeps the shortest length
            // on ties.
            for (int j = _samplesPerChannel / 2; j < _samplesPerChannel; j++)
            {
                v = j * freqRatio;
                int e = (int)(v + 0.5);
                double err = Math.Abs(v - e);
                if (err < currErr)
                {
                    // save values
                    currErr = err;
                    _samplesPerChannel = j;
                }
            }
            v = _samplesPerChannel * freqRatio;
            int eFin = (int)(v + 0.5);
            // Example: 7 Hz at 100 Hz starts at 50 samples, which is 3.5 cycles; the search picks
            // 43 samples, which is 3.01 cycles, and returns 100 * 3 / 43, about 6.977 Hz.
            return SampFreq * eFin / _samplesPerChannel;
        }
        /// <summary>
        /// Sets up an input channel's excitation, coupling and scaling on the driver's channel
        /// info, then adds it with ampGain. Returns the position reported by ChannelList.Add.
        /// </summary>
        private int AddAIChannel(AIChannelMap channel, ExcitationCurrentSource currentSource, CouplingType coupling, double sensorGain, double sensorOffset, double ampGain)
        {
            // get the channel info object from the SupportedChannels collection 
            SupportedChannelInfo channelInfo = ainSS.SupportedChannels.GetChannelInfo(SubsystemType.AnalogInput, (int)channel);

            // set the current source, coupling,  Gain, offset
            channelInfo.ExcitationCurrentSource = currentSource;
            channelInfo.Coupling = coupling;
            // The gain passed in is stored as its inverse on the channel info.
            channelInfo.SensorGain = 1.0 / sensorGain;
            channelInfo.SensorOffset = sensorOffset;
            var newAIChannel = new ChannelListEntry(channelInfo);
            newAIChannel.Gain = ampGain;

            // add the channel to the list
            return ainSS.ChannelList.Add(newAIChannel);
        }

        /// <summary>
        /// Linear search with exact equality on doubles; a frame rate not in the table gives 0, and
        /// if a rate appears twice the last match wins. GetADCClockFrequency below works the same
        /// way.
        /// </summary>
        private double GetDACClockFrequency(double frameRate)
        {
            double dacFs = 0;
            for (int i = 0; i < _clockPairings.Count; i++)
            {
                if (frameRate.Equals(_clockPairings[i].FrameRate))
                {
                    dacFs = _clockPairings[i].DacRate;
                }
            }
            return dacFs;
        }

        private double GetADCClockFrequency(double frameRate)
        {
            double adcFs = 0;
            for (int i = 0; i < _clockPairings.Count; i++)
            {
                if (frameRate.Equals(_clockPairings[i].FrameRate))
                {
                    adcFs = _clockPairings[i].AdcRate;
                }
            }
            return adcFs;
        }

        /// <summary>
        /// Configures the first device for one run: input channels, input buffers, the frame-sync
        /// output buffers, continuous data flow, software triggers and the simultaneous start. It
        /// ends with PreStart, so Start only has to call simstartSS.Start(). It returns false,
        /// after showing a message box, if Config or PreStart throws.
        /// </summary>
        private bool LoadDeviceConfig()
        {
            // Identify the device
            string[] deviceNames = deviceMgr.GetDeviceNames();
            // Indexing the first name throws if no device is attached; Init reports that case
            // beforehand.
            string deviceName = deviceNames[0];
            masterDevice = deviceMgr.GetDevice(deviceName);

            // Create subsystems
            if (ainSS == null)
            {
                // Subsystems and their event handlers are created only once, so repeated runs
                // reuse them without adding the handlers again.
                ainSS = masterDevice.AnalogInputSubsystem(0);
                ainSS.DriverRunTimeErrorEvent += new DriverRunTimeErrorEventHandler(HandleDriverRunTimeErrorEvent);
                ainSS.BufferDoneEvent += new BufferDoneHandler(HandleBufferDone);
                ainSS.QueueDoneEvent += new QueueDoneHandler(HandleQueueDone);
                ainSS.QueueStoppedEvent += new QueueStoppedHandler(HandleQueueStopped);
            }
            // stop device from running first
            if (ainSS.IsRunning)
            {
                ainSS.Stop();
            }

            if (aoutSS == null)
            {
                aoutSS = masterDevice.AnalogOutputSubsystem(0);
                aoutSS.DriverRunTimeErrorEvent += new DriverRunTimeErrorEventHandler(HandleDriverRunTimeErrorEvent);
                aoutSS.BufferDoneEvent += new BufferDoneHandler(HandleOutBufferDone);
                aoutSS.QueueDoneEvent += new QueueDoneHandler(HandleOutQueueDone);
                aoutSS.QueueStoppedEvent += new QueueStoppedHandler(HandleOutQueueStopped);
                aoutSS.IOCompleteEvent += new IOCompleteHandler(HandleIOComplete);
            }

            if (simstartSS == null)
            {
                simstartSS = masterDevice.SimultaneousStart;
            }

            // Set the ADC clock for the frame rate
            ainSS.Clock.Frequency = GetADCClockFrequency(_frameRate);

            // Clear out old channels, and add some new ones
            ainSS.ChannelList.Clear();
            aoutSS.ChannelList.Clear();
            // Inputs used: channels 0 and 1 with internal excitation and AC coupling, and channel
            // 3 with excitation off and DC coupling.
            AddAIChannel(AIChannelMap.IEPEForceSensor, ExcitationCurrentSource.Internal, CouplingType.AC, _hammerScale, 0.0, 1.0);
            AddAIChannel(AIChannelMap.IEPESensor1, ExcitationCurrentSource.Internal, CouplingType.AC, _accelScale, 0.0, 1.0);
            AddAIChannel(AIChannelMap.VoltsSensor1, ExcitationCurrentSource.Disabled, CouplingType.DC, 1.0, 0.0, 1.0);
            // Channel 7 is added by number with default settings; HandleBufferDone reads it as the
            // sync channel.
            ainSS.ChannelList.Add(7);

            // Frees up any buffers previously in the buffer queue
            ainSS.BufferQueue.FreeAllQueuedBuffers();
            aoutSS.BufferQueue.FreeAllQueuedBuffers();

            // Four input buffers, each holding 1024 samples for every listed channel; at a 9 kHz
            // ADC clock each buffer fills in about 114 ms.
            int SamplesPerBuffer = 1024; // Samples for each channel

            // Create some buffers to hold the data, and add them to the queue
            masterDaqBuffers = new OlBuffer[_numBuffers];
            for (int j = 0; j < _numBuffers; j++)
            {
                masterDaqBuffers[j] = new OlBuffer(SamplesPerBuffer * ainSS.ChannelList.Count, ainSS);
                ainSS.BufferQueue.QueueBuffer(masterDaqBuffers[j]);
            }


            // Frame Synch output
            var syncOutChannel = new ChannelListEntry(aoutSS.SupportedChannels.GetChannelInfo(SubsystemType.AnalogOutput, (int)AOChannelMap.FrameSyncGenerator));
            aoutSS.ChannelList.Add(syncOutChannel);

            // DAC clock will create frame rate
            aoutSS.Clock.Frequency = GetDACClockFrequency(_frameRate);

            // SetWaveFreq is called for its side effect on _samplesPerChannel, which sizes
            // _outputSignal on the next lines, so this call must follow setting the DAC clock.
            decimal TrueStimWaveFrequency = (decimal)SetWaveFreq(_frameRate, aoutSS.Clock.Frequency);
            // With WrapSingleBuffer false, the four output buffers below are queued again by
            // HandleOutBufferDone as each one finishes.
            aoutSS.WrapSingleBuffer = false;
            _outputSignal = new double[_samplesPerChannel];
            // Frame Synch output signal
            GenerateOutputSignal(WavegenType.TTLClock, _samplesPerChannel, _outputSignal);
            // Allocate and fill the DAC buffers  
            if (!aoutSS.WrapSingleBuffer)
            {
                // Process the data and save it in the outputBuffer
                for (int j = 0; j < 4; j++)
                {
                    // Each of the four output buffers gets a full copy of the TTL signal.
                    outputBuffer = new OlBuffer(_samplesPerChannel * aoutSS.ChannelList.Count, aoutSS);
                    for (short z = 0; z < aoutSS.ChannelList.Count; z++)
                    {
                        if (aoutSS.ChannelList.Count > 1)// The below line throws an exception if done for a single channel
                        {
                            outputBuffer.PutDataAsVolts(aoutSS.ChannelList[z], _outputSignal);
                        }
                        else
                        {
                            outputBuffer.PutDataAsVolts(_outputSignal);
                        }
                    }
                    // Add the buffer to the queue
                    aoutSS.BufferQueue.QueueBuffer(outputBuffer);
                }
            }
            else
            {
                outputBuffer.PutDataAsVolts(_outputSignal);
                aoutSS.BufferQueue.QueueBuffer(outputBuffer);
            }

            // Run both subsystems continuously without board synchronization
            ainSS.SynchronizationMode = SynchronizationModes.None;
            // Continuous flow keeps both subsystems running until Stop; input buffers keep flowing
            // because HandleBufferDone queues them again.
            ainSS.DataFlow = DataFlow.Continuous;
            aoutSS.DataFlow = DataFlow.Continuous;

            // Configure the triggers of the AIN and AOUT subsystems
            ainSS.Trigger.TriggerType = TriggerType.Software;
            // The hardware uses software triggers with no reference trigger; the level-based
            // trigger is found in software in HandleBufferDone.
            ainSS.Trigger.Level = 0.0;
            ainSS.Trigger.ThresholdTriggerChannel = 0;
            ainSS.ReferenceTrigger.ThresholdTriggerChannel = 0;
            ainSS.ReferenceTrigger.Level = 0.0;
            ainSS.ReferenceTrigger.PostTriggerScanCount = 0;
            ainSS.ReferenceTrigger.TriggerType = ReferenceTriggerType.None;

            aoutSS.Trigger.PreTriggerSource = TriggerType.Software;
            aoutSS.Trigger.TriggerType = TriggerType.Software;

            ainSS.SynchronousBufferDone = false;
            aoutSS.SynchronousBufferDone = false;

            // Both subsystems are registered for a simultaneous start, so input and output begin
            // on the same start.
            simstartSS.AddSubsystem(ainSS);
            simstartSS.AddSubsystem(aoutSS);

            try
            {
                // Config and PreStart must come after all channel, clock, buffer and trigger
                // settings.
                ainSS.Config();
                aoutSS.Config();
                // Prepare the simultaneous start
                simstartSS.PreStart();
                return true;
            }
            // display any errors to the user
            catch (OlException oex)
            {
                MessageBox.Show(oex.Message, "Invalid Setting", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

        }

        /// <summary>
        /// Tach count from the last run; it is reset by Start and updated by HandleBufferDone.
        /// </summary>
        public uint GetTachCount()
        {
            return _tachCount;
        }

        public void StartOutputTest()
        {
        }
    }
}
