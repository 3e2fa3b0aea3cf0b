// Stand-in for Emgu.CV.Image<TColor, TDepth>: an image whose pixels live in a managed TDepth[rows, cols, channels]
// array (Data), with an OpenCvSharp Mat over that pinned array, so that Data, Bytes and OpenCV calls all see the
// same pixels. A set ROI makes the image behave as that region (size, copies, and OpenCV calls), as in Emgu.
using System;
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.Util;

namespace Emgu.CV
{
    [Serializable]
    public class Image<TColor, TDepth> : CvArray<TDepth>, IInputOutputArray, System.Runtime.Serialization.ISerializable where TColor : struct, IColor where TDepth : new()
    {
        private TDepth[,,] _array;
        private OpenCvSharp.Mat _full;
        private Rectangle _roi = Rectangle.Empty;
        private OpenCvSharp.Mat _out;
        private IntPtr _outData;
        private OpenCvSharp.Mat _otherChannels;

        private static readonly int Channels = default(TColor).Dimension;
        private static readonly DepthType DepthT = Arr.DepthOf(typeof(TDepth));

        #region constructors
        private Image() { }

        public Image(int width, int height) { Alloc(height, width); }

        public Image(Size size) : this(size.Width, size.Height) { }

        /// <summary>An image with a copy of the pixels at scan0 (rows stride bytes apart).</summary>
        public Image(int width, int height, int stride, IntPtr scan0) : this(width, height)
        {
            using (var src = OpenCvSharp.Mat.FromPixelData(height, width, Arr.Type(DepthT, Channels), scan0, stride)) src.CopyTo(_full);
        }

        /// <summary>Serialized as Emgu does it: the size and the raw pixels (an image kept in a BinaryFormatter state).</summary>
        protected Image(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            Alloc(info.GetInt32("Rows"), info.GetInt32("Cols"));
            Bytes = (byte[])info.GetValue("Bytes", typeof(byte[]));
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Rows", _full.Rows);
            info.AddValue("Cols", _full.Cols);
            info.AddValue("Bytes", Bytes);
        }

        private void Alloc(int rows, int cols)
        {
            _full?.Dispose();
            _array = new TDepth[rows, cols, Channels];
            _full = OpenCvSharp.Mat.FromPixelData(rows, cols, Arr.Type(DepthT, Channels), _array);
            _roi = Rectangle.Empty;
            _otherChannels?.Dispose();
            _otherChannels = null;
        }

        /// <summary>Takes the pixels of a Mat, converting colour by channel count and depth by value.</summary>
        private void Adopt(OpenCvSharp.Mat m)
        {
            using (var c = ConvertChannels(m, Channels))
            {
                Alloc(c.Rows, c.Cols);
                c.ConvertTo(_full, _full.Type());
            }
        }

        internal static Image<TColor, TDepth> FromMat(OpenCvSharp.Mat m)
        {
            var img = new Image<TColor, TDepth>();
            img.Adopt(m);
            return img;
        }

        /// <summary>A Mat with the wanted channel count (grey, BGR or BGRA order).</summary>
        internal static OpenCvSharp.Mat ConvertChannels(OpenCvSharp.Mat m, int channels)
        {
            int have = m.Channels();
            if (have == channels) return m.Clone();
            OpenCvSharp.ColorConversionCodes code;
            if (have == 1) code = channels == 3 ? OpenCvSharp.ColorConversionCodes.GRAY2BGR : OpenCvSharp.ColorConversionCodes.GRAY2BGRA;
            else if (have == 3) code = channels == 1 ? OpenCvSharp.ColorConversionCodes.BGR2GRAY : OpenCvSharp.ColorConversionCodes.BGR2BGRA;
            else code = channels == 1 ? OpenCvSharp.ColorConversionCodes.BGRA2GRAY : OpenCvSharp.ColorConversionCodes.BGRA2BGR;
            var r = new OpenCvSharp.Mat();
            OpenCvSharp.Cv2.CvtColor(m, r, code);
            return r;
        }
        #endregion

        #region array hooks
        /// <summary>The ROI (or whole image) as a Mat header over the managed pixels.</summary>
        private OpenCvSharp.Mat View => _roi.IsEmpty ? _full : new OpenCvSharp.Mat(_full, Arr.Cv(_roi));

