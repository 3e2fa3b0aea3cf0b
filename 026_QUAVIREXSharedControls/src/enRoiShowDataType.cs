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
    }
}
