/*
 * Shows a small modal file-name dialog that, on OK, writes one or more orbit plots side by side
 * into a single delimited text file. The constructor builds the desktop or touch layout, makes
 * sure the default export folder exists and suggests a free file name. The FormClosing handler
 * then checks the typed path, asks before overwriting, and builds the whole file in memory before
 * writing it in one call. Each plot takes a block of four columns: time, two amplitudes and a
 * blank spacer. A failure at any step cancels the close, so the user can correct the name and
 * press OK again.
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
    /// The same AppSettingsShared instance is read when the metadata is written and is handed to
    /// the options dialog, so option changes made before OK show up in this export.
    /// </summary>
    public class ExportOrbit : Form
    {
        /// <summary>
        /// Holds the path suggested by the constructor until OK is pressed, then the path typed in
        /// the text box; GetExportedFile returns it.
        /// </summary>
        private string _exportFile;
        private string _baseFilename;
        /// <summary>
        /// Plots to export, in left-to-right column order; each entry is cast to
        /// ExportContainer_Orbit when the file is built.
        /// </summary>
        private List<ExportContainer_Base> _listExportContainer_Orbit;
        
        private AppSettingsShared _appSettingsShared;
        private bool _touchMode;

        /// <summary>
        /// The layout must be built first, because the last step writes the suggestion into
        /// textNewName, and the layout methods create that text box.
        /// </summary>
        public ExportOrbit(string filename, List<ExportContainer_Base> listExportContainer_Orbit, AppSettingsShared appSettingsShared, bool touchUIMode)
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

            _listExportContainer_Orbit = listExportContainer_Orbit;

            // Default folder is Documents\QUAVIREX\Export under the user profile; it is created
            // here so that the suggested path points into an existing folder.
            string documentPath = Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Export");
            if (Directory.Exists(documentPath) == false)
                Directory.CreateDirectory(documentPath);

            _baseFilename = filename;

            // Suggest a name for the exported file.  Append a number to the name when a file already exists.
            string baseName = _baseFilename + "_Orbit";
            baseName = Path.Combine(documentPath, baseName);
            
            // For filename "Run" this tries Run_Orbit.csv first; if that exists it tries
            // Run_Orbit_1.csv, then Run_Orbit_2.csv, and so on until a name is free. The check
            // runs only once, so a file that appears later is caught by the overwrite prompt on
            // OK.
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
        /// Maps the plot's direction combination to the two amplitude column titles, in the order
        /// the combination names them; any unlisted value falls back to AmplitudeX/AmplitudeY.
        /// </summary>
        private void GetAxisOrientationStrings(enDirectionCombination axisOrientation, out string XAxis, out string YAxis)
        {
            switch (axisOrientation)
            {
                case enDirectionCombination.XY:
                    XAxis = "AmplitudeX";
                    YAxis = "AmplitudeY";
                    break;
                case enDirectionCombination.XZ:
                    XAxis = "AmplitudeX";
                    YAxis = "AmplitudeZ";
                    break;
                case enDirectionCombination.YX:
                    XAxis = "AmplitudeY";
                    YAxis = "AmplitudeX";
                    break;
                case enDirectionCombination.YZ:
                    // Although we can choose YZ or ZY, presently the ordinate and absissa values are fixed corresponding
                    // with their lower case equivalent wave axis.
                    XAxis = "AmplitudeY";
                    YAxis = "AmplitudeZ";
                    break;
                case enDirectionCombination.ZX:
                    XAxis = "AmplitudeZ";
                    YAxis = "AmplitudeX";
                    break;
                case enDirectionCombination.ZY:
                    XAxis = "AmplitudeZ";
                    YAxis = "AmplitudeY";
                    break;
                default:
                    XAxis = "AmplitudeX";
                    YAxis = "AmplitudeY";
                    break;
            }
        }

        /// <summary>
        /// Runs on every close, including Cancel and the title-bar close button; a file is checked
        /// and written only when DialogResult is OK, which buttonOK sets. Setting e.Cancel keeps
        /// the dialog open with the typed name still in place.
        /// </summary>
        private void ExportOrbit_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When the application is shutting down through Application.Exit, the dialog closes
            // without any prompt or export.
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
                    catch(Exception)
                    {
                        MessageBox.Show("Directory does not exist and cannot be created.  Please specify a different location.", "Specified Location", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        e.Cancel = true;
                        return;
                    }
                }

                // From here on _exportFile holds the typed path; the caller reads it through
                // GetExportedFile once the dialog returns OK.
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

                // The number of data rows is the longest AmplitudeDataX among the plots, e.g.
                // plots with 1024 and 512 samples give 1024 rows.
                int maxCount = 0;
                for (int i = 0; i < _listExportContainer_Orbit.Count; i++)
                {
                    ExportContainer_Orbit ex = _listExportContainer_Orbit[i] as ExportContainer_Orbit;
                    if (ex.AmplitudeDataX.Length > maxCount) maxCount = ex.AmplitudeDataX.Length;
                }

                // The separator follows the current culture, as does the decimal mark written by
                // ToString below, so a culture that uses a comma for decimals normally lists with
                // a semicolon and the columns stay apart.
                string listSep = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

                // File layout: title line, plot-name line, metadata, units line, column-title
                // line, then one line per sample index.
                sb.AppendLine("Orbit Export");

                string headerLine = string.Empty;
                for (int i = 0; i < _listExportContainer_Orbit.Count; i++)
                {
                    ExportContainer_Orbit ex = _listExportContainer_Orbit[i] as ExportContainer_Orbit;
                    // Each name is followed by four separators, so it sits above the first of that
                    // plot's four columns.
                    headerLine += ex.PlotName + listSep + listSep + listSep + listSep;
                }

                // The metadata block comes next, written by ExportContainer_Base.AppendMetadata
                // from the shared settings and the whole list, between the name line and the units
                // line.
                sb.AppendLine(headerLine);

                // Output Metadata
                ExportContainer_Base.AppendMetadata(_appSettingsShared, sb, _listExportContainer_Orbit, listSep, true);

                // Both amplitude columns of a plot share its single Units value; the time column
                // gets the "Amplitude Units" label instead.
                string ampUnitsLine = string.Empty;
                for (int i = 0; i < _listExportContainer_Orbit.Count; i++)
                {
                    ExportContainer_Orbit ex = _listExportContainer_Orbit[i] as ExportContainer_Orbit;
                    ampUnitsLine += "Amplitude Units" + listSep + ex.Units + listSep + ex.Units + listSep + listSep;
                }

                sb.AppendLine(ampUnitsLine);

                string axesLine = string.Empty;
                for (int i = 0; i < _listExportContainer_Orbit.Count; i++)
                {
                    string XAxis;
                    string YAxis;

                    // Each plot's Direction picks the titles of its two amplitude columns, e.g. ZX
                    // gives AmplitudeZ followed by AmplitudeX.
                    GetAxisOrientationStrings((_listExportContainer_Orbit[i] as ExportContainer_Orbit).Direction, out XAxis, out YAxis);

                    axesLine += "Time" + listSep + XAxis + listSep + YAxis + listSep + listSep;
                }

                sb.AppendLine(axesLine);

                // Row n holds sample n of every plot; a plot with fewer samples writes four bare
                // separators, so the plots after it stay in their own columns.
                for (int n = 0; n < maxCount; n++)
                {
                    string line = string.Empty;
                    for (int i = 0; i < _listExportContainer_Orbit.Count; i++)
                    {
                        ExportContainer_Orbit ex = _listExportContainer_Orbit[i] as ExportContainer_Orbit;

                        // Only output if the plot has a value for this row
                        if (n < ex.AmplitudeDataX.Length)
                        {
                            // Time is derived, not stored: e.g. FirstTime 0.5 and DeltaTime 0.001
                            // give 0.503 at n = 3, written as 0.5030. AmplitudeDataY is read at
                            // the same index, so it needs at least as many samples as
                            // AmplitudeDataX.
                            double t = ex.FirstTime + n * ex.DeltaTime;
                            line += t.ToString("0.0000") + listSep +
                                ex.AmplitudeDataX[n].ToString("0.0000") + listSep +
                                ex.AmplitudeDataY[n].ToString("0.0000") + listSep + listSep;
                        }
                        else
                        {
                            // Only columns appended.
                            line += listSep + listSep + listSep + listSep;
                        }
                    }
                    sb.AppendLine(line);
                }

                // Overwrites without further prompting, because the overwrite was confirmed above.
                // If the write fails, an error is shown and the dialog stays open.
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
        /// Gives the caller the path the export was written to after the dialog returns OK.
        /// </summary>
        public string GetExportedFile()
        {
            return _exportFile;
        }

        /// <summary>
        /// Loads the current settings into the metadata options dialog and copies them back only
        /// when that dialog returns OK, so Cancel there leaves the settings as they were.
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
        /// Desktop layout. buttonOK and buttonCancel carry DialogResult values, so clicking either
        /// one sets the form's DialogResult and closes it, which raises ExportOrbit_FormClosing.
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
            this.btnOptions.Location = new Point(12, 77);
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.Size = new Size(62, 23);
            this.btnOptions.TabIndex = 9;
            this.btnOptions.Text = "Options..";
            this.btnOptions.UseVisualStyleBackColor = true;
            this.btnOptions.Click += new EventHandler(this.btnOptions_Click);
            // 
            // ExportOrbit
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
            this.Name = "ExportOrbit";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Export Orbit";
            this.FormClosing += new FormClosingEventHandler(this.ExportOrbit_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Touch layout with the same controls, names and event wiring but larger fonts and
        /// buttons; the constructor runs only one of the two layout methods.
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
            this.label1.Location = new Point(164, 9);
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
            // ExportOrbit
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
            this.Name = "ExportOrbit";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Export Orbit";
            // Both layouts hook FormClosing, so the export runs whichever layout was built.
            this.FormClosing += new FormClosingEventHandler(this.ExportOrbit_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
