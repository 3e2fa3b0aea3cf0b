/*
 * Edits four decimal settings, autoscale and slider range for overall and frequency, passed in and
 * out as floats. Changing an autoscale value resets its slider value to half.
 */
using System;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public partial class MotionMapAutoscalePctDlg_Uncal : Form
    {
        public MotionMapAutoscalePctDlg_Uncal()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A value outside a control's Minimum or Maximum makes its Value setter throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void SetValues(float asOv, float asF, float sldOv, float sldF)
        {
            // Autoscale assignments fire their ValueChanged handlers, which overwrite the slider
            // fields, so the slider lines must come last to keep the caller's values.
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
            // Example: autoscale 10 sets the slider to 5.
            nudSldOvl.Value = nudAsOvl.Value / 2;
        }

        private void nudAsFrq_ValueChanged(object sender, EventArgs e)
        {
            nudSldFrq.Value = nudAsFrq.Value / 2;
        }
    }
}
