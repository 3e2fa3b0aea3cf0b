using System;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// PRollData - holds uint array of pointing data for Pointing Roll Window plot
	/// </summary>
	public class PRollData : Data
	{
        /// <summary>
        /// tData holds the X time stamps, and bData holds the Y values at matching indexes.
        /// </summary>
        private DateTime[] tData;
        private uint[] bData;

        private DateTime tXMin, tXMax;
        private float fYMin, fYMax;
        

		/// <summary>
		/// Constructor for the Pressure Roll plot data class.  (Subclass of Data class.)  Initializes class members.
		/// </summary>
		public PRollData()
		{
			nPoints = 0;
			nDimensions = 2;

			tData = null;
            bData = null;

            // The X window defaults to the last day. The Y range of 0 to 31 is fixed; no data
            // method changes fYMin or fYMax.
            tXMin = DateTime.Now;
            tXMin = tXMin.AddDays(-1);
            tXMax = DateTime.Now;
            fYMin = 0.0f;
            fYMax = 31.0f;
		}

        /// <summary>
        /// Sets each dimensions to contain a copy of the given data arrays.
        /// </summary>
        /// <param name="nNewPoints">The size of each of the given data arrays.</param>
        /// <param name="tNewData">An array of DateTime values for the first dimension.</param>
        /// <param name="bNewData">An array of uint values for the second dimension.</param>
        public void Populate(int nNewPoints, DateTime[] tNewData, uint[] bNewData)
        {
            nDimensions = 2;  // overall dimensionality

            nPoints = nNewPoints;
            tData = tNewData;
            bData = bNewData;

            bLimitPoints = false;
            iFirstPt = 0;
            iLastPt = (nPoints > 0) ? (nPoints - 1) : 0;

            CheckLimits();
        }

		/// <summary>
		/// This method checks all points for the minimum/maximum in each dimension and stores the result.
		/// </summary>
		public override void CheckLimits()
		{
			if (nPoints <= 0)
				return;

			// Seeded from the first visible point, so tData must hold at least one entry.
			tXMin = tXMax = tData[iFirstPt];
			for (int i = iFirstPt; i <= iLastPt; ++i)
			{
				if (tData[i] < tXMin)
					tXMin = tData[i];
				if (tData[i] > tXMax)
					tXMax = tData[i];
			}
		}

		/// <summary>
		/// This function adds a point to the data and adjusts the data source range values if necesssary.
		/// </summary>
		/// <param name="oX">The new time stamp.</param>
		/// <param name="oY">The new signal enabled value.</param>
        /// <param name="oZ">Unused value.</param>
        /// <param name="maxPoints">The maximum number of points allowed before the oldest ones roll off.</param>
		public override void AddPoint(Object oX, Object oY, Object oZ, int maxPoints)
		{
			// Create a new data array with a spot for the new point
			DateTime[] newDateData = null;
            uint[] newNumData = null;

            int start = 0;

			if (maxPoints <= 0 || nPoints < maxPoints)
			{
                newDateData = new DateTime[nPoints + 1];
                newNumData = new uint[nPoints + 1];
			}
			else
			{
				// we reached max size they are overwriting oldest points
                newDateData = new DateTime[maxPoints];
                newNumData = new uint[maxPoints];
                // Same roll-off as Data3Num. For example, nPoints 5 and maxPoints 5 drop the
                // oldest point and keep the last four.
                start = nPoints - maxPoints + 1;

			}

			// Copy existing points below to the new arrays
			int nRealPoints = newDateData.Length - 1;
            if (nRealPoints > 0)
            {
                Array.Copy(tData, start, newDateData, 0, nRealPoints);
                Array.Copy(bData, start, newNumData, 0, nRealPoints);
            }

			// Add the new points
			DateTime newDate = (DateTime)oX;	// don't use DrawingMath.Convert() with DateTime objects!
			uint newNum = (uint)oY;

			newDateData[nRealPoints] = newDate;
            newNumData[nRealPoints] = newNum;

			// Assign the new data array
			tData = newDateData;
            bData = newNumData;

            nPoints = bData.Length;
            iLastPt = (nPoints > 0) ? (nPoints - 1) : 0;

			// Check the limits
			if (newDate < tXMin)
				tXMin = newDate;
			if (newDate > tXMax)
				tXMax = newDate;
		}

		/// <summary>
		/// This function retrieves a specific coordinate given its index.
		/// </summary>
		/// <param name="index">The index of the desired coordinate.</param>
		/// <param name="bTransform">Whether to transform the value before returning it or not.</param>
		/// <param name="oX">The X value at the specified index (or null).</param>
		/// <param name="oY">The Y value at the specified index (or null).</param>
        /// <param name="oZ">Always returns null.</param>
		/// <returns>True if the index is valid, false otherwise.</returns>
        public override bool GetPoint(int index, bool bTransform, out Object oX, out Object oY, out Object oZ, out bool isNaN)
		{
			oX = null;
			oY = null;
            oZ = null;
            isNaN = false;

            if (!ValidIndex(index))
				return false;

			DateTime tempd = new DateTime();
			tempd = tData[index];
			oX = tempd;

			uint tempf = 0;
			tempf = bData[index];
			oY = tempf;

            // transformed or not (PRoll chart data is not transformed)

			return true;
		}

		/// <summary>
		/// This function retrieves a coordinate that is between two valid indexes given a fraction from 0.0 to 1.0.
		/// </summary>
		/// <param name="i1">The first valid index.</param>
		/// <param name="i2">The second valid index.</param>
		/// <param name="fract">0.0 is i1.  1.0 is i2.  Anything in between is a fractional measure between i1 and i2.</param>
		/// <param name="bTransform">Whether to transform the value before returning it or not.</param>
		/// <param name="oX">The X value interpolated at fract.</param>
		/// <param name="oY">The Y value interpolated at fract.</param>
		/// <returns>True if the indexes and fraction are valid, false otherwise.</returns>
        public override bool Interpolate(int i1, int i2, float fract, bool bTransform, out Object oX, out Object oY, out Object oZ)
		{
			oX = null;
			oY = null;
            oZ = null;

			// Make sure the two indexes are valid
			if (!ValidIndex(i1))
				return false;

			// Special case for i2
			if (i2 == -1 || fract < (float)1.0)
			{
				GetPoint(i1, out oX, out oY, out oZ);
				return true;
			}

			// It wasn't a special case, but it still must be valid
			if (!ValidIndex(i2))
				return false;

			GetPoint(i2, out oX, out oY, out oZ);
			return true;
		}

		/// <summary>
		/// This function locates two valid indexes that the given coordinate resides between
		/// plus a fraction from 0.0 to 1.0.  If the given coordinate resides exactly on valid
		/// index, i1 will represent that index and i2 will be -1.  If the given coordinate is
		/// outside the range of valid indexes, the return value will be false.
		/// </summary>
		/// <param name="oX">The X value to locate indexes for.</param>
		/// <param name="oY">The Y value to locate indexes for - always null.</param>
        /// <param name="oZ">Unused value.</param>
		/// <param name="i1">The first valid index.</param>
		/// <param name="i2">The second valid index.</param>
		/// <param name="fract">0.0 is i1.  1.0 is i2.  Anything in between is a fractional measure between i1 and i2.</param>
		/// <returns>True if the indexes and fraction are valid, false otherwise.</returns>
        public override bool Locate(Object oX, Object oY, Object oZ, out int i1, out int i2, out float fract)
		{
			i1 = -1;
			i2 = -1;
			fract = (float)0.0;

			DateTime x = (DateTime)oX;

			// Check bounds
			if (x < tData[iFirstPt] || x > tData[iLastPt])
				return false;

			for (int i = iFirstPt; i <= iLastPt; ++i)
			{
				// Check for similarity first
				TimeSpan diff = x - tData[i];
				// A time within 500 ms of a sample counts as landing on it.
				if (Math.Abs(diff.TotalMilliseconds) < 500)
				{
					i1 = i;
					i2 = -1;
					fract = 0;
					return true;
				}

				// Check for pair
				if (i < iLastPt && x > tData[i] && x < tData[i + 1])
				{
					i1 = i;
					i2 = i + 1;
					TimeSpan diff1 = x - tData[i];
					TimeSpan diff2 = tData[i + 1] - tData[i];
					// For example, samples 10 s apart and x 2.5 s after the first give fract 0.25.
					fract = (float)(Math.Abs(diff1.TotalMilliseconds) /
						Math.Abs(diff2.TotalMilliseconds));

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
            // PRoll data not transformable
            GetDataLimits(index, out oMin, out oMax);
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

            if (index == 0)
            {
                oMin = new DateTime();
                oMax = new DateTime();
                oMin = tXMin;
                oMax = tXMax;
            }
            else if (index == 1)
            {
                oMin = (double)fYMin;
                oMax = (double)fYMax;
            }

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

            if (index == 0)
            {
                DateTime min = (DateTime)oMin;
                DateTime max = (DateTime)oMax;

                // Look for first point greater than or equal to min
                for (int i = iFirstPt; i <= iLastPt; ++i)
                {
                    if (tData[i] >= min)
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
                        if (tData[iEnd] <= max)
                            break;
                        --iEnd;
                    }
                }
            }
            else if (index == 1)
            {
                // cover complete range since we want to see all the points on the plot 
                iStart = iFirstPt;
                iEnd = iLastPt;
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

            if (index == 0)
            {
                if (index == 0)
                {
                    DateTime min = new DateTime();
                    DateTime max = new DateTime();

                    min = max = tData[start];

                    for (int i = start; i <= end; ++i)
                    {
                        if (tData[i] < min)
                            min = tData[i];
                        if (tData[i] > max)
                            max = tData[i];
                    }
                    oMin = min;
                    oMax = max;
                }
            }
            else if (index == 1)
            {
                // Y limits are the fixed 0 to 31 range, not computed from the data.
                oMin = (double)fYMin;
                oMax = (double)fYMax;
            }
		}

		/// <summary>
		/// This function adjusts the given value range for a given dimension so that it includes the entire data range.
		/// </summary>
		/// <param name="index">The dimension index to adjust the given value range for.</param>
		/// <param name="oMin">The minimum allowed value for the given dimension.</param>
		/// <param name="oMax">The maximum allowed value for the given dimension.</param>
        public override void AdjustLimits(int index, ref Object oMin, ref Object oMax)
		{
            // Only the time axis is widened; the Y range is left as passed in.
            if (index == 0)
            {
                if (oMin == null || tXMin < (DateTime)oMin)
                    oMin = tXMin;
                if (oMax == null || tXMax > (DateTime)oMax)
                    oMax = tXMax;
            }
        }
	}
}
