/*
 * Computes per-sample differences between the waveforms of two ROIs and returns them as a
 * display-scaled data set plus a per-sample error mask. Each public entry point checks both ROIs,
 * requires that both or neither be Transient, and hands off to a Standard or a Transient worker.
 * Standard workers subtract equal-length waveforms sample by sample. Transient workers first
 * intersect the active path segments of both ROIs, difference only the shared index range, and
 * report where that range starts through tOffset. The relative variants difference display
 * waveforms and convert them to the Standard display unit, while the absolute variants add a
 * geometric term built from ROI distance, pixel size, focal length and anchor or pixel offsets.
 */
using System;
using QUAVIREX.Common;
using QUAVIREX.Calculations;

namespace QUAVIREX.Shared.Controls {
    /// <summary>
    /// Implements RoiDifference calculations.
    /// </summary>
    public class RoiDifferenceCalcs {

        /// <summary>
        /// Primary function to difference points relative to an axis. This will work for Strain Lines, and
        /// Transient ROIs; the axis can also be any DisplaceLine, though the X/Y options would be best (i.e. difference
        /// DisplaceLine1.X vs DisplaceLine2.X, vs comparing DisplaceLine1.X vs DisplaceLine2.Y).
        /// </summary>
        /// <remarks>ROI invalidation and plot invalidation must be handled by the caller.</remarks> 
        public static bool DifferenceRelativeDirection(Roi roi1, Roi roi2, enDirection dir, out ScaledDataSetF diff, out bool[] err, out int tOffset) {
            // All out values are set first, so every early false return leaves diff and err null
            // and tOffset 0.
            diff = null;
            err = null;
            tOffset = 0;
            // A null ROI or a null CalculationContainer on either side ends the call with false
            // instead of an exception further down.
            if (roi1 == null || roi1.CalculationContainer == null || roi2 == null || roi2.CalculationContainer == null)
                return false;

            // One Transient ROI paired with one non-Transient ROI is rejected, because the two
            // workers pair samples differently: Standard by whole waveform, Transient by path
            // segment.
            if ((roi1.CalculationMode == enROICalculationMode.Transient &&
                roi2.CalculationMode != enROICalculationMode.Transient) ||
                (roi1.CalculationMode != enROICalculationMode.Transient &&
                 roi2.CalculationMode == enROICalculationMode.Transient))
                return false;
            // Both ROIs now share the same Transient state, so roi1 alone picks the worker; only
            // the Transient worker sets tOffset, and the Standard path leaves it at 0.
            if (roi1.CalculationMode == enROICalculationMode.Transient)
                return DifferenceRelativeDirectionTransient(roi1, roi2, dir, out diff, out err, out tOffset);
            return DifferenceRelativeDirectionStandard(roi1, roi2, dir, out diff, out err);
        }

        /// <summary>
        /// Assumes that roi1 and roi2 are both non-transient ROIs
        /// </summary>
        private static bool DifferenceRelativeDirectionStandard(Roi roi1, Roi roi2, enDirection dir, out ScaledDataSetF diff, out bool[] err) {
            diff = null;
            err = null;
            // Repeats the caller's Transient check, so this private worker still returns false if
            // it is called directly with a Transient ROI.
            if (roi1.CalculationMode == enROICalculationMode.Transient ||
              roi2.CalculationMode == enROICalculationMode.Transient)
                return false;

            float[] d1 = null, d2 = null;
            AmpDisplayUnit u1, u2;

            // Each direction reads the same axis from both ROIs, together with each waveform's
            // display unit; any direction other than X, Y or Z returns false.
            if (dir == enDirection.X) {
                d1 = roi1.CalculationContainer.GetWfrmXDisplay(out u1);
                d2 = roi2.CalculationContainer.GetWfrmXDisplay(out u2);
            } else if (dir == enDirection.Y) {
                d1 = roi1.CalculationContainer.GetWfrmYDisplay(out u1);
                d2 = roi2.CalculationContainer.GetWfrmYDisplay(out u2);
            } else if (dir == enDirection.Z) {
                d1 = roi1.CalculationContainer.GetWfrmZDisplay(out u1);
                d2 = roi2.CalculationContainer.GetWfrmZDisplay(out u2);
            } else
                return false;

            // A unit mismatch throws instead of returning false, and the check runs before the
            // null check, so it can be raised even when a waveform is missing.
            if (u1 != u2)
                throw new Exception("RoiDifferenceCalcs.DifferenceRelativeDirectionStandard - normalization needed!");

            // Samples are paired by index, so both waveforms must exist and have the same length.
            if (d1 == null || d2 == null || d1.Length != d2.Length)
                return false;

            bool[] err1 = roi1.CalculationContainer.Errors;
            bool[] err2 = roi2.CalculationContainer.Errors;

            float[] temp = new float[d1.Length];
            err = new bool[d1.Length];

            // Each output sample is roi1 minus roi2, so swapping the ROIs flips the sign; a sample
            // is flagged when either ROI flagged it. Example: d1 = {5, 7} and d2 = {2, 9} give {3,
            // -2}.
            for (int ni = 0; ni < d1.Length; ni++) {
                temp[ni] = d1[ni] - d2[ni];
                err[ni] = err1[ni] || err2[ni];
            }

            // The difference is formed in the shared display unit u1 and then passed to
            // Helpers.ConvertValueArray with AmpDisplayUnit.Standard as the target, before display
            // scaling.
            Helpers.ConvertValueArray(u1, temp, AmpDisplayUnit.Standard);
            
            // roi1's container does the display scaling, so roi2 plays no part in it; the result
            // name joins the 'dif_rds' prefix with the letter from DirectionString.
            diff = roi1.CalculationContainer.ScaleWfrmForDisplay(temp, 0, temp.Length, "dif_rds" + DirectionString(dir), null, System.Drawing.Color.Empty);

            return true;
        }

