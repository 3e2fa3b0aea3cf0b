/*
 * Turns annotations on the image into new forms: it places a new plot next to a region of
 * interest, and it builds rotated or cropped copies of regions of interest, region segments and
 * distance markers, each written out as an XML string. Whenever an item's image coordinates are
 * null, the code calls PositionAnnotation first and then reads them, so that call must fill them
 * in. Rotate and crop methods work on copies and leave the live lists unchanged. The two
 * RemapDistMarkers overloads change _listDistMarkers in place and set the dirty flags.
 * WillAllDistMarkersMap checks whether a rectangle remap would keep every marker.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using QUAVIREX.Common;
using LorraRex;
using QUAVIREX.AutoAssetAlarm;
using System.Xml;
using System.Windows.Forms;
using QUAVIREX.Common.UI.WinForms;
namespace QUAVIREX.Shared.Controls
{
  public partial class AnnotationContainer
  {
    /// <summary>
    /// Places a plot next to the region of interest at one of four diagonal offsets: up-left,
    /// up-right, down-right, then down-left. It keeps the first offset whose screen rectangle
    /// overlaps the visible image the most. It does nothing when there is no target control, and it
    /// shows a message box when no offset overlaps the image at all.
    /// </summary>
    public void CreatePlotAnnotation(object sender, Roi roi, PlotType type, enDirection direction)
    {
      if (TargetControl == null)
      {
        return;
      }
      PlotAnnotation annotation = new PlotAnnotation();
      annotation.RegionOfInterest = roi;
      annotation.PlotType = type;
      // XT plot types get no orientation. For other types, a direction outside X, Y and Z matches
      // no case and leaves PlotDirection at its default.
      if (type == PlotType.XTCyclePlot || type == PlotType.XTDiagnosticPlot)
      {
        annotation.PlotDirection = PlotOrientation.Unspecified;
      }
      else
      {
        switch (direction)
        {
          case enDirection.X:
            annotation.PlotDirection = PlotOrientation.X;
            break;
          case enDirection.Y:
            annotation.PlotDirection = PlotOrientation.Y;
            break;
          case enDirection.Z:
            annotation.PlotDirection = PlotOrientation.Z;
            break;
        }
      }
      float lineHeight = 0.0f;
      // The Graphics object is created only to measure text and is disposed right away. The
      // rounded height of "Xg" in the name font sets the size of every plot dimension below.
      using (Graphics g = ((Control)TargetControl).CreateGraphics())
      {
        Font roiNameFont = _appSettingsShared.GetRoiNameFont();
        lineHeight = (float)Math.Round(g.MeasureString("Xg", roiNameFont).Height);
      }
      // Example: if the line height rounds to 16, an XT plot is 160 high and other plots are 96
      // high; every plot is 160 wide, and each candidate is offset 96 from the region's anchor on
      // both axes.
      float plotHeight = (type == PlotType.XTDiagnosticPlot || type == PlotType.XTCyclePlot) ? lineHeight * 10.0f : lineHeight * 6.0f;
      float plotWidth = lineHeight * 10.0f;
      float bump = lineHeight * 6.0f;
      annotation.WidthScreen = plotWidth;
      annotation.HeightScreen = plotHeight;
      RectangleF targetScreenRect = (RectangleF)TargetControl.FullImageScreenRectangle;
      RectangleF intersectionRect = RectangleF.Empty;
      PointF topLeft = PointF.Empty;
      PointF bottomRight = PointF.Empty;
      // largestArea starts at 0 and each candidate needs a strictly larger area, so a candidate
      // with no overlap is never chosen, and on a tie the earlier candidate in the order wins.
      float largestArea = 0;
      annotation.AnchorScreen = new PointF(roi.AnchorScreen.X - bump, roi.AnchorScreen.Y - bump);
      // SizeScreen holds a point, not a width and height: the anchor plus half the plot width and
      // height. The same form is used for all four candidates.
      annotation.SizeScreen = new PointF(annotation.AnchorScreen.X + (plotWidth / 2), annotation.AnchorScreen.Y + (plotHeight / 2));
      // RectangleF.Intersect returns an empty rectangle when the two do not overlap, and Area
      // turns that into zero.
      intersectionRect = RectangleF.Intersect(targetScreenRect, annotation.ScreenRectangle);
      float area = Area(intersectionRect);
      if (area > largestArea)
      {
        largestArea = area;
        topLeft = annotation.AnchorScreen;
        bottomRight = annotation.SizeScreen;
      }
      annotation.AnchorScreen = new PointF(roi.AnchorScreen.X + bump, roi.AnchorScreen.Y - bump);
      annotation.SizeScreen = new PointF(annotation.AnchorScreen.X + (plotWidth / 2), annotation.AnchorScreen.Y + (plotHeight / 2));
      intersectionRect = RectangleF.Intersect(targetScreenRect, annotation.ScreenRectangle);
      area = Area(intersectionRect);
      if (area > largestArea)
      {
        largestArea = area;
        topLeft = annotation.AnchorScreen;
        bottomRight = annotation.SizeScreen;
      }
      annotation.AnchorScreen = new PointF(roi.AnchorScreen.X + bump, roi.AnchorScreen.Y + bump);
      annotation.SizeScreen = new PointF(annotation.AnchorScreen.X + (plotWidth / 2), annotation.AnchorScreen.Y + (plotHeight / 2));
      intersectionRect = RectangleF.Intersect(targetScreenRect, annotation.ScreenRectangle);
      area = Area(intersectionRect);
      if (area > largestArea)
      {
        largestArea = area;
        topLeft = annotation.AnchorScreen;
        bottomRight = annotation.SizeScreen;
      }
      annotation.AnchorScreen = new PointF(roi.AnchorScreen.X - bump, roi.AnchorScreen.Y + bump);
      annotation.SizeScreen = new PointF(annotation.AnchorScreen.X + (plotWidth / 2), annotation.AnchorScreen.Y + (plotHeight / 2));
      intersectionRect = RectangleF.Intersect(targetScreenRect, annotation.ScreenRectangle);
      area = Area(intersectionRect);
      if (area > largestArea)
      {
        largestArea = area;
        topLeft = annotation.AnchorScreen;
        bottomRight = annotation.SizeScreen;
      }
      // No candidate overlapped the visible image, so the annotation is dropped before it is added
      // to the container.
      if (largestArea <= 0)
      {
        MessageBox.Show("Unable to position plot annotation.  This is likely because the recording image on screen is too small.  Please close or move plots to provide more space.");
        return;
      }
      annotation.AnchorScreen = topLeft;
      annotation.SizeScreen = bottomRight;
      // Image coordinates are cleared so that PositionAnnotation works them out again from the
      // chosen screen corners and does not keep values from the last candidate tried.
      annotation.AnchorImage = null;
      annotation.SizeImage = null;
      PositionAnnotation(annotation);
      annotation.CreatePlot();
      AddAnnotation(annotation);
      ActivateAnnotation(annotation);
    }
    /// <summary>
    /// Returns zero for empty or degenerate rectangles, so a failed intersection never counts as
    /// overlap.
    /// </summary>
    private float Area(RectangleF rect)
    {
      if (rect.IsEmpty || rect.Width <= 0 || rect.Height <= 0)
      {
        return 0.0f;
      }
      return rect.Width * rect.Height;
    }

    /// <summary>
    /// Produces XML for a rotated copy of every region of interest; _listROIs itself is not
    /// changed. Only the four pure rotations are accepted, and any flip mode throws
    /// ArgumentException.
    /// </summary>
    public string RotateROIs(RotateFlipType rotateMode)
    {
      if (rotateMode != RotateFlipType.RotateNoneFlipNone
      && rotateMode != RotateFlipType.Rotate90FlipNone
      && rotateMode != RotateFlipType.Rotate180FlipNone
      && rotateMode != RotateFlipType.Rotate270FlipNone)
      {
        throw new ArgumentException("Unexpected rotate mode specified");
      }
      List<Roi> lcl_listROIs = new List<Roi>();
      foreach (Roi org_roi in _listROIs)
      {
        if (org_roi.AnchorImage == null || org_roi.SizeImage == null)
        {
          PositionAnnotation(org_roi);
        }
        Roi lcl_roi = DuplicateROI(org_roi, true);
        lcl_roi.AnchorImage = Helpers.RotatedPoint(org_roi.AnchorImage.Value, rotateMode, _targetControl.ImageSize);
        lcl_roi.SizeImage = Helpers.RotatedPoint(org_roi.SizeImage.Value, rotateMode, _targetControl.ImageSize);
        // A quarter turn swaps the two calculation modes FullTrace and FrameIndex. A 180-degree
        // turn, or no turn, keeps the mode as it is.
        if (rotateMode == RotateFlipType.Rotate90FlipNone || rotateMode == RotateFlipType.Rotate270FlipNone)
        {
          if (org_roi.CalculationMode == enROICalculationMode.FullTrace)
          {
            lcl_roi.CalculationMode = enROICalculationMode.FrameIndex;
          }
          else if (org_roi.CalculationMode == enROICalculationMode.FrameIndex)
          {
            lcl_roi.CalculationMode = enROICalculationMode.FullTrace;
          }
        }
        // The copied calculation container is replaced by a new container built from the original
        // and bound to the copy, and its data is then rotated with the same mode and image size as
        // the coordinates.
        if (lcl_roi.CalculationContainer != null)
        {
          lcl_roi.CalculationContainer = new ROICalcContainer(org_roi.CalculationContainer, lcl_roi);
          lcl_roi.CalculationContainer.RotateData(_logger, rotateMode, _targetControl.ImageSize);
        }
        // If any segmented object's name matches the copy's distance name, the copy goes back to
        // the default distance info and loses its calculation, so it must be calculated again.
        // Only the first match counts.
        foreach (SegmentedObject so in SegmentedObjectManager.Instance.SegmentedObjects)
        {
          if (so.Name == lcl_roi.DistanceName)
          {
            lcl_roi.SetDistanceInfo(DefaultDistanceInfo, 0.0);
            lcl_roi.CalculationContainer = null;
            lcl_roi.CalculationState = ROICalcState.Uncalculated;
            break;
          }
        }
        lcl_listROIs.Add(lcl_roi);
      }
      StringBuilder sb = new StringBuilder();
      // The writers are disposed before the builder is read, so all XML written through them is in
      // the string that is returned.
      using (System.IO.StringWriter sw = new System.IO.StringWriter(sb))
      {
        using (XmlTextWriter tw = new XmlTextWriter(sw))
        {
          ConvertRoisToXml(tw, lcl_listROIs, _showMotionVectors, _motVecScaling);
        }
      }
      return sb.ToString();
    }

    #region trim stuff
    /// <summary>
    /// Keeps only regions of interest whose image rectangle lies fully inside cropRect and moves
    /// them into the cropped frame. The names of all others go into removedROIs, and the result is
    /// the XML of the kept copies.
    /// </summary>
    public string CropROIs(RectangleF cropRect, out List<string> removedROIs)
    {
      List<Roi> lcl_listROIs = new List<Roi>();
      removedROIs = new List<string>();
      foreach (Roi org_roi in _listROIs)
      {
        if (cropRect.Contains(org_roi.ImageRectangle))
        {
          if (org_roi.AnchorImage == null || org_roi.SizeImage == null)
          {
            PositionAnnotation(org_roi);
          }
          PointF anchor = org_roi.AnchorImage.Value;
          PointF size = org_roi.SizeImage.Value;
          Roi lcl_roi = new Roi(org_roi, true);
          // The copy's Locked flag is cleared while its coordinates and calculation data change
          // and is restored to its first value afterwards.
          bool locked = lcl_roi.Locked;
          lcl_roi.Locked = false;
          // Coordinates move by the crop origin. For example, an anchor at (120, 80) with the crop
          // starting at (100, 50) becomes (20, 30).
          lcl_roi.AnchorImage = new PointF(anchor.X - cropRect.X, anchor.Y - cropRect.Y);
          lcl_roi.SizeImage = new PointF(size.X - cropRect.X, size.Y - cropRect.Y);
          if (lcl_roi.CalculationContainer != null)
          {
            lcl_roi.CalculationContainer = new ROICalcContainer(org_roi.CalculationContainer, lcl_roi);
            lcl_roi.CalculationContainer.CropData(_logger, cropRect);
          }
          lcl_roi.Locked = locked;
          lcl_listROIs.Add(lcl_roi);
        }
        else
        {
          removedROIs.Add(org_roi.Name);
        }
      }
      StringBuilder sb = new StringBuilder();
      using (System.IO.StringWriter sw = new System.IO.StringWriter(sb))
      {
        using (XmlTextWriter tw = new XmlTextWriter(sw))
        {
          ConvertRoisToXml(tw, lcl_listROIs, _showMotionVectors, _motVecScaling);
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Produces XML for a rotated copy of every segment in the region set of the given type. It
    /// accepts the same four rotation modes as RotateROIs, and any segment that is not a rectangle,
    /// ellipse or polygon throws.
    /// </summary>
    public string RotateRegion(enRegionSetType rsType, RotateFlipType rotateMode)
    {
      if (rotateMode != RotateFlipType.RotateNoneFlipNone
      && rotateMode != RotateFlipType.Rotate90FlipNone
      && rotateMode != RotateFlipType.Rotate180FlipNone
      && rotateMode != RotateFlipType.Rotate270FlipNone)
      {
        throw new ArgumentException("Unexpected rotate mode specified");
      }
      List<Annotation> lcl_listRegSegs = new List<Annotation>();
      foreach (Annotation org_rs in ListRSegsForType(rsType))
      {
        if (org_rs.AnchorImage == null || org_rs.SizeImage == null)
        {
          PositionAnnotation(org_rs);
        }
        RectangleRegionSegment org_rs_rect = org_rs as RectangleRegionSegment;
        EllipseRegionSegment org_rs_ellipse = org_rs as EllipseRegionSegment;
        PolygonRegionSegment org_rs_polygon = org_rs as PolygonRegionSegment;
        Annotation lcl_rs;
        if (org_rs_rect != null)
        {
          lcl_rs = new RectangleRegionSegment(org_rs_rect);
        }
        else if (org_rs_ellipse != null)
        {
          lcl_rs = new EllipseRegionSegment(org_rs_ellipse);
        }
        else if (org_rs_polygon != null)
        {
          lcl_rs = new PolygonRegionSegment(org_rs_polygon);
        }
        else
        {
          throw new Exception("AnnotationContainer.RotateAmpRegion - unexpected region segment type");
        }
        if (org_rs_polygon != null)
        {
          PolygonRegionSegment lcl_rs_polygon = (PolygonRegionSegment)lcl_rs;
          // The loop runs over the copy's point array but reads from the original's, so the copy
          // constructor must give the copy an array of the same length.
          for (int idx = 0; idx < lcl_rs_polygon.PointsImage.Length; idx++)
          {
            lcl_rs_polygon.PointsImage[idx] = Helpers.RotatedPoint(org_rs_polygon.PointsImage[idx], rotateMode, _targetControl.ImageSize);
          }
        }
        else
        {
          lcl_rs.AnchorImage = Helpers.RotatedPoint(org_rs.AnchorImage.Value, rotateMode, _targetControl.ImageSize);
          lcl_rs.SizeImage = Helpers.RotatedPoint(org_rs.SizeImage.Value, rotateMode, _targetControl.ImageSize);
        }
        lcl_listRegSegs.Add(lcl_rs);
      }
      StringBuilder sb = new StringBuilder();
      using (System.IO.StringWriter sw = new System.IO.StringWriter(sb))
      {
        using (XmlTextWriter tw = new XmlTextWriter(sw))
        {
          RegionSetToXml(tw, rsType, lcl_listRegSegs, false);
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Writes the region set of the given type with no segments. Its last argument is true, while
    /// the rotate and crop paths pass false.
    /// </summary>
    public string EmptyRegionSetXml(enRegionSetType rsType)
    {
      StringBuilder sb = new StringBuilder();
      using (System.IO.StringWriter sw = new System.IO.StringWriter(sb))
      {
        using (XmlTextWriter tw = new XmlTextWriter(sw))
        {
          RegionSetToXml(tw, rsType, new List<Annotation>(), true);
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Keeps every segment that overlaps cropRect even in part, unlike CropROIs, which needs full
    /// containment. Kept segments are moved by the crop origin but not clipped, so parts outside
    /// the crop get negative coordinates or ones beyond the crop size.
    /// </summary>
    public string CropRegion(enRegionSetType rsType, RectangleF cropRect)
    {
      List<Annotation> lcl_listRegSegs = new List<Annotation>();
      foreach (Annotation org_rs in ListRSegsForType(rsType))
      {
        // The overlap test reads ImageRectangle before the null check on the image coordinates
        // further down.
        if (cropRect.IntersectsWith(org_rs.ImageRectangle))
        {
          RectangleRegionSegment org_rs_rect = org_rs as RectangleRegionSegment;
          EllipseRegionSegment org_rs_ellipse = org_rs as EllipseRegionSegment;
          PolygonRegionSegment org_rs_polygon = org_rs as PolygonRegionSegment;
          Annotation lcl_rs;
          if (org_rs_rect != null)
          {
            lcl_rs = new RectangleRegionSegment(org_rs_rect);
          }
          else if (org_rs_ellipse != null)
          {
            lcl_rs = new EllipseRegionSegment(org_rs_ellipse);
          }
          else if (org_rs_polygon != null)
          {
            lcl_rs = new PolygonRegionSegment(org_rs_polygon);
          }
          else
          {
            throw new Exception("AnnotationContainer.CropAmpRegion - unexpected region segment type");
          }
          // Polygons move point by point; other shapes move their anchor and size corner by the
          // crop origin.
          if (org_rs_polygon != null)
          {
            PolygonRegionSegment lcl_rs_polygon = (PolygonRegionSegment)lcl_rs;
            for (int idx = 0; idx < lcl_rs_polygon.PointsImage.Length; idx++)
            {
              lcl_rs_polygon.PointsImage[idx] = new PointF(org_rs_polygon.PointsImage[idx].X - cropRect.X, org_rs_polygon.PointsImage[idx].Y - cropRect.Y);
            }
          }
          else
          {
            if (org_rs.AnchorImage == null || org_rs.SizeImage == null)
            {
              PositionAnnotation(org_rs);
            }
            PointF anchor = org_rs.AnchorImage.Value;
            PointF size = org_rs.SizeImage.Value;
            lcl_rs.AnchorImage = new PointF(anchor.X - cropRect.X, anchor.Y - cropRect.Y);
            lcl_rs.SizeImage = new PointF(size.X - cropRect.X, size.Y - cropRect.Y);
          }
          lcl_listRegSegs.Add(lcl_rs);
        }
      }
      StringBuilder sb = new StringBuilder();
      using (System.IO.StringWriter sw = new System.IO.StringWriter(sb))
      {
        using (XmlTextWriter tw = new XmlTextWriter(sw))
        {
          RegionSetToXml(tw, rsType, lcl_listRegSegs, false);
        }
      }
      return sb.ToString();
    }
    #endregion

    /// <summary>
    /// Produces XML for rotated copies of all distance markers, with the same allowed rotation
    /// modes as the other rotate methods. Only manual and calculated markers are accepted, and any
    /// other type throws.
    /// </summary>
    public string RotateDistMarkers(RotateFlipType rotateMode)
    {
      if (rotateMode != RotateFlipType.RotateNoneFlipNone
      && rotateMode != RotateFlipType.Rotate90FlipNone
      && rotateMode != RotateFlipType.Rotate180FlipNone
      && rotateMode != RotateFlipType.Rotate270FlipNone)
      {
        throw new ArgumentException("Unexpected rotate mode specified");
      }
      List<Annotation> lcl_listRegSegs = new List<Annotation>();
      foreach (Annotation org_ds in _listDistMarkers)
      {
        if (org_ds.AnchorImage == null || org_ds.SizeImage == null)
        {
          PositionAnnotation(org_ds);
        }
        ManualDistanceMarker org_ds_manual = org_ds as ManualDistanceMarker;
        CalculatedDistanceMarker org_ds_calculated = org_ds as CalculatedDistanceMarker;
        Annotation lcl_ds = null;
        if (org_ds_manual != null)
        {
          lcl_ds = new ManualDistanceMarker(org_ds_manual);
        }
        else if (org_ds_calculated != null)
        {
          lcl_ds = new CalculatedDistanceMarker(org_ds_calculated);
        }

        if (lcl_ds == null)
        {
          throw new Exception("AnnotationContainer.RotateDistMarkers - unexpected annotation type");
        }
        // The copy's own coordinates are rotated, so the copy constructor must carry them over.
        // Markers with no size point rotate only their anchor.
        lcl_ds.AnchorImage = Helpers.RotatedPoint(lcl_ds.AnchorImage.Value, rotateMode, _targetControl.ImageSize);
        if (lcl_ds.SizeImage != null)
        {
          lcl_ds.SizeImage = Helpers.RotatedPoint(lcl_ds.SizeImage.Value, rotateMode, _targetControl.ImageSize);
        }
        lcl_listRegSegs.Add(lcl_ds);
      }
      StringBuilder sb = new StringBuilder();
      using (System.IO.StringWriter sw = new System.IO.StringWriter(sb))
      {
        using (XmlTextWriter tw = new XmlTextWriter(sw))
        {
          DistMarkerSetToXml(tw, lcl_listRegSegs);
        }
      }
      return sb.ToString();
    }
    /// <summary>
    /// Produces XML for the distance markers that survive the crop, moved by the crop origin.
    /// Entries that are not distance markers are skipped without a sound.
    /// </summary>
    public string CropDistMarkers(RectangleF cropRect)
    {
      List<Annotation> lcl_listRegSegs = new List<Annotation>();
      foreach (Annotation org_ds in _listDistMarkers)
      {
        IDistanceMarker idm = org_ds as IDistanceMarker;
        if (idm == null)
        {
          continue;
        }
        // Only a missing anchor triggers positioning here; SizeImage is translated below only when
        // present.
        if (org_ds.AnchorImage == null)
        {
          PositionAnnotation(org_ds);
        }
        ManualDistanceMarker org_ds_manual = org_ds as ManualDistanceMarker;
        CalculatedDistanceMarker org_ds_calculated = org_ds as CalculatedDistanceMarker;
        // A calculated marker must have its whole normalized anchor-to-size rectangle inside the
        // crop. If IsCalculated is true but the object is not a CalculatedDistanceMarker, the cast
        // above gives null here.
        if (idm.IsCalculated)
        {
          Rectangle rect = Rectangle.Round(DrawingMath.NormalizeRectangle(org_ds_calculated.AnchorImage.Value, org_ds_calculated.SizeImage.Value));
          if (!cropRect.Contains(rect))
          {
            continue;
          }
        }
        else
        {
          // A manual marker needs a 10 by 10 box centred on its rounded anchor to fit. For
          // example, an anchor at (100, 100) tests the box from (95, 95) to (105, 105), so anchors
          // within 5 pixels of the crop edge are dropped.
          Point anchor = Point.Round(org_ds.AnchorImage.Value);
          Rectangle rect = new Rectangle(anchor.X - 5, anchor.Y - 5, 10, 10);
          if (!cropRect.Contains(rect))
          {
            continue;
          }
        }
        Annotation lcl_ds = null;
        if (org_ds_manual != null)
        {
          lcl_ds = new ManualDistanceMarker(org_ds_manual);
        }
        else if (org_ds_calculated != null)
        {
          lcl_ds = new CalculatedDistanceMarker(org_ds_calculated);
        }

        if (lcl_ds == null)
        {
          throw new Exception("AnnotationContainer.CropDistMarkers - unexpected annotation type");
        }
        PointF ancr = org_ds.AnchorImage.Value;
        lcl_ds.AnchorImage = new PointF(ancr.X - cropRect.X, ancr.Y - cropRect.Y);
        if (org_ds.SizeImage != null)
        {
          PointF size = org_ds.SizeImage.Value;
          lcl_ds.SizeImage = new PointF(size.X - cropRect.X, size.Y - cropRect.Y);
        }
        lcl_listRegSegs.Add(lcl_ds);
      }
      StringBuilder sb = new StringBuilder();
      using (System.IO.StringWriter sw = new System.IO.StringWriter(sb))
      {
        using (XmlTextWriter tw = new XmlTextWriter(sw))
        {
          DistMarkerSetToXml(tw, lcl_listRegSegs);
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// True when there are no markers, or when the only marker is the initial default manual
    /// marker. Two or more markers always give false.
    /// </summary>
    public bool IsDefaultDistMarkerSet
    {
      get
      {
        if (_listDistMarkers == null || _listDistMarkers.Count == 0)
        {
          return true;
        }
        if (_listDistMarkers.Count != 1)
        {
          return false;
        }
        if (!IsInitDefaultDistMarker(_listDistMarkers[0]))
        {
          return false;
        }
        return true;
      }
    }

    /// <summary>
    /// The argument is taken to be a distance marker; the flag reads after the cast rely on that.
    /// The marker counts as the initial default only if it is flagged default, has the default
    /// name, is manual, has the default distance, is active and uses the default colour.
    /// </summary>
    private bool IsInitDefaultDistMarker(Annotation d)
    {
      IDistanceMarker idm = d as IDistanceMarker;
      if (!idm.IsDefault || idm.DistanceName != DefaultDistanceName)
      {
        return false;
      }
      if (idm.IsCalculated)
      {
        return false;
      }
      if (idm.Distance != _defaultDistance || !idm.ActiveDistance || d.LineColor != DefaultDistanceColor)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Reports whether RemapDistMarkers with the same rectangles would keep every marker. The
    /// marker image coordinates are shifted by orgRect's origin into the space shared with tgtRect
    /// and compared with workRect.
    /// </summary>
    public bool WillAllDistMarkersMap(Rectangle orgRect, Rectangle tgtRect, Rectangle stORect)
    {
      bool retVal = true;

      // if no distance markers just return true
      if (_listDistMarkers == null || _listDistMarkers.Count <= 0)
      {
        return retVal;
      }

      // stORect narrows the target area only when it is not empty. An empty stORect means the
      // whole target rectangle is used.
      Rectangle workRect = tgtRect;
      if (!stORect.IsEmpty)
      {
        workRect.Intersect(stORect);
      }

      if (_listDistMarkers != null)
      {
        foreach (Annotation d in _listDistMarkers)
        {
          IDistanceMarker idm = d as IDistanceMarker;
          if (idm == null)
          {
            continue;
          }
          // The initial default marker is always moved to the centre of the target, so it can
          // never fail to map.
          if (IsInitDefaultDistMarker(d))
          {
            continue;
          }
          if (d.AnchorImage == null)
          {
            PositionAnnotation(d);
          }
          if (idm.IsCalculated)
          {
            CalculatedDistanceMarker cdm = (CalculatedDistanceMarker)idm;
            Rectangle rect = Rectangle.Round(DrawingMath.NormalizeRectangle(cdm.AnchorImage.Value, cdm.SizeImage.Value));
            rect.Offset(orgRect.X, orgRect.Y);
            if (workRect.Contains(rect))
            {
              continue;
            }
            // A calculated default marker that falls outside still counts as mapped, because the
            // remap turns it into a manual marker at the centre.
            if (cdm.IsDefault)
            {
              continue;
            }
            return false;
          }
          else
          {
            // For a manual marker only the rounded anchor point must fall inside. Here the default
            // flag is not checked, so a manual default marker outside makes the result false.
            Point p = Point.Round(d.AnchorImage.Value);
            int x = p.X + orgRect.X;
            int y = p.Y + orgRect.Y;
            if (!workRect.Contains(x, y))
            {
              return false;
            }
          }
        }
      }

      return retVal;
    }

    /// <summary>
    /// Moves markers from the orgRect frame into the tgtRect frame in place. Markers that no longer
    /// fit are either recentred, when they are defaults, or removed, and both dirty flags are set
    /// at the end.
    /// </summary>
    public void RemapDistMarkers(Rectangle orgRect, Rectangle tgtRect, Rectangle stORect)
    {

      // if no distance markers just return
      if (_listDistMarkers == null || _listDistMarkers.Count <= 0)
      {
        return;
      }

      Rectangle workRect = tgtRect;
      if (!stORect.IsEmpty)
      {
        workRect.Intersect(stORect);
      }
      for (int idx = 0; idx < _listDistMarkers.Count; idx++)
      {
        Annotation d = _listDistMarkers[idx];
        IDistanceMarker idm = d as IDistanceMarker;
        if (idm == null)
        {
          continue;
        }
        if (d.AnchorImage == null)
        {
          PositionAnnotation(d);
        }
        // The initial default marker is always moved to the centre of the target. The X half uses
        // integer division while Y uses float division: a width and height of 101 give (50, 50.5).
        if (IsInitDefaultDistMarker(d))
        {
          PointF anchor = new PointF(tgtRect.Width / 2, tgtRect.Height / 2f);
          d.AnchorImage = anchor;
          d.AnchorScreen = PointF.Empty;
          d.SizeScreen = PointF.Empty;
        }
        else if (idm.IsCalculated)
        {
          CalculatedDistanceMarker cdm = (CalculatedDistanceMarker)idm;
          Rectangle rect = Rectangle.Round(DrawingMath.NormalizeRectangle(cdm.AnchorImage.Value, cdm.SizeImage.Value));
          rect.Offset(orgRect.X, orgRect.Y);
          Point anchor = Point.Round(cdm.AnchorImage.Value);
          Point size = Point.Round(cdm.SizeImage.Value);
          // A fitting calculated marker moves by the difference of the two origins. For example,
          // orgRect at (0, 0) and tgtRect at (40, 30) turn an anchor at (100, 80) into (60, 50).
          if (workRect.Contains(rect))
          {
            anchor.Offset(orgRect.X - tgtRect.X, orgRect.Y - tgtRect.Y);
            size.Offset(orgRect.X - tgtRect.X, orgRect.Y - tgtRect.Y);
            cdm.AnchorImage = anchor;
            cdm.SizeImage = size;
            cdm.AnchorScreen = PointF.Empty;
            cdm.SizeScreen = PointF.Empty;
          }
          else if (cdm.IsDefault)
          {
            // we are trimming and the original point is not within the new bounds 
            // so replace the default calculated with a manual
            ManualDistanceMarker udm = new ManualDistanceMarker(cdm);
            ReplaceDistMarker(cdm, udm);
            d = udm;
            PointF udmAnchor = new PointF(tgtRect.Width / 2, tgtRect.Height / 2f);
            d.AnchorImage = udmAnchor;
            d.AnchorScreen = PointF.Empty;
            d.SizeScreen = PointF.Empty;
            PositionAnnotation(d);
          }
          else
          {
            // The post-decrement means that after the loop's increment the same index is checked
            // again, which now holds the next marker.
            _listDistMarkers.RemoveAt(idx--);
          }
        }
        else
        {
          Point p = Point.Round(d.AnchorImage.Value);
          int x = p.X + orgRect.X;
          int y = p.Y + orgRect.Y;
          if (workRect.Contains(x, y))
          {
            x -= tgtRect.X;
            y -= tgtRect.Y;
            Point anchor = new Point(x, y);
            // For markers that come from the target, the anchor lock is released only while the
            // new anchor is written and is then set again.
            if (idm.IsFromTarget)
            {
              d.LockAnchor = false;
            }
            d.AnchorImage = anchor;
            if (idm.IsFromTarget)
            {
              d.LockAnchor = true;
            }
            // Screen corners are reset to empty after each move so they do not keep the old
            // placement.
            d.AnchorScreen = PointF.Empty;
            d.SizeScreen = PointF.Empty;
          }
          else if (idm.IsDefault)
          {
            PointF anchor = new PointF(tgtRect.Width / 2, tgtRect.Height / 2f);
            d.AnchorImage = anchor;
            d.AnchorScreen = PointF.Empty;
            d.SizeScreen = PointF.Empty;
            PositionAnnotation(d);
          }
          else
          {
            _listDistMarkers.RemoveAt(idx--);
          }
        }
      }
      _dirty = true;
      _distMarkersDirty = true;
    }

    /// <summary>
    /// Scales marker image coordinates between binning modes. X2 binning counts as scale 2 and
    /// every other mode as 1, so the ratio is 2, 0.5 or 1.
    /// </summary>
    public void RemapDistMarkers(enBinning orgBinning, enBinning tgtBinning)
    {
      // if no distance markers just return
      if (_listDistMarkers == null || _listDistMarkers.Count <= 0)
      {
        return;
      }

      float orgScale = orgBinning == enBinning.X2_Binning ? 2 : 1;
      float tgtScale = tgtBinning == enBinning.X2_Binning ? 2 : 1;
      float ratio = orgScale / tgtScale;

      // Unlike the rectangle overload, this loop does not skip entries that are not distance
      // markers; it scales every annotation in the list.
      for (int idx = 0; idx < _listDistMarkers.Count; idx++)
      {
        Annotation d = _listDistMarkers[idx];
        if (d.AnchorImage == null)
        {
          PositionAnnotation(d);
        }
        // The anchor is rescaled here, and SizeImage too when present.
        Point anchor = Point.Round(d.AnchorImage.Value);
        // Math.Round rounds halves to the even number. With a ratio of 0.5, an anchor at (31, 41)
        // becomes (15.5, 20.5) and then (16, 20).
        int x = (int)Math.Round(anchor.X * ratio);
        int y = (int)Math.Round(anchor.Y * ratio);
        anchor = new Point(x, y);
        d.AnchorImage = anchor;
        if (d.SizeImage != null)
        {
          Point size = Point.Round(d.SizeImage.Value);
          d.SizeImage = new Point((int)Math.Round(size.X * ratio), (int)Math.Round(size.Y * ratio));
        }
        d.AnchorScreen = PointF.Empty;
        d.SizeScreen = PointF.Empty;
      }
      _dirty = true;
      _distMarkersDirty = true;
    }

  }
}
