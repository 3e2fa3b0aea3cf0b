namespace QUAVIREX.Common
{
	/// <summary>
	/// RMS is fixed at 0, the default.
	/// </summary>
	public enum enUnitMode
	{
        RMS = 0,
        Pk,
        PkPk
	}
}
