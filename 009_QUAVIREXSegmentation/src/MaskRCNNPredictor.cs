/*
 * Runs a Mask R-CNN ONNX model on an image and turns its outputs into SegmentationResult objects.
 * The constructor loads the model into an ONNX Runtime session and reads class names from the JSON
 * "classes" array. Predict converts the image to 8-bit BGR and fills a 1x3xHxW float tensor. It
 * runs the session and thresholds each confident mask into a binary image whose set pixels give
 * the box. A result whose label matches an earlier result and whose mask overlaps it above the IoU
 * limit is merged, keeping the higher score.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using Newtonsoft.Json.Linq;

namespace QUAVIREX.Segmentation
{
    /// <summary>
    /// Use pre-trained AI network to predict segmentation
    /// </summary>
    public class MaskRCNNPredictor : SegmentationPredictor
    {
        private InferenceSession _networkSession;
        private List<string> _classes;
        public static string NetworkType = "MaskRCNN_ONNXopset12_dynamic";

        public MaskRCNNPredictor(byte[] onnxModel, string jsonString) : base(NetworkType)
        {
            _networkSession = new InferenceSession(onnxModel);
            JObject networkInfo = JObject.Parse(jsonString);
            // The model's label numbers index into this list, so results whose label is at or past
            // its end are dropped in Predict.
            _classes = networkInfo["classes"].ToObject<List<string>>();
        }

        ~MaskRCNNPredictor()
        {
            _networkSession?.Dispose();
        }

        /// <summary>
        /// Get the list of labels used in this network
        /// </summary>
        public override List<string> Labels
        {
            get
            {
                return _classes;
            }
        }

       /// <summary>
       /// Predict which segmentations are present in the input image
       /// </summary>
       /// <param name="input">Image to predict segmentations in</param>
       /// <param name="confidence">Minimum confidence in any detected segmentation</param>
       /// <param name="IoU">Intersection over Union for the predicted masks</param>
       /// <returns>List of segmentation results</returns>
        public override List<SegmentationResult> Predict(Mat input, float confidence = 0.8f, float IoU = 0.5f)
        {
            // Make an empty prediction list
            List< SegmentationResult> predictions = new List<SegmentationResult>();

            // Get dimensions for the network input
            int cols = input.Cols;
            int rows = input.Rows;
            int channels = input.NumberOfChannels;            

            // Get image with 8 bit color and 3 channels
            Mat rgBGR0 = new Mat (input.Size, DepthType.Cv8U, 3);
            // Only 8-bit images with 1, 3 or 4 channels are accepted; any other depth or channel
            // count returns the empty list.
            if (input.Depth == DepthType.Cv8U) 
            {
                switch (channels) 
                {
                    case 1: CvInvoke.CvtColor(input, rgBGR0, ColorConversion.Gray2Bgr); break;
                    case 3: input.CopyTo(rgBGR0); break;
                    case 4: CvInvoke.CvtColor(input, rgBGR0, ColorConversion.Bgra2Bgr); break;
                    default: return predictions;
                }
            }
            else return predictions;


            // Create input mat            
            Image<Bgr, float> inputImage = rgBGR0.ToImage<Bgr, float>(false);

            // Create dense tensor
            int[] dims = {1,3,rows,cols};
            var inputTensor = new DenseTensor<float>(dims);
            // Channels are written in R, G, B order and scaled to 0..1. For example, a BGR pixel
            // (10, 20, 255) becomes 1.0, about 0.078 and about 0.039 in channels 0, 1 and 2.
            for (int y = 0; y < inputImage.Rows; y++)
            {
                for (int x = 0; x < inputImage.Cols; x++)
                {
                    Bgr pixelValue = inputImage[y, x];
                    inputTensor[0, 0, y, x] = ((float)pixelValue.Red) / 255.0f;
                    inputTensor[0, 1, y, x] = ((float)pixelValue.Green) / 255.0f;
                    inputTensor[0, 2, y, x] = ((float)pixelValue.Blue) / 255.0f;
                }
            }

            // Put tensor into inputs
            var memInfo = OrtMemoryInfo.DefaultInstance;
            // The tensor is wrapped over the dense tensor's buffer with the same 1x3xHxW shape and
            // fed under the input name "input".
            using var inferInput = OrtValue.CreateTensorValueFromMemory(memInfo, inputTensor.Buffer, new long[] { 1, 3, rows, cols });
            using var runOptions = new Microsoft.ML.OnnxRuntime.RunOptions();
            {
                // Inference
                using var results = _networkSession.Run(runOptions, new Dictionary<string, OrtValue>() { { "input", inferInput } }, _networkSession.OutputNames);
                // Outputs are read by position, so the model must emit labels, scores and masks as
                // its second, third and fourth outputs.
                if (results.Count > 0)
                {
                    // We have 4 outputs
                    float[] boxes = results[0].GetTensorDataAsSpan<float>().ToArray();             // 1
                    long[] labels = results[1].GetTensorDataAsSpan<long>().ToArray();             // 2
                    float[] scores = results[2].GetTensorDataAsSpan<float>().ToArray();            // 3
                    var tensor = results[3];

                    float[] masksArray = tensor.GetTensorDataAsSpan<float>().ToArray();            
                    // The mask output shape is copied into ints so the flat array can be indexed
                    // as [detection, channel, row, column].
                    long[] shape = tensor.GetTensorTypeAndShape().Shape;
                    int[] dimensions = new int[shape.Length];
                    for (int i = 0; i < shape.Length; i++)
                    {
                        dimensions[i] = (int)shape[i];
                    }
                    DenseTensor<float> masks = new DenseTensor<float>(new Memory<float>(masksArray), dimensions);

                    // Get segmentation for each detected object (box).
                    if (labels.Length > 0 && scores.Length > 0 && masksArray.Length > 0) 
                    {
                        // The detection count comes from the mask tensor, and scores[i] and
                        // labels[i] are read with the same index.
                        for (int i = 0; i < masks.Dimensions[0]; i++)
                        {
                            if (scores[i] >= confidence)
                            {
                                // Create a binary mask
                                Image<Gray, Byte> mask = new Image<Gray, byte>(input.Width, input.Height);
                                for (int row = 0; row < mask.Rows; row++)
                                {
                                    for (int col = 0; col < mask.Cols; col++)
                                    {
                                        // The mask is filled at the input's size, so the model's
                                        // mask height and width must match the input. A value of
                                        // 0.7 becomes 255, while exactly 0.5 becomes 0 because the
                                        // test is strict.
                                        mask.Data[row, col, 0] = masks[i, 0, row, col] > 0.5 ? (byte)255 : (byte)0;
                                    }
                                }

                                // Determine the bounding box
                                Mat maskMat = mask.Mat;
                                VectorOfPoint points = new VectorOfPoint();
                                // The box is taken from the thresholded mask pixels. A mask with
                                // no set pixels gives a zero-size box, which the check before
                                // building a result rejects.
                                CvInvoke.FindNonZero(maskMat, points);
                                System.Drawing.Rectangle bbox = CvInvoke.BoundingRectangle(points);
                                // BoundingRectangle's Right is one past the last column. With
                                // X=10, width 20 and an image 25 wide, Right is 30 and is clamped
                                // to 24. SegmentationResult then stores a width of 24-10=14.
                                int right = System.Math.Min(bbox.Right, input.Width - 1);
                                int bottom = System.Math.Min(bbox.Bottom, input.Height - 1);
                                int[] bblist = { bbox.X, bbox.Y, right, bottom };


                                // Make a segmentation result
                                if (labels[i] < _classes.Count && bbox.Width > 0 && bbox.Height > 0) 
                                {
                                    // The result keeps the mask as a Bitmap, which the duplicate
                                    // check converts back to a 0/1 Mat.
                                    SegmentationResult result = new SegmentationResult(_classes[(int)labels[i]], labels[i], scores[i], bblist, maskMat);

                                    // Ignore duplicates, keep high confidence instance.
                                    // Don't ignore same labels in different places.
                                    bool add = true;
                                    // Only results with the same label are compared, and the first
                                    // one overlapping above IoU decides. For example, with IoU
                                    // 0.5, a new score of 0.92 replaces a stored 0.85 at overlap
                                    // 0.7, while a lower score is simply discarded. Detection
                                    // order can therefore change which results survive.
                                    for (int r = 0; (r < predictions.Count); r++)
                                    {
                                        if (result.Label == predictions[r].Label)
                                        {
                                            Mat fMask = SegmentationPredictor.BitmapToMatMask(result.Mask);
                                            if (SegmentationPredictor.CalculateIoU(SegmentationPredictor.BitmapToMatMask(predictions[r].Mask), fMask) > IoU)
                                            {
                                                add = false;
                                                if (result.Score > predictions[r].Score)
                                                {
                                                    predictions[r] = result;
                                                }
                                                // Stop at the first overlapping match so one new
                                                // result never replaces or suppresses more than one
                                                // stored result.
                                                break;
                                            }
                                        }
                                    }
                                    if (add) predictions.Add(result);
                                }
                            }
                        }
                    }

                }

            }

            // Returns the filtered list, which is empty when no detection passes the confidence,
            // label and box checks.
            return predictions;            
        }
    }
}
