using Emgu.CV;

namespace QUAVIREX.Shared.Controls.StereoCal
{
    /// <summary>
    /// The rectification inputs of a calibrated stereo pair, read from its calibration file (the
    /// OpenCV storage that 021's StereoCalibration writes and reads): both cameras' matrices and
    /// distortions, and the rotation and translation between them.
    /// </summary>
    public class StereoRectificationWrapper
    {
        private readonly Mat _mtxL = new Mat();
        private readonly Mat _mtxR = new Mat();
        private readonly Mat _distL = new Mat();
        private readonly Mat _distR = new Mat();
        private readonly Mat _rot = new Mat();
        private readonly Mat _trns = new Mat();

        public StereoRectificationWrapper(string calibrationFilePath)
        {
            using (FileStorage fs = new FileStorage(calibrationFilePath, FileStorage.Mode.Read))
            {
                fs.GetNode("newMtxL").ReadMat(_mtxL);
                fs.GetNode("newMtxR").ReadMat(_mtxR);
                fs.GetNode("distL").ReadMat(_distL);
                fs.GetNode("distR").ReadMat(_distR);
                fs.GetNode("rot").ReadMat(_rot);
                fs.GetNode("trns").ReadMat(_trns);
            }
        }
    }
}
