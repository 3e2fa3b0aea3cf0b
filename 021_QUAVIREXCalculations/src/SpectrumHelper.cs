using System;
using System.Linq;
using QUAVIREX.Common;


namespace QUAVIREX.Calculations
{
    /// <summary>   
    /// Implements functions for conversion of data to obtain displayable or plottable values
    ///    These functions are NOT interdependent and knowledge of a specific file version
    ///    is NOT needed to use this class.
    /// </summary>
    public static class SpectrumHelper
    {
        /// <summary>
        /// The static array of double integrator values. Useful Range is from 0.5 to 14.0 Hz.
        /// </summary>
        public static readonly float[] DoubleIntegratorTable = {
            0.00f, 111.88f, 316.42f, 457.74f, 502.90f, 489.36f, 447.50f, 398.70f,
            351.22f, 306.48f, 268.81f, 235.54f, 207.59f, 183.87f, 163.43f, 145.91f,
            131.00f, 118.32f, 106.86f,  97.05f,  88.72f,  81.32f,  74.70f,  68.63f,
            63.63f,  59.03f,  54.77f,  50.96f,  47.69f,  44.54f,  41.74f,  39.25f, 36.92f
        };

        /// <summary>
        /// The fixed table resolution
        /// </summary>
        public const float DoubleIntegratorTableResolution = 0.5f;

        /// <summary>
        /// The crossover frequency of the Double Integrator
        /// </summary>
        public const float DoubleIntegratorCrossoverFreq = 16f;

        /// <summary>
        /// The static array of single integrator values. Useful Range is from 0.25 to 15.50 Hz
        /// </summary>
        public static readonly float[] IntegratorTable = {
            0.00f,   4.04f,   7.74f,  10.54f, 12.82f, 14.36f, 15.13f,  15.64f,
           15.55f,  15.49f,  15.13f,  14.77f, 14.27f, 13.82f, 13.28f,  12.82f,
           12.30f,  11.90f,  11.36f,  11.06f, 10.60f, 10.29f,  9.86f,   9.59f,
           9.20f,   8.98f,   8.64f,   8.43f,  8.13f,  7.94f,   7.66f,   7.49f,
           7.24f,   7.09f,   6.86f,   6.73f,  6.53f,  6.39f,   6.21f,   6.09f,  5.91f
        };

        /// <summary> The fixed table resolution
        /// </summary>
        public const float IntegratorTableResolution = 0.25f;

        /// <summary>
        /// The crossover frequency of the single Integrator
        /// </summary>
        public const float IntegratorCrossoverFreq = 10.0f;

        /// <summary>
        /// Represents a conversion factor to/from peak.
        /// This method takes into account the desired amplitude unit
        /// </summary>
        /// <param name="ampUnits">Desired amplitude units</param>
        /// <param name="unitModes">The array of unit modes</param>
        /// <returns>conversionFactor</returns>
        public static float GetConversionFactor(enAmplitudeUnits ampUnits, enUnitMode[] unitModes)
        {
            if (unitModes == null) // this handles the null case
                return 1.0f;

            if (ampUnits == enAmplitudeUnits.Undefined)
                return 1.0f;

            if (unitModes[(int)ampUnits] == enUnitMode.Amplitude)
                return 0.7071f;

            if (unitModes[(int)ampUnits] == enUnitMode.Peak)
                return 1.0f;

            return 2.0f;
        }

