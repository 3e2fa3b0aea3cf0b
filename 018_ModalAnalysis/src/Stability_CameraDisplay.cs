/*
 * Hosts a measurement-location editor on the left and an image control on the right, and wires the
 * two together so that ROI results reprocess the project's measurement locations. LoadProject
 * shows frame 0 of the project's first recording, adopts any stored threshold mapping and restores
 * the saved splitter position. For stereo projects, the image control pulls the left, right and
 * threshold images through OnCurrentStereoInfoRequest, which caches one frame until a reset. The
 * _inUpdate flag marks splitter changes made by code, so only moves made by the user are written
 * back to the modal app settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.Structure;
using ImageAccess;
using QUAVIREX.Common;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using LorraRex;
using QUAVIREX.Calculations;

namespace ModalAnalysis
{
	public partial class Stability_CameraDisplay : UserControl
	{
		MeasLocEditorPanel			_mlep;
		ModalProjectStruct          _project;
		ImageControl				_imageControl;
		QUAVIREX_log						_logger;
		Form						_parentForm;

		/// <summary>
		/// Cached stereo frame (left, right and threshold) for _currStImgIdx. These images are
		/// owned here and disposed by ResetCurrentStereoImage, so callers receive shared references
		/// that become invalid on the next reset.
		/// </summary>
		Image<Gray, byte>			_currStImgL;
		Image<Gray, byte>			_currStImgR;
		Image<Gray, byte>			_currStImgThR;

		protected byte[] _lastDispImage;

		/// <summary>
		/// True while the control is being built or code moves the splitter; splitter moves seen
		/// during that time are not saved to the settings.
		/// </summary>
		protected bool _inUpdate;

		private bool everVisible;

		/// <summary>
		/// -1 means no stereo frame is cached.
		/// </summary>
		private int _currStImgIdx = -1;
		/// <summary>
		/// Threshold window used to amplify displayed frames. It starts at the full range and is
		/// replaced by the recording's stored mapping or by edits in the image control.
		/// </summary>
		protected int _thresholdLow = ThresholdMapping.THRESHOLD_MIN;
		protected int _thresholdHigh = ThresholdMapping.THRESHOLD_MAX;
		protected ThresholdSetMode _thresholdSetBy = ThresholdSetMode.Excitation;

		public Stability_CameraDisplay(Form parentForm)
		{
			InitializeComponent();

			_inUpdate = true;
			_logger	= MainModalForm.GetLogger();
			_parentForm = parentForm;

			_mlep = new MeasLocEditorPanel(_logger, new ImageProvider(), true, true);
			_mlep.Dock = DockStyle.Fill;
			_mlep.AutoScroll = true;
			_mlep.RoiDefinedResult += _mlep_RoiDefinedResult;
			panelLeft.Controls.Add(_mlep);

			// The editor's OnROIDefined is passed in as the ROI callback, and the editor is later
			// given this image control, so each can reach the other.
			_imageControl = new ImageControl(_logger, _mlep.OnROIDefined, null, MainModalForm.AppId, false);
			_imageControl.ApplicationType = enApplication.Modal;
			_imageControl.RoiColors = MainModalForm.GetRoiColors();
			_imageControl.EnableROI(enROIMode.ROI, true);
			_imageControl.RoiUndoPermitted = true;
			_imageControl.ShowRoiProperties = true;
			_imageControl.AllowAnnotationEditing = true;
			_imageControl.Dock = DockStyle.Fill;
			_imageControl.CenterImageControls = true;
			_imageControl.AnnotationContainer.CurrentStereoInfoRequestHandler = OnCurrentStereoInfoRequest;
			_imageControl.AnnotationContainer.AllowRoiUnhide = false;
			_imageControl.AllowROIMode = true;
			_imageControl.AllowShaftROIs = false;
			_imageControl.AllowTransientROIs = false;
			_imageControl.SharedSettings = MainModalForm.GetAppSettingsShared();
			panelCamera.Controls.Add(_imageControl);

			_mlep.SetImageControl(_imageControl);

			_inUpdate = false;
		}

		private void _mlep_RoiDefinedResult(object sender, enResult result)
		{
			// The result value is ignored; every ROI result triggers reprocessing of the current
			// project's measurement locations.
			ModalDisplacement.ProcessChangedMeasurementLocations(_project);
		}

		public void LoadProject(ModalProjectStruct project)
		{
			ImageFileAccess imgAccess;
			RecordingProperties recProps;

			AppSettingsModal appSettings;

			_project = project;
			// _project is assigned before this check, so a null argument clears the current
			// project but leaves the shown image and ROIs in place.
			if (_project == null)
				return;
			
			_imageControl.ClearROIs();
			_imageControl.ClearImage();

			List<string> recs = project.GetAssociatedRecordings();
			if (recs.Count > 0)
			{
				imgAccess = new ImageFileAccess();
				imgAccess.OpenImageFile(recs[0], out recProps);
				// recProps is checked for null here and in the lines that follow, so a failed open
				// leaves the image empty.
				if (recProps != null && recProps.IsStereo)
					_imageControl.SubImageDisplay = recProps.StereoOverlapRonL;
				else
					_imageControl.SubImageDisplay = System.Drawing.Rectangle.Empty;
				_imageControl.AllowStereo = recProps != null && recProps.IsStereo;
				// ROI arrays are offered only for non-stereo projects, and threshold mapping only
				// when the project has stored data.
				_imageControl.AllowRoiArray = !_project.IsStereo;
				_imageControl.AllowThresholdMapping = _project.HasStoredData;
				_imageControl.AllowThresholdMappingEditing = _project.HasStoredData;
				_imageControl.NeedThresholdImage += ImageControl_NeedThresholdImage;
				_imageControl.ThresholdChanged += ImageControl_ThresholdChanged;

				// A stored mapping replaces the current values only when the recording reports
				// that something set it (SetBy is not None).
				if (recProps != null && recProps.Threshold_SetBy != ThresholdSetMode.None)
				{
					_thresholdLow = recProps.Threshold_Low;
					_thresholdHigh = recProps.Threshold_High;
					_thresholdSetBy = recProps.Threshold_SetBy;
				}

				if (recProps != null)
				{
				DateTime ts;
				Bitmap im1;
				if (recProps.IsStereo)
				{
					// Stereo recordings display only the left channel of frame 0.
					imgAccess.ReadImagePairChan(enStereoChannel.Left, 0, recProps, false, out ts, out im1, false);
				}
				else
				{
					imgAccess.ReadImage(0, recProps, true, out ts, out im1, false);
				}

                _imageControl.SetImage(0, new DateTime?(ts), im1);
				}
				imgAccess.CloseImageFile();
			}

			_mlep.ImageOrientation = _project.ModalTemplate.AcquisitionProperties.FrameOrientation;
			_mlep.ImageSource = ImageSourceType.File;
			_mlep.SetMeasurementLocations(_project, true, false);

			appSettings = MainModalForm.GetAppSettingsModal();
			_inUpdate = true;
            // A stored split that is not positive falls back to 97 pixels and is written back to
            // the settings; _inUpdate keeps the resulting SplitterMoved from saving it again.
            if (appSettings.StabilityCameraSplit <= 0) appSettings.StabilityCameraSplit = 97;
            if (splitContainer1.SplitterDistance != appSettings.StabilityCameraSplit)
				splitContainer1.SplitterDistance = appSettings.StabilityCameraSplit;
			_inUpdate = false;
		}

		public MeasLocEditorPanel MeasLocEP
		{
			get { return _mlep; }
		}

		private void ResetCurrentStereoImage()
		{
			if (_currStImgL != null)
			{
				_currStImgL.Dispose();
				_currStImgL = null;
			}
			if (_currStImgR != null)
			{
				_currStImgR.Dispose();
				_currStImgR = null;
			}
			if (_currStImgThR != null)
			{
				_currStImgThR.Dispose();
				_currStImgThR = null;
			}
			_currStImgIdx = -1;
		}

		private bool OnCurrentStereoInfoRequest(
			double dist, enDistanceUnits distUnits, bool reset, out Emgu.CV.Image<Gray, byte> imageL, out Emgu.CV.Image<Gray, byte> imageR, out Emgu.CV.Image<Gray, byte> imageThR,
			out float zoomFact, out float? stOffset)
		{
			ImageFileAccess imgAccess;
			RecordingProperties recProps;
			List<string> recs;
			Image<Gray, byte> tmpImageL;
			Image<Gray, byte> tmpImageR;
			Image<Gray, byte> tmpImageThR;
			DateTime ts = DateTime.Now;
			DateTime tsR;

			// A call for a non-stereo project throws instead of returning false.
			if (_project.ModalTemplate.AcquisitionType != AcquisitionType.Stereo)
				throw new Exception("Analysis_Video.OnCurrentStereoInfoRequest called for non-stereo project!");

			imageL = imageR = imageThR = null;
			stOffset = null;
			// Frame 0 is always requested, so the cache holds at most that one frame.
			uint imgIdx = 0;
			zoomFact = _imageControl.ZoomFactor;

			if (_project.ModalTemplate.AcquisitionType != AcquisitionType.Stereo)
				return false;

			if (_project.HasStoredData)
			{
				recs = _project.GetAssociatedRecordings();
				if (recs.Count <= 0)
					throw new Exception("Analysis_Video.OnCurrentStereoInfoRequest - Project has no associated recordings");

				imgAccess = new ImageFileAccess();
				if (imgAccess.OpenImageFile(recs[0], out recProps) == 0)
				{
					if (recProps == null || recProps.TotalNumImages == 0 || !recProps.IsStereo)
						throw new Exception("Content_Acquire.OnCurrentStereoInfoRequest - Invalid recording");

					// The stereo offset for the requested distance is computed on every call,
					// cache hits included.
					stOffset = recProps.StereoOffsetAtDistance(dist, distUnits);
					
					// Read from cache
					if (!reset && (_currStImgL != null && _currStImgR != null && _currStImgThR != null) && (_currStImgIdx == imgIdx))
					{
						imageL = _currStImgL;
						imageR = _currStImgR;
						imageThR = _currStImgThR;
						imgAccess.CloseImageFile();
						return true;
					}

					// Read in image
					ResetCurrentStereoImage();
					if (imgAccess.ReadImagePair(imgIdx, recProps, true, out ts, out tsR, out tmpImageL, out tmpImageR) != 0)
					{
						imgAccess.CloseImageFile();
						return false;
					}
					if (imgAccess.ReadImagePairChan(enStereoChannel.Threshold, imgIdx, recProps, false, out tsR, out tmpImageThR) != 0)
					{
						imgAccess.CloseImageFile();
						return false;
					}
					_currStImgL = tmpImageL;
					_currStImgR = tmpImageR;
					_currStImgThR = tmpImageThR;
					_currStImgIdx = (int)imgIdx;
					imageL = _currStImgL;
					imageR = _currStImgR;
					imageThR = _currStImgThR;

					imgAccess.CloseImageFile();
					return true;
				}
			}
			// Also reached when the project has no stored data or the file fails to open; all
			// outputs except zoomFact are then null.
			return false;
		}

		public void CompleteMLocMoves()
		{
			if ((_imageControl != null) && (_imageControl.AnnotationContainer != null))
				_imageControl.AnnotationContainer.ActivateAnnotation((Annotation)null);
		}

		/// <summary>
		/// Reads frame 0 as raw ushort samples, maps them to 8 bits through the current threshold
		/// window with AmplificationUtility, and passes both buffers to the image control. An
		/// unopenable or empty recording leaves the display unchanged.
		/// </summary>
		protected void DisplayRecordingImage(string filename, bool loadThresholdInfo = false)
		{
			ImageFileAccess imgAccess;
			RecordingProperties recProps;
			DateTime ts;
			ushort[] image;

			imgAccess = new ImageFileAccess();
			if (imgAccess.OpenImageFile(filename, out recProps) == 0)
			{
				if (recProps == null || recProps.TotalNumImages == 0)
				{
					imgAccess.CloseImageFile();
					return;
				}

				if (recProps.IsStereo)
				{
					_imageControl.SubImageDisplay = recProps.StereoOverlapRonL;
					_imageControl.FadeBeyondRect = System.Drawing.Rectangle.Empty;
					_imageControl.FadeBeyondSub = true;
				}
				else
					_imageControl.SubImageDisplay = System.Drawing.Rectangle.Empty;
				_imageControl.AllowStereo = recProps.IsStereo;

				if (!recProps.IsStereo)
					imgAccess.ReadImagePooled(0, recProps, out ts, out image);
				else
				{
					byte[] thresholdImage;
					imgAccess.ReadImagePairChanPooled(enStereoChannel.Left, 0, recProps, out ts, out image, false, out thresholdImage, false, false);
				}

				if (image != null)
				{
					// Pooled 8-bit buffer under the key "mda", holding one byte per raw sample.
					byte[] amplifiedImage = BufferPool.Instance.GetU8Buffer("mda", image.Length);

					AmplificationUtility.CalculateAmplifiedFrame(recProps.Width, recProps.Height, image, null, 0d,
						0,
						_thresholdLow, _thresholdHigh,
						amplifiedImage, true);
					_imageControl.SetImage(0, ts, amplifiedImage, recProps.Width, recProps.Height, (ushort)0, image, enFrameOrientation.Normal);
				}
				// Thresholds are loaded after the frame has been amplified, so a loaded mapping
				// applies from the next display onward.
				if (loadThresholdInfo)
					if (recProps.Threshold_SetBy != ThresholdSetMode.None)
					{
						_thresholdLow = recProps.Threshold_Low;
						_thresholdHigh = recProps.Threshold_High;
						_thresholdSetBy = recProps.Threshold_SetBy;
					}
				imgAccess.CloseImageFile();
			}
		}

		protected byte[] ImageControl_NeedThresholdImage()
		{
			byte[] image = null;
			int low, high;
			List<string> recs;
			ImageFileAccess imgAccess;
			RecordingProperties recProps;
			DateTime ts;
			ushort[] tmp;

			// The fields are set to the full range during the read and restored afterwards, so the
			// stored thresholds are unchanged when the method returns. Null is returned if the
			// file fails to open.
			low = _thresholdLow;
			high = _thresholdHigh;
			_thresholdLow = ThresholdMapping.THRESHOLD_MIN;
			_thresholdHigh = ThresholdMapping.THRESHOLD_MAX;
			recs = _project.GetAssociatedRecordings();
			if (recs.Count <= 0)
				throw new Exception("Content_Acquire.ImageControl_NeedThresholdImage - Project has no associated recordings");
			imgAccess = new ImageFileAccess();
			if (imgAccess.OpenImageFile(recs[0], out recProps) == 0)
			{
				imgAccess.ReadImage(0, recProps, out ts, out tmp, true, out image);
				imgAccess.CloseImageFile();
			}
			_thresholdLow = low;
			_thresholdHigh = high;
			return image;
		}

		protected void ImageControl_ThresholdChanged(object sender)
		{
			List<string> recs;

			// Copies the image control's current mapping into the fields, then redraws the first
			// recording with it.
			_imageControl.GetThresholdMapping(out _thresholdLow, out _thresholdHigh, out _thresholdSetBy);

			recs = _project.GetAssociatedRecordings();
			if (recs.Count > 0)
				DisplayRecordingImage(recs[0]);
		}

		/// <summary>
		/// Lets the owner suppress splitter saving while it changes the layout.
		/// </summary>
		public bool ExternalUpdate
		{
			get { return _inUpdate; }
			set { _inUpdate = value; }
		}

		private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
		{
			AppSettingsModal appSettings = MainModalForm.GetAppSettingsModal();
			// Saves only moves on a visible control outside an update, and only when the value
			// differs from the stored one.
			if (!_inUpdate && this.Visible && (appSettings.StabilityCameraSplit != e.SplitX))
				appSettings.StabilityCameraSplit = e.SplitX;
		}

		private void Stability_CameraDisplay_VisibleChanged(object sender, EventArgs e)
		{
			// The stored split is applied once, the first time the control becomes visible, under
			// _inUpdate so that it is not saved back.
			if (this.Visible && !everVisible)
			{
				AppSettingsModal appSettings = MainModalForm.GetAppSettingsModal();
				if (splitContainer1.SplitterDistance != appSettings.StabilityCameraSplit)
				{
					_inUpdate = true;
					splitContainer1.SplitterDistance = appSettings.StabilityCameraSplit;
					_inUpdate = false;
				}
				everVisible = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
