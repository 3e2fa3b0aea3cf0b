// Stand-in for the Iris MA camera: hosts the simulated camera's gRPC service (Grpc.Core, 127.0.0.1)
// and its UDP discovery responder, and stops both again.
using System;
using Grpc.Core;
using IxveTo.grpc;

namespace IxveToCameraServer
{
    public sealed class CameraServer : IDisposable
    {
        private readonly CameraSettings _settings;
        private Server _server;
        private DiscoveryResponder _discovery;

        public CameraServer(CameraSettings settings)
        {
            _settings = settings;
            Camera = new CameraModel(settings);
        }

        /// <summary>The simulated camera's state (registers, recordings, name).</summary>
        public CameraModel Camera { get; }

        /// <summary>The port the gRPC service listens on (the one asked for, or the one picked when 0 was asked).</summary>
        public int GrpcPort { get; private set; }

        public void Start()
        {
            _server = new Server(new[]
            {
                new ChannelOption(ChannelOptions.MaxSendMessageLength, 100 * 1024 * 1024),
                new ChannelOption(ChannelOptions.MaxReceiveMessageLength, 100 * 1024 * 1024)
            })
            {
                Services = { QUAVIREXCameraService.BindService(new CameraService(Camera)) },
                Ports = { new ServerPort("127.0.0.1", _settings.GrpcPort, ServerCredentials.Insecure) }
            };
            _server.Start();
            foreach (var port in _server.Ports)
            {
                GrpcPort = port.BoundPort;
            }

            _discovery = new DiscoveryResponder(Camera, _settings.DiscoveryPort);
            _discovery.Start();
        }

        /// <summary>Stops answering: the camera is gone (calls fail as unavailable).</summary>
        public void Dispose()
        {
            _discovery?.Dispose();
            _discovery = null;
            Camera.Dispose();
            // Kill cancels every call at once and frees the port; the native server sometimes takes
            // seconds more to report itself finished, which nobody needs to wait for. Killed while a
            // client's live stream is ending, it may report its own state as invalid: it is stopped.
            try { _server?.KillAsync().Wait(TimeSpan.FromSeconds(2)); }
            catch (AggregateException e) when (e.InnerException is InvalidOperationException) { }
            _server = null;
        }
    }
}
