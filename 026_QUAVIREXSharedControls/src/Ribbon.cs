using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.Utils;

namespace QUAVIREX.Shared.Controls {
    public partial class Ribbon : UserControl {
        /// <summary>
        /// Creates every Home-page button, the popup entries of the new-modal-project dropdown and
        /// all Home-page groups, but adds only the empty Home page to the ribbon; nothing is linked
        /// into a group until a Populate method runs. The three delegates are only stored.
        /// itemClick and the dropdown handlers check _ard for null and then do nothing, whereas the
        /// Info and Options handlers invoke _ibpd and _sbpd without a check, so those two must be
        /// non-null for their buttons to be clicked.
        /// </summary>
        public Ribbon( ActionRequestedDelegate ard, InfoButtonPressedDelegate ibpd, SettingsButtonPressedDelegate sbpd ) {
            // Must come first: it creates ribbonControl, its bar manager and the three popup
            // menus, which every later statement in this constructor reads.
            InitializeComponent();

            _ard = ard;
            _ibpd = ibpd;
            _sbpd = sbpd;

            DevExpress.Skins.RibbonSkins.GetSkin( DevExpress.LookAndFeel.UserLookAndFeel.Default );

            // This list is the image source for every button: ribbonControl.Images is set to it at
            // the end of the constructor, and each ImageIndex below is a position in it.
            _images_ribbon = new ImageList();
            _images_ribbon.ColorDepth = ColorDepth.Depth24Bit;
            // AddStrip cuts the strip into tiles of this size from left to right, so the strip's
            // height must be 32 and its width a multiple of 32, or AddStrip throws
            // ArgumentException. ImageIndex n is the tile starting at x = 32 * n; for example,
            // index 19 used by the Cut button is the tile at x = 608.
            _images_ribbon.ImageSize = new Size( 32, 32 );
            System.Reflection.Assembly assembly = this.GetType().Assembly;
            // The resource name must match the embedded file exactly; when it does not,
            // GetManifestResourceStream returns null, the Bitmap constructor throws and the whole
            // control fails to construct.
            Bitmap image = new Bitmap( assembly.GetManifestResourceStream( "QUAVIREX.Shared.Controls.Ribbon.images_ribbon.png" ) );
            _images_ribbon.Images.AddStrip( image );

            // Every button follows the same pattern. CreateButton adds it to ribbonControl.Items,
            // GetNewItemId gives it an Id distinct from the items already registered with the
            // manager, and Tag holds the enItemActionType that itemClick casts back and hands to
            // _ard. Buttons are never recreated; the Add*Items methods only link and unlink these
            // same instances, so state such as Enabled and Down carries over between Populate
            // calls.
            _itemCut = ribbonControl.Items.CreateButton( Properties.Resources.ID_Cut );
            _itemCut.ImageIndex = 19;
            _itemCut.RibbonStyle = RibbonItemStyles.Large;
            _itemCut.Id = ribbonControl.Manager.GetNewItemId();
            _itemCut.Tag = enItemActionType.Cut;
            _itemCut.ItemClick += itemClick;

            // Shown in the Other group by AddOtherItems, not in Clipboard, even though it is
            // created next to Cut; it uses tile 0, the same image as Copy.
            _itemDuplicateTrigger_EdgePanTilt = ribbonControl.Items.CreateButton( Properties.Resources.ID_DuplicateTrigger );
            _itemDuplicateTrigger_EdgePanTilt.ImageIndex = 0;
            _itemDuplicateTrigger_EdgePanTilt.RibbonStyle = RibbonItemStyles.Large;
            _itemDuplicateTrigger_EdgePanTilt.Id = ribbonControl.Manager.GetNewItemId();
            _itemDuplicateTrigger_EdgePanTilt.Tag = enItemActionType.DuplicateTrigger_EdgePanTilt;
            _itemDuplicateTrigger_EdgePanTilt.ItemClick += itemClick;
        
            // Copy and Cut stay linked even when their action is absent; AddClipboardItems then
            // only disables them rather than hiding them.
            _itemCopy = ribbonControl.Items.CreateButton( Properties.Resources.ID_Copy );
            _itemCopy.ImageIndex = 0;
            _itemCopy.RibbonStyle = RibbonItemStyles.Large;
            _itemCopy.Id = ribbonControl.Manager.GetNewItemId();
            _itemCopy.Tag = enItemActionType.Copy;
            _itemCopy.ItemClick += itemClick;

            _itemPaste = ribbonControl.Items.CreateButton( Properties.Resources.ID_Paste );
            _itemPaste.ImageIndex = 1;
            _itemPaste.RibbonStyle = RibbonItemStyles.Large;
            _itemPaste.Id = ribbonControl.Manager.GetNewItemId();
            _itemPaste.Tag = enItemActionType.Paste;
            _itemPaste.ItemClick += itemClick;
            // Paste starts disabled, and AddClipboardItems sets it back to disabled on every
            // repopulation; only EnablePaste turns it on, so the host has to call that after each
            // Populate.
            _itemPaste.Enabled = false;

            _itemDelete = ribbonControl.Items.CreateButton( Properties.Resources.ID_Remove );
            _itemDelete.ImageIndex = 2;
            _itemDelete.RibbonStyle = RibbonItemStyles.Large;
            _itemDelete.Id = ribbonControl.Manager.GetNewItemId();
            _itemDelete.Tag = enItemActionType.Delete;
            _itemDelete.ItemClick += itemClick;

            // Rename is the only Organize button besides Delete whose Enabled is copied from its
            // ActionItem; the others keep whatever Enabled value they already have.
            _itemRename = ribbonControl.Items.CreateButton( Properties.Resources.ID_Rename );
            _itemRename.ImageIndex = 3;
            _itemRename.RibbonStyle = RibbonItemStyles.Large;
            _itemRename.Id = ribbonControl.Manager.GetNewItemId();
            _itemRename.Tag = enItemActionType.RenameRequested;
            _itemRename.ItemClick += itemClick;

            // Like AddFile, AddRecording, AddModalProject and Assign Trigger, this button is
            // linked into Organize when its action is listed, but its Enabled is never set from
            // the ActionItem, so it stays enabled as created unless something else changes it.
            _itemAssignToAsset = ribbonControl.Items.CreateButton( Properties.Resources.ID_AssignToAsset_Multi );
            _itemAssignToAsset.ImageIndex = 18;
            _itemAssignToAsset.RibbonStyle = RibbonItemStyles.Large;
            _itemAssignToAsset.Id = ribbonControl.Manager.GetNewItemId();
            _itemAssignToAsset.Tag = enItemActionType.AssignToAsset;
            _itemAssignToAsset.ItemClick += itemClick;

            // AddFile and AddRecording are linked into the Organize group, not the New group.
            _itemAddFile = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddFile );
            _itemAddFile.ImageIndex = 9;
            _itemAddFile.RibbonStyle = RibbonItemStyles.Large;
            _itemAddFile.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddFile.Tag = enItemActionType.AddFile;
            _itemAddFile.ItemClick += itemClick;

            _itemAddRecording = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddRecording_Multi );
            _itemAddRecording.ImageIndex = 20;
            _itemAddRecording.RibbonStyle = RibbonItemStyles.Large;
            _itemAddRecording.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddRecording.Tag = enItemActionType.AddRecording;
            _itemAddRecording.ItemClick += itemClick;

           // UpdateItemsBasedOnKeywords replaces this caption, as it does for NewAsset, NewJob and
           // NewMeasLoc; until that is called the caption comes from the resource string.
           _itemNewFolder = ribbonControl.Items.CreateButton( Properties.Resources.ID_NewFolder_Multi );
            _itemNewFolder.ImageIndex = 4;
            _itemNewFolder.RibbonStyle = RibbonItemStyles.Large;
            _itemNewFolder.Id = ribbonControl.Manager.GetNewItemId();
            _itemNewFolder.Tag = enItemActionType.NewFolder;
            _itemNewFolder.ItemClick += itemClick;

            _itemNewAsset = ribbonControl.Items.CreateButton( Properties.Resources.ID_NewAsset_Multi );
            _itemNewAsset.ImageIndex = 5;
            _itemNewAsset.RibbonStyle = RibbonItemStyles.Large;
            _itemNewAsset.Id = ribbonControl.Manager.GetNewItemId();
            _itemNewAsset.Tag = enItemActionType.NewAsset;
            _itemNewAsset.ItemClick += itemClick;
        
            _itemNewJob = ribbonControl.Items.CreateButton( Properties.Resources.ID_NewJob_Multi );
            _itemNewJob.ImageIndex = 8;
            _itemNewJob.RibbonStyle = RibbonItemStyles.Large;
            _itemNewJob.Id = ribbonControl.Manager.GetNewItemId();
            _itemNewJob.Tag = enItemActionType.NewJob;
            _itemNewJob.ItemClick += itemClick;

            _itemNewMeasLoc = ribbonControl.Items.CreateButton( Properties.Resources.ID_NewMeasLoc_Multi );
            _itemNewMeasLoc.ImageIndex = 63;
            _itemNewMeasLoc.RibbonStyle = RibbonItemStyles.Large;
            _itemNewMeasLoc.Id = ribbonControl.Manager.GetNewItemId();
            _itemNewMeasLoc.Tag = enItemActionType.NewMeasLoc;
            _itemNewMeasLoc.ItemClick += itemClick;

            // NewRecording is the one early New-group button whose Enabled follows its ActionItem.
            _itemNewRecording = ribbonControl.Items.CreateButton( Properties.Resources.ID_NewRecording_Multi );
            _itemNewRecording.ImageIndex = 15;
            _itemNewRecording.RibbonStyle = RibbonItemStyles.Large;
            _itemNewRecording.Id = ribbonControl.Manager.GetNewItemId();
            _itemNewRecording.Tag = enItemActionType.NewRecording;
            _itemNewRecording.ItemClick += itemClick;

             // Tagged ProjectNew, the same action as _itemProjectNew created in AddProjectPage, so
             // both report an identical request. AddNewItems links this one on the Home page, and
             // AddProjectItems links the other on the File page.
             _itemNewMovieProject = ribbonControl.Items.CreateButton( Properties.Resources.ID_NewMovieProject );
            _itemNewMovieProject.ImageIndex = 30;
            _itemNewMovieProject.RibbonStyle = RibbonItemStyles.Large;
            _itemNewMovieProject.Id = ribbonControl.Manager.GetNewItemId();
            _itemNewMovieProject.Tag = enItemActionType.ProjectNew;
            _itemNewMovieProject.ItemClick += itemClick;

            _itemAnalyze = ribbonControl.Items.CreateButton( Properties.Resources.ID_Analayze );
            _itemAnalyze.ImageIndex = 16;
            _itemAnalyze.RibbonStyle = RibbonItemStyles.Large;
            _itemAnalyze.Id = ribbonControl.Manager.GetNewItemId();
            _itemAnalyze.Tag = enItemActionType.Analyze;
            _itemAnalyze.ItemClick += itemClick;

            // Shares the Analyze caption and tile 16 with _itemAnalyze; only the Tag differs, so
            // the host tells the two apart by the action type it receives.
            _itemOpenMAContext = ribbonControl.Items.CreateButton( Properties.Resources.ID_Analayze );
            _itemOpenMAContext.ImageIndex = 16;
            _itemOpenMAContext.RibbonStyle = RibbonItemStyles.Large;
            _itemOpenMAContext.Id = ribbonControl.Manager.GetNewItemId();
            _itemOpenMAContext.Tag = enItemActionType.OpenNavigationContextRequest;
            _itemOpenMAContext.ItemClick += itemClick;

            _itemPlay = ribbonControl.Items.CreateButton( Properties.Resources.ID_PlayFile );
            _itemPlay.ImageIndex = 10;
            _itemPlay.RibbonStyle = RibbonItemStyles.Large;
            _itemPlay.Id = ribbonControl.Manager.GetNewItemId();
            _itemPlay.Tag = enItemActionType.Play;
            _itemPlay.ItemClick += itemClick;

            // Four buttons share the Open caption; the image tile and the Tag distinguish opening
            // an image, a PDF, other files and a project, and AddOpenItems links only those whose
            // actions are listed.
            _itemOpenImage = ribbonControl.Items.CreateButton( Properties.Resources.ID_Open );
            _itemOpenImage.ImageIndex = 12;
            _itemOpenImage.RibbonStyle = RibbonItemStyles.Large;
            _itemOpenImage.Id = ribbonControl.Manager.GetNewItemId();
            _itemOpenImage.Tag = enItemActionType.OpenImage;
            _itemOpenImage.ItemClick += itemClick;

            _itemOpenPdf = ribbonControl.Items.CreateButton( Properties.Resources.ID_Open );
            _itemOpenPdf.ImageIndex = 11;
            _itemOpenPdf.RibbonStyle = RibbonItemStyles.Large;
            _itemOpenPdf.Id = ribbonControl.Manager.GetNewItemId();
            _itemOpenPdf.Tag = enItemActionType.OpenPdf;
            _itemOpenPdf.ItemClick += itemClick;

            _itemOpenOther = ribbonControl.Items.CreateButton( Properties.Resources.ID_Open );
            _itemOpenOther.ImageIndex = 13;
            _itemOpenOther.RibbonStyle = RibbonItemStyles.Large;
            _itemOpenOther.Id = ribbonControl.Manager.GetNewItemId();
            _itemOpenOther.Tag = enItemActionType.OpenOther;
            _itemOpenOther.ItemClick += itemClick;

            _itemOpenProject = ribbonControl.Items.CreateButton( Properties.Resources.ID_Open );
            _itemOpenProject.ImageIndex = 35;
            _itemOpenProject.RibbonStyle = RibbonItemStyles.Large;
            _itemOpenProject.Id = ribbonControl.Manager.GetNewItemId();
            _itemOpenProject.Tag = enItemActionType.OpenMovieProject;
            _itemOpenProject.ItemClick += itemClick;
            
