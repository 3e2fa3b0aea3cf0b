using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ImageAccess;
using LorraRex;
using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
	/// <summary>
	/// Asks how the recordings pane exports its video: the file, the video's size and bit rate,
	/// the ROIs drawn into it and whether the measurement data is embedded. The region exported is
	/// the one the export was prepared with (the part of the image in view).
	/// </summary>
	public class ExportSpecification : Form
	{
		private readonly ExportVideo _ev;
		private QUAVIREX_log _logger;
		private Rectangle _region;

		private Label labelFile;
		private TextBox textBoxFile;
		private Label labelDuration;
		private Label labelSize;
		private ComboBox comboSize;
		private Label labelBitrate;
		private ComboBox comboBitrate;
		private CheckBox checkBoxEmbedData;
		private Label labelRois;
		private CheckedListBox listRois;
		private Button buttonOK;
		private Button buttonCancel;

		public ExportSpecification(ExportVideo ev, QUAVIREX_log logger)
		{
			InitializeComponent();

			_ev = ev;
			_logger = logger;

			comboSize.Items.AddRange(new object[] { enExportVideoSize.FHD, enExportVideoSize.HD, enExportVideoSize.SD });
			comboSize.SelectedItem = enExportVideoSize.HD;
			comboBitrate.Items.AddRange(new object[] { enExportVideoBitrate.High, enExportVideoBitrate.Med, enExportVideoBitrate.Low });
			comboBitrate.SelectedItem = enExportVideoBitrate.High;
		}

		/// <summary>
		/// The file proposed, the ROIs offered (all checked), the longest video the export span
		/// gives at its playback rate; measurement data can be embedded only while the
		/// measurement locations are shown.
		/// </summary>
		public void SetProperties(string filename, uint startFrame, AppSettingsModal settings, List<Roi> rois, double maxDuration,
			bool measLocsActive, RecordingProperties recProps)
		{
			textBoxFile.Text = filename;
			labelDuration.Text = string.Format("Duration: {0:0.00} s from frame {1}", maxDuration, startFrame);
			_region = _ev.ExportRegion;

			listRois.Items.Clear();
			foreach (Roi roi in rois ?? new List<Roi>())
				listRois.Items.Add(roi, true);

			checkBoxEmbedData.Enabled = measLocsActive;
			checkBoxEmbedData.Checked = measLocsActive;
		}

		public void GetResults(out string filename, out bool embedData, out enExportVideoSize resType, out enExportVideoBitrate vbType,
			out List<Roi> roiSelected, out Rectangle rcCustomCrop)
		{
			filename = textBoxFile.Text;
			embedData = checkBoxEmbedData.Enabled && checkBoxEmbedData.Checked;
			resType = (enExportVideoSize)comboSize.SelectedItem;
			vbType = (enExportVideoBitrate)comboBitrate.SelectedItem;
			roiSelected = listRois.CheckedItems.Cast<Roi>().ToList();
			rcCustomCrop = _region;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrWhiteSpace(textBoxFile.Text))
				return;

			DialogResult = DialogResult.OK;
			Close();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.labelFile = new System.Windows.Forms.Label();
			this.textBoxFile = new System.Windows.Forms.TextBox();
			this.labelDuration = new System.Windows.Forms.Label();
			this.labelSize = new System.Windows.Forms.Label();
			this.comboSize = new System.Windows.Forms.ComboBox();
			this.labelBitrate = new System.Windows.Forms.Label();
			this.comboBitrate = new System.Windows.Forms.ComboBox();
			this.checkBoxEmbedData = new System.Windows.Forms.CheckBox();
			this.labelRois = new System.Windows.Forms.Label();
			this.listRois = new System.Windows.Forms.CheckedListBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelFile
			// 
			this.labelFile.AutoSize = true;
			this.labelFile.Location = new System.Drawing.Point(12, 15);
			this.labelFile.Name = "labelFile";
			this.labelFile.Text = "File";
			// 
			// textBoxFile
			// 
			this.textBoxFile.Location = new System.Drawing.Point(90, 12);
			this.textBoxFile.Name = "textBoxFile";
			this.textBoxFile.Size = new System.Drawing.Size(330, 20);
			this.textBoxFile.TabIndex = 0;
			// 
			// labelDuration
			// 
			this.labelDuration.AutoSize = true;
			this.labelDuration.Location = new System.Drawing.Point(90, 38);
			this.labelDuration.Name = "labelDuration";
			// 
			// labelSize
			// 
			this.labelSize.AutoSize = true;
			this.labelSize.Location = new System.Drawing.Point(12, 65);
			this.labelSize.Name = "labelSize";
			this.labelSize.Text = "Video Size";
			// 
			// comboSize
			// 
			this.comboSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboSize.Location = new System.Drawing.Point(90, 62);
			this.comboSize.Name = "comboSize";
			this.comboSize.Size = new System.Drawing.Size(100, 21);
			this.comboSize.TabIndex = 1;
			// 
			// labelBitrate
			// 
			this.labelBitrate.AutoSize = true;
			this.labelBitrate.Location = new System.Drawing.Point(220, 65);
			this.labelBitrate.Name = "labelBitrate";
			this.labelBitrate.Text = "Quality";
			// 
			// comboBitrate
			// 
			this.comboBitrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBitrate.Location = new System.Drawing.Point(290, 62);
			this.comboBitrate.Name = "comboBitrate";
			this.comboBitrate.Size = new System.Drawing.Size(100, 21);
			this.comboBitrate.TabIndex = 2;
			// 
			// checkBoxEmbedData
			// 
			this.checkBoxEmbedData.AutoSize = true;
			this.checkBoxEmbedData.Location = new System.Drawing.Point(90, 92);
			this.checkBoxEmbedData.Name = "checkBoxEmbedData";
			this.checkBoxEmbedData.TabIndex = 3;
			this.checkBoxEmbedData.Text = "Embed measurement data";
			// 
			// labelRois
			// 
			this.labelRois.AutoSize = true;
			this.labelRois.Location = new System.Drawing.Point(12, 120);
			this.labelRois.Name = "labelRois";
			this.labelRois.Text = "ROIs";
			// 
			// listRois
			// 
			this.listRois.CheckOnClick = true;
			this.listRois.DisplayMember = "Name";
			this.listRois.Location = new System.Drawing.Point(90, 120);
			this.listRois.Name = "listRois";
			this.listRois.Size = new System.Drawing.Size(330, 94);
			this.listRois.TabIndex = 4;
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(264, 225);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 5;
			this.buttonOK.Text = "Export";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(345, 225);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "Cancel";
			// 
			// ExportSpecification
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(434, 260);
			this.Controls.Add(this.labelFile);
			this.Controls.Add(this.textBoxFile);
			this.Controls.Add(this.labelDuration);
			this.Controls.Add(this.labelSize);
			this.Controls.Add(this.comboSize);
			this.Controls.Add(this.labelBitrate);
			this.Controls.Add(this.comboBitrate);
			this.Controls.Add(this.checkBoxEmbedData);
			this.Controls.Add(this.labelRois);
			this.Controls.Add(this.listRois);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportSpecification";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Export Video";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
