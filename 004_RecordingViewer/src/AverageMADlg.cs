/*
 * Builds an averaged reference frame from the first N raw frames of a recording with
 * MAEvaluator_Average, writes it back as the reference frame and shows it, then lets the user step
 * forward and see each following frame amplified against that average. The shared _mae evaluator
 * is reset and filled by buttonCalc_Click through InitialCalculate, and buttonNext_Click keeps
 * adding frames to the same evaluator. _currentIdx tracks the frame on screen: Calc sets it to 0
 * and each Next press advances it by one.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using QUAVIREX.Calculations;
using LorraRex;
using ImageAccess;

namespace RecordingViewer
{
    public partial class AverageMADlg : Form
    {

        private readonly QUAVIREX_log _logger;

        RecordingProperties _recProps;
        ImageFileAccess _imageFileAccess_In;
        /// <summary>
        /// Index of the frame on screen; it is advanced before reading, so the first Next press
        /// after Calc shows frame 1.
        /// </summary>
        int _currentIdx;

        /// <summary>
        /// The evaluator is configured only in buttonCalc_Click, so Calc must run before Next.
        /// </summary>
        MAEvaluator_Average _mae;

        public AverageMADlg(RecordingProperties recProps, ImageFileAccess imageFileAccess_In, QUAVIREX_log logger)
        {
            InitializeComponent();

            this._recProps = recProps;
            this._imageFileAccess_In = imageFileAccess_In;

            this._logger = logger;

            pictureBoxResult.InitialImage = null;

            _mae = new MAEvaluator_Average();

            // Both start at the full frame count; the text box can be lowered to average fewer
            // frames.
            labelNumImages.Text = _recProps.TotalNumImages.ToString();
            textBoxNumImages.Text = _recProps.TotalNumImages.ToString();
        }

        private void buttonCalc_Click(object sender, EventArgs e)
        {
            // Size, format and the CUDA choice are re-applied on every Calc, so changing the check
            // box takes effect on the next Calc.
            _mae.SetParameters((int)_recProps.Width, (int)_recProps.Height, _recProps.ImageFormat, checkBoxCuda.Checked);

            double ampFactor = Convert.ToDouble(textBoxAmpFactor.Text);
            _mae.SetAmplificationFactor(ampFactor);

            labelCalcTime.Text = string.Empty;
            pictureBoxResult.Image = null;
            pictureBoxResult.Refresh();

            // Only InitialCalculate falls inside the timed span, so the label shows the averaging
            // time alone.
            DateTime timeStart = DateTime.Now;

            InitialCalculate();

            TimeSpan elapsed = new TimeSpan(DateTime.Now.Ticks - timeStart.Ticks);
            labelCalcTime.Text = elapsed.TotalSeconds.ToString();

            _logger.LogToDesktop_ForPrototypingOnly(
                $"AverageMA for [{_recProps.TotalNumImages}] frames took [{Convert.ToInt32(elapsed.TotalMilliseconds)}]ms from file:[{_imageFileAccess_In.GetFilename()}]", null);


            _currentIdx = 0;
            _imageFileAccess_In.ReadImage((uint)_currentIdx, _recProps, out _, out var input1, true, out _, false, false);
            var output = _mae.GetReferenceFrame();

            // write to image file access
            _imageFileAccess_In.WriteReferenceFrame(output, (uint)output.Length, 0, (uint)(_recProps.TotalNumImages - 1), true);

            // The 16-bit reference words are reduced to 8-bit bytes because BuildBitmap is given
            // byte data.
            byte[] bytes = LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesEight(_recProps.Width, _recProps.Height, output);
            pictureBoxResult.Image = ImageFileAccess.BuildBitmap(_recProps.Width, _recProps.Height, bytes);

            labelFrameNum.Text = _currentIdx.ToString();
        }

        /// <summary>
        /// Reset clears earlier frames, so repeated Calc presses do not mix averages. With the text
        /// box at 1, only frame 0 is added, and at 0 the loop adds nothing.
        /// </summary>
        public void InitialCalculate()
        {
            _mae.Reset();

            // Convert.ToInt32 throws on non-integer text before any frame is read.
            int count = Convert.ToInt32(textBoxNumImages.Text);

            for (int idx = 0; idx < count; ++idx)
            {
                _imageFileAccess_In.ReadRawImage((uint)idx, _recProps, out _, out var rawData);
                _mae.AddFrame(rawData);
            }
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            double ampFactor = Convert.ToDouble(textBoxAmpFactor.Text);
            _mae.SetAmplificationFactor(ampFactor);

            DateTime timeStart = DateTime.Now;

            // Raw data feeds the running average, and the 16-bit image of the same frame is the
            // input that is amplified.
            _currentIdx++;
            _imageFileAccess_In.ReadRawImage((uint)_currentIdx, _recProps, out _, out var newData);
            _imageFileAccess_In.ReadImage((uint)_currentIdx, _recProps, out _, out var rawNew16, true, out _, false, false);
            // The new frame joins the average before amplification, so the reference already
            // includes it.
            _mae.AddFrame(newData);
            var output = _mae.GetAmplifiedFrame(rawNew16);


            DateTime timeEnd = DateTime.Now;
            TimeSpan elapsed = new TimeSpan(timeEnd.Ticks - timeStart.Ticks);
            labelCalcTime.Text = elapsed.TotalSeconds.ToString();

            byte[] bytes = LorraRex.Convert.ConvertImageData.ConvertWordsSixteenToBytesEight(_recProps.Width, _recProps.Height, output);
            pictureBoxResult.Image = ImageFileAccess.BuildBitmap(_recProps.Width, _recProps.Height, bytes);

            labelFrameNum.Text = _currentIdx.ToString();
        }

        private void LiveMADlg_Resize(object sender, EventArgs e)
        {
            // The labels and the button are placed relative to the client centre and bottom. For a
            // 717x649 client, the frame label lands at (348, 614) and the picture box becomes
            // 697x429.
            labelFrameNum.Location = new Point(this.ClientSize.Width / 2 - 10, this.ClientSize.Height - 35);
            labelFrameNumLabel.Location = new Point(this.ClientSize.Width / 2 - 50, this.ClientSize.Height - 35);
            buttonNext.Location = new Point(this.ClientSize.Width / 2 + 20, this.ClientSize.Height - 40);

            pictureBoxResult.Size = new Size(this.ClientSize.Width - 20, this.ClientSize.Height - 220);
        }
    }
}
