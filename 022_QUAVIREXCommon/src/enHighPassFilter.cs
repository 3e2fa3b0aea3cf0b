namespace QUAVIREX.Common
{
	/// <summary>
	/// None is 0, the default value.
	/// </summary>
	public enum enHighPassFilter
	{
		None, Hz_1,
		// names that callers use: an alias shares its member's value, the others have their own
		Disabled = None,
		NONE = None,
		Off = None,
		TenHz = 2,
		none = None,
	}
}
