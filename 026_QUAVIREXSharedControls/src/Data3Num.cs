// File: QUAVIREX\Shared\Controls\Data_3Num.cs

using System;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// This class holds 3D plot data with arrays of floats for each dimension.
	/// </summary>
	public class Data3Num : Data
	{
		/// <summary>
		/// The data for each dimension.
		/// </summary>
		protected float[] fDataX, fDataY, fDataZ;

		/// <summary>
		/// The minimum and maximum coordinates for the entire data set within each dimension.
		/// </summary>
		protected float fXMin, fYMin, fZMin;
		/// <summary>
		/// Default range of 0 to 100 per axis until data is loaded or a point is added.
		/// </summary>
		protected float fXMax = 100.0f, fYMax = 100.0f, fZMax = 100.0f;
		/// <summary>
		/// Constructor for the 3D float plot data class.  (Subclass of Data class.)  Initializes class members.
		/// </summary>
		public Data3Num()
		{
			// Starts empty with no arrays, so the 0 to 100 limits stand until Populate or AddPoint
			// runs.
			nPoints = 0;
			nDimensions = 3;

			fDataX = fDataY = fDataZ = null;
			fXMin = 0;
			fXMax = 100;
			fYMin = 0;
			fYMax = 100;
			fZMin = 0;
			fZMax = 100;
		}

		/// <summary>
		/// Sets each dimensions to contain a copy of the given data arrays.
		/// </summary>
		/// <param name="nNewPoints">The size of each of the given data arrays.</param>
		/// <param name="fNewXData">An array of float values for the first dimension.</param>
		/// <param name="fNewYData">An array of float values for the second dimension.</param>
		/// <param name="fNewZData">An array of float values for the third dimension.</param>
		public void Populate(int nNewPoints, float[] fNewXData, float[] fNewYData, float[] fNewZData)
		{
			nDimensions = 3;	// overall dimensionalit
			nPoints = nNewPoints;
			// The arrays are kept by reference, not copied, so later changes the caller makes to
			// them show up in the plot.
			fDataX = fNewXData;
			fDataY = fNewYData;
			fDataZ = fNewZData;

			bLimitPoints = false;
			iFirstPt = 0;
			// Zero points and one point both give iLastPt 0; only nPoints tells them apart.
			iLastPt = nPoints > 0 ? nPoints - 1 : 0;

			CheckLimits();
		}

		/// <summary>
		/// This method checks all points for the minimum/maximum in each dimension and stores the result.
		/// </summary>
		public override void CheckLimits()
		{
			if (nPoints <= 0)
				return;

			// Seeded inverted so the first finite point sets both the min and the max of each
			// axis.
			fXMin = float.MaxValue;
			fXMax = float.MinValue;
			fYMin = float.MaxValue;
			fYMax = float.MinValue;
			fZMin = float.MaxValue;
			fZMax = float.MinValue;

			for (int i = iFirstPt; i <= iLastPt; ++i)
			{
				// A point counts only when all three coordinates are finite, so a NaN or infinity
				// in one axis drops it from every axis.
				if (float.IsNaN(fDataX[i]) == false && float.IsInfinity(fDataX[i]) == false &&
					float.IsNaN(fDataY[i]) == false && float.IsInfinity(fDataY[i]) == false &&
					float.IsNaN(fDataZ[i]) == false && float.IsInfinity(fDataZ[i]) == false)
				{
					if (fDataX[i] < fXMin)
						fXMin = fDataX[i];
					if (fDataX[i] > fXMax)
						fXMax = fDataX[i];

					if (fDataY[i] < fYMin)
						fYMin = fDataY[i];
					if (fDataY[i] > fYMax)
						fYMax = fDataY[i];

					if (fDataZ[i] < fZMin)
						fZMin = fDataZ[i];
					if (fDataZ[i] > fZMax)
						fZMax = fDataZ[i];
				}
			}

			// If no finite point was found, max is still below min; a 0 to 1 range gives the axes
			// a nonzero span.
			if (fXMax < fXMin)
			{
				fXMin = 0;
				fXMax = 1;
			}
			if (fYMax < fYMin)
			{
				fYMin = 0;
				fYMax = 1;
			}
			if (fZMax < fZMin)
			{
				fZMin = 0;
				fZMax = 1;
			}
		}

		/// <summary>
		/// This function adds a point to the data and adjusts the data source range values if necesssary.
		/// </summary>
		/// <param name="oX">The new X value.</param>
		/// <param name="oY">The new Y value.</param>
		/// <param name="oZ">The new Z value.</param>
		/// <param name="maxPoints">The maximum number of points allowed before the oldest ones roll off.</param>
		public override void AddPoint(Object oX, Object oY, Object oZ, int maxPoints)
		{
			// Create a new data array with a spot for the new point
			float[] newDataX = null;
			float[] newDataY = null;
			float[] newDataZ = null;

			int start = 0;

			// A maxPoints of zero or less means the series grows without bound.
			if (maxPoints <= 0 || nPoints < maxPoints)
			{
				newDataX = new float[nPoints + 1];
				newDataY = new float[nPoints + 1];
				newDataZ = new float[nPoints + 1];
			}
			else
			{
				// we reached max size they are overwriting oldest points
				newDataX = new float[maxPoints];
				newDataY = new float[maxPoints];
				newDataZ = new float[maxPoints];
				// For example, nPoints 10 and maxPoints 10 give start 1: old points 1 to 9 move to
				// slots 0 to 8, and the new point goes in slot 9.
				start = nPoints - maxPoints + 1;
			}

			// Copy existing points to the new array
			int nRealPoints = newDataX.Length - 1;
			if (nRealPoints > 0)
			{
				System.Array.Copy(fDataX, start, newDataX, 0, nRealPoints);
				System.Array.Copy(fDataY, start, newDataY, 0, nRealPoints);
				System.Array.Copy(fDataZ, start, newDataZ, 0, nRealPoints);
			}

			// Add the new point
			float fX = DrawingMath.ToFloat(oX);
			float fY = DrawingMath.ToFloat(oY);
			float fZ = DrawingMath.ToFloat(oZ);
			newDataX[nRealPoints] = fX;
			newDataY[nRealPoints] = fY;
			newDataZ[nRealPoints] = fZ;

			// Assign the new data array
			fDataX = newDataX;
			fDataY = newDataY;
			fDataZ = newDataZ;

			// After an add, nPoints always equals the array length, and the whole series is in
			// view from iFirstPt to iLastPt.
			nPoints = fDataX.Length;
			iLastPt = nPoints > 0 ? nPoints - 1 : 0;

			// Check the limits
			if (fX < fXMin)
				fXMin = fX;
			if (fX > fXMax)
				fXMax = fX;
			if (fY < fYMin)
				fYMin = fY;
			if (fY > fYMax)
				fYMax = fY;
			if (fZ < fZMin)
				fZMin = fZ;
			if (fZ > fZMax)
				fZMax = fZ;
		}

		/// <summary>
		/// This function retrieves a specific coordinate given its index.
		/// </summary>
		/// <param name="index">The index of the desired coordinate.</param>
		/// <param name="bTransform">Whether to transform the value before returning it or not.</param>
		/// <param name="oX">The X value at the specified index (or null).</param>
		/// <param name="oY">The Y value at the specified index (or null).</param>
		/// <param name="oZ">The Z value at the specified index (or null).</param>
		/// <returns>True if the index is valid, false otherwise.</returns>
		public override bool GetPoint(int index, bool bTransform, out object oX, out object oY, out object oZ, out bool isNaN)
		{
			oX = null;
			oY = null;
			oZ = null;
            isNaN = false;

            if (!ValidIndex(index))
				return false;

			// Dimension indexes 0, 1 and 2 select the X, Y and Z transforms.
			float tempf = 0;
			tempf = fDataX[index];
			if (bTransform)
                tempf = (float)TransformValue(0, tempf);
			oX = tempf;

			tempf = fDataY[index];
			if (bTransform)
                tempf = (float)TransformValue(1, tempf);
			oY = tempf;

			tempf = fDataZ[index];
			if (bTransform)
				tempf = (float)TransformValue(2, tempf);
			oZ = tempf;

			return true;
		}

		/// <summary>
		/// This function retrieves a coordinate that is between two valid indexes given a fraction from 0.0 to 1.0.
		/// </summary>
		/// <param name="i1">The first valid index.</param>
		/// <param name="i2">The second valid index.</param>
		/// <param name="fract">0.0 is i1.  1.0 is i2.  Anything in between if a fractional measure between i1 and i2.</param>
		/// <param name="bTransform">Whether to transform the value before returning it or not.</param>
		/// <param name="oX">The X value interpolated at fract.</param>
		/// <param name="oY">The Y value interpolated at fract.</param>
		/// <param name="oZ">The Z value interpolated at fract.</param>
		/// <returns>True if the indexes and fraction are valid, false otherwise.</returns>
		public override bool Interpolate(int i1, int i2, float fract, bool bTransform, out object oX, out object oY, out object oZ)
		{
			oX = null;
			oY = null;
			oZ = null;

			// Make sure the two indexes are valid
			if (!ValidIndex(i1))
				return false;

			// Special case for i2
			if (i2 == -1 && fract == 0.0f)
			{
				GetPoint(i1, out oX, out oY, out oZ);
				return true;
			}

			// It wasn't a special case, but it still must be valid
			if (!ValidIndex(i2))
				return false;

			// Check bounds of fract
			if (fract < 0.0f || fract > 1.0f)
				return false;

			// Optimize the given fraction if it's a special case
			if (fract == 0.0f)
			{
				GetPoint(i1, out oX, out oY, out oZ);
				return true;
			}
			if (fract >= 1.0f)
			{
				GetPoint(i2, out oX, out oY, out oZ);
				return true;
			}

			// Get points
			float x1 = fDataX[i1];
			float y1 = fDataY[i1];
			float z1 = fDataZ[i1];
			float x2 = fDataX[i2];
			float y2 = fDataY[i2];
			float z2 = fDataZ[i2];

			// Calculate new point
			float x3 = x1 + fract * (x2 - x1);
			float y3 = y1 + fract * (y2 - y1);
			float z3 = z1 + fract * (z2 - z1);

			// Check if we want to transform the value
			if (bTransform)
			{
				x3 = (float)TransformValue(0, x3);
				y3 = (float)TransformValue(1, y3);
				z3 = (float)TransformValue(2, z3);
			}

			// Return value
			oX = x3;
			oY = y3;
			oZ = z3;

			return true;
		}

		/// <summary>
		/// This function locates two valid indexes that the given coordinate resides between plus a fraction from 0.0 to 1.0.
		/// If the given coordinate resides exactly on valid index, i1 will represent that index and i2 will be -1.
		/// If the given coordinate is outside the range of valid indexes, the return value will be false.
		/// </summary>
		/// <param name="oX">The X value to locate indexes for.</param>
		/// <param name="oY">The Y value to locate indexes for.</param>
		/// <param name="oZ">The Z value to locate indexes for.</param>
		/// <param name="i1">The first valid index.</param>
		/// <param name="i2">The second valid index.</param>
		/// <param name="fract">0.0 is i1.  1.0 is i2.  Anything in between if a fractional measure between i1 and i2.</param>
		/// <returns>True if the indexes and fraction are valid, false otherwise.</returns>
		public override bool Locate(Object oX, Object oY, Object oZ, out int i1, out int i2, out float fract)
		{
			i1 = -1;
			i2 = -1;
			fract = 0.0f;

			// Get float
			float x = DrawingMath.ToFloat(oX);

			// Check bounds
			if (x < fDataX[iFirstPt] || x > fDataX[iLastPt])
				return false;

			for (int i = iFirstPt; i <= iLastPt; ++i)
			{
				// Check for similarity first
				if (Math.Abs(x - fDataX[i]) < 1e-10)
				{
					i1 = i;
					i2 = -1;
					fract = 0;
					return true;
				}

				// Check for pair
				if (i < iLastPt && x > fDataX[i] && x < fDataX[i + 1])
				{
					i1 = i;
					i2 = i + 1;
					// For example, x 3 between 2 and 6 gives fract (3 - 2) / (6 - 2) = 0.25.
					fract = (x - fDataX[i]) / (fDataX[i + 1] - fDataX[i]);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// This function returns the minimum and maximum allowable range for the given dimension.
		/// </summary>
		/// <param name="index">The dimension index to get limits.</param>
		/// <param name="oMin">The minimum allowed value for the given dimension.</param>
		/// <param name="oMax">The maximum allowed value for the given dimension.</param>
		public override void GetLimits(int index, out Object oMin, out Object oMax)
		{
			// Get data limits
			GetDataLimits(index, out oMin, out oMax);

			// Convert to doubles
			double min = DrawingMath.ToDouble(oMin);
			double max = DrawingMath.ToDouble(oMax);

			// Transform values
			min = TransformValue(index, min);
			max = TransformValue(index, max);

			// Return objects
			oMin = min;
			oMax = max;
		}

		/// <summary>
		/// This function returns the minimum and maximum data range for the given dimension.
		/// </summary>
		/// <param name="index">The dimension index to get limits.</param>
		/// <param name="oMin">The minimum data point for the given dimension.</param>
		/// <param name="oMax">The maximum data point for the given dimension.</param>
		public override void GetDataLimits(int index, out Object oMin, out Object oMax)
		{
			oMin = null;
			oMax = null;

			double min, max;

			if (index == 0)
			{
				min = fXMin;
				max = fXMax;
			}
			else if (index == 1)
			{
				min = fYMin;
				max = fYMax;
			}
			else if (index == 2)
			{
				min = fZMin;
				max = fZMax;
			}
			else
				return;

			oMin = min;
			oMax = max;
		}

		/// <summary>
		/// This function locates the indexes of valid points that lie completely within a given range for a given dimension.
		/// </summary>
		/// <param name="index">The dimension index to examine.</param>
		/// <param name="oMin">The lowest value to consider valid.</param>
		/// <param name="oMax">The highest value to consider valid.</param>
		/// <param name="iStart">The index of the first valid point.</param>
		/// <param name="iEnd">The index of the last valid point.</param>
		public override void GetPointsInSpan(int index, Object oMin, Object oMax, out int iStart, out int iEnd)
		{
			iStart = iEnd = -1;

			// Check for valid values
			if (oMin == null || oMax == null)
				return;

			// Convert values
			double min = DrawingMath.ToDouble(oMin);
			double max = DrawingMath.ToDouble(oMax);

			if (index == 0)
			{
				// Look for first point greater than or equal to min
				for (int i = iFirstPt; i <= iLastPt; ++i)
				{
					if (fDataX[i] >= min)
					{
						iStart = i;
						break;
					}
				}

				// Check if we found it
				if (iStart >= 0)
				{
					// Look for last point less than or equal to max
					iEnd = iLastPt;
					while (iEnd > iStart)
					{
						if (fDataX[iEnd] <= max)
							break;
						--iEnd;
					}
				}
			}
			else if (index == 1)
			{
				// Look for first point greater than or equal to min
				for (int i = iFirstPt; i <= iLastPt; ++i)
				{
					if (fDataY[i] >= min)
					{
						iStart = i;
						break;
					}
				}

				// Check if we found it
				if (iStart >= 0)
				{
					// Look for last point less than or equal to max
					iEnd = iLastPt;
					while (iEnd > iStart)
					{
						if (fDataY[iEnd] <= max)
							break;
						--iEnd;
					}
				}
			}
			else if (index == 2)
			{
				// Look for first point greater than or equal to min
				for (int i = iFirstPt; i <= iLastPt; ++i)
				{
					if (fDataZ[i] >= min)
					{
						iStart = i;
						break;
					}
				}

				// Check if we found it
				if (iStart >= 0)
				{
					// Look for last point less than or equal to max
					iEnd = iLastPt;
					while (iEnd > iStart)
					{
						if (fDataZ[iEnd] <= max)
							break;
						--iEnd;
					}
				}
			}
		}

		/// <summary>
		/// This function returns the minimum and maximum data values located within the given range for the given dimension.
		/// </summary>
		/// <param name="iStart">The first point to consider.</param>
		/// <param name="iEnd">The last point to consider.</param>
		/// <param name="index">The dimension index to get limits.</param>
		/// <param name="oMin">The minimum data point for the given range and dimension.</param>
		/// <param name="oMax">The maximum data point for the given range and dimension.</param>
		public override void GetDataLimitsInRange(int iStart, int iEnd, int index, out Object oMin, out Object oMax)
		{
			// Restrict to allowable range
			int start = iStart;
			if (start < iFirstPt)
				start = iFirstPt;
			if (start > iLastPt)
				start = iLastPt;
			int end = iEnd;
			if (end < iFirstPt)
				end = iFirstPt;
			if (end > iLastPt)
				end = iLastPt;
			if (start > end)
				start = end;

			oMin = null;
			oMax = null;
			// These defaults of 0 and 0.1 are returned when no finite value lies in the range.
			double min = 0.0;
			double max = 0.1;
			bool bFirst = true;

			if (index == 0)
			{
				for (int i = start; i <= end; ++i)
				{
					if (float.IsNaN(fDataX[i]) == false && float.IsInfinity(fDataX[i]) == false)
					{
						if (bFirst)
						{
							min = max = fDataX[i];
							bFirst = false;
						}
						else
						{
							if (fDataX[i] < min)
								min = fDataX[i];
							if (fDataX[i] > max)
								max = fDataX[i];
						}
					}
				}
			}
			else if (index == 1)
			{
				for (int i = start; i <= end; ++i)
				{
					if (float.IsNaN(fDataY[i]) == false && float.IsInfinity(fDataY[i]) == false)
					{
						if (bFirst)
						{
							min = max = fDataY[i];
							bFirst = false;
						}
						else
						{
							if (fDataY[i] < min)
								min = fDataY[i];
							if (fDataY[i] > max)
								max = fDataY[i];
						}
					}
				}
			}
			else if (index == 2)
			{
				for (int i = start; i <= end; ++i)
				{
					if (float.IsNaN(fDataZ[i]) == false && float.IsInfinity(fDataZ[i]) == false)
					{
						if (bFirst)
						{
							min = max = fDataZ[i];
							bFirst = false;
						}
						else
						{
							if (fDataZ[i] < min)
								min = fDataZ[i];
							if (fDataZ[i] > max)
								max = fDataZ[i];
						}
					}
				}
			}

			oMin = min;
			oMax = max;
		}

		/// <summary>
		/// This function adjusts the given value range for a given dimension so that it includes the entire data range.
		/// </summary>
		/// <param name="index">The dimension index to adjust the given value range for.</param>
		/// <param name="oMin">The minimum allowed value for the given dimension.</param>
		/// <param name="oMax">The maximum allowed value for the given dimension.</param>
		public override void AdjustLimits(int index, ref Object oMin, ref Object oMax)
		{
			if (index == 0)
			{
				// oMin and oMax must be null or a boxed double; the unboxing cast throws on any
				// other type. The range is only ever widened.
				if (oMin == null || fXMin < (float)(double)oMin)
					oMin = (double)fXMin;
				if (oMax == null || fXMax > (float)(double)oMax)
					oMax = (double)fXMax;
			}
			else if (index == 1)
			{
				if (oMin == null || fYMin < (float)(double)oMin)
					oMin = (double)fYMin;
				if (oMax == null || fYMax > (float)(double)oMax)
					oMax = (double)fYMax;
			}
			else if (index == 2)
			{
				if (oMin == null || fZMin < (float)(double)oMin)
					oMin = (double)fZMin;
				if (oMax == null || fZMax > (float)(double)oMax)
					oMax = (double)fZMax;
			}
		}
	}
}
