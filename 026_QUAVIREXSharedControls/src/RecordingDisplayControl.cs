/*
 * Shows one recording's metadata and a first-frame preview in a scrolling panel, and lets the user
 * edit focal length, distance, asset speed and notes. SetContext is the entry point. It stores the
 * item, opens the file through ImageFileAccess and reads frame 0, then overlays ROIs and
 * annotations, rotates and crops the frame. It fills the labels through the static Get*String
 * helpers, closes the file and calls the resize handler to restack the rows. Entering an editable
 * box reveals Save and Cancel: Save reopens the file, writes the header back and calls the two
 * delegates, while Cancel restores values from the cached _recProps. The ROI and annotation
 * toggles write through to shared settings and rerun SetContext.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using ImageAccess;
using QUAVIREX.Common;
using Hierarchy;
using QUAVIREX.Common.UI;
using DevExpress.XtraPdfViewer.Forms;

namespace QUAVIREX.Shared.Controls
{
    public partial class RecordingDisplayControl : UserControl
    {
        #region CONSTANTS
        /// <summary>
        /// Length in pixels of the preview's longer side. SetContext scales the other side by the
        /// frame's aspect ratio, so a 640x480 frame gives a 400x300 box.
        /// </summary>
        private const int DEFAULT_PIC_SIZE = 400;
        #endregion CONSTANTS

        #region MEMBERS
        /// <summary>
        /// Reader for recording files, used by SetContext and buttonSave_Click. Each of them opens
        /// a file and closes it again once the header has been read or written.
        /// </summary>
        private ImageFileAccess _imageFileAccess;
		/// <summary>
		/// These numeric boxes are built in the constructor, not the designer. Each exposes a float
		/// Value, and the resize handler positions and sizes them.
		/// </summary>
		private FloatTextBox textBoxFocalLength;
        private FloatTextBox textBoxDistance;
        private FloatTextBox textBoxAssetSpeed;
        /// <summary>
        /// The recording last passed to SetContext, or null when that item was not a Recording. The
        /// layout, Save and overlay code all read it.
        /// </summary>
        private Recording _currentRecording;
        /// <summary>
        /// Header properties from the last successful open. Save replaces them with a fresh read,
        /// Cancel restores values from them, and the TextBoxDistance property uses their
        /// DistanceUnits, so it needs a recording to have been loaded.
        /// </summary>
        private RecordingProperties _recProps;
		/// <summary>
		/// The image passed to SetContext, kept so the menu toggles and SharedPrefsChanged can call
		/// SetContext again with the same arguments.
		/// </summary>
		private Image _currentImage;
        private enFreqUnits _freqUnits;

        /// <summary>
        /// Called after both Save and Cancel. It may be null.
        /// </summary>
        private GiveUpFocusDelegate _gufd;
        /// <summary>
        /// Called with the recording's Id after a successful Save. It may be null.
        /// </summary>
        private RecordingChangedDelegate_Guid _rcd;
        /// <summary>
        /// When false, no edit box is ever enabled and TextBox_Enter never reveals Save or Cancel.
        /// </summary>
        private bool _editable;
        private const string BLANK = " ";

		/// <summary>
		/// Draws the ROI and annotation overlays. ApplyAnnotatation hands it the recording's XML
		/// blobs on each call.
		/// </summary>
		private BitmapAnnotator _bitmapAnnotator;
		private AppSettingsShared _appSettingsShared;
		private LorraRex.QUAVIREX_log _logger;
		/// <summary>
		/// Right-click menu for the preview. PictureBoxRecording_Click shows it only when
		/// annotations are enabled.
		/// </summary>
		ContextMenuStrip _mnuRightClick = new ContextMenuStrip();
        private ToolStripMenuItem _mnuItemShowROIs;
        private ToolStripMenuItem _mnuItemShowAnnotations;
		/// <summary>
		/// Constructor flag. When false, the right-click overlay menu never opens.
		/// </summary>
		private bool _enableAnnotations;
        /// <summary>
        /// Backing fields for the ShowROIs and ShowAnnotations properties. The constructor seeds
        /// them from shared settings.
        /// </summary>
        private bool _showROIs;
        private bool _showAnnotations;

        /// <summary>
        /// Set by any key press other than Enter in the distance box and cleared after validation.
        /// Leaving the box therefore validates only when the user has typed since the last check.
        /// </summary>
        private bool _textBoxDistanceChanged;
        #endregion MEMBERS

        /// <summary>
        /// Builds the designer controls, adds the three numeric boxes, and wires the overlay menu
        /// and the spell-check menu. The delegates may be null. ass must not be null, because its
        /// ContentPane flags are read here.
        /// </summary>
        public RecordingDisplayControl(GiveUpFocusDelegate gufd, RecordingChangedDelegate_Guid rcd, 
            bool editable, AppSettingsShared ass, LorraRex.QUAVIREX_log logger, bool enableAnnotations = false)
        {
            // Must run first, because later lines configure designer fields such as textDesc and
            // pictureBoxRecording.
            InitializeComponent();

            _appSettingsShared = ass;
			_logger = logger;

            _gufd = gufd;
            _rcd = rcd;
            _editable = editable;
			_enableAnnotations = enableAnnotations;

            _imageFileAccess = new ImageFileAccess();

            // FocalLength
            this.textBoxFocalLength = new FloatTextBox();
            // These coordinates are only a starting point. ContentPane_Recording_Resize moves each
            // box below the preview and widens it to Width - 205.
            this.textBoxFocalLength.Location = new System.Drawing.Point(175, 292);
            this.textBoxFocalLength.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBoxFocalLength.Name = "textBoxFocalLength";
            this.textBoxFocalLength.Size = new System.Drawing.Size(120, 27);
            this.textBoxFocalLength.TabIndex = 0;
            this.textBoxFocalLength.Value = 0.0F;
            this.textBoxFocalLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.textBoxFocalLength.Enter += new System.EventHandler(this.TextBox_Enter);
            // This is only the initial state. SetContext recomputes Enabled for each recording
            // from the editable flag and the recording type.
            this.textBoxFocalLength.Enabled = _editable;
            this.Controls.Add(this.textBoxFocalLength);

            //Distance
            this.textBoxDistance = new FloatTextBox();
            this.textBoxDistance.Location = new System.Drawing.Point(175, 317);
            this.textBoxDistance.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBoxDistance.Name = "textBoxDistance";
            this.textBoxDistance.Size = new System.Drawing.Size(120, 27);
            this.textBoxDistance.TabIndex = 1;
            this.textBoxDistance.Value = 0.0F;
            this.textBoxDistance.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.textBoxDistance.Enter += new System.EventHandler(this.TextBox_Enter);
            this.textBoxDistance.Enabled = _editable;
            // Enter or leaving the box triggers a distance check, which turns the box pink when
            // the value is rejected.
            this.textBoxDistance.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBoxDistance_KeyPress);
            this.textBoxDistance.Leave += new System.EventHandler(this.TextBoxDistance_Leave);
            this.Controls.Add(this.textBoxDistance);

            // AssetSpeed
            this.textBoxAssetSpeed = new FloatTextBox();
            this.textBoxAssetSpeed.Location = new System.Drawing.Point(175, 342);
            this.textBoxAssetSpeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBoxAssetSpeed.Name = "textBoxAssetSpeed";
            this.textBoxAssetSpeed.Size = new System.Drawing.Size(120, 27);
            this.textBoxAssetSpeed.TabIndex = 1;
            this.textBoxAssetSpeed.Value = 0.0F;
            this.textBoxAssetSpeed.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.textBoxAssetSpeed.Enter += new System.EventHandler(this.TextBox_Enter);
            this.textBoxAssetSpeed.Enabled = _editable;
            this.Controls.Add(this.textBoxAssetSpeed);

            this.textDesc.Enabled = _editable;

          	// Created with an empty path. The ROI and annotation XML are assigned per draw in
          	// ApplyAnnotatation.
          	this._bitmapAnnotator = new BitmapAnnotator(string.Empty, _appSettingsShared, _logger);
            // MouseDown supplies the button and the position that the handler needs to place the
            // menu.
            this.pictureBoxRecording.MouseDown += new MouseEventHandler(this.PictureBoxRecording_Click);
            this._mnuItemShowROIs = new ToolStripMenuItem("Show ROIs", null, this.OnShowROIs);
            this._mnuRightClick.Items.Add(this._mnuItemShowROIs);

            this._mnuItemShowAnnotations = new ToolStripMenuItem("Show Annotations", null, this.OnShowAnnotations);
            this._mnuRightClick.Items.Add(this._mnuItemShowAnnotations);

            // The initial toggle states and menu checkmarks come from the shared settings that the
            // ShowROIs and ShowAnnotations setters write back to.
            _showROIs = _appSettingsShared.ContentPaneShowROIs;
            this._mnuItemShowROIs.Checked = _showROIs;
            _showAnnotations = _appSettingsShared.ContentPaneShowAnnotations;
            this._mnuItemShowAnnotations.Checked = _showAnnotations;

            // Replaces the notes box's default context menu with a single Spell Check item that
            // runs OnSpellCheck.
            ContextMenu spellCheckMenu = new ContextMenu();
            System.Windows.Forms.MenuItem setpellCheckBtn = new System.Windows.Forms.MenuItem("Spell Check", this.OnSpellCheck);
            spellCheckMenu.MenuItems.Add(setpellCheckBtn);
            textDesc.ContextMenu = spellCheckMenu;
        }

        private void PictureBoxRecording_Click(object sender, MouseEventArgs e)
        {
            // Only a right click opens the menu, and only when annotations were enabled in the
            // constructor. All other clicks are ignored.
            if (e.Button == MouseButtons.Right && this._enableAnnotations)
            {
                // ContextMenuStrip.Show takes screen coordinates, so the mouse position is
                // converted first.
                Point point = this.PointToScreen(new Point(e.X, e.Y));
                this._mnuRightClick.Show(point);
            }
        }

        private void OnShowROIs(object sender, EventArgs e)
		{
            // The setter also stores the new state in shared settings.
            this.ShowROIs = !this.ShowROIs;
            this._mnuItemShowROIs.Checked = this.ShowROIs;
			// A full reload redraws the preview with the new overlay state. It also resets the
			// edit boxes to the file's values, so any unsaved edits are replaced.
			this.SetContext(this._currentRecording, this._currentImage, this._freqUnits);
        }

		private void OnShowAnnotations(object sender, EventArgs e)
		{
            this.ShowAnnotations = !this.ShowAnnotations;
            this._mnuItemShowAnnotations.Checked = this.ShowAnnotations;
            // Same reload as the ROI toggle, and it likewise replaces unsaved edits with the
            // file's values.
            this.SetContext(this._currentRecording, this._currentImage, this._freqUnits);
        }

		/****************************************************************************
		Description: Responsible for drawing the ROIS and Annotations on top of the 
		image
		****************************************************************************/
		private Bitmap ApplyAnnotatation(Bitmap bmp, uint frameNo, DateTime? date = null)
		{
			// Draws on a copy so the caller's bitmap stays unmarked. Both blobs are cleared first
			// so overlays from an earlier recording are never drawn. Only SetContext calls this,
			// after _currentRecording has been checked for null.
			Bitmap bmpret = new Bitmap(bmp);
			this._bitmapAnnotator.ROIBlob = null;
			this._bitmapAnnotator.AnnotationBlob = null;

			// ROIs are drawn without frame data. Annotations are drawn with the frame number and
			// date passed in.
			if (this.ShowROIs == true && string.IsNullOrEmpty(this._currentRecording.RoiXML) == false)
            {
                this._bitmapAnnotator.ROIBlob = this._currentRecording.RoiXML;
                this._bitmapAnnotator.AnnotateBitmap(bmpret);
            }

            if (this.ShowAnnotations == true && string.IsNullOrEmpty(this._currentRecording.AnnotationsXML) == false)
            {
                this._bitmapAnnotator.AnnotationBlob = this._currentRecording.AnnotationsXML;
                this._bitmapAnnotator.AnnotateBitmap(bmpret, frameNo, date);
            }

			return bmpret;
		}

        /// <summary>
        /// context must not be null, because its Name is read first. A non-Recording item changes
        /// only the name label and returns early, which skips hiding the buttons and the layout
        /// pass.
        /// </summary>
        public void SetContext(IItem context, Image img, enFreqUnits freqUnits) 
        {
            this.labelRecordingName.Text = context.Name;
            // "as" yields null for any IItem that is not a Recording, which triggers the early
            // return below.
            this._currentRecording = context as Recording;
            this._currentImage = img;
            this._freqUnits = freqUnits;

            if (this._currentRecording == null)
                return; // sanity

            // The Location row shows only the folder part of the recording's LinkPath.
            this.labelLoc.Text = Path.GetDirectoryName(this._currentRecording.LinkPath);
            // A missing file takes the else branch, which shows the caller's image and blanks the
            // value fields.
            if (this._currentRecording.DoesFileExist())
            {
                bool bIsIris = false;
                byte stat; // ImageFileAccess.OpenImageFile code, 0 = success
                // Stays at the default DateTime when no frame is read. The date label then shows
                // that default converted to local time.
                DateTime collectionDate = new DateTime();

                // On failure this returns before the layout pass, so every label except the name
                // and location keeps the previous recording's values.
                stat = this._imageFileAccess.OpenImageFile(this._currentRecording.LinkPath, out this._recProps);
                if (stat != 0)
                    return;

                // With zero images the preview is not updated, so the picture box keeps whatever
                // image it already held.
                if (_recProps.TotalNumImages > 0)
                {
                    Bitmap bmp = null;

					// check if recording is stereo and if there is an overlap region
					if (_recProps.IsStereo && !_recProps.StereoOverlapRonL.IsEmpty)
					{
						// For stereo files with an overlap region, frame 0 is read from the left
						// channel only and cropped to the overlap further down.
						this._imageFileAccess.ReadImagePairChan(enStereoChannel.Left, 0, _recProps, false, out collectionDate, out bmp, false);
					}
					else
					{
						this._imageFileAccess.ReadImage(0, _recProps, false, out collectionDate, out bmp, false);
					}

					// Overlays are drawn before rotation and cropping, so they use the stored
					// frame's coordinates.
					bmp = bmp != null ? ApplyAnnotatation(bmp, 0, collectionDate) : null;


                    if (bmp != null)
                    {
						// check if we need to apply the orientation
						if (_recProps.FrameOrientationRequested != _recProps.FrameOrientationApplied)
						{
							if (_recProps.FrameOrientationRequested == enFrameOrientation.Rot_90)
							{
								bmp.RotateFlip(RotateFlipType.Rotate90FlipNone);
							}
							else if (_recProps.FrameOrientationRequested == enFrameOrientation.Rot_180)
							{
								bmp.RotateFlip(RotateFlipType.Rotate180FlipNone);
							}
							else if (_recProps.FrameOrientationRequested == enFrameOrientation.Rot_270)
							{
								bmp.RotateFlip(RotateFlipType.Rotate270FlipNone);
							}
						}

                        // check if the recording is stereo and if there is an overlap region
                        if (_recProps.IsStereo && !_recProps.StereoOverlapRonL.IsEmpty)
                        {
                            // The crop runs after rotation, so the overlap rectangle is applied to
                            // the rotated bitmap. If Clone throws, the user sees an error and the
                            // preview is cleared.
                            try
                            {
                                bmp = bmp.Clone(this._recProps.StereoOverlapRonL,
                                    bmp.PixelFormat);
                            }
                            catch (Exception e)
                            {
                                MessageBox.Show("Image preview data is corrupt.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                bmp = null;
                            }
                        }

                        // set the picture
                        this.pictureBoxRecording.Image = bmp;

                        // update the aspect ratio
                        if (bmp != null)
                        {
                            // A landscape frame fixes the width at 400 and scales the height. A
                            // portrait or square frame fixes the height, so 480x640 gives a
                            // 300x400 box.
                            if (bmp.Width > bmp.Height)
                            {
                                int newHeight = (int)(((float)bmp.Height) / ((float)bmp.Width) * (float)DEFAULT_PIC_SIZE);
                                this.pictureBoxRecording.Height = newHeight;
                                this.pictureBoxRecording.Width = DEFAULT_PIC_SIZE;
                            }
                            else
                            {
                                int newWidth = (int)(((float)bmp.Width) / ((float)bmp.Height) * (float)DEFAULT_PIC_SIZE);
                                this.pictureBoxRecording.Width = newWidth;
                                this.pictureBoxRecording.Height = DEFAULT_PIC_SIZE;
                            }
                        }
                    }
                }

				// Only Iris and IrisAid count here. The flag switches the gain title to analog
				// gain, and IrisIS is not included.
				bIsIris = (_recProps.CameraModel == enCameraModel.Iris 
					|| _recProps.CameraModel == enCameraModel.IrisAid);


                this.labelColDate.Text = collectionDate.ToLocalTime().ToShortDateString()
                    + " " + collectionDate.ToLocalTime().ToLongTimeString();
                // The designer title "Number of Images:" is replaced, because this row shows the
                // recording-type description instead.
                this.labelNumImagesTitle.Text = "Type:";
                this.labelNumImages.Text = GetRecordingTypeString(this._recProps, freqUnits);

                // Focal length is editable only for non-stereo, non-modal recordings. Distance is
                // editable only when the recording is not modal and DistanceCalculated is zero.
                this.textBoxFocalLength.Enabled = this._editable && !_recProps.IsStereo && !_recProps.IsModal;
                this.textBoxFocalLength.Value = (float)_recProps.FocalLength;
                this.textBoxDistance.Enabled = this._editable && !_recProps.IsModal && _recProps.DistanceCalculated == 0;
                // Set through the property so the value is converted from the file's distance
                // units to the display unit system.
                this.TextBoxDistance = (float)_recProps.Distance;
                this.labelDistanceTitle.Text = "Distance (" + DistanceInfo.GetDisplayUnitString(this._appSettingsShared.UnitSystem) + "):";
                this.textBoxAssetSpeed.Enabled = this._editable;
                // "0.#" keeps at most one decimal, so 1799.96 displays as "1800".
                this.textBoxAssetSpeed.Text = _recProps.AssetSpeed.ToString("0.#");
                this.labelImageSize.Text = _recProps.ImageSizeString;
                // Long-term recordings show a time per frame, formatted by GetFramerateString, in
                // place of a frame rate.
                this.labelFramerateTitle.Text = _recProps.AcquisitionType != enAcquisitionType.LongTerm ? "Framerate (fps):" : "Time per Frame:";
                this.labelFramerate.Text = GetFramerateString(_recProps);
                this.labelGainTitle.Text = bIsIris ? "Analog Gain:" : "Gain (dB):";
                this.labelGain.Text = GetGainString(_recProps);
                this.labelBrightness.Text = GetBrightnessString(_recProps);
                this.labelDynRange.Text = GetDynRangeString(_recProps);
                this.labelBinning.Text = GetBinningString(_recProps);

				// IrisIS gets a fixed name and every other camera uses the device name. Generic
				// cameras then have their model name appended after a dash.
				if (_recProps.CameraModel == enCameraModel.IrisIS)
					this.labelCameraModel.Text = "Iris IS";
				else
					this.labelCameraModel.Text = _recProps.AcquisitionDeviceName;

                if (_recProps.AcquisitionDevice == enAcquisitionDevice.GenericCamera)
                    this.labelCameraModel.Text += " - "+_recProps.ModelName;
                this.labelSerialNumber.Text = _recProps.SerialNumber.ToString();
                this.textDesc.Enabled = this._editable;
                this.textDesc.Text = _recProps.UserDescription;
                // Any nonzero Stabilized value is shown as Yes.
                if (_recProps.Stabilized == 0)
                {
                    this.labelStabilized.Text = "No";
                }
                else
                {
                    this.labelStabilized.Text = "Yes";
                }

                if (_currentRecording.IsAmplified())
                {
                    this.labelAmplified.Text = "Yes";
                }
                else
                {
                    this.labelAmplified.Text = "No";
                }

                // update the filters
                RecordingInfoDlg.UpdateFilterInfo(this.listViewFilters, _recProps, freqUnits);

                // The file is closed only after every field has been filled from _recProps.
                this._imageFileAccess.CloseImageFile();
            }
            else
            {
                // When the file is missing, the caller's image is shown as given and each value
                // field is set to a single space. _recProps still holds the previously opened
                // recording's header.
                this.pictureBoxRecording.Image = img;
                this.labelColDate.Text = " ";
                this.labelNumImages.Text = " ";
                this.textBoxFocalLength.Enabled = false;         	
				this.textBoxFocalLength.Text = " ";
                this.textBoxDistance.Enabled = false;
                this.textBoxDistance.Text = " ";
                this.labelDistanceTitle.Text = "Distance( ):";
                this.textBoxAssetSpeed.Enabled = false;
                this.textBoxAssetSpeed.Text = " ";
                this.labelImageSize.Text = " ";
                this.labelFramerate.Text = " ";
                this.labelGain.Text = " ";
                this.labelBrightness.Text = " ";
                this.labelDynRange.Text = " ";
                this.labelBinning.Text = " ";

				this.labelCameraModel.Text = " ";
                this.labelSerialNumber.Text = " ";
                this.textDesc.Enabled = false;
                this.textDesc.Text = " ";
                this.labelStabilized.Text = " ";
                this.labelAmplified.Text = " ";
                this.listViewFilters.Items.Clear();
            }

            // Both buttons start hidden after each load. TextBox_Enter reveals them again.
            this.buttonSave.Visible = false;
            this.buttonCancel.Visible = false;

            // Restacks the rows under the newly sized preview. The handler ignores its arguments,
            // so passing nulls is fine.
            this.ContentPane_Recording_Resize(null, null);
        }

        /// <summary>
        /// Stacks the rows from the preview's bottom edge plus 20, 25 pixels apart, and widens the
        /// value controls to Width - 205. For example, a preview at y 51 with height 300 puts
        /// Location at y 371. Rows that get hidden take no space. While no Recording is loaded, the
        /// framerate row is skipped and the filters row keeps its visibility without taking space.
        /// </summary>
        private void ContentPane_Recording_Resize(object sender, EventArgs e)
        {
            int y = this.pictureBoxRecording.Location.Y + this.pictureBoxRecording.Height + 20;
            this.labelLocTitle.Location = new System.Drawing.Point(this.labelLocTitle.Location.X, y);
            this.labelLoc.Location = new System.Drawing.Point(this.labelLoc.Location.X, y);
            // The location label is wider, at Width - 175, because it holds a full folder path.
            this.labelLoc.Size = new System.Drawing.Size(this.Width - 175, this.labelLoc.Height);
            y += 25;
            this.labelColDateTitle.Location = new System.Drawing.Point(this.labelColDateTitle.Location.X, y);
            this.labelColDate.Location = new System.Drawing.Point(this.labelColDate.Location.X, y);
            y += 25;
            this.labelNumImagesTitle.Location = new System.Drawing.Point(this.labelNumImagesTitle.Location.X, y);
            this.labelNumImages.Location = new System.Drawing.Point(this.labelNumImages.Location.X, y);
            y += 25;
            this.labelFocalLengthTitle.Location = new System.Drawing.Point(this.labelFocalLengthTitle.Location.X, y);
            this.textBoxFocalLength.Location = new System.Drawing.Point(this.textBoxFocalLength.Location.X, y);
            this.textBoxFocalLength.Size = new System.Drawing.Size(this.Width - 205, this.textBoxFocalLength.Height);
            y += 25;
            this.labelDistanceTitle.Location = new System.Drawing.Point(this.labelDistanceTitle.Location.X, y);
            this.textBoxDistance.Location = new System.Drawing.Point(this.textBoxDistance.Location.X, y);
            this.textBoxDistance.Size = new System.Drawing.Size(this.Width - 205, this.textBoxDistance.Height);
            y += 25;
            this.labelSpeedTitle.Location = new System.Drawing.Point(this.labelSpeedTitle.Location.X, y);
            this.textBoxAssetSpeed.Location = new System.Drawing.Point(this.textBoxAssetSpeed.Location.X, y);
            this.textBoxAssetSpeed.Size = new System.Drawing.Size(this.Width - 205, this.textBoxAssetSpeed.Height);
            y += 25;
            this.labelImageSizeTitle.Location = new System.Drawing.Point(this.labelImageSizeTitle.Location.X, y);
            this.labelImageSize.Location = new System.Drawing.Point(this.labelImageSize.Location.X, y);

            if (this._currentRecording != null)
            {
                // These acquisition types get a framerate row. Every other type hides that row and
                // adds no height for it.
                if (this._currentRecording.AcqType == enAcquisitionType.RawData ||
                    this._currentRecording.AcqType == enAcquisitionType.Standard ||
                    this._currentRecording.AcqType == enAcquisitionType.Triggered ||
                    this._currentRecording.AcqType == enAcquisitionType.LongTerm ||
                    this._currentRecording.AcqType == enAcquisitionType.Stereo3D ||
                    this._currentRecording.AcqType == enAcquisitionType.Delay)
                {
                    y += 25;
                    this.labelFramerateTitle.Visible = true;
                    this.labelFramerate.Visible = true;
                    this.labelFramerateTitle.Location = new System.Drawing.Point(this.labelFramerateTitle.Location.X, y);
                    this.labelFramerate.Location = new System.Drawing.Point(this.labelFramerate.Location.X, y);
                }
                else
                {
                    this.labelFramerateTitle.Visible = false;
                    this.labelFramerate.Visible = false;
                }
            }

            y += 25;
            this.labelGainTitle.Location = new System.Drawing.Point(this.labelGainTitle.Location.X, y);
            this.labelGain.Location = new System.Drawing.Point(this.labelGain.Location.X, y);
            y += 25;
            this.labelBrightnessTitle.Location = new System.Drawing.Point(this.labelBrightnessTitle.Location.X, y);
            this.labelBrightness.Location = new System.Drawing.Point(this.labelBrightness.Location.X, y);
            y += 25;
            this.labelDynRangeTitle.Location = new System.Drawing.Point(this.labelDynRangeTitle.Location.X, y);
            this.labelDynRange.Location = new System.Drawing.Point(this.labelDynRange.Location.X, y);
            y += 25;
            this.labelBinningTitle.Location = new System.Drawing.Point(this.labelBinningTitle.Location.X, y);
            this.labelBinning.Location = new System.Drawing.Point(this.labelBinning.Location.X, y);
            y += 25;
            this.labelCameraModelTitle.Location = new System.Drawing.Point(this.labelCameraModelTitle.Location.X, y);
            this.labelCameraModel.Location = new System.Drawing.Point(this.labelCameraModel.Location.X, y);
            this.labelCameraModel.Size = new System.Drawing.Size(this.Width - 205, this.labelCameraModel.Height);
            y += 25;
            this.labelSerialNumTitle.Location = new System.Drawing.Point(this.labelSerialNumTitle.Location.X, y);
            this.labelSerialNumber.Location = new System.Drawing.Point(this.labelSerialNumber.Location.X, y);
            y += 25;
            this.labelAmplifiedTitle.Location = new System.Drawing.Point(this.labelAmplifiedTitle.Location.X, y);
            this.labelAmplified.Location = new System.Drawing.Point(this.labelAmplified.Location.X, y);

            y += 25;
            this.labelStabilizedTitle.Location = new System.Drawing.Point(this.labelStabilizedTitle.Location.X, y);
            this.labelStabilized.Location = new System.Drawing.Point(this.labelStabilized.Location.X, y);
            // A 27-pixel step, not 25, leaves a slightly larger gap before the filters list.
            y += 27;
            if (this._currentRecording != null)
            {
                // Shaft-strobe and high-density recordings hide the filters list. Every other type
                // shows it and reserves 100 pixels for it.
                if (this._currentRecording.AcqType != enAcquisitionType.ShaftStrobe60 &&
                    this._currentRecording.AcqType != enAcquisitionType.ShaftStrobe120 &&
                    this._currentRecording.AcqType != enAcquisitionType.ShaftStrobe180 &&
                    this._currentRecording.AcqType != enAcquisitionType.HighDensity &&
                    this._currentRecording.AcqType != enAcquisitionType.HighDensity120 &&
                    this._currentRecording.AcqType != enAcquisitionType.HighDensity180)
                {
                    this.labelAppliedFiltersTitle.Visible = true;
                    this.listViewFilters.Visible = true;
                    this.labelAppliedFiltersTitle.Location = new System.Drawing.Point(this.labelAppliedFiltersTitle.Location.X, y);
                    this.listViewFilters.Location = new System.Drawing.Point(this.listViewFilters.Location.X, y);
                    this.listViewFilters.Size = new System.Drawing.Size(this.Width - 205, this.listViewFilters.Height);
                    y += 100;
                }
                else
                {
                    this.labelAppliedFiltersTitle.Visible = false;
                    this.listViewFilters.Visible = false;
                }
            }
            this.labelNotesTitle.Location = new System.Drawing.Point(this.labelNotesTitle.Location.X, y);
            this.textDesc.Location = new System.Drawing.Point(this.textDesc.Location.X, y);
            this.textDesc.Size = new System.Drawing.Size(this.Width - 205, this.textDesc.Height);

            // The notes box is given 80 pixels before the Save and Cancel row.
            y += 80;
            this.buttonSave.Location = new System.Drawing.Point(this.buttonSave.Location.X, y);
            this.buttonCancel.Location = new System.Drawing.Point(this.buttonCancel.Location.X, y);

        }

        private void TextBoxDistance_Leave(object sender, EventArgs e)
        {
            // Validates only when the box is enabled and the user has typed since the last check.
            // Otherwise focus leaves the box silently.
            if (textBoxDistance.Enabled && _textBoxDistanceChanged)
            {
                ValidateDistance();
                _textBoxDistanceChanged = false;
            }
        }

        private void TextBoxDistance_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 13 is the Enter key. It validates at once and clears the typed flag.
            if (e.KeyChar == 13)
            {
                ValidateDistance();
                _textBoxDistanceChanged = false;
            }
            else
            {
                _textBoxDistanceChanged = true;
            }
        }

        /// <summary>
        /// Resets the background, then turns it pink when _recProps rejects the converted distance.
        /// The pink stays until the next validation, and the method returns whether the value was
        /// accepted.
        /// </summary>
        private bool ValidateDistance()
        {
            this.textBoxDistance.BackColor = System.Drawing.SystemColors.ControlLightLight;

            if (!this._recProps.ValidateDistance((float)TextBoxDistance))
            {
                this.textBoxDistance.BackColor = Color.Pink;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shared Enter handler for the notes box and the three numeric boxes. The buttons appear
        /// only for an existing file when the control is editable.
        /// </summary>
        private void TextBox_Enter(object sender, EventArgs e)
        {
            if (this._currentRecording != null && this._currentRecording.FileExists == true && this._editable == true)
            {
                this.buttonSave.Visible = true;
                this.buttonCancel.Visible = true;
            }
        }

        /// <summary>
        /// Runs in this order: check distance, trim the notes, reopen the file, copy the four
        /// edited fields, write the header, close, then call the delegates. If the distance check
        /// or the reopen fails, the method stops before anything is written.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            // Checked against the cached header before the reopen, so an invalid distance never
            // reaches the file.
            if (!_recProps.ValidateDistance((float)TextBoxDistance))
            {
                MessageBox.Show(this, "The specified distance is invalid.", "Unable to save changes", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.textBoxDistance.Focus();
                return;
            }

            // Notes are capped at 150 characters. Longer text is cut to its first 150 characters
            // after a warning.
            if (textDesc.Text.Length > 150)
            {
                string errorString = "Description is limited to " + 150.ToString() + " characters.  Additional characters will not be stored";
                string errCaption = Properties.Resources.ID_Error;
                MessageBox.Show(errorString, errCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                textDesc.Text = textDesc.Text.Substring(0, 150);
            }

            byte stat; // ImageFileAccess.OpenImageFile code, 0 = success
            RecordingProperties reopenedProps;
            // Reads the header fresh, so only the four edited fields differ from the on-disk
            // header when it is written back.
            stat = this._imageFileAccess.OpenImageFile(this._currentRecording.LinkPath, out reopenedProps);
            if (stat != 0)
            {
                MessageBox.Show(this, "The recording file could not be opened.", "Unable to save changes",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // From here on, Cancel and the distance conversion use the reopened header.
            this._recProps = reopenedProps;

            if (this._recProps.FocalLength != this.textBoxFocalLength.Value)
            {
                this._recProps.FocalLength = this.textBoxFocalLength.Value;
            }

            // TextBoxDistance converts the box value from the display system into the reopened
            // header's distance units before the comparison.
            if (this._recProps.Distance != TextBoxDistance)
            {
                this._recProps.Distance = TextBoxDistance;
            }

            if(this._recProps.AssetSpeed != textBoxAssetSpeed.Value)
            {
                this._recProps.AssetSpeed = textBoxAssetSpeed.Value;
            }

            this._recProps.UserDescription = this.textDesc.Text;
            // Writes the updated header, then closes the file before any delegate runs.
            this._imageFileAccess.UpdateHeaderProperties(this._recProps, false);
            this._imageFileAccess.CloseImageFile();

            if (this._gufd != null)
            {
                this._gufd(); // give up the focus node
            }

            if (this._rcd != null)
            {
                // Listeners are told only after the file has been written and closed.
                this._rcd(this._currentRecording.Id);
            }

            this.buttonSave.Visible = false;
            this.buttonCancel.Visible = false;
        }

        /// <summary>
        /// Restores the boxes from the cached header without reading the file, then releases focus
        /// and hides the buttons.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Reset the lens controls to the original values
            this.textBoxFocalLength.Value = (float)this._recProps.FocalLength;
            this.TextBoxDistance = (float)this._recProps.Distance;
            this.textDesc.Text = this._recProps.UserDescription;
            this.textBoxAssetSpeed.Text = _recProps.AssetSpeed.ToString("#.#");

            if (this._gufd != null)
            {
                this._gufd(); // give up the focus node
            }

            this.buttonSave.Visible = false;
            this.buttonCancel.Visible = false;
        }

        /// <summary>
        /// Tests modal first, then the acquisition type in a fixed order. An unmatched type yields
        /// an empty string. For modal samples the label priority is fabricated, then filtered, then
        /// stereo, then plain.
        /// </summary>
        public static string GetRecordingTypeString(RecordingProperties recProps, enFreqUnits freqUnits)
        {
			string type = string.Empty;

            if (recProps.IsModal)
            {
                type = recProps.IsFabricated ? "HDR Filtered Modal Sample" : recProps.AppliedFilters.Count > 0 ? "Filtered Modal Sample" : recProps.IsStereo ? "3D Modal Sample" : "Modal Sample";
            }
            else if (recProps.AcquisitionType == enAcquisitionType.Standard)
            {
                type = "Standard (" + Helpers.PrettyRound((recProps.TotalNumImages / recProps.Framerate), 1).ToString("#.0#") + " sec)";
            }
            else if (recProps.AcquisitionType == enAcquisitionType.ShaftStrobe60 ||
                recProps.AcquisitionType == enAcquisitionType.ShaftStrobe120 || 
                recProps.AcquisitionType == enAcquisitionType.ShaftStrobe180)
            {
                type = "Shaft Inspection";    
            }
            else if (recProps.AcquisitionType == enAcquisitionType.HighDensity ||
                recProps.AcquisitionType == enAcquisitionType.HighDensity120 ||
                recProps.AcquisitionType == enAcquisitionType.HighDensity180)
            {
				// CPM is 60 times the strobe frequency in Hz, so 25 Hz with 8 cycles reads "High
				// Density (1500 CPM, 8 Cycles)".
				if (freqUnits == enFreqUnits.Hertz)
					type = "High Density (" + recProps.StrobeFreq.ToString("0.##") + " Hz, " + recProps.StrobeCycles + " Cycles)";
				else
					type = "High Density (" + (60.0*recProps.StrobeFreq).ToString("0.##") + " CPM, " + recProps.StrobeCycles + " Cycles)";
            }
            else if (recProps.AcquisitionType == enAcquisitionType.RawData)
            {
                type = "Standard (" + recProps.TotalNumImages.ToString() + " frames)";
            }
            else if (recProps.AcquisitionType == enAcquisitionType.Delay)
            {
				type = "Timer (" + Helpers.PrettyRound((recProps.TotalNumImages / recProps.Framerate),1).ToString("#.0#") + " sec / delay " + recProps.TimerDelay.ToString("0.0") +" sec)";
            }
            else if (recProps.AcquisitionType == enAcquisitionType.Triggered)
            {
				// Pre-trigger seconds come from PreTriggerImages over the frame rate, and
				// post-trigger seconds from the remaining images.
				type = "Triggered (" + Helpers.PrettyRound((recProps.PreTriggerImages / recProps.Framerate),1).ToString("0.0#") + " pre / " + Helpers.PrettyRound(((recProps.TotalNumImages-recProps.PreTriggerImages) / recProps.Framerate),1).ToString("0.0#") + " post sec)";
            }
            else if (recProps.AcquisitionType == enAcquisitionType.HiDef)
            {
                type = "HDR Filtered";
            }
            else if (recProps.AcquisitionType == enAcquisitionType.LongTerm)
            {
                // Total duration in whole seconds. For example, 4500 seconds becomes a TimeSpan of
                // 01:15:00.
                TimeSpan ts = new TimeSpan(0, 
                    0, (int)(Math.Round(recProps.TotalNumImages / recProps.Framerate)));
                type = "Long Term (";


                // A positive LongTermDuration shorter than the recorded span is shown instead, so
                // 30 with 45 minutes recorded reads "Long Term (30 min)".
                if (recProps.LongTermDuration > 0 && recProps.LongTermDuration < ts.TotalMinutes)
                {
                    type += recProps.LongTermDuration.ToString() + " min)";
                }
                else
                {
                    // Spans under an hour drop the hour field, so 754 seconds reads "12:34".
                    if (ts.Hours > 0)
                    {
                        type += ts.ToString("hh\\:mm\\:ss");
                    }
                    else
                    {
                        type += ts.ToString("mm\\:ss");
                    }

                    type += ")";
                }
            }
            else if (recProps.AcquisitionType == enAcquisitionType.ExternalFrameSync)
            {
                type = "Ext Frame Sync (" + recProps.TotalNumImages.ToString() + " cycles)";
            }
            else if (recProps.AcquisitionType == enAcquisitionType.SingleFrame)
            {
                type = "Single Frame";
            }
			else if (recProps.AcquisitionType == enAcquisitionType.Stereo3D)
			{
				type = "3D Measurement (" + Helpers.PrettyRound((recProps.TotalNumImages / recProps.Framerate), 1).ToString("#.0#") + " sec)";
			}
			else if (recProps.AcquisitionType == enAcquisitionType.Stereo3DHiDef)
			{
				type = "3D HDR Filtered";
			}

            return type;
        }

        public static string GetFramerateString(RecordingProperties recProps)
        {
            string framerateString = string.Empty;

            if(recProps.AcquisitionType == enAcquisitionType.LongTerm)
            {
                // Seconds per frame, rounded to an integer. A frame rate of 1/120 gives 120, which
                // reads "2 min" when the unit is Minute.
                int estimateTimePerFrame = (int)Math.Round(1.0d / recProps.Framerate);

                if(recProps.FrameTimeUnit == enTimeUnit.Hour)
                {
                    // Integer division floors the value, so 5400 seconds per frame reads "1 hour".
                    framerateString = (estimateTimePerFrame / 3600).ToString() + " hour";
                }
                else if(recProps.FrameTimeUnit == enTimeUnit.Minute)
                {
                    framerateString = (estimateTimePerFrame / 60).ToString() + " min";
                }
                else
                {
                    framerateString = estimateTimePerFrame.ToString() + " sec";
                }
            }
            else
            {
                // Non-long-term recordings show the rate with two decimals, for example "29.97".
                framerateString = recProps.Framerate.ToString("0.00");
            }

            return framerateString;
        }

        public static string GetGainString(RecordingProperties recProps)
        {
            string gainString = string.Empty;

            // Iris and IrisAid cameras report an analog gain level. Every other camera shows its
            // numeric gain.
            if (recProps.CameraModel == enCameraModel.Iris ||
                recProps.CameraModel == enCameraModel.IrisAid)
            {
                if (recProps.AnalogGain == enAnalogGain.GainHigh)
                {
                    gainString = "High";
                }
                else if (recProps.AnalogGain == enAnalogGain.GainLow)
                {
                    gainString = "Low";
                }
                else
                {
                    gainString = "None";
                }
            }
            else
            {
                gainString = recProps.Gain.ToString("0.#");
            }

            return gainString;
        }

        public static string GetBrightnessString(RecordingProperties recProps)
        {
            string brightnessString = string.Empty;

            // External-frame-sync recordings on Hornet or Hornet2 show EfsExposure in the
            // brightness row.
            if (recProps.AcquisitionType == enAcquisitionType.ExternalFrameSync &&
                (recProps.CameraModel == enCameraModel.Hornet || recProps.CameraModel == enCameraModel.Hornet2))
            {
                brightnessString = recProps.EfsExposure.ToString("0.#"); ;
            }
            else
            {
                brightnessString = recProps.Brightness.ToString("0.#");
            }

            return brightnessString;
        }

        public static string GetDynRangeString(RecordingProperties recProps)
        {
            string dynRangeString = string.Empty;

            // Only LongExp is reported as High. Every other format is Low.
            if(recProps.ImageFormat == enImageFormat.LongExp)
            {
                dynRangeString = "High";
            }
            else
            {
                dynRangeString = "Low";
            }

            return dynRangeString;
        }

        public static string GetBinningString(RecordingProperties recProps)
        {
            string binningString = string.Empty;

            // Only Bin4 is reported as Enabled. Every other binning value is Disabled.
            if(recProps.Binning == enBinning.Bin4)
            {
                binningString = "Enabled";
            }
            else
            {
                binningString = "Disabled";
            }

            return binningString;
        }
        /// <summary>
        /// The setter stores the value both locally and in shared settings, which later
        /// constructors read as their starting state.
        /// </summary>
        private bool ShowROIs
        {
            get
            {
                return this._showROIs;
            }

            set
            {
                this._showROIs = value;
                this._appSettingsShared.ContentPaneShowROIs = value;
            }
        }
        private bool ShowAnnotations
        {
            get
            {
                return this._showAnnotations;
            }

            set
            {
                this._showAnnotations = value;
                this._appSettingsShared.ContentPaneShowAnnotations = value;
            }
        }
        /// <summary>
        /// Reloads only when both a Recording and an image are held. Otherwise nothing happens.
        /// </summary>
        public void SharedPrefsChanged()
        {
            if (this._currentRecording != null && this._currentImage != null)
                this.SetContext(this._currentRecording, this._currentImage, this._freqUnits);

        }

        /// <summary>
        /// Converts between the display unit system and the header's DistanceUnits. The getter's
        /// result is what Save stores in the header, and the final flag differs between the getter
        /// and the setter. Both read _recProps, so a recording must have been opened first.
        /// </summary>
        private double TextBoxDistance
        {
            get
            {

                return DistanceInfo.ConvertDistanceValue(
                    this.textBoxDistance.Value,
                    this._recProps.DistanceUnits,
                    _appSettingsShared.UnitSystem,
                    false);
            }
            set
            {
                this.textBoxDistance.Value = (float)DistanceInfo.ConvertDistanceValue(
                                        value,
                                        this._recProps.DistanceUnits,
                                        _appSettingsShared.UnitSystem,
                                        true);
            }
        }

        /// <summary>
        /// Runs the spell checker over the whole notes text and replaces it with the returned
        /// string.
        /// </summary>
        private void OnSpellCheck(object sender, EventArgs args)
        {
            string corrected = this.spellChecker.Check(textDesc.Text);
            textDesc.Text = corrected;
        }
    }
}
