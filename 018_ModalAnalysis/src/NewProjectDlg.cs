using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using ModalAnalysis.Properties;

namespace ModalAnalysis
{
    /// <summary>
    /// Asks for the name of a new project in the project folder. The name offered is the current
    /// project's (or "Modal Project"), numbered past the projects already there. OK is refused for
    /// an empty name, a name with characters a file name can't hold, and the name of a project
    /// (its .mdl or its recording folder) that the folder already holds.
    /// </summary>
    public class NewProjectDlg : Form
    {
        private readonly string _directory;
        protected Label labelName;
        private TextBox textBoxName;
        private Label labelDirectory;
        private Button buttonOK;
        private Button buttonCancel;

        public NewProjectDlg(string currentProjectName, string projectDirectory)
        {
            InitializeComponent();
            _directory = projectDirectory;

            List<string> names = new List<string>();
            if (Directory.Exists(_directory))
            {
                foreach (string file in Directory.GetFiles(_directory, "*.mdl"))
                {
                    names.Add(Path.GetFileNameWithoutExtension(file));
                }
            }
            string baseName = string.IsNullOrEmpty(currentProjectName) ? "Modal Project" : currentProjectName;
            textBoxName.Text = SaveImageHelper.FindUniqueNameUnderParent(baseName, 0, names);
            labelDirectory.Text = _directory;
        }

        /// <summary>
        /// The name typed, without its folder; the caller adds .mdl when it is missing.
        /// </summary>
        public string GetSpecifiedName()
        {
            return textBoxName.Text.Trim();
        }

        private void NewProjectDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
            {
                return;
            }

            string name = GetSpecifiedName();
            string message = null;
            if (name.Length == 0)
            {
                message = "The project name cannot be empty.";
            }
            else if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.IndexOfAny(new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
            {
                message = Resources.ID_InvalidCharacters;
            }
            else
            {
                string baseName = name.EndsWith(".mdl", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
                if (File.Exists(Path.Combine(_directory, baseName + ".mdl")) || Directory.Exists(Path.Combine(_directory, baseName)))
                {
                    message = Resources.ID_FileAlreadyExists;
                }
            }

            if (message != null)
            {
                MessageBox.Show(this, message, Resources.ID_ProjectNameError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
                textBoxName.Focus();
            }
        }

        private void InitializeComponent()
        {
            this.labelName = new Label();
            this.textBoxName = new TextBox();
            this.labelDirectory = new Label();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();

            // labelName
            this.labelName.AutoSize = true;
            this.labelName.Location = new Point(9, 9);
            this.labelName.Name = "labelName";
            this.labelName.Text = "Project name:";

            // textBoxName
            this.textBoxName.Location = new Point(12, 30);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new Size(320, 20);
            this.textBoxName.TabIndex = 0;

            // labelDirectory
            this.labelDirectory.AutoEllipsis = true;
            this.labelDirectory.ForeColor = SystemColors.GrayText;
            this.labelDirectory.Location = new Point(9, 56);
            this.labelDirectory.Name = "labelDirectory";
            this.labelDirectory.Size = new Size(323, 15);

            // buttonOK
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(176, 80);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";

            // buttonCancel
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(257, 80);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";

            // NewProjectDlg
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(344, 114);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelDirectory);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewProjectDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "New Project";
            this.FormClosing += new FormClosingEventHandler(this.NewProjectDlg_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
