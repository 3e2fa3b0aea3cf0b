using System;
using System.Drawing.Imaging;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    ///  Data source of type "Data1Num" conveys a set of Y values at evenly spaced X bins.
    /// </summary>
    public class Data1Num : Data
    {
        /// <summary>X data for all available plot points</summary>
        protected float[] fData;

        /// <summary>Min value of X coordinates</summary>
        protected double dXMin;

        /// <summary>Max value of X coordinates</summary>
        protected double dXMax = 100;

        /// <summary>Min value of Y coordinates</summary>
        protected float fYMin;

        /// <summary>Max value of Y coordinates</summary>
        protected float fYMax = 100;

        /// <summary>Min value of Z coordinates</summary>
        protected float fZMin;

        /// <summary>Max value of Z coordinates</summary>
        protected float fZMax = 100;

        /// <summary>spacing in X (plottable) units between bins of data</summary>
        protected double dBinSize = 1;

        /// <summary>leftmost data bin boundary</summary>
        protected double dFirstBin;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Data1Num()
        {
            nPoints = 0;
            nDimensions = 2;
            fData = null;
            dXMin = 0;
            dXMax = 100;
            fYMin = 0;
            fYMax = 100;
            fZMin = 0;
            fZMax = 100;
            dBinSize = 1;
            dFirstBin = 0;
        }

        /// <summary>
        /// Populate the data source.  Required for all classes implementing Data, to
        /// provide a fill-in-the-blanks programming strategy.
        /// </summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewData">X data elements</param>
        public new void Populate(int nNewPoints, float[] fNewData)
        {
            Populate(nNewPoints, fNewData, 0, (float)nNewPoints);
        }

        /// <summary>Max X value</summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewData">X data elements</param>
        /// <param name="fMaxElem">maximum element value</param>
        public void Populate(int nNewPoints, float[] fNewData, float fMaxElem)
        {
            Populate(nNewPoints, fNewData, 0, fMaxElem);
        }

        /// <summary>Start somewhere in the array</summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewData">X data elements</param>
        /// <param name="iStartAt">starting index</param>
        /// <param name="fMaxElem">Maximum element value</param>
        public void Populate(int nNewPoints, float[] fNewData, int iStartAt, float fMaxElem)
        {
            nDimensions = 2;
            nPoints = nNewPoints;

            if (iStartAt == 0)
            {
                // With no offset the caller's array is kept by reference, so later changes the
                // caller makes to it show up in the plot; with an offset a private copy is made.
                fData = fNewData;
            }
            else
            {
                // The copy reads nNewPoints elements starting at iStartAt, so the source array
                // must hold at least iStartAt + nNewPoints values.
                fData = new float[nNewPoints];

                for (int i = 0; i < nNewPoints; i++)
                    fData[i] = fNewData[i + iStartAt];
            }

            // The whole span fMaxElem is spread evenly over the points, e.g. 50 points with
            // fMaxElem 100 give a bin size of 2 with the first bin at 0.
            dBinSize = fMaxElem / (double)nNewPoints;
            dFirstBin = 0.0;

            bLimitPoints = false;
            iFirstPt = 0;
            // An empty set still gets iLastPt 0, so loops from iFirstPt to iLastPt visit index 0
            // and need a non-empty array.
            iLastPt = (nPoints > 0) ? nPoints - 1 : 0;

            // Axis limits are rescanned from the data here, so Populate costs a full pass over the
            // points; the Load overloads skip this when given finite Y limits.
            CheckLimits();
        }

        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewData">X data elements</param>
        /// <param name="fXPerBin">number of X units per data element</param>
        /// <param name="fXFirstBin">value of X unit of 0th element</param>
        public void Populate(int nNewPoints, float[] fNewData, float fXPerBin, float fXFirstBin)
        {
            Populate(nNewPoints, fNewData, 0, fXPerBin, fXFirstBin);
        }

        /// <summary>Start somewhere in the array</summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewData">X data elements</param>
        /// <param name="iStartAt">starting index</param>
        /// <param name="fXPerBin">number of X units per data element</param>
        /// <param name="fXFirstBin">value of X unit of 0th element</param>
        public void Populate(int nNewPoints, float[] fNewData, int iStartAt, float fXPerBin, float fXFirstBin)
        {
            nDimensions = 2;
            nPoints = nNewPoints;

            if (iStartAt == 0)
            {
                fData = fNewData;
            }
            else
            {
                fData = new float[nNewPoints];

                for (int i = 0; i < nNewPoints; i++)
                    fData[i] = fNewData[i + iStartAt];
            }

            // Here the caller gives the bin spacing and the X of element 0 directly, instead of
            // deriving them from a total span.
            dBinSize = (double)fXPerBin;
            dFirstBin = (double)fXFirstBin;

            bLimitPoints = false;
            iFirstPt = 0;
            iLastPt = (nPoints > 0) ? nPoints - 1 : 0;

            CheckLimits();
        }

        /// <summary>
        /// Return the data elements converted to doubles
        /// </summary>
        /// <returns>double array</returns>
        public double[] GetDoubleData()
        {
            return Array.ConvertAll<float, double>(fData, x => x);
        }

        /// <summary>
        ///  Customized versions of Load include those below that take a Y axis range and OR
        ///  a range and first bin for the X axis.  The base class Load uses the CheckLimits()
        ///  and GetXYLimits() functions to figure the ranges for both axes.  These can be quite
        ///  time-consuming for large data sets.
        /// </summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewData">Y data elements</param>
        /// <param name="fNewYMin">value of Y axis minimum</param>
        /// <param name="fNewYMax">value of Y axis maximum</param>
        public void Load(int nNewPoints, float[] fNewData, float fNewYMin, float fNewYMax)
        {
            Load(nNewPoints, fNewData, 0, fNewYMin, fNewYMax, (float)nNewPoints);
        }

        /// <summary>Start somewhere in the array</summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewData">Y data elements</param>
        /// <param name="iStartAt">starting index</param>
        /// <param name="fNewYMin">value of Y axis minimum</param>
        /// <param name="fNewYMax">value of Y axis maximum</param>
        /// <param name="fMaxElem">maximum element value</param>
        public void Load(int nNewPoints, float[] fNewData, int iStartAt, float fNewYMin, float fNewYMax, float fMaxElem)
        {
            nDimensions = 2;
            nPoints = nNewPoints;

            if (iStartAt == 0)
            {
                fData = fNewData;
            }
            else
            {
                fData = new float[nNewPoints];

                for (int i = 0; i < nNewPoints; i++)
                    fData[i] = fNewData[i + iStartAt];
            }

            dBinSize = fMaxElem / (double)nNewPoints;
            dFirstBin = 0.0;

            bLimitPoints = false;
            iFirstPt = 0;
            iLastPt = (nPoints > 0) ? nPoints - 1 : 0;

            fZMin = 0F;
            fZMax = 1F;
            dXMin = dFirstBin;
            // The X maximum here is one bin past the last point, e.g. 10 points of size 2 from 0
            // give 20, while CheckLimits uses the last point itself and gives 18.
            dXMax = (double)(dFirstBin + dBinSize * (double)nPoints);
            fYMin = fNewYMin;
            fYMax = fNewYMax;

            // Caller-supplied Y limits are trusted as given; only a NaN or infinite limit falls
            // back to a full scan, which also resets the X limits.
            if (Single.IsNaN(fYMin) || Single.IsInfinity(fYMin) ||
                Single.IsNaN(fYMax) || Single.IsInfinity(fYMax))
                CheckLimits();
        }

        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewData">Y data elements</param>
        /// <param name="fNewYMin">value of Y axis minimum</param>
        /// <param name="fNewYMax">value of Y axis maximum</param>
        /// <param name="fXPerBin">number of X units per data element</param>
        /// <param name="fXFirstBin">value of X unit of 0th element</param>
        public void Load(int nNewPoints, float[] fNewData, float fNewYMin, float fNewYMax,
                           float fXPerBin, float fXFirstBin)
        {
            Load(nNewPoints, fNewData, 0, fNewYMin, fNewYMax, fXPerBin, fXFirstBin);
        }

        /// <summary>Start somewhere in the array</summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewData">Y data elements</param>
        /// <param name="iStartAt">starting index</param>
        /// <param name="fNewYMin">value of Y axis minimum</param>
        /// <param name="fNewYMax">value of Y axis maximum</param>
        /// <param name="fXPerBin">number of X units per data element</param>
        /// <param name="fXFirstBin">value of X unit of 0th element</param>
        public void Load(int nNewPoints, float[] fNewData, int iStartAt, float fNewYMin, float fNewYMax,
                           float fXPerBin, float fXFirstBin)
        {
            nDimensions = 2;
            nPoints = nNewPoints;

            if (iStartAt == 0)
            {
                fData = fNewData;
            }
            else
            {
                fData = new float[nNewPoints];

                for (int i = 0; i < nNewPoints; i++)
                    fData[i] = fNewData[i + iStartAt];
            }

            dBinSize = (double)fXPerBin;
            dFirstBin = (double)fXFirstBin;

            bLimitPoints = false;
            iFirstPt = 0;
            iLastPt = (nPoints > 0) ? nPoints - 1 : 0;

            fZMin = 0F;
            fZMax = 1F;
            dXMin = (double)fXFirstBin;
            // Like the other Load, this puts the X maximum at the end of the last bin, not at the
            // last point.
            dXMax = (double)(dFirstBin + dBinSize * (double)nPoints);
            fYMin = fNewYMin;
            fYMax = fNewYMax;

            if (Single.IsNaN(fYMin) || Single.IsInfinity(fYMin) ||
                Single.IsNaN(fYMax) || Single.IsInfinity(fYMax))
                CheckLimits();
        }

        /// <summary>
        ///  A faster way of loading data repeatedly when the number of points does not change
        ///  and there is no adjustment needed for axes limits.
        /// </summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewData">Y data elements</param>
        public void Reload(int nNewPoints, float[] fNewData)
        {
            Reload(nNewPoints, fNewData, 0);
        }

        /// <summary>Start somewhere in the array</summary>
        /// <param name="nNewPoints">number of data points</param>
        /// <param name="fNewData">Y data elements</param>
        /// <param name="iStartAt">starting index</param>
        public void Reload(int nNewPoints, float[] fNewData, int iStartAt)
        {
            // Reload swaps only the data; bin size, first bin, index range and axis limits stay as
            // they were, so the count must match what was loaded before.
            if (nNewPoints != nPoints)
                throw new ArgumentException("Inconsistent point count specified.", "nNewPoints");

            if (iStartAt == 0)
            {
                fData = fNewData;
            }
            else
            {
                fData = new float[nNewPoints];

                for (int i = 0; i < nNewPoints; i++)
                    fData[i] = fNewData[i + iStartAt];
            }
        }

        /// <summary>
        /// Rebuilds X limits from the bin layout and Y limits from the data within the current
        /// index range, leaving out NaN, infinity and magnitudes beyond 1e30.
        /// </summary>
        public override void CheckLimits()
        {
            if (nPoints <= 0)
                return;

            fZMin = 0F;
            fZMax = 1F;
            dXMin = dFirstBin;
            // The X maximum is the position of the last point, e.g. 10 points of size 2 from 0
            // give 18.
            dXMax = (double)(dFirstBin + dBinSize * (double)(nPoints - 1));
            // Starting at the extreme opposite ends means the first finite value replaces both
            // bounds.
            fYMin = Single.MaxValue;
            fYMax = Single.MinValue;

            for (int i = iFirstPt; i <= iLastPt; i++)
            {
                if (Single.IsNaN(fData[i]) || Single.IsInfinity(fData[i]) ||
                    fData[i] > 1e+30F || fData[i] < -1e+30F)
                    continue;

                if (fData[i] < fYMin) fYMin = fData[i];
                if (fData[i] > fYMax) fYMax = fData[i];
            }
            // Handle all NaN case - we cannot generate any meaningful plot.  Add kludge
            // to make a meaningless range for the plotting functions to acquire
            if (fYMax < fYMin)
            {
                // If no value passed the filter the maximum is still below the minimum, so a fixed
                // 0 to 1 range is used to keep the axis drawable.
                fYMin = 0F;
                fYMax = 1F;
            }
        }

        /// <summary>
        /// Access method bin size.
        /// </summary>
        public double BinSize
        {
            get { return dBinSize; }
        }

        /// <summary>
        /// Access method first bin value.
        /// </summary>
        public double FirstBin
        {
            get { return dFirstBin; }
        }

        /// <summary>
        /// Add a new data point.
        /// </summary>
        /// <param name="oX">X coordinate new data point.</param>
        /// <param name="oY">Y coordinate new data point.</param>
        /// <param name="oZ">Z coordinate new data point.</param>
        /// <param name="maxPoints">Maximum number of points to store.</param>
        public override void AddPoint(object oX, object oY, object oZ, int maxPoints)
        {
            // Each call allocates a new array one larger, or the same size once maxPoints is
            // reached, so streaming costs a copy of every stored point per call.
            float[] newData = null;
            int offset = 0;

            if (maxPoints <= 0 || nPoints < maxPoints)
            {
                newData = new float[nPoints + 1];
            }
            else
            {
                newData = new float[maxPoints];
                // When full, the oldest points are dropped, e.g. 100 stored with maxPoints 100
                // gives offset 1, keeping points 1 to 99 and then the new one.
                offset = nPoints - maxPoints + 1;
            }

            int last = newData.Length - 1;

            // copy data down into new array
            if (last > 0)
                Array.Copy(fData, offset, newData, 0, last);

            float ptY = DrawingMath.ToFloat(oY);

            // load up new stuff
            newData[last] = ptY;

            fData = newData;
            nPoints = fData.Length;
            iLastPt = (nPoints > 0) ? nPoints - 1 : 0;

            // Dropping points moves the first bin right by that many bins, so the remaining points
            // keep their X positions.
            dFirstBin += dBinSize * offset;
            dXMin = dFirstBin;
            // X maximum is set to the end of the last bin, matching Load rather than CheckLimits.
            dXMax = dXMin + dBinSize * nPoints;

            // Update the Y min/max
            if (ptY < fYMin) fYMin = ptY;
            // Limits only widen here; a NaN Y fails both tests and leaves them alone, and values
            // that scroll off are never removed from the limits.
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

            // X is computed from the bin layout rather than stored, so only Y is kept per point.
            double binX = dFirstBin + dBinSize * index;

            if (bTransform)
                binX = TransformValue(0, binX);

            oX = binX;

            float valY = fData[index];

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

            // With i2 of -1 and a zero fraction the caller asks for the first point alone, which
            // is the exact-hit result of Locate.
            if (i2 == -1 && fract == 0F)
            {
                GetPoint(i1, bTransform, out oX, out oY, out oZ);
                return true;
            }

            if (!ValidIndex(i2))
                return false;

            // Fractions outside 0 to 1 would extrapolate beyond the two points, so they are
            // refused.
            if (fract < 0F || fract > 1F)
                return false;

            if (fract == 0F)
            {
                GetPoint(i1, bTransform, out oX, out oY, out oZ);
                return true;
            }

            if (fract >= 1F)
            {
                GetPoint(i2, bTransform, out oX, out oY, out oZ);
                return true;
            }

            double binX1 = dFirstBin + dBinSize * i1;
            float valY1 = fData[i1];

            double binX2 = dFirstBin + dBinSize * i2;
            float valY2 = fData[i2];

            // Straight-line blend, e.g. bins at X 4 and 6 with Y 10 and 20 and fract 0.25 give X
            // 4.5 and Y 12.5.
            double valX = binX1 + fract * (binX2 - binX1);
            float valY = valY1 + fract * (valY2 - valY1);

            // Interpolation is done in data units and the transform is applied to the result, not
            // to the end points.
            if (bTransform)
            {
                valX = TransformValue(0, valX);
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

            double ptX = DrawingMath.ToDouble(oX);

            // Not within range
            double dataMinX = dFirstBin + dBinSize * iFirstPt;
            // Only the visible index range counts, so a position outside the first and last
            // visible bins finds nothing.
            double dataMaxX = dFirstBin + dBinSize * iLastPt;
            if (ptX < dataMinX || ptX > dataMaxX)
                return false;

            for (int i = iFirstPt; i <= iLastPt; i++)
            {
                double bin1 = dFirstBin + dBinSize * i;
                double bin2 = dFirstBin + dBinSize * (i + 1);

                // Hit first point
                if (Math.Abs(ptX - bin1) < 1e-10)
                {
                    i1 = i;
                    i2 = -1;
                    fract = 0F;
                    return true;
                }

                // Between i and i+1 points

                if ((i < iLastPt) && (ptX > bin1 && ptX < bin2))
                {
                    i1 = i;
                    i2 = i + 1;

                    // fract is the share of the way from point i to point i+1, e.g. X 4.5 between
                    // bins at 4 and 6 gives 0.25.
                    fract = (float)((ptX - bin1) / (bin2 - bin1));
                    return true;
                }
            }

            // Reached when the position lies at the very last visible bin but not within the
            // exact-hit tolerance.
            return false;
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
            // Limits are the stored full-range values, not ones computed over the visible index
            // range.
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

            double dMin, dMax;

            if (index == 0)
            {
                dMin = dXMin;
                dMax = dXMax;
            }
            else if (index == 1)
            {
                dMin = fYMin;
                dMax = fYMax;
            }
            else if (index == 2)
            {
                dMin = fZMin;
                dMax = fZMax;
            }
            else
                return;

            oMin = dMin;
            oMax = dMax;
        }

        /// <summary>
        /// Return index range for samples within a specified span of plottable data
        /// </summary>
        /// <param name="iStart">Starting index of the range</param>
        /// <param name="iEnd">Ending index of the range</param>
        /// <param name="index">axis index for the current plot</param>
        /// <param name="oMin">mininum limit of the plottable range</param>
        /// <param name="oMax">maximum limit of the plottable range</param>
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
                // Floor on the low edge and ceiling on the high edge widen the span to the bins
                // that straddle it, clamped to the visible range.
                iStart = (int)Math.Floor((mn - dFirstBin) / dBinSize);
                if (iStart < iFirstPt) iStart = iFirstPt;
                if (iStart > iLastPt) iStart = iLastPt;

                iEnd = (int)Math.Ceiling((mx - dFirstBin) / dBinSize);
                if (iEnd < iFirstPt) iEnd = iFirstPt;
                if (iEnd > iLastPt)
                {
                    iEnd = iLastPt;

                    return;
                }
            }
            else if (index == 1)
            {
                // On Y the scan takes the first point at or above the minimum and the last at or
                // below the maximum; values between them are not checked.
                for (int i = iFirstPt; i <= iLastPt; i++)
                    if (fData[i] >= mn)
                    {
                        iStart = i;
                        break;
                    }

                if (iStart >= 0)
                {
                    iEnd = iLastPt;
                    while (iEnd > iStart)
                    {
                        if (fData[iEnd] <= mx)
                            break;

                        iEnd--;
                    }
                }
            }
        }

        /// <summary>
        /// Get the limits in a sample index range along a specified axis index
        /// </summary>
        /// <param name="iStart">Starting sample index</param>
        /// <param name="iEnd">Ending sample index</param>
        /// <param name="index">data axis</param>
        /// <param name="oMin">Minimum limit of specified range</param>
        /// <param name="oMax">Maximum limit of specified range</param>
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

            // After clipping, a reversed range collapses to the single point iEnd.
            if (iStart > iEnd)
                iStart = iEnd;

            oMin = null;
            oMax = null;

            double dMinLim = 0.0;
            // If no finite value is found, the result stays at 0 to 0.1; the same holds for axes
            // other than 0 and 1.
            double dMaxLim = 0.1;

            if (index == 0)
            {
                // X limits are the bin positions of the two end indices, not an extra bin.
                dMinLim = dFirstBin + dBinSize * iStart;
                dMaxLim = dFirstBin + dBinSize * iEnd;
            }
            else if (index == 1)
            {
                bool bFirstOK = true;

                for (int i = iStart; i <= iEnd; i++)
                {
                    if (Single.IsNaN(fData[i]) || Single.IsInfinity(fData[i]))
                        continue;

                    if (bFirstOK)
                    {
                        dMinLim = dMaxLim = fData[i];
                        bFirstOK = false;
                    }
                    else
                    {
                        if (fData[i] < dMinLim)
                            dMinLim = fData[i];
                        if (fData[i] > dMaxLim)
                            dMaxLim = fData[i];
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
                // The limits only ever widen to take in this source, so several sources on one
                // axis share the union of their ranges.
                if (oMin == null || dXMin < DrawingMath.ToDouble(oMin))
                    oMin = dXMin;
                if (oMax == null || dXMax > DrawingMath.ToDouble(oMax))
                    oMax = dXMax;
            }
            else if (index == 1)
            {
                if (oMin == null || fYMin < DrawingMath.ToFloat(oMin))
                    oMin = (double)fYMin;
                if (oMax == null || fYMax > DrawingMath.ToFloat(oMax))
                    oMax = (double)fYMax;
            }
            else if (index == 2)
            {
                if (oMin == null || fZMin < DrawingMath.ToFloat(oMin))
                    oMin = (double)fZMin;
                if (oMax == null || fZMax > DrawingMath.ToFloat(oMax))
                    oMax = (double)fZMax;
            }
        }
    }
}
