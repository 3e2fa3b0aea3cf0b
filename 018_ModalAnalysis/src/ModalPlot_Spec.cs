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
    /// Spectrum panel: keeps the measurements currently plotted in _listDisplayedMeasurements and
    /// rebuilds their traces whenever the sample, alignment or dB/linear mode changes.
    /// </summary>
    public class ModalPlot_Spec : ModalPlot_Base
    {
        #region Constructor

        /// <summary>
        /// A spectrum of the measurements picked in its selector (several at once, one while
        /// acquiring), in the project's dB preference.
        /// </summary>
        public ModalPlot_Spec(LorraRex.QUAVIREX_log logger, ChangePlotStateDelegate cpsd, ModalProjectStruct project, bool acquire = false)
            : base(logger, cpsd, project, acquire)
        {
            InitializeComponent();

            _listDisplayedMeasurements = new List<MeasurementStruct>();
            _decibelMode = project.ShowFreqPlotsInDb;

            _mlc = new MeasurementSelector(OnMeasurmentSelected, !acquire);
            SetupPlot(QUAVIREX.Shared.Controls.Properties.Resources.Frequency, new[] { "Freq", "Amp" }, OvlyCursorNotificationCatcher, _mlc);
            _mlc.Populate(project);
        }
        #endregion

        #region Properties

        /// <summary>
        /// One-based sample number; RetrieveAndAddData passes CurrentSample - 1 to GetSpectrum, so
        /// sample 1 reads index 0.
        /// </summary>
        public int CurrentSample
        {
            get
            {
                return _currentSample;
            }
            set
            {
                // Setting the same value again does nothing, so the traces are not cleared and
                // rebuilt for no change.
                if (_currentSample != value)
                {
                    _currentSample = value;
                    // Clear before re-adding, otherwise the rebuilt traces would be added next to
                    // the old ones.
                    ClearData();
                    RetrieveAndAddData(_listDisplayedMeasurements);

                }
            }
        }

        public bool ShowAlignedData
        {
            get
            {
                return _showAligned;
            }
            set
            {
                // Unlike CurrentSample, every assignment clears and rebuilds the traces, even when
                // the value has not changed.
                _showAligned = value;
                ClearData();
                RetrieveAndAddData(_listDisplayedMeasurements);

            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Applies a new selection as a diff. Traces no longer selected are removed, and only newly
        /// selected ones are fetched. An empty list removes every trace. Note that the caller's
        /// list is changed: entries already shown are removed from it.
        /// </summary>
        private void OnMeasurmentSelected(List<MeasurementStruct> listMeasurements)
        {
            // Enable spinner
            AppControl.Instance.NotifyEnableSpinner(true, "ModalPlot_Spec.OnMeasurementSelected");

            // NOTE: listMeasurements may be empty (contain no measurements)
            int cntMeas = listMeasurements.Count;

            List<MeasurementStruct> lsitOld = new List<MeasurementStruct>();
            List<MeasurementStruct> listSame = new List<MeasurementStruct>();

            // Matching is by Id, so a struct with the same Id but other fields still counts as
            // already displayed.
            foreach (MeasurementStruct measCur in _listDisplayedMeasurements)
            {
                bool bExists = false;
                foreach (MeasurementStruct measNew in listMeasurements)
                {
                    if (measCur.Id.Equals(measNew.Id))
                    {
                        bExists = true;
                        break;
                    }
                }
                if (!bExists)
                    lsitOld.Add(measCur);
                else
                    listSame.Add(measCur);
            }

            // Remove the ones that are not selected
            if (lsitOld.Count > 0)
            {
                foreach (MeasurementStruct measTemp in lsitOld)
                {
                    // Remove needs the instance held in _listDisplayedMeasurements, which is why
                    // measCur is kept here rather than the matching new entry.
                    _listDisplayedMeasurements.Remove(measTemp);
                    // Traces are keyed by measurement name, so two measurements sharing a name
                    // would share one trace key.
                    RemoveData(measTemp.Name);
                }
            }
            // don't need to keep this list
            if (listSame.Count > 0)
            {
                foreach (MeasurementStruct measTemp in listSame)
                {
                    // listSame holds the displayed instances, so List.Remove only drops the new
                    // entry if MeasurementStruct equality matches it. With a reference type this
                    // needs the very same object.
                    listMeasurements.Remove(measTemp);
                }
            }

            // Remember what we displayed
            listMeasurements.ForEach(x => _listDisplayedMeasurements.Add(x));

            // Retrieve and add data
            RetrieveAndAddData(listMeasurements);

            AppControl.Instance.NotifyEnableSpinner(false, "ModalPlot_Spec.OnMeasurementSelected");
        }

        /// <summary>
        /// Fetches and adds one trace per measurement in the current dB, sample and alignment
        /// settings. The caller clears old traces first when needed.
        /// </summary>
        private void RetrieveAndAddData(List<MeasurementStruct> listMeasurements)
        {
            // Assume the data just found extends past zero and then need to update 
            //   the trace range appropriately
            _plot.YAxis.TrueRange(false);

            foreach (MeasurementStruct measCur in listMeasurements)
            {

                (float[] arSpec, double deltaFreq, string strUnits) = _project.GetSpectrum(measCur, _decibelMode, CurrentSample - 1, ShowAlignedData);
                // The no-data message follows the last measurement in the list. A null spectrum
                // followed by a valid one ends with the message hidden.
                if (arSpec != null)
                {
                    EnableNoDataMsg(false);

                    AddData(arSpec, (float)deltaFreq, strUnits, measCur);
                }
                else
                {
                    EnableNoDataMsg(true);
                };
            }
        }

        /// <summary>
        /// Adds one spectrum trace and colours it from its measurement location.
        /// </summary>
        private void AddData(float[] arSpec, float deltaFreq, string strUnits, MeasurementStruct meas)
        {
            Data1Num data = new Data1Num();
            // Tossing out the 1st data point which is 0 Hz.  This way, the SigCursor VI won't crash
            //  Apparently, the SigCursor VI doesn't like 0 Hz, zero spacing, for 0 length, etc...
            data.Populate(arSpec.Length - 1, arSpec.Skip(1).ToArray(), deltaFreq, deltaFreq);

            // Find the trace color already assigned to these measurements
            MeasurementLocationStruct mlsI = _project.FindMeasurementLocation(meas.ParentId);
            Color colorSpec;
            if (mlsI.ItemType == ItemType.MEASSPOT)
            {
                // Each measurement spot gets three colour slots, X, Y and Z in that order. For
                // example, spot index 2 with Orientation Y gives (2-1)*3+1 = 4. Index is assumed
                // one-based.
                int traceIndex = (mlsI.Index - 1) * 3;
                if (meas.Orientation == QUAVIREX.Modal.Structs.Orientation.Y_AXIS)
                    traceIndex += 1;
                else if (meas.Orientation == QUAVIREX.Modal.Structs.Orientation.Z_AXIS)
                    traceIndex += 2;
                // Modulo wraps the slot so the list index stays in range. With 12 colours, slot 13
                // reuses colour 1.
                colorSpec = GetMeasurementTraceColors()[traceIndex % GetMeasurementTraceColors().Count];
            }
            else if (mlsI.ItemType == ItemType.INPUT)
            {
                colorSpec = INPUT_COLOR;
            }
            else
            {
                colorSpec = REFERENCE_COLOR;
            }

            // Only the trace name is passed, so removal later relies on meas.Name.
            _plot.AddData(data, null, meas.Name, "", colorSpec, false, true);
            // Save the unit info
            UpdateUnitStringInfoList(meas.Name, strUnits, null);
            // The label is recomputed after every add because it depends on the unit list just
            // updated.
            _plot.YAxisLabel = GetYAxisLabel();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the cursor overlay text. The first line holds the axis names joined by " / ", the
        /// second holds their values. Both are then passed to GetCursorOvlyText for the cursor set.
        /// Returns hide=true with a single blank line when oInfo is not cursor info.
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
                // Without a cursor transform no coordinate lines are reserved, and only what
                // GetCursorOvlyText adds is shown.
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
                    // strNames and strValues hold three entries, so this loop assumes Dimensions
                    // is at most 3.
                    for (int iDim = 0; iDim < _plot.Dimensions; iDim++)
                    {
                        // Only the values line is indented, so its values sit under the names in
                        // the line above.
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

                text = GetCursorOvlyText(info.set, text);
                // lines must match the array that is returned, because GetCursorOvlyText may
                // change its length.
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

        /// <summary>
        /// Rebuilds the selector's selection after a location change and starts with an empty plot.
        /// </summary>
        public override void MeasLocChanged()
        {
            ClearData();
            _listDisplayedMeasurements.Clear();

            _mlc.MeasLocChanged();
            List<MeasurementStruct> listNewMeasurements = _mlc.GetSelectedMeasurements();

            // if this is acquire, there is no project, and the selection is empty, then
            //   choose the first measurement
            bool bNotInAcq = !_project.AcquisitionComplete;
            // In acquisition mode before acquisition completes, an empty selection falls back to
            // the project's first measurement. This only updates the selector and the local list;
            // nothing here plots it.
            if (_acquire & bNotInAcq && listNewMeasurements.Count <= 0)
            {
                List<MeasurementStruct> listMeasurements = _project.GetMeasurements();
                if (listMeasurements.Count > 0)
                {
                    _mlc.SelectMeas(listMeasurements.First<MeasurementStruct>());
                    listNewMeasurements.Add(listMeasurements.First<MeasurementStruct>());
                }
            }
        }

        /// <summary>
        /// dB mode is reset from the project preference here, which overrides any Linear/Decibel
        /// choice made from the context menu.
        /// </summary>
        public override void UnitPreferencesChanged()
        {
            // Clear the plot
            ClearData();

            // Unit preference change may impact DB or not, so set the User preference here and then add the data back
            _decibelMode = _project.ShowFreqPlotsInDb;

            // Re-add the displayed data
            RetrieveAndAddData(_listDisplayedMeasurements);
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

            // The scale items are only offered for clicks on the plot area, after the base menu
            // items and a separator.
            if (type == QuavirexPlot.PlotClickType.Plot)
            {
                if (mnuContextMenu.Items.Count > 0)
                    mnuContextMenu.Items.Add("-");

                // convert to Linear System
                ToolStripMenuItem mnuLinear = new ToolStripMenuItem("Linear", null, ConvertLinearOrDb);
                // convert to dB System
                ToolStripMenuItem mnuDb = new ToolStripMenuItem("Decibel", null, ConvertLinearOrDb);

                // Exactly one of the two items is checked, matching the current mode.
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
        /// Shared handler for both scale items. Clicking the item that is already checked does
        /// nothing. Otherwise it switches mode, moves the check mark and rebuilds the traces.
        /// </summary>
        private void ConvertLinearOrDb(object sender, EventArgs e)
        {
            ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
            if (tsmi == null)
                return;

            // Items are identified by their display text, so these strings must stay the same as
            // the ones given in _plot_RightClicked.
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

                // Traces are fetched again in the new scale, not converted, so the project
                // supplies the dB values.
                ClearData();
                RetrieveAndAddData(_listDisplayedMeasurements);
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

                ClearData();
                RetrieveAndAddData(_listDisplayedMeasurements);
            }
        }

        /// <summary>
        /// Saves the plot with the project name and tab title as a heading. "NA" is used when there
        /// is no project. Any exception is swallowed, so a failure shows nothing.
        /// </summary>
        protected override void ContextMenu_OnSaveImage(Object sender, EventArgs args)
        {
            try
            {
                string projName = "NA";
                string tabTitle = "Spectrum";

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
                string tabTitle = "Spectrum";

                if (_project != null)
                    projName = Path.GetFileNameWithoutExtension(_project.FileName) ?? "";

                // Copy failures, for example a busy clipboard, are swallowed as well.
                Clipboard.SetImage(SaveImageHelper.AddTitleToImage(GetBasePlot(), projName, tabTitle));
            }
            catch (System.Exception)
            {
            }
        }

        protected override void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            AppSettingsModal settings = MainModalForm.GetAppSettingsModal();

            // Changes made while _inUpdate is set are not stored, so splitter moves caused by
            // layout do not overwrite the user's setting.
            if (!_inUpdate && settings.PlotSpecSelectorSplit != e.SplitX)
                settings.PlotSpecSelectorSplit = e.SplitX;
        }

        public override void InitSplitterDistance()
        {
            AppSettingsModal settings = MainModalForm.GetAppSettingsModal();
            // Restores the width saved by splitContainer1_SplitterMoved under
            // PlotSpecSelectorSplit, separate from the FRF panel's setting.
            SplitterDistance = settings.PlotSpecSelectorSplit;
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
        private List<MeasurementStruct> _listDisplayedMeasurements;
        private MeasurementSelector _mlc;
        private bool _decibelMode;
        private int _currentSample;
        private bool _showAligned;

        #endregion
    }

}
