/*
 * Windows Forms window for trying automatic asset alarms on one recording. It shows the first
 * frame, lets the user find objects or segment them by clicking, builds a motion map, overlays a
 * colored map slice with a color bar, and computes and plots alert and fault results per object.
 * Nearly all display work goes through DrawMotionMap: it asks the map for a slice using the slider
 * limits, blur, fill and band settings, draws the slice over the frame in ApplyMap, then relabels
 * the color bar ticks from real measurements. Shared state is the AutoAssetAlarm instance, the
 * inclusion mask of the selected object, the current frequency slice index and the units string,
 * and most handlers do nothing until configureAutoAssetAlarm has created the alarm object and a
 * map exists. SetProperties must run before the frame can be shown or the alarm object built, and
 * the Calculate button must run before the overlay, spectrum or alarm results appear.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Newtonsoft.Json;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Calculations.MotionMap;
using QUAVIREX.Common;
using QUAVIREX.Segmentation;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Shared.Controls.SegmentedObjects;
using LorraRex;
using ScottPlot;
using System.Data;
using System.Diagnostics;
using System.Text;
using enCalculationType = QUAVIREX.AutoAssetAlarm.enCalculationType;


namespace RecordingViewer
{
    /// <summary>
    /// Fields starting with an underscore hold the working state. The designer-created controls are
    /// declared at the end of the class and built in InitializeComponent, which the constructor
    /// calls before anything else.
    /// </summary>
    public class AutoAlarmTestUI : Form
    {
        /// <summary>
        /// Logger handed to BuildMotionMap when the map is calculated.
        /// </summary>
        private readonly QUAVIREX_log _logger;
        /// <summary>
        /// Recording path from SetProperties; its file name is reused with the .cmm and .sfl
        /// extensions when the map is saved.
        /// </summary>
        private string _filename;
        /// <summary>
        /// Created by configureAutoAssetAlarm and replaced on every map calculation. It is null
        /// until then, which is why most handlers check it before doing anything.
        /// </summary>
        private AutoAssetAlarm? _autoAssetAlarm;
        /// <summary>
        /// File access object from SetProperties, used to read frame 0, run the map build and find
        /// the save directory.
        /// </summary>
        private ImageAccess.ImageFileAccess? _ifa;
        /// <summary>
        /// Recording properties from SetProperties; they supply the image size for layout, click
        /// mapping and full-frame inclusion masks.
        /// </summary>
        private ImageAccess.RecordingProperties? _recProps;
        /// <summary>
        /// Display bytes of frame 0, read in SetProperties and handed to each new AutoAssetAlarm as
        /// its source image.
        /// </summary>
        private byte[]? _origDisplayBytes;
        /// <summary>
        /// Segmentation predictor used when the user clicks points on an object in edit mode.
        /// </summary>
        private SegmentationPredictor? _samPredictor;
        /// <summary>
        /// Last overlay returned by the map in SetMotionMapSlice and drawn by ApplyMap.
        /// </summary>
        private Image<Bgra, byte>? _motionSlice;
        /// <summary>
        /// Frequency bin shown in Piping mode. It is set from a click on the spectrum plot or from
        /// the strongest bin after a calculation, and is passed as the slice index to every
        /// measurement lookup.
        /// </summary>
        private int _sliceIdx;

        // background picturebox
        private PictureBox? _playbackImage;

        // masking image
        private Mat? _inclusionImage;

        // color map control
        private FormsPlot? _colorBar;
        /// <summary>
        /// Colorbar widget inside _colorBar; SetMotionColorBar replaces it and SetColorBarTicks
        /// relabels it.
        /// </summary>
        private ScottPlot.Plottable.Colorbar? _colorBarWidget;

        // spectrum/waveform plot control
        private PipingThresholdPlot? _spectrumPlot;

        // Colorbar size constants
        private const int COLORBAR_PAD_RIGHT = 75;
        /// <summary>
        /// The colorbar panel is made one pixel wider than COLORBAR_PAD_RIGHT. The same value is
        /// the right padding of the colorbar plot, and it is the width removed from the image area
        /// in panelImageControl_Resize before the colorbar has a width.
        /// </summary>
        private const int COLORBAR_PAD_LEFT = 0;

        // Motion Map Parameters
        private const uint _gaussKernel = 31;       // must be odd
        /// <summary>
        /// Used only when Blur is checked; otherwise DrawMotionMap passes 0 for both kernel and
        /// sigma.
        /// </summary>
        private const float _gaussSigma = 9.0f;     // 1/5 to 1/3 of kernel size

        // Object Data
        private float[] _objectData = new float[0];
        /// <summary>
        /// Sliders for the lower and upper map limits, overlay transparency and gamma.
        /// DrawMotionMap divides the limit and transparency values by 100; gamma goes through
        /// PercentToGamma instead.
        /// </summary>
        private ColorSlider? _sliderLimitLow;
        private ColorSlider? _sliderLimitHigh;
        private ColorSlider? _sliderTransparency;
        private ColorSlider? _sliderGamma;
        /// <summary>
        /// Shared settings; the constructor forces their displacement unit mode to Ips before the
        /// alarm limit editor is built from them.
        /// </summary>
        private AppSettingsShared? _appSettingsShared;
        /// <summary>
        /// Editor that supplies the asset type and the alert and fault limits read by
        /// GetSelectedAlarms.
        /// </summary>
        private AlarmLimitEditor? _alarmEditor;

        // Alarm Calculation Data
        private List<ObjectAlarm> _objectAlarms = new List<ObjectAlarm>();
        /// <summary>
        /// Units text set by SetUnits and shown in tooltips, the colorbar label and the chart axis.
        /// It stays empty until the first SetUnits call.
        /// </summary>
        private string _units = "";
        /// <summary>
        /// Reset to 0 whenever a new AutoAssetAlarm is configured.
        /// </summary>
        private uint _imgIdx = 0;

        /// <summary>
        /// 21 color stops, one row per stop, with red, green and blue in columns 0, 1 and 2 as
        /// FractToColor reads them. FractToColor blends neighboring rows, and 256 samples of that
        /// blend make the colorbar.
        /// </summary>
        float[,] _rainbowColorMap = new float[21, 3] { {   0,   4, 254 },
                                                       {   0,  42, 238 },
                                                       {   0,  80, 220 },
                                                       {   0, 118, 204 },
                                                       {   0, 146, 196 },
                                                       {   0, 170, 192 },
                                                       {   0, 194, 188 },
                                                       {   0, 210, 138 },
                                                       {   0, 222,  76 },
                                                       {   0, 236,  14 },
                                                       {  59, 242,   0 },
                                                       { 135, 246,   0 },
                                                       { 212, 252,   0 },
                                                       { 248, 236,   2 },
                                                       { 250, 202,   8 },
                                                       { 252, 167,  12 },
                                                       { 254, 132,  16 },
                                                       { 254,  90,   6 },
                                                       { 254,  50,   0 },
                                                       { 246,  26,   0 },
                                                       { 240,   1,   0 } };

        /// <summary>
        /// Builds every runtime control the designer does not create: the picture box for the frame
        /// and overlay, the spectrum plot, the colorbar, four sliders and the alarm limit editor,
        /// then sets up the alarm chart. InitializeComponent must run first because this code adds
        /// to designer panels and sets combo box indexes. Setting those indexes and slider values
        /// may raise change handlers, which return early while no alarm object or partner slider
        /// exists yet.
        /// </summary>
        public AutoAlarmTestUI(QUAVIREX_log logger, AppSettingsShared appSettingsShared)
        {
            InitializeComponent();

            // Initialize SAM predictor
            _samPredictor = SegmentationPredictor.Create(SegmentationPredictionType.SAM);

            // The swatch text box and the color dialog start on the same color, so the dialog
            // opens on the color currently shown.
            textBoxColor.BackColor = Color.Blue;
            colorDialogSegment.Color = Color.Blue;

            _logger = logger;

            // picturebox with image
            _playbackImage = new PictureBox();
            // Zoom keeps the frame's aspect ratio and letterboxes it; playbackImage_MouseClick
            // undoes this when mapping clicks back to image pixels.
            _playbackImage.SizeMode = PictureBoxSizeMode.Zoom;
            _playbackImage.MouseClick += new MouseEventHandler(playbackImage_MouseClick);
            panelImageControl.Controls.Add(_playbackImage);

            _inclusionImage = new Mat();

            // spectrum plot control
            _spectrumPlot = new PipingThresholdPlot();
            // Clicking the spectrum selects the frequency bin whose map slice is drawn.
            _spectrumPlot.RegisterMouseDownEventHandler(new MouseEventHandler(SpectrumPlot_MouseDown));
            panelSpectrumPlot.Controls.Add(_spectrumPlot);

            // color bar panel
            Panel panelColorBar = new Panel();
            panelColorBar.Dock = DockStyle.Right;
            // One pixel wider than the right padding set on the colorbar plot below.
            panelColorBar.Width = COLORBAR_PAD_RIGHT + 1;
            panelImageControl.Controls.Add(panelColorBar);

            // colorbar control
            _colorBar = new FormsPlot() { Dock = DockStyle.Fill };
            panelColorBar.Controls.Add(_colorBar);

            // remove ticks
            _colorBar.Plot.XAxis.Ticks(false);
            // Axis lines and ticks are hidden so that only the colorbar and its own tick labels
            // show.
            _colorBar.Plot.XAxis.Line(false);
            _colorBar.Plot.XAxis2.Line(false);
            _colorBar.Plot.YAxis.Ticks(false);
            _colorBar.Plot.YAxis.Line(false);
            _colorBar.Plot.YAxis2.Line(false);

            // remove the grid
            _colorBar.Plot.Grid(false);

            // map colors to the rainbow palette
            SetMotionColorBar();

            // disable most interactive elements
            _colorBar.Configuration.Pan = false;
            // Panning and zooming are disabled so the colorbar cannot be dragged or scaled out of
            // view.
            _colorBar.Configuration.Zoom = false;
            _colorBar.Configuration.ScrollWheelZoom = false;
            _colorBar.Configuration.MiddleClickDragZoom = false;

            // set padding around the color bar
            PixelPadding colorbarPadding = new PixelPadding(COLORBAR_PAD_LEFT, COLORBAR_PAD_RIGHT, 10, 10);
            // Fixed pixel padding keeps the data area from resizing to fit the tick labels.
            _colorBar.Plot.ManualDataArea(colorbarPadding);

            // render once
            _colorBar.Refresh(lowQuality: false);

            // set initial combo box values
            comboBoxMeasurementType.SelectedIndex = 0;
            // Mode index 0 is Overall, a composite map; index 2, Piping, switches the whole window
            // to per-frequency slices.
            comboBoxSpectrumMode.SelectedIndex = 0;
            comboBoxDirection.SelectedIndex = 0;
            // The enum value is used as the list index, so CompositeType's numeric values must
            // line up with the item order Maximum, StdDevAboveMean, Median, InterQuartileRange.
            comboBoxAlarmStatistic.SelectedIndex = (int)CompositeType.InterQuartileRange;

            // create slider for transparency
            _sliderTransparency = new ColorSlider(false);
            _sliderTransparency.Location = new Point(0, 3);
            _sliderTransparency.Orientation = System.Windows.Forms.Orientation.Vertical;
            _sliderTransparency.Size = new Size(panelTransSlider.Width, panelTransSlider.Height - 6);
            _sliderTransparency.BarInnerColor = Color.LightGray;
            _sliderTransparency.BarOuterColor = Color.DarkGray;
            _sliderTransparency.ElapsedInnerColor = Color.FromArgb(0xAE, 0xC6, 0xDE);
            _sliderTransparency.ElapsedOuterColor = Color.FromArgb(0x3E, 0x78, 0xB3);
            _sliderTransparency.TabIndex = 11;
            _sliderTransparency.ThumbPenColor = Color.FromArgb(75, 75, 75);
            _sliderTransparency.ThumbSize = 10;
            // The handler is attached before Minimum, Maximum and Value are set, so the initial
            // values may already start a redraw, which does nothing until a map exists.
            _sliderTransparency.ValueChanged += _sliderTransparency_ValueChanged;
            _sliderTransparency.Minimum = 0;
            _sliderTransparency.Maximum = 100;
            // 80 becomes an overlay alpha of 0.8 in DrawMotionMap.
            _sliderTransparency.Value = 80;
            panelTransSlider.Controls.Add(_sliderTransparency);

            // create slider for limits
            _sliderLimitLow = new ColorSlider(false);
            _sliderLimitLow.Location = new Point(0, 3);
            _sliderLimitLow.Orientation = System.Windows.Forms.Orientation.Vertical;
            _sliderLimitLow.Size = new Size(panelLimitLowSlider.Width, panelLimitLowSlider.Height - 6);
            _sliderLimitLow.BarInnerColor = Color.LightGray;
            _sliderLimitLow.BarOuterColor = Color.DarkGray;
            _sliderLimitLow.ElapsedInnerColor = Color.FromArgb(0xAE, 0xC6, 0xDE);
            _sliderLimitLow.ElapsedOuterColor = Color.FromArgb(0x3E, 0x78, 0xB3);
            _sliderLimitLow.TabIndex = 11;
            _sliderLimitLow.ThumbPenColor = Color.FromArgb(75, 75, 75);
            _sliderLimitLow.ThumbSize = 10;
            // Attached before the high slider exists. The handler's null check on _sliderLimitHigh
            // makes it return early when Value = 3 is set below.
            _sliderLimitLow.ValueChanged += _sliderLimitLow_ValueChanged;
            _sliderLimitLow.Minimum = 0;
            // The low limit tops out at 99 and the high limit starts at 1. This lets the handlers
            // always keep low one step below high: low = high - 1 is at least 0, and high = low +
            // 1 is at most 100.
            _sliderLimitLow.Maximum = 99;
            _sliderLimitLow.Value = 3;
            // The tooltip shows the measurement the low limit corresponds to; GetLimitLowString
            // computes it and UpdateLimitLowTip places it.
            _sliderLimitLow.EnableBarTooltip(0, GetLimitLowString, UpdateLimitLowTip);
            panelLimitLowSlider.Controls.Add(_sliderLimitLow);

            _sliderLimitHigh = new ColorSlider(false);
            _sliderLimitHigh.Location = new Point(0, 3);
            _sliderLimitHigh.Orientation = System.Windows.Forms.Orientation.Vertical;
            _sliderLimitHigh.Size = new Size(panelLimitSlider.Width, panelLimitSlider.Height - 6);
            _sliderLimitHigh.BarInnerColor = Color.LightGray;
            _sliderLimitHigh.BarOuterColor = Color.DarkGray;
            _sliderLimitHigh.ElapsedInnerColor = Color.FromArgb(0xAE, 0xC6, 0xDE);
            _sliderLimitHigh.ElapsedOuterColor = Color.FromArgb(0x3E, 0x78, 0xB3);
            _sliderLimitHigh.TabIndex = 11;
            _sliderLimitHigh.ThumbPenColor = Color.FromArgb(75, 75, 75);
            _sliderLimitHigh.ThumbSize = 10;
            _sliderLimitHigh.ValueChanged += _sliderLimitHigh_ValueChanged;
            _sliderLimitHigh.Minimum = 1;
            _sliderLimitHigh.Maximum = 100;
            // With the low default of 3, the map colors start out spanning the fractions 0.03 to
            // 0.96.
            _sliderLimitHigh.Value = 96;
            _sliderLimitHigh.EnableBarTooltip(0, GetLimitHighString, UpdateLimitHighTip);
            panelLimitSlider.Controls.Add(_sliderLimitHigh);

            _sliderGamma = new ColorSlider(false);
            _sliderGamma.Location = new Point(0, 3);
            _sliderGamma.Orientation = System.Windows.Forms.Orientation.Vertical;
            _sliderGamma.Size = new Size(panelLimitSlider.Width, panelLimitSlider.Height - 6);
            _sliderGamma.BarInnerColor = Color.LightGray;
            _sliderGamma.BarOuterColor = Color.DarkGray;
            _sliderGamma.ElapsedInnerColor = Color.FromArgb(0xAE, 0xC6, 0xDE);
            _sliderGamma.ElapsedOuterColor = Color.FromArgb(0x3E, 0x78, 0xB3);
            _sliderGamma.TabIndex = 11;
            _sliderGamma.ThumbPenColor = Color.FromArgb(75, 75, 75);
            _sliderGamma.ThumbSize = 10;
            _sliderGamma.ValueChanged += new System.EventHandler(_sliderGamma_ValueChanged);
            _sliderGamma.Minimum = 1;
            _sliderGamma.Maximum = 100;
            // 58 gives a gamma of exactly 2.0 in PercentToGamma: 1 + (58 - 25) / 33.
            _sliderGamma.Value = 58;
            _sliderGamma.EnableBarTooltip(0, GetGammaString, UpdateGammaTip);
            panelGammaSlider.Controls.Add(_sliderGamma);

            // create the alarm limit editor
            _appSettingsShared = appSettingsShared;
            // Displacement units are forced to Ips before the editor reads these settings.
            _appSettingsShared.UnitModeDisplacement = QUAVIREX.Common.enUnitMode.Ips;
            // The editor starts with a Motor context at speed 3600; GetSelectedAlarms later reads
            // whatever asset type the editor holds.
            SegmentedObject segOpts = new();
            segOpts.AssetType = enAssetType.Motor;
            segOpts.AssetSpeed = 3600;
            _alarmEditor = new AlarmLimitEditor(_appSettingsShared, false);
            _alarmEditor.Dock = DockStyle.Fill;
            _alarmEditor.SetContext(segOpts);
            panelAlarmEditor.Controls.Add(_alarmEditor);

            // setup chart for alarm plot
            chartAlarmData.Titles.Add(new System.Windows.Forms.DataVisualization.Charting.Title
            {
                Text = "Object Measurements",
                Font = new System.Drawing.Font("Arial", 12, System.Drawing.FontStyle.Bold)
            });

            // add data series
            chartAlarmData.Series.Add("MeasurementData");
            // Point series with one gray marker per value returned by CalculateObjectData.
            chartAlarmData.Series["MeasurementData"].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
            chartAlarmData.Series["MeasurementData"].Color = Color.Gray;
            chartAlarmData.Series["MeasurementData"].MarkerSize = 5;
            chartAlarmData.Series["MeasurementData"].MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;

            chartAlarmData.Series.Add("StatisticValue");
            // Dashed line drawn flat at the computed statistic value.
            chartAlarmData.Series["StatisticValue"].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            chartAlarmData.Series["StatisticValue"].Color = Color.Blue;
            chartAlarmData.Series["StatisticValue"].BorderWidth = 2;
            chartAlarmData.Series["StatisticValue"].BorderDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;

            chartAlarmData.Series.Add("Threshold");
            // Flat line at the alarm threshold; DisplayAlarmResults recolors it for each alarm
            // type.
            chartAlarmData.Series["Threshold"].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            chartAlarmData.Series["Threshold"].Color = Color.Yellow;
            chartAlarmData.Series["Threshold"].BorderWidth = 2;

            // setup chart area
            chartAlarmData.ChartAreas[0].AxisX.Title = "ROI Number";
            chartAlarmData.ChartAreas[0].AxisX.TitleFont = new System.Drawing.Font("Arial", 12, System.Drawing.FontStyle.Bold);
            // _units is still empty here, so this title reads "Amplitude ()" until
            // DisplayAlarmResults sets it again.
            chartAlarmData.ChartAreas[0].AxisY.Title = "Amplitude (" + _units + ")";
            chartAlarmData.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("Arial", 12, System.Drawing.FontStyle.Bold);

            // add legend
            chartAlarmData.Legends.Add(new System.Windows.Forms.DataVisualization.Charting.Legend("DefaultLegend"));
            chartAlarmData.Legends["DefaultLegend"].Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Bottom;
            chartAlarmData.Legends["DefaultLegend"].Alignment = System.Drawing.StringAlignment.Center;
            chartAlarmData.Legends["DefaultLegend"].BackColor = Color.FromArgb(220, 220, 220, 220);
            chartAlarmData.Legends["DefaultLegend"].BorderColor = Color.Gray;
            chartAlarmData.Legends["DefaultLegend"].BorderWidth = 1;
            chartAlarmData.Series["MeasurementData"].LegendText = "Measurement Data";
            chartAlarmData.Series["StatisticValue"].LegendText = "Statistic";
            chartAlarmData.Series["Threshold"].LegendText = "Threshold";
            chartAlarmData.Legends["DefaultLegend"].Enabled = true;

            // Resize lays out the split panel and tab controls by hand, then refits the image.
            this.Resize += AutoAlarmTestUI_Resize;
        }

        /// <summary>
        /// Chooses the composite map for the non-Piping modes: index 0 gives Overall and any other
        /// index gives Gmax. In Piping mode the value is still computed, but SetMotionMapSlice and
        /// GetPixelMeasurement ignore it.
        /// </summary>
        private TensorMotionMapManaged.CompositeMapType SelectedMapType()
        {
            if (comboBoxSpectrumMode.SelectedIndex == 0)
                return TensorMotionMapManaged.CompositeMapType.Overall;
            else
                return TensorMotionMapManaged.CompositeMapType.Gmax;
        }

        /// <summary>
        /// Asks the map for the overlay image and stores it in _motionSlice; with no map, the
        /// previous slice stays in place. Piping mode renders the single slice at sliceIdx. The
        /// other modes render a composite over bins overallStart to overallEnd and do not use
        /// sliceIdx. lower and upper are fractions of the range from 0 to 1, and the library takes
        /// inclusion before fillAbove.
        /// </summary>
        private void SetMotionMapSlice(uint sliceIdx, uint measType, uint direction, uint gaussKernel, float gaussSigma,
                                       float lower, float upper, float transparency, bool fillBelow, bool fillAbove,
                                       Mat inclusion, int overallStart, int overallEnd)
        {
            if (_autoAssetAlarm != null && _autoAssetAlarm.Map != null)
            {
                if (comboBoxSpectrumMode.SelectedIndex == 2)
                    _motionSlice = _autoAssetAlarm.Map.MotionSlice(sliceIdx, measType, direction, gaussKernel, gaussSigma, lower, upper, transparency, fillBelow, inclusion, fillAbove);
                else
                {
                    TensorMotionMapManaged.CompositeMapType compType = SelectedMapType();
                    _motionSlice = _autoAssetAlarm.Map.CompositeSlice(compType, measType, direction, gaussKernel, gaussSigma, lower, upper, transparency, fillBelow, inclusion, fillAbove, overallStart, overallEnd);
                }
            }
        }

        /// <summary>
        /// Samples FractToColor at 256 evenly spaced fractions, i / 255, so entry 0 is the first
        /// table row and entry 255 the last. It builds a ScottPlot colormap from them and replaces
        /// any existing colorbar widget. Automatic ticks are turned off because SetColorBarTicks
        /// supplies labels from measured values.
        /// </summary>
        private void SetMotionColorBar()
        {
            // build a custom colormap
            Color[] colors = new Color[256];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = FractToColor(i / (float)(colors.Length - 1));
            }

            ScottPlot.Drawing.Colormap cm = new(colors);

            // remove prior colorbar
            if (_colorBarWidget != null) _colorBar.Plot.Remove(_colorBarWidget);

            // create the colorbar
            _colorBarWidget = _colorBar.Plot.AddColorbar(cm, 100);
            _colorBarWidget.LabelMargin = 22.5f;
            _colorBarWidget.AutomaticTicks(false);

            _colorBar.Refresh(lowQuality:false);
        }

        /// <summary>
        /// Maps a fraction to a color by linear interpolation between adjacent rows of
        /// _rainbowColorMap. Fractions at or below 0 clamp to the first row, and those at or above
        /// 1 to the last. Otherwise the fraction is scaled by 20 (rows minus one), the floor picks
        /// the lower row, and the remainder weights the next one. For example, 0.525 scales to
        /// 10.5, blending rows 10 and 11 half and half; 0.5 scales to exactly 10 and gives row 10
        /// unchanged.
        /// </summary>
        private Color FractToColor(float palFract)
        {
            int palLow, palHigh;
            // Every color is fully opaque; the overlay's transparency is handled by the map, not
            // by the colorbar.
            int alpha = 255;
            int red, green, blue;
            // Stays 0 in the clamped cases, where the low and high rows are the same and the blend
            // returns that row.
            float palPartial = 0;

            if      (palFract <= 0)                     { palLow = palHigh = 0; }
            else if (palFract >= 1)                     { palLow = palHigh = _rainbowColorMap.GetLength(0) - 1; }
            else
            {
                palFract *= (_rainbowColorMap.GetLength(0) - 1);
                palLow = (int)Math.Floor(palFract);
                palHigh = palLow + 1;

                palPartial = palFract - palLow;
            }

            // Blend between the fractured color sections based on the fract position
            try
            {
                // The int cast truncates each channel value toward zero.
                red = (int)(((_rainbowColorMap[palHigh, 0] - _rainbowColorMap[palLow, 0]) * palPartial) + _rainbowColorMap[palLow, 0]);
                green = (int)(((_rainbowColorMap[palHigh, 1] - _rainbowColorMap[palLow, 1]) * palPartial) + _rainbowColorMap[palLow, 1]);
                blue = (int)(((_rainbowColorMap[palHigh, 2] - _rainbowColorMap[palLow, 2]) * palPartial) + _rainbowColorMap[palLow, 2]);
                return Color.FromArgb(alpha, red, green, blue);
            }
            catch (Exception ex)
            {
                // Any failure during the blend returns black instead of throwing, and the message
                // is not reported.
                string err = ex.Message;
                return Color.Black;
            }
        }

        /// <summary>
        /// Relabels the colorbar with 14 evenly placed ticks. Each tick's text is the measurement
        /// at the matching point between the low and high limits. With the default limits 3 and 96,
        /// tickAbs is 0.03 and tickVariable 0.93, so tick 0 reads the value at fraction 0.03 and
        /// tick 13 the value at 0.96, while tick i sits at position i / 13 on the bar. Each label
        /// comes from GetPixelMeasurement with the current slice, mode, direction, inclusion mask
        /// and band, so the bar reads in real units.
        /// </summary>
        private void SetColorBarTicks()
        {
            if (_autoAssetAlarm != null && _autoAssetAlarm.Map != null)
            {
                // Clear previous ticks and add a series of ticks (reverse order)
                _colorBarWidget.ClearTicks();
                int nTicks = 14;
                float tickAbs = _sliderLimitLow.Value / 100f;
                float tickVariable = _sliderLimitHigh.Value / 100f - tickAbs;
                uint measType = GetMeasType();
                uint direction = (uint) comboBoxDirection.SelectedIndex;

                // The band boxes must parse as numbers; their TextChanged handlers reset
                // unparseable text to 0.
                float startFreq = Convert.ToSingle(textBoxOverallStart.Text);
                float endFreq = Convert.ToSingle(textBoxOverallEnd.Text);
                // The map converts the band edges from Hz to bin indexes before they are passed
                // on.
                int startBin = _autoAssetAlarm.Map.FreqToBin(startFreq);
                int endBin = _autoAssetAlarm.Map.FreqToBin(endFreq);

                for (int i = 0; i < nTicks; i++)
                {
                    float tickRelative = i / (float)(nTicks - 1);
                    float tickFloat = (tickVariable * tickRelative + tickAbs);
                    float meas = GetPixelMeasurement((uint) _sliceIdx, SelectedMapType(), measType, direction, tickFloat, _inclusionImage, startBin, endBin);
                    _colorBarWidget.AddTick(tickRelative, meas.ToString("n2"));
                }
                _colorBar.Refresh(lowQuality: false);
            }
        }

        /// <summary>
        /// Tooltip text for the gamma slider; for example, 58 shows 2.00.
        /// </summary>
        private string GetGammaString()
        {
            return (PercentToGamma(_sliderGamma.Value).ToString("n2"));
        }

        /// <summary>
        /// Centers the tooltip above the cursor, raised by the thumb size, the frame and the tip
        /// height. If that would put it above the slider's top plus the frame, it is shown below
        /// the cursor instead. For a 60 by 20 tip with a 4 pixel frame and a 10 pixel thumb at
        /// cursor (100, 200), the tip grows to 64 by 24 and is placed at (68, 162). It stays up for
        /// 500 ms.
        /// </summary>
        private void UpdateGammaTip(object sender, string tipText, Point tipCoord)
        {
            if (tipText != null && !tipCoord.IsEmpty)
            {
                Point cursorPoint = PointToClient(tipCoord);
                Size tipRect = TextRenderer.MeasureText(tipText, _sliderLimitLow.ToolTipFont);
                tipRect.Width += _sliderGamma.ToolTipFrame;
                tipRect.Height += _sliderGamma.ToolTipFrame;
                Point location = cursorPoint;
                location.X -= tipRect.Width / 2;
                location.Y -= _sliderGamma.ThumbSize + _sliderGamma.ToolTipFrame + tipRect.Height;
                if (location.Y < _sliderGamma.Top + _sliderGamma.ToolTipFrame) location.Y = cursorPoint.Y + this.Cursor.Size.Height;
                toolTip.Show(tipText, this, location, 500);
            }
        }

        /// <summary>
        /// Tooltip text for the low limit: the measurement at the low slider's fraction, in current
        /// units with three decimals. For example, value 3 looks up fraction 0.03. Returns an empty
        /// string before a map exists.
        /// </summary>
        private string GetLimitLowString()
        {
            if (_autoAssetAlarm != null && _autoAssetAlarm.Map != null)
            {
                float tickRelative = _sliderLimitLow.Value / 100f;
                uint direction = (uint) comboBoxDirection.SelectedIndex;
                uint measType = GetMeasType();

                float startFreq = Convert.ToSingle(textBoxOverallStart.Text);
                float endFreq = Convert.ToSingle(textBoxOverallEnd.Text);
                int startBin = _autoAssetAlarm.Map.FreqToBin(startFreq);
                int endBin = _autoAssetAlarm.Map.FreqToBin(endFreq);

                float meas = GetPixelMeasurement((uint) _sliceIdx, SelectedMapType(), measType, direction, tickRelative, _inclusionImage, startBin, endBin);
                return (meas.ToString("n3") + " " + _units);
            }
            return "";
        }

        /// <summary>
        /// Same placement rule as UpdateGammaTip, using the low slider's font, frame and thumb
        /// size.
        /// </summary>
        private void UpdateLimitLowTip(object sender, string tipText, Point tipCoord)
        {
            if (tipText != null && !tipCoord.IsEmpty)
            {
                Point cursorPoint = PointToClient(tipCoord);
                Size tipRect = TextRenderer.MeasureText(tipText, _sliderLimitLow.ToolTipFont);
                tipRect.Width += _sliderLimitLow.ToolTipFrame;
                tipRect.Height += _sliderLimitLow.ToolTipFrame;
                Point location = cursorPoint;
                location.X -= tipRect.Width / 2;
                location.Y -= _sliderLimitLow.ThumbSize + _sliderLimitLow.ToolTipFrame + tipRect.Height;
                if (location.Y < _sliderLimitLow.Top + _sliderLimitLow.ToolTipFrame) location.Y = cursorPoint.Y + this.Cursor.Size.Height;
                toolTip.Show(tipText, this, location, 500);
            }
        }

        /// <summary>
        /// Same as GetLimitLowString, but for the high slider's fraction.
        /// </summary>
        private string GetLimitHighString()
        {
            if (_autoAssetAlarm != null && _autoAssetAlarm.Map != null)
            {
                float tickRelative = _sliderLimitHigh.Value / 100f;
                uint direction = (uint)comboBoxDirection.SelectedIndex;
                uint measType = GetMeasType();

                float startFreq = Convert.ToSingle(textBoxOverallStart.Text);
                float endFreq = Convert.ToSingle(textBoxOverallEnd.Text);
                int startBin = _autoAssetAlarm.Map.FreqToBin(startFreq);
                int endBin = _autoAssetAlarm.Map.FreqToBin(endFreq);

                float meas = GetPixelMeasurement((uint)_sliceIdx, SelectedMapType(), measType, direction, tickRelative, _inclusionImage, startBin, endBin);
                return (meas.ToString("n3") + " " + _units);
            }
            return "";
        }

        /// <summary>
        /// Converts a fraction of the color range into a measurement value. Piping mode asks the
        /// map for the pixel value at that fraction in the given slice and divides by √2, so 1.414
        /// becomes 1.0. The other modes ask the alarm object for the composite value over the band
        /// and ignore sliceIdx. Returns -1 when there is no map.
        /// </summary>
        private float GetPixelMeasurement(uint sliceIdx, TensorMotionMapManaged.CompositeMapType compType, uint measType, uint direction, float tickRelative, Mat inclusion, int overallStart, int overallEnd)
        {
            if (_autoAssetAlarm != null && _autoAssetAlarm.Map != null)
            {
                if (comboBoxSpectrumMode.SelectedIndex == 2)
                {
                    float test = _autoAssetAlarm.Map.PixelMeasurement(sliceIdx, measType, direction, tickRelative, inclusion);
                    return test / (float)Math.Sqrt(2);     // convert to waveform amplitude
                }
                else
                    return _autoAssetAlarm.GetCompositeMeasurement(compType, measType, direction, tickRelative, inclusion, overallStart, overallEnd) ;
            }
            else
                return -1;
        }

        /// <summary>
        /// Same placement rule as UpdateGammaTip, using the high slider's font, frame and thumb
        /// size.
        /// </summary>
        private void UpdateLimitHighTip(object sender, string tipText, Point tipCoord)
        {
            if (tipText != null && !tipCoord.IsEmpty)
            {
                Point cursorPoint = PointToClient(tipCoord);
                Size tipRect = TextRenderer.MeasureText(tipText, _sliderLimitHigh.ToolTipFont);
                tipRect.Width += _sliderLimitHigh.ToolTipFrame;
                tipRect.Height += _sliderLimitHigh.ToolTipFrame;
                Point location = cursorPoint;
                location.X -= tipRect.Width / 2;
                location.Y -= _sliderLimitHigh.ThumbSize + _sliderLimitHigh.ToolTipFrame + tipRect.Height;
                if (location.Y < _sliderLimitHigh.Top + _sliderLimitHigh.ToolTipFrame) location.Y = cursorPoint.Y + this.Cursor.Size.Height;
                toolTip.Show(tipText, this, location, 500);
            }
        }

        /// <summary>
        /// Shared redraw entry point. Besides this slider, the gamma, direction, mode, measurement,
        /// band and checkbox handlers all call it to rebuild the overlay.
        /// </summary>
        private void _sliderTransparency_ValueChanged(object sender, EventArgs e)
        {
            DrawMotionMap();
        }

        /// <summary>
        /// Keeps the low limit strictly below the high limit. If the user drags low to 96 while
        /// high is 96, low is pushed back to 95 before the map is redrawn.
        /// </summary>
        private void _sliderLimitLow_ValueChanged(object sender, EventArgs e)
        {
            // Returns while the high slider is not yet built during construction.
            if (_sliderLimitHigh == null) return;
            if (_sliderLimitLow.Value >= _sliderLimitHigh.Value)
            {
                _sliderLimitLow.Value = _sliderLimitHigh.Value - 1;
            }
            DrawMotionMap();
        }

        /// <summary>
        /// Mirror of the low handler: a high value at or below low is pushed to low + 1. For
        /// example, with low at 40, dragging high to 30 gives 41.
        /// </summary>
        private void _sliderLimitHigh_ValueChanged(object sender, EventArgs e)
        {
            if (_sliderLimitLow == null) return;
            if (_sliderLimitHigh.Value <= _sliderLimitLow.Value)
            {
                _sliderLimitHigh.Value = _sliderLimitLow.Value + 1;
            }
            DrawMotionMap();
        }

        /// <summary>
        /// Converts the slider position to a gamma, hands it to the map when one exists, then
        /// redraws through the shared handler.
        /// </summary>
        private void _sliderGamma_ValueChanged(object sender, EventArgs e)
        {
            float gammaVal = PercentToGamma(_sliderGamma.Value);
            if (_autoAssetAlarm != null && _autoAssetAlarm.Map != null)
            {
                _autoAssetAlarm.Map.SetGamma(gammaVal);
            }
            _sliderTransparency_ValueChanged(sender, e);
        }

        /// <summary>
        /// Stores the recording and reads frame 0 twice: once as a color bitmap, used here only for
        /// its width and height, and once as raw data plus display bytes. The display bytes become
        /// a single-channel 8-bit image sized like the bitmap. That image is shown, and the bytes
        /// are kept in _origDisplayBytes for every later AutoAssetAlarm. Must be called before the
        /// alarm object can be configured or the image laid out.
        /// </summary>
        public void SetProperties(string filename, ImageAccess.ImageFileAccess? ifa, ImageAccess.RecordingProperties? rp)
        {
            _filename = filename;
            _ifa = ifa;
            _recProps = rp;

            // set initial color image
            ifa.ReadImage(0, _recProps, true, out DateTime timestamp, out Bitmap colorImage, false);
            ifa.ReadImage(0, _recProps, out timestamp, out ushort[] rawData, true, out _origDisplayBytes, false, false);
            Image<Gray, byte> bgImage = new(colorImage.Width, colorImage.Height)
            {
                Bytes = _origDisplayBytes
            };
            _playbackImage.Image = bgImage.Mat.Clone().ToBitmap(false);
        }

        /// <summary>
        /// Fits the picture box to the largest rectangle with the recording's aspect ratio that
        /// fits the panel minus the colorbar, centered along the free axis. For a 640 by 480
        /// recording in an 800 by 500 panel with a 76 pixel colorbar, the usable area is 724 by 500
        /// (ratio 1.448 against 1.333), so the full height is used: 500 high, 666 wide, at x = 29.
        /// Returns until SetProperties supplies the recording size.
        /// </summary>
        private void panelImageControl_Resize(object sender, EventArgs e)
        {
            if (_recProps == null) return;

            // set the size to something math friendly
            _playbackImage.Size = panelImageControl.ClientSize;
            _playbackImage.Location = new Point(0, 0);

            // calculate image aspect ratio
            ushort imgWidth = _recProps.Width;
            int imgHeight = _recProps.Height;
            double imgAspectRatio = imgWidth / (double)imgHeight;

            // get screen size
            int screenWidth = panelImageControl.ClientSize.Width;
            if (_colorBar != null && _colorBar.Visible)
            {
                // Before the colorbar has been laid out its width reads 0, so the padding constant
                // is subtracted instead.
                screenWidth -= _colorBar.Width > 0 ? _colorBar.Width : COLORBAR_PAD_RIGHT;
            }
            int screenHeight = panelImageControl.ClientSize.Height;
            double screenAspectRatio = screenWidth / (double)screenHeight;
            if (imgAspectRatio < screenAspectRatio)
            {
                _playbackImage.Height = screenHeight;
                _playbackImage.Width = (int)(screenHeight * imgAspectRatio);
                _playbackImage.Location = new Point((screenWidth - _playbackImage.Width) / 2, 0);
            }
            else
            {
                _playbackImage.Width = screenWidth;
                _playbackImage.Height = (int)(screenWidth / imgAspectRatio);
                _playbackImage.Location = new Point(0, (screenHeight - _playbackImage.Height) / 2);
            }
            // Brought to the front so it is not hidden behind other children of the image panel.
            _playbackImage.BringToFront();
        }

        /// <summary>
        /// Lays out the right side by hand. The image tabs span the width minus 12 pixels on each
        /// side and take the height left after the bottom tabs and 36 pixels of padding, never less
        /// than 10. With a panel 859 pixels high and bottom tabs 246 high, the image tabs get 859 -
        /// 246 - 36 = 577 pixels, and the bottom tabs start 12 pixels below them. The image is then
        /// refitted.
        /// </summary>
        private void AutoAlarmTestUI_Resize(object sender, EventArgs e)
        {
            // Set the splitter size
            splitContainer.Size = this.ClientSize;

            int controlPad = 12; //padding between controls
            int panel2Height = splitContainer.Panel2.Height;
            int padBelowSplit = controlPad * 3;

            // Image control
            tabControlImage.Location = new Point(controlPad, controlPad);
            tabControlImage.Width = splitContainer.Panel2.Width - controlPad * 2;
            tabControlImage.Height = Math.Max(10, panel2Height - tabControlBottom.Height - padBelowSplit);

            tabControlBottom.Width = tabControlImage.Width;
            tabControlBottom.Location = new Point(controlPad, tabControlImage.Bottom + controlPad);

            panelImageControl_Resize(panelImageControl, EventArgs.Empty);
        }

        /// <summary>
        /// Builds a fresh AutoAssetAlarm from the current parameter boxes, which replaces any
        /// earlier map and loaded segmentations. It loads every listed object that has a
        /// segmentation, then runs BuildMotionMap on the recording and times it. If the build does
        /// not end with OK, the method stops and the time box still reads Calculating. Otherwise,
        /// Piping mode moves the slice index to the bin with the largest peak inside the inclusion
        /// mask, and the other modes reset it to 0. Finally the map is drawn, the resolution shown
        /// and the spectrum refreshed.
        /// </summary>
        private void buttonRecalculate_Click(object sender, EventArgs e)
        {
            configureAutoAssetAlarm();

            uint measType = GetMeasType();
            uint direction = (uint)comboBoxDirection.SelectedIndex;

            List<SegmentationResult> predictions = new List<SegmentationResult>();
            foreach (ListViewItem item in listViewObjects.Items)
            {
                if (item.Tag is SegmentedUIObject obj && obj.Segmentation != null)
                {
                    predictions.Add(obj.Segmentation);
                }
            }

            _autoAssetAlarm.LoadObjectSegmentations(predictions);

            textBoxCmapTime.Text = "Calculating...";
            // DoEvents lets the status text repaint before the blocking calculation starts.
            Application.DoEvents();
            Stopwatch sw = Stopwatch.StartNew();

            // Build the map
            BuildMotionMap button = new BuildMotionMap(_logger, true);
            // BuildMotionMap processes the recording into the alarm object's map; the window
            // continues only when its DialogResult is OK.
            button.Process(_ifa, _autoAssetAlarm.RecProps, _autoAssetAlarm.Map);

            if (button.DialogResult != DialogResult.OK) return;

            sw.Stop();
            long calcTime = sw.ElapsedMilliseconds;
            textBoxCmapTime.Text = calcTime.ToString() + " ms";

            // Only update the _sliceIdx if a max slice was found
            _sliceIdx = 0;
            float freq = 0;
            if (comboBoxSpectrumMode.SelectedIndex == 2)
            {
                int freqBin = _autoAssetAlarm.Map.MaxMaxSpectrumBin(
                    measType,
                    direction, _inclusionImage
                );

                // A bin of 0 or below leaves _sliceIdx at 0 and freq at 0.
                if (freqBin > 0)
                {
                    freq = _autoAssetAlarm.Map.BinToFreq(freqBin);
                    if (freq >= 0)
                    {
                        _sliceIdx = freqBin;
                    }
                }
            }

            // Update the colorbar and colorbar limit/motionmap images
            DrawMotionMap();

            textBoxResolution.Text = _autoAssetAlarm.Map.DeltaFreq().ToString("n3");

            updateSpectrumPlot();
            // freq is still 0 unless a peak was found, so in that case the highlight goes to
            // frequency 0.
            if (freq >= 0)
            {
                _spectrumPlot.SetHighlightFrequency(freq);
            }
        }

        /// <summary>
        /// Piping mode always uses measurement type 1, the Velocity entry of the measurement box.
        /// The other modes use the box index directly: 0 for Displacement, 1 for Velocity.
        /// </summary>
        private uint GetMeasType()
        {
            if (comboBoxSpectrumMode.SelectedIndex == 2)
                return 1;
            else
                return (uint)comboBoxMeasurementType.SelectedIndex;
        }

        /// <summary>
        /// In edit mode, each click on the image adds a point to the selected object and
        /// re-segments it. The click is mapped from picture box coordinates back to recording
        /// pixels by undoing the zoom letterbox. For an 800 by 500 box showing a 640 by 480 image,
        /// the scale is 500 / 480 ≈ 1.042, the drawn width 666 and the left margin 67, so a click
        /// at (400, 260) becomes pixel (319, 249). Alt or the right button adds an exclude point,
        /// anything else an include point. Segmentation only runs once at least one include point
        /// exists.
        /// </summary>
        private void playbackImage_MouseClick(object sender, MouseEventArgs e)
        {
            //Image click events for object identification

            if (listViewObjects.SelectedItems.Count > 0 && checkBoxObjEdit.Checked)
            {
                if (_autoAssetAlarm == null)
                {
                    // The alarm object is created on first use because segmentation reads its
                    // image matrix.
                    configureAutoAssetAlarm();
                }

                // Get the selected ListViewItem
                ListViewItem selectedItem = listViewObjects.SelectedItems[0];
                var currentObject = (SegmentedUIObject)selectedItem.Tag;
                string objName = selectedItem.SubItems[0].Text;

                int clickX = e.X;
                int clickY = e.Y;

                // Calculate the actual image position
                float PBaspectRatio = ((float)_playbackImage.Width / (float)_playbackImage.Height);
                float MatAspectRatio = ((float)_recProps.Width / _recProps.Height);
                int imageX, imageY;

                // Check if the image is scaled to the width or height of the PictureBox
                if (PBaspectRatio > MatAspectRatio)
                {
                    // Image is scaled to the height of the PictureBox
                    float scaleY = (float)_playbackImage.Height / _recProps.Height;
                    int imageWidth = (int)(scaleY * _recProps.Width);
                    int xOffset = (_playbackImage.Width - imageWidth) / 2;
                    imageX = (int)((clickX - xOffset) / scaleY);
                    imageY = (int)(clickY / scaleY);
                }
                else
                {
                    // Image is scaled to the width of the PictureBox
                    float scaleX = (float)_playbackImage.Width / _recProps.Width;
                    int imageHeight = (int)(scaleX * _recProps.Height);
                    int yOffset = (_playbackImage.Height - imageHeight) / 2;
                    imageX = (int)(clickX / scaleX);
                    imageY = (int)((clickY - yOffset) / scaleX);
                }

                // Check if the click is within the bounds of the Mat image
                if (imageX > _recProps.Width || imageY > _recProps.Height)
                {
                    return;
                }
                else
                {
                    string[] row = new string[2];

                    row[0] = imageX.ToString() + ", " + imageY.ToString();
                    var newPoint = new Point(imageX,imageY);
                    if ((ModifierKeys & Keys.Alt) != 0 || e.Button == MouseButtons.Right)
                    {
                        // Alt key or right button marks an excluded point
                        row[1] = "Negative";
                        currentObject.ExcludePoints.Add(newPoint);
                    }
                    else
                    {
                        row[1] = "Positive";
                        currentObject.IncludePoints.Add(newPoint);
                    }

                    if (currentObject.IncludePoints.Count > 0)
                    {
                        textBoxObjSegTime.Text = "Calculating...";
                        Application.DoEvents();
                        Stopwatch sw2 = Stopwatch.StartNew();
                        segmentObject(currentObject);
                        sw2.Stop();
                        long calcTime = sw2.ElapsedMilliseconds;
                        textBoxObjSegTime.Text = calcTime.ToString() + " ms";
                        DrawSegmentedObjects();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the segmentation predictor on the alarm object's image with the object's include
        /// and exclude points, tags the request with the object's ID, and keeps only the first
        /// result. Does nothing without include points or an alarm object. An empty result leaves
        /// the previous segmentation in place.
        /// </summary>
        private void segmentObject(SegmentedUIObject segObj)
        {
            if (segObj.IncludePoints.Count == 0)
            {
                return;
            }

            if (_autoAssetAlarm == null)
            {
                return;
            }

            // Keep alpha channel at this time, let the predictor do any conversion it needs to perform
            Mat smallImage = _autoAssetAlarm.Matrix;

            List<SegmentationResult> result = _samPredictor.Predict(smallImage, segObj.IncludePoints, segObj.ExcludePoints, "", segObj.ID);
            if (result.Count > 0)
            {
                segObj.Segmentation = result[0];
            }
        }

        /// <summary>
        /// Moves the displayed slice to the bin highlighted by the click; a negative bin is
        /// ignored.
        /// </summary>
        private void SpectrumPlot_MouseDown(Object sender, MouseEventArgs e)
        {
            int newFreqBin = _spectrumPlot.GetHighlightFrequencyBin();
            if (newFreqBin < 0) return;
            _sliceIdx = newFreqBin;
            DrawMotionMap();
        }

        /// <summary>
        /// Rebuilds the overlay from the current controls: limit fractions and transparency from
        /// the sliders, the blur kernel only when Blur is checked, plus measurement type,
        /// direction, band bins and the inclusion mask. Does nothing without a map or while Edit is
        /// checked, so the segmentation view is not overwritten.
        /// </summary>
        private void DrawMotionMap()
        {
            if (_autoAssetAlarm != null && _autoAssetAlarm.Map != null && !checkBoxObjEdit.Checked)
            {
                float lower = _sliderLimitLow.Value / 100f;
                float upper = (_sliderLimitHigh.Value) / 100f;
                float alpha = _sliderTransparency.Value / 100f;
                uint gaussKernel = 0;
                float gaussSigma = 0;
                uint measType = GetMeasType();
                uint direction = (uint)comboBoxDirection.SelectedIndex;

                float startFreq = Convert.ToSingle(textBoxOverallStart.Text);
                float endFreq = Convert.ToSingle(textBoxOverallEnd.Text);
                int startBin = _autoAssetAlarm.Map.FreqToBin(startFreq);
                int endBin = _autoAssetAlarm.Map.FreqToBin(endFreq);

                if (checkBoxBlur.Checked)
                {
                    gaussKernel = _gaussKernel;
                    gaussSigma = _gaussSigma;
                }

                SetMotionMapSlice((uint)_sliceIdx, measType, direction,
                                      gaussKernel, gaussSigma, lower, upper, alpha,
                                      checkBoxFillBelow.Checked, checkBoxFillAbove.Checked, _inclusionImage,
                                      startBin, endBin);
                // ApplyMap also refreshes the colorbar label and ticks.
                ApplyMap(_motionSlice);
            }
        }

        /// <summary>
        /// Draws the overlay onto a 32-bit ARGB copy of the alarm object's image, cropped to the
        /// overlay size, and shows the result; the overlay's alpha channel decides how much of the
        /// frame shows through. Then labels the colorbar with the units and recomputes its ticks.
        /// </summary>
        private void ApplyMap(Image<Bgra, Byte> mapSlice)
        {
            if (_autoAssetAlarm == null)
                return;

            if (mapSlice == null)
                return;

            System.Drawing.Bitmap overlay = mapSlice.AsBitmap();
            Rectangle combodispSize = new Rectangle(0, 0, mapSlice.Width, mapSlice.Height);
            // Drawing on a new bitmap leaves the alarm object's own image unchanged for later
            // redraws.
            System.Drawing.Bitmap combo = new System.Drawing.Bitmap(_autoAssetAlarm.Image).Clone(new Rectangle(0, 0, mapSlice.Width, mapSlice.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            using (Graphics g = Graphics.FromImage(combo))
            {
                g.DrawImage(overlay, combodispSize, 0, 0, mapSlice.Width, mapSlice.Height, GraphicsUnit.Pixel);
            }

            _playbackImage.Image = combo;
            // The label is refreshed on every draw because the units follow the mode and
            // measurement boxes.
            _colorBarWidget.Label = _units;
            SetColorBarTicks();
        }

        /// <summary>
        /// Needs a configured alarm object with recording properties and a map. It then updates the
        /// units, redraws, and refreshes the spectrum, which only draws in Piping mode.
        /// </summary>
        private void comboBoxSpectrumMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_autoAssetAlarm == null || _autoAssetAlarm.RecProps == null || _autoAssetAlarm.Map == null)
                return;
            SetUnits();
            _sliderTransparency_ValueChanged(sender, e);
            updateSpectrumPlot();
        }

        /// <summary>
        /// Fills the spectrum plot in Piping mode only. The map writes the maximum spectrum, one
        /// value per frequency bin, for the current measurement, direction and inclusion mask. Each
        /// value is divided by √2 before plotting. If the map reports failure, the plot keeps its
        /// previous content.
        /// </summary>
        private void updateSpectrumPlot()
        {
            if (_autoAssetAlarm == null || _autoAssetAlarm.Map == null)
                return;

            if (comboBoxSpectrumMode.SelectedIndex != 2)
            {
                return;
            }
            TensorMotionMapManaged map = _autoAssetAlarm.Map;
            float[] spectrum = new float[map.FreqBins()];
            uint measType = GetMeasType();

            uint direction = (uint)comboBoxDirection.SelectedIndex;
            if (map.MaxSpectrum(measType, direction, spectrum, _inclusionImage))
            {
                // Convert data to waveform amplitude to be more easily compared to what is used in CBM
                spectrum = Array.ConvertAll(spectrum, value => (float)(value / Math.Sqrt(2)));
                _spectrumPlot.Clear();
                _spectrumPlot.LoadSpectrum(spectrum, map.DeltaFreq());
            }
        }

        /// <summary>
        /// Linear slider-to-gamma scale with 25 at gamma 1 and 33 steps per unit: 1 gives about
        /// 0.27, 58 gives 2.0, and 100 gives about 3.27.
        /// </summary>
        private float PercentToGamma(int percent)
        {
            return 1.0f + ((percent - 25f) / 33f);
        }

        /// <summary>
        /// Inverse of PercentToGamma, rounded to the nearest step; for example, gamma 2.0 gives 58.
        /// Gammas outside about 0.27 to 3.27 map outside the slider's 1 to 100 range.
        /// </summary>
        private int GammaToPercent(float gamma)
        {
            return (int)(Math.Round(25f + 33f * (gamma - 1f)));
        }

        /// <summary>
        /// Loads control settings from autoAlarmConfig.json in the working directory when the
        /// window becomes visible, writes them back when it is hidden, and then refits the image.
        /// Each assignment on load fires that control's own handler, so a redraw may follow each
        /// setting when a map exists. Read or write failures only print a console message. On a
        /// failed load, settings applied before the failure keep their loaded values and the rest
        /// keep their current ones.
        /// </summary>
        private void MotionMap_VisibleChanged(object sender, EventArgs e)
        {
            string filePath = "autoAlarmConfig.json";

            if (this.Visible == true)
            {
                // Display the program configuration file when shown
                try
                {
                    FileStream fs1 = new FileStream(filePath,FileMode.Open,FileAccess.Read,FileShare.Read);
                    MemoryStream ms1 = new MemoryStream();
                    fs1.CopyTo(ms1);
                    string json = Encoding.UTF8.GetString(ms1.ToArray());
                    JsonSerializerSettings settings = new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.None
                    };
                    var configuration = Newtonsoft.Json.JsonConvert.DeserializeObject<AutoAlarmConfiguration>(json, settings);

                    // Gamma is stored as a value rather than a slider position, so it is converted
                    // back to a position here.
                    _sliderGamma.Value = GammaToPercent(configuration.GammaCorrection);
                    checkBoxBlur.Checked = configuration.KernelEnable;
                    // The low limit is set before the high limit, so the low handler compares
                    // against the current high value. For example, a saved low of 97 while high is
                    // still 96 is pushed to 95 before the saved high is applied.
                    _sliderLimitLow.Value = configuration.LimitLow;
                    _sliderLimitHigh.Value = configuration.LimitHigh;
                    _sliderTransparency.Value = configuration.Transparency;
                    checkBoxFillBelow.Checked = configuration.FillBelow;
                    comboBoxMeasurementType.SelectedIndex = configuration.MeasurementType;
                    comboBoxSpectrumMode.SelectedIndex = configuration.SpectrumMode;
                      comboBoxDirection.SelectedIndex = configuration.Direction;
                    textBoxOverallStart.Text = configuration.OverallStart.ToString();
                    textBoxOverallEnd.Text = configuration.OverallEnd.ToString();
                    textBoxCalcPasses.Text = configuration.CalcPasses.ToString();
                    textBoxLowLimit.Text = configuration.LowLimit.ToString();
                    textBoxMinEigen.Text = configuration.MinEigenValues.ToString();
                    textBoxMaxEigenRatio.Text = configuration.MaxEigenRatio.ToString();

                    fs1.Close();
                }
                catch
                {
                    Console.WriteLine("Unable to read MotionMap configuration!");
                }

                // Units are recomputed after loading because the mode and measurement boxes may
                // have changed.
                SetUnits();
            }
            else
            {
                // Save the program configuration when hidden
                try
                {
                    AutoAlarmConfiguration configuration = new AutoAlarmConfiguration();
                    configuration.GammaCorrection = PercentToGamma(_sliderGamma.Value);
                    configuration.KernelEnable = checkBoxBlur.Checked;
                    configuration.LimitLow = _sliderLimitLow.Value;
                    configuration.LimitHigh = _sliderLimitHigh.Value;
                    configuration.Transparency = _sliderTransparency.Value;
                    configuration.FillBelow = checkBoxFillBelow.Checked;
                    configuration.MeasurementType = comboBoxMeasurementType.SelectedIndex;
                    configuration.SpectrumMode = comboBoxSpectrumMode.SelectedIndex;
                    configuration.Direction = comboBoxDirection.SelectedIndex;
                    configuration.OverallStart = Convert.ToSingle(textBoxOverallStart.Text);
                    configuration.OverallEnd = Convert.ToSingle(textBoxOverallEnd.Text);
                    configuration.CalcPasses = Convert.ToInt32(textBoxCalcPasses.Text);
                    configuration.LowLimit = Convert.ToSingle(textBoxLowLimit.Text);
                    configuration.MinEigenValues = Convert.ToSingle(textBoxMinEigen.Text);
                    configuration.MaxEigenRatio = Convert.ToSingle(textBoxMaxEigenRatio.Text);

                    // FileMode.Create replaces any existing settings file.
                    FileStream fs = new FileStream(filePath,FileMode.Create,FileAccess.Write,FileShare.None);
                    JsonSerializerSettings settings = new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.All
                    };
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(configuration, Formatting.Indented, settings);

                    byte[] data = Encoding.UTF8.GetBytes(json);
                    fs.Write(data, 0, json.Length);
                    fs.Close();
                }
                catch
                {
                    Console.WriteLine("Unable to write MotionMap configuration!");
                }
            }

            // Refits the image after the window is shown or hidden; the resize handler ignores its
            // arguments.
            panelImageControl_Resize(null, null);
        }

        /// <summary>
        /// A direction change only needs a redraw.
        /// </summary>
        private void comboBoxDirection_SelectedIndexChanged(object sender, EventArgs e)
        {
            _sliderTransparency_ValueChanged(sender, e);
        }

        /// <summary>
        /// Picks the units label. Piping mode is always "in/sec RMS", matching its forced velocity
        /// type; otherwise index 0 (Displacement) gives "mils Pk" and any other index "in/sec Pk".
        /// </summary>
        private void SetUnits()
        {
            if (comboBoxSpectrumMode.SelectedIndex == 2)
            {
                _units = "in/sec RMS";
            }
            else
            {
                if (comboBoxMeasurementType.SelectedIndex == 0)     // displacement
                    _units = "mils Pk";
                else                                                // velocity
                    _units = "in/sec Pk";
            }
        }

        /// <summary>
        /// Units must change before the redraw so the colorbar label and tooltips use the new ones.
        /// </summary>
        private void comboBoxMeasurementType_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetUnits();
            _sliderTransparency_ValueChanged(sender, e);
        }

        /// <summary>
        /// InitializeComponent hooks these redraws to MouseCaptureChanged rather than
        /// CheckedChanged, so they run when mouse capture on the box changes. Fill Above is also
        /// wired to CheckedChanged through checkBox1_CheckedChanged.
        /// </summary>
        private void checkBoxFillAbove_MouseCaptureChanged(object sender, EventArgs e)
        {
            _sliderTransparency_ValueChanged(sender, e);
        }

        private void checkBoxFillBelow_MouseCaptureChanged(object sender, EventArgs e)
        {
            _sliderTransparency_ValueChanged(sender, e);
        }

        private void checkBoxBlur_MouseCaptureChanged(object sender, EventArgs e)
        {
            _sliderTransparency_ValueChanged(sender, e);
        }

        /// <summary>
        /// Saves the motion map as .cmm and its flow basis as .sfl, named after the recording, in
        /// the directory reported by the file access object; for example, run1.rec gives run1.cmm
        /// and run1.sfl. A message appears if either save fails, and the flow save is skipped once
        /// the map save has failed.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            if (_autoAssetAlarm == null)
                return;

            string divDir = _ifa.GetDivFilesDirectory();
            string filePath = Path.GetFileName(Path.ChangeExtension(_filename, ".cmm"));
            filePath = Path.Combine(divDir, filePath);
            string flowPath = Path.GetFileName(Path.ChangeExtension(_filename, ".sfl"));
            flowPath = Path.Combine(divDir, flowPath);

            if (_autoAssetAlarm.Map != null)
            {
                if (!_autoAssetAlarm.Map.SaveMap(filePath) || !_autoAssetAlarm.Map.SaveFlow(flowPath))
                {
                    MessageBox.Show("Unable to save the motion map and flow basis.");
                }
            }
        }

        /// <summary>
        /// CheckedChanged handler of Fill Above; it only redraws.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            _sliderTransparency_ValueChanged(sender, e);
        }

        /// <summary>
        /// Creates a new AutoAssetAlarm from frame 0's display bytes, the recording properties and
        /// the parameter boxes, and locks the low-limit and eigen boxes against further edits. A
        /// negative pass count becomes 0, which the label calls automatic. Parameter text that does
        /// not parse throws from Convert before the object is built.
        /// </summary>
        private void configureAutoAssetAlarm()
        {
            float minEigenValue = Convert.ToSingle(textBoxMinEigen.Text);
            float maxEigenRatio = Convert.ToSingle(textBoxMaxEigenRatio.Text);
            textBoxLowLimit.ReadOnly = true;
            textBoxMinEigen.ReadOnly = true;
            textBoxMaxEigenRatio.ReadOnly = true;
            int calculationCount = Convert.ToInt32(textBoxCalcPasses.Text) < 0 ? 0 : Convert.ToInt32(textBoxCalcPasses.Text);

            _autoAssetAlarm = new AutoAssetAlarm(_origDisplayBytes, _recProps, enObjectFindType.ClusterAndClassify, calculationCount, 0, minEigenValue, maxEigenRatio);
            _imgIdx = 0;
        }

        /// <summary>
        /// Runs automatic object finding on the alarm object, creating it if needed, and replaces
        /// the list with one entry per result that has a label. Each entry keeps the result as its
        /// segmentation and gets the center of its bounding box as an include point for later click
        /// refinement. Its ClassCount is how many results with that label have been seen so far, so
        /// labels Motor, Pump, Motor give counts 1, 1 and 2. The segmentation view is then redrawn.
        /// </summary>
        private void buttonFindObjects_Click(object sender, EventArgs e)
        {
            if (_autoAssetAlarm == null)
            {
                configureAutoAssetAlarm();
            }

            textBoxObjSegTime.Text = "Calculating...";
            Application.DoEvents();
            Stopwatch sw2 = Stopwatch.StartNew();
            List<SegmentationResult> oldPredictions = _autoAssetAlarm.FindObjectSegmentations(0.6f, 0.2f);

            List<string> compareLabels = new List<string>(); //only keeping labels for now

            // Clear the listview
            listViewObjects.Items.Clear();

            foreach (var prediction in oldPredictions)
            {
                if (!string.IsNullOrEmpty(prediction.Label))    // Filter out empty labels
                {
                    var newObj = new SegmentedUIObject
                    {
                        Segmentation = prediction
                    };

                    compareLabels.Add(prediction.Label);
                    newObj.ClassCount = (compareLabels.Where(x => x == prediction.Label)).Count();

                    if (prediction.BoundingBox != null)
                    {
                        var box = prediction.BoundingBox.Value;
                        // For example, a box at (10, 20) of size 30 by 40 has its center at (25,
                        // 40).
                        PointF center = new PointF(box.X + box.Width / 2f, box.Y + box.Height / 2f);
                        newObj.IncludePoints.Add(center);
                    }

                    var item = new ListViewItem(newObj.ToString());
                    item.Tag = newObj;
                    listViewObjects.Items.Add(item);
                }
            }

            sw2.Stop();
            long calcTime = sw2.ElapsedMilliseconds;
            textBoxObjSegTime.Text = calcTime.ToString() + " ms";

            DrawSegmentedObjects();
        }

        /// <summary>
        /// Redraws the plain frame with segmentation masks, but only while Edit is checked. With an
        /// object selected, only its mask is drawn, and the picture is left unchanged if that
        /// object has no mask yet. With no selection, every object that has a segmentation is drawn
        /// in its own style, each draw building on the previous image.
        /// </summary>
        public void DrawSegmentedObjects()
        {
            if (_autoAssetAlarm == null)
                return;

            if (!checkBoxObjEdit.Checked)
                return;

            Bitmap img = _autoAssetAlarm.Image;
            Bitmap newDispImage = new Bitmap(img).Clone(new Rectangle(0, 0, img.Width, img.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            if (listViewObjects.SelectedItems.Count > 0)
            {
                var currentObject = (SegmentedUIObject)listViewObjects.SelectedItems[0].Tag;
                if (currentObject.Segmentation == null || currentObject.Segmentation.Mask == null) return;

                newDispImage = _autoAssetAlarm.DrawSegmentation(newDispImage, currentObject.Segmentation.Mask, currentObject.Style);
            }
            else
            {
                // Draw all if no image is selected
                foreach (var item in listViewObjects.Items)
                {
                    if (item is ListViewItem listItem && listItem.Tag is SegmentedUIObject currentObject && currentObject.Segmentation != null)
                    {
                        newDispImage = _autoAssetAlarm.DrawSegmentation(newDispImage, currentObject.Segmentation.Mask, currentObject.Style);
                    }
                }
            }

            _playbackImage.Image = newDispImage;
        }

        /// <summary>
        /// Builds one ObjectAlarm per listed object that matches the editor's asset type, in list
        /// order, using the current measurement, direction, mode, filter, statistic and band
        /// settings. An object with an empty label gets an alarm set up by NewPipeAlarm, and only
        /// when the asset type is Pipe. A labeled object qualifies when its label equals the asset
        /// type name and gets an Alert and a Fault entry, with limits taken from the editor by
        /// measurement type and by whether the mode is Spectral. Returns an empty list when there
        /// is no map.
        /// </summary>
        public List<ObjectAlarm> GetSelectedAlarms()
        {
            var calculatedAlarms = new List<ObjectAlarm>();

            if (_autoAssetAlarm == null || _autoAssetAlarm.Map == null)
            {
                return calculatedAlarms;
            }

            // Get the measurement type and direction
            MeasurementType measType = (MeasurementType)comboBoxMeasurementType.SelectedIndex;
            DirectionType directionType = (DirectionType)comboBoxDirection.SelectedIndex;
            // The mode index is cast directly, so the enum order must match Overall, Waveform Pk,
            // Piping.
            enCalculationType calcType = (enCalculationType)comboBoxSpectrumMode.SelectedIndex;
            SpatialFilteringType spatialFilterType = checkBoxAlarmMedianFilter.Checked ? SpatialFilteringType.AlarmPeakProcedure : SpatialFilteringType.None;
            // Fixed bin shift passed to both alarm levels.
            int binShift = (int)(3);
            // Indexes 0 to 2 pick Maximum, StdDevAboveMean and Median; 3 or anything else,
            // including -1, gives InterQuartileRange.
            CompositeType compType = comboBoxAlarmStatistic.SelectedIndex == 0 ? CompositeType.Maximum :
                                   comboBoxAlarmStatistic.SelectedIndex == 1 ? CompositeType.StdDevAboveMean :
                                   comboBoxAlarmStatistic.SelectedIndex == 2 ? CompositeType.Median : CompositeType.InterQuartileRange;
            // Empty text gives 0 for the statistic parameter and -1 for the band edges, the same
            // value the band boxes start with.
            float statisticParam = textBoxStatisticParam.Text == "" ? 0 : Convert.ToSingle(textBoxStatisticParam.Text);
            float overallStart = textBoxOverallStart.Text == "" ? -1 : Convert.ToSingle(textBoxOverallStart.Text);
            float overallEnd = textBoxOverallEnd.Text == "" ? -1 : Convert.ToSingle(textBoxOverallEnd.Text);

            // Convert to bins
            int overallStartBin = _autoAssetAlarm.Map.FreqToBin(overallStart);
            int overallEndBin = _autoAssetAlarm.Map.FreqToBin(overallEnd);

            string units;
            // The asset type becomes a name that is compared with each object's label below;
            // unrecognized types become Unknown.
            switch(_alarmEditor.AssetType)
            {
                case enAssetType.Motor: units = "Motor"; break;
                case enAssetType.Pump: units = "Pump"; break;
                case enAssetType.Pipe: units = "Pipe"; break;
                default: units = "Unknown"; break;
            }


            // Loop through ListView items and create ObjectAlarm for each item
            foreach (ListViewItem item in listViewObjects.Items)
            {
                if (item.Tag is SegmentedUIObject uiObject && uiObject.Segmentation != null)
                {
                    // An unlabeled object's alarm takes the object's name, since there is no label
                    // to use.
                    if (uiObject.Segmentation.Label.Length == 0)
                    {
                        var alarm = new ObjectAlarm((int)uiObject.ID, uiObject.Name, uiObject.Segmentation);
                        if (units == "Pipe")
                        {
                            alarm.NewPipeAlarm();
                            calculatedAlarms.Add(alarm);
                        }
                    }
                    else
                    {
                        if (units == uiObject.Segmentation.Label)
                        {
                            var alarm = new ObjectAlarm((int)uiObject.ID, uiObject.Segmentation.Label, uiObject.Segmentation);
                            float alert;
                            if (measType == MeasurementType.Displacement)
                            {
                                if (calcType == enCalculationType.Spectral)
                                {
                                    alert = _alarmEditor.SpecDispAlert;
                                }
                                else
                                {
                                    alert = _alarmEditor.WfrmDispAlert;
                                }
                            }
                            else
                            {
                                if (calcType == enCalculationType.Spectral)
                                {
                                    alert = _alarmEditor.SpecVelAlert;
                                }
                                else
                                {
                                    alert = _alarmEditor.WfrmVelAlert;
                                }
                            }
                            // The Alert uses the limit chosen above; the Fault below repeats the
                            // same settings with its own limit.
                            alarm.NewAlarm(AlarmType.Alert, measType, directionType, calcType, alert, spatialFilterType, binShift, compType, statisticParam, overallStartBin, overallEndBin);
                            float fault;
                            if (measType == MeasurementType.Displacement)
                            {
                                if (calcType == enCalculationType.Spectral)
                                {
                                    fault = _alarmEditor.SpecDispFault;
                                }
                                else
                                {
                                    fault = _alarmEditor.WfrmDispFault;
                                }
                            }
                            else
                            {
                                if (calcType == enCalculationType.Spectral)
                                {
                                    fault = _alarmEditor.SpecVelFault;
                                }
                                else
                                {
                                    fault = _alarmEditor.WfrmVelFault;
                                }
                            }
                            alarm.NewAlarm(AlarmType.Fault, measType, directionType, calcType, fault, spatialFilterType, binShift, compType, statisticParam, overallStartBin, overallEndBin);
                            calculatedAlarms.Add(alarm);
                        }
                    }
                }
            }
            return calculatedAlarms;
        }

        /// <summary>
        /// Rebuilds the alarm list from the current settings and shows the result for the selected
        /// object.
        /// </summary>
        private void buttonCalculateAlarms_Click(object sender, EventArgs e)
        {
            // Must have already been loaded and calculated to use button press
            if (_autoAssetAlarm == null || _autoAssetAlarm.Map == null)
            {
                return;
            }

            _objectAlarms = GetSelectedAlarms();
            DisplayAlarmResults();
        }

        /// <summary>
        /// Needs a selected list item. List items and alarms are walked together, and the alarm
        /// index j advances only when an item's text starts with alarm j's name, so _objectAlarms
        /// must be in list order, as GetSelectedAlarms builds it. When the selected item matches,
        /// its alarm is calculated, the statistic and threshold are shown with an A or F suffix,
        /// its values are plotted on the Plot tab, and only its mask is drawn, in green, yellow or
        /// red. If the selection matches no alarm or its result type is None, the text is cleared
        /// and every alarm is calculated and drawn in its color instead, skipping results of any
        /// other type.
        /// </summary>
        private void DisplayAlarmResults()
        {
            if (_autoAssetAlarm == null || _autoAssetAlarm.Map == null)
            {
                return;
            }

            // Get the selected object if any
            var selectedItems = listViewObjects.SelectedItems;
            int selIndex = selectedItems.Count > 0 ? selectedItems[0].Index : -1;

            // Require a selected item to be selected
            if (selIndex < 0) return;

            Bitmap img = _autoAssetAlarm.Image;
            Bitmap newDispImage = new Bitmap(img).Clone(new Rectangle(0, 0, img.Width, img.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            SegmentationStyle newStyle = new SegmentationStyle();
            (AlarmType Type, float Value, AlarmMeasurement Settings) calculationResult = (AlarmType.None, 0, null);
            // i and j are declared outside the loop because the code after it uses where the walk
            // stopped.
            int i = 0, j = 0;

            for (i = 0; i < listViewObjects.Items.Count && j < _objectAlarms.Count; i++)
            {
                var currentObject = listViewObjects.Items[i].Tag;
                if (currentObject is SegmentedUIObject currentSegmentedObject
                    && currentSegmentedObject.Segmentation != null
                    && currentObject.ToString().StartsWith(_objectAlarms[j].Name))
                {
                    if (i == selIndex)
                    {
                        // Calculate the alarms and downstream items for specific item
                        calculationResult = _objectAlarms[j].CalculateAlarm(_autoAssetAlarm.Map);

                        if (calculationResult.Type == AlarmType.LocalizedObject)
                        {
                            // Emgu's Bgr takes blue, green, red, so (0, 255, 0) is green, (0, 255,
                            // 255) yellow and (0, 0, 255) red.
                            newStyle.Color = new Emgu.CV.Structure.Bgr(0, 255, 0);
                            textBoxCalculatedStatistic.Text = $"{calculationResult.Value:n3} / {calculationResult.Settings.Threshold:n3}\r\n";
                        }
                        else if (calculationResult.Type == AlarmType.Alert)
                        {
                            newStyle.Color = new Emgu.CV.Structure.Bgr(0, 255, 255);
                            textBoxCalculatedStatistic.Text = $"{calculationResult.Value:n3} / {calculationResult.Settings.Threshold:n3} A\r\n";
                        }
                        else if (calculationResult.Type == AlarmType.Fault)
                        {
                            newStyle.Color = new Emgu.CV.Structure.Bgr(0, 0, 255);
                            textBoxCalculatedStatistic.Text = $"{calculationResult.Value:n3} / {calculationResult.Settings.Threshold:n3} F\r\n";
                        }
                        // Stops with i on the selected item and j on its alarm.
                        break;
                    }
                    j++;
                }
            }

            // Clear previous data
            chartAlarmData.Series["MeasurementData"].Points.Clear();
            chartAlarmData.Series["StatisticValue"].Points.Clear();
            chartAlarmData.Series["Threshold"].Points.Clear();

            if (i >= listViewObjects.Items.Count || j >= _objectAlarms.Count || calculationResult.Type == AlarmType.None)
            {
                // Clear if the selected index is not valid in the processed results
                textBoxCalculatedStatistic.Text = "";
            }
            else
            {
                // Per-ROI values for the selected alarm's settings inside its mask. A null or
                // empty result skips the plot, but the mask is still drawn.
                float[] objectData = _autoAssetAlarm.CalculateObjectData(calculationResult.Settings, _objectAlarms[j].Prediction.Mask);
                if (objectData != null && objectData.Length != 0)
                {
                    // Set up plot for the individual result
                    chartAlarmData.ChartAreas[0].AxisY.Title = "Amplitude (" + _units + ")";
                    chartAlarmData.ChartAreas[0].AxisY.TitleFont = new System.Drawing.Font("Arial", 12, System.Drawing.FontStyle.Bold);

                    // Plot threshold
                    float threshLevel = calculationResult.Settings.Threshold;
                    chartAlarmData.Series["Threshold"].Points.AddXY(0, threshLevel);
                    // The threshold and statistic lines run from 0 to one past the number of
                    // values.
                    chartAlarmData.Series["Threshold"].Points.AddXY(objectData.Length + 1, threshLevel);
                    // Every settings type other than Alert draws the threshold in red.
                    if (calculationResult.Settings.Alarm == AlarmType.Alert) { chartAlarmData.Series["Threshold"].Color = Color.Yellow; }
                    else { chartAlarmData.Series["Threshold"].Color = Color.Red; }

                    // Plot statistic
                    float statisticValue = calculationResult.Value;
                    chartAlarmData.Series["StatisticValue"].Points.AddXY(0, statisticValue);
                    chartAlarmData.Series["StatisticValue"].Points.AddXY(objectData.Length + 1, statisticValue);

                    // X values are just ROI indices from 0 to objectData.Count
                    chartAlarmData.ChartAreas[0].AxisX.Minimum = 0;
                    chartAlarmData.ChartAreas[0].AxisX.Maximum = (double)objectData.Length;

                    // Render actual spectral strength of each ROI
                    for (int ii = 0; ii < objectData.Length; ii++)
                    {
                        // Only Y values are given; the Export button writes these same values out,
                        // one per line.
                        chartAlarmData.Series["MeasurementData"].Points.Add(new double[] { objectData[ii] });
                    }
                    // Aims for about ten labeled intervals and never goes below 1; for example, 45
                    // values give an interval of 4.5.
                    chartAlarmData.ChartAreas[0].AxisX.Interval = Math.Max(1d, objectData.Length / 10d);
                }

                newDispImage = _autoAssetAlarm.DrawSegmentation(newDispImage, _objectAlarms[j].Prediction.Mask, newStyle);
                _playbackImage.Image = newDispImage;
                // Returns so the all-alarms drawing below does not replace the single-object view.
                return;
            }

            for (int jj = 0; jj < _objectAlarms.Count; jj++)
            {
                (AlarmType Type, float Value, AlarmMeasurement Settings) alarmResult = _objectAlarms[jj].CalculateAlarm(_autoAssetAlarm.Map);

                if (alarmResult.Type == AlarmType.Fault) newStyle.Color = new Emgu.CV.Structure.Bgr(0, 0, 255);
                else if (alarmResult.Type == AlarmType.Alert) newStyle.Color = new Emgu.CV.Structure.Bgr(0, 255, 255);
                else if (alarmResult.Type == AlarmType.LocalizedObject) newStyle.Color = new Emgu.CV.Structure.Bgr(0, 255, 0);
                else continue;

                newDispImage = _autoAssetAlarm.DrawSegmentation(newDispImage, _objectAlarms[jj].Prediction.Mask, newStyle);
            }
            _playbackImage.Image = newDispImage;
        }

        /// <summary>
        /// Resets the band start to 0 when its text does not parse, for example while the box is
        /// empty or holds only "-", then redraws. Setting the text raises this handler again, and
        /// "0" parses, so that second run just redraws.
        /// </summary>
        private void textBoxOverallStart_TextChanged(object sender, EventArgs e)
        {
            try
            {
                Convert.ToSingle(textBoxOverallStart.Text);
            }
            catch
            {
                textBoxOverallStart.Text = "0";
            }
            _sliderTransparency_ValueChanged(sender, e);
        }

        /// <summary>
        /// Same rule as the band start, for the band end.
        /// </summary>
        private void textBoxOverallEnd_TextChanged(object sender, EventArgs e)
        {
            try
            {
                Convert.ToSingle(textBoxOverallEnd.Text);
            }
            catch
            {
                textBoxOverallEnd.Text = "0";
            }
            _sliderTransparency_ValueChanged(sender, e);
        }

        /// <summary>
        /// Writes the plotted per-ROI values to a CSV file the user chooses, one value per line
        /// with no header, and refuses when the chart has no points. Write errors are shown in a
        /// message box.
        /// </summary>
        private void buttonExportAlarms_Click(object sender, EventArgs e)
        {
            if (chartAlarmData.Series["MeasurementData"].Points.Count == 0)
            {
                MessageBox.Show("No alarm data to export.", "Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*",
                Title = "Save Alarm Results"
            };
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                string filePath = saveFileDialog.FileName;
                try
                {
                    using (StreamWriter sw = new StreamWriter(filePath))
                    {
                        for (int i = 0; i < chartAlarmData.Series["MeasurementData"].Points.Count; i++)
                        {
                            var point = chartAlarmData.Series["MeasurementData"].Points[i];
                            sw.WriteLine($"{point.YValues[0]}");
                        }
                    }
                    MessageBox.Show("Alarm results exported successfully.", "Export Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error exporting alarm results: " + ex.Message, "Export Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Sets the inclusion mask used by the map, the pixel measurements and the spectrum. It is
        /// the selected object's segmentation mask, or an all-ones mask the size of the recording
        /// when nothing is selected or the object has no segmentation yet. The mask only changes,
        /// and the overlay and spectrum only refresh, when a map exists. The segmentation view is
        /// redrawn in every case, which only has an effect in Edit mode.
        /// </summary>
        private void listViewObjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_autoAssetAlarm != null && _autoAssetAlarm.Map != null)
            {
                var selectedItems = listViewObjects.SelectedItems;
                int selIndex = selectedItems.Count > 0 ? selectedItems[0].Index : -1;

                if (selIndex >= 0)
                {

                    ListViewItem selectedItem = listViewObjects.Items[selIndex];
                    var currentObject = selectedItem.Tag as SegmentedUIObject;
                    if (currentObject.Segmentation == null)
                    {
                        _inclusionImage = new Mat((int)_recProps.Height, (int)_recProps.Width, DepthType.Cv8U, 1);
                        _inclusionImage.SetTo(new MCvScalar(1));
                    }
                    else
                    {
                        Mat inclusionMask = SegmentationPredictor.BitmapToMatMask(currentObject.Segmentation.Mask);
                        _inclusionImage = inclusionMask;
                        SegmentationStyle newStyle = currentObject.Style;
                        // The swatch shows the object's style color, read back from its Bgr
                        // channels.
                        textBoxColor.BackColor = Color.FromArgb((int)newStyle.Color.Red, (int)newStyle.Color.Green, (int)newStyle.Color.Blue);
                    }
                }
                else
                {
                    _inclusionImage = new Mat((int)_recProps.Height, (int)_recProps.Width, DepthType.Cv8U, 1);
                    _inclusionImage.SetTo(new MCvScalar(1));
                }

                _sliderTransparency_ValueChanged(sender, e);
                updateSpectrumPlot();
            }

            DrawSegmentedObjects();
        }

        /// <summary>
        /// Adds an empty object named New Object and makes it the only selection. This raises
        /// SelectedIndexChanged, which resets the inclusion mask to the full frame when a map
        /// exists.
        /// </summary>
        private void buttonAddObject_Click(object sender, EventArgs e)
        {
            var item = new ListViewItem("New Object");

            var segmentedUIObject = new SegmentedUIObject();

            item.Tag = segmentedUIObject;

            listViewObjects.Items.Add(item);

            // Focuses the list so the new selection is highlighted.
            listViewObjects.Select();
            foreach (ListViewItem eachItem in listViewObjects.Items)
            {
                eachItem.Selected = false;
            }
            listViewObjects.Items[listViewObjects.Items.Count - 1].Selected = true;
        }

        /// <summary>
        /// Removes the selected object; its segmentation is no longer loaded by the next map
        /// calculation or included in the alarm list.
        /// </summary>
        private void buttonRemoveObject_Click(object sender, EventArgs e)
        {
            if (listViewObjects.SelectedItems.Count > 0)
            {
                int selObject = listViewObjects.SelectedItems[0].Index;// Get the selected ListViewItem
                listViewObjects.Items.RemoveAt(selObject);// Remove the selected item from the ListView
            }
            DrawSegmentedObjects();
        }

        /// <summary>
        /// A null label means the edit was cancelled. Empty labels are ignored, so the list text
        /// only changes to a non-empty name.
        /// </summary>
        private void listViewObjects_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (listViewObjects.SelectedItems.Count > 0)
            {
                if (e.Label != null && e.Label.Length > 0)
                {
                    int selObject = listViewObjects.SelectedItems[0].Index; // Get the selected ListViewItem
                    ListViewItem selectedItem = listViewObjects.SelectedItems[0];
                    var currentObject = (SegmentedUIObject)selectedItem.Tag;
                    selectedItem.Text = e.Label; // label displayed back on the list
                }
            }
        }

        /// <summary>
        /// Opens the color dialog and applies its color to the swatch and, when an object is
        /// selected, to that object's style, converting to Emgu's blue, green, red channel order.
        /// </summary>
        private void textBoxColor_Click(object sender, EventArgs e)
        {
            colorDialogSegment.ShowDialog();
            textBoxColor.BackColor = colorDialogSegment.Color;

            if (listViewObjects.SelectedItems.Count > 0)
            {
                int selObject = listViewObjects.SelectedItems[0].Index; // Get the selected ListViewItem
                ListViewItem selectedItem = listViewObjects.SelectedItems[0];
                var currentObject = (SegmentedUIObject)selectedItem.Tag;
                currentObject.Style.Color = new Emgu.CV.Structure.Bgr(textBoxColor.BackColor.B, textBoxColor.BackColor.G, textBoxColor.BackColor.R);
            }

            DrawSegmentedObjects();
        }

        /// <summary>
        /// Switches the picture between the two views: leaving Edit shows the motion map overlay,
        /// and entering it shows the segmentation masks.
        /// </summary>
        private void checkBoxObjEdit_MouseCaptureChanged(object sender, EventArgs e)
        {
            if (checkBoxObjEdit.Checked == false)
                DrawMotionMap();
            else
                DrawSegmentedObjects();
        }

        /// <summary>
        /// Disposes the designer component container, which also owns the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Builds the left input panel and the right tab controls, and sets
        /// default texts: -1 for both band edges, 0 calculation passes, 0.0025 for the minimum
        /// eigen value and 25 for the eigen ratio. It wires control events to the handlers above.
        /// Blur, Fill Above and 2D Median start checked, and the window's VisibleChanged event
        /// loads or saves the JSON settings.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            splitContainer = new System.Windows.Forms.SplitContainer();
            panelInputs = new System.Windows.Forms.Panel();
            textBoxMinEigen = new System.Windows.Forms.TextBox();
            textBoxMaxEigenRatio = new System.Windows.Forms.TextBox();
            label13 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            checkBoxObjEdit = new System.Windows.Forms.CheckBox();
            textBoxColor = new System.Windows.Forms.TextBox();
            buttonRemoveObject = new System.Windows.Forms.Button();
            buttonAddObject = new System.Windows.Forms.Button();
            listViewObjects = new System.Windows.Forms.ListView();
            buttonExportAlarms = new System.Windows.Forms.Button();
            label26 = new System.Windows.Forms.Label();
            label25 = new System.Windows.Forms.Label();
            textBoxResolution = new System.Windows.Forms.TextBox();
            textBoxLowLimit = new System.Windows.Forms.TextBox();
            textBoxCalculatedStatistic = new System.Windows.Forms.TextBox();
            label24 = new System.Windows.Forms.Label();
            checkBoxAlarmMedianFilter = new System.Windows.Forms.CheckBox();
            buttonCalculateAlarms = new System.Windows.Forms.Button();
            textBoxStatisticParam = new System.Windows.Forms.TextBox();
            label23 = new System.Windows.Forms.Label();
            comboBoxAlarmStatistic = new System.Windows.Forms.ComboBox();
            label22 = new System.Windows.Forms.Label();
            panel7 = new System.Windows.Forms.Panel();
            label21 = new System.Windows.Forms.Label();
            textBoxCalcPasses = new System.Windows.Forms.TextBox();
            label18 = new System.Windows.Forms.Label();
            textBoxOverallEnd = new System.Windows.Forms.TextBox();
            label16 = new System.Windows.Forms.Label();
            textBoxOverallStart = new System.Windows.Forms.TextBox();
            label14 = new System.Windows.Forms.Label();
            panel4 = new System.Windows.Forms.Panel();
            label11 = new System.Windows.Forms.Label();
            textBoxCmapTime = new System.Windows.Forms.TextBox();
            label10 = new System.Windows.Forms.Label();
            buttonFindObjects = new System.Windows.Forms.Button();
            textBoxObjSegTime = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            panel2 = new System.Windows.Forms.Panel();
            label2 = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            label1 = new System.Windows.Forms.Label();
            checkBoxFillAbove = new System.Windows.Forms.CheckBox();
            buttonSave = new System.Windows.Forms.Button();
            checkBoxFillBelow = new System.Windows.Forms.CheckBox();
            label20 = new System.Windows.Forms.Label();
            panelGammaSlider = new System.Windows.Forms.Panel();
            comboBoxDirection = new System.Windows.Forms.ComboBox();
            label17 = new System.Windows.Forms.Label();
            label9 = new System.Windows.Forms.Label();
            panelLimitLowSlider = new System.Windows.Forms.Panel();
            label8 = new System.Windows.Forms.Label();
            label7 = new System.Windows.Forms.Label();
            panelTransSlider = new System.Windows.Forms.Panel();
            panelLimitSlider = new System.Windows.Forms.Panel();
            comboBoxSpectrumMode = new System.Windows.Forms.ComboBox();
            label5 = new System.Windows.Forms.Label();
            comboBoxMeasurementType = new System.Windows.Forms.ComboBox();
            checkBoxBlur = new System.Windows.Forms.CheckBox();
            label12 = new System.Windows.Forms.Label();
            buttonRecalculate = new System.Windows.Forms.Button();
            panelInputLabel = new System.Windows.Forms.Panel();
            label4 = new System.Windows.Forms.Label();
            tabControlBottom = new System.Windows.Forms.TabControl();
            tabPageAlarmEditor = new System.Windows.Forms.TabPage();
            panelAlarmEditor = new System.Windows.Forms.Panel();
            panel6 = new System.Windows.Forms.Panel();
            tabPageSpectrum = new System.Windows.Forms.TabPage();
            panelSpectrumPlot = new System.Windows.Forms.Panel();
            tabControlImage = new System.Windows.Forms.TabControl();
            tabPage1 = new System.Windows.Forms.TabPage();
            panelImageControl = new System.Windows.Forms.Panel();
            panel3 = new System.Windows.Forms.Panel();
            tabPage2 = new System.Windows.Forms.TabPage();
            chartAlarmData = new System.Windows.Forms.DataVisualization.Charting.Chart();
            toolTip = new System.Windows.Forms.ToolTip(components);
            colorDialogSegment = new System.Windows.Forms.ColorDialog();
            ((System.ComponentModel.ISupportInitialize)splitContainer).BeginInit();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            panelInputs.SuspendLayout();
            panel7.SuspendLayout();
            panel4.SuspendLayout();
            panel2.SuspendLayout();
            panel1.SuspendLayout();
            panelInputLabel.SuspendLayout();
            tabControlBottom.SuspendLayout();
            tabPageAlarmEditor.SuspendLayout();
            panelAlarmEditor.SuspendLayout();
            tabPageSpectrum.SuspendLayout();
            tabControlImage.SuspendLayout();
            tabPage1.SuspendLayout();
            panelImageControl.SuspendLayout();
            tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)chartAlarmData).BeginInit();
            SuspendLayout();
            // 
            // splitContainer
            // 
            splitContainer.BackColor = System.Drawing.SystemColors.ActiveBorder;
            splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            splitContainer.Location = new System.Drawing.Point(0, 0);
            splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            splitContainer.Panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            splitContainer.Panel1.Controls.Add(panelInputs);
            // 
            // splitContainer.Panel2
            // 
            splitContainer.Panel2.BackColor = System.Drawing.SystemColors.ControlLightLight;
            splitContainer.Panel2.Controls.Add(tabControlBottom);
            splitContainer.Panel2.Controls.Add(tabControlImage);
            splitContainer.Size = new System.Drawing.Size(1026, 859);
            splitContainer.SplitterDistance = 230;
            splitContainer.TabIndex = 0;
            // 
            // panelInputs
            // 
            panelInputs.BackColor = System.Drawing.SystemColors.ControlLightLight;
            panelInputs.Controls.Add(textBoxMinEigen);
            panelInputs.Controls.Add(textBoxMaxEigenRatio);
            panelInputs.Controls.Add(label13);
            panelInputs.Controls.Add(label6);
            panelInputs.Controls.Add(checkBoxObjEdit);
            panelInputs.Controls.Add(textBoxColor);
            panelInputs.Controls.Add(buttonRemoveObject);
            panelInputs.Controls.Add(buttonAddObject);
            panelInputs.Controls.Add(listViewObjects);
            panelInputs.Controls.Add(buttonExportAlarms);
            panelInputs.Controls.Add(label26);
            panelInputs.Controls.Add(label25);
            panelInputs.Controls.Add(textBoxResolution);
            panelInputs.Controls.Add(textBoxLowLimit);
            panelInputs.Controls.Add(textBoxCalculatedStatistic);
            panelInputs.Controls.Add(label24);
            panelInputs.Controls.Add(checkBoxAlarmMedianFilter);
            panelInputs.Controls.Add(buttonCalculateAlarms);
            panelInputs.Controls.Add(textBoxStatisticParam);
            panelInputs.Controls.Add(label23);
            panelInputs.Controls.Add(comboBoxAlarmStatistic);
            panelInputs.Controls.Add(label22);
            panelInputs.Controls.Add(panel7);
            panelInputs.Controls.Add(textBoxCalcPasses);
            panelInputs.Controls.Add(label18);
            panelInputs.Controls.Add(textBoxOverallEnd);
            panelInputs.Controls.Add(label16);
            panelInputs.Controls.Add(textBoxOverallStart);
            panelInputs.Controls.Add(label14);
            panelInputs.Controls.Add(panel4);
            panelInputs.Controls.Add(textBoxCmapTime);
            panelInputs.Controls.Add(label10);
            panelInputs.Controls.Add(buttonFindObjects);
            panelInputs.Controls.Add(textBoxObjSegTime);
            panelInputs.Controls.Add(label3);
            panelInputs.Controls.Add(panel2);
            panelInputs.Controls.Add(panel1);
            panelInputs.Controls.Add(checkBoxFillAbove);
            panelInputs.Controls.Add(buttonSave);
            panelInputs.Controls.Add(checkBoxFillBelow);
            panelInputs.Controls.Add(label20);
            panelInputs.Controls.Add(panelGammaSlider);
            panelInputs.Controls.Add(comboBoxDirection);
            panelInputs.Controls.Add(label17);
            panelInputs.Controls.Add(label9);
            panelInputs.Controls.Add(panelLimitLowSlider);
            panelInputs.Controls.Add(label8);
            panelInputs.Controls.Add(label7);
            panelInputs.Controls.Add(panelTransSlider);
            panelInputs.Controls.Add(panelLimitSlider);
            panelInputs.Controls.Add(comboBoxSpectrumMode);
            panelInputs.Controls.Add(label5);
            panelInputs.Controls.Add(comboBoxMeasurementType);
            panelInputs.Controls.Add(checkBoxBlur);
            panelInputs.Controls.Add(label12);
            panelInputs.Controls.Add(buttonRecalculate);
            panelInputs.Controls.Add(panelInputLabel);
            panelInputs.Location = new System.Drawing.Point(0, 0);
            panelInputs.Name = "panelInputs";
            panelInputs.Size = new System.Drawing.Size(228, 921);
            panelInputs.TabIndex = 3;
            // 
            // textBoxMinEigen
            // 
            textBoxMinEigen.Location = new System.Drawing.Point(127, 705);
            textBoxMinEigen.Name = "textBoxMinEigen";
            textBoxMinEigen.Size = new System.Drawing.Size(85, 20);
            textBoxMinEigen.TabIndex = 244;
            textBoxMinEigen.Text = "0.0025";
            textBoxMinEigen.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxMaxEigenRatio
            // 
            textBoxMaxEigenRatio.Location = new System.Drawing.Point(128, 731);
            textBoxMaxEigenRatio.Name = "textBoxMaxEigenRatio";
            textBoxMaxEigenRatio.Size = new System.Drawing.Size(85, 20);
            textBoxMaxEigenRatio.TabIndex = 243;
            textBoxMaxEigenRatio.Text = "25";
            textBoxMaxEigenRatio.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Location = new System.Drawing.Point(5, 738);
            label13.Name = "label13";
            label13.Size = new System.Drawing.Size(91, 13);
            label13.TabIndex = 242;
            label13.Text = "Max. Eigen Ratio:";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(5, 714);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(90, 13);
            label6.TabIndex = 241;
            label6.Text = "Min. Eigen Value:";
            // 
            // checkBoxObjEdit
            // 
            checkBoxObjEdit.AutoSize = true;
            checkBoxObjEdit.Location = new System.Drawing.Point(101, 179);
            checkBoxObjEdit.Name = "checkBoxObjEdit";
            checkBoxObjEdit.Size = new System.Drawing.Size(44, 17);
            checkBoxObjEdit.TabIndex = 240;
            checkBoxObjEdit.Text = "Edit";
            checkBoxObjEdit.UseVisualStyleBackColor = true;
            checkBoxObjEdit.MouseCaptureChanged += new System.EventHandler(checkBoxObjEdit_MouseCaptureChanged);
            // 
            // textBoxColor
            // 
            textBoxColor.Location = new System.Drawing.Point(151, 177);
            textBoxColor.Name = "textBoxColor";
            textBoxColor.ReadOnly = true;
            textBoxColor.Size = new System.Drawing.Size(23, 20);
            textBoxColor.TabIndex = 239;
            textBoxColor.Click += new System.EventHandler(textBoxColor_Click);
            // 
            // buttonRemoveObject
            // 
            buttonRemoveObject.Location = new System.Drawing.Point(201, 175);
            buttonRemoveObject.Name = "buttonRemoveObject";
            buttonRemoveObject.Size = new System.Drawing.Size(19, 22);
            buttonRemoveObject.TabIndex = 238;
            buttonRemoveObject.Text = "-";
            buttonRemoveObject.UseVisualStyleBackColor = true;
            buttonRemoveObject.Click += new System.EventHandler(buttonRemoveObject_Click);
            // 
            // buttonAddObject
            // 
            buttonAddObject.Location = new System.Drawing.Point(176, 175);
            buttonAddObject.Name = "buttonAddObject";
            buttonAddObject.Size = new System.Drawing.Size(19, 22);
            buttonAddObject.TabIndex = 237;
            buttonAddObject.Text = "+";
            buttonAddObject.UseVisualStyleBackColor = true;
            buttonAddObject.Click += new System.EventHandler(buttonAddObject_Click);
            // 
            // listViewObjects
            // 
            listViewObjects.HideSelection = false;
            listViewObjects.LabelEdit = true;
            listViewObjects.Location = new System.Drawing.Point(6, 203);
            listViewObjects.MultiSelect = false;
            listViewObjects.Name = "listViewObjects";
            listViewObjects.Size = new System.Drawing.Size(216, 64);
            listViewObjects.TabIndex = 235;
            listViewObjects.UseCompatibleStateImageBehavior = false;
            listViewObjects.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(listViewObjects_AfterLabelEdit);
            listViewObjects.SelectedIndexChanged += new System.EventHandler(listViewObjects_SelectedIndexChanged);
            // 
            // buttonExportAlarms
            // 
            buttonExportAlarms.Location = new System.Drawing.Point(3, 582);
            buttonExportAlarms.Name = "buttonExportAlarms";
            buttonExportAlarms.Size = new System.Drawing.Size(66, 22);
            buttonExportAlarms.TabIndex = 234;
            buttonExportAlarms.Text = "Export";
            buttonExportAlarms.UseVisualStyleBackColor = true;
            buttonExportAlarms.Click += new System.EventHandler(buttonExportAlarms_Click);
            // 
            // label26
            // 
            label26.AutoSize = true;
            label26.Location = new System.Drawing.Point(121, 812);
            label26.Name = "label26";
            label26.Size = new System.Drawing.Size(54, 13);
            label26.TabIndex = 233;
            label26.Text = "Res. (Hz);";
            // 
            // label25
            // 
            label25.AutoSize = true;
            label25.Location = new System.Drawing.Point(3, 812);
            label25.Name = "label25";
            label25.Size = new System.Drawing.Size(76, 13);
            label25.TabIndex = 232;
            label25.Text = "Low Limit (Hz):";
            // 
            // textBoxResolution
            // 
            textBoxResolution.Location = new System.Drawing.Point(176, 809);
            textBoxResolution.Name = "textBoxResolution";
            textBoxResolution.ReadOnly = true;
            textBoxResolution.Size = new System.Drawing.Size(37, 20);
            textBoxResolution.TabIndex = 231;
            textBoxResolution.Text = "0";
            textBoxResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxLowLimit
            // 
            textBoxLowLimit.Location = new System.Drawing.Point(81, 809);
            textBoxLowLimit.Name = "textBoxLowLimit";
            textBoxLowLimit.Size = new System.Drawing.Size(38, 20);
            textBoxLowLimit.TabIndex = 230;
            textBoxLowLimit.Text = "1";
            textBoxLowLimit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxCalculatedStatistic
            // 
            textBoxCalculatedStatistic.Location = new System.Drawing.Point(129, 659);
            textBoxCalculatedStatistic.Name = "textBoxCalculatedStatistic";
            textBoxCalculatedStatistic.ReadOnly = true;
            textBoxCalculatedStatistic.Size = new System.Drawing.Size(85, 20);
            textBoxCalculatedStatistic.TabIndex = 229;
            textBoxCalculatedStatistic.Text = "0";
            textBoxCalculatedStatistic.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label24
            // 
            label24.AutoSize = true;
            label24.Location = new System.Drawing.Point(3, 662);
            label24.Name = "label24";
            label24.Size = new System.Drawing.Size(100, 13);
            label24.TabIndex = 228;
            label24.Text = "Calculated Statistic:";
            // 
            // checkBoxAlarmMedianFilter
            // 
            checkBoxAlarmMedianFilter.AutoSize = true;
            checkBoxAlarmMedianFilter.Checked = true;
            checkBoxAlarmMedianFilter.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxAlarmMedianFilter.Location = new System.Drawing.Point(75, 587);
            checkBoxAlarmMedianFilter.Name = "checkBoxAlarmMedianFilter";
            checkBoxAlarmMedianFilter.Size = new System.Drawing.Size(78, 17);
            checkBoxAlarmMedianFilter.TabIndex = 227;
            checkBoxAlarmMedianFilter.Text = "2D Median";
            checkBoxAlarmMedianFilter.UseVisualStyleBackColor = true;
            // 
            // buttonCalculateAlarms
            // 
            buttonCalculateAlarms.Location = new System.Drawing.Point(156, 582);
            buttonCalculateAlarms.Name = "buttonCalculateAlarms";
            buttonCalculateAlarms.Size = new System.Drawing.Size(66, 22);
            buttonCalculateAlarms.TabIndex = 226;
            buttonCalculateAlarms.Text = "Calculate";
            buttonCalculateAlarms.UseVisualStyleBackColor = true;
            buttonCalculateAlarms.Click += new System.EventHandler(buttonCalculateAlarms_Click);
            // 
            // textBoxStatisticParam
            // 
            textBoxStatisticParam.Location = new System.Drawing.Point(128, 637);
            textBoxStatisticParam.Name = "textBoxStatisticParam";
            textBoxStatisticParam.Size = new System.Drawing.Size(85, 20);
            textBoxStatisticParam.TabIndex = 225;
            textBoxStatisticParam.Text = "0";
            textBoxStatisticParam.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label23
            // 
            label23.AutoSize = true;
            label23.Location = new System.Drawing.Point(3, 640);
            label23.Name = "label23";
            label23.Size = new System.Drawing.Size(98, 13);
            label23.TabIndex = 224;
            label23.Text = "Statistic Parameter:";
            // 
            // comboBoxAlarmStatistic
            // 
            comboBoxAlarmStatistic.FormattingEnabled = true;
            comboBoxAlarmStatistic.Items.AddRange(new object[] { "Maximum", "StdDevAboveMean", "Median", "InterQuartileRange" });
            comboBoxAlarmStatistic.Location = new System.Drawing.Point(129, 610);
            comboBoxAlarmStatistic.Name = "comboBoxAlarmStatistic";
            comboBoxAlarmStatistic.Size = new System.Drawing.Size(86, 21);
            comboBoxAlarmStatistic.TabIndex = 223;
            // 
            // label22
            // 
            label22.AutoSize = true;
            label22.Location = new System.Drawing.Point(3, 609);
            label22.Name = "label22";
            label22.Size = new System.Drawing.Size(74, 13);
            label22.TabIndex = 222;
            label22.Text = "Statistic Type:";
            // 
            // panel7
            // 
            panel7.BackColor = System.Drawing.SystemColors.ControlLight;
            panel7.Controls.Add(label21);
            panel7.Location = new System.Drawing.Point(0, 549);
            panel7.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            panel7.Name = "panel7";
            panel7.Size = new System.Drawing.Size(228, 25);
            panel7.TabIndex = 221;
            // 
            // label21
            // 
            label21.AutoSize = true;
            label21.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            label21.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            label21.Location = new System.Drawing.Point(5, 5);
            label21.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label21.Name = "label21";
            label21.Size = new System.Drawing.Size(206, 20);
            label21.TabIndex = 57;
            label21.Text = "Automatic Alarm Algorithm";
            // 
            // textBoxCalcPasses
            // 
            textBoxCalcPasses.Location = new System.Drawing.Point(127, 835);
            textBoxCalcPasses.Name = "textBoxCalcPasses";
            textBoxCalcPasses.Size = new System.Drawing.Size(85, 20);
            textBoxCalcPasses.TabIndex = 220;
            textBoxCalcPasses.Text = "0";
            textBoxCalcPasses.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label18
            // 
            label18.AutoSize = true;
            label18.Location = new System.Drawing.Point(3, 838);
            label18.Name = "label18";
            label18.Size = new System.Drawing.Size(107, 13);
            label18.TabIndex = 219;
            label18.Text = "Calc Passes (0 auto):";
            // 
            // textBoxOverallEnd
            // 
            textBoxOverallEnd.Location = new System.Drawing.Point(127, 783);
            textBoxOverallEnd.Name = "textBoxOverallEnd";
            textBoxOverallEnd.Size = new System.Drawing.Size(85, 20);
            textBoxOverallEnd.TabIndex = 218;
            textBoxOverallEnd.Text = "-1";
            textBoxOverallEnd.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            textBoxOverallEnd.TextChanged += new System.EventHandler(textBoxOverallEnd_TextChanged);
            // 
            // label16
            // 
            label16.AutoSize = true;
            label16.Location = new System.Drawing.Point(3, 786);
            label16.Name = "label16";
            label16.Size = new System.Drawing.Size(104, 13);
            label16.TabIndex = 217;
            label16.Text = "Band End Hz (-1 all):";
            // 
            // textBoxOverallStart
            // 
            textBoxOverallStart.Location = new System.Drawing.Point(127, 757);
            textBoxOverallStart.Name = "textBoxOverallStart";
            textBoxOverallStart.Size = new System.Drawing.Size(85, 20);
            textBoxOverallStart.TabIndex = 216;
            textBoxOverallStart.Text = "-1";
            textBoxOverallStart.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            textBoxOverallStart.TextChanged += new System.EventHandler(textBoxOverallStart_TextChanged);
            // 
            // label14
            // 
            label14.AutoSize = true;
            label14.Location = new System.Drawing.Point(5, 760);
            label14.Name = "label14";
            label14.Size = new System.Drawing.Size(121, 13);
            label14.TabIndex = 215;
            label14.Text = "Band Start Hz (-1 hann):";
            // 
            // panel4
            // 
            panel4.BackColor = System.Drawing.SystemColors.ControlLight;
            panel4.Controls.Add(label11);
            panel4.Location = new System.Drawing.Point(0, 680);
            panel4.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            panel4.Name = "panel4";
            panel4.Size = new System.Drawing.Size(228, 25);
            panel4.TabIndex = 214;
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            label11.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            label11.Location = new System.Drawing.Point(5, 5);
            label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(165, 20);
            label11.TabIndex = 57;
            label11.Text = "Algorithm Parameters";
            // 
            // textBoxCmapTime
            // 
            textBoxCmapTime.Location = new System.Drawing.Point(127, 325);
            textBoxCmapTime.Name = "textBoxCmapTime";
            textBoxCmapTime.Size = new System.Drawing.Size(85, 20);
            textBoxCmapTime.TabIndex = 213;
            textBoxCmapTime.Text = "0";
            textBoxCmapTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new System.Drawing.Point(3, 328);
            label10.Name = "label10";
            label10.Size = new System.Drawing.Size(88, 13);
            label10.TabIndex = 212;
            label10.Text = "Calculation Time:";
            // 
            // buttonFindObjects
            // 
            buttonFindObjects.Location = new System.Drawing.Point(6, 174);
            buttonFindObjects.Name = "buttonFindObjects";
            buttonFindObjects.Size = new System.Drawing.Size(66, 22);
            buttonFindObjects.TabIndex = 209;
            buttonFindObjects.Text = "Find";
            buttonFindObjects.UseVisualStyleBackColor = true;
            buttonFindObjects.Click += new System.EventHandler(buttonFindObjects_Click);
            // 
            // textBoxObjSegTime
            // 
            textBoxObjSegTime.Location = new System.Drawing.Point(129, 143);
            textBoxObjSegTime.Name = "textBoxObjSegTime";
            textBoxObjSegTime.Size = new System.Drawing.Size(85, 20);
            textBoxObjSegTime.TabIndex = 208;
            textBoxObjSegTime.Text = "0";
            textBoxObjSegTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(3, 146);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(88, 13);
            label3.TabIndex = 207;
            label3.Text = "Calculation Time:";
            // 
            // panel2
            // 
            panel2.BackColor = System.Drawing.SystemColors.ControlLight;
            panel2.Controls.Add(label2);
            panel2.Location = new System.Drawing.Point(0, 275);
            panel2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(228, 25);
            panel2.TabIndex = 206;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            label2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            label2.Location = new System.Drawing.Point(5, 5);
            label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(170, 20);
            label2.TabIndex = 57;
            label2.Text = "Calibrated Motion Map";
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.SystemColors.ControlLight;
            panel1.Controls.Add(label1);
            panel1.Location = new System.Drawing.Point(0, 110);
            panel1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(228, 25);
            panel1.TabIndex = 205;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            label1.Location = new System.Drawing.Point(5, 5);
            label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(144, 20);
            label1.TabIndex = 57;
            label1.Text = "Segmented Objects";
            // 
            // checkBoxFillAbove
            // 
            checkBoxFillAbove.AutoSize = true;
            checkBoxFillAbove.Checked = true;
            checkBoxFillAbove.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxFillAbove.Location = new System.Drawing.Point(151, 344);
            checkBoxFillAbove.Name = "checkBoxFillAbove";
            checkBoxFillAbove.Size = new System.Drawing.Size(72, 17);
            checkBoxFillAbove.TabIndex = 204;
            checkBoxFillAbove.Text = "Fill Above";
            checkBoxFillAbove.UseVisualStyleBackColor = true;
            checkBoxFillAbove.CheckedChanged += new System.EventHandler(checkBox1_CheckedChanged);
            checkBoxFillAbove.MouseCaptureChanged += new System.EventHandler(checkBoxFillAbove_MouseCaptureChanged);
            // 
            // buttonSave
            // 
            buttonSave.Location = new System.Drawing.Point(37, 303);
            buttonSave.Name = "buttonSave";
            buttonSave.Size = new System.Drawing.Size(66, 22);
            buttonSave.TabIndex = 197;
            buttonSave.Text = "Save";
            buttonSave.UseVisualStyleBackColor = true;
            buttonSave.Click += new System.EventHandler(buttonSave_Click);
            // 
            // checkBoxFillBelow
            // 
            checkBoxFillBelow.AutoSize = true;
            checkBoxFillBelow.Location = new System.Drawing.Point(75, 344);
            checkBoxFillBelow.Name = "checkBoxFillBelow";
            checkBoxFillBelow.Size = new System.Drawing.Size(70, 17);
            checkBoxFillBelow.TabIndex = 193;
            checkBoxFillBelow.Text = "Fill Below";
            checkBoxFillBelow.UseVisualStyleBackColor = true;
            checkBoxFillBelow.MouseCaptureChanged += new System.EventHandler(checkBoxFillBelow_MouseCaptureChanged);
            // 
            // label20
            // 
            label20.AutoSize = true;
            label20.Location = new System.Drawing.Point(110, 364);
            label20.Name = "label20";
            label20.Size = new System.Drawing.Size(43, 13);
            label20.TabIndex = 192;
            label20.Text = "Gamma";
            // 
            // panelGammaSlider
            // 
            panelGammaSlider.Location = new System.Drawing.Point(120, 380);
            panelGammaSlider.Name = "panelGammaSlider";
            panelGammaSlider.Size = new System.Drawing.Size(25, 161);
            panelGammaSlider.TabIndex = 191;
            // 
            // comboBoxDirection
            // 
            comboBoxDirection.FormattingEnabled = true;
            comboBoxDirection.Items.AddRange(new object[] { "All", "X", "Y" });
            comboBoxDirection.Location = new System.Drawing.Point(128, 54);
            comboBoxDirection.Name = "comboBoxDirection";
            comboBoxDirection.Size = new System.Drawing.Size(86, 21);
            comboBoxDirection.TabIndex = 186;
            comboBoxDirection.SelectedIndexChanged += new System.EventHandler(comboBoxDirection_SelectedIndexChanged);
            // 
            // label17
            // 
            label17.AutoSize = true;
            label17.Location = new System.Drawing.Point(3, 57);
            label17.Name = "label17";
            label17.Size = new System.Drawing.Size(52, 13);
            label17.TabIndex = 185;
            label17.Text = "Direction:";
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new System.Drawing.Point(13, 364);
            label9.Name = "label9";
            label9.Size = new System.Drawing.Size(36, 13);
            label9.TabIndex = 176;
            label9.Text = "Lower";
            // 
            // panelLimitLowSlider
            // 
            panelLimitLowSlider.Location = new System.Drawing.Point(23, 380);
            panelLimitLowSlider.Name = "panelLimitLowSlider";
            panelLimitLowSlider.Size = new System.Drawing.Size(26, 161);
            panelLimitLowSlider.TabIndex = 175;
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(151, 364);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(72, 13);
            label8.TabIndex = 174;
            label8.Text = "Transparency";
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(66, 364);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(36, 13);
            label7.TabIndex = 173;
            label7.Text = "Upper";
            // 
            // panelTransSlider
            // 
            panelTransSlider.Location = new System.Drawing.Point(170, 380);
            panelTransSlider.Name = "panelTransSlider";
            panelTransSlider.Size = new System.Drawing.Size(25, 161);
            panelTransSlider.TabIndex = 172;
            // 
            // panelLimitSlider
            // 
            panelLimitSlider.Location = new System.Drawing.Point(69, 380);
            panelLimitSlider.Name = "panelLimitSlider";
            panelLimitSlider.Size = new System.Drawing.Size(25, 161);
            panelLimitSlider.TabIndex = 171;
            // 
            // comboBoxSpectrumMode
            // 
            comboBoxSpectrumMode.FormattingEnabled = true;
            comboBoxSpectrumMode.Items.AddRange(new object[] { "Overall", "Waveform Pk", "Piping" });
            comboBoxSpectrumMode.Location = new System.Drawing.Point(128, 81);
            comboBoxSpectrumMode.Name = "comboBoxSpectrumMode";
            comboBoxSpectrumMode.Size = new System.Drawing.Size(86, 21);
            comboBoxSpectrumMode.TabIndex = 167;
            comboBoxSpectrumMode.SelectedIndexChanged += new System.EventHandler(comboBoxSpectrumMode_SelectedIndexChanged);
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(5, 84);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(73, 13);
            label5.TabIndex = 166;
            label5.Text = "Overall Mode:";
            // 
            // comboBoxMeasurementType
            // 
            comboBoxMeasurementType.FormattingEnabled = true;
            comboBoxMeasurementType.Items.AddRange(new object[] { "Displacement", "Velocity" });
            comboBoxMeasurementType.Location = new System.Drawing.Point(128, 27);
            comboBoxMeasurementType.Name = "comboBoxMeasurementType";
            comboBoxMeasurementType.Size = new System.Drawing.Size(86, 21);
            comboBoxMeasurementType.TabIndex = 164;
            comboBoxMeasurementType.SelectedIndexChanged += new System.EventHandler(comboBoxMeasurementType_SelectedIndexChanged);
            // 
            // checkBoxBlur
            // 
            checkBoxBlur.AutoSize = true;
            checkBoxBlur.Checked = true;
            checkBoxBlur.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBoxBlur.Location = new System.Drawing.Point(16, 344);
            checkBoxBlur.Name = "checkBoxBlur";
            checkBoxBlur.Size = new System.Drawing.Size(44, 17);
            checkBoxBlur.TabIndex = 150;
            checkBoxBlur.Text = "Blur";
            checkBoxBlur.UseVisualStyleBackColor = true;
            checkBoxBlur.MouseCaptureChanged += new System.EventHandler(checkBoxBlur_MouseCaptureChanged);
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new System.Drawing.Point(3, 30);
            label12.Name = "label12";
            label12.Size = new System.Drawing.Size(74, 13);
            label12.TabIndex = 98;
            label12.Text = "Measurement:";
            // 
            // buttonRecalculate
            // 
            buttonRecalculate.Location = new System.Drawing.Point(113, 303);
            buttonRecalculate.Name = "buttonRecalculate";
            buttonRecalculate.Size = new System.Drawing.Size(66, 22);
            buttonRecalculate.TabIndex = 87;
            buttonRecalculate.Text = "Calculate";
            buttonRecalculate.UseVisualStyleBackColor = true;
            buttonRecalculate.Click += new System.EventHandler(buttonRecalculate_Click);
            // 
            // panelInputLabel
            // 
            panelInputLabel.BackColor = System.Drawing.SystemColors.ControlLight;
            panelInputLabel.Controls.Add(label4);
            panelInputLabel.Dock = System.Windows.Forms.DockStyle.Top;
            panelInputLabel.Location = new System.Drawing.Point(0, 0);
            panelInputLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            panelInputLabel.Name = "panelInputLabel";
            panelInputLabel.Size = new System.Drawing.Size(228, 25);
            panelInputLabel.TabIndex = 83;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            label4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            label4.Location = new System.Drawing.Point(4, 2);
            label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(143, 20);
            label4.TabIndex = 57;
            label4.Text = "Measurement Type";
            // 
            // tabControlBottom
            // 
            tabControlBottom.Controls.Add(tabPageAlarmEditor);
            tabControlBottom.Controls.Add(tabPageSpectrum);
            tabControlBottom.Location = new System.Drawing.Point(7, 609);
            tabControlBottom.Name = "tabControlBottom";
            tabControlBottom.SelectedIndex = 0;
            tabControlBottom.Size = new System.Drawing.Size(773, 246);
            tabControlBottom.TabIndex = 209;
            // 
            // tabPageAlarmEditor
            // 
            tabPageAlarmEditor.Controls.Add(panelAlarmEditor);
            tabPageAlarmEditor.Location = new System.Drawing.Point(4, 22);
            tabPageAlarmEditor.Name = "tabPageAlarmEditor";
            tabPageAlarmEditor.Padding = new System.Windows.Forms.Padding(3);
            tabPageAlarmEditor.Size = new System.Drawing.Size(765, 220);
            tabPageAlarmEditor.TabIndex = 0;
            tabPageAlarmEditor.Text = "Alarm Editor";
            tabPageAlarmEditor.UseVisualStyleBackColor = true;
            // 
            // panelAlarmEditor
            // 
            panelAlarmEditor.BackColor = System.Drawing.SystemColors.ControlLightLight;
            panelAlarmEditor.Controls.Add(panel6);
            panelAlarmEditor.Location = new System.Drawing.Point(3, 3);
            panelAlarmEditor.Name = "panelAlarmEditor";
            panelAlarmEditor.Size = new System.Drawing.Size(759, 213);
            panelAlarmEditor.TabIndex = 4;
            // 
            // panel6
            // 
            panel6.Location = new System.Drawing.Point(0, 590);
            panel6.Name = "panel6";
            panel6.Size = new System.Drawing.Size(754, 149);
            panel6.TabIndex = 167;
            // 
            // tabPageSpectrum
            // 
            tabPageSpectrum.Controls.Add(panelSpectrumPlot);
            tabPageSpectrum.Location = new System.Drawing.Point(4, 22);
            tabPageSpectrum.Name = "tabPageSpectrum";
            tabPageSpectrum.Padding = new System.Windows.Forms.Padding(3);
            tabPageSpectrum.Size = new System.Drawing.Size(765, 220);
            tabPageSpectrum.TabIndex = 1;
            tabPageSpectrum.Text = "Spectrum";
            tabPageSpectrum.UseVisualStyleBackColor = true;
            // 
            // panelSpectrumPlot
            // 
            panelSpectrumPlot.Location = new System.Drawing.Point(2, 3);
            panelSpectrumPlot.Name = "panelSpectrumPlot";
            panelSpectrumPlot.Size = new System.Drawing.Size(760, 214);
            panelSpectrumPlot.TabIndex = 0;
            // 
            // tabControlImage
            // 
            tabControlImage.Controls.Add(tabPage1);
            tabControlImage.Controls.Add(tabPage2);
            tabControlImage.Location = new System.Drawing.Point(3, 3);
            tabControlImage.Name = "tabControlImage";
            tabControlImage.SelectedIndex = 0;
            tabControlImage.Size = new System.Drawing.Size(777, 600);
            tabControlImage.TabIndex = 208;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(panelImageControl);
            tabPage1.Location = new System.Drawing.Point(4, 22);
            tabPage1.Name = "tabPage1";
            tabPage1.Padding = new System.Windows.Forms.Padding(3);
            tabPage1.Size = new System.Drawing.Size(769, 574);
            tabPage1.TabIndex = 0;
            tabPage1.Text = "Image";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // panelImageControl
            // 
            panelImageControl.BackColor = System.Drawing.SystemColors.ControlLightLight;
            panelImageControl.Controls.Add(panel3);
            panelImageControl.Dock = System.Windows.Forms.DockStyle.Fill;
            panelImageControl.Location = new System.Drawing.Point(3, 3);
            panelImageControl.Name = "panelImageControl";
            panelImageControl.Size = new System.Drawing.Size(763, 568);
            panelImageControl.TabIndex = 3;
            panelImageControl.Resize += new System.EventHandler(panelImageControl_Resize);
            // 
            // panel3
            // 
            panel3.Location = new System.Drawing.Point(0, 590);
            panel3.Name = "panel3";
            panel3.Size = new System.Drawing.Size(754, 149);
            panel3.TabIndex = 167;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(chartAlarmData);
            tabPage2.Location = new System.Drawing.Point(4, 22);
            tabPage2.Name = "tabPage2";
            tabPage2.Padding = new System.Windows.Forms.Padding(3);
            tabPage2.Size = new System.Drawing.Size(769, 574);
            tabPage2.TabIndex = 1;
            tabPage2.Text = "Plot";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // chartAlarmData
            // 
            chartArea1.Name = "Alarm Data Plot";
            chartAlarmData.ChartAreas.Add(chartArea1);
            chartAlarmData.Dock = System.Windows.Forms.DockStyle.Fill;
            chartAlarmData.Location = new System.Drawing.Point(3, 3);
            chartAlarmData.Name = "chartAlarmData";
            chartAlarmData.Size = new System.Drawing.Size(763, 568);
            chartAlarmData.TabIndex = 0;
            chartAlarmData.Text = "Alarm Data Plot";
            // 
            // AutoAlarmTestUI
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.SystemColors.ControlLightLight;
            ClientSize = new System.Drawing.Size(1026, 859);
            Controls.Add(splitContainer);
            MinimumSize = new System.Drawing.Size(500, 500);
            Name = "AutoAlarmTestUI";
            Text = "Automated Asset Alarms";
            VisibleChanged += new System.EventHandler(MotionMap_VisibleChanged);
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            panelInputs.ResumeLayout(false);
            panelInputs.PerformLayout();
            panel7.ResumeLayout(false);
            panel7.PerformLayout();
            panel4.ResumeLayout(false);
            panel4.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panelInputLabel.ResumeLayout(false);
            panelInputLabel.PerformLayout();
            tabControlBottom.ResumeLayout(false);
            tabPageAlarmEditor.ResumeLayout(false);
            panelAlarmEditor.ResumeLayout(false);
            tabPageSpectrum.ResumeLayout(false);
            tabControlImage.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            panelImageControl.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)chartAlarmData).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Container created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.Panel panelInputs;
        private System.Windows.Forms.Panel panelInputLabel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button buttonRecalculate;
        private System.Windows.Forms.Label label12;
        /// <summary>
        /// Holds the picture box and colorbar panel added in the constructor; its Resize event
        /// refits the image.
        /// </summary>
        private System.Windows.Forms.Panel panelImageControl;
        private System.Windows.Forms.CheckBox checkBoxBlur;
        private System.Windows.Forms.ComboBox comboBoxMeasurementType;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label5;
        /// <summary>
        /// Mode box with the items Overall, Waveform Pk and Piping. Index 2 switches slice
        /// rendering, units, measurement type and spectrum plotting.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBoxSpectrumMode;
        private System.Windows.Forms.Panel panelLimitSlider;
        private System.Windows.Forms.Panel panelTransSlider;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel panelLimitLowSlider;
        private System.Windows.Forms.Label label9;
        /// <summary>
        /// Shared by the three slider tooltip placement handlers.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ComboBox comboBoxDirection;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Panel panelGammaSlider;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.CheckBox checkBoxFillBelow;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.CheckBox checkBoxFillAbove;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonFindObjects;
        private System.Windows.Forms.TextBox textBoxObjSegTime;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxCmapTime;
        private System.Windows.Forms.Label label10;
        /// <summary>
        /// Band edge boxes in Hz, parsed on every redraw, tick update and alarm build.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxOverallStart;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox textBoxOverallEnd;
        private System.Windows.Forms.Label label16;
        /// <summary>
        /// Pass count for the alarm object; negative values are treated as 0.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxCalcPasses;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Panel panelAlarmEditor;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.ComboBox comboBoxAlarmStatistic;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox textBoxStatisticParam;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Button buttonCalculateAlarms;
        private System.Windows.Forms.CheckBox checkBoxAlarmMedianFilter;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.TextBox textBoxCalculatedStatistic;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.TextBox textBoxResolution;
        /// <summary>
        /// Locked together with the eigen boxes once the alarm object is configured, and saved and
        /// loaded with the other settings.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxLowLimit;
        private System.Windows.Forms.TabControl tabControlImage;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        /// <summary>
        /// Plot tab chart with the MeasurementData, StatisticValue and Threshold series added in
        /// the constructor.
        /// </summary>
        private System.Windows.Forms.DataVisualization.Charting.Chart chartAlarmData;
        private System.Windows.Forms.Button buttonExportAlarms;
        /// <summary>
        /// Each item's Tag holds a SegmentedUIObject with its points, segmentation and style; only
        /// one item can be selected at a time.
        /// </summary>
        private System.Windows.Forms.ListView listViewObjects;
        private System.Windows.Forms.TabControl tabControlBottom;
        private System.Windows.Forms.TabPage tabPageAlarmEditor;
        private System.Windows.Forms.TabPage tabPageSpectrum;
        private System.Windows.Forms.Panel panelSpectrumPlot;
        private System.Windows.Forms.Button buttonRemoveObject;
        private System.Windows.Forms.Button buttonAddObject;
        private System.Windows.Forms.ColorDialog colorDialogSegment;
        private System.Windows.Forms.TextBox textBoxColor;
        /// <summary>
        /// Edit mode: clicks add segmentation points, and the picture shows masks instead of the
        /// motion map.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxObjEdit;
        private System.Windows.Forms.TextBox textBoxMaxEigenRatio;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBoxMinEigen;
    }
}
