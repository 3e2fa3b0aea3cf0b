/*
 * Shows a small fixed message dialog whose Exit button returns Abort, while CloseWithOk closes it
 * and sets the result to OK.
 */
using System.Windows.Forms;

namespace ModalAnalysis.CameraSupport
{
    public partial class CameraDataInconsistentDlg : Form
    {
        public CameraDataInconsistentDlg()
        {
            InitializeComponent();
        }

        public void CloseWithOk()
        {
            Close();
            DialogResult = DialogResult.OK;
        }
    }
}
