using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using FlyCapture2Managed;
using GigEConfigurator;
using Xunit;

namespace FlyCapture2.Tests
{
    public class GigEConfiguratorTests
    {
        private static T F<T>(object owner, string name)
        {
            return Form1Driver.Field<T>(owner, name);
        }

        [Fact]
        public void StartListsNetworkAdaptersAndSimulatedGigECameras()
        {
            using (Form1Driver driver = new Form1Driver())
            {
                string[] adapters = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet || n.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet)
                    .Select(n => n.Name).ToArray();
                Assert.Equal(adapters, driver.Get(() => driver.Tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
                Assert.Equal(new[] { "Simulated GigE Camera (18000001)", "Simulated GigE Camera (18000002)" },
                             driver.Get(() => driver.Tree.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
            }
        }

        [Fact]
        public void SelectingACameraShowsItsInformation()
        {
            using (Form1Driver driver = new Form1Driver())
            {
                MELREMEXDeviceControl panel = driver.SelectCamera(0);
                CameraInfo info = ManagedBusManager.DiscoverGigECameras()[0];
                Assert.Equal("18000001", driver.Get(() => F<TextBox>(panel, "textBoxCameraSerialNumber").Text));
                Assert.Equal(info.modelName, driver.Get(() => F<TextBox>(panel, "textBoxCameraModel").Text));
                Assert.Equal(BitConverter.ToString(info.macAddress.GetAddressBytes()).Replace('-', ':'),
                             driver.Get(() => F<TextBox>(panel, "textBoxCameraMacAddress").Text));
                Assert.Equal(info.ipAddress.ToString(), driver.Get(() => F<IPAddressControl>(panel, "currentIPAddressControl").IPAddressInString));
                Assert.True(driver.Get(() => F<CheckBox>(panel, "checkBoxIpDHCP").Checked));
            }
        }

        [Fact]
        public void SelectingAnotherCameraWhileThePanelLoadsShowsTheLastSelected()
        {
            using (Form1Driver driver = new Form1Driver())
            {
                driver.Set(() =>
                {
                    driver.Tree.SelectedNode = driver.Tree.Nodes[1].Nodes[0];
                    driver.Tree.SelectedNode = driver.Tree.Nodes[1].Nodes[1];
                });
                driver.WaitIdle();
                MELREMEXDeviceControl panel = driver.Get(() => (MELREMEXDeviceControl)driver.Panel);
                Assert.Equal("18000002", driver.Get(() => F<TextBox>(panel, "textBoxCameraSerialNumber").Text));
                Assert.True(driver.Get(() => driver.Tree.Enabled));
            }
        }

        [Fact]
        public void IpModeAndAddressesAreWrittenToTheCameraAndReadBackAfterRescan()
        {
            using (Form1Driver driver = new Form1Driver())
            {
                MELREMEXDeviceControl panel = driver.SelectCamera(1);
                driver.Set(() =>
                {
                    F<CheckBox>(panel, "checkBoxIpDHCP").Checked = false;
                    F<CheckBox>(panel, "checkBoxIpPersistent").Checked = true;
                    F<IPAddressControl>(panel, "persistentIPAddressControl").IPAddressInString = "127.0.0.43";
                    F<IPAddressControl>(panel, "persistentSubnetControl").IPAddressInString = "255.0.0.0";
                    F<IPAddressControl>(panel, "persistentGatewayControl").IPAddressInString = "0.0.0.0";
                });
                driver.Click(() => F<Button>(panel, "buttonSetPersistentIpAddress"));
                driver.Answer("Confirm persistent IP settings for camera", DialogResult.Yes);
                driver.Answer("Success writing persistent IP configuration to camera", DialogResult.OK);

                driver.Set(() => F<IPAddressControl>(panel, "currentIPAddressControl").IPAddressInString = "127.0.0.42");
                driver.Click(() => F<Button>(panel, "buttonSetCurrentIpAddress"));
                driver.Answer("Confirm current IP settings for camera", DialogResult.Yes);
                driver.Answer("Success writing current IP configuration to camera", DialogResult.OK);

                panel = driver.SelectCamera(1);
                Assert.Equal("127.0.0.42", driver.Get(() => F<IPAddressControl>(panel, "currentIPAddressControl").IPAddressInString));
                Assert.Equal("127.0.0.43", driver.Get(() => F<IPAddressControl>(panel, "persistentIPAddressControl").IPAddressInString));
                Assert.False(driver.Get(() => F<CheckBox>(panel, "checkBoxIpDHCP").Checked));
                Assert.True(driver.Get(() => F<CheckBox>(panel, "checkBoxIpPersistent").Checked));
            }
        }

        [Fact]
        public void InvalidIpAddressIsRefused()
        {
            using (Form1Driver driver = new Form1Driver())
            {
                MELREMEXDeviceControl panel = driver.SelectCamera(0);
                string before = ManagedBusManager.DiscoverGigECameras()[0].ipAddress.ToString();
                driver.Set(() =>
                {
                    F<IPAddressControl>(panel, "currentIPAddressControl").IPAddressInString = "127.255.255.255";
                    F<IPAddressControl>(panel, "currentSubnetControl").IPAddressInString = "255.0.0.0";
                });
                driver.Click(() => F<Button>(panel, "buttonSetCurrentIpAddress"));
                Assert.Contains("broadcast", driver.Answer("Invalid entry", DialogResult.OK));
                Assert.Equal(before, ManagedBusManager.DiscoverGigECameras()[0].ipAddress.ToString());
            }
        }

        [Fact]
        public void PacketSizeDiscoveryAndConnectionTestRunOnTheCamera()
        {
            using (Form1Driver driver = new Form1Driver())
            {
                MELREMEXDeviceControl panel = driver.SelectCamera(0);
                driver.Click(() => F<Button>(panel, "buttonDiscoverPacketSize"));
                Assert.Contains("9000", driver.Answer("Maximum packet size discovered", DialogResult.OK));

                driver.Click(() => F<Button>(panel, "buttonTestConnection"));
                CameraConnectionTestDialog dialog = (CameraConnectionTestDialog)driver.WaitForForm("Camera Connection Test");
                driver.WaitFor(() => dialog.Result.StartsWith("Connection test passed"));
                Assert.Contains("Received 10 of 10 images (1920 x 1200)", driver.Get(() => dialog.Result));
                driver.Set(() => dialog.DialogResult = DialogResult.OK);
            }
        }
    }
}
