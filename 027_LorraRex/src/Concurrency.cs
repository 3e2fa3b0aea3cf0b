namespace LorraRex
{
    /// <summary>
    /// No members yet: 026's ImageZoomPan.ImageDisplay.cs imports it with using static, and nothing it calls comes from here.
    /// </summary>
    public static class Concurrency
    {
    }
}
