/*
 * Edits autoscale and slider-range percentages, and changing an autoscale box resets its slider
 * box to half that value.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public partial class MotionMapAutoscalePctDlg : Form
    {
        public MotionMapAutoscalePctDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Slider boxes are set after the autoscale boxes so the halving handlers don't overwrite
        /// the slider values passed in. Each value must lie between 0.0001 and 95, or the
        /// assignment throws.
        /// </summary>
        public void SetValues(float asOv, float asF, float sldOv, float sldF)
        {
            nudAsOvl.Value = (decimal)asOv;
            nudAsFrq.Value = (decimal)asF;
            nudSldOvl.Value = (decimal)sldOv;
            nudSldFrq.Value = (decimal)sldF;
        }

        public void GetValues(out float asOv, out float asF, out float sldOv, out float sldF)
        {
            asOv = (float)nudAsOvl.Value;
            asF = (float)nudAsFrq.Value;
            sldOv = (float)nudSldOvl.Value;
            sldF = (float)nudSldFrq.Value;
        }


        private void nudAsOvl_ValueChanged(object sender, EventArgs e)
        {
            // Halves the value (1.0 gives 0.5) and raises any result below the minimum back to it,
            // so 0.0001 stays 0.0001.
            nudSldOvl.Value = Math.Max(nudSldOvl.Minimum, nudAsOvl.Value / 2);
        }

        private void nudAsFrq_ValueChanged(object sender, EventArgs e)
        {
            nudSldFrq.Value = Math.Max(nudSldFrq.Minimum, nudAsFrq.Value / 2);
        }
    }
}
