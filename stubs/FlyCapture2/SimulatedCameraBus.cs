// Stand-in for the camera bus and the cameras behind the native FlyCapture2 library: a simulated
// bus whose cameras are counted from the environment (FLYCAP_SIM_USB_CAMERAS USB3 Grasshopper3
// cameras, FLYCAP_SIM_GIGE_CAMERAS GigE cameras; none when unset). Each camera keeps its settings
// (properties, Format7, trigger, strobes, configuration, GVCP registers, IP configuration) and
// delivers synthetic frames with time stamps, free-running at its FrameRate property or, with the
// trigger on, one per software trigger and one per edge of the trigger polarity on its trigger input
// GPIO3. GPIO3 is cabled to the frame clock output of the simulated DT9837A board (stand-in
// OpenLayers.Base, loaded in the same process): the cable is a multicast Action<long, bool> (time in
// Stopwatch ticks, new level) kept in the AppDomain's data under TriggerCableName, to which every
// camera adds its input and which the board calls on each change of its output's TTL level. The
// frames show the bench's target (SimulatedTarget.cs), which rings after each strike of the board's hammer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace FlyCapture2Managed
{
    internal static class SimulatedCameraBus
    {
        internal const string UsbCountVariable = "FLYCAP_SIM_USB_CAMERAS";
        internal const string GigECountVariable = "FLYCAP_SIM_GIGE_CAMERAS";

        private static readonly object s_lock = new object();
        private static List<SimulatedCamera> s_cameras;
        private static readonly Dictionary<IntPtr, KeyValuePair<EnumCallback, ManagedCallbackType>> s_callbacks =
            new Dictionary<IntPtr, KeyValuePair<EnumCallback, ManagedCallbackType>>();
        private static Dictionary<IntPtr, IntPtr> s_parameters = new Dictionary<IntPtr, IntPtr>();
        private static int s_nextHandle;

        // Cameras in bus order: USB cameras first, then GigE cameras.
        internal static List<SimulatedCamera> Cameras
        {
            get
            {
                lock (s_lock)
                {
                    if (s_cameras == null)
                    {
                        Rescan();
                    }
                    return new List<SimulatedCamera>(s_cameras);
                }
            }
        }

        internal static SimulatedCamera Find(ManagedMELREMEXGuid guid)
        {
            foreach (SimulatedCamera camera in Cameras)
            {
                if (camera.Guid.Equals(guid))
                {
                    return camera;
                }
            }
            throw new FC2Exception(ErrorType.NotFound, "Camera not found on the bus.");
        }

        // Reads the camera counts again; cameras that stay keep their state, arrivals and removals
        // are reported to the registered callbacks.
        internal static void Rescan()
        {
            List<SimulatedCamera> arrived = new List<SimulatedCamera>();
            List<SimulatedCamera> removed = new List<SimulatedCamera>();
            lock (s_lock)
            {
                List<SimulatedCamera> old = s_cameras ?? new List<SimulatedCamera>();
                List<SimulatedCamera> cameras = new List<SimulatedCamera>();
                int usb = ReadCount(UsbCountVariable);
                int gige = ReadCount(GigECountVariable);
                for (int i = 0; i < usb + gige; i++)
                {
                    bool isGigE = i >= usb;
                    uint serial = isGigE ? 18000001u + (uint)(i - usb) : 17000001u + (uint)i;
                    SimulatedCamera camera = old.Find(c => c.SerialNumber == serial);
                    if (camera == null)
                    {
                        camera = new SimulatedCamera(serial, isGigE, isGigE ? i - usb : i);
                        if (s_cameras != null)
                        {
                            arrived.Add(camera);
                        }
                    }
                    cameras.Add(camera);
                }
                foreach (SimulatedCamera camera in old)
                {
                    if (!cameras.Contains(camera))
                    {
                        camera.StopCapture();
                        removed.Add(camera);
                    }
                }
                s_cameras = cameras;
            }
            foreach (SimulatedCamera camera in arrived)
            {
                Notify(ManagedCallbackType.Arrival, camera.SerialNumber);
            }
            foreach (SimulatedCamera camera in removed)
            {
                Notify(ManagedCallbackType.Removal, camera.SerialNumber);
            }
        }

        private static int ReadCount(string variable)
        {
            int count;
            return int.TryParse(Environment.GetEnvironmentVariable(variable), out count) && count > 0 ? count : 0;
        }

        internal static IntPtr Register(EnumCallback callback, ManagedCallbackType type, IntPtr parameter)
        {
            lock (s_lock)
            {
                IntPtr handle = new IntPtr(++s_nextHandle);
                s_callbacks[handle] = new KeyValuePair<EnumCallback, ManagedCallbackType>(callback, type);
                s_parameters[handle] = parameter;
                return handle;
            }
        }

        internal static void Unregister(IntPtr handle)
        {
            lock (s_lock)
            {
                s_callbacks.Remove(handle);
                s_parameters.Remove(handle);
            }
        }

        // Bus events reach the callbacks on a thread of the library, as with the real driver.
        private static void Notify(ManagedCallbackType type, uint serialNumber)
        {
            List<KeyValuePair<EnumCallback, IntPtr>> targets = new List<KeyValuePair<EnumCallback, IntPtr>>();
            lock (s_lock)
            {
                foreach (KeyValuePair<IntPtr, KeyValuePair<EnumCallback, ManagedCallbackType>> entry in s_callbacks)
                {
                    if (entry.Value.Value == type)
                    {
                        targets.Add(new KeyValuePair<EnumCallback, IntPtr>(entry.Value.Key, s_parameters[entry.Key]));
                    }
                }
            }
            foreach (KeyValuePair<EnumCallback, IntPtr> target in targets)
            {
                KeyValuePair<EnumCallback, IntPtr> t = target;
                ThreadPool.QueueUserWorkItem(state => t.Key(t.Value, serialNumber));
            }
        }

        internal static SimulatedCamera FindByMac(PhysicalAddress macAddress)
        {
            foreach (SimulatedCamera camera in Cameras)
            {
                if (camera.IsGigE && camera.MacAddress.Equals(macAddress))
                {
                    return camera;
                }
            }
            throw new FC2Exception(ErrorType.NotFound, "No GigE camera with this MAC address answers on the bus.");
        }
    }

    internal sealed class SimulatedCamera
    {
        internal const uint SensorWidth = 1920;
        internal const uint SensorHeight = 1200;
        internal const uint MaxGigEPacketSize = 9000;
        private const uint MaxBytesPerPacket = 49152;

        internal readonly uint SerialNumber;
        internal readonly bool IsGigE;
        internal readonly ManagedMELREMEXGuid Guid;
        internal readonly PhysicalAddress MacAddress;
        internal IPAddress IpAddress;
        internal IPAddress SubnetMask;
        internal IPAddress DefaultGateway;
        internal readonly Dictionary<uint, uint> GvcpRegisters = new Dictionary<uint, uint>();
        internal readonly Dictionary<uint, uint> Registers = new Dictionary<uint, uint>();

        internal readonly object Sync = new object();
        private readonly Dictionary<PropertyType, CameraProperty> m_properties = new Dictionary<PropertyType, CameraProperty>();
        private readonly Dictionary<PropertyType, CameraPropertyInfo> m_propertyInfos = new Dictionary<PropertyType, CameraPropertyInfo>();
        private readonly Format7ImageSettings m_format7 = new Format7ImageSettings();
        private uint m_packetSize = MaxBytesPerPacket / 2;
        private readonly TriggerMode m_trigger = new TriggerMode();
        private readonly StrobeControl[] m_strobes = new StrobeControl[4];
        private readonly EmbeddedImageInfo m_embedded = new EmbeddedImageInfo();
        private readonly FC2Config m_config = new FC2Config();

        // Acquisition: time since power-up, frames due while free-running, software trigger times.
        private readonly Stopwatch m_clock = Stopwatch.StartNew();
        private readonly DateTime m_powerUp = DateTime.UtcNow;
        private bool m_capturing;
        private double m_captureStart;
        private long m_nextFrame;
        private readonly Queue<double> m_triggers = new Queue<double>();
        private uint m_frameCounter;

        internal const string TriggerCableName = "SimulatedBench.FrameClockCable";
        private const uint TriggerInputPin = 3;

        internal SimulatedCamera(uint serialNumber, bool isGigE, int index)
        {
            lock (AppDomain.CurrentDomain)
            {
                Delegate cable = AppDomain.CurrentDomain.GetData(TriggerCableName) as Delegate;
                AppDomain.CurrentDomain.SetData(TriggerCableName, Delegate.Combine(cable, new Action<long, bool>(OnTriggerInput)));
            }
            SimulatedTarget.Connect();
            SerialNumber = serialNumber;
            IsGigE = isGigE;
            Guid = new ManagedMELREMEXGuid { value0 = serialNumber, value1 = isGigE ? 3u : 2u, value2 = 0x5eed, value3 = (uint)index };
            if (isGigE)
            {
                // Locally administered MAC; the camera answers on the loopback network.
                MacAddress = new PhysicalAddress(new byte[] { 0x02, 0x00, 0x00, (byte)(serialNumber >> 16), (byte)(serialNumber >> 8), (byte)serialNumber });
                IpAddress = new IPAddress(new byte[] { 127, 0, 0, (byte)(10 + index) });
                SubnetMask = new IPAddress(new byte[] { 255, 0, 0, 0 });
                DefaultGateway = new IPAddress(new byte[] { 0, 0, 0, 0 });
                GvcpRegisters[0x14] = 0x6;      // IP configuration: DHCP and LLA on, persistent off
                GvcpRegisters[0x64C] = 0;       // persistent IP address
                GvcpRegisters[0x65C] = 0;       // persistent subnet mask
                GvcpRegisters[0x66C] = 0;       // persistent default gateway
            }
            AddProperty(PropertyType.FrameRate, 30f, 1f, 240f, "fps");
            AddProperty(PropertyType.Shutter, 10f, 0.005f, 1000f / 30f, "ms");
            AddProperty(PropertyType.Gain, 0f, 0f, 24f, "dB");
            AddProperty(PropertyType.AutoExposure, 0f, -7.5f, 2.5f, "EV");
            AddProperty(PropertyType.TriggerMode, 0f, 0f, 0f, "");
            m_format7.mode = Mode.Mode0;
            m_format7.width = SensorWidth;
            m_format7.height = SensorHeight;
            m_format7.pixelFormat = PixelFormat.PixelFormatRaw8;
            m_trigger.source = 7;
            for (uint n = 0; n < m_strobes.Length; n++)
            {
                m_strobes[n] = new StrobeControl { source = n };
            }
            m_embedded.timestamp.available = true;
            m_embedded.gain.available = true;
            m_embedded.shutter.available = true;
            m_embedded.frameCounter.available = true;
            m_config.numBuffers = 10;
            m_config.grabMode = GrabMode.DropFrames;
            m_config.grabTimeout = (int)GrabTimeout.Infinite;
            m_config.isochBusSpeed = isGigE ? BusSpeed.GigE_1000Base_T : BusSpeed.S5000;
            m_config.asyncBusSpeed = m_config.isochBusSpeed;
            m_config.bandwidthAllocation = BandwidthAllocation.On;
        }

        private void AddProperty(PropertyType type, float value, float min, float max, string units)
        {
            m_properties[type] = new CameraProperty { type = type, present = true, absControl = true, onOff = true, absValue = value };
            m_propertyInfos[type] = new CameraPropertyInfo
            {
                type = type, present = true, autoSupported = true, manualSupported = true, onOffSupported = true,
                absValSupported = true, readOutSupported = true, max = 4095, absMin = min, absMax = max, units = units, unitAbbr = units
            };
        }

        internal CameraInfo Info
        {
            get
            {
                CameraInfo info = new CameraInfo();
                info.serialNumber = SerialNumber;
                info.interfaceType = IsGigE ? InterfaceType.GigE : InterfaceType.Usb3;
                info.driverType = IsGigE ? DriverType.GigE_Filter : DriverType.Usb3_Pro;
                info.modelName = IsGigE ? "Simulated GigE Camera" : "Grasshopper3 GS3-U3-23S6M";
                info.vendorName = "VALVOBEX";
                info.sensorInfo = "Simulated mono CMOS sensor";
                info.sensorResolution = SensorWidth + "x" + SensorHeight;
                info.driverName = "Simulated camera driver";
                info.firmwareVersion = "1.0.0";
                info.firmwareBuildTime = "simulated";
                info.maximumBusSpeed = m_config.isochBusSpeed;
                info.pcieBusSpeed = PCIeBusSpeed.Unknown;
                info.bayerTileFormat = BayerTileFormat.None;
                info.userDefinedName = string.Empty;
                info.xmlURL1 = string.Empty;
                info.xmlURL2 = string.Empty;
                if (IsGigE)
                {
                    info.gigEMajorVersion = 1;
                    info.gigEMinorVersion = 2;
                    info.macAddress = MacAddress;
                    info.ipAddress = IpAddress;
                    info.subnetMask = SubnetMask;
                    info.defaultGateway = DefaultGateway;
                }
                return info;
            }
        }

        #region Settings

        internal CameraProperty GetProperty(PropertyType type)
        {
            lock (Sync)
            {
                CameraProperty stored;
                if (!m_properties.TryGetValue(type, out stored))
                {
                    return new CameraProperty { type = type };
                }
                return Copy(stored);
            }
        }

        internal void SetProperty(CameraProperty property)
        {
            lock (Sync)
            {
                CameraPropertyInfo info = GetPropertyInfo(property.type);
                if (!info.present)
                {
                    throw new FC2Exception(ErrorType.PropertyNotPresent, "Property is not present on this camera.");
                }
                if (property.absControl && info.absMax > info.absMin && (property.absValue < info.absMin || property.absValue > info.absMax))
                {
                    throw new FC2Exception(ErrorType.InvalidParameter, "Property value is out of range.");
                }
                CameraProperty stored = Copy(property);
                stored.present = true;
                m_properties[property.type] = stored;
                if (property.type == PropertyType.TriggerMode)
                {
                    m_trigger.onOff = property.onOff;
                }
            }
        }

        // The shutter can stay open at most one frame period of the current frame rate.
        internal CameraPropertyInfo GetPropertyInfo(PropertyType type)
        {
            lock (Sync)
            {
                CameraPropertyInfo info;
                if (!m_propertyInfos.TryGetValue(type, out info))
                {
                    return new CameraPropertyInfo { type = type };
                }
                if (type == PropertyType.Shutter)
                {
                    info.absMax = 1000f / m_properties[PropertyType.FrameRate].absValue;
                }
                return info;
            }
        }

        private static CameraProperty Copy(CameraProperty p)
        {
            return new CameraProperty
            {
                type = p.type, present = p.present, absControl = p.absControl, onePush = p.onePush, onOff = p.onOff,
                autoManualMode = p.autoManualMode, valueA = p.valueA, valueB = p.valueB, absValue = p.absValue
            };
        }

        internal static Format7Info GetFormat7Info(Mode mode, ref bool supported)
        {
            supported = mode == Mode.Mode0 || mode == Mode.Mode7;
            return new Format7Info
            {
                mode = mode, maxWidth = SensorWidth, maxHeight = SensorHeight, offsetHStepSize = 2, offsetVStepSize = 2,
                imageHStepSize = 16, imageVStepSize = 2, pixelFormatBitField = SupportedPixelFormats,
                packetSize = MaxBytesPerPacket / 2, minPacketSize = 16, maxPacketSize = MaxBytesPerPacket, percentage = 50f
            };
        }

        private const uint SupportedPixelFormats = unchecked((uint)PixelFormat.PixelFormatMono8) | (uint)PixelFormat.PixelFormatMono12 |
            (uint)PixelFormat.PixelFormatMono16 | (uint)PixelFormat.PixelFormatRaw8 | (uint)PixelFormat.PixelFormatRaw12 |
            (uint)PixelFormat.PixelFormatRaw16 | (uint)PixelFormat.PixelFormat422Yuv8;

        internal void GetFormat7Configuration(Format7ImageSettings settings, ref uint packetSize, ref float percentage)
        {
            lock (Sync)
            {
                settings.mode = m_format7.mode;
                settings.offsetX = m_format7.offsetX;
                settings.offsetY = m_format7.offsetY;
                settings.width = m_format7.width;
                settings.height = m_format7.height;
                settings.pixelFormat = m_format7.pixelFormat;
                packetSize = m_packetSize;
                percentage = 100f * m_packetSize / MaxBytesPerPacket;
            }
        }

        internal static Format7PacketInfo ValidateFormat7Settings(Format7ImageSettings settings, ref bool supported)
        {
            supported = (settings.mode == Mode.Mode0 || settings.mode == Mode.Mode7) &&
                        settings.width > 0 && settings.height > 0 &&
                        settings.offsetX + settings.width <= SensorWidth && settings.offsetY + settings.height <= SensorHeight &&
                        ((uint)settings.pixelFormat & SupportedPixelFormats) == (uint)settings.pixelFormat && settings.pixelFormat != 0;
            return new Format7PacketInfo { recommendedBytesPerPacket = MaxBytesPerPacket / 2, maxBytesPerPacket = MaxBytesPerPacket, unitBytesPerPacket = 16 };
        }

        internal void SetFormat7Configuration(Format7ImageSettings settings, uint packetSize)
        {
            bool supported = false;
            ValidateFormat7Settings(settings, ref supported);
            if (!supported || packetSize == 0 || packetSize > MaxBytesPerPacket)
            {
                throw new FC2Exception(ErrorType.InvalidSettings, "Format7 settings are not supported by the camera.");
            }
            lock (Sync)
            {
                m_format7.mode = settings.mode;
                m_format7.offsetX = settings.offsetX;
                m_format7.offsetY = settings.offsetY;
                m_format7.width = settings.width;
                m_format7.height = settings.height;
                m_format7.pixelFormat = settings.pixelFormat;
                m_packetSize = packetSize;
            }
        }

        internal TriggerMode GetTriggerMode()
        {
            lock (Sync)
            {
                return new TriggerMode { onOff = m_trigger.onOff, polarity = m_trigger.polarity, source = m_trigger.source, mode = m_trigger.mode, parameter = m_trigger.parameter };
            }
        }

        internal void SetTriggerMode(TriggerMode trigger)
        {
            lock (Sync)
            {
                m_trigger.onOff = trigger.onOff;
                m_trigger.polarity = trigger.polarity;
                m_trigger.source = trigger.source;
                m_trigger.mode = trigger.mode;
                m_trigger.parameter = trigger.parameter;
                m_properties[PropertyType.TriggerMode].onOff = trigger.onOff;
                m_triggers.Clear();
                Monitor.PulseAll(Sync);
            }
        }

        internal static TriggerModeInfo GetTriggerModeInfo()
        {
            return new TriggerModeInfo
            {
                present = true, readOutSupported = true, onOffSupported = true, polaritySupported = true, valueReadable = true,
                sourceMask = 0x8F, softwareTriggerSupported = true, modeMask = (1u << 0) | (1u << 1) | (1u << 14) | (1u << 15)
            };
        }

        internal StrobeControl GetStrobe(uint source)
        {
            CheckStrobe(source);
            lock (Sync)
            {
                StrobeControl s = m_strobes[source];
                return new StrobeControl { source = source, onOff = s.onOff, polarity = s.polarity, delay = s.delay, duration = s.duration };
            }
        }

        internal void SetStrobe(StrobeControl strobe)
        {
            CheckStrobe(strobe.source);
            lock (Sync)
            {
                m_strobes[strobe.source] = new StrobeControl { source = strobe.source, onOff = strobe.onOff, polarity = strobe.polarity, delay = strobe.delay, duration = strobe.duration };
            }
        }

        internal StrobeInfo GetStrobeInfo(uint source)
        {
            return new StrobeInfo { source = source, present = source < m_strobes.Length, readOutSupported = true, onOffSupported = true, polaritySupported = true, minValue = 0f, maxValue = 100f };
        }

        private void CheckStrobe(uint source)
        {
            if (source >= m_strobes.Length)
            {
                throw new FC2Exception(ErrorType.StrobeFailed, "No strobe on this source.");
            }
        }

        internal EmbeddedImageInfo EmbeddedImageInfo
        {
            get
            {
                lock (Sync)
                {
                    EmbeddedImageInfo copy = new EmbeddedImageInfo();
                    EmbeddedImageInfoProperty[] from = Properties(m_embedded);
                    EmbeddedImageInfoProperty[] to = Properties(copy);
                    for (int i = 0; i < from.Length; i++)
                    {
                        to[i].available = from[i].available;
                        to[i].onOff = from[i].onOff;
                    }
                    return copy;
                }
            }
            set
            {
                lock (Sync)
                {
                    EmbeddedImageInfoProperty[] from = Properties(value);
                    EmbeddedImageInfoProperty[] to = Properties(m_embedded);
                    for (int i = 0; i < from.Length; i++)
                    {
                        to[i].onOff = to[i].available && from[i].onOff;
                    }
                }
            }
        }

        private static EmbeddedImageInfoProperty[] Properties(EmbeddedImageInfo e)
        {
            return new[] { e.timestamp, e.gain, e.shutter, e.brightness, e.exposure, e.whiteBalance, e.frameCounter, e.strobePattern, e.GPIOPinState, e.ROIPosition };
        }

        internal FC2Config Configuration
        {
            get
            {
                lock (Sync)
                {
                    return new FC2Config
                    {
                        numBuffers = m_config.numBuffers, numImageNotifications = m_config.numImageNotifications,
                        minNumImageNotifications = m_config.minNumImageNotifications, grabTimeout = m_config.grabTimeout,
                        grabMode = m_config.grabMode, isochBusSpeed = m_config.isochBusSpeed, asyncBusSpeed = m_config.asyncBusSpeed,
                        bandwidthAllocation = m_config.bandwidthAllocation, registerTimeoutRetries = m_config.registerTimeoutRetries,
                        registerTimeout = m_config.registerTimeout
                    };
                }
            }
            set
            {
                lock (Sync)
                {
                    m_config.numBuffers = Math.Max(1u, value.numBuffers);
                    m_config.numImageNotifications = value.numImageNotifications;
                    m_config.minNumImageNotifications = value.minNumImageNotifications;
                    m_config.grabTimeout = value.grabTimeout;
                    m_config.grabMode = value.grabMode;
                    m_config.isochBusSpeed = value.isochBusSpeed;
                    m_config.asyncBusSpeed = value.asyncBusSpeed;
                    m_config.bandwidthAllocation = value.bandwidthAllocation;
                    m_config.registerTimeoutRetries = value.registerTimeoutRetries;
                    m_config.registerTimeout = value.registerTimeout;
                    Monitor.PulseAll(Sync);
                }
            }
        }

        #endregion

        #region Acquisition

        internal static uint BitsPerPixel(PixelFormat format)
        {
            switch (format)
            {
                case PixelFormat.PixelFormatMono8:
                case PixelFormat.PixelFormatRaw8:
                    return 8;
                case PixelFormat.PixelFormatMono12:
                case PixelFormat.PixelFormatRaw12:
                case PixelFormat.PixelFormat411Yuv8:
                    return 12;
                case PixelFormat.PixelFormatMono16:
                case PixelFormat.PixelFormatRaw16:
                case PixelFormat.PixelFormatSignedMono16:
                case PixelFormat.PixelFormat422Yuv8:
                    return 16;
                case PixelFormat.PixelFormat444Yuv8:
                case PixelFormat.PixelFormatRgb8:
                case PixelFormat.PixelFormatBgr:
                    return 24;
                case PixelFormat.PixelFormatRgbu:
                case PixelFormat.PixelFormatBgru:
                    return 32;
                case PixelFormat.PixelFormatRgb16:
                case PixelFormat.PixelFormatSignedRgb16:
                case PixelFormat.PixelFormatBgr16:
                    return 48;
                case PixelFormat.PixelFormatBgru16:
                    return 64;
                default:
                    return 0;
            }
        }

        private double Now
        {
            get { return m_clock.Elapsed.TotalSeconds; }
        }

        internal void StartCapture()
        {
            lock (Sync)
            {
                if (m_capturing)
                {
                    throw new FC2Exception(ErrorType.IsochAlreadyStarted, "Isochronous transfer has already been started.");
                }
                m_capturing = true;
                m_captureStart = Now;
                m_nextFrame = 0;
                m_triggers.Clear();
            }
        }

        // Stops streaming and releases a RetrieveBuffer that waits for a frame.
        internal void StopCapture()
        {
            lock (Sync)
            {
                m_capturing = false;
                m_triggers.Clear();
                Monitor.PulseAll(Sync);
            }
        }

        internal void FireSoftwareTrigger()
        {
            lock (Sync)
            {
                if (m_capturing && m_trigger.onOff)
                {
                    QueueTrigger(Now);
                }
            }
        }

        // A level change on GPIO3 at the time in Stopwatch ticks: the edge of the trigger polarity
        // (1 rising, 0 falling) takes a frame when the trigger is on with GPIO3 as its source.
        private void OnTriggerInput(long ticks, bool high)
        {
            lock (Sync)
            {
                if (m_capturing && m_trigger.onOff && m_trigger.source == TriggerInputPin && high == (m_trigger.polarity == 1))
                {
                    QueueTrigger(Now - (double)(Stopwatch.GetTimestamp() - ticks) / Stopwatch.Frequency);
                }
            }
        }

        private void QueueTrigger(double time)
        {
            if (m_triggers.Count >= m_config.numBuffers)
            {
                m_triggers.Dequeue();
            }
            m_triggers.Enqueue(time);
            Monitor.PulseAll(Sync);
        }

        // Waits for the next frame (the oldest buffered one, or the newest with DropFrames) within
        // grabTimeout and returns its exposure time; the frame's geometry is read under the same lock.
        internal double WaitForFrame(out Format7ImageSettings geometry, out uint frameCounter)
        {
            lock (Sync)
            {
                double deadline = m_config.grabTimeout < 0 ? double.MaxValue : Now + m_config.grabTimeout / 1000.0;
                double frameTime;
                while (true)
                {
                    if (!m_capturing)
                    {
                        throw new FC2Exception(ErrorType.IsochNotStarted, "Isochronous transfer has not been started.");
                    }
                    double now = Now;
                    double wait;
                    if (m_trigger.onOff)
                    {
                        if (m_triggers.Count > 0)
                        {
                            frameTime = m_triggers.Dequeue();
                            break;
                        }
                        wait = deadline - now;
                    }
                    else
                    {
                        double period = 1.0 / Math.Max(1f, m_properties[PropertyType.FrameRate].absValue);
                        long latest = (long)Math.Floor((now - m_captureStart) / period);
                        long oldestKept = m_config.grabMode == GrabMode.DropFrames ? latest : latest - m_config.numBuffers + 1;
                        m_nextFrame = Math.Max(m_nextFrame, oldestKept);
                        if (m_nextFrame <= latest)
                        {
                            frameTime = m_captureStart + m_nextFrame * period;
                            m_nextFrame++;
                            break;
                        }
                        wait = Math.Min(deadline, m_captureStart + m_nextFrame * period) - now;
                    }
                    if (now >= deadline)
                    {
                        throw new FC2Exception(ErrorType.Timeout, "Timed out waiting for an image.");
                    }
                    Monitor.Wait(Sync, TimeSpan.FromSeconds(Math.Max(0.001, Math.Min(wait, 1.0))));
                }
                geometry = new Format7ImageSettings
                {
                    mode = m_format7.mode, offsetX = m_format7.offsetX, offsetY = m_format7.offsetY,
                    width = m_format7.width, height = m_format7.height, pixelFormat = m_format7.pixelFormat
                };
                frameCounter = m_frameCounter++;
                return frameTime;
            }
        }

        // The Stopwatch time (as the bench's cables count it) of a camera time in seconds since power-up.
        internal long StopwatchTicks(double cameraSeconds)
        {
            return Stopwatch.GetTimestamp() - m_clock.ElapsedTicks + (long)(cameraSeconds * Stopwatch.Frequency);
        }

        // Camera time stamp: wall-clock seconds plus the 128 s cycle counter (8000 cycles of 3072
        // offsets per second) counted from power-up.
        internal TimeStamp MakeTimeStamp(double cameraSeconds)
        {
            DateTime wall = m_powerUp.AddSeconds(cameraSeconds);
            long unixTicks = wall.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
            double cycles = (cameraSeconds % 128.0) * 8000.0;
            uint cycleCount = (uint)Math.Floor(cycles);
            return new TimeStamp
            {
                seconds = unixTicks / TimeSpan.TicksPerSecond,
                microSeconds = (uint)(unixTicks % TimeSpan.TicksPerSecond / 10),
                cycleSeconds = cycleCount / 8000,
                cycleCount = cycleCount % 8000,
                cycleOffset = (uint)((cycles - cycleCount) * 3072.0)
            };
        }

        #endregion
    }
}
