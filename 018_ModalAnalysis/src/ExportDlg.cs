using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using System.Windows.Forms;

using ModalAnalysis.Export;
using QUAVIREX.Modal.Structs;
using Orientation = QUAVIREX.Modal.Structs.Orientation;

namespace ModalAnalysis
{
    /// <summary>
    /// Options > Export UFF File: asks where to write the project's functions and which of them,
    /// then ExportAsync writes one universal file (a UFF 58 record per function): for each
    /// derived measurement its FRF (complex, from its magnitude and phase) and its coherence,
    /// over frequency from 0 Hz, from the aligned data when asked and the project has them. The
    /// response and reference are the numerator's and denominator's measurement locations
    /// (numbered from 1) and orientations. The folder chosen becomes the settings'
    /// SaveImageDirectory, as the plots' save dialog keeps it.
    /// </summary>
    public class ExportDlg : Form
    {
        private readonly AppSettingsModal _appSettingsModal;
        private readonly ModalProjectStruct _project;
        private readonly bool _aligned;
        private Label labelDirectory;
        private TextBox textBoxDirectory;
        private Button buttonBrowse;
        private Label labelFile;
        private TextBox textBoxFile;
        private CheckBox checkBoxFRF;
        private CheckBox checkBoxCoherence;
        private Button buttonOK;
        private Button buttonCancel;

        public ExportDlg(AppSettingsModal appSettingsModal, ModalProjectStruct project, bool aligned)
        {
            InitializeComponent();
            _appSettingsModal = appSettingsModal;
            _project = project;
            _aligned = aligned;
            textBoxDirectory.Text = _appSettingsModal.SaveImageDirectory;
            textBoxFile.Text = Path.GetFileNameWithoutExtension(project.FileName) + ".uff";
        }

        /// <summary>
        /// The folder that the file is written to.
        /// </summary>
        public string ExportDirectory => textBoxDirectory.Text.Trim();

        /// <summary>
        /// The full path of the file written.
        /// </summary>
        public string ExportFile => Path.Combine(ExportDirectory, textBoxFile.Text.Trim());

        /// <summary>
        /// Writes the functions chosen. Throws when the project holds none of them.
        /// </summary>
        public async Task ExportAsync()
        {
            List<UFFRecord> records = new List<UFFRecord>();
            string model = Path.GetFileNameWithoutExtension(_project.FileName);
            DateTime timestamp = DateTime.Now;
            foreach (DerivedMeasurement dm in _project.GetDerivedMeasurements())
            {
                if (checkBoxFRF.Checked)
                {
                    var (magnitude, deltaFreq, form, units) = _project.GetFRFMagnitude(dm, false, _aligned);
                    var (phase, _, _) = _project.GetFRFPhase(dm, false, _aligned);
                    if (magnitude != null && phase != null)
                    {
                        UFFRecord record = NewRecord(model, timestamp, dm, records.Count + 1, FunctionType.FrequencyResponse,
                            DataType.ComplexDoublePrecision, Math.Min(magnitude.Length, phase.Length), deltaFreq);
                        record.ComplexValues = magnitude.Zip(phase, (m, p) => Complex.FromPolarCoordinates(m, p * Math.PI / 180.0)).ToList();
                        bool transmissibility = form == "Transmissibility";
                        record.OrdinateNumeratorSpecificDataType = form == "Accelerance" ? SpecificDataType.Acceleration :
                            form == "Mobility" ? SpecificDataType.Velocity : transmissibility ? SpecificDataType.General : SpecificDataType.Displacement;
                        record.OrdinateDenominatorSpecificDataType = transmissibility ? SpecificDataType.General : SpecificDataType.ExcitationForce;
                        record.OrdinateNumeratorAxisLabel = form;
                        record.OrdinateNumeratorAxisUnitsLabel = units;
                        records.Add(record);
                    }
                }
                if (checkBoxCoherence.Checked)
                {
                    var (coherence, deltaFreq) = _project.GetCoherence(dm, _aligned);
                    if (coherence != null)
                    {
                        UFFRecord record = NewRecord(model, timestamp, dm, records.Count + 1, FunctionType.Coherence,
                            DataType.RealSinglePrecision, coherence.Length, deltaFreq);
                        record.Values = coherence.Select(c => (float)c).ToList();
                        record.OrdinateNumeratorAxisLabel = "Coherence";
                        records.Add(record);
                    }
                }
            }

            if (records.Count == 0)
            {
                throw new InvalidOperationException("The project holds no functions to export");
            }
            Directory.CreateDirectory(ExportDirectory);
            await UFF.WriteAsync(records, ExportFile);
        }