            // OpenFileLocation and OpenInHierarchy both take Enabled from their ActionItems in
            // AddOpenItems.
            _itemOpenFileLocation = ribbonControl.Items.CreateButton( Properties.Resources.ID_OpenFileLocation );
            _itemOpenFileLocation.ImageIndex = 42;
            _itemOpenFileLocation.RibbonStyle = RibbonItemStyles.Large;
            _itemOpenFileLocation.Id = ribbonControl.Manager.GetNewItemId();
            _itemOpenFileLocation.Tag = enItemActionType.OpenFileLocation;
            _itemOpenFileLocation.ItemClick += itemClick;

            _itemOpenInHierarchy = ribbonControl.Items.CreateButton( Properties.Resources.ID_Open_In_Hierarchy_Ribbon );
            _itemOpenInHierarchy.ImageIndex = 58;
            _itemOpenInHierarchy.RibbonStyle = RibbonItemStyles.Large;
            _itemOpenInHierarchy.Id = ribbonControl.Manager.GetNewItemId();
            _itemOpenInHierarchy.Tag = enItemActionType.OpenInHierarchy;
            _itemOpenInHierarchy.ItemClick += itemClick;
            // ButtonStyle Default makes this an ordinary push button; unlike the Check buttons
            // further on, itemClick reports enActionState.None for it.
            _itemOpenInHierarchy.ButtonStyle = BarButtonStyle.Default;

            // Import, Export and the import button after them are linked by AddImportExportItems
            // without copying ActionItem.Enabled.
            _itemImport = ribbonControl.Items.CreateButton( Properties.Resources.ID_Import );
            _itemImport.ImageIndex = 22;
            _itemImport.RibbonStyle = RibbonItemStyles.Large;
            _itemImport.Id = ribbonControl.Manager.GetNewItemId();
            _itemImport.Tag = enItemActionType.Import;
            _itemImport.ItemClick += itemClick;

            _itemExport = ribbonControl.Items.CreateButton( Properties.Resources.ID_Export );
            _itemExport.ImageIndex = 21;
            _itemExport.RibbonStyle = RibbonItemStyles.Large;
            _itemExport.Id = ribbonControl.Manager.GetNewItemId();
            _itemExport.Tag = enItemActionType.Export;
            _itemExport.ItemClick += itemClick;

            _itemFasmotionImport = ribbonControl.Items.CreateButton( Properties.Resources.ID_Fasmotion_Import_Ribbon );
            _itemFasmotionImport.ImageIndex = 82;
            _itemFasmotionImport.RibbonStyle = RibbonItemStyles.Large;
            _itemFasmotionImport.Id = ribbonControl.Manager.GetNewItemId();
            _itemFasmotionImport.Tag = enItemActionType.FasmotionImport;
            _itemFasmotionImport.ItemClick += itemClick;

            // FileMove is the one Import/Export button whose Enabled follows its ActionItem.
            _itemFileMove = ribbonControl.Items.CreateButton( Properties.Resources.ID_FileMove );
            _itemFileMove.ImageIndex = 23;
            _itemFileMove.RibbonStyle = RibbonItemStyles.Large;
            _itemFileMove.Id = ribbonControl.Manager.GetNewItemId();
            _itemFileMove.Tag = enItemActionType.FileMove;
            _itemFileMove.ItemClick += itemClick;

            // Amplify lives in the untitled Other group, which AddOtherItems fills for the
            // Explorer and Motion Monitor layouts.
            _itemAmplify = ribbonControl.Items.CreateButton( Properties.Resources.ID_AmplifyRecording_Multi );
            _itemAmplify.ImageIndex = 52;
            _itemAmplify.RibbonStyle = RibbonItemStyles.Large;
            _itemAmplify.Id = ribbonControl.Manager.GetNewItemId();
            _itemAmplify.Tag = enItemActionType.AmplifyRecording;
            _itemAmplify.ItemClick += itemClick;

            // CopyFilters and ApplyFilters make up the Filters group, which only PopulateExplorer
            // adds.
            _itemCopyFilters = ribbonControl.Items.CreateButton( Properties.Resources.ID_CopyFilters );
            _itemCopyFilters.ImageIndex = 24;
            _itemCopyFilters.RibbonStyle = RibbonItemStyles.Large;
            _itemCopyFilters.Id = ribbonControl.Manager.GetNewItemId();
            _itemCopyFilters.Tag = enItemActionType.CopyFilters;
            _itemCopyFilters.ItemClick += itemClick;

            // AddFilterItems sets ApplyFilters' Enabled from its ActionItem; EnableFilterPaste can
            // change it afterwards, until the next repopulation overwrites it again.
            _itemApplyFilters = ribbonControl.Items.CreateButton( Properties.Resources.ID_ApplyFilters );
            _itemApplyFilters.ImageIndex = 25;
            _itemApplyFilters.RibbonStyle = RibbonItemStyles.Large;
            _itemApplyFilters.Id = ribbonControl.Manager.GetNewItemId();
            _itemApplyFilters.Tag = enItemActionType.ApplyFilters;
            _itemApplyFilters.ItemClick += itemClick;

            // The caption is a literal rather than a Properties.Resources entry, so it does not
            // follow the resource culture; the same holds for the other literal captions in this
            // constructor.
            _itemAssignTrigger = ribbonControl.Items.CreateButton( "Assign Trigger" );
            _itemAssignTrigger.ImageIndex = 53;
            _itemAssignTrigger.RibbonStyle = RibbonItemStyles.Large;
            _itemAssignTrigger.Id = ribbonControl.Manager.GetNewItemId();
            _itemAssignTrigger.Tag = enItemActionType.AssociateTriggerRequest;
            _itemAssignTrigger.ItemClick += itemClick;

            _itemCompactRecording = ribbonControl.Items.CreateButton( Properties.Resources.ID_Compact_Recording_Ribbon );
            _itemCompactRecording.ImageIndex = 66;
            _itemCompactRecording.RibbonStyle = RibbonItemStyles.Large;
            _itemCompactRecording.Id = ribbonControl.Manager.GetNewItemId();
            _itemCompactRecording.Tag = enItemActionType.CompactRecording;
            _itemCompactRecording.ItemClick += itemClick;
            _itemCompactRecording.ButtonStyle = BarButtonStyle.Default;

            // The monitoring-device and trigger buttons from here on are linked into the New group
            // by AddNewItems, in the order AddNewItems checks them rather than this creation
            // order.
            _itemAddMonitoringDevice = ribbonControl.Items.CreateButton( Properties.Resources.ID_NewMonitoringDevice_Multi );
            _itemAddMonitoringDevice.ImageIndex = 43;
            _itemAddMonitoringDevice.RibbonStyle = RibbonItemStyles.Large;
            _itemAddMonitoringDevice.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddMonitoringDevice.Tag = enItemActionType.AddMonitoringDevice;
            _itemAddMonitoringDevice.ItemClick += itemClick;

            _itemFindMonitoringDevice = ribbonControl.Items.CreateButton( Properties.Resources.ID_FindDevice_Multi );
            _itemFindMonitoringDevice.ImageIndex = 51;
            _itemFindMonitoringDevice.RibbonStyle = RibbonItemStyles.Large;
            _itemFindMonitoringDevice.Id = ribbonControl.Manager.GetNewItemId();
            _itemFindMonitoringDevice.Tag = enItemActionType.FindMonitoringDevice;
            _itemFindMonitoringDevice.ItemClick += itemClick;

