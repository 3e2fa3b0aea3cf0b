/*
 * Finds local maxima in evenly sampled float arrays, where index n maps to fFirst + fDelta * n,
 * and refines each one to a sub-sample position and height. PeakList and PeakListAutoCorr each
 * choose candidate indices and pass each one to PeakLocate. PeakLocate may shift the index one
 * sample toward a higher neighbour, then fits a parabola through three samples via
 * CalcParabolaVertex. When it reports no fit, the raw grid position and sample value are kept.
 * PeakHalfAmpWidth measures a peak's width at half its amplitude by linear interpolation on each
 * side.
 */
using System;
using System.Collections.Generic;
using LorraRex;

namespace QUAVIREX.Calculations
{
    /// <summary>
    /// Holds one refined peak: its x-position in the caller's units and its amplitude, both set
    /// only by the constructor.
    /// </summary>
    public class Peak
    {
        protected float _coord;
        protected float _ampl;

        public float Coordinate
        {
            get { return _coord; }
        }

        public float Amplitude
        {
            get { return _ampl; }
        }

        public Peak(float coord, float ampl)
        {
            _coord = coord;
            _ampl = ampl;
        }
    }

    // class that calculates peaks in float vectors
    // typically spectra
    // based on first derivative method
    public class PeakUtil
    {
        protected QUAVIREX_log _logger;

        // constructor
        public PeakUtil(QUAVIREX_log logger)
        {
            _logger = logger;
        }

        // first derivative peak calculation     
        public Peak[] PeakList(int nFind, float[] fData,
                               float fDelta, float fFirst)
        {
            // Fewer than three samples leave no interior point with two neighbours, so null is
            // returned; null also comes back below when no local maximum exists.
            if (fData == null || fData.Length < 3)
                return null;
            if (fDelta <= 0)
                throw new ArgumentException("PeakUtil.PeakList - invalid fDelta");
            int nUse = nFind < 0 ? 0 : nFind;
            Peak[] plst = null;
            List<float> fMags = new List<float>();
            List<int> nIdxs = new List<int>();

            // A point qualifies when it is not below either neighbour, so every sample of a flat
            // plateau is recorded; the first and last samples are never candidates.
            for (int n = 1; n < fData.Length - 1; n++)
            {
                if (fData[n - 1] <= fData[n] && fData[n] >= fData[n + 1])
                {
                    fMags.Add(fData[n]);
                    nIdxs.Add(n);
                }
            }
            float f, pkmag;
            int pkidx;
            if (fMags.Count > 0)
            {
                if (nUse == 0 || nUse >= fMags.Count)
                    nUse = fMags.Count;
                List<float> fList = new List<float>();
                List<int> nList = new List<int>();
                // Insertion sort that keeps the nUse largest magnitudes in descending order,
                // moving indices in step. E.g. magnitudes 3, 5, 4 with nUse 2: [3], then 5 goes
                // before 3 giving [5, 3], then 4 goes before 3 giving [5, 4, 3], trimmed to [5,
                // 4]. A value equal to a stored one never goes ahead of it and is only appended
                // while the list is short.
                for (int j = 0; j < fMags.Count; j++)
                {
                    bool bInsert = false;
                    for (int i = 0; i < fList.Count; i++)
                    {
                        if (fMags[j] > fList[i])
                        {
                            fList.Insert(i, fMags[j]);
                            nList.Insert(i, nIdxs[j]);
                            bInsert = true;
                            break; // inserted
                        }
                    }

                    if (!bInsert && fList.Count < nUse)
                    {
                        fList.Add(fMags[j]);
                        nList.Add(nIdxs[j]);
                        continue;
                    }

                    while (fList.Count > nUse)
                    {
                        fList.RemoveAt(fList.Count - 1);
                        nList.RemoveAt(nList.Count - 1);
                    }
                }
                if (fList.Count != nUse || nList.Count != nUse)
                    throw new Exception("PeakUtil.PeakList - Internal Inconsistency!");
                // create peaks and return
                plst = new Peak[nUse];
                for (int i = 0; i < nUse; i++)
                {
                    pkidx = nList[i];
                    // pkidx is a copy with one shift allowed, so nList still holds the original
                    // index for the fallback branch.
                    if (PeakLocate(ref pkidx, true, fData, fDelta, fFirst, out f, out pkmag))
                    {
                        plst[i] = new Peak(f, pkmag);
                    }
                    else
                    {
                        plst[i] = new Peak(fFirst + fDelta * nList[i], fList[i]);
                    }
                }
            }
            return plst;
        }

