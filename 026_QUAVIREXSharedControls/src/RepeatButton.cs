using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// A Button showing one image when enabled and another when disabled. While it is held down it
    /// raises RptClick: once on the press, then again every RepeatInterval after RepeatDelay. A press
    /// that raised RptClick raises no Click; with no RptClick handler, or EnableRepeat false, the
    /// button clicks as a plain Button.
    /// </summary>
    public class RepeatButton : Button
    {
        private Image _imageEnabled;
        private Image _imageDisabled;
        private Timer _timer;
        private bool _repeated;

        public event EventHandler RptClick;

        public RepeatButton(Image imageEnabled, Image imageDisabled)
        {
            _imageEnabled = imageEnabled;
            _imageDisabled = imageDisabled;
            BackgroundImage = _imageEnabled;
            EnableRepeat = true;
            RepeatDelay = 400;
            RepeatInterval = 100;
            _timer = new Timer();
            _timer.Tick += Timer_Tick;
        }

        public bool EnableRepeat { get; set; }
        /// <summary>Milliseconds from the press to the first repeat.</summary>
        public int RepeatDelay { get; set; }
        /// <summary>Milliseconds between repeats.</summary>
        public int RepeatInterval { get; set; }

        protected override void OnEnabledChanged(EventArgs e)
        {
            BackgroundImage = Enabled ? _imageEnabled : _imageDisabled;
            if (!Enabled)
                _timer.Stop();
            base.OnEnabledChanged(e);
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            _repeated = false;
            if (mevent.Button == MouseButtons.Left && EnableRepeat && RptClick != null)
            {
                _repeated = true;
                RptClick(this, EventArgs.Empty);
                _timer.Interval = RepeatDelay;
                _timer.Start();
            }
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            _timer.Stop();
            base.OnMouseUp(mevent);
        }

        protected override void OnClick(EventArgs e)
        {
            if (!_repeated)
                base.OnClick(e);
            _repeated = false;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            _timer.Interval = RepeatInterval;
            if (Enabled && Capture)
                RptClick?.Invoke(this, EventArgs.Empty);
            else
                _timer.Stop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
