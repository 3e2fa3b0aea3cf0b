// Stand-in for DevExpress.XtraEditors.ComboBoxEdit/ImageComboBoxEdit: a drop-down list (an owner-drawn Windows Forms
// ComboBox) of Properties.Items, each drawn with its image from Properties.SmallImages; EditValue is the chosen item's
// Value.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ComboBoxEdit : ButtonEdit
    {
        public new RepositoryItemComboBox Properties { get { return (RepositoryItemComboBox)base.Properties; } }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemComboBox(); }
    }

    public class ImageComboBoxEdit : ComboBoxEdit
    {
        private readonly ComboBox _combo;
        private bool _filling;

        public ImageComboBoxEdit()
        {
            _combo = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                DrawMode = DrawMode.OwnerDrawFixed,
                Dock = DockStyle.Fill,
                FlatStyle = FlatStyle.Flat
            };
            _combo.DrawItem += Combo_DrawItem;
            _combo.SelectedIndexChanged += (s, e) =>
            {
                if (_filling) return;
                var item = _combo.SelectedItem as ImageComboBoxItem;
                base.EditValue = item?.Value;
            };
            Box.Visible = false;
            Controls.Add(_combo);
            _combo.BringToFront();
        }

        public new RepositoryItemImageComboBox Properties { get { return (RepositoryItemImageComboBox)base.Properties; } }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemImageComboBox(); }

        public override object EditValue
        {
            get { return base.EditValue; }
            set
            {
                base.EditValue = value;
                ImageComboBoxItem item = Properties.FindItem(value);
                _filling = true;
                try { _combo.SelectedItem = item; }
                finally { _filling = false; }
            }
        }

        protected internal override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            if (_combo == null) return;
            Box.Visible = false;
            _filling = true;
            try
            {
                _combo.Items.Clear();
                foreach (ImageComboBoxItem item in Properties.Items) _combo.Items.Add(item);
                _combo.SelectedItem = Properties.FindItem(base.EditValue);
            }
            finally { _filling = false; }
            _combo.Invalidate();
        }

        private void Combo_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < _combo.Items.Count)
            {
                var item = (ImageComboBoxItem)_combo.Items[e.Index];
                Image img = ImageSource.Get(Properties.SmallImages, item.ImageIndex);
                int x = e.Bounds.X + 2;
                if (img != null)
                {
                    int y = e.Bounds.Y + (e.Bounds.Height - img.Height) / 2;
                    e.Graphics.DrawImage(img, x, y, img.Width, img.Height);
                    x += img.Width + 4;
                }
                TextRenderer.DrawText(e.Graphics, item.Description, e.Font, new Point(x, e.Bounds.Y + 1), e.ForeColor);
            }
            e.DrawFocusRectangle();
        }
    }
}
