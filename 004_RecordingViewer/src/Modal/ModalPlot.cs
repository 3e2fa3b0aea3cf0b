using System.Collections.Generic;

namespace RecordingViewer.Modal
{
    /// <summary>
    /// The records of the old modal form and the record and sensor that ModalPlotDlgOld shows.
    /// </summary>
    public class ModalPlot
    {
        private List<OldModalRecord> _records = new List<OldModalRecord>();

        public double FrameRate { get; set; }
        public double SampleRate { get; set; }
        /// <summary>Starts at -1: the caller advances it after each added record.</summary>
        public int RecordIndex { get; set; } = -1;
        public int SensorIndex { get; set; }
        public List<OldModalRecord> Records { get { return _records; } }

        public void AddModalRecord(OldModalRecord record)
        {
            _records.Add(record);
        }
    }
}
