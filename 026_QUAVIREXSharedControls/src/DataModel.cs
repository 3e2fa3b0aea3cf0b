using System;
using System.Collections.Generic;
using DevExpress.XtraCharts;
using System.Drawing;


namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// The Data class coordinates two or three axes of information that defines
	/// the X-, Y-, and Z-values that a chart series plots to be displayed in a graph. The
	/// data class also has a color-mapping feature that allows newly-added data to be
	/// compared with the base data set; data points can be color-coded based on these
	/// comparisons to indicate that new data points lie outside the boundaries of the
	/// base data set. Note that in iteration 2, Data only handles two dimensions of
    /// data. Because rectilinear charts only up to two axes, any data series complying
	/// with the rectilinear plotting interface will also generate information on only
	/// two axes. 
	/// </summary>
	public abstract class Data
	{
		/// <summary>Data values are transformed according to the current conversion settings.
		/// The X- and Y-data scale coefficients defined by scaleCoeff0 and scaleCoeff1 are
		/// applied to linear transformed data values. These values are primarily set by chart 
		/// viewports for conditions that require scaling beyond the natural limits of the data.
		/// </summary>
		protected DataTransforms[] transforms = new DataTransforms[3];
		protected double[] scaleCoeff0 = new double[3];
		protected double[] scaleCoeff1 = new double[3] { 1.0, 1.0, 1.0};
		/// <summary>
		/// The total number of data points in the data series.
		/// </summary>
		protected int nPoints;
		/// <summary>
		/// Indicates the number of dimensions in the data series.
		/// </summary>
		protected int nDimensions;
		/// <summary>
		/// For streaming data applications, restricts the display to a maximum of
		/// nValidPoints; newly-arriving data points are appended to the end of the
		/// series and data is added to the front end of the series when the maximum
		/// is reached.
		/// </summary>
		protected bool bLimitPoints;
		/// <summary>
		/// iFirstPt and iLastPt define the range of data displayed when streaming data is
		/// limited to a maximum number of points; as new data points are appended to the
		/// back end of the displayed series, old data is added to the front end to
		/// maintain a display of the most recent data. This is analagous to an oscilloscope_
		/// screen display which displays a maximum of nValidPoints screen width. When the
		/// maximum point number is reached, the oldest datapoint in the series is removed
		/// from the storage array and erased from the display to make room for the incoming
		/// data point.
		/// </summary>
		protected int iFirstPt, iLastPt;
		/// <summary>
		/// Indicates alternate axis ownership.
		/// </summary>
		protected bool bAltAmplAxis;
		/// <summary>
		/// Used to allow XSpectrum data to save the trending speed in RPM for transforming
		/// the amplitude axis data to CPM.
		/// </summary>
		protected double dRPM = 0.0;
		protected bool flagRoi = false;

		/// <summary>
		/// Data is color-coded based on comparison with a second data set. The colorMap
		/// string represents a compilation of colors found corresponding to comparisons
		/// with the data set; each color in the colorMap corresponds to a color in the
		/// colPoints and colLines arrays; colPoints is an array of colors used to color-
		/// code points by comparison, colLines is an array used to color-code the lines
		/// in the data series based on ensemble comparison.
		/// </summary>
		protected int[] colorMap;
		protected Color[] colPoints;
		protected Color[] colLines;
		protected Color[] colFill;
		protected int[] widthLines;  


		/// <summary>
		/// Virtual function to add a point to the end of the data arrays. 
		/// </summary>
		public abstract void AddPoint(object oX, object oY, object oZ, int maxPoints);
		/// <summary>
		/// Recomputes the lowest and highest X- and Y-values over the current range
		/// of valid points.
		/// </summary>
		public abstract void CheckLimits();


		/// <summary>
		/// This virtual function gets the X- and Y-value, and isNaN status of a point member of the chart
		/// series by index. Reimplemented in derived classes.
		/// </summary>
		public abstract bool GetPoint(int index, bool bTransform, out object oX, out object oY, out object oZ, out bool isNaN);
		/// <summary>
		/// Returns the lowest value and highest values in the data set. If the global
		/// parameter range is less than or equal to 1 step, then the function returns
		/// the lowest and highest values defined within the entire data set (all
		/// possible points) returned by GetDataLimits().
		/// </summary>        
		public abstract void GetLimits(int index, out object oMin, out object oMax);
		/// <summary>
		/// Returns the lowest value and highest values in the entire data set (all
		/// possible points).
		/// </summary>
		public abstract void GetDataLimits(int index, out object oMin, out object oMax);
		/// <summary>
		/// Functions as arguments start the start and end times to be plotted as points
		/// in the series, and the two iterators retrieve the beginning and end point
		/// of a range between the start and end chart time. If limits are defined, the
		/// iterators return the first and last valid points in the range of valid points.
		/// </summary>
		public abstract void GetPointsInSpan(int index, object oMin, object oMax, out int iStart, out int iEnd);
		/// <summary>
		/// Determines the lowest and highest data series values from the data series
		/// X or Y (specified with the index parameter) range from iStart to iEnd
		/// values. The data point range is defined by the inputs; results of the function
		/// are returned from oMin and oMax.
		/// </summary>
		public abstract void GetDataLimitsInRange(int iStart, int iEnd, int index, out object oMin, out object oMax);
		/// <summary>
		/// Returns the lowest and highest values in the data set adjusted to encompass 
		/// series data points.
		/// </summary>
		public abstract void AdjustLimits(int index, ref object oMin, ref object oMax);
		/// <summary>
		/// This virtual function interpolates values between two points depending on the
		/// bTransform input value. Values are reinterpreted based on transformations to
		/// logarithmic, decibel, and frequency scales selected in the viewport or mainframe.
		/// </summary>
		public abstract bool Interpolate(int i1, int i2, float fract, bool bTransform, out object oX, out object oY, out object oZ);
		/// <summary>
		/// Virtual function implementing point searching based on X and Y value inputs.
		/// </summary>
		public abstract bool Locate(object oX, object oY, object oZ, out int i1, out int i2, out float fract);


		/// <summary>
		/// Constructor initializes nPoints to zero and nDimensions to zero. limitation
		/// flags bLimitPoints is initialized to false. Successively added data points
		/// are appended to the end of the series array and data is added to the
		/// beginning of the array for streaming data applications.
		/// </summary>
		public Data()
		{
			this.nPoints = 0;
			this.nDimensions = 0;
			this.bLimitPoints = false;
			this.iFirstPt = this.iLastPt = 0;
		}
		/// <summary>
		/// Handles changes to alternate axis ownership; a flag is set to indicate that the
		/// active parent (amplitude) axis now owns alternate data spectra.
		/// </summary>
		public bool AlternateAxis
		{
			get
			{
				return this.bAltAmplAxis;
			}
			set
			{
				this.bAltAmplAxis = value;
			}
		}
		/// <summary>
		/// The Points() property returns the number of points in the data set.
		/// </summary>
		public int Points
		{
			get
			{
				return this.nPoints;
			}
		}
		/// <summary>
		/// The ValidPoints() property returns the number of valid points from iFirstPt <br/>
		/// to iLastPt pointers. If the bLimitPoints flag is false, the property will return<br/>
		/// the total number of data points.
		/// </summary>
		public int ValidPoints
		{
			get
			{
				// This assumes iFirstPt <= iLastPt, which SetValidPoints enforces.
				if (this.bLimitPoints) return (1+(this.iLastPt - this.iFirstPt));
				else                   return this.nPoints;
			}
		}
		/// <summary>
		/// The Dimensions() property returns the number of dimensions, or axes, defined
		/// in the data set.
		/// </summary>
		public int Dimensions
		{
			get
			{
                return this.nDimensions;
			}
		}
		/// <summary>
		/// ValidIndex compares the index (iPoint) input argument to the range of valid
		/// points; if bLimitPoints is false, all points in the series are valid, otherwise
		/// points from iFirstPt to iLastPt are considered valid. Returns a bool True if
		/// the iPoint value is valid, else False.
		/// </summary>
		public bool ValidIndex(int index)
		{
			if (bLimitPoints)
			{
				if ( index < iFirstPt || index > iLastPt ) 
					return false;
			}
			else
			{
				if ( index < 0 || index >= nPoints ) 
					return false;
			}
			return true;
		}
		/// <summary>
		/// The SetValidPoints() method defines a range of displayed, or valid, points from
		/// iFirstPt to iLastPt in the data series; bLimitPoints is flagged to indicate that
		/// the total number of data points is not displayed.
		/// </summary>
		public bool SetValidPoints(int iFirst, int iLast)
		{
			// A range that is out of bounds or reversed is rejected, and the previous range is
			// kept.
			if (iFirst >= 0 && iLast < this.nPoints && iFirst <= iLast)
			{
				this.iFirstPt = iFirst;
				this.iLastPt = iLast;
				this.bLimitPoints = true;
				// The limits are recomputed so that they cover only the new visible window.
				this.CheckLimits();
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// Passes the iFirstPt and iLastPt pointers to the first and last valid points in
		/// the data set.
		/// </summary>
		public void GetValidPoints(out int iFirst, out int iLast)
		{
			if (bLimitPoints)
			{
				iFirst = this.iFirstPt;
				iLast = this.iLastPt;
			}
			else
			{
				iFirst = 0;
				iLast = this.nPoints - 1;
			}
		}
		/// <summary>
		/// Declares that all points in the data set are valid points; the iFirstPt and
		/// iLastPt values are also updated to encompass the length of the entire data series.
		/// </summary>
		public void SetValidAll()
		{
			this.bLimitPoints = false;
			this.iFirstPt = 0;
			// For an empty set, the pointers are left at 0 rather than -1.
			this.iLastPt = (this.nPoints > 0) ? this.nPoints - 1 : 0;
		}
		/// <summary>
		/// A variant on the purely virtual AddPoint() method; automatically makes datapoint
		/// arrays for oX and oY.
		/// </summary>
		public void AddPoint(object oX, object oY, object oZ)
		{
			this.AddPoint(oX, oY, oZ, 0);
		}
		/// <summary>
		/// Virtual function for adding points with global colorMap indicating a comparison is to
		/// be performed based on a second set of data.
		/// </summary>
		public virtual void AddPoint(object oX, object oY, object oZ, int maxPoints, int colIndex)
		{
			this.AddPoint(oX, oY, oZ, maxPoints);
			// The map grows by one entry for each added point only after a map has been set. The
			// map is not trimmed when points drop off the front.
			if (this.colorMap != null)
			{   // new colorMap is allocated and loaded with colIndex
				int[] n = new int[colorMap.Length + 1];
				colorMap.CopyTo(n, 0);
				n[colorMap.Length] = colIndex;
				this.colorMap = n;
			}
		}
		/// <summary>
		/// A variant on the virtual GetPoints() function which parameters required to call the
		/// main function with bTransform set to true.
		/// </summary>
		public bool GetPoint(int index, out object oX, out object oY, out object oZ)
		{
			return this.GetPoint(index, true, out oX, out oY, out oZ);
		}
		/// <summary>
		/// A variant on the virtual GetPoint() function, which obtains a point at index from
		/// the data set and returns the data as an object array.
		/// </summary>
		public object[] GetPoint(int index)
		{
			object[] point = new object[3];
			// Elements of an array can be passed as out arguments, so the three values are written
			// directly into the result array.
			if (this.GetPoint(index, true, out point[0], out point[1], out point[2]))
				return point;
			else
				return null;
		}
		/// <summary>
		/// A variant on the virtual GetPoint() function, which obtains a point at index from
		/// the data set and returns the data as an object array if bTransform is turned on
		/// to apply any transformation selected in the mainframe or viewport.
		/// </summary>
		public object[] GetPoint(int index, bool bTransform)
		{
			object[] point = new object[3];
			if (this.GetPoint(index, bTransform, out point[0], out point[1], out point[2]))
				return point;
			else
				return null;
		}
        /// <summary>
        /// Wrapper for isNaN parameter.
        /// </summary>       
        public bool GetPoint(int index, bool bTransform, out object oX, out object oY, out object oZ)
        {
            bool isNaN;
            return this.GetPoint(index, bTransform, out oX, out oY, out oZ, out isNaN);
        }
		/// <summary>
		/// A variant on the Interpolate() method; uses the same arguments as a call to Interpolate()
		/// but uses the default bTransform value of True.
		/// </summary>
		public bool Interpolate(int i1, int i2, float fract, out object oX, out object oY, out object oZ)
		{
			// bTransform is true by default
			return this.Interpolate(i1, i2, fract, true, out oX, out oY, out oZ);
		}

		/// <summary>
		/// The RPM() method passes the data set's dRPM variable to an external object. This
		/// call is made on Spectrum and XSpectrum data sets that are dependent on machine
		/// speed rather than the traversed time span of the data.
		/// </summary>
		public double RPM 
		{
			get
			{
				return this.dRPM;
			}
			set
			{
				this.dRPM = value;
			}
		}
		/// <summary>
		/// The FlagRoi property is used on Spectrum data sets to toggle the display of
		/// the Region of Interest.
		/// </summary>
		public bool FlagRoi
		{
			get
			{
				return this.flagRoi;
			}
			set
			{
				this.flagRoi = value;
			}
		}
		/// <summary>
		/// The ResetTransforms method clears the transforms bit fields and resets the
		/// scale coefficients of all axes.
		/// </summary>
		public virtual void ResetTransforms()
		{
			for (int i=0; i<3; i++)
			{
				transforms[i] = DataTransforms.None;
				scaleCoeff0[i] = 0.0;
				scaleCoeff1[i] = 1.0;
			}
		}
		/// <summary>
		/// This variant on the ResetTransforms method clears the transforms bit fields
		/// based on the iAxis index.
		/// </summary>
		public virtual void ResetTransforms(int iAxis)
		{
			// The check allows iAxis to equal nDimensions. The arrays hold 3 entries, so with
			// nDimensions 3 the value 3 passes the check and then throws IndexOutOfRange.
			if (iAxis < 0 || iAxis > nDimensions)
				throw new ArgumentException("Invalid axis index specified.", "iAxis");
			transforms[iAxis] = DataTransforms.None;
			scaleCoeff0[iAxis] = 0.0;
			scaleCoeff1[iAxis] = 1.0;
		}

		/// <summary>
		/// The EnableTransform method function sets the transformation bit fields to the
		/// type of scaling to apply to the specified axis.
		/// </summary>
		public virtual void EnableTransform(int iAxis, DataTransforms type, double[] coeff)
		{
			if (iAxis < 0 || iAxis > nDimensions)
				throw new ArgumentException("Invalid axis index specified.", "iAxis");
			// Flags are added with OR. Coefficients are overwritten only when the type includes
			// Linear, so the coeff array may be null for other types. When Linear is set, coeff
			// needs at least two entries.
			transforms[iAxis] |= type;
			// coefficient settings only apply to linear transforms
			if ((type & DataTransforms.Linear) != 0)
			{
				scaleCoeff0[iAxis] = coeff[0];
				scaleCoeff1[iAxis] = coeff[1];
			}
		}

		/// <summary>
		/// The DisableTransform method function clears the transformation bit fields based
		/// on the type of scaling to be disabled. The requested transformation type bits are
		/// masked out of the bit field values.
		/// </summary>
		public virtual void DisableTransform(int iAxis, DataTransforms type)
		{
			if (iAxis < 0 || iAxis > nDimensions)
				throw new ArgumentException("Invalid axis index specified.", "iAxis");
			transforms[iAxis] &= ~type;
		}

		/// <summary>
		/// The GetTransforms method function retrieves the transformation bit fields and
		/// scale coefficients for the specified axis .
		/// </summary>
		public virtual void GetTransforms(int iAxis, out DataTransforms type, out double[] coeff)
		{
			if (iAxis < 0 || iAxis > nDimensions)
				throw new ArgumentException("Invalid axis index specified.", "iAxis");
			type = DataTransforms.None; 
			type = transforms[iAxis];
			coeff = new double[2];
			coeff[0] = scaleCoeff0[iAxis];
			coeff[1] = scaleCoeff1[iAxis];
		}

		/// <summary>
		/// The SetTransforms method allows setting the data scaling axis for one of the two axes.
		/// </summary>
		/// <param name="iAxis"></param>
		/// <param name="type"></param>
		/// <param name="coeff"></param>
		internal virtual void SetTransforms(int iAxis, DataTransforms type, double[] coeff)
		{
			// Unlike the public setters, an invalid axis here is ignored silently rather than
			// throwing.
			if (iAxis < 0 || iAxis > nDimensions)
				return;

			transforms[iAxis] = type;
			scaleCoeff0[iAxis] = coeff[0];
			scaleCoeff1[iAxis] = coeff[1];
		}
		/// <summary>
		/// TransformValue is a function in charting used for data scaling that
		/// allows common value transformation code to be used in both the data series
		/// and axis classes.
		/// </summary>
		public virtual double TransformValue(DataTransforms xforms, double scaleCoeff0, double scaleCoeff1, double dValue)
		{
			return TransformValue(xforms, scaleCoeff0, scaleCoeff1, dValue, 1.0e-10);
		}
			
		/// <summary>
		/// TransformValue is a function in charting used for data scaling that
		/// allows common value transformation code to be used in both the data series
		/// and axis classes.
		/// </summary>
		public virtual double TransformValue(DataTransforms xforms, double scaleCoeff0, double scaleCoeff1, double dValue, double minLogValue)
		{
			double scaledMinLogValue = minLogValue;
            // Steps run in a fixed order: linear scale, then unit conversions, then log or
            // decibel. UntransformValue undoes them in reverse order. The floor is moved through
            // the same steps so that it stays in the same units as the value.
            if ((xforms & DataTransforms.Linear) != 0)
            {
                dValue = scaleCoeff0 + scaleCoeff1 * dValue;
                scaledMinLogValue = scaleCoeff0 + scaleCoeff1 * scaledMinLogValue;
            }
			// convert trending speed to frequency in Hz
            if ((xforms & DataTransforms.HzToOrders) != 0 && dRPM > 0.0)
            {
                dValue /= dRPM / 60.0;
                scaledMinLogValue /= dRPM / 60.0;
            }
			// convert from Hz to CPM
			if ((xforms & DataTransforms.HzToCpm) != 0)
            {
                dValue *= 60;
                scaledMinLogValue *= 60;
            }
			// convert from time domain to rotational domain trending speed
			if ((xforms & DataTransforms.SecToRot) != 0 && dRPM > 0.0)
            {
                dValue *= dRPM / 60.0;
                scaledMinLogValue *= dRPM / 60.0;
            }
            // decibel and log amplitudes must always have a value greater than 0
			if ((xforms & DataTransforms.Log) != 0)
			{
				// Log and decibel values at or below the floor are clamped to the log of the
				// floor, so zero or negative values never reach Math.Log10. For example, with the
				// default floor of 1e-10, 0 gives -10.
				if ( dValue <= scaledMinLogValue )
					return Math.Log10(scaledMinLogValue);
				else
					dValue = Math.Log10(dValue);
			}
			if ((xforms & DataTransforms.Decibel) != 0)
			{
				// A value that already went through Log is log-scaled at this point and is then
				// compared against the raw floor. Setting both flags therefore chains the two
				// steps.
				if ( dValue <= scaledMinLogValue )
					return 20.0 * Math.Log10(scaledMinLogValue/NumericAxis.DecibelVRef);
				else
					dValue = 20.0 * Math.Log10(dValue/NumericAxis.DecibelVRef);
			}
			return dValue;
		}
		/// <summary>
		/// A per-axis version of the function.
		/// </summary>
		public virtual object TransformValue(int iAxis, object oValue)
		{
			double dValue = DrawingMath.ToDouble(oValue);
			dValue = TransformValue(this.transforms[iAxis], scaleCoeff0[iAxis], scaleCoeff1[iAxis], dValue);
			return dValue;
		}
		/// <summary>
		/// A per-axis version of the function.
		/// </summary>
		public virtual double TransformValue(int iAxis, double dValue)
		{
			return TransformValue(this.transforms[iAxis], scaleCoeff0[iAxis], scaleCoeff1[iAxis], dValue);
		}
		/// <summary>
		/// Function returns the un-Log10ed or un-decibel'd axis value for 
		/// Log10 or decibel'd values
		/// </summary>
		public virtual double UntransformValue(DataTransforms xforms, double scaleCoeff0, double scaleCoeff1, double dValue)
		{
			if ((xforms & DataTransforms.Log) != 0)
				dValue = Math.Pow(10, dValue);
			if ((xforms & DataTransforms.Decibel) != 0)
				dValue = NumericAxis.DecibelVRef * Math.Pow(10, dValue/20.0);
			// convert from rotational domain to time domain
			if ((xforms & DataTransforms.SecToRot) != 0 && dRPM > 0.0)
				dValue /= dRPM / 60.0;
			// convert from CPM to Hz
			if ((xforms & DataTransforms.HzToCpm) != 0)
				dValue /= 60;
			// convert trending speed from frequency in Hz
			if ((xforms & DataTransforms.HzToOrders) != 0 && dRPM > 0.0)
				dValue *= dRPM / 60.0;
			if ((xforms & DataTransforms.Linear) != 0)
				dValue = (dValue - scaleCoeff0) / scaleCoeff1;
			return dValue; 
		}
		/// <summary>
		/// Variant of function above that receives object-type data.
		/// </summary>
		public virtual object UntransformValue(int iAxis, object oValue)
		{
			double dValue = DrawingMath.ToDouble(oValue);
			dValue = UntransformValue(this.transforms[iAxis], scaleCoeff0[iAxis], scaleCoeff1[iAxis], dValue);
			return dValue;
		}

		/// <summary>
		/// Variant of function above that receives double-type data.
		/// </summary>
		public virtual double UntransformValue(int iAxis, double dValue)
		{
			return UntransformValue(this.transforms[iAxis], scaleCoeff0[iAxis], scaleCoeff1[iAxis], dValue);
		}
        /// <summary>
		/// The ColorData property is passed to an external object; determines whether there
		/// is any data in the color map.
		/// </summary>
		public bool ColorData 
		{
			get { return (this.colorMap != null); }
		}
		/// <summary>
		/// The ColorMap property is passed to an external object; gets the points for the data
		/// set comparison color map.
		/// </summary>
		public int[] ColorMap 
		{ 
			get { return this.colorMap; }
		}
		/// <summary>
		/// The PointColors property is passed to an external object; gets the colors for comparison
		/// data points.
		/// </summary>
		public Color[] PointColors 
		{
			get { return this.colPoints; }
		}
		/// <summary>
		/// The LineColors property is passed to an external object; gets the colors for the data
		/// comparison color-coded lines.
		/// </summary>
		public Color[] LineColors
		{
			get { return this.colLines; }
		}
		/// <summary>
		/// The LineWidth property is passed to an external object; gets the widths for the data
		/// comparison color-coded lines.
		/// </summary>
		public int[] LineWidths
		{
			get { return this.widthLines; }
		}
		/// <summary>
		/// The FillColors property is passed to an external object; gets the colors to apply to
		/// the color-coded data comparison data segment fills.
		/// </summary>
		public Color[] FillColors
		{
			get { return this.colFill; }
		}
		/// <summary>
		/// The colorMap and the arrays of data point, line, and fill colors for comparison color
		/// coding are passed to this procedure. The array data to pass can be obtained using the
		/// above ColorMap, PointColors, LineColors, FillColors, and LineWidths methods.
		/// </summary>
		public void SetDataColors(int[] map, Color[] pointCol, Color[] lineCol, Color[] fillCol, int[] lineWd)
		{
		  // The arrays are stored by reference, so later changes the caller makes to them show up
		  // here.
		  this.colorMap = map; this.colPoints = pointCol; this.colLines = lineCol;
		  this.colFill = fillCol; this.widthLines = lineWd;
		}
		/// <summary>
		/// This variant on SetDataColors only accepts the point, line, and the data set indices
		/// information; other data set arguments passed by the overloaded procedure are null.
		/// </summary>
		public void SetDataColors(int[] map, Color[] pointCol, Color[] lineCol)
		{
			this.SetDataColors(map, pointCol, lineCol, null, null);
		}
	}


	/// <summary>
	/// The NullData class is a variant of the Data class; no arrays of data are allocated by the class and
	/// data arrays are referenced from ranges of points in the Archive and Acquisition data arrays. Thus,<BR/>
	/// NullData defines a set of functions for the Data class that simply provide information that is not<BR/>
	/// reliant on scaling or amplitude units; X-axis time domain data is common to all data series regardless<BR/>
	/// of the iteration of the platform. NullData functions return false, null or empty (int) variables.
	/// </summary>
	public class NullData: Data
	{
		/// <summary>Declares a purely virtual method in the                                                                              
		/// Data class AddPoint container functions; defining these procedures means that no                                                                               
		/// arrays of Archive data are needed to be allocated at any point in charting, as                                                                               
		/// replot and draw events are based on values obtained from GetPoint.</summary>                                                                               
		public override void AddPoint(object oX, object oY, object oZ, int maxPoints) {}

		/// <summary>Declares a purely virtual method in the                                                                              
		/// Data class AddPoint container functions; defining these procedures means that no                                                                               
		/// arrays of Archive data are needed to be allocated at any point in charting, as                                                                               
		/// replot and draw events are based on values obtained from GetPoint.</summary>                                                                               
		public override void AddPoint(object oX, object oY, object oZ, int maxPoints, int colIndex) {}
        
		/// <summary>Declares a purely virtual method in the                                                                              
		/// Data class CheckLimits function.</summary>                                                                               
		public override void CheckLimits(){}

        /// <summary>Wrapper for isNaN parameter (no op).</summary>
        public override bool GetPoint(int index, bool bTransform, out object oX, out object oY, out object oZ, out bool isNaN)
        {
			oX = null; oY = null; oZ = null; 
            isNaN = false;
			return false;
		}

		/// <summary>Declares a purely virtual method in the                                                                              
		/// Data class GetLimits function.</summary>                                                                               
		public override void GetLimits(int index, out object oMin, out object oMax)
		{
			oMin = null; oMax = null;
		}

		/// <summary>Declares a purely virtual method in the                                                                              
		/// Data class GetDataLimits function.</summary>                                                                               
		public override void GetDataLimits(int index, out object oMin, out object oMax)
		{
			oMin = null; oMax = null;
		}                                                                               
                                                                               
		/// <summary>Declares a purely virtual method in the                                                                              
		/// Data class GetPointsInSpan function.</summary>                                                                               
		public override void GetPointsInSpan(int index, object oMin, object oMax, out int iStart, out int iEnd)
		{
			iStart = -1; iEnd = -1;
		}                                                                               
		
		/// <summary>Declares a purely virtual method in the                                                                              
		/// Data class GetDataLimitsInRange function.</summary>                                                                               
		public override void GetDataLimitsInRange(int iStart, int iEnd, int index, out object oMin, out object oMax)
		{
			oMin = null; oMax = null;
		}                                                                              
                                                                              
		/// <summary>Declares a purely virtual method in the                                                                              
		/// Data class AdjustLimits function.</summary>                                                                               
		public override void AdjustLimits(int index, ref object oMin, ref object oMax){}
                                                                               
		/// <summary>Declares a purely virtual method in the                                                                              
		/// Data class Interpolate function.</summary>                                                                               
		public override bool Interpolate(int i1, int i2, float fract, bool bTransform, out object oX, out object oY, out object oZ)
		{
			oX = null; oY = null; oZ = null;

			return false;
		}
                                                                               
		/// <summary>Declares a purely virtual method in the                                                                              
		/// Data class Locate function.</summary>                                                                               
		public override bool Locate(object oX, object oY, object oZ, out int i1, out int i2, out float fract)
		{
			i1 = -1; i2 = -1; fract = 0.0f;
			return false;
		}
	}
	/// <summary>
	/// TrendData is a subclass of Data; used for trend types of data; operations performed
	/// on Data class arrays of points (tData, fData) using GetPoint, AddPoint, CheckLimits and
	/// other functions in charting. TrendData class is created in QUAVIREX_ChartPanel for use in
	/// TrendingChartRevoWin.
	/// </summary>
	public class TrendData : Data
	{
		/// <summary>
		/// Time and float-type data used in trending plots.
		/// </summary>
		private DateTime[] tData;
		private float[] fData;
		/// <summary>
		/// Minimum and maximum data point values; XMin and XMax are minimum and
		/// maximum DateTime values, YMin and YMax are float values.
		/// </summary>
		private DateTime tXMin;
		private DateTime tXMax;
		private float fYMin;
		private float fYMax;
		/// <summary>
		/// Minimum and maximum scaling limits.
		/// </summary>
		private float fYScaleMax;
		private float fYScaleMin;

        /// <summary>
        /// Constructor of the TrendData class; sets default scaling and limits.
        /// </summary>
        public TrendData()
		{
			// set default scaling
			this.nPoints = 0;
			this.nDimensions = 2;

			this.tData = null;
			this.fData = null;
			this.tXMin = DateTime.Now; this.tXMin = this.tXMin.AddDays(-1);
			this.tXMax = DateTime.Now;
			this.fYMin = 0;
			this.fYMax = 100.0f;
			// These defaults let every finite value pass the scaling filter in CheckLimits.
			this.fYScaleMax = float.MaxValue;
			this.fYScaleMin = float.MinValue;
		}
		/// <summary>
		/// Scaling limits are set using this procedure, which uses the result to call
		/// the CheckLimits procedure.
		/// </summary>
		public void SetScalingLimits(float minScale, float maxScale)
		{
			this.fYScaleMax = maxScale;
			this.fYScaleMin = minScale;

			// Without both arrays CheckLimits would throw, so the new limits wait until data
			// arrives.
			if (this.tData != null && this.fData != null) CheckLimits();
		}
		/// <summary>
		/// Scaling limits are passed externally using this procedure.
		/// </summary>
		public void GetScalingLimits(out float minScale, out float maxScale)
		{
			minScale = this.fYScaleMin;
			maxScale = this.fYScaleMax;
		}
		/// <summary>
		/// This procedure stores new trend arrays and performs the initialization
		/// that needs to be performed after the data size is known.
		/// </summary>
		public void Populate(int nNewPoints, DateTime[] tNewData, float[] fNewData)
		{
			// set storage statistics
			this.nDimensions = 2;
			this.nPoints = nNewPoints;

			// store the arrays into the member arrays
			this.tData = tNewData;
			this.fData = fNewData;

			// initialize valid data range
			this.bLimitPoints = false;  
			this.iFirstPt = 0;
			this.iLastPt = (this.nPoints > 0) ? this.nPoints - 1 : 0;

			CheckLimits();
		}
		/// <summary>
		/// Handles loading of trend data and sets scaling limits at the same time; call to
		/// base class to initialize trend arrays also initializes all other values needed to
		/// correctly initialize position, scaling, transformation and limits information
		/// for the trend arrays.
		/// </summary>
		public void Load(int nNewPoints, DateTime[] tNewData, float[] fNewData, float fNewYMin, float fNewYMax)
		{
			this.nDimensions = 2;
			this.nPoints = nNewPoints;

			// store the arrays into the member arrays
			this.tData = tNewData;
			this.fData = fNewData;

			// initialize valid data range
			this.bLimitPoints = false;
			this.iFirstPt = 0;
			this.iLastPt = (this.nPoints > 0) ? this.nPoints - 1 : 0;

			// store valid range
			if (this.nPoints > 0)
			{
				this.tXMin = tNewData[this.iFirstPt];
				this.tXMax = tNewData[this.iLastPt];
			}
			this.fYMin = fNewYMin;
			this.fYMax = fNewYMax;

			// verify ranges are determined properly
			if (float.IsNaN(this.fYMin) || float.IsInfinity(this.fYMin) ||
				float.IsNaN(this.fYMax) || float.IsInfinity(this.fYMax) )
				CheckLimits();
		}
		/// <summary>
		/// Checks ranges of the points in the TrendData set. bLimitPoints is used to
		/// set the range of points to check from iFirstPt to iLastPt; otherwise all
		/// points are checked. Values outside of the fYScaleMax and fYScaleMin
		/// thresholds are discarded.
		/// </summary>
		public override void CheckLimits()
		{
			if (this.nPoints <= 0) return;

			// initialize X values
			tXMin = tXMax = tData[iFirstPt];

			// initialize Y values to standard limits
			fYMin = float.MaxValue;
			fYMax = float.MinValue;

			for (int i = iFirstPt; i<= iLastPt; i++) // i is the array iterator; pass iFirstPt to iLastPt
			{
				if ( tData[i] < tXMin) tXMin = tData[i];
				if ( tData[i] > tXMax) tXMax = tData[i];
				// fScaleMax and Min define visible data limits to display in the graph
				if ((!float.IsNaN(fData[i])) && (!float.IsInfinity(fData[i])) && (fData[i] >= fYScaleMin) && (fData[i] <= fYScaleMax))
				{
					if ( fData[i] < fYMin ) fYMin = fData[i]; // update fYMax and fYMin with valid values.
					if ( fData[i] > fYMax ) fYMax = fData[i];
				}
			}
			/* Handle the corner-case when there's only one point.  Otherwise, the min/max
			 * are equal, there's no range, and the datapoint shows up as a line at the top
			 * of the chart.  If we detect this case, then expand out the X/Y scale values
			 * so that the point is centered in the chart.
			 */
			if (nPoints == 1)
			{
				tXMin = tXMin.AddDays(-1);
				tXMax = tXMax.AddDays(1);

				float offset = Math.Abs(fYMax);
				if (offset < 1.0f)
				{
					// Put a lower-bound so we get a reasonable Y range for 0-valued points.
					offset = 1.0f;
				}
				fYMin -= offset;
				fYMax += offset;
			}
			// This might be true if all points are filtered out, or if all points have the same value,
			// or maybe if fYScaleMin < fYScaleMax
			if (fYMax < fYMin)
			{
				fYMin = 0.0f;
				fYMax = 1.0f;
			}
		}
		/// <summary>
		/// GetDataStatistics receives the start and fend times of a token, as well as samples
		/// data pointed by the fData array to find minimum, maximum, average and standard
		/// deviation statistics for the data range between and inclusive of the token.
		/// </summary>
		/// <param name="start">Start time of a time token - limited and other interval ranges that fall between the start and end times are considered for sampling.</param>
		/// <param name="end">End time of a time token - limited and other interval ranges that fall between the start and end times are considered for sampling.</param>
		/// <param name="min">Minimum value of the data between the start and end times.</param>
		/// <param name="max">Maximum value of the data between the start and end times.</param>
		/// <param name="avg">Average (mean) calculation of the data between the start and end times.</param>
		/// <param name="sdv">Standard deviation of the sample data between the start and end times.</param>
        /// <returns>False if the range in time specified was invalid</returns>
		public bool GetDataStatistics(DateTime start, DateTime end, bool useThreshold, float threshold, 
            out DateTime tStartPt, out DateTime tEndPt, out int activePoints, out TimeSpan activeSpan,
			out float min, out float max, out float avg, out float sdv)
		{
			min = max = avg = 0.0f;
			tStartPt = DateTime.MinValue;
			tEndPt = DateTime.MaxValue;
            DateTime endTime = DateTime.MinValue;
            DateTime startTime = DateTime.MaxValue;
            activePoints = 0;
            activeSpan = new TimeSpan(0);
            
			// initialize values
			bool foundValid = false;
            bool inEnergeticInterval = false;

			// minimum and maximum values used only for user selectable limits plots
			double sdum = 0.0;   // sum of values
			double ssqm = 0.0;   // sum of squares of values
			double npts = 0.0;

			for (int i = iFirstPt; i <= iLastPt; i++)
			{
				// confine to data within token
				if (tData[i] < start) continue;
				if (tData[i] > end) break;

				// do an active-interval check
				if (useThreshold && fData[i] < threshold)
				{
					// if we were in an active region, subtract we didn't actually end it
					if (inEnergeticInterval)
					{
						// A below-threshold point closes the active run at the last point that
						// passed, not at this point, so the gap up to here is not counted as
						// active time.
						if (endTime > startTime) activeSpan += (endTime - startTime);
						inEnergeticInterval = false;
					}

					// skip to next point if amplitude check is below threshold
					continue;
				}
				
				// not in interval - entering an active region
				if (!inEnergeticInterval)
				{
					startTime = tData[i];
					inEnergeticInterval = true;
				}

				// do the normal statistical sampling of points
				if (!foundValid)
				{
					min = max = fData[i];
					tStartPt = tData[i];
					foundValid = true;
				}
				else
				{
					if (fData[i] < min) min = fData[i];
					if (fData[i] > max) max = fData[i];
				}
				tEndPt = tData[i];
                endTime = tData[i];
				sdum += fData[i];
				ssqm += (double)fData[i]*(double)fData[i];
				npts++;
			}
            activePoints = (int)npts;
            // in case end of data was high and above threshold, we need to count last timeslot
            if (inEnergeticInterval && endTime > startTime)
                activeSpan += (endTime - startTime);

			// Statistics are calculated using double-percision values
			// to maintain percision during calculations for increased
			// data point length percision.
			double xavg = (sdum / npts);
			avg = (float)xavg;
			// Sample variance from the running sums: (sum of squares - n * mean^2) / (n - 1). For
			// values 2, 4 and 6 the mean is 4 and the sums give (56 - 48) / 2 = 4, so sdv is 2.
			double xsdv = (ssqm - (xavg * xavg * npts)) / (npts - 1);
			sdv = (float)Math.Sqrt(xsdv);
            
            return foundValid;
        }
		/// <summary>
		/// Adds a point to the TrendData range of valid points that defines the range of data plotted
		/// in the trend. When maxPoints is greater than zero, the oldest points are dropped so that
		/// at most maxPoints points are kept.
		/// </summary>
		public override void AddPoint(object oX, object oY, object oZ, int maxPoints)
		{  
			// temporary pointers to old arrays
			DateTime[] tTmpArray = null;
			float[] fTmpArray = null;
			int offset = 0;
            // in the past, tTmpArray=tData may have been the case, such that adding with a maximum
            // artificially reset the maximum to one point.  Don't use reference arrays!

            if (maxPoints <= 0 || this.nPoints < maxPoints)
            {
                // A fresh array is made on every add, so tData and fData are never shared with a
                // caller's arrays after this call.
                tTmpArray = new DateTime[nPoints + 1];
                fTmpArray = new float[nPoints + 1];
            }
            else
            {
                tTmpArray = new DateTime[maxPoints];
                fTmpArray = new float[maxPoints];
                // Keeps only the newest maxPoints - 1 old points so that the new point fits as the
                // last slot. With 10 points and maxPoints 10, offset is 1, points 1 to 9 are
                // copied and the new point becomes index 9.
                offset = this.nPoints + 1 - maxPoints;
            }
            // nCopy is always the last slot of the new arrays, and it is also the number of old
            // points kept.
            int nCopy = fTmpArray.Length - 1;
            if (nCopy > 0)
            {
                System.Array.Copy(this.tData, offset, tTmpArray, 0, nCopy);
                System.Array.Copy(this.fData, offset, fTmpArray, 0, nCopy);
            }

			// add new values
			DateTime tX = (DateTime)oX;
			float fY = DrawingMath.ToFloat(oY);
			tTmpArray[nCopy] = tX;
			fTmpArray[nCopy] = fY;

			// conclude by working on copies of array so as not to inadvertently toggle logging
			// state if working on pointers to other arrays
			tData = tTmpArray;
			fData = fTmpArray;
			nPoints = fData.Length;
			// iFirstPt is left unchanged, so a range set earlier with SetValidPoints now ends at
			// the newest point.
			iLastPt = (nPoints > 0) ? nPoints - 1 : 0;  // may represent special case (dataset empty)
			// only call CheckLimits if there are few points or old points were dropped; otherwise limits update dynamically.
			if ( nPoints <= 2 || offset > 0 ) CheckLimits();
			else
			{
				// update local limits
				if (tX < tXMin) tXMin = tX;
				if (tX > tXMax) tXMax = tX;
				// Comparisons with NaN are always false, so a NaN value never moves fYMin or
				// fYMax.
				if (!float.IsInfinity(fY) && fY >= fYScaleMin && fY <= fYScaleMax)
				{
					if (fY < fYMin) fYMin = fY;
					if (fY > fYMax) fYMax = fY;
				}
			}
		}
		/// <summary>
		/// Function GetPoint receives index of an X-axis value input, as well as a boolean
		/// bTransform value. GetPoint extracts the tData and fData values at the designated
		/// index value, bTransform determines whether to reinterpret the retrieved values
		/// based on a decibel, screen rendering, or Log scaling. The two values are returned
		/// as oData objects, which are (DateTime) and (float) converted float-types,
		/// respectively.
		/// </summary>
		public override bool GetPoint(int index, bool bTransform, out object oX, out object oY, out object oZ, out bool isNaN)
		{
			oX = null; oY = null; oZ = null; isNaN = false;

			if (!ValidIndex(index)) return false;

			// get the data point at the index on the DateTime arrays
			DateTime tX = new System.DateTime();
			tX = tData[index];
			oX = (DateTime)tX;
			// get the data point at the index on the float arrays and convert to float
			float Y = 0.0f;
			Y = fData[index];
            isNaN = float.IsNaN(Y);
			// isNaN is taken from the raw value before any transform is applied.
			if (bTransform) Y = (float)TransformValue(1, Y);
			oY = (float)Y;

			return true;
		}
		/// <summary>
		/// TrendData override of Data::Interpolate; based on two index values i1 and i2,
		/// interpolates an expected plot value between the two indices using an
		/// arbitrary point XFract (within the range of i1 and i2).
		/// </summary>
		public override bool Interpolate(int i1, int i2, float fract, bool bTransform, out object oX, out object oY, out object oZ)
		{
			oX = null; oY = null; oZ = null;
			if (!ValidIndex(i1)) return false;
			// An i2 of -1 with a fraction of 0 is the exact-hit result that Locate returns, so the
			// value at i1 is returned unchanged.
			if (i2 == -1 && fract == 0.0f) { GetPoint(i1, bTransform, out oX, out oY, out oZ); return true; }
			if (!ValidIndex(i2)) return false;
			if (fract < 0.0f || fract > 1.0f) return false;
			// This point is reached only when fract is exactly 0 or 1. The calls pass
			// bTransform on to GetPoint.
			if (fract <= 0.0f) { GetPoint(i1, bTransform, out oX, out oY, out oZ); return true; }
			if (fract >= 1.0f) { GetPoint(i2, bTransform, out oX, out oY, out oZ); return true; }

			// Since DateTime arrays are set up for this search, perform a local
			// interpolation of time value.
			DateTime tIndex1 = tData[i1];
			float    fIndex1 = fData[i1];
			DateTime tIndex2 = tData[i2];
			float    fIndex2 = fData[i2];
			
			TimeSpan ts = tIndex2 - tIndex1;
			double dTsTicks = ts.Ticks;
			dTsTicks *= fract;
			// The fraction is applied to the tick count, so the result is a linear time between
			// the two points. It is truncated toward zero ticks.
			ts = new TimeSpan((long)dTsTicks);
			DateTime tX = tIndex1 + ts;

			// get the data point at the index on the float arrays and convert to double
			float fY = fIndex1 + (fract * (fIndex2-fIndex1));
			// Interpolation is done on the raw values and the transform is applied afterwards. On
			// a log axis this gives log(linear mean), not the linear mean of the logs.
			if(bTransform) fY = (float)TransformValue(1, fY);
			
			oX = (DateTime)tX;
			oY = (float)fY;
			oZ = null;

			return true;
		}
		/// <summary>
		/// Locate function receives X, Y and Z value objects, as well as storage for data
		/// indices i1 and i2, as well as a fraction. Uses the X and Y object data to search
		/// for the expected point among the tData and fData arrays, and stores the i1 and
		/// i2 values of the two closest indices, as well as a compiled fraction object.
		/// </summary>
		public override bool Locate(object oX, object oY, object oZ, out int i1, out int i2, out float fract)
		{
			 i1 = -1; i2 = -1; fract = 0.0f;

			// if search is for a single point dataset, it is always found
			if (nPoints == 1) { i1 = 0; return true; }

			DateTime tX = (DateTime)oX;
			if((tX < tData[iFirstPt]) || (tX > tData[iLastPt])) return false;

			for(int i = iFirstPt; i <= iLastPt; i++)
			{
				TimeSpan tsDiff = tX - tData[i];
				// Points within half a second of tX count as exact hits, and these are checked
				// before the bracketing test.
				if(System.Math.Abs(tsDiff.TotalMilliseconds) < 500.0)
				{
					i1 = i; i2 = -1; fract = 0.0f; return true;
				}

				if ( i < iLastPt && tX > tData[i] && tX < tData[i+1])
				{
					i1 = i; i2 = i+1;
					TimeSpan ts1 = tX - tData[i];
					TimeSpan ts2 = tData[i+1] - tData[i];
					// The fraction is the elapsed time from point i divided by the gap to point
					// i+1. For example, 3 s into a 12 s gap gives 0.25.
					fract = (float)(Math.Abs(ts1.TotalMilliseconds)/Math.Abs(ts2.TotalMilliseconds));
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Virtual method GetLimits receives index argument; a call to GetDataLimits retrieves
		/// limits and returns the values as out parameters oMin and oMax. For the Y-axis index,
		/// the method calls TransformValue to reinterpret the limits based on a decibel, screen
		/// rendering, or Log scaling.
		/// </summary>
		public override void GetLimits(int index, out object oMin, out object oMax)
		{
			GetDataLimits(index, out oMin, out oMax);
            
			if ( index == 1 )
			{
				double xMin = DrawingMath.ToDouble(oMin);
				double xMax = DrawingMath.ToDouble(oMax);
				// Only the Y limits are transformed; X limits are DateTime values and pass through
				// unchanged.
				xMin = (double)TransformValue(1, xMin);
				xMax = (double)TransformValue(1, xMax);
				oMin = (double)xMin;
				oMax = (double)xMax;
			}
		}
		/// <summary>
		/// GetDataLimits is a local class function that communicates the bounds of a 
		/// dataset: DateTime limits for the X axis (index 0) and double limits for the
		/// Y axis (index 1).
		/// </summary>
		public override void GetDataLimits(int index, out object oMin, out object oMax)
		{
			oMin = null; oMax = null;
			if (index == 0)
			{
				oMin = new System.DateTime();
				oMax = new System.DateTime();

				oMin = tXMin;
				oMax = tXMax;
			}
			else if (index == 1)
			{
				double fMin = (double)fYMin;
				double fMax = (double)fYMax;

				oMin = fMin;
				oMax = fMax;
			}
			else
			{
				oMin = null;
				oMax = null;
			}
		}

		/// <summary>
		/// Function GetPointsInSpan starts by checking to ensure that the oMin and oMax
		/// arguments passed by the caller agree with non-NULL comparison statements.
		/// Iterators iStart and iEnd are then passed to the caller and optionally bound
		/// to the first and last data points in the tData or fData arrays that agree
		/// with the range of the absicisa index value.
		/// </summary>
		public override void GetPointsInSpan(int index, object oMin, object oMax, out int iStart, out int iEnd)
		{
			iStart = iEnd = -1;

			if (oMin == null) return;
			if (oMax == null) return;

			if (index == 0)
			{
				DateTime tMin = (DateTime)oMin;
				DateTime tMax = (DateTime)oMax;

				// starting from beginning, find the minimum datapoint within range
				for (int i = this.iFirstPt; i <= this.iLastPt; i++)
				{
					if (tData[i] >= tMin)
					{
						iStart = i;
						break;
					}
				}
				if (iStart >= 0)
				{
					// starting from end, find the max datapoint within range
					iEnd = this.iLastPt;
					// iEnd never moves below iStart, so a non-null result always holds at least
					// one point, even when no point is at or below tMax.
					while (iEnd > iStart)
					{
						if (tData[iEnd] > tMax)
							iEnd--;
						else
							break;
					}
				}
			}
			else if (index == 1)
			{
				double fMin = DrawingMath.ToDouble(oMin);
				double fMax = DrawingMath.ToDouble(oMax);

				// starting from beginning, find the minimum datapoint within range
				for (int i = this.iFirstPt; i <= this.iLastPt; i++)
				{
					// The Y branch finds the first and last positions within the valid range, not
					// a value range. It is only meaningful when fData is sorted.
					if (fData[i] >= fMin)
					{
						iStart = i;
						break;
					}
				}
				if (iStart >= 0)
				{
					// starting from end, find the max datapoint within range
					iEnd = this.iLastPt;
					while (iEnd > iStart)
					{
						if (fData[iEnd] > fMax)
							iEnd--;
						else
							break;
					}
				}
			}
		}

		/// <summary>
		/// Function GetDataLimitsInRange calculates the range of axes values
		/// specified by the start and ending indices range. X-axis limits
		/// returned if index parameter is zero, Y-axis limits if index is 1.
		/// </summary>
		public override void GetDataLimitsInRange(int iStart, int iEnd, int index, out object oMin, out object oMax)
		{
			int i; // for loop iterator

			int iActualStart = iStart;
			if (iActualStart < this.iFirstPt)
				iActualStart = this.iFirstPt;
			if (iActualStart > this.iLastPt)
				iActualStart = this.iLastPt;
			int iActualEnd = iEnd;
			if (iActualEnd < this.iFirstPt)
				iActualEnd = this.iFirstPt;
			if (iActualEnd > this.iLastPt)
				iActualEnd = this.iLastPt;
			// After clamping to the valid range, a reversed pair collapses to the single point at
			// iActualEnd.
			if (iActualStart > iActualEnd)
				iActualStart = iActualEnd;

			oMin = null; oMax = null;
			if (index == 0)
			{
				// initialize stored min limit to next index
				DateTime tMaxLimit = new DateTime(); DateTime tMinLimit = new DateTime();
				tMinLimit = tMaxLimit = this.tData[iActualStart];

				for (i = this.iFirstPt; i <= this.iLastPt; i++)
				{
					if (tData[i] < tMinLimit) // write minimum axis limit downward
						tMinLimit = tData[i];
					if (tData[i] > tMaxLimit) // write maximum axis limit downward
						tMaxLimit = tData[i];
				}
				// The limits are handed back in the opposite order, with oMin receiving the later
				// time. This X branch also scans the whole valid range and ignores iStart and
				// iEnd.
				oMin = tMaxLimit; oMax = tMinLimit; // switch higher and lower limits of x-axis (reverse chart z-axis)
			}
			else if (index == 1)
			{
				// set initial condition to flag min and max value
				double fMaxLimit = Double.MaxValue;
				double fMinLimit = Double.MinValue;
				bool firstValid = true;

				for (i = iActualStart; i <= iActualEnd; i++)
				{
					if ((!float.IsNaN(this.fData[i])) && (!float.IsInfinity(fData[i])))
					{
						if (firstValid)
						{
							fMaxLimit = fMinLimit = fData[i];
							firstValid = false;
						}
						else
						{
							if(this.fData[i] < fMaxLimit) // write minimum axis limit downward
								fMaxLimit = this.fData[i];
							if(this.fData[i] > fMinLimit)
								fMinLimit = this.fData[i];
						}
					}
				}
				// The variable names are the wrong way round: fMaxLimit holds the smallest value
				// and fMinLimit the largest, so oMin gets the lowest value. If every value is NaN
				// or infinite, oMin is Double.MaxValue and oMax is Double.MinValue.
				oMin = fMaxLimit; oMax = fMinLimit;
			}
			else
			{
				oMin = null;
				oMax = null;
			}
		}
		/// <summary>
		/// AdjustLimits modifies the dataset's minimum and maximum limits to encompass
		/// arbitrary limits on the abscissa and ordinal axes set by a range selector.
		/// If the oMin and oMax arguments are null, initializes the limits and passes
		/// the minimum value to the oMin and oMax references. If the limits are not set
		/// to null, each limit is verified to ensure that the minimum does not exceed a
		/// preset given value and the maximum does not exceed a preset given value. If
		/// a limit is violated, the axis limits are updated accordingly.
		/// </summary>
		public override void AdjustLimits(int index, ref object oMin, ref object oMax)
		{
			this.AdjustLimits(index, ref oMin, ref oMax, false);
		}

		// overide - allow caller to force range of zero to apply (ignores check for oneEntry condition)
		public void AdjustLimits(int index, ref object oMin, ref object oMax, bool forceRange)
		{
			if (index == 0 )
			{
                // With one point, the point itself is used rather than the widened limits from
                // CheckLimits. forceRange makes the widened range apply instead.
                DateTime datasetMin = ( !forceRange && nPoints == 1) ? tData[0] : this.tXMin;
                DateTime datasetMax = ( !forceRange && nPoints == 1) ? tData[0] : this.tXMax;
                if (oMin == null || datasetMin < (DateTime)oMin)
                    oMin = datasetMin;
                if (oMax == null || datasetMax > (DateTime)oMax)
                    oMax = datasetMax;
			}
			else if (index == 1)
			{
				// user logic to set the limits of the dataset
				// given an fMinLimit and fMaxLimit float value, pass the
				// values into the return arguments.
				float datasetMin = ( !forceRange && nPoints == 1) ? fData[0] : this.fYMin;
                float datasetMax = ( !forceRange && nPoints == 1) ? fData[0] : this.fYMax;
                // oMin and oMax must hold boxed doubles here, because unboxing another numeric
                // type throws.
                if (oMin == null || datasetMin < (float)(double)oMin)
                    oMin = (double)datasetMin;
                if (oMax == null || datasetMax > (float)(double)oMax)
					oMax = (double)datasetMax;
			}

		}// AdjustLimits
        /// <summary>
        /// Function overload hides Data::UntransformValue function; if index is not 
        /// 1, the original value is passed back. If the index is equal to an index
        /// value of 1, the UntransformValue function is called to revert the floating-
        /// point value to a non-decibel or Log scaling.
        /// </summary>
        public override object UntransformValue(int iAxis, object oValue)
        {
            // In trend data only the Y axis (1) is transformed. X values are DateTime objects and
            // go back unchanged.
            if (iAxis == 1)
            {
                double dValue = DrawingMath.ToDouble(oValue);
                dValue = UntransformValue(this.transforms[iAxis], scaleCoeff0[iAxis], scaleCoeff1[iAxis], dValue);
                return dValue;
            }
            else
                return oValue;
        }
        /// <summary>
        /// Function overload hides Data::TransformValue function; if index is not 
        /// 1, the original value is passed back. If the index is equal to an index
        /// value of 1, the TransformValue function is called to apply an appropriate
        /// decibel, Log, or screen-rendered transformation.
        /// </summary>
        public override object TransformValue(int iAxis, object oValue)
        {
            if (iAxis == 1)
            {
                double dValue = DrawingMath.ToDouble(oValue);
                dValue = TransformValue(this.transforms[iAxis], scaleCoeff0[iAxis], scaleCoeff1[iAxis], dValue);
                return dValue;
            }
            else
                return oValue;
        }
	} // class TrendData
} // namespace QUAVIREX.Shared.Controls
