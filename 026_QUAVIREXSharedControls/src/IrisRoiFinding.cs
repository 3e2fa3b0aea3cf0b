/*
 * Relocates the regions of interest stored with a reference recording onto a target recording by
 * image matching, and checks whether two recordings are compatible for that or for a plain ROI
 * paste. FindROIs validates both recordings and reads a frame from each through GetBitmaps. It
 * rebuilds each ROI from the reference XML, cuts that ROI's patch from the reference image, has
 * ROIFinding.FindROI search the target image for it, and serializes the moved ROIs back to XML.
 * One ImageFileAccess and one BitmapAnnotator serve all calls on an instance, and SetLogger and
 * SetParentForm supply the logger and dialog owner that FindROIs uses.
 */
using Hierarchy;
using System;
using System.IO;
using System.Xml;
using ImageAccess;
using System.Windows.Forms;
using System.Text;
using LorraRex;
using System.Collections.Generic;
using System.Drawing;
using QUAVIREX.Common;


namespace QUAVIREX.Shared.Controls
{
	public class IrisRoiFinding
	{
		/// <summary>
		/// Created on first read of Instance; the public constructor still lets callers build
		/// separate instances, each with its own file access and annotator.
		/// </summary>
		private static IrisRoiFinding _instance;
		/// <summary>
		/// Reused by GetBitmaps, which opens, reads and closes one file at a time on it.
		/// </summary>
		private ImageFileAccess _imageFileAccess;
        private BitmapAnnotator _bitmapAnnotator;
		/// <summary>
		/// Only passed on to AnnotationContainer.RotateROI; stays null if SetLogger is never
		/// called.
		/// </summary>
		private LorraRex.QUAVIREX_log _logger;
		/// <summary>
		/// Used to show the validation warning on the UI thread via Invoke; when null, FindROIs
		/// returns null with no dialog.
		/// </summary>
		private Form _parentForm;

        public static IrisRoiFinding Instance => _instance ?? (_instance = new IrisRoiFinding());

        public IrisRoiFinding()
		{
            _imageFileAccess = new ImageFileAccess();
            // Starts with an empty blob; ShowFoundRois and SaveBitmapWithRois assign the ROI blob
            // on each call.
            _bitmapAnnotator = new BitmapAnnotator(string.Empty, null, null);
        }

		public void SetLogger(LorraRex.QUAVIREX_log logger)
		{
			_logger = logger;
		}

		public void SetParentForm(Form parentForm)
		{
			_parentForm = parentForm;
		}

		/// <summary>
		/// Reads frame idx of a recording: one bitmap for mono recordings, with rightBitmap left
		/// null, or a left/right pair for stereo. An open or read error, or any exception, yields
		/// success false with null bitmaps; idx is returned unchanged.
		/// </summary>
		private (bool success, Bitmap leftBitmap, Bitmap rightBitmap, RecordingProperties recProps, uint idx)
			GetBitmaps(Recording rec, uint idx = 0)
		{
			DateTime imageTime = default;
			DateTime imageTime2 = default;
			Bitmap leftBitmap = null;
			Bitmap rightBitmap = null;
			RecordingProperties recProps;
			try
			{
				if (_imageFileAccess.OpenImageFile(rec.LinkPath, out recProps) != 0)
				{
					return (false, null, null, null, idx);
				}

				if (!recProps.IsStereo)
				{
					if (_imageFileAccess.ReadImage(idx, recProps, true, out imageTime, out leftBitmap, false) != 0)
					{
						return (false, null, null, null, idx);
					}
				}
				else
				{

					if (_imageFileAccess.ReadImagePair(idx, recProps, true,
						    out imageTime, out imageTime2, out leftBitmap, out rightBitmap, false) != 0)
					{
						return (false, null, null, null, idx);
					}
				}

				return (true, leftBitmap, rightBitmap, recProps, idx);
			}
			catch (Exception e)
			{
				var msg = e.Message;
				return (false, null, null, null, idx);
			}
			finally
			{
				// Runs on every exit, including the early returns, so the shared ImageFileAccess
				// is closed before the next call opens another file.
				_imageFileAccess.CloseImageFile();
			}
		}

