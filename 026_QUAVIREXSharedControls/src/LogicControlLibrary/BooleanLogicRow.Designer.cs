using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Hierarchy;
using QUAVIREX.Common;
using QUAVIREX.Common.ComplexTriggers;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Shared.Controls.Logic_Control;
using QUAVIREX.Shared.Controls.Properties;
using Label = System.Windows.Forms.Label;

namespace LogicControlLibrary
{
    public partial class BooleanLogicRow : UserControl, ILogicUIControl
    {
        private LogicElement _le;
        private enLogicContainerType _containterType;

        private FlatCombo comboBoxSensor;

        private FlatCombo comboBoxOrientation;

        private FlatCombo comboBoxMeasType;

        private FlatCombo comboBoxOperator;

        private FloatTextBox textBoxValue;

        private Button buttonBandInfo;

        private Label labelUnits;

        private Button buttonAcquire;

        private Button buttonDelete;

        private AddSensorDelegate _asd;
        private RemoveSensorDelegate _rsd;
        private DeleteElementDelegate _ded;
        private AcquireDataDelegate _add;

        private static Pen _borderPen = new Pen(new SolidBrush(Color.FromArgb(238, 238, 238)));

        private bool _loading;
        private bool _isEnabled;

        private int _previousSelectedSensorIndex;

        private IContainer components;

        protected override CreateParams CreateParams
        {
            get
            {
                var CP = base.CreateParams;
                CP.ExStyle = CP.ExStyle | 0x02000000;
                return CP;
            }
        }

        private void HandleControlLocations()
        {
            labelUnits.Text = _le.Measurement.Units;
            buttonBandInfo.Visible = false;
            comboBoxMeasType.Width = 200;
            if (_le.Measurement.Sensor.Type == enItemType.VirtualSensor)
            {
                comboBoxOrientation.Visible = true;
                switch (_le.Measurement.WaveformCalculationType)
                {
                    case enCalculationType.ARCSine:
                        comboBoxOrientation.Location = new Point(comboBoxSensor.Location.X + comboBoxSensor.Width + 6, 6);
                        comboBoxMeasType.Location = new Point(comboBoxOrientation.Location.X + comboBoxOrientation.Width + 6, 6);
                        comboBoxOperator.Location = new Point(comboBoxMeasType.Location.X + comboBoxMeasType.Width + 6, 6);
                        textBoxValue.Location = new Point(comboBoxOperator.Location.X + comboBoxOperator.Width + 6, 9);
                        labelUnits.Location = new Point(textBoxValue.Location.X + textBoxValue.Width + 10, 9);
                        buttonAcquire.Location = new Point(labelUnits.Location.X + labelUnits.Width + 10, 4);
                        comboBoxOrientation.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected && HandleSensorOrientation(_le.Measurement.Sensor as VirtualSensor);
                        comboBoxMeasType.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
                        comboBoxOperator.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
                        textBoxValue.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
                        buttonAcquire.Enabled = _le.Measurement.Sensor.SensorConnected;
                        break;
                    case enCalculationType.BandPowerForSensor:
                    case enCalculationType.BandPowerForSensorWithCollimation:
                    case enCalculationType.EnvelopeBandPowerForSensor:
                        DisplayBandInfoButton();
                        break;
                }
            }
            else if (_le.Measurement.Sensor is ExternalSensor externalSensor)
            {
                comboBoxOrientation.Visible = false;
                switch (externalSensor.SensorType)
                {
                    case enSensorType.Accelerometer:
                    case enSensorType.BorescopeAccelerometer:
                        switch (_le.Measurement.WaveformCalculationType)
                        {
                            case enCalculationType.ARCSine:
                                DisplayDefaultSensorControls();
                                break;
                            case enCalculationType.BandPowerForSensor:
                            case enCalculationType.BandPowerForSensorWithCollimation:
                            case enCalculationType.EnvelopeBandPowerForSensor:
                                buttonBandInfo.Visible = true;
                                comboBoxMeasType.Width = 160;
                                comboBoxMeasType.Location = new Point(192, 6);
                                buttonBandInfo.Location = new Point(comboBoxMeasType.Location.X + comboBoxMeasType.Width + 2, 4);
                                comboBoxOperator.Location = new Point(398, 6);
                                textBoxValue.Location = new Point(comboBoxOperator.Location.X + comboBoxOperator.Width + 6, 9);
                                labelUnits.Location = new Point(textBoxValue.Location.X + textBoxValue.Width + 10, 9);
                                buttonAcquire.Location = new Point(labelUnits.Location.X + labelUnits.Width + 10, 4);
                                buttonBandInfo.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
                                comboBoxMeasType.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
                                comboBoxOperator.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
                                textBoxValue.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
                                buttonAcquire.Enabled = _le.Measurement.Sensor.SensorConnected;
                                break;
                        }
                        break;
                    case enSensorType.Thermocouple:
                    case enSensorType.TachSensor:
                        DisplayDefaultSensorControls();
                        break;
                }
            }

            buttonDelete.Location = new Point(buttonAcquire.Location.X + buttonAcquire.Width + 5, 4);

            void DisplayBandInfoButton()
            {
                buttonBandInfo.Visible = true;
                comboBoxOrientation.Location = new Point(comboBoxSensor.Location.X + comboBoxSensor.Width + 6, 6);
                comboBoxMeasType.Width = 150;
                comboBoxMeasType.Location = new Point(comboBoxOrientation.Location.X + comboBoxOrientation.Width + 6, 6);
                buttonBandInfo.Location = new Point(comboBoxMeasType.Location.X + comboBoxMeasType.Width + 6, 4);
                comboBoxOperator.Location = new Point(buttonBandInfo.Location.X + buttonBandInfo.Width + 6, 6);
                textBoxValue.Location = new Point(comboBoxOperator.Location.X + comboBoxOperator.Width + 6, 9);
                labelUnits.Location = new Point(textBoxValue.Location.X + textBoxValue.Width + 10, 9);
                buttonAcquire.Location = new Point(labelUnits.Location.X + labelUnits.Width + 10, 4);
                comboBoxOrientation.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected && HandleSensorOrientation(_le.Measurement.Sensor as VirtualSensor);
                comboBoxMeasType.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
                buttonBandInfo.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
                comboBoxOperator.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
                textBoxValue.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
                buttonAcquire.Enabled = _le.Measurement.Sensor.SensorConnected;
            }
        }

