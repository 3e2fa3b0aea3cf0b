namespace QUAVIREX.Common
{
	/// <summary>
	/// Values are implicit, so a new member belongs at the end.
	/// </summary>
	public enum enReturnSamples
	{
		Single,
		Latest,
		All,
		AllButLatest,
		// names that callers use: an alias shares its member's value, the others have their own
		ONE = Single,
		Time = 4,
	}
}
