/*
 * Edits display preferences held in a shared AppSettingsModal: unit system, amplitude units for
 * displacement and acceleration in waveform and spectrum views, peak/RMS unit modes and plot
 * toggles. The constructor loads each control from the settings object. The FormClosing handler
 * writes every control back only when the dialog closes with OK, and it records whether any value
 * differed. Callers show the dialog, then ask UnitPreferencesChanged whether anything needs
 * redrawing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;

namespace ModalAnalysis
{
	/// <summary>
	/// Modal options dialog whose OK and Cancel buttons set DialogResult, which decides in
	/// FormClosing whether edits are applied.
	/// </summary>
	public class UnitPrefernceDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// The caller's settings object is held and changed in place, so accepted edits take effect
		/// without a separate copy step.
		/// </summary>
		private AppSettingsModal _asm;
		/// <summary>
		/// Becomes true if any accepted value differs from its stored value. It stays false on
		/// Cancel.
		/// </summary>
		private bool _changed;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelUnitSystem;
		private System.Windows.Forms.ComboBox comboBoxUnitSystem;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label labelDispSensor;
		private System.Windows.Forms.Label labelAccelSensor;
		private System.Windows.Forms.ComboBox comboBoxDispWfrm;
		private System.Windows.Forms.ComboBox comboBoxDispSpec;
		private System.Windows.Forms.ComboBox comboBoxAccelWfrm;
		private System.Windows.Forms.ComboBox comboBoxAccelSpec;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox comboBoxUnitModeDisp;
		private System.Windows.Forms.ComboBox comboBoxUnitModeVel;
		private System.Windows.Forms.ComboBox comboBoxUnitModeAccel;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox checkBoxDecibelFreqPlots;
		private System.Windows.Forms.CheckBox checkBoxUnwrapPhase;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckBox checkBoxAcqLiveFrames;

		/// <summary>
		/// isFastec hides the live-acquisition option. Every other control is filled from asm.
		/// </summary>
		public UnitPrefernceDlg(AppSettingsModal asm, bool isFastec)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_asm = asm;

			// Items are the enum values themselves, so FormClosing can cast SelectedItem straight
			// back to the enum type.
			this.comboBoxUnitSystem.Items.Add(enUnitSystem.US);
			this.comboBoxUnitSystem.Items.Add(enUnitSystem.SI);
			this.comboBoxUnitSystem.SelectedItem = _asm.UnitSystem;

			this.comboBoxDispWfrm.Items.Add(enAmplitudeUnits.English);
			this.comboBoxDispWfrm.Items.Add(enAmplitudeUnits.Metric);
			this.comboBoxDispWfrm.Items.Add(enAmplitudeUnits.Microns);
			this.comboBoxDispWfrm.SelectedItem = _asm.UnitsDispWaveform;

			this.comboBoxDispSpec.Items.Add(enAmplitudeUnits.English);
			this.comboBoxDispSpec.Items.Add(enAmplitudeUnits.Metric);
			this.comboBoxDispSpec.Items.Add(enAmplitudeUnits.Microns);
			this.comboBoxDispSpec.SelectedItem = _asm.UnitsDispSpectrum;

			this.comboBoxAccelWfrm.Items.Add(enAmplitudeUnits.English);
			this.comboBoxAccelWfrm.Items.Add(enAmplitudeUnits.Metric);
			this.comboBoxAccelWfrm.Items.Add(enAmplitudeUnits.Microns);
			this.comboBoxAccelWfrm.SelectedItem = _asm.UnitsAccelWaveform;

			this.comboBoxAccelSpec.Items.Add(enAmplitudeUnits.English);
			this.comboBoxAccelSpec.Items.Add(enAmplitudeUnits.Metric);
			this.comboBoxAccelSpec.Items.Add(enAmplitudeUnits.Microns);
			this.comboBoxAccelSpec.SelectedItem = _asm.UnitsAccelSpectrum;

			comboBoxUnitModeDisp.Items.Add(enUnitMode.Peak);
			comboBoxUnitModeDisp.Items.Add(enUnitMode.Peak2Peak);
			comboBoxUnitModeDisp.Items.Add(enUnitMode.RMS);
			comboBoxUnitModeDisp.SelectedItem = _asm.UnitModeDisplacement;
			comboBoxUnitModeVel.Items.Add(enUnitMode.Peak);
			comboBoxUnitModeVel.Items.Add(enUnitMode.Peak2Peak);
			comboBoxUnitModeVel.Items.Add(enUnitMode.RMS);
			comboBoxUnitModeVel.SelectedItem = _asm.UnitModeVelocity;
			comboBoxUnitModeAccel.Items.Add(enUnitMode.Peak);
			comboBoxUnitModeAccel.Items.Add(enUnitMode.Peak2Peak);
			comboBoxUnitModeAccel.Items.Add(enUnitMode.RMS);
			comboBoxUnitModeAccel.SelectedItem = _asm.UnitModeAcceleration;

			checkBoxDecibelFreqPlots.Checked = _asm.ShowFreqPlotsInDb;
			checkBoxUnwrapPhase.Checked = _asm.UnwrapPhasePlots;
			checkBoxAcqLiveFrames.Checked = _asm.ShowAcquisitionLiveFrames;
			// When hidden, the checkbox keeps the value loaded from settings, so writing it back
			// on OK changes nothing.
			checkBoxAcqLiveFrames.Visible = !isFastec;

			_changed = false;
		}

		/// <summary>
		/// Runs only for OK. Each setting is compared before it is assigned; reversing that order
		/// would always compare equal and leave _changed false. The || short-circuits later
		/// comparisons once a change is found, but every assignment still runs. For example,
		/// switching US to SI sets _changed at the first pair, and the remaining fields are still
		/// copied.
		/// </summary>
		private void UnitPreferencesDlg_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK)
			{
				_changed = _changed || (_asm.UnitSystem != (enUnitSystem)comboBoxUnitSystem.SelectedItem);
				_asm.UnitSystem = (enUnitSystem)comboBoxUnitSystem.SelectedItem;
				_changed = _changed || (_asm.UnitsDispWaveform != (enAmplitudeUnits)comboBoxDispWfrm.SelectedItem);
				_asm.UnitsDispWaveform = (enAmplitudeUnits)comboBoxDispWfrm.SelectedItem;
				_changed = _changed || (_asm.UnitsAccelWaveform != (enAmplitudeUnits)comboBoxAccelWfrm.SelectedItem);
				_asm.UnitsAccelWaveform = (enAmplitudeUnits)comboBoxAccelWfrm.SelectedItem;
				_changed = _changed || (_asm.UnitsDispSpectrum != (enAmplitudeUnits)comboBoxDispSpec.SelectedItem);
				_asm.UnitsDispSpectrum = (enAmplitudeUnits)comboBoxDispSpec.SelectedItem;
				_changed = _changed || (_asm.UnitsAccelSpectrum != (enAmplitudeUnits)comboBoxAccelSpec.SelectedItem);
				_asm.UnitsAccelSpectrum = (enAmplitudeUnits)comboBoxAccelSpec.SelectedItem;

				_changed = _changed || (_asm.UnitModeDisplacement != (enUnitMode)comboBoxUnitModeDisp.SelectedItem);
				_asm.UnitModeDisplacement = (enUnitMode)comboBoxUnitModeDisp.SelectedItem;
				_changed = _changed || (_asm.UnitModeVelocity != (enUnitMode)comboBoxUnitModeVel.SelectedItem);
				_asm.UnitModeVelocity = (enUnitMode)comboBoxUnitModeVel.SelectedItem;
				_changed = _changed || (_asm.UnitModeAcceleration != (enUnitMode)comboBoxUnitModeAccel.SelectedItem);
				_asm.UnitModeAcceleration = (enUnitMode)comboBoxUnitModeAccel.SelectedItem;

				_changed = _changed || (_asm.ShowFreqPlotsInDb != checkBoxDecibelFreqPlots.Checked);
				_asm.ShowFreqPlotsInDb = checkBoxDecibelFreqPlots.Checked;
				_changed = _changed || (_asm.UnwrapPhasePlots != checkBoxUnwrapPhase.Checked);
				_asm.UnwrapPhasePlots = checkBoxUnwrapPhase.Checked;
				_changed = _changed || (_asm.ShowAcquisitionLiveFrames != checkBoxAcqLiveFrames.Checked);
				_asm.ShowAcquisitionLiveFrames = checkBoxAcqLiveFrames.Checked;
			}
		}

		/// <summary>
		/// Meaningful after the dialog has closed. It returns false after Cancel or an OK with no
		/// edits.
		/// </summary>
		public bool UnitPreferencesChanged()
		{
			return (_changed);
		}

		/// <summary>
		/// use when combobox DrawMode is set to OwnerName to get a colored drowndown combobox
		/// </summary>
		private void comboBoxDropDownList_Draw(object sender, DrawItemEventArgs e)
		{
			// Shared DrawItem handler for every combo box.
			ComboBox cbo = (ComboBox)sender;

			if (cbo == null)
				return;

			// Drawing one of the items?
			int index = (e.Index >= 0) ? e.Index : -1;

			// Draw the background of the ListBox control for each item.
			Brush myBrush = (e.State & DrawItemState.Selected) > 0 ? SystemBrushes.ButtonHighlight : new SolidBrush(cbo.ForeColor);

			// Draw the background of the ListBox control for each item.
			e.DrawBackground();

			// Index -1 means there is no item to draw, so only the background and focus rectangle
			// are painted. A selected item uses the highlight brush, and other items use the
			// combo's ForeColor.
			if (index != -1)
				e.Graphics.DrawString(cbo.Items[index].ToString(), e.Font,
				   myBrush, e.Bounds, StringFormat.GenericDefault);

			e.DrawFocusRectangle();
		}

		/// <summary>
		/// 	Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The components container is only disposed on explicit disposal, not from a
			// finalizer.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Attaches comboBoxDropDownList_Draw to all eight combo boxes and the closing handler to
		/// the form. The OK and Cancel DialogResult values set here are what FormClosing tests.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelUnitSystem = new System.Windows.Forms.Label();
			this.comboBoxUnitSystem = new System.Windows.Forms.ComboBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.labelDispSensor = new System.Windows.Forms.Label();
			this.labelAccelSensor = new System.Windows.Forms.Label();
			this.comboBoxDispWfrm = new System.Windows.Forms.ComboBox();
			this.comboBoxDispSpec = new System.Windows.Forms.ComboBox();
			this.comboBoxAccelWfrm = new System.Windows.Forms.ComboBox();
			this.comboBoxAccelSpec = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxUnitModeDisp = new System.Windows.Forms.ComboBox();
			this.comboBoxUnitModeVel = new System.Windows.Forms.ComboBox();
			this.comboBoxUnitModeAccel = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.checkBoxDecibelFreqPlots = new System.Windows.Forms.CheckBox();
			this.checkBoxUnwrapPhase = new System.Windows.Forms.CheckBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.checkBoxAcqLiveFrames = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// labelUnitSystem
			// 
			this.labelUnitSystem.AutoSize = true;
			this.labelUnitSystem.Location = new System.Drawing.Point(18, 21);
			this.labelUnitSystem.Name = "labelUnitSystem";
			this.labelUnitSystem.Size = new System.Drawing.Size(66, 13);
			this.labelUnitSystem.TabIndex = 0;
			this.labelUnitSystem.Text = "Unit System:";
			// 
			// comboBoxUnitSystem
			// 
			this.comboBoxUnitSystem.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxUnitSystem.FormattingEnabled = true;
			this.comboBoxUnitSystem.Location = new System.Drawing.Point(153, 18);
			this.comboBoxUnitSystem.Name = "comboBoxUnitSystem";
			this.comboBoxUnitSystem.Size = new System.Drawing.Size(97, 21);
			this.comboBoxUnitSystem.TabIndex = 1;
			this.comboBoxUnitSystem.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(280, 319);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(199, 319);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 5;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = false;
			// 
			// labelDispSensor
			// 
			this.labelDispSensor.AutoSize = true;
			this.labelDispSensor.Location = new System.Drawing.Point(29, 82);
			this.labelDispSensor.Name = "labelDispSensor";
			this.labelDispSensor.Size = new System.Drawing.Size(110, 13);
			this.labelDispSensor.TabIndex = 6;
			this.labelDispSensor.Text = "Displacement Sensor:";
			// 
			// labelAccelSensor
			// 
			this.labelAccelSensor.AutoSize = true;
			this.labelAccelSensor.Location = new System.Drawing.Point(29, 109);
			this.labelAccelSensor.Name = "labelAccelSensor";
			this.labelAccelSensor.Size = new System.Drawing.Size(105, 13);
			this.labelAccelSensor.TabIndex = 7;
			this.labelAccelSensor.Text = "Acceleration Sensor:";
			// 
			// comboBoxDispWfrm
			// 
			this.comboBoxDispWfrm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDispWfrm.FormattingEnabled = true;
			this.comboBoxDispWfrm.Location = new System.Drawing.Point(153, 79);
			this.comboBoxDispWfrm.Name = "comboBoxDispWfrm";
			this.comboBoxDispWfrm.Size = new System.Drawing.Size(97, 21);
			this.comboBoxDispWfrm.TabIndex = 8;
			this.comboBoxDispWfrm.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
			// 
			// comboBoxDispSpec
			// 
			this.comboBoxDispSpec.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDispSpec.FormattingEnabled = true;
			this.comboBoxDispSpec.Location = new System.Drawing.Point(256, 79);
			this.comboBoxDispSpec.Name = "comboBoxDispSpec";
			this.comboBoxDispSpec.Size = new System.Drawing.Size(97, 21);
			this.comboBoxDispSpec.TabIndex = 9;
			this.comboBoxDispSpec.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
			// 
			// comboBoxAccelWfrm
			// 
			this.comboBoxAccelWfrm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAccelWfrm.FormattingEnabled = true;
			this.comboBoxAccelWfrm.Location = new System.Drawing.Point(153, 106);
			this.comboBoxAccelWfrm.Name = "comboBoxAccelWfrm";
			this.comboBoxAccelWfrm.Size = new System.Drawing.Size(97, 21);
			this.comboBoxAccelWfrm.TabIndex = 10;
			this.comboBoxAccelWfrm.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
			// 
			// comboBoxAccelSpec
			// 
			this.comboBoxAccelSpec.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAccelSpec.FormattingEnabled = true;
			this.comboBoxAccelSpec.Location = new System.Drawing.Point(256, 106);
			this.comboBoxAccelSpec.Name = "comboBoxAccelSpec";
			this.comboBoxAccelSpec.Size = new System.Drawing.Size(97, 21);
			this.comboBoxAccelSpec.TabIndex = 11;
			this.comboBoxAccelSpec.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(171, 59);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 13);
			this.label1.TabIndex = 12;
			this.label1.Text = "Waveform";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(266, 59);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(77, 13);
			this.label2.TabIndex = 13;
			this.label2.Text = "Spectrum/FRF";
			// 
			// comboBoxUnitModeDisp
			// 
			this.comboBoxUnitModeDisp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxUnitModeDisp.FormattingEnabled = true;
			this.comboBoxUnitModeDisp.Location = new System.Drawing.Point(153, 159);
			this.comboBoxUnitModeDisp.Name = "comboBoxUnitModeDisp";
			this.comboBoxUnitModeDisp.Size = new System.Drawing.Size(97, 21);
			this.comboBoxUnitModeDisp.TabIndex = 14;
			this.comboBoxUnitModeDisp.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
			// 
			// comboBoxUnitModeVel
			// 
			this.comboBoxUnitModeVel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxUnitModeVel.FormattingEnabled = true;
			this.comboBoxUnitModeVel.Location = new System.Drawing.Point(153, 186);
			this.comboBoxUnitModeVel.Name = "comboBoxUnitModeVel";
			this.comboBoxUnitModeVel.Size = new System.Drawing.Size(97, 21);
			this.comboBoxUnitModeVel.TabIndex = 15;
			this.comboBoxUnitModeVel.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
			// 
			// comboBoxUnitModeAccel
			// 
			this.comboBoxUnitModeAccel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxUnitModeAccel.FormattingEnabled = true;
			this.comboBoxUnitModeAccel.Location = new System.Drawing.Point(153, 213);
			this.comboBoxUnitModeAccel.Name = "comboBoxUnitModeAccel";
			this.comboBoxUnitModeAccel.Size = new System.Drawing.Size(97, 21);
			this.comboBoxUnitModeAccel.TabIndex = 16;
			this.comboBoxUnitModeAccel.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(29, 162);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(74, 13);
			this.label3.TabIndex = 17;
			this.label3.Text = "Displacement:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(29, 189);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(47, 13);
			this.label4.TabIndex = 18;
			this.label4.Text = "Velocity:";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(29, 216);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(69, 13);
			this.label5.TabIndex = 19;
			this.label5.Text = "Acceleration:";
			// 
			// checkBoxDecibelFreqPlots
			// 
			this.checkBoxDecibelFreqPlots.AutoSize = true;
			this.checkBoxDecibelFreqPlots.Location = new System.Drawing.Point(19, 251);
			this.checkBoxDecibelFreqPlots.Name = "checkBoxDecibelFreqPlots";
			this.checkBoxDecibelFreqPlots.Size = new System.Drawing.Size(150, 17);
			this.checkBoxDecibelFreqPlots.TabIndex = 20;
			this.checkBoxDecibelFreqPlots.Text = "Spectrum/FRF Plots In dB";
			this.checkBoxDecibelFreqPlots.UseVisualStyleBackColor = true;
			// 
			// checkBoxUnwrapPhase
			// 
			this.checkBoxUnwrapPhase.AutoSize = true;
			this.checkBoxUnwrapPhase.Location = new System.Drawing.Point(19, 275);
			this.checkBoxUnwrapPhase.Name = "checkBoxUnwrapPhase";
			this.checkBoxUnwrapPhase.Size = new System.Drawing.Size(122, 17);
			this.checkBoxUnwrapPhase.TabIndex = 21;
			this.checkBoxUnwrapPhase.Text = "Unwrap Phase Plots";
			this.checkBoxUnwrapPhase.UseVisualStyleBackColor = true;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(18, 59);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(77, 13);
			this.label6.TabIndex = 22;
			this.label6.Text = "Display Units...";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(18, 139);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(70, 13);
			this.label7.TabIndex = 23;
			this.label7.Text = "Unit Modes...";
			// 
			// checkBoxAcqLiveFrames
			// 
			this.checkBoxAcqLiveFrames.AutoSize = true;
			this.checkBoxAcqLiveFrames.Location = new System.Drawing.Point(216, 275);
			this.checkBoxAcqLiveFrames.Name = "checkBoxAcqLiveFrames";
			this.checkBoxAcqLiveFrames.Size = new System.Drawing.Size(137, 17);
			this.checkBoxAcqLiveFrames.TabIndex = 24;
			this.checkBoxAcqLiveFrames.Text = "Acquisition Live Display";
			this.checkBoxAcqLiveFrames.UseVisualStyleBackColor = true;
			// 
			// UnitPrefernceDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(369, 354);
			this.Controls.Add(this.checkBoxAcqLiveFrames);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.checkBoxUnwrapPhase);
			this.Controls.Add(this.checkBoxDecibelFreqPlots);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.comboBoxUnitModeAccel);
			this.Controls.Add(this.comboBoxUnitModeVel);
			this.Controls.Add(this.comboBoxUnitModeDisp);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBoxAccelSpec);
			this.Controls.Add(this.comboBoxAccelWfrm);
			this.Controls.Add(this.comboBoxDispSpec);
			this.Controls.Add(this.comboBoxDispWfrm);
			this.Controls.Add(this.labelAccelSensor);
			this.Controls.Add(this.labelDispSensor);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.comboBoxUnitSystem);
			this.Controls.Add(this.labelUnitSystem);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "UnitPrefernceDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Display Options";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UnitPreferencesDlg_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
