/*
 * Dialog for picking the root folder for calibration data. The text box is filled from the
 * settings, Browse can replace its text, and only closing with OK while the text names an existing
 * directory writes it back to the settings. If the path does not exist, the close is cancelled and
 * the box gets focus again.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace StereoCalibrator
{
    public partial class UserPreferences : Form
    {
        AppSettingsStCal _appSettings;
        QUAVIREX.Shared.Controls.AppSettingsShared _appSettingsShared;
        bool _inUpdate;

        public UserPreferences(AppSettingsStCal appSettings, QUAVIREX.Shared.Controls.AppSettingsShared appSettingsShared)
        {
            _appSettings = appSettings;
            _appSettingsShared = appSettingsShared;
            InitializeComponent();
            _inUpdate = true;
            // The Load handler refills the box the same way, so text set between construction and
            // load is overwritten.
            this.textBoxRootFolder.Text = appSettings.CalibrationRootDirectory;
            _inUpdate = false;
            buttonOK.Focus();
        }

        private void UserPreferences_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                // Setting e.Cancel keeps the dialog open for correction and leaves the settings
                // unchanged.
                if (!Directory.Exists(textBoxRootFolder.Text))
                {
                    MessageBox.Show("The specified root directory does not exist.  Please enter a valid directory.", "Invalid Directory", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    textBoxRootFolder.Focus();
                    e.Cancel = true;
                }
                else
                    _appSettings.CalibrationRootDirectory = textBoxRootFolder.Text;
            }
        }

        private void buttonRootBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dia = new FolderBrowserDialog();
            // The browser starts at the shared recording directory, not at the root folder
            // currently in the box.
            dia.SelectedPath = _appSettingsShared.RecordingDirectory;


            dia.Description = "Please select the root folder for stereo calibration data:";
            if (dia.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(dia.SelectedPath))
            {
                // Only the box is set; OK writes it to the settings, Cancel drops it.
                textBoxRootFolder.Text = dia.SelectedPath;
            }
        }

        private void UserPreferences_Load(object sender, EventArgs e)
        {
            _inUpdate = true;
            this.textBoxRootFolder.Text = _appSettings.CalibrationRootDirectory;
            _inUpdate = false;
        }

        /// <summary>
        /// Marking every key press as handled blocks typed input in any control wired to this
        /// handler; the KeyDown handler below blocks only Delete.
        /// </summary>
        private void comboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }
        private void comboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                e.Handled = true;
        }
    }
}
