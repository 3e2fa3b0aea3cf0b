/*
 * Shows the identity and the current and persistent IP settings of one GigE camera, and lets the
 * user change them. The constructors build the layout, place six IPAddressControl instances into
 * empty panels, and then SetCamera fills the fields. With isBad set, the fields come from bus
 * discovery. Otherwise they come from a live connection that reads camera info and GVCP registers.
 * m_camera and m_guid are shared by the handlers; those that use m_camera connect on demand and
 * disconnect in a finally block, so the camera sits disconnected between actions.
 * m_populatingCameras keeps checkbox events from writing registers while fields are being filled,
 * and RefreshRequired asks the owner to rebuild after a current-IP change.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using System.Net.NetworkInformation;
using FlyCapture2Managed;
using System.Management;
#pragma warning disable 1591

namespace GigEConfigurator
{
    public class MELREMEXDeviceControl : UserControl
    {
        #region Variables

        private GroupBox groupBox1;
        private Label label6;
        private TextBox textBoxCameraMacAddress;
        private Label label4;
        private TextBox textBoxCameraVendor;
        private TextBox textBoxCameraModel;
        private TextBox textBoxCameraSerialNumber;
        private Label label3;
        private Label label1;
        private Label label14;
        private TextBox textBoxCameraXmlUrl1;
        private Label label13;
        private TextBox textBoxCameraUserDefinedName;
        private Label label2;
        private TextBox textBoxCameraGigEVersion;
        private Label label12;
        private TextBox textBoxCameraFirmware;
        private Label label11;
        private TextBox textBoxCameraResolution;
        private Label label10;
        private TextBox textBoxCameraSensor;
        private Label label15;
        private TextBox textBoxCameraXmlUrl2;
        private GroupBox groupBox4;
        private CheckBox checkBoxIpLLA;
        private CheckBox checkBoxIpDHCP;
        private CheckBox checkBoxIpPersistent;
        private GroupBox groupBox3;
        private Label label16;
        private Label label17;
        private Button buttonSetPersistentIpAddress;
        private Label label18;
        private GroupBox groupBox2;
        private Label label7;
        private Label label8;
        private Button buttonSetCurrentIpAddress;
        private Label label9;
        private GroupBox groupBox5;
        private Button buttonDiscoverPacketSize;
        private Button buttonAutoForceIP;
        private Button buttonCopyFromCurrent;
        private GroupBox groupBox6;
        private Button buttonTestConnection;
        private Panel panel6;
        private Panel panel5;
        private Panel panel4;
        private Panel panel3;
        private Panel panel2;
        private Panel panel1;
        private Label lbl_adapter;
        private TextBox txt_Adapter;
        /// <summary>
        /// Taken from the camera info at the end of PopulateCameraData for either kind of camera,
        /// and used as the target when the current IP is forced.
        /// </summary>
        private PhysicalAddress m_macAddress = null;
        /// <summary>
        /// Null until SetCamera connects successfully with isBad false, and set back to null when
        /// that connection fails; the handlers reconnect it through m_guid.
        /// </summary>
        private ManagedGigECamera m_camera = null;
        /// <summary>
        /// Looked up from the serial number in SetCamera and reused by every handler that
        /// reconnects m_camera.
        /// </summary>
        private ManagedMELREMEXGuid m_guid;
        /// <summary>
        /// The six IP controls are created in populateIPControls, not in InitializeComponent, so
        /// they are null until that call.
        /// </summary>
        private IPAddressControl currentIPAddressControl;
        private IPAddressControl currentSubnetControl;
        private IPAddressControl currentGatewayControl;
        private IPAddressControl persistentIPAddressControl;
        private IPAddressControl persistentSubnetControl;
        private IPAddressControl persistentGatewayControl;
        #endregion
        #region Disposal
        /// <summary>
        /// Disposes the designer container when one is present, then lets the base control dispose
        /// itself and its children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion



        #region Component Designer generated code

        /// <summary>
        /// Builds the static layout. Panels 1 to 6 are left empty here because populateIPControls
        /// fills them afterwards, and the LLA checkbox starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lbl_adapter = new System.Windows.Forms.Label();
            this.txt_Adapter = new System.Windows.Forms.TextBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.buttonTestConnection = new System.Windows.Forms.Button();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.buttonDiscoverPacketSize = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.checkBoxIpLLA = new System.Windows.Forms.CheckBox();
            this.checkBoxIpDHCP = new System.Windows.Forms.CheckBox();
            this.checkBoxIpPersistent = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.panel6 = new System.Windows.Forms.Panel();
            this.buttonCopyFromCurrent = new System.Windows.Forms.Button();
            this.panel5 = new System.Windows.Forms.Panel();
            this.label16 = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.label17 = new System.Windows.Forms.Label();
            this.buttonSetPersistentIpAddress = new System.Windows.Forms.Button();
            this.label18 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonAutoForceIP = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.buttonSetCurrentIpAddress = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.textBoxCameraXmlUrl2 = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.textBoxCameraXmlUrl1 = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.textBoxCameraUserDefinedName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxCameraGigEVersion = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.textBoxCameraFirmware = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.textBoxCameraResolution = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.textBoxCameraSensor = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxCameraMacAddress = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxCameraVendor = new System.Windows.Forms.TextBox();
            this.textBoxCameraModel = new System.Windows.Forms.TextBox();
            this.textBoxCameraSerialNumber = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.AutoSize = true;
            this.groupBox1.Controls.Add(this.lbl_adapter);
            this.groupBox1.Controls.Add(this.txt_Adapter);
            this.groupBox1.Controls.Add(this.groupBox6);
            this.groupBox1.Controls.Add(this.groupBox5);
            this.groupBox1.Controls.Add(this.groupBox4);
            this.groupBox1.Controls.Add(this.groupBox3);
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Controls.Add(this.textBoxCameraXmlUrl2);
            this.groupBox1.Controls.Add(this.label14);
            this.groupBox1.Controls.Add(this.textBoxCameraXmlUrl1);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.textBoxCameraUserDefinedName);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.textBoxCameraGigEVersion);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.textBoxCameraFirmware);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.textBoxCameraResolution);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.textBoxCameraSensor);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.textBoxCameraMacAddress);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.textBoxCameraVendor);
            this.groupBox1.Controls.Add(this.textBoxCameraModel);
            this.groupBox1.Controls.Add(this.textBoxCameraSerialNumber);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(519, 606);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Camera Information";
            // 
            // lbl_adapter
            // 
            this.lbl_adapter.AutoSize = true;
            this.lbl_adapter.Location = new System.Drawing.Point(9, 284);
            this.lbl_adapter.Name = "lbl_adapter";
            this.lbl_adapter.Size = new System.Drawing.Size(90, 13);
            this.lbl_adapter.TabIndex = 52;
            this.lbl_adapter.Text = "Network Adapter:";
            // 
            // txt_Adapter
            // 
            this.txt_Adapter.Location = new System.Drawing.Point(112, 281);
            this.txt_Adapter.Name = "txt_Adapter";
            this.txt_Adapter.ReadOnly = true;
            this.txt_Adapter.Size = new System.Drawing.Size(377, 20);
            this.txt_Adapter.TabIndex = 51;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.buttonTestConnection);
            this.groupBox6.Location = new System.Drawing.Point(378, 515);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(109, 71);
            this.groupBox6.TabIndex = 50;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Connection Test";
            // 
            // buttonTestConnection
            // 
            this.buttonTestConnection.Location = new System.Drawing.Point(19, 18);
            this.buttonTestConnection.Name = "buttonTestConnection";
            this.buttonTestConnection.Size = new System.Drawing.Size(75, 36);
            this.buttonTestConnection.TabIndex = 0;
            this.buttonTestConnection.Text = "Test Camera Connection";
            this.buttonTestConnection.UseVisualStyleBackColor = true;
            this.buttonTestConnection.Click += new System.EventHandler(this.buttonTestConnection_Click);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.buttonDiscoverPacketSize);
            this.groupBox5.Location = new System.Drawing.Point(216, 515);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(152, 72);
            this.groupBox5.TabIndex = 49;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Packet Size Discovery";
            // 
            // buttonDiscoverPacketSize
            // 
            this.buttonDiscoverPacketSize.Location = new System.Drawing.Point(8, 16);
            this.buttonDiscoverPacketSize.Name = "buttonDiscoverPacketSize";
            this.buttonDiscoverPacketSize.Size = new System.Drawing.Size(138, 40);
            this.buttonDiscoverPacketSize.TabIndex = 10;
            this.buttonDiscoverPacketSize.Text = "Discover Maximum Packet Size";
            this.buttonDiscoverPacketSize.UseVisualStyleBackColor = true;
            this.buttonDiscoverPacketSize.Click += new System.EventHandler(this.buttonDiscoverPacketSize_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.checkBoxIpLLA);
            this.groupBox4.Controls.Add(this.checkBoxIpDHCP);
            this.groupBox4.Controls.Add(this.checkBoxIpPersistent);
            this.groupBox4.Location = new System.Drawing.Point(8, 515);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(200, 72);
            this.groupBox4.TabIndex = 48;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "IP Address Assignment Configuration";
            // 
            // checkBoxIpLLA
            // 
            this.checkBoxIpLLA.AutoSize = true;
            this.checkBoxIpLLA.Enabled = false;
            this.checkBoxIpLLA.Location = new System.Drawing.Point(8, 16);
            this.checkBoxIpLLA.Name = "checkBoxIpLLA";
            this.checkBoxIpLLA.Size = new System.Drawing.Size(45, 17);
            this.checkBoxIpLLA.TabIndex = 33;
            this.checkBoxIpLLA.Text = "LLA";
            this.checkBoxIpLLA.UseVisualStyleBackColor = true;
            this.checkBoxIpLLA.CheckedChanged += new System.EventHandler(this.checkBoxIpLLA_CheckedChanged);
            // 
            // checkBoxIpDHCP
            // 
            this.checkBoxIpDHCP.AutoSize = true;
            this.checkBoxIpDHCP.Location = new System.Drawing.Point(8, 32);
            this.checkBoxIpDHCP.Name = "checkBoxIpDHCP";
            this.checkBoxIpDHCP.Size = new System.Drawing.Size(56, 17);
            this.checkBoxIpDHCP.TabIndex = 35;
            this.checkBoxIpDHCP.Text = "DHCP";
            this.checkBoxIpDHCP.UseVisualStyleBackColor = true;
            this.checkBoxIpDHCP.CheckedChanged += new System.EventHandler(this.checkBoxIpDHCP_CheckedChanged);
            // 
            // checkBoxIpPersistent
            // 
            this.checkBoxIpPersistent.AutoSize = true;
            this.checkBoxIpPersistent.Location = new System.Drawing.Point(8, 48);
            this.checkBoxIpPersistent.Name = "checkBoxIpPersistent";
            this.checkBoxIpPersistent.Size = new System.Drawing.Size(85, 17);
            this.checkBoxIpPersistent.TabIndex = 36;
            this.checkBoxIpPersistent.Text = "Persistent IP";
            this.checkBoxIpPersistent.UseVisualStyleBackColor = true;
            this.checkBoxIpPersistent.CheckedChanged += new System.EventHandler(this.checkBoxIpPersistent_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.panel6);
            this.groupBox3.Controls.Add(this.buttonCopyFromCurrent);
            this.groupBox3.Controls.Add(this.panel5);
            this.groupBox3.Controls.Add(this.label16);
            this.groupBox3.Controls.Add(this.panel4);
            this.groupBox3.Controls.Add(this.label17);
            this.groupBox3.Controls.Add(this.buttonSetPersistentIpAddress);
            this.groupBox3.Controls.Add(this.label18);
            this.groupBox3.Location = new System.Drawing.Point(8, 411);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(480, 100);
            this.groupBox3.TabIndex = 47;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Persistent IP Configuration";
            // 
            // panel6
            // 
            this.panel6.Location = new System.Drawing.Point(96, 69);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(216, 25);
            this.panel6.TabIndex = 2;
            // 
            // buttonCopyFromCurrent
            // 
            this.buttonCopyFromCurrent.Location = new System.Drawing.Point(336, 20);
            this.buttonCopyFromCurrent.Name = "buttonCopyFromCurrent";
            this.buttonCopyFromCurrent.Size = new System.Drawing.Size(138, 23);
            this.buttonCopyFromCurrent.TabIndex = 3;
            this.buttonCopyFromCurrent.Text = "Copy from current";
            this.buttonCopyFromCurrent.UseVisualStyleBackColor = true;
            this.buttonCopyFromCurrent.Click += new System.EventHandler(this.buttonCopyFromCurrent_Click);
            // 
            // panel5
            // 
            this.panel5.Location = new System.Drawing.Point(96, 43);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(216, 25);
            this.panel5.TabIndex = 1;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(8, 24);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(61, 13);
            this.label16.TabIndex = 14;
            this.label16.Text = "IP Address:";
            // 
            // panel4
            // 
            this.panel4.Location = new System.Drawing.Point(96, 17);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(216, 25);
            this.panel4.TabIndex = 0;
            this.panel4.Leave += new System.EventHandler(this.panel4_Leave);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(8, 48);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(73, 13);
            this.label17.TabIndex = 16;
            this.label17.Text = "Subnet Mask:";
            // 
            // buttonSetPersistentIpAddress
            // 
            this.buttonSetPersistentIpAddress.Location = new System.Drawing.Point(336, 45);
            this.buttonSetPersistentIpAddress.Name = "buttonSetPersistentIpAddress";
            this.buttonSetPersistentIpAddress.Size = new System.Drawing.Size(138, 23);
            this.buttonSetPersistentIpAddress.TabIndex = 4;
            this.buttonSetPersistentIpAddress.Text = "Set IP Address / Subnet";
            this.buttonSetPersistentIpAddress.UseVisualStyleBackColor = true;
            this.buttonSetPersistentIpAddress.Click += new System.EventHandler(this.buttonSetPersistentIpAddress_Click);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(8, 72);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(89, 13);
            this.label18.TabIndex = 38;
            this.label18.Text = "Default Gateway:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.panel3);
            this.groupBox2.Controls.Add(this.panel2);
            this.groupBox2.Controls.Add(this.panel1);
            this.groupBox2.Controls.Add(this.buttonAutoForceIP);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.buttonSetCurrentIpAddress);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Location = new System.Drawing.Point(8, 307);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(480, 100);
            this.groupBox2.TabIndex = 46;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Current IP Configuration";
            // 
            // panel3
            // 
            this.panel3.Location = new System.Drawing.Point(96, 69);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(216, 25);
            this.panel3.TabIndex = 2;
            // 
            // panel2
            // 
            this.panel2.Location = new System.Drawing.Point(96, 43);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(216, 25);
            this.panel2.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(96, 17);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(216, 25);
            this.panel1.TabIndex = 0;
            this.panel1.Leave += new System.EventHandler(this.panel1_Leave);
            // 
            // buttonAutoForceIP
            // 
            this.buttonAutoForceIP.Location = new System.Drawing.Point(336, 20);
            this.buttonAutoForceIP.Name = "buttonAutoForceIP";
            this.buttonAutoForceIP.Size = new System.Drawing.Size(138, 23);
            this.buttonAutoForceIP.TabIndex = 3;
            this.buttonAutoForceIP.Text = "Automatically Force IP";
            this.buttonAutoForceIP.UseVisualStyleBackColor = true;
            this.buttonAutoForceIP.Click += new System.EventHandler(this.buttonAutoForceIP_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(8, 24);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(61, 13);
            this.label7.TabIndex = 14;
            this.label7.Text = "IP Address:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(8, 48);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(73, 13);
            this.label8.TabIndex = 16;
            this.label8.Text = "Subnet Mask:";
            // 
            // buttonSetCurrentIpAddress
            // 
            this.buttonSetCurrentIpAddress.Location = new System.Drawing.Point(336, 45);
            this.buttonSetCurrentIpAddress.Name = "buttonSetCurrentIpAddress";
            this.buttonSetCurrentIpAddress.Size = new System.Drawing.Size(138, 23);
            this.buttonSetCurrentIpAddress.TabIndex = 4;
            this.buttonSetCurrentIpAddress.Text = "Set IP Address / Subnet";
            this.buttonSetCurrentIpAddress.UseVisualStyleBackColor = true;
            this.buttonSetCurrentIpAddress.Click += new System.EventHandler(this.buttonSetIpAddress_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 72);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(89, 13);
            this.label9.TabIndex = 38;
            this.label9.Text = "Default Gateway:";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(9, 235);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(66, 13);
            this.label15.TabIndex = 32;
            this.label15.Text = "XML URL 2:";
            // 
            // textBoxCameraXmlUrl2
            // 
            this.textBoxCameraXmlUrl2.Location = new System.Drawing.Point(112, 232);
            this.textBoxCameraXmlUrl2.Name = "textBoxCameraXmlUrl2";
            this.textBoxCameraXmlUrl2.ReadOnly = true;
            this.textBoxCameraXmlUrl2.Size = new System.Drawing.Size(377, 20);
            this.textBoxCameraXmlUrl2.TabIndex = 31;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(9, 211);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(66, 13);
            this.label14.TabIndex = 30;
            this.label14.Text = "XML URL 1:";
            // 
            // textBoxCameraXmlUrl1
            // 
            this.textBoxCameraXmlUrl1.Location = new System.Drawing.Point(112, 208);
            this.textBoxCameraXmlUrl1.Name = "textBoxCameraXmlUrl1";
            this.textBoxCameraXmlUrl1.ReadOnly = true;
            this.textBoxCameraXmlUrl1.Size = new System.Drawing.Size(377, 20);
            this.textBoxCameraXmlUrl1.TabIndex = 29;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(9, 187);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(103, 13);
            this.label13.TabIndex = 28;
            this.label13.Text = "User Defined Name:";
            // 
            // textBoxCameraUserDefinedName
            // 
            this.textBoxCameraUserDefinedName.Location = new System.Drawing.Point(112, 184);
            this.textBoxCameraUserDefinedName.Name = "textBoxCameraUserDefinedName";
            this.textBoxCameraUserDefinedName.ReadOnly = true;
            this.textBoxCameraUserDefinedName.Size = new System.Drawing.Size(377, 20);
            this.textBoxCameraUserDefinedName.TabIndex = 27;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 163);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(71, 13);
            this.label2.TabIndex = 26;
            this.label2.Text = "GigE Version:";
            // 
            // textBoxCameraGigEVersion
            // 
            this.textBoxCameraGigEVersion.Location = new System.Drawing.Point(112, 160);
            this.textBoxCameraGigEVersion.Name = "textBoxCameraGigEVersion";
            this.textBoxCameraGigEVersion.ReadOnly = true;
            this.textBoxCameraGigEVersion.Size = new System.Drawing.Size(377, 20);
            this.textBoxCameraGigEVersion.TabIndex = 25;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(9, 139);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(52, 13);
            this.label12.TabIndex = 24;
            this.label12.Text = "Firmware:";
            // 
            // textBoxCameraFirmware
            // 
            this.textBoxCameraFirmware.Location = new System.Drawing.Point(112, 136);
            this.textBoxCameraFirmware.Name = "textBoxCameraFirmware";
            this.textBoxCameraFirmware.ReadOnly = true;
            this.textBoxCameraFirmware.Size = new System.Drawing.Size(377, 20);
            this.textBoxCameraFirmware.TabIndex = 23;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(9, 115);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(60, 13);
            this.label11.TabIndex = 22;
            this.label11.Text = "Resolution:";
            // 
            // textBoxCameraResolution
            // 
            this.textBoxCameraResolution.Location = new System.Drawing.Point(112, 112);
            this.textBoxCameraResolution.Name = "textBoxCameraResolution";
            this.textBoxCameraResolution.ReadOnly = true;
            this.textBoxCameraResolution.Size = new System.Drawing.Size(377, 20);
            this.textBoxCameraResolution.TabIndex = 21;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(9, 91);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(43, 13);
            this.label10.TabIndex = 20;
            this.label10.Text = "Sensor:";
            // 
            // textBoxCameraSensor
            // 
            this.textBoxCameraSensor.Location = new System.Drawing.Point(112, 88);
            this.textBoxCameraSensor.Name = "textBoxCameraSensor";
            this.textBoxCameraSensor.ReadOnly = true;
            this.textBoxCameraSensor.Size = new System.Drawing.Size(377, 20);
            this.textBoxCameraSensor.TabIndex = 19;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(9, 259);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(74, 13);
            this.label6.TabIndex = 13;
            this.label6.Text = "MAC Address:";
            // 
            // textBoxCameraMacAddress
            // 
            this.textBoxCameraMacAddress.Location = new System.Drawing.Point(112, 256);
            this.textBoxCameraMacAddress.Name = "textBoxCameraMacAddress";
            this.textBoxCameraMacAddress.ReadOnly = true;
            this.textBoxCameraMacAddress.Size = new System.Drawing.Size(377, 20);
            this.textBoxCameraMacAddress.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 67);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(44, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Vendor:";
            // 
            // textBoxCameraVendor
            // 
            this.textBoxCameraVendor.Location = new System.Drawing.Point(112, 64);
            this.textBoxCameraVendor.Name = "textBoxCameraVendor";
            this.textBoxCameraVendor.ReadOnly = true;
            this.textBoxCameraVendor.Size = new System.Drawing.Size(377, 20);
            this.textBoxCameraVendor.TabIndex = 3;
            // 
            // textBoxCameraModel
            // 
            this.textBoxCameraModel.Location = new System.Drawing.Point(112, 40);
            this.textBoxCameraModel.Name = "textBoxCameraModel";
            this.textBoxCameraModel.ReadOnly = true;
            this.textBoxCameraModel.Size = new System.Drawing.Size(377, 20);
            this.textBoxCameraModel.TabIndex = 2;
            // 
            // textBoxCameraSerialNumber
            // 
            this.textBoxCameraSerialNumber.Location = new System.Drawing.Point(112, 16);
            this.textBoxCameraSerialNumber.Name = "textBoxCameraSerialNumber";
            this.textBoxCameraSerialNumber.ReadOnly = true;
            this.textBoxCameraSerialNumber.Size = new System.Drawing.Size(377, 20);
            this.textBoxCameraSerialNumber.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 43);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(39, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Model:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Serial Number:";
            // 
            // MELREMEXDeviceControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.groupBox1);
            this.Name = "VALVOBEXDeviceControl";
            this.Size = new System.Drawing.Size(522, 609);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Variables

        /// <summary>
        /// Invoked directly by the auto-force and set-current-IP handlers once their work ends, so
        /// a handler must be attached by then.
        /// </summary>
        public event System.EventHandler RefreshRequired;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set from the constructor argument, set true by DisableControls and false by
        /// EnableControls. The connection test reads it to decide whether to re-enable its button.
        /// </summary>
        private bool m_isBad = false;
        /// <summary>
        /// True only while a constructor runs, so the panel Leave handlers do not insert a default
        /// subnet during setup.
        /// </summary>
        private bool m_initializing = true;
        /// <summary>
        /// True while PopulateCameraData sets the checkboxes, which makes the DHCP and persistent
        /// handlers return without touching the camera.
        /// </summary>
        private bool m_populatingCameras = false;

        #endregion

        #region Constructor
     
        public MELREMEXDeviceControl()
        {
            // populateIPControls must follow InitializeComponent, because it adds controls to
            // panels the designer code creates.
            m_initializing = true;
            InitializeComponent();
            populateIPControls();
            m_initializing = false;
        }

        /// <summary>
        /// Order matters: the IP controls must exist before SetCamera, because PopulateCameraData
        /// writes into them.
        /// </summary>
        public MELREMEXDeviceControl(uint serialNumber, bool isBad)
        {
            m_initializing = true;
            m_isBad = isBad;
            InitializeComponent();
            populateIPControls();
            SetCamera(serialNumber, isBad);
            m_initializing = false;
        }

        internal void SetAdapter(System.Net.NetworkInformation.NetworkInterface[] adapters)
        {
            string networkadapter = "";
            try
            {
                IPAddress camera_address = IPAddress.Parse(currentIPAddressControl.IPAddressInString);

                foreach (System.Net.NetworkInformation.NetworkInterface n in adapters)
                {
                    IPAddress IP1 = null;
                    IPAddress subnetmask = null;
                    string MAC = n.GetPhysicalAddress().ToString();
                    // Adapters with no WMI configuration object matching their MAC are skipped.
                    ManagementObject adapter = NetworkInterfaceControl.GetMatchingNetworkConfigMObj(MAC);
                    if (adapter == null)
                    {
                        continue;
                    }
                    if (n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                    {
                        string[] ie = (string[])adapter["IPAddress"];
                        // When the array is null, parsing "Unknown" throws, and the outer catch
                        // ends the whole search, leaving the adapter text empty.
                        string ie1 = ie != null ? ie[0].ToString() : "Unknown";
                        IP1 = IPAddress.Parse(ie1);

                        string[] ipsunbet = (string[])adapter["IPSubnet"];
                        string ipsunbet1 = ipsunbet != null ? ipsunbet[0].ToString() : "Unknown";
                        subnetmask = IPAddress.Parse(ipsunbet1);

                    }
                    else if (n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Down)
                    {
                        NetworkInterfaceControl.GetIpAddressUsingNetsh(n, out IP1, out subnetmask);
                    }
                    // The adapter's own mask is applied to both addresses, so the test uses the
                    // host side's view of the subnet.
                    if (IP1 != null && subnetmask != null && IsInSameSubnet(camera_address, IP1, subnetmask))
                    {

                        networkadapter = n.Name;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached after success, no match or any exception; in the last two cases the text is
            // empty.
            txt_Adapter.Text = networkadapter;
            ToolTip t = new ToolTip();
            t.SetToolTip(lbl_adapter, "Network Adapter that camera is connected to");
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The first parameter is the camera address and the second is the adapter address; both
        /// are reduced with the same mask and then compared.
        /// </summary>
        private bool IsInSameSubnet(IPAddress address2, IPAddress address,
                                    IPAddress subnetMask)
        {
            IPAddress network1 = GetNetworkAddress(address, subnetMask);
            IPAddress network2 = GetNetworkAddress(address2, subnetMask);

            return network1.Equals(network2);
        }
        private IPAddress GetNetworkAddress(IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];

            for (int i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] & (subnetMaskBytes[i]));
            }
            return new IPAddress(broadcastAddress);
        }

        /// <summary>
        /// Panels 1 to 3 receive the current IP, subnet and gateway, and panels 4 to 6 receive the
        /// persistent ones, matching the labels in each group.
        /// </summary>
        private void populateIPControls()
        {
            currentIPAddressControl = new IPAddressControl();
            currentGatewayControl = new IPAddressControl();
            currentSubnetControl = new IPAddressControl();

            persistentGatewayControl = new IPAddressControl();
            persistentIPAddressControl = new IPAddressControl();
            persistentSubnetControl = new IPAddressControl();

            panel1.Controls.Add(currentIPAddressControl);
            panel2.Controls.Add(currentSubnetControl);
            panel3.Controls.Add(currentGatewayControl);
            panel4.Controls.Add(persistentIPAddressControl);
            panel5.Controls.Add(persistentSubnetControl);
            panel6.Controls.Add(persistentGatewayControl);
        }

        /// <summary>
        /// When IsBad is false, the current-IP buttons are disabled as well. When it is true, they
        /// stay enabled, so a current IP can still be forced by MAC. m_isBad becomes true either
        /// way, which keeps the test button disabled after a test.
        /// </summary>
        public void DisableControls(bool IsBad)
        {
            try
            {
                if (!IsBad)
                {
                    buttonSetCurrentIpAddress.Enabled = false;
                    buttonAutoForceIP.Enabled = false;
                }
                buttonDiscoverPacketSize.Enabled = false;
                buttonSetPersistentIpAddress.Enabled = false;
                buttonTestConnection.Enabled = false;

                checkBoxIpDHCP.Enabled = false;
                checkBoxIpLLA.Enabled = false;
                checkBoxIpPersistent.Enabled = false;

                m_isBad = true;
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Also enables the LLA checkbox, which the designer starts disabled.
        /// </summary>
        public void EnableControls()
        {
            try
            {
                buttonAutoForceIP.Enabled = true;
                buttonSetCurrentIpAddress.Enabled = true;
                buttonDiscoverPacketSize.Enabled = true;
                buttonSetPersistentIpAddress.Enabled = true;
                buttonTestConnection.Enabled = true;

                checkBoxIpDHCP.Enabled = true;
                checkBoxIpLLA.Enabled = true;
                checkBoxIpPersistent.Enabled = true;

                m_isBad = false;
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// With isBad set, no connection is made and the fields come from discovery. Otherwise any
        /// open connection is dropped, the GUID is looked up, the camera is connected and its
        /// register timeout raised, and the data is read. The finally block then disconnects, so
        /// the camera is left disconnected after a normal return.
        /// </summary>
        public void SetCamera(uint serialNumber, bool isBad)
        {

            if (isBad)
            {
                PopulateBadCameraData(serialNumber);
            }
            else
            {
                try
                {
                    if ((m_camera != null) && m_camera.IsConnected())
                    {
                        try
                        {
                            m_camera.Disconnect();
                        }
                        catch (Exception)
                        {
                            // Do nothing
                        }
                    }

                    ManagedBusManager busMgr = new ManagedBusManager();
                    m_guid = busMgr.GetCameraFromSerialNumber(serialNumber);

                    m_camera = new ManagedGigECamera();
                    m_camera.Connect(m_guid);

                    // Set register timeout and retries

                    FC2Config cs1 = new FC2Config();
                    cs1 = m_camera.GetConfiguration();
                    // Register timeout raised to 100000 with 3 retries, applied to this camera
                    // object before any register reads.
                    cs1.registerTimeout = 100000;
                    cs1.registerTimeoutRetries = 3;
                    m_camera.SetConfiguration(cs1);

                    PopulateGoodCameraData();
                }
                catch (Exception ex)
                {
                    // A failed lookup or connect leaves m_camera null, and the controls that need
                    // the camera are disabled.
                    m_camera = null;
                    DisableControls(true);
                    MessageBox.Show(string.Format("There was an error connecting to the camera. Error: {0}", ex.Message),
                                    "Error connecting to camera", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    if ((m_camera != null) && m_camera.IsConnected())
                    {
                        try
                        {
                            m_camera.Disconnect();

                        }
                        catch (Exception)
                        {
                            // Do nothing
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses bus discovery instead of a connection and fills from the first entry with a
        /// matching serial. It passes 0 as the IP configuration value, so all three assignment
        /// boxes start cleared. If no serial matches, the fields keep their previous contents.
        /// </summary>
        private void PopulateBadCameraData(uint serialNumber)
        {
            m_populatingCameras = true;
            ManagedBusManager busMgr = new ManagedBusManager();
            CameraInfo[] camlist = ManagedBusManager.DiscoverGigECameras();
            foreach (CameraInfo camInfo in camlist)
            {
                if (camInfo.serialNumber == serialNumber)
                {
                    PopulateCameraData(true, camInfo, 0);
                    break;
                }
            }
            m_populatingCameras = false;
        }

        /// <summary>
        /// Reads the camera info and the register at 0x14, whose bits PopulateCameraData maps onto
        /// the three assignment checkboxes. If reading the info fails, the method shows an error
        /// and returns early.
        /// </summary>
        private void PopulateGoodCameraData()
        {
            m_populatingCameras = true;

            CameraInfo camInfo = new CameraInfo();
            try
            {
                camInfo = m_camera.GetCameraInfo();
            }
            catch (FC2Exception ex)
            {
                MessageBox.Show(string.Format("There was an error reading the camera information. Error: {0}", ex.Message),
                                "Error reading camera information", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            uint ipConfigurationReg = m_camera.ReadGVCPRegister(0x00000014);
            PopulateCameraData(false, camInfo, ipConfigurationReg);

            m_populatingCameras = false;
        }

        /// <summary>
        /// Fills every field from camInfo. For isBad, firmware and GigE version are left blank,
        /// persistent fields show IPAddress.None, and the editing controls are disabled; otherwise
        /// the persistent values are read from registers on the open connection.
        /// </summary>
        private void PopulateCameraData(bool isBad, CameraInfo camInfo, uint ipConfigurationReg)
        {
            // General information

            textBoxCameraSerialNumber.Text = camInfo.serialNumber.ToString();
            textBoxCameraModel.Text = camInfo.modelName;
            textBoxCameraVendor.Text = camInfo.vendorName;
            textBoxCameraSensor.Text = camInfo.sensorInfo;
            textBoxCameraResolution.Text = camInfo.sensorResolution;
            // Example: firmware "1.2" with build time "X" shows as "1.2 Built: X".
            textBoxCameraFirmware.Text = isBad ? string.Empty : camInfo.firmwareVersion + " Built: " + camInfo.firmwareBuildTime;
            textBoxCameraGigEVersion.Text = isBad ? string.Empty : camInfo.gigEMajorVersion + "." + camInfo.gigEMinorVersion;
            textBoxCameraUserDefinedName.Text = camInfo.userDefinedName;
            textBoxCameraXmlUrl1.Text = camInfo.xmlURL1;
            textBoxCameraXmlUrl2.Text = camInfo.xmlURL2;

            // MAC Address

            string macAddress = string.Format("{0}:{1}:{2}:{3}:{4}:{5}",
                                              camInfo.macAddress.ToString().Substring(0, 2),
                                              camInfo.macAddress.ToString().Substring(2, 2),
                                              camInfo.macAddress.ToString().Substring(4, 2),
                                              camInfo.macAddress.ToString().Substring(6, 2),
                                              camInfo.macAddress.ToString().Substring(8, 2),
                                              camInfo.macAddress.ToString().Substring(10, 2));

            // Six two-character slices of the MAC string are joined with colons, so the string
            // needs at least 12 characters. Example: "0123456789AB" becomes "01:23:45:67:89:AB".
            textBoxCameraMacAddress.Text = macAddress;

            // Current IP Configuration

            currentIPAddressControl.IPAddressInByte = camInfo.ipAddress;
            currentSubnetControl.IPAddressInByte = camInfo.subnetMask;
            currentGatewayControl.IPAddressInByte = camInfo.defaultGateway;

            if (!isBad)
            {
                try
                {
                    // Persistent IP Configuration

                    IPAddress persistentIP = IPAddress.Parse(m_camera.ReadGVCPRegister(0x64C).ToString());
                    persistentIPAddressControl.IPAddressInByte = persistentIP;

                    IPAddress persistentSubnet = IPAddress.Parse(m_camera.ReadGVCPRegister(0x65C).ToString());
                    persistentSubnetControl.IPAddressInByte = persistentSubnet;

                    IPAddress persistentGateway = IPAddress.Parse(m_camera.ReadGVCPRegister(0x66C).ToString());
                    persistentGatewayControl.IPAddressInByte = persistentGateway;
                }
                catch (Exception)
                {
                    MessageBox.Show("There was an error reading the persistent IP configuration.",
                                    "Error reading persistent IP configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    persistentGatewayControl.IPAddressInString = IPAddress.None.ToString();
                    persistentIPAddressControl.IPAddressInString = IPAddress.None.ToString(); ;
                    persistentSubnetControl.IPAddressInString = IPAddress.None.ToString(); ;
                }
            }
            else
            {
                persistentGatewayControl.IPAddressInString = IPAddress.None.ToString(); ;
                persistentIPAddressControl.IPAddressInString = IPAddress.None.ToString(); ;
                persistentSubnetControl.IPAddressInString = IPAddress.None.ToString(); ;
            }
            // IP Configuration
            checkBoxIpLLA.Checked = ((ipConfigurationReg & 0x4) == 0) ? false : true;
            checkBoxIpDHCP.Checked = ((ipConfigurationReg & 0x2) == 0) ? false : true;
            checkBoxIpPersistent.Checked = ((ipConfigurationReg & 0x1) == 0) ? false : true;

            checkBoxIpLLA.Enabled = !isBad;
            checkBoxIpDHCP.Enabled = !isBad;
            checkBoxIpPersistent.Enabled = !isBad;

            persistentGatewayControl.Enabled = !isBad;
            persistentIPAddressControl.Enabled = !isBad;
            persistentSubnetControl.Enabled = !isBad;
            buttonSetPersistentIpAddress.Enabled = !isBad;

            // Gray out packet size controls if the camera has an IP conflict.
            buttonDiscoverPacketSize.Enabled = !isBad;

            // Gray out the test button if the camera has an IP conflict.
            buttonTestConnection.Enabled = !isBad;

            // Stored last, for isBad cameras too, so the set-current-IP handler can address the
            // camera by MAC without connecting.
            m_macAddress = camInfo.macAddress;
        }
        #endregion

        #region Button Controls
        /// <summary>
        /// Only a "No" answer cancels. A wait dialog runs on its own thread while the bus manager
        /// forces addresses. A serial that parses from the text box selects the overload that takes
        /// it; otherwise the parameterless overload is used. A fixed five-second pause follows
        /// before the dialog is told to exit and the owner is asked to refresh, whether or not the
        /// call threw an FC2Exception.
        /// </summary>
        private void buttonAutoForceIP_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("This will automatically set the IP configuration for all GigE cameras. Do you wish to continue?",
                                                  "Confirm automatic IP configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result == DialogResult.No)
            {
                return;
            }

            WaitDialog wd = new WaitDialog();
            Thread thread = new Thread(new ThreadStart(wd.ShowModeless));
            thread.Start();

            try
            {
                // Force current IP to camera
                uint serialNumber;
                bool success = uint.TryParse(textBoxCameraSerialNumber.Text, out serialNumber);
                if (success)
                {
                    ManagedBusManager.ForceAllIPAddressesAutomatically(serialNumber);
                }
                else
                {
                    ManagedBusManager.ForceAllIPAddressesAutomatically();
                }
            }
            catch (FC2Exception ex)
            {
                MessageBox.Show(string.Format("There was an error automatically setting the IP configuration to the camera. Error: {0}", ex.Message),
                                "Error automatically setting IP configuration to camera", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            Thread.Sleep(5000);
            wd.Exit = true;

            RefreshRequired(this, new EventArgs());
        }

        /// <summary>
        /// Validates the three current-IP fields, asks for confirmation, then forces the address to
        /// the camera identified by m_macAddress through a bus manager call, with no connection
        /// through m_camera. On failure it returns before raising RefreshRequired.
        /// </summary>
        private void buttonSetIpAddress_Click(object sender, EventArgs e)
        {
            string errorMessage = string.Empty;
            IPConfiguration ipConfig = IPAddressValidator.ValidateIPConfig(currentIPAddressControl.IPAddressInString,
                                                                           currentSubnetControl.IPAddressInString, currentGatewayControl.IPAddressInString, ref errorMessage);
            // The validator signals failure only through a non-empty errorMessage; any text stops
            // the write.
            if (errorMessage.Length != 0)
            {
                MessageBox.Show(errorMessage, "Invalid entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else
            {
                string confirmIpMessage = string.Format("Camera configuration settings" + Environment.NewLine + "IP address: {0}" + Environment.NewLine + "Subnet mask: {1}" + Environment.NewLine +
                                                        "Default gateway: {2}." + Environment.NewLine + "Do you want to proceed?", ipConfig.Address.ToString(),
                                                         ipConfig.NetMask.ToString(), ipConfig.Gateway.ToString());

                DialogResult dialogResult = MessageBox.Show(confirmIpMessage, "Confirm current IP settings for camera", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (dialogResult == DialogResult.No)
                {
                    return;
                }

                try
                {
                    // Force current IP to camera
                    ManagedBusManager busMgr = new ManagedBusManager();
                    ManagedBusManager.ForceIPAddressToCamera(m_macAddress, ipConfig.Address, ipConfig.NetMask, ipConfig.Gateway);
                }
                catch (FC2Exception ex)
                {
                    MessageBox.Show(string.Format("There was an error writing the current IP configuration to the camera. Error: {0}", ex.Message),
                                    "Error writing current IP configuration to camera", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                MessageBox.Show("Camera configuration was set successfully.", "Success writing current IP configuration to camera", MessageBoxButtons.OK, MessageBoxIcon.Information);

                RefreshRequired(this, new EventArgs());
            }
        }

        /// <summary>
        /// Only copies the text; nothing reaches the camera until the persistent set button is
        /// pressed.
        /// </summary>
        private void buttonCopyFromCurrent_Click(object sender, EventArgs e)
        {
            persistentIPAddressControl.IPAddressInString = currentIPAddressControl.IPAddressInString;
            persistentSubnetControl.IPAddressInString = currentSubnetControl.IPAddressInString;
            persistentGatewayControl.IPAddressInString = currentGatewayControl.IPAddressInString;
        }

        /// <summary>
        /// Validates and confirms the persistent fields, connects if needed, writes the three
        /// persistent registers, and always disconnects. It shows success only when no FC2Exception
        /// occurred, and does not raise RefreshRequired.
        /// </summary>
        private void buttonSetPersistentIpAddress_Click(object sender, EventArgs e)
        {
            string errorMessage = string.Empty;
            IPConfiguration ipConfig = IPAddressValidator.ValidateIPConfig(persistentIPAddressControl.IPAddressInString,
                                                                           persistentSubnetControl.IPAddressInString, persistentGatewayControl.IPAddressInString, ref errorMessage);
            if (errorMessage.Length != 0)
            {
                MessageBox.Show(errorMessage, "Invalid entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else
            {
                string confirmIpMessage = string.Format("Camera configuration settings" + Environment.NewLine + "IP address: {0}" + Environment.NewLine + "Subnet mask: {1}" + Environment.NewLine +
                                                        "Default gateway: {2}." + Environment.NewLine + "Do you want to proceed?", ipConfig.Address.ToString(),
                                                         ipConfig.NetMask.ToString(), ipConfig.Gateway.ToString());

                DialogResult dialogResult = MessageBox.Show(confirmIpMessage, "Confirm persistent IP settings for camera", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (dialogResult == DialogResult.No)
                {
                    return;
                }

                bool failed = false;

                try
                {
                    // Write persistent IP to camera
                    Int32 ipInt = IPAddress.HostToNetworkOrder(BitConverter.ToInt32(ipConfig.Address.GetAddressBytes(), 0));
                    Int32 subnetInt = IPAddress.HostToNetworkOrder(BitConverter.ToInt32(ipConfig.NetMask.GetAddressBytes(), 0));
                    Int32 gatewayInt = IPAddress.HostToNetworkOrder(BitConverter.ToInt32(ipConfig.Gateway.GetAddressBytes(), 0));

                    if ((m_camera != null) && (!m_camera.IsConnected()))
                    {
                        m_camera.Connect(m_guid);
                    }

                    m_camera.WriteGVCPRegister(0x64C, (uint)ipInt);
                    m_camera.WriteGVCPRegister(0x65C, (uint)subnetInt);
                    m_camera.WriteGVCPRegister(0x66C, (uint)gatewayInt);
                }
                catch (FC2Exception ex)
                {
                    MessageBox.Show(string.Format("There was an error writing the persistent IP configuration to the camera. Error: {0}", ex.Message),
                                    "Error writing persistent IP configuration to camera", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    failed = true;
                }
                finally
                {
                    if ((m_camera != null) && m_camera.IsConnected())
                    {
                        try
                        {
                            m_camera.Disconnect();
                        }
                        catch (Exception)
                        {
                            // Do nothing
                        }
                    }
                }

                // Checked after the finally block, so the camera is disconnected before returning
                // on failure.
                if (failed)
                {
                    return;
                }

                MessageBox.Show("Camera configuration was set successfully.", "Success writing persistent IP configuration to camera", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion

        #region Checkboxes
        /// <summary>
        /// Turns the box back on whenever it changes, so LLA always ends checked. Setting it to
        /// true while already true raises no further event, so this does not recurse. Nothing is
        /// written to the camera.
        /// </summary>
        private void checkBoxIpLLA_CheckedChanged(object sender, EventArgs e)
        {
            checkBoxIpLLA.Checked = true;
        }

        /// <summary>
        /// Read-modify-write of bit 0x2 in the register at 0x14, leaving the other bits untouched.
        /// The register is written only when the value actually changes.
        /// </summary>
        private void checkBoxIpDHCP_CheckedChanged(object sender, EventArgs e)
        {
            if (m_populatingCameras)
            {
                return;
            }

            try
            {
                // Nothing is done when m_camera is null. The connection is opened only for
                // this change and closed again in the finally block.
                if (m_camera == null)
                {
                    return;
                }
                if ((m_camera != null) && (!m_camera.IsConnected()))
                {
                    m_camera.Connect(m_guid);
                }

                uint ipConfigurationReg = m_camera.ReadGVCPRegister(0x00000014);
                uint temp = ipConfigurationReg;
                if (checkBoxIpDHCP.Checked)
                {
                    ipConfigurationReg = temp | 0x2;
                }
                else
                {
                    ipConfigurationReg = temp & ~0x2u;
                }

                // Example: 0x5 with DHCP checked becomes 0x7 and is written; 0x7 with DHCP checked
                // stays 0x7 and nothing is written.
                if (temp != ipConfigurationReg)
                {
                    m_camera.WriteGVCPRegister(0x00000014, ipConfigurationReg);
                }
            }
            catch (FC2Exception ex)
            {
                MessageBox.Show(string.Format("There was an error writing the IP configuration to the camera. Error: {0}", ex.Message),
                                "Error writing IP configuration to camera", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if ((m_camera != null) && m_camera.IsConnected())
                {
                    try
                    {
                        m_camera.Disconnect();
                    }
                    catch (Exception)
                    {
                        // Do nothing
                    }
                }
            }
        }

        /// <summary>
        /// Same read-modify-write as the DHCP handler, but on bit 0x1. It connects when needed and
        /// always disconnects afterwards.
        /// </summary>
        private void checkBoxIpPersistent_CheckedChanged(object sender, EventArgs e)
        {
            if (m_populatingCameras)
            {
                return;
            }

            try
            {
                if ((m_camera != null) && (!m_camera.IsConnected()))
                {
                    m_camera.Connect(m_guid);
                }

                uint ipConfigurationReg = m_camera.ReadGVCPRegister(0x00000014);
                uint temp = ipConfigurationReg;
                if (checkBoxIpPersistent.Checked)
                {
                    ipConfigurationReg = temp | 0x1;
                }
                else
                {
                    ipConfigurationReg = temp & ~0x1u;
                }

                if (temp != ipConfigurationReg)
                {
                    m_camera.WriteGVCPRegister(0x00000014, ipConfigurationReg);
                }
            }
            catch (FC2Exception ex)
            {
                MessageBox.Show(string.Format("There was an error writing the IP configuration to the camera. Error: {0}", ex.Message),
                                "Error writing IP configuration to camera", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if ((m_camera != null) && m_camera.IsConnected())
                {
                    try
                    {
                        m_camera.Disconnect();
                    }
                    catch (Exception)
                    {
                        // Do nothing
                    }
                }
            }
        }
        #endregion

        #region Packet Size Discovery

        /// <summary>
        /// Connects when needed, reports the size the library discovers, and disconnects in the
        /// finally block. Failures show a message instead of throwing.
        /// </summary>
        private void buttonDiscoverPacketSize_Click(object sender, EventArgs e)
        {
            try
            {
                if ((m_camera != null) && (!m_camera.IsConnected()))
                {
                    m_camera.Connect(m_guid);
                }

                uint packetSize = m_camera.DiscoverGigEPacketSize();

                MessageBox.Show(string.Format("Maximum packet size discovered is {0}", packetSize),
                                "Maximum packet size discovered", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (FC2Exception ex)
            {
                MessageBox.Show(string.Format("There was an error discovering the maximum packet size. Error: {0}", ex.Message),
                                "Error discovering maximum packet size", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if ((m_camera != null) && m_camera.IsConnected())
                {
                    try
                    {
                        m_camera.Disconnect();
                    }
                    catch (Exception)
                    {
                        // Do nothing
                    }
                }
            }
        }

        #endregion

        #region Connection Test

        /// <summary>
        /// The button stays disabled while the modal dialog runs. Afterwards it is re-enabled only
        /// when m_isBad is false, so an isBad control keeps it off.
        /// </summary>
        private void buttonTestConnection_Click(object sender, EventArgs e)
        {
            buttonTestConnection.Enabled = false;
            CameraConnectionTestDialog connectionTest = new CameraConnectionTestDialog();
            connectionTest.Guid = m_guid;
            // m_camera may be null here if SetCamera failed or was given isBad.
            connectionTest.Camera = m_camera;
            connectionTest.ShowDialog();
            if (!m_isBad)
            {
                buttonTestConnection.Enabled = true;
            }
            buttonTestConnection.Focus();
        }
        #endregion
        private void panel1_Leave(object sender, EventArgs e)
        {
            if (!m_initializing)
            {
                if (currentSubnetControl.IPAddressInString == "0.0.0.0")
                {
                    currentSubnetControl.IPAddressInString = "255.255.0.0";
                }
            }
        }

        /// <summary>
        /// Same default for the persistent subnet when focus leaves the persistent IP field.
        /// </summary>
        private void panel4_Leave(object sender, EventArgs e)
        {
            if (!m_initializing)
            {
                if (persistentSubnetControl.IPAddressInString == "0.0.0.0")
                {
                    persistentSubnetControl.IPAddressInString = "255.255.0.0";
                }
            }
        }
    }
}
