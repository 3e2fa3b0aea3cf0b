/*
 * Builds a per-pixel vibration map from a recording, overlays one frequency slice of it on a video
 * frame, and plots the frequency spectrum under the image. Pressing Calculate builds a
 * TensorMotionMapManaged from the text-box parameters and the recording properties, runs it
 * through BuildMotionMap.Process, and then shows the bin with the largest maximum as the first
 * slice. Most slider, checkbox and combo handlers route into _sliderTransparency_ValueChanged,
 * which recomputes the motion or phase slice and hands it to ApplyMap for compositing and colorbar
 * ticks. Editing any build parameter disposes _tmm, so the next Calculate builds a new one.
 * Settings are read from a JSON file when the window is shown and written back when it is hidden.
 */
using QUAVIREX.Calculations;
using QUAVIREX.Calculations.MotionMap;
using QUAVIREX.Shared.Controls;
using ImageAccess;
using Emgu.CV.Structure;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Emgu.CV;
using LorraRex;
using Newtonsoft.Json;
using System.Text;

namespace RecordingViewer
{
    public partial class MotionMap : Form
    {
        /// <summary>
        /// Logger supplied by the caller and passed to BuildMotionMap whenever a map is calculated.
        /// </summary>
        private readonly QUAVIREX_log _logger;
        /// <summary>
        /// Source of recording frames, set in SetProperties. ApplyMap reads the background frame
        /// from it and buttonSave_Click builds the save path from it, so it must be set before
        /// either runs.
        /// </summary>
        private ImageFileAccess _imageFileAccess;
        /// <summary>
        /// Recording size, frame rate and optics, which stay null until SetProperties runs. Map
        /// construction, panelImageControl_Resize and the spectrum bin width all read it.
        /// </summary>
        private RecordingProperties _recProps;
        /// <summary>
        /// The computed map. It is null until Calculate completes, and it is disposed and set back
        /// to null whenever a build parameter or the map type changes. Nearly every handler checks
        /// it first and does nothing while it is null.
        /// </summary>
        private TensorMotionMapManaged? _tmm;
        /// <summary>
        /// Last motion overlay in BGRA, replaced by SetMotionMapSlice. ApplyMap draws it over the
        /// frame, so its alpha channel decides how much of the frame shows through.
        /// </summary>
        private Emgu.CV.Image<Bgra, byte>? _motionSlice;
        /// <summary>
        /// Last phase overlay, replaced at each PhaseSlice call. It is shown instead of
        /// _motionSlice while View Phase is checked.
        /// </summary>
        private Emgu.CV.Image<Bgra, byte>? _phaseSlice;
        /// <summary>
        /// Frequency bin currently on display. It is set to the strongest bin after Calculate or to
        /// the spectrum cursor's bin in buttonSetFrequency_Click, and it is cast to uint for every
        /// call into the map.
        /// </summary>
        private int _sliceIdx;
        /// <summary>
        /// Picture box created in code rather than by the designer. It shows the composited frame
        /// and is sized and placed by panelImageControl_Resize.
        /// </summary>
        private PictureBox _playbackImage;
        /// <summary>
        /// Region mask passed to every spectrum, slice and measurement call. It starts as an empty
        /// Mat, which the slice header comment describes as a rectangular region. Test Exclusion
        /// replaces it with a mask of 1 inside a central block and 0 elsewhere.
        /// </summary>
        private Mat _inclusionImage;
        private SpectrumPlotMM _plotToDisplay;
        /// <summary>
        /// Plot that hosts the colorbar, docked to the right inside panelImageControl. Its
        /// visibility follows the map type and changes the width left for the image.
        /// </summary>
        private ScottPlot.FormsPlot _colorBar;
        /// <summary>
        /// Current colorbar plottable. It is kept so the old bar can be removed before a new one is
        /// added, and so ApplyMap and SetColorBarTicks can set its label and ticks.
        /// </summary>
        private ScottPlot.Plottable.Colorbar _colorBarWidget;
        /// <summary>
        /// Pixels reserved for the colorbar. It is subtracted from the image width when the bar is
        /// visible and used as the plot's right padding. It also serves as the grey level of every
        /// slider thumb pen.
        /// </summary>
        private const int COLORBAR_PAD_RIGHT = 75;
        /// <summary>
        /// The four vertical sliders are created in the constructor and hold integer percents.
        /// Handlers divide the limit and transparency values by 100, while the gamma value goes
        /// through PercentToGamma.
        /// </summary>
        private ColorSlider _sliderLimitLow;
        private ColorSlider _sliderLimitHigh;
        private ColorSlider _sliderTransparency;
        private ColorSlider _sliderGamma;
        /// <summary>
        /// Recording pixels per displayed pixel across the width. For example, 640 pixels shown 679
        /// wide gives about 0.94. It is recomputed on every resize.
        /// </summary>
        private double _zoomRatio;

        /// <summary>
        /// Units appended to limit tooltips, passed to the spectrum plot and used as the colorbar
        /// label. SetUnits sets it, and it is empty for Legacy maps.
        /// </summary>
        private string? _units;

        /// <summary>
        /// Index of the frame drawn under the overlay in ApplyMap. SetProperties resets it to 0.
        /// </summary>
        private uint _imgIdx;

        private Pen _pen_y = new Pen(Color.Yellow);
        private Pen _pen_r = new Pen(Color.Red);
        private Pen _pen_g = new Pen(Color.Green);
        private Brush _brush_r = new SolidBrush(Color.Red);
        private Brush _brush_g = new SolidBrush(Color.Green);
        /// <summary>
        /// Sixteen one-pixel pens that the constructor fills with the same colors, in the same
        /// order, as _phaseColorMap.
        /// </summary>
        private Pen[] _arPens;
        private const int FEAT_SIZE = 3;
        /// <summary>
        /// Rainbow gradient of 21 RGB rows. FractToColor blends linearly between neighbouring rows,
        /// so row 0 is the bottom of the motion colorbar and row 20 the top.
        /// </summary>
        private float[,] _rainbowColorMap = { {0,4,254}, { 0,42,238 }, { 0,80,220}, { 0,118,204 }, { 0,146,196 }, { 0,170,192 }, { 0,194,188  }, { 0,210,138 }, { 0,222,76 }, { 0,236,14 }, { 59,242,0 }, { 135,246,0 }, { 212,252,0 }, { 248,236,2 }, { 250,202,8 }, { 252,167,12 }, { 254,132,16 }, { 254,90,6 }, { 254,50,0 }, { 246,26,0 }, {240,1,0} };

        // Needs to be updated if author changes the corresponding Python!!!
        private Color[] _phaseColorMap = { Color.FromArgb(255, 255, 0),
                                            Color.FromArgb(254, 206, 51),
                                            Color.FromArgb(254, 154, 2),
                                            Color.FromArgb(254, 50, 2),
                                            Color.FromArgb(204, 0, 0),
                                            Color.FromArgb(204, 2, 102),
                                            Color.FromArgb(154, 51, 154),
                                            Color.FromArgb(102, 51, 154),
                                            Color.FromArgb(51, 51, 153),
                                            Color.FromArgb(50, 102, 153),
                                            Color.FromArgb(50, 154, 154),
                                            Color.FromArgb(2, 154, 102),
                                            Color.FromArgb(51, 153, 0),
                                            Color.FromArgb(103, 154, 51),
                                            Color.FromArgb(154, 206, 51),
                                            Color.FromArgb(205, 254, 2),
                                          };

        /// <summary>
        /// Sixteen angles 22.5 degrees apart, each sitting half a step off a multiple of 22.5.
        /// Consecutive pairs bound sixteen equal sectors of a full turn; for example, angle_0 to
        /// angle_1 spans 11.25 to 33.75 around 22.5.
        /// </summary>
        private const double angle_0 = 11.25;
        private const double angle_1 = 33.75;
        private const double angle_2 = 56.25;
        private const double angle_3 = 78.75;
        private const double angle_4 = 101.25;
        private const double angle_5 = 123.75;
        private const double angle_6 = 146.25;
        private const double angle_7 = 168.75;
        private const double angle_8 = 191.25;
        private const double angle_9 = 213.75;
        private const double angle_10 = 236.25;
        private const double angle_11 = 258.75;
        private const double angle_12 = 281.25;
        private const double angle_13 = 303.75;
        private const double angle_14 = 326.25;
        private const double angle_15 = 348.75;

