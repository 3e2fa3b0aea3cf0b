using System;
using System.Drawing;
using System.Windows.Forms;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Borderless tool window holding an AlignOvlyPrefsControl (overlay opacity, image or edge
    /// mode, recolouring). It passes the control's settings and events through, so the image
    /// control can show it beside its button and hide it on CloseRequest.
    /// </summary>
    public class AlignOvlyPrefsPopup : Form
    {
        public event EventHandler ValueChanged;
        public event EventHandler ModeChanged;
        public event EventHandler ColorChanged;
        public event EventHandler CloseRequest;

        private AlignOvlyPrefsControl _prefs;

        public AlignOvlyPrefsPopup(QUAVIREX_log logger, ImageProvider imageProvider, bool touchUIMode = false)
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            _prefs = new AlignOvlyPrefsControl(logger, imageProvider, touchUIMode);
            _prefs.Location = new Point(0, 0);
            this.ClientSize = _prefs.Size;
            _prefs.ValueChanged += (s, e) => ValueChanged?.Invoke(this, e);
            _prefs.ModeChanged += (s, e) => ModeChanged?.Invoke(this, e);
            _prefs.ColorChanged += (s, e) => ColorChanged?.Invoke(this, e);
            _prefs.CloseRequest += (s, e) => CloseRequest?.Invoke(this, e);
            this.Controls.Add(_prefs);
        }

        public new float Opacity
        {
            get { return _prefs.Opacity; }
            set { _prefs.Opacity = value; }
        }

        public bool ShowEdges
        {
            get { return _prefs.ShowEdges; }
            set { _prefs.ShowEdges = value; }
        }

        public bool RecolorOverlay
        {
            get { return _prefs.RecolorOverlay; }
            set { _prefs.RecolorOverlay = value; }
        }

        public Color OverlayColor
        {
            get { return _prefs.OverlayColor; }
            set { _prefs.OverlayColor = value; }
        }

        public bool IsMouseDown
        {
            get { return _prefs.IsMouseDown; }
        }
    }
}
