using System;
using System.Drawing;
using System.Windows.Forms;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Pop-up slider that sets the span of transient (or live) amplification. The slider value is
    /// the TransAmplUtility slider position; the owner turns it into a span and supplies the
    /// tooltip text. Clicking outside the control raises CloseRequest.
    /// </summary>
    public class TransAmplSpanControl : UserControl
    {
        public event EventHandler ValueChanged;
        public event EventHandler CloseRequest;

        private QUAVIREX_log _logger;
        private ColorSlider _slider;
        private bool _inUpdate = false;

        public TransAmplSpanControl(QUAVIREX_log logger, ImageProvider imageProvider, ToolTipTextSourceDelegate toolTipText, bool touchUIMode = false)
        {
            _logger = logger;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.BackColor = SystemColors.ControlLightLight;
            this.Size = touchUIMode ? new Size(320, 56) : new Size(220, 36);
            _slider = new ColorSlider(touchUIMode);
            _slider.Dock = DockStyle.Fill;
            _slider.Orientation = Orientation.Horizontal;
            _slider.SmallChange = 1;
            _slider.LargeChange = 1;
            _slider.EnableBarTooltip(0, toolTipText);
            _slider.ValueChanged += _slider_ValueChanged;
            this.Controls.Add(_slider);
            this.Leave += (s, e) => CloseRequest?.Invoke(this, EventArgs.Empty);
        }

        public int Value
        {
            get { return _slider.Value; }
            set
            {
                // Setting the value from the owner raises no ValueChanged.
                _inUpdate = true;
                _slider.Value = value;
                _inUpdate = false;
            }
        }

        public bool IsMouseDown
        {
            get { return _slider.IsMouseDown; }
        }

        public void SetLimits(int min, int max)
        {
            _inUpdate = true;
            _slider.Minimum = min;
            _slider.Maximum = max;
            _inUpdate = false;
        }

        private void _slider_ValueChanged(object sender, EventArgs e)
        {
            if (!_inUpdate)
                ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
