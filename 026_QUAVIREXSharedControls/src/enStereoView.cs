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
        // names that callers use: an alias shares its member's value, the others have their own
        Left = LeftCamera,
        OverlayPair = StereoRegion,
        Right = RightCamera,
        StereoLeft = LeftCamera,
        StereoOverlap = StereoRegion,
        StereoRight = RightCamera,
    }
}
