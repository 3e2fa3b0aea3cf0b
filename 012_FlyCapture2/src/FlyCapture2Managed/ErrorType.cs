/*
 * Status codes. Ok is 0 and so the default value of the enum, and Undefined is -1. The failure
 * kinds fill every value from 1 to 42 with none repeated, so casting any int from -1 to 42 yields
 * a named member. Values above 42 or below -1 have no name, and ToString prints them as the bare
 * number.
 */
namespace FlyCapture2Managed
{
	public enum ErrorType
	{
		IncompatibleDriver = 42,
		ImageConsistencyError = 41,
		BufferTooSmall = 40,
		ImageLibraryFailure = 39,
		ImageConversionFailed = 38,
		IsochBandwidthExceeded = 37,
		IsochSyncFailed = 36,
		IsochStopFailed = 35,
		IsochRetrieveBufferFailed = 34,
		IsochStartFailed = 33,
		IsochNotStarted = 32,
		IsochAlreadyStarted = 31,
		IsochFailed = 30,
		WriteRegisterFailed = 29,
		ReadRegisterFailed = 28,
		RegisterFailed = 27,
		PropertyNotPresent = 26,
		PropertyFailed = 25,
		TriggerFailed = 24,
		StrobeFailed = 23,
		IidcFailed = 22,
		LutFailed = 21,
		InvalidGeneration = 20,
		BusMasterFailed = 19,
		Timeout = 18,
		NotSupported = 17,
		NotInFormat7 = 16,
		InvalidMode = 15,
		InvalidPacketSize = 14,
		FailedGuid = 13,
		NotFound = 12,
		LowLevelFailure = 11,
		MemoryAllocationFailed = 10,
		InvalidBuManager = 9,
		InvalidSettings = 8,
		InvalidParameter = 7,
		NotInitialized = 6,
		InitFailed = 5,
		NotConnected = 4,
		FailedBusMasterConnection = 3,
		NotImplemented = 2,
		Failed = 1,
		Ok = 0,
		Undefined = -1
	}
}
