/*
 * Lets a user segment objects in the first frame of a recording, estimate a turning speed for each
 * one, and inspect that object's waveform, spectrum, feature point and mask overlay. SetProperties
 * must run first: it builds the TurningSpeedEstimate and loads the frame-0 bytes that Find passes
 * to AutoAssetAlarm. Find fills the list with AutoSpeedUIObject items. Calculate hands their
 * segmentations to the estimate, runs AutoSpeedCalc, and caches per-object waveform, spectrum,
 * feature and RPM lists indexed by list position. Selecting an item reads those caches at the same
 * index, so list order and cache order must match. Transparency, direction and low limit are
 * loaded from a JSON file when the form is shown and saved when it is hidden.
 */
using Emgu.CV.Structure;
using Emgu.CV;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ImageAccess;
using QUAVIREX;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Segmentation;
using OpenLayers.Base;
using QUAVIREX.Shared.Controls;

namespace RecordingViewer
{
    public partial class AutoSpeedUI : System.Windows.Forms.Form
    {
        private readonly LorraRex.QUAVIREX_log _logger;
        private string _filename;
        private AutoAssetAlarm _autoAssetAlarm;
        private ImageFileAccess _ifa;
        private RecordingProperties _recProps;
        private TurningSpeedEstimate _tse;
        /// <summary>
        /// Gray display bytes of frame 0, filled by SetProperties and used as the source image for
        /// object segmentation.
        /// </summary>
        private byte[] _origDisplayBytes;
        /// <summary>
        /// The waveform and spectrum lists stay null until a successful Calculate, and each is
        /// indexed by the object's position in listViewObjects.
        /// </summary>
        private List<float[]> _xWaveforms;
        private List<float[]> _yWaveforms;
        private List<float[]> _xSpectra;
        private List<float[]> _ySpectra;
        private List<float[]> _AllSpectra;
        /// <summary>
        /// Stays 0 until Calculate runs; overlaySpectrum then falls back to framerate divided by
        /// total frames.
        /// </summary>
        private float _binRes;
        private List<PointF> _objectFeatures;
        private List<float> _turningSpeedRPM;
        private PictureBox _playbackImage;
        /// <summary>
        /// Mask of the selected object, kept so a transparency change can redraw the overlay
        /// without re-reading the list.
        /// </summary>
        private Mat _inclusionImage;

        private ColorSlider _sliderTransparency;

        /// <summary>
        /// Builds the zoomed PictureBox inside panelImageControl and a vertical 0–100 transparency
        /// slider inside panelTransSlider. Sizes and positions are set later by the resize
        /// handlers.
        /// </summary>
        public AutoSpeedUI(LorraRex.QUAVIREX_log logger, AppSettingsShared appSettingsShared)
        {
            InitializeComponent();

            _logger = logger;

            _playbackImage = new PictureBox();
            _playbackImage.SizeMode = PictureBoxSizeMode.Zoom;
            _playbackImage.MouseClick += playbackImage_MouseClick;
            panelImageControl.Controls.Add(_playbackImage);

            _inclusionImage = new Mat();

            // Index 0 is "All". Setting it raises the direction handler, which does nothing while
            // no list item is selected.
            comboBoxDirection.SelectedIndex = 0;
            _sliderTransparency = new ColorSlider(false);
            _sliderTransparency.Location = new Point(0, 3);
            _sliderTransparency.Orientation = Orientation.Vertical;
            _sliderTransparency.Size = new Size(panelTransSlider.Width, panelTransSlider.Height - 6);
            _sliderTransparency.BarInnerColor = Color.LightGray;
            _sliderTransparency.BarOuterColor = Color.DarkGray;
            _sliderTransparency.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            _sliderTransparency.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
            _sliderTransparency.TabIndex = 11;
            _sliderTransparency.ThumbPenColor = Color.FromArgb(75, 75, 75);
            _sliderTransparency.ThumbSize = 10;
            // The handler is attached before Value is set to 80, so that assignment can fire it;
            // _autoAssetAlarm is still null then, and the handler's guard skips drawing.
            _sliderTransparency.ValueChanged += _sliderTransparency_ValueChanged;
            _sliderTransparency.Minimum = 0;
            _sliderTransparency.Maximum = 100;
            _sliderTransparency.Value = 80;
            panelTransSlider.Controls.Add(_sliderTransparency);

            var aUI = new SegmentedObject();
            aUI.AssetType = enAssetType.GasTurbine;
            aUI.AssetSpeed = 3600;

            _xWaveforms = null;
            _yWaveforms = null;
            _xSpectra = null;
            _ySpectra = null;
            _AllSpectra = null;
            _objectFeatures = null;
            this.Resize += AutoSpeedUI_Resize;
        }

