using System;
using System.Net;
using System.Text;
using System.Net.Sockets;

namespace GigEConfigurator
{
    /// <summary>
    /// An internal class to hold a valid IP configuration.
    /// </summary>
    internal class IPConfiguration
    {
        /// <summary>
        /// The IP address in a valid IP configuration.
        /// </summary>
        private IPAddress m_ipAddress;
        /// <summary>
        /// The subnet mask in a valid IP configuration.
        /// </summary>
        private IPAddress m_netMask;
        /// <summary>
        /// The default gateway in a valid IP configuration.
        /// </summary>
        private IPAddress m_gateway;

        /// <summary>
        /// IPConfiguration default constructor.
        /// </summary>
        public IPConfiguration()
        {
            byte[] zero = new byte[4];
            m_ipAddress = new IPAddress( zero );
            m_netMask = new IPAddress( zero );
            m_gateway = new IPAddress( zero );
        }

        /// <summary>
        /// IPConfiguration constructor using individual parameters.
        /// </summary>
        /// <param name="ipAddress">The IP address of the configuration.</param>
        /// <param name="netMask">The subnet mask of the configuration.</param>
        /// <param name="gateway">The default gateway of the configuration.</param>
        public IPConfiguration( IPAddress ipAddress, IPAddress netMask, IPAddress gateway )
        {
            // The given references are stored as they are, without any checks.
            m_ipAddress = ipAddress;
            m_netMask = netMask;
            m_gateway = gateway;
        }

        /// <summary>
        /// IPConfiguration constructor taking byte arrays for each component.
        /// </summary>
        /// <param name="ipAddress">A four byte array of the IP address.</param>
        /// <param name="netMask">A four byte array of the subnet mask.</param>
        /// <param name="gateway">A four byte array of the gateway.</param>
        public IPConfiguration( byte[] ipAddress, byte[] netMask, byte[] gateway )
        {
            // IPAddress(byte[]) accepts 4 or 16 bytes and throws for any other length.
            m_ipAddress = new IPAddress( ipAddress );
            m_netMask = new IPAddress( netMask );
            m_gateway = new IPAddress( gateway );
        }

        /// <summary>
        /// Gets the IP address from the IP configuration.
        /// </summary>
        public IPAddress Address
        {
            get
            {
                return m_ipAddress;
            }
            set
            {
                m_ipAddress = value;
            }
        }

        /// <summary>
        /// Gets the subnet mask from the IP configuration.
        /// </summary>
        public IPAddress NetMask
        {
            get
            {
                return m_netMask;
            }
            set
            {
                m_netMask = value;
            }
        }

        /// <summary>
        /// Gets the gateway from the IP configuration.
        /// </summary>
        public IPAddress Gateway
        {
            get
            {
                return m_gateway;
            }
            set
            {
                m_gateway = value;
            }
        }
    }

