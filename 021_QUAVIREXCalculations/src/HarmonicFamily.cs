//---------------------------------------------------------------------
// 
//				     HarmonicFamily.cs
// 
//---------------------------------------------------------------------
//
// PURPOSE	: Find harmonic families in a power spectrum.
// NOTES	: Create via GetHarmonicFamilies, then read properties from
//            each returned HarmonicFamily object.
//
//---------------------------------------------------------------------
//

using System;
using System.Collections;
using System.Collections.Generic;
using QUAVIREX.Common;

namespace QUAVIREX.Calculations
{
    /// <summary>
    /// Represents one harmonic family found in a power spectrum.
    /// </summary>
    public class HarmonicFamily
    {
        //-----------------------------------------------------------------------
        private double m_dBaseFreq;
        /// <summary>
        /// Holds the peak-to-valley ratio that PeakCheck measured for the peak lying within one bin
        /// of the base frequency. It stays 0 when no peak lies that close, or when that peak was
        /// outside the dB band PeakCheck tests.
        /// </summary>
        private double m_dBasePkVal;
        /// <summary>
        /// Holds the square root of the summed squared magnitudes of the member peaks, as
        /// HarmonicList computes it.
        /// </summary>
        private double m_dEnergy;
        /// <summary>
        /// Holds the rank score from HarmonicLocate on a 0 to 100 scale. HarmonicScan may have
        /// added up to 10 to it when no family reached the minimum score.
        /// </summary>
        private int m_nScore;
        /// <summary>
        /// Holds the harmonic numbers of the member peaks in strictly increasing order, for example
        /// 1, 2, 3, 5. The array is empty when no peak matched the base frequency.
        /// </summary>
        private int[] m_nMembers;
        /// <summary>
        /// HarmonicList stores its fFreq argument here, and GetHarmonicFamilies passes fRPM / 60 as
        /// that argument, so the value is in revolutions per second: 1800 rpm is stored as 30.
        /// </summary>
        private double m_dRPM;  // RPM used for the search; defaults to 60 when the caller passes none.

        //
        // Family constructor.
        //
        private HarmonicFamily(double dBaseFreq, double dBasePkVal, double dEnergy, int nScore, int[] nMembers, double dRPM)
        {
            // Only HarmonicList creates instances. The members array is kept by reference and is
            // not copied.
            m_dBaseFreq = dBaseFreq;
            m_dBasePkVal = dBasePkVal;
            m_dEnergy = dEnergy;
            m_nScore = nScore;
            m_nMembers = nMembers;
            m_dRPM = dRPM;
        }

        //-----------------------------------------------------------------------
        public float BaseFrequency
        {
            // The stored double came from a float, so narrowing it back loses nothing.
            get { return (float)m_dBaseFreq; }
        }

        /// <summary>
        /// The value is 0 when no checked peak lay within one bin of the base frequency.
        /// </summary>
        public float BaseFreqPkValRatio
        {
            get { return (float)m_dBasePkVal; }
        }

        public float Energy
        {
            get { return (float)m_dEnergy; }
        }

        /// <summary>
        /// Higher is stronger; HarmonicLocate stores only families scoring at least 30.
        /// </summary>
        public int Score
        {
            get { return m_nScore; }
        }

        public int[] Members
        {
            // Returns the internal array itself, so a caller that changes it changes this family.
            get { return m_nMembers; }
        }

        //---------------------------------------------------------------------
        // Get all harmonic families from a single-sided power spectrum.
        //
        //   1. Validates args, applies default RPM, extracts peaks and
        //      locates the families with HarmonicPeaks().
        //   2. HarmonicList() converts raw family data into HarmonicFamily objects.
        //
        // nMaxNumber: must be between 0 and the maximum number of families.
        //---------------------------------------------------------------------
        public static HarmonicFamily[] GetHarmonicFamilies(
            float[] fSpec, enWindowType eWindow,
            float fDeltaF, float fFirstFreq, float fRPM, int nMaxNumber)
        {
            // The checks run before the RPM default below, so a zero or negative RPM is never
            // rejected; it is replaced instead.
            CheckArgs(fSpec, fDeltaF, fFirstFreq, fRPM, nMaxNumber, eWindow);

            // A non-positive RPM becomes 60, which gives a running speed of 1 revolution per
            // second once divided by 60 below.
            if (fRPM <= 0.0f)
                fRPM = 60.0f;   // default RPM

            // Constants carries only fixed limits, so a fresh instance here holds the same values
            // as the one in every helper.
            Constants cons = new Constants();

            // nMaxNumber is checked against the limit here and caps how many families are
            // returned below.
            if (nMaxNumber > cons.MaxNumFamilies)
                throw new ArgumentException(
                    "Number of harmonic families must be between 0 (for all) and " +
                    cons.MaxNumFamilies.ToString());

            // Step 1: extract candidate peaks from the spectrum.
            float[,] peaks = GetPeaks(fSpec, eWindow, fDeltaF, fFirstFreq);
            // GetPeaks returns null when any segment's peak search returns null; in that case no
            // families are reported.
            if (peaks == null)
                return new HarmonicFamily[0];

            // GetUpperBound(0) + 1 is the row count of the peak table; each row is one peak with a
            // magnitude column and a frequency column.
            int numPeaks = peaks.GetUpperBound(0) + 1;

            // Build parallel mag / freq arrays.
            int dim = numPeaks;
            // Three parallel arrays indexed by peak. Later steps mark a rejected peak by negating
            // its entry in pkFreq, so these arrays must stay aligned.
            float[] pkMag  = new float[dim];
            float[] pkFreq = new float[dim];
            float[] pkVRat = new float[dim];
            for (int i = 0; i < dim; i++)
            {
                // Column MAG is 0 and column FREQ is 1 in the table that GetPeaks builds.
                pkMag[i]  = peaks[i, cons.MAG];
                pkFreq[i] = peaks[i, cons.FREQ];
                // Ratios start at 0, so peaks that PeakCheck does not test keep 0 as their
                // peak-to-valley ratio.
                pkVRat[i] = 0.0f;
            }

            // Runs on the full spectrum first 
            PeakCheck(fSpec, pkFreq, pkMag, pkVRat, 0, fSpec.Length, fDeltaF, fFirstFreq);

            // Step 2: locate harmonic families.
            Work work = new Work();
            // fmax is the frequency just past the last bin: with a first frequency of 0, a delta-F
            // of 0.5 and 1024 bins it is 512.
            float fmax = fFirstFreq + fDeltaF * fSpec.Length;
            // The running speed is passed in revolutions per second: 1800 rpm becomes 30, the
            // frequency that family bases are compared against.
            HarmonicPeaks(pkFreq, pkMag, pkVRat, fDeltaF, fmax, fRPM / 60.0f,
                          work, out float[] baseFreqs, out float[] amplitudes,
                          out float[] basePkV, out int[] scores);

            // HarmonicPeaks leaves all four outputs null when there are fewer than two peaks, when
            // no candidate peaks survive, or when no family remains. The call below then restores
            // every negated frequency, so HarmonicList can match rejected peaks as members too.
            if (baseFreqs == null)
                return new HarmonicFamily[0];

            // Step 3: build HarmonicFamily objects.
            MakeFreqsPositive(pkFreq);
            // The count comes from the work state, capped by nMaxNumber when it is above 0, and
            // basePkV carries BasePkValRatios, the ratios of the peaks at the families' bases.
            int numFamilies = work.NumHarmonicFamilies;
            // A cap of 0 means no cap. For example, with 4 families found and nMaxNumber 2, the
            // first two entries in Work's order are returned, not the two best scored.
            if (nMaxNumber > 0 && nMaxNumber < numFamilies)
                numFamilies = nMaxNumber;
            // HarmonicList returns null rather than an empty array when numFamilies is 0. The
            // harmonic numbers it reports through its out parameter are not used here.
            return HarmonicList(numFamilies,
                                baseFreqs, basePkV,
                                fRPM / 60.0f,
                                pkFreq, pkMag, numPeaks,
                                out int[] nHarmonicNums, scores, fDeltaF);
        }

        //-----------------------------------------------------------------------
        // Find strong peaks of the spectrum by dividing it into pieces.
        //-----------------------------------------------------------------------
        private static float[,] GetPeaks(float[] fSpec, enWindowType eWindow,
                                          float fDeltaF, float fFirstFreq)
        {
            // The peak budget is one peak per 8 bins, clamped to the range 75 to 150. For example,
            // 800 bins give 100, 400 bins give 50 and are raised to 75, and 2000 bins give 250 and
            // are cut to 150.
            Constants cons = new Constants();

            int numPeaks = fSpec.Length / cons.SpecLengthDivisor;
            if (numPeaks < cons.MinPeaks)
                numPeaks = cons.MinPeaks;
            else if (numPeaks > cons.MaxPeaks)
                numPeaks = cons.MaxPeaks;

            // The budget is split over three segments; with a budget of 100 the first segment asks
            // for 33 peaks.
            int peaksDiv = numPeaks / cons.DivisionsForPeakSearch;

            // The length of one segment, rounded: 3/2 is 1 in integer arithmetic, so this is
            // (length + 2) / 3. For 800 bins it is 267.
            int specLength = (fSpec.Length + cons.DivisionsForPeakSearch / 2 + 1)
                             / cons.DivisionsForPeakSearch;
            int left = 0;
            // The first segment spans bins 0 to specLength - 2. With 800 bins that is bins 0 to
            // 265; the next segment is bins 266 to 532, and the last runs from 533 to the end.
            int right = left + specLength - 2;

            // Rows hold [magnitude, frequency] per the MAG and FREQ column indices. The table is
            // sized to the full budget and trimmed at the end.
            float[,] pkResult = new float[numPeaks, 2];
            int peaksSoFar = 0;

            for (int i = 0; i < cons.DivisionsForPeakSearch; i++)
            {
                // The last segment is stretched to the final bin, so rounding in specLength never
                // drops the tail of the spectrum.
                if (i == cons.DivisionsForPeakSearch - 1)
                    right = fSpec.Length - 1;

                // peaksDiv is passed by ref so the callee can return a
                // different count than requested.
                float[,] pks = Peaks.PeakListForHarmonicFamily(
                    ref peaksDiv,
                    fSpec, left, right - left + 1,
                    fDeltaF, fFirstFreq, eWindow,
                    Peaks.enSortOrder.ByFrequencyLowToHigh);

                // A null result from any segment aborts the whole search.
                if (pks == null)
                    return null;

                // Array.Copy treats both 2-D arrays as flat row-major storage, so the offset
                // peaksSoFar * 2 appends whole rows. The count comes from peaksDiv as updated by
                // the callee.
                Array.Copy(pks, 0, pkResult, peaksSoFar * 2, peaksDiv * 2);
                // The returned array has 2 entries per peak, so Length / 2 counts its rows.
                peaksSoFar += pks.Length / 2;

                if (i < cons.DivisionsForPeakSearch - 1)
                {
                    // The unused budget is spread over the segments still to come. For example,
                    // with a budget of 100, if the first segment returned 30 peaks, each of the
                    // last two asks for (100 - 30) / 2 = 35.
                    peaksDiv = (numPeaks - peaksSoFar) / (cons.DivisionsForPeakSearch - i - 1);
                    // The next segment starts right after the previous one, so segments neither
                    // overlap nor leave gaps.
                    left = right + 1;
                    right += specLength;
                }
            }

            if (numPeaks < cons.MinPksInFamily)
                return null;

            // Trim to the actual number of peaks found.
            if (peaksSoFar < numPeaks)
            {
                // When the segments returned fewer peaks than budgeted, only the filled rows are
                // copied out, so the row count equals the number of real peaks.
                float[,] trimmed = new float[peaksSoFar, 2];
                Array.Copy(pkResult, 0, trimmed, 0, peaksSoFar * 2);
                pkResult = null;
                return trimmed;
            }

            return pkResult;
        }

        //-----------------------------------------------------------------------
        // Validate inputs.
        //-----------------------------------------------------------------------
        public static void CheckArgs(float[] fSpec, float fDeltaF, float fFirstFreq,
                                      float fRPM, int nMaxNumber, enWindowType eWindow)
        {
            // A null spectrum throws before any of its elements is read.
            if (fSpec == null)
                throw new ArgumentNullException();

            // At least two bins are required because every later step works with neighbouring bins
            // and peak ranges.
            if (fSpec.Length < 2)
                throw new ArgumentException("Length of spectrum is less than 2");

            // Delta-F divides frequencies when bin indexes are computed and sets every one-bin
            // matching tolerance, so it must be positive.
            if (fDeltaF <= 0.0f)
                throw new ArgumentException("Delta-F is less than or equal to zero");

            if (fFirstFreq < 0.0f)
                throw new ArgumentException("First frequency is less than zero");

            // 0 means return every family. The upper limit is checked in GetHarmonicFamilies, not
            // here.
            if (nMaxNumber < 0)
                throw new ArgumentException("Max Number is < 0");
        }

