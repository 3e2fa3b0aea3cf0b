using System;
using System.Windows.Forms;

namespace RecordingViewer.ModalRevised
{
    /// <summary>
    /// Edits a copy of the acquisition settings. OK hands the copy to the owner's
    /// ModalAcqSettingsChangedDelegate, which compares it with the current settings and updates the
    /// camera; Cancel leaves everything as it was.
    /// </summary>
    public class ModalSettingsDlg : Form
    {
        #region Vars

        private ModalAcqSettingsChangedDelegate _mascd;
        private ModalAcqSettings _settings;
        private PropertyGrid propertyGrid;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        public ModalSettingsDlg(ModalAcqSettingsChangedDelegate mascd, ModalAcqSettings mas)
        {
            _mascd = mascd;
            _settings = new ModalAcqSettings(mas.FrameRate, mas.TriggerLevel, mas.Duration, mas.PretrigPercent,
                mas.StimulusSensitivity, mas.ReferenceSensitivity, mas.Width, mas.Height, mas.Format, mas.AcqRate,
                mas.EAspectRatio, mas.Distance, mas.FocalLength, mas.ExposureMs);
            InitializeComponent();
            propertyGrid.SelectedObject = _settings;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            _mascd?.Invoke(_settings);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            propertyGrid = new PropertyGrid();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            propertyGrid.Location = new System.Drawing.Point(8, 8);
            propertyGrid.Size = new System.Drawing.Size(320, 360);
            propertyGrid.ToolbarVisible = false;
            btnOK.Text = "OK";
            btnOK.Location = new System.Drawing.Point(172, 376);
            btnOK.Click += btnOK_Click;
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(253, 376);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(336, 408);
            Controls.Add(propertyGrid);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Acquisition Settings";
            ResumeLayout(false);
        }
    }
}