        /// <summary>
        /// Transient counterpart of the Standard direction worker: only X and Y are handled, and
        /// waveforms are differenced only over the index range where both ROIs' active path
        /// segments overlap.
        /// </summary>
        private static bool DifferenceRelativeDirectionTransient(Roi roi1, Roi roi2, enDirection dir, out ScaledDataSetF diff, out bool[] err, out int tOffset) {
            diff = null;
            err = null;
            tOffset = 0;
            if (roi2.CalculationMode != enROICalculationMode.Transient ||
                roi1.CalculationMode != enROICalculationMode.Transient)
                return false;


            float[] d1 = null, d2 = null;
            AmpDisplayUnit u1, u2;

            // Z is not handled for Transient ROIs; any direction other than X or Y returns false.
            if (dir == enDirection.X) {
                d1 = roi1.CalculationContainer.GetWfrmXDisplay(out u1);
                d2 = roi2.CalculationContainer.GetWfrmXDisplay(out u2);
            } else if (dir == enDirection.Y) {
                d1 = roi1.CalculationContainer.GetWfrmYDisplay(out u1);
                d2 = roi2.CalculationContainer.GetWfrmYDisplay(out u2);
            } else
                return false;

            if (u1 != u2)
                throw new Exception("RoiDifferenceCalcs.DifferenceRelativeDirectionTransient - normalization needed!");
            
            if (d1 == null || d2 == null)
                return false;
            
            // Each ROI's active segment gives a start and an end index on the path, and both ends
            // are treated as inclusive. The two ranges are intersected so that only indices
            // present in both ROIs are compared.
            TransPathSegment seg1 = roi1.CalculationContainer.TransPathActiveSegment;
            int r1 = seg1.PathStartIdx;
            int r2 = seg1.PathEndIdx; 
            TransPathSegment seg2 = roi2.CalculationContainer.TransPathActiveSegment;
            int r3 = seg2.PathStartIdx;
            int r4 = seg2.PathEndIdx;
            // Example: segment 1 spans 10..50 and segment 2 spans 20..70, so the overlap is
            // 20..50.
            int overlapStart = Math.Max(r1, r3);
            int overlapEnd = Math.Min(r2, r4);

            // An overlap whose end minus start is below 5 returns false. This includes a negative
            // value when the segments do not meet, so at least six shared samples are needed.
            if ((overlapEnd - overlapStart) < 5)
                return false;
            // tOffset tells the caller the path index where the output begins; in the example it
            // is 20.
            tOffset = overlapStart;
            // offset1 and offset2 shift the overlap into each ROI's own arrays, which start at
            // that ROI's segment start. In the example offset1 = 10 and offset2 = 0, so temp[0]
            // pairs d1[10] with d2[0].
            int offset1 = overlapStart - r1;
            int offset2 = overlapStart - r3;
            
            bool[] err1 = roi1.CalculationContainer.Errors;
            bool[] err2 = roi2.CalculationContainer.Errors;

            // The end index is inclusive, so the example overlap 20..50 yields 31 samples.
            float[] temp = new float[overlapEnd - overlapStart + 1];
            err = new bool[overlapEnd - overlapStart + 1];

            // Each overlap sample is roi1 minus roi2 at the same path index, and its error flag is
            // the OR of both ROIs' flags at their shifted positions.
            for (int ni = 0; ni < temp.Length; ni++) {
                temp[ni] = d1[ni + offset1] - d2[ni + offset2];
                err[ni] = err1[ni + offset1] || err2[ni + offset2];
            }

            Helpers.ConvertValueArray(u1, temp, AmpDisplayUnit.Standard);

            // As in the Standard path, roi1's container scales the result, which is named with the
            // 'dif_rdt' prefix plus the direction letter.
            diff = roi1.CalculationContainer.ScaleWfrmForDisplay(temp, 0, temp.Length, "dif_rdt" + DirectionString(dir), null, System.Drawing.Color.Empty);

            return true;
        }
        
        /// <summary>
        /// Calculates the relative change between the vector of two points. For transients, the Z axis is not evaluated.
        /// </summary>
        public static bool DifferenceRelativeVector(Roi roi1, Roi roi2, enDirectionCombination axisOrient, out ScaledDataSetF diff, out bool[] err, out int tOffset) {
            diff = null;
            err = null;
            tOffset = 0;
            if (roi1 == null || roi1.CalculationContainer == null || roi2 == null || roi2.CalculationContainer == null)
                return false;

            // Unlike the other entry points, this one requires the modes to match exactly and
            // rejects Line and Circle ROIs outright.
            if (roi1.CalculationMode != roi2.CalculationMode ||
            roi1.CalculationMode == enROICalculationMode.Line ||
            roi1.CalculationMode == enROICalculationMode.Circle)
                return false;

            if (roi1.CalculationMode == enROICalculationMode.Transient)
                return DifferenceRelativeVectorTransient(roi1, roi2, out diff, out err, out tOffset);
            // The Standard worker narrows the accepted modes further, to XYZ only.
            return DifferenceRelativeVectorStandard(roi1, roi2, axisOrient, out diff, out err);

        }

