namespace QUAVIREX.Common
{
	/// <summary>
	/// Values are implicit, so a new member belongs at the end.
	/// </summary>
	public enum enExportType
	{
		SideBySide,
		OnlyAmplified
	}
}
