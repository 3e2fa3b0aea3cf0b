// Stand-in for the camera maker's native FlyCapture2 C++ library (namespace FlyCapture2), which the
// C++/CLI wrapper called directly and which cannot be had here. It gives the native enum types that
// Translate.cs casts to and from (same numbering as the managed enums), the native structs and
// nested enums the wrapper's pointers name, and the few native statics and fields the wrapper
// reads. The camera behind the library is simulated in SimulatedCameraBus.cs.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FlyCapture2
{
    // Native enums: numbered as the managed ones in ManagedEnums.cs, so Translate's casts keep values.
    internal enum GigEPropertyType { }
    internal enum ByteOrder { }
    internal enum OSType { }
    internal enum ImageFileFormat { }
    internal enum ColorProcessingAlgorithm { }
    internal enum PCIeBusSpeed { }
    internal enum BusSpeed { }
    internal enum Mode { }
    internal enum BayerTileFormat { }
    internal enum PixelFormat { }
    internal enum VideoMode { }
    internal enum FrameRate { }
    internal enum PropertyType { }
    internal enum DriverType { }
    internal enum InterfaceType { }
    internal enum BandwidthAllocation { }
    internal enum GrabMode { }
    internal enum ErrorType { }

    // 4-byte IPv4 address, as Translate reads it byte by byte.
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct IPAddress
    {
        private int octets;
    }

    // 6-byte MAC address.
    [StructLayout(LayoutKind.Sequential, Size = 6)]
    internal struct MACAddress
    {
        private short octets;
    }

    // Two one-byte flags: available, onOff.
    [StructLayout(LayoutKind.Sequential, Size = 2)]
    internal struct EmbeddedImageInfoProperty
    {
        private short flags;
    }

    // Ten EmbeddedImageInfoProperty in a row.
    [StructLayout(LayoutKind.Sequential, Size = 20)]
    internal struct EmbeddedImageInfo
    {
        private short timestamp;
    }

    internal partial struct ImageStatistics
    {
        internal enum StatisticsChannel { }
    }

    internal partial struct TIFFOption
    {
        internal enum CompressionMethod { }
    }

    internal partial struct TopologyNode
    {
        internal enum PortType { }
        internal enum NodeType { }
    }

    internal unsafe partial struct EventCallbackData
    {
        internal sbyte* eventName;
        internal ulong eventID;
        internal ulong eventTimestamp;
    }

    public unsafe partial struct CameraBase
    {
        private static readonly Dictionary<uint, IntPtr> s_registerStrings = new Dictionary<uint, IntPtr>();

        // The register's address as a zero-terminated text, kept for the life of the process.
        internal static sbyte* GetRegisterString(uint registerVal)
        {
            lock (s_registerStrings)
            {
                IntPtr text;
                if (!s_registerStrings.TryGetValue(registerVal, out text))
                {
                    text = Marshal.StringToHGlobalAnsi(string.Format("0x{0:X}", registerVal));
                    s_registerStrings[registerVal] = text;
                }
                return (sbyte*)text;
            }
        }
    }

    public partial struct Image
    {
        internal static ColorProcessingAlgorithm defaultColorProcessingAlgorithm =
            (ColorProcessingAlgorithm)FlyCapture2Managed.ColorProcessingAlgorithm.Default;
        internal static PixelFormat defaultOutputPixelFormat =
            (PixelFormat)FlyCapture2Managed.PixelFormat.PixelFormatBgr;

        internal static uint DetermineBitsPerPixel(PixelFormat format)
        {
            return FlyCapture2Managed.SimulatedCamera.BitsPerPixel((FlyCapture2Managed.PixelFormat)format);
        }
    }
}

namespace FlyCapture2Managed
{
    // The C runtime's strcpy_s, as the wrapper's <Module> called it.
    internal static class Module1
    {
        internal static unsafe int strcpy_s(sbyte* dest, int size, sbyte* src)
        {
            int n = 0;
            while (src[n] != 0)
            {
                if (n + 1 >= size)
                {
                    dest[0] = 0;
                    return 34; // ERANGE
                }
                dest[n] = src[n];
                n++;
            }
            dest[n] = 0;
            return 0;
        }
    }
}
