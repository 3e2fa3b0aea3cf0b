using System.Collections;
using System.Drawing;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// Drawing settings for one chart trace. Defaults: point-to-point lines, points hidden, red
	/// line, black points, orange fill, no fill mode and bar width 10.
	/// </summary>
	public class TraceAttributes
	{
        /// <summary> Trace "Line Draw" Modes. </summary>
        public enum LineStyle
        {
            /// <summary> No lines. </summary>
            None = 0,

            /// <summary> Points connected by lines. </summary>
            PointToPoint = 1,

            /// <summary> Vector lines. </summary>
            Vector = 2,
            // names that callers use: an alias shares its member's value, the others have their own
            NoLine = None,
        };

        /// <summary> Trace Line and Point color modes. </summary>
        public enum ColorStyle
        {
            /// <summary> Lines and points drawn in <c>Standard</c> colors. </summary>
            Standard = 0,

            /// <summary> Lines and points drawn in colors associated with Data values. </summary>
            PointValue = 1,

            /// <summary> Trace Lines drawn with Alarm Band colors. </summary>
            Band = 2,

            /// <summary> Gradient color mode. </summary>
            Gradient = 3
        };

        /// <summary> <c>Trace</c> fill modes. </summary>
        public enum FillStyle
        {
            /// <summary> No fill. </summary>
            None = 0,

            /// <summary> Vertical (Y) area fill. </summary>
            VerticalArea = 1,

            /// <summary> Horizontal (X) area fill. </summary>
            HorizontalArea = 2,

            /// <summary> Vertical (Y) bar fill. </summary>
            VerticalBars = 3,

            /// <summary> Horizontal (X) bar fill. </summary>
            HorizontalBars = 4
        };

        /// <summary> <c>Trace Point Shape</c> types. </summary>
        public enum PointShapeType
        {
            /// <summary> Square. </summary>
            Square = 0,

            /// <summary> Rectangle. </summary>
            Rectangle = 1,

            /// <summary> Diamond. </summary>
            Diamond = 2,

            /// <summary> Circle. </summary>
            Circle = 3,

            /// <summary> Ellipse. </summary>
            Ellipse = 4,

            /// <summary> Plus. </summary>
            Plus = 5,

            /// <summary> Cross. </summary>
            Cross = 6,

            /// <summary> Letter <c>I</c>. </summary>
            IBeam = 7,

            /// <summary> Letter <c>H</c>. </summary>
            HBeam = 8,
            // names that callers use: an alias shares its member's value, the others have their own
            None = 9,
            SquareOutline = 10,
            Star6 = 11,
            Triangle = 12,
        };

        // Current "Line Draw" Mode.
        protected LineStyle lineMode = LineStyle.PointToPoint;
        /// <summary> Returns the <c>Trace LineStyle</c> modes. </summary>
        public LineStyle LineMode
        {
            get { return lineMode; }
            set { lineMode = value; }
        }

        // Current trace "Fill Mode".
        protected bool fillBars = true;
        /// <summary> Flat colored fill. </summary>
        public bool FillBars
        {
            get { return fillBars; }
            set { fillBars = value; }
        }

        /// <summary> Trace drawing rectangles for all band colors. </summary>
        public System.Collections.Generic.List<RectangleF> bandRects = new System.Collections.Generic.List<RectangleF>();

        /// <summary> Color <c>Brush</c> for each trace <i>Band</i>. </summary>
        public System.Collections.Generic.List<Brush> bandBrushes = new System.Collections.Generic.List<Brush>();



        protected bool showPoints;
        /// <summary> Show or do not show <c>Trace Points</c>. </summary>
        public bool ShowPoints
        {
            get { return showPoints; }
            set { showPoints = value; }
        }

        // Line and point color modes.
        // These modes over-ride the LineColor and PointColor which specify the trace base
        // color which is used where no color is specified in the current mode.
        protected ColorStyle colorMode;
        /// <summary> Trace <c>ColorStyle</c> modes. </summary>
        public ColorStyle ColorMode
        {
            get { return colorMode; }
            set { colorMode = value; }
        }

        // Style of fill color area behind or next to the trace.
        protected FillStyle fillMode;
        /// <summary> Trace <c>FillStyle</c> modes. </summary>
        public FillStyle FillMode
        {
            get { return fillMode; }

            set
            {
                // bandRects and bandBrushes depend on the fill origin, so a new fill mode discards
                // them to be rebuilt; this happens even when the value is unchanged.
                fillMode = value;
                // Clear current origin dependent bands since they will be recalculated if necessary:
                bandRects.Clear();
                ClearBandBrushes();
            }

        }

        // Control the "Base coordinate" of the Fill mode area or bar to specific constant value or curve.
        // This can only be a numeric const for now since the data is fetched by index in the
        // chart draw functions but in the the future it may be another Data object, but for now:
        // NULL implies FillVal = 0 in the coordinate system for each area mode:
        // Vertical Area   - Y = 0;
        // Horizontal Area - X = 0;
        // Vertical Bar    - Y = 0; unless we have a value for the attribute for the Bar Base value.
        // Horizontal Bar  - X = 0; unless we have a value for the attribute for the Bar Base value.
        // Note that this implies that the base value has separate indenpendent values for
        // primary (X) and for secondary (Y) data.  This may be enough for now, but later
        // a general solution can be used.
        protected object fillFrom;
        /// <summary>
        /// Trace Fill from. All the trace area fill or fill bars fill from this value.
        /// Null implies they fill from zero.
        /// </summary>
        public object FillFrom
        {
            get { return fillFrom; }
            set { fillFrom = value; }
        }

        /// <summary> Clears Trace band brushes. </summary>
        public void ClearBandBrushes()
        {
            // Entries are disposed as they are removed, so this list owns its brushes. Never put a
            // brush here that is still used elsewhere or cannot be disposed. Null entries are
            // skipped.
            while (bandBrushes.Count > 0)
            {
                Brush br = (Brush)bandBrushes[0];
                if (br != null) br.Dispose();
                bandBrushes.RemoveAt(0);
            }
        }

        protected Color pointColor = Color.Black;
        /// <summary> Standard Trace <c>Point</c> color. </summary>
        public Color PointColor
        {
            get { return pointColor; }
            set { pointColor = value; }
        }

        protected PointShapeType pointShape;
        /// <summary> Trace <c>Point</c> shape. </summary>
        public PointShapeType PointShape
        {
            get { return pointShape; }
            set { pointShape = value; }
        }

        protected int pointPenWidth;
        /// <summary> Trace <c>Point</c> pen width. </summary>
        public int PointPenWidth
        {
            get { return pointPenWidth; }
            set
            {
                pointPenWidth = value;
                // Negative widths become 0.
                if (pointPenWidth < 0) pointPenWidth = 0;
            }
        }

        protected int pointSize = 1;
        /// <summary> Trace <c>Point Size</c>. Only PointSize is the "Size" parameter
        /// for symetrical shapes like circles and squares.  Use both PointSize and PointSize2 as
        /// both X and Y Size for Rectangles and Ellipses. </summary>
        public int PointSize
        {
            get { return pointSize; }
            set
            {
                pointSize = value;
                // Values below 1 become 1, so a point always has some size.
                if (pointSize < 1) pointSize = 1;
            }
        }

        protected int pointSize2 = 1;
        /// <summary> Second <c>Point Size</c>. Only PointSize is the "Size" parameter
        /// for symetrical shapes like circles and squares.  Use both PointSize and PointSize2 as
        /// both X and Y Size for Rectangles and Ellipses. </summary>
        public int PointSize2
        {
            get { return pointSize2; }
            set
            {
                pointSize2 = value;
                // Unlike PointSize, 0 is kept here; only negative values become 0.
                if (pointSize2 < 0) pointSize2 = 0;
            }
        }

        protected bool pointFill;
        /// <summary> Trace <c>Point</c> fill. </summary>
        public bool PointFill
        {
            get { return pointFill; }
            set { pointFill = value; }
        }

        protected Color lineColor = Color.Red;
        /// <summary> Trace <c>LineColor</c>. </summary>
        public Color LineColor
        {
            get { return lineColor; }
            set { lineColor = value; }
        }

        protected Color fillColor = Color.Orange;
        /// <summary> Trace <c>FillColor</c>. </summary>
        public Color FillColor
        {
            get { return fillColor; }
            set { fillColor = value; }
        }

        protected int barWidth = 10;
        /// <summary> Trace <c>barWidth</c>. </summary>
        public int BarWidth
        {
            get { return barWidth; }
            set { barWidth = value; }
        }

        /// <summary> Default constructor initializes all attributes to defaults. </summary>
        public TraceAttributes()
        {
        }

        /// <summary> Simple colors and points based on Trace only.  Uses Trace colors to specify color. </summary>
        /// <param name="cLine">Line <c>Color</c>.</param>
        /// <param name="cPoint">Point <c>Color</c>.</param>
        /// <param name="bShwLn">Show lines.</param>
        /// <param name="bShwPt">Show points.</param>
        public TraceAttributes(Color cLine, Color cPoint, bool bShwLn, bool bShwPt)
        {

            // The line colour also becomes the fill colour, and the fill mode is set to None.
            // Setting FillMode through the property also clears the band lists, which are still
            // empty at this point.
            LineColor = cLine;
            PointColor = cPoint;
            if (bShwLn)
            {
                LineMode = LineStyle.PointToPoint;
            }
            else
            {
                LineMode = LineStyle.None;
            }
            ShowPoints = bShwPt;
            FillColor = cLine;
            FillMode = FillStyle.None;
            FillFrom = null;
        }

        /// <summary> Line, point and fill colors with a line style; no points, no fill. </summary>
        /// <param name="cLine">Line <c>Color</c>.</param>
        /// <param name="cPoint">Point <c>Color</c>.</param>
        /// <param name="cFill">Fill <c>Color</c>.</param>
        /// <param name="styleLine">Line <c>Style</c>.</param>
        public TraceAttributes(Color cLine, Color cPoint, Color cFill, LineStyle styleLine)
            : this(cLine, cPoint, cFill, styleLine, false, FillStyle.None, 10)
        {
        }

        /// <summary> Simple colors and points based on Trace only. FIll defaults to Line color. </summary>
        /// <param name="cLine">Line <c>Color</c>.</param>
        /// <param name="cPoint">Point <c>Color</c>.</param>
        /// <param name="cFill">Fill <c>Color</c>.</param>
        /// <param name="styleLine">Line <c>Style</c>.</param>
        /// <param name="bShwPt">Show points.</param>
        /// <param name="styleFill">Fill <c>Style</c>.</param>
        /// <param name="iBarWd">Fill Bar <c>Width</c>.</param>
        public TraceAttributes(Color cLine, Color cPoint, Color cFill,
            LineStyle styleLine, bool bShwPt, FillStyle styleFill, int iBarWd)
        {
            // Every attribute is set through its property, so the FillMode setter clears the band
            // lists; BarWidth is stored unclamped.
            LineColor = cLine;
            PointColor = cPoint;
            FillColor = cFill;
            LineMode = styleLine;
            ShowPoints = bShwPt;
            FillMode = styleFill;
            BarWidth = iBarWd;
            FillFrom = null;
        }
    }
}
