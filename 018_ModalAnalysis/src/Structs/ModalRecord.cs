using System;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// One acquired sample (one hit, or one shaker average): its DAQ record and the name of its
    /// camera recording in the project's recording folder.
    /// </summary>
    [Serializable]
    public class ModalRecord
    {
        public ModalRecord(DateTime timestamp, DaqStream daqStream, string recordingFileName)
        {
            Timestamp = timestamp;
            DaqStream = daqStream;
            RecordingFileName = recordingFileName;
        }

        public DateTime Timestamp { get; set; }
        public DaqStream DaqStream { get; set; }
        public string RecordingFileName { get; set; }
    }
}
