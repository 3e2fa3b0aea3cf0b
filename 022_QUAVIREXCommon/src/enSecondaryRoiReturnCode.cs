namespace QUAVIREX.Common
{
	/// <summary>
	/// Unknown is 0 so that an unset result is not read as Success.
	/// </summary>
	public enum enSecondaryRoiReturnCode
	{
		Unknown,
		Success,
		Failure,
		NoImages,
		UserLoc
	}
}
