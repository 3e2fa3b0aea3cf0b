/*
 * Two WinForms pieces live here: a picture-box button that lets the user pick one of several modes
 * from a context menu, and a dialog that writes waveform data to a CSV file. The button keeps a
 * current mode index into parallel lists of images and descriptions. It redraws a composed image
 * whenever its mode or its hover state changes, and it reports each menu pick through a callback.
 * The dialog suggests a free file name in a per-user export folder under Documents. The actual
 * export runs while the form closes with OK, and any validation or write failure cancels the
 * close.
 */
namespace QUAVIREX.Shared.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Text;
	using System.Windows.Forms;
	using System.IO;
	using DevExpress.XtraEditors;

	public class DropDownButton : PictureBox
	{
		/// <summary>
		/// _imgIdx, _imgIdxHover, _descriptions and _imgIdxDropDown are parallel lists indexed by
		/// mode. The menu gets one item for each entry of _imgIdx, so the other lists need at least
		/// that many entries.
		/// </summary>
		List<enImageIndexSmall> _imgIdx;
		List<enImageIndexSmall> _imgIdxHover;
		List<string> _descriptions;
		List<enImageIndexExtraSmall> _imgIdxDropDown;
		ImageList _imageList_button;
		/// <summary>
		/// Only images 1 and 2 of this list are used: the drop arrow for the normal and the
		/// non-normal states.
		/// </summary>
		ImageList _imageList_aux;
		ImageList _imageList_items;

		/// <summary>
		/// Index into the parallel lists. It comes from defValue, SetMode or a menu pick, and it
		/// must stay below _imgIdx.Count.
		/// </summary>
		int _currentMode;
		/// <summary>
		/// Last state drawn by BuildButtonImage. Disable suppresses the hover redraws and the menu
		/// on left click.
		/// </summary>
		enEnableDisableButtonState _state;
		DropDownStateChanged _ddsc;
		ContextMenuStrip _ms;
		bool _touchUIMode;

		const int BUTTON_SIZE_X = 34;
		const int BUTTON_SIZE_Y = 26;

		const int BUTTON_SIZE_X_TOUCH = 70;
		const int BUTTON_SIZE_Y_TOUCH = 48;

		/// <summary>
		/// Public delegate field, invoked with the menu strip as sender each time the menu has
		/// opened.
		/// </summary>
		public DropDownButtonOpenedDelegate DropDownOpened;

		public DropDownButton(List<enImageIndexSmall> imgIdx, List<enImageIndexSmall> imgIdxHover, List<string> descriptions, List<enImageIndexExtraSmall> imgIdxDropDown, int defValue,
								ImageList imageList_button, ImageList imageList_items, ImageList imageList_aux, DropDownStateChanged ddsc, bool touchUIMode = false)
		{
			_imgIdx = imgIdx;
			_imgIdxHover = imgIdxHover;
			_descriptions = descriptions;
			_imgIdxDropDown = imgIdxDropDown;
			_imageList_button = imageList_button;
			_imageList_items = imageList_items;
			_imageList_aux = imageList_aux;

			_currentMode = defValue;
			_ddsc = ddsc;
			_touchUIMode = touchUIMode;

			MouseEnter += new EventHandler(button_MouseEnter);
			MouseLeave += new EventHandler(button_MouseLeave);

			_ms = new ContextMenuStrip();
			_ms.Opened += _ms_Opened;
			if (!touchUIMode)
			{
				this.Size = new Size(BUTTON_SIZE_X, BUTTON_SIZE_Y);
			}
			else
			{
				this.Size = new Size(BUTTON_SIZE_X_TOUCH, BUTTON_SIZE_Y_TOUCH);
				// In touch mode the menu font is 18 pixels, which gives larger menu items to match
				// the larger button.
				_ms.Font = new Font(new FontFamily("Segoe UI"), 18f, FontStyle.Regular, GraphicsUnit.Pixel);
			}

			this.Margin = new Padding(0, 1, 0, 1);

			// Drawing here needs _currentMode to be a valid index, so defValue must be in range.
			BuildButtonImage(enEnableDisableButtonState.Enable);
			Click += new EventHandler(DropDownButton_Click);

			for (int i = 0; i < _imgIdx.Count; ++i)
			{
				ToolStripMenuItem item = new ToolStripMenuItem(_descriptions[i], _imageList_items.Images[(int)(_imgIdxDropDown[i])]);
				// The Tag holds the mode index; the click handler and the checkmark logic both
				// read it back as an int.
				item.Tag = i;
				item.Click += new EventHandler(menuItem_Click);
				_ms.Items.Add(item);
			}
			// Assigning the strip here also makes a right click show the same menu, and that path
			// does not check the disabled state.
			ContextMenuStrip = _ms;

		}

		private void _ms_Opened(object sender, EventArgs e)
		{
			if (DropDownOpened != null)
				DropDownOpened(sender);
		}

		public void SetMode(int mode)
		{
			_currentMode = mode;
			BuildButtonImage(enEnableDisableButtonState.Enable);
		}

		public void SetImage(enEnableDisableButtonState state)
		{
			BuildButtonImage(state);
		}

		/// <summary>
		/// Composes the button bitmap at the fixed size. The mode image is drawn at (0,0) at its
		/// own size, and the arrow is drawn right after it at x = btn.Width. Example: in normal
		/// mode the bitmap is 34x26, so a 24-wide mode image plus a 10-wide arrow fill it exactly.
		/// Anything drawn past the bitmap edge is cut off.
		/// </summary>
		private void BuildButtonImage(enEnableDisableButtonState state)
		{
			_state = state;
			int butSizeX;
			int butSizeY;
			if (!_touchUIMode)
			{
				butSizeX = BUTTON_SIZE_X;
				butSizeY = BUTTON_SIZE_Y;
			}
			else
			{
				butSizeX = BUTTON_SIZE_X_TOUCH;
				butSizeY = BUTTON_SIZE_Y_TOUCH;
			}
			Bitmap newImage = new Bitmap(butSizeX, butSizeY);

			Bitmap btn;
			Bitmap drop;

			// Only Enable uses the normal images; EnableHover and Disable both draw the hover
			// image list and aux image 2.
			if (_state == enEnableDisableButtonState.Enable)
			{
				btn = _imageList_button.Images[(int)_imgIdx[_currentMode]] as Bitmap;
				drop = _imageList_aux.Images[1] as Bitmap;
			}
			else
			{
				btn = _imageList_button.Images[(int)_imgIdxHover[_currentMode]] as Bitmap;
				drop = _imageList_aux.Images[2] as Bitmap;
			}

			int btnX, btnY, dropX, dropY;
			const int offsetX = +0;
			const int offsetY = +0;
			btnX = btn.Width;
			btnY = btn.Height;
			dropX = drop.Width;
			dropY = drop.Height;

			using (Graphics gr = Graphics.FromImage(newImage))
			{
				gr.DrawImage(btn, 0, 0, btnX, btnY);
				gr.DrawImage(drop, btnX + offsetX, offsetY, dropX, dropY);
			}
			this.Image = newImage;
		}

		/// <summary>
		/// The sender is this button, so the cast always holds. Hover only swaps the image and
		/// never changes _currentMode.
		/// </summary>
		void button_MouseEnter(object sender, EventArgs e)
		{
			if (_state == enEnableDisableButtonState.Disable)
				return;
			((DropDownButton)sender).SetImage(enEnableDisableButtonState.EnableHover);
		}

		void button_MouseLeave(object sender, EventArgs e)
		{
			if (_state == enEnableDisableButtonState.Disable)
				return;
			((DropDownButton)sender).SetImage(enEnableDisableButtonState.Enable);
		}

		private void DropDownButton_Click(object sender, EventArgs e)
		{
			if (_state == enEnableDisableButtonState.Disable)
				return;

			// Marks only the item whose Tag equals the current mode. Every item is a
			// ToolStripMenuItem because the constructor adds only those.
			foreach (ToolStripMenuItem m in _ms.Items)
				m.Checked = ((int)m.Tag == _currentMode);

			BuildButtonImage(enEnableDisableButtonState.EnableHover);
			// Cursor.Position is in screen coordinates, which is what this Show overload takes, so
			// the menu opens at the pointer.
			_ms.Show(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
		}

		/// <summary>
		/// Even when the user picks the mode that is already current, the callback still runs.
		/// </summary>
		private void menuItem_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem item = sender as ToolStripMenuItem;
			if (item != null)
			{
				_currentMode = (int)item.Tag;
			}
			// Redraws as Enable so the hover look set on click is dropped once the menu closes.
			BuildButtonImage(enEnableDisableButtonState.Enable);
			_ddsc(_currentMode);
		}

	}


	/// <summary>
	/// The constructor fixes the suggested path. The dialog only reports the path back, through
	/// GetExportedFile, and does the writing itself in the closing handler.
	/// </summary>
	public class ExportWaveform : Form
	{
		string _exportFile;
		List<ExportContainer_Base> _listExportContainer_Waveform;
		string _baseFilename;
		AppSettingsShared _appSettingsShared;
		bool _touchMode;

		private System.ComponentModel.IContainer components;
		private Button buttonOK;
		private Button buttonCancel;
		private Label label1;
		private TextBox textNewName;
		private Button btnOptions;

		public ExportWaveform(string filename, List<ExportContainer_Base> listExportContainer_Waveform, AppSettingsShared appSettingsShared, bool touchUIMode)
		{
			_appSettingsShared = appSettingsShared;

			_touchMode = touchUIMode;
			// Both layouts create the same five controls and wire the same handlers, so the rest
			// of the class works the same in either mode.
			if (!_touchMode)
			{
				InitializeComponent();
			}
			else
			{
				InitializeComponentTouchUI();
			}
			_listExportContainer_Waveform = listExportContainer_Waveform;

			// Get suggested export filename.
			string suggestedName = System.IO.Path.Combine(System.Environment.ExpandEnvironmentVariables("%userprofile%"),
															"Documents", "QUAVIREX", "Export");
			// The folder is created up front, so the suggested path points into a folder that
			// already exists.
			if (!Directory.Exists(suggestedName))
			{
				Directory.CreateDirectory(suggestedName);
			}

			_baseFilename = filename;
			string pathAndFilenameBase = _baseFilename + "_Wfrm";
			pathAndFilenameBase = System.IO.Path.Combine(suggestedName, pathAndFilenameBase);
			string pathAndFilename = pathAndFilenameBase + ".csv";

			// Probes for the first name not yet on disk. Example: with base "Run", it tries
			// Run_Wfrm.csv, then Run_Wfrm_1.csv, Run_Wfrm_2.csv and so on.
			bool fileNotFound = false;
			int fileCounter = 1;
			while (!fileNotFound)
			{
				if (File.Exists(pathAndFilename))
				{
					pathAndFilename = pathAndFilenameBase + "_" + fileCounter.ToString() + ".csv";
					fileCounter++;
				}
				else
				{
					fileNotFound = true;
					_exportFile = pathAndFilename;
				}
			}

			// The user can edit this path; the closing handler reads it back.
			textNewName.Text = _exportFile;
		}

		private void ExportWaveform_FormClosing(object sender, FormClosingEventArgs e)
		{
			// An Application.Exit close skips the export entirely and is never cancelled.
			if (e.CloseReason == CloseReason.ApplicationExitCall)
			{
				return;
			}
			// Cancel or the close box leaves DialogResult other than OK, so nothing is written.
			if (DialogResult == DialogResult.OK)
			{
				string newFile = textNewName.Text;

				if (newFile.Length == 0)
				{
					MessageBox.Show("Filename cannot be empty", "Empty Filename", MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.Cancel = true;

					return;
				}
				if (!Directory.Exists(Path.GetDirectoryName(newFile)))
				{
					try
					{
						Directory.CreateDirectory(Path.GetDirectoryName(newFile));
					}
					catch (Exception)
					{
						MessageBox.Show("Directory does not exist and cannot be created.  Please specify a different location.", "Specified Location",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						e.Cancel = true;

						return;
					}
				}
				// From here on, _exportFile holds the typed path even if a later step cancels the
				// close.
				_exportFile = textNewName.Text;

				if (System.IO.File.Exists(_exportFile))
				{
					if (MessageBox.Show("File already exists.  Would you like to overwrite?", "File Exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					{
						e.Cancel = true;

						return;
					}
				}

				StringBuilder sb = new StringBuilder();

				// The longest series sets the number of data rows. Shorter series get empty cells
				// after their last sample.
				int max = 0;
				for (int i = 0; i < _listExportContainer_Waveform.Count; ++i)
				{
					// Every entry must be an ExportContainer_Waveform, because the cast result is
					// used without a null check.
					ExportContainer_Waveform ecw = _listExportContainer_Waveform[i] as ExportContainer_Waveform;
					if (ecw.AmplitudeData.Length > max)
						max = ecw.AmplitudeData.Length;
				}

				// The current culture's list separator is used. The numbers below also format with
				// the current culture, so cultures with a decimal comma get a different separator.
				string sep = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator;
				sb.AppendLine("Waveform Export");

				string plotnameLabel = string.Empty;
				for (int i = 0; i < _listExportContainer_Waveform.Count; ++i)
				{
					ExportContainer_Waveform ecw = _listExportContainer_Waveform[i] as ExportContainer_Waveform;
					// Each series takes three columns: time, amplitude and an empty spacer. The
					// name sits over the first column of its group.
					plotnameLabel = plotnameLabel + ecw.PlotName + sep + sep + sep;
				}
				sb.AppendLine(plotnameLabel);

				ExportContainer_Base.AppendMetadata(_appSettingsShared, sb, _listExportContainer_Waveform, sep, false);

				string unitsLabel = string.Empty;
				for (int i = 0; i < _listExportContainer_Waveform.Count; ++i)
				{
					ExportContainer_Waveform ecw = _listExportContainer_Waveform[i] as ExportContainer_Waveform;
					unitsLabel = unitsLabel + "Amplitude Units" + sep + ecw.Units + sep + sep;
				}
				sb.AppendLine(unitsLabel);

				string columnHeaders = string.Empty;
				for (int j = 0; j < _listExportContainer_Waveform.Count; ++j)
				{
					columnHeaders = columnHeaders + "Time" + sep + "Amplitude" + sep + sep;
				}
				sb.AppendLine(columnHeaders);

				for (int j = 0; j < max; ++j)
				{
					string dataRow = string.Empty;
					for (int i = 0; i < _listExportContainer_Waveform.Count; ++i)
					{
						ExportContainer_Waveform ecw = _listExportContainer_Waveform[i] as ExportContainer_Waveform;
						if (j < ecw.AmplitudeData.Length)
						{
							// The time is derived, not stored. Example: FirstTime 0.5, DeltaTime
							// 0.001 and j = 3 give 0.503, written as "0.5030".
							double currTime = ecw.FirstTime + j * ecw.DeltaTime;

							dataRow = dataRow +
								currTime.ToString("0.0000") + sep +
								ecw.AmplitudeData[j].ToString("0.0000") + sep + sep;
						}
						else
						{
							// Three separators stand in for the three columns of a finished
							// series, so later series stay aligned.
							dataRow = dataRow + sep + sep + sep;
						}
					}
					sb.AppendLine(dataRow);
				}

				// This overwrites any existing file. If the write fails, an error is shown and the
				// dialog stays open.
				try
				{
					System.IO.File.WriteAllText(_exportFile, sb.ToString());
				}
				catch (Exception)
				{
					MessageBox.Show("File cannot be written.  Please specify a different location.", "Specified Location",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.Cancel = true;

					return;
				}
			}
		}

		/// <summary>
		/// Before an OK close this returns the suggested name; afterwards it returns the last
		/// accepted path.
		/// </summary>
		public string GetExportedFile()
		{
			return _exportFile;
		}
		/// <summary>
		/// Settings change only when the options dialog returns OK. They are edited in place, so
		/// the metadata written at the next OK close uses them.
		/// </summary>
		private void btnOptions_Click(object sender, EventArgs e)
		{
			QUAVIREX.Shared.Controls.Plots.ExportMetadataDlg d = new QUAVIREX.Shared.Controls.Plots.ExportMetadataDlg(_appSettingsShared, _touchMode);
			d.SetOptions(_appSettingsShared);
			if (d.ShowDialog(this) == DialogResult.OK)
			{
				d.GetOptions(_appSettingsShared);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// OK and Cancel carry DialogResult values, so clicking either one closes the form and runs
		/// ExportWaveform_FormClosing with that result.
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
			this.btnOptions.TabIndex = 9;
			this.btnOptions.Text = "Options..";
			this.btnOptions.UseVisualStyleBackColor = true;
			this.btnOptions.Click += new EventHandler(this.btnOptions_Click);
			// 
			// ExportWaveform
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
			this.Name = "ExportWaveform";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Export Waveform";
			this.FormClosing += new FormClosingEventHandler(this.ExportWaveform_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Same controls as InitializeComponent, with larger fonts, sizes and a wider form for
		/// touch use. It also hooks the same closing and options handlers.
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
			this.label1.Location = new Point(163, 9);
			this.label1.Name = "label1";
			this.label1.Size = new Size(233, 29);
			this.label1.TabIndex = 7;
			this.label1.Text = "File name for export:";
			// 
			// textNewName
			// 
			this.textNewName.Font = new Font("Microsoft Sans Serif", 15.75F);
			this.textNewName.Location = new Point(12, 54);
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
			// ExportWaveform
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
			this.Name = "ExportWaveform";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Export Waveform";
			this.FormClosing += new FormClosingEventHandler(this.ExportWaveform_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
