/*
 * Shows a set of frequency spectra as a cascade plot. Each AddData overload turns its input into
 * ScaledDataSetF entries in _specs_display, often with a matching cursor-overlay unit string, then
 * sets TracesChanged and calls DisplayTraces. DisplayTraces calls ScaleTraces to settle the
 * display unit and the amplitude and frequency limits. It then loads every set into the plot,
 * picks the axis labels and frequency units, and lets AdjustRange and OnResetScale choose
 * external, user or automatic scaling. Cursor moves can mark a located peak with an overlay. When
 * a linked waveform plot is set, picking a trace starts a spectrum-region calculation for that
 * trace's time segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;
using Hierarchy;
using QUAVIREX.Common.UI;
using QUAVIREX.Calculations;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// Cursor handling reads _specs_display[iSet] using the plot's data-set index, so plot order
	/// and list order are expected to match.
	/// </summary>
	public class SpectrumCascadePlot : BaseCascadePlot
	{
		// Series delegate container
		private PlotDelegateContainer _pdc;

		// Details
		private Roi _roi;

		/// <summary>
		/// Spectra in the order they were added. Each AddData appends to it and ClearData empties
		/// it; the count at insert time is passed to ScaleSpecForDisplay, so the first set gets
		/// "0", the second "1".
		/// </summary>
		private List<ScaledDataSetF> _specs_display;

		#region Limits & units
		// Local limits 
		private enUnitSystem _unitSystem;

		/// <summary>
		/// The _local limits below come from the data alone; the _curr limits reflect the display
		/// unit and any user axis scale, and are what GetLimits_Local reports.
		/// </summary>
		private structAmpUnits _ampUnits;

		private enUnitMode[] _unitModes;

		private enFreqUnits _freqUnits;

		private double _freqMax;

		private double _minValAmp_local;

		private double _maxValAmp_local;

		private double _minValAmp_curr;

		private double _maxValAmp_curr;

		private double _minValFrq_local;

		private double _maxValFrq_local;

		private double _minValFrq_curr;

		private double _maxValFrq_curr;

		/// <summary>
		/// Set by ScaleTraces and returned by GetLimits_Local.
		/// </summary>
		private bool _limitsValid;
		#endregion

		/// <summary>
		/// When true, every cursor move that is not a bump runs peak location, and the context menu
		/// leaves out "Locate Peak".
		/// </summary>
		private bool _autoPeakLocate;

		private bool _harmCursor;

		private enFreqUnits _defFreqUnits;
		
		/// <summary>
		/// A change to this or _defLogAmpl in UpdateSpectrumOptions re-applies the X frequency
		/// display and Y log setting.
		/// </summary>
		private bool _defFreqOrders;

		private bool _defLogAmpl;

		/// <summary>
		/// An OnOrder acquisition forces the X axis to orders whenever the axis RPM is above zero.
		/// </summary>
		private enAcquisitionType _acqType;

		private const string PAD = "    ";

		/// <summary>
		/// The last ROI visited by an AddData call; DisplayTraces builds the Y-axis label from its
		/// calculation container.
		/// </summary>
		private Roi _lastRoi;

		private PointF _ptRtClick = PointF.Empty;

		/// <summary>
		/// Created on first use by OnOptions and reused until it is disposed.
		/// </summary>
		private CascadePrefsControl _prefsCtl = null;

		/// <summary>
		/// DisplayTraces sets the X frequency units and Y label only while these are false;
		/// ScaleTraces clears both, so each DisplayTraces pass applies them again.
		/// </summary>
		private bool _xUnitsInitialized;

		private bool _yUnitsInitialized;   

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Constructor
		/// </summary>
		public SpectrumCascadePlot(IPlotManager pltMgr, enUnitSystem unitSystem, structAmpUnits ampUnits, enUnitMode[] unitModes, enFreqUnits freqUnits, ImageProvider imageProvider, SetupOptionsRequestedDelegate sord, PlotDelegateContainer pdc, SaveCompositeCascadePlotImageDelegate sccpid, LocatePlotDelegate lpd, enFreqUnits defFreqUnits, bool defFreqOrders, bool defLogAmpl)
			: base(pltMgr, imageProvider, sord, PlotType.SpectrumCascade, sccpid, lpd, defFreqUnits)
		{
			// Runs first so the components container and the Resize handler exist before the plot
			// is set up.
			InitializeComponent();

			// Paired with AccumulateDetails(false) below, bracketing the setup so
			// UpdatePlotDetails returns early while _accumDetails is above zero.
			AccumulateDetails(true);

			_unitSystem = unitSystem;
			_ampUnits = ampUnits;
			_unitModes = unitModes;
			_freqUnits = freqUnits;

			_pdc = pdc;

			_defFreqUnits = defFreqUnits;
			_defFreqOrders = defFreqOrders;
			_defLogAmpl = defLogAmpl;

			_specs_display = new List<ScaledDataSetF>();            

			_listCursorOvlyUnitStr = new List<string>();           

			// BeginUpdate and EndUpdate batch the axis and cursor settings into one plot update.
			plot.BeginUpdate();
			QuavirexPlotSetup.SetupSpectrumCascadePlot(plot);
			((PositiveAxis)plot.YAxis).LogDisplay = _defLogAmpl;
			plot.Name = "spCasc";
			// _harmCursor still holds its default false here, so the plot starts in Normal cursor
			// mode.
			plot.CursorMode = _harmCursor ? PlotCursorMode.Harmonic : PlotCursorMode.Normal;
			plot.MicroCursor = true;
			plot.AutoScaleYAxisToXAxisRange = true;
			// Routes the plot's autoscale requests through AxisAutoscaleHandler so external Y
			// limits can take precedence.
			plot.AxisAutoscaleOverride = new QuavirexPlot.AxisAutoscaleDelegate(AxisAutoscaleHandler);
			plot.EndUpdate();


			AccumulateDetails(false);

			_xUnitsInitialized = false;
			_yUnitsInitialized = false;
		}

		/// <summary>
		/// Both lists and _lastRoi are cleared before the base so none of them refers to data that
		/// is gone.
		/// </summary>
		public override void ClearData()
		{
			_specs_display.Clear();
			_listCursorOvlyUnitStr.Clear();
			_lastRoi = null;
			base.ClearData();
		}

		/// <summary>
		/// Rebuilds the cascade from the linked waveform plot's current spectral segments; does
		/// nothing without a linked plot.
		/// </summary>
		private void OnSpecRegionCascadeRefresh()
		{
			if (OriginWfrmPlot != null)
			{
				ClearData();
				List<SpecRegionSegment> Segments = OriginWfrmPlot.CalculateSpecRegionSegments();
				AddData(OriginWfrmPlot.AssociatedRoi, Segments);
			}
		}

		/// <summary>
		/// Hierarchy ROIs add only their X spectrum, tagged with Name. Plain ROIs add each of X, Y
		/// and Z that is expanded, shown, not hidden and has data, tagged with DisplayName plus the
		/// axis, and flagged as ROI sets. For example, an ROI named "Pump" showing X and Z adds
		/// "Pump-X" and "Pump-Z". Every added set pushes one unit string, keeping
		/// _listCursorOvlyUnitStr in step with _specs_display.
		/// </summary>
		public void AddData(List<Roi> listHierROIs, List<Roi> listROIs)
		{
			string unitString;
			// We can have cascaded ROI's (probe and/or velocity signals), so we need to consider each ROI in our list

			if (listHierROIs != null && listHierROIs.Count > 0)
			{
				foreach (Roi hRoi in listHierROIs)
				{
					string tag2 = string.Empty;
					if (hRoi != null && hRoi.Name != null && hRoi.Name.Length > 0)
					{
						tag2 = hRoi.Name;
					}

					// X-Axis
					if (hRoi.SpectrumExpanded_X && (hRoi.ShowSpectrum_X && hRoi.CalculationContainer.SpecX != null))
					{
						ScaledDataSetF specNew = hRoi.CalculationContainer.ScaleSpecForDisplay(hRoi.CalculationContainer.SpecX, tag2, _specs_display.Count.ToString(), hRoi.LineColor);

						_specs_display.Add(specNew);

						unitString = SpectrumHelper.SpecAmplUnitString(hRoi.CalculationContainer.SpecAmpUnits, hRoi.CalculationContainer.UnitSystem, hRoi.CalculationContainer.UnitModes, true, hRoi.CalculationContainer.UnitString);
						_listCursorOvlyUnitStr.Add(unitString);
					}
					// Set for each ROI visited, even one that added nothing, so the last ROI in
					// the list supplies the axis label.
					_lastRoi = hRoi;
				}
			}

			if (listROIs != null && listROIs.Count > 0)
			{
				foreach (Roi roi in listROIs)
				{
					ROICalcContainer container = roi.CalculationContainer;
					if (container != null)
					{
						string tag = string.Empty;
						if (roi != null && roi.DisplayName != null && roi.DisplayName.Length > 0)
						{
							tag = roi.DisplayName;
						}
	
						// X-Axis
						if (roi.SpectrumExpanded_X && !roi.Hidden && roi.ShowSpectrum_X && container.SpecX != null)
						{
							ScaledDataSetF specNew = roi.CalculationContainer.ScaleSpecForDisplay(container.SpecX , tag + "-X", _specs_display.Count.ToString(), roi.LineColor);
							specNew.FlagRoi = true;

							_specs_display.Add(specNew);

							unitString = SpectrumHelper.SpecAmplUnitString(roi.CalculationContainer.SpecAmpUnits, roi.CalculationContainer.UnitSystem, roi.CalculationContainer.UnitModes, true, roi.CalculationContainer.UnitString);
							_listCursorOvlyUnitStr.Add(unitString);
						}

						// Y-Axis
						if (roi.SpectrumExpanded_Y && !roi.Hidden && roi.ShowSpectrum_Y && container.SpecY != null)
						{
							ScaledDataSetF specNew = roi.CalculationContainer.ScaleSpecForDisplay(container.SpecY, tag + "-Y", _specs_display.Count.ToString(), roi.LineColor);
							specNew.FlagRoi = true;

							_specs_display.Add(specNew);

							unitString = SpectrumHelper.SpecAmplUnitString(roi.CalculationContainer.SpecAmpUnits, roi.CalculationContainer.UnitSystem, roi.CalculationContainer.UnitModes, true, roi.CalculationContainer.UnitString);
							_listCursorOvlyUnitStr.Add(unitString);
						}

						//Z-Axis
						if (roi.SpectrumExpanded_Z && !roi.Hidden && roi.ShowSpectrum_Z && container.SpecZ != null)
						{
							ScaledDataSetF specNew = roi.CalculationContainer.ScaleSpecForDisplay(container.SpecZ, tag + "-Z", _specs_display.Count.ToString(), roi.LineColor);
							specNew.FlagRoi = true;

							_specs_display.Add(specNew);

							unitString = SpectrumHelper.SpecAmplUnitString(roi.CalculationContainer.SpecAmpUnits, roi.CalculationContainer.UnitSystem, roi.CalculationContainer.UnitModes, true, roi.CalculationContainer.UnitString);
							_listCursorOvlyUnitStr.Add(unitString);
						}
						// Only ROIs with a calculation container reach here; a later
						// container-less ROI leaves _lastRoi unchanged.
						_lastRoi = roi;
					}
				}
			}

			// Marks the limits stale for GetLimits_Local; DisplayTraces rescales in any case.
			TracesChanged = true;
			DisplayTraces();
		}

		/// <summary>
		/// A null spectrum returns without a redraw.
		/// </summary>
		public void AddData(Hierarchy.Spectrum spec)
		{
			if (spec == null)
			{
				return;
			}
			// The temporary ROI carries this control's unit preferences so ScaleSpecForDisplay can
			// convert the spectrum's source units for display.
			Roi roi = new Roi();	// Create a dummy ROI since perhaps none available elsewhere
			roi.Name = spec.Name;
			enAmplitudeUnits units = spec.Units;
			roi.CalculationContainer = new ROICalcContainer(roi);
			roi.CalculationContainer.SetUnitsPrefs(_unitSystem, _ampUnits, _unitModes, _freqUnits);
			roi.CalculationContainer.DeltaFreq = (float)spec.DeltaFreq;
			roi.CalculationContainer.SpecX = spec.Data;
			roi.CalculationContainer.SourceAmpUnits = units;
			roi.CalculationContainer.RPM = spec.RPM;	// set RPM directly in ROICalc
			// A unit string is set only for UNKNOWN units, falling back to "Unknown" when the
			// spectrum supplies none.
			if (units == enAmplitudeUnits.UNKNOWN)	// Only applies to this case
			{
				if (spec.UnitString != null)
				{
					roi.CalculationContainer.UnitString = spec.UnitString;
				}
				else
				{
					roi.CalculationContainer.UnitString = "Unknown";
				}
			}	

			ScaledDataSetF specNew = roi.CalculationContainer.ScaleSpecForDisplay(spec.Data, spec.Name, _specs_display.Count.ToString(), roi.LineColor);			

			_specs_display.Add(specNew);
			_lastRoi = roi;
		
			TracesChanged = true;
			DisplayTraces();
		}
		
		/// <summary>
		/// Adds only X and Y, gated by the ShowSpectrum flags alone and tagged with Name; a null
		/// container returns without a redraw.
		/// </summary>
		public void AddData(Roi roi)
		{
			ROICalcContainer container = roi.CalculationContainer;
			if (container == null)
			{
				return;
			}
			// X-Axis
			if (roi.ShowSpectrum_X && container.SpecX != null)
			{
				ScaledDataSetF specNew = roi.CalculationContainer.ScaleSpecForDisplay(container.SpecX, roi.Name + "-X", _specs_display.Count.ToString(), roi.LineColor);				

				_specs_display.Add(specNew);
			}

			// Y-Axis
			if (roi.ShowSpectrum_Y && container.SpecY != null)
			{
				ScaledDataSetF specNew = roi.CalculationContainer.ScaleSpecForDisplay(container.SpecY, roi.Name + "-Y", _specs_display.Count.ToString(), roi.LineColor);

				_specs_display.Add(specNew);
			}
			_lastRoi = roi;
		
			TracesChanged = true;
			DisplayTraces();
		}

		/// <summary>
		/// Only the first and last segments get labels: the first shows its end time, the last its
		/// start time, and the rest get a single space. With segments 0–1.234, 1.234–2.5 and
		/// 2.5–3.756 the labels are "1.23s", " " and "2.5s". A lone segment is both first and last,
		/// so it ends up labelled with its start time.
		/// </summary>
		public void AddData(Roi roi, List<SpecRegionSegment> segments)
		{
			if (segments != null && segments.Count > 0)
			{
				foreach (SpecRegionSegment segment in segments)
				{
					string tag = " ";

					if (segments.IndexOf(segment) == 0)
						tag = string.Format("{0}s", Math.Round(segment.end, 2));

					if (segments.IndexOf(segment) == segments.Count - 1)
						tag = string.Format("{0}s", Math.Round(segment.start, 2));
					
					ScaledDataSetF specNew = roi.CalculationContainer.ScaleSpecForDisplay(segment.spec, tag, string.Empty, roi.LineColor);

					_specs_display.Add(specNew);

					string unitString = QUAVIREX.Calculations.SpectrumHelper.SpecAmplUnitString(roi.CalculationContainer.SpecAmpUnits, roi.CalculationContainer.UnitSystem, roi.CalculationContainer.UnitModes, true, roi.CalculationContainer.UnitString);
					_listCursorOvlyUnitStr.Add(unitString);

					// The segment is kept on the set so UpdateCursorPosition can recover its start
					// and end times when the cursor picks this trace.
					specNew.Tag = segment;
				}
			}
			_lastRoi = roi;

			TracesChanged = true;
			DisplayTraces();
		}

		protected override void UpdatePlotDetails()
		{
			if (_accumDetails > 0)
			{
				return;
			}
		}

		/// <summary>
		/// Records the click point and puts this plot's items ahead of the base items.
		/// </summary>
		protected override void FormContextMenu(QuavirexPlot.PlotClickType type, PointF pt, ref ContextMenuStrip menu)
		{
			_ptRtClick = pt;

			ToolStripMenuItem options = new ToolStripMenuItem("Waterfall Plot Options", null, OnOptions);
			options.Enabled = (!PrefsCtlActive);
			menu.Items.Add(options);			
			menu.Items.Add("-");

			// With auto peak location on, every cursor move already locates the peak, so the
			// manual item is only offered when it is off.
			if (!_autoPeakLocate)
			{
				ToolStripMenuItem locate = new ToolStripMenuItem("Locate Peak", null, OnLocatePeak);
				locate.Enabled = true;
				menu.Items.Add(locate);
				menu.Items.Add("-");
			}

			AddBaseContextMenuItems(type, ref menu);
		}

		/// <summary>
		/// True only when the preferences control exists, is not disposed and is visible.
		/// </summary>
		private bool PrefsCtlActive
		{
			get
			{
				if ((_prefsCtl != null) && (!_prefsCtl.IsDisposed) && (_prefsCtl.Visible))
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// A visible control is left alone; otherwise one is created or reused.
		/// </summary>
		private void OnOptions(object obj, EventArgs args)
		{
			if (PrefsCtlActive)
			{
				return;
			}

			if (_prefsCtl == null || _prefsCtl.IsDisposed)
			{
				_prefsCtl = new CascadePrefsControl(plot);
			}

			_prefsCtl.Show(this);
			// Aligns the preferences window's top-right corner with the plot's top-right corner on
			// screen; a plot whose right edge is at x 800 gets a 300-wide window at x 500.
			Point pt = PointToScreen(new Point(ClientRectangle.Right, ClientRectangle.Top));
			_prefsCtl.Location = new Point(pt.X - _prefsCtl.Width, pt.Y);
			_prefsCtl.BringToFront();
		}

		/// <summary>
		/// The base handler runs first; only keys it left unhandled zoom the Y axis, plus to zoom
		/// in and minus to zoom out.
		/// </summary>
		protected override void Plot_KeyDown(object sender, KeyEventArgs e)
		{
			base.Plot_KeyDown(sender, e);

			if (!e.Handled)
			{
				if (e.KeyCode == Keys.Oemplus)
				{
					plot.YAxis.ZoomIn();
					e.Handled = true;
				}
				else if (e.KeyCode == Keys.OemMinus)
				{
					plot.YAxis.ZoomOut();
					e.Handled = true;
				}
			}
		}

		protected override void UpdateCursorPosition(bool isBump)
		{
			UpdateCursorPosition(_autoPeakLocate, isBump);
		}

		/// <summary>
		/// Peak location runs only when requested and isBump is false, and only if the plot has a
		/// cursor. LocatePeak returns the located point plus two more points. Together these three
		/// are drawn as a two-pixel "locPeak" overlay on the cursor's data set, with a filled
		/// down-triangle marker.
		/// </summary>
		private void UpdateCursorPosition(bool peakLocate, bool isBump)
		{
			SpecRegionSegment seg;			

			double iPtX = 0.0;
			double iPtY = 0.0;
			double nPtX = 0.0;
			double nPtY = 0.0;
			double hPtX = 0.0;
			double hPtY = 0.0;

			int iOrder;

			int iSet;
			int iIdx;
			float fIdx;
			bool doLocate = false;

			bool hasCursor = plot.GetCursor(out iSet, out iOrder, out iIdx, out fIdx);

			if (peakLocate && !isBump)
			{
				if (hasCursor)
				{
					Data1Num data = (Data1Num)plot.GetData(iSet);
					GetDataPointDelegate del = new GetDataPointDelegate(OnGetDataPoint);
					doLocate = SpectrumDisplayHelper.LocatePeak(iSet, iOrder, iIdx, fIdx, data.BinSize, data.FirstBin, data.Points, del, out iPtX, out iPtY, out nPtX, out nPtY, out hPtX, out hPtY);
				}
			}

			if (doLocate)
			{
				plot.CursorOffData(iSet, iPtX, iPtY);
				plot.CursorFlag = PlotCursorFlagType.DownTriangle_Filled;

				float[] xs = new float[3] { (float)nPtX, (float)iPtX, (float)hPtX };
				float[] ys = new float[3] { (float)nPtY, (float)iPtY, (float)hPtY };

				Data2Num dataOver = new Data2Num();
				dataOver.Populate(xs.Length, xs, ys);

				TraceOverlay overLay = new TraceOverlay("locPeak");
				overLay.TraceData = dataOver;
				overLay.DataSetIndex = iSet;
				overLay.ShowPoints = false;
				overLay.LineColor = QuavirexPlotSetup.ColorLocateOverlay;
				overLay.LineWidth = 2;
				plot.AddActiveOverlay(overLay);
				// Keeps the located peak inside the Y range and adds headroom above it; the else
				// branch undoes both only when an overlay was actually removed.
				plot.IncludeInRangeYAxis(iPtY, true);
				plot.HeadRoom = 6f;
			}
			else
			{
				plot.CursorFlag = PlotCursorFlagType.Circle_Filled;
				if (plot.RemoveActiveOverlay("locPeak"))
				{
					plot.TrueRangeYAxis(true);
					plot.HeadRoom = 0;
				}
			}

			// When linked to a waveform plot, the selected trace's segment is published and a
			// region calculation is started for its time span, unless one is already running.
			// Invoke marshals this onto the control's thread. A bad index or a Tag that is not a
			// segment throws, and the exception is only written to the trace output.
			if (OriginWfrmPlot != null)
			{
				try
				{
					seg = (SpecRegionSegment) _specs_display[iSet].Tag;
					if (!_pltMgr.SpecRegCalculating)
					{
						Invoke(new Action(() =>
						{
							SpecRegionEvents.Instance.NotifySpecRegionUpdated(seg.start, seg.end, OriginWfrmPlot.AssociatedRoi);
							_pltMgr.StartCalculateSpectrumRegion(seg.start, seg.end, OriginWfrmPlot.AssociatedRoi);
						}));
					} 
				}
				catch (Exception exc)
				{
					System.Diagnostics.Trace.WriteLine(exc.Message);
				}
			} 
		}
		
		/// <summary>
		/// Callback for LocatePeak that reads point idx of the plot's data set iSet.
		/// </summary>
		private object[] OnGetDataPoint(int iSet, int idx)
		{
			Data1Num trace = (Data1Num)plot.GetData(iSet);
			return trace.GetPoint(idx);
		}

		/// <summary>
		/// Forces one peak location for the current cursor, whatever _autoPeakLocate is.
		/// </summary>
		private void OnLocatePeak(object obj, EventArgs args)
		{
			UpdateCursorPosition(true, false);
		}

		#region Scaling & Limits
		/// <summary>
		/// Rescales lazily when traces changed. X limits are returned as boxed doubles with no X
		/// unit.
		/// </summary>
		public override bool GetLimits_Local(out double ampMin, out double ampMax, out AmpDisplayUnit ampUnit, out object xMin, out object xMax, out AmpDisplayUnit? xUnit)
		{
			if (TracesChanged)
			{
				ScaleTraces();
			}
			ampMin = _minValAmp_curr;
			ampMax = _maxValAmp_curr;
			ampUnit = _ampUnit_local;
			xMin = _minValFrq_curr;
			xMax = _maxValFrq_curr;
			xUnit = null;
			return _limitsValid;
		}

		/// <summary>
		/// Each bound is null unless the user scale was set and that bound exists. Amplitude bounds
		/// are converted to double, while X bounds are passed through as the axis stored them.
		/// </summary>
		public override void GetUserLimits_Local(out double? ampUMin, out double? ampUMax, out DateTime? ampUSet, out AmpDisplayUnit ampUnit, out object xUMin, out object xUMax, out DateTime? xUSet, out AmpDisplayUnit? xUnit)
		{
			ampUMin = null;
			ampUMax = null;
			object l;
			object h;
			plot.YAxis.GetUserScale(out l, out h, out ampUSet);
			if (ampUSet != null)
			{
				if (l != null)
				{
					ampUMin = DrawingMath.ToDouble(l);
				}
				if (h != null)
				{
					ampUMax = DrawingMath.ToDouble(h);
				}
			}
			ampUnit = _ampUnit_local;

			xUMin = null;
			xUMax = null;
			plot.XAxis.GetUserScale(out l, out h, out xUSet);
			if (xUSet != null)
			{
				if (l != null)
				{
					xUMin = l;
				}
				if (h != null)
				{
					xUMax = h;
				}
			}
			xUnit = null;
		}
		
		/// <summary>
		/// Clears the user scale on the requested axis. X always returns to autoscale; Y uses the
		/// external fixed limits when they are in force.
		/// </summary>
		protected void AxisAutoscaleHandler(object oSender, PlotAxis axis)
		{
			if (plot.IsDisposed)
			{
				return;
			}
			if (axis == PlotAxis.X)
			{				
				plot.XAxis.ClearUserScale(true);
				plot.XAxis.SetAutoScale(true);
			}
			else if (axis == PlotAxis.Y)
			{
				plot.YAxis.ClearUserScale(true);
				if (_useExternalLimits)
				{
					plot.YAxis.SetFixedScale(_minAmp_extern, _maxAmp_extern, true);
				}
				else
				{
					plot.YAxis.SetAutoScale(true); 
				}
			}
			UpdatePlotDetails();
		}

		/// <summary>
		/// A context-menu reset first drops both user scales, so the fallback below goes to
		/// external limits or autoscale. Otherwise external limits win, then any stored user scale,
		/// then autoscale.
		/// </summary>
		protected override void OnResetScale(bool ctxClick = false)
		{
			if (plot.IsDisposed)
			{
				return;
			}
			if (ctxClick)
			{
				plot.XAxis.ClearUserScale(true);
				plot.YAxis.ClearUserScale(true);
			}
			if (_useExternalLimits)
			{
				plot.XAxis.SetFixedScale(_minX_extern, _maxX_extern, true);
				plot.YAxis.SetFixedScale(_minAmp_extern, _maxAmp_extern, true);
			}
			else
			{
				if (plot.XAxis.UserScaleAvailable)
				{
					plot.XAxis.SetUserScale(true);
				}
				else
				{
					plot.XAxis.SetAutoScale(true);
				}

				if (plot.YAxis.UserScaleAvailable)
				{
					plot.YAxis.SetUserScale(true);
				}
				else
				{
					plot.YAxis.SetAutoScale(true);
				}  
			}
			UpdatePlotDetails();
		}
		#endregion

		/// <summary>
		/// The cache is filled from _specs_display only while it is null or empty, so it keeps the
		/// sets present at that moment. Each read returns a new array over the same set objects, so
		/// DispUnit changes made through it persist.
		/// </summary>
		protected override ScaledDataSet[] TraceDataSets
		{
			get
			{
				if (_traceDataSets == null || _traceDataSets.Count <= 0)
				{
					if (_traceDataSets == null)
						_traceDataSets = new List<ScaledDataSet>();

					foreach (ScaledDataSetF set in _specs_display)
					{
						if (set != null)
						{
							_traceDataSets.Add(set);
						}
						else
						{
							int iSet = _specs_display.IndexOf(set);
							if (iSet >= 0 && _listCursorOvlyUnitStr[iSet] != null)
							{
								_listCursorOvlyUnitStr.RemoveAt(iSet);
							}
						}
					}
				}
				return _traceDataSets.ToArray();
			}
		}

		#region Scaling & update
		/// <summary>
		/// The cursor position is read before the cursor mode and harmonic count change, and
		/// restored afterwards, so switching between normal and harmonic cursors keeps its place.
		/// </summary>
		public void UpdateSpectrumOptions(bool autoPeakLocate, bool harmCursor, int numHarmCursor, bool defFreqOrders, bool defLogAmpl)
		{
			_autoPeakLocate = autoPeakLocate;
			_harmCursor = harmCursor;

			if ((_defFreqOrders != defFreqOrders) || (_defLogAmpl != defLogAmpl))
			{
				_xUnitsInitialized = false;
				_defFreqOrders = defFreqOrders;
				_defLogAmpl = defLogAmpl;

				// Orders are used when the axis has an RPM and either orders are the default or
				// the acquisition is OnOrder; otherwise Hz or Cpm follows the default frequency
				// units.
				if (((FrequencyAxis)plot.XAxis).RPM > 0 && (_defFreqOrders || _acqType == enAcquisitionType.OnOrder))
				{
					((FrequencyAxis)plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Orders;
				}
				else
				{
					if (_defFreqUnits == enFreqUnits.Hz)
					{
						((FrequencyAxis)plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
					}
					else
					{
						((FrequencyAxis)plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Cpm;
					}
				}

				((PositiveAxis)plot.YAxis).LogDisplay = _defLogAmpl;
			}
			object[] pos = new object[3];
			bool hasCursor = plot.GetCursor(out pos[(int)Enums.enArrayDim.X], out pos[(int)Enums.enArrayDim.Y], out pos[(int)Enums.enArrayDim.Z]);
			plot.HarmonicCursorCount = numHarmCursor;
			plot.CursorMode = _harmCursor ? PlotCursorMode.Harmonic : PlotCursorMode.Normal;

			if (hasCursor)
			{
				plot.CursorToCoordinate(pos[(int)Enums.enArrayDim.X], pos[(int)Enums.enArrayDim.Y], pos[(int)Enums.enArrayDim.Z]);
			}
		}

		/// <summary>
		/// Any data change clears the plot, whatever hasData says.
		/// </summary>
		private void _roi_DataChanged(object sender, bool hasData)
		{
			ClearData();
		}

		/// <summary>
		/// Acts only for an ROI whose calculation succeeded. The label form depends on whether the
		/// plot is taller than 260 pixels and whether the Y axis applies a decibel transform.
		/// labelsOnly skips the frequency units, as on resize.
		/// </summary>
		private void UpdateSpectrumUnitLabels(QuavirexPlotXY plot, Roi roi, bool labelsOnly = false)
		{
			if (roi != null && roi.CalculationState == ROICalcState.Success && roi.CalculationContainer != null)
			{
				bool wide = plot.Height > 260;
				DataTransforms transforms;
				double[] transformParams;
				plot.YAxis.GetTransforms(out transforms, out transformParams);
				bool isDecibel = (transforms & DataTransforms.Decibel) != 0;
				plot.YAxisLabel = roi.CalculationContainer.SpecAmplUnitString(!wide, this._ampUnit_current, isDecibel);

				if (!labelsOnly)
				{
					if (((FrequencyAxis)plot.XAxis).RPM > 0 && (_defFreqOrders || _acqType == enAcquisitionType.OnOrder))
					{
						((FrequencyAxis)plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Orders;
					}
					else
					{
						if (roi.CalculationContainer.FreqUnits == enFreqUnits.Hz)
						{
							((FrequencyAxis)plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
						}
						else
						{
							((FrequencyAxis)plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Cpm;
						}
					}
				}
			}
		}

		/// <summary>
		/// Only acts once data is displayed; clearing the user scales makes the redraw scale from
		/// the data again.
		/// </summary>
		private void RefreshData()
		{
			if (_dataDisplayed)
			{
				TracesChanged = true;
				
				plot.XAxis.ClearUserScale(true);
				plot.YAxis.ClearUserScale(true);

				DisplayTraces();
				ClearAllCursors();
				UpdatePlotDetails();
			}
		}
		#endregion

		/// <summary>
		/// With no data, the limits fall back to 0–1 in amplitude and 0 up to _freqMax in
		/// frequency. Otherwise NormalizeUnits picks a common unit and the maximum of the set
		/// maxima is recorded. When external limits are on and their unit differs, each set is
		/// converted to the external unit. The current maximum is taken again after conversion, and
		/// any user axis scale then overrides the matching bounds. For example, maxima of 0.8 and
		/// 2.5 give a current maximum of 2.5 unless a user Y high bound replaces it.
		/// </summary>
		protected void ScaleTraces()
		{
			_limitsValid = false;
			_xUnitsInitialized = false;
			_yUnitsInitialized = false;
			// Check for no data
			if (TraceDataSets.Length == 0)
			{
				_minValAmp_curr = 0;
				_maxValAmp_curr = 1;
				_minValAmp_local = 0;
				_maxValAmp_local = 1;

				_minValFrq_curr = 0;
				_maxValFrq_curr = _freqMax;
				_minValFrq_local = 0;
				_maxValFrq_local = _freqMax;

				_limitsValid = true;
				return;
			}

			// Initial values
			_minValAmp_curr = 0;
			_maxValAmp_curr = double.MinValue;
			_maxValAmp_local = 1;
			_maxValAmp_local = double.MinValue;
			_minValFrq_curr = 0;
			_maxValFrq_curr = _freqMax;
			_minValFrq_local = 0;
			_maxValFrq_local = _freqMax;

			// Get local limits (this sets _ampUnit_local)
			_ampUnit_local = Helpers.NormalizeUnits(TraceDataSets, AmpDisplayUnit.AUTO);
			_ampUnit_current = _ampUnit_local;
			
			// Just get local max
			for (int i = 0; i < TraceDataSets.Length; i++)
			{
				ScaledDataSetF spec = TraceDataSets[i] as ScaledDataSetF;

				if (spec != null)
				{
					if (spec.Maximum > _maxValAmp_local)
					{
						_maxValAmp_local = spec.Maximum;
					}
				}
			}

			if (_useExternalLimits)
			{
				if (_ampUnit_extern != _ampUnit_current)
				{
					foreach (ScaledDataSetF set in TraceDataSets)
					{
						set.DispUnit = _ampUnit_extern;
					}
					_ampUnit_current = _ampUnit_extern;
				}
			}
			else
			{
				if (_ampUnit_local != _ampUnit_current)
				{
					foreach (ScaledDataSetF set in TraceDataSets)
					{
						set.DispUnit = _ampUnit_local;
					}
					_ampUnit_current = _ampUnit_local;
				}
			}

			// Find adjusted MAX based on current unit selection
			for (int i = 0; i < TraceDataSets.Length; i++)
			{
				ScaledDataSetF spec = TraceDataSets[i] as ScaledDataSetF;

				if (spec != null)
				{
					if (spec.Maximum > _maxValAmp_curr)
					{
						_maxValAmp_curr = spec.Maximum;
					}
				}
			}

			// Check for user scaling activated            
			object l, h;
			DateTime? setScale;
			plot.XAxis.GetUserScale(out l, out h, out setScale);

			if (setScale != null)
			{
				if (l != null)
				{
					_minValFrq_curr = DrawingMath.ToDouble(l);
				}

				if (h != null)
				{
					_maxValFrq_curr = DrawingMath.ToDouble(h);
				}
			}

			plot.YAxis.GetUserScale(out l, out h, out setScale);

			if (setScale != null)
			{
				if (l != null)
				{
					_minValAmp_curr = DrawingMath.ToDouble(l);
				}

				if (h != null)
				{
					_maxValAmp_curr = DrawingMath.ToDouble(h);
				}
			}

			_limitsValid = true;
			TracesChanged = false;
		}        

		/// <summary>
		/// With no sets the plot is left untouched.
		/// </summary>
		protected override void DisplayTraces(bool isSetData = false)
		{
			if (TraceDataSets == null || TraceDataSets.Length == 0)
			{
				return;
			}

			ScaleTraces();

			UpdateSpectrumUnitLabels(plot, _roi);

			int startIdx;

			// The first two values of each spectrum are not plotted. With Delta 0.5 Hz and 801
			// points, 799 points are loaded, starting with value index 2; the last two Populate
			// arguments are Delta and twice Delta.
			startIdx = 2;

			// Any set whose display unit differs from the first set's labels the Y axis "Mixed
			// Units" and marks the label as set, so the ROI-based label below is skipped.
			AmpDisplayUnit unit0 = (TraceDataSets[0] as ScaledDataSetF).DispUnit;
			
			for (int i = 0; i < TraceDataSets.Length; i++)
			{
				if ((TraceDataSets[i] as ScaledDataSetF).DispUnit != unit0)
				{
					_yUnitsInitialized = true;
					plot.YAxisLabel = "Mixed Units";
					_mixedUnits = true;
					break;
				}
			}
			for (int i = 0; i < TraceDataSets.Length; i++)
			{
				ScaledDataSetF spec = TraceDataSets[i] as ScaledDataSetF;

				if (spec != null)
				{
					Data1Num data;

					if (!_yUnitsInitialized && _lastRoi != null)
					{			
						bool wide = plot.Height > 260;
						DataTransforms transforms;
						double[] transformParams;
						plot.YAxis.GetTransforms(out transforms, out transformParams);
						bool isDecibel = (transforms & DataTransforms.Decibel) != 0;
						plot.YAxisLabel = _lastRoi.CalculationContainer.SpecAmplUnitString(!wide, _ampUnit_current, isDecibel);
						_yUnitsInitialized = true;
					}
					// Fill plot trace object
					data = new Data1Num();
					data.Populate(spec.NumPoints - startIdx, spec.Values, startIdx, (float)spec.Delta, (float)spec.Delta * 2);
					data.RPM = spec.RPM;
					data.FlagRoi = spec.FlagRoi;

					// The first set replaces whatever the plot held and the rest are appended, so
					// traces from an earlier pass are dropped.
					if (i == 0)
					{
						plot.SetData(data, null, spec.Name, spec.Name2, spec.IdColor); 
					}
					else
					{
						plot.AddData(data, null, spec.Name, spec.Name2, spec.IdColor);
					}
				}
			}
			if (!_xUnitsInitialized)
			{
				if (((FrequencyAxis)plot.XAxis).RPM > 0 && (_defFreqOrders || _acqType == enAcquisitionType.OnOrder))
				{
					((FrequencyAxis)plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Orders;
				}
				else
				{
					if (_defFreqUnits == enFreqUnits.Hz)
					{
						((FrequencyAxis)plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Hz;
					}
					else
					{
						((FrequencyAxis)plot.XAxis).FrequencyDisplay = FrequencyAxis.FrequencyUnits.Cpm;
					}
				}
				_xUnitsInitialized = true;
			}
			// Runs after all sets are loaded so the range covers them.
			AdjustRange();
		}

		/// <summary>
		/// Starts from the true data range, stretches it to reach the current maximum frequency and
		/// amplitude, then lets OnResetScale apply external, user or automatic scaling and
		/// refreshes the export bitmap.
		/// </summary>
		protected override void AdjustRange()
		{
			//X Axis
			plot.XAxis.TrueRange(false);            
			plot.XAxis.IncludeInRange(_maxValFrq_curr);

			//Y Axis
			plot.YAxis.TrueRange(false);
			plot.YAxis.IncludeInRange(_maxValAmp_curr);   

			OnResetScale();
			InitExportBitmap();
		}

		/// <summary>
		/// Only relabels, since the label form depends on whether the plot is taller than 260
		/// pixels.
		/// </summary>
		private void SpectrumCascadePlot_Resize(object sender, EventArgs e)
		{
			UpdateSpectrumUnitLabels(plot, _roi, true);
		}

		#region Copy for Reports

		/// <summary>
		/// Scales the base cascade image to the requested size, or keeps its own size when
		/// Size.Empty is passed. With a linked waveform ROI, it draws a 14-pixel box in the ROI's
		/// colour at the top left, followed by "name - direction" text. The caller owns the
		/// returned bitmap, and the clipboard gets a copy only when asked.
		/// </summary>
		public override Bitmap CopyCompositePlot(bool copyToClipboard, Size requestedSize)
		{
			Image img = CopyBaseCascadePlot();
			
			// Copy plot image to ClipBoard
			Size size;
			if (requestedSize != Size.Empty)
			{
				size = requestedSize;
			}
			else
			{
				size = img.Size;
			}
			Bitmap bmp = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
			using (Graphics gr = Graphics.FromImage(bmp))
			{				
				gr.DrawImage(img, 0, 0, size.Width, size.Height);
				if (OriginWfrmPlot != null && OriginWfrmPlot.AssociatedRoi != null)
				{
					Roi roi = OriginWfrmPlot.AssociatedRoi;
					string name = string.Empty;
					if (roi != null && roi.DisplayName != null && roi.DisplayName.Length > 0)
					{
						name = roi.DisplayName + " ";
					}
					using (Pen p = new Pen(OriginWfrmPlot.AssociatedRoi.LineColor, 2))
					{
						using (Font font = new Font("Segoe UI", 8))
						{
							using (SolidBrush brs = new SolidBrush(Color.Black))
							{
								using (StringFormat fmt = new StringFormat())
								{
									gr.DrawRectangle(p, 2, 2, 14, 14);
									gr.DrawString(name + "- " + OriginWfrmPlot.GetDirectionString, font, brs, 18, 2, fmt);
								}
							}
						}

					}
				}				
			}
			if (copyToClipboard)
			{
				Clipboard.SetImage(bmp);
			}
			return bmp;
		}
		#endregion
		
		#region Public Methods
		/// <summary>
		/// Removing the "locPeak" overlay also restores the true Y range and zero headroom,
		/// matching the cursor-move cleanup.
		/// </summary>
		private void ClearCursor()
		{
			plot.ClearCursors(true);

			if (plot.RemoveActiveOverlay("locPeak"))
			{
				plot.TrueRangeYAxis(true);
				plot.HeadRoom = 0;
			}
		}
		#endregion        

		#region Properties
		/// <summary>
		/// Linked waveform plot. When set, cursor moves start region calculations, the cascade can
		/// be rebuilt from its segments, and composite copies get a legend.
		/// </summary>
		public WaveformPlot OriginWfrmPlot
		{ get; set; }
		#endregion

		#region Component Designer generated code        

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Hooks Resize so the Y label is rebuilt when the plot height changes.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Resize += new System.EventHandler(this.SpectrumCascadePlot_Resize);
		}
		#endregion
	}
}
