namespace QUAVIREX.Common
{
	/// <summary>
	/// The order is not grouped: Z layouts come after the X and Y ones, so add new layouts only at
	/// the end.
	/// </summary>
	public enum enPlotLayout
	{
        X,
        Y,
		X_Y_Vertical,
		X_Y_Horizontal,
		X_SW_Vertical,
		X_SW_Horizontal,
		Y_SW_Vertical,
		Y_SW_Horizontal,
        Z,
        Z_SW_Vertical,
        Z_SW_Horizontal,
        X_Z_Vertical,
        X_Z_Horizontal,
        Y_Z_Vertical,
        Y_Z_Horizontal
    }

}
