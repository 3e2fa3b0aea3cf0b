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
    }
}
