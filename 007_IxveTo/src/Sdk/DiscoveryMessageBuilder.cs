using System.Net;

namespace IxveTo.Sdk;

/// <summary>
/// Builds GigE discovery packets with incrementing request IDs.
/// Thread-safe.
/// </summary>
public static class DiscoveryMessageBuilder
{
    private const ushort GIGE_MSG_DISCOVERY_CMD = 2;

    private static readonly byte[] _message;
    private static readonly object _lock = new();
    private static ushort _requestId = 0;

    static DiscoveryMessageBuilder()
    {
        _message = new byte[]
        {
            0x42,
            0x01,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
            0x00,
        };

        // Writes the command into bytes 2 and 3 in network byte order. The static constructor runs
        // once, so the template is built before any use.
        BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)GIGE_MSG_DISCOVERY_CMD)).CopyTo(_message, 2);
    }

    /// <summary>
    /// Returns a new discovery packet with an incremented request ID.
    /// </summary>
    public static byte[] GetNextMessage()
    {
        lock (_lock)
        {
            // The modulo wraps the ID back to 0 after 65534, so 65535 is never produced. Starting
            // from 0, the first ID returned is 1.
            _requestId = (ushort)((_requestId + 1) % ushort.MaxValue);
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)_requestId)).CopyTo(_message, 6);
            // A clone is returned because the shared template is rewritten on each call, and
            // callers must not see later IDs.
            return (byte[])_message.Clone();
        }
    }

    /// <summary>
    /// The request ID of the most recently built discovery packet.
    /// </summary>
    public static ushort CurrentRequestId
    {
        get
        {
            lock (_lock)
            {
                return _requestId;
            }
        }
    }
}