        /// <summary>
        /// Assumes that roi1 and roi2 are both non-transient ROIs
        /// </summary>
        private static bool DifferenceRelativeVectorStandard(Roi roi1, Roi roi2, enDirectionCombination axisOrient, out ScaledDataSetF diff, out bool[] err) {
            diff = null;
            err = null;

            // Only XYZ ROIs are accepted, so any other non-Transient mode that passed the caller's
            // checks ends here with false.
            if (roi1.CalculationMode != enROICalculationMode.XYZ ||
               roi2.CalculationMode != enROICalculationMode.XYZ)
                return false;

            float[] d1x = null, d1y = null, d2x = null, d2y = null;
            AmpDisplayUnit u1, u2, u3, u4;
            
            // axisOrient picks the two axes that form the plane. The first axis goes into the *x
            // arrays and the second into the *y arrays, whichever real axes they are.
            switch (axisOrient) {
                case enDirectionCombination.XY:
                    d1x = roi1.CalculationContainer.GetWfrmXDisplay(out u1);
                    d1y = roi1.CalculationContainer.GetWfrmYDisplay(out u2);
                    d2x = roi2.CalculationContainer.GetWfrmXDisplay(out u3);
                    d2y = roi2.CalculationContainer.GetWfrmYDisplay(out u4);
                    break;
                case enDirectionCombination.XZ:
                    d1x = roi1.CalculationContainer.GetWfrmXDisplay(out u1);
                    d1y = roi1.CalculationContainer.GetWfrmZDisplay(out u2);
                    d2x = roi2.CalculationContainer.GetWfrmXDisplay(out u3);
                    d2y = roi2.CalculationContainer.GetWfrmZDisplay(out u4);
                    break;
                case enDirectionCombination.YZ:
                    d1x = roi1.CalculationContainer.GetWfrmYDisplay(out u1);
                    d1y = roi1.CalculationContainer.GetWfrmZDisplay(out u2);
                    d2x = roi2.CalculationContainer.GetWfrmYDisplay(out u3);
                    d2y = roi2.CalculationContainer.GetWfrmZDisplay(out u4);
                    break;
                // Any other enDirectionCombination value falls back to the XY plane instead of
                // failing.
                default:
                    d1x = roi1.CalculationContainer.GetWfrmXDisplay(out u1);
                    d1y = roi1.CalculationContainer.GetWfrmYDisplay(out u2);
                    d2x = roi2.CalculationContainer.GetWfrmXDisplay(out u3);
                    d2y = roi2.CalculationContainer.GetWfrmYDisplay(out u4);
                    break;
            }

            // All four waveforms must share one display unit; otherwise an exception is thrown.
            if (u1 != u2 || u1 != u3 || u1 != u4)
                throw new Exception("RoiDifferenceCalcs.DifferenceRelativeVectorStandard - need to normalize!");
            
            // All four arrays must be present and of equal length, so that one index addresses the
            // same sample in each.
            if (d1x == null || d1y == null || d2x == null || d2y == null ||
                d1x.Length != d1y.Length || d1x.Length != d2x.Length
                || d1x.Length != d2y.Length)
                return false;

            bool[] err1 = roi1.CalculationContainer.Errors;
            bool[] err2 = roi2.CalculationContainer.Errors;

            float[] temp = new float[d1x.Length];
            err = new bool[d1x.Length];
            for (int ni = 0; ni < d1x.Length; ni++) {
                float deltaX = d1x[ni] - d2x[ni];
                float deltaY = d1y[ni] - d2y[ni];
                // The result is the length of the difference vector in the chosen plane, so it is
                // never negative and does not depend on ROI order. Example: deltas of 3 and 4 give
                // 5.
                temp[ni] = (float)Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
                err[ni] = err1[ni] || err2[ni];
            }

            // As in the direction worker, the vector lengths are in the shared unit u1 and are
            // converted to the Standard display unit before scaling.
            Helpers.ConvertValueArray(u1, temp, AmpDisplayUnit.Standard);
            
            // Vector results carry no direction letter in their name.
            diff = roi1.CalculationContainer.ScaleWfrmForDisplay(temp, 0, temp.Length, "dif_rvs", null, System.Drawing.Color.Empty);
            return true;
        }


