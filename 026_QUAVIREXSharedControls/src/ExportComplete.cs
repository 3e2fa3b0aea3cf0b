using QUAVIREX.Shared.Controls.Properties;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Explanation: Dialog form class used to provide user with options (e.g. play file, view, nothing, ...) after successfully
    /// exporting a video or a movie.
    /// Question: 
    /// 1) How can I set the first radio button checked, first, and not last?
    ///    Answer: Forget about .TabIndex. Move the desired button to be the very first in the Form Controls list.
    /// </summary>
    public partial class ExportComplete : Form
    {
        /// <summary>
        /// Full path of the exported file; FormClosing passes it to the shell or to explorer, and
        /// Load shows only its file name.
        /// </summary>
        string _exportFile;

        /// <summary>
        /// Starting form width in pixels; the Load handler widens the form from this value when the
        /// file name does not fit.
        /// </summary>
        const int DEFAULT_WIDTH = 265;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="exportFile">Path of the new file that was created by the export action.</param>
        public ExportComplete(string exportFile, enExportFileType type, bool reportingEnabled = false )
        {
            InitializeComponent();

            if ( type == enExportFileType.VIDEO )
            {
                this.Text = Resources.ID_VideoExportComplete;
                labelExplanation.Text = Resources.ID_ExportedFile;
                rbPlay.Text = Resources.ID_PlaySavedVideo;
            }
            else
            {
                this.Text = Resources.ID_MovieSaveComplete;
                labelExplanation.Text = Resources.ID_SavedMovie;
                rbPlay.Text = Resources.ID_PlaySavedMovie;
            }

            _exportFile = exportFile;

            // The checkbox sits just above the OK button, so hiding it leaves a gap. Moving OK up
            // and shrinking the form by the same amount closes that gap.
            if ( !reportingEnabled )
            {
                // The following code segment hides the send to report control and repositions the OK button.
                checkBoxSendToReport.Visible = false;
                
                int offset = 30;
                
                buttonOK.Location = new Point( buttonOK.Location.X, buttonOK.Location.Y - offset );
                this.Height = this.Height - offset;
            }
        }

        private void ExportComplete_Load(object sender, System.EventArgs e)
        {
            string filename = System.IO.Path.GetFileName(_exportFile);

            using ( Graphics g = this.CreateGraphics() )
            {
                SizeF textSize = g.MeasureString( filename, labelOutputFile.Font );

                // 215 pixels (265 - 50) are allowed for the file name text. A name measuring 300
                // gives delta 85 and a form width of 350.
                float delta = textSize.Width - (265f - 50f);

                if ( delta > 0 )
                {
                    this.Size = new Size( (int)( (float)DEFAULT_WIDTH + delta ), this.Height);
                    // OK is pinned 90 pixels from the right edge of the client area so that it
                    // follows the wider form.
                    buttonOK.Location = new Point( ClientSize.Width - 90, buttonOK.Location.Y );
                }
            }

            // Only the file name is shown, never the folder, so the width measured above matches
            // the text that is displayed.
            labelOutputFile.Text = filename;
        }

        /// <summary>
        /// The chosen action runs on close, and only when the dialog ended with OK. Choosing None,
        /// or closing by other means, does nothing.
        /// </summary>
        private void ExportComplete_FormClosing(object sender, FormClosingEventArgs e)
        {
            // No process is started while the application itself is exiting.
            if ( e.CloseReason == CloseReason.ApplicationExitCall)
            {
                return;
            }

            if ( this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                if ( this.rbPlay.Checked)
                {
                    System.Diagnostics.Process.Start( _exportFile );
                }
                else if ( this.rbFileExplorer.Checked )
                {
                    //Tell explorer to select file
                    string directive = "/select, \"" + _exportFile + "\"";

                    //Open explorer
                    System.Diagnostics.Process.Start( "explorer.exe", directive );
                }
            }
        }

        /// <summary>
        /// Caller reads this after the dialog closes; the value is always false when reporting was
        /// disabled, because the hidden checkbox starts unchecked.
        /// </summary>
        public bool GetSendToReport()
        {
            return checkBoxSendToReport.Checked;
        }
    }
}
