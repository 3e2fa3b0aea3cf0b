using System;
using System.Collections.Generic;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// A mode of the structure: its frequency and damping (percent of critical) and the band
    /// around it that a filtered recording passes. A mode found by the curve fit groups the modes
    /// that the single derived measurements gave (ListModeShapes). FilteredRecording names the
    /// recording filtered at the mode in the project's recording folder; FilteredOpticalTriaxes
    /// caches each location's motion in it, by location Id.
    /// </summary>
    [Serializable]
    public class ModeShape
    {
        public ModeShape(double centerFrequency, double dampingFactor, double minFrequency, double maxFrequency, ModeShapeSource source)
        {
            CenterFrequency = centerFrequency;
            DampingFactor = dampingFactor;
            MinFrequency = minFrequency;
            MaxFrequency = maxFrequency;
            Source = source;
        }

        public bool Active { get; set; } = true;
        public double CenterFrequency { get; set; }
        public double DampingFactor { get; set; }
        public double MinFrequency { get; set; }
        public double MaxFrequency { get; set; }
        public ModeShapeSource Source { get; set; }
        public string FilteredRecording { get; set; }
        public Dictionary<string, OpticalTriax> FilteredOpticalTriaxes { get; set; } = new Dictionary<string, OpticalTriax>();
        public List<ModeShape> ListModeShapes { get; set; } = new List<ModeShape>();
    }
}
