namespace QUAVIREX.Common
{
	/// <summary>
	/// Hann is 0, the default value.
	/// </summary>
	public enum enWindowType
	{
		Hann,
		Other,
		// names that callers use: an alias shares its member's value, the others have their own
		HANNING = Hann,
		Hamming = 2,
		Hanning = Hann,
		NONE = None,
		None = 3,
		Rectangular30DB = 4,
		enHamming = Hamming,
	}
}
