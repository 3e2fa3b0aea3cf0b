namespace QUAVIREX.Calculations
{
    /// <summary>
    /// Called once by MAEvaluator when its frame buffer first holds a full cycle, so the receiver
    /// can start taking amplified frames.
    /// </summary>
    public delegate void FrameAvailableCallBack();
}
