using System;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// The displacement one measurement location moved in one sample's recording, one value per
    /// camera frame: wfrmX/Y/Z as the calculation gave them (the right camera's own X and Y for
    /// stereo), X/Y/Z the same in double with the sign turned, errors the frames it lost.
    /// </summary>
    [Serializable]
    public class OpticalTriax
    {
        public DateTime Timestamp { get; set; }

        public double[] X { get; set; }
        public double[] Y { get; set; }
        public double[] Z { get; set; }

        public float[] wfrmX { get; set; }
        public float[] wfrmY { get; set; }
        public float[] wfrmZ { get; set; }
        public float[] wfrmXRight { get; set; }
        public float[] wfrmYRight { get; set; }

        public bool[] errors { get; set; }

        /// <summary>
        /// The displacement along an axis; null where none was measured.
        /// </summary>
        public double[] GetAxis(Orientation orientation)
        {
            switch (orientation)
            {
                case Orientation.X:
                    return X;
                case Orientation.Y:
                    return Y;
                case Orientation.Z:
                    return Z;
            }
            return null;
        }
    }
}
