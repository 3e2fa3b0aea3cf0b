// Stand-in for DevExpress.XtraEditors.Repository (RepositoryItem and the editor settings objects): the settings that an
// editor's Properties, a grid column's ColumnEdit or a tree column's ColumnEdit carry; changing one tells the owning
// editor to show it again.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings shared by every editor.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        private int _initCount;

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool AllowFocused { get; set; } = true;

        /// <summary>The editor these settings belong to, if any.</summary>
        internal BaseEdit OwnerEdit { get; set; }

        public void BeginInit() { _initCount++; }

        public void EndInit()
        {
            if (_initCount > 0) _initCount--;
            if (_initCount == 0) OnChanged();
        }

        /// <summary>Lets the owner show changed settings (not while the designer initializes them).</summary>
        protected internal void OnChanged()
        {
            if (_initCount == 0) OwnerEdit?.OnPropertiesChanged();
        }

        /// <summary>The settings object for an editor named as in the designer ("ImageComboBoxEdit", ...).</summary>
        internal static RepositoryItem Create(string editorName)
        {
            switch (editorName)
            {
                case "ImageComboBoxEdit": return new RepositoryItemImageComboBox();
                case "ComboBoxEdit": return new RepositoryItemComboBox();
                case "SpinEdit": return new RepositoryItemSpinEdit();
                case "ButtonEdit": return new RepositoryItemButtonEdit();
                case "CheckEdit": return new RepositoryItemCheckEdit();
                case "ToggleSwitch": return new RepositoryItemToggleSwitch();
                default: return new RepositoryItemTextEdit();
            }
        }
    }

    /// <summary>Input mask of a text editor (a .NET format string such as "n2" or "d").</summary>
    public class MaskProperties
    {
        public string EditMask { get; set; } = string.Empty;
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private TextEditStyles _style = TextEditStyles.Standard;

        public MaskProperties Mask { get; } = new MaskProperties();

        public TextEditStyles TextEditStyle
        {
            get { return _style; }
            set { _style = value; OnChanged(); }
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit()
        {
            Buttons = new EditorButtonCollection(OnChanged);
        }

        public EditorButtonCollection Buttons { get; }

        public event ButtonPressedEventHandler ButtonPressed;

        /// <summary>Raises ButtonPressed with the owning editor as sender.</summary>
        internal void RaiseButtonPressed(EditorButton button)
        {
            ButtonPressed?.Invoke((object)OwnerEdit ?? this, new ButtonPressedEventArgs(button));
        }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        private decimal _min, _max;

        public decimal MinValue { get { return _min; } set { _min = value; OnChanged(); } }
        public decimal MaxValue { get { return _max; } set { _max = value; OnChanged(); } }
        public decimal Increment { get; set; } = 1m;
        public bool IsFloatValue { get; set; } = true;
        public SpinStyles SpinStyle { get; set; } = SpinStyles.Vertical;
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
    }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        private object _smallImages;

        public RepositoryItemImageComboBox()
        {
            Items = new ImageComboBoxItemCollection(OnChanged);
        }

        public ImageComboBoxItemCollection Items { get; }

        /// <summary>ImageList or ImageCollection that item image indexes point into.</summary>
        public object SmallImages
        {
            get { return _smallImages; }
            set { _smallImages = value; OnChanged(); }
        }

        public HorzAlignment GlyphAlignment { get; set; } = HorzAlignment.Default;

        /// <summary>The item whose Value equals the value, or null.</summary>
        internal ImageComboBoxItem FindItem(object value)
        {
            foreach (ImageComboBoxItem item in Items)
                if (Equals(item.Value, value)) return item;
            return null;
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
    }

    public class RepositoryItemToggleSwitch : RepositoryItemCheckEdit
    {
        private string _onText = "On", _offText = "Off";
        private bool _showText = true;

        public string OnText { get { return _onText; } set { _onText = value; OnChanged(); } }
        public string OffText { get { return _offText; } set { _offText = value; OnChanged(); } }
        public bool ShowText { get { return _showText; } set { _showText = value; OnChanged(); } }
        public bool AutoWidth { get; set; }
    }

    /// <summary>Repository items of a grid or tree, which columns use as cell editors.</summary>
    public class RepositoryItemCollection : List<RepositoryItem>
    {
        public RepositoryItem Add(string editorName)
        {
            RepositoryItem item = RepositoryItem.Create(editorName);
            base.Add(item);
            return item;
        }
    }
}

namespace DevExpress.XtraEditors.Mask { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.DXErrorProvider { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.Drawing { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.Filtering { internal static class NamespaceAnchor { } }
namespace DevExpress.XtraEditors.ViewInfo { internal static class NamespaceAnchor { } }
