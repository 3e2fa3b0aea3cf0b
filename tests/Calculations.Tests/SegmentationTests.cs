using System.Collections.Generic;
using Emgu.CV;
using Emgu.CV.Structure;
using QUAVIREX.Segmentation;
using Xunit;

namespace Calculations.Tests
{
    /// <summary>
    /// 009: the predictors load the embedded models (stand-ins that segment what is brighter than mid-grey) and
    /// return the mask of the bright object: Mask R-CNN as one detection of class 1 (score 0.95), Segment Anything at
    /// the clicked point, back at the image's own size.
    /// </summary>
    public class SegmentationTests
    {
        [Fact]
        public void PredictorsLoadTheModelsAndReturnTheMaskOfTheBrightObject()
        {
            var predictor = SegmentationPredictor.Create(SegmentationPredictionType.MaskRCNN);
            Assert.Equal(new[] { "background", "Pump" }, predictor.Labels);

            var image = new Image<Bgr, byte>(32, 24);
            for (int y = 6; y < 14; y++)
                for (int x = 8; x < 18; x++)
                    image[y, x] = new Bgr(255, 255, 255);

            List<SegmentationResult> results = predictor.Predict(image.Mat, 0.9f);

            SegmentationResult pump = Assert.Single(results);
            Assert.Equal("Pump", pump.Label);
            Assert.Equal(0.95f, pump.Score, 3);
            Assert.Equal(new System.Drawing.Rectangle(8, 6, 10, 8), pump.BoundingBox);
            Assert.Equal(80, CvInvoke.CountNonZero(SegmentationPredictor.BitmapToMatMask(pump.Mask)));

            // Segment Anything on the image padded to 1024 x 1024 and back: the object under the point, as label 3.
            SegmentationResult sam = Assert.Single(SegmentationPredictor.Create(SegmentationPredictionType.SAM)
                .Predict(image.Mat, new List<System.Drawing.PointF> { new System.Drawing.PointF(12, 9) }, new List<System.Drawing.PointF>(), "Pump", 3));
            Assert.Equal(new System.Drawing.Rectangle(8, 6, 10, 8), sam.BoundingBox);
            Assert.Equal(80, CvInvoke.CountNonZero(SegmentationPredictor.BitmapToMatMask(sam.Mask)));
        }
    }
}
