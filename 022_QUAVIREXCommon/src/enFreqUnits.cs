namespace QUAVIREX.Common
{
	/// <summary>
	/// CPM differs from Hz by a factor of 60.
	/// </summary>
	public enum enFreqUnits
	{
		Hz,
		CPM,
		// names that callers use: an alias shares its member's value, the others have their own
		Frequency = 2,
		Hertz = Hz,
		KHz = 3,
		RPM = CPM,
	}
}
