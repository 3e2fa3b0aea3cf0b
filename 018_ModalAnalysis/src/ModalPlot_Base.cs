/*
 * Base user control for one collapsible plot: a header strip with expand, collapse and close
 * buttons over a split area that holds a selector on the left and the plot on the right. The
 * constructor creates the plot and header buttons; derived classes then call SetupPlot to place
 * the plot, its cursor overlay and their selector. Each expand, collapse or close is reported to
 * the owner through the delegate given to the constructor. A list of per-trace unit entries, kept
 * in step with the plot by RemoveData and ClearData, feeds the cursor readout text and the Y-axis
 * label. SavePlot writes a PNG to the configured image directory and registers the file with the
 * project hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using QUAVIREX.Shared.Controls;
using QUAVIREX.Modal.Structs;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace ModalAnalysis
{
    public partial class ModalPlot_Base : UserControl
    {
        #region CONSTRUCTOR / DESTRUCTOR

        /// <summary>
        /// InitializeComponent must run first, because the header panel and tool tip used below are
        /// created there.
        /// </summary>
        public ModalPlot_Base(LorraRex.QUAVIREX_log logger, ChangePlotStateDelegate cpsd, ModalProjectStruct project, bool acquire = false)
        {
            InitializeComponent();

            _logger = logger;

            // The plot is created and its events are wired here, but it is only added to the plot
            // panel later, in SetupPlot.
            _plot = new CustomPlot();
            _plot.RightClicked += _plot_RightClicked;
            _plot.AxisUnitChange += _plot_AxisUnitChange;

            _project = project;

            _cpsd = cpsd;
            _acquire = acquire;

            // BUTTONS
            buttonExpand = MainModalForm.GetImageProvider().BuildButton(46, 46, 48, enButtonSize.Small);
            // Expand starts hidden because _expanded starts true, so only collapse shows in a new
            // control.
            buttonExpand.Click += new System.EventHandler(buttonExpand_Click);
            buttonExpand.Visible = false;
            toolTip.SetToolTip(buttonExpand, Properties.Resources.ID_Expand);
            panelHeader.Controls.Add(buttonExpand);

            buttonCollapse = MainModalForm.GetImageProvider().BuildButton(45, 45, 47, enButtonSize.Small);
            buttonCollapse.Click += new System.EventHandler(buttonCollapse_Click);
            toolTip.SetToolTip(buttonCollapse, Properties.Resources.ID_Collapse);
            panelHeader.Controls.Add(buttonCollapse);

            buttonClose = MainModalForm.GetImageProvider().BuildButton(265, 265, 266, enButtonSize.Small);
            buttonClose.Click += new System.EventHandler(buttonClose_Click);
            toolTip.SetToolTip(buttonClose, Properties.Resources.ID_Remove);
            panelHeader.Controls.Add(buttonClose);

            // The header's Resize already fired during InitializeComponent, before the buttons
            // existed, and the handler returned early then; this call places the three buttons for
            // the first time.
            panelHeader_Resize(this, null);

            // The color lists are static and shared by every instance, so only the first
            // construction fills them and later instances reuse the same lists: 21 measurement
            // colors here and 11 derived-measurement colors below.
            if (_measTraceColors == null)
            {
                _measTraceColors = new List<Color>();
                _measTraceColors.Add(Color.FromArgb(150, 195, 220));
                _measTraceColors.Add(Color.FromArgb(27, 99, 165));
                _measTraceColors.Add(Color.FromArgb(88, 147, 192));
                _measTraceColors.Add(Color.FromArgb(164, 219, 119));
                _measTraceColors.Add(Color.FromArgb(44, 147, 33));
                _measTraceColors.Add(Color.FromArgb(104, 183, 76));
                _measTraceColors.Add(Color.FromArgb(248, 133, 135));
                _measTraceColors.Add(Color.FromArgb(217, 0, 23));
                _measTraceColors.Add(Color.FromArgb(232, 66, 79));
                _measTraceColors.Add(Color.FromArgb(251, 178, 92));
                _measTraceColors.Add(Color.FromArgb(252, 105, 8));
                _measTraceColors.Add(Color.FromArgb(252, 141, 50));
                _measTraceColors.Add(Color.FromArgb(190, 160, 204));
                _measTraceColors.Add(Color.FromArgb(86, 40, 136));
                _measTraceColors.Add(Color.FromArgb(138, 100, 170));
                _measTraceColors.Add(Color.FromArgb(216, 177, 162));
                _measTraceColors.Add(Color.FromArgb(160, 69, 31));
                _measTraceColors.Add(Color.FromArgb(188, 123, 97));
                _measTraceColors.Add(Color.FromArgb(255, 221, 50));
                _measTraceColors.Add(Color.FromArgb(229, 191, 0));
                _measTraceColors.Add(Color.FromArgb(242, 206, 25));
            }

            if (_derivedMeasTraceColors == null)
            {
                _derivedMeasTraceColors = new List<Color>();
                _derivedMeasTraceColors.Add(Color.FromArgb(54, 125, 196));
                _derivedMeasTraceColors.Add(Color.FromArgb(218, 90, 27));
                _derivedMeasTraceColors.Add(Color.FromArgb(14, 140, 98));
                _derivedMeasTraceColors.Add(Color.FromArgb(227, 43, 98));
                _derivedMeasTraceColors.Add(Color.FromArgb(135, 70, 206));
                _derivedMeasTraceColors.Add(Color.FromArgb(14, 143, 157));
                _derivedMeasTraceColors.Add(Color.FromArgb(57, 69, 228));
                _derivedMeasTraceColors.Add(Color.FromArgb(169, 38, 137));
                _derivedMeasTraceColors.Add(Color.FromArgb(84, 117, 130));
                _derivedMeasTraceColors.Add(Color.FromArgb(226, 76, 76));
                _derivedMeasTraceColors.Add(Color.FromArgb(36, 90, 142));
            }
        }
        /// <summary>
        /// What every plot's constructor shares: the plot in the plot panel with the cursor
        /// readout that the derived class formats, and the selector in the selector panel.
        /// </summary>
        protected void SetupPlot(string xLabel, string[] coordinateNames, MeasurementOverlayNotifyDelegate cursorCatcher, Control selector)
        {
            // Needs _plot from the constructor, so it is only valid after construction. The plot
            // is added beside labelNoData, and EnableNoDataMsg switches between the two.
            QuavirexPlotSetup.SetupXYPlot(_plot);
            _plot.SetCoordinateNames(coordinateNames);
            _plot.XAxisLabel = xLabel;
            _plot.Dock = DockStyle.Fill;
            panelPlot.Controls.Add(_plot);

            // The cursor readout sits at the bottom of the right overlay pane, and its callback
            // receives only cursor and reference-cursor updates, so the derived class can format
            // the text.
            _ovlyCursor = new MeasurementOverlay("cursor");
            _ovlyCursor.SetText(1, " ");
            _ovlyCursor.SkipLines = 1;
            _ovlyCursor.PaneBottom = true;
            _ovlyCursor.TextAlignment = StringAlignment.Near;
            _ovlyCursor.SizingString = "AMP - X / AMP - Y";
            _ovlyCursor.NotifyCallback = cursorCatcher;
            _ovlyCursor.NotifyFilter = MeasurementOverlay.OverlayUpdates.Cursor | MeasurementOverlay.OverlayUpdates.RefCursor;
            _plot.AddMeasurementOverlay(OverlayPaneType.Right, _ovlyCursor);
            _plot.EnableMeasurementOverlay(MeasurementOverlays.All);

            // The selector fills the left panel of the split container.
            selector.Dock = DockStyle.Fill;
            panelSelector.Controls.Add(selector);
        }
        #endregion CONSTRUCTOR / DESTRUCTOR

        #region PROTECTED VARIABLES

        protected LorraRex.QUAVIREX_log _logger;
        protected CustomPlot _plot;
        protected MeasurementOverlay _ovlyCursor;
        protected MeasurementOverlay _ovlyCohVals;

        private PictureButton buttonExpand;
        private PictureButton buttonCollapse;
        private PictureButton buttonClose;

        private ChangePlotStateDelegate _cpsd;

        protected ModalProjectStruct _project;

        /// <summary>
        /// Equals the designer height of panelHeader, which collapse shrinks the control to.
        /// </summary>
        public const int COLLAPSED_HEIGHT = 28;

        public static List<Color> _measTraceColors;
        public static List<Color> _derivedMeasTraceColors;

        protected const string _PAD = "    ";

        protected bool _acquire;

        /// <summary>
        /// Exposed through InUpdate; the base class stores it but never reads it.
        /// </summary>
        protected bool _inUpdate = false;

        public static Color REFERENCE_COLOR = Color.FromArgb(192, 192, 192);
        public static Color SYNC_COLOR = Color.FromArgb(144, 144, 144);
        public static Color INPUT_COLOR = Color.FromArgb(96, 96, 96);

        #endregion PROTECTED VARIABLES

        #region EVENT HANDLERS

        /// <summary>
        /// Forces a cursor update so the readout is redrawn after an axis changes units.
        /// </summary>
        private void _plot_AxisUnitChange(object oSender, PlotAxis axis, QuavirexPlot.AxisUnitChangeType type, bool userSet)
        {
            _plot.ForceCursorUpdate();
        }

        protected virtual void _plot_RightClicked(object oSender, PointF rtClickPoint, QuavirexPlot.PlotClickType type, ref ContextMenuStrip mnuContextMenu)
        {
            FormContextMenu(oSender, rtClickPoint, type, ref mnuContextMenu);
        }

        /// <summary>
        /// Overlay and axis clicks get no items from here. Any other click appends Copy and Save
        /// Image, whose virtual handlers do nothing unless a derived class overrides them.
        /// </summary>
        protected void FormContextMenu(object oSender, PointF rtClickPoint, QuavirexPlot.PlotClickType type, ref ContextMenuStrip mnuContextMenu)
        {
            if (type == QuavirexPlot.PlotClickType.ID_PLOT_CLICK_TYPE_OVERLAY ||
                type == QuavirexPlot.PlotClickType.ID_PLOT_CLICK_TYPE_X_AXIS ||
                type == QuavirexPlot.PlotClickType.ID_PLOT_CLICK_TYPE_Y_AXIS)
            {
                return;
            }
            
            ToolStripMenuItem mnuCopyImage = new ToolStripMenuItem("Copy", null, ContextMenu_OnCopyImage);
            mnuContextMenu.Items.Add(mnuCopyImage);
            ToolStripMenuItem mnuSaveImage = new ToolStripMenuItem("Save Image", null, ContextMenu_OnSaveImage);
            mnuContextMenu.Items.Add(mnuSaveImage);
        }

        protected virtual void ContextMenu_OnSaveImage(object sender, EventArgs args)
        {
            // handled in derived classes
        }

        protected virtual void ContextMenu_OnCopyImage(object sender, EventArgs args)
        {
            // handled in derived classes
        }


        /// <summary>
        /// Draws the whole control, header included, at client size, encodes it as PNG in memory,
        /// and copies the decoded image into a new Bitmap. GDI+ needs the stream to stay open for
        /// an image read from it, so the copy is what lets the result outlive the disposed stream.
        /// </summary>
        public System.Drawing.Image GetBasePlot()
        {
            ImageFormat f = ImageFormat.Png;
            Image img = null;
            var bmp = new Bitmap(ClientSize.Width, ClientSize.Height);
            DrawToBitmap(bmp, ClientRectangle);
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, f);
                using (var decoded = Image.FromStream(ms))
                    img = new Bitmap(decoded);
            }
            return img;
        }

        /// <summary>
        /// The loop shows the dialog again when the user declines to overwrite an existing file,
        /// and cancel ends it. A name "plot" becomes "plot.png", while "Plot.PNG" is kept as it is
        /// because the check ignores case.
        /// </summary>
        protected void SavePlot(Bitmap bmp, string title)
        {
            var saveFileForm = new ModalSaveFileDlg(MainModalForm.GetAppSettingsModal(), title);
            bool save = true;
            while (save)
            {
                if (saveFileForm.ShowDialog() == DialogResult.OK)
                {
                    var filename = saveFileForm.GetFilename();
                    if (!filename.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                        filename += ".png";

                    var path = System.IO.Path.Combine(MainModalForm.GetAppSettingsModal().SaveImageDirectory, filename);

                    // An existing file is deleted only after the user confirms, and then the
                    // bitmap is written fresh.
                    if (System.IO.File.Exists(path))
                    {
                        string prompt = "File already exists.  Would you like to overwrite?";
                        if (MessageBox.Show(this, prompt,
                            "File Exists", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                        {
                            continue;
                        }
                        else
                        {
                            System.IO.File.Delete(path);
                        }
                    }

                    bmp.Save(path, ImageFormat.Png);

                    // The saved file is added to the project hierarchy, and listeners are notified
                    // only when an item comes back.
                    Hierarchy.IItem item = MainModalForm.Hierarchy_ModalProject.AddModalFile(path);
                    if(item != null)
                    {
                        CommEvents.Instance.NotifyHierarchyChanged(item.Id);
                    }

                    save = false;
                }
                else
                {
                    save = false;
                }
            }
        }

        private void panelHeader_Resize(object sender, EventArgs e)
        {
            // Expand and collapse share one slot 54 px from the right edge, and only one of them
            // is visible at a time. Close sits 27 px from the right edge. Mono scales the control
            // inside InitializeComponent, before the constructor has made the buttons.
            if (buttonClose == null)
                return;
            var x = panelHeader.ClientSize.Width - 54;
            var y = 1;
            buttonExpand.Location = new System.Drawing.Point(x, y);
            buttonCollapse.Location = new System.Drawing.Point(x, y);

            x = panelHeader.ClientSize.Width - 27;
            buttonClose.Location = new System.Drawing.Point(x, y);
        }

        private void panelPlot_Resize(object sender, EventArgs e)
        {
            // Centers the message label in the plot panel with integer division. With the designer
            // sizes (panel 322x179, label 331x24) this gives x = 161 - 165 = -4 and y = 89 - 12 =
            // 77, so a label wider than the panel starts left of its edge.
            var x = panelPlot.Width / 2 - labelNoData.Width / 2;
            var y = panelPlot.Height / 2 - labelNoData.Height / 2;
            labelNoData.Location = new Point(x, y);
        }

        /// <summary>
        /// Unlike collapse, this leaves Height unchanged; the owner learns of the new state through
        /// the delegate.
        /// </summary>
        protected void buttonExpand_Click(object sender, EventArgs args)
        {
            _expanded = true;
            panelLower.Visible = true;
            buttonExpand.Visible = false;
            buttonCollapse.Visible = true;
            _cpsd(this, enPlotState.Expanded);
        }

        /// <summary>
        /// The control shrinks to the header height, so only the header strip stays visible.
        /// </summary>
        protected void buttonCollapse_Click(object sender, EventArgs args)
        {
            _expanded = false;
            panelLower.Visible = false;
            buttonCollapse.Visible = false;
            buttonExpand.Visible = true;
            Height = panelHeader.Height;
            _cpsd(this, enPlotState.Collapsed);
        }

        /// <summary>
        /// Only notifies the owner; the base class itself does not remove or hide the control.
        /// </summary>
        protected void buttonClose_Click(object sender, EventArgs args)
        {
            _cpsd(this, enPlotState.Closed);
        }
        #endregion EVENT HANDLERS


        #region PUBLIC METHODS

        /// <summary>
        /// Hiding the header lets the fill-docked lower panel take its space.
        /// </summary>
        public void HeaderDisplayed(bool displayed)
        {
            panelHeader.Visible = displayed;
        }

        public bool IsExpanded
        {
            get
            {
                return _expanded;
            }
        }

        private bool _expanded = true;

        protected static List<Color> GetMeasurementTraceColors()
        {
            return _measTraceColors;
        }

        protected static List<Color> GetDerivedMeasurementTraceColors()
        {
            return _derivedMeasTraceColors;
        }

        /// <summary>
        /// Narrows each element to float. Magnitudes beyond the float range become infinity, and an
        /// empty array gives an empty result.
        /// </summary>
        protected static float[] DoubleToFloat(double[] d)
        {
            float[] f = new float[d.Length];
            for (int i = 0; i < d.Length; i++)
                f[i] = (float)d[i];

            return f;
        }

        /// <summary>
        /// One entry per trace, in the order traces were added; GetCursorOvlyText reads it by that
        /// index.
        /// </summary>
        protected struct UnitStringInfo
        {
            public string name;
            public string unit;
            public string form;
        }

        protected List<UnitStringInfo> unitStringInfoList = new List<UnitStringInfo>();

        public virtual void UnitPreferencesChanged()
        {
            // handled in derived classes
        }

        /// <summary>
        /// Appends without checking for duplicates, so a name added twice gets two entries.
        /// </summary>
        protected void UpdateUnitStringInfoList(string name, string unit, string form = null)
        {
            unitStringInfoList.Add(new UnitStringInfo { name = name, unit = unit, form = form });
        }

        /// <summary>
        /// Removes only the first entry with that name, then removes the trace from the plot and
        /// rebuilds the Y-axis label from the entries left.
        /// </summary>
        protected void RemoveData(string name)
        {
            var idx = unitStringInfoList.FindIndex(x => x.name == name);
            if (idx > -1)
            {
                unitStringInfoList.RemoveAt(idx);
            }
            _plot.RemoveData(name);
            _plot.YAxisLabel = GetYAxisLabel();
        }

        /// <summary>
        /// Empties the unit list and the plot together so indexes stay aligned. The Y-axis label is
        /// not reset here.
        /// </summary>
        protected void ClearData()
        {
            unitStringInfoList.Clear();
            _plot.ClearData(true);
            _plot.ClearActiveOverlays();
        }

        /// <summary>
        /// Appends the unit text for the trace at idx. For example, text ["a"] with form "RMS" and
        /// unit "g" gives ["a", "RMS", "g"], and with no form it gives ["a", "g"]. If idx is
        /// outside the list, the input array is returned unchanged.
        /// </summary>
        protected string[] GetCursorOvlyText(int idx, string[] text)
        {
            var strings = text.ToList();
            if (unitStringInfoList.Count() > idx)
            {
                var unit = unitStringInfoList[idx];
                if (unit.form != null)
                {
                    strings.Add(unit.form);
                    strings.Add(unit.unit);
                }
                else
                    strings.Add(unit.unit);

                return strings.ToArray();
            }

            return text;
        }

        /// <summary>
        /// An empty list gives an empty label, and any unit that differs from the first gives
        /// "Mixed Units". Otherwise the label is the first entry's form and unit: units "g" and "g"
        /// with first form "RMS" give "RMS g". Forms of later entries are ignored.
        /// </summary>
        protected string GetYAxisLabel()
        {
            if (unitStringInfoList.Count() == 0)
                return string.Empty;

            var unitString = string.Empty;
            foreach (var item in unitStringInfoList)
            {
                if (unitStringInfoList.IndexOf(item) == 0)
                    unitString = item.unit;
                else if (unitString != item.unit)
                    return "Mixed Units";
            }
            
            if (unitStringInfoList.Count() > 0)
            {
                var unitStr = string.Empty;
                var unit = unitStringInfoList.First();
                if (unit.form != null)
                {
                    unitStr = unit.form + " " + unit.unit;
                }
                else
                    unitStr = unit.unit;
                return unitStr;
            }
            return string.Empty;
        }

        public virtual void MeasLocChanged()
        {
            // handled in derived classes
        }

        /// <summary>
        /// Shows either the plot or the no-data message, never both. The null check covers a
        /// missing plot, in which case only the label changes.
        /// </summary>
        public void EnableNoDataMsg(bool enable)
        {
            if (_plot != null)
                _plot.Visible = !enable;
            labelNoData.Visible = enable;
        }

        /// <summary>
        /// Data counts as missing when the parent location cannot be found; otherwise the location
        /// decides for that orientation.
        /// </summary>
        protected bool CheckForMissingMeasData(MeasurementStruct m)
        {
            bool missing = true;
    
            var loc = _project.FindMeasurementLocation(m.ParentId);
            if(loc != null)
            {
                missing = loc.CheckForMissingMeasData(m.Orientation);
            }
            return missing;
        }

        /// <summary>
        /// Data counts as missing if either location cannot be found or if either the numerator or
        /// the denominator lacks data.
        /// </summary>
        protected bool CheckForMissingMeasData(DerivedMeasurement dm)
        {
            bool missing = true;
    
            var num = _project.FindMeasurementLocation(dm.Numerator.ParentId);
            var den = _project.FindMeasurementLocation(dm.Denominator.ParentId);

            if(num != null && den != null)
            {
                missing = num.CheckForMissingMeasData(dm.Numerator.Orientation) || 
                          den.CheckForMissingMeasData(dm.Denominator.Orientation);
            }

            return missing;
        }
        #endregion PUBLIC METHODS

        #region SPLITTER FUNCTIONS
        public virtual void InitSplitterDistance()
        {
            // handled in derived class
        }

        protected virtual void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // handled in derived class
        }

        public bool InUpdate
        {
            get
            {
                return _inUpdate;
            }
            set
            {
                _inUpdate = value;
            }
        }

        /// <summary>
        /// Reads and writes the split container's splitter distance, which is the selector panel's
        /// width (162 in the designer), so derived classes can size the selector.
        /// </summary>
        protected int SplitterDistance
        {
            set
            {
                splitContainer1.SplitterDistance = value;
            }
            get
            {
                return splitContainer1.SplitterDistance;
            }
        }


        #endregion SPLITTER FUNCTIONS

    }
}
