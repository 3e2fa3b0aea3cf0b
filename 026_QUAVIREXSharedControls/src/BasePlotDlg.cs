/*
 * Form counterpart of the plot host that keeps only per-ROI plot containers in panelPlots and
 * centers an instruction label over its client area. Clearing empties the container list and
 * removes every control from panelPlots. Orphan removal drops containers whose ROI is gone,
 * re-runs the resize handler and hands the ROIs to the derived form to remove their overlays.
 * Resizes go to a virtual handler that derived forms can extend, and the space bar is caught
 * before child controls and raised as SpaceBarPressed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;

namespace QUAVIREX.Shared.Controls
{
    public abstract class BasePlotDlg : System.Windows.Forms.Form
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

        private System.ComponentModel.IContainer components = null;
        protected System.Windows.Forms.Label labelDrawROI;
        protected System.Windows.Forms.Panel panelPlots;

        public event PointSyncRequestHandler PointSyncRequest;
        public event SpaceBarPressedHandler SpaceBarPressed;

        #region Constructor

        public BasePlotDlg(LorraRex.QUAVIREX_log logger, ImageProvider imageProvider,
            SetupOptionsRequestedDelegate sord, SaveCompositePlotImageDelegate scpid,
            LocatePlotDelegate lpd,
            QUAVIREX.Common.enFreqUnits defFreqUnits)
        {
            InitializeComponent();

            _logger = logger;
            _imageProvider = imageProvider;
            _listPlotContainers = new List<BasePlotContainer>();
            // Bound to the private state-change handler, which only re-runs the resize handler.
            _ppscd = new PlotPanelStateChangeDelegate(OnPlotPanelStateChange);
            _sord = sord;
            _scpid = scpid;
            _lpd = lpd;
            _defFreqUnits = defFreqUnits;
            _autoscale = false;
            _showLegend = false;

            // While the ROIs are being added to panelPlots and their size changed, we do not want to resize
            // the panel to display the scroll bars
            this.Resize += new EventHandler(BasePlotDlg_Resize);
            this.HorizontalScroll.Enabled = false;
        }

        #endregion

        public virtual void SpeedChangeHandler(double speed)
        {
            foreach (BasePlotContainer plotContainer in _listPlotContainers)
            {
                plotContainer.SpeedChangeHandler(speed);
            }
        }

        /// <summary>
        /// Unlike BasePlotCtrl, this sets no update flag around the relayout.
        /// </summary>
        public virtual void RoiHiddenChangeHandler()
        {
            BasePlotDlg_Resize(null, null);  // reflect legend visibility
        }

        public virtual void SetAutoscale(bool enable)
        {
            _autoscale = enable;
            UpdateScaling();
        }

        protected virtual void BasePlotDlg_Resize(object sender, EventArgs e)
        {
            // Example: with the designer's 284 by 261 client and the 175 by 48 label, the label
            // goes to ((284-175)/2, (261-48)/2) = (54, 106).
            labelDrawROI.Location = new System.Drawing.Point(
                (this.ClientRectangle.Width - labelDrawROI.Width) / 2,
                (this.ClientRectangle.Height - labelDrawROI.Height) / 2);
        }

        /// <summary>
        /// Unlike the control version, this removes the plot controls from panelPlots but does not
        /// bring the instruction label back itself.
        /// </summary>
        public void ClearData()
        {
            foreach (BasePlotContainer plotContainer in _listPlotContainers)
            {
                plotContainer.ClearDataXY();
            }
            _listPlotContainers.Clear();
            panelPlots.Controls.Clear();
        }

        /// <summary>
        /// Matches by ROI name and returns the first match, or null when none matches.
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
        /// A container is removed when its ROI equals none of the listed ROIs. Removal waits until
        /// the scan ends so the list is not changed while it is enumerated. Afterwards the layout
        /// is refreshed, the ROIs are handed to RemoveRoiOverlays, and true is returned if anything
        /// was removed.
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

                OnPlotPanelStateChange();
            }

            if (listRoisForOverlayRemove.Count > 0)
            {
                RemoveRoiOverlays(listRoisForOverlayRemove);
            }
            return listPlotContainersToRemove.Count > 0;
        }

        /// <summary>
        /// Reached through _ppscd and after orphan removal, and re-runs the resize layout.
        /// </summary>
        private void OnPlotPanelStateChange(bool doClear = false)
        {
            BasePlotDlg_Resize(null, null);
        }

        /// <summary>
        /// The label is brought to the front without hiding panelPlots, so it draws above any plots
        /// still present.
        /// </summary>
        public void RedisplayInstructionLabel()
        {
            labelDrawROI.Visible = true;
            labelDrawROI.BringToFront();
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
            // The local copy keeps the handler from becoming null between the check and the call
            // if a subscriber detaches.
            PointSyncRequestHandler handler = PointSyncRequest;

            if (handler != null)
            {
                handler(this, index, value);
            }
        }

        /// <summary>
        /// keyData includes modifiers, so only an unmodified space matches. It is consumed and
        /// raised as SpaceBarPressed even when nothing is subscribed.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, System.Windows.Forms.Keys keyData)
        {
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

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The icon is loaded from the form's resources, and the Manual start position leaves the
        /// form's placement to whatever sets its Location.
        /// </summary>
        protected void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasePlotDlg));
            this.labelDrawROI = new System.Windows.Forms.Label();
            this.panelPlots = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // labelDrawROI
            // 
            this.labelDrawROI.Location = new System.Drawing.Point(55, 119);
            this.labelDrawROI.Name = "labelDrawROI";
            this.labelDrawROI.Size = new System.Drawing.Size(175, 48);
            this.labelDrawROI.TabIndex = 82;
            this.labelDrawROI.Text = "Please draw ROI on the image with the left mouse button.";
            this.labelDrawROI.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelPlots
            // 
            this.panelPlots.AutoSize = true;
            this.panelPlots.Location = new System.Drawing.Point(0, 0);
            this.panelPlots.Name = "panelPlots";
            this.panelPlots.Size = new System.Drawing.Size(200, 100);
            this.panelPlots.TabIndex = 84;
            // 
            // BasePlotDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.panelPlots);
            this.Controls.Add(this.labelDrawROI);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(300, 300);
            this.Name = "BasePlotDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "BasePlotDlg";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
