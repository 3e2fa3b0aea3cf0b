using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Xml.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using QUAVIREX.Common;
using Emgu.CV;
using Emgu.CV.Structure;
using ImageAccess;

namespace QUAVIREX.Shared.Controls {
    /// <summary>
    /// Manages annotations displayed on a control
    /// </summary>
    public partial class AnnotationContainer {
        /// <summary>
        /// Delegate for image or fix aspect changed event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="ia">Image annotation</param>
        public delegate void ImageOrFixAspectChangedHandler(object sender, ImageAnnotation ia);

        /// <summary>
        /// Delegate for annotation changed event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        public delegate void AnnotationsChangedHandler(object sender);

        /// <summary>
        /// Delegate for annotation edit changed event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="editActive">True if edit mode</param>
        public delegate void AnnotationsEditChangedHandler(object sender, bool editActive);

        /// <summary>
        /// Delegate for annotation pasted event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        public delegate void AnnotationPastedHandler(object sender);

        /// <summary>
        /// Delegate for active annotation changed event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="annot">Active annotation</param>
        public delegate void ActiveAnnotationChangedHandler(object sender, Annotation annot);

        /// <summary>
        /// Delegate for Distance marker changed event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        public delegate void DistMarkersChangedHandler(object sender);
        public delegate void MotionVectorPrefsChangedHandler(object sender);
        public delegate void DistanceUnitsChangedHandler(object sender);
        public delegate void DefaultDistanceChangedHandler(object sender);

        /// <summary>
        /// Delegate for distance marker edit changed event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="editActive">True if edit mode</param>
        public delegate void DistMarkersEditChangedHandler(object sender, bool editActive);

        /// <summary>
        /// Delegate for distance annotation added event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="dm">Distance annotation</param>
        public delegate void DistMarkerAddedHandler(object sender, Annotation dm);

        /// <summary>
        /// Delegate for distance annotation active event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="rs">Distance annotation</param>
        public delegate void ActiveDistMarkerChangedHandler(object sender, Annotation rs);

        /// <summary>
        /// Delegate for region changed event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="regType">Type of region segment</param>
        public delegate void RegionChangedHandler(object sender, enRegionSetType regType);

        /// <summary>
        /// Delegate for region edit changed event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="editActive">True if edit mode</param>
        /// <param name="regType">Type of region segment</param>
        public delegate void RegionEditChangedHandler(object sender, bool editActive, enRegionSetType regType);

        /// <summary>
        /// Delegate for region active segment changed event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="regType">Type of region segment</param>
        /// <param name="rs">Region segment</param>
        public delegate void RegionActiveSegmentChangedHandler(object sender, enRegionSetType regType, Annotation rs);

        public delegate void RoiChangedHandler(object sender, Roi roi);
        public delegate void RoiAddAllowedChangedHandler(object sender, bool canAddRoi, bool canDuplicateAllRois);
        public delegate void RoiArrayAddedHandler(object sender);
        public delegate void RoiDataRescaledHandler(object sender);
        public delegate void RoiRefreshHandler(object sender);
        /// <summary>
        /// These are the possible results when an ROI display name is checked.
        /// </summary>
        public enum enRoiDispNameState { Valid, Invalid, Duplicate };

        /// <summary>
        /// The three images are grayscale 8-bit Emgu CV images. stOffset may be null.
        /// </summary>
        public delegate void StereoImageUpdateHandler(object sender, Image<Gray, Byte> imageL, Image<Gray, Byte> imageR, Image<Gray, Byte> imageThR,
                                                      float zoomFact, float? stOffset);
        /// <summary>
        /// The index is unsigned, so it can never be negative.
        /// </summary>
        public delegate void FrameIndexUpdateHandler(object sender, uint idx);           // Primarily for external viewer updates