        /// <summary>
        /// overlaySegmentation reads _autoAssetAlarm.Image, which exists only after Find has run,
        /// hence the null check.
        /// </summary>
        private void _sliderTransparency_ValueChanged(object? sender, EventArgs e)
        {
            if (_autoAssetAlarm != null)
            {
                overlaySegmentation(_inclusionImage.ToBitmap());
            }
        }

        /// <summary>
        /// Frame 0 is read twice: once as a Bitmap, used only for its width and height, and once as
        /// raw display bytes. Those bytes are assigned to a gray image of that size for display and
        /// kept for later segmentation.
        /// </summary>
        public void SetProperties(string filename, ImageFileAccess ifa, RecordingProperties rp)
        {
            _filename = filename;
            _ifa = ifa;
            _recProps = rp;

            _tse = new TurningSpeedEstimate(_logger, ifa, rp);

            DateTime timestamp;
            Bitmap bm;
            _ifa.ReadImage(0, _recProps, true, out timestamp, out bm);
            _ifa.ReadImage(0, _recProps, out timestamp, out _, true, out _origDisplayBytes);
            var img = new Image<Gray, byte>(bm.Width, bm.Height);
            img.Bytes = _origDisplayBytes;
            _playbackImage.Image = img.Mat.Clone().ToBitmap();

        }

        /// <summary>
        /// Letterboxes the picture box to keep the recording's aspect ratio. For example, a 640x480
        /// image (ratio 1.33) in an 800x500 panel (ratio 1.6) gives height 500, width 666 and x
        /// offset 67. It returns early until SetProperties has supplied _recProps.
        /// </summary>
        private void panelImageControl_Resize(object sender, EventArgs e)
        {
            if (_recProps == null)
            {
                return;
            }

            _playbackImage.Size = panelImageControl.ClientSize;
            _playbackImage.Location = new Point(0, 0);

            UInt16 imgWidth = _recProps.Width;
            int imgHeight = _recProps.Height;

            // scale up bitmaps to fit available window space
            double imgAR = (double)imgWidth / (double)imgHeight;
            int wndWidth = panelImageControl.ClientSize.Width;
            int wndHeight = panelImageControl.ClientSize.Height;
            double wndAR = (double)wndWidth / (double)(wndHeight);

            if (imgAR < wndAR)  // window too wide, get height and scale width
            {
                _playbackImage.Height = wndHeight;
                _playbackImage.Width = (int)(wndHeight * imgAR);
                _playbackImage.Location = new Point((wndWidth - _playbackImage.Width) / 2, 0);
            }
            else // window too tall, get width and scale height
            {
                _playbackImage.Width = wndWidth;
                _playbackImage.Height = (int)(wndWidth / imgAR);
                _playbackImage.Location = new Point(0, (wndHeight - _playbackImage.Height) / 2);

            }
            _playbackImage.BringToFront();
        }

        /// <summary>
        /// Three margins of 12 (top, between the two areas, bottom) total 36 px, which is
        /// subtracted from Panel2's height along with the waveform panel's height. The image tab
        /// height is held to at least 10, then the image box is re-fitted.
        /// </summary>
        private void AutoSpeedUI_Resize(object sender, EventArgs e)
        {
            splitContainer.Size = this.ClientSize;

            int margin = 12;
            int panel2Height = splitContainer.Panel2.Height;
            int waveformHeight = panelWaveformPlots.Height;
            int doubleMargin = margin * 3;

            tabControlImage.Location = new Point(margin,margin);
            tabControlImage.Width = (splitContainer.Panel2.Width - margin * 2);
            panelWaveformPlots.Width = tabControlImage.Width;
            tabControlImage.Height = Math.Max(10,(panel2Height - waveformHeight - doubleMargin));
            panelWaveformPlots.Location = new Point(margin, tabControlImage.Bottom + margin);

            panelImageControl_Resize(panelImageControl, EventArgs.Empty);

        }

