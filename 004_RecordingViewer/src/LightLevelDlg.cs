/*
 * Plots the mean brightness of a recording over time. On each Calculate click it reads every Nth
 * frame as a scaled 8-bit image, averages its pixels with Emgu CV, and passes the resulting series
 * to a CustomPlot docked inside panelPlot. The recording properties and the file reader given to
 * the constructor are kept and reused for each calculation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using ImageAccess;
using QUAVIREX.Shared.Controls;

namespace RecordingViewer
{
    public partial class LightLevelDlg : Form
    {
        private RecordingProperties _recProps;
        private ImageFileAccess _imageFileAccess;
        private CustomPlot plot;

        public LightLevelDlg(RecordingProperties recProps, ImageFileAccess imageFileAccess)
        {
            InitializeComponent();
            _recProps = recProps;
            _imageFileAccess = imageFileAccess;

            this.plot = new CustomPlot();
            this.plot.Name = "plot";

            panelPlot.Controls.Add(plot);
            plot.Dock = System.Windows.Forms.DockStyle.Fill;
        }

        private void LightLevelDlg_Resize(object sender, EventArgs e)
        {

        }

        private unsafe void buttonCalc_Click(object sender, EventArgs e)
        {
           
            // Values below 1 are raised to 1 so the loop always advances; e.g. with 100 images and
            // the default 20, frames 0, 20, 40, 60 and 80 are read, giving five plot points.
            int frameInterval = Convert.ToInt32(textFrameInterval.Text);
            if (frameInterval < 1)
                frameInterval = 1;

            List<double> avgIs = new List<double>();

            double numPixels = (double)_recProps.Width * (double)_recProps.Height;

            for (int i = 0; i < _recProps.TotalNumImages; i += frameInterval)
            {
                _imageFileAccess.ReadImage((uint)i, _recProps, out DateTime time, out ushort[] image, true, out byte[] scaledImage, false, false);
                fixed (byte* arrayPtr = scaledImage)
                {
                    IntPtr ptr = (IntPtr)arrayPtr;

                    // Wraps the pinned byte buffer using Width as the row stride, since each gray
                    // pixel is one byte; the image is used only inside the fixed block while the
                    // buffer stays pinned.
                    Image<Gray, byte> img = new Image<Gray, byte>((int)_recProps.Width, (int)_recProps.Height, (int)_recProps.Width, ptr);
                    MCvScalar sum = CvInvoke.Sum(img);
                    // The channel-0 sum divided by Width*Height is the mean gray level of this
                    // frame, between 0 and 255.
                    avgIs.Add(sum.V0 / numPixels);
                }
            }

            float[] arr = new float[avgIs.Count];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = (float)avgIs[i];
            }

            Data1Num data = new();
            data.Populate(arr.Length, arr);

            // Earlier data is cleared first so each click shows only the newest series.
            plot.ClearData(true);
            plot.AddData(data);
        }

    }
}