        // first derivative peak calculation for time-domain signal
        // where signal is already autocorrelated ("speed of light" units)
        public Peak[] PeakListAutoCorr(int nFind, float[] fData,
                                       float fDelta, float fFirst, bool usreEstSpeed)
        {
            if (fData == null || fData.Length < 3)
                return null;
            if (fDelta <= 0)
                throw new ArgumentException("PeakUtil.PeakList - invalid fDelta");
            int nUse = nFind < 0 ? 0 : nFind;
            Peak[] plst = null;

            List<float> fMags = new List<float>();
            List<int> nIdxs = new List<int>();
            float[] pSpec = new float[fData.Length];

            float fMaxMag = 0;
            int i = 0;
            // Zeroes the leading run of positive samples so the lobe that opens the signal can
            // never be picked.
            for (; i < fData.Length && fData[i] > 0; i++)
            {
                pSpec[i] = 0;
            }

            // Negative samples are clipped to zero while the maximum is tracked; the final sample
            // stays at its default of zero.
            for (; i < fData.Length - 1; i++)
            {
                if (fData[i] >= 0)
                    pSpec[i] = fData[i];
                else
                    pSpec[i] = 0;
                if (pSpec[i] > fMaxMag)
                    fMaxMag = pSpec[i];
            }

            if (fMaxMag <= 0) // flat below zero
                return null; // no sense with time domain

            float fThresh;

            // Acceptance threshold: a maximum of 9 gives 3 when usreEstSpeed is set, otherwise
            // 4.5.
            if (usreEstSpeed)
                fThresh = fMaxMag / 3f;
            else
                fThresh = fMaxMag / 2f;

            int j = 0;
            float fPeakFound;
            int nPeakLoc;

            // Each pass scans until a value reaches the threshold, then follows the rest of that
            // positive lobe to its highest point, so each qualifying lobe yields one candidate.
            while (j < pSpec.Length)
            {
                fPeakFound = 0;
                nPeakLoc = 0;

                while (j < pSpec.Length && fPeakFound < fThresh)
                {
                    if (pSpec[j] > fPeakFound)
                    {
                        fPeakFound = pSpec[j];
                        nPeakLoc = j;
                    }
                    j++;
                }

                for (; j < pSpec.Length && pSpec[j] > 0; j++)
                {
                    if (pSpec[j] > fPeakFound)
                    {
                        fPeakFound = pSpec[j];
                        nPeakLoc = j;
                    }
                }

                // Strictly greater, so a lobe whose top only equals the threshold is dropped.
                if (fPeakFound > fThresh)
                {
                    fMags.Add(fPeakFound);
                    nIdxs.Add(nPeakLoc);
                }
            }


            float f, pkmag;
            int pkidx;
            if (fMags.Count > 0)
            {
                // Candidates stay in index order here, so a limited nFind keeps the earliest lobes
                // rather than the largest.
                if (nUse == 0 || nUse >= fMags.Count)
                    nUse = fMags.Count;
                // create peaks and return
                plst = new Peak[nUse];
                for (int idx = 0; idx < nUse; idx++)
                {
                    pkidx = nIdxs[idx];
                    if (PeakLocate(ref pkidx, true,
                                   fData, fDelta,
                                   fFirst, out f, out pkmag))
                    {
                        plst[idx] = new Peak(f, pkmag);
                    }
                    else
                    {
                        plst[idx] = new Peak(fFirst + fDelta * nIdxs[idx], fMags[idx]);
                    }
                }
            }
            return plst;
        }


