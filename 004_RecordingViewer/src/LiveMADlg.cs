/*
 * Runs an MAEvaluator over a recording frame by frame so its amplified output can be viewed one
 * frame at a time. Calc Ref reads framerate, minimum frequency and amplification factor from the
 * text boxes and configures the evaluator. It then feeds in a reference run of frames from the
 * start of the recording and shows the first amplified bitmap with the elapsed time. Each > click
 * adds one more frame and shows the next result. _currentIdx is the read position shared by both
 * handlers, so > continues from where Calc Ref stopped.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Cuda;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using ImageAccess;
using QUAVIREX.Calculations;
using LorraRex;
using LorraRex.basic_functions;

namespace RecordingViewer
{
    public partial class LiveMADlg : Form
    {
        private readonly LorraRex.QUAVIREX_log _logger;

        private RecordingProperties _recProps;
        private ImageFileAccess _imageFileAccess_In;

        private int _currentIdx;
        private MAEvaluator _mae;
        public LiveMADlg(RecordingProperties recProps, ImageFileAccess imageFileAccess_In, LorraRex.QUAVIREX_log logger)
        {
            InitializeComponent();

            _recProps = recProps;
            _imageFileAccess_In = imageFileAccess_In;
            _logger = logger;

            pictureBoxResult.InitialImage = null;
            // Created once and reused; its settings are replaced on every Calc Ref click.
            _mae = new((Microsoft.Extensions.Logging.ILogger)null);
        }

        private void buttonCalc_Click(object sender, EventArgs e)
        {
            // set parameter for mae
            double minFreq = Convert.ToDouble(textMinFreq.Text);
            double framerate = Convert.ToDouble(textBoxFramerate.Text);
            double ampFactor = Convert.ToDouble(textBoxAmpFactor.Text);

            // Parameters are set before InitialCalculate, which resets the evaluator and refills
            // it with reference frames.
            _mae.SetParameters(framerate, minFreq, (int)_recProps.Width, (int)_recProps.Height,ampFactor, checkBoxCuda.Checked);
            
            labelCalcTime.Text = string.Empty;
            pictureBoxResult.Image = null;
            // Clearing and repainting before the long calculation stops the previous result from
            // staying on screen while frames are processed.
            pictureBoxResult.Refresh();

            DateTime startTime = System.DateTime.Now;
            InitialCalculate();
            Bitmap result = _mae.GetAmplifiedFrame();

            TimeSpan duration = new TimeSpan(DateTime.Now.Ticks - startTime.Ticks);
            labelCalcTime.Text = duration.TotalSeconds.ToString();

            _logger.LogToDesktop_ForPrototypingOnly($"LiveMA for [{_recProps.TotalNumImages}] frames took [{Convert.ToInt32(duration.TotalMilliseconds)}]ms from file:[{_imageFileAccess_In.GetFilename()}]");
            pictureBoxResult.Image = result;

            labelFrameNum.Text = _currentIdx.ToString();
        }

        public void InitialCalculate()
        {
            // get min freq of interest.
            double minFreq = Convert.ToDouble(textMinFreq.Text);

            // calc reference building period.
            //  times 3 is to ensure we have reference period
            int refPeriod = ((int)(Convert.ToDouble(textBoxFramerate.Text) / minFreq))*3;

            _mae.Reset();

            // When the loop ends, _currentIdx equals refPeriod, one past the last frame added, and
            // buttonNext_Click continues from that value.
            _currentIdx = 0;
            while (_currentIdx < refPeriod)
            {
                _imageFileAccess_In.ReadImage((uint)_currentIdx, _recProps, out DateTime time, out ushort[] image,true, out byte[] scaledImage, false, false);

                _mae.AddFrame(scaledImage, time);

                _currentIdx++;
            }
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            DateTime startTime = System.DateTime.Now;

            _currentIdx++;            
            _imageFileAccess_In.ReadImage((uint)_currentIdx, _recProps, out DateTime time, out ushort[] image, true, out byte[] scaledImage, false, false);
            // Unlike the reference run in InitialCalculate, no timestamp is passed with this
            // frame.
            _mae.AddFrame(scaledImage);

            Bitmap out0 = _mae.GetAmplifiedFrame();

            TimeSpan duration = new TimeSpan(DateTime.Now.Ticks - startTime.Ticks);
            labelCalcTime.Text = duration.TotalSeconds.ToString();

            pictureBoxResult.Image = out0;

            labelFrameNum.Text = _currentIdx.ToString();
        }

        private void LiveMADlg_Resize(object sender, EventArgs e)
        {
            // Keeps the frame label and the next button centred near the bottom edge. The picture
            // box grows with the window, leaving 220 pixels of height for the controls above and
            // below it.
            labelFrameNum.Location = new System.Drawing.Point(this.ClientSize.Width / 2 - 10, this.ClientSize.Height - 35);
            labelFrameNumLabel.Location = new System.Drawing.Point(this.ClientSize.Width / 2 - 50, this.ClientSize.Height - 35);
            buttonNext.Location = new System.Drawing.Point(this.ClientSize.Width / 2 + 20, this.ClientSize.Height - 40);

            pictureBoxResult.Size = new System.Drawing.Size(ClientSize.Width - 20, this.ClientSize.Height - 220);
        }
    }
}
