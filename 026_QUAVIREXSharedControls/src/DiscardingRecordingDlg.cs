/*
 * A topmost spinner dialog with no control box. When first shown, it paints itself and then passes
 * the WaitCallback given to the constructor to the thread pool, which calls it with a null state.
 * The form never closes itself.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;

namespace QUAVIREX.Shared.Controls
{
    public partial class DiscardingRecordingDlg : Form
    {
        private WaitCallback _drd;

        public DiscardingRecordingDlg(WaitCallback drd)
        {
            this._drd = drd;
            InitializeComponent();
            pictureBoxSpinner.Location = new System.Drawing.Point((this.ClientSize.Width - pictureBoxSpinner.Width) / 2, pictureBoxSpinner.Location.Y);
        }

        private void UpdatingCameraDlg_Shown(object sender, EventArgs e)
        {
            this.Refresh();

            if (_drd != null)
            {
                ThreadPool.QueueUserWorkItem(_drd);
            }
        }

        private void UpdatingCameraDlg_Load(object sender, EventArgs e)
        {
            Bitmap bmp = new Bitmap(GetType().Assembly.GetManifestResourceStream("QUAVIREX.Shared.Controls.updating.gif"));
            pictureBoxSpinner.Image = bmp;
        }
    }
}
