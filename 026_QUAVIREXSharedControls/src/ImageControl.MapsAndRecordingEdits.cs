/*
 * Supplies the ImageControl's region masks, threshold mapping, snapshot menu, recording-edit menu,
 * filter menus and the toggles for the calibrated motion map, uncalibrated motion map and phase
 * map. Most features follow one pattern. An Allow member records whether the feature may appear
 * and re-lays out the panel once the controls are initialized. An Enable member drives the
 * button's Enable/Disable/Inactive state. A click handler ignores Inactive buttons and then raises
 * an event or calls a stored delegate. The three map displays share _motionMapState,
 * _motionMapState_Uncal and _phaseMapState: turning the motion maps on makes the other map buttons
 * Inactive, and turning them off re-enables those buttons as their Allow flags permit. The
 * threshold editor is created on first use and then reused, and it works on the same
 * _thresholdContainer that this control exposes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ImageAccess;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Common;
using QUAVIREX.Common.DICOS;
using QUAVIREX.Common.Registration;
using QUAVIREX.Common.UI;
using QUAVIREX.Common.UI.ControlsDevX;
using QUAVIREX.Common.UI.ControlsWinTouch;
using LorraRex;

namespace QUAVIREX.Shared.Controls
{
    public partial class ImageControl
    {

        /// <summary>
        /// Clears the region of whichever set type is being edited and tells listeners. The event
        /// is picked by _regionEditType: Amplification and Mapping have their own events, and every
        /// other type raises MappingRegionUncalChanged.
        /// </summary>
        public void ClearRegion()
        {
            _annotationContainer.ClearRegion(_regionEditType);
            _isActiveRegionSegment = false;
            // The default sense is read back from the container after the clear, so listeners
            // receive the value for the now-empty region rather than the one held before.
            _regionDefaultSense = _annotationContainer.GetDefaultRegionSense(_regionEditType);
            if (_regionEditType == enRegionSetType.Amplification)
                AmplifyRegionChanged?.Invoke(this, _regionEditActive, _isActiveRegionSegment, _regionDefaultSense);
            else if (_regionEditType == enRegionSetType.Mapping)
                MappingRegionChanged?.Invoke(this, _regionEditActive, _isActiveRegionSegment, _regionDefaultSense);
            else
                MappingRegionUncalChanged?.Invoke(this, _regionEditActive, _isActiveRegionSegment, _regionDefaultSense);
        }

        /// <summary>
        /// Returns the amplification mask as bytes for a width by height image, or null when the
        /// segmented-object path yields no bitmap. Callers must handle the null.
        /// </summary>
        public byte[] GetAmplifyRegion(ushort width, ushort height)
        {
            // When segmented objects define the amplification region, the drawn annotation region
            // is ignored entirely, and the mask uses the container's default sense for the
            // amplification region.
            if (UseSegmnetedObjectsAsAmpRegion)
            {
                (Bitmap bmp, Bitmap alarms) = SegmentedObjectManager.Instance.CreateJointMask(enRegionSetType.Amplification, _annotationContainer.GetDefaultRegionSense(enRegionSetType.Amplification), width, height);
                if (bmp != null)
                {
                    // Clone crops the joint mask to the requested width and height and converts it
                    // to 32-bit ARGB before ImageFileAccess.ImageMask turns it into bytes. The
                    // joint mask must be at least that size, because Bitmap.Clone throws for a
                    // rectangle outside the bitmap.
                    return ImageFileAccess.ImageMask(bmp.Clone(new System.Drawing.Rectangle(0, 0, width, height), PixelFormat.Format32bppArgb));
                }
                return null;
            }
            // Without segmented objects, the mask comes from the drawn annotation regions for the
            // amplification set type.
            return _annotationContainer.ComputeRegionMask(enRegionSetType.Amplification, width, height);
        }

        /// <summary>
        /// Returns the region (as a byte stream) that defines the area of the map that is bright or not rendered
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public byte[] GetMapRegion(ushort width, ushort height)
        {
            // Same two paths as GetAmplifyRegion, for the Mapping set type: a segmented-object
            // joint mask cropped to width by height, or the annotation container's computed mask.
            if (UseSegmnetedObjectsAsMapRegion)
            {
                (Bitmap bmp, Bitmap alarms) = SegmentedObjectManager.Instance.CreateJointMask(enRegionSetType.Mapping, _annotationContainer.GetDefaultRegionSense(enRegionSetType.Mapping), width, height);
                // A null joint mask bitmap gives a null result instead of falling back to the
                // annotation regions.
                if (bmp != null)
                {
                    return ImageFileAccess.ImageMask(bmp.Clone(new System.Drawing.Rectangle(0, 0, width, height), PixelFormat.Format32bppArgb));
                }
                return null;
            }
            return _annotationContainer.ComputeRegionMask(enRegionSetType.Mapping, width, height);
        }

        /// <summary>
        /// Returns the region (as a byte stream) that defines the area of the map that is bright or not rendered
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public byte[] GetMapUncalRegion(ushort width, ushort height)
        {
            // Same as GetMapRegion but for Mapping_Uncal, with its own flag choosing the
            // segmented-object path.
            if (UseSegmnetedObjectsAsMapRegionUncal)
            {
                (Bitmap bmp, Bitmap alarms) = SegmentedObjectManager.Instance.CreateJointMask(enRegionSetType.Mapping_Uncal, _annotationContainer.GetDefaultRegionSense(enRegionSetType.Mapping_Uncal), width, height);
                if (bmp != null)
                {
                    return ImageFileAccess.ImageMask(bmp.Clone(new System.Drawing.Rectangle(0, 0, width, height), PixelFormat.Format32bppArgb));
                }
                return null;
            }
            return _annotationContainer.ComputeRegionMask(enRegionSetType.Mapping_Uncal, width, height);
        }

        /// <summary>
        /// The ThresholdEditor is constructed with this same container instance, so values set in
        /// the editor dialog are what this property and GetThresholdMapping return.
        /// </summary>
        public ThresholdContainer ThresholdContainer
        {
            get { return _thresholdContainer; }
        }

        /// <summary>
        /// Enables/disables the Adjust Threshold button.  Use this to programatically control
        /// the threshold adjustments.
        /// 
        /// Note that this will not force thresholding - thresholding itself is controlled
        /// outside of ImageControl.
        /// 
        /// Note that this won't allow thresholding - use AdjustImageControlPanel() to perform
        /// state manipulation of the button.
        /// </summary>
        public bool AllowThresholdMappingEditing
        {
            // Acts only on a real change. Before the image controls are initialized, only the flag
            // and the button are updated and the panel is not re-laid out.
            set
            {
                if (_allowThresholdMappingEditing != value)
                {
                    _allowThresholdMappingEditing = value;

                    if (_allowThresholdMappingEditing)
                    {
                        buttonAdjustThresholdMapping.Reenable();
                    }
                    else
                    {
                        buttonAdjustThresholdMapping.Disable();
                    }

                    if (_imageControlsInitialized)
                    {
                        this.AdjustImageControlPanel();
                    }
                }
            }
        }

        /// <summary>
        /// The button's Disable state is used to mean thresholding is on. For example, active =
        /// true sets Disable, and ThresholdingActive then reports true.
        /// </summary>
        public void ThresholdMappingActive(bool active)
        {
            if (active)
                buttonAdjustThresholdMapping.SetState(enEnableDisableButtonState.Disable);
            else
                buttonAdjustThresholdMapping.SetState(enEnableDisableButtonState.Enable);
        }

        /// <summary>
        /// Handle user clicking the Adjust Threshold button
        ///     also called when no ROI is defined (use entire image)
        /// </summary>
        private void AdjustThresholdMapping_Click()
        {
            // An Inactive button means the feature is unavailable, so the click does nothing.
            if (buttonAdjustThresholdMapping.CurrentState == enEnableDisableButtonState.Inactive) return;

            // the image from the parent form may not match the image in the ImageControl
            // because the autoequalize was applied, so the parent form may supply
            // the image to threshold.
            byte[] img = null;
            // The parent form's image is preferred. If there is no callback, or it returns null,
            // the image shown in the zoom-pan view is used. An empty array counts as an image
            // here, unlike PerformAutoThreshold.
            if(NeedThresholdImage != null)
                img = NeedThresholdImage();
            if (img == null)
                img = imageZoomPan.GetCurrentImage();

            if (img == null) return;

            // The editor is created once and reused, so its state lasts across openings of the
            // dialog.
            if (_thresholdEditor == null)
            {
                _thresholdEditor = new ThresholdEditor(_thresholdContainer, _imageProvider, _bcd, _currentBrightness, _grpd, _touchUIMode);
            }
            // The image must be handed over before the dialog is shown, because the dialog works
            // on whatever data was last set.
            _thresholdEditor.SetData(img);

            var form = GetParentForm(this);
            // EDGE-798, location of Threshold Form not in correct location
            _thresholdEditor.Location = new System.Drawing.Point(form.Location.X + 445, form.Location.Y + 25);

            // ShowDialog is modal, so the button update below runs only after the user closes the
            // editor.
            _thresholdEditor.ShowDialog(form);

            // The button follows the result. A container still at its defaults means no
            // thresholding, so the button is set to Enable. Any other values mean thresholding is
            // in effect, so it is set to Disable.
            if (_thresholdContainer.IsDefault())
            {
                buttonAdjustThresholdMapping.SetState(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonAdjustThresholdMapping.SetState(enEnableDisableButtonState.Disable);
            }
        }

        /// <summary>
        /// Programmatically remove the threshold mapping.
        /// 
        ///  called by CommandParams.Clear (see CmmdBrightness.cs)
        /// </summary>
        public void ClearMapping()
        {
            // Resets the container to its defaults and updates an already-created editor so it
            // shows the reset values. ThresholdChanged is raised whether or not a container
            // exists.
            if (_thresholdContainer != null)
            {
                _thresholdContainer.Reset();
            }
            if (_thresholdEditor != null)
            {
                _thresholdEditor.UpdateEditor(_thresholdContainer);
            }

            if (ThresholdChanged != null)
                ThresholdChanged(this);
        }

        /// <summary>
        /// Return the threshold settings.
        /// 
        /// Called by CmmdBrightness.cs for passing parameters.
        /// </summary>
        /// <param name="low"></param>
        /// <param name="high"></param>
        public void GetThresholdMapping(out int low, out int high, out ThresholdSetMode setBy)
        {
            // Reads straight from the container, so _thresholdContainer must be non-null when this
            // is called.
            low = _thresholdContainer.ThresholdLow;
            high = _thresholdContainer.ThresholdHigh;
            setBy = _thresholdContainer.ThresholdSetBy;
        }

        /// <summary>
        /// Computes thresholds automatically without showing the dialog. Here a null or empty image
        /// from the parent callback falls back to the zoom-pan image, and if both are missing
        /// nothing changes.
        /// </summary>
        public void PerformAutoThreshold()
        {
            byte[] img = null;
            if (NeedThresholdImage != null)
                img = NeedThresholdImage();
            if ((img == null) || (img.Length == 0))
                img = imageZoomPan.GetCurrentImage();
            if ((img == null) || (img.Length == 0)) return;

            if (_thresholdEditor == null)
            {
                _thresholdEditor = new ThresholdEditor(_thresholdContainer, _imageProvider, _bcd, _currentBrightness, _grpd, _touchUIMode);
            }
            // SetData must come before PerformAutoCalcs, because the calculation runs on the data
            // last given to the editor.
            _thresholdEditor.SetData(img);
            _thresholdEditor.PerformAutoCalcs();

            // Disable marks thresholding as active, which is the state OnThresholdClicked later
            // reads to decide on a reset.
            buttonAdjustThresholdMapping.SetState(enEnableDisableButtonState.Disable);
        }

        /// <summary>
        /// The button works as a toggle. In the Enable state a click runs the automatic threshold
        /// and moves the button to Disable. In the Disable state a click resets the editor and
        /// moves it back to Enable.
        /// </summary>
        private void OnThresholdClicked()
        {
            if (buttonAdjustThresholdMapping.CurrentState == enEnableDisableButtonState.Inactive)
                return;

            if (buttonAdjustThresholdMapping.CurrentState == enEnableDisableButtonState.Enable)
            {
                PerformAutoThreshold();
            }
            else
            {
                byte[] img = null;
                if (NeedThresholdImage != null)
                    img = NeedThresholdImage();
                // Only null triggers the zoom-pan fallback here. An empty array from the callback
                // is passed on to the editor.
                if (img == null)
                    img = imageZoomPan.GetCurrentImage();
                // With no image at all, the reset is skipped and the button keeps its Disable
                // state.
                if (img != null)
                {
                    if (_thresholdEditor == null)
                    {
                        _thresholdEditor = new ThresholdEditor(_thresholdContainer, _imageProvider, _bcd, _currentBrightness, _grpd, _touchUIMode);
                    }

                    _thresholdEditor.SetData(img);
                    _thresholdEditor.PerformReset();
                    buttonAdjustThresholdMapping.SetState(enEnableDisableButtonState.Enable);
                }
            }
        }

        /// <summary>
        /// True for both Disable and Inactive, so an unavailable button also reads as thresholding
        /// active.
        /// </summary>
        public bool ThresholdingActive
        {
            get { return buttonAdjustThresholdMapping.CurrentState != enEnableDisableButtonState.Enable; }
        }

        public bool ThresholdEditingActive
        {
            get { return _thresholdEditActive; }
        }

        /// <summary>
        /// Acts only on a change, and re-lays out the panel only after the image controls are
        /// initialized.
        /// </summary>
        public bool AllowQuickGif
        {
            get { return _allowQuickGif; }
            set
            {
                if (_allowQuickGif != value)
                {
                    _allowQuickGif = value;

                    if (_imageControlsInitialized)
                    {
                        this.AdjustImageControlPanel();
                    }
                }
            }
        }

        /// <summary>
        /// Write-only. It changes only the button image between its Active and Disabled images, not
        /// the button's enable state.
        /// </summary>
        public bool EnableQuickGif
        {
            set
            {
                _enableQuickGif = value;
                if (_enableQuickGif)
                    buttonQuickGif.SetImage(enButtonState.Active);
                else
                    buttonQuickGif.SetImage(enButtonState.Disabled);
            }
        }

        /// <summary>
        /// The save delegate is kept only while saving is allowed. Clearing it makes the snapshot
        /// Save and Report items do nothing, because both check _gcid for null.
        /// </summary>
        public void AllowSaveImage(bool enable, ImageSaveDelegate gcid)
        {
            _allowSaveImage = enable;
            if (_allowSaveImage)
            {
                // _gcid is set because the UI is where it can get all the appropriate parameters
                _gcid = gcid;
            }
            else
            {
                _gcid = null;
            }
        }

        /// <summary>
        /// Toggles the save button between re-enabled and disabled. The Allow flag and the delegate
        /// are not changed.
        /// </summary>
        public bool EnableSaveImage
        {
            set
            {
                _enableSaveImage = value;
                if (_enableSaveImage)
                {
                    buttonSaveImage.Reenable();
                }
                else
                {
                    buttonSaveImage.Disable();
                }
            }
        }

        private void OnSnapshot()
        {
            System.Drawing.Point p = System.Windows.Forms.Cursor.Position;
            // The menu opens at the mouse's screen position. The showDelOpts argument is passed as
            // true.
            ShowScreenShotContextMenuStrip(p.X, p.Y, true);
        }

        public void ShowScreenShotContextMenuStrip(int x, int y, bool showDelOpts)
        {
            // A new menu is built every time it is shown. In touch mode it gets an 18-pixel font
            // so the items are easier to tap.
            ContextMenuStrip ctx = new ContextMenuStrip();
            if (_touchUIMode)
            {
                ctx.Font = new Font(new FontFamily("Segoe UI"), 18, FontStyle.Regular, GraphicsUnit.Pixel);
            }

            var copyMenu = new ToolStripMenuItem("Copy", new Bitmap(QUAVIREX.Shared.Controls.Properties.Resources.copy_16), OnSnapshotCopy);
            ctx.Items.Add(copyMenu);

            var saveMenu = new ToolStripMenuItem("Save to Current Collection", new Bitmap(QUAVIREX.Shared.Controls.Properties.Resources.save_16), OnSnapshotSave);
            ctx.Items.Add(saveMenu);

            var reportMenu = new ToolStripMenuItem("Save to Report", new Bitmap(QUAVIREX.Shared.Controls.Properties.Resources.report_16), OnSaveToReport);
            ctx.Items.Add(reportMenu);

            // x and y are screen coordinates, which is why the caller passes Cursor.Position
            // directly.
            ctx.Show(x, y);
        }

        private void OnSnapshotCopy( object sender, EventArgs e)
        {
            // The annotated image is rendered with a null argument, and the result goes straight
            // to the clipboard.
            Clipboard.SetImage(GetAnnotatedImage(null));
        }

        private void OnSnapshotSave(object sender, EventArgs e)
        {
            if (_gcid != null)
            {
                // The second argument tells the delegate where to save: false here for the current
                // collection, true in OnSaveToReport for the report.
                _gcid(GetAnnotatedImage(null), false);
            }
        }

        private void OnSaveToReport(object sender, EventArgs e)
        {
            if (_gcid != null)
            {
                _gcid(GetAnnotatedImage(null), true);
            }
        }

        /// <summary>
        /// Only records the flag. The edit button's enabled state is controlled by
        /// EnableEditRecording.
        /// </summary>
        public void AllowEditRecording(bool enable)
        {
            _allowEditRecording = enable;
        }

        /// <summary>
        /// Enabling or disabling editing also resets the trim toggle to false, so the next accepted
        /// trim click sends true.
        /// </summary>
        public bool EnableEditRecording
        {
            set
            {
                _enableEditRecording = value;
                buttonEditRecording.Enabled = value;
                _trimModeState = false;
            }
        }

        private void OnButtonEditRecording()
        {
            // Both the enable flag and the button state must allow editing before the menu opens.
            if (!_enableEditRecording) return;

            if (buttonEditRecording.CurrentState == enEnableDisableButtonState.Inactive) return;

            System.Drawing.Point p = System.Windows.Forms.Cursor.Position;
            ShowEditContextMenuStrip(p.X, p.Y);
        }

        /// <summary>
        /// Builds the edit menu with icons taken by position from the provider's image list: 0 for
        /// trim, 1 for rotate, 2 for crop and 3 for stabilize. The list must hold at least four
        /// images. Each item's Enabled value comes from its own flag.
        /// </summary>
        public void ShowEditContextMenuStrip(int x, int y)
        {
            ContextMenuStrip ctx = new ContextMenuStrip();
            if (_touchUIMode)
            {
                ctx.Font = new Font(new FontFamily("Segoe UI"), 18, FontStyle.Regular, GraphicsUnit.Pixel);
            }

            var trimMenu = new ToolStripMenuItem(QUAVIREX.Shared.Controls.Properties.Resources.ctx_Trim, _imageProvider.EditRecordingImageList.Images[0]);
            trimMenu.Click += new EventHandler(TrimRecording_Click);
            trimMenu.Enabled = _enableTrim;
            ctx.Items.Add(trimMenu);

            // EDGE-6294: PhAST: Stab locked ROI: stabilization does not support ROIs
            if (!_annotationContainer.LockedRoisPresent)
            {
                // The rotate item is added only when no locked ROIs are present, so in that case
                // the menu has three items.
                var rotateMenu = new ToolStripMenuItem(QUAVIREX.Shared.Controls.Properties.Resources.ctx_Rotate, _imageProvider.EditRecordingImageList.Images[1]);
                rotateMenu.Click += new EventHandler(RotateRecording_Click);
                rotateMenu.Enabled = _enableRotate;
                ctx.Items.Add(rotateMenu);
            }

            var cropMenu = new ToolStripMenuItem(QUAVIREX.Shared.Controls.Properties.Resources.ctx_Crop, _imageProvider.EditRecordingImageList.Images[2]);
            cropMenu.Click += new EventHandler(CropRecording_Click);

            // Called while the crop item is built, before its Enabled value is set from
            // _enableCrop.
            GetCurrentVisibleImagePixelRectangle();

            cropMenu.Enabled = _enableCrop;

            ctx.Items.Add(cropMenu);

            var stabMenu = new ToolStripMenuItem(QUAVIREX.Shared.Controls.Properties.Resources.ctx_Stabilize, _imageProvider.EditRecordingImageList.Images[3]);
            stabMenu.Click += new EventHandler(StabilizeRecording_Click);
            // EDGE-2610,11
            stabMenu.Enabled = _enableStabilize;
            ctx.Items.Add(stabMenu);

            // Show the pop-up, but only if there are some items to show.
            if (ctx.Items.Count > 0)
            {
                ctx.Show(x, y);
            }
        }

        /// <summary>
        /// Each accepted click flips _trimModeState, and TrimRequest receives the new value.
        /// Starting from false, the first click sends true and the second sends false.
        /// </summary>
        private void TrimRecording_Click(object sender, EventArgs e)
        {
            // only allow the trim to occur when editing is allowed
            if (!_enableEditRecording) return;

            // only allow when the edit button has been hit
            if (buttonEditRecording.CurrentState == enEnableDisableButtonState.Inactive) return;

            // The flip happens before the Enabled check below, so it also takes place on the path
            // that shows the message box.
            _trimModeState = !_trimModeState;

            if (!buttonEditRecording.Enabled)
            {
                MessageBox.Show("Please try again when editing is allowed");
            }
            else
            {
                if (TrimRequest != null)
                    TrimRequest(this, _trimModeState);
            }
        }

        /// <summary>
        /// Passes the request to RotateRequest subscribers after the same two checks that trim
        /// uses.
        /// </summary>
        private void RotateRecording_Click(object sender, EventArgs e)
        {
            // only allow the rotate to occur when editing is allowed
            if (!_enableEditRecording) return;

            // only allow when the edit button has been hit
            if (buttonEditRecording.CurrentState == enEnableDisableButtonState.Inactive) return;

            if (RotateRequest != null)
                RotateRequest(this);
        }

        /// <summary>
        /// Passes the request to CropRequest subscribers after the same two checks that trim uses.
        /// </summary>
        private void CropRecording_Click(object sender, EventArgs e)
        {
            // only allow the crop to occur when editing is allowed
            if (!_enableEditRecording) return;

            // only allow when the edit button has been hit
            if (buttonEditRecording.CurrentState == enEnableDisableButtonState.Inactive) return;

            if (CropRequest != null)
                CropRequest(this);
        }

        /// <summary>
        /// Besides the general edit checks, stabilizing also requires _enableStabilize, the same
        /// flag that sets whether the menu item is enabled.
        /// </summary>
        private void StabilizeRecording_Click(object sender, EventArgs e)
        {
            // only allow the stabilize to occur when editing is allowed
            if (!_enableEditRecording) return;
            // EDGE-4234: PHAST: alarm overlay does not match selected image.
            // don't allow stab if user allows alarm overlay, as it shifts the underly image when its stabbed on
            if (!_enableStabilize) return;

            // only allow when the edit button has been hit
            if (buttonEditRecording.CurrentState == enEnableDisableButtonState.Inactive) return;

            if (StabilizeRequest != null)
                StabilizeRequest(this);
        }

        /// <summary>
        /// Write-only. It records permission only and does not change the filter button.
        /// </summary>
        public bool AllowFiltering
        {
            set { _allowFilter = value; }
        }

        /// <summary>
        /// Setting this re-enables or disables the filter button, and the getter returns the stored
        /// flag.
        /// </summary>
        public bool EnableFiltering
        {
            get { return _enableFilter; }
            set
            {
                _enableFilter = value;
                if (_enableFilter)
                {
                    buttonFilter.Reenable();
                }
                else
                {
                    buttonFilter.Disable();
                }
            }
        }

        /// <summary>
        /// Write-only. It re-enables or disables the filter wizard button.
        /// </summary>
        public bool EnableFilterWizard
        {
            set
            {
                _enableFilterWizard = value;
                if (_enableFilterWizard)
                {
                    buttonFilterWizard.Reenable();
                }
                else
                {
                    buttonFilterWizard.Disable();
                }
            }
        }

        /// <summary>
        /// Raises FilterRequest unless the filter button is Inactive.
        /// </summary>
        private void Filter_Click(object sender, EventArgs e)
        {
            if (buttonFilter.CurrentState == enEnableDisableButtonState.Inactive) return;

            if (FilterRequest != null)
            {
                FilterRequest(this);
            }
        }

        /// <summary>
        /// Opens the filter wizard menu at the mouse's screen position.
        /// </summary>
        private void OnFilterWizardClick()
        {
            System.Drawing.Point p = System.Windows.Forms.Cursor.Position;
            ShowFilterContextMenuStrip(p.X, p.Y);
        }

        /// <summary>
        /// Fills two parallel lists, names and actions, in this order: ROI, Map, one entry per
        /// segmented object, then Settings. For example, two segmented objects give five items.
        /// Each item's Tag holds its action, which filterContext_Click reads.
        /// </summary>
        public void ShowFilterContextMenuStrip(int x, int y)
        {
            ContextMenuStrip ctx = new ContextMenuStrip();
            if (_touchUIMode)
            {
                ctx.Font = new Font(new FontFamily("Segoe UI"), 18, FontStyle.Regular, GraphicsUnit.Pixel);
            }

            List<SegmentedObject> segList = new List<SegmentedObject>();
            // Without a segmented-object callback the list stays empty, so only the fixed entries
            // appear.
            if (_csd != null)
            {
                segList = _csd();
            }

            List<string> menuItemNames = new List<string>();
            List<object> menuItemActions = new List<object>();
            menuItemNames.Add(QUAVIREX.Shared.Controls.Properties.Resources.ctx_ROI);
            menuItemActions.Add(enFilterMenuAction.ROI);
            menuItemNames.Add(QUAVIREX.Shared.Controls.Properties.Resources.ctx_Map);
            menuItemActions.Add(enFilterMenuAction.MotionMap);
            foreach (SegmentedObject so in segList)
            {
                menuItemNames.Add(so.Name);
                menuItemActions.Add(so);
            }
            menuItemNames.Add(QUAVIREX.Shared.Controls.Properties.Resources.ID_Settings);
            menuItemActions.Add(enFilterMenuAction.Options);
            for (int i = 0; i < menuItemNames.Count; i++)
            {
                ToolStripMenuItem menuItem;
                // Fixed actions get an icon from the provider. Segmented objects are shown by name
                // without an icon.
                if (menuItemActions[i] is enFilterMenuAction)
                {
                    menuItem = new ToolStripMenuItem(menuItemNames[i], _imageProvider.FilterImage((enFilterMenuAction)menuItemActions[i]));
                    // The ROI entry is shown but disabled when the annotation container has no
                    // ROIs.
                    if (((enFilterMenuAction)menuItemActions[i] == enFilterMenuAction.ROI) && (this.AnnotationContainer.GetROIs().Count == 0))
                    {
                        menuItem.Enabled = false;
                    }
                }
                else
                {
                    menuItem = new ToolStripMenuItem(menuItemNames[i], null);
                }
                menuItem.Tag = menuItemActions[i];
                menuItem.Click += new EventHandler(filterContext_Click);
                ctx.Items.Add(menuItem);
            }

            ctx.Show(x, y);
        }

        /// <summary>
        /// A fixed action raises FilterWizardRequest once, as (action, null). A segmented object
        /// raises it twice: first as (MotionMap, object), then, because the second if is not an
        /// else, as (object, null).
        /// </summary>
        private void filterContext_Click(object sender, EventArgs e)
        {
            if (buttonFilterWizard.CurrentState == enEnableDisableButtonState.Inactive) return;

            // Assumes the sender is a ToolStripMenuItem, which holds for every item built in
            // ShowFilterContextMenuStrip.
            ToolStripMenuItem menuSelect = sender as ToolStripMenuItem;
            object filterAction = menuSelect.Tag;
            if (filterAction is SegmentedObject)
            {
                if (FilterWizardRequest != null)
                {
                    FilterWizardRequest(enFilterMenuAction.MotionMap, filterAction);
                }
            }
            if (FilterWizardRequest != null)
            {
                FilterWizardRequest(filterAction, null);
            }
        }

        /// <summary>
        /// Forwards the limit to each preferences control that exists. Controls not yet created are
        /// skipped by the null-conditional calls, including the phase map's, which is stored as
        /// _phaseMapPrefsControl_Uncal.
        /// </summary>
        public void LimitMapFmax(bool limit, float fmax = 0)
        {
            _motionMapPrefsControl?.LimitMapFmax(limit, fmax);
            _motionMapPrefsControl_Uncal?.LimitMapFmax(limit, fmax);
            _phaseMapPrefsControl_Uncal?.LimitMapFmax(limit, fmax);
        }

        /// <summary>
        /// Acts only on a change. When the map is disallowed while it is showing, _mmd is cleared
        /// first, so the toggle-off through OnMotionMapClick does not notify the old delegate. That
        /// toggle also happens only if OnMotionMapClick's ignore, enable and phase-map checks let
        /// it through.
        /// </summary>
        public void AllowMotionMap(bool enable, MotionMapStateChangeDelegate mmd)
        {
            if (_allowMotionMap != enable)
            {
                _allowMotionMap = enable;
                if (_allowMotionMap)
                {
                    _mmd = mmd;
                }
                else
                {
                    _mmd = null;
                    if (_motionMapState)
                    {
                        OnMotionMapClick();
                    }
                }

                if (_imageControlsInitialized)
                {
                    this.AdjustImageControlPanel();
                }

                // The button's history is reset after every change of permission.
                buttonMotionMap.ResetHistory();
            }
        }

        /// <summary>
        /// Same pattern as AllowMotionMap, for the uncalibrated map and its own delegate, flags and
        /// button.
        /// </summary>
        public void AllowMotionMap_Uncal(bool enable, MotionMapStateChangeDelegate_Uncal mmd_Uncal)
        {
            if (_allowMotionMap_Uncal != enable)
            {
                _allowMotionMap_Uncal = enable;
                if (_allowMotionMap_Uncal)
                {
                    _mmd_Uncal = mmd_Uncal;
                }
                else
                {
                    _mmd_Uncal = null;
                    if (_motionMapState_Uncal)
                    {
                        OnMotionMapClick_Uncal();
                    }
                }

                if (_imageControlsInitialized)
                {
                    this.AdjustImageControlPanel();
                }

                buttonMotionMap_Uncal.ResetHistory();
            }
        }

        /// <summary>
        /// Enabling is refused while another map is showing. Disabling is always accepted. Any
        /// accepted change hides the preferences control and turns the map display off without
        /// calling _mmd. If the map is not allowed, the flag is forced back to false and the button
        /// made Inactive, whatever value was set.
        /// </summary>
        public bool EnableMotionMap
        {
            get { return _enableMotionMap; }
            set
            {
                if (_enableMotionMap != value)
                {

                    // don't allow enabling calibrated map when uncalibrated map is active,
                    // when a phase map is active or when an external map is shown
                    if (_motionMapState_Uncal || _phaseMapState || imageZoomPan.ExternalMapState)
                    {
                        if (value)
                        {
                            return;
                        }
                    }

                    // Stored before the allow check so the branches below can read it. The
                    // disallowed branch then overrides it.
                    _enableMotionMap = value;             // EDGE-897

                    if (!_allowMotionMap)
                    {
                        _enableMotionMap = false;
                        buttonMotionMap.SetState(enEnableDisableButtonState.Inactive);
                    }
                    else if (_enableMotionMap)
                    {
                        buttonMotionMap.SetState(enEnableDisableButtonState.Enable);
                    }
                    else
                    {
                        buttonMotionMap.SetState(enEnableDisableButtonState.Disable);
                    }

                    // The preferences control is created on demand so that it exists before its
                    // Visible property is set.
                    if (_motionMapPrefsControl == null) CreateMotionMapPrefsControl();
                    _motionMapPrefsControl.Visible = false;

                    _motionMapState = false;
                    imageZoomPan.MotionMapState = false;

                    SetMotionMapPrefsControlState();
                }
            }
        }

        /// <summary>
        /// Mirror of EnableMotionMap for the uncalibrated map. Here the blocking states are the
        /// calibrated map, the phase map or an external map.
        /// </summary>
        public bool EnableMotionMap_Uncal
        {
            get { return _enableMotionMap_Uncal; }
            set
            {
                if (_enableMotionMap_Uncal != value)
                {

                    // don't allow enabling uncalibrated map when calibrated map is active,
                    // when a phase map is active or when an external map is shown
                    if (_motionMapState || _phaseMapState || imageZoomPan.ExternalMapState)
                    {
                        if (value)
                        {
                            return;
                        }
                    }

                    _enableMotionMap_Uncal = value;             // EDGE-897

                    if (!_allowMotionMap_Uncal)
                    {
                        _enableMotionMap_Uncal = false;
                        buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Inactive);
                    }
                    else if (_enableMotionMap_Uncal)
                    {
                        buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Enable);
                    }
                    else
                    {
                        buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Disable);
                    }

                    if (_motionMapPrefsControl_Uncal == null) CreateMotionMapPrefsControl_Uncal();
                    _motionMapPrefsControl_Uncal.Visible = false;

                    _motionMapState_Uncal = false;
                    imageZoomPan.MotionMapState_Uncal = false;

                    SetMotionMapPrefsControlState_Uncal();
                }
            }
        }

        /// <summary>
        /// Goes through the same ignore, enable and phase-map checks as a button click, so a call
        /// can have no effect.
        /// </summary>
        public void ToggleMotionMap()
        {
            OnMotionMapClick();
        }

        /// <summary>
        /// Goes through the same checks as a click on the uncalibrated map button.
        /// </summary>
        public void ToggleMotionMap_Uncal()
        {
            OnMotionMapClick_Uncal();
        }

        /// <summary>
        /// While ignoring, the button's state is saved and the button shown Inactive. When ignoring
        /// stops, the saved state is restored. So if another method sets the button in between (for
        /// example to Enable), that change is overwritten by the saved value.
        /// </summary>
        public bool IgnoreMotionMapClick
        {
            get { return _ignoreMotionMapClick; }
            set
            {
                if (_ignoreMotionMapClick != value)
                {
                    _ignoreMotionMapClick = value;

                    if (_ignoreMotionMapClick)
                    {
                        _prevMotionMapButtonState = buttonMotionMap.CurrentState;
                        buttonMotionMap.SetState(enEnableDisableButtonState.Inactive);
                    }
                    else
                    {
                        buttonMotionMap.SetState(_prevMotionMapButtonState);
                    }
                }
            }
        }

        /// <summary>
        /// Same save-and-restore of the button state as IgnoreMotionMapClick, for the uncalibrated
        /// map button.
        /// </summary>
        public bool IgnoreMotionMapClick_Uncal
        {
            get { return _ignoreMotionMapClick_Uncal; }
            set
            {
                if (_ignoreMotionMapClick_Uncal != value)
                {
                    _ignoreMotionMapClick_Uncal = value;

                    if (_ignoreMotionMapClick_Uncal)
                    {
                        _prevMotionMapButtonState_Uncal = buttonMotionMap_Uncal.CurrentState;
                        buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Inactive);
                    }
                    else
                    {
                        buttonMotionMap_Uncal.SetState(_prevMotionMapButtonState_Uncal);
                    }
                }
            }
        }

        /// <summary>
        /// Forces the played image to be shown without the motion map, e.g. when
        /// switching to a recording that has no motion map.
        /// </summary>
        public void ForceMotionMapOff()
        {
            // Skips the checks in OnMotionMapClick and always sets the state to off and the button
            // to Enable. The other map buttons are re-enabled as their Allow flags permit.
            _motionMapState = false;
            buttonMotionMap.SetState(enEnableDisableButtonState.Enable);

            if (_allowMotionMap_Uncal)
            {
                buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Enable);
            }
            if (_allowPhaseMap)
            {
                buttonPhaseMap.SetState(enEnableDisableButtonState.Enable);
            }

            // Alarm overlay is offered again only when it is allowed, at least one segmented
            // object exists, and alarms are present in the current spectrum and waveform units.
            if (_allowAlarmOverlay && (SegmentedObjectManager.Instance.SegmentedObjects.Count > 0) && SegmentedObjectManager.Instance.AlarmsPresent(_appSettingsShared.UnitsSpectrum, _appSettingsShared.UnitsWaveform))
            {
                buttonAlarmOverlay.SetState(enEnableDisableButtonState.Enable);
            }


            SetMotionMapPrefsControlState();

            // Listeners are told the map is off through the same delegate a click would use.
            if (_mmd != null) _mmd(_motionMapState, false);

            // EDGE-3219: PHAST Autoscaling of Video recordings does not work with mmWave label 
            imageZoomPan.MotionMapState = _motionMapState;
        }

        /// <summary>
        /// Mirror of ForceMotionMapOff for the uncalibrated map. It re-enables the calibrated and
        /// phase buttons as their Allow flags permit.
        /// </summary>
        public void ForceMotionMapOff_Uncal()
        {
            _motionMapState_Uncal = false;
            buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Enable);

            if (_allowMotionMap)
            {
                buttonMotionMap.SetState(enEnableDisableButtonState.Enable);
            }
            if (_allowPhaseMap)
            {
                buttonPhaseMap.SetState(enEnableDisableButtonState.Enable);
            }

            if (_allowAlarmOverlay && (SegmentedObjectManager.Instance.SegmentedObjects.Count > 0) && SegmentedObjectManager.Instance.AlarmsPresent(_appSettingsShared.UnitsSpectrum, _appSettingsShared.UnitsWaveform))
            {
                buttonAlarmOverlay.SetState(enEnableDisableButtonState.Enable);
            }


            SetMotionMapPrefsControlState_Uncal();

            if (_mmd_Uncal != null) _mmd_Uncal(_motionMapState_Uncal, false);

            // EDGE-3219: PHAST Autoscaling of Video recordings does not work with mmWave label 
            imageZoomPan.MotionMapState_Uncal = _motionMapState_Uncal;
        }

        /// <summary>
        /// Toggles the calibrated map unless clicks are ignored, the map is not enabled, or the
        /// phase map is showing.
        /// </summary>
        private void OnMotionMapClick()
        {
            if (_ignoreMotionMapClick) return;

            if (!_enableMotionMap || _phaseMapState)
            {
                return;
            }

            // Button state is the opposite of display state: map on shows Disable, map off shows
            // Enable.
            _motionMapState = !_motionMapState;
            if (!_motionMapState)
            {
                buttonMotionMap.SetState(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonMotionMap.SetState(enEnableDisableButtonState.Disable);
            }

            if (_motionMapPrefsControl == null) CreateMotionMapPrefsControl();

            // While the calibrated map is on, the phase map, uncalibrated map and alarm overlay
            // buttons are made Inactive. This keeps the displays from showing at the same time.
            if (_motionMapState)
            {
                buttonPhaseMap.SetState(enEnableDisableButtonState.Inactive);
                buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Inactive);
                buttonAlarmOverlay.SetState(enEnableDisableButtonState.Inactive);

                ClosePopupControls();

                // The preferences are reset for the current recording, which comes from _grpd.
                // _grpd is called here without a null check, so it must be set.
                _motionMapPrefsControl.ResetForRecording(_grpd());
                _motionMapPrefsControl.Visible = true;
            }
            else
            {
                if (_allowMotionMap_Uncal)
                {
                    buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Enable);
                }
                if (_allowPhaseMap)
                {
                    buttonPhaseMap.SetState(enEnableDisableButtonState.Enable);
                }

                // Alarm overlay returns only when it is allowed and the segmented-object alarm
                // conditions hold, as in ForceMotionMapOff.
                if (_allowAlarmOverlay && (SegmentedObjectManager.Instance.SegmentedObjects.Count > 0) && SegmentedObjectManager.Instance.AlarmsPresent(_appSettingsShared.UnitsSpectrum, _appSettingsShared.UnitsWaveform))
                {
                    buttonAlarmOverlay.SetState(enEnableDisableButtonState.Enable);
                }
            }

            SetMotionMapPrefsControlState();

            if (_mmd != null) _mmd(_motionMapState, false);

            // The zoom-pan view is updated last, after the preferences control and the delegate
            // have seen the new state.
            imageZoomPan.MotionMapState = _motionMapState;
        }

        /// <summary>
        /// Mirror of OnMotionMapClick for the uncalibrated map. The early return checks only the
        /// phase map. The calibrated map is kept out because its button is made Inactive while this
        /// map is on.
        /// </summary>
        private void OnMotionMapClick_Uncal()
        {
            if (_ignoreMotionMapClick_Uncal) return;

            if (!_enableMotionMap_Uncal || _phaseMapState)
            {
                return;
            }

            _motionMapState_Uncal = !_motionMapState_Uncal;
            if (!_motionMapState_Uncal)
            {
                buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Enable);
            }
            else
            {
                buttonMotionMap_Uncal.SetState(enEnableDisableButtonState.Disable);
            }

            if (_motionMapPrefsControl_Uncal == null) CreateMotionMapPrefsControl_Uncal();

            if (_motionMapState_Uncal)
            {
                buttonMotionMap.SetState(enEnableDisableButtonState.Inactive);
                buttonPhaseMap.SetState(enEnableDisableButtonState.Inactive);
                buttonAlarmOverlay.SetState(enEnableDisableButtonState.Inactive);

                ClosePopupControls();

                // As with the calibrated map, _grpd must be set before this map is turned on.
                _motionMapPrefsControl_Uncal.ResetForRecording(_grpd());
                _motionMapPrefsControl_Uncal.Visible = true;
            }
            else
            {
                if (_allowMotionMap)
                {
                    buttonMotionMap.SetState(enEnableDisableButtonState.Enable);
                }
                if (_allowPhaseMap)
                {
                    buttonPhaseMap.SetState(enEnableDisableButtonState.Enable);
                }

                if (_allowAlarmOverlay && (SegmentedObjectManager.Instance.SegmentedObjects.Count > 0) && SegmentedObjectManager.Instance.AlarmsPresent(_appSettingsShared.UnitsSpectrum, _appSettingsShared.UnitsWaveform))
                {
                    buttonAlarmOverlay.SetState(enEnableDisableButtonState.Enable);
                }
            }

            SetMotionMapPrefsControlState_Uncal();

            if (_mmd_Uncal != null) _mmd_Uncal(_motionMapState_Uncal, false);

            imageZoomPan.MotionMapState_Uncal = _motionMapState_Uncal;
        }

        /// <summary>
        /// Hands the overlay to the zoom-pan view, then refreshes the calibrated preferences
        /// control if it has been created, so the controls show values for the new overlay.
        /// </summary>
        public void SetMotionOverlay(Bitmap motionOverlay)
        {
            imageZoomPan.SetMotionOverlay(motionOverlay);

            // EDGE-1028 #30 When loading saved image collection to PhAST, CF SF needs updating
            if (_motionMapPrefsControl != null)
            {
                _motionMapPrefsControl.RefreshUI();
            }
        }

        /// <summary>
        /// Uncalibrated counterpart of SetMotionOverlay. Only the uncalibrated preferences control
        /// is refreshed.
        /// </summary>
        public void SetMotionOverlay_Uncal(Bitmap motionOverlay_Uncal)
        {
            imageZoomPan.SetMotionOverlay_Uncal(motionOverlay_Uncal);

            // EDGE-1028 #30 When loading saved image collection to PhAST, CF SF needs updating
            if (_motionMapPrefsControl_Uncal != null)
            {
                _motionMapPrefsControl_Uncal.RefreshUI();
            }
        }

        /// <summary>
        /// Same pattern as AllowMotionMap. Disallowing while the phase map is showing clears _pmd
        /// first and then toggles the map off through OnPhaseMapClick_Uncal.
        /// </summary>
        public void AllowPhaseMap(bool enable, PhaseMapStateChangeDelegate pmd)
        {
            if (_allowPhaseMap != enable)
            {
                _allowPhaseMap = enable;
                if (_allowPhaseMap)
                {
                    _pmd = pmd;
                }
                else
                {
                    _pmd = null;
                    if (_phaseMapState)
                    {
                        OnPhaseMapClick_Uncal();
                    }
                }

                if (_imageControlsInitialized)
                {
                    this.AdjustImageControlPanel();
                }

                buttonPhaseMap.ResetHistory();
            }
        }

        /// <summary>
        /// Mirror of EnableMotionMap. Enabling is refused while either motion map or an external
        /// map is showing. Any accepted change hides the phase preferences control and turns the
        /// phase display off.
        /// </summary>
        public bool EnablePhaseMap
        {
            get { return _enablePhaseMap; }
            set
            {
                if (_enablePhaseMap != value)
                {

                    // don't allow enabling phase map when calibrated or uncalibrated map is active
                    // or when an external map is shown
                    if (_motionMapState || _motionMapState_Uncal || imageZoomPan.ExternalMapState)
                    {
                        if (value)
                        {
                            return;
                        }
                    }

                    _enablePhaseMap = value;             // EDGE-897

                    if (!_allowPhaseMap)
                    {
                        _enablePhaseMap = false;
                        buttonPhaseMap.SetState(enEnableDisableButtonState.Inactive);
                    }
                    else if (_enablePhaseMap)
                    {
                        buttonPhaseMap.SetState(enEnableDisableButtonState.Enable);
                    }
                    else
                    {
                        buttonPhaseMap.SetState(enEnableDisableButtonState.Disable);
                    }

                    // The phase map's preferences control is stored as _phaseMapPrefsControl_Uncal
                    // and is created by CreatePhaseMapPrefsControl.
                    if (_phaseMapPrefsControl_Uncal == null) CreatePhaseMapPrefsControl();
                    _phaseMapPrefsControl_Uncal.Visible = false;

                    _phaseMapState = false;
                    imageZoomPan.PhaseMapState = false;

                    SetPhaseMapPrefsControlState_Uncal();
                }
            }
        }

        /// <summary>
        /// Passes through the same handler as the phase map button, OnPhaseMapClick_Uncal.
        /// </summary>
        public void TogglePhaseMap()
        {
            OnPhaseMapClick_Uncal();
        }

        /// <summary>
        /// Saves the phase button state while clicks are ignored and restores it afterwards, like
        /// IgnoreMotionMapClick.
        /// </summary>
        public bool IgnorePhaseMapClick
        {
            get { return _ignorePhaseMapClick; }
            set
            {
                if (_ignorePhaseMapClick != value)
                {
                    _ignorePhaseMapClick = value;

                    if (_ignorePhaseMapClick)
                    {
                        _prevPhaseMapButtonState = buttonPhaseMap.CurrentState;
                        buttonPhaseMap.SetState(enEnableDisableButtonState.Inactive);
                    }
                    else
                    {
                        buttonPhaseMap.SetState(_prevPhaseMapButtonState);
                    }
                }
            }
        }
    }
}
