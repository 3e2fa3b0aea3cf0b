// Stand-in for DevExpress.XtraSplashScreen (SplashScreenManager overlay, IOverlaySplashScreenHandle): ShowOverlayForm
// covers a control with a plain borderless "Loading..." form until CloseOverlayForm closes it.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraSplashScreen
{
    /// <summary>An overlay that is showing.</summary>
    public interface IOverlaySplashScreenHandle : IDisposable
    {
    }

    public class SplashScreenManager : Component
    {
        /// <summary>Covers the control with a waiting overlay.</summary>
        public static IOverlaySplashScreenHandle ShowOverlayForm(Control owner)
        {
            var handle = new OverlayHandle(owner);
            handle.Show();
            return handle;
        }

        public static void CloseOverlayForm(IOverlaySplashScreenHandle handle) { handle?.Dispose(); }

        private sealed class OverlayHandle : IOverlaySplashScreenHandle
        {
            private readonly Control _owner;
            private Form _form;

            public OverlayHandle(Control owner) { _owner = owner; }

            public void Show()
            {
                _form = new Form
                {
                    FormBorderStyle = FormBorderStyle.None,
                    ShowInTaskbar = false,
                    StartPosition = FormStartPosition.Manual,
                    BackColor = Color.WhiteSmoke,
                    Opacity = 0.8,
                    TopMost = false
                };
                _form.Controls.Add(new Label
                {
                    Text = "Loading...",
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleCenter,
                    Font = new Font(SystemFonts.DefaultFont.FontFamily, 14f)
                });
                Rectangle bounds = _owner != null && _owner.IsHandleCreated
                    ? _owner.RectangleToScreen(_owner.ClientRectangle)
                    : new Rectangle(Cursor.Position, new Size(200, 100));
                _form.Bounds = bounds;
                Form ownerForm = _owner?.FindForm();
                if (ownerForm != null && ownerForm.IsHandleCreated) _form.Show(ownerForm);
                else _form.Show();
                _form.Refresh();
            }

            public void Dispose()
            {
                if (_form == null) return;
                if (_form.InvokeRequired) _form.BeginInvoke(new Action(_form.Close));
                else _form.Close();
                _form = null;
            }
        }
    }
}