        /// <summary>
        /// Maps a click from control pixels to recording pixels by the width and height ratios. For
        /// example, x=320 in a 640-px-wide box over a 1280-px-wide recording gives 640. This is
        /// proportional because the resize code keeps the box at the image's aspect ratio.
        /// </summary>
        private void playbackImage_MouseClick(object sender, MouseEventArgs e)
        {
            int srcX = e.X;
            int srcY = e.Y;
                     
            double imgClickX = (double)srcX * (double)_recProps.Width / _playbackImage.Width;
            double imgClickY = (double)srcY * (double)_recProps.Height / _playbackImage.Height;
        }

        /// <summary>
        /// The file name is relative, so it resolves against the current working directory. On
        /// show, any failure such as a missing file or bad JSON only writes a console line and
        /// keeps the current control values. On hide, a non-numeric low limit makes
        /// Convert.ToSingle throw before the file is opened.
        /// </summary>
        private void MotionMap_VisibleChanged(object sender, EventArgs e)
        {
            string configFilename = "autoSpeedConfig.json";
            if (this.Visible)
            {
                try
                {
                    var file = new System.IO.FileStream(configFilename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

                    var ms = new System.IO.MemoryStream();
                    file.CopyTo(ms);
                    AutoSpeedConfiguration config = Newtonsoft.Json.JsonConvert.DeserializeObject<AutoSpeedConfiguration>(System.Text.Encoding.UTF8.GetString(ms.ToArray()), new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None });

                    // Setting these controls raises their change handlers, which may redraw the
                    // overlay and plots.
                    _sliderTransparency.Value = config.Transparency;
                    comboBoxDirection.SelectedIndex = config.Direction;
                    textBoxLowLimit.Text = config.LowLimit.ToString();
                    
                    file.Close();
                }
                catch
                {
                    Console.WriteLine("Unable to read MotionMap configuration!");
                }

            }
            else
            {
                try
                {
                    var config = new AutoSpeedConfiguration();

                    config.Transparency = _sliderTransparency.Value;
                    config.Direction = comboBoxDirection.SelectedIndex;
                    config.LowLimit = Convert.ToSingle(textBoxLowLimit.Text);

                    var file = new System.IO.FileStream(configFilename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
                    string contents = Newtonsoft.Json.JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.Indented, new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All });
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(contents);
                    file.Write(data, 0, contents.Length);
                    file.Close();
                }
                catch
                {
                    Console.WriteLine("Unable to write MotionMap configuration!");
                }
            }
            // Passes null arguments, which panelImageControl_Resize does not use.
            panelImageControl_Resize(null, null);
        }

        /// <summary>
        /// Direction indices are 0 All, 1 X and 2 Y. The waveform plot shows X only for index 1 and
        /// Y otherwise, while the spectrum uses all three cases.
        /// </summary>
        private void comboBoxDirection_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedItems = listViewObjects.SelectedItems;
            int selectedIdx = selectedItems.Count > 0 ? selectedItems[0].Index : -1;

