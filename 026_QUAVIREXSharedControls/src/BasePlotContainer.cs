/*
 * Abstract WinForms base for a plot panel tied to one Roi: it holds the ROI, a colored side strip
 * showing the ROI's line color, and the owner's callbacks, while subclasses supply sizing, data
 * clearing and overlay removal. Both Load and every plot expand or collapse go through the
 * abstract resize handler. OnPlotExpanded also records per-direction spectrum state on the ROI and
 * then tells the owner through the state-change delegate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    public abstract class BasePlotContainer : UserControl
    {
        protected Roi _associatedROI;
        /// <summary>
        /// The last requested visibility of the color strip, kept so RefreshColor can apply it
        /// again after the ROI's color changes.
        /// </summary>
        protected bool _bShowColorBar;
        PlotPanelStateChangeDelegate _ppscd;
        LocatePlotDelegate _lpd;

        protected const int MIN_WIDTH = 400;

        private System.ComponentModel.IContainer components;
        protected Panel panelY;
        protected Panel panelROIColor;
        protected Panel panelX;

        public BasePlotContainer(Roi roi, ImageProvider imageProvider,
                                 PlotPanelStateChangeDelegate ppscd,
                                 SetupOptionsRequestedDelegate sord,
                                 LocatePlotDelegate lpd)
        {
            InitializeComponent();
            _associatedROI = roi;
            _ppscd = ppscd;
            _lpd = lpd;

            // Replaces the designer's minimum size; with the default statics the result is 400 by
            // 400, since the height is 200 * 2.
            MinimumSize = new Size(MIN_WIDTH, PANEL_HEIGHT_EXPANDED*2);
        }

        //Static members
        public static int PANEL_HEIGHT_EXPANDED = 200;
        /// <summary>
        /// Both heights are mutable statics shared by all containers; the constructor reads
        /// PANEL_HEIGHT_EXPANDED only once, so a later change leaves existing minimum sizes as they
        /// are.
        /// </summary>
        public static int PANEL_HEIGHT_COLLAPSED = 26;

        public abstract bool DataDisplayed { get; }
        public abstract int PlotsDisplayed { get; }

        protected abstract void BasePlotContainer_Resize(object sender, EventArgs e);
        public abstract void ClearDataXY();
        public abstract void CalcMinSize();
        public abstract int NumPanelsExpanded();
        public abstract void RemoveRoiOverlays(List<Roi> roiList);

        public Roi AssociatedROI
        {
            get
            {
                return _associatedROI;
            }
        }
        /// <summary>
        /// Applies the stored visibility again, which also reads RoiColor again; like ShowColorBar,
        /// it needs a non-null associated ROI.
        /// </summary>
        public void RefreshColor()
        {
            ShowColorBar(_bShowColorBar);
        }

        public Color RoiColor
        {
            get
            {
                // The ROI is dereferenced directly, so reading RoiColor requires a non-null
                // associated ROI.
                return _associatedROI.LineColor;
            }
        }

        public string RoiName
        {
            get
            {
                return _associatedROI.DisplayName;
            }
        }

        /// <summary>
        /// Sizes the panels once on load; the handler gets a null sender and null args, so
        /// overrides must not depend on them.
        /// </summary>
        private void BasePlotContainer_Load(object sender, EventArgs e)
        {
            //call the abstracted function by passing in null values
            BasePlotContainer_Resize(null, null);
        }

        /// <summary>
        /// Pass direction for freq plots.  Type and expanded are parms.
        /// So, we don't have to pass them both.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="expanded"></param>
        protected void OnPlotExpanded(PlotType type, bool expanded, enDirection direction)
        {
            // The minimum size is recomputed before the resize pass. The resize runs between
            // SuspendLayout and ResumeLayout(false), which resumes without forcing an immediate
            // layout.
            CalcMinSize();
            SuspendLayout();
            //redo sizing now
            BasePlotContainer_Resize(null, null);
            ResumeLayout(false);
            //Note that the state of expanded X,Y,Z panels is remember on a per ROI basis

            switch (type)
            {
                // Only frequency plots keep their state; other plot types just resize and notify.
                // The direction picks which of the ROI's three flags is set, e.g. collapsing the Y
                // spectrum sets SpectrumExpanded_Y to false.
                case PlotType.FREQ:
                    {
                        // The ROI is null-checked here, but the owner delegate invoked after the
                        // switch is called unconditionally, so the constructor must receive a
                        // non-null ppscd.
                        if (_associatedROI != null)
                        {
                            switch (direction)
                            {
                                case enDirection.X:
                                    _associatedROI.SpectrumExpanded_X = expanded;
                                    break;
                                case enDirection.Y:
                                    _associatedROI.SpectrumExpanded_Y = expanded;
                                    break;
                                case enDirection.Z:
                                    _associatedROI.SpectrumExpanded_Z = expanded;
                                    break;
                            }
                        }
                    }
                    break;
            }
            //notify owner of split/collapsed state while passing my ROI
            _ppscd(false);//false = all panels, not just freq panels
        }

        public void ShowColorBar(bool bShow)
        {
            // Visibility, the stored flag and the color are set together, so after this call the
            // strip shows the ROI's current line color.
            panelROIColor.Visible = bShow;
            _bShowColorBar = bShow;
            panelROIColor.BackColor = RoiColor;
        }

        public virtual void SpeedChangeHandler(double speed)
        {
        }//empty base


        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Space is marked handled and traced, but base.OnKeyDown still runs, so KeyDown
            // subscribers still get the event with Handled already true.
            if (e.KeyCode == Keys.Space)
            {
                System.Diagnostics.Trace.WriteLine("Space");
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelY = new System.Windows.Forms.Panel();
            this.panelROIColor = new System.Windows.Forms.Panel();
            this.panelX = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panelY
            // 
            this.panelY.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelY.Location = new System.Drawing.Point(10, 238);
            this.panelY.Name = "panelY";
            this.panelY.Size = new System.Drawing.Size(823, 220);
            this.panelY.TabIndex = 3;
            // 
            // panelROIColor
            // 
            this.panelROIColor.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.panelROIColor.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelROIColor.Location = new System.Drawing.Point(0, 0);
            this.panelROIColor.Name = "panelROIColor";
            this.panelROIColor.Size = new System.Drawing.Size(10, 470);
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
            // BasePlotContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.panelX);
            this.Controls.Add(this.panelROIColor);
            this.Controls.Add(this.panelY);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MinimumSize = new System.Drawing.Size(MIN_WIDTH, MIN_WIDTH);
            this.Name = "BasePlotXY";
            this.Size = new System.Drawing.Size(835, 470);
            this.Load += new System.EventHandler(this.BasePlotContainer_Load);
            this.Resize += new System.EventHandler(this.BasePlotContainer_Resize);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
