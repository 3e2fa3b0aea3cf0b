// Stand-in for the channel collections and channels of NationalInstruments.DAQmx. Creating a channel
// resolves its physical name on the simulated chassis (an unknown or absent device throws DaqException)
// and keeps its settings; an analog input channel turns the simulated volts into its units (newtons from
// a force sensor's mV/N, g from an accelerometer's mV/g, volts as they are).
using System.Collections.Generic;

namespace NationalInstruments.DAQmx
{
    public class AIChannel
    {
        internal enum Kind { Voltage, ForceIepe, Accelerometer }

        internal AIChannel(string physicalName, string name, Kind kind, int number)
        {
            PhysicalName = physicalName;
            VirtualName = name;
            ChannelKind = kind;
            Number = number;
        }

        public string PhysicalName { get; }
        public string VirtualName { get; }
        internal Kind ChannelKind { get; }
        internal int Number { get; }
        public double ForceIepeSensorSensitivity { get; set; }
        public AIForceIepeSensorSensitivityUnits ForceIepeSensorSensitivityUnits { get; set; }
        public double AccelerometerSensitivity { get; set; }
        public AIAccelerometerSensitivityUnits AccelerometerSensitivityUnits { get; set; }

        internal double Scale(double volts)
        {
            switch (ChannelKind)
            {
                case Kind.ForceIepe:
                    return volts / (ForceIepeSensorSensitivity / 1000.0);
                case Kind.Accelerometer:
                    return volts / (AccelerometerSensitivityUnits == AIAccelerometerSensitivityUnits.VoltsPerG ? AccelerometerSensitivity : AccelerometerSensitivity / 1000.0);
                default:
                    return volts;
            }
        }
    }

    public class AIChannelCollection
    {
        readonly List<AIChannel> _channels = new List<AIChannel>();

        public int Count { get { return _channels.Count; } }

        public AIChannel this[int index] { get { return _channels[index]; } }

        AIChannel Add(string physicalChannel, string name, AIChannel.Kind kind)
        {
            var channel = new AIChannel(physicalChannel, name, kind, SimulatedChassis.Resolve(physicalChannel, "ai", 4));
            _channels.Add(channel);
            return channel;
        }

        public AIChannel CreateVoltageChannel(string physicalChannelName, string nameToAssignChannel, AITerminalConfiguration terminalConfiguration,
            double minimumValue, double maximumValue, AIVoltageUnits units)
        {
            return Add(physicalChannelName, nameToAssignChannel, AIChannel.Kind.Voltage);
        }

        public AIChannel CreateForceIepeChannel(string physicalChannelName, string nameToAssignChannel, AITerminalConfiguration terminalConfiguration,
            double minimumValue, double maximumValue, AIForceUnits units, double sensitivity, AIForceIepeSensorSensitivityUnits sensitivityUnits,
            AIExcitationSource currentExcitationSource, double currentExcitationValue)
        {
            AIChannel channel = Add(physicalChannelName, nameToAssignChannel, AIChannel.Kind.ForceIepe);
            channel.ForceIepeSensorSensitivity = sensitivity;
            channel.ForceIepeSensorSensitivityUnits = sensitivityUnits;
            return channel;
        }

        public AIChannel CreateAccelerometerChannel(string physicalChannelName, string nameToAssignChannel, AITerminalConfiguration terminalConfiguration,
            double minimumValue, double maximumValue, double sensitivity, AIAccelerometerSensitivityUnits sensitivityUnits,
            AIExcitationSource currentExcitationSource, double currentExcitationValue, AIAccelerationUnits units)
        {
            AIChannel channel = Add(physicalChannelName, nameToAssignChannel, AIChannel.Kind.Accelerometer);
            channel.AccelerometerSensitivity = sensitivity;
            channel.AccelerometerSensitivityUnits = sensitivityUnits;
            return channel;
        }
    }

    public class AOChannel
    {
        internal AOChannel(string physicalName, string name)
        {
            PhysicalName = physicalName;
            VirtualName = name;
        }

        public string PhysicalName { get; }
        public string VirtualName { get; }
    }

    public class AOChannelCollection
    {
        readonly List<AOChannel> _channels = new List<AOChannel>();
        readonly Task _task;

        internal AOChannelCollection(Task task)
        {
            _task = task;
        }

        public int Count { get { return _channels.Count; } }

        public AOChannel CreateVoltageChannel(string physicalChannelName, string nameToAssignChannel, double minimumValue, double maximumValue, AOVoltageUnits units)
        {
            SimulatedChassis.Resolve(physicalChannelName, "ao", 2);
            SimulatedChassis.OutputWired(_task, physicalChannelName);
            var channel = new AOChannel(physicalChannelName, nameToAssignChannel);
            _channels.Add(channel);
            return channel;
        }
    }

    public class COChannel
    {
        internal COChannel(string physicalName, string name, string source, int lowTicks, int highTicks)
        {
            PhysicalName = physicalName;
            VirtualName = name;
            Source = source;
            LowTicks = lowTicks;
            HighTicks = highTicks;
        }

        public string PhysicalName { get; }
        public string VirtualName { get; }
        internal string Source { get; }
        internal int LowTicks { get; }
        internal int HighTicks { get; }
    }

    public class COChannelCollection
    {
        readonly List<COChannel> _channels = new List<COChannel>();

        public int Count { get { return _channels.Count; } }

        public COChannel this[int index] { get { return _channels[index]; } }

        public COChannel CreatePulseChannelTicks(string counter, string nameToAssignChannel, string sourceTerminal, COPulseIdleState idleState,
            int initialDelay, int lowTicks, int highTicks)
        {
            SimulatedChassis.Resolve(counter, "ctr", 4);
            var channel = new COChannel(counter, nameToAssignChannel, sourceTerminal, lowTicks, highTicks);
            _channels.Add(channel);
            return channel;
        }
    }

    public class CIChannel
    {
        internal CIChannel(string physicalName, string name, uint initialCount, CICountEdgesCountDirection direction)
        {
            PhysicalName = physicalName;
            VirtualName = name;
            InitialCount = initialCount;
            Direction = direction;
        }

        public string PhysicalName { get; }
        public string VirtualName { get; }
        internal uint InitialCount { get; }
        internal CICountEdgesCountDirection Direction { get; }
    }

    public class CIChannelCollection
    {
        readonly List<CIChannel> _channels = new List<CIChannel>();

        public int Count { get { return _channels.Count; } }

        public CIChannel this[int index] { get { return _channels[index]; } }

        public CIChannel CreateCountEdgesChannel(string counter, string nameToAssignChannel, CICountEdgesActiveEdge edge, long initialCount,
            CICountEdgesCountDirection countDirection)
        {
            SimulatedChassis.Resolve(counter, "ctr", 4);
            var channel = new CIChannel(counter, nameToAssignChannel, (uint)initialCount, countDirection);
            _channels.Add(channel);
            return channel;
        }
    }
}
