namespace QUAVIREX.Common
{
	/// <summary>
	/// Values are implicit, so a new member belongs at the end.
	/// </summary>
	public enum enExportType
	{
		SideBySide,
		OnlyAmplified,
		// names that callers use: an alias shares its member's value, the others have their own
		BothVideos = SideBySide,
		OnlyAmplifiedImage = OnlyAmplified,
		Video = 2,
	}
}
