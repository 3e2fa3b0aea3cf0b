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
                    int left = bitmap.Width, right = -1, columns = 0, top = bitmap.Height, bottom = -1;
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        var rows = PlotPixels.RowsIn(bitmap, x, PlotPixels.IsBlue);
                        if (rows.Any())
                        {
                            left = System.Math.Min(left, x);
                            right = x;
                            columns++;
                            top = System.Math.Min(top, rows.Min());
                            bottom = System.Math.Max(bottom, rows.Max());
                        }
                    }

                    Assert.True(right - left > bitmap.Width * 8 / 10, "the chirp spans the time axis");
                    Assert.True(columns > (right - left) * 95 / 100, "the line is unbroken");
                    Assert.True(bottom - top > bitmap.Height * 7 / 10, "the chirp swings over the value axis");
                }
            }
        }

        [Fact]
        public void Chirp_opens_as_the_modal_shaker_opens_it_at_its_rate_and_up_to_half_the_frame_rate()
        {
            // The Modal job's Create button: 16000 Hz, from 10 Hz to half of 240 fps, for 1 s.
            using (ChirpCreator dialog = new ChirpCreator(16000, 10, 120, 1))
            {
                dialog.Show();
                Assert.Equal(120m, dialog.Controls.Find("numStopFreq", true).OfType<System.Windows.Forms.NumericUpDown>().Single().Value);
                Assert.Equal("16000", dialog.Controls.Find("cbSampleRate", true).OfType<System.Windows.Forms.ComboBox>().Single().SelectedItem);
                PlotView view = dialog.Controls.OfType<PlotView>().Single();
                Assert.Equal(16000, ((LineSeries)view.Model.Series.Single()).Points.Count);
            }
        }
    }
}
