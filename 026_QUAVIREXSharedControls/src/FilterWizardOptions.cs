/*
 * A dialog that collects three numeric filter settings and a spectrum type, pre-filled from the
 * constructor's arguments. The constructor builds three numeric text boxes in code and places each
 * beside its designer label. The FormClosing handler checks the entries only when the dialog is
 * closing with OK, resets any bad value and cancels the close. The caller reads the final values
 * through GetResults once the form has closed.
 */
using QUAVIREX.Common;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Dialog for defining the number of frequencies the user would like to implement in 
    /// the ConvertToHDR method to convert raw AMS data to HDR data. 
    /// </summary>
    public partial class FilterWizardOptions : Form
    {
        /// <summary>
        /// These boxes are created in the constructor, not in InitializeComponent, so they exist
        /// only after construction.
        /// </summary>
        Int32TextBox _numFreqsTextBox;
        Int32TextBox _factorTextBox;
        FloatTextBox _cyclesTextBox;

        /// <summary>
        /// The bounds are inclusive: a count of 10 passes and 11 is rejected.
        /// </summary>
        private const int MAX_NUM_FRQS = 10;
        private const int MAX_FACTOR = 10;
        private const float MAX_CYCLES = 20;
       
        /// <summary>
        /// Constructs an instance of this class. 
        /// </summary>
        /// <param name="currentNumFreqs">Number of frequencies currently set as default.</param>
        /// <param name="factor">Current HDR factor</param>
        /// <param name="cycles">Current value for number of cycles</param>
        public FilterWizardOptions( int currentNumFreqs, int factor, float cycles, enMotMapSpecType specType )
        {
            // This must run first, because each box's position is taken from a label that
            // InitializeComponent creates; for example, labelNumFreqs at Y 25 puts its box at Y
            // 22.
            InitializeComponent();

            _numFreqsTextBox = new Int32TextBox();
            _numFreqsTextBox.Size = new System.Drawing.Size( 75, 25 );
            _numFreqsTextBox.Location = new System.Drawing.Point( 182, labelNumFreqs.Location.Y - 3 );
            _numFreqsTextBox.TabIndex = 0;
            _numFreqsTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // The incoming value is not range-checked here, so an out-of-range default is caught
            // only when the user presses OK.
            _numFreqsTextBox.Value = currentNumFreqs;
            _numFreqsTextBox.AllowNegative = false;
            Controls.Add( _numFreqsTextBox );

            _factorTextBox = new Int32TextBox();
            _factorTextBox.Size = new System.Drawing.Size( 75, 25 );
            _factorTextBox.Location = new System.Drawing.Point( 182, labelFactor.Location.Y - 3 );
            _factorTextBox.TabIndex = 0;
            _factorTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            _factorTextBox.Value = factor;
            _factorTextBox.AllowNegative = false;
            Controls.Add( _factorTextBox );

            _cyclesTextBox = new FloatTextBox();
            _cyclesTextBox.Size = new System.Drawing.Size( 75, 25 );
            _cyclesTextBox.Location = new System.Drawing.Point( 182, labelCycles.Location.Y - 3 );
            _cyclesTextBox.TabIndex = 0;
            _cyclesTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            _cyclesTextBox.Value = cycles;
            _cyclesTextBox.AllowNegative = false;
            Controls.Add( _cyclesTextBox );

            // If specType is neither Average nor RotorSpeed, both buttons start unchecked, and
            // pressing OK is then refused until one is chosen.
            rbAverage.Checked = ( specType == enMotMapSpecType.Average );
            rbPeak.Checked = ( specType == enMotMapSpecType.RotorSpeed );
        }

        private void FilterWizardOptions_FormClosing( object sender, FormClosingEventArgs e )
        {
            // A close caused by an Application.Exit call skips validation, so a message box or a
            // cancelled close never blocks shutdown.
            if( e.CloseReason == CloseReason.ApplicationExitCall ) return;
            //The user wants to implement the selected amount of frequencies. So do whatever validation you need.
            if( DialogResult == DialogResult.OK )
            {
                string caption = "Error";
                // A value is rejected only when it is zero or above the bound.
                if( _numFreqsTextBox.Value == 0 || _numFreqsTextBox.Value > MAX_NUM_FRQS )
                {
                    MessageBox.Show( "Specified number of frequencies must be greater than 0 and less than " + MAX_NUM_FRQS.ToString( ) +
                                     ".\n\nPlease enter valid value.", caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
                    // The box is reset to a usable default and the close is cancelled, so the
                    // dialog stays open showing that value. The checks are independent, so one OK
                    // press can raise several message boxes.
                    _numFreqsTextBox.Value = 3;
                    e.Cancel = true;
                }
                if( _factorTextBox.Value == 0 || _factorTextBox.Value > MAX_FACTOR )
                {
                    MessageBox.Show( "Specified HDR factor must be greater than 0 and less than " + MAX_FACTOR.ToString( ) +
                                     ".\n\nPlease enter valid value.", caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
                    _factorTextBox.Value = 5;
                    e.Cancel = true;
                }
                // This is an exact comparison with 0, so a fractional entry such as 0.5 passes.
                if( _cyclesTextBox.Value == 0 || _cyclesTextBox.Value > MAX_CYCLES )
                {
                    MessageBox.Show( "Specified number of cycles must be greater than 0 and less than " + MAX_CYCLES.ToString( ) +
                                     ".\n\nPlease enter valid value.", caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
                    _cyclesTextBox.Value = 10;
                    e.Cancel = true;
                }
                // This rejects both neither and both buttons being checked; unlike the numeric
                // checks, nothing is reset here.
                if( ( rbAverage.Checked == false && rbPeak.Checked == false ) || ( rbAverage.Checked == true && rbPeak.Checked == true ) )
                {
                    MessageBox.Show( "Please select the desired spectrum type.", caption, MessageBoxButtons.OK, MessageBoxIcon.Error );
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Returns whatever the controls hold at the time of the call. Any state in which Average
        /// is unchecked maps to RotorSpeed.
        /// </summary>
        public void GetResults( out int freqs, out int factor, out float cycles, out enMotMapSpecType specType )
        {
            freqs = _numFreqsTextBox.Value;
            factor = _factorTextBox.Value;
            cycles = _cyclesTextBox.Value;
            specType = rbAverage.Checked ? enMotMapSpecType.Average : enMotMapSpecType.RotorSpeed;
        }
    }
}
