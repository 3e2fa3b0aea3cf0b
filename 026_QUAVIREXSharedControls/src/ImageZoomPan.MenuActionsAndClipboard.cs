/*
 * Handles the image view's menu commands: it starts creation of annotations, ROIs and region
 * segments; deletes, reorders and recalculates them; duplicates ROIs into free space; and copies
 * and pastes annotations through a shared clipboard object. Most handlers act on one of two
 * targets kept in shared fields: the annotation under the last right-click (_clickedAnnotation,
 * with its handle, line and image point) or the active one (_activeAnnotation). They hand the work
 * to _annotationContainer or ParentImageControl. Destructive commands first ask a Yes/No question
 * and do nothing on No. Duplication runs CreateDuplicateRoi, which calls FindOpenRoiRectangle,
 * which tests each candidate with IsRectClear against existing ROIs and, during Duplicate All,
 * against the copies made so far. Creation commands only set mode flags, the cursor and a change
 * event, and draw nothing themselves.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Common;
using QUAVIREX.AutoAssetAlarm;
using ImageAccess;
using QUAVIREX.Calculations;
using System.Collections.Generic;
using Emgu.CV;
using Emgu.CV.Structure;
using QUAVIREX.Common.UI;

namespace QUAVIREX.Shared.Controls
{
	/// <summary>
	/// Summary description for ImageZoomPan.
	/// </summary>
	public partial class ImageZoomPan : System.Windows.Forms.UserControl, IAnnotatable
	{
		// annotation create...
		public event AnnotationCreateChangedHandler AnnotationCreateChanged;
		// region segment create...
		public event RegionSegmentCreateChangedHandler RegionSegmentCreateChanged;
		public event DistanceMarkerDragActionHandler DistanceMarkerDragAction;

		/// <summary>
		/// Menu entry point for annotation creation. NoAction and the two delete actions are
		/// handled and return. Every other action arms creation mode with both the init flag and
		/// the active creation flag set, and takes its shape type from the container's mapping of
		/// the action. AnnotationCreateChanged listeners receive true. The Logo action keeps the
		/// current cursor, while every other type switches to the target cursor, and the control
		/// then takes focus.
		/// </summary>
		private void _parentImageControl_AnnotationCreateAction(object sender, AnnotationMenuAction action)
		{
			if (action == AnnotationMenuAction.NoAction)
				return;
			if (action == AnnotationMenuAction.DeleteActive)
			{
				ActiveAnnotDelete();
				return;
			}
			if (action == AnnotationMenuAction.DeleteAll)
			{
				AnnotDeleteAll_Click(null, null);
				return;
			}

			_annotationInitCreate = true;
			_annotationCreate = true;
			_annotationCreateType = this.AnnotationContainer.CreateType(action);
			if (AnnotationCreateChanged != null)
				AnnotationCreateChanged(this, _annotationCreate);
			
			if (action != AnnotationMenuAction.Logo)
				this.Cursor = DrawingTools.TargetCursor;
			this.Focus();
		}

		/// <summary>
		/// Same pattern for ROIs, but only Add and AddArray start creation, as the ROI and
		/// RoiArrayCreate types. Any other action value passes every check and changes nothing.
		/// Unlike the annotation path, this handler does not take focus.
		/// </summary>
		private void _parentImageControl_RoiCreateAction(object sender, RoiMenuAction action)
		{
			if (action == RoiMenuAction.NoAction)
				return;
			if (action == RoiMenuAction.DeleteActive)
			{
				ActiveRoiDelete();
				return;
			}
			if (action == RoiMenuAction.DeleteAll)
			{
				RoiDeleteAll_Click(null, null);
				return;
			}
			if (action == RoiMenuAction.Add)
			{
				_annotationInitCreate = true;
				_annotationCreate = true;
				_annotationCreateType = AnnotationCreateType.ROI;
				if (AnnotationCreateChanged != null)
					AnnotationCreateChanged(this, _annotationCreate);
				this.Cursor = DrawingTools.TargetCursor;
			}
			if (action == RoiMenuAction.AddArray)
			{
				_annotationInitCreate = true;
				_annotationCreate = true;
				_annotationCreateType = AnnotationCreateType.RoiArrayCreate;
				if (AnnotationCreateChanged != null)
					AnnotationCreateChanged(this, _annotationCreate);
				this.Cursor = DrawingTools.TargetCursor;
			}
		}

		/// <summary>
		/// Has no NoAction check, so every type received arms region-segment creation, stores the
		/// type, raises RegionSegmentCreateChanged with true and shows the target cursor.
		/// </summary>
		private void _parentImageControl_RegionSegmentCreateAction(object sender, RegionSegmentCreateType type)
		{
			_regionSegmentInitCreate = true;
			_regionSegmentCreate = true;
			_regionSegmentCreateType = type;
			if (RegionSegmentCreateChanged != null)
				RegionSegmentCreateChanged(this, _regionSegmentCreate);
			this.Cursor = DrawingTools.TargetCursor;
		}

		/// <summary>
		/// Deletes the vertex behind the right-clicked handle. The handle index is mapped to a
		/// point by comparing screen positions: the first entry in PointsScreen equal to the
		/// handle's attach point is removed. If none match, nothing is removed, but the container
		/// is still notified and the control redrawn. A Replicate copy is stored in _origAnnotation
		/// before the change. Casts are tried as polygon, polyline, then measurement, and only the
		/// first match is used. A negative handle index means no handle was hit and nothing
		/// happens.
		/// </summary>
		protected void AnnotDelPt_Click(object sender, EventArgs e)
		{
			PolygonAnnotation poly = _clickedAnnotation as PolygonAnnotation;
			PolylineAnnotation line = _clickedAnnotation as PolylineAnnotation;
			MeasurementAnnotation ma = _clickedAnnotation as MeasurementAnnotation;
			if (poly != null)
			{
				if (_clickedAnnotHandle >= 0)
				{
					_origAnnotation = poly.Replicate();
					DragHandle handle = poly.GetHandle(_clickedAnnotHandle);
					for (int ix = 0; ix < poly.NumPoints; ++ix)
					{
						if (poly.PointsScreen[ix] == handle.AttachPoint)
						{
							poly.DeletePoint(ix);
							break;
						}
					}
					_annotationContainer.ProcessExternalAnnotationChange();

					this.Invalidate();
				}
			}
			else if (line != null)
			{
				if (_clickedAnnotHandle >= 0)
				{
					_origAnnotation = line.Replicate();
					DragHandle handle = line.GetHandle(_clickedAnnotHandle);
					for (int ix = 0; ix < line.NumPoints; ++ix)
					{
						if (line.PointsScreen[ix] == handle.AttachPoint)
						{
							line.DeletePoint(ix);
							break;
						}
					}
					_annotationContainer.ProcessExternalAnnotationChange();

					this.Invalidate();
				}
			}
			else if (ma != null)
			{
				if (_clickedAnnotHandle >= 0)
				{
					_origAnnotation = ma.Replicate();
					DragHandle handle = ma.GetHandle(_clickedAnnotHandle);
					for (int ix = 0; ix < ma.NumPoints; ++ix)
					{
						if (ma.PointsScreen[ix] == handle.AttachPoint)
						{
							ma.DeletePoint(ix);
							break;
						}
					}
					_annotationContainer.ProcessExternalAnnotationChange();

					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// Both ordering commands act on the active annotation, not the clicked one, and do nothing
		/// when none is active.
		/// </summary>
		protected void AnnotSendToBack_Click(object sender, EventArgs e)
		{
			if (_activeAnnotation != null)
				_annotationContainer.SendAnnotationToBack(_activeAnnotation);
		}

		protected void AnnotBringToFront_Click(object sender, EventArgs e)
		{
			if (_activeAnnotation != null)
				_annotationContainer.BringAnnotationToFront(_activeAnnotation);
		}

		/// <summary>
		/// Reached through the DeleteActive menu action. AnnotDelete_Click below does the same for
		/// the right-clicked annotation with its own prompt text.
		/// </summary>
		protected void ActiveAnnotDelete()
		{
			if (_activeAnnotation != null)
			{
				string caption = Properties.Resources.AnnotationDeletePromptCaption;
				if (MessageBox.Show(Properties.Resources.AnnotationDeleteSelectedPrompt,
					caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
					_annotationContainer.RemoveAnnotation(_activeAnnotation, true);
			}
		}

		protected void AnnotDelete_Click(object sender, System.EventArgs e)
		{
			if (_clickedAnnotation != null)
			{
				string caption = Properties.Resources.AnnotationDeletePromptCaption;
				if (MessageBox.Show(Properties.Resources.AnnotationDeleteClickedPrompt,
					caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
					_annotationContainer.RemoveAnnotation(_clickedAnnotation, true);
			}
		}

		/// <summary>
		/// Clears every annotation after a single confirmation. The DeleteAll menu action calls
		/// this with a null sender and arguments, which the method never reads.
		/// </summary>
		protected void AnnotDeleteAll_Click(object sender, System.EventArgs e)
		{
			string caption = Properties.Resources.AnnotationsErasePromptCaption;
			if (MessageBox.Show(Properties.Resources.AnnotationsErasePrompt,
				caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
				_annotationContainer.ClearAnnotations();
		}

		/// <summary>
		/// Inserts a vertex into a region-segment polygon at the right-clicked edge. The edge index
		/// gives a DragLine, and the polygon index whose screen point equals that line's start
		/// point is the index passed to AddImagePoint. The new point comes from _clickedImagePoint
		/// in image coordinates. After the insert, the segment is deactivated and reactivated
		/// through the container. The image is refreshed even when no start point matched.
		/// </summary>
		protected void RegSegAddPt_Click(object sender, System.EventArgs e)
		{
			PolygonAnnotation poly = _clickedAnnotation as PolygonAnnotation;
			if (poly != null)
			{
				if (_clickedAnnotLine >= 0)
				{
					_origAnnotation = poly.Replicate();
					DragLine line = poly.GetLine(_clickedAnnotLine);
					for (int ix = 0; ix < poly.NumPoints; ++ix)
					{
						if (poly.PointsScreen[ix] == line.StartPoint)
						{
							poly.AddImagePoint(ix, new PointF((float)_clickedImagePoint.X, (float)_clickedImagePoint.Y));
							_annotationContainer.ActivateRegionSegment((Annotation)null);
							_annotationContainer.ActivateRegionSegment(_clickedAnnotation);
							break;
						}
					}
					RefreshImage();
				}
			}
		}

		/// <summary>
		/// Region-segment counterpart of the vertex delete above. It removes by image index with
		/// DeletePointImage, reactivates the segment through the container and refreshes the whole
		/// image instead of only invalidating the control.
		/// </summary>
		protected void RegSegDelPt_Click(object sender, System.EventArgs e)
		{
			PolygonAnnotation poly = _clickedAnnotation as PolygonAnnotation;
			if (poly != null)
			{
				if (_clickedAnnotHandle >= 0)
				{
					_origAnnotation = poly.Replicate();
					DragHandle handle = poly.GetHandle(_clickedAnnotHandle);
					for (int ix = 0; ix < poly.NumPoints; ++ix)
					{
						if (poly.PointsScreen[ix] == handle.AttachPoint)
						{
							poly.DeletePointImage(ix);
							_annotationContainer.ActivateRegionSegment((Annotation)null);
							_annotationContainer.ActivateRegionSegment(_clickedAnnotation);
							break;
						}
					}
					RefreshImage();
				}
			}
		}

		/// <summary>
		/// Only annotations flagged as region segments can be removed here. The current
		/// _regionEditType is passed along with the segment, and Delete All below passes the same
		/// edit type to ClearRegionSegments.
		/// </summary>
		protected void RegSegDelete_Click(object sender, System.EventArgs e)
		{
			if (_clickedAnnotation != null && _clickedAnnotation.IsRegionSegment)
			{
				string caption = Properties.Resources.RegionSegmentDeletePromptCaption;
				if (MessageBox.Show(Properties.Resources.RegionSegmentDeletePrompt,
					caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
					_annotationContainer.RemoveRegionSegment(_clickedAnnotation, _regionEditType, true);
			}
		}

		protected void RegSegDeleteAll_Click(object sender, System.EventArgs e)
		{
			string caption = Properties.Resources.RegionSegmentsErasePromptCaption;
			if (MessageBox.Show(Properties.Resources.RegionSegmentsErasePrompt,
				caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
				_annotationContainer.ClearRegionSegments(_regionEditType);
		}

		/// <summary>
		/// Both distance-marker deletes are forwarded to ParentImageControl rather than to the
		/// annotation container.
		/// </summary>
		protected void DistDelete_Click(object sender, System.EventArgs e)
		{
			if (_clickedDistMarker != null)
			{
				string caption = Properties.Resources.DistanceDeletePromptCaption;
				if (MessageBox.Show(Properties.Resources.DistanceDeleteClickedPrompt,
					caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
					ParentImageControl.RemoveDistance(_clickedDistMarker);
			}
		}

		protected void DistDeleteAll_Click(object sender, System.EventArgs e)
		{
			string caption = Properties.Resources.DistancesErasePromptCaption;
			if (MessageBox.Show(Properties.Resources.DistancesErasePrompt,
				caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				ParentImageControl.ResetDistMarkers();
			}
		}

		/// <summary>
		/// ROI deletion needs four conditions: an active annotation, that it is a Roi, that
		/// _roiCanDelete is set, and that the ROI is not locked. Failing any one skips the prompt
		/// entirely. UpdateRoiData runs only after a confirmed removal.
		/// </summary>
		protected void ActiveRoiDelete()
		{
			if ((_activeAnnotation != null) && (_activeAnnotation is Roi) && _roiCanDelete && !((Roi)_activeAnnotation).Locked)
			{
				string caption = Properties.Resources.RoiDeletePromptCaption;
				if (MessageBox.Show(Properties.Resources.RoiDeleteSelectedPrompt, caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					_annotationContainer.RemoveROI((Roi)_activeAnnotation, true);
					UpdateRoiData();
				}
			}
		}

		/// <summary>
		/// Undo acts on the active ROI. Only when the container reports changes that can be undone
		/// are they reverted, the parent's active plots toggled and the control redrawn.
		/// </summary>
		protected void RoiUndoChanges_Click(object sender, EventArgs e)
		{
			if (_annotationContainer.CanUndoRoiChanges((Roi)_activeAnnotation))
			{
				_annotationContainer.UndoRoiChanges((Roi)_activeAnnotation);
				ParentImageControl.ToggleActivePlots();
				this.Invalidate();
			}
		}

		// Refresh acq ROIs (can update labels)
		protected void RoiRefresh_Click(object sender, EventArgs e)
		{
			// Nothing happens unless acquisition ROIs are active and ROIs exist. Clicked and
			// active annotations are matched by Name, not by reference; without such a match every
			// acquisition ROI is refreshed.
			if (ParentImageControl.AcquisitionROIsActive && ParentImageControl.AnnotationContainer.ROIsPresent)
			{
				// just refresh clicked roi if clicked and active
				if (_activeAnnotation != null && _activeAnnotation.IsROI && _clickedAnnotation != null && _clickedAnnotation.Name == _activeAnnotation.Name)
				{
					if (!((Roi)_activeAnnotation).CalculationNeeded)
					{
						// activate it to refresh properties
						((Roi)_activeAnnotation).SetCalculationNeeded();
						// Ensure calculations will recalc.
						((Roi)_activeAnnotation).CalculationState = ROICalcState.RecalcNeeded;
					}
					// deactivate to raise calc container empty event
					ParentImageControl.AnnotationContainer.ActivateAnnotation((Annotation)null);
				}
				else
					// refresh all
					ParentImageControl.AnnotationContainer.RefreshAcqROI();
			}
		}

		/// <summary>
		/// Fix min/max for secondary ROI based on primary
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void SecRoiAutoLocate_Click(object sender, EventArgs e)
		{
			if (_clickedAnnotation != null && _clickedAnnotation is Roi && ((Roi)_clickedAnnotation).PrimaryRoi != null)
			{
				// The flag is set on the primary ROI of the clicked one, not on the clicked ROI
				// itself. That primary is cast to StereoRoi, and the refresh goes through the
				// primary's container.
				StereoRoi roi = (StereoRoi)((Roi)_clickedAnnotation).PrimaryRoi;
				roi.AutoLocatedSecondaryRoi = true;

				// Tell the parent control to redo stereo calc.
				roi.Container.RefreshSecondaryROI();
			}
		}

		/// <summary>
		/// Only an unlocked clicked ROI is reset, by clearing its CalculationContainer and marking
		/// it RecalcNeeded. When a handler is registered, the whole ROI list from the container is
		/// passed on, not only the reset ROI.
		/// </summary>
		protected void RoiRecalculate_Click(object sender, System.EventArgs e)
		{
			if (_clickedAnnotation != null && _clickedAnnotation is Roi && !((Roi)_clickedAnnotation).Locked)
			{
				// Ensure calculations will recalc.
				Roi roi = _clickedAnnotation as Roi;
				roi.CalculationContainer = null;
				roi.CalculationState = ROICalcState.RecalcNeeded;
				if (RoiDefinedHandler != null)
					_roiDefined(_annotationContainer.GetROIs());
			}
		}

		/// <summary>
		/// Resets every ROI the same way, locked ones included, then passes the same list to the
		/// handler once.
		/// </summary>
		protected void RoiRecalculateAll_Click(object sender, System.EventArgs e)
		{
			List<Roi> rois = _annotationContainer.GetROIs();
			foreach (Roi roi in rois)
			{
				// Ensure calculations will recalc.
				roi.CalculationContainer = null;
				roi.CalculationState = ROICalcState.RecalcNeeded;
			}
			if (RoiDefinedHandler != null)
				_roiDefined(rois);
		}

		/// <summary>
		/// Turns ROI properties on only for the DeathStar application and only when they are off.
		/// This command never turns them off.
		/// </summary>
		protected void ShowRoiProperties_Click(object sender, System.EventArgs e)
		{
			if (_application == enApplication.DeathStar && !_annotationContainer.ShowRoiProperties)
				_annotationContainer.ShowRoiProperties = true;
		}

		/// <summary>
		/// Same guards as ActiveRoiDelete, but applied to the clicked ROI. When the container uses
		/// ModalRoiStyle, the caption and prompt come from the measurement-location texts instead
		/// of the ROI texts.
		/// </summary>
		protected void RoiDelete_Click(object sender, System.EventArgs e)
		{
			if (_clickedAnnotation != null && _clickedAnnotation is Roi && _roiCanDelete && !((Roi)_clickedAnnotation).Locked)
			{
				string caption = _annotationContainer.ModalRoiStyle ? Properties.Resources.MeasLocDeletePromptCaption : Properties.Resources.RoiDeletePromptCaption;
				if (MessageBox.Show(_annotationContainer.ModalRoiStyle ? Properties.Resources.MeasLocDeleteClickedPrompt : Properties.Resources.RoiDeleteClickedPrompt, caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					_annotationContainer.RemoveROI((Roi)_clickedAnnotation, true);
					UpdateRoiData();
				}
			}
		}

		/// <summary>
		/// Returns without a prompt when deletion is disabled or when any ROI is locked, so one
		/// locked ROI blocks clearing all of them.
		/// </summary>
		protected void RoiDeleteAll_Click(object sender, System.EventArgs e)
		{
			if (_roiCanDelete == false)
				return;
			if (_annotationContainer.LockedRoisPresent)
				return;

			string caption = _annotationContainer.ModalRoiStyle ? Properties.Resources.MeasLocsErasePromptCaption : Properties.Resources.RoisErasePromptCaption;
			if (MessageBox.Show(_annotationContainer.ModalRoiStyle ? Properties.Resources.MeasLocsErasePrompt : Properties.Resources.RoisErasePrompt, caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				_annotationContainer.ClearROIs();
				UpdateRoiData();
			}
		}

		/// <summary>
		/// Duplicates the clicked ROI. It does nothing for acquisition-style ROIs or for a ROI
		/// without an image anchor. The copy is positioned by the container and added, then all
		/// ROIs are rendered at once on a temporary Graphics that is disposed straight after, and
		/// ROI data is updated. When no free spot exists, CreateDuplicateRoi has already shown its
		/// message and returned null, so nothing is added.
		/// </summary>
		protected void RoiDuplicate_Click(object sender, System.EventArgs e)
		{
			if (ParentImageControl.AcquisitionROIStyle) return;

			if (_clickedAnnotation != null)
			{
				if (_clickedAnnotation is Roi)
				{
					if (_clickedAnnotation.AnchorImage.HasValue)
					{
						Roi newRoi = CreateDuplicateRoi((Roi)_clickedAnnotation);

						if (newRoi != null)
						{
							_annotationContainer.PositionAnnotation(newRoi);
							_annotationContainer.AddROI(newRoi);
							System.Drawing.Graphics g = this.CreateGraphics();
							_annotationContainer.RenderROIs(g);
							g.Dispose();
							UpdateRoiData();
						}
					}
				}
			}
		}

        /// <summary>
        /// Builds a copy of a ROI, not yet added to the container, at a free spot of the same size,
        /// or returns null. The free rectangle from FindOpenRoiRectangle has its top-left corner in
        /// X,Y. It is shifted by half its size so that X,Y hold its center; for example, a free
        /// 50x40 area at (100,140) becomes (125,160).
        /// </summary>
        protected Roi CreateDuplicateRoi(Roi orgRoi)
        {
            if (orgRoi == null)
            {
                // Nothing to do.
                return null;
            }

            var rectRoi = orgRoi.ImageRectangle;

            var newRectRoi = FindOpenRoiRectangle(rectRoi);

            // An empty rectangle is the search's signal for no free space. The message box appears
            // once per ROI that fails, so Duplicate All can show it several times.
            if (newRectRoi.IsEmpty == true)
            {
                // Error. Unable to locate open area.
                MessageBox.Show("Unable to locate empty space for ROI duplication", 
                    "ROI Duplication Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                return null;
            }

            // location of found rectangle is top,left, so need to adjust to center.
            newRectRoi.Offset(newRectRoi.Width / 2f, newRectRoi.Height / 2f);

            Roi newRoi = null;

            // Stereo ROIs also need a matching secondary rectangle found in the current stereo
            // pair. If the images cannot be obtained or the search does not return Success, newRoi
            // stays null and the caller skips it.
            if (orgRoi is StereoRoi)
            {
                Image<Gray, byte> Left, Right, LeftUndistRectified;
                float distScale = 0;
                float? bl = null;

                if (_annotationContainer.GetCurrentStereoImage((float)_annotationContainer.DefaultDistance, _annotationContainer.DistanceUnits, true, out Left, out Right, out LeftUndistRectified, out distScale, out bl) == true)
                {
                    var startPt = new PointF(newRectRoi.X, newRectRoi.Y);
                    var diameterSz = newRectRoi.Size;

                    var primaryPoint = new RectangleF(startPt, diameterSz);
                    var secondaryRect = RectangleF.Empty;
                    enSecondaryRoiReturnCode eCode = default;

                    // Calculate secondary ROI
                    try
                    {
                        // bl is nullable, so a null baseline makes this cast throw. That
                        // exception, like any thrown by the search, ends in the catch as
                        // ImageProcessingError.
                        eCode = StereoHelperExt.GetSecondaryROI(Left, Right, primaryPoint, (float)bl, out secondaryRect);
                    }
                    catch (Exception)
                    {
                        eCode = enSecondaryRoiReturnCode.ImageProcessingError;
                    }

                    if (eCode == enSecondaryRoiReturnCode.Success)
                    {
                        // The stereo copy is always ground-plane with a fixed size, whatever the
                        // original's mode and size flag. The plain copy below keeps the original's
                        // CalculationMode and FixedSize.
                        newRoi = new StereoRoi(startPt, diameterSz, secondaryRect.Location, secondaryRect.Size)
                        {
                            CalculationMode = enROICalculationMode.GroundPlaneROI,
                            FixedSize = true
                        };
                    }
                }
            }
            else
            {
                // The size is the original rectangle rounded to whole pixels, and the position is
                // the shifted center rounded the same way. _roiCalculationMode goes to the
                // constructor, but the initializer then sets CalculationMode to the original's
                // value.
                newRoi = new Roi(new System.Drawing.Point((int)Math.Round(newRectRoi.X), (int)Math.Round(newRectRoi.Y)), _roiCalculationMode, (int)Math.Round((double)rectRoi.Width), (int)Math.Round((double)rectRoi.Height), true) { CalculationMode = orgRoi.CalculationMode, FixedSize = orgRoi.FixedSize };
            }

            return newRoi;
        }

		/// <summary>
		/// Duplicates every ROI, not only the clicked one; the clicked annotation just has to be a
		/// ROI. While the copies are made, _pendingDuplicateRois points at the growing list, so
		/// each search also avoids copies made earlier in the same run. It is cleared before
		/// anything is added.
		/// </summary>
		protected void RoiDuplicateAll_Click(object sender, System.EventArgs e)
		{
			if (ParentImageControl.AcquisitionROIStyle) return;
			if (_clickedAnnotation != null)
			{
				if (_clickedAnnotation is Roi)
				{
					List<Roi> rois = _annotationContainer.GetROIs();
					List<Roi> newRois = new List<Roi>();
					_pendingDuplicateRois = newRois;
					foreach (Roi r in rois)
					{
                        var newRoi = CreateDuplicateRoi(r);
						if (newRoi != null)
						{
							_annotationContainer.PositionAnnotation(newRoi);
							newRois.Add(newRoi);
						}
					}
					_pendingDuplicateRois = null;

					// The duplicates are added only after every one has been created. Adding them
					// inside the first loop would change the list being iterated; the pending
					// duplicates are checked separately during each search.
					foreach (Roi r in newRois)
						_annotationContainer.AddROI(r);

					System.Drawing.Graphics g = this.CreateGraphics();
					_annotationContainer.RenderROIs(g);
					g.Dispose();
					UpdateRoiData();
				}
			}
		}

		/// <summary>
		/// Given a source rectangle, find a rectangle of the same size that does not overlap any other ROI.  The search spirals outward from the source (down, left, up, right), widening its limits on each pass while they stay within the image.  If no open area is found we return an empty rectangle.
		/// </summary>
        public RectangleF FindOpenRoiRectangle(RectangleF rSrc)
        {
            // Start at the upper left.
            var rSearch = Rectangle.Round(rSrc);

            // Roi starts are upper left pt.
			float xx = rSearch.X;
			float yy = rSearch.Y;
			float ww = rSearch.Width;
			float hh = rSearch.Height;

			// All four limits start at the source corner, and each pass may widen each limit by
			// one ROI step, so the walk traces rings of growing size. A limit stops widening once
			// another step would come within half a ROI of that image edge. For example, the
			// bottom limit grows only while it is below the image height minus 1.5 ROI heights,
			// and the left limit only while it is above one ROI width.
			float xLeftLimit = xx;
			float xRightLimit = xx;
			float yTopLimit = yy;
			float yBotLimit = yy;

			// Worked pass for a 50x40 source at (100,100) in a 640x480 image. Down tests
			// (100,100), which hits the source, and ends at y 140. Left tests (100,140) and ends
			// at x 50. Up tests (50,140) and (50,100) and ends at y 60. Right tests (50,60) and
			// (100,60) and ends at x 150. The next pass continues from there with wider limits.
			do
			{
				// Move down.
				if (yBotLimit < _rawImageHeight - (1.5f * hh))
					yBotLimit += hh;

				while (yy < yBotLimit)
				{
					if (true == IsRectClear(xx, yy, ww, hh))
					{
						// Found Open space!
						return new RectangleF(xx, yy, ww, hh);
					}

					// Candidates step by whole ROI heights or widths, so neighbouring candidates
					// share an edge.
					yy += hh;
				}

				// Move left.
				if (xLeftLimit > ww)
					xLeftLimit -= ww;

				while (xx > xLeftLimit)
				{
					if (true == IsRectClear(xx, yy, ww, hh))
					{
						// Found Open space!
						return new RectangleF(xx, yy, ww, hh);
					}

					xx -= ww;
				}

				// Move up.
				if (yTopLimit > hh)
					yTopLimit -= hh;

				while (yy > yTopLimit)
				{
					if (true == IsRectClear(xx, yy, ww, hh))
					{
						// Found Open space!
						return new RectangleF(xx, yy, ww, hh);
					}

					yy -= hh;
				}

				// Move right.
				if (xRightLimit < _rawImageWidth - (1.5 * ww))
					xRightLimit += ww;

				while (xx < xRightLimit)
				{
					if (true == IsRectClear(xx, yy, ww, hh))
					{
						// Found Open space!
						return new RectangleF(xx, yy, ww, hh);
					}

					xx += ww;
				}
			} while (xLeftLimit > ww || xRightLimit < _rawImageWidth - (1.5 * ww) || yTopLimit > hh || yBotLimit < _rawImageHeight - (1.5f * hh));

            // Reached when no limit can widen any further and no candidate on the last ring was
            // clear.
            return RectangleF.Empty;
        }

        /// <summary>
        /// Non-null only during RoiDuplicateAll. It holds the copies created so far in that run, so
        /// IsRectClear treats them as occupied before they are added to the container.
        /// </summary>
        private List<Roi> _pendingDuplicateRois = null;

        /// <summary>
        /// A candidate is rejected if its rounded rectangle intersects the rounded image rectangle
        /// of any existing ROI, or of a duplicate made earlier in the same Duplicate All. The
        /// source ROI is in that list as well, so the source position itself never counts as clear.
        /// </summary>
        private bool IsRectClear(float x, float y, float w, float h)
        {
            // The candidate is rounded the same way as each ROI rectangle below.
            // Rectangle.IntersectsWith uses strict comparisons, so a candidate that only shares an
            // edge with a ROI, such as one placed exactly one height below it, counts as clear.
            var testRect = Rectangle.Round(new RectangleF(x, y, w, h));

            if (_pendingDuplicateRois != null)
            {
                foreach (var pendingRoi in _pendingDuplicateRois)
                {
                    if (testRect.IntersectsWith(Rectangle.Round(pendingRoi.ImageRectangle)))
                        return false;
                }
            }

            foreach (var existingRoi in _annotationContainer.GetROIs())
            {
                if (true == testRect.IntersectsWith(Rectangle.Round(existingRoi.ImageRectangle)))
                {
                    // Already exists. Cannot place Roi here.
                    return false;
                }
            }

            // No collisions. Clear track.
            return true;
        }

		public bool AllowRoiArray
		{
			// Gates RoiArray_Click: while this is false, that command returns without raising
			// CreateRoiArray.
			get { return _allowRoiArray; }
			set { _allowRoiArray = value; }
		}

		// delegate CreateRoiArrayHandler is declared in ImageZoomPan.FrameOverlaysAndTypes.cs
		public event CreateRoiArrayHandler CreateRoiArray = null;
		public void RoiArray_Click(object sender, System.EventArgs e)
		{
			if (_allowRoiArray == false)
				return;
			if (CreateRoiArray != null)
				CreateRoiArray(this);
		}

		/// <summary>
		/// Unhides all ROIs through the container and redraws. The two virtual-sensor commands
		/// below do the same for showing and hiding virtual sensors.
		/// </summary>
		protected void RoiShowHidden_Click(object sender, System.EventArgs e)
		{
			_annotationContainer.UnhideAllROIs();
			this.Invalidate();
		}

		protected void VirtSensShow_Click(object sender, System.EventArgs e)
		{
			_annotationContainer.UnhideAllVirtSens();
			this.Invalidate();
		}

		protected void VirtSensHide_Click(object sender, System.EventArgs e)
		{
			_annotationContainer.HideAllVirtSens();
			this.Invalidate();
		}

		/// <summary>
		/// A clicked annotation that is active is deactivated first, so the replica placed on the
		/// clipboard is taken after deactivation.
		/// </summary>
		protected void CopyAnnot_Click(object sender, System.EventArgs e)
		{
			if (_clickedAnnotation != null)
			{
				if (_clickedAnnotation.Active)
					_annotationContainer.ActivateAnnotation((Annotation)null);
				CopyAnnotation(_clickedAnnotation);
			}
		}

		protected void CopyAllAnnot_Click(object sender, System.EventArgs e)
		{
			CopyAllAnnotations();
		}

		/// <summary>
		/// Pastes centered on the last right-click image point. A point of (0,0) reads as empty and
		/// is treated as no click, so nothing is pasted.
		/// </summary>
		protected virtual void PasteAtClick_Click(object sender, System.EventArgs e)
		{
			if (_clickedImagePoint.IsEmpty == false)
				Paste(_clickedImagePoint);
		}

		/// <summary>
		/// Pastes without a location, so the copy keeps the image position stored on the clipboard.
		/// </summary>
		protected virtual void PasteOrig_Click(object sender, System.EventArgs e)
		{
			Paste();
		}

		/// <summary>
		/// Empties the shared clipboard's data. Any other control holding the same SharedClipboard
		/// object sees the change as well.
		/// </summary>
		protected virtual void ClearClipboard_Click(object sender, System.EventArgs e)
		{
			if (_localClipboard != null)
			{
				if (_localClipboard.Data != null)
					_localClipboard.Data = null;
			}
		}

		protected void PtClick_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show("Do we need more click info?");
		}

		protected void Save_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show("Some day that may save the image");
		}

		#region Copy and Paste Operations

		// Exchanging data with other ViewerControls...
		public SharedClipboard LocalClipboard
		{
			// Setting one SharedClipboard on several controls lets them exchange annotations.
			// While it is null, copy and paste do nothing.
			get { return _localClipboard; }
			set { _localClipboard = value; }
		}

		/// <summary>
		/// Copies the active annotation, while CopyAnnotation copies any given one. Both replace
		/// whatever the clipboard held.
		/// </summary>
		public virtual void CopySelectedAnnotation()
		{
			if (_localClipboard != null)
				_localClipboard.Data = _activeAnnotation.Replicate();
		}

		public virtual void CopyAnnotation(Annotation an)
		{
			if (_localClipboard != null)
				_localClipboard.Data = an.Replicate();
		}

		/// <summary>
		/// Replaces the clipboard data with a list holding a replica of every annotation, in the
		/// container's order. With no clipboard or no annotations, the clipboard is left untouched
		/// rather than cleared.
		/// </summary>
		public virtual void CopyAllAnnotations()
		{
			if (_localClipboard == null)
				return;
			if (_annotationContainer.AnnotationsPresent == false)
				return;
			List<Annotation> anns = _annotationContainer.GetAnnotations();
			List<Annotation> newAnns = new List<Annotation>();
			for (int ix = 0; ix < anns.Count; ++ix)
				newAnns.Add(anns[ix].Replicate());
			_localClipboard.Data = newAnns;
		}

		/// <summary>
		/// Returns a display text when a single annotation or a non-empty list is available. It
		/// returns null for no clipboard, no data, an empty list or any other data type.
		/// </summary>
		public virtual String CanPaste
		{
			get
			{
				if (_localClipboard == null)
					return null;
				if (_localClipboard.Data is Annotation)
					return Properties.Resources.CopyPaste_Annotation;
				if (_localClipboard.Data is List<Annotation>)
				{
					List<Annotation> anns = (List<Annotation>)_localClipboard.Data;
					if (anns.Count > 0)
						return Properties.Resources.CopyPaste_AnnotationList;
				}
				return null;
			}
		}

		/// <summary>
		/// A single annotation on the clipboard is replicated again before it is renamed and added,
		/// so the object held by the clipboard is not the one placed in the container.
		/// </summary>
		public virtual void Paste(Point? loc = null)
		{
			if (_localClipboard == null)
				return;
			if (_localClipboard.Data is Annotation)
			{
				Annotation newAn = ((Annotation)_localClipboard.Data).Replicate();
				if (newAn != null)
				{
					_annotationContainer.UniqueAnnotationName(newAn);
					// Clearing the screen anchor and size leaves only the image coordinates set on
					// the pasted copy.
					newAn.AnchorScreen = PointF.Empty;
					newAn.SizeScreen = PointF.Empty;
					if (loc != null)
					{
						Point newPoint = loc.Value;
						// Point-based types are moved by their centroid: the mean of the image
						// points is subtracted and the click point added. For example, an outline
						// (0,0),(20,0),(20,10),(0,10) has centroid (10,5); pasted at (100,50) it
						// becomes (90,45),(110,45),(110,55),(90,55), and the anchor is set to the
						// click point. The type checks run in this order and only the first match
						// is used.
						if (newAn is PolylineAnnotation)
						{
							PolylineAnnotation polyline = newAn as PolylineAnnotation;
							// need to update image points as well as screen
							polyline.PointsScreen = null;
							float x = 0, y = 0;
							for (int ix = 0; ix < polyline.PointsImage.Length; ++ix)
							{
								x += polyline.PointsImage[ix].X;
								y += polyline.PointsImage[ix].Y;
							}
							x = x / polyline.PointsImage.Length;
							y = y / polyline.PointsImage.Length;
							for (int ix = 0; ix < polyline.PointsImage.Length; ++ix)
								polyline.PointsImage[ix] = new PointF((polyline.PointsImage[ix].X - x + newPoint.X), (polyline.PointsImage[ix].Y - y + newPoint.Y));

							polyline.AnchorImage = newPoint;
						}
						else if (newAn is PolygonAnnotation)
						{
							PolygonAnnotation polygon = newAn as PolygonAnnotation;
							// need to update image points as well as screen
							polygon.PointsScreen = null;
							float x = 0, y = 0;
							for (int ix = 0; ix < polygon.PointsImage.Length; ++ix)
							{
								x += polygon.PointsImage[ix].X;
								y += polygon.PointsImage[ix].Y;
							}
							x = x / polygon.PointsImage.Length;
							y = y / polygon.PointsImage.Length;
							for (int ix = 0; ix < polygon.PointsImage.Length; ++ix)
								polygon.PointsImage[ix] = new PointF((polygon.PointsImage[ix].X - x + newPoint.X), (polygon.PointsImage[ix].Y - y + newPoint.Y));

							polygon.AnchorImage = newPoint;
						}
						else if (newAn is MeasDistAnnotation)
						{
							MeasDistAnnotation poly = newAn as MeasDistAnnotation;
							// need to update image points as well as screen
							poly.PointsScreen = null;
							float x = 0, y = 0;
							for (int ix = 0; ix < poly.PointsImage.Length; ++ix)
							{
								x += poly.PointsImage[ix].X;
								y += poly.PointsImage[ix].Y;
							}
							x = x / poly.PointsImage.Length;
							y = y / poly.PointsImage.Length;
							for (int ix = 0; ix < poly.PointsImage.Length; ++ix)
								poly.PointsImage[ix] = new PointF((poly.PointsImage[ix].X - x + newPoint.X), (poly.PointsImage[ix].Y - y + newPoint.Y));

							poly.AnchorImage = newPoint;
						}
						else if (newAn is MeasAngleAnnotation)
						{
							MeasAngleAnnotation poly = newAn as MeasAngleAnnotation;
							// need to update image points as well as screen
							poly.PointsScreen = null;
							float x = 0, y = 0;
							for (int ix = 0; ix < poly.PointsImage.Length; ++ix)
							{
								x += poly.PointsImage[ix].X;
								y += poly.PointsImage[ix].Y;
							}
							x = x / poly.PointsImage.Length;
							y = y / poly.PointsImage.Length;
							for (int ix = 0; ix < poly.PointsImage.Length; ++ix)
								poly.PointsImage[ix] = new PointF((poly.PointsImage[ix].X - x + newPoint.X), (poly.PointsImage[ix].Y - y + newPoint.Y));

							poly.AnchorImage = newPoint;
						}
						else if (newAn.SizeImage != null)
						{
							float sx = newAn.SizeImage.Value.X - newAn.AnchorImage.Value.X;
							float sy = newAn.SizeImage.Value.Y - newAn.AnchorImage.Value.Y;
							newAn.AnchorImage = newPoint;
							newAn.SizeImage = new PointF(newAn.AnchorImage.Value.X + sx, newAn.AnchorImage.Value.Y + sy);
						}
						else
						{
							// Any other annotation only has its anchor moved to the click point.
							newAn.AnchorImage = newPoint;
						}
					}
					_annotationContainer.AddAnnotation(newAn, true, true);
				}
			}
			else if (_localClipboard.Data is List<Annotation>)	// List<Annotation>
			{
				// The list paste ignores loc, so a multi-annotation paste is never moved to the
				// click point.
				List<Annotation> anns = (List<Annotation>)_localClipboard.Data;
				// AddAnnotations adds replicas of the clipboard objects under unique names, so the
				// list can be pasted again.
				if (anns.Count > 0)
					_annotationContainer.AddAnnotations(anns, true, true);
			}
		}

		#endregion ---- Copy and Paste

		// Consider moving or sharing...
		public Point TargetTopRight
		{
			get
			{
				// Passes through the parent control's top-right corner unchanged.
				return ParentImageControl.TopRightCorner;
			}
		}

		public Size ImageSize
		{
			get
			{
				// Returns the size last stored by SetImageSize; nothing in this property derives
				// it from the displayed image.
				return _originalSize;
			}
		}

		public void SetImageSize(Size imgSize)
		{
			_originalSize = imgSize;
		}

		public PointF FrameCenter
		{
			get
			{
				// Midpoint of the image rectangle on screen. For example, left 10, right 410, top
				// 20 and bottom 320 give (210,170).
				return new PointF((ScreenImageRectangle.Left + ScreenImageRectangle.Right) / 2F,
					(ScreenImageRectangle.Top + ScreenImageRectangle.Bottom) / 2F);
			}
		}

		public uint? CurrentFrameIndex
		{
			get
			{
				return _currImageIndex;
			}
		}
    }
}
