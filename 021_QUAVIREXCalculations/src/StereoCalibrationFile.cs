/*
 * Builds one calibration record from a file name and the fields already split from its text.
 */
namespace QUAVIREX.Calculations
{
	public class StereoCalibrationFile
	{
        public string FileName;
        public string LeftCamSerialNo;
        public string RightCamSerialNo;
        public float Baseline;
        public float FocalLength;

        public StereoCalibrationFile(string filename, string[] split)
		{
            FileName = filename;

            // split needs at least four entries; int.Parse throws on decimal text.
            LeftCamSerialNo = split[0];
            RightCamSerialNo = split[1];
            Baseline = int.Parse(split[2]);
            FocalLength = int.Parse(split[3]);

            // An integer focal length of 12 is stored as 12.5.
            if (FocalLength == 12)
            {
                FocalLength = 12.5f;
            }

        }
    }
}
