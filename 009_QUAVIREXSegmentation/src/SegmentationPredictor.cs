using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using TorchSharp;

namespace QUAVIREX.Segmentation
{
    /// <summary>
    /// Describes how to draw the segmentation
    /// </summary>
    public class SegmentationStyle
    {
        /// <summary>
        /// Bgr color used to represent segmentation
        /// </summary>
        public Bgr Color { get; set; } = new Bgr(0, 0, 255);
        /// <summary>
        /// Use alpha to determine transparency of segmentation
        /// </summary>
        public double Transparency { get; set; } = 0.5;
        /// <summary>
        /// Background color used for text
        /// </summary>
        public Bgr Background { get; set; } = new Bgr(0, 0, 0);
        /// <summary>
        /// Font used to label the segmentation
        /// </summary>
        public FontFace Font { get; set; } = FontFace.HersheyDuplex;
        /// <summary>
        /// Thickness of outlines and text
        /// </summary>
        public int Thickness { get; set; } = 2;

        /// <summary>
        /// Constructor
        /// </summary>
        public SegmentationStyle() { }
    }

    /// <summary>
    /// Describes the result of the prediction
    /// </summary>
    public class SegmentationResult 
    {
        /// <summary>
        /// Creates new instance of the SegmentationResult type used to hold the results of the model prediction.
        /// </summary>
        /// <param name="newLabel">String containg the prediction label.</param>
        /// <param name="newLabelIdx">The index of the newLabel string in the labels list.</param>
        /// <param name="newScore">The prediction score.</param>
        /// <param name="newBoundingBox">The prediction bouning box as an array of 4 ints, where each int represents the x1, y1, x2, y2 on the original image.</param>
        /// <param name="newMask">An Emgu.Cv.Mat representing the segmentation on the original image.</param>
        public SegmentationResult(string newLabel, long newLabelIdx, float newScore, int[] newBoundingBox, Mat newMask)
        {
            // This constructor converts a multi-channel mask to gray and always stores a copy, so
            // the caller's Mat is not shared.
            Label = newLabel;
            LabelIdx = newLabelIdx;
            Score = newScore;
            // The box array is x1, y1, x2, y2. For example, {10, 20, 14, 30} gives a rectangle at
            // (10, 20) with size 4 x 10.
            int width = newBoundingBox[2] - newBoundingBox[0];
            int height = newBoundingBox[3] - newBoundingBox[1];
            BoundingBox = new System.Drawing.Rectangle(newBoundingBox[0], newBoundingBox[1], width, height);
            Mat grayMask = new Mat();
            if(newMask.NumberOfChannels > 1)
                CvInvoke.CvtColor(newMask, grayMask, ColorConversion.Bgr2Gray);
            else
                grayMask = newMask.Clone();
            // The mask is stored as a Bitmap and converted back to a Mat with BitmapToMatMask when
            // it is compared or drawn.
            Mask = grayMask.ToBitmap();
        }

        /// <summary>
        /// Creates new instance of the SegmentationResult type used to hold the results of the model prediction.
        /// </summary>
        /// <param name="newLabel">String containg the prediction label.</param>
        /// <param name="newLabelIdx">The index of the newLabel string in the labels list.</param>
        /// <param name="newScore">The prediction score.</param>
        /// <param name="newBoundingBox">The prediction bounding box on the original image.</param>
        /// <param name="newMask">A Bitmap representing the segmentation on the original image.</param>
        public SegmentationResult(string newLabel, long newLabelIdx, float newScore, Rectangle newBoundingBox, Bitmap newMask)
        {
            Label = newLabel;
            LabelIdx = newLabelIdx;
            Score = newScore;
            // This constructor stores the rectangle and bitmap as given, without copying or
            // converting them.
            BoundingBox = newBoundingBox;
            Mask = newMask;
        }

        /// <summary>
        /// The prediction label.
        /// </summary>
        public string Label { get; set; } = "";

        /// <summary>
        /// The index of the newLabel string in the labels list.
        /// </summary>
        public long LabelIdx { get; }

        /// <summary>
        /// the prediction score.
        /// </summary>
        public float Score { get; }

        /// <summary>
        /// The prediction bounding box on the original image.
        /// </summary>
        public Rectangle? BoundingBox { get; } = null;

        /// <summary>
        /// A Bitmap representing the segmentation on the original image.
        /// </summary>
        public Bitmap Mask { get; set; }
    }

