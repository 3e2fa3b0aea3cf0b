using QUAVIREX.Modal.Structs;
using LorraRex;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ModalAnalysis
{
    /// <summary>
    /// Waveform pane: the Analyze tab and the Acquire pane's live waveform. Only the first plot
    /// drives the options popup (aligned data, raw DAQ data with its sync signal, the sample shown).
    /// </summary>
    public class Analysis_Waveform : Analysis_Base
    {
        #region DECLARE_PRIVATE_DATA
        private ModalPlotOptions _plotOptionsPopup;

        private ModalPlot_Wfrm _wfrmPlot;
        #endregion

        /// <summary>
        /// Raised by a plot, as its sender, when the measurements it shows change.
        /// </summary>
        public event EventHandler MeasurementSelectionChanged;

        #region PUBLIC_CONSTRUCTION
        public Analysis_Waveform(QUAVIREX_log logger, bool acquire) : base(logger, acquire)
        {
            InitializeComponent();

            buttonPlotOptions.Visible = true;
            buttonPlotOptions.Enabled = true;
        }
        #endregion

        #region PUBLIC_METHODS
        /// <summary>
        /// Rebuilds for another project; while acquiring on every call, as the other live plots do.
        /// </summary>
        public override void UpdateDisplay(ModalProjectStruct project)
        {
            if ((_project != project) || _acquire)
            {
                _project = project;

                _listPlots.Clear();
                panelPlots.Controls.Clear();

                AddPlot(false);
            }
        }

        public void Deactivate()
        {
            if (_plotOptionsPopup != null && !_plotOptionsPopup.IsDisposed)
            {
                _plotOptionsPopup.Close();
            }
        }

        public override void Cleanup()
        {
            Deactivate();
            base.Cleanup();
        }
        #endregion

        #region BUTTON_EVENT_HANDLERS
        protected override void buttonAddPlot_Click(object sender, EventArgs e)
        {
            // The lone plot gets its header once a second plot is added.
            if (_listPlots.Count == 1)
            {
                _listPlots[0].HeaderDisplayed(true);
            }

            AddPlot(true);
        }

        protected override void buttonPlotOptions_Click(object sender, EventArgs e)
        {
            _wfrmPlot = panelPlots.Controls[0] as ModalPlot_Wfrm;

            // Samples are offered only once acquisition is over.
            int samples = _acquire ? 0 : _project.ModalTemplate.ModalDataContainer.Count;

            _plotOptionsPopup = new ModalPlotOptions();
            _plotOptionsPopup.Initialize(true, samples, _wfrmPlot.ShowAlignedData, _wfrmPlot.ShowRawDaqData, _wfrmPlot.ShowSyncSignal);

            _plotOptionsPopup.FormClosing += PlotOptionsPopup_FormClosing;
            _plotOptionsPopup.ShowAlignedChanged += PlotOptionsPopup_ShowAlignedChanged;
            _plotOptionsPopup.ShowRawDaqChanged += PlotOptionsPopup_ShowRawDaqChanged;
            _plotOptionsPopup.ShowSyncChanged += PlotOptionsPopup_ShowSyncChanged;
            _plotOptionsPopup.SampleSelected += PlotOptionsPopup_SampleSelected;
            _plotOptionsPopup.SelectSample(_wfrmPlot.CurrentSample);
            _plotOptionsPopup.Show(this);

            _plotOptionsPopup.Location = new Point(this.ParentForm.Right - _plotOptionsPopup.Width, this.ParentForm.Top + _plotOptionsPopup.Height);
        }
        #endregion

        #region PRIVATE_METHODS
        private void AddPlot(bool header)
        {
            ModalPlot_Wfrm plot = new ModalPlot_Wfrm(_logger, _cpsd, _project, _acquire);
            plot.HeaderDisplayed(header);
            plot.MeasurementSelectionChanged += (s, e) => MeasurementSelectionChanged?.Invoke(s, e);
            _listPlots.Add(plot);
            panelPlots.Controls.Add(plot);

            SizePlots();
        }

        private void PlotOptionsPopup_ShowAlignedChanged(object sender, bool isChecked)
        {
            _wfrmPlot.ShowAlignedData = isChecked;
        }

        private void PlotOptionsPopup_ShowRawDaqChanged(object sender, bool isChecked)
        {
            _wfrmPlot.ShowRawDaqData = isChecked;
        }

        private void PlotOptionsPopup_ShowSyncChanged(object sender, bool isChecked)
        {
            _wfrmPlot.ShowSyncSignal = isChecked;
        }

        private void PlotOptionsPopup_SampleSelected(object sender, int sample)
        {
            _wfrmPlot.CurrentSample = sample;
        }

        private void PlotOptionsPopup_FormClosing(object sender, FormClosingEventArgs e)
        {
            _plotOptionsPopup.FormClosing -= PlotOptionsPopup_FormClosing;
            _plotOptionsPopup = null;
        }

        private void InitializeComponent()
        {
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Analysis_Waveform";
        }
        #endregion
    }
}
