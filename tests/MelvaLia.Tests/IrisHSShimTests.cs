using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IxveTo.Sdk;
using IxveToCameraServer;
using MelvaLia;
using QUAVIREX.Common;
using Xunit;

namespace MelvaLia.Tests
{
    /// <summary>
    /// IrisHSShim on 007's camera-server stand-in, reached on loopback ports the test picks.
    /// </summary>
    public class IrisHSShimTests
    {
        /// <summary>Free loopback ports, all bound at once so that no two are the same.</summary>
        private static int[] FreePorts(params (SocketType, ProtocolType)[] kinds)
        {
            var sockets = kinds.Select(k => new Socket(AddressFamily.InterNetwork, k.Item1, k.Item2)).ToList();
            try
            {
                sockets.ForEach(s => s.Bind(new IPEndPoint(IPAddress.Loopback, 0)));
                return sockets.Select(s => ((IPEndPoint)s.LocalEndPoint).Port).ToArray();
            }
            finally
            {
                sockets.ForEach(s => s.Dispose());
            }
        }

        /// <summary>Starts the stand-in, lets the shim find its camera and activates it.</summary>
        private static void WithActiveCamera(Action<IrisHSShim, CameraServer, string> job)
        {
            int[] ports = FreePorts((SocketType.Stream, ProtocolType.Tcp), (SocketType.Dgram, ProtocolType.Udp), (SocketType.Dgram, ProtocolType.Udp));
            Environment.SetEnvironmentVariable("IXVETO_SDK_GRPC_PORT", ports[0].ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_PORT", ports[1].ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_LOCAL_PORT", ports[2].ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_TARGET_IP", IPAddress.Loopback.ToString());
            // IrisMA reads its ports once: when another test touched it first, it keeps those.
            int grpcPort = IrisMA.GRPC_PORT, discoveryPort = IrisMA.GIGE_SERVER_UDP_PORT;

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
                    job(shim, server, serials[0]);
                }
                finally
                {
                    IrisHSShim.Release();
                }
            }
        }

        [Fact]
        public void CameraInformationAndFirmwareStatusAreRead()
        {
            WithActiveCamera((shim, server, serial) =>
            {
                Assert.Equal("FASTEC", shim.CameraInfo.ManufacturerName);
                Assert.Equal(serial, shim.ActiveCameraSerialNumber);
                Assert.Equal("5.2.0", shim.GetVersion());
                var status = shim.GetFwStatus();
                Assert.True(status.CanReachCamera);
                Assert.Equal("5.2.0", status.CamVersion);
            });
        }

        [Fact]
        public void FramerateGainAndImageRectangleReachTheCamera()
        {
            WithActiveCamera((shim, server, serial) =>
            {
                Assert.True(shim.SetFramerate(1000f));
                Assert.True(shim.SetAnalogGain(enAnalogGain.ag_4));
                Assert.True(shim.SetImageRectangle(new Rectangle(64, 32, 320, 240)));

                Assert.Equal(1000f, server.Camera.FrameRate);
                Assert.Equal(new Rectangle(64, 32, 320, 240), new Rectangle(shim.Left, shim.Top, shim.Width, shim.Height));
                shim.CurrentSettings();
                Assert.Equal(1000f, shim.Framerate);
                Assert.Equal(enAnalogGain.ag_4, shim.AnalogGain);
                Assert.Equal(1280, shim.MaxWidth);
            });
        }
    }
}
