/*
 * Copies data between the managed wrapper types and the native FlyCapture2 structures in both
 * directions. Every enum conversion is a plain cast that keeps the integer value, so it relies on
 * both enums having matching numbers. ToMgd reads a native struct through raw pointers at fixed
 * byte offsets and writes the values into the fields of an existing managed object, while ToNative
 * writes those same offsets back from a managed object. Nested data goes through the smaller
 * overloads: embedded image info through its per-property overload, stream channels and camera
 * info through the address overloads, and structs that hold enum fields through translate. No
 * state is shared, and every conversion is a static member.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices; // For Marshal.


namespace FlyCapture2Managed
{
    // A class for translating between native structures and their managed counterparts.
    internal sealed class Translate: IDisposable
    {      
        /// <summary>
        /// Because the constructor is private, only code inside this class can create an instance,
        /// so callers use the static members directly.
        /// </summary>
        private Translate()
        {
        }

        /// <summary>
        /// Like every translate overload here, this is an unchecked cast. A value with no named
        /// member on the other side is passed through as an unnamed enum value and does not throw.
        /// </summary>
        static internal FlyCapture2.GigEPropertyType translate(GigEPropertyType propType)
        {
            FlyCapture2.GigEPropertyType newProp = (FlyCapture2.GigEPropertyType)propType;
            return newProp;
        }

        /// <summary>
        /// Reverse direction of the cast above. Together the two casts round-trip any value
        /// unchanged, for example 3 goes to native 3 and back to 3.
        /// </summary>
        static internal GigEPropertyType translate(FlyCapture2.GigEPropertyType propType)
        {
            GigEPropertyType newProp = (GigEPropertyType)propType;
            return newProp;
        }

        static internal FlyCapture2.ByteOrder translate(ByteOrder byteOrder)
        {
            FlyCapture2.ByteOrder newByteOrder = (FlyCapture2.ByteOrder)byteOrder;
            return newByteOrder;
        }

        static internal ByteOrder translate(FlyCapture2.ByteOrder byteOrder)
        {
            ByteOrder newByteOrder = (ByteOrder)byteOrder;
            return newByteOrder;
        }

        /// <summary>
        /// The OS type conversions are used by the SystemInfo reader below.
        /// </summary>
        static internal FlyCapture2.OSType translate(OSType osType)
        {
            FlyCapture2.OSType newOSType = (FlyCapture2.OSType)osType;
            return newOSType;
        }

        static internal OSType translate(FlyCapture2.OSType osType)
        {
            OSType newOSType = (OSType)osType;
            return newOSType;
        }

        // For translate between managed and native ImageStatistics enums
        static internal FlyCapture2.ImageStatistics.StatisticsChannel translate(
            StatisticsChannel channel)
        {
            FlyCapture2.ImageStatistics.StatisticsChannel newChannel =
                (FlyCapture2.ImageStatistics.StatisticsChannel)channel;
            return newChannel;
        }

        /// <summary>
        /// The cast keeps the channel's integer value, so native channel 2 becomes managed channel
        /// 2.
        /// </summary>
        static internal StatisticsChannel translate(FlyCapture2.ImageStatistics.StatisticsChannel channel)
        {
            StatisticsChannel newChannel = (StatisticsChannel)channel;
            return newChannel;
        }

        /// <summary>
        /// Used by the TIFF option writer, which stores the translated compression value as a
        /// 32-bit integer.
        /// </summary>
        static internal FlyCapture2.TIFFOption.CompressionMethod translate(TiffOption.CompressionMethod method)
        {
            FlyCapture2.TIFFOption.CompressionMethod newMethod =
                (FlyCapture2.TIFFOption.CompressionMethod)method;
            return newMethod;
        }

        static internal TiffOption.CompressionMethod translate(FlyCapture2.TIFFOption.CompressionMethod method)
        {
            TiffOption.CompressionMethod newMethod =
                (TiffOption.CompressionMethod)method;
            return newMethod;
        }

        static internal FlyCapture2.ImageFileFormat translate(ImageFileFormat fileFmt)
        {
            FlyCapture2.ImageFileFormat newFileFmt = (FlyCapture2.ImageFileFormat)fileFmt;
            return newFileFmt;
        }

        static internal ImageFileFormat translate(FlyCapture2.ImageFileFormat fileFmt)
        {
            ImageFileFormat newFileFmt = (ImageFileFormat)fileFmt;
            return newFileFmt;
        }

        static internal FlyCapture2.ColorProcessingAlgorithm translate(ColorProcessingAlgorithm algorithm)
        {
            FlyCapture2.ColorProcessingAlgorithm newAlgorithm = (FlyCapture2.ColorProcessingAlgorithm)algorithm;
            return newAlgorithm;
        }

        static internal ColorProcessingAlgorithm translate(FlyCapture2.ColorProcessingAlgorithm algorithm)
        {
            ColorProcessingAlgorithm newAlgorithm = (ColorProcessingAlgorithm)algorithm;
            return newAlgorithm;
        }

        // For translate between managed and native PCIeBusSpeedSpeed enums
        static internal FlyCapture2.PCIeBusSpeed translate(PCIeBusSpeed pcieBusSpeed)
        {
            FlyCapture2.PCIeBusSpeed newBusSpeed = (FlyCapture2.PCIeBusSpeed)pcieBusSpeed;
            return newBusSpeed;
        }

        /// <summary>
        /// Used by the CameraInfo reader for the PCIe speed field at byte 3612.
        /// </summary>
        static internal PCIeBusSpeed translate(FlyCapture2.PCIeBusSpeed pcieBusSpeed)
        {
            PCIeBusSpeed newBusSpeed = (PCIeBusSpeed)pcieBusSpeed;
            return newBusSpeed;
        }

        // For translate between managed and native BusSpeedSpeed enums
        static internal FlyCapture2.BusSpeed translate(BusSpeed busSpeed)
        {
            FlyCapture2.BusSpeed newBusSpeed = (FlyCapture2.BusSpeed)busSpeed;
            return newBusSpeed;
        }

        /// <summary>
        /// Used by the CameraInfo reader and by the FC2Config reader for its isochronous and
        /// asynchronous speed fields.
        /// </summary>
        static internal BusSpeed translate(FlyCapture2.BusSpeed busSpeed)
        {
            BusSpeed newBusSpeed = (BusSpeed)busSpeed;
            return newBusSpeed;
        }

        // For translate between managed and native Mode enums
        static internal FlyCapture2.Mode translate(Mode mode)
        {
            FlyCapture2.Mode newMode = (FlyCapture2.Mode)mode;
            return newMode;
        }

        static internal Mode translate(FlyCapture2.Mode mode)
        {
            Mode newMode = (Mode)mode;
            return newMode;
        }

        // For translate between managed and native BayerTileFormat enums
        static internal FlyCapture2.BayerTileFormat translate(BayerTileFormat bayerFormat)
        {
            FlyCapture2.BayerTileFormat newFormat = (FlyCapture2.BayerTileFormat)bayerFormat;
            return newFormat;
        }

        static internal BayerTileFormat translate(FlyCapture2.BayerTileFormat bayerFormat)
        {
            BayerTileFormat newFormat = (BayerTileFormat)bayerFormat;
            return newFormat;
        }

        // For translate between managed and native PixelFormat enums
        static internal FlyCapture2.PixelFormat translate(PixelFormat pixelFormat)
        {
            FlyCapture2.PixelFormat newPixelFormat = (FlyCapture2.PixelFormat)pixelFormat;
            return newPixelFormat;
        }

        /// <summary>
        /// Used by the GigE image settings and Format7 settings readers, which first widen the raw
        /// 32-bit value to uint and cast it to the native enum.
        /// </summary>
        static internal PixelFormat translate(FlyCapture2.PixelFormat pixelFormat)
        {
            PixelFormat newPixelFormat = (PixelFormat)pixelFormat;
            return newPixelFormat;
        }

        // For translate between managed and native VideoMode and FrameRate enums
        static internal FlyCapture2.VideoMode translate(VideoMode videoMode)
        {
            FlyCapture2.VideoMode newVideoMode = (FlyCapture2.VideoMode)videoMode;
            return newVideoMode;
        }

        static internal VideoMode translate(FlyCapture2.VideoMode videoMode)
        {
            VideoMode newVideoMode = (VideoMode)videoMode;
            return newVideoMode;
        }

        static internal FlyCapture2.FrameRate translate(FrameRate frmRate)
        {
            FlyCapture2.FrameRate newFrmRate = (FlyCapture2.FrameRate)frmRate;
            return newFrmRate;
        }

        static internal FrameRate translate(FlyCapture2.FrameRate frmRate)
        {
            FrameRate newFrmRate =(FrameRate)frmRate;
            return newFrmRate;
        }


        static internal FlyCapture2.PropertyType translate(PropertyType propertyType)
        {
            FlyCapture2.PropertyType newPropType = (FlyCapture2.PropertyType)propertyType;
            return newPropType;
        }

        static internal PropertyType translate(FlyCapture2.PropertyType propertyType)
        {
            PropertyType newPropType = (PropertyType)propertyType;
            return newPropType;
        }

        static internal FlyCapture2.DriverType translate(DriverType driverType)
        {
            FlyCapture2.DriverType newDriverType = (FlyCapture2.DriverType)driverType;
            return newDriverType;
        }

        static internal DriverType translate(FlyCapture2.DriverType driverType)
        {
            DriverType newDriverType = (DriverType)driverType;
            return newDriverType;
        }

        static internal FlyCapture2.InterfaceType translate(InterfaceType interfaceType)
        {
            FlyCapture2.InterfaceType newInterfaceType = (FlyCapture2.InterfaceType)interfaceType;
            return newInterfaceType;
        }

        static internal InterfaceType translate(FlyCapture2.InterfaceType interfaceType)
        {
            InterfaceType newInterfaceType = (InterfaceType)interfaceType;
            return newInterfaceType;
        }

        static internal FlyCapture2.BandwidthAllocation translate(BandwidthAllocation bandwidthAllocation)
        {
            FlyCapture2.BandwidthAllocation newBandwidthAllocation = (FlyCapture2.BandwidthAllocation)bandwidthAllocation;
            return newBandwidthAllocation;
        }

        static internal BandwidthAllocation translate(FlyCapture2.BandwidthAllocation bandwidthAllocation)
        {
            BandwidthAllocation newBandwidthAllocation = (BandwidthAllocation)bandwidthAllocation;
            return newBandwidthAllocation;
        }

        static internal FlyCapture2.GrabMode translate(GrabMode grabMode)
        {
            FlyCapture2.GrabMode newGrabMode = (FlyCapture2.GrabMode)grabMode;
            return newGrabMode;
        }

        static internal GrabMode translate(FlyCapture2.GrabMode grabMode)
        {
            GrabMode newGrabMode = (GrabMode)grabMode;
            return newGrabMode;
        }

        static internal FlyCapture2.ErrorType translate(ErrorType errorType)
        {
            FlyCapture2.ErrorType newErrorType = (FlyCapture2.ErrorType)errorType;
            return newErrorType;
        }

        static internal ErrorType translate(FlyCapture2.ErrorType errorType)
        {
            ErrorType newErrorType = (ErrorType)errorType;
            return newErrorType;
        }

        /// <summary>
        /// Reads seven 4-byte slots: interface index at byte 0, host port at 4, a one-byte flag at
        /// 8, packet size at 12, inter-packet delay at 16, the IPv4 address at 20 and source port
        /// at 24. This matches the layout the matching ToNative writes.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.GigEStreamChannel* pNative,
            GigEStreamChannel mgd)
        {
            Int32* pInt = (Int32*)pNative;
            mgd.networkInterfaceIndex = (uint)*pInt++;
            mgd.hostPort = (uint)*pInt++;
            // Only the first byte of slot 2 holds the flag. Advancing pInt by a whole slot steps
            // over the remaining three bytes, so packetSize is read at byte 12.
            Byte* pByte = (Byte*)pInt++;
            // Any nonzero byte counts as true, not only 1.
            mgd.doNotFragment = ((*pByte++) != 0);
            mgd.packetSize = (uint)*pInt++;
            mgd.interPacketDelay = (uint)*pInt++;
            // The address overload takes its target by ref and replaces it with a new IPAddress.
            // The value goes through a local and is stored back afterwards, and the old address is
            // never read.
            IPAddress destinationIpAddress = mgd.destinationIpAddress;
            Translate.ToMgd((FlyCapture2.IPAddress*)pInt++, ref destinationIpAddress);
            mgd.destinationIpAddress = destinationIpAddress;
            mgd.sourcePort = (uint)*pInt;
        }

        /// <summary>
        /// Reads only the first byte of the struct. A nonzero byte turns packet resend on.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.GigEConfig* pNative,
            GigEConfig mgd)
        {
            Byte* pByte = (Byte*)pNative;
            mgd.enablePacketResend = ((Byte)(*pByte) != 0);
        }

        /// <summary>
        /// Reads offsetX, offsetY, width and height from bytes 0, 4, 8 and 12, and the pixel format
        /// from byte 16.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.GigEImageSettings* pNative,
            GigEImageSettings mgd)
        {
            Int32* pInt = (Int32*)pNative;
            mgd.offsetX = (uint)*pInt++;
            mgd.offsetY = (uint)*pInt++;
            mgd.width = (uint)*pInt++;
            mgd.height = (uint)*pInt++;
            // pInt is not advanced here because this is the last field read.
            FlyCapture2.PixelFormat pf = (FlyCapture2.PixelFormat)((uint)*pInt);
            mgd.pixelFormat = Translate.translate(pf);            

        }

        /// <summary>
        /// Reads eight consecutive 32-bit values from bytes 0 through 28 in the field order shown.
        /// Each is reinterpreted as uint without a range check.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.GigEImageSettingsInfo* pNative,
            GigEImageSettingsInfo mgd)
        {
            Int32* pInt = (Int32*)pNative;
            mgd.maxWidth = (uint)*pInt++;
            mgd.maxHeight = (uint)*pInt++;
            mgd.offsetHStepSize = (uint)*pInt++;
            mgd.offsetVStepSize = (uint)*pInt++;
            mgd.imageHStepSize = (uint)*pInt++;
            mgd.imageVStepSize = (uint)*pInt++;
            mgd.pixelFormatBitField = (uint)*pInt++;
            mgd.vendorPixelFormatBitField = (uint)*pInt;
        }

        /// <summary>
        /// Layout read here: property type at byte 0, readable and writable flags at bytes 4 and 5,
        /// then min, max and value at bytes 8, 12 and 16.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.GigEProperty* pNative,
            GigEProperty mgd)
        {
            Int32* pInt = (Int32*)pNative;
            FlyCapture2.GigEPropertyType propType = (FlyCapture2.GigEPropertyType)((UInt32)(*(pInt++)));
            mgd.propType = Translate.translate(propType);
            Byte* pByte = (Byte*)pInt;
            mgd.isReadable = ((*(pByte++)) != 0);
            mgd.isWritable = ((*(pByte++)) != 0);
            // Jumps back to the struct start plus two slots (byte 8). This skips the padding after
            // the two flag bytes instead of counting it from pByte.
            pInt = (Int32*)pNative + 2;
            mgd.min = (uint)*pInt++;
            mgd.max = (uint)*pInt++;
            mgd.value = (uint)*pInt;
        }

        /// <summary>
        /// Copies exactly six bytes starting at the struct address and replaces the caller's
        /// reference with a new PhysicalAddress. Whatever the caller passed in, including null, is
        /// ignored.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.MACAddress* pNative, 
            ref PhysicalAddress mgd)
        {
            Byte[] data = new Byte[6];

            for (int i = 0; i < 6; i++)
            {
                data[i] = ((Byte*)pNative)[i];
            }
            mgd = new PhysicalAddress(data);

        }

        /// <summary>
        /// Copies four bytes in memory order and builds an IPv4 IPAddress from them, so bytes 10,
        /// 0, 0, 5 give 10.0.0.5. The incoming reference is ignored and replaced.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.IPAddress* pNative, 
            ref IPAddress mgd)
        {
            Byte[] data = new Byte[4];

            for (int i = 0; i < 4; i++)
            {
                data[i] = ((Byte*)pNative)[i];                
            }
            mgd = new IPAddress(data);

        }

        /// <summary>
        /// Reads major, minor, type and build as four consecutive 32-bit values at bytes 0, 4, 8
        /// and 12.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.FC2Version* pNative, 
            FC2Version mgd)
        {
            Int32* pInt = (Int32*)pNative;
            mgd.major = (uint)*(pInt++);
            mgd.minor = (uint)*(pInt++);
            mgd.type = (uint)*(pInt++);
            mgd.build = (uint)*pInt;

        }

        /// <summary>
        /// Walks a layout of mixed integers and fixed 512-byte character buffers. Each string is
        /// read with the sbyte* String constructor, which stops at the first zero byte.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.SystemInfo* pNative, 
            SystemInfo mgd)
        {
            Int32* pInt = (Int32*)pNative;
            FlyCapture2.OSType osType = (FlyCapture2.OSType)((UInt32)(*(pInt++)));
            mgd.osType = Translate.translate(osType);

            sbyte* pSByte = (sbyte*)pInt;
            // The OS description starts at byte 4, right after the OS type.
            mgd.osDescription = new String(pSByte);

            // The byte order is read 512 bytes after the description start, at byte 516. System
            // memory size follows at 520.
            pSByte = (sbyte*)pInt + 512;
            pInt = (Int32*)pSByte;
            FlyCapture2.ByteOrder byteOrder = (FlyCapture2.ByteOrder)((UInt32)(*(pInt++)));
            mgd.byteOrder = Translate.translate(byteOrder);
            
            mgd.systemMemorySize = (uint)*(pInt++);

            pSByte = (sbyte*)pInt;
            // The CPU description starts at byte 524.
            mgd.cpuDescription = new String(pSByte);

            // The core count sits 512 bytes past the CPU description, at byte 1036. pInt then
            // points to byte 1040, where the driver list starts.
            pInt = (Int32*)(pSByte + 512);
            mgd.numCpuCores = (uint)*(pInt++);

            pSByte = (sbyte*)pInt;
            mgd.driverList = new String(pSByte);

            pSByte = (sbyte*)pInt + 512;
            // The library list is 512 bytes after the driver list, at byte 1552.
            mgd.libraryList = new String(pSByte);

            // Measured from the driver list start, 1024 bytes on gives byte 2064 for the GPU
            // description.
            pSByte = (sbyte*)pInt + 1024;
            mgd.gpuDescription = new String(pSByte);

            // Screen width and height follow the GPU buffer at bytes 2576 and 2580.
            pInt = (Int32*)(pSByte + 512);
            mgd.screenWidth = (uint)*(pInt++);
            mgd.screenHeight = (uint)*pInt;

        }

        /// <summary>
        /// Treats the native struct as ten consecutive property entries. The pointer steps by the
        /// native entry size each time, so the call order must match the native field order from
        /// timestamp to ROI position. Each call fills the existing managed sub-object in place.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.EmbeddedImageInfo* pNative, 
            EmbeddedImageInfo mgd)
        {
            FlyCapture2.EmbeddedImageInfoProperty* pTimestamp = (FlyCapture2.EmbeddedImageInfoProperty*)pNative;
            ToMgd(pTimestamp++, mgd.timestamp);
            ToMgd(pTimestamp++, mgd.gain);
            ToMgd(pTimestamp++, mgd.shutter);
            ToMgd(pTimestamp++, mgd.brightness);
            ToMgd(pTimestamp++, mgd.exposure);
            ToMgd(pTimestamp++, mgd.whiteBalance);
            ToMgd(pTimestamp++, mgd.frameCounter);
            ToMgd(pTimestamp++, mgd.strobePattern);
            ToMgd(pTimestamp++, mgd.GPIOPinState);
            ToMgd(pTimestamp++, mgd.ROIPosition);
        }

        /// <summary>
        /// The first byte gives the availability flag and the second the on/off flag, each true
        /// when nonzero.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.EmbeddedImageInfoProperty* pNative, 
            EmbeddedImageInfoProperty mgd)
        {
            Byte* pByte = (Byte*)pNative;
            mgd.available = (*(pByte++) != 0);
            mgd.onOff = (*(pByte++) != 0);
        }

        /// <summary>
        /// Two flag bytes at offsets 0 and 1 are followed by five 32-bit counts starting at byte 4:
        /// banks, channels, input depth, output depth and entries.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.LUTData* pNative,
            LutData mgd)
        {
            Byte* pByte = (Byte*)pNative;
            mgd.supported = ((*pByte++) != 0);
            mgd.enabled =  ((*pByte++) != 0);

            // Casting to Int32* before adding 1 moves four bytes, to the start of the first count.
            // This skips the two unused padding bytes after the flags.
            Int32* pInt = (Int32*)pNative + 1;
            mgd.numBanks = (uint)*(pInt)++;
            mgd.numChannels = (uint)*(pInt)++;
            mgd.inputBitDepth = (uint)*(pInt)++;
            mgd.outputBitDepth = (uint)*(pInt)++;
            mgd.numEntries = (uint)*(pInt)++;
        }

        /// <summary>
        /// Reads ten consecutive 32-bit values in the order shown. Each is reinterpreted as uint
        /// without checking sign.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.ImageMetadata* pNative, 
            ImageMetadata mgd)
        {
            Int32* pInt = (Int32*)pNative;
            mgd.embeddedTimeStamp = (uint)*(pInt++);
            mgd.embeddedGain = (uint)*(pInt++);
            mgd.embeddedShutter = (uint)*(pInt++);
            mgd.embeddedBrightness = (uint)*(pInt++);
            mgd.embeddedExposure = (uint)*(pInt++);
            mgd.embeddedWhiteBalance = (uint)*(pInt++);
            mgd.embeddedFrameCounter = (uint)*(pInt++);
            mgd.embeddedStrobePattern = (uint)*(pInt++);
            mgd.embeddedGPIOPinState = (uint)*(pInt++);
            mgd.embeddedROIPosition = (uint)*(pInt++);
        }

        /// <summary>
        /// Reads every field from an absolute byte offset from the struct start, so the order of
        /// the statements does not matter. Reordering or inserting a line is only safe if its
        /// offset is kept.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.CameraInfo* pNative,
            CameraInfo mgd)
        {
            Byte* pByte = (Byte*)pNative;
            mgd.serialNumber = (uint)*(Int32*)pByte;
            mgd.interfaceType = Translate.translate((FlyCapture2.InterfaceType)(*(Int32*)(pByte + 4)));
            mgd.driverType = Translate.translate((FlyCapture2.DriverType)(*(Int32*)(pByte + 8)));
            // The color flag is a single byte at offset 12. The first text buffer follows
            // immediately at byte 13, with no alignment gap.
            mgd.isColorCamera = (*(pByte + 12) != 0);

            // Seven 512-byte text buffers start at 13 and step by 512: 525, 1037, 1549, 2061, 2573
            // and 3085. The last one ends at byte 3597.
            mgd.modelName = new String((sbyte*)(pByte + 13));
            mgd.vendorName = new String((sbyte*)(pByte + 525));
            mgd.sensorInfo = new String((sbyte*)(pByte + 1037));
            mgd.sensorResolution = new String((sbyte*)(pByte + 1549));
            mgd.driverName = new String((sbyte*)(pByte + 2061));
            mgd.firmwareVersion = new String((sbyte*)(pByte + 2573));
            mgd.firmwareBuildTime = new String((sbyte*)(pByte + 3085));

            // The integer fields resume at byte 3600, the next 4-byte boundary after the text
            // buffers. Bayer format is at 3604, the 16-bit bus and node numbers at 3608 and 3610,
            // and PCIe speed at 3612.
            mgd.maximumBusSpeed = Translate.translate((FlyCapture2.BusSpeed)(*(Int32*)(pByte + 3600)));
            mgd.pcieBusSpeed = Translate.translate((FlyCapture2.PCIeBusSpeed)(*(Int32*)(pByte + 3612)));
            mgd.bayerTileFormat = Translate.translate((FlyCapture2.BayerTileFormat)(*(Int32*)(pByte + 3604)));
            mgd.busNumber = *(UInt16*)(pByte + 3608);
            mgd.nodeNumber = *(UInt16*)(pByte + 3610);
            mgd.iidcVersion = (uint)*(Int32*)(pByte + 3616);
            // The GigE version numbers are read at 4236 and 4240. The bytes between the IIDC
            // version (ending at 3620) and 4236 are not read here.
            mgd.gigEMajorVersion = (uint)*(Int32*)(pByte + 4236);
            mgd.gigEMinorVersion = (uint)*(Int32*)(pByte + 4240);
            // The user-defined name and the two XML URL strings are again 512-byte buffers, at
            // 4244, 4756 and 5268.
            mgd.userDefinedName = new String((sbyte*)(pByte + 4244));
            mgd.xmlURL1 = new String((sbyte*)(pByte + 4756));
            mgd.xmlURL2 = new String((sbyte*)(pByte + 5268));

            // These starting values are always overwritten, because the address overloads replace
            // their ref target.
            PhysicalAddress macAddress = null;
            IPAddress ipAddress = new IPAddress(0);
            IPAddress subnetMask = new IPAddress(0);
            IPAddress defaultGateway = new IPAddress(0);

            // The MAC address takes six bytes (5780 to 5785). The three IPv4 values follow back to
            // back at 5786, 5790 and 5794, four bytes each.
            Translate.ToMgd((FlyCapture2.MACAddress*)(pByte + 5780), ref macAddress);
            Translate.ToMgd((FlyCapture2.IPAddress*)(pByte + 5786), ref ipAddress);
            Translate.ToMgd((FlyCapture2.IPAddress*)(pByte + 5790), ref subnetMask);
            Translate.ToMgd((FlyCapture2.IPAddress*)(pByte + 5794), ref defaultGateway);

            mgd.macAddress = macAddress;
            mgd.ipAddress = ipAddress;
            mgd.subnetMask = subnetMask;
            mgd.defaultGateway = defaultGateway;

            // The trailing integers start at 5800, aligned after the gateway ends at 5798.
            mgd.ccpStatus = (uint)*(Int32*)(pByte + 5800);
            mgd.applicationIPAddress = (uint)*(Int32*)(pByte + 5804);
            mgd.applicationPort = (uint)*(Int32*)(pByte + 5808);
        }

        /// <summary>
        /// Reads ten 32-bit identifiers from bytes 0 to 36. The keyword text then starts at byte 40
        /// and is read up to its first zero byte.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.ConfigROM* pNative,
            ConfigROM mgd)
        {
            Int32* pInt = (Int32*)pNative;
            mgd.nodeVendorId = (uint)*pInt++;
            mgd.chipIdHi = (uint)*pInt++;
            mgd.chipIdLo = (uint)*pInt++;
            mgd.unitSpecId = (uint)*pInt++;
            mgd.unitSWVer = (uint)*pInt++;
            mgd.unitSubSWVer = (uint)*pInt++;
            mgd.vendorUniqueInfo0 = (uint)*pInt++;
            mgd.vendorUniqueInfo1 = (uint)*pInt++;
            mgd.vendorUniqueInfo2 = (uint)*pInt++;
            mgd.vendorUniqueInfo3 = (uint)*pInt++;
            sbyte* pSByte = (sbyte*)pInt;
            mgd.keyword = new String(pSByte);
        }

        /// <summary>
        /// The seconds are a 64-bit value at byte 0. The four 32-bit parts follow at bytes 8, 12,
        /// 16 and 20.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.TimeStamp* pNative,
            TimeStamp mgd)
        {
            mgd.seconds = *(Int64*)pNative;
            // Adding 2 to an Int32 pointer moves eight bytes, which is exactly past the 64-bit
            // seconds field.
            Int32* pInt = (Int32*)pNative + 2;
            mgd.microSeconds = (uint)*pInt++;
            mgd.cycleSeconds = (uint)*pInt++;
            mgd.cycleCount = (uint)*pInt++;
            mgd.cycleOffset = (uint)*pInt;
        }

        /// <summary>
        /// Reads the recommended, maximum and unit packet sizes from bytes 0, 4 and 8.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.Format7PacketInfo* pNative,
            Format7PacketInfo mgd)
        {
            Int32* pInt = (Int32*)pNative;
            mgd.recommendedBytesPerPacket = (uint)*pInt++;
            mgd.maxBytesPerPacket = (uint)*pInt++;
            mgd.unitBytesPerPacket = (uint)*pInt;
        }

        /// <summary>
        /// Reads the mode at byte 0 and eleven 32-bit sizes and bit fields at bytes 4 through 44,
        /// in field order.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.Format7Info* pNative,
            Format7Info mgd)
        {
            Int32* pInt = (Int32*)pNative;
            mgd.mode = Translate.translate((FlyCapture2.Mode)((UInt32)(*(pInt++))));
            mgd.maxWidth = (uint)*pInt++;
            mgd.maxHeight = (uint)*pInt++;
            mgd.offsetHStepSize = (uint)*pInt++;
            mgd.offsetVStepSize = (uint)*pInt++;
            mgd.imageHStepSize = (uint)*pInt++;
            mgd.imageVStepSize = (uint)*pInt++;
            mgd.pixelFormatBitField = (uint)*pInt++;
            mgd.vendorPixelFormatBitField = (uint)*pInt++;
            mgd.packetSize = (uint)*pInt++;
            mgd.minPacketSize = (uint)*pInt++;
            mgd.maxPacketSize = (uint)*pInt++;

            // The percentage is a 32-bit float at byte 48, read directly with no integer
            // conversion.
            Single* pSingle = (Single*)pInt;
            mgd.percentage = *pSingle;
        }

        /// <summary>
        /// Reads the mode at byte 0, the offsets and size at bytes 4 to 16, and the pixel format at
        /// byte 20.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.Format7ImageSettings* pNative,
            Format7ImageSettings mgd)
        {
            Int32* pInt = (Int32*)pNative;
            mgd.mode = Translate.translate((FlyCapture2.Mode)((UInt32)(*(pInt++))));
            mgd.offsetX = (uint)*pInt++;
            mgd.offsetY = (uint)*pInt++;
            mgd.width = (uint)*pInt++;
            mgd.height = (uint)*pInt++;
            mgd.pixelFormat = Translate.translate((FlyCapture2.PixelFormat)((UInt32)(*pInt)));
        }

        /// <summary>
        /// Layout read here: source at byte 0, on/off flag byte at 4, polarity at 8, then the delay
        /// and duration floats at 12 and 16.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.StrobeControl* pNative,
            StrobeControl mgd)
        {
            Int32* pInt = (Int32*)pNative;
            mgd.source = (uint)*(pInt++);
            Byte* pByte = (Byte*)pInt;
            mgd.onOff = (*(pByte++)) != 0;
            // Resets to slot 2 (byte 8) from the struct start. This skips the three bytes after
            // the flag instead of advancing a byte pointer.
            pInt = (Int32*)pNative + 2;
            mgd.polarity = (UInt32)(*pInt++);
            Single* pFloat = (Single*)pInt;
            mgd.delay = *(pFloat++);
            mgd.duration = *pFloat;
        }

        /// <summary>
        /// Layout read here: source at byte 0, four flag bytes at 4 to 7, and the min and max
        /// floats at 8 and 12.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.StrobeInfo* pNative,
             StrobeInfo mgd)
        {
            Int32* pInt = (Int32*)pNative;
            mgd.source = (uint)*(pInt++);
            
            Byte* pByte = (Byte*)pInt;
            mgd.present = ((*pByte++) != 0);
            mgd.readOutSupported = ((*pByte++) != 0);
            mgd.onOffSupported = ((*pByte++) != 0);
            mgd.polaritySupported = ((*pByte++) != 0);
            
            // No realignment is needed: after four one-byte flags pByte is at byte 8, already on a
            // 4-byte boundary.
            Single* pFloat = (Single*)pByte;
            mgd.minValue = *(pFloat++);
            mgd.maxValue = *pFloat;
        }

        /// <summary>
        /// Only byte 0 holds the on/off flag. The four integers start at byte 4: polarity, source,
        /// mode and parameter.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.TriggerMode* pNative,
             TriggerMode mgd)
        {
            Byte* pByte = (Byte*)pNative;
            mgd.onOff = ((*pByte++) != 0);
            Int32* pInt = (Int32*)pNative + 1;
            mgd.polarity = (UInt32)(*pInt++);
            mgd.source = (uint)*pInt++;
            mgd.mode = (uint)*pInt++;
            mgd.parameter = (uint)*pInt;
        }

        /// <summary>
        /// Five flag bytes sit at 0 to 4. The source mask is at byte 8, the software-trigger flag
        /// byte at 12, and the mode mask at byte 16.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.TriggerModeInfo* pNative,
             TriggerModeInfo mgd)
        {
            Byte* pByte = (Byte*)pNative;
            mgd.present = ((*pByte++) != 0);
            mgd.readOutSupported = ((*pByte++) != 0);
            mgd.onOffSupported = ((*pByte++) != 0);
            mgd.polaritySupported = ((*pByte++) != 0);
            mgd.valueReadable = ((*pByte++) != 0);
            // Jumps to byte 8 from the struct start, skipping the padding after the fifth flag at
            // byte 4.
            Int32* pInt = (Int32*)pNative + 2;
            mgd.sourceMask = (uint)*pInt++;
            pByte = (Byte*)pInt;
            mgd.softwareTriggerSupported = ((*pByte++) != 0);
            // Jumps to byte 16, skipping the three bytes after the software-trigger flag at byte
            // 12.
            pInt = (Int32*)pNative + 4;
            mgd.modeMask = (uint)*pInt;
        }

        /// <summary>
        /// Layout read here: type at byte 0, five flag bytes at 4 to 8, valueA at 12, valueB at 16,
        /// and the float absolute value at 20.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.Property* pNative,
            CameraProperty mgd)
        {
            Int32* pInt = (Int32*)pNative;
            FlyCapture2.PropertyType propType = (FlyCapture2.PropertyType)((UInt32)(*(pInt++)));
            mgd.type = Translate.translate(propType);
            Byte* pByte = (Byte*)pInt;
            mgd.present = ((*pByte++) != 0);
            mgd.absControl = ((*pByte++)!= 0);
            mgd.onePush = ((*pByte++) != 0);
            mgd.onOff = ((*pByte++) != 0);
            mgd.autoManualMode = ((*pByte++) != 0);
            // Slot 3 (byte 12) is the next 4-byte boundary after the last flag at byte 8.
            pInt = (Int32*)pNative + 3;
            mgd.valueA = (uint)*pInt++;
            mgd.valueB = (uint)*pInt++;

            Single* pFloat = (Single*)pInt;
            mgd.absValue = *pFloat;

        }

        /// <summary>
        /// Layout read here: type at 0, seven flag bytes at 4 to 10, min and max at 12 and 16, and
        /// the float limits at 20 and 24. The units text starts at 28 and the abbreviation at 540.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.PropertyInfo* pNative,
            CameraPropertyInfo mgd)
        {
            mgd.type = Translate.translate((FlyCapture2.PropertyType)((UInt32)(*(Int32*)pNative)));
            
            Byte* pByte = (Byte*)pNative + 4;
            mgd.present = ((*pByte++) != 0);
            mgd.autoSupported = ((*pByte++) != 0);
            mgd.manualSupported = ((*pByte++) != 0);
            mgd.onOffSupported = ((*pByte++) != 0);
            mgd.onePushSupported = ((*pByte++) != 0);
            mgd.absValSupported = ((*pByte++) != 0);
            mgd.readOutSupported = ((*pByte) != 0);

            Int32* pInt = (Int32*)pNative + 3;
            mgd.min = (UInt32)(*(pInt++));
            mgd.max = (UInt32)(*(pInt++));

            Single* pFloat = (Single*)pInt;
            mgd.absMin = *pFloat++;
            mgd.absMax = *pFloat++;

            sbyte* pSByte = (sbyte*)pFloat;
            // The abbreviation buffer begins 512 bytes after the units buffer. Both are read up to
            // their first zero byte.
            mgd.units = new String(pSByte);
            mgd.unitAbbr = new String(pSByte + 512);
        }

        /// <summary>
        /// Reads four counts and timeouts at bytes 0 to 12 and the grab mode at 16. It then skips
        /// slot 5 and reads the bus speeds, bandwidth setting and register timeouts from bytes 24
        /// to 40.
        /// </summary>
        static internal unsafe void ToMgd(
            FlyCapture2.FC2Config* pNative,
            FC2Config mgd)
        {
            Int32* pInt = (Int32*)pNative;
            mgd.numBuffers = (uint)*pInt++;
            mgd.numImageNotifications = (uint)*pInt++;
            mgd.minNumImageNotifications = (uint)*pInt++;
            // grabTimeout is copied as a signed value with no uint cast, unlike the neighbouring
            // fields.
            mgd.grabTimeout = *pInt++;
            mgd.grabMode = Translate.translate((FlyCapture2.GrabMode)((UInt32)(*pInt)));
            // pInt still points at the grab mode (slot 4), so adding 2 lands on slot 6 (byte 24).
            // The matching ToNative skips the same slot.
            pInt = (Int32*)(pInt + 2);
            mgd.isochBusSpeed = Translate.translate((FlyCapture2.BusSpeed)((UInt32)(*pInt++)));
            mgd.asyncBusSpeed = Translate.translate((FlyCapture2.BusSpeed)((UInt32)(*pInt++)));
            mgd.bandwidthAllocation =  Translate.translate((FlyCapture2.BandwidthAllocation)((UInt32)(*pInt++)));
            mgd.registerTimeoutRetries = (uint)*pInt++;
            mgd.registerTimeout = (uint)*pInt;
        }

        /// <summary>
        /// Writes the same offsets the matching ToMgd reads. Only the flag byte at offset 8 is
        /// written in slot 2; its other three bytes are left as they were.
        /// </summary>
        static internal unsafe void ToNative(
            GigEStreamChannel mgd,
            FlyCapture2.GigEStreamChannel* pNative)
        {
            *(Int32*)pNative = (Int32)mgd.networkInterfaceIndex;
            *((Int32*)pNative + 1) = (Int32)mgd.hostPort;
            *((Boolean*)pNative + 8) = mgd.doNotFragment;
            *((Int32*)pNative + 3) = (Int32)mgd.packetSize;
            *((Int32*)pNative + 4) = (Int32)mgd.interPacketDelay;
            // The destination address goes to byte 20, which is slot 5. The byte pointer addresses
            // it directly.
            Translate.ToNative(mgd.destinationIpAddress, (FlyCapture2.IPAddress*)((Byte*)pNative + 20));
            *((Int32*)pNative + 6) = (Int32)mgd.sourcePort;
        }

        /// <summary>
        /// Writes only the first byte. The rest of the native struct is left untouched.
        /// </summary>
        static internal unsafe void ToNative(
            GigEConfig mgd,
            FlyCapture2.GigEConfig* pNative)
        {
            *(Boolean*)pNative = mgd.enablePacketResend;
        }

        /// <summary>
        /// Writes the four sizes to bytes 0 to 12 and the translated pixel format to byte 16.
        /// </summary>
        static internal unsafe void ToNative(
            GigEImageSettings mgd,
            FlyCapture2.GigEImageSettings* pNative)
        {
            *(Int32*)pNative = (Int32)mgd.offsetX;
            *((Int32*)pNative + 1) = (Int32)mgd.offsetY;
            *((Int32*)pNative + 2) = (Int32)mgd.width;
            *((Int32*)pNative + 3) = (Int32)mgd.height;
            *((Int32*)pNative + 4) = (Int32)Translate.translate(mgd.pixelFormat);
        }

        /// <summary>
        /// Writes eight 32-bit values to bytes 0 through 28. The uint fields are reinterpreted as
        /// Int32, so values above Int32.MaxValue keep their bit pattern.
        /// </summary>
        static internal unsafe void ToNative(
           GigEImageSettingsInfo mgd,
           FlyCapture2.GigEImageSettingsInfo* pNative)
        {
            *(Int32*)pNative = (Int32)mgd.maxWidth;
            *((Int32*)pNative + 1) = (Int32)mgd.maxHeight;
            *((Int32*)pNative + 2) = (Int32)mgd.offsetHStepSize;
            *((Int32*)pNative + 3) = (Int32)mgd.offsetVStepSize;
            *((Int32*)pNative + 4) = (Int32)mgd.imageHStepSize;
            *((Int32*)pNative + 5) = (Int32)mgd.imageVStepSize;
            *((Int32*)pNative + 6) = (Int32)mgd.pixelFormatBitField;
            *((Int32*)pNative + 7) = (Int32)mgd.vendorPixelFormatBitField;
        }

        /// <summary>
        /// Mirrors the GigE property reader: type at 0, flag bytes at 4 and 5, and min, max and
        /// value at 8, 12 and 16. Bytes 6 and 7 are not written.
        /// </summary>
        static internal unsafe void ToNative(
            GigEProperty mgd,
            FlyCapture2.GigEProperty* pNative)
        {
            *((Int32*)pNative) = (Int32)Translate.translate(mgd.propType);
            *((Boolean*)pNative + 4) = mgd.isReadable;
            *((Boolean*)pNative + 5) = mgd.isWritable;
            *((Int32*)pNative + 2) = (Int32)mgd.min;
            *((Int32*)pNative + 3) = (Int32)mgd.max;
            *((Int32*)pNative + 4) = (Int32)mgd.value;
        }

        /// <summary>
        /// Copies the first six bytes that GetAddressBytes returns. An address with fewer than six
        /// bytes makes the indexing throw IndexOutOfRangeException.
        /// </summary>
        static internal unsafe void ToNative(
            System.Net.NetworkInformation.PhysicalAddress mgd,
            FlyCapture2.MACAddress* pNative)
        {
            
            Byte[] data = new Byte[6];

            data = mgd.GetAddressBytes();

            for (int i = 0; i < 6; i++)
            {
                ((Byte*)pNative)[i] = data[i];
            }
        }

        static internal unsafe void ToNative(
            System.Net.IPAddress mgd,
            FlyCapture2.IPAddress* pNative)
        {
            Byte[] data = new Byte[4];

            data = mgd.GetAddressBytes();

            for (int i = 0; i < 4; i++)
            {
                ((Byte*)pNative)[i] = data[i];
            }
        }

        /// <summary>
        /// Writes the frame rate as a float at byte 0, then width, height and bitrate as 32-bit
        /// values at bytes 4, 8 and 12.
        /// </summary>
        static internal unsafe void ToNative(
           H264Option mgd,
           FlyCapture2.H264Option* pNative)
        {
            *((Single*)pNative) = mgd.frameRate;
            *((Int32*)pNative + 1) = mgd.width;
            *((Int32*)pNative + 2) = mgd.height;
            *((Int32*)pNative + 3) = mgd.bitrate;
        }

        /// <summary>
        /// Writes the frame rate float at byte 0 and the quality at byte 4.
        /// </summary>
        static internal unsafe void ToNative(
            MJPGOption mgd,
            FlyCapture2.MJPGOption* pNative)
        {
            *(Single*)pNative = mgd.frameRate;
            *((Int32*)pNative + 1) = mgd.quality;
        }

        /// <summary>
        /// Only the frame rate float at byte 0 is written.
        /// </summary>
        static internal unsafe void ToNative(
           AviOption mgd,
           FlyCapture2.AVIOption* pNative)
        {
            *(Single*)pNative = mgd.frameRate;
        }

        /// <summary>
        /// Writes the quality as a 32-bit value at byte 0.
        /// </summary>
        static internal unsafe void ToNative(
           Jpg2Option mgd,
           FlyCapture2.JPG2Option* pNative)
        {
            *(Int32*)pNative = (Int32)mgd.quality;
        }

        /// <summary>
        /// Writes the progressive flag to byte 0 and the quality to byte 4, leaving bytes 1 to 3
        /// untouched.
        /// </summary>
        static internal unsafe void ToNative(
           JpegOption mgd,
           FlyCapture2.JPEGOption* pNative)
        {
            *(Boolean*)pNative = mgd.progressive;
            *((Int32*)pNative + 1) = (Int32)mgd.quality;
        }

        /// <summary>
        /// The compression method is translated to the native enum and stored as a 32-bit integer
        /// at byte 0.
        /// </summary>
        static internal unsafe void ToNative(
            TiffOption mgd,
            FlyCapture2.TIFFOption* pNative)
        {
            *(Int32*)pNative = (Int32)Translate.translate(mgd.compression);
        }

        /// <summary>
        /// Writes only the binary-file flag byte at offset 0.
        /// </summary>
        static internal unsafe void ToNative(
            PgmOption mgd, 
            FlyCapture2.PGMOption* pNative)
        {
            *(Boolean*)pNative = mgd.binaryFile;
        }

        /// <summary>
        /// Same single-byte layout as the PGM writer above.
        /// </summary>
        static internal unsafe void ToNative(
           PpmOption mgd,
           FlyCapture2.PPMOption* pNative)
        {
            *(Boolean*)pNative = mgd.binaryFile;
        }

        /// <summary>
        /// Writes the interlaced flag to byte 0 and the compression level to byte 4.
        /// </summary>
        static internal unsafe void ToNative(
            PngOption mgd,
            FlyCapture2.PNGOption* pNative)
        {
            *(Boolean*)pNative = mgd.interlaced;
            *((Int32*)pNative + 1) = (Int32)mgd.compressionLevel;
        }

        /// <summary>
        /// Writes the ten property entries in the same order the reader uses. The pointer steps by
        /// the native entry size, so the order must match the native field order.
        /// </summary>
        static internal unsafe void ToNative(
            EmbeddedImageInfo mgd,
            FlyCapture2.EmbeddedImageInfo* pNative)
        {
            FlyCapture2.EmbeddedImageInfoProperty* pProperty = (FlyCapture2.EmbeddedImageInfoProperty*)pNative;
            ToNative(mgd.timestamp, pProperty++);
            ToNative(mgd.gain, pProperty++);
            ToNative(mgd.shutter, pProperty++);
            ToNative(mgd.brightness, pProperty++);
            ToNative(mgd.exposure, pProperty++);
            ToNative(mgd.whiteBalance, pProperty++);
            ToNative(mgd.frameCounter, pProperty++);
            ToNative(mgd.strobePattern, pProperty++);
            ToNative(mgd.GPIOPinState, pProperty++);
            ToNative(mgd.ROIPosition, pProperty++);
        }

        /// <summary>
        /// Writes the availability flag to byte 0 and on/off to byte 1.
        /// </summary>
        static internal unsafe void ToNative(
            EmbeddedImageInfoProperty mgd,
            FlyCapture2.EmbeddedImageInfoProperty* pNative)
        {
            *(Boolean*)pNative = mgd.available;
            *((Boolean*)pNative + 1) = mgd.onOff;
        }

        /// <summary>
        /// Writes the two flags to bytes 0 and 1, then the five counts to bytes 4 through 20.
        /// </summary>
        static internal unsafe void ToNative(
            LutData mgd,
            FlyCapture2.LUTData* pNative)
        {
            *(Boolean*)pNative = mgd.supported;
            *((Boolean*)pNative + 1) = mgd.enabled;
            *((Int32*)pNative + 1) = (Int32)mgd.numBanks;
            *((Int32*)pNative + 2) = (Int32)mgd.numChannels;
            *((Int32*)pNative + 3) = (Int32)mgd.inputBitDepth;
            *((Int32*)pNative + 4) = (Int32)mgd.outputBitDepth;
            *((Int32*)pNative + 5) = (Int32)mgd.numEntries;
        }

        /// <summary>
        /// Writes ten 32-bit values in the same order the ImageMetadata reader reads them.
        /// </summary>
        static internal unsafe void ToNative(
            ImageMetadata mgd,
            FlyCapture2.ImageMetadata* pNative)
        {
            Int32* pInt = (Int32*)pNative;
            *pInt++ = (Int32)mgd.embeddedTimeStamp;
            *pInt++ = (Int32)mgd.embeddedGain;
            *pInt++ = (Int32)mgd.embeddedShutter;
            *pInt++ = (Int32)mgd.embeddedBrightness;
            *pInt++ = (Int32)mgd.embeddedExposure;
            *pInt++ = (Int32)mgd.embeddedWhiteBalance;
            *pInt++ = (Int32)mgd.embeddedFrameCounter;
            *pInt++ = (Int32)mgd.embeddedStrobePattern;
            *pInt++ = (Int32)mgd.embeddedGPIOPinState;
            *pInt = (Int32)mgd.embeddedROIPosition;
        }

        /// <summary>
        /// Writes the 64-bit seconds to byte 0 and the four 32-bit parts to bytes 8 to 20.
        /// </summary>
        static internal unsafe void ToNative(
            TimeStamp mgd,
            FlyCapture2.TimeStamp* pNative)
        {
            *(Int64*)pNative = mgd.seconds;
            // Skips the eight bytes taken by the 64-bit seconds field.
            Int32* pInt = (Int32*)pNative + 2;
            *pInt++ = (Int32)mgd.microSeconds;
            *pInt++ = (Int32)mgd.cycleSeconds;
            *pInt++ = (Int32)mgd.cycleCount;
            *pInt = (Int32)mgd.cycleOffset;
        }

        /// <summary>
        /// Writes the three packet sizes to bytes 0, 4 and 8.
        /// </summary>
        static internal unsafe void ToNative(
            Format7PacketInfo mgd,
            FlyCapture2.Format7PacketInfo* pNative)
        {
            Int32* pInt = (Int32*)pNative;
            *pInt++ = (Int32)mgd.recommendedBytesPerPacket;
            *pInt++ = (Int32)mgd.maxBytesPerPacket;
            *pInt = (Int32)mgd.unitBytesPerPacket;
        }

        /// <summary>
        /// Writes the translated mode at byte 0, then the eleven sizes and bit fields at bytes 4 to
        /// 44.
        /// </summary>
        static internal unsafe void ToNative(
            Format7Info mgd,
            FlyCapture2.Format7Info* pNative)
        {
            Int32* pInt = (Int32*)pNative;
            *pInt++ = (Int32)Translate.translate(mgd.mode);
            *pInt++ = (Int32)mgd.maxWidth;
            *pInt++ = (Int32)mgd.maxHeight;
            *pInt++ = (Int32)mgd.offsetHStepSize;
            *pInt++ = (Int32)mgd.offsetVStepSize;
            *pInt++ = (Int32)mgd.imageHStepSize;
            *pInt++ = (Int32)mgd.imageVStepSize;
            *pInt++ = (Int32)mgd.pixelFormatBitField;
            *pInt++ = (Int32)mgd.vendorPixelFormatBitField;
            *pInt++ = (Int32)mgd.packetSize;
            *pInt++ = (Int32)mgd.minPacketSize;
            *pInt++ = (Int32)mgd.maxPacketSize;
            
            // After twelve integer writes the pointer is at byte 48, where the percentage float
            // goes.
            Single* pFloat = (Single*)pInt;
            *pFloat = mgd.percentage;
            
        }

        /// <summary>
        /// Writes the translated mode at 0, the offsets and size at 4 to 16, and the translated
        /// pixel format at 20.
        /// </summary>
        static internal unsafe void ToNative(
            Format7ImageSettings mgd,
            FlyCapture2.Format7ImageSettings* pNative)
        {
            Int32* pInt = (Int32*)pNative;
            *pInt++ = (Int32)Translate.translate(mgd.mode);
            *pInt++ = (Int32)mgd.offsetX;
            *pInt++ = (Int32)mgd.offsetY;
            *pInt++ = (Int32)mgd.width;
            *pInt++ = (Int32)mgd.height;
            *pInt = (Int32)Translate.translate(mgd.pixelFormat);
        }

        /// <summary>
        /// Mirrors the strobe control reader: source at 0, flag byte at 4, polarity at 8, and the
        /// delay and duration floats at 12 and 16.
        /// </summary>
        static internal unsafe void ToNative(
            StrobeControl mgd,
            FlyCapture2.StrobeControl* pNative)
        {
            Int32* pInt = (Int32*)pNative;
            *pInt++ = (Int32)mgd.source;
                    
            Boolean* pBool = (Boolean*)pInt;
            *pBool = mgd.onOff;
            
            // Restarts from the struct base at slot 2 (byte 8) rather than from the flag pointer.
            pInt = (Int32*)pNative + 2;
            *pInt++ = (Int32)mgd.polarity;
            
            Single* pFloat = (Single*)pInt;
            *pFloat++ = mgd.delay;
            
            *pFloat = mgd.duration;
        }

        /// <summary>
        /// Writes source at 0 and four flag bytes at 4 to 7. After the fourth flag the pointer is
        /// at byte 8, where the min and max floats go.
        /// </summary>
        static internal unsafe void ToNative(
            StrobeInfo mgd,
            FlyCapture2.StrobeInfo* pNative)
        {
            Int32* pInt = (Int32*)pNative;
            *pInt++ = (Int32)mgd.source;

            Boolean* pBool = (Boolean*)pInt;
            *pBool++ = mgd.present;
            *pBool++ = mgd.readOutSupported;
            *pBool++ = mgd.onOffSupported;
            *pBool++ = mgd.polaritySupported;
        
            Single* pFloat = (Single*)pBool;
            *pFloat++ = mgd.minValue;
            *pFloat = mgd.maxValue;
        }

        /// <summary>
        /// Writes the on/off flag at byte 0 and the four integers at bytes 4 to 16.
        /// </summary>
        static internal unsafe void ToNative(
            TriggerMode mgd,
            FlyCapture2.TriggerMode* pNative)
        {
            Boolean* pBool = (Boolean*)pNative;
            *pBool = mgd.onOff;
            
            Int32* pInt = (Int32*)pNative + 1;
            *pInt++ = (Int32)mgd.polarity;
            *pInt++ = (Int32)mgd.source;
            *pInt++ = (Int32)mgd.mode;
            *pInt = (Int32)mgd.parameter;
        }

        /// <summary>
        /// Writes five flag bytes at 0 to 4, the source mask at 8, the software-trigger flag at 12
        /// and the mode mask at 16, matching the reader.
        /// </summary>
        static internal unsafe void ToNative(
            TriggerModeInfo mgd,
            FlyCapture2.TriggerModeInfo* pNative)
        {
            Boolean* pBool = (Boolean*)pNative;
            *pBool++ = mgd.present;
            *pBool++ = mgd.readOutSupported;
            *pBool++ = mgd.onOffSupported;
            *pBool++ = mgd.polaritySupported;
            *pBool = mgd.valueReadable;
            
            Int32* pInt = (Int32*)pNative + 2;
            *pInt++ = (Int32)mgd.sourceMask;
            
            pBool = (Boolean*)pInt;
            *pBool = mgd.softwareTriggerSupported;
            
            pInt = (Int32*)pNative + 4;
            *pInt = (Int32)mgd.modeMask;
        }

        /// <summary>
        /// Writes the type at 0, five flag bytes at 4 to 8, valueA and valueB at 12 and 16, and the
        /// float absolute value at 20.
        /// </summary>
        static internal unsafe void ToNative(
            CameraProperty mgd,
            FlyCapture2.Property* pNative)
        {
            Int32* pInt = (Int32*)pNative;
            *pInt++ = (Int32)Translate.translate(mgd.type);

            Boolean* pBool = (Boolean*)pInt;
            *pBool++ = mgd.present;
            *pBool++ = mgd.absControl;
            *pBool++ = mgd.onePush;
            *pBool++ = mgd.onOff;
            *pBool = mgd.autoManualMode;

            // Restarts at slot 3 (byte 12) from the base, past the last flag at byte 8.
            pInt = (Int32*)pNative + 3;
            *pInt++ = (Int32)mgd.valueA;
            *pInt++ = (Int32)mgd.valueB;
            
            Single* pFloat = (Single*)pInt;
            *pFloat = mgd.absValue;
        }

        /// <summary>
        /// Writes the type, seven flags, integer limits and float limits at the same offsets the
        /// PropertyInfo reader uses. It then copies both strings into the 512-byte buffers at bytes
        /// 28 and 540.
        /// </summary>
        static internal unsafe void ToNative(
            CameraPropertyInfo mgd,
            FlyCapture2.PropertyInfo* pNative)
        {
            Int32* pInt = (Int32*)pNative;
            *pInt++ = (Int32)Translate.translate(mgd.type);

            Boolean* pBool = (Boolean*)pInt;
            *pBool++ = mgd.present;
            *pBool++ = mgd.autoSupported;
            *pBool++ = mgd.manualSupported;
            *pBool++ = mgd.onOffSupported;
            *pBool++ = mgd.onePushSupported;
            *pBool++ = mgd.absValSupported;
            *pBool = mgd.readOutSupported;

            pInt = (Int32*)pNative + 3;
            *pInt++ = (Int32)mgd.min;
            *pInt++ = (Int32)mgd.max;

            Single* pFloat = (Single*)pInt;
            *pFloat++ = mgd.absMin;
            *pFloat++ = mgd.absMax;

            // After the two float writes, pFloat points to byte 28, the start of the units buffer.
            sbyte* pSByte = (sbyte*)pFloat;
            sbyte* unitsPtr;
            sbyte* unitAbbrPtr;
            // StringToHGlobalAnsi makes an unmanaged, zero-terminated ANSI copy of each string.
            // That copy is freed with FreeHGlobal once it has been copied into the native struct.
            IntPtr pUnits = Marshal.StringToHGlobalAnsi(mgd.units);
            unitsPtr = (sbyte*)pUnits.ToPointer();
            IntPtr pUnitAbbr = Marshal.StringToHGlobalAnsi(mgd.unitAbbr);
            unitAbbrPtr = (sbyte*)pUnitAbbr.ToPointer();
            
            // The destination size of 512 given to each copy matches the 512-byte spacing between
            // the units and abbreviation buffers.
            Module1.strcpy_s(pSByte, 512, unitsPtr);
            
            Module1.strcpy_s(pSByte + 512, 512, unitAbbrPtr);

            // Rebuilds an IntPtr from the same address that StringToHGlobalAnsi returned, so
            // FreeHGlobal releases exactly that allocation.
            IntPtr pKillUnits = new IntPtr(unitsPtr);
            Marshal.FreeHGlobal(pKillUnits);
            IntPtr pKillUnitAbbr = new IntPtr(unitAbbrPtr);
            Marshal.FreeHGlobal(pKillUnitAbbr);
        }

        /// <summary>
        /// Writes the same offsets the FC2Config reader uses: counts and timeout at 0 to 12, grab
        /// mode at 16, then bus speeds, bandwidth and register timeouts at 24 to 40.
        /// </summary>
        static internal unsafe void ToNative(
            FC2Config mgd,
            FlyCapture2.FC2Config* pNative)
        {
            Int32* pInt = (Int32*)pNative;
            *pInt++ = (Int32)mgd.numBuffers;
            *pInt++ = (Int32)mgd.numImageNotifications;
            *pInt++ = (Int32)mgd.minNumImageNotifications;
            *pInt++ = mgd.grabTimeout;
            *pInt++ = (Int32)Translate.translate(mgd.grabMode);
            // Steps over slot 5 (byte 20) without writing it, so whatever the native struct
            // already holds there is kept.
            pInt++;
            *pInt++ = (Int32)Translate.translate(mgd.isochBusSpeed);
            *pInt++ = (Int32)Translate.translate(mgd.asyncBusSpeed);
            *pInt++ = (Int32)Translate.translate(mgd.bandwidthAllocation);
            *pInt++ = (Int32)mgd.registerTimeoutRetries;
            *pInt = (Int32)mgd.registerTimeout;
        }

        /// <summary>
        /// Runs the managed cleanup path and then tells the garbage collector not to call a
        /// finalizer for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Has no body, so disposing has no effect on any resource.
        /// </summary>
        void CleanUp()
        {
        }

        /// <summary>
        /// CleanUp runs only when called with true, which is how Dispose calls it.
        /// </summary>
        protected void Dispose(Boolean bDisposing)
        {                       
            if (bDisposing)
            {
                CleanUp();
            }
        }
    }
}