        private void DisplayDefaultSensorControls()
        {
            comboBoxMeasType.Location = new Point(192, 6);
            comboBoxOperator.Location = new Point(comboBoxMeasType.Location.X + comboBoxMeasType.Width + 6, 6);
            textBoxValue.Location = new Point(comboBoxOperator.Location.X + comboBoxOperator.Width + 6, 9);
            labelUnits.Location = new Point(textBoxValue.Location.X + textBoxValue.Width + 10, 9);
            buttonAcquire.Location = new Point(labelUnits.Location.X + labelUnits.Width + 10, 4);
            comboBoxMeasType.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
            comboBoxOperator.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
            textBoxValue.Enabled = _isEnabled && _le.Measurement.Sensor.SensorConnected;
            buttonAcquire.Enabled = _le.Measurement.Sensor.SensorConnected;
        }

        public BooleanLogicRow(LogicElement le, List<SensorBase> listSensors, ImageList logicImages, AddSensorDelegate asd, RemoveSensorDelegate rsd, DeleteElementDelegate ded, AcquireDataDelegate add, bool isEnabled, enLogicContainerType containterType)
        {
            InitializeComponent();

            _le = le;
            _asd = asd;
            _rsd = rsd;
            _ded = ded;
            _add = add;
            _isEnabled = isEnabled;
            _containterType = containterType;

            SuspendLayout();

            try
            {
                comboBoxSensor = new FlatCombo();
                comboBoxSensor.FlatStyle = FlatStyle.Flat;
                comboBoxSensor.FormattingEnabled = true;
                comboBoxSensor.Location = new Point(10, 6);
                comboBoxSensor.Name = "comboBoxSensor";
                comboBoxSensor.Size = new Size(176, 21);
                comboBoxSensor.TabIndex = 0;
                comboBoxSensor.SelectedIndexChanged += comboBoxSensor_SelectedIndexChanged;
                comboBoxSensor.KeyDown += On_KeyDown;
                comboBoxSensor.KeyPress += On_KeyPress;
                comboBoxSensor.Enabled = _isEnabled;
                Controls.Add(comboBoxSensor);

                comboBoxOrientation = new FlatCombo();
                comboBoxOrientation.FlatStyle = FlatStyle.Flat;
                comboBoxOrientation.FormattingEnabled = true;
                comboBoxOrientation.Name = "comboBoxOrientation";
                comboBoxOrientation.Size = new Size(56, 21);
                comboBoxOrientation.TabIndex = 1;
                comboBoxOrientation.Items.Add("X");
                comboBoxOrientation.Items.Add("Y");
                comboBoxOrientation.SelectedIndexChanged += ComboBoxOrientation_SelectedIndexChanged;
                comboBoxOrientation.KeyDown += On_KeyDown;
                comboBoxOrientation.KeyPress += On_KeyPress;
                Controls.Add(comboBoxOrientation);

                comboBoxMeasType = new FlatCombo();
                comboBoxMeasType.FlatStyle = FlatStyle.Flat;
                comboBoxMeasType.FormattingEnabled = true;
                comboBoxMeasType.Name = "comboBoxMeasType";
                comboBoxMeasType.Size = new Size(176, 21);
                comboBoxMeasType.TabIndex = 2;
                comboBoxMeasType.SelectedIndexChanged += ComboBoxMeasType_SelectedIndexChanged;
                comboBoxMeasType.KeyDown += On_KeyDown;
                comboBoxMeasType.KeyPress += On_KeyPress;
                Controls.Add(comboBoxMeasType);

                buttonBandInfo = new Button();
                buttonBandInfo.Text = "...";
                buttonBandInfo.Font = new Font("Segoe UI", 9.75F, FontStyle.Bold);
                buttonBandInfo.Size = new Size(40, 24);
                buttonBandInfo.BackColor = SystemColors.ControlLightLight;
                buttonBandInfo.UseVisualStyleBackColor = false;
                buttonBandInfo.FlatStyle = FlatStyle.Standard;
                buttonBandInfo.Tag = _le;
                buttonBandInfo.TabIndex = 3;
                buttonBandInfo.Click += ButtonBandInfo_Click;
                Controls.Add(buttonBandInfo);

                comboBoxOperator = new FlatCombo();
                comboBoxOperator.FlatStyle = FlatStyle.Flat;
                comboBoxOperator.FormattingEnabled = true;
                comboBoxOperator.Name = "comboBoxOperator";
                comboBoxOperator.Size = new Size(56, 21);
                comboBoxOperator.TabIndex = 4;
                comboBoxOperator.SelectedIndexChanged += ComboBoxOperator_SelectedIndexChanged;
                comboBoxOperator.KeyDown += On_KeyDown;
                comboBoxOperator.KeyPress += On_KeyPress;
                Controls.Add(comboBoxOperator);

                textBoxValue = new FloatTextBox();
                textBoxValue.AllowNegative = false;
                textBoxValue.BorderStyle = BorderStyle.None;
                textBoxValue.Name = "textBoxValue";
                textBoxValue.Size = new Size(50, 13);
                textBoxValue.TabIndex = 5;
                textBoxValue.TextAlign = HorizontalAlignment.Right;
                textBoxValue.KeyPress += TextBoxValue_KeyPress;
                textBoxValue.Leave += TextBoxValue_Leave;
                Controls.Add(textBoxValue);

                labelUnits = new Label();
                labelUnits.Size = new Size(50, 13);
                labelUnits.Font = new Font("Microsoft Sans Serif", 8.25F);
                labelUnits.AutoSize = true;
                labelUnits.Text = "mils"; 
                Controls.Add(labelUnits);

                buttonAcquire = new Button();
                buttonAcquire.Text = "Acquire Data";
                buttonAcquire.Size = new Size(80, 24);
                buttonAcquire.BackColor = SystemColors.ControlLightLight;
                buttonAcquire.UseVisualStyleBackColor = false;
                buttonAcquire.FlatStyle = FlatStyle.Standard;
                buttonAcquire.Tag = _le;
                buttonAcquire.TabIndex = 6;
                buttonAcquire.Click += ButtonAcquireData_Click;
                Controls.Add(buttonAcquire);

                buttonDelete = new Button();
                buttonDelete.Text = "Delete";
                buttonDelete.Size = new Size(85, 25);
                buttonDelete.FlatAppearance.BorderColor = LogicColors.RedBorder;
                buttonDelete.BackgroundImageLayout = ImageLayout.Center;
                buttonDelete.ForeColor = Color.White;
                buttonDelete.BackColor = LogicColors.Red;
                buttonDelete.FlatStyle = FlatStyle.Flat;
                buttonDelete.BackgroundImage = logicImages.Images[2];
                buttonDelete.Tag = _le;
                buttonDelete.TabIndex = 7;
                buttonDelete.Enabled = _isEnabled;
                buttonDelete.Click += ButtonDelete_Click;
                Controls.Add(buttonDelete);

                foreach (SensorBase sb in listSensors)
                {
                    comboBoxSensor.Items.Add(sb);
                }

                // Aliases share a value: one item per value keeps the item index equal to the operator's value.
                foreach (var op in Enum.GetValues(typeof(enSimpleTriggerMathOperator)).Cast<object>().Distinct())
                {
                    if ((enSimpleTriggerMathOperator)op == enSimpleTriggerMathOperator.Greater)
                    {
                        comboBoxOperator.Items.Add(">");
                    }
                    else if ((enSimpleTriggerMathOperator)op == enSimpleTriggerMathOperator.Less)
                    {
                        comboBoxOperator.Items.Add("<");
                    }
                    else if ((enSimpleTriggerMathOperator)op == enSimpleTriggerMathOperator.Equal)
                    {
                        comboBoxOperator.Items.Add("=");
                    }
                    else
                    {
                        comboBoxOperator.Items.Add("!=");
                    }
                }

                SetValues(_le.Measurement, _le.MathOperator, _le.TriggerValue);

                HandleControlLocations();
            }
            finally
            {
                comboBoxSensor.ContextMenu = new ContextMenu();
                comboBoxOrientation.ContextMenu = new ContextMenu();
                comboBoxOperator.ContextMenu = new ContextMenu();
                comboBoxMeasType.ContextMenu = new ContextMenu();

                ResumeLayout(false);
                PerformLayout();
            }
        }

