namespace QUAVIREX.Common
{
    /// <summary>
    /// Imperial is 0, the default value.
    /// </summary>
    public enum enUnitSystem
    {
        Imperial, Metric,
        // names that callers use: an alias shares its member's value, the others have their own
        English = Imperial,
        EnglishUS = Imperial,
        IPS = Imperial,
        METRIC = Metric,
        MetricUS = Metric,
        SI = Metric,
        US = Imperial,
        US_Customary = Imperial,
        Un_UnitSystem_English = Imperial,
        Un_UnitSystem_Metric = Metric,
        imperial = Imperial,
    }
}
