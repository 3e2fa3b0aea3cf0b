using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Touch panel of the annotation property dialog for zoom annotations: zoom percentage as a
    /// slider and a spin box, and whether the connector to the source area is drawn. The dialog
    /// hooks the controls' own events.
    /// </summary>
    public class TouchZoomAnnotPrefsCtl : UserControl
    {
        public TrackBar sldZoomPct;
        public SpinEdit nudZoomPct;
        public CheckBox cbZoomConnect;

        private QUAVIREX_log _logger;

        public TouchZoomAnnotPrefsCtl(QUAVIREX_log logger)
        {
            _logger = logger;
            sldZoomPct = new TrackBar();
            sldZoomPct.Minimum = 100;
            sldZoomPct.Maximum = 1000;
            sldZoomPct.TickFrequency = 100;
            sldZoomPct.Location = new Point(5, 5);
            sldZoomPct.Size = new Size(170, 45);
            nudZoomPct = new SpinEdit();
            nudZoomPct.Properties.MinValue = 100;
            nudZoomPct.Properties.MaxValue = 1000;
            nudZoomPct.Location = new Point(180, 10);
            nudZoomPct.Size = new Size(75, 28);
            cbZoomConnect = new CheckBox();
            cbZoomConnect.Text = "Show connector";
            cbZoomConnect.Location = new Point(5, 55);
            cbZoomConnect.AutoSize = true;
            this.Controls.Add(sldZoomPct);
            this.Controls.Add(nudZoomPct);
            this.Controls.Add(cbZoomConnect);
            this.Size = new Size(260, 85);
        }
    }
}
