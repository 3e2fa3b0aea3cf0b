// Stand-in for DevExpress.Utils.ToolTipController and its event types: a component that, while the mouse rests on a
// control it serves, asks its GetActiveObjectInfo handlers for the tool-tip of the point and shows it with a Windows
// Forms ToolTip.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>The object under the mouse and its tool-tip text.</summary>
    public class ToolTipControlInfo
    {
        public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
        internal object Object { get; }
        internal string Text { get; }
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        internal ToolTipControllerGetActiveObjectInfoEventArgs(Control control, Point position)
        {
            SelectedControl = control;
            ControlMousePosition = position;
        }

        public Control SelectedControl { get; }
        public Point ControlMousePosition { get; }
        public ToolTipControlInfo Info { get; set; }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    /// <summary>Shows the tool-tip that the handlers give for the point under the mouse.</summary>
    public class ToolTipController : Component
    {
        private readonly ToolTip _tip = new ToolTip();
        private object _shownFor;

        public ToolTipController() { }
        public ToolTipController(IContainer container) { container?.Add(this); }

        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

        /// <summary>Serves the control: each mouse move asks for the tool-tip of the point.</summary>
        internal void Attach(Control control)
        {
            control.MouseMove += (s, e) => Update(control, e.Location);
            control.MouseLeave += (s, e) => { _tip.Hide(control); _shownFor = null; };
        }

        private void Update(Control control, Point p)
        {
            var args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, p);
            GetActiveObjectInfo?.Invoke(this, args);
            if (args.Info == null || string.IsNullOrEmpty(args.Info.Text))
            {
                if (_shownFor != null) _tip.Hide(control);
                _shownFor = null;
                return;
            }
            object key = args.Info.Text;
            if (Equals(key, _shownFor)) return;
            _shownFor = key;
            _tip.Show(args.Info.Text, control, p.X + 12, p.Y + 18, 5000);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _tip.Dispose();
            base.Dispose(disposing);
        }
    }
}