        /// <summary>
        /// Sets up the image area, colorbar, sliders and default selections. InitializeComponent
        /// has to run before anything else here because all later steps attach to designer panels
        /// and combos.
        /// </summary>
        public MotionMap(QUAVIREX_log logger)
        {
            InitializeComponent();
            _logger = logger;
            // The click handler is attached here because the picture box is built in code, not by
            // the designer.
            _playbackImage = new PictureBox();
            _playbackImage.SizeMode = PictureBoxSizeMode.Zoom;
            _playbackImage.MouseClick += playbackImage_MouseClick;

            panelImageControl.Controls.Add(_playbackImage);

            // Starts with an empty mask, so calculations use the unmasked region until Test
            // Exclusion is toggled.
            _inclusionImage = new Mat();

            _colorBar = new ScottPlot.FormsPlot();
            _colorBar.Dock = System.Windows.Forms.DockStyle.Right;

            // Hides the axis ticks, lines and grid so that only the colorbar and its own tick
            // labels are drawn.
            _colorBar.Plot.XAxis.Ticks(false);
            _colorBar.Plot.XAxis.Line(false);
            _colorBar.Plot.XAxis2.Line(false);
            _colorBar.Plot.YAxis.Ticks(false);
            _colorBar.Plot.YAxis.Line(false);
            _colorBar.Plot.YAxis2.Line(false);
            _colorBar.Plot.Grid(false);

            // Adds the initial rainbow bar. _colorBarWidget is still null at this point, so
            // nothing is removed first.
            SetMotionColorBar();

            // Turns off pan and zoom so that mouse input cannot shift the colorbar's data area.
            _colorBar.Configuration.Pan = false;
            _colorBar.Configuration.Zoom = false;
            _colorBar.Configuration.ScrollWheelZoom = false;
            _colorBar.Configuration.MiddleClickDragZoom = false;

            // Fixes the data area with COLORBAR_PAD_RIGHT pixels of padding on the right, instead
            // of letting the plot size itself.
            ScottPlot.PixelPadding padding = new ScottPlot.PixelPadding(0, COLORBAR_PAD_RIGHT, 10, 10);
            _colorBar.Plot.ManualDataArea(padding);
            _colorBar.Refresh();

            panelImageControl.Controls.Add(_colorBar);

            // Setting these indexes raises their change handlers now. _colorBar must already exist
            // because the map-type handler toggles its visibility. The other handlers return early
            // because _recProps and _tmm are still null, which matters because the sliders they
            // read are only created below.
            comboBoxMapType.SelectedIndex = 1;
            comboBoxMeasurementType.SelectedIndex = 0;
            comboBoxSpectrumMode.SelectedIndex = 0;
            comboBoxDirection.SelectedIndex = 0;

            comboBoxComposite.SelectedIndex = 0;

            // The transparency slider runs from 0 to 100 and starts at 80, which handlers pass on
            // as 0.80. Its handler is attached before Value is set, so this assignment raises it,
            // with no effect while _tmm is null.
            _sliderTransparency = new ColorSlider();
            _sliderTransparency.Location = new Point(0, 3);
            _sliderTransparency.Orientation = Orientation.Vertical;
            _sliderTransparency.Size = new Size(panelTransSlider.Width, panelTransSlider.Height - 6);
            _sliderTransparency.BarInnerColor = Color.LightGray;
            _sliderTransparency.BarOuterColor = Color.DarkGray;
            _sliderTransparency.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            _sliderTransparency.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
            _sliderTransparency.TabIndex = 11;
            _sliderTransparency.ThumbPenColor = Color.FromArgb(COLORBAR_PAD_RIGHT, COLORBAR_PAD_RIGHT, COLORBAR_PAD_RIGHT);
            _sliderTransparency.ThumbSize = 10;
            _sliderTransparency.ValueChanged += _sliderTransparency_ValueChanged;
            _sliderTransparency.Minimum = 0;
            _sliderTransparency.Maximum = 100;
            _sliderTransparency.Value = 80;

            this.panelTransSlider.Controls.Add(_sliderTransparency);

            // The lower limit tops out at 99 and the upper limit starts at 1, so a pair with lower
            // strictly below upper always exists. The defaults 3 and 96 become fractions 0.03 and
            // 0.96.
            _sliderLimitLow = new ColorSlider();
            _sliderLimitLow.Location = new Point(0, 3);
            _sliderLimitLow.Orientation = Orientation.Vertical;
            _sliderLimitLow.Size = new Size(panelLimitLowSlider.Width, panelLimitLowSlider.Height - 6);
            _sliderLimitLow.BarInnerColor = Color.LightGray;
            _sliderLimitLow.BarOuterColor = Color.DarkGray;
            _sliderLimitLow.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            _sliderLimitLow.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
            _sliderLimitLow.TabIndex = 11;
            _sliderLimitLow.ThumbPenColor = Color.FromArgb(COLORBAR_PAD_RIGHT, COLORBAR_PAD_RIGHT, COLORBAR_PAD_RIGHT);
            _sliderLimitLow.ThumbSize = 10;
            _sliderLimitLow.ValueChanged += _sliderLimitLow_ValueChanged;
            _sliderLimitLow.Minimum = 0;
            _sliderLimitLow.Maximum = 99;
            _sliderLimitLow.Value = 3;

            // The tooltip text comes from GetLimitLowString, which turns the percent into a
            // measurement, and UpdateLimitLowTip places it on screen.
            _sliderLimitLow.EnableBarTooltip(0.0, GetLimitLowString, UpdateLimitLowTip);

            this.panelLimitLowSlider.Controls.Add(_sliderLimitLow);

            _sliderLimitHigh = new ColorSlider();
            _sliderLimitHigh.Location = new Point(0, 3);
            _sliderLimitHigh.Orientation = Orientation.Vertical;
            _sliderLimitHigh.Size = new Size(panelLimitSlider.Width, panelLimitSlider.Height - 6);
            _sliderLimitHigh.BarInnerColor = Color.LightGray;
            _sliderLimitHigh.BarOuterColor = Color.DarkGray;
            _sliderLimitHigh.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            _sliderLimitHigh.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
            _sliderLimitHigh.TabIndex = 11;
            _sliderLimitHigh.ThumbPenColor = Color.FromArgb(COLORBAR_PAD_RIGHT, COLORBAR_PAD_RIGHT, COLORBAR_PAD_RIGHT);
            _sliderLimitHigh.ThumbSize = 10;
            _sliderLimitHigh.ValueChanged += _sliderLimitHigh_ValueChanged;
            _sliderLimitHigh.Minimum = 1;
            _sliderLimitHigh.Maximum = 100;
            _sliderLimitHigh.Value = 96;

            _sliderLimitHigh.EnableBarTooltip(0.0, GetLimitHighString, UpdateLimitHighTip);

            this.panelLimitSlider.Controls.Add(_sliderLimitHigh);

            // The gamma slider takes its size from panelLimitSlider; both panels are 25 by 161 in
            // the designer. Its default of 58 gives a gamma of 2.0 through PercentToGamma.
            _sliderGamma = new ColorSlider();
            _sliderGamma.Location = new Point(0, 3);
            _sliderGamma.Orientation = Orientation.Vertical;
            _sliderGamma.Size = new Size(panelLimitSlider.Width, panelLimitSlider.Height - 6);
            _sliderGamma.BarInnerColor = Color.LightGray;
            _sliderGamma.BarOuterColor = Color.DarkGray;
            _sliderGamma.ElapsedInnerColor = Color.FromArgb(174, 198, 222);
            _sliderGamma.ElapsedOuterColor = Color.FromArgb(62, 120, 179);
            _sliderGamma.TabIndex = 11;
            _sliderGamma.ThumbPenColor = Color.FromArgb(COLORBAR_PAD_RIGHT, COLORBAR_PAD_RIGHT, COLORBAR_PAD_RIGHT);
            _sliderGamma.ThumbSize = 10;
            _sliderGamma.ValueChanged += _sliderGamma_ValueChanged;
            _sliderGamma.Minimum = 1;
            _sliderGamma.Maximum = 100;
            _sliderGamma.Value = 58;

            _sliderGamma.EnableBarTooltip(0.0, GetGammaString, UpdateGammaTip);

            this.panelGammaSlider.Controls.Add(_sliderGamma);

            // Loads the embedded color wheel image shown beside the phase controls. The manifest
            // name must match the assembly's default namespace followed by the file name.
            Stream myStream = this.GetType().Assembly.GetManifestResourceStream("RecordingViewer.color_wheel.png");
            Bitmap bmp_clrWheel = new Bitmap(myStream);
            pictureBoxColors.Image = bmp_clrWheel;

            // Sets _units from the combos chosen above; the defaults Calibrated and Displacement
            // give "mils Pk-Pk".
            SetUnits();

            // One pen per phase color. Index k matches entry k of _phaseColorMap.
            _arPens = new Pen[16];

            _arPens[0] = new Pen(Color.FromArgb(255, 255, 0), 1);
            _arPens[1] = new Pen(Color.FromArgb(254, 206, 51), 1);
            _arPens[2] = new Pen(Color.FromArgb(254, 154, 2), 1);
            _arPens[3] = new Pen(Color.FromArgb(254, 50, 2), 1);
            _arPens[4] = new Pen(Color.FromArgb(204, 0, 0), 1);
            _arPens[5] = new Pen(Color.FromArgb(204, 2, 102), 1);
            _arPens[6] = new Pen(Color.FromArgb(154, 51, 154), 1);
            _arPens[7] = new Pen(Color.FromArgb(102, 51, 154), 1);
            _arPens[8] = new Pen(Color.FromArgb(51, 51, 153), 1);
            _arPens[9] = new Pen(Color.FromArgb(50, 102, 153), 1);
            _arPens[10] = new Pen(Color.FromArgb(50, 154, 154), 1);
            _arPens[11] = new Pen(Color.FromArgb(2, 154, 102), 1);
            _arPens[12] = new Pen(Color.FromArgb(51, 153, 0), 1);
            _arPens[13] = new Pen(Color.FromArgb(103, 154, 51), 1);
            _arPens[14] = new Pen(Color.FromArgb(154, 206, 51), 1);
            _arPens[15] = new Pen(Color.FromArgb(205, 254, 2), 1);
        }

