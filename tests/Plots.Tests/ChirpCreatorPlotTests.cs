using System.Drawing;
using System.Linq;
using OxyPlot.Series;
using OxyPlot.WindowsForms;
using RecordingViewer.ModalRevised;
using Xunit;

namespace Plots.Tests
{
    public class ChirpCreatorPlotTests
    {
        [Fact]
        public void Chirp_is_drawn_over_the_whole_time_axis_and_its_full_swing()
        {
            // 1 s at 8000 Hz from 10 to 100 Hz: 8000 samples of a sine swinging between -1 and 1.
            using (ChirpCreator dialog = new ChirpCreator(8000, 10, 100, 1))
            {
                // Load builds the chirp and hands its model to the plot view.
                dialog.Show();
                PlotView view = dialog.Controls.OfType<PlotView>().Single();
                Assert.Equal(8000, ((LineSeries)view.Model.Series.Single()).Points.Count);

                using (Bitmap bitmap = PlotPixels.Render(view))
                {
                    var blue = Enumerable.Range(0, bitmap.Width)
                        .Select(x => PlotPixels.RowsIn(bitmap, x, PlotPixels.IsBlue))
                        .Select((rows, x) => (x, rows))
                        .Where(c => c.rows.Any())
                        .ToList();
                    Assert.NotEmpty(blue);

                    int left = blue.First().x, right = blue.Last().x;
                    Assert.True(right - left > bitmap.Width * 8 / 10, "the chirp spans the time axis");
                    Assert.True(blue.Count > (right - left) * 95 / 100, "the line is unbroken");
                    int top = blue.Min(c => c.rows.Min()), bottom = blue.Max(c => c.rows.Max());
                    Assert.True(bottom - top > bitmap.Height * 7 / 10, "the chirp swings over the value axis");
                }
            }
        }
    }
}
