using System.Collections.Generic;

namespace RecordingViewer.Modal
{
    /// <summary>
    /// One hit of the old modal form: the DAQ channels by role and one ModalSensor per ROI.
    /// </summary>
    public class OldModalRecord
    {
        public List<ModalSensor> sensorList = new List<ModalSensor>();
        public double[] stimulus;
        public double[] sync;
        public double[] reference1;
        public double[] reference2;
    }
}
