namespace CommunicationsLibrary
{
	/// <summary>
	/// The state of a communication connection
	/// </summary>
	public enum enCommStatus
	{
		/// <summary>
		/// Only some of these states are ever set by the client.
		/// </summary>
		WaitingForConnection,
		Connected,
		Disconnected,
		ClientNotAvailable,
	}
}