            if (selectedIdx >= 0) // selected item(s)
            {
                overlayWaveform(selectedIdx, comboBoxDirection.SelectedIndex == 1);
                overlaySpectrum(selectedIdx, (uint)comboBoxDirection.SelectedIndex);
            }
        }

        private void buttonFindObjects_Click(object sender, EventArgs e)
        {
            // DoEvents lets "Calculating..." paint before the blocking segmentation call.
            textBoxObjSegTime.Text = "Calculating...";
            Application.DoEvents();

            // The stopwatch starts after this constructor, so the reported time covers
            // segmentation and list building only.
            _autoAssetAlarm = new AutoAssetAlarm(_origDisplayBytes, _recProps, enObjectFindType.Motion, 0, 0, 0.0005f, 25f);

            // Start Stopwatch to measure how long it takes to complete segmentation
            var stopwatch = Stopwatch.StartNew();

            // Get Segmented Objects from Image
            List<SegmentationResult> predictions = _autoAssetAlarm.FindObjectSegmentations((float)0.6,(float)0.2);

            // Running list of accepted labels, so ClassCount is the ordinal of each label. For
            // example, labels A, B, A give counts 1, 1, 2.
            List<string> labels = new List<string>();

            // Build UI
            this.listViewObjects.Items.Clear();
            foreach (var prediction in predictions)
            {
                // Predictions with an empty label are skipped, so list positions can differ from
                // positions in predictions.
                if (!string.IsNullOrEmpty(prediction.Label))
                {

                    AutoSpeedUIObject autoSpeedObj = new AutoSpeedUIObject();
                    autoSpeedObj.Segmentation = prediction;

                    labels.Add(prediction.Label);
                    autoSpeedObj.ClassCount = labels.Count(x => x == prediction.Label);

                    var item = new ListViewItem(autoSpeedObj.ToString());
                    item.Tag = autoSpeedObj;
                    listViewObjects.Items.Add(item);
                }
            }

            // Stop Stopwatch and Report how long it took to get segmentation results
            stopwatch.Stop();
            long calculationMs = stopwatch.ElapsedMilliseconds;
            textBoxObjSegTime.Text = calculationMs.ToString() + " ms";

        }

        /// <summary>
        /// Draws the mask in red (Bgr with red last) over a 32bpp ARGB copy of the segmentation
        /// image. For example, a slider value of 80 gives transparency 0.8. A null or zero-sized
        /// mask leaves the plain image, which clears any earlier overlay.
        /// </summary>
        private void overlaySegmentation(Bitmap mask)
        {
            Bitmap displayImage = _autoAssetAlarm.Image;

            // Clone to ensure we can dispose of this flattened image
            Bitmap image = new Bitmap(displayImage).Clone(new Rectangle(0, 0, displayImage.Width, displayImage.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            var maskStyle = new SegmentationStyle();
            maskStyle.Color = new Emgu.CV.Structure.Bgr(0, 0, 255);
            maskStyle.Transparency = (double)(_sliderTransparency.Value / 100f);

            if (mask != null && mask.Width > 0 && mask.Height > 0)
            {
                image = _autoAssetAlarm.DrawSegmentation(image, mask, maskStyle);
            }
            _playbackImage.Image = image;
        }

        /// <summary>
        /// Order matters: overlaySegmentation replaces the displayed bitmap, and overlayFeatures
        /// then draws on that bitmap. Reversing them would lose the feature marker.
        /// </summary>
        private void listViewObjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_autoAssetAlarm != null)
            {
                var selectedItems = listViewObjects.SelectedItems;
                int selectedIdx = selectedItems.Count > 0 ? selectedItems[0].Index : -1;

                if (selectedIdx >= 0) // selected item(s)
                {
                    Mat inclusionImage = SegmentationPredictor.BitmapToMatMask((listViewObjects.Items[selectedIdx].Tag as AutoSpeedUIObject).Segmentation.Mask);
                    _inclusionImage = inclusionImage;
                    overlayWaveform(selectedIdx, comboBoxDirection.SelectedIndex == 1);
                    overlaySpectrum(selectedIdx, (uint)comboBoxDirection.SelectedIndex);
                    overlaySegmentation(_inclusionImage.ToBitmap());
                    overlayFeatures(selectedIdx);
                    setTurningSpeed(selectedIdx);
                }
                else
                {
                    // An empty Mat stands for no selection. overlaySegmentation draws a mask only
                    // when the resulting bitmap is non-null with positive size.
                    Mat inclusionImage = new Mat();
                    _inclusionImage = inclusionImage;
                    overlaySegmentation(_inclusionImage.ToBitmap());
                    textBoxTurningSpeedRPM.Text = "0";
                }
            }
        }

        /// <summary>
        /// Shows "0" before Calculate has run or when the index is past the RPM list. Otherwise
        /// "n2" gives two decimals with group separators, for example 3600 becomes "3,600.00" in an
        /// English culture.
        /// </summary>
        private void setTurningSpeed(int selectedIdx)
        {
            if (_turningSpeedRPM == null)
            {
                textBoxTurningSpeedRPM.Text = "0";
                return;
            }

            if (selectedIdx < _turningSpeedRPM.Count)
            {
                textBoxTurningSpeedRPM.Text = _turningSpeedRPM[selectedIdx].ToString("n2");
            }
            else
            {
                textBoxTurningSpeedRPM.Text = "0";
            }
        }

        /// <summary>
        /// Draws a radius-3, thickness-3 circle at the rounded feature point onto the current
        /// display bitmap. The point is in full-resolution image pixels, and MCvScalar(255,0,0) in
        /// Emgu's BGR order is blue.
        /// </summary>
        private void overlayFeatures(int selectedIdx)
        {
            if (_objectFeatures != null && selectedIdx < _objectFeatures.Count)
            {
                var ptFeature = _objectFeatures[selectedIdx];
                // Give or take a little rounding
                Mat displayImage = ((Bitmap)_playbackImage.Image).ToMat();
                MCvScalar markerColor = new MCvScalar(255, 0, 0);
                System.Drawing.Point markerPoint = new System.Drawing.Point((int)Math.Round(ptFeature.X), (int)Math.Round(ptFeature.Y));
                int markerRadius = 3;
                CvInvoke.Circle(displayImage, markerPoint, markerRadius, markerColor, markerRadius);
                _playbackImage.Image = displayImage.ToBitmap();
            }
        }

        /// <summary>
        /// The sample interval is 1/framerate, for example 0.01 s at 100 fps. The plot is cleared
        /// when the caches are missing or the index is past either list.
        /// </summary>
        private void overlayWaveform(int selectedIdx, bool Xdirection)
        {
            if (_xWaveforms != null && _yWaveforms != null && selectedIdx < _xWaveforms.Count && selectedIdx < _yWaveforms.Count)
            {
                float[] data;
                if (Xdirection)
                {
                    data = _xWaveforms[selectedIdx];
                    waveformPlotSimple1.DisplayData(data, 1 / (float)_recProps.Framerate, "X Pixels");
                }
                else
                {
                    data = _yWaveforms[selectedIdx];
                    waveformPlotSimple1.DisplayData(data, 1 / (float)_recProps.Framerate, "Y Pixels");
                }

                waveformPlotSimple1.Refresh();

            }
            else
            {
                waveformPlotSimple1.ClearData();
            }        
        }

        /// <summary>
        /// Unlike overlayWaveform, this leaves the spectrum plot unchanged when the caches are
        /// missing. The fallback resolution is, for example, 100 fps over 500 frames = 0.2 Hz per
        /// bin.
        /// </summary>
        private void overlaySpectrum(int selectedIdx, uint direction)
        {
            if (_xSpectra != null && _ySpectra != null && _AllSpectra != null && selectedIdx < _xSpectra.Count && selectedIdx < _ySpectra.Count && selectedIdx < _AllSpectra.Count)
            {

                float res = _binRes > 0 ? _binRes : (float)_recProps.Framerate / _recProps.TotalNumImages;

                if (direction == 0)
                {
                    // Plot Magnitude
                    float[] data = _AllSpectra[selectedIdx];
                    spectrumPlotSimple1.DisplayData(data, res, "Vector Pixels", enFreqUnits.Hz);
                }
                else if (direction == 1)
                {
                    // Plot Magnitude
                    float[] data = _xSpectra[selectedIdx];
                    spectrumPlotSimple1.DisplayData(data, res, "X Pixels", enFreqUnits.Hz);
                }
                else
                {
                    // Plot Magnitude
                    float[] data = _ySpectra[selectedIdx];
                    spectrumPlotSimple1.DisplayData(data, res,"Y Pixels", enFreqUnits.Hz);
                }
                spectrumPlotSimple1.Refresh();

            }
        }

        /// <summary>
        /// Uses every listed object, not just the selected one, so the cache indices line up with
        /// list positions.
        /// </summary>
        private void buttonCalculateSpeed_Click(object sender, EventArgs e)
        {
            List<SegmentationResult> selectedSegObjs = new List<SegmentationResult>();
            foreach (ListViewItem item in listViewObjects.Items)
            {
                AutoSpeedUIObject selectedObject = item.Tag as AutoSpeedUIObject;
                if (selectedObject != null && selectedObject.Segmentation != null)
                {
                    selectedSegObjs.Add(selectedObject.Segmentation);
                }
            }

            if (selectedSegObjs.Count == 0)
            {
                MessageBox.Show("No segmented objects found!  Please run 'Find Objects' first.", "No Objects Found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            _tse.LoadObjects(selectedSegObjs);
            textBoxSpeedCalcTime.Text = "Calculating...";
            Application.DoEvents();

            // Calculate number of frames for low limit, round to whole number
            float low_limit;
            if (!float.TryParse(textBoxLowLimit.Text, out low_limit))
            {
                MessageBox.Show("Please enter a numeric low limit.", "Invalid Low Limit", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                textBoxSpeedCalcTime.Text = "0";
                return;
            }
            // Turns the low frequency limit into a frame count. For example, 4 Hz at 100 fps gives
            // a period of 0.25 s and ceil(25) = 25 frames. A limit of zero or below gives 0
            // frames, which the next check replaces with the whole recording, as it does any count
            // above TotalNumImages.
            float low_limit_s = low_limit > 0 ? 1 / low_limit : 0;
            int num_frames_for_low_limit = (int)Math.Ceiling(_recProps.Framerate * low_limit_s);
            
            if (num_frames_for_low_limit == 0 || num_frames_for_low_limit > _recProps.TotalNumImages)
            {
                num_frames_for_low_limit = (int)_recProps.TotalNumImages;
            }

            var stopwatch = Stopwatch.StartNew();

            AutoSpeedCalc anomalyInterface = new AutoSpeedCalc(_logger);
            anomalyInterface.Process(_ifa, _recProps, _tse, num_frames_for_low_limit);

            // A result other than OK leaves all cached results as they were before this click.
            if (anomalyInterface.DialogResult != DialogResult.OK)
            {
                textBoxSpeedCalcTime.Text = "0";
                return;
            }

            _tse.GetObjectWaveforms(out _xWaveforms, out _yWaveforms);
            _tse.GetObjectSpectra(out _xSpectra, out _ySpectra, out _AllSpectra);
            _objectFeatures = _tse.GetObjectFeatures();
            _turningSpeedRPM = _tse.GetTurningSpeedRPM();

            waveformPlotSimple1.ClearData();

            // Deselecting raises SelectedIndexChanged with nothing selected, which clears the mask
            // overlay. The user must reselect an item to see the new results.
            foreach (ListViewItem item in listViewObjects.SelectedItems)
            {
                item.Selected = false; // Deselect current selection
            }
                       
            textBoxTurningSpeedRPM.Text = "0";

            // Stop Stopwatch and Report how long it took to get speed results
            stopwatch.Stop();
            long calculationMs = stopwatch.ElapsedMilliseconds;
            textBoxSpeedCalcTime.Text = calculationMs.ToString() + " ms";
            // Bin resolution is framerate over the frames used, for example 100/25 = 4 Hz, shown
            // as "4.000". It is set after the selection is cleared, and the next selection's
            // spectrum plot uses it.
            _binRes = (float)_recProps.Framerate / num_frames_for_low_limit;
            textBoxResolution.Text = _binRes.ToString("n3");
        }

        private void waveformPlotSimple1_Load(object sender, EventArgs e)
        {
            // Docks the waveform plot to fill its panel once the plot control has loaded.
            this.waveformPlotSimple1.Dock = System.Windows.Forms.DockStyle.Fill;
        }

        /// <summary>
        /// Activating an item, for example by double-click or Enter, reruns the selection handling
        /// to redraw its plots and overlays.
        /// </summary>
        private void listViewObjects_ItemActivate(object sender, EventArgs e)
        {
            listViewObjects_SelectedIndexChanged(sender, e);
        }

    }
}