        /// <summary>
        /// Converts a spectrum based on the amplitude unit and the unit system
        /// </summary>
        /// <param name="arSpec">IN: The source spectrum</param>
        /// <param name="ampUnits">IN: The amplitude units</param>
        /// <param name="unitSystem">IN: The unit system</param>
        /// <param name="deltaFreq">IN: The FFT delta frequency (needed for acceleration)</param>
        /// <param name="unitModes">IN: The displacement, velocity and acceleration unit modes</param>
        /// <returns>
        /// A new spectrum (array) which can be plotted
        /// </returns>
        public static float[] ConvertSpecForDisplay(float[] arSpec, enAmplitudeUnits ampUnits,
            enUnitSystem unitSystem, double deltaFreq, enUnitMode[] unitModes)
        {
            if (arSpec == null)
                return null;

            var arConvertedSpec = new float[arSpec.Length];
            var conversionFactor = GetConversionFactor(ampUnits, unitModes);

            if (ampUnits == enAmplitudeUnits.Displacement)
            {
                if (unitSystem == enUnitSystem.Metric)
                {
                    for (var i = 0; i < arConvertedSpec.Length; i++)
                    {
                        arConvertedSpec[i] = arSpec[i] * 25.4f * conversionFactor;
                    }
                }	// end calculating metric displacement spectrum
                else //  calculate US displacement spectrum
                {
                    for (var i = 0; i < arConvertedSpec.Length; i++)
                    {
                        arConvertedSpec[i] = arSpec[i] * conversionFactor;
                    }
                }
            }
            else
            {
                for (var i = 0; i < arSpec.Length; i++)
                {
                    arConvertedSpec[i] = (float)(Math.PI * (deltaFreq * i) * arSpec[i] / 1000 * 2);
                }
                if (unitSystem == enUnitSystem.Metric)
                {
                    for (var i = 0; i < arConvertedSpec.Length; i++)
                    {
                        arConvertedSpec[i] = arConvertedSpec[i] * 25.4f * conversionFactor;
                    }
                }	// end calculating metric velocity spectrum
                else //  calculate US velocity spectrum
                {
                    for (var i = 0; i < arConvertedSpec.Length; i++)
                    {
                        arConvertedSpec[i] = arConvertedSpec[i] * conversionFactor;
                    }
                }
            }
            return arConvertedSpec;
        }

        /// <summary>
        /// Get amplitude units display string
        /// </summary>
        /// <param name="ampUnits">IN: the amplitude units</param>
        /// <param name="unitSystem">IN: the unit system</param>
        /// <param name="unitModes">IN: the unit modes</param>
        /// <param name="bShort">IN: flag to get short or long string</param>
        /// <param name="unitString">IN: base unit string to return for other amplitude units</param>
        /// <returns>
        /// a string telling user the amplitude unit information for the spectrum
        /// </returns>
        public static string SpecAmplUnitString(enAmplitudeUnits ampUnits, enUnitSystem unitSystem,
            enUnitMode[] unitModes, bool bShort, string unitString)
        {
            var disp = bShort ? "Disp" : "Displacement";
            var vel = bShort ? "Vel" : "Velocity";
            var acc = bShort ? "Acc" : "Acceleration";

            if (unitSystem == enUnitSystem.US)
            {
                if (ampUnits == enAmplitudeUnits.Displacement)
                    return GetUnitModeDisplayString(unitModes[(int)ampUnits]) + " " + disp + " (mils)";
                else if (ampUnits == enAmplitudeUnits.Velocity)
                    return GetUnitModeDisplayString(unitModes[(int)ampUnits]) + " " + vel + " (in/sec)";
                else if (ampUnits == enAmplitudeUnits.Acceleration)
                    return GetUnitModeDisplayString(unitModes[(int)ampUnits]) + " " + acc + " (g's)";
                else
                    return unitString;
            }
            else
            {
                if (ampUnits == enAmplitudeUnits.Displacement)
                    return GetUnitModeDisplayString(unitModes[(int)ampUnits]) + " " + disp + " (microns)";
                else if (ampUnits == enAmplitudeUnits.Velocity)
                    return GetUnitModeDisplayString(unitModes[(int)ampUnits]) + " " + vel + " (mm/sec)";
                else if (ampUnits == enAmplitudeUnits.Acceleration)
                    return GetUnitModeDisplayString(unitModes[(int)ampUnits]) + " " + acc + " (g's)";
                else
                    return unitString;
            }
        }

        /// <summary>
        /// Gets amplitude units for a given unit (this version does not take unit modes into account)
        /// </summary>
        /// <param name="ampUnits">IN: the amplitude units</param>
        /// <param name="unitSystem">IN: the unit system</param>
        /// <param name="unitString">IN: </param>
        /// <returns>
        /// A string to describe the amplitude units (base amplitude units).
        /// </returns>
        public static string SpecBaseUnitString(enAmplitudeUnits ampUnits, enUnitSystem unitSystem, string unitString)
        {
            if (unitSystem == enUnitSystem.US)
            {
                if (ampUnits == enAmplitudeUnits.Displacement)
                    return "mils";
                else if (ampUnits == enAmplitudeUnits.Velocity)
                    return "in/sec";
                else if (ampUnits == enAmplitudeUnits.Acceleration)
                    return "g's";
                else
                    return unitString;
            }
            else
            {
                if (ampUnits == enAmplitudeUnits.Displacement)
                    return "microns";
                else if (ampUnits == enAmplitudeUnits.Velocity)
                    return "mm/sec";
                else if (ampUnits == enAmplitudeUnits.Acceleration)
                    return "g's";
                else
                    return unitString;
            }
        }

