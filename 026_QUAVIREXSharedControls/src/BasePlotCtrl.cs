/*
 * Base user control that holds two lists of plot containers, one per ROI and one per hierarchy
 * item, in an auto-sizing panelPlots inside a scrolling area. A centered instruction label takes
 * their place when no plots remain. The clear methods empty one or both lists, and the label comes
 * back once both are empty. Orphan removal drops ROI containers whose ROI is gone and hands their
 * ROIs to the derived class for overlay removal. Layout changes re-run the virtual resize handler,
 * and the space bar is caught before child controls and raised as SpaceBarPressed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;

namespace QUAVIREX.Shared.Controls
{
    public abstract class BasePlotCtrl : System.Windows.Forms.UserControl
    {
        public delegate void SpaceBarPressedHandler(object sender);

        protected LorraRex.QUAVIREX_log _logger;
        protected List<BasePlotContainer> _listPlotContainers;
        protected ImageProvider _imageProvider;
        protected PlotPanelStateChangeDelegate _ppscd;
        protected SetupOptionsRequestedDelegate _sord;
        protected enAmplitudeUnits _amplitudeUnits;
        protected SaveCompositePlotImageDelegate _scpid;
        protected LocatePlotDelegate _lpd;

        protected enFreqUnits _defFreqUnits;
        protected bool _autoscale;
        protected bool _showLegend;

        protected static string _emptyLabel_ROI = "draw ROI on the image with the left mouse button";

        protected List<BasePlotContainer_Hierarchy> _listPlotContainers_Hierarchy;
        protected List<Roi> _listHierarchyROIs;

        /// <summary>
        /// True only while RoiHiddenChangeHandler or a clearing OnPlotPanelStateChange is running
        /// the resize handler. It is reset to false right after, so a resize override can see it
        /// only during that call.
        /// </summary>
        protected bool _updatePlots;

        protected bool _autohide;

        private System.ComponentModel.IContainer components = null;
        protected System.Windows.Forms.Label labelDrawROI;
        protected System.Windows.Forms.Panel panelPlots;

        public event PointSyncRequestHandler PointSyncRequest;
        public event SpaceBarPressedHandler SpaceBarPressed;

        #region Constructor

        public BasePlotCtrl(LorraRex.QUAVIREX_log logger, ImageProvider imageProvider, 
            SetupOptionsRequestedDelegate sord, SaveCompositePlotImageDelegate scpid, 
            LocatePlotDelegate lpd,
            QUAVIREX.Common.enFreqUnits defFreqUnits)
        {
            InitializeComponent();

            _logger = logger;
            _imageProvider = imageProvider;
            _listPlotContainers = new List<BasePlotContainer>();
            _listPlotContainers_Hierarchy = new List<BasePlotContainer_Hierarchy>();
            _listHierarchyROIs = new System.Collections.Generic.List<Roi>();
            // Bound to the private state-change handler, so invoking the delegate re-runs the
            // resize layout.
            _ppscd = new PlotPanelStateChangeDelegate(OnPlotPanelStateChange);
            _sord = sord;
            _scpid = scpid;
            _lpd = lpd;
            _defFreqUnits = defFreqUnits;
            _autoscale = false;
            _showLegend = false;

            // The handler is virtual, so any override's layout also runs on every resize.
            this.Resize += new EventHandler(BasePlotCtrl_Resize);
        }

        #endregion

        public virtual void SpeedChangeHandler(double speed)
        {
            foreach (BasePlotContainer plotContainer in _listPlotContainers)
            {
                plotContainer.SpeedChangeHandler(speed);
            }
        }

        public ImageProvider ImageProvider
        {
          get { return _imageProvider; }
        }

        public virtual void RoiHiddenChangeHandler()
        {
            _updatePlots = true;
            BasePlotCtrl_Resize(null, null);  // reflect legend visibility
            _updatePlots = false;
        }

        public virtual void SetAutoscale(bool enable)
        {
            _autoscale = enable;
            UpdateScaling();
        }

        protected virtual void BasePlotCtrl_Resize(object sender, EventArgs e)
        {
            // Example: with a 300 by 300 client and the 175 by 80 label, the label lands at (62,
            // 110), because integer division drops the half pixel.
            labelDrawROI.Location = new System.Drawing.Point(
                (this.ClientRectangle.Width - labelDrawROI.Width) / 2, 
                (this.ClientRectangle.Height - labelDrawROI.Height) / 2);
        }

        /// <summary>
        /// Only ROI containers are cleared, and their controls stay in panelPlots, unlike in
        /// ClearAllData. The label returns only if no hierarchy containers remain.
        /// </summary>
        public void ClearRoiData()
        {
            foreach (BasePlotContainer plotContainer in _listPlotContainers)
            {
                plotContainer.ClearDataXY();
            }
            _listPlotContainers.Clear();
            if (_listPlotContainers_Hierarchy.Count <= 0)
                RedisplayInstructionLabel();
        }
        /// <summary>
        /// The label reappears only if no ROI containers remain.
        /// </summary>
        public void ClearHierData()
        {
            foreach (BasePlotContainer_Hierarchy plotContainer in _listPlotContainers_Hierarchy)
            {
                plotContainer.ClearData();
            }
            _listPlotContainers_Hierarchy.Clear();
            if (_listPlotContainers.Count <= 0)
                RedisplayInstructionLabel();
        }
        /// <summary>
        /// Unlike the two partial clears, this also removes every control from panelPlots, and it
        /// always shows the label.
        /// </summary>
        public void ClearAllData()
        {
            foreach (BasePlotContainer plotContainer in _listPlotContainers)
            {
                plotContainer.ClearDataXY();
            }
            foreach (BasePlotContainer_Hierarchy plotContainer in _listPlotContainers_Hierarchy)
            {
                plotContainer.ClearData();
            }
            _listPlotContainers.Clear();
            _listPlotContainers_Hierarchy.Clear();
            panelPlots.Controls.Clear();
            RedisplayInstructionLabel();
        }

        /// <summary>
        /// Matches by ROI name, not by reference, and returns the first match or null.
        /// </summary>
        protected BasePlotContainer FindPlot(Roi roi)
        {
            foreach (BasePlotContainer pc in _listPlotContainers)
            {
                if (pc.AssociatedROI.Name == roi.Name)
                {
                    return pc;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches by item Id and returns null when no container matches.
        /// </summary>
        protected BasePlotContainer_Hierarchy FindPlot(Hierarchy.IItem item)
        {
            foreach (BasePlotContainer_Hierarchy pc in _listPlotContainers_Hierarchy)
            {
                if (pc.AssociatedIItem.Id == item.Id)
                {
                    return pc;
                }
            }
            return null;
        }


        /// <summary>
        /// Only ROI containers are checked, using Equals against each listed ROI. Example: with
        /// containers for A, B and C and a list holding A and C, B is removed, its ROI is queued
        /// for overlay removal, and true is returned. Removal waits until the scan ends because a
        /// List cannot change while it is enumerated.
        /// </summary>
        public bool RemoveOrphanPlots(List<Roi> roiList)
        {
            List<BasePlotContainer> listPlotContainersToRemove = new List<BasePlotContainer>();
            List<Roi> listRoisForOverlayRemove = new List<Roi>();

            foreach (BasePlotContainer container in _listPlotContainers)
            {
                bool bFound = false;
                
                foreach (Roi roi in roiList)
                {
                    if (container.AssociatedROI.Equals(roi))
                    {
                        bFound = true;
                        break;
                    }
                }

                if (!bFound)
                {
                    listPlotContainersToRemove.Add(container);
                    listRoisForOverlayRemove.Add(container.AssociatedROI);
                }
            }

            if (listPlotContainersToRemove.Count > 0)
            {
                foreach (BasePlotContainer container in listPlotContainersToRemove)
                {
                    _listPlotContainers.Remove(container);
                }

                // Passing true makes the relayout run with _updatePlots set.
                OnPlotPanelStateChange(true);
            }

            if (listRoisForOverlayRemove.Count > 0)
            {
                RemoveRoiOverlays(listRoisForOverlayRemove);
            }
            return listPlotContainersToRemove.Count > 0;
        }
        
        /// <summary>
        /// With doClear false, the relayout runs with _updatePlots false.
        /// </summary>
        private void OnPlotPanelStateChange(bool doClear=false)
        {
            if (doClear)
            {
                _updatePlots = true;
            }

            BasePlotCtrl_Resize(null, null);
            _updatePlots = false;
        }

        public void RedisplayInstructionLabel()
        {
            // panelPlots is also hidden, so only the label remains visible.
            labelDrawROI.Visible = true;
            labelDrawROI.BringToFront();
            panelPlots.Visible = false;
        }

        /// <summary>
        /// Sets the same text whatever the arguments are. Derived classes can override this to vary
        /// it.
        /// </summary>
        public virtual void SetInstructionLabel(bool classicMode, bool singleFrame)
        {
            labelDrawROI.Text = "Please " + _emptyLabel_ROI + ".";
        }

        public abstract void AccumulateDetails(bool accum);

        public abstract void SetShowLegend(bool enable);

        public abstract void SetDefFreqUnits(enFreqUnits freqUnits);

        public abstract void UpdateScaling();

        protected abstract void RemoveRoiOverlays(List<Roi> roiList);

        public Size GetDefaultSize()
        {
            return new Size(300, 300);
        }

        protected virtual void OnPointSyncRequest(object sender, int? ptIdx, float? value)
        {
            NotifyPointSyncRequest(ptIdx, value);
        }

        protected virtual void NotifyPointSyncRequest(int? index, float? value)
        {
            // The local copy keeps the handler from turning null between the check and the call if
            // a subscriber detaches.
            PointSyncRequestHandler handler = PointSyncRequest;

            if (handler != null)
            {
                handler(this, index, value);
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, System.Windows.Forms.Keys keyData)
        {
            // keyData carries modifier keys, so only an unmodified space matches, and Shift+Space
            // goes to the base handler. The key is consumed even when nothing is subscribed.
            if (keyData == Keys.Space)
            {
                SpaceBarPressedHandler handler = SpaceBarPressed;
                if (handler != null)
                {
                    handler(this);
                }

                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        public void ResetPanelPlots()
        {
            // Scrolls back to the origin and puts panelPlots at the top-left of the scrolled area.
            this.AutoScrollPosition = new System.Drawing.Point(0, 0);
            panelPlots.Location = new System.Drawing.Point(0, 0);
        }

        public bool Autohide
        {
            get { return _autohide; }
            set { _autohide = value; }
        }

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
        /// panelPlots grows and shrinks with its contents, and AutoScroll on this control turns
        /// that growth into scroll bars.
        /// </summary>
        protected void InitializeComponent()
        {
            this.labelDrawROI = new System.Windows.Forms.Label();
            this.panelPlots = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // labelDrawROI
            // 
            this.labelDrawROI.Location = new System.Drawing.Point(61, 131);
            this.labelDrawROI.Name = "labelDrawROI";
            this.labelDrawROI.Size = new System.Drawing.Size(175, 80);
            this.labelDrawROI.TabIndex = 82;
            this.labelDrawROI.Text = "Please draw ROI on the image with the left mouse button.";
            this.labelDrawROI.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelPlots
            // 
            this.panelPlots.AutoSize = true;
            this.panelPlots.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelPlots.Location = new System.Drawing.Point(0, 0);
            this.panelPlots.Name = "panelPlots";
            this.panelPlots.Size = new System.Drawing.Size(0, 0);
            this.panelPlots.TabIndex = 83;
            // 
            // BasePlotCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.panelPlots);
            this.Controls.Add(this.labelDrawROI);
            this.DoubleBuffered = true;
            this.Name = "BasePlotCtrl";
            this.Size = new System.Drawing.Size(300, 300);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
