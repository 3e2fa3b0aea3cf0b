/*
 * Shows the items under one hierarchy node as rows of a DevExpress grid, reads recording metadata
 * from each recording file, and lets the user select, open, drag, rename and describe the items.
 * Populate fills a DataTable whose hidden Id column ties each row to an IItem in _listIItems. The
 * mouse, key, selection and menu handlers find items by that Id and report through the delegates
 * and menu provider given to the constructor. In-place editing passes through one gate,
 * gridView_ShowingEditor, and EvaluateChange checks each committed edit. Column visibility is read
 * from and saved to the shared settings, which SetAppSettingsShared must supply before the first
 * Populate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Hierarchy;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using LorraRex;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using PopupMenuShowingEventHandler = DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler;
using ListSortDirection = System.ComponentModel.ListSortDirection;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using QUAVIREX.Common;
using DevExpress.XtraPrinting;
using ImageAccess;
using DevExpress.Utils;
using QUAVIREX.Licensing;
using QUAVIREX.AutoAssetAlarm;
using System.IO;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// A user control that hosts one grid and its view. Both are created in InitializeComponent and
    /// then configured further by the constructor, by SetupGrid and, on the first Populate, by
    /// SetupColumns.
    /// </summary>
    public class DataGridDisplay_RecordingParent : UserControl
    {
        /// <summary>
        /// Holds _dt as its only table. The grid is bound to Tables[0], which SelectItem scans by
        /// row index.
        /// </summary>
        private System.Data.DataSet _ds;
        private ImageList _images_hierarchy_16;
        private QUAVIREX_log _logger;
        /// <summary>
        /// Every item passed to the last Populate, including those that get no row. Rows map back
        /// to entries here by comparing the Guid in column index 4 with IItem.Id.
        /// </summary>
        private List<IItem> _listIItems;
        /// <summary>
        /// Items behind the rows currently selected. AnnouceSelection rebuilds it, and SelectItem,
        /// the double-click handler and ClearSelection replace it directly. Context menus, drags
        /// and the Enter key act on this list.
        /// </summary>
        private List<IItem> _selectedItems;
        /// <summary>
        /// Editor for the Type column, created in SetupGrid. It turns the integer ImageIndex stored
        /// in each row into the matching 16-pixel glyph.
        /// </summary>
        private RepositoryItemImageComboBox _imageCombo;
        private MultipleItemsSelectedDelegate _misd;
        private MiddlePaneDoubleClickDelegate _mpdcd;
        private IContextMenuProvider _cmp;
        private ActionRequestedDelegate _ard;
        /// <summary>
        /// Row handle of the last selection announced or set through SelectItem, and -1 after
        /// ClearSelection or a sort. ShowingEditor refuses to open an editor on any other row, so a
        /// first click only selects and a later action is needed to rename.
        /// </summary>
        private int _lastSelectedRow;
        /// <summary>
        /// Row handle hit by the latest left or middle mouse press. gridView_Click announces a
        /// selection only when this is zero or more, so clicks on headers or empty space are
        /// ignored.
        /// </summary>
        private int _currentRowHandle = -1;
        /// <summary>
        /// Where a left press landed on a data row. GridView_MouseMove starts a drag from this
        /// point and clears it once the drag has begun.
        /// </summary>
        private GridHitInfo _downHitInfo;
        private MotionAmplificationLicenseManager _licenseManager;
        /// <summary>
        /// After a single click on the row that is already focused, this delays the editor by the
        /// system double-click time. A double-click in that time cancels it and opens the item
        /// instead.
        /// </summary>
        private Timer _doubleClickTimer;

        /// <summary>
        /// Set only around deliberate ShowEditor calls. ShowingEditor cancels every other attempt,
        /// including the grid's own click-to-edit.
        /// </summary>
        private bool _showEditorEnabled;
        /// <summary>
        /// Re-entry guard. AnnouceSelection changes the selection itself, and the SelectionChanged
        /// events that this raises must not start a second pass.
        /// </summary>
        private bool _processingSelection;
        /// <summary>
        /// True between ShownEditor and HiddenEditor. CompleteEditInProgress does nothing while it
        /// is false.
        /// </summary>
        private bool _editorShown;
        /// <summary>
        /// Set while EvaluateChange writes a reverted value back into a cell, so
        /// gridView_CellValueChanged skips that write instead of validating it again.
        /// </summary>
        private bool _ignoreChange;

        /// <summary>
        /// True until the first Populate has built the columns and best-fitted them.
        /// </summary>
        private bool _initialLoad;

        /// <summary>
        /// Passed to the context-menu provider on each right-click.
        /// </summary>
        private bool _searchResultsDisplayed;

        /// <summary>
        /// The editor's text when editing began, restored by Escape in _currentTextEdit_KeyDown.
        /// </summary>
        private string _beforeEdit = string.Empty;

        /// <summary>
        /// Extension that is stripped from recording names and added back to them during a rename.
        /// </summary>
        private const string QUAVIREX_EXT = ".quavirex";
        /// <summary>
        /// Binary multiplier, so sizes are shown in 1024-based KB, MB and GB.
        /// </summary>
        private const int BYTES_PER_KB = 1024;
        /// <summary>
        /// FormatItemSize writes these unit suffixes and GetItemSize searches for them, so both
        /// must use the same text.
        /// </summary>
        private const string STR_KB = "KB";
        private const string STR_MB = "MB";
        private const string STR_GB = "GB";

        /// <summary>
        /// Opens each recording file during Populate to read its properties and the timestamp of
        /// its first frame.
        /// </summary>
        private ImageFileAccess _imageFileAccess;
        /// <summary>
        /// Supplies column visibility and frequency units. It stays null until SetAppSettingsShared
        /// is called.
        /// </summary>
        private AppSettingsShared _appSettingsShared;

        /// <summary>
        /// Backing table with one row per shown item. Its column order must match the value array
        /// that Populate builds.
        /// </summary>
        private DataTable _dt;

        /// <summary>
        /// The text editor active during an in-place edit, captured in GridView_ShownEditor so its
        /// KeyDown can be hooked.
        /// </summary>
        DevExpress.XtraEditors.TextEdit _currentTextEdit;

        #region Constructor
        /// <summary>
        /// Stores the delegates and providers, applies the font settings for touch or normal mode,
        /// and wires the view events. The data columns are not created here; they are built on the
        /// first Populate.
        /// </summary>
        public DataGridDisplay_RecordingParent(QUAVIREX_log logger,
            MultipleItemsSelectedDelegate misd,
            MiddlePaneDoubleClickDelegate mpdcd,
            ActionRequestedDelegate ard,
            ImageList images_hierarchy_16,
            IContextMenuProvider cmp,
            MotionAmplificationLicenseManager licenseManager,
            bool allowEdit, bool touchUIMode = false)
        {
            InitializeComponent();

            _logger = logger;

            // WindowsFormsSettings and AppearanceObject.DefaultFont are static, so either branch
            // changes the defaults for all DevExpress controls created afterwards, not only this
            // grid. Touch mode uses a 10-point default font and normal mode uses 8 points.
            if (touchUIMode)
            {
                DevExpress.XtraEditors.WindowsFormsSettings.ScrollUIMode = DevExpress.XtraEditors.ScrollUIMode.Touch;
                DevExpress.XtraEditors.WindowsFormsSettings.TouchUIMode = DevExpress.LookAndFeel.TouchUIMode.True;
                DevExpress.Utils.AppearanceObject.DefaultFont = new Font("Segoe UI", 10);
            }
            else
            {
                DevExpress.Utils.AppearanceObject.DefaultFont = new Font("Segoe UI", 8);
            }

            _images_hierarchy_16 = images_hierarchy_16;
            _cmp = cmp;
            _licenseManager = licenseManager;

            _listIItems = new List<IItem>();
            _selectedItems = new List<IItem>();

            _misd = misd;
            _mpdcd = mpdcd;
            _ard = ard;

            // Drops are enabled only so that Grid_DragOver can answer. It always reports no
            // effect, so nothing can be dropped on this grid.
            grid.AllowDrop = true;
            grid.DragOver += Grid_DragOver;

            // allowEdit sets the grid-wide switch. Even when it is true, ShowingEditor still
            // limits which cells may open an editor.
            gridView.OptionsBehavior.Editable = allowEdit;

            gridView.ShowingEditor += gridView_ShowingEditor;
            gridView.CellValueChanged += gridView_CellValueChanged;
            gridView.MouseDown += GridView_MouseDown;
            gridView.MouseMove += GridView_MouseMove;

            // After any sort, focus returns to the top row and the edit gate closes; see
            // View_EndSorting.
            gridView.Columns.View.EndSorting += View_EndSorting;

            // Whole rows are selected, and Ctrl and Shift extend the selection. AnnouceSelection
            // collapses the selection to one row when neither key is held.
            gridView.OptionsSelection.MultiSelect = true;
            gridView.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;

            gridView.OptionsCustomization.AllowFilter = false;

            gridView.OptionsMenu.ShowAutoFilterRowItem = false;
            gridView.OptionsView.ShowIndicator = false;

            // Row text stays at 10 points in both touch and normal mode.
            gridView.Appearance.Row.Font = new Font("Segoe UI", 10);

            gridView.ShownEditor += GridView_ShownEditor;
            gridView.HiddenEditor += GridView_HiddenEditor;

            // The interval equals the system double-click time, so the tick only arrives if no
            // second click followed.
            _doubleClickTimer = new Timer();
            _doubleClickTimer.Interval = SystemInformation.DoubleClickTime;
            _doubleClickTimer.Tick += DoubleClickTimer_Tick;

            // Must run before SetupColumns, which assigns the image combo created here to the Type
            // column.
            SetupGrid();

            _processingSelection = false;

            _initialLoad = true;

            // Created after the logger is stored, because it takes the logger.
            _imageFileAccess = new ImageAccess.ImageFileAccess(_logger);

            // Columns keep the widths they are given instead of stretching to fill the view.
            // Populate best-fits them on the first load.
            gridView.OptionsView.ColumnAutoWidth = false;
        }

        /// <summary>
        /// Builds the table, binds the grid to it and configures each grid column. Each Tag gets
        /// the enum value used by the column menu, Visible comes from the shared settings, and
        /// columns whose text holds numbers, sizes or dates get custom sorting. It reads
        /// _appSettingsShared without a null check, so SetAppSettingsShared must run first. It is
        /// called only from the first Populate.
        /// </summary>
        private void SetupColumns()
        {
            _dt = new DataTable();

            // Columns are added in a fixed order and Populate writes values by position. Index 0
            // is Type, 1 is Name, 2 is Description, 3 is Size and 4 is Id, and the lookups
            // elsewhere rely on these positions. Every display value except Type and Id is a
            // string.
            _dt.Columns.Add(GetColumnName(enGridViewColumns.Type), typeof(int));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.Name), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.Description), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.Size), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.Id), typeof(Guid));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.DateCollected), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.RecordingType), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.FocalLength), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.Distance), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.Amplified), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.AssetSpeed), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.ImageSize), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.Framerate), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.Gain), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.Brightness), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.Binning), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.CameraModel), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.SerialNumber), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.Stabilized), typeof(string));
            _dt.Columns.Add(GetColumnName(enGridViewColumns.FiltersApplied), typeof(string));

            _ds = new System.Data.DataSet();
            _ds.Tables.Add(_dt);

            // Binding creates one grid column per table column, with the field name equal to the
            // table column name, so the lookups below by GetColumnName find them.
            grid.DataSource = _ds.Tables[0];

            // Id only links rows to items. It is never shown and is left out of the column menu.
            gridView.Columns[GetColumnName(enGridViewColumns.Id)].Visible = false;

            // Configure each column
            GridColumn col = gridView.Columns[GetColumnName(enGridViewColumns.Type)];
            col.Tag = enGridViewColumns.Type;
            // Shows the glyph for the stored integer. The caption is a blank, so the narrow header
            // stays empty.
            col.ColumnEdit = _imageCombo;
            col.Caption = " ";
            col.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowOnlyInEditor;
            col.OptionsColumn.FixedWidth = true;
            col.OptionsColumn.AllowMove = false;
            col.Width = 35;

            col = gridView.Columns[GetColumnName(enGridViewColumns.Name)];
            col.Tag = enGridViewColumns.Name;
            // Type and Name cannot be dragged to another position. Reset Columns also places them
            // back at indexes 0 and 1.
            col.OptionsColumn.AllowMove = false;
            col.Width = 200;

            col = gridView.Columns[GetColumnName(enGridViewColumns.Description)];
            col.Tag = enGridViewColumns.Description;
            col.Visible = _appSettingsShared.DescriptionVisible;
            col.Width = 200;

            col = gridView.Columns[GetColumnName(enGridViewColumns.Size)];
            col.Tag = enGridViewColumns.Size;
            col.Visible = _appSettingsShared.SizeVisible;
            // Size text such as "3 KB" would otherwise sort alphabetically, so it is compared
            // through GetItemSize in GridView_CustomColumnSort. The handler is attached once here
            // and serves every column that is given custom sort mode below.
            col.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            gridView.CustomColumnSort += GridView_CustomColumnSort;
            col.Width = 40;

            col = gridView.Columns[GetColumnName(enGridViewColumns.DateCollected)];
            col.Tag = enGridViewColumns.DateCollected;
            // Dates are stored as local date-time text and parsed back to DateTime when sorting.
            col.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            col.Visible = _appSettingsShared.DateCollectedVisible;
            col.Width = 100;

            col = gridView.Columns[GetColumnName(enGridViewColumns.RecordingType)];
            col.Tag = enGridViewColumns.RecordingType;
            col.Visible = _appSettingsShared.RecordingTypeVisible;
            col.Width = 100;

            col = gridView.Columns[GetColumnName(enGridViewColumns.FocalLength)];
            col.Tag = enGridViewColumns.FocalLength;
            col.Visible = _appSettingsShared.FocalLengthVisible;
            col.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            col.Width = 100;

            col = gridView.Columns[GetColumnName(enGridViewColumns.Distance)];
            col.Tag = enGridViewColumns.Distance;
            col.Visible = _appSettingsShared.DistanceVisible;
            col.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            col.Width = 100;

            col = gridView.Columns[GetColumnName(enGridViewColumns.Amplified)];
            col.Tag = enGridViewColumns.Amplified;
            col.Visible = _appSettingsShared.AmplifiedVisible;
            col.Width = 100;

            col = gridView.Columns[GetColumnName(enGridViewColumns.AssetSpeed)];
            col.Tag = enGridViewColumns.AssetSpeed;
            col.Visible = _appSettingsShared.AssetSpeedVisible;
            col.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            col.Width = 100;

            // The custom sort compares only the width, which is the number before " x ".
            col = gridView.Columns[GetColumnName(enGridViewColumns.ImageSize)];
            col.Tag = enGridViewColumns.ImageSize;
            col.Visible = _appSettingsShared.ImageSizeVisible;
            col.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            col.Width = 100;

            // The custom sort reads the number before the first space, which is the part ahead of
            // " (fps)" or " (tpf)".
            col = gridView.Columns[GetColumnName(enGridViewColumns.Framerate)];
            col.Tag = enGridViewColumns.Framerate;
            col.Visible = _appSettingsShared.FramerateVisible;
            col.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            col.Width = 100;

            col = gridView.Columns[GetColumnName(enGridViewColumns.Gain)];
            col.Tag = enGridViewColumns.Gain;
            col.Visible = _appSettingsShared.GainVisible;
            col.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            col.Width = 100;

            col = gridView.Columns[GetColumnName(enGridViewColumns.Brightness)];
            col.Tag = enGridViewColumns.Brightness;
            col.Visible = _appSettingsShared.BrightnessVisible;
            col.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            col.Width = 100;

            col = gridView.Columns[GetColumnName(enGridViewColumns.Binning)];
            col.Tag = enGridViewColumns.Binning;
            col.Visible = _appSettingsShared.BinningVisible;
            col.Width = 100;

            col = gridView.Columns[GetColumnName(enGridViewColumns.CameraModel)];
            col.Tag = enGridViewColumns.CameraModel;
            col.Visible = _appSettingsShared.CameraModelVisible;
            col.Width = 100;

            col = gridView.Columns[GetColumnName(enGridViewColumns.SerialNumber)];
            col.Tag = enGridViewColumns.SerialNumber;
            col.Visible = _appSettingsShared.SerialNumberVisible;
            col.Width = 100;

            col = gridView.Columns[GetColumnName(enGridViewColumns.Stabilized)];
            col.Tag = enGridViewColumns.Stabilized;
            col.Visible = _appSettingsShared.StabilizedVisible;
            col.Width = 100;

            col = gridView.Columns[GetColumnName(enGridViewColumns.FiltersApplied)];
            col.Tag = enGridViewColumns.FiltersApplied;
            col.Visible = _appSettingsShared.FiltersAppliedVisible;
            col.Width = 100;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Rebuilds every row from listItems and replaces the previous contents. Teammate assets
        /// and filters are kept in _listIItems but get no row. Recordings whose file exists are
        /// opened to fill the metadata columns; other items leave those cells empty. The first call
        /// also builds and best-fits the columns. Every call ends by clearing the selection, so a
        /// caller that needs the old focus must restore it, as UpdateItem does.
        /// </summary>
        public void Populate(List<IItem> listItems, bool searchResultsDisplayed)
        {
            if (_initialLoad)
            {
                SetupColumns();
            }

            _listIItems = listItems;
            _searchResultsDisplayed = searchResultsDisplayed;

            // Clearing the rows keeps the columns and their settings. Only the first call builds
            // the columns.
            _dt.Rows.Clear();

            for (int i = 0; i < _listIItems.Count; i++)
            {
                IItem item = _listIItems[i];

                if (item.Type == enItemType.TeammateAsset || item.Type == enItemType.Filter)
                {
                    // Doesn't go here
                    continue;
                }

                // Size is computed for every type, and a negative SizeOnDisk becomes an empty
                // cell. Every other column starts empty and is filled only for the types handled
                // below.
                string strItemSize = FormatItemSize(item.SizeOnDisk);
                string strItemAmplified = string.Empty;
                string strItemFocalLength = string.Empty;
                string strItemDistance = string.Empty;
                string strItemAssetSpeed = string.Empty;
                // Placeholder only. ReadImage overwrites it with the first frame's timestamp, and
                // it is printed only in that case.
                DateTime dtDateCollected = DateTime.Now;
                string strItemDateCollected = string.Empty;

                string strRecordingType = string.Empty;

                string strImageSize = string.Empty;
                string strFramerate = string.Empty;
                string strGain = string.Empty;
                string strBrightness = string.Empty;
                string strBinning = string.Empty;
                string strCameraModel = string.Empty;
                string strSerialNumber = string.Empty;
                string strStabilized = string.Empty;
                string strFiltersApplied = string.Empty;

                string strItemName;
                // RecordingCMR items are also cast to Recording here, so they too get their name
                // without the extension and the metadata columns.
                if (item.Type == enItemType.Recording || item.Type == enItemType.RecordingCMR)
                {
                    Recording rec = item as Recording;
                    // The extension is hidden in the grid. EvaluateChange adds QUAVIREX_EXT back
                    // when a recording is renamed.
                    strItemName = Path.GetFileNameWithoutExtension(rec.Name);

                    strItemAmplified = rec.IsAmplified() ? "Yes" : "No";

                    // A missing file leaves every metadata cell empty except Amplified, so only
                    // the name, size and Amplified are shown.
                    if (rec.DoesFileExist())
                    {
                        RecordingProperties recProps = null;
                        // The open file is state held in _imageFileAccess. Each recording is
                        // opened, read and closed before the next one, and CloseImageFile runs
                        // even when no properties came back.
                        _imageFileAccess.OpenImageFile(rec.LinkPath, out recProps);

                        if (recProps != null)
                        {
                            // Reads frame 0 only to take its timestamp. The bitmap out value is
                            // not used.
                            _imageFileAccess.ReadImage(0, recProps, true, out dtDateCollected,
                                out Bitmap selBitmap, false);

                            // Written in the current culture's short date and long time formats.
                            // GridView_CustomColumnSort parses this text back with
                            // Convert.ToDateTime.
                            strItemDateCollected =
                                dtDateCollected.ToLocalTime().ToShortDateString() + " " +
                                dtDateCollected.ToLocalTime().ToLongTimeString();

                            strRecordingType = RecordingDisplayControl.GetRecordingTypeString(recProps, _appSettingsShared.FrequencyUnits);

                            strItemFocalLength = recProps.FocalLength.ToString("0.##");
                            // Distance carries its unit in parentheses after a space. The custom
                            // sort reads only the number before the first space.
                            strItemDistance = recProps.Distance.ToString("0.#") + " (" + recProps.DistanceUnits.ToString() + ")";
                            strItemAssetSpeed = recProps.AssetSpeed.ToString("0.#");

                            strImageSize = recProps.ImageSizeString;
                            strFramerate = RecordingDisplayControl.GetFramerateString(recProps);
                            // Variable acquisition is labelled "(tpf)" and every other acquisition
                            // type "(fps)". Both suffixes start with a space, which the sort uses
                            // to find the number.
                            strFramerate = strFramerate + ((recProps.AcquisitionType == enAcquisitionType.Variable) ? " (tpf)" : " (fps)");
                            strGain = RecordingDisplayControl.GetGainString(recProps);
                            // These two camera models get no " dB" suffix. If their gain text has
                            // no space either, the Gain sort treats it like an empty cell.
                            if (recProps.CameraModel != enCameraModel.CMR25 &&
                                recProps.CameraModel != enCameraModel.Outlier)
                            {
                                strGain += " dB";
                            }
                            strBrightness = RecordingDisplayControl.GetBrightnessString(recProps);
                            strBinning = RecordingDisplayControl.GetBinningString(recProps);
                            // SingleIris gets a fixed label. Every other model shows the device
                            // name read from the file.
                            strCameraModel = (recProps.CameraModel == enCameraModel.SingleIris) ? "Iris IS" : recProps.AcquisitionDeviceName;
                            strSerialNumber = recProps.SerialNumber.ToString();
                            // Any non-zero Stabilized value shows as Yes.
                            strStabilized = recProps.Stabilized == 0 ? "No" : "Yes";
                            strFiltersApplied = recProps.AppliedFilters.Count > 0 ? "Yes" : "No";
                        }

                        _imageFileAccess.CloseImageFile();
                    }
                }
                else if (item.Type == enItemType.FileLink)
                {
                    strItemName = Path.GetFileNameWithoutExtension(item.Name);
                }
                else if (item.Type == enItemType.Spectrum || item.Type == enItemType.Waveform)
                {
                    DateTime dtItemDate;
                    // The date comes from whichever of the two classes the item belongs to. It is
                    // formatted like a recording date, so the Date Collected sort handles both the
                    // same way.
                    if (item is Spectrum)
                    {
                        dtItemDate = (item as Spectrum).Date;
                    }
                    else
                    {
                        dtItemDate = (item as Waveform).Date;
                    }

                    strItemDateCollected =
                        dtItemDate.ToLocalTime().ToShortDateString() + " " +
                        dtItemDate.ToLocalTime().ToLongTimeString();

                    strItemName = item.Name;
                }
                else
                {
                    strItemName = item.Name;
                }

                // Values are positional and must follow the column order set in SetupColumns.
                // item.ImageIndex feeds the image combo in the Type column.
                _dt.Rows.Add(new object[] { item.ImageIndex,
                    strItemName,
                    item.Description,
                    strItemSize,
                    item.Id,
                    strItemDateCollected,
                    strRecordingType,
                    strItemFocalLength,
                    strItemDistance,
                    strItemAmplified,
                    strItemAssetSpeed,
                    strImageSize,
                    strFramerate,
                    strGain,
                    strBrightness,
                    strBinning,
                    strCameraModel,
                    strSerialNumber,
                    strStabilized,
                    strFiltersApplied });
            }

            // Best fit runs once, after the first rows exist, so widths fit real content.
            // Description is then set back to 200 because its text can be long.
            if (_initialLoad)
            {
                gridView.BestFitColumns();
                gridView.Columns[GetColumnName(enGridViewColumns.Description)].Width = 200;
                _initialLoad = false;
            }

            // Resets focus to row 0 with no visible selection and empties _selectedItems, so no
            // items from before the reload stay selected.
            ClearSelection();
        }

        /// <summary>
        /// Focuses row 0 but clears the selection and hides the focus styling, so nothing looks
        /// selected. Setting _lastSelectedRow to -1 keeps ShowingEditor closed until a row is
        /// selected again. _selectedItems is emptied without calling the selection delegate.
        /// </summary>
        private void ClearSelection()
        {
            // This allows for clearing the current selection and showing the first item to be selected
            gridView.FocusedRowHandle = 0;
            gridView.ClearSelection();
            ShowFocusedRow(false);
            _lastSelectedRow = -1;

            _selectedItems.Clear();
        }

        /// <summary>
        /// Stores the visibility of one column in the shared settings and raises
        /// SharedPreferenceChange through _ard. When there are no settings it returns before
        /// notifying. Type, Name and Id have no case, so for them only the notification happens.
        /// </summary>
        private void UpdateGridColumnVisibilitySettings(enGridViewColumns col, bool visible)
        {
            if (_appSettingsShared == null)
            {
                return;
            }

            switch (col)
            {
                case enGridViewColumns.Description:
                    _appSettingsShared.DescriptionVisible = visible;
                    break;
                case enGridViewColumns.Size:
                    _appSettingsShared.SizeVisible = visible;
                    break;
                case enGridViewColumns.DateCollected:
                    _appSettingsShared.DateCollectedVisible = visible;
                    break;
                case enGridViewColumns.RecordingType:
                    _appSettingsShared.RecordingTypeVisible = visible;
                    break;
                case enGridViewColumns.FocalLength:
                    _appSettingsShared.FocalLengthVisible = visible;
                    break;
                case enGridViewColumns.Distance:
                    _appSettingsShared.DistanceVisible = visible;
                    break;
                case enGridViewColumns.AssetSpeed:
                    _appSettingsShared.AssetSpeedVisible = visible;
                    break;
                case enGridViewColumns.ImageSize:
                    _appSettingsShared.ImageSizeVisible = visible;
                    break;
                case enGridViewColumns.Framerate:
                    _appSettingsShared.FramerateVisible = visible;
                    break;
                case enGridViewColumns.Gain:
                    _appSettingsShared.GainVisible = visible;
                    break;
                case enGridViewColumns.Brightness:
                    _appSettingsShared.BrightnessVisible = visible;
                    break;
                case enGridViewColumns.Binning:
                    _appSettingsShared.BinningVisible = visible;
                    break;
                case enGridViewColumns.CameraModel:
                    _appSettingsShared.CameraModelVisible = visible;
                    break;
                case enGridViewColumns.SerialNumber:
                    _appSettingsShared.SerialNumberVisible = visible;
                    break;
                case enGridViewColumns.Amplified:
                    _appSettingsShared.AmplifiedVisible = visible;
                    break;
                case enGridViewColumns.Stabilized:
                    _appSettingsShared.StabilizedVisible = visible;
                    break;
                case enGridViewColumns.FiltersApplied:
                    _appSettingsShared.FiltersAppliedVisible = visible;
                    break;
            }

            _ard(enItemActionType.SharedPreferenceChange, null, enActionState.None);
        }

        /// <summary>
        /// Maps each column to the string used as its table column name, grid field name and
        /// column-menu caption. Other methods also look up columns by the literals "Name" and
        /// "Description", so those two strings must not change. An unknown value gives an empty
        /// string.
        /// </summary>
        private string GetColumnName(enGridViewColumns col)
        {
            switch (col)
            {
                case enGridViewColumns.Name:
                    return "Name";
                case enGridViewColumns.Description:
                    return "Description";
                case enGridViewColumns.Size:
                    return "Size";
                case enGridViewColumns.Type:
                    return "Type";
                case enGridViewColumns.Id:
                    return "Id";
                case enGridViewColumns.DateCollected:
                    return "Date Collected";
                case enGridViewColumns.RecordingType:
                    return "Recording Type";
                case enGridViewColumns.FocalLength:
                    return "Focal Length";
                case enGridViewColumns.Distance:
                    return "Distance";
                case enGridViewColumns.AssetSpeed:
                    return "Asset Speed (RPM)";
                case enGridViewColumns.ImageSize:
                    return "Image Size";
                case enGridViewColumns.Framerate:
                    return "Framerate";
                case enGridViewColumns.Gain:
                    return "Gain";
                case enGridViewColumns.Brightness:
                    return "Brightness (%)";
                case enGridViewColumns.Binning:
                    return "Binning";
                case enGridViewColumns.CameraModel:
                    return "Camera Model";
                case enGridViewColumns.SerialNumber:
                    return "Serial Number";
                case enGridViewColumns.Amplified:
                    return "Amplified";
                case enGridViewColumns.Stabilized:
                    return "Stabilized";
                case enGridViewColumns.FiltersApplied:
                    return "Filters Applied";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Must be called before the first Populate. SetupColumns reads the visibility flags from
        /// this object and Populate reads the frequency units from it.
        /// </summary>
        public void SetAppSettingsShared(AppSettingsShared appSettingsShared)
        {
            _appSettingsShared = appSettingsShared;
        }

        /// <summary>
        /// Finds the row whose Id equals selItem.Id, focuses it, selects only that row and makes it
        /// the row ShowingEditor accepts. selItem is replaced with the matching instance from
        /// _listIItems. The loop index is a data-source index, and GetRowHandle converts it into
        /// the handle of that row in the current sort order. If no row matches, nothing happens.
        /// </summary>
        public void SelectItem(ref IItem selItem, bool showEditor)
        {
            for (int row = 0; row < _ds.Tables[0].Rows.Count; row++)
            {
                object[] values = _ds.Tables[0].Rows[row].ItemArray;

                int val = (int)values[0];

                // Column index 4 holds the Id Guid.
                if (((Guid)values[4]).Equals(selItem.Id))
                {
                    Guid selId = selItem.Id;
                    selItem = _listIItems.Find(x => x.Id.Equals(selId));

                    int rowHandle = gridView.GetRowHandle(row);
                    gridView.Focus();
                    ShowFocusedRow(true);
                    gridView.ClearSelection();
                    gridView.FocusedRowHandle = rowHandle;
                    gridView.SelectRow(rowHandle);
                    // Setting this before ShowEditor lets the gate in gridView_ShowingEditor pass
                    // for this row.
                    _lastSelectedRow = rowHandle;
                    gridView.FocusedColumn = gridView.Columns[0];

                    // _selectedItems is set directly to this one item.
                    _selectedItems.Clear();
                    _selectedItems.Add(selItem);

                    if (showEditor)
                    {
                        // The flag opens the gate only for this call and is cleared right after,
                        // so later clicks are still filtered.
                        _showEditorEnabled = true;
                        gridView.ShowEditor();
                        _showEditorEnabled = false;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Starts a rename of the focused row by opening the editor on the Name column (index 1).
        /// ShowingEditor still checks the row, the selection count and the item type, and may
        /// cancel. F2 calls this method.
        /// </summary>
        public void RenameCurrentItem()
        {
            _showEditorEnabled = true;
            gridView.FocusedColumn = gridView.Columns[1];
            gridView.ShowEditor();
        }

        /// <summary>
        /// Rebuilds the rows from the children of selItem's parent while keeping the view where it
        /// was. The top row, focused handle and selected rows are saved first, because Populate
        /// ends in ClearSelection. The finally block restores them even if Populate throws, and
        /// only the first saved selected row is selected again. Handles are restored by position,
        /// so if the reload changes the row order, a different item ends up in that place.
        /// </summary>
        public void UpdateItem(IItem selItem)
        {
            int topIndex = gridView.TopRowIndex;
            int focusRowHandle = gridView.FocusedRowHandle;
            int[] selectedRows = gridView.GetSelectedRows();

            // BeginUpdate suspends repainting while the rows are cleared and restored. EndUpdate
            // runs last, after the restore.
            gridView.BeginUpdate();
            try
            {
                Populate(selItem.Parent.GetChildren(), false);
            }
            finally
            {
                gridView.FocusedRowHandle = focusRowHandle;
                gridView.TopRowIndex = topIndex;
                gridView.SelectRows(selectedRows[0], selectedRows[0]);
                gridView.EndUpdate();
            }
        }

        /// <summary>
        /// Commits an open editor through EvaluateChange and returns its result. It returns true
        /// when no editor is open or no item matches the row. It uses EditingValue, which is the
        /// text still in the editor rather than the cell value. That value replaces only the column
        /// being edited; the other of Name and Description comes from the row.
        /// </summary>
        public bool CompleteEditInProgress()
        {
            bool rtn = true;

            if (_editorShown)
            {
                string editCurrent = null;

                if (gridView != null)
                {
                    if (gridView.IsEditing)
                    {
                        editCurrent = gridView.EditingValue.ToString();
                        GridColumn column = gridView.FocusedColumn;

                        // The Id in column 4 of the focused DataRow identifies the item.
                        DataRow dv = gridView.GetFocusedDataRow();
                        IItem iItem = null;
                        foreach (IItem ii in _listIItems)
                        {
                            if (ii.Id == (Guid)dv.ItemArray[4])
                            {
                                iItem = ii;
                                break;
                            }
                        }

                        if (iItem != null)
                        {
                            string name = (string)dv.ItemArray[1];
                            string desc = (string)dv.ItemArray[2];

                            if (column == gridView.Columns["Name"])
                            {
                                name = editCurrent;
                            }
                            else if (column == gridView.Columns["Description"])
                            {
                                desc = editCurrent;
                            }

                            rtn = EvaluateChange(column, gridView.FocusedRowHandle, iItem, name, desc);
                        }
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// Strips the extension the user typed, repeatedly, so "pump.quavirex.QUAVIREX" becomes
        /// "pump". For a file link the extension comes from its current name. The loop is skipped
        /// when that extension is empty, since every string ends with "".
        /// </summary>
        private string RemoveExtension(string userValue, IItem selItem)
        {
            // Only enItemType.Recording matches here. A RecordingCMR, or any type other than
            // FileLink, is returned unchanged.
            if (selItem.Type == enItemType.Recording)
            {
                while (userValue.EndsWith(QUAVIREX_EXT, StringComparison.OrdinalIgnoreCase))
                {
                    // Assume quavirex extension for a recording
                    userValue = userValue.Remove(userValue.Length - QUAVIREX_EXT.Length, QUAVIREX_EXT.Length);
                }
            }
            else if (selItem.Type == enItemType.FileLink)
            {
                // Path.GetExtension returns the last dot and what follows it, for example ".pdf"
                // for "report.pdf", so only that final extension is stripped from the typed text.
                string extension = Path.GetExtension(selItem.Name);

                while (extension.Length > 0 && userValue.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                {
                    // Remove extension entered by the user
                    userValue = userValue.Remove(userValue.Length - extension.Length, extension.Length);
                }
            }

            return userValue;
        }

        /// <summary>
        /// Validates a Name or Description change for one row and applies it to the item. On
        /// rejection it shows a message, writes a value back into the cell and returns false. On
        /// success it sets selItem.Name or selItem.Description and raises RenameCompleted through
        /// _ard. The name is checked even for a Description edit, where it is the row's current
        /// name. Called by gridView_CellValueChanged after a commit and by CompleteEditInProgress
        /// with uncommitted editor text.
        /// </summary>
        private bool EvaluateChange(GridColumn column, int rowHandle, IItem selItem, string name, string desc)
        {
            name = name.Trim();

            // An empty or all-blank name is restored to the item's stored name without its
            // extension, which matches how Populate displayed it. _ignoreChange stops that write
            // from being validated again.
            if (string.IsNullOrEmpty(name))
            {
                MessageBox.Show("Name cannot be empty.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                _ignoreChange = true;
                string originalValue = selItem.Name;
                originalValue = RemoveExtension(originalValue, selItem);

                gridView.SetRowCellValue(rowHandle, column, originalValue);
                _ignoreChange = false;

                return false;
            }
            else if (column == gridView.Columns["Name"])
            {
                // Names must be unique among items of the same type, ignoring case, and the item
                // being edited is skipped by its Id. Recording names are compared without their
                // extension on both sides. For example, typing "Pump.quavirex" becomes "PUMP" and
                // clashes with an existing "pump.quavirex", which also becomes "PUMP".
                foreach (IItem listItem in _listIItems)
                {
                    string itemName;
                    string typedName = name;
                    if (listItem is Recording)
                    {
                        itemName = Path.GetFileNameWithoutExtension((listItem as Recording).Name);
                        typedName = RemoveExtension(name, listItem);
                    }
                    else
                    {
                        itemName = listItem.Name;
                    }

                    if (listItem.Id != selItem.Id && listItem.Type == selItem.Type
                        && itemName.ToUpper() == typedName.ToUpper())
                    {
                        MessageBox.Show("Item with specified name already exists.", "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);

                        _ignoreChange = true;
                        gridView.SetRowCellValue(rowHandle, column, selItem.Name);
                        _ignoreChange = false;

                        return false;
                    }
                }

                // Check folder path for illegal characters
                if (selItem.Type == enItemType.Recording || selItem.Type == enItemType.FileLink)
                {
                    // Only recordings and file links get the trailing-space and invalid-character
                    // checks and keep an extension.
                    string nameWithoutIllegals = name;

                    if (selItem.Type == enItemType.Recording)
                    {
                        nameWithoutIllegals = RemoveExtension(nameWithoutIllegals, selItem);

                        // After the extension is removed, "pump .quavirex" leaves "pump ". The
                        // trimmed value is written without _ignoreChange, so CellValueChanged
                        // validates it again.
                        if (nameWithoutIllegals.EndsWith(" "))
                        {
                            MessageBox.Show("Recording names cannot end with a blank space.  Blank space(s) will be removed.",
                                "Rename Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                            string newValue = nameWithoutIllegals.TrimEnd(' ');

                            gridView.SetRowCellValue(rowHandle, column, newValue);
                            return false;
                        }
                    }
                    else if (selItem.Type == enItemType.FileLink)
                    {
                        nameWithoutIllegals = RemoveExtension(nameWithoutIllegals, selItem);

                        // File links follow the same trailing-space rule. The extension of the
                        // current name is removed first, so for "notes.txt" a typed "notes .txt"
                        // becomes "notes " and is caught.
                        if (nameWithoutIllegals.EndsWith(" "))
                        {
                            MessageBox.Show("Filenames cannot end with a blank space.  Blank space(s) will be removed.",
                                "Rename Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                            string newValue = nameWithoutIllegals.TrimEnd(' ');

                            gridView.SetRowCellValue(rowHandle, column, newValue);
                            return false;
                        }
                    }

                    // Checked on the name without its extension, against
                    // Path.GetInvalidFileNameChars. The cell is reset to the item's stored name.
                    if (nameWithoutIllegals.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    {
                        MessageBox.Show("Specified name contains one or more characters that are invalid for files.",
                            "Rename Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        gridView.SetRowCellValue(rowHandle, column, selItem.Name);
                        return false;
                    }

                    // The extension is put back. For example, "pump" becomes "pump.quavirex" for a
                    // recording.
                    if (selItem.Type == enItemType.Recording)
                    {
                        name = nameWithoutIllegals + QUAVIREX_EXT;
                    }
                    else if (selItem.Type == enItemType.FileLink)
                    {
                        // A file link always gets the extension of its current name. For "a.txt",
                        // typing "b" or "b.txt" stores "b.txt".
                        name = nameWithoutIllegals + Path.GetExtension(selItem.Name);
                    }
                }

                // selItem.Name receives the full name, including the extension for recordings and
                // file links, while the cell keeps the text without it.
                selItem.Name = name;
            }
            else if (column == gridView.Columns["Description"])
            {
                selItem.Description = desc;
            }

            // RenameCompleted is raised for Description edits as well, with a null item argument.
            if (_ard != null)
            {
                _ard(enItemActionType.RenameCompleted, null, enActionState.None);
            }

            return true;
        }

        #endregion // Public Methods

        #region Private Methods

        /// <summary>
        /// Builds the image combo for the Type column and attaches the click, double-click and
        /// selection handlers. Each combo item has a value and image index equal to its position,
        /// so a row whose Type is 3 shows image 3 of images_hierarchy_16.
        /// </summary>
        private void SetupGrid()
        {
            _imageCombo = grid.RepositoryItems.Add("ImageComboBoxEdit") as RepositoryItemImageComboBox;
            ImageCollection smallImages = new ImageCollection();
            for (int imgIndex = 0; imgIndex < _images_hierarchy_16.Images.Count; imgIndex++)
            {
                smallImages.AddImage(_images_hierarchy_16.Images[imgIndex]);
                _imageCombo.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("desc", imgIndex, imgIndex));
            }
            _imageCombo.SmallImages = smallImages;
            _imageCombo.GlyphAlignment = DevExpress.Utils.HorzAlignment.Center;

            gridView.Click += gridView_Click;
            gridView.DoubleClick += gridView_DoubleClick;

            gridView.SelectionChanged += GridView_SelectionChanged;
        }

        /// <summary>
        /// Turns the focused-cell styling, focused-row styling, hidden-selection styling and focus
        /// rectangle on or off together. It is turned off after ClearSelection so the forced focus
        /// on row 0 does not look like a selection. The selection and double-click paths turn it
        /// back on.
        /// </summary>
        private void ShowFocusedRow(bool show)
        {
            gridView.OptionsView.ShowIndicator = false;
            gridView.OptionsSelection.EnableAppearanceFocusedCell = show;
            gridView.OptionsSelection.EnableAppearanceFocusedRow = show;
            gridView.OptionsSelection.EnableAppearanceHideSelection = show;

            if (show)
            {
                gridView.FocusRectStyle = DrawFocusRectStyle.CellFocus;
            }
            else
            {
                gridView.FocusRectStyle = DrawFocusRectStyle.None;
            }
        }

        /// <summary>
        /// Rebuilds _selectedItems from the grid's selected rows and calls the selection delegate
        /// only when the set of Ids has changed. _processingSelection stays true for the whole
        /// pass, because ClearSelection and SelectRow below raise SelectionChanged again. For
        /// example, going from {A} to {A} makes no call, while going from {A} to {A, B} or to {B}
        /// calls _misd with the new list.
        /// </summary>
        private void AnnouceSelection()
        {
            {
                _processingSelection = true;

                // A negative focused handle means no data row is focused, and the previous
                // selection list is left untouched.
                if (gridView.FocusedRowHandle < 0)
                {
                    _processingSelection = false;
                    return;
                }

                List<IItem> lastItems = new List<IItem>(_selectedItems);
                _selectedItems.Clear();

                // Needed to get multiselect using Control and Shift keys to work properly
                // The grid control was changing the selected rows behind our back (with multiselect on)
                if ((ModifierKeys & Keys.Control) != Keys.Control && (ModifierKeys & Keys.Shift) != Keys.Shift)
                {
                    // Without Ctrl or Shift, only the focused row stays selected. For example, a
                    // plain click on row 5 after Ctrl-selecting rows 2 and 3 leaves only row 5
                    // selected.
                    int rowHandle = gridView.FocusedRowHandle;
                    gridView.ClearSelection();
                    gridView.SelectRow(rowHandle);
                }

                if (gridView.RowCount <= 0)
                {
                    _processingSelection = false;
                    return;
                }

                ShowFocusedRow(true);

                // Without a delegate there is nothing to notify, so the pass ends before the list
                // is rebuilt.
                if (_misd == null)
                {
                    _processingSelection = false;
                    return;
                }

                // Recording the focused row here lets a later slow click or F2 open the editor on
                // it.
                _lastSelectedRow = gridView.FocusedRowHandle;

                int[] selectedRows = gridView.GetSelectedRows();

                for (int i = 0; i < selectedRows.Length; i++)
                {
                    // Each selected row is mapped to its item through the Id in column 4.
                    DataRowView dv = gridView.GetRow(selectedRows[i]) as DataRowView;
                    object[] values = dv.Row.ItemArray;

                    foreach (IItem ci in _listIItems)
                    {
                        if (ci.Id == (Guid)values[4])
                        {
                            _selectedItems.Add(ci);
                        }
                    }
                }

                bool theSame = true;

                // When the counts match and every old Id is found among the new ones, the two sets
                // are treated as equal, whatever their order.
                if (lastItems.Count == _selectedItems.Count)
                {
                    // Check to may sure the same items were selected as last time
                    foreach (IItem item in lastItems)
                    {
                        bool found = false;
                        foreach (IItem newItem in _selectedItems)
                        {
                            if (item.Id.CompareTo(newItem.Id) == 0)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            theSame = false;
                            break;
                        }
                    }
                }
                else
                {
                    theSame = false;
                }

                if (!theSame)
                {
                    _misd(_selectedItems);
                }

                _processingSelection = false;
            }
        }

        /// <summary>
        /// Formats a byte count with 1024-based units: a bare number below 1024, then whole KB,
        /// whole MB, and GB with one decimal. For example, 3000 bytes is 2.93 KB and shows as "3
        /// KB", and 5,000,000,000 bytes is 4.66 GB and shows as "4.7 GB". A negative size gives an
        /// empty cell. GetItemSize depends on the space before the unit.
        /// </summary>
        private string FormatItemSize(long bytesOnDisk)
        {
            if (bytesOnDisk < 0)
            {
                return string.Empty;
            }

            if (bytesOnDisk < BYTES_PER_KB)
            {
                return bytesOnDisk.ToString();
            }
            else if (bytesOnDisk < BYTES_PER_KB * BYTES_PER_KB)
            {
                return (bytesOnDisk / (Double)BYTES_PER_KB).ToString("0") + " " + STR_KB;
            }
            else if (bytesOnDisk < BYTES_PER_KB * BYTES_PER_KB * BYTES_PER_KB)
            {
                return (bytesOnDisk / (Double)(BYTES_PER_KB * BYTES_PER_KB)).ToString("0") + " " + STR_MB;
            }
            else
            {
                return (bytesOnDisk / (Double)(BYTES_PER_KB * BYTES_PER_KB * BYTES_PER_KB)).ToString("0.0") + " " + STR_GB;
            }
        }

        /// <summary>
        /// Turns the text from FormatItemSize back into an approximate byte count for sorting. It
        /// reads the number before the unit, drops the separating space and multiplies by the unit.
        /// For example, "3 KB" finds KB at index 2, reads "3" and returns 3072. Text with no unit
        /// is read as bytes, and an empty cell gives 0. Because the displayed value was rounded,
        /// sizes that show the same text sort as equal.
        /// </summary>
        private Int64 GetItemSize(string strItemSize)
        {
            if (strItemSize == string.Empty)
            {
                return 0;
            }

            if (strItemSize.Contains(STR_KB))
            {
                int stringPos = strItemSize.IndexOf(STR_KB);
                return (Int64)(Convert.ToDouble(strItemSize.Substring(0, stringPos - 1)) * BYTES_PER_KB);
            }
            else if (strItemSize.Contains(STR_MB))
            {
                int stringPos = strItemSize.IndexOf(STR_MB);
                return (Int64)(Convert.ToDouble(strItemSize.Substring(0, stringPos - 1)) * (BYTES_PER_KB * BYTES_PER_KB));
            }
            else if (strItemSize.Contains(STR_GB))
            {
                int stringPos = strItemSize.IndexOf(STR_GB);
                return (Int64)(Convert.ToDouble(strItemSize.Substring(0, stringPos - 1)) * (BYTES_PER_KB * BYTES_PER_KB * BYTES_PER_KB));
            }
            else
            {
                return Convert.ToInt64(strItemSize);
            }
        }

        /// <summary>
        /// Records where a press landed, for drag detection and click filtering. A right press
        /// clears the drag origin and returns, leaving _currentRowHandle from the previous press.
        /// Only a left press on a data row can start a drag.
        /// </summary>
        private void GridView_MouseDown(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            _downHitInfo = null;

            GridHitInfo hitInfo = view.CalcHitInfo(new Point(e.X, e.Y));

            if (e.Button == MouseButtons.Right)
            {
                return;
            }

            if (e.Button == MouseButtons.Left && hitInfo.RowHandle >= 0)
            {
                _downHitInfo = hitInfo;
            }

            _currentRowHandle = hitInfo.RowHandle;
        }

        /// <summary>
        /// A right click on a cell opens the item context menu. Any other single press on the
        /// focused row arms the slow-click rename timer, and restarting the timer on each such
        /// press means the editor opens one double-click interval after the last press.
        /// </summary>
        private void grid_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                GridHitInfo hi = gridView.CalcHitInfo(new Point(e.X, e.Y));
                if (hi.HitTest == GridHitTest.RowCell)
                {
                    GridViewMenu menu = new GridViewMenu(gridView);
                    menu.Init(hi);

                    // Finds the item for the clicked row; the loop keeps the last match for that
                    // Id.
                    DataRowView dv = gridView.GetRow(hi.RowHandle) as DataRowView;
                    IItem iItem = null;
                    object[] values = dv.Row.ItemArray;

                    foreach (IItem ci in _listIItems)
                    {
                        if (ci.Id == (Guid)values[4])
                        {
                            iItem = ci;
                        }
                    }

                    List<IItem> tempList = new List<IItem>();
                    tempList.Add(iItem);

                    bool alreadySelected = false;

                    foreach (IItem sel in _selectedItems)
                    {
                        if (sel.Id == iItem.Id)
                        {
                            alreadySelected = true;
                            break;
                        }
                    }

                    // Right-clicking outside the current selection selects just that row and
                    // reports it, so the menu applies to that item. Right-clicking inside a
                    // multi-selection keeps the whole selection.
                    if (_selectedItems.Count == 0 || alreadySelected == false)
                    {
                        // Just need to select the row that was right clicked

                        SelectItem(ref iItem, false);
                        _misd(tempList);
                    }

                    if (_cmp != null)
                    {
                        // Without a license manager, all four flags stay false.
                        bool outlierIIS = false;
                        bool forensic = false;
                        bool outlierGigE = false;
                        bool greenFire = false;

                        if (_licenseManager != null)
                        {
                            _licenseManager.EvaluateFunctionality(out outlierIIS, out outlierGigE, out forensic, out greenFire);
                        }
                        // The provider fills the menu from _selectedItems, which by now holds
                        // either the clicked item or a selection that contains it.
                        _cmp.Populate(_selectedItems, menu, outlierIIS, forensic, outlierGigE, greenFire, _searchResultsDisplayed);
                    }
                    menu.Show(hi.HitPoint);
                }
            }
            else
            {
                // The hit row must already be focused. A click that moves the focus only selects.
                // Only a single click on the focused row starts the timer, and
                // gridView_DoubleClick stops it if a second click follows.
                if (gridView.CalcHitInfo(e.Location).RowHandle == gridView.FocusedRowHandle && e.Clicks == 1)
                {
                    _doubleClickTimer.Stop();
                    _doubleClickTimer.Start();
                }
            }
        }

        /// <summary>
        /// Announces the selection after a click on a data row. Presses on headers or blank space
        /// leave _currentRowHandle negative and are ignored.
        /// </summary>
        private void gridView_Click(object sender, System.EventArgs e)
        {
            if (_currentRowHandle >= 0)
            {
                AnnouceSelection();
            }
        }

        /// <summary>
        /// Starts a drag of all selected items once the left button has moved outside the system
        /// drag rectangle centred on the press point. With Ctrl it asks for Copy, unless the first
        /// selected item is a file link, which gets no effect; otherwise it asks for Move. The
        /// items are copied into a new list, so later selection changes do not alter the payload.
        /// </summary>
        private void GridView_MouseMove(object sender, MouseEventArgs e)
        {
            var view = sender as GridView;
            if (e.Button == MouseButtons.Left && _downHitInfo != null)
            {
                Size dragSize = SystemInformation.DragSize;
                // For example, with a 4 by 4 drag size and a press at (100, 50), the rectangle
                // covers x 98 to 101 and y 48 to 51, so moving to (103, 50) starts the drag.
                Rectangle dragRect = new Rectangle(
                    new Point(_downHitInfo.HitPoint.X - dragSize.Width / 2,
                        _downHitInfo.HitPoint.Y - dragSize.Height / 2), dragSize);
                if (!dragRect.Contains(new Point(e.X, e.Y)))
                {
                    DragDropEffects effects;

                    if ((ModifierKeys & Keys.Control) == Keys.Control)
                    {
                        if (_selectedItems[0].Type != enItemType.FileLink)
                        {
                            effects = DragDropEffects.Copy;
                        }
                        else
                        {
                            effects = DragDropEffects.None;
                        }
                    }
                    else
                    {
                        effects = DragDropEffects.Move;
                    }

                    List<IItem> dragItems = new List<IItem>();
                    dragItems.AddRange(_selectedItems);
                    view.GridControl.DoDragDrop(new DragDropInfo(dragItems), effects);

                    // Clearing the origin stops this press from starting a second drag, and
                    // marking the event handled stops the grid from processing this move as well.
                    _downHitInfo = null;
                    DXMouseEventArgs.GetMouseArgs(e).Handled = true;
                }
            }
        }

        /// <summary>
        /// Every drag over the grid is refused, including drags that started in it.
        /// </summary>
        private void Grid_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Opens the double-clicked item through the middle-pane delegate. It first stops the
        /// slow-click timer so no editor appears, and it ignores double-clicks outside row cells.
        /// The item comes from the focused row, which the first click of the pair focused, and
        /// becomes the only entry in _selectedItems.
        /// </summary>
        private void gridView_DoubleClick(object sender, System.EventArgs e)
        {
            _doubleClickTimer.Stop();

            // The grid passes DXMouseEventArgs here, which carry the pointer position.
            DXMouseEventArgs args = e as DXMouseEventArgs;

            GridHitInfo hitInfo = gridView.CalcHitInfo(new Point(args.X, args.Y));
            if (hitInfo.HitTest != GridHitTest.RowCell)
            {
                return;
            }

            _selectedItems.Clear();

            ShowFocusedRow(true);

            if (_mpdcd == null)
            {
                return;
            }

            int rowHandle = gridView.FocusedRowHandle;

            _lastSelectedRow = rowHandle;

            DataRowView dv = gridView.GetRow(rowHandle) as DataRowView;

            Guid selectedId = (Guid)dv.Row.ItemArray[4];
            foreach (IItem item in _listIItems)
            {
                if (item.Id.Equals(selectedId))
                {
                    _selectedItems.Add(item);
                    _mpdcd(item);
                    return;
                }
            }
        }

        /// <summary>
        /// Fires when no second click followed a click on the focused row. It opens the editor on
        /// the focused cell, with the gate flag set only for this call.
        /// </summary>
        private void DoubleClickTimer_Tick(object sender, EventArgs e)
        {
            // Allow the editor to be shown
            _doubleClickTimer.Stop();

            _showEditorEnabled = true;
            gridView.ShowEditor();
            _showEditorEnabled = false;
        }

        /// <summary>
        /// Keyboard shortcuts, active only while no cell is being edited, so Delete and Ctrl+C,
        /// Ctrl+X and Ctrl+V keep their text meaning inside the editor. Each shortcut is forwarded
        /// through _ard as an action with no item. Enter acts only when exactly one item is
        /// selected: a Recording is analyzed and a FileLink is opened, while other types, including
        /// RecordingCMR, do nothing.
        /// </summary>
        private void grid_KeyDown(object sender, KeyEventArgs e)
        {
            if (!gridView.IsEditing)
            {
                if (e.KeyCode == Keys.Delete)
                {
                    if (_ard != null)
                    {
                        _ard(enItemActionType.Delete, null, enActionState.None);
                    }
                }
                else if (e.KeyCode == Keys.C && (ModifierKeys & Keys.Control) == Keys.Control)
                {
                    if (_ard != null)
                    {
                        _ard(enItemActionType.Copy, null, enActionState.None);
                    }
                }
                else if (e.KeyCode == Keys.X && (ModifierKeys & Keys.Control) == Keys.Control)
                {
                    if (_ard != null)
                    {
                        _ard(enItemActionType.Cut, null, enActionState.None);
                    }
                }
                else if (e.KeyCode == Keys.V && (ModifierKeys & Keys.Control) == Keys.Control)
                {
                    if (_ard != null)
                    {
                        _ard(enItemActionType.Paste, null, enActionState.None);
                    }
                }
                else if (e.KeyCode == Keys.F2)
                {
                    RenameCurrentItem();
                }
                else if ((e.KeyCode == Keys.Return) && (_selectedItems != null) && (_selectedItems.Count == 1))
                {
                    if (_selectedItems[0].Type == enItemType.Recording)
                    {
                        if (_ard != null)
                        {
                            _ard(enItemActionType.Analyze, null, enActionState.None);
                        }
                    }
                    else if (_selectedItems[0].Type == enItemType.FileLink)
                    {
                        if (_ard != null)
                        {
                            _ard(enItemActionType.OpenOther, null, enActionState.None);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates a committed Name or Description edit. Writes that EvaluateChange makes under
        /// _ignoreChange are skipped, but its unguarded trim writes come back through here and are
        /// validated again. The row's current Name and Description are passed in, so the new value
        /// is already in the row.
        /// </summary>
        private void gridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (_ignoreChange)
            {
                return;
            }

            IItem iItem = null;

            DataRowView dv = gridView.GetRow(e.RowHandle) as DataRowView;
            object[] values = dv.Row.ItemArray;

            foreach (IItem ci in _listIItems)
            {
                if (ci.Id == (Guid)values[4])
                {
                    iItem = ci;
                }
            }

            if (iItem != null)
            {
                EvaluateChange(e.Column, e.RowHandle, iItem, (string)values[1], (string)values[2]);
            }
        }

        /// <summary>
        /// Selection changes made outside AnnouceSelection are announced; the ones it makes itself
        /// are skipped because of the flag.
        /// </summary>
        private void GridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            if (_processingSelection == false)
            {
                AnnouceSelection();
            }
        }

        /// <summary>
        /// Losing focus cancels a pending slow-click rename.
        /// </summary>
        private void gridView_LostFocus(object sender, EventArgs e)
        {
            _doubleClickTimer.Stop();
        }

        /// <summary>
        /// Hooks the text editor's keys and saves its starting text for Escape. Only TextEdit
        /// editors are hooked, so the image combo in the Type column gets neither.
        /// </summary>
        private void GridView_ShownEditor(object sender, EventArgs e)
        {
            _editorShown = true;
            _beforeEdit = string.Empty;
            _currentTextEdit = gridView.ActiveEditor as DevExpress.XtraEditors.TextEdit;

            if (_currentTextEdit != null)
            {
                _currentTextEdit.KeyDown += _currentTextEdit_KeyDown;
                _beforeEdit = _currentTextEdit.Text;
            }
        }

        /// <summary>
        /// Unhooks the key handler, so an editor instance that is shown again carries only one
        /// subscription.
        /// </summary>
        private void GridView_HiddenEditor(object sender, EventArgs e)
        {
            _editorShown = false;

            if (_currentTextEdit != null)
            {
                _currentTextEdit.KeyDown -= _currentTextEdit_KeyDown;
            }
        }

        /// <summary>
        /// Gate for every attempt to open an editor; any failed check cancels it. Opening requires
        /// that the focused row is the last announced row, at most one item is selected, the item
        /// type allows the focused column, the column is not a read-only metadata column and
        /// _showEditorEnabled is set. Folders never edit, recordings and file links edit only when
        /// their file exists, RecordingCMR and Asset edit only Description, and waveforms and
        /// spectra edit Name or Description.
        /// </summary>
        private void gridView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int rowHandle = gridView.FocusedRowHandle;

            if (_lastSelectedRow != rowHandle ||
                (_selectedItems != null && _selectedItems.Count > 1))
            {
                e.Cancel = true;
                return;
            }

            if (_selectedItems.Count > 0)
            {
                switch (_selectedItems[0].Type)
                {
                    case enItemType.Folder:
                        e.Cancel = true;
                        return;
                    case enItemType.Recording:
                        if (!(_selectedItems[0] as Recording).FileExists)
                        {
                            e.Cancel = true;
                            return;
                        }
                        break;
                    case enItemType.FileLink:
                        if (!(_selectedItems[0] as FileLink).FileExists)
                        {
                            e.Cancel = true;
                            return;
                        }
                        break;
                    case enItemType.RecordingCMR:
                        if (gridView.FocusedColumn != gridView.Columns["Description"])
                        {
                            e.Cancel = true;
                            return;
                        }
                        break;
                    case enItemType.Asset:
                        if (gridView.FocusedColumn != gridView.Columns["Description"])
                        {
                            e.Cancel = true;
                            return;
                        }
                        break;
                    case enItemType.Waveform:
                    case enItemType.Spectrum:
                    case enItemType.SpectrumPersisted:
                        if ((gridView.FocusedColumn != gridView.Columns["Description"]) &&
                            (gridView.FocusedColumn != gridView.Columns["Name"]))
                        {
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
            }

            // Every read-only metadata column is listed here. A column added to the table must
            // also be added here, or it becomes editable.
            GridColumn column = gridView.FocusedColumn;

            if (column == gridView.Columns[GetColumnName(enGridViewColumns.Type)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.Size)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.DateCollected)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.RecordingType)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.FocalLength)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.Distance)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.Amplified)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.AssetSpeed)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.ImageSize)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.Framerate)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.Gain)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.Brightness)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.Binning)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.CameraModel)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.SerialNumber)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.Stabilized)] ||
                column == gridView.Columns[GetColumnName(enGridViewColumns.FiltersApplied)])
            {
                e.Cancel = true;
                return;
            }

            if (!_showEditorEnabled)
            {
                e.Cancel = true;
                return;
            }
            else if (_showEditorEnabled == true)
            {
                // An editor that is allowed to open cancels a pending slow-click timer, so it is
                // not opened a second time.
                _doubleClickTimer.Stop();
            }
        }

        /// <summary>
        /// Handles the editing keys itself and marks every KeyDown as handled, so the grid does not
        /// see these keys and cannot move to another cell. Typed characters arrive through
        /// KeyPress, which setting Handled on KeyDown does not block.
        /// </summary>
        private void _currentTextEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Closing the editor posts its text, which raises CellValueChanged and runs
                // EvaluateChange.
                gridView.CloseEditor();
            }

            if (e.KeyCode == Keys.Escape)
            {
                // The saved text is put back before closing, so the cell receives the original
                // text. If editing began on an empty cell, the current text stays and is posted.
                if (_beforeEdit != String.Empty)
                {
                    _currentTextEdit.Text = _beforeEdit;
                }

                gridView.CloseEditor();
            }

            if (e.KeyCode == Keys.Delete)
            {
                // Delete removes the selected text, or else the character after the caret. For
                // example, "pump" with the caret at 2 becomes "pup" and the caret stays at 2. At
                // the end of the text it does nothing.
                int currentPos = _currentTextEdit.SelectionStart;
                if (_currentTextEdit.SelectionLength > 0)
                {
                    _currentTextEdit.Text = _currentTextEdit.Text.Remove(_currentTextEdit.SelectionStart, _currentTextEdit.SelectionLength);
                    _currentTextEdit.SelectionLength = 0;
                    _currentTextEdit.SelectionStart = currentPos;
                }
                else
                {
                    if (_currentTextEdit.SelectionStart < _currentTextEdit.Text.Length)
                    {
                        _currentTextEdit.Text = _currentTextEdit.Text.Remove(_currentTextEdit.SelectionStart, 1);
                        _currentTextEdit.SelectionStart = currentPos;
                    }
                }
            }

            // The arrow keys collapse any selection and move the caret one place, clamped between
            // 0 and the text length. Up and Home jump to the start, and Down and End jump to the
            // end.
            if (e.KeyCode == Keys.Left)
            {
                int newPos = _currentTextEdit.SelectionStart;
                newPos--;
                if (newPos < 0)
                {
                    newPos = 0;
                }
                _currentTextEdit.SelectionStart = newPos;
                _currentTextEdit.SelectionLength = 0;
            }

            if (e.KeyCode == Keys.Right)
            {
                int newPos = _currentTextEdit.SelectionStart;
                newPos++;
                if (newPos >= _currentTextEdit.Text.Length)
                {
                    newPos = _currentTextEdit.Text.Length;
                }
                _currentTextEdit.SelectionStart = newPos;
                _currentTextEdit.SelectionLength = 0;
            }

            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Home)
            {
                _currentTextEdit.SelectionStart = 0;
                _currentTextEdit.SelectionLength = 0;
            }

            if (e.KeyCode == Keys.Down || e.KeyCode == Keys.End)
            {
                _currentTextEdit.SelectionStart = _currentTextEdit.Text.Length;
                _currentTextEdit.SelectionLength = 0;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Compares two cell strings of a custom-sort column by the number or date they hold, since
        /// the cells store display text. Handled is set first so the grid uses Result instead of
        /// its own comparison.
        /// </summary>
        private void GridView_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            e.Handled = true;

            if (e.Column == gridView.Columns[GetColumnName(enGridViewColumns.Size)])
            {
                long size1 = GetItemSize((string)e.Value1);
                long size2 = GetItemSize((string)e.Value2);
                e.Result = System.Collections.Comparer.Default.Compare(size1, size2);
            }
            else if (e.Column == gridView.Columns[GetColumnName(enGridViewColumns.DateCollected)])
            {
                // An empty date stays at DateTime's default, the earliest value, so rows without a
                // date sort first when ascending. Text that fails to parse makes the pair compare
                // equal.
                DateTime date1 = new DateTime();
                DateTime date2 = new DateTime();

                try
                {
                    if (!string.IsNullOrEmpty((string)e.Value1))
                        date1 = Convert.ToDateTime(e.Value1);
                    if (!string.IsNullOrEmpty((string)e.Value2))
                        date2 = Convert.ToDateTime(e.Value2);

                    e.Result = System.Collections.Comparer.Default.Compare(date1, date2);
                }
                catch (Exception)
                {
                    e.Result = 0;
                }
            }
            else if (e.Column == gridView.Columns[GetColumnName(enGridViewColumns.ImageSize)])
            {
                // Only the width before " x " is compared, so "1280 x 720" ranks above "640 x 480"
                // whatever the heights. Text without " x " counts as width 0.
                int xStringPos1 = ((string)e.Value1).IndexOf(" x ");
                int xStringPos2 = ((string)e.Value2).IndexOf(" x ");

                int width1 = 0;
                int width2 = 0;

                if (xStringPos1 > 0)
                {
                    width1 = Convert.ToInt32(((string)e.Value1).Substring(0, xStringPos1));
                }
                if (xStringPos2 > 0)
                {
                    width2 = Convert.ToInt32(((string)e.Value2).Substring(0, xStringPos2));
                }

                e.Result = System.Collections.Comparer.Default.Compare(width1, width2);
            }
            else if (e.Column == gridView.Columns[GetColumnName(enGridViewColumns.AssetSpeed)] ||
                e.Column == gridView.Columns[GetColumnName(enGridViewColumns.FocalLength)] ||
                e.Column == gridView.Columns[GetColumnName(enGridViewColumns.Brightness)])
            {
                // Here each valueNEmpty flag is set to true when a value is present. A missing
                // value sorts before any number: two missing values compare equal, only the first
                // missing gives -1, and only the second missing gives 1. The whole string must
                // parse as a number.
                float value1 = 0;
                float value2 = 0;
                bool value1Empty = false;
                bool value2Empty = false;

                if (!string.IsNullOrEmpty((string)e.Value1))
                {
                    value1 = Convert.ToSingle((string)e.Value1);
                    value1Empty = true;
                }
                if (!string.IsNullOrEmpty((string)e.Value2))
                {
                    value2 = Convert.ToSingle((string)e.Value2);
                    value2Empty = true;
                }

                if (!value1Empty && !value2Empty)
                {
                    e.Result = 0;
                    return;
                }

                if (!value1Empty)
                {
                    e.Result = -1;
                    return;
                }

                if (!value2Empty)
                {
                    e.Result = 1;
                    return;
                }

                e.Result = System.Collections.Comparer.Default.Compare(value1, value2);
            }
            else if (e.Column == gridView.Columns[GetColumnName(enGridViewColumns.Gain)] ||
                e.Column == gridView.Columns[GetColumnName(enGridViewColumns.Framerate)] ||
                e.Column == gridView.Columns[GetColumnName(enGridViewColumns.Distance)])
            {
                // The number ends at the first space, so "25.0 (fps)" reads as 25.0. Text with no
                // space, or text starting with a space, counts as missing and sorts first.
                int valueStringPos1 = ((string)e.Value1).IndexOf(" ");
                int valueStringPos2 = ((string)e.Value2).IndexOf(" ");

                float value1 = 0;
                float value2 = 0;

                if (valueStringPos1 > 0)
                {
                    value1 = Convert.ToSingle(((string)e.Value1).Substring(0, valueStringPos1));
                }
                if (valueStringPos2 > 0)
                {
                    value2 = Convert.ToSingle(((string)e.Value2).Substring(0, valueStringPos2));
                }

                if (valueStringPos1 <= 0 && valueStringPos2 <= 0)
                {
                    e.Result = 0;
                    return;
                }

                if (valueStringPos1 <= 0)
                {
                    e.Result = -1;
                    return;
                }

                if (valueStringPos2 <= 0)
                {
                    e.Result = 1;
                    return;
                }

                e.Result = System.Collections.Comparer.Default.Compare(value1, value2);
            }
        }

        /// <summary>
        /// After a sort the row handles point to different items, so the recorded row is dropped
        /// and focus returns to the top. Editing then needs a new selection first.
        /// </summary>
        private void View_EndSorting(object sender, EventArgs e)
        {
            _lastSelectedRow = -1;

            gridView.FocusedRowHandle = 0;
        }

        /// <summary>
        /// Trims the grid's built-in menus to the sort items, also hiding "Clear All Sorting". For
        /// column header menus it adds Reset Columns and one check item per column. Name, Id and
        /// Type get no check item, so they cannot be hidden. Each item's Tag holds its GridColumn
        /// for MenuItem_CheckedChanged.
        /// </summary>
        private void GridView_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            if (e.Menu != null && e.Menu.Items != null)
            {
                foreach (DevExpress.Utils.Menu.DXMenuItem menu in e.Menu.Items)
                {
                    if (!menu.Caption.Contains("Sort"))
                    {
                        menu.Visible = false;
                    }

                    if (menu.Caption.Contains("Clear All Sorting"))
                    {
                        menu.Visible = false;
                    }
                }

                if (e.Menu is DevExpress.XtraGrid.Menu.GridViewColumnMenu)
                {
                    // Add menu item to hide/unhide the Name, Date Collected, and other columns!
                    DevExpress.Utils.Menu.DXMenuItem resetMenu = new DevExpress.Utils.Menu.DXMenuItem();
                    resetMenu.Caption = "Reset Columns";

                    Bitmap ico = QUAVIREX.Shared.Controls.Properties.Resources.refresh2;

                    // The resource icon is scaled to a third of its size for the menu, so 48 by 48
                    // becomes 16 by 16.
                    int newW = ico.Width / 3;
                    int newH = ico.Height / 3;
                    Bitmap newIco = new Bitmap(newW, newH);
                    using (Graphics graphics = Graphics.FromImage(newIco))
                    {
                        graphics.DrawImage(ico, 0, 0, newW, newH);
                    }

                    resetMenu.ImageOptions.Image = newIco;
                    resetMenu.Click += MenuItem_Reset;

                    e.Menu.Items.Add(resetMenu);

                    foreach (GridColumn column in gridView.Columns)
                    {
                        if (column.FieldName == GetColumnName(enGridViewColumns.Name) ||
                            column.FieldName == GetColumnName(enGridViewColumns.Id) ||
                            column.FieldName == GetColumnName(enGridViewColumns.Type))
                        {
                            continue;
                        }

                        DevExpress.Utils.Menu.DXMenuCheckItem menu = new DevExpress.Utils.Menu.DXMenuCheckItem();
                        menu.Caption = column.FieldName;
                        menu.Checked = column.Visible;
                        menu.Tag = column;
                        menu.CheckedChanged += MenuItem_CheckedChanged;

                        e.Menu.Items.Add(menu);
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the column for a check item and saves the choice in the shared settings.
        /// A column being shown is first moved to the end and best-fitted. column.Tag is the
        /// enGridViewColumns value set in SetupColumns.
        /// </summary>
        private void MenuItem_CheckedChanged(object sender, EventArgs e)
        {
            if (!(sender is DevExpress.Utils.Menu.DXMenuCheckItem))
            {
                return;
            }

            var chk = sender as DevExpress.Utils.Menu.DXMenuCheckItem;

            GridColumn column = chk.Tag as GridColumn;

            if (chk.Checked)
            {
                // The index is the total column count minus one, with the hidden Id column
                // included, which places the column after the visible ones.
                int colCount = gridView.Columns.Count - 1;
                column.VisibleIndex = colCount;
                column.BestFit();
            }

            column.Visible = chk.Checked;

            UpdateGridColumnVisibilitySettings((enGridViewColumns)column.Tag, column.Visible);
        }

        /// <summary>
        /// Restores the default layout: Type, Name, Description and Size in that order, every other
        /// column hidden, and each visibility change saved. Each saved column raises its own
        /// SharedPreferenceChange through UpdateGridColumnVisibilitySettings. The widths are then
        /// best-fitted, and Description is set back to 200.
        /// </summary>
        private void MenuItem_Reset(object sender, EventArgs e)
        {
            foreach (GridColumn column in gridView.Columns)
            {
                if (column.FieldName == GetColumnName(enGridViewColumns.Id))
                {
                    continue;
                }
                else if (column.FieldName == GetColumnName(enGridViewColumns.Type))
                {
                    column.VisibleIndex = 0;
                }
                else if (column.FieldName == GetColumnName(enGridViewColumns.Name))
                {
                    column.VisibleIndex = 1;
                }
                else if (column.FieldName == GetColumnName(enGridViewColumns.Description))
                {
                    column.Visible = true;
                    column.VisibleIndex = 2;
                    UpdateGridColumnVisibilitySettings((enGridViewColumns)column.Tag, true);
                }
                else if (column.FieldName == GetColumnName(enGridViewColumns.Size))
                {
                    column.Visible = true;
                    column.VisibleIndex = 3;
                    UpdateGridColumnVisibilitySettings((enGridViewColumns)column.Tag, true);
                }
                else
                {
                    column.Visible = false;
                    UpdateGridColumnVisibilitySettings((enGridViewColumns)column.Tag, false);
                }
            }

            gridView.BestFitColumns();
            gridView.Columns[GetColumnName(enGridViewColumns.Description)].Width = 200;
        }

        /// <summary>
        /// Child controls, including the grid, are disposed by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the grid and its view, docks the grid, turns off filtering, grouping and the
        /// group panel, and wires the grid's KeyDown and MouseDown and the view's PopupMenuShowing
        /// and LostFocus. The constructor and SetupGrid attach the remaining handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.grid = new DevExpress.XtraGrid.GridControl();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.MainView = this.gridView;
            this.grid.Name = "grid";
            this.grid.Size = new System.Drawing.Size(406, 343);
            this.grid.TabIndex = 0;
            this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            this.grid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.grid_KeyDown);
            this.grid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.grid_MouseDown);
            // 
            // gridView
            // 
            this.gridView.GridControl = this.grid;
            this.gridView.Name = "gridView";
            this.gridView.OptionsCustomization.AllowFilter = false;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.PopupMenuShowing += new PopupMenuShowingEventHandler(this.GridView_PopupMenuShowing);
            this.gridView.LostFocus += new System.EventHandler(this.gridView_LostFocus);
            // 
            // DataGridDisplay_RecordingParent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grid);
            this.Name = "DataGridDisplay";
            this.Size = new System.Drawing.Size(406, 343);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Both fields are set in InitializeComponent, which the constructor calls first, so they
        /// exist before any other setup runs.
        /// </summary>
        private DevExpress.XtraGrid.GridControl grid;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;

        #endregion
    }
}
