namespace QUAVIREX.Common
{
    /// <summary>
    /// Imperial is 0, the default value.
    /// </summary>
    public enum enUnitSystem
    {
        Imperial, Metric
    }
}
