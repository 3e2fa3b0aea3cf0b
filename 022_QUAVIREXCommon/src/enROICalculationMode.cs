namespace QUAVIREX.Common
{
	/// <summary>
	/// Values are implicit, so a new mode belongs at the end.
	/// </summary>
	public enum enROICalculationMode
	{
		Standard,
		Edge_Horiz,
		Edge_Vert,
		Transient,
		Trigger,
		VirtualSensor,
		FixedStandard
	}
}
