using FlyCapture2Managed;

namespace StereoCalibrator.CameraSupport
{
    /// <summary>
    /// Time stamp of one stereo camera's frame. Time offsets count from a reference frame kept per
    /// camera index, and each rollover of the camera's 128 s cycle counter adds 128 s.
    /// </summary>
    public class PointGreyImageDetails : ModalImageDetails
    {
        private int _camIndex;
        private TimeStamp _timestamp;
        private int _rollovers;
        /// <summary>
        /// Per camera index, read and written under _baseLock: the reference frame's stamp (null
        /// until one is set) and the rollovers counted so far.
        /// </summary>
        private static TimeStamp[] _baseTimestamp = new TimeStamp[PointGreyStCamFeed.MaxCameras];
        private static int[] _baseRollovers = new int[PointGreyStCamFeed.MaxCameras];
        private static object _baseLock = new object();

        public PointGreyImageDetails(int camIndex, TimeStamp timestamp)
        {
            _camIndex = camIndex;
            _timestamp = timestamp;
            lock (_baseLock)
            { _rollovers = _baseRollovers[_camIndex]; }
        }

        /// <summary>
        /// Counts a rollover for this frame and for the frames of its camera that follow.
        /// </summary>
        public void TimestampRollover()
        {
            lock (_baseLock)
            {
                _baseRollovers[_camIndex]++;
                _rollovers++;
            }
        }

        public override void SetAsReference()
        {
            lock (_baseLock)
            {
                _baseTimestamp[_camIndex] = _timestamp;
                _baseRollovers[_camIndex] = 0;
                _rollovers = 0;
            }
        }

        public override bool ReferenceSet
        {
            get { lock (_baseLock) { return _baseTimestamp[_camIndex] != null; } }
        }

        public override double TimeOffset
        {
            get { lock (_baseLock) { return PointGreyStCamFeed.TimeStampDelta(_timestamp, _baseTimestamp[_camIndex]) + _rollovers * 128.0; } }
        }

        public override double TimeStampSec
        {
            get { return PointGreyStCamFeed.TimeStamptoDouble(_timestamp); }
        }
    }
}
