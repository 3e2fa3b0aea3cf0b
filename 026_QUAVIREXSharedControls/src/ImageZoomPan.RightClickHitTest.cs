/*
 * Classifies what lies under a right-click point in the image view and records the hit in fields
 * that other code reads after the call: the clicked annotation or distance marker, a handle or
 * line index, and the click position in screen and raw image coordinates. The edit mode chooses
 * which items are tested. Region segments are tested when region editing is on and segments exist,
 * and distance markers when marker editing is on and markers exist. Otherwise the active
 * annotation is tested, then the other annotations, then the visible ROIs. If nothing is hit, the
 * result falls back to Image or Elsewhere. Two flag properties, described by their summaries as
 * shaping the right click menu, are also exposed here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using QUAVIREX.Common.UI;
using ImageAccess;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using QUAVIREX.AutoAssetAlarm;
using Emgu.CV;
using Image = System.Drawing.Image;
using System.Collections.Concurrent;
using System.Drawing.Text;
using QUAVIREX.Common;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.XtraPdfViewer;
using DevExpress.XtraGrid;
using DevExpress.Data;

namespace QUAVIREX.Shared.Controls
{
    public partial class ImageZoomPan : UserControl, IAnnotatable
    {
        /// <summary>
        /// Returns the first category that matches, in the order the branches are written, and
        /// leaves the details of that hit in the _clicked fields. The fields are rebuilt on every
        /// call, so they describe only the latest click.
        /// </summary>
        protected virtual RightClickType ClickType(Point pt)
        {
            // get starting information
            PointF? ptf = ScreenToRawImage(pt);

            // The fields are cleared before any branch runs, so an Image or Elsewhere result never
            // carries an annotation, marker or index left over from an earlier click. An index of
            // -1 means no handle or line was hit.
            _clickedAnnotation = null;
            _clickedDistMarker = null;
            _clickedAnnotHandle = -1;
            _clickedAnnotLine = -1;
            _clickedScreenPoint = pt;
            // A screen point that does not map into the image (ptf is null) stores Point.Empty.
            // Otherwise the raw point is rounded: for example, (12.6, 3.4) becomes (13, 3).
            _clickedImagePoint = ptf == null ? Point.Empty : Point.Round((PointF)ptf);

            // region segment editing
            if (_regionEditActive && _annotationContainer.RegionSegmentsPresent(_regionEditType))
            {
                // we need a valid image coordinate to continue
                if (ptf != null)
                {
                    // check to see if a region segment has been clicked on
                    Annotation segClicked = null;
                    // The hit tests that follow use the screen point pt against each segment's
                    // Bounds. The image point ptf only decides whether testing happens at all.
                    List<Annotation> segmentList = _annotationContainer.GetRegionSegments(_regionEditType);
                    if (segmentList != null)
                    {
                        // Segments are scanned in list order and the scan stops at the first hit,
                        // so with overlapping segments the earlier entry is chosen.
                        foreach (Annotation seg in segmentList)
                        {
                            // first item encountered "wins" - subsequent items on top take
                            //  precedence for future clicking by default
                            if (seg.Bounds != null && seg.Bounds.IsVisible(pt))
                            {
                                segClicked = seg;
                                break;
                            }
                        }
                    }

                    // Because this mode is an exclusive branch, a miss here skips distance marker
                    // and annotation testing entirely. The method then goes straight to the Image
                    // or Elsewhere test.
                    if (segClicked != null)
                    {
                        _clickedAnnotation = segClicked;

                        // check for handles and lines, if it's a polygon
                        PolygonAnnotation polygonAnno = segClicked as PolygonAnnotation;
                        // Handles are checked before lines, and a line is searched for only when
                        // no handle matched. At most one of the two indices is set.
                        if (polygonAnno != null)
                        {
                            // check for handle clicked on
                            for (int i = 0; i < polygonAnno.GetHandleCount(); i++)
                            {
                                DragHandle dh = polygonAnno.GetHandle(i);
                                if (dh.ActiveRegion != null && dh.ActiveRegion.IsVisible(pt))
                                {
                                    _clickedAnnotHandle = i;
                                    break;
                                }
                            }
                            // if no handle clicked on, check on line
                            if (_clickedAnnotHandle == -1)
                            {
                                for (int i = 0; i < polygonAnno.GetLineCount(); i++)
                                {
                                    DragLine dl = polygonAnno.GetLine(i);
                                    if (dl.ActiveRegion != null && dl.ActiveRegion.IsVisible(pt))
                                    {
                                        _clickedAnnotLine = i;
                                        break;
                                    }
                                }
                            }
                        }

                        // The result is RegionSegment for any segment hit. For a segment that is
                        // not a PolygonAnnotation, both indices stay at -1.
                        return RightClickType.RegionSegment;
                    }
                }
            }

            // distance markers editing
            else if (_distMarkersEditActive && _annotationContainer.DistMarkersPresent())
            {
                // Markers are tested only when the point maps into the image, so a click outside
                // the image never returns DistMarker.
                if (ptf != null)
                {
                    // check to see if a distance marker has been clicked on
                    foreach (Annotation dist in _annotationContainer.GetDistMarkers())
                    {
                        if (dist.Bounds != null && dist.Bounds.IsVisible(pt))
                        {
                            _clickedDistMarker = dist;
                            // The first marker whose Bounds contains the point is returned at
                            // once. _clickedAnnotation stays null in this case, and the marker is
                            // stored only in _clickedDistMarker.
                            return RightClickType.DistMarker;
                        }
                    }
                }
            }

            // images, ROI's, annotations
            else
            {
                // check to see if we're clicking inside an annotation
                Annotation annotClicked = null;
                // The active annotation is tested first, so it is chosen even when another
                // annotation overlaps it at this point.
                if (_activeAnnotation != null 
                    && _activeAnnotation.Bounds != null 
                    && _activeAnnotation.Bounds.IsVisible(pt))
                {
                    annotClicked = _activeAnnotation;
                }

                if (annotClicked == null)
                {
                    // The full list is scanned only when the active annotation was not hit. The
                    // first entry containing the point is taken.
                    List<Annotation> annotList = _annotationContainer.GetAnnotations();
                    if (annotList != null)
                    {
                        foreach (Annotation annot in annotList)
                        {
                            // first item encountered "wins" - subsequent items on top take
                            //  precedence for future clicking by default
                            if (annot.Bounds != null && annot.Bounds.IsVisible(pt))
                            {
                                annotClicked = annot;
                                break;
                            }
                        }
                    }
                }

                if (annotClicked == null)
                {
                    // ROIs are considered only when no annotation was hit. ROIs for which
                    // IsRoiVisible is false are skipped.
                    List<Roi> rois = _annotationContainer.GetROIs();
                    if (rois != null)
                    {
                        foreach (Roi roi in rois)
                        {
                            if (_annotationContainer.IsRoiVisible(roi))
                            {
                                // An exception from the bounds test is swallowed. That ROI counts
                                // as not hit and the loop moves on to the next one.
                                try
                                {
                                    if (roi.Bounds != null && roi.Bounds.IsVisible(pt))
                                    {
                                        annotClicked = roi;
                                        break;
                                    }
                                } catch
                                {
                                    // do nothing if something messes up, there are slim
                                    //  potential bugs with overlapping ROI's in visual
                                    //  display mode
                                }
                            }
                        }
                    }
                }

                if (annotClicked != null)
                {
                    // From here on the hit is handled the same way whichever list it came from:
                    // active annotation, annotation list or ROI list.
                    _clickedAnnotation = annotClicked;

                    // check for handles and lines, if it's a polygon
                    PolygonAnnotation polygonAnno = annotClicked as PolygonAnnotation;
                    // Polygon hits resolve a handle index first and look for a line index only
                    // when no handle matched.
                    if (polygonAnno != null)
                    {
                        // check for handle clicked on
                        for (int i = 0; i < polygonAnno.GetHandleCount(); i++)
                        {
                            DragHandle dh = polygonAnno.GetHandle(i);
                            if (dh.ActiveRegion != null && dh.ActiveRegion.IsVisible(pt))
                            {
                                _clickedAnnotHandle = i;
                                break;
                            }
                        }
                        // if no handle clicked on, check on line
                        if (_clickedAnnotHandle == -1)
                        {
                            for (int i = 0; i < polygonAnno.GetLineCount(); i++)
                            {
                                DragLine dl = polygonAnno.GetLine(i);
                                if (dl.ActiveRegion != null && dl.ActiveRegion.IsVisible(pt))
                                {
                                    _clickedAnnotLine = i;
                                    break;
                                }
                            }
                        }
                    }

                    // Polyline hits use the same handle-then-line order. The handle loop runs
                    // without checking whether an index was already set.
                    PolylineAnnotation polylineAnno = annotClicked as PolylineAnnotation;
                    if (polylineAnno != null)
                    {
                        // check for handle clicked on
                        for (int i = 0; i < polylineAnno.GetHandleCount(); i++)
                        {
                            DragHandle dh = polylineAnno.GetHandle(i);
                            if (dh.ActiveRegion != null && dh.ActiveRegion.IsVisible(pt))
                            {
                                _clickedAnnotHandle = i;
                                break;
                            }
                        }
                        // if no handle clicked on, check on line
                        if (_clickedAnnotHandle == -1)
                        {
                            for (int i = 0; i < polylineAnno.GetLineCount(); i++)
                            {
                                DragLine dl = polylineAnno.GetLine(i);
                                if (dl.ActiveRegion != null && dl.ActiveRegion.IsVisible(pt))
                                {
                                    _clickedAnnotLine = i;
                                    break;
                                }
                            }
                        }
                    }

                    // Measurement annotations follow the same handle-then-line order as polygons
                    // and polylines.
                    MeasurementAnnotation measurementAnno = annotClicked as MeasurementAnnotation;
                    if (measurementAnno != null)
                    {
                        // check for handle clicked on
                        for (int i = 0; i < measurementAnno.GetHandleCount(); i++)
                        {
                            DragHandle dh = measurementAnno.GetHandle(i);
                            if (dh.ActiveRegion != null && dh.ActiveRegion.IsVisible(pt))
                            {
                                _clickedAnnotHandle = i;
                                break;
                            }
                        }
                        // if no handle clicked on, check on line
                        if (_clickedAnnotHandle == -1)
                        {
                            for (int i = 0; i < measurementAnno.GetLineCount(); i++)
                            {
                                DragLine dl = measurementAnno.GetLine(i);
                                if (dl.ActiveRegion != null && dl.ActiveRegion.IsVisible(pt))
                                {
                                    _clickedAnnotLine = i;
                                    break;
                                }
                            }
                        }
                    }

                    // The returned category follows the object's IsROI flag, not the list it was
                    // found in. An item from the annotation list with IsROI set also returns ROI.
                    if (annotClicked.IsROI)
                    {
                        return RightClickType.ROI;
                    }

                    return RightClickType.Annotation;
                }
            }

            // An empty _dstRect is treated as no image being drawn. Otherwise a point inside the
            // drawn image rectangle that hit nothing else returns Image.
            if (_dstRect != Rectangle.Empty && _dstRect.Contains(pt))
            {
                // image is visible - default - nothing to do here
                return RightClickType.Image;
            }

            // This result covers points outside the drawn image, and also any mode-branch miss
            // where the point is not inside the image rectangle.
            return RightClickType.Elsewhere;
        }

        /// <summary>
        /// Causes right click g_contextmenu to show "Paste" option if no annotation's under the mouse.
        /// </summary>
        public bool ShowPasteOptions { get { return _showPasteOptions; } set { _showPasteOptions = value; } }

        /// <summary>
        /// Causes right click g_contextmenu to show "Remove" option if over ROI.
        /// </summary>
        public bool ShowRoiOptions { get { return _showRoiOptions; } set { _showRoiOptions = value; } }
    }
}
