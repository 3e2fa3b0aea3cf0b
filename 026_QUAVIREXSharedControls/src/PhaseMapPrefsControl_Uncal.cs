/*
 * Edits the phase map preferences held by a PhaseMapCalculator_Uncal in a tool-window form, and
 * plots the calculator's active spectrum with a cursor at the frequency of interest. User input
 * from the sliders, combo boxes, color wheel, frequency box, filter-frequency dropdown and plot
 * clicks is written into the calculator. The calculator's PrefsChanged and MapChanged events call
 * back into UpdateControls, which copies the calculator's state into every control. While code is
 * setting controls, the _autoSet flag is raised so that the combo and plot handlers do not write
 * those values back. SetPhaseMapCalculator has to run before any handler that reads _pmc, and a
 * user close only hides the form, with preferences saved on hide and when the owner closes.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using System.Windows.Forms;

using QUAVIREX.Common;
using LorraRex;
using QUAVIREX.Segmentation;

#endregion

namespace QUAVIREX.Shared.Controls
{
    public partial class PhaseMapPrefsControl_Uncal : Form
    {
        private LorraRex.QUAVIREX_log _logger;

        private ContextMenu _mnuRightClick = new ContextMenu();
        /// <summary>
        /// Chooses the plot's X axis display: enFreqUnits.Hz shows Hz and every other value shows
        /// CPM. It is changed through DefaultFrequencyUnits.
        /// </summary>
        private enFreqUnits _defFreqUnits;
        /// <summary>
        /// Holds every preference value the form edits. It stays null until SetPhaseMapCalculator,
        /// and most handlers below dereference it directly.
        /// </summary>
        private PhaseMapCalculator_Uncal _pmc = null;

        /// <summary>
        /// These four controls are built in the constructor rather than in InitializeComponent, and
        /// are either placed inside designer panels or put in place of them.
        /// </summary>
        private ColorSlider _sliderThreshold;
        private ColorSlider _sliderTransparency;
        private FloatTextBox _textBoxFreq;
        private ColorWheel _colorWheel;

        /// <summary>
        /// Takes the place of pnlSpectrum. Its X axis converts between the frequency stored in _pmc
        /// (ScaleValue) and the unit the user sees (UnscaleValue).
        /// </summary>
        private QuavirexPlotXY _plot;
        /// <summary>
        /// Used twice: as the number of leading spectral lines left off the plot, and as the lowest
        /// harmonic cursor count allowed in the plot options.
        /// </summary>
        private const int MIN_LINE = 2;
        /// <summary>
        /// Highest harmonic cursor count passed to the plot options dialog.
        /// </summary>
        private const int MAX_HARM = 50;
        /// <summary>
        /// Holds the applied filters' low cutoffs, rounded and sorted ascending. Index i matches
        /// cmbHdrFreq item i, so a selected index maps straight back to a frequency.
        /// </summary>
        private List<float> _hdrFreqs = new List<float>();

        /// <summary>
        /// Callback that starts filtering from the context menu. When it is null, InitFiltering
        /// does nothing.
        /// </summary>
        private InitFilterForSpectFreqDelegate _ifsfd = null;
        /// <summary>
        /// Callback for the current recording's properties. It is used only to cut the plotted
        /// spectrum of fabricated recordings at Fmax; when null, the full spectrum is plotted.
        /// </summary>
        private GetRecordingPropertiesDelegate _grpd = null;
        /// <summary>
        /// When false, the plot is hidden and its point-select and right-click handlers return at
        /// once.
        /// </summary>
        private bool _allowSpectra = true;
        /// <summary>
        /// Cap applied only to typed frequencies in UpdateFreqFromUI, compared after UnscaleValue,
        /// so _mapFmaxLimit is in the calculator's frequency domain.
        /// </summary>
        private bool _limitMapFmax = false;
        private float _mapFmaxLimit = 0f;

        /// <summary>
        /// Raised by btnDefRegs with this form as sender. A region mask can be handed back through
        /// OnRegionChanged.
        /// </summary>
        public event DefineRegionsHandler DefineRegions;

        public PhaseMapPrefsControl_Uncal(QUAVIREX_log logger, enFreqUnits defFreqUnits,
            InitFilterForSpectFreqDelegate ifsfd, GetRecordingPropertiesDelegate grpd,
            bool allowSpectra, bool touchUIMode = false)
        {
            // Touch mode picks the larger layout and, further down, bigger slider thumbs and a
            // 14.25pt frequency box font.
            if (touchUIMode)
            {
                InitializeComponentTouchUI();
                // These DevExpress settings are static, so they apply to every DevExpress editor
                // in the process, not just this form.
                DevExpress.XtraEditors.WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
                DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.True;
            }
            else
            {
                InitializeComponent();
            }

            _logger = logger;
            _defFreqUnits = defFreqUnits;
            _ifsfd = ifsfd;
            _grpd = grpd;
            _allowSpectra = allowSpectra;

            // The threshold range comes from the calculator's constants. The slider is 6 px
            // shorter than its panel and offset 3 px, which leaves 3 px above and below.
            _sliderThreshold = new ColorSlider(false);
            _sliderThreshold.Location = new Point(0, 3);
            _sliderThreshold.Size = new Size(pnlAmpThreshold.Width, pnlAmpThreshold.Height - 6);
            _sliderThreshold.BarInnerColor = Color.LightGray;
            _sliderThreshold.BarOuterColor = Color.DarkGray;
            _sliderThreshold.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            _sliderThreshold.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
            _sliderThreshold.TabIndex = 11;
            _sliderThreshold.ThumbPenColor = Color.FromArgb(75, 75, 75);
            _sliderThreshold.ThumbSize = touchUIMode ? 24 : 10;
            _sliderThreshold.ValueChanged += new EventHandler(this._sliderThreshold_ValueChanged);
            _sliderThreshold.Minimum = PhaseMapCalculator_Uncal.MinimumThreshold;
            _sliderThreshold.Maximum = PhaseMapCalculator_Uncal.MaximumThreshold;
            this.pnlAmpThreshold.Controls.Add(_sliderThreshold);

            // Transparency runs from 1 to 100 and is otherwise styled like the threshold slider.
            _sliderTransparency = new ColorSlider(false);
            _sliderTransparency.Location = new Point(0, 3);
            _sliderTransparency.Size = new Size(pnlTransparency.Width, pnlTransparency.Height - 6);
            _sliderTransparency.BarInnerColor = Color.LightGray;
            _sliderTransparency.BarOuterColor = Color.DarkGray;
            _sliderTransparency.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            _sliderTransparency.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
            _sliderTransparency.TabIndex = 11;
            _sliderTransparency.ThumbPenColor = Color.FromArgb(75, 75, 75);
            _sliderTransparency.ThumbSize = touchUIMode ? 24 : 10;
            _sliderTransparency.ValueChanged += new EventHandler(this._sliderTransparency_ValueChanged);
            _sliderTransparency.Minimum = 1;
            _sliderTransparency.Maximum = 100;
            this.pnlTransparency.Controls.Add(_sliderTransparency);

            // The frequency box takes pnlFreq's location and tab index and is centred on the
            // panel's height. In the default layout, with a 27 px box, y = 6 + (27/2 - 27/2) = 6.
            _textBoxFreq = new FloatTextBox();
            if (touchUIMode)
            {
                _textBoxFreq.Font = new Font("Segoe UI", 14.25f);
            }
            _textBoxFreq.Size = new Size(pnlFreq.Width, 27);
            _textBoxFreq.Location = new Point(pnlFreq.Location.X,
                pnlFreq.Location.Y + ((pnlFreq.Height / 2) - (_textBoxFreq.Height / 2)));
            _textBoxFreq.Margin = new Padding(4, 5, 4, 5);
            _textBoxFreq.Name = "_textBoxFreq";
            _textBoxFreq.Text = string.Empty;
            _textBoxFreq.TextAlign = HorizontalAlignment.Right;
            _textBoxFreq.Visible = true;
            // KeyPress marks the text as edited and commits on Enter; Leave commits only if an
            // edit was marked.
            _textBoxFreq.KeyPress +=new KeyPressEventHandler(_textBoxFreq_KeyPress);
            _textBoxFreq.Leave += new EventHandler(_textBoxFreq_Leave);
            _textBoxFreq.TabStop = true;
            _textBoxFreq.TabIndex = pnlFreq.TabIndex;
            // The placeholder panel is removed so that only the frequency box sits in its spot.
            this.Controls.Remove(this.pnlFreq);
            this.Controls.Add(_textBoxFreq);

            // The color wheel fills pnlColWheel. Its ActiveChanged event sends the per-angle flags
            // to _pmc.ActiveAngles.
            _colorWheel = new ColorWheel();
            _colorWheel.Dock = DockStyle.Fill;
            _colorWheel.Visible = true;
            _colorWheel.TouchUiMode = touchUIMode;
            _colorWheel.ActiveChanged += new ColorWheel.ActiveChangedHandler(this._colorWheel_ActiveChanged);
            this.pnlColWheel.Controls.Add(_colorWheel);

            this.lblFreq.Visible = true;
            this._textBoxFreq.Visible = true;

            // The plot inherits pnlSpectrum's bounds and tab index, and the panel is then removed.
            this._plot = new QuavirexPlotXY();
            _plot.Location = pnlSpectrum.Location;
            _plot.Size = pnlSpectrum.Size;
            _plot.TabStop = true;
            _plot.TabIndex = pnlSpectrum.TabIndex;
            this.Controls.Remove(this.pnlSpectrum);
            this.Controls.Add(_plot);

            // BeginUpdate/EndUpdate wrap the whole setup, including the axis unit choice and
            // SetFreqLabel.
            _plot.BeginUpdate();

            QuavirexPlotSetup.SetupSpectrumPlot(_plot, null);
            // Y tick labels are hidden because the plotted amplitudes are shifted down by the
            // spectrum's lower limit before plotting, so they are relative values.
            _plot.YAxisLabel = string.Empty;
            _plot.ShowYAxisTickLabels = false;

            // A single circle cursor marks the frequency of interest; OnPlotOptions can switch it
            // to harmonic cursors.
            _plot.CursorMode = PlotCursorMode.Single;
            _plot.CursorFlag = PlotCursorFlagType.Circle;
            _plot.CursorLineLength = 50;
            _plot.CursorColor = QuavirexPlotSetup.ColorSpecFreqSyncMarker;
            _plot.MicroCursor = false;
            _plot.AutoScaleYAxisToXAxisRange = true;
            // Keeps the frequency box value and label in the plot's current X unit whenever that
            // unit changes.
            _plot.AxisUnitChange += new QuavirexPlot.AxisUnitChangeDelegate(_plot_AxisUnitChange);
            if (defFreqUnits == enFreqUnits.Hz)
            {
                ((FrequencyAxis)_plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
            }
            else
            {
                ((FrequencyAxis)_plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Cpm;
            }
            // Must come after the axis unit is set, because FreqUnitString reads the unit from the
            // axis.
            SetFreqLabel();

            _plot.EndUpdate();

            // PointSelected feeds the clicked X value into _pmc.Frequency; RightClicked adds this
            // form's menu items to the plot's menu.
            _plot.PointSelected += new QuavirexPlot.PointSelectDelegate(Plot_PointSelected);
            _plot.RightClicked += new QuavirexPlot.RightClickDelegate(Plot_RightClicked);
            _plot.Visible = _allowSpectra;
            _plot.TouchUIMode = touchUIMode;
        }

        /// <summary>
        /// Only typed frequencies are capped; plot clicks and the filter-frequency dropdown set
        /// _pmc.Frequency without this check. Pass limit false to remove the cap.
        /// </summary>
        public void LimitMapFmax(bool limit, float fmax = 0f)
        {
            _limitMapFmax = limit;
            _mapFmaxLimit = fmax;
        }

        /// <summary>
        /// The setter reruns UpdateControls only when the value actually changes, which reapplies
        /// the plot's visibility.
        /// </summary>
        public bool AllowSpectra
        {
            get { return _allowSpectra; }
            set
            {
                if (_allowSpectra != value)
                {
                    _allowSpectra = value;
                    this.UpdateControls();
                }
            }
        }

        /// <summary>
        /// pnlSpectrum and pnlFreq only reserve layout space; the constructor removes them from
        /// Controls and puts the plot and frequency box in their place.
        /// </summary>
        private System.Windows.Forms.Panel pnlSpectrum;
        private System.Windows.Forms.Label lblFreq;
        private System.Windows.Forms.Panel pnlFreq;
        private System.Windows.Forms.Label lblMode;
        private System.Windows.Forms.ComboBox cmbMode;
        private System.Windows.Forms.Label lblAmpThreshold;
        private System.Windows.Forms.Label lblColorWheel;
        private System.Windows.Forms.Panel pnlAmpThreshold;
        private System.Windows.Forms.Label lblDirection;
        private System.Windows.Forms.ComboBox cmbDirection;
        private System.Windows.Forms.Panel pnlColWheel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel pnlTransparency;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblTransp;
        private System.Windows.Forms.Button btnDefRegs;
        private System.Windows.Forms.Label lblDefRegs;
        private System.Windows.Forms.ComboBox cmbHdrFreq;

        /// <summary>
        /// Copies the wheel's flag array into the calculator. This needs _pmc to be set first.
        /// </summary>
        private void _colorWheel_ActiveChanged(object sender, bool[] activeItems)
        {
            _pmc.ActiveAngles = activeItems;
        }

        #region Methods - Plot Events

        /// <summary>
        /// Adds menu items to the plot's context menu. A filter submenu appears only when the box
        /// holds a positive value, and "Plot Options" is always appended. A separator is added only
        /// when the menu already has items, so it never starts with one.
        /// </summary>
        private void Plot_RightClicked(Object oSender, PointF pt, QuavirexPlot.PlotClickType type, ref ContextMenuStrip mnuContextMenu)
        {
            if (!_allowSpectra) { return; }

            // Clicks on an axis or on the cursor info leave the menu as the plot built it.
            if (type == QuavirexPlot.PlotClickType.X_Axis || type == QuavirexPlot.PlotClickType.Y_Axis || type == QuavirexPlot.PlotClickType.CursorInfo) { return; }

            // The parent item shows the current box text and unit; for example, "12.5" in CPM mode
            // ends the label with "12.5 CPM".
            if (_textBoxFreq.Text.Length > 0 && _textBoxFreq.Value > 0f)
            {
                if (mnuContextMenu.Items.Count > 0)
                {
                    mnuContextMenu.Items.Add("-");
                }

                string sUnit = FreqUnitString;

                ToolStripMenuItem menuParent = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.InitFilter) + _textBoxFreq.Text + " " + sUnit);
                menuParent.Name = ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.InitFilter);

                ToolStripMenuItem mi2 = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.InitFiltManual), null,
                   new EventHandler(InitFiltManual_Click));
                mi2.Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.InitFiltManual);
                mi2.Enabled = true;
                menuParent.DropDownItems.Add(mi2);

                ToolStripMenuItem mi3 = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText(ContextMenuHelper.ContextMenuItems.InitFiltHdr), null,
                   new EventHandler(InitFiltHdr_Click));
                mi3.Name = ContextMenuHelper.GetContextMenuKey(ContextMenuHelper.ContextMenuItems.InitFiltHdr);
                mi3.Enabled = true;
                menuParent.DropDownItems.Add(mi3);

                mnuContextMenu.Items.Add(menuParent);
            }

            if (mnuContextMenu.Items.Count > 0)
            {
                mnuContextMenu.Items.Add("-");
            }

            ToolStripMenuItem mi = new ToolStripMenuItem("Plot Options", null, new EventHandler(OnPlotOptions));
            mnuContextMenu.Items.Add(mi);

        }

        /// <summary>
        /// The current cursor count is clamped to [MIN_LINE, MAX_HARM] before the dialog sees it: 0
        /// becomes 2 and 80 becomes 50. The plot is changed only when the dialog returns OK.
        /// </summary>
        private void OnPlotOptions(Object obj, EventArgs args)
        {
            bool harmCursors = _plot.CursorMode == PlotCursorMode.Harmonic;
            int numHarmCursors = _plot.HarmonicCursorCount;
            if (numHarmCursors < MIN_LINE)
            {
                numHarmCursors = MIN_LINE;
            }
            if (numHarmCursors > MAX_HARM)
            {
                numHarmCursors = MAX_HARM;
            }

            MapCtlPlotOptions opts = new MapCtlPlotOptions();
            opts.SetPreferences(harmCursors, numHarmCursors);
            if (opts.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                opts.GetPreferences(out harmCursors, out numHarmCursors);
                _plot.CursorMode = harmCursors ? PlotCursorMode.Harmonic : PlotCursorMode.Single;
                _plot.HarmonicCursorCount = numHarmCursors;
            }
        }

        #endregion Methods - Plot Events
        #region Methods - Init Filter
        private void InitFiltManual_Click(Object obj, EventArgs args)
        {
            InitFiltering(enFilterMode.Manual);
        }

        private void InitFiltHdr_Click(Object obj, EventArgs args)
        {
            InitFiltering(enFilterMode.Fabricate);
        }

        /// <summary>
        /// Converts the displayed frequency back to the calculator's domain and uses it as the high
        /// cut. It returns early when no callback is set, there is no basis header, or the header
        /// has no frequency pixels. The spectrum is chosen by casting cmbMode's index, so the
        /// combo's item order ("Average", "Peak") must match enMotMapSpecType.
        /// </summary>
        private void InitFiltering(enFilterMode mode)
        {
            if (_ifsfd == null) { return; }

            float highCutFreq = DrawingMath.ToFloat(_plot.XAxis.UnscaleValue(_textBoxFreq.Value));
            ImageAccess.MotionBasisFileHeader_Uncal mbfh = _pmc.BasisFileHeader;
            if (mbfh == null || mbfh.TotalPixFreq <= 0) { return; }

            _ifsfd(null, enDirection.X, mode, highCutFreq, 
                mbfh.GetActiveSpec((enMotMapSpecType)cmbMode.SelectedIndex), mbfh.DeltaFreq);
        }

        #endregion Methods - Init Filter
        #region Properties - Frequency Axis Unit
        /// <summary>
        /// Falls back to Hz when there is no plot or the X axis is not a FrequencyAxis.
        /// </summary>
        private FrequencyAxis.FrequencyUnits PlotFrequencyUnit
        {
            get
            {
                if (_plot == null || _plot.XAxis == null || !(_plot.XAxis is FrequencyAxis))
                {
                    return FrequencyAxis.FrequencyUnits.Hz;
                }
                else
                {
                    return ((FrequencyAxis)_plot.XAxis).FrequencyDisplay;
                }
            }
        }

        /// <summary>
        /// A real change switches the axis display, rescales the stored _pmc.Frequency into the new
        /// unit for the box, relabels and refreshes. This requires _pmc to be set.
        /// </summary>
        public enFreqUnits DefaultFrequencyUnits
        {
            get { return _defFreqUnits; }
            set
            {
                if (_defFreqUnits != value)
                {
                    _defFreqUnits = value;
                    if (_defFreqUnits == enFreqUnits.Hz)
                    {
                        ((FrequencyAxis)_plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
                    }
                    else
                    {
                        ((FrequencyAxis)_plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Cpm;
                    }
                    _textBoxFreq.Value = DrawingMath.ToFloat(_plot.XAxis.ScaleValue(_pmc.Frequency));
                    SetFreqLabel();
                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// Produces, for example, "Frequency of Interest (CPM):".
        /// </summary>
        private void SetFreqLabel()
        {
            lblFreq.Text = "Frequency of Interest (" + FreqUnitString + "):";
        }

        /// <summary>
        /// Any display unit other than Hz or Cpm is reported as "Orders".
        /// </summary>
        private string FreqUnitString
        {
            get
            {
                if (PlotFrequencyUnit == FrequencyAxis.FrequencyUnits.Hz)
                {
                    return "Hz";
                }
                else if (PlotFrequencyUnit == FrequencyAxis.FrequencyUnits.Cpm)
                {
                    return "CPM";
                }
                else
                {
                    return "Orders";
                }
            }
        }
        #endregion Properties - Frequency Axis Unit
        #region Methods - Life Cycle
        /// <summary>
        /// Binds the form to a calculator so its preference and map changes drive UpdateControls,
        /// then fills every control from it at once.
        /// </summary>
        public void SetPhaseMapCalculator(PhaseMapCalculator_Uncal pmc)
        {
            _pmc = pmc;
            _pmc.PrefsChanged += new PhaseMapCalculator_Uncal.PhaseMapPrefsChangedHandler(_pmc_PrefsChanged);
            _pmc.MapChanged += new PhaseMapCalculator_Uncal.ChangeHandler(_pmc_MapChanged);
            UpdateControls();
        }

        /// <summary>
        /// Clears the plotted data and hides the plot without touching _pmc. The next
        /// UpdateControls or ResetForRecording makes the plot visible again if spectra are allowed.
        /// </summary>
        public void Reset()
        {
            if (_plot != null)
            {
                _plot.ClearData(true);
                _plot.Visible = false;
            }
        }

        /// <summary>
        /// Chooses the frequency input for a recording. A fabricated recording gets a dropdown of
        /// its filter frequencies; any other recording, or null, gets the free-text box.
        /// </summary>
        public void ResetForRecording(ImageAccess.RecordingProperties recProps)
        {
            //reinitialize live phase map behavior for existing asset
            _autoSet = true;
            _plot.Visible = _allowSpectra;
            // Both inputs sit in the same spot on the form, so exactly one of the box and the
            // dropdown is left visible.
            if (recProps != null && recProps.IsFabricated)
            {
                //setup frequency dropdown control
                if (recProps.NumFiltersApplied <= 0)
                {
                    // A fabricated recording must list at least one filter; otherwise the dropdown
                    // would have nothing to offer.
                    throw new Exception("PhaseMapPrefsControl_Uncal.ResetForRecording - HDR recording with no filters applied!");
                }
                //hide freq label
                lblFreq.Visible = false;

                //set up dropdown
                _hdrFreqs.Clear();
                // Items and _hdrFreqs are rebuilt together so they stay index-aligned.
                cmbHdrFreq.Items.Clear();
                foreach (ImageAccess.FilterDefinition filt in recProps.AppliedFilters)
                {
                    // Rounds to two decimals and then sorts. For example, cutoffs 30.456 and 12.3
                    // become items "12.3" and "30.46". Duplicates are kept, and ToString uses the
                    // current culture.
                    _hdrFreqs.Add((float)Math.Round(filt.LowCutoff, 2));
                }
                _hdrFreqs.Sort();
                foreach (float hz in _hdrFreqs)
                {
                    cmbHdrFreq.Items.Add(hz.ToString());
                }
                cmbHdrFreq.Visible = true;
                // Selecting the first (lowest) entry also runs cmbHdrFreq_SelectedIndexChanged,
                // which does not check _autoSet. When a basis header is present, that frequency
                // becomes _pmc.Frequency.
                cmbHdrFreq.SelectedIndex = 0;
                _textBoxFreq.Visible = false;
                lblFreq.Visible = true;
            }
            else
            {
                //if no HDR just show standard freq textbox
                _textBoxFreq.Visible = true;
                lblFreq.Visible = true;
                cmbHdrFreq.Visible = false;
            }
            _autoSet = false;
        }
        #endregion Methods - Life Cycle
        #region Methods - Update UI
        /// <summary>
        /// A changed map only needs the controls refreshed; the spectrum is rebuilt there only if
        /// the plot is empty or the spectrum type changed.
        /// </summary>
        private void _pmc_MapChanged(object sender)
        {
            this.UpdateControls();
        }

        /// <summary>
        /// The recalc argument is not read. Without a basis header the plot is cleared and hidden.
        /// When the calculator reports a spectra change, the plot data is rebuilt the same way as
        /// in UpdateControls, and UpdateControls then runs in every case that gets this far.
        /// </summary>
        private void _pmc_PrefsChanged(object sender, bool recalc)
        {
            if(_pmc == null || !_pmc.Initialized) { return; }

            if (_pmc.BasisFileHeader == null)
            {
                if (_plot != null && _plot.Visible)
                {
                    _plot.ClearData(true);
                    _plot.Visible = false;
                }
                return;
            }
            ImageAccess.MotionBasisFileHeader_Uncal mbfh = _pmc.BasisFileHeader;
            
            if (_pmc.SpectraChange && mbfh.TotalPixFreq > 0)
            {
                Data1Num data = new Data1Num();

                // The combo is synced under _autoSet so that cmbMode_SelectedIndexChanged does not
                // send the type back to the calculator.
                if (this.cmbMode.SelectedIndex != (int)_pmc.SpectrumType)
                {
                    _autoSet = true;
                    this.cmbMode.SelectedIndex = (int)_pmc.SpectrumType;
                    _autoSet = false;
                }
                float[] spec = mbfh.GetActiveSpec(_pmc.SpectrumType);
                if (spec != null && spec.Length > 0)
                {
                    //truncate to Fmax for HDR
                    int num = spec.Length;
                    // For fabricated recordings with Fmax > 0, the line count is Fmax / DeltaFreq
                    // truncated; for example, Fmax 1000 and DeltaFreq 0.3 give 3333 lines, then
                    // capped at the spectrum length.
                    if (_grpd != null)
                    {
                        ImageAccess.RecordingProperties recProps = _grpd();
                        if (recProps.IsFabricated)
                        {
                            //HDR
                            if (recProps.Fmax > 0)
                            {
                                num = (int)(recProps.Fmax / mbfh.DeltaFreq);
                            }
                        }
                        if (num > spec.Length)
                        {
                            num = spec.Length;
                        }
                    }

                    //blank DC, 1x
                    int numBlank = MIN_LINE;

                    //find our vertical offset
                    data.Populate(num - numBlank, spec, numBlank, mbfh.DeltaFreq, numBlank * mbfh.DeltaFreq);
                    // The first Populate skips the first MIN_LINE lines, so the lower limit it
                    // reports covers only the plotted lines. That value is then subtracted from
                    // every line. For example, spec [5, 4, 1.2, 0.8, 2.0] with limit 0.8 becomes
                    // [4.2, 3.2, 0.4, 0.0, 1.2].
                    object yMinVal, yMaxVal;
                    data.GetDataLimits(1, out yMinVal, out yMaxVal);
                    float vertOffset = DrawingMath.ToFloat(yMinVal); //in raw domain
                    float[] dataSpec = new float[num];
                    for (int n = 0; n < num; n++)
                    {
                        dataSpec[n] = spec[n] - vertOffset;
                    }

                    // The shifted array is repopulated with the same skip, so the first plotted
                    // line starts at frequency MIN_LINE * DeltaFreq.
                    data.Populate(dataSpec.Length - numBlank, dataSpec, numBlank, mbfh.DeltaFreq, numBlank * mbfh.DeltaFreq);

                    _plot.SetData(data);
                    // Passes the calculator's asset speed to data set 0 together with the data.
                    _plot.SetDataRPM(0, _pmc.AssetSpeed);
                    _plot.Visible = _allowSpectra;
                    _plot.Invalidate();

                    // A negative frequency means none is chosen yet, so the calculator is asked to
                    // set its default.
                    if (_pmc.Frequency < 0)
                    {
                        _pmc.SetDefaultFrequency(false);
                    }
                }
                else
                {
                    // A header that is present but has an empty spectrum leaves no plot.
                    _plot.ClearData(true);
                    _plot.Visible = false;
                }
            }

            this.UpdateControls();
        }

        /// <summary>
        /// Writes only on a real difference, so UpdateControls setting the slider to the
        /// calculator's own value does not write it back.
        /// </summary>
        private void _sliderThreshold_ValueChanged(object sender, System.EventArgs e)
        {
            if (_sliderThreshold.Value != _pmc.AmplThreshold)
            {
                _pmc.AmplThreshold = _sliderThreshold.Value;
            }
        }

        private void _sliderTransparency_ValueChanged(object sender, System.EventArgs e)
        {
            if (_sliderTransparency.Value != _pmc.Transparency)
            {
                _pmc.Transparency = _sliderTransparency.Value;
            }
        }

        /// <summary>
        /// An application exit does nothing here. A user close is cancelled and turned into a hide,
        /// which saves through VisibleChanged. When the owner closes, preferences are saved
        /// directly.
        /// </summary>
        private void PhaseMapPrefsControl_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (e.CloseReason == System.Windows.Forms.CloseReason.ApplicationExitCall) { return; }

            if (e.CloseReason == System.Windows.Forms.CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
                return;
            }

            if (e.CloseReason == System.Windows.Forms.CloseReason.FormOwnerClosing)
            {
                if (_pmc != null)
                {
                    _pmc.SavePreferences();
                }
            }
        }

        /// <summary>
        /// Every hide saves the calculator's preferences and hands focus back to the owner form.
        /// </summary>
        private void PhaseMapPrefsControl_VisibleChanged(object sender, System.EventArgs e)
        {
            if (!this.Visible)
            {
                if (_pmc != null)
                {
                    _pmc.SavePreferences();
                }
                if (this.Owner != null)
                {
                    this.Owner.Focus();
                }
            }
        }

        /// <summary>
        /// Copies the calculator's state into all controls under _autoSet. The spectrum is rebuilt
        /// only when the plot has no data sets or the mode combo disagreed with the calculator's
        /// spectrum type. The method returns at once until the calculator exists and is
        /// initialized.
        /// </summary>
        private void UpdateControls()
        {
            if (_pmc == null || !_pmc.Initialized)
            {
                return;
            }

            _autoSet = true;
            _plot.Visible = _allowSpectra;
            // An empty plot forces a rebuild even when the spectrum type did not change.
            bool doSpectra = _plot.DataSets <= 0;
            if (this.cmbMode.SelectedIndex != (int)_pmc.SpectrumType)
            {
                this.cmbMode.SelectedIndex = (int)_pmc.SpectrumType;
                doSpectra = true;
            }
            if ((doSpectra && _pmc.BasisFileHeader != null) && _pmc.BasisFileHeader.TotalPixFreq > 0)
            {
                Data1Num data = new Data1Num();

                float[] spec = _pmc.BasisFileHeader.GetActiveSpec(_pmc.SpectrumType);
                if (spec != null && spec.Length > 0)
                {
                    //truncate to Fmax for HDR
                    int num = spec.Length;
                    // Same Fmax cut as in _pmc_PrefsChanged. Here the cap to spec.Length applies
                    // whether or not the callback is set.
                    if (_grpd != null)
                    {
                        ImageAccess.RecordingProperties recProps = _grpd();
                        if (recProps.IsFabricated)
                        {
                            //HDR
                            if (recProps.Fmax > 0)
                            {
                                num = (int)(recProps.Fmax / _pmc.BasisFileHeader.DeltaFreq);
                            }
                        }
                    }
                    if (num > spec.Length)
                    {
                        num = spec.Length;
                    }

                    //blank DC, 1x
                    int numBlank = MIN_LINE;

                    //find our vertical offset
                    data.Populate(num - numBlank, spec, numBlank, _pmc.BasisFileHeader.DeltaFreq,
                        numBlank * _pmc.BasisFileHeader.DeltaFreq);
                    // The lower limit is taken over the lines after the blanked ones and
                    // subtracted from all num lines, so the plotted minimum sits at zero.
                    object yMinVal, yMaxVal;
                    data.GetDataLimits(1, out yMinVal, out yMaxVal);
                    float vertOffset = DrawingMath.ToFloat(yMinVal); //in raw domain
                    float[] dataSpec = new float[num];
                    for (int n = 0; n < num; n++)
                    {
                        dataSpec[n] = spec[n] - vertOffset;
                    }

                    data.Populate(dataSpec.Length - numBlank, dataSpec, numBlank, _pmc.BasisFileHeader.DeltaFreq,
                        numBlank * _pmc.BasisFileHeader.DeltaFreq);

                    _plot.SetData(data);
                    _plot.SetDataRPM(0, _pmc.AssetSpeed);
                    _plot.Visible = _allowSpectra;
                    _plot.Invalidate();
                }
            }

            // The stored frequency is scaled into the displayed unit. A negative value, meaning
            // none, blanks the box instead.
            float freq = _pmc.Frequency;
            float freqScaled = DrawingMath.ToFloat(_plot.XAxis.ScaleValue(freq));
            if (freq < 0)
            {
                _textBoxFreq.Text = string.Empty;
            }
            else
            {
                _textBoxFreq.Value = freqScaled;
            }

            // The cursor snaps to a data point near the frequency: low is used unless percent
            // exceeds 0.5, in which case high is used. For example, 0.6 picks high and 0.5 keeps
            // low.
            if (_pmc.Frequency >= 0 && _plot.DataSets > 0)
            {
                object yVal = _plot.GetAmplitudeAt(0, _pmc.Frequency);
                object[] vals = new object[3] { _pmc.Frequency, yVal, null };
                Data data = _plot.GetData(0);
                int low, high;
                float percent;
                data.Locate(vals[0], vals[1], vals[2], out low, out high, out percent);
                // A negative low sends the cursor to the last point.
                if (low < 0)
                {
                    low = data.Points - 1;
                }
                int point = low;
                if (percent > 0.5)
                {
                    point = high;
                }
                _plot.CursorToPoint(0, point);
            }
            else
            {
                // With no frequency or no data, every cursor is cleared.
                _plot.ClearCursors(true);
            }

            if (_sliderThreshold.Value != _pmc.AmplThreshold)
            {
                _sliderThreshold.Value = _pmc.AmplThreshold;
            }

            if (_sliderTransparency.Value != _pmc.Transparency)
            {
                _sliderTransparency.Value = _pmc.Transparency;
            }

            // The direction combo's index equals the enPhaseMapDirectionality value, matching the
            // item order "All", "Vertical Motion", "Horizontal Motion".
            if (this.cmbDirection.SelectedIndex != (int)_pmc.Directionality)
            {
                this.cmbDirection.SelectedIndex = (int)_pmc.Directionality;
            }

            _autoSet = false;
        }

        /// <summary>
        /// Ignored while code is setting controls. oX goes into _pmc.Frequency without
        /// UnscaleValue, unlike typed values, so it is taken in the calculator's domain.
        /// UpdateControls then moves the cursor and box to match.
        /// </summary>
        private void Plot_PointSelected(Object oSender, int iSet, int iPoint, object oX, object oY, object oZ, bool isBump)
        {
            if (!_allowSpectra) { return; }
            if (_autoSet) { return; }

            float freq = DrawingMath.ToFloat(oX);
            _pmc.Frequency = freq;
            UpdateControls();
        }

        /// <summary>
        /// Makes the calculator recompute the phase map, then refreshes the controls.
        /// </summary>
        private void OnRecalcClick(object sender, EventArgs e)
        {
            _pmc.ForcePhaseMapRecalculation();
            UpdateControls();
        }
        #endregion Methods - Update UI

        #region Methods - Life Cycle

        /// <summary>
        /// Fills the controls from the calculator each time the form is first shown.
        /// </summary>
        private void PhaseMapPrefsControl_Shown(object sender, EventArgs e)
        {
            UpdateControls();
        }

        #endregion Methods - Life Cycle
        #region Methods - Text Box

        /// <summary>
        /// Raised by UpdateControls, ResetForRecording and the combo sync in _pmc_PrefsChanged. The
        /// mode, direction, plot-point and key-press handlers check it. The dropdown and slider
        /// handlers do not; the sliders rely on comparing values instead.
        /// </summary>
        private bool _autoSet = false;
        /// <summary>
        /// Set by any non-Enter key press made while _autoSet is down, and cleared when
        /// UpdateFreqFromUI commits.
        /// </summary>
        private bool _textBoxFreqChanged = false;

        /// <summary>
        /// Leaving the box commits only text that was actually edited.
        /// </summary>
        private void _textBoxFreq_Leave(object sender, EventArgs e)
        {
            if (_textBoxFreq.Enabled && _textBoxFreqChanged)
            {
                UpdateFreqFromUI();
            }
        }

        /// <summary>
        /// Enter (carriage return) always calls UpdateFreqFromUI, but only an earlier edit makes it
        /// write the frequency; otherwise it just refreshes the controls.
        /// </summary>
        private void _textBoxFreq_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\x0D')
            {
                UpdateFreqFromUI();
            }
            else
            {
                if (!_autoSet)
                {
                    _textBoxFreqChanged = true;
                }
            }
        }

        /// <summary>
        /// Converts the typed display value back to the calculator's domain and caps it at
        /// _mapFmaxLimit when the cap is on; for example, 620 with a limit of 500 becomes 500. Zero
        /// and negative results are not written, and the UpdateControls call then puts the stored
        /// value back in the box.
        /// </summary>
        private void UpdateFreqFromUI()
        {
            this.lblFreq.Visible = true;
            this._textBoxFreq.Visible = true;

            if (_textBoxFreqChanged)
            {
                _textBoxFreqChanged = false;
                float freqScaled = DrawingMath.ToFloat(_plot.XAxis.UnscaleValue(_textBoxFreq.Value));
                if (_limitMapFmax && freqScaled > _mapFmaxLimit)
                {
                    freqScaled = _mapFmaxLimit;
                }
                if (freqScaled > 0)
                {
                    _pmc.Frequency = freqScaled;
                }
            }
            UpdateControls();
        }
        #endregion Methods - Text Box
        #region Methods - Plot

        /// <summary>
        /// Falls back to Hz only when the plot or its X axis is missing.
        /// </summary>
        private FrequencyAxis.FrequencyUnits PlotFreqUnits
        {
            get
            {
                if (_plot == null || _plot.XAxis == null)
                {
                    return FrequencyAxis.FrequencyUnits.Hz;
                }
                else
                {
                    return ((FrequencyAxis)_plot.XAxis).FrequencyDisplay;
                }
            }
        }

        /// <summary>
        /// Only X-axis unit changes matter. The box shows the stored frequency in the new unit, or
        /// -1 with no calculator, and the label's unit text is updated.
        /// </summary>
        private void _plot_AxisUnitChange(Object oSender, PlotAxis axis, QuavirexPlot.AxisUnitChangeType type, Boolean userSet)
        {
            if (axis == PlotAxis.X)
            {
                if (_pmc != null)
                {
                    _textBoxFreq.Value = DrawingMath.ToFloat(_plot.XAxis.ScaleValue(_pmc.Frequency));
                }
                else
                {
                    _textBoxFreq.Value = -1f;
                }
                SetFreqLabel();
            }
        }
        #endregion Methods - Plot

        /// <summary>
        /// Writes the spectrum type only for user changes and only once the calculator has a basis
        /// header. The index is cast straight to enMotMapSpecType.
        /// </summary>
        private void cmbMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_autoSet && !_autoSet && _pmc != null && _pmc.BasisFileHeader != null)
            {
                _pmc.SpectrumType = (enMotMapSpecType)cmbMode.SelectedIndex;
            }
        }

        /// <summary>
        /// The index is cast straight to enPhaseMapDirectionality, so the items must keep the
        /// enum's order.
        /// </summary>
        private void cmbDirection_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_autoSet && !_autoSet && _pmc != null)
            {
                _pmc.Directionality = (enPhaseMapDirectionality)cmbDirection.SelectedIndex;
            }
        }

        /// <summary>
        /// Raises DefineRegions if anyone has subscribed, then refreshes the controls in any case.
        /// </summary>
        private void btnDefRegs_Click(object sender, EventArgs e)
        {
            if (DefineRegions != null)
            {
                DefineRegions(this);
            }
            UpdateControls();
        }

        /// <summary>
        /// Lets outside code force the calculator's state back into the controls.
        /// </summary>
        public void RefreshUI()
        {
            UpdateControls();
        }

        public bool IsRegionDefined { get { return _pmc.RegionDefined; } }

        /// <summary>
        /// Passes the new region mask to the calculator, then refreshes so the spectrum and cursor
        /// follow.
        /// </summary>
        public void OnRegionChanged(byte[] regMask)
        {
            _pmc.UpdateRegionMask(regMask);
            UpdateControls();
        }

        public delegate void DefineRegionsHandler(object sender);

        private void lblFreq_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// A selection maps through _hdrFreqs to a filter cutoff, written without UnscaleValue. No
        /// selection or no basis header sets -1, which UpdateControls shows as an empty box with no
        /// cursor.
        /// </summary>
        private void cmbHdrFreq_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbHdrFreq.SelectedIndex >= 0 && _pmc.BasisFileHeader != null)
            {
                _pmc.Frequency = _hdrFreqs[cmbHdrFreq.SelectedIndex];
            }
            else
            {
                _pmc.Frequency = -1;
            }
        }

        #region  Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Disposes the designer's component container before the base form's disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Default layout of 642 x 330. cmbHdrFreq sits over almost the same spot as pnlFreq, which
        /// is where the frequency box ends up, so only one of the two is ever made visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlSpectrum = new System.Windows.Forms.Panel();
            this.lblFreq = new System.Windows.Forms.Label();
            this.pnlFreq = new System.Windows.Forms.Panel();
            this.lblMode = new System.Windows.Forms.Label();
            this.cmbMode = new System.Windows.Forms.ComboBox();
            this.lblAmpThreshold = new System.Windows.Forms.Label();
            this.lblColorWheel = new System.Windows.Forms.Label();
            this.pnlAmpThreshold = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.lblDirection = new System.Windows.Forms.Label();
            this.cmbDirection = new System.Windows.Forms.ComboBox();
            this.pnlColWheel = new System.Windows.Forms.Panel();
            this.pnlTransparency = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.lblTransp = new System.Windows.Forms.Label();
            this.btnDefRegs = new System.Windows.Forms.Button();
            this.lblDefRegs = new System.Windows.Forms.Label();
            this.cmbHdrFreq = new System.Windows.Forms.ComboBox();
            this.pnlAmpThreshold.SuspendLayout();
            this.pnlTransparency.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlSpectrum
            // 
            this.pnlSpectrum.Location = new System.Drawing.Point(0, 35);
            this.pnlSpectrum.Name = "pnlSpectrum";
            this.pnlSpectrum.Size = new System.Drawing.Size(491, 260);
            this.pnlSpectrum.TabIndex = 5;
            // 
            // lblFreq
            // 
            this.lblFreq.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblFreq.Location = new System.Drawing.Point(213, 12);
            this.lblFreq.Name = "lblFreq";
            this.lblFreq.Size = new System.Drawing.Size(198, 15);
            this.lblFreq.TabIndex = 8;
            this.lblFreq.Text = "Frequency of Interest:";
            this.lblFreq.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblFreq.Click += new System.EventHandler(this.lblFreq_Click);
            // 
            // pnlFreq
            // 
            this.pnlFreq.Location = new System.Drawing.Point(425, 6);
            this.pnlFreq.Name = "pnlFreq";
            this.pnlFreq.Size = new System.Drawing.Size(66, 27);
            this.pnlFreq.TabIndex = 7;
            // 
            // lblMode
            // 
            this.lblMode.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblMode.Location = new System.Drawing.Point(8, 10);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new System.Drawing.Size(64, 18);
            this.lblMode.TabIndex = 13;
            this.lblMode.Text = "Spectrum:";
            this.lblMode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbMode
            // 
            this.cmbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMode.FormattingEnabled = true;
            this.cmbMode.Items.AddRange(new object[] {
            "Average",
            "Peak"});
            this.cmbMode.Location = new System.Drawing.Point(76, 9);
            this.cmbMode.Name = "cmbMode";
            this.cmbMode.Size = new System.Drawing.Size(109, 21);
            this.cmbMode.TabIndex = 10;
            this.cmbMode.SelectedIndexChanged += new System.EventHandler(this.cmbMode_SelectedIndexChanged);
            // 
            // lblAmpThreshold
            // 
            this.lblAmpThreshold.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblAmpThreshold.Location = new System.Drawing.Point(509, 10);
            this.lblAmpThreshold.Name = "lblAmpThreshold";
            this.lblAmpThreshold.Size = new System.Drawing.Size(121, 15);
            this.lblAmpThreshold.TabIndex = 14;
            this.lblAmpThreshold.Text = "Amplitude Threshold";
            this.lblAmpThreshold.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblColorWheel
            // 
            this.lblColorWheel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblColorWheel.Location = new System.Drawing.Point(509, 58);
            this.lblColorWheel.Name = "lblColorWheel";
            this.lblColorWheel.Size = new System.Drawing.Size(121, 31);
            this.lblColorWheel.TabIndex = 15;
            this.lblColorWheel.Text = "Phase Angles of Interest";
            this.lblColorWheel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlAmpThreshold
            // 
            this.pnlAmpThreshold.Controls.Add(this.panel1);
            this.pnlAmpThreshold.Controls.Add(this.label1);
            this.pnlAmpThreshold.Location = new System.Drawing.Point(512, 29);
            this.pnlAmpThreshold.Name = "pnlAmpThreshold";
            this.pnlAmpThreshold.Size = new System.Drawing.Size(118, 24);
            this.pnlAmpThreshold.TabIndex = 17;
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(2, 203);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(118, 24);
            this.panel1.TabIndex = 19;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.label1.Location = new System.Drawing.Point(-1, 184);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(121, 15);
            this.label1.TabIndex = 18;
            this.label1.Text = "Amplitude Threshold:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblDirection
            // 
            this.lblDirection.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblDirection.Location = new System.Drawing.Point(509, 262);
            this.lblDirection.Name = "lblDirection";
            this.lblDirection.Size = new System.Drawing.Size(121, 35);
            this.lblDirection.TabIndex = 18;
            this.lblDirection.Text = "Orientation of Interest";
            this.lblDirection.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cmbDirection
            // 
            this.cmbDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDirection.FormattingEnabled = true;
            this.cmbDirection.Items.AddRange(new object[] {
            "All",
            "Vertical Motion",
            "Horizontal Motion"});
            this.cmbDirection.Location = new System.Drawing.Point(512, 299);
            this.cmbDirection.Name = "cmbDirection";
            this.cmbDirection.Size = new System.Drawing.Size(121, 21);
            this.cmbDirection.TabIndex = 19;
            this.cmbDirection.SelectedIndexChanged += new System.EventHandler(this.cmbDirection_SelectedIndexChanged);
            // 
            // pnlColWheel
            // 
            this.pnlColWheel.Location = new System.Drawing.Point(512, 95);
            this.pnlColWheel.Name = "pnlColWheel";
            this.pnlColWheel.Size = new System.Drawing.Size(118, 118);
            this.pnlColWheel.TabIndex = 20;
            // 
            // pnlTransparency
            // 
            this.pnlTransparency.Controls.Add(this.panel3);
            this.pnlTransparency.Controls.Add(this.label2);
            this.pnlTransparency.Location = new System.Drawing.Point(512, 238);
            this.pnlTransparency.Name = "pnlTransparency";
            this.pnlTransparency.Size = new System.Drawing.Size(118, 24);
            this.pnlTransparency.TabIndex = 22;
            // 
            // panel3
            // 
            this.panel3.Location = new System.Drawing.Point(2, 203);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(118, 24);
            this.panel3.TabIndex = 19;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.label2.Location = new System.Drawing.Point(-1, 184);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(121, 15);
            this.label2.TabIndex = 18;
            this.label2.Text = "Amplitude Threshold:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTransp
            // 
            this.lblTransp.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblTransp.Location = new System.Drawing.Point(509, 219);
            this.lblTransp.Name = "lblTransp";
            this.lblTransp.Size = new System.Drawing.Size(121, 15);
            this.lblTransp.TabIndex = 21;
            this.lblTransp.Text = "Transparency";
            this.lblTransp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnDefRegs
            // 
            this.btnDefRegs.Location = new System.Drawing.Point(366, 300);
            this.btnDefRegs.Name = "btnDefRegs";
            this.btnDefRegs.Size = new System.Drawing.Size(25, 25);
            this.btnDefRegs.TabIndex = 19;
            this.btnDefRegs.Text = "...";
            this.btnDefRegs.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnDefRegs.UseVisualStyleBackColor = true;
            this.btnDefRegs.Click += new System.EventHandler(this.btnDefRegs_Click);
            // 
            // lblDefRegs
            // 
            this.lblDefRegs.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblDefRegs.Location = new System.Drawing.Point(131, 303);
            this.lblDefRegs.Name = "lblDefRegs";
            this.lblDefRegs.Size = new System.Drawing.Size(228, 19);
            this.lblDefRegs.TabIndex = 18;
            this.lblDefRegs.Text = "Define Regions for Spectrum Calculations:";
            this.lblDefRegs.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbHdrFreq
            // 
            this.cmbHdrFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbHdrFreq.FormattingEnabled = true;
            this.cmbHdrFreq.Location = new System.Drawing.Point(414, 9);
            this.cmbHdrFreq.Name = "cmbHdrFreq";
            this.cmbHdrFreq.Size = new System.Drawing.Size(74, 21);
            this.cmbHdrFreq.TabIndex = 31;
            this.cmbHdrFreq.SelectedIndexChanged += new System.EventHandler(this.cmbHdrFreq_SelectedIndexChanged);
            // 
            // PhaseMapPrefsControl_Uncal
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(642, 330);
            this.Controls.Add(this.cmbHdrFreq);
            this.Controls.Add(this.btnDefRegs);
            this.Controls.Add(this.pnlTransparency);
            this.Controls.Add(this.lblDefRegs);
            this.Controls.Add(this.lblTransp);
            this.Controls.Add(this.pnlColWheel);
            this.Controls.Add(this.cmbDirection);
            this.Controls.Add(this.lblDirection);
            this.Controls.Add(this.pnlAmpThreshold);
            this.Controls.Add(this.lblColorWheel);
            this.Controls.Add(this.lblAmpThreshold);
            this.Controls.Add(this.cmbMode);
            this.Controls.Add(this.lblMode);
            this.Controls.Add(this.pnlFreq);
            this.Controls.Add(this.lblFreq);
            this.Controls.Add(this.pnlSpectrum);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PhaseMapPrefsControl_Uncal";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Phase Map";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PhaseMapPrefsControl_FormClosing);
            this.Shown += new System.EventHandler(this.PhaseMapPrefsControl_Shown);
            this.VisibleChanged += new System.EventHandler(this.PhaseMapPrefsControl_VisibleChanged);
            this.pnlAmpThreshold.ResumeLayout(false);
            this.pnlTransparency.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Touch layout of 949 x 513 with 14.25pt fonts. It builds the same fields as
        /// InitializeComponent and wires the same combo, button and form handlers, but not
        /// lblFreq.Click.
        /// </summary>
        private void InitializeComponentTouchUI()
        {
            this.pnlSpectrum = new System.Windows.Forms.Panel();
            this.lblFreq = new System.Windows.Forms.Label();
            this.pnlFreq = new System.Windows.Forms.Panel();
            this.cmbHdrFreq = new System.Windows.Forms.ComboBox();
            this.lblMode = new System.Windows.Forms.Label();
            this.cmbMode = new System.Windows.Forms.ComboBox();
            this.lblAmpThreshold = new System.Windows.Forms.Label();
            this.lblColorWheel = new System.Windows.Forms.Label();
            this.pnlAmpThreshold = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.lblDirection = new System.Windows.Forms.Label();
            this.cmbDirection = new System.Windows.Forms.ComboBox();
            this.pnlColWheel = new System.Windows.Forms.Panel();
            this.pnlTransparency = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.lblTransp = new System.Windows.Forms.Label();
            this.btnDefRegs = new System.Windows.Forms.Button();
            this.lblDefRegs = new System.Windows.Forms.Label();
            this.pnlAmpThreshold.SuspendLayout();
            this.pnlTransparency.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlSpectrum
            // 
            this.pnlSpectrum.Location = new System.Drawing.Point(12, 50);
            this.pnlSpectrum.Name = "pnlSpectrum";
            this.pnlSpectrum.Size = new System.Drawing.Size(730, 417);
            this.pnlSpectrum.TabIndex = 5;
            // 
            // lblFreq
            // 
            this.lblFreq.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblFreq.Location = new System.Drawing.Point(321, 10);
            this.lblFreq.Name = "lblFreq";
            this.lblFreq.Size = new System.Drawing.Size(261, 27);
            this.lblFreq.TabIndex = 8;
            this.lblFreq.Text = "Frequency of Interest:";
            this.lblFreq.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlFreq
            // 
            this.pnlFreq.Location = new System.Drawing.Point(588, 2);
            this.pnlFreq.Name = "pnlFreq";
            this.pnlFreq.Size = new System.Drawing.Size(155, 42);
            this.pnlFreq.TabIndex = 7;
            // 
            // cmbHdrFreq
            // 
            this.cmbHdrFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // The dropdown uses the touch font and is placed at nearly the same spot as pnlFreq,
            // which the frequency box replaces.
            this.cmbHdrFreq.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.cmbHdrFreq.FormattingEnabled = true;
            this.cmbHdrFreq.Location = new System.Drawing.Point(588, 7);
            this.cmbHdrFreq.Name = "cmbHdrFreq";
            this.cmbHdrFreq.Size = new System.Drawing.Size(154, 33);
            this.cmbHdrFreq.TabIndex = 31;
            this.cmbHdrFreq.SelectedIndexChanged += new System.EventHandler(this.cmbHdrFreq_SelectedIndexChanged);
            // 
            // lblMode
            // 
            this.lblMode.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblMode.Location = new System.Drawing.Point(8, 10);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new System.Drawing.Size(101, 27);
            this.lblMode.TabIndex = 13;
            this.lblMode.Text = "Spectrum:";
            this.lblMode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbMode
            // 
            this.cmbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMode.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.cmbMode.FormattingEnabled = true;
            this.cmbMode.Items.AddRange(new object[] {
            "Average",
            "Peak"});
            this.cmbMode.Location = new System.Drawing.Point(115, 7);
            this.cmbMode.Name = "cmbMode";
            this.cmbMode.Size = new System.Drawing.Size(185, 33);
            this.cmbMode.TabIndex = 10;
            this.cmbMode.SelectedIndexChanged += new System.EventHandler(this.cmbMode_SelectedIndexChanged);
            // 
            // lblAmpThreshold
            // 
            this.lblAmpThreshold.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblAmpThreshold.Location = new System.Drawing.Point(746, 7);
            this.lblAmpThreshold.Name = "lblAmpThreshold";
            this.lblAmpThreshold.Size = new System.Drawing.Size(197, 32);
            this.lblAmpThreshold.TabIndex = 14;
            this.lblAmpThreshold.Text = "Amplitude Threshold";
            this.lblAmpThreshold.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblColorWheel
            // 
            this.lblColorWheel.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblColorWheel.Location = new System.Drawing.Point(765, 95);
            this.lblColorWheel.Name = "lblColorWheel";
            this.lblColorWheel.Size = new System.Drawing.Size(155, 50);
            this.lblColorWheel.TabIndex = 15;
            this.lblColorWheel.Text = "Phase Angles of Interest";
            this.lblColorWheel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlAmpThreshold
            // 
            this.pnlAmpThreshold.Controls.Add(this.panel1);
            this.pnlAmpThreshold.Controls.Add(this.label1);
            // The threshold panel is 42 px tall here, so the constructor's slider becomes 36 px
            // tall with 3 px above and below.
            this.pnlAmpThreshold.Location = new System.Drawing.Point(746, 50);
            this.pnlAmpThreshold.Name = "pnlAmpThreshold";
            this.pnlAmpThreshold.Size = new System.Drawing.Size(197, 42);
            this.pnlAmpThreshold.TabIndex = 17;
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(2, 203);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(118, 24);
            this.panel1.TabIndex = 19;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.label1.Location = new System.Drawing.Point(-1, 184);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(121, 15);
            this.label1.TabIndex = 18;
            this.label1.Text = "Amplitude Threshold:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblDirection
            // 
            this.lblDirection.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblDirection.Location = new System.Drawing.Point(787, 407);
            this.lblDirection.Name = "lblDirection";
            this.lblDirection.Size = new System.Drawing.Size(133, 60);
            this.lblDirection.TabIndex = 18;
            this.lblDirection.Text = "Orientation of Interest";
            this.lblDirection.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cmbDirection
            // 
            this.cmbDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDirection.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.cmbDirection.FormattingEnabled = true;
            this.cmbDirection.Items.AddRange(new object[] {
            "All",
            "Vertical Motion",
            "Horizontal Motion"});
            this.cmbDirection.Location = new System.Drawing.Point(748, 470);
            this.cmbDirection.Name = "cmbDirection";
            this.cmbDirection.Size = new System.Drawing.Size(197, 33);
            this.cmbDirection.TabIndex = 19;
            this.cmbDirection.SelectedIndexChanged += new System.EventHandler(this.cmbDirection_SelectedIndexChanged);
            // 
            // pnlColWheel
            // 
            this.pnlColWheel.Location = new System.Drawing.Point(746, 148);
            this.pnlColWheel.Name = "pnlColWheel";
            this.pnlColWheel.Size = new System.Drawing.Size(197, 171);
            this.pnlColWheel.TabIndex = 20;
            // 
            // pnlTransparency
            // 
            this.pnlTransparency.Controls.Add(this.panel3);
            this.pnlTransparency.Controls.Add(this.label2);
            this.pnlTransparency.Location = new System.Drawing.Point(748, 362);
            this.pnlTransparency.Name = "pnlTransparency";
            this.pnlTransparency.Size = new System.Drawing.Size(197, 42);
            this.pnlTransparency.TabIndex = 22;
            // 
            // panel3
            // 
            this.panel3.Location = new System.Drawing.Point(2, 203);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(118, 24);
            this.panel3.TabIndex = 19;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.label2.Location = new System.Drawing.Point(-1, 184);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(121, 15);
            this.label2.TabIndex = 18;
            this.label2.Text = "Amplitude Threshold:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTransp
            // 
            this.lblTransp.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblTransp.Location = new System.Drawing.Point(770, 322);
            this.lblTransp.Name = "lblTransp";
            this.lblTransp.Size = new System.Drawing.Size(150, 37);
            this.lblTransp.TabIndex = 21;
            this.lblTransp.Text = "Transparency";
            this.lblTransp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnDefRegs
            // 
            this.btnDefRegs.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F);
            this.btnDefRegs.Location = new System.Drawing.Point(560, 476);
            this.btnDefRegs.Name = "btnDefRegs";
            this.btnDefRegs.Size = new System.Drawing.Size(36, 31);
            this.btnDefRegs.TabIndex = 19;
            this.btnDefRegs.Text = "...";
            this.btnDefRegs.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnDefRegs.UseVisualStyleBackColor = true;
            this.btnDefRegs.Click += new System.EventHandler(this.btnDefRegs_Click);
            // 
            // lblDefRegs
            // 
            this.lblDefRegs.Font = new System.Drawing.Font("Segoe UI", 14.25F);
            this.lblDefRegs.Location = new System.Drawing.Point(165, 477);
            this.lblDefRegs.Name = "lblDefRegs";
            this.lblDefRegs.Size = new System.Drawing.Size(388, 28);
            this.lblDefRegs.TabIndex = 18;
            this.lblDefRegs.Text = "Define Regions  for Spectrum Calculations:";
            this.lblDefRegs.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PhaseMapPrefsControl_Uncal
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            // The larger client size fits the touch-sized spectrum placeholder of 730 x 417 and
            // the right-hand column.
            this.ClientSize = new System.Drawing.Size(949, 513);
            this.Controls.Add(this.cmbHdrFreq);
            this.Controls.Add(this.btnDefRegs);
            this.Controls.Add(this.pnlTransparency);
            this.Controls.Add(this.lblDefRegs);
            this.Controls.Add(this.lblTransp);
            this.Controls.Add(this.pnlColWheel);
            this.Controls.Add(this.cmbDirection);
            this.Controls.Add(this.lblDirection);
            this.Controls.Add(this.pnlAmpThreshold);
            this.Controls.Add(this.lblColorWheel);
            this.Controls.Add(this.lblAmpThreshold);
            this.Controls.Add(this.cmbMode);
            this.Controls.Add(this.lblMode);
            this.Controls.Add(this.pnlFreq);
            this.Controls.Add(this.lblFreq);
            this.Controls.Add(this.pnlSpectrum);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PhaseMapPrefsControl_Uncal";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Phase Map";
            // Close, Shown and VisibleChanged are wired the same way as in the default layout, so
            // hide-and-save works in both modes.
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PhaseMapPrefsControl_FormClosing);
            this.Shown += new System.EventHandler(this.PhaseMapPrefsControl_Shown);
            this.VisibleChanged += new System.EventHandler(this.PhaseMapPrefsControl_VisibleChanged);
            this.pnlAmpThreshold.ResumeLayout(false);
            this.pnlTransparency.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion  Windows Form Designer generated code
    }
}
