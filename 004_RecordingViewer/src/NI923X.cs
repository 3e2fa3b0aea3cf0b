/*
 * Runs a triggered two-channel acquisition on an NI DAQmx device. Init creates an analog input
 * task with an IEPE force channel and an accelerometer channel, plus an analog output task;
 * Configure stores the acquisition parameters; AcquireData runs on a BackgroundWorker, starts both
 * tasks, polls until the run completes or is cancelled, then stops them and copies out the result
 * for GetData. Input reads are chained through OnDataReady, which buffers samples until channel 0
 * exceeds the trigger level and then counts post-trigger samples; output writes of zeros are
 * chained through OnBufferDone. The flag _bAcqComplete is shared: the callbacks and the cancel
 * path set it and the polling loop reads it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using NationalInstruments;
using NationalInstruments.DAQmx;
using Task = NationalInstruments.DAQmx.Task;

using static RecordingViewer.ModalRevised.DaqHardware;

namespace RecordingViewer
{
    /// <summary>
    /// One instance holds both tasks and all acquisition state, written both by the worker thread
    /// and by the asynchronous read and write callbacks.
    /// </summary>
    public class NI923X
    {
        private AnalogMultiChannelReader _reader;
        private AnalogMultiChannelWriter _writer;
        private Task _aiTask;
        private Task _aoTask;
        private Task _ioTask;

        // General settings
        private System.ComponentModel.BackgroundWorker _bw;
        private double _sampleRate;          // The Sample Rate (Hz)
        private int _samplesRequested;       // Samples per channel to acquire
        private int _bufferSize;             // Size of AI buffer per channel in samples    
        private int _bufferSizeOut;          // Size of AO buffer per channel in samples    
        private int _pretriggerSamples;      // Number of samples to retrieve before the trigger instant
        private double _triggerLevel;        // Trigger level
        private int _channelsEnabled;        // Number of active channels
        private int _sampleCount;            // Running total of samples acquired so far

        // Data
        private double[,] _channelData;      // Temporary storage of data during acquisition 
        private double[] _channel0;          // Acquired data for channel 0
        private double[] _channel1;          // Acquired data for channel 1

        // Trigger settings
        private bool _triggered;             // True once the trigger has happened
        private bool _bAcqComplete;          // True if the acquisition is complete
        /// <summary>
        /// Divides the trigger level in Configure and, multiplied by 1000, becomes channel 0's
        /// sensitivity in mV/N in Start.
        /// </summary>
        private double _hammerScale;
        private double _accelScale;          // V/g (Start sets the channel in mV/g)
        private double _frameRate;           // Synchronous framerate
        private uint _tachCount;             // Total tach pulses
        private readonly double _daqToFrameSyncRatio = 50.0;

        // Class modules
        private CircBuffer<double> _channel0Buff;
        /// <summary>
        /// Both buffers are created in Start with twice the requested sample count.
        /// </summary>
        private CircBuffer<double> _channel1Buff;
        private global::RecordingViewer.ModalRevised.TachProcessor _tachProcessor;
        private global::RecordingViewer.ModalRevised.ModalAcquisitionStateDelegate _masd;

        // Connections
        public NI923X()
        {
        }


        /// <summary>
        /// Must be called before AcquireData, because Start and OnDataReady invoke the delegate
        /// without a null check.
        /// </summary>
        public void SetDelegates(global::RecordingViewer.ModalRevised.ModalAcquisitionStateDelegate msad)
        {
            _masd = msad;
        }

        /// <summary>
        /// Returns false if any DAQmx call throws; fields assigned before the failure keep their
        /// values.
        /// </summary>
        public bool Init()
        {


            try
            {
                _aiTask = new Task();
                _reader = new AnalogMultiChannelReader(_aiTask.Stream);


                _aoTask = new Task();
                _writer = new AnalogMultiChannelWriter(_aoTask.Stream);


                // Channel 0 is the force (hammer) input that the trigger is detected on: range -5
                // to 5 N, 2.25 mV/N until Start replaces it, and internal excitation of 1/250 =
                // 0.004.
                _aiTask.AIChannels.CreateForceIepeChannel("ADC1/ai0", "ai0",//ai0 is Channel 1
                                                            AITerminalConfiguration.Pseudodifferential,
                                                            -5.0, 5.0,
                                                            AIForceUnits.Newtons,
                                                            2.25,
                                                            AIForceIepeSensorSensitivityUnits.MillivoltsPerNewton,
                                                            AIExcitationSource.Internal,
                                                            1.0 / 250.0);

                // Channel 1 is an accelerometer with range -5 to 5 g, 100 mV/g until Start
                // replaces it, and the same excitation; channel order sets the row order in each
                // read.
                _aiTask.AIChannels.CreateAccelerometerChannel("ADC1/ai1", "ai1",
                                                            AITerminalConfiguration.Pseudodifferential,
                                                            -5.0, 5.0,
                                                            100.0,
                                                            AIAccelerometerSensitivityUnits.MillivoltsPerG,
                                                            AIExcitationSource.Internal,
                                                            1.0 / 250.0,
                                                            AIAccelerationUnits.G);

                _channelsEnabled = 2;

                // A placeholder rate of 1000; Start reconfigures the clock with the configured
                // sample rate.
                _aiTask.Timing.ConfigureSampleClock("", 1000.0, SampleClockActiveEdge.Falling, SampleQuantityMode.ContinuousSamples);

                _bufferSize = 2048;          // Size of circular buffer used by NIDAQ internally (not max samples requested)
                _bufferSizeOut = 1024 * 16;

                // Committing here checks the configuration and reserves the hardware before any
                // acquisition starts.
                _aiTask.Control(TaskAction.Commit);
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The trigger level is divided by hammerScale, e.g. 10 / 0.05 = 200, and a zero
        /// hammerScale gives an infinite level rather than an exception. Pretrigger samples are
        /// truncated, e.g. 10% of 4096 gives 409.
        /// </summary>
        public bool Configure(double sampleRate, double frameRate, int samples, double triggerLevel, double pretriggerPct, double hammerScale, double accelScale)
        {

            _sampleRate = sampleRate;
            _samplesRequested = samples;
            _triggerLevel = triggerLevel / hammerScale;
            _pretriggerSamples = (int)((pretriggerPct / 100.0) * _samplesRequested);

            _triggered = false;
            _bAcqComplete = false;
            _hammerScale = hammerScale;
            _accelScale = accelScale;
            _frameRate = frameRate;

            _tachCount = 0;

            return true;
        }

        /// <summary>
        /// Resets the per-run flags and the sample count, applies the scales as mV sensitivities,
        /// and starts output before issuing the first input read.
        /// </summary>
        private bool Start()
        {
            _triggered = false;
            _bAcqComplete = false;
            _sampleCount = 0;

            // Initial setup
            _aiTask.AIChannels[0].ForceIepeSensorSensitivity = _hammerScale * 1000.0;
            _aiTask.AIChannels[1].AccelerometerSensitivity = _accelScale * 1000.0;

            _aiTask.Timing.ConfigureSampleClock("", _sampleRate, SampleClockActiveEdge.Falling, SampleQuantityMode.ContinuousSamples);

            // Verify makes the driver check the new clock settings, after which SampleClockRate
            // holds the rate the hardware accepted.
            _aiTask.Control(TaskAction.Verify);
            var samR = _aiTask.Timing.SampleClockRate;


            _tachProcessor = new ModalRevised.TachProcessor();

            _channelData = new double[_channelsEnabled, _bufferSize];
            _channel0Buff = new CircBuffer<double>(2 * _samplesRequested);          // Double capacity as this will save all data (whether triggered or not)
            _channel1Buff = new CircBuffer<double>(2 * _samplesRequested);

            StartOutputTest();
            _reader.BeginReadMultiSample(_bufferSize, OnDataReady, null);   // The first read starts the input task; OnDataReady queues the next


            // Tells the owner the run has started before the Started progress message is posted.
            _masd(ModalRevised.ModalAcqState.Running);

            PostAcqMsg(AcqMessage.Started);

            return true;
        }

        private bool Stop()
        {
            _aiTask.Stop();
            _aoTask.Stop();
            return true;
        }

        /// <summary>
        /// Blocks the worker thread, polling every 50 ms; on cancel it sets _bAcqComplete so the
        /// callbacks stop queueing further reads and writes, and the channel arrays keep their
        /// earlier values.
        /// </summary>
        public void AcquireData(BackgroundWorker bw)
        {
            bool bUserCancel = false;

            _bw = bw;                       // Needed for signalling from Callbacks

            // Start the DAQ thread and wait for it to acknowledge
            Start();

            // Keep the thread alive until either autostop (satisfied) or user cancel
            while (!_bAcqComplete)
            {
                if (bw.CancellationPending == true)
                {
                    bUserCancel = true;
                    _bAcqComplete = true;
                    PostAcqMsg(AcqMessage.Completed);
                }

                System.Threading.Thread.Sleep(50);  // Wait for async callbacks to happen
            }

            Stop();

            if (!bUserCancel)
            {
                // When the trigger block itself did not already exceed the request, the run ends
                // exactly _samplesRequested samples after the trigger, so the last 409 + 4096 =
                // 4505 samples hold 409 pretrigger and 4096 post-trigger samples, within the
                // buffer capacity of 8192.
                _channel0 = _channel0Buff.ReadLast(_pretriggerSamples + _samplesRequested);
                _channel1 = _channel1Buff.ReadLast(_pretriggerSamples + _samplesRequested);
            }
        }


        /// <summary>
        /// Channel 1 is added only when more than one channel is enabled; entries are null until a
        /// run finishes without being cancelled.
        /// </summary>
        public List<double[]> GetData()
        {
            var x = new List<double[]>();
            x.Add(_channel0);
            if (_channelsEnabled > 1)
                x.Add(_channel1);

            return x;
        }

        private void PostAcqMsg(AcqMessage msg)
        {
            // The enum value is sent as the progress percentage; the worker must have
            // WorkerReportsProgress set, or ReportProgress throws.
            _bw.ReportProgress((int)msg);
        }



        /************************************************************************************/

        int bufferCount = 0;
        /// <summary>
        /// Starts at zero, so the first logged interval is the whole Unix time in milliseconds.
        /// </summary>
        long _lastTime;
        /// <summary>
        /// Each finished write queues another buffer of zeros until the acquisition completes.
        /// Regeneration is disabled, so the output must be refilled continuously.
        /// </summary>
        private void OnBufferDone(IAsyncResult k)
        {
            try
            {
                _writer.EndWrite(k);
            }
            catch (DaqException)
            {
                // A DaqException from EndWrite ends the write chain without queueing another
                // buffer.
                return;
            }

            var now = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            Console.WriteLine("BufferDone {0} Time = {1}", bufferCount++, now - _lastTime);
            _lastTime = now;


            if (_bAcqComplete)
                return;

            // A new zero-filled buffer of one channel by 16384 samples is queued for each one that
            // completes.
            double[,] outputData = new double[1, _bufferSizeOut];
            _writer.BeginWriteMultiSample(false, outputData, OnBufferDone, null);

        }




        private void OnDataReady(IAsyncResult k)
        {
            // The result is indexed [channel, sample], so GetLength(1) is the number of samples
            // per channel in this block.
            _channelData = _reader.EndReadMultiSample(k);

            int numSamples = _channelData.GetLength(1);
            // An empty block, or a run that is already complete, returns without queueing another
            // read, which ends the chain.
            if (numSamples == 0 || _bAcqComplete)
                return;

            if (!_triggered)
            {
                // Before the trigger every block is kept, and the circular buffers retain the most
                // recent samples so that pretrigger data is available.
                var cd = _channelData.GetRow(0);
                Console.WriteLine("MAX = {0}", cd.Max());
                _channel0Buff.Add(cd);
                _channel1Buff.Add(_channelData.GetRow(1));

                // Only a sample after index 0 counts as a trigger; -1 means no sample exceeded the
                // level.
                int trigIdx = Array.FindIndex(cd, x => x > _triggerLevel);
                if (trigIdx > 0)
                {
                    _triggered = true;
                    // The samples from the trigger point to the end of the block count as
                    // post-trigger, e.g. a 2048-sample block with trigIdx 500 gives 1548.
                    _sampleCount = numSamples - trigIdx;
                    Console.WriteLine("{0} ({1})", _sampleCount, numSamples - trigIdx);

                    PostAcqMsg(AcqMessage.Triggered);           // Inform user
                }


            }
            else
            {
                int samplesRemaining = _samplesRequested - _sampleCount;

                // The last block is cut so the total lands exactly on the request, e.g. 4096 -
                // 3596 = 500 samples kept out of 2048.
                if (samplesRemaining < numSamples)
                {
                    double[] c0 = new double[samplesRemaining];
                    Array.Copy(_channelData.GetRow(0), c0, c0.Length);
                    _channel0Buff.Add(c0);

                    Array.Copy(_channelData.GetRow(1), c0, c0.Length);
                    _channel1Buff.Add(c0);

                    _sampleCount += samplesRemaining;
                    Console.WriteLine("{0} ({1})", _sampleCount, samplesRemaining);
                }
                else
                {
                    _channel0Buff.Add(_channelData.GetRow(0));
                    _channel1Buff.Add(_channelData.GetRow(1));
                    _sampleCount += numSamples;
                    Console.WriteLine("{0} ({1})", _sampleCount, numSamples);
                }
            }

            // Can already be true in the trigger block when its tail holds at least the requested
            // count.
            if (_sampleCount >= _samplesRequested)
            {
                _masd(ModalRevised.ModalAcqState.Complete);
                _bAcqComplete = true;
                Console.WriteLine("Complete");
            }

            if (!_bAcqComplete)
            {
                // Each read queues the next one while the run continues, which keeps input flowing
                // until completion.
                _reader.BeginReadMultiSample(_bufferSize, OnDataReady, null);
            }
            else
                PostAcqMsg(AcqMessage.Completed);                       // We're done, so close things down

        }

        public uint GetTachCount()
        {
            // The count is reset only by Configure.
            return _tachCount;
        }

        /// <summary>
        /// Creates the AO channel on the first call. The initial write primes the buffer before the task
        /// starts, and the asynchronous write begins the refill chain.
        /// </summary>
        public void StartOutputTest()
        {
            // The output channel is created only once because the task persists across runs; its
            // range is 0 to 3.3 V.
            if (_aoTask.AOChannels.Count == 0)
                _aoTask.AOChannels.CreateVoltageChannel("DAC1/ao0", "ao0", 0.0, 3.3, AOVoltageUnits.Volts);

            _aoTask.Timing.ConfigureSampleClock("", _sampleRate, SampleClockActiveEdge.Falling, SampleQuantityMode.ContinuousSamples);

            _aoTask.Control(TaskAction.Verify);

            // With regeneration disabled the device cannot replay old data, so the 16384-sample
            // buffer must be refilled by the write chain.
            _aoTask.Stream.WriteRegenerationMode = WriteRegenerationMode.DoNotAllowRegeneration;
            _aoTask.Stream.ConfigureOutputBuffer(_bufferSizeOut);
            var samR = _aoTask.Timing.SampleClockRate;


            _aoTask.Control(TaskAction.Commit);
            double[,] outputData = new double[1, _bufferSizeOut];

            // This synchronous write gives the buffer data before Start; with regeneration
            // disabled, the task needs data before it starts.
            _writer.WriteMultiSample(false, outputData);


            // Queues a second buffer asynchronously; OnBufferDone then keeps queueing more until
            // the run completes.
            _writer.BeginWriteMultiSample(false, outputData, OnBufferDone, null);

            _aoTask.Start();
        }


    }
}
