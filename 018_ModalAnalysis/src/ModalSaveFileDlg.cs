/*
 * Asks the user for a PNG file name and proposes one that does not clash with the PNG files
 * already in the configured save directory. The constructor computes that proposal, and both the
 * text box and the browse dialog then write into _fileName. FormClosing validates the name unless
 * the dialog was cancelled, and the caller reads the result through GetFilename after the dialog
 * closes.
 */
namespace ModalAnalysis;

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUAVIREX.Modal.Structs;

public partial class ModalSaveFileDlg : Form
{
    private AppSettingsModal _appSettingsModal;
    private SaveFileDialog _saveFileDialog;
    /// <summary>
    /// Bare name: the browse dialog strips directory and extension, and typed text is stored as is.
    /// </summary>
    private string _fileName;
    private IContainer components;
    private Button buttonOK;
    private Button button1;
    private Label label1;
    private TextBox textBoxFile;
    private Button buttonBrowse;

    /// <summary>
    /// Initializes a new instance of the <see cref="ModalSaveFileDlg"/> class.
    /// </summary>
    /// <param name="appSettingsModal">app settings modal</param>
    /// <param name="baseFileName">base file path</param>
    public ModalSaveFileDlg(AppSettingsModal appSettingsModal, string baseFileName)
    {
        this.InitializeComponent();
        this._appSettingsModal = appSettingsModal;

        this._fileName = this.DetermineUniqueFilename(baseFileName);
        // Setting Text raises TextChanged, which stores the same value into _fileName again.
        this.textBoxFile.Text = this._fileName;
    }

    /// <summary>
    /// Get the filename
    /// </summary>
    /// <returns>Filename</returns>
    public string GetFilename()
    {
        return this._fileName;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void SaveFileDlg_FormClosing(object sender, FormClosingEventArgs e)
    {
        if (this.DialogResult != DialogResult.Cancel)
        {
            // Both checks run, but an empty name holds no invalid characters, so it produces only
            // one message.
            if (this._fileName.Length == 0)
            {
                MessageBox.Show("Name cannot be empty.", "Filename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }

            if (this._fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show("The specified filename contains invalid characters.  Please specify a valid name.", "Filename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }
    }

    private void buttonBrowse_Click(object sender, EventArgs e)
    {
        // Launch the save file browser dialog
        this._saveFileDialog = new SaveFileDialog
        {
            InitialDirectory = this._appSettingsModal.SaveImageDirectory,
            FileName = this._fileName,
            OverwritePrompt = false,
            RestoreDirectory = true,
            Filter = "PNG|*.png"
        };

        if (this._saveFileDialog.ShowDialog(this) == DialogResult.OK)
        {
            // The chosen folder goes into the shared settings at once and stays there even if this
            // dialog is then cancelled. Overwrite prompting is off because only the name is kept.
            this._appSettingsModal.SaveImageDirectory = Path.GetDirectoryName(this._saveFileDialog.FileName);
            this._fileName = Path.GetFileNameWithoutExtension(this._saveFileDialog.FileName);
            this.textBoxFile.Text = this._fileName;
        }
    }

    /// <summary>
    /// The typed name is the one that closing checks and GetFilename returns.
    /// </summary>
    private void textBoxFile_TextChanged(object sender, EventArgs e)
    {
        this._fileName = this.textBoxFile.Text;
    }

    /// <summary>
    /// Check if path contains only characters that are platform independent of
    /// known path types and is rooted.
    /// </summary>
    /// <param name="path">The path to check.</param>
    /// <returns>True if the path is an absolute path and false otherwise.</returns>
    private static bool IsFullPath(string path)
    {
        // The root must not be the bare separator: C:\data has root C:\ and passes, while \data
        // has root \ and fails.
        return !string.IsNullOrWhiteSpace(path)
               && path.IndexOfAny(Path.GetInvalidPathChars().ToArray()) == -1
               && Path.IsPathRooted(path)
               && !Path.GetPathRoot(path).Equals(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal);
    }

    private string DetermineUniqueFilename(string baseFileName)
    {
        // Creates the save directory when absent, so the file listing below has a folder to read.
        if (!Directory.Exists(this._appSettingsModal.SaveImageDirectory))
        {
            Directory.CreateDirectory(this._appSettingsModal.SaveImageDirectory);
        }

        string[] files = Directory.GetFiles(this._appSettingsModal.SaveImageDirectory, "*.png");
        var filenames = new System.Collections.Generic.List<string>();
        foreach (string file in files)
        {
            string filename = Path.GetFileNameWithoutExtension(file);
            filenames.Add(filename);
        }

        // Existing names are compared without extension, and the base name is stripped of its
        // directory and extension before the search.
        return SaveImageHelper.FindUniqueNameUnderParent(Path.GetFileNameWithoutExtension(baseFileName), 0, filenames);
    }

    private void InitializeComponent()
    {
        this.buttonOK = new Button();
        this.button1 = new Button();
        this.label1 = new Label();
        this.textBoxFile = new TextBox();
        this.buttonBrowse = new Button();
        this.SuspendLayout();

        // buttonOK
        this.buttonOK.DialogResult = DialogResult.OK;
        this.buttonOK.Location = new Point(115, 73);
        this.buttonOK.Name = "buttonOK";
        this.buttonOK.Size = new Size(75, 23);
        this.buttonOK.TabIndex = 0;
        this.buttonOK.Text = "OK";
        this.buttonOK.UseVisualStyleBackColor = false;

        // button1
        this.button1.DialogResult = DialogResult.Cancel;
        this.button1.Location = new Point(196, 73);
        this.button1.Name = "button1";
        this.button1.Size = new Size(75, 23);
        this.button1.TabIndex = 1;
        this.button1.Text = "Cancel";
        this.button1.UseVisualStyleBackColor = false;

        // label1
        this.label1.AutoSize = true;
        this.label1.Location = new Point(9, 9);
        this.label1.Name = "label1";
        this.label1.Size = new Size(137, 13);
        this.label1.TabIndex = 2;
        this.label1.Text = "Specify name for saved file:";

        // textBoxFile
        this.textBoxFile.Location = new Point(12, 35);
        this.textBoxFile.Name = "textBoxFile";
        this.textBoxFile.Size = new Size(211, 20);
        this.textBoxFile.TabIndex = 3;
        this.textBoxFile.TextChanged += new EventHandler(this.textBoxFile_TextChanged);

        // buttonBrowse
        this.buttonBrowse.Location = new Point(230, 33);
        this.buttonBrowse.Name = "buttonBrowse";
        this.buttonBrowse.Size = new Size(41, 23);
        this.buttonBrowse.TabIndex = 4;
        this.buttonBrowse.Text = "...";
        this.buttonBrowse.UseVisualStyleBackColor = false;
        this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);

        // ModalSaveFileDlg
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = SystemColors.ControlLightLight;
        this.ClientSize = new Size(283, 108);
        this.Controls.Add(this.buttonBrowse);
        this.Controls.Add(this.textBoxFile);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.button1);
        this.Controls.Add(this.buttonOK);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.Name = "ModalSaveFileDlg";
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Name For Saved File";
        this.FormClosing += new FormClosingEventHandler(this.SaveFileDlg_FormClosing);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