        // Set the slice of the Motion Map to be displayed
        // Parameters:
        //      sliceIdx    - Index (in Hz) of the slice to be displayed.  When < 0, use the maximum frequency index.
        //      measType    - Type of measurement: 0 = displacement, 1 = velocity
        //      direction   - of measurement: 0 = vector, 1 = X, 2 = Y
        //      gaussKernel - Size of Gaussian kernel for smoothing the slice.  0 means disabled.
        //      gaussSigma  - Sigma for Gaussian kernel for smoothing the slice.
        //      lower       - Fractional value of lower range of values included in the map.
        //      upper       - Fractional value of the upper range of values included in the map
        //      transparency- Fractional value of the transparncy (opacity).  1.0 means 0pacity.
        //      fillBelow   - True to fill in samples below the lower fractional value of the range.
        //      inclusion   - Image defining the regions included in the calculations and map.  If empty region is rectangular.
        private void SetMotionMapSlice(uint sliceIdx, uint measType, uint direction, uint gaussKernel, float gaussSigma, float lower, float upper, float transparency, bool fillBelow, bool fillAbove, Mat inclusion)
        {
            // Without a map there is nothing to slice, and _motionSlice keeps whatever it held
            // before.
            if (_tmm != null)
            {
                // With Composite disabled, only the single bin sliceIdx is drawn. When Composite
                // is enabled, the spectrum mode chooses how all bins are combined and sliceIdx is
                // ignored.
                if (comboBoxComposite.SelectedIndex == 0)
                {
                    // The map call takes inclusion before fillAbove, which is the reverse of this
                    // method's own parameter order.
                    _motionSlice = _tmm.MotionSlice(sliceIdx, measType, direction, gaussKernel, gaussSigma, lower, upper, transparency, fillBelow, inclusion, fillAbove);
                    return;
                }

                // Mode indexes 0, 1 and 2 select Average, Maximum and StdDev, in the same order as
                // the combo items. Any other index leaves _motionSlice unchanged.
                if (comboBoxSpectrumMode.SelectedIndex == 0)
                {
                    _motionSlice = _tmm.CompositeSlice(TensorMotionMapManaged.CompositeMapType.Average, measType, direction, gaussKernel, gaussSigma, lower, upper, transparency, fillBelow, inclusion, fillAbove);
                    return;
                }

                if (comboBoxSpectrumMode.SelectedIndex == 1)
                {
                    _motionSlice = _tmm.CompositeSlice(TensorMotionMapManaged.CompositeMapType.Maximum, measType, direction, gaussKernel, gaussSigma, lower, upper, transparency, fillBelow, inclusion, fillAbove);
                    return;
                }

                if (comboBoxSpectrumMode.SelectedIndex == 2)
                {
                    _motionSlice = _tmm.CompositeSlice(TensorMotionMapManaged.CompositeMapType.StdDev, measType, direction, gaussKernel, gaussSigma, lower, upper, transparency, fillBelow, inclusion, fillAbove);
                }
            }
        }

        // Get the measurement at a pixel of the displayed Motion Map.
        // Parameters:
        //      sliceIdx    - Index (in Hz) of the slice to be displayed.  When < 0, use the maximum frequency index.
        //      measType    - Type of measurement: 0 = displacement, 1 = velocity
        //      direction   - of measurement: 0 = vector, 1 = X, 2 = Y
        //      tickRelative- Fractional position within the range of measurement values.
        //      inclusion   - Image defining the regions included in the calculations and map.  If empty region is rectangular.
        private float GetPixelMeasurement(uint sliceIdx, uint measType, uint direction, float tickRelative, Mat inclusion)
        {
            // Turns a fraction of the map's value range into a measurement. It uses the same
            // composite and mode choices as SetMotionMapSlice, so tick labels and tooltips
            // describe the overlay that is on screen.
            if (_tmm != null)
            {
                if (comboBoxComposite.SelectedIndex == 0)
                {
                    return _tmm.PixelMeasurement(sliceIdx, measType, direction, tickRelative, inclusion);
                }

                if (comboBoxSpectrumMode.SelectedIndex == 0)
                {
                    return _tmm.CompositeMeasurement(TensorMotionMapManaged.CompositeMapType.Average, measType, direction, tickRelative, inclusion, -1, -1);
                }

                if (comboBoxSpectrumMode.SelectedIndex == 1)
                {
                    return _tmm.CompositeMeasurement(TensorMotionMapManaged.CompositeMapType.Maximum, measType, direction, tickRelative, inclusion, -1, -1);
                }

                if (comboBoxSpectrumMode.SelectedIndex == 2)
                {
                    return _tmm.CompositeMeasurement(TensorMotionMapManaged.CompositeMapType.StdDev, measType, direction, tickRelative, inclusion, -1, -1);
                }
            }

            // -1 comes back when there is no map or no mode matched, and it is printed as is in
            // ticks and tooltips.
            return -1.0f;
        }

        /// <summary>
        /// Set the displayed colorbar for Motion Maps
        /// </summary>
        private void SetMotionColorBar()
        {
            // Samples the rainbow evenly across 256 entries: entry i gets fraction i/255, so entry
            // 0 is the first table row and entry 255 the last.
            Color[] colorArray = new Color[256];

            // Fill in the colors for each index following the rainbow color map gradient
            for (int i = 0; i < colorArray.Length; i++)
            {
                colorArray[i] = FractToColor((float)i / (colorArray.Length - 1));
            }

            ScottPlot.Drawing.Colormap cm = new ScottPlot.Drawing.Colormap(colorArray);

            // Need to remove an already existing colorbar before an updated one will be added.
            if (_colorBarWidget != null)
            {
                _colorBar.Plot.Remove(_colorBarWidget);
            }

            // Automatic ticks are switched off because SetColorBarTicks writes labels from
            // measurements instead of the colormap's 0 to 1 positions.
            _colorBarWidget = _colorBar.Plot.AddColorbar(cm, barWidth: 100, vertical: true);
            _colorBarWidget.LabelMargin = 22.5f;
            _colorBarWidget.AutomaticTicks(false);
            _colorBar.Refresh();
        }

        /// <summary> 
        /// Set the displayed colorbar for phase maps
        /// </summary>
        private void SetPhaseColorBar()
        {
            Color[] colorArray = new Color[256];

            // Fill in the colors for each index following the phase color map
            for (int i = 0; i < colorArray.Length; i++)
            {
                // Integer division gives each of the 16 phase colors 16 consecutive entries. For
                // example, entries 0 to 15 use color 0 and entries 240 to 255 use color 15, so the
                // index never goes past 15.
                int idx = i / 16;
                colorArray[i] = _phaseColorMap[idx];
            }

            ScottPlot.Drawing.Colormap cm = new ScottPlot.Drawing.Colormap(colorArray);
            
            // Need to remove an already existing colorbar before an updated one will be added.
            if (_colorBarWidget != null)
            {
                _colorBar.Plot.Remove(_colorBarWidget);
            }

            _colorBarWidget = _colorBar.Plot.AddColorbar(cm, barWidth: 100, vertical: true);
            _colorBarWidget.LabelMargin = 22.5f;
            _colorBarWidget.AutomaticTicks(false);
            _colorBar.Refresh();
        }

        // Convert a measurement to a color
        // Parameters:
        //      palFract    - A mapping of the output color (0.0 - 1.0)
        // Return Value:    Color corresponding to the fractional measurement.
        private Color FractToColor(float palFract)
        {
            int i0, i1;
            int alpha = 255;
            float r2;
            Color retVal;

            r2 = 0.0f;
            // Values at or below 0 use the first row and values at or above 1 use the last. r2
            // stays 0 in both cases, so that row is used without blending.
            if (palFract <= 0.0)
            {
                i0 = i1 = 0;
            }
            else if (palFract >= 1.0)
            {
                i0 = i1 = (int)_rainbowColorMap.GetLength(0) - 1;
            }
            else
            {
                // Spreads the fraction over the 20 gaps between the 21 rows. For example, 0.525
                // becomes 10.5, which blends rows 10 and 11 half and half.
                palFract *= (int)_rainbowColorMap.GetLength(0) - 1;
                i0 = (int)Math.Floor(palFract);
                i1 = i0 + 1;
                r2 = palFract - i0;
            }

            // Each channel is row i0 plus r2 of the step toward row i1, truncated to int. The
            // result always lies between two table values, so it stays within 0 to 255.
            try
            {
                int red, green, blue;
                red = (int)((_rainbowColorMap[i1, 0] - _rainbowColorMap[i0, 0]) * r2 + _rainbowColorMap[i0, 0]);
                green = (int)((_rainbowColorMap[i1, 1] - _rainbowColorMap[i0, 1]) * r2 + _rainbowColorMap[i0, 1]);
                blue = (int)((_rainbowColorMap[i1, 2] - _rainbowColorMap[i0, 2]) * r2 + _rainbowColorMap[i0, 2]);
                retVal = Color.FromArgb(alpha, red, green, blue);
            }
            catch (Exception e)
            {
                // Any failure yields black rather than passing the exception to the colorbar
                // builder.
                string message = e.Message;
                retVal = Color.Black;
            }

            return retVal;
        }

