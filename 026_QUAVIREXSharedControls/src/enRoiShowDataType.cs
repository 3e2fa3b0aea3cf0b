namespace QUAVIREX.Shared.Controls
{
    public enum enRoiShowDataType
    {
        /// <summary>
        /// None is 0, so an unset field of this type holds None.
        /// </summary>
        None,
        Max_PkPk,
        X_PkPk,
        Y_PkPk,
        Z_PkPk,
        // names that callers use: an alias shares its member's value, the others have their own
        Nothing = None,
    }
}
