// Stand-in for Alteridem.WinTouch.GestureListener: listens for touch gestures (pan, zoom) on a control.
// Touch is a device that is not present under Mono/X11, so no gesture ever arrives: the events are never
// raised, and the enable/disable settings are only kept.
using System;
using System.Windows.Forms;

namespace Alteridem.WinTouch
{
    public class GestureListener
    {
        private Control _control;

        public event EventHandler<PanEventArgs> Pan;
        public event EventHandler<ZoomEventArgs> Zoom;

        public GestureListener(Control control)
        {
            _control = control;
        }

        /// <summary>Press-and-hold (right-click emulation) switched off.</summary>
        public bool DisableLongPress { get; set; }

        public bool AllGesturesDisabled { get; private set; }
        public bool PanDisabled { get; private set; }

        public void DisableAllGestures(bool disable, IntPtr handle)
        {
            AllGesturesDisabled = disable;
        }

        public void DisablePan(bool disable, IntPtr handle)
        {
            PanDisabled = disable;
        }

        /// <summary>Stops listening to the control.</summary>
        public void ReleaseHandle()
        {
            _control = null;
        }
    }
}
