using System;
using System.Linq;
using System.Windows.Forms;

using QUAVIREX.Modal.Structs;

namespace ModalAnalysis
{
	/// <summary>
	/// Asks for one derived measurement: a numerator and a denominator among the project's
	/// measurements. OK is refused while both are the same or the project already holds the pair.
	/// </summary>
	public class AddDerivedMeasDlg : Form
	{
		private ModalProjectStruct _project;
		private DerivedMeasurement _specified;

		private Label labelNumerator;
		private Label labelDenominator;
		private ComboBox comboNumerator;
		private ComboBox comboDenominator;
		private Button buttonOK;
		private Button buttonCancel;

		public AddDerivedMeasDlg()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Lists the project's measurements in both boxes; the denominator starts at the project's
		/// stimulus (its first DAQ measurement) when there is one.
		/// </summary>
		public void Populate(ModalProjectStruct project)
		{
			_project = project;
			_specified = null;

			comboNumerator.Items.Clear();
			foreach (MeasurementStruct m in project.GetMeasurements())
				comboNumerator.Items.Add(m);

			int stimulus = PopulateDenominator(project, comboDenominator);
			if (stimulus >= 0)
				comboNumerator.SelectedIndex = stimulus == 0 && comboNumerator.Items.Count > 1 ? 1 : 0;
		}

		/// <summary>
		/// Fills a denominator box with the project's measurements and selects the stimulus
		/// location's first one (else the first); returns the index selected, -1 for none.
		/// </summary>
		internal static int PopulateDenominator(ModalProjectStruct project, ComboBox combo)
		{
			combo.Items.Clear();
			foreach (MeasurementStruct m in project.GetMeasurements())
				combo.Items.Add(m);

			if (combo.Items.Count == 0)
				return -1;

			int stimulus = 0;
			if (project.StimulusMeasLocIndex >= 0 && project.StimulusMeasLocIndex < project.MeasurementLocations.Count)
			{
				MeasurementLocationStruct loc = project.MeasurementLocations[project.StimulusMeasLocIndex];
				if (loc.Measurements.Count > 0)
					stimulus = Math.Max(0, combo.Items.IndexOf(loc.Measurements[0]));
			}
			combo.SelectedIndex = stimulus;
			return stimulus;
		}

		/// <summary>
		/// The measurement that OK accepted, or null.
		/// </summary>
		public DerivedMeasurement GetSpecifiedMeasurement()
		{
			return _specified;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			MeasurementStruct numerator = comboNumerator.SelectedItem as MeasurementStruct;
			MeasurementStruct denominator = comboDenominator.SelectedItem as MeasurementStruct;

			if (numerator == null || denominator == null)
				return;

			if (numerator.Id == denominator.Id)
			{
				MessageBox.Show(this, Properties.Resources.ID_DerivedMeasNumDenSame, Properties.Resources.ID_DerivedMeasurementError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			if (_project.GetDerivedMeasurements().Any(dm => dm.Numerator.Id == numerator.Id && dm.Denominator.Id == denominator.Id))
			{
				MessageBox.Show(this, Properties.Resources.ID_DerivedMeasExists, Properties.Resources.ID_DerivedMeasurementError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			_specified = new DerivedMeasurement(Guid.NewGuid().ToString(), numerator.Name + "/" + denominator.Name, numerator, denominator);
			DialogResult = DialogResult.OK;
			Close();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelNumerator = new System.Windows.Forms.Label();
			this.labelDenominator = new System.Windows.Forms.Label();
			this.comboNumerator = new System.Windows.Forms.ComboBox();
			this.comboDenominator = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelNumerator
			// 
			this.labelNumerator.AutoSize = true;
			this.labelNumerator.Location = new System.Drawing.Point(12, 15);
			this.labelNumerator.Name = "labelNumerator";
			this.labelNumerator.Text = "Numerator (response)";
			// 
			// comboNumerator
			// 
			this.comboNumerator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboNumerator.Location = new System.Drawing.Point(150, 12);
			this.comboNumerator.Name = "comboNumerator";
			this.comboNumerator.Size = new System.Drawing.Size(160, 21);
			this.comboNumerator.TabIndex = 0;
			// 
			// labelDenominator
			// 
			this.labelDenominator.AutoSize = true;
			this.labelDenominator.Location = new System.Drawing.Point(12, 45);
			this.labelDenominator.Name = "labelDenominator";
			this.labelDenominator.Text = "Denominator (reference)";
			// 
			// comboDenominator
			// 
			this.comboDenominator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboDenominator.Location = new System.Drawing.Point(150, 42);
			this.comboDenominator.Name = "comboDenominator";
			this.comboDenominator.Size = new System.Drawing.Size(160, 21);
			this.comboDenominator.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(154, 80);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(235, 80);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// AddDerivedMeasDlg
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(324, 115);
			this.Controls.Add(this.labelNumerator);
			this.Controls.Add(this.comboNumerator);
			this.Controls.Add(this.labelDenominator);
			this.Controls.Add(this.comboDenominator);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddDerivedMeasDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Derived Measurement";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
