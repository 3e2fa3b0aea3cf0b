using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using QUAVIREX.Shared.Controls.Properties;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls
{
    /// <summary>
    /// A data container holding annotations to be drawn on a graphics object.
    /// </summary>
    public partial class AnnotationContainer
    {
        #region ROI handling methods and props

        /// <summary>
        /// stores the ROI data to the recording DB
        /// </summary>
        public void StoreROIsToDb()
        {
            if (_recording != null)
            {
                StringBuilder sb = new StringBuilder();
                using (StringWriter sw = new StringWriter(sb))
                using (XmlTextWriter xw = new XmlTextWriter(sw))
                {
                    ROIsToXml(xw);
                }
                // save out bytes to db - but don't update if the blob is the same as what already exists
                if (sb.ToString().CompareTo(_recording.RoiXML) != 0)
                {
                    _recording.RoiXML = sb.ToString();
                    _recording.Update();
                }
            }
            // _dirty is cleared even when there is no recording to store to.
            _dirty = false;
        }

        /// <summary>
        /// loads the ROI data from the recording DB
        /// </summary>
        public bool LoadROIsFromDb(double rpm)
        {
            bool success = true;
            if (_recording != null)
            {
                // The ROI list is replaced before parsing. If parsing throws, the list holds
                // whatever was read before the failure, and the method returns false.
                _listROIs = new List<Roi>();
                if (_recording.RoiXML != null && _recording.RoiXML.Length > 0)
                {
                    try
                    {
                        using (StringReader sr = new StringReader(_recording.RoiXML))
                        using (XmlTextReader xr = new XmlTextReader(sr))
                        {
                            // Clearing the resolver stops the reader from fetching external DTDs
                            // or entities referenced by the stored XML.
                            xr.XmlResolver = null;
                            ROIsFromXml(xr, rpm, false);
                        }
                    }
                    catch (Exception)
                    {
                        success = false;
                    }
                }

                // update dynamic dependent properties after the load
                if (_motVecScaling != null)
                    _motVecScaling.ForceRescale();

                // Validate all Roi Display Names & distances
                // to recalculate distances after rpm is searched
                ValidateAllRoiDisplayNames();
                ValidateAllRoiDistances();
            }
            // _dirty is cleared even when the load failed, so a failed load is not offered for
            // saving.
            _dirty = false;
            return success;
        }

        /// <summary>
        /// Duplicates an existing ROI in code
        /// </summary>
        /// <returns></returns>
        public static Roi DuplicateROI(Roi r, bool fullCopy = false)
        {
            Roi retRoi = null;
            // StereoRoi is tested first because a StereoRoi is also a Roi. The base copy
            // constructor would drop its stereo data.
            if (r is StereoRoi)
            {
                retRoi = new StereoRoi((StereoRoi)r, fullCopy);
            }
            else
            {
                retRoi = new Roi(r, fullCopy);
            }
            return retRoi;
        }

        /// <summary>
        /// Duplicates ROIs from one image to another, by fixing up the blob XML
        /// </summary>
        /// <param name="origBlob"></param>
        /// <param name="lockRois">lock and uneditable flags on the ROI</param>
        /// <returns></returns>
        public string DuplicateRoiXmlBlob(string origBlob, bool lockRois = false)
        {
            // Null or empty input returns null, not an empty RoiSet blob.
            if (origBlob == null || origBlob.Length <= 0)
                return null;

            List<Roi> origRois = null;
            bool origAreRoisScaledAsComp = false;
            MotionVectorScaling origMotVecScaling = null;
            using (StringReader srdr = new StringReader(origBlob))
            using (XmlTextReader xrdr = new XmlTextReader(srdr))
            {
                xrdr.XmlResolver = null;
                // Scaling state and motion-vector scaling from the source blob are written back
                // unchanged, so the copy keeps the original scaling context.
                origRois = ConvertXmlToROIs(xrdr, out origAreRoisScaledAsComp, out origMotVecScaling);
            }

            // loop while converting and adding them to forced roi lists
            List<Roi> lstForcedRois = new List<Roi>();
            foreach (Roi r in origRois)
            {
                // convert the rois retaining the calculation state and name
                Roi forcedROI = DuplicateROI(r);

                // lock if forced 
                if (lockRois)
                    forcedROI.Locked = true;
                lstForcedRois.Add(forcedROI);
            }

            // convert the forced rois back to an xml blob to return
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            using (XmlTextWriter xw = new XmlTextWriter(sw))
            {
                ConvertRoisToXml(xw, lstForcedRois, origAreRoisScaledAsComp, origMotVecScaling);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Rotates ROIs in an XML blob appropriately based upon the specified mode
        /// </summary>
        /// <param name="origBlob"></param>
        /// <param name="rotateMode"></param>
        /// <param name="imageSize"></param>
        /// <returns></returns>
        public static string RotateROIsXmlBlob(LorraRex.QUAVIREX_log logger, string origBlob, RotateFlipType rotateMode, Size imageSize)
        {
            // Only pure rotations are accepted. The Right/Bottom swap and the point rotation below
            // handle rotations only, not mirrored flips.
            if (rotateMode != RotateFlipType.RotateNoneFlipNone &&
                rotateMode != RotateFlipType.Rotate90FlipNone &&
                rotateMode != RotateFlipType.Rotate180FlipNone &&
                rotateMode != RotateFlipType.Rotate270FlipNone)
            {
                throw new ArgumentException("Unexpected rotate mode specified");
            }

            List<Roi> origRois = null;
            bool origAreRoisScaledAsComp = false;
            MotionVectorScaling origMotVecScaling = null;
            using (StringReader srdr = new StringReader(origBlob))
            using (XmlTextReader xrdr = new XmlTextReader(srdr))
            {
                xrdr.XmlResolver = null;
                origRois = ConvertXmlToROIs(xrdr, out origAreRoisScaledAsComp, out origMotVecScaling);
            }

            List<Roi> rotRois = new List<Roi>();
            foreach (Roi origRoi in origRois)
            {
                // create the replacement ROI
                Roi rotRoi = DuplicateROI(origRoi, true);

                // fix up the anchor and moment point images
                rotRoi.AnchorImage = Helpers.RotatedPoint(origRoi.AnchorImage.Value, rotateMode, (SizeF)imageSize);
                // Both the anchor and size points are rotated within the original image size. For
                // Rotate90 on a 640x480 image, the result lies in a 480x640 frame. AnchorImage and
                // SizeImage must have values, or .Value throws.
                rotRoi.SizeImage = Helpers.RotatedPoint(origRoi.SizeImage.Value, rotateMode, (SizeF)imageSize);

                // reverse direction modes as necessary
                if (rotateMode == RotateFlipType.Rotate90FlipNone || rotateMode == RotateFlipType.Rotate270FlipNone)
                {
                    if (origRoi.CalculationMode == enROICalculationMode.Right)
                        rotRoi.CalculationMode = enROICalculationMode.Bottom;
                    else if (origRoi.CalculationMode == enROICalculationMode.Bottom)
                        rotRoi.CalculationMode = enROICalculationMode.Right;
                }

                // fix up the secondary calculation container
                if (rotRoi.CalculationContainer != null)
                {
                    // The calculation container is copied and bound to the new ROI before its data
                    // is rotated, so the original ROI's container is left untouched.
                    rotRoi.CalculationContainer = new ROICalcContainer(origRoi.CalculationContainer, rotRoi);
                    rotRoi.CalculationContainer.RotateData(logger, rotateMode, imageSize);
                }

                // add it to the processed list
                rotRois.Add(rotRoi);
            }

            // convert it back to an Xml blob
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            using (XmlTextWriter xw = new XmlTextWriter(sw))
            {
                ConvertRoisToXml(xw, rotRois, origAreRoisScaledAsComp, origMotVecScaling);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the number of rois in an xml document
        /// </summary>
        /// <param name="roiBlob"></param>
        /// <returns></returns>
        public static int GetXmlROIsCount(string roiBlob)
        {
            int ret = 0;
            if (roiBlob != null && roiBlob.Length > 0)
            {
                using (StringReader sr = new StringReader(roiBlob))
                using (XmlTextReader xr = new XmlTextReader(sr))
                {
                    xr.XmlResolver = null;
                    try
                    {
                        xr.Read();
                        // Only the header is read to get the count, without parsing any ROIs. The
                        // version, cultureName and numROIs elements must appear in this order.
                        if (!xr.IsStartElement("RoiSet"))
                        {
                            throw new Exception("RoiSet StartElement not found");
                        }
                        xr.ReadStartElement("RoiSet");
                        // errors are caught here so that an unreadable blob is
                        // reported as having "0" rois rather than throwing to the caller
                        if (Int32.Parse(xr.ReadElementString("version")) > version)
                        {
                            throw new Exception("Invalid RoiSet version");
                        }

                        // Get local culture
                        CultureInfo origCulture = (CultureInfo)(CultureInfo.CurrentCulture.Clone());
                        CultureInfo newCulture;
                        string recordedCultureName = xr.ReadElementString("cultureName");
                        if (recordedCultureName == origCulture.Name)
                        {
                            newCulture = origCulture;
                        }
                        else
                        {
                            // An unknown recorded culture name throws here, and the count falls
                            // back to 0.
                            newCulture = new CultureInfo(recordedCultureName);
                        }

                        // The stored numROIs value is returned as written. It is not checked
                        // against the number of ROI elements that follow.
                        ret = Int32.Parse(xr.ReadElementString("numROIs"));
                    }
                    catch (Exception ex)
                    {
						System.Diagnostics.Trace.WriteLine("AnnotationContainer.GetXmlROIsCount - Exception: " + ex.Message);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Attempt to merge target and source xml blobs - the source blob should overwrite the target.
        /// </summary>
        /// <param name="srcBlob"></param>
        /// <param name="tgtBlob"></param>
        /// <returns></returns>
        public static string MergeRoiXmlBlobs(string srcBlob, string tgtBlob)
        {
            List<Roi> tgtRois = new List<Roi>();
            List<Roi> srcRois = new List<Roi>();
            bool tgtRoisScaled = false;
            MotionVectorScaling tgtRoisMotVecScaling = null;

            if (tgtBlob != null && tgtBlob.Length > 0)
            {
                using (StringReader srdr = new StringReader(tgtBlob))
                using (XmlTextReader xrdr = new XmlTextReader(srdr))
                {
                    xrdr.XmlResolver = null;
                    tgtRois = ConvertXmlToROIs(xrdr, out tgtRoisScaled, out tgtRoisMotVecScaling);
                }
            }

            if (srcBlob != null && srcBlob.Length > 0)
            {
                using (StringReader srdr = new StringReader(srcBlob))
                using (XmlTextReader xrdr = new XmlTextReader(srdr))
                {
                    xrdr.XmlResolver = null;
                    bool srcRoisScaled;
                    MotionVectorScaling srcRoisMotVecScaling;
                    srcRois = ConvertXmlToROIs(xrdr, out srcRoisScaled, out srcRoisMotVecScaling);
                    if (tgtBlob == null || tgtBlob.Length <= 0)
                    {
                        tgtRoisScaled = srcRoisScaled;
                        tgtRoisMotVecScaling = srcRoisMotVecScaling;
                    }
                }
            }

            // Source ROIs lose their calculation results because their calculations belonged to
            // the source image. They are appended after all target ROIs.
            foreach (Roi srcRoi in srcRois)
            {
                srcRoi.CalculationContainer = null;
                srcRoi.CalculationState = ROICalcState.Uncalculated;

                bool bHasDupName = false;
                bool bHasDupDisplayName = false;

                foreach (Roi tgtRoi in tgtRois)
                {
                    if (srcRoi.Name == tgtRoi.Name)
                        bHasDupName = true;

                    // Don't rename if display name is blank, which will generate a ROI has invalid display name warning
                    if (srcRoi.DisplayName.Length > 0 && tgtRoi.DisplayName.Length > 0 && srcRoi.DisplayName == tgtRoi.DisplayName)
                        bHasDupDisplayName = true;
                }

                // The new name is checked against tgtRois, which grows with each appended source
                // ROI. A later source ROI therefore cannot take a name given to an earlier one.
                if (bHasDupName)
                    srcRoi.Name = SafeROIName(tgtRois);
                if (bHasDupDisplayName)
					System.Diagnostics.Trace.WriteLine("what about duplicate ROI names?");
				tgtRois.Add(srcRoi);
            }

            // convert the merged rois back to an xml file to return
            StringBuilder sb = new StringBuilder();
            using (StringWriter sw = new StringWriter(sb))
            using (XmlTextWriter xw = new XmlTextWriter(sw))
            {
                ConvertRoisToXml(xw, tgtRois, tgtRoisScaled, tgtRoisMotVecScaling);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Searches existing names and creates a new unique name for an ROI
        /// </summary>
        /// <param name="rList"></param>
        /// <returns></returns>
        public static string SafeROIName(List<Roi> rList)
        {
            // Names are tried from suffix 1 to 999, and the first free one wins. With the prefix
            // followed by 1 and 2 already taken, the prefix followed by 3 is returned. When all
            // 999 are taken, an exception is thrown. Only exact Name matches count.
            for (int i = 1; i < 1000; i++)
            {
                bool bGood = true;
                string strName = Resources.AnnotationSafeName_Roi + i.ToString();
                foreach (Roi r in rList)
                {
                    if (r.Name == strName)
                    {
                        bGood = false;
                        break;
                    }
                }
                if (bGood)
                    return strName;
            }
            throw new Exception("Could not generate safe roi name.");
        }

        #endregion

        #region Region Methods and properties

        /// <summary>
        /// Is the current region edited?
        /// </summary>
        public bool IsRegionDirty
        {
            get { return _regionDirty; }
        }

        /// <summary>
        /// Sets if there have been changes to the region
        /// </summary>
        /// <param name="dirty"></param>
        public void SetRegionDirty(bool dirty)
        {
            _regionDirty = dirty;
        }

        /// <summary>
        /// Gets the default sense to use when no annotations are drawn, or before the first one
        /// </summary>
        public enRegionSegmentSense GetDefaultRegionSense(enRegionSetType type)
        {
            // Each region set type keeps its own default sense. An unknown type throws rather than
            // falling back to a default.
            switch (type)
            {
                case enRegionSetType.Amplification:
                    return _defaultAmplificationRegionSense;
                case enRegionSetType.Mapping:
                    return _defaultMappingRegionSense;
                case enRegionSetType.Mapping_Uncal:
                    return _defaultMappingRegionSense_Uncal;
                default:
                    throw new ArgumentException("Unrecognized type specified");
            }
        }

        /// <summary>
        /// Sets the default sense to use when no annotations are drawn, or before the first one
        /// </summary>
        public void SetDefaultRegionSense(enRegionSetType type, enRegionSegmentSense defSense)
        {
            switch (type)
            {
                case enRegionSetType.Amplification:
                    // The dirty flag and the RegionChanged event fire only on a real change.
                    // Setting the same sense again raises no redraw.
                    if (_defaultAmplificationRegionSense != defSense)
                    {
                        _defaultAmplificationRegionSense = defSense;
                        _regionDirty = true;
                        RegionChanged?.Invoke(this, type);
                    }
                    break;
                case enRegionSetType.Mapping:
                    if (_defaultMappingRegionSense != defSense)
                    {
                        _defaultMappingRegionSense = defSense;
                        _regionDirty = true;
                        RegionChanged?.Invoke(this, type);
                    }
                    break;
                case enRegionSetType.Mapping_Uncal:
                    if (_defaultMappingRegionSense_Uncal != defSense)
                    {
                        _defaultMappingRegionSense_Uncal = defSense;
                        _regionDirty = true;
                        RegionChanged?.Invoke(this, type);
                    }
                    break;
                default:
                    throw new ArgumentException("Unrecognized type specified");
            }
        }

        /// <summary>
        /// Adds an image region to the container
        /// </summary>
        /// <param name="rs"></param>
        public virtual void AddRegionSegment(Annotation rs, enRegionSetType rsType)
        {
            // NOTE: This method to be invoked when loading from db/xml as well as for UI actions
            AddRegionSegment(rs, rsType, true, false);
        }

        public virtual void AddRegionSegment(Annotation rs, enRegionSetType rsType, bool canUndo)
        {
            AddRegionSegment(rs, rsType, canUndo, false);
        }

        public virtual void AddRegionSegment(Annotation rs, enRegionSetType rsType, bool canUndo, bool isPaste)
        {
            // The container is assigned before naming and positioning because both may read
            // container state. The segment is in the list before PositionAnnotation and the event
            // run.
            rs.Container = this;
            UniqueAnnotationName(rs);
            ListRSegsForType(rsType).Add(rs);
            PositionAnnotation(rs);
            _regionDirty = true;
            _dirty = true;

            // raise the invalidate event
            RegionChanged?.Invoke(this, rsType);
        }

        public List<Annotation> GetRegionSegments(enRegionSetType rsType)
        {
            return ListRSegsForType(rsType);
        }

        public List<Annotation> GetAnnotationsAndRegionSegments()
        {
            List<Annotation> retList = new List<Annotation>();
            foreach (Annotation annotation in _listAnnotations)
                retList.Add(annotation);

            // segments of all region set types
            foreach (Annotation annotation in _listAmpRegSegs)
                retList.Add(annotation);
            foreach (Annotation annotation in _listMapRegSegs)
                retList.Add(annotation);
            foreach (Annotation annotation in _listMapRegSegs_Uncal)
                retList.Add(annotation);
            return retList;
        }

        /// <summary>
        /// Find region segment with specified name in lists
        /// </summary>
        public Annotation LocateRegionSegment(string name)
        {
            // Lists are searched Amplification, then Mapping, then Mapping_Uncal. When the same
            // name exists in more than one list, the first match wins.
            foreach (Annotation curAnn in _listAmpRegSegs)
            {
                if (curAnn.Name == name)
                    return curAnn;
            }
            foreach (Annotation curAnn in _listMapRegSegs)
            {
                if (curAnn.Name == name)
                    return curAnn;
            }
            foreach (Annotation curAnn in _listMapRegSegs_Uncal)
            {
                if (curAnn.Name == name)
                    return curAnn;
            }
            return null;
        }

        /// <summary>
        /// Adds a list of region segments to the container
        /// </summary>
        public void AddRegionSegments(List<Annotation> rsList, enRegionSetType rsType, bool canUndo, bool isPaste)
        {
            foreach (Annotation annotation in rsList)
            {
                // Copies are added and the caller's annotations are left unchanged, so a pasted
                // list can be reused. _dirty is not set here, unlike the single add.
                Annotation copy = annotation.Replicate();
                copy.Container = this;
                UniqueAnnotationName(copy);
                ListRSegsForType(rsType).Add(copy);
                PositionAnnotation(copy);
            }
            _regionDirty = true;
            RegionChanged?.Invoke(this, rsType);
        }

        /// <summary>
        /// Removes all image regions from the container
        /// </summary>
        public void ClearRegion(enRegionSetType rsType)
        {
            ClearRegionSegments(rsType);
        }

        /// <summary>
        /// Removes all region segments from the container
        /// </summary>
        public void ClearRegionSegments(enRegionSetType rsType)
        {
            // The active segment is captured before clearing. The deactivation event then fires
            // only if something was active.
            Annotation activeAnn = GetActiveRegionSegment(rsType);
            _dirty = true;
            ListRSegsForType(rsType).Clear();
            _regionDirty = true;

            // update the active rs
            if (activeAnn != null && RegionActiveSegmentChanged != null)
                RegionActiveSegmentChanged(this, _regionEditActiveType, null);

            if (RegionChanged != null)
                RegionChanged(this, rsType);
        }

        /// <summary>
        /// Tells whether current region has image segments
        /// </summary>
        public bool RegionSegmentsPresent(enRegionSetType rsType)
        {
            List<Annotation> rsList = ListRSegsForType(rsType);
            if (rsList == null || rsList.Count <= 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Tells number of image segments in current region
        /// </summary>
        public int RegionSegmentsCount(enRegionSetType rsType)
        {
            List<Annotation> rsList = ListRSegsForType(rsType);
            if (rsList == null)
                return 0;
            else
                return rsList.Count;
        }

        /// <summary>
        /// Removes the input region segment from the container
        /// </summary>
        public void RemoveRegionSegment(Annotation r, enRegionSetType rsType, bool deactivate)
        {
            ListRSegsForType(rsType).Remove(r);
            _dirty = true;
            _regionDirty = true;

            // tell client the active segment changed
            if (deactivate && r.Active && RegionActiveSegmentChanged != null)
                RegionActiveSegmentChanged(this, _regionEditActiveType, null);

            // invalidates since segment removed
            RegionChanged?.Invoke(this, rsType);
        }

        /// <summary>
        /// Gets a reference to the active region segment
        /// </summary>
        public Annotation GetActiveRegionSegment(enRegionSetType rsType)
        {
            // The first active segment found is returned, and the method assumes at most one is
            // active.
            foreach (Annotation curR in ListRSegsForType(rsType))
            {
                if (curR.Active)
                    return curR;
            }
            return null;
        }

        /// <summary>
        /// Returns whether the user is currently editing the region segments (rather than ROIs)
        /// </summary>
        public bool IsRegionEditActive
        {
            get { return _regionEditActive; }
        }

        public enRegionSetType RegionEditActiveType
        {
            get { return _regionEditActiveType; }
        }

        /// <summary>
        /// Sets whether the user is currently editing the region segments (rather than ROIs)
        /// </summary>
        public void SetRegionEditActive(bool active, enRegionSetType rsType, bool isShapeMode = true)
        {
            _regionEditActive = active;
            _regionEditActiveType = rsType;
            // Leaving shape mode clears the active segment before listeners are told about the
            // edit-state change.
            if (!isShapeMode)
                ActivateRegionSegment((Annotation)null);
            RegionEditChanged?.Invoke(this, _regionEditActive, _regionEditActiveType);
        }

        /// <summary>
        /// indicates if the region set matches what is in the recording's db
        /// </summary>
        public bool RegionSetMatchesDb(enRegionSetType rsType)
        {
            if (_recording != null)
            {
                string strExist = string.Empty;
                StringBuilder sb = new StringBuilder();
                using (StringWriter sw = new StringWriter(sb))
                using (XmlTextWriter xw = new XmlTextWriter(sw))
                {
                    RegionSetToXml(xw, rsType);
                }
                strExist = sb.ToString();

                // The comparison is on the exact serialized text, including the current culture
                // name. Identical segments saved under a different culture therefore report a
                // mismatch. Without a recording, the result is always false.
                if (rsType == enRegionSetType.Amplification)
                    return _recording.AmpRegionXML == strExist;
                else if (rsType == enRegionSetType.Mapping)
                    return _recording.MapRegionXML == strExist;
                else if (rsType == enRegionSetType.Mapping_Uncal)
                    return _recording.MapRegionUncalXML == strExist;
            }
            return false;
        }

        /// <summary>
        /// Stores the given region set to the recording's DB.
        /// </summary>
        public void StoreRegionSetToDb(enRegionSetType rsType)
        {
            if (_recording != null)
            {
                // get the strings to store
                string strExist = string.Empty;
                StringBuilder sb = new StringBuilder();
                using (StringWriter sw = new StringWriter(sb))
                using (XmlTextWriter xw = new XmlTextWriter(sw))
                {
                    RegionSetToXml(xw, rsType);
                }

                // Set the xml blob from the string buider
                strExist = sb.ToString();
                // Only the blob for the given type is replaced. Update is called even when the
                // text is unchanged, unlike StoreROIsToDb.
                if (rsType == enRegionSetType.Amplification)
                    _recording.AmpRegionXML = strExist;
                else if (rsType == enRegionSetType.Mapping)
                    _recording.MapRegionXML = strExist;
                else if (rsType == enRegionSetType.Mapping_Uncal)
                    _recording.MapRegionUncalXML = strExist;
                _recording.Update();
            }
            // The dirty flag is cleared even without a recording, so changes made with no
            // recording attached are treated as saved.
            _regionDirty = false;
        }

        /// <summary>
        /// Loads the annotation container for the given region set type from the db
        /// </summary>
        /// <returns></returns>
        public bool LoadRegionSetFromDb(enRegionSetType rsType)
        {
            bool success = true;
            if (_recording != null)
            {
                string sXml = null;
                if (rsType == enRegionSetType.Amplification)
                    sXml = _recording.AmpRegionXML;
                else if (rsType == enRegionSetType.Mapping)
                    sXml = _recording.MapRegionXML;
                else if (rsType == enRegionSetType.Mapping_Uncal)
                    sXml = _recording.MapRegionUncalXML;

                if (sXml != null && sXml.Length > 0)
                {
                    try
                    {
                        using (StringReader sr = new StringReader(sXml))
                        using (XmlTextReader xr = new XmlTextReader(sr))
                        {
                            xr.XmlResolver = null;
                            RegionSetFromXml(xr, rsType);
                        }
                    }
                    catch (Exception)
                    {
                        success = false;
                    }
                }
            }
            // The dirty flag is cleared and an active-segment change to null is raised on every
            // call, including a failed parse or a missing recording. Listeners should drop any
            // selection they hold.
            _regionDirty = false;
            RegionActiveSegmentChanged?.Invoke(this, rsType, null);
            return success;
        }

        /// <summary>
        /// Stores the current region set to an xml blob that can be stored in the DB
        /// </summary>
        public void RegionSetToXml(XmlTextWriter xw, enRegionSetType rsType)
        {
            List<Annotation> listRSegs = ListRSegsForType(rsType);
            RegionSetToXml(xw, rsType, listRSegs, false);
        }

        /// <summary>
        /// Stores the current region set to an xml blob that can be stored in the DB
        /// </summary>
        public void RegionSetToXml(XmlTextWriter xw, enRegionSetType rsType, List<Annotation> listRSegs, bool removeSegObs = false)
        {
            try
            {
                // The element order here is the order RegionSetFromXml reads: version,
                // cultureName, regSetType, defaultSense, numSegments, the segments, then the flag.
                // Reordering or inserting an element needs a matching reader change and a new
                // regSetVersion.
                xw.WriteStartElement("AnalysisRegion"); //reg set (xml blob)
                xw.WriteElementString("version", regSetVersion.ToString());
                // The writer's culture name is stored so the reader can parse numbers that each
                // segment formats under the current culture.
                xw.WriteElementString("cultureName", CultureInfo.CurrentCulture.Name);
                xw.WriteElementString("regSetType", ((int)rsType).ToString());

                // Default sense applies to case where no segments drawn/loaded
                if (rsType == enRegionSetType.Amplification)
                    xw.WriteElementString("defaultSense", ((int)_defaultAmplificationRegionSense).ToString());
                else if (rsType == enRegionSetType.Mapping)
                    xw.WriteElementString("defaultSense", ((int)_defaultMappingRegionSense).ToString());
                else // Mapping_Uncal
                    xw.WriteElementString("defaultSense", ((int)_defaultMappingRegionSense_Uncal).ToString());

                // Write each of the region segments
                xw.WriteElementString("numSegments", listRSegs.Count.ToString());
                // The numSegments count written above must equal the number of segment elements,
                // because the reader loops on that count.
                for (int i = 0; i < listRSegs.Count; i++)
                {
                    listRSegs[i].ToXml(xw);
                }

                // If there are going to be no segments in the reg set, set to false since parts of this blob is used for the empty state
                if (removeSegObs)
                {
                    // With removeSegObs, a single UseSegObjsForAmpRegion element set to false is
                    // written and the set is closed early, skipping the per-type flags below.
                    xw.WriteElementString("UseSegObjsForAmpRegion", false.ToString());
                    xw.WriteEndElement();
                    return;
                }

                // Seg objs flags for analysis types (amp vs map vs map_uncal)
                if (rsType == enRegionSetType.Amplification)
                    xw.WriteElementString("UseSegObjsForAmpRegion", _imageControl.UseSegmnetedObjectsAsAmpRegion.ToString());
                if (rsType == enRegionSetType.Mapping)
                    xw.WriteElementString("UseSegObjsForMapRegion", _imageControl.UseSegmnetedObjectsAsMapRegion.ToString());
                if (rsType == enRegionSetType.Mapping_Uncal)
                    xw.WriteElementString("UseSegObjsForMapRegionUncal", _imageControl.UseSegmnetedObjectsAsMapRegionUncal.ToString());

                xw.WriteEndElement(); // reg set blob
            }
            catch (Exception ex)
            {
                // Any write failure is rethrown wrapped, keeping the original exception as
                // InnerException.
                throw new Exception("Exception in AnnotationContainer.AmpRegionToXml: ", ex);
            }
        }

        /// <summary>
        /// Loads the current region set from blob stored in the DB
        /// </summary>
        public void RegionSetFromXml(XmlTextReader xr, enRegionSetType type)
        {
            try
            {
                // Start region set blob
                xr.Read();
                xr.IsStartElement("AnalysisRegion"); //reg set (xml blob)
                xr.ReadStartElement("AnalysisRegion");

                int rsVer = Int32.Parse(xr.ReadElementString("version"));
                // A blob written by a newer format version is rejected instead of being read with
                // the wrong element layout.
                if (rsVer > regSetVersion)
                {
                    throw new Exception("Invalid region set version");
                }

                // Get local culture
                CultureInfo origCulture = (CultureInfo)(CultureInfo.CurrentCulture.Clone());
                CultureInfo newCulture;
                // The recorded culture is used to parse segment numbers, so decimals written under
                // one culture read back correctly under another. The same culture is reused when
                // the names match, which avoids building a new CultureInfo.
                string recordedCultureName = xr.ReadElementString("cultureName");
                if (recordedCultureName == origCulture.Name)
                {
                    newCulture = origCulture;
                }
                else
                {
                    newCulture = new CultureInfo(recordedCultureName);
                }

                // check that the region set type on disk matches the type it was saved as - should not happen ever, but good as a warning
                enRegionSetType rsTypeOnDisk = enRegionSetType.Amplification;
                // The regSetType element exists only from version 3. Older blobs are read as
                // Amplification, and the stored default sense and segments are then applied to the
                // Amplification set whatever type was asked for.
                if (rsVer >= 3)
                {
                    rsTypeOnDisk = (enRegionSetType)Int32.Parse(xr.ReadElementString("regSetType"));
                    // A stored type that differs from the requested type aborts the load before
                    // any state is changed.
                    if (rsTypeOnDisk != type)
                    {
                        throw new Exception("Invalid region set type");
                    }
                }

                // Load the defualt sense for regions sets
                if (rsTypeOnDisk == enRegionSetType.Amplification)
                    _defaultAmplificationRegionSense = (enRegionSegmentSense)Int32.Parse(xr.ReadElementString("defaultSense"));
                else if (rsTypeOnDisk == enRegionSetType.Mapping)
                    _defaultMappingRegionSense = (enRegionSegmentSense)Int32.Parse(xr.ReadElementString("defaultSense"));
                else if (rsTypeOnDisk == enRegionSetType.Mapping_Uncal)
                    _defaultMappingRegionSense_Uncal = (enRegionSegmentSense)Int32.Parse(xr.ReadElementString("defaultSense"));

                // clear the segments of this region set before loading
                List<Annotation> listRSegs = ListRSegsForType(rsTypeOnDisk);
                // The target list is cleared before segments are read. If an element fails
                // partway, the segments read so far remain and the rest are lost.
                listRSegs.Clear();

                // Load each of the region segments that exist
                int numberSegs = Int32.Parse(xr.ReadElementString("numSegments"));
                Annotation rs = null;
                for (int i = 0; i < numberSegs; i++)
                {
                    // Version 1 blobs store segments in the old layout. Each one is converted to
                    // the current Ellipse, Rectangle or Polygon segment type, with Circle mapped
                    // to an ellipse and Square mapped to a rectangle.
                    if (rsVer == 1)
                    {
                        OrigRegionSegment orig = OrigRegionSegment.FromXml(xr, newCulture);
                        switch (orig.Type)
                        {
                            case enRegionSegmentType.Circle:
                                rs = new EllipseRegionSegment(orig.Location, orig.Size, orig.Sense);
                                break;
                            case enRegionSegmentType.Square:
                                rs = new RectangleRegionSegment(orig.Location, orig.Size, orig.Sense);
                                break;
                            case enRegionSegmentType.Quadrilateral: // should only be one of these
                                {
                                    // Quadrilateral points are copied into a float array because
                                    // PolygonRegionSegment takes PointF.
                                    PointF[] pf = new PointF[orig.ImagePoints.Length];
                                    for (int ptIdx = 0; ptIdx < orig.ImagePoints.Length; ptIdx++)
                                        pf[ptIdx] = new PointF((float)orig.ImagePoints[ptIdx].X, (float)orig.ImagePoints[ptIdx].Y);
                                    rs = new PolygonRegionSegment(pf, orig.Sense);
                                }
                                break;
                        }
                    }
                    else
                    {
                        rs = Annotation.FromXml(xr, newCulture);
                    }

                    // Null segments are not added, so later code never sees a null entry in the
                    // list.
                    if (rs != null) // just in case previously saved region contained null/empty region segments that hit this point in loading
                    {
                        // The unique name is assigned before the segment joins the list. Segments
                        // are later found by name, for example in LocateRegionSegment.
                        UniqueAnnotationName(rs); // for unique indexing of the names
                        rs.Container = this;
                        listRSegs.Add(rs);
                    }
                }

                // implement the flag for whether seg objs should be used as a region
                // older region set versions do not contain this element
                if (rsVer >= 4)
                {
                    // An empty set (EmptyRegionSetXml) holds UseSegObjsForAmpRegion whatever its type.
                    if (rsTypeOnDisk != enRegionSetType.Amplification && xr.IsStartElement("UseSegObjsForAmpRegion"))
                        xr.Skip();
                    else if (rsTypeOnDisk == enRegionSetType.Amplification)
                        _imageControl.UseSegmnetedObjectsAsAmpRegion = Boolean.Parse(xr.ReadElementString("UseSegObjsForAmpRegion"));
                    else if (rsTypeOnDisk == enRegionSetType.Mapping)
                        _imageControl.UseSegmnetedObjectsAsMapRegion = Boolean.Parse(xr.ReadElementString("UseSegObjsForMapRegion"));
                    else // Mapping_Uncal
                        _imageControl.UseSegmnetedObjectsAsMapRegionUncal = Boolean.Parse(xr.ReadElementString("UseSegObjsForMapRegionUncal"));
                }

                // The reader must end exactly at the AnalysisRegion end tag. This relies on every
                // element above having been read in the order RegionSetToXml writes them.
                xr.ReadEndElement(); // End region set - AnalysisRegion
            }
            catch (Exception ex)
            {
                throw new Exception("Exception in AnnotationContainer.RegionSetFromXml: ", ex);
            }
        }

        /// <summary>
        /// Computes the included and excluded regions from a list of region segments and a default sense
        /// </summary>
        public bool ComputeImageRegions(enRegionSetType rsType, int imageWidth, int imageHeight, out Region regInclude, out Region regExclude)
        {
            regInclude = null;
            regExclude = null;

            // Make sure the image is not smaller than a pixel in either dimension
            if (imageWidth <= 0 || imageHeight <= 0)
                return false;

            List<Annotation> listRSegs = ListRSegsForType(rsType);
            // While region editing is active, an empty segment list still yields regions built
            // from the default sense alone. This lets the default be shown before anything is
            // drawn. Outside editing, an empty list returns false and both regions stay null.
            if (!IsRegionEditActive && (listRSegs == null || listRSegs.Count <= 0))
                return false;

            // Create the two regions
            Rectangle rectImage = new Rectangle(0, 0, imageWidth, imageHeight);
            regInclude = new Region(rectImage);
            regInclude.MakeEmpty();
            regExclude = new Region(rectImage);
            regExclude.MakeEmpty();
            GraphicsPath gp = new GraphicsPath();
            gp.AddRectangle(rectImage);

            // The default sense sets the base layer for the whole image. With Include the full
            // rectangle starts as included, and each drawn segment then cuts an exclusion out of
            // it. Any value other than Include or Exclude is treated as Exclude here.
            switch (GetDefaultRegionSense(rsType))
            {
                case enRegionSegmentSense.Include:
                    regInclude.Union(gp);
                    break;
                case enRegionSegmentSense.Exclude:
                    regExclude.Union(gp);
                    break;
                default:
                    regExclude.Union(gp);
                    break;
            }
            gp.Dispose();

            // Compute the region segment layers
            enRegionSegmentSense defSense;
            // Segments always take the sense opposite to the default. With default Exclude, a
            // 100x50 rectangle segment becomes the only included area and the rest of the image
            // stays excluded. This switch must stay in step with the one above, or segments would
            // add to the base layer instead of cutting into it.
            switch (GetDefaultRegionSense(rsType))
            {
                case enRegionSegmentSense.Include:
                    defSense = enRegionSegmentSense.Exclude;
                    break;
                case enRegionSegmentSense.Exclude:
                    defSense = enRegionSegmentSense.Include;
                    break;
                default:
                    defSense = enRegionSegmentSense.Include;
                    break;
            }

            if (listRSegs != null)
            {
                foreach (Annotation rs in listRSegs)
                {
                    gp = new GraphicsPath();

                    RectangleRegionSegment rectRS = rs as RectangleRegionSegment;
                    EllipseRegionSegment ellipRS = rs as EllipseRegionSegment;
                    PolygonRegionSegment polyRS = rs as PolygonRegionSegment;

                    // Get size, check, and add appropriate shape for segment
                    if (rectRS != null)
                    {
                        if (!rectRS.IsLargeEnough)
                            continue;
                        gp.AddRectangle(rectRS.ImageRectangle);
                    }
                    else if (ellipRS != null)
                    {
                        if (!ellipRS.IsLargeEnough)
                            continue;
                        gp.AddEllipse(ellipRS.ImageRectangle);
                    }
                    else if (polyRS != null)
                    {
                        // Undersized segments are skipped entirely and change neither region. A
                        // polygon also needs at least 3 points to enclose an area.
                        if (!polyRS.IsLargeEnough || polyRS.PointsImage.Length < 3)
                            continue;
                        gp.AddPolygon(polyRS.PointsImage);
                    }

                    // Segments take the sense opposite to the default
                    if (defSense == enRegionSegmentSense.Include)
                    {
                        regInclude.Union(gp);
                        regExclude.Exclude(gp);
                    }
                    else
                    {
                        regInclude.Exclude(gp);
                        regExclude.Union(gp);
                    }
                    gp.Dispose();
                }
            }

            return true;
        }

        public void DrawRegionScreen(Graphics g, enRegionSetType rsType, Color colInclude, Color colExclude)
        {
            List<Annotation> listRSegs = ListRSegsForType(rsType);
            if (!IsRegionEditActive && (listRSegs == null || listRSegs.Count <= 0))
                return;

            // The screen overlay works in the clip bounds of the Graphics rather than the image
            // size, so the default layer covers exactly the area being painted.
            RectangleF rf = g.ClipBounds;

            // Create the two regions
            Region regInclude = new Region(rf);
            regInclude.MakeEmpty();
            Region regExclude = new Region(rf);
            regExclude.MakeEmpty();
            GraphicsPath gp = new GraphicsPath();
            gp.AddRectangle(rf);

            switch (GetDefaultRegionSense(rsType))
            {
                case enRegionSegmentSense.Include:
                    regInclude.Union(gp);
                    break;
                case enRegionSegmentSense.Exclude:
                    regExclude.Union(gp);
                    break;
                default:
                    regExclude.Union(gp);
                    break;
            }
            gp.Dispose();

            // Compute the region segment layers
            enRegionSegmentSense defSense;
            switch (GetDefaultRegionSense(rsType))
            {
                case enRegionSegmentSense.Include:
                    defSense = enRegionSegmentSense.Exclude;
                    break;
                case enRegionSegmentSense.Exclude:
                    defSense = enRegionSegmentSense.Include;
                    break;
                default:
                    defSense = enRegionSegmentSense.Include;
                    break;
            }

            if (listRSegs != null)
            {
                foreach (Annotation rs in listRSegs)
                {
                    gp = new GraphicsPath();

                    RectangleRegionSegment rectRS = rs as RectangleRegionSegment;
                    EllipseRegionSegment ellipRS = rs as EllipseRegionSegment;
                    PolygonRegionSegment polyRS = rs as PolygonRegionSegment;

                    // Get size, check, and add appropriate shape for segment
                    if (rectRS != null)
                    {
                        if (!rectRS.IsLargeEnough)
                            continue;
                        gp.AddRectangle(rectRS.ScreenRectangle);
                    }
                    else if (ellipRS != null)
                    {
                        if (!ellipRS.IsLargeEnough)
                            continue;
                        gp.AddEllipse(ellipRS.ScreenRectangle);
                    }
                    else if (polyRS != null)
                    {
                        if (!polyRS.IsLargeEnough)
                            continue;

                        // While a polygon is still being drawn, its screen points are rebuilt from
                        // the image points on every paint, so the overlay follows the points that
                        // have been added. ImageToDisplay is expected to return a value for each
                        // point here.
                        if (polyRS.Creating)
                        {
                            polyRS.PointsScreen = new PointF[polyRS.PointsImage.Length];
                            for (UInt32 i = 0; i < polyRS.PointsImage.Length; i++)
                                polyRS.PointsScreen[i] = _targetControl.ImageToDisplay(polyRS.PointsImage[i]).Value;
                        }

                        if (polyRS.PointsScreen.Length < 3)
                            continue;

                        gp.AddPolygon(polyRS.PointsScreen);
                    }

                    // Segments take the sense opposite to the default
                    if (defSense == enRegionSegmentSense.Include)
                    {
                        regInclude.Union(gp);
                        regExclude.Exclude(gp);
                    }
                    else
                    {
                        regInclude.Exclude(gp);
                        regExclude.Union(gp);
                    }
                    gp.Dispose();
                }
                // These brushes are created only when a segment list exists. With a null list,
                // nothing is filled at all.
                using (SolidBrush sbInclude = new SolidBrush(colInclude))
                using (SolidBrush sbExclude = new SolidBrush(colExclude))
                {
                    // Filling is skipped when a region is empty for this Graphics, which avoids a
                    // pointless fill call.
                    if (!regInclude.IsEmpty(g))
                        g.FillRegion(sbInclude, regInclude);
                    if (!regExclude.IsEmpty(g))
                        g.FillRegion(sbExclude, regExclude);
                }
            }
            regInclude.Dispose();
            regExclude.Dispose();
        }

        /// <summary>
        /// Returns a byte array mask (0 is exclude, 255 is include) that is imagewidth x imageHeight
        /// </summary>
        public byte[] ComputeRegionMask(enRegionSetType rsType, int imageWidth, int imageHeight)
        {
            Region regInclude, regExclude;

            // Compute the include and exclude regions using the default and segment senses
            if (!ComputeImageRegions(rsType, imageWidth, imageHeight, out regInclude, out regExclude))
                return null;

            // The bitmap is sized to the image, so the mask holds imageWidth times imageHeight
            // entries.
            Bitmap bmpMask = new Bitmap(imageWidth, imageHeight);
            Rectangle rectImage = new Rectangle(0, 0, bmpMask.Width, bmpMask.Height);
            // The mask is built from the include region only. The bitmap is first filled with the
            // transparent exclude colour, so every pixel outside regInclude stays 0 whatever
            // regExclude holds. ImageMask is expected to map the white, opaque include pixels to
            // 255.
            Color colExclude = Color.FromArgb(0, 0, 0, 0);
            Color colInclude = Color.FromArgb(255, 255, 255, 255);
            SolidBrush sbExclude;
            SolidBrush sbInclude;

            using (Graphics g = Graphics.FromImage(bmpMask))
            {
                sbExclude = new SolidBrush(colExclude);
                sbInclude = new SolidBrush(colInclude);

                g.FillRectangle(sbExclude, rectImage);
                g.FillRegion(sbInclude, regInclude);
            }

            // Convert colors back to mask
            byte[] mask = ImageAccess.ImageFileAccess.ImageMask(bmpMask);
            sbExclude.Dispose();
            sbInclude.Dispose();
            bmpMask.Dispose();
            regInclude.Dispose();
            regExclude.Dispose();
            return mask;
        }

        #endregion

        #region Distance Markers methods and properties

        public virtual void AddDistMarker(Annotation rs)
        {
            // NOTE: This method to be invoked when loading from db/xml as well as for UI actions
            AddDistMarker(rs, true, false);
        }

        public virtual void AddDistMarker(Annotation lc, bool canUndo)
        {
            AddDistMarker(lc, canUndo, false);
        }

        public virtual void AddDistMarker(Annotation dm, bool canUndo, bool isPaste)
        {
            // The container is set before naming, as for region segments. DistMarkerAdded fires
            // before the general DistMarkersChanged event, so handlers of the second already see
            // the new marker.
            dm.Container = this;
            UniqueAnnotationName(dm);
            _listDistMarkers.Add(dm);
            PositionAnnotation(dm);
            _distMarkersDirty = true;
            _dirty = true;

            DistMarkerAdded?.Invoke(this, dm);
            DistMarkersChanged?.Invoke(this);
        }

        #endregion
    }
}
