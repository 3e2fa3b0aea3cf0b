// Stand-in for DevExpress.XtraEditors.CheckEdit/ToggleSwitch: an on/off editor over a Windows Forms CheckBox drawn as
// a push button; ToggleSwitch shows Properties.OnText/OffText and raises Toggled when IsOn changes.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class CheckEdit : BaseEdit
    {
        private readonly CheckBox _check;
        private bool _syncing;

        public CheckEdit()
        {
            _check = new CheckBox { Dock = DockStyle.Fill };
            _check.CheckedChanged += (s, e) =>
            {
                if (_syncing) return;
                base.EditValue = _check.Checked;
                OnCheckedChanged();
            };
            Controls.Add(_check);
            base.EditValue = false;
            Size = new Size(75, 20);
        }

        protected CheckBox CheckBox { get { return _check; } }

        public new RepositoryItemCheckEdit Properties { get { return (RepositoryItemCheckEdit)base.Properties; } }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemCheckEdit(); }

        internal bool Checked
        {
            get { return _check.Checked; }
            set { _check.Checked = value; }
        }

        public override object EditValue
        {
            get { return base.EditValue; }
            set
            {
                bool on = value is bool b && b;
                base.EditValue = on;
                _syncing = true;
                bool changed = _check.Checked != on;
                try { _check.Checked = on; }
                finally { _syncing = false; }
                if (changed) OnCheckedChanged();
            }
        }

        protected virtual void OnCheckedChanged() { }

        public override string Text
        {
            get { return _check.Text; }
            set { _check.Text = value; }
        }
    }

    public class ToggleSwitch : CheckEdit
    {
        public ToggleSwitch()
        {
            CheckBox.Appearance = Appearance.Button;
            CheckBox.TextAlign = ContentAlignment.MiddleCenter;
            ShowState();
        }

        public new RepositoryItemToggleSwitch Properties { get { return (RepositoryItemToggleSwitch)base.Properties; } }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemToggleSwitch(); }

        public bool IsOn
        {
            get { return Checked; }
            set { EditValue = value; }
        }

        public event EventHandler Toggled;

        protected override void OnCheckedChanged()
        {
            base.OnCheckedChanged();
            ShowState();
            Toggled?.Invoke(this, EventArgs.Empty);
        }

        protected internal override void OnPropertiesChanged() { ShowState(); }

        private void ShowState()
        {
            RepositoryItemToggleSwitch p = Properties;
            CheckBox.Text = p.ShowText ? (Checked ? p.OnText : p.OffText) : string.Empty;
            CheckBox.BackColor = Checked ? Color.FromArgb(120, 190, 120) : SystemColors.Control;
        }
    }
}
