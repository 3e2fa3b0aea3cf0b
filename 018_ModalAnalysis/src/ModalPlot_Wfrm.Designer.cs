using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Common;
using Orientation = QUAVIREX.Modal.Structs.Orientation;

namespace ModalAnalysis
{
    /// -----------------------------------------------------------------------------
    /// <summary>
    /// Waveform plot
    /// </summary>
    public class ModalPlot_Wfrm : ModalPlot_Base
    {
        #region private members

        List<MeasurementStruct> _listDisplayedMeasurements;
        MeasurementOverlay _ovlyMaxPkPk;
        MeasurementSelector _mlc;
        int _currentSample;
        bool _showAligned;
        bool _showRawDaq;
        bool _showSync;
        IContainer components;
        #endregion private members

        #region constructor
        /// <summary>
        /// The waveforms of the measurements picked in its selector (several at once, one while
        /// acquiring, with the earlier samples behind the latest), and their largest peak to peak.
        /// </summary>
        public ModalPlot_Wfrm(LorraRex.QUAVIREX_log logger, ChangePlotStateDelegate cpsd, ModalProjectStruct project, bool acquire = false)
            : base(logger, cpsd, project, acquire)
        {
            InitializeComponent();

            _listDisplayedMeasurements = new List<MeasurementStruct>();

            _mlc = new MeasurementSelector(OnMeasurmentSelected, !acquire);
            SetupPlot(QUAVIREX.Shared.Controls.Properties.Resources.Time, new[] { "Time", "Amp" }, OvlyCursorNotificationCatcher, _mlc);
            _plot.AutoScaleYAxisToXAxisRange = true;

            _ovlyMaxPkPk = new MeasurementOverlay("maxPkPk");
            _ovlyMaxPkPk.SetText(2, "Max Pk-Pk:", " ");
            _ovlyMaxPkPk.TextAlignment = StringAlignment.Near;
            _ovlyMaxPkPk.SizingString = "Max Pk-Pk:X";
            _plot.AddMeasurementOverlay(OverlayPaneType.UPPER_LEFT, _ovlyMaxPkPk);
            _mlc.Populate(project);
        }
        #endregion constructor

        #region event handlers
        public event EventHandler MeasurementSelectionChanged;

        private void OnMeasurmentSelected(List<MeasurementStruct> listMeasurements)
        {
            AppControl.Instance.NotifyEnableSpinner(true, "ModalPlot_Wfrm.OnMeasurementSelected");

            //Determine which measurements have been removed
            List<MeasurementStruct> listRemoved = new List<MeasurementStruct>();
            //Determine which remain from the plot
            List<MeasurementStruct> listLeft = new List<MeasurementStruct>();
            foreach (MeasurementStruct msPlotted in _listDisplayedMeasurements)
            {
                var foundMatch = false;
                foreach (MeasurementStruct msPossible in listMeasurements)
                {
                    if (msPlotted.Id.Equals(msPossible.Id))
                    {
                        foundMatch = true;
                        break;
                    }
                }

                if (!foundMatch)
                {
                    listRemoved.Add(msPlotted);
                }
                else
                {
                    listLeft.Add(msPlotted);
                }
            }

            //Remove the unchecked or removed from the displayed measurements
            if (listRemoved.Count > 0)
            {
                foreach (MeasurementStruct msRemove in listRemoved)
                {
                    _listDisplayedMeasurements.Remove(msRemove);

                    if (!_acquire)
                        RemoveData(msRemove.Name);
                    else
                        ClearData();
                }
            }

            //Add only the newly checked measurements
            if (listLeft.Count > 0)
            {
                foreach (MeasurementStruct msLeft in listLeft)
                {
                    listMeasurements.Remove(msLeft);
                }
            }

            listMeasurements.ForEach(x =>
            {
                _listDisplayedMeasurements.Add(x);
            });

            RetrieveAndAddData(listMeasurements);

            MeasurementSelectionChanged?.Invoke(this, null);

            AppControl.Instance.NotifyEnableSpinner(false, "ModalPlot_Wfrm.OnMeasurementSelected");
        }
        #endregion event handlers

