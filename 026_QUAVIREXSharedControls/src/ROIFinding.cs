/*
 * Locates a template image inside a larger bitmap by multi-scale normalized template matching with
 * Emgu CV. The public FindROI crops the search bitmap to a margin around the expected rectangle
 * and resizes that crop through scales chosen by the search type. It keeps the best correlation,
 * maps its location back to full-image coordinates, and falls back to the expected rectangle when
 * the best score does not exceed FAIL_PERCENT. The static constructor reads the settings once from
 * application config; Crop reads the crop margin on each call. With DIAGNOSTICS on, the search
 * area, template and scores are written to a diagnostics folder.
 */
using Hierarchy;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls
{
    using Emgu.CV;
    using Emgu.CV.CvEnum;
    using Emgu.CV.Structure;
    using System.Drawing;
    using System.IO;
    using System.Configuration;

	public static class ROIFinding
    {
        /// <summary>
        /// Scale decrement in percent: Maximum tries 132, 124, ..., 68 (9 scales), Minimum tries
        /// 116 down to 84 (5 scales), and any other type tries only 100.
        /// </summary>
        private const int STEP = 8;
        private const int MAX_SEARCH_START = 132;
        private const int MAX_SEARCH_END = 68;
        private const int MIN_SEARCH_START = 116;
        private const int MIN_SEARCH_END = 84;
        private const int NONE_SEARCH_START = 100;
        private const int NONE_SEARCH_END = 100;
        public static bool DIAGNOSTICS = false;
        public static bool ENABLED = true;
        /// <summary>
        /// The best normalized score must be strictly above this for a match to count.
        /// </summary>
        public static double FAIL_PERCENT = 0.8;
        public static bool CROP = true;

        /// <summary>
        /// Missing or unparseable settings fall back to the same defaults as the field
        /// initializers.
        /// </summary>
        static ROIFinding()
        {
            DIAGNOSTICS = bool.TryParse(ConfigurationManager.AppSettings["RoiFinding_Diagnostics"], out var diagnostics) ? diagnostics : false;
            ENABLED = bool.TryParse(ConfigurationManager.AppSettings["RoiFinding_Enabled"], out var enabled) ? enabled : true;
            FAIL_PERCENT = double.TryParse(ConfigurationManager.AppSettings["RoiFinding_FailurePercent"], out var failPercent) ? failPercent : 0.8;
            CROP = bool.TryParse(ConfigurationManager.AppSettings["RoiFinding_Crop"], out var crop) ? crop : true;
        }

        /// <summary>
        /// Returns the found rectangle in full search-image coordinates, the crop area used, and
        /// whether the best score beat FAIL_PERCENT; on failure the input targetRec comes back
        /// instead. A null targetBmp uses the TargetImage resource as the template.
        /// </summary>
        private static (Rectangle, Rectangle, bool) FindROI(Bitmap searchBmp, Rectangle targetRec, enRoiFindingType type, Bitmap targetBmp = null)
        {
            Rectangle foundRec = new Rectangle();

            Bitmap cropped = null;
            var cropSearchRec = new Rectangle(0, 0, searchBmp.Width, searchBmp.Height);
            Image<Gray, byte> searchImage = null;
            Image<Gray, byte> targetImage = null;
            int maxScalePercent = 0;
            double maxSurety = 0;
            Point maxLocation = new Point();
            try
            {
                // Without cropping, cropSearchRec stays the full image and no offset is added
                // later.
                cropped = CROP ? Crop(searchBmp, targetRec, type, out cropSearchRec) : (Bitmap) searchBmp.Clone();
                searchImage = cropped.ToImage<Gray, byte>();
                targetImage = targetBmp == null ? new Bitmap(Properties.Resources.TargetImage).ToImage<Gray, byte>() : targetBmp.ToImage<Gray, byte>();
                var (searchStart, searchEnd) = GetSearchStartEnd(type);
                // Scales run from largest to smallest; the loop stops once the scaled search image
                // would be smaller than the template, because MatchTemplate needs the template to
                // fit.
                for (int scalePercent = searchStart; scalePercent >= searchEnd; scalePercent -= STEP)
                {
                    try
                    {
                        double min = 0, max = 0;
                        Point minLoc = new Point(), maxLoc = new Point();
                        double scale = scalePercent / 100.0;
                        int scaledWidth = (int)(searchImage.Width * scale);
                        int scaledHeight = (int)(searchImage.Height * scale);
                        if (scaledWidth < targetImage.Width || scaledHeight < targetImage.Height)
                        {
                            break;
                        }
                        // Each scale's resized bitmap, image and match result are disposed within
                        // its own iteration.
                        using (var searchBitmap = searchImage.ToBitmap())
                        using (var scaledBitmap = new Bitmap(searchBitmap, new Size(scaledWidth, scaledHeight)))
                        using (var scaledImage = scaledBitmap.ToImage<Gray, byte>())
                        using (var matchResult = scaledImage.MatchTemplate(targetImage, TemplateMatchingType.CcoeffNormed))
                        {
                            // With CcoeffNormed the best match is the maximum value, and maxLoc is
                            // the template's top-left corner in the scaled image.
                            CvInvoke.MinMaxLoc(matchResult, ref min, ref max, ref minLoc, ref maxLoc);
                        }
                        // The strict comparison keeps the earlier, larger scale on ties; a scale
                        // that throws is skipped.
                        if (max > maxSurety)
                        {
                            maxScalePercent = scalePercent;
                            maxSurety = max;
                            maxLocation = maxLoc;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Dividing by the scale maps back to unscaled crop coordinates. Example: best at
                // 124 percent with maxLoc (62,31) and a 124x62 template gives (50,25) and 100x50;
                // with crop origin (300,200) the result is (350,225,100,50).
                double searchScale = maxScalePercent / 100.0;
                int targetX = (int)(maxLocation.X / searchScale);
                int targetY = (int)(maxLocation.Y / searchScale);
                int targetWidth = (int)(targetImage.Width / searchScale);
                int targetHeight = (int)(targetImage.Height / searchScale);
                if (CROP)
                {
                    targetX += cropSearchRec.X;
                    targetY += cropSearchRec.Y;
                }
                foundRec = new Rectangle(targetX, targetY, targetWidth, targetHeight);

				if (DIAGNOSTICS)
                {
                    try
                    {
                        targetBmp.Save(GetDiagnosticsPath("Roi_Finding_Target.bmp"));
                        using (StreamWriter sw = File.AppendText(GetDiagnosticsPath("Roi_Finding_Match_Values.txt")))
                        {
                            sw.WriteLine(maxSurety.ToString(), true);
                        }
                    }
                    catch
                    {
                        // oh well
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("FindROI threw an exception " + e.Message + " " + e.StackTrace);
            }
            finally
            {
                searchImage?.Dispose();
                targetImage?.Dispose();
                cropped?.Dispose();
            }
            // maxSurety starts at 0, so if every scale broke off or threw, the fallback is
            // returned.
            return maxSurety > FAIL_PERCENT ? (foundRec, cropSearchRec, true) : (targetRec, cropSearchRec, false);
        }
        /// <summary>
        /// Also returns as diagnosticBmp a 32-bit copy of searchBmp with the returned rectangle
        /// drawn in red.
        /// </summary>
        public static Rectangle FindROI(Bitmap searchBmp, Bitmap targetBmp, Rectangle targetRec, enRoiFindingType type, out Bitmap diagnosticBmp, out bool success)
        {
            var (foundRectangle, cropSearchRec, found) = FindROI(searchBmp, targetRec, type, targetBmp);
            success = found;
            diagnosticBmp = HandleDiagnosticImage(searchBmp, foundRectangle, targetRec, cropSearchRec);
            
            return foundRectangle;
        }

        /// <summary>
        /// Any type other than Minimum or Maximum gets a single pass at 100 percent.
        /// </summary>
        private static (int searchStart, int searchEnd) GetSearchStartEnd(enRoiFindingType type)
        {
            int start;
            int end;
            switch (type)
            {
                case enRoiFindingType.Minimum:
                    start = MIN_SEARCH_START;
                    end = MIN_SEARCH_END;
                    break;
                default:
                    start = NONE_SEARCH_START;
                    end = NONE_SEARCH_END;
                    break;
                case enRoiFindingType.Maximum:
                    start = MAX_SEARCH_START;
                    end = MAX_SEARCH_END;
                    break;
            }

            return (start, end);
        }
        
        private static Bitmap HandleDiagnosticImage(Bitmap bmp, Rectangle foundRec, Rectangle originalRec, Rectangle cropRec)
        {
            Bitmap res = new Bitmap(bmp.Width, bmp.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(res))
            using (var pen = new Pen(Color.Red))
            {
                graphics.DrawImage(bmp, 0, 0);
                graphics.DrawRectangle(pen, foundRec);
            }
            return res;
        }

        /// <summary>
        /// Grows the rectangle by inflateAmount on every side, caps its size at the bounds, then
        /// shifts it back inside. Example: (50,50,100,100) inflated by 200 in 1000x800 bounds
        /// becomes 500x500 at (-150,-150), clamped to (0,0,500,500).
        /// </summary>
        private static Rectangle InflateWithinBounds(Rectangle rectangle, int inflateAmount, Rectangle bounds)
        {
            var width = Math.Min(rectangle.Width + (inflateAmount * 2), bounds.Width);
            var height = Math.Min(rectangle.Height + (inflateAmount * 2), bounds.Height);

            var posX = rectangle.X - inflateAmount;
            var posY = rectangle.Y - inflateAmount;

            if (posX + width > bounds.Width)
            {
                posX -= posX + width - bounds.Width;
            }

            if (posY + height > bounds.Height)
            {
                posY -= posY + height - bounds.Height;
            }

            posX = Math.Max(bounds.Left, posX);
            posY = Math.Max(bounds.Top, posY);

            return new Rectangle(posX, posY, width, height);
        }

        private static Bitmap Crop(Bitmap searchBmp, Rectangle targetRec, enRoiFindingType type, out Rectangle cropArea)
        {
            // The margin comes from the RoiFinding_CropInflateFactor setting and is 200 pixels
            // when that is missing or unparseable.
            var inflateFactor = int.TryParse(ConfigurationManager.AppSettings["RoiFinding_CropInflateFactor"], out var parsedFactor) ? parsedFactor : 200;

            cropArea = InflateWithinBounds(targetRec, inflateFactor, new Rectangle(0, 0, searchBmp.Width, searchBmp.Height));
            
            Bitmap cropped = new Bitmap(cropArea.Width, cropArea.Height);
            using (Graphics g = Graphics.FromImage(cropped))
            {
                // Drawing the full image offset by the negative crop origin copies exactly the
                // cropArea region into the new bitmap.
                g.DrawImage(searchBmp, new Rectangle(-cropArea.X, -cropArea.Y, searchBmp.Width, searchBmp.Height));
            }

            // Saves the full image with the crop area outlined in pink and the expected rectangle
            // in green.
            if (DIAGNOSTICS)
            {
                using (var orig = (Bitmap) searchBmp.Clone())
                using (var cloned = new Bitmap(orig.Width, orig.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                {
                    using (var gr = Graphics.FromImage(cloned))
                    using (var pen = new Pen(Color.HotPink))
                    using (var targetPen = new Pen(Color.LightGreen, 2))
                    {
                        gr.DrawImage(orig, 0, 0);
                        gr.DrawRectangle(pen, cropArea);
                        gr.DrawRectangle(targetPen, targetRec);
                    }

                    cloned.Save(GetDiagnosticsPath("Roi_Finding_Search_Area.bmp"));
                }
            }
            
            return cropped;
        }

        /// <summary>
        /// Creates the fixed diagnostics folder when it is absent and returns the path of name
        /// inside it.
        /// </summary>
        public static string GetDiagnosticsPath(string name)
        {
            var path = "C:\\QUAVIREX\\ROI_Finding_Diagnostics";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return Path.Combine(path, name);
        }
    }
}
