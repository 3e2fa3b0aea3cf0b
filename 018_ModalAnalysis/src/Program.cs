using System;
using System.Windows.Forms;

using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
    static class Program
    {
        /// <summary>
        /// Starts Modal Amplified on the main window, with an optional project file (.mdl) to open.
        /// The window's constructor ends the program on purpose, having told the user why, when
        /// the hierarchy database can't be used, when a copy of the program already runs, or when
        /// a program that uses the same camera runs.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                Application.Run(new MainModalForm(args));
            }
            catch (Exception e) when (e is HierarchyVersionException || e is DuplicateInstanceException || e is AppResourceCollisionException)
            {
                Environment.ExitCode = 1;
            }
        }
    }
}
