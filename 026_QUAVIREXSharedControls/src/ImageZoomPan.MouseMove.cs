/*
 * Mouse movement over the control is routed to the first active mode among grid drag, annotation
 * drag, distance-marker drag, region-segment drag, right-button panning and tooltip tracking,
 * tested in that order. Annotations and distance markers are edited in screen coordinates, and the
 * matching image-space caches are cleared. Region segments are edited in raw-image coordinates,
 * and their screen caches are cleared instead. Each mode that changes something calls Invalidate
 * and increments the shared _msMvInv counter, forcing a synchronous Update once it reaches
 * MSMVINV_MAX. GetTooltipText and GetDataValue supply tooltip content, and the resize handler
 * keeps _centerPt current for tooltip placement.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LorraRex;
using ImageAccess;
using M = QUAVIREX.Shared.Controls.DrawingMath;

namespace QUAVIREX.Shared.Controls
{
  public partial class ImageZoomPan : UserControl,IAnnotatable
  {
    /// <summary>
    /// Every branch measures movement against _ptLast, which is written at the end of the method
    /// for every move that passes the threshold check.
    /// </summary>
    private void ImageZoomPan_MouseMove(object sender, MouseEventArgs e)
    {
      // ptImg holds client (screen) coordinates taken straight from the event, not image
      // coordinates.
      Point ptImg=new Point(e.X,e.Y);
      // Small moves return before _ptLast is written, so slow motion accumulates until its
      // M.Distance from the last processed point reaches MSMV_THOLD.
      if(M.Distance(_ptLast,ptImg)<MSMV_THOLD) return;
      // Shift is read once here and is used only by the shape-resize branches to force equal width
      // and height.
      bool shiftKeyDwn=(ModifierKeys & Keys.Shift)==Keys.Shift;

      int gridDX,gridDY;
      // The grid offset shifts by the screen delta since the last processed move, e.g. last
      // (100,50) and now (104,47) gives (4,-3).
      if(GridDragActive)
      {
        gridDX=ptImg.X-_ptLast.X;
        gridDY=ptImg.Y-_ptLast.Y;
        UpdateGridOffsetsScreen(gridDX,gridDY);
        _ptLast=ptImg;
      }
      else if(_annotationDrag)
      {
        // If the drag flag is set with no active annotation, a message box is shown and nothing
        // moves.
        if(_activeAnnotation==null)
        {
          MessageBox.Show("ImageZoomPan_MouseMove: _annotationDrag set with _activeAnnotation == null");
        }
        else if(_dstRect.Contains(ptImg))
        {
          // While an annotation is being created, the moving point is the one under construction
          // rather than an existing handle.
          if(_activeAnnotation.Creating)
          {
            PolygonAnnotation polygonAnnotation=_activeAnnotation as PolygonAnnotation;
            PolylineAnnotation polylineAnnotation=_activeAnnotation as PolylineAnnotation;
            MeasurementAnnotation measurementAnnotation=_activeAnnotation as MeasurementAnnotation;
            Roi roi=_activeAnnotation as Roi;
            if(polygonAnnotation!=null)
            {
              // The image-space points are cleared whenever PointsScreen is edited, so the two
              // sets are not kept side by side.
              polygonAnnotation.PointsImage=null;

              // The drag offset is added so the handle keeps the same displacement from the cursor
              // that it had when the drag began.
              ptImg.Offset(_annotationDragOffset.X,_annotationDragOffset.Y);
              polygonAnnotation.PointsScreen[polygonAnnotation.ActiveHandle]=ptImg;
            }
            else if(polylineAnnotation!=null)
            {
              polylineAnnotation.PointsImage=null;

              ptImg.Offset(_annotationDragOffset.X,_annotationDragOffset.Y);
              polylineAnnotation.PointsScreen[polylineAnnotation.ActiveHandle]=ptImg;
            }
            else if(measurementAnnotation!=null)
            {
              measurementAnnotation.PointsImage=null;

              ptImg.Offset(_annotationDragOffset.X,_annotationDragOffset.Y);
              measurementAnnotation.PointsScreen[measurementAnnotation.ActiveHandle]=ptImg;
              // A measurement also mirrors the placed point into CreatePointEnd.
              measurementAnnotation.CreatePointEnd=ptImg;
            }
            else if(roi!=null)
            {
              // The ROI end point is clamped per axis so it lies no farther from CreatePointStart
              // than the maximum display size, and a maximum of zero or less disables the limit.
              // For example, with start x 100, maximum width 50 and cursor x 180, Dx 80 becomes 50
              // and xx becomes 150. A cursor at x 30 gives Dx -70, which becomes -50, so xx is 50.
              // No drag offset is applied to an ROI.
              float xx=ptImg.X,yy=ptImg.Y;
              if(roi.MaximumWidthDisplay>0)
              {
                float Dx=xx-roi.CreatePointStart.X;
                if(Math.Abs(Dx)>roi.MaximumWidthDisplay)
                { Dx=(Dx>=0.0f)?(roi.MaximumWidthDisplay):(-roi.MaximumWidthDisplay);
                  xx=roi.CreatePointStart.X+Dx;
                }
              }
              if(roi.MaximumHeightDisplay>0)
              {
                float Dy=yy-roi.CreatePointStart.Y;
                if(Math.Abs(Dy)>roi.MaximumHeightDisplay)
                { Dy=(Dy>=0.0f)?(roi.MaximumHeightDisplay):(-roi.MaximumHeightDisplay);
                  yy=roi.CreatePointStart.Y+Dy;
                }
              }
              ptImg=System.Drawing.Point.Round(new System.Drawing.PointF(xx,yy));
              roi.CreatePointEnd=ptImg;
              // _ptLast takes the clamped point, so the next threshold check measures from the
              // clamped position rather than from the cursor.
              _ptLast=ptImg;
            }
            else _activeAnnotation.CreatePointEnd=ptImg;

            Invalidate();

            // Invalidate only queues a repaint, and every MSMVINV_MAX-th counted move also calls
            // Update so the paint happens immediately.
            if(++_msMvInv >= MSMVINV_MAX) Update();
          }
          else
          {
            PolygonAnnotation polygonAnnotation=_activeAnnotation as PolygonAnnotation;
            PolylineAnnotation polylineAnnotation=_activeAnnotation as PolylineAnnotation;
            MeasurementAnnotation measurementAnnotation=_activeAnnotation as MeasurementAnnotation;
            // A negative ActiveHandle means the annotation body is grabbed, so the whole
            // annotation is translated instead of one handle.
            if(_activeAnnotation.ActiveHandle<0)
            {
              ptImg.Offset(_annotationDragOffset.X,_annotationDragOffset.Y);
              if(polygonAnnotation!=null)
              {
                // All points shift by the anchor's displacement, e.g. anchor (200,120) and new
                // point (210,115) add (10,-5) to every vertex.
                float delX=ptImg.X-polygonAnnotation.AnchorScreen.X;
                float delY=ptImg.Y-polygonAnnotation.AnchorScreen.Y;

                polygonAnnotation.PointsImage=null;

                polygonAnnotation.AnchorScreen=ptImg;
                for(int ii=0; ii < polygonAnnotation.NumPoints; ii++)
                {
                  polygonAnnotation.PointsScreen[ii].X+=delX;
                  polygonAnnotation.PointsScreen[ii].Y+=delY;
                }
              }
              else if(polylineAnnotation!=null)
              {
                float delX=ptImg.X-polylineAnnotation.AnchorScreen.X;
                float delY=ptImg.Y-polylineAnnotation.AnchorScreen.Y;

                polylineAnnotation.PointsImage=null;

                polylineAnnotation.AnchorScreen=ptImg;
                for(int ii=0; ii < polylineAnnotation.NumPoints; ii++)
                {
                  polylineAnnotation.PointsScreen[ii].X+=delX;
                  polylineAnnotation.PointsScreen[ii].Y+=delY;
                }
              }
              else if(measurementAnnotation!=null)
              {
                float delX=ptImg.X-measurementAnnotation.AnchorScreen.X;
                float delY=ptImg.Y-measurementAnnotation.AnchorScreen.Y;
                // Each translated point is kept only while it lies inside _dstRect, and the loop
                // stops at the first point that falls outside.
                List<PointF> pts=new List<PointF>();
                for(int jj=0; jj < measurementAnnotation.NumPoints; jj++)
                { PointF nextPt=new PointF(measurementAnnotation.PointsScreen[jj].X+delX,measurementAnnotation.PointsScreen[jj].Y+delY);
                  if(!_dstRect.Contains(Point.Round(nextPt))) break;
                
                  pts.Add(nextPt);
                }
                // The measurement moves only when every point survived; otherwise it stays where
                // it was on this move.
                if(pts.Count==measurementAnnotation.PointsScreen.Length)
                { measurementAnnotation.PointsImage=null;

                  measurementAnnotation.AnchorScreen=ptImg;
                  measurementAnnotation.PointsScreen=pts.ToArray();
                  // The value label moves by the same delta, and turning off AutoDisplayPosition
                  // keeps it where it was dragged.
                  measurementAnnotation.ValueDispImage=null;
                  measurementAnnotation.ValueDispScreen=new PointF(measurementAnnotation.ValueDispScreen.X+delX,measurementAnnotation.ValueDispScreen.Y+delY);
                  measurementAnnotation.AutoDisplayPosition=false;
                }
              }
              else {
                // Annotations without a point list are moved by their anchor alone.
                _activeAnnotation.AnchorScreen=ptImg;
              }
            }
            else
            {
              // A non-negative handle resizes or reshapes the annotation, and how the handle
              // number is read depends on the annotation's type.
              LineAnnotation lineAnnotation=_activeAnnotation as LineAnnotation;
              ShapeAnnotation shapeAnnotation=_activeAnnotation as ShapeAnnotation;
              ImageAnnotation imageAnnotation=_activeAnnotation as ImageAnnotation;
              ZoomAnnotation zoomAnnotation=_activeAnnotation as ZoomAnnotation;
              Roi roi=_activeAnnotation as Roi;
              if(lineAnnotation!=null)
              {
                if(lineAnnotation.ActiveHandle==0)
                { ptImg.Offset(_annotationDragOffset.X,_annotationDragOffset.Y);
                  // If the dragged start point comes closer to the end point than
                  // MinimumSizeDisplay, it is set from M.ExtendLine with that minimum instead of
                  // the cursor position. The end-point handle below follows the same rule.
                  if(M.Distance(lineAnnotation.EndPoint,ptImg) < lineAnnotation.MinimumSizeDisplay)
                    lineAnnotation.StartPoint=M.ExtendLine(lineAnnotation.EndPoint,ptImg,lineAnnotation.MinimumSizeDisplay);
                  else lineAnnotation.StartPoint=ptImg;
                }
                else if(lineAnnotation.ActiveHandle==1)
                { ptImg.Offset(_annotationDragOffset.X,_annotationDragOffset.Y);
                  if(M.Distance(lineAnnotation.StartPoint,ptImg) < lineAnnotation.MinimumSizeDisplay)
                    lineAnnotation.EndPoint=M.ExtendLine(lineAnnotation.StartPoint,ptImg,lineAnnotation.MinimumSizeDisplay);
                  else lineAnnotation.EndPoint=ptImg;
                }

                // The cached image anchor and size are cleared after either endpoint changes.
                lineAnnotation.AnchorImage=null;
                lineAnnotation.SizeImage=null;
              }
              else if(polygonAnnotation!=null)
              {
                // For polygons and polylines, ActiveHandle indexes PointsScreen directly, so it
                // must be a valid vertex index.
                polygonAnnotation.PointsImage=null;

                ptImg.Offset(_annotationDragOffset.X,_annotationDragOffset.Y);
                polygonAnnotation.PointsScreen[polygonAnnotation.ActiveHandle]=ptImg;
              }
              else if(polylineAnnotation!=null)
              {
                polylineAnnotation.PointsImage=null;

                ptImg.Offset(_annotationDragOffset.X,_annotationDragOffset.Y);
                polylineAnnotation.PointsScreen[polylineAnnotation.ActiveHandle]=ptImg;
              }
              else if(measurementAnnotation!=null)
              {
                // A handle index at or past the point count selects the value label, e.g. with two
                // points handle 2 drags the label instead of a point.
                if(measurementAnnotation.ActiveHandle>=measurementAnnotation.PointsScreen.Length)
                {
                  measurementAnnotation.ValueDispImage=null;
                  ptImg.Offset(_annotationDragOffset.X,_annotationDragOffset.Y);
                  measurementAnnotation.ValueDispScreen=ptImg;
                  measurementAnnotation.AutoDisplayPosition=false;
                }
                else
                {
                  measurementAnnotation.PointsImage=null;
                  ptImg.Offset(_annotationDragOffset.X,_annotationDragOffset.Y);
                  measurementAnnotation.PointsScreen[measurementAnnotation.ActiveHandle]=ptImg;
                }
              }
              else if(shapeAnnotation!=null)
              {
                // ptA keeps the cursor without the drag offset, and the edge moves below use it,
                // while rotation and zoom targeting use the offset point.
                Point ptA=new Point(ptImg.X,ptImg.Y);

                ptImg.Offset(_annotationDragOffset.X,_annotationDragOffset.Y);

                PointF center=shapeAnnotation.AnchorScreen;

                Rectangle scrn=Rectangle.Round(shapeAnnotation.ScreenRectangle);
                Rectangle nscrn=scrn;

                float dX=ptImg.X-center.X;
                float dY=ptImg.Y-center.Y;

                // t is the angle of the offset cursor around AnchorScreen, and it is used for
                // rotation and for picking the dominant axis.
                double t=Math.Atan2(dY,dX);

                // These start as the current rectangle, so a handle that moves only one axis
                // leaves the other unchanged. Height handles 1, 5 and the corners 2, 4, 6, 8 move
                // the edge on the cursor's side of the center. For example, with top 100, bottom
                // 200 and center y 150, a cursor at y 80 gives top 80 and height 120.
                int left=scrn.X;
                int top=scrn.Y;
                int width=scrn.Width;
                int height=scrn.Height;

                // Handle 0 either sets a zoom annotation's target or rotates the shape. A cursor
                // straight above the center gives t of -90 degrees, so Angle becomes 0.
                if(shapeAnnotation.ActiveHandle==0)
                { if(zoomAnnotation!=null) zoomAnnotation.SetTargetScreenLocation(ptImg); else shapeAnnotation.Angle=-90.0f-(float)M.RadToDeg(t);
                }
                else
                { if(shapeAnnotation.ActiveHandle==1 || shapeAnnotation.ActiveHandle==5 ||
                  shapeAnnotation.ActiveHandle==2 || shapeAnnotation.ActiveHandle==4 ||
                  shapeAnnotation.ActiveHandle==6 || shapeAnnotation.ActiveHandle==8)
                  { if(ptA.Y<=center.Y) { height=scrn.Bottom-ptA.Y; top=ptA.Y; }
                    else { height=ptA.Y-scrn.Top; top=scrn.Top; }
                  }
                  // Width handles 3, 7 and the corners follow the same rule horizontally, keeping
                  // the opposite edge fixed.
                  if(shapeAnnotation.ActiveHandle==3 || shapeAnnotation.ActiveHandle==7 ||
                  shapeAnnotation.ActiveHandle==2 || shapeAnnotation.ActiveHandle==4 ||
                  shapeAnnotation.ActiveHandle==6 || shapeAnnotation.ActiveHandle==8)
                  { if(ptA.X<=center.X) { width=scrn.Right-ptA.X; left=ptA.X; }
                    else { width=ptA.X-scrn.Left; left=scrn.Left; }
                  }

                  // A new rectangle is built and applied only for resize handles; rotation leaves
                  // the rectangle alone.
                  nscrn=new Rectangle(left,top,width,height);

                  shapeAnnotation.SetScreenRectangle(nscrn);
                }

                // The minimum size is rounded up, so a MinimumSizeDisplay of 7.2 forces at least 8
                // in each dimension.
                if(shapeAnnotation.Width<Math.Ceiling(shapeAnnotation.MinimumSizeDisplay))
                  shapeAnnotation.Width=(float)Math.Ceiling(shapeAnnotation.MinimumSizeDisplay);
                if(shapeAnnotation.Height<Math.Ceiling(shapeAnnotation.MinimumSizeDisplay))
                  shapeAnnotation.Height=(float)Math.Ceiling(shapeAnnotation.MinimumSizeDisplay);

                // For an image with a fixed aspect ratio, handles 3 and 7 derive height from
                // width, and handles 1 and 5 derive width from height. Corner handles follow
                // whichever axis of the cursor offset is larger. For example, a ratio of 2 and
                // width 150 give height 75.
                if(imageAnnotation!=null && imageAnnotation.AspectRatioFixed==true && imageAnnotation.AspectRatio!=null)
                {
                  if(imageAnnotation.ActiveHandle==7 || imageAnnotation.ActiveHandle==3)
                    imageAnnotation.Height=(int)Math.Round(imageAnnotation.Width/imageAnnotation.AspectRatio.Value);
                  else if(shapeAnnotation.ActiveHandle==5 || shapeAnnotation.ActiveHandle==1)
                    imageAnnotation.Width=(int)Math.Round(imageAnnotation.AspectRatio.Value*imageAnnotation.Height);
                  else if(Math.Abs(dX)>Math.Abs(dY))
                    imageAnnotation.Height=(int)Math.Round(imageAnnotation.Width/imageAnnotation.AspectRatio.Value);
                  else imageAnnotation.Width=(int)Math.Round(imageAnnotation.AspectRatio.Value*imageAnnotation.Height);
                }
                else if(shapeAnnotation!=null && shiftKeyDwn)
                {
                  // Without a fixed aspect ratio, Shift makes the shape square using the same
                  // handle and axis rules.
                  if(shapeAnnotation.ActiveHandle==7 || shapeAnnotation.ActiveHandle==3) shapeAnnotation.Height=shapeAnnotation.Width;
                  else if(shapeAnnotation.ActiveHandle==5 || shapeAnnotation.ActiveHandle==1) shapeAnnotation.Width=shapeAnnotation.Height;
                  else if(Math.Abs(dX)>Math.Abs(dY)) shapeAnnotation.Height=shapeAnnotation.Width;
                  else shapeAnnotation.Width=shapeAnnotation.Height;
                }

                // ROI minimum and maximum sizes are applied last, so they can override the Shift
                // square. A limit of zero or less is ignored.
                if(roi!=null)
                {
                  if(roi.MinimumWidthDisplay>0 && roi.Width<roi.MinimumWidthDisplay)
                    roi.Width=roi.MinimumWidthDisplay;
                  if(roi.MinimumHeightDisplay>0 && roi.Height<roi.MinimumHeightDisplay)
                    roi.Height=roi.MinimumHeightDisplay;
                  if(roi.MaximumWidthDisplay>0 && roi.Width>roi.MaximumWidthDisplay)
                    roi.Width=roi.MaximumWidthDisplay;
                  if(roi.MaximumHeightDisplay>0 && roi.Height>roi.MaximumHeightDisplay)
                    roi.Height=roi.MaximumHeightDisplay;
                }
              }
            }
            // The container is told about every edit made to an existing annotation, but not about
            // in-progress creation moves.
            _annotationContainer.ProcessExternalAnnotationChange();

            Invalidate();

            if(++_msMvInv >= MSMVINV_MAX) Update();

            // An edited ROI that is not locked is marked Volatile.
            if(_activeAnnotation.IsROI && !((Roi)_activeAnnotation).Locked)
              ((Roi)_activeAnnotation).Volatile = true;
          }
        }
      }
      else if(_distMarkerDrag)
      {
        // A distance-marker move proceeds only when the cursor maps onto the raw image; the mapped
        // point itself is not used further.
        System.Drawing.PointF? imgPtn=ScreenToRawImage(e.Location);
        if(imgPtn.HasValue)
        {
          if(_activeDistMarker==null)
          {
            MessageBox.Show("ImageZoomPan_MouseMove: _distMarkerDrag set with _activeDistMarker == null");
          }
          else if(_dstRect.Contains(ptImg))
          {
            // Dragging the body moves the anchor and clears the cached image anchor and size.
            if(_activeDistMarker.ActiveHandle<0)
            {
              ptImg.Offset(_distMarkerDragOffset.X,_distMarkerDragOffset.Y);
              _activeDistMarker.AnchorScreen=ptImg;
              _activeDistMarker.AnchorImage=null;
              _activeDistMarker.SizeImage=null;
            }
            else
            {
              LineAnnotation lineAnnotation=_activeDistMarker as LineAnnotation;
              if(lineAnnotation!=null)
              {
                if(lineAnnotation.ActiveHandle==0)
                { ptImg.Offset(_distMarkerDragOffset.X,_distMarkerDragOffset.Y);
                  if(M.Distance(lineAnnotation.EndPoint,ptImg) < lineAnnotation.MinimumSizeDisplay)
                    lineAnnotation.StartPoint=M.ExtendLine(lineAnnotation.EndPoint,ptImg,lineAnnotation.MinimumSizeDisplay);
                  else lineAnnotation.StartPoint=ptImg;
                }
                else if(lineAnnotation.ActiveHandle==1)
                { ptImg.Offset(_distMarkerDragOffset.X,_distMarkerDragOffset.Y);
                  if(M.Distance(lineAnnotation.StartPoint,ptImg) < lineAnnotation.MinimumSizeDisplay)
                    lineAnnotation.EndPoint=M.ExtendLine(lineAnnotation.StartPoint,ptImg,lineAnnotation.MinimumSizeDisplay);
                  else lineAnnotation.EndPoint=ptImg;
                }
                lineAnnotation.AnchorImage=null;
                lineAnnotation.SizeImage=null;
              }
            }

            // Listeners get a Drag notification on every accepted move, after the marker has been
            // updated.
            DistanceMarkerDragAction?.Invoke(this,_activeDistMarker,DistanceMarkerDragActionType.Drag);

            Invalidate();

            if(++_msMvInv >= MSMVINV_MAX) Update();
          }
        }
      }
      else if(_regionSegmentDrag)
      {
        // Region segments are edited in raw-image coordinates, so the cursor is converted first
        // and the screen-space caches are cleared.
        System.Drawing.PointF? imgPtn=ScreenToRawImage(e.Location);
        if(imgPtn.HasValue)
        {
          PointF imgPt=imgPtn.Value;

          if(_activeRegionSegment==null)
          {
            MessageBox.Show("ImageZoomPan_MouseMove: _regionSegmentDrag set with _activeRegionSegment == null");
          }
          else if(_dstRect.Contains(ptImg))
          {
            if(_activeRegionSegment.Creating)
            {
              PolygonAnnotation polygonAnnotation=_activeRegionSegment as PolygonAnnotation;
              if(polygonAnnotation!=null)
              {
                // During creation the last vertex of PointsImage follows the cursor, and the
                // anchor is recomputed with M.Mean over all vertices.
                polygonAnnotation.PointsScreen=null;
                polygonAnnotation.PointsImage[polygonAnnotation.NumPoints-1]=new PointF(imgPt.X+_regionSegmentDragOffset.X,imgPt.Y+_regionSegmentDragOffset.Y);
                polygonAnnotation.AnchorImage=M.Mean(polygonAnnotation.PointsImage);
              }
              else _activeRegionSegment.CreatePointEnd=imgPt;

              Invalidate();

              if(++_msMvInv >= MSMVINV_MAX) Update();
            }
            else
            {
              PolygonAnnotation polygonAnnotation=_activeRegionSegment as PolygonAnnotation;
              if(_activeRegionSegment.ActiveHandle<0)
              { PointF nPt=new PointF(imgPt.X+_regionSegmentDragOffset.X,imgPt.Y+_regionSegmentDragOffset.Y);

                if(polygonAnnotation!=null)
                {
                  // The body translation measures from AnchorImage, so the polygon must already
                  // have an image anchor. Every vertex moves by the delta, and the anchor is then
                  // recomputed from the moved vertices.
                  float delX=nPt.X-polygonAnnotation.AnchorImage.Value.X;
                  float delY=nPt.Y-polygonAnnotation.AnchorImage.Value.Y;

                  polygonAnnotation.AnchorScreen=PointF.Empty;
                  polygonAnnotation.PointsScreen=null;

                  for(int ii=0; ii < polygonAnnotation.NumPoints; ii++)
                  {
                    polygonAnnotation.PointsImage[ii].X+=delX;
                    polygonAnnotation.PointsImage[ii].Y+=delY;
                  }

                  polygonAnnotation.AnchorImage=M.Mean(polygonAnnotation.PointsImage);
                }
                else _activeRegionSegment.LocationImage=nPt;
              }
              else
              { PointF nPt=new PointF(imgPt.X+_regionSegmentDragOffset.X,imgPt.Y+_regionSegmentDragOffset.Y);

                if(polygonAnnotation!=null)
                { polygonAnnotation.PointsScreen=null;
                  polygonAnnotation.PointsImage[polygonAnnotation.ActiveHandle]=nPt;
                }
                else
                { ShapeAnnotation shapeAnnotation=_activeRegionSegment as ShapeAnnotation;

                  if(shapeAnnotation!=null)
                  { PointF center=shapeAnnotation.AnchorImage.Value;
                    // The shape is sized symmetrically about its center, so each size is twice a
                    // distance from the center. X and Y are the absolute cosine and sine parts of
                    // rr at angle tr. For example, with center (100,100) and cursor (130,140), rr
                    // is 50. If tr equals t, X is 30 and Y is 40, so a corner handle gives width
                    // 60 and height 80, while handle 3 gives width 100.
                    float dX=nPt.X-center.X;
                    float dY=nPt.Y-center.Y;
                    float rr=(float)Math.Sqrt(dX*dX+dY*dY);
                    double t=Math.Atan2(dY,dX);
                    double tr=t+M.DegToRad(shapeAnnotation.Angle);
                    float X=rr*(float)Math.Abs(Math.Cos(tr));
                    float Y=rr*(float)Math.Abs(Math.Sin(tr));

                    switch(shapeAnnotation.ActiveHandle)
                    { case 0: shapeAnnotation.Angle=-90.0f-(float)M.RadToDeg(t); break;
                      case 1: shapeAnnotation.HeightImage=2*rr;  break;
                      case 2: shapeAnnotation.HeightImage=2*Y; shapeAnnotation.WidthImage=2*X; break;
                      case 3: shapeAnnotation.WidthImage=2*rr; break;
                      case 4: shapeAnnotation.HeightImage=2*Y; shapeAnnotation.WidthImage=2*X; break;
                      case 5: shapeAnnotation.HeightImage=2*rr; break;
                      case 6: shapeAnnotation.HeightImage=2*Y; shapeAnnotation.WidthImage=2*X; break;
                      case 7: shapeAnnotation.WidthImage=2*rr; break;
                      case 8: shapeAnnotation.HeightImage=2*Y; shapeAnnotation.WidthImage=2*X; break;
                    }

                    // The minimum is checked against Width and Height and, unlike the screen-space
                    // path, is not rounded up.
                    if(shapeAnnotation.Width<shapeAnnotation.MinimumSizeDisplay)
                      shapeAnnotation.Width=shapeAnnotation.MinimumSizeDisplay;
                    if(shapeAnnotation.Height<shapeAnnotation.MinimumSizeDisplay)
                      shapeAnnotation.Height=shapeAnnotation.MinimumSizeDisplay;

                    // Shift squares the image-space size, using the side handles' own axis or the
                    // dominant cursor axis for corners.
                    if(shiftKeyDwn)
                    { if(shapeAnnotation.ActiveHandle==7 || shapeAnnotation.ActiveHandle==3) shapeAnnotation.HeightImage=shapeAnnotation.WidthImage;
                      else if(shapeAnnotation.ActiveHandle==5 || shapeAnnotation.ActiveHandle==1) shapeAnnotation.WidthImage=shapeAnnotation.HeightImage;
                      else if(Math.Abs(dX)>Math.Abs(dY)) shapeAnnotation.HeightImage=shapeAnnotation.WidthImage;
                      else shapeAnnotation.WidthImage=shapeAnnotation.HeightImage;
                    }
                  }
                }
              }

              Invalidate();

              if(++_msMvInv >= MSMVINV_MAX) Update();
            }
          }
        }
      }
      else if(e.Button==MouseButtons.Right)
      {
        // Right-button drags pan the image in steps governed by the system drag size.
        Size dragDist=SystemInformation.DragSize;

        // Panning starts only once the cursor leaves the current drag box, so jitter inside the
        // box is ignored.
        if(!_dragBoxFromMouseDown.IsEmpty && !_dragBoxFromMouseDown.Contains(e.Location))
        {
          // The pan distance runs from the box center to the cursor in raw-image units; a null
          // result skips the move.
          Point? deltaO=ScreenToRawImageDistance(new Point(_dragBoxFromMouseDown.X+_dragBoxFromMouseDown.Width/2,_dragBoxFromMouseDown.Y+_dragBoxFromMouseDown.Height/2),e.Location); 
          // The delta's axes and signs are remapped for each of the four plain rotations. Any
          // flipped RotateFlipType throws.
          if(deltaO!=null)
          { switch(_rotateMode)
            { case RotateFlipType.RotateNoneFlipNone:   PanHorz(-deltaO.Value.X); PanVert(-deltaO.Value.Y); break;
              case RotateFlipType.Rotate90FlipNone:     PanHorz(deltaO.Value.Y); PanVert(-deltaO.Value.X); break;
              case RotateFlipType.Rotate180FlipNone:    PanHorz(deltaO.Value.X); PanVert(deltaO.Value.Y); break;
              case RotateFlipType.Rotate270FlipNone:    PanHorz(-deltaO.Value.Y); PanVert(deltaO.Value.X); break;
              default: throw new Exception("ImageZoomPan_MouseMove - unrecognized _rotateMode");
            }
            // The box is recentered on the cursor at twice DragSize, e.g. a 4x4 drag size gives an
            // 8x8 box.
            _dragBoxFromMouseDown=new Rectangle(new Point(e.X-dragDist.Width,e.Y-dragDist.Height),new Size(dragDist.Width*2,dragDist.Height*2));

            Invalidate();

            if(++_msMvInv >= MSMVINV_MAX) Update();
          }
        }
      }
      else if(_tooltipMode!=ToolTipMode.None && _showToolTip)
      {
        // The previous tooltip area, grown by one pixel, is repainted so the old tip is erased.
        lock(_tooltip) {
          if(!_tooltip.Rect.IsEmpty) { Rectangle dirtyRect=_tooltip.Rect; dirtyRect.Inflate(1,1); Invalidate(dirtyRect); }
        }

        Point? imgPt=null;
        PointF? rawPt=null;

        // Both coordinate conversions are attempted only while the cursor is inside the visible
        // screen rectangle.
        if(!_visScrnRect.IsEmpty && _visScrnRect.Contains(e.Location))
        {
          imgPt=ScreenToImage(e.Location);
          rawPt=ScreenToRawImage(e.Location);
        }

        if(imgPt!=null && rawPt!=null)
        {
          // In ObjectTag mode the annotation under the cursor is recorded for GetTooltipText.
          if(_tooltipMode==ToolTipMode.ObjectTag)
            _overAnnotation=PointInAnnotation(e.Location,imgPt.Value);

          lock(_tooltip) {
            // The tooltip is rebuilt only when the image pixel under the cursor changes. Rect is
            // cleared and only the area where the new tip will appear is invalidated.
            if(_tooltip.Image!=imgPt.Value)
            { _tooltip.Image=imgPt.Value;
              _tooltip.Raw=Point.Round(rawPt.Value);
              _tooltip.Cursor=e.Location;
              _tooltip.Rect=Rectangle.Empty;

              // The tip size comes from a fixed sample string plus 10 pixels of padding. The tip
              // is placed toward the control center, so a cursor right of center puts the tip 10
              // pixels to its left.
              Size tipSize=TextRenderer.MeasureText("XXX.X%",_tooltipFont);

              tipSize.Width+=10;
              tipSize.Height+=10;
              Point tipLoc=_tooltip.Cursor;
              if(_tooltip.Cursor.X > _centerPt.X) tipLoc.X-=(tipSize.Width+10); else tipLoc.X+=10;
              if(_tooltip.Cursor.Y > _centerPt.Y) tipLoc.Y-=(tipSize.Height+10); else tipLoc.Y+=10;
              Rectangle nDirtyRect=new Rectangle(tipLoc,tipSize);
              nDirtyRect.Inflate(1,1);
              Invalidate(nDirtyRect);
            }
          }
        }
        else
        { 
          // Outside the image, an empty cursor position marks that there is no tooltip position.
          lock(_tooltip) {
            _tooltip.Cursor=Point.Empty;
          }
        }
      }
      // This runs for every move past the threshold, including moves outside _dstRect that changed
      // nothing.
      _ptLast=ptImg;
    }

    /// <summary>
    /// PixelOnly formats the image pixel, while ValueAndPixel reads the raw pixel and returns null
    /// when no value is available. ObjectTag without a hovered annotation, and any other mode,
    /// returns "?".
    /// </summary>
    private string GetTooltipText(Point imgPt, Point rawPt)
    {
      string retStr;
      if(_tooltipMode==ToolTipMode.PixelOnly) retStr="x: "+imgPt.X.ToString()+", y: "+imgPt.Y.ToString();
      else if(_tooltipMode==ToolTipMode.ValueAndPixel)
      { float val=0.0f;
        // One decimal is kept, e.g. 42.345 becomes "42.3%".
        retStr=GetDataValue(rawPt.X,rawPt.Y,out val)?(val.ToString("0.0")+"%"):null;
      }
      else if(_tooltipMode==ToolTipMode.ObjectTag && _overAnnotation!=null) retStr=_overAnnotation.Name;
      else retStr="?";

      return retStr;
    }

    private void ImageZoomPan_Resize(object sender, EventArgs e)
    { _shifted=true;
      // The center point is the midpoint of the client rectangle, which tooltip placement uses to
      // pick a side.
      _centerPt=new Point((ClientRectangle.Left+ClientRectangle.Right)/2,(ClientRectangle.Top+ClientRectangle.Bottom)/2);
      RefreshImage();
    }


    /// <summary>
    /// Raw data is indexed row-major, e.g. width 640 and pixel (10,2) gives index 1290. 12-bit
    /// values take precedence over display bytes, and an out-of-range index returns false with 0.
    /// </summary>
    public bool GetDataValue(int x, int y, out float dataVal)
    {
      if(_raw12BitValues==null && _rawDisplayBytes==null)
      { dataVal=0.0f;
        return false;
      }

      int ndx=y*_rawImageWidth+x;

      if(_raw12BitValues!=null)
      { if(ndx>=0 && ndx<_raw12BitValues.Length)
        { dataVal=((float)_raw12BitValues[ndx])/_rawDataSatValue*100.0f;

          if(dataVal>100.0f) dataVal=100.0f;

          return true;
        }
      }
      else if(_rawDisplayBytes!=null && ndx>=0 && ndx<_rawDisplayBytes.Length)
      { dataVal=((float)_rawDisplayBytes[ndx])/255.0f*100.0f;
        return true;
      }

      dataVal=0.0f;

      return false;
    }
  }
}
