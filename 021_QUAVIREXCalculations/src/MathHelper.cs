using System;
using System.Linq;

namespace QUAVIREX.Calculations
{

    /// <summary>
    /// Provides statistical calculations to ensure calculation consistency and reduce complexity
    /// </summary>
    public class MathHelper
    {
        /// <summary>
        /// Provides an arithmetic mean (average) of an array of values.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static double Mean(double[] values)
        {
            // An empty array gives a mean of 0 rather than NaN from 0/0.
            if (values.Length == 0)
            {
                return 0.0;
            }

            double total_sum = values.Sum();
            double total_count = values.Length;

            return (total_sum / total_count);
        }

        /// <summary>
        /// Derives the variance from an array of values.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static double Variance(double[] values)
        {
            return Variance(values, Mean(values));
        }

        /// <summary>
        /// Derives the variance from an array of values using a known mean.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="mean"></param>
        /// <returns></returns>
        public static double Variance(double[] values, double mean)
        {
            if (values.Length == 0)
            {
                return 0.0;
            }

            // Population variance: the sum of squares is divided by N, not N - 1. For {1, 3} with
            // mean 2 this gives (1 + 1) / 2 = 1.
            double var_sum = values.Sum(t => Math.Pow(t - mean, 2));
            double var_count = values.Length;

            return (var_sum / var_count);
        }

        /// <summary>
        /// Derives a mean and standard deviation of an array of values.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="mean"></param>
        /// <param name="stdDev"></param>
        public static void StandardDeviation(double[] values, out double mean, out double stdDev)
        {
            // Empty input returns zeros for both outputs rather than NaN.
            if (values.Length == 0)
            {
                mean = 0.0;
                stdDev = 0.0;
                return;
            }

            mean = Mean(values);
            double variance = Variance(values, mean);

            stdDev = Math.Sqrt(variance);
        }

        /// <summary>
        /// Generate a series of data based upon mulitple frequencies and amplitudes.
        /// </summary>
        /// <param name="fFreqs"></param>
        /// <param name="fAmps"></param>
        /// <param name="fDeltaT"></param>
        /// <param name="fOffsetT"></param>
        /// <param name="nNum"></param>
        /// <param name="fPctnoise"></param>
        /// <param name="nSeed"></param>
        /// <returns></returns>
        /// <remarks>The waveform will be generated so the following can be met.
        /// Sample count &gt;= 3
        /// Freq &lt; (1/(deltaT×2))
        /// </remarks>
        public static float[] MakeWaveform(float[] fFreqs, float[] fAmps, float fDeltaT, float fOffsetT, int nNum, float fPctnoise, ref int nSeed)
        {
            if (fFreqs == null)
            {
                throw new ArgumentNullException();
            }

            if (nNum < 3)
            {
                throw new ArgumentException();
            }

            if (fDeltaT <= 0)
            {
                throw new ArgumentException();
            }

            if (fPctnoise < 0)
            {
                fPctnoise = -fPctnoise;
            }

            // A seed of 0 means "pick one from the clock"; the chosen seed is written back through
            // ref so the same noise can be reproduced.
            if (nSeed == 0)
            {
                nSeed = (int)DateTime.Now.Ticks;
            }

            Random rnd = new Random(nSeed);
            float[] res = new float[nNum];

            //	Generate the waveforms
            double dVal = 0;
            for (int i = 0; i < nNum; i++)
            {
                //	For each of the frequencies
                for (int j = 0; j < fFreqs.Length; j++)
                {
                    // A zero frequency gives an infinite period, so that component contributes
                    // sin(0) = 0.
                    double dPeriod = (1.0 / fFreqs[j]);

                    // Phase in radians at time dVal + fOffsetT. For 10 Hz at t = 0.025 s the
                    // period is 0.1 s, giving 0.25 * 2π = π/2 and a full-amplitude sample.
                    double toRads = ((dVal + fOffsetT) / dPeriod) * 2 * Math.PI;
                    // When amplitudes are given, fAmps must have at least as many entries as
                    // fFreqs.
                    if (fAmps != null)
                    {
                        res[i] += (float)Math.Sin(toRads) * fAmps[j];
                    }
                    else
                    {
                        res[i] += (float)Math.Sin(toRads);
                    }
                }

                //	If there is noise to add in...
                if (fPctnoise > 0)
                {
                    // Uniform noise in [-fPctnoise/100, +fPctnoise/100), an absolute offset that
                    // is not scaled by the signal amplitude. For fPctnoise = 5 this is ±0.05.
                    float fVal = Convert.ToSingle(2 * (rnd.NextDouble() - 0.5) * fPctnoise / 100.00);
                    res[i] += fVal;
                }

                // Time advances by accumulation, so float rounding builds up over long series.
                dVal += fDeltaT;
            }

            return res;
        }

