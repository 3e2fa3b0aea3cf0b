/*
 * Defines the fixed text values placed in TransportData.Message. Each routing constant names a
 * source and a target application. STATUS_CHECK is the heartbeat that CommManagerClient sends
 * right after connecting and every 2000 ms while connected, and CommManagerServer drops it before
 * invoking its MessageReceivedDelegate.
 */
namespace CommunicationsLibrary
{
	public class CommStrings
	{
		/// <summary>
		/// Being a const, this value is compiled into every assembly that reads it, so sender and
		/// receiver must both be rebuilt after an edit, or heartbeats will reach AnnounceMessages
		/// instead of being skipped.
		/// </summary>
		public const string STATUS_CHECK = "Status_Check";
		//Amplification to various other apps
		public const string AMP_TO_EXP = "Amplification_to_Explorer";
		/// <summary>
		/// Receivers see only the string, so each value here must match, letter for letter, the
		/// text its peer compares against.
		/// </summary>
		public const string MA_TO_ACQ = "Amplification_to_Acquisition";
		public const string MA_TO_MOV = "Amplification_to_MotionStudio";
		public const string MA_TO_MON = "Amplification_to_Monitor";

		//Explorer to various other apps
		public const string EXP_TO_AMP = "Explorer_to_Amplification";
		public const string EXP_TO_ACQ = "Explorer_to_Acquisition";
		public const string EXP_TO_MOV = "Explorer_to_MotionStudio";
		public const string EXP_TO_MON = "Explorer_to_Monitor";

		//Acquisition to various other apps
		public const string ACQ_TO_EXP = "Acquisition_to_Explorer";
		public const string ACQ_TO_MA = "Acquisition_to_Amplification";
		public const string ACQ_TO_MOV = "Acquisition_to_MotionStudio";
		public const string ACQ_TO_MON = "Acquisition_to_Monitor";

		//MotionStudio to various other apps
		public const string MOV_TO_EXP = "MotionStudio_to_Explorer";
		public const string MOV_TO_MA = "MotionStudio_to_Amplification";
		public const string MOV_TO_MON = "MotionStudio_to_Montitor";
		public const string MOV_TO_ACQ = "MotionStudio_to_Acquisition";

		//Monitor to various other apps
		public const string MON_TO_EXP = "Monitor_to_Explorer";
		public const string MON_TO_MA = "Monitor_to_Amplification";
		public const string MON_TO_ACQ = "Monitor_to_Acquisition";
		public const string MON_TO_MOV = "Monitor_to_MotionStudio";

		//Reporting app related
		public const string AMP_TO_REP = "Amplification_to_Reporting";
		public const string REP_TO_AMP = "Reporting_to_Amplification";
		public const string EXP_TO_REP = "Explorer_to_Reporting";
		public const string REP_TO_EXP = "Reporting_to_Explorer";
		public const string MOV_TO_REP = "MotionStudio_to_Reporting";
		public const string REP_TO_MOV = "Reporting_to_MotionStudio";

		//Modal Amplified related 
		public const string MDL_TO_AMP = "Modal_to_Amplification";
		public const string AMP_TO_MDL = "Amplification_to_Modal";
		public const string MDL_TO_EXP = "Modal_to_Explorer";
		public const string EXP_TO_MDL = "Explorer_to_Modal";

		//Generic
		public const string CLOSE_MSG = "CLOSE_IMMEDIATELY";
	}
}