        // Set ticks of the colorbar
        private void SetColorBarTicks()
        {
            // The colorbar is only touched once a map exists, and the ticks are rebuilt from
            // scratch on each call.
            if (_tmm != null)
            {
                _colorBarWidget.ClearTicks();

                // Phase view of a Calibrated map gets 16 ticks, with tick i at position i/15
                // labelled i*24 degrees, running from 0 to 360.
                if ((comboBoxMapType.SelectedIndex != 0) && (checkBoxViewPhase.Checked))
                {
                    // Phase map colorbar ticks
                    int numTicks = 16;
                    for (int i = 0; i < numTicks; ++i)
                    {
                        float relative = (float)i / (float)(numTicks - 1);
                        float fAngle = relative * 360;
                        _colorBarWidget.AddTick(relative, fAngle.ToString("n0"));
                    }
                }
                else if ((comboBoxMapType.SelectedIndex != 0) && (!checkBoxViewPhase.Checked))
                {
                    // Motion view of a Calibrated map gets 14 ticks across the slider range. With
                    // limits 3 and 96, tick 0 asks for fraction 0.03 and tick 13 for 0.96. For
                    // Legacy maps the ticks are cleared and none are added.
                    int numTicks = 14;
                    float lowerBound = _sliderLimitLow.Value / 100f;
                    float diffRel = (_sliderLimitHigh.Value / 100f) - lowerBound;

                    uint measurementType = (uint)comboBoxMeasurementType.SelectedIndex;
                    uint direction = (uint)comboBoxDirection.SelectedIndex;

                    for (int i = 0; i < numTicks; ++i)
                    {
                        float relative = (float)i / (float)(numTicks - 1);
                        float lim = (relative * diffRel) + lowerBound;

                        // Each label costs one call into the map. The slice, measurement type,
                        // direction and mask must match the ones used for the overlay, or the
                        // labels will not describe it.
                        float measurementVal = GetPixelMeasurement((uint)_sliceIdx, measurementType, direction, lim, _inclusionImage);
                        _colorBarWidget.AddTick(relative, measurementVal.ToString("n2"));
                    }
                }

                _colorBar.Refresh();
            }
        }

        /// <summary>
        /// Gamma tooltip text; for example, slider 58 shows "2.00".
        /// </summary>
        private string GetGammaString()
        {
            float gamma = PercentToGamma(_sliderGamma.Value);
            return gamma.ToString("n2");
        }
        
        /// <summary>
        /// Centres the tooltip above the gamma thumb, or drops it just below the cursor when it
        /// would rise past the slider's top, and shows it for 500 ms. The text is measured with the
        /// lower-limit slider's tooltip font.
        /// </summary>
        private void UpdateGammaTip(object sender, string tipText, Point tipCoord)
        {
            if (!(tipText is null) && !tipCoord.IsEmpty)
            {
                // The code treats the tip point as a screen point and converts it to this form's
                // client coordinates, which toolTip.Show uses for this window.
                Point pt = this.PointToClient(tipCoord);

                Size sz = TextRenderer.MeasureText(tipText, _sliderLimitLow.ToolTipFont);
                sz.Width += _sliderGamma.ToolTipFrame;
                sz.Height += _sliderGamma.ToolTipFrame;

                Point ptToolTip = pt;
                ptToolTip.X -= sz.Width / 2;
                // Moves the box up by the thumb size, one frame width and its own height so that
                // it clears the thumb.
                ptToolTip.Y -= _sliderGamma.ThumbSize + _sliderGamma.ToolTipFrame + sz.Height;

                // If not enough room above the trackbar?
                if (ptToolTip.Y < _sliderGamma.Top + _sliderGamma.ToolTipFrame)
                {
                    // Show it below the cursor.
                    ptToolTip.Y = pt.Y + this.Cursor.Size.Height;
                }

                this.toolTip.Show(tipText, this, ptToolTip, 500);
            }
        }

