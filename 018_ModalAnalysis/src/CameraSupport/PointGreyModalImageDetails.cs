/*
 * Carries the FlyCapture timestamp of one captured frame and turns it into seconds since a
 * per-camera reference frame. The reference timestamp and a running rollover count for each camera
 * are static, shared by every instance and guarded by one lock. A new instance copies its camera's
 * current rollover count, TimestampRollover raises both the shared count and the instance's own,
 * and SetAsReference resets them. Reset clears all cameras so that the next reference starts
 * fresh.
 */
using FlyCapture2Managed;
using QUAVIREX.Modal.Structs;

namespace ModalAnalysis.CameraSupport
{
    public class PointGreyModalImageDetails : ModalImageDetails
    {
        private int _camIndex;
        private TimeStamp _timestamp;
        private int _rollovers;
        private static TimeStamp[] _baseTimestamp;
        private static int[] _baseRollovers;
        private static object _baseLock;

        static PointGreyModalImageDetails()
        {
            _baseLock = new object();

            // One slot per camera, sized by PointGreyModalFeed.MaxCameras, so any camera index
            // must be below that count.
            _baseTimestamp = new TimeStamp[(int)PointGreyModalFeed.MaxCameras];
            _baseRollovers = new int[(int)PointGreyModalFeed.MaxCameras];

            for (int i = 0; i < (int)PointGreyModalFeed.MaxCameras; i++)
            {
                _baseTimestamp[i] = null;
                _baseRollovers[i] = 0;
            }
        }

        public static void Reset()
        {
            lock (_baseLock)
            {
                for (int i = 0; i < (int)PointGreyModalFeed.MaxCameras; i++)
                {
                    _baseTimestamp[i] = null;
                    _baseRollovers[i] = 0;
                }
            }
        }

        public int CameraIndex
        {
            get { return _camIndex; }
        }

        public PointGreyModalImageDetails(TimeStamp timestamp)
        {
            _camIndex = 0;
            _timestamp = timestamp;
            // Takes a snapshot of the camera's shared rollover count at creation; later changes to
            // the shared count are not seen by this instance.
            lock (_baseLock)
            { _rollovers = _baseRollovers[_camIndex]; }
        }

        public PointGreyModalImageDetails(int camIndex, TimeStamp timestamp)
        {
            _camIndex = camIndex;
            _timestamp = timestamp;
            lock (_baseLock)
            { _rollovers = _baseRollovers[_camIndex]; }
        }

        /// <summary>
        /// Copies the source's fields as they are, including its rollover snapshot, without reading
        /// the shared state.
        /// </summary>
        public PointGreyModalImageDetails(PointGreyModalImageDetails src)
        {
            _camIndex = src._camIndex;
            _timestamp = src._timestamp;
            _rollovers = src._rollovers;
        }

        public void TimestampRollover()
        {
            lock (_baseLock)
            {
                _baseRollovers[_camIndex]++;
                _rollovers++;
            }
        }

        public int TimestampRollovers
        {
            get { return _rollovers; }
        }

        // method overrides
        public override void SetAsReference()
        {
            // Makes this frame time zero for its camera. Restarting the rollover count at zero keeps
            // the reference and the count paired.
            lock (_baseLock)
            {
                _baseTimestamp[_camIndex] = _timestamp;
                _baseRollovers[_camIndex] = 0;
                _rollovers = 0;
            }
        }

        public override bool ReferenceSet
        {
            get
            {
                lock (_baseLock)
                {
                    return (_baseTimestamp[_camIndex] != null);
                }
            }
        }

        public override double TimeOffset
        {
            get 
            {
                double offset;
                lock (_baseLock)
                {
                    // Each counted rollover adds 128 to the timestamp difference; e.g. a
                    // difference of 3.5 with 2 rollovers gives 259.5.
                    offset = PointGreyModalFeed.TimeStampDelta(_timestamp, _baseTimestamp[_camIndex]) 
                        + _rollovers * 128.0;
                }
                return offset;
            }
        }

        /// <summary>
        /// Converts only this frame's own timestamp, with no reference or rollover applied.
        /// </summary>
        public override double TimeStampSec
        {
            get { return PointGreyModalFeed.TimeStamptoDouble(_timestamp); }
        }

        public FlyCapture2Managed.TimeStamp RawTimeStamp
        {
            get { return _timestamp; }
        }
    }
}
