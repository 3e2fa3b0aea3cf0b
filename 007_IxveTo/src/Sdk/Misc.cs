using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Net;

namespace IxveTo.Sdk {
    /// <summary>
    /// Provides a connection to a network path 
    /// using the supplied username and password
    /// </summary>
    internal sealed class TemporaryNetworkConnection
        : IDisposable {

        #region Dll Imports
        [DllImport("mpr.dll")]
        private static extern int WNetAddConnection2(
            NetworkConnection.NetResource netResource,
            String password,
            String username,
            int flags);

        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(
            String name,
            int flags,
            bool force);
        #endregion

        #region Instance Variables
        /// <summary>The remote network being connected to.<summary>
        private readonly string _networkName;
        #endregion

        #region Constructors
        /// <summary>
        /// The constructor for the class. 
        /// Uses the supplied networkName, username
        /// and password to create the network connection.
        /// </summary>
        public TemporaryNetworkConnection(
            string networkName,
            string username, string password) {
            // Kept so that Dispose cancels the same remote name this constructor connected.
            this._networkName = networkName;

            NetworkConnection.NetResource netResource = new NetworkConnection.NetResource() {
                Scope = 2,
                ResourceType = 1,
                DisplayType = 3,
                RemoteName = networkName
            };

            // Password goes before username here, matching the order of the imported declaration.
            // Flags 4 is passed as it stands.
            int result = WNetAddConnection2(netResource,
                password, username, 4);

            // Result codes 0 and 1219 both count as success. Any other code is thrown, and it
            // becomes the IOException's HResult.
            if( result != 0 && result != 1219 )
                throw new IOException(
                "Error connecting to remote share", result);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Documentation copied from the interface.
        /// </summary>
        public void Dispose() {
            // The catch also absorbs failures to load or bind mpr.dll, so Dispose never throws.
            try {
                // Force is set and the returned code is discarded, so a failed cancel goes
                // unreported.
                int result = WNetCancelConnection2(
                    this._networkName, 0, true);
            } catch {
                // We're just cleaning-up, so throwing an exception
                // that the user can do nothing about is pointless
            }
        }
        #endregion
    }

    /// <summary>
    /// Extended WebClient class that allows configuration of addition options like Timeout and
    /// other technical things.
    /// </summary>
    public class WebClientWithTimeout : WebClient {

        /// <summary>
        /// Gets or sets the timeout value in milliseconds.
        /// </summary>
        public int Timeout { get; set; }=100 * 1000; //OverAll (Includes Transmit & Receive) 100 Sec Timeout;

        /// <summary>
        /// Gets or sets the read/write timeout.
        /// </summary>
        /// <value>
        /// The read/write timeout.
        /// </value>
        public int ReadWriteTimeout { get; set; }=300 * 1000; //Transmit & Receive 300 Sec Timeout;

        /// <summary>
        /// Returns a <see cref="T:System.Net.WebRequest" /> object for the specified resource.
        /// </summary>
        /// <param name="address">A <see cref="T:System.Uri" /> that identifies the resource to request.</param>
        /// <returns>
        /// A new <see cref="T:System.Net.WebRequest" /> object for the specified resource.
        /// </returns>
        protected override WebRequest GetWebRequest(Uri address) {
            WebRequest wr = base.GetWebRequest(address);
            HttpWebRequest hr = wr as HttpWebRequest;
            // Only HttpWebRequest gets both timeouts. Other request types keep the base class
            // defaults.
            if (hr != null)
            {
                try {
                    hr.Timeout = this.Timeout;
                    hr.ReadWriteTimeout = this.ReadWriteTimeout;
                } catch {
                    // Fires in debug builds only. In release builds a setter failure is ignored
                    // and the request is returned with whatever timeouts it already had.
                    System.Diagnostics.Debug.Assert(false);
                }
            }

            return wr;
        }
    }
}