		/// <summary>
		/// Keeps originalRec's size but centres it on foundRec, undoing the size change from
		/// matching at another scale. Example: foundRec (100,50,120,80) with a 100x60 originalRec
		/// gives corner (100+10, 50+10), so the result is (110,60,100,60).
		/// </summary>
		Rectangle RestoreOriginalRoiSize(Rectangle foundRec, Rectangle originalRec)
		{
			Point newULCorner = new Point(foundRec.X + ((foundRec.Width - originalRec.Width) / 2),
				foundRec.Y + ((foundRec.Height - originalRec.Height) / 2));
			originalRec.Location = newULCorner;
			return originalRec;

		}

		/// <summary>
		/// Returns the target recording's ROIs as an XML string, or null when either recording is
		/// null, validation fails, the reference XML holds no ROIs, a frame cannot be read, or an
		/// exception is thrown; only a validation failure shows a message.
		/// </summary>
		public string FindROIs(Recording targetRecording, Recording referenceRecording)
		{
			string info;

			if (referenceRecording == null || targetRecording == null)
			{
				return null;
			}

			if (!Valid_RoiFinding(referenceRecording, targetRecording, out RecordingProperties sourceRecProps, out RecordingProperties destRecProps, out info))
			{
				_parentForm?.Invoke(new Action(() =>
				{
					MessageBox.Show("ROI Finding will not be performed. " + info, "Invalid Recording for ROI Finding", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}));
				return null;
			}

            // With no ROIs to relocate the method returns without a message.
            if (!AnnotationContainer.RoisInXml(referenceRecording.RoiXML))
            {
				return null;
            }

            List<Roi> rois = new List<Roi>();

			try
			{
				// Frame 0 of each recording is the source for every ROI whose TransCalcIndex is
				// not positive, and for all secondary stereo ROIs.
				var (success, leftTargetBmp, rightTargetBmp, recProps, idx) = GetBitmaps(targetRecording);
				if (!success)
				{
					return null;
				}

				var (success2, leftSearchBmp, rightSearchBmp, recProps2, idx2) = GetBitmaps(referenceRecording);
				if (!success2)
				{
					return null;
				}

				RotateFlipType rotateFlipType = RotateFlipType.RotateNoneFlipNone;
				// When the applied orientations differ, each reference patch and ROI is rotated
				// into the target's orientation before matching; equal orientations leave
				// RotateNoneFlipNone and skip that step.
				if (sourceRecProps.FrameOrientationApplied != destRecProps.FrameOrientationApplied)
				{
					rotateFlipType = Helpers.FrameOrientationToRotateFlip(Helpers.NeededOrientation(sourceRecProps.FrameOrientationApplied, destRecProps.FrameOrientationApplied));
				}

				StringBuilder strb;

				// Assigning rois here makes the later XML output serialize the same Roi objects
				// whose rectangles this loop updates.
				foreach (var cRoi in rois = GetROIs(referenceRecording.RoiXML))
				{
					Bitmap leftSearchBmp2 = null;
					Bitmap leftTargetBmp2 = null;

					// Working Roi built from cRoi; this is what gets rotated, while the final
					// rectangle is written into cRoi.
					Roi roi = new Roi(cRoi, true);
					Rectangle srcRec = Rectangle.Round(roi.ImageRectangle);

                    // A positive TransCalcIndex makes that frame of both recordings the matching
                    // pair instead of frame 0.
                    if (roi.TransCalcIndex > 0)
					{
						var (success3, leftTargetIndexBmp, rightTargetIndexBmp, recProps3, idx3) =
							GetBitmaps(targetRecording, (uint)roi.TransCalcIndex);
						var (success4, leftSearchBmp3, rightSearchBmp3, recProps4, idx4) =
							GetBitmaps(referenceRecording, (uint)roi.TransCalcIndex);
						leftTargetBmp2 = leftTargetIndexBmp;
						leftSearchBmp2 = leftSearchBmp3;
					}
					else
					{
						leftTargetBmp2 = leftTargetBmp;
						leftSearchBmp2 = leftSearchBmp;
					}

					// The template is the ROI's pixels cut from the reference frame with the
					// unrotated rectangle, which lies in that image's coordinates.
					var leftTargetBmp3 = (Bitmap)leftSearchBmp2.Clone(srcRec, leftSearchBmp2.PixelFormat);

					if (rotateFlipType != RotateFlipType.RotateNoneFlipNone)
					{
						// Rotates the ROI about the reference image size so srcRec gives the ROI's
						// expected place in the target frame, in line with the rotated template.
						roi = AnnotationContainer.RotateROI(_logger, roi, rotateFlipType, sourceRecProps.ImageSizeApplied);

						srcRec = Rectangle.Round(roi.ImageRectangle);
						leftTargetBmp3.RotateFlip(rotateFlipType);
					}

					Bitmap bmp;
					bool success5;
					// Searches the target frame for the reference patch near srcRec; on a weak
					// match FindROI returns srcRec itself, and success5 is not checked, so the ROI
					// keeps that position.
					var foundRec = ROIFinding.FindROI(leftTargetBmp2, leftTargetBmp3, srcRec, enRoiFindingType.Maximum, out bmp, out success5);

					// The found rectangle is sized by the matched scale; recentring restores the
					// ROI's own size.
					cRoi.SetImageRectangle(RestoreOriginalRoiSize(foundRec, srcRec));

					// A stereo ROI has a secondary region in the right image, matched the same way
					// between the right frames of frame 0 and without rotation.
					if (cRoi is StereoRoi stereoRoi)
					{
						Roi secondaryRoi = stereoRoi.SecondaryRoi;
						// Rounding each value of the secondary ImageRectangle gives the integer
						// rectangle to cut from the reference right frame.
						System.Drawing.Point targetROIPoint =
							new System.Drawing.Point((int)Math.Round(secondaryRoi.ImageRectangle.X),
								(int)Math.Round(secondaryRoi.ImageRectangle.Y));
						System.Drawing.Size targetROISize = new System.Drawing.Size(
							(int)Math.Round(secondaryRoi.ImageRectangle.Width),
							(int)Math.Round(secondaryRoi.ImageRectangle.Height));
						Rectangle targetRoiRec =
							new Rectangle(targetROIPoint, targetROISize);
						Bitmap compareBitmap =
							rightSearchBmp.Clone(targetRoiRec, rightSearchBmp.PixelFormat);

						var foundSecondaryROI = ROIFinding.FindROI(rightTargetBmp, compareBitmap,
							targetRoiRec, enRoiFindingType.Maximum, out bmp, out success5);
						Rectangle secondaryRec = RestoreOriginalRoiSize(foundSecondaryROI, targetRoiRec);
						secondaryRoi.SetImageRectangle(secondaryRec);
						stereoRoi.SecondaryRoi = secondaryRoi;
					}
				}

				// Serializes the whole list, including ROIs whose search fell back to the search
				// rectangle.
				strb = new StringBuilder();
				using (StringWriter sw = new StringWriter(strb))
				{
					using (XmlTextWriter xtw = new XmlTextWriter(sw))
					{
						AnnotationContainer.ConvertRoisToXml(xtw, rois, false, null);
					}
				}

				return strb.ToString();
			}
			catch (Exception e)
			{
				var msg = e.Message;
				return null;
			}

		
		}
        /// <summary>
        /// Opens a non-modal window with an annotated copy of bmp, so the caller's bitmap stays
        /// undrawn; the window starts at half the bitmap's width and height and zooms the image to
        /// fit.
        /// </summary>
        public void ShowFoundRois(string label, string roiBlob, Bitmap bmp)
        {
            _bitmapAnnotator.ROIBlob = null;
            Bitmap bitmapSearch = new Bitmap(bmp);
            _bitmapAnnotator.ROIBlob = roiBlob;
            _bitmapAnnotator.AnnotateBitmap(bitmapSearch);

            var searchForm = new Form()
            {
                Text = label,
                Size = new Size((int)(bmp.Width/ 2), (int)(bmp.Height/ 2))
            };
            PictureBox pictureBox = new PictureBox();
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox.Dock = DockStyle.Fill;
            searchForm.Controls.Add(pictureBox);
            pictureBox.Image = bitmapSearch;
            searchForm.Show();
            

        }

        /// <summary>
        /// Writes an annotated copy of bmp to label.bmp in dir, deleting any file already at that
        /// path first.
        /// </summary>
        public void SaveBitmapWithRois(string dir, string label, string roiBlob, Bitmap bmp)
        {
            _bitmapAnnotator.ROIBlob = null;
            Bitmap bitmapSearch = new Bitmap(bmp);
            _bitmapAnnotator.ROIBlob = roiBlob;
            _bitmapAnnotator.AnnotateBitmap(bitmapSearch);

            
            string path = Path.Combine(dir, label + ".bmp");

            if (File.Exists(path))
            {

                File.Delete(path);
            }
            bitmapSearch.Save(path);
        }

        /// <summary>
        /// Parses an ROI XML blob into Roi objects after passing it through MergeRoiXmlBlobs with
        /// no second blob; an empty merged result gives an empty list.
        /// </summary>
        public static List<Roi> GetROIs(string refBlob)
        {
            List<Roi> rois = new List<Roi>();
			List<System.Drawing.RectangleF> rectangles = new List<System.Drawing.RectangleF>(); 
			string blob = AnnotationContainer.MergeRoiXmlBlobs(refBlob, null);

            if (!string.IsNullOrEmpty(blob))
            {
                using (StringReader sr = new StringReader(blob))
                using (XmlTextReader xtr = new XmlTextReader(sr))
                {
                    rois = AnnotationContainer.ConvertXmlToROIs(xtr, out bool newRefXmlSaved, out MotionVectorScaling motionVectorScaling);
                    rois.ForEach(x => rectangles.Add(x.ImageRectangle));
                }
            }

            return rois;
        }

		/// <summary>
		/// Checks in turn that both recordings open and share camera model, image size (width and
		/// height may be swapped), focal length, stereo mode and, for stereo, distance, then that
		/// neither is in use elsewhere. The first failure returns false with a user-facing reason
		/// in info.
		/// </summary>
		public static bool Valid_RoiFinding(Recording source, Recording dest, out RecordingProperties sourceRecProps, out RecordingProperties destRecProps,
			out string info)
		{
			info = "Success.";
			sourceRecProps = null;
			destRecProps = null;
			bool result = true;
			ImageFileAccess ifa = new ImageFileAccess();

			if (ifa.OpenImageFile(source.LinkPath, out sourceRecProps) != 0)
			{
				info = "Reference recording could not be opened.";
				return false;
			}

			// Each file is closed after its properties are read so the same ImageFileAccess can
			// open the next one.
			ifa.CloseImageFile();
			if (ifa.OpenImageFile(dest.LinkPath, out destRecProps) != 0)
			{
				info = "Current recording could not be opened.";
				return false;
			}

			ifa.CloseImageFile();

			if (sourceRecProps.CameraModel != destRecProps.CameraModel)
			{
				info = "Camera model of current recording does not match the reference recording";
				return false;
			}

			// Dest size with width and height swapped, so a 90-degree rotated recording passes: a
			// 1920x1080 source against a 1080x1920 dest matches this swapped 1920x1080.
			var destImageSize = new System.Drawing.Size(destRecProps.ImageSizeApplied.Height, destRecProps.ImageSizeApplied.Width);
			if (sourceRecProps.ImageSizeApplied != destRecProps.ImageSizeApplied &&
				sourceRecProps.ImageSizeApplied != destImageSize)
			{
				info = "Image size of current recording does not match the reference recording";
				return false;
			}

			if (sourceRecProps.FocalLength != destRecProps.FocalLength)
			{
				info = "Focal length of the current recording does not match the reference recording.";
				return false;
			}

			if (sourceRecProps.IsStereo == true && destRecProps.IsStereo == false)
			{
				info = "ROI Finding cannot be performed between 3D and standard recordings.";
				return false;
			}

			if (sourceRecProps.IsStereo == false && destRecProps.IsStereo == true)
			{
				info = "ROI Finding cannot be performed between 3D and standard recordings.";
				return false;
			}

			if (sourceRecProps.IsStereo == true && destRecProps.IsStereo == true)
			{
				if (sourceRecProps.Distance != destRecProps.Distance)
				{
					info = "Distance of the current 3D recording does not match the reference 3D recording.";
					return false;
				}
			}

			// Checked after all property comparisons, so a mismatch message takes priority over an
			// in-use message.
			if (ImageFileAccess.IsRecordingInUse(source.LinkPath))
			{
				info = "The reference recording is in use in another application";
				return false;
			}

			if (ImageFileAccess.IsRecordingInUse(dest.LinkPath))
			{
				info = "The current recording is in use in another application.";
				return false;
			}

			return result;
		}

		/// <summary>
		/// Same checks as Valid_RoiFinding but for pasting: image sizes may differ by up to 4
		/// pixels per axis, directly or after a 90-degree swap, and focal length is compared only
		/// when both are stereo.
		/// </summary>
		public static bool Valid_CopyPasteRois(Recording source, Recording dest, out RecordingProperties sourceRecProps,
			out RecordingProperties destRecProps, out string info)
		{
			info = "Success.";
			sourceRecProps = null;
			destRecProps = null;
			bool result = true;
			ImageFileAccess ifa = new ImageFileAccess();

			if (ifa.OpenImageFile(source.LinkPath, out sourceRecProps) != 0)
			{
				info = "Reference recording could not be opened.";
				return false;
			}
			ifa.CloseImageFile();
			if (ifa.OpenImageFile(dest.LinkPath, out destRecProps) != 0)
			{
				info = "Current recording could not be opened.";
				return false;
			}
			ifa.CloseImageFile();

			if (sourceRecProps.CameraModel != destRecProps.CameraModel)
			{
				info = "Camera model of current recording does not match the reference recording";
				return false;
			}

			// Hard Paste
			// The ability to hard paste ROIs between a recording and its
			// 90-degree rotation counterpart has been requested.

			// Check for this recording differene
			int cols_diff = Math.Abs(sourceRecProps.ImageSizeApplied.Width - destRecProps.ImageSizeApplied.Width);
			int rows_diff = Math.Abs(sourceRecProps.ImageSizeApplied.Height - destRecProps.ImageSizeApplied.Height);

			// Check for 90-degree rotated counterpart recording
			int rot_cols_diff = Math.Abs(sourceRecProps.ImageSizeApplied.Width - destRecProps.ImageSizeApplied.Height);
			int rot_rows_diff = Math.Abs(sourceRecProps.ImageSizeApplied.Height - destRecProps.ImageSizeApplied.Width);

			// The swapped comparison is used only when it is closer on both axes. Example: a
			// 1000x800 source against an 802x999 dest gives direct differences 198 and 199 but
			// swapped differences 1 and 2, which pass the 4-pixel limit.
			if (rot_cols_diff < cols_diff && rot_rows_diff < rows_diff)
			{
				cols_diff = rot_cols_diff;
				rows_diff = rot_rows_diff;
			}

			// Arbitrary difference in columns or rows considered a different recording size (e.g., crop size).
			if (cols_diff > 4 || rows_diff > 4)
			{
				info = "Image size of current recording does not match the reference recording";
				return false;
			}

			if (sourceRecProps.IsStereo == true && destRecProps.IsStereo == false)
			{
				info = "Paste ROIs cannot be performed between 3D and standard recordings.";
				return false;
			}

			if (sourceRecProps.IsStereo == false && destRecProps.IsStereo == true)
			{
				info = "Paste ROIs cannot be performed between 3D and standard recordings.";
				return false;
			}

			if (sourceRecProps.IsStereo == true && destRecProps.IsStereo == true)
			{
				if (sourceRecProps.FocalLength != destRecProps.FocalLength)
				{
					info = "Focal length of the current 3D recording does not match the reference 3D recording.";
					return false;
				}

				if (sourceRecProps.Distance != destRecProps.Distance)
				{
					info = "Distance of the current 3D recording does not match the reference 3D recording.";
					return false;
				}
			}

			if (ImageFileAccess.IsRecordingInUse(source.LinkPath))
			{
				info = "The reference recording is in use in another application";
				return false;
			}

			if (ImageFileAccess.IsRecordingInUse(dest.LinkPath))
			{
				info = "The current recording is in use in another application.";
				return false;
			}

			return result;
		}
	}
}
