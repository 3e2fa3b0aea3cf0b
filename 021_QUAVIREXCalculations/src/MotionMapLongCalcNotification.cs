namespace QUAVIREX.Calculations
{
    /// <summary>
    /// Called by a map calculator when building an overlay needs a long calculation first.
    /// </summary>
    public delegate void MotionMapLongCalcNotification();
}
