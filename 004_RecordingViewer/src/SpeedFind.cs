/*
 * Exports every frame of a recording as 16-bit LZW TIFF files, runs an external Python script over
 * that folder, and opens a form for choosing a pixel on the first frame. The constructor does the
 * work in a fixed order: PerformExport fills _ifa, _recProps and _strDirectory and writes the
 * TIFFs, then the controls are built, frame 0 is read as the background bitmap, the script runs on
 * the folder, and ImportFile lists shaft coordinates from a JSON file. Picking a list entry,
 * clicking the image, pressing Enter in a coordinate box or using a direction button each rewrite
 * the X and Y boxes and redraw a red cross through buttonDisplay_Click. PerformFFTSpeedFindingCalc
 * charts one pixel's values over time, averages the spectra of a square of pixels around it and
 * reports the peak as Hz and RPM.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using QUAVIREX.Calculations;
using QUAVIREX.Calculations.Filtering;
using QUAVIREX.Common;
using LorraRex;
using ImageAccess;
using Newtonsoft.Json;

namespace RecordingViewer
{
    public partial class SpeedFind : Form
    {
        /// <summary>
        /// Folder that receives the exported TIFFs; PerformExport sets it, and the constructor
        /// passes it to the Python script as its input folder.
        /// </summary>
        string _strDirectory;

        private ImageFileAccess _ifa;
        private RecordingProperties _recProps;
        private Bitmap _origImage;
        private string _filename;
        /// <summary>
        /// Shaft coordinates from ImportFile; null until a JSON file has been read, and the list
        /// box handler indexes into it.
        /// </summary>
        private ShaftLocationCollection _slc;
        /// <summary>
        /// Read by ProcessImages; 0 is the only value for which frames are written.
        /// </summary>
        private int _bitDepth;

        /// <summary>
        /// Stores the reader, properties and bit depth, checks the depth, creates the output folder
        /// if needed and then writes the TIFFs synchronously before returning.
        /// </summary>
        public void PerformExport(ImageFileAccess imageFileAccess, RecordingProperties recProps, string filename, int bitDepth)
        {
            // Make a directory for the tiffs
            _ifa = imageFileAccess;
            _recProps = recProps;
            _bitDepth = bitDepth;

            // Accepts 0 and 8 to 12. The three fields above are already overwritten when an
            // invalid depth makes this return, and no folder is created then.
            if(bitDepth != 8 && bitDepth != 9 && bitDepth != 10 && bitDepth != 11 && bitDepth != 12 && bitDepth != 0)
            {
                MessageBox.Show("Invalid Bit Depth\n");
                return;
            }

            string filepath = Path.GetDirectoryName(filename);
            string filenameNoExt = Path.GetFileNameWithoutExtension(filename);
            // For data/run1.rec the folder is data/run1_tiffs, beside the recording.
            _strDirectory = Path.Combine(filepath, filenameNoExt + "_tiffs");

            if (!Directory.Exists(_strDirectory))
            {
                Directory.CreateDirectory( _strDirectory );
            }

            ProcessImages(_ifa);
        }

        private void ProcessImages(object sender)
        {
            // Any accepted depth other than 0 leaves the folder empty, because only this branch
            // exports.
            if (_bitDepth == 0)
            {
                // Every frame of the recording is exported. The five-digit zero padding, as in 00042.tif,
                // keeps the files in frame order when sorted by name.
                Parallel.ForEach(Enumerable.Range(0, (int)_recProps.TotalNumImages), idx =>
                {
                    try
                    {
                        // Each parallel iteration gets its own ushort array, which ConvertTiff
                        // then changes in place.
                        _ifa.ReadImage((uint)idx, _recProps, out DateTime _, out ushort[] arImage, false);

                        string filename = Path.Combine(_strDirectory, idx.ToString("D5") + ".tif");
                        ConvertTiff(arImage, filename);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("error converting file\n"+e.ToString());
                    }

                });
            }
        }

        /// <summary>
        /// Scales samples into the 16-bit range, wraps them as a Gray16 image and writes it to dst.
        /// The caller's array is modified.
        /// </summary>
        public void ConvertTiff(ushort[] data, string dst)
        {
            for (int pix = 0; pix < data.Length; pix++)
            {
                // A 12-bit maximum of 4095 becomes 65520; the cast keeps only the low 16 bits, so
                // values above 4095 lose their top bits.
                data[pix] = (ushort)(data[pix] << 4);
            }
            var BMP = ConvertImage(data);
            TIFF_Save(BMP, dst);
        }

        private System.Windows.Media.Imaging.BitmapSource ConvertImage(ushort[] data)
        {
                System.Windows.Media.PixelFormat p = System.Windows.Media.PixelFormats.Gray16;
                int stride = _recProps.Width * 2; // Textures/pixels are 16bit and not packed, so there won't be any padding.
                var palette = System.Windows.Media.Imaging.BitmapPalettes.Gray16;
                double dpi = 96.0;

            // Width and height come from _recProps, so data must hold Width × Height samples; a
            // 640-pixel row spans 1280 bytes.
            return System.Windows.Media.Imaging.BitmapSource.Create((int)_recProps.Width,
                                                         (int)_recProps.Height,
                                                         dpi, dpi,
                                                         p, palette,
                                                         data, stride);
        }


        private void TIFF_Save(System.Windows.Media.Imaging.BitmapSource bmpSource, string sFileName)
        {
            // FileMode.Create replaces an existing file of the same name, so a repeated export
            // overwrites earlier frames.
            using (System.IO.FileStream fs = new System.IO.FileStream(sFileName, System.IO.FileMode.Create))
            {
                System.Windows.Media.Imaging.TiffBitmapEncoder encTIFF =
                    new System.Windows.Media.Imaging.TiffBitmapEncoder();
                // LZW is lossless, so the shifted 16-bit values are stored exactly.
                encTIFF.Compression =
                    System.Windows.Media.Imaging.TiffCompressOption.Lzw;
                encTIFF.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bmpSource));
                encTIFF.Save(fs);
            }
        }



        public SpeedFind(ImageFileAccess ifa, RecordingProperties recProps, string filename)
        {
            // _bitDepth is still 0 here, so every frame is exported and _strDirectory is set
            // before the script arguments below use it.
            PerformExport(ifa, recProps, filename, _bitDepth);

            InitializeComponent();

            _ifa = ifa;
            _recProps = recProps;
            _filename = filename;

            // This overload gives frame 0 as a Bitmap, kept unchanged as the base that
            // UpdateCursorDisplay copies for each cross.
            _ifa.ReadImage(0, _recProps, true, out DateTime _, out _origImage, false);

            // These four values are passed only to the script, in this order, after the folder.
            double matchTolerance = 0.03;
            double maxPixThreshold = 0.025;
            double binaryClosingThreshold = 0.025;
            int erosionIterations = 7;

            ProcessStartInfo start = new ProcessStartInfo();
            // The interpreter and the script come from the settings (appSettings PythonExe and
            // SpeedFindScript); by default Debian's python3 and the script beside the program.
            start.FileName = ConfigurationManager.AppSettings["PythonExe"] ?? "/usr/bin/python3"; // Specify exe name.
            string script = ConfigurationManager.AppSettings["SpeedFindScript"] ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "automatic_shaft_inspection.py");
            // The doubles are formatted with the current culture, so 0.03 appears as 0,03 where a
            // comma is the decimal separator.
            start.Arguments = $"\"{script}\" \"{this._strDirectory}\" {matchTolerance} {maxPixThreshold} {binaryClosingThreshold} {erosionIterations}"; // Specify arguments.
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            string teststring = "";
            try
            {
                using (Process process = Process.Start(start))
                {
                    using (StreamReader reader = process.StandardOutput)
                    {
                        // ReadToEnd blocks until the script closes its output, so the form is not
                        // shown before the script finishes.
                        teststring = reader.ReadToEnd(); // Read output
                        Console.Write(teststring);
                    }
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Without the interpreter the window still opens, with no shaft locations listed.
                MessageBox.Show(ex.Message, "Speed Find");
            }

            // Needs InitializeComponent and _origImage first; the resize call applies the computed
            // layout to the starting client size.
            UpdateCursorDisplay();
            SpeedFind_Resize(this, null);

            // The coordinates come from the JSON file that ImportFile reads; the script output is
            // not parsed here.
            ImportFile(teststring);
        }

        /// <summary>
        /// Every position change ends here; it redraws the cross at the X and Y box values.
        /// </summary>
        private void buttonDisplay_Click(object sender, EventArgs e)
        {
            UpdateCursorDisplay();

            int x = Convert.ToInt32(textBoxLocX.Text);
            int y = Convert.ToInt32(textBoxLocY.Text);
        }

        /// <summary>
        /// Reads a square of (2·radius+1)² pixels around the centre from every frame, plots the
        /// centre pixel's waveform, then averages the per-pixel spectra to find a dominant
        /// frequency.
        /// </summary>
        private void PerformFFTSpeedFindingCalc(int centerX, int centerY)
        {
            int imagesPerSecond = _recProps.Width;

            int radius = Convert.ToInt16(textBoxRadius.Text);

            // With the default radius of 2 this is 5 × 5 = 25 pixels, and the centre lands at
            // index 12.
            int totalPix = (radius * 2 + 1) * (radius * 2 + 1);
            
            int[] pixIndices = new int[totalPix];
            int idx = 0;
            int centerIdx = 0;
            for (int y = -radius; y <= radius; y++)
            {
                for (int x = -radius; x <= radius; x++)
                {
                    int xOffset = centerX + x;
                    int yOffset = (centerY + y) * _recProps.Width;

                    // Row-major index: width 640, centre (100, 50) and offset (−2, −2) give 48 ×
                    // 640 + 98 = 30818.
                    pixIndices[idx] = yOffset + xOffset;

                    if (x == 0 && y == 0)
                        centerIdx = idx;

                    idx++;
                }
            }

            float[][] arPix = new float[totalPix][];
            for (int pix = 0; pix < totalPix; pix++)
            {
                arPix[pix] = new float[(int)_recProps.TotalNumImages];
            }

            // Each iteration writes only slot i of every pixel array, so no two frames write the
            // same element.
            Parallel.For(0, (long)_recProps.TotalNumImages, (long i, ParallelLoopState loopState) =>
            {
                _ifa.ReadImage((uint)i, _recProps, out DateTime _, out ushort[] imageData, false);
                for (int pix = 0; pix < totalPix; pix++)
                {
                    ushort m_val = imageData[pixIndices[pix]];
                    arPix[pix][i] = m_val;
                }
            });

            Series s = chartWaveform.Series[0];
            s.Points.Clear();

            // Tracks the centre pixel's range so the Y axis fits its waveform; samples are never
            // negative, so mmax starting at 0 is enough.
            int mmin = Int32.MaxValue;
            int mmax = 0;
            for (int i = 0; i < (long)_recProps.TotalNumImages; i++)
            {
                s.Points.Add(new SeriesPoint(i, arPix[centerIdx][i]));

                if (arPix[centerIdx][i] < mmin)
                    mmin = (int)arPix[centerIdx][i];
                if (arPix[centerIdx][i] > mmax)
                    mmax = (int)arPix[centerIdx][i];
            }

            ((chartWaveform.Diagram as XYDiagram).AxisX.WholeRange as DevExpress.XtraCharts.Range).SetMinMaxValues(0, _recProps.TotalNumImages);
            ((chartWaveform.Diagram as XYDiagram).AxisY.WholeRange as DevExpress.XtraCharts.Range).SetMinMaxValues(mmin, mmax);

            // The transform length is the frame count, and the same instance serves every pixel
            // before Cleanup.
            MKL_FFT mfft = new MKL_FFT((QUAVIREX_log)null, arPix[0].Length);

            float[][] arFFT = new float[totalPix][];
            for (int pix = 0; pix < totalPix; pix++)
            {
                arFFT[pix] = mfft.Execute(arPix[pix], enWindowType.Hanning);
            }

            mfft.Cleanup();

            double[] arCmbAmp = new double[arPix[0].Length];

            for (int pix = 0; pix < arFFT.Length; pix++)
            {
                for (int i = 0; i < arFFT[0].Length; i++)
                {
                    // Sums each bin across all pixels; bins past the FFT output length stay 0.
                    arCmbAmp[i] += arFFT[pix][i];
                }
            }

            double[] arCmbAmp2 = new double[arPix[0].Length];
            for (int i = 0; i < arPix[0].Length; i++)
            {
                // Divides by the pixel count, so 25 pixels summing to 500 in a bin give 20.
                arCmbAmp2[i] = (arCmbAmp[i] / arPix.Length);
            }

            Series s1 = chartSpectrum.Series[0];
            s1.Points.Clear();
            Series s2 = chartSpectrum.Series[1];
            s2.Points.Clear();


            // Bins spread from 0 to half the frame rate: 1000 fps with 500 bins gives 1 Hz per
            // bin.
            float hzBetweenFreqs = (float)_recProps.Framerate / 2.0f / arFFT[0].Length;

            // Starts at bin 1, leaving the constant (0 Hz) component off the chart.
            for (int i = 1; i < arFFT[0].Length; i++)
            {
                float hz = i * hzBetweenFreqs;

                s1.Points.Add(new SeriesPoint(hz, arFFT[centerIdx][i]));

                s2.Points.Add(new SeriesPoint(hz, arCmbAmp2[i]));
            }

            double max = 0;
            int maxIdx = 0;
            // Keeps the largest averaged bin that rises above its left neighbour, from bin 2 on;
            // with no such bin maxIdx stays 0 and 0 Hz is shown.
            for (int i = 2; i < arCmbAmp2.Length; i++)
            {
                if (arCmbAmp2[i] > max && arCmbAmp2[i - 1] < arCmbAmp2[i])
                {
                    max = arCmbAmp2[i];
                    maxIdx = i;
                }
            }

            float hz2 = maxIdx * hzBetweenFreqs;
            // A peak at 25 Hz shows as "25 Hz / 1500RPM".
            labelLocSpeed.Text = hz2.ToString() + " Hz / " + (hz2 * 60).ToString() + "RPM";
        }

        private void UpdateCursorDisplay()
        {
            // Draws on a copy so earlier crosses never build up on _origImage; non-numeric box
            // text throws FormatException.
            Bitmap b = new Bitmap(_origImage);
            int x = Convert.ToInt32(textBoxLocX.Text);
            int y = Convert.ToInt32(textBoxLocY.Text);
            using (Graphics graphics = Graphics.FromImage(b))
            {
                Pen p = new Pen(Color.Red, 2);
                // Two 7-pixel strokes, from x−3 to x+3 and y−3 to y+3, in image pixel coordinates.
                graphics.DrawLine(p, new Point(x - 3, y), new Point(x + 3, y));
                graphics.DrawLine(p, new Point(x, y - 3), new Point(x, y + 3));
            }
            pictureBoxImage.Image = b;
        }

        private void SpeedFind_Resize(object sender, EventArgs e)
        {
            // For the 957 × 675 design size the image becomes 752 × 245 and both charts move to y
            // = 285, each 458 wide, the spectrum starting at x = 488.
            pictureBoxImage.Size = new Size(this.ClientSize.Width - 205, this.ClientSize.Height - 430);

            chartWaveform.Location = new Point(chartWaveform.Location.X, this.ClientSize.Height - 390);
            // Both charts keep the waveform chart's height, so only widths and positions follow
            // the window.
            chartWaveform.Size = new Size(this.ClientSize.Width / 2 - 20, chartWaveform.Height);
            chartSpectrum.Location = new Point(this.ClientSize.Width / 2 + 10, this.ClientSize.Height - 390);
            chartSpectrum.Size = new Size(this.ClientSize.Width / 2 - 20, chartWaveform.Height);

            labelWfrm.Location = new Point(chartWaveform.Location.X, chartWaveform.Location.Y - 20);
            labelSpec.Location = new Point(chartSpectrum.Location.X, chartSpectrum.Location.Y - 20);

            labelLoc.Location = new Point(this.ClientSize.Width - 170, labelSpec.Location.Y);
            labelLocSpeed.Location = new Point(this.ClientSize.Width - 110, labelSpec.Location.Y);
        }

        private void buttonDirection_Click(object sender, EventArgs e)
        {
            int x = Convert.ToInt16(textBoxLocX.Text);
            int y = Convert.ToInt16(textBoxLocY.Text);

            // The four direction buttons share this handler and are told apart by reference.
            if(sender == buttonUp)
            {
                if(y > 0)
                    y--;
            } 
            else if(sender == buttonDown)
            {
                // Y stays within 0 to Height and X within 0 to Width.
                if (y < _recProps.Height)
                    y++;
            }
            else if(sender == buttonLeft)
            {
                if (x > 0)
                    x--;
            }
            else if(sender == buttonRight)
            {
                if (x < _recProps.Width)
                    x++;
            }

            textBoxLocX.Text = x.ToString();
            textBoxLocY.Text = y.ToString();

            // The null sender and arguments are not read, so the redraw behaves as a Display
            // click.
            buttonDisplay_Click(null, null);
        }

        private void textBoxLoc_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter in either coordinate box redraws the cross; other keys type normally.
            if (e.KeyChar == (char)Keys.Return)
                buttonDisplay_Click(null, null);
        }

        private void pictureBoxImage_Click(object sender, EventArgs e)
        {
            // Get click location
            int x = (int)(((System.Windows.Forms.MouseEventArgs)e).X);
            int y = (int)(((System.Windows.Forms.MouseEventArgs)e).Y);

            // Get control dimensions and ratio
            float pictureBoxRatio = (float)pictureBoxImage.Width / pictureBoxImage.Height;

            // Get image dimensions and ratio
            float cameraImageRatio = (float)_recProps.Width / _recProps.Height;

            

            int xPos = 0;
            int yPos = 0;

            // if control is wider than image
            if (pictureBoxRatio > cameraImageRatio)
            {
                // ratio of image to control height
                float imResizeFactor = ((float)pictureBoxImage.Height / (float)_recProps.Height);
                // width of the resized image
                int imageResizedWidth = (int)(imResizeFactor * (float)_recProps.Width);
                // distance from left edge of image to left edge of control box
                int xDist = (int)(pictureBoxImage.Width - imageResizedWidth) / 2;
                // Zoom mode centres the image with side margins. Box 752 × 245 and image 640 × 480
                // give factor 0.5104, displayed width 326 and margin 213, so a click at (376, 122)
                // maps to (319, 239).
                xPos = (int)((x - xDist) / imResizeFactor);
                yPos = (int)(y / imResizeFactor);
            }
            else // if controls is narrower than image
            {
                // ratio of image to control width
                float imResizeFactor = (float)pictureBoxImage.Width / (float)_recProps.Width;
                // height of the resized image
                int imageResizedHeight = (int)(imResizeFactor * (float)_recProps.Height);
                // distance fro top edge of image to top edge of control box
                int yDist = (int)(pictureBoxImage.Height - imageResizedHeight) / 2;
                // Here the margins are above and below, so only y is shifted by the margin before
                // scaling.
                xPos = (int)(x / imResizeFactor);
                yPos = (int)((y - yDist) / imResizeFactor);
            }

            // Margin clicks give negative or too-large coordinates, which are written without
            // clamping.
            textBoxLocX.Text = xPos.ToString();
            textBoxLocY.Text = yPos.ToString();

            buttonDisplay_Click(null, null);
        }

        void ImportFile(string teststring)
        {
            listBoxCoords.Items.Clear();

            string filepath = Path.GetDirectoryName(_filename);
            string filenameNoExt = Path.GetFileNameWithoutExtension(_filename);

            // For data/run1.rec the JSON is data/run1/run1.json, in a subfolder named like the
            // recording.
            string jsonfilepath = Path.Combine(filepath, filenameNoExt, filenameNoExt + ".json");

            _slc = null;

            // Without the file the list stays empty and _slc stays null.
            if(File.Exists(jsonfilepath))
            {
                try
                {
                    string jsonString = File.ReadAllText( jsonfilepath );
                    _slc = Newtonsoft.Json.JsonConvert.DeserializeObject<ShaftLocationCollection>( jsonString );
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString(), "Import Error");
                    return;
                }

            }
            else
            {
                return;
            }

            // Each row needs at least two values, shown as "X: a, Y: b", and list positions match
            // row indices for the selection handler.
            float[][] arCoords = _slc.Coordinates;
            for(int i = 0; i < arCoords.GetLength( 0 ); i++)
            {
                float[] f = new float[2];
                f = arCoords[i];
                string txtCoord = "X: " + f[0].ToString() + ", Y: " + f[1].ToString();
                listBoxCoords.Items.Add(txtCoord);
            }
        }

        private void listBoxCoords_SelectedIndexChanged(object sender, EventArgs e)
        {
            float[] xy = new float[2];
            xy = _slc.Coordinates[listBoxCoords.SelectedIndex];

            // Math.Round rounds halves to even, so 12.5 becomes 12 and 13.5 becomes 14.
            textBoxLocX.Text = Convert.ToInt16(Math.Round(xy[0])).ToString();
            textBoxLocY.Text = Convert.ToInt16(Math.Round(xy[1])).ToString();

            buttonDisplay_Click(null, null);
        }
    }
}
