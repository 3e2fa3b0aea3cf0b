namespace QUAVIREX.Shared.Controls
{
    public enum enStereoView
    {
        /// <summary>
        /// LeftCamera is 0, the default for an unset field of this type.
        /// </summary>
        LeftCamera,
        RightCamera,
        StereoRegion,
    }
}
