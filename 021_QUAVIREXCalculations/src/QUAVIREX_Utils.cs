namespace QUAVIREX.Calculations
{
    /// <summary>
    /// Unit factors StereoDispCalcs uses.
    /// </summary>
    public static class QUAVIREX_Utils
    {
        /// <summary>
        /// Multiplies a length in feet into metres (1 ft = 0.3048 m): StereoDispCalcs turns a
        /// distance in feet into metres with it, and mils per foot into mils per metre by dividing.
        /// </summary>
        public const double FEET_TO_METERS = 0.3048;
    }
}
