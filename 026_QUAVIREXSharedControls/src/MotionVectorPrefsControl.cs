using System;
using System.Drawing;
using System.Windows.Forms;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Pop-up panel for the motion-vector scaling of the ROIs: vector length as a percentage of the
    /// image, or an absolute scale. Each change is given to the annotation container as a new
    /// MotionVectorScalingInfo (which rescales and redraws the vectors). Leaving the panel raises
    /// CloseRequest.
    /// </summary>
    public class MotionVectorPrefsControl : UserControl
    {
        public event EventHandler CloseRequest;

        private QUAVIREX_log _logger;
        private AnnotationContainer _annotationContainer;
        private AppSettingsShared _appSettingsShared;
        private NumericUpDown _nudPctImage;
        private CheckBox _cbAbsolute;
        private NumericUpDown _nudAbsolute;
        private bool _inUpdate = false;

        public MotionVectorPrefsControl(QUAVIREX_log logger, AnnotationContainer annotationContainer, AppSettingsShared appSettingsShared, bool touchUIMode = false)
        {
            _logger = logger;
            _annotationContainer = annotationContainer;
            _appSettingsShared = appSettingsShared;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.BackColor = SystemColors.ControlLightLight;
            this.Font = new Font(this.Font.FontFamily, touchUIMode ? 14f : 9f);

            TableLayoutPanel tbl = new TableLayoutPanel();
            tbl.ColumnCount = 2;
            tbl.AutoSize = true;
            tbl.Padding = new Padding(5);
            tbl.Controls.Add(new Label() { Text = "Vector length (% of image)", AutoSize = true }, 0, 0);
            _nudPctImage = new NumericUpDown() { Minimum = 1, Maximum = 100, DecimalPlaces = 1 };
            tbl.Controls.Add(_nudPctImage, 1, 0);
            _cbAbsolute = new CheckBox() { Text = "Absolute scale", AutoSize = true };
            tbl.Controls.Add(_cbAbsolute, 0, 1);
            _nudAbsolute = new NumericUpDown() { Minimum = 0.1M, Maximum = 10000, DecimalPlaces = 1 };
            tbl.Controls.Add(_nudAbsolute, 1, 1);
            this.Controls.Add(tbl);
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            _nudPctImage.ValueChanged += Prefs_Changed;
            _cbAbsolute.CheckedChanged += Prefs_Changed;
            _nudAbsolute.ValueChanged += Prefs_Changed;
            this.VisibleChanged += (s, e) => { if (this.Visible) UpdateControls(); };
            this.Leave += (s, e) => CloseRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary> Shows the container's current scaling. </summary>
        private void UpdateControls()
        {
            MotionVectorScaling mvs = _annotationContainer.MotionVectorScalingInfo;
            if (mvs == null)
                return;
            _inUpdate = true;
            _nudPctImage.Value = Math.Max(_nudPctImage.Minimum, Math.Min(_nudPctImage.Maximum, (decimal)mvs.PercentImage));
            _cbAbsolute.Checked = mvs.UseAbsoluteScaling;
            _nudAbsolute.Value = Math.Max(_nudAbsolute.Minimum, Math.Min(_nudAbsolute.Maximum, (decimal)mvs.AbsoluteScalingValue));
            _nudAbsolute.Enabled = _cbAbsolute.Checked;
            _nudPctImage.Enabled = !_cbAbsolute.Checked;
            _inUpdate = false;
        }

        private void Prefs_Changed(object sender, EventArgs e)
        {
            if (_inUpdate)
                return;
            _nudAbsolute.Enabled = _cbAbsolute.Checked;
            _nudPctImage.Enabled = !_cbAbsolute.Checked;
            MotionVectorScaling mvs = _annotationContainer.MotionVectorScalingInfo;
            MotionVectorScaling newMvs = mvs == null ? new MotionVectorScaling() : new MotionVectorScaling(mvs);
            if (mvs != null)
            {
                newMvs.OverrideRoiColors = mvs.OverrideRoiColors;
                newMvs.VectorColor = mvs.VectorColor;
                newMvs.VectorUnits = mvs.VectorUnits;
                newMvs.VectorIncludedOrientation = mvs.VectorIncludedOrientation;
            }
            newMvs.UseAbsoluteScaling = _cbAbsolute.Checked;
            newMvs.AbsoluteScalingValue = (float)_nudAbsolute.Value;
            newMvs.PercentImage = (float)_nudPctImage.Value;
            _annotationContainer.MotionVectorScalingInfo = newMvs;
        }
    }
}