    /// <summary>
    /// Image segmentation type.
    /// </summary>
    public class SegmentationPredictor
    {
        /// <summary>
        /// Create a new segmentation predictor
        /// </summary>
        /// <param name="predType">Type of predictor</param>
        /// <returns>Predictor instance</returns>
        public static SegmentationPredictor Create(SegmentationPredictionType predType)
        {
            // Each network type loads its model and metadata from embedded resources; the metadata
            // bytes are decoded as UTF-8 JSON.
            if (predType == SegmentationPredictionType.MaskRCNN)
            {
                string metaString = Encoding.UTF8.GetString(Properties.Resources.mask_rcnn_quavirex_metadata);
                return new MaskRCNNPredictor(Properties.Resources.mask_rcnn_quavirex, metaString);
            }
            else if (predType == SegmentationPredictionType.MaskRCNNPipes)
            {
                string metaString = Encoding.UTF8.GetString(Properties.Resources.mask_rcnn_quavirex_pipes_metadata);
                return new MaskRCNNPredictor(Properties.Resources.mask_rcnn_quavirex_pipes, metaString);
            }
            else if (predType == SegmentationPredictionType.ZeroShot)
            {
                return new ZeroShotSegmentation();
            }
            else
            {
                // Any enum value not handled above throws.
                throw new Exception("Unsupported networkType in JSON file.");
            }
        }

        /// <summary>
        /// Type of predictor. Base Class used here, but derived classes set this string.
        /// </summary>
        public static string NetworkType = "Base Class";

        /// <summary>
        /// Constructor uses network type to raise an exception if the base class is used directly.
        /// </summary>
        /// <param name="networkType">Description for the network derived from this base class</param>
        public SegmentationPredictor(string networkType)
        {
            // Derived predictors pass their own NetworkType here; only the base-class string is
            // rejected.
            if(networkType == "Base Class")
            {
                throw new Exception("Base class invalid.  Use static Create method to create a new instance.");
            }
        }

        /// <summary>
        /// Base class returns an empty list of labels
        /// </summary>
        public virtual List<string> Labels
        {
            get
            {
                // Derived predictors override this; the base version returns a fresh empty list
                // each time.
                return new List<string>();
            }
        }

        /// <summary>
        /// Base class returns an empty list of predictions
        /// </summary>
        public virtual List<SegmentationResult> Predict(Mat input, float confidence = 0.8f, float IoU = 0.5f)
        {
            return new List<SegmentationResult>();
        }

        /// <summary>
        /// Base class returns an empty list of predictions
        /// </summary>
        public virtual List<SegmentationResult> Predict(Mat input, List<PointF> includePoints, List<PointF> excludePoints, string label = "", uint labelIdx = 1)
        {
            return new List<SegmentationResult>();
        }


        /// <summary>
        /// Draw a segmentation on top of an image.
        /// </summary>
        /// <param name="input">Image to draw segmentation on</param>
        /// <param name="maskOnes">Binary mask, 1 on the pixels where the segmentation is present, 0 elsewhere</param>
        /// <param name="style">Style information for drawing the segmentation, like color and transparency</param>
        /// <returns></returns>
        public static Mat DrawSegmentation(Mat input, Mat maskOnes, SegmentationStyle style)
        {
            // Ensure input image is 8 bit color with 3 channels
            Mat input8Bit3Chan = SegmentationPredictor.ConvertToBgr(input);

            // Make a halpha channel with transparency
            Mat alpha = new Mat(input.Rows, input.Cols, DepthType.Cv32F, 1);
            // The maskOnes values must be 0 or 1. Alpha then equals the transparency inside the
            // mask and 0 outside, so pixels outside the mask keep their original colour.
            maskOnes.ConvertTo(alpha, DepthType.Cv32F, style.Transparency, 0);

            // Make a beta channel
            // Beta is the weight of the original image. With transparency 0.5, each pixel inside
            // the mask is half image and half colour.
            Mat beta = 1 - alpha;

            // Make scaled independent color channels
            Mat bc = style.Color.Blue * alpha;
            Mat gc = style.Color.Green * alpha;
            Mat rc = style.Color.Red * alpha;

            // Combine color channels into one image
            Mat colorForegroundScaled = new Mat();
            using (VectorOfMat colorChannels = new VectorOfMat(bc, gc, rc))
                CvInvoke.Merge(colorChannels, colorForegroundScaled);

            // Convert original image to 3 float channels
            Mat[] originalRgb = input8Bit3Chan.Split();
            Mat inputBbyBeta = new Mat(input.Rows, input.Cols, DepthType.Cv32F, 1);
            // Channels are split in B, G, R order to match the colour channels merged above.
            originalRgb[0].ConvertTo(inputBbyBeta, DepthType.Cv32F, 1.0, 0.0);

            // Scale input channels with beta alpha
            Mat inputbeta = new Mat();
            CvInvoke.Multiply(inputBbyBeta, beta, inputbeta, 1.0, DepthType.Default);

            // Do the same for another channel
            Mat inputGbyBeta = new Mat(input.Rows, input.Cols, DepthType.Cv32F, 1);
            originalRgb[1].ConvertTo(inputGbyBeta, DepthType.Cv32F, 1.0, 0.0);
            Mat inputgbeta = new Mat();
            CvInvoke.Multiply(inputGbyBeta, beta, inputgbeta, 1.0, DepthType.Default);

            // Do the same for the last channel
            Mat inputRbyBeta = new Mat(input.Rows, input.Cols, DepthType.Cv32F, 1);
            originalRgb[2].ConvertTo(inputRbyBeta, DepthType.Cv32F, 1.0, 0.0);
            Mat inputrbeta = new Mat();
            CvInvoke.Multiply(inputRbyBeta, beta, inputrbeta, 1.0, DepthType.Default);

            // Re-combine these 3 scaled input channels
            Mat scaledInput = new Mat();
            using (VectorOfMat inputChannels = new VectorOfMat(inputbeta, inputgbeta, inputrbeta))
                CvInvoke.Merge(inputChannels, scaledInput);

            //Add the scaled input to the color mask to make the segmentation overlay
            Mat outputD = new Mat();
            // For example, a blue value of 200 under a blue colour of 255 at alpha 0.5 gives
            // 200*0.5 + 255*0.5 = 227.5.
            CvInvoke.Add(scaledInput, colorForegroundScaled, outputD);

            // Result image is 8 bit with 3 color channels
            Mat output = new Mat(input.Rows, input.Cols, DepthType.Cv8U, 3);
            // Converting to 8-bit rounds and saturates, so 227.5 becomes 228.
            outputD.ConvertTo(output, DepthType.Cv8U, 1.0, 0.0);

            // Release the intermediate native images
            input8Bit3Chan.Dispose(); alpha.Dispose(); beta.Dispose();
            bc.Dispose(); gc.Dispose(); rc.Dispose(); colorForegroundScaled.Dispose();
            foreach (Mat channel in originalRgb) channel.Dispose();
            inputBbyBeta.Dispose(); inputbeta.Dispose(); inputGbyBeta.Dispose(); inputgbeta.Dispose();
            inputRbyBeta.Dispose(); inputrbeta.Dispose(); scaledInput.Dispose(); outputD.Dispose();

            // Return the overlayed image
            return output;
        }

