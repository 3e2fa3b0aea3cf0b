namespace QUAVIREX.Shared.Controls
{
    public enum enMotionVectorOrientation
    {
        /// <summary>
        /// X_Y is 0, the default for an unset field of this type.
        /// </summary>
        X_Y,
        X,
        Y,
        // names that callers use: an alias shares its member's value, the others have their own
        BOTH = X_Y,
    }
}