        #region public methods / properties
        public int CurrentSample
        {
            get { return _currentSample; }
            set
            {
                if (_currentSample != value)
                {
                    _currentSample = value;

                    ClearData();
                    RetrieveAndAddData(_listDisplayedMeasurements);
                }

            }
        }

        public bool ShowAlignedData
        {
            get { return _showAligned; }
            set
            {
                _showAligned = value;

                ClearData();
                RetrieveAndAddData(_listDisplayedMeasurements);
            }
        }

        public bool ShowRawDaqData
        {
            get { return _showRawDaq; }
            set
            {
                if (value && _showAligned)
                {
                    Trace.WriteLine("ModalPlot_Wfrm.ShowRawDaqData - show raw DAQ data request when _showAligned = true.  Ignored");
                    return;
                }

                _showRawDaq = value;

                ClearData();
                RetrieveAndAddData(_listDisplayedMeasurements);
            }
        }

        public bool ShowSyncSignal
        {
            get { return _showSync; }
            set
            {
                if (value && (_showAligned || !_showRawDaq))
                {
                    Trace.WriteLine("ModalPlot_Wfrm.ShowSyncSignal - show sync request when _rawDaqData = false or _showAligned = true.  Ignored");
                    return;
                }

                _showSync = value;

                ClearData();
                RetrieveAndAddData(_listDisplayedMeasurements);
            }
        }

        #endregion public methods / properties

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Retrieves data from the project and adds it to the plot
        /// </summary>
        /// <param name="listMeasurements">Measurements for which to show data</param>
        /// -----------------------------------------------------------------------------
        void RetrieveAndAddData(List<MeasurementStruct> listMeasurements)
        {
            _plot.YAxis.TrueRange(false);

            if (!_showAligned && _showRawDaq && _showSync)
            {
                var (syncData, _) = _project.GetDAQSyncData(enReturnSamples.ONE);
                if (syncData != null && syncData.Count > 0)
                {
                    var wfrmSync = syncData[0];
                    var finalData = wfrmSync.Select(d => (float)d).ToArray();
                    AddData(finalData, (float)(1 / _project.DataAcquisition.AnalysisSampleRate), "", null);
                }
                else
                {
                    Trace.Write("No sync data");
                }
            }
            foreach (MeasurementStruct meas in listMeasurements)
            {
                if (!_acquire)
                {
                    var (data, deltaTime, strUnits) = _project.GetWaveform(meas, _currentSample - 1, _showAligned, _showRawDaq);
                    if (_showSync || data != null)
                    {
                        EnableNoDataMsg(false);
                        if (data != null)
                            AddData(data, (float)deltaTime, strUnits, meas);
                    }
                    else
                        EnableNoDataMsg(true);
                }
                else
                {
                    if (_project.HasStoredData && CheckForMissingMeasData(meas))
                    {
                        EnableNoDataMsg(true);
                        break;
                    }
                    EnableNoDataMsg(false);

                    var (instant, others, deltaTime, strUnits) = _project.GetWaveform_Acquire(meas, _showAligned, _showRawDaq);
                    if (instant != null && instant.Length > 0)
                    {
                        AddData_Acquire(instant, others, (float)deltaTime, strUnits, meas);
                    }
                }


            }
        }

