// Stand-in for DevExpress.XtraBars.Navigation (AccordionControl, AccordionControlElement, AccordionContentContainer,
// ElementStyle, ScrollBarMode): a scrolling panel that stacks, for each element, a header button and - while the
// element is expanded - its content container; clicking a header expands or collapses the element.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Navigation
{
    public enum ElementStyle { Group, Item }
    public enum ScrollBarMode { Default, Auto, Hover, Touch, Fluent }

    /// <summary>Appearance of an element's header by state.</summary>
    public class AccordionElementAppearance
    {
        public AppearanceObject Default { get; } = new AppearanceObject();
    }

    /// <summary>Appearances of the accordion itself.</summary>
    public class AccordionControlAppearance
    {
        public AppearanceObject AccordionControl { get; } = new AppearanceObject();
    }

    /// <summary>Panel holding an element's content.</summary>
    public class AccordionContentContainer : Panel
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    /// <summary>A header and its content.</summary>
    public class AccordionControlElement : Component
    {
        private bool _expanded;
        private string _text = string.Empty;

        public AccordionControlElement() { }

        public string Name { get; set; } = string.Empty;
        public ElementStyle Style { get; set; } = ElementStyle.Group;
        public AccordionContentContainer ContentContainer { get; set; }
        public AccordionElementAppearance Appearance { get; } = new AccordionElementAppearance();

        public string Text { get { return _text; } set { _text = value; Owner?.Relayout(); } }
        public bool Expanded { get { return _expanded; } set { _expanded = value; Owner?.Relayout(); } }

        internal AccordionControl Owner { get; set; }
        internal Button Header { get; set; }
    }

    public class AccordionControlElementCollection : List<AccordionControlElement>
    {
        private readonly AccordionControl _owner;
        internal AccordionControlElementCollection(AccordionControl owner) { _owner = owner; }

        public void AddRange(AccordionControlElement[] elements) { foreach (var e in elements) { e.Owner = _owner; base.Add(e); } _owner.Relayout(); }

        public new bool Remove(AccordionControlElement e)
        {
            bool r = base.Remove(e);
            if (e.Header != null) { _owner.Controls.Remove(e.Header); e.Header.Dispose(); e.Header = null; }
            if (e.ContentContainer != null) e.ContentContainer.Visible = false;
            e.Owner = null;
            _owner.Relayout();
            return r;
        }
    }

    public class AccordionControl : Panel, ISupportInitialize
    {
        private int _initCount;

        public AccordionControl()
        {
            AutoScroll = true;
            Elements = new AccordionControlElementCollection(this);
        }

        public AccordionControlElementCollection Elements { get; }
        public AccordionControlAppearance Appearance { get; } = new AccordionControlAppearance();
        public ScrollBarMode ScrollBarMode { get; set; } = ScrollBarMode.Default;

        public void BeginInit() { _initCount++; }

        public void EndInit()
        {
            if (_initCount > 0) _initCount--;
            Relayout();
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            Relayout();
        }

        /// <summary>Stacks headers and expanded contents from the top.</summary>
        internal void Relayout()
        {
            if (_initCount > 0) return;
            AppearanceObject app = Appearance.AccordionControl;
            if (app.Options.UseBackColor && !app.BackColor.IsEmpty) BackColor = app.BackColor;
            int width = ClientSize.Width;
            int y = AutoScrollPosition.Y;
            foreach (AccordionControlElement e in Elements)
            {
                if (e.Header == null)
                {
                    AccordionControlElement el = e;
                    e.Header = new Button { FlatStyle = FlatStyle.Flat, TextAlign = ContentAlignment.MiddleLeft, TabStop = false };
                    e.Header.FlatAppearance.BorderSize = 0;
                    e.Header.Click += (s, a) => el.Expanded = !el.Expanded;
                    Controls.Add(e.Header);
                }
                AppearanceObject ha = e.Appearance.Default;
                e.Header.Text = (e.Expanded ? "\u25BE " : "\u25B8 ") + e.Text;
                e.Header.Font = ha.FontOr(app.FontOr(Font));
                e.Header.BackColor = ha.BackColorOr(SystemColors.ControlLight);
                e.Header.ForeColor = ha.ForeColorOr(SystemColors.ControlText);
                e.Header.Bounds = new Rectangle(0, y, width, e.Header.Font.Height + 12);
                y += e.Header.Height;

                AccordionContentContainer c = e.ContentContainer;
                if (c == null) continue;
                if (c.Parent != this) Controls.Add(c);
                if (c.Appearance.Options.UseBackColor && !c.Appearance.BackColor.IsEmpty) c.BackColor = c.Appearance.BackColor;
                c.Visible = e.Expanded;
                if (e.Expanded)
                {
                    c.Bounds = new Rectangle(0, y, width, c.Height);
                    y += c.Height;
                }
            }
        }
    }
}
