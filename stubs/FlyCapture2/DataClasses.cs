// Stand-in for the data classes of the camera maker's managed wrapper (FlyCapture2Managed), which
// the first commit lacks: plain classes holding the fields that Translate.cs and the callers in
// 002, 003, 004 and 018 read and write, plus the camera GUID and the wrapper's exception.
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace FlyCapture2Managed
{
    // Camera identifier handed out by the bus manager.
    public class ManagedMELREMEXGuid
    {
        public uint value0;
        public uint value1;
        public uint value2;
        public uint value3;

        public override bool Equals(object obj)
        {
            ManagedMELREMEXGuid other = obj as ManagedMELREMEXGuid;
            return other != null && other.value0 == value0 && other.value1 == value1 &&
                   other.value2 == value2 && other.value3 == value3;
        }

        public override int GetHashCode()
        {
            return (int)(value0 ^ value1 ^ value2 ^ value3);
        }
    }

    // Error raised by every failing library call; Type tells what failed.
    public class FC2Exception : Exception, IDisposable
    {
        public FC2Exception(ErrorType type, string message) : base(message)
        {
            Type = type;
        }

        public ErrorType Type { get; private set; }

        public void Dispose()
        {
        }
    }

    public class CameraInfo
    {
        public uint serialNumber;
        public InterfaceType interfaceType;
        public DriverType driverType;
        public bool isColorCamera;
        public string modelName;
        public string vendorName;
        public string sensorInfo;
        public string sensorResolution;
        public string driverName;
        public string firmwareVersion;
        public string firmwareBuildTime;
        public BusSpeed maximumBusSpeed;
        public PCIeBusSpeed pcieBusSpeed;
        public BayerTileFormat bayerTileFormat;
        public ushort busNumber;
        public ushort nodeNumber;
        public uint iidcVersion;
        public uint gigEMajorVersion;
        public uint gigEMinorVersion;
        public string userDefinedName;
        public string xmlURL1;
        public string xmlURL2;
        public PhysicalAddress macAddress;
        public IPAddress ipAddress;
        public IPAddress subnetMask;
        public IPAddress defaultGateway;
        public uint ccpStatus;
        public uint applicationIPAddress;
        public uint applicationPort;
    }

    public class TimeStamp
    {
        public long seconds;
        public uint microSeconds;
        public uint cycleSeconds;
        public uint cycleCount;
        public uint cycleOffset;
    }

    public class FC2Config
    {
        public uint numBuffers;
        public uint numImageNotifications;
        public uint minNumImageNotifications;
        public int grabTimeout;
        public GrabMode grabMode;
        public BusSpeed isochBusSpeed;
        public BusSpeed asyncBusSpeed;
        public BandwidthAllocation bandwidthAllocation;
        public uint registerTimeoutRetries;
        public uint registerTimeout;
    }

    public class CameraProperty
    {
        public PropertyType type;
        public bool present;
        public bool absControl;
        public bool onePush;
        public bool onOff;
        public bool autoManualMode;
        public uint valueA;
        public uint valueB;
        public float absValue;
    }

    public class CameraPropertyInfo
    {
        public PropertyType type;
        public bool present;
        public bool autoSupported;
        public bool manualSupported;
        public bool onOffSupported;
        public bool onePushSupported;
        public bool absValSupported;
        public bool readOutSupported;
        public uint min;
        public uint max;
        public float absMin;
        public float absMax;
        public string units;
        public string unitAbbr;
    }

    public class Format7ImageSettings
    {
        public Mode mode;
        public uint offsetX;
        public uint offsetY;
        public uint width;
        public uint height;
        public PixelFormat pixelFormat;
    }

    public class Format7Info
    {
        public Mode mode;
        public uint maxWidth;
        public uint maxHeight;
        public uint offsetHStepSize;
        public uint offsetVStepSize;
        public uint imageHStepSize;
        public uint imageVStepSize;
        public uint pixelFormatBitField;
        public uint vendorPixelFormatBitField;
        public uint packetSize;
        public uint minPacketSize;
        public uint maxPacketSize;
        public float percentage;
    }

    public class Format7PacketInfo
    {
        public uint recommendedBytesPerPacket;
        public uint maxBytesPerPacket;
        public uint unitBytesPerPacket;
    }

    public class TriggerMode
    {
        public bool onOff;
        public uint polarity;
        public uint source;
        public uint mode;
        public uint parameter;
    }

    public class TriggerModeInfo
    {
        public bool present;
        public bool readOutSupported;
        public bool onOffSupported;
        public bool polaritySupported;
        public bool valueReadable;
        public uint sourceMask;
        public bool softwareTriggerSupported;
        public uint modeMask;
    }

    public class StrobeControl
    {
        public uint source;
        public bool onOff;
        public uint polarity;
        public float delay;
        public float duration;
    }

    public class StrobeInfo
    {
        public uint source;
        public bool present;
        public bool readOutSupported;
        public bool onOffSupported;
        public bool polaritySupported;
        public float minValue;
        public float maxValue;
    }

    public class EmbeddedImageInfoProperty
    {
        public bool available;
        public bool onOff;
    }

    public class EmbeddedImageInfo
    {
        public EmbeddedImageInfoProperty timestamp = new EmbeddedImageInfoProperty();
        public EmbeddedImageInfoProperty gain = new EmbeddedImageInfoProperty();
        public EmbeddedImageInfoProperty shutter = new EmbeddedImageInfoProperty();
        public EmbeddedImageInfoProperty brightness = new EmbeddedImageInfoProperty();
        public EmbeddedImageInfoProperty exposure = new EmbeddedImageInfoProperty();
        public EmbeddedImageInfoProperty whiteBalance = new EmbeddedImageInfoProperty();
        public EmbeddedImageInfoProperty frameCounter = new EmbeddedImageInfoProperty();
        public EmbeddedImageInfoProperty strobePattern = new EmbeddedImageInfoProperty();
        public EmbeddedImageInfoProperty GPIOPinState = new EmbeddedImageInfoProperty();
        public EmbeddedImageInfoProperty ROIPosition = new EmbeddedImageInfoProperty();
    }

    public class GigEStreamChannel
    {
        public uint networkInterfaceIndex;
        public uint hostPort;
        public bool doNotFragment;
        public uint packetSize;
        public uint interPacketDelay;
        public IPAddress destinationIpAddress;
        public uint sourcePort;
    }

    public class GigEConfig
    {
        public bool enablePacketResend;
    }

    public class GigEImageSettings
    {
        public uint offsetX;
        public uint offsetY;
        public uint width;
        public uint height;
        public PixelFormat pixelFormat;
    }

    public class GigEImageSettingsInfo
    {
        public uint maxWidth;
        public uint maxHeight;
        public uint offsetHStepSize;
        public uint offsetVStepSize;
        public uint imageHStepSize;
        public uint imageVStepSize;
        public uint pixelFormatBitField;
        public uint vendorPixelFormatBitField;
    }

    public class GigEProperty
    {
        public GigEPropertyType propType;
        public bool isReadable;
        public bool isWritable;
        public uint min;
        public uint max;
        public uint value;
    }

    public class FC2Version
    {
        public uint major;
        public uint minor;
        public uint type;
        public uint build;
    }

    public class SystemInfo
    {
        public OSType osType;
        public string osDescription;
        public ByteOrder byteOrder;
        public uint systemMemorySize;
        public string cpuDescription;
        public uint numCpuCores;
        public string driverList;
        public string libraryList;
        public string gpuDescription;
        public uint screenWidth;
        public uint screenHeight;
    }

    public class LutData
    {
        public bool supported;
        public bool enabled;
        public uint numBanks;
        public uint numChannels;
        public uint inputBitDepth;
        public uint outputBitDepth;
        public uint numEntries;
    }

    public class ImageMetadata
    {
        public uint embeddedTimeStamp;
        public uint embeddedGain;
        public uint embeddedShutter;
        public uint embeddedBrightness;
        public uint embeddedExposure;
        public uint embeddedWhiteBalance;
        public uint embeddedFrameCounter;
        public uint embeddedStrobePattern;
        public uint embeddedGPIOPinState;
        public uint embeddedROIPosition;
    }

    public class ConfigROM
    {
        public uint nodeVendorId;
        public uint chipIdHi;
        public uint chipIdLo;
        public uint unitSpecId;
        public uint unitSWVer;
        public uint unitSubSWVer;
        public uint vendorUniqueInfo0;
        public uint vendorUniqueInfo1;
        public uint vendorUniqueInfo2;
        public uint vendorUniqueInfo3;
        public string keyword;
    }

    public class H264Option
    {
        public float frameRate;
        public int width;
        public int height;
        public int bitrate;
    }

    public class MJPGOption
    {
        public float frameRate;
        public int quality;
    }

    public class AviOption
    {
        public float frameRate;
    }

    public class JpegOption
    {
        public bool progressive;
        public uint quality;
    }

    public class Jpg2Option
    {
        public uint quality;
    }

    public class TiffOption
    {
        public enum CompressionMethod
        {
            None = 1,
            PackBits,
            Deflate,
            AdobeDeflate,
            Ccittfax3,
            Ccittfax4,
            Lzw,
            Jpeg
        }

        public CompressionMethod compression;
    }

    public class PgmOption
    {
        public bool binaryFile;
    }

    public class PpmOption
    {
        public bool binaryFile;
    }

    public class PngOption
    {
        public bool interlaced;
        public uint compressionLevel;
    }
}
