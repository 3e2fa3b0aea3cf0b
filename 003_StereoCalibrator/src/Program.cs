using System;
using System.Windows.Forms;

namespace StereoCalibrator
{
    static class Program
    {
        /// <summary>
        /// The stereo calibrator's start: its main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainStCalForm());
        }
    }
}
