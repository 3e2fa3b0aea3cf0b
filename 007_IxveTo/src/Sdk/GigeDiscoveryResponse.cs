/*
 * Decodes a big-endian reply with a fixed 256-byte layout into header numbers, three dotted IPv4
 * strings and six fixed-width ASCII text fields. Parse moves one shared offset through the read
 * helpers in layout order. Each helper advances that offset by the field's full width even when
 * bytes are missing. As a result, a short or null buffer yields zeros and empty strings, with no
 * exception and no shift of the later fields.
 */
using System;
using System.Net;
using System.Text;

namespace IxveTo.Sdk
{
    public class GigeDiscoveryResponse
    {
        // 头部
        public ushort Status { get; set; }
        public ushort Command { get; set; }
        public ushort Length { get; set; }
        public ushort RequestId { get; set; }
        public ushort SpecMajor { get; set; }
        public ushort SpecMinor { get; set; }

        public uint DeviceMode { get; set; }

        // 扩展头
        public uint[] Res { get; set; } = new uint[2];
        public uint IpConfigOptions { get; set; }
        public uint IpConfigCurrent { get; set; }
        public uint[] Res1 { get; set; } = new uint[3];
        public string IpCurrent { get; set; }
        public uint[] Res2 { get; set; } = new uint[3];
        public string CurrentSubnetMask { get; set; }
        public uint[] Res3 { get; set; } = new uint[3];
        public string DefaultGateway { get; set; }

        // 字符串
        public string ManufacturerName { get; set; }
        public string ModelName { get; set; }
        public string DeviceVersion { get; set; }
        public string ManufacturerInfo { get; set; }
        public string SerialNumber { get; set; }
        public string UserDefinedName { get; set; }

        // ============================================================
        // Parse 入口函数
        // ============================================================
        public static GigeDiscoveryResponse Parse(byte[] data)
        {
            var p = new GigeDiscoveryResponse();

            int offset = 0;

            // 头部（8 bytes）
            p.Status = ReadUInt16BE(data, ref offset);
            p.Command = ReadUInt16BE(data, ref offset);
            p.Length = ReadUInt16BE(data, ref offset);
            p.RequestId = ReadUInt16BE(data, ref offset);
            p.SpecMajor = ReadUInt16BE(data, ref offset);
            p.SpecMinor = ReadUInt16BE(data, ref offset);
            p.DeviceMode = ReadUInt32BE(data, ref offset);

            // Res[2]
            for (int i = 0; i < 2; i++)
                p.Res[i] = ReadUInt32BE(data, ref offset);

            // IpOptions / IpCurrent
            p.IpConfigOptions = ReadUInt32BE(data, ref offset);
            p.IpConfigCurrent = ReadUInt32BE(data, ref offset);
            for (int i = 0; i < 3; i++)
                p.Res1[i] = ReadUInt32BE(data, ref offset);
            p.IpCurrent = UIntToIp(ReadUInt32BE(data, ref offset));

            for (int i = 0; i < 3; i++)
                p.Res2[i] = ReadUInt32BE(data, ref offset);
            p.CurrentSubnetMask = UIntToIp(ReadUInt32BE(data, ref offset));

            for (int i = 0; i < 3; i++)
                p.Res3[i] = ReadUInt32BE(data, ref offset);
            p.DefaultGateway = UIntToIp(ReadUInt32BE(data, ref offset));

            // Strings
            p.ManufacturerName = ReadString(data, ref offset, 32);
            p.ModelName = ReadString(data, ref offset, 32);
            p.DeviceVersion = ReadString(data, ref offset, 32);
            p.ManufacturerInfo = ReadString(data, ref offset, 48);
            p.SerialNumber = ReadString(data, ref offset, 16);
            p.UserDefinedName = ReadString(data, ref offset, 16);

            return p;
        }

        // ============================================================
        // Utility Read Functions (Big Endian)
        // ============================================================

        private static int AvailableBytes(byte[] data, int offset, int count)
        {
            // The result is the number of bytes that can really be read, capped at count. For
            // example, a 10-byte array with offset 8 and count 4 gives 2, so ReadUInt32BE returns
            // 0.
            if (data == null || offset < 0 || offset >= data.Length || count <= 0)
                return 0;
            return Math.Min(count, data.Length - offset);
        }

        private static ushort ReadUInt16BE(byte[] data, ref int offset)
        {
            if (AvailableBytes(data, offset, 2) < 2)
            {
                // The offset still moves on by the field width so that the fields after it keep
                // their positions.
                offset += 2;
                return 0;
            }

            ushort value = (ushort)((data[offset] << 8) | (data[offset + 1]));
            offset += 2;
            return value;
        }

        private static uint ReadUInt32BE(byte[] data, ref int offset)
        {
            if (AvailableBytes(data, offset, 4) < 4)
            {
                offset += 4;
                return 0;
            }

            // Shifting the first byte left by 24 can set the int's sign bit. The cast to uint
            // keeps the same bits, so 0xFF000000 comes back unchanged.
            int value =
                (data[offset] << 24) |
                (data[offset + 1] << 16) |
                (data[offset + 2] << 8) |
                (data[offset + 3]);
            offset += 4;
            return (uint)value;
        }

        private static string ReadString(byte[] data, ref int offset, int length)
        {
            int available = AvailableBytes(data, offset, length);
            // A field cut short by the end of the buffer decodes only the bytes that are present.
            // TrimEnd then removes trailing NUL padding.
            string s = available > 0
                ? Encoding.ASCII.GetString(data, offset, available).TrimEnd('\0')
                : string.Empty;
            // The offset advances by the declared width, not by the bytes decoded, so the next
            // field stays aligned.
            offset += length;
            return s;
        }
    
        private static string UIntToIp(uint ip)
        {
            // HostToNetworkOrder makes GetBytes put the most significant byte first on any host,
            // so the high byte of the value becomes the first octet of the dotted string.
            return new IPAddress(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)ip))).ToString();
        }
    }
}
