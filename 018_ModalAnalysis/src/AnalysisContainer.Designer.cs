namespace ModalAnalysis
{
    partial class AnalysisContainer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraBars.Docking2010.Views.Tabbed.DockingContainer dockingContainer1 = new DevExpress.XtraBars.Docking2010.Views.Tabbed.DockingContainer();
            this.documentGroup1 = new DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup(this.components);
            this.analysis_VideoDocument = new DevExpress.XtraBars.Docking2010.Views.Tabbed.Document(this.components);
            this.analysis_WaveformDocument = new DevExpress.XtraBars.Docking2010.Views.Tabbed.Document(this.components);
            this.analysis_SpectrumDocument = new DevExpress.XtraBars.Docking2010.Views.Tabbed.Document(this.components);
            this.analysis_FRFDocument = new DevExpress.XtraBars.Docking2010.Views.Tabbed.Document(this.components);
            this.analysis_CoherenceDocument = new DevExpress.XtraBars.Docking2010.Views.Tabbed.Document(this.components);
            this.analysis_PhaseDocument = new DevExpress.XtraBars.Docking2010.Views.Tabbed.Document(this.components);
            this.analysis_CoherenceMapDocument = new DevExpress.XtraBars.Docking2010.Views.Tabbed.Document(this.components);
            this.userControl = new System.Windows.Forms.UserControl();
            this.documentManager1 = new DevExpress.XtraBars.Docking2010.DocumentManager(this.components);
            this.tabbedView1 = new DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView(this.components);
            this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.documentGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_VideoDocument)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_WaveformDocument)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_SpectrumDocument)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_FRFDocument)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_CoherenceDocument)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_PhaseDocument)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_CoherenceMapDocument)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedView1)).BeginInit();
            this.SuspendLayout();
            // 
            // documentGroup1
            // 
            this.documentGroup1.Items.AddRange(new DevExpress.XtraBars.Docking2010.Views.Tabbed.Document[] {
            this.analysis_VideoDocument,
            this.analysis_WaveformDocument,
            this.analysis_SpectrumDocument,
            this.analysis_FRFDocument,
            this.analysis_CoherenceDocument,
            this.analysis_PhaseDocument,
            this.analysis_CoherenceMapDocument});
            // 
            // analysis_VideoDocument
            // 
            this.analysis_VideoDocument.Caption = "Recordings";
            this.analysis_VideoDocument.ControlName = "Analysis_Video";
            this.analysis_VideoDocument.ControlTypeName = "TestApp.Analysis_Video";
            this.analysis_VideoDocument.Properties.AllowClose = DevExpress.Utils.DefaultBoolean.False;
            this.analysis_VideoDocument.Properties.AllowFloat = DevExpress.Utils.DefaultBoolean.False;
            // 
            // analysis_WaveformDocument
            // 
            this.analysis_WaveformDocument.Caption = "Waveform";
            this.analysis_WaveformDocument.ControlName = "Analysis_Waveform";
            this.analysis_WaveformDocument.ControlTypeName = "TestApp.Analysis_Waveform";
            this.analysis_WaveformDocument.Properties.AllowClose = DevExpress.Utils.DefaultBoolean.False;
            this.analysis_WaveformDocument.Properties.AllowFloat = DevExpress.Utils.DefaultBoolean.False;
            // 
            // analysis_SpectrumDocument
            // 
            this.analysis_SpectrumDocument.Caption = "Spectrum";
            this.analysis_SpectrumDocument.ControlName = "Analysis_Spectrum";
            this.analysis_SpectrumDocument.ControlTypeName = "TestApp.Analysis_Spectrum";
            this.analysis_SpectrumDocument.Properties.AllowClose = DevExpress.Utils.DefaultBoolean.False;
            this.analysis_SpectrumDocument.Properties.AllowFloat = DevExpress.Utils.DefaultBoolean.False;
            // 
            // analysis_FRFDocument
            // 
            this.analysis_FRFDocument.Caption = "FRF";
            this.analysis_FRFDocument.ControlName = "Analysis_FRF";
            this.analysis_FRFDocument.ControlTypeName = "TestApp.Analysis_FRF";
            this.analysis_FRFDocument.Properties.AllowClose = DevExpress.Utils.DefaultBoolean.False;
            this.analysis_FRFDocument.Properties.AllowFloat = DevExpress.Utils.DefaultBoolean.False;
            // 
            // analysis_CoherenceDocument
            // 
            this.analysis_CoherenceDocument.Caption = "Coherence";
            this.analysis_CoherenceDocument.ControlName = "Analysis_Coherence";
            this.analysis_CoherenceDocument.ControlTypeName = "TestApp.Analysis_Coherence";
            this.analysis_CoherenceDocument.Properties.AllowClose = DevExpress.Utils.DefaultBoolean.False;
            this.analysis_CoherenceDocument.Properties.AllowFloat = DevExpress.Utils.DefaultBoolean.False;
            // 
            // analysis_PhaseDocument
            // 
            this.analysis_PhaseDocument.Caption = "Phase";
            this.analysis_PhaseDocument.ControlName = "Analysis_Phase";
            this.analysis_PhaseDocument.ControlTypeName = "TestApp.Analysis_Phase";
            this.analysis_PhaseDocument.Properties.AllowClose = DevExpress.Utils.DefaultBoolean.False;
            this.analysis_PhaseDocument.Properties.AllowFloat = DevExpress.Utils.DefaultBoolean.False;
            // 
            // analysis_CoherenceMapDocument
            // 
            this.analysis_CoherenceMapDocument.Caption = "Coherence Map";
            this.analysis_CoherenceMapDocument.ControlName = "Analysis_CoherenceMap";
            this.analysis_CoherenceMapDocument.ControlTypeName = "TestApp.Analysis_CoherenceMap";
            this.analysis_CoherenceMapDocument.Properties.AllowClose = DevExpress.Utils.DefaultBoolean.False;
            this.analysis_CoherenceMapDocument.Properties.AllowFloat = DevExpress.Utils.DefaultBoolean.False;
            // 
            // userControl
            // 
            this.userControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControl.Location = new System.Drawing.Point(0, 0);
            this.userControl.Name = "userControl";
            this.userControl.Size = new System.Drawing.Size(859, 450);
            this.userControl.TabIndex = 1;
            // 
            // documentManager1
            // 
            this.documentManager1.ContainerControl = this.userControl;
            this.documentManager1.View = this.tabbedView1;
            this.documentManager1.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
            this.tabbedView1});
            this.documentManager1.DocumentActivate += new DevExpress.XtraBars.Docking2010.Views.DocumentEventHandler(this.DocumentManager1_DocumentActivate);
            // 
            // tabbedView1
            // 
            this.tabbedView1.DocumentGroups.AddRange(new DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup[] {
            this.documentGroup1});
            this.tabbedView1.DocumentProperties.AllowFloat = false;
            this.tabbedView1.Documents.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseDocument[] {
            this.analysis_CoherenceDocument,
            this.analysis_VideoDocument,
            this.analysis_PhaseDocument,
            this.analysis_FRFDocument,
            this.analysis_SpectrumDocument,
            this.analysis_WaveformDocument,
            this.analysis_CoherenceMapDocument});
            dockingContainer1.Element = this.documentGroup1;
            this.tabbedView1.RootContainer.Nodes.AddRange(new DevExpress.XtraBars.Docking2010.Views.Tabbed.DockingContainer[] {
            dockingContainer1});
            this.tabbedView1.DocumentDeactivated += new DevExpress.XtraBars.Docking2010.Views.DocumentEventHandler(this.tabbedView1_DocumentDeactivated);
            this.tabbedView1.QueryControl += new DevExpress.XtraBars.Docking2010.Views.QueryControlEventHandler(this.tabbedView1_QueryControl);
            this.tabbedView1.ControlShown += new DevExpress.XtraBars.Docking2010.Views.DeferredControlLoadEventHandler(this.tabbedView1_ControlShown);
            // 
            // defaultLookAndFeel1
            // 
            this.defaultLookAndFeel1.LookAndFeel.SkinName = "Office 2019 White";
            // 
            // AnalysisContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.userControl);
            this.Name = "AnalysisContainer";
            this.Size = new System.Drawing.Size(859, 450);
            ((System.ComponentModel.ISupportInitialize)(this.documentGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_VideoDocument)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_WaveformDocument)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_SpectrumDocument)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_FRFDocument)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_CoherenceDocument)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_PhaseDocument)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.analysis_CoherenceMapDocument)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.UserControl userControl;
        private DevExpress.XtraBars.Docking2010.DocumentManager documentManager1;
        private DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tabbedView1;
        private DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup documentGroup1;
        private DevExpress.XtraBars.Docking2010.Views.Tabbed.Document analysis_VideoDocument;
        private DevExpress.XtraBars.Docking2010.Views.Tabbed.Document analysis_WaveformDocument;
        private DevExpress.XtraBars.Docking2010.Views.Tabbed.Document analysis_SpectrumDocument;
        private DevExpress.XtraBars.Docking2010.Views.Tabbed.Document analysis_FRFDocument;
        private DevExpress.XtraBars.Docking2010.Views.Tabbed.Document analysis_CoherenceDocument;
        private DevExpress.XtraBars.Docking2010.Views.Tabbed.Document analysis_PhaseDocument;
        private DevExpress.XtraBars.Docking2010.Views.Tabbed.Document analysis_FrfMapDocument;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
        private DevExpress.XtraBars.Docking2010.Views.Tabbed.Document analysis_CoherenceMapDocument;
    }
}
