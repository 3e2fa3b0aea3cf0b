using System;
using System.Windows.Forms;
using FlyCapture2Managed;

namespace GigEConfigurator
{
    /// <summary>
    /// Panel of the "Firewall and Filter Driver Settings" node: whether the Windows Firewall is on
    /// and whether GigE camera enumeration is enabled. Built anew on every refresh, so it shows
    /// the state at that time.
    /// </summary>
    public class FirewallAndFilterDriver : UserControl
    {
        #region Variables
        private GroupBox groupBoxSettings;
        private Label labelFirewall;
        private Label labelEnumeration;
        #endregion

        public FirewallAndFilterDriver()
        {
            InitializeComponent();
            labelFirewall.Text = "Windows Firewall: " + (FirewallManager.IsFirewallEnabled() ? "Enabled" : "Disabled");
            labelEnumeration.Text = "GigE camera enumeration: " + (EnumerationController.IsEnumerationDisabled(InterfaceType.GigE) ? "Disabled" : "Enabled");
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.groupBoxSettings = new System.Windows.Forms.GroupBox();
            this.labelFirewall = new System.Windows.Forms.Label();
            this.labelEnumeration = new System.Windows.Forms.Label();
            this.groupBoxSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSettings
            // 
            this.groupBoxSettings.Controls.Add(this.labelFirewall);
            this.groupBoxSettings.Controls.Add(this.labelEnumeration);
            this.groupBoxSettings.Location = new System.Drawing.Point(0, 0);
            this.groupBoxSettings.Name = "groupBoxSettings";
            this.groupBoxSettings.Size = new System.Drawing.Size(519, 80);
            this.groupBoxSettings.TabStop = false;
            this.groupBoxSettings.Text = "Firewall and Filter Driver Settings";
            // 
            // labelFirewall
            // 
            this.labelFirewall.AutoSize = true;
            this.labelFirewall.Location = new System.Drawing.Point(9, 24);
            this.labelFirewall.Name = "labelFirewall";
            // 
            // labelEnumeration
            // 
            this.labelEnumeration.AutoSize = true;
            this.labelEnumeration.Location = new System.Drawing.Point(9, 48);
            this.labelEnumeration.Name = "labelEnumeration";
            // 
            // FirewallAndFilterDriver
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxSettings);
            this.Name = "FirewallAndFilterDriver";
            this.Size = new System.Drawing.Size(522, 609);
            this.groupBoxSettings.ResumeLayout(false);
            this.groupBoxSettings.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
