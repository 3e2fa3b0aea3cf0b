/*
 * Hosts seven analysis panes in a tabbed document view. Each pane is built once in the constructor
 * and handed to the view on demand through QueryControl. LoadProject stores the project, shows the
 * coherence map document only when the input mode is not Rover, and pushes the project to every
 * pane. Activation events refresh the newly active pane and call
 * ModalDisplacement.ProcessChangedMeasurementLocations when focus moves into or out of the video
 * or coherence map panes. _project and _currentControl are shared by all handlers. ChangingContext
 * saves and deactivates before saving the project, and Cleanup releases each pane.
 */
using QUAVIREX.Modal.Structs;
using LorraRex;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Linq;

namespace ModalAnalysis
{
    public partial class AnalysisContainer : UserControl
    {
        /// <summary>
        /// Project last given to LoadProject. It stays null until then, and the handlers pass it to
        /// the panes as it is.
        /// </summary>
        private ModalProjectStruct _project;
        private QUAVIREX_log _logger;

        #region Analysis UI Control Objects

        /// <summary>
        /// Pane of the most recently activated document. It is null before the first activation and
        /// also whenever the active document's control is not an IAnalysisPane.
        /// </summary>
        IAnalysisPane _currentControl;

        Analysis_Video _analysis_video;
        Analysis_Waveform _analysis_waveform;
        Analysis_Spectrum _analysis_spectrum;
        Analysis_FRF _analysis_frf;
        Analysis_Phase _analysis_phase;
        Analysis_Coherence _analysis_coherence;
        Analysis_CoherenceMap _analysis_coherenceMap;

        #endregion // Analysis UI Control Objects

        /// <summary>
        /// Each pane is created once here and reused, so reopening a document shows the same
        /// instance with its state kept. The video and coherence map panes receive parentForm, and
        /// the coherence map pane also receives this container.
        /// </summary>
        public AnalysisContainer(QUAVIREX_log logger, Form parentForm)
        {
            InitializeComponent();

            _logger = logger;

            _analysis_video = new Analysis_Video(parentForm);
            _analysis_waveform = new Analysis_Waveform(_logger, false);
            _analysis_spectrum = new Analysis_Spectrum(_logger);
            _analysis_frf = new Analysis_FRF(_logger, false);
            _analysis_phase = new Analysis_Phase(_logger);
            _analysis_coherence = new Analysis_Coherence(_logger, false);
            _analysis_coherenceMap = new Analysis_CoherenceMap(parentForm, this);
        }

        // This query control event should be used to initialize the default workspace layout.
        private void tabbedView1_QueryControl(object sender, DevExpress.XtraBars.Docking2010.Views.QueryControlEventArgs e)
        {
            // Documents are matched by reference against the designer fields, so each document
            // gets its prebuilt pane.
            if (e.Document == this.analysis_VideoDocument)
            {
                e.Control = _analysis_video;
            }
            else if (e.Document == this.analysis_WaveformDocument)
            {
                e.Control = _analysis_waveform;
            }
            else if (e.Document == this.analysis_SpectrumDocument)
            {
                e.Control = _analysis_spectrum;
            }
            else if (e.Document == this.analysis_FRFDocument)
            {
                e.Control = _analysis_frf;
            }
            else if (e.Document == this.analysis_PhaseDocument)
            {
                e.Control = _analysis_phase;
            }
            else if (e.Document == this.analysis_CoherenceDocument)
            {
                e.Control = _analysis_coherence;
            }
            else if (e.Document == this.analysis_CoherenceMapDocument)
            {
                e.Control = _analysis_coherenceMap;
            }
            else if (e.Control == null)
            {
                // A document that matches none of the fields and has no control gets an empty
                // Control, so the view still has something to host.
                e.Control = new Control();
            }
        }

        public void LoadProject(ModalProjectStruct project)
        {
            // When the same project is loaded again, only the video frequency list and the
            // coherence map display are refreshed. The other panes and the document list are left
            // untouched.
            if (_project == project)
            {
                _analysis_video.PopulateFrequencyList();
                _analysis_coherenceMap.UpdateDisplay(project);
                return;
            }

            _project = project;

            // Rover mode hides the coherence map document, and every other mode restores it. The
            // Contains checks keep the document from being removed when it is absent or added
            // twice.
            if (_project.InputMode == InputMode.Rover)
            {
                if (this.tabbedView1.Documents.Contains(this.analysis_CoherenceMapDocument))
                {
                    this.tabbedView1.Documents.Remove(this.analysis_CoherenceMapDocument);
                }
            }
            else // Apex or single point
            {
                // Add the coherence map pane if it isn't already shown.
                if (!this.tabbedView1.Documents.Contains(this.analysis_CoherenceMapDocument))
                {
                    this.tabbedView1.Documents.Add(this.analysis_CoherenceMapDocument);
                }
            }

            // The other panes are updated first and the coherence map loads its preferences. The
            // video pane is activated and updated last.
            _analysis_waveform.UpdateDisplay(_project);
            _analysis_spectrum.UpdateDisplay(_project);
            _analysis_frf.UpdateDisplay(_project);
            _analysis_coherence.UpdateDisplay(_project);
            _analysis_phase.UpdateDisplay(_project);
            _analysis_coherenceMap.LoadPreferences(_project);

            // For some reason, the analysis_video tab doesn't ever get set as active.
            // As a result, PopulateFrequencyList isn't called, which results in the Process button being greyed out.
            // So, explicitly set the analysis_video tab to active after all the others are done.
            tabbedView1.ActivateDocument(_analysis_video);
            _analysis_video.UpdateDisplay(_project);
        }