    /// <summary>
    /// This class is responsible for holding the valid IP configuration
    /// and for returning a valid IP config.
    /// </summary>
    internal class IPAddressValidator
    {
        /// <summary>
        /// Validates the IP address, netmask and gateway.
        /// </summary>
        /// <param name="ipAddress">IP address as string.</param>
        /// <param name="netMask">Subnet mask as string.</param>
        /// <param name="gateway">Default gateway as a string.</param>
        /// <returns>A valid IP configuration.</returns>
        public static IPConfiguration ValidateIPConfig( string ipAddress, string netMask, string gateway, ref string errors )
        {
            // Declaring zero as a byte array to initialize IPAddresses
            byte[] zero = { 0, 0, 0, 0 };

            // declare valid config object to hold the valid ipadress, netmask, and gatewate
            IPConfiguration validIPConfig = new IPConfiguration();
            // errors is assigned only on failure, so on success it keeps whatever the caller
            // passed in. Failure shows both in errors and in the returned all-zero configuration.
            System.Text.StringBuilder stringBuilder = new StringBuilder();

            //
            // Validate IP address.
            //

            IPAddress validateIP = new IPAddress( zero );

            // TryParse also accepts IPv6 text and short forms such as "10.1", which becomes
            // 10.0.0.1. The family check admits only IPv4.
            if( !IPAddress.TryParse( ipAddress, out validateIP ) || ( validateIP.AddressFamily != AddressFamily.InterNetwork ) )
            {
                stringBuilder.Append( "Invalid IP address entered. Please enter a valid IPv4 address.\n" );
            }

            //
            // Validate subnet mask.
            //

            IPAddress validateMask = new IPAddress( zero );

            if( !IPAddress.TryParse( netMask, out validateMask ) || ( validateMask.AddressFamily != AddressFamily.InterNetwork ) )
            {
                stringBuilder.Append( "Invalid subnet mask IP address entered. Please enter a valid IPv4 address for the subnet mask.\n" );
            }

            //
            // If a valid gateway was supplied, validate it. Otherwise, we can just
            // assume the zero address (default) since this is what the Camera daemon
            // will default it to anyways when it gets configured by the configurator.
            //

            IPAddress validateGateway = new IPAddress( zero );

            // A null gateway is not parsed and stays 0.0.0.0. An empty string is not null, so it
            // is parsed and fails.
            if( gateway != null )
            {
                if( !IPAddress.TryParse( gateway, out validateGateway ) || ( validateGateway.AddressFamily != AddressFamily.InterNetwork ) )
                {
                    stringBuilder.Append( "Invalid default gateway IP address entered. Please enter a valid IPv4 address for the default gateway.\n" );
                }
            }

            //
            // If there were any errors up until now, don't continue any further!
            //

            if( stringBuilder.Length > 0 )
            {
                errors = stringBuilder.ToString();
                return validIPConfig;
            }

            //
            // Perform validation on the subnet mask itself (must be a valid subnet mask)
            //

            // These constant string will never change.
            const string invalidNoHostField = "Invalid subnet mask entered. Host field missing in subnet mask.\n";
            const string invalidNoNetworkField = "Invalid subnet mask entered. Missing network portion of mask.\n";
            const string invalidNoNetworkPortion = "Invalid subnet mask entered. Network field missing in subnet mask.\n";
            const string invalidNotContiguous = "Invalid subnet mask entered. Network field cannot contain zeros.\n";
            const string invalidHostZeros = "Invalid IP address entered. Host portion cannot be zero.\n";
            const string invalidIPBroadcast = "Invalid IP address entered. Cannot use broadcast address for device.\n";
            const string invalidGatewayAndIP = "Invalid default gateway address entered. The default gateway address is the same as the IP address.\n";
            const string invalidGatewaySubnet = "Invalid default gateway address entered. Specified gateway is on a different subnet.\n";
            const string invalidGatewayZeros = "Invalid default gateway address entered. Host portion cannot be zero.\n";
            const string invalidGatewayBroadcast = "Invalid default gateway address entered. Cannot use broadcast address for gateway.\n";

            //
            // For now, we will assume the bits in the submask must be contiguous. No
            // checks are currently performed on actual subnet mask values.
            //

            int bitCount = 32;
            uint mask = ( uint )IPAddress.NetworkToHostOrder( ( int )BitConverter.ToUInt32( validateMask.GetAddressBytes(), 0 ) );

            //
            // The subnet mask should not be zero.
            //

            const uint bitBasis = 1;

            // The scan starts at the lowest bit and counts zero host bits. A zero mask uses up all
            // 32 bits before finding a one.
            uint bit = bitBasis;
            uint hostBitCount = 0;
            while( ( mask & bit ) == 0 )
            {
                bit <<= 1;
                hostBitCount++;
                if( --bitCount == 0 )
                {
                    errors = invalidNoNetworkField;
                    return validIPConfig;
                }
            }

            //
            // All the bits should be part of the network mask
            //

            uint networkBitCount = 0;
            while( ( mask & bit ) != 0 )
            {
                bit <<= 1;
                networkBitCount++;
                if( --bitCount == 0 )
                {
                    break;
                }
            }
            if( hostBitCount == 0 )
            {
                errors = invalidNoHostField;
                return validIPConfig;
            }
            if( networkBitCount == 0 )
            {
                errors = invalidNoNetworkPortion;
                return validIPConfig;
            }
            // A bitCount above zero means a zero bit sits above the network run, so the mask is
            // not contiguous.
            if( bitCount != 0 )
            {
                errors = invalidNotContiguous;
                return validIPConfig;
            }

            uint hostMask = ( uint ) IPAddress.NetworkToHostOrder( ( int ) BitConverter.ToUInt32 ( validateMask.GetAddressBytes(),0 ) );
            // The complement selects the host bits, so /24 gives 0x000000FF.
            hostMask = ~hostMask;

            //
            // The host portion should also not be 0
            // or 255 (broadcast)
            //

            uint ipWithoutMask = hostMask & ( uint )IPAddress.NetworkToHostOrder( ( int )BitConverter.ToUInt32( validateIP.GetAddressBytes(), 0 ) );
            if( ipWithoutMask == 0 )
            {
                errors = invalidHostZeros;
                return validIPConfig;
            }
            if( ipWithoutMask == hostMask )
            {
                errors = invalidIPBroadcast;
                return validIPConfig;
            }

            //
            // The gateway should also not be the same as the IP address
            // and if it has the same subnet and host portion it must not 
            // be all 0 or 255 (broadcast)
            //

            IPAddress defaultGateway = new IPAddress( zero );

            if( ( gateway != null ) && ( !gateway.Equals( defaultGateway.ToString() ) ) )
            {
                uint addressWithoutHostUint = ( ( uint )IPAddress.NetworkToHostOrder( ( int )BitConverter.ToUInt32( validateIP.GetAddressBytes(), 0 ) ) & mask );
                uint gatewayWithoutHostUint = ( ( uint )IPAddress.NetworkToHostOrder( ( int )BitConverter.ToUInt32( validateGateway.GetAddressBytes(), 0 ) ) & mask );
                if( addressWithoutHostUint != gatewayWithoutHostUint )
                {
                    errors = invalidGatewaySubnet;
                    return validIPConfig;
                }
                uint gatewayHost = hostMask & ( uint )IPAddress.NetworkToHostOrder( ( int )BitConverter.ToUInt32( validateGateway.GetAddressBytes(), 0 ) );
                if( gatewayHost == 0 )
                {
                    errors = invalidGatewayZeros;
                    return validIPConfig;
                }
                if( gatewayHost == hostMask )
                {
                    errors = invalidGatewayBroadcast;
                    return validIPConfig;
                }
                // The network parts already match here, so an equal host part means the gateway is
                // the same address as the device.
                if( gatewayHost == ipWithoutMask )
                {
                    errors = invalidGatewayAndIP;
                    return validIPConfig;
                }
            }

            //
            // Otherwise, the IP configuration is valid - save it.
            //

            validIPConfig = new IPConfiguration( validateIP, validateMask, validateGateway );

            // Return the valid IP configuration to the caller.
            return validIPConfig;
        }
    }
}
