using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using System.Text;
using System.Threading;

namespace Viewer.Tests
{
    /// <summary>
    /// The small segmentation model of tests/Calculations.Tests (an ONNX Mask R-CNN stand-in: one
    /// detection of class 1, "Pump", whose mask is the brightest channel of each pixel), handed to
    /// 009's own loading code the way a ResourceManager allows: a satellite resource assembly
    /// (culture "en") with the embedded model's names, beside the test.
    /// </summary>
    internal static class SegmentationModel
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

        internal static byte[] TinyMaskRcnn()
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

        private static bool _installed;

        /// <summary>Writes en/QUAVIREX.Segmentation.resources.dll once and makes "en" the UI culture.</summary>
        internal static void Install()
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
            if (_installed) return;
            _installed = true;
            Assembly seg = typeof(QUAVIREX.Segmentation.SegmentationPredictor).Assembly;
            string dir = Path.Combine(Path.GetDirectoryName(seg.Location), "en");
            Directory.CreateDirectory(dir);
            var name = new AssemblyName(seg.GetName().Name + ".resources") { CultureInfo = new CultureInfo("en"), Version = seg.GetName().Version };
            AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, dir);
            ModuleBuilder mb = ab.DefineDynamicModule(name.Name, name.Name + ".dll");
            IResourceWriter rw = mb.DefineResource("QUAVIREX.Segmentation.Properties.Resources.en.resources", "", ResourceAttributes.Public);
            byte[] meta = Encoding.UTF8.GetBytes("{\"classes\": [\"background\", \"Pump\"]}");
            rw.AddResource("mask_rcnn_quavirex", TinyMaskRcnn());
            rw.AddResource("mask_rcnn_quavirex_metadata", meta);
            rw.AddResource("mask_rcnn_quavirex_pipes", TinyMaskRcnn());
            rw.AddResource("mask_rcnn_quavirex_pipes_metadata", meta);
            rw.AddResource("vit_t_encoder", TinyMaskRcnn());
            rw.AddResource("vit_t_decoder", TinyMaskRcnn());
            ab.Save(name.Name + ".dll");
        }
    }
}
