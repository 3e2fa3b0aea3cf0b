/*
 * Shows phase plots for a modal project in a panel and keeps them in step with derived-measurement
 * changes. UpdateDisplay rebuilds the panel with one header-less ModalPlot_Phase when the project
 * changes, and the add button appends more plots. The constructor subscribes to the
 * MeasLocChangeManager singleton's event, which forwards each change to every plot, and Cleanup
 * unsubscribes. The options button opens a non-modal ModalPlotOptions popup seeded from the first
 * plot; Deactivate closes it if it is open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QUAVIREX.Modal.Structs;
using MathNet.Numerics.Statistics;
using System.Drawing;
using DevExpress.XtraEditors;
using NationalInstruments.DAQmx;

namespace ModalAnalysis
{
    public partial class Analysis_Phase : Analysis_Base
    {
        /// <summary>
        /// Holds the open options popup, or null when none is open; the closing handler resets it
        /// so Deactivate can tell.
        /// </summary>
        private ModalPlotOptions _plotOptionsPopup;
        /// <summary>
        /// Holds the first plot in the panel at the time the popup was opened.
        /// </summary>
        private ModalPlot_Phase _phasePlot;

        public Analysis_Phase(LorraRex.QUAVIREX_log logger) : base(logger, false)
        {
            InitializeComponent();

            // The singleton holds a reference to this control through the handler until Cleanup
            // removes it.
            QUAVIREX.Modal.Structs.MeasLocChangeManager.Instance.DerivedMeasChangedEvent += DerivedMeasChanged;

            this.buttonPlotOptions.Visible = true;
            this.buttonPlotOptions.Enabled = true;
        }

        public override void UpdateDisplay(ModalProjectStruct project)
        {
            // This is a reference comparison. Passing the same project again leaves all plots,
            // including added ones, untouched. A new project discards them and starts over with
            // one plot.
            if (_project != project)
            {
                _project = project;

                // clear the cache
                _listPlots.Clear();

                // remove all controls
                this.panelPlots.Controls.Clear();

                // always add at least one plot
                ModalPlot_Phase plot = new ModalPlot_Phase(_logger, _cpsd, _project);

                // no header shown on only plot
                plot.HeaderDisplayed(false);

                // add to collection
                _listPlots.Add(plot);

                // add to controls
                this.panelPlots.Controls.Add(plot);

                // resize
                this.SizePlots();

                return;
            }
        }
        protected override void buttonAddPlot_Click(object sender, EventArgs e)
        {
            // Going from one plot to two turns on the first plot's header, so every plot shows a
            // header once there are two or more.
            if (_listPlots.Count == 1)
            {
                _listPlots[0].HeaderDisplayed(true);
            }

            ModalPlot_Phase plot = new ModalPlot_Phase(_logger, _cpsd, _project);

            plot.HeaderDisplayed(true);

            // add to collection
            _listPlots.Add(plot);

            // add to controls
            this.panelPlots.Controls.Add(plot);

            // resize
            this.SizePlots();
        }

        private void DerivedMeasChanged(List<DerivedMeasurement> dmList, enMeasLocChangeType changeType)
        {
            // Each plot gets the same list and change type. The cast relies on the plots added
            // here being ModalPlot_Phase.
            foreach (ModalPlot_Base plot in _listPlots)
            {
                ((ModalPlot_Phase)plot).DerivedMeasChanged(dmList, changeType);
            }
        }

        public override void Cleanup()
        {
            // The handler is removed first so the singleton stops referencing this control.
            // Deactivate then closes any open popup, which runs its closing handler.
            QUAVIREX.Modal.Structs.MeasLocChangeManager.Instance.DerivedMeasChangedEvent -= DerivedMeasChanged;
            this.Deactivate();
            base.Cleanup();
        }

        protected override void buttonPlotOptions_Click(object sender, EventArgs e)
        {
            {
                // UpdateDisplay must have run so that at least one plot exists; on an empty panel
                // this index throws.
                Control ctrl = this.panelPlots.Controls[0];
                _phasePlot = ctrl as ModalPlot_Phase;

                _plotOptionsPopup = new ModalPlotOptions();
                _plotOptionsPopup.Initialize(false, 0, _phasePlot.ShowAlignedData, false, false);

                _plotOptionsPopup.FormClosing += new FormClosingEventHandler(PlotOptionsPopup_FormClosing);
                _plotOptionsPopup.ShowAlignedChanged += PlotOptionsPopup_ShowAlignedChanged;

                // Show(this) makes the popup owned by this control but not modal. The location is
                // set afterwards to align the popup with the parent form's right edge; for
                // example, with Right 1200 and a popup width of 300, x is 900.
                _plotOptionsPopup.Show(this);

                _plotOptionsPopup.Location = new Point(this.ParentForm.Right - (_plotOptionsPopup.Width), this.ParentForm.Top + _plotOptionsPopup.Height);
            }
        }

        private void PlotOptionsPopup_ShowAlignedChanged(object sender, bool aligned)
        {
            aligned = false;
        }

        private void PlotOptionsPopup_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Detaching both handlers and clearing the field means the next Deactivate finds
            // nothing to close.
            _plotOptionsPopup.FormClosing -= new FormClosingEventHandler(PlotOptionsPopup_FormClosing);
            _plotOptionsPopup.ShowAlignedChanged -= PlotOptionsPopup_ShowAlignedChanged;
            _plotOptionsPopup = null;
        }

        public void Deactivate()
        {
            // With no popup, or an already disposed one, Deactivate does nothing.
            if (_plotOptionsPopup != null && !_plotOptionsPopup.IsDisposed)
            {
                _plotOptionsPopup.Close();
            }
        }
    }
}
