/*
 * Estimates how much disk space a recording of numImages frames will need and compares it with the
 * free space on the drive that holds the target file. PerformCheck reports the outcome to the user
 * in message boxes. PerformQuietCheck returns the same figures through out parameters and shows
 * nothing.
 */
using System.IO;
using System.Windows.Forms;
using LorraRex;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
    public static class DiskSpaceCheck
    {
        private static readonly long BYTE_PER_MB = 1058816;

        public static bool PerformCheck(string filename, int width, int height,
            int numImages, double warningLimit)
        {
            string path = Path.GetDirectoryName(filename);
            double freeSpaceGB = PerformanceInfo.GetFreeDiskSpace(path);
            // The estimate is 12 bits per pixel, divided by 8 for bytes and twice by 1024 for MB,
            // then multiplied by the frame count, divided by 1024 for GB and given a 10% margin.
            // For example, 1920x1080 with 1000 frames is about 2.97 MB per frame, so about 3.19 GB
            // is needed.
            double spaceNeededGB = width * height * 12 / 8f / 1024f / 1024f * numImages / 1024f * 1.1;
            if (spaceNeededGB > freeSpaceGB)
            {
                MessageBox.Show("There is not enough disk space available to produce a new recording.  Please make additional disk space available.",
                    Resources.ID_DiskCheck, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // The warning is only advisory. It can appear only after the space check has passed,
            // and the method still returns true.
            if (freeSpaceGB < warningLimit)
            {
                MessageBox.Show("Current free disk space is " + freeSpaceGB.ToString("#.#") + " GB.  Warning limit is set to " 
                    + warningLimit.ToString("#.#") + " GB.",
                    "Disk Space Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return true;
        }

        public static bool PerformQuietCheck(string filename, int width, int height,
            int numImages, out double needGb, out double freeGb)
        {
            string path = Path.GetDirectoryName(filename);
            freeGb = PerformanceInfo.GetFreeDiskSpace(path);
            // This is the same per-frame estimate as in PerformCheck. It is kept separate so that
            // the GB figure with its 10% margin can be returned to the caller.
            float imageSizeMb = width * height * 12 / 8f / 1024f / 1024f;
            needGb = (float)(imageSizeMb * numImages / 1024) * 1.1;
            if (needGb > freeGb)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