        /// -----------------------------------------------------------------------------
        /// <summary>
        /// Adds a new data set to plot
        /// </summary>
        /// <param name="arWfrm">array of waveform amplitudes</param>
        /// <param name="deltaTime">time between samples</param>
        /// <param name="strUnits">units of waveform</param>
        /// <param name="meas"></param>
        /// -----------------------------------------------------------------------------
        void AddData(float[] arWfrm, float deltaTime, string strUnits, MeasurementStruct meas)
        {
            // keep track of the min and max signal amplitude so we can
            // update the measurement overlay
            double dMin = arWfrm.Min();
            double dMax = arWfrm.Max();

            // populate a Date1Num with the measured waveform data for Channel A
            Data1Num data1Num = new Data1Num();
            data1Num.Populate(arWfrm.Length, arWfrm, deltaTime, 0);

            //Change waveform color based on Input / OutputMeasurement / Location
            string traceName;
            Color traceColor;
            if (meas != null)
            {
                traceName = meas.Name;
                MeasurementLocationStruct location = _project.FindMeasurementLocation(meas.ParentId);
                if (location.ItemType == ItemType.MeasurementLocation)
                {
                    int colorIndex = ((location.Index - 1) * 3);
                    if (meas.Orientation == Orientation.Y)
                        colorIndex += 1;
                    else if (meas.Orientation == Orientation.Z)
                        colorIndex += 2;

                    traceColor = GetMeasurementTraceColors()[colorIndex % GetMeasurementTraceColors().Count];
                }
                else if (location.ItemType == ItemType.Input)
                {
                    traceColor = INPUT_COLOR;
                }
                else
                {
                    traceColor = REFERENCE_COLOR;
                }
            }
            else
            {
                traceName = "Sync";
                traceColor = SYNC_COLOR;
            }

            _plot.AddData(data1Num, null, traceName, string.Empty, traceColor, false, true);
            UpdateUnitStringInfoList(traceName, strUnits, null);

            double dMaxPkPk = dMax - dMin;
            string[] sMeasurements = { "Max Pk-Pk:", _PAD + dMaxPkPk.ToString("0.000") };

            _plot.UpdateMeasurementOverlay(OverlayPaneType.UPPER_LEFT, "maxPkPk", sMeasurements.Length, sMeasurements);
            _plot.YAxisLabel = GetYAxisLabel();
        }

        void AddData_Acquire(float[] instant, List<float[]> others, float deltaTime, string strUnits, MeasurementStruct meas)
        {
            // keep track of the min and max signal amplitude so we can
            // update the measurement overlay
            double dMin = instant.Min();
            double dMax = instant.Max();

            // populate a Date1Num with the measured waveform data for Channel A
            Data1Num instantData = new Data1Num();
            instantData.Populate(instant.Length, instant, deltaTime, 0);

            List<Data1Num> othersData = new List<Data1Num>();
            foreach (var buffer in others)
            {
                Data1Num currentData = new Data1Num();
                if (buffer != null && buffer.Length > 0)
                    currentData.Populate(buffer.Length, buffer, deltaTime, 0);

                othersData.Add(currentData);
            }

            //Change waveform color based on Input / OutputMeasurement / Location
            MeasurementLocationStruct location = _project.FindMeasurementLocation(meas.ParentId);
            Color traceColor;
            if (location.ItemType == ItemType.MeasurementLocation)
            {
                int colorIndex = ((location.Index - 1) * 3);
                if (meas.Orientation == Orientation.Y)
                    colorIndex += 1;
                else if (meas.Orientation == Orientation.Z)
                    colorIndex += 2;

                traceColor = GetMeasurementTraceColors()[colorIndex % GetMeasurementTraceColors().Count];
            }
            else if (location.ItemType == ItemType.Input)
            {
                traceColor = INPUT_COLOR;
            }
            else
            {
                traceColor = REFERENCE_COLOR;
            }

            foreach (var otherData in othersData)
            {
                _plot.AddData(otherData, null, meas.Name + "_oth" + othersData.IndexOf(otherData), string.Empty, Color.Gray, true, true);
            }

            _plot.AddData(instantData, null, meas.Name + "_inst", string.Empty, traceColor, false, true);

            _plot.ClearActiveOverlays();

            //display bartlett window
            if (_project.ApplyWindowToWfrmPlots && _project.ModalTemplate.WindowProperties.InputWindowType == (QUAVIREX.Modal.Structs.InputWindowType.BARTLETT))
            {
                Data1Num dataArr = new Data1Num();
                if (location.ItemType == ItemType.Input) //if input
                {
                    //Calculate max window and multiply by data max
                    _plot.YAxis.GetDataLimits(out _, out var dataMax);

                    float maxY = DrawingMath.ToFloat(dataMax);
                    float[] yArray = DoubleToFloat(_project.ModalWindow.InputWindow);
                    for (int i = 0; i < yArray.Length; i++)
                        yArray[i] *= maxY;

                    dataArr.Populate(yArray.Length, yArray, deltaTime, 0);
                    TraceOverlay ovly = new TraceOverlay("inputWindow");
                    ovly.TraceData = dataArr;
                    ovly.DataSetIndex = 0;
                    ovly.ShowPoints = false;
                    ovly.LineColor = Color.Red;
                    ovly.LineWidth = 2;
                    _plot.AddActiveOverlay(ovly);
                }
            }

            double dMaxPkPk = dMax - dMin;
            string[] sMeasurements = { "Max Pk-Pk:", _PAD + dMaxPkPk.ToString("0.000") };

            _plot.UpdateMeasurementOverlay(OverlayPaneType.UPPER_LEFT, "maxPkPk", sMeasurements.Length, sMeasurements);
            _plot.YAxisLabel = strUnits;
        }

