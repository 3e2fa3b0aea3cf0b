/*
 * Plots FRF phase against frequency for the derived measurements chosen in a selector docked
 * beside the plot. A right-click option switches phase unwrapping on or off. When the choice
 * changes, the selector's callback compares it with the traces on screen. It removes the
 * deselected ones by name and fetches only new ones from the project. The unwrap flag is shared
 * state: it starts from the project's preference, the context menu flips it, and unit changes
 * reset it from the project. Every fetch passes it on. The menu toggle and unit changes both
 * redraw every trace from the list of displayed measurements.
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
    public class ModalPlot_Phase : ModalPlot_Base
    {
        /// <summary>
        /// Measurements whose traces are on the plot now; selection changes compare against it, and
        /// unit changes and the unwrap toggle redraw from it.
        /// </summary>
        private List<DerivedMeasurement> _listDisplayedDerivedMeasurements;
        private DerivedMeasurementSelector _dms;
        /// <summary>
        /// Sent with every phase fetch. It starts from, and on unit changes goes back to, the
        /// project's UnwrapPhasePlots; the context menu toggles it in between.
        /// </summary>
        private bool _unwrapPhase;
        private bool _showAligned;

        /// <summary>
        /// The FRF phase of the derived measurements picked in its selector, unwrapped as the
        /// project prefers.
        /// </summary>
        public ModalPlot_Phase(LorraRex.QUAVIREX_log logger, ChangePlotStateDelegate cpsd, ModalProjectStruct project, bool acquire = false)
            : base(logger, cpsd, project, acquire)
        {
            InitializeComponent();

            _listDisplayedDerivedMeasurements = new List<DerivedMeasurement>();
            _unwrapPhase = project.UnwrapPhasePlots;

            // Every change of choice in the selector arrives through OnDerivedMeasSelected; the
            // second argument is true only outside acquisition.
            _dms = new DerivedMeasurementSelector(OnDerivedMeasSelected, !acquire);
            SetupPlot(QUAVIREX.Shared.Controls.Properties.Resources.Frequency, new[] { "Freq", "Phase" }, OvlyCursorNotificationCatcher, _dms);
            // Replaced by "Degrees" as soon as a trace is added in AddData.
            _plot.YAxisLabel = "Phase (deg)";
            _dms.Populate(project);
        }

        #region DerivedMeasurements display
        /// <summary>
        /// Brings the plot in line with the selector's full current choice. Example: A and B are
        /// shown and B and C are chosen. A's trace is removed, and B is struck from the incoming
        /// list because it is already drawn. Only C is fetched. The caller's list is changed in
        /// place.
        /// </summary>
        private void OnDerivedMeasSelected(List<DerivedMeasurement> listDerivedMeasurements)
        {
            List<DerivedMeasurement> listDeselected = new List<DerivedMeasurement>();
            List<DerivedMeasurement> listSelected = new List<DerivedMeasurement>();
            // The spinner goes on here and off only at the end, so the removals and the fetch both
            // run under it.
            AppControl.Instance.NotifyEnableSpinner(true, "ModalPlot_Phase.OnDerivedMeasSelected");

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
                    // Each deselected trace is removed by its name, in acquisition mode too.
                    _plot.RemoveData(dm.Name);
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
            AppControl.Instance.NotifyEnableSpinner(false, "ModalPlot_Phase.OnDerivedMeasSelected");
        }
        #endregion

        #region DerivedMeasurements changes
        public bool ShowAlignedData
        {
            get { return _showAligned; }
        }

        /// <summary>
        /// Fetches phase for each measurement using the current unwrap and aligned flags. The third
        /// value returned by the project is discarded. The no-data message is set for each
        /// measurement in turn, so after the loop it reflects the last one. Example: A with data
        /// and then B without leaves the message shown.
        /// </summary>
        private void RetrieveAndAddData(List<DerivedMeasurement> listDerivedMeasurements)
        {
            _plot.YAxis.TrueRange(false);

            double[] arPhase;
            double deltaFreq;

            foreach (var dm in listDerivedMeasurements)
            {
                (arPhase, deltaFreq, _) = _project.GetFRFPhase(dm, _unwrapPhase, _showAligned);

                // Values are narrowed to float for the plot; a null result adds no trace.
                if (arPhase != null)
                {
                    float[] arFloat = new float[arPhase.Length];

                    for (int i = 0; i < arPhase.Length; ++i)
                    {
                        arFloat[i] = (float)arPhase[i];
                    }

                    EnableNoDataMsg(false);
                    AddData(arFloat, (float)deltaFreq, dm);
                }
                else
                {
                    EnableNoDataMsg(true);
                }
            }
        }
        /// <summary>
        /// Drops the first value and hands the rest to Data1Num with deltaFreq as the last
        /// argument. An array of 5 values gives a 4-point trace. The colour is the measurement's
        /// index in the project's list modulo the palette size: index 9 with 8 colours gives colour
        /// 1. With no Id match it stays Color.Empty; with several matches the last one wins.
        /// </summary>
        private void AddData(float[] arPhase, float deltaFreq, DerivedMeasurement dm)
        {
            Data1Num data = new Data1Num();
            data.Populate(arPhase.Length - 1, arPhase.Skip(1).ToArray(), deltaFreq, deltaFreq);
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
            _plot.YAxisLabel = "Degrees";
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
        /// the coordinate names joined by " / ", and under them the values led by _PAD. For two
        /// dimensions named Freq and Phase this is "Freq / Phase" over the padded "x / y" values.
        /// With no position it gives no lines, and any other notification hides the overlay.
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
        /// Clears every trace and then reads the unwrap preference from the project again, which
        /// replaces any setting made from the context menu. It then fetches every displayed
        /// measurement under that flag.
        /// </summary>
        public override void UnitPreferencesChanged()
        {
            List<DerivedMeasurement> listDerivedMeasurements = _dms.GetSelectedDerivedMeasurements();            
            _plot.ClearData(true);

            if (_project != null)
                _unwrapPhase = _project.UnwrapPhasePlots;
            RetrieveAndAddData(_listDisplayedDerivedMeasurements);
        }

        /// <summary>
        /// The title and file name are built from the project's file name without its extension, or
        /// "NA" with no project, plus "Phase". Any exception is swallowed, so a failed save shows
        /// nothing.
        /// </summary>
        protected override void ContextMenu_OnSaveImage(object sender, EventArgs args)
        {
            try
            {
                var testName = "NA";
                var msName = "Phase";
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
                var msName = "Phase";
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

        /// <summary>
        /// Builds the usual context menu first. On background clicks it then adds a separator, but
        /// only after existing items, followed by an "Unwrap Phase" item whose check mark shows the
        /// current flag.
        /// </summary>
        protected override void _plot_RightClicked(object oSender, PointF rtClickPoint, QuavirexPlot.PlotClickType type, ref ContextMenuStrip mnuContextMenu)
        {
            this.FormContextMenu(oSender, rtClickPoint, type, ref mnuContextMenu);

            if (type == QuavirexPlot.PlotClickType.Background)
            {
                if (mnuContextMenu.Items.Count > 0)
                {
                    mnuContextMenu.Items.Add("-");
                }

                ToolStripMenuItem miUnwrap = new ToolStripMenuItem("Unwrap Phase", null, UnwrapMenuItemClicked);

                if (_unwrapPhase)
                    miUnwrap.Checked = true;
                else
                    miUnwrap.Checked = false;

                mnuContextMenu.Items.Add(miUnwrap);
            }

        }
        /// <summary>
        /// Flips the unwrap flag and the item's check mark together, then clears the plot and
        /// fetches every displayed trace again under the new flag. The text test only passes for
        /// the label given in _plot_RightClicked.
        /// </summary>
        private void UnwrapMenuItemClicked(object sender, EventArgs e)
        {
            ToolStripMenuItem miCredit = sender as ToolStripMenuItem;
            if (miCredit == null)
            {
                return;
            }
            
            if (miCredit.Text == "Unwrap Phase")
            {
                if (!miCredit.Checked)
                {
                    _unwrapPhase = true;
                    miCredit.Checked = true;
                }
                else
                {
                    _unwrapPhase = false;
                    miCredit.Checked = false;
                }

                ClearData();
                RetrieveAndAddData(_listDisplayedDerivedMeasurements);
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
            AppSettingsModal appSettingsModal = MainModalForm.GetAppSettingsModal();
            if (!_inUpdate && appSettingsModal.PlotPhaseSelectorSplit != e.SplitX)
                appSettingsModal.PlotPhaseSelectorSplit = e.SplitX;

        }

        /// <summary>
        /// Restores the position stored by splitContainer1_SplitterMoved.
        /// </summary>
        public override void InitSplitterDistance()
        {
            AppSettingsModal appSettingsModal = MainModalForm.GetAppSettingsModal();
            this.SplitterDistance = appSettingsModal.PlotPhaseSelectorSplit;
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
