namespace RecordingViewer.ModalRevised
{
    /// <summary>
    /// The four DAQ channels of one modal acquisition, in the DAQ's channel order: stimulus
    /// (force hammer or shaker drive), sync (camera tach line), reference sensor and readback.
    /// </summary>
    public class DaqStream
    {
        private double[] _stimulus;
        private double[] _sync;
        private double[] _reference;
        private double[] _readback;

        public DaqStream(double[] stimulus, double[] sync, double[] reference, double[] readback)
        {
            _stimulus = stimulus;
            _sync = sync;
            _reference = reference;
            _readback = readback;
        }

        public double[] Stimulus { get => _stimulus; set => _stimulus = value; }
        public double[] Sync { get => _sync; set => _sync = value; }
        public double[] Reference { get => _reference; set => _reference = value; }
        public double[] Readback { get => _readback; set => _readback = value; }
    }
}
