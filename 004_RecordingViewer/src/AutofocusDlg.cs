/*
 * Shows a blank dialog whose constructor only builds the designer layout.
 */
using System.Windows.Forms;

namespace RecordingViewer
{
    public partial class AutofocusDlg : Form
    {
        public AutofocusDlg()
        {
            InitializeComponent();
        }
    }
}