        /// <summary>
        /// Turns the lower slider's percent into the measurement at that fraction of the current
        /// slice, with three decimals and units. For example, slider 3 asks for fraction 0.03. It
        /// returns an empty string until a map exists.
        /// </summary>
        private string GetLimitLowString()
        {
            if (_tmm != null)
            {
                float temp = _sliderLimitLow.Value / 100f;

                uint direction = (uint)comboBoxDirection.SelectedIndex;
                uint measurementType = (uint)comboBoxMeasurementType.SelectedIndex;

                return (GetPixelMeasurement((uint)_sliceIdx, measurementType, direction, temp, _inclusionImage).ToString("n3") + " " + _units);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Same placement rule as UpdateGammaTip, using the lower slider's own thumb size, frame
        /// and font.
        /// </summary>
        private void UpdateLimitLowTip(object sender, string tipText, Point tipCoord)
        {
            if (!(tipText is null) && !tipCoord.IsEmpty)
            {
                Point pt = this.PointToClient(tipCoord);

                Size sz = TextRenderer.MeasureText(tipText, _sliderLimitLow.ToolTipFont);
                sz.Width += _sliderLimitLow.ToolTipFrame;
                sz.Height += _sliderLimitLow.ToolTipFrame;

                Point ptToolTip = pt;
                ptToolTip.X -= sz.Width / 2;
                ptToolTip.Y -= _sliderLimitLow.ThumbSize + _sliderLimitLow.ToolTipFrame + sz.Height;

                // If not enough room above the trackbar?
                if (ptToolTip.Y < _sliderLimitLow.Top + _sliderLimitLow.ToolTipFrame)
                {
                    // Show it below the cursor.
                    ptToolTip.Y = pt.Y + this.Cursor.Size.Height;
                }

                this.toolTip.Show(tipText, this, ptToolTip, 500);
            }
        }

        /// <summary>
        /// Same as GetLimitLowString but for the upper slider; for example, 96 asks for fraction
        /// 0.96.
        /// </summary>
        private string GetLimitHighString()
        {
            if (_tmm != null)
            {
                float temp = _sliderLimitHigh.Value / 100f;

                uint direction = (uint)comboBoxDirection.SelectedIndex;
                uint measurementType = (uint)comboBoxMeasurementType.SelectedIndex;

                return (GetPixelMeasurement((uint)_sliceIdx, measurementType, direction, temp, _inclusionImage).ToString("n3") + " " + _units);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Same placement rule, using the upper slider's measurements.
        /// </summary>
        private void UpdateLimitHighTip(object sender, string tipText, Point tipCoord)
        {
            if (!(tipText is null) && !tipCoord.IsEmpty)
            {
                Point pt = this.PointToClient(tipCoord);

                Size sz = TextRenderer.MeasureText(tipText, _sliderLimitHigh.ToolTipFont);
                sz.Width += _sliderLimitHigh.ToolTipFrame;
                sz.Height += _sliderLimitHigh.ToolTipFrame;

                Point ptToolTip = pt;
                ptToolTip.X -= sz.Width / 2;
                ptToolTip.Y -= _sliderLimitHigh.ThumbSize + _sliderLimitHigh.ToolTipFrame + sz.Height;

                // If not enough room above the trackbar?
                if (ptToolTip.Y < _sliderLimitHigh.Top + _sliderLimitHigh.ToolTipFrame)
                {
                    // Show it below the cursor.
                    ptToolTip.Y = pt.Y + this.Cursor.Size.Height;
                }

                this.toolTip.Show(tipText, this, ptToolTip, 500);
            }
        }

        /// <summary>
        /// Shared redraw that most controls call. It reads every slider, the blur settings, the
        /// measurement type and the direction, rebuilds the phase or motion slice at _sliceIdx, and
        /// shows it through ApplyMap. It does nothing until a map exists.
        /// </summary>
        private void _sliderTransparency_ValueChanged(object sender, EventArgs e)
        {
            if (_tmm != null)
            {
                // Percents become fractions; for example, 80 becomes 0.80.
                float lowerLimitFract = _sliderLimitLow.Value / 100f;
                float upperLimitFract = _sliderLimitHigh.Value / 100f;
                float transparencyFract = _sliderTransparency.Value / 100f;

                int kernelSize = 0;
                float kernelSigma = 0f;

                uint measurementType = (uint)comboBoxMeasurementType.SelectedIndex;
                uint direction = (uint)comboBoxDirection.SelectedIndex;

                if (checkBoxBlur.Checked)
                {
                    // The kernel size and sigma are parsed only when blur is on. Otherwise 0 is
                    // passed, which disables smoothing. Text that does not parse also disables it.
                    if (!int.TryParse(textBoxKernalSize.Text, out kernelSize) || !float.TryParse(textBoxSigma.Text, out kernelSigma))
                    {
                        kernelSize = 0;
                        kernelSigma = 0f;
                    }
                }

                // The phase view also honours both fill flags and the mask, so every view setting
                // reaches it too.
                if (checkBoxViewPhase.Checked)
                {
                    _phaseSlice = _tmm.PhaseSlice((uint)_sliceIdx, measurementType, direction, (uint)kernelSize, kernelSigma, lowerLimitFract, upperLimitFract, transparencyFract, checkBoxFillBelow.Checked, _inclusionImage, checkBoxFillAbove.Checked);
                    ApplyMap(_phaseSlice);
                }
                else
                {
                    SetMotionMapSlice((uint)_sliceIdx, measurementType, direction, (uint)kernelSize, kernelSigma, lowerLimitFract, upperLimitFract, transparencyFract, checkBoxFillBelow.Checked, checkBoxFillAbove.Checked, _inclusionImage);
                    ApplyMap(_motionSlice);
                }
            }
        }

        /// <summary>
        /// Redraws after a lower-limit change, in either view.
        /// </summary>
        private void _sliderLimitLow_ValueChanged(object sender, EventArgs e)
        {
            if (_tmm != null)
            {
                // Keeps the lower limit strictly below the upper one. For example, with upper at
                // 50, dragging lower to 60 sets it to 49. The check only runs while a map exists.
                if (_sliderLimitLow.Value >= _sliderLimitHigh.Value)
                {
                    _sliderLimitLow.Value = _sliderLimitHigh.Value - 1;
                }

                float lowerLimitFract = _sliderLimitLow.Value / 100f;
                float upperLimitFract = _sliderLimitHigh.Value / 100f;
                float transparencyFract = _sliderTransparency.Value / 100f;

                int kernelSize = 0;
                float kernelSigma = 0f;

                uint measurementType = (uint)comboBoxMeasurementType.SelectedIndex;
                uint direction = (uint)comboBoxDirection.SelectedIndex;

                if (checkBoxBlur.Checked)
                {
                    if (!int.TryParse(textBoxKernalSize.Text, out kernelSize) || !float.TryParse(textBoxSigma.Text, out kernelSigma))
                    {
                        kernelSize = 0;
                        kernelSigma = 0f;
                    }
                }

                if (checkBoxViewPhase.Checked)
                {
                    _phaseSlice = _tmm.PhaseSlice((uint)_sliceIdx, measurementType, direction, (uint)kernelSize, kernelSigma, lowerLimitFract, upperLimitFract, transparencyFract, checkBoxFillBelow.Checked, _inclusionImage, checkBoxFillAbove.Checked);
                    ApplyMap(_phaseSlice);
                }
                else
                {
                    SetMotionMapSlice((uint)_sliceIdx, measurementType, direction, (uint)kernelSize, kernelSigma, lowerLimitFract, upperLimitFract, transparencyFract, checkBoxFillBelow.Checked, checkBoxFillAbove.Checked, _inclusionImage);
                    ApplyMap(_motionSlice);
                }
            }
        }
        /// <summary>
        /// Redraws after an upper-limit change.
        /// </summary>
        private void _sliderLimitHigh_ValueChanged(object sender, EventArgs e)
        {
            if (_tmm != null)
            {
                // Mirror of the lower clamp: with lower at 40, dragging upper to 30 sets it to 41.
                if (_sliderLimitHigh.Value <= _sliderLimitLow.Value)
                {
                    _sliderLimitHigh.Value = _sliderLimitLow.Value + 1;
                }

                float lowerLimitFract = _sliderLimitLow.Value / 100f;
                float upperLimitFract = _sliderLimitHigh.Value / 100f;
                float transparencyFract = _sliderTransparency.Value / 100f;

                int kernelSize = 0;
                float kernelSigma = 0f;

                uint measurementType = (uint)comboBoxMeasurementType.SelectedIndex;
                uint direction = (uint)comboBoxDirection.SelectedIndex;

                if (checkBoxBlur.Checked)
                {
                    if (!int.TryParse(textBoxKernalSize.Text, out kernelSize) || !float.TryParse(textBoxSigma.Text, out kernelSigma))
                    {
                        kernelSize = 0;
                        kernelSigma = 0f;
                    }
                }

                // Only the motion view is redrawn here. With View Phase checked, the new upper
                // value is simply used at the next redraw.
                if (!checkBoxViewPhase.Checked)
                {
                    SetMotionMapSlice((uint)_sliceIdx, measurementType, direction, (uint)kernelSize, kernelSigma, lowerLimitFract, upperLimitFract, transparencyFract, checkBoxFillBelow.Checked, checkBoxFillAbove.Checked, _inclusionImage);
                    ApplyMap(_motionSlice);
                }
            }
        }
        /// <summary>
        /// Pushes the new gamma into an existing map and then redraws. Without a map, the slider
        /// value only takes effect when Calculate passes it to the new map.
        /// </summary>
        private void _sliderGamma_ValueChanged(object sender, EventArgs e)
        {
            float gamma = PercentToGamma(_sliderGamma.Value);

            if (_tmm != null)
            {
                _tmm.SetGamma(gamma);
            }

            _sliderTransparency_ValueChanged(sender, e);
        }

        /// <summary>
        /// Must be called before any calculation, because Calculate, Save and ApplyMap use
        /// _recProps and _imageFileAccess without null checks. It shows frame 0, then fits it to
        /// the panel using the new dimensions.
        /// </summary>
        public void SetProperties(ImageFileAccess imageFileAccess, RecordingProperties recProps)
        {
            _imageFileAccess = imageFileAccess;
            _recProps = recProps;
            _imageFileAccess.ReadImage(0, _recProps, true, out var timestamp, out var displayImage);
            _playbackImage.Image = displayImage;
            // Passes nulls because the resize handler ignores its arguments.
            panelImageControl_Resize(null, null);

            _imgIdx = 0;
        }
        /// <summary>
        /// Fits the image into the panel at the recording's aspect ratio, taking COLORBAR_PAD_RIGHT
        /// off the width when the colorbar is visible. For example, a 640x480 image (1.333) in a
        /// 768x566 panel (1.357) takes the height branch: height 566, width 754 less 75, which is
        /// 679, centred at x 44.
        /// </summary>
        private void panelImageControl_Resize(object sender, EventArgs e)
        {
            UInt16 imWidth = _recProps.Width;
            int imHeight = _recProps.Height;
            double imageRatio = (double)imWidth / imHeight;

            double ratio = (double)panelImageControl.Width / (double)panelImageControl.Height;
            if (imageRatio < ratio)
            {
                // Matches height, remaining space on either side of the control.

                _playbackImage.Height = panelImageControl.Height;
                if (_colorBar.Visible == true)
                {
                    _playbackImage.Width = (int)(panelImageControl.Height * imageRatio) - COLORBAR_PAD_RIGHT;
                }
                else
                {
                    _playbackImage.Width = (int)(panelImageControl.Height * imageRatio);
                }
                _playbackImage.Location = new Point((panelImageControl.Width - _playbackImage.Width) / 2, 0);
            }
            else
            {
                // Matches the width, remaining space on top or bottom of the control.

                if (_colorBar.Visible == true)
                {
                    // In the width branch the height follows the full panel width. For example, a
                    // 700x600 panel with a 1.333 image gives height 525 and y 37, while the width
                    // is 625 with the colorbar showing.
                    _playbackImage.Width = panelImageControl.Width - COLORBAR_PAD_RIGHT;
                }
                else
                {
                    _playbackImage.Width = panelImageControl.Width;
                }
                _playbackImage.Height = (int)(panelImageControl.Width / imageRatio);
                _playbackImage.Location = new Point(0, (panelImageControl.Height - _playbackImage.Height) / 2);
            }
            // Derived from the narrowed width, as in the example above: 640 divided by 679.
            _zoomRatio = (double)_recProps.Width / _playbackImage.Width;
        }

        /// <summary>
        /// Builds a map only when none exists; parameter edits dispose the old map, so clicking
        /// after an edit rebuilds. With a map already present, it only refreshes the spectrum and
        /// the overlay.
        /// </summary>
        private void buttonRecalculate_Click(object sender, EventArgs e)
        {
            uint measurementType = (uint)comboBoxMeasurementType.SelectedIndex;
            uint direction = (uint)comboBoxDirection.SelectedIndex;

            if (_tmm == null)
            {
                BuildMotionMap calcMotionMap = new BuildMotionMap(_logger);

                // Convert throws FormatException on text that is not a number, and nothing in this
                // handler catches it.
                float eigenMin = Convert.ToSingle(textBoxMinEigen.Text);
                float eigenMaxRatio = Convert.ToSingle(textBoxMaxEigenRatio.Text);
                float spatialSigma = Convert.ToSingle(textBoxSpatialSigma.Text);
                float gamma = PercentToGamma(_sliderGamma.Value);

                int downLvl = Convert.ToInt32(textBoxDownLevels.Text);
                int passes = Convert.ToInt32(textBoxPasses.Text);
                int medfilt = Convert.ToInt32(textBoxMedianFilterTaps.Text);

                // Legacy (index 0) uses the short constructor without optics or algorithm
                // settings. Calibrated also passes distance, focal length, pixel size, down
                // levels, eigen limits, spatial sigma and median taps.
                if (comboBoxMapType.SelectedIndex == 0)
                {
                    _tmm = new TensorMotionMapManaged(passes, (int)_recProps.TotalNumImages, _recProps.Width, _recProps.Height, (float)_recProps.Framerate, gamma);
                }
                else
                {
                    float distanceMeters;
                    // Feet are converted to meters, so 10 ft becomes 3.048 m. Any other unit is
                    // passed unchanged.
                    if (_recProps.DistanceUnits == QUAVIREX.Common.enDistanceUnits.Feet)
                    {
                        distanceMeters = 0.3048f * (float)(_recProps.Distance);
                    }
                    else
                    {
                        distanceMeters = (float)(_recProps.Distance);
                    }

                    _tmm = new TensorMotionMapManaged(passes, (int)_recProps.TotalNumImages, _recProps.Width, _recProps.Height, (float)_recProps.Framerate,
                        distanceMeters, (float)_recProps.FocalLength, (float)_recProps.PixelSize, gamma, downLvl, eigenMin, eigenMaxRatio, spatialSigma, medfilt);
                }

                // The progress dialog's result, checked next, decides whether the new map is kept.
                calcMotionMap.Process(_imageFileAccess, _recProps, _tmm);
                // Anything other than OK from the progress dialog discards the incomplete map.
                // No view is drawn in that case.
                if (calcMotionMap.DialogResult != System.Windows.Forms.DialogResult.OK)
                {
                    // User stopped calculation before it was complete
                    _tmm.Dispose();
                    _tmm = null;
                    return;
                }

                // Starts the view at the bin with the largest maximum. A result of 0 or less
                // leaves _sliceIdx and both slices as they were, so ApplyMap below may show an
                // older slice or nothing at all.
                int maxIdx = _tmm.MaxMaxSpectrumBin(measurementType, direction, _inclusionImage);
                if (maxIdx > 0)
                {
                    float maxFreq = _tmm.BinToFreq(maxIdx);
                    if (maxFreq >= 0)
                    {
                        _sliceIdx = maxIdx;
                        textBoxSetFrequency.Text = maxFreq.ToString("n2");

                        float lowerLimitFract = _sliderLimitLow.Value / 100f;
                        float upperLimitFract = _sliderLimitHigh.Value / 100f;
                        float transparencyFract = _sliderTransparency.Value / 100f;

                        int kernelSize = 0;
                        float kernelSigma = 0f;

                        // Unlike the slider handlers, bad blur text here throws instead of turning
                        // smoothing off.
                        if (checkBoxBlur.Checked)
                        {
                            kernelSize = Convert.ToInt32(textBoxKernalSize.Text);
                            kernelSigma = Convert.ToSingle(textBoxSigma.Text);
                        }

                        SetMotionMapSlice((uint)_sliceIdx, measurementType, direction, (uint)kernelSize, kernelSigma, lowerLimitFract, upperLimitFract, transparencyFract, checkBoxFillBelow.Checked, checkBoxFillAbove.Checked, _inclusionImage);
                        // Both slices are computed so that ApplyMap below can show whichever view
                        // is selected.
                        _phaseSlice = _tmm.PhaseSlice((uint)_sliceIdx, measurementType, direction, (uint)kernelSize, kernelSigma, lowerLimitFract, upperLimitFract, transparencyFract, checkBoxFillBelow.Checked, _inclusionImage, checkBoxFillAbove.Checked);
                    }
                }
            }

            // Runs whether or not the map was just rebuilt. A cancelled calculation discards its
            // map, so only a complete map reaches here.
            int nBins = _tmm.FreqBins();
            // One value per frequency bin, filled in by the spectrum call.
            float[] arMeasurments = new float[nBins];

            // Mode 0 plots the average spectrum. Every other mode, including StdDev, plots the
            // maximum here; the StdDev spectrum is only plotted by
            // comboBoxSpectrumMode_SelectedIndexChanged.
            if (comboBoxSpectrumMode.SelectedIndex == 0)
            {
                if (_tmm.AvgSpectrum(measurementType, direction, arMeasurments, _inclusionImage))
                {
                    spectrumPlotSimple1.DisplayData(arMeasurments, _tmm.DeltaFreq(), _units, QUAVIREX.Common.enFreqUnits.Hz);
                }
            }
            else
            {
                if (_tmm.MaxSpectrum(measurementType, direction, arMeasurments, _inclusionImage))
                {
                    spectrumPlotSimple1.DisplayData(arMeasurments, _tmm.DeltaFreq(), _units, QUAVIREX.Common.enFreqUnits.Hz);
                }
            }

            if (checkBoxViewPhase.Checked)
            {
                ApplyMap(_phaseSlice);
            }
            else
            {
                ApplyMap(_motionSlice);
            }
        }
        /// <summary>
        /// Scales a click from displayed pixels to recording pixels. For example, x 340 on a
        /// 679-wide image of a 640-wide recording gives 320.
        /// </summary>
        private void playbackImage_MouseClick(object? sender, MouseEventArgs? e)
        {
            var X = e.X;
            var Y = e.Y;

            // This is the relative x-position within our current image.
            int xPos = (int)((double)X * _recProps.Width / _playbackImage.Width);
            int yPos = (int)((double)Y * _recProps.Height / _playbackImage.Height);
        }

        /// <summary>
        /// Composites the overlay onto the background frame, swaps it into the picture box, then
        /// relabels and reticks the colorbar. A null slice, such as one never computed, leaves the
        /// display untouched.
        /// </summary>
        private void ApplyMap(Image<Bgra, byte>? mapSlice)
        {
            if (mapSlice == null)
            {
                return;
            }

            DateTime ts;
            Bitmap imgBmp;

            Bitmap mapBmp = mapSlice.AsBitmap();
            Rectangle rectDestImage = new Rectangle(0, 0, mapSlice.Width, mapSlice.Height);

            // The frame is read again on every redraw rather than cached, and it is disposed after
            // drawing.
            _imageFileAccess.ReadImage(_imgIdx, _recProps, true, out ts, out imgBmp);
            // The result has the slice's size. The frame is drawn from its top-left corner at
            // pixel scale, and blue shows wherever the frame does not cover.
            Bitmap result = new Bitmap(mapSlice.Width, mapSlice.Height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.Clear(Color.Blue);
                g.DrawImage(imgBmp, rectDestImage, 0, 0, mapSlice.Width, mapSlice.Height, GraphicsUnit.Pixel);

                //  Overlay the map image
                g.DrawImage(mapBmp, rectDestImage, 0, 0, mapSlice.Width, mapSlice.Height, GraphicsUnit.Pixel);
            }

            imgBmp?.Dispose();
            mapBmp.Dispose();

            // The new bitmap is assigned before the old one is disposed, so the picture box never
            // holds a disposed image.
            Image oldImage = _playbackImage.Image;
            _playbackImage.Image = result;
            oldImage?.Dispose();

            // The label follows the view: degrees for phase, measurement units for motion.
            if (checkBoxViewPhase.Checked)
            {
                _colorBarWidget.Label = "degrees";
            }
            else
            {
                _colorBarWidget.Label = _units;
            }

            SetColorBarTicks();
        }

        /// <summary>
        /// Docks the plot to fill panel4 once it loads, replacing the fixed designer size.
        /// </summary>
        private void spectrumPlotSimple1_Load(object sender, EventArgs e)
        {
            spectrumPlotSimple1.Dock = DockStyle.Fill;
        }

        private void comboBoxSpectrumMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // _recProps is needed for the bin width. This handler also runs during construction
            // and settings loading, before _recProps or a map exists.
            if (_recProps == null || _tmm == null)
            {
                return;
            }

            float[] arMeasurements = new float[_tmm.FreqBins()];

            uint measurementType = (uint)comboBoxMeasurementType.SelectedIndex;
            uint direction = (uint)comboBoxDirection.SelectedIndex;

            if (comboBoxSpectrumMode.SelectedIndex == 0)
            {
                if (_tmm != null && _tmm.AvgSpectrum(measurementType, direction, arMeasurements, _inclusionImage))
                {
                    // Bin width is frame rate divided by frame count; for example, 100 fps over
                    // 1000 frames gives 0.1 Hz. Calculate asks the map's DeltaFreq instead.
                    spectrumPlotSimple1.DisplayData(arMeasurements, (float)(_recProps.Framerate / _recProps.TotalNumImages), _units, QUAVIREX.Common.enFreqUnits.Hz);
                }
            }
            else if (comboBoxSpectrumMode.SelectedIndex == 1)
            {
                if (_tmm != null && _tmm.MaxSpectrum(measurementType, direction, arMeasurements, _inclusionImage))
                {
                    spectrumPlotSimple1.DisplayData(arMeasurements, (float)(_recProps.Framerate / _recProps.TotalNumImages), _units, QUAVIREX.Common.enFreqUnits.Hz);
                }
            }
            else
            {
                if (_tmm != null && _tmm.StdDevSpectrum(measurementType, direction, arMeasurements, _inclusionImage))
                {
                    spectrumPlotSimple1.DisplayData(arMeasurements, (float)(_recProps.Framerate / _recProps.TotalNumImages), _units, QUAVIREX.Common.enFreqUnits.Hz);
                }
            }

            // Only composite slices depend on the spectrum mode, so only they are redrawn here.
            if (comboBoxComposite.SelectedIndex != 0)
            {
                _sliderTransparency_ValueChanged(sender, e);
            }
        }

        /// <summary>
        /// Legacy hides the colorbar and disables the measurement type; Calibrated reverses both.
        /// The resize then gives the image the freed space or reserves room for the bar.
        /// </summary>
        private void comboBoxMapType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxMapType.SelectedIndex == 0)
            {
                comboBoxMeasurementType.Enabled = false;
                _colorBar.Visible = false;

                if (_recProps != null)
                {
                    panelImageControl_Resize(null, null);
                }
            }
            else
            {
                comboBoxMeasurementType.Enabled = true;
                _colorBar.Visible = true;

                if (_recProps != null)
                {
                    panelImageControl_Resize(null, null);
                }
            }

            // The map type is fixed when the map is built, so any existing map is discarded and
            // the image is cleared until the next Calculate.
            if (_tmm != null)
            {
                _tmm.Dispose();
                _tmm = null;
                _playbackImage.Image = null;
            }
        }

        private void buttonSetFrequency_Click(object sender, EventArgs e)
        {
            if (_tmm == null)
            {
                return;
            }

            // Reads the frequency from the spectrum plot's cursor, not from the text box.
            // textBoxSetFrequency_KeyDown copies the typed value into the cursor before calling
            // here.
            int idx = _tmm.FreqToBin((float)spectrumPlotSimple1.SelectedFrequency);

            // idx == -1 if the frequency was not present in the motion map calculation
            if (idx >= 0)
            {
                float lowerLimitFract = _sliderLimitLow.Value / 100f;
                float upperLimitFract = _sliderLimitHigh.Value / 100f;
                float transparencyFract = _sliderTransparency.Value / 100f;

                int kernelSize = 0;
                float kernelSigma = 0f;

                uint measurementType = (uint)comboBoxMeasurementType.SelectedIndex;
                uint direction = (uint)comboBoxDirection.SelectedIndex;

                // Bad blur text throws here, as it does in Calculate.
                if (checkBoxBlur.Checked)
                {
                    kernelSize = Convert.ToInt32(textBoxKernalSize.Text);
                    kernelSigma = Convert.ToSingle(textBoxSigma.Text);
                }

                _sliceIdx = idx;
                // Echoes the chosen frequency with two decimals.
                textBoxSetFrequency.Text = spectrumPlotSimple1.SelectedFrequency.ToString("n2");
                // Both slices are rebuilt for the new bin so that either view can be shown.
                SetMotionMapSlice((uint)_sliceIdx, measurementType, direction, (uint)kernelSize, kernelSigma, lowerLimitFract, upperLimitFract, transparencyFract, checkBoxFillBelow.Checked, checkBoxFillAbove.Checked, _inclusionImage);
                _phaseSlice = _tmm.PhaseSlice((uint)_sliceIdx, measurementType, direction, (uint)kernelSize, kernelSigma, lowerLimitFract, upperLimitFract, transparencyFract, checkBoxFillBelow.Checked, _inclusionImage, checkBoxFillAbove.Checked);

                if (checkBoxViewPhase.Checked)
                {
                    ApplyMap(_phaseSlice);
                }
                else
                {
                    ApplyMap(_motionSlice);
                }
            }
        }

        /// <summary>
        /// Swaps the colorbar even without a map, so the legend already matches the view when a map
        /// is calculated.
        /// </summary>
        private void checkBoxViewPhase_MouseCaptureChanged(object sender, EventArgs e)
        {
            if (checkBoxViewPhase.Checked)
            {
                SetPhaseColorBar();
            }
            else
            {
                SetMotionColorBar();
            }

            if (_tmm == null)
            {
                return;
            }

            float lowerLimitFract = _sliderLimitLow.Value / 100f;
            float upperLimitFract = _sliderLimitHigh.Value / 100f;
            float transparencyFract = _sliderTransparency.Value / 100f;

            int kernelSize = 0;
            float kernelSigma = 0f;

            uint measurementType = (uint)comboBoxMeasurementType.SelectedIndex;
            uint direction = (uint)comboBoxDirection.SelectedIndex;

            // Bad blur text throws here, unlike in the slider handlers.
            if (checkBoxBlur.Checked)
            {
                kernelSize = Convert.ToInt32(textBoxKernalSize.Text);
                kernelSigma = Convert.ToSingle(textBoxSigma.Text);
            }

            if (checkBoxViewPhase.Checked)
            {
                _phaseSlice = _tmm.PhaseSlice((uint)_sliceIdx, measurementType, direction, (uint)kernelSize, kernelSigma, lowerLimitFract, upperLimitFract, transparencyFract, checkBoxFillBelow.Checked, _inclusionImage, checkBoxFillAbove.Checked);
                ApplyMap(_phaseSlice);
            }
            else
            {
                SetMotionMapSlice((uint)_sliceIdx, measurementType, direction, (uint)kernelSize, kernelSigma, lowerLimitFract, upperLimitFract, transparencyFract, checkBoxFillBelow.Checked, checkBoxFillAbove.Checked, _inclusionImage);
                ApplyMap(_motionSlice);
            }
        }

        /// <summary>
        /// The map is built with the eigen settings, so any edit, even a single keystroke, discards
        /// it. The image is cleared so that no overlay from the old settings stays on screen.
        /// </summary>
        private void textBoxMinEigen_TextChanged(object sender, EventArgs e)
        {
            // Delete tmm so that there isn't a lot of unmanaged memory floating around in the background
            if (_tmm != null)
            {
                _tmm.Dispose();
                _tmm = null;
                _playbackImage.Image = null;
            }
        }

        /// <summary>
        /// Linear mapping with a slope of 1/33 per percent: 25 gives 1.0, 58 gives 2.0, 1 gives
        /// about 0.27 and 100 about 3.27.
        /// </summary>
        private float PercentToGamma(int percent)
        {
            return (1f + ((percent - 25) / 33f));
        }

        /// <summary>
        /// Inverse of PercentToGamma with rounding. 2.0 gives 58, and 1.5 gives 41.5, which
        /// Math.Round takes to the even value 42.
        /// </summary>
        private int GammaToPercent(float gamma)
        {
            return (int)Math.Round(25f + (33f * (gamma - 1f)));
        }

        /// <summary>
        /// Loads settings when the window is shown and saves them when it is hidden, using
        /// motionConfig.json in the process's current directory. It then refits the image in both
        /// cases.
        /// </summary>
        private void MotionMap_VisibleChanged(object sender, EventArgs e)
        {
            string filename = "motionConfig.json";

            if (this.Visible)
            {
                try
                {
                    // Any failure lands in the catch, including a missing file or bad JSON.
                    // Controls assigned before the failure keep their new values.
                    FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                    MemoryStream data = new MemoryStream();
                    fileStream.CopyTo(data);
                    MotionMapConfiguration recoveredConfig = JsonConvert.DeserializeObject<MotionMapConfiguration>(Encoding.UTF8.GetString(data.ToArray()), new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None });

                    // Each assignment can raise its control's handler. Text changes discard _tmm,
                    // slider and combo changes redraw, and a map-type change disposes any existing
                    // map.
                    textBoxMinEigen.Text = recoveredConfig.MinEigenValues.ToString();
                    textBoxMaxEigenRatio.Text = recoveredConfig.MaxEigenRatio.ToString();
                    textBoxSpatialSigma.Text = recoveredConfig.SpatialSigma.ToString();
                    _sliderGamma.Value = GammaToPercent(recoveredConfig.GammaCorrection);
                    textBoxDownLevels.Text = recoveredConfig.DownLevels.ToString();
                    textBoxKernalSize.Text = recoveredConfig.KernelSize.ToString();
                    textBoxMedianFilterTaps.Text = recoveredConfig.MedianFilterTaps.ToString();
                    textBoxSigma.Text = recoveredConfig.KernelSigma.ToString();
                    textBoxPasses.Text = recoveredConfig.Passes.ToString();
                    checkBoxBlur.Checked = recoveredConfig.KernelEnable;
                    // Lower is applied before upper. When a map exists, a saved lower at or above
                    // the current upper is pulled down; for example, current upper 50 and saved
                    // lower 60 give 49.
                    _sliderLimitLow.Value = recoveredConfig.LimitLow;
                    _sliderLimitHigh.Value = recoveredConfig.LimitHigh;
                    _sliderTransparency.Value = recoveredConfig.Transparency;
                    checkBoxFillBelow.Checked = recoveredConfig.FillBelow;
                    comboBoxMapType.SelectedIndex = recoveredConfig.MapType;
                    comboBoxMeasurementType.SelectedIndex = recoveredConfig.MeasurementType;
                    comboBoxSpectrumMode.SelectedIndex = recoveredConfig.SpectrumMode;
                    comboBoxDirection.SelectedIndex = recoveredConfig.Direction;

                    fileStream.Close();
                }
                catch
                {
                    Console.WriteLine("Unable to read MotionMap configuration!");
                }
            }
            else
            {
                // Save configuration

                try
                {
                    // Gamma is saved through PercentToGamma, so reloading through GammaToPercent
                    // restores the same slider position. Fill Above and Composite are not part of
                    // the saved settings.
                    MotionMapConfiguration activeConfig = new MotionMapConfiguration();

                    activeConfig.MinEigenValues = Convert.ToSingle(textBoxMinEigen.Text);
                    activeConfig.MaxEigenRatio = Convert.ToSingle(textBoxMaxEigenRatio.Text);
                    activeConfig.SpatialSigma = Convert.ToSingle(textBoxSpatialSigma.Text);
                    activeConfig.GammaCorrection = PercentToGamma(_sliderGamma.Value);
                    activeConfig.DownLevels = Convert.ToInt32(textBoxDownLevels.Text);
                    activeConfig.MedianFilterTaps = Convert.ToInt32(textBoxMedianFilterTaps.Text);
                    activeConfig.KernelSize = Convert.ToInt32(textBoxKernalSize.Text);
                    activeConfig.KernelSigma = Convert.ToSingle(textBoxSigma.Text);
                    activeConfig.KernelEnable = checkBoxBlur.Checked;
                    activeConfig.Passes = Convert.ToInt32(textBoxPasses.Text);
                    activeConfig.LimitLow = _sliderLimitLow.Value;
                    activeConfig.LimitHigh = _sliderLimitHigh.Value;
                    activeConfig.Transparency = _sliderTransparency.Value;
                    activeConfig.FillBelow = checkBoxFillBelow.Checked;
                    activeConfig.MapType = comboBoxMapType.SelectedIndex;
                    activeConfig.MeasurementType = comboBoxMeasurementType.SelectedIndex;
                    activeConfig.SpectrumMode = comboBoxSpectrumMode.SelectedIndex;
                    activeConfig.Direction = comboBoxDirection.SelectedIndex;

                    // FileMode.Create replaces any existing settings file.
                    FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
                    string jsonString = JsonConvert.SerializeObject(activeConfig, Formatting.Indented, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.All });
                    byte[] saveBytes = Encoding.UTF8.GetBytes(jsonString);
                    fileStream.Write(saveBytes, 0, jsonString.Length);
                    fileStream.Close();
                }
                catch
                {
                    Console.WriteLine("Unable to write MotionMap configuration!");
                }
            }

