/*
 * Holds one zero-filled 16-bit single-channel frame sized from the recording's height and width,
 * with index -1 and the minimum date until filled.
 */
using System;
using Emgu.CV;
using ImageAccess;

namespace QUAVIREX.Shared.Controls
{
    public class FrameBuffer
    {
        public int Index;
        public Mat Frame;
        public DateTime Date;

        public FrameBuffer(RecordingProperties recProps)
        {
            Index = -1;
            if (Frame != null)
                Frame.Dispose();
            Frame = Mat.Zeros((int)recProps.Height, (int)recProps.Width, Emgu.CV.CvEnum.DepthType.Cv16U, 1);
            Date = DateTime.MinValue;
        }
    }
}
