/*
 * Result codes of an edge search, OK being the zero default.
 */
namespace QUAVIREX.Common
{
	public enum enFindEdgeStatus
	{
		OK,
		LineTooShort,
		TooCloseToBorder,
		IncorrectSlope,
		Error
	}
}
