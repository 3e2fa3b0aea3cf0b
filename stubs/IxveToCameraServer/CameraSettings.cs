// Stand-in for the Iris MA camera: the simulated camera's identity and the ports it serves on.
// Ports come from the same settings the client reads, so both sides agree without extra flags.
using System;

namespace IxveToCameraServer
{
    public class CameraSettings
    {
        public int GrpcPort { get; set; } = 50051;
        public int DiscoveryPort { get; set; } = 3956;
        public string ModelName { get; set; } = "HS5Q-1000";
        public string SerialNumber { get; set; } = "IX00001";
        public string FirmwareVersion { get; set; } = "5.2.0";
        public string BuildDate { get; set; } = "2025-01-15 10:00:00 UTC";
        public string HardwareId { get; set; } = "iris-hs5-q";
        public string UserDefinedName { get; set; } = "Iris Sim";

        public static CameraSettings FromEnvironment()
        {
            var settings = new CameraSettings();
            if (int.TryParse(Environment.GetEnvironmentVariable("IXVETO_SDK_GRPC_PORT"), out int grpcPort)) settings.GrpcPort = grpcPort;
            if (int.TryParse(Environment.GetEnvironmentVariable("IXVETO_SDK_DISCOVERY_PORT"), out int discoveryPort)) settings.DiscoveryPort = discoveryPort;
            return settings;
        }
    }
}