        /// <summary>
        /// Checks the sample at pkIdx against its neighbours. When adjIdx is true it may step once
        /// toward a higher neighbour, then clears adjIdx so a second uphill step returns false. On
        /// success the outputs hold the parabola vertex around the final index, and pkIdx is
        /// updated if it moved. A false return leaves the outputs at the starting sample's grid
        /// position and value.
        /// </summary>
        public bool PeakLocate(ref int pkIdx, bool adjIdx,
                               float[] data, float delta,
                               float fmin,
                               out float fPeakFitX, out float fPeakFitY)
        {
            bool peakFit = false;
            int idx = 0;
            double data1, data2, data3;
            double data1x, data2x, data3x;

            peakFit = false;
            idx = pkIdx;
            fPeakFitY = data[idx];
            fPeakFitX = delta * idx + fmin;

            if (idx < 1 || idx >= data.Length)
                return peakFit;

            while (true)
            {
                // bail if we're out of bounds or there's no adjacent idx values                
                if (idx >= data.Length - 1 || idx <= 0)
                    return peakFit;

                data1 = data[idx - 1];
                data2 = data[idx];
                data3 = data[idx + 1];

                data1x = data1;
                data2x = data2;
                data3x = data3;

                // nothing to process
                if (data3x == 0)
                    return peakFit;

                // horizontal. we're at a peak/valley, bail
                if (data1x == data2x && data3x == data2x)
                    return true;

                // At a valley, when adjIdx is set, the lower side is flattened to the centre value
                // so the tests below step toward the higher neighbour. E.g. neighbours 5 and 3
                // around 2 set data3x to 2, and the index moves left.
                if (data1x >= data2x && data3x >= data2x) // at a valley
                {
                    if (!adjIdx)
                        return peakFit;
                    if (data1x > data3x)
                        data3x = data2x;
                    else
                        data1x = data2x;
                }
                else if (Math.Abs(1.0 - data1x / data3x) <= .0001)
                {
                    // Neighbours within 0.01 percent of each other put the maximum on the centre
                    // sample, so the fit runs without a shift; data3x was already checked as
                    // non-zero for this division.
                    goto LoadPeakData;
                }

                if (data1x > data2x)
                {
                    // find peak to the left
                    if (!adjIdx)
                        return peakFit;
                    idx--;
                    adjIdx = false;
                }
                else if (data3x > data2x)
                {
                    if (!adjIdx)
                        return peakFit;
                    idx++;
                    adjIdx = false;
                }
                else
                {
                    // found a peak
                    break;
                }
            }

            // Reports the moved index back to the caller and resets the outputs to that sample
            // before fitting.
            if (pkIdx != idx)
            {
                pkIdx = idx;
                fPeakFitY = data[idx];
                fPeakFitX = delta * idx + fmin;
                peakFit = true;
            }

        LoadPeakData:
            data1 = data[idx - 1];
            data2 = data[idx];
            data3 = data[idx + 1];

            float x1 = delta * idx + fmin;
            float x0 = x1 - delta;
            float x2 = x1 + delta;

            CalcParabolaVertex(x0, (float)data1,
                               x1, (float)data2,
                               x2, (float)data3,
                               out fPeakFitX, out fPeakFitY);
            peakFit = true;
            return peakFit;
        }

        /// <summary>
        /// Solves y = a x^2 + b x + c through three points and returns the vertex x = -b/(2a), y =
        /// c - b^2/(4a). E.g. (0,1), (1,3), (2,2) give denom -2, a -1.5, b 3.5, c 1 and a vertex of
        /// about (1.167, 3.042). Repeated x-values make denom zero.
        /// </summary>
        public static void CalcParabolaVertex(float x1, float y1,
                                              float x2, float y2,
                                              float x3, float y3,
                                              out float xv, out float yv)
        {
            float denom = (x1 - x2) * (x1 - x3) * (x2 - x3);
            float a = (x3 * (y2 - y1) +
                       x2 * (y1 - y3) +
                       x1 * (y3 - y2)) / denom;
            float b = (x3 * x3 * (y1 - y2) +
                       x2 * x2 * (y3 - y1) +
                       x1 * x1 * (y2 - y3)) / denom;
            float c = (x2 * x3 * (x2 - x3) * y1 +
                       x3 * x1 * (x3 - x1) * y2 +
                       x1 * x2 * (x1 - x2) * y3) / denom;

            // convert from standard form to y = A(x-B)^2 + C
            xv = -b / (2 * a);
            yv = c - b * b / (4 * a);
        }

        /// <summary>
        /// Walks outward from the peak's sample to the first drop below half of pkAmp on each side
        /// and interpolates the crossing linearly. E.g. data 0, 2, 4, 2, 0 with delta 1 and pkAmp 4
        /// give crossings at 1 and 3, width 2. Returns false with width 0 when either side has no
        /// crossing.
        /// </summary>
        public bool PeakHalfAmpWidth(float pkLoc, float pkAmp,
                                     float[] data, float delta, float fmin,
                                     out float pkHalfAmpWidth)
        {
            pkHalfAmpWidth = 0;

            // determine which index we're dealing with. 
            // assume rounding for now.
            int idx = (int)((pkLoc - fmin) / delta);
            // The truncated index moves right when the next sample is larger, so the walk starts
            // on the higher of the two samples.
            if (data[idx] < data[idx + 1])
                idx++;

            float halfAmpVal = pkAmp / 2.0f;

            // find first instance of half-peak value going towards zero-index
            float lowerF = -1.0f, upperF = -1.0f;

            int i;
            for (i = idx; i > 0; i--)
            {
                if (data[i] >= halfAmpVal && data[i - 1] < halfAmpVal)
                {
                    lowerF = delta * (halfAmpVal - data[i - 1]) / (data[i] - data[i - 1])
                             + delta * (i - 1);
                    break;
                }
            }

            // go forward to find last instance of half peak value
            for (i = idx; i < data.Length - 1; i++)
            {
                if (data[i] >= halfAmpVal && data[i + 1] < halfAmpVal)
                {
                    upperF = delta * (i + 1)
                             - delta * (halfAmpVal - data[i + 1]) / (data[i] - data[i + 1]);
                    break;
                }
            }

            if (lowerF < 0.0f || upperF < 0.0f)
                return false;

            pkHalfAmpWidth = upperF - lowerF;
            return true;
        }
    }
}