        public void SetValues(LogicMeasurement measurement, enSimpleTriggerMathOperator mathOperator, double threshold)
        {
            try
            {
                int index = 0;
                _loading = true;
                foreach (SensorBase sensor in comboBoxSensor.Items)
                {
                    if (sensor.Id == measurement.Sensor.Id)
                    {
                        comboBoxSensor.SelectedItem = sensor;
                        _previousSelectedSensorIndex = index;
                        break;
                    }

                    index++;
                }

                foreach (Measurement meas in comboBoxMeasType.Items)
                {
                    if (meas.MeasurementType == measurement.WaveformCalculationType)
                    {
                        comboBoxMeasType.SelectedItem = meas;
                        break;
                    }
                }


                if (measurement.Sensor.Type == enItemType.VirtualSensor && measurement.Sensor is VirtualSensor virtualSensor)
                {
                    HandleSensorOrientation(virtualSensor);
                }

                comboBoxOperator.SelectedIndex = (int)mathOperator;
                textBoxValue.Text = $"{threshold:0.00}";
            }
            finally
            {
                _loading = false;
            }
        }

        public int GetHeight()
        {
            return Height;
        }

        private void BooleanLogicRow_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawRectangle(_borderPen, 0, 0, Width - 1, Height - 1);

            Pen p = new Pen(Color.LightGray);
            Graphics g = e.Graphics;
            int buffer = 3;
            g.DrawRectangle(p, new Rectangle(textBoxValue.Location.X - buffer, textBoxValue.Location.Y - buffer, textBoxValue.Width + buffer * 2, textBoxValue.Height + buffer * 2));
        }

