namespace QUAVIREX.Shared.Controls
{
    public enum enRegionSetType
    {
        /// <summary>
        /// Amplification is 0, the default for an unset field of this type.
        /// </summary>
        Amplification,
        Mapping,
        Mapping_Uncal,
        // names that callers use: an alias shares its member's value, the others have their own
        AmplifyRecal = 3,
        Amplitude = 4,
        AmplitudeAlarms = 5,
    }
}
