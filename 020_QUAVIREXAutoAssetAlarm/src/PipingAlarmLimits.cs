using System;
using QUAVIREX.Calculations;
using QUAVIREX.Common;

namespace QUAVIREX.AutoAssetAlarm
{
    /// <summary>
    /// Frequency-dependent alert and fault limits for piping vibration (E-I 3160 model)
    /// </summary>
    public class PipingAlarmLimits
    {
        /// <summary>
        /// Apply Alert Limits
        /// </summary>
        /// <param name="spectrumInPerSec">Velocity spectrum in inches per second</param>
        /// <param name="deltaFreqHz">Frequency spacing between spectrum lines in Hz</param>
        /// <returns>Amplitude of the line that most exceeds the alert limit, or 0 if none exceeds it</returns>
        public static float ApplyAlertLimits(float[] spectrumInPerSec, float deltaFreqHz)
        {
            // -1 marks that no line has exceeded the limit yet. It is checked after the loop to
            // choose between returning an amplitude and returning 0.
            int maxOrder = -1;
            // Starting at 0, only lines strictly above the limit can be chosen. A line exactly at
            // the limit gives a difference of 0, which is not greater than 0.
            float maxViolation = 0;
            // Lines 0 and 1 are never checked. An array of length 2 or less, including an empty
            // one, returns 0; a null array throws.
            for (int i = 2; i < spectrumInPerSec.Length; i++)
            {
                // Line i sits at i * deltaFreqHz. Above 300 Hz the limit is infinity, so those
                // lines can never win. If deltaFreqHz is 0, every limit becomes 0 and any positive
                // line counts as exceeding.
                var alertValue = CalcAlertLimit(i * deltaFreqHz);            
                
                // Selection is by excess over the frequency-dependent limit, not by raw amplitude.
                // A smaller line at a low-limit frequency can beat a taller one. On a tie, the
                // lower line is kept.
                if (spectrumInPerSec[i] >= alertValue && spectrumInPerSec[i] - alertValue > maxViolation)
                {
                    maxViolation = spectrumInPerSec[i] - alertValue;
                    maxOrder = i;
                }
            }

            if (maxOrder >= 0)
            {
                // This returns the line's amplitude in in/s, not the amount by which it exceeds
                // the limit.
                return spectrumInPerSec[maxOrder];
            }
            else
            {
                return 0f;
            }
        }

        /// <summary>
        /// Apply Fault Limits
        /// </summary>
        /// <param name="spectrumInPerSec">Velocity spectrum in inches per second</param>
        /// <param name="deltaFreqHz">Frequency spacing between spectrum lines in Hz</param>
        /// <returns>Amplitude of the line that most exceeds the fault limit, or 0 if none exceeds it</returns>
        public static float ApplyFaultLimits(float[] spectrumInPerSec, float deltaFreqHz)
        {
            int maxOrder = -1;
            float maxViolation = 0;
            // This is the same scan as the alert version, starting at line 2. Lines 0 and 1 are
            // skipped, and short or empty arrays return 0.
            for (int i = 2; i < spectrumInPerSec.Length; i++)
            {
                // Above 300 Hz the limit is infinite, so those lines never qualify.
                var faultValue = CalcFaultLimit(i * deltaFreqHz);

                // Only strict excess over the fault limit counts, and the largest excess wins. On
                // equal excess, the earliest line is kept.
                if (spectrumInPerSec[i] >= faultValue && spectrumInPerSec[i] - faultValue > maxViolation)
                {
                    maxViolation = spectrumInPerSec[i] - faultValue;
                    maxOrder = i;
                }
            }

            if (maxOrder >= 0)
            {
                // As with alerts, this returns the amplitude of the worst line, not its excess.
                return spectrumInPerSec[maxOrder];
            }
            else
            {
                return 0f;
            }
        }

        /// <summary>
        /// Calculate alert limit
        /// </summary>
        /// <param name="frequencyHz">Frequency in Hz</param>
        /// <returns>Alert limit in inches per second</returns>
        public static float CalcAlertLimit(float frequencyHz)
        {
            // above 300Hz frequency return maximum float value - we don't do alarms on above this interval in EI-3160
            if (frequencyHz > 300)
                return float.PositiveInfinity;

            // This gives the limit in mm/s as 10^((log10 f + 0.48017) / 2.127612). For example, at
            // 100 Hz: (2 + 0.48017) / 2.127612 ≈ 1.1657, giving about 14.65 mm/s, which is about
            // 0.577 in/s. At f = 0 the result is 0, and a negative f gives NaN.
            var alertMm = Math.Pow(10, (Math.Log10(frequencyHz) + 0.48017) / 2.127612);

            // Dividing by 25.4 turns mm/s into in/s, matching the unit of the spectra passed to
            // ApplyAlertLimits.
            return (float)(alertMm / 25.4);
        }

        /// <summary>
        /// Calculate fault limit
        /// </summary>
        /// <param name="frequencyHz">Frequency in Hz</param>
        /// <returns>Fault limit in inches per second</returns>
        public static float CalcFaultLimit(float frequencyHz)
        {
            // above 300Hz frequency return maximum float value - we don't do alarms on above this interval in EI-3160
            if (frequencyHz > 300)
                return float.PositiveInfinity;

            // This uses the same form as the alert limit with a larger offset and a different
            // divisor. At 100 Hz: (2 + 1.871083) / 2.084547 ≈ 1.8570, giving about 71.9 mm/s,
            // which is about 2.83 in/s. That is roughly five times the alert limit.
            var faultMm = Math.Pow(10, (Math.Log10(frequencyHz) + 1.871083) / 2.084547);

            // Dividing by 25.4 converts mm/s to in/s so the limit can be compared directly with
            // the spectrum lines.
            return (float)(faultMm / 25.4);
        }
    }
}