        /// <summary>
        /// Rotates all of the annotations in the container to match a rotated image
        /// </summary>
        /// <param name="rotateMode">Degrees of rotation</param>
        /// <returns>Xml string containing the annotations</returns>
        public string RotateAnnotations(RotateFlipType rotateMode) {
            // Only the four pure rotations are accepted. Any mode that includes a flip throws
            // before anything is changed.
            if((rotateMode != RotateFlipType.RotateNoneFlipNone)
              && (rotateMode != RotateFlipType.Rotate90FlipNone)
              && (rotateMode != RotateFlipType.Rotate180FlipNone)
              && (rotateMode != RotateFlipType.Rotate270FlipNone))
                throw new ArgumentException("Unexpected rotate mode specified");

            // Rotate the annotations
            List<Annotation> listNew = new List<Annotation>();
            // Later steps read AnchorImage.Value and SizeImage.Value. An annotation without image
            // coordinates is positioned first so those reads have values.
            foreach(Annotation annot in _listAnnotations) {
                // Make sure the annotation has image coordinates before rotating
                if (!annot.AnchorImage.HasValue || !annot.SizeImage.HasValue)
                    PositionAnnotation(annot);

                // Create similar annotation
                LineAnnotation         la  = annot as LineAnnotation;
                ZoomAnnotation         za  = annot as ZoomAnnotation;
                RectangleAnnotation    ra  = annot as RectangleAnnotation;
                EllipseAnnotation      ea  = annot as EllipseAnnotation;
                PolygonAnnotation      pgo = annot as PolygonAnnotation;
                PolylineAnnotation     pla = annot as PolylineAnnotation;
                TextAnnotation         ta  = annot as TextAnnotation;
                DateTimeAnnotation     dta = annot as DateTimeAnnotation;
                ImageAnnotation        ia  = annot as ImageAnnotation;
                PlotAnnotation         pa  = annot as PlotAnnotation;
                MeasDistAnnotation     mda = annot as MeasDistAnnotation;
                MeasAngleAnnotation    maa = annot as MeasAngleAnnotation;
                ScaledGridAnnotation   sga = annot as ScaledGridAnnotation;
                ShapeAnnotation        sha = annot as ShapeAnnotation;
                Annotation newAnnotation;

                // Each annotation is copied into a new object of the same type, and the copies are
                // rotated and serialized. An annotation of any other type throws and aborts the
                // whole rotation.
                if(la != null) newAnnotation = new LineAnnotation(la);
                else if(za != null) newAnnotation = new ZoomAnnotation(za);
                else if(sga != null) newAnnotation = new ScaledGridAnnotation(sga);
                else if(ra != null) newAnnotation = new RectangleAnnotation(ra);
                else if(ea != null) newAnnotation = new EllipseAnnotation(ea);
                else if(pgo != null) newAnnotation = new PolygonAnnotation(pgo);
                else if(pla != null) newAnnotation = new PolylineAnnotation(pla);
                else if(dta != null) newAnnotation = new DateTimeAnnotation(dta);
                else if(ta != null) newAnnotation = new TextAnnotation(ta);
                else if(ia != null) newAnnotation = new ImageAnnotation(ia);
                else if(pa != null) newAnnotation = new PlotAnnotation(pa);
                else if(mda != null) newAnnotation = new MeasDistAnnotation(mda);
                else if(maa != null) newAnnotation = new MeasAngleAnnotation(maa);
                else throw new Exception("AnnotationContainer.RotateAnnotations - unexpected annotation type");

                // Point-based annotations are rotated point by point in their image points array.
                // Their anchor and size are not set here.
                if((pgo != null) || (pla != null) || (mda != null) || (maa != null)) {
                    PointF[] arrRect, arrNewRect;
                    if(pgo != null) {
                        arrRect = pgo.PointsImage;
                        arrNewRect = (newAnnotation as PolygonAnnotation).PointsImage;
                    }
                    else if(pla != null) {
                        arrRect = pla.PointsImage;
                        arrNewRect = (newAnnotation as PolylineAnnotation).PointsImage;
                    }
                    else if(mda != null) {
                        arrRect = mda.PointsImage;
                        arrNewRect = (newAnnotation as MeasDistAnnotation).PointsImage;
                    }
                    else {
                        arrRect = maa.PointsImage;
                        arrNewRect = (newAnnotation as MeasAngleAnnotation).PointsImage;
                    }

                    // The copy's points array is written index by index, so it is expected to have
                    // at least as many entries as the source array.
                    for(int i = 0; i < arrRect.Length; ++i)
                        arrNewRect[i] = Helpers.RotatedPoint(arrRect[i], rotateMode, _targetControl.ImageSize);
                }
                else if(pa != null || ia != null) {
                    // Explicitly set PlotAnnotation and ImageAnnotation since the default rotation assumes a unit save.
                    PointF anchorImage = annot.AnchorImage.Value;
                    PointF sizeImage = annot.SizeImage.Value;
                    float width = Math.Abs(anchorImage.X - sizeImage.X);
                    float height = Math.Abs(anchorImage.Y - sizeImage.Y);

                    newAnnotation.AnchorImage = Helpers.RotatedPoint(newAnnotation.AnchorImage.Value, rotateMode, (SizeF)_targetControl.ImageSize);
                    newAnnotation.SizeImage = new PointF(newAnnotation.AnchorImage.Value.X + width, newAnnotation.AnchorImage.Value.Y + height);
                }
                else if(sga != null) {
                    // Set these explicitly since the default behavior is to compute SizeImage based on AnchorImage and a unit assumption
                    newAnnotation.AnchorImage = Helpers.RotatedPoint(newAnnotation.AnchorImage.Value, rotateMode, _targetControl.ImageSize);
                    newAnnotation.SizeImage = Helpers.RotatedPoint(newAnnotation.SizeImage.Value, rotateMode, _targetControl.ImageSize);

                    // Rotate the row/col count too
                    if(rotateMode == RotateFlipType.Rotate90FlipNone || rotateMode == RotateFlipType.Rotate270FlipNone) {
                        ScaledGridAnnotation newGridAnnotation = newAnnotation as ScaledGridAnnotation;
                        int tmp = newGridAnnotation.Rows;
                        newGridAnnotation.Rows = newGridAnnotation.Cols;
                        newGridAnnotation.Cols = tmp;
                    }
                }
                else {
                    newAnnotation.AnchorImage = Helpers.RotatedPoint(newAnnotation.AnchorImage.Value, rotateMode, (SizeF)_targetControl.ImageSize);
                    newAnnotation.SizeImage = Helpers.RotatedPoint(newAnnotation.SizeImage.Value, rotateMode, (SizeF)_targetControl.ImageSize);
                }

                // A zoom annotation also carries a target location that must follow the image, in
                // addition to its anchor and size.
                if(za != null) {
                    ZoomAnnotation newZoomAnnot = (ZoomAnnotation) newAnnotation;
                    newZoomAnnot.TargetLocationImage = Helpers.RotatedPoint(newZoomAnnot.TargetLocationImage.Value, rotateMode, (SizeF)_targetControl.ImageSize);
                }

                // Text and date-time annotations keep their own angle, so a quarter turn is offset
                // against the image turn. For example, an angle of 30 becomes -60 after
                // Rotate90FlipNone and 120 after Rotate270FlipNone; Rotate180FlipNone leaves it
                // unchanged.
                if(ta != null || dta != null) {
                    double angle = sha.Angle;
                    if(rotateMode == RotateFlipType.Rotate90FlipNone) angle = angle - 90;
                    else if(rotateMode == RotateFlipType.Rotate270FlipNone) angle = angle + 90;
                    (newAnnotation as ShapeAnnotation).Angle = angle;
                }

                // Save the annotation
                listNew.Add(newAnnotation);
            }

            // Wrap the annotations in xml
            StringBuilder strBlder = new StringBuilder();
            // The XML text writer is disposed before the string builder is read, so all pending
            // output has been flushed into the builder.
            using(StringWriter strWriter = new StringWriter(strBlder)) {
                using(XmlTextWriter xmlWriter = new XmlTextWriter(strWriter)) {
                    AnnotationsToXml(xmlWriter, listNew);
                }
            }

            // Return the xml string
            return strBlder.ToString();
        }