        //-----------------------------------------------------------------------
        // Find strong harmonic families starting with the strongest spectral peaks.
        //
        // Output arrays baseFreqs / amplitudes / basePkV / scores are NOT null only 
        // when at least one family was found; all four are null otherwise.
        //-----------------------------------------------------------------------
        private static void HarmonicPeaks(
            float[] pkFreq, float[] pkMag, float[] pkVRat,
            float fDeltaF, float fmax, float freq,
            Work work,
            out float[] baseFreqs,
            out float[] amplitudes,
            out float[] basePkV,
            out int[] scores)
        {
            // All four outputs start as null, and every early exit below leaves them that way;
            // that is how callers detect that no family was found.
            baseFreqs  = null;
            amplitudes = null;
            basePkV    = null;
            scores     = null;

            Constants cons = new Constants();
            // At least two peaks are needed; with fewer the outputs stay null and the Work count
            // is left as it was.
            if (pkFreq.Length > 1)
            {
                // The count is reset here because PutIn and HarmonicScan read and update it as
                // families are found.
                work.NumHarmonicFamilies = 0;
                int numPeaks = pkFreq.Length;
                // Peaks are in ascending frequency, so the last entry is the highest. Math.Abs is
                // needed because PeakCheck may have negated it.
                float fmaxFreq = Math.Abs(pkFreq[numPeaks - 1]);

                float minMag, maxMag;
                // The minimum and maximum are taken over all peaks, including rejected ones;
                // HarmonicLocate divides this span into 16 bands.
                MinAndMax(pkMag, out minMag, out maxMag);

                // Use only peaks below fmax * FmaxFraction.
                int numPks = CountPositive(pkFreq, fmax * (float)cons.FmaxFraction);
                if (numPks > 0)
                {
                    // About 40% of the counted peaks are kept, but never fewer than 25. For
                    // example, 40 peaks give 16, which is raised to 25, and 100 peaks give 40.
                    int numBest = (int)Math.Round(cons.FractionOfGoodPks * numPks);
                    if (numBest < cons.MinGoodPks)
                        numBest = cons.MinGoodPks;

                    // Beyond the first 15 distinct magnitudes, BestPeaks counts only peaks
                    // stronger than 5% of the largest magnitude.
                    float pkThresh = maxMag * (float)cons.ThreshOfGoodPks;

                    float[] pkFreqBest, pkMagBest, pkValBest;
                    BestPeaks(pkFreq, pkMag, pkVRat, numPks,
                              out pkFreqBest, out pkMagBest, out pkValBest,
                              numBest, freq, pkThresh, cons.MaxBestPks);

                    // BestPeaks returns all three arrays together or none of them, so a null
                    // frequency array means no candidates.
                    work.NumBest = pkFreqBest == null ? 0 : pkFreqBest.Length;
                    if (pkFreqBest != null && pkMagBest != null && pkValBest != null)
                    {
                        float totalScore = 0.0f;
                        float[] pkMagNorm;
                        // Normalizes every peak magnitude to 0 to 10. The returned sum of squares
                        // is the denominator of every correlation score later on.
                        totalScore = PeakNorm(pkMag, out pkMagNorm);

                        // Array.Sort reorders its key array. A second copy of the frequencies is
                        // needed so that the peak-to-valley ratios can be sorted by the same
                        // frequency keys as the magnitudes.
                        float[] pkFreqBestSave = new float[pkFreqBest.Length];
                        pkFreqBest.CopyTo(pkFreqBestSave, 0);

                        // Both sorts put the candidate peaks in ascending frequency, which
                        // HarmonicLocate relies on when it stops at the first candidate that
                        // cannot fit.
                        Array.Sort(pkFreqBest, pkMagBest);
                        Array.Sort(pkFreqBestSave, pkValBest);

                        // Despite its name, this counts elements. It is capped at 50 so the copy
                        // cannot overrun Work's 50-element arrays.
                        int byteCount = pkFreqBest.Length;
                        if (byteCount > cons.MaxBestPks)
                            byteCount = cons.MaxBestPks;

                        Array.Copy(pkFreqBest, 0, work.BestFreqs, 0, byteCount);
                        Array.Copy(pkMagBest,  0, work.BestMags,  0, byteCount);

                        // Candidate bases must lie above 80% of the running speed; at 30
                        // revolutions per second that is 24.
                        float fLo = (float)(cons.FreqFraction * freq);
                        float fHi;
                        for (int k = 0; k < cons.MaxRangesToCheck; k++)
                        {
                            // For pass k, each candidate peak is treated as harmonic k + 1, and
                            // the implied base must lie in (fLo, fHi]. The upper bound is
                            // (k+1)/(k+2) of the top peak: 1/2 for k = 0 and 2/3 for k = 1, so
                            // every base leaves room for at least one more harmonic.
                            fHi = (float)(((double)(k + 1)) /
                                         ((double)(k + 2))) * fmaxFreq;
                            HarmonicLocate(k + 1, fLo, fHi, minMag, maxMag,
                                           pkFreq, pkMag, pkFreqBest, freq, fDeltaF, fmax,
                                           work, totalScore, pkMagNorm);
                            // The pass stops early once the lower bound reaches the top peak. With
                            // fLo 24 and a top peak of 100, passes k = 0 to 4 run and k = 4
                            // breaks, because 24 × 5 = 120.
                            if (fLo * (k + 1) >= fmaxFreq)
                                break;
                        }

                        // Single-shot sub-harmonic scan (M=1).
                        fLo = (float)(cons.FloMultiplierForSubHarmonics * fDeltaF);
                        // The sub-harmonic pass treats every peak as a possible base between 3
                        // bins and 85% of the running speed. For example, with delta-F 0.5 and a
                        // speed of 30 the range is 1.5 to 25.5.
                        fHi = (float)(cons.FhiMultiplierForSubHarmonics * freq);
                        // The pass is skipped when that range spans less than a factor of two, for
                        // example when the running speed is only a few bins wide.
                        if ((2.0 * fLo) < fHi)
                        {
                            HarmonicLocate(1, fLo, fHi, minMag, maxMag,
                                           pkFreq, pkMag, pkFreq, freq, fDeltaF, fmax,
                                           work, totalScore, pkMagNorm);
                        }

                        // Prunes weak or redundant families once all candidates have been offered
                        // to PutIn.
                        HarmonicScan(work, freq);

                        // When HarmonicScan leaves no family, the outputs stay null even though
                        // candidates were examined.
                        if (work.NumHarmonicFamilies > 0)
                        {
                            // Each family takes the peak-to-valley ratio of the peak within one
                            // bin of its base frequency.
                            for (int i = 0; i < work.NumHarmonicFamilies; i++)
                                for (int j = 0; j < numPeaks; j++)
                                    if (Math.Abs(Math.Abs(pkFreq[j]) - work.BaseFreqs[i]) < fDeltaF)
                                        work.BasePkValRatios[i] = pkVRat[j];
                            // These are Work's own arrays of length 11. Only the first
                            // NumHarmonicFamilies entries are meaningful; the rest are leftovers
                            // or zeros.
                            baseFreqs  = work.BaseFreqs;
                            amplitudes = work.Energies;
                            basePkV    = work.BasePkValRatios;
                            scores     = work.Scores;
                            // HarmonicList() re-derives the member harmonic numbers.
                            return;
                        }
                    }
                }
            }
        }

        //-----------------------------------------------------------------------
        // Select strongest spectral peaks.
        //-----------------------------------------------------------------------
        private static void BestPeaks(
            float[] pkFreq, float[] pkMag, float[] pkVal, int numPks,
            out float[] pkFreqBest, out float[] pkMagBest, out float[] pkValBest,
            int iTop, float freq, float pkThresh, int MaxTop)
        {
            // The outputs stay null on every early return, which HarmonicPeaks reads as no
            // candidates.
            pkFreqBest = null;
            pkMagBest  = null;
            pkValBest  = null;

            Constants cons = new Constants();

            // Only peaks below 7 times the running speed can be among the top five; at 30
            // revolutions per second the limit is 210.
            float hiFreq = (float)cons.BestPksHiFreqMultiplier * freq;

            ArrayList magList   = new ArrayList();
            ArrayList freqList  = new ArrayList();
            ArrayList valList   = new ArrayList();

            // GetStrongPeaks keeps the first numPks unrejected peaks. Because peaks run in
            // ascending frequency, these are the ones that CountPositive counted below the cutoff.
            GetStrongPeaks(pkFreq, pkMag, pkVal, out float[] strongFreq, out float[] strongMag,
                           out float[] strongVal, numPks);
            if (strongFreq == null || strongFreq.Length == 0)
                return;

            // Copy the magnitudes so the peak values can be sorted by the same keys.
            float[] magArrSave = new float[strongMag.Length];
            // The magnitudes are copied because the first sort reorders strongMag; the copy serves
            // as identical keys for sorting the ratios.
            strongMag.CopyTo(magArrSave, 0);

            // Sort everything.
            IComparer comp = new CompareReverse();
            // CompareReverse sorts in descending order, so index 0 is the strongest peak and the
            // frequencies and ratios follow their magnitudes.
            Array.Sort(strongMag, strongFreq, comp);
            Array.Sort(magArrSave, strongVal, comp);

            // Add top peaks by magnitude; mark them negative to exclude them later.
            for (int i = 0; i < strongMag.Length; i++)
            {
                // At most five peaks below the frequency limit are taken first, strongest first.
                // Negating them marks them so that the counting pass below skips them.
                if (strongFreq[i] < hiFreq)
                {
                    magList.Add(strongMag[i]);
                    freqList.Add(strongFreq[i]);
                    valList.Add(strongVal[i]);
                    strongFreq[i] = -strongFreq[i];
                    if (magList.Count >= cons.BestPksNUMPK)
                        break;
                }
            }

            // Skip negative entries and ties.
            int idx = 0;
            // This moves idx past the leading negated entries. If all strong peaks were taken
            // among the top five, lastIdx stays 0 and the counting loop finds nothing, so the
            // outputs stay null.
            while (idx < strongFreq.Length && strongFreq[idx] < 0.0)
                idx++;

            float prevMag  = 0.0f;
            float lastMag  = 0.0f;
            int lastIdx    = 0;

            if (idx < strongFreq.Length)
            {
                // prevMag and lastMag are seeded from the strongFreq entry at idx, and lastIdx
                // marks where the counting loop starts.
                prevMag = strongFreq[idx];
                while (idx < strongFreq.Length && strongFreq[idx] < 0.0)
                    idx++;
                if (idx < strongFreq.Length)
                {
                    lastMag = strongFreq[idx];
                    lastIdx = idx;
                }
            }

            // Scan for peaks above flo with a different magnitude, up to iTop entries.
            idx = 0;
            // Iterate from lastIdx over the remaining strong peaks.
            for (int i = lastIdx; i < strongFreq.Length; i++)
            {
                // Negated entries, which are already in the lists, are skipped.
                if (strongFreq[i] >= 0.0)
                {
                    lastMag = strongMag[i];
                    // A magnitude equal to the last counted one is skipped, so equal magnitudes
                    // count only once.
                    if (lastMag != prevMag)
                    {
                        // The first 15 distinct magnitudes count regardless of strength; after
                        // that, only those above pkThresh count. prevMag ends as the last counted
                        // magnitude, and that is the cutoff for the final loop.
                        if (idx < cons.MinBestPks || lastMag > pkThresh)
                        {
                            idx++;
                            prevMag = lastMag;
                            // Counting stops at iTop. With iTop 25, prevMag becomes roughly the
                            // 25th distinct magnitude in descending order.
                            if (idx >= iTop)
                                break;
                        }
                    }
                }
            }

            // No magnitude was counted, so no cutoff exists and nothing is returned.
            if (idx <= 0)
                return;

            // This loop restores the negated entries and adds every other peak at or above the
            // cutoff to all three lists, so the outputs stay the same length.
            for (int i = 0; i < strongFreq.Length; i++)
            {
                if (strongFreq[i] < 0.0)
                {
                    // Restoring the sign only affects this local copy from GetStrongPeaks; the
                    // caller's pkFreq array is untouched.
                    strongFreq[i] = -strongFreq[i];
                }
                else if (strongMag[i] >= prevMag)
                {
                    freqList.Add(strongFreq[i]);
                    magList.Add(strongMag[i]);
                    valList.Add(strongVal[i]);
                }
            }

            // The outputs hold the top five first, then the rest in descending magnitude.
            // HarmonicPeaks re-sorts them by frequency.
            pkFreqBest = new float[freqList.Count];
            pkMagBest  = new float[magList.Count];
            pkValBest  = new float[valList.Count];
            freqList.CopyTo(pkFreqBest);
            magList.CopyTo(pkMagBest);
            valList.CopyTo(pkValBest);
        }
        //-----------------------------------------------------------------------
        // Checks peaks that are at least PkCheckHiCheck dB below the strongest
        // peak and at most PkCheckLoCheck dB above the weakest one by computing
        // the ratio of the peak to its nearest valleys.  The ratio is stored in
        // pkVRat; a peak whose ratio is below PkCheckVALUCheck is marked invalid
        // by negating its frequency.
        //-----------------------------------------------------------------------
        private static void PeakCheck(
            float[] fSpec, float[] pkFreq, float[] pkMag, float[] pkVRat,
            int start, int length, float deltaF, float fmin)
        {
            // The dB band tests below are relative to pkMagMax and pkMagMin from this call, which
            // range over all peaks.
            MathHelper.GetMaxMin(pkMag, out float pkMagMax, out float pkMagMin,
                                 out int maxIndex, out int minIndex);

            double fFreqMin = (double)fmin;
            double dF = (double)deltaF;

            for (int k = 0; k < pkFreq.Length; k++)
            {
                // Peaks that are already rejected are not tested again.
                if (pkFreq[k] < 0) continue;

                // Rounds to the nearest bin. For example, 30.2 Hz with a first frequency of 0 and
                // delta-F 0.5 gives 60.4 + 0.5, which truncates to bin 60.
                int iSpecIndex = (int)((pkFreq[k] - fFreqMin) / dF + 0.5);
                // A peak that maps outside the spectrum is rejected by negating its frequency.
                if (iSpecIndex < 0 || iSpecIndex >= fSpec.Length)
                {
                    pkFreq[k] = -pkFreq[k];
                    continue;
                }

                double yk = (double)fSpec[iSpecIndex];
                // dRatio30 is how far the peak lies below the strongest, and dRatio30L how far
                // above the weakest, both in dB. For example, with a maximum of 1.0, a magnitude
                // of 0.05 and a minimum of 0.001, they are 26 dB and 34 dB; 34 exceeds 30, so that
                // peak is not tested.
                double dRatio30 = 20.0 * Math.Log10((double)pkMagMax / (double)pkMag[k]);
                double dRatio30L = 20.0 * Math.Log10((double)pkMag[k] / (double)pkMagMin);

                Constants cons = new Constants();
                // Only peaks at least 20 dB below the strongest and at most 30 dB above the
                // weakest are tested. Others keep a ratio of 0 and are never rejected here.
                if (dRatio30 >= cons.PkCheckHiCheck && dRatio30L <= cons.PkCheckLoCheck)
                {
                    double lo = yk;
                    // This walks left while the spectrum keeps falling; lo ends at the first local
                    // minimum, or at bin start.
                    for (int j = iSpecIndex - 1; j >= start; j--)
                    {
                        double yj = (double)fSpec[j];
                        if (yj > lo) break;
                        lo = yj;
                    }

                    double hi = yk;
                    // The same walk to the right, bounded by start + length.
                    for (int j = iSpecIndex + 1; j < start + length; j++)
                    {
                        double yj = (double)fSpec[j];
                        if (yj > hi) break;
                        hi = yj;
                    }

                    // The peak is divided by the higher of its two valleys. For example, a peak of
                    // 4 with valleys of 1 and 2 gives a ratio of 2.
                    double ratio = yk / Math.Max(lo, hi);

                    // The ratio is floored at 1e-9 times the weakest peak magnitude.
                    if (ratio < cons.PkCheckLoMultiplier * pkMagMin)
                        ratio = (float)(cons.PkCheckLoMultiplier * pkMagMin);

                    pkVRat[k] = (float)ratio;

                    // A ratio below 2 marks the peak invalid. For example, 1.5 negates the
                    // frequency, so later steps skip the peak.
                    if (ratio < cons.PkCheckVALUCheck)
                    {
                        pkFreq[k] = -pkFreq[k];
                    }
                }
            }
        }

