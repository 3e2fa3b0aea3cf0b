using LorraRex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using QUAVIREX.Common;

namespace QUAVIREX.Calculations
{
    /// <summary>
    /// Class to assist in detection of peaks and valleys in spectrum data
    /// </summary>
    public class Peaks
    {
       #region DLLImports
       /// <summary>
       /// Native quantile routine: each of probLen probabilities in pProb gets one value written to
       /// pQuantiles, so pQuantiles must hold probLen floats.
       /// </summary>
       [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
       public static extern unsafe void fQuantile(
           float* pData, int dataLen, float* pProb, int probLen, float* pQuantiles);
        #endregion                                                                                    
 
        #region Methods
        /// <summary>
        /// Create list of peaks using first derivative method
        /// </summary>
        /// <param name="nNumToFind">Number of Peaks to find to return. If zero then return all peaks found</param>
        /// <param name="fData">(Input) Float array with data</param>
        /// <param name="nStart">Index to start within the array</param>
        /// <param name="nLength">Length to include starting script. If 0 then all remaining data is included</param>
        /// <param name="fDelta">Value of x being array index (ie delta or resolution)</param>
        /// <param name="fFirstValue">Value of data points (float or double x)</param>
        /// <param name="wt">Window type applied to the data</param>
        /// <param name="eOrder">Sort order of the returned list</param>
        /// <returns>2d Float array with magnitude (ie peak height, valley depth) and location (Hz)</returns>
        public static float[,] PeakListForHarmonicFamily(ref int nNumToFind, float[] fData, 
            int nStart, int nLength, float fDelta, float fFirstValue, 
            QUAVIREX.Common.enWindowType wt, enSortOrder eOrder)
        {
            // Same search as PeakList with the harmonic-family edge and plateau rules switched on.
            return PeakList(ref nNumToFind, fData, nStart, nLength, fDelta, fFirstValue, wt, eOrder, true);
        }

        /// <summary>
        /// Create list of peaks using first derivative method
        /// </summary>
        /// <param name="nNumToFind">Number of Peaks to find to return. If zero then return all peaks found</param>
        /// <param name="fData">(Input) Float array with data</param>
        /// <param name="nStart">Index to start within the array</param>
        /// <param name="nLength">Length to include starting script. If 0 then all remaining data is included</param>
        /// <param name="fDelta">Value of x being array index (ie delta or resolution)</param>
        /// <param name="fFirstValue">Value of data points (float or double x)</param>
        /// <param name="wt">Window type applied to the data</param>
        /// <param name="eOrder">Sort order of the returned list</param>
        /// <returns>2d Float array with magnitude (ie peak height, valley depth) and location (Hz)</returns>
        public static unsafe float[,] PeakList(ref int nNumToFind, float[] fData, int nStart, 
            int nLength, float fDelta, float fFirstValue, QUAVIREX.Common.enWindowType wt, 
            enSortOrder eOrder, bool bForHarmonicFamily = false, float iqr = 0f)
        {
            // Zero means no magnitude threshold; it only becomes positive when iqr > 0 and the
            // upper quartile plus iqr times the spread is above zero.
            float thresh = 0;
            if (fData == null) throw new ArgumentNullException();
            // Zero start and zero length mean the whole array; a length running past the end is
            // cut back to the array's end.
            nLength = AdjustLength(fData, nStart, nLength);
            if (fData.Length < 3 || nStart > fData.Length - 2 || nLength < 3)
                return null;
            if (fDelta <= 0) throw new ArgumentException();
            if (nNumToFind < 0) nNumToFind = 0;

            if (iqr > 0)
            {
                float[] q = { 0.25f, 0.50f, 0.75f };
                float[] quantile = new float[3];
                fixed (float* pData = fData, pProb = q, pQuantiles = quantile)
                {
                    // The quartiles are taken over all of fData.
                    fQuantile(pData, fData.Length, pProb, q.Length, pQuantiles);
                }
                // Outlier-style threshold: Q3 + iqr*(Q3 - Q1). With Q1 = 2, Q3 = 6 and iqr = 1.5
                // it is 6 + 1.5*4 = 12.
                thresh = quantile[2] + iqr * (quantile[2] - quantile[0]);
            }

            float[] fMags = new float[nLength];
            float[] fFreqs = new float[nLength];
            // PeakLocate gets a full copy, so neighbours outside the nStart..nLength window are
            // still readable at the window edges.
            float[] partOfSpec = new float[fData.Length];
            float fPeakFitX, fPeakFitY, fPrevPeak = 0f;
            int cFound = 0;
            fData.CopyTo(partOfSpec, 0);
            // One hop to a neighbouring bin is allowed per call, so a start on a slope moves onto
            // the adjacent maximum.
            int nNumToCheck = 1;
            for (int nAt = nStart; nAt < nStart + nLength - 1; nAt++)
            {
                int nNumToTest = nAt;
                // Neighbouring starts on the same slope fit to the same peak; comparing with the
                // previous fit X stops that peak being stored twice in a row.
                if (PeakLocate(ref nNumToTest, nNumToCheck, partOfSpec, wt, fDelta, fFirstValue,
                    out fPeakFitX, out fPeakFitY, bForHarmonicFamily) && fPeakFitX != fPrevPeak)
                {
                    //Multiple checks on first value and last value that should only apply to Harmonic Family
                    if (bForHarmonicFamily)
                    {
                        // A peak fitted from the first bin that lies left of the window is outside
                        // the requested range and is dropped.
                        if (nAt < nStart + 1 && fPeakFitX < fDelta * nStart + fFirstValue)
                            continue;

                        // Likewise, a peak fitted from the last bins that lies right of the
                        // window's end frequency is dropped.
                        if (nAt > nStart + nLength - 2 && fPeakFitX > fDelta * (nStart + nLength) + fFirstValue)
                            continue;
                    }
                    else
                    {
                        if ((nAt < nStart + 1 && fPeakFitX < fDelta * nStart + fFirstValue) ||
                            (nAt > nStart + nLength - 2 && fPeakFitX > fDelta * (nStart + nLength) + fFirstValue))
                            continue;
                    }

                    if (thresh > 0 && fPeakFitY < thresh)
                        continue;

                    fMags[cFound] = fPeakFitY;
                    fFreqs[cFound++] = fPeakFitX;
                }
                // Updated even when the candidate was rejected, so the next duplicate is compared
                // with this fit.
                fPrevPeak = fPeakFitX;
            }
            if (cFound == 0) return null;
            // When fewer peaks are found than asked for, the ref argument is lowered to the number
            // actually returned.
            if (nNumToFind == 0 || cFound < nNumToFind) nNumToFind = cFound;
            float[,] fList = new float[nNumToFind, 2];

            if (bForHarmonicFamily) //Harmonic Family currently requires peaks to be sorted in a special way
            {
                // Indices are sorted by magnitude ascending, with equal magnitudes broken by
                // ascending frequency.
                var compPeaks = new ComparePeaks(fMags, fFreqs, false);
                var idxArry = new int[fMags.Length];
                for (int i = 0; i < idxArry.Length; i++)
                    idxArry[i] = i;

                // Only the first cFound indices are sorted; the rest stay in place and carry the
                // unused zero slots through.
                Array.Sort(idxArry, 0, cFound, compPeaks);
                var fMagsTmp = new float[fMags.Length];
                var fFreqsTmp = new float[fFreqs.Length];
                for (int i = 0; i < fMagsTmp.Length; i++)
                {
                    fMagsTmp[i] = fMags[idxArry[i]];
                    fFreqsTmp[i] = fFreqs[idxArry[i]];
                }
                fMagsTmp.CopyTo(fMags, 0);
                fFreqsTmp.CopyTo(fFreqs, 0);
            }
            else
                Array.Sort(fMags, fFreqs, 0, cFound);

            if (eOrder == enSortOrder.ByMagnitudeHighToLow)
            {
                // Reads down from the top of the sorted range, giving the nNumToFind largest,
                // largest first.
                for (int i = 0; i < nNumToFind; i++)
                {
                    fList[i, 0] = fMags[cFound - 1 - i];
                    fList[i, 1] = fFreqs[cFound - 1 - i];
                }
            }
            else if (eOrder == enSortOrder.ByMagnitudeLowToHigh)
            {
                for (int i = 0; i < nNumToFind; i++)
                {
                    // Takes the top nNumToFind entries in ascending order, so the result is the
                    // strongest peaks listed weakest first.
                    fList[i, 0] = fMags[cFound + i - nNumToFind];
                    fList[i, 1] = fFreqs[cFound + i - nNumToFind];
                }
            }
            else if (eOrder == enSortOrder.ByFrequencyLowToHigh)
            {
                // Only the strongest nNumToFind entries are re-sorted by frequency, so the result
                // is the top peaks ordered by frequency.
                Array.Sort(fFreqs, fMags, cFound - nNumToFind, nNumToFind);
                for (int i = 0; i < nNumToFind; i++)
                {
                    fList[i, 0] = fMags[cFound + i - nNumToFind];
                    fList[i, 1] = fFreqs[cFound + i - nNumToFind];
                }
            }
            else if (eOrder == enSortOrder.ByFrequencyHighToLow)
            {
                // Same frequency re-sort of the strongest entries, then read from the top to give
                // high to low.
                Array.Sort(fFreqs, fMags, cFound - nNumToFind, nNumToFind);
                for (int i = 0; i < nNumToFind; i++)
                {
                    fList[i, 0] = fMags[cFound - 1 - i];
                    fList[i, 1] = fFreqs[cFound - 1 - i];
                }
            }

            fMags = null;
            fFreqs = null;
            return fList;
        }

        /// <summary>
        /// Function to determine center 'first values' of a peak.  Works with VSA Models.
        /// </summary>
        /// <param name="nLine">Starting point. Will be changed to updated value if readjusted</param>
        /// <param name="nNumToCheck">Number of points to either side to check</param>
        /// <param name="fSpec">Data array</param>
        /// <param name="eWindow">window, can affect 'bin' selected</param>
        /// <param name="fDeltaF">Delta or resolution, used with first value math</param>
        /// <param name="fFmin">First value</param>
        /// <param name="fPeakFitX">First value of center of peak found</param>
        /// <param name="fPeakFitY">Magnitude of data value</param>
        /// <returns>true if successful, otherwise false</returns>
        public static bool PeakLocate(ref int nLine, int nNumToCheck, float[] fSpec,
            QUAVIREX.Common.enWindowType eWindow, float fDeltaF, float fFmin, out float fPeakFitX, out float fPeakFitY, bool bForHarmonicFamily)
        {
            bool bRet = false;
            // Edge bins have no neighbour on one side, so they keep only their own value and the
            // method reports no fit.
            int nMaxLine = fSpec.Length;
            int nLeftOfCenter = nLine;
            if (nLeftOfCenter > fSpec.Length - 1) nLeftOfCenter = fSpec.Length - 1;
            if (nLeftOfCenter < 0) nLeftOfCenter = 0;
            float[] data = new float[3];
            //data array is supposed to be 3 items; data[1] should be center and should have largest value
            //but edges need new implementation because code below forces data[1] to be center,
            //even when there are less than 3 values in data array
            if (nLeftOfCenter == 0 || nLeftOfCenter == fSpec.Length - 1)
            {
                data = GetPartOfSpecArray(fSpec, fDeltaF, fFmin, nLeftOfCenter, 1);
                fPeakFitY = data[0];
                fPeakFitX = fDeltaF * nLeftOfCenter + fFmin;
            }
            else
            {
                data = GetPartOfSpecArray(fSpec, fDeltaF, fFmin, nLeftOfCenter - 1, 3);
                fPeakFitY = data[1];
                fPeakFitX = fDeltaF * nLeftOfCenter + (float)fFmin;
            }
            // Index zero, or a start clamped down from past the end, has no left neighbour, so no
            // fit is attempted.
            if (nLeftOfCenter < 1 || nLeftOfCenter >= nMaxLine) return bRet;
            double data1, data2, data3, data1x, data2x, data3x, ratio;
            while (true)
            {
                if (nLeftOfCenter + 1 >= fSpec.Length || nLeftOfCenter - 1 < 0)
                    return bRet;
                // After a hop the three values around the new centre are fetched again; on the
                // first pass the earlier fetch is reused.
                if (nLeftOfCenter != nLine)
                    data = GetPartOfSpecArray(fSpec, fDeltaF, fFmin, nLeftOfCenter - 1, 3);
                fPeakFitY = data[1];
                fPeakFitX = fDeltaF * nLeftOfCenter + (float)fFmin;

                data1 = data[0];
                data2 = data[1];
                data3 = data[2];
                data1x = data1;
                data2x = data2;
                data3x = data3;
                // Nothing to process where the bin and its right neighbour are zero. A line with
                // zero neighbours, as a motion that repeats exactly within the waveform gives, is a
                // peak: dividing by its zero neighbour below gives no table fit, so it stays on its bin.
                if (data3x == 0 && data2x == 0) return bRet;
                // A flat run of three is taken as a peak; in harmonic mode the bins two out on
                // each side must also be lower.
                if (data1x == data2x && data3x == data2x)
                {
                    if (bForHarmonicFamily)
                    {
                        if (nLeftOfCenter > 1 && nLeftOfCenter < fSpec.Length - 2 && fSpec[nLeftOfCenter - 2] < data2x && fSpec[nLeftOfCenter + 2] < data2x)
                            return true;
                    }
                    else
                        return true;  //If all 3 numbers are the same we have peak so stop here
                }
                // A valley or flat-bottom point: with no hop left it fails, otherwise the lower
                // side is levelled so the walk goes uphill towards the larger neighbour.
                if (data1x >= data2x && data3x >= data2x)
                {
                    if (nNumToCheck == 0) return bRet;
                    if (data1x > data3x)
                        data3x = data2x;
                    else
                        data1x = data2x;
                }
                else
                    if (Math.Abs(1.0 - data1x / data3x) <= .0001) goto LoadPeakData;
                if (data1x > data2x)
                {
                    if (nNumToCheck == 0) return bRet;
                    // The single allowed hop is used up; a second uphill step makes the call fail.
                    nNumToCheck = 0;
                    nLeftOfCenter--;
                }
                else
                {
                    if (data3x > data2x)
                    {
                        if (nNumToCheck == 0) return bRet;
                        nNumToCheck = 0;
                        nLeftOfCenter++;
                    }
                    else
                        break; // found a peak
                }
            }
            if (nLine != nLeftOfCenter)
            {
                nLine = nLeftOfCenter;
                bRet = true;
            }

            if (bForHarmonicFamily)
            {
                // In harmonic mode a plateau on either side is not counted as a distinct peak.
                if (data2 == data1 && nLeftOfCenter >= 2 && fSpec[nLeftOfCenter - 2] >= data2)
                    return false;

                if (data2 == data3)
                    return false;
            }
            //Fit peak
            if (data3x > data1x)
                bRet = pkfit(data2x / data3x, ref fPeakFitX, ref fPeakFitY, (fDeltaF), eWindow);
            else
                bRet = pkfit(data2x / data1x, ref fPeakFitX, ref fPeakFitY, -(fDeltaF), eWindow);

            if (bRet) return bRet;
            if (bForHarmonicFamily && !bRet)
                return true;

            // Used when the ratio is beyond the table: the offset comes from the three-point
            // parabola through the samples.
            ratio = (data3 - 4.0 * data2 + 3.0 * data1) / (data3 - 2.0 * data2 + data1);
            fPeakFitX -= fDeltaF * (float)(1 - 0.5 * (ratio));

        // Height as the root-sum-square of the three bins, taking in energy spread into the
        // neighbours.
        LoadPeakData:
            fPeakFitY = data[0] * data[0];
            fPeakFitY += data[1] * data[1];
            fPeakFitY += data[2] * data[2];
            fPeakFitY = (float)Math.Sqrt(fPeakFitY);
            if (eWindow == enWindowType.Hann)
                fPeakFitY *= (float)0.8165;
            if (!bForHarmonicFamily && fPeakFitY < data[1])
                fPeakFitY = data[1];
            bRet = true;
            return bRet;
        }
        /// <summary>
        /// Table look-up correction for window leakage: dRatio, between 1 and the last table entry,
        /// is interpolated linearly to scale the peak height and shift the frequency by up to half
        /// a bin. Returns false when the ratio lies above the table.
        /// </summary>
        private static bool pkfit(double dRatio, ref float fFreq, ref float fPeak, float fDeltaF,enWindowType eWindow)
        {
            double[][] dRatios = new double[2][];
            double[][] dAmps = new double[2][];
            double[] temp = { 
                             1, 1.222, 1.501, 1.857, 2.333, 3.000, 4.000, 5.666, 9.000, 19.000
							 ,1.24e+006
                         };
            dRatios[0] = temp;
            temp = new double[] { 
                                  1, 1.069, 1.143, 1.222, 1.308, 1.400, 1.500, 1.609, 1.727, 1.857
                                  , 2.000
                              };
            dRatios[1] = temp;
            temp = new double[] { 
                                  1.571, 1.431, 1.321, 1.234, 1.165, 1.111, 1.067, 1.038, 1.017, 1.004 
                                  , 1.000
                              };
            dAmps[0] = temp;
            temp = new double[] { 
                                  1.178, 1.141, 1.110, 1.083, 1.060, 1.041, 1.026, 1.015, 1.006, 1.002
                                  , 1.000
                              };
            dAmps[1] = temp;
            temp = null;
            int j = 1;
            double ratio, dTemp;
            int pkdex = 0;
            // Row 0 is used for every window other than Hann.
            if (eWindow == enWindowType.Hann)
                pkdex = 1;

            while (j < 11)
            {
                if (dRatio <= dRatios[pkdex][j])
                {
                    ratio = (dRatio - dRatios[pkdex][j - 1]) / (dRatios[pkdex][j] - dRatios[pkdex][j - 1]);
                    dTemp = dAmps[pkdex][j - 1] - ratio * (dAmps[pkdex][j - 1] - dAmps[pkdex][j]);
                    fPeak = (float)(dTemp * fPeak);
                    // The shift is (11 - j - t)*0.05 bins for fraction t: at j = 10, t = 0 it is
                    // 0.05 bin, and at j = 1, t = 0 it is 0.5 bin.
                    dTemp = (11 - j - ratio) * .05;
                    fFreq += (float)(fDeltaF * dTemp);
                    return true;
                }
                j++;
            }
            return false;
        }

        /// <summary>
        /// Removes peaks from a spectrum by interpolating linearly across each peak.
        /// This really doesn't find anything, it is just part of the spectrum processing
        /// </summary>
        /// <param name="fSpec">Input array</param>
        /// <param name="nIndices">Array of peak indices to remove</param>
        /// <returns>Array with peaks removed</returns>
        /// <example>
        /// <code>
        /// //This example finds the three biggest peaks and remove them. 
        /// int nNumToFind = 3;
        /// float[,] fResult = Peaks.PeakList(ref nNumToFind,  data, 0,0,delta, first, enWindowType.Hann, Peaks.enSortOrder.ByMagnitudeHighToLow);
        /// int[] nDataIndices = new int[nNumToFind]; //Use first output as input after it is adjusted to number found
        /// for (int i = 0; i &lt; nNumToFind; i++) nDataIndices[i] = (int)((fResult[i,1]-first)/delta);
        /// float[] dataWithoutPeaks = Peaks.RemovePeaks(data, nDataIndices);
        /// </code>
        /// </example>
        public static float[] RemovePeaks(float[] fSpec, int[] nIndices)
        {
            if (fSpec == null || nIndices == null)
                throw new ArgumentNullException();
            float[] fRet = new float[fSpec.Length];
            fSpec.CopyTo(fRet, 0);
            if (nIndices.Length == 0) return fRet;

            for (int i = 0; i < nIndices.Length; i++)
            {
                int nAt = nIndices[i];
                // The first and last bins have no two sides to walk, so they are skipped.
                if (nAt <= 0 || nAt >= fSpec.Length - 1) continue;
                int nStart = nAt - 1;
                // Walks left while values keep falling away from the peak; it stops at the first
                // rise or at index 0.
                for (; nStart > 0; nStart--)
                {
                    if (fSpec[nStart] <= fSpec[nStart + 1]) continue;
                    break; // found one
                }
                // No descent on the left means no peak shape here, so that index is left
                // untouched.
                if (nStart == nAt - 1) continue;
                float fMagStart = fSpec[nStart + 1];
                int nEnd = nAt + 1;
                for (; nEnd < fSpec.Length - 1; nEnd++)
                {
                    if (fSpec[nEnd] > fSpec[nEnd - 1]) break; // found one
                }
                if (nEnd == nAt + 1) continue;
                // Straight line between the foot values at nStart+1 and nEnd-1; the feet
                // themselves keep their values.
                float dDelta = (fSpec[nEnd - 1] - fMagStart) / (nEnd - nStart - 2);
                for (int j = nStart + 1; j < nEnd - 1; j++)
                    fRet[j] = fSpec[nStart + 1] + dDelta * (j - nStart - 1);
            }
            return fRet;
        }

        /// <summary>
        /// Extract portion of vector array for peak detection, prevents manipulation outside bounds
        /// </summary>
        /// <param name="fData">Data array</param>
        /// <param name="fDelta">Value of x being array index (ie delta or resolution)</param>
        /// <param name="fFirst">Value of data points (float or double x)</param>
        /// <param name="nStart">Index of start of the data needed in array</param>
        /// <param name="nLength">Number of data items needed</param>
        /// <returns>Copy of the requested part of the array</returns>
        public static float[] GetPartOfSpecArray(float[] fData, float fDelta, float fFirst, int nStart, int nLength)
        {
            float[] fPreRet;
            if (fData == null) throw new ArgumentNullException();
            nLength = AdjustLength(fData, nStart, nLength);
            // A start at or past the end gives zero or negative length and throws.
            if (nLength < 1) throw new ArgumentException();
            fPreRet = new float[nLength];
            Array.Copy(fData, nStart, fPreRet, 0, nLength);
            return fPreRet;
        }
        /// <summary>
        /// Makes sure start and length do not cause array index crashes.
        /// </summary>
        /// <param name="data">Array of data</param>
        /// <param name="nStart">Start of index</param>
        /// <param name="nLength">Length of index</param>
        /// <returns>Possibly adjusted length so nStart+nLength not greater than array length</returns>
        public static int AdjustLength(System.Object data, int nStart, int nLength)
        {
            if (data == null) return 0; //caller could throw ArgumentNullException
            if (data.GetType().IsArray)
            {
                int len = ((Array)data).Length;
                // Zero start with zero length means the whole array; zero length at a non-zero
                // start stays zero.
                if (nStart == 0 && nLength == 0) nLength = len;  //assume whole array time
                if (((nStart + nLength) > len)) nLength = len - nStart;
                return nLength;
            }
            else
                return 0;  //caller should throw arguement exception
        }
        #endregion
        #region Local Classes
        /// <summary>
        /// Descending float comparer; unboxes, so the elements must be boxed floats.
        /// </summary>
        class CompareReverse : System.Collections.IComparer
        {
            public int Compare(Object x, Object y)
            {
                float yf = (float)y;
                float xf = (float)x;
                int ret = 0;
                if (yf > xf)
                    ret = 1;
                else if (yf < xf)
                    ret = -1;
                return ret;
            }
        }

        class ComparePeaks : System.Collections.IComparer
        {
            float[] m_fMags;
            float[] m_fFreqs;
            bool m_bFreqAscending;
            public ComparePeaks(float[] fMags, float[] fFreqs, bool bFreqAscending)
            {
                m_fFreqs = fFreqs;
                m_fMags = fMags;
                m_bFreqAscending = bFreqAscending;
            }
            /// <summary>
            /// Elements are indices into the magnitude and frequency arrays; magnitude ascending,
            /// ties by frequency in the direction the flag chooses.
            /// </summary>
            public int Compare(Object x, Object y)
            {
                int xi = (int)x;
                int yi = (int)y;
                int ret = m_fMags[xi].CompareTo(m_fMags[yi]);
                if (ret == 0)
                {
                    if (m_bFreqAscending)
                    {
                        ret = m_fFreqs[yi].CompareTo(m_fFreqs[xi]);
                    }
                    else
                        ret = m_fFreqs[xi].CompareTo(m_fFreqs[yi]);

                }
                return ret;
            }
        }
        #endregion
        /// <summary>
        /// Sort order for peak list
        /// </summary>
        public enum enSortOrder
        {
            /// <summary>
            /// Low to high - Use when only interested in top peaks
            /// </summary>
            ByFrequencyLowToHigh,
            /// <summary>
            /// High to low
            /// </summary>
            ByFrequencyHighToLow,
            /// <summary>
            /// Lowest Amplitude to Highest
            /// </summary>
            ByMagnitudeLowToHigh,
            /// <summary>
            /// Biggest to Smallest - will fill return array for bigger results, 
            /// then will add with smaller if necessary to get the requessted number
            /// </summary>
            ByMagnitudeHighToLow
        };
    }
}
