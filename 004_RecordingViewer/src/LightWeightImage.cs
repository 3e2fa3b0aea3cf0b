/*
 * Holds one buffered 8-bit greyscale frame's bytes and its TimeStamp; the constructor stores the
 * given references without copying them.
 */
using System;
using FlyCapture2Managed;

namespace RecordingViewer
{
    public class LightweightImage
    {
        //structure for buffering a greyscale 8-bit image
        public Byte[] _bytes;
        public TimeStamp _timeStamp;

        public LightweightImage(Byte[] bytes, TimeStamp timeStamp)
        {
            _bytes = bytes;
            _timeStamp  = timeStamp;

        }

    }
}
