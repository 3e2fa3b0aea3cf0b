/*
 * Serializable camera configuration states, Idle (0) through Completed (3).
 */
using System.Runtime.Serialization;

namespace QUAVIREX.Common
{
	[DataContract]
	public enum enCameraConfigState
	{
		[EnumMember]Idle,
		[EnumMember]Requested,
		[EnumMember]InProgress,
		[EnumMember]Completed
	}
}
