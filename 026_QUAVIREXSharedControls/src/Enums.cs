namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// Enumerations shared by the plots.
	/// </summary>
	public static class Enums
	{
		/// <summary> Index of a coordinate in an (X, Y, Z) array. </summary>
		public enum enArrayDim
		{
			X = 0,
			Y = 1,
			Z = 2
		}
	}
}