        private void comboBoxSensor_SelectedIndexChanged(object sender, EventArgs e)
        {
            int previousIndex = comboBoxMeasType.SelectedIndex;

            comboBoxMeasType.DataSource = null;
            List<Measurement> measurements = new List<Measurement>();

            if (comboBoxSensor.SelectedItem is SensorBase selectedSensor)
            {
                if (!selectedSensor.TriggerMeasurements.Any())
                {
                    string msg = $"'{selectedSensor.Name}' does not contain measurements that can be assigned to this trigger.";
                    MessageBox.Show(this, msg, Resources.ID_Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    comboBoxSensor.SelectedItem = comboBoxSensor.Items[_previousSelectedSensorIndex];
                    comboBoxMeasType.SelectedIndex = previousIndex;
                    return;
                }

                if (selectedSensor.Type == enItemType.VirtualSensor)
                {
                    if (selectedSensor is VirtualSensor virtualSensor)
                    {
                        if (virtualSensor.Id != _le.Measurement?.Sensor?.Id)
                        {
                            _le.Orientation = ROIOrientation.None;
                        }

                        HandleSensorOrientation(virtualSensor);
                        comboBoxOrientation.Visible = true;
                    }
                }
                else if (selectedSensor.Type == enItemType.ExternalSensor)
                {
                    comboBoxOrientation.Visible = false;
                    comboBoxOrientation.Enabled = false;
                }
                else
                {
                    comboBoxMeasType.Items.Add(enCalculationType.Undefined);
                }

                measurements.AddRange(selectedSensor.TriggerMeasurements);

                comboBoxMeasType.DataSource = measurements;
                comboBoxMeasType.DisplayMember = nameof(Measurement.Name);
                comboBoxMeasType.SelectedIndex = previousIndex >= 0 && previousIndex < comboBoxMeasType.Items.Count - 1 ? previousIndex : 0;

                if (!_loading)
                {
                    _le.Measurement.Sensor = selectedSensor;
                    if (comboBoxMeasType.Items[comboBoxMeasType.SelectedIndex] is Measurement selectedMeasurement)
                    {
                        _le.Measurement = new LogicMeasurement(_le.Measurement.Sensor, selectedMeasurement);
                        HandleControlLocations();
                    }

                    if (previousIndex >= 0)
                    {
                        _rsd(comboBoxSensor.Items[_previousSelectedSensorIndex] as SensorBase, _containterType);
                    }

                    _asd(selectedSensor, _containterType);
                }
                else if (_le.ParentId.Equals(Guid.Empty))
                {
                    if (previousIndex >= 0)
                    {
                        _rsd(comboBoxSensor.Items[_previousSelectedSensorIndex] as SensorBase, _containterType);
                    }

                    _asd(selectedSensor, _containterType);
                }

                _previousSelectedSensorIndex = comboBoxSensor.SelectedIndex;
            }
        }

        private bool HandleSensorOrientation(VirtualSensor virtualSensor)
        {
            bool requiredFirstOrientation = false;
            Dictionary<string, object> propertyBag = DeserializeJson<Dictionary<string, object>>(System.Text.Encoding.UTF8.GetString(virtualSensor.ReferenceSensor));

            Dictionary<string, object> referenceMeasurement = (Dictionary<string, object>)propertyBag["ReferenceMeasurement"];

            if (_le.Orientation != ROIOrientation.None)
            {
                comboBoxOrientation.SelectedIndex = _le.Orientation == ROIOrientation.Horizontal ? 0 : 1;
                requiredFirstOrientation = (ROIOrientation)referenceMeasurement[nameof(Measurement.Orientation)] == ROIOrientation.Both;
            }
            else
            {
                MonitoringCamera camera = virtualSensor.Parent as MonitoringCamera;
                bool isCameraVertical = camera != null &&
                                        (camera.Orientation == enFrameOrientation.Vertical ||
                                         camera.Orientation == enFrameOrientation.Vertical270);
                switch ((ROIOrientation)referenceMeasurement[nameof(Measurement.Orientation)])
                {
                    case ROIOrientation.None:
                        break;
                    case ROIOrientation.Horizontal:
                        if (isCameraVertical)
                        {
                            comboBoxOrientation.SelectedIndex = 1;
                            _le.Orientation = ROIOrientation.Vertical;
                        }
                        else
                        {
                            comboBoxOrientation.SelectedIndex = 0;
                            _le.Orientation = ROIOrientation.Horizontal;
                        }
                        break;
                    case ROIOrientation.Vertical:
                        if (isCameraVertical)
                        {
                            comboBoxOrientation.SelectedIndex = 0;
                            _le.Orientation = ROIOrientation.Horizontal;
                        }
                        else
                        {
                            comboBoxOrientation.SelectedIndex = 1;
                            _le.Orientation = ROIOrientation.Vertical;
                        }
                        break;
                    case ROIOrientation.Both:
                        requiredFirstOrientation = true;
                        comboBoxOrientation.SelectedIndex = 1;
                        _le.Orientation = ROIOrientation.Vertical;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return requiredFirstOrientation;
        }

        private T DeserializeJson<T>(string Json)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            return serializer.Deserialize<T>(Json);
        }

        private void ButtonBandInfo_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;
            LogicElement le = button.Tag as LogicElement;
            BandInfoDlg bandInfoDlg = new BandInfoDlg(le.Measurement.WaveformCalculationType.GetDescription(), le, true)
            {
                StartPosition = FormStartPosition.CenterParent
            };
            DialogResult dr = bandInfoDlg.ShowDialog(this);

            if (dr == DialogResult.OK)
            {
                _le.FrequencyLow = bandInfoDlg.Model.FrequencyLow;
                _le.FrequencyHigh = bandInfoDlg.Model.FrequencyHigh;
            }
        }

        private void ButtonAcquireData_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;
            LogicElement le = button.Tag as LogicElement;

            float value = _add(le);

            if (le.TriggerValue != value)
            {
                textBoxValue.Text = $"{value:0.00}";

                ApplyValueChange();
            }
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;
            ILogicEntity le = button.Tag as ILogicEntity;
            _ded(le, _containterType);
        }

