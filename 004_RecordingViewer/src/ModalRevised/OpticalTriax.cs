namespace RecordingViewer.ModalRevised
{
    /// <summary>
    /// The displacement waveforms that the camera measured for one ROI, resampled to the DAQ rate.
    /// </summary>
    public class OpticalTriax
    {
        private double[] _x;
        private double[] _y;
        private double[] _z;

        public OpticalTriax(double[] x, double[] y, double[] z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        public double[] X { get => _x; set => _x = value; }
        public double[] Y { get => _y; set => _y = value; }
        public double[] Z { get => _z; set => _z = value; }
    }
}
