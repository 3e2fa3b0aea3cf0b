namespace ModalAnalysis
{
    partial class MainModalForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainModalForm));
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.impactToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.shakerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.operationalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fromHierarchyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fromFileSystemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveCurrentProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveCurrentProjectAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recentProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.measurementLocationOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autoGenDerivedMeasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewHelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manageLicenseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewLicenseAgreementToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutModalAnalysisToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.cameraFirmwareStatusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cameraLicenseInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelAction = new System.Windows.Forms.Panel();
            this.buttonPowerDown = new System.Windows.Forms.Button();
            this.mainSplitter = new System.Windows.Forms.Splitter();
            this.buttonAnalyze = new System.Windows.Forms.Button();
            this.buttonStability = new System.Windows.Forms.Button();
            this.buttonAcquire = new System.Windows.Forms.Button();
            this.buttonConfigure = new System.Windows.Forms.Button();
            this.panelContent = new System.Windows.Forms.Panel();
            this.labelFullWindow = new System.Windows.Forms.Label();
            this.menuStrip.SuspendLayout();
            this.panelAction.SuspendLayout();
            this.panelContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.BackColor = System.Drawing.SystemColors.ControlLight;
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(800, 24);
            this.menuStrip.TabIndex = 0;
            this.menuStrip.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newProjectToolStripMenuItem,
            this.openProjectToolStripMenuItem,
            this.saveCurrentProjectToolStripMenuItem,
            this.saveCurrentProjectAsToolStripMenuItem,
            this.recentProjectToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // newProjectToolStripMenuItem
            // 
            this.newProjectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.impactToolStripMenuItem,
            this.shakerToolStripMenuItem,
            this.operationalToolStripMenuItem});
            this.newProjectToolStripMenuItem.Name = "newProjectToolStripMenuItem";
            this.newProjectToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.newProjectToolStripMenuItem.Text = "New Project";
            // 
            // impactToolStripMenuItem
            // 
            this.impactToolStripMenuItem.Name = "impactToolStripMenuItem";
            this.impactToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.impactToolStripMenuItem.Text = "Impact";
            this.impactToolStripMenuItem.Click += new System.EventHandler(this.impactToolStripMenuItem_Click);
            // 
            // shakerToolStripMenuItem
            // 
            this.shakerToolStripMenuItem.Name = "shakerToolStripMenuItem";
            this.shakerToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.shakerToolStripMenuItem.Text = "Shaker";
            this.shakerToolStripMenuItem.Click += new System.EventHandler(this.shakerToolStripMenuItem_Click);
            // 
            // operationalToolStripMenuItem
            // 
            this.operationalToolStripMenuItem.Name = "operationalToolStripMenuItem";
            this.operationalToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.operationalToolStripMenuItem.Text = "Operational";
            this.operationalToolStripMenuItem.Click += new System.EventHandler(this.operationalToolStripMenuItem_Click);
            // 
            // openProjectToolStripMenuItem
            // 
            this.openProjectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fromHierarchyToolStripMenuItem,
            this.fromFileSystemToolStripMenuItem});
            this.openProjectToolStripMenuItem.Name = "openProjectToolStripMenuItem";
            this.openProjectToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.openProjectToolStripMenuItem.Text = "Open Project";
            // 
            // fromHierarchyToolStripMenuItem
            // 
            this.fromHierarchyToolStripMenuItem.Name = "fromHierarchyToolStripMenuItem";
            this.fromHierarchyToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.fromHierarchyToolStripMenuItem.Text = "From Hierarchy";
            this.fromHierarchyToolStripMenuItem.Click += new System.EventHandler(this.openProjectFromHierarchy_Click);
            // 
            // fromFileSystemToolStripMenuItem
            // 
            this.fromFileSystemToolStripMenuItem.Name = "fromFileSystemToolStripMenuItem";
            this.fromFileSystemToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.fromFileSystemToolStripMenuItem.Text = "From File System";
            this.fromFileSystemToolStripMenuItem.Click += new System.EventHandler(this.openProjectFromFileSystem_Click);
            // 
            // saveCurrentProjectToolStripMenuItem
            // 
            this.saveCurrentProjectToolStripMenuItem.Enabled = false;
            this.saveCurrentProjectToolStripMenuItem.Name = "saveCurrentProjectToolStripMenuItem";
            this.saveCurrentProjectToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.saveCurrentProjectToolStripMenuItem.Text = "Save Current Project";
            this.saveCurrentProjectToolStripMenuItem.Click += new System.EventHandler(this.saveCurrentProjectToolStripMenuItem_Click);
            // 
            // saveCurrentProjectAsToolStripMenuItem
            // 
            this.saveCurrentProjectAsToolStripMenuItem.Enabled = false;
            this.saveCurrentProjectAsToolStripMenuItem.Name = "saveCurrentProjectAsToolStripMenuItem";
            this.saveCurrentProjectAsToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.saveCurrentProjectAsToolStripMenuItem.Text = "Rename Current Project";
            this.saveCurrentProjectAsToolStripMenuItem.Click += new System.EventHandler(this.saveCurrentProjectAsToolStripMenuItem_Click);
            // 
            // recentProjectToolStripMenuItem
            // 
            this.recentProjectToolStripMenuItem.Name = "recentProjectToolStripMenuItem";
            this.recentProjectToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.recentProjectToolStripMenuItem.Text = "Recent Projects";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(197, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportToolStripMenuItem,
            this.editSettingsToolStripMenuItem,
            this.measurementLocationOptionsToolStripMenuItem,
            this.autoGenDerivedMeasToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.settingsToolStripMenuItem.Text = "Options";
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Size = new System.Drawing.Size(276, 22);
            this.exportToolStripMenuItem.Text = "Export UFF File";
            this.exportToolStripMenuItem.Click += new System.EventHandler(this.exportToolStripMenuItem_Click);
            // 
            // editSettingsToolStripMenuItem
            // 
            this.editSettingsToolStripMenuItem.Name = "editSettingsToolStripMenuItem";
            this.editSettingsToolStripMenuItem.Size = new System.Drawing.Size(276, 22);
            this.editSettingsToolStripMenuItem.Text = "Unit and Display Preferences";
            this.editSettingsToolStripMenuItem.Click += new System.EventHandler(this.editSettingsToolStripMenuItem_Click);
            // 
            // measurementLocationOptionsToolStripMenuItem
            // 
            this.measurementLocationOptionsToolStripMenuItem.Name = "measurementLocationOptionsToolStripMenuItem";
            this.measurementLocationOptionsToolStripMenuItem.Size = new System.Drawing.Size(276, 22);
            this.measurementLocationOptionsToolStripMenuItem.Text = "Measurement Location Options";
            this.measurementLocationOptionsToolStripMenuItem.Click += new System.EventHandler(this.measurementLocationOptionsToolStripMenuItem_Click);
            // 
            // autoGenDerivedMeasToolStripMenuItem
            // 
            this.autoGenDerivedMeasToolStripMenuItem.Name = "autoGenDerivedMeasToolStripMenuItem";
            this.autoGenDerivedMeasToolStripMenuItem.Size = new System.Drawing.Size(276, 22);
            this.autoGenDerivedMeasToolStripMenuItem.Text = "Auto-Generate Derived Measurements";
            this.autoGenDerivedMeasToolStripMenuItem.Click += new System.EventHandler(this.autoGenDerivedMeasToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewHelpToolStripMenuItem,
            this.manageLicenseToolStripMenuItem,
            this.viewLicenseAgreementToolStripMenuItem,
            this.aboutModalAnalysisToolStripMenuItem,
            this.toolStripSeparator3,
            this.cameraFirmwareStatusToolStripMenuItem,
            this.cameraLicenseInfoToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            this.helpToolStripMenuItem.DropDownOpening += new System.EventHandler(this.helpToolStripMenuItem_DropDownOpening);
            // 
            // viewHelpToolStripMenuItem
            // 
            this.viewHelpToolStripMenuItem.Name = "viewHelpToolStripMenuItem";
            this.viewHelpToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.viewHelpToolStripMenuItem.Text = "View Help";
            this.viewHelpToolStripMenuItem.Click += new System.EventHandler(this.viewHelpToolStripMenuItem_Click);
            // 
            // manageLicenseToolStripMenuItem
            // 
            this.manageLicenseToolStripMenuItem.Name = "manageLicenseToolStripMenuItem";
            this.manageLicenseToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.manageLicenseToolStripMenuItem.Text = "License Information";
            this.manageLicenseToolStripMenuItem.Click += new System.EventHandler(this.manageLicenseToolStripMenuItem_Click);
            // 
            // viewLicenseAgreementToolStripMenuItem
            // 
            this.viewLicenseAgreementToolStripMenuItem.Name = "viewLicenseAgreementToolStripMenuItem";
            this.viewLicenseAgreementToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.viewLicenseAgreementToolStripMenuItem.Text = "View License Agreement";
            this.viewLicenseAgreementToolStripMenuItem.Click += new System.EventHandler(this.viewLicenseAgreementToolStripMenuItem_Click);
            // 
            // aboutModalAnalysisToolStripMenuItem
            // 
            this.aboutModalAnalysisToolStripMenuItem.Name = "aboutModalAnalysisToolStripMenuItem";
            this.aboutModalAnalysisToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.aboutModalAnalysisToolStripMenuItem.Text = "About Modal Amplified";
            this.aboutModalAnalysisToolStripMenuItem.Click += new System.EventHandler(this.aboutModalAnalysisToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(200, 6);
            // 
            // cameraFirmwareStatusToolStripMenuItem
            // 
            this.cameraFirmwareStatusToolStripMenuItem.Name = "cameraFirmwareStatusToolStripMenuItem";
            this.cameraFirmwareStatusToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.cameraFirmwareStatusToolStripMenuItem.Text = "Camera Firmware Status";
            this.cameraFirmwareStatusToolStripMenuItem.Click += new System.EventHandler(this.cameraFirmwareStatusToolStripMenuItem_Click);
            // 
            // cameraLicenseInfoToolStripMenuItem
            // 
            this.cameraLicenseInfoToolStripMenuItem.Name = "cameraLicenseInfoToolStripMenuItem";
            this.cameraLicenseInfoToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.cameraLicenseInfoToolStripMenuItem.Text = "Camera License Info";
            this.cameraLicenseInfoToolStripMenuItem.Click += new System.EventHandler(this.cameraLicenseInfoToolStripMenuItem_Click);
            // 
            // panelAction
            // 
            this.panelAction.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panelAction.Controls.Add(this.buttonPowerDown);
            this.panelAction.Controls.Add(this.mainSplitter);
            this.panelAction.Controls.Add(this.buttonAnalyze);
            this.panelAction.Controls.Add(this.buttonStability);
            this.panelAction.Controls.Add(this.buttonAcquire);
            this.panelAction.Controls.Add(this.buttonConfigure);
            this.panelAction.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelAction.Location = new System.Drawing.Point(0, 24);
            this.panelAction.Name = "panelAction";
            this.panelAction.Size = new System.Drawing.Size(85, 465);
            this.panelAction.TabIndex = 1;
            // 
            // buttonPowerDown
            // 
            this.buttonPowerDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonPowerDown.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonPowerDown.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(214)))), ((int)(((byte)(240)))));
            this.buttonPowerDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonPowerDown.Image = global::ModalAnalysis.Properties.Resources.power_down;
            this.buttonPowerDown.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.buttonPowerDown.Location = new System.Drawing.Point(10, 306);
            this.buttonPowerDown.Name = "buttonPowerDown";
            this.buttonPowerDown.Size = new System.Drawing.Size(65, 71);
            this.buttonPowerDown.TabIndex = 6;
            this.buttonPowerDown.Text = "Camera Power";
            this.buttonPowerDown.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonPowerDown.UseVisualStyleBackColor = true;
            this.buttonPowerDown.Visible = false;
            this.buttonPowerDown.Click += new System.EventHandler(this.buttonPowerDown_Click);
            // 
            // mainSplitter
            // 
            this.mainSplitter.BackColor = System.Drawing.SystemColors.ControlLight;
            this.mainSplitter.Dock = System.Windows.Forms.DockStyle.Right;
            this.mainSplitter.Enabled = false;
            this.mainSplitter.Location = new System.Drawing.Point(82, 0);
            this.mainSplitter.Name = "mainSplitter";
            this.mainSplitter.Size = new System.Drawing.Size(3, 465);
            this.mainSplitter.TabIndex = 5;
            this.mainSplitter.TabStop = false;
            // 
            // buttonAnalyze
            // 
            this.buttonAnalyze.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonAnalyze.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(214)))), ((int)(((byte)(240)))));
            this.buttonAnalyze.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonAnalyze.Image = global::ModalAnalysis.Properties.Resources.action_analysis;
            this.buttonAnalyze.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.buttonAnalyze.Location = new System.Drawing.Point(10, 235);
            this.buttonAnalyze.Name = "buttonAnalyze";
            this.buttonAnalyze.Size = new System.Drawing.Size(65, 65);
            this.buttonAnalyze.TabIndex = 3;
            this.buttonAnalyze.Text = "Analyze";
            this.buttonAnalyze.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonAnalyze.UseVisualStyleBackColor = true;
            this.buttonAnalyze.Click += new System.EventHandler(this.buttonAnalyze_Click);
            // 
            // buttonStability
            // 
            this.buttonStability.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonStability.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(214)))), ((int)(((byte)(240)))));
            this.buttonStability.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonStability.Image = global::ModalAnalysis.Properties.Resources.action_stability;
            this.buttonStability.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.buttonStability.Location = new System.Drawing.Point(10, 160);
            this.buttonStability.Name = "buttonStability";
            this.buttonStability.Size = new System.Drawing.Size(65, 65);
            this.buttonStability.TabIndex = 2;
            this.buttonStability.Text = "Stability";
            this.buttonStability.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonStability.UseVisualStyleBackColor = true;
            this.buttonStability.Click += new System.EventHandler(this.buttonStability_Click);
            // 
            // buttonAcquire
            // 
            this.buttonAcquire.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonAcquire.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(214)))), ((int)(((byte)(240)))));
            this.buttonAcquire.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonAcquire.Image = global::ModalAnalysis.Properties.Resources.action_acquire;
            this.buttonAcquire.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.buttonAcquire.Location = new System.Drawing.Point(10, 85);
            this.buttonAcquire.Name = "buttonAcquire";
            this.buttonAcquire.Size = new System.Drawing.Size(65, 65);
            this.buttonAcquire.TabIndex = 1;
            this.buttonAcquire.Text = "Acquire";
            this.buttonAcquire.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonAcquire.UseVisualStyleBackColor = true;
            this.buttonAcquire.Click += new System.EventHandler(this.buttonAcquire_Click);
            this.buttonAcquire.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonAcquire_MouseUp);
            // 
            // buttonConfigure
            // 
            this.buttonConfigure.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonConfigure.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(214)))), ((int)(((byte)(240)))));
            this.buttonConfigure.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonConfigure.Image = global::ModalAnalysis.Properties.Resources.action_configure;
            this.buttonConfigure.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.buttonConfigure.Location = new System.Drawing.Point(10, 10);
            this.buttonConfigure.Name = "buttonConfigure";
            this.buttonConfigure.Size = new System.Drawing.Size(65, 65);
            this.buttonConfigure.TabIndex = 0;
            this.buttonConfigure.Text = "Configure";
            this.buttonConfigure.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.buttonConfigure.UseVisualStyleBackColor = true;
            this.buttonConfigure.Click += new System.EventHandler(this.buttonConfigure_Click);
            this.buttonConfigure.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonConfigure_MouseUp);
            // 
            // panelContent
            // 
            this.panelContent.Controls.Add(this.labelFullWindow);
            this.panelContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelContent.Location = new System.Drawing.Point(85, 24);
            this.panelContent.Name = "panelContent";
            this.panelContent.Size = new System.Drawing.Size(715, 465);
            this.panelContent.TabIndex = 2;
            // 
            // labelFullWindow
            // 
            this.labelFullWindow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelFullWindow.Font = new System.Drawing.Font("Segoe UI", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelFullWindow.Location = new System.Drawing.Point(0, 0);
            this.labelFullWindow.Name = "labelFullWindow";
            this.labelFullWindow.Size = new System.Drawing.Size(715, 465);
            this.labelFullWindow.TabIndex = 0;
            this.labelFullWindow.Text = "Please create or open a project file";
            this.labelFullWindow.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MainModalForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(800, 489);
            this.Controls.Add(this.panelContent);
            this.Controls.Add(this.panelAction);
            this.Controls.Add(this.menuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip;
            this.MinimumSize = new System.Drawing.Size(500, 400);
            this.Name = "MainModalForm";
            this.Text = "Modal Amplified";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainModalForm_FormClosing);
            this.Load += new System.EventHandler(this.MainModalForm_Load);
            this.Shown += new System.EventHandler(this.MainModalForm_Shown);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.panelAction.ResumeLayout(false);
            this.panelContent.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem impactToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem shakerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem operationalToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recentProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveCurrentProjectToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveCurrentProjectAsToolStripMenuItem;
        private System.Windows.Forms.Panel panelAction;
        private System.Windows.Forms.Button buttonConfigure;
        private System.Windows.Forms.Button buttonAnalyze;
        private System.Windows.Forms.Button buttonStability;
        private System.Windows.Forms.Button buttonAcquire;
        private System.Windows.Forms.Panel panelContent;
        private System.Windows.Forms.Splitter mainSplitter;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem autoGenDerivedMeasToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewHelpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutModalAnalysisToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem manageLicenseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewLicenseAgreementToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
        private System.Windows.Forms.Label labelFullWindow;
        private System.Windows.Forms.Button buttonPowerDown;
        private System.Windows.Forms.ToolStripMenuItem fromHierarchyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fromFileSystemToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem measurementLocationOptionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cameraFirmwareStatusToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cameraLicenseInfoToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    }
}
