using System;
using System.Windows.Forms;
using System.Drawing;


namespace QUAVIREX.CameraControls
{
    public class FirmwareWarningDlg : Form
    {
        private System.ComponentModel.IContainer components = null;
        private bool _adjustingFontLayout = false;

        private Button buttonOK;
        private PictureBox picBoxWarning;
        private TextBox textMessage;
        private TableLayoutPanel layoutMain;

        public FirmwareWarningDlg()
        {
            InitializeComponent();
            EnsureContentFits();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            EnsureContentFits();
        }

        private void EnsureContentFits()
        {
            if (_adjustingFontLayout || layoutMain == null || textMessage == null || buttonOK == null)
                return;

            Size textSize = textMessage.GetPreferredSize(Size.Empty);
            Size buttonSize = buttonOK.GetPreferredSize(Size.Empty);
            int requiredColumnWidth = layoutMain.ColumnStyles.Count > 0 ?
                (int)Math.Ceiling(layoutMain.ColumnStyles[0].Width) :
                picBoxWarning.Width + picBoxWarning.Margin.Horizontal;
            int requiredTopRowHeight = Math.Max(textSize.Height, picBoxWarning.GetPreferredSize(Size.Empty).Height);
            int requiredActionRowHeight = buttonSize.Height + buttonOK.Margin.Vertical;
            var requiredSize = new Size(
                layoutMain.Padding.Horizontal + requiredColumnWidth + textSize.Width,
                layoutMain.Padding.Vertical + requiredTopRowHeight + requiredActionRowHeight);

            if (requiredSize.Width <= ClientSize.Width && requiredSize.Height <= ClientSize.Height)
                return;

            _adjustingFontLayout = true;
            try
            {
                ClientSize = new Size(
                    Math.Max(ClientSize.Width, requiredSize.Width + 2),
                    Math.Max(ClientSize.Height, requiredSize.Height + 2));
            }
            finally
            {
                _adjustingFontLayout = false;
            }
        }

        private void picBoxWarning_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                var firmwareDlg = new FirmwareUpdateDlg();
                DialogResult result = firmwareDlg.ShowDialog(this);
                this.DialogResult = result;
                this.Close();
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.buttonOK = new Button();
            this.picBoxWarning = new PictureBox();
            this.textMessage = new TextBox();
            this.layoutMain = new TableLayoutPanel();

            ((System.ComponentModel.ISupportInitialize)(this.picBoxWarning)).BeginInit();
            this.layoutMain.SuspendLayout();
            this.SuspendLayout();

            // 
            // buttonOK
            // 
            this.buttonOK.AccessibleName = "OK";
            this.buttonOK.AutoSize = true;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonOK.Dock = DockStyle.Right;
            this.buttonOK.Margin = new Padding(0, 8, 0, 0);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 25);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;

            // 
            // picBoxWarning
            // 
            this.picBoxWarning.AccessibleRole = System.Windows.Forms.AccessibleRole.Graphic;
            this.picBoxWarning.Dock = DockStyle.Fill;
            this.picBoxWarning.Image = QUAVIREX.CameraControls.Properties.Resources.warning;
            this.picBoxWarning.Margin = new Padding(0, 0, 8, 0);
            this.picBoxWarning.Name = "picBoxWarning";
            this.picBoxWarning.Size = new System.Drawing.Size(37, 36);
            this.picBoxWarning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picBoxWarning.TabIndex = 1;
            this.picBoxWarning.TabStop = false;
            this.picBoxWarning.MouseClick += new System.Windows.Forms.MouseEventHandler(this.picBoxWarning_MouseClick);

            // 
            // textMessage
            // 
            this.textMessage.AccessibleName = "Firmware warning message";
            this.textMessage.BorderStyle = BorderStyle.None;
            this.textMessage.Dock = DockStyle.Fill;
            this.textMessage.Margin = new Padding(0);
            this.textMessage.Multiline = true;
            this.textMessage.Name = "textMessage";
            this.textMessage.ReadOnly = true;
            this.textMessage.ScrollBars = ScrollBars.None;
            this.textMessage.Size = new Size(266, 82);
            this.textMessage.TabIndex = 2;
            this.textMessage.TabStop = false;
            this.textMessage.Text = "QUAVIREX Acquisition requires a newer version of \r\nfirmware for your Iris MX camera.\r\n\r\nPlease contact QUAVIREX customer support at:\r\n(www.camera-vendor.example/support)";
            this.textMessage.WordWrap = true;

            // 
            // layoutMain
            // 
            this.layoutMain.ColumnCount = 2;
            this.layoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 45F));
            this.layoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.layoutMain.Controls.Add(this.picBoxWarning, 0, 0);
            this.layoutMain.Controls.Add(this.textMessage, 1, 0);
            this.layoutMain.Controls.Add(this.buttonOK, 1, 1);
            this.layoutMain.Dock = DockStyle.Fill;
            this.layoutMain.Location = new Point(0, 0);
            this.layoutMain.Margin = new Padding(0);
            this.layoutMain.Name = "layoutMain";
            this.layoutMain.Padding = new Padding(12);
            this.layoutMain.RowCount = 2;
            this.layoutMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.layoutMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.layoutMain.TabIndex = 0;

            // 
            // FirmwareWarningDlg
            // 
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(335, 139);
            this.Controls.Add(this.layoutMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FirmwareWarningDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Camera Firmware Update Required";
            
            ((System.ComponentModel.ISupportInitialize)(this.picBoxWarning)).EndInit();
            this.layoutMain.ResumeLayout(false);
            this.layoutMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