        public override IntPtr Ptr => _full.CvPtr;
        internal override OpenCvSharp.Mat CvIn() => View;
        internal override OpenCvSharp.Mat CvOut() { _out = View; _outData = _out.Data; return _out; }

        /// <summary>When OpenCV reallocated the output (other size or type), the image takes the result over; a result
        /// with another channel count (Farneback's two-channel flow) is kept as it is and handed out through Mat.</summary>
        internal override void CvDone()
        {
            var o = _out;
            _out = null;
            if (o == null) return;
            bool inPlace = o.Data == _outData && o.Type() == Arr.Type(DepthT, Channels) && o.Rows == Height && o.Cols == Width;
            if (!inPlace && o.Channels() != Channels) { var kept = o.Clone(); Alloc(kept.Rows, kept.Cols); _otherChannels = kept; }
            else if (!inPlace) using (var copy = o.Clone()) Adopt(copy);
            if (o != _full) o.Dispose();
        }
        #endregion

        #region properties
        public TDepth[,,] Data => _array;

        public int Width => _roi.IsEmpty ? _full.Cols : _roi.Width;
        public int Height => _roi.IsEmpty ? _full.Rows : _roi.Height;
        public int Cols => Width;
        public int Rows => Height;
        public Size Size => new Size(Width, Height);

        public Rectangle ROI
        {
            get => _roi.IsEmpty ? new Rectangle(0, 0, _full.Cols, _full.Rows) : _roi;
            set
            {
                var r = Rectangle.Intersect(value, new Rectangle(0, 0, _full.Cols, _full.Rows));
                _roi = value.IsEmpty || r == new Rectangle(0, 0, _full.Cols, _full.Rows) ? Rectangle.Empty : r;
            }
        }

        /// <summary>The raw pixels of the whole image, row after row.</summary>
        public override byte[] Bytes
        {
            get
            {
                var b = new byte[Buffer.ByteLength(_array)];
                Buffer.BlockCopy(_array, 0, b, 0, b.Length);
                return b;
            }
            set => Buffer.BlockCopy(value, 0, _array, 0, Math.Min(value.Length, Buffer.ByteLength(_array)));
        }

        /// <summary>A Mat header sharing the pixels of the ROI.</summary>
        public Mat Mat => new Mat(new OpenCvSharp.Mat(_otherChannels ?? _full, Arr.Cv(ROI)));

        public TColor this[int row, int col]
        {
            get
            {
                var r = ROI;
                var c = new TColor();
                var s = new MCvScalar();
                double[] v = new double[4];
                for (int i = 0; i < Channels; i++) v[i] = System.Convert.ToDouble(_array[row + r.Y, col + r.X, i]);
                s.V0 = v[0]; s.V1 = v[1]; s.V2 = v[2]; s.V3 = v[3];
                c.MCvScalar = s;
                return c;
            }
            set
            {
                var r = ROI;
                double[] v = value.MCvScalar.ToArray();
                for (int i = 0; i < Channels; i++) _array[row + r.Y, col + r.X, i] = (TDepth)System.Convert.ChangeType(v[i], typeof(TDepth));
            }
        }
        #endregion

        #region copies and conversions
        /// <summary>A new image holding a copy of the ROI.</summary>
        public Image<TColor, TDepth> Copy()
        {
            var img = new Image<TColor, TDepth>(Width, Height);
            View.CopyTo(img._full);
            return img;
        }

        /// <summary>A new image holding a copy of the ROI where the mask is non-zero (all of it for no mask).</summary>
        public Image<TColor, TDepth> Copy(Image<Gray, byte> mask)
        {
            if (mask == null) return Copy();
            var img = new Image<TColor, TDepth>(Width, Height);
            View.CopyTo(img._full, mask.View);
            return img;
        }

        public Image<TColor, TDepth> Copy(Rectangle roi)
        {
            var img = new Image<TColor, TDepth>(roi.Width, roi.Height);
            using (var v = new OpenCvSharp.Mat(_full, Arr.Cv(roi))) v.CopyTo(img._full);
            return img;
        }

