namespace QUAVIREX.Shared.Controls
{
    public enum enSliderType
    {
        /// <summary>
        /// Standard is 0, the default for an unset field of this type.
        /// </summary>
        Standard,
        DoubleRegion,
        // names that callers use: an alias shares its member's value, the others have their own
        SingleRegion = 2,
    }
}
