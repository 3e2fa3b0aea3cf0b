#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace IxveTo.grpc {
  public static partial class QUAVIREXCameraService
  {
    /// <summary>
    /// Full service name sent on every call. gRPC joins it with each method name to form the
    /// request path, for example "/QUAVIREXCamServer.QUAVIREXCameraService/ReadRegister". The
    /// server routes on that exact string, so it must keep the package prefix "QUAVIREXCamServer"
    /// even though the C# namespace is IxveTo.grpc. Changing either part makes every call fail as
    /// unimplemented.
    /// </summary>
    static readonly string __ServiceName = "QUAVIREXCamServer.QUAVIREXCameraService";

    /// <summary>
    /// Every marshaller below follows this pattern. Serialization goes straight to
    /// __Helper_SerializeMessage. Deserialization passes the DeserializationContext and this type's
    /// static Parser to __Helper_DeserializeMessage, then casts the result back to the message
    /// type. The Parser and the cast must name the same type: if NotifyEnable's cast were paired
    /// with another type's Parser, each incoming message would fail with an InvalidCastException.
    /// The GeneratedCode attribute lets tools that honour it skip the field.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.NotifyEnable> __Marshaller_QUAVIREXCamServer_NotifyEnable = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.NotifyEnable) __Helper_DeserializeMessage(context, global::IxveTo.grpc.NotifyEnable.Parser));
    /// <summary>
    /// AsyncNotifyResponse appears only as the response side of the duplex AsyncNotify. The server
    /// may push many of these over one call, so this deserializer runs once per pushed message, not
    /// once per call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.AsyncNotifyResponse> __Marshaller_QUAVIREXCamServer_AsyncNotifyResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.AsyncNotifyResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.AsyncNotifyResponse.Parser));
    /// <summary>
    /// ReadRegisterRequest serves ReadRegister alone. That call's reply goes through the widely
    /// shared JsonResponse marshaller on the next line, so one call's request and response are
    /// parsed by marshallers of very different reach.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.ReadRegisterRequest> __Marshaller_QUAVIREXCamServer_ReadRegisterRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.ReadRegisterRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.ReadRegisterRequest.Parser));
    /// <summary>
    /// JsonResponse is the most widely shared response marshaller here. Register reads and writes,
    /// the parameterless queries such as GetVersion, the capture starters, UploadFirmware and the
    /// server-streamed StreamTelemetryNotify all decode through it. Any change to the JsonResponse
    /// message layout changes how every one of those replies is parsed.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.JsonResponse> __Marshaller_QUAVIREXCamServer_JsonResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.JsonResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.JsonResponse.Parser));
    /// <summary>
    /// MultipleRegisterRequest is the request of ReadMultipleRegister. The type name need not
    /// repeat the method name, because only the string literal inside the Method definition reaches
    /// the wire, never a type or field name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.MultipleRegisterRequest> __Marshaller_QUAVIREXCamServer_MultipleRegisterRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.MultipleRegisterRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.MultipleRegisterRequest.Parser));
    /// <summary>
    /// WriteRegistersRequest is used by WriteRegisters only. Its reply is the same JsonResponse
    /// used by the register reads, so a caller tells a read result from a write result by which
    /// call it made, not by the reply type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.WriteRegistersRequest> __Marshaller_QUAVIREXCamServer_WriteRegistersRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.WriteRegistersRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.WriteRegistersRequest.Parser));
    /// <summary>
    /// Empty is the protobuf well-known message with no fields, so a request sent through this
    /// marshaller serializes to a zero-length payload. Every call declared below with an Empty
    /// request uses it, and no shown method uses it for a response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::Google.Protobuf.WellKnownTypes.Empty> __Marshaller_google_protobuf_Empty = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::Google.Protobuf.WellKnownTypes.Empty) __Helper_DeserializeMessage(context, global::Google.Protobuf.WellKnownTypes.Empty.Parser));
    /// <summary>
    /// GetDateTimeResponse is the reply of GetDateTime only. SetDateTime answers with the generic
    /// Response instead, so the getter and the setter of this value use different reply types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.GetDateTimeResponse> __Marshaller_QUAVIREXCamServer_GetDateTimeResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.GetDateTimeResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.GetDateTimeResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.SetDateTimeRequest> __Marshaller_QUAVIREXCamServer_SetDateTimeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.SetDateTimeRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.SetDateTimeRequest.Parser));
    /// <summary>
    /// Response is the generic reply of most calls named Set..., and also of StartLiveStream,
    /// StopLiveStream, EndPipingMode, Reboot and Shutdown. As with JsonResponse, editing its
    /// message definition changes how all of them decode at once.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.Response> __Marshaller_QUAVIREXCamServer_Response = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.Response) __Helper_DeserializeMessage(context, global::IxveTo.grpc.Response.Parser));
    /// <summary>
    /// StreamEnable is the client-to-server type of the duplex ImageStream call. Because the call
    /// is duplex, the client may keep sending StreamEnable messages after frames have started
    /// arriving, and each one passes through this marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.StreamEnable> __Marshaller_QUAVIREXCamServer_StreamEnable = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.StreamEnable) __Helper_DeserializeMessage(context, global::IxveTo.grpc.StreamEnable.Parser));
    /// <summary>
    /// ImageData is decoded once for each message the server sends on ImageStream. It appears
    /// nowhere else, so changes to this type affect that one call only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.ImageData> __Marshaller_QUAVIREXCamServer_ImageData = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.ImageData) __Helper_DeserializeMessage(context, global::IxveTo.grpc.ImageData.Parser));
    /// <summary>
    /// GetCameraLicenseInfoResponse is separate from UploadLicenseResponse, the reply of the
    /// client-streamed UploadLicense. Reading license information and uploading a license therefore
    /// decode different message types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.GetCameraLicenseInfoResponse> __Marshaller_QUAVIREXCamServer_GetCameraLicenseInfoResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.GetCameraLicenseInfoResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.GetCameraLicenseInfoResponse.Parser));
    /// <summary>
    /// GetHardwareInfoRequest and the response on the next line form a pair used by GetHardwareInfo
    /// alone. Unlike the parameterless queries, this call carries its own request message, so Empty
    /// cannot stand in for it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.GetHardwareInfoRequest> __Marshaller_QUAVIREXCamServer_GetHardwareInfoRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.GetHardwareInfoRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.GetHardwareInfoRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.GetHardwareInfoResponse> __Marshaller_QUAVIREXCamServer_GetHardwareInfoResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.GetHardwareInfoResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.GetHardwareInfoResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.GetCameraResourcesRequest> __Marshaller_QUAVIREXCamServer_GetCameraResourcesRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.GetCameraResourcesRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.GetCameraResourcesRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.GetCameraResourcesResponse> __Marshaller_QUAVIREXCamServer_GetCameraResourcesResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.GetCameraResourcesResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.GetCameraResourcesResponse.Parser));
    /// <summary>
    /// GetMinMaxFramerateFromSettings has its own request and response pair. GetMaxFramerate, by
    /// contrast, sends Empty and reads JsonResponse.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.GetMinMaxFramerateFromSettingsRequest> __Marshaller_QUAVIREXCamServer_GetMinMaxFramerateFromSettingsRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.GetMinMaxFramerateFromSettingsRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.GetMinMaxFramerateFromSettingsRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.GetMinMaxFramerateFromSettingsResponse> __Marshaller_QUAVIREXCamServer_GetMinMaxFramerateFromSettingsResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.GetMinMaxFramerateFromSettingsResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.GetMinMaxFramerateFromSettingsResponse.Parser));
    /// <summary>
    /// GetMaxRecordingRequest is the request of GetMaxRecordingFrameCount. GetMaxRecordingDuration
    /// takes Empty, so these two similarly named calls differ in what the caller must supply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.GetMaxRecordingRequest> __Marshaller_QUAVIREXCamServer_GetMaxRecordingRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.GetMaxRecordingRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.GetMaxRecordingRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.ConfigureLongRecordRequest> __Marshaller_QUAVIREXCamServer_ConfigureLongRecordRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.ConfigureLongRecordRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.ConfigureLongRecordRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.GetShaftSpeedRequest> __Marshaller_QUAVIREXCamServer_GetShaftSpeedRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.GetShaftSpeedRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.GetShaftSpeedRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.GetShaftSpeedResponse> __Marshaller_QUAVIREXCamServer_GetShaftSpeedResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.GetShaftSpeedResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.GetShaftSpeedResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.StartStandardCaptureRequest> __Marshaller_QUAVIREXCamServer_StartStandardCaptureRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.StartStandardCaptureRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.StartStandardCaptureRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.StartFrameCountCaptureRequest> __Marshaller_QUAVIREXCamServer_StartFrameCountCaptureRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.StartFrameCountCaptureRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.StartFrameCountCaptureRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.StartTriggeredCaptureRequest> __Marshaller_QUAVIREXCamServer_StartTriggeredCaptureRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.StartTriggeredCaptureRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.StartTriggeredCaptureRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.TriggerManualSaveRequest> __Marshaller_QUAVIREXCamServer_TriggerManualSaveRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.TriggerManualSaveRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.TriggerManualSaveRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.StorageCapacityResponse> __Marshaller_QUAVIREXCamServer_StorageCapacityResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.StorageCapacityResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.StorageCapacityResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.AutoDeleteConfigResponse> __Marshaller_QUAVIREXCamServer_AutoDeleteConfigResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.AutoDeleteConfigResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.AutoDeleteConfigResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.SetAutoDeleteConfigRequest> __Marshaller_QUAVIREXCamServer_SetAutoDeleteConfigRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.SetAutoDeleteConfigRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.SetAutoDeleteConfigRequest.Parser));
    /// <summary>
    /// ListStoredRecordingsResponse is the single reply of a unary call. The whole listing must fit
    /// in one message, because nothing here streams it in parts.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.ListStoredRecordingsResponse> __Marshaller_QUAVIREXCamServer_ListStoredRecordingsResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.ListStoredRecordingsResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.ListStoredRecordingsResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.DeleteStoredRecordingRequest> __Marshaller_QUAVIREXCamServer_DeleteStoredRecordingRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.DeleteStoredRecordingRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.DeleteStoredRecordingRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.DeleteAllStoredRecordingsRequest> __Marshaller_QUAVIREXCamServer_DeleteAllStoredRecordingsRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.DeleteAllStoredRecordingsRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.DeleteAllStoredRecordingsRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.JpegStackAutosaveConfigResponse> __Marshaller_QUAVIREXCamServer_JpegStackAutosaveConfigResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.JpegStackAutosaveConfigResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.JpegStackAutosaveConfigResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.SetJpegStackAutosaveConfigRequest> __Marshaller_QUAVIREXCamServer_SetJpegStackAutosaveConfigRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.SetJpegStackAutosaveConfigRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.SetJpegStackAutosaveConfigRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.JpegStackPlaybackInfoResponse> __Marshaller_QUAVIREXCamServer_JpegStackPlaybackInfoResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.JpegStackPlaybackInfoResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.JpegStackPlaybackInfoResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.RequestJpegStackPlaybackFrameRequest> __Marshaller_QUAVIREXCamServer_RequestJpegStackPlaybackFrameRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.RequestJpegStackPlaybackFrameRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.RequestJpegStackPlaybackFrameRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.RequestJpegStackPlaybackFrameResponse> __Marshaller_QUAVIREXCamServer_RequestJpegStackPlaybackFrameResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.RequestJpegStackPlaybackFrameResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.RequestJpegStackPlaybackFrameResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.DownloadJpegStackFrameRequest> __Marshaller_QUAVIREXCamServer_DownloadJpegStackFrameRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.DownloadJpegStackFrameRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.DownloadJpegStackFrameRequest.Parser));
    /// <summary>
    /// DownloadJpegStackFrameResponse is shared by the unary DownloadJpegStackFrame and the
    /// server-streamed DownloadJpegStackFrames. The single reply of the first and each streamed
    /// message of the second both decode here, so any change to this type must suit both calls.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.DownloadJpegStackFrameResponse> __Marshaller_QUAVIREXCamServer_DownloadJpegStackFrameResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.DownloadJpegStackFrameResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.DownloadJpegStackFrameResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.DownloadJpegStackFramesRequest> __Marshaller_QUAVIREXCamServer_DownloadJpegStackFramesRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.DownloadJpegStackFramesRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.DownloadJpegStackFramesRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.StartLiveDisplacementRequest> __Marshaller_QUAVIREXCamServer_StartLiveDisplacementRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.StartLiveDisplacementRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.StartLiveDisplacementRequest.Parser));
    /// <summary>
    /// FirmwareChunk is the request type of the client-streamed UploadFirmware. The serializer runs
    /// once per chunk the client writes, and the server returns one JsonResponse for the whole
    /// stream.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.FirmwareChunk> __Marshaller_QUAVIREXCamServer_FirmwareChunk = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.FirmwareChunk) __Helper_DeserializeMessage(context, global::IxveTo.grpc.FirmwareChunk.Parser));
    /// <summary>
    /// StartFirmwareUpdateRequest belongs to a separate unary call. Nothing in these definitions
    /// ties it to UploadFirmware, so any needed order between the two is not enforced here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.StartFirmwareUpdateRequest> __Marshaller_QUAVIREXCamServer_StartFirmwareUpdateRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.StartFirmwareUpdateRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.StartFirmwareUpdateRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.GetSystemLogsRequest> __Marshaller_QUAVIREXCamServer_GetSystemLogsRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.GetSystemLogsRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.GetSystemLogsRequest.Parser));
    /// <summary>
    /// LogEntry is the streamed response type of GetSystemLogs. One GetSystemLogsRequest can yield
    /// many of these, and each is decoded on its own as it arrives.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.LogEntry> __Marshaller_QUAVIREXCamServer_LogEntry = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.LogEntry) __Helper_DeserializeMessage(context, global::IxveTo.grpc.LogEntry.Parser));
    /// <summary>
    /// LicenseFileChunk plays the same role for UploadLicense that FirmwareChunk plays for
    /// UploadFirmware: one serialization per chunk written by the client.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.LicenseFileChunk> __Marshaller_QUAVIREXCamServer_LicenseFileChunk = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.LicenseFileChunk) __Helper_DeserializeMessage(context, global::IxveTo.grpc.LicenseFileChunk.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.UploadLicenseResponse> __Marshaller_QUAVIREXCamServer_UploadLicenseResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.UploadLicenseResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.UploadLicenseResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.SetCameraNameRequest> __Marshaller_QUAVIREXCamServer_SetCameraNameRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.SetCameraNameRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.SetCameraNameRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.SetCameraStateRequest> __Marshaller_QUAVIREXCamServer_SetCameraStateRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.SetCameraStateRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.SetCameraStateRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.CameraStateResponse> __Marshaller_QUAVIREXCamServer_CameraStateResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.CameraStateResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.CameraStateResponse.Parser));
    /// <summary>
    /// ImageConfigResponse and the ImageConfigRequest on the next line are distinct types. A value
    /// read with GetImageConfig cannot be passed to SetImageConfig as is; the caller must build the
    /// request type from it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.ImageConfigResponse> __Marshaller_QUAVIREXCamServer_ImageConfigResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.ImageConfigResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.ImageConfigResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.ImageConfigRequest> __Marshaller_QUAVIREXCamServer_ImageConfigRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.ImageConfigRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.ImageConfigRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.ExposureConfigResponse> __Marshaller_QUAVIREXCamServer_ExposureConfigResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.ExposureConfigResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.ExposureConfigResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.ExposureConfigRequest> __Marshaller_QUAVIREXCamServer_ExposureConfigRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.ExposureConfigRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.ExposureConfigRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.FrameRateConfigResponse> __Marshaller_QUAVIREXCamServer_FrameRateConfigResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.FrameRateConfigResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.FrameRateConfigResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.SetFrameRateRequest> __Marshaller_QUAVIREXCamServer_SetFrameRateRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.SetFrameRateRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.SetFrameRateRequest.Parser));
    /// <summary>
    /// SetFrameRateResponse gives SetFrameRate a dedicated reply. Most other calls named Set...
    /// answer with the generic Response instead.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.SetFrameRateResponse> __Marshaller_QUAVIREXCamServer_SetFrameRateResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.SetFrameRateResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.SetFrameRateResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.FrameRateLimitsRequest> __Marshaller_QUAVIREXCamServer_FrameRateLimitsRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.FrameRateLimitsRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.FrameRateLimitsRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.FrameRateLimitsResponse> __Marshaller_QUAVIREXCamServer_FrameRateLimitsResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.FrameRateLimitsResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.FrameRateLimitsResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.LiveMAConfigResponse> __Marshaller_QUAVIREXCamServer_LiveMAConfigResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.LiveMAConfigResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.LiveMAConfigResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.LiveMAConfigRequest> __Marshaller_QUAVIREXCamServer_LiveMAConfigRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.LiveMAConfigRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.LiveMAConfigRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.SyncConfigResponse> __Marshaller_QUAVIREXCamServer_SyncConfigResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.SyncConfigResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.SyncConfigResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.SyncConfigRequest> __Marshaller_QUAVIREXCamServer_SyncConfigRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.SyncConfigRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.SyncConfigRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.SetSyncOutRequest> __Marshaller_QUAVIREXCamServer_SetSyncOutRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.SetSyncOutRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.SetSyncOutRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.ThermalStatusResponse> __Marshaller_QUAVIREXCamServer_ThermalStatusResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.ThermalStatusResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.ThermalStatusResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.FanControlRequest> __Marshaller_QUAVIREXCamServer_FanControlRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.FanControlRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.FanControlRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.SessionInfoResponse> __Marshaller_QUAVIREXCamServer_SessionInfoResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.SessionInfoResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.SessionInfoResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.SetSessionLengthRequest> __Marshaller_QUAVIREXCamServer_SetSessionLengthRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.SetSessionLengthRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.SetSessionLengthRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.StartLiveStreamRequest> __Marshaller_QUAVIREXCamServer_StartLiveStreamRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.StartLiveStreamRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.StartLiveStreamRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.StreamStatusResponse> __Marshaller_QUAVIREXCamServer_StreamStatusResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.StreamStatusResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.StreamStatusResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.SpeedModeResponse> __Marshaller_QUAVIREXCamServer_SpeedModeResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.SpeedModeResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.SpeedModeResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.BeginPipingModeRequest> __Marshaller_QUAVIREXCamServer_BeginPipingModeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.BeginPipingModeRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.BeginPipingModeRequest.Parser));
    /// <summary>
    /// BeginPipingModeResponse and KeepAlivePipingModeResponse are dedicated replies. EndPipingMode
    /// uses the generic Response, so the three piping calls decode three different reply types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.BeginPipingModeResponse> __Marshaller_QUAVIREXCamServer_BeginPipingModeResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.BeginPipingModeResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.BeginPipingModeResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.KeepAlivePipingModeRequest> __Marshaller_QUAVIREXCamServer_KeepAlivePipingModeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.KeepAlivePipingModeRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.KeepAlivePipingModeRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.KeepAlivePipingModeResponse> __Marshaller_QUAVIREXCamServer_KeepAlivePipingModeResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.KeepAlivePipingModeResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.KeepAlivePipingModeResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.EndPipingModeRequest> __Marshaller_QUAVIREXCamServer_EndPipingModeRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.EndPipingModeRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.EndPipingModeRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.CameraConfigRequest> __Marshaller_QUAVIREXCamServer_CameraConfigRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.CameraConfigRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.CameraConfigRequest.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.CameraConfigResponse> __Marshaller_QUAVIREXCamServer_CameraConfigResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.CameraConfigResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.CameraConfigResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.RebootRequest> __Marshaller_QUAVIREXCamServer_RebootRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.RebootRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.RebootRequest.Parser));
    /// <summary>
    /// StreamTelemetrySubscribe is the one request of the server-streamed StreamTelemetryNotify.
    /// After it is sent, the client only reads.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.StreamTelemetrySubscribe> __Marshaller_QUAVIREXCamServer_StreamTelemetrySubscribe = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.StreamTelemetrySubscribe) __Helper_DeserializeMessage(context, global::IxveTo.grpc.StreamTelemetrySubscribe.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.StartRecordLoopRequest> __Marshaller_QUAVIREXCamServer_StartRecordLoopRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.StartRecordLoopRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.StartRecordLoopRequest.Parser));
    /// <summary>
    /// LoopStatusResponse is shared by five calls: StartRecordLoop, StartPlaybackLoop, StopLoop,
    /// GetLoopStatus and WaitForLoopReady. A change to it alters the reply of every loop call
    /// together.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.LoopStatusResponse> __Marshaller_QUAVIREXCamServer_LoopStatusResponse = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.LoopStatusResponse) __Helper_DeserializeMessage(context, global::IxveTo.grpc.LoopStatusResponse.Parser));
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.StartPlaybackLoopRequest> __Marshaller_QUAVIREXCamServer_StartPlaybackLoopRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.StartPlaybackLoopRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.StartPlaybackLoopRequest.Parser));
    /// <summary>
    /// This is the last marshaller. Every marshaller field sits above every Method field, so each
    /// Method constructor below receives an initialised marshaller. If a marshaller were moved
    /// below the Method that uses it, that constructor would get null and reject it, the type
    /// initializer would fail, and the class would be unusable.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Marshaller<global::IxveTo.grpc.WaitForLoopReadyRequest> __Marshaller_QUAVIREXCamServer_WaitForLoopReadyRequest = grpc::Marshallers.Create(__Helper_SerializeMessage, context => (global::IxveTo.grpc.WaitForLoopReadyRequest) __Helper_DeserializeMessage(context, global::IxveTo.grpc.WaitForLoopReadyRequest.Parser));

    /// <summary>
    /// AsyncNotify is one of the two duplex calls; ImageStream is the other. The client streams
    /// NotifyEnable messages and the server streams AsyncNotifyResponse messages on one call at
    /// "/QUAVIREXCamServer.QUAVIREXCameraService/AsyncNotify". Each side may send until it
    /// completes its own half, so the call stays open across many messages.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.NotifyEnable, global::IxveTo.grpc.AsyncNotifyResponse> __Method_AsyncNotify = new grpc::Method<global::IxveTo.grpc.NotifyEnable, global::IxveTo.grpc.AsyncNotifyResponse>(
        grpc::MethodType.DuplexStreaming,
        __ServiceName,
        "AsyncNotify",
        __Marshaller_QUAVIREXCamServer_NotifyEnable,
        __Marshaller_QUAVIREXCamServer_AsyncNotifyResponse);

    /// <summary>
    /// Unary: one ReadRegisterRequest goes out and one JsonResponse comes back. The literal
    /// "ReadRegister", not the field name, forms the path. Renaming __Method_ReadRegister makes no
    /// difference on the wire, but editing the literal sends calls to a different method name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.ReadRegisterRequest, global::IxveTo.grpc.JsonResponse> __Method_ReadRegister = new grpc::Method<global::IxveTo.grpc.ReadRegisterRequest, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ReadRegister",
        __Marshaller_QUAVIREXCamServer_ReadRegisterRequest,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// This unary call differs from ReadRegister only in its request type and its path ending
    /// "/ReadMultipleRegister". Both use the same JsonResponse marshaller for the reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.MultipleRegisterRequest, global::IxveTo.grpc.JsonResponse> __Method_ReadMultipleRegister = new grpc::Method<global::IxveTo.grpc.MultipleRegisterRequest, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ReadMultipleRegister",
        __Marshaller_QUAVIREXCamServer_MultipleRegisterRequest,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Unary: a WriteRegistersRequest goes out, and the answer is decoded with the JsonResponse
    /// marshaller shared with the register reads above.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.WriteRegistersRequest, global::IxveTo.grpc.JsonResponse> __Method_WriteRegisters = new grpc::Method<global::IxveTo.grpc.WriteRegistersRequest, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "WriteRegisters",
        __Marshaller_QUAVIREXCamServer_WriteRegistersRequest,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Unary with an Empty request: the client sends a zero-length payload and gets a
    /// GetDateTimeResponse. gRPC paths are compared as exact strings, so "GetDatetime" would be a
    /// different method from "GetDateTime".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.GetDateTimeResponse> __Method_GetDateTime = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.GetDateTimeResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetDateTime",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_GetDateTimeResponse);

    /// <summary>
    /// Unary: a SetDateTimeRequest goes out and the generic Response comes back, unlike
    /// GetDateTime's dedicated reply type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.SetDateTimeRequest, global::IxveTo.grpc.Response> __Method_SetDateTime = new grpc::Method<global::IxveTo.grpc.SetDateTimeRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetDateTime",
        __Marshaller_QUAVIREXCamServer_SetDateTimeRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// This is the second duplex call: StreamEnable messages flow from the client and ImageData
    /// messages from the server over one long-lived call. Marshallers run per message on both
    /// sides, so decoding work grows with the number of frames received.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.StreamEnable, global::IxveTo.grpc.ImageData> __Method_ImageStream = new grpc::Method<global::IxveTo.grpc.StreamEnable, global::IxveTo.grpc.ImageData>(
        grpc::MethodType.DuplexStreaming,
        __ServiceName,
        "ImageStream",
        __Marshaller_QUAVIREXCamServer_StreamEnable,
        __Marshaller_QUAVIREXCamServer_ImageData);

    /// <summary>
    /// Unary, with Empty in and JsonResponse out. The name goes verbatim into the path
    /// "/QUAVIREXCamServer.QUAVIREXCameraService/GetIAmIxveTo", so its spelling and letter case
    /// must stay exactly as written.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse> __Method_GetIAmIxveTo = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetIAmIxveTo",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// This is one of several parameterless unary queries that share the Empty request marshaller
    /// and the JsonResponse reply marshaller. On the wire they differ only in the method name
    /// appended to the path.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse> __Method_GetVersion = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetVersion",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// It has the same Empty-to-JsonResponse shape as GetVersion. The capitals in "GetAPILevel" are
    /// part of the path, so a server registered under "GetApiLevel" would not match.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse> __Method_GetAPILevel = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetAPILevel",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Empty in, JsonResponse out. The answer is carried inside the JsonResponse message, so its
    /// content is defined by what the server puts there, not by a dedicated type here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse> __Method_GetCameraServerBuildDate = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCameraServerBuildDate",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Unlike the neighbouring queries, this Empty-request call has its own reply type. Its answer
    /// is parsed against GetCameraLicenseInfoResponse rather than JsonResponse.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.GetCameraLicenseInfoResponse> __Method_GetCameraLicenseInfo = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.GetCameraLicenseInfoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCameraLicenseInfo",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_GetCameraLicenseInfoResponse);

    /// <summary>
    /// Unary, with a request and response pair used by no other method, at the path ending
    /// "/GetHardwareInfo".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.GetHardwareInfoRequest, global::IxveTo.grpc.GetHardwareInfoResponse> __Method_GetHardwareInfo = new grpc::Method<global::IxveTo.grpc.GetHardwareInfoRequest, global::IxveTo.grpc.GetHardwareInfoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetHardwareInfo",
        __Marshaller_QUAVIREXCamServer_GetHardwareInfoRequest,
        __Marshaller_QUAVIREXCamServer_GetHardwareInfoResponse);

    /// <summary>
    /// Also unary with a dedicated pair. Changes to GetCameraResourcesRequest or
    /// GetCameraResourcesResponse affect this call and no other shown.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.GetCameraResourcesRequest, global::IxveTo.grpc.GetCameraResourcesResponse> __Method_GetCameraResources = new grpc::Method<global::IxveTo.grpc.GetCameraResourcesRequest, global::IxveTo.grpc.GetCameraResourcesResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCameraResources",
        __Marshaller_QUAVIREXCamServer_GetCameraResourcesRequest,
        __Marshaller_QUAVIREXCamServer_GetCameraResourcesResponse);

    /// <summary>
    /// Takes Empty and replies with JsonResponse. GetMinMaxFramerateFromSettings below takes a
    /// request and has a typed reply, so the two differ both in what is sent and in how the answer
    /// is decoded.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse> __Method_GetMaxFramerate = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetMaxFramerate",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Unary: its typed request and typed reply are each used only here. The path ends in
    /// "/GetMinMaxFramerateFromSettings".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.GetMinMaxFramerateFromSettingsRequest, global::IxveTo.grpc.GetMinMaxFramerateFromSettingsResponse> __Method_GetMinMaxFramerateFromSettings = new grpc::Method<global::IxveTo.grpc.GetMinMaxFramerateFromSettingsRequest, global::IxveTo.grpc.GetMinMaxFramerateFromSettingsResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetMinMaxFramerateFromSettings",
        __Marshaller_QUAVIREXCamServer_GetMinMaxFramerateFromSettingsRequest,
        __Marshaller_QUAVIREXCamServer_GetMinMaxFramerateFromSettingsResponse);

    /// <summary>
    /// A parameterless unary call that returns JsonResponse. GetThermalStatus further down returns
    /// the dedicated ThermalStatusResponse instead.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse> __Method_GetTemperature = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetTemperature",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// The request is Empty, so the caller supplies no input. The neighbouring
    /// GetMaxRecordingFrameCount requires a GetMaxRecordingRequest.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse> __Method_GetMaxRecordingDuration = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetMaxRecordingDuration",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// The field name, the method literal and the request type name are three independent names.
    /// Only the literal forms the path
    /// "/QUAVIREXCamServer.QUAVIREXCameraService/GetMaxRecordingFrameCount".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.GetMaxRecordingRequest, global::IxveTo.grpc.JsonResponse> __Method_GetMaxRecordingFrameCount = new grpc::Method<global::IxveTo.grpc.GetMaxRecordingRequest, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetMaxRecordingFrameCount",
        __Marshaller_QUAVIREXCamServer_GetMaxRecordingRequest,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Unary: ConfigureLongRecordRequest goes out and JsonResponse comes back, the same reply
    /// marshaller as the capture calls that follow.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.ConfigureLongRecordRequest, global::IxveTo.grpc.JsonResponse> __Method_ConfigureLongRecord = new grpc::Method<global::IxveTo.grpc.ConfigureLongRecordRequest, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ConfigureLongRecord",
        __Marshaller_QUAVIREXCamServer_ConfigureLongRecordRequest,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Unary with its own request and response types. GetShaftSpeedResponse is the one typed reply
    /// among calls otherwise answered by JsonResponse in this part of the list.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.GetShaftSpeedRequest, global::IxveTo.grpc.GetShaftSpeedResponse> __Method_GetShaftSpeed = new grpc::Method<global::IxveTo.grpc.GetShaftSpeedRequest, global::IxveTo.grpc.GetShaftSpeedResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetShaftSpeed",
        __Marshaller_QUAVIREXCamServer_GetShaftSpeedRequest,
        __Marshaller_QUAVIREXCamServer_GetShaftSpeedResponse);

    /// <summary>
    /// StartStandardCapture, StartFrameCountCapture and StartTriggeredCapture each take their own
    /// request type but share the JsonResponse reply marshaller. All three are unary, so each
    /// returns a single reply rather than a stream of progress.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.StartStandardCaptureRequest, global::IxveTo.grpc.JsonResponse> __Method_StartStandardCapture = new grpc::Method<global::IxveTo.grpc.StartStandardCaptureRequest, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StartStandardCapture",
        __Marshaller_QUAVIREXCamServer_StartStandardCaptureRequest,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Unary: StartFrameCountCaptureRequest is used only here, while the reply goes through the
    /// shared JsonResponse marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.StartFrameCountCaptureRequest, global::IxveTo.grpc.JsonResponse> __Method_StartFrameCountCapture = new grpc::Method<global::IxveTo.grpc.StartFrameCountCaptureRequest, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StartFrameCountCapture",
        __Marshaller_QUAVIREXCamServer_StartFrameCountCaptureRequest,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Unary: it needs a StartTriggeredCaptureRequest. TriggerCapture, next, sends Empty.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.StartTriggeredCaptureRequest, global::IxveTo.grpc.JsonResponse> __Method_StartTriggeredCapture = new grpc::Method<global::IxveTo.grpc.StartTriggeredCaptureRequest, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StartTriggeredCapture",
        __Marshaller_QUAVIREXCamServer_StartTriggeredCaptureRequest,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// The request is Empty, so this call sends nothing but its method path. By contrast,
    /// StartTriggeredCapture above needs a typed request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse> __Method_TriggerCapture = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "TriggerCapture",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Unary: TriggerManualSaveRequest is used only here, and the reply is JsonResponse.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.TriggerManualSaveRequest, global::IxveTo.grpc.JsonResponse> __Method_TriggerManualSave = new grpc::Method<global::IxveTo.grpc.TriggerManualSaveRequest, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "TriggerManualSave",
        __Marshaller_QUAVIREXCamServer_TriggerManualSaveRequest,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// A parameterless unary call that returns JsonResponse. The stored-recording deletions below
    /// take typed requests and reply with Response, so the deletion calls use two different reply
    /// types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse> __Method_DeleteImageMemoryRecording = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DeleteImageMemoryRecording",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Empty in, StorageCapacityResponse out. That reply type is used by this call alone.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.StorageCapacityResponse> __Method_GetStorageCapacity = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.StorageCapacityResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetStorageCapacity",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_StorageCapacityResponse);

    /// <summary>
    /// Empty in, AutoDeleteConfigResponse out. Its setter takes the separate
    /// SetAutoDeleteConfigRequest, so a value read here must be copied into that type before it can
    /// be sent back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.AutoDeleteConfigResponse> __Method_GetAutoDeleteConfig = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.AutoDeleteConfigResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetAutoDeleteConfig",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_AutoDeleteConfigResponse);

    /// <summary>
    /// Unary: SetAutoDeleteConfigRequest goes out and the generic Response comes back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.SetAutoDeleteConfigRequest, global::IxveTo.grpc.Response> __Method_SetAutoDeleteConfig = new grpc::Method<global::IxveTo.grpc.SetAutoDeleteConfigRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetAutoDeleteConfig",
        __Marshaller_QUAVIREXCamServer_SetAutoDeleteConfigRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Empty in, ListStoredRecordingsResponse out, unary. The whole listing arrives in one message,
    /// which the channel's maximum message size bounds.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.ListStoredRecordingsResponse> __Method_ListStoredRecordings = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.ListStoredRecordingsResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ListStoredRecordings",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_ListStoredRecordingsResponse);

    /// <summary>
    /// Unary: a DeleteStoredRecordingRequest goes out and Response comes back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.DeleteStoredRecordingRequest, global::IxveTo.grpc.Response> __Method_DeleteStoredRecording = new grpc::Method<global::IxveTo.grpc.DeleteStoredRecordingRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DeleteStoredRecording",
        __Marshaller_QUAVIREXCamServer_DeleteStoredRecordingRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Takes DeleteAllStoredRecordingsRequest rather than Empty, so even this call carries a
    /// request message the caller must build. Its reply is Response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.DeleteAllStoredRecordingsRequest, global::IxveTo.grpc.Response> __Method_DeleteAllStoredRecordings = new grpc::Method<global::IxveTo.grpc.DeleteAllStoredRecordingsRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DeleteAllStoredRecordings",
        __Marshaller_QUAVIREXCamServer_DeleteAllStoredRecordingsRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Empty in, JpegStackAutosaveConfigResponse out. This mirrors the auto-delete getter, with a
    /// reply type distinct from its setter's request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JpegStackAutosaveConfigResponse> __Method_GetJpegStackAutosaveConfig = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JpegStackAutosaveConfigResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetJpegStackAutosaveConfig",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JpegStackAutosaveConfigResponse);

    /// <summary>
    /// Unary: SetJpegStackAutosaveConfigRequest goes out and Response comes back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.SetJpegStackAutosaveConfigRequest, global::IxveTo.grpc.Response> __Method_SetJpegStackAutosaveConfig = new grpc::Method<global::IxveTo.grpc.SetJpegStackAutosaveConfigRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetJpegStackAutosaveConfig",
        __Marshaller_QUAVIREXCamServer_SetJpegStackAutosaveConfigRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Empty in, JpegStackPlaybackInfoResponse out. The reply type is used only here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JpegStackPlaybackInfoResponse> __Method_GetJpegStackPlaybackInfo = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JpegStackPlaybackInfoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetJpegStackPlaybackInfo",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JpegStackPlaybackInfoResponse);

    /// <summary>
    /// Unary with a dedicated pair. Its reply type differs from DownloadJpegStackFrameResponse, so
    /// frames obtained here and frames from the download calls decode as different messages.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.RequestJpegStackPlaybackFrameRequest, global::IxveTo.grpc.RequestJpegStackPlaybackFrameResponse> __Method_RequestJpegStackPlaybackFrame = new grpc::Method<global::IxveTo.grpc.RequestJpegStackPlaybackFrameRequest, global::IxveTo.grpc.RequestJpegStackPlaybackFrameResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "RequestJpegStackPlaybackFrame",
        __Marshaller_QUAVIREXCamServer_RequestJpegStackPlaybackFrameRequest,
        __Marshaller_QUAVIREXCamServer_RequestJpegStackPlaybackFrameResponse);

    /// <summary>
    /// Unary: one DownloadJpegStackFrameRequest yields exactly one DownloadJpegStackFrameResponse.
    /// The streaming method next uses the same response marshaller.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.DownloadJpegStackFrameRequest, global::IxveTo.grpc.DownloadJpegStackFrameResponse> __Method_DownloadJpegStackFrame = new grpc::Method<global::IxveTo.grpc.DownloadJpegStackFrameRequest, global::IxveTo.grpc.DownloadJpegStackFrameResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DownloadJpegStackFrame",
        __Marshaller_QUAVIREXCamServer_DownloadJpegStackFrameRequest,
        __Marshaller_QUAVIREXCamServer_DownloadJpegStackFrameResponse);

    /// <summary>
    /// Server streaming: one DownloadJpegStackFramesRequest produces a sequence of
    /// DownloadJpegStackFrameResponse messages. For example, if the server sends three frames, the
    /// client's reader yields three messages and then ends when the server completes the call with
    /// a status. The client sends nothing after its one request.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.DownloadJpegStackFramesRequest, global::IxveTo.grpc.DownloadJpegStackFrameResponse> __Method_DownloadJpegStackFrames = new grpc::Method<global::IxveTo.grpc.DownloadJpegStackFramesRequest, global::IxveTo.grpc.DownloadJpegStackFrameResponse>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "DownloadJpegStackFrames",
        __Marshaller_QUAVIREXCamServer_DownloadJpegStackFramesRequest,
        __Marshaller_QUAVIREXCamServer_DownloadJpegStackFrameResponse);

    /// <summary>
    /// Unary: StartLiveDisplacementRequest goes out and JsonResponse comes back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.StartLiveDisplacementRequest, global::IxveTo.grpc.JsonResponse> __Method_StartLiveDisplacement = new grpc::Method<global::IxveTo.grpc.StartLiveDisplacementRequest, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StartLiveDisplacement",
        __Marshaller_QUAVIREXCamServer_StartLiveDisplacementRequest,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Empty in, JsonResponse out. Unlike StartLiveDisplacement above, it needs no request fields.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse> __Method_StopLiveDisplacement = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StopLiveDisplacement",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Client streaming: the client writes FirmwareChunk messages one after another, then completes
    /// its request stream. The server answers the whole upload with one JsonResponse. If the call
    /// is cancelled first, the client gets an error status instead of that reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.FirmwareChunk, global::IxveTo.grpc.JsonResponse> __Method_UploadFirmware = new grpc::Method<global::IxveTo.grpc.FirmwareChunk, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.ClientStreaming,
        __ServiceName,
        "UploadFirmware",
        __Marshaller_QUAVIREXCamServer_FirmwareChunk,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Unary: StartFirmwareUpdateRequest goes out and JsonResponse comes back. It is a separate
    /// call from UploadFirmware, with its own path ending "/StartFirmwareUpdate".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.StartFirmwareUpdateRequest, global::IxveTo.grpc.JsonResponse> __Method_StartFirmwareUpdate = new grpc::Method<global::IxveTo.grpc.StartFirmwareUpdateRequest, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StartFirmwareUpdate",
        __Marshaller_QUAVIREXCamServer_StartFirmwareUpdateRequest,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Server streaming: LogEntry messages come back from one GetSystemLogsRequest. A stream that
    /// completes with zero messages is a normal end, not an error, so readers must handle an empty
    /// sequence.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.GetSystemLogsRequest, global::IxveTo.grpc.LogEntry> __Method_GetSystemLogs = new grpc::Method<global::IxveTo.grpc.GetSystemLogsRequest, global::IxveTo.grpc.LogEntry>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "GetSystemLogs",
        __Marshaller_QUAVIREXCamServer_GetSystemLogsRequest,
        __Marshaller_QUAVIREXCamServer_LogEntry);

    /// <summary>
    /// Unary, so each call returns one JsonResponse. StreamTelemetryNotify below delivers
    /// JsonResponse messages as a stream instead.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse> __Method_GetSystemTelemetry = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetSystemTelemetry",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Client streaming: the client writes LicenseFileChunk messages and, after completing its
    /// stream, receives one UploadLicenseResponse rather than the JsonResponse that UploadFirmware
    /// returns.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.LicenseFileChunk, global::IxveTo.grpc.UploadLicenseResponse> __Method_UploadLicense = new grpc::Method<global::IxveTo.grpc.LicenseFileChunk, global::IxveTo.grpc.UploadLicenseResponse>(
        grpc::MethodType.ClientStreaming,
        __ServiceName,
        "UploadLicense",
        __Marshaller_QUAVIREXCamServer_LicenseFileChunk,
        __Marshaller_QUAVIREXCamServer_UploadLicenseResponse);

    /// <summary>
    /// Unary: SetCameraNameRequest goes out and Response comes back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.SetCameraNameRequest, global::IxveTo.grpc.Response> __Method_SetCameraName = new grpc::Method<global::IxveTo.grpc.SetCameraNameRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetCameraName",
        __Marshaller_QUAVIREXCamServer_SetCameraNameRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Unary: SetCameraStateRequest goes out and Response comes back. The matching read returns
    /// CameraStateResponse, a different type.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.SetCameraStateRequest, global::IxveTo.grpc.Response> __Method_SetCameraState = new grpc::Method<global::IxveTo.grpc.SetCameraStateRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetCameraState",
        __Marshaller_QUAVIREXCamServer_SetCameraStateRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Empty in, CameraStateResponse out. That reply type is used only by this call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.CameraStateResponse> __Method_GetCameraState = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.CameraStateResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCameraState",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_CameraStateResponse);

    /// <summary>
    /// Empty in, ImageConfigResponse out. The typed reply is parsed against its own schema, not
    /// JsonResponse.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.ImageConfigResponse> __Method_GetImageConfig = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.ImageConfigResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetImageConfig",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_ImageConfigResponse);

    /// <summary>
    /// Unary: it takes ImageConfigRequest and returns the generic Response, not the configuration
    /// that was applied.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.ImageConfigRequest, global::IxveTo.grpc.Response> __Method_SetImageConfig = new grpc::Method<global::IxveTo.grpc.ImageConfigRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetImageConfig",
        __Marshaller_QUAVIREXCamServer_ImageConfigRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Empty in, ExposureConfigResponse out. As with image configuration, the read and write sides
    /// use separate message types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.ExposureConfigResponse> __Method_GetExposureConfig = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.ExposureConfigResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetExposureConfig",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_ExposureConfigResponse);

    /// <summary>
    /// Unary: ExposureConfigRequest goes out and Response comes back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.ExposureConfigRequest, global::IxveTo.grpc.Response> __Method_SetExposureConfig = new grpc::Method<global::IxveTo.grpc.ExposureConfigRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetExposureConfig",
        __Marshaller_QUAVIREXCamServer_ExposureConfigRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Empty in, FrameRateConfigResponse out. This differs from the JsonResponse returned by
    /// GetMaxFramerate.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.FrameRateConfigResponse> __Method_GetFrameRateConfig = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.FrameRateConfigResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetFrameRateConfig",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_FrameRateConfigResponse);

    /// <summary>
    /// Unary: SetFrameRateRequest goes out and the dedicated SetFrameRateResponse comes back,
    /// unlike the generic Response most Set... calls return.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.SetFrameRateRequest, global::IxveTo.grpc.SetFrameRateResponse> __Method_SetFrameRate = new grpc::Method<global::IxveTo.grpc.SetFrameRateRequest, global::IxveTo.grpc.SetFrameRateResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetFrameRate",
        __Marshaller_QUAVIREXCamServer_SetFrameRateRequest,
        __Marshaller_QUAVIREXCamServer_SetFrameRateResponse);

    /// <summary>
    /// Unary with its own pair, FrameRateLimitsRequest and FrameRateLimitsResponse. Unlike the
    /// other frame rate getters, it carries a request message.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.FrameRateLimitsRequest, global::IxveTo.grpc.FrameRateLimitsResponse> __Method_GetFrameRateLimits = new grpc::Method<global::IxveTo.grpc.FrameRateLimitsRequest, global::IxveTo.grpc.FrameRateLimitsResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetFrameRateLimits",
        __Marshaller_QUAVIREXCamServer_FrameRateLimitsRequest,
        __Marshaller_QUAVIREXCamServer_FrameRateLimitsResponse);

    /// <summary>
    /// Empty in, LiveMAConfigResponse out. This is the read side of the LiveMAConfig pair.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.LiveMAConfigResponse> __Method_GetLiveMAConfig = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.LiveMAConfigResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetLiveMAConfig",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_LiveMAConfigResponse);

    /// <summary>
    /// Unary: LiveMAConfigRequest goes out and Response comes back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.LiveMAConfigRequest, global::IxveTo.grpc.Response> __Method_SetLiveMAConfig = new grpc::Method<global::IxveTo.grpc.LiveMAConfigRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetLiveMAConfig",
        __Marshaller_QUAVIREXCamServer_LiveMAConfigRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Empty in, SyncConfigResponse out. This is the read side of the sync settings.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.SyncConfigResponse> __Method_GetSyncConfig = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.SyncConfigResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetSyncConfig",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_SyncConfigResponse);

    /// <summary>
    /// Unary: SyncConfigRequest goes out and Response comes back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.SyncConfigRequest, global::IxveTo.grpc.Response> __Method_SetSyncConfig = new grpc::Method<global::IxveTo.grpc.SyncConfigRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetSyncConfig",
        __Marshaller_QUAVIREXCamServer_SyncConfigRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Unary: SetSyncOutRequest, a type separate from SyncConfigRequest, goes out with its own
    /// path. Its reply is Response.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.SetSyncOutRequest, global::IxveTo.grpc.Response> __Method_SetSyncOut = new grpc::Method<global::IxveTo.grpc.SetSyncOutRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetSyncOut",
        __Marshaller_QUAVIREXCamServer_SetSyncOutRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Empty in, ThermalStatusResponse out. It is a typed counterpart to the JsonResponse returned
    /// by GetTemperature.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.ThermalStatusResponse> __Method_GetThermalStatus = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.ThermalStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetThermalStatus",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_ThermalStatusResponse);

    /// <summary>
    /// Unary: FanControlRequest goes out and Response comes back. The method literal
    /// "SetFanControl" is longer than the request type name, and only the literal reaches the wire.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.FanControlRequest, global::IxveTo.grpc.Response> __Method_SetFanControl = new grpc::Method<global::IxveTo.grpc.FanControlRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetFanControl",
        __Marshaller_QUAVIREXCamServer_FanControlRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Empty in, SessionInfoResponse out. The reply type is used only here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.SessionInfoResponse> __Method_GetSessionInfo = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.SessionInfoResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetSessionInfo",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_SessionInfoResponse);

    /// <summary>
    /// Unary: SetSessionLengthRequest goes out and Response comes back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.SetSessionLengthRequest, global::IxveTo.grpc.Response> __Method_SetSessionLength = new grpc::Method<global::IxveTo.grpc.SetSessionLengthRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetSessionLength",
        __Marshaller_QUAVIREXCamServer_SetSessionLengthRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Unary: StartLiveStreamRequest goes out and Response comes back. It is unrelated on the wire
    /// to the duplex ImageStream call, which has its own path and types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.StartLiveStreamRequest, global::IxveTo.grpc.Response> __Method_StartLiveStream = new grpc::Method<global::IxveTo.grpc.StartLiveStreamRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StartLiveStream",
        __Marshaller_QUAVIREXCamServer_StartLiveStreamRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Empty in, Response out. Unlike StartLiveStream, it needs no request fields.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.Response> __Method_StopLiveStream = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StopLiveStream",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Empty in, StreamStatusResponse out. The reply type is used only by this call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.StreamStatusResponse> __Method_GetStreamStatus = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.StreamStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetStreamStatus",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_StreamStatusResponse);

    /// <summary>
    /// Empty in, SpeedModeResponse out, unary. No call shown here writes this value.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.SpeedModeResponse> __Method_GetSpeedMode = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.SpeedModeResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetSpeedMode",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_SpeedModeResponse);

    /// <summary>
    /// BeginPipingMode, KeepAlivePipingMode and EndPipingMode are three separate unary calls. These
    /// descriptors do not link them, so nothing here enforces their order.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.BeginPipingModeRequest, global::IxveTo.grpc.BeginPipingModeResponse> __Method_BeginPipingMode = new grpc::Method<global::IxveTo.grpc.BeginPipingModeRequest, global::IxveTo.grpc.BeginPipingModeResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "BeginPipingMode",
        __Marshaller_QUAVIREXCamServer_BeginPipingModeRequest,
        __Marshaller_QUAVIREXCamServer_BeginPipingModeResponse);

    /// <summary>
    /// Unary: KeepAlivePipingModeRequest goes out and KeepAlivePipingModeResponse comes back. Each
    /// call is independent, so repeated calls each open a new exchange.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.KeepAlivePipingModeRequest, global::IxveTo.grpc.KeepAlivePipingModeResponse> __Method_KeepAlivePipingMode = new grpc::Method<global::IxveTo.grpc.KeepAlivePipingModeRequest, global::IxveTo.grpc.KeepAlivePipingModeResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "KeepAlivePipingMode",
        __Marshaller_QUAVIREXCamServer_KeepAlivePipingModeRequest,
        __Marshaller_QUAVIREXCamServer_KeepAlivePipingModeResponse);

    /// <summary>
    /// Unary: EndPipingModeRequest goes out and the generic Response comes back, not a
    /// piping-specific reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.EndPipingModeRequest, global::IxveTo.grpc.Response> __Method_EndPipingMode = new grpc::Method<global::IxveTo.grpc.EndPipingModeRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "EndPipingMode",
        __Marshaller_QUAVIREXCamServer_EndPipingModeRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// Unary: CameraConfigRequest goes out and CameraConfigResponse comes back. Both types are used
    /// by this call alone.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.CameraConfigRequest, global::IxveTo.grpc.CameraConfigResponse> __Method_ApplyCameraConfig = new grpc::Method<global::IxveTo.grpc.CameraConfigRequest, global::IxveTo.grpc.CameraConfigResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ApplyCameraConfig",
        __Marshaller_QUAVIREXCamServer_CameraConfigRequest,
        __Marshaller_QUAVIREXCamServer_CameraConfigResponse);

    /// <summary>
    /// Unary: RebootRequest goes out and Response comes back. If the connection drops before the
    /// Response arrives, the client's call ends with an error status rather than a reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.RebootRequest, global::IxveTo.grpc.Response> __Method_Reboot = new grpc::Method<global::IxveTo.grpc.RebootRequest, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Reboot",
        __Marshaller_QUAVIREXCamServer_RebootRequest,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// The request is Empty, unlike Reboot's typed request. The reply is Response, and the same
    /// connection-loss rule applies.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.Response> __Method_Shutdown = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.Response>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Shutdown",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_Response);

    /// <summary>
    /// A parameterless unary call that returns one JsonResponse per call, in contrast to the
    /// streamed StreamTelemetryNotify next.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse> __Method_GetStreamTelemetry = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetStreamTelemetry",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Server streaming: after one StreamTelemetrySubscribe request, the server sends JsonResponse
    /// messages until it completes the call. Each message decodes exactly like a unary JsonResponse
    /// reply.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.StreamTelemetrySubscribe, global::IxveTo.grpc.JsonResponse> __Method_StreamTelemetryNotify = new grpc::Method<global::IxveTo.grpc.StreamTelemetrySubscribe, global::IxveTo.grpc.JsonResponse>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "StreamTelemetryNotify",
        __Marshaller_QUAVIREXCamServer_StreamTelemetrySubscribe,
        __Marshaller_QUAVIREXCamServer_JsonResponse);

    /// <summary>
    /// Unary: StartRecordLoopRequest goes out and LoopStatusResponse comes back, the status type
    /// shared by all five loop calls.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.StartRecordLoopRequest, global::IxveTo.grpc.LoopStatusResponse> __Method_StartRecordLoop = new grpc::Method<global::IxveTo.grpc.StartRecordLoopRequest, global::IxveTo.grpc.LoopStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StartRecordLoop",
        __Marshaller_QUAVIREXCamServer_StartRecordLoopRequest,
        __Marshaller_QUAVIREXCamServer_LoopStatusResponse);

    /// <summary>
    /// Unary: StartPlaybackLoopRequest goes out and LoopStatusResponse comes back.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.StartPlaybackLoopRequest, global::IxveTo.grpc.LoopStatusResponse> __Method_StartPlaybackLoop = new grpc::Method<global::IxveTo.grpc.StartPlaybackLoopRequest, global::IxveTo.grpc.LoopStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StartPlaybackLoop",
        __Marshaller_QUAVIREXCamServer_StartPlaybackLoopRequest,
        __Marshaller_QUAVIREXCamServer_LoopStatusResponse);

    /// <summary>
    /// Empty in, LoopStatusResponse out. Stopping needs no request fields, but it returns the same
    /// status shape as the start calls.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.LoopStatusResponse> __Method_StopLoop = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.LoopStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StopLoop",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_LoopStatusResponse);

    /// <summary>
    /// Empty in, LoopStatusResponse out. It is the read-only member of the loop calls.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.LoopStatusResponse> __Method_GetLoopStatus = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::IxveTo.grpc.LoopStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetLoopStatus",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_QUAVIREXCamServer_LoopStatusResponse);

    /// <summary>
    /// Unary: WaitForLoopReadyRequest goes out and LoopStatusResponse comes back. With a deadline
    /// set, the call fails with DeadlineExceeded if the reply is late; with no deadline, the client
    /// waits as long as the server takes.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("grpc_csharp_plugin", null)]
    static readonly grpc::Method<global::IxveTo.grpc.WaitForLoopReadyRequest, global::IxveTo.grpc.LoopStatusResponse> __Method_WaitForLoopReady = new grpc::Method<global::IxveTo.grpc.WaitForLoopReadyRequest, global::IxveTo.grpc.LoopStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "WaitForLoopReady",
        __Marshaller_QUAVIREXCamServer_WaitForLoopReadyRequest,
        __Marshaller_QUAVIREXCamServer_LoopStatusResponse);

  }
}
#endregion
