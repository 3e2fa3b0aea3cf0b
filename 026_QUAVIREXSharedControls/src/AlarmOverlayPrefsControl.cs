/*
 * Shows a small tool window of alarm overlay preferences, with a measurement-type combo, an
 * object-of-interest combo and a vertical transparency slider, all bound to the MotionMapPrefs
 * held by the shared AlarmOverlayCalculator instance. User edits are written straight into those
 * prefs. Calculator and prefs events flow back in and refresh the controls through UpdateControls.
 * The _autoSet flag is raised while code sets control values, so the combo and slider handlers
 * ignore those changes. Prefs change events are passed on to this form's own PrefsChanged
 * subscribers, and a user close only hides the form, so the instance and its subscriptions
 * persist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using LorraRex;

namespace QUAVIREX.Shared.Controls {
    public class AlarmOverlayPrefsControl : Form {
        QUAVIREX_log _logger;
        AlarmOverlayCalculator _aoc;
        MotionMapPrefs _prefs;
        ColorSlider _sliderTransparency;
        GetRecordingPropertiesDelegate _grpd;
        AppSettingsShared _appSettingsShared;
        /// <summary>
        /// True while code, not the user, is setting control values; the slider and combo change
        /// handlers check it first so programmatic updates are not written back into the prefs.
        /// </summary>
        bool _autoSet;
        /// <summary>
        /// Set once the area list has first been filled. UpdateControls only does that after the
        /// calculator reports Initialized; from then on VisibleChanged refills the list each time
        /// the form becomes visible.
        /// </summary>
        bool _uiInitialized = false;
        SegmentedObjectManager _som;
        /// <summary>
        /// Latched by the segmented-object edit event and cleared on the next show, after the area
        /// selection has been reset to the first entry.
        /// </summary>
        bool _objectEdited = false;
        string _activeArea = null;

        /// <summary>
        /// Shared by the slider's context-menu provider and cleared by PrepMenuRtClk before each
        /// use.
        /// </summary>
        private ContextMenu _mnuRightClick = new ContextMenu();

        /// <summary>
        /// The recalc flag raised to subscribers is true only when the prefs asked for it and the
        /// calculator also has a basis.
        /// </summary>
        public delegate void PrefsChangedHandler(object sender, MotionMapPrefs prefs, bool recalc);
        public event PrefsChangedHandler PrefsChanged;

        public delegate void DefineRegionsHandler(object sender);
        public event DefineRegionsHandler DefineRegions;

        /// <summary>
        /// The designer panel only reserves room: the ColorSlider takes its size, location and tab
        /// index, and the panel is then removed from Controls. touchUIMode only changes the thumb
        /// size here. The calculator is connected last because connecting it writes to the combo
        /// and the slider.
        /// </summary>
        public AlarmOverlayPrefsControl(QUAVIREX_log logger, GetRecordingPropertiesDelegate grpd, AppSettingsShared appSettingsShared, bool touchUIMode = false)
        {
            InitializeComponent();
            _logger = logger;
            _grpd = grpd;
            _appSettingsShared = appSettingsShared;

            // slider....
            _sliderTransparency = new ColorSlider(false);
            _sliderTransparency.Orientation = Orientation.Vertical;
            _sliderTransparency.BarInnerColor = Color.LightGray;
            _sliderTransparency.BarOuterColor = Color.DarkGray;
            _sliderTransparency.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            _sliderTransparency.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
            _sliderTransparency.ThumbPenColor = Color.FromArgb(75, 75, 75);
            _sliderTransparency.ThumbSize = touchUIMode ? 24 : 10;
            // The slider value is copied as is into _prefs.Transparency, so a value set from this
            // slider lies between 1 and 100.
            _sliderTransparency.Minimum = 1;
            _sliderTransparency.Maximum = 100;
            _sliderTransparency.OnlyAnnounceMouseUp = true;
            _sliderTransparency.ValueChanged += _sliderTransparency_ValueChanged;
            _sliderTransparency.Visible = true;
            _sliderTransparency.TabStop = true;
            _sliderTransparency.TabIndex = pnlTransparencySlider.TabIndex;
            _sliderTransparency.SetContextMenuProvider(ShowContextMenu);
            _sliderTransparency.Size = pnlTransparencySlider.Size;
            _sliderTransparency.Location = pnlTransparencySlider.Location;
            this.Controls.Remove(pnlTransparencySlider);
            this.Controls.Add(_sliderTransparency);

            ConnectAlarmOverlayCalculator();
        }

        /// <summary>
        /// Subscribes to the singleton calculator's events and to its current prefs, then loads the
        /// prefs' type and transparency into the controls under _autoSet. If Preferences is null,
        /// nothing is bound to prefs and UpdateControls returns at once, but the spectrum check
        /// below still runs. The constructor is the only caller, so each form subscribes once.
        /// </summary>
        void ConnectAlarmOverlayCalculator()
        {
            _aoc = AlarmOverlayCalculator.Instance;

            _aoc.PrefsChanged += new AlarmOverlayCalculator.AlarmOverlayPrefsChangedHandler(_aoc_PrefsChanged);
            _aoc.MapChanged += new AlarmOverlayCalculator.ChangeHandler(_aoc_MapChanged);
            _aoc.SettingsChanged += new AlarmOverlayCalculator.ChangeHandler(_aoc_SettingsChanged);

            _prefs = _aoc.Preferences;

            _autoSet = true;

            if (_prefs != null)
            {
                cmbParameterType.SelectedItem = _prefs.AlarmEvalParamTypeString;
                _prefs.PrefsChanged += new MotionMapPrefs.PrefsChangedHandler(_prefs_PrefsChanged);
                _prefs.ExternFreqChange += new MotionMapPrefs.ExternFreqChangeHandler(_prefs_ExternFreqChange);
                _sliderTransparency.Value = _prefs.Transparency;
            }

            _autoSet = false;

            UpdateControls();

            // Runs the spectrum check once at start, so a real recording without a basis or
            // spectrum has its frequency cleared straight away.
            _aoc_SpectChanged(null);
        }

        void _aoc_SettingsChanged(object sender)
        {
            _aoc_SpectChanged(null);
        }

        void _aoc_MapChanged(object sender)
        {
            UpdateControls();
        }

        /// <summary>
        /// Ignores prefs changes until the calculator has a basis. After that it re-syncs the
        /// measurement-type combo with the prefs type string, but only when a spectrum exists, and
        /// then refreshes.
        /// </summary>
        void _aoc_PrefsChanged(object sender, bool recalc)
        {
            if (_aoc == null)
                return;

            if (!_aoc.HaveBasis)
                return;

            if ((_aoc.SpectrumLength > 0) && ((string)cmbParameterType.SelectedItem != _prefs.AlarmEvalParamTypeString))
            {
                _autoSet = true;
                cmbParameterType.SelectedItem = _prefs.AlarmEvalParamTypeString;
                _autoSet = false;
            }

            UpdateControls();
        }

        public void Reset()
        {
        }

        public void ResetForRecording(ImageAccess.RecordingProperties recProps)
        {
        }

        void _prefs_ExternFreqChange(object sender)
        {
            UpdateControls();
        }

        /// <summary>
        /// Called on settings changes, on first show, and after the user changes the measurement
        /// type or area. Without a basis or spectrum, and for a recording that is not fabricated,
        /// it sets prefs.Frequency to -1. Otherwise it brings the combo in line with the prefs type
        /// string under _autoSet. Both paths end in a refresh.
        /// </summary>
        void _aoc_SpectChanged(object sender)
        {
            if (_aoc == null)
                return;

            if ((!_aoc.HaveBasis) 
                || (_aoc.SpectrumLength <= 0))
            {
                // The recording-properties delegate is invoked on every pass through this branch,
                // so it must not be null by then.
                ImageAccess.RecordingProperties rp = _grpd();
                if (rp != null && !rp.IsFabricated && _prefs != null)
                    _prefs.Frequency = -1;
            }
            else
            {
                if (!_aoc.HaveBasis)
                    throw new Exception("No Basis defined!");

                if ((string)cmbParameterType.SelectedItem != _prefs.AlarmEvalParamTypeString)
                {
                    _autoSet = true;
                    cmbParameterType.SelectedItem = _prefs.AlarmEvalParamTypeString;
                    _autoSet = false;
                }
            }

            UpdateControls();
        }

        /// <summary>
        /// Relays prefs changes to this form's subscribers. It dereferences _aoc, which
        /// ConnectAlarmOverlayCalculator sets before it subscribes to the prefs.
        /// </summary>
        void _prefs_PrefsChanged(object sender, bool recalc)
        {
            if (PrefsChanged != null)
                PrefsChanged(this, _prefs, recalc && _aoc.HaveBasis);
        }

        /// <summary>
        /// Skipped under _autoSet, so loading the prefs' own transparency into the slider does not
        /// write it back.
        /// </summary>
        void _sliderTransparency_ValueChanged(object sender, EventArgs e)
        {
            if (_autoSet)
                return;

            _prefs.Transparency = _sliderTransparency.Value;
        }

        /// <summary>
        /// A user close is cancelled and turned into Hide, so the form can be shown again with its
        /// state and subscriptions intact. An application exit, and any other close reason,
        /// proceeds normally.
        /// </summary>
        private void AlarmOverlayPrefsControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.ApplicationExitCall)
                return;

            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
                return;
            }
        }

        /// <summary>
        /// Central refresh. With _autoSet raised it rebuilds the measurement-type list and shows or
        /// hides both transparency controls together. It then rebuilds the context menu and fills
        /// the area list, but only the first time the calculator reports Initialized.
        /// </summary>
        void UpdateControls()
        {
            if (_prefs == null)
                return;

            _autoSet = true;

            UpdateParamTypeOptions();

            lblTransparency.Visible = _prefs.ShowTransparency;
            _sliderTransparency.Visible = _prefs.ShowTransparency;

            _autoSet = false;

            PrepMenuRtClk();

            if (!_uiInitialized && _aoc.Initialized)
            {
                UpdateAreaOptions();
                _uiInitialized = true;
            }
        }

        /// <summary>
        /// Replaces whatever items the combo holds with the four MotionMapPrefs constants and keeps
        /// the previous selection if it is still in the list. Otherwise it falls back to index 0,
        /// so a null or empty previous selection ends on the first constant. Clearing the items
        /// fires the selection handler, which the caller's _autoSet suppresses.
        /// </summary>
        void UpdateParamTypeOptions()
        {
            string sel = (string)cmbParameterType.SelectedItem;
            cmbParameterType.Items.Clear();
            cmbParameterType.Items.Add(MotionMapPrefs.ALARM_EVAL_TYPE_ALL);
            cmbParameterType.Items.Add(MotionMapPrefs.ALARM_EVAL_TYPE_SPEC_OVERALL);
            cmbParameterType.Items.Add(MotionMapPrefs.ALARM_EVAL_TYPE_WFRM_MAX_PK);
            cmbParameterType.Items.Add(MotionMapPrefs.ALARM_EVAL_TYPE_PIPING_EI3160);
            if ((sel != null) && (sel.Length > 0) && cmbParameterType.Items.Contains(sel))
                cmbParameterType.SelectedItem = sel;
            else
                cmbParameterType.SelectedIndex = 0;
        }

        /// <summary>
        /// Binds to the segmented-object manager on first use and subscribes to its edit event only
        /// that once. The list starts with All Objects at index 0, followed only by objects that
        /// have alarms in the current spectrum and waveform units.
        /// </summary>
        void UpdateAreaOptions()
        {
            if (_som == null)
            {
                _som = SegmentedObjectManager.Instance;
                _som.SegmentedObjectEditActive += _som_SegmentedObjectEditActive;
            }

            if (cmbArea != null)
            {
                cmbArea.Items.Clear();
                cmbArea.SelectedIndex = -1;
                string all = "All Objects";
                cmbArea.Items.Add(all);
                foreach (SegmentedObject so in _som.SegmentedObjects)
                    if (SegmentedObjectManager.Instance.AlarmsPresentForObject(so, _appSettingsShared.UnitsSpectrum, _appSettingsShared.UnitsWaveform))
                        cmbArea.Items.Add(so.Name);

                // Restores the saved area by name; an object that no longer has alarms is not in
                // the list, so this cannot select it.
                if (!string.IsNullOrEmpty(_prefs.ActiveArea))
                    cmbArea.SelectedItem = _prefs.ActiveArea;

                // Whether nothing matched or the first entry is selected, the selection ends on
                // All Objects.
                if (cmbArea.SelectedIndex <= 0)
                    cmbArea.SelectedIndex = 0;
            }
        }

        private void _som_SegmentedObjectEditActive(object sender, bool active)
        {
            if (active)
                _objectEdited = true;
        }

        /// <summary>
        /// Context-menu provider for the slider. The menu is attached only if PrepMenuRtClk leaves
        /// items in it, and the base version only clears it, so entries must come from an override.
        /// </summary>
        void ShowContextMenu(object Sender)
        {
            PrepMenuRtClk();
            if (_mnuRightClick.MenuItems.Count > 0)
                ((Control)Sender).ContextMenu = _mnuRightClick;
        }

        /// <summary>
        /// Virtual so a derived form can add its own entries after the base call clears the menu.
        /// </summary>
        protected virtual void PrepMenuRtClk()
        {
            _mnuRightClick.MenuItems.Clear();
        }


        private void OnRecalcClick(object sender, EventArgs e)
        {
            // force a recalc...
            _aoc.ForceAlarmOverlayRecalculation();
            UpdateControls();
        }

        private void OnTransparencyClick(object sender, EventArgs e)
        {
            _prefs.ShowTransparency = !_prefs.ShowTransparency;
            UpdateControls();
        }
        /// <summary>
        /// Shown fires only on first display, so later displays are handled by VisibleChanged
        /// instead.
        /// </summary>
        private void AlarmOverlayPrefsControl_Shown(object sender, EventArgs e)
        {
            UpdateControls();
            _aoc_SpectChanged(null);
        }

        /// <summary>
        /// Writes to the prefs only for a user change that differs from the current type, then
        /// re-runs the spectrum check so the combo and frequency stay consistent.
        /// </summary>
        private void cmbMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_autoSet)
            {
                if (_prefs.AlarmEvalParamType != _prefs.AlarmEvalParamTypeFromString((string)cmbParameterType.SelectedItem))
                {
                    _prefs.AlarmEvalParamType = _prefs.AlarmEvalParamTypeFromString((string)cmbParameterType.SelectedItem);
                    _aoc_SpectChanged(null);
                }
            }
        }

        /// <summary>
        /// On show, refills the area list once it has first been filled, and after an object edit
        /// resets the selection to All Objects. On hide, returns focus to the owner form if there
        /// is one.
        /// </summary>
        private void AlarmOverlayPrefsControl_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                if (_uiInitialized)
                    UpdateAreaOptions();

                if (_objectEdited)
                {
                    // Runs with _autoSet false, so the area handler stores the first entry in the
                    // prefs and re-runs the spectrum check if the area changed.
                    cmbArea.SelectedIndex = 0;
                    _objectEdited = false;
                }
            }
            else
                Owner?.Focus();
        }

        /// <summary>
        /// Lets the host request the same refresh that the calculator and prefs events trigger.
        /// </summary>
        public void RefreshUI()
        {
            UpdateControls();
        }

        /// <summary>
        /// Stores the chosen name, including the All Objects entry, as the prefs ActiveArea, and
        /// re-runs the spectrum check only when it actually changed.
        /// </summary>
        private void cmbArea_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_autoSet)
                return;
            if (_prefs.ActiveArea != (string)cmbArea.SelectedItem)
            {
                _prefs.ActiveArea = (string)cmbArea.SelectedItem;
                _aoc_SpectChanged(null);
            }
        }

        /// <summary>
        /// Wired to both combos in the standard layout; swallowing Delete stops the editable text
        /// from being cleared.
        /// </summary>
        private void cmb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                e.Handled = true;
        }

        /// <summary>
        /// KeyPress carries only character keys, so arrow keys, which raise KeyDown without
        /// KeyPress, can still move the selection.
        /// </summary>
        private void cmb_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true; // don't allow keyboard changes
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Used only to give the slider its bounds and tab index; the constructor removes it from
        /// Controls.
        /// </summary>
        private System.Windows.Forms.Panel pnlTransparencySlider;
        private System.Windows.Forms.Label lblTransparency;
        private System.Windows.Forms.Label lblMode;
        private System.Windows.Forms.ComboBox cmbParameterType;
        private System.Windows.Forms.ComboBox cmbArea;
        private System.Windows.Forms.Label lblArea;

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        private void InitializeComponent() {
            this.lblTransparency = new System.Windows.Forms.Label();
            this.pnlTransparencySlider = new System.Windows.Forms.Panel();
            this.lblMode = new System.Windows.Forms.Label();
            this.cmbParameterType = new System.Windows.Forms.ComboBox();
            this.cmbArea = new System.Windows.Forms.ComboBox();
            this.lblArea = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTransparency
            // 
            this.lblTransparency.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblTransparency.Location = new System.Drawing.Point(271, 11);
            this.lblTransparency.Name = "lblTransparency";
            this.lblTransparency.Size = new System.Drawing.Size(74, 13);
            this.lblTransparency.TabIndex = 12;
            this.lblTransparency.Text = "Transparency";
            this.lblTransparency.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlTransparencySlider
            // 
            this.pnlTransparencySlider.Location = new System.Drawing.Point(294, 33);
            this.pnlTransparencySlider.Name = "pnlTransparencySlider";
            this.pnlTransparencySlider.Size = new System.Drawing.Size(22, 134);
            this.pnlTransparencySlider.TabIndex = 3;
            this.pnlTransparencySlider.TabStop = true;
            // 
            // lblMode
            // 
            this.lblMode.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblMode.Location = new System.Drawing.Point(10, 54);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new System.Drawing.Size(131, 19);
            this.lblMode.TabIndex = 13;
            this.lblMode.Text = "Measurement Type:";
            this.lblMode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbParameterType
            // 
            this.cmbParameterType.FormattingEnabled = true;
            this.cmbParameterType.Items.AddRange(new object[] {
            "All Defined",
            "Spectrum Overall",
            "Waveform Max Pk",
            "Piping EI3160"});
            this.cmbParameterType.Location = new System.Drawing.Point(124, 52);
            this.cmbParameterType.Name = "cmbParameterType";
            this.cmbParameterType.Size = new System.Drawing.Size(128, 21);
            this.cmbParameterType.TabIndex = 10;
            this.cmbParameterType.SelectedIndexChanged += new System.EventHandler(this.cmbMode_SelectedIndexChanged);
            this.cmbParameterType.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cmb_KeyDown);
            this.cmbParameterType.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmb_KeyPress);
            // 
            // cmbArea
            // 
            this.cmbArea.FormattingEnabled = true;
            this.cmbArea.Items.AddRange(new object[] {
            "Average",
            "Peak"});
            this.cmbArea.Location = new System.Drawing.Point(124, 16);
            this.cmbArea.Name = "cmbArea";
            this.cmbArea.Size = new System.Drawing.Size(128, 21);
            this.cmbArea.TabIndex = 28;
            this.cmbArea.SelectedIndexChanged += new System.EventHandler(this.cmbArea_SelectedIndexChanged);
            this.cmbArea.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cmb_KeyDown);
            this.cmbArea.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.cmb_KeyPress);
            // 
            // lblArea
            // 
            this.lblArea.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblArea.Location = new System.Drawing.Point(10, 16);
            this.lblArea.Name = "lblArea";
            this.lblArea.Size = new System.Drawing.Size(116, 18);
            this.lblArea.TabIndex = 29;
            this.lblArea.Text = "Object of Interest:";
            this.lblArea.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // AlarmOverlayPrefsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(360, 190);
            this.Controls.Add(this.cmbArea);
            this.Controls.Add(this.lblArea);
            this.Controls.Add(this.cmbParameterType);
            this.Controls.Add(this.lblMode);
            this.Controls.Add(this.lblTransparency);
            this.Controls.Add(this.pnlTransparencySlider);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AlarmOverlayPrefsControl";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Alarm Evaluation";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AlarmOverlayPrefsControl_FormClosing);
            this.Shown += new System.EventHandler(this.AlarmOverlayPrefsControl_Shown);
            this.VisibleChanged += new System.EventHandler(this.AlarmOverlayPrefsControl_VisibleChanged);
            this.ResumeLayout(false);
        }

        private void InitializeComponentTouchUI() {
            this.lblTransparency = new System.Windows.Forms.Label();
            this.pnlTransparencySlider = new System.Windows.Forms.Panel();
            this.lblMode = new System.Windows.Forms.Label();
            this.cmbParameterType = new System.Windows.Forms.ComboBox();
            this.cmbArea = new System.Windows.Forms.ComboBox();
            this.lblArea = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTransparency
            // 
            this.lblTransparency.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblTransparency.Location = new System.Drawing.Point(922, 43);
            this.lblTransparency.Name = "lblTransparency";
            this.lblTransparency.Size = new System.Drawing.Size(125, 33);
            this.lblTransparency.TabIndex = 12;
            this.lblTransparency.Text = "Transparency";
            this.lblTransparency.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlTransparencySlider
            // 
            this.pnlTransparencySlider.Location = new System.Drawing.Point(961, 78);
            this.pnlTransparencySlider.Name = "pnlTransparencySlider";
            this.pnlTransparencySlider.Size = new System.Drawing.Size(42, 356);
            this.pnlTransparencySlider.TabIndex = 3;
            this.pnlTransparencySlider.TabStop = true;
            // 
            // lblMode
            // 
            this.lblMode.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblMode.Location = new System.Drawing.Point(305, 8);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new System.Drawing.Size(109, 34);
            this.lblMode.TabIndex = 13;
            this.lblMode.Text = "Spectrum:";
            this.lblMode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbMode
            // 
            this.cmbParameterType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbParameterType.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.cmbParameterType.FormattingEnabled = true;
            this.cmbParameterType.Items.AddRange(new object[] {
            "Average",
            "Peak"});
            this.cmbParameterType.Location = new System.Drawing.Point(420, 9);
            this.cmbParameterType.Name = "cmbMode";
            this.cmbParameterType.Size = new System.Drawing.Size(109, 33);
            this.cmbParameterType.TabIndex = 10;
            this.cmbParameterType.SelectedIndexChanged += new System.EventHandler(this.cmbMode_SelectedIndexChanged);
            // 
            // cmbArea
            // 
            this.cmbArea.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.cmbArea.FormattingEnabled = true;
            this.cmbArea.Items.AddRange(new object[] {
            "Average",
            "Peak"});
            this.cmbArea.Location = new System.Drawing.Point(68, 8);
            this.cmbArea.Name = "cmbArea";
            this.cmbArea.Size = new System.Drawing.Size(189, 33);
            this.cmbArea.TabIndex = 28;
            this.cmbArea.SelectedIndexChanged += new System.EventHandler(this.cmbArea_SelectedIndexChanged);
            // 
            // lblArea
            // 
            this.lblArea.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblArea.Location = new System.Drawing.Point(1, 9);
            this.lblArea.Name = "lblArea";
            this.lblArea.Size = new System.Drawing.Size(63, 33);
            this.lblArea.TabIndex = 29;
            this.lblArea.Text = "Area:";
            this.lblArea.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AlarmOverlayPrefsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(1203, 526);
            this.Controls.Add(this.cmbArea);
            this.Controls.Add(this.lblArea);
            this.Controls.Add(this.cmbParameterType);
            this.Controls.Add(this.lblMode);
            this.Controls.Add(this.lblTransparency);
            this.Controls.Add(this.pnlTransparencySlider);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AlarmOverlayPrefsControl";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Calibrated Motion Map";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AlarmOverlayPrefsControl_FormClosing);
            this.Shown += new System.EventHandler(this.AlarmOverlayPrefsControl_Shown);
            this.VisibleChanged += new System.EventHandler(this.AlarmOverlayPrefsControl_VisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
