/*
 * Drives a set of NI DAQmx devices for triggered impact or shaker acquisition with a frame-clock
 * output. Init builds the tasks: two counter pulse outputs clocked from the AI sample clock, an
 * edge counter, three analog inputs and, in shaker mode, an analog output. Configure stores the
 * run parameters. AcquireData then calls Start, which commits the tasks and begins asynchronous
 * reads; the OnDataReady callback re-arms itself, detects the trigger and fills three circular
 * buffers until enough post-trigger samples arrive. AcquireData polls for completion or
 * cancellation, calls Stop, and copies the final windows that GetData returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using LorraRex;

using NationalInstruments;

namespace ModalAnalysis.DaqSupport {
    using NationalInstruments.DAQmx;

    public class NI923X  {
        QUAVIREX_log _logger;

        /// <summary>
        /// A candidate for DetermineActualFramerate: achieved frame rate, ADC rate, upsample factor
        /// and percent error above the request.
        /// </summary>
        public class PossibleRate {
            public double framerate;
            public double adcRate;
            public double factor;
            public double error;
        };

        AnalogMultiChannelReader _analogInReader;
        AnalogSingleChannelWriter _analogOutWriter;
        CounterSingleChannelReader myCounterReader;
        Task _aiTask;
        Task runningTask;
        Task _edgeCountTask;
        Task _aoTask;
        Task _digitalOutTask;

        COPulseIdleState idleState;


        IDaqAcquire _da;

        double _sampleRate;
        int _samplesRequested;
        int _bufferSize;
        int _bufferSizeOut;
        int _preTriggerSamples;
        double _triggerLevel;
        int _channelsEnabled;
        int _triggeredSample;
        int _postTriggerSamples;
        int _totalSamples;
        int _extraSamples;
        int _bufferCount;
        double[,] _channelData;
        double[] _channel0;
        double[] _channel1;
        double[] _channel2;
        bool _triggered;
        bool _bAcqComplete;
        double _hammerScale;
        double _accelScale;
        double _requestedFrameRate;
        uint _tachCount;

        /// <summary>
        /// History buffers filled by OnDataReady. After the run, ReadLast pulls the pre-trigger
        /// plus requested samples from each.
        /// </summary>
        CircBuffer<double> _triggerChBuff;
        CircBuffer<double> _syncChBuff;
        CircBuffer<double> _refChBuff;

        TachProcessor _tachProcessor;
        ModalAcquisitionStateDelegate _masd;

        List<ClockPairing> _clockPairings;

        /// <summary>
        /// Builds one clock pairing per supported requested rate. Each holds the ADC rate closest
        /// to requested rate times upsample factor, and the frame rate that ADC rate gives when
        /// divided back by the factor.
        /// </summary>
        public NI923X() {
            _clockPairings = new List<ClockPairing>();
            for( int i = 0; i < _supportedRequestedFrameRates.Length; i++ ) {
                double adcRate = ComputeActualAdcRate(_supportedRequestedFrameRates[i] * _upsampleFactors[i]);             // adc rate
                _clockPairings.Add(new ClockPairing(_upsampleFactors[i], _supportedRequestedFrameRates[i], adcRate/_upsampleFactors[i], adcRate, double.NaN));
            }
            // Pulse outputs idle low between ticks.
            idleState = COPulseIdleState.Low;
        }

        /// <summary>
        /// Tries upsample factors 1 to 50 and keeps only those whose achieved frame rate is at or
        /// above the request. It then widens an error limit in 1% steps from 0 to 10% and, at the
        /// first limit with any match, returns the candidate with the highest ADC rate. Returns
        /// null if nothing lands within 10%.
        /// </summary>
        PossibleRate DetermineActualFramerate(double requestedFramerate) {
            List<PossibleRate> possibleRates = new List<PossibleRate>();

            for ( double factor = 1; factor <= 50; factor++) {
                double adcRate = ComputeActualAdcRate(requestedFramerate * factor);
                double actualFramerate = adcRate / factor;

                // A negative error means slower than requested, and such candidates are never
                // kept.
                double errorPct = (actualFramerate - requestedFramerate) / requestedFramerate * 100;
                if( errorPct >= 0.0 ) {
                    possibleRates.Add(new PossibleRate() { framerate = actualFramerate, factor = factor, error = errorPct, adcRate = adcRate});
                }
            }

            if( possibleRates.Count == 0 ) {
                return null;
            }

            // Choose the set of rates with the lowest error
            double bestError = 0;
            while( bestError <= 10.0 ) {
                List<PossibleRate> lowestErrorList = possibleRates.FindAll((x) => x.error <= bestError);
                if( lowestErrorList.Count > 0 ) {
                    // Choose the faster one
                    return lowestErrorList.OrderByDescending(x => x.adcRate).First();
                }
                bestError += 1.0;
            }

            return null;
        }

        // Supported frame rates and associated upsample factors
        static readonly double[] _supportedActualFrameRates = new double[] { 3200.0, 2560.0, 1600.0, 1280.0, 800.0, 640.0, 492.3076923, 400.0, 365.7142857, 243.8095238, 200.0, 120.4705882, 102.4 };
        /// <summary>
        /// Parallel arrays: index i pairs a requested rate with an upsample factor and with the
        /// actual rate listed above. For example, 480 goes with factor 26 and 492.3076923.
        /// </summary>
        static readonly double[] _supportedRequestedFrameRates = new double[] { 3200.0, 2560.0, 1600.0, 1280.0, 800.0, 640.0, 480.0, 400.0, 360.0, 240.0, 200.0, 120.0, 100.0 };
        static readonly double[] _upsampleFactors = new double[] { 4, 4, 8, 10, 16, 20, 26, 32, 28, 42, 32, 50, 50 };

        /// <summary>
        /// Each call returns a fresh list copied from the array, so callers cannot alter the static
        /// table.
        /// </summary>
        public static List<double> SupportedRequestedFrameRates {
            get { return _supportedRequestedFrameRates.ToList();  }
        }

        public static List<double> SupportedActualFrameRates {
            get { return _supportedActualFrameRates.ToList(); }
        }

        public void StartOutputTest() {
            PossibleRate rate = DetermineActualFramerate(240.0);

        }

        public void SetDelegates(ModalAcquisitionStateDelegate msad) {
            _masd = msad;
        }

        /// <summary>
        /// Creates every DAQmx task and channel and returns false on any exception. The AI1, DIO1
        /// and AO1 flags record how far setup got, which DaqHardware uses to detect the shaker
        /// case. The requested rate is stored first because UpsampleFactor looks it up.
        /// </summary>
        public bool Init(bool shakerMode, double requestedFramerate, bool isIrisMA = false) {

            _logger = MainModalForm.GetLogger();

            _requestedFrameRate = requestedFramerate;
            _isIrisMA = isIrisMA;

            try {
                // Splits the upsample factor into low and high tick counts of the AI sample clock,
                // so each frame pulse spans UpsampleFactor samples. For example, 42 gives 21 low
                // and 21 high, and 25 would give 12 and 13.
                int upsampleLow = (int)Math.Floor(UpsampleFactor / 2);
                int upsampleHigh = (int)UpsampleFactor - upsampleLow;

                _digitalOutTask = new Task();
                // Two counters emit the same frame clock on separate outputs. Both are timed from
                // the AI sample clock, so frames stay locked to the analog samples.
                _digitalOutTask.COChannels.CreatePulseChannelTicks("DIO1/ctr0", "frameClock1", "/cDAQ1/ai/SampleClock", idleState, 0, upsampleLow, upsampleHigh);
                _digitalOutTask.COChannels.CreatePulseChannelTicks("DIO1/ctr3", "frameClock2", "/cDAQ1/ai/SampleClock", idleState, 0, upsampleLow, upsampleHigh);
                _digitalOutTask.Timing.ConfigureImplicit(SampleQuantityMode.ContinuousSamples);

                countDirection = CICountEdgesCountDirection.Up;

                // Counts rising tach edges on ctr1; the count is read once, in Stop.
                _edgeCountTask = new Task();
                _edgeCountTask.CIChannels.CreateCountEdgesChannel("DIO1/ctr1", "tachCounter", CICountEdgesActiveEdge.Rising, 0, countDirection);
                myCounterReader = new CounterSingleChannelReader(_edgeCountTask.Stream);


                _aiTask = new Task();
                _analogInReader = new AnalogMultiChannelReader(_aiTask.Stream);
                runningTask = _aiTask;
                // Callbacks from this reader, including OnDataReady, are marshalled to the
                // synchronization context of the thread that created it.
                _analogInReader.SynchronizeCallbacks = true;
                DIO1_Initialized = true;

                AIExcitationSource exciteSource = AIExcitationSource.Internal;
                // Each read's row order follows channel creation: row 0 is force, row 1 the
                // accelerometer, row 2 the sync voltage. OnDataReady stores row 1 in the ref
                // buffer and row 2 in the sync buffer.
                _aiTask.AIChannels.CreateForceIepeChannel("AI1/ai0", "ai0", AITerminalConfiguration.Pseudodifferential, -5.0, 5.0, AIForceUnits.Newtons, 2.25, AIForceIepeSensorSensitivityUnits.MillivoltsPerNewton, exciteSource, 0.004);
                _aiTask.AIChannels.CreateAccelerometerChannel("AI1/ai1", "ai1", AITerminalConfiguration.Pseudodifferential, -5.0, 5.0, 100.0, AIAccelerometerSensitivityUnits.MillivoltsPerG, AIExcitationSource.Internal, 0.004, AIAccelerationUnits.G);
                _aiTask.AIChannels.CreateVoltageChannel("AI1/ai2", "SyncCh", AITerminalConfiguration.Pseudodifferential, 0.0, 5.0, AIVoltageUnits.Volts);
                AI1_Initialized = true;

                _channelsEnabled = 3;

                _aoTask = new Task();
                _analogOutWriter  = new AnalogSingleChannelWriter(_aoTask.Stream);
                _analogOutWriter.SynchronizeCallbacks = true;

                // This gives an output range of about plus or minus 4.24 V.
                double maxOut = 3.0 * Math.Sqrt(2.0); // peak voltage of a 3.0 Vrms shaker drive signal
                if ( shakerMode ) { 
                    _aoTask.AOChannels.CreateVoltageChannel("AO1/ao0", "AnalogOut", -maxOut, maxOut, AOVoltageUnits.Volts);
                    AO1_Initialized = true;
                }

            }
            catch(Exception e) {
                // Init Failed
                return false;
            }

            return true;
        }

        public bool AI1_Initialized { get; set; } = false;
        public bool DIO1_Initialized { get; set; } = false;
        public bool AO1_Initialized { get; set; } = false;

        /// <summary>
        /// Stores parameters only and touches no hardware. The trigger level is divided by
        /// hammerScale so it can be compared with raw row-0 values; for example, 50 with scale 2.25
        /// becomes about 22.2. The pre-trigger count is a percentage of the request: 10% of 4096
        /// gives 409.
        /// </summary>
        public bool Configure(double sampleRate, int samples, double triggerLevel, double preTriggerPct, double hammerScale, double accelScale) {
            
            _sampleRate = sampleRate;
            _samplesRequested = samples;
            _triggerLevel = triggerLevel/hammerScale;
            _preTriggerSamples = (int)((preTriggerPct/100.0) * _samplesRequested);
            _hammerScale = hammerScale;
            _accelScale = accelScale;
            _triggered = false;
            _bAcqComplete = false;
            _tachCount = 0;

            return true;
        }

        /// <summary>
        /// Resets the per-run counters and starts the frame-clock and counter tasks. It then
        /// configures and commits the AI task and issues the first asynchronous read; OnDataReady
        /// continues the read chain from there.
        /// </summary>
        private bool Start() {

            _haveFirstSamples = false;
            if ( _masd != null ) {
                _masd(ModalDaqAcqState.Starting, false, 0);
            }

            _triggered = false;
            _bAcqComplete = false;
            _postTriggerSamples = 0;
            _totalSamples = 0;
            _bufferCount = 0;
            _operationalTrigger = _operationalMode;

            if( !_operationalMode ) {
                // Outside operational mode, the force channel sensitivity is set to the hammer
                // scale times 1000.
                _aiTask.AIChannels[0].ForceIepeSensorSensitivity = _hammerScale * 1000.0;
            }

            // Start the frame sync signal
            _digitalOutTask.Start();
            _edgeCountTask.Start();

            // The driver may adjust this rate; SampleClockRate below reports the value it actually
            // uses.
            _aiTask.Timing.ConfigureSampleClock("", _sampleRate, SampleClockActiveEdge.Rising, SampleQuantityMode.ContinuousSamples);

            _bufferSize = 2048;
            if( _useAnalogOutput ) {
                // Fixed at 51200
                _aoTask.Timing.ConfigureSampleClock("", 51200.0, SampleClockActiveEdge.Rising, SampleQuantityMode.FiniteSamples, _outputWaveform.Length);
            }

            _aiTask.Control(TaskAction.Verify);
            _aiTask.Control(TaskAction.Commit);

            double effectiveSampleRate = _aiTask.Timing.SampleClockRate;
            long divisor = _aiTask.Timing.SampleClockTimebaseDivisor / 2;

            _tachProcessor = new TachProcessor();

            _channelData = new double[_channelsEnabled, _bufferSize];
            // Circular buffers sized to capture the full history
            _triggerChBuff = new CircBuffer<double>( 2 * _samplesRequested);
            _syncChBuff = new CircBuffer<double>(2 * _samplesRequested);
            _refChBuff = new CircBuffer<double>(2 * _samplesRequested);

            if (_useAnalogOutput) {
                _aoTask.Control(TaskAction.Verify);
                _aoTask.Control(TaskAction.Commit);
            }

            _analogInReader.BeginReadMultiSample(_bufferSize, new AsyncCallback(OnDataReady), null);

            // IRIS_MA cameras get a 500 ms pause, five 100 ms sleeps, after reads begin and before
            // Running is reported.
            if( _isIrisMA ) {
                int ms_delay = 0;
                while( ms_delay < 500) {
                    ms_delay += 100;
                    System.Threading.Thread.Sleep(100);
                }
            }

            if ( _masd != null ) {
                _masd(ModalDaqAcqState.Running, false, 0);
            }

            // The waveform is written first, then the code waits three times the pre-trigger
            // duration before starting output. For example, 409 samples at 5120 Hz is about 80 ms,
            // and three times that rounds up to 240 ms.
            if (_useAnalogOutput) {
                _analogOutWriter.WriteMultiSample(false, _outputWaveform);
                System.Threading.Thread.Sleep((int)Math.Ceiling(_preTriggerSamples / _sampleRate * 1000 * 3));
                _aoTask.Start();
            }
            PostAcqMsg(AcqMessage.Started);
            
            return true;
        }

        private bool Stop() {
            // The tach count is read before the tasks stop. _masd is invoked below without a null
            // check, so SetDelegates must have been called first.
            _tachCount = myCounterReader.ReadSingleSampleUInt32();


            _aiTask.Stop();
            _digitalOutTask.Stop();
            _edgeCountTask.Stop();
            if ( _useAnalogOutput ) {
                _aoTask.Stop();
            }

            _masd(ModalDaqAcqState.Stopped, false, 0);
            return true;
        }

        /// <summary>
        /// Blocks the caller, polling every 50 ms, until OnDataReady marks completion or the
        /// acquirer asks to cancel. On a normal finish, each channel array holds the last
        /// pre-trigger plus requested samples. After a cancel, they keep the values from the
        /// previous run.
        /// </summary>
        public void AcquireData(IDaqAcquire da, bool operationalMode) {

            bool abort = false;
            _da = da;
            _operationalMode = operationalMode;
            Start();
            while( !_bAcqComplete ) {
                if( _da.DaqAcquireCancelRequested) {
                    abort = true;
                    _bAcqComplete = true;
                    PostAcqMsg(AcqMessage.Completed);
                }

                System.Threading.Thread.Sleep(50);
            }

            Stop();

            if ( !abort ) {
                _channel0 = _triggerChBuff.ReadLast(_preTriggerSamples + _samplesRequested);
                _channel1 = _syncChBuff.ReadLast(_preTriggerSamples + _samplesRequested);
                _channel2 = _refChBuff.ReadLast(_preTriggerSamples + _samplesRequested);
            }
        }

        /// <summary>
        /// Sets both flags, so the next OnDataReady treats its data as post-trigger and reports the
        /// trigger at that buffer's first sample.
        /// </summary>
        public void ForceTrigger() {
            _triggered = true;
            _operationalTrigger = true;
        }

        /// <summary>
        /// The order is force, sync, ref. All three are returned whenever more than one channel is
        /// enabled, and Init enables three.
        /// </summary>
        public List<double[]> GetData() {
            List<double[]> ret = new List<double[]>();
            ret.Add(_channel0);
            if (_channelsEnabled > 1) { 
                ret.Add(_channel1);
                ret.Add(_channel2);
            }
            return ret;
        }

        private void PostAcqMsg(AcqMessage msg) {
            if (_da != null) {
                _da.DaqAcquireProgress(msg);
            }
        }

        private void OnWaveformPlaybackComplete(IAsyncResult k) {
            Console.WriteLine("Playback Complete");
        }

        bool _haveFirstSamples;

        /// <summary>
        /// One step of the read chain. Before the trigger, it scans row 0 for the first value above
        /// the level and keeps the whole buffer, or only up to trigger plus request. After the
        /// trigger, it appends data until the requested post-trigger count is met, trimming the
        /// last buffer. It re-arms the next read unless acquisition is complete.
        /// </summary>
        private void OnDataReady(IAsyncResult k) {
            _channelData = _analogInReader.EndReadMultiSample(k);

            _bufferCount++;

            int samples = _channelData.GetLength(1);

            // Samples are counted before the early return, so a buffer arriving after completion
            // still adds to the total.
            _totalSamples += samples;
            int triggeredSample = 0;

            if (samples == 0 || _bAcqComplete ) {
                return;
            }

            // Operational mode forces a trigger once more than ten times the pre-trigger count has
            // been read; for example, a pre-trigger of 409 triggers after 4090 samples.
            if( _operationalTrigger && _totalSamples > _preTriggerSamples * 10) {
                _triggered = true;
            }

            if (!_triggered) {
                double[] data = _channelData.GetRow(0); 
                int keepSamples = samples;

                triggeredSample = Array.FindIndex(data, (x) => x > _triggerLevel);
                // FindIndex returns -1 when nothing crosses, and only indexes above 0 count as a
                // trigger.
                if (triggeredSample > 0) {
                    _triggered = true;
                    // Absolute sample index. For example, in the third 2048-sample buffer with a
                    // crossing at 100, it is 6144 - 2048 + 100 = 4196.
                    _triggeredSample = _totalSamples - samples + triggeredSample;

                    // Samples from the crossing to the end of the buffer count as post-trigger. If
                    // that already exceeds the request, the buffer is cut at trigger plus request.
                    _postTriggerSamples = samples - triggeredSample;
                    if (_postTriggerSamples > _samplesRequested) {
                        keepSamples = triggeredSample + _samplesRequested;
                        _postTriggerSamples = _samplesRequested;
                    }
                    _masd(ModalDaqAcqState.Running, true, _triggeredSample);

                    PostAcqMsg(AcqMessage.Triggered);
                }
                _triggerChBuff.Add(data.Take(keepSamples).ToArray());
                _refChBuff.Add(_channelData.GetRow(1).Take(keepSamples).ToArray());
                _syncChBuff.Add(_channelData.GetRow(2).Take(keepSamples).ToArray());
            }
            else {
                if( _operationalTrigger ) {
                    _operationalTrigger = false;
                    // A forced trigger is reported at the first sample of this buffer.
                    _masd(ModalDaqAcqState.Running, true, _totalSamples - samples);
                }
                int remainingSamples = _samplesRequested - _postTriggerSamples;

                // Final partial buffer: only the remaining count is copied from each row, using
                // one temporary array for all three rows.
                if(remainingSamples < samples) { 
                    // The frame clock stops as soon as the last needed buffer arrives.
                    _digitalOutTask.Stop();
                    double[] temp = new double[remainingSamples];
                    Array.Copy( _channelData.GetRow(0), temp, temp.Length);
                    _triggerChBuff.Add(temp);
                    Array.Copy(_channelData.GetRow(1), temp, temp.Length);
                    _refChBuff.Add(temp);
                    Array.Copy(_channelData.GetRow(2), temp, temp.Length);
                    _syncChBuff.Add(temp);
                    _postTriggerSamples += remainingSamples;
                    _extraSamples = samples - remainingSamples;
                }
                else {

                    _postTriggerSamples += samples;
                    if ( _postTriggerSamples >= _samplesRequested ) {
                        _digitalOutTask.Stop();
                        _extraSamples = samples - remainingSamples;
                    }
                    _triggerChBuff.Add(_channelData.GetRow(0));
                    _refChBuff.Add(_channelData.GetRow(1));
                    _syncChBuff.Add(_channelData.GetRow(2));
                }
            }

            // Completion reports DataComplete, lets the AcquireData poll loop exit, and starts no
            // further read.
            if ( _postTriggerSamples >= _samplesRequested ) {
                _masd(ModalDaqAcqState.DataComplete, false, 0);
                _bAcqComplete = true;
            }

            if (! _bAcqComplete) {
                _analogInReader.BeginReadMultiSample(_bufferSize, new AsyncCallback(OnDataReady), null);
            }
            else {
                PostAcqMsg(AcqMessage.Completed);
            }
        }

        public uint GetTachCount() {
            return _tachCount;
        }

        /// <summary>
        /// Looks for an exact match among the requested rates in the pairing table; any other rate
        /// returns 0.
        /// </summary>
        public double GetADCClockFrequency(double frameRate) {
            double adcFrequency = 0.0;

            for (int i = 0; i < _clockPairings.Count; i++) {
                if (frameRate.Equals(_clockPairings[i].RequestedFramerate)) {
                    adcFrequency = _clockPairings[i].AdcRate;
                }
            }

            return adcFrequency;
        }

        /// <summary>
        /// Shows any DAQmx error in a message box and releases the digital output task in either
        /// case.
        /// </summary>
        private void OnTaskDone(object sender, TaskDoneEventArgs e) {
            try {
                e.CheckForException();

                _digitalOutTask.Stop();
                _digitalOutTask.Dispose();
                _digitalOutTask = null;
            }
            catch (DaqException exception) {
                MessageBox.Show(exception.Message);

                _digitalOutTask.Stop();
                _digitalOutTask.Dispose();
                _digitalOutTask = null;
            }
        }

        AnalogWaveform<double>[] data;


        /// <summary>
        /// Acts only when the result's state is the running task. On a DAQmx error it shows the
        /// message and releases the AI task.
        /// </summary>
        private void AnalogInCallback(IAsyncResult ar) {
            try {
                if (runningTask != null && runningTask == ar.AsyncState) {
                    _digitalOutTask.Dispose();
                    data = _analogInReader.EndReadWaveform(ar);

                    Console.WriteLine("Read {0} samples", data[0].SampleCount);
                    double[] s = data[0].GetScaledData();
                }
            }
            catch (DaqException exception) {
                System.Windows.Forms.MessageBox.Show(exception.Message);
                runningTask = null;
                _aiTask.Dispose();
            }
        }

        /// <summary>
        /// Prepends the pre-trigger count of zeros, for example 409 zeros before the waveform.
        /// Configure must run first to set that count. Setting _useAnalogOutput makes the next
        /// Start configure, commit and play the output task.
        /// </summary>
        public int LoadOutputWaveform(double[] waveform) {
            // Pad the waveform with '0' as the acquisition is allowed to collect a minimum number of samples before the trigger occurs.

            double[] expanded = new double[_preTriggerSamples + waveform.Length];
            Array.Clear(expanded, 0, _preTriggerSamples);
            Array.Copy(waveform, 0, expanded, _preTriggerSamples, waveform.Length);
            _outputWaveform = expanded;

            _useAnalogOutput = true;
            return 0;
        }

        // Closest achievable ADC rate to the target rate
        public double ComputeActualAdcRate(double targetRate) {
            // Searches every divider and multiplier combination for fBase / (2 * divider *
            // multiplier) nearest the target, and on a tie keeps the first found. Each
            // multiplier's upper bound is exclusive. For example, divider 256 with multiplier 2
            // gives 13107200 / 1024 = 12800.
            double minError = double.PositiveInfinity;
            
            double fBase = 5.24288E+7 / 4.0;
            int[] clockDividerValues = new int[] { 256, 128, 64 };
            int[] freqMultiplyMinValues = new int[] { 2, 5, 9 };
            int[] freqMultiplyMaxValues = new int[] { 26, 25, 25 };

            int clockDividersCount = clockDividerValues.Length;
            int freqMultiplyMax;
            int clockDividerValue; // tClockDivider
            double error = double.PositiveInfinity;
            double ret = 0.0;

            //Iterate over all clock divider values
            for (int i = 0; i < clockDividersCount; i++) {
                int freqMultiplyMinValue = freqMultiplyMinValues[i];
                freqMultiplyMax = freqMultiplyMaxValues[i];

                clockDividerValue = clockDividerValues[i];
                for (int freqMultiply = freqMultiplyMinValue; freqMultiply < freqMultiplyMax; freqMultiply++) {
                    double testFrequency = fBase / (2 * clockDividerValue * freqMultiply);
                    error = Math.Abs(targetRate - testFrequency);
                    if (error < minError) {
                        ret = testFrequency;
                        minError = error;
                    }
                }

                // This checks the error left by the last multiplier tried for this divider, not
                // the best error found so far.
                if (error == 0.0) {
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Looks up the pairing for the requested rate stored by Init, so Init must have run with a
        /// supported rate.
        /// </summary>
        public double ActualFramerate {
            get {
                ClockPairing clockPairing = _clockPairings.Find(x => x.RequestedFramerate == _requestedFrameRate );
                return clockPairing.ActualFramerate;
            }
        }

        public double UpsampleFactor {
            get {
                ClockPairing clockPairing = _clockPairings.Find(x => x.RequestedFramerate == _requestedFrameRate);
                return clockPairing.UpsampleFactor;
            }
        }

        public double AdcSampleRate {
            get {
                ClockPairing clockPairing = _clockPairings.Find(x => x.RequestedFramerate == _requestedFrameRate);
                return clockPairing.AdcRate;
            }
        }

        public double TotalSamples {
            get {
                return _totalSamples;
            }
        }

        public int TriggeredSample {
            get {
                return _triggeredSample;
            }
        }

        public void Dispose() {
            if ( _aiTask != null ) {
                _aiTask.Dispose();
            }

            if ( _digitalOutTask != null ) {
                _digitalOutTask.Dispose();
            }

            if( _aoTask != null ) {
                _aoTask.Dispose();
            }
        }

        CICountEdgesActiveEdge edgeType;
        CICountEdgesCountDirection countDirection;

        double[] _outputWaveform;
        bool _useAnalogOutput;
        /// <summary>
        /// Set for each run by AcquireData. _operationalTrigger starts as a copy of it, and
        /// OnDataReady clears that copy once the forced trigger is reported.
        /// </summary>
        bool _operationalMode;
        bool _operationalTrigger;

        bool _isIrisMA;
    }
}
