using System;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// The project's display choices: what the Acquire pane shows and does while it collects
    /// samples, and what the stability plot draws.
    /// </summary>
    [Serializable]
    public class PlotProperties
    {
        public PlotPreference LiveDisplayPlotPreference { get; set; }
        public bool AcquisitionSoundEffects { get; set; }
        public bool AutoAcquisition { get; set; }
        public bool AutoMxDownload { get; set; }
        public bool ShowStabilityPlotSymbols { get; set; } = true;
        public bool ShowStabilityPlotModeShapes { get; set; } = true;
    }
}