        /// <summary>
        /// Assumes roi1 and roi2 are Transients -- Checking also done in DifferenceRelativeVector()
        /// </summary>
        private static bool DifferenceRelativeVectorTransient(Roi roi1, Roi roi2, out ScaledDataSetF diff, out bool[] err, out int tOffset) {
            diff = null;
            err = null;
            tOffset = 0;
            if (roi2.CalculationMode != enROICalculationMode.Transient ||
                roi1.CalculationMode != enROICalculationMode.Transient)
                return false;

            float[] d1x = null, d1y = null, d2x = null, d2y = null;
            AmpDisplayUnit u1, u2, u3, u4;
            
            // Transient vector differences always use the X/Y plane; no axis choice is taken.
            d1x = roi1.CalculationContainer.GetWfrmXDisplay(out u1);
            d1y = roi1.CalculationContainer.GetWfrmYDisplay(out u2);
            d2x = roi2.CalculationContainer.GetWfrmXDisplay(out u3);
            d2y = roi2.CalculationContainer.GetWfrmYDisplay(out u4);

            if (u1 != u2 || u1 != u3 || u1 != u4)
                throw new Exception("RoiDifferenceCalcs.DifferenceRelativeVectorTransient - need to normalize!");

            // The X and Y waveforms within each ROI must match in length, but the two ROIs may
            // differ, since they are aligned through the overlap window below.
            if (d1x == null || d1y == null || d2x == null || d2y == null ||
                d1x.Length != d1y.Length || d2x.Length != d2y.Length)
                return false;
            
            // Follows the same overlap rule as the Transient direction worker: intersect the
            // active segments, require an end minus start of at least 5, and report the overlap
            // start through tOffset.
            TransPathSegment seg1 = roi1.CalculationContainer.TransPathActiveSegment;
            int r1 = seg1.PathStartIdx;
            int r2 = seg1.PathEndIdx;
            TransPathSegment seg2 = roi2.CalculationContainer.TransPathActiveSegment;
            int r3 = seg2.PathStartIdx;
            int r4  = seg2.PathEndIdx;
            int overlapStart = Math.Max(r1, r3);
            int overlapEnd = Math.Min(r2, r4);

            if ((overlapEnd - overlapStart) < 5)
                return false;
            tOffset = overlapStart;
            int offset1 = overlapStart - r1;
            int offset2 = overlapStart - r3;
            
            bool[] err1 = roi1.CalculationContainer.Errors;
            bool[] err2 = roi2.CalculationContainer.Errors;

            float[] temp = new float[overlapEnd - overlapStart + 1];
            err = new bool[overlapEnd - overlapStart + 1];

            // offset1 and offset2 realign each ROI's arrays onto the shared overlap, so both
            // points of a pair come from the same path index.
            for (int ni = 0; ni < temp.Length; ni++) {
                float deltaX = d1x[ni + offset1] - d2x[ni + offset2];
                float deltaY = d1y[ni + offset1] - d2y[ni + offset2];
                // The output is the planar distance between the two ROI points at that path index,
                // which is order-independent and never negative.
                temp[ni] = (float)Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
                err[ni] = err1[ni + offset1] || err2[ni + offset2];
            }

            Helpers.ConvertValueArray(u1, temp, AmpDisplayUnit.Standard);
            
            diff = roi1.CalculationContainer.ScaleWfrmForDisplay(temp, 0, temp.Length, "dif_rvt", null, System.Drawing.Color.Empty);

            return true;
        }


        /// <summary>
        /// Compares a single dimension between two ROI points, accounting for distance to the line and sample offset.
        /// </summary>
        /// <remarks>ROI invalidation and plot invalidation must be handled by the caller.</remarks> 
        public static bool DifferenceAbsoluteDirection(IPlotManager pltMgr, Roi roi1, Roi roi2, enDirection dir, out ScaledDataSetF diff, out bool[] err, out int tOffset) {
            diff = null;
            err = null;
            tOffset = 0;
            if (roi1 == null || roi1.CalculationContainer == null || roi2 == null || roi2.CalculationContainer == null)
                return false;

            // Same Transient pairing rule as DifferenceRelativeDirection. The workers read
            // pltMgr.PixelSize and pltMgr.FocalLength, so pltMgr must be non-null whenever both
            // ROIs pass the checks.
            if ((roi1.CalculationMode == enROICalculationMode.Transient &&
                roi2.CalculationMode != enROICalculationMode.Transient) ||
                (roi1.CalculationMode != enROICalculationMode.Transient &&
                 roi2.CalculationMode == enROICalculationMode.Transient))
                return false;

            if (roi1.CalculationMode == enROICalculationMode.Transient)
                return DifferenceAbsoluteDirectionTransient(pltMgr, roi1, roi2, dir, out diff, out err, out tOffset);
            return DifferenceAbsoluteDirectionStandard(pltMgr, roi1, roi2, dir, out diff, out err);
        }