        protected virtual bool OvlyCursorNotificationCatcher(object oSender, MeasurementOverlay.OverlayUpdates type, object oInfo, out int lines, out string[] text, out bool hide)
        {
            hide = false;
            if (oInfo is NotifyInfoCursor info)
            {
                // format of the cursor information readout
                string[] sCursFormat = { string.Empty, string.Empty };
                _plot.GetAxisCursInfoFormat(PlotAxis.X_AXIS, out sCursFormat[0]);
                _plot.GetAxisCursInfoFormat(PlotAxis.Y_AXIS, out sCursFormat[1]);

                string[] sCoordinateNames = { string.Empty, string.Empty, string.Empty };
                object[] oCursorCoords = new object[3];
                string[] sCoordinateStrings = { string.Empty, string.Empty, string.Empty };
                _plot.GetCoordinateNames(out sCoordinateNames);
                _plot.GetCursorTransf(out oCursorCoords[0], out oCursorCoords[1], out oCursorCoords[2]);
                lines = 0;
                lines = 0;

                //========================
                // cursor info graph values
                // sCursFormat = "The cursor is at {0} = {1}, which corresponds to {2} = {3}."
                // sDisplay[0] = "The cursor is at Time = 12.98, which corresponds to Amplitude = 0.67"
                if (oCursorCoords[0] != null)
                {
                    _plot.GetCoordinateStrings(oCursorCoords, out sCoordinateStrings);

                    lines += 2;
                }

                // create the text overlay and return
                text = new string[lines];
                int updatelocation = 0;

                //======
                // displays the location of the cursor in graph coordinates
                if (oCursorCoords[0] != null)
                {
                    for (int d = 0; d < _plot.Dimensions; d++)
                    {
                        if (d == 0)
                        {
                            text[updatelocation + 1] += _PAD;
                        }

                        if (d > 0)
                        {
                            text[updatelocation] += " / ";
                            text[updatelocation + 1] += " / ";
                        }

                        text[updatelocation] += sCoordinateNames[d];
                        text[updatelocation + 1] += sCoordinateStrings[d];
                    }

                    updatelocation += 2;
                }

                text = GetCursorOvlyText(info.set, text);
                lines = text.Length;
            }
            else
            {
                lines = 0;
                lines = 1;
                text = new[] { " " };
                hide = true;
            }
            return true;
        }

        public override void MeasLocChanged()
        {
            ClearData();
            _listDisplayedMeasurements.Clear();
            _mlc.MeasLocChanged();

            List<MeasurementStruct> selected = _mlc.GetSelectedMeasurements();
            bool isWfrmStored = !_project.AcquisitionComplete;
            if (_acquire && isWfrmStored && selected.Count <= 0)
            {
                List<MeasurementStruct> measurements = _project.GetMeasurements();
                if (measurements.Count > 0)
                {
                    _mlc.SelectMeas(measurements.First());
                    selected.Add(measurements.First());
                }
            }
        }

        public override void UnitPreferencesChanged()
        {
            ClearData();
            RetrieveAndAddData(_listDisplayedMeasurements);
        }

        public MeasurementStruct[] DisplayedMeasurements
        {
            get
            {
                if (_listDisplayedMeasurements == null || _listDisplayedMeasurements.Count <= 0)
                {
                    return null;
                }
                else
                {
                    return _listDisplayedMeasurements.ToArray();
                }
            }
        }

        protected override void ContextMenu_OnSaveImage(object sender, EventArgs args)
        {
            try
            {
                var workingDirectory = "NA";
                var type = "Waveform";

                if (_project != null)
                {
                    workingDirectory = System.IO.Path.GetFileNameWithoutExtension(_project.FileName) ?? "";
                }

                var name = workingDirectory + " - " + type;

                var bmp = SaveImageHelper.AddTitleToImage(GetBasePlot(), workingDirectory, type);
                SavePlot(bmp, name);
            }
            catch (Exception)
            { } //Do nothing if error occurs
        }

