/*
 * Color processing choices numbered 0 to 7 with no gaps; Default is 0.
 */
namespace FlyCapture2Managed
{
	public enum ColorProcessingAlgorithm
	{
		Directional = 7,
		Rigorous = 5,
		HQLinear = 4,
		EdgeSensing = 3,
		NearestNeighbor = 2,
		NoColorProcessing = 1,
		Default = 0,
		IPP = 6
	}
}
