namespace QUAVIREX.Common
{
	/// <summary>
	/// RMS is fixed at 0, the default.
	/// </summary>
	public enum enUnitMode
	{
        RMS = 0,
        Pk,
        PkPk,
        // names that callers use: an alias shares its member's value, the others have their own
        AP = 3,
        Amplitude = 4,
        GRatio = 5,
        Ips = 6,
        Linear = 7,
        MPerSecSq = 8,
        MeanValue = 9,
        Micro = 10,
        Milli = 11,
        PK = Pk,
        PK_PK = PkPk,
        Peak = Pk,
        Peak2Peak = PkPk,
        PeakToPeak = PkPk,
        PerSecond = 12,
        PerSecondSquared = 13,
        Rms = RMS,
        Un_UnitMode_RMS = RMS,
        Un_UnitMode_Zero_Peak = Pk,
        dB = 14,
	}
}
