/*
 * Draws the container's annotations, distance markers, ROIs and region segments onto a Graphics
 * surface, and keeps named distances, the default distance and the recording properties consistent
 * with one another. The annotation, marker and ROI render methods first recompute _trCornerSpan
 * from the parent's image-to-display mapping. All render methods then walk one of the container's
 * lists, skip entries of the wrong kind, reposition any whose screen geometry is missing, and pass
 * anchor, size, end point, arrow and point data to DrawAnnotation. The distance methods read
 * markers from _listDistMarkers and segmented objects from SegmentedObjectManager. They write
 * results into ROIs, scaled grids, measurements and _recProps, then refresh open properties
 * dialogs or raise DistMarkersChanged and AnnotationsChanged.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ImageAccess;

using QUAVIREX.Common;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{


    public partial class AnnotationContainer
    {

        /// <summary>
        /// Draws the annotations for frame 0 with no frame date.
        /// </summary>
        public void RenderAnnotations(Graphics grf)
        {
            RenderAnnotations(grf, (uint?)0, (DateTime?)null);
        }

        /// <summary>
        /// Draws every ordinary annotation in _listAnnotations. ROIs and region segments are left
        /// to RenderROIs and RenderRegionSegments. A null frame index is drawn as frame 0, and the
        /// frame date is passed through to DrawAnnotation unchanged.
        /// </summary>
        public void RenderAnnotations(Graphics grf, uint? frmIdx, DateTime? frmDate)
        {
            // An empty list returns before the parent's image size is read, so nothing is
            // recomputed and no exception can come from the span check below.
            if (_listAnnotations.Count <= 0)
                return;

            // A null frame index maps to frame 0, the same value the one-argument overload passes.
            uint frmIdxVal  = frmIdx  == null ? 0 : frmIdx.Value;
        
            System.Drawing.Size imageSize = Parent.ImageSize;
            // The centre uses float division, so an odd width such as 641 gives 320.5 rather than
            // a truncated 320.
            PointF centerImage = new PointF(imageSize.Width  / 2f, imageSize.Height / 2f);
            // The image centre is shifted by MV_ROI_CORNER on both axes. Mapping both points to
            // the display and measuring only their horizontal gap gives that offset in display
            // pixels at the current zoom.
            PointF tLcornerImage = new PointF(centerImage.X + Roi.MV_ROI_CORNER, centerImage.Y + Roi.MV_ROI_CORNER);
            PointF? centerDis   = Parent.ImageToDisplay(centerImage);
            PointF? tLcornerDis = Parent.ImageToDisplay(tLcornerImage);
            if (centerDis != null && tLcornerDis != null)
            {
                PointF p = tLcornerDis.Value;
                PointF p2 = centerDis.Value;
                // For instance, if the display showed the image at twice its size and the offset
                // were 5 image pixels, the gap would be 10 and _trCornerSpan would become 10.
                double distance = Math.Abs(p.X - p2.X);
                // The span is stored in a field rather than passed along, so DrawAnnotation and
                // the code it calls can read it while this loop runs.
                _trCornerSpan = (int)Math.Round(distance);
            }
            else
                throw new Exception("AnnotationContainer.RenderAnnotations - can not compute _trCornerSpan");


            // Text and smoothing settings come from DrawingTools so that every render method draws
            // with the same quality settings.
            grf.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
            grf.SmoothingMode = DrawingTools.GraphicsSmoothingMode;
        
            for (int i = 0; i < _listAnnotations.Count; i++)
            {
                Annotation an = _listAnnotations[i];
                if (an.IsROI || an.IsRegionSegment)
                    continue;
            
                // A mismatch here is only traced; the annotation is still drawn with this
                // container's data.
                if (an.Container != this || an.Parent != Parent || an.Container.ImageToDisplayFactor != ImageToDisplayFactor)
                    System.Diagnostics.Trace.WriteLine("Internal Inconsistency");
            
                LineAnnotation oLine = an as LineAnnotation;
                PolygonAnnotation oPolygon = an as PolygonAnnotation;
                PolylineAnnotation oPolyline = an as PolylineAnnotation;
                MeasurementAnnotation oMeasurement = an as MeasurementAnnotation;
                ZoomAnnotation oZoom = an as ZoomAnnotation;
                ScaledGridAnnotation oScaledGrid = an as ScaledGridAnnotation;
                bool active = an.Active;
                PointF pAnchor = PointF.Empty;
                float width  = 0f;
                float height = 0f;
                PointF pEnd = PointF.Empty;
                float arrowLength = 0f;
                float arrowWidth = 0;
                PointF[] pts = null;

                // Polygon, polyline and measurement annotations carry a screen point array. It is
                // rebuilt through PositionAnnotation when missing or when its length no longer
                // matches NumPoints, for example after a point was added.
                if (oPolygon != null)
                {
                    if (oPolygon.PointsScreen == null || oPolygon.PointsScreen.Length != oPolygon.NumPoints)
                        PositionAnnotation(oPolygon);

                    pts = oPolygon.PointsScreen;
                }

                if (oPolyline != null)
                {
                    if (oPolyline.PointsScreen == null || oPolyline.PointsScreen.Length != oPolyline.NumPoints)
                        PositionAnnotation(oPolyline);

                    pts = oPolyline.PointsScreen;
                }

                if (oMeasurement != null)
                {
                    if (oMeasurement.PointsScreen == null || oMeasurement.PointsScreen.Length != oMeasurement.NumPoints)
                        PositionAnnotation(oMeasurement);

                    pts = oMeasurement.PointsScreen;
                }

                // While the user is still dragging out a shape, its geometry comes from the drag
                // start and end points. For a drag from (10,20) to (50,80), the anchor is the
                // midpoint (30,50), the width is 40 and the height is 60.
                if (an.Creating)
                {
                    float xAnc = (an.CreatePointStart.X + an.CreatePointEnd.X) / 2;
                    float yAnc = (an.CreatePointStart.Y + an.CreatePointEnd.Y) / 2;
                    float w = Math.Abs(an.CreatePointEnd.X - an.CreatePointStart.X);
                    float h = Math.Abs(an.CreatePointEnd.Y - an.CreatePointStart.Y);
                    pAnchor = new PointF(xAnc, yAnc);
                    width = w;
                    height = h;
                    // A line being created is drawn from its start to its end point instead of
                    // around a midpoint, so the anchor is replaced and the arrow size is added.
                    if (oLine != null)
                    {
                        pAnchor = oLine.CreatePointStart;
                        pEnd = oLine.CreatePointEnd;
                        arrowLength = oLine.ArrowLength;
                        arrowWidth = oLine.ArrowWidth;
                    }

                    // A measurement being created is drawn like a line, from start to end, but
                    // without arrow data.
                    if (oMeasurement != null)
                    {
                        pAnchor = oMeasurement.CreatePointStart;
                        pEnd = oMeasurement.CreatePointEnd;
                    }
                }
                else if (oScaledGrid != null)
                {
                    pAnchor = new PointF(oScaledGrid.ScreenRectangle.Left, oScaledGrid.ScreenRectangle.Bottom);
                }
                else
                {
                    // An empty screen anchor means the annotation has not been placed for the
                    // current view. A zoom annotation is also placed again when its target
                    // location is empty.
                    if (an.AnchorScreen.IsEmpty || (oZoom != null && oZoom.TargetLocationScreen.IsEmpty))
                        PositionAnnotation(an);

                    pAnchor = an.AnchorScreen;
                    width = an.WidthScreen;
                    height = an.HeightScreen;
                    if (oLine != null)
                    {
                        // A finished line keeps its screen anchor as the start and adds its stored
                        // end point and arrow size.
                        pEnd = oLine.EndPoint;
                        arrowLength = oLine.ArrowLength;
                        arrowWidth = oLine.ArrowWidth;
                    }
                }

                // Fields that do not apply to an annotation's kind reach DrawAnnotation as their
                // empty or zero defaults.
                DrawAnnotation(an, grf, frmIdxVal, frmDate, active, pAnchor, width, height, pEnd, arrowLength, arrowWidth, pts);
            }
        }

        /// <summary>
        /// Draws the distance markers in _listDistMarkers. Frame index 0 and a null frame date are
        /// always used, because markers do not depend on the frame.
        /// </summary>
        public void RenderDistanceMarkers(Graphics grf)
        {
            if (_listDistMarkers.Count <= 0)
                return;
        
            uint frmIdxVal  = 0;
        
            // Same corner-span calculation as in RenderAnnotations, repeated here because this
            // method can be called on its own.
            Size imageSize = Parent.ImageSize;
            PointF centerImage = new PointF(imageSize.Width  / 2f, imageSize.Height / 2f);
            PointF tLcornerImage = new PointF(centerImage.X + Roi.MV_ROI_CORNER, centerImage.Y + Roi.MV_ROI_CORNER);
            PointF? centerDis   = Parent.ImageToDisplay(centerImage);
            PointF? tLcornerDis = Parent.ImageToDisplay(tLcornerImage);
            if (centerDis != null && tLcornerDis != null)
            {
                PointF p = tLcornerDis.Value;
                PointF p2 = centerDis.Value;
                double distance = Math.Abs(p.X - p2.X);
                _trCornerSpan = (int)Math.Round(distance);
            }
            else
                throw new Exception("AnnotationContainer.RenderDistanceMarkers - can not compute _trCornerSpan");

            grf.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
            grf.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

            for (int i = 0; i < _listDistMarkers.Count; i++)
            {
                Annotation an = _listDistMarkers[i];
                // Entries that do not implement IDistanceMarker are skipped.
                if ((an as IDistanceMarker) == null)
                    continue;
            
                if (an.Container != this || an.Parent != Parent || an.Container.ImageToDisplayFactor != ImageToDisplayFactor)
                    System.Diagnostics.Trace.WriteLine("Internal Inconsistency");
            
                LineAnnotation oLine = an as LineAnnotation;
                bool active = an.Active;
                PointF pAnchor = PointF.Empty;
                float width  = 0f;
                float height = 0f;
                PointF pEnd = PointF.Empty;
                float arrowLength = 0f;
                float arrowWidth = 0;
                PointF[] pts = null;

                // A marker being dragged out gets the same midpoint-and-size geometry as an
                // annotation, or its start and end points if it is a line.
                if (an.Creating)
                {
                    float xAnc = (an.CreatePointStart.X + an.CreatePointEnd.X) / 2;
                    float yAnc = (an.CreatePointStart.Y + an.CreatePointEnd.Y) / 2;
                    float w = Math.Abs(an.CreatePointEnd.X - an.CreatePointStart.X);
                    float h = Math.Abs(an.CreatePointEnd.Y - an.CreatePointStart.Y);
                    pAnchor = new PointF(xAnc, yAnc);
                    width = w;
                    height = h;
                    if (oLine != null)
                    {
                        pAnchor = oLine.CreatePointStart;
                        pEnd = oLine.CreatePointEnd;
                        arrowLength = oLine.ArrowLength;
                        arrowWidth = oLine.ArrowWidth;
                    }
                }
                else
                {
                    // Unlike in RenderAnnotations, a marker is also repositioned when only its
                    // screen size is empty.
                    if (an.AnchorScreen.IsEmpty || an.SizeScreen.IsEmpty)
                        PositionAnnotation(an);

                    pAnchor = an.AnchorScreen;
                    width = an.WidthScreen;
                    height = an.HeightScreen;
                    if (oLine != null)
                    {
                        // A finished line marker is drawn from its StartPoint, not from
                        // AnchorScreen, which differs from the line handling in RenderAnnotations.
                        pAnchor = oLine.StartPoint;
                        pEnd = oLine.EndPoint;
                        arrowLength = oLine.ArrowLength;
                        arrowWidth = oLine.ArrowWidth;
                    }
                }

                DrawAnnotation(an, grf, frmIdxVal, null, active, pAnchor, width, height, pEnd, arrowLength, arrowWidth, pts);
            }
        }

        #region ROI Interface

        /// <summary>
        /// The default name comes from the control's string resources.
        /// </summary>
        public static string DefaultDistanceName => Resources.DefaultDistanceName;
        public static Color DefaultDistanceColor => Color.FromArgb(0, 255, 33);
        /// <summary>
        /// Describes the default distance. With recording properties it uses the resource name and
        /// the recording's distance and units. Without them it uses RecordingDistance's default
        /// name and the container's own DefaultDistance and DistanceUnits.
        /// </summary>
        public DistanceInfo DefaultDistanceInfo
        {
            get
            {
                DistanceInfo ret;
                if (_recProps != null)
                {
                    ret = new DistanceInfo(DefaultDistanceName, _recProps.Distance, _recProps.DistanceUnits);
                }
                else
                {
                    enDistanceUnits u = DistanceUnits;
                    double d = DefaultDistance;
                    ret = new DistanceInfo(RecordingDistance.DefaultDistanceName, d, u);
                }
                return ret;
            }
        }
        /// <summary>
        /// When set, this callback supplies pixel size and focal length and takes precedence over
        /// the recording properties in GetPixelScalingInfo.
        /// </summary>
        public CurrentPixelScalingInfoDelegate CurrentPixelScalingInfoHandler
        {
            get { return _cpsid; }
            set { _cpsid = value; }
        }

        /// <summary>
        /// Returns true with values from the scaling callback if one is set, otherwise from
        /// _recProps. If there is neither, both outputs are 0 and the result is false.
        /// </summary>
        public bool GetPixelScalingInfo(out double pixelSize, out double focalLength)
        {
            if (_cpsid != null)
            {
                _cpsid(out pixelSize, out focalLength);
                return true;
            }
            if (_recProps == null)
            {
                pixelSize = focalLength = 0;
                return false;
            }

            focalLength = _recProps.FocalLength;
            pixelSize   = _recProps.PixelSize;
            return true; 
        }

        /// <summary>
        /// Lists every named distance a ROI can refer to: distance markers first, then segmented
        /// objects, all reported in the container's DistanceUnits rather than their own. The result
        /// is never empty, because the default distance is added when nothing else exists. The
        /// method always returns true.
        /// </summary>
        public bool AvailableLocations(out DistanceInfo[] locs)
        {
            locs = null;
            List<DistanceInfo> loci = new List<DistanceInfo>();

            enDistanceUnits u = DistanceUnits;
        
            foreach (Annotation an in _listDistMarkers)
            {
                IDistanceMarker dl = an as IDistanceMarker;
                if (dl == null)
                    continue;

                loci.Add(new DistanceInfo(dl.DistanceName, dl.Distance, u));
            }

            // Segmented objects come from the shared SegmentedObjectManager instance, so they
            // appear in every container's list.
            foreach (SegmentedObject so in SegmentedObjectManager.Instance.SegmentedObjects)
            {
                loci.Add(new DistanceInfo(so.Name, so.Distance, u));
            }

            if (loci.Count <= 0)
                loci.Add(DefaultDistanceInfo); 
        
            locs = loci.ToArray();
            return true;
        }

        /// <summary>
        /// Looks a name up among distance markers first and then among segmented objects, so a
        /// marker shadows an object of the same name. The first match wins. Units are always the
        /// container's DistanceUnits, and value stays 0.0 when the method returns false.
        /// </summary>
        public bool GetNamedDistMarker(string name, out double value, out enDistanceUnits units)
        {
            units = DistanceUnits;
            value = 0.0;
            foreach (Annotation an in _listDistMarkers)
            {
                IDistanceMarker dl = an as IDistanceMarker;
                if (dl == null)
                    continue;

                if (name == dl.DistanceName)
                {
                    value = dl.Distance;
                    return true;
                }
            }

            foreach (SegmentedObject so in SegmentedObjectManager.Instance.SegmentedObjects)
            {
                if (name == so.Name)
                {
                    value = so.Distance;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Re-resolves each ROI's named distance through the image control and pushes any changed
        /// value or unit into the ROI. The result is true when something needs attention: a ROI
        /// whose calculation state is not Success, a SetDistanceInfo call that reports failure, or
        /// a name that no longer resolves.
        /// </summary>
        public bool UpdateRoiNamedDistances()
        {
            bool ret = false;
            foreach (Roi roi in _listROIs)
            {
                // The first ROI that did not calculate successfully ends the loop, so the ROIs
                // after it keep their current distances in this call.
                if (roi.CalculationState != ROICalcState.Success) {
                    ret = true;
                    break;
                }
                double d;
                enDistanceUnits u;
                if (_imageControl.GetNamedDistance(roi.DistanceName, out d, out u))
                {
                    if (roi.Distance != d || roi.DistanceUnit != u)
                    {
                        // Only a changed distance or unit is written, which avoids recalculating
                        // ROIs whose distance is unchanged.
                        if (!roi.SetDistanceInfo(new DistanceInfo(roi.DistanceName, d, u), 0.0))
                            ret = true;
                    }
                }
                else
                {
                    // A name that can no longer be resolved, for example after its marker was
                    // deleted, falls back to the default distance.
                    roi.SetDistanceInfo(DefaultDistanceInfo, 0.0);
                    ret = true;
                }
            }

            // Open properties dialogs are refreshed even when no ROI changed.
            if (_annotationPropertiesDlg != null)
                _annotationPropertiesDlg.UpdateRoiDistances();
            if (_roiPropertiesDlg != null)
                _roiPropertiesDlg.UpdateRoiDistances();

            return ret;
        }

        /// <summary>
        /// Does for scaled grids in _listAnnotations what UpdateRoiNamedDistances does for ROIs,
        /// but reports no result.
        /// </summary>
        public void UpdateAnnotationNamedDistances()
        {
            foreach (Annotation an in _listAnnotations)
            {
                ScaledGridAnnotation sg = an as ScaledGridAnnotation;
                if (sg == null)
                    continue;

                // A grid whose named distance no longer resolves falls back to the default
                // distance.
                if (!_imageControl.GetNamedDistance(sg.DistanceName, out double d, out enDistanceUnits u))
                    sg.SetDistanceInfo(DefaultDistanceInfo, 0.0);
                else if (sg.Distance != d || sg.DistanceUnit != u)
                {
                    // The grid keeps its name and only takes on the newly resolved distance and
                    // unit.
                    sg.SetDistanceInfo(new DistanceInfo(sg.DistanceName, d, u), 0.0);
                }
            }

            if (_annotationPropertiesDlg != null)
                _annotationPropertiesDlg.UpdateAnnotationDistances();
        }

        /// <summary>
        /// Tells each scaled grid to update its focal length, then refreshes the annotation
        /// properties dialog if it is open.
        /// </summary>
        public void UpdateAnnotationFocalLength()
        {
            foreach (Annotation an in _listAnnotations)
            {
                var sg = an as ScaledGridAnnotation;
                if (sg == null)
                    continue;
                sg.UpdateFocalLength();
            }
            if (_annotationPropertiesDlg != null)
                _annotationPropertiesDlg.UpdateAnnotationFocalLength();
        }
    
        /// <summary>
        /// Recalculates every calculated distance marker. If a recalculated distance differs from
        /// DefaultDistance by more than 0.00001, it becomes the new default, so with several such
        /// markers the last one in the list wins. Returns true and raises DistMarkersChanged when
        /// at least one calculated marker was found.
        /// </summary>
        public bool UpdateDistanceMarkers()
        {
            bool updateGraphics = false;
        
            foreach (IDistanceMarker dm in _listDistMarkers)
            {
                if (dm == null)
                    continue;
                if (dm is CalculatedDistanceMarker)
                {
                    CalculatedDistanceMarker cdm = dm as CalculatedDistanceMarker;
                    cdm.CalculateDistance();
                    // The tolerance ignores float noise: a default of 10.0 and a result of
                    // 10.000005 differ by 0.000005, so the default is kept.
                    if (Math.Abs(DefaultDistance - cdm.Distance) > 0.00001)
                        _defaultDistance = cdm.Distance;
                    updateGraphics = true;
                }
            }

            if (updateGraphics)
            {
                DistMarkersChanged?.Invoke(this);
            }
            return updateGraphics;
        }

        /// <summary>
        /// Adopts the recording properties and reconciles them with the default distance markers. A
        /// calculated marker sets the default distance. A manual marker first takes the recording's
        /// distance and then passes it on as the default. The resulting default is written back
        /// into the properties. Returns true only if the properties were changed.
        /// </summary>
        public bool UpdateDistanceMarkers(RecordingProperties recProps)
        {
            // The properties are stored before the unit check, so they replace the previous ones
            // even when the check below throws.
            _recProps = recProps;
            if (_recProps.DistanceUnits != DistanceUnits)
                throw new Exception("AnnotationContainer.UpdateDistanceMarkers - Iconsistent Distance Units");

            bool paraChanged = false;
        
            bool bIsDefaultDistanceCalculated = false;
            foreach (IDistanceMarker dm in _listDistMarkers)
            {
                // Only markers flagged as the default take part. Other markers are left untouched.
                if (dm == null || !dm.IsDefault)
                    continue;

                if (dm is CalculatedDistanceMarker)
                {
                    CalculatedDistanceMarker cdm = dm as CalculatedDistanceMarker;
                    cdm.CalculateDistance();
                    if (Math.Abs(DefaultDistance - cdm.Distance) > 0.00001)
                        _defaultDistance = cdm.Distance;
                }
                else if (dm is ManualDistanceMarker)
                {
                    ManualDistanceMarker mdm = dm as ManualDistanceMarker;
                    if (Math.Abs(mdm.Distance - _recProps.Distance) > 0.00001)
                        mdm.Distance = _recProps.Distance;
                    if (Math.Abs(DefaultDistance - mdm.Distance) > 0.00001)
                        _defaultDistance = mdm.Distance;
                }
                // The default distance counts as calculated exactly when the default marker is a
                // calculated one.
                IsDefaultDistanceCalculated = dm.IsCalculated;
                bIsDefaultDistanceCalculated = true;
            }

            // Without any default marker, the recording properties are kept as given and no event
            // is raised.
            if (bIsDefaultDistanceCalculated)
            {
                if (Math.Abs(DefaultDistance - _recProps.Distance) > 0.00001)
                {
                    _recProps.Distance = DefaultDistance;
                    paraChanged = true;
                }
                if (DistanceUnits != _recProps.DistanceUnits)
                {
                    _recProps.DistanceUnits = DistanceUnits;
                    paraChanged = true;
                }
                // The calculated flag is stored in the recording properties as a byte, hence the
                // comparison with DefaultDistanceCalculatedByte.
                if (_recProps.DistanceCalculated != DefaultDistanceCalculatedByte)
                {
                    _recProps.DistanceCalculated = DefaultDistanceCalculatedByte;
                    paraChanged = true;
                }

                // The event is raised whenever a default marker exists, even if nothing in the
                // properties changed.
                DistMarkersChanged?.Invoke(this);
            }
            return paraChanged;
        }

        /// <summary>
        /// Sets the default distance, and optionally its units and calculated flag. The values are
        /// copied into _recProps first, and any difference found there is traced. Then the
        /// container's own values are updated, the dialog's ROI distances are refreshed, and every
        /// measurement annotation is recalculated.
        /// </summary>
        public void UpdateDefaultDistance(double defDist, enDistanceUnits? units, bool? defDistCalc)
        {
            if (_recProps != null)
            {
                bool changed = false;
                if (_recProps.Distance != defDist)
                {
                    _recProps.Distance = defDist;
                    changed = true;
                }
                if (units != null && _recProps.DistanceUnits != units.Value)
                {
                    _recProps.DistanceUnits = units.Value;
                    changed = true;
                }
                if (defDistCalc != null && _recProps.IsDistanceCalculated != defDistCalc.Value)
                {
                    _recProps.IsDistanceCalculated = defDistCalc.Value;
                    changed = true;
                }
                if (changed)
                    System.Diagnostics.Trace.WriteLine("UpdateDefaultDistance - recProps mis-match");
            }

            if (units != null && units.HasValue)
                DistanceUnits = units.Value;
            // The flag is read before it is updated below. So if the default is currently
            // calculated and defDistCalc is false, this call leaves DefaultDistance as it was and
            // only clears the flag.
            if (!IsDefaultDistanceCalculated)
                DefaultDistance = defDist;
            if (defDistCalc != null && defDistCalc.HasValue)
                IsDefaultDistanceCalculated = defDistCalc.Value;
            if (_annotationPropertiesDlg != null)
                _annotationPropertiesDlg.UpdateRoiDistances();

            // Measurements depend on the default distance, so each one is recalculated.
            // AnnotationsChanged is raised only if at least one measurement exists.
            bool update = false;
            foreach (Annotation an in _listAnnotations)
            {
                if (an is MeasurementAnnotation)
                {
                    ((MeasurementAnnotation)an).CalculateValue();
                    update = true;
                }
            }
            if (update)
                AnnotationsChanged?.Invoke(this);
        }

        /// <summary>
        /// Recalculates each measurement annotation and raises AnnotationsChanged only if at least
        /// one measurement exists.
        /// </summary>
        public void UpdateMeasurementAnnotations()
        {
            bool update = false;
            foreach (Annotation an in _listAnnotations)
            {
                if (an is MeasurementAnnotation)
                {
                    ((MeasurementAnnotation)an).CalculateValue();
                    update = true;
                }
            }
            if (update)
                AnnotationsChanged?.Invoke(this);
        }

        /// <summary>
        /// Returns the active distance marker's name and distance in the container's units. Without
        /// an active marker it returns the recording's default distance, and null when there are no
        /// recording properties either.
        /// </summary>
        public DistanceInfo GetActiveDistanceInfo()
        {
            IDistanceMarker idop = (IDistanceMarker)GetActiveDistMarker();
            if (idop != null)
                return new DistanceInfo(idop.DistanceName, idop.Distance, _distanceUnits);
        
            if (_recProps != null)
                return new DistanceInfo(RecordingDistance.DefaultDistanceName, _recProps.Distance, _recProps.DistanceUnits);
            return null;
        }

        /// <summary>
        /// Reports whether any ROI refers to the given distance name. A null or empty name is
        /// always reported as unused.
        /// </summary>
        public bool IsLocationUsed(string locName)
        {
            if (locName == null || locName.Length <= 0)
                return false;
            
            foreach (Roi roi in _listROIs)
            {
                if (roi.DistanceName == locName)
                    return true;
            }
            return false; 
        }

        /// <summary>
        /// Same lookup as IsLocationUsed without the null and empty check, so a null name matches
        /// any ROI whose DistanceName is null.
        /// </summary>
        public bool IsDistanceUsed(string name)
        {
            foreach (Roi roi in _listROIs)
            {
                if (roi.DistanceName == name)
                    return true;
            }
            return false;
        }
        #endregion ROI Interface

        #region ROI Visibility Methods

        /// <summary>
        /// Hides ordinary ROIs only. Virtual-sensor ROIs are handled by HideAllVirtSens and
        /// UnhideAllVirtSens. A ROI's Hidden property is assigned only when its value would change.
        /// </summary>
        public void HideAllROIs()
        {
            foreach (Roi roi in _listROIs)
            {
                if (!roi.Hidden && roi.CalculationMode != enROICalculationMode.VirtualSensor)
                    roi.Hidden = true;
            }        
        }

        public void UnhideAllROIs() 
        {
            foreach (Roi roi in _listROIs)
            {
                if (roi.Hidden && roi.CalculationMode != enROICalculationMode.VirtualSensor)
                    roi.Hidden = false;
            }        
        }

        /// <summary>
        /// Hides only the ROIs whose calculation mode is VirtualSensor.
        /// </summary>
        public void HideAllVirtSens()
        {
            foreach (Roi roi in _listROIs)
            {
                if (!roi.Hidden && roi.CalculationMode == enROICalculationMode.VirtualSensor)
                    roi.Hidden = true;
            }        
        }
    
        public void UnhideAllVirtSens() 
        {
            foreach (Roi roi in _listROIs)
            {
                if (roi.Hidden && roi.CalculationMode == enROICalculationMode.VirtualSensor)
                    roi.Hidden = false;
            }        
        }

        /// <summary>
        /// Visibility depends only on the ROI's Hidden flag. RenderROIs still draws a hidden ROI
        /// while it is active.
        /// </summary>
        public bool IsRoiVisible(Roi roi)
        {
            return !roi.Hidden;
        }

        #endregion ROI Visibility Methods

        #region ROI Rendering

        /// <summary>
        /// Draws ROIs for frame 0 and reassigns their colours.
        /// </summary>
        public void RenderROIs(Graphics grf) 
        {
            RenderROIs(grf, 0, true);
        }

        public void RenderROIs(Graphics grf, uint? frmIdx) 
        {
            RenderROIs(grf, frmIdx, true);
        }

        /// <summary>
        /// While this is true, RenderROIs returns without drawing anything. RenderROIList does not
        /// check it.
        /// </summary>
        public bool BlockRoiRender
        {
            get { return _blockRoiRender; }
            set { _blockRoiRender = value; }
        }

        /// <summary>
        /// Draws the ROIs in _listROIs. When updateColors is true, each ROI is first given a line
        /// colour by its position among the ROIs.
        /// </summary>
        public void RenderROIs(Graphics grf, uint? frmIdx, bool updateColors) 
        {
            // The block flag is checked before the corner span is computed, so a blocked call
            // leaves _trCornerSpan unchanged.
            if (_listROIs.Count <= 0 || _blockRoiRender)
                return;

            uint frmIdxVal  = frmIdx  == null ? 0 : frmIdx.Value;
        
            System.Drawing.Size imageSize = Parent.ImageSize;
            PointF centerImage = new PointF(imageSize.Width  / 2f, imageSize.Height / 2f);
            PointF tLcornerImage = new PointF(centerImage.X + Roi.MV_ROI_CORNER, centerImage.Y + Roi.MV_ROI_CORNER);
            PointF? centerDis   = Parent.ImageToDisplay(centerImage);
            PointF? tLcornerDis = Parent.ImageToDisplay(tLcornerImage);
            if (centerDis != null && tLcornerDis != null)
            {
                PointF p = tLcornerDis.Value;
                PointF p2 = centerDis.Value;
                double distance = Math.Abs(p.X - p2.X);
                _trCornerSpan = (int)Math.Round(distance);
            }
            else
                throw new Exception("AnnotationContainer.RenderAnnotations - can not compute _trCornerSpan");

            int roiIdx = -1;
            for (int i = 0; i < _listROIs.Count; i++)
            {
                Annotation an = _listROIs[i];
                if (!an.IsROI)
                    continue;
            
                // Colours cycle through _roiColors. With 3 colours and 5 ROIs, the ROIs get
                // colours 0, 1, 2, 0, 1. The colour is assigned before the visibility test, so
                // hidden ROIs still use a slot and the visible ones keep the same colours when
                // others are hidden.
                if (updateColors)
                {
                    roiIdx++;               
                    an.LineColor = _roiColors[roiIdx % _roiColors.Count];
                }

                // A hidden ROI is skipped unless it is the active one, so the ROI being edited
                // stays visible.
                if (!IsRoiVisible(_listROIs[i]) && !an.Active)
                    continue;
            
                if (an.Container != this || an.Parent != Parent || an.Container.ImageToDisplayFactor != ImageToDisplayFactor)
                    System.Diagnostics.Trace.WriteLine("Internal Inconsistency");

                bool active = an.Active;
                PointF pAnchor = PointF.Empty;
                float width  = 0f;
                float height = 0f;
                PointF pEnd = PointF.Empty;
                float arrowLength = 0f;
                float arrowWidth = 0;
                PointF[] pts = null;

                if (an.Creating)
                {
                    float xAnc = (an.CreatePointStart.X + an.CreatePointEnd.X) / 2;
                    float yAnc = (an.CreatePointStart.Y + an.CreatePointEnd.Y) / 2;
                    float w = Math.Abs(an.CreatePointEnd.X - an.CreatePointStart.X);
                    float h = Math.Abs(an.CreatePointEnd.Y - an.CreatePointStart.Y);
                    pAnchor = new PointF(xAnc, yAnc);
                    width = w;
                    height = h;
                    // The geometry of a ROI being created is written to the trace output on every
                    // redraw.
                    System.Diagnostics.Trace.WriteLine(" name = " + an.Name + " loc = " + pAnchor.ToString() + " width = " + width.ToString() + " height = " + height.ToString());
                }
                else
                {
                    // Only an empty screen anchor triggers repositioning for ROIs; an existing
                    // screen size is used as it is.
                    if (an.AnchorScreen.IsEmpty)
                        PositionAnnotation(an);

                    pAnchor = an.AnchorScreen;
                    width = an.WidthScreen;
                    height = an.HeightScreen;
                }

                DrawAnnotation(an, grf, frmIdxVal, null, active, pAnchor, width, height, pEnd, arrowLength, arrowWidth, pts);
            }
        }

        /// <summary>
        /// Draws only those ROIs that match an entry of roiList. This method does not compute the
        /// corner span, set the rendering hints or check BlockRoiRender.
        /// </summary>
        public void RenderROIList(Graphics grf, uint? frmIdx, List<Roi> roiList) 
        {
            uint frmIdxVal  = frmIdx  == null ? 0 : frmIdx.Value;

            for (int i = 0; i < _listROIs.Count; i++)
            {
                Annotation an = _listROIs[i];
                if (!an.IsROI)
                    continue;
            
                bool goodColor = false;
                // A ROI matches an entry when both have the same ARGB line colour and their image
                // anchors and image sizes are each less than 1 image pixel apart. Because colour
                // is part of the test, a match depends on the colours last assigned by RenderROIs.
                foreach (Roi roi in roiList)
                {
                    if (an.LineColor.ToArgb() != roi.LineColor.ToArgb())
                        continue;
                    if (DrawingMath.Distance(an.AnchorImage.Value, roi.AnchorImage.Value) >= 1.0f)
                        continue;
                    if (DrawingMath.Distance(an.SizeImage.Value, roi.SizeImage.Value) >= 1.0f)
                        continue;
                    
                    goodColor = true;
                    break;
                }
                
                if (!goodColor)
                    continue;
            
                if (an.Container != this || an.Parent != Parent || an.Container.ImageToDisplayFactor != ImageToDisplayFactor)
                    System.Diagnostics.Trace.WriteLine("Internal Inconsistency");
            
                
                bool active = an.Active;
                PointF pAnchor = PointF.Empty;
                float width  = 0f;
                float height = 0f;
                PointF pEnd = PointF.Empty;
                float arrowLength = 0f;
                float arrowWidth = 0;
                PointF[] pts = null;

                if (an.AnchorScreen.IsEmpty)
                    PositionAnnotation(an);

                pAnchor = an.AnchorScreen;
                width = an.WidthScreen;
                height = an.HeightScreen;
                
                
                // Arrow, end point and point data stay at their empty defaults for ROIs.
                DrawAnnotation(an, grf, frmIdxVal, null, active, pAnchor, width, height, pEnd, arrowLength, arrowWidth, pts);
            }
        }
        #endregion ROI Rendering

        /// <summary>
        /// Selects the region-segment list for a region set type. Any other enum value throws.
        /// </summary>
        private List<Annotation> ListRSegsForType(enRegionSetType rsType)
        {
            switch (rsType)
            {
            case enRegionSetType.Amplification:
                return _listAmpRegSegs;
            case enRegionSetType.Mapping:
                return _listMapRegSegs;
            case enRegionSetType.Mapping_Uncal:
                return _listMapRegSegs_Uncal;
            default:
                throw new Exception("AnnotationContainer.ListRSegsForType - unrecognized enRegionSetType");
            }
        }

        /// <summary>
        /// Draws the region segments of one region set in display coordinates, using the
        /// DrawAnnotation overload that takes no frame index or date.
        /// </summary>
        public void RenderRegionSegments(Graphics grf, enRegionSetType rsType)
        {
            grf.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
            grf.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

            List<Annotation> listRSegs = ListRSegsForType(rsType);
                
            for (int i = 0; i < listRSegs.Count; i++)
            {
                Annotation an = listRSegs[i];
                if (!an.IsRegionSegment)
                    continue;
            
                if (an.Container != this || an.Parent != Parent || an.Container.ImageToDisplayFactor != ImageToDisplayFactor)
                    System.Diagnostics.Trace.WriteLine("Internal Inconsistency");
            
                PolygonRegionSegment oPolyRegSeg = an as PolygonRegionSegment;
                bool active = an.Active;
                PointF pAnchor = PointF.Empty;
                float width  = 0f;
                float height = 0f;
                PointF pEnd = PointF.Empty;
                float arrowLength = 0f;
                float arrowWidth = 0;
                PointF[] pts = null;

                // Polygon segments are repositioned on every call, regardless of whether their
                // screen points already exist.
                if (oPolyRegSeg != null)
                {
                    PositionAnnotation(oPolyRegSeg);
                    pts = oPolyRegSeg.PointsScreen;
                }
            
                // While a segment is being created, its create points are treated as image
                // coordinates and mapped through the target control. If either point cannot be
                // mapped, the anchor stays empty and the size stays 0.
                if (an.Creating)
                {
                    PointF? pS = _targetControl.ImageToDisplay(an.CreatePointStart);
                    PointF? pE = _targetControl.ImageToDisplay(an.CreatePointEnd);
                    if (pS != null && pE != null)
                    {
                        PointF ps = pS.Value;
                        PointF pe = pE.Value;
                        float xAnc = (ps.X + pe.X) / 2;
                        float yAnc = (ps.Y + pe.Y) / 2;
                        float w = Math.Abs(pe.X - ps.X);
                        float h = Math.Abs(pe.Y - ps.Y);
                        pAnchor = new PointF(xAnc, yAnc);
                        width = w;
                        height = h;
                    }
                    // The polygon's image points are mapped to the display one by one, replacing
                    // the screen points taken above.
                    if (oPolyRegSeg != null)
                    {
                        pts = new PointF[oPolyRegSeg.PointsImage.Length];
                        for(int p = 0; p < oPolyRegSeg.PointsImage.Length; p++)
                        {
                            pts[p] = _targetControl.ImageToDisplay(oPolyRegSeg.PointsImage[p]).Value;
                        }
                    }
                }
                else
                {
                    if (an.AnchorScreen.IsEmpty)
                        PositionAnnotation(an);

                    pAnchor = an.AnchorScreen;
                    width = an.WidthScreen;
                    height = an.HeightScreen;
                    if (oPolyRegSeg != null)
                        pts = oPolyRegSeg.PointsScreen;
                }
                DrawAnnotation(an, grf, active, pAnchor, width, height, pEnd, arrowLength, arrowWidth, pts);
            }
        }

        /// <summary>
        /// Draws the region segments of one region set in image coordinates rather than display
        /// coordinates. Anchor, size and points are taken from the image-space properties.
        /// </summary>
        public void RenderRegionSegmentsImage(Graphics grf, enRegionSetType rsType)
        {
            System.Diagnostics.Trace.WriteLine("RenderRegionSegmentsImage");
            List<Annotation> listRSegs = ListRSegsForType(rsType);

            grf.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
            grf.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

            for (int i = 0; i < listRSegs.Count; i++)
            {
                Annotation an = listRSegs[i];
                if (!an.IsRegionSegment)
                    continue;
            
                if (an.Container != this || an.Parent != Parent || an.Container.ImageToDisplayFactor != ImageToDisplayFactor)
                    System.Diagnostics.Trace.WriteLine("Internal Inconsistency");
            
                PolygonRegionSegment oPolyRegSeg = an as PolygonRegionSegment;
                bool active = an.Active;
                PointF pAnchor = PointF.Empty;
                float width  = 0f;
                float height = 0f;
                PointF pEnd = PointF.Empty;
                float arrowLength = 0f;
                float arrowWidth = 0;
                PointF[] pts = null;

                if (an.Creating)
                {
                    // A polygon being created is anchored at the mean of its image points. Its
                    // width and height stay 0.
                    if (oPolyRegSeg != null)
                    {
                        pts = oPolyRegSeg.PointsImage;
                        pAnchor = DrawingMath.Mean(pts);
                    }
                    else
                    {
                        float xAnc = (an.CreatePointStart.X + an.CreatePointEnd.X) / 2;
                        float yAnc = (an.CreatePointStart.Y + an.CreatePointEnd.Y) / 2;
                        float w = Math.Abs(an.CreatePointEnd.X - an.CreatePointStart.X);
                        float h = Math.Abs(an.CreatePointEnd.Y - an.CreatePointStart.Y);
                        pAnchor = new PointF(xAnc, yAnc);
                        width = w;
                        height = h;
                    }
                }
                else 
                {
                    // The segment is repositioned when it has no image anchor, or when a polygon's
                    // image point array is missing or its length no longer matches NumPoints.
                    if (an.AnchorImage == null || (oPolyRegSeg != null && (oPolyRegSeg.PointsImage == null || oPolyRegSeg.PointsImage.Length != oPolyRegSeg.NumPoints)))
                        PositionAnnotation(an);

                    pAnchor = an.AnchorImage.Value;
                    if (an.AnchorImage != null && an.SizeImage != null)
                    {
                        // SizeImage is treated as a corner point offset from the central anchor,
                        // so the full extent is twice the offset. With anchor (100,100) and
                        // SizeImage (130,120), the width is 60 and the height is 40.
                        width = Math.Abs(an.SizeImage.Value.X - an.AnchorImage.Value.X) * 2;
                        height = Math.Abs(an.SizeImage.Value.Y - an.AnchorImage.Value.Y) * 2;
                    }
                    if (oPolyRegSeg != null)
                        pts = oPolyRegSeg.PointsImage;
                }
                DrawAnnotation(an, grf, active, pAnchor, width, height, pEnd, arrowLength, arrowWidth, pts);
            }
        }
    }

}
