using System;
using System.Drawing;
using System.Windows.Forms;

using LorraRex;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Preferences popup of the calibrated motion map: palette, limits, transparency and the
    /// frequency of interest. It works on MotionMapCalculator.Instance and its MotionMapPrefs as
    /// MotionMapPrefsControl_Uncal works on the uncalibrated calculator.
    /// </summary>
    public class MotionMapPrefsControl : Form
    {
        private QUAVIREX_log _logger;
        private enFreqUnits _defFreqUnits;
        private GetRecordingPropertiesDelegate _grpd;
        private MotionMapCalculator _mmc;
        private MotionMapPrefs _prefs;
        private bool _allowSpectra;
        private bool _limitMapFmax;
        private float _mapFmaxLimit;
        private bool _autoSet;

        private ComboBox cmbPalette;
        private CheckBox chkShowFreq;
        private Label lblFreq;
        private FloatTextBox _textBoxFreq;
        private PaletteSlider _sliderMapLimits;
        private ColorSlider _sliderTransparency;
        private Button btnDefRegs;

        public delegate void PrefsChangedHandler(object sender, MotionMapPrefs prefs, bool recalc);
        public event PrefsChangedHandler PrefsChanged;

        public delegate void DefineRegionsHandler(object sender);
        public event DefineRegionsHandler DefineRegions;

        public MotionMapPrefsControl(QUAVIREX_log logger, enFreqUnits defFreqUnits, InitFilterForSpectFreqDelegate ifsfd,
                                     GetRecordingPropertiesDelegate grpd, bool allowSpectra, bool touchUIMode = false)
        {
            _logger = logger;
            _defFreqUnits = defFreqUnits;
            _grpd = grpd;
            _allowSpectra = allowSpectra;

            InitializeComponent(touchUIMode ? 24 : 10);

            _mmc = MotionMapCalculator.Instance;
            _prefs = _mmc.Preferences;
            _prefs.PrefsChanged += _prefs_PrefsChanged;
            _prefs.ExternFreqChange += sender => UpdateControls();
            _sliderMapLimits.SetMotionMapCalculator(_mmc);

            _autoSet = true;
            foreach (MotionMapPalette pal in _mmc.AvailablePalettes)
                cmbPalette.Items.Add(pal.Name);
            cmbPalette.SelectedItem = _prefs.PaletteName;
            _autoSet = false;

            UpdateControls();
        }

        #region Layout

        private void InitializeComponent(int thumbSize)
        {
            Text = "Motion Map";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(230, 300);

            cmbPalette = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(10, 10), Width = 210 };
            cmbPalette.SelectedIndexChanged += cmbPalette_SelectedIndexChanged;

            _sliderMapLimits = new PaletteSlider { Orientation = Orientation.Vertical, Location = new Point(30, 45), Size = new Size(40, 175),
                BarInnerColor = Color.LightGray, BarOuterColor = Color.DarkGray, ThumbPenColor = Color.FromArgb(75, 75, 75), ThumbSize = thumbSize };
            _sliderMapLimits.ValuesChanged += _sliderMapLimits_ValuesChanged;

            _sliderTransparency = new ColorSlider(false) { Orientation = Orientation.Vertical, Location = new Point(150, 45), Size = new Size(40, 175),
                BarInnerColor = Color.LightGray, BarOuterColor = Color.DarkGray, ThumbPenColor = Color.FromArgb(75, 75, 75), ThumbSize = thumbSize,
                Minimum = 1, Maximum = 100 };
            _sliderTransparency.ValueChanged += _sliderTransparency_ValueChanged;

            chkShowFreq = new CheckBox { Text = "Frequency Map", Location = new Point(10, 228), AutoSize = true };
            chkShowFreq.CheckedChanged += chkShowFreq_CheckedChanged;
            lblFreq = new Label { Location = new Point(10, 252), AutoSize = true };
            _textBoxFreq = new FloatTextBox { Location = new Point(150, 250), Width = 70, TextAlign = HorizontalAlignment.Right };
            _textBoxFreq.KeyPress += (s, e) => { if (e.KeyChar == 13) UpdateFrequency(); };
            _textBoxFreq.Leave += (s, e) => UpdateFrequency();

            btnDefRegs = new Button { Text = "Regions...", Location = new Point(10, 274), Width = 210 };
            btnDefRegs.Click += (s, e) => DefineRegions?.Invoke(this);

            Controls.AddRange(new Control[] { cmbPalette, _sliderMapLimits, _sliderTransparency, chkShowFreq, lblFreq, _textBoxFreq, btnDefRegs });
            FormClosing += MotionMapPrefsControl_FormClosing;
        }

        #endregion

        public void LimitMapFmax(bool limit, float fmax = 0)
        {
            _limitMapFmax = limit;
            _mapFmaxLimit = fmax;
        }

        public bool AllowSpectra
        {
            get { return _allowSpectra; }
            set
            {
                if (_allowSpectra != value)
                {
                    _allowSpectra = value;
                    UpdateControls();
                }
            }
        }

        public enFreqUnits DefaultFrequencyUnits
        {
            get { return _defFreqUnits; }
            set
            {
                _defFreqUnits = value;
                UpdateControls();
            }
        }

        /// <summary>
        /// Display units per Hz of the frequency box: 1 for Hz, 60 for CPM.
        /// </summary>
        private float FreqScale
        {
            get { return _defFreqUnits == enFreqUnits.Hertz ? 1f : 60f; }
        }

        public void Reset()
        {
            _textBoxFreq.Text = string.Empty;
        }

        public void ResetForRecording(ImageAccess.RecordingProperties recProps)
        {
            // Changes are accumulated while the controls are reset, then released together.
            _prefs.AccumulateChanges = true;
            // Without spectra only a frequency map can be chosen.
            if (!_allowSpectra && _prefs.MapMode != enMotMapMode.Frequency)
                _prefs.MapMode = enMotMapMode.Frequency;
            _prefs.AccumulateChanges = false;
            UpdateControls();
        }

        public void RefreshUI()
        {
            UpdateControls();
        }

        public bool IsRegionDefined
        {
            get { return _mmc.RegionDefined; }
        }

        public void OnRegionChanged(byte[] regMask)
        {
            _mmc.UpdateRegionMask(regMask);
            UpdateControls();
        }

        /// <summary>
        /// Re-applies the current preferences without a recalculation.
        /// </summary>
        public void ForcePrefsChanged()
        {
            PrefsChanged?.Invoke(this, _prefs, false);
        }

        /// <summary>
        /// Re-applies the current map mode with a recalculation (when a basis exists to calculate from).
        /// </summary>
        public void ForceModeSwitch()
        {
            PrefsChanged?.Invoke(this, _prefs, _mmc.HaveBasis);
        }

        private void UpdateControls()
        {
            _autoSet = true;

            if (_prefs.MapMode == enMotMapMode.Frequency && _prefs.Frequency <= 0)
                _mmc.SetDefaultFrequency();

            _sliderMapLimits.ShowLowThumb = !_mmc.Palette.IsThreshold;
            _sliderMapLimits.SliderValueLow = _prefs.LowLimit;
            _sliderMapLimits.SliderValueHigh = _prefs.HighLimit;
            _sliderTransparency.Visible = _prefs.ShowTransparency;
            _sliderTransparency.Value = _prefs.Transparency;

            chkShowFreq.Visible = _allowSpectra;
            chkShowFreq.Checked = _prefs.MapMode == enMotMapMode.Frequency;
            lblFreq.Text = "Frequency (" + (_defFreqUnits == enFreqUnits.Hertz ? "Hz" : "CPM") + "):";
            lblFreq.Visible = chkShowFreq.Checked;
            _textBoxFreq.Visible = chkShowFreq.Checked;
            if (_prefs.Frequency < 0)
                _textBoxFreq.Text = string.Empty;
            else
                _textBoxFreq.Value = _prefs.Frequency * FreqScale;

            _autoSet = false;
        }

        private void UpdateFrequency()
        {
            if (_textBoxFreq.Text.Length == 0) return;

            float freq = _textBoxFreq.Value / FreqScale;
            // limit the map to Fmax, if set
            if (_limitMapFmax && freq > _mapFmaxLimit)
                freq = _mapFmaxLimit;
            if (freq > 0)
                _prefs.Frequency = freq;
            UpdateControls();
        }

        private void _prefs_PrefsChanged(object sender, bool recalc)
        {
            UpdateControls();
            // Recalculation is requested only when a basis exists to calculate from.
            PrefsChanged?.Invoke(this, _prefs, recalc && _mmc.HaveBasis);
        }

        private void cmbPalette_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_autoSet || cmbPalette.SelectedItem == null) return;
            _mmc.SetPalette((string)cmbPalette.SelectedItem);
            _prefs.PaletteName = (string)cmbPalette.SelectedItem;
            _mmc.ResetBarBitmaps();
        }

        private void chkShowFreq_CheckedChanged(object sender, EventArgs e)
        {
            if (_autoSet) return;
            _prefs.MapMode = chkShowFreq.Checked ? enMotMapMode.Frequency : enMotMapMode.Full;
        }

        private void _sliderMapLimits_ValuesChanged(object sender, float valueLow, float valueHigh)
        {
            if (!_autoSet)
            {
                _prefs.LowLimit = _sliderMapLimits.SliderValueLow;
                _prefs.HighLimit = _sliderMapLimits.SliderValueHigh;
            }
            _mmc.ResetBarBitmaps();
        }

        private void _sliderTransparency_ValueChanged(object sender, EventArgs e)
        {
            if (_autoSet) return;
            _prefs.Transparency = _sliderTransparency.Value;
        }

        private void MotionMapPrefsControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close only hides the popup so it can be shown again with its state.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
