#region Using directives

using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
#endregion

namespace ModalAnalysis
{
    /// <summary>
    /// FRF panel: same display and diff logic as the spectrum panel, but for derived measurements,
    /// with an acquisition mode that plots instant and average traces.
    /// </summary>
    public class ModalPlot_FRF : ModalPlot_Base
    {
        #region Constructor

        /// <summary>
        /// The FRF magnitude of the derived measurements picked in its selector, in the project's
        /// dB preference; while acquiring, of the one picked, latest sample over the average.
        /// </summary>
        public ModalPlot_FRF(LorraRex.QUAVIREX_log logger, ChangePlotStateDelegate cpsd, ModalProjectStruct project, bool acquire = false)
            : base(logger, cpsd, project, acquire)
        {
            InitializeComponent();

            _listDisplayedDerivedMeasurements = new List<DerivedMeasurement>();
            _decibelMode = project.ShowFreqPlotsInDb;

            _dms = new DerivedMeasurementSelector(OnDerivedMeasSelected, !acquire);
            SetupPlot(QUAVIREX.Shared.Controls.Properties.Resources.Frequency, new[] { "Freq", "Mag" }, OvlyCursorNotificationCatcher, _dms);
            _dms.Populate(project);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Read-only here; nothing in this class writes _showAligned, so it keeps its default
        /// value.
        /// </summary>
        public bool ShowAlignedData
        {
            get { return _showAligned; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Applies a new derived selection as a diff. Only new entries are fetched, and entries
        /// already shown are removed from the caller's list.
        /// </summary>
        private void OnDerivedMeasSelected(List<DerivedMeasurement> listDerivedMeasurements)
        {

            List<DerivedMeasurement> listOld = new List<DerivedMeasurement>();
            List<DerivedMeasurement> listSame = new List<DerivedMeasurement>();

            // Enable spinner
            AppControl.Instance.NotifyEnableSpinner(true, "ModalPlot_FRF.OnDerivedMeasSelected");

            foreach (DerivedMeasurement measCur in _listDisplayedDerivedMeasurements)
            {
                bool bExists = false;
                foreach (DerivedMeasurement measNew in listDerivedMeasurements)
                {
                    if (measCur.Id.Equals(measNew.Id))
                    {
                        bExists = true;
                        break;
                    }
                }
                if (!bExists)
                    listOld.Add(measCur);
                else
                    listSame.Add(measCur);
            }

            // Remove the ones that are not selected
            if (listOld.Count > 0)
            {
                foreach (DerivedMeasurement measTemp in listOld)
                {
                    _listDisplayedDerivedMeasurements.Remove(measTemp);
                    // During acquisition the traces are named with _avg and _inst suffixes, so
                    // removing by the plain name would not find them and the whole plot is cleared
                    // instead. The surviving selections are not re-added, so only newly selected
                    // ones reappear.
                    if (!_acquire)
                        RemoveData(measTemp.Name);
                    else
                        ClearData();
                }
            }
            // don't need to keep this list
            if (listSame.Count > 0)
            {
                foreach (DerivedMeasurement measTemp in listSame)
                {
                    listDerivedMeasurements.Remove(measTemp);
                }
            }

            // Remember what we displayed
            listDerivedMeasurements.ForEach(x => _listDisplayedDerivedMeasurements.Add(x));

            // Retrieve and add data
            RetrieveAndAddData(listDerivedMeasurements);

            AppControl.Instance.NotifyEnableSpinner(false, "ModalPlot_FRF.OnDerivedMeasSelected");
        }

        private void RetrieveAndAddData(List<DerivedMeasurement> listDerivedMeasurements)
        {
            // Assume the data just found extends past zero and then need to update 
            //   the trace range appropriately
            _plot.YAxis.TrueRange(false);

            // Outside acquisition, magnitudes come from stored results. During acquisition, live
            // instant and average curves come from GetFRFMagnitude_Acquire.
            foreach (DerivedMeasurement measCur in listDerivedMeasurements)
            {
                //get out the frf and the unit type
                double[] frfInfo;
                double deltaFreq;
                string frfForm, strUnits;

                if (_acquire == false)
                {
                    (frfInfo, deltaFreq, frfForm, strUnits) = _project.GetFRFMagnitude(measCur, _decibelMode, _showAligned);
                    if (frfInfo != null)
                    {
                        EnableNoDataMsg(false);

                        AddData(DoubleToFloat(frfInfo), (float)deltaFreq, frfForm, strUnits, measCur);
                    }
                    else
                    {
                        //no data
                        EnableNoDataMsg(true);
                    };
                    
                }
                else
                {
                    // check to see if this is data that has been saved to disk (After _project.end() has been called)
                    if(_project.HasStoredData)
                    {
                        // Stored data with a missing measurement shows the no-data message and
                        // stops the whole loop, so later measurements in the list are not plotted.
                        if (CheckForMissingMeasData(measCur))
                        {                         
                            EnableNoDataMsg(true);
                            return;   // get outta here
                        }
                    }
                    EnableNoDataMsg(false);
                    
                    double[] frfInstant, frfAverage;
                    (frfInstant, frfAverage, deltaFreq, frfForm, strUnits) = _project.GetFRFMagnitude_Acquire(measCur, _decibelMode);
                    // With no instant curve nothing is drawn, and the no-data message stays
                    // hidden.
                    if (frfInstant != null)
                    {
                        // Convert from double[] to float[]
                        float[] instant = frfInstant != null ? DoubleToFloat(frfInstant) : null;
                        float[] average = frfAverage != null ? DoubleToFloat(frfAverage) : null;

                        AddData_Acquire(instant, average, (float)deltaFreq, frfForm, strUnits, measCur);
                    }
                }
            }
        }

        /// <summary>
        /// add a frf dataset to the plot
        /// </summary>
        /// <param name="arFRF"></param>
        /// <param name="deltaFreq"></param>
        /// <param name="frfForm"></param>
        /// <param name="strUnits"></param>
        /// <param name="dm"></param>
        private void AddData(float[] arFRF, float deltaFreq, string frfForm, string strUnits, DerivedMeasurement dm)
        {
            // Adds one stored FRF trace, coloured by this measurement's position in the project's
            // derived list.
            Data1Num data = new Data1Num();

            // Tossing out the 1st data point which is 0 Hz.  This way, the SigCursor VI won't crash
            //  Apparently, the SigCursor VI doesn't like 0 Hz, zero spacing, for 0 length, etc...
            data.Populate(arFRF.Length - 1, arFRF.Skip(1).ToArray(), deltaFreq, deltaFreq);

            // Find the trace color already assigned to these measurements
            Color colorFRF = Color.Empty;
            List<DerivedMeasurement> listDMs = _project.GetDerivedMeasurements();

            // The colour follows the index in the project list, not the selection, so a
            // measurement keeps its colour while others are toggled. If no Id matches, the trace
            // keeps Color.Empty.
            for (int i = 0; i < listDMs.Count; ++i)
            {
                if (listDMs[i].Id.Equals(dm.Id))
                {
                    // Modulo wraps the index. With 8 colours, index 9 uses colour 1.
                    colorFRF = GetDerivedMeasurementTraceColors()[i % GetDerivedMeasurementTraceColors().Count];
                }
            }


            _plot.AddData(data, null, dm.Name, "", colorFRF, false, true);

            // Save the unit info
            UpdateUnitStringInfoList(dm.Name, strUnits, frfForm);

            _plot.YAxisLabel = GetYAxisLabel();
        }

        /// <summary>
        /// Adds the live curves. The average is drawn first in gray, so the coloured instant trace
        /// is drawn on top of it. Instant must not be null; the average may be.
        /// </summary>
        private void AddData_Acquire(float[] instant, float[] average, float deltaFreq, string frfForm, string strUnits, DerivedMeasurement dm)
        {
            // Instant data
            Data1Num data = new Data1Num();

            // Tossing out the 1st data point which is 0 Hz.  This way, the SigCursor VI won't crash
            //  Apparently, the SigCursor VI doesn't like 0 Hz, zero spacing, for 0 length, etc...
            data.Populate(instant.Length - 1, instant.Skip(1).ToArray(), deltaFreq, deltaFreq);

            // Average data
            Data1Num dataAvg = new Data1Num();
            if (average != null)
            {
                // Tossing out the 1st data point which is 0 Hz.  This way, the SigCursor VI won't crash
                //  Apparently, the SigCursor VI doesn't like 0 Hz, zero spacing, for 0 length, etc...
                dataAvg.Populate(average.Length - 1, average.Skip(1).ToArray(), deltaFreq, deltaFreq);
            }

            // Find the trace color already assigned to these measurements
            Color colorFRF = Color.Empty;
            // Colour is picked the same way as in AddData, so a measurement's live and stored
            // traces share a colour.
            List<DerivedMeasurement> listDMs = _project.GetDerivedMeasurements();

            for (int i = 0; i < listDMs.Count; ++i)
            {
                if (listDMs[i].Id.Equals(dm.Id))
                {
                    colorFRF = GetDerivedMeasurementTraceColors()[i % GetDerivedMeasurementTraceColors().Count];
                }
            }

            // If we have data for the average, add it as a gray trace
            if (average != null)
                _plot.AddData(dataAvg, null, dm.Name + "_avg", "", Color.Gray, true, true);

            // Now add the instant data
            _plot.AddData(data, null, dm.Name + "_inst", "", colorFRF, false, true);

            // This sets in the base, but has to be set again...
            _plot.YAxisLabel = frfForm + " " + strUnits;
        }

        /// <summary>
        /// Returns the bare plot bitmap, without the title that the save and copy handlers add.
        /// </summary>
        public Bitmap GetBitmap()
        {
            return _plot.GetPlotBitmap();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Same overlay layout as the spectrum panel: a names line, then a values line indented by
        /// _PAD. Values are shown only when a cursor transform exists.
        /// </summary>
        protected virtual bool OvlyCursorNotificationCatcher(System.Object oSender, MeasurementOverlay.OverlayUpdates type, System.Object oInfo, out int lines, out string[] text, out bool hide)
        {
            hide = false;

            NotifyInfoCursor info = oInfo as NotifyInfoCursor;
            if (info != null)
            {
                // SET the cursor's cords in the overlay of the plot
                // data mins and maxs
                string[] strFormat = new string[2] { string.Empty, string.Empty };

                // get the cursor's cordinate formats
                _plot.GetAxisCursInfoFormat(PlotAxis.X, out strFormat[0]);
                _plot.GetAxisCursInfoFormat(PlotAxis.Y, out strFormat[1]);

                // get the xMin... from the currently selected data
                // get current axes' Units and Scales
                // get the current axes' names (they already have the Values formats applied to them)
                string[] strNames = new string[] { string.Empty, string.Empty, string.Empty };
                object[] oTransfs = new object[3];
                string[] strValues = new string[3] { string.Empty, string.Empty, string.Empty };

                _plot.GetCoordinateNames(out strNames);
                _plot.GetCursorTransf(out oTransfs[0], out oTransfs[1], out oTransfs[2]);

                // allocate memory for strings
                lines = 0;
                lines = 0;
                if (oTransfs[0] != null)
                {
                    _plot.GetCoordinateStrings(oTransfs, out strValues);
                    lines = lines + 2;    // this is not scaleable for at least the y axes.
                }
                text = new string[lines];

                // put the current strings together
                int i = 0;
                if (oTransfs[0] != null)
                {
                    // Assumes Dimensions is at most 3, the size of the names and values arrays.
                    for (int iDim = 0; iDim < _plot.Dimensions; iDim++)
                    {
                        if (iDim == 0) text[i + 1] += _PAD;
                        if (iDim > 0)
                        {
                            text[i] += " / ";
                            text[i + 1] += " / ";
                        }
                        text[i] += strNames[iDim];
                        text[i + 1] += strValues[iDim];
                    }
                    i = i + 2;
                }

                // The final line count comes from the returned array, not from the earlier
                // allocation.
                text = GetCursorOvlyText(info.set, text);
                lines = text.Length;
            }
            else
            {
                lines = 0;
                lines = 1;
                text = new String[] { " " };
                hide = true;
            }
            return true;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Resets the plot and the displayed list, then lets the selector rebuild its selection for
        /// the new locations.
        /// </summary>
        public override void MeasLocChanged()
        {
            ClearData();
            _listDisplayedDerivedMeasurements.Clear();

            _dms.MeasLocChanged();

            List<DerivedMeasurement> listNewMeasurements = _dms.GetSelectedDerivedMeasurements();

            // if this is acquire, there is no project, and the selection is empty, then
            //   choose the first derived measurement
            bool bNotInAcq = !_project.AcquisitionComplete;
            // The fallback selects the first derived measurement only while acquisition is still
            // running; nothing here plots it.
            if (_acquire & bNotInAcq && listNewMeasurements.Count <= 0)
            {
                List<DerivedMeasurement> listMeasurements = _project.GetDerivedMeasurements();
                if (listMeasurements.Count > 0)
                {
                    _dms.SelectDerivedMeas(listMeasurements.First<DerivedMeasurement>());
                    listNewMeasurements.Add(listMeasurements.First<DerivedMeasurement>());
                }
            }
        }

        /// <summary>
        /// Re-applies the selection only when the selector reports that it changed, which avoids
        /// rebuilding traces that have not changed.
        /// </summary>
        public void DerivedMeasChanged(List<DerivedMeasurement> listDerivedMeasurements, enMeasLocChangeType changeType)
        {
            if (_dms.DerivedMeasChanged(listDerivedMeasurements, changeType))
            {
                List<DerivedMeasurement> listMeasurements = _dms.GetSelectedDerivedMeasurements();

                OnDerivedMeasSelected(listMeasurements);
            }
        }

        /// <summary>
        /// The project's dB preference replaces any context-menu choice, then all displayed traces
        /// are fetched again.
        /// </summary>
        public override void UnitPreferencesChanged()
        {
            // Clear the plot
            ClearData();

            // Unit preference change may impact DB or not, so set the User preference here and then add the data back
            _decibelMode = _project.ShowFreqPlotsInDb;

            // Re-add the displayed data
            RetrieveAndAddData(_listDisplayedDerivedMeasurements);
        }

        /// <summary>
        /// Right-clicked on the plot window.  Pass to MainForm's handler unless we want to handle this ourselves.
        /// </summary>
        /// <param name="oSender"></param>
        /// <param name="rtClickPoint"></param>
        /// <param name="type"></param>
        /// <param name="mnuContextMenu"></param>
        protected override void _plot_RightClicked(object oSender, PointF rtClickPoint, QuavirexPlot.PlotClickType type, ref ContextMenuStrip mnuContextMenu)
        {
            FormContextMenu(oSender, rtClickPoint, type, ref mnuContextMenu);

            // Scale items only appear for plot-area clicks, separated from the base menu items.
            if (type == QuavirexPlot.PlotClickType.Plot)
            {
                if (mnuContextMenu.Items.Count > 0)
                    mnuContextMenu.Items.Add("-");

                // convert to Linear System
                ToolStripMenuItem mnuLinear = new ToolStripMenuItem("Linear", null, ConvertLinearOrDb);
                // convert to dB System
                ToolStripMenuItem mnuDb = new ToolStripMenuItem("Decibel", null, ConvertLinearOrDb);

                if (_decibelMode)
                {
                    mnuDb.Checked = true;
                    mnuLinear.Checked = false;
                }
                else
                {
                    mnuDb.Checked = false;
                    mnuLinear.Checked = true;
                }

                mnuContextMenu.Items.Add(mnuLinear);
                mnuContextMenu.Items.Add(mnuDb);
            }
        }

        /// <summary>
        /// Toggle handler matched by item text. A click on the already checked mode is ignored, so
        /// no refetch happens.
        /// </summary>
        private void ConvertLinearOrDb(object sender, EventArgs e)
        {
            ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
            if (tsmi == null)
                return;

            if (tsmi.Text == "Linear" && tsmi.Checked == false)
            {
                _decibelMode = false;
                tsmi.Checked = true;

                // check 'down' the parent tree of items...
                foreach (object item in tsmi.GetCurrentParent().Items)
                {
                    ToolStripMenuItem crnt_item = null;
                    if (item is ToolStripMenuItem)
                        crnt_item = item as ToolStripMenuItem;
                    if (crnt_item != null && crnt_item.Text == "Decibel")
                    {
                        crnt_item.Checked = false;
                    }
                }

                ClearData();
                RetrieveAndAddData(_listDisplayedDerivedMeasurements);
            }

            if (tsmi.Text == "Decibel" && tsmi.Checked == false)
            {
                _decibelMode = true;
                tsmi.Checked = true;

                // check 'down' the parent tree of items...
                foreach (object item in tsmi.GetCurrentParent().Items)
                {
                    ToolStripMenuItem crnt_item = null;
                    if (item is ToolStripMenuItem)
                        crnt_item = item as ToolStripMenuItem;
                    if (crnt_item != null && crnt_item.Text == "Linear")
                    {
                        crnt_item.Checked = false;
                    }
                }

                // Clearing first keeps rebuilt traces from sitting next to the old ones under the
                // same names.
                ClearData();
                RetrieveAndAddData(_listDisplayedDerivedMeasurements);
            }
        }

        /// <summary>
        /// Save uses "FRF" as the title and file-name suffix, with "NA" when there is no project.
        /// Errors are swallowed.
        /// </summary>
        protected override void ContextMenu_OnSaveImage(Object sender, EventArgs args)
        {
            try
            {
                string projName = "NA";
                string tabTitle = "FRF";

                if (_project != null)
                    projName = Path.GetFileNameWithoutExtension(_project.FileName) ?? "";

                string fileName = projName + " - " + tabTitle;

                Bitmap bmp = SaveImageHelper.AddTitleToImage(GetBasePlot(), projName, tabTitle);
                SavePlot(bmp, fileName);
            }
            catch (System.Exception)
            {

            }
        }

        protected override void ContextMenu_OnCopyImage(Object sender, EventArgs args)
        {
            try
            {
                string projName = "NA";
                string tabTitle = "FRF";

                if (_project != null)
                    projName = Path.GetFileNameWithoutExtension(_project.FileName) ?? "";

                // Clipboard failures are swallowed, so the user sees no error.
                Clipboard.SetImage(SaveImageHelper.AddTitleToImage(GetBasePlot(), projName, tabTitle));
            }
            catch (System.Exception)
            {
            }
        }

        protected override void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            AppSettingsModal settings = MainModalForm.GetAppSettingsModal();

            // Skipped while _inUpdate is set, so programmatic layout does not overwrite the stored
            // FRF splitter position.
            if (!_inUpdate && settings.PlotFrfSelectorSplit != e.SplitX)
                settings.PlotFrfSelectorSplit = e.SplitX;
        }

        public override void InitSplitterDistance()
        {
            AppSettingsModal settings = MainModalForm.GetAppSettingsModal();
            // Uses PlotFrfSelectorSplit, kept separate from the spectrum panel's splitter setting.
            SplitterDistance = settings.PlotFrfSelectorSplit;
        }
        #endregion

        #region Form Control Methods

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion

        #region Private Variables
        private System.ComponentModel.IContainer components;
        private List<DerivedMeasurement> _listDisplayedDerivedMeasurements;
        private DerivedMeasurementSelector _dms;
        private bool _decibelMode;
        private bool _showAligned;
        #endregion
    }
}
