using System.Windows.Forms;

namespace RecordingViewer.ModalRevised
{
    /// <summary>
    /// Asks for the name of a new modal session, starting from the current one. The caller reads
    /// the name with GetName after OK.
    /// </summary>
    public class ModalSessionNameDlg : Form
    {
        #region Vars

        private TextBox tbName;
        private Button btnOK;
        private Button btnCancel;

        #endregion

        public ModalSessionNameDlg(string name)
        {
            InitializeComponent();
            tbName.Text = name;
        }

        public string GetName()
        {
            return tbName.Text;
        }

        private void InitializeComponent()
        {
            tbName = new TextBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            tbName.Location = new System.Drawing.Point(8, 8);
            tbName.Size = new System.Drawing.Size(264, 23);
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new System.Drawing.Point(116, 40);
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(197, 40);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(280, 72);
            Controls.Add(tbName);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Session Name";
            ResumeLayout(false);
        }
    }
}
