/*
 * Declares byte-exact layouts for configuration data and the enums for its settings.
 * Helpers.StructureToByteArray and ByteArrayToStructure can turn these structs into raw bytes and
 * back.
 */
using System;
using System.Runtime.InteropServices;

namespace QUAVIREX.ConnectSens
{
    /// <summary>
    /// Values are distinct bits, so axes combine: X | Z is 5.
    /// </summary>
    [Flags]
    public enum AxisDataMask
    {
        X = 1,
        Y = 2,
        Z = 4
    }

    /// <summary>
    /// Pack = 1 removes padding, so the fields total 18 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ConfigDataIn
    {
        public uint SerialNumber;
        public byte ReadRate;
        public byte GMode;
        public byte FreqMode;
        public byte Coupling;
        public ushort ReadPeriod;
        public uint NumSamples;
        public ushort CalibratedFS;
        public ushort FMax;
    }

    /// <summary>
    /// This packed layout totals 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ConfigDataOut
    {
        public byte ReadRate;
        public byte GMode;
        public byte FreqMode;
        public byte Coupling;
        public uint NumSamples;
    }

    public enum Coupling : byte
    {
        AC, DC
    };
    public enum FreqMode : byte
    {
        Hz400,
        Hz800,
        Hz1600,
        Hz3200,
        Hz6400,
        Hz12800,
        Hz25600
    };
    public enum GMode : byte
    {
        G8,
        G16,
        G32,
        G64
    };
    /// <summary>
    /// Each member's value equals its sample count.
    /// </summary>
    public enum NumSamples : int
    {
        Samples1600 = 1600,
        Samples3200 = 3200,
        Samples6400 = 6400,
        Samples12800 = 12800,
        Samples25600 = 25600
    };
}