        /// <summary>
        /// Gets a unit mode display string
        /// </summary>
        /// <param name="unitMode">IN: The unit mode </param>
        /// <returns>
        /// a string for the user that represents the given unit mode
        /// </returns>
        public static string GetUnitModeDisplayString(enUnitMode unitMode)
        {
            return DataHelper.GetUnitModeDisplayString(unitMode);
        }

        /// <summary> 
        /// Calculates an overall value for a spectrum (requires that the DeltaFreq be set)
        /// </summary>
        /// <param name="arSpec">IN: The spectrum (array) from which to find Rectified RMS value</param>
        /// <returns>
        /// A float representing the overall (RMS) value calculated from the spectrum
        /// </returns>
        public static float CalculateOverall(float[] arSpec)
        {
            return BaseCalculateBandInterval(arSpec, 0, arSpec.Length - 1);
        }

        /// <summary>
        /// Calculates an overall value for a spectrum (requires that the DeltaFreq be set)
        /// </summary>
        /// <param name="arSpec">The spectrum data.</param>
        /// <param name="ampUnit">The amplitude units (see enAmplitudeUnits).</param>
        /// <param name="unitModes">The unit modes.</param>
        /// <param name="unitSystem">The unit system (see enSystemUnits).</param>
        /// <returns>
        /// A float representing the overall (RMS) value calculated from the spectrum
        /// </returns>
        public static float CalculateOverall(float[] arSpec, enAmplitudeUnits ampUnit,
            enUnitMode[] unitModes, enUnitSystem unitSystem)
        {
            return BaseCalculateBandInterval(arSpec, 0, arSpec.Length - 1, ampUnit, unitModes, unitSystem);
        }

        /// <summary>
        /// Calculates a band interval value from a spectrum. 
        /// The value returned will be the Rectified RMS value of the area between the lower 
        /// and upper frequency points.
        /// </summary>
        /// <param name="arSpec">IN: The spectrum array</param>
        /// <param name="freqLower">IN: The lowest frequency of interest</param>
        /// <param name="freqUpper">IN: The highest frequency of interest</param>
        /// <param name="deltaFreq">IN: Delta-Frequency in Hz</param>
        /// <param name="startFreq">IN: The Starting Frequency in Hz</param>
        /// <param name="ampUnit">IN: The Amplitude units to be used when calculating this value.</param>
        /// <param name="unitModes">The unit modes</param>
        /// <param name="unitSystem">IN: The unit system to be used when calculating this value 
        /// (options: 0=US, 1=metric).</param>
        /// <returns>
        /// A float representing the requested band interval value calculated from the spectrum 
        /// </returns>
        public static float CalculateBandInterval(float[] arSpec, float freqLower, float freqUpper,
            float deltaFreq, float startFreq, enAmplitudeUnits ampUnit, enUnitMode[] unitModes, enUnitSystem unitSystem)
        {
            var idxLower = (int)Math.Round((freqLower - startFreq) / deltaFreq);
            if (idxLower < 0)
                idxLower = 0;
            var idxUpper = (int)Math.Round((freqUpper - startFreq) / deltaFreq);
            if (idxUpper > arSpec.Length)
                idxUpper = arSpec.Length;
            if (idxLower > idxUpper)
                return 0.0f;
            return BaseCalculateBandInterval(arSpec, idxLower, idxUpper - 1, ampUnit, unitModes, unitSystem);
        }

        // this is the Displacement (or no conversions) version of BaseCalculateBandInterval
        private static float BaseCalculateBandInterval(float[] arSpec, int idxLower, int idxUpper)
        {
            double sumSquares = 0;
            const double sqrtTwoOverThree = 0.816496580927726;

            for (var i = idxLower; i <= idxUpper; i++)
            {
                var z = arSpec[i] * sqrtTwoOverThree;
                sumSquares = sumSquares + (z * z);
            }

            return (float)Math.Sqrt(sumSquares);
        }

