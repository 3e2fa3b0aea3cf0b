namespace ModalAnalysis
{
	/// <summary>
	/// Read-only dialog of a project's stored hammer settings (after acquisition they can no longer
	/// be edited): the shaker's information dialog showing only the force sensor's sensitivity and
	/// the trigger level, as a hammer has no excitation signal. Only OK closes it.
	/// </summary>
	public class HammerInfoDlg : ShakerInfoDlg
	{
		public HammerInfoDlg(double sensitivity, double triggerLevel, QUAVIREX.Common.enUnitSystem unitSystem)
			: base(sensitivity, triggerLevel, string.Empty, false, unitSystem)
		{
			Text = "Hammer Input Configuration";
			foreach (string name in new[] { "labelExitationFile", "textExitationFile", "checkBoxUserDefined" })
			{
				Controls[name].Visible = false;
			}
		}
	}
}
