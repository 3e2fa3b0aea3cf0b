/*
 * Extraction states; Failed is -1, so the default zero reads Unknown.
 */
namespace QUAVIREX.Common
{
	public enum enExternalStorageExtractionState
	{
		Failed = -1,
		Unknown = 0,
		Started,
		Completed,
		Canceled,
		ClientNotifiedOfSuccess
	}
}
