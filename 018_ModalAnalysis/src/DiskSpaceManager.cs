/*
 * Free-space checks run before an acquisition, a filtered-recording analysis or a project rename.
 * Each estimates the space the operation needs and compares it with the free space reported for
 * the target directory. On a shortfall it shows a warning box and returns false; otherwise it
 * returns true.
 */
using System.IO;
using System.Linq;

using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Shared.Controls.Utilities;

namespace ModalAnalysis
{
    public static class DiskSpaceManager
    {
        public static bool PerformCheck_Acquire(string filename, int width, int height, int numImages, int numSamples, bool isStereo)
        {
            double free = LorraRex.PerformanceInfo.GetFreeDiskSpace(Path.GetDirectoryName(filename));
            // The per-image size is width × height × 12 / 8 bytes, expressed in MB. For 1920 ×
            // 1080 that is 3,110,400 bytes, about 2.97 MB.
            float imageMB = width * height * 12 / 8f / 1024f / 1024f;
            // For example, 2.97 MB × 100 images / 1024 is about 0.29 GB per sample. Times 2
            // samples that is about 0.58 GB, then about 0.64 GB with the 10% margin.
            double exepctedToBeSaved_GB = numSamples * (imageMB * numImages / 1024f);

            exepctedToBeSaved_GB = exepctedToBeSaved_GB * 1.10; // +10%

            // Stereo multiplies the already-margined estimate by four, so the 0.64 GB example
            // becomes about 2.55 GB.
            if (isStereo)
                exepctedToBeSaved_GB *= 4;

            if (exepctedToBeSaved_GB > free)
            {
                System.Windows.Forms.MessageBox.Show(
                    "There is not enough disk space available to complete this acquisition. To continue, please make additional disk space available.",
                    QUAVIREX.Shared.Controls.Properties.Resources.ID_DiskCheck,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);

                return false;
            }
            return true;
        }

        public static bool PerformCheck_Analysis(string filename, int width, int height, int numImages)
        {
            double free = LorraRex.PerformanceInfo.GetFreeDiskSpace(Path.GetDirectoryName(filename));
            float imageMB = width * height * 12 / 8f / 1024f / 1024f;
            // Uses the same per-image estimate as acquisition, for one set of images with no
            // sample count and no stereo factor.
            double exepctedToBeSaved_GB = imageMB * numImages / 1024f;

            exepctedToBeSaved_GB = exepctedToBeSaved_GB * 1.10; // +10%

            if (exepctedToBeSaved_GB > free)
            {
                System.Windows.Forms.MessageBox.Show(
                    "There is not enough disk space available to create a filtered recording. To continue, please make additional disk space available.",
                    QUAVIREX.Shared.Controls.Properties.Resources.ID_DiskCheck,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                
                return false;
            }
            return true;
        }

        public static bool PerformCheck_Rename(string projectDirectory, string projectFile)
        {
            // Free space is measured on the project directory itself. If that directory does not
            // exist, the method returns true without sizing anything.
            double free = LorraRex.PerformanceInfo.GetFreeDiskSpace(projectDirectory);

            //get current directory size in GB
            if (!Directory.Exists(projectDirectory))
                return true;

            DirectoryInfo directory = new DirectoryInfo(projectDirectory);
            // Sums the byte length of every file in all subfolders and converts it to GB; an empty
            // directory counts as 0.
            double dirSizeGB = directory.EnumerateFiles("*.*", SearchOption.AllDirectories).Sum(fi => fi.Length) / 1024d / 1024d / 1024d;

            //get current file size in GB
            FileInfo file = new FileInfo(projectFile);
            // The project file's size is added to the directory total, so the check requires room
            // for the directory contents plus the project file.
            double fileSizeGB = file.Length;
            fileSizeGB = fileSizeGB / 1024d / 1024d / 1024d;

            if ((dirSizeGB + fileSizeGB) > free)
            {
                System.Windows.Forms.MessageBox.Show(
                    "There is not enough disk space available to complete a project rename. To continue, please make additional disk space available.",
                    QUAVIREX.Shared.Controls.Properties.Resources.ID_DiskCheck,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);

                return false;
            }
            return true;
        }
    }
}
