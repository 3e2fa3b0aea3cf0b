using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Emgu.CV;
using Emgu.CV.Structure;
using QUAVIREX.Segmentation;
using Xunit;

namespace Calculations.Tests
{
    /// <summary>
    /// 009: the Mask R-CNN predictor loads an ONNX model and returns masks. The product's models
    /// are embedded resources that are not in the tree; the test writes a tiny model with the same
    /// input ("input", 1x3xHxW RGB 0..1) and outputs (boxes, labels, scores, masks): one detection
    /// of class 1 with score 0.95 whose mask is the brightest channel of each pixel.
    /// </summary>
    public class SegmentationTests
    {
        #region ONNX protobuf
        private static byte[] Varint(ulong v)
        {
            var b = new List<byte>();
            do { byte x = (byte)(v & 0x7F); v >>= 7; b.Add(v != 0 ? (byte)(x | 0x80) : x); } while (v != 0);
            return b.ToArray();
        }

        private static byte[] Int(int field, long v) => Varint((ulong)(field << 3)).Concat(Varint((ulong)v)).ToArray();

        private static byte[] Bytes(int field, byte[] b) => Varint((ulong)(field << 3 | 2)).Concat(Varint((ulong)b.Length)).Concat(b).ToArray();

        private static byte[] Str(int field, string s) => Bytes(field, Encoding.UTF8.GetBytes(s));

        private static byte[] Msg(params byte[][] fields) => fields.SelectMany(f => f).ToArray();

        // TensorProto: dims 1, data_type 2 (1 float, 7 int64), raw_data 9
        private static byte[] Tensor(int type, long[] dims, byte[] raw) => Msg(dims.Select(d => Int(1, d)).Concat(new[] { Int(2, type), Bytes(9, raw) }).ToArray());

        // NodeProto: input 1, output 2, op_type 4, attribute 5 (AttributeProto: name 1, i 3, t 5, ints 8, type 20)
        private static byte[] Constant(string output, byte[] tensor) =>
            Msg(Str(2, output), Str(4, "Constant"), Bytes(5, Msg(Str(1, "value"), Bytes(5, tensor), Int(20, 4))));

        // ValueInfoProto: name 1, type 2 (TypeProto.tensor_type 1, elem_type 1)
        private static byte[] Value(string name, int elemType) => Msg(Str(1, name), Bytes(2, Bytes(1, Int(1, elemType))));

        public static byte[] TinyMaskRcnn()
        {
            byte[] reduceMax = Msg(Str(1, "input"), Str(2, "masks"), Str(4, "ReduceMax"),
                Bytes(5, Msg(Str(1, "axes"), Int(8, 1), Int(20, 7))),
                Bytes(5, Msg(Str(1, "keepdims"), Int(3, 1), Int(20, 2))));
            byte[] graph = Msg(
                Bytes(1, Constant("boxes", Tensor(1, new long[] { 1, 4 }, new float[] { 0, 0, 1, 1 }.SelectMany(System.BitConverter.GetBytes).ToArray()))),
                Bytes(1, Constant("labels", Tensor(7, new long[] { 1 }, System.BitConverter.GetBytes(1L)))),
                Bytes(1, Constant("scores", Tensor(1, new long[] { 1 }, System.BitConverter.GetBytes(0.95f)))),
                Bytes(1, reduceMax),
                Str(2, "tiny_mask_rcnn"),
                Bytes(11, Value("input", 1)),
                Bytes(12, Value("boxes", 1)), Bytes(12, Value("labels", 7)), Bytes(12, Value("scores", 1)), Bytes(12, Value("masks", 1)));
            // ModelProto: ir_version 1, graph 7, opset_import 8 (domain 1, version 2)
            return Msg(Int(1, 7), Bytes(7, graph), Bytes(8, Msg(Str(1, ""), Int(2, 13))));
        }
        #endregion

        [Fact]
        public void PredictorLoadsAModelAndReturnsTheMaskOfTheBrightObject()
        {
            var predictor = new MaskRCNNPredictor(TinyMaskRcnn(), "{\"classes\": [\"background\", \"pump\"]}");
            Assert.Equal(new[] { "background", "pump" }, predictor.Labels);

            var image = new Image<Bgr, byte>(32, 24);
            for (int y = 6; y < 14; y++)
                for (int x = 8; x < 18; x++)
                    image[y, x] = new Bgr(255, 255, 255);

            List<SegmentationResult> results = predictor.Predict(image.Mat, 0.9f);

            SegmentationResult pump = Assert.Single(results);
            Assert.Equal("pump", pump.Label);
            Assert.Equal(0.95f, pump.Score, 3);
            Assert.Equal(new System.Drawing.Rectangle(8, 6, 10, 8), pump.BoundingBox);
            Assert.Equal(80, CvInvoke.CountNonZero(SegmentationPredictor.BitmapToMatMask(pump.Mask)));
        }
    }
}
