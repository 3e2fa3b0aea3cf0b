/*
 * A WinForms control for viewing and editing the vibration alarm limits of a SegmentedObject:
 * alert and fault thresholds for spectrum overall and waveform max peak, each in displacement and
 * velocity. SetContext loads an object's speed, asset, bearing and vibration category and its
 * stored limits into the controls, scaling the limits for display by the shared unit settings, and
 * UpdateObject reverses that scaling when it writes edits back. The Calculate button fills the
 * eight limit boxes through CalculateAlarms and AlarmLimitCalcs but changes no object; only
 * UpdateObject does. The constructor places FloatTextBox inputs relative to designer labels, so a
 * designer initializer must run before them. Choosing Pipe hides the calculation inputs and shows
 * a note instead.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using System;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.AutoAssetAlarm;

namespace QUAVIREX.Shared.Controls
{
    public partial class AlarmLimitEditor : UserControl
    {
        /// <summary>
        /// Set only in the constructor, where it picks the wider text boxes and larger offsets of
        /// the touch layout.
        /// </summary>
        private bool _touchUIMode = false;

        /// <summary>
        /// Numeric inputs created in code rather than by the designer; each one takes its position
        /// from a designer label, so none may be built before InitializeComponent or
        /// InitializeComponentTouchUI has run.
        /// </summary>
        FloatTextBox _textBoxSpeed, _textBoxSpecDispAlert, _textBoxSpecDispFault,
            _textBoxSpecVelAlert, _textBoxSpecVelFault, _textBoxWfrmDispAlert, _textBoxWfrmDispFault,
            _textBoxWfrmVelAlert, _textBoxWfrmVelFault;
        /// <summary>
        /// Produces the suggested limits used by CalculateAlarms; one instance per editor.
        /// </summary>
        AlarmLimitCalcs _alarmLimitCalcs; 
        /// <summary>
        /// Kept as a reference, and its unit system and unit modes are read again on every
        /// SetContext, UpdateObject and Calculate, so the display and write-back scaling only
        /// invert each other if these settings match between calls.
        /// </summary>
        AppSettingsShared _appSettingsShared;

        #region constants

        /// <summary>
        /// Pieces of the unit captions that SetContext assembles, for example "Displacement (mils
        /// RMS)" for a spectrum row and "Displacement (mils)" for a waveform row.
        /// </summary>
        const string DISPLACEMENT = "Displacement";
        const string VELOCITY = "Velocity";
        const string MILS = "mils";
        const string INSEC = "in/sec";
        const string MICRONS = "microns";
        const string MMSEC = "mm/sec";
        const string RMS = "RMS";
        const string PK = "Pk";
        const string PKPK = "PkPk";

        #endregion

        #region properties

        /// <summary>
        /// The selected index is cast straight to the enum, here and in SetContext, so the order of
        /// the designer items Motor, Pump, Pipe, Unknown must stay aligned with the enAssetType
        /// values.
        /// </summary>
        public enAssetType AssetType
        {
            get { return (enAssetType)comboBoxType.SelectedIndex; }
        }

        /// <summary>
        /// Returns the box's value as it is displayed, in the current unit system and unit mode,
        /// not the scaled value that UpdateObject stores.
        /// </summary>
        public float SpecDispAlert
        {
            get { return _textBoxSpecDispAlert.Value; }
        }

        public float SpecDispFault
        {
            get { return _textBoxSpecDispFault.Value; }
        }

        public float SpecVelAlert
        {
            get { return _textBoxSpecVelAlert.Value; }
        }

        public float SpecVelFault
        {
            get { return _textBoxSpecVelFault.Value; }
        }

        public float WfrmDispAlert
        {
            get { return _textBoxWfrmDispAlert.Value; }
        }

        public float WfrmDispFault
        {
            get { return _textBoxWfrmDispFault.Value; }
        }

        public float WfrmVelAlert
        {
            get { return _textBoxWfrmVelAlert.Value; }
        }

        public float WfrmVelFault
        {
            get { return _textBoxWfrmVelFault.Value; }
        }

        #endregion

        #region constructors
        /// <summary>
        /// With touchUIMode true the larger touch layout is built and DevExpress is switched to
        /// touch scrolling and touch UI; both are static WindowsFormsSettings, so the switch is not
        /// limited to this control.
        /// </summary>
        public AlarmLimitEditor(AppSettingsShared appSettingsShared, bool touchUIMode = false)
        {
            if (touchUIMode == true)
            {
                _touchUIMode = true;
                InitializeComponentTouchUI();
                DevExpress.XtraEditors.WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
                DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.True;

            }
            else
            {
                InitializeComponent();
            }
            _appSettingsShared = appSettingsShared;
            _alarmLimitCalcs = new AlarmLimitCalcs();

            // The speed box sits in the combo box column with the combo's width, 3 pixels above
            // the Speed label's Y so its text lines up: in the standard layout that is X 108, Y
            // 40, width 97.
            _textBoxSpeed = new FloatTextBox();
            _textBoxSpeed.Size = new System.Drawing.Size(comboBoxType.Width, 25);
            _textBoxSpeed.Location = new System.Drawing.Point(comboBoxType.Location.X, labelSpeed.Location.Y - 3);
            _textBoxSpeed.TabIndex = 0;
            _textBoxSpeed.TextAlign = HorizontalAlignment.Right;
            _textBoxSpeed.Value = 0;
            _textBoxSpeed.AllowNegative = false;
            this.Controls.Add(_textBoxSpeed);

            // Limit boxes are xAdjLeft wide and start xAdjRight left of their column heading, for
            // example standard Alert boxes at X 413 - 10 = 403 and 50 wide, touch ones at 757 - 30
            // = 727 and 100 wide.
            int xAdjLeft = (_touchUIMode) ? 100 : 50;
            int xAdjRight = (_touchUIMode) ? 30 : 10;
 
            _textBoxSpecDispAlert = new FloatTextBox();
            _textBoxSpecDispAlert.Size = new System.Drawing.Size(xAdjLeft, 25);
            _textBoxSpecDispAlert.Location = new System.Drawing.Point(labelSpecAlert.Location.X - xAdjRight, labelSpecDisp.Location.Y - 3);
            _textBoxSpecDispAlert.TabIndex = 0;
            _textBoxSpecDispAlert.TextAlign = HorizontalAlignment.Right;
            _textBoxSpecDispAlert.Value = 0;
            _textBoxSpecDispAlert.AllowNegative = false;
            this.Controls.Add(_textBoxSpecDispAlert);

            _textBoxSpecDispFault = new FloatTextBox();
            _textBoxSpecDispFault.Size = new System.Drawing.Size(xAdjLeft, 25);
            _textBoxSpecDispFault.Location = new System.Drawing.Point(labelSpecFault.Location.X - xAdjRight, labelSpecDisp.Location.Y - 3);
            _textBoxSpecDispFault.TabIndex = 0;
            _textBoxSpecDispFault.TextAlign = HorizontalAlignment.Right;
            _textBoxSpecDispFault.Value = 0;
            _textBoxSpecDispFault.AllowNegative = false;
            this.Controls.Add(_textBoxSpecDispFault);

            _textBoxSpecVelAlert = new FloatTextBox();
            _textBoxSpecVelAlert.Size = new System.Drawing.Size(xAdjLeft, 25);
            _textBoxSpecVelAlert.Location = new System.Drawing.Point(labelSpecAlert.Location.X - xAdjRight, labelSpecVel.Location.Y - 3);
            _textBoxSpecVelAlert.TabIndex = 0;
            _textBoxSpecVelAlert.TextAlign = HorizontalAlignment.Right;
            _textBoxSpecVelAlert.Value = 0;
            _textBoxSpecVelAlert.AllowNegative = false;
            this.Controls.Add(_textBoxSpecVelAlert);

            _textBoxSpecVelFault = new FloatTextBox();
            _textBoxSpecVelFault.Size = new System.Drawing.Size(xAdjLeft, 25);
            _textBoxSpecVelFault.Location = new System.Drawing.Point(labelSpecFault.Location.X - xAdjRight, labelSpecVel.Location.Y - 3);
            _textBoxSpecVelFault.TabIndex = 0;
            _textBoxSpecVelFault.TextAlign = HorizontalAlignment.Right;
            _textBoxSpecVelFault.Value = 0;
            _textBoxSpecVelFault.AllowNegative = false;
            this.Controls.Add(_textBoxSpecVelFault);

            // The waveform boxes reuse the X positions of the spectrum Alert and Fault headings,
            // since the waveform headings sit in the same columns; only Y comes from the waveform
            // row labels.
            _textBoxWfrmDispAlert = new FloatTextBox();
            _textBoxWfrmDispAlert.Size = new System.Drawing.Size(xAdjLeft, 25);
            _textBoxWfrmDispAlert.Location = new System.Drawing.Point(labelSpecAlert.Location.X - xAdjRight, labelWfrmDisp.Location.Y - 3);
            _textBoxWfrmDispAlert.TabIndex = 0;
            _textBoxWfrmDispAlert.TextAlign = HorizontalAlignment.Right;
            _textBoxWfrmDispAlert.Value = 0;
            _textBoxWfrmDispAlert.AllowNegative = false;
            this.Controls.Add(_textBoxWfrmDispAlert);

            _textBoxWfrmDispFault = new FloatTextBox();
            _textBoxWfrmDispFault.Size = new System.Drawing.Size(xAdjLeft, 25);
            _textBoxWfrmDispFault.Location = new System.Drawing.Point(labelSpecFault.Location.X - xAdjRight, labelWfrmDisp.Location.Y - 3);
            _textBoxWfrmDispFault.TabIndex = 0;
            _textBoxWfrmDispFault.TextAlign = HorizontalAlignment.Right;
            _textBoxWfrmDispFault.Value = 0;
            _textBoxWfrmDispFault.AllowNegative = false;
            this.Controls.Add(_textBoxWfrmDispFault);

            _textBoxWfrmVelAlert = new FloatTextBox();
            _textBoxWfrmVelAlert.Size = new System.Drawing.Size(xAdjLeft, 25);
            _textBoxWfrmVelAlert.Location = new System.Drawing.Point(labelSpecAlert.Location.X - xAdjRight, labelWfrmVel.Location.Y - 3);
            _textBoxWfrmVelAlert.TabIndex = 0;
            _textBoxWfrmVelAlert.TextAlign = HorizontalAlignment.Right;
            _textBoxWfrmVelAlert.Value = 0;
            _textBoxWfrmVelAlert.AllowNegative = false;
            this.Controls.Add(_textBoxWfrmVelAlert);

            _textBoxWfrmVelFault = new FloatTextBox();
            _textBoxWfrmVelFault.Size = new System.Drawing.Size(xAdjLeft, 25);
            _textBoxWfrmVelFault.Location = new System.Drawing.Point(labelSpecFault.Location.X - xAdjRight, labelWfrmVel.Location.Y - 3);
            _textBoxWfrmVelFault.TabIndex = 0;
            _textBoxWfrmVelFault.TextAlign = HorizontalAlignment.Right;
            _textBoxWfrmVelFault.Value = 0;
            _textBoxWfrmVelFault.AllowNegative = false;
            this.Controls.Add(_textBoxWfrmVelFault);
        }
        #endregion

        #region UI events
        /// <summary>
        /// Marking every key press handled stops typed characters from replacing the selection, so
        /// a combo box can only hold one of its listed items.
        /// </summary>
        private void ComboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            //do not allow any key presses to make changes to the control
            e.Handled = true;
        }

        /// <summary>
        /// Only Delete is blocked here, so the arrow keys and the mouse can still change the
        /// selected item.
        /// </summary>
        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            //do not allow the delete key
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Produces suggested limits from the current inputs and shows them in the eight boxes; the
        /// edited object changes only when UpdateObject is called afterwards.
        /// </summary>
        private void buttonCalcAlarms_Click(object sender, EventArgs e)
        {
            float speed = _textBoxSpeed.Value;
            // Only exactly zero is rejected; negative values cannot be typed because the speed box
            // has AllowNegative set to false.
            if (speed == 0)
            {
                System.Windows.Forms.MessageBox.Show("Please enter a speed greater than zero.", "Invalid Speed", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Unknown is refused because only motor, pump and pipe are supported here; Pipe hides
            // this button, so in practice Motor and Pump reach the calculation.
            enAssetType assetType = (enAssetType)comboBoxType.SelectedIndex;
            if (assetType == enAssetType.Unknown)
            {
                System.Windows.Forms.MessageBox.Show("Only motor, pump, and pipe asset types are supported for alarm limit calculations.", "Unsupported Asset Type", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
            enBearingType bearingType = (enBearingType)comboBoxBearingType.SelectedIndex;
            enVibrationCategory vibCat = (enVibrationCategory)comboBoxVibCat.SelectedIndex;

            AlarmLimitContainer alcSpecDisp, alcSpecVel, alcWfrmDisp, alcWfrmVel;
            CalculateAlarms(speed, assetType, bearingType, vibCat, out alcSpecDisp, out alcSpecVel, out alcWfrmDisp, out alcWfrmVel);


            // Results are multiplied by 25.4 for the metric system and by 1 otherwise; no RMS or
            // peak factor is applied in this handler, and only the spectrum calculations receive
            // the unit modes.
            double convertMetersToMils = 1;
            if (_appSettingsShared.UnitSystem == enUnitSystem.Metric)
            {
                convertMetersToMils = 25.4;
            }

            _textBoxSpecDispAlert.Value = (float)(alcSpecDisp.Alert * convertMetersToMils);
            _textBoxSpecDispFault.Value = (float)(alcSpecDisp.Fault * convertMetersToMils);

            _textBoxSpecVelAlert.Value = (float)(alcSpecVel.Alert * convertMetersToMils);
            _textBoxSpecVelFault.Value = (float)(alcSpecVel.Fault * convertMetersToMils);

            _textBoxWfrmDispAlert.Value = (float)(alcWfrmDisp.Alert * convertMetersToMils);
            _textBoxWfrmDispFault.Value = (float)(alcWfrmDisp.Fault * convertMetersToMils);

            _textBoxWfrmVelAlert.Value = (float)(alcWfrmVel.Alert * convertMetersToMils);
            _textBoxWfrmVelFault.Value = (float)(alcWfrmVel.Fault * convertMetersToMils);
        }
        #endregion

        /// <summary>
        /// Public so the same four limit sets can be obtained without the UI; the spectrum calls
        /// get the configured displacement and velocity unit modes, the waveform calls get none.
        /// </summary>
        public void CalculateAlarms(double speed, enAssetType assetType, enBearingType bearingType, enVibrationCategory vibCat,
            out AlarmLimitContainer alc_spec_disp, out AlarmLimitContainer alc_spec_vel, out AlarmLimitContainer alc_wfrm_disp, out AlarmLimitContainer alc_wfrm_vel)
        {
            alc_spec_disp = _alarmLimitCalcs.GetSpectrumOverallAlarms(enAmplitudeUnits.Displacement, _appSettingsShared.UnitModeDisplacement, speed, assetType, bearingType, vibCat);
            alc_spec_vel = _alarmLimitCalcs.GetSpectrumOverallAlarms(enAmplitudeUnits.Velocity, _appSettingsShared.UnitModeVelocity, speed, assetType, bearingType, vibCat);
            alc_wfrm_disp = _alarmLimitCalcs.GetWaveformMaxPkAlarms(enAmplitudeUnits.Displacement, speed, assetType, bearingType, vibCat);
            alc_wfrm_vel = _alarmLimitCalcs.GetWaveformMaxPkAlarms(enAmplitudeUnits.Velocity, speed, assetType, bearingType, vibCat);
        }

        /// <summary>
        /// Writes the current inputs back into the object, divides each displayed limit by the same
        /// factors SetContext multiplied by, and marks the suggestion state Modified. With a null
        /// object it only disables the Calculate button.
        /// </summary>
        public void UpdateObject(SegmentedObject segmentedObject)
        {
            if (segmentedObject == null)
            {
                buttonCalcAlarms.Enabled = false;
                return;
            }
            segmentedObject.AssetSpeed = _textBoxSpeed.Value;
            segmentedObject.AssetType = (enAssetType)comboBoxType.SelectedIndex;
            segmentedObject.BearingType = (enBearingType)comboBoxBearingType.SelectedIndex;
            segmentedObject.VibrationCategory = (enVibrationCategory)comboBoxVibCat.SelectedIndex;

            // RMS displays amplitude times 1/sqrt(2), Peak times 1, and any other mode times 2,
            // the peak-to-peak case.
            double displacementConvert;
            if (_appSettingsShared.UnitModeDisplacement == enUnitMode.RMS)
            {
                displacementConvert = 1 / Math.Sqrt(2);
            }
            else if (_appSettingsShared.UnitModeDisplacement == enUnitMode.Peak)
            {
                displacementConvert = 1;
            }
            else
            {
                displacementConvert = 2;
            }

            double velocityConvert;
            if (_appSettingsShared.UnitModeVelocity == enUnitMode.RMS)
            {
                velocityConvert = 1 / Math.Sqrt(2);
            }
            else if (_appSettingsShared.UnitModeVelocity == enUnitMode.Peak)
            {
                velocityConvert = 1;
            }
            else
            {
                velocityConvert = 2;
            }

            // The stored limit is the displayed value divided by the unit factor times the mode
            // factor: metric RMS gives 7.1 / (25.4 × 0.7071), about 7.1 / 17.96 ≈ 0.395.
            double convertMilsToMillimeters = 1;
            if (_appSettingsShared.UnitSystem == enUnitSystem.Metric)
            {
                convertMilsToMillimeters = 25.4;
            }

            segmentedObject.AlarmLimits_SpecDisp.Alert = _textBoxSpecDispAlert.Value / (convertMilsToMillimeters * displacementConvert);
            segmentedObject.AlarmLimits_SpecDisp.Fault = _textBoxSpecDispFault.Value / (convertMilsToMillimeters * displacementConvert);

            segmentedObject.AlarmLimits_SpecVel.Alert = _textBoxSpecVelAlert.Value / (convertMilsToMillimeters * velocityConvert);
            segmentedObject.AlarmLimits_SpecVel.Fault = _textBoxSpecVelFault.Value / (convertMilsToMillimeters * velocityConvert);

            // Waveform limits are divided only by the unit-system factor, matching SetContext,
            // which applies no mode factor to them.
            segmentedObject.AlarmLimits_WfrmDisp.Alert = _textBoxWfrmDispAlert.Value / convertMilsToMillimeters;
            segmentedObject.AlarmLimits_WfrmDisp.Fault = _textBoxWfrmDispFault.Value / convertMilsToMillimeters;

            segmentedObject.AlarmLimits_WfrmVel.Alert = _textBoxWfrmVelAlert.Value / convertMilsToMillimeters;
            segmentedObject.AlarmLimits_WfrmVel.Fault = _textBoxWfrmVelFault.Value / convertMilsToMillimeters;

            // Set whenever this method writes, whether or not any value differs from what the
            // object held before.
            segmentedObject.AlarmThresholdSuggestionState = enAlarmThresholdSuggestionState.Modified;
            buttonCalcAlarms.Enabled = true;
        }

        /// <summary>
        /// Loads an object into the editor and rebuilds the unit captions; with null all inputs are
        /// disabled and their previous contents are left in place.
        /// </summary>
        public void SetContext(SegmentedObject segmentedObject)
        {
            if (segmentedObject == null)
            {
                SetControlState(false);
                return;
            }

            SetControlState(true);
            _textBoxSpeed.Value = segmentedObject.AssetSpeed;
            // Assigning SelectedIndex raises comboBoxType_SelectedIndexChanged, so loading a Pipe
            // object hides the calculation inputs at this point.
            comboBoxType.SelectedIndex = (int)segmentedObject.AssetType;
            comboBoxBearingType.SelectedIndex = (int)segmentedObject.BearingType;
            comboBoxVibCat.SelectedIndex = (int)segmentedObject.VibrationCategory;

            string sUnitLabelDisp, sUnitLabelVel;
            if (_appSettingsShared.UnitSystem == enUnitSystem.English)
            {
                sUnitLabelDisp = MILS;
                sUnitLabelVel = INSEC;
            }
            else
            {
                sUnitLabelDisp = MICRONS;
                sUnitLabelVel = MMSEC;
            }

            // The spectrum captions gain the mode suffix, e.g. "Velocity (in/sec Pk)", while the
            // waveform captions built below carry only the unit.
            labelSpecDisp.Text = DISPLACEMENT + " (" + sUnitLabelDisp + " ";
            double displacementConvert;
            if (_appSettingsShared.UnitModeDisplacement == enUnitMode.RMS)
            {
                labelSpecDisp.Text += RMS + ")";
                displacementConvert = 1 / Math.Sqrt(2);
            }
            else if (_appSettingsShared.UnitModeDisplacement == enUnitMode.Peak)
            {
                labelSpecDisp.Text += PK + ")";
                displacementConvert = 1;
            }
            else
            {
                labelSpecDisp.Text += PKPK + ")";
                displacementConvert = 2;
            }

            labelSpecVel.Text = VELOCITY + " (" + sUnitLabelVel + " ";
            double velocityConvert;
            if (_appSettingsShared.UnitModeVelocity == enUnitMode.RMS)
            {
                labelSpecVel.Text += RMS + ")";
                velocityConvert = 1 / Math.Sqrt(2);
            }
            else if (_appSettingsShared.UnitModeVelocity == enUnitMode.Peak)
            {
                labelSpecVel.Text += PK + ")";
                velocityConvert = 1;
            }
            else
            {
                labelSpecVel.Text += PKPK + ")";
                velocityConvert = 2;
            }

            labelWfrmDisp.Text = DISPLACEMENT + " (" + sUnitLabelDisp + ")";
            labelWfrmVel.Text = VELOCITY + " (" + sUnitLabelVel + ")";

            // Inverse of UpdateObject's scaling: a stored 0.395 in metric RMS shows as 0.395 ×
            // 25.4 × 0.7071 ≈ 7.1, and a stored 1.0 in English peak-to-peak shows as 2.0.
            double convertMillimetersToMils = 1;
            if (_appSettingsShared.UnitSystem == enUnitSystem.Metric)
            {
                convertMillimetersToMils = 25.4;
            }
            
            _textBoxSpecDispAlert.Value = (float)(segmentedObject.AlarmLimits_SpecDisp.Alert * convertMillimetersToMils * displacementConvert);
            _textBoxSpecDispFault.Value = (float)(segmentedObject.AlarmLimits_SpecDisp.Fault * convertMillimetersToMils * displacementConvert);

            _textBoxSpecVelAlert.Value = (float)(segmentedObject.AlarmLimits_SpecVel.Alert * convertMillimetersToMils * velocityConvert);
            _textBoxSpecVelFault.Value = (float)(segmentedObject.AlarmLimits_SpecVel.Fault * convertMillimetersToMils * velocityConvert);

            _textBoxWfrmDispAlert.Value = (float)(segmentedObject.AlarmLimits_WfrmDisp.Alert * convertMillimetersToMils);
            _textBoxWfrmDispFault.Value = (float)(segmentedObject.AlarmLimits_WfrmDisp.Fault * convertMillimetersToMils);

            _textBoxWfrmVelAlert.Value = (float)(segmentedObject.AlarmLimits_WfrmVel.Alert * convertMillimetersToMils);
            _textBoxWfrmVelFault.Value = (float)(segmentedObject.AlarmLimits_WfrmVel.Fault * convertMillimetersToMils);

            buttonCalcAlarms.Enabled = true;
        }

        /// <summary>
        /// Enables or disables every input and the Calculate button together; labels keep their
        /// state, and visibility is handled separately by the asset type handler.
        /// </summary>
        private void SetControlState(bool enabled)
        {
            comboBoxType.Enabled = enabled;
            _textBoxSpeed.Enabled = enabled;
            comboBoxBearingType.Enabled = enabled;
            comboBoxVibCat.Enabled = enabled;
            buttonCalcAlarms.Enabled = enabled;
            _textBoxSpecDispAlert.Enabled = enabled;
            _textBoxSpecDispFault.Enabled = enabled;
            _textBoxSpecVelAlert.Enabled = enabled;
            _textBoxSpecVelFault.Enabled = enabled;
            _textBoxWfrmDispAlert.Enabled = enabled;
            _textBoxWfrmDispFault.Enabled = enabled;
            _textBoxWfrmVelAlert.Enabled = enabled;
            _textBoxWfrmVelFault.Enabled = enabled;
        }

        /// <summary>
        /// Index 2 is Pipe in the designer's item list; for pipes every speed, bearing, category
        /// and limit control is hidden, and only the standards message is shown in their place.
        /// </summary>
        private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool isPipe = (comboBoxType.SelectedIndex == 2);

            //set visible state of controls based on asset type
            labelSpeed.Visible = !isPipe;
            _textBoxSpeed.Visible = !isPipe;

            labelBearingType.Visible = !isPipe;
            comboBoxBearingType.Visible = !isPipe; 

            labelVibCat.Visible = !isPipe;
            comboBoxVibCat.Visible = !isPipe;

            buttonCalcAlarms.Visible = !isPipe;

            labelSpec.Visible = !isPipe;
            labelSpecDisp.Visible = !isPipe;
            labelSpecVel.Visible = !isPipe;
            labelWfrm.Visible = !isPipe;
            labelWfrmDisp.Visible = !isPipe;
            labelWfrmVel.Visible = !isPipe;

            labelSpecAlert.Visible = !isPipe;
            labelSpecFault.Visible = !isPipe;
            labelWfrmAlert.Visible = !isPipe;
            labelWfrmFault.Visible = !isPipe;

            _textBoxSpecDispAlert.Visible = !isPipe;
            _textBoxSpecDispFault.Visible = !isPipe;
            _textBoxSpecVelAlert.Visible = !isPipe;
            _textBoxSpecVelFault.Visible = !isPipe;
            _textBoxWfrmDispAlert.Visible = !isPipe;
            _textBoxWfrmDispFault.Visible = !isPipe;
            _textBoxWfrmVelAlert.Visible = !isPipe;
            _textBoxWfrmVelFault.Visible = !isPipe;

            labelPipingMsg.Visible = isPipe;
        }

    }
}
