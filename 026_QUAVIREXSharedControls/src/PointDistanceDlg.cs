/*
 * Dialog form that lets the user pick a point's distance from the container's defined locations or
 * type a custom value. The constructor copies the incoming DistanceInfo, swaps a placeholder panel
 * for a FloatTextBox, fills the combo and preselects a matching entry. Selecting an entry copies
 * it into _ptDist and shows its distance. Typing clears the selection and flags the text so that
 * ValidateDistance writes it into _ptDist, with _inUpdate keeping the combo handler from reacting
 * to that cleared selection. Closing with OK is cancelled while the value is outside 0.1 to 1000,
 * and PointDistance returns a copy of the result.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Media;
using QUAVIREX.Common;
using QUAVIREX.Common.UI.Controls;


namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Dialog for entering or selecting the distance of a selected point.
    /// </summary>
    public class PointDistanceDlg : System.Windows.Forms.Form
    {
        #region Data

        private AnnotationContainer _annotationContainer;
        /// <summary>
        /// Working distance returned through PointDistance; ValidateDistance writes typed values
        /// into it.
        /// </summary>
        DistanceInfo _ptDist;
        /// <summary>
        /// First location reported by the container.
        /// </summary>
        DistanceInfo _defDist;
        FloatTextBox _ftbPointDist;
        /// <summary>
        /// Set while the key handler clears the combo selection, so the selection-changed handler
        /// does not overwrite the typed text.
        /// </summary>
        bool _inUpdate = false;
        /// <summary>
        /// Set by typing and cleared by ValidateDistance once the typed value is stored.
        /// </summary>
        bool _ftbPointDistChanged = false;
        private System.ComponentModel.IContainer components;

#endregion Data

        public PointDistanceDlg( AnnotationContainer annotationContainer, DistanceInfo ptDist )
        {
            this.InitializeComponent();
            this._annotationContainer = annotationContainer;
            // A null incoming distance stays null until a combo selection supplies one.
            this._ptDist = ptDist != null ? new DistanceInfo( ptDist ) : null;
            this.lblUnits.Text = this._annotationContainer.DistanceUnits == enDistanceUnits.Feet ? QUAVIREX.Shared.Controls.Properties.Resources.DistUnit_Feet : QUAVIREX.Shared.Controls.Properties.Resources.DistUnit_Meters;

            // The FloatTextBox takes the placeholder panel's position and size, and the panel is
            // then removed.
            this._ftbPointDist = new FloatTextBox();
            this._ftbPointDist.Location = this.pnlPointDist.Location;
            this._ftbPointDist.Margin = new System.Windows.Forms.Padding( 4, 5, 4, 5 );
            this._ftbPointDist.Name = "ftbPointDist";
            this._ftbPointDist.Size = new System.Drawing.Size( this.pnlPointDist.Width, this.pnlPointDist.Height );
            this._ftbPointDist.TabIndex = 4;
            this._ftbPointDist.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._ftbPointDist.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.ftbPointDist_KeyPress );
            this._ftbPointDist.Leave += new System.EventHandler( this.ftbPointDist_Leave );
            this.Controls.Add( this._ftbPointDist );
            this.Controls.Remove( this.pnlPointDist );

            // Clears the placeholder items added in InitializeComponent.
            this.cmbDistances.Items.Clear();
            DistanceInfo[] availableLocs;
            int cbIdx = -1;
            int cbIdx2 = -1;
            if ( this._annotationContainer.AvailableLocations( out availableLocs ) )
            {
                this._defDist = availableLocs[0];
                for ( int i = 0; i < availableLocs.Length; i++ )
                {
                    this.cmbDistances.Items.Add( availableLocs[i] );
                    // An entry matching by location name wins; otherwise the first entry with the
                    // same distance and unit is used.
                    if ( cbIdx < 0 && this._ptDist != null && this._ptDist.LocationName == availableLocs[i].LocationName )
                        cbIdx = i;
                    if ( cbIdx2 < 0 && this._ptDist != null && this._ptDist.Distance == availableLocs[i].Distance && this._ptDist.DistanceUnit == availableLocs[i].DistanceUnit )
                        cbIdx2 = i;
                }
            }
            // Setting SelectedIndex raises cmbDistances_SelectedIndexChanged, which copies the
            // entry into _ptDist and shows its distance; with no incoming distance the first entry
            // is taken.
            if ( this._ptDist == null )
                this.cmbDistances.SelectedIndex = 0;
            else
            {
                if ( cbIdx >= 0 || cbIdx2 >= 0 )
                    this.cmbDistances.SelectedIndex = cbIdx >= 0 ? cbIdx : cbIdx2;
                else
                {
                    // No match: nothing is selected and the text box shows the incoming custom
                    // value.
                    this.cmbDistances.SelectedIndex = -1;
                    this._ftbPointDist.Value = (float) this._ptDist.Distance;
                }
            }
            // Colours the text box according to its initial value.
            ValidateDistance();
        }

        #region Properties

        public DistanceInfo PointDistance
        {
            // A copy, so the caller cannot change the dialog's state.
            get { return new DistanceInfo( this._ptDist ); }
        }

        #endregion Properties

        #region Event handling methods

        private void ftbPointDist_Leave( object sender, System.EventArgs e )
        {
            if ( this._ftbPointDist.Enabled && !this._inUpdate )
            {
                this.ValidateDistance();
            }
        }
        private void ftbPointDist_KeyPress( object sender, System.Windows.Forms.KeyPressEventArgs e )
        {
            // Enter validates and stores the value; any other key marks the text as typed and
            // clears the combo selection under _inUpdate.
            if ( e.KeyChar == '\r' )
                ValidateDistance();
            else if ( !this._inUpdate )
            {
                this._ftbPointDistChanged = true;
                this._inUpdate = true;
                cmbDistances.SelectedIndex = -1;
                this._inUpdate = false;
            }
        }

        private bool ValidateDistance()
        {
            this._ftbPointDist.BackColor = cmbDistances.BackColor;
            // The accepted range is 0.1 to 1000 inclusive in the container's unit. For example,
            // 0.05 or 1000.5 turns the box pink and returns false without storing anything.
            if ( this._ftbPointDist.Value < 0.1f || this._ftbPointDist.Value > 1000.0f )
            {
                this._ftbPointDist.BackColor = Color.Pink;
                return false;
            }
            // Only a value typed by the user is written into _ptDist; a value shown from a combo
            // entry is already there.
            if ( this._ftbPointDistChanged )
            {
                this._ftbPointDistChanged = false;
                // A typed value is a custom distance with no location name. Here _ptDist is always
                // a copy, so combo items are not modified.
                this._ptDist.LocationName = null;
                this._ptDist.Distance = this._ftbPointDist.Value;
                this._ptDist.DistanceUnit = this._annotationContainer.DistanceUnits;
            }
            return true;
        }
        private void PointDistanceDlg_FormClosing( object sender, FormClosingEventArgs e )
        {
            // Closing because the application exits skips validation.
            if ( e.CloseReason == CloseReason.ApplicationExitCall )
                return;
            // Only a user close with an OK result is checked; an invalid value beeps and keeps the
            // dialog open, and Cancel closes without validation.
            if ( e.CloseReason == CloseReason.UserClosing && DialogResult == DialogResult.OK )
            {
                if ( !ValidateDistance() )
                {
                    System.Media.SystemSounds.Beep.Play();
                    e.Cancel = true;
                    return;
                }
            }
        }

        #endregion Event handling methods

        private void cmbDistances_SelectedIndexChanged( object sender, System.EventArgs e )
        {
            if ( this._inUpdate )
                return;
            if ( this.cmbDistances.SelectedItem != null )
            {
                // A copy of the combo item is kept, not the item itself.
                this._ptDist = new DistanceInfo( (DistanceInfo) this.cmbDistances.SelectedItem );
                // Setting Value in code raises no KeyPress, so the typed flag stays clear and
                // ValidateDistance only recolours the box.
                this._ftbPointDist.Value = (float) this._ptDist.Distance;
                this.ValidateDistance();
            }
        }
        #region Form generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if ( this.components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        private System.Windows.Forms.ComboBox cmbDistances;
        private System.Windows.Forms.Label lblDistances;
        private System.Windows.Forms.Label lblPointDist;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        /// <summary>
        /// Placeholder only; the constructor removes it once the FloatTextBox takes its place.
        /// </summary>
        private System.Windows.Forms.Panel pnlPointDist;
        private System.Windows.Forms.Label lblUnits;
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmbDistances = new System.Windows.Forms.ComboBox();
            this.lblDistances = new System.Windows.Forms.Label();
            this.lblPointDist = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.pnlPointDist = new System.Windows.Forms.Panel();
            this.lblUnits = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cmbDistances
            // 
            this.cmbDistances.FormattingEnabled = true;
            this.cmbDistances.Items.AddRange( new object[] {
            "Spectrum",
            "Waveform",
            "Orbital"} );
            this.cmbDistances.Location = new System.Drawing.Point( 148, 30 );
            this.cmbDistances.Name = "cmbDistances";
            this.cmbDistances.Size = new System.Drawing.Size( 135, 21 );
            this.cmbDistances.TabIndex = 51;
            this.cmbDistances.SelectedIndexChanged += new System.EventHandler( this.cmbDistances_SelectedIndexChanged );
            // 
            // lblDistances
            // 
            this.lblDistances.Location = new System.Drawing.Point( 165, 9 );
            this.lblDistances.Name = "lblDistances";
            this.lblDistances.Size = new System.Drawing.Size( 100, 18 );
            this.lblDistances.TabIndex = 52;
            this.lblDistances.Text = "Defined Distances";
            this.lblDistances.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblPointDist
            // 
            this.lblPointDist.Location = new System.Drawing.Point( 19, 9 );
            this.lblPointDist.Name = "lblPointDist";
            this.lblPointDist.Size = new System.Drawing.Size( 100, 18 );
            this.lblPointDist.TabIndex = 53;
            this.lblPointDist.Text = "Point Distance";
            this.lblPointDist.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point( 208, 67 );
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size( 75, 23 );
            this.btnCancel.TabIndex = 54;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point( 127, 67 );
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size( 75, 23 );
            this.btnOK.TabIndex = 55;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            // 
            // pnlPointDist
            // 
            this.pnlPointDist.Location = new System.Drawing.Point( 19, 30 );
            this.pnlPointDist.Name = "pnlPointDist";
            this.pnlPointDist.Size = new System.Drawing.Size( 82, 21 );
            this.pnlPointDist.TabIndex = 56;
            // 
            // lblUnits
            // 
            this.lblUnits.Location = new System.Drawing.Point( 105, 31 );
            this.lblUnits.Name = "lblUnits";
            this.lblUnits.Size = new System.Drawing.Size( 35, 18 );
            this.lblUnits.TabIndex = 57;
            this.lblUnits.Text = "unit";
            this.lblUnits.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // PointDistanceDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size( 297, 105 );
            this.Controls.Add( this.lblUnits );
            this.Controls.Add( this.pnlPointDist );
            this.Controls.Add( this.btnOK );
            this.Controls.Add( this.btnCancel );
            this.Controls.Add( this.lblPointDist );
            this.Controls.Add( this.lblDistances );
            this.Controls.Add( this.cmbDistances );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PointDistanceDlg";
            this.Text = "Enter the distance of the selected point";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.PointDistanceDlg_FormClosing );
            this.ResumeLayout( false );

        }
        #endregion      

        #endregion Form generated code
    }
}
