/*
 * A TextBox that accepts only a float, keeps the parsed number in _value and raises ValueChanged
 * when that number changes. Keystrokes are filtered in OnKeyDown and OnKeyPress, and pasted text
 * is vetted in WndProc. OnTextChanged reparses whatever text results and reverts a negative entry
 * when negatives are off. Value and DecimalPlaces write formatted text while _internalChange is
 * set, so OnTextChanged skips its own output. A built-in context menu is enabled item by item on
 * each opening, and subscribers can adjust it through ContextMenuOpening.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Float number Textbox
    /// </summary>
    public class FloatTextBox : TextBox
    {
        private float _maximum;
        private float _minimum;
        private bool _allowNegative;
        /// <summary>
        /// This is true only around programmatic Text writes, and OnTextChanged returns at once
        /// while it is set.
        /// </summary>
        private bool _internalChange;
        /// <summary>
        /// Holds the last accepted number; the text can show fewer decimals because the display
        /// format rounds.
        /// </summary>
        private float _value;

        //Reset TextBox context menu 
        private ToolStripMenuItem miUndo;
        private ToolStripSeparator sep1;
        private ToolStripMenuItem miCut;
        private ToolStripMenuItem miCopy;
        private ToolStripMenuItem miPaste;
        private ToolStripSeparator sep2;
        private ToolStripMenuItem miSelectAll;
        private ContextMenuStrip contextMenuStrip;
        private System.ComponentModel.IContainer components;

        // dll import to get caretPosition
        [DllImport("user32.dll")]
        public static extern bool GetCaretPos(out Point lpPoint);

        /// <summary>
        /// These two stay in step: 2 places gives "0.##", and DecimalPlaces rebuilds the format
        /// whenever the count changes.
        /// </summary>
        private int _decimals = 2;
        private string _valueFormat = "0.##";

        public event ContextMenuOpeningDelegate ContextMenuOpening;

        public event EventHandler ValueChanged;

        /// <summary>
        /// The strip is passed by ref, so a handler that assigns the parameter replaces the field
        /// that GetContextMenu returns. The ContextMenuStrip property set in the constructor keeps
        /// the original strip.
        /// </summary>
        public delegate void ContextMenuOpeningDelegate(object oSender, ref ContextMenuStrip contextMenuStrip);

        public FloatTextBox()
        {
            // This must run first, because it creates the menu items whose Click events are wired
            // below.
            InitializeComponent();
            this.ContextMenuStrip = contextMenuStrip;
            //Events 
            this.miUndo.Click += new System.EventHandler(this.Undo_Click);
            this.miCut.Click += new System.EventHandler(this.Cut_Click);
            this.miCopy.Click += new System.EventHandler(this.Copy_Click);
            this.miPaste.Click += new System.EventHandler(this.Paste_Click);
            this.miSelectAll.Click += new System.EventHandler(this.SelectAll_Click);
        }

        /// <summary>
        /// Maximum value allowed for the float value in this textbox.
        /// </summary>
        public float Maximum
        {
            set { _maximum = value; }
            get { return _maximum; }
        }

        /// <summary>
        /// Minimum value allowed for the float value in this textbox.
        /// </summary>
        public float Minimum
        {
            set { _minimum = value; }
            get { return _minimum; }
        }

        /// <summary>
        /// Determines whether negative values are allowed in the FloatTextBox
        /// </summary>
        public bool AllowNegative
        {
            set { _allowNegative = value; }
            get { return _allowNegative; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            if (_internalChange)
            {
                return;
            }

            // Text that does not parse, such as an empty box or a lone minus sign, leaves
            // tempValue at 0. Value then becomes 0, and ValueChanged fires if it was not already
            // 0.
            float tempValue = 0;
            float val = 0;
            if (Single.TryParse(this.Text, out val))
            {
                if (!_allowNegative && val < 0)
                {
                    // The entry is undone by rewriting the previous _value under the flag.
                    // tempValue keeps the old number, so no event fires.
                    _internalChange = true;
                    this.Text = _value.ToString(_valueFormat);
                    tempValue = _value;
                    _internalChange = false;
                }
                else
                {
                    tempValue = val;
                }
            }

            if (_value != tempValue)
            {
                _value = tempValue;
                ValueChanged?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Lets through Ctrl combinations, Backspace, Delete, the left and right arrows, and plain
        /// digits. It also lets through a decimal separator when none is present or the whole text
        /// is selected, and the culture's negative sign at the start when negatives are allowed.
        /// Every other key is marked handled.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            NumberFormatInfo info = CultureInfo.CurrentCulture.NumberFormat;

            if ((ModifierKeys & Keys.Control) == Keys.Control)
            {
                return;
            }

            if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
            {
                return;
            }

            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
            {
                return;
            }

            KeysConverter kc = new System.Windows.Forms.KeysConverter();
            String key = kc.ConvertToString(e.KeyData);

            if (Char.IsDigit(key, 0) && ModifierKeys == Keys.None)
            {
                return;
            }

            if (key == info.NumberDecimalSeparator && !this.Text.Contains(info.NumberDecimalSeparator))
            {
                return;
            }

            if (key == info.NumberDecimalSeparator && this.SelectionLength == this.TextLength)
            {
                return;
            }

            if (this.SelectionStart == 0 && key.Equals(info.NegativeSign) && _allowNegative)
            {
                return;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Works on the typed character and applies the same rules plus Backspace; setting Handled
        /// keeps a refused character out of the text.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            NumberFormatInfo info = CultureInfo.CurrentCulture.NumberFormat;
            String key = e.KeyChar.ToString();

            if (Char.IsDigit(key, 0))
            {
                return;
            }

            if (key == info.NumberDecimalSeparator && !this.Text.Contains(info.NumberDecimalSeparator))
            {
                return;
            }

            if (key == info.NumberDecimalSeparator && this.SelectionLength == this.TextLength)
            {
                return;
            }

            // The minus sign is accepted only at the front: typed before "12" it gives "-12", and
            // after "1" it is refused.
            if (this.SelectionStart == 0 && key.Equals(info.NegativeSign) && _allowNegative)
            {
                return;
            }

            if ((ModifierKeys & Keys.Control) == Keys.Control)
            {
                return;
            }

            if (e.KeyChar == 8)                //Allowing the Backspace key for Filling Data in the Text Fields
            {
                return;
            }

            e.Handled = true;
        }

        protected override void WndProc(ref Message m)
        {
            // For message 0x302 the clipboard text is checked first, and each early return drops
            // the message so nothing is pasted. Only the clipboard text is tested, not the text it
            // would produce, and OnTextChanged still reparses that result.
            if (m.Msg == 0x302)
            {
                String clipboardText = Clipboard.GetText();

                if (String.IsNullOrEmpty(clipboardText))
                {
                    return;
                }

                if (clipboardText.IndexOf('+') >= 0 && this.SelectionStart != 0)
                {
                    return;
                }

                float val;
                if (!float.TryParse(clipboardText, out val))
                {
                    return;
                }

                // AllowNegative is not checked here; when negatives are off, a negative pasted at
                // the start is reverted by OnTextChanged.
                if (val < 0 && this.SelectionStart != 0)
                {
                    return;
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// The number of decimal places of the float value in this textbox.
        /// </summary>
        public int DecimalPlaces
        {
            // Negative counts clamp to 0. Example: 3 builds "0.###", so 2.71828 shows as "2.718";
            // 0 builds "0", which shows it as "3". The text is rewritten under the flag, so _value
            // and ValueChanged are left alone.
            set
            {
                if (_decimals != value)
                {
                    _decimals = value;
                    if (_decimals < 0)
                    {
                        _decimals = 0;
                    }
                    _valueFormat = "0";
                    if (_decimals > 0)
                    {
                        _valueFormat += ".";
                        for (int index = 0; index < _decimals; index++)
                        {
                            _valueFormat += "#";
                        }
                    }

                    _internalChange = true;
                    this.Text = _value.ToString(_valueFormat);
                    _internalChange = false;
                }
            }
            get { return _decimals; }
        }

        /// <summary>
        /// The value of this textbox.
        /// </summary>
        public float Value
        {
            set
            {
                // The text is rewritten even when the number is unchanged, which resets typed text
                // to the current format; the event fires only on a real change.
                bool changed = (_value != value);
                _value = value;
                _internalChange = true;
                this.Text = value.ToString(_valueFormat);
                _internalChange = false;
                if (changed)
                {
                    ValueChanged?.Invoke(this, new System.EventArgs());
                }
            }
            get { return _value; }
        }

        //Reset of TextBox context menu 
        public ContextMenuStrip GetContextMenu()
        {
            return contextMenuStrip;
        }

        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Items are looked up by the Name keys set in InitializeComponent, so those names must
            // stay matched. Subscribers run last and can override these settings.
            this.contextMenuStrip.Items["miUndo"].Enabled = this.CanUndo;
            bool Selected = this.SelectedText.Length > 0;
            this.contextMenuStrip.Items["miCut"].Enabled = Selected;
            this.contextMenuStrip.Items["miCopy"].Enabled = Selected;
            this.contextMenuStrip.Items["miPaste"].Enabled = Clipboard.ContainsText();
            this.contextMenuStrip.Items["miSelectAll"].Enabled = this.Text.Length > 0;

            if (ContextMenuOpening != null)
            {
                ContextMenuOpening.Invoke(this, ref contextMenuStrip);
            }
        }
        private void Undo_Click(object sender, EventArgs e)
        {
            Undo();
        }

        private void Cut_Click(object sender, EventArgs e)
        {
            Cut();
        }

        private void Copy_Click(object sender, EventArgs e)
        {
            Copy();
        }

        private void Paste_Click(object sender, EventArgs e)
        {
            // Paste reaches WndProc as a paste message, so the same clipboard checks apply to the
            // menu item.
            Paste();
        }
        private void SelectAll_Click(object sender, EventArgs e)
        {
            SelectAll();
        }

        /// <summary>
        /// Builds the seven-entry menu; each item's Name is the key that contextMenuStrip_Opening
        /// uses, and the shortcut keys are set but hidden in the menu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.sep1 = new System.Windows.Forms.ToolStripSeparator();
            this.miCut = new System.Windows.Forms.ToolStripMenuItem();
            this.miCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.miPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.sep2 = new System.Windows.Forms.ToolStripSeparator();
            this.miSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miUndo,
            this.sep1,
            this.miCut,
            this.miCopy,
            this.miPaste,
            this.sep2,
            this.miSelectAll});
            this.contextMenuStrip.Name = "contextMenuStrip1";
            this.contextMenuStrip.Size = new System.Drawing.Size(174, 232);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // miUndo
            // 
            this.miUndo.Name = "miUndo";
            this.miUndo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.miUndo.ShowShortcutKeys = false;
            this.miUndo.Size = new System.Drawing.Size(173, 36);
            this.miUndo.Text = "Undo";
            // 
            // sep1
            // 
            this.sep1.Name = "sep1";
            this.sep1.Size = new System.Drawing.Size(170, 6);
            // 
            // miCut
            // 
            this.miCut.Name = "miCut";
            this.miCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.miCut.ShowShortcutKeys = false;
            this.miCut.Size = new System.Drawing.Size(173, 36);
            this.miCut.Text = "Cut";
            // 
            // miCopy
            // 
            this.miCopy.Name = "miCopy";
            this.miCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.miCopy.ShowShortcutKeys = false;
            this.miCopy.Size = new System.Drawing.Size(173, 36);
            this.miCopy.Text = "Copy";
            // 
            // miPaste
            // 
            this.miPaste.Name = "miPaste";
            this.miPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.miPaste.ShowShortcutKeys = false;
            this.miPaste.Size = new System.Drawing.Size(173, 36);
            this.miPaste.Text = "Paste";
            // 
            // sep2
            // 
            this.sep2.Name = "sep2";
            this.sep2.Size = new System.Drawing.Size(170, 6);
            // 
            // miSelectAll
            // 
            this.miSelectAll.Name = "miSelectAll";
            this.miSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.miSelectAll.ShowShortcutKeys = false;
            this.miSelectAll.Size = new System.Drawing.Size(173, 36);
            this.miSelectAll.Text = "Select All";
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
