namespace QUAVIREX.Shared.Controls
{
    public enum enPlotType
    {
        Spectrum,
        Waveform,
        /// <summary>
        /// SpecAndWfrm is listed as a plot type of its own, separate from Spectrum and Waveform.
        /// </summary>
        SpecAndWfrm,
        Orbit,
        Transient,
        Path,
        Trend,
        // names that callers use: an alias shares its member's value, the others have their own
        Wave = Waveform,
    }
}
