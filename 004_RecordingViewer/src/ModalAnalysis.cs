using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

using FlyCapture2Managed;
using ImageAccess;

using OpenLayers.Base;

using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;

using RecordingViewer.Modal;

using QUAVIREX_PointGrey_Acquisition;

using Path = System.IO.Path;

namespace RecordingViewer
{
    public partial class ModalAnalysis   : Form
    {
        #region Private members

        /// <summary>
        /// Handles to the first DAQ device and its analog input, analog output and
        /// simultaneous-start subsystems; InitDaqPreSettle and LoadDeviceConfig fill the first
        /// three, and StartProcessing fills simstartSS.
        /// </summary>
        private Device       masterDevice;
        private AnalogInputSubsystem  ainSS;
        private AnalogOutputSubsystem aoutSS;
        private SimultaneousStart     simstartSS;

        /// <summary>
        /// deviceMgr is fetched once at construction; InitDaqPreSettle and LoadDeviceConfig both
        /// take the first device name it lists.
        /// </summary>
        private DeviceMgr           deviceMgr = DeviceMgr.Get();
        /// <summary>
        /// StartProcessing sets _isActive after a successful simultaneous start, and StopProcessing
        /// clears it; buttonStart_Click uses it to choose between starting and stopping.
        /// </summary>
        private bool                _isActive;
        /// <summary>
        /// Each start creates and queues _numBuffers input buffers; HandleBufferDone requeues them
        /// while the frame gate stays open, so the same four buffers cycle through the run.
        /// </summary>
        private readonly int        _numBuffers = 4;
        private readonly int        _analog_input_chans = 3;
        /// <summary>
        /// _enabledChans must equal the length of the input channel list that LoadDeviceConfig
        /// builds: three analog channels plus the two added by number (4 and 7). Buffers are sized
        /// BufferSize * _enabledChans, and HandleBufferDone divides ValidSamples by it.
        /// </summary>
        private readonly int        _enabledChans  = 5;
        /// <summary>
        /// _maxSampleRate * _maxTime sizes each channel ring buffer (51200 * 5 = 256000 samples,
        /// doubled to 512000 in the constructor); _maxSampleRate also caps the output clock in
        /// LoadDeviceConfig.
        /// </summary>
        private readonly int        _maxSampleRate = 51200;
        private readonly int        _maxTime       = 5; // 5 sec
        /// <summary>
        /// MAX_CAMERAS caps DiscoverCameras. With three cameras on the bus, only bus indexes 0 and
        /// 1 are connected.
        /// </summary>
        private readonly uint       MAX_CAMERAS = 2;
        /// <summary>
        /// _divider is the number of output clock samples per frame-sync cycle, so a 120 Hz frame
        /// sync runs the output clock at 12000 Hz.
        /// </summary>
        private readonly int        _divider = 100;

        private OlBuffer[]          masterDaqBuffers;
        private OlBuffer            outputBuffer;
        private int                 _buffersPassed;
        private double              _last_average;
        private bool                bSettled;
        /// <summary>
        /// _samplesPerChannel is the length of the output waveform. SetWaveFreq writes it, and
        /// LoadDeviceConfig and StartProcessing size the output buffer from it, so SetWaveFreq has
        /// to run first.
        /// </summary>
        private int                 _samplesPerChannel;
        private double[]            _outputSignal;
        /// <summary>
        /// SetConfiguration sets _pretriggerSamples and _samplesRequested; _samplesRequested is the
        /// count FlattenData reads back from every channel ring buffer.
        /// </summary>
        private int                 _pretriggerSamples;
        private int                 _samplesRequested;
        /// <summary>
        /// StartProcessing clears _inhibitOutput; while it is false, HandleOutBufferDone requeues
        /// each finished output buffer.
        /// </summary>
        private bool                _inhibitOutput;
        private bool                _outputClockDone;
        private int                 _averagesRemain;
        private int                 _averagesCompleted;

         /// <summary>
         /// _saveDirName and _saveFilePrefix build both the image file path in AcquisitionComplete
         /// and the .mdl path in UpdateDisplayedFilename; dirChange_Click and the name box change
         /// them.
         /// </summary>
         private string              _saveDirName;
         private string              _saveFilePrefix;
        /// <summary>
        /// _isReady stays false until ImageAvailable has shown a first still. GrabLoop pushes run
        /// frames into circFrameBuffer only after that.
        /// </summary>
        private bool                _isReady;

        /// <summary>
        /// _fullImageLeft and _fullImageRight hold 8-bit bitmaps of the latest still from camera 0
        /// and camera 1. ComputeDisplacement cuts its reference patches from whichever one
        /// _showLeftImage selects.
        /// </summary>
        private ImageControl        _imageControl;
        private Bitmap              _fullImageLeft;
        private Bitmap              _fullImageRight;

        private bool                 _showLeftImage;

        /// <summary>
        /// HandleBufferDone fills the per-channel ring buffers. Ch0 to Ch2 hold analog volts, Ch4
        /// holds the tach channel and Ch7 the frame-sync channel, named after the device channel
        /// numbers LoadDeviceConfig adds.
        /// </summary>
        private List<TachTimes>      tachTimesList;
        private CircBuffer<double>   circBufferCh0;
        private CircBuffer<double>   circBufferCh1;
        private CircBuffer<double>   circBufferCh2;
        private CircBuffer<uint>     circBufferCh4;
        private CircBuffer<uint>     circBufferCh7;

        /// <summary>
        /// circFrameBuffer holds the camera-0 frames captured during a run. SetConfiguration
        /// reallocates it at twice the expected frame count, and SaveFrameBufferToFile releases it.
        /// </summary>
        private CircBuffer<LightweightImage> circFrameBuffer;
   
        /// <summary>
        /// modalDaq carries the grid and numeric settings that GetCurrentUserConfig copies in and
        /// LoadDeviceConfig applies to the device.
        /// </summary>
        private ModalDaqProperties    modalDaq;

        public  FlyCapture2Managed.ManagedCamera    _camera;
        /// <summary>
        /// _cameraArray holds the connected cameras in bus index order, as DiscoverCameras
        /// connected them.
        /// </summary>
        public  FlyCapture2Managed.ManagedCamera[] _cameraArray;
        public  FlyCapture2Managed.ManagedBusManager m_busMgr;

        private ManagedMELREMEXGuid     _selCamera;
        /// <summary>
        /// Each InitCamera call replaces _cameraProps and _recProps, so after the constructor's
        /// loop they describe the last camera initialized; ImageAvailable and SaveFrameBufferToFile
        /// read them.
        /// </summary>
        private PointGreyCameraProperties _cameraProps;

        private RecordingProperties  _recProps;

        private float                _focalLength;
        private double               _distance;
        private QUAVIREX.Common.enDistanceUnits _distanceUnits;
        
        private string                _filename;
        private ImageFileAccess       _imageFileAccess_In;
        private QUAVIREX.Common.enFrameOrientation _frameOrientation;
        private LorraRex.QUAVIREX_log    _logger;

        /// <summary>
        /// m_grabImages gates GrabLoop. InitializeFeed sets it after StartCapture; while it is
        /// false the loop only sleeps.
        /// </summary>
        private bool                 m_grabImages;
        private BackgroundWorker     m_grabThread;
        private ManagedImage         m_rawImage;
        /// <summary>
        /// m_rawImages holds one receive image per camera, indexed like _cameraArray. GrabLoop
        /// copies each one out before the next retrieve reuses it.
        /// </summary>
        private ManagedImage[]       m_rawImages;
        /// <summary>
        /// _frameCount counts the camera-0 frames pushed into circFrameBuffer, and _tachCount
        /// counts the tach samples seen by HandleBufferDone. SaveFrameBufferToFile uses their
        /// difference to align frames with tach pulses.
        /// </summary>
        private uint                 _frameCount;
        private uint                 _tachCount;
        
        private Thread               _liveFeedThread;
        private LorraRex.ThreadControlBlock _liveFeedThreadCtl;

        /// <summary>
        /// AcqDoneEvent is static, so every instance of this form shares it. HandleIOComplete sets
        /// it, and the waiter thread started by SetConfiguration blocks on it; an AutoResetEvent
        /// releases one waiting thread per Set.
        /// </summary>
        private static AutoResetEvent          AcqDoneEvent = new AutoResetEvent(false);
        private        List<double[]>          _dispX = new List<double[]>();
        private        List<double[]>          _dispY = new List<double[]>();    
        private        PointF[]                _refInputFeaturesArray;
        private        DispCalcs               _dispCalcs;
        private        Point                   _roiPntNew;
        private        double[]                _amplitudeX;
        private        double[]                _amplitudeY;

        private        double[]                _displacementResampled;
        private        double[]                _tachTimerPhase;
        private        Image<Rgb, Byte>[]      _comparisonROIs;
       
        /// <summary>
        /// SetConfiguration captures these rates after LoadDeviceConfig has written the
        /// device-adjusted values back into the controls. They go into the plot and the saved .mdl
        /// file.
        /// </summary>
        private        double                  _frameSyncRate;
        private        double                  _daqAcqRate;

        /// <summary>
        /// CaptureSingleImage sets _captureSingleImage; GrabLoop clears it once every camera's
        /// frame for that trigger has been copied, or when a frame arrives empty.
        /// </summary>
        private bool                 _captureSingleImage = false;

        /// <summary>
        /// _currentROIs is the list last passed to OnROIDefined. ComputeDisplacement walks it in
        /// order, so ROI i becomes sensor i in the plot record and the .mdl file.
        /// </summary>
        private        List<Roi>               _currentROIs;
        private        uint                    _camerasFound;
        private TextAnnotation                 _ta;
        
        /// <summary>
        /// FlattenData sets these flattened copies of the last run's channels. The plot record in
        /// AcquisitionComplete and buttonSaveData_Click use them.
        /// </summary>
        private        double[]                _channel0;
        private        double[]                _channel1;
        private        double[]                _channel2;
        private        double[]                _channelFrameSync;
        private        uint[]                  _channelTach;
        
        /// <summary>
        /// When HandleBufferDone sets _frameGateEnabled, GrabLoop stops adding frames and the DAQ
        /// is stopped; StartProcessing clears it for the next run.
        /// </summary>
        private bool                       _frameGateEnabled = false;

        private ModalPlotDlgOld            _modalPlotDlg;

        #endregion

