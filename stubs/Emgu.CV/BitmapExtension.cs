// Stand-in for Emgu.CV.BitmapExtension (Emgu.CV.Bitmap): conversions between System.Drawing bitmaps and Mat /
// Image. Grey pixels become an 8 bpp bitmap with a grey palette, three channels 24 bpp, four channels 32 bpp ARGB;
// Rgb images are swapped to the bitmap's BGR order.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public static class BitmapExtension
    {
        public static Bitmap ToBitmap(this Mat mat, bool tryDataSharing = false) => MatToBitmap(mat.M);

        public static Bitmap ToBitmap<TColor, TDepth>(this Image<TColor, TDepth> image) where TColor : struct, IColor where TDepth : new()
        {
            var view = image.CvIn();
            if (typeof(TColor) != typeof(Rgb)) return MatToBitmap(view);
            using (var bgr = view.CvtColor(OpenCvSharp.ColorConversionCodes.RGB2BGR)) return MatToBitmap(bgr);
        }

        /// <summary>A bitmap of the image (here a copy of its pixels).</summary>
        public static Bitmap AsBitmap<TColor, TDepth>(this Image<TColor, TDepth> image) where TColor : struct, IColor where TDepth : new() => image.ToBitmap();

        public static Mat ToMat(this Bitmap bitmap) => new Mat(BitmapToMat(bitmap));

        public static Image<TColor, TDepth> ToImage<TColor, TDepth>(this Bitmap bitmap) where TColor : struct, IColor where TDepth : new()
        {
            using (var m = BitmapToMat(bitmap))
            {
                if (typeof(TColor) != typeof(Rgb) || m.Channels() == 1) return Image<TColor, TDepth>.FromMat(m);
                using (var rgb = m.CvtColor(m.Channels() == 3 ? OpenCvSharp.ColorConversionCodes.BGR2RGB : OpenCvSharp.ColorConversionCodes.BGRA2RGB))
                    return Image<TColor, TDepth>.FromMat(rgb);
            }
        }

        internal static Bitmap MatToBitmap(OpenCvSharp.Mat src)
        {
            OpenCvSharp.Mat m = src;
            if (src.Depth() != OpenCvSharp.MatType.CV_8U) { m = new OpenCvSharp.Mat(); src.ConvertTo(m, OpenCvSharp.MatType.MakeType(OpenCvSharp.MatType.CV_8U, src.Channels())); }
            int ch = m.Channels();
            PixelFormat pf = ch == 1 ? PixelFormat.Format8bppIndexed : ch == 3 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            var bmp = new Bitmap(m.Cols, m.Rows, pf);
            if (ch == 1)
            {
                var pal = bmp.Palette;
                for (int i = 0; i < 256; i++) pal.Entries[i] = Color.FromArgb(i, i, i);
                bmp.Palette = pal;
            }
            var bd = bmp.LockBits(new Rectangle(0, 0, m.Cols, m.Rows), ImageLockMode.WriteOnly, pf);
            try
            {
                using (var dst = OpenCvSharp.Mat.FromPixelData(m.Rows, m.Cols, m.Type(), bd.Scan0, bd.Stride)) m.CopyTo(dst);
            }
            finally
            {
                bmp.UnlockBits(bd);
                if (m != src) m.Dispose();
            }
            return bmp;
        }

        /// <summary>A Mat of the bitmap: 24 bpp gives BGR, others (8 bpp indexed through its palette) BGRA.</summary>
        internal static OpenCvSharp.Mat BitmapToMat(Bitmap bitmap)
        {
            var rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            if (bitmap.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                var bd = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
                try
                {
                    var bgra = new OpenCvSharp.Mat();
                    using (var src = OpenCvSharp.Mat.FromPixelData(bitmap.Height, bitmap.Width, OpenCvSharp.MatType.CV_8UC1, bd.Scan0, bd.Stride)) OpenCvSharp.Cv2.Merge(new[] { src, src, src, src }, bgra);
                    var entries = bitmap.Palette.Entries;
                    var lut = new OpenCvSharp.Vec4b[256];
                    for (int i = 0; i < 256; i++) lut[i] = i < entries.Length ? new OpenCvSharp.Vec4b(entries[i].B, entries[i].G, entries[i].R, entries[i].A) : new OpenCvSharp.Vec4b((byte)i, (byte)i, (byte)i, 255);
                    using (var l = OpenCvSharp.Mat.FromArray(lut)) OpenCvSharp.Cv2.LUT(bgra, l, bgra);
                    return bgra;
                }
                finally { bitmap.UnlockBits(bd); }
            }
            PixelFormat pf = bitmap.PixelFormat == PixelFormat.Format24bppRgb ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            var type = pf == PixelFormat.Format24bppRgb ? OpenCvSharp.MatType.CV_8UC3 : OpenCvSharp.MatType.CV_8UC4;
            var data = bitmap.LockBits(rect, ImageLockMode.ReadOnly, pf);
            try
            {
                var m = new OpenCvSharp.Mat();
                using (var src = OpenCvSharp.Mat.FromPixelData(bitmap.Height, bitmap.Width, type, data.Scan0, data.Stride)) src.CopyTo(m);
                return m;
            }
            finally { bitmap.UnlockBits(data); }
        }
    }
}
