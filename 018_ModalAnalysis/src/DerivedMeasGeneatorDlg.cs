using System;
using System.Linq;
using System.Windows.Forms;

using QUAVIREX.Modal.Structs;

namespace ModalAnalysis
{
	/// <summary>
	/// Generates derived measurements at once: every checked measurement over the chosen
	/// denominator. OK adds to the project each pair it does not hold yet (a measurement over
	/// itself is passed over).
	/// </summary>
	public class DerivedMeasGeneatorDlg : Form
	{
		private ModalProjectStruct _project;

		private Label labelDenominator;
		private ComboBox comboDenominator;
		private Label labelNumerators;
		private CheckedListBox listNumerators;
		private Button buttonOK;
		private Button buttonCancel;

		public DerivedMeasGeneatorDlg()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The denominator starts at the stimulus location's first measurement, and every response
		/// location's measurement is checked.
		/// </summary>
		public void Populate(ModalProjectStruct project)
		{
			_project = project;

			listNumerators.Items.Clear();
			foreach (MeasurementStruct m in project.GetMeasurements())
			{
				MeasurementLocationStruct loc = project.FindMeasurementLocation(m.ParentId);
				listNumerators.Items.Add(m, loc != null && loc.ItemType == ItemType.MeasurementLocation);
			}

			AddDerivedMeasDlg.PopulateDenominator(project, comboDenominator);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			MeasurementStruct denominator = comboDenominator.SelectedItem as MeasurementStruct;
			if (denominator == null)
				return;

			foreach (MeasurementStruct numerator in listNumerators.CheckedItems.Cast<MeasurementStruct>())
			{
				if (numerator.Id == denominator.Id)
					continue;
				if (_project.GetDerivedMeasurements().Any(dm => dm.Numerator.Id == numerator.Id && dm.Denominator.Id == denominator.Id))
					continue;

				_project.AddDerivedMeasurement(new DerivedMeasurement(Guid.NewGuid().ToString(), numerator.Name + "/" + denominator.Name, numerator, denominator));
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelDenominator = new System.Windows.Forms.Label();
			this.comboDenominator = new System.Windows.Forms.ComboBox();
			this.labelNumerators = new System.Windows.Forms.Label();
			this.listNumerators = new System.Windows.Forms.CheckedListBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelDenominator
			// 
			this.labelDenominator.AutoSize = true;
			this.labelDenominator.Location = new System.Drawing.Point(12, 15);
			this.labelDenominator.Name = "labelDenominator";
			this.labelDenominator.Text = "Denominator (reference)";
			// 
			// comboDenominator
			// 
			this.comboDenominator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboDenominator.Location = new System.Drawing.Point(150, 12);
			this.comboDenominator.Name = "comboDenominator";
			this.comboDenominator.Size = new System.Drawing.Size(160, 21);
			this.comboDenominator.TabIndex = 0;
			// 
			// labelNumerators
			// 
			this.labelNumerators.AutoSize = true;
			this.labelNumerators.Location = new System.Drawing.Point(12, 45);
			this.labelNumerators.Name = "labelNumerators";
			this.labelNumerators.Text = "Numerators (responses)";
			// 
			// listNumerators
			// 
			this.listNumerators.CheckOnClick = true;
			this.listNumerators.Location = new System.Drawing.Point(150, 42);
			this.listNumerators.Name = "listNumerators";
			this.listNumerators.Size = new System.Drawing.Size(160, 139);
			this.listNumerators.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(154, 192);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(235, 192);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// DerivedMeasGeneatorDlg
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(324, 227);
			this.Controls.Add(this.labelDenominator);
			this.Controls.Add(this.comboDenominator);
			this.Controls.Add(this.labelNumerators);
			this.Controls.Add(this.listNumerators);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DerivedMeasGeneatorDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Generate Derived Measurements";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
