/*
 * Static helpers for vibration waveforms. They build amplitude spectra with a Hanning window and
 * an MKL FFT, and scale an acceleration spectrum to velocity in in/s. They convert displacement or
 * acceleration waveforms into display units by differencing or by integration, smooth waveforms
 * with a centred moving average and return unit labels. High-pass filtering is passed to a native
 * routine. The only shared state is a lock that serializes GetSpectrum and GetVelocitySpectrum
 * across threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using QUAVIREX.Calculations.Filtering;
using QUAVIREX.Common;


namespace QUAVIREX.Calculations
{
    public static class WaveformHelper
    {
        /// <summary>
        /// Width in hertz of one IntegratorTable step. With 41 entries the table covers 0 to 10 Hz.
        /// </summary>
        private const float IntegratorTableResolution = 0.25f;

        /// <summary>
        /// Native routine in CalculationsOptimized.dll. It receives raw pointers and array lengths,
        /// so the arrays must stay pinned during the call, as filtfilt does.
        /// </summary>
        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe void forwardReverseFilter(
            double* B, int b_len, double* A, int a_len,
            double* X, int x_len, double* Y, int y_len);

        public static readonly float[] IntegratorTable = new float[]
        {
            0.00f, 4.04f, 7.74f, 10.54f, 12.82f, 14.36f, 15.13f, 15.64f, 15.55f, 15.49f, 15.13f, 14.77f, 14.27f,
            13.82f, 13.28f, 12.82f, 12.30f, 11.90f, 11.36f, 11.06f, 10.60f, 10.29f, 9.86f, 9.59f, 9.20f, 8.98f, 8.64f,
            8.43f, 8.13f, 7.94f, 7.66f, 7.49f, 7.24f, 7.09f, 6.86f, 6.73f, 6.53f, 6.39f, 6.21f, 6.09f, 5.91f
        };

        /// <summary>
        /// A static, process-wide lock. Monitor locks are re-entrant, so GetVelocitySpectrum can
        /// call GetSpectrum while it already holds the lock.
        /// </summary>
        private static readonly object _getSpectrumLock = new object();
        /// <summary>
        /// Holds one waveform point and its position for SmoothWaveform's sliding window. The
        /// default constructor sets Index to -1.
        /// </summary>
        protected class Sample
        {
            public int Index;
            public float Value;

            public Sample()
            {
                Index = -1;
            }

            public Sample(int index, float value)
            {
                Index = index;
                Value = value;
            }
        }

        /// <summary>
        /// Linear interpolation between neighbouring table entries. For 1.1 Hz, bin is 4.4, so the
        /// result is 0.6 × IntegratorTable[4] + 0.4 × IntegratorTable[5]. It reads ibin + 1, so
        /// callers keep the frequency below 10 Hz, as GetVelocitySpectrum does.
        /// </summary>
        private static float IntegratorLookup(float frequency)
        {
            var bin = frequency / IntegratorTableResolution;
            var ibin = (int)bin;
            var rval = bin - ibin;

            return (1 - rval) * IntegratorTable[ibin] + rval * IntegratorTable[ibin + 1];
        }
        
        
        /// <summary>
        /// Expects at least one sample. For example, a = [0, 1, 1] with deltaTime 0.01 gives v[1] =
        /// 0.19685 and v[2] = 0.59055.
        /// </summary>
        public static float[] ConvertFromAccelToVelocity(float[] accelInput, float deltaTime)
        {
            var velocityArray = new float[accelInput.Length];
            // Code uses trapezoidal rule to take numerical integral.
            // multiply by 39.37 to convert to in/s

            // velocityArray(t) = velocityArray(t-deltaTime) + (a(t)+a(t - deltaTime))/2 * deltaTime * 39.37
            velocityArray[0] = 0;

            for (var i = 1; i < velocityArray.Length; i++)
            {
                velocityArray[i] = velocityArray[i - 1] + (accelInput[i] + accelInput[i - 1]) / 2 * deltaTime * 39.37008f;
            }


            return velocityArray;

        }

        /// <summary>
        /// The spectrum of an acceleration waveform, in g, is scaled to velocity in in/s. Trimming
        /// drops the first two bins, so output i belongs to frequency (i + startIndex) × deltaFreq.
        /// </summary>
        public static float[] GetVelocitySpectrum(float[] floatArray, float deltaFreq, bool trimmed = true)
        {

            var startIndex = 0;
            if (trimmed)
                startIndex = 2;

            lock (_getSpectrumLock)
            {
                var velocitySpectrum = Array.Empty<float>();
                try
                {
                    var unScaledSpectrum = GetSpectrum(floatArray, trimmed);
                    velocitySpectrum = new float[unScaledSpectrum.Length];
                    for (var i = 0; i < velocitySpectrum.Length; i++)
                    {
                        var frequency = (i + startIndex) * deltaFreq;
                        if (frequency >= 10)
                        {
                            // At 10 Hz and above the scaling is analytic: standard gravity in m/s²
                            // divided by 2πf, then converted from metres to inches. For example,
                            // at 20 Hz a bin of 1 g becomes about 3.07 in/s.
                            velocitySpectrum[i] = unScaledSpectrum[i] * 9.80665f / (6.2831855f * frequency) *
                            39.37008f;
                        }
                        else
                        {
                            // Below 10 Hz the interpolated table value replaces 9.80665 / (2πf).
                            // At 0 Hz, which is reachable only untrimmed, table entry 0 gives 0.
                            velocitySpectrum[i] = unScaledSpectrum[i] * IntegratorLookup(frequency) * 39.37008f;
                        }
                    }

                    return velocitySpectrum;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("GetVelocitySpectrum() threw an exception " + e.Message + " \n" + e.StackTrace);
                    // On failure, whatever had been filled before the exception is returned. That
                    // is an empty array if GetSpectrum itself failed.
                    return velocitySpectrum;
                }
            }
        }

        /// <summary>
        /// Applies a Hanning window, then runs the MKL FFT over the full length. Cleanup in finally
        /// frees the FFT object on every path. On failure an empty array is returned.
        /// </summary>
        public static float[] GetSpectrum(float[] waveformFloatArray, bool trimmed = true)
        {
            lock (_getSpectrumLock)
            {
                var unScaledSpectrum = new MKL_FFT((short[]) null, waveformFloatArray.Length);
                try
                {
                    var windowedData = Windowing.Hanning(waveformFloatArray);
                    var spectrum = unScaledSpectrum.Execute(windowedData);
                    // Trimming removes bins 0 and 1, so callers must add 2 to a bin index when
                    // converting it back to a frequency.
                    return trimmed ? spectrum.Skip(2).ToArray() : spectrum;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("GetSpectrum() threw an exception " + e.Message + " \n" + e.StackTrace);
                    return Array.Empty<float>();
                }
                finally
                {
                    unScaledSpectrum.Cleanup();
                }
            }
        }
        
        /// <summary>
        /// Same windowed FFT as GetSpectrum, but without the lock and without trimming, so bin 0
        /// stays at index 0. On failure an empty array is returned.
        /// </summary>
        public static float[] ConvertDisplacementWaveformToDisplacementSpectrum(float[] floatArray)
        {
            var unScaledDisplacementSpectrum = Array.Empty<float>();
            var unScaledSpecrumFFT = new MKL_FFT((short[])null, floatArray.Length);
            try
            {
                var windowedData = Windowing.Hanning(floatArray);
                unScaledDisplacementSpectrum = unScaledSpecrumFFT.Execute(windowedData);

                return unScaledDisplacementSpectrum;
            }
            catch (Exception e)
            {
                Trace.WriteLine("GetVelocitySpectrum() threw an exception " + e.Message + " \n" + e.StackTrace);
                return unScaledDisplacementSpectrum;
            }
            finally
            {
                unScaledSpecrumFFT.Cleanup();
            }


        }

        /// <summary>
        /// Drops bins 0 and 1 of an untrimmed spectrum. The input must hold at least two values.
        /// </summary>
        public static float[] TrimSpectrum(float[] spectrum)
        {
            var trimmedSpectrum = new float[spectrum.Length - 2];
            Array.Copy(spectrum, 2, trimmedSpectrum, 0, trimmedSpectrum.Length);

            return trimmedSpectrum;
        }

        /// <summary>
        /// For displacement, the data is copied unchanged, or multiplied by 25.4 for METRIC. Any
        /// other unit is treated as velocity.
        /// </summary>
        public static float[] ConvertWfrmForDisplay(float[] arWfrm, double deltaTime,
            enAmplitudeUnits ampUnits, enUnitSystem unitSystem)
        {
            if (arWfrm == null)
            {
                return null;
            }

            if (ampUnits == enAmplitudeUnits.DISPLACEMENT)
            {
                var displacementData = new float[arWfrm.Length];
                if (unitSystem == enUnitSystem.METRIC)
                {
                    for (var i = 0; i < displacementData.Length; i++)
                        displacementData[i] = arWfrm[i] * 25.4f;
                }
                else
                {
                    Array.Copy(arWfrm, displacementData, displacementData.Length);
                }

                return displacementData;
            }

            // must be velocity
            var velocityData = new float[arWfrm.Length];
            velocityData[0] = 0;
            // Backward difference divided by deltaTime × 1000. For example, a step of 2 with
            // deltaTime 0.001 gives 2. The loop stops one short of the end, so both end samples
            // stay 0.
            for (var i = 1; i < velocityData.Length - 1; i++)
                velocityData[i] = (float)((arWfrm[i] - arWfrm[i - 1]) / (deltaTime * 1000f));

            if (unitSystem == enUnitSystem.METRIC)
            {
                for (var i = 0; i < velocityData.Length; i++)
                    velocityData[i] = velocityData[i] * 25.4f;
            }

            return velocityData;
        }

        /// <summary>
        /// Any unit system other than IPS gets the metric labels. Amplitude units without a case
        /// return strUnits unchanged.
        /// </summary>
        public static string WfrmBaseUnitString(enAmplitudeUnits ampUnits, enUnitSystem unitSystem, string strUnits)
        {
            if (unitSystem == enUnitSystem.IPS)
            {
                switch (ampUnits)
                {
                    case enAmplitudeUnits.DISPLACEMENT:
                        return "mils";
                    case enAmplitudeUnits.VELOCITY:
                        return "in/sec";
                    case enAmplitudeUnits.ACCELERATION:
                        return "g's";
                    case enAmplitudeUnits.TURNING_SPEED:
                        return "RPM";
                    default:
                        return strUnits;
                }
            }

            switch (ampUnits)
            {
                case enAmplitudeUnits.DISPLACEMENT:
                    return "microns";
                case enAmplitudeUnits.VELOCITY:
                    return "mm/sec";
                case enAmplitudeUnits.ACCELERATION:
                    return "g's";
                case enAmplitudeUnits.TURNING_SPEED:
                    return "RPM";
                default:
                    return strUnits;
            }
        }

        public static string GetUnitModeDisplayString(enUnitMode unitMode)
        {
            return DataHelper.GetUnitModeDisplayString(unitMode);
        }

        /// <summary>
        /// Centred moving average with up to numSmooth / 2 samples on each side. The window shrinks
        /// at the edges. With numSmooth 5, sample 0 averages indices 0 to 2 and sample 5 averages
        /// indices 3 to 7. An even numSmooth of 4 also gives 2 per side, and 0 or 1 returns a copy.
        /// </summary>
        public static float[] SmoothWaveform(float[] wfrm, int numSmooth)
        {
            var window = new List<WaveformHelper.Sample>();
            var newWfrm = new float[wfrm.Length];

            var halfWindow = numSmooth / 2;

            int center = 0;

            // Only index 0 survives this loop, because the negative indices are skipped. The loop
            // below extends the window to the right.
            for (var i = center - halfWindow; i <= center + 0; i++)
            {
                if (i >= 0)
                    window.Add(new WaveformHelper.Sample(i, wfrm[i]));
            }

            var len = wfrm.Length;

            for (var curSample = center; curSample < len; curSample++)
            {
                // Samples that fall left of the window are dropped before the window grows to the
                // right.
                while (window[0].Index < curSample - halfWindow)
                    window.RemoveAt(0);

                while (window[window.Count - 1].Index < curSample + halfWindow)
                {
                    var newIndex = window[window.Count - 1].Index + 1;
                    // At the end of the data the window stops growing, so the last samples average
                    // fewer points.
                    if (newIndex >= wfrm.Length)
                        break;

                    window.Add(new WaveformHelper.Sample(newIndex, wfrm[newIndex]));
                }

                // Average
                var total = 0f;
                var idx = -1;
                for (var i = 0; i < window.Count; i++)
                {
                    if (window[i].Index == curSample)
                    {
                        idx = i;
                    }

                    total += window[i].Value;
                }

                var curResult = total / window.Count;

                // idx is the slot of the current sample inside the window, not curSample. The
                // result is written at the current sample's own position.
                newWfrm[curSample] = curResult;
            }

            return newWfrm;
        }

        /// <summary>
        /// Only the span [offset, offset + nPoints) is converted, and nPoints 0 means the whole
        /// array. The output has the input's length, and samples outside the span stay 0 except on
        /// the integration paths, which replace the whole array. A displacement source with a
        /// desired unit that has no case returns zeros with NONE.
        /// </summary>
        public static float[] ConvertWfrmForDisplay(float[] arWfrm, double deltaTime,
            enAmplitudeUnits sourceAmpUnits,
            enAmplitudeUnits desiredAmpUnits,
            enUnitSystem unitSystem,
            bool adjUnits, out AmpDisplayUnit ampUnit,
            int offset = 0, int nPoints = 0)
        {
            ampUnit = AmpDisplayUnit.NONE;

            if (arWfrm == null)
            {
                return null;
            }

            var displayData = new float[arWfrm.Length];

            if (nPoints == 0)
            {
                nPoints = arWfrm.Length;
            }

            if (sourceAmpUnits == enAmplitudeUnits.DISPLACEMENT)
            {
                switch (desiredAmpUnits)
                {
                    case enAmplitudeUnits.DISPLACEMENT:
                        ampUnit = AmpDisplayUnit.INCHES;

                        if (unitSystem != enUnitSystem.IPS)
                            ampUnit = AmpDisplayUnit.MM_HIRES;

                        if (adjUnits)
                        {
                            // When adjUnits is set, the unit is chosen from the waveform's minimum
                            // and maximum and overrides the default picked above.
                            ampUnit = QUAVIREX.Common.Helpers.SelectAmplitudeUnit(unitSystem, desiredAmpUnits, arWfrm.Min(), arWfrm.Max());
                        }

                        if (ampUnit == AmpDisplayUnit.INCHES)
                        {
                            Array.Copy(arWfrm, offset, displayData, offset, nPoints);
                        }
                        else
                        {
                            float scaleDisplay = 1;
                            switch (ampUnit)
                            {
                                case AmpDisplayUnit.MM:
                                    scaleDisplay = 0.001f;
                                    break;
                                case AmpDisplayUnit.MILS:
                                    scaleDisplay = 8.333333e-05f;
                                    break;
                                case AmpDisplayUnit.MM_HIRES:
                                    scaleDisplay = 25.4f;
                                    break;
                                case AmpDisplayUnit.INCHES_HIRES:
                                    scaleDisplay = 0.0254f;
                                    break;
                                case AmpDisplayUnit.MILS_HIRES:
                                    scaleDisplay = 0.0254f / 10;
                                    break;
                                case AmpDisplayUnit.MICRORMS:
                                    scaleDisplay = 0.0254f / 1000;
                                    break;
                                default:
                                    // Any unit not listed here, including one returned by
                                    // SelectAmplitudeUnit, throws before any sample is written.
                                    throw new Exception("ConvertWfrmForDisplay - invalid AmpDisplayUnit");
                            }

                            for (var i = offset; i < offset + nPoints; i++)
                            {
                                displayData[i] = arWfrm[i] * scaleDisplay;
                            }
                        }

                        break;
                    case enAmplitudeUnits.VELOCITY:
                        ampUnit = AmpDisplayUnit.LENGTH_SEC;

                        if (unitSystem != enUnitSystem.IPS)
                            ampUnit = AmpDisplayUnit.MM_SEC;

                        displayData[offset] = 0;

                        // Same backward difference as the shorter overload, limited to the span.
                        // The last sample of the span stays 0.
                        for (var i = offset + 1; i < offset + nPoints - 1; i++)
                            displayData[i] = (float)((arWfrm[i] - arWfrm[i - 1]) / (deltaTime * 1000.0));

                        if (unitSystem == enUnitSystem.METRIC)
                        {
                            for (var i = offset; i < offset + nPoints; i++)
                                displayData[i] = displayData[i] * 25.4f;
                        }

                        break;
                    case enAmplitudeUnits.ACCELERATION:
                        ampUnit = AmpDisplayUnit.G;

                        var velTemp = new float[arWfrm.Length];

                        velTemp[offset] = 0;
                        // Displacement is differenced twice. The second difference divides by
                        // deltaTime × 386.09, the standard gravity in in/s², so the result is in
                        // g.
                        for (var i = offset + 1; i < offset + nPoints - 1; i++)
                            velTemp[i] = (float)((arWfrm[i] - arWfrm[i - 1]) / (deltaTime * 1000.0));

                        displayData[offset] = 0;
                        // The second pass starts at offset + 1 and reads velTemp[offset], which
                        // was set to 0. The first two span samples are therefore differences from
                        // zero.
                        for (var i = offset + 1; i < offset + nPoints - 1; i++)
                            displayData[i] = (float)((velTemp[i] - velTemp[i - 1]) / (deltaTime * 386.09));
                        break;
                }
            }
            else if (sourceAmpUnits == enAmplitudeUnits.ACCELERATION)
            {
                const double gInTerminalLengthUnits = 386.09;

                if (desiredAmpUnits == enAmplitudeUnits.ACCELERATION)
                {
                    ampUnit = AmpDisplayUnit.G;

                    Array.Copy(arWfrm, offset, displayData, offset, nPoints);
                }
                else if (desiredAmpUnits == enAmplitudeUnits.VELOCITY)
                {
                    ampUnit = AmpDisplayUnit.LENGTH_SEC;

                    if (unitSystem != enUnitSystem.IPS)
                        ampUnit = AmpDisplayUnit.MM_SEC;

                    // The result of Integrate replaces displayData, so its length comes from
                    // Integrate and not from the array allocated above.
                    displayData = Integration_TrapezoidalRule.Integrate(arWfrm, nPoints, deltaTime, gInTerminalLengthUnits);

                    if (unitSystem == enUnitSystem.METRIC)
                    {
                        for (var i = offset; i < offset + nPoints; i++)
                            displayData[i] = displayData[i] * 25.4f;
                    }
                }
                else if (desiredAmpUnits == enAmplitudeUnits.DISPLACEMENT)
                {
                    ampUnit = AmpDisplayUnit.INCHES;

                    if (unitSystem != enUnitSystem.IPS)
                        ampUnit = AmpDisplayUnit.MM_HIRES;

                    // Acceleration is integrated twice: first with the g scale, then again with a
                    // second fixed scale. Unit selection and scaling then work as on the
                    // displacement path.
                    var velocity = Integration_TrapezoidalRule.Integrate(arWfrm, nPoints, deltaTime, gInTerminalLengthUnits);
                    var velScaleAgain = 977.7777f;
                    displayData = Integration_TrapezoidalRule.Integrate(velocity, nPoints, deltaTime, velScaleAgain);

                    if (adjUnits)
                    {
                        ampUnit = QUAVIREX.Common.Helpers.SelectAmplitudeUnit(unitSystem, desiredAmpUnits, displayData.Min(), displayData.Max());
                    }

                    if (ampUnit != AmpDisplayUnit.INCHES)
                    {
                        float scaleDisplay = 1;
                        switch (ampUnit)
                        {
                            case AmpDisplayUnit.MM:
                                scaleDisplay = 0.001f;
                                break;
                            case AmpDisplayUnit.MILS:
                                scaleDisplay = 8.333333e-05f;
                                break;
                            case AmpDisplayUnit.MM_HIRES:
                                scaleDisplay = 25.4f;
                                break;
                            case AmpDisplayUnit.INCHES_HIRES:
                                scaleDisplay = 0.0254f;
                                break;
                            case AmpDisplayUnit.MILS_HIRES:
                                scaleDisplay = 0.0254f / 10;
                                break;
                            case AmpDisplayUnit.MICRORMS:
                                scaleDisplay = 0.0254f / 1000;
                                break;
                            default:
                                throw new Exception("ConvertWfrmForDisplay - invalid AmpDisplayUnit");
                        }

                        for (var i = offset; i < offset + nPoints; i++)
                        {
                            displayData[i] = displayData[i] * scaleDisplay;
                        }
                    }
                }
            }
            else
            {
                // Other source units are copied over the span without conversion.
                Array.Copy(arWfrm, offset, displayData, offset, nPoints);

                ampUnit = AmpDisplayUnit.NONE;
            }


            return displayData;
        }
        
        /// <summary>
        /// Pins all four arrays with fixed so that the native routine gets stable pointers. The
        /// output has the same length as the input.
        /// </summary>
        static double[] filtfilt(
            double[] B,
            double[] A,
            double[] input)
        {
            var output = new double[input.Length];

            unsafe
            {
                fixed (double* pB = B, pA = A, pX = input, pY = output)
                {
                    forwardReverseFilter(
                        pB, B.Length,
                        pA, A.Length,
                        pX, input.Length,
                        pY, output.Length
                    );
                }
            }

            return output;
        }
        
        /// <summary>
        /// None returns the input array itself, not a copy. Any enum value without a case returns a
        /// zero array of the input's length.
        /// </summary>
        public static double[] HighPassFilter(enHighPassFilter filterType, double[] inputData)
        {
            double[] filteredSignal = new double[inputData.Length];
            switch (filterType) {
                case enHighPassFilter.None:
                    filteredSignal = inputData;
                    break;
                case enHighPassFilter.TenHz:
                    // 10 Hz HPF                
                    double[] B = new double[] { -0.0109685416702397, -0.008411451575231405, -0.01159469994661556, -0.01558505636877033, -0.02057483110409987, -0.02686951287091896, -0.03491874929830621, -0.04556346819112583, -0.0603772465620753, -0.08269959883426378, -0.1213333579540532, -0.2085754708027429, -0.635396585977856, 0.635396585977856, 0.2085754708027429, 0.1213333579540532, 0.08269959883426378, 0.0603772465620753, 0.04556346819112583, 0.03491874929830621, 0.02686951287091896, 0.02057483110409987, 0.01558505636877033, 0.01159469994661556, 0.008411451575231405, 0.0109685416702397 };
                    // With a denominator of {1.0} the filter has only numerator taps, which makes
                    // it an FIR filter.
                    double[] A = new double[] { 1.0 };

                    filteredSignal = filtfilt(B, A, inputData);
                    break;
            }

            return filteredSignal;
        }

        /// <summary>
        /// Converts to double, filters, and converts back to float. Null input returns null.
        /// </summary>
        public static float[] HighPassFilter(enHighPassFilter filterType, float[] inputData)
        {
            float[] filteredSignal = null;


            if (inputData != null)
            {
                return Array.ConvertAll<double, float>(HighPassFilter(filterType, Array.ConvertAll<float, double>(inputData, x => (double)x)), x => (float)x);
            }
            return filteredSignal;
        }
    }
}