        /// <summary>
        /// Crops all annotations in the container to within the given rectangle (also adjusts offsets)
        /// </summary>
        /// <param name="cropRect">Rectangle for cropping</param>
        /// <returns>Xml string containing the cropped annotations</returns>
        public string CropAnnotations(RectangleF cropRect, List<string> removedROIs) {
            // Get all contained annotations
            List<Annotation> listNew = new List<Annotation>();
            foreach(Annotation annot in _listAnnotations) {
                // Make sure the annotation has image coordinates before cropping
                if (!annot.AnchorImage.HasValue || !annot.SizeImage.HasValue)
                    PositionAnnotation(annot);

                // Add annotation if it is within the crop rectangle
                if(cropRect.Contains(annot.ImageRectangle)) {
                    PlotAnnotation     pa  = annot as PlotAnnotation;
                    // A plot annotation whose ROI name is in removedROIs is dropped even when it
                    // lies inside the crop rectangle. Other annotation types ignore that list.
                    if ((pa == null) || (!removedROIs.Contains(pa.RoiName))) {
                        LineAnnotation     la  = annot as LineAnnotation;
                        RectangleAnnotation ra = annot as RectangleAnnotation;
                        EllipseAnnotation   ea = annot as EllipseAnnotation;
                        PolygonAnnotation  pgo = annot as PolygonAnnotation;
                        PolylineAnnotation pla = annot as PolylineAnnotation;
                        TextAnnotation     ta  = annot as TextAnnotation;
                        DateTimeAnnotation dta = annot as DateTimeAnnotation;
                        ImageAnnotation    ia  = annot as ImageAnnotation;
                        MeasDistAnnotation mda = annot as MeasDistAnnotation;
                        MeasAngleAnnotation maa = annot as MeasAngleAnnotation;
                        ScaledGridAnnotation sga = annot as ScaledGridAnnotation;

                        Annotation newAnnotation;
                        // DateTimeAnnotation is tested before TextAnnotation, and
                        // ScaledGridAnnotation before RectangleAnnotation, so derived matches keep
                        // their own type. ZoomAnnotation and ShapeAnnotation are not listed, so
                        // anything that reaches the final branch throws.
                        if (la != null) newAnnotation = new LineAnnotation(la);
                        else if (sga != null) newAnnotation = new ScaledGridAnnotation(sga);
                        else if (ra != null) newAnnotation = new RectangleAnnotation(ra);
                        else if (ea != null) newAnnotation = new EllipseAnnotation(ea);
                        else if (pgo != null) newAnnotation = new PolygonAnnotation(pgo);
                        else if (pla != null) newAnnotation = new PolylineAnnotation(pla);
                        else if (dta != null) newAnnotation = new DateTimeAnnotation(dta);
                        else if (ta != null) newAnnotation = new TextAnnotation(ta);
                        else if (ia != null) newAnnotation = new ImageAnnotation(ia);
                        else if (pa != null) newAnnotation = new PlotAnnotation(pa);
                        else if (mda != null) newAnnotation = new MeasDistAnnotation(mda);
                        else if (maa != null) newAnnotation = new MeasAngleAnnotation(maa);
                        else throw new Exception("AnnotationContainer.CropAnnotations - unexpected annotation type");

                        if ((pgo != null) || (pla != null) || (mda != null) || (maa != null)) {
                            // Translate all of the points by the crop values to maintain symmetry with any image offsets
                            PointF[] arrRect, arrNewRect;
                            if (pgo != null) {
                                arrRect = pgo.PointsImage;
                                arrNewRect = (newAnnotation as PolygonAnnotation).PointsImage;
                            }
                            else if (pla != null) {
                                arrRect = pla.PointsImage;
                                arrNewRect = (newAnnotation as PolylineAnnotation).PointsImage;
                            }
                            else if (mda != null) {
                                arrRect = mda.PointsImage;
                                arrNewRect = (newAnnotation as MeasDistAnnotation).PointsImage;
                            }
                            else {
                                arrRect = maa.PointsImage;
                                arrNewRect = (newAnnotation as MeasAngleAnnotation).PointsImage;
                            }

                            // Points are shifted by the crop origin into the cropped image's
                            // coordinates. For example, (150, 80) with a crop at (100, 50) becomes
                            // (50, 30).
                            for (int i = 0; i < arrRect.Length; ++i)
                                arrNewRect[i] = new PointF(arrRect[i].X - cropRect.X, arrRect[i].Y - cropRect.Y);
                        }
                        else {
                            // Anchor and size are both shifted by the crop origin, so width and
                            // height are unchanged. For example, an anchor of (120, 60) and size
                            // point of (180, 90), cropped at (100, 50), become (20, 10) and (80,
                            // 40).
                            PointF anchorImage = annot.AnchorImage.Value;
                            PointF sizeImage = annot.SizeImage.Value;
                            newAnnotation.AnchorImage = new PointF(anchorImage.X - cropRect.X, anchorImage.Y - cropRect.Y);
                            newAnnotation.SizeImage = new PointF(sizeImage.X - cropRect.X, sizeImage.Y - cropRect.Y);
                        }

                        // Save the annotation
                        listNew.Add(newAnnotation);
                    }
                }
            }

            // Wrap the annotations in xml
            StringBuilder strBlder = new StringBuilder();
            // The XML text writer is disposed before the string builder is read, so all pending
            // output has been flushed into the builder.
            using(StringWriter strWriter = new StringWriter(strBlder)) {
                using(XmlTextWriter xmlWriter = new XmlTextWriter(strWriter)) {
                    AnnotationsToXml(xmlWriter, listNew);
                }
            }

            // Return the xml string
            return strBlder.ToString();
        }

