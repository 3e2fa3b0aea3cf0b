/*
 * Segments one object in an image with a Segment Anything style ONNX encoder and decoder, guided
 * by include and exclude points. Predict scales the image into a zero-padded 1024x1024 RGB tensor
 * and runs the encoder once to get an embedding. It scales the points with the same factor and
 * passes them, their labels and the original size to the decoder. The decoder's mask comes back at
 * the original resolution and is thresholded into a label-valued 8-bit mask with a bounding box.
 * The image and the points must be scaled by the same rule, which is why both resize helpers
 * compute the same scale factor.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace QUAVIREX.Segmentation
{
    public class ZeroShotSegmentation : SegmentationPredictor
    {
        #region Public members
        /// <summary>
        /// Passed to the base constructor as this predictor's network type string.
        /// </summary>
        public static string NetworkType = "SegmentAnything_ONNXopset17_fixed";

        /// <summary>
        /// Both sessions are created here from embedded model bytes and are used by every later
        /// Predict call.
        /// </summary>
        public ZeroShotSegmentation() : base(NetworkType)
        {
            //Encoder and decoder are embedded as resources now
            _encoderSession = new InferenceSession(Properties.Resources.vit_t_encoder);
            _decoderSession = new InferenceSession(Properties.Resources.vit_t_decoder);
        }

        /// <summary>
        /// Releases the native ONNX Runtime sessions when the object is finalized.
        /// </summary>
        ~ZeroShotSegmentation()
        {
            _encoderSession?.Dispose();
            _decoderSession?.Dispose();
        }

        /**
         * Runs zero-shot segmentation using the Segment Anything model
        */
        public override List<SegmentationResult> Predict(
            Mat input,
            List<PointF> includePoints,
            List<PointF> excludePoints,
            string label = "",
            uint labelIdx = 1)
        {
            // The list is returned empty for unsupported pixel formats or when the decoder gives
            // no output; otherwise it holds exactly one result.
            var predictionResults = new List<SegmentationResult>();

            // For example, a 1920x1080 input gets scale min(1024/1920, 1024/1080) = 0.5333, so the
            // image becomes 1024x576 in the top-left corner and the rest is left black.
            var resizedImageMat = ResizeMatWithPadding(input, _resizeWidth, _resizeHeight);

            // Image encoding //
            var cols = resizedImageMat.Cols;
            var rows = resizedImageMat.Rows;
            var channels = resizedImageMat.NumberOfChannels;

            //To ensure image follows RGB format
            var resizedMatRGB = new Mat(resizedImageMat.Size, DepthType.Cv8U, 3);
            // Only 8-bit images are accepted, and only with 1, 3 or 4 channels; anything else,
            // such as a 2-channel or 32-bit float image, yields no results.
            if (resizedImageMat.Depth == DepthType.Cv8U)
            {
                switch (channels)
                {
                    case 1:
                        CvInvoke.CvtColor(resizedImageMat, resizedMatRGB, ColorConversion.Gray2Rgb);
                        break;
                    case 3:
                        resizedImageMat.CopyTo(resizedMatRGB);
                        break;
                    case 4:
                        CvInvoke.CvtColor(resizedImageMat, resizedMatRGB, ColorConversion.Rgba2Rgb);
                        break;
                    default:
                        return predictionResults;
                }
            }
            else
            {
                return predictionResults;
            }

            // Channel 0 of the tensor is filled from the pixel's Red field, which in a Bgr image
            // is the Mat's third channel.
            var resizedImage = resizedMatRGB.ToImage<Bgr, float>();
            var tensor = new DenseTensor<float>(new[] { 1, 3, _resizeHeight, _resizeWidth });

            for (int y = 0; y < resizedImage.Rows; y++)
            {
                for (int x = 0; x < resizedImage.Cols; x++)
                {
                    var pixel = resizedImage[y, x];
                    // Maps bytes 0..255 to about -0.5..0.496; for example 255 gives (255 - 128) /
                    // 256 = 0.496.
                    tensor[0, 0, y, x] = ((float)pixel.Red - 128f) / 256f;
                    tensor[0, 1, y, x] = ((float)pixel.Green - 128f) / 256f;
                    tensor[0, 2, y, x] = ((float)pixel.Blue - 128f) / 256f;
                }
            }

            // Wraps the tensor's buffer with the NCHW shape the encoder's "images" input expects.
            using var onnxValue = OrtValue.CreateTensorValueFromMemory(OrtMemoryInfo.DefaultInstance,
                tensor.Buffer, new long[] { 1, 3, _resizeHeight, _resizeWidth });
            //Run session and send the input data in
            using (var encoderRunOptions = new RunOptions())
            using (var results = _encoderSession.Run(encoderRunOptions, new Dictionary<string, OrtValue>() { { "images", onnxValue } }, _encoderSession.OutputNames))
            {
                // The first encoder output is the image embedding; it is consumed inside this
                // using block, so it is still alive when the decoder runs.
                var result = results.First();
                // Image encoding //

                // Mask prediction //

                #region Label preparation
                var includeLabelArray = new float[includePoints.Count + excludePoints.Count];
                // Include points come first with label 1 and exclude points follow with label 0,
                // matching the order in which pointList is built below.
                for (int i = 0; i < includeLabelArray.Length; i++)
                {
                    if (i < includePoints.Count)
                    {
                        includeLabelArray[i] = 1;
                    }
                    else
                    {
                        includeLabelArray[i] = 0;
                    }
                }

                var labelShape = new Int64[] { 1, includePoints.Count + excludePoints.Count };
                #endregion

                #region Point preparation
                var pointList = new List<PointF>();
                pointList.AddRange(includePoints);
                pointList.AddRange(excludePoints);
                var pointsArray = new float[pointList.Count * 2];
                var pointShape = new Int64[] { 1, pointList.Count, 2 };

                for (int i = 0; i < pointList.Count; i++)
                {
                    // Points use the same scale factor as the image; with the 1920x1080 example,
                    // (960, 540) becomes (512, 288). No offset is added because the padding is
                    // only to the right and bottom.
                    var resizedPoint = ResizePointWithPadding(pointList[i], input, _resizeWidth, _resizeHeight);
                    pointsArray[2 * i] = resizedPoint.X;
                    pointsArray[2 * i + 1] = resizedPoint.Y;
                }
                #endregion

                // Fake inputs for the fields we don't need to use //
                var maskInputArray = new float[256 * 256];
                // An all-zero 256x256 mask is supplied only because the decoder requires the
                // input.
                var maskInputShape = new Int64[] { 1, 1, 256, 256 };
                // A zero flag tells the decoder not to use mask_input.
                var hasMaskInputArray = new float[1] { 0f };
                var hasMaskInputShape = new Int64[] { 1 };
                // Given as [height, width], so the decoder returns its mask at the input's
                // original resolution, which the Mat built below relies on.
                var origImSize = new float[2] { input.Height, input.Width };
                var origImSizeShape = new Int64[] { 2 };
                // Fake inputs for the fields we don't need to use //

                using var decodeOnnx = OrtValue.CreateTensorValueFromMemory(includeLabelArray, labelShape);
                // Point coordinates are flattened as x0, y0, x1, y1, ... to fill the [1, N, 2]
                // shape.
                using var encoderOnnxPoint = OrtValue.CreateTensorValueFromMemory(pointsArray, pointShape);
                using var encoderMaskInputOnnx = OrtValue.CreateTensorValueFromMemory(maskInputArray, maskInputShape);
                using var encoderHasMaskInputOnnx = OrtValue.CreateTensorValueFromMemory(hasMaskInputArray, hasMaskInputShape);
                using var encoderOrigImSize = OrtValue.CreateTensorValueFromMemory(origImSize, origImSizeShape);


                //Run session and send the input data in
                using (var decoderResults = _decoderSession.Run(encoderRunOptions, new Dictionary<string, OrtValue>()
                        {
                            { "image_embeddings", result },
                            { "point_coords", encoderOnnxPoint },
                            { "point_labels", decodeOnnx },
                            { "mask_input", encoderMaskInputOnnx },
                            { "has_mask_input", encoderHasMaskInputOnnx },
                            { "orig_im_size", encoderOrigImSize }
                        },
               _decoderSession.OutputNames))
                {
                    // Mask prediction //

                    // Retrieve data from decoder session if there is any //
                    if (decoderResults.Count > 0)
                    {
                        //Retrieve Result
                        var decoderResult = decoderResults.First().GetTensorDataAsSpan<float>();
                        // Copied into a managed array so that it can be pinned and wrapped as an
                        // OpenCV Mat below.
                        var decoderResultArray = decoderResult.ToArray();

                        // Holds the final mask: 0 for background and labelIdx for the object.
                        var finalOutMat = new Mat(input.Height, input.Width, DepthType.Cv8U, 1);

                        unsafe
                        {
                            // The array is pinned only inside this block; maskMat borrows its
                            // memory without copying, so it must be used only within the block.
                            fixed (float* buffIn = decoderResultArray)
                            {
                                var bufferPtr = (IntPtr)buffIn;

                                // Reads the first Height*Width floats of the decoder output as a
                                // row-major single-channel image, with a row stride of Width*4
                                // bytes.
                                var maskMat =
                                    new Mat(new Size(input.Width, input.Height), DepthType.Cv32F, 1, bufferPtr, input.Width * sizeof(float));

                                //Binary thresholding turns the mask values into either 0 or 1
                                CvInvoke.Threshold(maskMat, maskMat, 0, 1, ThresholdType.Binary);
                                // Scaling the 0/1 mask by labelIdx writes labelIdx into object
                                // pixels; with 8-bit output, values above 255 saturate to 255.
                                maskMat.ConvertTo(finalOutMat, DepthType.Cv8U, labelIdx);
                            }
                        }

                        // The bounding box is taken from the coordinates of all pixels that are
                        // not zero.
                        VectorOfPoint maskPoints = new VectorOfPoint();
                        CvInvoke.FindNonZero(finalOutMat, maskPoints);
                        Rectangle boundingRect = CvInvoke.BoundingRectangle(maskPoints);

                        // Rectangle.Right and Bottom are X+Width and Y+Height, one past the last
                        // pixel, so they are clamped to the last valid column and row.
                        var boundingRight = Math.Min(boundingRect.Right, input.Width - 1);
                        var boundingBottom = Math.Min(boundingRect.Bottom, input.Height - 1);

                        // The box is stored as [left, top, right, bottom] in original image
                        // pixels.
                        var bbArr = new int[] { boundingRect.X, boundingRect.Y, boundingRight, boundingBottom };

                        // The confidence is always 0.0, since no score is read from the decoder.
                        predictionResults.Add(new SegmentationResult(label, labelIdx, 0.0f, bbArr, finalOutMat));
                    }
                    // Retrieve data from decoder session if there is any //
                    // Mask prediction //
                }
            }

            return predictionResults;
        }

        /// <summary>
        /// This will resize an image while keeping the original aspect ratio of the original image
        /// </summary>
        /// <param name="originalMat">The mat that we want to resize</param>
        /// <param name="newWidth">The width we want to form</param>
        /// <param name="newHeight">The height we want to form</param>
        public Mat ResizeMatWithPadding(Mat originalMat, int newWidth, int newHeight)
        {
            // The smaller ratio makes the scaled image fit inside newWidth x newHeight without
            // changing its aspect ratio.
            double scaleFactor = Math.Min(newWidth / (double)originalMat.Width, newHeight / (double)originalMat.Height);

            //Scaled size so we can do aspect ratio resizing correctly.
            Size newSizeScaled = new Size((int)(originalMat.Width * scaleFactor), (int)(originalMat.Height * scaleFactor));

            // The output keeps the source depth and channel count, and it is zero-filled so the
            // padded area is black.
            Mat newMat = new Mat(newHeight, newWidth, originalMat.Depth, originalMat.NumberOfChannels);
            newMat.SetTo(new MCvScalar(0, 0, 0));
            Mat tempMat = new Mat();

            // Bilinear resize to the scaled size; the sides are truncated to whole pixels by the
            // int casts above.
            CvInvoke.Resize(originalMat, tempMat, newSizeScaled, 0, 0, Inter.Linear);
            // This ROI shares memory with newMat, so copying into it places the resized image in
            // the top-left corner of the padded canvas.
            Mat roiImg = new Mat(newMat, new Rectangle(0, 0, tempMat.Width, tempMat.Height));
            tempMat.CopyTo(roiImg);

            return newMat;
        }

        /// <summary>
        /// This will resize a point in frame of reference of a given image
        /// At the moment, this function will specifically resize while maintaining the aspect ratio of the original image
        /// </summary>
        /// <param name="originalPoint">The original point we want to resize</param>
        /// <param name="originalMat">The original mat that contains the point</param>
        /// <param name="newWidth">The newly requested width</param>
        /// <param name="newHeight">The newly requested height</param>
        public PointF ResizePointWithPadding(PointF originalPoint, Mat originalMat, int newWidth, int newHeight)
        {
            var newPoint = new PointF(originalPoint.X, originalPoint.Y);

            // Matches the factor in ResizeMatWithPadding so that points and pixels stay aligned.
            double scaleFactor = Math.Min(newWidth / (double)originalMat.Width, newHeight / (double)originalMat.Height);

            newPoint.X = (float)(newPoint.X * scaleFactor);
            newPoint.Y = (float)(newPoint.Y * scaleFactor);

            return newPoint;
        }
        #endregion

        #region Private members
        /// <summary>
        /// The square size the encoder takes as input; both the image tensor and the point scaling
        /// depend on it.
        /// </summary>
        private const int _resizeHeight = 1024;
        private const int _resizeWidth = 1024;

        private string _encoderLocation;
        private InferenceSession _encoderSession;

        private string _decoderLocation;
        private InferenceSession _decoderSession;
        #endregion
    }
}
