/*
 * Phase map directions pairing edge and motion axes; None is zero.
 */
namespace QUAVIREX.Common
{
	public enum enPhaseMapDirectionality
	{
		None,
		HorzEdge_VertMotion,
		VertEdge_HorzMotion
	}
}
