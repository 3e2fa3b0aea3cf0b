using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls.Properties;
using QUAVIREX.Calculations;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// This control manages a gridded list of available frequencies from which the user can select a set of their
    /// choosing (between which filtered recordings will be created).  Users can also add a frequency not already
    /// existing in the list.
    /// </summary>
    public partial class TopFreqSelectionList : UserControl
    {
        private readonly bool _touchUIMode;

        #region events and delegates

        public delegate void SpecTypeChangedHandler(object sender, enMotMapSpecType type);
        public event SpecTypeChangedHandler SpecTypeChanged;
        #endregion events and delegates

        #region Members

        private int _lastSelectedRow= -1;
        private float[] _arFreqs;
        private System.Data.DataSet _ds;
        private List<TopFreqContainer> _availItems;
        private TopFreqContainer _currentSelItem;
        TopFreqSelectedDelegate _tfsd;
        TopFreqChangedDelegate _tfcd;
        private DataTable _dt;
        private float _deltaFreq;
        private float _fmax;
        private string _originalFilename;

        private const string QUAVIREX_EXT = ".quavirex";
        private const string LOW_FRQ_COL_Hz = "Low Frequency (Hz)";
        private const string HI_FRQ_COL_Hz = "High Frequency (Hz)";
        private const string LOW_FRQ_COL_CPM = "Low Frequency (CPM)";
        private const string HI_FRQ_COL_CPM = "High Frequency (CPM)";
        private const string SEL_COL = "Selected";
        private const string FILENAME_COL = "Filename";
        private const string BASE_FREQ_COL = "Base Frequency";
        private const int LOW_FRQ_COL = 3;
        private const int HI_FRQ_COL = 4;
        private const string FORMAT_STRING_HZ = "0.00";
        private const string FORMAT_STRING_CPM = "0.0";
        private enFreqUnits _freqUnits;
        private bool _updateInProgress;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Constructor for the TopFreqSelectionList class.
        /// </summary>
        /// <param name="tfsd">The delegate to be called when a frequency is selected</param>
        public TopFreqSelectionList(TopFreqSelectedDelegate tfsd, TopFreqChangedDelegate tfcd, bool touchUIMode = false)
        {
            _touchUIMode = touchUIMode;
            InitializeComponent();

            _tfsd = tfsd;
            _tfcd = tfcd;
            
            //make editor initiate after single click
            gridView.OptionsBehavior.Editable = true;
            gridView.OptionsCustomization.AllowSort = false;
            gridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(gridView_ShowingEditor);
            gridView.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(gridView_CellValueChanged);
            gridView.OptionsSelection.MultiSelect = false;
            gridView.OptionsCustomization.AllowFilter = false;
            gridView.OptionsMenu.ShowAutoFilterRowItem = false;
            gridView.Appearance.Row.Font = new Font("Segoe UI", 9);

            gridView.Click += new EventHandler(gridView_Click);
            gridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(GridView_SelectionChanged);

            _updateInProgress = false;
        }

        /// <summary>
        /// This method populates the top frequencies grid with the top frequencies selected
        /// </summary>
        /// <param name="spec">This spectrum derived from the displayed waveform demodulation</param>
        /// <param name="deltaFreq">This delta frequency of the original waveform in Hz</param>
        /// <param name="originalFilename"></param>
        /// <param name="freqUnits">CPM or Hz</param>
        /// <param name="specType">The motor map spectrum type</param>
        /// <returns>List::The available frequencies that are selected </returns>
        public List<TopFreqContainer> Populate(float[] spec, float deltaFreq, string originalFilename, enFreqUnits freqUnits, enMotMapSpecType specType)
        {  
            _deltaFreq = deltaFreq;
            _fmax = (spec.Length - 1) * _deltaFreq;

            _originalFilename = originalFilename;

            _freqUnits = freqUnits;
            if (cmbMode.SelectedIndex != (int)specType)
            {
                cmbMode.SelectedIndex = (int)specType;
            }

            // Copy the spec array starting from the third element (in order to avoid the DC)
            double[] subArray = new double[spec.Length - 2];
            // subArray drops bins 0 and 1, so peak coordinates and the mean and std are taken over
            // bins 2 and up; spec must hold at least 3 elements or the array length goes negative.
            Array.Copy(spec, 2, subArray, 0, subArray.Length);

            // Get the mean and standard deviation of the spectrum
            double mean;
            double std;
            MathHelper.StandardDeviation(subArray, out mean, out std);

            //initialize peak object
            PeakUtil pk = new PeakUtil(null);

            // Convert the peak array to a float array to finding the peaks will work
            float[] floatSubArray = Array.ConvertAll(subArray, x => (float)x);

            // Get the peaks
            Peak[] speakPosList = pk.PeakList(10, floatSubArray, deltaFreq, deltaFreq * 2);
            // When no peaks are found this returns null, and _availItems and the grid keep the
            // contents of the previous call.
            _arFreqs = new float[speakPosList.Length];
            if (speakPosList.Length == 0)
            {
                return null;
            }

            // Loop through the peak array
            _availItems = new List<TopFreqContainer>();
            for (int i = 0; i < speakPosList.Length; i++)
            {
                Peak p = speakPosList[i];
                float speakPosVaue = p.Amplitude;
                // Only peaks above mean + 0.5*std are kept, so with a flat spectrum (std near
                // zero) peaks barely over the mean still pass, and with few strong peaks fewer
                // than ten rows appear.
                if (speakPosVaue > mean + 0.5 * std)
                {
                    //get peak frequency
                    float peakCoord = p.Coordinate;
                    //get peak bin
                    int peakBin = (int)Math.Round(p.Coordinate / deltaFreq);

                    //search lower bound
                    int lowBin = peakBin - 1;
                    float a = speakPosVaue;
                    // Walk downward while the spectrum keeps falling; the first bin that rises
                    // above the previous one ends the walk and becomes the low edge. The walk
                    // never goes below bin 2, so the band never reaches DC.
                    for (; lowBin >= 2; lowBin--) //bin index starts at 2
                    {
                        if (spec[lowBin] > a)
                        {
                            break;
                        }
                        else
                        {
                            a = spec[lowBin];
                        }
                        // This extra check stops at bin 2 before the loop decrement runs, so
                        // lowBin stays at 2 instead of ending at 1.
                        if (lowBin <= 2) break; //bin index starts at 2
                    }
                    float lowBinFreq = lowBin * deltaFreq;

                    int highBin = peakBin + 1;
                    a = speakPosVaue;
                    // Mirror of the lower walk: climb while values fall, stopping at the first
                    // rise or at the last bin.
                    for (; highBin < spec.Length; highBin++)
                    {
                        if (spec[highBin] > a)
                        {
                            break;
                        }
                        else
                        {
                            a = spec[highBin];
                        }
                        // The break keeps highBin at spec.Length-1 instead of letting the loop
                        // increment it past the end of spec, so highBinFreq never exceeds _fmax.
                        if (highBin >= spec.Length-1) break;
                    }
                    // The band edges are the bins where the walk stopped, so the band covers the
                    // whole falling skirt on each side of the peak. With deltaFreq 0.5 Hz and
                    // edges at bins 20 and 30, the band is 10.0 to 15.0 Hz.
                    float highBinFreq = highBin*deltaFreq;
                    //convert to proper unit
                    double amplUtilue = FreqUtility.ConvertToDisplayFreqUnits(peakCoord, freqUnits);
                    
                    string freqUnitsFilePart, formatString;
                    if (freqUnits == enFreqUnits.Hz)
                    {
                        freqUnitsFilePart = "Hz";
                        formatString = FORMAT_STRING_HZ;
                    }
                    else
                    {
                        freqUnitsFilePart = "CPM";
                        formatString = FORMAT_STRING_CPM;
                    }
                    
                    // The file name carries the peak in display units, e.g. "filter_12.30 Hz BP"
                    // or "filter_738.0 CPM BP". Only the file name part is kept for the grid.
                    string candidateFilename = FileHelpers.BuildIncrementedFilename(originalFilename, "filter_" + amplUtilue.ToString(formatString) + " " + freqUnitsFilePart + " BP", null);
                    _availItems.Add(new TopFreqContainer(true, Path.GetFileName(candidateFilename),
                                                    peakCoord, lowBinFreq, highBinFreq));
                }
            }

            // When no peak passes the threshold the method returns null, but _availItems has
            // already been replaced with the empty list while the grid still shows the old rows.
            if (_availItems.Count == 0)
            {
                return null;
            }

            // The selection is cleared so that the next AnnouceSelection always raises _tfsd for
            // the first row picked from the new list.
            _currentSelItem = null;
            //Populate the grid
            PopulateGrid();

            return _availItems;
        }

        /// <summary>
        /// This method populates the top frequencies grid with the top frequencies selected
        /// </summary>
        /// <param name="spec">This spectrum derived from the displayed waveform demodulation</param>
        /// <param name="deltaFreq">This delta frequency of the original waveform in Hz</param>
        /// <param name="freq">Frequency of each peak (1xrpm prominent as provided by API) in Hz</param>
        /// <param name="freqUnits">CPM or Hz</param>
        /// <param name="specType">The motor map spectrum type</param>
        /// <returns>List::The available frequencies that are selected </returns>
        public List<TopFreqContainer> Populate(float[] spec, float[] freq, float[] ampl, float[] occPct, float deltaFreq, string originalFilename, enFreqUnits freqUnits, enMotMapSpecType specType)
        {  
            _deltaFreq = deltaFreq;
            _fmax = (spec.Length - 1) * _deltaFreq;

            _originalFilename = originalFilename;

            _freqUnits = freqUnits;
            if (cmbMode.SelectedIndex != (int)specType)
            {
                cmbMode.SelectedIndex = (int)specType;
            }

            // Copy the spec array starting from the third element (in order to avoid the DC)
            double[] subArray = new double[spec.Length - 2];
            Array.Copy(spec, 2, subArray, 0, subArray.Length);

            // Get the mean and standard deviation of the spectrum
            double mean;
            double std;
            MathHelper.StandardDeviation(subArray, out mean, out std);

            // Build the peak list (at most 10) from the supplied frequencies and amplitudes
            Peak[] speakPosList = new Peak[freq.Length >= 10 ? 10 : freq.Length];
            for (int i = 0; i < speakPosList.Length; i++)
            {
                speakPosList[i] = new Peak(freq[i], ampl[i]);
            }

            _arFreqs = new float[speakPosList.Length];
            if (speakPosList.Length == 0)
            {
                return null;
            }

            // Loop through the peak array
            _availItems = new List<TopFreqContainer>();
            for (int i = 0; i < speakPosList.Length; i++)
            {
                Peak p = speakPosList[i];
                float speakPosVaue = p.Amplitude;
                if (speakPosVaue > mean + 0.5 * std)
                {
                    
                    //NOTE: API corresponds, on average, with the 1xrpm peak but it is possible the peak is at 2x, 3x, or a fraction. 
                    // If harmonics or fractional freqs are shown to the user, this will cause a mismatch between the graphical location
                    // on the spec plot and the start-stop bounds of the filter, if its filter freq is set to whatever the API found.
                    // Also, just because the peak may be a subharmonic during initial load, that does not mean, 1xrpm has not been used
                    // as a demod or filter freq by the user at some point.
                    // However, once the list is populated, the user is welcome to set the filter freq to the actual spectrum peak they want,
                    // such as the 1xrpm.
                    //get peak frequency
                    float peakCoord = p.Coordinate;
                    // The fixed band of ±deltaFreq is one bin on each side. For example, a peak at
                    // 25.0 Hz with deltaFreq 0.5 Hz gives a band of 24.5 to 25.5 Hz. The band is
                    // not clamped to bin 2 or to _fmax.
                    float lowBinFreq = peakCoord - deltaFreq;
                    float highBinFreq = peakCoord + deltaFreq;

                    //convert to proper unit
                    double amplUtilue = FreqUtility.ConvertToDisplayFreqUnits(peakCoord, freqUnits);
                    
                    string freqUnitsFilePart, formatString;
                    if (freqUnits == enFreqUnits.Hz)
                    {
                        freqUnitsFilePart = "Hz";
                        formatString = FORMAT_STRING_HZ;
                    }
                    else
                    {
                        freqUnitsFilePart = "CPM";
                        formatString = FORMAT_STRING_CPM;
                    }
                    
                    string candidateFilename = FileHelpers.BuildIncrementedFilename(originalFilename, "filter_" + amplUtilue.ToString(formatString) + " " + freqUnitsFilePart + " BP", null);
                    _availItems.Add(new TopFreqContainer(true, Path.GetFileName(candidateFilename),
                                                    peakCoord, lowBinFreq, highBinFreq));
                }
            }

            if (_availItems.Count == 0)
            {
                return null;
            }

            _currentSelItem = null;
            //Populate the grid
            PopulateGrid();

            return _availItems;
        }


        #endregion

        #region Methods

        /// <summary>
        /// This method populates the grid with the available items.
        /// </summary>
        public void PopulateGrid()
        {
            //Create a data table
            _dt = new DataTable();
            _dt.Columns.Add(SEL_COL, typeof(bool));
            _dt.Columns.Add(BASE_FREQ_COL, typeof(string));
            _dt.Columns.Add(FILENAME_COL, typeof(string));
            // Only the captions change with the unit. Values are stored in the grid already
            // converted, and indexes 3 and 4 stay the same.
            if(_freqUnits==enFreqUnits.Hz)
            {
                _dt.Columns.Add(LOW_FRQ_COL_Hz, typeof(float));
                _dt.Columns.Add(HI_FRQ_COL_Hz, typeof(float));
            }
            else
            {
                _dt.Columns.Add(LOW_FRQ_COL_CPM, typeof(float));
                _dt.Columns.Add(HI_FRQ_COL_CPM, typeof(float));
            }
            _dt.Columns.Add("Id", typeof(Guid));

            foreach (TopFreqContainer container in _availItems)
            {
                AddRow(container);
            }

            //Now add the data table to the data set
            _ds = new System.Data.DataSet();
            _ds.Tables.Add(_dt);

            //Attach the grid
            grid.DataSource = this._ds.Tables[0];

            gridView.Columns[SEL_COL].Width = 20;
            gridView.Columns[SEL_COL].Caption = " ";
            gridView.Columns[BASE_FREQ_COL].Width = 50;
            gridView.Columns[LOW_FRQ_COL].Width = 60;
            gridView.Columns[HI_FRQ_COL].Width = 60;
            gridView.Columns["Id"].Visible = false;
            ShowFocusedRow();
            // The first row is treated as the active row for UpdateActiveRow and clamp writes
            // until the user picks another one.
            _lastSelectedRow = 0;
            
        }
        #endregion Methods 
        /// <summary>
        /// This method Adds a row to the data table grid
        /// </summary>
        /// <param name="tfc">The TopFreqContainer</param>
        private void AddRow(TopFreqContainer tfc)
        {
            float freqLowDisplay = tfc.FreqLow;
            float freqHighDisplay = tfc.FreqHigh;
            float baseFreqDisplay = tfc.BaseFreq;
            string decDigitsStr;
            int decDigits;
            string freqUnits;
            if(_freqUnits==enFreqUnits.CPM)
            {
                freqLowDisplay *= 60;
                freqHighDisplay *= 60;
                baseFreqDisplay *= 60;
                decDigitsStr = "0.0";
                decDigits = 1;
                freqUnits = Resources.ID_CPM;
            }
            else
            {
                decDigitsStr = "0.00";
                decDigits = 2;
                freqUnits = Resources.ID_Hz;
            }
            // The order of this array must match the order of the columns in PopulateGrid.
            _dt.Rows.Add(new object[] { tfc.Selected, baseFreqDisplay.ToString(decDigitsStr) + " " + freqUnits, tfc.Filename,
                Math.Round(freqLowDisplay, decDigits), Math.Round(freqHighDisplay, decDigits), tfc.Id });
        }
        #region Event Handlers

        /// <summary>
        /// This event handler handles the "Resize" event for the TopFreqSelectionList.
        /// </summary>
        /// <param name="sender">Standard object sender parameter for the "Resize" event.</param>
        /// <param name="e">Standard event arguments for the "Resize" event.</param>
        private void TopFreqSelectionList_Resize(object sender, EventArgs e)
        {
            //Reset the dimensions of the grid and the positions of the buttons
            this.grid.Size = new Size(this.ClientSize.Width - 35, this.ClientSize.Height - 75);
            this.buttonAddFreq.Location = new System.Drawing.Point(this.ClientSize.Width - 125, this.ClientSize.Height - 32);
            this.buttonDeselect.Location = new System.Drawing.Point(this.buttonDeselect.Location.X, this.ClientSize.Height - 32);
        }

        /// <summary>
        /// This method gets the list of top frequencies which are selected in the grid
        /// </summary>
        /// <returns></returns>
        public List<TopFreqContainer> GetSelectedFreqs()
        {
            List<TopFreqContainer> list = new List<TopFreqContainer>();
            foreach (TopFreqContainer tfc in _availItems)
            {
                if (tfc.Selected)
                {
                    list.Add(tfc);
                }
            }
            return list;
        }
        #endregion Event Handlers
        /// <summary>
        /// This method work whenever a cell gets changed and ensures the new frequency (or frequency range) selected is valid
        /// and then updates the parallel list of top frequencies (_availItems)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridView_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            // Set while the code writes a clamped or synced value back to the grid, so that the
            // write does not come back in here and clamp again or fire _tfcd twice.
            if (_updateInProgress)
            {
                return;
            }
            TopFreqContainer tfc = null;
            //Find the Id
            object[] arr = ((DataRowView)this.gridView.GetRow(e.RowHandle)).Row.ItemArray;
            foreach (TopFreqContainer container in _availItems)
            {
                // Rows are matched to containers by the hidden Guid column at index 5, not by row
                // position.
                if (container.Id == (Guid)arr[5])
                {
                    tfc = container;
                }
            }

            if (tfc != null)
            {
                if (e.Column == gridView.Columns[FILENAME_COL])
                {
                    string newFn = (string)arr[2];

                    // The name checks run in this order, and each one that changes the cell
                    // returns early. The SetRowCellValue call raises this handler again with the
                    // corrected name, which is then checked from the top.
                    if(!newFn.EndsWith(QUAVIREX_EXT, StringComparison.OrdinalIgnoreCase))
                    {
                        System.Windows.Forms.MessageBox.Show("QUAVIREX Recording must end in \".quavirex\".", "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        gridView.SetRowCellValue(e.RowHandle, e.Column, tfc.Filename);
                        return;
                    }
                    string nameWithoutExt = Path.GetFileNameWithoutExtension(newFn);
                    if (nameWithoutExt.EndsWith(" "))
                    {
                        System.Windows.Forms.MessageBox.Show("Recording names cannot end with a blank space.  Blank space(s) will be removed.", "Rename Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        
                        var trimNewFn = nameWithoutExt.TrimEnd(' ');
                        gridView.SetRowCellValue(e.RowHandle, e.Column, trimNewFn + QUAVIREX_EXT);
                        return;
                    }
                    if (newFn.EndsWith(".quavirex.quavirex", StringComparison.OrdinalIgnoreCase))
                    {
                        // Cutting the last 4 characters of ".quavirex.quavirex" leaves
                        // ".quavirex.ralv", which fails the extension check on the re-entry and
                        // shows the error box.
                        newFn = newFn.Substring(0, newFn.Length - 4);
                        gridView.SetRowCellValue(e.RowHandle, e.Column, newFn);
                        return;
                    }
                    if (newFn.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Specified name contains one or more characters that are invalid for files.", "Rename Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        gridView.SetRowCellValue(e.RowHandle, e.Column, tfc.Filename);
                        return;
                    }
                    // The container takes the name only after every check has passed.
                    tfc.Filename = (string)arr[2];
                }
                else
                    if (e.Column == gridView.Columns[LOW_FRQ_COL])
                    {
                        // The cell holds display units, so CPM is divided by 60 back to Hz before
                        // comparing with BaseFreq and deltaFreq, which are in Hz.
                        float newFreq = (float)arr[LOW_FRQ_COL];
                        if(_freqUnits==enFreqUnits.CPM)
                        {
                            newFreq /= 60;
                        }
                        // The low edge is kept between 2*deltaFreq (the first bin not dropped as
                        // DC) and the base frequency. The clamped value is written back in display
                        // units.
                        if (newFreq > _currentSelItem.BaseFreq)
                        {
                            newFreq = _currentSelItem.BaseFreq;
                            float freqDisplay = newFreq;
                            int decDigits = 2;
                            if(_freqUnits==enFreqUnits.CPM)
                            {
                                freqDisplay *= 60;
                                decDigits = 1;
                            }
                            _updateInProgress = true;
                            // The write-back goes to _lastSelectedRow, not e.RowHandle, so it
                            // relies on the edited row being the one last announced.
                            gridView.SetRowCellValue(this._lastSelectedRow, gridView.Columns[LOW_FRQ_COL], Math.Round(freqDisplay, decDigits));
                            _updateInProgress = false;
                        }
                        else
                            if (newFreq < 2*_deltaFreq)
                            {
                                newFreq = 2*_deltaFreq;
                                float freqDisplay = newFreq;
                                int decDigits = 2;
                                if(_freqUnits==enFreqUnits.CPM)
                                {
                                    freqDisplay *= 60;
                                    decDigits = 1;
                                }
                                _updateInProgress = true;
                                gridView.SetRowCellValue(this._lastSelectedRow, gridView.Columns[LOW_FRQ_COL], Math.Round(freqDisplay, decDigits));
                                _updateInProgress = false;
                            }
                        // Only the cell is written in display units; FreqLow is stored in Hz.
                        tfc.FreqLow = newFreq;
                        _tfcd(tfc);
                    }
                    else
                        if (e.Column == gridView.Columns[HI_FRQ_COL])
                        {
                            float newFreq = (float)arr[HI_FRQ_COL];
                            if(_freqUnits==enFreqUnits.CPM)
                            {
                                newFreq /= 60;
                            }
                            // The high edge is kept between the base frequency and _fmax, the
                            // frequency of the last bin.
                            if (newFreq < _currentSelItem.BaseFreq)
                            {
                                newFreq = _currentSelItem.BaseFreq;
                                float freqDisplay = newFreq;
                                int decDigits = 2;
                                if(_freqUnits==enFreqUnits.CPM)
                                {
                                    freqDisplay *= 60;
                                    decDigits = 1;
                                }
                                _updateInProgress = true;
                                gridView.SetRowCellValue(this._lastSelectedRow, gridView.Columns[HI_FRQ_COL], Math.Round(freqDisplay, decDigits));
                                _updateInProgress = false;
                            }
                            else
                                if (newFreq > _fmax)
                                {
                                    newFreq = _fmax;
                                    float freqDisplay = newFreq;
                                    int decDigits = 2;
                                    if(_freqUnits==enFreqUnits.CPM)
                                    {
                                        freqDisplay *= 60;
                                        decDigits = 1;
                                    }
                                    _updateInProgress = true;
                                    gridView.SetRowCellValue(this._lastSelectedRow, gridView.Columns[HI_FRQ_COL], Math.Round(freqDisplay, decDigits));
                                    _updateInProgress = false;
                                }

                            // As with FreqLow, the value is stored in Hz.
                            tfc.FreqHigh = newFreq;
                            _tfcd(tfc);
                        }
                        else if (e.Column == gridView.Columns[SEL_COL])
                        {
                            tfc.Selected = (bool)arr[0];
                        }
            }

        }


        /// <summary>
        /// This method shows the focused row.  We need to retain the focused row even when the control loses focus. 
        /// and show the other rows as read only.  All that can be selected is the main row.
        /// </summary>
        private void ShowFocusedRow()
        {
            gridView.OptionsView.ShowIndicator = false;
            gridView.OptionsSelection.EnableAppearanceFocusedCell = true;
            gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
            gridView.OptionsSelection.EnableAppearanceHideSelection = true;
            gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
        }


        private void gridView_ShowingEditor(object sender, CancelEventArgs e)
        {
            // The base frequency column is display-only text, so its editor is always cancelled.
            if (gridView.FocusedColumn == gridView.Columns[BASE_FREQ_COL])
            {
                e.Cancel = true;
                return;
            }

            // Opening an editor also announces the row, so _currentSelItem is set before any value
            // is changed in it.
            AnnouceSelection();
        }
        private void grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (!gridView.IsEditing && e.KeyCode == Keys.F2)
            {
                RenameCurrentItem();
            }
        }

        public void RenameCurrentItem()
        {
            gridView.FocusedColumn = gridView.Columns[FILENAME_COL];
            gridView.ShowEditor();
        }
        private void gridView_Click(Object sender, EventArgs e)
        {
            AnnouceSelection();
        }
        private void GridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            AnnouceSelection();
        }

        /// <summary>
        /// This method Announces that a selection has occourred.
        /// </summary>
        private void AnnouceSelection()
        {
            int focusedRowHandle = gridView.FocusedRowHandle;
            if(focusedRowHandle<0)
            {
                return;
            }
            TopFreqContainer originalCont = null;
            if (_currentSelItem != null)  
            {
                // A copy of the previous selection is taken, because _currentSelItem is cleared
                // next and only the Id is needed for the comparison.
                originalCont = new TopFreqContainer(_currentSelItem);
            }
            _currentSelItem = null;
            int row = gridView.FocusedRowHandle;
            gridView.ClearSelection();
            gridView.SelectRow(row);

            if (gridView.RowCount <= 0) return;
            ShowFocusedRow();
            // With no delegate, _lastSelectedRow and _currentSelItem are never updated, so edits
            // to the frequency columns would dereference a null _currentSelItem.
            if (_tfsd == null) 
            {
                return;
            }
            _lastSelectedRow = gridView.FocusedRowHandle;
            int[] selRows = gridView.GetSelectedRows();
            for (int i = 0; i < selRows.Length; i++)
            {
                object[] arr = ((DataRowView)this.gridView.GetRow(selRows[i])).Row.ItemArray;
                foreach (TopFreqContainer container in _availItems)
                {
                    if (container.Id == (Guid)arr[5])
                    {
                        this._currentSelItem = container;
                    }
                }

                if (_currentSelItem != null)
                {
                    break;
                }
            }

            if (_currentSelItem != null)
            {
                if ((originalCont != null && originalCont.Id != _currentSelItem.Id) ||
                    originalCont == null)
                {
                    //Announce the selection - the calling method is responsible for generating the image for 
                    //the selected frequency.
                    _tfsd(_currentSelItem);
                }
            }
        }

        /// <summary>
        /// This method allows us to update the active grid row.  This method gets called whenever the user resizes the 
        /// active lines, and the actual lims will always be equal to or larger than what the user visually indicates.
        /// </summary>
        /// <param name="tfc">The top frequency container</param>
        public void UpdateActiveRow(TopFreqContainer tfc)
        {
            try
            {
                _updateInProgress = true;
                float freqLowDisplay = tfc.FreqLow;
                float freqHighDisplay = tfc.FreqHigh;
                int decDigits;
                if(_freqUnits==enFreqUnits.CPM)
                {
                    freqLowDisplay *= 60;
                    freqHighDisplay *= 60;
                    decDigits = 1;
                }
                else
                {
                    decDigits = 2;
                }
                gridView.SetRowCellValue(_lastSelectedRow, gridView.Columns[LOW_FRQ_COL], Math.Round(freqLowDisplay, decDigits));
                gridView.SetRowCellValue(_lastSelectedRow, gridView.Columns[HI_FRQ_COL], Math.Round(freqHighDisplay, decDigits));
                _updateInProgress = false;
            }
            catch (Exception e)
            {
                // Any exception is swallowed, and _updateInProgress can then stay true, which
                // blocks later cell edits.
                e.ToString();
            }
        }
        
        
        /// <summary>
        /// This sethod provides the user the ability to select any frequency within the range of the spectrum.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonAddFreq_Click(object sender, EventArgs e)
        {
            AddFrequencyDlg afd = new AddFrequencyDlg(_deltaFreq, _fmax, _availItems, _freqUnits, _touchUIMode);
            if (afd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                float newF = afd.GetRequestedFrequency();
                // A new frequency gets a band of ±2 bins, held to bin 2 at the bottom and the last
                // bin at the top. With deltaFreq 0.5 Hz, 30.0 Hz gives bin 60 and a band of 29.0
                // to 31.0 Hz.
                int requestedBinIndex = (int)Math.Round(newF / _deltaFreq);
                int loBin = requestedBinIndex - 2;
                if (loBin < 2)
                {
                    loBin = 2;
                }
                float loF = loBin * _deltaFreq;
                int hiBin = requestedBinIndex + 2;
                if (hiBin > (int)Math.Round((_fmax / _deltaFreq)))
                {
                    hiBin = (int)Math.Round((_fmax / _deltaFreq));
                }
                float hiF = hiBin * _deltaFreq;

                string freqUnitsFilePart, formatString;
                if (_freqUnits == enFreqUnits.Hz)
                {
                    freqUnitsFilePart = "Hz";
                    formatString = FORMAT_STRING_HZ;
                }
                else
                {
                    freqUnitsFilePart = "CPM";
                    formatString = FORMAT_STRING_CPM;
                }
                
                // newF is formatted directly with the display-unit format, so in CPM mode the name
                // uses the value as returned by the dialog.
                string candidateFilename = FileHelpers.BuildIncrementedFilename(_originalFilename, "filter_" + newF.ToString(formatString) + " " + freqUnitsFilePart + " BP", null);
                TopFreqContainer tfc = new TopFreqContainer(true, Path.GetFileName(candidateFilename), newF, loF, hiF);
                // The row is added to _dt and the container to _availItems, so the two stay in
                // step. Focusing the last row assumes the grid shows rows in the order they were
                // inserted, since sorting is turned off.
                AddRow(tfc);
                this._availItems.Add(tfc);
                gridView.FocusedRowHandle = this.gridView.RowCount - 1;
                AnnouceSelection();
            }
        }

        /// <summary>
        /// Deselect all frequencies on button click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonDeselect_Click(object sender, EventArgs e)
        {
            // Writing each cell goes through gridView_CellValueChanged, which clears Selected on
            // the matching container as well.
            for(int i = 0; i < _dt.Rows.Count; i++) 
            {
                gridView.SetRowCellValue(i, gridView.Columns[SEL_COL], false);
            }
        }

        /// <summary>
        /// SpecLines mode selection changed, raise event upwards.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is cast straight to the enum, so the combo items ("Average", "Peak") must
            // stay in the same order as enMotMapSpecType. Setting the index from Populate raises
            // this event too.
            SpecTypeChanged?.Invoke(sender, (enMotMapSpecType)cmbMode.SelectedIndex);
        }
    }
}
