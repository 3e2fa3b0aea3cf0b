using System;
using System.Drawing.Imaging;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    ///  Data source of type "Data2Num" conveys a set of X, Y points.
    /// </summary>
    public class Data2Num : Data
    {
        /// <summary> X data for all available plot points</summary>
        private float[] fDataX;

        /// <summary> Y data for all available plot points</summary>
        private float[] fDataY;

        /// <summary> Min value of X coordinates</summary>
        private float fXMin;

        /// <summary> Max value of X coordinates</summary>
        private float fXMax = 100;

        /// <summary> Min value of Y coordinates</summary>
        private float fYMin;

        /// <summary> Max value of Y coordinates</summary>
        private float fYMax = 100;

        /// <summary> Min value of Z coordinates</summary>
        private float fZMin;

        /// <summary> Max value of Z coordinates</summary>
        private float fZMax = 100;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Data2Num()
        {
            nPoints = 0;
            nDimensions = 2;
            fDataX = null;
            fDataY = null;
            fXMin = 0;
            fXMax = 100;
            fYMin = 0;
            fYMax = 100;
            fZMin = 0;
            fZMax = 100;
        }

        /// <summary>
        /// Populate the data source.  Required for all classes implementing Data, to
        /// provide a fill-in-the-blanks programming strategy.
        /// </summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewXData">X data elements</param>
        /// <param name="fNewYData">Y data elements</param>
        public void Populate(int nNewPoints, float[] fNewXData, float[] fNewYData)
        {
            Populate(nNewPoints, fNewXData, fNewYData, 0);
        }

        /// <summary>Start somewhere in the array</summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewXData">X data elements</param>
        /// <param name="fNewYData">Y data elements</param>
        /// <param name="iStartAt">starting index</param>
        public void Populate(int nNewPoints, float[] fNewXData, float[] fNewYData, int iStartAt)
        {
            nDimensions = 2;
            nPoints = nNewPoints;
            // nPoints is capped to what the X array holds past iStartAt, and the copy below uses
            // the capped count.
            if(nPoints>fNewXData.Length-iStartAt)
                nPoints = fNewXData.Length - iStartAt;

            if (iStartAt == 0)
            {
                // With no offset both caller arrays are kept by reference, so later changes by the
                // caller show in the plot.
                fDataX = fNewXData;
                fDataY = fNewYData;
            }
            else
            {
                fDataX = new float[nPoints];
                fDataY = new float[nPoints];

                for (int i = 0; i < nPoints; i++)
                {
                    fDataX[i] = fNewXData[i + iStartAt];
                    fDataY[i] = fNewYData[i + iStartAt];
                }
            }

            bLimitPoints = false;
            iFirstPt = 0;
            iLastPt = (nPoints > 0) ? nPoints - 1 : 0;

            CheckLimits();
        }

        /// <summary>
        ///  Customized versions of Load include those below that take a Y axis range -OR-
        ///  a numeric pair of ranges for both axes.  The base class Load uses the CheckLimits()
        ///  and GetXYLimits() functions to figure the ranges for both axes.  These can be quite
        ///  time-consuming for large data sets.
        /// </summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewXData">X data elements</param>
        /// <param name="fNewYData">Y data elements</param>
        /// <param name="fNewYMin">value of Y axis minimum</param>
        /// <param name="fNewYMax">value of Y axis maximum</param>
        public void Load(int nNewPoints, float[] fNewXData, float[] fNewYData,
                           float fNewYMin, float fNewYMax)
        {
            Load(nNewPoints, fNewXData, fNewYData, 0, fNewYMin, fNewYMax);
        }

        /// <summary>Start somewhere in the array</summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewXData">X data elements</param>
        /// <param name="fNewYData">Y data elements</param>
        /// <param name="iStartAt">starting index</param>
        /// <param name="fNewYMin">value of Y axis minimum</param>
        /// <param name="fNewYMax">value of Y axis maximum</param>
        public void Load(int nNewPoints, float[] fNewXData, float[] fNewYData, int iStartAt,
                           float fNewYMin, float fNewYMax)
        {
            nDimensions = 2;
            nPoints = nNewPoints;

            if (iStartAt == 0)
            {
                fDataX = fNewXData;
                fDataY = fNewYData;
            }
            else
            {
                fDataX = new float[nNewPoints];
                fDataY = new float[nNewPoints];

                for (int i = 0; i < nNewPoints; i++)
                {
                    fDataX[i] = fNewXData[i + iStartAt];
                    fDataY[i] = fNewYData[i + iStartAt];
                }
            }

            bLimitPoints = false;
            iFirstPt = 0;
            iLastPt = (nPoints > 0) ? nPoints - 1 : 0;

            // X limits are taken from the first and last points, so this overload assumes X is
            // sorted ascending.
            fXMin = (nPoints > 0) ? fDataX[0] : 0F;
            // With zero points the X range falls back to 0 to 1.
            fXMax = (nPoints > 0) ? fDataX[nPoints - 1] : 1F;
            fYMin = fNewYMin;
            fYMax = fNewYMax;
            fZMin = 0F;
            fZMax = 1F;

            // Any non-finite limit triggers a full scan that replaces all four X and Y limits,
            // including any given ones.
            if (Single.IsNaN(fXMin) || Single.IsInfinity(fXMin) ||
                Single.IsNaN(fXMax) || Single.IsInfinity(fXMax) ||
                Single.IsNaN(fYMin) || Single.IsInfinity(fYMin) ||
                Single.IsNaN(fYMax) || Single.IsInfinity(fYMax))
                CheckLimits();
        }

        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewXData">X data elements</param>
        /// <param name="fNewYData">Y data elements</param>
        /// <param name="fNewXMin">value of X axis minimum</param>
        /// <param name="fNewXMax">value of X axis maximum</param>
        /// <param name="fNewYMin">value of Y axis minimum</param>
        /// <param name="fNewYMax">value of Y axis maximum</param>
        public void Load(int nNewPoints, float[] fNewXData, float[] fNewYData,
                           float fNewXMin, float fNewXMax,
                           float fNewYMin, float fNewYMax)
        {
            Load(nNewPoints, fNewXData, fNewYData, 0, fNewXMin, fNewXMax, fNewYMin, fNewYMax);
        }

        /// <summary>Start somewhere in the array</summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewXData">X data elements</param>
        /// <param name="fNewYData">Y data elements</param>
        /// <param name="iStartAt">starting index</param>
        /// <param name="fNewXMin">value of X axis minimum</param>
        /// <param name="fNewXMax">value of X axis maximum</param>
        /// <param name="fNewYMin">value of Y axis minimum</param>
        /// <param name="fNewYMax">value of Y axis maximum</param>
        public void Load(int nNewPoints, float[] fNewXData, float[] fNewYData, int iStartAt,
                           float fNewXMin, float fNewXMax,
                           float fNewYMin, float fNewYMax)
        {
            nDimensions = 2;
            nPoints = nNewPoints;
            if (iStartAt == 0)
            {
                fDataX = fNewXData;
                fDataY = fNewYData;
            }
            else
            {
                fDataX = new float[nNewPoints];
                fDataY = new float[nNewPoints];

                for (int i = 0; i < nNewPoints; i++)
                {
                    fDataX[i] = fNewXData[i + iStartAt];
                    fDataY[i] = fNewYData[i + iStartAt];
                }
            }

            bLimitPoints = false;
            iFirstPt = 0;
            iLastPt = (nPoints > 0) ? nPoints - 1 : 0;

            fXMin = fNewXMin;
            fXMax = fNewXMax;
            fYMin = fNewYMin;
            fYMax = fNewYMax;
            fZMin = 0F;
            fZMax = 1F;

            if (Single.IsNaN(fXMin) || Single.IsInfinity(fXMin) ||
                Single.IsNaN(fXMax) || Single.IsInfinity(fXMax) ||
                Single.IsNaN(fYMin) || Single.IsInfinity(fYMin) ||
                Single.IsNaN(fYMax) || Single.IsInfinity(fYMax))
                CheckLimits();
        }

        /// <summary>
        /// Points where either X or Y is NaN or infinite are left out of all four limits.
        /// </summary>
        public override void CheckLimits()
        {
            if (nPoints < 0)
                return;

            fZMin = 0F;
            fZMax = 1F;

            // Starting at the extreme opposite ends means the first usable pair replaces every
            // bound.
            fXMin = Single.MaxValue;
            fXMax = Single.MinValue;
            fYMin = Single.MaxValue;
            fYMax = Single.MinValue;

            for (int i = iFirstPt; i <= iLastPt && i < nPoints; i++)
            {
                if (Single.IsNaN(fDataX[i]) || Single.IsInfinity(fDataX[i]) ||
                    Single.IsNaN(fDataY[i]) || Single.IsInfinity(fDataY[i]))
                    continue;

                if (fDataX[i] < fXMin) fXMin = fDataX[i];
                if (fDataX[i] > fXMax) fXMax = fDataX[i];
                if (fDataY[i] < fYMin) fYMin = fDataY[i];
                if (fDataY[i] > fYMax) fYMax = fDataY[i];
            }
            // Handle all NaN case - we cannot generate any meaningful plot.  Add kludge
            // to make a meaningless range for the plotting functions to acquire
            if (fXMax < fXMin)
            {
                // No usable point leaves max below min, so fixed 0 to 1 ranges keep both axes
                // drawable.
                fXMin = 0F;
                fXMax = 1F;
            }
            if (fYMax < fYMin)
            {
                fYMin = 0F;
                fYMax = 1F;
            }
        }

        /// <summary>
        /// Add a new data point to the existing data set.  This function can also purge the old
        /// data, scrolling the new data past the existing set if the maximum number of points has
        /// been reached.  Useful for real-time plots that scroll horizontally when the edge of the
        /// plotting canvas is reached.
        /// </summary>
        /// <param name="oX">X coordinate new data point.</param>
        /// <param name="oY">Y coordinate new data point.</param>
        /// <param name="oZ">Z coordinate new data point.</param>
        /// <param name="maxPoints">Maximum number of points to keep.  If the number is exceeded when
        /// this function is called the oldest data values are dropped as new ones added.</param>
        public override void AddPoint(object oX, object oY, object oZ, int maxPoints)
        {
            float[] newDataX = null;
            float[] newDataY = null;
            int offset = 0;

            // Need to remove an existing value
            if (maxPoints <= 0 || nPoints < maxPoints)
            {
                newDataX = new float[nPoints + 1];
                newDataY = new float[nPoints + 1];
            }
            else // just use pre-existing memory area
            {
                newDataX = new float[maxPoints];
                newDataY = new float[maxPoints];
                // When full, the oldest pairs drop off the front, e.g. 100 stored with maxPoints
                // 100 gives offset 1.
                offset = nPoints - maxPoints + 1;
            }

            int last = newDataY.Length - 1;

            // copy data down into new array
            if (last > 0)
            {
                Array.Copy(fDataX, offset, newDataX, 0, last);
                Array.Copy(fDataY, offset, newDataY, 0, last);
            }

            // parse out the input parameters
            float ptX = DrawingMath.ToFloat(oX);
            float ptY = DrawingMath.ToFloat(oY);

            // load up new stuff
            newDataX[last] = ptX;
            newDataY[last] = ptY;

            fDataX = newDataX;
            fDataY = newDataY;
            nPoints = fDataX.Length;
            iLastPt = (nPoints > 0) ? nPoints - 1 : 0;

            // Update the X min/max
            if (ptX < fXMin) fXMin = ptX;
            // Limits only widen; scrolled-off points stay inside them and a NaN never changes
            // them.
            if (ptX > fXMax) fXMax = ptX;

            // Update the Y min/max
            if (ptY < fYMin) fYMin = ptY;
            if (ptY > fYMax) fYMax = ptY;
        }

        /// <summary>
        /// Return data for a specific index (Get Access).
        /// </summary>
        /// <param name="index">point index</param>
        /// <param name="bTransform">true if transform of X done</param>
        /// <param name="oX">X coordinate for output.</param>
        /// <param name="oY">Y coordinate for output.</param>
        /// <param name="oZ">Z coordinate for output.</param>
        /// <returns>true if valid data returned, false if not valid.</returns>
        public override bool GetPoint(int index, bool bTransform, out object oX, out object oY, out object oZ, out bool isNaN)
        {
            oX = null;
            oY = null;
            oZ = null;
            isNaN = false;

            if (!ValidIndex(index))
                return false;

            float valX = 0F;
            valX = fDataX[index];
            if (bTransform)
                valX = (float)TransformValue(0, valX);

            oX = valX;

            float valY = 0F;
            valY = fDataY[index];

            isNaN = Single.IsNaN(valY);

            if (bTransform)
                valY = (float)TransformValue(1, valY);

            oY = valY;
            return true;
        }

        /// <summary>
        /// Return data computed as a sum or product of adjacent points (Get Access).
        /// </summary>
        /// <param name="i1">First point index -or- first point has coordinates to use</param>
        /// <param name="i2">Second point index -or- -1 to use only first point</param>
        /// <param name="fract">Fractional path between points</param>
        /// <param name="bTransform">true if transform of X done</param>
        /// <param name="oX">X coordinate for output.</param>
        /// <param name="oY">Y coordinate for output.</param>
        /// <param name="oZ">Z coordinate for output.</param>
        /// <returns>true if valid data returned, false if not valid.</returns>
        public override bool Interpolate(int i1, int i2, float fract, bool bTransform, out object oX, out object oY, out object oZ)
        {
            oX = null;
            oY = null;
            oZ = null;

            if (!ValidIndex(i1))
                return false;

            if (i2 == -1 && fract == 0F)
            {
                // This call goes through an overload without bTransform or isNaN, so the transform
                // flag is not passed on here.
                GetPoint(i1, out oX, out oY, out oZ);
                return true;
            }

            if (!ValidIndex(i2))
                return false;

            if (fract < 0F || fract > 1F)
                return false;

            if (fract == 0F)
            {
                GetPoint(i1, out oX, out oY, out oZ);
                return true;
            }

            if (fract >= 1F)
            {
                GetPoint(i2, out oX, out oY, out oZ);
                return true;
            }

            float valX1 = fDataX[i1];
            float valY1 = fDataY[i1];

            float valX2 = fDataX[i2];
            float valY2 = fDataY[i2];

            // Straight-line blend in both axes, e.g. points (0,0) and (10,20) with fract 0.3 give
            // (3,6).
            float valX = valX1 + fract * (valX2 - valX1);
            float valY = valY1 + fract * (valY2 - valY1);

            if (bTransform)
            {
                valX = (float)TransformValue(0, valX);
                valY = (float)TransformValue(1, valY);
            }

            oX = valX;
            oY = valY;
            oZ = null;
            return true;
        }

        /// <summary>
        /// Locate point or pair of points and ratio (weight) based on input coordinates (for mouse tracking).
        /// </summary>
        /// <param name="oX">X coordinate for locate.</param>
        /// <param name="oY">Y coordinate for locate.</param>
        /// <param name="oZ">Z coordinate for locate.</param>
        /// <param name="i1">First point index qualified with ratio fract -or- i1 has inputs if i2==-1.</param>
        /// <param name="i2">Second point index -or- -1 if not found.</param>
        /// <param name="fract">fraction of first point in weighted sum.</param>
        /// <returns>true if point(s) found, false if not.</returns>
        public override bool Locate(object oX, object oY, object oZ, out int i1, out int i2, out float fract)
        {
            i1 = -1;
            i2 = -1;
            fract = 0F;

            float ptX = DrawingMath.ToFloat(oX);

            // Not within range
            if (ptX < fDataX[iFirstPt] || ptX > fDataX[iLastPt])
                return false;

            for (int i = iFirstPt; i <= iLastPt; i++)
            {
                // Hit first point
                if (Math.Abs(ptX - fDataX[i]) < 1e-10)
                {
                    i1 = i;
                    i2 = -1;
                    fract = 0F;
                    return true;
                }

                // Between i and i+1 points
                if ((i < iLastPt) && (ptX > fDataX[i] && ptX < fDataX[i + 1]))
                {
                    i1 = i;
                    i2 = i + 1;

                    // fract is the share of the way along X from point i to point i+1, e.g. X 3
                    // between 2 and 6 gives 0.25.
                    fract = (ptX - fDataX[i]) / (fDataX[i + 1] - fDataX[i]);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Locate point or pair of points and ratio (weight) based on the (X, Y) inputs.  The
        /// closest visible data point or the pair of points that inputs are the nearest to is found
        /// and i1, i2 and fract are assigned in support of mouse tracking functionality
        /// </summary>
        /// <param name="oX">X coordinate of locate input</param>
        /// <param name="oY">Y coordinate of locate input</param>
        /// <param name="oZ">unused</param>
        /// <param name="i1">Index of first data point</param>
        /// <param name="i2">Index of second data point</param>
        /// <param name="fract">Weighting factor for first data point in mixture of two</param>
        /// <returns>True if input coords map to a visible data point, false otherwise</returns>
        public bool XYLocate(object oX, object oY, object oZ, out int i1, out int i2, out float fract)
        {
            i1 = -1;
            i2 = -1;
            fract = 0F;

            float ptX = DrawingMath.ToFloat(oX);

            // X is not within range
            if (ptX < fXMin || ptX > fXMax)
                return false;

            float ptY = DrawingMath.ToFloat(oY);

            // Y is not within range
            if (ptY < fYMin || ptY > fYMax)
                return false;

            float close = Single.MaxValue;
            int minDistIdx = -1;

            // Locate the closest point
            for (int i = iFirstPt; i <= iLastPt; i++)
            {
                // Distance is in raw data units, so when X and Y have very different scales one
                // axis governs the choice.
                float dist = DrawingMath.Distance(ptX, ptY, fDataX[i], fDataY[i]);

                // point exactly located at a data vertex
                if (dist < 1e-10)
                {
                    i1 = i;   // no contribution from the next point
                    i2 = -1;
                    fract = 0F;
                    return true;
                }
                if (dist < close)
                {
                    close = dist;
                    minDistIdx = i;
                }
            }

            // nearly impossible situation - that minDistIdx would not be updated by this point,
            // but if it does happen just bail out
            if (minDistIdx < 0)
                return false;

            // If we get this far, find the distance to neighboring vertices, and select
            // the segment that represents the mixture of two that the point is closest to
            float prevDist = Single.MaxValue;
            float nextDist = Single.MaxValue;

            if (minDistIdx > iFirstPt)
                prevDist = DrawingMath.Distance(ptX, ptY, fDataX[minDistIdx - 1], fDataY[minDistIdx - 1]);
            if (minDistIdx < iLastPt)
                nextDist = DrawingMath.Distance(ptX, ptY, fDataX[minDistIdx + 1], fDataY[minDistIdx + 1]);

            // The segment on the side of the nearer neighbour is picked; with no neighbour on a
            // side that side stays at the maximum float and loses.
            if (prevDist < nextDist)
            {
                i1 = minDistIdx - 1;
                i2 = minDistIdx;
                // Here fract weights the first point by the distance to it over the sum, e.g.
                // prevDist 3 and close 1 give 0.75.
                fract = prevDist / (prevDist + close);
            }
            else
            {
                i1 = minDistIdx;
                i2 = minDistIdx + 1;
                // Same weighting toward i2, e.g. close 1 and nextDist 3 give 0.25.
                fract = close / (close + nextDist);
            }

            return true;
        }

        /// <summary>
        /// Get limits along specified axis over range of visible data (called by general
        /// limits finder to generate scale data for drawing axes).
        /// </summary>
        /// <param name="index">Axis identifier.</param>
        /// <param name="oMin">Axis lower limit (range=0 for axes 0, 1).</param>
        /// <param name="oMax">Axis upper limit (range=1 for axes 0, 1).</param>
        public override void GetLimits(int index, out object oMin, out object oMax)
        {
            GetDataLimits(index, out oMin, out oMax);

            // perform transform (as currently known) on returned data values
            double dMinX = DrawingMath.ToDouble(oMin);
            double dMaxX = DrawingMath.ToDouble(oMax);

            dMinX = TransformValue(index, dMinX);
            dMaxX = TransformValue(index, dMaxX);

            oMin = dMinX;
            oMax = dMaxX;
        }

        /// <summary>
        /// Get limits along specified axis over full range of the data source.
        /// </summary>
        /// <param name="index">Axis identifier.</param>
        /// <param name="oMin">Axis lower limit (range=0 for axes 0, 1).</param>
        /// <param name="oMax">Axis upper limit (range=1 for axes 0, 1).</param>
        public override void GetDataLimits(int index, out object oMin, out object oMax)
        {
            oMin = null;
            oMax = null;

            double dMin = 0.0;
            double dMax = 1.0;

            if (index == 0)
            {
                dMin = fXMin;
                dMax = fXMax;
            }
            else if (index == 1)
            {
                // Y limits are reported on axis 1 normally, or on axis 2 when the alternate
                // amplitude axis is on; the other axis gets the default 0 to 1 or nothing.
                if (!bAltAmplAxis)
                {
                    dMin = fYMin;
                    dMax = fYMax;
                }
            }
            else if (index == 2)
            {
                if (bAltAmplAxis)
                {
                    dMin = fYMin;
                    dMax = fYMax;
                }
                else
                    return;
            }
            else
                return;

            oMin = dMin;
            oMax = dMax;
        }

        /// <summary>
        /// Get a range of data points that exist between specified data values
        /// </summary>
        /// <param name="iStart">range begin point</param>
        /// <param name="iEnd">range end point</param>
        /// <param name="index">data axis index</param>
        /// <param name="oMin">minimum data value</param>
        /// <param name="oMax">maximum data value</param>
        public override void GetPointsInSpan(int index, object oMin, object oMax,
                                             out int iStart, out int iEnd)
        {
            iStart = iEnd = -1;

            if (oMin == null || oMax == null)
                return;

            double mn = DrawingMath.ToDouble(oMin);
            double mx = DrawingMath.ToDouble(oMax);

            if (index == 0)
            {
                // Matches the first point at or above the minimum and the last at or below the
                // maximum, which gives the span only when values rise with index.
                for (int i = iFirstPt; i <= iLastPt; i++)
                    if (fDataX[i] >= mn)
                    {
                        iStart = i;
                        break;
                    }

                if (iStart >= 0)
                {
                    iEnd = iLastPt;
                    while (iEnd > iStart)
                    {
                        if (fDataX[iEnd] <= mx)
                            break;

                        iEnd--;
                    }
                }
            }
            else if (index == 1)
            {
                for (int i = iFirstPt; i <= iLastPt; i++)
                    if (fDataY[i] >= mn)
                    {
                        iStart = i;
                        break;
                    }

                if (iStart >= 0)
                {
                    iEnd = iLastPt;
                    while (iEnd > iStart)
                    {
                        if (fDataY[iEnd] <= mx)
                            break;

                        iEnd--;
                    }
                }
            }
        }

        /// <summary>
        /// Return limits on any subset of the data.  Original use is to calculate the Y axis span
        /// for values that exist between certain X axis values (iStart and iEnd).
        /// </summary>
        /// <param name="iStart">Starting sample index.</param>
        /// <param name="iEnd">Ending sample index.</param>
        /// <param name="index">Data axis index: general case handles 3.</param>
        /// <param name="oMin">Minimum limit of specified range.</param>
        /// <param name="oMax">Maximum limit of specified range.</param>
        public override void GetDataLimitsInRange(int iStart, int iEnd, int index, out object oMin, out object oMax)
        {
            // do clipping
            if (iStart < iFirstPt)
                iStart = iFirstPt;
            if (iStart > iLastPt)
                iStart = iLastPt;

            if (iEnd < iFirstPt)
                iEnd = iFirstPt;
            if (iEnd > iLastPt)
                iEnd = iLastPt;

            if (iStart > iEnd)
                iStart = iEnd;

            oMin = null;
            oMax = null;

            double dMinLim = 0.0;
            // With no finite values, or axis 2 without the alternate amplitude axis, the result
            // stays at 0 to 0.1.
            double dMaxLim = 0.1;
            bool bFirstOK = true;

            if (index == 0)
            {
                for (int i = iStart; i <= iEnd; i++)
                {
                    if (Single.IsNaN(fDataX[i]) || Single.IsInfinity(fDataX[i]))
                        continue;

                    if (bFirstOK)
                    {
                        dMinLim = dMaxLim = fDataX[i];
                        bFirstOK = false;
                    }
                    else
                    {
                        if (fDataX[i] < dMinLim)
                            dMinLim = fDataX[i];
                        if (fDataX[i] > dMaxLim)
                            dMaxLim = fDataX[i];
                    }
                }
            }
            else if (index == 1)
            {
                for (int i = iStart; i <= iEnd; i++)
                {
                    if (Single.IsNaN(fDataY[i]) || Single.IsInfinity(fDataY[i]))
                        continue;

                    if (bFirstOK)
                    {
                        dMinLim = dMaxLim = fDataY[i];
                        bFirstOK = false;
                    }
                    else
                    {
                        if (fDataY[i] < dMinLim)
                            dMinLim = fDataY[i];
                        if (fDataY[i] > dMaxLim)
                            dMaxLim = fDataY[i];
                    }
                }
            }
            else if (index == 2)
            {
                // Axis 2 reports Y values only when the alternate amplitude axis is on, matching
                // GetDataLimits.
                if (bAltAmplAxis)
                {
                    for (int i = iStart; i <= iEnd; i++)
                    {
                        if (Single.IsNaN(fDataY[i]) || Single.IsInfinity(fDataY[i]))
                            continue;

                        if (bFirstOK)
                        {
                            dMinLim = dMaxLim = fDataY[i];
                            bFirstOK = false;
                        }
                        else
                        {
                            if (fDataY[i] < dMinLim)
                                dMinLim = fDataY[i];
                            if (fDataY[i] > dMaxLim)
                                dMaxLim = fDataY[i];
                        }
                    }
                }
            }

            oMin = dMinLim;
            oMax = dMaxLim;
        }

        /// <summary>
        /// Adjust limits along specified axis based on the local data range (local to axes
        /// using this way of handling the limits)
        /// </summary>
        /// <param name="index">Axis identifier.</param>
        /// <param name="oMin">Axis lower limit (range=0 for axes 0, 1).</param>
        /// <param name="oMax">Axis upper limit (range=1 for axes 0, 1).</param>
        public override void AdjustLimits(int index, ref object oMin, ref object oMax)
        {
            if (index == 0)
            {
                // The cast needs oMin and oMax to hold boxed doubles; any other boxed type throws
                // here.
                if (oMin == null || fXMin < (float)(double)oMin)
                    oMin = (double)fXMin;
                if (oMax == null || fXMax > (float)(double)oMax)
                    oMax = (double)fXMax;
            }
            else if (index == 1)
            {
                // Y widens axis 1 or axis 2 depending on the alternate amplitude setting, never
                // both.
                if (!bAltAmplAxis)
                {
                    if (oMin == null || fYMin < (float)(double)oMin)
                        oMin = (double)fYMin;
                    if (oMax == null || fYMax > (float)(double)oMax)
                        oMax = (double)fYMax;
                }
            }
            else if (index == 2)
            {
                if (bAltAmplAxis)
                {
                    if (oMin == null || fYMin < (float)(double)oMin)
                        oMin = (double)fYMin;
                    if (oMax == null || fYMax > (float)(double)oMax)
                        oMax = (double)fYMax;
                }
            }
        }
    }
}
