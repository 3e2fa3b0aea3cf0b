using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.Utils;

namespace QUAVIREX.Shared.Controls {
    partial class Ribbon {
        private ImageList _images_ribbon;

        private BarButtonItem _itemCut;
        private BarButtonItem _itemDuplicateTrigger_EdgePanTilt;

        private BarButtonItem _itemCopy;
        private BarButtonItem _itemPaste;

        private BarButtonItem _itemDelete;
        private BarButtonItem _itemRename;
        private BarButtonItem _itemAssignToAsset;

        private BarButtonItem _itemAddFile;
        private BarButtonItem _itemAddRecording;

        private BarButtonItem _itemNewFolder;
        private BarButtonItem _itemNewAsset;
        private BarButtonItem _itemNewJob;
        private BarButtonItem _itemNewRecording;
        private BarButtonItem _itemNewMovieProject;
        private BarButtonItem _itemNewMeasLoc;

        private BarButtonItem _itemAnalyze;
        private BarButtonItem _itemOpenMAContext;
        private BarButtonItem _itemPlay;
        private BarButtonItem _itemOpenImage;
        private BarButtonItem _itemOpenPdf;
        private BarButtonItem _itemOpenOther;
        private BarButtonItem _itemOpenProject;
        private BarButtonItem _itemOpenFileLocation;
        private BarButtonItem _itemOpenInHierarchy;

        private BarButtonItem _itemImport;
        private BarButtonItem _itemExport;
        private BarButtonItem _itemFasmotionImport;
        private BarButtonItem _itemFileMove;

        private BarButtonItem _itemAmplify;
        private BarButtonItem _itemCopyFilters;
        private BarButtonItem _itemApplyFilters;

        private BarButtonItem _itemAssignTrigger;
        private BarButtonItem _itemCompactRecording;

        // Illustrated Motion
        private BarButtonItem _itemAddVideoPhoto;
        private BarButtonItem _itemAddText;
        private BarButtonItem _itemAddComposite;
        private BarButtonItem _itemAddLineScan;
        private BarButtonItem _itemTimeZoomIn;
        private BarButtonItem _itemTimeZoomOut;
        private BarButtonItem _itemTimeReset;
        private BarButtonItem _itemEditProperties;
        private BarButtonItem _itemEditComposite;
        private BarButtonItem _itemEditLineScan; 

        // Project
        private BarButtonItem _itemProjectNew;
        private BarButtonItem _itemProjectOpen;
        private BarButtonItem _itemProjectOpenRecent;
        private BarButtonItem _itemProjectSave;
        private BarButtonItem _itemProjectSaveAs;
        private BarButtonItem _itemProjectProperties;

        // Movie
        private BarButtonItem _itemMovieSave;

        // Monitoring
        private BarButtonItem _itemAddMonitoringDevice;
        private BarButtonItem _itemFindMonitoringDevice;
        private BarButtonItem _itemAddVirtualSensor;
        private BarButtonItem _itemAddTrigger_ROI;
        private BarButtonItem _itemAddTrigger_EdgePanTilt;
        private BarButtonItem _itemAddTrigger_Time;
        private BarButtonItem _itemAddTrigger_Sensor;
        private BarButtonItem _itemAddTrigger_Speed;
        private BarButtonItem _itemAddTrigger_ProductionCount;
        private BarButtonItem _itemAddTrigger_Complex;
        private BarButtonItem _itemAddTrigger_VariableDuration;

        private BarButtonItem _itemMonitoring_All_Start;
        private BarButtonItem _itemMonitoring_All_Stop;
        private BarButtonItem _itemMonitoring_Start;
        private BarButtonItem _itemMonitoring_Stop;

        private BarButtonItem _itemMonitoring_CameraConfig;
        private BarButtonItem _itemMonitoring_CameraReview;

        private BarButtonItem _itemTriggerEnable;

        private BarButtonItem _itemExtractTransferStorage;
        private BarButtonItem _itemImportExtractions;

        private BarButtonItem _itemExecuteManualTrigger;
        
        // Device Actions
        private BarButtonItem _itemExecuteReconnectServer;
        private BarButtonItem _itemExecuteRestartServer;
        private BarButtonItem _itemExecuteShutdownServer;

        private BarButtonItem _itemServerProperties;

        private BarButtonItem _itemDisplay_Spectrum;
        private BarButtonItem _itemDisplay_Waveform;
        private BarButtonItem _itemDisplay_ParameterTrend;
        private BarButtonItem _itemDisplay_ParameterStatus;
        private BarButtonItem _itemDisplay_MP4;

        private BarButtonItem _itemExecutePowerDown;

        private BarButtonItem _itemEditAudio;

        private BarButtonItem _itemAddLight;

        private BarButtonItem _itemPrintSetup;
        private BarButtonItem _itemSetReference;
        private BarButtonItem _itemClearReference;
        private BarButtonItem _itemCopyROIs;
        private BarButtonItem _itemPasteROIs;
        private BarButtonItem _itemStabilize;

        // Modal Amplified Project
        private BarButtonItem _itemAddModalProject;
        private BarButtonItem _itemNewModalNode;
        private BarButtonItem _itemNewModalProject;
        private BarButtonItem _itemOpenModalProject;

        // Stand-alone Images
        private BarButtonItem _itemFileToReport;
        private BarButtonItem _itemFindAssociatedReport;

        // Define the ribbon pages:
        // - Home (Explorer, Monitor, Motion Studio)
        // - File (Motion Studio)
        private RibbonPage _ribbonPageHome;
        private RibbonPage _ribbonPageFile; 