        public void SettingsChanged()
        {
            // Each plot of these five panes is told that the unit preferences changed. The video
            // and coherence map panes are not included.
            _analysis_waveform.GetPlotList().ForEach(x => x.UnitPreferencesChanged());
            _analysis_spectrum.GetPlotList().ForEach(x => x.UnitPreferencesChanged());
            _analysis_frf.GetPlotList().ForEach(x => x.UnitPreferencesChanged());
            _analysis_coherence.GetPlotList().ForEach(x => x.UnitPreferencesChanged());
            _analysis_phase.GetPlotList().ForEach(x => x.UnitPreferencesChanged());
        }

        private void DocumentManager1_DocumentActivate(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e)
        {
            // A null document returns early and leaves _currentControl unchanged.
            if (e.Document == null)
            {
                return;
            }

            // The first test catches leaving the video or coherence map pane, and the second
            // catches entering one. Moving straight from video to coherence map passes both tests,
            // so the call runs twice.
            if ((_currentControl is Analysis_Video && e.Document.Control is Analysis_Video == false) ||
                (_currentControl is Analysis_CoherenceMap && e.Document.Control is Analysis_CoherenceMap == false))
            {
                ModalDisplacement.ProcessChangedMeasurementLocations(_project);
            }
            if ((_currentControl is Analysis_Video == false && e.Document.Control is Analysis_Video) ||
                (_currentControl is Analysis_CoherenceMap == false && e.Document.Control is Analysis_CoherenceMap))
            {
                ModalDisplacement.ProcessChangedMeasurementLocations(_project);
            }

            // The as cast gives null for a control that is not an IAnalysisPane, and the null
            // check below then skips the update.
            _currentControl = e.Document.Control as IAnalysisPane;

            if (_currentControl != null) // Might be null at startup
            {
                _currentControl.UpdateDisplay(_project);
            }
        }

        #region Public Methods

        public IAnalysisPane CurrentControl => _currentControl;

        public void ProcessChangedMeasurementLocations()
        {
            ModalDisplacement.ProcessChangedMeasurementLocations(_project);
        }
        #endregion // Public Methods

        /// <summary>
        /// This only seeds _currentControl when no pane has been activated yet, so the first pane
        /// shown at startup gets its display update. Later shown events are ignored here because
        /// DocumentManager1_DocumentActivate handles them.
        /// </summary>
        private void tabbedView1_ControlShown(object sender, DevExpress.XtraBars.Docking2010.Views.DeferredControlLoadEventArgs e)
        {
            if (_currentControl == null)
            {
                _currentControl = e.Document.Control as IAnalysisPane;

                if (_currentControl != null) // Might be null at startup
                {
                    _currentControl.UpdateDisplay(_project);
                }
            }
        }

        /// <summary>
        /// Playback is stopped and the recording file closed before the coherence map preferences
        /// are saved. The five plot panes are deactivated next, and the project is saved last with
        /// this container as the argument.
        /// </summary>
        public void ChangingContext()
        {
            // Make sure anything we need to save gets saved
            this._analysis_video.ShutDownPlayback();
            this._analysis_video.CloseRecordingFile();
            _analysis_coherenceMap.SavePreferences();

            // Remove any pointers to measurements to be tossed out
            _analysis_waveform.Deactivate();
            _analysis_spectrum.Deactivate();
            _analysis_frf.Deactivate();
            _analysis_coherence.Deactivate();
            _analysis_phase.Deactivate();

            _project.Save(this);
        }

        private void tabbedView1_DocumentDeactivated(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e)
        {
            // Documents are matched by ControlName against each pane's Name. The video pane saves
            // annotations instead of deactivating, and the coherence map document has no branch,
            // so deactivating it does nothing here.
            if (e.Document.ControlName == _analysis_video.Name)
            {
                _analysis_video.SaveAnnotations();
            }
            else if (e.Document.ControlName == _analysis_waveform.Name)
            {
                _analysis_waveform.Deactivate();
            }
            else if (e.Document.ControlName == _analysis_spectrum.Name)
            {
                _analysis_spectrum.Deactivate();
            }
            else if (e.Document.ControlName == _analysis_frf.Name)
            {
                _analysis_frf.Deactivate();
            }
            else if (e.Document.ControlName == _analysis_coherence.Name)
            {
                _analysis_coherence.Deactivate();
            }
            else if (e.Document.ControlName == _analysis_phase.Name)
            {
                _analysis_phase.Deactivate();
            }
        }

        #region Cleanup

        /// <summary>
        /// Calls Cleanup on all seven panes in turn. The container itself is not disposed here.
        /// </summary>
        public void Cleanup()
        {
            this._analysis_video.Cleanup();
            this._analysis_waveform.Cleanup();
            this._analysis_spectrum.Cleanup();
            this._analysis_frf.Cleanup();
            this._analysis_coherence.Cleanup();
            this._analysis_phase.Cleanup();
            this._analysis_coherenceMap.Cleanup();
        }

        /// <summary>
        /// Forwards the request to the video pane only.
        /// </summary>
        public void OnMeasLocSettingsRequest()
        {
            this._analysis_video.OnMeasLocSettingsRequest();
        }

        #endregion // Cleanup
    }
}
