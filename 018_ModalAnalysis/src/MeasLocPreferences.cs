/*
 * Edits the measurement-location display preferences held in the shared application settings:
 * whether names are shown, letter or number naming, a name prefix, the name font and a fixed width
 * and height. On Load the controls are filled from MainModalForm.GetAppSettingsShared(). When the
 * form closes with an OK result, the values are copied back into that same object and written out
 * through the shared AppSettingsIO. The constructor builds the width and height boxes in place of
 * designer panels, and ValidateRoiDimension clamps them on Enter, on leaving the box and again
 * before saving. RenameROIs carries a flag in and out of the dialog through a hidden checkbox.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;

using ModalAnalysis;
using QUAVIREX.Modal.Structs;

namespace ModalAnalysis
{
    public class MeasLocPreferences : System.Windows.Forms.Form
    {
        private QUAVIREX.Shared.Controls.AppSettingsShared _appSettingsShared;
        private System.Windows.Forms.OpenFileDialog _ofd;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private DevExpress.XtraBars.Navigation.AccordionControl accordionControl1;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer accContentDisplayOptions;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accCtrlElementDisplayOptions;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer accContentExportOptions;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accCtrlElementExportOptions;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer accContentUnits;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer accContentDefAmplMode;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accCtrlElementUnits;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accCtrlElementDefAmplMode;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel2;
        private Label label16;
        private ToolTip toolTip1;
        private byte[] _logoBytes;
        private int _logoWidth;
        private int _logoHeight;
        private byte[] _rawLogoBytes;
        private int _rawLogoWidth;
        private int _rawLogoHeight;
        private Panel panel5;
        private Label label4;
        private TextBox txtRoiNmFont;
        private Button btnRoiNmFont;
        private Label lblPrefix;
        private TextBox txtPrefix;
        private GroupBox gbNameScheme;
        private Label lblRoiNmFont;
        private RadioButton rbLetter;
        private RadioButton rbNumber;
        private CheckBox chkShowDispName;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accCtrlElementRoiOptions;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer accContentRoiOptions;
        private QUAVIREX.Shared.Controls.Int32TextBox ibxRoiWidth;
        private QUAVIREX.Shared.Controls.Int32TextBox ibxRoiHeight;
        /// <summary>
        /// Font used for location names: filled from settings on Load, replaced by
        /// btnRoiNmFont_Click with a regular-style font, and passed to SetModalRoiNameFont on OK.
        /// </summary>
        private Font _roiNameFont;
        private Label lblRoiWidth;
        private Label lblRoiHeight;
        private Panel pnlRoiWidth;
        private Panel pnlRoiHeight;
        private GroupBox gbRoiFixedSize;
        /// <summary>
        /// Upper bound for a fixed width or height; ValidateRoiDimension pulls any larger value
        /// down to 500.
        /// </summary>
        private readonly int MAX_ROI_CREATE_SIZE = 500;
        private const string GRID_ERROR = "Grid size must be between 20 and 400.";
        /// <summary>
        /// Result flag read through RenameROIs; it is reset to false on every close and taken from
        /// the hidden checkbox only when the dialog closes with OK.
        /// </summary>
        private bool _renameROIs;
        private CheckBox chkRenameROIs;

        public MeasLocPreferences()
        {
            // Must run first, because the replacement boxes below copy the designer panels'
            // location and size.
            InitializeComponent();

            // Caps the prefix two characters below ModalProjectStruct.MAX_MLOC_NAME_LEN.
            this.txtPrefix.MaxLength = ModalProjectStruct.MAX_MLOC_NAME_LEN - 2;

            // The width box takes the place and size of pnlRoiWidth; the panel is removed further
            // down so only the Int32TextBox remains in the group box.
            this.ibxRoiWidth = new QUAVIREX.Shared.Controls.Int32TextBox();
            this.ibxRoiWidth.Location = this.pnlRoiWidth.Location;
            this.ibxRoiWidth.Name = "ibxRoiWidth";
            this.ibxRoiWidth.Size = this.pnlRoiWidth.Size;
            this.ibxRoiWidth.TextAlign = HorizontalAlignment.Left;

            // Leaving the box and pressing Enter both clamp the value into range.
            this.ibxRoiWidth.Leave += new EventHandler(this.ibxRoi_CheckValue);
            this.ibxRoiWidth.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ibxRoi_KeyPress);

            this.ibxRoiHeight = new QUAVIREX.Shared.Controls.Int32TextBox();
            this.ibxRoiHeight.Location = this.pnlRoiHeight.Location;
            this.ibxRoiHeight.Name = "ibxRoiHeight";
            this.ibxRoiHeight.Size = this.pnlRoiHeight.Size;
            this.ibxRoiHeight.TextAlign = HorizontalAlignment.Left;

            this.ibxRoiHeight.Leave += new EventHandler(this.ibxRoi_CheckValue);
            this.ibxRoiHeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ibxRoi_KeyPress);

            this.gbRoiFixedSize.Controls.Add(this.ibxRoiWidth);
            this.gbRoiFixedSize.Controls.Add(this.ibxRoiHeight);

            this.gbRoiFixedSize.Controls.Remove(this.pnlRoiWidth);
            this.gbRoiFixedSize.Controls.Remove(this.pnlRoiHeight);

            this.buttonOK.Focus();

            // The rename checkbox starts unchecked and hidden, but it is still read on close, so
            // its state then comes only from the RenameROIs setter.
            this.chkRenameROIs.Checked = false;
            this.chkRenameROIs.Visible = false;
        }

        #region NonDesigner Methods

        /// <summary>
        /// Setting this also ticks the hidden checkbox, so a value set before showing is returned
        /// after OK; after Cancel or any other close it reads false.
        /// </summary>
        public bool RenameROIs
        {
            get { return this._renameROIs; }
            set { this._renameROIs = value; this.chkRenameROIs.Checked = value; }
        }

        private void UserPreferences_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Cleared first so that any close other than OK leaves RenameROIs false.
            _renameROIs = false;

            if (this.DialogResult == DialogResult.OK)
            {
                AppSettingsShared appSettingsShared = MainModalForm.GetAppSettingsShared();
                AppSettingsIO appSettingsIOShared = MainModalForm.GetAppSettingsIOShared();

                _renameROIs = chkRenameROIs.Checked;

                appSettingsShared.ShowModalRoiNames = chkShowDispName.Checked;
                appSettingsShared.ModalRoiNamingScheme = (rbLetter.Checked) ? enRoiNamingScheme.Letter : enRoiNamingScheme.Number;
                appSettingsShared.ModalRoiNamePrefix = txtPrefix.Text;
                appSettingsShared.SetModalRoiNameFont(_roiNameFont);

                // Clamp both boxes before reading them, so the stored width and height stay
                // between Roi.MinimumRoiSize and 500 even if the last edit was never checked.
                ValidateRoiDimension(ibxRoiWidth);
                ValidateRoiDimension(ibxRoiHeight);
                appSettingsShared.ModalRoiFixedWidth = ibxRoiWidth.Value;
                appSettingsShared.ModalRoiFixedHeight = ibxRoiHeight.Value;

                // Writes the updated shared settings object through the shared settings IO.
                appSettingsIOShared.Save(appSettingsShared);
            }
        }

        private void UserPreferences_Load(object sender, System.EventArgs e)
        {
            AppSettingsShared appSettingsShared = MainModalForm.GetAppSettingsShared();

            // With no settings object, every control keeps its designer default and _roiNameFont
            // stays unset.
            if (appSettingsShared != null)
            {
                chkShowDispName.Checked = appSettingsShared.ShowModalRoiNames;
                // Each radio button is checked only on an exact match with the stored scheme.
                rbLetter.Checked = appSettingsShared.ModalRoiNamingScheme == enRoiNamingScheme.Letter;
                rbNumber.Checked = appSettingsShared.ModalRoiNamingScheme == enRoiNamingScheme.Number;
                txtPrefix.Text = appSettingsShared.ModalRoiNamePrefix;
                _roiNameFont = appSettingsShared.GetModalRoiNameFont();
                SetFontText();

                // Stored sizes are cast to int for the Int32TextBox; they are not clamped here,
                // only on edit or on OK.
                ibxRoiWidth.Value = (int) appSettingsShared.ModalRoiFixedWidth;
                ibxRoiHeight.Value = (int) appSettingsShared.ModalRoiFixedHeight;
            }
        }

        /// <summary>
        /// Shows the family, the style and the size rounded to a whole number; for example, Arial
        /// regular at 8.25 pt reads "Arial Regular 8".
        /// </summary>
        private void SetFontText()
        {
            txtRoiNmFont.Text = _roiNameFont.FontFamily.Name.ToString() + " " +
                        _roiNameFont.Style.ToString() + " " +
                        Math.Round(_roiNameFont.Size).ToString("#.#");
        }  // SetFontText

        /// <summary>
        /// Marks every key press as handled so typed characters never reach the control.
        /// </summary>
        void combo_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Swallows only the Delete key; all other keys pass on.
        /// </summary>
        void combo_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Delete)
                e.Handled = true;
        }

        /// <summary>
        /// Opens a font dialog seeded with the current font. A styled choice is rebuilt as a
        /// regular font of the same family and size, with a notice, and then the font text is
        /// refreshed.
        /// </summary>
        private void btnRoiNmFont_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.FontDialog fd = new System.Windows.Forms.FontDialog();
            fd.Font = _roiNameFont;
            fd.ShowEffects = false;

            if (DialogResult.OK == fd.ShowDialog())
            {
                // If there is no style set, take the new font.
                if (fd.Font.Style == FontStyle.Regular)
                    _roiNameFont = fd.Font;
                else
                {
                    // Set a plain font and alert the user that only the size has impact.
                    Font newFont = new Font(fd.Font.FontFamily, fd.Font.Size,
                        FontStyle.Regular);
                    _roiNameFont = newFont;

                    System.Windows.Forms.MessageBox.Show(this, "Please note that font styles have no " +
                        "effect on Measurement Location names.", "Notice",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
                SetFontText();
            }
        }   // btnRoiNmFont_Click

        /// <summary>
        /// A carriage return, i.e. Enter, triggers the same clamping as leaving the box.
        /// </summary>
        private void ibxRoi_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                ValidateRoiDimension(sender);
            }
        }

        private void ibxRoi_CheckValue(object sender, System.EventArgs e)
        {
            ValidateRoiDimension(sender);
        }

        /// <summary>
        /// Clamps an Int32TextBox into [Roi.MinimumRoiSize, 500]; for example, 750 becomes 500 and
        /// a value under the minimum becomes the minimum. Both checks test the original value, and
        /// any other sender type is ignored.
        /// </summary>
        private void ValidateRoiDimension(object sender)
        {
            Int32TextBox tb = sender as Int32TextBox;
            if (tb != null)
            {
                int val = tb.Value;
                if (val < Roi.MinimumRoiSize)
                {
                    tb.Value = Roi.MinimumRoiSize;
                }
                if (val > MAX_ROI_CREATE_SIZE)
                {
                    tb.Value = MAX_ROI_CREATE_SIZE;
                }
            }
        }

        #endregion NonDesigner Methods

        /// <summary>
        /// The rename option is enabled only while location names are shown.
        /// </summary>
        private void chkShowDispName_CheckedChanged(object sender, EventArgs e)
        {
            chkRenameROIs.Enabled = chkShowDispName.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. pnlRoiWidth and pnlRoiHeight serve only as placeholders whose position
        /// and size the constructor copies, and the Load and FormClosing handlers that read and
        /// save settings are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel5 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.txtRoiNmFont = new System.Windows.Forms.TextBox();
            this.btnRoiNmFont = new System.Windows.Forms.Button();
            this.lblPrefix = new System.Windows.Forms.Label();
            this.txtPrefix = new System.Windows.Forms.TextBox();
            this.gbNameScheme = new System.Windows.Forms.GroupBox();
            this.lblRoiNmFont = new System.Windows.Forms.Label();
            this.rbLetter = new System.Windows.Forms.RadioButton();
            this.rbNumber = new System.Windows.Forms.RadioButton();
            this.chkShowDispName = new System.Windows.Forms.CheckBox();
            this.lblRoiWidth = new System.Windows.Forms.Label();
            this.lblRoiHeight = new System.Windows.Forms.Label();
            this.pnlRoiWidth = new System.Windows.Forms.Panel();
            this.pnlRoiHeight = new System.Windows.Forms.Panel();
            this.gbRoiFixedSize = new System.Windows.Forms.GroupBox();
            this.chkRenameROIs = new System.Windows.Forms.CheckBox();
            this.panel5.SuspendLayout();
            this.gbNameScheme.SuspendLayout();
            this.gbRoiFixedSize.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(384, 209);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(303, 209);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            // 
            // defaultLookAndFeel1
            // 
            this.defaultLookAndFeel1.LookAndFeel.SkinName = "Office 2019 White";
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel5.Controls.Add(this.label4);
            this.panel5.Location = new System.Drawing.Point(10, 12);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(449, 23);
            this.panel5.TabIndex = 67;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label4.Location = new System.Drawing.Point(3, 5);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(103, 13);
            this.label4.TabIndex = 57;
            this.label4.Text = "Location Options";
            // 
            // txtRoiNmFont
            // 
            this.txtRoiNmFont.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.txtRoiNmFont.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtRoiNmFont.Location = new System.Drawing.Point(52, 48);
            this.txtRoiNmFont.Name = "txtRoiNmFont";
            this.txtRoiNmFont.ReadOnly = true;
            this.txtRoiNmFont.Size = new System.Drawing.Size(134, 13);
            this.txtRoiNmFont.TabIndex = 18;
            this.txtRoiNmFont.Text = "?";
            // 
            // btnRoiNmFont
            // 
            this.btnRoiNmFont.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnRoiNmFont.Location = new System.Drawing.Point(197, 43);
            this.btnRoiNmFont.Name = "btnRoiNmFont";
            this.btnRoiNmFont.Size = new System.Drawing.Size(25, 23);
            this.btnRoiNmFont.TabIndex = 15;
            this.btnRoiNmFont.Text = "...";
            this.btnRoiNmFont.Click += new System.EventHandler(this.btnRoiNmFont_Click);
            // 
            // lblPrefix
            // 
            this.lblPrefix.AutoSize = true;
            this.lblPrefix.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblPrefix.Location = new System.Drawing.Point(133, 21);
            this.lblPrefix.Name = "lblPrefix";
            this.lblPrefix.Size = new System.Drawing.Size(36, 13);
            this.lblPrefix.TabIndex = 109;
            this.lblPrefix.Text = "Prefix:";
            // 
            // txtPrefix
            // 
            this.txtPrefix.Location = new System.Drawing.Point(170, 17);
            this.txtPrefix.Name = "txtPrefix";
            this.txtPrefix.Size = new System.Drawing.Size(65, 20);
            this.txtPrefix.TabIndex = 108;
            // 
            // gbNameScheme
            // 
            this.gbNameScheme.Controls.Add(this.lblRoiNmFont);
            this.gbNameScheme.Controls.Add(this.btnRoiNmFont);
            this.gbNameScheme.Controls.Add(this.txtRoiNmFont);
            this.gbNameScheme.Controls.Add(this.rbLetter);
            this.gbNameScheme.Controls.Add(this.lblPrefix);
            this.gbNameScheme.Controls.Add(this.rbNumber);
            this.gbNameScheme.Controls.Add(this.txtPrefix);
            this.gbNameScheme.Location = new System.Drawing.Point(196, 47);
            this.gbNameScheme.Name = "gbNameScheme";
            this.gbNameScheme.Size = new System.Drawing.Size(243, 78);
            this.gbNameScheme.TabIndex = 106;
            this.gbNameScheme.TabStop = false;
            this.gbNameScheme.Text = "Naming Scheme";
            // 
            // lblRoiNmFont
            // 
            this.lblRoiNmFont.AutoSize = true;
            this.lblRoiNmFont.Location = new System.Drawing.Point(12, 48);
            this.lblRoiNmFont.Name = "lblRoiNmFont";
            this.lblRoiNmFont.Size = new System.Drawing.Size(31, 13);
            this.lblRoiNmFont.TabIndex = 111;
            this.lblRoiNmFont.Text = "Font:";
            // 
            // rbLetter
            // 
            this.rbLetter.AutoSize = true;
            this.rbLetter.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rbLetter.Location = new System.Drawing.Point(76, 19);
            this.rbLetter.Name = "rbLetter";
            this.rbLetter.Size = new System.Drawing.Size(52, 17);
            this.rbLetter.TabIndex = 2;
            this.rbLetter.TabStop = true;
            this.rbLetter.Text = "Letter";
            this.rbLetter.UseVisualStyleBackColor = true;
            // 
            // rbNumber
            // 
            this.rbNumber.AutoSize = true;
            this.rbNumber.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rbNumber.Location = new System.Drawing.Point(9, 19);
            this.rbNumber.Name = "rbNumber";
            this.rbNumber.Size = new System.Drawing.Size(62, 17);
            this.rbNumber.TabIndex = 0;
            this.rbNumber.TabStop = true;
            this.rbNumber.Text = "Number";
            this.rbNumber.UseVisualStyleBackColor = true;
            // 
            // chkShowDispName
            // 
            this.chkShowDispName.AutoSize = true;
            this.chkShowDispName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkShowDispName.Location = new System.Drawing.Point(24, 47);
            this.chkShowDispName.Name = "chkShowDispName";
            this.chkShowDispName.Size = new System.Drawing.Size(133, 17);
            this.chkShowDispName.TabIndex = 107;
            this.chkShowDispName.Text = "Show Location Names";
            this.chkShowDispName.UseVisualStyleBackColor = true;
            this.chkShowDispName.CheckedChanged += new System.EventHandler(this.chkShowDispName_CheckedChanged);
            // 
            // lblRoiWidth
            // 
            this.lblRoiWidth.AutoSize = true;
            this.lblRoiWidth.Location = new System.Drawing.Point(19, 27);
            this.lblRoiWidth.Name = "lblRoiWidth";
            this.lblRoiWidth.Size = new System.Drawing.Size(38, 13);
            this.lblRoiWidth.TabIndex = 109;
            this.lblRoiWidth.Text = "Width:";
            // 
            // lblRoiHeight
            // 
            this.lblRoiHeight.AutoSize = true;
            this.lblRoiHeight.Location = new System.Drawing.Point(143, 27);
            this.lblRoiHeight.Name = "lblRoiHeight";
            this.lblRoiHeight.Size = new System.Drawing.Size(41, 13);
            this.lblRoiHeight.TabIndex = 110;
            this.lblRoiHeight.Text = "Height:";
            // 
            // pnlRoiWidth
            // 
            this.pnlRoiWidth.Location = new System.Drawing.Point(63, 22);
            this.pnlRoiWidth.Name = "pnlRoiWidth";
            this.pnlRoiWidth.Size = new System.Drawing.Size(56, 22);
            this.pnlRoiWidth.TabIndex = 112;
            // 
            // pnlRoiHeight
            // 
            this.pnlRoiHeight.Location = new System.Drawing.Point(192, 22);
            this.pnlRoiHeight.Name = "pnlRoiHeight";
            this.pnlRoiHeight.Size = new System.Drawing.Size(56, 22);
            this.pnlRoiHeight.TabIndex = 113;
            // 
            // gbRoiFixedSize
            // 
            this.gbRoiFixedSize.Controls.Add(this.pnlRoiHeight);
            this.gbRoiFixedSize.Controls.Add(this.lblRoiWidth);
            this.gbRoiFixedSize.Controls.Add(this.pnlRoiWidth);
            this.gbRoiFixedSize.Controls.Add(this.lblRoiHeight);
            this.gbRoiFixedSize.Location = new System.Drawing.Point(101, 134);
            this.gbRoiFixedSize.Name = "gbRoiFixedSize";
            this.gbRoiFixedSize.Size = new System.Drawing.Size(268, 55);
            this.gbRoiFixedSize.TabIndex = 114;
            this.gbRoiFixedSize.TabStop = false;
            this.gbRoiFixedSize.Text = "Location Fixed Size";
            // 
            // chkRenameROIs
            // 
            this.chkRenameROIs.AutoSize = true;
            this.chkRenameROIs.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkRenameROIs.Location = new System.Drawing.Point(24, 83);
            this.chkRenameROIs.Name = "chkRenameROIs";
            this.chkRenameROIs.Size = new System.Drawing.Size(154, 17);
            this.chkRenameROIs.TabIndex = 115;
            this.chkRenameROIs.Text = "Rename Existing Locations";
            this.chkRenameROIs.UseVisualStyleBackColor = true;
            // 
            // MeasLocPreferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(471, 244);
            this.Controls.Add(this.chkRenameROIs);
            this.Controls.Add(this.gbNameScheme);
            this.Controls.Add(this.chkShowDispName);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.gbRoiFixedSize);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MeasLocPreferences";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Modal Amplified Preferences";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserPreferences_FormClosing);
            this.Load += new System.EventHandler(this.UserPreferences_Load);
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.gbNameScheme.ResumeLayout(false);
            this.gbNameScheme.PerformLayout();
            this.gbRoiFixedSize.ResumeLayout(false);
            this.gbRoiFixedSize.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
