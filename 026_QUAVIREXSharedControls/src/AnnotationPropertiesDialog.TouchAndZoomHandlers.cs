/*
 * Handles edits from the dialog's placement pad, zoom controls and grid fields by changing the
 * active annotation directly and reporting each change. Every handler that alters an annotation
 * first stores a Replicate() copy in originalAnnotation, then changes activeAnnotation, then calls
 * NotifyAnnotationChanged, so the copy holds the state from just before the latest edit. The zoom
 * handlers come in mirrored pairs, one set for the classic controls and one for the touch panel,
 * and each writes the new percentage into its partner control so both show the annotation's value.
 * Every handler except the placement pad returns at once while inUpdate is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using DevExpress.XtraCharts.Native;

namespace QUAVIREX.Shared.Controls
{
    public partial class AnnotationPropertiesDialog : Form
    {
        #region Touch Event Handlers

        /// <summary>
        /// Applies one step from the placement pad to the active annotation: a one-unit nudge in
        /// image coordinates, or a one-unit grow or shrink of a shape's width or height. Polygons
        /// and polylines are moved point by point in image space. Other annotations get a new
        /// screen anchor or screen size, found by converting image-space values through
        /// ImageToDisplay.
        /// </summary>
        private void _pnlTouchPlacement_PlacementChangeRequest(object sender, PlacementAction action) {
            if (activeAnnotation == null)
                return;

            Annotation annot = activeAnnotation;
            ShapeAnnotation rectAnnot = activeAnnotation as ShapeAnnotation;
            PolygonAnnotation polygonAnnot = annot as PolygonAnnotation;
            PolylineAnnotation polylineAnnot = annot as PolylineAnnotation;

            // Save original annotation for undo purposes
            originalAnnotation = annot.Replicate();

            // In the move branch, ptScreenPos first receives the shifted image-space anchor and is
            // converted to display coordinates only when it is assigned to AnchorScreen.
            PointF ptScreenPos = PointF.Empty;

            // Polygon and polyline are tested before the action, so only move actions have an
            // effect on them. A width or height action leaves both offsets at zero, the shape
            // stays put, and the change is still reported as a move.
            if (polygonAnnot != null || polylineAnnot != null) {
                float offsetX = 0, offsetY = 0;
                switch (action) {
                    case PlacementAction.MoveUp:
                        offsetX = 0; offsetY = -1;
                        break;
                    case PlacementAction.MoveDown:
                        offsetX = 0; offsetY = 1;
                        break;
                    case PlacementAction.MoveLeft:
                        offsetX = -1; offsetY = 0;
                        break;
                    case PlacementAction.MoveRight:
                        offsetX = 1; offsetY = 0;
                        break;
                }

                PointF[] points = null;
                if (polygonAnnot != null) {
                    // PointsScreen is cleared before the image points are shifted, leaving
                    // PointsImage as the point data when PositionAnnotation runs below.
                    polygonAnnot.PointsScreen = null;
                    points = polygonAnnot.PointsImage;
                }
                else if (polylineAnnot != null) {
                    polylineAnnot.PointsScreen = null;
                    points = polylineAnnot.PointsImage;
                }

                // Each element is shifted and written back into the array returned by PointsImage;
                // for example, (10, 20) with MoveLeft becomes (9, 20).
                for(int i=0; i<points.Length; i++) {
                    points[i] = points[i].Offset(offsetX, offsetY);
                }

                if (polygonAnnot != null) {
                    // The anchor follows the points by the same offset, and its screen value is
                    // cleared in the same way.
                    polygonAnnot.AnchorScreen = PointF.Empty;
                    polygonAnnot.AnchorImage = polygonAnnot.AnchorImage.Value.Offset(offsetX, offsetY);
                }
                else if(polylineAnnot != null) {
                    polylineAnnot.AnchorScreen = PointF.Empty;
                    polylineAnnot.AnchorImage = polylineAnnot.AnchorImage.Value.Offset(offsetX, offsetY);
                }
            }
            else if (action == PlacementAction.MoveUp || action == PlacementAction.MoveDown ||
                action == PlacementAction.MoveLeft || action == PlacementAction.MoveRight) {
                // For other annotations the anchor's image position is shifted by one unit, and
                // the move is expressed as a new AnchorScreen value converted back to display
                // coordinates.
                PointF ptImagPos = annot.AnchorImage.Value;
                switch (action) {
                    case PlacementAction.MoveUp:
                        ptScreenPos = ptImagPos.Offset(0, -1);
                        break;
                    case PlacementAction.MoveDown:
                        ptScreenPos = ptImagPos.Offset(0, 1);
                        break;
                    case PlacementAction.MoveLeft:
                        ptScreenPos = ptImagPos.Offset(-1, 0);
                        break;
                    case PlacementAction.MoveRight:
                        ptScreenPos = ptImagPos.Offset(1, 0);
                        break;
                }
                annot.AnchorScreen = this._annotationContainer.TargetControl.ImageToDisplay(ptScreenPos).Value;
            }
            else if (rectAnnot != null && (action == PlacementAction.WidthPlus || action == PlacementAction.WidthMinus)) {
                float fWidthImage = rectAnnot.WidthImage;
                switch (action) {
                    case PlacementAction.WidthPlus:
                        fWidthImage += 1;
                        break;
                    case PlacementAction.WidthMinus:
                        // Shrinking is refused when it would go below MinimumSizeImage; a width of
                        // 5 with a minimum of 5 stays 5, but the width is still recomputed and the
                        // change still reported.
                        if (fWidthImage - 1 >= rectAnnot.MinimumSizeImage)
                            fWidthImage -= 1;
                        break;
                }
                // The anchor is treated as the centre: two opposite corners of the resized box are
                // built in image space and converted to display coordinates, and their X distance
                // becomes the screen width. For example, anchor X 50 with width 10 grown to 11
                // gives corners at 44.5 and 55.5; at a display scale of 2 the screen width is 22.
                // Math.Abs keeps the width positive whatever order the corners have after
                // conversion.
                PointF ptImageSize = new PointF((annot.AnchorImage.Value.X - fWidthImage / 2),
                                                (annot.AnchorImage.Value.Y - annot.HeightImage / 2));
                PointF ptImagePos = new PointF((annot.AnchorImage.Value.X + fWidthImage / 2),
                                                (annot.AnchorImage.Value.Y + annot.HeightImage / 2));
                PointF ptDisplaySize = annot.Container.TargetControl.ImageToDisplay(ptImageSize).Value;
                PointF ptDisplayPos = rectAnnot.Container.TargetControl.ImageToDisplay(ptImagePos).Value;
                rectAnnot.Width = Math.Abs(ptDisplayPos.X - ptDisplaySize.X);
            }
            else if (rectAnnot != null && (action == PlacementAction.HeightPlus || action == PlacementAction.HeightMinus)) {
                // Height mirrors the width branch: shrinking stops at MinimumSizeImage, and the Y
                // distance between the converted corners becomes the screen height.
                float fHeightImage = rectAnnot.HeightImage;
                switch (action) {
                    case PlacementAction.HeightPlus:
                        fHeightImage += 1;
                        break;
                    case PlacementAction.HeightMinus:
                        if (fHeightImage - 1 >= rectAnnot.MinimumSizeImage)
                            fHeightImage -= 1;
                        break;
                }
                PointF ptImageSizePos = new PointF(annot.AnchorImage.Value.X - annot.WidthImage / 2,
                                                    annot.AnchorImage.Value.Y - fHeightImage / 2);
                PointF ptImageSizeNeg = new PointF(annot.AnchorImage.Value.X + annot.WidthImage / 2,
                                                    annot.AnchorImage.Value.Y + fHeightImage / 2);
                PointF ptDisplaySizePos = annot.Container.TargetControl.ImageToDisplay(ptImageSizePos).Value;
                PointF ptDisplaySizeNeg = rectAnnot.Container.TargetControl.ImageToDisplay(ptImageSizeNeg).Value;
                rectAnnot.Height = Math.Abs(ptDisplaySizeNeg.Y - ptDisplaySizePos.Y);
            }
            else
                throw (new Exception("RoiPropertiesDialog._pnlTouchPlacement_PlacementChangeRequest - Unrecognized action"));
            
            // Annotations changed in screen units are finished through CompleteScreenAdjustment,
            // while polygons and polylines, changed in image units, are laid out again by
            // PositionAnnotation.
            if(polygonAnnot == null && polylineAnnot == null)
                _annotationContainer.CompleteScreenAdjustment(annot);
            else
                _annotationContainer.PositionAnnotation(annot);
            // Resizes are reported as MoveAnnotation, the same as nudges.
            NotifyAnnotationChanged(ObjectAction.ObjectActionType.MoveAnnotation);

            UpdateControls(false);
        }

        /// <summary>
        /// Zoom track bar. When its value differs from the annotation, the handler takes a
        /// snapshot, sets ZoomPercent and reports the change, then brings the up-down into line.
        /// Setting the up-down raises nudZoomPct_ValueChanged, which finds the values equal, so no
        /// second snapshot or notification occurs and the pair stops.
        /// </summary>
        private void trkZoomPct_ValueChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;

            ZoomAnnotation zoomAnnot = activeAnnotation as ZoomAnnotation;
            if (zoomAnnot != null) {
                if (zoomAnnot.ZoomPercent != this.trkZoomPct.Value) {
                    // Save original annotation for undo purposes
                    originalAnnotation = zoomAnnot.Replicate();
                    zoomAnnot.ZoomPercent = this.trkZoomPct.Value;
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                }
                // The comparison avoids writing the up-down when it already matches, so its
                // handler is not entered without need.
                if ((float)this.nudZoomPct.Value != zoomAnnot.ZoomPercent)
                    this.nudZoomPct.Value = (Decimal)zoomAnnot.ZoomPercent;
            }
        }

        /// <summary>
        /// Touch-panel twin of the track bar handler. It reads sldZoomPct and syncs the panel's own
        /// up-down, not the classic one.
        /// </summary>
        private void TouchSldZoomPct_ValueChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;

            ZoomAnnotation zoomAnnot = activeAnnotation as ZoomAnnotation;
            if (zoomAnnot != null) {
                if (zoomAnnot.ZoomPercent != this._pnlTouchZoom.sldZoomPct.Value) {
                    // Save original annotation for undo purposes
                    originalAnnotation = zoomAnnot.Replicate();
                    zoomAnnot.ZoomPercent = this._pnlTouchZoom.sldZoomPct.Value;
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                }
                if ((float)this._pnlTouchZoom.nudZoomPct.Value != zoomAnnot.ZoomPercent)
                    this._pnlTouchZoom.nudZoomPct.Value = (Decimal)zoomAnnot.ZoomPercent;
            }
        }

        /// <summary>
        /// Zoom up-down, the partner of trkZoomPct_ValueChanged. The track bar receives an int
        /// cast, which truncates: if the up-down holds 150.5, the track bar gets 150. Its handler
        /// then sees 150.5 differ from 150, sets the zoom to 150, and that value flows back into
        /// the up-down.
        /// </summary>
        private void nudZoomPct_ValueChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;

            ZoomAnnotation zoomAnnot = activeAnnotation as ZoomAnnotation;
            if (zoomAnnot != null) {
                if (zoomAnnot.ZoomPercent != (float)this.nudZoomPct.Value) {
                    // Save original annotation for undo purposes
                    originalAnnotation = zoomAnnot.Replicate();
                    zoomAnnot.ZoomPercent = (float)this.nudZoomPct.Value;
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                }
                // The int track value is compared with the float percentage, so any fraction
                // counts as a difference.
                if (this.trkZoomPct.Value != zoomAnnot.ZoomPercent)
                    this.trkZoomPct.Value = (int)zoomAnnot.ZoomPercent;
            }
        }

        /// <summary>
        /// Touch-panel twin of the up-down handler. It syncs sldZoomPct with the same int
        /// truncation.
        /// </summary>
        private void TouchNudZoomPct_ValueChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;

            ZoomAnnotation zoomAnnot = activeAnnotation as ZoomAnnotation;
            if (zoomAnnot != null) {
                if (zoomAnnot.ZoomPercent != (float)this._pnlTouchZoom.nudZoomPct.Value) {
                    // Save original annotation for undo purposes
                    originalAnnotation = zoomAnnot.Replicate();
                    zoomAnnot.ZoomPercent = (float)this._pnlTouchZoom.nudZoomPct.Value;
                    NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
                }
                if (this._pnlTouchZoom.sldZoomPct.Value != zoomAnnot.ZoomPercent)
                    this._pnlTouchZoom.sldZoomPct.Value = (int)zoomAnnot.ZoomPercent;
            }
        }

        /// <summary>
        /// Connector visibility has no partner control to sync. Only the snapshot, assignment and
        /// notification run, and only when the checkbox differs from ShowConnector.
        /// </summary>
        private void cbZoomConnect_CheckedChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;

            ZoomAnnotation zoomAnnot = activeAnnotation as ZoomAnnotation;
            if (zoomAnnot != null && zoomAnnot.ShowConnector != this.cbZoomConnect.Checked) {
                // Save original annotation for undo purposes
                originalAnnotation = zoomAnnot.Replicate();
                zoomAnnot.ShowConnector = this.cbZoomConnect.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Same as the classic checkbox handler for the touch panel's checkbox; the classic
        /// checkbox is not updated here.
        /// </summary>
        private void TouchCbZoomConnect_CheckedChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;

            ZoomAnnotation zoomAnnot = activeAnnotation as ZoomAnnotation;
            if (zoomAnnot != null && zoomAnnot.ShowConnector != this._pnlTouchZoom.cbZoomConnect.Checked) {
                // Save original annotation for undo purposes
                originalAnnotation = zoomAnnot.Replicate();
                zoomAnnot.ShowConnector = this._pnlTouchZoom.cbZoomConnect.Checked;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Grid rows follow the same guard, snapshot, assign and notify order. The decimal up-down
        /// value is cast to int, so both the comparison and the assignment use the truncated count.
        /// </summary>
        private void nudRows_ValueChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;

            ScaledGridAnnotation sgridAnnot = activeAnnotation as ScaledGridAnnotation;
            if (sgridAnnot != null && sgridAnnot.Rows != (int)this.nudRows.Value) {
                // Save original annotation for undo purposes
                originalAnnotation = sgridAnnot.Replicate();
                sgridAnnot.Rows = (int)this.nudRows.Value;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// Grid columns, handled the same way as rows.
        /// </summary>
        private void nudCols_ValueChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;

            ScaledGridAnnotation sgridAnnot = activeAnnotation as ScaledGridAnnotation;
            if (sgridAnnot != null && sgridAnnot.Cols != (int)this.nudCols.Value) {
                // Save original annotation for undo purposes
                originalAnnotation = sgridAnnot.Replicate();
                sgridAnnot.Cols = (int)this.nudCols.Value;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// CellWidth comes from the X units field; the int cast drops any fraction, so 2.7 becomes
        /// 2.
        /// </summary>
        private void nudXUnits_ValueChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;

            ScaledGridAnnotation sgridAnnot = activeAnnotation as ScaledGridAnnotation;
            if (sgridAnnot != null && sgridAnnot.CellWidth != (int)this.nudXUnits.Value) {
                // Save original annotation for undo purposes
                originalAnnotation = sgridAnnot.Replicate();
                sgridAnnot.CellWidth = (int)this.nudXUnits.Value;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        /// <summary>
        /// CellHeight comes from the Y units field and follows the same pattern as CellWidth.
        /// </summary>
        private void nudYUnits_ValueChanged(object sender, EventArgs e) {
            if (inUpdate)
                return;

            ScaledGridAnnotation sgridAnnot = activeAnnotation as ScaledGridAnnotation;
            if (sgridAnnot != null && sgridAnnot.CellHeight != (int)this.nudYUnits.Value) {
                // Save original annotation for undo purposes
                originalAnnotation = sgridAnnot.Replicate();
                sgridAnnot.CellHeight = (int)this.nudYUnits.Value;
                NotifyAnnotationChanged(ObjectAction.ObjectActionType.ChangeAnnotation);
            }
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            // components is released only when disposing is true; base.Dispose runs in both cases.
            if( disposing && (components != null) )
                components.Dispose();
            base.Dispose( disposing );
        }
    }
}
