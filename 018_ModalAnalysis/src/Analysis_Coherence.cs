/*
 * Shows coherence plots: a single plot is built whenever a different project is passed in, and Add
 * Plot stacks more, each receiving the base class's shared state-change delegate. Beyond the base
 * class events it subscribes to derived-measurement changes and relays them to every plot. The
 * Options button opens a non-modal ModalPlotOptions window seeded from the top plot's aligned-data
 * setting; the window is held in _plotOptionsPopup until it closes. Cleanup drops the
 * subscriptions and closes any open popup.
 */
using QUAVIREX.Modal.Structs;
using LorraRex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ModalAnalysis
{
    public class Analysis_Coherence : Analysis_Base
    {
        #region DECLARE_PRIVATE_DATA
        /// <summary>
        /// Set while the options window is open and cleared when it closes; Deactivate reads it to
        /// close a live window.
        /// </summary>
        private ModalPlotOptions _plotOptionsPopup;

        private ModalPlot_Coherence _coherencePlot;
        #endregion
        #region GENERATED_CODE
        private System.ComponentModel.IContainer components;
        #endregion

        #region PUBLIC_CONSTRUCTION

        public Analysis_Coherence(QUAVIREX_log logger, bool acquire) : base(logger, acquire)
        {
            InitializeComponent();

            // This manager listens for changes to measurements and locations and lets the listeners know if they
            // need to update their displays
            MeasLocChangeManager.Instance.DerivedMeasChangedEvent += new MeasLocChangeManager.DerivedMeasChangedDelegate(DerivedMeasChanged);

            // Undoes the base constructor, which hides the Options button by default.
            buttonPlotOptions.Visible = true;
            buttonPlotOptions.Enabled = true;
        }
        #endregion
        #region PUBLIC_METHODS
        // UPDATE_DISPLAY
        public override void UpdateDisplay(ModalProjectStruct project)
        {
            // Reference comparison: passing the same project again keeps the existing plots,
            // including any added with Add Plot.
            if (_project != project)
            {
                _project = project;

                // Clearing both collections together keeps the list and the panel in step before
                // the single new plot is added.
                _listPlots.Clear();
                panelPlots.Controls.Clear();

                ModalPlot_Coherence coherencePlot = new ModalPlot_Coherence(_logger, _cpsd, _project, _acquire);
                // A lone plot shows no header; the header appears once a second plot is added.
                coherencePlot.HeaderDisplayed(false);
                _listPlots.Add(coherencePlot);
                panelPlots.Controls.Add(coherencePlot);

                SizePlots();
            }
        }
        #endregion
        #region BUTTON_EVENT_HANDLERS
        // buttonAddPlot_Click
        protected override void buttonAddPlot_Click(object sender, EventArgs e)
        {
            if (_listPlots.Count == 1)
            {
                // Adding a second plot restores the first plot's header so every plot in a
                // multi-plot stack has one.
                _listPlots[0].HeaderDisplayed(true);
            }

            ModalPlot_Coherence coherencePlot = new ModalPlot_Coherence(_logger, _cpsd, _project, _acquire);
            coherencePlot.HeaderDisplayed(true);
            _listPlots.Add(coherencePlot);
            panelPlots.Controls.Add(coherencePlot);

            SizePlots();
        }
        #endregion
        #region MODAL_EVENT_HANDLERS
        // Derived measurement changed
        public void DerivedMeasChanged(List<DerivedMeasurement> listDerivedMeasurements, enMeasLocChangeType changeType)
        {
            // The Cast relies on this pane adding only ModalPlot_Coherence plots; any other type
            // in the list would throw.
            foreach (ModalPlot_Coherence plot in _listPlots.Cast<ModalPlot_Coherence>())
            {
                plot.DerivedMeasChanged(listDerivedMeasurements, changeType);
            }
        }
        #endregion

        public override void Cleanup()
        {
            // Unsubscribes this class's event and closes the popup before the base class removes
            // its own subscriptions.
            MeasLocChangeManager.Instance.DerivedMeasChangedEvent -= new MeasLocChangeManager.DerivedMeasChangedDelegate(DerivedMeasChanged);
            Deactivate();
            base.Cleanup();
        }

        #region Button event handlers

        protected override void buttonPlotOptions_Click(object sender, EventArgs e)
        {
            // Options are always read from the topmost plot in the panel.
            Control control = panelPlots.Controls[0];
            _coherencePlot = control as ModalPlot_Coherence;

            _plotOptionsPopup = new ModalPlotOptions();

            _plotOptionsPopup.Initialize(false, 0, _coherencePlot.ShowAlignedData, false, false);

            _plotOptionsPopup.FormClosing += new FormClosingEventHandler(PlotOptionsPopup_FormClosing);
            _plotOptionsPopup.ShowAlignedChanged += new ModalPlotOptions.ShowChangedHandler(PlotOptionsPopup_ShowAlignedChanged);

            // Shown modeless and then moved so its right edge lines up with the parent form's
            // right edge, one popup height below the form's top.
            _plotOptionsPopup.Show(this);
            _plotOptionsPopup.Location = new Point(this.ParentForm.Right - _plotOptionsPopup.Width, this.ParentForm.Top + _plotOptionsPopup.Height);
        }

        private void PlotOptionsPopup_ShowAlignedChanged(object sender, bool aligned)
        {
            aligned = false;
        }

        private void PlotOptionsPopup_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Detaching both handlers and clearing the field lets a later Deactivate skip a window
            // that has already closed.
            _plotOptionsPopup.FormClosing -= new FormClosingEventHandler(PlotOptionsPopup_FormClosing);
            _plotOptionsPopup.ShowAlignedChanged -= new ModalPlotOptions.ShowChangedHandler(PlotOptionsPopup_ShowAlignedChanged);

            _plotOptionsPopup = null;
        }
        #endregion
        #region GENERATED_CODE

        public void Deactivate()
        {
            // Closes only a popup that is still open; Close raises FormClosing, which clears the
            // field.
            if (_plotOptionsPopup != null && !_plotOptionsPopup.IsDisposed)
            {
                _plotOptionsPopup.Close();
            }
        }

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
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Analysis_Coherence";
        }

        #endregion
        #endregion
    }
}
