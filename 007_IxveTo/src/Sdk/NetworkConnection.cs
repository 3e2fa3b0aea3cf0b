using System.Runtime.InteropServices;

namespace IxveTo.Sdk
{
    /// <summary>
    /// Connects the camera's media share (\\camera\media) with the given credentials for as long as
    /// the instance lives.
    /// </summary>
    public sealed class NetworkConnection : IDisposable
    {
        #region Instance Variables
        private readonly TemporaryNetworkConnection _connection;
        #endregion

        #region Constructors
        public NetworkConnection(string networkName, string username, string password)
        {
            _connection = new TemporaryNetworkConnection(networkName, username, password);
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            _connection.Dispose();
        }
        #endregion

        /// <summary>
        /// The Win32 NETRESOURCE structure passed to WNetAddConnection2.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class NetResource
        {
            public int Scope;
            public int ResourceType;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }
    }
}
