// Stand-in for NationalInstruments.AnalogWaveform<T> (of NationalInstruments.Common in the real
// library): the samples of one channel that a waveform read returns.
namespace NationalInstruments
{
    public class AnalogWaveform<T>
    {
        readonly T[] _samples;

        public AnalogWaveform(T[] samples)
        {
            _samples = samples;
        }

        public int SampleCount { get { return _samples.Length; } }

        public T[] GetScaledData()
        {
            return (T[])_samples.Clone();
        }
    }
}
