// Stand-in for the Iris MA camera (camera server + discovery) that 007 IxveTo connects to.
// Starts the simulated camera on 127.0.0.1 and runs until Ctrl+C or until its standard input closes
// when started with --until-stdin-closes.
using System;
using System.Threading;

namespace IxveToCameraServer
{
    internal static class Program
    {
        /// <summary>
        /// Usage: IxveToCameraServer.exe [--port N] [--discovery-port N] [--until-stdin-closes]
        /// Ports default to the settings the client reads (IXVETO_SDK_GRPC_PORT, IXVETO_SDK_DISCOVERY_PORT).
        /// </summary>
        private static int Main(string[] args)
        {
            var settings = CameraSettings.FromEnvironment();
            bool untilStdinCloses = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": settings.GrpcPort = int.Parse(args[++i]); break;
                    case "--discovery-port": settings.DiscoveryPort = int.Parse(args[++i]); break;
                    case "--until-stdin-closes": untilStdinCloses = true; break;
                    default:
                        Console.Error.WriteLine("Usage: IxveToCameraServer.exe [--port N] [--discovery-port N] [--until-stdin-closes]");
                        return 2;
                }
            }

            using (var camera = new CameraServer(settings))
            {
                camera.Start();
                Console.WriteLine($"Camera server on 127.0.0.1:{camera.GrpcPort}, discovery on 127.0.0.1:{settings.DiscoveryPort}. Ctrl+C stops it.");

                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                if (untilStdinCloses)
                {
                    new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
                }
                stop.Wait();
            }
            return 0;
        }
    }
}
