// Stand-in for the Iris MA camera's discovery (a GigE Vision style UDP exchange): answers each
// 8-byte discovery request on 127.0.0.1 with the 256-byte reply the client parses
// (GigeDiscoveryResponse: big-endian header, addresses, then fixed-width ASCII strings).
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IxveToCameraServer
{
    internal sealed class DiscoveryResponder : IDisposable
    {
        private readonly CameraModel _camera;
        private readonly UdpClient _udp;
        private Thread _thread;

        public DiscoveryResponder(CameraModel camera, int port)
        {
            _camera = camera;
            _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
        }

        public void Start()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "discovery responder" };
            _thread.Start();
        }

        private void Run()
        {
            while (true)
            {
                IPEndPoint sender = null;
                byte[] request;
                try
                {
                    request = _udp.Receive(ref sender);
                }
                catch (Exception)
                {
                    return; // closed
                }

                // 0x42 key, command 2 (discovery) in bytes 2..3, request id in bytes 6..7.
                if (request.Length < 8 || request[0] != 0x42 || request[2] != 0 || request[3] != 2)
                {
                    continue;
                }

                try
                {
                    byte[] reply = BuildReply((ushort)((request[6] << 8) | request[7]));
                    _udp.Send(reply, reply.Length, sender);
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        private byte[] BuildReply(ushort requestId)
        {
            var reply = new byte[256];
            PutUInt16(reply, 0, 0);          // status: success
            PutUInt16(reply, 2, 3);          // command: discovery acknowledge
            PutUInt16(reply, 4, 249);        // length the client checks
            PutUInt16(reply, 6, requestId);
            PutUInt16(reply, 8, 2);          // spec version 2.0
            PutUInt16(reply, 10, 0);
            PutUInt32(reply, 24, 0x7);       // IP config options
            PutUInt32(reply, 28, 0x6);       // IP config current
            Array.Copy(IPAddress.Loopback.GetAddressBytes(), 0, reply, 44, 4);
            Array.Copy(new byte[] { 255, 0, 0, 0 }, 0, reply, 60, 4);
            PutString(reply, 80, 32, "FASTEC");
            PutString(reply, 112, 32, _camera.Settings.ModelName);
            PutString(reply, 144, 32, _camera.FirmwareVersion);
            PutString(reply, 176, 48, "Camera server stand-in");
            PutString(reply, 224, 16, _camera.Settings.SerialNumber);
            PutString(reply, 240, 16, _camera.Name);
            return reply;
        }

        private static void PutUInt16(byte[] buffer, int offset, ushort value)
        {
            buffer[offset] = (byte)(value >> 8);
            buffer[offset + 1] = (byte)value;
        }

        private static void PutUInt32(byte[] buffer, int offset, uint value)
        {
            PutUInt16(buffer, offset, (ushort)(value >> 16));
            PutUInt16(buffer, offset + 2, (ushort)value);
        }

        private static void PutString(byte[] buffer, int offset, int width, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text ?? string.Empty);
            Array.Copy(bytes, 0, buffer, offset, Math.Min(bytes.Length, width - 1));
        }

        public void Dispose()
        {
            _udp.Close();
        }
    }
}