        // this is the overloaded BaseCalculateBandInterval function with unit conversions
        private static float BaseCalculateBandInterval(float[] arSpec, int idxLower, int idxUpper,
            enAmplitudeUnits ampUnit, enUnitMode[] unitModes, enUnitSystem unitSystem)
        {
            double sumSquares = 0;
            var sqrtTwoOverThree = 0.816496580927726;

            for (var i = idxLower; i <= idxUpper; i++)
            {
                var z = arSpec[i] * sqrtTwoOverThree;
                sumSquares = sumSquares + (z * z);
            }

            var conversionFactor = 1.0f;
            var bandIntervalConv = 1.0f;

            conversionFactor = GetConversionFactor(ampUnit, unitModes);

            if (ampUnit == enAmplitudeUnits.Displacement)
            {

                if (unitSystem == enUnitSystem.Metric)
                    bandIntervalConv = 25.4f;
                else
                    bandIntervalConv = 1.0f;
            }
            else
            {
                // Acceleration stays in g's in both unit systems.
                if (unitSystem == enUnitSystem.Metric && ampUnit != enAmplitudeUnits.Acceleration)
                    bandIntervalConv = 25.4f;
                else
                    bandIntervalConv = 1.0f;
            }

            return (float)(Math.Sqrt(sumSquares) * conversionFactor * bandIntervalConv);
        }

        /// <summary>
        /// Performs a 1-D lookup of integrator spectrum value for a given frequency.
        /// </summary>
        /// <param name="frequency">IN: The frequency at which value will be returned.</param>
        /// <returns>
        /// A float representing the integrator conversion to apply to the spectrum at 
        /// the given frequency (locations of spectrum values lying between points in the 
        /// internally stored IntegratorTable are interpolated.)
        /// </returns>
        public static float IntegratorLookup(float frequency)
        {
            var val = frequency / IntegratorTableResolution;
            var idx = (int)val;
            var w = val - idx;
            return (1.0f - w) * IntegratorTable[idx] + w * IntegratorTable[idx + 1];
        }

