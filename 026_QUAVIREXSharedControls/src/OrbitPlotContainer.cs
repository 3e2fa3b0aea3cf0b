/*
 * Hosts one orbit plot, built for the X_Y direction, inside the base container's panelX. It
 * forwards data, options, speed, legend and spectrum-limit changes straight to that plot. It sizes
 * itself by whether the plot is expanded, and answers bitmap and export requests only for that
 * single plot. The plot calls back through OnPlotExpanded when it expands or collapses.
 */
using DevExpress.XtraCharts;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
	
	public class OrbitPlotContainer : BasePlotContainer
	{
		private OrbitPlot _plot;
		private System.ComponentModel.IContainer components;

		public static int PanelHeightExpanded { get { return ORBIT_PANEL_HEIGHT_EXPANDED; } }
		public static int PanelHeightCollapsed { get { return ORBIT_PANEL_HEIGHT_COLLAPSED; } }
		public static int PanelWidth { get { return ORBIT_PANEL_WIDTH; } }
		protected static int ORBIT_PANEL_WIDTH = 500;
		protected static int ORBIT_PANEL_MIN_WIDTH = 400;
		protected static int ORBIT_PANEL_HEIGHT_EXPANDED = 450;
		protected static int ORBIT_PANEL_HEIGHT_COLLAPSED = 26;

		public OrbitPlotContainer(
			IPlotManager pltMgr, Roi roi, ImageProvider imageProvider,
			PlotPanelStateChangeDelegate ppscd, SetupOptionsRequestedDelegate sord, UpdateScalingDelegate usd,
			ExportOrbitDelegate eod, SaveCompositePlotImageDelegate scpid, LocatePlotDelegate lpd,
			enFreqUnits defFreqUnits, bool showLegend)
				: base(roi, imageProvider,ppscd, sord, lpd)
		{
			// OnPlotExpanded is handed to the plot so the container hears when the plot expands or
			// collapses.
			_plot = new OrbitPlot(
				pltMgr, roi, imageProvider, 
				new PlotExpandedDelegate( this.OnPlotExpanded), sord,
				usd, enDirection.X_Y, eod, scpid, lpd, defFreqUnits, showLegend);
			// For an ROI named "R1" both Name and PlotName become "O_R1".
			_plot.Name = @"O_" + roi.Name;
			_plot.PlotName = _plot.Name;
			_plot.Dock = DockStyle.Fill;			
			panelX.Controls.Add(_plot);
			// Only one plot exists, so panelY is removed and the resize handler lays out panelX
			// alone.
			this.Controls.Remove(panelY);
			this.Text = "Orbit Plot";
			// This must follow the plot's creation because CalcMinSize reads _plot.Expanded.
			CalcMinSize();
		}

		public BasePlot LocatePlot(Roi roi)
		{
			// Matches by ROI name rather than by object reference, and returns null for any other
			// ROI.
			if (this._associatedROI.Name == roi.Name)
				return _plot;
			else
				return null;
		}

		public override int PlotsDisplayed
		{
			get
			{
				// The count is 1 or 0, since the container holds exactly one plot.
				if (_plot.DataDisplayed)
					return 1;
				return 0;
			}
		}

		public override bool DataDisplayed
		{
			get { return _plot.DataDisplayed; }
		}

		protected override void BasePlotContainer_Resize(object sender, System.EventArgs e)
		{
			int height = this.ClientSize.Height;
			int xLeft = 0;
			int width = this.ClientSize.Width;
			// With a 600-pixel-wide client and a 20-pixel colour bar, panelX starts at x=20 and is
			// 580 wide. Without the bar it fills the whole client area.
			if(_bShowColorBar)
			{
				xLeft = panelROIColor.Width;
				width -= panelROIColor.Width;
				panelROIColor.Size = new System.Drawing.Size(panelROIColor.Width, this.ClientSize.Height);				
			}
			panelX.Location = new System.Drawing.Point(xLeft, 0);
			panelX.Size = new System.Drawing.Size(width, height);			
		}

		public override void ClearDataXY()
		{
			_plot.ClearData();
		}

		public override void RemoveRoiOverlays(List<Roi> roiList)
		{
			if (_plot != null)
				_plot.RemoveRoiOverlays(roiList);
		}

		public override void CalcMinSize()
		{			
			// The minimum size is 500 by 450 when the plot is expanded and 500 by 26 when it is
			// collapsed.
			int height = _plot.Expanded ? PanelHeightExpanded : PanelHeightCollapsed;
			int width = PanelWidth;
			this.MinimumSize = new System.Drawing.Size(width, height);
		}

		public override int NumPanelsExpanded()
		{
			int iReturn = 0;
			if (_plot.Expanded) iReturn++;
			return iReturn;
		}

		public OrbitPlot Plot
		{
			get { return _plot; }
		}

		public void SetDefFreqUnits(enFreqUnits freqUnits)
		{
			_plot.DefaultFrequencyUnits = freqUnits;
		}

		public void SetDataXY(
			bool uncalc, 
			int ofsWfrm, 
			double framerate,
			int errorCount,
			double errorPercent)
		{
			_plot.SetData(uncalc, ofsWfrm, framerate, errorCount, errorPercent);
		}

		public void UpdateOrbitOptions(bool limitRevs, float revsLimit, bool limitToSpec)
		{
			_plot.UpdateOrbitOptions(limitRevs, revsLimit, limitToSpec);
		}

		public override void SpeedChangeHandler(double speed)
		{
			base.SpeedChangeHandler(speed);

			_plot.HandleSpeedChange(speed);
		}

		public void SetShowLegend(bool enable)
		{
			_plot.SetShowLegend(enable);
		}


		public void HandleSpectrumLimitChange()
		{
			_plot.HandleSpectrumLimitChange();
		}

		public PlotImageInfo GetPlotBitmap(BasePlot plotOfInterest)
		{
			// Returns null when the plot is collapsed or when another plot is asked for. A null
			// plotOfInterest means this container's plot.
			if (_plot.Expanded)
			{
				if ((plotOfInterest == null) || ((object)plotOfInterest == (object)_plot))
				{
					return new PlotImageInfo((BasePlot)_plot, _plot.CopyCompositePlot(false, QuavirexPlotSetup.COMPOSITE_ORBIT_SIZE,true,true), this.RoiColor, this.RoiName);
				}
			}
			return null;
		}

		public List<ExportContainer_Orbit> GetOrbitDataForExport(BasePlot context, enExportDataRequestType exportDataRequestType)
		{
			List<ExportContainer_Orbit> reply = new List<ExportContainer_Orbit>();
			if (_plot != null)
			{
				// The list holds at most one entry. It is empty unless every plot was requested or
				// the context is this plot, and also when the plot yields no export data.
				if (exportDataRequestType == enExportDataRequestType.AllPlots || context == (BasePlot)_plot)
				{
					ExportContainer_Orbit orbit = _plot.GetExportData();
					if (orbit != null)
					{
						reply.Add(orbit);
					}
				}
			}
			return reply;
		}

		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			// 
			// OrbitPlotsXY
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "OrbitPlotsXY";
		}
		#endregion

	}
}