        /// <summary>
        /// Assumes that roi1 and roi2 are both non-transient ROIs
        /// </summary>
        private static bool DifferenceAbsoluteDirectionStandard(IPlotManager pltMgr, Roi roi1, Roi roi2, enDirection dir, out ScaledDataSetF diff, out bool[] err) {
            diff = null;
            err = null;
            if (roi1.CalculationMode == enROICalculationMode.Transient ||
              roi2.CalculationMode ==  enROICalculationMode.Transient)
                return false;

            // Unlike the relative variants, these read the raw waveforms WfrmX, WfrmY and WfrmZ
            // rather than the display versions, and no unit conversion is applied to the result.
            float[] d1 = null, d2 = null;

            if (dir == enDirection.X) {
                d1 = roi1.CalculationContainer.WfrmX;
                d2 = roi2.CalculationContainer.WfrmX;
            } else if (dir == enDirection.Y) {
                d1 = roi1.CalculationContainer.WfrmY;
                d2 = roi2.CalculationContainer.WfrmY;
            } else if (dir == enDirection.Z) {
                d1 = roi1.CalculationContainer.WfrmZ;
                d2 = roi2.CalculationContainer.WfrmZ;
            } else
                return false;

            if (d1 == null || d2 == null || d1.Length != d2.Length)
                return false;

            bool[] err1 = roi1.CalculationContainer.Errors;
            bool[] err2 = roi2.CalculationContainer.Errors;

            // Both ROIs must use the same distance unit; a mismatch returns false.
            if (roi1.DistanceUnit != roi2.DistanceUnit)
                return false;

            // Each ROI distance is multiplied by a unit-specific factor, one for Meter and another
            // for every other unit, so both lines are on the same scale for the geometry below.
            double distanceLine1 = roi1.DistanceUnit == enDistanceUnits.Meter ?
                roi1.Distance * 39370.07874015748 : roi1.Distance * 12000;
            double distanceLine2 = roi2.DistanceUnit == enDistanceUnits.Meter ?
                roi2.Distance * 39370.07874015748 : roi2.Distance * 12000;
            // pixelSizeUM grows with the line's distance: distance times PixelSize/1000, divided
            // by FocalLength. Example: distance 1000, PixelSize 5 and FocalLength 50 give 1000 ×
            // 0.005 / 50 = 0.1.
            double pixelSizeUM1 = distanceLine1 * (pltMgr.PixelSize / 1000.0) / pltMgr.FocalLength;
            double pixelSizeUM2 = distanceLine2 * (pltMgr.PixelSize / 1000.0) / pltMgr.FocalLength;
            // The anchor offset is taken as an absolute value, so the constant term below does not
            // depend on which ROI comes first.
            double pixelCenterOffset;
            if (dir == enDirection.X)
                pixelCenterOffset = Math.Abs(roi1.CalculationContainer.StdAnchorX- roi2.CalculationContainer.StdAnchorX);
            else if (dir == enDirection.Y)
                pixelCenterOffset = Math.Abs(roi1.CalculationContainer.StdAnchorY - roi2.CalculationContainer.StdAnchorY);
            else if (dir == enDirection.Z)
                pixelCenterOffset = Math.Abs(roi1.CalculationContainer.StdAnchorZ - roi2.CalculationContainer.StdAnchorZ);
            else
                return false;

            // The same pixel offset is turned into a length on each line using that line's own
            // pixel size.
            double absoluteDistance1 = pixelSizeUM1 * pixelCenterOffset;
            double absoluteDistance2 = pixelSizeUM2 * pixelCenterOffset;

            // The two lines are modelled as points placed half an offset on either side of zero,
            // at heights equal to their scaled distances; the term is the straight-line distance
            // between those points.
            double x1 = -absoluteDistance1 / 2;
            double y1 = distanceLine1;
            double x2 = absoluteDistance2 / 2;
            double y2 = distanceLine2;
            
            // Expanded, this is sqrt(((a1 + a2)/2)^2 + (D2 - D1)^2). Example: equal distances of
            // 1000, a pixel size of 0.1 and an anchor offset of 20 give a1 = a2 = 2, points (-1,
            // 1000) and (1, 1000), and a term of 2.
            float diffYComponent = (float)Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));

            float[] temp = new float[d1.Length];
            err = new bool[d1.Length];

            // The geometric term is one constant added to every sample's waveform difference d1 -
            // d2, so only the waveform part depends on ROI order.
            for (int ni = 0; ni < d1.Length; ni++) {
                temp[ni] = diffYComponent + d1[ni] - d2[ni];
                err[ni] = err1[ni] || err2[ni];
            }
            // The name joins the 'dif_ads' prefix with the direction letter, and roi1's container
            // does the scaling.
            diff = roi1.CalculationContainer.ScaleWfrmForDisplay(temp, 0, temp.Length, "dif_ads" + DirectionString(dir), null, System.Drawing.Color.Empty);

