/*
 * Shows spectrum plots for a modal project, using the same rebuild and add pattern as the phase
 * view but with ModalPlot_Spec. Its options popup is seeded with the project's number of averages
 * and the first plot's current sample. The popup's aligned and sample events write back to that
 * plot. The constructor hides and disables the options button, and Cleanup closes any open popup
 * before base cleanup.
 */
using System;
using System.Windows.Forms;
using QUAVIREX.Common.FFT;
using QUAVIREX.Modal.Structs;

using MathNet.Numerics.Statistics;
using System.Drawing;
using DevExpress.XtraEditors;
using NationalInstruments.DAQmx;

namespace ModalAnalysis
{
    public partial class Analysis_Spectrum : Analysis_Base
    {
        /// <summary>
        /// Holds the open options popup, or null after the popup's closing handler runs.
        /// </summary>
        private ModalPlotOptions _plotOptionsPopup;
        /// <summary>
        /// Holds the plot that popup edits, captured as the panel's first control when the popup
        /// opened.
        /// </summary>
        private ModalPlot_Spec _specPlot;

        public Analysis_Spectrum(LorraRex.QUAVIREX_log logger) : base(logger, false)
        {
            InitializeComponent();
 
            // While the button stays hidden and disabled, clicking it cannot open the options
            // popup.
            this.buttonPlotOptions.Visible = false;
            this.buttonPlotOptions.Enabled = false;
        }

        public override void UpdateDisplay(ModalProjectStruct project)
        {
            // Uses a reference comparison. A new project clears every plot and starts with a
            // single header-less plot.
            if (_project != project)
            {
                _project = project;

                // clear the cache
                _listPlots.Clear();

                // remove all controls
                this.panelPlots.Controls.Clear();

                // always add at least one plot
                ModalPlot_Spec plot = new ModalPlot_Spec(_logger, _cpsd, _project);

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
            // When adding the second plot, the first plot's header is turned on, so both plots
            // show headers.
            if (_listPlots.Count == 1)
            {
                _listPlots[0].HeaderDisplayed(true);
            }

            ModalPlot_Spec plot = new ModalPlot_Spec(_logger, _cpsd, _project);

            plot.HeaderDisplayed(true);

            // add to collection
            _listPlots.Add(plot);

            // add to controls
            this.panelPlots.Controls.Add(plot);

            // resize
            this.SizePlots();
        }

        protected override void buttonPlotOptions_Click(object sender, EventArgs e)
        {
            {
                // Requires UpdateDisplay to have set _project; the averages count comes from the
                // template's acquisition configuration.
                int spectraAveraged = _project.ModalTemplate.DataAcquisitionConfiguration.NumberOfAverages;

                // At least one plot must exist, or this index throws.
                Control ctrl = this.panelPlots.Controls[0];
                _specPlot = ctrl as ModalPlot_Spec;

                _plotOptionsPopup = new ModalPlotOptions();
                _plotOptionsPopup.Initialize(false, spectraAveraged, _specPlot.ShowAlignedData, false, false);

                _plotOptionsPopup.FormClosing += new FormClosingEventHandler(PlotOptionsPopup_FormClosing);
                _plotOptionsPopup.ShowAlignedChanged += PlotOptionsPopup_ShowAlignedChanged;
                _plotOptionsPopup.SampleSelected += PlotOptionsPopup_SampleSelected;
                // The sample is selected before Show so the popup opens on the plot's current
                // sample.
                _plotOptionsPopup.SelectSample(_specPlot.CurrentSample);
                _plotOptionsPopup.Show(this);

                _plotOptionsPopup.Location = new Point(this.ParentForm.Right - (_plotOptionsPopup.Width), this.ParentForm.Top + _plotOptionsPopup.Height);
            }
        }

        private void PlotOptionsPopup_ShowAlignedChanged(object sender, bool isChecked)
        {
            // Changes apply to the plot captured at open time, not to plots added later.
            _specPlot.ShowAlignedData = isChecked;
        }

        private void PlotOptionsPopup_SampleSelected(object sender, int sample)
        {
            // Sets the chosen sample on the captured plot.
            _specPlot.CurrentSample = sample;
        }

        private void PlotOptionsPopup_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Detaching handlers and clearing the field lets Deactivate see that no popup is open.
            _plotOptionsPopup.FormClosing -= new FormClosingEventHandler(PlotOptionsPopup_FormClosing);
            _plotOptionsPopup.SampleSelected -= PlotOptionsPopup_SampleSelected;
            _plotOptionsPopup = null;
        }


        public void Deactivate()
        {
            // When no popup is open, or it is disposed, nothing happens.
            if (_plotOptionsPopup != null && !_plotOptionsPopup.IsDisposed)
            {
                _plotOptionsPopup.Close();
            }
        }

        public override void Cleanup()
        {
            // The popup is closed first so its closing handler runs before base cleanup.
            this.Deactivate();
            base.Cleanup();
        }
    }
}
