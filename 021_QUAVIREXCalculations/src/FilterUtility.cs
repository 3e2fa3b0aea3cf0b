/*
 * Decides which frequency lines of a spectrum survive a list of frequency filters and reports
 * whether any line is left. Line i stands for frequency i * effectiveFrameRate / waveformLength,
 * and only the lines below half the waveform length are kept, which reach up to half the frame
 * rate. Every line starts included and each filter only clears a range, so filters never
 * re-include a line and the outcome is the intersection of all of them.
 */
using ImageAccess;
using QUAVIREX.Common;
using System;
using System.Collections.Generic;

namespace QUAVIREX.Calculations
{
    public class FilterUtility
    {
        public static bool CalculateLinesToInclude(double effectiveFrameRate, List<FilterDefinition> listFreqFilters, int waveformLength, out bool[] linesToInclude)
        {
            // Example: 100 frames/s over 200 samples gives 0.5 Hz per line and 100 lines covering
            // 0 to 49.5 Hz; a waveformLength below 2 yields no lines and the method returns false.
            double freqIncrement = ((double)effectiveFrameRate) / waveformLength;
            int countFreqFilters = waveformLength / 2;
            linesToInclude = new bool[countFreqFilters];

            for (int i = 0; i < linesToInclude.Length; ++i)
            {
                linesToInclude[i] = true;
            }

            foreach (var filter in listFreqFilters)
            {
                if (filter.Type == enFilterType.LowPass)
                {
                    int lowCutoffLine = (int)Math.Round(filter.HighCutoff / freqIncrement);

                    for (int i = lowCutoffLine; i < linesToInclude.Length; ++i)
                    {
                        linesToInclude[i] = false;
                    }
                }
                else if (filter.Type == enFilterType.HighPass)
                {
                    int highCutoffLine = (int)Math.Round(filter.LowCutoff / freqIncrement);
                    if (highCutoffLine > linesToInclude.Length - 1)
                    {
                        highCutoffLine = linesToInclude.Length - 1;
                    }

                    for (int i = 0; i <= highCutoffLine; ++i)
                    {
                        linesToInclude[i] = false;
                    }
                }
                else if (filter.Type == enFilterType.BandPass)
                {
                    // Band-pass applies both clearings, leaving only the lines strictly between
                    // the two cutoff lines.
                    int highCutoffLine = (int)Math.Round(filter.LowCutoff / freqIncrement);
                    if (highCutoffLine > linesToInclude.Length - 1)
                    {
                        highCutoffLine = linesToInclude.Length - 1;
                    }

                    for (int i = 0; i <= highCutoffLine; ++i)
                    {
                        linesToInclude[i] = false;
                    }

                    int lowCutoffLine = (int)Math.Round(filter.HighCutoff / freqIncrement);

                    for (int i = lowCutoffLine; i < linesToInclude.Length; ++i)
                    {
                        linesToInclude[i] = false;
                    }
                }
                else
                {
                    // Any other type clears the inclusive range between the two cutoff lines, with
                    // only the upper end clamped.
                    int minCutoffLine = (int)Math.Round(filter.LowCutoff / freqIncrement);

                    int maxCutoffLine = (int)Math.Round(filter.HighCutoff / freqIncrement);
                    if (maxCutoffLine > linesToInclude.Length - 1)
                    {
                        maxCutoffLine = linesToInclude.Length - 1;
                    }

                    for (int i = minCutoffLine; i <= maxCutoffLine; ++i)
                    {
                        linesToInclude[i] = false;
                    }
                }
            }

            // False when every line was cleared, e.g. a band-pass whose two cutoffs round to the
            // same or adjacent lines.
            bool includeAnyLines = false;
            for (int i = 0; i < countFreqFilters; ++i)
            {
                if (linesToInclude[i])
                {
                    includeAnyLines = true;
                    break;
                }
            }

            return includeAnyLines;
        }

    }
}
