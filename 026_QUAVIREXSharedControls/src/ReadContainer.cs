using System;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// One frame read for video export: its index and time, the 16-bit words that are amplified
    /// and, when the original video is exported too, the frame's 8-bit bytes (else null).
    /// </summary>
    public class ReadContainer
    {
        public ReadContainer(uint index, DateTime date, ushort[] readBytes_12, byte[] readBytes_8)
        {
            Index = index;
            Date = date;
            ReadBytes_12 = readBytes_12;
            ReadBytes_8 = readBytes_8;
        }

        public uint Index { get; private set; }

        public DateTime Date { get; private set; }

        public ushort[] ReadBytes_12 { get; private set; }

        public byte[] ReadBytes_8 { get; private set; }
    }
}
