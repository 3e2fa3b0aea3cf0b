namespace RecordingViewer
{
    internal static class Program
    {
        /// <summary>
        /// The viewer's start: its main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new RecordingViewer());
        }
    }
}
