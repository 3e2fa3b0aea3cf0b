using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
	/// <summary>
	/// Order sets the numeric values, which must stay equal to the matching enum elsewhere, so add
	/// models only at the end.
	/// </summary>
	[DataContract]
	public enum enCameraModel	//	These must match the values in Common.Hardware.enCameraModel
	{
		[EnumMember]GS3_U3_23S6M,
		[EnumMember]GS3_U3_32S4M,
		[EnumMember]IL5QM8256_R,
		[EnumMember]ORX_10G_51S5M,
		[EnumMember]CM3_U3_13S2M,
		[EnumMember]PHANTOM,
		[EnumMember]PHOTRON,
		[EnumMember]GS3_U3_23S6C,
		[EnumMember]BASLER_ACA1920M,
		[EnumMember]BASLER_ACA1920C,
		[EnumMember]BFS_U3_32S4M_BD,
		[EnumMember]BFS_U3_16S2M_BD,
		[EnumMember]PL_D753MU_AF16,
		[EnumMember]PL_D753MU_BL_AF,
		[EnumMember]IX,
		[EnumMember]HS7,
		[EnumMember]IL5,
		[EnumMember]TS5,
		[EnumMember]HS5,
		[EnumMember]IL3,
		[EnumMember]IL4,
		[EnumMember]TS3,
		[EnumMember]TS4,
		[EnumMember]PL_D753MU_T,
		[EnumMember]PL_X957MG_BL,
		[EnumMember]BASLER_ACE2_5GIGE,
		[EnumMember]IRIS_HS,
		[EnumMember]IRIS_MA,
		/// <summary>
		/// Stays last so that new models can be added before it.
		/// </summary>
		[EnumMember]Unrecognized
	}
}
