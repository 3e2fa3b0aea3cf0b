using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.CameraControls
{
    partial class FirmwareUpdateDlg
    {
        private System.ComponentModel.IContainer components = null;

        private TableLayoutPanel layoutRoot;
        private FlowLayoutPanel actionPanel;
        private TextBox textMessage;
        private Button buttonOK;
        private Button buttonCancel;

        public FirmwareUpdateDlg()
        {
            InitializeComponent();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            EnsureContentFits();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            EnsureContentFits();
            buttonCancel.Focus();
        }

        private void EnsureContentFits()
        {
            if (_adjustingFontLayout || layoutRoot == null || textMessage == null || actionPanel == null)
                return;

            _adjustingFontLayout = true;
            try
            {
                Padding outerPadding = layoutRoot.Padding;
                int availableTextWidth = Math.Max(1, this.ClientSize.Width - outerPadding.Horizontal);
                int preferredTextHeight = textMessage.GetPreferredSize(new Size(availableTextWidth, 0)).Height;

                Size actionSize = actionPanel.GetPreferredSize(Size.Empty);
                int desiredClientHeight = outerPadding.Vertical +
                                          preferredTextHeight +
                                          actionPanel.Margin.Top +
                                          actionSize.Height;
                int desiredClientWidth = outerPadding.Horizontal +
                                         Math.Max(actionSize.Width, textMessage.GetPreferredSize(Size.Empty).Width);

                Rectangle workingArea = Screen.FromControl(this).WorkingArea;
                int maximumClientHeight = Math.Max(this.ClientSize.Height, workingArea.Height - Math.Max(0, this.Height - this.ClientSize.Height) - 16);
                int targetClientWidth = Math.Min(
                    Math.Max(this.ClientSize.Width, workingArea.Width - Math.Max(0, this.Width - this.ClientSize.Width) - 16),
                    Math.Max(this.ClientSize.Width, desiredClientWidth));
                int targetClientHeight = Math.Min(maximumClientHeight, Math.Max(this.ClientSize.Height, desiredClientHeight));

                if (targetClientWidth != this.ClientSize.Width || targetClientHeight != this.ClientSize.Height)
                {
                    this.ClientSize = new Size(targetClientWidth, targetClientHeight);
                }
            }
            finally
            {
                _adjustingFontLayout = false;
            }
        }

        private void FirmwareUpdateDlg_Shown(object sender, EventArgs e)
        {
            this.AcceptButton = this.buttonCancel;
            this.buttonCancel.Focus();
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

        private void InitializeComponent()
        {
            this.layoutRoot = new TableLayoutPanel();
            this.actionPanel = new FlowLayoutPanel();
            this.textMessage = new TextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();

            this.layoutRoot.SuspendLayout();
            this.actionPanel.SuspendLayout();
            this.SuspendLayout();

            this.layoutRoot.ColumnCount = 1;
            this.layoutRoot.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.layoutRoot.Controls.Add(this.textMessage, 0, 0);
            this.layoutRoot.Controls.Add(this.actionPanel, 0, 1);
            this.layoutRoot.Dock = DockStyle.Fill;
            this.layoutRoot.Location = new Point(0, 0);
            this.layoutRoot.Margin = new Padding(0);
            this.layoutRoot.Name = "layoutRoot";
            this.layoutRoot.Padding = new Padding(12);
            this.layoutRoot.RowCount = 2;
            this.layoutRoot.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.layoutRoot.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            this.layoutRoot.TabStop = false;

            this.actionPanel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.actionPanel.AutoSize = true;
            this.actionPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.actionPanel.Controls.Add(this.buttonOK);
            this.actionPanel.Controls.Add(this.buttonCancel);
            this.actionPanel.Dock = DockStyle.Right;
            this.actionPanel.FlowDirection = FlowDirection.LeftToRight;
            this.actionPanel.Location = new Point(184, 155);
            this.actionPanel.Margin = new Padding(0, 8, 0, 0);
            this.actionPanel.Name = "actionPanel";
            this.actionPanel.Padding = new Padding(0);
            this.actionPanel.RightToLeft = RightToLeft.No;
            this.actionPanel.TabStop = false;
            this.actionPanel.WrapContents = false;

            this.textMessage.AccessibleName = "Firmware update instructions";
            this.textMessage.Dock = DockStyle.Fill;
            this.textMessage.BorderStyle = BorderStyle.None;
            this.textMessage.Location = new Point(12, 12);
            this.textMessage.Margin = new Padding(0);
            this.textMessage.MinimumSize = new Size(0, 75);
            this.textMessage.Multiline = true;
            this.textMessage.Name = "textMessage";
            this.textMessage.ReadOnly = true;
            this.textMessage.ScrollBars = ScrollBars.None;
            this.textMessage.TabIndex = 0;
            this.textMessage.TabStop = false;
            this.textMessage.Text = "Please make sure the SD card is properly inserted into \r\nyour Iris MX camera.\r\n\r\nWhen ready, press Update Camera Firmware to start \r\nthe update process.";
            this.textMessage.WordWrap = true;

            this.buttonOK.AccessibleName = "Update Camera Firmware";
            this.buttonOK.AutoSize = true;
            this.buttonOK.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new Point(0, 0);
            this.buttonOK.Margin = new Padding(0, 0, 8, 0);
            this.buttonOK.MinimumSize = new Size(136, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Padding = new Padding(8, 0, 8, 0);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "Update Camera Firmware";
            this.buttonOK.UseVisualStyleBackColor = true;

            this.buttonCancel.AccessibleName = "Cancel";
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new Point(0, 0);
            this.buttonCancel.Margin = new Padding(0);
            this.buttonCancel.MinimumSize = new Size(75, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Padding = new Padding(8, 0, 8, 0);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;

            this.AcceptButton = this.buttonCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(430, 180);
            this.Controls.Add(this.layoutRoot);
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FirmwareUpdateDlg";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Update Iris MX Camera Firmware";
            this.Shown += new EventHandler(this.FirmwareUpdateDlg_Shown);

            this.actionPanel.ResumeLayout(false);
            this.actionPanel.PerformLayout();
            this.layoutRoot.ResumeLayout(false);
            this.layoutRoot.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
