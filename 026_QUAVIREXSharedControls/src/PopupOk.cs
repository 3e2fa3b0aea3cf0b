/*
 * A plain modal message box with one OK button. The two-argument constructor, like the Title and
 * Message properties, writes straight through to the form caption and the message label.
 */
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    public partial class PopupOk : Form
    {
        public PopupOk()
        {
            InitializeComponent();
        }

        public PopupOk(string message, string title)
        {
            InitializeComponent();
            labelMessage.Text = message;
            this.Text = title;
        }

        /// <summary>
        /// Set title
        /// </summary>
        public string Title
        {
            get { return this.Text; }

            set { this.Text = value; }
        }

        /// <summary>
        /// Set message
        /// </summary>
        public string Message
        {
            get { return labelMessage.Text; }

            set { labelMessage.Text = value; }
        }
    }
}
