/*
 * Shows a small modal file-name dialog that, on OK, writes one or more spectrum plots side by side
 * into a single delimited text file. The constructor picks the desktop or touch layout, creates
 * the default export folder if needed and fills the text box with a free file name. The
 * FormClosing handler checks the path, confirms any overwrite, assembles the text in memory and
 * writes it in one call. Each plot takes three columns: frequency, amplitude and a blank spacer.
 * Frequencies are written in Hz or in cycles per minute, following the shared settings at the
 * moment OK is pressed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls.Plots;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Reads the shared settings both for the metadata and the frequency unit, and lets the options
    /// dialog edit that same instance before OK.
    /// </summary>
    public class ExportSpectrum : Form
    {
        /// <summary>
        /// Path suggested by the constructor, replaced by the text box contents when OK is pressed;
        /// GetExportedFile returns it.
        /// </summary>
        private string _exportFile;
        private string _baseFilename;
        /// <summary>
        /// Plots to export, in column order; each entry is cast to ExportContainer_Spectrum when
        /// the file is built.
        /// </summary>
        private List<ExportContainer_Base> _listExportContainer_Spectrum;

        private AppSettingsShared _appSettingsShared;
        private bool _touchMode;

        /// <summary>
        /// The layout is built before anything else, because the suggested name is written into
        /// textNewName, which the layout methods create.
        /// </summary>
        public ExportSpectrum(string filename, List<ExportContainer_Base> listExportContainer_Spectrum, AppSettingsShared appSettingsShared, bool touchUIMode)
        {
            _appSettingsShared = appSettingsShared;
            _touchMode = touchUIMode;

            if (_touchMode == false)
            {
                InitializeComponent();
            }
            else
            {
                InitializeComponentTouchUI();
            }

            _listExportContainer_Spectrum = listExportContainer_Spectrum;

            // Default folder is Documents\QUAVIREX\Export under the user profile, created here if
            // it does not exist yet.
            string documentPath = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Export");
            if (Directory.Exists(documentPath) == false)
                Directory.CreateDirectory(documentPath);

            _baseFilename = filename;

            // Suggest a name for the exported file.  Append a number to the name when a file already exists.
            string baseName = _baseFilename + "_Spec";
            baseName = Path.Combine(documentPath, baseName);

            // For filename "Run" the first try is Run_Spec.csv, then Run_Spec_1.csv,
            // Run_Spec_2.csv and so on until a name is free; a file that appears later is caught
            // by the overwrite prompt.
            string exportFileName = baseName + ".csv";
            bool isValidSuggestion = false;
            int count = 1;
            while (isValidSuggestion == false)
            {
                // if this name already exists, then try next suggestion
                if (File.Exists(exportFileName))
                {
                    exportFileName = baseName + "_" + count.ToString() + ".csv";
                    count++;
                }
                else
                {
                    isValidSuggestion = true;
                    _exportFile = exportFileName;
                }
            }

            textNewName.Text = _exportFile;
        }

        /// <summary>
        /// Nothing is checked or written unless DialogResult is OK; each error path sets e.Cancel,
        /// so the dialog stays open for another try.
        /// </summary>
        private void ExportSpectrum_FormClosing(object sender, FormClosingEventArgs e)
        {
            // An Application.Exit shutdown closes the dialog without prompting or exporting.
            if (e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }

            if (DialogResult == DialogResult.OK)
            {
                string chosenExportPath = textNewName.Text;

                if (chosenExportPath.Length == 0)
                {
                    MessageBox.Show("Filename cannot be empty", "Empty Filename", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                    return;
                }

                // Check if the directory exists, if not create one.
                if (Directory.Exists(Path.GetDirectoryName(chosenExportPath)) == false)
                {
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(chosenExportPath));
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Directory does not exist and cannot be created.  Please specify a different location.", "Specified Location", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.Cancel = true;
                        return;
                    }
                }

                _exportFile = textNewName.Text;
                if (File.Exists(_exportFile))
                {
                    if (MessageBox.Show(
                        "File already exists.  Would you like to overwrite?",
                        "File Exists",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                StringBuilder sb = new StringBuilder();

                // The row count is the longest AmplitudeData among the plots; shorter plots are
                // padded below.
                int maxCount = 0;
                for (int i = 0; i < _listExportContainer_Spectrum.Count; i++)
                {
                    ExportContainer_Spectrum ex = _listExportContainer_Spectrum[i] as ExportContainer_Spectrum;
                    if (ex.AmplitudeData.Length > maxCount) maxCount = ex.AmplitudeData.Length;
                }

                // Culture list separator; the numbers below are formatted with the same culture,
                // so decimal mark and separator come from one setting.
                string listSep = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

                // Layout: title, plot names, metadata, units, column titles, then one line per
                // frequency bin.
                sb.AppendLine("Spectrum Export");

                string headerLine = string.Empty;
                for (int i = 0; i < _listExportContainer_Spectrum.Count; i++)
                {
                    ExportContainer_Spectrum ex = _listExportContainer_Spectrum[i] as ExportContainer_Spectrum;
                    // Three separators per name match the three columns each plot occupies.
                    headerLine += ex.PlotName + listSep + listSep + listSep;
                }
 
                sb.AppendLine(headerLine);

                // Output Metadata
                ExportContainer_Base.AppendMetadata(_appSettingsShared, sb, _listExportContainer_Spectrum, listSep, false);

                string ampUnitsLine = string.Empty;
                for (int i = 0; i < _listExportContainer_Spectrum.Count; i++)
                {
                    ExportContainer_Spectrum ex = _listExportContainer_Spectrum[i] as ExportContainer_Spectrum;
                    // One unit per plot, placed above its amplitude column.
                    ampUnitsLine += "Amplitude Units" + listSep + ex.Units + listSep + listSep;
                }

                sb.AppendLine(ampUnitsLine);

                string axesLine = string.Empty;
                for (int i = 0; i < _listExportContainer_Spectrum.Count; i++)
                {
                    // The title reads Hz for the Hz setting and CPM otherwise; it is repeated for
                    // every plot because all plots share one setting.
                    string XAxis = _appSettingsShared.FrequencyUnits == QUAVIREX.Common.enFreqUnits.Hz ? "Hz" : "CPM";
                    axesLine += "Frequency (" + XAxis + ")" + listSep + "Amplitude" + listSep + listSep;
                }

                sb.AppendLine(axesLine);

                // Row n holds bin n of every plot; a plot with no bin n writes three bare
                // separators, so the columns of later plots stay aligned.
                for (int n = 0; n < maxCount; n++)
                {
                    string line = string.Empty;
                    for (int i = 0; i < _listExportContainer_Spectrum.Count; i++)
                    {
                        ExportContainer_Spectrum ex = _listExportContainer_Spectrum[i] as ExportContainer_Spectrum;

                        // Only output if the plot has a value for this row
                        if (n < ex.AmplitudeData.Length)
                        {
                            // Frequency is derived from the bin index: e.g. MinFrq 0 and DeltaFrq
                            // 0.5 give 2.0 at n = 4. With CPM selected it is multiplied by 60 to
                            // 120, written as 120.0000.
                            double frq = ex.MinFrq + n * ex.DeltaFrq;

                            if (_appSettingsShared.FrequencyUnits == QUAVIREX.Common.enFreqUnits.CPM)
                            {
                                frq *= 60.0;
                            }
                            line += frq.ToString("0.0000") + listSep +
                                ex.AmplitudeData[n].ToString("0.0000") + listSep + listSep;
                        }
                        else
                        {
                            // Only columns appended.
                            line += listSep + listSep + listSep;
                        }

                    }
                    sb.AppendLine(line);
                }

                // Overwrites the file, which was confirmed above. A failed write keeps the dialog
                // open.
                try
                {
                    File.WriteAllText(_exportFile, sb.ToString());
                }
                catch (Exception)
                {
                    MessageBox.Show("File cannot be written.  Please specify a different location.", "Specified Location", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Lets the caller find the written file after the dialog returns OK.
        /// </summary>
        public string GetExportedFile()
        {
            return _exportFile;
        }

        /// <summary>
        /// Edits the shared settings through the metadata options dialog; the values are copied
        /// back only on OK there.
        /// </summary>
        private void btnOptions_Click(object sender, EventArgs e)
        {
            ExportMetadataDlg mdlg = new ExportMetadataDlg(_appSettingsShared, _touchMode);
            mdlg.SetOptions(_appSettingsShared);

            DialogResult dlgResult = mdlg.ShowDialog(this);

            if (dlgResult == DialogResult.OK)
            {
                mdlg.GetOptions(_appSettingsShared);
            }
        }

        private IContainer components = null;
        private Button buttonOK;
        private Button buttonCancel;
        private Label label1;
        private TextBox textNewName;
        private Button btnOptions;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Desktop layout. The DialogResult on buttonOK and buttonCancel makes either click close
        /// the form and raise ExportSpectrum_FormClosing.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.label1 = new Label();
            this.textNewName = new TextBox();
            this.btnOptions = new Button();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(206, 77);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(295, 77);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 31);
            this.label1.Name = "label1";
            this.label1.Size = new Size(99, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "File name for export";
            // 
            // textNewName
            // 
            this.textNewName.Location = new Point(117, 28);
            this.textNewName.Name = "textNewName";
            this.textNewName.Size = new Size(253, 20);
            this.textNewName.TabIndex = 0;
            // 
            // btnOptions
            // 
            this.btnOptions.Location = new Point(15, 77);
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.Size = new Size(62, 23);
            this.btnOptions.TabIndex = 8;
            this.btnOptions.Text = "Options..";
            this.btnOptions.UseVisualStyleBackColor = true;
            this.btnOptions.Click += new EventHandler(this.btnOptions_Click);
            // 
            // ExportSpectrum
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLightLight;
            this.ClientSize = new Size(382, 110);
            this.Controls.Add(this.btnOptions);
            this.Controls.Add(this.textNewName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportSpectrum";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Export Spectrum";
            this.FormClosing += new FormClosingEventHandler(this.ExportSpectrum_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Touch-sized variant with larger fonts and buttons but the same controls and event
        /// handlers; the constructor builds one layout or the other, never both.
        /// </summary>
        private void InitializeComponentTouchUI()
        {
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.label1 = new Label();
            this.textNewName = new TextBox();
            this.btnOptions = new Button();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Font = new Font("Microsoft Sans Serif", 17.75F);
            this.buttonOK.Location = new Point(325, 104);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(108, 54);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Font = new Font("Microsoft Sans Serif", 17.75F);
            this.buttonCancel.Location = new Point(445, 104);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(108, 54);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 16.75F);
            this.label1.Location = new Point(171, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(233, 29);
            this.label1.TabIndex = 7;
            this.label1.Text = "File name for export:";
            // 
            // textNewName
            // 
            this.textNewName.Font = new Font("Microsoft Sans Serif", 15.75F);
            this.textNewName.Location = new Point(12, 53);
            this.textNewName.Name = "textNewName";
            this.textNewName.Size = new Size(545, 31);
            this.textNewName.TabIndex = 0;
            // 
            // btnOptions
            // 
            this.btnOptions.Font = new Font("Microsoft Sans Serif", 17.75F);
            this.btnOptions.Location = new Point(15, 104);
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.Size = new Size(133, 54);
            this.btnOptions.TabIndex = 8;
            this.btnOptions.Text = "Options..";
            this.btnOptions.UseVisualStyleBackColor = true;
            this.btnOptions.Click += new EventHandler(this.btnOptions_Click);
            // 
            // ExportSpectrum
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLightLight;
            this.ClientSize = new Size(569, 170);
            this.Controls.Add(this.textNewName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.btnOptions);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportSpectrum";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Export Spectrum";
            // Hooks the export handler for the touch layout as well, so pressing OK exports in
            // either mode.
            this.FormClosing += new FormClosingEventHandler(this.ExportSpectrum_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