        protected override void ContextMenu_OnCopyImage(object sender, EventArgs args)
        {
            try
            {
                var workingDirectory = "NA";
                var type = "Waveform";

                if (_project != null)
                {
                    workingDirectory = System.IO.Path.GetFileNameWithoutExtension(_project.FileName) ?? "";
                }

                var bmp = SaveImageHelper.AddTitleToImage(GetBasePlot(), workingDirectory, type);

                Clipboard.SetImage(bmp);
            }
            catch
            { } //Do nothing if error occurs
        }

        protected override void _plot_RightClicked(object oSender, PointF rtClickPoint, QuavirexPlot.PlotClickType type, ref ContextMenuStrip mnuContextMenu)
        {
            FormContextMenu(oSender, rtClickPoint, type, ref mnuContextMenu);
        }

        private void ContextMenu_OnExport(object sender, EventArgs args)
        {
            //Get selected measurements
            List<MeasurementStruct> selectedMeas = _mlc.GetSelectedMeasurements();
            string file_name = Path.GetFileNameWithoutExtension(_project.FileName);
            string folderPath = Path.Combine(Path.GetDirectoryName(_project.FileName), file_name, "Export");
            //Create export folder
            if (Directory.Exists(folderPath))
                Directory.Delete(folderPath, true);
            Directory.CreateDirectory(folderPath);

            foreach (MeasurementStruct meas in selectedMeas)
            {
                MeasurementLocationStruct mls = null;
                foreach (MeasurementLocationStruct possibleml in _project.ModalTemplate.MeasurementLocations)
                {
                    if (possibleml.Id == meas.ParentId)
                    {
                        mls = possibleml;
                        break;
                    }
                }
                if (mls != null)
                {
                    //for each sample number
                    string meas_name = meas.Name;
                    for (int sample = 0; sample < _project.ModalTemplate.ModalDataContainer.Count; sample++)
                    {
                        string fileName = meas_name + "_" + sample + ".csv";
                        string fullPath = Path.Combine(folderPath, fileName);
                        File.Create(fullPath).Close();

                        var (waveform, deltaTime, units) = _project.GetWaveform(meas, sample, false, true);

                        string ls = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                        System.Text.StringBuilder waveformCSV = new System.Text.StringBuilder();

                        waveformCSV.AppendLine(meas_name.ToString() + ", Sample: " + sample);
                        for (int i = 0; waveform != null && i < waveform.Length; i++)
                        {
                            double sampleTime = i * deltaTime;
                            waveformCSV.AppendLine(sampleTime.ToString() + ls + waveform[i].ToString());
                        }

                        //Write values to measurement file
                        try
                        {
                            System.IO.File.WriteAllText(fullPath, waveformCSV.ToString());
                        }
                        catch (Exception e)
                        {
                            e.ToString();
                        }
                    }
                }
            }

            if (selectedMeas.Count > 0)
                MessageBox.Show(this, "Waveform export complete.\n\nFiles can be found in the following location:\n" + folderPath, "Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #region UserLayout

        protected override void splitContainer1_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
        {
            AppSettingsModal appSettings = MainModalForm.GetAppSettingsModal();
            if (!_inUpdate && appSettings.PlotWfrmSelectorSplit != e.SplitX)
            {
                appSettings.PlotWfrmSelectorSplit = e.SplitX;
            }
        }

        public override void InitSplitterDistance()
        {
            AppSettingsModal appSettings = MainModalForm.GetAppSettingsModal();
            SplitterDistance = appSettings.PlotWfrmSelectorSplit;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }

    public class ModalDataContainer
    {
        List<ModalRecord> _modalRecordList;

        public ModalDataContainer()
        {
            _modalRecordList = new List<ModalRecord>();
        }

        public void AddRecord(ModalRecord modalRecord)
        {
            _modalRecordList.Add(modalRecord);
        }

        public void DeleteRecord(int index)
        {
            _modalRecordList.RemoveAt(index);
        }

        internal List<ModalRecord> ModalRecordList
        {
            get { return _modalRecordList; }
            set { _modalRecordList = value; }
        }
    }
}
