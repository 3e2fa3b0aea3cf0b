/*
 * Lets the user edit the motion map preferences held by a calculator and shows that calculator's
 * spectrum, where a frequency of interest can be picked. The constructor builds either the
 * standard or touch layout, then swaps the designer placeholder panels for two custom sliders, a
 * numeric text box and a spectrum plot. SetMotionMapCalculator must run before most other members,
 * because nearly every handler dereferences _mmc and _prefs. Control handlers write into _prefs.
 * Events from _prefs and the calculator come back through _prefs_PrefsChanged, _mmc_SpectChanged
 * and _mmc_PaletteChanged, and UpdateControls is the shared resync step. The _autoSet flag marks
 * programmatic control changes so their handlers do not write back into _prefs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

using LorraRex;
using QUAVIREX.Common;
using QUAVIREX.Calculations;
using ImageAccess;

namespace QUAVIREX.Shared.Controls
{
	public partial class MotionMapPrefsControl_Uncal : System.Windows.Forms.Form
	{
		private QUAVIREX_log _logger;
		/// <summary>
		/// Chooses whether the plot's X axis shows Hz or CPM; any other value counts as CPM.
		/// </summary>
		private enFreqUnits _defFreqUnits;
		/// <summary>
		/// Null until SetMotionMapCalculator runs; supplies the palettes, preferences, basis file
		/// header and bar bitmaps.
		/// </summary>
		private MotionMapCalculator_Uncal _mmc;
		/// <summary>
		/// Taken from _mmc.Preferences; this is the state that every control reads from and writes
		/// to.
		/// </summary>
		private MotionMapPrefs_Uncal _prefs;
		/// <summary>
		/// Takes the place, size and tab index of pnlLimitSlider and edits the low and high map
		/// limits.
		/// </summary>
		private PaletteSlider_Uncal _sliderMapLimits;
		private ColorSlider _sliderTransparency;
		/// <summary>
		/// Takes the place of pnlFreq and shows the frequency of interest in the X axis's display
		/// units, not in the stored units.
		/// </summary>
		private FloatTextBox _textBoxFreq;
		private QuavirexPlotXY _plot;

		private const int MIN_LINE = 2;

		/// <summary>
		/// Left placement is used while the transparency slider is shown; centre placement, midway
		/// between the two sliders, is used while it is hidden.
		/// </summary>
		Point _leftSliderLoc, _centerSliderLoc;
		/// <summary>
		/// These hold the label's horizontal centre rather than its left edge, so UpdateControls
		/// subtracts half the label width when placing it.
		/// </summary>
		Point _leftLabelLoc, _centerLabelLoc;
		/// <summary>
		/// Records which placement is current, so UpdateControls moves the slider and label only
		/// when ShowTransparency flips.
		/// </summary>
		private bool _locsLeft;
		/// <summary>
		/// Called to start filtering around the chosen frequency; when null, InitFiltering does
		/// nothing.
		/// </summary>
		private InitFilterForSpectFreqDelegate _ifsfd;
		/// <summary>
		/// Returns the current recording's properties; both the delegate and its result are checked
		/// for null before use.
		/// </summary>
		private GetRecordingPropertiesDelegate _grpd;
		/// <summary>
		/// When false, the plot is hidden and its point selections and right-click items are
		/// ignored.
		/// </summary>
		private bool _allowSpectra;
		/// <summary>
		/// Set only through LimitMapFmax; UpdateFrequency caps typed frequencies at _mapFmaxLimit
		/// while this is true.
		/// </summary>
		private bool _limitMapFmax;
		private float _mapFmaxLimit;

		/// <summary>
		/// Shared by both sliders and rebuilt by PrepMenuRtClk each time one of them asks for it.
		/// </summary>
		ContextMenu _mnuRightClick = new ContextMenu();
		/// <summary>
		/// Filter low cutoffs, rounded and sorted; index i matches item i of cmbHdrFreq.
		/// </summary>
		private List<Single> _hdrFreqs = new List<Single>();

		/// <summary>
		/// Set while code changes controls itself; the handlers that check it skip writing to
		/// _prefs and avoid re-entering UpdateControls.
		/// </summary>
		private bool _autoSet;
		/// <summary>
		/// Set by typing in _textBoxFreq and cleared by UpdateFrequency; the text is read back into
		/// _prefs only while this is set.
		/// </summary>
		private bool _textBoxFreqChanged;

		/// <summary>
		/// The recalc argument is passed on only when the calculator has a basis file header;
		/// otherwise it is false.
		/// </summary>
		public delegate void PrefsChangedHandler( object sender, MotionMapPrefs_Uncal prefs, bool recalc );
		public event PrefsChangedHandler PrefsChanged;

		public delegate void DefineRegionsHandler( object sender );
		public event DefineRegionsHandler DefineRegions;

		public MotionMapPrefsControl_Uncal ( QUAVIREX_log logger, enFreqUnits defFreqUnits, InitFilterForSpectFreqDelegate ifsfd,
											   GetRecordingPropertiesDelegate grpd, bool allowSpectra, bool touchUIMode = false )
		{
			// Touch mode loads the larger layout. The DevExpress WindowsFormsSettings values are
			// static, so they change every DevExpress editor in the process.
			if (touchUIMode)
			{
				InitializeComponentTouchUI();
				DevExpress.XtraEditors.WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
				DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.True;
			}
			else
				InitializeComponent();

			_logger = logger;

			_defFreqUnits = defFreqUnits;
			_ifsfd = ifsfd;
			_grpd = grpd;
			_allowSpectra = allowSpectra;

			// The standard control would not accommodate us changing the orientation from horizontal to vertical.
			// As such, we will create our own slider control and substitute it in the design view

			cmbPalette.Items.Clear();

			// Each placeholder is swapped the same way: copy its size, location and tab index,
			// then remove it from Controls and add the replacement.
			_sliderMapLimits = new PaletteSlider_Uncal();
			_sliderMapLimits.Name = "sliderMapLimits";
			_sliderMapLimits.Orientation = Orientation.Vertical;
			_sliderMapLimits.BarInnerColor = Color.LightGray;
			_sliderMapLimits.BarOuterColor = Color.DarkGray;
			_sliderMapLimits.ThumbPenColor = Color.FromArgb( 75, 75, 75 );
			_sliderMapLimits.ThumbSize = touchUIMode ? 24 : 10;
			_sliderMapLimits.ValuesChanged += new PaletteSlider_Uncal.ValuesChangedHandler( _sliderMapLimits_ValuesChanged );
			_sliderMapLimits.Visible = true;
			_sliderMapLimits.TabStop = true;
			_sliderMapLimits.TabIndex = pnlLimitSlider.TabIndex;
			_sliderMapLimits.SetContextMenuProvider( ShowContextMenu );
			_sliderMapLimits.Size = pnlLimitSlider.Size;
			_sliderMapLimits.Location = pnlLimitSlider.Location;
			Controls.Remove(pnlLimitSlider);
			Controls.Add(_sliderMapLimits);

			_sliderTransparency = new ColorSlider(false);
			_sliderTransparency.Orientation = Orientation.Vertical;
			_sliderTransparency.BarInnerColor = Color.LightGray;
			_sliderTransparency.BarOuterColor = Color.DarkGray;
			_sliderTransparency.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
			_sliderTransparency.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
			_sliderTransparency.ThumbPenColor = Color.FromArgb(75, 75, 75);
			_sliderTransparency.ThumbSize = touchUIMode ? 24 : 10;
			// Transparency runs from 1 to 100 and is copied straight to _prefs.Transparency.
			_sliderTransparency.Minimum = 1;
			_sliderTransparency.Maximum = 100;
			_sliderTransparency.ValueChanged += new EventHandler( _sliderTransparency_ValueChanged );
			_sliderTransparency.Visible = true;
			_sliderTransparency.TabStop = true;
			_sliderTransparency.TabIndex = pnlTransparencySlider.TabIndex;
			_sliderTransparency.SetContextMenuProvider( ShowContextMenu );
			_sliderTransparency.Size = pnlTransparencySlider.Size;
			_sliderTransparency.Location = pnlTransparencySlider.Location;
			Controls.Remove(pnlTransparencySlider);
			Controls.Add(_sliderTransparency);

			_textBoxFreq = new FloatTextBox();
			if( touchUIMode )
			{
				_textBoxFreq.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			}
			_textBoxFreq.Size = new Size( pnlFreq.Width, 27 );
			// Centres the box vertically on the panel; for example, in the standard layout pnlFreq
			// has Y 24 and height 27, so a 27-high box lands at 24 + 13 - 13 = 24.
			_textBoxFreq.Location = new Point( pnlFreq.Location.X, pnlFreq.Location.Y + pnlFreq.Height / 2 - _textBoxFreq.Height / 2 );
			_textBoxFreq.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			_textBoxFreq.Name = "_textBoxFreq";
			_textBoxFreq.Text = string.Empty;
			_textBoxFreq.TextAlign = HorizontalAlignment.Right;
			_textBoxFreq.Visible = true;
			_textBoxFreq.KeyPress += new System.Windows.Forms.KeyPressEventHandler(_textBoxFreq_KeyPress);
			_textBoxFreq.Leave += new System.EventHandler(_textBoxFreq_Leave);
			_textBoxFreq.TabStop = true;
			_textBoxFreq.TabIndex = pnlFreq.TabIndex;
			Controls.Remove(pnlFreq);
			Controls.Add(_textBoxFreq);

			_leftSliderLoc = _sliderMapLimits.Location;
			// In the standard layout the sliders sit at X 518 and 589, so the centred slider goes
			// to X (518 + 589) / 2 = 553 with the same Y of 54.
			_centerSliderLoc = new Point((_sliderMapLimits.Location.X + _sliderTransparency.Location.X)/2, _sliderMapLimits.Location.Y );

			_leftLabelLoc = new Point(lblLimits.Location.X + lblLimits.Width/2, lblLimits.Location.Y );
			// Standard layout: the Limits label centre is 500 + 29 = 529 and the Transparency
			// label centre is 566 + 37 = 603, so the centred label centre is 566.
			_centerLabelLoc = new Point((lblLimits.Location.X + lblLimits.Width/2 + lblTransparency.Location.X + lblTransparency.Width/2)/2, lblLimits.Location.Y );

			// The limits slider starts at its designer position, which is the left placement.
			_locsLeft = true;

			// The frequency entry stays hidden until UpdateControls or ResetForRecording decides
			// that frequency mode applies.
			lblFreq.Visible = false;
			_textBoxFreq.Visible = false;

			_plot = new QuavirexPlotXY();
			_plot.Location = pnlSpectrum.Location;
			_plot.Size = pnlSpectrum.Size;
			_plot.TabStop = true;
			_plot.TabIndex = pnlSpectrum.TabIndex;
			Controls.Remove(pnlSpectrum);
			Controls.Add(_plot);

			// SetupSpectrumPlot sets the plot up first; the lines after it override the Y-axis
			// label, tick labels and cursor style.
			_plot.BeginUpdate();
			QuavirexPlotSetup.SetupSpectrumPlot( _plot, null );
			_plot.YAxisLabel = string.Empty;
			_plot.ShowYAxisTickLabels = false;
			_plot.CursorMode = PlotCursorMode.Single;
			_plot.CursorFlag = PlotCursorFlagType.Circle;
			_plot.CursorLineLength = 50;
			_plot.CursorColor = QuavirexPlotSetup.ColorSpecFreqSyncMarker;
			_plot.MicroCursor = false;
			_plot.AutoScaleYAxisToXAxisRange = true;

			// The handler is attached before the display unit is set below, so it must cope with
			// _prefs still being null.
			_plot.AxisUnitChange += new QuavirexPlot.AxisUnitChangeDelegate( _plot_AxisUnitChange );
			if( _defFreqUnits == enFreqUnits.Hertz )
				((FrequencyAxis)_plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
			else
				((FrequencyAxis)_plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Cpm;

			// Called after the unit is chosen, so the label names the right unit.
			SetFreqLabel();

			_plot.EndUpdate();

			_plot.PointSelected += new QuavirexPlot.PointSelectDelegate( Plot_PointSelected );
			_plot.RightClicked += new QuavirexPlot.RightClickDelegate(Plot_RightClicked);

			_plot.Visible = _allowSpectra;
			_plot.TouchUIMode = touchUIMode;
		}

		/// <summary>
		/// Only frequencies typed into the text box are capped; those set by plot clicks or the HDR
		/// list are not.
		/// </summary>
		public void LimitMapFmax(bool limit, float fmax=0)
		{
			_limitMapFmax = limit;
			_mapFmaxLimit = fmax;
		}

		public bool AllowSpectra
		{
			get
			{
				return _allowSpectra;
			}
			set
			{
				// The controls are resynced only on a real change, because UpdateControls touches
				// many controls.
				if( _allowSpectra != value )
				{
					_allowSpectra = value;
					UpdateControls();
				}
			}
		}

		/// <summary>
		/// Adds items to the plot's own menu only for clicks on the plot area, not on an axis or
		/// the cursor info. A separator is inserted only when the menu already has items.
		/// </summary>
		private void Plot_RightClicked(object oSender, System.Drawing.PointF pt,
			QuavirexPlot.PlotClickType type, ref System.Windows.Forms.ContextMenuStrip mnuContextMenu)
		{
			if (!_allowSpectra) return;

			if (type != QuavirexPlot.PlotClickType.X_Axis && type != QuavirexPlot.PlotClickType.Y_Axis && type != QuavirexPlot.PlotClickType.CursorInfo)
			{
				// The filter submenu needs a positive frequency in the box, because that value
				// becomes the filter centre shown in the caption.
				if( _textBoxFreq.Text.Length>0 && _textBoxFreq.Value > 0 )
				{
					if ( mnuContextMenu.Items.Count > 0)
						mnuContextMenu.Items.Add("-");

					string units = FreqUnitString;

					ToolStripMenuItem taskMenu = new ToolStripMenuItem( ContextMenuHelper.GetContextMenuText( ContextMenuHelper.ContextMenuItems.InitFilter ) +
						_textBoxFreq.Text + " " + units );
					taskMenu.Name = ContextMenuHelper.GetContextMenuText( ContextMenuHelper.ContextMenuItems.InitFilter );

					ToolStripMenuItem menuItem = new ToolStripMenuItem( ContextMenuHelper.GetContextMenuText( ContextMenuHelper.ContextMenuItems.InitFiltManual ),
						null, new EventHandler(InitFiltManual_Click));
					menuItem.Name = ContextMenuHelper.GetContextMenuKey( ContextMenuHelper.ContextMenuItems.InitFiltManual );
					menuItem.Enabled = true;
					taskMenu.DropDownItems.Add(menuItem);

					menuItem = new ToolStripMenuItem(ContextMenuHelper.GetContextMenuText( ContextMenuHelper.ContextMenuItems.InitFiltHdr ), null, new EventHandler(InitFiltHdr_Click));
					menuItem.Name = ContextMenuHelper.GetContextMenuKey( ContextMenuHelper.ContextMenuItems.InitFiltHdr );
					menuItem.Enabled = true;
					taskMenu.DropDownItems.Add(menuItem);

					mnuContextMenu.Items.Add(taskMenu);
				}

				if (mnuContextMenu.Items.Count > 0)
					mnuContextMenu.Items.Add("-");

				ToolStripMenuItem plotMenu = new ToolStripMenuItem("Plot Options", null, new EventHandler(OnPlotOptions));
				mnuContextMenu.Items.Add(plotMenu);
			}
		}

		/// <summary>
		/// The harmonic count is clamped to 2..50 before the dialog sees it; for example, 0 becomes
		/// 2 and 80 becomes 50.
		/// </summary>
		private void OnPlotOptions(Object obj, EventArgs args)
		{
			bool harmonicMode = _plot.CursorMode == PlotCursorMode.Harmonic;
			int harmonicCount = _plot.HarmonicCursorCount;
			if(harmonicCount < 2) harmonicCount = 2;
			if(harmonicCount > 50) harmonicCount = 50;
			MapCtlPlotOptions dialog = new MapCtlPlotOptions();
			dialog.SetPreferences(harmonicMode, harmonicCount );
			// The plot changes only on OK; cancelling leaves the cursor mode and count as they
			// were.
			if(dialog.ShowDialog() == DialogResult.OK)
			{
				dialog.GetPreferences(out harmonicMode, out harmonicCount);
				_plot.CursorMode = harmonicMode ? PlotCursorMode.Harmonic : PlotCursorMode.Single;
				_plot.HarmonicCursorCount = harmonicCount;
			}
		}

		private void InitFiltManual_Click(Object obj, EventArgs args)
		{
			InitFiltering( enFilterMode.Manual );
		}

		private void InitFiltHdr_Click(Object obj, EventArgs args)
		{
			InitFiltering( enFilterMode.Fabricate );
		}

		/// <summary>
		/// Manual and Fabricate differ only in the mode passed to the callback.
		/// </summary>
		private void InitFiltering( enFilterMode mode )
		{
			if( _ifsfd == null ) { return; }

			// UnscaleValue turns the displayed value back into the axis's stored units, which is
			// what the callback receives as its centre frequency.
			float centerFreqHz = DrawingMath.ToFloat( _plot.XAxis.UnscaleValue( _textBoxFreq.Value ) );

			ImageAccess.MotionBasisFileHeader_Uncal bh = _mmc.BasisFileHeader;
			// Nothing is sent when there is no header or it reports no pixel frequencies.
			if ( bh == null || bh.TotalPixFreq<=0 ) { return; }
			// The combo index is cast straight to enMotMapSpecType; SetMotionMapCalculator and
			// _mmc_SpectChanged rely on the same index-to-value match.
			_ifsfd( null, enDirection.X, mode, centerFreqHz, bh.GetActiveSpec((enMotMapSpecType)cmbMode.SelectedIndex ), bh.DeltaFreq );
		}

		private FrequencyAxis.FrequencyUnits PlotFrequencyUnit
		{
			get
			{
				// Falls back to Hz when there is no plot yet or the X axis is not a FrequencyAxis.
				if (_plot == null || _plot.XAxis == null || (!(_plot.XAxis is FrequencyAxis)) )
					return FrequencyAxis.FrequencyUnits.Hz;

				return ((FrequencyAxis)_plot.XAxis).FrequencyDisplay;
			}
		}

		public enFreqUnits DefaultFrequencyUnits
		{
			get
			{
				return _defFreqUnits;
			}
			// Needs SetMotionMapCalculator to have run, because _prefs.Frequency is read to refill
			// the box in the new units.
			set
			{
				if( _defFreqUnits != value )
				{
					_defFreqUnits = value;

					if( _defFreqUnits == enFreqUnits.Hertz )
						((FrequencyAxis)_plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
					else
						((FrequencyAxis)_plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Cpm;

					// The stored frequency does not change; only its displayed value is
					// re-expressed, for example the same frequency shown in Hz and then in CPM.
					_textBoxFreq.Value = DrawingMath.ToFloat( _plot.XAxis.ScaleValue( _prefs.Frequency ) );
					SetFreqLabel();
					UpdateFrequency();
				}
			}
		}

		private void SetFreqLabel()
		{
			lblFreq.Text = "Frequency of Interest (" + FreqUnitString + "):";
		}

		private string FreqUnitString
		{
			get
			{
				// Any display unit other than Hz or CPM is labelled as orders.
				if( PlotFrequencyUnit == FrequencyAxis.FrequencyUnits.Hz )
					return "Hz";
				else if( PlotFrequencyUnit == FrequencyAxis.FrequencyUnits.Cpm )
					return "CPM";
				else
					return "Orders";
			}
		}

		/// <summary>
		/// Subscribes to the calculator, fills the palette list, takes its preferences and pushes
		/// them into the controls under _autoSet. It then runs UpdateControls and a direct spectrum
		/// refresh so the plot fills without waiting for an event.
		/// </summary>
		public void SetMotionMapCalculator( MotionMapCalculator_Uncal mmc )
		{
			_mmc = mmc;
			_mmc.SpectChanged += new MotionMapCalculator_Uncal.ChangeHandler( _mmc_SpectChanged );
			_mmc.PaletteChanged += new MotionMapCalculator_Uncal.ChangeHandler( _mmc_PaletteChanged );

			cmbPalette.Items.Clear();
			foreach( MotionMapPalette_Uncal pal in _mmc.AvailablePalettes )
				cmbPalette.Items.Add( pal.Name );

			_prefs = _mmc.Preferences;

			_autoSet = true;

			// Runs under _autoSet, so cmbMode_SelectedIndexChanged does not write the value back
			// or refresh the spectrum here.
			cmbMode.SelectedIndex = (int)_prefs.MotMapSpecType;

			if( _prefs != null )
			{
				_prefs.PrefsChanged += new MotionMapPrefs_Uncal.PrefsChangedHandler( _prefs_PrefsChanged );
				_prefs.ExternFreqChange += new MotionMapPrefs_Uncal.ExternFreqChangeHandler(_prefs_ExternFreqChange);

				_sliderMapLimits.SetMotionMapCalculator( _mmc );

				// Called before the autoscale flag and limits are read, so the controls show the
				// values it leaves.
				_prefs.ResetScale();

				chkAutoscale.Checked = _prefs.Autoscale;

				int setIndex = -1;
				for( int i=0; i<cmbPalette.Items.Count; i++ )
				{
					if( ((string)cmbPalette.Items[i]) == _prefs.PaletteName )
					{
						setIndex = i;
						break;
					}
				}

				_sliderMapLimits.ScaledValueLow = _prefs.LowLimit;
				_sliderMapLimits.ScaledValueHigh = _prefs.HighLimit;
				_sliderMapLimits.ShowLowThumb = !_mmc.Palette.IsThreshold;
				_sliderTransparency.Value = _prefs.Transparency;
				// cmbPalette_SelectedIndexChanged does not check _autoSet, so this assignment can
				// still call _mmc.SetPalette with the matched name.
				cmbPalette.SelectedIndex = setIndex;
				// Bar bitmaps are rebuilt only while the limits slider is shown; the same rule is
				// repeated wherever they are reset.
				if ( _sliderMapLimits.Visible )
				{
					_mmc.ResetBarBitmaps();
				}
			}

			_autoSet = false;

			UpdateControls();
			// Called directly with a null sender to build the plot now.
			_mmc_SpectChanged( null );
		}

		public void Reset()
		{
			if( _plot != null )
				_plot.ClearData( true );
		}

		/// <summary>
		/// Adjusts the controls for a newly loaded recording, with preference edits bracketed by
		/// AccumulateChanges and control edits by _autoSet.
		/// </summary>
		public void ResetForRecording( ImageAccess.RecordingProperties recProps )
		{
			_prefs.AccumulateChanges = true;

			_autoSet = true;

			_plot.Visible = _allowSpectra;

			chkShowFreq.Visible = _allowSpectra;
			// Without spectra the checkbox is hidden, so frequency mode is forced on and the map
			// cannot be left in an unreachable state.
			if( !_allowSpectra && !chkShowFreq.Checked )
			{
				chkShowFreq.Checked = true;
				_prefs.MapMode = enMotMapMode.Frequency;
			}

			// A fabricated recording must have filters; their cutoffs replace the free-text
			// frequency with a fixed list.
			if ( recProps != null && recProps.IsFabricated )
			{
				if ( recProps.NumFiltersApplied <= 0 )
					throw ( new Exception( "MotionMapPrefsControl_Uncal.ResetForRecording - HDR recording with no filters applied!" ) );

				lblFreq.Visible = false;

				if( _prefs.MapMode != enMotMapMode.Frequency )
					_prefs.MapMode = enMotMapMode.Frequency;

				_hdrFreqs.Clear();
				cmbHdrFreq.Items.Clear();
				foreach ( FilterDefinition freq in recProps.AppliedFilters )
					_hdrFreqs.Add((float)Math.Round(freq.LowCutoff, 2));
				_hdrFreqs.Sort();
				foreach ( Single freq in _hdrFreqs )
					cmbHdrFreq.Items.Add(freq.ToString());

				cmbHdrFreq.Visible = true;
				// cmbHdrFreq_SelectedIndexChanged does not check _autoSet, so this selects
				// frequency mode and stores the lowest cutoff as the frequency.
				cmbHdrFreq.SelectedIndex = 0;

				_textBoxFreq.Visible = false;
				lblFreq.Visible = true;
			}
			else
			{
				// For ordinary recordings the text entry follows the checkbox and the HDR list is
				// hidden.
				_textBoxFreq.Visible = chkShowFreq.Checked;
				lblFreq.Visible = chkShowFreq.Checked;
				cmbHdrFreq.Visible = false;
			}

			_autoSet = false;

			_prefs.AccumulateChanges = false;
		}

		void _prefs_ExternFreqChange(object sender)
		{
			UpdateControls();
		}

		/// <summary>
		/// Keeps the palette combo and _prefs.PaletteName in step with the palette the calculator
		/// holds. It does nothing before the calculator is initialized.
		/// </summary>
		private void _mmc_PaletteChanged( object sender )
		{
			if( _mmc == null || !_mmc.Initialized ) return;

			int setIndex = -1;

			for( int i=0; i<cmbPalette.Items.Count; i++ )
			{
				if( ((string)cmbPalette.Items[i]) == _mmc.Palette.Name )
				{
					setIndex = i;
					break;
				}
			}

			// The calculator's palette must be one of the names loaded into the combo; otherwise
			// this throws.
			if( setIndex < 0 )
				throw new Exception( "MotionMapPrefsControl._mmc_PaletteChanged - Palette inconsistency!" );

			cmbPalette.SelectedIndex = setIndex;

			UpdateControls();

			if ( _sliderMapLimits.Visible )
			{
				_mmc.ResetBarBitmaps();
			}

			// Written only when it differs, so an unchanged name sets nothing on _prefs.
			if( _prefs.PaletteName != _mmc.Palette.Name )
				_prefs.PaletteName = _mmc.Palette.Name;
		}

		/// <summary>
		/// Rebuilds the spectrum plot from the calculator's active spectrum, or hides it when there
		/// are no contours, and then resyncs the controls.
		/// </summary>
		private void _mmc_SpectChanged( object sender )
		{
			if( _mmc == null || !_mmc.Initialized ) return;

			MotionBasisFileHeader_Uncal basisHdr = _mmc.BasisFileHeader;
			// With no contours, the plot is cleared and hidden. For non-fabricated recordings the
			// frequency is reset to -1, which UpdateFrequency shows as an empty box.
			if( basisHdr == null || basisHdr.TotalNumContours <= 0 )
			{
				_plot.ClearData( true );
				_plot.Visible = false;

				// _grpd is checked for null here, as in UpdateControls and the spectrum branch
				// below.
				RecordingProperties rec = _grpd != null ? _grpd() : null;

				if( rec != null && ( ! rec.IsFabricated ))
				{
					// This assignment is not under _autoSet, so chkShowFreq_CheckedChanged runs
					// and sets MapMode to match the checkbox.
					chkShowFreq.Checked = rec.IsStereo;
					lblFreq.Visible = false;
					_textBoxFreq.Visible = false;

					_textBoxFreq.Text = string.Empty;
					_prefs.Frequency = -1;
				}
			}
			else
			{
				Data1Num spec = new Data1Num();

				if( _mmc.BasisFileHeader == null )
					throw ( new Exception( "MotionBasisFileHeader not found!" ) );

				// Spectrum mode could have been changed through another means
				if (cmbMode.SelectedIndex != (int)_prefs.MotMapSpecType)
				{
					// _autoSet keeps cmbMode_SelectedIndexChanged from writing back and from
					// calling this method again.
					_autoSet = true;
					cmbMode.SelectedIndex = (int)_prefs.MotMapSpecType;
					_autoSet = false;
				}

				float[] basis = basisHdr.GetActiveSpec( _prefs.MotMapSpecType );
				if( basis != null )
				{
					// Create Spectrum data
					int validFreqs = basis.Length;

					// Limit frequency range for HDR recordings to the highest filter
					if (_grpd != null)
					{
						RecordingProperties recProps = _grpd();
						if (recProps != null && recProps.IsFabricated)
						{
							// HDR spectra stop at the recording's Fmax; for example, Fmax 50 with
							// DeltaFreq 0.5 gives 100 bins, capped at the array length.
							validFreqs = (int)(recProps.Fmax / basisHdr.DeltaFreq);
						}
						if (validFreqs > basis.Length)
							validFreqs = basis.Length;
					}

					// The first two bins are left off the plot, and the X offset 2 * DeltaFreq
					// keeps the remaining bins at their true frequencies.
					int startPoint = 2;

					// This first Populate only serves to read the data limits; its lower Y limit
					// becomes the baseline.
					spec.Populate( validFreqs - startPoint, basis, startPoint, basisHdr.DeltaFreq, startPoint * basisHdr.DeltaFreq );
					object oy1, oy2;
					spec.GetDataLimits( 1, out oy1, out oy2 );
					float baseline = DrawingMath.ToFloat( oy1 );

					// Subtracts the baseline so the plotted curve starts at zero; for example,
					// with a baseline of 5, bins 5, 8 and 6 become 0, 3 and 1.
					float[] values = new float[validFreqs];
					for( int i=0; i<validFreqs; i++ )
						values[i] = basis[i] - baseline;
					spec.Populate( values.Length - startPoint, values, startPoint, basisHdr.DeltaFreq, startPoint * basisHdr.DeltaFreq );

					// The current X range is saved and restored only when data was already shown,
					// so a refresh keeps the user's zoom while the first load uses the default
					// range.
					bool dataExists = _plot.DataSets > 0;

					object oRangeLow, oRangeUp;
					_plot.XAxis.GetRangeOffset( out oRangeLow, out oRangeUp );
					_plot.SetData((Data) spec);
					_plot.SetDataRPM( 0, _mmc.AssetSpeed );

					if( dataExists )
						_plot.XAxis.SetRangeOffset( oRangeLow, oRangeUp );

					_plot.Visible = _allowSpectra;
					_plot.Invalidate();
				}
			}

			UpdateControls();
		}

		/// <summary>
		/// Pulls limits, palette and autoscale from _prefs into the controls under _autoSet, then
		/// forwards the change to this form's PrefsChanged subscribers.
		/// </summary>
		private void _prefs_PrefsChanged( object sender, bool recalc )
		{
			_autoSet = true;

			if( _sliderMapLimits.ScaledValueHigh != _prefs.HighLimit ||
				_sliderMapLimits.ScaledValueLow != _prefs.LowLimit )
			{
				// Set only when a limit differs; under _autoSet the slider's ValuesChanged handler
				// does not write back to _prefs.
				_sliderMapLimits.SetScaledValues( _prefs.LowLimit, _prefs.HighLimit );
			}

			if( (string)cmbPalette.SelectedItem != _prefs.PaletteName )
			{
				int setIndex = -1;

				for( int i=0; i<cmbPalette.Items.Count; i++ )
				{
					if( ((string)cmbPalette.Items[i]) == _mmc.Palette.Name )
					{
						setIndex = i;
						break;
					}
				}

				if( setIndex < 0 )
					throw new Exception( "MotionMapPrefsControl._prefs_PrefsChanged - Palette inconsistency!" );

				cmbPalette.SelectedIndex = setIndex;

				if ( _sliderMapLimits.Visible )
				{
					_mmc.ResetBarBitmaps();
				}
			}

			if( chkAutoscale.Checked != _prefs.Autoscale )
				chkAutoscale.Checked = _prefs.Autoscale;

			_autoSet = false;

			// A recalculation is requested only when there is a basis file header to recalculate
			// from.
			if (PrefsChanged != null) PrefsChanged( this, _prefs, recalc && ( _mmc.BasisFileHeader != null ) );
		}

		private void _sliderTransparency_ValueChanged(object sender, EventArgs e)
		{
			if( _autoSet ) return;
			_prefs.Transparency = _sliderTransparency.Value;
		}

		private void _sliderMapLimits_ValuesChanged(object sender, float valueLow, float valueHigh)
		{
			// Programmatic limit changes skip the write-back, but the bar bitmaps below are still
			// rebuilt so the slider shows the new limits.
			if( !_autoSet )
			{
				_prefs.LowLimit = valueLow;
				_prefs.HighLimit = valueHigh;
			}

			if ( _sliderMapLimits.Visible )
			{
				_mmc.ResetBarBitmaps();
			}
		}

		/// <summary>
		/// A user close only hides the form so the same instance can be shown again; an application
		/// exit and other close reasons let it close.
		/// </summary>
		private void MotionMapPrefsControl_FormClosing(object sender, FormClosingEventArgs e)
		{
			if( e.CloseReason == CloseReason.ApplicationExitCall )
				return;
			if( e.CloseReason == CloseReason.UserClosing )
			{
				e.Cancel = true;
				Hide();
			}
		}
		/// <summary>
		/// Central resync from _prefs to the controls, also run after most user actions. It forces
		/// frequency mode for stereo recordings, places the limits slider and sets the plot cursor
		/// on the frequency of interest.
		/// </summary>
		private void UpdateControls()
		{
			bool isStereoRec = false;
			if( _grpd != null )
			{
				RecordingProperties rec = _grpd();
				if( rec != null )
					isStereoRec = rec.IsStereo;
			}
			// Stereo recordings are always shown in frequency mode, and the checkbox is hidden so
			// this cannot be undone.
			if( isStereoRec && !chkShowFreq.Checked )
			{
				_autoSet = true;
				chkShowFreq.Checked = true;
				_prefs.MapMode = enMotMapMode.Frequency;
				if( _prefs.Frequency <= 0 )
					_mmc.SetDefaultFrequency();
				_autoSet = false;
			}
			chkShowFreq.Visible = !isStereoRec;

			if( _prefs.ShowTransparency && !_locsLeft )
			{
				_sliderMapLimits.Location = _leftSliderLoc;
				lblLimits.Location = new Point( _leftLabelLoc.X - lblLimits.Width/2, _leftLabelLoc.Y );
				_locsLeft = true;
			}

			// For example, with transparency hidden in the standard layout, the slider moves to X
			// 553 and the label to X 566 - 29 = 537.
			if( !_prefs.ShowTransparency && _locsLeft )
			{
				_sliderMapLimits.Location = _centerSliderLoc;
				lblLimits.Location = new Point( _centerLabelLoc.X - lblLimits.Width/2, _centerLabelLoc.Y );
				_locsLeft = false;
			}

			_sliderMapLimits.ShowLowThumb = !_mmc.Palette.IsThreshold;
			lblTransparency.Visible = _prefs.ShowTransparency;
			_sliderTransparency.Visible = _prefs.ShowTransparency;

			_autoSet = true;

			if( !isStereoRec )
				chkShowFreq.Checked = _prefs.MapMode == enMotMapMode.Frequency;

			_textBoxFreq.Visible = chkShowFreq.Checked;
			lblFreq.Visible = chkShowFreq.Checked;

			// The cursor is placed on the plotted point nearest the stored frequency; when the
			// plot has no amplitude there, the cursors are cleared instead.
			if( _prefs.MapMode == enMotMapMode.Frequency )
			{
				// A frequency of zero or below asks the calculator for a default before the cursor
				// is placed.
				if( _prefs.Frequency <= 0 )
					_mmc.SetDefaultFrequency();

				if( _prefs.Frequency >= 0 )
				{
					float freq = _prefs.Frequency;
					object oAmp = _plot.GetAmplitudeAt( 0, freq );

					if( oAmp != null )
					{
						object[] data = new object[] { freq, oAmp, null };
						int predPnt;
						int nextPnt;
						float gradiant;

						Data d = _plot.GetData(0);
						d.Locate( data[0], data[1], data[2], out predPnt, out nextPnt, out gradiant);

						int index = predPnt;
						// Locate returns the bracketing points; a gradiant above 0.5 picks the
						// next point, so with 0.6 the cursor goes to nextPnt and with 0.4 it stays
						// on predPnt.
						if (gradiant > 0.5)
							index = nextPnt;

						_plot.CursorToPoint(0, index );
					}
					else
					{
						_plot.ClearCursors( true );
					}
				}
			}
			else
			{
				_plot.ClearCursors( true );
			}

			_autoSet = false;

			UpdateFrequency();
		}

		/// <summary>
		/// A click on the spectrum makes the clicked X the frequency of interest and switches to
		/// frequency mode.
		/// </summary>
		private void Plot_PointSelected(object oSender, int iSet, int iPoint, object oX, object oY, object oZ, bool isBump)
		{
			if( !_allowSpectra) return;

			if( _autoSet ) return;

			// Both axis ranges are saved before _prefs is changed, and set back afterwards if they
			// have moved, so picking a point keeps the current zoom.
			object oXRangeLow, oXRangeUp;
			_plot.XAxis.GetRangeOffset(out oXRangeLow, out oXRangeUp);
			object oYRangeLow, oYRangeUp;
			_plot.YAxis.GetRangeOffset(out oYRangeLow, out oYRangeUp);

			float freq = DrawingMath.ToFloat( oX );
			_prefs.Frequency = freq;

			object oXNewRangeLow, oXNewRangeUp;
			_plot.XAxis.GetRangeOffset(out oXNewRangeLow, out oXNewRangeUp);
			object oYNewRangeLow, oYNewRangeUp;
			_plot.YAxis.GetRangeOffset(out oYNewRangeLow, out oYNewRangeUp);

			if( _prefs.MapMode != enMotMapMode.Frequency )
				_prefs.MapMode = enMotMapMode.Frequency;

			if( (oXNewRangeLow != oXRangeLow) || (oXNewRangeUp != oXRangeUp) )
				_plot.XAxis.SetRangeOffset(oXRangeLow, oXRangeUp, true, false);

			if( (oYNewRangeLow != oYRangeLow) || (oYNewRangeUp != oYRangeUp) )
				_plot.YAxis.SetRangeOffset(oYRangeLow, oYRangeUp, true, false);

			UpdateControls();
		}

		/// <summary>
		/// Context menu provider for both sliders; the menu is attached only when PrepMenuRtClk
		/// produced items, which it does only for non-threshold palettes.
		/// </summary>
		private void ShowContextMenu(Object Sender)
		{
			PrepMenuRtClk();
			if(_mnuRightClick.MenuItems.Count > 0)
				((Control)Sender).ContextMenu = _mnuRightClick;
		}

		/// <summary>
		/// Rebuilt on each request and after each frequency update, so the check marks show the
		/// current FillBelow and FillAbove values.
		/// </summary>
		protected virtual void PrepMenuRtClk()
		{
			_mnuRightClick.MenuItems.Clear();

			if( !_mmc.Palette.IsThreshold )
			{
				MenuItem itemFillBelow = new MenuItem("Fill Below", new EventHandler(OnFillBelowClick));
				itemFillBelow.Enabled = true;
				itemFillBelow.Checked = _prefs.FillBelow;
				_mnuRightClick.MenuItems.Add(itemFillBelow);

				MenuItem itemFillAbove = new MenuItem("Fill Above", new EventHandler(OnFillAboveClick));
				itemFillAbove.Enabled = true;
				itemFillAbove.Checked = _prefs.FillAbove;
				_mnuRightClick.MenuItems.Add(itemFillAbove);
			}
		}

		/// <summary>
		/// Forces the calculator to recompute the map, then resyncs the controls.
		/// </summary>
		private void OnRecalcClick(object sender, EventArgs e)
		{
			_mmc.ForceMotionMapRecalculation();
			UpdateControls();
		}

		/// <summary>
		/// Only OK applies the new percentages, after which the calculator recomputes its scaling
		/// limits and the controls are resynced.
		/// </summary>
		private void OnAutoscaleLevelClick(object sender, EventArgs e)
		{
			MotionMapAutoscalePctDlg_Uncal dlg = new MotionMapAutoscalePctDlg_Uncal();

			float low, lowMid, highMid, high;
			_prefs.GetDistributionPercentages( out low, out lowMid, out highMid, out high );
			dlg.SetValues( low, lowMid, highMid, high );

			if( dlg.ShowDialog(this) == DialogResult.OK )
			{
				dlg.GetValues( out low, out lowMid, out highMid, out high );
				_prefs.SetDistributionPercentages( low, lowMid, highMid, high );
				_mmc.UpdateScalingLimits( null );
				UpdateControls();
			}
		}

		private void OnTransparencyClick(object sender, EventArgs e)
		{
			// Toggling visibility lets UpdateControls move the limits slider between its left and
			// centre places.
			_prefs.ShowTransparency = !_prefs.ShowTransparency;
			UpdateControls();
		}

		private void OnFillBelowClick(object sender, EventArgs e)
		{
			// The fill setting changes the bar images, so they are rebuilt and the slider is
			// repainted.
			_prefs.FillBelow = !_prefs.FillBelow;
			_mmc.ResetBarBitmaps();
			_sliderMapLimits.Invalidate();
			UpdateControls();
		}

		private void OnFillAboveClick(object sender, EventArgs e)
		{
			_prefs.FillAbove = !_prefs.FillAbove;
			_mmc.ResetBarBitmaps();
			_sliderMapLimits.Invalidate();
			UpdateControls();
		}

		private void OnFullClick(object sender, EventArgs e)
		{
			_prefs.MapMode = enMotMapMode.Full;
			UpdateControls();
		}

		private void OnFreqClick(object sender, EventArgs e)
		{
			_prefs.MapMode = enMotMapMode.Frequency;
			UpdateControls();
		}

		/// <summary>
		/// Only user clicks change the map mode; programmatic changes made under _autoSet are
		/// ignored.
		/// </summary>
		private void chkShowFreq_CheckedChanged(object sender, EventArgs e)
		{
			if( !_autoSet )
			{
				if( chkShowFreq.Checked )
					_prefs.MapMode = enMotMapMode.Frequency;
				else
					_prefs.MapMode = enMotMapMode.Full;

				UpdateControls();
			}
		}

		/// <summary>
		/// Resyncs when the form is first shown, since recording properties may have changed since
		/// SetMotionMapCalculator.
		/// </summary>
		private void MotionMapPrefsControl_Shown(object sender, EventArgs e)
		{
			UpdateControls();
		}

		private void _textBoxFreq_Leave(object sender, EventArgs e)
		{
			// Leaving the box commits the typed value only when the user actually edited it.
			if( _textBoxFreq.Enabled && _textBoxFreqChanged )
				UpdateFrequency();
		}

		private void _textBoxFreq_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter commits at once; other keys only mark the text as edited, unless the text is
			// being set by code.
			if( e.KeyChar == 13 ) // Carrige Return
				UpdateFrequency();
			else if( !_autoSet )
				_textBoxFreqChanged = true;
		}

		/// <summary>
		/// First commits an edited value from the box into _prefs, then always rewrites the box
		/// from the stored frequency. UpdateControls calls back into this method, but the changed
		/// flag is cleared first, so the recursion stops after one level.
		/// </summary>
		private void UpdateFrequency()
		{
			if( _textBoxFreqChanged )
			{
				_textBoxFreqChanged = false;
				// The typed value is in display units; UnscaleValue converts it back to the units
				// stored in _prefs.
				float freq = DrawingMath.ToFloat(_plot.XAxis.UnscaleValue( _textBoxFreq.Value ));

				// limit the spectrum to Fmax, if set
				if (_limitMapFmax && freq > _mapFmaxLimit)
					freq = _mapFmaxLimit;

				// Zero or negative entries are not stored; the rewrite below then puts the
				// previous stored value back in the box.
				if( freq > 0 )
					_prefs.Frequency = freq;
				UpdateControls();
			}

			_autoSet = true;
			float val = _prefs.Frequency;
			// A negative stored frequency, such as the -1 set when there are no contours, shows as
			// an empty box.
			if( val < 0 )
				_textBoxFreq.Text = string.Empty;
			else
			{
				object oVal = _plot.XAxis.ScaleValue( val );
				_textBoxFreq.Value = DrawingMath.ToFloat(oVal);
			}
			_autoSet = false;

			PrepMenuRtClk();
		}

		/// <summary>
		/// Writes the user's choice, resyncs, then rebuilds the bar images so the slider shows the
		/// new scale.
		/// </summary>
		private void chkAutoscale_CheckedChanged(object sender, EventArgs e)
		{
			if( _autoSet ) return;
			_prefs.Autoscale = chkAutoscale.Checked;
			UpdateControls();
			_mmc.ResetBarBitmaps();
		}

		/// <summary>
		/// This has no _autoSet check, so both user and programmatic selections reach the
		/// calculator.
		/// </summary>
		private void cmbPalette_SelectedIndexChanged(object sender, EventArgs e)
		{
			_mmc.SetPalette( (string) cmbPalette.SelectedItem );
			_mmc.ResetBarBitmaps();
		}

		private void _plot_AxisUnitChange(object oSender, PlotAxis axis, QuavirexPlot.AxisUnitChangeType type, bool userSet)
		{
			// Only X-axis unit changes matter: the stored frequency is re-expressed in the new
			// unit and the label is renamed. It writes -1 when preferences are not yet set.
			if( axis == PlotAxis.X )
			{
				if( _prefs != null )
					_textBoxFreq.Value = DrawingMath.ToFloat(_plot.XAxis.ScaleValue( _prefs.Frequency ));
				else
					_textBoxFreq.Value = -1f;
				SetFreqLabel();
			}
		}

		private void cmbMode_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The spectrum type is written only when a basis header exists, but the spectrum is
			// refreshed either way.
			if (!_autoSet)
			{
				if (_mmc != null && _mmc.BasisFileHeader != null)
				{
					_prefs.MotMapSpecType = ( (enMotMapSpecType)cmbMode.SelectedIndex );
				}
				_mmc_SpectChanged(null);
			}
		}

		/// <summary>
		/// Runs on every visibility change but acts only when the form becomes hidden; the null
		/// check covers a form without an owner.
		/// </summary>
		private void MotionMapPrefsControl_VisibleChanged(object sender, EventArgs e)
		{
			// This fixes the bug where others steal the focus from the plot when this control gets hidden
			if (!this.Visible)
				Owner?.Focus();
		}

		/// <summary>
		/// Region editing is done by subscribers; nothing happens when none is attached.
		/// </summary>
		private void btnDefRegs_Click(object sender, EventArgs e)
		{
			if (DefineRegions != null)
				DefineRegions(this);
		}

		public void RefreshUI()
		{
			UpdateControls();
		}

		/// <summary>
		/// Requires SetMotionMapCalculator to have run.
		/// </summary>
		public bool IsRegionDefined
		{
			get
			{
				return _mmc.RegionDefined;
			}
		}

		/// <summary>
		/// The mask goes straight to the calculator, then the controls are resynced.
		/// </summary>
		public void OnRegionChanged(byte[] regMask)
		{
			_mmc.UpdateRegionMask(regMask);
			UpdateControls();
		}

		/// <summary>
		/// The selected index maps directly into _hdrFreqs, since both were filled in the same
		/// sorted order. No selection switches to the full map.
		/// </summary>
		private void cmbHdrFreq_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbHdrFreq.SelectedIndex >= 0)
			{
				_prefs.MapMode = enMotMapMode.Frequency;
				_prefs.Frequency = _hdrFreqs[cmbHdrFreq.SelectedIndex];
			} else
			{
				_prefs.MapMode = enMotMapMode.Full;
			}
			UpdateFrequency();
		}
	}
}
