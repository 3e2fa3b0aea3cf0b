/*
 * Manages which annotation, ROI or region segment is active, and the naming, undo, display-name
 * and motion-vector scaling state that goes with activation. ActivateAnnotation is the hub. It
 * deactivates every other item and drops invalid ones. It takes an undo snapshot of an ROI being
 * activated, and for transient ROIs it moves the ROI to the current frame's tracked position
 * before raising the change events. UndoRoiChanges puts that snapshot back and reactivates it.
 * Name helpers keep internal names unique across every annotation list, and give ROIs display
 * names from the shared settings' prefix and scheme. MotionVectorScaleFactor caches its result
 * until the scaling object reports a later change.
 */
namespace QUAVIREX.Shared.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using QUAVIREX.Calculations;
    using QUAVIREX.Common;
    using QUAVIREX.AutoAssetAlarm;
    using QUAVIREX.Segmentation;
    using ImageAccess;

    public partial class AnnotationContainer
    {
        /// <summary>
        /// Does nothing unless annotation editing is active; otherwise it raises
        /// SecondaryRoiRefresh with this container as the only argument.
        /// </summary>
        public void RefreshSecondaryROI()
        {
          if (!IsAnnotationEditActive)
            return;

          // fire the event to let the user control refresh a secondary ROI
          if (null != SecondaryRoiRefresh)
            SecondaryRoiRefresh(this);
        }

        // forward key presses from external sources that we want to appear in annotation dialogs
        public void ProcessExternalKeyDown(object sender, KeyEventArgs e)
        {
            // make sure the annotation properties dialog is visible
            if (IsAnnotationEditActive)
            {
                // Each visible dialog gets the same key event in turn, so more than one dialog can
                // handle one key press. Nothing is forwarded while annotation editing is inactive.
                if ((_annotationPropertiesDlg != null) && (_annotationPropertiesDlg.Visible == true))
                {
                    _annotationPropertiesDlg.AnnotationPropertiesDialog_KeyDown(sender, e);
                }

                if ((_textAnnotationPropertiesDlg != null) && (_textAnnotationPropertiesDlg.Visible == true))
                {
                    _textAnnotationPropertiesDlg.TextAnnotationPropertiesDialog_KeyDown(sender, e);
                }

                if ((_roiPropertiesDlg != null) && (_roiPropertiesDlg.Visible == true))
                {
                    _roiPropertiesDlg.RoiPropertiesDialog_KeyDown(sender, e);
                }
            }
        }

        /// <summary>
        /// Tells every visible properties dialog, including the ROI array dialog, that the
        /// annotation was changed elsewhere so it can reload its values; only runs while annotation
        /// editing is active.
        /// </summary>
        public void ProcessExternalAnnotationChange()
        {
            // make sure the annotation properties dialog is visible
            if (IsAnnotationEditActive)
            {
                if ((_annotationPropertiesDlg != null) && (_annotationPropertiesDlg.Visible == true))
                {
                    _annotationPropertiesDlg.ExternValueChanged();
                }

                if ((_textAnnotationPropertiesDlg != null) && (_textAnnotationPropertiesDlg.Visible == true))
                {
                    _textAnnotationPropertiesDlg.ExternValueChanged();
                }

                if ((_roiPropertiesDlg != null) && (_roiPropertiesDlg.Visible == true))
                {
                    _roiPropertiesDlg.ExternValueChanged();
                }

                if ((_roiArrayPropertiesDlg != null) && (_roiArrayPropertiesDlg.Visible == true))
                {
                    _roiArrayPropertiesDlg.ExternValueChanged();
                }
            }
        }

        // ---------- Undo-Redo inline editing ---------- //

        public bool RoiUndoPermitted
        {
            // Reads and writes the same _roiUndoPermitted field as ROIUndoPermitted below, so
            // setting either changes both. ActivateAnnotation reads it to decide whether to
            // snapshot an ROI for undo.
            get
            {
                return _roiUndoPermitted;
            }
            set
            {
                _roiUndoPermitted = value;
            }
        }

        /// <summary>
        /// True only when a snapshot exists and r is the active ROI with the snapshot's name and
        /// still needs recalculation. A null r or an inactive one gives false.
        /// </summary>
        public bool CanUndoRoiChanges(Roi r)
        {
            return (_originalRoi != null && r != null && r.Active &&
                r.Name == _originalRoi.Name && r.CalculationNeeded == true);
        }

        /// <summary>
        /// Reports the current AddROIAllowed and DuplicateAllROIsAllowed values to listeners after
        /// the ROI list grows or shrinks.
        /// </summary>
        private void NotifyRoiCountChange()
        {
            RoiAddAllowedChanged?.Invoke(this, this.AddROIAllowed, this.DuplicateAllROIsAllowed);
        }

        /// <summary>
        /// Restores the ROI saved by ActivateAnnotation in place of the active ROI with the same
        /// name. It returns false when there is no snapshot, ur is null or inactive, the names
        /// differ, or no active list entry has that name. Unlike CanUndoRoiChanges, it does not
        /// check CalculationNeeded.
        /// </summary>
        public bool UndoRoiChanges(Roi ur)
        {
            if (_originalRoi == null || ur == null || ur.Active == false || (ur.Name != _originalRoi.Name))
            {
                return false;
            }

            // Only the first active ROI with the matching name is replaced; the loop returns right
            // after it.
            for (int i = 0; i < _listROIs.Count; i++)
            {
                Roi r = _listROIs[i];

                if (r.Name == ur.Name && r.Active)
                {
                    // The snapshot goes back at the same index, so the ROI keeps its place in the
                    // list order.
                    _listROIs.RemoveAt(i);
                    _listROIs.Insert(i, _originalRoi);

                    // Cleared before ActivateAnnotation runs below, which takes a fresh snapshot
                    // of the restored ROI if undo is still permitted.
                    _originalRoi = null;

                    if (_originalRoiPlots != null)
                    {
                        foreach (PlotAnnotation pa in _originalRoiPlots)
                        {
                            // Make sure that we're not
                            // adding any duplicate annots.
                            for (int j = 0; j < _listAnnotations.Count; j++)
                            {
                                // Any plot annotation already carrying a saved plot's name is
                                // removed first, so the re-added plot doesn't appear twice.
                                if (_listAnnotations[j] is PlotAnnotation)
                                {
                                    if (_listAnnotations[j].Name == pa.Name)
                                    {
                                        _listAnnotations.RemoveAt(j);
                                        // Steps back so the element that shifted into slot j after
                                        // RemoveAt is also checked.
                                        j--;
                                    }
                                }
                            }

                            // Points the saved plot at the restored ROI object, which replaced the
                            // edited one in the list.
                            pa.RegionOfInterest = _listROIs[i];
                            _listAnnotations.Add(pa);
                        }

                        AnnotationsChanged?.Invoke(this);

                        _originalRoiPlots = null;
                    }

                    // Makes the restored ROI the active one. This deactivates the others, raises
                    // the activation events and takes a new snapshot. ActivateAnnotation throws if
                    // region editing is active.
                    ActivateAnnotation(_listROIs[i]);

                    NotifyRoiCountChange();

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Second accessor over _roiUndoPermitted; it behaves exactly like RoiUndoPermitted.
        /// </summary>
        public bool ROIUndoPermitted
        {
            get
            {
                return _roiUndoPermitted;
            }
            set
            {
                _roiUndoPermitted = value;
            }
        }

        /// <summary>
        /// Passes through to the image control's flag with no null check, unlike ShowRoiNames and
        /// ShowRoiData, which test _imageControl first.
        /// </summary>
        public bool AcquisitionROIsActive
        {
            get
            {
                return _imageControl.AcquisitionROIsActive;
            }
        }
        /// <summary>
        /// With no shared settings this is always false. In the modal app it follows
        /// ShowModalRoiNames alone. With an image control it also needs the app to be neither
        /// MM_APPNAME nor MIE_APPNAME, and either a non-acquisition ROI style or active acquisition
        /// ROIs. Without an image control it is just the ShowRoiNames setting.
        /// </summary>
        public bool ShowRoiNames
        {
            get
            {
                if (MOD_APPNAME.Equals(AppId, StringComparison.OrdinalIgnoreCase))
                    return (_appSettingsShared == null) ? false : _appSettingsShared.ShowModalRoiNames;
                else if (_imageControl != null)
                    return (_appSettingsShared == null) ? false : (_appSettingsShared.ShowRoiNames &&
                        !MM_APPNAME.Equals(AppId, StringComparison.OrdinalIgnoreCase) && !MIE_APPNAME.Equals(AppId, StringComparison.OrdinalIgnoreCase) &&
                        (!_imageControl.AcquisitionROIStyle || _imageControl.AcquisitionROIsActive == true));
                else
                    return (_appSettingsShared == null) ? false : _appSettingsShared.ShowRoiNames;
            }
        }
        /// <summary>
        /// The same rules as ShowRoiNames, except the modal app never shows ROI data, and the
        /// setting tested is ShowRoiDataType not being None.
        /// </summary>
        public bool ShowRoiData
        {
            get
            {
                if (MOD_APPNAME.Equals(AppId, StringComparison.OrdinalIgnoreCase))
                    return false;
                else if (_imageControl != null)
                    return (_appSettingsShared == null) ? false : (_appSettingsShared.ShowRoiDataType != enRoiShowDataType.None &&
                        !MM_APPNAME.Equals(AppId, StringComparison.OrdinalIgnoreCase) && !MIE_APPNAME.Equals(AppId, StringComparison.OrdinalIgnoreCase) &&
                        (!_imageControl.AcquisitionROIStyle || _imageControl.AcquisitionROIsActive == true));
                else
                    return (_appSettingsShared == null) ? false : _appSettingsShared.ShowRoiDataType != enRoiShowDataType.None;
            }
        }
        /// <summary>
        /// Makes aa the single active item among plain annotations and ROIs; passing null
        /// deactivates everything. Calling it with a non-null aa during region editing throws. It
        /// raises ActiveAnnotationChanged, calls UpdateActiveAnnotationState, then raises
        /// AnnotationsChanged, all with the final aa. That aa may be null if a transient ROI could
        /// not be placed.
        /// </summary>
        public void ActivateAnnotation(Annotation aa)
        {
            // A null aa is still allowed during region editing, so plain annotations can be
            // cleared without touching region segments.
            if (_regionEditActive && aa != null)
            {
                throw new Exception("AnnotationContainer.ActivateAnnotation called with _regionEditActive = true");
            }

            // Fixed-size ROIs are never activated in Click mode; the call returns before any
            // deactivation or event.
            if (aa != null && aa.IsROI && (((Roi)aa).FixedSize == true) && _roiMode == enROIMode.Click)
                return;

            // Active ROIs can have placeholders until they go inactive.  At that point we must change
            // to the default name formatting and default to Friendly output naming on the drawing.
            Roi activeRoi = GetActiveROI();
            if (aa == null && activeRoi != null)
            {
                // When everything is being deactivated, a missing or duplicate display name on the
                // active ROI is passed through NextRoiDisplayName. That method only fills in a
                // name that is empty.
                if (ShowRoiNames == true && ValidateRoiDisplayName(activeRoi) != enRoiDispNameState.Valid)
                {
                    activeRoi.DisplayName = NextRoiDisplayName(activeRoi.DisplayName);
                }

                // Before deactivating this ROI attempt to attach a distance marker to it only if it has already been created
                if (!activeRoi.Creating)
                { 
                    // The distance info comes from the segmented object that
                    // SegmentedObjectManager finds intersecting best with the ROI's image
                    // rectangle. It is only attached when one is found and non-null. It is skipped
                    // for ROIs still being created, with an empty rectangle, or with distance
                    // detection off.
                    if (!activeRoi.ImageRectangle.IsEmpty && activeRoi.DistanceDetection == true)
                    {
                        bool closestFound;
                        SegmentedObject sglSegObj;
                        (closestFound, sglSegObj) = SegmentedObjectManager.Instance.BestIntersection(activeRoi.ImageRectangle);
                        if (closestFound && sglSegObj != null)
                        {
                            DistanceInfo info = new DistanceInfo(sglSegObj.Name, sglSegObj.Distance, activeRoi.DistanceUnit);
                            activeRoi.UpdateDistanceInfo(info);
                        }
                    }
                }
            }


            // An empty actName matches no item, so with a null aa every active item is considered
            // for deactivation.
            string actName = (aa != null) ? aa.Name : String.Empty;
            foreach (Annotation a in _listAnnotations)
            {
                if (a.Name != actName && a.Active)
                {
                    // deactivate this one (unless it is no longer valid and we are not going 
                    // to keep it)
                    if (a.IsValid(true) == false)
                    {
                        // An invalid item marked to be kept aborts the whole activation: aa is not
                        // activated, the undo snapshot is not touched and no events fire.
                        if (a.KeepInvalidAnnotation == true)
                        {
                            return;
                        }
                        else
                        {
                            a.Active = false;
                            // The loop breaks right after Remove, because continuing a foreach
                            // over a List that was just modified would throw. Items after the
                            // removed one are not visited in this call.
                            _listAnnotations.Remove(a);
                            break;
                        }
                    }
                    else
                    {
                        a.Active = false;
                    }
                }
            }

            foreach (Roi r in _listROIs)
            {
                // Locked ROIs are set inactive regardless of name. If the locked ROI is aa itself,
                // it is set active again near the end.
                if (r.Locked == true)
                {
                    r.Active = false;
                }
                else if (r.Name != actName && r.Active)
                {
                    // deactivate this one (unless it is no longer valid and we are not going 
                    // to keep it)
                    if (r.IsValid(true) == false)
                    {
                        // Same rule as for annotations: a kept invalid ROI stops the activation
                        // before anything is activated or raised.
                        if (r.KeepInvalidAnnotation == true)
                        {
                            return;
                        }
                        else
                        {
                            r.Active = false;
                            _listROIs.Remove(r);
                            // A dropped invalid ROI also loses its plot annotations, and listeners
                            // get the new add/duplicate state. The break then avoids continuing
                            // over the modified list.
                            RemoveROIPlots(r, false);

                            NotifyRoiCountChange();

                            break;
                        }
                    }
                    else
                    {
                        r.Active = false;
                    }
                }
            }

            // Deactivating everything discards any undo snapshot, so a later UndoRoiChanges
            // returns false.
            if (aa == null)
            {
                _originalRoi = null;
                _originalRoiPlots = null;
            }

            if (aa != null && aa.IsROI == true)
            {
                Roi roi = aa as Roi;
                StereoRoi sroi = aa as StereoRoi;
                // A snapshot is taken only when undo is permitted, the ROI is not volatile and its
                // last calculation succeeded. The StereoRoi copy constructor is used when aa is a
                // StereoRoi, so the restored object keeps that type.
                if (_roiUndoPermitted && roi.Volatile == false &&
                    roi.CalculationState == ROICalcState.Success)
                {
                    if (sroi != null)
                        _originalRoi = new StereoRoi(sroi, true);
                    else
                        _originalRoi = new Roi(roi, true);
                    _originalRoiPlots = null;
                }
                else
                {
                    _originalRoi = null;
                    // Without a snapshot the plot list is reset to empty rather than null, so
                    // UndoRoiChanges returns early at the _originalRoi check.
                    _originalRoiPlots = new List<PlotAnnotation>();
                }
            }

            // Fix transient ROI position if necessary
            if (aa != null && aa is Roi && ((Roi)aa).CalculationMode == enROICalculationMode.Transient && ((Roi)aa).CalculationContainer != null)
            {
                // Transient ROIs are positioned from per-frame tracking data, so activation cannot
                // go on without a current frame and throws.
                if (_targetControl.CurrentFrameIndex == null)
                {
                    throw new Exception("Transient ROI activation attempt with null current frame index");
                }

                bool activationOk = false;
                uint currFrameIdx = (uint)_targetControl.CurrentFrameIndex;

                Roi transRoi = (Roi)aa;
                // Both tracked-position arrays must reach at least the current frame index. For
                // example, with 10 entries, frame 10 passes and frame 12 fails.
                if (transRoi.CalculationContainer.TransPixX.Length >= currFrameIdx && transRoi.CalculationContainer.TransPixY.Length >= currFrameIdx)
                {
                    // Clamped to the last entry: 10 entries and frame 10 give index 9, while frame
                    // 5 gives index 5.
                    uint lookupIdx = (uint)Math.Min(transRoi.CalculationContainer.TransPixX.Length - 1, currFrameIdx);

                    int potentialSegIdx;
                    // When the frame lies outside the active path segment, the index that
                    // IsIndexInActiveSegment reports for the frame's segment is used. When it
                    // reports a negative index, TransCalcIdx is used instead.
                    if (!transRoi.CalculationContainer.IsIndexInActiveSegment((int)currFrameIdx, out potentialSegIdx))
                    {
                        if (potentialSegIdx >= 0)
                        {
                            lookupIdx = (uint)potentialSegIdx; // Use the transient lookup indices for the requested index's segment
                        }
                        else
                        {
                            lookupIdx = (uint)transRoi.CalculationContainer.TransCalcIdx; // Use the transient lookup indices for the transient index
                        }
                    }

                    float newPosX = transRoi.CalculationContainer.TransPixX[lookupIdx];
                    float newPosY = transRoi.CalculationContainer.TransPixY[lookupIdx];
                    PointF? displayPointCandidate = _targetControl.ImageToDisplay(new PointF(newPosX, newPosY));

                    if (displayPointCandidate != null)
                    {
                        // The image coordinates are cleared next, so the ROI is then defined only
                        // by its screen anchor and size point set below.
                        _targetControl.ImageToDisplay(transRoi.AnchorScreen);
                        _targetControl.ImageToDisplay(transRoi.SizeScreen);
                        transRoi.AnchorImage = null;
                        transRoi.SizeImage = null;

                        // Set the image position of the ROI based on the best transient estimate we have for the transient position
                        transRoi.AnchorScreen = (PointF)displayPointCandidate;
                        // The size point is placed half the screen width and height from the
                        // anchor. For example, anchor (100,50) with width 40 and height 20 gives
                        // (120,60).
                        transRoi.SizeScreen = new PointF(transRoi.AnchorScreen.X + (transRoi.WidthScreen / 2), transRoi.AnchorScreen.Y + (transRoi.HeightScreen / 2));
                        activationOk = true;
                    }
                }

                if (!activationOk)
                {
                    // On failure nothing gets activated. The other items have already been
                    // deactivated above and the events below fire with null; only the dialog
                    // explains why.
                    aa = null; // Do not activate this ROI
                    MessageBox.Show(
                        "Transient ROIs may only be edited when positioned over the features they track.  Please display an appropriate frame.",
                        "Transient ROI Activation Failure",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                }
            }

            // Set only after every other item was deactivated, so at most one item in these two
            // lists ends up active.
            if (aa != null)
            {
                aa.Active = true;
            }

            if (ActiveAnnotationChanged != null)
            {
                // trigger an event
                ActiveAnnotationChanged(this, aa);
            }

            // Runs between the two events, so ActiveAnnotationChanged listeners run before it and
            // AnnotationsChanged listeners after it.
            UpdateActiveAnnotationState();

            if (AnnotationsChanged != null)
            {
                AnnotationsChanged(this);
            }
        }

        /// <summary>
        /// The region-segment counterpart of ActivateAnnotation. It covers three segment lists,
        /// throws if called with a non-null aa while region editing is off, and raises
        /// RegionActiveSegmentChanged and then RegionChanged with the current region edit type.
        /// </summary>
        public void ActivateRegionSegment(Annotation aa)
        {
            if (!_regionEditActive && aa != null)
            {
                throw new Exception("AnnotationContainer.ActivateRegionSegment called with _regionEditActive = false");
            }

            // An empty actName matches no segment, so a null aa deactivates every active segment.
            string actName = (aa != null) ? aa.Name : String.Empty;
            foreach (Annotation a in _listAmpRegSegs)
            {
                if (a.Name != actName && a.Active)
                {
                    // deactivate this one (unless it is no longer valid and we are not going 
                    // to keep it)
                    if (a.IsValid(true) == false)
                    {
                        // As in ActivateAnnotation, a kept invalid segment ends the call before aa
                        // is activated or any event is raised.
                        if (a.KeepInvalidAnnotation == true)
                        {
                            return;
                        }
                        else
                        {
                            a.Active = false;
                            // The invalid segment is deactivated and passed to Remove on
                            // _listAnnotations. The break leaves the loop at once, so later
                            // segments in this list are not visited.
                            _listAnnotations.Remove(a);
                            break;
                        }
                    }
                    else
                    {
                        a.Active = false;
                    }
                }
            }

            foreach (Annotation a in _listMapRegSegs)
            {
                if (a.Name != actName && a.Active)
                {
                    // deactivate this one (unless it is no longer valid and we are not going 
                    // to keep it)
                    if (a.IsValid(true) == false)
                    {
                        if (a.KeepInvalidAnnotation == true)
                        {
                            return;
                        }
                        else
                        {
                            a.Active = false;
                            _listAnnotations.Remove(a);
                            break;
                        }
                    }
                    else
                    {
                        a.Active = false;
                    }
                }
            }

            foreach (Annotation a in _listMapRegSegs_Uncal)
            {
                if (a.Name != actName && a.Active)
                {
                    // deactivate this one (unless it is no longer valid and we are not going 
                    // to keep it)
                    if (a.IsValid(true) == false)
                    {
                        if (a.KeepInvalidAnnotation == true)
                        {
                            return;
                        }
                        else
                        {
                            a.Active = false;
                            _listAnnotations.Remove(a);
                            break;
                        }
                    }
                    else
                    {
                        a.Active = false;
                    }
                }
            }

            if (aa != null)
            {
                aa.Active = true;
            }

            // fire the events to tell listeners something has happened
            if (RegionActiveSegmentChanged != null)
            {
                RegionActiveSegmentChanged(this, _regionEditActiveType, aa);
            }

            // The handler is copied to a local first, so it cannot become null between the check
            // and the call.
            RegionChangedHandler regionChanged = RegionChanged;
            if (regionChanged != null)
            {
                regionChanged(this, _regionEditActiveType);
            }
        }

        /// <summary>
        /// Looks up the name among plain annotations first, then among ROIs, taking the first
        /// match. If nothing matches, ActivateAnnotation receives null and everything is
        /// deactivated.
        /// </summary>
        public void ActivateAnnotation(string actName)
        {
            Annotation activateThis = null;
            foreach (Annotation a in _listAnnotations)
            {
                if (a.Name == actName)
                {
                    activateThis = a;
                    break;
                }
            }

            if (activateThis == null)
            {
                foreach (Roi r in _listROIs)
                {
                    if (r.Name == actName)
                    {
                        activateThis = r;
                        break;
                    }
                }
            }

            ActivateAnnotation(activateThis);
        }

        /// <summary>
        /// Activates a region segment by name across all three segment lists. Unlike the Annotation
        /// overload, it does no region-edit check and no validity check, and it removes nothing.
        /// </summary>
        public void ActivateRegionSegment(string actName)
        {
            Annotation activateThis = null;
            foreach (Annotation a in _listAmpRegSegs)
            {
                if (a.Name == actName)
                {
                    // There is no break, so if several segments share the name the last one found
                    // is the one activated. Segments after it are still scanned so other active
                    // ones get turned off.
                    activateThis = a;
                }
                else if (a.Active)
                {
                    a.Active = false;
                }
            }

            foreach (Annotation a in _listMapRegSegs)
            {
                if (a.Name == actName)
                {
                    activateThis = a;
                }
                else if (a.Active)
                {
                    a.Active = false;
                }
            }

            foreach (Annotation a in _listMapRegSegs_Uncal)
            {
                if (a.Name == actName)
                {
                    activateThis = a;
                }
                else if (a.Active)
                {
                    a.Active = false;
                }
            }

            if (activateThis != null)
            {
                activateThis.Active = true;
            }

            // Both events fire even when no segment matched, in which case activateThis is null
            // and every segment has been deactivated.
            if (RegionActiveSegmentChanged != null)
            {
                // trigger an event
                RegionActiveSegmentChanged(this, _regionEditActiveType, activateThis);
            }
            if (RegionChanged != null)
            {
                // trigger an event
                RegionChanged(this, _regionEditActiveType);
            }
        }

        /// <summary>
        /// Returns the distance marker names in list order, as a new array on each call.
        /// </summary>
        public string[] DistMarkerNames
        {
            get
            {
                List<string> nameList = new List<string>();

                for (int i = 0; i < _listDistMarkers.Count; i++)
                {
                    Annotation r = _listDistMarkers[i];
                    nameList.Add(r.Name);
                }

                return nameList.ToArray();
            }
        }

        /// <summary>
        /// Plain annotation names come first, then ROI names. Region segments and distance markers
        /// are not included.
        /// </summary>
        public string[] AnnotationNames
        {
            get
            {
                List<string> nameList = new List<string>();

                for (int i = 0; i < _listAnnotations.Count; i++)
                {
                    Annotation a = _listAnnotations[i];
                    nameList.Add(a.Name);
                }

                for (int i = 0; i < _listROIs.Count; i++)
                {
                    Roi r = _listROIs[i];
                    nameList.Add(r.Name);
                }

                return nameList.ToArray();
            }
        }

        /// <summary>
        /// Returns prefix followed by the lowest number from 1 to 999 that no item in any of the
        /// six lists uses. For example, with P1 and P2 taken, prefix P gives P3. It throws when all
        /// 999 are taken.
        /// </summary>
        public string SafeAnnotationName(string prefix)
        {
            bool isSafe;
            string testCandidate;

            // start at 1 so that annotation/roi names don't match 
            // broken annotation/roi names
            for (int i = 1; i < 1000; i++)
            {
                isSafe = true;
                // A null prefix is concatenated as empty, so the candidate is then just the
                // number.
                testCandidate = prefix + i;

                foreach (Annotation a in _listAnnotations)
                {
                    if (a.Name == testCandidate)
                    {
                        isSafe = false;
                        break;
                    }
                }

                if (isSafe)
                {
                    foreach (Roi r in _listROIs)
                    {
                        if (r.Name == testCandidate)
                        {
                            isSafe = false;
                            break;
                        }
                    }
                }

                if (isSafe)
                {
                    foreach (Annotation a in _listAmpRegSegs)
                    {
                        if (a.Name == testCandidate)
                        {
                            isSafe = false;
                            break;
                        }
                    }
                }

                if (isSafe)
                {
                    foreach (Annotation a in _listMapRegSegs)
                    {
                        if (a.Name == testCandidate)
                        {
                            isSafe = false;
                            break;
                        }
                    }
                }

                if (isSafe)
                {
                    foreach (Annotation a in _listMapRegSegs_Uncal)
                    {
                        if (a.Name == testCandidate)
                        {
                            isSafe = false;
                            break;
                        }
                    }
                }

                if (isSafe)
                {
                    foreach (Annotation a in _listDistMarkers)
                    {
                        if (a.Name == testCandidate)
                        {
                            isSafe = false;
                            break;
                        }
                    }
                }

                if (isSafe)
                {
                    return testCandidate;
                }
            }

            // really really should never get to this point
            throw new Exception("Could not generate safe annotation name.");
        }

        /// <summary>
        /// Renames annot when its name is null, empty, or already used in the one list that matches
        /// its kind: ROIs, the three segment lists, distance markers, or plain annotations. If
        /// annot is already in that list, its own entry counts as a clash.
        /// </summary>
        public void UniqueAnnotationName(Annotation annot)
        {
            bool isUnique = true;
            if (annot.Name == null || annot.Name.Length <= 0)
            {
                isUnique = false;
            }
            else if (annot.IsROI)
            {
                foreach (Roi r in _listROIs)
                {
                    if (r.Name == annot.Name)
                    {
                        isUnique = false;
                        break;
                    }
                }
            }
            else if (annot.IsRegionSegment)
            {
                foreach (Annotation a in _listAmpRegSegs)
                {
                    if (a.Name == annot.Name)
                    {
                        isUnique = false;
                        break;
                    }
                }

                if (isUnique)
                {
                    foreach (Annotation a in _listMapRegSegs)
                    {
                        if (a.Name == annot.Name)
                        {
                            isUnique = false;
                            break;
                        }
                    }
                }

                if (isUnique)
                {
                    foreach (Annotation a in _listMapRegSegs_Uncal)
                    {
                        if (a.Name == annot.Name)
                        {
                            isUnique = false;
                            break;
                        }
                    }
                }
            }
            else if (annot.IsDistanceMarker)
            {
                foreach (Annotation a in _listDistMarkers)
                {
                    if (a.Name == annot.Name)
                    {
                        isUnique = false;
                        break;
                    }
                }
            }
            else
            {
                foreach (Annotation a in _listAnnotations)
                {
                    if (a.Name == annot.Name)
                    {
                        isUnique = false;
                        break;
                    }
                }
            }

            // The new name is checked against all lists, not just the one tested above, and is
            // built from BaseName rather than the current name.
            if (!isUnique)
            {
                annot.Name = SafeAnnotationName(annot.BaseName);
            }
        }

        /// <summary>
        /// Always Valid while ROI names are hidden. Otherwise, an empty or null display name is
        /// Invalid, and a display name used by another ROI is Duplicate.
        /// </summary>
        public AnnotationContainer.enRoiDispNameState ValidateRoiDisplayName(Roi roi)
        {
            if (!ShowRoiNames) // Validation doesn't change anything that's put away when this isn't enabled
                return enRoiDispNameState.Valid;

            bool isUnique = true;
            if (roi.DisplayName == null || roi.DisplayName.Length <= 0)
            {
                isUnique = false;
            }
            else
            {
                // ROIs are matched by internal Name to skip the one being checked. Any other ROI
                // sharing that Name is skipped as well.
                foreach (Roi r in _listROIs)
                {
                    if (r.Name == roi.Name)
                    {
                        continue;
                    }

                    if (r.DisplayName == roi.DisplayName)
                    {
                        isUnique = false;
                        break;
                    }
                }
            }

            if (!isUnique)
            {
                // isUnique can be false for only two reasons, so an empty name means Invalid and
                // anything else means Duplicate.
                return roi.DisplayName == null || roi.DisplayName.Length <= 0 ? AnnotationContainer.enRoiDispNameState.Invalid : AnnotationContainer.enRoiDispNameState.Duplicate;
            }

            return AnnotationContainer.enRoiDispNameState.Valid;
        }

        /// <summary>
        /// All names are cleared first, so NextRoiDisplayName numbers from the start without
        /// clashing with old names. For example, three ROIs with prefix R and the Number scheme
        /// become R1, R2 and R3 in list order. While names are hidden, every ROI ends up with a
        /// null display name.
        /// </summary>
        public void ResetRoiDisplayNames()
        {
            foreach (Roi r in _listROIs)
            {
                r.DisplayName = null;
            }

            foreach (Roi r in _listROIs)
            {
                r.DisplayName = NextRoiDisplayName(r.DisplayName);
                NotifyRoiDisplayNameChanged(r);
            }
        }

        /// <summary>
        /// A non-empty name passed in is returned unchanged. Otherwise it returns the first
        /// prefix-plus-index name, counting up from 1, that no ROI has as its display name.
        /// </summary>
        public string NextRoiDisplayName(string currentDisplayName)
        {
            if (!String.IsNullOrEmpty(currentDisplayName))
            {
                return currentDisplayName;
            }

            // _appSettingsShared is used below without a null check. That is covered because
            // ShowRoiNames returns false whenever it is null.
            if (!ShowRoiNames) // Display names not needed if this is not enabled at all
                return null;

            bool isModal = MOD_APPNAME.Equals(AppId, StringComparison.OrdinalIgnoreCase);
            string prefix;
            // The modal app reads its own prefix and scheme settings, and every other app reads
            // the general ones; a null prefix counts as empty.
            if (isModal)
                prefix = _appSettingsShared.ModalRoiNamePrefix != null ? _appSettingsShared.ModalRoiNamePrefix : string.Empty;
            else
                prefix = _appSettingsShared.RoiNamePrefix != null ? _appSettingsShared.RoiNamePrefix : string.Empty;

            int idx = 1;
            string toReturn;

            // Each pass rebuilds the candidate from the prefix plus the current index. For
            // example, prefix R with the Letter scheme and RA and RB taken yields RC on the third
            // pass.
            while (true)
            {
                toReturn = prefix;
                if (isModal)
                {
                    switch (_appSettingsShared.ModalRoiNamingScheme)
                    {
                        case enRoiNamingScheme.Number:
                            toReturn += idx;
                            break;

                        case enRoiNamingScheme.Letter:
                            toReturn += NumberToLetters(idx);
                            break;
                    }
                }
                else
                {
                    if (this._appSettingsShared.RoiNamingScheme == enRoiNamingScheme.Number)
                    {
                        toReturn += idx;
                    }
                    else if (this._appSettingsShared.RoiNamingScheme == enRoiNamingScheme.Letter)
                    {
                        toReturn += NumberToLetters(idx);
                    }
                }

                // Only display names are compared here, not internal Names.
                bool isUnique = true;
                foreach (Roi r in _listROIs)
                {
                    if (r.DisplayName == toReturn)
                    {
                        isUnique = false;
                        break;
                    }
                }

                if (isUnique)
                {
                    break;
                }

                idx++;
            }

            return toReturn;
        }

        /// <summary>
        /// Converts 1 to A, 26 to Z, 27 to AA and so on, with no zero digit. For 28: mod 1 gives B
        /// and num becomes 1, then mod 0 gives A, so the result is AB. Zero or negative input gives
        /// an empty string.
        /// </summary>
        private string NumberToLetters(int num)
        {
            string result = "";

            while (num > 0)
            {
                int mod = (num - 1) % 26;
                result = Convert.ToChar(65 + mod) + result;
                // Subtracting mod before dividing drops the digit just emitted. For 26: mod 25
                // gives Z, then (26-25)/26 is 0, so the loop ends.
                num = (num - mod) / 26;
            }

            return result;
        }


        /// <summary>
        /// Passes each ROI whose display name is not Valid through NextRoiDisplayName, then raises
        /// AnnotationsChanged once if any were found.
        /// </summary>
        public void ValidateAllRoiDisplayNames()
        {
            bool needsFire = false;

            foreach (Roi r in _listROIs)
            {
                if (ValidateRoiDisplayName(r) != AnnotationContainer.enRoiDispNameState.Valid)
                {
                    // NextRoiDisplayName only fills in empty names, but needsFire is set for every
                    // non-Valid ROI whatever name comes back.
                    r.DisplayName = NextRoiDisplayName(r.DisplayName);
                    needsFire = true;
                }
            }

            if (needsFire)
            {
                // fire the event to tell people things changed
                AnnotationsChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// Refreshes the distance info of ROIs whose Distance is above 100000. Each such ROI takes
        /// the first available location whose LocationName equals its DistanceName; ROIs with no
        /// match are left unchanged.
        /// </summary>
        public void ValidateAllRoiDistances()
        {
            DistanceInfo[] allLocations;
            AvailableLocations(out allLocations);
            foreach (Roi r in _listROIs)
            {
                // Need to check for valid distances
                if (r.Distance > 100000)
                {
                    // Compare locations to my name, use that info
                    foreach (DistanceInfo info in allLocations)
                    {
                        if (r.DistanceName == info.LocationName)
                        {
                            r.UpdateDistanceInfo(info);
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Moves a plain annotation to the end of _listAnnotations and raises AnnotationsChanged.
        /// ROIs, null, and annotations not in the list are ignored and raise nothing.
        /// </summary>
        public void BringAnnotationToFront(Annotation annot)
        {
            if (annot != null && annot.IsROI == false && _listAnnotations.Contains(annot))
            {
                _listAnnotations.Remove(annot);
                _listAnnotations.Add(annot);

                if (AnnotationsChanged != null)
                {
                    // trigger an event
                    AnnotationsChanged(this);
                }
            }
        }

        /// <summary>
        /// Moves a plain annotation to the front of _listAnnotations, index 0, with the same guards
        /// and event as BringAnnotationToFront.
        /// </summary>
        public void SendAnnotationToBack(Annotation annot)
        {
            if (annot != null && annot.IsROI == false && _listAnnotations.Contains(annot))
            {
                _listAnnotations.Remove(annot);
                _listAnnotations.Insert(0, annot);

                if (AnnotationsChanged != null)
                {
                    // trigger an event
                    AnnotationsChanged(this);
                }
            }
        }

        /// <summary>
        /// A null value is ignored. Otherwise the new settings are stored, ForceRescale is called
        /// on them, and MotionVectorPrefsChanged then AnnotationsChanged are raised.
        /// </summary>
        public MotionVectorScaling MotionVectorScalingInfo
        {
            get
            {
                return _motVecScaling;
            }
            set
            {
                if (value != null)
                {
                    _motVecScaling = value;
                    _motVecScaling.ForceRescale();

                    if (MotionVectorPrefsChanged != null)
                    {
                        // trigger an event
                        MotionVectorPrefsChanged(this);
                    }

                    if (AnnotationsChanged != null)
                    {
                        // trigger an event
                        AnnotationsChanged(this);
                    }
                }
            }
        }

        /// <summary>
        /// Pixels per unit of motion used to draw motion vectors. It is recomputed only when the
        /// scaling object's LastChanged is not older than the time of the last computation.
        /// </summary>
        public float MotionVectorScaleFactor
        {
            get
            {
                // The cached value is reused only while its timestamp is strictly newer than
                // LastChanged.
                if (_motVecScaleFactorTime > _motVecScaling.LastChanged)
                {
                    return _motVecScaleFactor;
                }

                // The target length is a percentage of the image's smaller side. For example,
                // 640x480 at 10 percent gives 48.
                Size sz = Parent.ImageSize;
                float minDim = sz.Width < sz.Height ? sz.Width : sz.Height;
                minDim *= _motVecScaling.PercentImage / 100.0f;
                // In absolute mode the scale maps the fixed scaling value onto that length. For
                // example, 48 over a value of 4 gives 12.
                if (_motVecScaling.UseAbsoluteScaling)
                {
                    _motVecScaleFactor = minDim / _motVecScaling.AbsoluteScalingValue;
                }
                else
                {
                    float maxV = 0.0f;
                    // For any unit other than displacement, scanning starts at sample 1, so
                    // reading sample i-1 for a difference stays in range.
                    int lookupOffset = _motVecScaling.VectorUnits != enAmplitudeUnits.Displacement ? 1 : 0;
                    foreach (Roi r in _listROIs)
                    {
                        if (r.CalculationContainer != null)
                        {
                            float curMax = 0.0f;

                            if (r.CalculationMode == enROICalculationMode.Transient)
                            {
                                // Transient ROIs are measured only over their active path segment.
                                TransPathSegment tps = r.CalculationContainer.TransPathActiveSegment;
                                if (_motVecScaling.VectorUnits == enAmplitudeUnits.Velocity)
                                {
                                    if (r.CalculationContainer.TransWfrmX != null)
                                    {
                                        // Velocity here is the change between consecutive tracked
                                        // samples. It runs from PathStartIdx plus the offset up to
                                        // PathEndIdx inclusive.
                                        for (int i = tps.PathStartIdx + lookupOffset; i <= tps.PathEndIdx; i++)
                                        {
                                            float deltaXAmplitude = r.CalculationContainer.TransWfrmX[i] - r.CalculationContainer.TransWfrmX[i - 1];
                                            if (Math.Abs(deltaXAmplitude) > curMax)
                                            {
                                                curMax = Math.Abs(deltaXAmplitude);
                                            }
                                        }
                                    }

                                    if (r.CalculationContainer.TransWfrmY != null)
                                    {
                                        for (int i = tps.PathStartIdx + lookupOffset; i <= tps.PathEndIdx; i++)
                                        {
                                            float deltaYAmplitude = r.CalculationContainer.TransWfrmY[i] - r.CalculationContainer.TransWfrmY[i - 1];
                                            if (Math.Abs(deltaYAmplitude) > curMax)
                                            {
                                                curMax = Math.Abs(deltaYAmplitude);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (r.CalculationContainer.WfrmX != null)
                                    {
                                        // For other units, PathLength raw waveform samples are
                                        // read starting at the offset, not at the segment start.
                                        for (int i = lookupOffset; i < lookupOffset + tps.PathLength; i++)
                                        {
                                            float xAmplitude = r.CalculationContainer.WfrmX[i];
                                            if (Math.Abs(xAmplitude) > curMax)
                                            {
                                                curMax = Math.Abs(xAmplitude);
                                            }
                                        }
                                    }

                                    if (r.CalculationContainer.WfrmY != null)
                                    {
                                        for (int i = lookupOffset; i < lookupOffset + tps.PathLength; i++)
                                        {
                                            float yAmplitude = r.CalculationContainer.WfrmY[i];
                                            if (Math.Abs(yAmplitude) > curMax)
                                            {
                                                curMax = Math.Abs(yAmplitude);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (r.CalculationContainer.WfrmX != null)
                                {
                                    // Non-transient ROIs scan the whole waveform. For velocity,
                                    // the previous sample is subtracted to get the change.
                                    for (int i = lookupOffset; i < r.CalculationContainer.WfrmX.Length; i++)
                                    {
                                        float xAmplitude = r.CalculationContainer.WfrmX[i];
                                        if (_motVecScaling.VectorUnits == enAmplitudeUnits.Velocity)
                                        {
                                            xAmplitude -= r.CalculationContainer.WfrmX[i - 1];
                                        }
                                        if (Math.Abs(xAmplitude) > curMax)
                                        {
                                            curMax = Math.Abs(xAmplitude);
                                        }
                                    }
                                }

                                if (r.CalculationContainer.WfrmY != null)
                                {
                                    for (int i = lookupOffset; i < r.CalculationContainer.WfrmY.Length; i++)
                                    {
                                        float yAmplitude = r.CalculationContainer.WfrmY[i];
                                        if (_motVecScaling.VectorUnits == enAmplitudeUnits.Velocity)
                                        {
                                            yAmplitude -= r.CalculationContainer.WfrmY[i - 1];
                                        }
                                        if (Math.Abs(yAmplitude) > curMax)
                                        {
                                            curMax = Math.Abs(yAmplitude);
                                        }
                                    }
                                }
                            }

                            if (curMax > maxV)
                            {
                                maxV = curMax;
                            }
                        }
                    }

                    // Maps the largest amplitude found onto the target length. If no ROI gave a
                    // nonzero sample, maxV stays 0 and the float division gives infinity, or NaN
                    // when minDim is also 0, instead of throwing.
                    _motVecScaleFactor = minDim / maxV;
                }

                // Converts the image-space scale to display space, for example 12 at a factor of
                // 0.5 gives 6. Both modes pass through this step.
                _motVecScaleFactor *= (float)ImageToDisplayFactor;

                // Stamping the time after computing marks the cache as current until the scaling
                // object reports a later change.
                _motVecScaleFactorTime = DateTime.Now;

                return _motVecScaleFactor;
            }
        }

        /// <summary>
        /// Does nothing when no scaling settings are set; otherwise ForceRescale is called on them.
        /// </summary>
        public void RescaleMotionVectors()
        {
            if (_motVecScaling != null)
            {
                _motVecScaling.ForceRescale();
            }
        }

        /// <summary>
        /// Forwards to the full DrawAnnotation overload, passing 0 and null for the two extra
        /// arguments it takes after the Graphics.
        /// </summary>
        public void DrawAnnotation(Annotation an, Graphics grf, bool selected, PointF loc, float width, float height, PointF end, float aLen, float aWid, PointF[] ptLst)
        {
            DrawAnnotation(an, grf, 0, null, selected, loc, width, height, end, aLen, aWid, ptLst);
        }
    }
}