        /// <summary>
        /// Add bounding box and label to input image
        /// </summary>
        /// <param name="input">Mat image to label</param>
        /// <param name="result">Segmentation result to use for labeling</param>
        /// <param name="style">Style information telling how to draw the bounding box and label</param>
        /// <returns></returns>
        public static Mat DrawBoundingBox(Mat input, SegmentationResult result, SegmentationStyle style)
        {
            // Ensure input image is 8 bit color with 3 channels
            Mat input8Bit3Chan = SegmentationPredictor.ConvertToBgr(input);

            // Specify untransformed input mat dimensions
            Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte> inputImageBgr = input8Bit3Chan.ToImage<Emgu.CV.Structure.Bgr, byte>(false);

            // Draw bounding boxes and labels from the box predictions.
            if (result.BoundingBox != null)
            {
                // Get bounding box limits
                Rectangle bbox = (System.Drawing.Rectangle)result.BoundingBox;
                // The box and label are drawn on a copy made by ConvertToBgr; the input Mat is not
                // changed.
                Point topLeft = new Point(bbox.X, bbox.Y);
                int width = bbox.Width;
                int height = bbox.Height;

                // Draw the bounding box
                Rectangle rect = new Rectangle(topLeft.X, topLeft.Y, width, height);
                inputImageBgr.Draw(rect, style.Color, style.Thickness);

                // Draw the label
                if (result.Label.Length > 0)
                {
                    // Add the score value to the label of the bbox
                    float sv = result.Score;
                    string label = result.Label;
                    if (sv > 0)
                    {
                        // The score is shown as a rounded percentage, so 0.873 is shown as "87%".
                        // Scores of 0 or below add no percentage.
                        label += " " + (sv * 100.0f).ToString("0") + "%";
                    }

                    double fontSize = 1.0;

                    // Draw a filled box for legibility
                    int baseline = 0;
                    System.Drawing.Size textSize = CvInvoke.GetTextSize(label, style.Font, fontSize, style.Thickness, ref baseline);
                    // The background box sits just inside the outline, offset by the line
                    // thickness, and is tall enough for the text plus its baseline.
                    System.Drawing.Rectangle bgRect = new System.Drawing.Rectangle(topLeft.X + style.Thickness,
                        topLeft.Y + style.Thickness, textSize.Width, textSize.Height + baseline);
                    // A thickness of -1 fills the rectangle.
                    inputImageBgr.Draw(bgRect, style.Background, -1);

                    // Write the label on top of the filled box
                    Point textCorner = new Point(topLeft.X + style.Thickness, topLeft.Y + style.Thickness + textSize.Height);
                    CvInvoke.PutText(inputImageBgr, label, textCorner, style.Font, fontSize, style.Color.MCvScalar, style.Thickness);
                }
            }
            // Return the overlayed image
            return inputImageBgr.Mat;
        }

