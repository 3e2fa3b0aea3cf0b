using System;
using System.Diagnostics;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;

namespace GigEConfigurator
{
    /// <summary>
    /// Panel of one network adapter: name, description, MAC, state, speed and its IPv4
    /// configuration. Built without an adapter (group nodes) its fields stay empty. Also holds the
    /// Windows look-ups of an adapter's configuration (WMI and netsh) used by the camera panel.
    /// </summary>
    public class NetworkInterfaceControl : UserControl
    {
        #region Variables
        private GroupBox groupBoxAdapter;
        private TextBox textBoxName;
        private TextBox textBoxDescription;
        private TextBox textBoxMacAddress;
        private TextBox textBoxStatus;
        private TextBox textBoxSpeed;
        private TextBox textBoxIpAddress;
        private TextBox textBoxSubnetMask;
        private TextBox textBoxGateway;

        public event System.EventHandler RefreshRequired;
        #endregion

        #region Constructor
        public NetworkInterfaceControl()
        {
            InitializeComponent();
        }

        public NetworkInterfaceControl(NetworkInterface adapter)
        {
            InitializeComponent();
            SetAdapter(adapter);
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.groupBoxAdapter = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            this.textBoxName = AddRow("Name:", 0);
            this.textBoxDescription = AddRow("Description:", 1);
            this.textBoxMacAddress = AddRow("MAC Address:", 2);
            this.textBoxStatus = AddRow("Status:", 3);
            this.textBoxSpeed = AddRow("Speed:", 4);
            this.textBoxIpAddress = AddRow("IP Address:", 5);
            this.textBoxSubnetMask = AddRow("Subnet Mask:", 6);
            this.textBoxGateway = AddRow("Default Gateway:", 7);
            // 
            // groupBoxAdapter
            // 
            this.groupBoxAdapter.Location = new System.Drawing.Point(0, 0);
            this.groupBoxAdapter.Name = "groupBoxAdapter";
            this.groupBoxAdapter.Size = new System.Drawing.Size(519, 220);
            this.groupBoxAdapter.TabStop = false;
            this.groupBoxAdapter.Text = "Network Adapter Information";
            // 
            // NetworkInterfaceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxAdapter);
            this.Name = "NetworkInterfaceControl";
            this.Size = new System.Drawing.Size(522, 609);
            this.ResumeLayout(false);
        }

        private TextBox AddRow(string caption, int row)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new System.Drawing.Point(9, 19 + 24 * row);
            label.Text = caption;
            TextBox textBox = new TextBox();
            textBox.Location = new System.Drawing.Point(112, 16 + 24 * row);
            textBox.ReadOnly = true;
            textBox.Size = new System.Drawing.Size(377, 20);
            this.groupBoxAdapter.Controls.Add(label);
            this.groupBoxAdapter.Controls.Add(textBox);
            return textBox;
        }
        #endregion

        #region Public Methods
        public void SetAdapter(NetworkInterface adapter)
        {
            textBoxName.Text = adapter.Name;
            textBoxDescription.Text = adapter.Description;
            byte[] mac = adapter.GetPhysicalAddress().GetAddressBytes();
            textBoxMacAddress.Text = BitConverter.ToString(mac).Replace('-', ':');
            textBoxStatus.Text = adapter.OperationalStatus.ToString();
            textBoxSpeed.Text = string.Format("{0} Mbit/s", adapter.Speed / 1000000);

            textBoxIpAddress.Text = string.Empty;
            textBoxSubnetMask.Text = string.Empty;
            textBoxGateway.Text = string.Empty;
            IPInterfaceProperties properties = adapter.GetIPProperties();
            foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
            {
                if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                {
                    textBoxIpAddress.Text = address.Address.ToString();
                    textBoxSubnetMask.Text = address.IPv4Mask.ToString();
                    break;
                }
            }
            foreach (GatewayIPAddressInformation gateway in properties.GatewayAddresses)
            {
                if (gateway.Address.AddressFamily == AddressFamily.InterNetwork)
                {
                    textBoxGateway.Text = gateway.Address.ToString();
                    break;
                }
            }
        }

        /// <summary>
        /// The adapter's configuration object from WMI (Win32_NetworkAdapterConfiguration), found
        /// by its MAC address written without separators; null when no adapter has that MAC.
        /// </summary>
        public static ManagementObject GetMatchingNetworkConfigMObj(string macAddress)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration"))
            {
                foreach (ManagementObject adapterConfig in searcher.Get())
                {
                    string mac = adapterConfig["MACAddress"] as string;
                    if (mac != null && mac.Replace(":", string.Empty) == macAddress)
                    {
                        return adapterConfig;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the address and subnet mask of an adapter that is down (WMI reports none for it)
        /// from "netsh interface ip show address". Either stays null when netsh does not name it.
        /// </summary>
        public static void GetIpAddressUsingNetsh(NetworkInterface adapter, out IPAddress ipAddress, out IPAddress subnetMask)
        {
            ipAddress = null;
            subnetMask = null;
            ProcessStartInfo startInfo = new ProcessStartInfo("netsh", string.Format("interface ip show address \"{0}\"", adapter.Name));
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.CreateNoWindow = true;
            using (Process netsh = Process.Start(startInfo))
            {
                string output = netsh.StandardOutput.ReadToEnd();
                netsh.WaitForExit();
                foreach (string line in output.Split('\n'))
                {
                    int colon = line.IndexOf(':');
                    if (colon < 0)
                    {
                        continue;
                    }
                    string value = line.Substring(colon + 1).Trim();
                    if (line.Contains("IP Address"))
                    {
                        IPAddress.TryParse(value, out ipAddress);
                    }
                    else if (line.Contains("mask "))
                    {
                        // Subnet Prefix:  192.168.1.0/24 (mask 255.255.255.0)
                        string mask = value.Substring(value.IndexOf("mask ") + 5).TrimEnd(')', ' ', '\r');
                        IPAddress.TryParse(mask, out subnetMask);
                    }
                }
            }
        }
        #endregion
    }
}
