/*
 * Shows a fixed-size dialog that compares the camera's firmware version and build with a current
 * version, and offers an offline update from a file, an online update, or cancel. Callers
 * construct it, call an Initialize overload to set the status text, value fields and enabled
 * buttons, and then show it. The outcome comes back through DialogResult and, for an offline
 * choice, FirmwareDirectoryPath. Font changes, resizes and showing the form re-measure the value
 * fields and grow the client area so the button row stays inside the screen's working area. The
 * file picker and message boxes are virtual so a subclass can replace them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IxveTo.Sdk;
using LorraRex;

// ReSharper disable IdentifierTypo

namespace QUAVIREX.CameraControls
{
    public class IrisHSFirmwareUpdateStatusDlg : Form
    {
        private QUAVIREX_log _logger;
        private MelvaLia.IrisHSShim? _shim;
        private bool _hasLatestCompatibleFirmware;
        /// <summary>
        /// Re-entry guard for EnsureContentFits, because assigning ClientSize there raises
        /// OnResize, which calls EnsureContentFits again.
        /// </summary>
        private bool _adjustingFontLayout;

        /// <summary>
        /// Holds the directory of the chosen file, not the file name, and is set only by a
        /// confirmed offline selection. It stays empty after Cancel or an internet update.
        /// </summary>
        public string FirmwareDirectoryPath { get; private set; } = string.Empty;

        public IrisHSFirmwareUpdateStatusDlg(QUAVIREX_log logger, MelvaLia.IrisHSShim? shim)
        {
            InitializeComponent();
            this._logger = logger;
            this._shim = shim;
        }

        public void Initialize(bool updateNeeded, string camVersion, string camBuild, string currVersion, string currBuild)
        {
            // Packs the loose strings into a status object. The second flag is true only when
            // currVersion is not blank.
            Initialize(new IrisHSFirmwareStatus(
                true,
                !string.IsNullOrWhiteSpace(currVersion),
                updateNeeded,
                false,
                false,
                camVersion,
                camBuild,
                currVersion,
                currBuild));
        }

        public void Initialize(IrisHSFirmwareStatus status)
        {
            if (status == null) throw new ArgumentNullException(nameof(status));

            _hasLatestCompatibleFirmware = status.HasLatestCompatibleFirmware;
            // App-required wins over firmware-required, which wins over available. Only when none
            // of these is set does HasLatestCompatibleFirmware choose between "No Update Required"
            // and "Firmware Check Incomplete".
            lblUpdateNeeded.Text = status.AppRequired
                ? "Application Update Required"
                : status.FwRequired
                    ? "Firmware Update Required"
                    : status.FwAvailable
                        ? "Update Recommended"
                    : _hasLatestCompatibleFirmware ? "No Update Required" : "Firmware Check Incomplete";
            txtCamVersion.Text = status.CamVersion ?? string.Empty;
            // A blank or whitespace camera build shows "Unavailable", while the other null values
            // show as empty text.
            txtCamBuild.Text = string.IsNullOrWhiteSpace(status.CamBuildDate)
                ? "Unavailable"
                : status.CamBuildDate;
            txtCurrVersion.Text = status.ServerVersion ?? string.Empty;
            txtCurrBuild.Text = status.ServerBuildDate ?? string.Empty;
            buttonInternet.Enabled = status.CanStartOnlineUpdate;
            buttonOffline.Enabled = status.CanStartOfflineUpdate;

            // Minimum sizes are set first so the layout pass in EnsureContentFits uses the final
            // field heights.
            UpdateValueFieldMinimumSizes();
            EnsureContentFits();
        }


        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateValueFieldMinimumSizes();
            EnsureContentFits();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            EnsureContentFits();
            buttonCancel.Focus();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            EnsureContentFits();
        }

        private void UpdateValueFieldMinimumSizes()
        {
            // Returns early if the fields are not yet created, since a font change can arrive
            // during InitializeComponent.
            if (txtCamVersion == null || txtCamBuild == null || txtCurrVersion == null || txtCurrBuild == null)
            {
                return;
            }

            UpdateValueFieldMinimumSize(txtCamVersion, 72);
            UpdateValueFieldMinimumSize(txtCamBuild, 160);
            UpdateValueFieldMinimumSize(txtCurrVersion, 72);
            UpdateValueFieldMinimumSize(txtCurrBuild, 160);
            layoutMain?.PerformLayout();
        }

        private static void UpdateValueFieldMinimumSize(TextBox field, int minimumWidth)
        {
            // Measures "Ag" in the field's font because it has both a tall letter and a descending
            // letter, so the height covers a full line. With a 15 px result, the minimum height
            // becomes 21.
            Size textSize = TextRenderer.MeasureText(
                "Ag",
                field.Font,
                new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.NoPadding);

            field.MinimumSize = new Size(minimumWidth, textSize.Height + 6);
        }

        private void EnsureContentFits()
        {
            if (_adjustingFontLayout || layoutMain == null || actionPanel == null)
            {
                return;
            }

            _adjustingFontLayout = true;
            try
            {
                // Runs up to three passes because a new client size changes the percentage columns
                // and where actionPanel lands, so the layout must be measured again. It stops
                // early once the target equals the current size.
                for (int attempt = 0; attempt < 3; attempt++)
                {
                    layoutMain.PerformLayout();

                    Padding layoutPadding = layoutMain.Padding;
                    // Takes the larger of the panel's laid-out right edge plus the right padding
                    // and its preferred unwrapped width plus both side paddings.
                    int requiredClientWidth = Math.Max(
                        actionPanel.Right + layoutPadding.Right,
                        layoutPadding.Horizontal + actionPanel.GetPreferredSize(Size.Empty).Width);
                    int requiredClientHeight = actionPanel.Bottom + layoutPadding.Bottom;

                    Rectangle workingArea = Screen.FromControl(this).WorkingArea;
                    int frameWidth = Math.Max(0, Width - ClientSize.Width);
                    int frameHeight = Math.Max(0, Height - ClientSize.Height);
                    // The cap is the working area minus the window frame and a 16 px margin, but
                    // never less than the current size. For a 1920 px wide area with a 16 px
                    // frame, the cap is 1888, so a required width of 500 from a current 400 gives
                    // 500.
                    int maxClientWidth = Math.Max(ClientSize.Width, workingArea.Width - frameWidth - 16);
                    int maxClientHeight = Math.Max(ClientSize.Height, workingArea.Height - frameHeight - 16);
                    // The target never shrinks the form; it only grows toward the required size,
                    // up to the cap.
                    int targetClientWidth = Math.Min(maxClientWidth, Math.Max(ClientSize.Width, requiredClientWidth));
                    int targetClientHeight = Math.Min(maxClientHeight, Math.Max(ClientSize.Height, requiredClientHeight));

                    if (targetClientWidth == ClientSize.Width && targetClientHeight == ClientSize.Height)
                    {
                        break;
                    }

                    ClientSize = new Size(targetClientWidth, targetClientHeight);
                }
            }
            finally
            {
                _adjustingFontLayout = false;
            }
        }
       

        private void IrisHSFirmwareUpdateSetupDlg_Shown(object sender, EventArgs e)
        {
            // Pressing Enter triggers Cancel rather than starting an update.
            AcceptButton = buttonCancel;
            buttonCancel.Focus();       // focus cancel button :)
        }

        private void ButtonOffline_Click(object sender, EventArgs e)
        {
            DialogResult result = SelectOfflineFirmwareFile(out string fileName);

            HandleOfflineFileSelection(result, fileName);
            
        }       

        private void ButtonInternet_Click(object sender, EventArgs e)
        {
            DialogResult result = ShowInternetUpdateConfirmation(
                "Are you sure you want to update the camera?" + (_hasLatestCompatibleFirmware ? "\r\n\r\nThe latest firmware is already on this camera." : ""),
                "Start Update?",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Question);
            
            // Only OK closes the dialog. Cancelling the confirmation leaves the dialog open so the
            // user can choose again.
            if (result == DialogResult.OK)
            {
                DialogResult = result;
                Close();
            }
        }
        protected virtual DialogResult SelectOfflineFirmwareFile(out string fileName)
        {
            // Starts in a folder under the user's Documents and lists only .tar.xz files.
            using var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = Environment.ExpandEnvironmentVariables("%userprofile%\\Documents\\QUAVIREX"),
                Title = "Select Iris HS Firmware File",
                Filter = "Firmware Files (*.tar.xz)|*.tar.xz"
            };

            DialogResult result = openFileDialog.ShowDialog();
            fileName = openFileDialog.FileName;
            return result;
        }

        protected virtual void ShowInvalidFirmwarePathWarning()
        {
            MessageBox.Show(
                "Must select a valid firmware file.",
                "Invalid Firmware Path",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }

        protected virtual DialogResult ShowInternetUpdateConfirmation(
            string message,
            string caption,
            MessageBoxButtons buttons,
            MessageBoxIcon icon)
        {
            return MessageBox.Show(message, caption, buttons, icon);
        }

        /// <summary>
        /// A dismissed picker returns silently. A blank name shows a warning and keeps the dialog
        /// open. Otherwise the directory is stored and the dialog closes with OK. A path with no
        /// directory part stores an empty string.
        /// </summary>
        private void HandleOfflineFileSelection(DialogResult result, string fileName)
        {
            if (result != DialogResult.OK)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                ShowInvalidFirmwarePathWarning();
                return;
            }

            FirmwareDirectoryPath = Path.GetDirectoryName(fileName) ?? string.Empty;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Disposes the designer container before the base form releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a four-row table: the status label spanning all columns, the current and camera
        /// rows with read-only version and build boxes in 38/62 percent columns, and the button row
        /// spanning all columns. buttonCancel carries DialogResult.Cancel and is the form's
        /// CancelButton, so clicking it or pressing Esc closes the dialog with Cancel. The form has
        /// no control box.
        /// </summary>
        private void InitializeComponent()
        {
            layoutMain = new TableLayoutPanel();
            lblUpdateNeeded = new Label();
            lblCurr = new Label();
            txtCurrVersion = new TextBox();
            txtCurrBuild = new TextBox();
            lblCam = new Label();
            txtCamVersion = new TextBox();
            txtCamBuild = new TextBox();
            actionPanel = new FlowLayoutPanel();
            buttonOffline = new Button();
            buttonInternet = new Button();
            buttonCancel = new Button();
            layoutMain.SuspendLayout();
            actionPanel.SuspendLayout();
            SuspendLayout();

            // 
            // layoutMain
            // 
            layoutMain.AutoSize = true;
            layoutMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            layoutMain.ColumnCount = 3;
            layoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 38F));
            layoutMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 62F));
            layoutMain.Controls.Add(lblUpdateNeeded, 0, 0);
            layoutMain.Controls.Add(lblCurr, 0, 1);
            layoutMain.Controls.Add(txtCurrVersion, 1, 1);
            layoutMain.Controls.Add(txtCurrBuild, 2, 1);
            layoutMain.Controls.Add(lblCam, 0, 2);
            layoutMain.Controls.Add(txtCamVersion, 1, 2);
            layoutMain.Controls.Add(txtCamBuild, 2, 2);
            layoutMain.Controls.Add(actionPanel, 0, 3);
            layoutMain.Dock = DockStyle.Top;
            layoutMain.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
            layoutMain.Location = new Point(0, 0);
            layoutMain.Margin = new Padding(0);
            layoutMain.Name = "layoutMain";
            layoutMain.Padding = new Padding(12);
            layoutMain.RowCount = 4;
            layoutMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layoutMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layoutMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layoutMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layoutMain.SetColumnSpan(lblUpdateNeeded, 3);
            layoutMain.SetColumnSpan(actionPanel, 3);
            layoutMain.TabIndex = 0;
            layoutMain.TabStop = false;

            // 
            // lblUpdateNeeded
            // 
            lblUpdateNeeded.AccessibleName = "Firmware update status";
            lblUpdateNeeded.AutoSize = true;
            lblUpdateNeeded.Dock = DockStyle.Fill;
            lblUpdateNeeded.Location = new Point(12, 12);
            lblUpdateNeeded.Margin = new Padding(0, 0, 0, 5);
            lblUpdateNeeded.MinimumSize = new Size(0, 26);
            lblUpdateNeeded.Name = "lblUpdateNeeded";
            lblUpdateNeeded.Size = new Size(456, 26);
            lblUpdateNeeded.TabIndex = 0;
            lblUpdateNeeded.Text = "Update Recommended";
            lblUpdateNeeded.TextAlign = ContentAlignment.MiddleCenter;

            // 
            // lblCurr
            // 
            lblCurr.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblCurr.AutoSize = true;
            lblCurr.Location = new Point(23, 49);
            lblCurr.Margin = new Padding(0, 6, 8, 0);
            lblCurr.Name = "lblCurr";
            lblCurr.Size = new Size(53, 15);
            lblCurr.TabIndex = 1;
            lblCurr.Text = "Current:";
            lblCurr.TextAlign = ContentAlignment.MiddleRight;

            // 
            // txtCurrVersion
            // 
            txtCurrVersion.AccessibleName = "Current camera version";
            txtCurrVersion.BorderStyle = BorderStyle.FixedSingle;
            txtCurrVersion.AutoSize = false;
            txtCurrVersion.Dock = DockStyle.Fill;
            txtCurrVersion.Location = new Point(84, 46);
            txtCurrVersion.Margin = new Padding(0, 3, 8, 3);
            txtCurrVersion.MinimumSize = new Size(72, 23);
            txtCurrVersion.Name = "txtCurrVersion";
            txtCurrVersion.ReadOnly = true;
            txtCurrVersion.ScrollBars = ScrollBars.Horizontal;
            txtCurrVersion.Size = new Size(136, 23);
            txtCurrVersion.TabIndex = 2;
            txtCurrVersion.TextAlign = HorizontalAlignment.Center;
            txtCurrVersion.WordWrap = false;

            // 
            // txtCurrBuild
            // 
            txtCurrBuild.AccessibleName = "Current camera build";
            txtCurrBuild.BorderStyle = BorderStyle.FixedSingle;
            txtCurrBuild.AutoSize = false;
            txtCurrBuild.Dock = DockStyle.Fill;
            txtCurrBuild.Location = new Point(228, 46);
            txtCurrBuild.Margin = new Padding(0, 3, 0, 3);
            txtCurrBuild.MinimumSize = new Size(160, 23);
            txtCurrBuild.Name = "txtCurrBuild";
            txtCurrBuild.ReadOnly = true;
            txtCurrBuild.ScrollBars = ScrollBars.Horizontal;
            txtCurrBuild.Size = new Size(240, 23);
            txtCurrBuild.TabIndex = 3;
            txtCurrBuild.TextAlign = HorizontalAlignment.Center;
            txtCurrBuild.WordWrap = false;

            // 
            // lblCam
            // 
            lblCam.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblCam.AutoSize = true;
            lblCam.Location = new Point(24, 78);
            lblCam.Margin = new Padding(0, 6, 8, 0);
            lblCam.Name = "lblCam";
            lblCam.Size = new Size(52, 15);
            lblCam.TabIndex = 4;
            lblCam.Text = "Camera:";
            lblCam.TextAlign = ContentAlignment.MiddleRight;

            // 
            // txtCamVersion
            // 
            txtCamVersion.AccessibleName = "Camera version";
            txtCamVersion.BorderStyle = BorderStyle.FixedSingle;
            txtCamVersion.AutoSize = false;
            txtCamVersion.Dock = DockStyle.Fill;
            txtCamVersion.Location = new Point(84, 75);
            txtCamVersion.Margin = new Padding(0, 3, 8, 3);
            txtCamVersion.MinimumSize = new Size(72, 23);
            txtCamVersion.Name = "txtCamVersion";
            txtCamVersion.ReadOnly = true;
            txtCamVersion.ScrollBars = ScrollBars.Horizontal;
            txtCamVersion.Size = new Size(136, 23);
            txtCamVersion.TabIndex = 5;
            txtCamVersion.TextAlign = HorizontalAlignment.Center;
            txtCamVersion.WordWrap = false;

            // 
            // txtCamBuild
            // 
            txtCamBuild.AccessibleName = "Camera build";
            txtCamBuild.BorderStyle = BorderStyle.FixedSingle;
            txtCamBuild.AutoSize = false;
            txtCamBuild.Dock = DockStyle.Fill;
            txtCamBuild.Location = new Point(228, 75);
            txtCamBuild.Margin = new Padding(0, 3, 0, 3);
            txtCamBuild.MinimumSize = new Size(160, 23);
            txtCamBuild.Name = "txtCamBuild";
            txtCamBuild.ReadOnly = true;
            txtCamBuild.ScrollBars = ScrollBars.Horizontal;
            txtCamBuild.Size = new Size(240, 23);
            txtCamBuild.TabIndex = 6;
            txtCamBuild.TextAlign = HorizontalAlignment.Center;
            txtCamBuild.WordWrap = false;

            // 
            // actionPanel
            // 
            actionPanel.AutoSize = true;
            actionPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            actionPanel.Controls.Add(buttonOffline);
            actionPanel.Controls.Add(buttonInternet);
            actionPanel.Controls.Add(buttonCancel);
            actionPanel.FlowDirection = FlowDirection.LeftToRight;
            actionPanel.Anchor = AnchorStyles.Top;
            actionPanel.Margin = new Padding(0, 8, 0, 0);
            actionPanel.Name = "actionPanel";
            actionPanel.Padding = new Padding(0);
            actionPanel.Size = new Size(376, 27);
            actionPanel.TabIndex = 7;
            actionPanel.TabStop = false;
            actionPanel.WrapContents = false;

            // 
            // buttonBrowse
            // 
            buttonOffline.AccessibleName = "Offline Update";
            buttonOffline.AutoSize = true;
            buttonOffline.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonOffline.Location = new Point(0, 0);
            buttonOffline.Margin = new Padding(0, 0, 8, 0);
            buttonOffline.MinimumSize = new Size(120, 25);
            buttonOffline.Name = "buttonBrowse";
            buttonOffline.Size = new Size(120, 25);
            buttonOffline.Padding = new Padding(8, 0, 8, 0);
            buttonOffline.TabIndex = 0;
            buttonOffline.Text = "Offline Update";
            buttonOffline.UseVisualStyleBackColor = true;
            buttonOffline.Click += ButtonOffline_Click;
            
            // 
            // buttonOK
            // 
            buttonInternet.AccessibleName = "Internet Update";
            buttonInternet.AutoSize = true;
            buttonInternet.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonInternet.Location = new Point(128, 0);
            buttonInternet.Margin = new Padding(0, 0, 8, 0);
            buttonInternet.MinimumSize = new Size(120, 25);
            buttonInternet.Name = "buttonOK";
            buttonInternet.Size = new Size(120, 25);
            buttonInternet.Padding = new Padding(8, 0, 8, 0);
            buttonInternet.TabIndex = 1;
            buttonInternet.Text = "Internet Update";
            buttonInternet.UseVisualStyleBackColor = true;
            buttonInternet.Click += ButtonInternet_Click;

            // 
            // buttonCancel
            // 
            buttonCancel.AccessibleName = "Cancel";
            buttonCancel.AutoSize = true;
            buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(256, 0);
            buttonCancel.Margin = new Padding(0);
            buttonCancel.MinimumSize = new Size(120, 25);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(120, 25);
            buttonCancel.Padding = new Padding(8, 0, 8, 0);
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;

            // 
            // IrisHSFirmwareUpdateSetupDlg
            // 
            AutoSize = false;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(400, 125);
            MinimumSize = new Size(410, 155);
            CancelButton = buttonCancel;
            ControlBox = false;
            Controls.Add(layoutMain);
            Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "IrisHSFirmwareUpdateSetupDlg";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Iris MA Camera Firmware Status";
            Shown += IrisHSFirmwareUpdateSetupDlg_Shown;
            layoutMain.ResumeLayout(false);
            layoutMain.PerformLayout();
            actionPanel.ResumeLayout(false);
            actionPanel.PerformLayout();
            ResumeLayout(false);
        }

        #region Asset
        private IContainer components = null;
        private TableLayoutPanel layoutMain;
        private FlowLayoutPanel actionPanel;
        private Button buttonOffline;
        private Button buttonInternet;
        private Button buttonCancel;
        private TextBox txtCamVersion;
        private TextBox txtCamBuild;
        private Label lblCam;
        private Label lblCurr;
        private TextBox txtCurrBuild;
        private TextBox txtCurrVersion;
        private Label lblUpdateNeeded;
        #endregion
    }
}