        // Define the ribbon groups
        private RibbonPageGroup _group_Clipboard;

        private RibbonPageGroup _group_Organize;

        private RibbonPageGroup _group_New;

        private RibbonPageGroup _group_Open;

        private RibbonPageGroup _group_ImportExport;

        private RibbonPageGroup _group_Reporting;

        private RibbonPageGroup _group_Filters;

        private RibbonPageGroup _group_Other;

        private RibbonPageGroup _group_AddContent;

        private RibbonPageGroup _group_TimeScale;

        private RibbonPageGroup _group_Project;

        private RibbonPageGroup _group_Movie;

        private RibbonPageGroup _group_Edit;

        private RibbonPageGroup _group_Monitor;

        private RibbonPageGroup _group_CameraView;

        private RibbonPageGroup _group_TriggerState;

        private RibbonPageGroup _group_Extraction;

        private RibbonPageGroup _group_ManualTrigger;
 
        //Device Info
        private RibbonPageGroup _group_DeviceActions;

        private RibbonPageGroup _group_ServerProperties;

        private RibbonPageGroup _group_PowerDown;

        private RibbonPageGroup _group_AddAudio;

        private RibbonPageGroup _group_DisplayFilters;

        private List<BarButtonItem> _recentProjectItems;

        private List<BarButtonItem> _textSlideTemplateItems;
        private ActionRequestedDelegate _ard;
        private InfoButtonPressedDelegate _ibpd;
        private SettingsButtonPressedDelegate _sbpd;

        private bool _disableProcessing;

        private static List<string> _newModalProjectItems = new List<string>() {
            "Impact", "Shaker", "Operational",
        };

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.Ribbon.RibbonControl ribbonControl;
        private BarButtonItem barButtonItemInfo;
        private BarButtonItem barButtonItemSettings;
        private PopupMenu recentProjectsPopupMenu;
        private PopupMenu templatePopupMenu;
        private PopupMenu newModalProjectPopupMenu;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing ) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( Ribbon ) );
            this.ribbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.barButtonItemInfo = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemSettings = new DevExpress.XtraBars.BarButtonItem();
            this.recentProjectsPopupMenu = new DevExpress.XtraBars.PopupMenu( this.components );
            this.templatePopupMenu = new DevExpress.XtraBars.PopupMenu( this.components );
            this.newModalProjectPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.recentProjectsPopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.templatePopupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.newModalProjectPopupMenu)).BeginInit();
            this.SuspendLayout();

            this.ribbonControl.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ribbonControl.Dock = System.Windows.Forms.DockStyle.Fill;
            // ribbonControl
            //
            this.ribbonControl.ExpandCollapseItem.Id = 0;
            this.ribbonControl.Items.AddRange( new DevExpress.XtraBars.BarItem[] {
            this.ribbonControl.ExpandCollapseItem,
            this.ribbonControl.SearchEditItem,
            this.barButtonItemInfo,
            this.barButtonItemSettings} );
            this.ribbonControl.Location = new System.Drawing.Point( 0, 0 );
            this.ribbonControl.MaxItemId = 3;
            this.ribbonControl.Name = "ribbonControl";
            this.ribbonControl.OptionsPageCategories.Alignment = DevExpress.XtraBars.Ribbon.RibbonPageCategoryAlignment.Left;
            this.ribbonControl.PageHeaderItemLinks.Add( this.barButtonItemSettings );
            this.ribbonControl.PageHeaderItemLinks.Add( this.barButtonItemInfo );
            this.ribbonControl.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2013;
            this.ribbonControl.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            this.ribbonControl.ShowExpandCollapseButton = DevExpress.Utils.DefaultBoolean.False;
            this.ribbonControl.ShowPageHeadersMode = DevExpress.XtraBars.Ribbon.ShowPageHeadersMode.Hide;
            this.ribbonControl.Size = new System.Drawing.Size( 664, 118 );
            this.ribbonControl.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Hidden;
            // barButtonItemInfo
            //
            this.barButtonItemInfo.Caption = "Info";
            this.barButtonItemInfo.Id = 1;
            this.barButtonItemInfo.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject( "barButtonItemInfo.ImageOptions.Image" )));
            this.barButtonItemInfo.Name = "barButtonItemInfo";
            this.barButtonItemInfo.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler( this.barButtonItemInfo_ItemClick );
            // barButtonItemSettings
            //
            this.barButtonItemSettings.Caption = "Options";
            this.barButtonItemSettings.Id = 2;
            this.barButtonItemSettings.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject( "barButtonItemSettings.ImageOptions.Image" )));
            this.barButtonItemSettings.Name = "barButtonItemSettings";
            this.barButtonItemSettings.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler( this.barButtonItemSettings_ItemClick );
            // recentProjectsPopupMenu
            //
            this.recentProjectsPopupMenu.Name = "recentProjectsPopupMenu";
            this.recentProjectsPopupMenu.Ribbon = this.ribbonControl;
            // templatePopupMenu
            //
            this.templatePopupMenu.Name = "templatePopupMenu";
            this.templatePopupMenu.Ribbon = this.ribbonControl;
            // newModalProjectPopupMenu
            //
            this.newModalProjectPopupMenu.Name = "newModalProjectPopupMenu";
            this.newModalProjectPopupMenu.Ribbon = this.ribbonControl;

            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.ribbonControl );
            this.Font = new System.Drawing.Font( "Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)) );
            this.Name = "Ribbon";
            this.Size = new System.Drawing.Size( 664, 118 );
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.recentProjectsPopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.templatePopupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.newModalProjectPopupMenu)).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();

        }

        #endregion
    }
}
