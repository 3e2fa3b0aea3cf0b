// File: QUAVIREX\Shared\Controls\Data_3NumProx.cs

using System;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// This class holds 3D plot "proximity" data (which means all eords are relative)
	/// with arrays of floats for each dimension.
	/// </summary>
	public class Data3NumProx : Data3Num
    {
        /// <summary>
        /// Offsets are subtracted when values are read; the stored arrays stay raw.
        /// </summary>
        protected float fXOffset, fYOffset, fZOffset;

        public Data3NumProx()
        {
            fXOffset = 0.0f;
            fYOffset = 0.0f;
            fYOffset = 0.0f;
        }

        /// <summary>
        /// This method checks all points for the minimum/maximum in each dimension and stores the result.
        /// </summary>
        public override void CheckLimits()
        {
            if (nPoints < 0)
                return;

            // ignore the first point which is supposed to be 0,0,0
            bool bFirst = true;
            // Index iFirstPt is skipped as the reference point, so limits cover only the points
            // after it.
            for (int i = iFirstPt + 1; i <= iLastPt; i++)
            {
                if (float.IsNaN(fDataX[i]) == false && float.IsInfinity(fDataX[i]) == false &&
                    float.IsNaN(fDataY[i]) == false && float.IsInfinity(fDataY[i]) == false &&
                    float.IsNaN(fDataZ[i]) == false && float.IsInfinity(fDataZ[i]) == false)
                {
                    // The first finite point seeds the limits. If there is none, the previous
                    // limits are left unchanged, with no 0 to 1 fallback.
                    if (bFirst)
                    {
                        fXMin = fXMax = fDataX[i] - fXOffset;
                        fYMin = fYMax = fDataY[i] - fYOffset;
                        fZMin = fZMax = fDataZ[i] - fZOffset;
                        bFirst = false;
                    }
                    else
                    {
                        if (fDataX[i] - fXOffset < fXMin)
                            fXMin = fDataX[i] - fXOffset;
                        if (fDataX[i] - fXOffset > fXMax)
                            fXMax = fDataX[i] - fXOffset;
                        if (fDataY[i] - fYOffset < fYMin)
                            fYMin = fDataY[i] - fYOffset;
                        if (fDataY[i] - fYOffset > fYMax)
                            fYMax = fDataY[i] - fYOffset;
                        if (fDataZ[i] - fZOffset < fZMin)
                            fZMin = fDataZ[i] - fZOffset;
                        if (fDataZ[i] - fZOffset > fZMax)
                            fZMax = fDataZ[i] - fZOffset;
                    }
                }
            }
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

            float tempf = 0;
            // Returned values are relative to the offset; for example, raw 12 with offset 2 gives
            // 10.
            tempf = fDataX[index] - fXOffset;
            if (bTransform)
                tempf = (float)TransformValue(0, tempf);
            oX = tempf;

            tempf = fDataY[index] - fYOffset;
            if (bTransform)
                tempf = (float)TransformValue(1, tempf);
            oY = tempf;

            tempf = fDataZ[index] - fZOffset;
            if (bTransform)
                tempf = (float)TransformValue(2, tempf);
            oZ = tempf;

            return true;
        }

        /// <summary>
        /// This function retrieves a coordinate that is between two valid indexes given
        /// a fraction from 0.0 to 1.0.
        /// </summary>
        /// <param name="i1">The first valid index.</param>
        /// <param name="i2">The second valid index - can be -1 if not applicable.</param>
        /// <param name="fract">Fraction of distance between two points (0.0 - 1.0).</param>
        /// <param name="bTransform">Whether to transform the value before returning it or not.</param>
        /// <param name="oX">The X value interpolated at fract (or null).</param>
        /// <param name="oY">The Y value interpolated at fract (or null).</param>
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
            float x1 = fDataX[i1] - fXOffset;
            float y1 = fDataY[i1] - fYOffset;
            float z1 = fDataZ[i1] - fZOffset;
            float x2 = fDataX[i2] - fXOffset;
            float y2 = fDataY[i2] - fYOffset;
            float z2 = fDataZ[i2] - fZOffset;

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
        /// This function locates two valid indexes that the given coordinate resides between plus a fraction from 
        /// 0.0 to 1.0.  If the given coordinate resides exactly on valid index, i1 will represent that index and 
        /// i2 will be -1. If the given coordinate is outside the range of valid indexes, the return value will be false.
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

            float x = DrawingMath.ToFloat(oX) + fXOffset;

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
                    fract = (x - fDataX[i]) / (fDataX[i + 1] - fDataX[i]);
                    return true;
                }
            }

            return false;
        }

        public virtual Object GetOffset(int index)
        {
            double off;
            if (index == 0)
                off = fXOffset;
            else if (index == 1)
                off = fYOffset;
            else if (index == 2)
                off = fZOffset;
            else
                return null;

            // The offset is returned in transformed units; SetOffset reverses this so the two
            // round-trip.
            off = TransformValue(index, off);

            return off;
        }

        public virtual void SetOffset(int index, Object oOff)
        {
            double off;

            // Any value that is not a double must be a boxed float, or the cast throws
            // InvalidCastException.
            if (oOff is double)
                off = (double)oOff;
            else
                off = (float)oOff;

            off = UntransformValue(index, off);

            if (index == 0)
                fXOffset = (float)off;
            else if (index == 1)
                fYOffset = (float)off;
            else if (index == 2)
                fZOffset = (float)off;
            else
                return;

            // Limits are stored relative to the offsets, so they must be recomputed after any
            // offset change.
            CheckLimits();
        }
    }
}