        /// <summary>A copy of the whole image, with the same ROI.</summary>
        public Image<TColor, TDepth> Clone()
        {
            var img = new Image<TColor, TDepth>(_full.Cols, _full.Rows);
            _full.CopyTo(img._full);
            img._roi = _roi;
            return img;
        }

        /// <summary>The ROI converted to another colour (by OpenCV's colour conversion) and depth (by value), except that,
        /// as in Emgu, bytes from another depth whose values fall outside 0..255 take the ROI's min..max (over all
        /// channels) stretched onto 0..255 (ConvertScaleAbs with scale 255 / (max - min) and shift -min * scale).</summary>
        public Image<TOtherColor, TOtherDepth> Convert<TOtherColor, TOtherDepth>() where TOtherColor : struct, IColor where TOtherDepth : new()
        {
            var src = View;
            if (typeof(TOtherDepth) == typeof(byte) && typeof(TDepth) != typeof(byte))
            {
                MinMax(out double[] mins, out double[] maxs, out _, out _);
                double min = mins[0], max = maxs[0];
                for (int i = 1; i < Channels; i++) { min = Math.Min(min, mins[i]); max = Math.Max(max, maxs[i]); }
                if (min < 0 || max > 255)
                {
                    double scale = max == min ? 0 : 255 / (max - min);
                    src = new OpenCvSharp.Mat();
                    OpenCvSharp.Cv2.ConvertScaleAbs(View, src, scale, scale == 0 ? min : -min * scale);
                }
            }
            var code = ColorCode(typeof(TColor), typeof(TOtherColor));
            if (code < 0) return Image<TOtherColor, TOtherDepth>.FromMat(src);
            using (var c = new OpenCvSharp.Mat())
            {
                OpenCvSharp.Cv2.CvtColor(src, c, (OpenCvSharp.ColorConversionCodes)code);
                return Image<TOtherColor, TOtherDepth>.FromMat(c);
            }
        }

        private static int ColorCode(Type from, Type to)
        {
            if (from == to) return -1;
            string f = from.Name, t = to.Name;
            switch (f + ">" + t)
            {
                case "Gray>Bgr": case "Gray>Rgb": return 8;
                case "Gray>Bgra": return 9;
                case "Bgr>Gray": return 6;
                case "Rgb>Gray": return 7;
                case "Bgra>Gray": return 10;
                case "Bgr>Rgb": case "Rgb>Bgr": return 4;
                case "Bgr>Bgra": return 0;
                case "Bgra>Bgr": return 1;
                case "Rgb>Bgra": return 2;
                case "Bgra>Rgb": return 3;
            }
            throw new NotSupportedException("colour conversion " + f + " to " + t);
        }

        /// <summary>The ROI rotated by angle degrees (counter-clockwise) about its centre; crop keeps the size, else the image grows to hold all of it.</summary>
        public Image<TColor, TDepth> Rotate(double angle, TColor background, bool crop = true)
        {
            var src = View;
            var center = new OpenCvSharp.Point2f(src.Cols / 2f, src.Rows / 2f);
            using (var rot = OpenCvSharp.Cv2.GetRotationMatrix2D(center, angle, 1))
            using (var dst = new OpenCvSharp.Mat())
            {
                var size = src.Size();
                if (!crop)
                {
                    double a = angle * Math.PI / 180, c = Math.Abs(Math.Cos(a)), s = Math.Abs(Math.Sin(a));
                    size = new OpenCvSharp.Size((int)Math.Round(src.Cols * c + src.Rows * s), (int)Math.Round(src.Cols * s + src.Rows * c));
                    rot.Set<double>(0, 2, rot.At<double>(0, 2) + size.Width / 2.0 - center.X);
                    rot.Set<double>(1, 2, rot.At<double>(1, 2) + size.Height / 2.0 - center.Y);
                }
                OpenCvSharp.Cv2.WarpAffine(src, dst, rot, size, OpenCvSharp.InterpolationFlags.Linear, OpenCvSharp.BorderTypes.Constant, Arr.Cv(background.MCvScalar));
                return FromMat(dst);
            }
        }

        /// <summary>The mean of each channel over the ROI.</summary>
        public TColor GetAverage()
        {
            var c = new TColor();
            c.MCvScalar = Arr.Sd(OpenCvSharp.Cv2.Mean(View));
            return c;
        }

