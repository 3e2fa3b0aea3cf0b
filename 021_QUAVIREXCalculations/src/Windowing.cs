/*
 * Multiplies a sample array by a Hanning window, either returning a new array or filling a
 * caller-supplied one; the three overloads compute the same per-sample weight independently and
 * share no state.
 */
using System;
namespace QUAVIREX.Calculations
{
    /// <summary>
    /// Defines windowing
    /// </summary>
    public class Windowing
    {
        /// <summary>
        /// Applies Hanning window
        /// </summary>
        /// <param name="iwv">Input waveform</param>
        /// <returns>Hanning windowed output array</returns>
        public static float[] Hanning(float[] iwv)
        {
            float[] owv = new float[iwv.Length];

            for (int n = iwv.Length, i = 0; i < n; i++)
            {
                // The weight is zero at both ends and peaks at one in the middle; for n=5 the
                // weights are 0, 0.5, 1, 0.5, 0.
                float win = (float)(0.5 * (1.0 - Math.Cos(2.0 * Math.PI * i / (n - 1))));
                owv[i] = (iwv[i] * win);
            }

            return owv;
        }
        public static float[] Hanning(float[] iwv,int length)
        {
            // Only the first length samples are windowed, with the taper spanning length rather
            // than the whole input, so length must not exceed iwv.Length.
            float[] owv = new float[length];

            for (int n = length, i = 0; i < n; i++)
            {
                float win = (float)(0.5 * (1.0 - Math.Cos(2.0 * Math.PI * i / (n - 1))));
                owv[i] = (iwv[i] * win);
            }
                  
            return owv;
        }
        public static void Hanning(float[] iwv , float[] owv)
        {

            // The window spans iwv.Length, so owv must hold at least that many elements.
            for (int n = iwv.Length, i = 0; i < n; i++)
            {
                float win = (float)(0.5 * (1.0 - Math.Cos(2.0 * Math.PI * i / (n - 1))));
                owv[i] = (iwv[i] * win);
            }
        }
    }
}
