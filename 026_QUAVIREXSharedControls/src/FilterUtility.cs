/*
 * Builds the mask of frequency lines that survive a set of frequency filters for a waveform of a
 * given length. Line i stands for frequency i × base_frequency, where base_frequency is the frame
 * rate divided by the waveform length. All lines start included and each filter can only clear
 * lines, so several filters combine by intersection. The method returns whether any line is left.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ImageAccess;

namespace QUAVIREX.Shared.Controls
{
    public class FilterUtility
    {
        public static bool CalculateLinesToInclude(RecordingProperties recProps, List<FilterDefinition> listFreqFilters, int wfrmLength,
            out bool[] linesToInclude)
        {
            // Example: 100 frames per second over 200 samples gives a base_frequency of 0.5, so
            // the 100 lines cover 0 to 49.5.
            double base_frequency = recProps.EffectiveFramerate / wfrmLength;

            // Only half the waveform length is kept, using integer division: 255 samples give 127
            // lines.
            int fftLength = wfrmLength / 2;
            linesToInclude = new bool[fftLength];

            #region Include All
            for (int i = 0; i < linesToInclude.Length; i++)
            {
                linesToInclude[i] = true;
            }
            #endregion

            #region Apply defined filters
            foreach (FilterDefinition filter in listFreqFilters)
            {
                // Example with base_frequency 0.5: a LowPass with HighCutoff 10 starts clearing at
                // index 20, so the 10 Hz line itself is excluded.
                if (filter.Type == QUAVIREX.Common.enFilterType.LowPass)
                {
                    // A LowPass filter clears lines from HighCutoff upward.
                    for (int i = (int)Math.Round(filter.HighCutoff / base_frequency); i < linesToInclude.Length; i++)
                    {
                        linesToInclude[i] = false;
                    }
                }
                else if (filter.Type == QUAVIREX.Common.enFilterType.HighPass)
                {
                    // A HighPass filter clears lines from 0 through LowCutoff. The upper index is
                    // clamped to the array.
                    int to = (int)Math.Round(filter.LowCutoff / base_frequency);
                    if (to > (linesToInclude.Length - 1))
                    {
                        to = linesToInclude.Length - 1;
                    }
                    for (int i = 0; i <= to; i++)
                    {
                        linesToInclude[i] = false;
                    }
                }
                else if (filter.Type == QUAVIREX.Common.enFilterType.BandPass)
                {
                    // BandPass clears both the HighPass range and the LowPass range, keeping only
                    // lines above the low cutoff index and below the high cutoff index.
                    int to = (int)Math.Round(filter.LowCutoff / base_frequency);
                    if (to > (linesToInclude.Length - 1))
                    {
                        to = linesToInclude.Length - 1;
                    }
                    for (int i = 0; i <= to; i++)
                    {
                        linesToInclude[i] = false;
                    }
                    for (int i = (int)Math.Round(filter.HighCutoff / base_frequency); i < linesToInclude.Length; i++)
                    {
                        linesToInclude[i] = false;
                    }
                }
                else // exclude band
                {
                    // Any other type clears the band from the low to the high cutoff index, both
                    // ends inclusive; only the upper index is clamped.
                    int from = (int)Math.Round(filter.LowCutoff / base_frequency);
                    int to = (int)Math.Round(filter.HighCutoff / base_frequency);
                    if (to > (linesToInclude.Length - 1))
                    {
                        to = linesToInclude.Length - 1;
                    }
                    for (int i = from; i <= to; i++)
                    {
                        linesToInclude[i] = false;
                    }
                }
            }
            #endregion

            // The caller repeats this same check on the returned array.
            bool hasIncl = false;
            for (int i = 0; i < fftLength; i++)
            {
                if (linesToInclude[i])
                {
                    hasIncl = true;
                    break;
                }
            }
            return hasIncl;
        }
    }
}
