namespace QUAVIREX.Common
{
	/// <summary>
	/// Hann is 0, the default value.
	/// </summary>
	public enum enWindowType
	{
		Hann,
		Other,
	}
}