        /// <summary>
        /// Performs a 1-D lookup of double integrator spectrum value for a given frequency.
        /// </summary>
        /// <param name="frequency">IN: The frequency at which value will be returned.</param>
        /// <returns>
        /// A float representing the double integrator conversion to apply to the spectrum at 
        /// the given frequency (locations of spectrum values lying between points in the 
        /// internally stored DoubleIntegratorTable are interpolated.)
        /// </returns>
        public static float DoubleIntegratorLookup(float frequency)
        {
            var val = frequency / DoubleIntegratorTableResolution;
            var idx = (int)val;
            var w = val - idx;
            return (1.0f - w) * DoubleIntegratorTable[idx] + w * DoubleIntegratorTable[idx + 1];
        }
        /// <summary>
        /// Calculates a "user desired" spectrum based on a source spectrum and source amplitude units.
        /// </summary>
        /// <param name="arSpec">IN: Source spectrum.</param>
        /// <param name="deltaFreq">IN: Delta frequency (Hz).</param>
        /// <param name="unitModes">IN: Array of unit modes.</param>
        /// <param name="sourceAmpUnits">IN: The source amplitude units (units of the ar_spec spectrum).</param>
        /// <param name="desiredAmpUnits">IN: The desired amplitude units of the returned spectrum.</param>
        /// <param name="unitSystem">IN: The desired unit system to use for metric/US conversion.</param>
        /// <param name="adjUnits">IN: flag to use units that keep amplitude magnitudes at a sensible level</param>
        /// <param name="ampUnit">Resulting units</param>
        /// <returns>
        /// A spectrum array in requested amplitudes and unit system.
        /// </returns>
        public static float[] ConvertSpecForDisplay(float[] arSpec, double deltaFreq,
            enUnitMode[] unitModes, enAmplitudeUnits sourceAmpUnits, enAmplitudeUnits desiredAmpUnits,
            enUnitSystem unitSystem, bool adjUnits, out AmpDisplayUnit ampUnit)
        {
            double freq; // current frequency
            float[] arReturnSpec; // array of spectrum data to return
            ampUnit = AmpDisplayUnit.Undefined; // resulting units

            if (arSpec == null)
                return null;

            arReturnSpec = new float[arSpec.Length];
            var len = arSpec.Length;

            var conversionFactor = GetConversionFactor(desiredAmpUnits, unitModes);

            if (sourceAmpUnits == enAmplitudeUnits.Displacement)
            {
                if (desiredAmpUnits == enAmplitudeUnits.Displacement)
                {
                    ampUnit = (unitSystem == enUnitSystem.US ? AmpDisplayUnit.Mil : AmpDisplayUnit.Micron);
                    if (adjUnits)
                    {
                        ampUnit = Helpers.SelectAmplitudeUnit(unitSystem, desiredAmpUnits, arSpec.Min(), arSpec.Max());
                    }

                    var convFactor = 1.0f;
                    switch (ampUnit)
                    {
                        case AmpDisplayUnit.Mil:
                            convFactor = 1.0F;
                            break;
                        case AmpDisplayUnit.Inch:
                            convFactor = 0.001F;
                            break;
                        case AmpDisplayUnit.Foot:
                            convFactor = 8.333333e-05F;
                            break;
                        case AmpDisplayUnit.Micron:
                            convFactor = 25.4F;
                            break;
                        case AmpDisplayUnit.Millimeter:
                            convFactor = 0.0254F;
                            break;
                        case AmpDisplayUnit.Centimeter:
                            convFactor = 0.00254F;
                            break;
                        case AmpDisplayUnit.Meter:
                            convFactor = 0.0000254F;
                            break;
                        default:
                            throw new Exception("ConvertSpecForDisplay - invalid AmpDisplayUnit");
                    }
                    convFactor *= conversionFactor;

                    for (var i = 0; i < arSpec.Length; i++)
                    {
                        arReturnSpec[i] = arSpec[i] * convFactor;
                    }
                }	// end calculating displacement spectrum
                else if (desiredAmpUnits == enAmplitudeUnits.Velocity)	// calculate velocity spectrum
                {
                    ampUnit = (unitSystem == enUnitSystem.US ? AmpDisplayUnit.InchPerSecond : AmpDisplayUnit.MillimeterPerSecond);
                    for (var i = 0; i < arSpec.Length; i++)
                    {
                        // result units in in/sec
                        arReturnSpec[i] = arSpec[i] * (float)(0.006280 * deltaFreq * i);
                    }
                    // Convert units to in/sec or mm/sec
                    var convFactor = 1.0f;
                    switch (ampUnit)
                    {
                        case AmpDisplayUnit.InchPerSecond:
                            convFactor = 1.0f;
                            break;
                        case AmpDisplayUnit.MillimeterPerSecond:
                            convFactor = 25.4f;
                            break;
                        default:
                            throw new Exception("ConvertSpecForDisplay - invalid AmpDisplayUnit");
                    }
                    convFactor *= conversionFactor;
                    for (var i = 0; i < arReturnSpec.Length; i++)
                    {
                        arReturnSpec[i] = arReturnSpec[i] * convFactor;	// apply unit conversions
                    }
                }	// end calculating velocity spectrum
                else if (desiredAmpUnits == enAmplitudeUnits.Acceleration)	// calculate the accel spectrum
                {
                    ampUnit = AmpDisplayUnit.Acceleration;
                    for (var i = 0; i < arSpec.Length; i++)
                    {
                        freq = deltaFreq * i;
                        arReturnSpec[i] = arSpec[i] * (float)(0.0001020 * freq * freq);	// in g's
                    }
                    for (var i = 0; i < arReturnSpec.Length; i++)
                    {
                        arReturnSpec[i] = arReturnSpec[i] * conversionFactor;	// apply unit conversions
                    }
                }	// end calculating acceleration spectrum
            }
            else if (sourceAmpUnits == enAmplitudeUnits.Velocity)
            {
                if (desiredAmpUnits == enAmplitudeUnits.Velocity)
                {
                    ampUnit = (unitSystem == enUnitSystem.US ? AmpDisplayUnit.InchPerSecond : AmpDisplayUnit.MillimeterPerSecond);

                    if (adjUnits)
                    {
                        ampUnit = Helpers.SelectAmplitudeUnit(unitSystem, desiredAmpUnits, arSpec.Min(), arSpec.Max());
                    }

                    var convFactor = 1.0f;
                    switch (ampUnit)
                    {
                        case AmpDisplayUnit.InchPerSecond:
                            convFactor = 1.0f;
                            break;
                        case AmpDisplayUnit.MillimeterPerSecond:
                            convFactor = 25.4f;
                            break;
                        default:
                            throw new Exception("ConvertSpecForDisplay - invalid AmpDisplayUnit");
                    }
                    convFactor *= conversionFactor;
                    for (var i = 0; i < arSpec.Length; i++)
                    {
                        arReturnSpec[i] = arSpec[i] * convFactor;	// apply unit conversions
                    }
                }
                else
                {
                    throw new Exception("SpectrumHelper.ConvertSpecForDisplay - unsupported conversion");
                }
            }
            else if (sourceAmpUnits == enAmplitudeUnits.Acceleration)
            {
                double tempFreq;

                if (desiredAmpUnits == enAmplitudeUnits.Acceleration)
                {
                    Array.Copy(arSpec, 0, arReturnSpec, 0, len);
                    ampUnit = AmpDisplayUnit.Acceleration;
                    for (var i = 0; i < arReturnSpec.Length; i++)
                    {
                        arReturnSpec[i] = arReturnSpec[i] * conversionFactor;
                    }
                }
                else if (desiredAmpUnits == enAmplitudeUnits.Velocity) // calculate the velocity spectrum
                {
                    for (var i = 0; i < arReturnSpec.Length; i++)
                    {
                        // result in in/sec
                        tempFreq = deltaFreq * i;
                        if (tempFreq < IntegratorCrossoverFreq)
                        {
                            // apply IIR single integrator coefs
                            arReturnSpec[i] = arSpec[i] * IntegratorLookup((float)tempFreq);
                        }
                        else
                        {
                            // convert from G's to in/sec
                            arReturnSpec[i] = arSpec[i] * (float)(61.4 / (deltaFreq * i));
                        }
                    }
                    ampUnit = (unitSystem == enUnitSystem.US ? AmpDisplayUnit.InchPerSecond : AmpDisplayUnit.MillimeterPerSecond);
                    var convFactor = 1.0F;

                    switch (ampUnit)
                    {
                        case AmpDisplayUnit.InchPerSecond:
                            convFactor = 1.0f;
                            break;
                        case AmpDisplayUnit.MillimeterPerSecond:
                            convFactor = 25.4f;
                            break;
                        default:
                            throw new Exception("ConvertSpecForDisplay - invalid AmpDisplayUnit");
                    }
                    convFactor *= conversionFactor;
                    for (var i = 0; i < arReturnSpec.Length; i++)
                    {
                        arReturnSpec[i] = arReturnSpec[i] * convFactor;	// apply unit conversions
                    }
                }	// end calculating velocity spectrum
                else if (desiredAmpUnits == enAmplitudeUnits.Displacement) // calculate the displacement spectrum
                {
                    arReturnSpec[0] = 0.0f;
                    for (var i = 1; i < arSpec.Length; i++)
                    {
                        // we don't perform the time domain integration, so let's assume frequencies > 2.0 Hz
                        tempFreq = deltaFreq * i;
                        if (tempFreq < DoubleIntegratorCrossoverFreq)
                        {
                            // result in mils
                            // apply IIR double integrator coefs
                            arReturnSpec[i] = arSpec[i] * DoubleIntegratorLookup((float)tempFreq);
                        }
                        else
                        {
                            // result in mils
                            arReturnSpec[i] = arSpec[i] * (float)(9780.0 / (tempFreq * tempFreq));
                        }
                    }
                    ampUnit = unitSystem == enUnitSystem.US ? AmpDisplayUnit.Mil : AmpDisplayUnit.Micron;

                    if (adjUnits)
                    {
                        ampUnit = Helpers.SelectAmplitudeUnit(unitSystem, desiredAmpUnits, arReturnSpec.Min(), arReturnSpec.Max());
                    }

                    var convFactor = 1.0f;
                    switch (ampUnit)
                    {
                        case AmpDisplayUnit.Mil:
                            convFactor = 1.0F;
                            break;
                        case AmpDisplayUnit.Inch:
                            convFactor = 0.001F;
                            break;
                        case AmpDisplayUnit.Foot:
                            convFactor = 8.333333e-05F;
                            break;
                        case AmpDisplayUnit.Micron:
                            convFactor = 25.4F;
                            break;
                        case AmpDisplayUnit.Millimeter:
                            convFactor = 0.0254F;
                            break;
                        case AmpDisplayUnit.Centimeter:
                            convFactor = 0.00254F;
                            break;
                        case AmpDisplayUnit.Meter:
                            convFactor = 0.0000254F;
                            break;
                        default:
                            throw new Exception("ConvertSpecForDisplay - invalid AmpDisplayUnit");
                    }
                    convFactor *= conversionFactor;
                    for (var i = 0; i < arSpec.Length; i++)
                    {
                        arReturnSpec[i] = arReturnSpec[i] * convFactor;
                    }
                } // end calculating displacement spectrum
            }
            else
            {
                ampUnit = AmpDisplayUnit.Undefined;
                Array.Copy(arSpec, 0, arReturnSpec, 0, len);
            }

            // preset DC and first bin to zero
            if (arReturnSpec != null && arReturnSpec.Length >= 2)
            {
                for (var i = 0; i < 2; i++)
                {
                    arReturnSpec[i] = 0f;
                }
            }

            return arReturnSpec;
        }
    }
}
