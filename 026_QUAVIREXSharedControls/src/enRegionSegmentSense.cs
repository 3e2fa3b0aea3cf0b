namespace QUAVIREX.Shared.Controls
{
    public enum enRegionSegmentSense
    {
        /// <summary>
        /// Inclusive is 0, the default for an unset field of this type.
        /// </summary>
        Inclusive,
        Exclusive,
    }
}
