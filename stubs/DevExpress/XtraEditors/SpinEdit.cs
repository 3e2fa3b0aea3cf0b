// Stand-in for DevExpress.XtraEditors.SpinEdit: a numeric button editor whose Value is a decimal kept between
// Properties.MinValue and MaxValue (when a range is set), shown with Properties.Mask.EditMask; spin buttons and the
// Up/Down keys step it by Properties.Increment; ValueChanged/EditValueChanged are raised on every change.
using System;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class SpinEdit : ButtonEdit
    {
        private decimal _value;

        private readonly Panel _spin;

        public SpinEdit()
        {
            base.EditValue = 0m;
            ShowText(FormatValue(0m));
            // The built-in up/down pair, shown unless the designer's buttons bring their own spin buttons.
            _spin = new Panel { Dock = DockStyle.Right, Width = 16 };
            var up = new FaceButton { Text = "\u25B4", Dock = DockStyle.Top };
            var down = new FaceButton { Text = "\u25BE", Dock = DockStyle.Fill };
            up.Click += (s, e) => Step(1);
            down.Click += (s, e) => Step(-1);
            _spin.Resize += (s, e) => up.Height = _spin.Height / 2;
            _spin.Controls.Add(down);
            _spin.Controls.Add(up);
            Controls.Add(_spin);
        }

        public new RepositoryItemSpinEdit Properties { get { return (RepositoryItemSpinEdit)base.Properties; } }

        protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemSpinEdit(); }

        public decimal Value
        {
            get { return _value; }
            set { EditValue = value; }
        }

        public event EventHandler ValueChanged;

        public override object EditValue
        {
            get { return base.EditValue; }
            set
            {
                decimal v = Clamp(ToDecimal(value));
                bool changed = v != _value;
                _value = v;
                base.EditValue = v;
                if (changed) ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private static decimal ToDecimal(object value)
        {
            if (value == null || value is DBNull) return 0m;
            if (value is string s)
            {
                decimal d;
                return decimal.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out d) ? d : 0m;
            }
            return Convert.ToDecimal(value, CultureInfo.CurrentCulture);
        }

        /// <summary>Keeps the value in range when a range is set (MinValue and MaxValue both 0 means none).</summary>
        private decimal Clamp(decimal v)
        {
            RepositoryItemSpinEdit p = Properties;
            if (!p.IsFloatValue) v = decimal.Round(v);
            if (p.MinValue == 0m && p.MaxValue == 0m) return v;
            if (v < p.MinValue) v = p.MinValue;
            if (v > p.MaxValue) v = p.MaxValue;
            return v;
        }

        protected override string FormatValue(object value)
        {
            decimal v = ToDecimal(value);
            string mask = Properties.Mask.EditMask;
            try
            {
                if (!string.IsNullOrEmpty(mask)) return v.ToString(mask, CultureInfo.CurrentCulture);
            }
            catch (FormatException) { }
            return v.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>Typed text that parses as a number becomes the value.</summary>
        protected override void TextToValue(string text)
        {
            decimal d;
            if (!decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out d)) return;
            d = Clamp(d);
            if (d == _value) return;
            _value = d;
            EditValueSilently(d);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnButtonPressed(EditorButton button)
        {
            base.OnButtonPressed(button);
            if (button.Kind == ButtonPredefines.SpinUp || button.Kind == ButtonPredefines.Up) Step(1);
            else if (button.Kind == ButtonPredefines.SpinDown || button.Kind == ButtonPredefines.Down) Step(-1);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;
            if (e.KeyCode == Keys.Up) { Step(1); e.Handled = true; }
            else if (e.KeyCode == Keys.Down) { Step(-1); e.Handled = true; }
        }

        private void Step(int direction) { EditValue = _value + direction * Properties.Increment; }

        protected internal override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            if (_spin != null)
                _spin.Visible = !Properties.Buttons.Exists(b => b.Kind == ButtonPredefines.SpinUp || b.Kind == ButtonPredefines.SpinDown
                    || b.Kind == ButtonPredefines.Up || b.Kind == ButtonPredefines.Down || b.Kind == ButtonPredefines.Combo);
            decimal v = Clamp(_value);
            if (v != _value) EditValue = v;
            else ShowText(FormatValue(_value));
        }
    }
}
