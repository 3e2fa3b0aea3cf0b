using System.Windows.Forms;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// The updating-camera spinner without a Cancel button: the work runs in the given handler on a
    /// background thread once the dialog shows, and the handler ends it with CloseWithResult.
    /// </summary>
    public class UpdatingCameraDlg : UpdatingCameraCancelDlg
    {
        private QUAVIREX_log _logger;

        public UpdatingCameraDlg(QUAVIREX_log logger, UpdatingDialogDisplayedDelegate uddd, string title = null, bool waitForInit = false)
            : base(uddd, title, waitForInit)
        {
            _logger = logger;
            Controls["btnCancel"].Visible = false;
        }
    }
}
