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
    }
}
