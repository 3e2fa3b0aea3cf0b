/*
 * Keeps the program's list of segmented objects, draws their masks and point markers, and turns
 * the list into XML and back. SegmentedObjectsToXml writes one fixed element sequence that
 * SegmentedObjectsFromXml reads back in the same order. The database, snapshot and comparison
 * methods all go through that pair, so a change to one side must be mirrored in the other.
 * RecallSegmentedObjectsFromDb must run with a recording before StoreSegmentedObjectsToDb can
 * save, because it is what sets the shared recording. DrawMask fills each object's cached
 * VisibleMask, which BestIntersection then hit-tests, and CreateJointMask merges the flagged
 * objects' masks into a region overlay.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using QUAVIREX.AutoAssetAlarm;
using QUAVIREX.Common;
using QUAVIREX.Common.UI.QuickProperties;
using QUAVIREX.Shared.Controls.MyGR;
using QUAVIREX.Shared.Controls.QuickProperties;
using QUAVIREX.Shared.Controls.RegionGrid;
using QUAVIREX.Shared.Controls.Utilities;
using QUAVIREX.Segmentation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// Single shared manager reached through Instance; its public constructor still allows separate
    /// instances, each with its own list, recording and snapshots.
    /// </summary>
    public class SegmentedObjectManager
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards.
        /// </summary>
        private static SegmentedObjectManager _instance;
        /// <summary>
        /// Recording that StoreSegmentedObjectsToDb writes into; it is set only by
        /// RecallSegmentedObjectsFromDb when that method gets a non-null recording.
        /// </summary>
        private Hierarchy.Recording _recording;

        /// <summary>
        /// Format number written into every XML set; the reader accepts this number or a lower one
        /// and throws for a higher one.
        /// </summary>
        private static int version = 1;
        /// <summary>
        /// Smallest fraction of a rectangle that must fall on set mask pixels for
        /// DoesRectangleIntersectMask to report a hit, so 10 of 100 pixels is enough.
        /// </summary>
        private const double TOLERANCE = 0.1;
        /// <summary>
        /// Only the red, green and blue parts of the two region colors reach the overlay, through
        /// ApplyCustomColorMap; the overlay's alpha comes from a constant in CreateJointMask
        /// instead.
        /// </summary>
        private Color _regionExcludeColor = Color.FromArgb(50, 255, 0, 0);
        private Color _regionIncludeColor = Color.FromArgb(50, 75, 255, 0);
        private Color _regionOutlineColor = Color.FromArgb(255, 62, 120, 179);

        /// <summary>
        /// Handler signature for SegmentedObjectEditActive; the bool carries the active state
        /// passed to NotifySegmentedObjectEditActive.
        /// </summary>
        public delegate void SegmentedObjectEditActiveDelegate(object sender, bool active);

        public static SegmentedObjectManager Instance
        {
            get { return _instance ?? (_instance = new SegmentedObjectManager()); }
        }

        /// <summary>
        /// Working list that every drawing, XML, mask and alarm method reads; the XML reader and
        /// recall clear and refill this same list rather than replacing it.
        /// </summary>
        public List<SegmentedObject> SegmentedObjects { get; set; } = new List<SegmentedObject>();

        public SegmentedObjectManager() { }

        /// <summary>
        /// Builds the colored overlay once from the first prediction's mask and caches it in
        /// VisibleMask, then on later calls only scales the cached image into drawArea. Later
        /// changes to ObjectColor or to the mask are not seen until VisibleMask is set back to
        /// null. The cached image is also what BestIntersection tests, so an object that has never
        /// been drawn is skipped there.
        /// </summary>
        public unsafe void DrawMask(Graphics graphics, SegmentedObject segObj, Rectangle drawArea)
        {
            var mask = segObj.Predictions.First().Mask;

            if (graphics == null || mask == null)
            {
                throw new ArgumentNullException("Graphics or mask is null.");
            }

            Color objectColor = segObj.ObjectColor;
            // Alpha is forced to 128, so every set mask pixel is drawn half transparent whatever
            // alpha ObjectColor had.
            objectColor = Color.FromArgb(128, objectColor);


            if (segObj.VisibleMask == null)
            {
                // Create a new bitmap with dimensions the same as the mask, but with a 4-bytes-per-pixel format (32 bits per pixel).
                Bitmap imageBitmap = new Bitmap(mask.Width, mask.Height, PixelFormat.Format32bppArgb);

                // Both bitmaps are locked so their raw rows can be walked by pointer; each must be
                // unlocked before the new image is stored or drawn.
                BitmapData bitmapData = mask.LockBits(new Rectangle(0, 0, mask.Width, mask.Height), ImageLockMode.ReadOnly, mask.PixelFormat);
                BitmapData imageBitmapData = imageBitmap.LockBits(new Rectangle(0, 0, imageBitmap.Width, imageBitmap.Height), ImageLockMode.WriteOnly, imageBitmap.PixelFormat);

                byte* grayscalePixels = (byte*)bitmapData.Scan0;
                byte* imagePixels = (byte*)imageBitmapData.Scan0;

                // Rows are addressed by stride, not width, because each row may carry padding; for
                // a 3-pixel-wide 8-bit mask with stride 4, pixel (2,1) sits at byte 1*4+2 = 6.
                int grayscaleStride = bitmapData.Stride;
                int imageStride = imageBitmapData.Stride;

                // Every destination pixel gets the object's color; only its alpha differs, 128
                // where the mask byte is non-zero and 0 elsewhere. In memory each 32bpp ARGB pixel
                // holds blue, green, red and alpha at offsets 0 to 3 from x*4.
                for (int y = 0; y < mask.Height; y++)
                {
                    for (int x = 0; x < mask.Width; x++)
                    {
                        // Grayscale images are 1 byte per pixel, so we can directly access the pixel value.
                        byte alpha = grayscalePixels[(y * grayscaleStride) + x] != 0 ? objectColor.A : (byte)0;

                        // Set RGB values to the object color and the alpha channel to the calculated alpha.
                        imagePixels[(y * imageStride) + (x * 4)] = objectColor.B;
                        imagePixels[(y * imageStride) + (x * 4) + 1] = objectColor.G;
                        imagePixels[(y * imageStride) + (x * 4) + 2] = objectColor.R;
                        imagePixels[(y * imageStride) + (x * 4) + 3] = alpha;
                    }
                }

                mask.UnlockBits(bitmapData);
                imageBitmap.UnlockBits(imageBitmapData);

                // The new bitmap is kept on the object and reused by every later draw and by
                // BestIntersection.
                segObj.VisibleMask = imageBitmap;

            }


            // DrawImage stretches the mask-sized image to fill drawArea, so mask coordinates are
            // scaled to the area's size.
            graphics.DrawImage(segObj.VisibleMask, drawArea);
        }

        /// <summary>
        /// Draws include points as plus signs and exclude points as single horizontal bars, each
        /// centered on its point. size is the half-length of each stroke: a point at (50,50) with
        /// size 10 gets strokes from 40 to 60. default(Color) means unset, so passing Color.Empty
        /// explicitly also yields green or red.
        /// </summary>
        public void DrawShapesOnBitmap(
            Graphics g,
            List<PointF> plusPoints,
            List<PointF> minusPoints,
            int size = 10,
            Color plusColor = default(Color),
            Color minusColor = default(Color),
            int thickness = 2)
        {

            if (plusColor == default(Color))
                plusColor = Color.Green;
            if (minusColor == default(Color))
                minusColor = Color.Red;

            // Both pens are disposed when drawing ends; the Graphics stays with the caller.
            using (Pen plusPen = new Pen(plusColor, thickness))
            using (Pen minusPen = new Pen(minusColor, thickness))
            {
                foreach (var point in plusPoints)
                {
                    g.DrawLine(plusPen, point.X - size, point.Y, point.X + size, point.Y);
                    g.DrawLine(plusPen, point.X, point.Y - size, point.X, point.Y + size);
                }

                foreach (var point in minusPoints)
                {
                    g.DrawLine(minusPen, point.X - size, point.Y, point.X + size, point.Y);
                }
            }
        }

        /// <summary>
        /// Serializes the whole list, alarm limits included, and saves it through the recording
        /// taken by RecallSegmentedObjectsFromDb, which has to have been called with a non-null
        /// recording first.
        /// </summary>
        public void StoreSegmentedObjectsToDb()
        {
            StringBuilder builder = new StringBuilder();
            using (StringWriter sw = new StringWriter(builder))
            {
                // The writers are closed before the builder is read, so the XML text is complete
                // when it is copied out.
                using (XmlTextWriter xw = new XmlTextWriter(sw))
                {
                    SegmentedObjectsToXml(xw);
                }
            }
            _recording.SegmentedObjectsXML = builder.ToString();
            _recording.Update();
        }

        /// <summary>
        /// Writes one SegmentedObjectSet element. Each list is preceded by a count element because
        /// SegmentedObjectsFromXml reads exactly that many entries instead of looking for an end
        /// tag, and the element order here must match the reader's order. Numbers are written with
        /// the current culture, whose name is stored so the reader can parse them back. With
        /// includeAlarms false the AlarmLimits element is left out entirely, which lets the
        /// snapshot comparisons ignore limit changes.
        /// </summary>
        public void SegmentedObjectsToXml(XmlTextWriter xw, bool includeAlarms = true)
        {
            xw.WriteStartElement("SegmentedObjectSet");
            xw.WriteElementString("version", version.ToString());
            // The culture name is written ahead of every number so the reader has it before
            // parsing Distance, scores and points.
            xw.WriteElementString("cultureName", System.Globalization.CultureInfo.CurrentCulture.Name);
            xw.WriteElementString("numSegObjects", SegmentedObjects.Count.ToString());
            foreach (var obj in SegmentedObjects)
            {
                xw.WriteStartElement("SegmentedObject");
                xw.WriteElementString("Id", obj.ID.ToString());
                xw.WriteElementString("Name", obj.Name);
                xw.WriteElementString("Distance", obj.Distance.ToString());
                DrawingTools.ColorToXml(obj.ObjectColor, "ObjectColor", xw);
                xw.WriteElementString("IsCalculated", obj.IsCalculated.ToString());

                // Write the SegObjPredictions
                xw.WriteElementString("numPredictions", obj.Predictions.Count.ToString());
                // One Prediction element per entry, read back in the same order, so the first
                // prediction stays first; DrawMask and CreateJointMask use only that one.
                foreach (var prediction in obj.Predictions)
                {
                    xw.WriteStartElement("Prediction");
                    xw.WriteElementString("Label", prediction.Label.ToString());
                    xw.WriteElementString("LabelIdx", prediction.LabelIdx.ToString());
                    xw.WriteElementString("Score", prediction.Score.ToString());
                    // The bounding box is written as floats but read back as an integer Rectangle,
                    // so fractions are dropped on reload.
                    DrawingTools.RectangleFToXML(prediction.BoundingBox.Value, "BoundingBox", xw);
                    // Write the Mask Bitmap
                    StoreMaskToXml(prediction.Mask, xw);

                    xw.WriteEndElement(); // End of Prediction
                }

                // Write the includePoints (PointF list)
                xw.WriteElementString("numIncludePoints", obj.IncludePoints.Count.ToString());
                // The outer element opened here is matched by the ReadStartElement and
                // ReadEndElement around PointFNullFromXml in the reader, so both sides must keep
                // this wrapping.
                foreach (var point in obj.IncludePoints)
                {
                    xw.WriteStartElement("IncludePoint");
                    DrawingTools.PointFNullToXml(point, "IncludePoint", xw);
                    xw.WriteEndElement();
                }

                // Write the ExcludePoints (PointF list)
                xw.WriteElementString("numExcludePoints", obj.ExcludePoints.Count.ToString());
                foreach (var point in obj.ExcludePoints)
                {
                    xw.WriteStartElement("ExcludePoint");
                    DrawingTools.PointFNullToXml(point, "ExcludePoint", xw);
                    xw.WriteEndElement();
                }

                // The flags are written before AlarmLimits so the reader can check for them by
                // element name before it tries the limits.
                xw.WriteElementString("UsedInAmpMask", obj.UsedInAmpMask.ToString());
                xw.WriteElementString("UsedInMapMask", obj.UsedInMapMask.ToString());

                // Write the AlarmLimits
                if (includeAlarms)
                {
                    // Only limit groups that exist are written, but the reader expects all eight
                    // values; a set with any group missing, or with no AlarmLimits at all, is read
                    // back with all four groups reset to default limits.
                    xw.WriteStartElement("AlarmLimits");
                    if (obj.AlarmLimits_SpecDisp != null)
                    {
                        xw.WriteElementString("SpecDispAlert", obj.AlarmLimits_SpecDisp.Alert.ToString());
                        xw.WriteElementString("SpecDispFault", obj.AlarmLimits_SpecDisp.Fault.ToString());
                    }
                    if (obj.AlarmLimits_SpecVel != null)
                    {
                        xw.WriteElementString("SpecVelAlert", obj.AlarmLimits_SpecVel.Alert.ToString());
                        xw.WriteElementString("SpecVelFault", obj.AlarmLimits_SpecVel.Fault.ToString());
                    }
                    if (obj.AlarmLimits_WfrmDisp != null)
                    {
                        xw.WriteElementString("WfrmDispAlert", obj.AlarmLimits_WfrmDisp.Alert.ToString());
                        xw.WriteElementString("WfrmDispFault", obj.AlarmLimits_WfrmDisp.Fault.ToString());
                    }
                    if (obj.AlarmLimits_WfrmVel != null)
                    {
                        xw.WriteElementString("WfrmVelAlert", obj.AlarmLimits_WfrmVel.Alert.ToString());
                        xw.WriteElementString("WfrmVelFault", obj.AlarmLimits_WfrmVel.Fault.ToString());
                    }
                    xw.WriteEndElement();
                }

                xw.WriteElementString("AssetSpeed", obj.AssetSpeed.ToString());
                // Enums are stored as their integer values, so renumbering an enum changes how
                // saved sets are read.
                xw.WriteElementString("AssetType", ((int)obj.AssetType).ToString());
                xw.WriteElementString("BearingType", ((int)obj.BearingType).ToString());
                xw.WriteElementString("VibrationCategory", ((int)obj.VibrationCategory).ToString());
                xw.WriteElementString("ObjectCreationType", ((int)obj.ObjectCreationType).ToString());
                xw.WriteEndElement(); // End of SegmentedObject
            }
            xw.WriteEndElement(); // End of SegmentedObjectSet
        }

        /// <summary>
        /// Produces the same header as SegmentedObjectsToXml with a zero count and no objects,
        /// which SegmentedObjectsFromXml reads back as an empty list.
        /// </summary>
        public string EmptySegmentedObjectsXml()
        {
            StringBuilder builder = new StringBuilder();
            using (StringWriter sw = new StringWriter(builder))
            {
                using (XmlTextWriter xw = new XmlTextWriter(sw))
                {
                    xw.WriteStartElement("SegmentedObjectSet");
                    xw.WriteElementString("version", version.ToString());
                    xw.WriteElementString("cultureName", System.Globalization.CultureInfo.CurrentCulture.Name);
                    xw.WriteElementString("numSegObjects", 0.ToString());
                    xw.WriteEndElement(); // End of SegmentedObjectSet
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Resets the list and both snapshots first, so afterwards the snapshot comparisons report
        /// a match until a new snapshot is saved. A null recording keeps any earlier one as the
        /// save target and leaves the list empty; an empty XML string also leaves the list empty.
        /// </summary>
        public void RecallSegmentedObjectsFromDb(Hierarchy.Recording rec)
        {
            SegmentedObjects.Clear();
            SegmentedObjectSnapshot = null;
            SegmentedObjectSnapshotWithoutAlarms = null;
            if (rec != null)
            {
                _recording = rec;
            }

            if (rec != null && !string.IsNullOrEmpty(rec.SegmentedObjectsXML))
            {
                using (var sr = new StringReader(rec.SegmentedObjectsXML))
                {
                    using (XmlTextReader xr = new XmlTextReader(sr))
                    {
                        SegmentedObjectsFromXml(xr);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the layout written by SegmentedObjectsToXml strictly in order, clearing the list
        /// first, so a failure part way leaves only the objects read so far. Newer versions are
        /// refused and older ones accepted. The usage flags, alarm limits and asset fields are each
        /// treated as optional, so sets written before those elements existed still load.
        /// </summary>
        public void SegmentedObjectsFromXml(XmlTextReader xr)
        {
            if (xr == null)
            {
                throw new ArgumentNullException("XmlReader is null.");
            }

            SegmentedObjects.Clear();

            xr.ReadStartElement("SegmentedObjectSet");
            int ver = int.Parse(xr.ReadElementString("version"));
            // A set written with version 2 while this code knows version 1 stops here; equal or
            // lower numbers pass.
            if (ver > version)
                throw new Exception("Invalid SegmentedObject version");
            // The writer's culture name is read and used to parse the numbers below; a name this
            // machine does not know leaves the current culture in use, as before.
            var cultureName = xr.ReadElementString("cultureName");
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            try { culture = System.Globalization.CultureInfo.GetCultureInfo(cultureName); }
            catch (System.Globalization.CultureNotFoundException) { }

            // Counts are plain integers, so they are parsed with the current culture rather than
            // the stored one.
            var numSegObjects = int.Parse(xr.ReadElementString("numSegObjects"));
            for (int k = 0; k < numSegObjects; ++k)
            {
                xr.ReadStartElement("SegmentedObject");
                int id = int.Parse(xr.ReadElementString("Id"));
                string name = xr.ReadElementString("Name");
                // Parsed with the writer's culture, so the decimal separator matches the stored text.
                float distance = float.Parse(xr.ReadElementString("Distance"), culture);
                Color drawColor = DrawingTools.ColorFromXml("ObjectColor", xr);
                bool isCalculated = bool.Parse(xr.ReadElementString("IsCalculated"));
                var numPredictions = int.Parse(xr.ReadElementString("numPredictions"));
                List<SegmentationResult> predictions = new List<SegmentationResult>();
                for (int i = 0; i < numPredictions; i++)
                {
                    xr.ReadStartElement("Prediction");
                    string label = xr.ReadElementString("Label");
                    int labelIdx = int.Parse(xr.ReadElementString("LabelIdx"));
                    float score = float.Parse(xr.ReadElementString("Score"), culture);
                    RectangleF boundingBox = DrawingTools.RectangleFFromXml("BoundingBox", xr, culture);
                    // ReadMaskFromXml consumes the whole Bitmap element, leaving the reader on the
                    // Prediction end tag.
                    Bitmap mask = ReadMaskFromXml(xr);
                    xr.ReadEndElement(); // End of Prediction

                    // Float bounds are truncated toward zero, so a saved X of 10.7 comes back as
                    // 10.
                    var prediction = new SegmentationResult( label, labelIdx, score, new Rectangle((int)boundingBox.X, (int)boundingBox.Y, (int)boundingBox.Width, (int)boundingBox.Height), mask);
                    predictions.Add(prediction);
                }
                var numIncludePoints = int.Parse(xr.ReadElementString("numIncludePoints"));
                List<PointF> includePoints = new List<PointF>();
                for (int i = 0; i < numIncludePoints; i++)
                {
                    xr.ReadStartElement("IncludePoint");
                    // The writer passes plain PointF values, so Value is taken directly.
                    var point = DrawingTools.PointFNullFromXml("IncludePoint", xr, culture).Value;
                    xr.ReadEndElement();
                    includePoints.Add(point);
                }
                var numExcludePoints = int.Parse(xr.ReadElementString("numExcludePoints"));
                List<PointF> excludePoints = new List<PointF>();
                for (int i = 0; i < numExcludePoints; i++)
                {
                    xr.ReadStartElement("ExcludePoint");
                    var point = DrawingTools.PointFNullFromXml("ExcludePoint", xr, culture).Value;
                    xr.ReadEndElement();
                    excludePoints.Add(point);
                }


                // The object is added before the optional fields are read, so it stays in the list
                // even if those reads fail.
                var obj = new SegmentedObject(id, name, distance, drawColor, isCalculated, predictions, includePoints, excludePoints);
                SegmentedObjects.Add(obj);
                // xr.Name is the element the reader now sits on; each flag is read only when
                // present, so older sets without it keep the constructor's value.
                if (xr.Name == "UsedInAmpMask")
                {
                    obj.UsedInAmpMask = bool.Parse(xr.ReadElementString("UsedInAmpMask"));
                }
                if (xr.Name == "UsedInMapMask")
                {
                    obj.UsedInMapMask = bool.Parse(xr.ReadElementString("UsedInMapMask"));
                }

                try
                {
                    // All eight limits must be present in this order; a missing element or a parse
                    // failure lands in the catch, which gives all four groups default limits, even
                    // ones already read.
                    xr.ReadStartElement("AlarmLimits");
                    double specDispAlert = double.Parse(xr.ReadElementString("SpecDispAlert"), culture);
                    double specDispFault = double.Parse(xr.ReadElementString("SpecDispFault"), culture);
                    double specVelAlert = double.Parse(xr.ReadElementString("SpecVelAlert"), culture);
                    double specVelFault = double.Parse(xr.ReadElementString("SpecVelFault"), culture);
                    double wfrmDispAlert = double.Parse(xr.ReadElementString("WfrmDispAlert"), culture);
                    double wfrmDispFault = double.Parse(xr.ReadElementString("WfrmDispFault"), culture);
                    double wfrmVelAlert = double.Parse(xr.ReadElementString("WfrmVelAlert"), culture);
                    double wfrmVelFault = double.Parse(xr.ReadElementString("WfrmVelFault"), culture);
                    xr.ReadEndElement();

                    var alarmLimits_SpecDisp = new SegmentedObjectAlarmLimits(specDispAlert, specDispFault);
                    obj.AlarmLimits_SpecDisp = alarmLimits_SpecDisp;
                    var alarmLimits_SpecVel = new SegmentedObjectAlarmLimits(specVelAlert, specVelFault);
                    obj.AlarmLimits_SpecVel = alarmLimits_SpecVel;
                    var alarmLimits_WfrmDisp = new SegmentedObjectAlarmLimits(wfrmDispAlert, wfrmDispFault);
                    obj.AlarmLimits_WfrmDisp = alarmLimits_WfrmDisp;
                    var alarmLimits_WfrmVel = new SegmentedObjectAlarmLimits(wfrmVelAlert, wfrmVelFault);
                    obj.AlarmLimits_WfrmVel = alarmLimits_WfrmVel;
                }
                catch (Exception e)
                {
                    e.ToString();
                    obj.AlarmLimits_SpecDisp = new SegmentedObjectAlarmLimits();
                    obj.AlarmLimits_SpecVel = new SegmentedObjectAlarmLimits();
                    obj.AlarmLimits_WfrmDisp = new SegmentedObjectAlarmLimits();
                    obj.AlarmLimits_WfrmVel = new SegmentedObjectAlarmLimits();
                }

                // Asset fields are read as one block; reading stops at the first field that fails,
                // fields already set keep their new values and the rest keep the constructor's.
                try
                {
                    obj.AssetSpeed = float.Parse(xr.ReadElementString("AssetSpeed"), culture);
                    obj.AssetType = (enAssetType)int.Parse(xr.ReadElementString("AssetType"));
                    obj.BearingType = (enBearingType)int.Parse(xr.ReadElementString("BearingType"));
                    obj.VibrationCategory = (enVibrationCategory)int.Parse(xr.ReadElementString("VibrationCategory"));
                    obj.ObjectCreationType = (enObjectCreationType)int.Parse(xr.ReadElementString("ObjectCreationType"));
                }
                catch (Exception e)
                {
                    e.ToString();
                }
                try
                {
                    // Closing the object is tried separately so a failure here does not stop the
                    // loop over the remaining objects.
                    xr.ReadEndElement(); // End of SegmentedObject
                }
                catch (Exception e)
                {
                    e.ToString();
                }
            }
            // The reader must be on the set's end tag after the last object.
            xr.ReadEndElement(); // End of SegmentedObjectSet
        }

        /// <summary>
        /// Saves the mask as PNG, which keeps the pixels without loss, and writes its bytes as
        /// base64 text inside a Bitmap element.
        /// </summary>
        public void StoreMaskToXml(Bitmap bitmap, XmlTextWriter xw)
        {
            if (bitmap == null || xw == null)
            {
                throw new ArgumentNullException("Bitmap or XmlTextWriter is null.");
            }

            byte[] bitmapBytes;
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                bitmapBytes = stream.ToArray();
            }

            xw.WriteStartElement("Bitmap");
            xw.WriteBase64(bitmapBytes, 0, bitmapBytes.Length);
            xw.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader on the Bitmap element written by StoreMaskToXml; reading its content
        /// moves the reader past its end tag.
        /// </summary>
        public Bitmap ReadMaskFromXml(XmlReader xr)
        {
            if (xr == null)
            {
                throw new ArgumentNullException("XmlReader is null.");
            }

            string base64EncodedImage = xr.ReadElementContentAsString();

            MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(base64EncodedImage));
            {
                // GDI+ needs the stream for as long as a Bitmap built from it is alive, so this
                // stream is left open and is released with the Bitmap.
                return new Bitmap(memoryStream);
            }
        }

        /// <summary>
        /// Tests the rectangle against each object's cached VisibleMask and returns the object with
        /// the highest covered fraction, or (false, null) when none reaches TOLERANCE. Objects
        /// whose VisibleMask has not yet been built by DrawMask never match. OrderByDescending
        /// keeps the original order for equal values, so the earlier object in the list wins a tie.
        /// </summary>
        public (bool, SegmentedObject) BestIntersection(RectangleF rect)
        {
            List<(SegmentedObject, double)> intersectingObjects = new List<(SegmentedObject, double)>();

            foreach (var segObj in SegmentedObjects)
            {
                var (intersects, percentage) = DoesRectangleIntersectMask(rect, segObj.VisibleMask);

                if (intersects)
                {
                    intersectingObjects.Add((segObj, percentage));
                }
            }

            if (intersectingObjects.Count > 0)
            {
                var mostIntersectedObjectAndPercentage = intersectingObjects.OrderByDescending(result => result.Item2).FirstOrDefault();
                return (true, mostIntersectedObjectAndPercentage.Item1);
            }
            else
            {
                return (false, null);
            }
        }

        /// <summary>
        /// Counts mask pixels with non-zero alpha inside the rectangle and divides by the
        /// rectangle's truncated area, so pixels outside the mask count toward the total but never
        /// as hits. For a 10 by 10 rectangle the total is 100, and 10 hits give 0.1, which meets
        /// TOLERANCE. The rectangle must be in the mask's own pixel coordinates; positions step by
        /// 1 from its origin and are truncated, so a Left of 2.5 samples columns 2, 3 and so on.
        /// </summary>
        private static (bool, double) DoesRectangleIntersectMask(RectangleF rect, Bitmap mask)
        {
            if (mask == null)
            {
                return (false, 0.0);
            }

            int count = 0;
            int total = (int)(rect.Width * rect.Height);

            for (float x = rect.Left; x < rect.Right; x++)
            {
                for (float y = rect.Top; y < rect.Bottom; y++)
                {
                    if (x >= 0 && x < mask.Width && y >= 0 && y < mask.Height)
                    {
                        // Overlays made by DrawMask have alpha 128 on the mask and 0 elsewhere, so
                        // the alpha test alone separates mask from background.
                        if (mask.GetPixel((int)x, (int)y).A > 0)
                        {
                            count++;
                        }
                    }
                }
            }

            double percentage = (double)count / total;
            return (percentage >= TOLERANCE, percentage);
        }


        /// <summary>
        /// Full XML of the list, alarms included, as last saved; null means no snapshot, which the
        /// comparison methods treat as a match.
        /// </summary>
        public string SegmentedObjectSnapshot { get; set; }
        /// <summary>
        /// The same snapshot written without AlarmLimits, for comparisons that ignore alarm
        /// changes.
        /// </summary>
        public string SegmentedObjectSnapshotWithoutAlarms { get; set; }

        /// <summary>
        /// Serializes the list twice, with and without alarm limits, so both comparison methods get
        /// a baseline from the same moment.
        /// </summary>
        public void SaveSegmentedObjectSnapshot()
        {
            StringBuilder builder = new StringBuilder();
            using (StringWriter sw = new StringWriter(builder))
            {
                using (XmlTextWriter xw = new XmlTextWriter(sw))
                {
                    this.SegmentedObjectsToXml(xw);
                }
            }
            SegmentedObjectSnapshot = builder.ToString();

            var builder2 = new StringBuilder();
            using (StringWriter sw = new StringWriter(builder2))
            {
                using (XmlTextWriter xw = new XmlTextWriter(sw))
                {
                    this.SegmentedObjectsToXml(xw, false);
                }
            }
            SegmentedObjectSnapshotWithoutAlarms = builder2.ToString();

        }

        /// <summary>
        /// Re-serializes the current list and compares the text with the saved one, so any
        /// difference in written output, including the culture name or number formatting, counts as
        /// a change.
        /// </summary>
        public bool SegmentedObjectSetMatchesSnapshot()
        {
            if (SegmentedObjectSnapshot == null)
            {
                return true; 
            }

            StringBuilder builder = new StringBuilder();
            using (StringWriter sw = new StringWriter(builder))
            {
                using (XmlTextWriter xw = new XmlTextWriter(sw))
                {
                    this.SegmentedObjectsToXml(xw);
                }
            }

            return SegmentedObjectSnapshot == builder.ToString();
        }

        /// <summary>
        /// Compares against the snapshot written without alarm limits, so edits that only change
        /// limits still match.
        /// </summary>
        public bool SegmentedObjectSetMatchesSnapshot_ExceptAlarms()
        {
            if (SegmentedObjectSnapshotWithoutAlarms == null)
            {
                return true;
            }

            StringBuilder builder = new StringBuilder();
            using (StringWriter sw = new StringWriter(builder))
            {
                using (XmlTextWriter xw = new XmlTextWriter(sw))
                {
                    this.SegmentedObjectsToXml(xw, false);
                }
            }

            return SegmentedObjectSnapshotWithoutAlarms == builder.ToString();
        }

        /// <summary>
        /// Reloads the full snapshot into the list, replacing its contents;
        /// SaveSegmentedObjectSnapshot must have run first, since StringReader rejects a null
        /// string.
        /// </summary>
        public void LoadSegmentedObjectSetFromSnapshot()
        {
            using (var sr = new StringReader(SegmentedObjectSnapshot))
            {
                using (XmlTextReader xr = new XmlTextReader(sr))
                {
                    SegmentedObjectsFromXml(xr);
                }
            }
        }
        /// <summary>
        /// Raised through NotifySegmentedObjectEditActive; with no subscribers the call does
        /// nothing.
        /// </summary>
        public event SegmentedObjectEditActiveDelegate SegmentedObjectEditActive;
        public void NotifySegmentedObjectEditActive(object sender, bool active)
        {
            SegmentedObjectEditActive?.Invoke(sender, active);
        }
        /// <summary>
        /// Builds the region mask for regionType: the first prediction masks of the objects flagged
        /// for that region are ORed into a width by height 8-bit image, whose size must match each
        /// mask's. The first returned bitmap is that binary mask; the second is a color overlay
        /// with a constant alpha of 50. A regionType other than the three handled values gives an
        /// all-zero mask.
        /// </summary>
        public (Bitmap,Bitmap) CreateJointMask(enRegionSetType regionType, enRegionSegmentSense sense, int width, int height)
        {
            // Initialize the combinedMask with the requested dimensions

            using (var combinedMask = new Mat(new Size(width, height), DepthType.Cv8U, 1))
            using (var channel = new Mat(new Size(width, height), DepthType.Cv8U, 1))
            {
                // New Mats hold undefined values, so both are zeroed before any OR.
                combinedMask.SetTo(new MCvScalar(0));
                channel.SetTo(new MCvScalar(0));

                if (regionType == enRegionSetType.AmplitudeAlarms)
                {
                    // Loop through each segmented object used in the amplitude mask
                    var thisTimeObjects = SegmentedObjects
                        .Where(segObj => segObj.UsedInAmpMask)
                        .Select(segObj => segObj.Predictions.First().Mask)
                        .ToList();

                    foreach (var mask in thisTimeObjects)
                    {
                        // Convert the Bitmap mask to an EmguCV Image object
                        using (Image<Gray, byte> imageMask = mask.ToImage<Gray, byte>())
                        {
                            CvInvoke.BitwiseOr(combinedMask, imageMask, combinedMask);
                        }
                    }
                }
                else if (regionType == enRegionSetType.Mapping)
                {
                    // Loop through each segmented object used in the mapping mask
                    var thisTimeObjects = SegmentedObjects
                        .Where(segObj => segObj.UsedInMapMask)
                        .Select(segObj => segObj.Predictions.First().Mask)
                        .ToList();

                    foreach (var mask in thisTimeObjects)
                    {
                        // Convert the Bitmap mask to an EmguCV Image object
                        using (Image<Gray, byte> imageMask = mask.ToImage<Gray, byte>())
                        {
                            CvInvoke.BitwiseOr(combinedMask, imageMask, combinedMask);
                        }
                    }
                }
                else if (regionType == enRegionSetType.Mapping_Uncal)
                {
                    // Loop through each segmented object used in the uncalibrated mapping mask
                    var thisTimeObjects = SegmentedObjects
                        .Where(segObj => segObj.UsedInMapMaskUncal)
                        .Select(segObj => segObj.Predictions.First().Mask)
                        .ToList();

                    foreach (var mask in thisTimeObjects)
                    {
                        // Convert the Bitmap mask to an EmguCV Image object
                        using (Image<Gray, byte> imageMask = mask.ToImage<Gray, byte>())
                        {
                            CvInvoke.BitwiseOr(combinedMask, imageMask, combinedMask);
                        }
                    }
                }

                // Convert to pure binary (values above 0 to be 255)
                CvInvoke.Threshold(combinedMask, combinedMask, 1, 255, ThresholdType.Binary);


                // After the threshold, only values above 1 are 255 and all others are 0; with
                // sense Objects the result is inverted so object pixels become 0 and the
                // background 255.
                if (sense == enRegionSegmentSense.Objects)
                {
                    // Invert the combinedMask
                    CvInvoke.BitwiseNot(combinedMask, combinedMask);
                }

                // Apply the custom include/exclude colormap
                var output = new Mat();
                // The colormap paints 0 in the exclude color and every other value in the include
                // color, so with sense Objects the objects show in the exclude color and the rest
                // in the include color.
                CvInvoke.ApplyColorMap(combinedMask, output, ApplyCustomColorMap());

                // Create a new Mat with the same dimensions but 1 channel
                var outputWithAlpha = new Mat(output.Rows, output.Cols, DepthType.Cv8U, 1);

                // Set all values in the new channel to 50
                outputWithAlpha.SetTo(new MCvScalar(50));

                // Split the original colormap image into its channels
                VectorOfMat channels = new VectorOfMat();
                // Split yields the three color channels in blue, green, red order; pushing the
                // constant plane fourth makes the merged image BGRA.
                CvInvoke.Split(output, channels);
                 
                // Add the new channel with 50 values as the fourth channel
                VectorOfMat newChannels = new VectorOfMat();
                newChannels.Push(channels[0]);
                newChannels.Push(channels[1]);
                newChannels.Push(channels[2]);
                newChannels.Push(outputWithAlpha);

                // Merge all channels back together to form a 4-channel image
                Mat mergedImage = new Mat();
                CvInvoke.Merge(newChannels, mergedImage);
                var imageBgra = mergedImage.ToImage<Bgra, byte>(false);

                return (combinedMask.ToBitmap(false), imageBgra.ToBitmap());
            }
        }
        /// <summary>
        /// Reports whether any object is flagged for the region; any type other than
        /// AmplitudeAlarms and Mapping is checked against the uncalibrated mapping flag.
        /// </summary>
        public bool RegionObjectsPresent(enRegionSetType type)
        {
            switch (type)
            {
                case enRegionSetType.AmplitudeAlarms:
                    {
                        return this.SegmentedObjects.Any(x => x.UsedInAmpMask);
                    }
                case enRegionSetType.Mapping:
                    {
                        return this.SegmentedObjects.Any(x => x.UsedInMapMask);
                    }
                default:
                    {
                        return this.SegmentedObjects.Any(x => x.UsedInMapMaskUncal);
                    }
            }
        }

        /// <summary>
        /// Builds a 256-entry, 3-channel lookup table for ApplyColorMap: entry 0 gets the exclude
        /// color and entries 1 to 255 get the include color. Converting to Bgr drops each color's
        /// alpha, so the 50 set in the fields has no effect here.
        /// </summary>
        private Mat ApplyCustomColorMap()
        {
            Bgr a = new Bgr(_regionIncludeColor);
            Bgr b = new Bgr(_regionExcludeColor);

            var matrixB = new Matrix<byte>(256, 1);
            var matrixG = new Matrix<byte>(256, 1);
            var matrixR = new Matrix<byte>(256, 1);

            for (int i = 0; i < 256; i++)
            {
                if (i > 0)
                {
                    matrixB.Data[i, 0] = (byte)a.Blue; // green for pixel value > 0
                    matrixG.Data[i, 0] = (byte)a.Green;
                    matrixR.Data[i, 0] = (byte)a.Red;
                }
                else
                {
                    matrixB.Data[i, 0] = (byte)b.Blue; // red for pixel value 0
                    matrixG.Data[i, 0] = (byte)b.Green;
                    matrixR.Data[i, 0] = (byte)b.Red;
                }
            }

            // Merging the three single-column matrices in blue, green, red order matches the
            // channel order of the images the table is applied to.
            VectorOfMat vm = new VectorOfMat();
            vm.Push<byte>(matrixB);
            vm.Push<byte>(matrixG);
            vm.Push<byte>(matrixR);

            var colorMap = new Mat(256, 1, DepthType.Cv8U, 3);
            CvInvoke.Merge(vm, colorMap);

            return colorMap;
        }

        /// <summary>
        /// Clears only the flag for the given region; as in RegionObjectsPresent, any type other
        /// than the first two falls through to the uncalibrated mapping flag.
        /// </summary>
        public void ClearRegion(enRegionSetType type)
        {
            switch (type)
            {
                case enRegionSetType.AmplitudeAlarms:
                    {
                        this.SegmentedObjects.ForEach(x => x.UsedInAmpMask = false);
                        break;
                    }
                case enRegionSetType.Mapping:
                    {
                        this.SegmentedObjects.ForEach(x => x.UsedInMapMask = false);
                        break;
                    }
                default:
                    {
                        this.SegmentedObjects.ForEach(x => x.UsedInMapMaskUncal = false);
                        break;
                    }
            }
        }
        /// <summary>
        /// True as soon as one object has alarms for the given units; an empty list gives false.
        /// </summary>
        public bool AlarmsPresent(enAmplitudeUnits unitsSpectrum, enAmplitudeUnits unitsWaveform)
        {
            foreach (var segmentedObject in SegmentedObjects)
            {
                if (AlarmsPresentForObject(segmentedObject, unitsSpectrum, unitsWaveform))
                    return true; 
            }

            return false; 
        }

        /// <summary>
        /// An object has alarms when a limit group matching the selected spectrum or waveform units
        /// has an alert or fault above zero, or when its asset type is DirtyLens. For example,
        /// spectrum units Velocity with a SpecVel alert of 0 and a fault of 2.5 gives true, while
        /// units other than Displacement and Velocity check no limits. The limit groups are read
        /// directly, so they must not be null.
        /// </summary>
        public bool AlarmsPresentForObject(SegmentedObject segmentedObject, enAmplitudeUnits unitsSpectrum, enAmplitudeUnits unitsWaveform)
        {
            // Check for voiding limits
            if (unitsSpectrum == enAmplitudeUnits.Displacement && (segmentedObject.AlarmLimits_SpecDisp.Alert > 0 || segmentedObject.AlarmLimits_SpecDisp.Fault > 0))
                return true;

            if (unitsSpectrum == enAmplitudeUnits.Velocity && (segmentedObject.AlarmLimits_SpecVel.Alert > 0 || segmentedObject.AlarmLimits_SpecVel.Fault > 0))
                return true;

            if (unitsWaveform == enAmplitudeUnits.Displacement && (segmentedObject.AlarmLimits_WfrmDisp.Alert > 0 || segmentedObject.AlarmLimits_WfrmDisp.Fault > 0))
                return true;

            if (unitsWaveform == enAmplitudeUnits.Velocity && (segmentedObject.AlarmLimits_WfrmVel.Alert > 0 || segmentedObject.AlarmLimits_WfrmVel.Fault > 0))
                return true;

            // Check AssetType for dirty lens
            if (segmentedObject.AssetType == enAssetType.DirtyLens)
                return true;

            return false;
        }
    }
}
