namespace QUAVIREX.Common
{
	/// <summary>
	/// CPM differs from Hz by a factor of 60.
	/// </summary>
	public enum enFreqUnits
	{
		Hz,
		CPM
	}
}
