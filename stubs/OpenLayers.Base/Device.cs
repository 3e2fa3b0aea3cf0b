// Stand-in for OpenLayers.Base.Device: one simulated DT9837A board with an analog input subsystem
// (8 channels: 4 IEPE inputs, tachometer, phase channels, output readback), an analog output subsystem
// (1 channel, +/-10 V, cabled to the simulated cameras' trigger input), the simultaneous start of both,
// and its diagnostic registers (a simulated EEPROM that keeps what is written and reads 0 where nothing
// was).
using System.Collections.Generic;

namespace OpenLayers.Base
{
    public class Device
    {
        AnalogInputSubsystem _ain;
        AnalogOutputSubsystem _aout;
        readonly Dictionary<uint, uint> _registers = new Dictionary<uint, uint>();

        internal Device(string name)
        {
            Name = name;
            SimultaneousStart = new SimultaneousStart();
        }

        public string Name { get; }

        public SimultaneousStart SimultaneousStart { get; }

        public AnalogInputSubsystem AnalogInputSubsystem(int element)
        {
            if (element != 0)
            {
                throw new OlException("No analog input subsystem element " + element);
            }
            return _ain ?? (_ain = new AnalogInputSubsystem(this));
        }

        public AnalogOutputSubsystem AnalogOutputSubsystem(int element)
        {
            if (element != 0)
            {
                throw new OlException("No analog output subsystem element " + element);
            }
            return _aout ?? (_aout = new AnalogOutputSubsystem(this));
        }

        /// <summary>The output subsystem, once the code has asked for it.</summary>
        internal AnalogOutputSubsystem Output { get { return _aout; } }

        /// <summary>Reads a register of size bytes at address.</summary>
        public uint DiagReadReg(uint address, uint size)
        {
            lock (_registers)
            {
                uint value;
                return _registers.TryGetValue(address, out value) ? value & SizeMask(size) : 0u;
            }
        }

        public void DiagWriteReg(uint address, uint value, uint size)
        {
            lock (_registers)
            {
                _registers[address] = value & SizeMask(size);
            }
        }

        static uint SizeMask(uint size)
        {
            return size >= 4 ? uint.MaxValue : (1u << (int)(8 * size)) - 1;
        }
    }
}
