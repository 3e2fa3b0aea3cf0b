using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using IxveTo.Sdk;
using IxveToCameraServer;

namespace IxveTo.Tests
{
    /// <summary>
    /// Points the client's settings at free loopback ports, then starts the camera-server stand-in
    /// there and finds the camera through the client's own discovery.
    /// </summary>
    internal static class CameraFixture
    {
        public static readonly int GrpcPort = FreePort(SocketType.Stream, ProtocolType.Tcp);
        public static readonly int DiscoveryPort = FreePort(SocketType.Dgram, ProtocolType.Udp);

        static CameraFixture()
        {
            Environment.SetEnvironmentVariable("IXVETO_SDK_GRPC_PORT", GrpcPort.ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_PORT", DiscoveryPort.ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_LOCAL_PORT", FreePort(SocketType.Dgram, ProtocolType.Udp).ToString());
            Environment.SetEnvironmentVariable("IXVETO_SDK_DISCOVERY_TARGET_IP", IPAddress.Loopback.ToString());
        }

        private static int FreePort(SocketType socketType, ProtocolType protocol)
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, socketType, protocol))
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)socket.LocalEndPoint).Port;
            }
        }

        public static CameraServer StartServer()
        {
            var server = new CameraServer(new CameraSettings { GrpcPort = GrpcPort, DiscoveryPort = DiscoveryPort });
            server.Start();
            return server;
        }

        /// <summary>The camera as IrisMA discovery reports it (null when none answers within 10 s).</summary>
        public static IrisMA Discover()
        {
            var found = new TaskCompletionSource<IrisMA>();
            CameraDiscoveredEventHandler handler = camera => found.TrySetResult(camera);
            using (var cts = new CancellationTokenSource())
            {
                IrisMA.CameraDiscovered += handler;
                try
                {
                    IrisMA.StartDiscoveryTask(cts.Token);
                    return found.Task.Wait(TimeSpan.FromSeconds(10)) ? found.Task.Result : null;
                }
                finally
                {
                    cts.Cancel();
                    IrisMA.CameraDiscovered -= handler;
                }
            }
        }

        public static IrisMA DiscoverAndConnect()
        {
            var camera = Discover();
            if (camera == null || !camera.ConnectAsync().Result)
            {
                throw new InvalidOperationException("Camera stand-in not found or not connectable.");
            }
            return camera;
        }
    }
}
