namespace ModalAnalysis
{
    /// <summary>
    /// The application logger that DaqSupport asks the main form for, as MainModalForm.cs holds it
    /// (its _logger field and GetLogger, lines 46 and 1294). MainModalForm.cs is not in the build
    /// yet; when it comes in, this file goes out (the two members would be declared twice).
    /// </summary>
    public partial class MainModalForm
    {
        private static LorraRex.QUAVIREX_log _logger = null;

        public static LorraRex.QUAVIREX_log GetLogger() => _logger;
    }
}
