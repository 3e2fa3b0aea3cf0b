using System.Collections.Generic;

namespace RecordingViewer.ModalRevised
{
    /// <summary>
    /// One hit (or one shaker average) of a modal test: the DAQ channels, the displacement of each
    /// ROI, the sync edge that aligns the camera data with the DAQ, and the recording it came from.
    /// </summary>
    public class ModalRecord
    {
        private DaqStream _daqStream;
        private List<OpticalTriax> _opticalTriaxList;
        private int _syncShift;
        private string _filename;
        private double _sampleRate;

        public ModalRecord(DaqStream daqStream, List<OpticalTriax> opticalTriaxList, int syncShift, string filename, double sampleRate)
        {
            _daqStream = daqStream;
            _opticalTriaxList = opticalTriaxList;
            _syncShift = syncShift;
            _filename = filename;
            _sampleRate = sampleRate;
        }

        public DaqStream DaqStream { get => _daqStream; set => _daqStream = value; }
        public List<OpticalTriax> OpticalTriaxList { get => _opticalTriaxList; set => _opticalTriaxList = value; }
        public int SyncShift { get => _syncShift; set => _syncShift = value; }
        public string Filename { get => _filename; set => _filename = value; }
        public double SampleRate { get => _sampleRate; set => _sampleRate = value; }
    }
}