            return true;
        }

        /// <summary>
        /// Transient variant: it uses per-sample pixel positions instead of fixed anchors, so the
        /// geometric term is recomputed at every overlap index; only X and Y are handled.
        /// </summary>
        private static bool DifferenceAbsoluteDirectionTransient(IPlotManager pltMgr, Roi roi1, Roi roi2, enDirection dir, out ScaledDataSetF diff, out bool[] err, out int tOffset) {
            diff = null;
            err = null;
            tOffset = 0;
            if (roi2.CalculationMode != enROICalculationMode.Transient ||
                roi1.CalculationMode != enROICalculationMode.Transient)
                return false;

            float[] d1 = null, d2 = null;

            // TransPixX and TransPixY supply the per-sample pixel positions of each ROI along the
            // transient path.
            if (dir == enDirection.X) {
                d1 = roi1.CalculationContainer.TransPixX;
                d2 = roi2.CalculationContainer.TransPixX;
            } else if (dir == enDirection.Y) {
                d1 = roi1.CalculationContainer.TransPixY;
                d2 = roi2.CalculationContainer.TransPixY;
            } else
                return false;
            
            if (d1 == null || d2 == null)
                return false;

            // Both ROIs must use the same distance unit; a mismatch returns false before any
            // geometry is done.
            if (roi1.DistanceUnit != roi2.DistanceUnit)
                return false;

            double distanceLine1 = roi1.DistanceUnit == enDistanceUnits.Meter ?
                roi1.Distance * 39370.07874015748 : roi1.Distance * 12000;
            double distanceLine2 = roi2.DistanceUnit == enDistanceUnits.Meter ?
                roi2.Distance * 39370.07874015748 : roi2.Distance * 12000;
            double pixelSizeUM1 = distanceLine1 * (pltMgr.PixelSize / 1000.0) / pltMgr.FocalLength;
            double pixelSizeUM2 = distanceLine2 * (pltMgr.PixelSize / 1000.0) / pltMgr.FocalLength;

            // The overlap window, its minimum size and tOffset follow the same rule as in the
            // other Transient workers.
            TransPathSegment seg1 = roi1.CalculationContainer.TransPathActiveSegment;
            int r1 = seg1.PathStartIdx;
            int r2 = seg1.PathEndIdx;
            TransPathSegment seg2 = roi2.CalculationContainer.TransPathActiveSegment;
            int r3 = seg2.PathStartIdx;
            int r4 = seg2.PathEndIdx;
            int overlapStart = Math.Max(r1, r3);
            int overlapEnd = Math.Min(r2, r4);

            if ((overlapEnd - overlapStart) < 5)
                return false;
            tOffset = overlapStart;
            int offset1 = overlapStart - r1;
            int offset2 = overlapStart - r3;
            
            bool[] err1 = roi1.CalculationContainer.Errors;
            bool[] err2 = roi2.CalculationContainer.Errors;

            float[] temp = new float[overlapEnd - overlapStart + 1];
            err = new bool[overlapEnd - overlapStart + 1];
            for (int ni = 0; ni < temp.Length; ni++) {
                // Here the output sample is only the geometric distance for that sample's pixel
                // offset; no waveform difference is added, unlike the Standard absolute path.
                double pixelCenterOffset = Math.Abs(d2[ni + overlapStart] - d1[ni + overlapStart]);
                double absoluteDistance1 = pixelSizeUM1 * pixelCenterOffset;
                double absoluteDistance2 = pixelSizeUM2 * pixelCenterOffset;
                double x1 = -absoluteDistance1 / 2;
                double y1 = distanceLine1;
                double x2 = absoluteDistance2 / 2;
                double y2 = distanceLine2;
                temp[ni] = (float)Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
                err[ni] = err1[ni + offset1] || err2[ni + offset2];
            }

            diff = roi1.CalculationContainer.ScaleWfrmForDisplay(temp, 0, temp.Length, "dif_adt" + DirectionString(dir), null, System.Drawing.Color.Empty);
            return true;
        }

        /// <summary>
        /// Calculates the change in absolute vector change between two lines. Z axis is not evaluated for Transients.
        /// </summary>
        public static bool DifferenceAbsoluteVector(IPlotManager pltMgr, Roi roi1, Roi roi2, enDirectionCombination axisOrient, out ScaledDataSetF diff, out bool[] err, out int tOffset) {
            diff = null;
            err = null;
            tOffset = 0;
            if (roi1 == null || roi1.CalculationContainer == null || roi2 == null || roi2.CalculationContainer == null)
                return false;

            if ((roi1.CalculationMode == enROICalculationMode.Transient &&
                roi2.CalculationMode != enROICalculationMode.Transient) ||
                (roi1.CalculationMode != enROICalculationMode.Transient &&
                 roi2.CalculationMode == enROICalculationMode.Transient))
                return false;

            if (roi1.CalculationMode == enROICalculationMode.Transient)
                return DifferenceAbsoluteVectorTransient(pltMgr, roi1, roi2, out diff, out err, out tOffset);
            return DifferenceAbsoluteVectorStandard(pltMgr, roi1, roi2, axisOrient, out diff, out err);
        }

        /// <summary>
        /// Builds two constant geometric terms, one for each axis of the chosen plane, adds each
        /// term to that axis's waveform difference, and returns the vector length per sample.
        /// </summary>
        private static bool DifferenceAbsoluteVectorStandard(IPlotManager pltMgr, Roi roi1, Roi roi2, enDirectionCombination axisOrient, out ScaledDataSetF diff, out bool[] err) {
            diff = null;
            err = null;

            if (roi1.CalculationMode == enROICalculationMode.Transient ||
              roi2.CalculationMode == enROICalculationMode.Transient)
                return false;

            float[] d1x = null, d1y = null, d2x = null, d2y = null;
            double offsetX, offsetY;

            // As in the relative vector worker, the plane's first axis feeds the x variables and
            // its second the y variables, and unknown values fall back to XY. Each case also takes
            // the absolute anchor offset on both axes.
            switch (axisOrient) {
                case enDirectionCombination.XY:
                    d1x = roi1.CalculationContainer.WfrmX;
                    d1y = roi1.CalculationContainer.WfrmY;
                    d2x = roi2.CalculationContainer.WfrmX;
                    d2y = roi2.CalculationContainer.WfrmY;
                    offsetX = Math.Abs(roi1.CalculationContainer.StdAnchorX - roi2.CalculationContainer.StdAnchorX);
                    offsetY = Math.Abs(roi1.CalculationContainer.StdAnchorY - roi2.CalculationContainer.StdAnchorY);
                    break;
                case enDirectionCombination.XZ:
                    d1x = roi1.CalculationContainer.WfrmX;
                    d1y = roi1.CalculationContainer.WfrmZ;
                    d2x = roi2.CalculationContainer.WfrmX;
                    d2y = roi2.CalculationContainer.WfrmZ;
                    offsetX = Math.Abs(roi1.CalculationContainer.StdAnchorX - roi2.CalculationContainer.StdAnchorX);
                    offsetY = Math.Abs(roi1.CalculationContainer.StdAnchorZ - roi2.CalculationContainer.StdAnchorZ);
                    break;
                case enDirectionCombination.YZ:
                    d1x = roi1.CalculationContainer.WfrmY;
                    d1y = roi1.CalculationContainer.WfrmZ;
                    d2x = roi2.CalculationContainer.WfrmY;
                    d2y = roi2.CalculationContainer.WfrmZ;
                    offsetX = Math.Abs(roi1.CalculationContainer.StdAnchorY - roi2.CalculationContainer.StdAnchorY);
                    offsetY = Math.Abs(roi1.CalculationContainer.StdAnchorZ - roi2.CalculationContainer.StdAnchorZ);
                    break;
                default:
                    d1x = roi1.CalculationContainer.WfrmX;
                    d1y = roi1.CalculationContainer.WfrmY;
                    d2x = roi2.CalculationContainer.WfrmX;
                    d2y = roi2.CalculationContainer.WfrmY;
                    offsetX = Math.Abs(roi1.CalculationContainer.StdAnchorX - roi2.CalculationContainer.StdAnchorX);
                    offsetY = Math.Abs(roi1.CalculationContainer.StdAnchorY - roi2.CalculationContainer.StdAnchorY);
                    break;
            }

            // All four raw waveforms must be present and of equal length so one index addresses
            // the same sample in each.
            if (d1x == null || d1y == null || d2x == null || d2y == null ||
                d1x.Length != d1y.Length || d1x.Length != d2x.Length
                || d1x.Length != d2y.Length)
                return false;
            bool[] err1 = roi1.CalculationContainer.Errors;
            bool[] err2 = roi2.CalculationContainer.Errors;

            // The distance units must match before the distance-based geometry is computed.
            if (roi1.DistanceUnit != roi2.DistanceUnit)
                return false;

            double distanceLine1 = roi1.DistanceUnit == enDistanceUnits.Meter ?
                roi1.Distance * 39370.07874015748 : roi1.Distance * 12000;
            double distanceLine2 = roi2.DistanceUnit == enDistanceUnits.Meter ?
                roi2.Distance * 39370.07874015748 : roi2.Distance * 12000;
            double pixelSizeUM1 = distanceLine1 * (pltMgr.PixelSize / 1000.0) / pltMgr.FocalLength;
            double pixelSizeUM2 = distanceLine2 * (pltMgr.PixelSize / 1000.0) / pltMgr.FocalLength;

            // Each axis offset is turned into a length on both lines using that line's pixel size.
            double pixelOffsetXInUM1 = pixelSizeUM1* offsetX;
            double pixelOffsetXInUM2 = pixelSizeUM2 * offsetX;
            double pixelOffsetYInUM1 = pixelSizeUM1 * offsetY;
            double pixelOffsetYInUM2 = pixelSizeUM2 * offsetY;
            
            double x1 = -pixelOffsetXInUM1 / 2;
            double y1 = distanceLine1;
            double x2 = pixelOffsetXInUM2 / 2;
            double y2 = distanceLine2;
            // diffXComponent is the point-to-point distance for the first axis's offset;
            // diffYComponent below repeats the same construction for the second axis.
            float diffXComponent = (float)Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
            double x3 = -pixelOffsetYInUM1 / 2;
            double y3 = distanceLine1;
            double x4 = pixelOffsetYInUM2 / 2;
            double y4 = distanceLine2;
            float diffYComponent = (float)Math.Sqrt((x4 - x3) * (x4 - x3) + (y4 - y3) * (y4 - y3));
            
            float[] temp = new float[d1x.Length];
            err = new bool[d1x.Length];
            // Each axis's constant term is added to its waveform difference, and the two are then
            // combined with Pythagoras. Example: terms 2 and 0 with differences 1 and 0 give
            // deltas 3 and 0, so the result is 3.
            for (int ni = 0; ni < d1x.Length; ni++) {
                float deltaX = diffXComponent + d1x[ni] - d2x[ni];
                float deltaY = diffYComponent + d1y[ni] - d2y[ni];
                temp[ni] = (float)Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
                err[ni] = err1[ni] || err2[ni];
            }
            // The result name has no direction letter, and roi1's container does the scaling.
            diff = roi1.CalculationContainer.ScaleWfrmForDisplay(temp, 0, temp.Length, "dif_avs", null, System.Drawing.Color.Empty);
            return true;
        }

        /// <summary>
        /// Transient absolute vector: per-sample X and Y pixel offsets each yield a geometric term,
        /// and the output is their combined length. Waveform values are not used, and the plane is
        /// always X/Y.
        /// </summary>
        private static bool DifferenceAbsoluteVectorTransient(IPlotManager pltMgr, Roi roi1, Roi roi2, out ScaledDataSetF diff, out bool[] err, out int tOffset) {
            diff = null;
            err = null;
            tOffset = 0;
            if (roi2.CalculationMode != enROICalculationMode.Transient ||
                roi1.CalculationMode != enROICalculationMode.Transient)
                return false;
            float[] d1Xd = roi1.CalculationContainer.TransPixX;
            float[] d1Yd = roi1.CalculationContainer.TransPixY;
            float[] d2Xd = roi2.CalculationContainer.TransPixX;
            float[] d2Yd = roi2.CalculationContainer.TransPixY;

            // All four pixel-position arrays must exist, otherwise false.
            if (d1Xd == null || d1Yd == null || d2Xd == null || d2Yd == null)
                return false;
            
            // Mismatched distance units return false, as in the other absolute workers.
            if (roi1.DistanceUnit != roi2.DistanceUnit)
                return false;

            double distanceLine1 = roi1.DistanceUnit == enDistanceUnits.Meter ?
                roi1.Distance * 39370.07874015748 : roi1.Distance * 12000;
            double distanceLine2 = roi2.DistanceUnit == enDistanceUnits.Meter ?
                roi2.Distance * 39370.07874015748 : roi2.Distance * 12000;

            double pixelSizeUM1 = distanceLine1 * (pltMgr.PixelSize / 1000.0) / pltMgr.FocalLength;
            double pixelSizeUM2 = distanceLine2 * (pltMgr.PixelSize / 1000.0) / pltMgr.FocalLength;
            
            TransPathSegment seg1 = roi1.CalculationContainer.TransPathActiveSegment;
            int r1 = seg1.PathStartIdx;
            int r2 = seg1.PathEndIdx;
            TransPathSegment seg2 = roi2.CalculationContainer.TransPathActiveSegment;
            int r3 = seg2.PathStartIdx;
            int r4 = seg2.PathEndIdx;
            int overlapStart = Math.Max(r1, r3);
            int overlapEnd = Math.Min(r2, r4);

            // The overlap window, its minimum size and tOffset follow the same rule as in the
            // other Transient workers.
            if ((overlapEnd - overlapStart) < 5)
                return false;
            tOffset = overlapStart;
            int offset1 = overlapStart - r1;
            int offset2 = overlapStart - r3;
            
            bool[] err1 = roi1.CalculationContainer.Errors;
            bool[] err2 = roi2.CalculationContainer.Errors;

            float[] temp = new float[overlapEnd - overlapStart + 1];
            err = new bool[overlapEnd - overlapStart + 1];

            for (int ni = 0; ni < temp.Length; ni++) {
                // Absolute offsets make each term independent of which ROI comes first.
                float offsetX = Math.Abs(d1Xd[ni + overlapStart] - d2Xd[ni + overlapStart]);
                float offsetY = Math.Abs(d1Yd[ni + overlapStart] - d2Yd[ni + overlapStart]);
                double pixelOffsetXInUM1 = pixelSizeUM1 * offsetX;
                double pixelOffsetXInUM2 = pixelSizeUM2 * offsetX;
                double pixelOffsetYInUM1 = pixelSizeUM1 * offsetY;
                double pixelOffsetYInUM2 = pixelSizeUM2 * offsetY;

                double x1 = -pixelOffsetXInUM1 / 2;
                double y1 = distanceLine1;
                double x2 = pixelOffsetXInUM2 / 2;
                double y2 = distanceLine2;
                // Same two-point construction as the Standard path, but built from this sample's X
                // offset; the Y term below uses this sample's Y offset.
                double diffXComponent = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
                double x3 = -pixelOffsetYInUM1 / 2;
                double y3 = distanceLine1;
                double x4 = pixelOffsetYInUM2 / 2;
                double y4 = distanceLine2;
                double diffYComponent = Math.Sqrt((x4 - x3) * (x4 - x3) + (y4 - y3) * (y4 - y3));


                // The two per-axis terms combine as a vector length. Example: terms of 3 and 4
                // give 5.
                temp[ni] = (float)Math.Sqrt(diffXComponent * diffXComponent + diffYComponent * diffYComponent);
                err[ni] = err1[ni + offset1] || err2[ni + offset2];
            }
            
            // The result is named 'dif_avt' and scaled by roi1's container.
            diff = roi1.CalculationContainer.ScaleWfrmForDisplay(temp, 0, temp.Length, "dif_avt", null, System.Drawing.Color.Empty);
            return true;
        }


        /// <summary>
        /// Maps a direction to the letter that is appended to result names.
        /// </summary>
        public static string DirectionString(enDirection dir) {
            switch (dir) {
                case enDirection.X:
                    return "X";
                case enDirection.Y:
                    return "Y";
            }
            // Z and any other value give an empty string, so a Z result from a Standard worker is
            // named by its prefix alone.
            return string.Empty;
        }
    }
}
