// Stand-in for DevExpress.XtraEditors.XtraForm, SplitContainerControl and WindowsFormsSettings: a Form with an
// Appearance, two panels divided by a Windows Forms Splitter, and the suite's static touch/scroll settings.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    /// <summary>A form whose Appearance sets its back colour and font.</summary>
    public class XtraForm : Form
    {
        public XtraForm()
        {
            Appearance = new ControlAppearance(this);
        }

        public AppearanceObject Appearance { get; }

        protected override void OnLoad(EventArgs e)
        {
            ((ControlAppearance)Appearance).Apply();
            base.OnLoad(e);
        }
    }

    /// <summary>Appearance that applies its colours and font to a control as they are set.</summary>
    internal sealed class ControlAppearance : AppearanceObject
    {
        private readonly Control _control;
        internal ControlAppearance(Control control) { _control = control; }

        internal void Apply()
        {
            // Only values that were set count; UseFont alone keeps the control's own font.
            Color back = BackColorOr(Color.Empty), fore = ForeColorOr(Color.Empty);
            Font font = FontOr(null);
            if (!back.IsEmpty) _control.BackColor = back;
            if (!fore.IsEmpty) _control.ForeColor = fore;
            if (font != null) _control.Font = font;
        }
    }

    /// <summary>A panel of a SplitContainerControl.</summary>
    public class SplitGroupPanel : Panel, ISupportInitialize
    {
        public void BeginInit() { SuspendLayout(); }
        public void EndInit() { ResumeLayout(true); }
    }

    /// <summary>Two panels side by side; the user drags the splitter between them.</summary>
    public class SplitContainerControl : BaseControl, ISupportInitialize
    {
        private readonly Splitter _splitter;

        public SplitContainerControl()
        {
            Panel1 = new SplitGroupPanel { Dock = DockStyle.Left, Width = 100 };
            Panel2 = new SplitGroupPanel { Dock = DockStyle.Fill };
            _splitter = new Splitter { Dock = DockStyle.Left, Width = 5 };
            Controls.Add(Panel2);
            Controls.Add(_splitter);
            Controls.Add(Panel1);
            Appearance = new AppearanceObject();
            BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        }

        public SplitGroupPanel Panel1 { get; }
        public SplitGroupPanel Panel2 { get; }
        public AppearanceObject Appearance { get; }

        /// <summary>Width of the first panel.</summary>
        public int SplitterPosition
        {
            get { return Panel1.Width; }
            set { Panel1.Width = value; }
        }

        public void BeginInit() { SuspendLayout(); }

        public void EndInit()
        {
            ApplyAppearance();
            ResumeLayout(true);
        }

        protected override void OnCreateControl()
        {
            ApplyAppearance();
            base.OnCreateControl();
        }

        private void ApplyAppearance()
        {
            if (Appearance.Options.UseBackColor && !Appearance.BackColor.IsEmpty)
            {
                BackColor = Appearance.BackColor;
                Panel1.BackColor = Panel2.BackColor = Appearance.BackColor;
            }
        }
    }

    public enum ScrollUIMode { Default, Desktop, Touch, Fluent }

    /// <summary>Application-wide editor settings (touch mode for bigger controls, touch scrolling).</summary>
    public static class WindowsFormsSettings
    {
        public static DevExpress.LookAndFeel.TouchUIMode TouchUIMode { get; set; } = DevExpress.LookAndFeel.TouchUIMode.Default;
        public static ScrollUIMode ScrollUIMode { get; set; } = ScrollUIMode.Default;
    }
}
