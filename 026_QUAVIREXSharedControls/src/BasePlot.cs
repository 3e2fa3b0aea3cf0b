/*
 * Abstract Windows Forms control that shows one measurement direction of an ROI in a plot, and
 * that subclasses extend with their own trace display, scaling and limits logic. The constructor
 * builds the plot inside panelPlot and subscribes to events from the plot, the ROI's annotation
 * container, the calculator singletons and the global PlotCursorSyncEvents hub; Dispose
 * unsubscribes from the long-lived publishers. When cursor sync is on both for the plot manager
 * and for this plot, cursor moves and clears are broadcast through the hub, and other plots whose
 * X axis is of the same kind apply them. Overlay traces live in a private list that is mirrored
 * into the ROI's PlotDetails, and every change marks traces dirty and calls the subclass's
 * DisplayTraces. Composite images render the plot at a fixed size, then add a left color bar and a
 * top label bar.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

using ImageAccess;
using QUAVIREX.Common;

using QUAVIREX.Calculations;

namespace QUAVIREX.Shared.Controls
{
	public abstract class BasePlot : UserControl
	{
		#region Local Props

		public static readonly string MainTag = "primary";
		/// <summary>
		/// Suffix appended to an overlay's name to form a second data set name; RemoveOverlayTrace
		/// removes both the plain name and the suffixed one from the plot.
		/// </summary>
		public static readonly string SmTag = "_sm";

		/// <summary>
		/// ROI whose data this plot shows. The constructor and many members dereference it
		/// (Container, CalculationMode, LineColor, PlotDetails), so it must be non-null from
		/// construction on.
		/// </summary>
		protected Roi _roi;
		protected AnnotationContainer _container;
		/// <summary>
		/// Singleton calculator instances, kept only so their preference and state events can be
		/// subscribed in the constructor and unsubscribed in Dispose; the handlers they call here
		/// are empty virtual hooks for subclasses.
		/// </summary>
		protected MotionMapCalculator _mmc;
		protected MotionMapCalculator_Uncal _mmc_Uncal;
		protected PhaseMapCalculator_Uncal _pmc;
		protected IPlotManager _pltMgr;
		/// <summary>
		/// Plotting control created in the constructor and docked into panelPlot; all data sets,
		/// cursors, overlays and bitmap export go through it.
		/// </summary>
		protected CustomPlot plot;
		private EnableDisableButton buttonExpander;
		private EnableDisableButton buttonCursorSync;

		/// <summary>
		/// True while panelPlot is visible. The constructor starts it false when the ROI's
		/// calculation mode covers only the other axis, and later it is toggled by the expander
		/// button or by ForceExpand.
		/// </summary>
		private bool _panelExpanded;
		/// <summary>
		/// Per-plot opt-in for cursor sync. Broadcasting and receiving happen only when this and
		/// the manager's global SyncPlotCursors are both true.
		/// </summary>
		protected Boolean _cursorSyncEnabled;
		protected bool _dataDisplayed;

		/// <summary>
		/// Rectangle centred on the last mouse-down point, set by SetDragBox for subclasses' drag
		/// detection.
		/// </summary>
		protected Rectangle _dragBoxFromMouseDown;
		/// <summary>
		/// Read only in the constructor to decide whether to subscribe to frame index updates, so
		/// changing it later has no effect on that subscription.
		/// </summary>
		protected bool _trackPlayback = true;

        /// <summary>
        /// Callback given (type, expanded, direction) whenever the expansion state changes; it is
        /// called without a null check, so it must be supplied.
        /// </summary>
        private PlotExpandedDelegate _ped;
        protected SetupOptionsRequestedDelegate _sord;
        protected UpdateScalingDelegate _usd;
        protected PlotType _type;
        protected enDirection _direction;
        protected int _cursSeries;

        protected Brush _plotBkgBrush;
        protected Brush _labelBrush;
        protected Brush _labelBkgBrush;
        protected Brush _colorBarBrush;
        protected Font _labelFont;
        /// <summary>
        /// Pixel height of one line of label text, measured once in the constructor from the
        /// orientation label's font.
        /// </summary>
        protected int _labelTextHeight;
        protected readonly int LABEL_SEP = 2;
        /// <summary>
        /// Horizontal gap between the header buttons, applied by UpdatePanelButtons.
        /// </summary>
        private readonly int BUTTON_SEP = 20;
        /// <summary>
        /// Width of the left color bar and height of the top label bar in composite images: text
        /// height plus LABEL_SEP above and below, e.g. a text height of 20 gives 20 + 2*2 = 24.
        /// </summary>
        protected int _barThickness;
        protected enFreqUnits _defFreqUnits;
        /// <summary>
        /// One-shot suppression flag: while true, the next cursor-moved, reference-moved or
        /// point-selected event is swallowed and the flag is reset to false.
        /// </summary>
        protected bool _ignoreObjSelection;
        private SaveCompositePlotImageDelegate _scpid;
        protected LocatePlotDelegate _lpd;

        // External Plot Limits Storage
        protected double _minAmp_extern;
        protected double _maxAmp_extern;
        protected AmpDisplayUnit _ampUnit_extern;
        /// <summary>
        /// X limits are held as object so they can carry whatever value type the X axis uses; null
        /// means SetLimits_Extern was given no X limit.
        /// </summary>
        protected object _minX_extern = null;
        protected object _maxX_extern = null;
        protected AmpDisplayUnit? _xUnit_extern = null;

        // Other plot props
        protected bool _showLegend;
        /// <summary>
        /// Set by SetLimits_Extern through an "as" cast, so it is null when the object passed does
        /// not implement IPlotTypeContainer.
        /// </summary>
        protected IPlotTypeContainer _pltTypCntr;

        // External / local plot limits support
        protected bool _useExternalLimits;
        /// <summary>
        /// Dirty flag for the trace display. Setting it through the TracesChanged property also
        /// drops the cached _traceDataSets.
        /// </summary>
        protected bool _tracesChanged;
        /// <summary>
        /// Cache of the traces' scaled data sets; null means not built yet or invalidated by
        /// TracesChanged being set to true.
        /// </summary>
        protected List<ScaledDataSet> _traceDataSets = null;
        /// <summary> The data sets of all traces shown: the plot's own first, then its overlays. </summary>
        protected abstract ScaledDataSet[] TraceDataSets { get; }

        // Local plot limits
        protected AmpDisplayUnit _ampUnit_local = AmpDisplayUnit.Unknown;

        // Current amplitude display unit for plot (either local or from External Plot Limits)
        protected AmpDisplayUnit _ampUnit_current = AmpDisplayUnit.Unknown;

        // Associated measurement locations
        protected List<Hierarchy.MeasurementLocation> _listAssociatedMeasLocs;

        // Show plot image callback
        protected ShowPlotImageDelegate _spid;

        /// <summary>
        /// Process name captured at construction and compared by IsAcquisition.
        /// </summary>
        protected string _appName;
        protected bool _isHistoricalPlot;
        protected bool _hasTracker;
        /// <summary>
        /// Nesting counter for AccumulateDetails; UpdatePlotDetails runs only when it falls back to
        /// zero or below.
        /// </summary>
        protected int _accumDetails;

        // Axis unit overrides
        protected FrequencyAxis.FrequencyUnits? _freqUnitsData;
        /// <summary>
        /// Frequency unit triple kept by Plot_AxisUnitChange: Data is the unit last set by the plot
        /// itself, User is a user choice that differs from Data (null when equal), Curr is the unit
        /// last seen on the axis.
        /// </summary>
        protected FrequencyAxis.FrequencyUnits? _freqUnitsUser;
        protected FrequencyAxis.FrequencyUnits? _freqUnitsCurr;
        /// <summary>
        /// Time unit triple following the same Data / User / Curr scheme as the frequency units
        /// above.
        /// </summary>
        protected TimeAxis.TimeUnits? _timeUnitsData;
        protected TimeAxis.TimeUnits? _timeUnitsUser;
        protected TimeAxis.TimeUnits? _timeUnitsCurr;

        /// <summary>
        /// When true, the second column of the cursor difference row shows the frequency 1/|x
        /// difference| instead of an amplitude difference.
        /// </summary>
        protected bool _diffAmpToFreq;
        /// <summary>
        /// True only while a cursor update or clear received from another plot is being applied, so
        /// cursor handlers can tell it apart from a local move.
        /// </summary>
        protected bool _inCursorSync;
        /// <summary>
        /// Records that ForceExpand opened a collapsed plot for export, so the next non-export call
        /// collapses it again.
        /// </summary>
        private bool _expandForced;

        /// <summary>
        /// Raised through NotifyPointSyncRequest with this plot as sender plus an optional index
        /// and value.
        /// </summary>
        public event PointSyncRequestHandler PointSyncRequest;

        #endregion

        #region Virtual Event Handlers

        /// <summary>
        /// ctxClick is true when the reset comes from the context menu (OnResetScaleClick);
        /// OnClearOverlays calls it with defaults.
        /// </summary>
        protected abstract void OnResetScale(bool ctxClick = false, bool isExtern = false);
		// Drag/Drop support for cursor management
		protected abstract void Plot_MouseMove(Object oSender, MouseEventArgs e);
		protected abstract void Plot_DragOver(Object oSender, DragEventArgs e);
		protected abstract void Plot_DragDrop(Object oSender, DragEventArgs e);

		// Used to trigger current operation (based on current subclass) to display and populate all overlay traces
		protected abstract void DisplayTraces(bool isSetData = false);
		/// <summary>
		/// Attached to each overlay in AddOverlayTrace and detached when the overlay is removed or
		/// replaced.
		/// </summary>
		protected abstract void Overlay_DestinationUnitsChanged(object sender);

		// Only used by Path Plots when exporting to get the fft limits and scale for proper sizing
		protected abstract void AdjustRange();

        #endregion

        #region External / Local Plot Limits Support Subroutines

        // Returns value indicating whether the local limits were determined to be auto limits
        //  (which was previously returned directly from GetAxisAmplitudeLimits).
        public abstract bool GetLimits_Local(out double ampMin, out double ampMax, out AmpDisplayUnit ampUnit,
											 out object xMin, out object xMax, out AmpDisplayUnit? xUnit);
        
		// Local User Limits API
		public abstract void GetUserLimits_Local(out double? ampUMin, out double? ampUMax, out DateTime? ampUSet, out AmpDisplayUnit ampUnit,
												 out object xUMin, out object xUMax, out DateTime? xUset, out AmpDisplayUnit? xUnit);
		public abstract void ClearUserLimits(UserLimitAxes axes);

        #endregion

        /// <summary>
        /// Steps are ordered: InitializeComponent must run first so the designer panels exist
        /// before the plot and buttons are added to them, and _direction and _type are assigned
        /// before LabelString and NoDataMessage are read. pltMgr, roi and imageProvider are used
        /// immediately and must be non-null.
        /// </summary>
        public BasePlot(IPlotManager pltMgr, Roi roi, ImageProvider imageProvider, PlotExpandedDelegate ped, 
                    SetupOptionsRequestedDelegate sord, UpdateScalingDelegate usd, PlotType type, 
                    enDirection direction, SaveCompositePlotImageDelegate scpid, LocatePlotDelegate lpd, enFreqUnits defFreqUnits, bool showLegend, ShowPlotImageDelegate spid = null)
		{
			InitializeComponent();

			_pltMgr = pltMgr;

            // The process name is kept to tell the running application apart; see IsAcquisition.
            System.Diagnostics.Process currentProc = System.Diagnostics.Process.GetCurrentProcess();
            _appName = currentProc.ProcessName;

			// Trace plot data display support
			_tracesChanged = true;
			// A null cache together with _tracesChanged true makes the first display build trace
			// data sets from scratch.
			_traceDataSets = null;

			_showLegend = showLegend;

			_ampUnit_local = AmpDisplayUnit.Unknown;
			_ampUnit_current = AmpDisplayUnit.Unknown;

			// Create new plot in panel
			plot = new CustomPlot();
			plot.Name = "plot";
			panelPlot.Controls.Add(plot);
			plot.Dock = DockStyle.Fill;
			plot.AllowDrop = true;
			plot.ShowLegend = _showLegend;
			// The plot follows the manager's touch UI mode at construction only.
			plot.TouchUIMode = _pltMgr.TouchUIMode;

            ImageList imgList = imageProvider.GetImageList(enButtonSize.Small, false);

			// Create warning image that note when safety mode is on
			panelWarn.BackColor = Color.Transparent;
            panelWarn.BackgroundImageLayout = ImageLayout.Center;
            panelWarn.BackgroundImage = imgList.Images[139];
			// The warning panel stays hidden until ShowWarningIcon(true) is called.
			panelWarn.Visible = false;
			this.toolTip.SetToolTip(panelWarn, string.Empty);

			// Create overlay trace storage
			_ovlyTraces = new List<BaseOverlayTrace>();

			// set the local roi
			_roi = roi;

            // set container
            _container = _roi.Container;
			// The container may be null, in which case name-change and frame-index handlers are
			// not attached.
			if (_container != null)
			{
				_container.RoiDisplayNameChanged += new AnnotationContainer.RoiChangedHandler(_container_RoiDisplayNameChanged);

				if (_trackPlayback)
				{
					_container.FrameIndexUpdate += new AnnotationContainer.FrameIndexUpdateHandler(DoFrameIndexUpdate);
				}
			}

			// set motion map calculator/event handlers
			_mmc = MotionMapCalculator.Instance;
			// Preferences may be null; subscription is then skipped, and Dispose makes the same
			// null checks before unsubscribing.
			if (_mmc.Preferences != null)
			{
				_mmc.Preferences.FreqChanged += new MotionMapPrefs.FreqChangedHandler(MotMapFreqChanged);
			}

			_mmc_Uncal = MotionMapCalculator_Uncal.Instance;
			if (_mmc_Uncal.Preferences != null)
			{
				_mmc_Uncal.Preferences.FreqChanged += new MotionMapPrefs_Uncal.FreqChangedHandler(MotMapFreqChanged);
			}

			// get phase map calculator/event handlers
			_pmc = PhaseMapCalculator_Uncal.Instance;
			_pmc.PrefsChanged += new PhaseMapCalculator_Uncal.PhaseMapPrefsChangedHandler(PhaseMapPrefsChanged);
			_pmc.PhaseMapStateChanged += new PhaseMapCalculator_Uncal.PhaseMapStateChangedHandler(_pmc_PhaseMapStateChanged);

			// Initialize "Expanded" property & set visibility of plot panel based upon value
			_panelExpanded = true;

			// Collapse at start when the plot's axis is not computed: an X or X_Y plot collapses
			// under mode miY, a Y or X_Y plot under miX. E.g. direction Y with mode miX gives
			// false; direction Z never collapses here.
			if ((direction == enDirection.X) || (direction == enDirection.X_Y))
			{
				if (_roi.CalculationMode == enROICalculationMode.miY)
				{
					_panelExpanded = false;
				}
			}

			if ((direction == enDirection.Y) || (direction == enDirection.X_Y))
			{
				if (_roi.CalculationMode == enROICalculationMode.miX)
				{
					_panelExpanded = false;
				}
			}

			panelPlot.Visible = _panelExpanded;

            // Sync Plot Cursors
            _cursorSyncEnabled = _pltMgr.SyncPlotCursors;

			// Add expander button
			buttonExpander = imageProvider.BuildEnableDisableButton(45, 46, 47, 48, enButtonSize.Small, false);
			buttonExpander.Click += new EventHandler(buttonExpander_Click);

            // The button image mirrors the initial expansion state; buttonExpander_Click keeps it
            // in step afterward.
            if (_panelExpanded)
            {
                buttonExpander.SetImage(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonExpander.SetImage(enEnableDisableButtonState.Disable);
            }
            panelCollapse.Controls.Add(buttonExpander);

            // Sync Cursors button
            buttonCursorSync = imageProvider.BuildEnableDisableButton(311, 310, 313, 312, enButtonSize.Small, false);
            buttonCursorSync.Click += new EventHandler(buttonCursorSync_Click);
            panelCursorSync.Controls.Add(buttonCursorSync);
            // Reads _cursorSyncEnabled, which was set from the manager above, to choose the button
            // image and tooltip.
            UpdateCursorSyncButton();

            // callbacks/variable init
            _scpid = scpid;
	        _lpd = lpd;
			_ped = ped;
            _sord = sord;
            _usd = usd;
            _defFreqUnits = defFreqUnits;

			// Set required event handers
			plot.SetKeyHandlers(new KeyDelegate(OnCopyPlotHandler), new KeyDelegate(OnCtrlRHandler));
			// Space is marked handled in Plot_KeyDown; copy and reference-cursor shortcuts arrive
			// through the key handlers set just before this.
			plot.KeyDown += new KeyEventHandler(Plot_KeyDown);

			plot.PointSelected += new QuavirexPlot.PointSelectDelegate(Plot_PointSelected);
			plot.CursorMoved += new QuavirexPlot.CursorMoveDelegate(Plot_CursorMoved);
			plot.ReferenceCursorMoved += new QuavirexPlot.CursorMoveDelegate(Plot_ReferenceCursorMoved);
			plot.AxisUnitChange += new QuavirexPlot.AxisUnitChangeDelegate(Plot_AxisUnitChange);
			plot.RightClicked += new QuavirexPlot.RightClickDelegate(Plot_RightClicked);
			plot.MouseDown += new MouseEventHandler(Plot_MouseDown);
			plot.MouseMove += new MouseEventHandler(Plot_MouseMove);
			plot.DragOver += new DragEventHandler(Plot_DragOver);
			plot.DragDrop += new DragEventHandler(Plot_DragDrop);
			plot.Click += new EventHandler(Plot_Click);
			plot.GotFocus += new EventHandler(Plot_GotFocus);
			plot.LostFocus += new EventHandler(Plot_LostFocus);
			plot.AxisUserLimitChange += new QuavirexPlot.AxisUserLimitChangeDelegate(Plot_AxisUserLimitChange);

            // Cursor Sync event handler
            PlotCursorSyncEvents.Instance.PlotCursorSyncChanged += new PlotCursorSyncEvents.PlotCursorSyncChangedDelegate(OnPlotCursorSyncChanged);
            // The hub is a singleton that holds these handlers until Dispose removes them; all
            // three are removed there.
            PlotCursorSyncEvents.Instance.PlotCursorUpdated += new PlotCursorSyncEvents.PlotCursorUpdatedDelegate(OnPlotCursorUpdated);
            PlotCursorSyncEvents.Instance.PlotCursorsClear += new PlotCursorSyncEvents.PlotCursorsClearDelegate(OnPlotCursorsClear);

			_dataDisplayed = false;

			_direction = direction;
			_type = type;

            // Set the label to the roi name and plot orientation
            labelOrientation.Text = LabelString;

			// Setup no-data display
			labelNoData.Text = NoDataMessage;

			// Determine background and label colors
			_plotBkgBrush = new SolidBrush(this.BackColor);
			// These brushes belong to this control and are used only for composite images; the
			// color bar brush is recreated in CopyCompositePlot when the ROI line color has
			// changed.
			_labelBkgBrush = new SolidBrush(Color.LightGray);
			_labelBrush = new SolidBrush(Color.Black);
			_colorBarBrush = new SolidBrush(_roi.LineColor);

			// Determine label font and text height
			_labelFont = this.labelOrientation.Font;
			// An unbounded proposed size with NoPadding measures the plain height of one line of
			// text, used for the bar thickness below.
			Size propSize = new Size(Int32.MaxValue, Int32.MaxValue);
            var flags = TextFormatFlags.NoPadding;
            Size textSize = TextRenderer.MeasureText("X", _labelFont, propSize, flags);
			_labelTextHeight = textSize.Height;
			_barThickness = _labelTextHeight + 2 * LABEL_SEP;

            // stop recursion, used when cursor updates come thru from call-backs
            _ignoreObjSelection = false;

			// setup the X-Y plot
			plot.BeginUpdate();
			// BeginUpdate and EndUpdate bracket the whole setup so the axis setup, overlay pane
			// and cursor overlay are applied together.
			QuavirexPlotSetup.SetupXYPlot(plot);

			// setup the cursor overlay pane object
			plot.EnableMeasurementOverlay(MeasurementOverlays.Right);
			OverlayPane overlui = plot.GetOverlayPane(OverlayPaneType.Right);
			// The sizing string fixes the pane's width to fit that text.
			overlui.SizingString = "Spectrum Start:";
			overlui.ShowFrame = false;

			// clear everything
			plot.ClearOverlays();

			// setup the cursor overlay
			_ovlyCursor = new MeasurementOverlay("cursor");	// used by most classes (See: CursorDisplayLinesAdjust)
			// The cursor overlay starts with one blank line; OvlyCursorNotificationCatcher
			// supplies the real text on each cursor or reference cursor update, the only updates
			// let through by NotifyFilter.
			string[] text = {" "};
			_ovlyCursor.SetText(1, text);
			_ovlyCursor.SkipLines = 1;
			_ovlyCursor.PaneBottom = true;
			_ovlyCursor.TextAlignment = StringAlignment.Near;
			_ovlyCursor.SizingString = "AMP - X / AMP - Y";
			_ovlyCursor.NotifyCallback = new MeasurementOverlayNotifyDelegate(OvlyCursorNotificationCatcher);
			_ovlyCursor.NotifyFilter = MeasurementOverlay.OverlayUpdates.Cursor | MeasurementOverlay.OverlayUpdates.RefCursor;
			plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlyCursor);

			// finish updating the plot
			plot.EndUpdate();

			// setup the show plot image if assigned
            _spid = spid;
            // Without a show-image callback the image button is hidden and disabled, since its
            // click handler calls _spid directly.
            if (_spid == null)
            {
                buttonPlotImage.Visible = false;
                buttonPlotImage.Enabled = false;
            }
		}

        // Update the label when the roi display name changes
        private void _container_RoiDisplayNameChanged(object sender, Roi roi)
        {
            // The event fires for any ROI in the container, so only a matching name relabels this
            // plot.
            if (roi.Name == _roi.Name)
            {
                labelOrientation.Text = LabelString;
            }
        }

        // User changed axis limits - traces need rescaling
        private void Plot_AxisUserLimitChange(object oSender)
        {
            // Marks traces dirty and, when a scaling callback was given, asks the owner to
            // rescale.
            _tracesChanged = true;
            if (_usd != null)
            {
                _usd();
            }
        }

        public string OrientationLabelText
        {
            set
            {
                labelOrientation.Text = value;
            }
            get
            {
                return labelOrientation.Text;
            }
        }

        public Label OrientationLabel { get { return labelOrientation; } }

        public IPlotManager PlotManager { get { return _pltMgr; } }

		protected void InitExportBitmap()
		{
			// Nothing is prepared when the ROI has no calculation container.
			if (_roi == null || _roi.CalculationContainer == null)
			{
				return;
			}

			// In path mode the active segment's start and end indices are passed when a segment
			// exists; every other case passes -1, -1.
			if (this._roi.CalculationMode == enROICalculationMode.Path)
			{
				QUAVIREX.Calculations.TransPathSegment seg = this._roi.CalculationContainer.TransPathActiveSegment;
				if (seg != null)
				{
					this.plot.InitExportBitmap(this._hasTracker, seg.PathStartIdx, seg.PathEndIdx);
				}
				else
				{
					this.plot.InitExportBitmap(this._hasTracker, -1, -1);
				}
			}
			else
			{
				this.plot.InitExportBitmap(this._hasTracker, -1, -1);
			}
		}

		/// <summary>
		/// Chooses Hz or CPM for the frequency shown in the cursor difference row.
		/// </summary>
		public virtual QUAVIREX.Common.enFreqUnits DefaultFrequencyUnits { get { return _defFreqUnits; } set { _defFreqUnits = value; } }

		#region Desktop / Touch UI Panel Access & Visibility

		// Show warning icon when safety mode is on
		public void ShowWarningIcon(bool show)
		{
			panelWarn.Visible = show;
		}

		public string PlotName
		{
			get { return plot.Name; }
			set { plot.Name = value; }
		}

        public bool IsAcquisition
        {
            get
            {
                // True only when the process name equals this exact string; when false, the
                // context menu adds Save Image, Save To Report and, for a sized ROI, plot
                // annotation.
                return _appName == "QUAVIREX Acquisition";
            }
        }

        public bool HasTracker 
        {
            get
            {
                return _hasTracker;
            }
        }

        public int MinPlotHeight
        {
            get
            {
                // Every plot reports the container's expanded panel height as its minimum.
                return BasePlotContainer.PANEL_HEIGHT_EXPANDED;
            }
        }

        #endregion

        #region Destructor

        protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			// Each overlay is unhooked, released and taken off the front of the list until the
			// list is empty.
			while (_ovlyTraces.Count > 0)
			{
				_ovlyTraces[0].SourceDataChanged -= new BaseOverlayTrace.DataChangedHandler(Overlay_SourceDataChanged);
				_ovlyTraces[0].DestinationUnitsChanged -= new BaseOverlayTrace.UnitsChangedHandler(Overlay_DestinationUnitsChanged);
				_ovlyTraces[0].Release();

				_ovlyTraces.Remove(_ovlyTraces[0]);
			}
            // Unsubscribe from the global hub and the calculator singletons, which outlive this
            // control and would otherwise keep calling it.
            PlotCursorSyncEvents.Instance.PlotCursorSyncChanged -= new PlotCursorSyncEvents.PlotCursorSyncChangedDelegate(OnPlotCursorSyncChanged);
            PlotCursorSyncEvents.Instance.PlotCursorUpdated -= new PlotCursorSyncEvents.PlotCursorUpdatedDelegate(OnPlotCursorUpdated);
            PlotCursorSyncEvents.Instance.PlotCursorsClear -= new PlotCursorSyncEvents.PlotCursorsClearDelegate(OnPlotCursorsClear);

			if (_mmc != null && _mmc.Preferences != null)
			{
				_mmc.Preferences.FreqChanged -= new MotionMapPrefs.FreqChangedHandler(MotMapFreqChanged);
			}
			if (_mmc_Uncal != null && _mmc_Uncal.Preferences != null)
			{
				_mmc_Uncal.Preferences.FreqChanged -= new MotionMapPrefs_Uncal.FreqChangedHandler(MotMapFreqChanged);
			}
			if (_pmc != null)
			{
				_pmc.PrefsChanged -= new PhaseMapCalculator_Uncal.PhaseMapPrefsChangedHandler(PhaseMapPrefsChanged);
				_pmc.PhaseMapStateChanged -= new PhaseMapCalculator_Uncal.PhaseMapStateChangedHandler(_pmc_PhaseMapStateChanged);
			}

            _container.RoiDisplayNameChanged -= new AnnotationContainer.RoiChangedHandler(_container_RoiDisplayNameChanged);
			_container.FrameIndexUpdate -= new AnnotationContainer.FrameIndexUpdateHandler(DoFrameIndexUpdate);

			base.Dispose(disposing);
		}
		#endregion

		#region Details Update

		/// <summary>
		/// Increments "update" accumulator and only updates when zero is reached.  This resolves situations when 
		///  some processing routines that nest potentially call paths to update LUTs or do other things multiple times
		/// </summary>
		/// <param name="accum"></param>
		public void AccumulateDetails(bool accum)
		{
			// E.g. two nested true calls raise the count to 2; the first false lowers it to 1 with
			// no update, the second to 0 and UpdatePlotDetails runs. An unmatched false reaches
			// -1, still updates, and is clamped back to 0.
			if (accum)
			{
				_accumDetails++;
				return;
			}
			_accumDetails--;

			if (_accumDetails <= 0)
			{
				UpdatePlotDetails();
				if (_accumDetails < 0)
				{
					_accumDetails = 0;
				}
			}
		}

        #endregion

        #region Plot Type Strings
        
		/// <summary> Get an appropriate string for the measurement direction </summary>
		public string DirectionString(enDirection dir)
		{
			// X_Y and any other value give an empty string here, unlike GetPlotOrientation, which
			// returns "X vs Y".
			switch (dir)
			{
			case enDirection.X:
				return ("X");
			case enDirection.Y:
				return ("Y");
			case enDirection.Z:
				return ("Z");
			default:
				return string.Empty;
			}
		}

        #endregion

		#region Abstract Methods

		/// <summary>
		/// Called by AccumulateDetails when its count reaches zero and after every axis unit
		/// change.
		/// </summary>
		protected abstract void UpdatePlotDetails();
        #endregion
        
        #region Plot Options Support

        // Called by higher levels, typically as a result of global plot options being altered.
        //  Things implemented by subclasses should include:
        //		1) setting of needed values/etc to effect display of legend, colorbar, plot scaling, etc.
        //		2) re-displaying of plot data
		public virtual void SetShowLegend(bool enable)
		{
			// Subclasses override this to apply the legend setting and redisplay; the base only
			// stores it and passes it to the plot.
			_showLegend = enable;
			this.plot.ShowLegend = _showLegend;
		}

        #endregion 

        #region Axes Support

		// Adjust Displayed FrequencyUnits State - Hz, CPM, Orders
		protected void ClearUnitOverrides()
		{
			// Resets all six unit slots to null, so the next axis unit change starts with no data,
			// user or current unit recorded.
			_freqUnitsData = null;
			_freqUnitsUser = null;
			_freqUnitsCurr = null;
			_timeUnitsData = null;
			_timeUnitsUser = null;
			_timeUnitsCurr = null;
		}

		/// <summary> Called by plot when a user/forced axis unit change has occured </summary>
		/// <param name="oSender">source of event</param>
		/// <param name="axis">the x/y/z axis affected</param>
		/// <param name="type">type of unit change</param>
		/// <param name="userSet">indicates whether user triggered unit change</param>
		private void Plot_AxisUnitChange(Object oSender, PlotAxis axis, QuavirexPlot.AxisUnitChangeType type, bool userSet)
		{
			// A user change is kept as an override only when it differs from the data unit; e.g.
			// data Hz, user picks CPM: User = CPM; user picks Hz again: User = null. A change that
			// is not from the user updates Data. The cursor readout is forced to refresh only when
			// the shown unit really differs from Curr.
			if ((axis == PlotAxis.X)            // FREQUENCY / TIME
				&& (plot.XAxis is FrequencyAxis)
				&& (type == QuavirexPlot.AxisUnitChangeType.FreqUnit))
			{
				FrequencyAxis fa = (FrequencyAxis)plot.XAxis;
				if (userSet)
				{
					_freqUnitsUser = fa.FrequencyDisplay;
					if (_freqUnitsUser == _freqUnitsData)
					{
						_freqUnitsUser = null;
					}
				}
				else
				{
					_freqUnitsData = fa.FrequencyDisplay;
				}
				if (_freqUnitsCurr != fa.FrequencyDisplay)
				{
					_freqUnitsCurr = fa.FrequencyDisplay;
					plot.ForceCursorUpdate();
				}
			}
			else if ((axis == PlotAxis.X)
				&& (plot.XAxis is TimeAxis)
				&& (type == QuavirexPlot.AxisUnitChangeType.TimeUnit))
			{
				// Same handling for time units as for frequency units above.
				TimeAxis ta = (TimeAxis)plot.XAxis;
				if (userSet)
				{
					_timeUnitsUser = ta.TimeDisplay;
					if (_timeUnitsUser == _timeUnitsData)
					{
						_timeUnitsUser = null;
					}
				}
				else
				{
					_timeUnitsData = ta.TimeDisplay;
				}
				if (_timeUnitsCurr != ta.TimeDisplay)
				{
					_timeUnitsCurr = ta.TimeDisplay;
					plot.ForceCursorUpdate();
				}
			}

			// Details are refreshed for every unit change event, including ones on other axes or
			// of other kinds.
			UpdatePlotDetails();
		}

		// Used by orbit/time/TimeAxis plots to determine which measurement direction this plot is associated to
		protected PlotOrientation Orientation
		{
			// X_Y and any other direction map to Unspecified.
			get
			{
				switch (_direction)
				{
				case enDirection.X:
					return (PlotOrientation.X);
				case enDirection.Y:
					return (PlotOrientation.Y);
				case enDirection.Z:
					return (PlotOrientation.Z);
				}
				return (PlotOrientation.Unspecified);
			}
		}

		// Attempts to reset to freq / order properties based on change in roi speed.
		public virtual void HandleSpeedChange(double speed)
		{
			// Returns early without a calculation container; the speed argument is not read, and
			// RPM comes from the container.
			if (_roi == null || _roi.CalculationContainer == null)
			{
				return;
			}

			if (this.plot.XAxis is FrequencyAxis)
			{
				FrequencyAxis axis = (FrequencyAxis)this.plot.XAxis;

				// Orders need a positive RPM; with RPM zero or negative the axis falls back to Hz.
				// Rotations fall back to Seconds in the time branch.
				if (_roi.CalculationContainer.RPM <= 0 && (axis.FrequencyDisplay == FrequencyAxis.FrequencyUnits.Orders))
				{
					axis.FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
				}
			}
			else if (this.plot.XAxis is TimeAxis)
			{
				TimeAxis axis = (TimeAxis)this.plot.XAxis;

                if (_roi.CalculationContainer.RPM <= 0 && (axis.TimeDisplay == TimeAxis.TimeUnits.Rotations))
                {
                    axis.TimeDisplay = TimeAxis.TimeUnits.Seconds;
                }
			}

			// The new RPM is passed to data set 0 only when the plot has at least one data set.
			if (this.plot.DataSets > 0)
			{
				this.plot.SetDataRPM(0, _roi.CalculationContainer.RPM);
			}
		}
        #endregion

        #region Cursor Overlay
        /// <summary>
        /// Hook called after each cursor overlay notification with the line count and hide flag;
        /// the base does nothing.
        /// </summary>
        protected virtual void CursorDisplayLinesAdjust(int lines, bool hidden)
        {
        }

		/// <summary>
		/// Indent that lines up value rows under the name rows in the cursor readout.
		/// </summary>
		protected const string _PAD = "    ";

		protected MeasurementOverlay _ovlyCursor;

		/// <summary>
		/// Builds the cursor readout text in pairs of lines (names, then values). An active cursor
		/// alone gives 2 lines; active plus reference gives 6 (values, Ref- values, Dif- values); a
		/// reference alone gives 2. Other notifications hide the overlay. Always returns true.
		/// </summary>
		protected virtual bool OvlyCursorNotificationCatcher(Object oSender, MeasurementOverlay.OverlayUpdates type, Object oInfo, out int lines, out string[] text, out bool hide)
		{
			hide = false;

			// Cursor/RefCursor
			if (oInfo is NotifyInfoCursor)
			{
				// X and Y info formats are read here, before the Y format is changed below, so
				// difference values use these earlier formats.
				string[] infofmts = new string[2];
				plot.GetAxisCursInfoFormat(PlotAxis.X, out infofmts[0]);
				plot.GetAxisCursInfoFormat(PlotAxis.Y, out infofmts[1]);
				string[] units = {String.Empty, String.Empty, String.Empty};

				object[] curs = {null, null, null};
				object[] refc = {null, null, null};
				object[] curs2 = {null, null, null};
				object[] refc2 = {null, null, null};
				string[] cursf = {String.Empty, String.Empty, String.Empty};
				string[] refcf = {String.Empty, String.Empty, String.Empty};
				
				plot.GetCoordinateNames(out units);
				plot.GetCursorTransf(out curs[0], out curs[1], out curs[2]);
				plot.GetReferenceCursorTransf(out refc[0], out refc[1], out refc[2]);
				// Raw cursor coordinates are needed only to turn the x difference into a
				// frequency.
				if (_diffAmpToFreq == true)
				{
					plot.GetCursor(out curs2[0], out curs2[1], out curs2[2]);
					plot.GetReferenceCursor(out refc2[0], out refc2[1], out refc2[2]);
				}

				// Readout rows are built for at most two coordinates; more dimensions throw.
				if (plot.Dimensions > 2)
				{
					throw (new System.Exception("More than 2 dimensions not supported!"));
				}

				// amplitude string - keep at 0.00 formatting
				string ampFormat = "0.00";
				// Y starts at two decimals, and one decimal is added for each of 2, 3 and 4 places
				// at which the value still rounds to zero. E.g. 0.0004 is zero at 2 and 3 places
				// but not at 4, giving "0.0000"; an amplitude of 0 gives "0.00000".
				plot.SetAxisCursInfoFormat(PlotAxis.Y, ampFormat);
				if (curs[1] != null)
				{
					float fVal = DrawingMath.ToFloat(curs[1]);
					for (int ii = 2; ii <= 4; ii++)
					{
						if (Math.Round(fVal, ii, MidpointRounding.ToEven) != 0)
						{
							break;
						}

						ampFormat += "0";
					}
					if (ampFormat != "0.00")
					{
						plot.SetAxisCursInfoFormat(PlotAxis.Y, ampFormat);
					}
				}

				// this is a bit convoluted since we may have to run through this thing twice
				// if we have reference cursors as well
				lines = 0;
				// The line count is fixed before the text array is sized: 2 for an active cursor,
				// plus 4 more with a reference, or 2 for a reference alone.
				if (curs[0] != null)
				{
					plot.GetCoordinateStrings(curs, out cursf);
					lines += 2;

					if (refc[0] != null)
					{
						plot.GetCoordinateStrings(refc, out refcf);
						lines += 4;
					}
				}
				else if (refc[0] != null)
				{
					plot.GetCoordinateStrings(refc, out refcf);
					lines += 2;
				}

				// Elements start null; string += on a null element yields just the appended text,
				// so no initialization is needed.
				text = new string[lines];
				int iLine = 0;
				if (curs[0] != null)
				{
					// Row 0 - names
					for (int ii = 0; ii < plot.Dimensions; ii++)
					{
						// The first column's value is indented by _PAD; later columns are joined
						// with " / " on both the name and the value line.
						if (ii == 0)
						{
							text[iLine + 1] += _PAD;
						}
						if (ii > 0)
						{
							text[iLine] += " / ";
							text[iLine + 1] += " / ";
						}
						text[iLine] += units[ii];
						text[iLine + 1] += cursf[ii];
					}
					iLine += 2;
					if (refc[0] != null)
					{
						// Row 1 - references
						for (int ii = 0; ii < plot.Dimensions; ii++)
						{
							// The reference row uses the same layout, with names prefixed by
							// "Ref-".
							if (ii == 0)
							{
								text[iLine] += "Ref-";
								text[iLine + 1] += _PAD;
							}
							if (ii > 0)
							{
								text[iLine] += " / ";
								text[iLine + 1] += " / ";
							}
							text[iLine] += units[ii];
							text[iLine + 1] += refcf[ii];
						}
						iLine += 2;

						// Row 2 -differences
						for (int ii = 0; ii < plot.Dimensions; ii++)
						{
							// The difference row names are prefixed by "Dif-".
							if (ii == 0)
							{
								text[iLine ] += "Dif-";
								text[iLine + 1] += _PAD;
							}
							if (ii > 0)
							{
								text[iLine] += " / ";
								text[iLine + 1] += " / ";
							}
							if (_diffAmpToFreq == true && ii == 1)
							{
								if (_defFreqUnits == enFreqUnits.Hz)
								{
									text[iLine] += Properties.Resources.ID_Hz;
								}
								else
								{
									text[iLine] += Properties.Resources.ID_CPM;
								}

								// E.g. cursors at x = 0.10 and 0.30 give 1/0.20 = 5.00 Hz, or
								// 300.00 CPM after times 60. Equal x values divide a double by
								// zero, which gives infinity rather than an exception.
								double frequency = 1 / (Math.Abs(DrawingMath.ToDouble(curs2[0]) - DrawingMath.ToDouble(refc2[0])));
								if (_defFreqUnits == enFreqUnits.CPM)
								{
									frequency *= 60;
								}
								text[iLine + 1] += frequency.ToString("0.00");
							}
							else
							{
								text[iLine] += units[ii];
								// The difference is taken from the displayed strings parsed back
								// to doubles, then formatted with the axis's info format.
								double val1 = Math.Abs(double.Parse(cursf[ii]) - double.Parse(refcf[ii]));
								text[iLine + 1] += val1.ToString(infofmts[ii]);
							}
						}
						iLine += 2;
					}
				}
				else if (refc[0] != null)
				{
					// Row 1 - references only
					for (int ii = 0; ii < plot.Dimensions; ii++)
					{
						// Reference-only case: one name and value pair built like the reference
						// row above.
						if (ii == 0)
						{
							text[iLine] += "Ref-";
							text[iLine + 1] += _PAD;
						}
						if (ii > 0)
						{
							text[iLine] += " / ";
							text[iLine + 1] += " / ";
						}
						text[iLine] += units[ii];
						text[iLine + 1] += refcf[ii];
					}
					iLine += 2;
				}
			}
			else
			{
                // hide overlay if not cursor update
				lines = 1;
				// Any non-cursor notification hides the overlay, leaving a single blank line.
				text = new string[] {" "};
				hide = true;
			}

			// send message about display sizing
			CursorDisplayLinesAdjust(lines, hide);
			// Subclasses are told the line count and hide state so they can resize their display.
			return true;
		}

		#endregion

		/// <summary>
		/// Empty virtual hooks that the constructor subscribes to the container and calculator
		/// events; subclasses override them to react.
		/// </summary>
		public virtual void DoFrameIndexUpdate(Object sender, uint idx)
		{
		}

		public virtual void MotMapFreqChanged(Object sender, float freq, bool freqActive, bool mapActive)
		{
		}

		public virtual void PhaseMapPrefsChanged(Object sender, bool forceRecalc)
		{
		}

		public virtual void _pmc_PhaseMapStateChanged(Object sender, bool mapActive)
		{
		}

		#region Plot Context Menu

        private void Plot_RightClicked(Object oSender, PointF pt, QuavirexPlot.PlotClickType type, ref ContextMenuStrip mnuContextMenu)
        {
            // Axis and cursor-info clicks are left to the plot's own menu; every other click type
            // gets this class's items.
            if ((type == QuavirexPlot.PlotClickType.X_Axis) ||
                (type == QuavirexPlot.PlotClickType.Y_Axis) ||
                (type == QuavirexPlot.PlotClickType.CursorInfo))
            {
                // base event handling or cursor info; nothing additional to do
            }
            else
            {
                // call virtuals since specific subclasses may add additional menu items
                FormContextMenu(type, pt, ref mnuContextMenu);
            }
        }

        /// <summary>
        /// Subclasses override this to add their own items, usually alongside the base items.
        /// </summary>
        protected virtual void FormContextMenu(QuavirexPlot.PlotClickType type, PointF pt, ref ContextMenuStrip menu)
        {
            // Add base class items
            AddBaseContextMenuItems(type, ref menu);
        }

        /// <summary>
        /// Item order: Copy, then save and annotation items unless IsAcquisition, a separator,
        /// Reset Scale, Clear Overlays, an optional Set Reference Cursor, Clear Cursors, a
        /// separator, and Setup Options.
        /// </summary>
        protected void AddBaseContextMenuItems(QuavirexPlot.PlotClickType type, ref ContextMenuStrip menu)
        {
            ToolStripMenuItem Mi;
            ToolStripMenuItem parentItem;

            Mi = new ToolStripMenuItem("Copy", null, OnCopyPlot);
            menu.Items.Add(Mi);

            if (!IsAcquisition)
            {
                parentItem = new ToolStripMenuItem("Save Image");
                menu.Items.Add(parentItem);
                AddSavePlotChildItems(parentItem, enPlotSavePurpose.SimpleSave);

                parentItem = new ToolStripMenuItem("Save To Report");
                menu.Items.Add(parentItem);
                AddSavePlotChildItems(parentItem, enPlotSavePurpose.SendToReport);

                // Plot Annotation
                if (_roi.Width != 0 && _roi.Height != 0)
                {
                    // Plot annotation is offered only for an ROI with nonzero width and height.
                    Mi = new ToolStripMenuItem("Create Plot Annotation", null, OnPlotAnnotation);
                    menu.Items.Add(Mi);
                }
            }

            // Separator
            menu.Items.Add("-");
			// Reset Scale
            Mi = new ToolStripMenuItem("Reset Scale", null, OnResetScaleClick);
            menu.Items.Add(Mi);

			// Clear Overlays
			Mi = new ToolStripMenuItem("Clear Overlays", null, OnClearOverlays);
			// Clear Overlays is greyed when there are no overlays; Clear Cursors when no cursors
			// are shown.
			Mi.Enabled = OverlayCount > 0;
			menu.Items.Add(Mi);

            // Set Reference Cursor
            if ((plot.CursorMode & PlotCursorMode.Differential) != 0)
            {
                // Offered only when the cursor mode includes the Differential flag, and enabled
                // only while an active cursor is shown.
                Mi = new ToolStripMenuItem("Set Reference Cursor", null, OnSetRefCursor, Keys.Control | Keys.R);
                Mi.Enabled = plot.ActiveCursorDisplayed;
                menu.Items.Add(Mi);
            }

            // Clear Cursors
            Mi = new ToolStripMenuItem("Clear Cursors", null, OnClearCursors);
            Mi.Enabled = plot.CursorsDisplayed;
            menu.Items.Add(Mi);

            menu.Items.Add("-");
            Mi = new ToolStripMenuItem("Setup Options", null, OnSetupOptions);
            menu.Items.Add(Mi);
        }

        /// <summary>
        /// Each leaf item carries the save purpose in Tag, which the save handlers cast back.
        /// "Current Plot" is added at index 0 and "All Plots" at index 1, and the asset entries
        /// rely on those positions.
        /// </summary>
        private void AddSavePlotChildItems(ToolStripMenuItem baseItem, enPlotSavePurpose plotSavePurpose)
        {
            // Current Plot...
            ToolStripMenuItem subItem = new ToolStripMenuItem("Current Plot");
            baseItem.DropDownItems.Add(subItem);

            // Vibration Plot Only
            ToolStripMenuItem subSubItem = new ToolStripMenuItem("Vibration Plot Only", null, OnSaveImage_CurrentPlot_VibOnly);
            subSubItem.Tag = plotSavePurpose;
            subItem.DropDownItems.Add(subSubItem);

            // All Plots...
            subItem = new ToolStripMenuItem("All Plots");
            baseItem.DropDownItems.Add(subItem);

            // Vibration Plots Only
            subSubItem = new ToolStripMenuItem("Vibration Plots Only", null, OnSaveImage_AllPlots_VibOnly);
            subSubItem.Tag = plotSavePurpose;
            subItem.DropDownItems.Add(subSubItem);

            // Asset image variants are added only while the manager has a current recording.
            if (_pltMgr.CurrentRecording != null)
            {
                // Current Plot...Including Asset Image
                subSubItem = new ToolStripMenuItem("Include Asset Image", null, OnSaveImage_CurrentPlot_IncAsset);
                subSubItem.Tag = plotSavePurpose;
                ((ToolStripMenuItem)baseItem.DropDownItems[0]).DropDownItems.Add(subSubItem);

                // All Plots..Including Asset Image
                subSubItem = new ToolStripMenuItem("Include Asset Image", null, OnSaveImage_AllPlots_IncAsset);
                subSubItem.Tag = plotSavePurpose;
                ((ToolStripMenuItem)baseItem.DropDownItems[1]).DropDownItems.Add(subSubItem);
            }
        }

        /// <summary> Handles applying updates/changes related to Plot Cursor Sync on/off events </summary>
        /// <param name="syncCursors">Indicates new state of option</param>
        private void OnPlotCursorSyncChanged(bool syncCursors)
        {
            // Each plot's local state must match the manager's global option; a mismatch throws.
            if (syncCursors != _pltMgr.SyncPlotCursors)
            {
                throw new System.Exception("BasePlot.OnPlotCursorSyncChanged - internal inconsistency");
            }

            // update local variable/buttons
            _cursorSyncEnabled = syncCursors;
            // A global change overrides any per-plot toggle, and the header buttons are laid out
            // again because the sync button's visibility depends on the global option.
            UpdatePanelButtons();
            UpdateCursorSyncButton();
        }

        /// <summary> handles plot cursor sync event generated when a cursor is cleared.  Only invoked when in sync mode. </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="dataType">Frequency/Time/TimeDate - indicates XAxis type of call-back</param>
        protected virtual void OnPlotCursorsClear(Object sender, PlotCursorDataType dataType)
        {
            // Okay to call even if the global sync option is off (will simply return)
            if (_pltMgr.SyncPlotCursors == false || _cursorSyncEnabled == false)
            {
                return;
            }

            // Check for local "send to self" condition
            if (sender == null || !(sender is BasePlot) || (sender == this))
            {
                return;
            }

            // Verify our "type" matches type of incoming call-back - do not want to clear cursors for 
            //  a frequency plot just because a time / time-date cursor change came through.
            if (AxisDataType(plot.XAxis) != dataType)
            {
                return;
            }

            // The flag marks this clear as coming from another plot; it is cleared even though no
            // try/finally wraps the call.
            _inCursorSync = true;
            plot.ClearCursors(true);
            _inCursorSync = false;
        }

        /// <summary> Determine axis type </summary>
        protected PlotCursorDataType AxisDataType(Axis axis)
        {
            // Maps the X axis kind to the sync data type; any other axis kind throws, so every
            // synced plot's X axis must be one of these three.
            if (axis is TimeAxis)
            {
                return PlotCursorDataType.Time;
            }
            if (axis is FrequencyAxis)
            {
                return PlotCursorDataType.Frequency;
            }
            if (axis is DateTimeAxis)
            {
                return PlotCursorDataType.DateTime;
            }

            throw new System.Exception("BasePlot.AxisDataType - unsupported Axis type");
        }

        /// <summary> handles generated event when a cursor is updated.  Only invoked when in sync mode. </summary>
        /// <param name="isReference">indicates if notification is for the active/reference cursor</param>
        /// <param name="sender">Sender of the event</param>
        /// <param name="xVal">X-Value cursor is to be set at</param>
        protected virtual void OnPlotCursorUpdated(Object sender, bool isReference, PlotCursorDataType dataType, Object xVal)
        {
            // Okay to call even if the global sync option is off (will simply return)
            if (_pltMgr.SyncPlotCursors == false || _cursorSyncEnabled == false)
            {
                // Not applied when sync is off, the update came from this plot, the X axis kind
                // differs, or no x value was sent.
                return;
            }

            // Check for local "send to self" condition
            if (sender == null || !(sender is BasePlot) || (sender == this))
            {
                return;
            }

            // Verify our "type" matches type of incoming call-back - do not want to move cursors for frequency plot, 
            // just because a time / time-date cursor change came through.
            if (AxisDataType(plot.XAxis) != dataType)
            {
                return;
            }

            // Do not get amplitude for null call-back cursor - probably means there are no data for the plot or other similar conditions
            if (xVal == null)
            {
                return;
            }

            // Retrieve amplitude at given X-value location on current plot, 
            // null means get data from current dataset / primary trace
            object yVal = null;
            // The y value is read from data set 0 at the received x; any exception counts as no
            // value, which clears the matching cursor instead of moving it.
            try
            {
                yVal = plot.GetAmplitudeAt(0, xVal);
            }
            catch
            {
                yVal = null;
            }

            // Indicate we are in a call-back - don't want to cause a rebroadcast of the event
            _inCursorSync = true;
            if (yVal != null)
            {
                // Position appropriate cursor at given x & y locations
                if (isReference)
                {
                    // Only the x value is shared between plots; each plot places its cursor at its
                    // own amplitude for that x.
                    plot.ReferenceCursorToCoordinate(xVal, yVal, null);
                }
                else
                {
                    plot.CursorToCoordinate(xVal, yVal, null);
                }
            }
            else
            {
                // Clear cursor due either to GetAmplitude failure or errors
                if (isReference)
                {
                    plot.ClearReferenceCursor();
                }
                else
                {
                    plot.ClearActiveCursor();
                }
            }
            _inCursorSync = false;
        }

        // Plot Drag/Drop/Highlight handler
		protected virtual void Plot_CursorMoved(Object oSender, int iSet, int iPt1, int iPt2, float fract, 
                                                Object oX, Object oY, Object oZ, bool isBump)
		{
			// Consumes a pending suppression and returns without broadcasting or updating.
			if (_ignoreObjSelection == true)
			{
				_ignoreObjSelection = false;
				return;
			}

            // Broadcast cursor updates if this is the one that got tweaked
            if ((_pltMgr.SyncPlotCursors == true) && (_cursorSyncEnabled == true))
            {
                // The broadcast sends only the x value and whether it is the reference cursor;
                // receivers look up their own y.
                PlotCursorSyncEvents.Instance.NotifyPlotCursorUpdated(this, false, AxisDataType(plot.XAxis), oX);
            }

            // Process update as usual
            UpdateCursorPosition(isBump);
		}

        /// <summary> handles generic plot points selections </summary>
        /// <param name="oSender">object sending cursor update info</param>
        /// <param name="iSet">trace data set number of selected point</param>
        /// <param name="iPt1">point #1 in data array</param>
        /// <param name="iPt2">point #2 in data array</param>
        /// <param name="fract">fraction interpolated between points #1 and #2</param>
        /// <param name="oX">interpolated x-value</param>
        /// <param name="oY">interpolated y-value</param>
        /// <param name="oZ">interpolated z-value (n/a in most cases)</param>
		protected virtual void Plot_ReferenceCursorMoved(Object oSender, int iSet, int iPt1, int iPt2, 
                                                         float fract, Object oX, Object oY, Object oZ, bool isBump)
		{
			// Same flow as Plot_CursorMoved, but broadcast as a reference cursor update.
			if (_ignoreObjSelection == true)
			{
				_ignoreObjSelection = false;
				return;
			}

            // Broadcast cursor updates if this is the one that got tweaked
            if ((_pltMgr.SyncPlotCursors == true) && (_cursorSyncEnabled == true))
            {
                PlotCursorSyncEvents.Instance.NotifyPlotCursorUpdated(this, true, AxisDataType(plot.XAxis), oX);
            }

            // Process update as usual
            UpdateReferenceCursorPosition(isBump);
		}

        /// <summary> handles generic plot points selections </summary>
        /// <param name="oSender">object sending cursor update info</param>
        /// <param name="iSet">trace data set number of selected point</param>
        /// <param name="iPoint">index of selected point</param>
        /// <param name="oX">interpolated x-value</param>
        /// <param name="oY">interpolated y-value</param>
        /// <param name="oZ">interpolated z-value (n/a in most cases)</param>
        protected virtual void Plot_PointSelected(Object oSender, int iSet, int iPoint, 
                                                  Object oX, Object oY, Object oZ, bool isBump)
		{
			// A selected point is broadcast and handled like an active cursor move.
			if (_ignoreObjSelection == true)
			{
				_ignoreObjSelection = false;
				return;
			}

            // Broadcast cursor updates if this is the one that got tweaked
            if ((_pltMgr.SyncPlotCursors == true) && (_cursorSyncEnabled == true))
            {
                PlotCursorSyncEvents.Instance.NotifyPlotCursorUpdated(this, false, AxisDataType(plot.XAxis), oX);
            }

            // Process update as usual
            UpdateCursorPosition(isBump);
		}

        protected virtual void Plot_KeyDown(object sender, KeyEventArgs e)
		{
            // Space is consumed here, so the plot does not act on it further.
            if (e.KeyCode == Keys.Space)
            {
                System.Diagnostics.Trace.WriteLine("Space");
                e.Handled = true;
            }
		}
		#endregion

		#region Plot configuration - By Direction

		protected virtual string NoDataMessage
		{
			// GetPlotOrientation gives an empty string for unknown directions, which leaves a
			// double space in the message.
			get { return ("Unable to calculate displacement for the " + GetPlotOrientation() + " direction."); }
		}

		protected virtual string CalculatingMessage
		{
			get { return ("Calculating..."); }
		}

		/// <summary>
		/// Used for the header label and messages; X_Y gives "X vs Y".
		/// </summary>
		public virtual string GetPlotOrientation()
		{
			if (_direction == enDirection.X) return ("X");
			if (_direction == enDirection.Y) return ("Y");
            if (_direction == enDirection.X_Y) return ("X vs Y");
            if (_direction == enDirection.Z) return ("Z");
			return string.Empty;
		}

        /// <summary> Builds the ROI Name Label </summary>
        /// <returns>the roi name</returns>
        public virtual string GetRoiName()
        {
            // Null or empty display names both give an empty string.
            if (_roi != null && _roi.DisplayName != null && _roi.DisplayName.Length > 0)
            {
                return (_roi.DisplayName);
            }
            return (string.Empty);
        }

		public bool IsHistoricalPlot
		{
			get { return _isHistoricalPlot; }
			set { _isHistoricalPlot = value; }
		}
		#endregion

		#region Expander Panel

		private void buttonExpander_Click(object sender, EventArgs e)
		{
			// The new state is reported through _ped after the panel's visibility and the button
			// image are updated.
			_panelExpanded = !_panelExpanded;

			if (_panelExpanded)
			{
				this.buttonExpander.SetImage(enEnableDisableButtonState.Enable);
				this.panelPlot.Visible = true;
			}
			else
			{
				this.buttonExpander.SetImage(enEnableDisableButtonState.Disable);
				this.panelPlot.Visible = false;
			}

			_ped(_type, _panelExpanded, _direction);
		}

        private void buttonCursorSync_Click(object sender, EventArgs e)
        {
            // The per-plot toggle is ignored while the global sync option is off.
            if (_pltMgr.SyncPlotCursors == false)
            {
                return;
            }

            _cursorSyncEnabled = !_cursorSyncEnabled;
            UpdateCursorSyncButton();
        }

        private void UpdateCursorSyncButton()
        {
            if (_cursorSyncEnabled)
            {
                buttonCursorSync.SetImage(enEnableDisableButtonState.Enable);
                toolTip.SetToolTip(buttonCursorSync, Properties.Resources.CursorSyncDisable);
            }
            else
            {
                buttonCursorSync.SetImage(enEnableDisableButtonState.Disable);
                toolTip.SetToolTip(buttonCursorSync, Properties.Resources.CursorSyncEnable);
            }
        }

        public bool Expanded
		{
			get{return _panelExpanded;}
		}

        // API to support exports, where we automatically extend the plots if needed
        public void ForceExpand(bool exporting)
        {
            // E.g. a collapsed plot: ForceExpand(true) opens it and marks it forced, and
            // ForceExpand(false) closes it again. An already-expanded plot is left alone by both
            // calls.
            if (exporting && !_panelExpanded)
            {
                // Exporting, expand plot image if collapsed
                _panelExpanded = true;
                panelPlot.Visible = true;
                _expandForced = true;
                _ped(_type, _panelExpanded, _direction);
            }
            else if (!exporting && _expandForced)
            {
                // Not exporting, if we needed to expand for export, restore to default setting
                _panelExpanded = false;
                panelPlot.Visible = false;
                _expandForced = false;
                _ped(_type, _panelExpanded, _direction);
            }
        }
        #endregion

        #region Plot Cursor / Mouse Support
        protected virtual void NotifyPointSyncRequest(int? index, float? value)
		{
			// Nothing is raised when no handler is attached.
			if (this.PointSyncRequest != null)
			{
				this.PointSyncRequest(this, index, value);
			}
		}

        // Track current Cursor Position
        protected virtual void UpdateCursorPosition(bool isBump)
        {}

        // Track current Reference Cursor Position
		protected virtual void UpdateReferenceCursorPosition(bool isBump)
		{}

        protected virtual void OnResetScaleClick(Object obj, EventArgs args)
        {
            // Passes ctxClick true so subclasses know the reset came from the menu.
            OnResetScale(true);
        }

		protected virtual void Plot_Click(Object sender, EventArgs e)
		{
			// Click, focus gain and focus loss are all reported to the manager with the plot and
			// its type.
			_pltMgr.OnPlotActiveAction(plot, PlotActiveAction.Click, this._type);
		}

		private void Plot_GotFocus(Object sender, EventArgs e)
		{
			_pltMgr.OnPlotActiveAction(plot, PlotActiveAction.GotFocus, this._type);
		}

		private void Plot_LostFocus(Object sender, EventArgs e)
		{
			_pltMgr.OnPlotActiveAction(plot, PlotActiveAction.LostFocus, this._type);
		}

		/// <summary>
		/// The box is 12 drag sizes wide and high, centred on the mouse: e.g. with a 4x4 DragSize
		/// and a click at (100, 50) it spans (76, 26) with size 48x48.
		/// </summary>
		private void SetDragBox(System.Windows.Forms.MouseEventArgs e)
		{
			// Remember the point where the mouse down occurred. The DragSize indicates
			// the size that the mouse can move before a drag event should be started.                
			Size dragSize = SystemInformation.DragSize;

			// Create a rectangle using the DragSize, with the mouse position being
			// at the center of the rectangle.
			_dragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width * 6),
								e.Y - (dragSize.Height * 6)), new Size(dragSize.Width * 12, dragSize.Height * 12));
		}

		// Pre-drag handler - remember the cursor that the user might be dragging
		protected virtual void Plot_MouseDown(Object oSender, MouseEventArgs e)
		{
			SetDragBox(e);
		}

		/// <summary>
		/// Moves the active cursor to the reference position: the current position is read first,
		/// then the active cursor is cleared and the reference placed there. Nothing happens
		/// without an active cursor.
		/// </summary>
		protected virtual void OnSetRefCursor(Object obj, EventArgs args)
		{
			int iSet;
			int iPt1;
			int iPt2;
			float fract;

			if (plot.GetCursor(out iSet, out iPt1, out iPt2, out fract))
			{
				plot.ClearActiveCursor();
				plot.ReferenceCursorToPosition(iSet, iPt1, iPt2, fract);
			}
		}
		#endregion

		#region External / Local Plot Limits Support

		protected bool TracesChanged
		{
			get { return (_tracesChanged); }
			set
			{
				// Setting the same value does nothing; only a change to true drops the cached data
				// sets.
				if (_tracesChanged != value)
				{
					_tracesChanged = value;
					if (_tracesChanged)
					{
						_traceDataSets = null;
					}
				}
			}
		}

		#endregion

		#region Overlays

		protected virtual void DisplayDataOverlay(BaseOverlayTrace ovly, double rpm)
		{
			// The base ignores the overlay and RPM and simply redisplays every trace.
			DisplayTraces(false);
		}

		#region Overlay Properties

		/// <summary>
		/// Created in the constructor; AddOverlayTrace keeps at most one overlay per Key.
		/// </summary>
		private List<BaseOverlayTrace> _ovlyTraces;

		protected int OverlayCount
		{
			get { return (_ovlyTraces.Count); }
		}

		protected BaseOverlayTrace GetOverlay(int idx)
		{
			// Returns null for an index at or past the end of the list.
			if (_ovlyTraces.Count > 0 && idx < _ovlyTraces.Count)
			{
				return (_ovlyTraces[idx]);
			}
			return (null);
		}

		#endregion

		/// <summary>
		/// The new overlay's handlers are attached first. One with the same Key replaces the
		/// existing entry in place, keeping its position, and the old entry's handlers are
		/// detached; otherwise it is appended. Either way its details are recorded in the ROI and
		/// the traces are redisplayed.
		/// </summary>
		protected void AddOverlayTrace(BaseOverlayTrace ovly)
		{
			ovly.SourceDataChanged += new BaseOverlayTrace.DataChangedHandler(Overlay_SourceDataChanged);
			ovly.DestinationUnitsChanged += new BaseOverlayTrace.UnitsChangedHandler(Overlay_DestinationUnitsChanged);

			bool replaceExisting = false;
			for (int ii = 0; ii < _ovlyTraces.Count; ii++)
			{
				if (_ovlyTraces[ii].Key == ovly.Key)
				{
					_ovlyTraces[ii].SourceDataChanged -= new BaseOverlayTrace.DataChangedHandler(Overlay_SourceDataChanged);
					_ovlyTraces[ii].DestinationUnitsChanged -= new BaseOverlayTrace.UnitsChangedHandler(Overlay_DestinationUnitsChanged);

					_ovlyTraces.RemoveAt(ii);
					_ovlyTraces.Insert(ii, ovly);
					replaceExisting = true;
				}
			}

			if (!replaceExisting)
			{
				_ovlyTraces.Add(ovly);
			}

			_roi.PlotDetails.AddOverlayTrace(new OverlayTraceDetails(_direction, ovly));
			OverlaysChanged();
		}

		protected void RemoveOverlayTrace(BaseOverlayTrace ovly)
		{
			// Both the overlay's data set and its suffixed companion are removed from the plot
			// before the overlay is unhooked, taken from the list and released.
			plot.RemoveData(ovly.Name);
			plot.RemoveData(ovly.Name + SmTag);
			ovly.SourceDataChanged -= new BaseOverlayTrace.DataChangedHandler(Overlay_SourceDataChanged);
			ovly.DestinationUnitsChanged -= new BaseOverlayTrace.UnitsChangedHandler(Overlay_DestinationUnitsChanged);
			_ovlyTraces.Remove(ovly);
			ovly.Release();

			// The ROI's plot details are updated too, so the overlay is not rebuilt by
			// RefreshOverlaysFromDetails.
			_roi.PlotDetails.RemoveOverlayTrace(new OverlayTraceDetails(_direction, ovly));
			OverlaysChanged();
		}

		// Overlay set has changed - redisplay traces
		protected virtual void OverlaysChanged()
		{
			// Goes through the property so the cached data sets are dropped before the redisplay.
			TracesChanged = true;
			DisplayTraces(false);
		}

		protected void RemoveAllOverlayTraces()
		{
			// Each pass removes the front entry, so the loop ends once the list is empty.
			while (_ovlyTraces.Count > 0)
			{
				RemoveOverlayTrace(_ovlyTraces[0]);
			}
		}

        public virtual void RemoveRoiOverlays(List<Roi> roiList)
        {
            foreach (Roi r in roiList)
            {
                // After a removal the index is stepped back, because the next overlay has shifted
                // into the same slot.
                for (int ii = 0; ii < _ovlyTraces.Count; ii++)
                {
                    if (_ovlyTraces[ii].SourceRoi == r)
                    {
                        RemoveOverlayTrace(_ovlyTraces[ii]);
                        ii--;
                    }
                }
            }
        }

		public void HideOverlayTraces(bool hide, bool rescale = true)
		{
			if (_ovlyTraces != null)
			{
				foreach (BaseOverlayTrace ovly in _ovlyTraces)
				{
					// rescale is passed through for each overlay's data set.
					this.plot.HideDataSet(ovly.Name, hide, rescale);
				}
			}
		}

		protected virtual void Overlay_SourceDataChanged(Object sender, bool dataValid)
		{
			// When an overlay reports its source data changed with dataValid true, the overlay is
			// removed from this plot.
			BaseOverlayTrace ovly = sender as BaseOverlayTrace;
			if (ovly != null & dataValid == true)
			{
				RemoveOverlayTrace(ovly);
			}
		}

        protected virtual void OnClearCursors(Object obj, EventArgs args)
        {
            // Clears locally first, then tells other plots with a matching X axis kind when sync
            // is on.
            plot.ClearCursors(true);

            // Broadcast cleared cursors if global option is on
            if ((_pltMgr.SyncPlotCursors == true) && (_cursorSyncEnabled == true))
            {
                PlotCursorSyncEvents.Instance.NotifyPlotCursorsClear(this, AxisDataType(plot.XAxis));
            }
        }

        protected virtual void OnClearOverlays(Object obj, EventArgs args)
        {
            // After the overlays are removed, the range is adjusted and the scale reset so the
            // plot fits only its own data again.
            RemoveAllOverlayTraces();
			AdjustRange();
			this.OnResetScale();
        }

		#region Generic Overlay Processing (Add Trace, Magnitude / Phase changes, etc)

		// Export needs us to refresh the overlays added later
		protected void RefreshOverlaysFromDetails()
		{
			// Existing overlays are dropped first, then rebuilt from the ROI's stored details for
			// this plot type and orientation; details that yield no overlay are skipped.
			while (_ovlyTraces.Count > 0)
			{
				plot.RemoveData(_ovlyTraces[0].Name);

				_ovlyTraces[0].SourceDataChanged -= new BaseOverlayTrace.DataChangedHandler(Overlay_SourceDataChanged);
				_ovlyTraces[0].DestinationUnitsChanged -= new BaseOverlayTrace.UnitsChangedHandler(Overlay_DestinationUnitsChanged);
				_ovlyTraces[0].Release();

				_ovlyTraces.Remove(_ovlyTraces[0]);
			}

			PlotOverlayDetails details = _roi.PlotDetails.GetPlotOverlayDetails(this._type, EnumHelper.ToPlotOrientation(_direction));
			if (details != null)
			{
				foreach (OverlayTraceDetails detail in details.OverlayTraces)
				{
					BaseOverlayTrace ovly = BaseOverlayTrace.GetOverlayTraceFromDetails(this._roi, detail);
					if (ovly != null)
					{
						AddOverlayTrace(ovly);
					}
				}

				this.OverlaysChanged();
			}

			// The flag is set even when no stored details exist, so the next display rebuilds its
			// data sets.
			this.TracesChanged = true;
		}

		#endregion

		#endregion

		// Remove all cursors
		public virtual void ClearAllCursors()
		{
			// Clears the plot's cursors; unlike OnClearCursors, nothing is broadcast.
			plot.ClearCursors(true);
		}

		// Remove all plotted data
		public virtual void ClearData()
		{
			plot.ClearData(true);
			// Marks the plot as having no data, which DataDisplayed reports.
			_dataDisplayed = false;
		}

		// Update edit panel buttons when display panel is resized
		private void panelDisp_Resize(object sender, EventArgs e)
		{
			// The header buttons are anchored to the right edge, so they are placed again on every
			// resize.
			UpdatePanelButtons();
		}

		#region Various Button/Panel Increment / Positioning Routines
        private void UpdatePanelButtons()
        {
            // Layout goes right to left: e.g. width 823 with a 26-wide collapse panel puts it at
            // 797; with sync on the sync panel goes to 771, then the waterfall to 771 - 46 = 725,
            // spectrum forward to 679 and back to 633.
            int position = this.panelDisp.Width - panelCollapse.Width;

            // 1) Collapse / De-collapse Axis Button / Panel
            panelCollapse.Location = new System.Drawing.Point(position, 0);

            // 2) Associated Image (if specified)
            buttonPlotImage.Location = new System.Drawing.Point(position - buttonPlotImage.Width - 1, 1);

            // 3) Cursor Sync - [if enabled]
            position = panelCollapse.Left;
            if (this._pltMgr != null && this._pltMgr.SyncPlotCursors)
            {
                panelCursorSync.Visible = true;
                position -= panelCursorSync.Width;
                panelCursorSync.Location = new System.Drawing.Point(position, 0);
            }
            else
            {
                panelCursorSync.Visible = false;
            }

            // 4) Waterfall
            position -= panelWaterfall.Width + BUTTON_SEP;
            panelWaterfall.Location = new System.Drawing.Point(position, 0);

            // 5) Spectrum Region Forward (if animated)
            position -= panelSpecRegionForward.Width + BUTTON_SEP;
            panelSpecRegionForward.Location = new System.Drawing.Point(position, 0);

            // 6) Spectrum Region Back (if animated)
            position -= panelSpecRegionBack.Width + BUTTON_SEP;
            panelSpecRegionBack.Location = new System.Drawing.Point(position, 0);

            // The image button sits 1 px left of the collapse panel and can overlap the sync
            // panel, so it is brought to the front.
            buttonPlotImage.BringToFront();
        }
		#endregion

		// Determine if this plot has current data
		public bool DataDisplayed
		{
			get { return(_dataDisplayed); }
		}

		#region Event Handlers
		private void OnSetupOptions(Object obj, EventArgs args)
		{
			// Called directly, so a setup options callback must have been supplied.
			_sord();
		}

		private void OnCopyPlot(Object sender, EventArgs args)
		{
			// Copies the composite at its natural size with both bars to the clipboard.
			this.CopyCompositePlot(true, Size.Empty, true, true);
		}

		protected virtual void OnCopyPlotHandler(Keys key, Keys modifier)
		{
			this.CopyCompositePlot(true, Size.Empty, true, true);
		}

		// Handler for Ctrl+R - set reference cursor
		protected virtual void OnCtrlRHandler(Keys key, Keys modifier)
		{
			// Ignored when no active cursor is shown, the same condition that enables the menu
			// item.
			if (plot.ActiveCursorDisplayed)
			{
				// use same operation as context menu
				OnSetRefCursor(null, null);
			}
		}

		protected virtual void OnPlotAnnotation(Object sender, EventArgs args)
		{
			// Uses _container directly, so a container is needed for annotation.
			_container.CreatePlotAnnotation(this, this._roi, this._type, this._direction);
		}

		// Build the Label / Roi Name string...
        public virtual string LabelString
        {
            get
            {
                // Historical plots use the control's Name; otherwise the text is "<ROI name> -
                // <orientation>" when ROI names are shown and the name is non-empty, e.g. "A - Y",
                // or just the orientation.
                if (this.IsHistoricalPlot)
                {
                    return (this.Name);
                }
                else
                {
                    // do we show the Roi Names
                    string _roiName = _roi.Container.SharedSettings.ShowRoiNames ? GetRoiName() : string.Empty;
                    if (_roiName.Length > 0)
                    {
                        _roiName += " - ";
                    }

                    string resultStr = _roiName + GetPlotOrientation();
                    return (resultStr);
                }
            }
        }
        #endregion

        #region Copy / Save Composite Plot

        // Create a copy of the current plot associated to this view along with a label
        public Bitmap CopyCompositePlot(bool copyToClipboard, Size requestedSize, bool showLabelBar = true, bool showColorBar = true)
        {
            // Get the base plot
            Image baseBitmap = CopyBasePlot();
            // Without a requested size the output is the plot image plus a bar on each side that
            // is shown, e.g. 600x400 with 24-pixel bars gives 624x424. With a requested size the
            // output is exactly that size and the plot image is drawn at its own size less the bar
            // thickness.
            int baseWidth = baseBitmap.Width;
            int baseHeight = baseBitmap.Height;
            int baseX = showColorBar ? _barThickness : 0;
            int baseY = showLabelBar ? _barThickness : 0;
            int colorBarX = showColorBar ? _barThickness : 0;

            // Determine  effective width and height
            int width;
            int height;
            if (requestedSize != Size.Empty)
            {
                width = requestedSize.Width;
                height = requestedSize.Height;

                if (showColorBar)
                {
                    baseWidth -= _barThickness;
                }
                if (showLabelBar)
                {
                    baseHeight -= _barThickness;
                }
            }
            else
            {
                width = baseBitmap.Width;
                height = baseBitmap.Height;
                if (showColorBar)
                {
                    width += _barThickness;
                }
                if (showLabelBar)
                {
                    height += _barThickness;
                }
            }

            Bitmap outputBmp = new Bitmap(width, height);
            using (Graphics gfx = Graphics.FromImage(outputBmp))
            {
                gfx.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
                gfx.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

                // Paint background
                gfx.FillRectangle(_plotBkgBrush, 0, 0, width, height);

                if (showColorBar)
                {
                    // Ensure color bar is proper color
                    if (((SolidBrush)_colorBarBrush).Color.ToArgb() != _roi.LineColor.ToArgb())
                    {
                        // The color bar brush is replaced when the ROI's line color has changed
                        // since construction.
                        _colorBarBrush.Dispose();
                        _colorBarBrush = new SolidBrush(_roi.LineColor);
                    }
                    gfx.FillRectangle(_colorBarBrush, 0, 0, _barThickness, height);
                }

                // Paint label bar
                if (showLabelBar)
                {
                    // The label bar starts right of the color bar and holds LabelString, inset by
                    // two LABEL_SEP horizontally and one vertically.
                    gfx.FillRectangle(_labelBkgBrush, colorBarX, 0, width, _barThickness);
                    gfx.DrawString(LabelString, _labelFont, _labelBrush, colorBarX + 2 * LABEL_SEP, LABEL_SEP);
                }

                // Paint the plot   base
                gfx.DrawImage(baseBitmap, baseX, baseY, baseWidth, baseHeight);
            }

            // Send bitmap to the clipboard
            if (copyToClipboard)
            {
                // The same bitmap is returned whether or not it goes to the clipboard.
                Clipboard.SetImage(outputBmp);
            }

            return (outputBmp);
        }

        // Create a copy of the current plot be scaling the render (at higher resolution) down to the appropriate size
        protected Image CopyBasePlot()
        {
            // The plot is hidden and resized to a fixed composite size chosen by plot subtype,
            // rendered, then restored to its saved size and shown again.
            var imgFormat = System.Drawing.Imaging.ImageFormat.Png;
            Image imgBitmap = null;

            using (var memStream = new MemoryStream())
            {
                plot.Visible = false;      // avoid touch sizing UI border
                Size sizeSave = plot.Size;
                if (this is OrbitPlot)
                {
                    plot.Size = QuavirexPlotSetup.COMPOSITE_ORBIT_SIZE;
                }
                else if (this is PathPlot)
                {
                    plot.Size = QuavirexPlotSetup.COMPOSITE_PATH_SIZE;
                }
                else
                {
                    plot.Size = QuavirexPlotSetup.COMPOSITE_XY_SIZE;
                }

                // Rendering goes through PNG in a memory stream.
                plot.GetPlotBitmap().Save(memStream, imgFormat);
                plot.Size = sizeSave;
                plot.Visible = true;

                // A bitmap loaded from a stream needs that stream to stay open, so it is copied
                // into a new Bitmap before the stream is disposed.
                using (Image loaded = Image.FromStream(memStream))
                {
                    imgBitmap = new Bitmap(loaded);
                }
            }

            return (imgBitmap);
        }

        // Event Handler for save image - current plot only - vibration plot image only
        private void OnSaveImage_CurrentPlot_VibOnly(Object sender, EventArgs args)
		{
			// The menu item's Tag holds the save purpose set in AddSavePlotChildItems; nothing
			// happens without a save callback.
			if (null != _scpid)
			{
				_scpid(enSaveImageType.CurrentPlot_VibPlotOnly, this, (enPlotSavePurpose)(sender as ToolStripMenuItem).Tag);
			}
		}

		// Event Handler for save image - current plot only - with all masked plots
		private void OnSaveImage_CurrentPlot_IncAsset(Object sender, EventArgs args)
		{
			if (null != _scpid)
			{
                _scpid(enSaveImageType.CurrentPlot_IncludeAsset, this, (enPlotSavePurpose)(sender as ToolStripMenuItem).Tag);
			}
		}

		// Event Handler for save image - all plots - vibration plot image only
		private void OnSaveImage_AllPlots_VibOnly(Object sender, EventArgs args)
		{
			if (null != _scpid)
			{
                _scpid(enSaveImageType.AllPlot_VibPlotOnly, this, (enPlotSavePurpose)(sender as ToolStripMenuItem).Tag);
			}
		}

		// Event Handler for save image - all plots - with all masked plots
		private void OnSaveImage_AllPlots_IncAsset(Object sender, EventArgs args)
		{
			if (null != _scpid)
			{
                _scpid(enSaveImageType.AllPlot_IncludeAsset, this, (enPlotSavePurpose)(sender as ToolStripMenuItem).Tag);
			}
		}
		#endregion

		#region External / Local Plot Limits Support (continued)

		public virtual void SetLimits_Extern(object pltTypCntr, double ampMin, double ampMax, AmpDisplayUnit ampUnit,
											 object xMin = null, object xMax = null, AmpDisplayUnit? xUnit = null)
		{
			// Stores the external amplitude and optional X limits, switches to external limits and
			// redisplays; TracesChanged is set first so the redisplay rebuilds the data sets.
			this.TracesChanged = true;
			this._pltTypCntr = pltTypCntr as IPlotTypeContainer;
			if (this._pltTypCntr == null)
			{
				System.Diagnostics.Trace.WriteLine("Foo!");
			}

			this._minAmp_extern = ampMin;
			this._maxAmp_extern = ampMax;
			this._ampUnit_extern = ampUnit;
			this._minX_extern = xMin;
			this._maxX_extern = xMax;
			this._xUnit_extern = xUnit;

			_useExternalLimits = true;
			DisplayTraces(false);
		}

		public virtual void UseExternalLimits()
		{
			// Already using external limits is a no-op; otherwise switch and redisplay.
			if (_useExternalLimits)
			{
				return;
			}

			_useExternalLimits = true;
			DisplayTraces(false);
		}

		public virtual void UseLocalLimits()
		{
			// Already using local limits is a no-op; otherwise switch and redisplay.
			if (!_useExternalLimits)
			{
				return;
			}

			_useExternalLimits = false;
			DisplayTraces(false);
		}

		protected virtual bool OverlaysMaxAmpl(out float maxAmp)
		{
			// The base reports no overlay amplitude; the sentinel starts at the extreme, so any
			// real value compared with it replaces it.
			maxAmp = float.MinValue;
			return (false);
		}

		protected virtual bool OverlaysMinAmpl(out float minAmp)
		{
			minAmp = float.MaxValue;
			return (false);
		}

        #endregion

        #region Object Accessors

        public QuavirexPlotXY Plot
        {
            get { return (plot); }
        }

		#endregion

		#region Plot Image

		private void buttonPlotImage_Click(object sender, EventArgs e)
        {
            // Called directly; the button is hidden when no callback was given.
            _spid();
        }

        #endregion

        #region Form Visibility Changed

        private void BasePlot_Load(object sender, EventArgs e)
        {
            // The parent form is known only once the control is parented, so the visibility hook
            // is attached at load.
            if (ParentForm != null)
            {
                ParentForm.VisibleChanged += ParentForm_VisibleChanged;
            }
        }

        private void ParentForm_VisibleChanged(object sender, EventArgs e)
        {
            // Reported as not visible when there is no parent form.
            bool visible = ParentForm != null && ParentForm.Visible;
            HandleFormVisibleChanged(visible);
        }

        /// <summary>
        /// Empty hook for subclasses that react to the parent form showing or hiding.
        /// </summary>
        protected virtual void HandleFormVisibleChanged(bool isVisible)
        {
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        protected System.Windows.Forms.Label labelNoData;
        private System.Windows.Forms.Panel panelPlot;
        private System.Windows.Forms.Panel panelDisp;
        private System.Windows.Forms.Panel panelCollapse;
        private System.Windows.Forms.Label labelOrientation;
        protected System.Windows.Forms.Panel panelWarn;
        protected System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button buttonPlotImage;
        protected System.Windows.Forms.Panel panelSpecRegionBack;
        protected System.Windows.Forms.Panel panelSpecRegionForward;
        protected System.Windows.Forms.Panel panelWaterfall;
        protected System.Windows.Forms.Panel panelCursorSync;

        /// <summary>
        /// Designer layout: a 26-pixel header panel docked to the top holds the label and the
        /// button panels, and panelPlot fills the rest; the header positions set here are
        /// overwritten by UpdatePanelButtons on resize.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labelNoData = new System.Windows.Forms.Label();
            this.panelPlot = new System.Windows.Forms.Panel();
            this.panelWarn = new System.Windows.Forms.Panel();
            this.panelDisp = new System.Windows.Forms.Panel();
            this.panelWaterfall = new System.Windows.Forms.Panel();
            this.panelSpecRegionBack = new System.Windows.Forms.Panel();
            this.panelSpecRegionForward = new System.Windows.Forms.Panel();
            this.buttonPlotImage = new System.Windows.Forms.Button();
            this.panelCollapse = new System.Windows.Forms.Panel();
            this.labelOrientation = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelCursorSync = new System.Windows.Forms.Panel();
            this.panelPlot.SuspendLayout();
            this.panelDisp.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelNoData
            // 
            this.labelNoData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelNoData.Location = new System.Drawing.Point(0, 0);
            this.labelNoData.Name = "labelNoData";
            this.labelNoData.Size = new System.Drawing.Size(823, 209);
            this.labelNoData.TabIndex = 82;
            this.labelNoData.Text = "Unable to calculate displacement for X direction.";
            this.labelNoData.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelNoData.Visible = false;
            // 
            // panelPlot
            // 
            this.panelPlot.Controls.Add(this.panelWarn);
            this.panelPlot.Controls.Add(this.labelNoData);
            this.panelPlot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPlot.Location = new System.Drawing.Point(0, 26);
            this.panelPlot.Name = "panelPlot";
            this.panelPlot.Size = new System.Drawing.Size(823, 209);
            this.panelPlot.TabIndex = 83;
            // 
            // panelWarn
            // 
            this.panelWarn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panelWarn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelWarn.Location = new System.Drawing.Point(797, 2);
            this.panelWarn.Name = "panelWarn";
            this.panelWarn.Size = new System.Drawing.Size(20, 20);
            this.panelWarn.TabIndex = 60;
            // 
            // panelDisp
            // 
            this.panelDisp.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelDisp.Controls.Add(this.panelCursorSync);
            this.panelDisp.Controls.Add(this.panelWaterfall);
            this.panelDisp.Controls.Add(this.panelSpecRegionBack);
            this.panelDisp.Controls.Add(this.panelSpecRegionForward);
            this.panelDisp.Controls.Add(this.buttonPlotImage);
            this.panelDisp.Controls.Add(this.panelCollapse);
            this.panelDisp.Controls.Add(this.labelOrientation);
            this.panelDisp.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelDisp.Location = new System.Drawing.Point(0, 0);
            this.panelDisp.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelDisp.Name = "panelDisp";
            this.panelDisp.Size = new System.Drawing.Size(823, 26);
            this.panelDisp.TabIndex = 79;
            this.panelDisp.Resize += new System.EventHandler(this.panelDisp_Resize);
            // 
            // panelWaterfall
            // 
            this.panelWaterfall.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelWaterfall.Location = new System.Drawing.Point(701, 0);
            this.panelWaterfall.Name = "panelWaterfall";
            this.panelWaterfall.Size = new System.Drawing.Size(26, 26);
            this.panelWaterfall.TabIndex = 63;
            // 
            // panelSpecRegionBack
            // 
            this.panelSpecRegionBack.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelSpecRegionBack.Location = new System.Drawing.Point(637, 0);
            this.panelSpecRegionBack.Name = "panelSpecRegionBack";
            this.panelSpecRegionBack.Size = new System.Drawing.Size(26, 26);
            this.panelSpecRegionBack.TabIndex = 62;
            // 
            // panelSpecRegionForward
            // 
            this.panelSpecRegionForward.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelSpecRegionForward.Location = new System.Drawing.Point(669, 0);
            this.panelSpecRegionForward.Name = "panelSpecRegionForward";
            this.panelSpecRegionForward.Size = new System.Drawing.Size(26, 26);
            this.panelSpecRegionForward.TabIndex = 61;
            // 
            // buttonPlotImage
            // 
            this.buttonPlotImage.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonPlotImage.FlatAppearance.BorderSize = 0;
            this.buttonPlotImage.Image = Properties.Resources.RoiImage;
            this.buttonPlotImage.Location = new System.Drawing.Point(733, 0);
            this.buttonPlotImage.Name = "buttonPlotImage";
            this.buttonPlotImage.Size = new System.Drawing.Size(24, 24);
            this.buttonPlotImage.TabIndex = 60;
            this.toolTip.SetToolTip(this.buttonPlotImage, "Associated Image");
            this.buttonPlotImage.UseVisualStyleBackColor = false;
            this.buttonPlotImage.Click += new System.EventHandler(this.buttonPlotImage_Click);
            // 
            // panelCollapse
            // 
            this.panelCollapse.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelCollapse.Location = new System.Drawing.Point(797, 0);
            this.panelCollapse.Name = "panelCollapse";
            this.panelCollapse.Size = new System.Drawing.Size(26, 26);
            this.panelCollapse.TabIndex = 59;
            // 
            // labelOrientation
            // 
            this.labelOrientation.AutoSize = true;
            this.labelOrientation.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelOrientation.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelOrientation.Location = new System.Drawing.Point(4, 2);
            this.labelOrientation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelOrientation.Name = "labelOrientation";
            this.labelOrientation.Size = new System.Drawing.Size(16, 20);
            this.labelOrientation.TabIndex = 57;
            this.labelOrientation.Text = "?";
            // 
            // panelCursorSync
            // 
            this.panelCursorSync.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelCursorSync.Location = new System.Drawing.Point(765, 0);
            this.panelCursorSync.Name = "panelCursorSync";
            this.panelCursorSync.Size = new System.Drawing.Size(26, 26);
            this.panelCursorSync.TabIndex = 63;
            // 
            // BasePlot
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.panelPlot);
            this.Controls.Add(this.panelDisp);
            this.Name = "BasePlot";
            this.Size = new System.Drawing.Size(823, 235);
            this.Load += new System.EventHandler(this.BasePlot_Load);
            this.panelPlot.ResumeLayout(false);
            this.panelDisp.ResumeLayout(false);
            this.panelDisp.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

    }
}
