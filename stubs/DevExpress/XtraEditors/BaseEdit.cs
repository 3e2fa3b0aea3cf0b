// Stand-in for DevExpress.XtraEditors.BaseControl/BaseEdit/TextEdit/ButtonEdit: editors built from a Windows Forms
// TextBox (plus side Buttons for a button editor) inside a Control; EditValue is the edited value, Text its display,
// and EditValueChanged is raised when either changes.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>Base of the editor controls.</summary>
    public class BaseControl : Control
    {
        private BorderStyles _borderStyle = BorderStyles.Default;

        public BorderStyles BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_borderStyle != BorderStyles.NoBorder)
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }
    }

    /// <summary>An editor: a value, its settings (Properties) and change events.</summary>
    public class BaseEdit : BaseControl
    {
        private RepositoryItem _properties;
        private object _editValue;

        public BaseEdit()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>The editor's settings.</summary>
        public RepositoryItem Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = CreateRepositoryItem();
                    _properties.OwnerEdit = this;
                }
                return _properties;
            }
        }

        protected virtual RepositoryItem CreateRepositoryItem() { return new RepositoryItem(); }

        public virtual object EditValue
        {
            get { return _editValue; }
            set
            {
                if (Equals(_editValue, value)) return;
                _editValue = value;
                OnEditValueChanged();
            }
        }

        public event EventHandler EditValueChanged;

        /// <summary>Takes a value that came from the editor's own text, raising EditValueChanged without redisplaying it.</summary>
        protected void EditValueSilently(object value)
        {
            if (Equals(_editValue, value)) return;
            _editValue = value;
            OnEditValueChanged();
        }

        protected virtual void OnEditValueChanged() { EditValueChanged?.Invoke(this, EventArgs.Empty); }

        /// <summary>Called when Properties change, so the editor shows them.</summary>
        protected internal virtual void OnPropertiesChanged() { }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            foreach (Control c in Controls) c.Font = Font;
        }
    }

    /// <summary>Single-line text editor over a TextBox.</summary>
    public class TextEdit : BaseEdit
    {
        private readonly TextBox _box;
        private readonly bool _external;
        private bool _syncing;

        public TextEdit()
        {
            _box = new TextBox { BorderStyle = System.Windows.Forms.BorderStyle.None, Dock = DockStyle.Fill };
            Padding = new Padding(2);
            Controls.Add(_box);
            HookBox();
            Size = new Size(100, 20);
        }

        /// <summary>A TextEdit over a text box that another control owns (a grid or tree cell editor).</summary>
        internal TextEdit(TextBox box)
        {
            _box = box;
            _external = true;
            HookBox();
        }

        private void HookBox()
        {
            _box.TextChanged += (s, e) =>
            {
                if (_syncing) return;
                OnTextChanged(EventArgs.Empty);
                TextToValue(_box.Text);
            };
            _box.KeyDown += (s, e) => OnKeyDown(e);
            _box.KeyPress += (s, e) => OnKeyPress(e);
            _box.KeyUp += (s, e) => OnKeyUp(e);
            _box.MouseDown += (s, e) => OnMouseDown(e);
            _box.MouseUp += (s, e) => OnMouseUp(e);
            _box.Click += (s, e) => OnClick(e);
            _box.GotFocus += (s, e) => OnGotFocus(e);
            _box.LostFocus += (s, e) => OnLostFocus(e);
        }

        protected TextBox Box { get { return _box; } }

        public new RepositoryItemTextEdit Properties { get { return (RepositoryItemTextEdit)base.Properties; } }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemTextEdit(); }

        public override string Text
        {
            get { return _box.Text; }
            set { _box.Text = value; }
        }

        public int SelectionStart
        {
            get { return _box.SelectionStart; }
            set { _box.SelectionStart = value; }
        }

        public int SelectionLength
        {
            get { return _box.SelectionLength; }
            set { _box.SelectionLength = value; }
        }

        internal void SelectAll() { _box.SelectAll(); }

        /// <summary>Shows a value as text without feeding it back as typed input.</summary>
        protected void ShowText(string text)
        {
            _syncing = true;
            try { _box.Text = text; }
            finally { _syncing = false; }
        }

        /// <summary>Typed text becomes the edit value (a text editor's value is its text).</summary>
        protected virtual void TextToValue(string text) { EditValueSilently(text); }

        public override object EditValue
        {
            get { return base.EditValue; }
            set
            {
                base.EditValue = value;
                ShowText(FormatValue(value));
            }
        }

        protected virtual string FormatValue(object value) { return value == null ? string.Empty : value.ToString(); }

        protected internal override void OnPropertiesChanged()
        {
            if (_external) return;
            _box.ReadOnly = Properties.TextEditStyle != TextEditStyles.Standard;
            _box.Visible = Properties.TextEditStyle != TextEditStyles.HideTextEditor;
            if (Properties.Appearance.Options.UseFont) _box.Font = Properties.Appearance.Font;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (!_external && !_box.Focused && _box.Visible) _box.Focus();
        }
    }

    /// <summary>Text editor with buttons at its side; pressing one raises Properties.ButtonPressed.</summary>
    public class ButtonEdit : TextEdit
    {
        private readonly Panel _buttons;

        public ButtonEdit()
        {
            _buttons = new Panel { Dock = DockStyle.Right, Width = 0 };
            Controls.Add(_buttons);
        }

        public new RepositoryItemButtonEdit Properties { get { return (RepositoryItemButtonEdit)base.Properties; } }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemButtonEdit(); }

        protected internal override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            _buttons.Controls.Clear();
            int width = 0;
            // Docked right: the last added button lies leftmost, so add in reverse to keep the designer's order.
            for (int i = Properties.Buttons.Count - 1; i >= 0; i--)
            {
                EditorButton eb = Properties.Buttons[i];
                if (!eb.Visible) continue;
                var b = new FaceButton
                {
                    Text = eb.FaceText,
                    Image = eb.ImageOptions.Image,
                    Enabled = eb.Enabled,
                    Dock = DockStyle.Left,
                    Width = eb.Width > 0 ? eb.Width : Math.Max(18, Height),
                    Tag = eb
                };
                b.Click += (s, e) => OnButtonPressed(eb);
                _buttons.Controls.Add(b);
                width += b.Width;
            }
            _buttons.Width = width;
            if (Properties.TextEditStyle == TextEditStyles.HideTextEditor) _buttons.Dock = DockStyle.Fill;
            else _buttons.Dock = DockStyle.Right;
        }

        /// <summary>A side button was pressed.</summary>
        protected virtual void OnButtonPressed(EditorButton button) { Properties.RaiseButtonPressed(button); }
    }
}