        private void ComboBoxOrientation_SelectedIndexChanged(object sender, EventArgs e)
        {
            _le.Orientation = comboBoxOrientation.SelectedIndex == 0 ? ROIOrientation.Horizontal : ROIOrientation.Vertical;
        }

        private void ComboBoxOperator_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_loading)
            {
                _le.MathOperator = (enSimpleTriggerMathOperator)comboBoxOperator.SelectedIndex;
            }
        }

        private void ComboBoxMeasType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_loading)
            {
                int index = comboBoxMeasType.SelectedIndex == -1 ? 0 : comboBoxMeasType.SelectedIndex;
                Measurement selectedMeasurement = (Measurement)comboBoxMeasType.Items[index];
                _le.Measurement = new LogicMeasurement(_le.Measurement.Sensor, selectedMeasurement);

                switch (_le.Measurement.WaveformCalculationType)
                {
                    case enCalculationType.BandPowerForSensor:
                    case enCalculationType.EnvelopeBandPowerForSensor:
                    case enCalculationType.BandPowerForSensorWithCollimation:
                        _le.SetBands(selectedMeasurement.FrequencyLow, selectedMeasurement.FrequencyHigh);
                        break;
                }

                HandleControlLocations();
                Invalidate();
            }
        }

        private void TextBoxValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                ApplyValueChange();
            }
        }

        private void TextBoxValue_Leave(object sender, EventArgs e)
        {
            ApplyValueChange();
        }

        private void ApplyValueChange()
        {
            _le.TriggerValue = textBoxValue.Value;
        }

        private void On_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
            }
        }

        private void On_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = Color.White;
            this.MinimumSize = new Size(750, 35);
            this.Name = "BooleanLogicRow";
            this.Size = new System.Drawing.Size(750, 35);
            this.Paint += BooleanLogicRow_Paint;
            this.ResumeLayout(false);
        }
    }
}
