/*
 * Holds the settings shared by a set of modal records: sample and frame rates, the sample count
 * derived from duration, and the force and exponential windows built from that count. Both windows
 * are made once in the constructor. Later changes to Samples, ForcePercent or ExpPercent leave
 * ForceWindow and ExponentialWindow as they were unless those are assigned as well.
 */
using System.Collections.Generic;
using LorraRex;
using static TorchSharp.torch;

namespace RecordingViewer.ModalRevised
{
    public class ModalDataContainer
    {
        private double _sampleRate;
        private double _frameRate;
        private int _samples;
        private List<ModalRecord> _modalRecordList;
        private double[] _forceWindow;
        private double[] _exponentialWindow;
        private double _forcePercent;
        private double _expPercent;
        private double _pretriggerPercent;

        public ModalDataContainer(double sampleRate, double frameRate, double duration, double forcePercent = 5, double expPercent = 5, double pretriggerPercent = 9)
        {
            _sampleRate = sampleRate;
            _frameRate = frameRate;
            // Truncated to a whole count: 2.5 s at 1001 Hz gives 2502.5, stored as 2502.
            _samples = (int)(duration * sampleRate);
            _modalRecordList = new List<ModalRecord>();
            _forcePercent = forcePercent;
            _expPercent = expPercent;
            _pretriggerPercent = pretriggerPercent;

            // Both windows have _samples entries, so they line up element by element with buffers
            // of that length.
            _forceWindow = ModalMath.MakeForceWindow(_samples, forcePercent);
            _exponentialWindow = ModalMath.MakeExponentialWindow(_samples, expPercent);
        }

        public void AddRecord(ModalRecord modalRecord)
        {
            _modalRecordList.Add(modalRecord);
        }

        /// <summary>
        /// RemoveAt throws ArgumentOutOfRangeException for an index outside the list.
        /// </summary>
        public void DeleteRecord(int index)
        {
            _modalRecordList.RemoveAt(index);
        }

        public double SampleRate
        {
            get { return _sampleRate; }
            set { _sampleRate = value; }
        }
        public double FrameRate
        {
            get { return _frameRate; }
            set { _frameRate = value; }
        }

        /// <summary>
        /// Exposes the live list itself, not a copy, so callers change the container's records
        /// directly.
        /// </summary>
        internal List<ModalRecord> ModalRecordList { get => _modalRecordList; set => _modalRecordList = value; }

        public int Samples
        { get { return _samples; } set { _samples = value; } }
        public double ForcePercent { get => _forcePercent; set => _forcePercent = value; }
        public double ExpPercent { get => _expPercent; set => _expPercent = value; }
        public double PretriggerPercent { get => _pretriggerPercent; set => _pretriggerPercent = value; }

        public double[] ForceWindow { get => _forceWindow; set => _forceWindow = value; }
        public double[] ExponentialWindow { get => _exponentialWindow; set => _exponentialWindow = value; }
    }
}
