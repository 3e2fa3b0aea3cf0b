namespace QUAVIREX.Common
{
	/// <summary>
	/// None is 0, the default value.
	/// </summary>
	public enum enHighPassFilter
	{
		None, Hz_1
	}
}
