namespace FastecImaging
{
	/// <summary>
	/// Library return code that FastecShim compares the Fastec calls against.
	/// </summary>
	public static class FastecConstants
	{
		public const Fastec.FI_STATUS FI_OK = Fastec.FI_STATUS.FI_OK;
	}
}
