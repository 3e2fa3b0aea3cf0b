namespace QUAVIREX.Shared.Controls
{
    public enum enRegionSegmentSense
    {
        /// <summary>
        /// Inclusive is 0, the default for an unset field of this type.
        /// </summary>
        Inclusive,
        Exclusive,
        // names that callers use: an alias shares its member's value, the others have their own
        Add = 2,
        Dark = 3,
        Exclude = Exclusive,
        Include = Inclusive,
        Objects = 4,
    }
}