        //-----------------------------------------------------------------------
        // Locate a strong harmonic family for a given harmonic number.
        // Returns true if a valid family was found.
        //-----------------------------------------------------------------------
        private static bool HarmonicLocate(
            int harmonicNum,
            float fLo, float fHi,
            float pkMin, float pkMax,
            float[] pkFreq, float[] pkMag,
            float[] pkFreqBest,
            float freq, float deltaF, float fmax,
            Work work,
            float totalScore,
            float[] pkMagNorm)
        {
            int  numPeaks     = pkFreq.Length;
            bool useThisFamily = false;

            Constants cons = new Constants();
            // The magnitude span is split into 16 bands. With a minimum of 0 and a maximum of 16,
            // the three ceilings are 4, 2 and 1.
            float amplitudeRange = (pkMax - pkMin) / (float)cons.AmpDivider;
            float magCeiling4 = pkMin + 4.0f * amplitudeRange;
            float magCeiling2 = pkMin + 2.0f * amplitudeRange;
            float magCeiling1 = pkMin + 1.0f * amplitudeRange;

            for (int k = 0; k < pkFreqBest.Length; k++)
            {
                // pkm is the candidate base, the peak divided by its assumed harmonic number. For
                // example, a peak at 90 with harmonicNum 3 gives 30. Rejected peaks and bases
                // outside (fLo, fHi] are skipped.
                float pkm = pkFreqBest[k] / harmonicNum;
                if (pkFreqBest[k] <= 0.0f || pkm <= fLo || pkm > fHi)
                    continue;

                // Unused slots hold -1, which FQBase skips.
                int[] harmonicPtrs = new int[cons.MaxHarmonicLocations];
                for (int i = 0; i < cons.MaxHarmonicLocations; i++)
                    harmonicPtrs[i] = -1;

                int[] harmonicNums = new int[cons.MaxHarmonicLocations];

                int iPvIndx      = -1;
                int iIndxN       = 1;
                float xFqv        = pkm;
                // This is how many multiples of pkm fit below the top peak, taken as absolute
                // because that peak may be negated. For example, 500 / 30 gives 16.
                int maxHarmonic  = (int)(pkFreq[numPeaks - 1] / pkm);
                maxHarmonic      = Math.Abs(maxHarmonic);

                // This is a break, not a continue. The candidates are in ascending frequency, so
                // every later candidate gives a larger base and no more room for harmonics.
                if (maxHarmonic <= harmonicNum)
                    break;

                // Harmonic search is capped at harmonic 110.
                if (maxHarmonic > cons.MaxHarmonicAllowed)
                    maxHarmonic = cons.MaxHarmonicAllowed;

                // Peaks above 50.5 times the base are never examined; for a base of 30 the limit
                // is 1515.
                float fqmax = (float)cons.MaxFreqMultiplier * pkm;
                float diffx  = 0.0f;
                int nHarm    = 0;
                bool searchDone = false;

                // The peaks are walked in ascending frequency while xFqv tracks the next expected
                // multiple of pkm.
                for (int j = 0; j < numPeaks && !searchDone; j++)
                {
                    if (pkFreq[j] > fqmax)
                        break;

                    if (pkFreq[j] <= 0.0f)
                        continue;

                    while (true)
                    {
                        // A peak matches when it lies within 1.8% and within one bin of the
                        // expected multiple. For example, an expected 60 with a peak at 60.4 and
                        // delta-F 0.5 gives tsta 0.0067 and dFx 0.4, so it matches.
                        float tsta = pkFreq[j] / xFqv - 1.0f;
                        float dFx  = Math.Abs(pkFreq[j] - xFqv);

                        if (Math.Abs(tsta) <= cons.PctFreqForValidPeak * 2 && dFx <= deltaF)
                        {
                            // The harmonic number is rounded from the base. 60.4 / 30 = 2.013
                            // gives nh 2 and t 0.013, which is within 4 × 0.02.
                            float freqRatio = pkFreq[j] / pkm;
                            int   nh        = (int)(freqRatio + 0.5f);
                            float t         = Math.Abs(freqRatio - Math.Abs(nh));

                            if (t <= 4.0 * cons.TestDiff)
                            {
                                // A new harmonic number takes a new slot. A second peak for the
                                // same number replaces the first only if it lies closer to the
                                // exact multiple.
                                if (nh != nHarm)
                                {
                                    iPvIndx++;
                                    harmonicPtrs[iPvIndx] = j;
                                    harmonicNums[iPvIndx] = nh;
                                    nHarm  = nh;
                                    diffx  = t;
                                }
                                else if (t < diffx)
                                {
                                    harmonicPtrs[iPvIndx] = j;
                                    harmonicNums[iPvIndx] = nh;
                                    diffx = t;
                                }

                                if (iPvIndx >= cons.MaxHarmonicLocations)
                                {
                                    searchDone = true;
                                    break;
                                }
                            }
                        }

                        // Move on to the next harmonic while this peak lies at or above it.
                        if (!(pkFreq[j] >= xFqv))
                            break;

                        // The search ends once the expected harmonic reaches maxHarmonic.
                        if (iIndxN >= maxHarmonic)
                        {
                            searchDone = true;
                            break;
                        }

                        // The same peak is tested again against each higher multiple until it
                        // falls below one. For example, with a base of 30 a peak at 95 steps past
                        // 30 and 60, is tested at 90, and then 120 moves the walk on to the next
                        // peak.
                        iIndxN++;
                        xFqv = pkm * iIndxN;
                    }
                }

                // The member count is one more than the last used slot.
                int numMembers = iPvIndx + 1;

                if (numMembers > 1)
                {
                    // A family needs more than two members, or exactly two whose highest harmonic
                    // is at most 2 when 3.1 × base is not below fmax. For example, with fmax 512
                    // and a base of 200, 620 ≥ 512, so two members are enough.
                    if (numMembers > 2 ||
                        (harmonicNums[numMembers - 1] <= 2 && !(cons.TestMultiplier * pkm < fmax)))
                    {
                        // Compute corrected fundamental from weighted harmonic estimates.
                        FQBase(numMembers, harmonicPtrs, pkFreq, pkMag, ref pkm);

                        int   j1   = -1;    // index of last family peak written
                        int   pm1  = 0;     // family score
                        int   pm2  = 0;     // count of members >= magCeiling4
                        int   pm3  = 0;     // count of members >= magCeiling2 and < magCeiling4
                        int   pm4  = 0;     // harmonic number of the first member
                        int   pm5  = 0;     // count of members that are not multiples of the first
                        int   gJ   = 0;     // count of members >= magCeiling1 and < magCeiling2
                        double X2  = 0;     // sum of squared family peak magnitudes
                        int   IM   = 1;     // next expected harmonic number
                        // Gap counting is seeded from the first matched harmonic number. A family
                        // starting at harmonic 3 therefore begins with 2 and gains one more when
                        // its first member is not harmonic 1.
                        int   KI   = harmonicNums[0] - 1;     // count of gaps between harmonic numbers

                        for (int i = 0; i < numMembers; i++)
                        {
                            // This reads the member peak's frequency; members past the 50.5 × base
                            // limit end the pass.
                            float ampThreshold = pkFreq[harmonicPtrs[i]];
                            if (ampThreshold > fqmax)
                                break;
                            if (ampThreshold <= 0)
                                continue;

                            // Membership is re-tested against the refined base with tighter
                            // limits: within 0.02 of an integer ratio, within 0.9% relative, and
                            // within one bin. For example, 90.3 / 30 = 3.01 passes when delta-F is
                            // at least 0.3.
                            float r   = ampThreshold / pkm;
                            int   ir  = (int)(r + 0.5f);
                            float cr  = Math.Abs(ampThreshold - pkm * ir);
                            float dif2 = Math.Abs(r - ir);
                            float dif3 = dif2 / ir;

                            if (dif2 > cons.TestDiff || dif3 > cons.PctFreqForValidPeak || cr > deltaF)
                                continue;

                            // Kept members are compacted in place. j1 never passes i, so no entry
                            // is overwritten before it is read.
                            j1++;
                            harmonicPtrs[j1] = harmonicPtrs[i];
                            harmonicNums[j1] = ir;

                            // Any member that does not follow the previous harmonic number adds a
                            // gap, so 1, 2, 4 adds one gap.
                            if (IM != ir)
                                KI++;                              // non-consecutive jump
                            IM = ir + 1;

                            // Low harmonics weigh more: harmonic 1 adds 7, harmonic 2 adds 6, down
                            // to harmonic 6 adding 2, and any higher harmonic adds 1.
                            if (ir <= 6)
                                pm1 += 8 - ir;
                            else
                                pm1++;

                            // The first member fixes pm4. When that member is the base itself, pm5
                            // starts at 20, which lets the later pm5 test pass at any member count
                            // up to the 60 slots.
                            if (j1 == 0)
                            {
                                pm4 = ir;
                                pm5 = ir == 1 ? 20 : 0;
                            }
                            else if (ir / pm4 * pm4 != ir)
                            {
                                // Integer division tests divisibility. With a first harmonic of 2,
                                // member 5 gives 5 / 2 × 2 = 4, which is not 5, so it counts.
                                pm5++;
                            }

                            // The sum of squared member magnitudes becomes the family energy once
                            // its square root is taken.
                            double fx = Math.Abs((double)pkMag[harmonicPtrs[i]]);
                            X2 += fx * fx;

                            // Members are counted by band, from strongest to weakest; those below
                            // the lowest ceiling count in no band.
                            if (fx >= magCeiling4)
                                pm2++;
                            else if (fx >= magCeiling2)
                                pm3++;
                            else if (fx >= magCeiling1)
                                gJ++;
                        }

                        // fgj rewards runs: +1 for each consecutive pair and +2 for each
                        // three-member window spanning at most 3 harmonics. Harmonics 1, 2, 3 give
                        // 1 + 2 + 1 = 4. At least three kept members are needed.
                        int fgj = 0;
                        if (j1 >= 2)
                        {
                            int km = j1 + 1;
                            for (int j = 0; j < km - 1; j++)
                            {
                                if (harmonicNums[j + 1] - harmonicNums[j] == 1) fgj++;
                                if (j + 2 < km && harmonicNums[j + 2] - harmonicNums[j] <= 3) fgj += 2;
                            }

                            // A family needs some runs and more than a quarter of its members off
                            // the first harmonic's multiples. For example, first 2 with members 2,
                            // 3, 4, 5 gives pm5 = 2, which is more than 4 / 4.
                            if (fgj >= 2 && pm5 > km / 4 && km > 1)
                            {
                                work.NumValidHarmonics = km;

                                // The member-count rule is re-checked after the tighter re-test,
                                // which may have dropped members.
                                if (km > 2 ||
                                    (harmonicNums[km - 1] <= 2 && !(cons.TestMultiplier * pkm < fmax)))
                                {
                                    // Band counts are added with weights of 1, 2 and 3 for the
                                    // weak, middle and strong bands, and each gap subtracts 1.
                                    pm1 = pm1 + gJ + 2 * pm3 + 3 * pm2;
                                    pm1 -= KI;

                                    // Bonuses apply when every one of the first up-to-five members
                                    // is strong: +5 when all are in the top band, +3 when all are
                                    // in the top two bands, +2 when all are in any band. For
                                    // example, four strong members earn all ten.
                                    int i4m = km;
                                    if (i4m > 5) i4m = 5;
                                    if (pm2 == i4m) pm1 += 5;

                                    int iHi0 = pm3 + pm2;
                                    if (iHi0 == i4m) pm1 += 3;

                                    iHi0 += gJ;
                                    if (iHi0 == i4m) pm1 += 2;

                                    // ipnp saves the score before the adjustments below, so their
                                    // net effect can be measured later.
                                    int  ipnp   = pm1;
                                    // i4mx is the number of harmonics that fit below fmax, but no
                                    // less than the member count. For example, with a base of 200
                                    // and fmax 512 that is 2, raised to km.
                                    int  hfmax  = (int)(fmax / pkm);
                                    int  i4mx   = hfmax;
                                    if (km > i4mx) i4mx = km;

                                    // Short families that contain every harmonic that fits get
                                    // small bonuses; other families with few possible harmonics
                                    // gain the count of banded members, or lose 2 when only one
                                    // member is banded.
                                    if (km <= 3 && km == i4mx)
                                    {
                                        if (pm2 == 1) pm1++;
                                        if (iHi0 == 1) pm1 += 2;
                                        if (iHi0 == 2) pm1 += 4;
                                    }
                                    else if (i4mx <= 5)
                                    {
                                        if (iHi0 == 1) pm1 -= 2;
                                        else if (iHi0 <= i4mx) pm1 += iHi0;
                                    }

                                    // Families that reach their fifth to eighth members at low
                                    // harmonic numbers earn bonuses. For example, a sixth member
                                    // at harmonic 6 adds 2 and then 9 - 6 = 3.
                                    if (km >= 5 && harmonicNums[4] <= 6) pm1 += 2;
                                    if (km >= 6 && harmonicNums[5] <= 7) pm1 += 2;
                                    if (km >= 6 && harmonicNums[5] <= 8) pm1 += 9 - harmonicNums[5];
                                    if (km >= 7 && harmonicNums[6] <= 9) pm1 += 12 - harmonicNums[6];
                                    if (km >= 8 && harmonicNums[7] <= 11) pm1 += 15 - harmonicNums[7];

                                    // ipnp becomes the saved score minus the adjusted one.
                                    // Families of 10 or more members whose score did not fall by
                                    // more than 5 gain 5.
                                    ipnp -= pm1;
                                    if (km >= 10 && ipnp <= 5) pm1 += 5;
                                    // Families of at most 4 members that could have had twice as
                                    // many are penalized 3.
                                    if (km <= 4 && i4mx >= 2 * km) pm1 -= 3;

                                    // J = 47 + 3*(I-3), so default J to 47.
                                    int J = 47;
                                    if (i4mx <= 3)       J = 47;
                                    else if (i4mx <= 4)  J = 50;
                                    else if (i4mx == 5)  J = 53;
                                    else if (i4mx == 6)  J = 56;
                                    else if (i4mx == 7)  J = 59;
                                    else                 J = 62;

                                    // The raw score is converted to a percentage of J, rounded and
                                    // capped at 100. For example, a raw 40 with J 50 gives 80.
                                    pm1 = (int)(100.0f * (float)pm1 / (float)J + 0.5f);
                                    if (pm1 >= 100)
                                        pm1 = 100;

                                    // Families below 15, half of IPHMN, are dropped before the
                                    // costlier refinement.
                                    if (pm1 >= cons.IPHMN / 2)
                                    {
                                        // Root of the summed squares, then refine the base and correlate.
                                        if (X2 <= 0.0)
                                            X2 = 0.0;
                                        else
                                            X2 = Math.Sqrt(X2);

                                        // The base is refined again using only the members that
                                        // passed the tighter re-test.
                                        FQBase(km, harmonicPtrs, pkFreq, pkMag, ref pkm);
                                        CorrelateHarmonics(pkMag, km, harmonicPtrs, harmonicNums,
                                                           totalScore, pkMagNorm, out float corr);

                                        // Correlation above 5 adds 3 points per unit, at most 30,
                                        // and the total cannot pass 90 through this bonus. For
                                        // example, correlation 9 adds 12.
                                        if (corr >= 5.0f && pm1 < 90)
                                        {
                                            int delt = (int)((corr - 5.0f) * 3.0f + 0.5f);
                                            if (delt >= 30) delt = 30;
                                            pm1 += delt;
                                            if (pm1 > 90) pm1 = 90;
                                        }

                                        // Only families scoring at least 30 are offered to PutIn,
                                        // which may still reject them.
                                        if (pm1 >= cons.IPHMN)
                                        {
                                            // New pointer and number arrays are allocated for each
                                            // candidate, so handing them to Work does not share
                                            // them with later candidates.
                                            work.HarmonicPtrs = harmonicPtrs;
                                            work.HarmonicNums = harmonicNums;
                                            // 2 × delta-F becomes the frequency tolerance that
                                            // PutIn and its helpers use.
                                            PutIn(pkm, pm1, X2, km, iHi0, corr, freq, 2.0f * deltaF, work);
                                            useThisFamily = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // True if any candidate was offered to PutIn, whether or not PutIn kept it.
            return useThisFamily;
        }

        //-----------------------------------------------------------------------
        // Normalize peak magnitudes.
        //-----------------------------------------------------------------------
        private static float PeakNorm(float[] pkMag, out float[] pkMagNorm)
        {
            // The minimum and maximum are taken over positive magnitudes only; zero or negative
            // magnitudes get a normalized value of 0 below.
            float maxM;
            float minM  = 1.0e30f;
            maxM        = -1.0e30f;

            for (int i = 0; i < pkMag.Length; i++)
            {
                if (pkMag[i] > 0.0)
                {
                    if (pkMag[i] < minM)
                        minM = pkMag[i];
                    else if (pkMag[i] > maxM)
                        maxM = pkMag[i];
                }
            }

            float totalScore = 0.0f;
            // Maps the range onto 0 to 10. For example, with a minimum of 1 and a maximum of 6 the
            // scale is 2, so a magnitude of 3.5 becomes 5.
            float pkMagScale = 10.0f / (maxM - minM);

            Constants cons = new Constants();
            // The array is sized for 150 entries, matching the largest peak budget in GetPeaks, so
            // every peak index fits.
            pkMagNorm = new float[cons.SizeAPKX];

            for (int i = 0; i < pkMag.Length; i++)
            {
                if (pkMag[i] <= 0.0)
                {
                    pkMagNorm[i] = 0.0f;
                }
                else
                {
                    pkMagNorm[i] = (pkMag[i] - minM) * pkMagScale;
                    // The returned total is the sum of squared normalized magnitudes; it is the
                    // denominator in CorrelateHarmonics.
                    totalScore += pkMagNorm[i] * pkMagNorm[i];
                }
            }

            return totalScore;
        }

        //-----------------------------------------------------------------------
        // Estimate the harmonic fundamental frequency.
        // Updates fBaseFreq in place.
        //-----------------------------------------------------------------------
        private static void FQBase(int nValidHarmonics, int[] nHarmonicPtrs,
                                    float[] pkFreq, float[] pkMag, ref float fBaseFreq)
        {
            Constants cons = new Constants();
            // With no members the base is left unchanged.
            if (nValidHarmonics <= 0) return;

            float maxMag = -1.0f;
            for (int k = 0; k < nValidHarmonics; k++)
            {
                int idx = nHarmonicPtrs[k];
                if (idx != -1)
                {
                    float mA = Math.Abs(pkMag[idx]);
                    if (mA > maxMag)
                        maxMag = mA;
                }
            }

            // The loudest magnitude is divided by 5, so the loudest member gets weight 6 below and
            // a silent one gets weight 1.
            maxMag /= (float)cons.MaxPeakDivider;

            float xx  = 0.0f;
            float sum = 0.0f;
            for (int k = 0; k < nValidHarmonics; k++)
            {
                int idx = nHarmonicPtrs[k];
                if (idx != -1)
                {
                    // Each member contributes its frequency divided by its rounded harmonic
                    // number. For example, 30.2 Hz (harmonic 1, magnitude 10) and 59.8 Hz
                    // (harmonic 2, magnitude 5) with a reference of 2 give weights 6 and 3.5. The
                    // result is (6 × 30.2 + 3.5 × 29.9) / 9.5 ≈ 30.09.
                    float z1 = (float)Math.Round((double)(pkFreq[idx] / fBaseFreq));
                    float ev = pkMag[idx] / maxMag + 1.0f;
                    xx  += ev * pkFreq[idx] / z1;
                    sum += ev;
                }
            }

            // A zero weight sum leaves the base unchanged.
            if (sum > 0.0f)
                fBaseFreq = xx / sum;
        }

        //-----------------------------------------------------------------------
        // Measure harmonic family score.
        //-----------------------------------------------------------------------
        private static void CorrelateHarmonics(
            float[] pkMag, int nNumHarmonics, int[] nHarmonicPtrs, int[] nHarmonicNums,
            float totalScore, float[] pkMagNorm, out float fScore)
        {
            fScore = 0.0f;

            float sum  = 0.0f;

            // Only neighbouring members with consecutive harmonic numbers and positive normalized
            // magnitudes add their product.
            for (int j = 1; j < nNumHarmonics; j++)
            {
                if (nHarmonicNums[j] - nHarmonicNums[j - 1] == 1 &&
                    pkMagNorm[nHarmonicPtrs[j - 1]] > 0.0f &&
                    pkMagNorm[nHarmonicPtrs[j]] > 0.0f)
                {
                    sum += pkMagNorm[nHarmonicPtrs[j - 1]] * pkMagNorm[nHarmonicPtrs[j]];
                }
            }

            // The sum is scaled to a percentage of the total. For example, one pair with norms 5
            // and 4 adds 20, and with a total of 200 the score is 10.
            fScore = 100.0f * sum / totalScore;
        }

        //-----------------------------------------------------------------------
        // Add, replace, or evict a harmonic family in the working results.
        //-----------------------------------------------------------------------
        private static void PutIn(float fBaseFreq, int nScore, double dPow,
                                   int nValidHarmonics, int nNumHarmsGT1_16,
                                   float fCorr, float fRPS, float fDeltaFx2,
                                   Work work)
        {
            Constants cons = new Constants();
            // ist is the slot the new family goes into; it stays 0 for the first family. ipmin
            // receives the index of the lowest score when the table is full.
            int ist     = 0;
            int ipmin   = -1;

            WorkParms parms = new WorkParms(fBaseFreq, nScore, nNumHarmsGT1_16, fCorr,
                                            nValidHarmonics, dPow, fDeltaFx2);

            // The first family skips every comparison and goes straight into slot 0.
            if (work.NumHarmonicFamilies > 0)
            {
                // Try to update a matching family at the same base frequency.
                if (ReplaceFamily(work, parms, (float)cons.DeltaFQ))
                    return;

                // When all 5 slots are filled, a family that does not beat the lowest score is
                // dropped.
                if (work.NumHarmonicFamilies >= cons.MaxNumFamilies &&
                    nScore <= MinValue(work.Scores, work.NumHarmonicFamilies, out ipmin))
                    return;

                // The base is compared with the running speed. Ratios between 0.11 and 0.95 are
                // inverted, so a sub-harmonic becomes an integer: a base of 15 at speed 30 gives
                // 0.5, which becomes 2.
                float xy = fBaseFreq / fRPS;
                if (xy > cons.FractionInRangeLo && xy < cons.FractionInRangeHi)
                    xy = fRPS / fBaseFreq;

                float t = (float)Math.Round((double)xy);
                bool removedFamily = false;

                // The family is related to the running speed when that ratio is within 0.01 of an
                // integer.
                if (Math.Abs(xy - t) <= cons.DeltaFQ)
                {
                    float maxCorrMax      = 0.0f;
                    int   maxCorrMaxIndex = -1;
                    float harmOfMax       = 0.0f;

                    // This finds the best-correlated existing family whose base is also within
                    // 0.01 of a whole multiple of the running speed.
                    for (int k = 0; k < work.NumHarmonicFamilies; k++)
                    {
                        float hh = work.BaseFreqs[k] / fRPS;
                        float hf = (float)Math.Round((double)hh);
                        if (Math.Abs(hh - hf) <= cons.DeltaFQ &&
                            work.CorrIndices[k] > maxCorrMax)
                        {
                            maxCorrMaxIndex = k;
                            harmOfMax       = hf;
                            maxCorrMax      = work.CorrIndices[k];
                        }
                    }

                    if (maxCorrMaxIndex >= 0)
                    {
                        // A new family at the running speed itself is dropped only when it loses
                        // on correlation and score and also fails the correlation minimums. Even
                        // then it survives with correlation of at least 1 and a score above 40.
                        if (t == 1.0f)
                        {
                            bool keepNew = true;
                            if (!(fCorr >= maxCorrMax) && nScore <= work.Scores[maxCorrMaxIndex] &&
                                (!(fCorr >= cons.CorrMin) || !(fCorr >= cons.DeltaLo * maxCorrMax)))
                            {
                                keepNew = fCorr >= 0.5 * cons.CorrMin &&
                                          nScore > cons.NumForRPS;
                            }

                            if (!keepNew)
                                return;
                        }
                        else
                        {
                            // Any other speed-related family is dropped when its correlation is
                            // below 65% of the best, or below 2 and below the best. Otherwise
                            // MarkForRemoval may zero the best existing family.
                            if (fCorr < cons.DeltaLo * maxCorrMax ||
                                (fCorr < cons.CorrMin && fCorr < maxCorrMax))
                            {
                                return;
                            }
                            MarkForRemoval(work, parms, maxCorrMax, harmOfMax, maxCorrMaxIndex);
                        }

                        // Zeroed families are compacted out and a slot is opened at the sorted
                        // position for the new family.
                        ist            = RemoveFamily(work, parms);
                        removedFamily  = true;
                    }
                }

                if (!removedFamily)
                {
                    // Without a speed-related match, existing families at multiples of the new
                    // base are checked first, then families the new base is a multiple of.
                    bool toRemove = FindRelated(work, parms);
                    if (!toRemove)
                        return;

                    if (!ReplaceExistingWithNew(work, parms, out ist))
                        return;
                }
            }

            AddFamily(work, ist, ipmin, parms);
        }

        //-----------------------------------------------------------------------
        // Push a family into the slot at index nIST (insert-sorted by frequency).
        //-----------------------------------------------------------------------
        private static void AddFamily(Work work, int nIST, int nIPMIN, WorkParms parms)
        {
            Constants cons = new Constants();
            // The count is raised before writing. RemoveFamily or ReplaceExistingWithNew has
            // already shifted later entries up, so nIST is free to overwrite.
            work.NumHarmonicFamilies++;
            work.BaseFreqs[nIST]   = parms.BaseFreq;
            work.Scores[nIST]      = parms.Score;
            work.NumBigHarms[nIST] = parms.NumBigHarms;
            work.CorrIndices[nIST] = parms.Corr;
            work.NumHarmonics[nIST]= parms.ValidHarmonics;
            work.Energies[nIST]    = (float)parms.Pow;

            // ipmin is moved along with the entry it points at when the insert shifted that entry
            // up; it is recomputed below before it is used again.
            if (nIST <= nIPMIN)
                nIPMIN++;

            // Compact: remove any entries with zero score.
            int outIdx = -1;
            // Zero scores mark families that MarkForRemoval, FindRelated or ReplaceExistingWithNew
            // evicted; they are dropped here.
            for (int k = 0; k < work.NumHarmonicFamilies; k++)
            {
                if (work.Scores[k] > 0)
                {
                    outIdx++;
                    work.BaseFreqs[outIdx]   = work.BaseFreqs[k];
                    work.Scores[outIdx]      = work.Scores[k];
                    work.NumBigHarms[outIdx] = work.NumBigHarms[k];
                    work.CorrIndices[outIdx] = work.CorrIndices[k];
                    work.NumHarmonics[outIdx]= work.NumHarmonics[k];
                    work.Energies[outIdx]    = work.Energies[k];
                }
            }

            work.NumHarmonicFamilies = outIdx + 1;

            // With more than 5 families, the lowest score is dropped by shifting the later entries
            // down over it. For example, with 6 families and the minimum at index 2, entries 3 to
            // 5 move to 2 to 4. When the minimum is last, truncation alone drops it.
            if (work.NumHarmonicFamilies > cons.MaxNumFamilies)
            {
                MinValue(work.Scores, work.NumHarmonicFamilies, out nIPMIN);
                if (nIPMIN + 1 != work.NumHarmonicFamilies)
                {
                    for (int k = nIPMIN; k < cons.MaxNumFamilies; k++)
                    {
                        work.BaseFreqs[k]   = work.BaseFreqs[k + 1];
                        work.Scores[k]      = work.Scores[k + 1];
                        work.NumBigHarms[k] = work.NumBigHarms[k + 1];
                        work.CorrIndices[k] = work.CorrIndices[k + 1];
                        work.NumHarmonics[k]= work.NumHarmonics[k + 1];
                        work.Energies[k]    = work.Energies[k + 1];
                    }
                }
                work.NumHarmonicFamilies = cons.MaxNumFamilies;
            }
        }

        //-----------------------------------------------------------------------
        // Replace a family whose base frequency coincides (within deltaFQ) with
        // the input parameters.  Returns true if a matching family was found.
        //-----------------------------------------------------------------------
        private static bool ReplaceFamily(Work work, WorkParms parms, float fDeltaFQ)
        {
            bool found = false;
            for (int i = 0; i < work.NumHarmonicFamilies; i++)
            {
                // A match needs a ratio within 0.01 of 1 and a distance of at most 2 × DeltaFx2.
                // With delta-F 0.5, DeltaFx2 is 1, so the limit is 2 Hz.
                float df = Math.Abs(parms.BaseFreq - work.BaseFreqs[i]);
                float hh = parms.BaseFreq / work.BaseFreqs[i];
                float hf = (float)Math.Round((double)hh);

                if (hf == 1.0f && Math.Abs(hh - hf) <= fDeltaFQ && df <= 2.0f * parms.DeltaFx2)
                {
                    // The existing entry is overwritten when the new family correlates better and
                    // also has a higher score, or has at most two fewer harmonics; or when it
                    // correlates more than 10% better with a score no more than 4 below.
                    if ((parms.Corr > work.CorrIndices[i]  && parms.Score >  work.Scores[i])  ||
                        (parms.Corr > work.CorrIndices[i]  && parms.ValidHarmonics >= work.NumHarmonics[i] - 2) ||
                        (parms.Corr > 1.1f * work.CorrIndices[i] && parms.Score + 5 > work.Scores[i]))
                    {
                        work.Scores[i]       = parms.Score;
                        work.BaseFreqs[i]    = parms.BaseFreq;
                        work.NumBigHarms[i]  = parms.NumBigHarms;
                        work.CorrIndices[i]  = parms.Corr;
                        work.NumHarmonics[i] = parms.ValidHarmonics;
                        work.Energies[i]     = (float)parms.Pow;
                    }
                    // A match returns true even when nothing was overwritten, so PutIn then
                    // discards the new family.
                    found = true;
                    break;
                }
            }

            return found;
        }

        //-----------------------------------------------------------------------
        // Mark a family for removal (Scores[k] = 0) if corr is strong enough.
        //-----------------------------------------------------------------------
        private static void MarkForRemoval(Work work, WorkParms parms,
                                            float fMaxCorr, float fHarmOfMax, int nMaxCorrIndex)
        {
            Constants cons = new Constants();
            bool markIt = false;

            // The existing family is marked when the new correlation is over 1.35 times its
            // correlation, or when its correlation is under 2 and the new one is higher.
            if (parms.Corr > cons.DeltaHi * fMaxCorr ||
               (fMaxCorr < cons.CorrMin && parms.Corr > fMaxCorr))
            {
                markIt = true;
            }

            // The mark is vetoed when the existing correlation is at least 4, when the existing
            // score is higher, or when the existing family sits at the running speed and the new
            // family has correlation of at least 1 and a score above 40.
            if (fMaxCorr >= 2.0 * cons.CorrMin ||
                work.Scores[nMaxCorrIndex] > parms.Score ||
               (fHarmOfMax == 1.0f && parms.Corr >= 0.5 * cons.CorrMin && parms.Score > cons.NumForRPS))
            {
                markIt = false;
            }

            // A zero score is how RemoveFamily recognizes the entry to drop.
            if (markIt)
                work.Scores[nMaxCorrIndex] = 0;
        }

        //-----------------------------------------------------------------------
        // Remove all zero-scored entries and open a gap at the correct sorted
        // position; returns that position.
        //-----------------------------------------------------------------------
        private static int RemoveFamily(Work work, WorkParms parms)
        {
            // Families with positive scores are kept in order; zero-scored ones are squeezed out.
            int outIdx = -1;
            for (int k = 0; k < work.NumHarmonicFamilies; k++)
            {
                if (work.Scores[k] > 0)
                {
                    outIdx++;
                    work.BaseFreqs[outIdx]   = work.BaseFreqs[k];
                    work.Scores[outIdx]      = work.Scores[k];
                    work.NumBigHarms[outIdx] = work.NumBigHarms[k];
                    work.CorrIndices[outIdx] = work.CorrIndices[k];
                    work.NumHarmonics[outIdx]= work.NumHarmonics[k];
                    work.Energies[outIdx]    = work.Energies[k];
                }
            }

            work.NumHarmonicFamilies = outIdx + 1;
            // The slot defaults to the end when no stored base is higher.
            int nIST = work.NumHarmonicFamilies;

            if (work.NumHarmonicFamilies > 0)
            {
                int i = 0;
                for (; i < work.NumHarmonicFamilies; i++)
                {
                    // The first higher base becomes the slot, and it and every later entry move up
                    // one. For example, with bases 10, 30, 60 and a new base of 40, the slot is 2
                    // and the entry for 60 moves to 3.
                    if (work.BaseFreqs[i] > parms.BaseFreq)
                    {
                        nIST = i;
                        if (nIST + 1 > work.NumHarmonicFamilies)
                            break;

                        for (int k = work.NumHarmonicFamilies - 1; k >= nIST; k--)
                        {
                            work.BaseFreqs[k + 1]   = work.BaseFreqs[k];
                            work.Scores[k + 1]      = work.Scores[k];
                            work.NumBigHarms[k + 1] = work.NumBigHarms[k];
                            work.CorrIndices[k + 1] = work.CorrIndices[k];
                            work.NumHarmonics[k + 1]= work.NumHarmonics[k];
                            work.Energies[k + 1]    = work.Energies[k];
                        }
                        break;
                    }
                }
            }

            return nIST;
        }

        //-----------------------------------------------------------------------
        // Find existing families that are harmonic multiples of parms.
        // Returns false if the new family should be rejected.
        //-----------------------------------------------------------------------
        private static bool FindRelated(Work work, WorkParms parms)
        {
            Constants cons = new Constants();
            bool toRemove = false;
            bool useThisFamily = true;

            for (int i = 0; i < work.NumHarmonicFamilies; i++)
            {
                // Only existing families at a multiple of the new base are checked. For example, a
                // new base of 30 and an existing one of 90 give t = 3.
                float xy = work.BaseFreqs[i] / parms.BaseFreq;
                float t  = (float)Math.Round((double)xy);

                if (t <= 1.0f) continue;

                float dxy  = Math.Abs(xy - t);
                float dFQ  = Math.Abs(t * parms.BaseFreq - work.BaseFreqs[i]);

                // Related means a ratio within 0.01 of an integer and within DeltaFx2 Hz of that
                // multiple of the new base.
                if (dxy <= cons.DeltaFQ && dFQ <= parms.DeltaFx2)
                {
                    // The new family is rejected outright unless it correlates at least as well,
                    // scores higher, or has correlation of at least 2 and at least 65% of the
                    // existing one.
                    useThisFamily = parms.Corr >= work.CorrIndices[i] ||
                                    parms.Score > work.Scores[i] ||
                                    (parms.Corr >= cons.CorrMin &&
                                     parms.Corr >= cons.DeltaLo * work.CorrIndices[i]);

                    if (!useThisFamily)
                        return false;

                    // At most one related family is evicted per call, and only when it correlates
                    // clearly worse, its correlation is below 4, and its score is not higher.
                    if (!toRemove)
                    {
                        if (parms.Corr > cons.DeltaHi * work.CorrIndices[i] ||
                           (work.CorrIndices[i] < cons.CorrMin &&
                            parms.Corr > work.CorrIndices[i]))
                        {
                            if (!(work.CorrIndices[i] >= 2.0 * cons.CorrMin) &&
                                work.Scores[i] <= parms.Score)
                            {
                                work.Scores[i] = 0;
                                toRemove = true;
                            }
                        }
                    }
                }
            }

            // The evicted entry is compacted out. This keeps every nonzero score, so only the
            // entry just zeroed is removed.
            if (toRemove)
            {
                int outIdx = -1;
                for (int k = 0; k < work.NumHarmonicFamilies; k++)
                {
                    if (work.Scores[k] != 0)
                    {
                        outIdx++;
                        work.BaseFreqs[outIdx]   = work.BaseFreqs[k];
                        work.Scores[outIdx]      = work.Scores[k];
                        work.NumBigHarms[outIdx] = work.NumBigHarms[k];
                        work.CorrIndices[outIdx] = work.CorrIndices[k];
                        work.NumHarmonics[outIdx]= work.NumHarmonics[k];
                        work.Energies[outIdx]    = work.Energies[k];
                    }
                }
                work.NumHarmonicFamilies = outIdx + 1;
            }

            // True also when no family was related at all.
            return useThisFamily;
        }

        //-----------------------------------------------------------------------
        // Replace an existing family that is a harmonic multiple of parms with
        // the new family at the correct sorted position.
        //-----------------------------------------------------------------------
        private static bool ReplaceExistingWithNew(Work work, WorkParms parms, out int nIST)
        {
            Constants cons = new Constants();
            // The slot defaults to the end when no stored base is higher.
            nIST = work.NumHarmonicFamilies;
            bool useThisFamily = true;

            for (int i = 0; i < work.NumHarmonicFamilies; i++)
            {
                // This is the reverse of FindRelated: it checks whether the new base is a multiple
                // of an existing one. An exact match, t = 1, is left alone here.
                float xy = parms.BaseFreq / work.BaseFreqs[i];
                float t  = (float)Math.Round((double)xy);

                if (t >= 1.0f)
                {
                    float dxy  = Math.Abs(xy - t);
                    float dFQ  = Math.Abs(parms.BaseFreq - work.BaseFreqs[i] * t);

                    if (dxy <= cons.DeltaFQ && dFQ <= parms.DeltaFx2)
                    {
                        if (t != 1.0f)
                        {
                            // The same acceptance test as in FindRelated; failing it rejects the
                            // new family.
                            useThisFamily = parms.Corr >= work.CorrIndices[i] ||
                                            parms.Score > work.Scores[i] ||
                                            (parms.Corr >= cons.CorrMin &&
                                             parms.Corr >= cons.DeltaLo * work.CorrIndices[i]);

                            if (!useThisFamily)
                            {
                                // Breaking here leaves nIST at its current value, and PutIn
                                // returns without adding.
                                useThisFamily = false;
                                break;
                            }

                            bool toRemove = false;

                            // The lower existing family is evicted when the new one correlates
                            // clearly better, unless the existing correlation is at least 4 or its
                            // score is higher.
                            if (parms.Corr > cons.DeltaHi * work.CorrIndices[i] ||
                               (work.CorrIndices[i] < cons.CorrMin &&
                                parms.Corr > work.CorrIndices[i]))
                            {
                                toRemove = true;
                            }

                            if (work.CorrIndices[i] >= 2.0 * cons.CorrMin ||
                                work.Scores[i] > parms.Score)
                            {
                                toRemove = false;
                            }

                            // The zeroed entry is removed later by the compaction in AddFamily.
                            if (toRemove)
                                work.Scores[i] = 0;
                        }
                    }
                }

                // Scanning stops at the first higher base. That slot is opened by shifting later
                // entries up, so families above the new base are not checked here; FindRelated
                // already checked them.
                if (work.BaseFreqs[i] > parms.BaseFreq)
                {
                    nIST = i;
                    if (nIST + 1 > work.NumHarmonicFamilies)
                        break;

                    for (int k = work.NumHarmonicFamilies - 1; k >= nIST; k--)
                    {
                        work.BaseFreqs[k + 1]   = work.BaseFreqs[k];
                        work.Scores[k + 1]      = work.Scores[k];
                        work.NumBigHarms[k + 1] = work.NumBigHarms[k];
                        work.CorrIndices[k + 1] = work.CorrIndices[k];
                        work.NumHarmonics[k + 1]= work.NumHarmonics[k];
                        work.Energies[k + 1]    = work.Energies[k];
                    }
                    break;
                }
            }

            return useThisFamily;
        }

        //-----------------------------------------------------------------------
        // Final scan to identify and remove spurious families.
        //-----------------------------------------------------------------------
        private static void HarmonicScan(Work work, float fFreq)
        {
            // With one family or none there is nothing to compare, so pruning is skipped.
            if (work.NumHarmonicFamilies <= 1)
                return;

            Constants cons = new Constants();
            int numFamiliesGTMinimumScore = 0;
            // The minimum score is 40.
            int minimumScoreValue         = cons.MinimumScore;
            int maxScore                  = 0;

            for (int i = 0; i < work.NumHarmonicFamilies; i++)
            {
                if (work.Scores[i] >= minimumScoreValue)
                    numFamiliesGTMinimumScore++;
            }

            // When no family reaches 40, correlation of at least 1 adds 5 and correlation of at
            // least 2 adds 5 more. If still none qualifies, the threshold drops to the highest
            // score, so at least the best family survives. For example, scores 30 and 35 with
            // correlations 2.5 and 0.5 become 40 and 35, and only the first passes.
            if (numFamiliesGTMinimumScore <= 0)
            {
                maxScore = 0;
                for (int i = 0; i < work.NumHarmonicFamilies; i++)
                {
                    if (work.CorrIndices[i] >= 1.0f) work.Scores[i] += 5;
                    if (work.CorrIndices[i] >= 2.0f) work.Scores[i] += 5;

                    if (work.Scores[i] >= minimumScoreValue)
                        numFamiliesGTMinimumScore++;

                    if (work.Scores[i] > maxScore)
                        maxScore = work.Scores[i];
                }

                if (numFamiliesGTMinimumScore <= 0)
                    minimumScoreValue = maxScore;
            }

            // Keep families at or above the minimum score and those near the running speed.
            int i1       = -1;
            int max1Idx  = 0;
            for (int j = 0; j < work.NumHarmonicFamilies; j++)
            {
                // Families within 1% of the running speed are kept whatever their score; max1Idx
                // remembers the last such one so the multiple check below spares it.
                float fqratio = Math.Abs(1.0f - (work.BaseFreqs[j] / fFreq));

                if (work.Scores[j] >= minimumScoreValue || fqratio <= cons.DeltaFQ)
                {
                    i1++;
                    work.BaseFreqs[i1]   = work.BaseFreqs[j];
                    work.Scores[i1]      = work.Scores[j];
                    work.NumBigHarms[i1] = work.NumBigHarms[j];
                    work.CorrIndices[i1] = work.CorrIndices[j];
                    work.NumHarmonics[i1]= work.NumHarmonics[j];
                    work.Energies[i1]    = work.Energies[j];

                    if (fqratio <= cons.DeltaFQ)
                        max1Idx = i1;
                }
            }
            // Kept entries are compacted to the front in their original order.
            work.NumHarmonicFamilies = i1 + 1;

            // Find the lowest-scored family; on ties prefer fewer harmonics, then lower energy.
            int nIST2acc  = 0;
            int MaxIndex2 = -1;
            // 1000 is a sentinel above any score, so the first family always becomes the initial
            // minimum.
            maxScore = 1000;

            for (int i = 0; i < work.NumHarmonicFamilies; i++)
            {
                bool skip = false;
                if (work.Scores[i] == maxScore)
                {
                    // On equal scores, the family with fewer harmonics is preferred as the one to
                    // delete, then the one with lower energy.
                    skip = work.NumHarmonics[i] > work.NumHarmonics[MaxIndex2] ||
                           (work.NumHarmonics[i] == work.NumHarmonics[MaxIndex2] &&
                            work.Energies[i] > work.Energies[MaxIndex2]);
                }

                if (!skip && work.Scores[i] <= maxScore)
                {
                    maxScore = work.Scores[i];
                    MaxIndex2 = i;
                }

                // nIST2acc ends one past the last family whose base is at most 97% of the running
                // speed.
                if (work.BaseFreqs[i] / fFreq <= cons.ScanDivideFactor)
                    nIST2acc = i + 1;
            }

            // The count becomes zero only when no family is left after the filtering above.
            if (MaxIndex2 < 0)
            {
                work.NumHarmonicFamilies = 0;
                return;
            }

            nIST2acc++;
            // With no family beyond that index plus one and at most 5 families, nothing more is
            // pruned.
            if (nIST2acc >= work.NumHarmonicFamilies && work.NumHarmonicFamilies <= cons.MaxNumFamilies)
                return;

            // The lowest-scored family is deleted only when there are more than 5 families and no
            // family was marked by the multiple checks.
            bool deleteMaxFamily = true;

            if (nIST2acc < work.NumHarmonicFamilies)
            {
                if (work.NumHarmonicFamilies <= cons.MaxNumFamilies)
                    deleteMaxFamily = false;

                // Mark with -1 families whose base frequency is a multiple of an
                // earlier, better-correlated family with a similar score.
                for (int i = 0; i < work.NumHarmonicFamilies - 1; i++)
                {
                    for (int j = i + 1; j < work.NumHarmonicFamilies; j++)
                    {
                        // The running-speed family is never marked as a multiple.
                        if (j == max1Idx) continue;
                        // Only a family that correlates worse than family i can be marked, and not
                        // when its correlation is at least 2 and above 65% of family i's.
                        if (work.CorrIndices[j] > work.CorrIndices[i]) continue;
                        if (work.CorrIndices[j] >= cons.CorrMin &&
                            work.CorrIndices[j] > cons.DeltaLo * work.CorrIndices[i])
                            continue;

                        // Family j is marked when its base is within 0.01 of an integer multiple
                        // of family i's base, or within 0.02 for multiples of 10 or more, and its
                        // score exceeds i's by at most 5. For example, 50.08 over 10 gives 5.008.
                        float xy  = work.BaseFreqs[j] / work.BaseFreqs[i];
                        float t   = (float)Math.Round((double)xy);
                        float dxy = Math.Abs(xy - t);

                        float fDelt = (float)cons.DeltaFQ;
                        if (t >= 10.0f) fDelt *= 2.0f;

                        int xnamo  = work.Scores[j] - work.Scores[i];
                        if (dxy <= fDelt && xnamo <= 5)
                        {
                            work.Scores[j] = -1;
                            deleteMaxFamily = false;
                        }
                    }
                }

                // The lowest-family deletion is cancelled again whenever there are at most 5
                // families.
                if (work.NumHarmonicFamilies <= cons.MaxNumFamilies)
                    deleteMaxFamily = false;

                // Same idea, checking against half the base frequency.
                for (int i = nIST2acc - 1; i < work.NumHarmonicFamilies - 1; i++)
                {
                    for (int j = i + 1; j < work.NumHarmonicFamilies; j++)
                    {
                        if (work.CorrIndices[j] > work.CorrIndices[i]) continue;
                        if (work.CorrIndices[j] >= (float)cons.CorrMin &&
                            work.CorrIndices[j] > (float)cons.DeltaLo * work.CorrIndices[i])
                            continue;

                        float xy  = work.BaseFreqs[j] / (work.BaseFreqs[i] * 0.5f);
                        float t   = (float)Math.Round((double)xy);
                        float dxy = Math.Abs(xy - t);

                        float fDelt = (float)cons.DeltaFQ;
                        if (t >= 20.0f) fDelt *= 2.0f;

                        // Family j is marked only when it has few harmonics compared with i and
                        // i's energy exceeds j's by more than 10%. For example, bases 30 and 45
                        // give t = 3; with 8 harmonics in i, j may have at most 3 × 8 / 2 - 2 =
                        // 10.
                        int harmcheck = ((int)t * work.NumHarmonics[i] / 2) - 2;
                        if (dxy <= fDelt && work.NumHarmonics[j] <= harmcheck &&
                            work.Energies[i] > 1.1f * work.Energies[j])
                        {
                            work.Scores[j] = -1;
                            deleteMaxFamily = false;
                        }
                    }
                }
            }

            // Final compaction: drop marked families and, if required, the lowest-scored one.
            int outIdx = -1;
            // Entries marked -1 are dropped, together with the lowest-scored one when deletion is
            // still enabled.
            for (int i = 0; i < work.NumHarmonicFamilies; i++)
            {
                if (work.Scores[i] >= 0)
                {
                    if (!deleteMaxFamily || MaxIndex2 != i)
                    {
                        outIdx++;
                        work.BaseFreqs[outIdx]   = work.BaseFreqs[i];
                        work.Scores[outIdx]      = work.Scores[i];
                        work.NumBigHarms[outIdx] = work.NumBigHarms[i];
                        work.CorrIndices[outIdx] = work.CorrIndices[i];
                        work.NumHarmonics[outIdx]= work.NumHarmonics[i];
                        work.Energies[outIdx]    = work.Energies[i];
                    }
                }
            }
            work.NumHarmonicFamilies = outIdx + 1;
        }

        //-----------------------------------------------------------------------
        // Build a HarmonicFamily array from the raw work data produced by
        // HarmonicPeaks().
        //
        // Also recomputes nHarmonicNums so that the returned families carry
        // their member harmonic numbers.
        //-----------------------------------------------------------------------
        private static HarmonicFamily[] HarmonicList(
            int nNumValidHarmonics,
            float[] fBaseFreqs, float[] fBasePkVals,
            float fFreq,
            float[] fPkFreqs, float[] fPkMags, int nPks,
            out int[] nHarmonicNums,
            int[] nScores,
            float fDeltaF)
        {
            Constants cons = new Constants();
            // This buffer is reused for every family, so the out value holds only the last
            // family's numbers plus leftovers from earlier ones.
            nHarmonicNums  = new int[cons.MaxHarmonicLocations];

            // The return is null rather than an empty array; GetHarmonicFamilies passes it through
            // unchanged.
            if (nNumValidHarmonics <= 0)
                return null;

            HarmonicFamily[] workFamily = new HarmonicFamily[nNumValidHarmonics];
            // The peaks are positive again and in ascending frequency, so the last one bounds the
            // harmonic walk.
            float fMaxFreq = Math.Abs(fPkFreqs[fPkFreqs.Length - 1]);

            for (int i = 0; i < nNumValidHarmonics; i++)
            {
                float fBase0  = fBaseFreqs[i];
                float fBPV0   = fBasePkVals[i];

                float x1 = fBase0;
                int   i1 = 1;
                int   ih = -1;
                float xx = 0.0f;
                int   nh = 0;       // last assigned harmonic number
                bool  done = false;

                for (int k = 0; k < nPks && !done; k++)
                {
                    while (true)
                    {
                        // Matching is tighter than in HarmonicLocate: under 0.9% and under one
                        // bin, both strict.
                        float tmin = fPkFreqs[k] / x1 - 1.0f;
                        float df   = Math.Abs(fPkFreqs[k] - x1);

                        if (Math.Abs(tmin) < cons.PctFreqForValidPeak && df < fDeltaF)
                        {
                            // Harmonic numbers must strictly increase, so the first peak matching
                            // a harmonic wins, unlike HarmonicLocate, which keeps the closest one.
                            float fx    = fPkFreqs[k] / fBase0;
                            int   ix    = (int)Math.Round((double)fx);
                            float tdiff = Math.Abs(fx - (float)Math.Round((double)fx));

                            if (tdiff <= cons.TestDiff && ix > nh)
                            {
                                ih++;
                                nHarmonicNums[ih] = ix;
                                nh = ix;
                                // Energy is accumulated over the member magnitudes.
                                xx += fPkMags[k] * fPkMags[k];

                                // Collection stops once all 60 slots are filled.
                                if (ih >= cons.MaxHarmonicLocations - 1)
                                {
                                    done = true;
                                    break;
                                }
                            }
                        }

                        // Move on to the next harmonic while this peak lies at or above it.
                        if (!(fPkFreqs[k] >= x1))
                            break;

                        // The walk steps to the next multiple of the base, and stops once that
                        // multiple passes the top peak.
                        i1++;
                        x1 = fBase0 * i1;
                        if (!(x1 <= fMaxFreq))
                        {
                            done = true;
                            break;
                        }
                    }
                }

                // The sum of squares becomes the root energy stored in the family.
                if (xx > 0.0)
                    xx = (float)Math.Sqrt(xx);

                // Only the harmonic numbers of this family are copied. When no peak matched, ih is
                // -1 and the array is empty.
                int[] harmonicNums = new int[ih + 1];
                Array.Copy(nHarmonicNums, harmonicNums, ih + 1);

                // Scores are indexed like the base frequencies because both come from the same
                // Work slots.
                workFamily[i] = new HarmonicFamily(
                    fBase0, fBPV0, xx, nScores[i], harmonicNums, fFreq);
            }

            return workFamily;
        }

        //-----------------------------------------------------------------------
        // Get only strong spectral peaks.
        //-----------------------------------------------------------------------
        private static void GetStrongPeaks(
            float[] fFreq, float[] fMag, float[] fPv,
            out float[] fFreqS, out float[] fMagS, out float[] fPvS, int nPks)
        {
            List<float> magArray  = new List<float>();
            List<float> freqArray = new List<float>();
            List<float> valArray  = new List<float>();

            int m;
            {
                // Peaks with a frequency of exactly 0 also count as unrejected here.
                m = fFreq.Length;
                int kk = 0;
                for (; kk < m; kk++)
                {
                    if (fFreq[kk] >= 0.0)
                    {
                        magArray.Add(fMag[kk]);
                        freqArray.Add(fFreq[kk]);
                        valArray.Add(fPv[kk]);
                    }
                }
            }

            int mm = freqArray.Count;
            // Only the first nPks unrejected peaks in input order are kept.
            if (mm > nPks)
                mm = nPks;

            fFreqS = new float[mm];
            fMagS  = new float[mm];
            fPvS   = new float[mm];

            freqArray.CopyTo(0, fFreqS, 0, mm);
            magArray.CopyTo(0, fMagS, 0, mm);
            valArray.CopyTo(0, fPvS, 0, mm);
        }

        //-----------------------------------------------------------------------
        // Smallest of the first nNum values; nIdx receives its index.
        //-----------------------------------------------------------------------
        private static int MinValue(int[] nArray, int nNum, out int nIdx)
        {
            // An empty range returns 0 with index 0.
            int minValue = 0;
            nIdx = 0;

            if (nNum >= nArray.Length)
                nNum = nArray.Length;

            if (nNum >= 1)
            {
                minValue = nArray[0];
                for (int i = 0; i < nNum; i++)
                {
                    // The strict comparison returns the first minimum on ties.
                    if (nArray[i] < minValue)
                    {
                        minValue = nArray[i];
                        nIdx = i;
                    }
                }
            }

            return minValue;
        }

        //-----------------------------------------------------------------------
        // Minimum and maximum of an array (both zero when it is empty).
        //-----------------------------------------------------------------------
        private static void MinAndMax(float[] fArray, out float fMin, out float fMax)
        {
            // Both results are 0 for a null or empty array.
            fMin = 0.0f;
            fMax = 0.0f;

            if (fArray != null && fArray.Length != 0)
            {
                fMin = fArray[0];
                fMax = fArray[0];
                for (int i = 0; i < fArray.Length; i++)
                {
                    if (fArray[i] < fMin)
                        fMin = fArray[i];
                    if (fArray[i] > fMax)
                        fMax = fArray[i];
                }
            }
        }

        //-----------------------------------------------------------------------
        // Count the positive values that do not exceed fMaxAllowed.
        //-----------------------------------------------------------------------
        private static int CountPositive(float[] fValues, float fMaxAllowed)
        {
            int count = 0;

            if (fValues != null && fValues.Length != 0)
            {
                for (int i = 0; i < fValues.Length; i++)
                {
                    // Zero, rejected (negative) and out-of-range values are not counted.
                    if (fValues[i] <= fMaxAllowed && fValues[i] > 0.0f)
                        count++;
                }
            }

            return count;
        }

        //-----------------------------------------------------------------------
        // Undo the negative marking of peak frequencies.
        //-----------------------------------------------------------------------
        private static void MakeFreqsPositive(float[] pkFreq)
        {
            for (int i = 0; i < pkFreq.Length; i++)
            {
                // This restores the peaks that PeakCheck rejected by negating them.
                if (pkFreq[i] < 0.0f)
                    pkFreq[i] = -pkFreq[i];
            }
        }

        // Compares floats in descending order.
        private class CompareReverse : IComparer
        {
            public int Compare(object x, object y)
            {
                // The arguments are swapped to sort in descending order: Compare(5, 3) gives -1,
                // so 5 sorts first. Unboxing to float throws for any other boxed type.
                float tx = (float)y;
                float ty = (float)x;
                int l = 0;
                if (tx > ty)
                    l = 1;
                else if (tx < ty)
                    l = -1;
                return l;
            }
        }


        //-----------------------------------------------------------------------
        // Working state for one GetHarmonicFamilies() call.
        //-----------------------------------------------------------------------
        public class Work
        {
            private int   m_nNumValidHarmonics;
            private int   m_nNumBest;
            /// <summary>
            /// Only the first NumHarmonicFamilies entries of each per-family array are valid.
            /// </summary>
            private int   m_nNumHarmonicFamilies;
            /// <summary>
            /// These are replaced by each family HarmonicLocate passes to PutIn, so they hold the
            /// latest family's member indexes and harmonic numbers.
            /// </summary>
            private int[]   m_nHarmonicPtrs;
            private int[]   m_nHarmonicNums;
            private int[]   m_nNumHarmonics;
            private float[]  m_fBaseFreqs;
            private float[]  m_fBasePkVal;
            private int[]   m_nScores;
            private int[]   m_nNumBigHarms;
            private float[]  m_fEnergies;
            private float[]  m_fCorrIndices;
            private float[]  m_fBestFreqs;
            private float[]  m_fBestPkVal;
            private float[]  m_fBestMags;

            internal int NumValidHarmonics
            {
                get { return m_nNumValidHarmonics; }
                set { m_nNumValidHarmonics = value; }
            }

            public int NumBest
            {
                get { return m_nNumBest; }
                set { m_nNumBest = value; }
            }

            public int NumHarmonicFamilies
            {
                get { return m_nNumHarmonicFamilies; }
                set { m_nNumHarmonicFamilies = value; }
            }

            public int[] HarmonicPtrs
            {
                get { return m_nHarmonicPtrs; }
                set { m_nHarmonicPtrs = value; }
            }

            public int[] HarmonicNums
            {
                get { return m_nHarmonicNums; }
                set { m_nHarmonicNums = value; }
            }

            public float[] BestFreqs
            {
                get { return m_fBestFreqs; }
                set { m_fBestFreqs = value; }
            }

            public float[] BestPkValRatios
            {
                get { return m_fBestPkVal; }
                set { m_fBestPkVal = value; }
            }

            public float[] BestMags
            {
                get { return m_fBestMags; }
                set { m_fBestMags = value; }
            }

            public float[] BaseFreqs
            {
                get { return m_fBaseFreqs; }
                set { m_fBaseFreqs = value; }
            }

            public float[] BasePkValRatios
            {
                get { return m_fBasePkVal; }
                set { m_fBasePkVal = value; }
            }

            public float[] CorrIndices
            {
                get { return m_fCorrIndices; }
                set { m_fCorrIndices = value; }
            }

            public int[] Scores
            {
                get { return m_nScores; }
                set { m_nScores = value; }
            }

            public int[] NumHarmonics
            {
                get { return m_nNumHarmonics; }
                set { m_nNumHarmonics = value; }
            }

            public int[] NumBigHarms
            {
                get { return m_nNumBigHarms; }
                set { m_nNumBigHarms = value; }
            }

            public float[] Energies
            {
                get { return m_fEnergies; }
                set { m_fEnergies = value; }
            }

            public Work()
            {
	            // The per-family arrays hold 11 entries although at most 5 families are kept. The
	            // spare room lets the shifts in RemoveFamily and ReplaceExistingWithNew move an
	            // entry up past the fifth slot.
	            m_nHarmonicPtrs = new int[60];
	            m_nHarmonicNums = new int[60];
	            m_nNumHarmonics = new int[11];
	            m_fBaseFreqs    = new float[11];
	            m_fBasePkVal    = new float[11];
	            m_nScores       = new  int[11];
	            m_nNumBigHarms  = new  int[11];
	            m_fEnergies     = new float[11];
	            m_fCorrIndices  = new float[11];
	            // 50 matches the MaxBestPks cap that HarmonicPeaks applies before copying into
	            // these arrays.
	            m_fBestFreqs    = new float[50];
	            m_fBestMags     = new float[50];
            }
        }

        // Carries the candidate family attributes through PutIn() and its helpers.
        private class WorkParms
        {
            private float m_fBaseFreq;       // Estimated fundamental.
            private int   m_nScore;          // Family rank score.
            private int   m_nNumBigHarms;    // Count of strong members.
            private float m_fCorr;           // Correlation of common member peaks.
            private int   m_nValidHarmonics; // Valid harmonic count.
            private double m_dPow;           // Root sum of harmonic magnitudes squared.
            private float m_fDeltaFx2;       // DeltaF (=SpecResolution) * 2.

            public float BaseFreq
            {
                get { return m_fBaseFreq; }
                set { m_fBaseFreq = value; }
            }

            public float Corr
            {
                get { return m_fCorr; }
                set { m_fCorr = value; }
            }

            public double Pow
            {
                get { return m_dPow; }
                set { m_dPow = value; }
            }

            public int Score
            {
                get { return m_nScore; }
                set { m_nScore = value; }
            }

            public int NumBigHarms
            {
                get { return m_nNumBigHarms; }
                set { m_nNumBigHarms = value; }
            }

            public int ValidHarmonics
            {
                get { return m_nValidHarmonics; }
                set { m_nValidHarmonics = value; }
            }

            public float DeltaFx2
            {
                get { return m_fDeltaFx2; }
                set { m_fDeltaFx2 = value; }
            }

            public WorkParms(float fBaseFreq, int nScore, int nNumBigHarms, float fCorr,
                             int nValidHarmonics, double dPow, float fDeltaFx2)
            {
                // DeltaFx2 arrives as 2 × delta-F from HarmonicLocate; ReplaceFamily doubles it
                // again for its own tolerance.
                m_fBaseFreq      = fBaseFreq;
                m_nScore         = nScore;
                m_nNumBigHarms   = nNumBigHarms;
                m_fCorr          = fCorr;
                m_nValidHarmonics= nValidHarmonics;
                m_dPow           = dPow;
                m_fDeltaFx2      = fDeltaFx2;
            }
        }

        //-----------------------------------------------------------------------
        // Named constants.
        //-----------------------------------------------------------------------
        private class Constants
        {
            /// <summary>
            /// Spectrum segmentation and the peak budget of one peak per 8 bins, clamped to the
            /// range 75 to 150, are used by GetPeaks.
            /// </summary>
            private const int m_nMinPksInFamily            = 5;
            private const int m_nMaxPeaks                  = 150;
            private const int m_nMinPeaks                  = 75;
            private const int m_nSpecLengthDivisor         = 8;
            private const int m_nDivisionsForPeakSearch    = 3;
            /// <summary>
            /// The floor applied to peak-to-valley ratios, as a fraction of the weakest peak.
            /// </summary>
            private const double m_dPkCheckLoMultiplier    = 0.000000001; // 10^-9
            private const double m_dPkCheckHiCheck         = 20;    // dB below the strongest peak
            private const double m_dPkCheckLoCheck         = 30;    // dB above the weakest peak
            private const double m_dPkCheckVALUCheck       = 2;
            /// <summary>
            /// The table of kept families holds at most this many; GetHarmonicFamilies also rejects
            /// larger caps.
            /// </summary>
            private const int m_nMaxNumFamilies            = 5;
            private const int m_nMaxHarmonicLocations      = 60;
            private const double m_dFmaxFraction           = 0.8;
            private const double m_dFractionOfGoodPks      = 0.4;
            private const int m_nMinGoodPks                = 25;
            private const double m_dThreshOfGoodPks        = 0.05;
            private const double m_dFreqFraction           = 0.8;
            private const double m_dFloMultiplierForSubHarmonics = 3.0;
            private const double m_dFhiMultiplierForSubHarmonics = 0.85;
            private const int m_nMaxRangesToCheck          = 6;
            private const int m_nMaxBestPks                = 50;
            private const int m_nMinBestPks                = 15;
            private const double m_dBestPksHiFreqMultiplier= 7;
            private const int m_nBestPksNUMPK              = 5;
            /// <summary>
            /// Relative and absolute tolerances for deciding that a peak is a harmonic;
            /// HarmonicLocate's first match doubles the relative one to 1.8%.
            /// </summary>
            private const double m_dPctFreqForValidPeak    = 0.009;
            private const double m_dTestDiff               = 0.02;
            private const int m_nMaxHarmonicAllowed        = 110;
            private const double m_dMaxFreqMultiplier      = 50.5;
            /// <summary>
            /// The minimum percentage score for a family to be stored; half of it gates refinement.
            /// </summary>
            private const int m_nIPHMN                     = 30;
            private const double m_dAmpDivider             = 16;
            private const double m_dTestMultiplier         = 3.1;
            private const double m_dMaxPeakDivider         = 5;
            private const int m_nMaxPeaksCorr              = 100;
            /// <summary>
            /// Equal to MaxPeaks, so the normalized magnitude array can index every peak.
            /// </summary>
            private const int m_nSizeAPKX                  = 150;
            private const double m_dDeltaLo                = 0.65;
            private const double m_dDeltaHi                = 1.35;
            private const double m_dCorrMin                = 2.0;
            /// <summary>
            /// The ratio tolerance for treating two frequencies as the same or as integer
            /// multiples.
            /// </summary>
            private const double m_dDeltaFQ                = 0.01;
            /// <summary>
            /// Ratios of base to running speed in this range are inverted to test for
            /// sub-harmonics.
            /// </summary>
            private const double m_dFractionInRangeLo      = 0.11;
            private const double m_dFractionInRangeHi      = 0.95;
            private const int m_nNumForRPS                 = 40;
            private const int m_nMinimumScore              = 40;
            private const double m_dScanDivideFactor       = 0.97;
            /// <summary>
            /// Column indexes of the peak table: magnitude is in column 0 and frequency in column
            /// 1.
            /// </summary>
            private const int m_nFREQ                      = 1;
            private const int m_nMAG                       = 0;

            public double FmaxFraction            { get { return m_dFmaxFraction; } }
            public int    MinPksInFamily          { get { return m_nMinPksInFamily; } }
            public int    MaxPeaks                { get { return m_nMaxPeaks; } }
            public int    MinPeaks                { get { return m_nMinPeaks; } }
            public int    SpecLengthDivisor       { get { return m_nSpecLengthDivisor; } }
            public int    DivisionsForPeakSearch  { get { return m_nDivisionsForPeakSearch; } }
            public int    MAG                     { get { return m_nMAG; } }
            public int    FREQ                    { get { return m_nFREQ; } }
            public double PkCheckLoMultiplier     { get { return m_dPkCheckLoMultiplier; } }
            public double PkCheckLoCheck          { get { return m_dPkCheckLoCheck; } }
            public double PkCheckHiCheck          { get { return m_dPkCheckHiCheck; } }
            public double PkCheckVALUCheck        { get { return m_dPkCheckVALUCheck; } }
            public int    MaxNumFamilies          { get { return m_nMaxNumFamilies; } }
            public int    MaxHarmonicLocations    { get { return m_nMaxHarmonicLocations; } }
            public double FractionOfGoodPks       { get { return m_dFractionOfGoodPks; } }
            public int    MinGoodPks              { get { return m_nMinGoodPks; } }
            public double ThreshOfGoodPks         { get { return m_dThreshOfGoodPks; } }
            public int    MaxBestPks              { get { return m_nMaxBestPks; } }
            public int    MinBestPks              { get { return m_nMinBestPks; } }
            public double FreqFraction            { get { return m_dFreqFraction; } }
            public double BestPksHiFreqMultiplier { get { return m_dBestPksHiFreqMultiplier; } }
            public int    BestPksNUMPK            { get { return m_nBestPksNUMPK; } }
            public double FloMultiplierForSubHarmonics { get { return m_dFloMultiplierForSubHarmonics; } }
            public double FhiMultiplierForSubHarmonics { get { return m_dFhiMultiplierForSubHarmonics; } }
            public int    MaxRangesToCheck        { get { return m_nMaxRangesToCheck; } }
            public double PctFreqForValidPeak     { get { return m_dPctFreqForValidPeak; } }
            public double TestDiff                { get { return m_dTestDiff; } }
            public double MaxFreqMultiplier       { get { return m_dMaxFreqMultiplier; } }
            public int    MaxHarmonicAllowed      { get { return m_nMaxHarmonicAllowed; } }
            public int    IPHMN                   { get { return m_nIPHMN; } }
            public double AmpDivider              { get { return m_dAmpDivider; } }
            public double TestMultiplier          { get { return m_dTestMultiplier; } }
            public double MaxPeakDivider          { get { return m_dMaxPeakDivider; } }
            public int    MaxPeaksCorrelation     { get { return m_nMaxPeaksCorr; } }
            public int    SizeAPKX                { get { return m_nSizeAPKX; } }
            public double DeltaLo                 { get { return m_dDeltaLo; } }
            public double DeltaHi                 { get { return m_dDeltaHi; } }
            public double CorrMin                 { get { return m_dCorrMin; } }
            public double DeltaFQ                 { get { return m_dDeltaFQ; } }
            public double FractionInRangeLo       { get { return m_dFractionInRangeLo; } }
            public double FractionInRangeHi       { get { return m_dFractionInRangeHi; } }
            public int    NumForRPS               { get { return m_nNumForRPS; } }
            public int    MinimumScore            { get { return m_nMinimumScore; } }
            public double ScanDivideFactor        { get { return m_dScanDivideFactor; } }
        }
    }
}