            panelImageControl_Resize(null, null);
        }

        /// <summary>
        /// Down-sample levels are a build input for Calibrated maps, so any edit discards the
        /// current map.
        /// </summary>
        private void textBoxDownLevels_TextChanged(object sender, EventArgs e)
        {
            // Delete tmm so that there isn't a lot of unmanaged memory floating around in the background
            if (_tmm != null)
            {
                _tmm.Dispose();
                _tmm = null;
                _playbackImage.Image = null;
            }
        }

        /// <summary>
        /// Direction affects both the spectrum and the slice, so both are refreshed. For composite
        /// maps the spectrum handler also redraws, so the slice is drawn twice.
        /// </summary>
        private void comboBoxDirection_SelectedIndexChanged(object sender, EventArgs e)
        {
            comboBoxSpectrumMode_SelectedIndexChanged(sender, e);
            _sliderTransparency_ValueChanged(sender, e);
        }

        /// <summary>
        /// The eigen ratio is a build input, so any edit discards the current map.
        /// </summary>
        private void textBoxMaxEigenRatio_TextChanged(object sender, EventArgs e)
        {
            // Delete tmm so that there isn't a lot of unmanaged memory floating around in the background
            if (_tmm != null)
            {
                _tmm.Dispose();
                _tmm = null;
                _playbackImage.Image = null;
            }
        }

