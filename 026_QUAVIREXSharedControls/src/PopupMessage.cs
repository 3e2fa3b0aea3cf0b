/*
 * Small tool window showing a message label under a title; the two-argument constructor and the
 * Message and Title properties set the label text and the window caption.
 */
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    //  A Popup Message
    public partial class PopupMessage : Form
    {
        public PopupMessage() {
            InitializeComponent();
        }

        public PopupMessage(string message, string title) {
            InitializeComponent();
            labelMessage.Text = message;
            Text = title;
        }

        /// <summary>
        /// Title is simply the form's Text.
        /// </summary>
        public string Title {
            get {
                return Text;
            }
            set {
                Text = value;
            }
        }

        public string Message {
            get {
                return labelMessage.Text;
            }
            set {
                labelMessage.Text = value;
            }
        }
    }
}
