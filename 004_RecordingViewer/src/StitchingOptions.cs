/*
 * Modal dialog asking for single or multiple recording stitching; the radio choice is stored when
 * the form closes, whichever button closed it.
 */
using System.Windows.Forms;

namespace RecordingViewer
{
    public partial class StitchingOptions : Form
    {
        enStitchingType _type;

        public StitchingOptions()
        {
            InitializeComponent();
        }

        private void StitchingOptions_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (rbOneRecording.Checked)
                _type = enStitchingType.OneRecording;
            else
                _type = enStitchingType.TwoRecordings;
        }

        /// <summary>
        /// Meaningful only after the dialog has closed.
        /// </summary>
        public enStitchingType GetStitchType()
        {
            return _type;
        }
    }
}