        /// <summary>A UMat holding a copy of the ROI.</summary>
        public UMat ToUMat() => new UMat(View.Clone(), true);

        public Image<Gray, TDepth>[] Split()
        {
            var parts = View.Split();
            var r = new Image<Gray, TDepth>[parts.Length];
            for (int i = 0; i < parts.Length; i++) { r[i] = Image<Gray, TDepth>.FromMat(parts[i]); parts[i].Dispose(); }
            return r;
        }

        public Image<Gray, float> MatchTemplate(Image<TColor, TDepth> template, TemplateMatchingType method)
        {
            using (var res = new OpenCvSharp.Mat())
            {
                OpenCvSharp.Cv2.MatchTemplate(View, template.View, res, (OpenCvSharp.TemplateMatchModes)method);
                return Image<Gray, float>.FromMat(res);
            }
        }

        /// <summary>The ROI encoded as JPEG.</summary>
        public byte[] ToJpegData(int quality = 95)
        {
            OpenCvSharp.Cv2.ImEncode(".jpg", ChannelsForCodec(), out byte[] buf, new OpenCvSharp.ImageEncodingParam(OpenCvSharp.ImwriteFlags.JpegQuality, quality));
            return buf;
        }

        private OpenCvSharp.Mat ChannelsForCodec() => typeof(TColor) == typeof(Rgb) ? View.CvtColor(OpenCvSharp.ColorConversionCodes.RGB2BGR) : View;
        #endregion

        #region pixel work
        public void SetZero() => View.SetTo(new OpenCvSharp.Scalar(0));

        public void Draw(Rectangle rect, TColor color, int thickness = 1, LineType lineType = LineType.EightConnected, int shift = 0)
            => OpenCvSharp.Cv2.Rectangle(View, Arr.Cv(rect), Arr.Cv(color.MCvScalar), thickness, (OpenCvSharp.LineTypes)lineType, shift);

        public void Draw(CircleF circle, TColor color, int thickness = 1, LineType lineType = LineType.EightConnected, int shift = 0)
            => OpenCvSharp.Cv2.Circle(View, new OpenCvSharp.Point((int)System.Math.Round(circle.Center.X), (int)System.Math.Round(circle.Center.Y)), (int)System.Math.Round(circle.Radius), Arr.Cv(color.MCvScalar), thickness, (OpenCvSharp.LineTypes)lineType, shift);

        /// <summary>Per channel minimum and maximum of the ROI with their locations.</summary>
        public void MinMax(out double[] minValues, out double[] maxValues, out Point[] minLocations, out Point[] maxLocations)
        {
            minValues = new double[Channels]; maxValues = new double[Channels];
            minLocations = new Point[Channels]; maxLocations = new Point[Channels];
            var parts = View.Split();
            for (int i = 0; i < Channels; i++)
            {
                OpenCvSharp.Cv2.MinMaxLoc(parts[i], out double mn, out double mx, out OpenCvSharp.Point pmn, out OpenCvSharp.Point pmx);
                minValues[i] = mn; maxValues[i] = mx; minLocations[i] = Arr.Sd(pmn); maxLocations[i] = Arr.Sd(pmx);
                parts[i].Dispose();
            }
        }

        public int[] CountNonzero()
        {
            var parts = View.Split();
            var r = new int[Channels];
            for (int i = 0; i < Channels; i++) { r[i] = OpenCvSharp.Cv2.CountNonZero(parts[i]); parts[i].Dispose(); }
            return r;
        }

        private Image<TColor, TDepth> Apply(Func<OpenCvSharp.Mat, OpenCvSharp.MatExpr> op)
        {
            using (var e = op(View)) using (var m = e.ToMat()) return FromMat(m);
        }

        public static Image<TColor, TDepth> operator *(Image<TColor, TDepth> img, double scale) => img.Apply(m => m * scale);
        public static Image<TColor, TDepth> operator /(Image<TColor, TDepth> img, double scale) => img.Apply(m => m / scale);
        public static Image<TColor, TDepth> operator ~(Image<TColor, TDepth> img) => img.Apply(m => ~m);
        #endregion

        protected override void DisposeObject() { _full?.Dispose(); _array = null; }
    }
}
