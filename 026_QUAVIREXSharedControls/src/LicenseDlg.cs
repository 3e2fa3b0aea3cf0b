/*
 * Shows the license agreement text. The constructor picks the EULA text from the application
 * value, key events in the text box are swallowed so typing does not edit it, and a resize handler
 * keeps the box and Close button tracking the form's edges.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Class <c>LicenseDlg</c> inherits the Form class for the QUAVIREX license agreement dialog.
    /// </summary>
    public partial class LicenseDlg : Form
    {
        public LicenseDlg(enApplication application)
        {
            InitializeComponent();

            // CableTension gets the cable EULA resource; every other application value gets the
            // other one.
            if (application == enApplication.CableTension)
                textBoxLicense.Text = Resources.ID_Cable_EULA;
            else
                textBoxLicense.Text = Resources.ID_MA_EULA;
        }

        private void LicenseDlg_Resize(object sender, EventArgs e)
        {
            // Both sizes come from the form's outer Width and Height. For example, a 500x400 form
            // gives a 460x308 text box and puts the button at (397, 329).
            textBoxLicense.Size = new System.Drawing.Size(this.Width - 40, this.Height - 92);
            buttonOK.Location = new System.Drawing.Point(this.Width - 103, this.Height - 71);
        }

        private void textBoxLicense_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void textBoxLicense_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }
    }
}