        #region Native Function Imports
        [DllImport("Calculations.dll", EntryPoint = "MKLCreateDescriptor", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MKLCreateDescriptor(int count);

        /// <summary>
        /// Native forward FFT that Execute calls with pointers to fixed complex input and output
        /// arrays.
        /// </summary>
        [DllImport("Calculations.dll", EntryPoint = "MKLExecuteFFT_Forward", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe int MKLExecuteFFT_Forward(MKL_Complex8* input, MKL_Complex8* output);

        [DllImport("CalculationsOptimized.dll", EntryPoint = "Resample", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe bool Resample(int inRate, int outRate, float* pIn, int samplesIn, float* pOut);
        #endregion
        
        #region Private enumerations

        /// <summary>
        /// SetButtonState maps each RunState value to a look and enabled state for the Start
        /// button.
        /// </summary>
        public enum RunState
        {
            Stopped,
            Armed,
            Triggered,
            Disabled
        }

        /// <summary>
        /// ChannelId values index ainSS.ChannelList, not device channel numbers: AI3 is list entry
        /// 3, which LoadDeviceConfig fills with device channel 4, and AI3 + 1 is entry 4, channel
        /// 7. LoadDeviceConfig also uses AI0 to pick output channel 0.
        /// </summary>
        private enum ChannelId          { AI0, AI1, AI2, AI3 }
        /// <summary>
        /// GridCol follows the column order of dataGridView1: Channel, Enable, IEPE, Gain,
        /// Coupling.
        /// </summary>
        private enum GridCol            { Channel, Enable, IEPE, Gain, Coupling }
        /// <summary>
        /// WavegenType selects the waveform in GenerateOutputSignal; LoadDeviceConfig uses TTLClock
        /// for the frame-sync output.
        /// </summary>
        private enum WavegenType        { Sine, Ramp, Square, TTLClock  }
        #endregion

        #region Form methods

        // Constructor
        
        public ModalAnalysis(LorraRex.QUAVIREX_log logger)
        {
            // InitDaqPreSettle runs before InitializeComponent and touches only the DAQ. With no
            // device it returns false and construction goes on, leaving ainSS unset.
            InitDaqPreSettle();

            _modalPlotDlg = new ModalPlotDlgOld();
            double[] visibleImageNeeded = new double[18000];
            Array.Clear(visibleImageNeeded, 0, visibleImageNeeded.Length);
            visibleImageNeeded[1]  = 0.5;
            visibleImageNeeded[2]  = 1;
            visibleImageNeeded[3]  = 0.5;

            CircBuffer<double> cbtest = new CircBuffer<double>(10);
            _isReady = false;
            _showLeftImage = true;

            // Shown fires after the form is first displayed, and its handler clicks Capture to
            // fetch the first still.
            Load += ModalAnalysis_Load;
            Shown += ModalAnalysis_Shown;
            _saveDirName = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Recordings");
            _saveFilePrefix = "Impact";
            _logger = logger;
            InitializeComponent();
            // numSamplesPerBuffer also has config_ValueChanged attached from InitializeComponent,
            // so one change to it runs ConfigChanged twice; the other three run it once. Each call
            // disables the Start button.
            numSamplesPerBuffer.ValueChanged      += config_ValueChanged;
            numPretrigger.ValueChanged            += config_ValueChanged;
            numSampleRate.ValueChanged            += config_ValueChanged;
            numTriggerLvl.ValueChanged            += config_ValueChanged;
            // The form sees key presses before its controls because KeyPreview is set, so space
            // reaches ModalAnalysis_KeyPress from any control.
            KeyPress += new KeyPressEventHandler(ModalAnalysis_KeyPress);
            // InitDataGrid fills rows of the grid created by InitializeComponent, so it has to
            // come after it.
            InitDataGrid();
            modalDaq = new ModalDaqProperties();

            int analogBufferSize = _maxSampleRate * _maxTime;
            // Ring buffers hold twice the maximum acquisition length.
            circBufferCh0 = new CircBuffer<double>(2 * analogBufferSize);
            circBufferCh1 = new CircBuffer<double>(2 * analogBufferSize);
            circBufferCh2 = new CircBuffer<double>(2 * analogBufferSize);
            circBufferCh4 = new CircBuffer<uint>(2 * analogBufferSize);
            circBufferCh7 = new CircBuffer<uint>(2 * analogBufferSize);
            tachTimesList = new List<TachTimes>();

            // The image control calls OnROIDefined when a region is finished. The
            // annotation-changed handler opens the plot for a clicked ROI, and RoiColors gives the
            // control seven colors for drawing ROIs.
            _imageControl    = new ImageControl(_logger, OnROIDefined, null, string.Empty, false);
            _imageControl.AllowAnnotations         = true;
            _imageControl.AllowGrid(true);
            _imageControl.Dock = DockStyle.Fill;
            _imageControl.AnnotationContainer.ActiveAnnotationChanged += AnnotationContainer_ActiveAnnotationChanged;
            List<Color> includedColors = new List<Color>();
            includedColors.Add(Color.Red);
            includedColors.Add(Color.Blue);
            includedColors.Add(Color.Green);
            includedColors.Add(Color.Orange);
            includedColors.Add(Color.Yellow);
            includedColors.Add(Color.Pink);
            includedColors.Add(Color.Purple);

            _imageControl.RoiColors = includedColors;
            _imageControl.EnableROI(enROIMode.Rectangle, true);
            panelImageControlLeft.Controls.Add(_imageControl);

            _dispCalcs = new DispCalcs();
            _currentROIs = new List<Roi>();
            // The prefix is written into the box before TextChanged is attached, so this
            // assignment does not run TbFilename_TextChanged; the path is then built once
            // explicitly.
            tbFilename.Text = _saveFilePrefix;
            tbFilename.TextChanged += TbFilename_TextChanged;
            numericMeasID.ValueChanged += NumericMeasID_ValueChanged;
            UpdateDisplayedFilename();
            // InitCamera configures each discovered camera, and InitializeFeed then puts it into
            // triggered capture. The first InitializeFeed call also starts the single grab loop
            // that serves all cameras.
            _camerasFound = DiscoverCameras();

            for (uint i = 0; i < _camerasFound; i++)
            {
                InitCamera((int) i, _cameraArray[i]);
                //Start Recording
                InitializeFeed(_cameraArray[i], false);
            }
            ModalPlotDlgOld pdlg = new ModalPlotDlgOld();

        }

        /// <summary>
        /// Space anywhere on the form clicks Start through PerformClick, which raises Click only
        /// when the button can be selected. SetButtonState enables Start only in the Stopped state.
        /// </summary>
        private void ModalAnalysis_KeyPress(object? sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ' ')
            {
                e.Handled = true;
                buttonStart.PerformClick();
            }
        }

        private void ButtonStart_KeyPress(object? sender, KeyPressEventArgs e)
        {
               if (e.KeyChar == ' ')
               {
                  // Mark as handled to prevent the button from "clicking" on its own
                     e.Handled = true;
               }
         }

        /// <summary>
        /// The first still capture starts as soon as the form is shown, and its image arrives
        /// through ImageAvailable.
        /// </summary>
        private void ModalAnalysis_Shown(object? sender, EventArgs e)
        {
            btnGrab.PerformClick();
        }

        /// <summary>
        /// Each SetConfiguration call starts a new waiter thread. It blocks on AcqDoneEvent until
        /// HandleIOComplete signals the end of a run.
        /// </summary>
        private void ThreadStart()
        {
            Thread th1 = new Thread(ThreadProc) { Name = "Thread_" + 0.ToString() };
            th1.Start();
        }

        /// <summary>
        /// Runs on the waiter thread, not the UI thread, which is why AcquisitionComplete marshals
        /// its UI work with Invoke and BeginInvoke. After the signal it pauses 100 ms before
        /// AcquisitionComplete flattens the ring buffers.
        /// </summary>
        private void ThreadProc()
        {
            string thread_name = System.Threading.Thread.CurrentThread.Name;
            Console.WriteLine(thread_name + " starts and calls WaitOne()");
            AcqDoneEvent.WaitOne();
            Console.WriteLine("Got Signal");
            System.Threading.Thread.Sleep(100);
            AcquisitionComplete();
            Console.WriteLine(thread_name + " Realeased.");
        }

        private void ModalAnalysis_Load(object? sender, EventArgs e)
        {
        }

        /// <summary>
        /// Drops the first three characters of the annotation name and parses the rest as an
        /// integer, so a name with '12' after three leading characters gives 12. A name shorter
        /// than three characters, or one whose tail is not a number, throws.
        /// </summary>
        private int RoiNameToIndex(string roiName)
        {
            return Convert.ToInt32(roiName.Remove(0, 3));
        }

        /// <summary>
        /// Sets the plot's zero-based sensor index, refreshes the dialog's selection combos and
        /// redraws the plot.
        /// </summary>
        private void DisplayPlotData(int roiIdx)
        {
            _modalPlotDlg.ModalPlot.SensorIndex = roiIdx;
            _modalPlotDlg.UpdateCombos();
            _modalPlotDlg.DrawPlot();
        }

        /// <summary>
        /// Annotations still being drawn are ignored. A finished one is locked so its points and
        /// anchor cannot move, and its one-based name number becomes a zero-based sensor index, so
        /// number 3 shows sensor 2; a number of 0 or less shows nothing.
        /// </summary>
        private void AnnotationContainer_ActiveAnnotationChanged(object sender, Annotation annot)
        {
            if (annot != null && !annot.Creating)
            {
                annot.LockPoints = annot.LockAnchor = true;
                int roiNum = RoiNameToIndex(annot.Name);
                if (roiNum > 0)
                {
                    DisplayPlotData(roiNum - 1);
                }
            }

        }

        /// <summary>
        /// The flag is set before the triggers fire, because GrabLoop checks it while copying the
        /// frames each software trigger produces. It reports the set of images once the last
        /// camera's frame is in.
        /// </summary>
        private void CaptureSingleImage()
        {
            _captureSingleImage = true;
            for (uint i = 0; i < _cameraArray.Count(); i++)
            {
                _cameraArray[i].FireSoftwareTrigger(false); 
            }
        }

        private void NumericMeasID_ValueChanged(object? sender, EventArgs e)
        {
            UpdateDisplayedFilename();
        }

        /// <summary>
        /// The name box sets the prefix for both the .mdl path shown below and the image file that
        /// AcquisitionComplete writes.
        /// </summary>
        private void TbFilename_TextChanged(object? sender, EventArgs e)
        {
            _saveFilePrefix = tbFilename.Text;
            UpdateDisplayedFilename();
        }

        /// <summary>
        /// Fills four rows AI0 to AI3. AI0 and AI1 are enabled with IEPE and AC coupling, AI2 and
        /// AI3 are off with DC coupling, and all rows use gain '1'. GetCurrentUserConfig reads back
        /// only rows 0 to 2. The change handlers are attached last, so these defaults do not run
        /// ConfigChanged.
        /// </summary>
        public void InitDataGrid()
        {
            dataGridView1.Rows.Add("AI0");
            dataGridView1.Rows.Add("AI1");
            dataGridView1.Rows.Add("AI2");
            dataGridView1.Rows.Add("AI3");
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.AllowUserToAddRows = false;

            dataGridView1.Rows[0].Cells[1].Value = 1;
            dataGridView1.Rows[1].Cells[1].Value = 1;
            dataGridView1.Rows[2].Cells[1].Value = 0;
            dataGridView1.Rows[3].Cells[1].Value = 0;

            dataGridView1.Rows[0].Cells[2].Value = 1;
            dataGridView1.Rows[1].Cells[2].Value = 1;
            dataGridView1.Rows[2].Cells[2].Value = 0;
            dataGridView1.Rows[3].Cells[2].Value = 0;

            // Gain cells hold strings matching the combo items '1' and '10'; ConfigChanged and
            // GetCurrentUserConfig compare them against "1".
            dataGridView1.Rows[0].Cells[3].Value = "1";
            dataGridView1.Rows[1].Cells[3].Value = "1";
            dataGridView1.Rows[2].Cells[3].Value = "1";
            dataGridView1.Rows[3].Cells[3].Value = "1";

            dataGridView1.Rows[0].Cells[4].Value = "AC";
            dataGridView1.Rows[1].Cells[4].Value = "AC";
            dataGridView1.Rows[2].Cells[4].Value = "DC";
            dataGridView1.Rows[3].Cells[4].Value = "DC";

            dataGridView1.CellValueChanged += DataGridView1_CellValueChanged;
            dataGridView1.CurrentCellDirtyStateChanged += DataGridView1_CurrentCellDirtyStateChanged;
        }

        /// <summary>
        /// Asks the bus manager how many cameras are present, caps the count at MAX_CAMERAS and
        /// connects one ManagedCamera per bus index, in index order. The returned count sets the
        /// size of every later per-camera loop and of m_rawImages.
        /// </summary>
        public uint DiscoverCameras()
        {

            uint _camerasFound = 0;
            m_busMgr = new ManagedBusManager();
            _camerasFound = m_busMgr.GetNumOfCameras();

            if (_camerasFound > MAX_CAMERAS)
            {
                _camerasFound = MAX_CAMERAS;
            }

            // Create array of cameras
            _cameraArray = new ManagedCamera[_camerasFound];
            for (uint i = 0; i < _camerasFound; i++)
            {
                // Create camera object and connect
                _cameraArray[i] = new ManagedCamera();
                ManagedMELREMEXGuid guid = m_busMgr.GetCameraFromIndex(i);

                // Connect to a camera
                _cameraArray[i].Connect(guid);
            }
            return _camerasFound;
        }

        /// <summary>
        /// Puts one camera into a known state: RAW12 in Format7 mode 7, auto exposure off, frame
        /// rate on and manual, gain and shutter manual with the shutter clamped to its maximum, and
        /// trigger mode off. It then snapshots the result into _cameraProps and _recProps and
        /// reallocates the raw receive images. InitializeFeed later turns trigger mode back on for
        /// capture.
        /// </summary>
        public void InitCamera(int camIdx, ManagedCamera _camera)
        {

            // resetCameraProperties stays false here, so the format is rewritten only when pixel
            // format or mode differ, and gain is only switched to manual, not zeroed.
            bool resetCameraProperties = false;
            CameraInfo camInfo = _camera.GetCameraInfo();
            ManagedCamera myCam = _camera;
            Format7ImageSettings f7Settings;
            f7Settings = new Format7ImageSettings();
            uint packetSize = 0;
            float percentage = 0;

            myCam.GetFormat7Configuration(f7Settings, ref packetSize, ref percentage);
            
            // Get current configuration--insure camera is in Format 7 mode (mode 7).
            QUAVIREX.Common.enImageFormat format = QUAVIREX.Common.enImageFormat.RAW12;
            // With format fixed to RAW12, these conditionals pick Raw12 pixels and Mode7.
            PixelFormat pixFormat = (format == QUAVIREX.Common.enImageFormat.RAW12 ? PixelFormat.PixelFormatRaw12 : PixelFormat.PixelFormatRaw8);
            Mode expectedFormat7Mode = (format == QUAVIREX.Common.enImageFormat.RAW12 ? Mode.Mode7 : Mode.Mode0);
            
            if (((f7Settings.pixelFormat != pixFormat) ||
                (f7Settings.mode != expectedFormat7Mode)) ||
                (resetCameraProperties))
            {
                f7Settings.pixelFormat = pixFormat;
                f7Settings.mode = expectedFormat7Mode;
                bool settingsAreValid = false;

                Format7PacketInfo packetInfo = new Format7PacketInfo();
                // A validation failure is reported in a message box but does not end the method.
                // The configuration is written only when settingsAreValid came back true, using
                // the packet size the camera recommended.
                try
                {
                    // Validate the settings to make sure they are valid.
                    packetInfo = myCam.ValidateFormat7Settings(f7Settings, ref settingsAreValid);
                }

                catch (FC2Exception ex)
                {
                    ex.Dispose();
                    MessageBox.Show("Error setting camera properties.  Packet information is invalid.");
                }

                if (settingsAreValid == true)
                {
                    myCam.SetFormat7Configuration(f7Settings, packetInfo.recommendedBytesPerPacket);
                }

            }

            // Each property is read, changed only if it differs from the wanted state, and written
            // back, so a camera already in that state receives no writes.
            CameraProperty myCamProp = myCam.GetProperty(PropertyType.AutoExposure);
            if (myCamProp.onOff == true)
            {
                // Turn off auto exposure.
                myCamProp.onOff = false;
                myCam.SetProperty(myCamProp);
            }

            // Frame rate property must be on and in manual mode.
            CameraProperty frameRateProp = myCam.GetProperty(PropertyType.FrameRate);
            if (frameRateProp.onOff == false)
            {
                frameRateProp.onOff = true;
                myCam.SetProperty(frameRateProp);
            }

            if (frameRateProp.autoManualMode == true)
            {
                frameRateProp.autoManualMode = false;
                myCam.SetProperty(frameRateProp);
            }

            CameraPropertyInfo propFrameRateInfo = myCam.GetPropertyInfo(PropertyType.FrameRate);

            CameraProperty gainProp = myCam.GetProperty(PropertyType.Gain);
            if (gainProp.autoManualMode | resetCameraProperties)
            {
                if (gainProp.autoManualMode)
                {
                    gainProp.autoManualMode = false;
                }
                if (resetCameraProperties)
                {
                    gainProp.absValue = 0;
                }
                myCam.SetProperty(gainProp);
            }

            CameraPropertyInfo propGainInfo = myCam.GetPropertyInfo(PropertyType.Gain);

            CameraProperty shutterProp = myCam.GetProperty(PropertyType.Shutter);
            if (shutterProp.autoManualMode == true)
            {
                shutterProp.autoManualMode = false;
                myCam.SetProperty(shutterProp);
            }
            
            CameraPropertyInfo propShutterInfo = myCam.GetPropertyInfo(PropertyType.Shutter);
            // A shutter value above what the camera allows is clamped to absMax; for example, 40
            // with a maximum of 32 becomes 32.
            if (shutterProp.absValue > propShutterInfo.absMax)
            {
                shutterProp.absValue = propShutterInfo.absMax;
                myCam.SetProperty(shutterProp);
            }

            TriggerModeInfo pTriggerModeInfo = myCam.GetTriggerModeInfo();
            TriggerMode pTriggerMode = myCam.GetTriggerMode();

            // Trigger fields are changed one at a time, each with its own write. The trigger mode
            // property is then switched off, and it stays off until InitializeFeed turns it on.
            if (pTriggerModeInfo.present == true)
            {
                if (pTriggerMode.onOff == true)
                {
                    pTriggerMode.onOff = false;
                    myCam.SetTriggerMode(pTriggerMode);
                }
                if (pTriggerMode.mode != 0)
                {
                    pTriggerMode.mode = 0;
                    myCam.SetTriggerMode(pTriggerMode);
                }
                if (pTriggerMode.source != 3)
                {
                    pTriggerMode.source = 3;
                    myCam.SetTriggerMode(pTriggerMode);
                }
                if (pTriggerMode.polarity != 1)
                {
                    pTriggerMode.polarity = 1;
                    myCam.SetTriggerMode(pTriggerMode);
                }

                // Turn off the trigger mode property
                CameraProperty propTriggerMode = myCam.GetProperty(PropertyType.TriggerMode);
                propTriggerMode.onOff = false;
                myCam.SetProperty(propTriggerMode);
            }

            bool settingsAreValid2 = false;
            // The mode-7 Format7 limits (maximum size and step sizes) go into _cameraProps below,
            // next to the current geometry and offsets.
            Format7Info formatInfo = myCam.GetFormat7Info(Mode.Mode7, ref settingsAreValid2);

            // Save current camera settings to private camera properties.
            _cameraProps = new PointGreyCameraProperties(camIdx,
                                                        -1,
                                                         frameRateProp.absValue,
                                                         propFrameRateInfo,
                                                         shutterProp.absValue,
                                                        propShutterInfo,
                                                        gainProp.absValue,
                                                        propGainInfo,
                                                        (UInt16) f7Settings.width, (UInt16) f7Settings.height,
                                                        (UInt16) f7Settings.offsetX, (UInt16) f7Settings.offsetY,
                                                        (UInt16) formatInfo.maxWidth, (UInt16) formatInfo.maxHeight, 
                                                        (UInt16) formatInfo.imageHStepSize, (UInt16) formatInfo.imageVStepSize,
                                                        (UInt16) formatInfo.offsetHStepSize, (UInt16) formatInfo.offsetVStepSize,
                                                        format, false, 0);
           
            // Re-reads frame rate and shutter from the camera into _cameraProps before _recProps
            // copies them.
            GetCurrentCameraProperties(_camera, _cameraProps);
            // _recProps is the recording header later given to ImageFileAccess. Besides camera
            // identity and geometry, it takes _focalLength, _distance and _frameOrientation as
            // they are at this moment.
            _recProps = new RecordingProperties
               (
                  _cameraProps.Width, _cameraProps.Height,
                  _cameraProps.Left, _cameraProps.Top,
                  _cameraProps.Framerate, _cameraProps.FMax, _cameraProps.Gain, _cameraProps.Shutter, _cameraProps.ShutterPercentage,
                  QUAVIREX.Common.enImageFormat.RAW12, camInfo.driverName, camInfo.firmwareBuildTime, camInfo.firmwareVersion,
                  camInfo.iidcVersion, camInfo.modelName, camInfo.sensorInfo,
                  camInfo.sensorResolution, camInfo.serialNumber.ToString(), _focalLength, _distance, _distanceUnits,
                  _imageControl.AnnotationContainer.DefaultDistanceCalculatedByte, QUAVIREX.Common.enLightingType.White, QUAVIREX.Common.enAcquisitionMode.Video,
                  QUAVIREX.Common.enAcquisitionType.NonSegmented, string.Empty, 60, 0, _frameOrientation,
                  QUAVIREX.Common.enFrameOrientation.Original, 0,
                  QUAVIREX.Common.enAnalogGain.MinusZeroPointOneDb, QUAVIREX.Common.enBinning.One, QUAVIREX.Common.enAcquisitionDevice.LowSpeed
                , 0, 0, 0, 0, 0, QUAVIREX.Common.enTimeUnit.Seconds
                , 0, 0
                , 0
                , 0, 0, null, 0, null, default(QUAVIREX.Common.enELensType)
                , 0, 0, 0, null);
                

            try
            {
                // One receive image per discovered camera. Each InitCamera call rebuilds the whole
                // array.
                m_rawImages = new ManagedImage[_camerasFound];
                for (uint i = 0; i < _camerasFound; i++)
                {
                    m_rawImages[i] = new ManagedImage();
                }
           }

            catch {;}
        }

        /// <summary>
        /// Copies the camera's current frame rate and shutter into props and returns true. If any
        /// camera call throws, it returns false, and props may already hold the new frame rate but
        /// not the new shutter.
        /// </summary>
        public bool GetCurrentCameraProperties(ManagedCamera _camera, QUAVIREX_Acquisition.CameraProperties props)
        {
            try
            {
                CameraPropertyInfo propFramerateInfo    = _camera.GetPropertyInfo(PropertyType.FrameRate);
                CameraPropertyInfo propShutterInfo      = _camera.GetPropertyInfo(PropertyType.Shutter);  
                TriggerModeInfo    pTriggerModeInfo     = _camera.GetTriggerModeInfo();
                TriggerMode        pTriggerMode         = _camera.GetTriggerMode();
                CameraProperty     propTriggerMode      = _camera.GetProperty(PropertyType.TriggerMode);

                // Save current camera settings to private camera properties.

                CameraProperty propFramerate = _camera.GetProperty(PropertyType.FrameRate);
                props.FramerateSet = propFramerate.absValue;

                CameraProperty propShutter = _camera.GetProperty(PropertyType.Shutter);
                props.Shutter = propShutter.absValue;
            }
            catch (FlyCapture2Managed.FC2Exception)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }

             return true;
        }

        /// <summary>
        /// Creates the BackgroundWorker once, with GrabLoop as its work, ImageAvailable as its
        /// progress handler, and both cancellation and progress reporting turned on. Later calls
        /// only try to start it.
        /// </summary>
        private void InitializeGrabLoop()
        {
            if (m_grabThread == null)
            {
                m_grabThread = new BackgroundWorker();
                m_grabThread.ProgressChanged += new ProgressChangedEventHandler(ImageAvailable);
                m_grabThread.DoWork += new DoWorkEventHandler(GrabLoop);
                m_grabThread.RunWorkerCompleted += m_grabThread_RunWorkerCompleted;
                m_grabThread.WorkerSupportsCancellation = true;
                m_grabThread.WorkerReportsProgress = true;
            }
            StartGrabLoop();
        }

        /// <summary>
        /// RunWorkerAsync throws if the worker is already running, so a busy worker is left alone;
        /// one loop serves every camera.
        /// </summary>
        private void StartGrabLoop()
        {
            if (m_grabThread.IsBusy == false)
            {
                m_grabThread.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Background loop that pulls one frame from each camera per pass and routes it one of
        /// three ways. A still-capture set goes to ImageAvailable; an empty frame is reported as
        /// null so the capture is retried; during a run, camera-0 frames are counted and pushed
        /// into circFrameBuffer. Any exception from the release or retrieve ends the loop.
        /// </summary>
        private unsafe void GrabLoop(object? sender, DoWorkEventArgs e)
        {
            // The stopwatch and lastT only feed the per-frame console timing line.
            var stopwatch = Stopwatch.StartNew();
            TimeSpan lastT = stopwatch.Elapsed;
            BackgroundWorker worker = sender as BackgroundWorker;
            while (true)
            {
                //If the async worker has been wanting to cancel, we honour that.
                if (worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }
                if (m_grabImages)
                {
                    try
                    {
                        // Every receive image is released before the retrieve that refills it.
                        for (uint i = 0; i < _camerasFound; i++)
                            m_rawImages[i].ReleaseBuffer();
                           
                        // Cameras are read in index order within each pass, so entry i of the
                        // copied array is camera i.
                        for (uint i = 0; i < _cameraArray.Count(); i++)
                        {  _cameraArray[i].RetrieveBuffer(m_rawImages[i]); }
                        TimeSpan now = stopwatch.Elapsed;
                   
                    }
                    catch (FC2Exception ex)
                    {
                        // An isochronous-buffer-too-small error while grabbing also asks the
                        // worker to cancel. Every camera exception then ends the loop through
                        // break.
                        if ((ErrorType.IsochBufferTooSmall == ex.Type) && m_grabImages)
                        {
                            worker.CancelAsync();
                            ex.Dispose();
                        }
                        ex.Dispose();
                        break;
                    }
                    catch (Exception)
                    {
                       break;
                    }

                    // Need to copy the data out manually here so that the next buffer 
                    // retrieval does not overwrite the data before the image data 
                    // can be used for display and DAQ recording.

                    LightweightImage[] _lwImage = new LightweightImage[_camerasFound];

                    // Lock this section so that the FrameBuffer access does
                    // not interfere with SaveToFile operations.
                    lock (this)
                    {
                        try
                        {
                            for (uint i = 0; i < _camerasFound; i++)
                            {
                                // A frame with no received bytes reports null, which makes
                                // ImageAvailable fire another software trigger on every camera,
                                // and it also clears still-capture mode.
                                byte[] _colorImage = new byte[(int)m_rawImages[i].receivedDataSize];
                                if (_colorImage.Length == 0)
                                {
                                    worker.ReportProgress(0, null);
                                    _captureSingleImage = false;
                                }
                                else
                                {
                                    // Copies receivedDataSize bytes out of the camera-owned image
                                    // data into a managed array and pairs them with the frame's
                                    // embedded timestamp.
                                    Marshal.Copy((IntPtr)m_rawImages[i].data, _colorImage, 0,
                                                ((int)(m_rawImages[i].receivedDataSize)));

                                    _lwImage[i] = new LightweightImage(_colorImage, m_rawImages[i].timeStamp);
                                    // In still-capture mode nothing is buffered. The whole set is
                                    // reported only after the last camera's copy; with two cameras
                                    // that is at i = 1.
                                    if (_captureSingleImage)
                                    {
                                        // If the camera passed is one less than the last camera count, then we are done.
                                        if (i + 1 == _camerasFound)
                                        {
                                            worker.ReportProgress(0, _lwImage);
                                            _captureSingleImage = false;
                                        }
                                    }
                                    else if (_isReady && i == 0 && !_frameGateEnabled)
                                    {

                                        // Run-mode path. Only camera 0 feeds circFrameBuffer, and
                                        // only after the first still has set _isReady and until
                                        // HandleBufferDone closes the frame gate.
                                        TimeSpan thisT = stopwatch.Elapsed;
                                        _frameCount++;    // Frame count increments regardless of frame gating.
                                        circFrameBuffer.Add(_lwImage[0]);
                                        TimeSpan nowT = stopwatch.Elapsed;
                                        string mess = "frames:{0}   tachs:{1}  delta:{2}  frame_time:{3}";
                                        // Logs the frame and tach counts, their difference, and
                                        // the milliseconds since the previous buffered frame.
                                        Console.WriteLine(mess, _frameCount, _tachCount, _frameCount - _tachCount, (thisT - lastT).TotalMilliseconds);
                                        lastT = thisT;

                                    }

                                }

                            }

                        }
                        catch (Exception)
                        {
                            // Any exception while copying or buffering skips the rest of this
                            // pass, and the loop retrieves again.
                            continue;
                        }
                    }

                }
                // let's not hammer the CPU
                else
                {
                    // While grabbing is off, the loop checks the flag every 10 ms.
                    Thread.Sleep(10);
                }
            }
        }

        private void m_grabThread_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// true adds a white text prompt at the image centre, for example (960, 540) for a 1920 x
        /// 1080 camera; false removes the annotation stored in _ta.
        /// </summary>
        private void ShowAnnotation(bool bEnable)
        {
            if(bEnable)
            {
                _ta = new TextAnnotation("Draw Measurement Locations", new PointF(_cameraProps.Width / 2, _cameraProps.Height / 2), true);
                _ta.LineColor = System.Drawing.Color.White;
                _ta.SetFont("Segoe UI", 12f);
                _imageControl.AnnotationContainer.AddAnnotation(_ta);
            }else
            {
                _imageControl.AnnotationContainer.RemoveAnnotation(_ta, false);
            }
        }


        /// <summary>
        /// Receives what GrabLoop reports. A null state means an empty frame, and the capture is
        /// simply triggered again. Otherwise camera 0's bytes become _fullImageLeft and, with two
        /// cameras, camera 1's become _fullImageRight. After this first image, _isReady lets
        /// GrabLoop buffer run frames, and the ROI prompt is shown.
        /// </summary>
        private void ImageAvailable(object? sender, ProgressChangedEventArgs e)
        {

            if (e.UserState == null)
            {
                CaptureSingleImage();
                return;
            }

            LightweightImage[] _lwImage = e.UserState as LightweightImage[];
            int numImgs = _lwImage.Length;

            Console.WriteLine("GrabImageAvailable");
            Image<Gray,Byte> _tmpImage = new Image<Gray, Byte>((Int32)_cameraProps.Width, (Int32)_cameraProps.Height);

            // The Gray image is created at the camera width and height, so the bytes assigned here
            // need one byte per pixel; RAW12 data goes through the 12-to-8 conversion first.
            _tmpImage.Bytes = _cameraProps.ImageFormat == enImageFormat.Raw_8 ? _lwImage[0]._bytes : LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(_cameraProps.Width, _cameraProps.Height, _lwImage[0]._bytes);
            _fullImageLeft = _tmpImage.ToBitmap();

            if (numImgs > 1)
            {
                _tmpImage.Bytes = _cameraProps.ImageFormat == enImageFormat.Raw_8 ? _lwImage[1]._bytes : LorraRex.Convert.ConvertImageData.ConvertBytesTwelveToBytesEight(_cameraProps.Width, _cameraProps.Height, _lwImage[1]._bytes);
                _fullImageRight = _tmpImage.ToBitmap();
            }
            else
            {
                // With a single camera the left image is set here, and ShowStereoImage then sets
                // whichever still _showLeftImage selects.
                _imageControl.SetImage(null, null, _fullImageLeft);
            }

            ShowStereoImage();

            // First image validates that the image control is ready and it is ok to draw annotations.
            _isReady = true;

            // Every received still adds another prompt annotation through ShowAnnotation(true).
            ShowAnnotation(true);
        }

        /// <summary>
        /// Prepares one camera for triggered capture and starts it: 300 frame buffers in
        /// BufferFrames mode at the fastest bus speed, embedded timestamps on, Format7 mode 7 RAW12
        /// at the size in numWidth and numHeight, gain 0, manual shutter at 0.5, and trigger mode
        /// 14 on source 3. Returns false if any camera call throws; on success capture runs and the
        /// shared grab loop is started.
        /// </summary>
        public bool InitializeFeed(ManagedCamera _camera, bool resetCameraProperties)
        {
            try
            {
                // 300 driver buffers in BufferFrames grab mode hold frames between GrabLoop's
                // retrieves.
                FC2Config _triggerConfig = _camera.GetConfiguration();
                _triggerConfig.numBuffers = 300;
                _triggerConfig.grabMode = GrabMode.BufferFrames;
                _triggerConfig.isochBusSpeed = BusSpeed.SFastest;
                _camera.SetConfiguration(_triggerConfig);

                // Timestamps are switched on only when the camera offers them and has them off.
                // GrabLoop stores each frame's stamp, and SaveFrameBufferToFile turns the stamps
                // into file times.
                EmbeddedImageInfo eii = _camera.GetEmbeddedImageInfo();
                // enable timestamping
                if (eii.timestamp.available != false && eii.timestamp.onOff == false)
                {
                    eii.timestamp.onOff = true;
                    _camera.SetEmbeddedImageInfo(eii);
                }

                // Get current configuration--insure camera is in Format 7 mode (mode 7).
                Format7ImageSettings f7Settings;
                f7Settings = new Format7ImageSettings();
                uint packetSize = 0;
                float percentage = 0;
                ManagedCamera myCam = _camera;
                myCam.GetFormat7Configuration(f7Settings, ref packetSize, ref percentage);

                // The image size comes from the Width and Height controls (defaults 1920 x 1080)
                // and is set before the Format7 settings are validated.
                f7Settings.width = (uint) numWidth.Value;
                f7Settings.height = (uint) numHeight.Value;

                // resetCameraProperties is forced true, so the Format7 settings are validated, and
                // written when valid, on every call.
                resetCameraProperties = true;
                if (((f7Settings.pixelFormat != PixelFormat.PixelFormatMono12) ||
                     (f7Settings.mode != Mode.Mode7)) ||
                    (resetCameraProperties))
                {
                    f7Settings.pixelFormat = PixelFormat.PixelFormatRaw12;
                    f7Settings.mode = Mode.Mode7;
                    bool settingsAreValid = false;

                    Format7PacketInfo packetInfo = new Format7PacketInfo();
                    try
                    {
                        // Validate the settings to make sure they are valid.
                        packetInfo = myCam.ValidateFormat7Settings(f7Settings, ref settingsAreValid);
                    }

                    catch (FC2Exception ex)
                    {
                        // Here a validation exception ends feed setup with a message and false,
                        // unlike in InitCamera.
                        ex.Dispose();
                        MessageBox.Show("Error setting camera properties.  Packet information is invalid.");
                        return false;
                    }

                    if (settingsAreValid == true)
                    {
                        myCam.SetFormat7Configuration(f7Settings, packetInfo.recommendedBytesPerPacket);
                    }

                }

                CameraProperty myCamProp = myCam.GetProperty(PropertyType.AutoExposure);
                if (myCamProp.onOff == true)
                {
                    // Turn off auto exposure.
                    myCamProp.onOff = false;
                    myCam.SetProperty(myCamProp);
                }

                myCamProp = myCam.GetProperty(PropertyType.FrameRate);
                if (myCamProp.onOff == false)
                {
                    myCamProp.onOff = false;
                    myCam.SetProperty(myCamProp);
                }

                if (myCamProp.autoManualMode == true)
                {
                    myCamProp.autoManualMode = false;
                    myCam.SetProperty(myCamProp);
                }

                CameraPropertyInfo propFrameRateInfo = myCam.GetPropertyInfo(PropertyType.FrameRate);
                // Gain is set to manual and 0 whenever it is automatic or non-zero.
                myCamProp = myCam.GetProperty(PropertyType.Gain);
                if ((myCamProp.autoManualMode == true || myCamProp.absValue != 0))
                {
                    myCamProp.autoManualMode = false;
                    myCamProp.absValue = 0;
                    myCam.SetProperty(myCamProp);
                }

                CameraPropertyInfo propGainInfo = myCam.GetPropertyInfo(PropertyType.Gain);
                // The shutter is switched to manual and then written as 0.5.
                myCamProp = myCam.GetProperty(PropertyType.Shutter);
                if (myCamProp.autoManualMode == true)
                {
                    myCamProp.autoManualMode = false;
                    myCam.SetProperty(myCamProp);
                }

                CameraPropertyInfo propShutterInfo = myCam.GetPropertyInfo(PropertyType.Shutter);
                myCamProp.absValue = propShutterInfo.absMax;

                myCamProp.absValue = (float) 0.500;            // need one of these around 120 fps and one around 2kfps.

                myCam.SetProperty(myCamProp);
                propShutterInfo = myCam.GetPropertyInfo(PropertyType.Shutter);

                bool settingsAreValid2 = false;
                Format7Info formatInfo = myCam.GetFormat7Info(Mode.Mode0, ref settingsAreValid2);

                // Turn on the trigger mode property.
                CameraProperty propTriggerMode = myCam.GetProperty(PropertyType.TriggerMode);
                // Trigger mode is switched on, both as a property and through SetTriggerMode with
                // polarity 1, source 3 and mode 14, before capture starts. Frames then come on
                // triggers, such as the software triggers CaptureSingleImage fires.
                propTriggerMode.onOff = true;
                myCam.SetProperty(propTriggerMode);

                TriggerMode pTriggerMode = myCam.GetTriggerMode();
                pTriggerMode.onOff = true;
                pTriggerMode.polarity = 1;
                pTriggerMode.source = 3;
                pTriggerMode.mode = 14;
                myCam.SetTriggerMode(pTriggerMode);

                myCamProp = myCam.GetProperty(PropertyType.AutoExposure);
                if (myCamProp.onOff == true)
                {
                    // Turn off auto exposure.
                    myCamProp.onOff = false;
                    myCam.SetProperty(myCamProp);
                }

                // Capture is started before m_grabImages is set and the grab loop starts, so the
                // loop's first retrieve finds a running camera.
                myCam.StartCapture();
                m_grabImages = true;
                InitializeGrabLoop();
            }
            catch (FC2Exception ex)
            {
                ex.Dispose();
                return false;
            }
            catch (Exception ex)
            {
                // Any other exception also returns false; the exception text is not shown
                // anywhere.
                ex.ToString();
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Both grid events go to ConfigChanged. The dirty-state event fires as soon as a cell is
        /// edited, before the value is committed.
        /// </summary>
        private void DataGridView1_CurrentCellDirtyStateChanged(object? sender, EventArgs e)
        {
            ConfigChanged();
        }

        private void DataGridView1_CellValueChanged(object? sender, DataGridViewCellEventArgs e)
        {
            ConfigChanged();
        }

        private void numClock0_ValueChanged(object? sender, EventArgs e)
        {
        }

        /// <summary>
        /// Post-trigger length in samples: seconds times sample rate, truncated, so 3 s at 6000 Hz
        /// gives 18000.
        /// </summary>
        private int GetSamples()
        {
            return (int)(numSecs.Value * numSampleRate.Value);
        }

        /// <summary>
        /// Set sample rate, pretrigger, output frequency, and user's clock and trigger settings.
        /// </summary>
        private void SetConfiguration()
        {
            // Start is disabled while the device is reconfigured and set back to Stopped at the
            // end. LoadDeviceConfig writes numSampleRate, which runs ConfigChanged and disables
            // Start again, so the final SetButtonState has to stay last.
            SetButtonState(RunState.Disabled);

            // Update device with user settings.
            int samplesPerRun = GetSamples();

            // Calculate pretrigger samples.
            _pretriggerSamples = (int)(samplesPerRun * numPretrigger.Value / 100);

            // Record number of samples requested
            _samplesRequested = (int)(samplesPerRun + _pretriggerSamples);

            // Defaults of 3 s, 6000 Hz, 10 % and 120 Hz give 18000 post-trigger samples, 1800
            // pretrigger and 19800 requested. 19800 / 6000 = 3.3 s covers about 396 frame periods,
            // so circFrameBuffer gets room for about 792 frames.
            int maxBuffersNeeded = (int)Math.Ceiling((_samplesRequested/ (double)numSampleRate.Value) / (1.0/(double)numFrameSync.Value));

            // The frame ring is rebuilt on every configuration, releasing the old one first, so a
            // new duration or frame rate takes effect.
            if (circFrameBuffer == null)
            {
                circFrameBuffer = new CircBuffer<LightweightImage>((int) ( 2 * maxBuffersNeeded));
            }
            else
            {
                circFrameBuffer.Release();
                circFrameBuffer = new CircBuffer<LightweightImage>((int)(2 * maxBuffersNeeded));
            }

            // Device setup reads the grid and controls through GetCurrentUserConfig, so it uses
            // the settings as they are at this click.
            LoadDeviceConfig();

            // Need to use the user's sample rate to compute frequency.
            ThreadStart();
            // These rates are read after LoadDeviceConfig, so they hold the frame-sync rate fitted
            // by SetWaveFreq and the input clock rate the device accepted.
            _frameSyncRate = (double)numFrameSync.Value;
            _daqAcqRate = (double)numSampleRate.Value;
            SetButtonState(RunState.Stopped);
        }

        /// <summary>
        /// The DAQ raises these events on its own thread. Each handler re-invokes itself on the UI
        /// thread before doing anything, and this one only formats a message.
        /// </summary>
        public void HandleQueueStopped(object sender, GeneralEventArgs eventData)
        {
            if (InvokeRequired)
            {
                Invoke(new QueueStoppedHandler(HandleQueueStopped), new object[] { sender, eventData });
                return;
            }

            string message = "Queue Stopped received on {0} subsystem {1} element {2} at time {3}";
            string.Format(message, eventData.Subsystem.SynchronizationMode.ToString(), eventData.Subsystem, eventData.Subsystem.Element, eventData.DateTime.ToString("T"));
        }

        /// <summary>
        /// The output subsystem's I/O-complete event ends the run. Once on the UI thread, it sets
        /// AcqDoneEvent, which releases the waiter thread that calls AcquisitionComplete.
        /// </summary>
        public void HandleIOComplete(object sender, GeneralEventArgs eventData)
        {
            if (InvokeRequired)
            {
                Invoke(new IOCompleteHandler(HandleIOComplete), new object[] { sender, eventData });
                return;
            }

            // Acquisition Complete
            SignalAcqComplete();
        }

        /// <summary>
        /// For each ROI, finds up to ten corner features in a patch of the still image, tracks them
        /// through the saved frames with DispCalcs over an enlarged search window, and returns X
        /// and Y displacement per ROI, resampled from the frame rate to the DAQ rate and
        /// sign-inverted. Both outputs stay null when there are no ROIs or when feature finding
        /// fails for any ROI, which also drops results already computed for earlier ROIs.
        /// </summary>
        private void ComputeDisplacement(List<Roi> listROIs, out List<double[]> displacementX, out List<double[]> displacementY)
        {
            displacementX = null;
            displacementY = null;

            if (listROIs.Count == 0)
            {
                return;
            }

            List<double[]> dispListX = new List<double[]>();
            List<double[]> dispListY = new List<double[]>();

            // Tracking parameters passed to PerformCalcs: up to 10 corners, a correlation range of
            // 200, a 1e-6 correlation constraint, and peaks at least 15 apart and 4 pixels high.
            int cornerQty = 10;
            int _imgRngCorr = 200;
            double corrConstraint = 0.000001;
            int peakMinPksDist = 15;
            int peakMinPksHeight = 4;     // in pixels!
            enFeatureType _featureType = enFeatureType.BestSingleCorner;

            // Distance and focal length are read from the controls at compute time and passed to
            // PerformCalcs along with a 5.86 pixel size.
            double distance = (double) numDistance.Value;         // in units...currently in meters
            double focalLen = (double) numFocalLength.Value;
            double pixelSize = 5.86;                               // in pixel units.

            foreach (Roi r in listROIs)
            {
                // Get the selected ROI from the image control
                Rectangle pt = Rectangle.Round(r.ImageRectangle);
                Point roi = pt.Location;
                Size roiSize = pt.Size;

                // The patch is cut from the left or right still, as _showLeftImage selects, in
                // that still's pixel coordinates.
                Emgu.CV.Image<Gray, byte> tmpImg = (_showLeftImage == true) ? _fullImageLeft.ToImage<Gray, byte>() : _fullImageRight.ToImage<Gray, byte>();
                tmpImg.ROI = new Rectangle(roi, roiSize);

                // Copy keeps only the ROI part, giving the reference patch in which features are
                // searched.
                Emgu.CV.Image<Gray, byte> _refImageOrig = tmpImg.Copy();
      
                _refInputFeaturesArray = DispCalcs.FindFeatures(_featureType, _refImageOrig, cornerQty);
                if (_refInputFeaturesArray == null)
                {
                    // Error getting input features.
                    return;
                }

                // Define the Z axis coordinates
                Point roiPoint;
                // ExpandROI grows the ROI into a search window bounded by the left image's size,
                // returning the window's origin in roiPoint and its size in refImageSize.
                Size refImageSize;

                // Create two Z's...Z1 is for displaying the lines of the ROI.  Z2 is the box around the ROI.
                // Z1 is the coordinates of the box.  Also the rectange data to hand to the calculations engine.
                // Z2 - used when searching for pixels (effectively a bigger search area) in the other correlation image.
                //      - Z2 is also used in the right image to pass as 'roiPoints."  Since that image is not
                //        the "reference", it is the issue.
                DispCalcs.ExpandROI(roiSize, roi, _fullImageLeft.Size, out refImageSize, out roiPoint);
                // The same still is then cropped to the enlarged window to give the correlation
                // image.
                tmpImg.ROI = new Rectangle(roiPoint, refImageSize);
                Emgu.CV.Image<Gray, byte> _correlationImageOrig = tmpImg.Copy();

                // Compute offset.  We want to compute the currentfeature points to the same Z axis at our ROI
                // before we can show the two sets of points (Current and New) on the SAME Z axis.

                int diffx = roi.X - roiPoint.X;
                // Feature points found in ROI coordinates are shifted into window coordinates. An
                // ROI at (500, 300) and a window at (440, 240) give an offset of (60, 60), so a
                // feature at (5, 7) becomes (65, 67).
                int diffy = roi.Y - roiPoint.Y;

                // Save our feature points from the reference image for later drawing purposes.
                _roiPntNew = roiPoint;   
                for (int i = 0; i < _refInputFeaturesArray.Length; i++)
                {
                    _refInputFeaturesArray[i] = new PointF(_refInputFeaturesArray[i].X + diffx, _refInputFeaturesArray[i].Y + diffy);    // this is so we can put it in Z1
                }

                // Peform calculations to the expanded Z area.  This is the Z2 in our Z axis diagram.
                bool nativeCalcs = true;
                bool removeConstant = true;
                bool removeLinear = false;
                // PerformCalcs reads frames through _imageFileAccess_In, so AcquisitionComplete
                // opens the saved image file before this runs and closes it afterwards. Constant
                // removal is on and linear removal is off.
                _dispCalcs.PerformCalcs(_imageFileAccess_In, _recProps, _featureType, removeConstant, removeLinear, _imgRngCorr, 
                                        corrConstraint, peakMinPksDist, peakMinPksHeight, cornerQty, 
                                        roiPoint, refImageSize, _refInputFeaturesArray, _correlationImageOrig, 
                                        distance, focalLen, pixelSize, nativeCalcs, false, false);

                // GetData returns per-frame X and Y amplitudes for this ROI, and _comparisonROIs
                // is stored; the other outputs are dropped.
                _dispCalcs.GetData(out _amplitudeX, out _amplitudeY, out var maxCorr, out var varPsrX, 
                                                    out var fullSizeMaxCorr, out  _comparisonROIs);

                // Resampling goes from the frame-sync rate to the DAQ rate, for example 120 Hz to
                // 6000 Hz, so displacement shares the analog channels' sample rate. Both rates are
                // read from the controls that LoadDeviceConfig updated.
                float fs = (float)numFrameSync.Value;
                float fsDaq = (float)numSampleRate.Value;
                float[] cordsX = Array.ConvertAll(_amplitudeX, x => (float)x);
                _displacementResampled = Array.ConvertAll(ModalRevised.ModalCalcDisplacement.ResampleData(fs, fsDaq, cordsX), x => (double)x);
                // Each resampled trace is negated with ScaleArray(..., -1) before it is added to
                // the list.
                _displacementResampled = ScaleArray(_displacementResampled, -1);
                dispListX.Add(_displacementResampled);

                float[] cordsY = Array.ConvertAll(_amplitudeY, x => (float)x);
                _displacementResampled = Array.ConvertAll(ModalRevised.ModalCalcDisplacement.ResampleData(fs, fsDaq, cordsY), x => (double)x);
                _displacementResampled = ScaleArray(_displacementResampled, -1);
                dispListY.Add(_displacementResampled);

            }

            displacementX = dispListX;
            displacementY = dispListY;
        }
 

        /// <summary>
        /// Runs on the waiter thread, and the order matters. Channels are flattened while the ring
        /// buffers still hold this run, the DAQ is stopped, and the gated frames are written to the
        /// prefix's image file on the UI thread. The file is reopened, and only then are
        /// displacement computed and the record added to the plot, queued on the UI thread.
        /// </summary>
        public void AcquisitionComplete()
        {
            FlattenData();

            // Stop - We don't need to keep collecting.
            StopProcessing();

            string fname = Path.Combine(_saveDirName, _saveFilePrefix + ".quavirex");
            // Invoke blocks until the UI thread has written the file, so OpenImageFile below sees
            // the complete file.
            Invoke(new Action(() => SaveFrameBufferToFile(fname)));

            // SaveFrameBufferToFile closes the file when it finishes. Reopening it here gives
            // ComputeDisplacement access to the frames, and the queued action closes it again
            // after the computation.
            _imageFileAccess_In.OpenImageFile(fname, out _recProps);

            BeginInvoke(new Action(() =>
            {
                ComputeDisplacement(_currentROIs, out _dispX, out _dispY);
                _imageFileAccess_In.CloseImageFile();
                OldModalRecord modalRecord = new OldModalRecord();
                // Sensors are added only when both displacement lists exist, with ROI i becoming
                // sensor i. Without them the record still carries the analog channels.
                for (int i = 0; _dispX != null && _dispY != null && i < _currentROIs.Count; i++)
                { 
                    ModalSensor ms = new ModalSensor();
                    ms.displacementX = _dispX[i];
                    ms.displacementY = _dispY[i];
                    modalRecord.sensorList.Add(ms);
                }

                // Channel roles in the record: AI0 is the stimulus, AI1 and AI2 are the
                // references, and the channel-7 data is the frame sync.
                modalRecord.stimulus = _channel0;
                modalRecord.sync = _channelFrameSync;
                modalRecord.reference1 = _channel1;
                modalRecord.reference2 = _channel2;
                _modalPlotDlg.ModalPlot.FrameRate = _frameSyncRate;
                _modalPlotDlg.ModalPlot.SampleRate = _daqAcqRate;
                _modalPlotDlg.ModalPlot.AddModalRecord(modalRecord);
                // RecordIndex moves on by one per completed run, after which sensor 0 is plotted.
                _modalPlotDlg.ModalPlot.RecordIndex++;
                DisplayPlotData(0);
                panel2.Visible = false;
                panel2.Enabled = false;

            }));
        }

        private void SignalAcqComplete()
        {
            Console.WriteLine("SignalAcqComplete");
            AcqDoneEvent.Set();
        }

        /// <summary>
        /// Re-invokes itself on the UI thread and does nothing more.
        /// </summary>
        public void HandleQueueDone(object sender, GeneralEventArgs eventData)
        {
            if (InvokeRequired)
            {
                Invoke(new QueueDoneHandler(HandleQueueDone), new object[] { sender, eventData });
            }
        }

        /// <summary>
        /// Frees the queued output buffers and stops the output subsystem if it is running;
        /// HandleBufferDone calls it when the frame gate closes.
        /// </summary>
        private void StopOutput()
        {
            for (int i = aoutSS.BufferQueue.QueuedCount; i > 0; --i)
                aoutSS.BufferQueue.FreeAllQueuedBuffers();

            if (aoutSS.IsRunning )
                aoutSS.Stop();

         }

        private void StopInput()
        {
            for (int i = ainSS.BufferQueue.QueuedCount; i > 0; --i)
                ainSS.BufferQueue.FreeAllQueuedBuffers();

            if (ainSS.IsRunning)
                ainSS.Stop();
        }

        /// <summary>
        /// Requeuing each finished output buffer keeps the frame-sync waveform repeating for as
        /// long as output runs. While _inhibitOutput is set, the finished buffer is not requeued.
        /// </summary>
        public void HandleOutBufferDone(object? sender, BufferDoneEventArgs bufferDoneData)
      {
           if (InvokeRequired)
           {
                Invoke(new BufferDoneHandler(HandleOutBufferDone), new object[] { sender, bufferDoneData });
               return;
            }

            OlBuffer buffer = bufferDoneData.OlBuffer;

            // Requeue the buffer unless output is inhibited.
            if (!_inhibitOutput)
            {
                aoutSS.BufferQueue.QueueBuffer(buffer);
            }

         }

        public void HandleOutQueueStopped(object? sender, GeneralEventArgs eventData)
        {
            if (InvokeRequired)
            {
                Invoke(new QueueStoppedHandler(HandleOutQueueStopped), new object[] { sender, eventData });
                return;
            }

            string message = "Queue Stopped received on subsystem {0} element {1} at time {2}";
            string.Format(message, eventData.Subsystem, eventData.Subsystem.Element, eventData.DateTime.ToString("T"));
        }

        public void HandleOutQueueDone(object? sender, GeneralEventArgs eventData)
        {
            if (InvokeRequired)
            {
                Invoke(new QueueDoneHandler(HandleOutQueueDone), new object[] { sender, eventData });
                return;
            }

            string message = "Queue Done received on {0} element {1} at time {2}";

            string.Format(message, eventData.Subsystem, eventData.Subsystem.Element, eventData.DateTime.ToString("T"));

        }

        /// <summary>
        /// Driver run-time errors from either subsystem are shown in a message box on the UI
        /// thread.
        /// </summary>
        public void HandleDriverRunTimeErrorEvent(object? sender, DriverRunTimeErrorEventArgs eventData)
        {
            if (InvokeRequired)
            {
                Invoke(new DriverRunTimeErrorEventHandler(HandleDriverRunTimeErrorEvent), new object[] { sender, eventData});
                return;
            }

            string messageText = "Error: {0} Occured on {1} subsystem {2} element {3} at time {4}";
            string outputMessage = string.Format(messageText, eventData.Subsystem.SynchronizationMode.ToString(), eventData.Message,
            eventData.Subsystem, eventData.Subsystem.Element, eventData.DateTime.ToString("T"));
            MessageBox.Show(outputMessage, "Error");
        }

        /// <summary>
        /// Puts the finished pretrigger buffer straight back on the input queue without reading its
        /// data.
        /// </summary>
        public void HandlePretriggerBufferDone(object sender, BufferDoneEventArgs bufferDoneData)
        {
            if (InvokeRequired)
            {
                Invoke(new BufferDoneHandler(HandlePretriggerBufferDone), new object[] { sender, bufferDoneData });
                return;
            }

            AnalogInputSubsystem ainSS = sender as AnalogInputSubsystem;
            OlBuffer oldBuffer = bufferDoneData.OlBuffer;
            ainSS.BufferQueue.QueueBuffer(oldBuffer);
            Console.WriteLine("Pretrigger Done");
        }

        /// <summary>
        /// Handles each filled input buffer on the UI thread. The buffer is interleaved over the
        /// five listed channels; each channel's values go to its ring buffer, tach samples are
        /// counted, and the buffer is requeued. A buffer whose sample count is not exactly
        /// BufferSize * 5 closes the frame gate and stops output and input instead of being
        /// requeued.
        /// </summary>
        public void HandleBufferDone(object sender, BufferDoneEventArgs bufferDoneData)
        {
            if (InvokeRequired)
            {
                Invoke(new BufferDoneHandler(HandleBufferDone), new object[] { sender, bufferDoneData });
                return;
            }

            try
            {
                AnalogInputSubsystem ainSS = sender as AnalogInputSubsystem;
                // Get the next buffers data
                OlBuffer oldBuffer = bufferDoneData.OlBuffer;

                // Extract multiple channels from single buffer.  Break out into three buffers and run them on channel 0, 1 and 2
                if ((oldBuffer.ValidSamples % _enabledChans) != 0)
                {
                    Console.WriteLine("Extra Sample");
                }
                // With BufferSize 1024 a full buffer has 5120 valid samples, 1024 per channel. A
                // final 3000-sample buffer gives 600 per channel and closes the gate.
                int validSamplesPerChannel = oldBuffer.ValidSamples / _enabledChans;

                _buffersPassed += 1;

                Console.WriteLine("VS = {0}", oldBuffer.ValidSamples);

                // An empty buffer adds nothing and is neither requeued nor used to stop the DAQ.
                if (validSamplesPerChannel > 0)
                {
                    double[] channel0 = oldBuffer.GetDataAsVolts(ainSS.ChannelList[(int)ChannelId.AI0]);
                    double[] channel1 = oldBuffer.GetDataAsVolts(ainSS.ChannelList[(int)ChannelId.AI1]);
                    double[] channel2 = oldBuffer.GetDataAsVolts(ainSS.ChannelList[(int)ChannelId.AI2]);
                    // List entries 3 and 4 are device channels 4 and 7. Their values are cast to
                    // uint before being buffered and counted.
                    uint[] tach = Array.ConvertAll(oldBuffer.GetDataAsVolts(ainSS.ChannelList[(int)ChannelId.AI3]), v => (uint)v);
                    uint[] frameSync = Array.ConvertAll(oldBuffer.GetDataAsVolts(ainSS.ChannelList[(int)ChannelId.AI3 + 1]), v => (uint)v);


                    circBufferCh0.Add(channel0);
                    circBufferCh1.Add(channel1);
                    circBufferCh2.Add(channel2);
                    circBufferCh7.Add(frameSync);
                    circBufferCh4.Add(tach);

                    // _tachCount grows by the number of samples in this buffer that CountTachs
                    // accepts, those with the top bit clear.
                    _tachCount += CountTachs(tach);
                    // A full buffer holds BufferSize samples per channel times the 5 listed
                    // channels. Any buffer with a different count is taken
                    // as the last one, after the reference trigger's post-trigger scans, and it
                    // closes the frame gate.
                    if (modalDaq.BufferSize * _enabledChans != oldBuffer.ValidSamples)
                    {
                        _frameGateEnabled = true;
                    }
                }
                if (validSamplesPerChannel > 0)
                {
                    // While the gate is open the buffer goes back on the queue, so the four
                    // buffers keep circulating. Once the gate has closed the buffer is kept, and
                    // output and then input are stopped.
                    if (_frameGateEnabled == false)
                    {
                        ainSS.BufferQueue.QueueBuffer(oldBuffer);
                    }
                    else
                    {
                        // frame gating has been enabled.
                        StopOutput();
                        StopInput();
                    }


                }
            }

            catch (OlException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        #region Private methods

        /// <summary>
        /// Starts or Stops the Analog Output and Analog Input subsystems
        /// </summary>
        private void StartProcessing()
        {
            // Resets every per-run counter and flag, clears the channel ring buffers and the tach
            // list, and queues four fresh input buffers of BufferSize * 5 samples. An output
            // subsystem still running is stopped, waited for in 10 ms steps, and given a new
            // buffer built from _outputSignal. An OlException leaves the button state as it was.
            try
            {
                _outputClockDone = false;
                _inhibitOutput = false;
                _frameCount = 0;
                _tachCount = 0;
                _frameGateEnabled = false;
                _last_average = 0;
                bSettled = false;
                _buffersPassed = 0;
                
                circBufferCh0.Clear();
                circBufferCh1.Clear();
                circBufferCh2.Clear();
                circBufferCh4.Clear();
                circBufferCh7.Clear();
                tachTimesList.Clear();
                ainSS.BufferQueue.FreeAllQueuedBuffers();

                // Create and queue all the buffers that will be needed (because we're going to re-queue them, we can reuse
                // the same buffers over and over).

                // numBuffers is the number of buffers that will be in the BufferQueue.
                masterDaqBuffers = new OlBuffer[_numBuffers];
                for (int i = 0; i < _numBuffers; ++i)
                {
                    int bufferSamplesRequested = modalDaq.BufferSize * _enabledChans;
                    masterDaqBuffers[i] = new OlBuffer(bufferSamplesRequested, ainSS);
                    ainSS.BufferQueue.QueueBuffer(masterDaqBuffers[i]);
                }

                // Make sure the output subsystem isn't already running from a previous run.
                if (aoutSS.IsRunning)
                {
                    // Stop our output clock.
                    aoutSS.Stop();
                    Console.WriteLine("Stopping in the start");
                    while (aoutSS.IsRunning)
                        System.Threading.Thread.Sleep(10);
                    aoutSS.BufferQueue.FreeAllQueuedBuffers();
                    outputBuffer = new OlBuffer(_samplesPerChannel, aoutSS);
                    outputBuffer.PutDataAsVolts(_outputSignal);
                    aoutSS.BufferQueue.QueueBuffer(outputBuffer);
                    aoutSS.Config();
                }
               
                // Buffer-done events become synchronous for the run, replacing the false that
                // LoadDeviceConfig set. Both subsystems are then added to the device's
                // SimultaneousStart, where PreStart has to come before Start so output and input
                // begin together.
                aoutSS.SynchronousBufferDone = true;
                ainSS.SynchronousBufferDone = true;
                (simstartSS = masterDevice.SimultaneousStart).AddSubsystem(aoutSS);
                simstartSS.AddSubsystem(ainSS);
                simstartSS.PreStart();
                simstartSS.Start();

                _isActive = true;

                Console.WriteLine("State = {0}", ainSS.IsRunning);

                SetButtonState(RunState.Armed);
        }
            catch (OlException ex)
            {
                string s = ex.Message;
            }
        }

        /// <summary>
        /// Starts or Stops the Analog Output and Analog Input subsystems
        /// </summary>
        private void StopProcessing()
        {
            // Stops output and then input, checking each every 10 ms until it reports stopped. The
            // button update is queued with BeginInvoke because, when AcquisitionComplete calls
            // this, it runs on the waiter thread.
            try
            {
                if (aoutSS.IsRunning)
                {
                    Console.WriteLine("Stop Output");
                    aoutSS.Stop();
                    while (aoutSS.IsRunning)
                        System.Threading.Thread.Sleep(10);
                }
                if (ainSS.IsRunning)
                {
                    Console.WriteLine("Stop Input");
                    ainSS.Stop();
                    while (ainSS.IsRunning)
                        System.Threading.Thread.Sleep(10);
                }


                Console.WriteLine("Should be stopped");

                _isActive = false;

                BeginInvoke(new Action(() =>
                {
                    SetButtonState(RunState.Stopped);
                }));
            }
            catch (OlException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private double ComputeAverage(double[] input)
        {
            double sum = 0;

            for (int i = 0; i < input.Length; i++)
            {
                sum += input[i];
            }

            return sum / input.Length;
        }

        /// <summary>
        /// Every click reconfigures the device first. When idle, it resets the average counters
        /// from numAverages and starts a run; when active, it stops the run.
        /// </summary>
        private void buttonStart_Click(object? sender, EventArgs e)
        {
            SetConfiguration();

            if (!_isActive)
            {
                // Stating the system needs to proceed in this order:  Number of averages need to be set
                // This is from the MODAL algorithm where we need to capture and send patterns multiple times
                // to compute the real displacement waveform under the recording points.

                _averagesCompleted = 0;
                _averagesRemain = (int)numAverages.Value;

                StartProcessing();
            }
            else
            {
                StopProcessing();
                SetButtonState(RunState.Stopped);
            }

        }

        private void config_ValueChanged(object? sender, EventArgs e)
        {
            ConfigChanged();
        }

        /// <summary>
        /// Turns every tach sample that is not exactly 0x80000000 into a TachTimes entry: sample
        /// index, raw tick, time = index / fs + tick / 12e6, and the period since the previous
        /// entry found in this call (left at its default for the first). With fs 6000, index 300
        /// and tick 0, the time is 0.05 s. Entries are appended to tachTimesList, which only
        /// StartProcessing clears.
        /// </summary>
        public void AnalyzeTachData(uint[] tachData, double fs)
        {
            double oldTime = -1;
            double dt = 1.0 / fs;

            for (int i = 0; i < tachData.Length; i++)
            {
                if (tachData[i] != 0x80000000)
                {
                    TachTimes tt = new TachTimes();
                    tt.index = (uint)i;
                    tt.tick = tachData[i];
                    tt.time = tt.index * dt + tt.tick / 12.0e6;
                    Console.WriteLine("Time = {0}", tt.time);

                    // Compute the period.
                    if (oldTime != -1)
                    {
                        tt.period = tt.time - oldTime;
                    }

                    oldTime = tt.time;
                    tachTimesList.Add(tt);
                }
            }
            foreach (TachTimes t in tachTimesList)
            {
                Console.WriteLine("time is {0} and period is {1}", t.time, t.period);
            }
            Console.WriteLine("Found {0} tachs", tachTimesList.Count);
        }

        /// <summary>
        /// Counts samples with the top bit clear among the first samples values, or across the
        /// whole array when samples is 0; {0x80000000, 5, 0x80000000, 9} gives 2. A non-zero
        /// samples larger than the array throws IndexOutOfRangeException.
        /// </summary>
        public uint CountTachs(uint[] tachData, uint samples = 0)
        {
            uint tachCount = 0;

            uint numSamples = (samples == 0) ? (uint)tachData.Length : samples;

            for (int i = 0; i < numSamples; i++)
            {
                if ((tachData[i] & 0x80000000) == 0)
                {
                    tachCount +=1;
                }
            }
            return tachCount;
        }

        /// <summary>
        /// Copies the real input into a complex array with zero imaginary parts, runs the native
        /// forward FFT, and returns the magnitudes of the first N/2 bins, doubled. For example,
        /// 1024 samples give 512 values.
        /// </summary>
        public unsafe void Execute(float[] original, out float[] mag)
        {
            MKL_Complex8[] input = new MKL_Complex8[original.Length];

            for (int i = 0; i < original.Length; i++)
            {
                input[i].real = original[i];
            }

            MKL_Complex8[] output = new MKL_Complex8[original.Length / 2];

            fixed (MKL_Complex8* pIn = input)
            {
                fixed (MKL_Complex8* pOut = output)
                {
                    MKLExecuteFFT_Forward(pIn, pOut);
                }
            }

            // No normalization like DX
            float normalization = 1;

            mag = new float[original.Length / 2];

            for (int i = 0; i < mag.Length; i++)
            {
                mag[i] = (float)Math.Sqrt(output[i].real * output[i].real + output[i].imag * output[i].imag) * 2 * normalization;
            }
        }
       

        private double[] GetSpectrum(double[] waveform)
        {
            int points = waveform.Length;

            float[] dataIn = new float[waveform.Length];
            float[] dataOut = new float[waveform.Length / 2];
            double[] dataOutDouble = new double[waveform.Length / 2];

            // Amplify and convert to double  
            for (int i = 0; i < points; i++)
            {
                float hanningFactor = (float)(1.0 * (1 - Math.Cos(2 * Math.PI * i / (points - 1))));
                dataIn[i] = ((float)waveform[i]) * hanningFactor;
            }

            Execute(dataIn, out dataOut);
         

            // Remove DC... pointless on our magnitude display
            dataOut[0] = 0;
            dataOut[1] = 0;

            return (Array.ConvertAll(dataOut, x => (double)x));
        }
        /// <summary>
        /// Gain '1' on AI0 allows trigger levels of ±9.99 V, and any other gain allows ±0.99 V.
        /// Narrowing the bounds pulls a current value that falls outside them into range. Start is
        /// then disabled until the next SetButtonState(Stopped).
        /// </summary>
        private void ConfigChanged()
        {
            if (dataGridView1.Rows[0].Cells[3].Value.ToString() == "1")
            {
                numTriggerLvl.Maximum = (decimal)9.99;
                numTriggerLvl.Minimum = (decimal)-9.99;
            }
            else
            {
                numTriggerLvl.Maximum = (decimal).99;
                numTriggerLvl.Minimum = (decimal)-.99;
            }

            SetButtonState(RunState.Disabled);
        }

        private void UpdateConfig()
        {
            GetCurrentUserConfig();
            SetButtonState(RunState.Stopped);
        }

        /// <summary>
        /// Opens the first listed DAQ device and its analog input, attaching the input events only
        /// on first use. It then adds three analog channels with internal excitation, AC coupling
        /// and gain 1 and validates them with Config. Returns false when there is no device or
        /// Config rejects the settings; LoadDeviceConfig later clears and rebuilds this channel
        /// list.
        /// </summary>
        private bool InitDaqPreSettle()
        {
            string[] deviceNames = deviceMgr.GetDeviceNames();

            if (deviceNames == null || deviceNames.Length == 0)
            {
                return false;
            }

            // Just grab the first device name for this example
            string deviceName = deviceNames[0];

            masterDevice = deviceMgr.GetDevice(deviceName);

            // Setup the analog input subsystem handle            
            if (ainSS == null)
            {
                ainSS = masterDevice.AnalogInputSubsystem(0);
                ainSS.DriverRunTimeErrorEvent += HandleDriverRunTimeErrorEvent;
                ainSS.BufferDoneEvent += HandleBufferDone;
                ainSS.QueueDoneEvent += HandleQueueDone;
                ainSS.QueueStoppedEvent += HandleQueueStopped;
             }

            // Build up the channel list for the analog input channels
            for (int i = 0; i < _analog_input_chans; ++i)
            {
                SupportedChannelInfo supportedChannelInfo = ainSS.SupportedChannels.GetChannelInfo(SubsystemType.AnalogInput, i);

                supportedChannelInfo.ExcitationCurrentSource = ExcitationCurrentSource.Internal;
                supportedChannelInfo.Coupling = CouplingType.AC;
                supportedChannelInfo.SensorGain = 1.0;
                supportedChannelInfo.SensorOffset = 0;
                ChannelListEntry channelListEntry = new ChannelListEntry(supportedChannelInfo);

                channelListEntry.Gain = 1.0;
                ainSS.ChannelList.Add(channelListEntry);
            }

            try
            {
                ainSS.Config();
            }

            catch (OlException ex)
            {
                MessageBox.Show(ex.Message, "Invalid Setting", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;

        }

        /// <summary>
        /// Full device setup for a run. It copies the user settings into modalDaq and gets both
        /// subsystems, attaching events only on first use. It queues fresh input buffers, builds
        /// the five-channel input list and the one-channel output, fits the frame-sync frequency to
        /// the output clock, and fills the output buffer with a TTL square wave. It sets a software
        /// start trigger and a reference trigger on channel 0, validates both subsystems, and
        /// writes the accepted input clock rate back into numSampleRate.
        /// </summary>
        private bool LoadDeviceConfig()
        {
            string[] deviceNames = deviceMgr.GetDeviceNames();

            if (deviceNames == null || deviceNames.Length == 0)
            {
                return false;
            }

            // Just grab the first device name for this example
            string deviceName = deviceNames[0];

            masterDevice = deviceMgr.GetDevice(deviceName);
            GetCurrentUserConfig();
   
            // Setup the analog input subsystem handle            
            if (ainSS == null)
            {
                ainSS = masterDevice.AnalogInputSubsystem(0);
                ainSS.DriverRunTimeErrorEvent += HandleDriverRunTimeErrorEvent;
                ainSS.BufferDoneEvent += HandleBufferDone;
                ainSS.QueueDoneEvent += HandleQueueDone;
                ainSS.QueueStoppedEvent += HandleQueueStopped;
            }

            // A running input is stopped before its queue and channel list are rebuilt.
            if (ainSS.IsRunning)
            {
                ainSS.Stop();
            }

            // Only do this the FIRST time around.  Just leave it alone if it has been enabled.
            if (aoutSS == null)
            {
                aoutSS = masterDevice.AnalogOutputSubsystem(0);
                aoutSS.DriverRunTimeErrorEvent += HandleDriverRunTimeErrorEvent;
                aoutSS.BufferDoneEvent += HandleOutBufferDone;
                aoutSS.QueueDoneEvent += HandleOutQueueDone;
                aoutSS.QueueStoppedEvent += HandleOutQueueStopped;
                aoutSS.IOCompleteEvent += HandleIOComplete;
            }


            // Stop both subsystems and start from "scratch."
            ainSS.BufferQueue.FreeAllQueuedBuffers();
            // Both queues are emptied, so the buffers created below are the only ones queued;
            // StartProcessing later replaces the input buffers again.
            aoutSS.BufferQueue.FreeAllQueuedBuffers();

            masterDaqBuffers = new OlBuffer[_numBuffers];

            for (int i = 0; i < _numBuffers; i++)
            {
                masterDaqBuffers[i] = new OlBuffer(modalDaq.BufferSize * _enabledChans, ainSS);
                ainSS.BufferQueue.QueueBuffer(masterDaqBuffers[i]);
            }

            ainSS.Clock.Frequency = modalDaq.SampleRate;

            ainSS.ChannelList.Clear();
            // Per-channel settings for the first three rows: IEPE selects internal excitation or
            // none, coupling, sensitivity and offset come from modalDaq, and the hardware gain is
            // 1 or 10 from the grid's gain choice.
            for (int index = 0; index < _analog_input_chans; ++index)
            {
                SupportedChannelInfo supportedChannelInfo = ainSS.SupportedChannels.GetChannelInfo(SubsystemType.AnalogInput, index);
                supportedChannelInfo.ExcitationCurrentSource = (modalDaq.ChannelProps[index].Iepe) ? ExcitationCurrentSource.Internal : ExcitationCurrentSource.Disabled;
                supportedChannelInfo.Coupling = modalDaq.ChannelProps[index].CouplingType;
                supportedChannelInfo.SensorGain = modalDaq.ChannelProps[index].Sensitivity;
                supportedChannelInfo.SensorOffset = modalDaq.ChannelProps[index].Offset;
                ChannelListEntry channelListEntry = new ChannelListEntry(supportedChannelInfo);
                channelListEntry.Gain = (modalDaq.ChannelProps[index].GainSetting == GainSetting.Gain1) ? 1 : 10;
                ainSS.ChannelList.Add(channelListEntry);
            }
            
            // Device channels 4 and 7 are appended by number as list entries 3 and 4, which
            // HandleBufferDone reads as tach and frame sync. The list now has five entries,
            // matching _enabledChans.
            ainSS.ChannelList.Add(4);
            ainSS.ChannelList.Add(7);

            /////////////////////////////////////////////////////////
            aoutSS.ChannelList.Clear();
            ChannelListEntry channelListEntryOut = new ChannelListEntry(aoutSS.SupportedChannels.GetChannelInfo(SubsystemType.AnalogOutput, (int) ChannelId.AI0));
            aoutSS.ChannelList.Add(channelListEntryOut);
 
            // Set the frequency of the output.  We have to check to see if it is valid.
            // numFrameSync is the frame sync rate in Hertz.

            double desiredFreq = (double)numFrameSync.Value;
            // The output clock runs at _divider times the frame-sync rate, capped at
            // _maxSampleRate. 120 Hz gives 12000 Hz, while 1000 Hz would need 100000 Hz and is cut
            // to 51200 / 100 = 512 Hz by integer division.
            if (desiredFreq * _divider > _maxSampleRate)
            {
                // We need to give some headroom for the final phased frequency controlled by device.
                desiredFreq = _maxSampleRate / _divider;
            }
            aoutSS.Clock.Frequency = desiredFreq*_divider;
            // SetWaveFreq fits the frequency to a whole number of cycles in the output buffer and
            // sets _samplesPerChannel. The fitted value is shown back in numFrameSync, which
            // GenerateOutputSignal then reads.
            double adjustedFreq = SetWaveFreq(desiredFreq, aoutSS.Clock.Frequency);

            numFrameSync.Value = (decimal)(adjustedFreq);

            // Build the frame sync output waveform.
            outputBuffer = new OlBuffer(_samplesPerChannel * aoutSS.ChannelList.Count, aoutSS);
            


            // With one output channel, the waveform is written with the single-channel overload;
            // the multi-channel branch places each channel's copy by its list entry.
            for (short i = 0; i < aoutSS.ChannelList.Count; ++i)
            {
                _outputSignal = new double[_samplesPerChannel];
                GenerateOutputSignal(WavegenType.TTLClock, _samplesPerChannel, _outputSignal);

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
          
            // Continuous data flow on both subsystems, together with the done handlers' requeuing,
            // keeps the run going until the frame gate closes.
            ainSS.SynchronizationMode = SynchronizationModes.None;
            ainSS.DataFlow = DataFlow.Continuous;
            aoutSS.DataFlow = DataFlow.Continuous;

            // Set our Pretrigger source for frame sync.
            ainSS.Trigger.TriggerType = modalDaq.TachProps.StartTrigger.Type;
            ainSS.Trigger.Level = (double)modalDaq.TachProps.StartTrigger.Level;
            ainSS.Trigger.ThresholdTriggerChannel = (int) modalDaq.TachProps.StartTrigger.Chan;
            
            // Set our REFTrigger to use... tach probably not. 
            ainSS.ReferenceTrigger.ThresholdTriggerChannel = (int) modalDaq.TachProps.RefTrigger.Chan;
            // The reference trigger fires when channel 0 crosses numTriggerLvl in the negative
            // direction. It then collects GetSamples() more scans, which is 18000 at 3 s and 6000
            // Hz.
            ainSS.ReferenceTrigger.Level = (double) modalDaq.TachProps.RefTrigger.Level;         
            ainSS.ReferenceTrigger.PostTriggerScanCount = modalDaq.TachProps.PostTriggerSamples;
            ainSS.ReferenceTrigger.TriggerType = modalDaq.TachProps.RefTrigger.Type; 
            aoutSS.Trigger.PreTriggerSource = TriggerType.Software;

            // Synchronous buffer-done is left off here; StartProcessing turns it on for both
            // subsystems before starting.
            ainSS.SynchronousBufferDone = false;
            aoutSS.SynchronousBufferDone = false;
            try
            {
                // Config validates and applies the settings, and the rate the device settles on
                // replaces the user's sample rate in numSampleRate.
                ainSS.Config();   // verify our settings are valid for the device
                aoutSS.Config();

                // Actual Acquisition Rate of our Device!
                numSampleRate.Value = (decimal)ainSS.Clock.Frequency;

                return true;
            }

            catch (OlException ex)
            {
                MessageBox.Show(ex.Message, "Invalid Setting", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

        }

        /// <summary>
        /// Reads grid rows 0 to 2 into modalDaq: coupling 'AC' or DC, gain '1' or 10, and the
        /// Enable and IEPE cells through Convert.ToBoolean, which accepts both the initial 1/0
        /// values and edited booleans. Buffer size, sample rate, a software start trigger, a
        /// negative-threshold reference trigger on channel 0 at numTriggerLvl, and the post-trigger
        /// count from GetSamples come next.
        /// </summary>
        private void GetCurrentUserConfig()
        {
            // Options tab
            for (int i = 0; i < _analog_input_chans; i++)
            {
                modalDaq.ChannelProps[i].CouplingType = ((dataGridView1.Rows[i].Cells[(int)GridCol.Coupling].Value.ToString() == "AC") ? CouplingType.AC : CouplingType.DC);
                modalDaq.ChannelProps[i].GainSetting = ((dataGridView1.Rows[i].Cells[(int)GridCol.Gain].Value.ToString() == "1") ? GainSetting.Gain1 : GainSetting.Gain10);
                modalDaq.ChannelProps[i].Enable = Convert.ToBoolean(dataGridView1.Rows[i].Cells[(int)GridCol.Enable].Value);
                modalDaq.ChannelProps[i].Iepe = Convert.ToBoolean(dataGridView1.Rows[i].Cells[(int)GridCol.IEPE].Value);
            }

            // Other controls
            modalDaq.BufferSize = (int)numSamplesPerBuffer.Value;
            modalDaq.SampleRate = (double)numSampleRate.Value;
            modalDaq.TachProps.StartTrigger.Type =  TriggerType.Software;

            modalDaq.TachProps.RefTrigger.Type = ReferenceTriggerType.ThresholdNeg;
            modalDaq.TachProps.RefTrigger.Level = (double)numTriggerLvl.Value;
            modalDaq.TachProps.RefTrigger.Chan = 0;
            modalDaq.TachProps.PostTriggerSamples = GetSamples();
        }

        /// <summary>
        /// Returns a new array with every element multiplied by scale; ComputeDisplacement passes
        /// -1 to flip the sign.
        /// </summary>
        public double[] ScaleArray(double[] input, double scale)
        {
            double[] result = new double[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                result[i] = input[i] * scale;
            }
            return result;
        }

        private double[] GetTachMarkers(uint[] tachData, double[] analogData)
        {
            double[] result = new double[tachData.Length];

            for (int i = 0; i < tachData.Length; i++)
            {
                double val = double.NaN;

                if (tachData[i] != 0x80000000)
                {
                    val = analogData[i];
                }
                result[i] = val;
            }

            return result;
        }

        // Force the output frequency to work will with Frame Sync Header
        private double SetWaveFreq(double Freq, double SampFreq)
        {
            // Fits Freq to an output buffer of half the clock rate in samples. If that buffer
            // already holds a whole number of cycles to within 0.01, Freq is returned unchanged:
            // 120 Hz at a 12000 Hz clock gives 6000 samples holding exactly 60 cycles. Otherwise
            // it tries lengths from half to all of that buffer, keeps the first whose cycle count
            // is nearest a whole number, and returns clock rate times cycles over length.
            // _samplesPerChannel is left at the chosen length.
            _samplesPerChannel = (int)(SampFreq / 2);    // This is for TTL.  Use the even division.

            double index = (_samplesPerChannel * Freq / SampFreq);
  
            double diff = Math.Abs(index - (int)(index + .5));
            int idx;
            if (diff < .01)
            {
                return Freq;
            }

            double ratio = Freq / SampFreq;
            double bestDiff = 1;
            for (int i = _samplesPerChannel / 2; i < _samplesPerChannel; i++)
            {
                int temp = (int)(i * ratio + .5);
                diff = Math.Abs(i * ratio - temp);
                if (diff < bestDiff)
                {
                    bestDiff = diff;
                    _samplesPerChannel = i;
                }
            }

            idx = (int)(_samplesPerChannel * ratio + .5);
            Freq = (SampFreq * idx / _samplesPerChannel);

            return Freq;
        }

        /// <summary>
        /// Fills data with numSamples values. dt is frame-sync cycles per output sample; 120 /
        /// 12000 = 0.01 means one cycle spans 100 samples. Phase runs from -0.5 to 0.5 and wraps,
        /// and Square and TTLClock are high for phase ≥ 0, so about half of each cycle is high,
        /// starting high. TTLClock uses 3.3 V and 0 V; Square uses plus or minus the output range's
        /// high voltage, clamped to ±10.
        /// </summary>
        private void GenerateOutputSignal(WavegenType type, int numSamples, double[] data)
        {
            double y = aoutSS.VoltageRange.High;
            double PI = 2 * Math.PI;
            double dt = (double)numFrameSync.Value / (aoutSS.Clock.Frequency);
            double value = 0.0;
            double phase = 0.0;

            switch (type)
            {
                case WavegenType.Sine:
                    dt *= PI;
                    for (int i = 0; i < numSamples; i++)
                    {
                        value = Math.Cos(phase) * y;
                        data[i] = value;
                        phase = phase + dt;
                    }
                    break;

                case WavegenType.Ramp:
                    for (int i = 0; i < numSamples; i++)
                    {
                        value = 2 * phase * y;

                        if (value < -10)
                        {
                            value = -10;
                        }
                        else if (value > 10)
                        {
                            value = 10;
                        }

                        data[i] = value;
                        phase = phase + 2 * dt;
                        if (phase > 0.5)
                        {
                            phase = phase - 1.0;
                            y = -y;
                        }
                    }
                    break;

                case WavegenType.Square:
                    for (int i = 0; i < numSamples; i++)
                    {
                        if (phase < 0.0)
                        {
                            value = -y;
                        }
                        else
                        {
                            value = y;
                        }

                        if (value < -10)
                        {
                            value = -10;
                        }
                        else if (value > 10)
                        {
                            value = 10;
                        }
                        data[i] = value;

                        phase = phase + dt;
                        if (phase > 0.5)
                        {
                            phase = phase - 1.0;
                        }
                    }
                    break;
                case WavegenType.TTLClock:
                    for (int i = 0; i < numSamples; i++)
                    {
                        if (phase < 0.0)
                        {
                            value = 0.0;
                        }
                        else
                        {
                            value = 3.3;
                        }
                        data[i] = value;

                        phase = phase + dt;
                        if (phase > 0.5)
                        {
                            phase = phase - 1.0;
                        }
                    }
                    break;

                default:

                    for (int i = 0; i < numSamples; ++i)
                    {
                        data[i] = (double)i;
                    }
                    break;
            }
        }

         /// <summary>
         /// Converts a camera timestamp to seconds as cycleSeconds + (cycleCount + cycleOffset /
         /// 3072) / 8000. Seconds 5, count 4000 and offset 0 give 5.5.
         /// </summary>
         private double TimeStamptoDouble(TimeStamp timeStamp)
         {
             return (double)timeStamp.cycleSeconds + ((double)timeStamp.cycleCount + (double)timeStamp.cycleOffset / 3072.0) / 8000.0;
         }
        

        /// <summary>
        /// Re-runs InitCamera and InitializeFeed for every discovered camera. The shared grab loop
        /// is restarted only if it has stopped.
        /// </summary>
        private void btnInitCamera_Click(object? sender, EventArgs e)
        {
            for (uint i = 0; i < _camerasFound; i++)
            {
                InitCamera((int) i, _cameraArray[i]);
                InitializeFeed(_cameraArray[i], false);
            }
        }

        /// <summary>
        /// Draws a green cross at each rounded feature point, one horizontal and one vertical line,
        /// each five pixels long.
        /// </summary>
        public static void DrawFeatures(PointF[] featuresArray, Image<Rgb, Byte> imageClr)
        {
            foreach (PointF p in featuresArray)
            {
                Point a = new Point((int)(Math.Round(p.X) - 2.0), (int)(Math.Round(p.Y)));
                Point b = new Point((int)(Math.Round(p.X) + 2.0), (int)(Math.Round(p.Y)));
                Point c = new Point((int)(Math.Round(p.X)), (int)(Math.Round(p.Y) + 2.0));
                Point d = new Point((int)(Math.Round(p.X)), (int)(Math.Round(p.Y) - 2.0));
                CvInvoke.Line(imageClr, a, b, new MCvScalar(0, 255, 0), 1, LineType.EightConnected, 0);
                CvInvoke.Line(imageClr, c, d, new MCvScalar(0, 255, 0), 1, LineType.EightConnected, 0);

            }
        }

        /// <summary>
        /// Writes the array as CSV records with CsvHelper, using invariant culture, to a file named
        /// filename plus '.csv' in a fixed folder.
        /// </summary>
        public void SaveToCsv<T>(string filename, T[] dataToSave)
        {
            using (var writer = new StreamWriter("E:\\ModalRecordings\\" + filename + ".csv"))
            using (var csv = new CsvHelper.CsvWriter(writer, System.Globalization.CultureInfo.InvariantCulture, false))
            {
                csv.WriteRecords(dataToSave);
            }
        }

        /// <summary>
        /// The image control calls this with the full ROI list. An empty list is refused. When the
        /// list holds exactly one ROI, the drawing prompt is removed, the run settings panel is
        /// enabled and Start becomes available; later ROIs only replace the stored list.
        /// </summary>
        private enResult OnROIDefined(List<Roi> listROIs)
        {
            if (listROIs.Count == 0)
            {
                // No ROIs, must not have been a valid one
                return enResult.Failed;
            }

            if (listROIs.Count == 1)
            {
                ShowAnnotation(false);
                panel1.Enabled = true;
                SetButtonState(RunState.Stopped);
            }
            _currentROIs = listROIs;
           
            return enResult.OK;

         }
        private double[] GetTachTimerPhase(uint[] tachData)
        {
            List<double> result = new List<double>();

            for (int i = 0; i < tachData.Length; i++)
            {
                if (tachData[i] != 0x80000000)
                {
                    result.Add((double)(tachData[i] / 12e6));
                }
            }

            return result.ToArray();
        }
        private double TsToDouble(TimeStamp timeStamp)
        {
            return (double)timeStamp.cycleSeconds + ((double)timeStamp.cycleCount + (double)timeStamp.cycleOffset / 3072.0) / 8000.0;
        }

        /// <summary>
        /// Writes the frames buffered during the run into a new image file and shows its first
        /// frame. The number of frames written is the tach count in the flattened tach channel plus
        /// one. The starting offset back from the buffer head also adds the frames buffered beyond
        /// the running tach count, and it shrinks by one per frame written.
        /// </summary>
        private void SaveFrameBufferToFile(string filename)
        {
            uint samples_at_frame = 0;
            uint tachsBefore = CountTachs(_channelTach);

            // Both counters are uint. This difference is the number of frames buffered beyond the
            // counted tach edges, and it is 0 when _frameCount is below _tachCount.
            uint countAfterCapture     = (_frameCount > _tachCount) ? _frameCount - _tachCount : 0;

            string message = "Frames = {0}, Tachs = {1} Buffered Tachs = {2} Delta = {3} Buffered Frames = {4}";
            Console.WriteLine(message, _frameCount, _tachCount, tachsBefore, countAfterCapture, circFrameBuffer.Count());

            // With 396 tachs in the flattened record, _frameCount 400 and _tachCount 398,
            // start_index = 396 + 2 - 0 + 1 = 399. Then 397 frames are read at offsets 399 down to
            // 3, so the unsigned offset never reaches zero.
            uint start_index = tachsBefore + countAfterCapture - samples_at_frame + 1;

            _filename = filename;
            // Any existing file with that name is deleted, so the file is always created fresh.
            if (File.Exists(_filename))
            {
                File.Delete(_filename);
            }

            _imageFileAccess_In = new ImageFileAccess();

            // Header rates and size come from the controls at save time. Fmax is half the frame
            // rate, so 120 Hz gives 60.
            _recProps.ActualFramerate = (double)numFrameSync.Value;
            _recProps.Framerate = (double)numFrameSync.Value;
            _recProps.Fmax = _recProps.Framerate / 2;

            _recProps.Height = (ushort)numHeight.Value;
            _recProps.Width = (ushort)numWidth.Value;
            _imageFileAccess_In.InitializeImageFile(_filename, _recProps, false);

            DateTime newTime = DateTime.Now;
            double primaryTs = 0;
            bool first = true;

            uint numSpecifiedImages = tachsBefore + 1;
            for (uint i = 0; i < numSpecifiedImages; i++)
            {
                LightweightImage imageToSave = circFrameBuffer.ReadBeforeHead((int)start_index);
                DateTime saveImageTime;
                // The first frame gets the wall-clock time of saving. Each later frame gets that
                // time plus its camera-timestamp difference, at 10,000,000 DateTime ticks per
                // second; a negative difference has 128 added first.
                if (first)
                {
                    newTime = DateTime.Now;
                    primaryTs = TimeStamptoDouble(imageToSave._timeStamp);
                    saveImageTime = newTime;
                    first = false;
                }
                else
                {
                    double deltaTs = TimeStamptoDouble(imageToSave._timeStamp) - primaryTs;
                    if (deltaTs < 0)
                    {
                        deltaTs += 128;
                    }
                    saveImageTime = new DateTime(newTime.Ticks + (long)(deltaTs * 10000000.0));
                }


                // Frames are numbered from 0 in the order they are written.
                QUAVIREX_Image quavirexImg = new QUAVIREX_Image(imageToSave._bytes, i, saveImageTime);
                _imageFileAccess_In.AddImage(quavirexImg, false);

                // Back up one in the buffer.
                start_index = start_index - 1;
            }

            // The file is finalized with the number of frames written, then reopened so frame 0
            // can be read for display.
            _imageFileAccess_In.UpdateAndCloseImageFile(numSpecifiedImages);

            _imageFileAccess_In.OpenImageFile(_filename, out _recProps);

            _imageFileAccess_In.ReadImage(0, _recProps, out var tStamp, out ushort[] _bufferForDisplay16, true, out byte[] _bufferForDisplay, false, false);
            ushort bpp = (_recProps.ImageFormat == QUAVIREX.Common.enImageFormat.RAW12) ? (ushort)12 : (ushort)8;
            _imageControl.SetImage(_bufferForDisplay, _recProps.Width, _recProps.Height, bpp, _bufferForDisplay16, QUAVIREX.Common.enFrameOrientation.Original);
        
            _imageFileAccess_In.CloseImageFile();
            // The frame ring is released here; SetConfiguration builds a new one on the next
            // Start.
            circFrameBuffer.Release();
        }

        private void btnLoadFrames_Click(object? sender, EventArgs e)
        {
            uint[] tachArray0 = circBufferCh4.ReadLast(_samplesRequested);      // Counterintuitive - was generated on channel 4 and transferred to 0
            uint tachsBefore = 0;
            uint samples_at_frame = CountTachs(tachArray0, 0);

            // What frame above the 'new' frames of the whole tach/frames have we got since our acquisition started?
            uint countAfterCapture = (_frameCount > _tachCount) ? _frameCount - _tachCount : 0;  // this is our offset.
            string message = "Frames = {0}, Tachs = {1} Buffered Tachs = {2} Delta = {3} Buffered Frames = {4}";
            Console.WriteLine(message, _frameCount, _tachCount, samples_at_frame, countAfterCapture, circFrameBuffer.Count());

            uint start_index = samples_at_frame + countAfterCapture - tachsBefore;

            _filename = @"E:\ModalRecordings\pleasework.quavirex";
            if (File.Exists(_filename))
            {
                File.Delete(_filename);
            }

            _imageFileAccess_In = new ImageFileAccess();

            _recProps.ActualFramerate = (double)numFrameSync.Value;
            _recProps.Framerate       = (double)numFrameSync.Value;
            _recProps.Fmax            = _recProps.Framerate / 2;

            _recProps.Height = (ushort)numHeight.Value;
            _recProps.Width = (ushort)numWidth.Value;
            _imageFileAccess_In.InitializeImageFile(_filename, _recProps, false);

            DateTime newDateTime = System.DateTime.Now;
            double primaryTs = 0;
            bool first = true;


            for (uint i = 0; i < samples_at_frame; i++)
            {
                LightweightImage imageToSave = circFrameBuffer.ReadBeforeHead((int)start_index);
                DateTime  saveImageTime;
                if (first)
                {
                    newDateTime = System.DateTime.Now;
                    primaryTs = TimeStamptoDouble(imageToSave._timeStamp);
                    saveImageTime = newDateTime;
                    first = false;
                }
                else
                {
                    double deltaTs = TimeStamptoDouble(imageToSave._timeStamp) - primaryTs;
                    if (deltaTs < 0)
                    {
                        deltaTs += 128;
                    }
                    saveImageTime = new DateTime(newDateTime.Ticks + (long)(deltaTs * 10000000.0));
                }

                QUAVIREX_Image quavirexImg = new QUAVIREX_Image(imageToSave._bytes, i, saveImageTime);
                _imageFileAccess_In.AddImage(quavirexImg, false);

                // Back up one in the buffer.
                start_index--;
            }

            _imageFileAccess_In.UpdateAndCloseImageFile(samples_at_frame);
            _imageFileAccess_In.OpenImageFile(_filename, out _recProps);


            // Read and show the first frame.
            _imageFileAccess_In.ReadImage(0, _recProps, out var tStamp, out ushort[] _bufferForDisplay16, true, out byte[] _bufferForDisplay, false, false);
            ushort bpp = (_recProps.ImageFormat == QUAVIREX.Common.enImageFormat.RAW12) ? (ushort)12 : (ushort)8;
            _imageControl.SetImage(_bufferForDisplay, _recProps.Width, _recProps.Height, bpp, _bufferForDisplay16, QUAVIREX.Common.enFrameOrientation.Original);


            _imageFileAccess_In.ReadImage(0, _recProps, true, out tStamp, out _fullImageLeft, false);
            circFrameBuffer.Release();

         }
         

        /// <summary>
        /// Takes _samplesRequested values (pretrigger plus post-trigger, 19800 with the defaults)
        /// from each channel ring buffer through ReadLast. The frame-sync channel is converted to
        /// double for the plot record and the file.
        /// </summary>
        private void FlattenData()
        {
            _channel0 = circBufferCh0.ReadLast(_samplesRequested);
            _channel1 = circBufferCh1.ReadLast(_samplesRequested);
            _channel2 = circBufferCh2.ReadLast(_samplesRequested);
            _channelFrameSync = Array.ConvertAll(circBufferCh7.ReadLast(_samplesRequested), x => (double)x);
            _channelTach = circBufferCh4.ReadLast(_samplesRequested);
        }

        /// <summary>
        /// Writes the last run to the .mdl path shown in tbFullPath: a header with the frame and
        /// DAQ rates, the tach channel, AI0 to AI2 as DAQ channels 0 to 2 with frame sync as 3, and
        /// then the X displacement of each ROI by index.
        /// </summary>
        private void buttonSaveData_Click(object? sender, EventArgs e)
        {
            ModalFileAccess fa = new ModalFileAccess();
            string fileName = UpdateDisplayedFilename();

            fa.CreateModalFile(fileName, _frameSyncRate, _daqAcqRate);
            fa.OpenModalFile(fileName);

            fa.WriteTachData(_channelTach);
            fa.WriteDaqData(_channel0, 0);
            fa.WriteDaqData(_channel1, 1);
            fa.WriteDaqData(_channel2, 2);
            fa.WriteDaqData(_channelFrameSync, 3);

            for (int i = 0; i < _currentROIs.Count; i++) 
            {
                fa.WriteRoiData(_dispX[i], i);
            }
        }

        /// <summary>
        /// Combines the save folder with prefix_ID.mdl, so prefix Impact with ID 1 gives
        /// Impact_1.mdl. It shows the path in tbFullPath and repaints the form at once.
        /// </summary>
        private string UpdateDisplayedFilename()
        {
            string newFName = Path.Combine(_saveDirName, _saveFilePrefix + "_" + (numericMeasID.Value).ToString() + ".mdl");
            tbFullPath.Text = newFName;
            this.Refresh();
            return newFName;
        }

        /// <summary>
        /// Uses a file dialog as a folder picker. Name validation and the file-exists check are off
        /// and a placeholder name is preset, so accepting in any folder returns a path whose
        /// directory part becomes the save folder.
        /// </summary>
        private void dirChange_Click(object? sender, EventArgs e)
        {
            using (OpenFileDialog folderDialog = new OpenFileDialog())
            {
                folderDialog.ValidateNames = false;
                folderDialog.CheckFileExists = false;
                folderDialog.CheckPathExists = true;
                folderDialog.FileName = "Folder Selection.";
                if (folderDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(folderDialog.FileName))
                {
                    _saveDirName = Path.GetDirectoryName(folderDialog.FileName);
                    UpdateDisplayedFilename();
                }
            }

        }

        private void dataGridView2_CellContentClick(object? sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// Shows the left or right still according to _showLeftImage; the same flag decides which
        /// still ComputeDisplacement samples.
        /// </summary>
        private void ShowStereoImage()
        {
            if (_showLeftImage)
            {
                _imageControl.SetImage(null, null, _fullImageLeft);
            }
            else
            {
                _imageControl.SetImage(null, null, _fullImageRight);
            }
        }

        /// <summary>
        /// Left and Right switch the view, and each disables its own button so only the other one
        /// can be clicked.
        /// </summary>
        private void btnLeft_Click(object? sender, EventArgs e)
        {
            _showLeftImage = true;
            btnLeft.Enabled = false;
            btnRight.Enabled = true;
            ShowStereoImage();
        }

        private void btnRight_Click(object? sender, EventArgs e)
        {
            _showLeftImage = false;
            btnLeft.Enabled = true;
            btnRight.Enabled = false;
            ShowStereoImage();
        }

        private void btnGrab_Click(object? sender, EventArgs e)
        {
            // Grab a single image from the camera to show in our image control 
            CaptureSingleImage();
        }

        /// <summary>
        /// Stopped is the only state that enables Start. Armed shows 'Stop' but keeps the button
        /// disabled during the run, and Disabled shows 'Start' in gray.
        /// </summary>
        public void SetButtonState(RunState state)
        {
            switch (state)
            {
                case RunState.Stopped:
                    buttonStart.Text      = "Start";
                    buttonStart.BackColor = System.Drawing.Color.LightGreen;
                    buttonStart.Enabled   = true;
                    break;

                case RunState.Armed:
                    buttonStart.Text      = "Stop";
                    buttonStart.BackColor = System.Drawing.Color.Orange;
                    buttonStart.Enabled = false;
                    break;

                case RunState.Triggered:
                    buttonStart.Text      = "Triggered";
                    buttonStart.BackColor = System.Drawing.Color.Red;
                    buttonStart.Enabled = false;
                     break;

                case RunState.Disabled:
                    buttonStart.Text = "Start";
                    buttonStart.BackColor = System.Drawing.Color.LightGray;
                    buttonStart.Enabled   = false;
                    break;
            }
        }

     #endregion
    }
}
