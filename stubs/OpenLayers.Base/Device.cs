// Stand-in for OpenLayers.Base.Device: one simulated DT9837A board with an analog input subsystem
// (8 channels: 4 IEPE inputs, tachometer, phase channels, output readback), an analog output subsystem
// (1 channel, +/-10 V) and the simultaneous start of both.
namespace OpenLayers.Base
{
    public class Device
    {
        AnalogInputSubsystem _ain;
        AnalogOutputSubsystem _aout;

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
    }
}
