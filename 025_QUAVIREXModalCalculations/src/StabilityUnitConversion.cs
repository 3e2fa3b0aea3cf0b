/*
 * Rescales complex spectrum vectors between displacement, velocity and acceleration amplitude
 * units, bin by bin, where bin i lies at frequency deltaFreq * i. Convert picks a scaling routine
 * from the source and desired units. Each routine builds a new dense vector of the same length and
 * multiplies every bin by a real, frequency-dependent factor. Conversions from acceleration take
 * their factor from SpectrumHelper lookups below a cutoff frequency and from a closed-form
 * expression above it. Two plain structs pair a frequency with a damping factor or an order.
 */
using System;
using System.Numerics;
using MathNet.Numerics.LinearAlgebra;
using QUAVIREX.Common;
using QUAVIREX.Calculations;


namespace QUAVIREX.Modal.Calculations
{
    public static class StabilityUnitConversion
    {
        public static Vector<Complex> Convert(Vector<Complex> data, enAmplitudeUnits source, enAmplitudeUnits desired, double deltaFreq)
        {
            // When the units match, the caller gets the input vector itself, not a copy, so later
            // writes to the result also change the input.
            if (source == desired)
                return data;

            // Velocity is not handled as a source, so it falls to the default case and throws even
            // when the desired unit differs.
            switch (source)
            {
                case enAmplitudeUnits.Displacement:
                    switch (desired)
                    {
                        case enAmplitudeUnits.Displacement: return data;
                        case enAmplitudeUnits.Velocity: return DispToVel(data, deltaFreq);
                        case enAmplitudeUnits.Acceleration: return DispToAccel(data, deltaFreq);
                        default: throw new Exception("QUAVIREX.Modal.Calculations.StabilityUnitConversion.Convert(): Inapplicable desired amplitude unit");
                    }

                case enAmplitudeUnits.Acceleration:
                    switch (desired)
                    {
                        case enAmplitudeUnits.Acceleration: return data;
                        case enAmplitudeUnits.Velocity: return AccelToVel(data, deltaFreq);
                        case enAmplitudeUnits.Displacement: return AccelToDisp(data, deltaFreq);
                        default: throw new Exception("QUAVIREX.Modal.Calculations.StabilityUnitConversion.Convert(): Inapplicable desired amplitude unit");
                    }

                // Log_Amplitude_dB data is returned unchanged for any desired unit other than
                // itself.
                case enAmplitudeUnits.Log_Amplitude_dB:
                    return data;

                default: throw new Exception("QUAVIREX.Modal.Calculations.StabilityUnitConversion.Convert():  Inapplicable source amplitude unit");
            }
        }

        public static Vector<Complex> DispToVel(Vector<Complex> data, double deltaFreq)
        {
            Vector<Complex> result = Vector<Complex>.Build.Dense(data.Count);
            for (int i = 0; i < data.Count; ++i)
            {
                // The factor grows linearly with the bin index, so bin 0 (frequency 0) always
                // becomes zero.
                result[i] = data[i] * (.00628 * deltaFreq * i);
            }
            return result;
        }

        public static Vector<Complex> DispToAccel(Vector<Complex> data, double deltaFreq)
        {
            Vector<Complex> result = Vector<Complex>.Build.Dense(data.Count);

            for (int i = 0; i < data.Count; ++i)
            {
                double Freq = deltaFreq * i;
                // The factor grows with frequency squared. For example, with deltaFreq 2 and i 5,
                // Freq is 10 and the factor is 0.000102 * 100 = 0.0102.
                result[i] = data[i] * 0.000102 * (Freq * Freq);
            }
            return result;
        }

        public static Vector<Complex> AccelToVel(Vector<Complex> data, double deltaFreq)
        {
            Vector<Complex> result = Vector<Complex>.Build.Dense(data.Count);
            for (int i = 0; i < data.Count; ++i)
            {
                double freq = deltaFreq * i;
                // Bins below 10 use the lookup, which also keeps bin 0 away from the division
                // below. For example, with deltaFreq 2.5 and i 4, freq is exactly 10, so the bin
                // takes the formula: 61.4 / 10 = 6.14.
                if (freq < 10)
                {
                    result[i] = data[i] * SpectrumHelper.IntegratorLookup((float)freq);
                }
                else
                {
                    result[i] = data[i] * (61.4 / (deltaFreq * i));
                }
            }
            return result;
        }

        public static Vector<Complex> AccelToDisp(Vector<Complex> data, double deltaFreq)
        {
            Vector<Complex> result = Vector<Complex>.Build.Dense(data.Count);
            for (int i = 0; i < data.Count; ++i)
            {
                double freq = deltaFreq * i;
                // The cutoff here is 16, not the 10 used for velocity. At freq 16 the formula
                // gives 9780 / 256, about 38.2.
                if (freq < 16)
                {
                    result[i] = data[i] * SpectrumHelper.DoubleIntegratorLookup((float)freq);
                }
                else
                {
                    result[i] = data[i] * (9780 / (freq * freq));
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Holds a frequency and its damping factor as public fields.
    /// </summary>
    public struct CalculatedModeShape
    {
        public double frequency;
        public double dampingfactor;
    }

    /// <summary>
    /// Holds a frequency together with an order value.
    /// </summary>
    public struct StabSymbol
    {
        public double freq;
        public double order;
    }
}
