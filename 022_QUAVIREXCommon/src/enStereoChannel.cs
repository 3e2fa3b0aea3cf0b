namespace QUAVIREX.Common
{
    /// <summary>
    /// Left is 0, the default value.
    /// </summary>
    public enum enStereoChannel
    {
        Left,
        Right,
        // names that callers use: an alias shares its member's value, the others have their own
        A = Left,
        EST_Monoscopic = 2,
        LEFT = Left,
        LT = Left,
        Mono = EST_Monoscopic,
        RIGHT = Right,
        STEREO_CHANNEL_LEFT = Left,
        STEREO_CHAN_A = Left,
        Threshold = 3,
    }
}
