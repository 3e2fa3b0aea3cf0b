using System;
using System.Drawing;
using System.Collections;
namespace QUAVIREX.Shared.Controls {
    /// <summary>
    /// Some miscellaneous drawing-related math functions grouped together.
    /// </summary>
    public class DrawingMath {
        private DrawingMath()
        {
        }
        /// <summary>
        /// Unboxes a double, int or float; any other type, null included, yields 0.
        /// </summary>
        public static double ToDouble(Object obj) {
            if(obj is double)
                return (double)obj;
            else if(obj is int)
                return (int)obj;
            else if(obj is float)
                return (float)obj;
            return 0;
        }
        public static float ToFloat(Object obj) {
            if(obj is float)
                return (float)obj;
            else if(obj is int)
                return (int)obj;
            else if(obj is double)
                return (float)(double)obj;
            return 0;
        }
        /// <summary>
        /// Floats and doubles are rounded by adding 0.5 and then truncating toward zero, so 2.5
        /// gives 3 and -1.7 gives -1, because -1.2 truncates to -1.
        /// </summary>
        public static int ToInt(Object obj) {
            if(obj is int)
                return (int)obj;
            else if(obj is float)
                return (int)(0.5f + (float)obj);
            else if(obj is double)
                return (int)(0.5 + (double)obj);
            return 0;
        }
        /// <summary>
        /// Returns greater of specified objects. Objects may be ints or doubles or DateTimes but not mixed type
        /// </summary>
        public static object GreaterOf(Object o1, Object o2) {
            if(o1 is DateTime && o2 is DateTime) {
                DateTime d1 = (DateTime)o1;
                DateTime d2 = (DateTime)o2;
                if(d1 > d2)
                    return d1;
                else
                    return d2;
            }
            else if(o1 is DateTime || o2 is DateTime) {
                throw new ArgumentException("Cannot compare DateTime with non-DateTime objects");
            }
            else {
                double v1 = ToDouble(o1);
                double v2 = ToDouble(o2);
                if(v1 > v2)
                    return v1;
                else
                    return v2;
            }
        }
        /// <summary>
        /// Returns lesser of specified objects. Objects may be ints or doubles or DateTimes but not mixed type
        /// </summary>
        public static object LesserOf(Object o1, Object o2) {
            if(o1 is DateTime && o2 is DateTime) {
                DateTime d1 = (DateTime)o1;
                DateTime d2 = (DateTime)o2;
                if(d1 <= d2)
                    return d1;
                else
                    return d2;
            }
            else if(o1 is DateTime || o2 is DateTime) {
                throw new ArgumentException("Cannot compare DateTime with non-DateTime objects");
            }
            else {
                // As in GreaterOf, the result is a boxed double, but a tie returns the first
                // argument because the test is <=.
                double v1 = ToDouble(o1);
                double v2 = ToDouble(o2);
                if(v1 <= v2)
                    return v1;
                else
                    return v2;
            }
        }
        public static double DegToRad(double dDegrees) {
            return dDegrees * Math.PI / 180;
        }
        public static double RadToDeg(double dRadians) {
            return dRadians * 180 / Math.PI;
        }
        /// <summary>
        /// Result lies in 0..360 with both ends kept: 360 stays 360, -90 becomes 270 and 725
        /// becomes 5. The number of loop passes grows with the size of the input.
        /// </summary>
        public static double NormalizeDegrees(double a) {
            while(a < 0) a += 360;
            while(a > 360) a -= 360;
            return a;
        }
        /// <summary>
        /// Wraps into -180..180 with both ends kept; 190 becomes -170 and -190 becomes 170.
        /// </summary>
        public static double NormalizeDegrees180(double a) {
            while(a < -180) a += 360;
            while(a > 180) a -= 360;
            return a;
        }
        /// <summary>
        /// Unsigned smallest angle between the two, in 0..180. For 170 and -170, both are already
        /// normalized, they differ by 340, and that folds to 360 - 340 = 20.
        /// </summary>
        public static double AngularDifference(double a1, double a2) {
            double n1 = NormalizeDegrees180(a1);
            double n2 = NormalizeDegrees180(a2);
            double diff = 0.0;
            if(n1 > n2) diff = n1 - n2;
            else diff = n2 - n1;
            if(diff > 180.0) diff = 360.0 - diff;
            return diff;
        }
        /// <summary>
        /// Signed difference of angle a2 from the reference angle a1, in -180..180. Example: a
        /// reference of 170 and an angle of -170 give 20.
        /// </summary>
        public static double RelativeAngularDifference(double a1, double a2) {
            return NormalizeDegrees180(a2 - a1);
        }
        /// <summary>
        /// Phase in degrees (-180..180) of the component of wfrm at frequency (Hz), from a single
        /// DFT bin over the whole waveform sampled at framerate (samples per second).
        /// </summary>
        public static void WaveformPhaseAtFrequency(float[] wfrm, double framerate, double frequency, ref double phase) {
            // Sums the samples against a cosine and a negated sine at w radians per sample, giving
            // the real and imaginary parts of one DFT bin. Atan2 of these is the phase relative to
            // a cosine that starts at sample 0. For example, 1000 Hz at 8000 samples per second
            // gives w = π/4. An empty array leaves both sums at 0, and Atan2(0, 0) returns 0.
            double re = 0.0;
            double im = 0.0;
            double w = 2.0 * Math.PI * frequency / framerate;
            for(int i = 0; i < wfrm.Length; i++) {
                re += wfrm[i] * Math.Cos(w * i);
                im -= wfrm[i] * Math.Sin(w * i);
            }
            phase = RadToDeg(Math.Atan2(im, re));
        }
        public static float NormalizeDegrees(float a) {
            while(a < 0) a += 360;
            while(a > 360) a -= 360;
            return a;
        }
        /// <summary>
        /// Converts p to polar form about pCenter, adds angle in degrees to its bearing and
        /// converts back. When Y points down, as in GDI+ device space, a positive angle turns
        /// clockwise on screen: (1,0) rotated 90 about the origin gives about (0,1).
        /// </summary>
        public static PointF RotatePoint(PointF p, PointF pCenter, double angle) {
            p.X -= pCenter.X;
            p.Y -= pCenter.Y;
            double r = Math.Sqrt(p.X*p.X+p.Y*p.Y);
            double th = Math.Atan2(p.Y, p.X);
            th += DegToRad(angle);
            PointF pt = new PointF((float)(r*Math.Cos(th)), (float)(r*Math.Sin(th)));
            pt.X += pCenter.X;
            pt.Y += pCenter.Y;
            return pt;
        }
        /// <summary>
        /// Compares every pair once. A tie keeps the earliest pair, because only a strictly greater
        /// distance replaces it. Each list element must be a boxed PointF, or the cast throws.
        /// </summary>
        public static PointF[] FarthestPoints(ArrayList ptList) {
            if(ptList.Count < 2) throw new ArgumentException("Less than two points specified");
            PointF[] ret = new PointF[2];
            float max = float.MinValue;
            for(int i = 0; i < ptList.Count-1; i++) {
                PointF pt1 = (PointF)ptList[i];
                for(int j = i+1; j < ptList.Count; j++) {
                    PointF pt2 = (PointF)ptList[j];
                    float d = Distance(pt1, pt2);
                    if(d > max) {
                        ret[0] = pt1;
                        ret[1] = pt2;
                        max = d;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Returns the point that lies length beyond p2, along the direction from p1 to p2. In the
        /// general case dx is length/√(1+m²), given the sign of p1→p2, and dy = m·dx. Example: p1
        /// (0,0), p2 (3,4) and length 5 give m = 4/3, dx = 3 and dy = 4, so the result is (6,8).
        /// Equal points take the vertical branch and move toward lower Y.
        /// </summary>
        public static PointF ExtendLine(PointF p1, PointF p2, float length) {
            PointF result = new PointF(0.0f, 0.0f);
            if(Math.Abs(p2.X - p1.X) < 1e-10) {
                result.X = p2.X;
                if(p2.Y > p1.Y)
                    result.Y = p2.Y + length;
                else
                    result.Y = p2.Y - length;
            }
            else if(Math.Abs(p2.Y - p1.Y) < 1e-10) {
                result.Y = p2.Y;
                if(p2.X > p1.X)
                    result.X = p2.X + length;
                else
                    result.X = p2.X - length;
            }
            else {
                double m = (double)(p2.Y - p1.Y) / (double)(p2.X - p1.X);
                double dx = Math.Sqrt((length*length) / (1 + m*m));
                if(p2.X < p1.X) dx = -dx;
                double dy = m * dx;
                result.X = p2.X + (float)dx;
                result.Y = p2.Y + (float)dy;
            }
            return result;
        }
        /// <summary>
        /// Moves back from p2 toward p1 by length, the reverse of ExtendLine. The same p1 (0,0), p2
        /// (3,4) and length 5 give dx = -3 and dy = -4, returning (0,0). A length longer than the
        /// segment carries on past p1.
        /// </summary>
        public static PointF ShortenLine(PointF p1, PointF p2, float length) {
            PointF result = new PointF(0.0f, 0.0f);
            if(Math.Abs(p2.X - p1.X) < 1e-10) {
                result.X = p2.X;
                if(p2.Y > p1.Y)
                    result.Y = p2.Y - length;
                else
                    result.Y = p2.Y + length;
            }
            else if(Math.Abs(p2.Y - p1.Y) < 1e-10) {
                result.Y = p2.Y;
                if(p2.X > p1.X)
                    result.X = p2.X - length;
                else
                    result.X = p2.X + length;
            }
            else {
                double m = (double)(p2.Y - p1.Y) / (double)(p2.X - p1.X);
                double dx = Math.Sqrt((length*length) / (1 + m*m));
                if(p2.X > p1.X) dx = -dx;
                double dy = m * dx;
                result.X = p2.X + (float)dx;
                result.Y = p2.Y + (float)dy;
            }
            return result;
        }
        /// <summary>
        /// Returns a point |length| from p2, on the line through p2 perpendicular to p1→p2. A
        /// vertical line steps in +X and a horizontal one in -Y, each by length directly. Otherwise
        /// m becomes the perpendicular slope -1/m, dx is made negative when that slope is positive,
        /// and a negative length flips to the other side. Example: p1 (0,0), p2 (2,2) and length √2
        /// give m = -1, dx = 1 and dy = -1, so the result is (3,1); length -√2 gives (1,3).
        /// </summary>
        public static PointF Perpendicular(PointF p1, PointF p2, float length) {
            PointF result = new PointF(0.0f, 0.0f);
            if(Math.Abs(p2.X - p1.X) < 1e-10) {
                result.Y = p2.Y;
                result.X = p2.X + length;
            }
            else if(Math.Abs(p2.Y - p1.Y) < 1e-10) {
                result.X = p2.X;
                result.Y = p2.Y - length;
            }
            else {
                double m = (double)(p2.Y - p1.Y) / (double)(p2.X - p1.X);
                m = -1/m;
                double dx = Math.Sqrt((length*length) / (1 + m*m));
                if(m > 0) dx = -dx;
                double dy = m * dx;
                if(length > 0) {
                    result.X = p2.X + (float)dx;
                    result.Y = p2.Y + (float)dy;
                }
                else {
                    result.X = p2.X - (float)dx;
                    result.Y = p2.Y - (float)dy;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns a rectangle given two points. Makes sure that rectangle starts at
        /// the top left and ends at the bottom right.
        /// </summary>
        public static RectangleF NormalizeRectangle(PointF p1, PointF p2) {
            RectangleF rect = new RectangleF();
            // When a coordinate is equal in both points, the else branch runs and the width or
            // height comes out as zero.
            if(p1.X < p2.X) {
                rect.X = p1.X;
                rect.Width = p2.X - p1.X;
            }
            else {
                rect.X = p2.X;
                rect.Width = p1.X - p2.X;
            }
            if(p1.Y < p2.Y) {
                rect.Y = p1.Y;
                rect.Height = p2.Y - p1.Y;
            }
            else {
                rect.Y = p2.Y;
                rect.Height = p1.Y - p2.Y;
            }
            return rect;
        }
        /// <summary>
        /// Returns a rectangle given two points. Makes sure that rectangle starts at
        /// the top left and ends at the bottom right.
        /// </summary>
        public static Rectangle NormalizeRectangle(Point p1, Point p2) {
            Rectangle rect = new Rectangle();
            if(p1.X < p2.X) {
                rect.X = p1.X;
                rect.Width = p2.X - p1.X;
            }
            else {
                rect.X = p2.X;
                rect.Width = p1.X - p2.X;
            }
            if(p1.Y < p2.Y) {
                rect.Y = p1.Y;
                rect.Height = p2.Y - p1.Y;
            }
            else {
                rect.Y = p2.Y;
                rect.Height = p1.Y - p2.Y;
            }
            return rect;
        }
        /// <summary>
        /// Returns the bounding box of all the points. At least two points are needed, and
        /// identical points give a zero-size rectangle at that point.
        /// </summary>
        public static Rectangle NormalizeRectangle(Point[] pts) {
            if(pts.Length < 2) throw new ArgumentException("Too few points", "pts");
            int minx = pts[0].X;
            int maxx = minx;
            int miny = pts[0].Y;
            int maxy = miny;
            for(int i = 1; i < pts.Length; i++) {
                if(pts[i].X < minx) minx = pts[i].X;
                if(pts[i].X > maxx) maxx = pts[i].X;
                if(pts[i].Y < miny) miny = pts[i].Y;
                if(pts[i].Y > maxy) maxy = pts[i].Y;
            }
            return new Rectangle(minx, miny, maxx - minx, maxy - miny);
        }
        /// <summary>
        /// Treats the line through ln1 and ln2 as unbounded and returns the number of edge
        /// crossings it found, with the points in pts. A near-vertical line uses the mean of its
        /// two X values and, if that falls within Left..Right, reports the full Top-to-Bottom span;
        /// a near-horizontal line does the same across Left..Right. A miss in those branches leaves
        /// pts null, while a miss in the general case gives an empty array.
        /// </summary>
        public static int LineIntersectsRectangle(PointF ln1, PointF ln2, RectangleF rect, out PointF[] pts) {
            pts = null;
            if(Math.Abs(ln2.X - ln1.X) < 1e-10f) {
                float x0 = (ln2.X + ln1.X) / 2.0f;
                if(x0 < rect.Left || x0 > rect.Right) return 0;
                pts = new PointF[2];
                pts[0] = new PointF(x0, rect.Top);
                pts[1] = new PointF(x0, rect.Bottom);
                return 2;
            }
            if(Math.Abs(ln2.Y - ln1.Y) < 1e-10f) {
                float y0 = (ln2.Y + ln1.Y) / 2.0f;
                if(y0 < rect.Top || y0 > rect.Bottom) return 0;
                pts = new PointF[2];
                pts[0] = new PointF(rect.Left, y0);
                pts[1] = new PointF(rect.Right, y0);
                return 2;
            }
            // Tests the left, top, right and bottom edges in that order, using y = m·x + b. A line
            // through a corner passes two edge tests there, so that corner is listed twice.
            // Example: the line (0,0)-(1,1) against the rectangle (0,0,10,10) yields (0,0) twice
            // and (10,10) twice, a count of 4.
            ArrayList ptList = new ArrayList();
            float m = (ln2.Y - ln1.Y) / (ln2.X - ln1.X);
            float b = ln2.Y - m * ln2.X;
            float x = rect.Left;
            float y = m * x + b;
            if(y >= rect.Top && y <= rect.Bottom) ptList.Add(new PointF(x, y));
            y = rect.Top;
            x = (y - b) / m;
            if(x >= rect.Left && x <= rect.Right) ptList.Add(new PointF(x, y));
            x = rect.Right;
            y = m * x + b;
            if(y >= rect.Top && y <= rect.Bottom) ptList.Add(new PointF(x, y));
            y = rect.Bottom;
            x = (y - b) / m;
            if(x >= rect.Left && x <= rect.Right) ptList.Add(new PointF(x, y));
            pts = new PointF[ptList.Count];
            ptList.CopyTo(pts);
            return ptList.Count;
        }
        /// <summary>
        /// Perpendicular distance from pt to the unbounded line through ln1 and ln2, as the
        /// cross-product magnitude over the segment length. Example: line (0,0)-(3,4) and point
        /// (4,-3) give |4·4 - 3·(-3)| / 5 = 25 / 5 = 5. Near-vertical and near-horizontal lines use
        /// the mean X or Y instead.
        /// </summary>
        public static float MinPointToLineDistance(PointF ln1, PointF ln2, PointF pt) {
            if(Math.Abs(ln2.X - ln1.X) < 1e-10f) {
                float x = (ln2.X + ln1.X) / 2.0f;
                return Math.Abs(pt.X - x);
            }
            if(Math.Abs(ln2.Y - ln1.Y) < 1e-10f) {
                float y = (ln2.Y + ln1.Y) / 2.0f;
                return Math.Abs(pt.Y - y);
            }
            return (float)(Math.Abs((ln2.Y - ln1.Y) * pt.X - (ln2.X - ln1.X) * pt.Y + ln2.X * ln1.Y - ln2.Y * ln1.X) /
                Math.Sqrt((ln2.Y - ln1.Y) * (ln2.Y - ln1.Y) + (ln2.X - ln1.X) * (ln2.X - ln1.X)));
        }
        /// <summary>
        /// Calculates the rectangle with the specified aspect ratio that is the
        /// largest within the specified target rectangle.
        /// </summary>
        /// <param name="aspect">The aspect ratio</param>
        /// <param name="target">The target rectangle</param>
        /// <returns>The new rectangle</returns>
        public static Rectangle AspectWithinRectangle(Size aspect, Rectangle target) {
            return AspectWithinRectangle(aspect, target, 0, 0);
        }
        /// <summary>
        /// Calculates the rectangle with the specified aspect ratio that is the
        /// largest within the specified target rectangle.
        /// </summary>
        /// <param name="aspect">The aspect ratio</param>
        /// <param name="target">The target rectangle</param>
        /// <param name="padLeft">Exclude this much from the left</param>
        /// <param name="padTop">Exclude this much from the top</param>
        /// <returns>The new rectangle</returns>
        public static Rectangle AspectWithinRectangle(Size aspect, Rectangle target, int padLeft, int padTop) {
            // z is the width-to-height ratio left after padding. An aspect wider than z fills the
            // padded width; any other fills the padded height. The pads are then added back and
            // the result is centred on the target's centre. Example: aspect 16x9 in (0,0,160,160)
            // with no padding gives w = 160, h = 90 and the result (0,35,160,90).
            float z = ((float)target.Width - padLeft)/((float)target.Height - padTop);
            float az = (float)aspect.Width / (float)aspect.Height;
            float w = 0.0f;
            float h = 0.0f;
            if(az > z) {
                w = (float)target.Width - padLeft;
                h = w / az;
            }
            else {
                h = (float)target.Height - padTop;
                w = h * az;
            }
            float x = (target.Left + target.Right) / 2.0f;
            float y = (target.Top + target.Bottom) / 2.0f;
            return Rectangle.Round(new RectangleF(x - (w+padLeft)/2.0f, y - (h+padTop)/2.0f, w + padLeft, h + padTop));
        }
        public static void SetTextAlignment(PointF p1, PointF p2, ref StringFormat rStrFmt) {
            // Passes on the direction from p1 to p2 in degrees; a larger p2.Y gives a positive
            // angle.
            SetTextAlignment((float)RadToDeg(Math.Atan2(p2.Y - p1.Y, p2.X - p1.X)), ref rStrFmt);;
        }
        /// <summary>
        /// Wraps the angle into -180..180, then picks one of eight sectors with bounds at ±10, ±80,
        /// ±100 and ±170. For example, 45 falls in 10..80 and sets Far horizontal and Near vertical
        /// alignment. NaN fails every comparison and reaches the throw.
        /// </summary>
        public static void SetTextAlignment(float fAng, ref StringFormat rStrFmt) {
            while(fAng < -180) fAng += 360;
            while(fAng > 180) fAng -= 360;
            if(fAng < -170 || fAng >= 170) {
                rStrFmt.Alignment = StringAlignment.Center;
                rStrFmt.LineAlignment = StringAlignment.Far;
            }
            else if(fAng >= -170 && fAng < -100) {
                rStrFmt.Alignment = StringAlignment.Near;
                rStrFmt.LineAlignment = StringAlignment.Far;
            }
            else if(fAng >= -100 && fAng < -80) {
                rStrFmt.Alignment = StringAlignment.Near;
                rStrFmt.LineAlignment = StringAlignment.Center;
            }
            else if(fAng >= -80 && fAng < -10) {
                rStrFmt.Alignment = StringAlignment.Near;
                rStrFmt.LineAlignment = StringAlignment.Near;
            }
            else if(fAng >= -10 && fAng < 10) {
                rStrFmt.Alignment = StringAlignment.Center;
                rStrFmt.LineAlignment = StringAlignment.Near;
            }
            else if(fAng >= 10 && fAng < 80) {
                rStrFmt.Alignment = StringAlignment.Far;
                rStrFmt.LineAlignment = StringAlignment.Near;
            }
            else if(fAng >= 80 && fAng < 100) {
                rStrFmt.Alignment = StringAlignment.Far;
                rStrFmt.LineAlignment = StringAlignment.Center;
            }
            else if(fAng >= 100 && fAng < 170) {
                rStrFmt.Alignment = StringAlignment.Far;
                rStrFmt.LineAlignment = StringAlignment.Far;
            }
            else {
                throw new ArgumentException("Specified angle outside processed range.", "fAngle");
            }
        }
        /// <summary>
        /// Uses the same sectors as the overload above, but does not wrap the angle first, so
        /// anything below -170 or at 170 and above takes the first branch. Besides setting the
        /// alignment, it offsets rFrame by part of its own width and height; at 0 degrees, for
        /// example, the frame shifts by minus half its height in Y.
        /// </summary>
        public static void SetTextAlignment(float fAngle, ref RectangleF rFrame, ref StringFormat strFmt) {
            float dx = 0.0f, dy = 0.0f;
            if(fAngle < -170 || fAngle >= 170) {
                dx = -rFrame.Width;
                dy = -rFrame.Height/2;
                strFmt.Alignment = StringAlignment.Center;
                strFmt.LineAlignment = StringAlignment.Far;
            }
            else if(fAngle >= -170 && fAngle < -100) {
                dx = -rFrame.Width;
                dy = 0.0f;
                strFmt.Alignment = StringAlignment.Near;
                strFmt.LineAlignment = StringAlignment.Far;
            }
            else if(fAngle >= -100 && fAngle < -80) {
                dx = -rFrame.Width/2;
                dy = 0.0f;
                strFmt.Alignment = StringAlignment.Near;
                strFmt.LineAlignment = StringAlignment.Center;
            }
            else if(fAngle >= -80 && fAngle < -10) {
                dx = 0.0f;
                dy = 0.0f;
                strFmt.Alignment = StringAlignment.Near;
                strFmt.LineAlignment = StringAlignment.Near;
            }
            else if(fAngle >= -10 && fAngle < 10) {
                dx = 0.0f;
                dy = -rFrame.Height/2;
                strFmt.Alignment = StringAlignment.Center;
                strFmt.LineAlignment = StringAlignment.Near;
            }
            else if(fAngle >= 10 && fAngle < 80) {
                dx = 0.0f;
                dy = -rFrame.Height;
                strFmt.Alignment = StringAlignment.Far;
                strFmt.LineAlignment = StringAlignment.Near;
            }
            else if(fAngle >= 80 && fAngle < 100) {
                dx = -rFrame.Width/2;
                dy = -rFrame.Height;
                strFmt.Alignment = StringAlignment.Far;
                strFmt.LineAlignment = StringAlignment.Center;
            }
            else if(fAngle >= 100 && fAngle < 170) {
                dx = -rFrame.Width;
                dy = -rFrame.Height;
                strFmt.Alignment = StringAlignment.Far;
                strFmt.LineAlignment = StringAlignment.Far;
            }
            else {
                throw new ArgumentException("Specified angle outside processed range.", "fAngle");
            }
            rFrame.Offset(dx, dy);
        }
        public static float Distance(Point p1, Point p2) {
            return Distance(p1.X, p1.Y, p2.X, p2.Y);
        }
        public static float Distance(int x1, int y1, int x2, int y2) {
            return (float)Math.Sqrt((double)((x2-x1)*(x2-x1)+(y2-y1)*(y2-y1)));
        }
        public static float Distance(PointF p1, PointF p2) {
            return Distance(p1.X, p1.Y, p2.X, p2.Y);
        }
        public static float Distance(float x1, float y1, float x2, float y2)
        {
            return (float)Math.Sqrt((double)((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)));
        }
        /// <summary>
        /// Calculates the intersection pt of lines defined by p1-1,p1-2 and p2-1,p2-2
        /// </summary>
        public static PointF Intersection(PointF[] l1, PointF[] l2) {
            if(l1 == null || l1.Length<2 || l2 == null || l2.Length<2)
                throw new ArgumentException("Invalid line coordinates specified");
            // Both lines are put in slope-intercept form. Example: (0,0)-(2,2) and (0,2)-(2,0)
            // give m1 = 1, b1 = 0, m2 = -1 and b2 = 2, so x = 2 / 2 = 1 and y = 1. Two
            // near-vertical lines, or slopes within 1e-5 of each other, throw a plain Exception.
            double x1 = l1[0].X;
            double y1 = l1[0].Y;
            double x2 = l1[1].X;
            double y2 = l1[1].Y;
            double x3 = l2[0].X;
            double y3 = l2[0].Y;
            double x4 = l2[1].X;
            double y4 = l2[1].Y;
            if(Math.Abs(x2 - x1) < 1e-5 && Math.Abs(x4 - x3) < 1e-5) throw(new Exception("No intersection of two vertical lines"));
            double m1 = (y2 - y1)/(x2-x1);
            double b1 = y1 - m1 * x1;
            double m2 = (y4 - y3)/(x4 - x3);
            double b2 = y3 - m2 * x3;
            if(Math.Abs(m2 - m1) < 1e-5) throw(new Exception("No intersection of two equal slope lines"));
            double x = (b2 - b1)/(m1 - m2);
            double y = m1 * x + b1;
            return new PointF((float)x, (float)y);
        }
        /// <summary>
        /// Returns mean of specified points.
        /// </summary>
        /// <param name="pts">Points to be averaged</param>
        public static PointF Mean(PointF[] pts) {
            // Sums in float and divides by the count. An empty array divides 0 by 0 and gives NaN
            // coordinates.
            float sx = 0.0f;
            float sy = 0.0f;
            for(int i = 0; i < pts.Length; i++) {
                sx += (pts[i].X);
                sy += (pts[i].Y);
            }
            sx /= (float)pts.Length;
            sy /= (float)pts.Length;
            return new PointF(sx, sy);
        }
        /// <summary>
        /// Needs exactly four points, or returns Empty. Left is the larger X of points 0 and 3 and
        /// right the smaller X of points 1 and 2. The Y range runs from the larger Y of points 2
        /// and 3 to the smaller Y of points 0 and 1, so the height is positive only when points 0
        /// and 1 lie at greater Y. Left and bottom are clamped up to 0, and right and top down to
        /// maxWd and maxHt.
        /// </summary>
        public static RectangleF InnerRectangle(PointF[] polygon, int maxWd, int maxHt) {
            if(polygon == null || polygon.Length != 4) return RectangleF.Empty;
            float left = Math.Max(polygon[0].X, polygon[3].X);
            float right = Math.Min(polygon[1].X, polygon[2].X);
            float bottom = Math.Max(polygon[2].Y, polygon[3].Y);
            float top = Math.Min(polygon[0].Y, polygon[1].Y);
            if(left < 0) left = 0;
            if(right > maxWd) right = maxWd;
            if(bottom < 0) bottom = 0;
            if(top > maxHt) top = maxHt;
            return new RectangleF(left, bottom, right - left, top - bottom);
        }
        public static RectangleF TransformRectangle(RectangleF rect, bool reflect, float offsetX, float offsetY) {
            float l = rect.X, t = rect.Y;
            float w = rect.Width;
            float h = rect.Height;
            // Reflection negates both axes through the origin and keeps the size. -l - w makes the
            // new left edge the negation of the old right edge: (10,20,5,5) becomes (-15,-25,5,5)
            // before the offsets are added.
            if(reflect) {
                l = -l - w;
                t = -t - h;
            }
            if(offsetX != 0) l = l + offsetX;
            if(offsetY != 0) t = t + offsetY;
            return new RectangleF(l, t, w, h);
        }
        public static PointF LimitPointToRectangle(PointF ptIn, RectangleF rect) {
            // Clamps each coordinate into the closed rectangle. Contains leaves out the right and
            // bottom edges, so a point on them takes the clamping path but comes back unchanged.
            // Example: (-5,50) in (0,0,100,100) gives (0,50).
            if(rect.Contains(ptIn)) return ptIn;
            float x = ptIn.X;
            float y = ptIn.Y;
            if(x < rect.Left) x = rect.Left;
            if(x > rect.Right) x = rect.Right;
            if(y < rect.Top) y = rect.Top;
            if(y > rect.Bottom) y = rect.Bottom;
            return new PointF(x, y);
        }
    }
}
