using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IxveToCameraServer;
using MelvaLia;
using Xunit;

namespace MelvaLia.Tests
{
    /// <summary>
    /// IrisHSShim on 007's camera-server stand-in, reached on loopback ports the test picks.
    /// </summary>
    public class IrisHSShimTests
    {
        private static int FreePort(SocketType socketType, ProtocolType protocol)
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, socketType, protocol))
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)socket.LocalEndPoint).Port;
            }
        }

        [Fact]
        public void CameraInformationAndFirmwareStatusAreRead()
        {
            int grpcPort = FreePort(SocketType.Stream, ProtocolType.Tcp), discoveryPort = FreePort(SocketType.Dgram, ProtocolType.Udp);
            Environment.SetEnvironmentVariable("IXVETO_SDK_GRPC_PORT", grpcPort.ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_PORT", discoveryPort.ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_LOCAL_PORT", FreePort(SocketType.Dgram, ProtocolType.Udp).ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_TARGET_IP", IPAddress.Loopback.ToString());

            using (var server = new CameraServer(new CameraSettings { GrpcPort = grpcPort, DiscoveryPort = discoveryPort }))
            {
                server.Start();
                var shim = IrisHSShim.Instance;
                try
                {
                    for (int i = 0; i < 200 && shim.AvailableCamerasCount == 0; i++) Thread.Sleep(50);
                    shim.GetAvailableCameras(out var handles, out var names, out var models, out var serials);
                    Assert.Single(handles);
                    Assert.NotNull(shim.ActivateCamera(handles[0], false, false));

                    Assert.Equal("FASTEC", shim.CameraInfo.ManufacturerName);
                    Assert.Equal(serials[0], shim.ActiveCameraSerialNumber);
                    Assert.Equal("5.2.0", shim.GetVersion());
                    var status = shim.GetFwStatus();
                    Assert.True(status.CanReachCamera);
                    Assert.Equal("5.2.0", status.CamVersion);
                }
                finally
                {
                    IrisHSShim.Release();
                }
            }
        }
    }
}