        /// <summary>
        /// Spatial sigma is also a build input and uses the same discard step.
        /// </summary>
        private void textBoxSpatialSigma_TextChanged(object sender, EventArgs e)
        {
            textBoxMaxEigenRatio_TextChanged(sender, e);
        }

        /// <summary>
        /// Legacy maps have no units. Calibrated maps use peak-to-peak mils for measurement index 0
        /// and peak inches per second for any other index.
        /// </summary>
        private void SetUnits()
        {
            if (comboBoxMapType.SelectedIndex == 0)
            {
                _units = "";
            }
            else
            {
                if (comboBoxMeasurementType.SelectedIndex == 0)
                {
                    _units = "mils Pk-Pk";
                }
                else
                {
                    _units = "in/sec Pk";
                }
            }
        }

        /// <summary>
        /// Units are updated first so that the spectrum plot and colorbar label pick up the new
        /// value.
        /// </summary>
        private void comboBoxMeasurementType_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetUnits();
            comboBoxSpectrumMode_SelectedIndexChanged(sender, e);
            _sliderTransparency_ValueChanged(sender, e);
        }

        /// <summary>
        /// Fill flags are read at redraw time, so a redraw is all that is needed.
        /// </summary>
        private void checkBoxFillBelow_MouseCaptureChanged(object sender, EventArgs e)
        {
            _sliderTransparency_ValueChanged(sender, e);
        }

        /// <summary>
        /// Blur settings are read at redraw time, so a redraw is all that is needed.
        /// </summary>
        private void checkBoxBlur_MouseCaptureChanged(object sender, EventArgs e)
        {
            _sliderTransparency_ValueChanged(sender, e);
        }

        /// <summary>
        /// The pass count is a build input, so any edit discards the current map.
        /// </summary>
        private void textBoxPasses_TextChanged(object sender, EventArgs e)
        {
            // Delete tmm so that there isn't a lot of unmanaged memory floating around in the background
            if (_tmm != null)
            {
                _tmm.Dispose();
                _tmm = null;
                _playbackImage.Image = null;
            }
        }

        /// <summary>
        /// Does nothing until a map exists, and _inclusionImage keeps its previous value in that
        /// case.
        /// </summary>
        private void checkBoxExclusion_MouseCaptureChanged(object sender, EventArgs e)
        {
            if (_tmm != null)
            {
                if (checkBoxExclusion.Checked)
                {
                    // The mask is sized from the map. For 640x480, rows 120 to 360 and columns 160
                    // to 480, bounds included, are set to 1.
                    Image<Gray, byte> inclusion = new Image<Gray, byte>(_tmm.Width, _tmm.Height);
                    for (int row = 0; row < inclusion.Rows; ++row)
                    {
                        for (int col = 0; col < inclusion.Cols; ++col)
                        {
                            if (row >= (_tmm.Height / 4) && row <= (3 * _tmm.Height / 4) && col >= (_tmm.Width / 4) && col <= (3 * _tmm.Width / 4))
                            {
                                inclusion.Data[row, col, 0] = 1;
                            }
                            else
                            {
                                inclusion.Data[row, col, 0] = 0;
                            }
                        }
                    }
                    // The clone gives _inclusionImage its own copy, separate from the local image.
                    _inclusionImage = inclusion.Mat.Clone();
                }
                else
                {
                    // An empty mask returns calculations to the unmasked region.
                    Mat inclusion = new Mat();
                    _inclusionImage = inclusion.Clone();
                }

                // The mask changes both the spectrum and the slice, so both are refreshed.
                comboBoxSpectrumMode_SelectedIndexChanged(sender, e);
                _sliderTransparency_ValueChanged(sender, e);
            }
        }

        /// <summary>
        /// Saves next to the recording's other derived files, reusing the recording's base name
        /// with a .cmm extension; for example, "run7.dat" becomes "run7.cmm". The path is built
        /// even without a map, but nothing is written in that case.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            string filepath = _imageFileAccess.GetDivFilesDirectory();
            string filename = Path.GetFileName(Path.ChangeExtension(_imageFileAccess.GetFilename(), ".cmm"));
            string savePath = Path.Combine(filepath,  filename);

            if (this._tmm != null)
            {
                _tmm.SaveMap(savePath);
            }
        }

        private void textBoxPhaseBitMask_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                try
                {
                    // Bad or overflowing text, or a missing map, ends in the catch and shows the
                    // message.
                    int mask = Convert.ToInt32(textBoxPhaseBitMask.Text);

                    _tmm.SetDefaultPhaseColorMap(mask);

                    // Redraws so that the new phase colors appear.
                    _sliderTransparency_ValueChanged(sender, e);
                }
                catch
                {
                    MessageBox.Show("Invalid phase bit mask");
                }
            }
        }

        private void textBoxSetFrequency_KeyDown(object sender, KeyEventArgs e)
        {
            // Runs when Enter is pressed. Only text that parses as a number moves the spectrum
            // cursor and selects that frequency.
            double frequency;
            if (e.KeyCode != Keys.Enter || !double.TryParse(textBoxSetFrequency.Text, out frequency))
            {
                return;
            }

            // The cursor is set first because buttonSetFrequency_Click reads the frequency from
            // the cursor.
            spectrumPlotSimple1.SelectedFrequency = frequency;
            buttonSetFrequency_Click(sender, e);
        }

        /// <summary>
        /// The median filter taps are a build input, so any edit discards the current map.
        /// </summary>
        private void textBoxMedianFilterTaps_TextChanged(object sender, EventArgs e)
        {
            // Delete tmm so that there isn't a lot of unmanaged memory floating around in the background
            if (_tmm != null)
            {
                _tmm.Dispose();
                _tmm = null;
                _playbackImage.Image = null;
            }
        }

        /// <summary>
        /// Composite changes what SetMotionMapSlice draws. The spectrum handler only redraws when
        /// Composite is on, and the second call also covers switching it off.
        /// </summary>
        private void comboBoxComposite_SelectedIndexChanged(object sender, EventArgs e)
        {
            comboBoxSpectrumMode_SelectedIndexChanged(sender, e);
            _sliderTransparency_ValueChanged(sender, e);
        }

        private void textBoxSetFrequency_TextChanged(object sender, EventArgs e)
        {

        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The fill-above flag is read at redraw time, so a redraw is all that is needed.
        /// </summary>
        private void checkBoxFillAbove_MouseCaptureChanged(object sender, EventArgs e)
        {
            _sliderTransparency_ValueChanged(sender, e);
        }
    }
}
