using System.Drawing;
using System.Linq;
using QUAVIREX.Calculations;
using Xunit;

namespace EmguCV.Tests
{
    /// <summary>021's shaft-edge search as ProcessDisplacement runs it: contrast stretch, adaptive threshold,
    /// erode/dilate with a long flat element, blur, then the longest connected edge.</summary>
    public class EdgeFeatureTests
    {
        [Fact]
        public void LongDarkLineIsFoundAndAShortMarkIsDropped()
        {
            const int w = 160, h = 64;
            var frame = Enumerable.Repeat((ushort)3000, w * h).ToArray();
            for (int y = 30; y <= 32; y++)
                for (int x = 10; x < 150; x++) frame[y * w + x] = 500;   // the shaft edge: 140 px long
            for (int y = 50; y <= 52; y++)
                for (int x = 60; x < 70; x++) frame[y * w + x] = 500;    // a mark shorter than the element (w / 5)

            var gray = ShaftDispCalcs.AdjustThreshold(frame, w, h);
            PointF[] edge = ShaftDispCalcs.FindFeatures(null, true, gray);

            Assert.NotNull(edge);
            // The even-width element (32 px, anchor 16) leaves the opened run at 12..151, 2 px right of the
            // line; the 2 x 2 blur then takes the line's top row and the run's first column below 255.
            Assert.Equal(new float[] { 31, 32 }, edge.Select(p => p.Y).Distinct().ToArray());
            Assert.Equal(13, edge.Min(p => p.X));
            Assert.Equal(151, edge.Max(p => p.X));
        }

        [Fact]
        public void WideDarkVerticalLineKeepsEveryColumnOfTheEdge()
        {
            const int w = 64, h = 160;
            var frame = Enumerable.Repeat((ushort)3000, w * h).ToArray();
            for (int y = 10; y < 150; y++)
                for (int x = 30; x <= 32; x++) frame[y * w + x] = 500;   // the shaft edge: 3 px wide, 140 px long

            var gray = ShaftDispCalcs.AdjustThreshold(frame, w, h);
            PointF[] edge = ShaftDispCalcs.FindFeatures(null, false, gray);

            Assert.NotNull(edge);
            // As above, turned: the blur takes the line's first column, and the column segments that
            // start side by side join into one edge.
            Assert.Equal(new float[] { 31, 32 }, edge.Select(p => p.X).Distinct().ToArray());
        }
    }
}
