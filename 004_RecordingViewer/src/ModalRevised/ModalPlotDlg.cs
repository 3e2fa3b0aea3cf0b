/*
 * Shows the records of a ModalDataContainer in a reusable dialog: the user picks which records
 * count, views them as time traces, spectra, FRFs or coherence, and then keeps the set or discards
 * one record. UpdateDataSet supplies the container and ROI list, and UpdatePlotControls must
 * follow it to rebuild the record grid, restore the include flags and trigger the first draw.
 * Every combo, checkbox and grid change updates a field and calls DrawPlot, which replaces the
 * PlotModel, lets the chosen Draw method add series, then adds axes and shows the form. The grid's
 * checkbox column decides which records feed the multi-record plots, while the selected row and
 * the ROI combo pick the single record and sensor. Continue and Discard report back through the
 * constructor's delegate, and closing only hides the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.XtraCharts.Native;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;

namespace RecordingViewer.ModalRevised
{
    public partial class ModalPlotDlg : Form
    {

        #region Declarations

        /// <summary>
        /// Log turns magnitudes into 20·log10 values through ConvertToLog, and Linear plots them as
        /// computed.
        /// </summary>
        private enum eModalPlotFreqUnits
        {
            Log,
            Linear
        }

        /// <summary>
        /// Selects the optical axis used as response; X_Y plots both axes where a Draw method
        /// handles it, and the data getters treat it as Y.
        /// </summary>
        private enum eModalPlotSource
        {
            X,
            Y,
            X_Y
        }

        private enum eModalPlotTimeUnits
        {
            Secs,
            Samples
        }

        /// <summary>
        /// The order must match cbSignalType's items, because the selected index is cast straight
        /// to this enum.
        /// </summary>
        private enum eSignalType
        {
            Response,
            Stimulus
        }

        /// <summary>
        /// The order must match _plotNames and the cbPlotType items, because
        /// CbPlotType_SelectedIndexChanged casts SelectedIndex to this enum; the stimulus items
        /// (Time, Bode) start one later, so it adds one to their index.
        /// </summary>
        private enum eModalPlotType
        {
            FRF,
            Time,
            Bode,
            Coherence
        }

        /// <summary>
        /// The order must match cbDisplayUnits' items, since the index is cast to this enum; the
        /// value picks the FRF label, the axis titles and the waveform conversion in AddWavePlot.
        /// </summary>
        private enum eModalPlotDisplayUnits
        {
            Displacement,
            Velocity,
            Acceleration
        }

        /// <summary>
        /// Set by UpdateDataSet or by the window-settings callback; every Draw method dereferences
        /// it, so no redraw may run before it is set.
        /// </summary>
        ModalDataContainer _mdc;
        eModalPlotFreqUnits _eModalPlotFreqUnits;
        eModalPlotTimeUnits _eModalPlotTimeUnits;
        eModalPlotSource _eModalPlotSource;
        eModalPlotType _eModalPlotType;
        eSignalType _eSignalType;
        eModalPlotDisplayUnits _eDisplayUnits;
        /// <summary>
        /// When true, each FRF is computed with the input and output lists swapped, and the labels
        /// and axis units flip to their inverse names.
        /// </summary>
        private bool _bInvertedFRF = false;
        /// <summary>
        /// Gates the Show Reference and Sync Correct options: when false, their handlers force
        /// reference off and sync correction on.
        /// </summary>
        private bool _diagFeatures = true;
        private bool _showReference = false;
        private bool _syncCorrect = true;
        /// <summary>
        /// Row selected in the grid, used as the index into ModalRecordList for the single-record
        /// FRF, discard, window settings and FRF map.
        /// </summary>
        private int _recordIdx;
        /// <summary>
        /// Position in the ROI combo, used directly as the index into each record's
        /// OpticalTriaxList.
        /// </summary>
        private int _sensorIdx;
        /// <summary>
        /// Suppresses UpdateDiscardButton while rows are cleared, added or removed, since those
        /// grid changes raise SelectionChanged.
        /// </summary>
        private bool _discardInProgress;
        private List<Roi> _rois;
        /// <summary>
        /// Counts the series added in the current draw so each one takes the next color; UnloadPlot
        /// resets it, so every redraw starts at red.
        /// </summary>
        private int _seriesCount;
        /// <summary>
        /// Invoked with (true, -1) when the user continues and with (false, row) when a record is
        /// discarded.
        /// </summary>
        private ModalAcqKeepDataDelegate _mkdd;
        /// <summary>
        /// Passed to ModalWindowDlg so that a change of window settings hands back a container and
        /// redraws.
        /// </summary>
        private ModalAcqWindowChangedDelegate _mawcd;
        /// <summary>
        /// Seven colors cycled by _seriesCount modulo the array length; the eighth series wraps
        /// back to red.
        /// </summary>
        private OxyColor[] plotColors = new OxyColor[] { OxyColors.Red, OxyColors.Blue, OxyColors.Green, OxyColors.Orange, OxyColors.Yellow, OxyColors.Pink, OxyColors.Purple };
        /// <summary>
        /// Replaced by a fresh model on every DrawPlot, so series and axes never accumulate across
        /// redraws.
        /// </summary>
        private PlotModel _model = new PlotModel();

        private List<string> IdName = new List<string>();

        /// <summary>
        /// Items of cbPlotType in response mode, in eModalPlotType order; only the first entry is
        /// renamed, by UpdateFRFLabels.
        /// </summary>
        private List<string> _plotNames;

        #endregion

        #region Constructor

        /// <summary>
        /// The first plot name matches the default Displacement units with no inversion. The data
        /// sources are bound before the SelectedIndexChanged handlers are attached, because binding
        /// raises that event and DrawPlot would then reach into a null _mdc.
        /// </summary>
        public ModalPlotDlg(ModalAcqKeepDataDelegate mkdd)
        {
            InitializeComponent();
            // Hooks the grid events before any rows exist.
            InitDataGrid();

            _plotNames = new List<string>();
            _plotNames.Add("FRF Compliance");
            _plotNames.Add(Enum.GetName(typeof(eModalPlotType), eModalPlotType.Time));
            _plotNames.Add(Enum.GetName(typeof(eModalPlotType), eModalPlotType.Bode));
            _plotNames.Add(Enum.GetName(typeof(eModalPlotType), eModalPlotType.Coherence));


            _mawcd = OnWindowChanged;

            _mkdd = mkdd;

            _seriesCount = 0;

            cbDataset.DataSource = Enum.GetNames(typeof(eModalPlotSource));
            cbPlotType.DataSource = _plotNames;
            cbFreqUnits.DataSource = Enum.GetNames(typeof(eModalPlotFreqUnits));
            cbSignalType.DataSource = Enum.GetNames(typeof(eSignalType));
            cbTimeUnits.DataSource = Enum.GetNames(typeof(eModalPlotTimeUnits));
            cbDisplayUnits.DataSource = Enum.GetNames(typeof(eModalPlotDisplayUnits));
            
            // Attached only after all combos are bound, so no draw happens until data arrives.
            cbPlotType.SelectedIndexChanged += CbPlotType_SelectedIndexChanged;
            cbDataset.SelectedIndexChanged += CbDataSource_SelectedIndexChanged;
            cbFreqUnits.SelectedIndexChanged += CbFreqUnits_SelectedIndexChanged;
            cbSignalType.SelectedIndexChanged += CbSignalType_SelectedIndexChanged;
            cbTimeUnits.SelectedIndexChanged += CbTimeUnits_SelectedIndexChanged;
            cbShowReference.CheckedChanged += CbShowReference_CheckedChanged;
            cbDisplayUnits.SelectedIndexChanged += CbDisplayUnits_SelectedIndexChanged;

            KeyPress += ModalPlotDlg_KeyPress;
            cbRoi.SelectedIndexChanged += CbRoi_SelectedIndexChanged;
        }

        #endregion

        #region Combobox

        /// <summary>
        /// Renames the FRF entry from the display units and inversion, for example Velocity
        /// inverted gives "FRF Impedance". The DataSource is cleared and then set to the same list
        /// so the combo rebinds and shows the new text, and the previous selection is put back by
        /// index afterwards.
        /// </summary>
        void UpdateFRFLabels()
        {
            string label= "";

            int idx = cbPlotType.SelectedIndex;
            cbPlotType.DataSource = null;
            cbPlotType.Items.Clear();
            switch(_eDisplayUnits)
            {
                case eModalPlotDisplayUnits.Displacement:
                    label = _bInvertedFRF == false ? "FRF Compliance" : "FRF Stiffness";
                    break;
                case eModalPlotDisplayUnits.Velocity:
                    label = _bInvertedFRF == false ? "FRF Mobility" : "FRF Impedance";
                    break;
                case eModalPlotDisplayUnits.Acceleration:
                    label = _bInvertedFRF == false ? "FRF Accelerance" : "FRF Dynamic Mass";
                    break;
            }

            _plotNames[0] = label;
            cbPlotType.DataSource = _plotNames;
            cbPlotType.SelectedIndex=idx;
        }

        /// <summary>
        /// The FRF label is refreshed before the redraw so the combo text and the axis units agree.
        /// </summary>
        private void CbDisplayUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            _eDisplayUnits = (eModalPlotDisplayUnits)cbDisplayUnits.SelectedIndex;
            UpdateFRFLabels();
            DrawPlot();
        }

        /// <summary>
        /// Ignores a cleared selection, which happens while the items are rebuilt in
        /// UpdatePlotControls.
        /// </summary>
        private void CbRoi_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbRoi.SelectedItem == null)
                return;

            Roi selRoi = (Roi)((ComboBox)sender).SelectedItem;
            _sensorIdx = cbRoi.SelectedIndex;
            DrawPlot();
        }

        /// <summary>
        /// Owner-draw handler that paints each ROI as a square outline in its line color, centered
        /// in the item. For bounds of 49×15, the 2-pixel inset leaves 45×11, so an 11×11 square is
        /// drawn at the middle; a null item is drawn as a red cross, and a disabled item gets only
        /// its background.
        /// </summary>
        public static void DrawRoiComboItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if ((e.State & DrawItemState.Disabled) == DrawItemState.Disabled)
                return;
            Rectangle r = e.Bounds;
            if (e.Index >= 0)
            {
                Roi roi = (Roi)((ComboBox)sender).Items[e.Index];
                if (roi != null)
                {
                    r.Inflate(-2, -2);
                    int cx = (r.Left + r.Right) / 2;
                    int csize = Math.Min(r.Width, r.Height);
                    using (Pen pen = new Pen(roi.LineColor, 2))
                    {
                        Rectangle r1 = new Rectangle(new Point(cx - csize / 2, r.Top), new Size(csize, csize));
                        e.Graphics.DrawRectangle(pen, r1);
                    }
                }
                else
                {
                    using (Pen pen = new Pen(Color.Red, 0))
                    {
                        e.Graphics.DrawLine(pen, r.LeftTop(), r.RightBottom());
                        e.Graphics.DrawLine(pen, r.RightTop(), r.LeftBottom());
                    }
                }
            }
        }

        private void CbTimeUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            _eModalPlotTimeUnits = (eModalPlotTimeUnits)cbTimeUnits.SelectedIndex;
            DrawPlot();
        }

        /// <summary>
        /// With diagnostic features off, the reference is never shown, whatever the checkbox state.
        /// </summary>
        private void CbShowReference_CheckedChanged(object sender, EventArgs e)
        {
            if (_diagFeatures == true)
                _showReference = cbShowReference.Checked ;
            else _showReference = false;

            DrawPlot();
        }

        /// <summary>
        /// For Stimulus, the plot list shrinks to Time and Bode and the axis, ROI and diagnostic
        /// controls are hidden. For Response, the full renamed list comes back through
        /// UpdateFRFLabels. Rebinding cbPlotType raises its SelectedIndexChanged, which maps the
        /// index with the current signal type.
        /// </summary>
        private void SetStimulusReponseOptions(eSignalType eSignalType)
        {
            List<string> data = Enum.GetNames(typeof(eModalPlotType)).ToList();
            if (eSignalType == eSignalType.Stimulus)
            {
                data.RemoveAll(u => u.Contains(Enum.GetName(typeof(eModalPlotType), eModalPlotType.FRF)));
                data.RemoveAll(u => u.Contains(Enum.GetName(typeof(eModalPlotType), eModalPlotType.Coherence)));
                cbPlotType.DataSource = data;
                cbDataset.Visible = false;
                cbRoi.Visible = false;
                labelSensor.Visible = false;
                labelSource.Visible = false;
                cbSyncCorrect.Visible = false;
                cbShowReference.Visible = false;
            }
            else
            {
                UpdateFRFLabels();
                cbDataset.Visible = true;
                cbRoi.Visible = true;
                labelSensor.Visible = true;
                labelSource.Visible = true;
                if (_diagFeatures == true)
                {
                    cbSyncCorrect.Visible = true;
                    cbShowReference.Visible = true;
                }
            }
        }

        /// <summary>
        /// _eSignalType must be set before the options are rebuilt, because rebinding the plot
        /// combo reads it to offset the index.
        /// </summary>
        private void CbSignalType_SelectedIndexChanged(object sender, EventArgs e)
        {
            _eSignalType = (eSignalType)cbSignalType.SelectedIndex;
            SetStimulusReponseOptions(_eSignalType);
        }

        private void CbAverage_CheckedChanged(object sender, EventArgs e)
        {
            DrawPlot();
        }


        #endregion

        #region Form

        /// <summary>
        /// Except during a Windows shutdown, closing is turned into hiding, so the same instance
        /// and its include flags survive and DrawPlot can show it again.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.CloseReason != CloseReason.WindowsShutDown)
            {
                e.Cancel = true;
                Visible = false;
            }
        }

        #endregion

        #region Data Grid

        /// <summary>
        /// Must run once, before rows are added, so checkbox and selection changes reach their
        /// handlers.
        /// </summary>
        public void InitDataGrid()
        {
            dataGridView1.CellValueChanged += DataGridView1_CellValueChanged;
            dataGridView1.CurrentCellDirtyStateChanged += DataGridView1_CurrentCellDirtyStateChanged;
            dataGridView1.SelectionChanged += DataGridView1_SelectionChanged;
        }

        /// <summary>
        /// Makes the selected row the current record, labels the button with its one-based ID (row
        /// 2 gives "Discard ID 3") and redraws. It does nothing while a discard or a rebuild is in
        /// progress.
        /// </summary>
        private void UpdateDiscardButton()
        {
            if (dataGridView1.SelectedCells.Count > 0 && _discardInProgress == false)
            {
                _recordIdx = dataGridView1.SelectedCells[0].RowIndex;
                btnDiscard.Text = $"Discard ID {_recordIdx + 1}";
                DrawPlot();
            }
        }

        private void DataGridView1_SelectionChanged(object sender, EventArgs e)
        {
            UpdateDiscardButton();
        }
        
        /// <summary>
        /// Commits the checkbox edit at once, because the grid would otherwise keep the new value
        /// uncommitted until the cell loses focus; the redraw then sees the changed include flag.
        /// </summary>
        private void DataGridView1_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dataGridView1.IsCurrentCellDirty)
            {
                dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
                DrawPlot();
            }
        }

        private void DataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            dataGridView1.CommitEdit(DataGridViewDataErrorContexts.Commit);
            
        }

        private void DataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Callback from ModalWindowDlg: takes the container it passes and redraws with it.
        /// </summary>
        private void OnWindowChanged(ModalDataContainer mdc)
        {
            _mdc = mdc;
            DrawPlot();
        }

        #endregion
        
        #region Plot

        /// <summary>
        /// Only stores the data; UpdatePlotControls has to be called afterwards to rebuild the grid
        /// and draw.
        /// </summary>
        public void UpdateDataSet(ModalDataContainer mdc, List<Roi> rois)
        {
            _mdc = mdc;
            _rois = rois;
        }

        /// <summary>
        /// Skips the pretrigger part: with 1024 samples and 25 percent pretrigger, pretrigLen is
        /// 256 and samples 256 to 1279 are copied, so the stimulus must hold at least pretrigLen
        /// plus Samples values or Array.Copy throws. The list holds one array, matching the
        /// multi-record getters' shape.
        /// </summary>
        private List<double[]> GetSelectedStimulusAtIndex(ModalDataContainer mdc, int index)
        {
            List<double[]> ret = new List<double[]>();
            int pretrigLen = (int)((mdc.Samples * mdc.PretriggerPercent) / 100.0);
            double[] data = new double[mdc.Samples];
            Array.Copy(mdc.ModalRecordList[index].DaqStream.Stimulus, pretrigLen, data, 0, mdc.Samples);
            ret.Add(data);
            return ret;

        }
        /// <summary>
        /// Same trimming as the single-record version, repeated for every checked row in grid
        /// order.
        /// </summary>
        private List<double[]> GetSelectedStimulus(ModalDataContainer mdc)
        {

            List<int> idx = GetSelectedIndices();
            List<double[]> ret = new List<double[]>();
            int pretrigLen = (int)((mdc.Samples * mdc.PretriggerPercent) / 100.0);
            foreach (int i in idx)
            {
                double[] data = new double[mdc.Samples];
                Array.Copy(mdc.ModalRecordList[i].DaqStream.Stimulus, pretrigLen, data, 0, mdc.Samples);
                ret.Add(data);
            }

            return ret;

        }
        /// <summary>
        /// Shifts the chosen axis by the record's SyncShift when sync correction is on (by 0
        /// otherwise), then drops the pretrigger samples; any source other than X, including X_Y,
        /// reads Y.
        /// </summary>
        private List<double[]> GetSelectedResponseAtIndex(ModalDataContainer mdc, int sensorIdx, eModalPlotSource source, int index)
        {
            List<double[]> ret = new List<double[]>();
  
            int pretrigLen = (int)((mdc.Samples * mdc.PretriggerPercent) / 100.0);
            int syncCorrect = _syncCorrect == true ? mdc.ModalRecordList[index].SyncShift : 0;
            double[] data = new double[mdc.Samples];

            if (source == eModalPlotSource.X)
            {
                Array.Copy(ModalMath.ShiftArray(mdc.ModalRecordList[index].OpticalTriaxList[sensorIdx].X, syncCorrect), pretrigLen, data, 0, mdc.Samples);
                ret.Add(data);
            }
            else
            {
                Array.Copy(ModalMath.ShiftArray(mdc.ModalRecordList[index].OpticalTriaxList[sensorIdx].Y, syncCorrect), pretrigLen, data, 0, mdc.Samples);
                ret.Add(data);
            }
            
            return ret;
        }
        /// <summary>
        /// Multi-record form of GetSelectedResponseAtIndex: each checked record uses its own
        /// SyncShift.
        /// </summary>
        private List<double[]> GetSelectedResponse(ModalDataContainer mdc, int sensorIdx, eModalPlotSource source)
        {
            List<int> idx = GetSelectedIndices();
            List<double[]> ret = new List<double[]>();
            int pretrigLen = (int)((mdc.Samples * mdc.PretriggerPercent) / 100.0);
            foreach (int i in idx)
            {
                int syncCorrect = _syncCorrect == true ? mdc.ModalRecordList[i].SyncShift : 0;
                double[] data = new double[mdc.Samples];

                if (source == eModalPlotSource.X)
                {
                    Array.Copy(ModalMath.ShiftArray(mdc.ModalRecordList[i].OpticalTriaxList[sensorIdx].X, syncCorrect), pretrigLen, data, 0, mdc.Samples);
                    ret.Add(data);
                }
                else
                {
                    Array.Copy(ModalMath.ShiftArray(mdc.ModalRecordList[i].OpticalTriaxList[sensorIdx].Y, syncCorrect), pretrigLen, data, 0, mdc.Samples);
                    ret.Add(data);
                }
            }

            return ret;

        }
        /// <summary>
        /// Reference channel of each checked record with the same pretrigger trimming; it is not
        /// sync-shifted.
        /// </summary>
        private List<double[]> GetSelectedReference(ModalDataContainer mdc)
        {
            List<int> idx = GetSelectedIndices();
            List<double[]> ret = new List<double[]>();
            int pretrigLen = (int)((mdc.Samples * mdc.PretriggerPercent) / 100.0);
            foreach (int i in idx)
            {
                double[] data = new double[mdc.Samples];
                Array.Copy(mdc.ModalRecordList[i].DaqStream.Reference, pretrigLen, data, 0, mdc.Samples);
                ret.Add(data);
            }

            return ret;

        }

        /// <summary>
        /// One entry per row: a checked cell gives 1 and an unchecked one 0; Convert.ToInt32 turns
        /// true into 1 and a null cell into 0.
        /// </summary>
        private List<int> GetCheckboxValues()
        {
            List<int> ret = new List<int>();
            
            for (int i = 0; i < dataGridView1.RowCount; i++)
            {
                ret.Add(Convert.ToInt32(dataGridView1.Rows[i].Cells[1].Value));
            }
            return ret;
        }
        /// <summary>
        /// Indices of rows whose include value converts to 1; these feed every multi-record plot.
        /// </summary>
        private List<int> GetSelectedIndices()
        {
            List<int> ret = new List<int>();
            for (int i = 0; i < dataGridView1.RowCount; i++)
            {
                if (Convert.ToInt32(dataGridView1.Rows[i].Cells[1].Value) == 1)
                    ret.Add(i);
            }
            return ret;
        }

        /// <summary>
        /// Hides the dialog when there is no data. Otherwise it saves the include flags, rebuilds
        /// one row per record, and gives each new row the flag 1: three old flags [1,0,1] and five
        /// records give [1,0,1,1,1]. It then selects the last row for new data or keeps _recordIdx,
        /// and reloads the ROI combo. UpdateDataSet must have set the ROI list first.
        /// </summary>
        public void UpdatePlotControls(bool newData)
        {
            List<string> idName = new List<string>();
            if (_mdc == null || _mdc.ModalRecordList.Count == 0)
            {
                Visible = false;
                return;
            }

            int i = 0;
            int j = 0;
            List<int> checkBoxValues = GetCheckboxValues();
            // Clearing and adding rows raises SelectionChanged; the flag keeps UpdateDiscardButton
            // from moving _recordIdx or redrawing with half-built rows.
            _discardInProgress = true;
            dataGridView1.Rows.Clear();

            int size = _mdc.ModalRecordList.Count();

            foreach (ModalRecord x in _mdc.ModalRecordList)
            {
                i++;
                idName.Add(i.ToString());
                dataGridView1.Rows.Add(i.ToString());
            }
            

            // When the grid now has fewer rows than saved flags, totalCount is negative, the loop
            // does not run and the extra flags are ignored.
            int totalCount = dataGridView1.Rows.Count - checkBoxValues.Count;
            for(j =0; j < totalCount; j++)
            {
                checkBoxValues.Add(1);
            }

            _discardInProgress = false;

            if (checkBoxValues.Count > 0)
            {
                for (i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    dataGridView1.Rows[i].Cells[1].Value = checkBoxValues[i];
                }
            }

            // Setting CurrentCell raises SelectionChanged, which also goes through
            // UpdateDiscardButton; the explicit call makes sure the button text and plot follow
            // the chosen row.
            dataGridView1.CurrentCell = (newData == true) ? dataGridView1[0, size - 1] : dataGridView1[0, _recordIdx];
            UpdateDiscardButton();

            if (_rois.Count > 0)
            {
                cbRoi.DrawItem += DrawRoiComboItem;
                cbRoi.DrawMode = DrawMode.OwnerDrawFixed;
                cbRoi.DropDownStyle = ComboBoxStyle.DropDownList;
                cbRoi.Items.Clear();
                foreach (Roi roi in _rois)
                    cbRoi.Items.Add(roi);
            }
            // Re-applies the sensor index after the items are refilled, which triggers
            // CbRoi_SelectedIndexChanged and a draw.
            cbRoi.SelectedIndex = _sensorIdx;
            DrawPlot();
        }

        void CbFreqUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            _eModalPlotFreqUnits = (eModalPlotFreqUnits)cbFreqUnits.SelectedIndex;
            DrawPlot();
        }

        /// <summary>
        /// Converts magnitudes to decibels: 10 becomes 20 dB and 0.1 becomes -20 dB, while 0 gives
        /// negative infinity.
        /// </summary>
        private double[] ConvertToLog(double[] linearData)
        {
            double[] ret = new double[linearData.Length];
            for (int i = 0; i < linearData.Length; i++)
                ret[i] = 20 * Math.Log10(linearData[i]);
            return ret;
        }

        /// <summary>
        /// Native FFT entry points; Execute creates a descriptor for the input length, runs the
        /// forward transform, then destroys the descriptor, in that order.
        /// </summary>
        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern int MKLCreateDescriptor(int count);

        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern int MKLExecuteFFT_Forward(MKL_Complex8* input, MKL_Complex8* output);

        [DllImport("Calculations.dll", CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern void MKLDestroyDescriptor();

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public unsafe static extern int FFT(double* input, int numSamples, MKL_Complex16* output);

        /// <summary>
        /// Loads the samples as the real parts of a complex buffer and pins both buffers so the
        /// native transform can write into them. It returns the magnitude of the first half of the
        /// bins times 2: eight samples give four values.
        /// </summary>
        public unsafe void Execute(float[] original, out float[] mag)
        {
            MKLCreateDescriptor(original.Length);
            MKL_Complex8[] c_input = new MKL_Complex8[original.Length];

            for (int i = 0; i < original.Length; i++)
            {
                c_input[i].real = original[i];
            }
            MKL_Complex8[] c_output = new MKL_Complex8[original.Length];
            fixed (MKL_Complex8* p_input = c_input)
            {
                fixed (MKL_Complex8* p_output = c_output)
                {
                    MKLCreateDescriptor(original.Length);
                    MKLExecuteFFT_Forward(p_input, p_output);
                    MKLDestroyDescriptor();
                }
            }
            float cmag = 1.0f;
            mag = new float[original.Length / 2];
            for (int i = 0; i < mag.Length; i++)
            {
                mag[i] = (float)Math.Sqrt(c_output[i].real * c_output[i].real + c_output[i].imag * c_output[i].imag) * 2.0f * cmag;
            }
        }

        /// <summary>
        /// Multiplies each sample by 1 - cos(2πi/(len-1)), which is 0 at both ends and 2 at the
        /// middle (for len 5, the weights are 0, 1, 2, 1, 0). It then transforms and zeroes the
        /// first two bins, so the input needs at least four samples.
        /// </summary>
        private double[] GetSpectrum(double[] waveform)
        {
            
            int len = waveform.Length;
        
            float[] src = new float[waveform.Length];
            float[] mag = new float[waveform.Length / 2 + 1];

            for (int i=0;i<len;i++)
            {
                float ham = (float)(1.0 * (1.0 - Math.Cos(2.0 * Math.PI * i / (len - 1))));
                src[i] = (float)waveform[i] * ham;

            }
            Execute(src, out mag);

            mag[0] = 0.0f;
            mag[1] = 0.0f;
            return Array.ConvertAll(mag, x => (double)x);
        }



        /// <summary>
        /// Bin spacing is sampleRate/2 over the bin count: 1000 Hz and 512 bins give about 0.977
        /// Hz. The series stops before the first bin above half the frame rate; with a frame rate
        /// of 200, bin 103 (about 100.6 Hz) is the first past 100, so 103 points remain. If no bin
        /// passes that limit, MaxIndex stays 0 and the series is empty.
        /// </summary>
        void AddSpectrumPlot(double[] waveformIn, string name, double sampleRate)
        {
            
            double[] spectrum = GetSpectrum(waveformIn);

            if (_eModalPlotFreqUnits == eModalPlotFreqUnits.Log)
                spectrum = ConvertToLog(spectrum);

            // Determine frequency resolution
            double[] frequency = new double[spectrum.Length];
            double freqRes = sampleRate / 2.0 / frequency.Length;
            for(int i =0; i < frequency.Length; i++)
            {
                frequency[i] = i * freqRes;
            }
            int MaxIndex = 0;
            for (int i =0; i < frequency.Length; i++)
            {
                if(frequency[i] > _mdc.FrameRate / 2.0)
                {
                    MaxIndex = i;
                    break;
                }
            }
            Array.Resize(ref frequency, MaxIndex);
            Array.Resize(ref spectrum, MaxIndex);

            PlotSeries(frequency, spectrum, _model, name, plotColors[_seriesCount % plotColors.Length]);
            _seriesCount++;
        }

        /// <summary>
        /// Plots the full stored arrays, pretrigger included. For a response, each checked record
        /// adds the chosen axis, shifted by its SyncShift when sync correction is on, and adds its
        /// reference once per record when enabled; for a stimulus, it adds the raw stimulus.
        /// </summary>
        void DrawTimePlot()
        {
            cbFreqUnits.Visible = false;
            labelUnits.Visible = true;
            cbTimeUnits.Visible = true;
            if (_eSignalType == eSignalType.Response)
            {
                List<int> idx = GetSelectedIndices();
                foreach (int i in idx)
                {
                    ModalRecord record = _mdc.ModalRecordList[i];

                    int shift = 0;
                    switch (_eModalPlotSource)
                    {
                        case eModalPlotSource.X:
                            shift = _syncCorrect == true ? record.SyncShift : 0;
                            AddWavePlot(ModalMath.ShiftArray(record.OpticalTriaxList[_sensorIdx].X, shift), (i + 1).ToString(), _mdc.SampleRate);
                            break;
                        case eModalPlotSource.Y:
                            shift = _syncCorrect == true ? record.SyncShift : 0;
                            AddWavePlot(ModalMath.ShiftArray(record.OpticalTriaxList[_sensorIdx].Y, shift), (i + 1).ToString(), _mdc.SampleRate);
                            break;
                        case eModalPlotSource.X_Y:
                            shift = _syncCorrect == true ? record.SyncShift : 0;
                            AddWavePlot(ModalMath.ShiftArray(record.OpticalTriaxList[_sensorIdx].X, shift), (i + 1) + " (X)", _mdc.SampleRate);
                            AddWavePlot(ModalMath.ShiftArray(record.OpticalTriaxList[_sensorIdx].Y, shift), (i + 1) + " (Y)", _mdc.SampleRate);
                            break;
                    }
                    if (_showReference == true)
                        AddWavePlot(record.DaqStream.Reference, "Reference", _mdc.SampleRate);
                }
            }
            else
            {
                List<int> idx = GetSelectedIndices();
                foreach (int i in idx)
                {
                    ModalRecord record = _mdc.ModalRecordList[i];
                    AddWavePlot(record.DaqStream.Stimulus, (i + 1).ToString(), _mdc.SampleRate);
                }
            }
        }

        /// <summary>
        /// Spectrum counterpart of DrawTimePlot. It uses the whole unshifted arrays, pretrigger
        /// included, and names each series by its one-based record ID plus the axis when both are
        /// drawn.
        /// </summary>
        void DrawFreqPlot()
        {
            cbFreqUnits.Visible = true;
            labelUnits.Visible = true;
            cbTimeUnits.Visible = false;
            if (_eSignalType == eSignalType.Response)
            {
                List<int> idx = GetSelectedIndices();

                foreach (int i in idx)
                {
                    ModalRecord record = _mdc.ModalRecordList[i];

                    switch (_eModalPlotSource)
                    {
                        case eModalPlotSource.X:
                            AddSpectrumPlot(record.OpticalTriaxList[_sensorIdx].X, (i + 1).ToString(), _mdc.SampleRate);
                            break;
                        case eModalPlotSource.Y:
                            AddSpectrumPlot(record.OpticalTriaxList[_sensorIdx].Y, (i + 1).ToString(), _mdc.SampleRate);
                            break;
                        case eModalPlotSource.X_Y:
                            AddSpectrumPlot(record.OpticalTriaxList[_sensorIdx].X, (i + 1).ToString() + " (X)", _mdc.SampleRate);
                            AddSpectrumPlot(record.OpticalTriaxList[_sensorIdx].Y, (i + 1).ToString() + " (Y)", _mdc.SampleRate);
                            break;
                    }
                    if (_showReference == true)
                        AddSpectrumPlot(record.DaqStream.Reference, "Reference", _mdc.SampleRate);

                }
            }
            else
            {
                List<int> idx = GetSelectedIndices();
                foreach (int i in idx)
                {
                    ModalRecord record = _mdc.ModalRecordList[i];

                    AddSpectrumPlot(record.DaqStream.Stimulus, (i + 1).ToString(), _mdc.SampleRate);

                }

            }
        }
        private double[] GetContigStimulus()
        {
            int numRecords = _mdc.ModalRecordList.Count();
            int samples = _mdc.ModalRecordList[0].DaqStream.Stimulus.Length;
            double[] cStim = new double[numRecords * samples];
            for (int i = 0; i < numRecords; i++)
            {
                Array.Copy(_mdc.ModalRecordList[0].DaqStream.Stimulus, 0, cStim, i * samples, samples);
            }
            return cStim;
        }
        private void SwapInputOuput(ref List<double[]> input, ref List<double[]> output)
        {
            List<double[]> tmp = input;

            tmp = input;
            input = output;
            output = tmp;
        }
        private void DrawStabilizationDiagram()
        {
            List<double[]> input = GetSelectedStimulusAtIndex(_mdc, _recordIdx);
            List<double[]> output = GetSelectedResponseAtIndex(_mdc, _sensorIdx, _eModalPlotSource, _recordIdx);
            if (_bInvertedFRF)
                SwapInputOuput(ref input, ref output);

            ModalMath.FRF(input, output, _mdc.SampleRate, _mdc.ForceWindow, _mdc.ExponentialWindow);
        }

        /// <summary>
        /// Draws the FRF of the selected record for the chosen axis (both axes as separate traces
        /// for X_Y), then, for a single axis, an average FRF over all checked records in purple,
        /// and optionally the stimulus-to-reference FRF. _recordIdx and _sensorIdx must be valid
        /// indices into the record and triax lists.
        /// </summary>
        private void DrawFRFPlot()
        {
            ModalRecord record = _mdc.ModalRecordList[_recordIdx];
            DaqStream daqStream = record.DaqStream;
            OpticalTriax triax = record.OpticalTriaxList[_sensorIdx];

            int numRecords = _mdc.ModalRecordList.Count();
            int samples = record.DaqStream.Stimulus.Length;
            
            ModalMath.FRFDataset ds;
            
            List<double[]> stimulusSelected;
            List<double[]> responseAtIndex;
            List<double[]> responseSelected;
            List<double[]> reference;
            
            switch (_eModalPlotSource)
            {
                case eModalPlotSource.X:
                    stimulusSelected = GetSelectedStimulusAtIndex(_mdc, _recordIdx);
                    responseAtIndex = GetSelectedResponseAtIndex(_mdc, _sensorIdx, _eModalPlotSource, _recordIdx);
                    if (_bInvertedFRF)
                        SwapInputOuput(ref stimulusSelected, ref responseAtIndex);
                    ds = ModalMath.ComputeFRF(stimulusSelected, responseAtIndex, _mdc.SampleRate, _mdc.ForceWindow, _mdc.ExponentialWindow);
                    AddFRFPlot(ds.FRF, "X", _mdc.SampleRate);
                    break;
                case eModalPlotSource.Y:
                    stimulusSelected = GetSelectedStimulusAtIndex(_mdc, _recordIdx);
                    responseAtIndex = GetSelectedResponseAtIndex(_mdc, _sensorIdx, _eModalPlotSource, _recordIdx);
                    if (_bInvertedFRF)
                        SwapInputOuput(ref stimulusSelected, ref responseAtIndex);
                    ds = ModalMath.ComputeFRF(stimulusSelected, responseAtIndex, _mdc.SampleRate, _mdc.ForceWindow, _mdc.ExponentialWindow);
                    AddFRFPlot(ds.FRF, "Y", _mdc.SampleRate);
                    break;
                case eModalPlotSource.X_Y:
                    stimulusSelected = GetSelectedStimulusAtIndex(_mdc, _recordIdx);
                    responseAtIndex = GetSelectedResponseAtIndex(_mdc, _sensorIdx, eModalPlotSource.X, _recordIdx);
                    if (_bInvertedFRF)
                        SwapInputOuput(ref stimulusSelected, ref responseAtIndex);
                    ds = ModalMath.ComputeFRF(stimulusSelected, responseAtIndex, _mdc.SampleRate, _mdc.ForceWindow, _mdc.ExponentialWindow);
                    AddFRFPlot(ds.FRF, "X", _mdc.SampleRate);
                   
                    // The stimulus is fetched again because the swap above may have put the
                    // response in this variable.
                    stimulusSelected = GetSelectedStimulusAtIndex(_mdc, _recordIdx);
                    responseAtIndex = GetSelectedResponseAtIndex(_mdc, _sensorIdx, eModalPlotSource.Y, _recordIdx);
                    if (_bInvertedFRF)
                        SwapInputOuput(ref stimulusSelected, ref responseAtIndex);
                    ds = ModalMath.ComputeFRF(stimulusSelected, responseAtIndex, _mdc.SampleRate, _mdc.ForceWindow, _mdc.ExponentialWindow);
                    AddFRFPlot(ds.FRF, "Y", _mdc.SampleRate);

                    break;
            }

            stimulusSelected = GetSelectedStimulus(_mdc);
            responseSelected = GetSelectedResponse(_mdc, _sensorIdx, _eModalPlotSource);

            if (_eModalPlotSource != eModalPlotSource.X_Y && stimulusSelected.Count > 0)
            {
                if (_bInvertedFRF)
                    SwapInputOuput(ref stimulusSelected, ref responseSelected);
                ds = ModalMath.ComputeFRF(stimulusSelected, responseSelected, _mdc.SampleRate, _mdc.ForceWindow, _mdc.ExponentialWindow);
                AddFRFPlot(ds.FRF, "Average", _mdc.SampleRate, OxyColors.Purple, false);
            }
            // If inversion swapped the lists above, stimulusSelected now holds responses, so the
            // stimulus is fetched again before it is swapped with the reference here.
            if (_showReference == true && stimulusSelected.Count > 0)
            {
                reference = GetSelectedReference(_mdc);
                stimulusSelected = GetSelectedStimulus(_mdc);
                if (_bInvertedFRF)
                    SwapInputOuput(ref stimulusSelected, ref reference);
                ds = ModalMath.ComputeFRF(stimulusSelected, reference, _mdc.SampleRate, _mdc.ForceWindow, _mdc.ExponentialWindow);
                AddFRFPlot(ds.FRF, "Reference", _mdc.SampleRate, null, true);
            }
        }

        /// <summary>
        /// Computes coherence over all checked records from the stimulus and the selected response
        /// (Y when both axes are chosen). With reference enabled, it adds the stimulus-to-reference
        /// coherence. Nothing is drawn when no record is checked.
        /// </summary>
        void DrawCoherencePlot()
        {
            ModalMath.FRFDataset ds;
            List<double[]> input;

            List<double[]> selectedStimulus = GetSelectedStimulus(_mdc);
            List<double[]> selectedResponse = GetSelectedResponse(_mdc, _sensorIdx, _eModalPlotSource);
            if (selectedStimulus.Count > 0)
            {
                input = selectedStimulus;
                ds = ModalMath.ComputeFRF(input, selectedResponse, _mdc.SampleRate, _mdc.ForceWindow, _mdc.ExponentialWindow);
                AddCoherencePlot(ds.Coherence, "Coherence", _mdc.SampleRate, null);
            }

            if (_showReference == true && selectedStimulus.Count > 0)
            {
                List<double[]> reference = GetSelectedReference(_mdc);
                ds = ModalMath.ComputeFRF(selectedStimulus, reference, _mdc.SampleRate, _mdc.ForceWindow, _mdc.ExponentialWindow);
                AddCoherencePlot(ds.Coherence, "Reference", _mdc.SampleRate, null);
            }
        }

        /// <summary>
        /// Every redraw starts from an empty model so that the series and axes match the current
        /// options; the axes are added only after the series. The form is shown non-modally if it
        /// is hidden or unfocused, so any redraw can bring it back.
        /// </summary>
        public void DrawPlot()
        {
            UnloadPlot();
            switch (_eModalPlotType)
            {
                case eModalPlotType.Time:
                    DrawTimePlot();
                    break;
                case eModalPlotType.Bode:
                    DrawFreqPlot();
                    break;
                case eModalPlotType.FRF:
                    DrawFRFPlot();
                    break;
                case eModalPlotType.Coherence:
                    DrawCoherencePlot();
                    break;
                default:
                    Console.WriteLine("Unsupported Plot Type");
                    break;
            }
            LoadPlot();

            if (Visible == false || Focused == false)
                Show();
        }

        void CbDataSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            _eModalPlotSource = (eModalPlotSource)cbDataset.SelectedIndex;
            DrawPlot();
        }

        void CbPlotType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The response combo holds all four entries in enum order, the stimulus combo Time and Bode.
            _eModalPlotType = (eModalPlotType)(cbPlotType.SelectedIndex + (_eSignalType == eSignalType.Stimulus ? 1 : 0));

            // The time-units and frequency-units combos sit at the same position, so only the one
            // that fits the plot type is kept visible.
            if (_eModalPlotType == eModalPlotType.Bode || _eModalPlotType == eModalPlotType.FRF)
            {
                cbFreqUnits.Visible = true;
                labelUnits.Visible = true;
            }
            else
            {
                cbFreqUnits.Visible = false;
                labelUnits.Visible = false;
            }

            if(_eModalPlotType == eModalPlotType.Time)
            {
                cbTimeUnits.Visible = true;
                labelUnits.Visible = true;
            }
            else
            {
                cbTimeUnits.Visible = false;
            }

            DrawPlot();
        }

        /// <summary>
        /// Plots only as many points as the shorter array holds, so arrays of unequal length do not
        /// throw.
        /// </summary>
        private void PlotSeries(double[] dataX, double[] dataY, PlotModel model, string title, OxyColor color, MarkerType marker = MarkerType.None, int markerSize = 3)
        {

            var lineSeries = new LineSeries()
            {
                Title = title,
                Color = color,
                StrokeThickness = 1,
                MarkerType = marker,
                MarkerSize = markerSize,
                MarkerStroke = color,
            };

            int count;
            if (dataX.Length != dataY.Length)
            {
                count = dataX.Length > dataY.Length ? dataY.Length : dataX.Length;
            }
            else
            {
                count = dataX.Length;
            }
            
            for (int i = 0; i < count; i++)
            {
                lineSeries.Points.Add(new DataPoint(dataX[i], dataY[i ]));
            }
            model.Series.Add(lineSeries);
        }


        /// <summary>
        /// Attaches the series to a right-hand axis keyed "Secondary" and titled "N", and adds a
        /// new such axis on every call.
        /// </summary>
        private void PlotSeriesSecondary(double[] dataX, double[] dataY, PlotModel model, string title, OxyColor color, MarkerType marker = MarkerType.None, int markerSize = 3)
        {
            const string secYAxisKey = "Secondary";
            var newYAxis = new LinearAxis()
            {
                Position = AxisPosition.Right,
            };
            _model.Axes.Add(newYAxis);
            newYAxis.Key = secYAxisKey;
            newYAxis.Title = "N";
            var lineSeries = new LineSeries()
            {
                Title = title,
                Color = color,
                StrokeThickness = 1,
                MarkerType = marker,
                MarkerSize = markerSize,
                MarkerStroke = color,
            };
            lineSeries.YAxisKey = secYAxisKey;

            int count;
            if (dataX.Length != dataY.Length)
            {
                count = dataX.Length > dataY.Length ? dataY.Length : dataX.Length;
            }
            else
            {
                count = dataX.Length;
            }

            for (int i = 0; i < count; i++)
            {
                lineSeries.Points.Add(new DataPoint(dataX[i], dataY[i]));
            }
            model.Series.Add(lineSeries);
        }

        /// <summary>
        /// X values are sample numbers, scaled by 1/sampleRate when seconds are chosen: at 1000 Hz,
        /// sample 5 lands at 0.005 s. For velocity or acceleration, the data is converted from m/s²
        /// input to English units before plotting; the array called ydata holds the x values.
        /// </summary>
        public void AddWavePlot(double[] data, string plotname, double? sampleRate, bool Secondary = false)
        {

            double[] ydata = new double[data.Length];
            double tdscale = 1.0;
            if (sampleRate != null && _eModalPlotTimeUnits == eModalPlotTimeUnits.Secs)
                tdscale = (double)(1 / sampleRate);

            // The conversion is given the sample spacing in seconds, whichever x unit is chosen.
            // Displacement data is plotted unconverted.
            if (_eDisplayUnits == eModalPlotDisplayUnits.Velocity || _eDisplayUnits == eModalPlotDisplayUnits.Acceleration)
            {
                float[] floatData = Array.ConvertAll(data, x => (float)x);
                enAmplitudeUnits displayUnits = _eDisplayUnits == eModalPlotDisplayUnits.Velocity ? enAmplitudeUnits.InPerSec : enAmplitudeUnits.G;
                AmpDisplayUnit ampUnits;
                data = Array.ConvertAll(WaveformHelper.ConvertWfrmForDisplay(floatData, (double)(1 / (sampleRate ?? 1)), enAmplitudeUnits.MeterPerSecSq, displayUnits, enUnitSystem.English, false, out ampUnits), x => (double)x);
            }

            // Generate ydata
            for (int i = 0; i < data.Length; i++)
                ydata[i] = i * tdscale;

            if(Secondary==true)
                PlotSeriesSecondary(ydata, data, _model, plotname, plotColors[_seriesCount % plotColors.Length]);
            else
                PlotSeries(ydata, data, _model, plotname, plotColors[_seriesCount % plotColors.Length]);


            _seriesCount++;
        }

        /// <summary>
        /// Unlike AddSpectrumPlot, the spacing divides by the bin count minus one, so the last bin
        /// sits at sampleRate/2: 513 bins at 1000 Hz give 500/512 Hz. The same cut at half the
        /// frame rate follows, and a null color takes the next color in the cycle.
        /// </summary>
        void AddCoherencePlot(double[] spectrum, string name, double sampleRate, OxyColor? color)
        {
            double[] frequency = new double[spectrum.Length];
            double freqRes = sampleRate / 2.0 / (frequency.Length - 1);
            for (int i = 0; i < frequency.Length; i++)
            {
                frequency[i] = i * freqRes;
            }
            int MaxIndex = 0;
            for (int i = 0; i < frequency.Length; i++)
            {
                if (frequency[i] > _mdc.FrameRate / 2.0)
                {
                    MaxIndex = i;
                    break;
                }
            }
            Array.Resize(ref frequency, MaxIndex);
            Array.Resize(ref spectrum, MaxIndex);

            OxyColor plotColor;
            if (color == null)
                plotColor = plotColors[_seriesCount % plotColors.Length];
            else plotColor = (OxyColor)color;

            PlotSeries(frequency, spectrum, _model, name, plotColor);
            _seriesCount++;
        }

        /// <summary>
        /// Sets the sensor through the combo, so the selection handler updates _sensorIdx and
        /// redraws.
        /// </summary>
        public void SetRoiIndex(int index)
        {
            cbRoi.SelectedIndex = index;
        }
        /// <summary>
        /// Builds the two axes from the plot type, units and inversion, for example "dB (in/sec)/N"
        /// for a log velocity FRF. The coherence axis is clamped to 0 to 1.01. After assigning the
        /// model, focus moves to Continue.
        /// </summary>
        public void LoadPlot()
        {
            LinearAxis leftAxis = new LinearAxis();
            LinearAxis bottomAxis = new LinearAxis() { Position = AxisPosition.Bottom };
            switch (_eModalPlotType)
            {
                case eModalPlotType.Time:
                    if (_eModalPlotTimeUnits == eModalPlotTimeUnits.Samples)
                        bottomAxis.Title = "samples";
                    else
                        bottomAxis.Title = "secs";
                    switch(_eDisplayUnits)
                    {
                        case eModalPlotDisplayUnits.Acceleration:
                            leftAxis.Title = "g";
                            break;
                        case eModalPlotDisplayUnits.Velocity:
                            leftAxis.Title = "in/sec";
                            break;
                        case eModalPlotDisplayUnits.Displacement:
                            leftAxis.Title = "mil";
                            break;
                    }
                    break;
                case eModalPlotType.Bode:
                    bottomAxis.Title = "Hz";
                    switch (_eDisplayUnits)
                    {
                        case eModalPlotDisplayUnits.Acceleration:
                            leftAxis.Title = "g";
                            break;
                        case eModalPlotDisplayUnits.Velocity:
                            leftAxis.Title = "in/sec";
                            break;
                        case eModalPlotDisplayUnits.Displacement:
                            leftAxis.Title = "mil";
                            break;
                    }
                    break;
                case eModalPlotType.FRF:
                    bottomAxis.Title = "Hz";
                    leftAxis.Title = _eModalPlotFreqUnits == eModalPlotFreqUnits.Log ? "dB " : "";
                    switch (_eDisplayUnits)
                    {
                        case eModalPlotDisplayUnits.Acceleration:
                            leftAxis.Title += _bInvertedFRF == false ? "g/N" : "N/g";
                            break;
                        case eModalPlotDisplayUnits.Velocity:
                            leftAxis.Title += _bInvertedFRF == false ? "(in/sec)/N" : "N/(in/sec)";
                            break;
                        case eModalPlotDisplayUnits.Displacement:
                            leftAxis.Title += _bInvertedFRF == false ? "mil/N" : "N/mil";
                            break;
                    }
                    break;
                case eModalPlotType.Coherence:
                    bottomAxis.Title = "Hz";
                    leftAxis.Title = "Coherence";
                    leftAxis.AbsoluteMaximum = 1.01;
                    leftAxis.AbsoluteMinimum = 0.0;
                    leftAxis.Maximum = 1.01;
                    leftAxis.Minimum = 0.0;
                    break;
            }
            _model.Axes.Add(leftAxis);
            _model.Axes.Add(bottomAxis);
            plotView1.Model = _model;
            btnContinue.Select();
        }
        /// <summary>
        /// _model starts non-null and is reassigned here each time, so the null check always passes
        /// and every draw gets a new model.
        /// </summary>
        public void UnloadPlot()
        {
            _seriesCount = 0;
            if (_model != null)
            {
                _model = null;
                _model = new PlotModel();
            }
        }

        private void btnDiscard_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Removes the row, tells the owner which index was discarded, and keeps _recordIdx in
        /// range when the last row goes: removing row 4 of 5 leaves _recordIdx at 3. The rebuild
        /// then reads the remaining rows' flags, which have already shifted up with the removal.
        /// </summary>
        private void btnDiscard_Click_1(object sender, EventArgs e)
        {
            _discardInProgress = true;
            dataGridView1.Rows.RemoveAt(_recordIdx);
            _mkdd(false, _recordIdx);

            if (_recordIdx >= dataGridView1.Rows.Count)
                _recordIdx--;
            _discardInProgress = false;

            UpdatePlotControls(false);
        }

        /// <summary>
        /// Hides rather than closes, so the same instance is reused for the next data set.
        /// </summary>
        private void btnContinue_Click(object sender, EventArgs e)
        {
            _mkdd(true, -1);

            Visible = false;
        }

        /// <summary>
        /// Opens modally for the current record and sensor; changes come back through
        /// OnWindowChanged.
        /// </summary>
        private void btnWindowSettings_Click(object sender, EventArgs e)
        {
            new ModalWindowDlg(_mawcd, _mdc, _recordIdx, _sensorIdx).ShowDialog();
        }

        /// <summary>
        /// The space bar acts as Continue.
        /// </summary>
        private void ModalPlotDlg_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ' ')
            {
                btnContinue.PerformClick();
                e.Handled = true;
            }
        }

        /// <summary>
        /// This checkbox is hidden by the designer and shown only for responses with diagnostic
        /// features on; with those features off, sync correction stays on.
        /// </summary>
        private void cbSyncCorrect_CheckedChanged(object sender, EventArgs e)
        {
            if (_diagFeatures== true)
                _syncCorrect = cbSyncCorrect.Checked;
            else _syncCorrect = true;

            DrawPlot();
        }

        /// <summary>
        /// Labels are renamed before the redraw, so the FRF name and the axis units match the
        /// swapped computation.
        /// </summary>
        private void cbInvertOutputInput_CheckedChanged(object sender, EventArgs e)
        {
            _bInvertedFRF = cbInvertOutputInput.Checked;
            UpdateFRFLabels();
            DrawPlot();
        }

        /// <summary>
        /// Opens a non-modal map window for the selected record only.
        /// </summary>
        private void btnFRFMap_Click(object sender, EventArgs e)
        {
            new FRFMapDlg(_mdc.ModalRecordList[_recordIdx]).Show();
        }
        #endregion
    }
}