        /// <summary>
        /// Find the max and min values in an array from within a specific start and length.
        /// </summary>
        /// <param name="Values"></param>
        /// <param name="nStart"></param>
        /// <param name="nLength"></param>
        /// <param name="fMax"></param>
        /// <param name="fMin"></param>
        /// <param name="nIndexMax"></param>
        /// <param name="nIndexMin"></param>
        public static void GetMaxMin(float[] Values, int nStart, int nLength, out float fMax, out float fMin, out int nIndexMax, out int nIndexMin)
        {
            if (Values == null)
            {
                throw new ArgumentNullException();
            }

            // A start and length of 0 and 0 means the whole array, and a length past the end is
            // trimmed. For length 10, start 8 and length 5, the result is 2.
            nLength = AdjustLength(Values, nStart, nLength);

            // Checked after trimming; a negative start is not rejected here.
            if ((nLength < 1) || (nStart >= Values.Length))
            {
                throw new ArgumentException();
            }

            fMax = Values[nStart];
            fMin = Values[nStart];
            nIndexMax = nStart;
            nIndexMin = nStart;

            for (int i = nStart; i < nStart + nLength; i++)
            {
                // else-if is enough because the first element seeds both min and max; ties keep
                // the earliest index.
                if (Values[i] < fMin)
                {
                    fMin = Values[i];
                    nIndexMin = i;
                }
                else if (Values[i] > fMax)
                {
                    fMax = Values[i];
                    nIndexMax = i;
                }
            }
        }

        /// <summary>
        /// Find the max and min values in an array.
        /// </summary>
        /// <param name="Values"></param>
        /// <param name="fMax"></param>
        /// <param name="fMin"></param>
        /// <param name="nIndexMax"></param>
        /// <param name="nIndexMin"></param>
        public static void GetMaxMin(float[] Values, out float fMax, out float fMin, out int nIndexMax, out int nIndexMin)
        {
            if (Values == null)
            {
                throw new ArgumentNullException();
            }

            GetMaxMin(Values, 0, Values.Length, out fMax, out fMin, out nIndexMax, out nIndexMin);
        }

        /// <summary>
        /// Provides array checking to ensure that a proper start value and length is being provided to the caller
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="nStart"></param>
        /// <param name="nLength"></param>
        /// <returns></returns>
        public static int AdjustLength(object Data, int nStart, int nLength)
        //	returns the maximum length that can be passed in if a range is specified
        //	pass to me the array and nStart and nLength
        {
            if (Object.Equals(Data, null))
            {
                return 0;
            }
            else
            {
                if (Data.GetType().IsArray)
                {
                    int length;

                    length = ((Array)Data).Length;

                    // The pair 0, 0 is the "no range given" case and expands to the full array
                    // length.
                    if ((nStart == 0) && (nLength == 0))
                    {
                        nLength = length;
                    }

                    // Trims the length so the range ends at the array end; the result can be zero
                    // or negative when nStart is at or past the end.
                    if (nStart + nLength > length)
                    {
                        nLength = length - nStart;
                    }
                    return nLength;
                }
                else
                {
                    return 0;
                }
            }
        }

        public static bool AliasFrequency(float fps, float freq, out float aliasFreq)
        {
            bool retVal = false;
            float nyquist = fps / 2.0f;

            // Frequencies at or below Nyquist (fps/2) are returned unchanged and the method
            // returns false.
            if (freq <= nyquist)
            {
                aliasFreq = freq;
            }
            else
            {
                float multiple = 1.0f;

                aliasFreq = Single.MaxValue;
                // Folds around successively higher multiples of the sample rate until the result
                // falls to or below Nyquist. At 100 fps, 130 Hz gives |100 - 130| = 30 Hz. A result
                // exactly equal to Nyquist ends the loop.
                while (aliasFreq > nyquist)
                {
                    aliasFreq = Math.Abs((2 * multiple * nyquist) - freq);
                    if (aliasFreq > nyquist) multiple++;
                }
                retVal = true;
            }
            return retVal;
        }
    }
}
