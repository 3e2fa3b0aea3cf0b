/*
 * Shows a per-pixel coherence map as a colored overlay on the first frame of a project's
 * recording, with controls for limits, transparency, palette and frequency. UpdateDisplay loads
 * the project's map preferences. Initialize then checks each associated recording's FFT cube on
 * disk, builds missing ones through CoherenceMapCubeDlg, opens the cube and picks a frequency bin.
 * CalculateCoherenceMap pairs that bin of every cube with the same bin of the matching sensor FFT
 * and draws 1 minus the coherence through the shared map calculator. Preferences live in the
 * singleton MotionMapCalculator_Uncal, whose events update the controls while _inSetValues stops
 * control handlers from writing back. Cleanup undoes the subscriptions and releases the singleton.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Complex = System.Numerics.Complex;
using System.Windows.Forms;
using Emgu.CV.Structure;
using MathNet.Numerics.LinearAlgebra;
using QUAVIREX.Common;
using QUAVIREX.Common.UI;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Modal.Calculations;
using Emgu.CV;
using Emgu.CV.CvEnum;
using static System.Windows.Forms.LinkLabel;
using Hierarchy;
using ImageAccess;
using QUAVIREX.Modal.Structs;
using System.Security.Authentication.ExtendedProtection;
using System.ComponentModel.Design;
using MathNet.Numerics.LinearAlgebra.Double;
using static MathNet.Numerics.Trig;
using RefreshPlotsDelegate = QUAVIREX.Shared.Controls.RefreshPlotsDelegate;
using MathNetComplex = System.Numerics.Complex;
using static ModalAnalysis.CoherenceMapCalcs;
using System.Diagnostics.Eventing.Reader;
using Orientation = System.Windows.Forms.Orientation;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace ModalAnalysis
{
    /// <summary>
    /// Public entry points are UpdateDisplay, SavePreferences, LoadPreferences, MeasLocChanged and
    /// Cleanup; everything else is driven by control and event handlers wired in the constructor
    /// and designer code.
    /// </summary>
    public class Analysis_CoherenceMap : UserControl, IAnalysisPane
    {
        /// <summary>
        /// Initialize and DeleteCoherenceMapData cast _parentForm to MainModalForm, and Initialize
        /// compares its current content pane with _container.Parent to tell whether this pane is on
        /// screen.
        /// </summary>
        Form _parentForm;
        AnalysisContainer _container;

        /// <summary>
        /// Shows the recording frame and carries the map as an external overlay; created in the
        /// constructor and docked into panelImageControl.
        /// </summary>
        ImageControl _imageControl;
        ContextMenuStrip _mnuRightClick = new ContextMenuStrip();
        /// <summary>
        /// Frame index of the cached stereo images, -1 when the cache is empty;
        /// ResetCurrentStereoImage sets it back.
        /// </summary>
        int _currStImgIdx = -1;

        ModalProjectStruct _project;

        /// <summary>
        /// Created on first need by Initialize or DeleteCoherenceMapData; opens, measures and
        /// deletes the on-disk FFT cubes.
        /// </summary>
        CoherenceMapCalcs _coherenceMapCalcs;

        /// <summary>
        /// FFT bin the map is shown for, set from FrequencyToBin (clamped to 1.._frfBins-1) or to
        /// _frfBins/2; it indexes both the frame inside each cube and the entry of each sensor FFT.
        /// </summary>
        int _binIndex;

        /// <summary>
        /// Taken from the recording header in Initialize, then overwritten by GetCubeDims once the
        /// cube is opened.
        /// </summary>
        int _frfWidth;
        int _frfHeight;
        int _frfBins;
        long _cube_Size; //size of cube, this is widthxheight times the number of overlapped fft
        long _frame_Size; //size of one image file, this is widthxheight
        /// <summary>
        /// Hz per bin, ActualFmax/(_frfBins-1); e.g. 500 Hz over 51 bins gives 10 Hz.
        /// </summary>
        double _deltaFreq;

        LorraRex.QUAVIREX_log _logger;
        static AppSettingsModal _appSettingsModal;
        static AppSettingsShared _appSettingsShared;

        /// <summary>
        /// Singleton map calculator; its Preferences object is _prefs and it draws the overlay
        /// bitmap from _mapValues.
        /// </summary>
        MotionMapCalculator_Uncal _mmc;
        MotionMapPrefs_Uncal _prefs;
        /// <summary>
        /// Built in the constructor and put in place of the placeholder panels pnlLimitSlider and
        /// pnlTransparencySlider.
        /// </summary>
        PaletteSlider_Uncal _sliderMapLimits;
        ColorSlider _sliderTransparency;

        /// <summary>
        /// True while code pushes preference values into the controls, so their change handlers
        /// return early instead of writing the same values back to _prefs.
        /// </summary>
        bool _inSetValues = false;
        /// <summary>
        /// The left pair is the design-time spot of the limit slider and label, the center pair the
        /// midpoint used when the transparency slider is hidden; _locsLeft records which is in use.
        /// </summary>
        Point _leftSliderLoc;
        Point _centerSliderLoc;
        Point _leftLabelLoc;
        Point _centerLabelLoc;
        bool _locsLeft;

        const string PNG = ".png";
        /// <summary>
        /// Entry of comboFrequency: a frequency shown with two decimals (12.5 shows as 12.50),
        /// flagged when it comes from an identified mode shape so Initialize can replace those
        /// entries while keeping typed ones.
        /// </summary>
        public class FreqComboItem
        {
            float _frequency;
            bool _isModeShape;

            public float Frequency
            {
                get => _frequency;
            }

            public bool IsModeShape
            {
                get => _isModeShape;
            }

            public FreqComboItem(float freq, bool isModeShape = false)
            {
                _frequency = freq;
                _isModeShape = isModeShape;
            }

            public override string ToString()
            {
                return Frequency.ToString("f2");
            }
        }

        int _mapLabelShift = -1; //label panes will be overlayed on top of the images,
                                //subtracting this amount from the pane coordinates results in the actual image coordinates
        bool _prefsInited;

        /// <summary>
        /// First-frame stereo images handed out by OnCurrentStereoInfoRequest; this class disposes
        /// them in ResetCurrentStereoImage.
        /// </summary>
        Image<Gray, byte> _currStImgL;
        Image<Gray, byte> _currStImgR;
        Image<Gray, byte> _currStImgThR;

        /// <summary>
        /// Set only once no cube is left to build and the cube is opened; gates
        /// CalculateCoherenceMap and decides in UpdatePanes whether the controls or the no-map
        /// label show.
        /// </summary>
        bool _cubeDataExists;

        /// <summary>
        /// Re-entry guard: a nested call to Initialize while one is running returns at once.
        /// </summary>
        bool _inInitialize = false;

        bool _useDemoData = false;

        /// <summary>
        /// FFT of each sensor signal, paired with the associated recordings by index; built once
        /// and reused for every bin until set back to null.
        /// </summary>
        List<Vector<MathNetComplex>> _inputDataFftList;

        /// <summary>
        /// Last computed per-pixel map values, kept so a display-only preference change can redraw
        /// without rereading the cubes.
        /// </summary>
        float[] _mapValues;
        MotionMapThresholdContainer_Uncal _mapMmtc;

        /// <summary>
        /// Last accepted frequency item, restored when typed input fails validation.
        /// </summary>
        private FreqComboItem _prevFreqSele = null;
        private bool _comboFrequencyTextChanged = false; //the combobox frequency text changed using the keyboard and not the UI.

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Splitter splitterVert;
        private System.Windows.Forms.Panel panelVideo;
        private System.Windows.Forms.Splitter splitterHorz;
        private System.Windows.Forms.Panel panelImageControl;
        private System.Windows.Forms.Label lblTransparency;
        private System.Windows.Forms.Panel pnlTransparencySlider;
        private System.Windows.Forms.CheckBox chkAutoscale;
        private System.Windows.Forms.Panel pnlLimitSlider;
        private System.Windows.Forms.Label lblLimits;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmbPalette;
        private System.Windows.Forms.Label lblFrequency;
        private System.Windows.Forms.Label labelNoMap;
        private System.Windows.Forms.ComboBox comboFrequency;

        /// <summary>
        /// Builds the image control and the two custom sliders, records the positions
        /// UpdateControls switches between, loads app-level map preferences into the singleton
        /// calculator, and subscribes to calculator, preference, measurement-location and
        /// image-click events.
        /// </summary>
        public Analysis_CoherenceMap(Form parentForm, AnalysisContainer container)
        {
            InitializeComponent();
            _parentForm = parentForm;
            _container = container;
            _logger = MainModalForm.GetLogger();
            _appSettingsModal = MainModalForm.GetAppSettingsModal();
            _appSettingsShared = MainModalForm.GetAppSettingsShared();

            _imageControl = new ImageControl(_logger, null, null, MainModalForm.AppId, false);
            _imageControl.Dock = DockStyle.Fill;
            _imageControl.CenterImageControls = true;
            _imageControl.AnnotationContainer.CurrentStereoInfoRequestHandler = OnCurrentStereoInfoRequest;
            _imageControl.AnnotationContainer.AllowRoiUnhide = false;
            panelImageControl.Controls.Add(_imageControl);
            cmbPalette.Items.Clear();

            _sliderMapLimits = new PaletteSlider_Uncal();
            _sliderMapLimits.Name = "sliderMapLimits";
            _sliderMapLimits.Orientation = Orientation.Vertical;
            _sliderMapLimits.BarInnerColor = Color.LightGray;
            _sliderMapLimits.BarOuterColor = Color.DarkGray;
            _sliderMapLimits.ThumbPenColor = Color.FromArgb(75, 75, 75);
            _sliderMapLimits.ThumbSize = 10;
            _sliderMapLimits.ValuesChanged += _sliderMapLimits_ValuesChanged;
            _sliderMapLimits.Visible = true;
            _sliderMapLimits.TabStop = true;
            // The custom slider takes over the placeholder's size, location and tab order, then
            // the placeholder is removed so only the slider stays on panelLeft.
            _sliderMapLimits.TabIndex = pnlLimitSlider.TabIndex;
            _sliderMapLimits.MouseDown += _sliderMap_MouseDown;
            _sliderMapLimits.Size = pnlLimitSlider.Size;
            _sliderMapLimits.Location = pnlLimitSlider.Location;
            panelLeft.Controls.Remove(pnlLimitSlider);
            panelLeft.Controls.Add(_sliderMapLimits);

            _sliderTransparency = new ColorSlider(false);
            _sliderTransparency.Orientation = Orientation.Vertical;
            _sliderTransparency.BarInnerColor = Color.LightGray;
            _sliderTransparency.BarOuterColor = Color.DarkGray;
            _sliderTransparency.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            _sliderTransparency.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
            _sliderTransparency.ThumbPenColor = Color.FromArgb(75, 75, 75);
            _sliderTransparency.ThumbSize = 10;
            _sliderTransparency.Minimum = 1;
            _sliderTransparency.Maximum = 100;
            _sliderTransparency.ValueChanged += _sliderTransparency_ValueChanged;
            _sliderTransparency.Visible = true;
            _sliderTransparency.TabStop = true;
            _sliderTransparency.TabIndex = pnlTransparencySlider.TabIndex;
            _sliderTransparency.MouseDown += _sliderMap_MouseDown;
            _sliderTransparency.Size = pnlTransparencySlider.Size;
            _sliderTransparency.Location = pnlTransparencySlider.Location;  
            panelLeft.Controls.Remove(pnlTransparencySlider);
            panelLeft.Controls.Add(_sliderTransparency);

            _leftSliderLoc = _sliderMapLimits.Location;
            // Center spot is the midpoint of the two sliders' X; with the design positions 48 and
            // 119 that is 83.
            _centerSliderLoc = new Point((_sliderMapLimits.Location.X + _sliderTransparency.Location.X) / 2, _sliderMapLimits.Location.Y); //between the two lables

            _leftLabelLoc = new Point(lblLimits.Location.X + lblLimits.Width / 2, lblLimits.Location.Y);
            // Label anchors are stored as label centers, so UpdateControls subtracts half the
            // label width; with design sizes the left center is 30+29=59, lblTransparency's is
            // 96+37=133, and the midpoint is 96.
            _centerLabelLoc = new Point((lblLimits.Location.X + lblLimits.Width / 2 + lblTransparency.Location.X + lblTransparency.Width / 2) / 2, lblLimits.Location.Y);  //between the two lables

            _locsLeft = true;

            comboFrequency.Items.Clear();

            _mmc = MotionMapCalculator_Uncal.Instance;
            _mmc.Logger = _logger;
            // App-level preferences load first; _prefsInited false marks them as not
            // project-specific, so UpdateDisplay resets them to defaults.
            if (_appSettingsModal.CoherenceMapPrefsXml != null && _appSettingsModal.CoherenceMapPrefsXml.Length > 0)
            {
                _mmc.Preferences.FromXml(_appSettingsModal.CoherenceMapPrefsXml);
                _prefsInited = false;
            }

            _prefs = _mmc.Preferences;
            _prefs.PrefsChanged += _prefs_PrefsChanged;
            _mmc.PaletteChanged += _mmc_PaletteChanged;

            cmbPalette.Items.Clear();
            foreach (MotionMapPalette_Uncal palette in _mmc.AvailablePalettes)
            {
                cmbPalette.Items.Add(palette.Name);
            }

            // Singleton event; the handler stays attached until Cleanup removes it.
            MeasLocChangeManager.Instance.MeasLocChangedEvent += MeasLocChanged;

            _imageControl.GetImageZoomPan().ImageClicked += Analysis_CoherenceMap_ImageClicked;
        }

        /// <summary>
        /// Right-click on the image rebuilds the shared context menu with Copy and Save Image; the
        /// slider menu reuses the same _mnuRightClick, so its items are cleared first.
        /// </summary>
        private void Analysis_CoherenceMap_ImageClicked(object sender, Point scnPt, PointF imgPt, MouseButtons button)
        {
            if (button == MouseButtons.Right)
            {
                _mnuRightClick.Items.Clear();
                
                ToolStripMenuItem itemCopy = new ToolStripMenuItem("Copy", null, Copy_Click);
                itemCopy.Name = "Copy";
                itemCopy.Enabled = true;
                _mnuRightClick.Items.Add(itemCopy);

                ToolStripMenuItem itemSave = new ToolStripMenuItem("Save Image", null, Save_Click);
                itemSave.Name = "Save Image";
                itemSave.Enabled = true;
                _mnuRightClick.Items.Add(itemSave);

                if (_mnuRightClick.Items.Count > 0) { _mnuRightClick.Show(this, scnPt); }
            }
        }

        protected void Copy_Click(object sender, EventArgs e)
        {
            // Copies the image with its overlay and annotations to the clipboard.
            Clipboard.SetImage(_imageControl.GetAnnotatedImage(null));
        }

        /// <summary>
        /// Writes the annotated image as PNG into the shared other-files folder, creating it if
        /// needed. The suggested name is the project file name plus a suffix, made unique against
        /// PNG names already there; the dialog repeats when the user refuses to overwrite and ends
        /// on a save or a cancel.
        /// </summary>
        protected void Save_Click(object sender, EventArgs e)
        {
            Bitmap map = _imageControl.GetAnnotatedImage(null);
            const string PNG = ".png";
            if (!Directory.Exists(_appSettingsShared.OtherFilesDirectory))
            {
                Directory.CreateDirectory(_appSettingsShared.OtherFilesDirectory);
            }
            string defName = Path.GetFileNameWithoutExtension(_project.FileName) + " - Coherence Map";
            string[] files = Directory.GetFiles(_appSettingsShared.OtherFilesDirectory, "*" + PNG);
            List<string> names = new List<string>();
            foreach (string file in files)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                names.Add(name);
            }
            defName = HierarchyBase.FindUniqueNameUnderParent(defName, 0, names);
            var dlg = new SaveFileDlg(defName, false);
            var again = true;
            while (again)
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    string filename = dlg.GetFilename();
                    // Case-insensitive check: "map.PNG" keeps its extension, "map" becomes
                    // "map.png".
                    if (!filename.EndsWith(PNG, StringComparison.OrdinalIgnoreCase))
                        filename = filename + PNG;
                    string path = Path.Combine(_appSettingsShared.OtherFilesDirectory, filename);
                    if (File.Exists(path))
                    {
                        var res = MessageBox.Show("File already exists.  Would you like to overwrite?", "File Exists", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (res != DialogResult.Yes)
                            continue;
                        File.Delete(path);
                    }
                    map.Save(path, ImageFormat.Png);
                    again = false;
                }
                else
                    again = false;
            }
        }

        /// <summary>
        /// Stores the calculator's preferences twice: into app settings with PersistState false
        /// and, for Automatic or Manual input mode, into the project template with PersistState
        /// true. PersistState is set before each ToXml, so each copy carries its own flag.
        /// </summary>
        public void SavePreferences()
        {
            if (_mmc != null && _mmc.Preferences != null)
            {
                if (_appSettingsModal != null)
                {
                    _mmc.Preferences.PersistState = false;
                    _appSettingsModal.CoherenceMapPrefsXml = _mmc.Preferences.ToXml();
                }
                if(_project != null)
                {
                    if(_project.InputMode == InputMode.Automatic || _project.InputMode == InputMode.Manual)
                    {
                        _mmc.Preferences.PersistState = true;
                        _project.ModalTemplate.CoherenceMapSettings = _mmc.Preferences.ToXml(); 
                    }
                }
            }
        }

        /// <summary>
        /// Preferences come from the first source that applies: the given project, then the current
        /// project (both only in Automatic or Manual input mode), then app settings; afterwards the
        /// limit slider is given the calculator again.
        /// </summary>
        public void LoadPreferences(ModalProjectStruct prj = null)
        {
            bool loaded = false;
            if (prj != null)
            {
                if (prj.InputMode == InputMode.Automatic || prj.InputMode == InputMode.Manual)
                {
                    _mmc.Preferences.FromXml(prj.ModalTemplate.CoherenceMapSettings);
                    loaded = true;
                }
            }
            if (!loaded && _project != null)
            {
                if (_project.InputMode == InputMode.Automatic || _project.InputMode == InputMode.Manual)
                {
                    _mmc.Preferences.FromXml(_project.ModalTemplate.CoherenceMapSettings);
                    loaded = true;
                }
            }
            if (!loaded && _appSettingsModal != null)
            {
                _mmc.Preferences.FromXml(_appSettingsModal.CoherenceMapPrefsXml);
            }
            _sliderMapLimits.SetMotionMapCalculator(_mmc);
        }

        /// <summary>
        /// Moves the limit slider and its label between the left and center spots when transparency
        /// visibility changes; _locsLeft makes the move happen once per change, not on every call.
        /// Threshold palettes hide the slider's low thumb.
        /// </summary>
        private void UpdateControls()
        {
            if (_prefs.ShowTransparency && !_locsLeft)
            {
                _sliderMapLimits.Location = _leftSliderLoc;
                lblLimits.Location = new Point(_leftLabelLoc.X - lblLimits.Width/2, _leftLabelLoc.Y);
                _locsLeft = true; 
            }
            if (!_prefs.ShowTransparency && _locsLeft)
            {
                _sliderMapLimits.Location = _centerSliderLoc;
                lblLimits.Location = new Point(_centerLabelLoc.X - lblLimits.Width / 2, _centerLabelLoc.Y);
                _locsLeft = false;
            }
            _sliderMapLimits.ShowLowThumb = !_mmc.Palette.IsThreshold;
            lblTransparency.Visible = _prefs.ShowTransparency;
            _sliderTransparency.Visible = _prefs.ShowTransparency;
        }

        /// <summary>
        /// Ignored during _inSetValues so a programmatic slider update does not echo back into the
        /// preferences.
        /// </summary>
        private void _sliderTransparency_ValueChanged(object sender, EventArgs e)
        {
            if (_inSetValues == true)
                return;
            _prefs.Transparency = _sliderTransparency.Value;
        }

        /// <summary>
        /// Preference limits are written only for user moves, but the bar bitmaps are reset in both
        /// cases while the slider is visible.
        /// </summary>
        private void _sliderMapLimits_ValuesChanged(object sender, float valueLow, float valueHigh)
        {
            if (_inSetValues == false)
            {
                _prefs.LowLimit = valueLow;
                _prefs.HighLimit = valueHigh;
            }

            if (_sliderMapLimits.Visible == true)
                _mmc.ResetBarBitmaps();
        }

        /// <summary>
        /// Right-click on either slider shows the fill and transparency menu at the click point
        /// converted to screen coordinates.
        /// </summary>
        private void _sliderMap_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                PrepMenuRtClk();
                if (_mnuRightClick.Items.Count > 0)
                {
                    Point scnPt = this.PointToScreen(new Point(e.X, e.Y));
                    _mnuRightClick.Show(scnPt);
                }
            }
        }

        /// <summary>
        /// Fill items appear only for non-threshold palettes; the separator and Transparency item
        /// are always added, so the menu is never empty.
        /// </summary>
        protected virtual void PrepMenuRtClk()
        {
            _mnuRightClick.Items.Clear();

            if (!_mmc.Palette.IsThreshold)
            {
                ToolStripMenuItem itemFillBelow = new ToolStripMenuItem("Fill Below", null, OnFillBelowClick);
                itemFillBelow.Enabled = true;
                itemFillBelow.Checked = _prefs.FillBelow;
                _mnuRightClick.Items.Add(itemFillBelow);

                ToolStripMenuItem itemFillAbove = new ToolStripMenuItem("Fill Above", null, OnFillAboveClick);
                itemFillAbove.Enabled = true;
                itemFillAbove.Checked = _prefs.FillAbove;
                _mnuRightClick.Items.Add(itemFillAbove);
            }
            ToolStripMenuItem separator2 = new ToolStripMenuItem("-");
            _mnuRightClick.Items.Add(separator2);

            ToolStripMenuItem itemTransparency = new ToolStripMenuItem("Transparency", null, OnTransparencyClick);
            itemTransparency.Enabled = true;
            itemTransparency.Checked = _prefs.ShowTransparency;
            _mnuRightClick.Items.Add(itemTransparency);
        }


        private void OnToggleDemoClick(object sender, EventArgs e)
        {
            _useDemoData = !_useDemoData;
            _inputDataFftList = null;
            CalculateCoherenceMap();
        }

        private void OnRecalcClick(object sender, EventArgs e)
        {
            DeleteCoherenceMapData();
            this.Initialize();
        }

        /// <summary>
        /// With a project set, deletes the cube of every associated recording with a non-empty
        /// name, then refreshes the main window title; without a project it does nothing.
        /// </summary>
        private void DeleteCoherenceMapData()
        {
            if (_project != null)
            {
                List<string> assocRecNames = _project.GetAssociatedRecordings();
                if (assocRecNames != null && assocRecNames.Count > 0)
                {
                    if (_coherenceMapCalcs == null)
                    {
                        _coherenceMapCalcs = new CoherenceMapCalcs();
                    }

                    for (int i = 0; i < assocRecNames.Count; i++)
                    {
                        if ((assocRecNames[i] != null) && (assocRecNames[i].Length > 0)) _coherenceMapCalcs.DeleteCube(assocRecNames[i]);
                    }
                }
                if(_parentForm != null)
                {
                    ((MainModalForm)_parentForm).UpdateApplicationTitle();
                }
            }
        }

        /// <summary>
        /// Each toggle flips one preference flag; the fill toggles below also discard cached bar
        /// bitmaps and repaint the limit slider so the fill change shows at once.
        /// </summary>
        private void OnTransparencyClick(object sender, EventArgs e)
        {
            _prefs.ShowTransparency = !_prefs.ShowTransparency;
            UpdateControls();
        }

        private void OnFillBelowClick(object sender, EventArgs e)
        {
            _prefs.FillBelow = !_prefs.FillBelow;
            _mmc.ResetBarBitmaps();
            _sliderMapLimits.Invalidate();
            UpdateControls();
        }

        private void OnFillAboveClick(object sender, EventArgs e)
        {
            _prefs.FillAbove = !_prefs.FillAbove;
            _mmc.ResetBarBitmaps();
            _sliderMapLimits.Invalidate();
            UpdateControls();
        }


        private void _mmc_PaletteChanged(object sender)
        {
            // Palette changed by some other entity, just synchronize with the calculator.
            int palIdx = -1;
            for (int i = 0; i < cmbPalette.Items.Count; i++)
            {
                if ((string)cmbPalette.Items[i] == _mmc.Palette.Name)
                {
                    palIdx = i;
                    break;
                }
            }
            // The combo is filled from AvailablePalettes, so a palette name missing from it is
            // treated as a hard error.
            if (palIdx < 0)
                throw new Exception("Analysis_CoherenceMap._mmc_PaletteChanged - Palette inconsistency!");
            if (cmbPalette.SelectedIndex != palIdx)
                cmbPalette.SelectedIndex = palIdx;

            UpdateControls();

            if (_sliderMapLimits.Visible == true)
                _mmc.ResetBarBitmaps();

            // Written only when different, so matching preferences are left untouched.
            if (_prefs.PaletteName != _mmc.Palette.Name)
                _prefs.PaletteName = _mmc.Palette.Name;
        }

        /// <summary>
        /// Pushes changed preferences into the controls under _inSetValues, then redraws: recalc
        /// reruns the full coherence calculation, otherwise the overlay is rebuilt from the cached
        /// _mapValues with the current preferences.
        /// </summary>
        private void _prefs_PrefsChanged(object sender, bool recalc)
        {
            _inSetValues = true;

            if (_sliderMapLimits.ScaledValueHigh != _prefs.HighLimit || _sliderMapLimits.ScaledValueLow != _prefs.LowLimit)
            {
                _sliderMapLimits.SetScaledValues(_prefs.LowLimit, _prefs.HighLimit);
            }

            // The index is looked up from the calculator's palette name, not from
            // _prefs.PaletteName.
            if ((string)cmbPalette.SelectedItem != _prefs.PaletteName)
            {
                int palIdx = -1;
                for (int i = 0; i < cmbPalette.Items.Count; i++)
                {
                    if ((string)cmbPalette.Items[i] == _mmc.Palette.Name)
                    {
                        palIdx = i;
                        break;
                    }
                }
                if (palIdx < 0)
                    throw new Exception("Analysis_CoherenceMap._prefs_PrefsChanged - Palette inconsistency!");
                if (cmbPalette.SelectedIndex != palIdx)
                    cmbPalette.SelectedIndex = palIdx;

                if (_sliderMapLimits.Visible == true)
                    _mmc.ResetBarBitmaps();
            }

            if (chkAutoscale.Checked != _prefs.Autoscale)
            {
                chkAutoscale.Checked = _prefs.Autoscale;
            }
            _inSetValues = false;

            // No map computed yet or dimensions unknown: there is nothing to redraw.
            if ((_mapValues == null) || (_frfWidth <= 0) || (_frfHeight <= 0))
                return;

            if (recalc)
            {
                CalculateCoherenceMap();
            }
            else
            {
                Bitmap overlay = _mmc.BuildExternOverlay(_frfWidth, _frfHeight, _mapValues, out _mapMmtc, MainModalForm.AppId, _mapLabelShift);
                _imageControl.SetExternalOverlay(overlay);
              
            }
        }

        /// <summary>
        /// Disposes and drops the three cached stereo images and marks the cache empty.
        /// </summary>
        private void ResetCurrentStereoImage()
        {
            if (_currStImgL != null)
            {
                _currStImgL.Dispose();
                _currStImgL = null;
            }

            if (_currStImgR != null)
            {
                _currStImgR.Dispose();
                _currStImgR = null;
            }

            if (_currStImgThR != null)
            {
                _currStImgThR.Dispose();
                _currStImgThR = null;
            }

            _currStImgIdx = -1;
        }

        /// <summary>
        /// Supplies the annotation layer with frame 0 of the first associated recording as left,
        /// right and ThR images, plus zoom factor and stereo offset at the given distance. Returns
        /// false for non-operational acquisitions, projects without stored data, or open and read
        /// failures; throws when no recording is associated. While reset is false, cached images
        /// are reused.
        /// </summary>
        private bool OnCurrentStereoInfoRequest(double dist, enDistanceUnits distUnits, bool reset, out Image<Gray, byte> imageL, out Image<Gray, byte> imageR, out Image<Gray, byte> imageThR, out float zoomFact, out float? stOffset)
        {
            imageL = null;
            imageR = null;
            imageThR = null;
            stOffset = null;

            // The frame index is fixed at 0, so whenever the cache holds images the index check
            // against _currStImgIdx matches.
            ushort idx = 0;

            zoomFact = _imageControl.ZoomFactor;

            if (_project.ModalTemplate.AcquisitionType != AcquisitionType.Operational)
            {
                return false;
            }

            if (_project.HasStoredData)
            {
                List<string> assocRecNames = _project.GetAssociatedRecordings();
                if (assocRecNames.Count <= 0)
                {
                    throw new Exception("Analysis_Video.OnCurrentStereoInfoRequest - Project has no associated recordings");
                }
                ImageFileAccess access = new ImageFileAccess();
                if (access.OpenImageFile(assocRecNames[0], out RecordingProperties rp) == (int)FileError.NoError)
                {
                    // A recording that is not stereo or has no images raises an exception rather
                    // than returning false.
                    if ((rp == null) || (rp.TotalNumImages == 0) || (rp.IsStereo == false))
                        throw new Exception("Content_Acquire.OnCurrentStereoInfoRequest - Invalid recording");

                    stOffset = rp.StereoOffsetAtDistance(dist, distUnits);

                    // Cache hit: reset is false, all three images exist and they belong to the
                    // requested frame.
                    if (reset == false && _currStImgL != null && _currStImgR != null && _currStImgThR != null && _currStImgIdx == idx)
                    {
                        imageL = _currStImgL;
                        imageR = _currStImgR;
                        imageThR = _currStImgThR;
                        access.CloseImageFile();
                        return true;
                    }

                    // Cache miss: old images are disposed before reading, so a failed read leaves
                    // the cache empty.
                    ResetCurrentStereoImage();

                    if (access.ReadImagePair(idx, rp, true, out DateTime timestampL, out DateTime timestampR, out Image<Gray, byte> imgL, out Image<Gray, byte> imgR) != (int)FileError.NoError)
                    {
                        access.CloseImageFile();
                        return false;
                    }

                    Image<Gray, byte> imgThR = null;
                    if (access.ReadImagePairChan(enStereoChannel.Right, idx, rp, false, out timestampR, out imgThR) != (int)FileError.NoError)
                    {
                        access.CloseImageFile();
                        return false;
                    }

                    // Callers receive the same objects the cache holds; every return after a
                    // successful open closes the file first.
                    _currStImgL = imgL;
                    _currStImgR = imgR;
                    _currStImgThR = imgThR;
                    _currStImgIdx = idx;

                    imageL = _currStImgL;
                    imageR = _currStImgR;
                    imageThR = _currStImgThR;
                    access.CloseImageFile();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Multiplies the _binIndex field, not the argument, by _deltaFreq; both callers set
        /// _binIndex to the same value just before, so the result is the selected bin's frequency,
        /// e.g. bin 12 at 10 Hz gives 120 Hz.
        /// </summary>
        private float BinToFrequency(int binIndex)
        {
            return _binIndex * (float)_deltaFreq; 
        }

        /// <summary>
        /// Rounds to the nearest bin and clamps to 1.._frfBins-1, leaving out bin 0; at 10 Hz per
        /// bin 123.4 Hz gives 12, 0.2 Hz gives 1, and 900 Hz with 51 bins gives 50.
        /// </summary>
        private int FrequencyToBin(float freq)
        {
            var binI = (int)Math.Round(freq / (float)_deltaFreq);
             

            if (binI < 1)
            {
                binI = 1;
            }
            if (binI > _frfBins - 1)
            {
                binI = _frfBins - 1;
            }

            return binI;
        }

        /// <summary>
        /// On a new project, moves the acquisition-complete subscription, loads the project's saved
        /// map settings (or app settings reset to defaults) and syncs the controls with
        /// _inSetValues set. Initialize runs on every call, whether the project changed or not.
        /// </summary>
        public void UpdateDisplay(ModalProjectStruct project)
        {
          
            if (_project != project)
            {
                if (_project != null)
                {
                    _project.AcquisitionCompleteChanged -= _project_AcquisitionCompleteChanged;
                }
                if (project != null)
                {
                    _project = project;
                    _project.AcquisitionCompleteChanged += _project_AcquisitionCompleteChanged;
                    _inSetValues = true;

                    if (_project != null && _project.ModalTemplate != null
                        && _project.ModalTemplate.CoherenceMapSettings != null && _project.ModalTemplate.CoherenceMapSettings.Length > 0)
                    {
                        _mmc.Preferences.FromXml(_project.ModalTemplate.CoherenceMapSettings);
                        _prefsInited = true;
                    }
                    else if (_appSettingsModal.CoherenceMapPrefsXml != null && _appSettingsModal.CoherenceMapPrefsXml.Length > 0)
                    {
                        _mmc.Preferences.FromXml(_appSettingsModal.CoherenceMapPrefsXml);
                        _prefsInited = false;
                    }

                    if (_prefs != null)
                    {
                        // Defaults: no frequency, first palette, autoscale on, fill below off,
                        // transparency 50 and a reset scale.
                        if (_prefsInited == false)
                        {
                            _prefs.Frequency = -1f;
                            _prefs.PaletteName = null;
                            _prefs.Autoscale = true;
                            _prefs.FillBelow = false;
                            _prefs.Transparency = 50;
                            _prefs.ResetScale();
                        }
                        _prefs.CurrentMapType = enContourType.CoherenceMap;
                        _sliderMapLimits.SetMotionMapCalculator(_mmc);
                        chkAutoscale.Checked = _prefs.Autoscale;
                        if (cmbPalette.Items.Count > 0)
                        {
                            // An empty palette name falls back to the first listed palette, which
                            // the index search below then finds.
                            if (_prefs.PaletteName == null || _prefs.PaletteName.Length <= 0)
                                _prefs.PaletteName = (string)cmbPalette.Items[0];
                        }

                        int palIdx = -1;
                        for (int i = 0; i < cmbPalette.Items.Count; i++)
                        {
                            if ((string)cmbPalette.Items[i] == _prefs.PaletteName)
                            {
                                palIdx = i;
                                break;
                            }
                        }

                        _sliderMapLimits.ScaledValueLow = _prefs.LowLimit;
                        _sliderMapLimits.ScaledValueHigh = _prefs.HighLimit;
                        _sliderMapLimits.ShowLowThumb = !_mmc.Palette.IsThreshold;
                        _sliderTransparency.Value = _prefs.Transparency;
                        cmbPalette.SelectedIndex = palIdx;

                        if (_sliderMapLimits.Visible == true)
                            _mmc.ResetBarBitmaps();

                    }
                    _inSetValues = false;
                    UpdateControls();
                }
            }

            this.Initialize();

        }

        /// <summary>
        /// When the project goes back to incomplete acquisition, the overlay is cleared and the
        /// existing cubes are deleted.
        /// </summary>
        private void _project_AcquisitionCompleteChanged(object sender, bool acquisitionComplete)
        {
            if (acquisitionComplete == false)
            {
                _imageControl.SetExternalOverlay(null);
                DeleteCoherenceMapData();
            }
        }

        /// <summary>
        /// Refreshes the frequency list. When this pane is showing and the project has complete
        /// stored data in Automatic or Manual input mode, it loads the first frame as background,
        /// makes sure each recording's cube is on disk, opens it and draws the map for the chosen
        /// bin; otherwise it ends with no overlay.
        /// </summary>
        private void Initialize()
        {

            RecordingProperties rp = null;
            if (_inInitialize == true)
                return;

            _inInitialize = true;
            
            //The lines below remove logged mode shapes from the frequency combobox 
            for (int i = 0; i < comboFrequency.Items.Count; i++)
            {
                var item = (FreqComboItem)comboFrequency.Items[i];
                if (item.IsModeShape == true)
                {
                    comboFrequency.Items.RemoveAt(i);
                    // Step back after a removal so the item that shifted into slot i is checked
                    // too.
                    i--;
                }
            }

            //Add mode shape frequencies to a list of frequencies seperate from the added text box frequencies
            if (_project != null)
            {
                foreach (ModeShape mode in _project.ModeShapes)
                {
                    comboFrequency.Items.Add(new FreqComboItem((float)mode.CenterFrequency, true));
                }
            }

            // Starts as "no map"; only the success branch of the cube loop sets it true again.
            _cubeDataExists = false;

            _imageControl.SetExternalOverlay(null);
            labelNoMap.Visible = false;

            this.Update();

            //Checks if the analysis pane (coherence map window) is actually open
            if (((MainModalForm)_parentForm).CurrentContentPane == _container.Parent
                && _container.CurrentControl == this && _project != null &&
                _project.HasStoredData && _project.AcquisitionComplete)
            {
                if (_project.ModalTemplate.InputMode == InputMode.Automatic
                    || _project.ModalTemplate.InputMode == InputMode.Manual)
                {
                    if (_coherenceMapCalcs == null)
                    {
                        _coherenceMapCalcs = new CoherenceMapCalcs();
                    }

                    List<string> assocRecNames = _project.GetAssociatedRecordings();
                    if (assocRecNames.Count > 0)
                    {
                        //gather recordings
                        ImageFileAccess access = new ImageFileAccess();
                        List<float> numImgList = new List<float>();
                        uint minImageCount = uint.MaxValue; //The total number of images is set to a place
                                                            //holder value to be compared to other recording image counts
                        foreach (string name in assocRecNames)
                        {
                            access.GetHeaderInfo(name, ref rp);

                            // _mapLabelShift is taken once, from the first header read while it is
                            // still negative: the X of StereoOverlapRonL for stereo recordings, 0
                            // otherwise.
                            if (_mapLabelShift < 0)
                            {
                                if (rp.IsStereo)
                                {


                                    _mapLabelShift = rp.StereoOverlapRonL.X;

                                }
                                else
                                {
                                    _mapLabelShift = 0;
                                }

                            }
                            numImgList.Add(rp.TotalNumImages);
                            // minImageCount ends as the smallest image count across recordings and
                            // sets how many bins a full cube holds.
                            if (rp.TotalNumImages < minImageCount)
                                minImageCount = rp.TotalNumImages;
                        }

                        //Set image based on most recent acqusition
                        access.OpenImageFile(assocRecNames[0], out var rpRight);
                        // Stereo recordings limit the display to the StereoOverlapRonL rectangle;
                        // mono recordings show the whole frame.
                        if (rpRight.IsStereo)
                        {
                            _imageControl.SubImageDisplay = rpRight.StereoOverlapRonL;
                        }
                        else
                        {
                            _imageControl.SubImageDisplay = Rectangle.Empty;
                        }

                        _imageControl.AllowStereo = rpRight.IsStereo;
                        {
                            DateTime timestamp;
                            Bitmap readImageResult;
                            if (rpRight.IsStereo)
                            {
                                // Background is frame 0: the left channel for stereo, the whole
                                // image otherwise.
                                access.ReadImagePairChan(enStereoChannel.Left, 0, rpRight, false, out timestamp, out readImageResult, false);
                            }
                            else
                            {
                                access.ReadImage(0, rpRight, true, out timestamp, out readImageResult, false);
                            }

                            _frfWidth = rpRight.Width;
                            _frfHeight = rpRight.Height;
                            _frame_Size = _frfWidth * _frfHeight;
                            // Bins of a one-sided FFT of minImageCount samples: 100 images give 51
                            // bins, so a 640x480 recording expects 307200*51 = 15,667,200 complex
                            // values.
                            var fftOverlap = (int)minImageCount / 2 + 1;
                            _cube_Size = (long)_frfWidth * _frfHeight * fftOverlap;


                            _imageControl.SetImage(null, null, readImageResult);
                            access.CloseImageFile();
                        }

                        //calculate motion maps
                        while (true)
                        {
                            // Each pass re-lists the recordings whose cube is incomplete; an empty
                            // list on the first pass goes straight to opening the cube.
                            GetCubesToCalculate(out var cubeList);

                            if (cubeList.Count > 0)
                            {
                                // No cube is built before any mode shape exists; the loop stops
                                // and the no-map label shows.
                                if (_project.ModeShapes.Count <= 0)
                                {
                                    MessageBox.Show("Please wait to construct the coherence map after mode shapes have been identified.", "No Mode Shapes Identified", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    break;
                                }

                                //Get remaining drive space
                                double driveFreeSpace = LorraRex.PerformanceInfo.GetFreeDiskSpace(Path.GetDirectoryName(assocRecNames[0]));

                                //Convert 3d coherence map size to Gb units
                                double cubeSizeGb = _cube_Size * 8.0 / 1024.0 / 1048576.0;

                                //How much space a coherence map requires
                                double driveRemaining = cubeSizeGb * cubeList.Count;

                                //Compare drive free space and requried space
                                if (driveRemaining >= driveFreeSpace)
                                {
                                    // Needed space is the per-cube size (_cube_Size values of 8
                                    // bytes in GiB, about 0.117 for 15,667,200 values) times the
                                    // number of cubes to build; when it reaches the free space the
                                    // helper reports, partial cube data is deleted and no map is
                                    // built.
                                    MessageBox.Show($"There is not enough drive space available to prepare a coherence map. Please make at least {driveRemaining.ToString("f2")} Gb of space available.", QUAVIREX.Shared.Controls.Properties.Resources.ID_DiskCheck, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    DeleteCoherenceMapData();
                                    break;

                                }
                            }

                            DialogResult dlgRes = DialogResult.OK;



                            if (cubeList.Count > 0)
                            {
                                // The dialog builds the listed cubes; the list is then rebuilt
                                // from disk, so success is judged by the files, not the dialog
                                // result.
                                var dlg = new CoherenceMapCubeDlg(_logger, _coherenceMapCalcs, cubeList);
                                dlgRes = dlg.ShowDialog(_parentForm);

                                //Recheck cubes
                                this.GetCubesToCalculate(out cubeList);

                                // After the cube build, one large-object-heap compaction is
                                // requested and a collection forced to perform it.
                                System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
                                GC.Collect();
                            }

                            string errMsg;
                            if (cubeList.Count <= 0)
                            {

                                _cubeDataExists = true;
                                // Cube data is opened from the first recording and its dimensions
                                // replace the header values; _deltaFreq spreads ActualFmax over
                                // the bins, so bin _frfBins-1 lies at ActualFmax.
                                _coherenceMapCalcs.OpenCube(assocRecNames[0]);

                                _coherenceMapCalcs.GetCubeDims(out _frfWidth, out _frfHeight, out _frfBins);
                                _deltaFreq = (_project.ActualFmax) / (_frfBins - 1);

                                _inputDataFftList = null; //force recalc


                                if (comboFrequency.Items.Count > 0)
                                {
                                    // A stored frequency is mapped back to its bin; otherwise the
                                    // middle bin is used, e.g. 51 bins gives bin 25.
                                    if (_prefs.Frequency > 0)
                                    {
                                        _binIndex = FrequencyToBin(_prefs.Frequency);
                                    }
                                    else
                                    {
                                        _binIndex = _frfBins/2;
                                    }

                                    // Selecting the nearest listed item runs
                                    // comboFrequency_SelectedValueChanged, which can move
                                    // _binIndex to that item's own bin before the preferences are
                                    // set from _binIndex.
                                    FreqComboItem item = ClosestFreqItem(BinToFrequency(_binIndex));

                                    comboFrequency.SelectedItem = item;
                                    _prefs.DisplayFrequency = item.Frequency;
                                    _prefs.Frequency = BinToFrequency(_binIndex);

                                    //If calcualtions were successful, then overlay
                                    CalculateCoherenceMap();
                                }
                                else
                                {
                                    // No listed frequencies: no bin is chosen and no overlay is
                                    // shown.
                                    comboFrequency.SelectedItem = null;
                                    _imageControl.SetExternalOverlay(null);
                                }

                                break;
                            }

                            // Reached only when cubes are still missing; the message follows how
                            // the dialog closed, No deletes partial data and leaves, Yes runs
                            // another pass.
                            errMsg = "Coherence map calculations ";
                            if (dlgRes == DialogResult.Cancel)
                                errMsg += "were cancelled.";
                            else if (dlgRes == DialogResult.Abort)
                                errMsg += "encountered an error.";
                            else
                                errMsg += "failed unexpectedly.";
                            errMsg += Environment.NewLine + Environment.NewLine + "Would you like to try again?";

                            if (MessageBox.Show(this, errMsg, "Coherence Map Not Available", MessageBoxButtons.YesNo) != DialogResult.Yes)
                            {

                                DeleteCoherenceMapData();
                                break;
                            }
                            
                        }



                    }
                }
            }

            // Runs after every pass that got past the re-entry guard and did not throw, so panel
            // visibility follows _cubeDataExists.
            UpdatePanes();

            if (_parentForm != null)
            {
                ((MainModalForm)_parentForm).UpdateApplicationTitle();
            }

            _inInitialize = false;
        }

        /// <summary>
        /// Shows the control panel when a cube is open; otherwise hides it and centers the no-map
        /// label in the pane.
        /// </summary>
        private void UpdatePanes()
        {
            panelLeft.Visible = _cubeDataExists;

            labelNoMap.Visible = !_cubeDataExists;
            if (labelNoMap.Visible == true)
                labelNoMap.Location = new Point(this.Width/2 - labelNoMap.Width/2, this.Height/2 - labelNoMap.Height/2);

            this.Invalidate();
            this.Update();
        }

        /// <summary>
        /// A recording's cube lives in a folder named after the recording beside it; its .fft files
        /// are summed as 8-byte values (two 80,000,000-byte files give 20,000,000) and compared
        /// with _cube_Size. Recordings with fewer values, including those without the folder, are
        /// listed.
        /// </summary>
        private void GetCubesToCalculate(out List<string> cubesToCalc)
        {
            cubesToCalc = new List<string>();
            //get a list of recordings associated with this project.
            List<string> assocRecNames = _project.GetAssociatedRecordings();
            for (int i = 0; i < assocRecNames.Count; i++)
            {
                string name = Path.GetFileNameWithoutExtension(assocRecNames[i]);
                string durPath = Path.GetDirectoryName(assocRecNames[i]);
                string path = Path.Combine(durPath, name);
                long durSize = 0;
                if (Directory.Exists(path))
                {
                    foreach (string dur in Directory.GetFiles(path, "*.fft", SearchOption.TopDirectoryOnly))
                    {
                        var f = new FileInfo(dur);
                        durSize += f.Length / 8;
                    }
                }
                if (durSize < _cube_Size)
                    cubesToCalc.Add(assocRecNames[i]);
            }
        }

        /// <summary>
        /// Narrows to float because the map calculator takes float values.
        /// </summary>
        private static float[] DoubleToFloat(double[] d)
        {
            float[] res = new float[d.Length];
            for (int i = 0; i < d.Length; i++)
                res[i] = (float)d[i];
            return res;
        }

        private static double[] FloatToDouble(float[] f)
        {
            double[] res = new double[f.Length];
            for (int i = 0; i < res.Length; i++)
                res[i] = f[i];
            return res;
        }

        double[] MatlabDownsample(double[] source, int n)
        {
            List<double> val = new List<double>();

            for(int i = 0; i < source.Length; i += n)
            {
                val.Add(source[i]);
            }

            return val.ToArray();
        }

        /// <summary>
        /// Computes magnitude-squared coherence per pixel between the cube frame at _binIndex and
        /// the sensor FFT at that bin, summed over recordings: |sum C*conj(X)|^2 / (sum |X|^2 * sum
        /// |C|^2). The shown value is 1 minus that, so pixels that follow the sensor come out near
        /// 0. Errors go to a message box.
        /// </summary>
        private void CalculateCoherenceMap()
        {
            _imageControl.SetExternalOverlay(null);

            // Without an opened cube the pane stays without overlay.
            if (_cubeDataExists is false)
            {
                return;
            }

            // Repaints first so the cleared overlay shows while the calculation runs.
            Invalidate();
            Update();

            panelLeft.Enabled = false;

            try
            {
                if (_inputDataFftList == null)
                {
                    // Demo input: up to four text files, each holding one number per line; the
                    // first and last lines are skipped and the last character of each number line
                    // is dropped before parsing.
                    List<double[]> jsonParseSet = new List<double[]>();
                    string frCompPath = @"C:\Users\SampleUser\Documents\QUAVIREX\MA\v3.6\Modal\CoherenceMapExample\hammer";
                    for (int i = 0; i < 4; i++)
                    {
                        string fsPath = frCompPath + i.ToString() + ".JSON";
                        if (File.Exists(fsPath))
                        {

                            var locallines = File.ReadAllLines(fsPath);
                            List<double> dump = new List<double>();
                            for (int j = 1; j < locallines.Length - 1; j++)
                            {
                                dump.Add(double.Parse(locallines[j].Substring(0, locallines[j].Length - 1)));
                            }
                            jsonParseSet.Add(dump.ToArray());
                        }
                    }


                    _inputDataFftList = new List<Vector<MathNetComplex>>();
                    // Sensor displacement time data is read in both modes; its Item1 supplies the
                    // signals unless demo data is in use.
                    var inputData = _project.GetDAQData(ItemType.Sensor1, enDaqDataForm.Displacement, enReturnSamples.Time, 0);

                    foreach (double[] signal in (_useDemoData ? jsonParseSet : inputData.Item1))
                    {
                        // Each FFT is scaled by N/2; signal i is later paired with recording i by
                        // index, so there must be a signal for every recording.
                        float[] _signal = Array.ConvertAll(signal, x => (float)x);
                        var dumpV = Vector<MathNetComplex>.Build.Dense(ModalCalculationContainer.Mkl16ToComplex(ModalCalculationContainer.ComputeFFT(FloatToDouble(_signal))));
                        dumpV = dumpV.Multiply(_signal.Length / 2.0);
                        _inputDataFftList.Add(dumpV);
                    }
                }


                float nyquist = (float)_project.ActualFramerate / 2;


                int frFreqPts = _frfWidth * _frfHeight;
                // Each pixel of a cube frame is two floats, real then imaginary, 8 bytes.
                int frSizeIn_Bytes = frFreqPts * 8; //Number of bytes per frame

                // A cube is split into files holding whole frames up to int.MaxValue bytes; a
                // 640x480 frame is 2,457,600 bytes, so a file holds 873 frames.
                int maxReads = int.MaxValue / frSizeIn_Bytes; //frames per fft file
                byte[] fftData = new byte[frSizeIn_Bytes];

                if (_binIndex < 0) //should not happen
                {
                    _binIndex = 0;
                }
                // File numbers start at 1; with 873 frames per file, bin 1000 is in file 2 at
                // frame 127, byte offset 312,115,200.
                int fileNum = 1 + _binIndex / maxReads;
                int filePos = (_binIndex % maxReads) * frSizeIn_Bytes;

                // Per-pixel sums over recordings: acpC1 is the cross spectrum, acpC2 the cube auto
                // spectrum, acpTFC5 the sensor auto spectrum.
                Vector<MathNetComplex> acpC1 = Vector<MathNetComplex>.Build.Dense(frFreqPts);
                Vector<MathNetComplex> acpC2 = Vector<MathNetComplex>.Build.Dense(frFreqPts);
                Vector<MathNetComplex> acpTFC5 = Vector<MathNetComplex>.Build.Dense(frFreqPts);


                var recordings = _project.GetAssociatedRecordings();

                for (int i = 0; i < recordings.Count; i++)
                {
                    string dir = Path.GetDirectoryName(recordings[i]);
                    string nameOg = Path.GetFileNameWithoutExtension(recordings[i]);
                    string root = Path.Combine(dir, nameOg);
                    // Cube file name is the recording name plus "_000" and the file number, inside
                    // the folder named after the recording.
                    string idxName = nameOg + "_000" + fileNum.ToString() + ".fft";
                    string path = Path.Combine(root, idxName);

                    // In demo mode a sample cube file replaces the recording's file when it
                    // exists.
                    if (_useDemoData)
                    {
                        string rootPath = @"C:\Users\SampleUser\Documents\QUAVIREX\MA\v3.6\Modal\CoherenceMapExample";
                        string newName = @"cohmap1_00" + (i + 1).ToString();
                        string specifiedPath = Path.Combine(Path.Combine(rootPath, newName), newName + "_000" + fileNum.ToString() + ".fft");
                        if (File.Exists(specifiedPath))
                        {
                            path = specifiedPath;
                        }
                    }

                    using (FileStream fStr = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        fStr.Seek(filePos, SeekOrigin.Begin);
                        // One frame's bytes are read from filePos; Buffer.BlockCopy then
                        // reinterprets them as floats in interleaved real and imaginary order.
                        fStr.Read(fftData, 0, frSizeIn_Bytes);
                    }

                    float[] floatBlockCheck = new float[fftData.Length / 4];
                    Buffer.BlockCopy(fftData, 0, floatBlockCheck, 0, fftData.Length);

                    System.Numerics.Complex[] C = new System.Numerics.Complex[frFreqPts];
                    for (int j = 0; j < C.Length; j++)
                    {
                        C[j] = new Complex(floatBlockCheck[2 * j], floatBlockCheck[2 * j + 1]);
                    }

                    var Cv = Vector<MathNetComplex>.Build.Dense(C);
                    // C2v becomes zero plus the sensor's bin value, that scalar in every pixel, so
                    // the sensor auto spectrum gets one entry per pixel.
                    Vector<MathNetComplex> C2v = Vector<MathNetComplex>.Build.Dense(frFreqPts);


                    C2v = C2v.Add(_inputDataFftList[i][_binIndex]);
                    acpC1 += Cv.Multiply(MathNetComplex.Conjugate(_inputDataFftList[i][_binIndex]));
                    acpC2 += Vector<MathNetComplex>.op_DotHat(Vector<MathNetComplex>.Abs(Cv), 2);
                    acpTFC5 += Vector<MathNetComplex>.op_DotHat(Vector<MathNetComplex>.Abs(C2v), 2);
                }

                // Elementwise |acpC1|^2 / acpTFC5 / acpC2; with a single recording this is 1
                // wherever the denominators are non-zero, so values below 1 need several
                // recordings.
                var mapDataV = Vector<MathNetComplex>.op_DotDivide(Vector<MathNetComplex>.op_DotDivide(Vector<MathNetComplex>.op_DotHat(Vector<MathNetComplex>.Abs(acpC1), 2), acpTFC5), acpC2);
                double[] mapData = mapDataV.Real().ToArray();


                //Check for any bad pixels.
                for (int i = 0; i < mapData.Length; i++)
                {
                    // NaN arises when a denominator is zero, e.g. a pixel that is 0 in every
                    // recording, and is shown as 0.
                    if (double.IsNaN(mapData[i]))
                    {
                        mapData[i] = 0;
                    }
                    else
                    {
                        // Otherwise the value is inverted: coherence 0.9 gives 0.1, and 1.02 from
                        // rounding would give -0.02, clamped to 0.
                        mapData[i] = 1.0 - mapData[i];
                        if (mapData[i] < 0)
                            mapData[i] = 0;
                    }
                }

                // _mapValues is kept for cheap redraws in _prefs_PrefsChanged; BuildExternOverlay
                // also fills _mapMmtc.
                _mapValues = DoubleToFloat(mapData);

                //The image overlay.
                Bitmap mapImage = _mmc.BuildExternOverlay(_frfWidth, _frfHeight, _mapValues, out _mapMmtc, MainModalForm.AppId, _mapLabelShift);

                //Testing code.
                if (_useDemoData)
                {
                    // Demo mode swaps the background for frame 0 of a sample recording when it is
                    // present.
                    string sampleImage = @"C:\Users\SampleUser\Documents\QUAVIREX\MA\v3.6\Modal\CoherenceMapExample\cohmap1_001.quavirex";
                    if (File.Exists(sampleImage))
                    {
                        ImageFileAccess io = new ImageFileAccess();
                        io.OpenImageFile(sampleImage, out var rpPath);
                        io.ReadImage(0, rpPath, true, out var timestamp, out var readImageResult, false);
                        _imageControl.SetImage(null, null, readImageResult);
                        io.CloseImageFile();
                    }
                }

                _imageControl.SetExternalOverlay(mapImage);
            }
            catch(Exception ex)
            {
                // Any failure, such as a missing cube file or too few input signals, ends here and
                // the overlay stays cleared.
                MessageBox.Show(this, "The coherence map could not be calculated." + Environment.NewLine + Environment.NewLine + ex.Message, "Coherence Map Not Available", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Reached after success or a caught error, so the controls are re-enabled either way.
            panelLeft.Enabled = true;
        }

        /// <summary>
        /// User toggle of autoscale; ignored while controls are being synced.
        /// </summary>
        private void chkAutoscale_CheckedChanged(object sender, EventArgs e)
        {
            if (_inSetValues)
                return;
            _prefs.Autoscale = chkAutoscale.Checked;
            UpdateControls();
            _mmc.ResetBarBitmaps();
        }


        /// <summary>
        /// User palette choice goes to the calculator by name; ignored while controls are being
        /// synced.
        /// </summary>
        private void cmbPalette_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_inSetValues == true)
                return;
            _mmc.SetPalette((string)cmbPalette.SelectedItem);
            _mmc.ResetBarBitmaps();
        }

        /// <summary>
        /// Removes the project, measurement-location, preference and palette subscriptions, then
        /// releases the singleton calculator.
        /// </summary>
        public void Cleanup()
        {
            if (_project != null)
            {
                _project.AcquisitionCompleteChanged -= _project_AcquisitionCompleteChanged;
            }
            MeasLocChangeManager.Instance.MeasLocChangedEvent -= MeasLocChanged;
            if (_prefs != null)
            {
                _prefs.PrefsChanged -= _prefs_PrefsChanged;
            }
            if (_mmc != null)
            {
                _mmc.PaletteChanged -= _mmc_PaletteChanged;
            }

            MotionMapCalculator_Uncal.Release();
        }

        /// <summary>
        /// A change of measurement location reruns Initialize, which rebuilds the frequency list
        /// and the map.
        /// </summary>
        public void MeasLocChanged()
        {
            Initialize();
        }

        /// <summary>
        /// Enter commits the typed frequency; any other key marks the text as typed, unless
        /// controls are being synced, so Leave validates it.
        /// </summary>
        private void comboFrequency_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                //Attempt to parse and create an "item" regardless if the string is valid 
                ValidateInputFrequency();
            }
            else
            {
                if(!_inSetValues)
                    _comboFrequencyTextChanged = true;
            }
        }

        /// <summary>
        /// Leaving the box validates only when text was typed.
        /// </summary>
        private void comboFrequency_Leave(object sender, EventArgs e)
        {
            if (comboFrequency.Enabled == true && _comboFrequencyTextChanged == true)
            {
                ValidateInputFrequency();
            }
        }

        /// <summary>
        /// Accepts typed text that parses to a frequency strictly between 0 and ActualFmax. It is
        /// added to the top of the list unless an equal frequency is already listed, and then
        /// selected. Invalid text brings a message and restores the last accepted selection.
        /// </summary>
        private void ValidateInputFrequency()
        {
            FreqComboItem item = null;
            try
            {
                string freqString = comboFrequency.Text;

                if (freqString != null && freqString.Length > 0)
                {
                    if (float.TryParse(freqString, out var freqValue) == true && freqValue > 0 && freqValue < _project.ActualFmax)
                    {
                        item = new FreqComboItem(freqValue);

                    }
                }
            }
            catch
            {
                item = null;
            }
            if (item == null)
            {
                MessageBox.Show(_parentForm, "Please enter frequency values greater than 0 and less than " + _project.RequestedFmax.ToString("f2"), "Invalid Frequency Specified", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                comboFrequency.SelectedItem = _prevFreqSele;
                return;
            }

            bool found = false;

            //Iterate through the frequency combobox
            //If the frequency is already present, avoid inserting a duplicate
            foreach (FreqComboItem fitem in comboFrequency.Items)
            {
                // Exact float match: 12.5 and 12.50 parse to the same value and count as
                // duplicates, 12.5 and 12.51 do not.
                if (fitem.Frequency == item.Frequency)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                comboFrequency.Items.Insert(0, item);
            }

            //Select our newly created and possibly dupicate item
            comboFrequency.SelectedItem = item;
        }

        /// <summary>
        /// Maps the selected frequency to its bin and, when the bin changes, updates _binIndex and
        /// both preference frequencies: DisplayFrequency keeps the item's value, Frequency the
        /// bin's. At 10 Hz per bin, 123.4 Hz shows 123.4 but uses 120.
        /// </summary>
        private void comboFrequency_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_inSetValues == true)
                return;

            bool hasFocus = comboFrequency.Focused;

            if (comboFrequency.SelectedItem != null)
            {
                if (comboFrequency.SelectedItem is FreqComboItem freqItem)
                {
                    int binIndex = FrequencyToBin((float)freqItem.Frequency);
                    if (_binIndex != binIndex)
                    {
                        _binIndex = binIndex;
                        _prefs.DisplayFrequency = (float)freqItem.Frequency;
                        _prefs.Frequency = BinToFrequency(_binIndex);
                    }
                    _prevFreqSele = freqItem;
                }


                // Gives focus back to the box if it had focus before the selection was handled.
                if (hasFocus)
                    comboFrequency.Focus();
            }
        }

        /// <summary>
        /// Linear scan for the smallest absolute difference; ties keep the earlier item and an
        /// empty list gives null. Items 10, 30 and 50 with target 37 give 30.
        /// </summary>
        private FreqComboItem ClosestFreqItem(float frequency)
        {
            FreqComboItem foundItem = null;
            float minDeltaFreq = float.MaxValue;

            //Iterate through all combo box "items" in the frequency combo box comparing to the specified frequency value
            //Don't commit to an item in the list unless it specifies a greater pointwise closeness than another freqeucny possiblity in the list
            foreach (FreqComboItem item in comboFrequency.Items)
            {
                if (item != null)
                {
                    float deltaFreq = Math.Abs(item.Frequency - frequency);
                    if (deltaFreq < minDeltaFreq)
                    {
                        foundItem = item;
                        minDeltaFreq = deltaFreq;
                    }
                }
            }

            return foundItem;
        }

        /// <summary>
        /// Keeps the image panel 6 px narrower and 56 px shorter than panelVideo.
        /// </summary>
        private void panelVideo_Resize(object sender, EventArgs e)
        {
            panelImageControl.Size = new Size(panelVideo.Width - 6, panelVideo.Height - 56);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; pnlLimitSlider and pnlTransparencySlider only supply geometry and tab
        /// order for the custom sliders the constructor puts in their place.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelLeft = new System.Windows.Forms.Panel();
            this.comboFrequency = new System.Windows.Forms.ComboBox();
            this.lblFrequency = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbPalette = new System.Windows.Forms.ComboBox();
            this.lblTransparency = new System.Windows.Forms.Label();
            this.pnlTransparencySlider = new System.Windows.Forms.Panel();
            this.chkAutoscale = new System.Windows.Forms.CheckBox();
            this.pnlLimitSlider = new System.Windows.Forms.Panel();
            this.lblLimits = new System.Windows.Forms.Label();
            this.splitterHorz = new System.Windows.Forms.Splitter();
            this.panelVideo = new System.Windows.Forms.Panel();
            this.panelImageControl = new System.Windows.Forms.Panel();
            this.splitterVert = new System.Windows.Forms.Splitter();
            this.labelNoMap = new System.Windows.Forms.Label();
            this.panelLeft.SuspendLayout();
            this.panelVideo.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelLeft
            // 
            this.panelLeft.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelLeft.Controls.Add(this.comboFrequency);
            this.panelLeft.Controls.Add(this.lblFrequency);
            this.panelLeft.Controls.Add(this.label3);
            this.panelLeft.Controls.Add(this.cmbPalette);
            this.panelLeft.Controls.Add(this.lblTransparency);
            this.panelLeft.Controls.Add(this.pnlTransparencySlider);
            this.panelLeft.Controls.Add(this.chkAutoscale);
            this.panelLeft.Controls.Add(this.pnlLimitSlider);
            this.panelLeft.Controls.Add(this.lblLimits);
            this.panelLeft.Controls.Add(this.splitterHorz);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 0);
            this.panelLeft.MaximumSize = new System.Drawing.Size(200, 0);
            this.panelLeft.MinimumSize = new System.Drawing.Size(100, 0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(200, 441);
            this.panelLeft.TabIndex = 0;
            // 
            // comboFrequency
            // 
            this.comboFrequency.FormattingEnabled = true;
            this.comboFrequency.Location = new System.Drawing.Point(40, 364);
            this.comboFrequency.Name = "comboFrequency";
            this.comboFrequency.Size = new System.Drawing.Size(121, 21);
            this.comboFrequency.TabIndex = 22;
            this.comboFrequency.SelectedValueChanged += new System.EventHandler(this.comboFrequency_SelectedValueChanged);
            this.comboFrequency.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboFrequency_KeyPress);
            this.comboFrequency.Leave += new System.EventHandler(this.comboFrequency_Leave);
            // 
            // lblFrequency
            // 
            this.lblFrequency.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblFrequency.Location = new System.Drawing.Point(9, 340);
            this.lblFrequency.Name = "lblFrequency";
            this.lblFrequency.Size = new System.Drawing.Size(182, 22);
            this.lblFrequency.TabIndex = 21;
            this.lblFrequency.Text = "Frequency (Hz):";
            this.lblFrequency.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.label3.Location = new System.Drawing.Point(29, 285);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(142, 20);
            this.label3.TabIndex = 19;
            this.label3.Text = "Palette:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cmbPalette
            // 
            this.cmbPalette.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPalette.FormattingEnabled = true;
            this.cmbPalette.Location = new System.Drawing.Point(40, 307);
            this.cmbPalette.Name = "cmbPalette";
            this.cmbPalette.Size = new System.Drawing.Size(121, 21);
            this.cmbPalette.TabIndex = 18;
            this.cmbPalette.SelectedIndexChanged += new System.EventHandler(this.cmbPalette_SelectedIndexChanged);
            // 
            // lblTransparency
            // 
            this.lblTransparency.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblTransparency.Location = new System.Drawing.Point(96, 38);
            this.lblTransparency.Name = "lblTransparency";
            this.lblTransparency.Size = new System.Drawing.Size(74, 13);
            this.lblTransparency.TabIndex = 17;
            this.lblTransparency.Text = "Transparency";
            this.lblTransparency.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlTransparencySlider
            // 
            this.pnlTransparencySlider.Location = new System.Drawing.Point(119, 61);
            this.pnlTransparencySlider.Name = "pnlTransparencySlider";
            this.pnlTransparencySlider.Size = new System.Drawing.Size(22, 210);
            this.pnlTransparencySlider.TabIndex = 15;
            this.pnlTransparencySlider.TabStop = true;
            // 
            // chkAutoscale
            // 
            this.chkAutoscale.AutoSize = true;
            this.chkAutoscale.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkAutoscale.Location = new System.Drawing.Point(59, 12);
            this.chkAutoscale.Name = "chkAutoscale";
            this.chkAutoscale.Size = new System.Drawing.Size(76, 17);
            this.chkAutoscale.TabIndex = 13;
            this.chkAutoscale.Text = "Autoscale";
            this.chkAutoscale.UseVisualStyleBackColor = true;
            this.chkAutoscale.CheckedChanged += new System.EventHandler(this.chkAutoscale_CheckedChanged);
            // 
            // pnlLimitSlider
            // 
            this.pnlLimitSlider.Location = new System.Drawing.Point(48, 61);
            this.pnlLimitSlider.Name = "pnlLimitSlider";
            this.pnlLimitSlider.Size = new System.Drawing.Size(22, 210);
            this.pnlLimitSlider.TabIndex = 14;
            this.pnlLimitSlider.TabStop = true;
            // 
            // lblLimits
            // 
            this.lblLimits.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.lblLimits.Location = new System.Drawing.Point(30, 38);
            this.lblLimits.Name = "lblLimits";
            this.lblLimits.Size = new System.Drawing.Size(58, 13);
            this.lblLimits.TabIndex = 16;
            this.lblLimits.Text = "Limits";
            this.lblLimits.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // splitterHorz
            // 
            this.splitterHorz.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitterHorz.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitterHorz.Location = new System.Drawing.Point(0, 438);
            this.splitterHorz.Name = "splitterHorz";
            this.splitterHorz.Size = new System.Drawing.Size(200, 3);
            this.splitterHorz.TabIndex = 0;
            this.splitterHorz.TabStop = false;
            // 
            // panelVideo
            // 
            this.panelVideo.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelVideo.Controls.Add(this.panelImageControl);
            this.panelVideo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelVideo.Location = new System.Drawing.Point(203, 0);
            this.panelVideo.Name = "panelVideo";
            this.panelVideo.Size = new System.Drawing.Size(475, 441);
            this.panelVideo.TabIndex = 1;
            this.panelVideo.Resize += new System.EventHandler(this.panelVideo_Resize);
            // 
            // panelImageControl
            // 
            this.panelImageControl.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelImageControl.Location = new System.Drawing.Point(3, 3);
            this.panelImageControl.Name = "panelImageControl";
            this.panelImageControl.Size = new System.Drawing.Size(469, 355);
            this.panelImageControl.TabIndex = 0;
            // 
            // splitterVert
            // 
            this.splitterVert.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitterVert.Location = new System.Drawing.Point(200, 0);
            this.splitterVert.Name = "splitterVert";
            this.splitterVert.Size = new System.Drawing.Size(3, 441);
            this.splitterVert.TabIndex = 0;
            this.splitterVert.TabStop = false;
            // 
            // labelNoMap
            // 
            this.labelNoMap.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.labelNoMap.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelNoMap.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelNoMap.Location = new System.Drawing.Point(129, 194);
            this.labelNoMap.Name = "labelNoMap";
            this.labelNoMap.Size = new System.Drawing.Size(421, 52);
            this.labelNoMap.TabIndex = 2;
            this.labelNoMap.Text = "Coherence Map Not Available";
            this.labelNoMap.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelNoMap.Visible = false;
            // 
            // Analysis_CoherenceMap
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelNoMap);
            this.Controls.Add(this.panelVideo);
            this.Controls.Add(this.splitterVert);
            this.Controls.Add(this.panelLeft);
            this.Name = "Analysis_CoherenceMap";
            this.Size = new System.Drawing.Size(678, 441);
            this.panelLeft.ResumeLayout(false);
            this.panelLeft.PerformLayout();
            this.panelVideo.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
