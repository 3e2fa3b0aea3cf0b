/*
 * Shows one recorded trigger: its name, type icon and label, local date and time, the trigger
 * waveform, and, for general acceleration and ROI triggers with enough samples, a spectrum
 * computed from that waveform. The single-waveform SetData overload hides the sensor selector and
 * plots its one waveform directly. The list overload keeps one waveform per sensor name, fills the
 * sensor combo box in the same order and hands plotting to DisplayTriggerWaveformData. The combo
 * box's SelectedIndexChanged reruns that method for the chosen sensor. Both paths reuse the
 * waveform plot created in SetData, so SetData must run before any sensor switch, and both set the
 * form height from whether a spectrum is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Calculations;

namespace QUAVIREX.Shared.Controls
{
    ////////////////////////////////////////////////////////////////////////////////
    //
    /////
    ///// \class  class TriggerDataDlg
    /////
    ///// \brief Dialog displays a waveform and spectrum of a trigger waveform.
    /////
    ////////////////////////////////////////////////////////////////////////////////
    public partial class TriggerDataDlg : Form
    {
        #region Class Attributes

        ///////////////////////////////////
        /////   Private Attributes    /////
        ///////////////////////////////////
        /// \name Private Attributes
        /// @{
        private WaveformPlotSimple _wps;
        /// <summary>
        /// Spectrum plot, created only when a spectrum is shown; each display builds a fresh
        /// instance and docks it into panelSpec.
        /// </summary>
        private SpectrumPlotSimple _sps;
        private AppSettingsShared _appSettingsShared;
        private ImageProvider _imageProvider;
        /// <summary>
        /// Filled only by the list overload of SetData; entry i is the waveform for combo box item
        /// i because both are appended together.
        /// </summary>
        List<TriggerWaveform> _triggerWaveformList;
        /// <summary>
        /// Base form height; adding 10 gives 625, the height used when the list path shows a
        /// spectrum.
        /// </summary>
        private const int _height = 615;
        /// <summary>
        /// Set together with panelSpec.Visible to record whether the spectrum panel is currently
        /// shown.
        /// </summary>
        private bool _displaySpec = false;
        private const float MICRON_PER_MIL = 25.4F;
        /// <summary>
        /// Waveforms shorter than this get no spectrum; with 5 samples the spectrum panel is
        /// hidden, with 6 it can be shown.
        /// </summary>
        private const int MinimumTriggerDataLengthForSpectrum = 6;
        /// @}
        #endregion Class Attributes

        #region Constructors
        //////////////////////////////
        /////  Public Constructors /
        //////////////////////////////
        /// \name Public Constructors
        /// @{

        public TriggerDataDlg(AppSettingsShared appSettingsShared)
        {
            //////////////////////////////////////////////////////////////////
            //
            ////
            //// \brief Constructor
            ////
            //////////////////////////////////////////////////////////////////
            InitializeComponent();
            // Supplies the small icon image list used for the trigger type picture.
            _imageProvider = new ImageProvider();
            // Kept for the unit system, unit modes and frequency units that every waveform and
            // spectrum conversion below reads.
            _appSettingsShared = appSettingsShared;
        }

        /// <summary>
        /// Escape closes the dialog and reports the key as handled by returning true; for any other
        /// key this override returns false.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // If Escape is hit, close the dialog.
            bool retVal = false;
            if (keyData == Keys.Escape)
            {
                Close();
                retVal = true;
            }
            return retVal;
        }

        /// @}  // Constructors
        #endregion  //  Constructors

        #region Public Methods

        //////////////////////////////////
        /////   Public Methods       /////
        //////////////////////////////////
        /// \name Public Methods
        /// @{

        public void SetData(DateTime triggerDate, List<TriggerWaveform> triggerWaveformList, TriggerInfo ti)
        {
            panelSensorSelector.Visible = true;
            
            // The handler is detached while the items are rebuilt and index 0 is selected, so
            // those changes do not run DisplayTriggerWaveformData before the list and the waveform
            // plot are ready; the first display is made explicitly at the end of this method.
            comboBoxSensor.SelectedIndexChanged -= comboBoxTrigger_SelectedIndexChanged;
            comboBoxSensor.Items.Clear();
            _triggerWaveformList = new List<TriggerWaveform>();

            // Duplicates by sensor name are dropped and the first waveform per sensor wins; input
            // sensors A, B, A gives items A, B and a list of the first A waveform and B.
            foreach (TriggerWaveform trigWfrms in triggerWaveformList)
            {
                if (!comboBoxSensor.Items.Contains(trigWfrms.SensorName))
                {
                    comboBoxSensor.Items.Add(trigWfrms.SensorName);
                    _triggerWaveformList.Add(trigWfrms);
                }
            }

            // Requires at least one waveform in the input list, since a ComboBox with no items
            // rejects index 0 with an ArgumentOutOfRangeException.
            comboBoxSensor.SelectedIndex = 0;
            comboBoxSensor.SelectedIndexChanged += comboBoxTrigger_SelectedIndexChanged;
            
            // The trigger time is converted to local time and shown as short date, a dash, then
            // short time in the current culture; a value of unspecified kind is treated as UTC by
            // ToLocalTime.
            labelDate.Text = triggerDate.ToLocalTime().ToShortDateString() + " - " + triggerDate.ToLocalTime().ToShortTimeString();


            // Icons are picked by casting enUser2_SmallIL members to indexes into this small,
            // non-large image list.
            ImageList il = _imageProvider.GetImageList(enButtonSize.Small, false);
            // The trigger type picks the type text and icon; any type not matched below falls
            // through to the manual trigger text and icon.
            if (ti.TriggerType == enTriggerTypeDetail.TriggerType4_20)
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_4_20;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.TriggerTypeNumeric16];
            }
            else if (ti.TriggerType == enTriggerTypeDetail.TriggerType0_100_Gen_Accel)
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_Accel;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.TriggerTypeNumeric16];
            }
            else if (ti.TriggerType == enTriggerTypeDetail.TriggerType5_RPM)
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_Tach;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.TriggerTypeNumeric16];
            }
            else if (ti.TriggerType == enTriggerTypeDetail.Alarm_ROI)
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_ROI;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.TriggerTypeROI16];
            }
            else if (ti.TriggerType == enTriggerTypeDetail.TriggerType2_Timer)
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_Timer;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.TriggerTimer16];
            }
            else if (ti.TriggerType == enTriggerTypeDetail.TriggerType11_Complex)
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_Complex;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.TriggerComplex16];
                this.Height = _height + 10;
            }
            else if (ti.TriggerType == enTriggerTypeDetail.TriggerType13_Edge)
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_Edge;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.S_INSP_EDGE_DOWN16];

            }
            else
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_Manual;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.S_INSP_BTN_CAP_NO_CONTACT_16];
            }

            this.labelName.Text = ti.TriggerName;

            // The waveform plot must exist before DisplayTriggerWaveformData runs, because that
            // method draws into _wps without creating it.
            _wps = new WaveformPlotSimple();
            _wps.Dock = DockStyle.Fill;
            this.panelWfrm.Controls.Add(_wps);



            // The first sensor is shown initially, matching the combo box selection of index 0.
            DisplayTriggerWaveformData(0);
        }


        public void SetData(DateTime triggerDate, TriggerWaveform tw, TriggerInfo ti)
        {
            // The single-waveform path hides the sensor selector and leaves _triggerWaveformList
            // untouched, so the combo box handler has nothing to act on here.
            panelSensorSelector.Visible = false;

            labelDate.Text = triggerDate.ToLocalTime().ToShortDateString() + " - " + triggerDate.ToLocalTime().ToShortTimeString();

            ImageList il = _imageProvider.GetImageList(enButtonSize.Small, false);
            if (ti.TriggerType == enTriggerTypeDetail.TriggerType4_20)
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_4_20;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.TriggerTypeNumeric16];
            }
            else if (ti.TriggerType == enTriggerTypeDetail.TriggerType0_100_Gen_Accel)
            {
                // A general acceleration trigger whose waveform is stored in dynamic units gets
                // the general dynamic label instead of the acceleration label.
                labelType.Text = tw.AmpUnits == enAmplitudeUnits.Dynamic ? QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_General_Dynamic :
                                                                         QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_Accel;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.TriggerTypeNumeric16];
            }
            else if (ti.TriggerType == enTriggerTypeDetail.TriggerType5_RPM)
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_Tach;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.TriggerTypeNumeric16];
            }
            else if (ti.TriggerType == enTriggerTypeDetail.Alarm_ROI)
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_ROI;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.TriggerTypeROI16];
            }
            else if (ti.TriggerType == enTriggerTypeDetail.TriggerType2_Timer)
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_Timer;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.TriggerTimer16];
            }
            else if (ti.TriggerType == enTriggerTypeDetail.TriggerType11_Complex)
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_Complex;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.TriggerComplex16];
                this.Height = _height + 10;
            }
            else if (ti.TriggerType == enTriggerTypeDetail.TriggerType13_Edge)
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_Edge;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.S_INSP_EDGE_DOWN16];

            }
            else
            {
                labelType.Text = QUAVIREX.Shared.Controls.Properties.Resources.ID_Trigger_Manual;
                pictureBoxItem.Image = il.Images[(int)enUser2_SmallIL.S_INSP_BTN_CAP_NO_CONTACT_16];
            }

            this.labelName.Text = ti.TriggerName;

            _wps = new WaveformPlotSimple();
            _wps.Dock = DockStyle.Fill;
            this.panelWfrm.Controls.Add(_wps);

            // Only base unit and g waveforms stay bipolar; RPM and other unit waveforms are
            // plotted as unipolar.
            bool isBiPolar = true;
            string yAxis;
            bool adjustDCPosition = false;
            float[] displayWaveform;
            QUAVIREX.Common.AmpDisplayUnit ampDispUnit;

            // Base unit waveforms are converted for display in the configured unit system,
            // labelled as displacement with the matching unit string, and have their DC offset
            // adjusted afterwards.
            if (tw.AmpUnits == enAmplitudeUnits.BaseUnit) // Need to convert displacement 
            {
                displayWaveform = WaveformHelper.ConvertWfrmForDisplay(tw.TriggerData, tw.DeltaTime, enAmplitudeUnits.BaseUnit, enAmplitudeUnits.BaseUnit, _appSettingsShared.UnitSystem, false, out ampDispUnit);
                yAxis = WaveformHelper.WfrmBaseUnitString(enAmplitudeUnits.BaseUnit, _appSettingsShared.UnitSystem, tw.UnitString);
                yAxis = "Disp (" + yAxis + ")";
                adjustDCPosition = true;
            }
            else
            {
                // Non-base-unit data is plotted from the waveform's own array, with the axis label
                // chosen by amplitude unit.
                displayWaveform = tw.TriggerData;
                if (tw.AmpUnits == enAmplitudeUnits.Gs)
                {
                    yAxis = "Acceleration (g's)";
                }
                else if (tw.AmpUnits == enAmplitudeUnits.Extended)
                {
                    yAxis = "Amplitude (RPM)";
                    isBiPolar = false;
                }
                else
                {
                    yAxis = "Amplitude (" + tw.UnitString + ")";
                    isBiPolar = false;
                }
            }

            if (adjustDCPosition)
            {
                // The DC adjustment is applied to the array about to be plotted, after conversion,
                // so the plot shows the adjusted values.
                DisplacementCalcs.AdjustDC(displayWaveform);
            }

            this._wps.DisplayData(displayWaveform, tw.DeltaTime, yAxis, isBiPolar);

            // Same threshold as MinimumTriggerDataLengthForSpectrum, written as a literal here.
            if (tw.TriggerData.Length >= 6)
            {
                // Only general acceleration and ROI triggers get a spectrum, decided here by the
                // TriggerInfo type; every other type hides the spectrum panel.
                if (ti.TriggerType == enTriggerTypeDetail.TriggerType0_100_Gen_Accel || ti.TriggerType == enTriggerTypeDetail.Alarm_ROI)
                {
                    // The spectrum conversion receives three unit modes in this order: the
                    // displacement mode from settings, micro for English units or milli otherwise,
                    // then the acceleration mode from settings.
                    enUnitMode accelDisplayMode = _appSettingsShared.UnitSystem == enUnitSystem.English ? enUnitMode.Micro : enUnitMode.Milli;
                    enUnitMode[] dispModeArray = { _appSettingsShared.UnitModeDisplacement, accelDisplayMode, _appSettingsShared.UnitModeAcceleration };
                    float[] displaySpectrum;
                    float deltaFreq;

                    QUAVIREX.Common.AmpDisplayUnit ampDisplayUnit;
                    QUAVIREX.Common.AmpDisplayUnit accelDisplayUnit;

                    if (ti.TriggerType == enTriggerTypeDetail.Alarm_ROI)
                    {
                        // Bin spacing is one over the record length; 1000 samples at 0.001 s apart
                        // span 1 s, giving 1 Hz per bin.
                        deltaFreq = (float)(1.0 / (tw.DeltaTime * tw.TriggerData.Length));
                        // Note that Trigger Waveform for ROI sensors are in displacement units
                        displaySpectrum = SpectrumHelper.ConvertSpecForDisplay(WaveformHelper.GetSpectrum(tw.TriggerData), deltaFreq, dispModeArray, enAmplitudeUnits.BaseUnit, enAmplitudeUnits.Peak,
                                                                                _appSettingsShared.UnitSystem, false, out ampDisplayUnit);
                        // The ROI spectrum is converted from base units to peak amplitude and
                        // labelled with the matching peak unit string.
                        yAxis = SpectrumHelper.SpecAmplUnitString(enAmplitudeUnits.Peak, _appSettingsShared.UnitSystem, dispModeArray, true, tw.UnitString);
                    }
                    else // Not an ROI, spec is acceleration
                    {
                        deltaFreq = (float)(1.0 / (tw.DeltaTime * tw.TriggerData.Length));
                        // g data is converted to a peak spectrum through the shared helper; other
                        // units use the raw spectrum and a label built from the waveform's unit
                        // string with a Pk suffix.
                        if (tw.AmpUnits == enAmplitudeUnits.Gs)
                        {
                            displaySpectrum = SpectrumHelper.ConvertSpecForDisplay(WaveformHelper.GetSpectrum(tw.TriggerData), deltaFreq, dispModeArray, enAmplitudeUnits.Gs, enAmplitudeUnits.Peak,
                                                                                    _appSettingsShared.UnitSystem, false, out accelDisplayUnit);
                            yAxis = SpectrumHelper.SpecAmplUnitString(enAmplitudeUnits.Peak, _appSettingsShared.UnitSystem, dispModeArray, true, tw.UnitString);
                        }
                        else
                        {
                            displaySpectrum = WaveformHelper.GetSpectrum(tw.TriggerData, true);
                            yAxis = "Amplitude (" + tw.UnitString + " Pk)";
                        }
                    }

                    // A new spectrum plot is docked into panelSpec and the form grows to 590 to
                    // make room for it.
                    _sps = new SpectrumPlotSimple();
                    _sps.Dock = DockStyle.Fill;
                    this.panelSpec.Controls.Add(_sps);
                    _sps.DisplayData(displaySpectrum, deltaFreq, yAxis, _appSettingsShared.FrequencyUnits);
                    this._displaySpec = true;
                    this.panelSpec.Visible = true;
                    this.Height = 590;
                }
                else
                {
                    this._displaySpec = false;
                    panelSpec.Visible = false;
                    // Without a spectrum the form shrinks to 395 so only the title, properties and
                    // waveform areas remain.
                    this.Height = 395;
                }
            }
            else
            {
                this._displaySpec = false;
                this.panelSpec.Visible = false;
                this.Height = 395;
            }
        }

        /// @}  // Public Methods
        #endregion  //  Public Methods

        #region Private Methods

        private void TriggerDataDlg_Resize(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The OK button row is shown only when the dialog was opened with ShowDialog; a modeless
        /// dialog has no OK button.
        /// </summary>
        private void TriggerDataDlg_Load(object sender, EventArgs e)
        {
            this.panelBottom.Visible = this.Modal;
        }

        private void On_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key is swallowed so it cannot clear the sensor combo box text.
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
            }
        }

        private void On_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Every key press is marked handled, so typing never edits the combo box text and the
            // sensor can only be changed from the list.
            e.Handled = true;
        }

        #endregion

        private void comboBoxTrigger_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected index addresses _triggerWaveformList directly, relying on the item and
            // list order built in SetData.
            DisplayTriggerWaveformData(comboBoxSensor.SelectedIndex);
        }

        /// <summary>
        /// Plots the waveform at index, rebuilds or hides the spectrum panel, and resizes the form;
        /// it reads _wps, so SetData must have created the plot first.
        /// </summary>
        private void DisplayTriggerWaveformData(int index)
        {
            bool isBiPolar = true;
            string yAxis;
            bool adjustDCPosition = false;
            float[] displayWaveform;
            QUAVIREX.Common.AmpDisplayUnit ampDispUnit;

            // Base unit waveforms are converted and labelled as displacement, with the DC
            // adjustment requested for after the null check.
            if (_triggerWaveformList[index].AmpUnits == enAmplitudeUnits.BaseUnit) // Need to convert displacement 
            {
                displayWaveform = WaveformHelper.ConvertWfrmForDisplay(_triggerWaveformList[index].TriggerData, _triggerWaveformList[index].DeltaTime, enAmplitudeUnits.BaseUnit, enAmplitudeUnits.BaseUnit, _appSettingsShared.UnitSystem, false, out ampDispUnit);
                yAxis = WaveformHelper.WfrmBaseUnitString(enAmplitudeUnits.BaseUnit, _appSettingsShared.UnitSystem, _triggerWaveformList[index].UnitString);
                yAxis = "Disp (" + yAxis + ")";
                adjustDCPosition = true;
            }
            else
            {
                displayWaveform = _triggerWaveformList[index].TriggerData;
                if (_triggerWaveformList[index].AmpUnits == enAmplitudeUnits.Gs)
                {
                    yAxis = "Acceleration (g's)";
                }
                else if (_triggerWaveformList[index].AmpUnits == enAmplitudeUnits.Extended)
                {
                    yAxis = "Amplitude (RPM)";
                    isBiPolar = false;
                }
                else
                {
                    yAxis = "Amplitude (" + _triggerWaveformList[index].UnitString + ")";
                    isBiPolar = false;
                }
            }

            // A waveform with no data clears the plot instead of leaving the previous sensor's
            // trace on screen.
            if (displayWaveform != null)
            {
                if (adjustDCPosition)
                {
                    DisplacementCalcs.AdjustDC(displayWaveform);
                }

                this._wps.DisplayData(displayWaveform, _triggerWaveformList[index].DeltaTime, yAxis, isBiPolar);
            }
            else
            {
                this._wps.ClearData();
            }

            // Null data or fewer than the minimum samples hides the spectrum, so the length is
            // checked only after the null test.
            if (_triggerWaveformList[index].TriggerData != null && _triggerWaveformList[index].TriggerData.Length >= MinimumTriggerDataLengthForSpectrum)
            {
                // Here the spectrum decision uses each waveform's own trigger type, so sensors in
                // one list can differ in whether a spectrum appears.
                if (_triggerWaveformList[index].TriggerType == enTriggerTypeDetail.TriggerType0_100_Gen_Accel || _triggerWaveformList[index].TriggerType == enTriggerTypeDetail.Alarm_ROI)
                {
                    enUnitMode accelDisplayMode = _appSettingsShared.UnitSystem == enUnitSystem.English ? enUnitMode.Micro : enUnitMode.Milli;
                    enUnitMode[] dispModeArray = { _appSettingsShared.UnitModeDisplacement, accelDisplayMode, _appSettingsShared.UnitModeAcceleration };
                    float[] displaySpectrum;
                    float deltaFreq;

                    QUAVIREX.Common.AmpDisplayUnit ampDisplayUnit;
                    QUAVIREX.Common.AmpDisplayUnit accelDisplayUnit;

                    if (_triggerWaveformList[index].TriggerType == enTriggerTypeDetail.Alarm_ROI)
                    {
                        // Same bin spacing as the single-waveform path: one over sample spacing
                        // times sample count.
                        deltaFreq = (float)(1.0 / (_triggerWaveformList[index].DeltaTime * _triggerWaveformList[index].TriggerData.Length));
                        // Note that Trigger Waveform for ROI sensors are in displacement units
                        displaySpectrum = SpectrumHelper.ConvertSpecForDisplay(WaveformHelper.GetSpectrum(_triggerWaveformList[index].TriggerData), deltaFreq, dispModeArray, enAmplitudeUnits.BaseUnit, enAmplitudeUnits.Peak,
                                                                                _appSettingsShared.UnitSystem, false, out ampDisplayUnit);
                        yAxis = SpectrumHelper.SpecAmplUnitString(enAmplitudeUnits.Peak, _appSettingsShared.UnitSystem, dispModeArray, true, _triggerWaveformList[index].UnitString);
                    }
                    else // Not an ROI, spec is acceleration
                    {
                        deltaFreq = (float)(1.0 / (_triggerWaveformList[index].DeltaTime * _triggerWaveformList[index].TriggerData.Length));
                        if (_triggerWaveformList[index].AmpUnits == enAmplitudeUnits.Gs)
                        {
                            displaySpectrum = SpectrumHelper.ConvertSpecForDisplay(WaveformHelper.GetSpectrum(_triggerWaveformList[index].TriggerData), deltaFreq, dispModeArray, enAmplitudeUnits.Gs, enAmplitudeUnits.Peak,
                                                                                    _appSettingsShared.UnitSystem, false, out accelDisplayUnit);
                            yAxis = SpectrumHelper.SpecAmplUnitString(enAmplitudeUnits.Peak, _appSettingsShared.UnitSystem, dispModeArray, true, _triggerWaveformList[index].UnitString);
                        }
                        else
                        {
                            displaySpectrum = WaveformHelper.GetSpectrum(_triggerWaveformList[index].TriggerData, true);
                            yAxis = "Amplitude (" + _triggerWaveformList[index].UnitString + " Pk)";
                        }
                    }

                    _sps = new SpectrumPlotSimple();
                    _sps.Dock = DockStyle.Fill;
                    // The previous spectrum plot is removed before the new one is added, so
                    // switching sensors replaces the spectrum rather than stacking plots.
                    this.panelSpec.Controls.Clear();
                    this.panelSpec.Controls.Add(_sps);
                    _sps.DisplayData(displaySpectrum, deltaFreq, yAxis, _appSettingsShared.FrequencyUnits);
                    this._displaySpec = true;
                    this.panelSpec.Visible = true;
                    // Height with a spectrum is _height plus 10, which is 625.
                    this.Height = _height + 10;
                }
                else
                {
                    this._displaySpec = false;
                    panelSpec.Visible = false;
                    // Height without a spectrum follows the panel heights; with the designer sizes
                    // it is 45 + 26 + 241 + 40 + 80 = 432.
                    this.Height = this.panelTitleInner.Height + this.panelProperties.Height + this.panelWfrm.Height + this.panelBottom.Height + 80;
                }
            }
            else
            {
                this._displaySpec = false;
                this.panelSpec.Visible = false;
                // Same height rule as the non-spectrum trigger case, used when the data is missing
                // or too short.
                this.Height = this.panelTitleInner.Height + this.panelProperties.Height + this.panelWfrm.Height + this.panelBottom.Height + 80;
            }
        }
    }
}
