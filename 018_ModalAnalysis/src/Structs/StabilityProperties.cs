using System;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// Settings of the stability (curve fit) calculation: the frequency band and model orders it
    /// fits, the tolerances (fractions) within which a pole counts as stable, and the tolerance
    /// within which the modes of the single derived measurements are grouped into one.
    /// </summary>
    [Serializable]
    public class StabilityProperties
    {
        public double MinFrequency { get; set; }
        public double MaxFrequency { get; set; }
        public int MinOrder { get; set; }
        public int MaxOrder { get; set; }
        public double PoleTolerance { get; set; }
        public int RepeatedPoles { get; set; }
        public double FrequencyTolerance { get; set; }
        public double DampingTolerance { get; set; }
        public double ModeShapeGroupingTolerance { get; set; }

        /// <summary>
        /// The whole band a camera at framerate resolves (up to its Nyquist frequency, from 1 Hz),
        /// orders 2 to 20, poles stable within 1 % frequency and 5 % damping, grouped within 2 %.
        /// </summary>
        public void SetDefaults(double framerate)
        {
            MinFrequency = 1.0;
            MaxFrequency = framerate > 0 ? framerate / 2.0 : 0.0;
            MinOrder = 2;
            MaxOrder = 20;
            PoleTolerance = 0.01;
            RepeatedPoles = 3;
            FrequencyTolerance = 0.01;
            DampingTolerance = 0.05;
            ModeShapeGroupingTolerance = 0.02;
        }
    }
}
