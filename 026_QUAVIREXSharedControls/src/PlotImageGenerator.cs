/*
 * Turns raw waveform or spectrum samples into images of fixed-size plots. Each generator converts
 * the data for display from fixed mils/s source units into the um/s family for the given unit
 * system. It then builds a throwaway plot control, draws into it, clones the control's bitmap and
 * disposes the control, so the image outlives it. AddTitleToImage puts a title band, sized by
 * LabelHeight, above any image.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using QUAVIREX.Shared.Controls;

namespace QUAVIREX.Shared.Controls
{
    public static class PlotImageGenerator
    {
        
        public const int PlotHeight = 250;
        public const int PlotWidth = 560;
        public const int PlotTitleHeight = 20;
        /// <summary>
        /// Each read creates a new Font, and a new Brush for LabelBrush.
        /// </summary>
        public static Font LabelFont => new Font("Segoe UI", 11.25f, FontStyle.Regular);
        public static Brush LabelBrush => new SolidBrush(Color.Black);
        /// <summary>
        /// Returns (null, null) for null data. Otherwise it returns the bitmap together with the
        /// original, unconverted input array.
        /// </summary>
        public static (Bitmap plotImage, float[] dataArray) GenerateWaveformPlotBitmap(
    
            float[] data,
            double frameRate,
            enUnitSystem unitSystem)
        {
            Bitmap _plotImage = null;
            if (data == null)
            {
                return (_plotImage, data);
            }

            float T = 0;
            string displayUnits = string.Empty;

            enAmplitudeUnits SourceAmpUnits = enAmplitudeUnits.milliinchespersecond;
            bool AutoScale = true;

            // Sample period from frame rate, e.g. 1000 frames/s gives 0.001 s.
            T = 1 / (float)frameRate;

            var dispArray = WaveformHelper.ConvertWfrmForDisplay(
                data,
                T,
                SourceAmpUnits,
                enAmplitudeUnits.micrometerspersecond,
                unitSystem,
                false,
                out var unit);
            DisplacementCalcs.AdjustDC(dispArray);

            displayUnits = WaveformHelper.WfrmBaseUnitString(
            enAmplitudeUnits.micrometerspersecond,
                unitSystem,
                displayUnits);
            // A new ThreadLocal and control are built on every call and disposed before return, so
            // no plot control is shared between calls or threads.
            var waveformPlot = new ThreadLocal<WaveformPlotSimple>(() => new WaveformPlotSimple() { Dock = DockStyle.Fill, Height = PlotHeight, Width = PlotWidth });
            waveformPlot.Value.DisplayData(dispArray, T, $"Amplitude ({displayUnits})", AutoScale);
            // Cloned because the control and its bitmap are disposed on the next lines.
            _plotImage = (Bitmap)waveformPlot.Value.GetBitmap().Clone();
            waveformPlot.Value.Dispose();
            waveformPlot.Dispose();
            dispArray = null;
            return (_plotImage, data);
        }

        /// <summary>
        /// Unlike the waveform version, it returns a copy of the converted display values, not the
        /// input.
        /// </summary>
        public static (Bitmap plotImage, float[] dataArray) GenerateSpectrumPlotBitmap(
            float[] data,
            double frameRate,
            enUnitSystem unitSystem,
            enUnitMode unitModeDisp,
            enFreqUnits freqUnits)
        {
            Bitmap _plotImage = null;
            if (data == null)
            {
                return (_plotImage, data);
            }

            // The second unit mode is Linear for English units and dB otherwise; the caller's mode
            // comes first.
            var enOtherUnitMode = unitSystem == enUnitSystem.English
                ? enUnitMode.Linear
                : enUnitMode.dB;
            var enSpectraUnitMode = new enUnitMode[]
            {
                unitModeDisp,
                enOtherUnitMode
            };
            
            enAmplitudeUnits SourceAmpUnits = enAmplitudeUnits.milliinchespersecond;
            float DeltaF, T = 0;
            bool AutoScale = true;
            string displayUnits = string.Empty;

            T = 1 / (float)frameRate;
            // Frequency step is 1/(2·T·N), e.g. 1000 frames/s and 500 bins give 1/(0.001·2·500) =
            // 1.
            DeltaF = (float)1 / (T * 2 * data.Length);

            var dataDisplay = SpectrumHelper.ConvertSpecForDisplay(
                data,
                DeltaF,
                enSpectraUnitMode,
                SourceAmpUnits,
                enAmplitudeUnits.micrometerspersecond,
                unitSystem,
                false,
                out var unit);
            displayUnits = SpectrumHelper.SpecAmplUnitString(
            enAmplitudeUnits.micrometerspersecond,
                unitSystem,
                enSpectraUnitMode,
                true,
                displayUnits);
            
            var data2 = new float[dataDisplay.Length];
            Array.Copy(dataDisplay, data2, dataDisplay.Length);
            var spectrumPlot = new ThreadLocal<SpectrumPlotSimple>(() => new SpectrumPlotSimple() { Dock = DockStyle.Fill, Height = PlotHeight, Width = PlotWidth });
            spectrumPlot.Value.DisplayData(data2, DeltaF, displayUnits, freqUnits);
            _plotImage = (Bitmap)spectrumPlot.Value.GetBitmap().Clone();
            spectrumPlot.Value.Dispose();
            spectrumPlot.Dispose();
            return (_plotImage, data2);
        }

        /// <summary>
        /// The result is as wide as the image and taller by one label height. The title is drawn at
        /// (2, 0) on a ControlLight fill and the image below it. The input image is not disposed.
        /// </summary>
        public static Bitmap AddTitleToImage(Image image, string title)
        {
            var titleHeight = LabelHeight;
            var plotWithTitle = new Bitmap(image.Width, image.Height + titleHeight);
            using (var backgroundBrush = new SolidBrush(SystemColors.ControlLight))
            {
                using (var graphics = Graphics.FromImage(plotWithTitle))
                {
                    graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    graphics.FillRectangle(backgroundBrush,
                        new Rectangle(0, 0, plotWithTitle.Width, plotWithTitle.Height));
                    graphics.DrawString(title, LabelFont, LabelBrush, 2f, 0f);
                    graphics.DrawImage(image, 0, titleHeight, image.Width, image.Height);
                }
            }

            return plotWithTitle;
        }
        
        /// <summary>
        /// Height of a single "X" in LabelFont with no padding, recomputed on each read.
        /// </summary>
        public static int LabelHeight
        {
            get
            {
                System.Drawing.Size MaxSz = new System.Drawing.Size(Int32.MaxValue, Int32.MaxValue);
                System.Windows.Forms.TextFormatFlags TxtFlags = System.Windows.Forms.TextFormatFlags.NoPadding;
                return System.Windows.Forms.TextRenderer.MeasureText("X", LabelFont, MaxSz, TxtFlags).Height;
            }
        }
    }
}
