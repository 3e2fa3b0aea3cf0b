namespace ModalAnalysis;

using System;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Asks for the name of a file to save, starting from a proposed one. Closing with OK is refused
/// for an empty name, or one with characters a file name (with allowPath, a path) cannot hold.
/// </summary>
public class SaveFileDlg : Form
{
    private readonly bool _allowPath;
    private Button buttonOK;
    private Button buttonCancel;
    private Label label1;
    private TextBox textBoxFile;

    public SaveFileDlg(string defaultName, bool allowPath)
    {
        this.InitializeComponent();
        this._allowPath = allowPath;
        this.textBoxFile.Text = defaultName;
    }

    public string GetFilename()
    {
        return this.textBoxFile.Text;
    }

    private void SaveFileDlg_FormClosing(object sender, FormClosingEventArgs e)
    {
        if (this.DialogResult != DialogResult.OK)
        {
            return;
        }

        char[] invalid = this._allowPath ? Path.GetInvalidPathChars() : Path.GetInvalidFileNameChars();
        if (this.textBoxFile.Text.Trim().Length == 0 || this.textBoxFile.Text.IndexOfAny(invalid) >= 0)
        {
            MessageBox.Show(this, "The specified filename is empty or contains invalid characters.  Please specify a valid name.", "Filename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            e.Cancel = true;
        }
    }

    private void InitializeComponent()
    {
        this.buttonOK = new Button();
        this.buttonCancel = new Button();
        this.label1 = new Label();
        this.textBoxFile = new TextBox();
        this.SuspendLayout();

        // buttonOK
        this.buttonOK.DialogResult = DialogResult.OK;
        this.buttonOK.Location = new System.Drawing.Point(115, 73);
        this.buttonOK.Name = "buttonOK";
        this.buttonOK.Size = new System.Drawing.Size(75, 23);
        this.buttonOK.TabIndex = 0;
        this.buttonOK.Text = "OK";

        // buttonCancel
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Location = new System.Drawing.Point(196, 73);
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.Size = new System.Drawing.Size(75, 23);
        this.buttonCancel.TabIndex = 1;
        this.buttonCancel.Text = "Cancel";

        // label1
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(9, 9);
        this.label1.Name = "label1";
        this.label1.Text = "Specify name for saved file:";

        // textBoxFile
        this.textBoxFile.Location = new System.Drawing.Point(12, 35);
        this.textBoxFile.Name = "textBoxFile";
        this.textBoxFile.Size = new System.Drawing.Size(259, 20);
        this.textBoxFile.TabIndex = 2;

        // SaveFileDlg
        this.AcceptButton = this.buttonOK;
        this.CancelButton = this.buttonCancel;
        this.ClientSize = new System.Drawing.Size(283, 108);
        this.Controls.Add(this.textBoxFile);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.buttonCancel);
        this.Controls.Add(this.buttonOK);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.Name = "SaveFileDlg";
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Name For Saved File";
        this.FormClosing += new FormClosingEventHandler(this.SaveFileDlg_FormClosing);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
