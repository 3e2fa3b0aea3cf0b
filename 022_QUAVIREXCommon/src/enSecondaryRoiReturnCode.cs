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
		UserLoc,
		// names that callers use: an alias shares its member's value, the others have their own
		Exception = 5,
		Fatal_CalculationException = 6,
		ImageProcessingError = 7,
		InvalidImages = 8,
		ROI_FOUND = Success,
		ROI_NO_MATCH = 9,
		UsingManualOffset = 10,
	}
}
