namespace QUAVIREX.Common
{
    /// <summary>
    /// Left is 0, the default value.
    /// </summary>
    public enum enStereoChannel
    {
        Left,
        Right
    }
}
