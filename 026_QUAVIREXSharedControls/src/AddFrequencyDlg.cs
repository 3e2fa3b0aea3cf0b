/*
 * Modal dialog that asks for one frequency to add to a list of frequencies of interest. The
 * constructor builds either the standard or the touch layout, then adds the numeric text box in
 * code and sets the unit label. When the user accepts, the closing handler converts the entry to
 * Hz and checks it against the spectrum resolution, the maximum frequency and the existing
 * entries, keeping the dialog open if any check fails. After an OK result the caller reads the
 * value in Hz through GetRequestedFrequency.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Hierarchy;
using ImageAccess;
using QUAVIREX.Common;
using LorraRex;


namespace QUAVIREX.Shared.Controls
{
	public class AddFrequencyDlg : System.Windows.Forms.Form
	{
		#region CLASS_DATA_MEMBERS...

		/// <summary>
		/// Created in the constructor rather than in the layout methods, so its size and position
		/// are set there for each layout.
		/// </summary>
		private FloatTextBox _freqTextBox;

		//---------

		private float _deltaFreq;

		private float _fmax;

		/// <summary>
		/// Held in Hz and written only when the dialog is closed with OK, even if that close is
		/// then refused.
		/// </summary>
		private float _requestedFreq;

		/// <summary>
		/// The caller's list object is kept by reference and only read, by BaseFreq, in the closing
		/// handler.
		/// </summary>
		private List<TopFreqContainer> _currentFreqs;

		private const string ADD_TEXT = "Frequency to Add";

		/// <summary>
		/// Decides both the label text and whether the typed value is divided by 60 before the
		/// checks.
		/// </summary>
		private enFreqUnits _freqUnits;

		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label labelFreqAdd;

		private System.Windows.Forms.Button buttonCancel;

		private System.Windows.Forms.Button buttonOK;
		#endregion CLASS_DATA_MEMBERS


		#region Constructor...
		//--------------------------------------------------------------------
		public AddFrequencyDlg(float deltaFreq, float fmax, List<TopFreqContainer> currentFreqs, enFreqUnits freqUnits, bool touchUIMode = false)
        {
			// This initialize will happen based on usage context.
			if (touchUIMode)
            {
				// Exactly one layout method runs, and each creates the label and buttons used
				// below, so this choice must come before labelFreqAdd is read.
				InitializeComponentTouchUI();
            }
			else
            {
				InitializeComponent();
			}

			_freqTextBox = new FloatTextBox();

			if (touchUIMode)
            {
				_freqTextBox.Font = new Font("Segoe UI", 14.25F);
            }

			_freqTextBox.Size = touchUIMode ? new Size(100, 33) : new Size(75, 25);

			// In touch mode the box sits 10 pixels right of the label, whose width grows with its
			// larger font; the standard layout uses a fixed position.
			_freqTextBox.Location = touchUIMode ? new Point(labelFreqAdd.Location.X + labelFreqAdd.Width + 10, 38) : new Point(182, 38);
			_freqTextBox.TabIndex = 0;
			_freqTextBox.TextAlign = HorizontalAlignment.Right;
			_freqTextBox.Value = 0.0F;
			_freqTextBox.AllowNegative = false;

			Controls.Add(_freqTextBox);

			_deltaFreq = deltaFreq;
			_fmax = fmax;
            
            _currentFreqs = currentFreqs;

			_freqUnits = freqUnits;
			// Both layouts start the label with Hz, so the text is replaced here to match the
			// chosen units.
			if (_freqUnits == enFreqUnits.Hz)
				labelFreqAdd.Text = ADD_TEXT + " (Hz):";
			else
                labelFreqAdd.Text = ADD_TEXT + " (CPM):";
		}
		#endregion Constructor


		// Instance methods:

		#region PUBLIC_METHODS...

		private void AddFrequencyDlg_FormClosing(object sender, FormClosingEventArgs e)
		{
			// This is to prevent this logic from being executed when the calling process is exiting.
			if (e.CloseReason == CloseReason.ApplicationExitCall)
				return;

			// Only an OK close is validated; Cancel or the window's close button leaves
			// _requestedFreq untouched.
			if (DialogResult == DialogResult.OK)
			{
				// Values in the other unit are divided by 60, so 600 entered becomes 10 Hz for
				// every check below and for the caller.
				if (_freqUnits == enFreqUnits.Hz)
					_requestedFreq = _freqTextBox.Value;
				else
					_requestedFreq = _freqTextBox.Value / 60;

				string caption = "Error";

				// Two error checks...
				if (_requestedFreq >= _fmax)
				{
					// Equality counts as out of range, so a value exactly at fmax is also refused.
					MessageBox.Show("Specified frequency must be less than fmax.  Please specify a different frequency.",
						caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Setting Cancel keeps the dialog open so the user can correct the entry.
					e.Cancel = true;
				}

				// The checks do not stop at the first failure, so one entry can raise several
				// messages before the close is cancelled; a value equal to the delta frequency is
				// refused too.
				if (_requestedFreq <= _deltaFreq)
				{
					MessageBox.Show("Specified frequency must be greater than spectrum delta frequency.",
						caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.Cancel = true;
				}

				// Duplicates are found by spectral bin rather than exact value: both frequencies
				// are divided by the delta frequency and rounded. With a delta of 0.5 Hz, an
				// existing 10.1 Hz (20.2 → 20) and a requested 9.9 Hz (19.8 → 20) share bin 20 and
				// count as the same. Math.Round rounds halves to even by default, so 10.25 Hz
				// gives 20.5 → 20.
				for (int i = 0; i < _currentFreqs.Count; i++)
				{
					if (Math.Round(_currentFreqs[i].BaseFreq / _deltaFreq) ==
						Math.Round(_requestedFreq / _deltaFreq))
					{
						MessageBox.Show("Specified frequency is already in the list.  " + 
							"Please specify a different frequency.",
							caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
						e.Cancel = true;
					}
				}
			}
		}

		/// <summary>
		/// Meaningful only after ShowDialog returned OK; it holds the value in Hz from the last OK
		/// attempt, or zero if none was made.
		/// </summary>
		public float GetRequestedFrequency()
		{
			return _requestedFreq;
		}

		#endregion PUBLIC_METHODS


		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelFreqAdd = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelFreqAdd
			// 
			this.labelFreqAdd.AutoSize = true;
			this.labelFreqAdd.Location = new System.Drawing.Point(21, 40);
			this.labelFreqAdd.Name = "labelFreqAdd";
			this.labelFreqAdd.Size = new System.Drawing.Size(116, 13);
			this.labelFreqAdd.TabIndex = 0;
			this.labelFreqAdd.Text = "Frequency to Add (Hz):";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(182, 91);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(101, 91);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = false;
			// 
			// AddFrequencyDlg
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(270, 123);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.labelFreqAdd);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AddFrequencyDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Frequency of Interest";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AddFrequencyDlg_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Same three controls as InitializeComponent with larger fonts, buttons and client area;
		/// it wires the same closing handler, so validation is identical in both layouts.
		/// </summary>
		private void InitializeComponentTouchUI()
		{
			this.labelFreqAdd = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelFreqAdd
			// 
			this.labelFreqAdd.AutoSize = true;
			this.labelFreqAdd.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelFreqAdd.Location = new System.Drawing.Point(21, 40);
			this.labelFreqAdd.Name = "labelFreqAdd";
			this.labelFreqAdd.Size = new System.Drawing.Size(203, 25);
			this.labelFreqAdd.TabIndex = 0;
			this.labelFreqAdd.Text = "Frequency to Add (Hz):";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonCancel.Location = new System.Drawing.Point(223, 149);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(149, 50);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonOK.Location = new System.Drawing.Point(68, 149);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(149, 50);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = false;
			// 
			// AddFrequencyDlg
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(384, 211);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.labelFreqAdd);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "AddFrequencyDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Frequency of Interest";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AddFrequencyDlg_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
