namespace QUAVIREX.Common
{
	/// <summary>
	/// Values are implicit, so a new member belongs at the end.
	/// </summary>
	public enum enFeatureType
	{
		AllFeatures,
		BestSingleCorner,
		BestCorners,
		HorizontalEdges,
		VerticalEdges,
		// names that callers use: an alias shares its member's value, the others have their own
		AllFeaturesHarris = 5,
		GoodFeaturesHarris = 6,
		GoodFeaturesShiTomasi = 7,
		HorizontalEdgeCenter = 8,
		eGFTT = 9,
		eHarrisPeak = 10,
		eHarrisPeak5 = 11,
		eLineVert = 12,
	}
}
