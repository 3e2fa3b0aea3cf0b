/*
 * Provides a WinForms user control that stacks modal plots in a fill panel above a bottom action
 * bar holding Add Plot and Options buttons. Derived panes implement UpdateDisplay and the two
 * button handlers; they add each plot to both _listPlots and panelPlots.Controls and then call
 * SizePlots to lay the stack out. Plots send close, collapse and expand requests back through the
 * _cpsd delegate into OnChangePlotState, which updates the collections and re-runs the layout. The
 * constructor subscribes to the shared MeasLocChangeManager's measurement/location and windowing
 * events and forwards them to every plot, and Cleanup must be called to remove those
 * subscriptions.
 */
using QUAVIREX;
using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using LorraRex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ModalAnalysis
{
    public abstract class Analysis_Base : UserControl, IAnalysisPane
    {
        #region DECLARE_PRIVATE_DATA

        protected QUAVIREX_log _logger;
        protected ModalProjectStruct _project;
        /// <summary>
        /// Plots in top-to-bottom display order; derived classes keep it in step with
        /// panelPlots.Controls, and SizePlots places plots in this order.
        /// </summary>
        protected List<ModalPlot_Base> _listPlots;
        /// <summary>
        /// Handed to every plot a derived class creates so the plot can request close, collapse or
        /// expand; built once here so all plots share the same delegate.
        /// </summary>
        protected ChangePlotStateDelegate _cpsd;

        /// <summary>
        /// Floor for an expanded plot's height; when the panel is too short, plots keep this height
        /// and the panel scrolls instead.
        /// </summary>
        private const int MIN_PLOT_HEIGHT = 200;

        /// <summary>
        /// Passed on to each plot's constructor by derived classes; Analysis_FRF also uses it to
        /// force a rebuild on every UpdateDisplay.
        /// </summary>
        protected bool _acquire;

        #endregion
        #region GENERATED CODE
        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.Panel panelPlots;
        private System.Windows.Forms.Panel panelActions;
        private System.Windows.Forms.Button buttonAddPlot;
        private System.Windows.Forms.Splitter splitter;
        protected System.Windows.Forms.Button buttonPlotOptions;

        #endregion

        /* PUBLIC */

        #region PUBLIC_CONSTRUCTION
        public Analysis_Base(QUAVIREX_log logger, bool acquire = false)
        {
            InitializeComponent();

            _logger = logger;

            _listPlots = new List<ModalPlot_Base>();
            _cpsd = new ChangePlotStateDelegate(OnChangePlotState);

            _acquire = acquire;

            // Measurement/location changes and windowing changes both route to MeasLocChanged, so
            // either one makes every plot refresh; Cleanup removes both.
            MeasLocChangeManager.Instance.MeasLocChangedEvent += new MeasLocChangeManager.MeasLocChangedDelegate(MeasLocChanged);
            MeasLocChangeManager.Instance.WindowingChangedEvent += new MeasLocChangeManager.WindowingChangedDelegate(MeasLocChanged);

            // Plots are always given the full panel width, so horizontal scrolling is switched
            // off.
            panelPlots.HorizontalScroll.Enabled = false;
            panelPlots.HorizontalScroll.Visible = false;

            // By default, don't allow plot options
            buttonPlotOptions.Visible = false;
            buttonPlotOptions.Enabled = false;
        }

        #endregion

        #region PUBLIC_METHODS
        // UPDATE_DISPLAY
        public abstract void UpdateDisplay(ModalProjectStruct project);

        public void MeasLocChanged()
        {
            foreach(ModalPlot_Base plot in _listPlots)
            {
                plot.MeasLocChanged();
            }
        }
        #endregion
        #region CONTROL_EVENT_HANDLERS
        // Analysis_Base_Resize
        private void Analysis_Base_Resize(object sender, EventArgs e)
        {
            // Re-pins Add Plot 15 px from the action bar's right edge, then Options 15 px to its
            // left, on every resize.
            buttonAddPlot.Location = new Point(panelActions.Width - buttonAddPlot.Width - 15, buttonAddPlot.Location.Y);

            buttonPlotOptions.Location = new Point(buttonAddPlot.Left - buttonPlotOptions.Width - 15, buttonPlotOptions.Location.Y);
        }

        // panelPlot_Resize
        private void panelPlots_Resize(object sender, EventArgs e)
        {
            // Any change to the plot area re-runs the layout so plots track the panel size.
            SizePlots();
        }
        #endregion
        #region PROTECTED_METHODS
        // Size all plots
        protected void SizePlots()
        {
            // Guards calls that arrive before the constructor has created the list.
            if (_listPlots == null)
            {
                return;
            }

            // Get number of expanded plots
            int numExpanded = 0;
            foreach (ModalPlot_Base plot in _listPlots)
            {
                if (plot.IsExpanded)
                    ++numExpanded;
            }

            // Get number of collapsed plots
            int numCollapsed = 0;
            foreach (ModalPlot_Base plot in _listPlots)
            {
                if (!plot.IsExpanded)
                    ++numCollapsed;
            }

            // Height of each expanded plot
            int plotHeight = (int)(((float)panelPlots.Height - (float)(numCollapsed * 28)) / numExpanded);

            // Min height to keep the toolbar with all icons
            if (plotHeight < MIN_PLOT_HEIGHT)
                plotHeight = MIN_PLOT_HEIGHT;

            // Width of each plot
            int plotWidth = panelPlots.Width;

            // Is there a vertical scroll bar
            if (((numExpanded * plotHeight) + (numCollapsed * 28)) > panelPlots.Height)
            {
                // Leaves room for the vertical scroll bar, e.g. 3 expanded plots at the 200
                // minimum plus 1 collapsed need 628 px, so in a 500-px panel each plot is 18 px
                // narrower.
                plotWidth -= 18;

                panelPlots.VerticalScroll.Visible = true;
                panelPlots.VerticalScroll.Enabled = true;
            }
            else
            {
                panelPlots.VerticalScroll.Visible = false;
                panelPlots.VerticalScroll.Enabled = false;
            }

            // Re-hidden after every layout, matching the constructor.
            panelPlots.HorizontalScroll.Visible = false;
            panelPlots.HorizontalScroll.Enabled = false;

            // Size each plot
            int yLoc = 0;
            foreach (ModalPlot_Base plot in _listPlots)
            {
                // InUpdate flags a plot while it is being sized; a plot already flagged is left
                // untouched in this pass.
                if (!plot.InUpdate)
                {
                    plot.InUpdate = true;

                    if (plot.IsExpanded)
                    {
                        plot.Size = new Size(plotWidth, plotHeight);

                        plot.Location = new Point(0, yLoc);
                        // yLoc accumulates the heights placed so far, stacking plots with no gaps.
                        yLoc += plotHeight;
                    }
                    else
                    {
                        plot.Size = new Size(plotWidth, 28);

                        plot.Location = new Point(0, yLoc);
                        yLoc += 28;
                    }

                    // Called after the new size is set so the plot's splitter fits its new height.
                    plot.InitSplitterDistance();
                    plot.InUpdate = false;
                }
            }
        }

        // OnChangePlotState
        protected void OnChangePlotState(ModalPlot_Base sender, enPlotState requestedPlotState)
        {
            // A closed plot leaves both the panel and the list, keeping the two collections in
            // step.
            if (requestedPlotState == enPlotState.Closed)
            {
                panelPlots.Controls.Remove(sender);
                _listPlots.Remove(sender);

                // With one plot left its header is hidden again, matching the single-plot state
                // UpdateDisplay creates.
                if (_listPlots.Count == 1)
                {
                    _listPlots[0].HeaderDisplayed(false);
                }

                SizePlots();
            }
            else if (requestedPlotState == enPlotState.Collapsed)
            {
                // SizePlots reads each plot's IsExpanded, so collapse and expand need only a
                // relayout.
                SizePlots();
            }
            else if (requestedPlotState == enPlotState.Expanded)
            {
                SizePlots();
            }
        }
        #endregion

        /* INTERFACE */

        #region IAnalysisPane
        public List<ModalPlot_Base> GetPlotList()
        {
            // Returns the live list itself, so callers see and share later additions and removals.
            return _listPlots;
        }

        public virtual void Cleanup()
        {
            // Removing through a new delegate instance works because delegates compare equal by
            // target and method.
            MeasLocChangeManager.Instance.MeasLocChangedEvent -= new MeasLocChangeManager.MeasLocChangedDelegate(MeasLocChanged);
            MeasLocChangeManager.Instance.WindowingChangedEvent -= new MeasLocChangeManager.WindowingChangedDelegate(MeasLocChanged);
        }
        #endregion

        #region BUTTON_EVENT_HANDLERS
        // buttonAddPlot_Click
        protected abstract void buttonAddPlot_Click(object sender, EventArgs e);

        // buttonOptions_Click
        protected abstract void buttonPlotOptions_Click(object sender, EventArgs e);
        #endregion
        #region GENERATED_CODE
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelPlots = new System.Windows.Forms.Panel();
            this.panelActions = new System.Windows.Forms.Panel();
            this.buttonPlotOptions = new System.Windows.Forms.Button();
            this.buttonAddPlot = new System.Windows.Forms.Button();
            this.splitter = new System.Windows.Forms.Splitter();
            this.panelActions.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPlots
            // 
            this.panelPlots.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelPlots.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPlots.Location = new System.Drawing.Point(0, 0);
            this.panelPlots.Name = "panelPlots";
            this.panelPlots.Size = new System.Drawing.Size(544, 341);
            this.panelPlots.TabIndex = 0;
            this.panelPlots.Resize += new System.EventHandler(this.panelPlots_Resize);
            // 
            // panelActions
            // 
            this.panelActions.BackColor = System.Drawing.SystemColors.Control;
            this.panelActions.Controls.Add(this.buttonPlotOptions);
            this.panelActions.Controls.Add(this.buttonAddPlot);
            this.panelActions.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelActions.Location = new System.Drawing.Point(0, 344);
            this.panelActions.Name = "panelActions";
            this.panelActions.Size = new System.Drawing.Size(544, 39);
            this.panelActions.TabIndex = 1;
            // 
            // buttonPlotOptions
            // 
            this.buttonPlotOptions.Location = new System.Drawing.Point(374, 8);
            this.buttonPlotOptions.Name = "buttonPlotOptions";
            this.buttonPlotOptions.Size = new System.Drawing.Size(75, 23);
            this.buttonPlotOptions.TabIndex = 1;
            this.buttonPlotOptions.Text = "Options";
            this.buttonPlotOptions.UseVisualStyleBackColor = false;
            this.buttonPlotOptions.Click += new System.EventHandler(this.buttonPlotOptions_Click);
            // 
            // buttonAddPlot
            // 
            this.buttonAddPlot.Location = new System.Drawing.Point(460, 8);
            this.buttonAddPlot.Name = "buttonAddPlot";
            this.buttonAddPlot.Size = new System.Drawing.Size(75, 23);
            this.buttonAddPlot.TabIndex = 0;
            this.buttonAddPlot.Text = "Add Plot";
            this.buttonAddPlot.UseVisualStyleBackColor = false;
            this.buttonAddPlot.Click += new System.EventHandler(this.buttonAddPlot_Click);
            // 
            // splitter
            // 
            this.splitter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter.Location = new System.Drawing.Point(0, 341);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(544, 3);
            this.splitter.TabIndex = 1;
            this.splitter.TabStop = false;
            // 
            // Analysis_Base
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelPlots);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.panelActions);
            this.Name = "Analysis_Base";
            this.Size = new System.Drawing.Size(544, 383);
            this.Resize += new System.EventHandler(this.Analysis_Base_Resize);
            this.panelActions.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion
    }
}
