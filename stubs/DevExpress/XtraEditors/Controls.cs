// Stand-in for DevExpress.XtraEditors.Controls (EditorButton, ButtonPredefines, ImageComboBoxItem, the editor enums and
// event types): the buttons of a button editor, the items of an image combo box, and their events.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, Ellipsis, Delete, OK, Plus, Minus, Redo, Undo, Combo, SpinUp, SpinDown, SpinRight, SpinLeft, Search, Clear, Separator, DropDown }
    public enum SpinStyles { Vertical, Horizontal }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }

    /// <summary>Image settings of an editor button.</summary>
    public class EditorButtonImageOptions
    {
        internal Image Image { get; set; }
    }

    /// <summary>A button shown at the side of a button editor.</summary>
    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { Kind = kind; }

        /// <summary>The designer's full form: kind, caption, width, enabled, visible, left side, image, shortcut,
        /// the four state appearances, tool-tip text, tag, super tool-tip and anchor.</summary>
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            EditorButtonImageOptions imageOptions, KeyShortcut shortcut, AppearanceObject appearance, AppearanceObject appearanceHovered,
            AppearanceObject appearancePressed, AppearanceObject appearanceDisabled, string toolTip, object tag,
            SuperToolTip superTip, ToolTipAnchor toolTipAnchor)
        {
            Kind = kind;
            Caption = caption;
            Width = width;
            Enabled = enabled;
            Visible = visible;
            ImageOptions = imageOptions ?? new EditorButtonImageOptions();
        }

        public ButtonPredefines Kind { get; }
        internal string Caption { get; }
        internal int Width { get; } = -1;
        internal bool Enabled { get; } = true;
        internal bool Visible { get; } = true;
        internal EditorButtonImageOptions ImageOptions { get; } = new EditorButtonImageOptions();

        /// <summary>Text of the button face: its caption, else a glyph for its kind.</summary>
        internal string FaceText
        {
            get
            {
                if (!string.IsNullOrEmpty(Caption)) return Caption;
                switch (Kind)
                {
                    case ButtonPredefines.Plus: return "+";
                    case ButtonPredefines.Minus: return "-";
                    case ButtonPredefines.SpinLeft: case ButtonPredefines.Left: return "<";
                    case ButtonPredefines.SpinRight: case ButtonPredefines.Right: return ">";
                    case ButtonPredefines.SpinUp: case ButtonPredefines.Up: return "\u25B2";
                    case ButtonPredefines.SpinDown: case ButtonPredefines.Down: case ButtonPredefines.Combo: case ButtonPredefines.DropDown: return "\u25BC";
                    case ButtonPredefines.Close: case ButtonPredefines.Delete: case ButtonPredefines.Clear: return "x";
                    case ButtonPredefines.OK: return "OK";
                    default: return "...";
                }
            }
        }
    }

    /// <summary>Buttons of a button editor.</summary>
    public class EditorButtonCollection : List<EditorButton>
    {
        private readonly Action _changed;
        internal EditorButtonCollection(Action changed) { _changed = changed; }

        public void AddRange(EditorButton[] buttons) { base.AddRange(buttons); _changed(); }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        internal ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    /// <summary>One entry of an image combo box: text, value and image index.</summary>
    public class ImageComboBoxItem
    {
        public ImageComboBoxItem(string description, object value, int imageIndex)
        {
            Description = description;
            Value = value;
            ImageIndex = imageIndex;
        }

        internal string Description { get; }
        internal object Value { get; }
        internal int ImageIndex { get; }

        public override string ToString() { return Description ?? string.Empty; }
    }

    public class ImageComboBoxItemCollection : List<ImageComboBoxItem>
    {
        private readonly Action _changed;
        internal ImageComboBoxItemCollection(Action changed) { _changed = changed; }

        public new void Add(ImageComboBoxItem item) { base.Add(item); _changed(); }
        public void Add(string description, object value, int imageIndex) { Add(new ImageComboBoxItem(description, value, imageIndex)); }
        public new void Clear() { base.Clear(); _changed(); }
    }
}
