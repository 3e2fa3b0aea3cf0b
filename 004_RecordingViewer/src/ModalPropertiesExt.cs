/*
 * Property bags for acquisition settings: ChannelProps_DT9837A holds one input channel's name,
 * enable and IEPE flags, coupling, gain, sensor type, sensitivity and offset, and
 * ModalDaqProperties groups four of these with tach trigger settings, a sample rate and a buffer
 * size. The accessors assign and return fields with no validation, so any value is accepted.
 */
using OpenLayers.Base;

namespace RecordingViewer
{
    public class ChannelProps_DT9837A
    {
        private string _name;
        private bool _enable;
        private bool _iepe;
        private CouplingType _couplingType;
        private GainSetting _gainSetting;
        private SensorType _sensorType;

        private double _sensitivity;
        private double _offset;

        public bool Enable { get { return _enable; } set { _enable = value; } }

        public bool Iepe
        {
            get
            {
                return _iepe;
            }
            set
            {
                _iepe = value;
            }
        }

        public string Name { get { return _name; } set { _name = value; } }
        public double Sensitivity { get { return _sensitivity; } set { _sensitivity = value; } }
        public double Offset { get { return _offset; } set { _offset = value; } }

        /// <summary>
        /// These three are internal, so only code in the same assembly can read or set them.
        /// </summary>
        internal CouplingType CouplingType { get { return _couplingType; } set { _couplingType = value; } }
        internal GainSetting GainSetting { get { return _gainSetting; } set { _gainSetting = value; } }
        internal SensorType SensorType { get { return _sensorType; } set { _sensorType = value; } }
        /// <summary>
        /// Defaults: disabled, IEPE off, zero offset, unit sensitivity, DC coupling, gain 1 and a
        /// hammer sensor.
        /// </summary>
        public ChannelProps_DT9837A()
        {

            _enable = false;
            _iepe = false;
            _offset = 0.0;
            _sensitivity = 1.0;
            _couplingType = CouplingType.Dc;
            _gainSetting = GainSetting.Gain1;
            // Goes through the property rather than the field, which has the same effect because
            // the setter only assigns.
            SensorType = SensorType.Hammer;


        }


    }


    public class ModalDaqProperties
    {
        private ChannelProps_DT9837A[] _channelProps;
        private ModalTachProperties _tachProps;
        private double _sampleRate;
        private int _bufferSize;

        public ChannelProps_DT9837A[] ChannelProps { get { return _channelProps; } set { _channelProps = value; } }

        public ModalTachProperties TachProps { get { return _tachProps; } set { _tachProps = value; } }
        public double SampleRate { get { return _sampleRate; } set { _sampleRate = value; } }

        public int BufferSize { get { return _bufferSize; } set { _bufferSize = value; } }

        public ModalDaqProperties()
        {
            // Exactly four channel entries are built, each one constructed, so none is null after
            // construction.
            ChannelProps = new ChannelProps_DT9837A[4];
            ChannelProps[0] = new ChannelProps_DT9837A();
            ChannelProps[1] = new ChannelProps_DT9837A();
            ChannelProps[2] = new ChannelProps_DT9837A();
            ChannelProps[3] = new ChannelProps_DT9837A();

            TachProps = new ModalTachProperties();
            // Defaults to a SampleRate of 1000 and a BufferSize of 256.
            SampleRate = 1000;
            BufferSize = 256;
        }

    }

}
