/*
 * Hosts one plot for one hierarchy item in a user control: an optional narrow color strip on the
 * left and the plot panel panelX beside it. A derived class must assign _plot, because the resize
 * handler, CalcMinSize, UpdateInfo and most interface members dereference it. Resizing gives
 * panelX the full client height when the plot is expanded and a fixed collapsed height otherwise.
 * When the plot expands or collapses, OnPlotExpanded recomputes the minimum size, re-lays out the
 * panels, records the spectrum state on the ROI and then calls the panel-state delegate. Limit
 * queries are forwarded to _plot, and user amplitude limits are converted into the plot's local
 * unit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;

namespace QUAVIREX.Shared.Controls
{
    public abstract class BasePlotContainer_Hierarchy : UserControl, IPlotTypeContainer
    {
        /// <summary>
        /// Shared by the constructor, CalcMinSize and the resize handler: an expanded plot needs at
        /// least 200 pixels, and a collapsed one is both sized and limited to 26. These are mutable
        /// statics, so a change affects every instance.
        /// </summary>
        public static int PANEL_HEIGHT_EXPANDED = 200;
        public static int PANEL_HEIGHT_COLLAPSED = 26;

        protected Roi _associatedROI;
        protected bool _bShowColorBar;
        private PlotPanelStateChangeDelegate _ppscd;
        private LocatePlotDelegate _lpd;

        protected const int MIN_WIDTH = 400;

        // Derived classes must set _plot based on their specific plot type.
        protected BasePlot _plot;
        /// <summary>
        /// FindPlot in BasePlotCtrl identifies this container by the item's Id, and the plot label
        /// is built from the names of the item's parent and the item itself.
        /// </summary>
        protected Hierarchy.IItem _associatedIItem;

        private System.ComponentModel.IContainer components = null;
        protected System.Windows.Forms.Panel panelROIColor;
        protected System.Windows.Forms.Panel panelX;

        /// <summary>
        /// Shows the color strip by default and sets a minimum of 400 by 200, as for an expanded
        /// plot, until CalcMinSize recomputes it from the plot state.
        /// </summary>
        public BasePlotContainer_Hierarchy(Roi roi, Hierarchy.IItem item, ImageProvider imageProvider, PlotPanelStateChangeDelegate ppscd,SetupOptionsRequestedDelegate sord, LocatePlotDelegate lpd)
        {
            InitializeComponent();
            _associatedROI = roi;
            _associatedIItem = item;
            _ppscd = ppscd;
            _lpd = lpd;
            _bShowColorBar = true;
            this.MinimumSize = new Size(MIN_WIDTH, BasePlotContainer_Hierarchy.PANEL_HEIGHT_EXPANDED);
        }

      

        /// <summary>
        /// For an item named B under a parent named A, the label becomes "A - B". The item's Parent
        /// must be non-null.
        /// </summary>
        public void UpdateInfo()
        {
            _plot.OrientationLabelText = ConstructPlotName();
        }

        protected string ConstructPlotName()
        {
            return _associatedIItem.Parent.Name + " - " + _associatedIItem.Name;
        }
        protected void AdjustPlotFont()
        {
            // Bold 9.5 point, larger than the control's regular 8.25 point font set in
            // InitializeComponent.
            _plot.OrientationLabel.Font = new Font("Segoe UI", 9.5F, FontStyle.Bold);
            _plot.OrientationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        }
        #region IPlotContainer interface

        public int NumPanels()
        {
            return 1;   // valid only when collapsed
        }

        public Roi AssociatedROI
        {
            get { return _associatedROI; }
        }

        public Hierarchy.IItem AssociatedIItem
        {
            get { return _associatedIItem; }
        }

        public void RefreshColor()
        {
            ShowColorBar(_bShowColorBar);
        }

        public Color RoiColor
        {
            // The same system color is returned whatever the ROI is, so the strip has the same
            // color in every container.
            get { return SystemColors.ActiveCaption; }
        }

        public bool DataDisplayed
        {
            get { return _plot.DataDisplayed; }
        }

        #endregion

        #region Interface and event handlers

        private void BasePlotContainer_Load(object sender, System.EventArgs e)
        {
            // Runs the layout once on load, so the panels match the current size and plot state
            // before any later resize.
            BasePlotContainer_Resize(null, null);   // when Dock = top
        }

        /// <summary>
        /// Order matters: the minimum size is updated first, then the relayout runs with layout
        /// suspended, and only then is the ROI updated and the owner notified with false.
        /// </summary>
        protected void OnPlotExpanded(PlotType type, bool expanded, enDirection direction)
        {
            CalcMinSize();
            this.SuspendLayout();
            BasePlotContainer_Resize(null, null);   // when Dock = top
            this.ResumeLayout(false);

            // The ROI is maintaining this information so the starting state may 
            // be remembered for the next time the ROI is chosen.
            if (_associatedROI != null && type == PlotType.SPECTRUM)
            {
                // Only spectrum plots record their state, and any direction other than X or Y
                // leaves both flags unchanged.
                if (direction == enDirection.X)
                {
                    _associatedROI.SpectrumExpanded_X = expanded;
                }
                if (direction == enDirection.Y)
                {
                    _associatedROI.SpectrumExpanded_Y = expanded;
                }
            }

            _ppscd(false);
        }

        /// <summary>
        /// Example: with an 835 by 220 client and the 10-pixel strip shown, panelX goes to (10, 0)
        /// at 825 by 220 when expanded, or 825 by 26 when collapsed. With the strip hidden, panelX
        /// starts at x 0 and spans all 835 pixels.
        /// </summary>
        protected void BasePlotContainer_Resize(object sender, System.EventArgs e)
        {
            int height;
            int location = 0;
            int width = this.ClientSize.Width;;

            if (_bShowColorBar)
            {
                location = panelROIColor.Width;
                width -= panelROIColor.Width;
            }
            
            if (_plot.Expanded)
            {
                height = this.ClientSize.Height;
            }
            else
            {
                height = PANEL_HEIGHT_COLLAPSED; 
            }
            
            panelROIColor.Size = new Size(panelROIColor.Width, height);

            panelX.Location = new Point(location, 0);
            panelX.Size = new Size(width, height);
        }

        public void ClearData()
        {
            _plot.ClearData();
        }

        /// <summary>
        /// The new strip width is applied to panelX only at the next resize, because this method
        /// does not run the layout.
        /// </summary>
        public void ShowColorBar(bool bShow)
        {
            panelROIColor.Visible = bShow;
            _bShowColorBar = bShow;
            panelROIColor.BackColor = RoiColor;
        }

        public virtual void SpeedChangeHandler(double speed)
        {
        }

        /// <summary>
        /// The width minimum stays 400. Collapsing lowers the height minimum from 200 to 26, so the
        /// container may be made as short as the collapsed panel.
        /// </summary>
        public void CalcMinSize()
        {
            int height = 0;

            if (_plot.Expanded)
                height += PANEL_HEIGHT_EXPANDED;
            else
                height += PANEL_HEIGHT_COLLAPSED;

            this.MinimumSize = new Size(MIN_WIDTH, height);
        }

        public int NumPanelsExpanded()
        {
            if (_plot.Expanded)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// An image is produced only when the plot is expanded and the caller names no plot or
        /// names this one. In every other case the result is null.
        /// </summary>
        public PlotImageInfo GetPlotBitmap(BasePlot plotOfInterest)
        {
            if (_plot.Expanded == true)
            {
                if (plotOfInterest == null || plotOfInterest == _plot)
                {
                    Bitmap bm = _plot.CopyCompositePlot(false, 
                        QuavirexPlotSetup.COMPOSITE_XY_SIZE, true, true);
                    return new PlotImageInfo(_plot, bm, _associatedIItem);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false if the plot reports no local limits, and by then every out parameter
        /// already holds a default. Otherwise the local limits are passed through, and user limits
        /// are added only where the plot reports a set time for them.
        /// </summary>
        public virtual bool GetLimits_Overall(
            out double ampLMin,
            out double ampLMax,
            out AmpDisplayUnit ampUnit,
            out double? ampUMin,
            out double? ampUMax,
            out DateTime? ampULimSet,
            out object xLMin,
            out object xLMax,
            out object xUMin,
            out object xUMax,
            out DateTime? xULimSet)
        {
            // return only things that make sense
            ampLMin = double.MaxValue;
            // The amplitude bounds start inverted, min at double.MaxValue and max at
            // double.MinValue, and they stay that way on a false return.
            ampLMax = double.MinValue;
            ampUnit = AmpDisplayUnit.DISPLAY_MM_PER_SEC;
            ampUMin = null;
            ampUMax = null;
            ampULimSet = null;
            xLMin = null;
            xLMax = null;
            xUMin = null;
            xUMax = null;
            xULimSet = null;

            double ampLMinLocal;
            double ampLMaxLocal;
            AmpDisplayUnit ampUnitLocal;
            object xLMinLocal;
            object xLMaxLocal;
            object xUMinLocal;
            object xUMaxLocal;
            double? ampUMinLocal;
            double? ampUMaxLocal;
            DateTime? ampULimSetLocal;
            AmpDisplayUnit ampUnitUserLocal;
            DateTime? xULimSetLocal;
            AmpDisplayUnit? xUnitLocal;

            if (_plot.GetLimits_Local(
                out ampLMinLocal, 
                out ampLMaxLocal, 
                out ampUnitLocal, 
                out xLMinLocal, 
                out xLMaxLocal,
                out xUnitLocal) == false)
            {
                return false;
            }

            ampUnit = ampUnitLocal;
            ampLMin = ampLMinLocal;
            ampLMax = ampLMaxLocal;

            xLMin = xLMinLocal;
            xLMax = xLMaxLocal;

            _plot.GetUserLimits_Local(out ampUMinLocal, out ampUMaxLocal, out ampULimSetLocal, 
                out ampUnitUserLocal, 
                out xUMinLocal, out xUMaxLocal, out xULimSetLocal, out xUnitLocal);

            // User x limits are reported only when a set time exists, and each bound only when it
            // is non-null; otherwise they stay null.
            if (xULimSetLocal.HasValue)
            {
                xULimSet = xULimSetLocal;
                if (xUMinLocal != null)
                {
                    xUMin = xUMinLocal;
                }
                if (xUMaxLocal != null)
                {
                    xUMax = xUMaxLocal;
                }
            }

            // User amplitude bounds recorded in a different unit are converted with
            // Helpers.ConvertValue into ampUnit, so both ranges returned share one unit. A null
            // bound stays null.
            if (ampULimSetLocal.HasValue)
            {
                ampULimSet = ampULimSetLocal;
                ampUMin = ampUMinLocal;
                ampUMax = ampUMaxLocal;

                if (ampUnitUserLocal != ampUnit)
                {
                    if (ampUMin.HasValue)
                    {
                        ampUMin = Helpers.ConvertValue(ampUnitUserLocal, ampUMin.Value, ampUnit);
                    }
                    if (ampUMax.HasValue)
                    {
                        ampUMax = Helpers.ConvertValue(ampUnitUserLocal, ampUMax.Value, ampUnit);
                    }
                }

            }

            return true;   // success
        }

        public virtual void SetLimits_Extern(object pltTypCntr, double ampMin, double ampMax,
            AmpDisplayUnit ampUnit,
            object xMin = null,
            object xMax = null,
            AmpDisplayUnit? xUnit = null)
        {
            _plot.SetLimits_Extern(this, ampMin, ampMax, ampUnit, xMin, xMax, xUnit);
        }

        public void ClearUserLimits(UserLimitAxes axes)
        {
            _plot.ClearUserLimits(axes);
        }

        public virtual void UseLocalLimits()
        {
            _plot.UseLocalLimits();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Space is marked handled and traced, but it still reaches the base handler.
            if (e.KeyCode == Keys.Space)
            {
                System.Diagnostics.Trace.WriteLine("Space");
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        public void RemoveRoiOverlays(System.Collections.Generic.List<Roi> roiList)
        {
        }

        public virtual void SetShowLegend(bool enable)
        {
            _plot.SetShowLegend(enable);
        }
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
        /// The strip is docked left at 10 pixels wide. panelX is not docked, so only the resize
        /// handler positions it.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelROIColor = new System.Windows.Forms.Panel();
            this.panelX = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelROIColor
            // 
            this.panelROIColor.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.panelROIColor.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelROIColor.Location = new System.Drawing.Point(0, 0);
            this.panelROIColor.Name = "panelROIColor";
            this.panelROIColor.Size = new System.Drawing.Size(10, 220);
            this.panelROIColor.TabIndex = 83;
            // 
            // panelX
            // 
            this.panelX.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelX.Location = new System.Drawing.Point(10, 0);
            this.panelX.Name = "panelX";
            this.panelX.Size = new System.Drawing.Size(823, 220);
            this.panelX.TabIndex = 84;
            // 
            // BasePlotContainer_Hierarchy
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.panelX);
            this.Controls.Add(this.panelROIColor);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new System.Drawing.Size(MIN_WIDTH, 220);
            this.Name = "BasePlotContainer_Hierarchy";
            this.Size = new System.Drawing.Size(835, 220);
            this.Load += new System.EventHandler(this.BasePlotContainer_Load);
            this.Resize += new System.EventHandler(this.BasePlotContainer_Resize);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
