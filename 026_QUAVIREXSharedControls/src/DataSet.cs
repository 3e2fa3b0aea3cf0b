// File: QUAVIREX\Shared\Controls\DataSet.cs

using System;
using System.Drawing;
namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// This class is used to hold attributes associated with a single set of data.
	/// </summary>
	public class DataSet
	{
        /// <summary>
        /// The name of this data set.
        /// </summary>
        public string name = string.Empty;
        public string name2 = string.Empty;
        public Color idColor = Color.Empty;
        public bool useIdColorForLines;

        /// <summary>
        /// The data associated with this set.
        /// </summary>
        public Data data;
        public object extraCoord;
        public QuavirexPlot.DataSetReleaseDelegate callbackRelease;

        /// <summary>
		/// Trace structure containing attributes used to display this data set.
		/// </summary>
        public TraceAttributes trace;

        /// <summary>
        /// The geometric bounds of this data set (updated before each monitor).  X goes left & right.  Y goes up & down.
        /// </summary>
        public RectangleF frame = RectangleF.Empty;

		/// <summary>
		/// The adjusted transform origin for this data set (updated before each monitor).
		/// </summary>
		public PointF origin = PointF.Empty;

        /// <summary>
        /// The points for this data segment after calculating its graphical points for drawing.
        /// </summary>
        public PointF[] pointsList;
        public int[] pointsCref;
        public int nPointsList;

        /// <summary>
		/// The index of the first visible data point of this data set that is currently visible (updated before each monitor).
		/// </summary>
		public int firstVisPt = -1;

		/// <summary>
		/// The index of the last visible data point of this data set that is currently visible (updated before each monitor).
		/// </summary>
		public int lastVisPt = -1;

		/// <summary>
		/// The X index of the minimum Y value in the currently visible data range (updated before each monitor).
		/// This is useful for identifying edges of bar charts (aka histograms) before or after this index.
		/// </summary>
		public int minVisPt = -1;

		/// <summary>
		/// The X index of the maximum Y value in the currently visible data range (updated before each monitor).
		/// This is useful for identifying edges of bar charts (aka histograms) before or after this index.
		/// </summary>
		public int maxVisPt = -1;

        /// <summary>
        /// This is used to track intelligent line visibility by colors. (LRT charts)
        /// Index of segment used to color this trace.
        /// </summary>
        public int indexAttrib = -1;

        // Hide trend
        public bool hidden;

        /// <summary>
        /// Constructor.  Initializes members.
        /// </summary>
        /// <param name="theData">The data to use with this set.</param>
        /// <param name="theName">The name of this data set.</param>
		public DataSet(Data theData, string theName)
		{
			// Both a data object and a non-blank name are required; otherwise an
			// ArgumentNullException is thrown.
			if (theData == null)
				throw new ArgumentNullException("theData", "Null data set data object specified.");
			if (theName == null || theName.Length <= 0)
				throw new ArgumentNullException("theName", "Null or blank data set name specified.");

			data = theData;
			name = theName;
		}

        /// <summary>
        /// This function assigns an existing TraceAttributes class to this data set.  The attributes are copied
        /// into a new TraceAttributes object and not linked.
        /// </summary>
		/// <param name="ta">The TraceAttribute class to use for this data set.</param>
		public void SetTraceAttributes(TraceAttributes ta)
		{
			// Fields are copied into this set's own object, so later changes to ta do not affect
			// this set. The object is created on first use.
			if (trace == null)
				trace = new TraceAttributes();

			trace.ShowPoints = ta.ShowPoints;
			trace.LineMode = ta.LineMode;
            trace.FillMode = ta.FillMode;
			trace.FillBars = ta.FillBars;
			trace.FillFrom = ta.FillFrom;
			trace.LineColor = ta.LineColor;
			trace.PointShape = ta.PointShape;
			trace.PointPenWidth = ta.PointPenWidth;
			trace.PointSize = ta.PointSize;
			trace.PointSize2 = ta.PointSize2;
			trace.PointFill = ta.PointFill;
			trace.PointColor = ta.PointColor;
			trace.FillColor = ta.FillColor;
            trace.ColorMode = ta.ColorMode;
            trace.BarWidth = ta.BarWidth;
        }	// end function SetTraceAttributes

        /// <summary>
        /// This function returns the TraceAttributes class linked with this data set.  This way after this
        /// call to get the class the caller can call SetTraceAttributes.
        /// </summary>
        /// <returns>The linked TraceAttributes object.  Keep it!  Don't Dispose it!  You will need it
        /// again in the future under normal operation for performance reasons.</returns>
		public TraceAttributes GetTraceAttributes()
		{
			// Returns null until SetTraceAttributes has been called once.
			return trace;
		}	// end function GetTraceAttributes
	}
}
