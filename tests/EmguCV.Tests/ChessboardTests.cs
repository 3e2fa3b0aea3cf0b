using System;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;
using StereoCalibrator.CalibrationCalcs;
using Xunit;

namespace EmguCV.Tests
{
    /// <summary>003's chessboard search (half scale, corners drawn back at full scale).</summary>
    public class ChessboardTests
    {
        [Fact]
        public void InnerCornersOfADrawnBoardAreFoundAndDrawn()
        {
            // 8 x 6 squares of 40 px inside a 40 px white margin: 7 x 5 inner corners.
            const int w = 400, h = 320, square = 40, margin = 40;
            var pixels = new byte[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int cx = (x - margin) / square, cy = (y - margin) / square;
                    bool inside = x >= margin && y >= margin && cx < 8 && cy < 6;
                    pixels[y * w + x] = (byte)(inside && (cx + cy) % 2 == 0 ? 0 : 255);
                }
            var image = new Mat(h, w, DepthType.Cv8U, 1);
            image.SetTo(pixels);

            // CalibrationCalcs is internal to the calibrator.
            var locate = typeof(BoardProperties).Assembly.GetType("StereoCalibrator.CalibrationCalcs.CalibrationCalcs").GetMethod("LocateChessboardCorners");
            var (found, drawn) = ((int, Mat))locate.Invoke(null, new object[] { image, new Size(7, 5) });

            Assert.Equal(35, found);
            Assert.Same(image, drawn);
            Assert.Equal(3, drawn.NumberOfChannels);
        }
    }
}
