using System;
using System.Drawing;
using System.Windows.Forms;

using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
	/// <summary>
	/// Asks for a mode shape by hand: the band of frequencies a recording filtered at it passes.
	/// OK is refused, and the dialog stays open, for an empty band or one outside 0 Hz to the
	/// project's Fmax; an accepted band becomes a user-defined mode shape of the project, centred
	/// in the band.
	/// </summary>
	public class AddModeShapeDlg : Form
	{
		private ModalProjectStruct _project;
		private ModeShape _specified;

		private FloatTextBox _minTextBox;
		private FloatTextBox _maxTextBox;

		private Label labelMin;
		private Label labelMax;
		private Label labelRange;
		private Button buttonOK;
		private Button buttonCancel;

		public AddModeShapeDlg()
		{
			InitializeComponent();

			// The numeric boxes are made here, beside the designer's labels.
			_minTextBox = new FloatTextBox { Name = "textBoxMin", Location = new Point(182, 12), Size = new Size(75, 25), TabIndex = 0, TextAlign = HorizontalAlignment.Right, AllowNegative = false };
			_maxTextBox = new FloatTextBox { Name = "textBoxMax", Location = new Point(182, 42), Size = new Size(75, 25), TabIndex = 1, TextAlign = HorizontalAlignment.Right, AllowNegative = false };
			Controls.Add(_minTextBox);
			Controls.Add(_maxTextBox);
		}

		public void Populate(ModalProjectStruct project)
		{
			_project = project;
			_specified = null;
			labelRange.Text = string.Format("The band must lie between 0 and {0:0.00} Hz.", project.ActualFmax);
		}

		/// <summary>
		/// The mode shape that OK added to the project, or null.
		/// </summary>
		public ModeShape GetSpecifiedModeShape()
		{
			return _specified;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			double min = _minTextBox.Value;
			double max = _maxTextBox.Value;

			if (max <= min)
			{
				MessageBox.Show(this, "The maximum frequency must be above the minimum frequency.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			if (min <= 0 || max > _project.ActualFmax)
			{
				MessageBox.Show(this, labelRange.Text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			_specified = new ModeShape((min + max) / 2.0, 0.0, min, max, ModeShapeSource.UserDefined);
			_project.ModeShapes.Add(_specified);
			DialogResult = DialogResult.OK;
			Close();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelMin = new System.Windows.Forms.Label();
			this.labelMax = new System.Windows.Forms.Label();
			this.labelRange = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelMin
			// 
			this.labelMin.AutoSize = true;
			this.labelMin.Location = new System.Drawing.Point(12, 15);
			this.labelMin.Name = "labelMin";
			this.labelMin.Text = "Minimum Frequency (Hz):";
			// 
			// labelMax
			// 
			this.labelMax.AutoSize = true;
			this.labelMax.Location = new System.Drawing.Point(12, 45);
			this.labelMax.Name = "labelMax";
			this.labelMax.Text = "Maximum Frequency (Hz):";
			// 
			// labelRange
			// 
			this.labelRange.AutoSize = true;
			this.labelRange.Location = new System.Drawing.Point(12, 75);
			this.labelRange.Name = "labelRange";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(101, 100);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(182, 100);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// AddModeShapeDlg
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(270, 135);
			this.Controls.Add(this.labelMin);
			this.Controls.Add(this.labelMax);
			this.Controls.Add(this.labelRange);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddModeShapeDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Mode Shape";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
