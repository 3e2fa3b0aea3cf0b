/*
 * Adds the flag that keeps the dialog's content-fitting resize from re-entering itself.
 */
using System.Windows.Forms;

namespace QUAVIREX.CameraControls
{
    public partial class FirmwareUpdateDlg : Form
    {
        /// <summary>
        /// True only while EnsureContentFits resizes; its finally block always clears it.
        /// </summary>
        private bool _adjustingFontLayout = false;
    }
}
