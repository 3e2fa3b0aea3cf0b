using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUAVIREX.Shared.Controls.SegmentedObjects;
using Xunit;

namespace Plots.Tests
{
    public class PipingThresholdPlotTests
    {
        [Fact]
        public void Spectrum_is_drawn_above_the_fault_limit_where_it_exceeds_it_and_below_the_alert_limit_where_it_does_not()
        {
            // 2 Hz bins up to 198 Hz (the limits are finite up to 300 Hz). Up to 98 Hz the spectrum is
            // 10 in/s, over the fault limit there (at most 2.8 in/s); above it is 0.01 in/s, under the
            // alert limit everywhere (at least 0.12 in/s).
            float[] spectrum = Enumerable.Range(0, 100).Select(i => i < 50 ? 10f : 0.01f).ToArray();

            using (Form form = new Form { ClientSize = new Size(800, 600) })
            {
                PipingThresholdPlot plot = new PipingThresholdPlot();
                form.Controls.Add(plot);
                form.Show();
                plot.LoadSpectrum(spectrum, 2f);

                using (Bitmap bitmap = PlotPixels.Render(plot.Controls[0]))
                {
                    // Column at 30 % of the width lies near 50 Hz, the one at 80 % near 160 Hz.
                    int low = bitmap.Width * 30 / 100;
                    int high = bitmap.Width * 80 / 100;

                    var blueLow = PlotPixels.RowsIn(bitmap, low, PlotPixels.IsBlue);
                    var redLow = PlotPixels.RowsIn(bitmap, low, PlotPixels.IsRed);
                    var yellowLow = PlotPixels.RowsIn(bitmap, low, PlotPixels.IsYellow);
                    Assert.True(blueLow.Any() && redLow.Any() && yellowLow.Any(), "spectrum and both limits are drawn");
                    Assert.True(blueLow.Max() < redLow.Min(), "spectrum lies above the fault limit");
                    Assert.True(redLow.Max() < yellowLow.Min(), "fault limit lies above the alert limit");

                    var blueHigh = PlotPixels.RowsIn(bitmap, high, PlotPixels.IsBlue);
                    var yellowHigh = PlotPixels.RowsIn(bitmap, high, PlotPixels.IsYellow);
                    Assert.True(blueHigh.Any() && yellowHigh.Any(), "spectrum and alert limit are drawn");
                    Assert.True(yellowHigh.Max() < blueHigh.Min(), "spectrum lies below the alert limit");
                }
            }
        }
    }
}