        /// <summary>
        /// When TRACE is not defined, calls to this method are removed by the compiler and their
        /// arguments are not evaluated.
        /// </summary>
        [Conditional("TRACE")]
        public void LogRoiRects(Roi r, string msg) {
            // A null ROI still writes empty name and rectangle entries, without the message.
            if(r == null) {
                QuavirexCommon.TaggedTracer.TraceData("RoiName", "");
                QuavirexCommon.TaggedTracer.TraceData("ImageRectangle", RectangleFToString(RectangleF.Empty));
                QuavirexCommon.TaggedTracer.TraceData("SrcRectangle", RectangleFToString(RectangleF.Empty));
                return;
            }
            // An ROI with an empty image rectangle writes nothing at all, not even the message.
            if(!r.ImageRectangle.IsEmpty) {
                QuavirexCommon.TaggedTracer.TraceData("msg", msg);
                QuavirexCommon.TaggedTracer.TraceData("RoiName", r.DisplayName);
                QuavirexCommon.TaggedTracer.TraceData("ImageRectangle", RectangleFToString(r.ImageRectangle));
                QuavirexCommon.TaggedTracer.TraceData("SrcRectangle", RectangleFToString(r.ImageRectangle));
            }
        }

        /// <summary>
        /// Each value is formatted with two decimals in the current culture. For example, (1.5, 2,
        /// 10, 5.25) gives "X=1.50,Y=2.00,W=10.00,H=5.25" where the decimal separator is a point.
        /// </summary>
        public string RectangleFToString(RectangleF rect) {
            return "X=" + rect.X.ToString("f2") + ",Y=" + rect.Y.ToString("f2") +
                   ",W=" + rect.Width.ToString("f2") + ",H=" + rect.Height.ToString("f2");
        }
    }

}