            // Virtual sensors and lights both go into the New group alongside the device and
            // trigger buttons.
            _itemAddVirtualSensor = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddVirtualSensor );
            _itemAddVirtualSensor.ImageIndex = 65;
            _itemAddVirtualSensor.RibbonStyle = RibbonItemStyles.Large;
            _itemAddVirtualSensor.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddVirtualSensor.Tag = enItemActionType.AddVirtualSensor;
            _itemAddVirtualSensor.ItemClick += itemClick;

            // Each Add Trigger button has its Enabled copied from its ActionItem in AddNewItems,
            // so a trigger type that is listed but disabled shows greyed out rather than
            // disappearing.
            _itemAddTrigger_ROI = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddROITrigger_Multi );
            _itemAddTrigger_ROI.ImageIndex = 44;
            _itemAddTrigger_ROI.RibbonStyle = RibbonItemStyles.Large;
            _itemAddTrigger_ROI.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddTrigger_ROI.Tag = enItemActionType.AddTrigger_ROI;
            _itemAddTrigger_ROI.ItemClick += itemClick;

            _itemAddTrigger_EdgePanTilt = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddEdgePanTiltTrigger_Multi );
            _itemAddTrigger_EdgePanTilt.ImageIndex = 87;
            _itemAddTrigger_EdgePanTilt.RibbonStyle = RibbonItemStyles.Large;
            _itemAddTrigger_EdgePanTilt.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddTrigger_EdgePanTilt.Tag = enItemActionType.AddTrigger_EdgePanTilt;
            _itemAddTrigger_EdgePanTilt.ItemClick += itemClick;

            _itemAddTrigger_Time = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddTimerTrigger_Multi );
            _itemAddTrigger_Time.ImageIndex = 45;
            _itemAddTrigger_Time.RibbonStyle = RibbonItemStyles.Large;
            _itemAddTrigger_Time.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddTrigger_Time.Tag = enItemActionType.AddTrigger_Timer;
            _itemAddTrigger_Time.ItemClick += itemClick;

            _itemAddTrigger_Sensor = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddSensorTrigger_Multi );
            _itemAddTrigger_Sensor.ImageIndex = 46;
            _itemAddTrigger_Sensor.RibbonStyle = RibbonItemStyles.Large;
            _itemAddTrigger_Sensor.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddTrigger_Sensor.Tag = enItemActionType.AddTrigger_Sensor;
            _itemAddTrigger_Sensor.ItemClick += itemClick;

            _itemAddTrigger_Speed = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddSpeedTrigger_Multi );
            _itemAddTrigger_Speed.ImageIndex = 57;
            _itemAddTrigger_Speed.RibbonStyle = RibbonItemStyles.Large;
            _itemAddTrigger_Speed.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddTrigger_Speed.Tag = enItemActionType.AddTrigger_Speed;
            _itemAddTrigger_Speed.ItemClick += itemClick;

            _itemAddTrigger_ProductionCount = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddProductionCountTrigger_Multi );
            _itemAddTrigger_ProductionCount.ImageIndex = 99;
            _itemAddTrigger_ProductionCount.RibbonStyle = RibbonItemStyles.Large;
            _itemAddTrigger_ProductionCount.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddTrigger_ProductionCount.Tag = enItemActionType.AddTrigger_ProductionCount;
            _itemAddTrigger_ProductionCount.ItemClick += itemClick;

            _itemAddTrigger_Complex = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddComplexTrigger_Multi );
            _itemAddTrigger_Complex.ImageIndex = 62;
            _itemAddTrigger_Complex.RibbonStyle = RibbonItemStyles.Large;
            _itemAddTrigger_Complex.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddTrigger_Complex.Tag = enItemActionType.AddTrigger_Complex;
            _itemAddTrigger_Complex.ItemClick += itemClick;

            _itemAddTrigger_VariableDuration = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddVariableDurationTrigger_Multi );
            _itemAddTrigger_VariableDuration.ImageIndex = 100;
            _itemAddTrigger_VariableDuration.RibbonStyle = RibbonItemStyles.Large;
            _itemAddTrigger_VariableDuration.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddTrigger_VariableDuration.Tag = enItemActionType.AddTrigger_VariableDuration;
            _itemAddTrigger_VariableDuration.ItemClick += itemClick;

            // Monitoring_All_Start and Monitoring_Start share a caption resource and tile 47, and
            // the two stop buttons share tile 48; the host tells them apart only by the Tag.
            _itemMonitoring_All_Start = ribbonControl.Items.CreateButton( Properties.Resources.ID_Monitoring_Start_Multi );
            _itemMonitoring_All_Start.ImageIndex = 47;
            _itemMonitoring_All_Start.RibbonStyle = RibbonItemStyles.Large;
            _itemMonitoring_All_Start.Id = ribbonControl.Manager.GetNewItemId();
            _itemMonitoring_All_Start.Tag = enItemActionType.Monitoring_All_Start;
            _itemMonitoring_All_Start.ItemClick += itemClick;

            _itemMonitoring_All_Stop = ribbonControl.Items.CreateButton( Properties.Resources.ID_Monitoring_Stop_All_Multi );
            _itemMonitoring_All_Stop.ImageIndex = 48;
            _itemMonitoring_All_Stop.RibbonStyle = RibbonItemStyles.Large;
            _itemMonitoring_All_Stop.Id = ribbonControl.Manager.GetNewItemId();
            _itemMonitoring_All_Stop.Tag = enItemActionType.Monitoring_All_Stop;
            _itemMonitoring_All_Stop.ItemClick += itemClick;

            _itemMonitoring_Start = ribbonControl.Items.CreateButton( Properties.Resources.ID_Monitoring_Start_Multi );
            _itemMonitoring_Start.ImageIndex = 47;
            _itemMonitoring_Start.RibbonStyle = RibbonItemStyles.Large;
            _itemMonitoring_Start.Id = ribbonControl.Manager.GetNewItemId();
            _itemMonitoring_Start.Tag = enItemActionType.Monitoring_Start;
            _itemMonitoring_Start.ItemClick += itemClick;

            _itemMonitoring_Stop = ribbonControl.Items.CreateButton( Properties.Resources.ID_Monitoring_Stop_Multi );
            _itemMonitoring_Stop.ImageIndex = 48;
            _itemMonitoring_Stop.RibbonStyle = RibbonItemStyles.Large;
            _itemMonitoring_Stop.Id = ribbonControl.Manager.GetNewItemId();
            _itemMonitoring_Stop.Tag = enItemActionType.Monitoring_Stop;
            _itemMonitoring_Stop.ItemClick += itemClick;

            // Configure and Review are Check buttons wired to cameraViewItemClick instead of
            // itemClick; that handler keeps them mutually exclusive before forwarding the click,
            // and SetCameraView sets their Down state from code.
            _itemMonitoring_CameraConfig = ribbonControl.Items.CreateButton( Properties.Resources.ID_Configure );
            _itemMonitoring_CameraConfig.ImageIndex = 49;
            _itemMonitoring_CameraConfig.RibbonStyle = RibbonItemStyles.Large;
            _itemMonitoring_CameraConfig.Id = ribbonControl.Manager.GetNewItemId();
            _itemMonitoring_CameraConfig.Tag = enItemActionType.Camera_Configure;
            _itemMonitoring_CameraConfig.ItemClick += cameraViewItemClick;
            _itemMonitoring_CameraConfig.ButtonStyle = BarButtonStyle.Check;

            _itemMonitoring_CameraReview = ribbonControl.Items.CreateButton( Properties.Resources.ID_Review );
            _itemMonitoring_CameraReview.ImageIndex = 50;
            _itemMonitoring_CameraReview.RibbonStyle = RibbonItemStyles.Large;
            _itemMonitoring_CameraReview.Id = ribbonControl.Manager.GetNewItemId();
            _itemMonitoring_CameraReview.Tag = enItemActionType.Camera_Review;
            _itemMonitoring_CameraReview.ItemClick += cameraViewItemClick;
            _itemMonitoring_CameraReview.ButtonStyle = BarButtonStyle.Check;

            // A Check button wired to triggerEnableClick; SetTriggerState sets its Down state from
            // code, and EnableSetTrigger or AddTriggerItems set its Enabled.
            _itemTriggerEnable = ribbonControl.Items.CreateButton( Properties.Resources.ID_Trigger_State );
            _itemTriggerEnable.ImageIndex = 54;
            _itemTriggerEnable.RibbonStyle = RibbonItemStyles.Large;
            _itemTriggerEnable.Id = ribbonControl.Manager.GetNewItemId();
            _itemTriggerEnable.Tag = enItemActionType.Trigger_Enable;
            _itemTriggerEnable.ItemClick += triggerEnableClick;
            _itemTriggerEnable.ButtonStyle = BarButtonStyle.Check;

            // AddExtractionItems links the two extraction buttons without copying Enabled from the
            // ActionItem.
            _itemExtractTransferStorage = ribbonControl.Items.CreateButton( Properties.Resources.ID_Extraction_Transfer_Storage_Ribbon );
            _itemExtractTransferStorage.ImageIndex = 55;
            _itemExtractTransferStorage.RibbonStyle = RibbonItemStyles.Large;
            _itemExtractTransferStorage.Id = ribbonControl.Manager.GetNewItemId();
            _itemExtractTransferStorage.Tag = enItemActionType.ExtractionTransferStorage;
            _itemExtractTransferStorage.ItemClick += itemClick;
            _itemExtractTransferStorage.ButtonStyle = BarButtonStyle.Default;

            _itemImportExtractions = ribbonControl.Items.CreateButton( Properties.Resources.ID_Import_Extractions_Ribbon );
            // Reuses tile 22, the image of the Import button.
            _itemImportExtractions.ImageIndex = 22;
            _itemImportExtractions.RibbonStyle = RibbonItemStyles.Large;
            _itemImportExtractions.Id = ribbonControl.Manager.GetNewItemId();
            _itemImportExtractions.Tag = enItemActionType.ImportExtractions;
            _itemImportExtractions.ItemClick += itemClick;
            _itemImportExtractions.ButtonStyle = BarButtonStyle.Default;

            // The manual trigger gets its own untitled group, separate from the extraction group.
            _itemExecuteManualTrigger = ribbonControl.Items.CreateButton( Properties.Resources.ID_Manual_Trigger_Ribbon );
            _itemExecuteManualTrigger.ImageIndex = 56;
            _itemExecuteManualTrigger.RibbonStyle = RibbonItemStyles.Large;
            _itemExecuteManualTrigger.Id = ribbonControl.Manager.GetNewItemId();
            _itemExecuteManualTrigger.Tag = enItemActionType.ManualTrigger;
            _itemExecuteManualTrigger.ItemClick += itemClick;
            _itemExecuteManualTrigger.ButtonStyle = BarButtonStyle.Default;

            // Reconnect, Restart and Shutdown all go into the untitled device-actions group built
            // by AddReconnectItems, each with Enabled copied from its ActionItem.
            _itemExecuteReconnectServer = ribbonControl.Items.CreateButton( Properties.Resources.ID_Reconnect_Server_Ribbon );
            _itemExecuteReconnectServer.ImageIndex = 59;
            _itemExecuteReconnectServer.RibbonStyle = RibbonItemStyles.Large;
            _itemExecuteReconnectServer.Id = ribbonControl.Manager.GetNewItemId();
            _itemExecuteReconnectServer.Tag = enItemActionType.Reconnect_Server;
            _itemExecuteReconnectServer.ItemClick += itemClick;
            _itemExecuteReconnectServer.ButtonStyle = BarButtonStyle.Default;

            _itemExecuteRestartServer = ribbonControl.Items.CreateButton( Properties.Resources.ID_RestartServer_Ribbon );
            _itemExecuteRestartServer.ImageIndex = 94;
            _itemExecuteRestartServer.RibbonStyle = RibbonItemStyles.Large;
            _itemExecuteRestartServer.Id = ribbonControl.Manager.GetNewItemId();
            _itemExecuteRestartServer.Tag = enItemActionType.DeviceRestart;
            _itemExecuteRestartServer.ItemClick += itemClick;
            _itemExecuteRestartServer.ButtonStyle = BarButtonStyle.Default;

            _itemExecuteShutdownServer = ribbonControl.Items.CreateButton( Properties.Resources.ID_ShutdownServer_Ribbon );
            _itemExecuteShutdownServer.ImageIndex = 60;
            _itemExecuteShutdownServer.RibbonStyle = RibbonItemStyles.Large;
            _itemExecuteShutdownServer.Id = ribbonControl.Manager.GetNewItemId();
            _itemExecuteShutdownServer.Tag = enItemActionType.DeviceShutDown;
            _itemExecuteShutdownServer.ItemClick += itemClick;
            _itemExecuteShutdownServer.ButtonStyle = BarButtonStyle.Default;

            // Server properties gets its own untitled group in the monitor layout.
            _itemServerProperties = ribbonControl.Items.CreateButton( Properties.Resources.ID_Server_Properties_Ribbon );
            _itemServerProperties.ImageIndex = 88;
            _itemServerProperties.RibbonStyle = RibbonItemStyles.Large;
            _itemServerProperties.Id = ribbonControl.Manager.GetNewItemId();
            _itemServerProperties.Tag = enItemActionType.ServerProperties;
            _itemServerProperties.ItemClick += itemClick;
            _itemServerProperties.ButtonStyle = BarButtonStyle.Default;

            // The five display buttons are Check buttons routed through the plain itemClick, so
            // each click sends its own action with enActionState.True or False taken from Down;
            // nothing here makes them exclusive. Four start pressed and MP4 starts released.
            // Because repopulation only touches Enabled, whatever Down state the user leaves
            // persists across Populate calls.
            _itemDisplay_Spectrum = ribbonControl.Items.CreateButton( "Spectrum" );
            _itemDisplay_Spectrum.ImageIndex = 90;
            _itemDisplay_Spectrum.RibbonStyle = RibbonItemStyles.Large;
            _itemDisplay_Spectrum.Id = ribbonControl.Manager.GetNewItemId();
            _itemDisplay_Spectrum.Tag = enItemActionType.DisplaySpectrum;
            _itemDisplay_Spectrum.ItemClick += itemClick;
            _itemDisplay_Spectrum.ButtonStyle = BarButtonStyle.Check;
            _itemDisplay_Spectrum.Down = true;

            _itemDisplay_Waveform = ribbonControl.Items.CreateButton( "Waveform" );
            _itemDisplay_Waveform.ImageIndex = 89;
            _itemDisplay_Waveform.RibbonStyle = RibbonItemStyles.Large;
            _itemDisplay_Waveform.Id = ribbonControl.Manager.GetNewItemId();
            _itemDisplay_Waveform.Tag = enItemActionType.DisplayWaveform;
            _itemDisplay_Waveform.ItemClick += itemClick;
            _itemDisplay_Waveform.ButtonStyle = BarButtonStyle.Check;
            _itemDisplay_Waveform.Down = true;

            _itemDisplay_ParameterTrend = ribbonControl.Items.CreateButton( "Trend" );
            _itemDisplay_ParameterTrend.ImageIndex = 91;
            _itemDisplay_ParameterTrend.RibbonStyle = RibbonItemStyles.Large;
            _itemDisplay_ParameterTrend.Id = ribbonControl.Manager.GetNewItemId();
            _itemDisplay_ParameterTrend.Tag = enItemActionType.DisplayParamTrend;
            _itemDisplay_ParameterTrend.ItemClick += itemClick;
            _itemDisplay_ParameterTrend.ButtonStyle = BarButtonStyle.Check;
            _itemDisplay_ParameterTrend.Down = true;

            _itemDisplay_ParameterStatus = ribbonControl.Items.CreateButton( "Parameter Status" );
            _itemDisplay_ParameterStatus.ImageIndex = 92;
            _itemDisplay_ParameterStatus.RibbonStyle = RibbonItemStyles.Large;
            _itemDisplay_ParameterStatus.Id = ribbonControl.Manager.GetNewItemId();
            _itemDisplay_ParameterStatus.Tag = enItemActionType.DisplayParamStatus;
            _itemDisplay_ParameterStatus.ItemClick += itemClick;
            _itemDisplay_ParameterStatus.ButtonStyle = BarButtonStyle.Check;
            _itemDisplay_ParameterStatus.Down = true;

            _itemDisplay_MP4 = ribbonControl.Items.CreateButton( "MP4" );
            _itemDisplay_MP4.ImageIndex = 93;
            _itemDisplay_MP4.RibbonStyle = RibbonItemStyles.Large;
            _itemDisplay_MP4.Id = ribbonControl.Manager.GetNewItemId();
            _itemDisplay_MP4.Tag = enItemActionType.DisplayMP4;
            _itemDisplay_MP4.ItemClick += itemClick;
            _itemDisplay_MP4.ButtonStyle = BarButtonStyle.Check;
            // MP4 is the only display button created released.
            _itemDisplay_MP4.Down = false;

            // Power Down uses tile 60, the same image as the shutdown button, and
            // AddPowerDownItems places it alone in its own untitled group.
            _itemExecutePowerDown = ribbonControl.Items.CreateButton( Properties.Resources.ID_PowerDown );
            _itemExecutePowerDown.ImageIndex = 60;
            _itemExecutePowerDown.RibbonStyle = RibbonItemStyles.Large;
            _itemExecutePowerDown.Id = ribbonControl.Manager.GetNewItemId();
            _itemExecutePowerDown.Tag = enItemActionType.PowerDown;
            _itemExecutePowerDown.ItemClick += itemClick;
            _itemExecutePowerDown.ButtonStyle = BarButtonStyle.Default;

            _itemAddLight = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddLight );
            _itemAddLight.ImageIndex = 64;
            _itemAddLight.RibbonStyle = RibbonItemStyles.Large;
            _itemAddLight.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddLight.Tag = enItemActionType.AddLight;
            _itemAddLight.ItemClick += itemClick;

            // AddOtherItems links the buttons from Print Setup through Stabilize into the Other
            // group, each with Enabled copied from its ActionItem.
            _itemPrintSetup = ribbonControl.Items.CreateButton( "Print Setup" );
            _itemPrintSetup.ImageIndex = 67;
            _itemPrintSetup.RibbonStyle = RibbonItemStyles.Large;
            _itemPrintSetup.Id = ribbonControl.Manager.GetNewItemId();
            _itemPrintSetup.Tag = enItemActionType.PrintSetup;
            _itemPrintSetup.ItemClick += itemClick;

            // Set Reference and Clear Reference use literal captions and sit next to each other in
            // the Other group.
            _itemSetReference = ribbonControl.Items.CreateButton( "Set Reference" );
            _itemSetReference.ImageIndex = 83;
            _itemSetReference.RibbonStyle = RibbonItemStyles.Large;
            _itemSetReference.Id = ribbonControl.Manager.GetNewItemId();
            _itemSetReference.Tag = enItemActionType.SetReference;
            _itemSetReference.ItemClick += itemClick;

            _itemClearReference = ribbonControl.Items.CreateButton( "Clear Reference" );
            _itemClearReference.ImageIndex = 84;
            _itemClearReference.RibbonStyle = RibbonItemStyles.Large;
            _itemClearReference.Id = ribbonControl.Manager.GetNewItemId();
            _itemClearReference.Tag = enItemActionType.ClearReference;
            _itemClearReference.ItemClick += itemClick;

            _itemCopyROIs = ribbonControl.Items.CreateButton( "Copy ROIs" );
            _itemCopyROIs.ImageIndex = 85;
            _itemCopyROIs.RibbonStyle = RibbonItemStyles.Large;
            _itemCopyROIs.Id = ribbonControl.Manager.GetNewItemId();
            _itemCopyROIs.Tag = enItemActionType.CopyROIs;
            _itemCopyROIs.ItemClick += itemClick;

            _itemPasteROIs = ribbonControl.Items.CreateButton( "Paste ROIs" );
            _itemPasteROIs.ImageIndex = 86;
            _itemPasteROIs.RibbonStyle = RibbonItemStyles.Large;
            _itemPasteROIs.Id = ribbonControl.Manager.GetNewItemId();
            _itemPasteROIs.Tag = enItemActionType.PasteROIs;
            _itemPasteROIs.ItemClick += itemClick;
            // Paste ROIs starts disabled; AddOtherItems overwrites Enabled from the ActionItem on
            // repopulation, and EnableRoiPaste can change it between repopulations.
            _itemPasteROIs.Enabled = false;

            _itemStabilize = ribbonControl.Items.CreateButton( "Stabilize" );
            _itemStabilize.ImageIndex = 98;
            _itemStabilize.RibbonStyle = RibbonItemStyles.Large;
            _itemStabilize.Id = ribbonControl.Manager.GetNewItemId();
            _itemStabilize.Tag = enItemActionType.Stabilize;
            _itemStabilize.ItemClick += itemClick;
            // Stabilize likewise starts disabled and is later driven by AddOtherItems and
            // EnableStabilize.
            _itemStabilize.Enabled = false;

            // Linked in the Organize group, not New, when AddModalProject is listed.
            _itemAddModalProject = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddModalProjectMulti );
            _itemAddModalProject.ImageIndex = 97;
            _itemAddModalProject.RibbonStyle = RibbonItemStyles.Large;
            _itemAddModalProject.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddModalProject.Tag = enItemActionType.AddModalProject;
            _itemAddModalProject.ItemClick += itemClick;

            // New Modal Node is an ordinary button, unlike the dropdown New Modal Project button
            // below.
            _itemNewModalNode = ribbonControl.Items.CreateButton( Properties.Resources.ID_NewModalContainerMulti );
            _itemNewModalNode.ImageIndex = 95;
            _itemNewModalNode.RibbonStyle = RibbonItemStyles.Large;
            _itemNewModalNode.Id = ribbonControl.Manager.GetNewItemId();
            _itemNewModalNode.Tag = enItemActionType.NewModalNode;
            _itemNewModalNode.ItemClick += itemClick;

            _itemNewModalProject = ribbonControl.Items.CreateButton( Properties.Resources.ID_NewModalProjectMulti );
            _itemNewModalProject.ImageIndex = 96;
            _itemNewModalProject.RibbonStyle = RibbonItemStyles.Large;
            // DropDown style splits the button into a main part and an arrow; the arrow opens
            // newModalProjectPopupMenu, which the loop below fills.
            _itemNewModalProject.ButtonStyle = BarButtonStyle.DropDown;
            _itemNewModalProject.Id = ribbonControl.Manager.GetNewItemId();
            _itemNewModalProject.Tag = enItemActionType.NewModalProject;
            // A click on the main part reaches newModalProjectDropDownItemClick with the button
            // itself as e.Item. Its Tag is an enItemActionType, so the as-cast to ContextItem
            // gives null and the handler returns; only the popup entries send NewModalProject.
            _itemNewModalProject.ItemClick += newModalProjectDropDownItemClick;
            _itemNewModalProject.DropDownControl = newModalProjectPopupMenu;

            // Creates one popup entry per name in the static _newModalProjectItems list, in list
            // order, so the three names give three entries. Each entry gets a fresh ContextItem
            // whose Guid is new for every Ribbon instance, so only the name is the same between
            // instances.
            foreach (string name in _newModalProjectItems) {
                ContextItem contextItem = new ContextItem( name, Guid.NewGuid() );
                BarButtonItem barButtonItem = new BarButtonItem();
                barButtonItem.Caption = name;
                barButtonItem.Tag = contextItem;
                barButtonItem.ItemClick += newModalProjectDropDownItemClick;

                // Adding the entry to ribbonControl.Items registers it with the ribbon's manager,
                // and the popup then holds a link to it; UpdateRecentProjectItems and
                // UpdateTemplateItems use the same two steps.
                ribbonControl.Items.Add( barButtonItem );
                newModalProjectPopupMenu.ItemLinks.Add( barButtonItem );
            }

            // Reuses tile 96 from the New Modal Project button and has a literal caption;
            // AddOpenItems links it when OpenModalProject is listed.
            _itemOpenModalProject = ribbonControl.Items.CreateButton( "Modal Amplified" );
            _itemOpenModalProject.ImageIndex = 96;
            _itemOpenModalProject.RibbonStyle = RibbonItemStyles.Large;
            _itemOpenModalProject.Id = ribbonControl.Manager.GetNewItemId();
            _itemOpenModalProject.Tag = enItemActionType.OpenModalProject;
            _itemOpenModalProject.ItemClick += itemClick;

            // The reporting buttons use the highest tiles, 101 and 102. Index 102 needs at least
            // 103 tiles, so the strip must be at least 3296 pixels wide.
            _itemFileToReport = ribbonControl.Items.CreateButton( Properties.Resources.ID_FileToReport );
            _itemFileToReport.ImageIndex = 101;
            _itemFileToReport.RibbonStyle = RibbonItemStyles.Large;
            _itemFileToReport.Id = ribbonControl.Manager.GetNewItemId();
            _itemFileToReport.Tag = enItemActionType.FileToReport;
            _itemFileToReport.ItemClick += itemClick;

            _itemFindAssociatedReport = ribbonControl.Items.CreateButton( Properties.Resources.ID_FindAssociatedReport );
            _itemFindAssociatedReport.ImageIndex = 102;
            _itemFindAssociatedReport.RibbonStyle = RibbonItemStyles.Large;
            _itemFindAssociatedReport.Id = ribbonControl.Manager.GetNewItemId();
            _itemFindAssociatedReport.Tag = enItemActionType.FindAssociatedReport;
            _itemFindAssociatedReport.ItemClick += itemClick;

            // Create the ribbon groups
            _group_Clipboard = new RibbonPageGroup();
            // Hiding the caption button removes the small launcher in the group's caption, and
            // every group here is set up the same way. Name and Text start equal, but
            // AddOrganizeItems, AddImportExportItems, AddReportingItems and AddExtractionItems
            // later overwrite Text depending on how many buttons they linked.
            _group_Clipboard.ShowCaptionButton = false;
            _group_Clipboard.Name = Properties.Resources.ID_Clipboard;
            _group_Clipboard.Text = Properties.Resources.ID_Clipboard;

            // The Organize Text set here is only its starting value; AddOrganizeItems rewrites it
            // on every rebuild.
            _group_Organize = new RibbonPageGroup();
            _group_Organize.ShowCaptionButton = false;
            _group_Organize.Name = Properties.Resources.ID_Organize;
            _group_Organize.Text = Properties.Resources.ID_Organize;

            _group_New = new RibbonPageGroup();
            _group_New.ShowCaptionButton = false;
            _group_New.Name = Properties.Resources.ID_New;
            _group_New.Text = Properties.Resources.ID_New;

            _group_Open = new RibbonPageGroup();
            _group_Open.ShowCaptionButton = false;
            _group_Open.Name = Properties.Resources.ID_Open;
            _group_Open.Text = Properties.Resources.ID_Open;

            _group_ImportExport = new RibbonPageGroup();
            _group_ImportExport.ShowCaptionButton = false;
            _group_ImportExport.Name = Properties.Resources.ID_ImportExport;
            _group_ImportExport.Text = Properties.Resources.ID_ImportExport;

            _group_Reporting = new RibbonPageGroup();
            _group_Reporting.ShowCaptionButton = false;
            _group_Reporting.Name = Properties.Resources.ID_Reporting;
            _group_Reporting.Text = Properties.Resources.ID_Reporting;

            _group_Filters = new RibbonPageGroup();
            _group_Filters.ShowCaptionButton = false;
            _group_Filters.Name = Properties.Resources.ID_Filters;
            _group_Filters.Text = Properties.Resources.ID_Filters;

            // Groups with empty Name and Text, like this one and several that follow, show their
            // buttons without a caption line.
            _group_Other = new RibbonPageGroup();
            _group_Other.ShowCaptionButton = false;
            _group_Other.Name = string.Empty;
            _group_Other.Text = string.Empty;

            // Monitor and CameraView keep their resource captions; only the monitor layout adds
            // them.
            _group_Monitor = new RibbonPageGroup();
            _group_Monitor.ShowCaptionButton = false;
            _group_Monitor.Name = Properties.Resources.ID_Monitor;
            _group_Monitor.Text = Properties.Resources.ID_Monitor;

            _group_CameraView = new RibbonPageGroup();
            _group_CameraView.ShowCaptionButton = false;
            _group_CameraView.Name = Properties.Resources.ID_CameraView;
            _group_CameraView.Text = Properties.Resources.ID_CameraView;

            _group_ManualTrigger = new RibbonPageGroup();
            _group_ManualTrigger.ShowCaptionButton = false;
            _group_ManualTrigger.Name = string.Empty;
            _group_ManualTrigger.Text = string.Empty;

            _group_TriggerState = new RibbonPageGroup();
            _group_TriggerState.ShowCaptionButton = false;
            _group_TriggerState.Name = string.Empty;
            _group_TriggerState.Text = string.Empty;

            _group_Extraction = new RibbonPageGroup();
            _group_Extraction.ShowCaptionButton = false;
            _group_Extraction.Name = string.Empty;
            _group_Extraction.Text = string.Empty;

            // Create the ribbon pages
            _ribbonPageHome = new RibbonPage();
            // Every Populate method rebuilds the Home page. It is the only page added in the
            // constructor, and page headers stay hidden until AddProjectPage or
            // PopulateMotionMonitor shows them.
            _ribbonPageHome.Name = Properties.Resources.ID_Home;
            _ribbonPageHome.Text = Properties.Resources.ID_Home;

            // The device-actions, power-down and server-properties groups are created after the
            // Home page but belong to it like the rest; only PopulateMotionMonitor adds them.
            _group_DeviceActions = new RibbonPageGroup();
            _group_DeviceActions.ShowCaptionButton = false;
            _group_DeviceActions.Name = string.Empty;
            _group_DeviceActions.Text = string.Empty;

            _group_PowerDown = new RibbonPageGroup();
            _group_PowerDown.ShowCaptionButton = false;
            _group_PowerDown.Name = string.Empty;
            _group_PowerDown.Text = string.Empty;

            _group_ServerProperties = new RibbonPageGroup();
            _group_ServerProperties.ShowCaptionButton = false;
            _group_ServerProperties.Name = string.Empty;
            _group_ServerProperties.Text = string.Empty;

            // The only group whose Name and Text are literals; AddDisplayFilterItems fills it.
            _group_DisplayFilters = new RibbonPageGroup();
            _group_DisplayFilters.ShowCaptionButton = false;
            _group_DisplayFilters.Name = "DisplayFilters";
            _group_DisplayFilters.Text = "Status Display Filters";

            // Setting Images here makes every ImageIndex assigned above resolve against the strip.
            ribbonControl.Images = _images_ribbon;
            // Keeps this UserControl's height equal to the ribbon's; see ribbonControl_Resize.
            ribbonControl.Resize += ribbonControl_Resize;
            ribbonControl.Pages.Add( _ribbonPageHome );
        }

        /// <summary>
        /// Adds the File page and creates the Motion Studio buttons, their groups and the two lists
        /// that track dynamic popup entries. Each call inserts one more File page at index 0 and
        /// creates a fresh set of these buttons, leaving the earlier ones in ribbonControl.Items.
        /// None of the new groups is placed on a page until PopulateMotionStudio runs, and that
        /// method throws on the null groups if this one was never called.
        /// </summary>
        public void AddProjectPage() {
            // With a second page present, the page tabs are turned on; the designer starts the
            // ribbon with them hidden.
            ribbonControl.ShowPageHeadersMode = ShowPageHeadersMode.Show;

            // Create the ribbon pages
            _ribbonPageFile = new RibbonPage();
            _ribbonPageFile = new RibbonPage();
            _ribbonPageFile.Name = Properties.Resources.ID_File;
            _ribbonPageFile.Text = Properties.Resources.ID_File;

            //Add the movie page ahead of the home page
            ribbonControl.Pages.Insert( 0, _ribbonPageFile );

            // Sends BrowseVideo; AddAddContentItems links it when that action is listed.
            _itemAddVideoPhoto = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddVideoSlide );
            _itemAddVideoPhoto.ImageIndex = 26;
            _itemAddVideoPhoto.RibbonStyle = RibbonItemStyles.Large;
            _itemAddVideoPhoto.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddVideoPhoto.Tag = enItemActionType.BrowseVideo;
            _itemAddVideoPhoto.ItemClick += itemClick;

            _itemAddText = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddText );
            // DropDown style attaches templatePopupMenu, and UpdateTemplateItems later switches
            // the style back to Default when there are no templates. Both parts respond: the main
            // part goes through itemClick with AddText, and the popup entries go through
            // templateDropDownItemClick.
            _itemAddText.ButtonStyle = BarButtonStyle.DropDown;
            _itemAddText.ImageIndex = 27;
            _itemAddText.RibbonStyle = RibbonItemStyles.Large;
            _itemAddText.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddText.Tag = enItemActionType.AddText;
            _itemAddText.ItemClick += itemClick;
            _itemAddText.DropDownControl = templatePopupMenu;
            // Tracks the dynamic template entries so UpdateTemplateItems can remove them from
            // ribbonControl.Items before rebuilding; the list exists only after this method has
            // run.
            _textSlideTemplateItems = new List<BarButtonItem>();

            _itemAddComposite = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddComposite );
            _itemAddComposite.ImageIndex = 40;
            _itemAddComposite.RibbonStyle = RibbonItemStyles.Large;
            _itemAddComposite.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddComposite.Tag = enItemActionType.AddComposite;
            _itemAddComposite.ItemClick += itemClick;

            _itemAddLineScan = ribbonControl.Items.CreateButton( Properties.Resources.ID_AddLineScan );
            _itemAddLineScan.ImageIndex = 69;
            _itemAddLineScan.RibbonStyle = RibbonItemStyles.Large;
            _itemAddLineScan.Id = ribbonControl.Manager.GetNewItemId();
            _itemAddLineScan.Tag = enItemActionType.AddLineScan;
            _itemAddLineScan.ItemClick += itemClick;

            _itemTimeZoomIn = ribbonControl.Items.CreateButton( Properties.Resources.ID_ZoomInTime );
            _itemTimeZoomIn.ImageIndex = 28;
            _itemTimeZoomIn.RibbonStyle = RibbonItemStyles.Large;
            _itemTimeZoomIn.Id = ribbonControl.Manager.GetNewItemId();
            _itemTimeZoomIn.Tag = enItemActionType.ZoomInTime;
            _itemTimeZoomIn.ItemClick += itemClick;
            _itemTimeZoomIn.Hint = Properties.Resources.ID_DecreaseHint;

            _itemTimeZoomOut = ribbonControl.Items.CreateButton( Properties.Resources.ID_ZoomOutTime );
            _itemTimeZoomOut.ImageIndex = 29;
            _itemTimeZoomOut.RibbonStyle = RibbonItemStyles.Large;
            _itemTimeZoomOut.Id = ribbonControl.Manager.GetNewItemId();
            _itemTimeZoomOut.Tag = enItemActionType.ZoomOutTime;
            _itemTimeZoomOut.ItemClick += itemClick;
            _itemTimeZoomOut.Hint = Properties.Resources.ID_IncreaseHint;

            _itemTimeReset = ribbonControl.Items.CreateButton( Properties.Resources.ID_ResetTime );
            _itemTimeReset.ImageIndex = 36;
            _itemTimeReset.RibbonStyle = RibbonItemStyles.Large;
            _itemTimeReset.Id = ribbonControl.Manager.GetNewItemId();
            _itemTimeReset.Tag = enItemActionType.ResetTime;
            _itemTimeReset.ItemClick += itemClick;

            // The three edit buttons go into the untitled Edit group, which AddEditItems puts on
            // the Home page.
            _itemEditProperties = ribbonControl.Items.CreateButton( Properties.Resources.ID_ItemProperties );
            _itemEditProperties.ImageIndex = 39;
            _itemEditProperties.RibbonStyle = RibbonItemStyles.Large;
            _itemEditProperties.Id = ribbonControl.Manager.GetNewItemId();
            _itemEditProperties.Tag = enItemActionType.EditProperties;
            _itemEditProperties.ItemClick += itemClick;

            _itemEditComposite = ribbonControl.Items.CreateButton( Properties.Resources.ID_EditComposite );
            _itemEditComposite.ImageIndex = 41;
            _itemEditComposite.RibbonStyle = RibbonItemStyles.Large;
            _itemEditComposite.Id = ribbonControl.Manager.GetNewItemId();
            _itemEditComposite.Tag = enItemActionType.EditComposite;
            _itemEditComposite.ItemClick += itemClick;

            _itemEditLineScan = ribbonControl.Items.CreateButton( "Edit Line Scan" );
            _itemEditLineScan.ImageIndex = 70;
            _itemEditLineScan.RibbonStyle = RibbonItemStyles.Large;
            _itemEditLineScan.Id = ribbonControl.Manager.GetNewItemId();
            _itemEditLineScan.Tag = enItemActionType.EditLineScan;
            _itemEditLineScan.ItemClick += itemClick;

            // AddProjectItems puts the project buttons on the File page; this one shares tile 30
            // with _itemNewMovieProject and sends the same ProjectNew action.
            _itemProjectNew = ribbonControl.Items.CreateButton( Properties.Resources.ID_ProjectNew );
            _itemProjectNew.ImageIndex = 30;
            _itemProjectNew.RibbonStyle = RibbonItemStyles.Large;
            _itemProjectNew.Id = ribbonControl.Manager.GetNewItemId();
            _itemProjectNew.Tag = enItemActionType.ProjectNew;
            _itemProjectNew.ItemClick += itemClick;

            _itemProjectOpen = ribbonControl.Items.CreateButton( Properties.Resources.ID_ProjectOpen );
            _itemProjectOpen.ImageIndex = 31;
            _itemProjectOpen.RibbonStyle = RibbonItemStyles.Large;
            _itemProjectOpen.Id = ribbonControl.Manager.GetNewItemId();
            _itemProjectOpen.Tag = enItemActionType.ProjectOpen;
            _itemProjectOpen.ItemClick += itemClick;

            _itemProjectOpenRecent = ribbonControl.Items.CreateButton( Properties.Resources.ID_ProjectOpenRecent );
            _itemProjectOpenRecent.ImageIndex = 32;
            // No ItemClick handler is attached to this button; only the entries that
            // UpdateRecentProjectItems puts in recentProjectsPopupMenu report ProjectOpenRecent,
            // each together with its ContextItem.
            _itemProjectOpenRecent.DropDownControl = recentProjectsPopupMenu;
            _itemProjectOpenRecent.ButtonStyle = BarButtonStyle.DropDown;
            _itemProjectOpenRecent.RibbonStyle = RibbonItemStyles.Large;
            _itemProjectOpenRecent.Id = ribbonControl.Manager.GetNewItemId();
            _itemProjectOpenRecent.Tag = enItemActionType.ProjectOpenRecent;
            // Holds the current recent-project entries so UpdateRecentProjectItems can remove them
            // before adding new ones; it is null until this method runs.
            _recentProjectItems = new List<BarButtonItem>();

            _itemProjectSave = ribbonControl.Items.CreateButton( Properties.Resources.ID_ProjectSave );
            _itemProjectSave.ImageIndex = 33;
            _itemProjectSave.RibbonStyle = RibbonItemStyles.Large;
            _itemProjectSave.Id = ribbonControl.Manager.GetNewItemId();
            _itemProjectSave.Tag = enItemActionType.ProjectSave;
            _itemProjectSave.ItemClick += itemClick;

            _itemProjectSaveAs = ribbonControl.Items.CreateButton( Properties.Resources.ID_ProjectSaveAs );
            _itemProjectSaveAs.ImageIndex = 34;
            _itemProjectSaveAs.RibbonStyle = RibbonItemStyles.Large;
            _itemProjectSaveAs.Id = ribbonControl.Manager.GetNewItemId();
            _itemProjectSaveAs.Tag = enItemActionType.ProjectSaveAs;
            _itemProjectSaveAs.ItemClick += itemClick;

            _itemProjectProperties = ribbonControl.Items.CreateButton( Properties.Resources.ID_ProjectProperties );
            _itemProjectProperties.ImageIndex = 38;
            _itemProjectProperties.RibbonStyle = RibbonItemStyles.Large;
            _itemProjectProperties.Id = ribbonControl.Manager.GetNewItemId();
            _itemProjectProperties.Tag = enItemActionType.ProjectProperties;
            _itemProjectProperties.ItemClick += itemClick;

            _itemMovieSave = ribbonControl.Items.CreateButton( Properties.Resources.ID_SaveMovie );
            _itemMovieSave.ImageIndex = 37;
            _itemMovieSave.RibbonStyle = RibbonItemStyles.Large;
            _itemMovieSave.Id = ribbonControl.Manager.GetNewItemId();
            _itemMovieSave.Tag = enItemActionType.MovieSave;
            _itemMovieSave.ItemClick += itemClick;

           // The newline breaks the caption over two lines in the large button style, as
           // UpdateItemsBasedOnKeywords also does for the New captions.
           _itemEditAudio = ribbonControl.Items.CreateButton( "Audio\nEditor" );
            _itemEditAudio.ImageIndex = 61;
            _itemEditAudio.RibbonStyle = RibbonItemStyles.Large;
            _itemEditAudio.Id = ribbonControl.Manager.GetNewItemId();
            _itemEditAudio.Tag = enItemActionType.AddEditAudio;
            _itemEditAudio.ItemClick += itemClick;

            // Create the ribbon groups
            _group_AddContent = new RibbonPageGroup();
            // AddContent, TimeScale and Edit end up on the Home page, while Project and Movie go
            // on the File page; see the matching Add*Items methods.
            _group_AddContent.ShowCaptionButton = false;
            _group_AddContent.Name = Properties.Resources.ID_AddContent;
            _group_AddContent.Text = Properties.Resources.ID_AddContent;

            _group_TimeScale = new RibbonPageGroup();
            _group_TimeScale.ShowCaptionButton = false;
            _group_TimeScale.Name = Properties.Resources.ID_TimeScale;
            _group_TimeScale.Text = Properties.Resources.ID_TimeScale;

            _group_Project = new RibbonPageGroup();
            _group_Project.ShowCaptionButton = false;
            _group_Project.Name = Properties.Resources.ID_Project;
            _group_Project.Text = Properties.Resources.ID_Project;

            // Movie, Edit and AddAudio are untitled groups; Edit and AddAudio go on Home and Movie
            // goes on File.
            _group_Movie = new RibbonPageGroup();
            _group_Movie.ShowCaptionButton = false;
            _group_Movie.Name = string.Empty;
            _group_Movie.Text = string.Empty;

            _group_Edit = new RibbonPageGroup();
            _group_Edit.ShowCaptionButton = false;
            _group_Edit.Name = string.Empty;
            _group_Edit.Text = string.Empty;

            _group_AddAudio = new RibbonPageGroup();
            _group_AddAudio.ShowCaptionButton = false;
            _group_AddAudio.Name = string.Empty;
            _group_AddAudio.Text = string.Empty;
        }

        /// <summary>
        /// Rebuilds the Home page for the explorer layout: Clipboard, Organize, New, Open,
        /// Import/Export, Reporting, Filters and Other, left to right in call order. BeginInit and
        /// EndInit bracket the rebuild so the ribbon applies the group changes together. A null
        /// list still produces the Clipboard and Organize groups, with Cut, Copy, Paste and Delete
        /// disabled, because those buttons are always linked; every other group drops out.
        /// </summary>
        public void PopulateExplorer(List<ActionItem> operations) {
            ribbonControl.BeginInit();
            _ribbonPageHome.Groups.Clear();

            AddClipboardItems( operations );
            AddOrganizeItems( operations );
            AddNewItems( operations );
            AddOpenItems( operations );
            AddImportExportItems( operations );
            AddReportingItems( operations );
            AddFilterItems( operations );
            AddOtherItems( operations );

            ribbonControl.EndInit();
        }

        /// <summary>
        /// Rebuilds the layout for the motion studio. AddProjectPage must have run first, because
        /// AddAddContentItems and the later methods use groups it creates. Only Home's groups are
        /// cleared here; AddProjectItems and AddMovieItems add their groups to the File page, while
        /// Edit and AddAudio join Clipboard, AddContent, TimeScale and Organize on Home.
        /// </summary>
        public void PopulateMotionStudio( List<ActionItem> operations ) {
            ribbonControl.BeginInit();
            _ribbonPageHome.Groups.Clear();

            AddClipboardItems( operations );
            AddAddContentItems( operations );
            AddTimeScaleItems( operations );
            AddOrganizeItems( operations );
            AddProjectItems( operations );
            AddMovieItems( operations );
            AddEditItems( operations );
            AddAddAudioItems( operations );

            ribbonControl.EndInit();
        }

        /// <summary>
        /// Only PopulateMotionMonitor takes this lock; PopulateExplorer and PopulateMotionStudio do
        /// not.
        /// </summary>
        private readonly object _populateMotionMonitorLock = new object();

        /// <summary>
        /// Rebuilds the Home page for monitoring. Passing false for showClipboardItems leaves the
        /// Clipboard group out entirely, and showCollapseButton maps to DefaultBoolean.True or
        /// False for the expand/collapse button. Any exception is caught and written to Trace, so
        /// callers get no signal of failure.
        /// </summary>
        public void PopulateMotionMonitor( List<ActionItem> operations, bool showClipboardItems = true, bool showCollapseButton = false ) {
            try {
                lock (_populateMotionMonitorLock) {// needs to be locked due to race conditions that can cause ribbon to be populated badly
                    ribbonControl.BeginInit();
                    _ribbonPageHome.Groups.Clear();

                    // When the Clipboard group is skipped, Cut, Copy and Paste keep whatever
                    // Enabled they last had, since AddClipboardItems is the only Populate step
                    // that sets them.
                    if (showClipboardItems) {
                        AddClipboardItems( operations );
                    }
                    // Here New comes before Organize, the reverse of PopulateExplorer, so the
                    // groups appear in that order.
                    AddNewItems( operations );
                    AddOrganizeItems( operations );
                    AddMonitorItems( operations );
                    AddCameraViewItems( operations );
                    AddManualTriggerItems( operations );
                    AddTriggerItems( operations );
                    AddExtractionItems( operations );
                    AddReconnectItems( operations );
                    AddPropertiesItems( operations );
                    AddDisplayFilterItems( operations );
                    AddPowerDownItems( operations );
                    AddOtherItems( operations );

                    // Page tabs are shown here as well, so the monitor layout shows them even
                    // without AddProjectPage.
                    ribbonControl.ShowPageHeadersMode = ShowPageHeadersMode.Show;
                    ribbonControl.ShowExpandCollapseButton = showCollapseButton ? DefaultBoolean.True : DefaultBoolean.False;

                    ribbonControl.EndInit();
                }
            }
            catch (Exception ex) {

                // Only the message and stack trace reach trace listeners; the exception is not
                // rethrown.
                Trace.WriteLine( "PopulateMotionMonitor exception: " + ex.Message + " " + ex.StackTrace );
            }
        }

        /// <summary>
        /// The common click handler for the fixed buttons. The Tag is cast straight to
        /// enItemActionType, so only buttons whose Tag holds that enum may be wired here; the cast
        /// throws for any other Tag. A Check-style button reports its Down state at the time the
        /// click is handled: Down false sends enActionState.False and Down true sends True, while
        /// all other buttons send None. The context argument is always null, and nothing is sent
        /// when _ard is null.
        /// </summary>
        private void itemClick( object sender, ItemClickEventArgs e ) {
            BarButtonItem item = e.Item as BarButtonItem;
            enItemActionType actionType = (enItemActionType)item.Tag;
            enActionState actionState = enActionState.None;
            if (item.ButtonStyle == BarButtonStyle.Check) {
                if (item.Down) {
                    actionState = enActionState.True;
                } else {
                    actionState = enActionState.False;
                }
            }

            if (_ard != null) {
                _ard( actionType, null, actionState );
            }
        }

        /// <summary>
        /// Handles the recent-project popup entries: it passes on the entry's ContextItem, set as
        /// Tag in UpdateRecentProjectItems, together with ProjectOpenRecent and state None.
        /// </summary>
        private void projectDropDownItemClick( object sender, ItemClickEventArgs e ) {
            BarButtonItem item = e.Item as BarButtonItem;
            ContextItem contextItem = item.Tag as ContextItem;
            if (_ard != null) {
                _ard( enItemActionType.ProjectOpenRecent, contextItem, enActionState.None );
            }
        }

        /// <summary>
        /// Handles the template popup entries. The entry whose ContextItem name equals the
        /// ID_ManageTemplates resource text, which UpdateTemplateItems always puts first, sends
        /// EditTemplates; every other entry sends LoadTemplate with its ContextItem. A template
        /// whose own name equals that text would also send EditTemplates. When _ard is null,
        /// neither branch runs.
        /// </summary>
        private void templateDropDownItemClick( object sender, ItemClickEventArgs e ) {
            BarButtonItem item = e.Item as BarButtonItem;
            ContextItem contextItem = item.Tag as ContextItem;
            if (_ard != null && contextItem.Name != Properties.Resources.ID_ManageTemplates) {
                _ard( enItemActionType.LoadTemplate, contextItem, enActionState.None );
            } else if (_ard != null) {
                _ard( enItemActionType.EditTemplates, contextItem, enActionState.None );
            }
        }

        /// <summary>
        /// Handles both the dropdown button and its popup entries; the null check is what makes
        /// clicks on the main part, whose Tag is an enum, do nothing.
        /// </summary>
        private void newModalProjectDropDownItemClick( object sender, ItemClickEventArgs e ) {
            BarButtonItem item = e.Item as BarButtonItem;
            ContextItem contextItem = item.Tag as ContextItem;
            if (contextItem == null) {
                return;
            }
            if (_ard != null) {
                _ard( enItemActionType.NewModalProject, contextItem, enActionState.None );
            }
        }

        /// <summary>
        /// Copies the ribbon's height onto this control so the host's layout follows the ribbon as
        /// its pages or groups change its height, starting from the designer's 118. A zero height
        /// is skipped, so the control keeps its last non-zero height rather than collapsing.
        /// </summary>
        private void ribbonControl_Resize( object sender, EventArgs e ) {
            if (ribbonControl.Height > 0) {
                this.Height = ribbonControl.Height;
            }
        }

        /// <summary>
        /// Always adds the Clipboard group with all three buttons linked. Cut and Copy are enabled
        /// only when FindAction returns an entry whose Enabled is true, so a missing action greys
        /// them out instead of hiding them. The outer null checks give the same result FindAction
        /// already gives for a null list.
        /// </summary>
        private void AddClipboardItems( List<ActionItem> operations ) {
            _group_Clipboard.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.Cut, operations );
                if (item != null) {
                    _itemCut.Enabled = item.Enabled;
                } else {
                    _itemCut.Enabled = false;
                }
            } else {
                _itemCut.Enabled = false;
            }
            _group_Clipboard.ItemLinks.Add( _itemCut );

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.Copy, operations );
                if (item != null) {
                    _itemCopy.Enabled = item.Enabled;
                } else {
                    _itemCopy.Enabled = false;
                }
            } else {
                _itemCopy.Enabled = false;
            }
            _group_Clipboard.ItemLinks.Add( _itemCopy );

            // Paste is reset to disabled on every rebuild, whatever the operations list says;
            // EnablePaste must be called afterwards to make it usable.
            _itemPaste.Enabled = false;
            _group_Clipboard.ItemLinks.Add( _itemPaste );

            _ribbonPageHome.Groups.Add( _group_Clipboard );
        }

        /// <summary>
        /// Delete is always linked, enabled or not, so this group is always added; the other
        /// buttons appear only when their action is listed. Only Delete and Rename take Enabled
        /// from their ActionItem.
        /// </summary>
        private void AddOrganizeItems( List<ActionItem> operations ) {
            _group_Organize.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.Delete, operations );
                if (item != null) {
                    _itemDelete.Enabled = item.Enabled;
                } else {
                    _itemDelete.Enabled = false;
                }
            } else {
                _itemDelete.Enabled = false;
            }
            _group_Organize.ItemLinks.Add( _itemDelete );

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.RenameRequested, operations );
                if (item != null) {
                    _itemRename.Enabled = item.Enabled;
                    _group_Organize.ItemLinks.Add( _itemRename );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.AssignToAsset, operations );
                if (item != null) {
                    _group_Organize.ItemLinks.Add( _itemAssignToAsset );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.AddFile, operations );
                if (item != null) {
                    _group_Organize.ItemLinks.Add( _itemAddFile );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.AddRecording, operations );
                if (item != null) {
                    _group_Organize.ItemLinks.Add( _itemAddRecording );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.AddModalProject, operations );
                if (item != null) {
                    _group_Organize.ItemLinks.Add( _itemAddModalProject );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.AssociateTriggerRequest, operations );
                if (item != null) {
                    _group_Organize.ItemLinks.Add( _itemAssignTrigger );
                }
            }

            // With a single link, only Delete, the caption is blanked; with two or more it reads
            // ID_Organize. For example, Delete plus Rename gives two links and the Organize
            // caption.
            if (_group_Organize.ItemLinks.Count > 0) {
                if (_group_Organize.ItemLinks.Count > 1) {
                    _group_Organize.Text = Properties.Resources.ID_Organize;
                } else {
                    _group_Organize.Text = string.Empty;
                }
                _ribbonPageHome.Groups.Add( _group_Organize );
            }
        }

        /// <summary>
        /// Links the creation buttons in a fixed order, skipping any whose action is absent; a null
        /// list leaves the group empty, and an empty group is not added. NewFolder, NewAsset,
        /// NewJob, NewMeasLoc, the movie-project button, AddMonitoringDevice and
        /// FindMonitoringDevice are linked without touching Enabled; NewRecording and every button
        /// from AddLight onward take Enabled from their ActionItem.
        /// </summary>
        private void AddNewItems( List<ActionItem> operations ) {
            _group_New.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.NewFolder, operations );
                if (item != null) {

                    _group_New.ItemLinks.Add( _itemNewFolder );
                }

                item = FindAction( enItemActionType.NewAsset, operations );
                if (item != null) {

                    _group_New.ItemLinks.Add( _itemNewAsset );
                }

                item = FindAction( enItemActionType.NewJob, operations );
                if (item != null) {

                    _group_New.ItemLinks.Add( _itemNewJob );
                }

                item = FindAction( enItemActionType.NewMeasLoc, operations );
                if (item != null) {

                    _group_New.ItemLinks.Add( _itemNewMeasLoc );
                }

                item = FindAction( enItemActionType.NewRecording, operations );
                if (item != null) {
                    _itemNewRecording.Enabled = item.Enabled;
                    _group_New.ItemLinks.Add( _itemNewRecording );
                }

                // The ProjectNew action links _itemNewMovieProject here on Home; AddProjectItems
                // maps the same action to _itemProjectNew on the File page.
                item = FindAction( enItemActionType.ProjectNew, operations );
                if (item != null) {

                    _group_New.ItemLinks.Add( _itemNewMovieProject );
                }

                item = FindAction( enItemActionType.AddMonitoringDevice, operations );
                if (item != null) {

                    _group_New.ItemLinks.Add( _itemAddMonitoringDevice );
                }

                item = FindAction( enItemActionType.FindMonitoringDevice, operations );
                if (item != null) {

                    _group_New.ItemLinks.Add( _itemFindMonitoringDevice );
                }

                item = FindAction( enItemActionType.AddLight, operations );
                if (item != null) {
                    _itemAddLight.Enabled = item.Enabled;
                    _group_New.ItemLinks.Add( _itemAddLight );
                }

                item = FindAction( enItemActionType.AddVirtualSensor, operations );
                if (item != null) {
                    _itemAddVirtualSensor.Enabled = item.Enabled;
                    _group_New.ItemLinks.Add( _itemAddVirtualSensor );
                }

                item = FindAction( enItemActionType.AddTrigger_ROI, operations );
                if (item != null) {
                    _itemAddTrigger_ROI.Enabled = item.Enabled;
                    _group_New.ItemLinks.Add( _itemAddTrigger_ROI );
                }

                item = FindAction( enItemActionType.AddTrigger_EdgePanTilt, operations );
                if (item != null) {
                    _itemAddTrigger_EdgePanTilt.Enabled = item.Enabled;
                    _group_New.ItemLinks.Add( _itemAddTrigger_EdgePanTilt );
                }

                item = FindAction( enItemActionType.AddTrigger_Timer, operations );
                if (item != null) {
                    _itemAddTrigger_Time.Enabled = item.Enabled;
                    _group_New.ItemLinks.Add( _itemAddTrigger_Time );
                }

                item = FindAction( enItemActionType.AddTrigger_Sensor, operations );
                if (item != null) {
                    _itemAddTrigger_Sensor.Enabled = item.Enabled;
                    _group_New.ItemLinks.Add( _itemAddTrigger_Sensor );
                }

                item = FindAction( enItemActionType.AddTrigger_Speed, operations );
                if (item != null) {
                    _itemAddTrigger_Speed.Enabled = item.Enabled;
                    _group_New.ItemLinks.Add( _itemAddTrigger_Speed );
                }

                item = FindAction( enItemActionType.AddTrigger_ProductionCount, operations );
                if (item != null) {
                    _itemAddTrigger_ProductionCount.Enabled = item.Enabled;
                    _group_New.ItemLinks.Add( _itemAddTrigger_ProductionCount );
                }

                item = FindAction( enItemActionType.AddTrigger_Complex, operations );
                if (item != null) {
                    _itemAddTrigger_Complex.Enabled = item.Enabled;
                    _group_New.ItemLinks.Add( _itemAddTrigger_Complex );
                }

                item = FindAction( enItemActionType.AddTrigger_VariableDuration, operations );
                if (item != null) {
                    _itemAddTrigger_VariableDuration.Enabled = item.Enabled;
                    _group_New.ItemLinks.Add( _itemAddTrigger_VariableDuration );
                }

                item = FindAction( enItemActionType.NewModalNode, operations );
                if (item != null) {
                    _itemNewModalNode.Enabled = item.Enabled;
                    _group_New.ItemLinks.Add( _itemNewModalNode );
                }

                item = FindAction( enItemActionType.NewModalProject, operations );
                if (item != null) {
                    _itemNewModalProject.Enabled = item.Enabled;
                    _group_New.ItemLinks.Add( _itemNewModalProject );
                }
            }

            if (_group_New.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_New );
            }
        }

        /// <summary>
        /// Every Open-group button takes Enabled from its ActionItem, so listed but disabled
        /// actions show greyed out; unlisted ones are left out, and an empty group is not added.
        /// </summary>
        private void AddOpenItems( List<ActionItem> operations ) {
            _group_Open.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.Analyze, operations );
                if (item != null) {
                    _itemAnalyze.Enabled = item.Enabled;
                    _group_Open.ItemLinks.Add( _itemAnalyze );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.Play, operations );
                if (item != null) {
                    _itemPlay.Enabled = item.Enabled;
                    _group_Open.ItemLinks.Add( _itemPlay );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.OpenImage, operations );
                if (item != null) {
                    _itemOpenImage.Enabled = item.Enabled;
                    _group_Open.ItemLinks.Add( _itemOpenImage );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.OpenPdf, operations );
                if (item != null) {
                    _itemOpenPdf.Enabled = item.Enabled;
                    _group_Open.ItemLinks.Add( _itemOpenPdf );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.OpenOther, operations );
                if (item != null) {
                    _itemOpenOther.Enabled = item.Enabled;
                    _group_Open.ItemLinks.Add( _itemOpenOther );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.OpenMovieProject, operations );
                if (item != null) {
                    _itemOpenProject.Enabled = item.Enabled;
                    _group_Open.ItemLinks.Add( _itemOpenProject );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.OpenFileLocation, operations );
                if (item != null) {
                    _itemOpenFileLocation.Enabled = item.Enabled;
                    _group_Open.ItemLinks.Add( _itemOpenFileLocation );
                }
                // OpenFileLocation and OpenInHierarchy share one null check, so they sit next to
                // each other in the group when both are listed.
                item = FindAction( enItemActionType.OpenInHierarchy, operations );
                if (item != null) {
                    _itemOpenInHierarchy.Enabled = item.Enabled;
                    _group_Open.ItemLinks.Add( _itemOpenInHierarchy );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.OpenNavigationContextRequest, operations );
                if (item != null) {
                    _itemOpenMAContext.Enabled = item.Enabled;
                    _group_Open.ItemLinks.Add( _itemOpenMAContext );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.OpenModalProject, operations );
                if (item != null) {
                    _itemOpenModalProject.Enabled = item.Enabled;
                    _group_Open.ItemLinks.Add( _itemOpenModalProject );
                }
            }

            if (_group_Open.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_Open );
            }
        }

        /// <summary>
        /// Import, Export and the import button checked last are linked without touching Enabled;
        /// FileMove is the only one synced from its ActionItem.
        /// </summary>
        private void AddImportExportItems( List<ActionItem> operations ) {
            _group_ImportExport.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.Import, operations );
                if (item != null) {
                    _group_ImportExport.ItemLinks.Add( _itemImport );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.Export, operations );
                if (item != null) {
                    _group_ImportExport.ItemLinks.Add( _itemExport );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.FileMove, operations );
                if (item != null) {
                    _itemFileMove.Enabled = item.Enabled;
                    _group_ImportExport.ItemLinks.Add( _itemFileMove );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.FasmotionImport, operations );
                if (item != null) {
                    _group_ImportExport.ItemLinks.Add( _itemFasmotionImport );
                }
            }

            // The caption follows the Organize rule: one link leaves it blank, and two or more
            // show ID_ImportExport. For example, Import and Export together give the caption,
            // while Export alone does not. Unlike Organize, this group is not added at all when it
            // is empty.
            if (_group_ImportExport.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_ImportExport );
                if (_group_ImportExport.ItemLinks.Count > 1) {
                    _group_ImportExport.Text = Properties.Resources.ID_ImportExport;
                } else {
                    _group_ImportExport.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Reporting buttons are linked without touching Enabled; the caption follows the same
        /// one-versus-several rule as Import/Export.
        /// </summary>
        private void AddReportingItems( List<ActionItem> operations ) {
            _group_Reporting.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.FileToReport, operations );
                if (item != null) {
                    _group_Reporting.ItemLinks.Add( _itemFileToReport );
                }
            }

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.FindAssociatedReport, operations );
                if (item != null) {
                    _group_Reporting.ItemLinks.Add( _itemFindAssociatedReport );
                }
            }

            if (_group_Reporting.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_Reporting );
                if (_group_Reporting.ItemLinks.Count > 1) {
                    _group_Reporting.Text = Properties.Resources.ID_Reporting;
                } else {
                    _group_Reporting.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Both filter buttons take Enabled from their ActionItem, which overwrites any earlier
        /// EnableFilterPaste call.
        /// </summary>
        private void AddFilterItems( List<ActionItem> operations ) {
            _group_Filters.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.CopyFilters, operations );
                if (item != null) {
                    _itemCopyFilters.Enabled = item.Enabled;
                    _group_Filters.ItemLinks.Add( _itemCopyFilters );
                }

                item = FindAction( enItemActionType.ApplyFilters, operations );
                if (item != null) {
                    _itemApplyFilters.Enabled = item.Enabled;
                    _group_Filters.ItemLinks.Add( _itemApplyFilters );
                }
            }

            if (_group_Filters.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_Filters );
            }
        }

        /// <summary>
        /// Fills the untitled group with miscellaneous actions in a fixed order, each taking
        /// Enabled from its ActionItem. This is where PasteROIs and Stabilize get their Enabled
        /// overwritten on every rebuild, undoing any earlier EnableRoiPaste or EnableStabilize
        /// call.
        /// </summary>
        private void AddOtherItems( List<ActionItem> operations ) {
            _group_Other.ItemLinks.Clear();

            if (operations != null) {

                ActionItem item = FindAction( enItemActionType.AmplifyRecording, operations );
                if (item != null) {
                    _itemAmplify.Enabled = item.Enabled;
                    _group_Other.ItemLinks.Add( _itemAmplify );
                }

                item = FindAction( enItemActionType.CompactRecording, operations );
                if (item != null) {
                    _itemCompactRecording.Enabled = item.Enabled;
                    _group_Other.ItemLinks.Add( _itemCompactRecording );
                }

                item = FindAction( enItemActionType.PrintSetup, operations );
                if (item != null) {
                    _itemPrintSetup.Enabled = item.Enabled;
                    _group_Other.ItemLinks.Add( _itemPrintSetup );
                }

                item = FindAction( enItemActionType.SetReference, operations );
                if (item != null) {
                    _itemSetReference.Enabled = item.Enabled;
                    _group_Other.ItemLinks.Add( _itemSetReference );
                }

                item = FindAction( enItemActionType.ClearReference, operations );
                if (item != null) {
                    _itemClearReference.Enabled = item.Enabled;
                    _group_Other.ItemLinks.Add( _itemClearReference );
                }

                item = FindAction( enItemActionType.CopyROIs, operations );
                if (item != null) {
                    _itemCopyROIs.Enabled = item.Enabled;
                    _group_Other.ItemLinks.Add( _itemCopyROIs );
                }

                item = FindAction( enItemActionType.PasteROIs, operations );
                if (item != null) {
                    _itemPasteROIs.Enabled = item.Enabled;
                    _group_Other.ItemLinks.Add( _itemPasteROIs );
                }

                item = FindAction( enItemActionType.DuplicateTrigger_EdgePanTilt, operations );
                if (item != null) {
                    _itemDuplicateTrigger_EdgePanTilt.Enabled = item.Enabled;
                    _group_Other.ItemLinks.Add( _itemDuplicateTrigger_EdgePanTilt );
                }

                item = FindAction( enItemActionType.Stabilize, operations );
                if (item != null) {
                    _itemStabilize.Enabled = item.Enabled;
                    _group_Other.ItemLinks.Add( _itemStabilize );
                }
            }

            if (_group_Other.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_Other );
            }
        }

        /// <summary>
        /// Uses _group_AddContent and the content buttons created in AddProjectPage, so it throws a
        /// NullReferenceException if that method has not run.
        /// </summary>
        private void AddAddContentItems( List<ActionItem> operations ) {
            _group_AddContent.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.BrowseVideo, operations );
                if (item != null) {
                    _itemAddVideoPhoto.Enabled = item.Enabled;
                    _group_AddContent.ItemLinks.Add( _itemAddVideoPhoto );
                }

                item = FindAction( enItemActionType.AddText, operations );
                if (item != null) {
                    _itemAddText.Enabled = item.Enabled;
                    _group_AddContent.ItemLinks.Add( _itemAddText );
                }

                item = FindAction( enItemActionType.AddComposite, operations );
                if (item != null) {
                    _itemAddComposite.Enabled = item.Enabled;
                    _group_AddContent.ItemLinks.Add( _itemAddComposite );
                }

                item = FindAction( enItemActionType.AddLineScan, operations );
                if (item != null) {
                    _itemAddLineScan.Enabled = item.Enabled;
                    _group_AddContent.ItemLinks.Add( _itemAddLineScan );
                }
            }

            if (_group_AddContent.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_AddContent );
            }
        }

        /// <summary>
        /// Adds the audio editor button in its own untitled group on the Home page when
        /// AddEditAudio is listed.
        /// </summary>
        private void AddAddAudioItems(List<ActionItem> operations) {
            _group_AddAudio.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction(enItemActionType.AddEditAudio, operations);
                if (item != null) {
                    _itemEditAudio.Enabled = item.Enabled;
                    _group_AddAudio.ItemLinks.Add(_itemEditAudio);
                }
            }

            if (_group_AddAudio.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add(_group_AddAudio);
            }
        }

        /// <summary>
        /// The time-scale buttons are linked in the order zoom in, zoom out, reset, each enabled
        /// from its ActionItem; the group keeps the ID_TimeScale caption whatever the count.
        /// </summary>
        private void AddTimeScaleItems( List<ActionItem> operations ) {
            _group_TimeScale.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.ZoomInTime, operations );
                if (item != null) {
                    _itemTimeZoomIn.Enabled = item.Enabled;
                    _group_TimeScale.ItemLinks.Add( _itemTimeZoomIn );
                }

                item = FindAction( enItemActionType.ZoomOutTime, operations );
                if (item != null) {
                    _itemTimeZoomOut.Enabled = item.Enabled;
                    _group_TimeScale.ItemLinks.Add( _itemTimeZoomOut );
                }

                item = FindAction( enItemActionType.ResetTime, operations );
                if (item != null) {
                    _itemTimeReset.Enabled = item.Enabled;
                    _group_TimeScale.ItemLinks.Add( _itemTimeReset );
                }
            }

            if (_group_TimeScale.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_TimeScale );
            }
        }

        /// <summary>
        /// Links the project buttons into the Project group on the File page, not Home. The
        /// recent-projects button takes Enabled from its ActionItem like the rest, while its popup
        /// contents come separately from UpdateRecentProjectItems.
        /// </summary>
        private void AddProjectItems( List<ActionItem> operations ) {
            _group_Project.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.ProjectNew, operations );
                if (item != null) {
                    _itemProjectNew.Enabled = item.Enabled;
                    _group_Project.ItemLinks.Add( _itemProjectNew );
                }

                item = FindAction( enItemActionType.ProjectOpen, operations );
                if (item != null) {
                    _itemProjectOpen.Enabled = item.Enabled;
                    _group_Project.ItemLinks.Add( _itemProjectOpen );
                }

                item = FindAction( enItemActionType.ProjectOpenRecent, operations );
                if (item != null) {
                    _itemProjectOpenRecent.Enabled = item.Enabled;
                    _group_Project.ItemLinks.Add( _itemProjectOpenRecent );
                }

                item = FindAction( enItemActionType.ProjectSave, operations );
                if (item != null) {
                    _itemProjectSave.Enabled = item.Enabled;
                    _group_Project.ItemLinks.Add( _itemProjectSave );
                }

                item = FindAction( enItemActionType.ProjectSaveAs, operations );
                if (item != null) {
                    _itemProjectSaveAs.Enabled = item.Enabled;
                    _group_Project.ItemLinks.Add( _itemProjectSaveAs );
                }

                item = FindAction( enItemActionType.ProjectProperties, operations );
                if (item != null) {
                    _itemProjectProperties.Enabled = item.Enabled;
                    _group_Project.ItemLinks.Add( _itemProjectProperties );
                }
            }

            if (_group_Project.ItemLinks.Count > 0) {
                // The group goes onto _ribbonPageFile, which PopulateMotionStudio does not clear;
                // only this group's item links are cleared above.
                _ribbonPageFile.Groups.Add( _group_Project );
            }
        }

        /// <summary>
        /// Puts the movie save button in an untitled group on the File page when MovieSave is
        /// listed.
        /// </summary>
        private void AddMovieItems( List<ActionItem> operations ) {
            _group_Movie.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.MovieSave, operations );
                if (item != null) {
                    _itemMovieSave.Enabled = item.Enabled;
                    _group_Movie.ItemLinks.Add( _itemMovieSave );
                }
            }

            if (_group_Movie.ItemLinks.Count > 0) {
                _ribbonPageFile.Groups.Add( _group_Movie );
            }
        }

        /// <summary>
        /// Unlike the Project and Movie groups, the Edit group is added to the Home page.
        /// </summary>
        private void AddEditItems( List<ActionItem> operations ) {
            _group_Edit.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.EditProperties, operations );
                if (item != null) {
                    _itemEditProperties.Enabled = item.Enabled;
                    _group_Edit.ItemLinks.Add( _itemEditProperties );
                }

                item = FindAction( enItemActionType.EditComposite, operations );
                if (item != null) {
                    _itemEditComposite.Enabled = item.Enabled;
                    _group_Edit.ItemLinks.Add( _itemEditComposite );
                }

                item = FindAction( enItemActionType.EditLineScan, operations );
                if (item != null) {
                    _itemEditLineScan.Enabled = item.Enabled;
                    _group_Edit.ItemLinks.Add( _itemEditLineScan );
                }
            }

            if (_group_Edit.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_Edit );
            }
        }

        /// <summary>
        /// FindAction runs before the null test here and already returns null for a null list, so
        /// the combined condition gives the same result as the nested checks elsewhere. The two
        /// locals are reused in turn and carry no meaning of their own; each of the four buttons is
        /// linked, with Enabled synced, only when its action is found.
        /// </summary>
        private void AddMonitorItems( List<ActionItem> operations ) {
            _group_Monitor.ItemLinks.Clear();

            ActionItem item = FindAction( enItemActionType.Monitoring_All_Start, operations );
            if (operations != null && item != null) {
                _itemMonitoring_All_Start.Enabled = item.Enabled;
                _group_Monitor.ItemLinks.Add( _itemMonitoring_All_Start );
            }

            ActionItem item2 = FindAction( enItemActionType.Monitoring_All_Stop, operations );
            if (operations != null && item2 != null) {
                _itemMonitoring_All_Stop.Enabled = item2.Enabled;
                _group_Monitor.ItemLinks.Add( _itemMonitoring_All_Stop );
            }

            item = FindAction( enItemActionType.Monitoring_Start, operations );
            if (operations != null && item != null) {
                _itemMonitoring_Start.Enabled = item.Enabled;
                _group_Monitor.ItemLinks.Add( _itemMonitoring_Start );
            }

            item2 = FindAction( enItemActionType.Monitoring_Stop, operations );
            if (operations != null && item2 != null) {
                _itemMonitoring_Stop.Enabled = item2.Enabled;
                _group_Monitor.ItemLinks.Add( _itemMonitoring_Stop );
            }

            if (_group_Monitor.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_Monitor );
            }
        }

        /// <summary>
        /// Only Enabled is set here; which of the two buttons is pressed stays as SetCameraView or
        /// the last click left it.
        /// </summary>
        private void AddCameraViewItems( List<ActionItem> operations ) {
            _group_CameraView.ItemLinks.Clear();

            ActionItem item = FindAction( enItemActionType.Camera_Configure, operations );
            if (operations != null && item != null) {
                _itemMonitoring_CameraConfig.Enabled = item.Enabled;
                _group_CameraView.ItemLinks.Add( _itemMonitoring_CameraConfig );
            }

            ActionItem item2 = FindAction( enItemActionType.Camera_Review, operations );
            if (operations != null && item2 != null) {
                _itemMonitoring_CameraReview.Enabled = item2.Enabled;
                _group_CameraView.ItemLinks.Add( _itemMonitoring_CameraReview );
            }

            if (_group_CameraView.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_CameraView );
            }
        }

        /// <summary>
        /// A single-button untitled group for the manual trigger, enabled from its ActionItem.
        /// </summary>
        private void AddManualTriggerItems( List<ActionItem> operations ) {
            _group_ManualTrigger.ItemLinks.Clear();

            ActionItem item = FindAction( enItemActionType.ManualTrigger, operations );
            if (operations != null && item != null) {
                _itemExecuteManualTrigger.Enabled = item.Enabled;
                _group_ManualTrigger.ItemLinks.Add( _itemExecuteManualTrigger );
            }

            if (_group_ManualTrigger.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_ManualTrigger );
            }
        }

        /// <summary>
        /// Links the trigger toggle and copies its Enabled, overwriting any earlier
        /// EnableSetTrigger call. Its Down state is untouched, so the last SetTriggerState value
        /// carries across rebuilds.
        /// </summary>
        private void AddTriggerItems( List<ActionItem> operations ) {
            _group_TriggerState.ItemLinks.Clear();

            ActionItem item = FindAction( enItemActionType.Trigger_Enable, operations );
            if (operations != null && item != null) {
                _itemTriggerEnable.Enabled = item.Enabled;
                _group_TriggerState.ItemLinks.Add( _itemTriggerEnable );
            }

            if (_group_TriggerState.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_TriggerState );
            }
        }

        /// <summary>
        /// Neither extraction button has its Enabled synced. The caption reads ID_ExtractOptions
        /// only when both are linked; one alone leaves it blank.
        /// </summary>
        private void AddExtractionItems( List<ActionItem> operations ) {
            _group_Extraction.ItemLinks.Clear();

            if (operations != null) {
                ActionItem item = FindAction( enItemActionType.ExtractionTransferStorage, operations );
                if (item != null) {
                    _group_Extraction.ItemLinks.Add( _itemExtractTransferStorage );
                }
                item = FindAction( enItemActionType.ImportExtractions, operations );
                if (item != null) {
                    _group_Extraction.ItemLinks.Add( _itemImportExtractions );
                }
            }

            if (_group_Extraction.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_Extraction );
                if (_group_Extraction.ItemLinks.Count > 1) {
                    _group_Extraction.Text = Properties.Resources.ID_ExtractOptions;
                } else {
                    _group_Extraction.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Fills the device-actions group with reconnect, restart and shutdown, each enabled from
        /// its ActionItem.
        /// </summary>
        private void AddReconnectItems( List<ActionItem> operations ) {
            _group_DeviceActions.ItemLinks.Clear();

            ActionItem item = FindAction( enItemActionType.Reconnect_Server, operations );
            if (operations != null && item != null) {
                _itemExecuteReconnectServer.Enabled = item.Enabled;
                _group_DeviceActions.ItemLinks.Add( _itemExecuteReconnectServer );
            }
            item = FindAction( enItemActionType.DeviceRestart, operations );
            if (operations != null && item != null) {
                _itemExecuteRestartServer.Enabled = item.Enabled;
                _group_DeviceActions.ItemLinks.Add( _itemExecuteRestartServer );
            }
            item = FindAction( enItemActionType.DeviceShutDown, operations );
            if (operations != null && item != null) {
                _itemExecuteShutdownServer.Enabled = item.Enabled;
                _group_DeviceActions.ItemLinks.Add( _itemExecuteShutdownServer );
            }

            if (_group_DeviceActions.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_DeviceActions );
            }
        }

        /// <summary>
        /// A single-button untitled group for server properties.
        /// </summary>
        private void AddPropertiesItems( List<ActionItem> operations ) {
            _group_ServerProperties.ItemLinks.Clear();

            ActionItem item = FindAction( enItemActionType.ServerProperties, operations );
            if (operations != null && item != null) {
                _itemServerProperties.Enabled = item.Enabled;
                _group_ServerProperties.ItemLinks.Add( _itemServerProperties );
            }

            if (_group_ServerProperties.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_ServerProperties );
            }
        }

        /// <summary>
        /// Links Waveform, Spectrum, Trend, Status and MP4 in that order, which is the order shown
        /// rather than the order the buttons were created. Only Enabled is copied, so Down keeps
        /// the user's choices.
        /// </summary>
        private void AddDisplayFilterItems( List<ActionItem> operations ) {
            _group_DisplayFilters.ItemLinks.Clear();

            ActionItem item = FindAction( enItemActionType.DisplayWaveform, operations );
            if (operations != null && item != null) {
                _itemDisplay_Waveform.Enabled = item.Enabled;
                _group_DisplayFilters.ItemLinks.Add( _itemDisplay_Waveform );
            }
            item = FindAction( enItemActionType.DisplaySpectrum, operations );
            if (operations != null && item != null) {
                _itemDisplay_Spectrum.Enabled = item.Enabled;
                _group_DisplayFilters.ItemLinks.Add( _itemDisplay_Spectrum );
            }
            item = FindAction( enItemActionType.DisplayParamTrend, operations );
            if (operations != null && item != null) {
                _itemDisplay_ParameterTrend.Enabled = item.Enabled;
                _group_DisplayFilters.ItemLinks.Add( _itemDisplay_ParameterTrend );
            }
            item = FindAction( enItemActionType.DisplayParamStatus, operations );
            if (operations != null && item != null) {
                _itemDisplay_ParameterStatus.Enabled = item.Enabled;
                _group_DisplayFilters.ItemLinks.Add( _itemDisplay_ParameterStatus );
            }
            item = FindAction( enItemActionType.DisplayMP4, operations );
            if (operations != null && item != null) {
                _itemDisplay_MP4.Enabled = item.Enabled;
                _group_DisplayFilters.ItemLinks.Add( _itemDisplay_MP4 );
            }

            if (_group_DisplayFilters.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_DisplayFilters );
            }
        }

        /// <summary>
        /// Power Down sits alone in the last group PopulateMotionMonitor adds before Other.
        /// </summary>
        private void AddPowerDownItems( List<ActionItem> operations ) {
            _group_PowerDown.ItemLinks.Clear();

            ActionItem item = FindAction( enItemActionType.PowerDown, operations );
            if (operations != null && item != null) {
                _itemExecutePowerDown.Enabled = item.Enabled;
                _group_PowerDown.ItemLinks.Add( _itemExecutePowerDown );
            }

            if (_group_PowerDown.ItemLinks.Count > 0) {
                _ribbonPageHome.Groups.Add( _group_PowerDown );
            }
        }

        /// <summary>
        /// Scans the list and returns the first entry with the requested action type whose
        /// ControlType is not ContextMenu. Entries meant only for context menus are ignored, so
        /// they never make a ribbon button appear. A null or empty list, or one with only
        /// context-menu entries for that action, gives null. For example, [Copy as ContextMenu,
        /// Copy disabled as another type, Copy enabled] returns the second entry, so Copy shows
        /// greyed out.
        /// </summary>
        private ActionItem FindAction( enItemActionType actionToFind, List<ActionItem> availableOperations ) {
            if (availableOperations == null) {
                return null;
            }

            foreach (ActionItem item in availableOperations) {
                if ((item.ActionType == actionToFind) && (item.ControlType != enActionControlType.ContextMenu)) {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// The four Enable* setters change a button's Enabled directly. The next Populate call
        /// overwrites them, setting Paste always to false and the others from their ActionItem, and
        /// a button not currently linked into a group shows no visible change.
        /// </summary>
        public void EnablePaste( bool enable ) {
            _itemPaste.Enabled = enable;
        }

        public void EnableFilterPaste( bool enable ) {
            _itemApplyFilters.Enabled = enable;
        }

        public void EnableRoiPaste( bool enable ) {
            _itemPasteROIs.Enabled = enable;
        }

        public void EnableStabilize( bool enable ) {
            _itemStabilize.Enabled = enable;
        }

        /// <summary>
        /// Wired in the designer to the Info page-header button; _ibpd is invoked without a null
        /// check.
        /// </summary>
        private void barButtonItemInfo_ItemClick( object sender, ItemClickEventArgs e ) {
            _ibpd();
        }

        /// <summary>
        /// Wired in the designer to the Options page-header button; _sbpd is invoked without a null
        /// check.
        /// </summary>
        private void barButtonItemSettings_ItemClick( object sender, ItemClickEventArgs e ) {
            _sbpd();
        }

        /// <summary>
        /// Rewrites the New captions from the keyword settings, putting the keyword on a second
        /// line under New; for example, a folder keyword of Site gives "New" above "Site". The
        /// captions are changed on the existing buttons, so later rebuilds keep them.
        /// </summary>
        public void UpdateItemsBasedOnKeywords( AppSettingsShared appSettingsShared ) {
            _itemNewFolder.Caption = "New\n" + appSettingsShared.FolderKeyword;
            _itemNewAsset.Caption = "New\n" + appSettingsShared.AssetKeyword;
            _itemNewJob.Caption = "New\n" + appSettingsShared.JobKeyword;

            // The measurement-location keyword is split at its first space so that New and the
            // first word share the top line: "Meas Loc" gives "New Meas" above "Loc", and "A B C"
            // gives "New A" above "B C". A keyword with no space (IndexOf returns -1) or with a
            // leading space (index 0) takes the plain form instead.
            int spaceIndex = appSettingsShared.MeasLocKeyword.IndexOf( " " );
            if (spaceIndex > 0) {
                string firstWord = appSettingsShared.MeasLocKeyword.Substring( 0, spaceIndex );
                string remainder = appSettingsShared.MeasLocKeyword.Substring( spaceIndex + 1 );
                _itemNewMeasLoc.Caption = "New " + firstWord + "\n" + remainder;
            } else {
                _itemNewMeasLoc.Caption = "New\n" + appSettingsShared.MeasLocKeyword;
            }
        }

        /// <summary>
        /// Replaces the recent-project popup entries. Old entries are removed from
        /// ribbonControl.Items, the popup links and the tracking list are cleared, and then one
        /// entry per ContextItem is added in list order. AddProjectPage must have created
        /// _recentProjectItems first. An empty list leaves the popup with no entries. Each entry's
        /// Id is its list position, so two projects get Ids 0 and 1.
        /// </summary>
        public void UpdateRecentProjectItems( List<ContextItem> recentProjects ) {
            foreach (BarButtonItem oldItem in _recentProjectItems) {
                ribbonControl.Items.Remove( oldItem );
            }
            recentProjectsPopupMenu.ItemLinks.Clear();
            _recentProjectItems.Clear();

            for (int i = 0; i < recentProjects.Count; i++) {
                ContextItem contextItem = recentProjects[i];
                BarButtonItem barButtonItem = new BarButtonItem();
                barButtonItem.Caption = contextItem.Name;
                barButtonItem.Id = i;
                barButtonItem.Tag = contextItem;
                barButtonItem.ItemClick += projectDropDownItemClick;

                ribbonControl.Items.Add( barButtonItem );
                recentProjectsPopupMenu.ItemLinks.Add( barButtonItem );
                _recentProjectItems.Add( barButtonItem );
            }
        }

        /// <summary>
        /// Rebuilds the Add Text popup. A Manage Templates entry with a fresh Guid and Id 0 always
        /// comes first, followed by one entry per template with Id i + 1; two templates give Ids 0,
        /// 1 and 2 and three popup entries. AddProjectPage must have created
        /// _textSlideTemplateItems and _itemAddText first.
        /// </summary>
        public void UpdateTemplateItems( List<ContextItem> templates ) {
            foreach (BarButtonItem oldItem in _textSlideTemplateItems) {
                ribbonControl.Items.Remove( oldItem );
            }

            ContextItem contextItem = new ContextItem( Properties.Resources.ID_ManageTemplates, Guid.NewGuid() );
            templatePopupMenu.ItemLinks.Clear();
            _textSlideTemplateItems.Clear();

            BarButtonItem barButtonItem = new BarButtonItem();
            barButtonItem.Caption = contextItem.Name;
            barButtonItem.Id = 0;
            barButtonItem.Tag = contextItem;
            barButtonItem.ItemClick += templateDropDownItemClick;
            ribbonControl.Items.Add( barButtonItem );
            templatePopupMenu.ItemLinks.Add( barButtonItem );
            _textSlideTemplateItems.Add( barButtonItem );

            for (int i = 0; i < templates.Count; i++) {
                contextItem = templates[i];
                barButtonItem = new BarButtonItem();
                barButtonItem.Caption = contextItem.Name;
                barButtonItem.Id = i + 1;
                barButtonItem.Tag = contextItem;
                barButtonItem.ItemClick += templateDropDownItemClick;
                ribbonControl.Items.Add( barButtonItem );
                templatePopupMenu.ItemLinks.Add( barButtonItem );
                _textSlideTemplateItems.Add( barButtonItem );
            }

            // With no templates the button becomes a plain button, so its popup, which then holds
            // only the manage entry, is not offered; any template switches the arrow back on.
            if (templates.Count <= 0) {
                _itemAddText.ButtonStyle = BarButtonStyle.Default;
            } else {
                _itemAddText.ButtonStyle = BarButtonStyle.DropDown;
            }
        }

        /// <summary>
        /// Presses exactly one of the two camera-view buttons to match cameraView; any value other
        /// than Configure selects Review. _disableProcessing is held during the changes so that, if
        /// changing Down leads into cameraViewItemClick, that handler returns without forwarding
        /// anything.
        /// </summary>
        public void SetCameraView( enCameraView cameraView ) {
            _disableProcessing = true;
            if (cameraView == enCameraView.Configure) {
                _itemMonitoring_CameraConfig.Down = true;
                _itemMonitoring_CameraReview.Down = false;
            } else {
                _itemMonitoring_CameraConfig.Down = false;
                _itemMonitoring_CameraReview.Down = true;
            }
            _disableProcessing = false;
        }

        /// <summary>
        /// The click handler for the two camera-view Check buttons; clicks arriving while the flag
        /// is set are dropped. Otherwise it releases the other button, so at most one stays
        /// pressed, and then calls itemClick, which reports the clicked button's own Down state.
        /// For example, clicking Review until it is pressed sends Camera_Review with True and
        /// releases Configure.
        /// </summary>
        private void cameraViewItemClick( object sender, ItemClickEventArgs e ) {
            if (_disableProcessing) {
                return;
            }

            _disableProcessing = true;
            if (e.Item == _itemMonitoring_CameraConfig) {
                _itemMonitoring_CameraReview.Down = false;
            } else {
                _itemMonitoring_CameraConfig.Down = false;
            }
            _disableProcessing = false;

            // The click is forwarded only after the flag is cleared; the flag guards just the Down
            // change on the other button.
            itemClick( sender, e );
        }

        /// <summary>
        /// Sets the trigger toggle's pressed state from code with the flag raised, so
        /// triggerEnableClick ignores any click this may produce and nothing is sent back through
        /// _ard.
        /// </summary>
        public void SetTriggerState( bool active ) {
            _disableProcessing = true;
            _itemTriggerEnable.Down = active;
            _disableProcessing = false;
        }

        /// <summary>
        /// Takes effect until the next PopulateMotionMonitor, where AddTriggerItems copies Enabled
        /// from the ActionItem.
        /// </summary>
        public void EnableSetTrigger( bool enabled ) {
            _itemTriggerEnable.Enabled = enabled;
        }

        /// <summary>
        /// Forwards a trigger-toggle click through itemClick with the flag held for the whole
        /// callback. While it is held, further trigger or camera-view clicks are dropped; a
        /// SetTriggerState call made from inside the callback clears the flag before this handler
        /// does.
        /// </summary>
        private void triggerEnableClick( object sender, ItemClickEventArgs e ) {
            if (_disableProcessing) {
                return;
            }

            _disableProcessing = true;
            itemClick( sender, e );
            _disableProcessing = false;
        }
    }
}
