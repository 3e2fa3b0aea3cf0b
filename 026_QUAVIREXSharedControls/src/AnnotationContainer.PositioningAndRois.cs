/*
 * Keeps annotations and ROIs consistent between image coordinates and screen coordinates, using
 * _targetControl.ImageToDisplay and DisplayToImage, and manages the ROI list and its XML form.
 * PositionAnnotation fills in whichever side of each coordinate pair is missing, and
 * PositionAnnotations applies it to every annotation list. ResetAnnotationScreenCoords clears the
 * screen side, so that the next PositionAnnotation rebuilds it from image coordinates after a
 * resize, rotation or zoom. CompleteScreenAdjustment works the other way, turning screen positions
 * into image positions after a move. The ROI methods change _listROIs, force a rescale of
 * _motVecScaling, raise AnnotationsChanged and report count changes through NotifyRoiCountChange.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Text;
using QUAVIREX.Common;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using System.Linq;
using EM = QUAVIREX.Shared.Controls.Properties.Resources;

namespace QUAVIREX.Shared.Controls
{
    public partial class AnnotationContainer
    {
        #region Annotations

        /// <summary>
        /// Runs PositionAnnotation over every annotation collection, in this order: general
        /// annotations, ROIs, amplification region segments, calibrated and uncalibrated map region
        /// segments, then distance markers. Lists that are null are skipped. The bool each call
        /// returns is ignored, so one failed conversion does not stop the rest.
        /// </summary>
        public void PositionAnnotations()
        {
            if (_listAnnotations != null)
            {
                foreach (Annotation a in _listAnnotations)
                {
                    PositionAnnotation(a);
                }
            }
            if (_listROIs != null)
            {
                foreach (Roi a in _listROIs)
                {
                    PositionAnnotation(a);
                }
            }
            if (_listAmpRegSegs != null)
            {
                foreach (Annotation a in _listAmpRegSegs)
                {
                    PositionAnnotation(a);
                }
            }
            if (_listMapRegSegs != null)
            {
                foreach (Annotation a in _listMapRegSegs)
                {
                    PositionAnnotation(a);
                }
            }
            if (_listMapRegSegs_Uncal != null)
            {
                foreach (Annotation a in _listMapRegSegs_Uncal)
                {
                    PositionAnnotation(a);
                }
            }
            if (_listDistMarkers != null)
            {
                foreach (Annotation a in _listDistMarkers)
                {
                    PositionAnnotation(a);
                }
            }
        }

        /// <summary>
        ///  Used when the frame size of resizing controls, or for initial display.
        /// </summary>
        /// <param name="annot"></param>
        public virtual bool PositionAnnotation(Annotation annot)
        {
            // An annotation still being drawn has no valid points yet, so it counts as a success
            // and nothing changes.
            if (annot.Creating)
            {
                return true;   // don't position while it's getting created, the points are wrong.
            }


            bool success = true;
            // The whole update runs under a lock on the annotation. Every exit taken after this
            // point passes through the done label, so the saved lock flags are always put back.
            lock (annot)
            {
                // Both lock flags are saved and then cleared, so the anchor and point setters
                // below can write new values. The saved values are restored at done.
                bool anchorLck = annot.LockAnchor;
                bool ptsLck = annot.LockPoints;
                annot.LockAnchor = false;
                annot.LockPoints = false;
                // The as-casts give at most one non-null result for each type family. The branches
                // below pick the polygon, polyline or measurement path first, then the image path,
                // then the generic size path. Zoom annotations are handled afterwards as well.
                LineAnnotation linAnnot = annot as LineAnnotation;
                PolygonAnnotation polyAnnot = annot as PolygonAnnotation;
                PolylineAnnotation linesAnnot = annot as PolylineAnnotation;
                MeasurementAnnotation measAnnot = annot as MeasurementAnnotation;
                ImageAnnotation imgAnnot = annot as ImageAnnotation;
                ZoomAnnotation zoomAnnot = annot as ZoomAnnotation;
                // Both fields empty means the annotation was never placed, so it is put at the
                // centre of the frame. Because AnchorImage must also be null, a real anchor at
                // screen (0,0) is not mistaken for an unplaced one.
                if (annot.AnchorScreen == PointF.Empty && annot.AnchorImage == null)    // note, zero frame location is a valid anchor.
                {
                    annot.AnchorScreen = _targetControl.FrameCenter;
                    annot.AnchorImage = _targetControl.DisplayToImage(annot.AnchorScreen);
                }
                else if (annot.AnchorImage != null)
                {
                    PointF? screenPt = _targetControl.ImageToDisplay(annot.AnchorImage.Value);
                    // A null result means the image point could not be mapped to the display. The
                    // method then reports failure and leaves the rest of the annotation as it is.
                    if (screenPt == null)
                    {
                        success = false;
                        goto done;
                    }

                    if (annot.AnchorScreen != screenPt.Value)
                    {
                        annot.AnchorScreen = screenPt.Value;
                    }

                    if (annot.SizeImage != null)
                    {
                        PointF? sizePt = _targetControl.ImageToDisplay(annot.SizeImage.Value);
                        if (sizePt == null)
                        {
                            success = false;
                            goto done;
                        }
                        // The size point marks a corner, measured from the anchor, which acts as
                        // the centre.
                        if (annot.SizeScreen != sizePt.Value)
                        {
                            annot.SizeScreen = sizePt.Value;
                            // For shapes other than lines, width and height are twice the distance
                            // from the centre to the corner. For example, anchor (100,50) and size
                            // (130,70) give a width of 60 and a height of 40. Line annotations
                            // instead use the anchor and the size point as their two ends.
                            if (linAnnot == null)
                            {
                                // Handle the width and height
                                annot.WidthScreen = 2 * Math.Abs(annot.SizeScreen.X - annot.AnchorScreen.X);
                                annot.HeightScreen = 2 * Math.Abs(annot.SizeScreen.Y - annot.AnchorScreen.Y);
                            }
                            else
                            {
                                linAnnot.StartPoint = annot.AnchorScreen;
                                linAnnot.EndPoint = annot.SizeScreen;
                            }
                        }
                    }
                }
                else
                {
                    // screen was set externally, calculate image corresponding to it
                    annot.AnchorImage = _targetControl.DisplayToImage(annot.AnchorScreen);
                }

                // Multi-point shapes keep a point array in both coordinate systems. The image
                // array wins when present. Otherwise the image array is built from the screen
                // array, with one entry for each of NumPoints.
                if (polyAnnot != null || linesAnnot != null || measAnnot != null)
                {
                    if (polyAnnot != null)
                    {
                        // A polygon with neither array gets default points, and the branch below
                        // then converts them.
                        if (polyAnnot.PointsImage == null && polyAnnot.PointsScreen == null)
                        {
                            polyAnnot.SetDefaultPoints();
                        }
                        if (polyAnnot.PointsImage != null)
                        {
                            PointF[] pts = new PointF[polyAnnot.NumPoints];
                            for (int i = 0; i < polyAnnot.NumPoints; i++)
                            {
                                PointF? sPt = _targetControl.ImageToDisplay(polyAnnot.PointsImage[i]);
                                if (sPt == null)
                                {
                                    success = false;
                                    goto done;
                                }
                                pts[i] = sPt.Value;
                            }
                            polyAnnot.PointsScreen = pts;
                        }
                        else
                        {
                            PointF[] sPts = new PointF[polyAnnot.NumPoints];
                            for (int i = 0; i < polyAnnot.NumPoints; i++)
                            {
                                PointF? pt = _targetControl.DisplayToImage(polyAnnot.PointsScreen[i]);
                                if (pt == null)
                                {
                                    success = false;
                                    goto done;
                                }
                                sPts[i] = pt.Value;
                            }
                            polyAnnot.PointsImage = sPts;
                        }
                    }
                    else if (linesAnnot != null)
                    {
                        if (linesAnnot.PointsImage == null && linesAnnot.PointsScreen == null)
                        {
                            linesAnnot.SetDefaultPoints();
                        }
                        if (linesAnnot.PointsImage != null)
                        {
                            PointF[] pts = new PointF[linesAnnot.NumPoints];
                            for (int i = 0; i < linesAnnot.NumPoints; i++)
                            {
                                PointF? sPt = _targetControl.ImageToDisplay(linesAnnot.PointsImage[i]);
                                if (sPt == null)
                                {
                                    success = false;
                                    goto done;
                                }
                                pts[i] = sPt.Value;
                            }
                            linesAnnot.PointsScreen = pts;
                        }
                        else
                        {
                            PointF[] sPts = new PointF[linesAnnot.NumPoints];
                            for (int i = 0; i < linesAnnot.NumPoints; i++)
                            {
                                PointF? pt = _targetControl.DisplayToImage(linesAnnot.PointsScreen[i]);
                                if (pt == null)
                                {
                                    success = false;
                                    goto done;
                                }
                                sPts[i] = pt.Value;
                            }
                            linesAnnot.PointsImage = sPts;
                        }
                    }
                    else if (measAnnot != null)
                    {
                        // Unlike polygons and polylines, a measurement with no points at all is
                        // not given defaults; it is reported as a failure.
                        if (measAnnot.PointsImage == null && measAnnot.PointsScreen == null)
                        {
                            success = false;
                            goto done;
                        }
                        if (measAnnot.PointsImage != null)
                        {
                            PointF[] pts = new PointF[measAnnot.NumPoints];
                            for (int i = 0; i < measAnnot.NumPoints; i++)
                            {
                                PointF? sPt = _targetControl.ImageToDisplay(measAnnot.PointsImage[i]);
                                if (sPt == null)
                                {
                                    success = false;
                                    goto done;
                                }
                                pts[i] = sPt.Value;
                            }
                            measAnnot.PointsScreen = pts;
                        }
                        else
                        {
                            PointF[] sPts = new PointF[measAnnot.NumPoints];
                            for (int i = 0; i < measAnnot.NumPoints; i++)
                            {
                                PointF? pt = _targetControl.DisplayToImage(measAnnot.PointsScreen[i]);
                                if (pt == null)
                                {
                                    success = false;
                                    goto done;
                                }
                                sPts[i] = pt.Value;
                            }
                            measAnnot.PointsImage = sPts;
                        }
                        // The label position of the measured value is recomputed when auto
                        // placement is on, or when it was never set in either coordinate system.
                        // It is then synced to the other coordinate system, with the image
                        // position winning, as for points.
                        if (measAnnot.AutoDisplayPosition  || (measAnnot.ValueDispImage == null && measAnnot.ValueDispScreen == PointF.Empty) )
                        {
                            measAnnot.AdjustDisplayPosition();
                        }
                        if (measAnnot.ValueDispImage != null)
                        {
                            PointF? p = _targetControl.ImageToDisplay(measAnnot.ValueDispImage.Value);
                            if (p == null)
                            {
                                success = false;
                                goto done;
                            }
                            measAnnot.ValueDispScreen = p.Value;
                        }
                        else
                        {
                            PointF? p = _targetControl.DisplayToImage(measAnnot.ValueDispScreen);
                            if (p == null)
                            {
                                success = false;
                                goto done;
                            }
                            measAnnot.ValueDispImage = p;
                        }
                    }
                }
                else if (imgAnnot != null)
                {
                    // An image annotation with no size in either system gets its size corner from
                    // its current width and height.
                    if (imgAnnot.SizeImage == null && imgAnnot.SizeScreen == PointF.Empty)
                    {
                        float width = imgAnnot.WidthScreen;
                        float height = imgAnnot.HeightScreen;
                        // With a fixed aspect ratio, the box shrinks to the smaller of the two
                        // scale factors, so the picture fits inside it. For example, a 200x100 box
                        // and a 400x100 image give ratios of 0.5 and 1.0, and the box becomes
                        // 200x50.
                        if (imgAnnot.Image != null && imgAnnot.AspectRatioFixed)
                        {
                            float wRatio = width / imgAnnot.Image.Width;
                            float hRatio = height / imgAnnot.Image.Height;
                            float minRatio = Math.Min(wRatio, hRatio);
                            width = minRatio * imgAnnot.Image.Width;
                            height = minRatio * imgAnnot.Image.Height;
                            imgAnnot.WidthScreen = width;
                            imgAnnot.HeightScreen = height;
                        }
                        PointF sizePt = new PointF(imgAnnot.AnchorScreen.X + imgAnnot.WidthScreen / 2, imgAnnot.AnchorScreen.Y + imgAnnot.HeightScreen / 2);
                        imgAnnot.SizeScreen = sizePt;
                        imgAnnot.SizeImage = _targetControl.DisplayToImage(sizePt);
                    }
                    else if (imgAnnot.SizeImage != null && imgAnnot.SizeScreen == PointF.Empty)
                    {
                        PointF? sizePt = _targetControl.ImageToDisplay(imgAnnot.SizeImage.Value);
                        if (sizePt == null)
                        {
                            success = false;
                            goto done;
                        }
                        imgAnnot.SizeScreen = sizePt.Value;
                    }
                    else if (imgAnnot.SizeImage == null)
                    {
                        imgAnnot.SizeImage = _targetControl.DisplayToImage(imgAnnot.SizeScreen);
                    }
                }
                else
                {
                    // This is the generic size handling for every other annotation type. It
                    // follows the same three cases as the image branch, but without any
                    // aspect-ratio fitting.
                    if (annot.SizeImage == null && annot.SizeScreen == PointF.Empty)
                    {
                        PointF sizePt = new PointF(annot.AnchorScreen.X + annot.WidthScreen / 2, annot.AnchorScreen.Y + annot.HeightScreen / 2);
                        annot.SizeScreen = sizePt;
                        annot.SizeImage = _targetControl.DisplayToImage(sizePt);
                    }
                    else if (annot.SizeImage != null && annot.SizeScreen == PointF.Empty)
                    {
                        PointF? sizePt = _targetControl.ImageToDisplay(annot.SizeImage.Value);
                        if (sizePt == null)
                        {
                            success = false;
                            goto done;
                        }
                        annot.SizeScreen = sizePt.Value;
                    }
                    else if (annot.SizeImage == null)
                    {
                        annot.SizeImage = _targetControl.DisplayToImage(annot.SizeScreen);
                    }
                }
                // The zoom target location follows the same rules as the anchor: default it when
                // both are unset, otherwise take it from the image side when present, and from the
                // screen side if not.
                if (zoomAnnot != null)
                {
                    if (zoomAnnot.TargetLocationScreen.IsEmpty && zoomAnnot.TargetLocationImage == null)
                    {
                        zoomAnnot.InitTargetRectangle();
                        zoomAnnot.TargetLocationImage = _targetControl.DisplayToImage(zoomAnnot.TargetLocationScreen);
                    }
                    else if (zoomAnnot.TargetLocationImage != null)
                    {
                        PointF? targetPt = _targetControl.ImageToDisplay(zoomAnnot.TargetLocationImage.Value);
                        if (targetPt == null)
                        {
                            success = false;
                            goto done;
                        }
                        zoomAnnot.TargetLocationScreen = targetPt.Value;
                    }
                    else if (!zoomAnnot.TargetLocationScreen.IsEmpty)
                    {
                        zoomAnnot.TargetLocationImage = _targetControl.DisplayToImage(zoomAnnot.TargetLocationScreen);
                    }
                }
            // Reached on success and on every failure. The lock flags are restored here, even if
            // some fields above were already changed before a conversion failed.
            done:
                annot.LockAnchor = anchorLck;
                annot.LockPoints = ptsLck;
            }
            return success;
        }

        /// <summary>
        /// Clears the screen coordinates of annotations, ROIs and the region segment lists, so that
        /// a following PositionAnnotations rebuilds them from image coordinates. The distance
        /// marker list is not visited here.
        /// </summary>
        public void ResetAllAnnotationScreenCoords()
        {
            if (_listAnnotations != null)
            {
                foreach (Annotation a in _listAnnotations)
                {
                    ResetAnnotationScreenCoords(a);
                }
            }
            if (_listROIs != null)
            {
                foreach (Roi a in _listROIs)
                {
                    ResetAnnotationScreenCoords(a);
                }
            }
            if (_listAmpRegSegs != null)
            {
                foreach (Annotation a in _listAmpRegSegs)
                {
                    ResetAnnotationScreenCoords(a);
                }
            }
            if (_listMapRegSegs != null)
            {
                foreach (Annotation a in _listMapRegSegs)
                {
                    ResetAnnotationScreenCoords(a);
                }
            }
            if (_listMapRegSegs_Uncal != null)
            {
                foreach (Annotation a in _listMapRegSegs_Uncal)
                {
                    ResetAnnotationScreenCoords(a);
                }
            }
        }

        /// <summary>
        ///  Call this when the annotation is being changed because of resizing, rotation, or zooming.
        /// </summary>
        /// <param name="annot"></param>
        public virtual void ResetAnnotationScreenCoords(Annotation annot)
        {
            // Annotations being created are skipped, just as PositionAnnotation skips them, so
            // their in-progress screen points survive.
            if (annot.Creating)
            {
                return;
            }

            lock (annot)
            {
                // Setting both screen points to Empty while the image anchor stays set makes
                // PositionAnnotation take its image-to-screen branch. Screen point arrays are set
                // to null for the same reason, so they are rebuilt from PointsImage.
                annot.AnchorScreen = PointF.Empty;
                annot.SizeScreen = PointF.Empty;
                PolygonAnnotation polyAnnot = annot as PolygonAnnotation;
                if (polyAnnot != null)
                {
                    polyAnnot.PointsScreen = null;
                }
                PolylineAnnotation linesAnnot = annot as PolylineAnnotation;
                if (linesAnnot != null)
                {
                    linesAnnot.PointsScreen = null;
                }
                MeasurementAnnotation measAnnot = annot as MeasurementAnnotation;
                if (measAnnot != null)
                {
                    measAnnot.PointsScreen = null;
                }
            }
        }

        /// <summary>
        /// To be called when an object is being moved
        /// </summary>
        /// <param name="an"></param>
        /// <returns></returns>
        public bool CompleteScreenAdjustment(Annotation an)
        {
            // Converts the screen geometry of a moved annotation back into image coordinates. The
            // screen values are taken as the source, which is the reverse of PositionAnnotation.
            bool success = true;
            // Update the image coordinates
            an.AnchorImage = _targetControl.DisplayToImage(an.AnchorScreen);
            // The size corner is rebuilt from the anchor, which acts as the centre, plus half the
            // width and height. For example, anchor (100,50) with width 60 and height 40 gives
            // (130,70).
            PointF sz = new PointF(an.AnchorScreen.X + an.WidthScreen / 2, an.AnchorScreen.Y + an.HeightScreen / 2);
            an.SizeScreen = sz;
            an.SizeImage = _targetControl.DisplayToImage(sz);

            PolygonAnnotation polyAnnot = an as PolygonAnnotation;
            PolylineAnnotation linesAnnot = an as PolylineAnnotation;
            MeasurementAnnotation measAnnot = an as MeasurementAnnotation;

            if (polyAnnot != null)
            {
                // The image array is reallocated only when it is missing or its length differs
                // from NumPoints. Otherwise it is overwritten in place.
                if (polyAnnot.PointsImage == null || polyAnnot.PointsImage.Length != polyAnnot.NumPoints)
                {
                    polyAnnot.PointsImage = new PointF[polyAnnot.NumPoints];
                }
                for (int i = 0; i < polyAnnot.NumPoints; i++)
                {
                    // On a failed conversion the loop stops, so image points after that index keep
                    // their old values, and the method returns false.
                    PointF? pt = _targetControl.DisplayToImage(polyAnnot.PointsScreen[i]);
                    if (pt == null)
                    {
                        success = false;
                        break;
                    }
                    polyAnnot.PointsImage[i] = pt.Value;
                }
            }
            else if (linesAnnot != null)
            {
                if (linesAnnot.PointsImage == null || linesAnnot.PointsImage.Length != linesAnnot.NumPoints)
                {
                    linesAnnot.PointsImage = new PointF[linesAnnot.NumPoints];
                }
                for (int i = 0; i < linesAnnot.NumPoints; i++)
                {
                    // Polyline and measurement screen points are rounded to whole pixels before
                    // conversion, while polygon points are converted unrounded.
                    PointF? pt = _targetControl.DisplayToImage((PointF)Point.Round(linesAnnot.PointsScreen[i]));
                    if (pt == null)
                    {
                        success = false;
                        break;
                    }
                    linesAnnot.PointsImage[i] = pt.Value;
                }
            }
            else if (measAnnot != null)
            {
                if (measAnnot.PointsImage == null || measAnnot.PointsImage.Length != measAnnot.NumPoints)
                {
                    measAnnot.PointsImage = new PointF[measAnnot.NumPoints];
                }
                for (int i = 0; i < measAnnot.NumPoints; i++)
                {
                    PointF? pt = _targetControl.DisplayToImage((PointF)Point.Round(measAnnot.PointsScreen[i]));
                    if (pt == null)
                    {
                        success = false;
                        break;
                    }
                    measAnnot.PointsImage[i] = pt.Value;
                }
                // The measured value is recalculated only when every point converted, so it is
                // never computed from a mix of new and old points.
                if (success)
                {
                    measAnnot.CalculateValue();
                }
            }

            return success;
        }

        #endregion

        /// <summary>
        /// FrameIndexUpdate is raised only when the index actually changes. Setting the same value
        /// again does nothing.
        /// </summary>
        public uint CurrentFrameIndex
        {
            get 
            { 
                return _frameIdx; 
            }
            set
            {
                if (_frameIdx != value)
                {
                    _frameIdx = value;
                    if (FrameIndexUpdate != null)
                    {
                        FrameIndexUpdate(this, _frameIdx);
                    }
                }
            }
        }

        #region Annotations

        /// <summary>
        /// Serializes the annotations into a string by giving AnnotationsToXml an XmlTextWriter
        /// over a StringBuilder. The builder is read only after the writers are disposed, so
        /// everything they wrote is in the result.
        /// </summary>
        public string GetAnnotationsXml()
        {
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            using (XmlTextWriter tw = new XmlTextWriter(sw))
            {
                AnnotationsToXml(tw);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Replaces the annotations with those parsed from the blob, after first deactivating any
        /// active annotation. A null or empty blob clears the list. The dirty flag is reset because
        /// the contents now match the stored data, and AnnotationsChanged is raised in both cases.
        /// </summary>
        public void SetAnnotationsXml(string blob, bool rename = false)
        {
            ActivateAnnotation((Annotation)null);
            if (blob != null && blob.Length > 0)
            {
                using (StringReader sr = new StringReader(blob))
                using (XmlTextReader tr = new XmlTextReader(sr))
                {
                    AnnotationsFromXml(tr, rename);
                }
            }
            else
            {
                _listAnnotations.Clear();
            }
            _dirty = false;
            if (AnnotationsChanged != null)
            {
                AnnotationsChanged(this);
            }
        }

        /// <summary>
        /// Returns a copy of the given XML with plot annotations removed, without disturbing the
        /// live state. The live list and dirty flag are set aside, the blob is parsed into a
        /// temporary list, PlotAnnotation entries are stripped, the result is written, and then
        /// both values are restored.
        /// </summary>
        public string RemovePlotsFromAnnotationsXml(string blob)
        {
            ActivateAnnotation((Annotation)null);
           
            List<Annotation> presevedAnnotations = _listAnnotations;
            bool previousDirtyState = _dirty;

            _listAnnotations = new List<Annotation>();
            if (blob != null && blob.Length > 0)
            {
                using (StringReader sr = new StringReader(blob))
                using (XmlTextReader tr = new XmlTextReader(sr))
                {
                    AnnotationsFromXml(tr, false);
                }
            }
            for (int i = 0; i < _listAnnotations.Count; i++)
            {
                // After a removal, i is decremented, so the element that shifted into slot i is
                // checked too. This way consecutive plot annotations are all removed.
                if (_listAnnotations[i] is PlotAnnotation)
                {
                    Annotation a = _listAnnotations[i];
                    _listAnnotations.Remove(a);
                    i--;
                }
            }

            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            using (XmlTextWriter tw = new XmlTextWriter(sw))
            {
                AnnotationsToXml(tw);
            }

            _listAnnotations = presevedAnnotations;
            _dirty = previousDirtyState;

            return sb.ToString();
        }

        #endregion

        #region Rois
        /// <summary>
        /// Writes the ROIs to an XML string in the same way GetAnnotationsXml writes annotations.
        /// </summary>
        public string GetROIsXml()
        {
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            using (XmlTextWriter tw = new XmlTextWriter(sw))
            {
                ROIsToXml(tw);
            }
            return sb.ToString();
        }

        public bool InLiveRoiGet
        {
            get { return _inLiveRoiGet; }
        }

        /// <summary>
        /// Produces XML only when exactly one ROI exists, and returns null otherwise. InLiveRoiGet
        /// is true only while ROIsToXml runs here, so the serialization code can tell a live-ROI
        /// request from a normal save.
        /// </summary>
        public string GetLiveRoiXml()
        {
            if (_listROIs.Count != 1)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            using (XmlTextWriter tw = new XmlTextWriter(sw))
            {
                _inLiveRoiGet = true;
                ROIsToXml(tw);
                _inLiveRoiGet = false;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Loads ROIs from the blob and passes rpm and the rename flag on to ROIsFromXml. An empty
        /// blob clears the ROI list and, by passing null, removes every plot annotation. After
        /// either path the dirty flag is cleared, motion vector scaling is forced to rescale, and
        /// listeners are told about the change and the new ROI count.
        /// </summary>
        public void SetROIsXml(string blob, double rpm, bool rename = false)
        {
            ActivateAnnotation((Annotation)null);
            if (blob != null && blob.Length > 0)
            {
                using (StringReader sr = new StringReader(blob))
                using (XmlTextReader tr = new XmlTextReader(sr))
                {
                    ROIsFromXml(tr, rpm, rename);
                }
            }
            else
            {
                _listROIs.Clear();
                RemoveROIPlots(null, false);
            }
            _dirty = false;
            if (_motVecScaling != null)
            {
                _motVecScaling.ForceRescale();
            }
            if (AnnotationsChanged != null)
            {
                AnnotationsChanged(this);
            }
            NotifyRoiCountChange();
        }

        /// <summary>
        /// The short overloads default canUndo to true and isPaste to false.
        /// </summary>
        public virtual bool AddROI(Roi roi)
        {
            return AddROI(roi, true, false);
        }

        public virtual bool AddROI(Roi roi, bool canUndo)
        {
            return AddROI(roi, canUndo, false);
        }

        public int MaximumROIs
        {
            get { return MAX_MA_ROIS; }
        }

        public int CurrentROICount
        {
            get
            {
                return _listROIs.Count;
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, adding is always allowed unless the app id is
        /// Motion Amplification or Modal Amplified. Under those two apps it is allowed only while
        /// the count is below MAX_MA_ROIS.
        /// </summary>
        public bool AddROIAllowed
        {
            get
            {
                return (!EM.appID_MotionAmplification.Equals(AppId, StringComparison.OrdinalIgnoreCase) && !EM.appID_Modal_Amplified.Equals(AppId, StringComparison.OrdinalIgnoreCase) || _listROIs.Count < MAX_MA_ROIS);
            }
        }

        public bool DuplicateAllROIsAllowed
        {
            get
            {
                // Duplicating all ROIs doubles the count, so under the two amplification app ids
                // it needs twice the current count to fit within the maximum. For example, with a
                // limit of 8, four ROIs may be duplicated but five may not.
                return (!EM.appID_MotionAmplification.Equals(AppId, StringComparison.OrdinalIgnoreCase) && !EM.appID_Modal_Amplified.Equals(AppId, StringComparison.OrdinalIgnoreCase) || 2 * _listROIs.Count <= MAX_MA_ROIS);
            }
        }

        public virtual bool AddROI(Roi roi, bool canUndo, bool isPaste)
        {
            // The hard limit is enforced only for the Motion Amplification app id. In that case
            // the user sees a warning and the ROI is not added.
            if (EM.appID_MotionAmplification.Equals(AppId, StringComparison.OrdinalIgnoreCase))
            {
                if (_listROIs.Count >= MAX_MA_ROIS)
                {
                    MessageBox.Show("The maximum number of ROIs has been reached", "Add of ROI failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            // The ROI, and the secondary ROI of a stereo pair that has no owner, are bound to this
            // container before naming and positioning.
            roi.Container = this;
            if (roi is StereoRoi && ((StereoRoi)roi).SecondaryRoi != null && ((StereoRoi)roi).SecondaryRoi.Container == null)
            {
                ((StereoRoi)roi).SecondaryRoi.Container = this;
            }
            UniqueAnnotationName(roi);
            if (ShowRoiNames)
            {
                // When ROI names are shown, the display name is replaced with the next one in
                // sequence, which NextRoiDisplayName derives from the current name.
                roi.DisplayName = NextRoiDisplayName(roi.DisplayName);
            }  
            // The ROI is added to the list before it is positioned, so it is already part of the
            // collection when its screen coordinates are computed.
            _listROIs.Add(roi);
            PositionAnnotation(roi);
            _dirty = true;
            if (_motVecScaling != null)
            {
                _motVecScaling.ForceRescale();
            }
            if (AnnotationsChanged != null)
            {
                AnnotationsChanged(this);
            }
            NotifyRoiCountChange();
            return true;
        }

        /// <summary>
        /// Add a roi to the hierarchy list. Used by Video Compare.
        /// </summary>
        /// <param name="roi"></param>
        public void AddHierarchyRoi(Roi roi)
        {
            // The Contains check keeps the hierarchy list free of duplicates. Hierarchy ROIs are
            // also searched by LocateRoi, so motion vector scaling is rescaled after every change.
            if (!_listHierarchyROIs.Contains(roi))
                _listHierarchyROIs.Add(roi);
            if (_motVecScaling != null)
            {
                _motVecScaling.ForceRescale();
            }
        }

        /// <summary>
        /// Remove a roi from the hierarchy list.
        /// </summary>
        /// <param name="roi"></param>
        public void RemoveHierarchyRoi(Roi roi)
        {
            if (_listHierarchyROIs.Contains(roi))
                _listHierarchyROIs.Remove(roi);
            if (_motVecScaling != null)
            {
                _motVecScaling.ForceRescale();
            }
        }

        /// <summary>
        /// Clear the roi hierarchy list.
        /// </summary>
        public void ClearHierarchyROIs()
        {
            _listHierarchyROIs.Clear();
            if (_motVecScaling != null)
            {
                _motVecScaling.ForceRescale();
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy. Changes made through it bypass the events and
        /// the dirty flag that the container's own methods set.
        /// </summary>
        public List<Roi> GetROIs()
        {
            return _listROIs;
        }
        /// <summary>
        /// Look in the container for a roi that matches the given name
        /// </summary>
        /// <param name="name">The name of the ROI to look for</param>
        /// <returns>Returns the roi if found, null otherwise</returns>
        public Roi LocateRoi(string name)
        {
            // The first ROI whose Name matches exactly is returned, and the main list is searched
            // before the hierarchy list. A name present in both therefore resolves to the main
            // list entry.
            foreach (Roi roi in _listROIs)
            {
                if (roi.Name == name)
                    return roi;
            }
            //look in the hierarchy ROIs
            foreach (Roi roi in _listHierarchyROIs)
            {
                if (roi.Name == name)
                    return roi;
            }
            return null;
        }

        /// <summary>
        /// Builds a new list with the general annotations first and the ROIs after them. The region
        /// segment and distance marker lists are not included.
        /// </summary>
        public List<Annotation> GetAnnotationsAndROIs()
        {
            List<Annotation> list = new List<Annotation>();
            foreach (Annotation an in _listAnnotations)
            {
                list.Add(an);
            }
            foreach (Roi roi in _listROIs)
            {
                list.Add(roi);
            }
            return list;
        }

        public bool AddROIs(List<Roi> roiList, bool canUndo, bool isPaste)
        {
            if (EM.appID_MotionAmplification.Equals(AppId, StringComparison.OrdinalIgnoreCase))
            {
                // The whole batch is checked against the limit before anything is added, so either
                // all ROIs are added or none are.
                if (_listROIs.Count + roiList.Count > MAX_MA_ROIS)
                {
                    MessageBox.Show("The maximum number of ROIs would be exceeded", "Add of ROIs failed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            foreach (Roi roi in roiList)
            {
                // The list gets the object returned by Replicate, not the ROI passed in. Each
                // replica is given this container and a unique name before it is added and
                // positioned. Display names are not renumbered here, unlike in AddROI.
                Roi newRoi = (Roi)roi.Replicate();
                newRoi.Container = this;
                UniqueAnnotationName(newRoi);
                _listROIs.Add(newRoi);
                PositionAnnotation(newRoi);
            }
            if (_motVecScaling != null)
            {
                _motVecScaling.ForceRescale();
            }
            if (AnnotationsChanged != null)
            {
                AnnotationsChanged(this);
            }
            NotifyRoiCountChange();
            return true;
        }
        /// <summary>
        /// Clear all rois which are not the active ROI.
        /// </summary>
        public void ClearNonActiveROIs()
        {
            // Nothing is removed when no ROI is active.
            Roi activeROI = GetActiveROI();
            if (activeROI == null)
            {
                return;
            }
            _dirty = true;
            // this is to make sure that all the Plot Set Annotations are removed
            List<Roi> RoiToBeRemoved = new List<Roi>();

            // remove all ROI's but the currently Active ROI
            for (int i = 0; i < _listROIs.Count; i++)
            {
                // ROIs are matched to the active one by Name, so every other ROI sharing the
                // active ROI's name is kept as well.
                if (_listROIs[i].Name != activeROI.Name )
                {
                    RoiToBeRemoved.Add(_listROIs[i]);
                    // RemoveAt is followed by i--, so the element that shifted into slot i is
                    // checked on the next pass.
                    _listROIs.RemoveAt(i); i--;
                }
            }
            // Plots are removed only after the list has been pruned. This way RemoveROIPlots,
            // which walks _listROIs, clears overlays only from the ROIs that remain.
            foreach (Roi roiToRemove in RoiToBeRemoved)
            {
                RemoveROIPlots(roiToRemove, false);    
            }     
            
            if (_motVecScaling != null)
            {
                _motVecScaling.ForceRescale();
            }
            if (AnnotationsChanged != null)
            {
                AnnotationsChanged(this);
            }
            NotifyRoiCountChange();
        }

        /// <summary>
        /// Clear all the ROIs.
        /// </summary>
        public void ClearROIs() 
        {
            // The active ROI is read before clearing, so listeners can be told afterwards that
            // nothing is active.
            Roi roiActive = GetActiveROI();
            _dirty = true;
            // The loop header decrements and increments i each time, so i stays 0. The loop keeps
            // removing the first ROI, after its plots, until the list is empty.
            for (int i = 0; i < _listROIs.Count; i--, i++)
            {
                RemoveROIPlots(_listROIs[i], false);
               _listROIs.RemoveAt(i); 
            }
            // ActiveAnnotationChanged is raised with null only when an ROI was active before the
            // clear.
            if (roiActive != null && ActiveAnnotationChanged != null)
            {
                ActiveAnnotationChanged(this, null);
            }
            UpdateActiveAnnotationState();
            if (_motVecScaling != null)
            {
                _motVecScaling.ForceRescale();
            }
            if (AnnotationsChanged != null)
            {
                AnnotationsChanged(this);
            }
            NotifyRoiCountChange();
        }

        /// <summary>
        /// Keeps a single acquisition ROI fixed on the scene when the frame origin moves. The ROI
        /// is shifted by the old offset minus the new one. For example, when the left offset goes
        /// from 100 to 60, the anchor X moves from 10 to 50. Both image points must already be set.
        /// </summary>
        public void AdjustROILocation(ushort prevFrmLeft, ushort prevFrmTop, ushort frmLeft, ushort frmTop)
        {
            if (!_imageControl.AcqROIsEnabled)
                return;

            if (_listROIs == null || _listROIs.Count != 1)
                return;
            Roi roi = _listROIs[0];
            float dxLeft = prevFrmLeft - frmLeft;
            float dxTop = prevFrmTop - frmTop;
            // The width and height are absolute, so the size point is always rebuilt below and to
            // the right of the new anchor, whichever corner it held before.
            float width = Math.Abs(roi.AnchorImage.Value.X - roi.SizeImage.Value.X);
            float height = Math.Abs(roi.AnchorImage.Value.Y - roi.SizeImage.Value.Y);
            PointF pt = roi.AnchorImage.Value;
            pt.X += dxLeft;    
            pt.Y += dxTop;
            roi.AnchorImage = pt;
            pt.X += width;
            pt.Y += height;
            roi.SizeImage = pt;
            // Clearing the screen coordinates makes the next PositionAnnotation derive them from
            // the shifted image coordinates.
            roi.AnchorScreen = PointF.Empty;
            roi.SizeScreen = PointF.Empty;
            if (_motVecScaling != null)
            {
                _motVecScaling.ForceRescale();
            }
            if (AnnotationsChanged != null)
            {
                AnnotationsChanged(this);
            }
        }

        /// <summary>
        /// Makes the single ROI's screen coordinates rebuild from its unchanged image coordinates,
        /// with the same preconditions as the overload that shifts it.
        /// </summary>
        public void AdjustROILocation()
        {
            if (!_imageControl.AcqROIsEnabled)
                return;

            if (_listROIs == null || _listROIs.Count != 1)
                return;
            Roi roi = _listROIs[0];
            roi.AnchorScreen = PointF.Empty;
            roi.SizeScreen = PointF.Empty;
            if (_motVecScaling != null)
            {
                _motVecScaling.ForceRescale();
            }
            if (AnnotationsChanged != null)
            {
                AnnotationsChanged(this);
            }
        }

        /// <summary>
        /// Both outputs are null when there is no ROI at the given index.
        /// </summary>
        public void GetRoiImageCoords(out PointF? anchor, out PointF? size, int index = 0)
        {
            anchor = null;
            size = null;
            if (_listROIs != null && _listROIs.Count > index)
            {
                Roi roi = _listROIs[index];
                anchor = roi.AnchorImage;
                size = roi.SizeImage;
            }
        }

        public bool ROIsPresent 
        {
            get
            {
                return _listROIs != null && _listROIs.Count > 0;
            }
        }

        public Color NextRoiColor
        {
            get
            {
                // Colours are given out in turn by ROI count. For example, with three colours and
                // four ROIs, the next colour is at index 1.
                return _roiColors[_listROIs.Count % _roiColors.Count];
            }
        }

        public bool AllowRoiUnhide
        {
            get { return _allowRoiUnide; }
            set
            {
                _allowRoiUnide = value;
            }
        }

        /// <summary>
        /// True when any ROI that is not a placeholder is hidden. Placeholder ROIs are counted by
        /// VirtualSensorsHidden instead.
        /// </summary>
        public bool ROIsHidden
        {
            get
            {
                if (_listROIs == null || _listROIs.Count <= 0)
                {
                    return false;
                }
                foreach (Roi roi in _listROIs)
                {
                    if (roi.Hidden && roi.CalculationMode != enROICalculationMode.Placeholder)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool VirtualSensorsHidden
        {
            get
            {
                if (_listROIs == null || _listROIs.Count <= 0)
                {
                    return false;
                }
                foreach (Roi roi in _listROIs)
                {
                    // Virtual sensors are ROIs in Placeholder calculation mode, so this mirrors
                    // ROIsHidden for that mode only.
                    if (roi.Hidden && roi.CalculationMode == enROICalculationMode.Placeholder)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool TransientROIsPresent
        {
            get
            {
                if (_listROIs == null || _listROIs.Count <= 0)
                {
                    return false;
                }
                foreach (Roi roi in _listROIs)
                {
                    if (roi.CalculationMode == enROICalculationMode.Transient)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Are there any virtual sensors present?
        /// </summary>
        public bool VirtualSensorsPresent
        {
            get
            {
                if (_listROIs == null || _listROIs.Count <= 0)
                {
                    return false;
                }
                foreach (Roi roi in _listROIs)
                {
                    if (roi.CalculationMode == enROICalculationMode.Placeholder)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool LockedRoisPresent
        {
            get
            {
                if (_listROIs == null || _listROIs.Count <= 0)
                {
                    return false;
                }
                foreach (Roi roi in _listROIs)
                {
                    if (roi.Locked)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool MotionVectorsPossible
        {
            get
            {
                // Motion vectors need at least one ROI. A single ROI that is still being drawn
                // does not count.
                if (_listROIs == null || _listROIs.Count <= 0 || (_listROIs.Count == 1 && _listROIs[0].Creating))
                {
                    return false;
                }
                return true;
            }
        }

        public bool ShowMotionVectors
        {
            get
            {
                return _showMotionVectors;
            }
            set
            {
                // AnnotationsChanged is raised only on a real change, so the view redraws with or
                // without motion vectors.
                if (_showMotionVectors != value)
                {
                    _showMotionVectors = value;

                    // also need to redraw
                    if (AnnotationsChanged != null)
                    {
                        AnnotationsChanged(this);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the plot annotations tied to ROI r, matched by RoiName, or every plot annotation
        /// when r is null. The matches are collected first, because RemoveAnnotation changes
        /// _listAnnotations during the pass.
        /// </summary>
        protected void RemoveROIPlots(Roi r, bool deactivate)
        {
            List<PlotAnnotation> plotsToRemove = new List<PlotAnnotation>();
            foreach (Annotation an in _listAnnotations)
            {
                PlotAnnotation pa = an as PlotAnnotation;
                if (pa != null)
                {
                    if (r == null || pa.RoiName == r.Name)
                    {
                        plotsToRemove.Add(pa);
                    }
                }
            }
            foreach (Annotation an in plotsToRemove)
            {
                RemoveAnnotation(an, deactivate);
            }

            // Each other ROI with plot details drops the overlays that belong to r. This loop
            // reads r.Name, so the null case is only reached from SetROIsXml, after _listROIs has
            // been cleared and this loop has nothing to visit.
            foreach (Roi roi in _listROIs)
            {
                // remove stack bar plot from each roi that is not the updated roi
                if (r.Name != roi.Name && roi.PlotDetails != null)
                {
                    roi.PlotDetails.RemoveOverlaysForRoi(r);
                }
            }

        }

        /// <summary>
        /// The ROI is taken off the list before its plots are removed, so the overlay pass skips
        /// it. ActiveAnnotationChanged is raised with null only when deactivate is true and this
        /// ROI was active. RoiRemoved is raised after the general AnnotationsChanged.
        /// </summary>
        public void RemoveROI(Roi r, bool deactivate)
        {
            _listROIs.Remove(r);
            RemoveROIPlots(r, deactivate);
            if (RoiCalcStateChanged != null)
            {
                RoiCalcStateChanged(this, r);
            }
            _dirty = true;
            if (deactivate && r.Active && ActiveAnnotationChanged != null)
            {
                ActiveAnnotationChanged(this, null);
            }
            UpdateActiveAnnotationState();
            if (_motVecScaling != null)
            {
                _motVecScaling.ForceRescale();
            }
            if (AnnotationsChanged != null)
            {
                AnnotationsChanged(this);
            }
            if (RoiRemoved != null)
            {
                RoiRemoved(this, r);
            }
            NotifyRoiCountChange();
        }

        /// <summary>
        /// Returns the first ROI whose Active flag is set, or null when none is active.
        /// </summary>
        public Roi GetActiveROI()
        {
            foreach (Roi r in _listROIs)
            {
                if (r.Active)
                {
                    return r;
                }
            }
            return null;
        }

        #endregion
    }
}
