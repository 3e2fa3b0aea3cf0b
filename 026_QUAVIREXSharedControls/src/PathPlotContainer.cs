/*
 * Hosts one path plot for a single region of interest inside the base container's X panel and
 * passes most calls straight through to it, including data, options, speed, legend, export and
 * image copies. The constructor builds the plot in X_Y direction and forwards the plot's
 * point-sync requests through this container's own PointSyncRequest event. It also drops the Y
 * panel and sets the minimum size from the plot's expanded state. Resize places the X panel beside
 * the optional color bar. Plot counts, expanded counts and image or export queries all reflect
 * only this one plot.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
	#region container class for transient path plots
	public class PathPlotContainer : BasePlotContainer
	{
        protected static int PATH_PANEL_WIDTH = 500;
        protected static int PATH_PANEL_MIN_WIDTH = 400;
        protected static int PATH_PANEL_HEIGHT_EXPANDED = 450;
        protected static int PATH_PANEL_HEIGHT_COLLAPSED = 26;

        /// <summary>
        /// These read-only views of the size constants are what CalcMinSize uses to set the
        /// container's minimum size.
        /// </summary>
        public static int PanelHeightExpanded { get { return PATH_PANEL_HEIGHT_EXPANDED; } }
        public static int PanelHeightCollapsed { get { return PATH_PANEL_HEIGHT_COLLAPSED; } }
        public static int PanelWidth { get { return PATH_PANEL_WIDTH; } }
        #region Globals

        // Member stuff - Events . . . . . . . . . . . . . . . . . . . . . . . . .
        public event PointSyncRequestHandler PointSyncRequest;
		#endregion Globals
        /// <summary>
        /// Created once in the constructor and read by nearly every member, so it must exist before
        /// CalcMinSize or Resize run.
        /// </summary>
        private PathPlot _plot;

		#region Constructor
		// constructor with arguments
		public PathPlotContainer(IPlotManager pltMgr, Roi roi,
            ImageProvider imageProvider, PlotPanelStateChangeDelegate ppscd, SetupOptionsRequestedDelegate sord, UpdateScalingDelegate usd,
			PlotDelegateContainer pdc, SaveCompositePlotImageDelegate scpid, LocatePlotDelegate lpd, enFreqUnits defFreqUnits, bool showLegend)
            : base(roi, imageProvider, ppscd, sord, lpd)
        {
			// OnPlotExpanded is passed in so the plot can report expand and collapse changes back
			// to the container.
			_plot = new PathPlot(pltMgr, roi,
								 imageProvider,
								 new PlotExpandedDelegate(OnPlotExpanded),
								 sord,
								 usd,
								 enDirection.X_Y,
								 pdc,
								 scpid, 
                                 lpd,
								 defFreqUnits,
								 showLegend,
                                 null);
			// The plot name is the ROI name with a "P_" prefix, so an ROI named "A1" gives "P_A1";
			// PlotName is set to the same value.
			_plot.Name = "P_" + roi.Name;
			_plot.PlotName = _plot.Name;

			// Without this subscription, the plot's sync requests would not reach outside
			// listeners of PointSyncRequest.
			_plot.PointSyncRequest += _plot_PointSyncRequest;

            // Stick the plot id in the plot panel
			_plot.Dock = DockStyle.Fill;
			// Only panelX holds a plot. panelY is taken out of Controls so that Resize lays out
			// just one panel.
			panelX.Controls.Add(_plot);
			Controls.Remove(panelY);
            Text = "Path Plot";
            // Must run after _plot is assigned because it reads _plot.Expanded.
            CalcMinSize();
        } // End of constructor w/ arguments

		#endregion Constructor

		#region Methods
		/// <summary>
		/// Matches by ROI name, not by reference, and returns either the container's one plot or
		/// null.
		/// </summary>
		public BasePlot LocatePlot(Roi roi)
		{
			if (_associatedROI.Name == roi.Name) 
				return _plot;
			
			return null;
		}

		/// <summary>
		/// Re-raises the request with the plot as sender and the same index and value. With no
		/// subscribers, the request is dropped.
		/// </summary>
		private void _plot_PointSyncRequest(object sender, int? ptIdx, float? value)
		{
			if (PointSyncRequest != null)
				PointSyncRequest(sender, ptIdx, value);
		}

        public override bool DataDisplayed
        {
            get { return _plot.DataDisplayed; }
        }

        public override int PlotsDisplayed
        {
            // This is either 0 or 1, because the container holds a single plot.
            get { return (_plot.DataDisplayed) ? 1 : 0; }
        }

		// Layout the user controls within the panel
        protected override void BasePlotContainer_Resize(object sender, EventArgs e)
        {
			int clientHeight = ClientSize.Height;

			int x = 0;
            int clientWidth = ClientSize.Width;
            // Example: if the client area is 600 wide and the visible color bar is 20 wide, panelX
            // starts at x=20 and is 580 wide. The bar is stretched to full client height. With the
            // bar hidden, panelX fills the whole client area.
            if (_bShowColorBar)
			{
				x = panelROIColor.Width;
				clientWidth -= panelROIColor.Width;
				panelROIColor.Size = new Size(panelROIColor.Width, ClientSize.Height);
			}
			panelX.Location = new Point(x, 0);
			panelX.Size = new Size(clientWidth, clientHeight);
		}

        public override void ClearDataXY()
        {
            _plot.ClearData();
        }

        public override void RemoveRoiOverlays(List<Roi> roiList)
        {
            if(_plot!=null)
            {
                _plot.RemoveRoiOverlays(roiList);
            }
        }

        public override void CalcMinSize()
        {
			// The width is always PanelWidth (500). The height is 450 when the plot is expanded
			// and 26 when it is collapsed.
			int height = _plot.Expanded ? PanelHeightExpanded : PanelHeightCollapsed;
			int width = PanelWidth;
			MinimumSize = new Size(width, height);
		}

		/// <summary>
		/// This returns 0 or 1, depending only on whether the plot is expanded.
		/// </summary>
		public override int NumPanelsExpanded()
		{
			int numExpanded = 0;
			if (_plot.Expanded) numExpanded++;
			return numExpanded;
		}

		public PathPlot Plot
		{
			get { return _plot; }
		}

		public void SetDefFreqUnits(enFreqUnits freqUnits)
		{
			_plot.DefaultFrequencyUnits = freqUnits;
		}

		public void SetDataXY(bool uncalc, float[] arWfrmX, float[] arWfrmY, int ofsWfrm, double framerate, int errorCount, double errorPercent)
		{
			_plot.SetData(uncalc, arWfrmX, arWfrmY, ofsWfrm, framerate, errorCount, errorPercent, false);
		}

        public void UpdatePathOptions(bool limitToSpec)
        {
            _plot.UpdatePathOptions(limitToSpec);
        }

        public override void SpeedChangeHandler(double speed)
        {
            // The base handler runs before the plot is told the new speed.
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


        /// <summary>
        /// Returns null when the plot is collapsed or when a different plot is requested. A null
        /// plotOfInterest means this container's plot.
        /// </summary>
        public PlotImageInfo GetPlotBitmap(BasePlot plotOfInterest)
        {
            if (_plot.Expanded)
            {
                if (plotOfInterest == null || plotOfInterest == _plot)
                {
                    // Make sure copied vector plots are at the correct scale by including a predefined size in copy.
                    return new PlotImageInfo(_plot, 
                        _plot.CopyCompositePlot(false, QuavirexPlotSetup.COMPOSITE_PATH_SIZE, true, true),
                        RoiColor, RoiName);
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the plot's data when all plots are requested or the context is this plot. If
        /// nothing qualifies or GetExportData returns null, the result is an empty list rather than
        /// null.
        /// </summary>
        public List<ExportContainer_TransPath> GetTransPathDataForExport(BasePlot context, enExportDataRequestType exportDataRequestType)
        {
            List<ExportContainer_TransPath> listExport = new List<ExportContainer_TransPath>();

            if (_plot != null)
            {
                if (exportDataRequestType == enExportDataRequestType.AllPlots || context == _plot)
                {
                    ExportContainer_TransPath exportData = _plot.GetExportData();
                    if (exportData != null) listExport.Add(exportData);
                }
            }
            return listExport;
        }
        #endregion Methods

		#region Implementation



        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            Text = "PathPlotsXY";
        }
        private IContainer components;
		#endregion Implementation
	}
	#endregion container class
}