        /// <summary>
        /// Convert the segmentation result to a mat compatible with the rest of the operations
        /// </summary>
        /// <param name="input">Segmentation result as a bitmap</param>
        /// <returns>Converted OpenCV mat</returns>
        public static Mat BitmapToMatMask(Bitmap input)
        {
            if( input is  null )
            {
                throw new ArgumentNullException(nameof(input));
            }

            // Locking on the bitmap keeps concurrent conversions of the same Bitmap from
            // overlapping.
            lock (input)
            { 
                Mat outMat = new Mat();

                using (Mat grayF8 = new Mat( ))
                using (Mat fBm = input.ToMat( ))
                {
                    // Make a grayscale Mat
                    CvInvoke.CvtColor( fBm, grayF8, ColorConversion.Bgra2Gray );

                    // Threshold it - anything above 0 becomes 1, the rest is background
                    CvInvoke.Threshold( grayF8, outMat, 0, 1, ThresholdType.Binary );

                    return outMat;
                }
            }
        }

        /// <summary>
        /// Convert the segmentation result to a tensor mask
        /// </summary>
        /// <param name="input">Segmentation result as a bitmap</param>
        /// <returns>Converted tensor</returns>
        public static torch.Tensor BitmapToTensorMask(Bitmap input)
        {
            using (Mat fMask = BitmapToMatMask( input ))
            {
                // Convert to a tensor
                long[] shape = { fMask.Rows, fMask.Cols };
                // The mask is single-channel 8-bit, so rows times columns bytes hold it entirely.
                byte[] inputArray = new byte[fMask.Rows * fMask.Cols];
                fMask.CopyTo<byte>( inputArray );
                return torch.tensor( inputArray, shape );
            }
        }

        /// <summary>
        /// Convert to 8 bit with 3 channels
        /// </summary>
        /// <param name="input">Image to convert</param>
        /// <returns>Converted mat image</returns>
        public static Mat ConvertToBgr(Mat input)
        {
            // This returns null for any depth other than 8-bit, or any channel count other than 1,
            // 3 or 4; callers receive null in those cases.
            Mat output8Bit3Chan = new Mat(input.Size, DepthType.Cv8U, 3);
            if (input.Depth == DepthType.Cv8U)
            {
                switch (input.NumberOfChannels)
                {
                    case 1: CvInvoke.CvtColor(input, output8Bit3Chan, ColorConversion.Gray2Bgr); break;
                    case 3: input.CopyTo(output8Bit3Chan); break;
                    case 4: CvInvoke.CvtColor(input, output8Bit3Chan, ColorConversion.Bgra2Bgr); break;
                    default: return null;
                }

                return output8Bit3Chan;
            }
            else return null;
        }

        /// <summary>
        /// Calculate the Intersection over Union value for two segmentations
        /// </summary>
        /// <param name="mask1">Segmentation 1</param>
        /// <param name="mask2">Segmentation 2</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public static double CalculateIoU(Mat mask1, Mat mask2)
        {
            // Ensure masks are same size
            if (mask1.Size != mask2.Size)
            {
                // The masks are compared pixel by pixel, so both must come from images of the same
                // size.
                throw new ArgumentException("Masks must be the same size.");
            }

            // Binarize masks: ensure pixels are only 0 or 255
            Mat mask1Binarized = new Mat();
            Mat mask2Binarized = new Mat();
            // Any non-zero value counts as inside the mask, so 0/1 and 0/255 masks give the same
            // result.
            CvInvoke.Threshold(mask1, mask1Binarized, 0, 255, ThresholdType.Binary);
            CvInvoke.Threshold(mask2, mask2Binarized, 0, 255, ThresholdType.Binary);

            // Calculate Intersection Mat
            Mat intersectionMask = new Mat();
            CvInvoke.BitwiseAnd(mask1Binarized, mask2Binarized, intersectionMask);

            // Calculate Union Mat
            Mat unionMask = new Mat();
            CvInvoke.BitwiseOr(mask1Binarized, mask2Binarized, unionMask);


            // Calculate area of Intersection and Union
            double intersectionArea = CvInvoke.CountNonZero(intersectionMask);
            double unionArea = CvInvoke.CountNonZero(unionMask);

            // Handle edge case where union area is zero
            if (unionArea == 0)
            {
                // Two empty masks give 0 rather than dividing by zero, so they are never treated
                // as overlapping.
                return 0;
            }

            // Calculate IoU
            double iou = intersectionArea / unionArea;

            return iou;
        }
    }
}
