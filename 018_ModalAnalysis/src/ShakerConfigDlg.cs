/*
 * Edits shaker input settings: force sensitivity and trigger level in two FloatTextBox fields,
 * plus an excitation source that is either one of four built-in resources from a drop-down or a
 * user-chosen .wav file. SetProperties loads the fields, and GetProperties returns only the two
 * numbers. The excitation choice is written straight into the project's ShakerProperties by the
 * combo, check box and browse handlers as the user works. The constructor saves the three
 * excitation values so a Cancel close can restore them, and an OK close is refused until every
 * field passes validation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;

namespace ModalAnalysis
{
    public partial class ShakerConfigDlg: Form
    {
        /// <summary>
        /// FloatTextBox fields built in code because the designer holds only placeholder panels;
        /// their Value is what validation and GetProperties read.
        /// </summary>
        private FloatTextBox textBoxSensitivity;
        private FloatTextBox textBoxTriggerLevel;
        private ModalProjectStruct _project;

        /// <summary>
        /// Excitation values captured at construction, before the combo's first selection
        /// overwrites the resource; restored on Cancel.
        /// </summary>
        private string _prevExcitationFile;
        private enExcitationResource _prevExcitationResource;
        private bool _prevUserDefined;

        public ShakerConfigDlg( ModalProjectStruct project )
        {
            InitializeComponent();

            _project = project;

            // The FloatTextBox is created here and takes the place of the panelSensitivity
            // placeholder, which is then removed.
            textBoxSensitivity = new FloatTextBox();
            textBoxSensitivity.Location = panelSensitivity.Location;
            textBoxSensitivity.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            textBoxSensitivity.Name = "textBoxSensitivity";
            textBoxSensitivity.Size = panelSensitivity.Size;
            textBoxSensitivity.TabIndex = 0;
            textBoxSensitivity.Text = "";
            textBoxSensitivity.TextAlign = HorizontalAlignment.Right;
            textBoxSensitivity.Visible = true;
            Controls.Add( textBoxSensitivity );
            Controls.Remove( panelSensitivity );

            // Same thing as above.
            textBoxTriggerLevel = new FloatTextBox();
            textBoxTriggerLevel.Location = panelTriggerLevel.Location;
            textBoxTriggerLevel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            textBoxTriggerLevel.Name = "textBoxTriggerLevel";
            textBoxTriggerLevel.Size = panelTriggerLevel.Size;
            textBoxTriggerLevel.TabIndex = 0;
            textBoxTriggerLevel.Text = "";
            textBoxTriggerLevel.TextAlign = HorizontalAlignment.Right;
            textBoxTriggerLevel.Visible = true;
            Controls.Add( textBoxTriggerLevel );
            Controls.Remove( panelTriggerLevel );

            _prevExcitationFile = _project.ShakerProperties.ExcitationFile;
            _prevExcitationResource = _project.ShakerProperties.ExcitationResource;
            _prevUserDefined = _project.ShakerProperties.UserDefinedFile;

            // load the list of availible excitation file names
            comboBoxExcitationFile.Items.AddRange(new object[] 
            { GetExcResString( enExcitationResource.CHIRP ), 
              GetExcResString( enExcitationResource.CHIRP_LINEAR ),
              GetExcResString( enExcitationResource.CHIRP_LINEAR_10 ),
              GetExcResString( enExcitationResource.NOISE )
            } );
            // This raises SelectedIndexChanged, which writes the selected resource into the
            // project's ShakerProperties, so the stored resource is put back for SetProperties.
            comboBoxExcitationFile.SelectedIndex = 0;
            _project.ShakerProperties.ExcitationResource = _prevExcitationResource;
        }

        /// <summary>
        /// Sensitivity and trigger level come from the channel and acquisition objects, but the
        /// built-in resource shown comes from the project's own ShakerProperties; props only
        /// decides which editor is visible, and audioDevices is not read here.
        /// </summary>
        public void SetProperties( DataAcquisition datAcq, DaqChannel daqChan, List<string> audioDevices, ShakerProperties props,
                                   enUnitSystem unitSystem )
        {
            // Only METRIC uses newtons; every other unit system labels force in lbf.
            string forceUnit = unitSystem == enUnitSystem.METRIC ? "N" : "lbf";

            labelSensitivity.Text = "Sensitivity (mV/" + forceUnit + ")";
            // Values are narrowed from double to float for display and widened back by
            // GetProperties, so precision beyond float is lost on a round trip.
            textBoxSensitivity.Value = (float) daqChan.Sensitivity;

            labelTriggerLevel.Text = "Trigger Level (" + forceUnit + ")";
            textBoxTriggerLevel.Value = (float) datAcq.TriggerLevel;

            // if a builtin excitation file is used, show the drop down list of excitation files
            if ( !props.UserDefinedFile )
            {
                // Assigning SelectedItem raises SelectedIndexChanged, which writes the same
                // resource back; UNKNOWN clears the selection instead, so OK will refuse to close
                // until a resource is chosen.
                if( _project.ShakerProperties.ExcitationResource != enExcitationResource.UNKNOWN )
                {
                    comboBoxExcitationFile.SelectedItem = GetExcResString( _project.ShakerProperties.ExcitationResource );
                }
                else
                {
                    comboBoxExcitationFile.SelectedItem = null;
                }
               
                textExitationFile.Visible = false;                
                buttonExitationFile.Visible = false;             
                comboBoxExcitationFile.Visible = true;
                checkBoxUserDefined.Checked = false;                              
            }
            else
            {
                // Only the bare name of an existing file is shown; a missing or empty path leaves
                // the box empty.
                textExitationFile.Text = GetExcitationFilename(); 
                comboBoxExcitationFile.Visible = false;
                buttonExitationFile.Visible = true;
                textExitationFile.Visible = true;
                checkBoxUserDefined.Checked = true;
            }
        }

        /// <summary>
        /// Returns the file name part of the stored excitation path, e.g. "sweeps\a.wav" gives
        /// "a.wav", or an empty string when the path is null, empty or names no existing file.
        /// </summary>
        private string GetExcitationFilename()
        {
            if ( _project.ShakerProperties.ExcitationFile == null || _project.ShakerProperties.ExcitationFile.Length <= 0 )
                return string.Empty;

            if( File.Exists( _project.ShakerProperties.ExcitationFile ) )
                return Path.GetFileName( _project.ShakerProperties.ExcitationFile );

            return string.Empty;
        }

        /// <summary>
        /// Same checks as GetExcitationFilename but yields the folder, used to start the browse
        /// dialog where the current file lives.
        /// </summary>
        private string GetExcitationDirectory()
        {
            if ( _project.ShakerProperties.ExcitationFile == null || _project.ShakerProperties.ExcitationFile.Length <= 0 )
                return string.Empty;

            if( File.Exists( _project.ShakerProperties.ExcitationFile ) )
                return Path.GetDirectoryName( _project.ShakerProperties.ExcitationFile );

            return string.Empty;
        }

        /// <summary>
        /// Switches between the browse editor and the built-in drop-down; the flag goes into the
        /// project's ModalTemplate ShakerProperties, which is the copy the closing validation
        /// reads.
        /// </summary>
        private void checkBoxUserDefined_CheckedChanged( object sender, EventArgs e )
        {
            if( checkBoxUserDefined.Checked )
            {
                _project.ModalTemplate.ShakerProperties.UserDefinedFile = true;
                textExitationFile.Text = GetExcitationFilename();
                textExitationFile.Visible = true;
                comboBoxExcitationFile.Visible = false;
                buttonExitationFile.Visible = true;
            }
            else
            {
                _project.ModalTemplate.ShakerProperties.UserDefinedFile = false;
                // Re-selecting the stored resource keeps the drop-down in step with the project
                // after switching back from a user file.
                if( _project.ShakerProperties.ExcitationResource != enExcitationResource.UNKNOWN )
                {
                    comboBoxExcitationFile.SelectedItem = GetExcResString( _project.ShakerProperties.ExcitationResource );
                }
                else
                {
                    comboBoxExcitationFile.SelectedItem = null;
                }

                textExitationFile.Visible = false;                                
                comboBoxExcitationFile.Visible = true;
                buttonExitationFile.Visible = false;
            }  
        }

        public void GetProperties( out double sensitivity, out double triggerLevel )
        {
            sensitivity = textBoxSensitivity.Value;
            triggerLevel = textBoxTriggerLevel.Value;
        }

        /// <summary>
        /// On OK the checks run in order and stop at the first failure, which cancels the close and
        /// focuses that control: sensitivity and trigger level must be above zero, then a user file
        /// needs a non-empty text box and an existing stored path, otherwise a built-in resource
        /// must be selected.
        /// </summary>
        private void ShakerConfigDlg_FormClosing( object sender, FormClosingEventArgs e )
        {
            if ( DialogResult == DialogResult.OK )
            {
                if ( textBoxSensitivity.Value <= 0 )
                {
                    MessageBox.Show( "Invalid sensitivity specified." );
                    textBoxSensitivity.Focus();
                    e.Cancel = true;
                } 
                else if ( textBoxTriggerLevel.Value <= 0 )
                {
                    MessageBox.Show( "Invalid trigger level specified." );
                    textBoxTriggerLevel.Focus();
                    e.Cancel = true;
                }              
                else if ( _project.ModalTemplate.ShakerProperties.UserDefinedFile )
                {
                    // The text box is checked as well as the path because GetExcitationFilename
                    // leaves it empty whenever the stored file is missing.
                    if( textExitationFile.Text == null || textExitationFile.Text.Length <= 0 || 
                        !File.Exists( _project.ShakerProperties.ExcitationFile ) )
                    {
                        MessageBox.Show( "Please identify an exitation file.", "Exitation File Not Found" );
                        textExitationFile.Focus();
                        e.Cancel = true;
                    }
                }
                else if( comboBoxExcitationFile.SelectedItem == null)
                {
                    MessageBox.Show( "Please choose an exitation file.", "Exitation File Not Found" );
                    comboBoxExcitationFile.Focus();
                    e.Cancel = true;
                }               
            }
            else if ( DialogResult == DialogResult.Cancel )
            {
                // Cancel undoes what the handlers wrote into ShakerProperties while the dialog was
                // open, such as a browsed file or a new drop-down choice.
                _project.ShakerProperties.ExcitationFile = _prevExcitationFile;
                _project.ShakerProperties.ExcitationResource = _prevExcitationResource;
                _project.ShakerProperties.UserDefinedFile = _prevUserDefined;
            }
        }   

        /// <summary>
        /// Browses for a .wav file, starting in the folder of the current excitation file when that
        /// file exists; CheckFileExists makes the dialog accept only existing files.
        /// </summary>
        private void buttonExitationFile_Click( object sender, EventArgs e )
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "wav files (.wav)|*.wav";

            string dir = GetExcitationDirectory();
            if ( dir != null && dir.Length > 0 )
                dlg.InitialDirectory = dir;

            dlg.CheckFileExists = true;
            if ( DialogResult.OK == dlg.ShowDialog( this ) )
            {
                // The full path is stored in the project while the text box shows only its file
                // name.
                _project.ShakerProperties.ExcitationFile = dlg.FileName;
                textExitationFile.Text = GetExcitationFilename();
            }
        }
        // excitation file name from drop down list
        private void comboBoxExcitationFile_SelectedIndexChanged( object sender, EventArgs e )
        {
            // A cleared selection maps to UNKNOWN, so SetProperties and the check box handler
            // leave the list empty next time.
            if ( comboBoxExcitationFile.SelectedItem != null )
            {
                _project.ShakerProperties.ExcitationResource = GetExcResFromString( (string)comboBoxExcitationFile.SelectedItem );
            }
            else
                _project.ShakerProperties.ExcitationResource = enExcitationResource.UNKNOWN;
        }

        // get string name for excitation file resource
        private string GetExcResString( enExcitationResource exRes )
        {
            // The four names match the drop-down items and the strings GetExcResFromString
            // accepts; any other value, including UNKNOWN, gives an empty string, which matches no
            // item.
            string ret = null;

            switch( exRes )
            {
                case enExcitationResource.CHIRP:
                    ret = "Chirp";
                    break;
                case enExcitationResource.CHIRP_LINEAR:
                    ret = "Chirp_Linear";
                    break;
                case enExcitationResource.CHIRP_LINEAR_10:
                    ret = "Chirp_Linear_10";
                    break;
                case enExcitationResource.NOISE:
                    ret = "Noise";
                    break;
                default:
                    ret = string.Empty;
                    break;
            }
            return ret;
        }

        private enExcitationResource GetExcResFromString( string strExRes )
        {
            // Inverse of GetExcResString; the match is exact and case-sensitive, so any other
            // text, e.g. "chirp", yields UNKNOWN.
            enExcitationResource ret;

            switch( strExRes )
            {
                case "Chirp":
                    ret = enExcitationResource.CHIRP;
                    break;
                case "Chirp_Linear":
                    ret = enExcitationResource.CHIRP_LINEAR;
                    break;
                case "Chirp_Linear_10":
                    ret =  enExcitationResource.CHIRP_LINEAR_10;
                    break;
                case "Noise":
                    ret = enExcitationResource.NOISE;
                    break;
                default:
                    ret = enExcitationResource.UNKNOWN;
                    break;
            }
            return ret;
        }
    }
}
