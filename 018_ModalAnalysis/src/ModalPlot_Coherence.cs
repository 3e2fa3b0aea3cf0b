/*
 * Draws coherence curves against frequency for the derived measurements chosen in a selector
 * docked beside the plot. The selector's callback compares the new choice with the traces already
 * on screen. It removes traces that are no longer chosen and fetches only the newly chosen ones
 * from the project. That data is either stored results or, while acquiring, coherence over the
 * data gathered so far. Each trace takes a colour from the measurement's position in the project's
 * list. The list of displayed measurements is the shared state: unit changes redraw from it and
 * measurement-location changes empty it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using System.Drawing;
using QUAVIREX.Shared.Controls;

using QUAVIREX.Modal.Structs;

namespace ModalAnalysis
{
    public class ModalPlot_Coherence : ModalPlot_Base
    {
        /// <summary>
        /// Measurements whose traces are on the plot now; OnDerivedMeasSelected compares against
        /// it, UnitPreferencesChanged redraws from it and MeasLocChanged empties it.
        /// </summary>
        private List<DerivedMeasurement> _listDisplayedDerivedMeasurements;
        private DerivedMeasurementSelector _dms;
        private bool _showAligned;

        /// <summary>
        /// The coherence of the derived measurements picked in its selector; while acquiring, of
        /// the one picked over the samples so far.
        /// </summary>
        public ModalPlot_Coherence(LorraRex.QUAVIREX_log logger, ChangePlotStateDelegate cpsd, ModalProjectStruct project, bool acquire = false)
            : base(logger, cpsd, project, acquire)
        {
            InitializeComponent();

            _listDisplayedDerivedMeasurements = new List<DerivedMeasurement>();

            // Every change of choice in the selector arrives through OnDerivedMeasSelected; the
            // second argument is true only outside acquisition.
            _dms = new DerivedMeasurementSelector(OnDerivedMeasSelected, !acquire);
            SetupPlot(QUAVIREX.Shared.Controls.Properties.Resources.Frequency, new[] { "Freq", "Coh" }, OvlyCursorNotificationCatcher, _dms);

            // A second overlay in the right pane that reacts only to data updates; its handler
            // always hides it and gives it a single blank line.
            _ovlyCohVals = new MeasurementOverlay("cohVals");
            _ovlyCohVals.SetText(1, " ");
            _ovlyCohVals.NotifyCallback = OvlyCohValsNotificationCatcher;
            _ovlyCohVals.NotifyFilter = MeasurementOverlay.OverlayUpdates.Data;
            _plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlyCohVals);
            // Filled from the project only after the plot and both overlays are set up.
            _dms.Populate(project);
        }

        #region DerivedMeasurements display
        /// <summary>
        /// Brings the plot in line with the selector's full current choice. Example: A and B are
        /// shown and B and C are chosen. A is deselected and its trace removed, and B is already
        /// shown, so it is struck from the incoming list. Only C is fetched and drawn. The caller's
        /// list is changed in place.
        /// </summary>
        private void OnDerivedMeasSelected(List<DerivedMeasurement> listDerivedMeasurements)
        {
            List<DerivedMeasurement> listDeselected = new List<DerivedMeasurement>();
            List<DerivedMeasurement> listSelected = new List<DerivedMeasurement>();
            // The spinner goes on here and off only at the end, so the removals and the fetch both
            // run under it.
            AppControl.Instance.NotifyEnableSpinner(true, "ModalPlot_Coherence.OnDerivedMeasSelected");

            // Determine which DMs to remove
            foreach (var dm in _listDisplayedDerivedMeasurements)
            {
                var bFound = false;
                foreach (var dmTmp in listDerivedMeasurements)
                {
                    // Matching is by Id, so a different instance of a measurement that is already
                    // shown still counts as shown.
                    if (dm.Id.Equals(dmTmp.Id))
                    {
                        bFound = true;
                        break;
                    }
                }

                if (!bFound)
                {
                    listDeselected.Add(dm);
                }
                else
                {
                    listSelected.Add(dm);
                }
            }

            // Remove deselected DMs
            if (listDeselected.Count > 0)
            {
                foreach (var dm in listDeselected)
                {
                    _listDisplayedDerivedMeasurements.Remove(dm);
                    // Outside acquisition only this measurement's trace is removed, by name; while
                    // acquiring, the whole plot is cleared instead.
                    if (!_acquire)
                    {
                        _plot.RemoveData(dm.Name);
                    }
                    else
                    {
                        ClearData();
                    }

                }
            }

            if (listSelected.Count > 0)
            {
                foreach (var dm in listSelected)
                {
                    // Measurements already on screen are taken out of the incoming list so they
                    // are not fetched and drawn a second time.
                    listDerivedMeasurements.Remove(dm);
                }
            }

            // Add all remaining selected DMs
            listDerivedMeasurements.ForEach(x => _listDisplayedDerivedMeasurements.Add(x));

            // After the removals above, only the newly chosen measurements reach the fetch.
            RetrieveAndAddData(listDerivedMeasurements);
            AppControl.Instance.NotifyEnableSpinner(false, "ModalPlot_Coherence.OnDerivedMeasSelected");
        }
        #endregion

        #region DerivedMeasurements changes
        public bool ShowAlignedData
        {
            get { return _showAligned; }
        }

        /// <summary>
        /// Fetches and draws each listed measurement in order. Outside acquisition the project
        /// supplies stored coherence, using the aligned flag. While acquiring it supplies coherence
        /// from GetCoherence_Acquire.
        /// </summary>
        private void RetrieveAndAddData(List<DerivedMeasurement> listDerivedMeasurements)
        {
            _plot.YAxis.TrueRange(false);

            double[] arCoherence;
            double deltaFreq;

            foreach (var dm in listDerivedMeasurements)
            {
                if (!_acquire)
                {
                    (arCoherence, deltaFreq) = _project.GetCoherence(dm, _showAligned);
                }
                else
                {
                    // When the project has stored data but this measurement's data is missing, the
                    // no-data message is shown and the method returns, so measurements later in
                    // the list are not drawn.
                    if (_project.HasStoredData && CheckForMissingMeasData(dm))
                    {
                        EnableNoDataMsg(true);
                        return;
                    }
                    else
                    {
                        EnableNoDataMsg(false);
                    }

                    (arCoherence, deltaFreq) = _project.GetCoherence_Acquire(dm);
                }

                // A null result draws nothing and leaves the no-data message as it was; otherwise
                // the values are narrowed to float for the plot.
                if (arCoherence != null)
                {
                    float[] arFloat = new float[arCoherence.Length];

                    for (int i = 0; i < arCoherence.Length; ++i)
                    {
                        arFloat[i] = (float)arCoherence[i];
                    }

                    AddData(arFloat, (float)deltaFreq, dm);
                }
            }
        }
        /// <summary>
        /// Hands the whole array, its length and deltaFreq to Data1Num, with 0 as the last
        /// argument. The trace colour is the measurement's index in the project's list modulo the
        /// palette size: index 9 with 8 colours gives colour 1. With no Id match the colour stays
        /// Color.Empty; with several matches the last one wins.
        /// </summary>
        private void AddData(float[] arPhase, float deltaFreq, DerivedMeasurement dm)
        {
            Data1Num data = new Data1Num();
            data.Populate(arPhase.Length, arPhase, deltaFreq, 0);
            Color traceColor = Color.Empty;

            var derivedMeasurements = _project.GetDerivedMeasurements();
            for (var i = 0; i < derivedMeasurements.Count; i++)
            {
                if (derivedMeasurements[i].Id.Equals(dm.Id))
                {
                    traceColor = GetDerivedMeasurementTraceColors()[i % GetDerivedMeasurementTraceColors().Count];
                }
            }
            _plot.AddData(data, null, dm.Name, string.Empty, traceColor, false, true);
            _plot.YAxisLabel = "Coherence";
        }
        #endregion

        #region Image save

        public Bitmap GetBitmap()
        {
            return _plot.GetPlotBitmap();
        }
        #endregion

        #region Overlay handler(s)

        /// <summary>
        /// Builds the cursor readout. On a cursor notification with a position it gives two lines:
        /// the coordinate names joined by " / ", and under them the matching values led by _PAD.
        /// For two dimensions named Freq and Coh this is "Freq / Coh" over the padded "x / y"
        /// values. With no position it gives no lines, and any other notification hides the
        /// overlay.
        /// </summary>
        protected virtual bool OvlyCursorNotificationCatcher(object oSender, MeasurementOverlay.OverlayUpdates type, object oInfo, out int lines, out string[] text, out bool hide)
        {
            hide = false;

            if (oInfo is NotifyInfoCursor)
            {
                string[] strCursInfo = new string[2];

                _plot.GetAxisCursInfoFormat(PlotAxis.X, out strCursInfo[0]);
                _plot.GetAxisCursInfoFormat(PlotAxis.Y1, out strCursInfo[1]);

                string[] strCoordNames = new string[3] { string.Empty, string.Empty, string.Empty };
                object[] coord = new object[3];
                string[] strCoords = new string[3] { string.Empty, string.Empty, string.Empty };
                _plot.GetCoordinateNames(out strCoordNames);
                _plot.GetCursorTransf(out coord[0], out coord[1], out coord[2]);

                lines = 0;

                // Cursor position
                lines = 0;
                // Two lines are reserved only when the cursor has a position; otherwise text is an
                // empty array and the loop below is skipped.
                if (coord[0] != null)
                {
                    _plot.GetCoordinateStrings(coord, out strCoords);
                    lines = lines + 2;
                }

                text = new string[lines];

                // Cursor position                
                int j = 0;
                if (coord[0] != null)
                {
                    for (int i = 0; i < _plot.Dimensions; i++)
                    {
                        // Each entry starts as null, and adding a string to null in C# yields that
                        // string, so the lines need no setup.
                        if (i == 0)
                            text[j + 1] = text[j + 1] + _PAD;
                        if (i > 0)
                        {
                            text[j] = text[j] + " / ";
                            text[j + 1] = text[j + 1] + " / ";
                        }
                        text[j] = text[j] + strCoordNames[i];
                        text[j + 1] = text[j + 1] + strCoords[i];
                    }
                    j = j + 2;
                }
            }
            else
            {
                lines = 0;
                lines = 1;
                text = new string[] { " " };
                hide = true;
            }

            return true;
        }

        /// <summary>
        /// Ignores its input and always returns one blank line with the overlay hidden.
        /// </summary>
        protected virtual bool OvlyCohValsNotificationCatcher(object oSender, MeasurementOverlay.OverlayUpdates type, object oInfo, out int lines, out string[] text, out bool hide)
        {
            hide = false;
            lines = 0;
            lines = 1;
            text = new string[] { " " };
            hide = true;

            return true;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Clears the plot and the displayed list before the selector is told of the new location.
        /// While acquiring, if acquisition is not complete and nothing is selected, the first of
        /// the project's measurements is selected in the selector and added to the local copy of
        /// the selection.
        /// </summary>
        public override void MeasLocChanged()
        {
            ClearData();
            _listDisplayedDerivedMeasurements.Clear();

            _dms.MeasLocChanged();

            var listSelectedMeasurements = _dms.GetSelectedDerivedMeasurements();
            if (_acquire & !_project.AcquisitionComplete && listSelectedMeasurements.Count <= 0)
            {
                var listAvailable = _project.GetDerivedMeasurements();
                if (listAvailable.Count > 0)
                {
                    _dms.SelectDerivedMeas(listAvailable.First());
                    listSelectedMeasurements.Add(listAvailable.First());
                }
            }
        }
        /// <summary>
        /// The selector takes in the added or removed measurements first; the plot is redrawn only
        /// if it reports a change, and then its whole current selection goes through the comparison
        /// above.
        /// </summary>
        public void DerivedMeasChanged(List<DerivedMeasurement> listDerivedMeasurements, enMeasLocChangeType changeType)
        {
            bool bupd = _dms.DerivedMeasChanged(listDerivedMeasurements, changeType);
            if (bupd)
            {
                var listSelectedDerivedMeasurements = _dms.GetSelectedDerivedMeasurements();

                OnDerivedMeasSelected(listSelectedDerivedMeasurements);
            }
        }

        /// <summary>
        /// Clears every trace and fetches each displayed measurement again from the project, so
        /// they are drawn under the new preferences.
        /// </summary>
        public override void UnitPreferencesChanged()
        {
            _plot.ClearData(true);
            RetrieveAndAddData(_listDisplayedDerivedMeasurements);
        }

        /// <summary>
        /// The title and file name are built from the project's file name without its extension, or
        /// "NA" with no project, plus "Coherence". Any exception is swallowed, so a failed save
        /// shows nothing.
        /// </summary>
        protected override void ContextMenu_OnSaveImage(object sender, EventArgs args)
        {
            try
            {
                var testName = "NA";
                var msName = "Coherence";
                if (_project != null)
                {
                    testName = System.IO.Path.GetFileNameWithoutExtension(_project.FileName) ?? "";
                }

                var saveAsString = $"{testName} - {msName}";
                System.Drawing.Bitmap bitmap = SaveImageHelper.AddTitleToImage(GetBasePlot(), testName, msName);
                SavePlot(bitmap, saveAsString);
            }
            catch (Exception)
            {
                //Suppress
            }
        }

        /// <summary>
        /// Gives the image the same title as the save and puts it on the clipboard; any exception
        /// is likewise swallowed.
        /// </summary>
        protected override void ContextMenu_OnCopyImage(object sender, EventArgs args)
        {
            try
            {
                var testName = "NA";
                var msName = "Coherence";
                if (_project != null)
                {
                    testName = System.IO.Path.GetFileNameWithoutExtension(_project.FileName) ?? "";
                }
                var bitmap = SaveImageHelper.AddTitleToImage(GetBasePlot(), testName, msName);
                Clipboard.SetImage(bitmap);
            }
            catch (Exception)
            {
                //Suppress
            }
        }

        #endregion


        #region Overrides

        /// <summary>
        /// Saves the splitter position to the app settings. It is skipped while _inUpdate is set
        /// and when the position has not changed. InitSplitterDistance reads the value back.
        /// </summary>
        protected override void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // store splitter position within the current "window"-type configuration
            var appSettingsModal = MainModalForm.GetAppSettingsModal();
            if (!_inUpdate && appSettingsModal.PlotCoherenceSelectorSplit != e.SplitX)
                appSettingsModal.PlotCoherenceSelectorSplit = e.SplitX;

        }

        /// <summary>
        /// Restores the position stored by splitContainer1_SplitterMoved.
        /// </summary>
        public override void InitSplitterDistance()
        {
            AppSettingsModal appSettingsModal = MainModalForm.GetAppSettingsModal();
            this.SplitterDistance = appSettingsModal.PlotCoherenceSelectorSplit;
        }

        #endregion



        #region Windows Form Designer generated code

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
            // The base class is disposed every time, after this control's own components.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
        #endregion

    }

}