        private UFFRecord NewRecord(string model, DateTime timestamp, DerivedMeasurement dm, int functionId, FunctionType type,
            DataType dataType, int points, double deltaFreq)
        {
            MeasurementLocationStruct response = _project.FindMeasurementLocation(dm.Numerator.ParentId);
            MeasurementLocationStruct reference = _project.FindMeasurementLocation(dm.Denominator.ParentId);
            UFFRecord record = new UFFRecord(model, timestamp, type, 0, EntityName(response), (response?.Index ?? -1) + 1,
                DirectionOf(dm.Numerator.Orientation), EntityName(reference), (reference?.Index ?? -1) + 1,
                DirectionOf(dm.Denominator.Orientation), dataType, points);
            record.Id2 = dm.Name;
            record.FunctionId = functionId;
            record.AbscissaIncrement = deltaFreq;
            record.AbscissaSpecificDataType = SpecificDataType.Frequency;
            record.AbscissaAxisLabel = "Frequency";
            record.AbscissaAxisUnitsLabel = "Hz";
            return record;
        }

        /// <summary>
        /// An entity name has 10 columns in the record.
        /// </summary>
        private static string EntityName(MeasurementLocationStruct location)
        {
            string name = (location?.Name ?? "NONE").Replace(' ', '_');
            return name.Length > 10 ? name.Substring(0, 10) : name;
        }

        private static Direction DirectionOf(Orientation orientation)
        {
            switch (orientation)
            {
                case Orientation.X:
                    return Direction.PositiveX_Translation;
                case Orientation.Y:
                    return Direction.PostiveY_Translation;
                case Orientation.Z:
                    return Direction.PositiveZ_Translation;
                default:
                    return Direction.Scalar;
            }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog { SelectedPath = ExportDirectory })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    textBoxDirectory.Text = dlg.SelectedPath;
                }
            }
        }

        private void ExportDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
            {
                return;
            }

            string message = null;
            string file = textBoxFile.Text.Trim();
            if (ExportDirectory.Length == 0 || file.Length == 0 || file.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                message = "Please specify a folder and a valid file name.";
            }
            else if (!checkBoxFRF.Checked && !checkBoxCoherence.Checked)
            {
                message = "Please select the functions to export.";
            }

            if (message != null)
            {
                MessageBox.Show(this, message, "Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
                return;
            }
            if (!file.EndsWith(".uff", StringComparison.OrdinalIgnoreCase))
            {
                textBoxFile.Text = file + ".uff";
            }
            _appSettingsModal.SaveImageDirectory = ExportDirectory;
        }

        private void InitializeComponent()
        {
            this.labelDirectory = new Label();
            this.textBoxDirectory = new TextBox();
            this.buttonBrowse = new Button();
            this.labelFile = new Label();
            this.textBoxFile = new TextBox();
            this.checkBoxFRF = new CheckBox();
            this.checkBoxCoherence = new CheckBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();

            // labelDirectory
            this.labelDirectory.AutoSize = true;
            this.labelDirectory.Location = new Point(9, 9);
            this.labelDirectory.Name = "labelDirectory";
            this.labelDirectory.Text = "Export folder:";

            // textBoxDirectory
            this.textBoxDirectory.Location = new Point(12, 28);
            this.textBoxDirectory.Name = "textBoxDirectory";
            this.textBoxDirectory.Size = new Size(320, 20);
            this.textBoxDirectory.TabIndex = 0;

            // buttonBrowse
            this.buttonBrowse.Location = new Point(338, 26);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new Size(41, 23);
            this.buttonBrowse.TabIndex = 1;
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);

            // labelFile
            this.labelFile.AutoSize = true;
            this.labelFile.Location = new Point(9, 56);
            this.labelFile.Name = "labelFile";
            this.labelFile.Text = "File name:";

            // textBoxFile
            this.textBoxFile.Location = new Point(12, 75);
            this.textBoxFile.Name = "textBoxFile";
            this.textBoxFile.Size = new Size(320, 20);
            this.textBoxFile.TabIndex = 2;

            // checkBoxFRF
            this.checkBoxFRF.AutoSize = true;
            this.checkBoxFRF.Checked = true;
            this.checkBoxFRF.Location = new Point(12, 105);
            this.checkBoxFRF.Name = "checkBoxFRF";
            this.checkBoxFRF.TabIndex = 3;
            this.checkBoxFRF.Text = "Frequency response functions";

            // checkBoxCoherence
            this.checkBoxCoherence.AutoSize = true;
            this.checkBoxCoherence.Checked = true;
            this.checkBoxCoherence.Location = new Point(12, 128);
            this.checkBoxCoherence.Name = "checkBoxCoherence";
            this.checkBoxCoherence.TabIndex = 4;
            this.checkBoxCoherence.Text = "Coherence";

            // buttonOK
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(223, 160);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "Export";

            // buttonCancel
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(304, 160);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";

            // ExportDlg
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(391, 195);
            this.Controls.Add(this.labelDirectory);
            this.Controls.Add(this.textBoxDirectory);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.labelFile);
            this.Controls.Add(this.textBoxFile);
            this.Controls.Add(this.checkBoxFRF);
            this.Controls.Add(this.checkBoxCoherence);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportDlg";
            this.ShowInTaskbar = false;
            this.Text = "Export UFF File";
            this.FormClosing += new FormClosingEventHandler(this.ExportDlg_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
